/*
 * Keeps the list layouts of one folder as SerializedListenlayout rows in the database and exposes
 * them through IDokumentStorage. The name list and a name-to-row cache are filled together,
 * lazily, the first time dokumentInfos.Value is read. GetContent prefers that cache, while
 * SetContent and Delete write through context.Save and update the name list. Rows are always
 * matched by name and the folder given at construction.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using RenriNex.Entities;
using log4net;
using System.Collections.Generic;

namespace RenriNex.ValreRix.Basismodul
{
    public class ListenlayoutDBStorage : DisposableObject, IDokumentStorage<Listenlayout>
    {
        private static readonly ILog log = LogManager.GetLogger(typeof (ListenlayoutDBStorage));

        private readonly ItemPersistenceService<BasisItemContext> persistenceService;
        private readonly BasisItemContext context;
        private readonly Lazy<ObservableCollection<DokumentInfo>> dokumentInfos;
        private readonly string ordner;
        /// <summary>
        /// Filled only by the lazy listing; SetContent does not add to it, Delete removes from it.
        /// </summary>
        private readonly Dictionary<string, SerializedListenlayout> cache = new Dictionary<string,SerializedListenlayout>();

        public ListenlayoutDBStorage(DisposableObject owner, ItemPersistenceService<BasisItemContext> persistenceService, string ordner)
            : base(owner)
        {
            this.persistenceService = persistenceService;
            this.ordner = ordner;
            context = persistenceService.CreateContext(this);

            using (var tx = context.BeginTransaction(IsolationLevel.ReadCommitted))
            {
                // The lambda captures tx but runs only on the first read of dokumentInfos.Value.
                // When names repeat, the cache keeps the first row for each name.
                dokumentInfos = new Lazy<ObservableCollection<DokumentInfo>>(
                    () =>
                        {
                            var dis = new ObservableCollection<DokumentInfo>();

                            foreach (var layout in tx.Query<SerializedListenlayout>().Where(sl => sl.Ordner == ordner).ToArray())
                            {
                                dis.Add(new ListenlayoutInfo(this, layout.Name));

                                if (!cache.ContainsKey(layout.Name))
                                    cache.Add(layout.Name, layout);
                            }
                            return dis;
                        });
            }
        }

        public string OrdnerId
        {
            get { return ordner; }
        }

        public string Ordner
        {
            get { return ordner; }
        }

        /// <summary>
        /// Cached rows come first; otherwise one query by name and folder, and null when no row
        /// exists. The layout is upgraded in place, so the stored object itself moves to the
        /// current version.
        /// </summary>
        public Listenlayout GetContent(string name)
        {
            if (cache.ContainsKey(name))
                return cache[name].Listenlayout.ConvertToCurrentVersion();

            using (var tx = context.BeginTransaction(IsolationLevel.ReadCommitted))
            {
                var slle = tx.Query<SerializedListenlayout>().FirstOrDefault(sl => sl.Name == name && sl.Ordner == ordner);
                if (slle != null)
                    return slle.Listenlayout.ConvertToCurrentVersion();
            }
            return null;
        }

        public void SetContent(string name, Listenlayout layout)
        {
            SerializedListenlayout sll = null;

            context.Save(tx =>
                             {
                                 // The timestamp is written onto the caller's object, so the
                                 // caller sees it as well.
                                 layout.LastWriteAccess = DateTime.Now;

                                 // An existing row gets the new layout. Otherwise a new row is
                                 // created and kept in sll so its name can be listed after the
                                 // save.
                                 var old = tx.Query<SerializedListenlayout>().FirstOrDefault(sl => sl.Name == name && sl.Ordner == ordner);
                                 if (old != null)
                                     tx.Query<SerializedListenlayout>().First(sl => sl.Name == name && sl.Ordner == ordner).Listenlayout = layout;
                                 else
                                 {
                                     var entry = context.Create<SerializedListenlayout>();
                                     entry.Listenlayout = layout;
                                     entry.Name = name;
                                     entry.Ordner = ordner;
                                     sll = entry;
                                 }
                             }, IsolationLevel.ReadCommitted);

            // Only new names are added, so overwriting a layout keeps one list entry per name.
            if (sll != null)
                dokumentInfos.Value.Add(new ListenlayoutInfo(this, sll.Name));
        }

        public bool IsLastWriteAccessSupported
        {
            get { return true; }
        }

        public DateTime GetLastWriteAccess(string name)
        {
            var layout = GetContent(name);
            // A missing layout reports the current time.
            return (layout != null) ? layout.LastWriteAccess : DateTime.Now;
        }

        /// <summary>
        /// The name must be both listed and stored, otherwise First throws
        /// InvalidOperationException. The name list and cache change inside the save callback,
        /// before the row is deleted.
        /// </summary>
        public void Delete(string name)
        {
            context.Save(tx =>
                             {
                                 dokumentInfos.Value.Remove(dokumentInfos.Value.First(di => di.Name == name));
                                 if (cache.ContainsKey(name))
                                     cache.Remove(name);
                                 log.Info("Listenlayout gelöscht: " + name);
                                 tx.Query<SerializedListenlayout>().First(sl => sl.Name == name && sl.Ordner == ordner).Delete();
                             }, IsolationLevel.ReadCommitted);
        }

        public System.Collections.Generic.IEnumerable<DokumentInfo> DokumentInfos
        {
            get { return dokumentInfos.Value; }
        }

        public bool Exists(string name)
        {
            // Checks only the name list, which triggers the lazy load on first use.
            return dokumentInfos.Value.Any(di => di.Name == name);
        }

        /// <summary>
        /// Always false; ListenlayoutStorageService uses the file storage for system layouts.
        /// </summary>
        public bool IsSystem
        {
            get { return false; }
        }

        public IDokumentContentInfo GetContentInfo(DokumentInfo dokumentInfo)
        {
            var c = GetContent(dokumentInfo.Name);
            return new DokumentContentInfo<Listenlayout>(dokumentInfo, c);
        }
    }
}
