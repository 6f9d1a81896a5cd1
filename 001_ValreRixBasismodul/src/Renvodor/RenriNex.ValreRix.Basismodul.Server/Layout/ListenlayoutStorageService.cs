/*
 * Chooses between two stores for the list layouts of one folder. System layouts come from files
 * under SystemListenlayoutsDirectory, all others from the database through ListenlayoutDBStorage.
 * ListenlayoutId.IsSystem decides which store Load and Save use, and a null folder means the
 * Schüler folder.
 */
using System;
using RenriNex.Entities;

using System.IO;

namespace RenriNex.ValreRix.Basismodul
{
    public class ListenlayoutStorageService : DisposableObject
    {
        public const string OrdnerSchüler = "Schüler";
        public const string OrdnerLehrerBewegung = "LehrerBewegung";
        public const string OrdnerMahlzeiten = "Mahlzeiten";
        public const string OrdnerLLS = "LLS";

        private const string DefaultListenlayoutName = "Aktuelle Schüler";

        private readonly IDokumentStorage<Listenlayout> fileStorage;
        private readonly IDokumentStorage<Listenlayout> dbStorage;

        public ListenlayoutStorageService(
            DisposableObject owner,
            ItemPersistenceService<BasisItemContext> persistenceService,
            FileSystemService fileSystemService,
            string ordner)
            : base(owner)
        {
            if (ordner == null)
                ordner = OrdnerSchüler;

            fileStorage = new ListenlayoutFileStorage(Path.Combine(fileSystemService.SystemListenlayoutsDirectory, ordner));
            dbStorage = new ListenlayoutDBStorage(this, persistenceService, ordner);
        }

        public IDokumentStorage<Listenlayout> FileStorage
        {
            get { return fileStorage; }
        }

        public IDokumentStorage<Listenlayout> DBStorage
        {
            get { return dbStorage; }
        }

        /// <summary>
        /// Always a system id. When the default file is missing the name is empty, which makes Load
        /// return a fresh Listenlayout with default settings.
        /// </summary>
        public ListenlayoutId GetDefaultId()
        {
            if (fileStorage.Exists(DefaultListenlayoutName))
                return new ListenlayoutId(true, DefaultListenlayoutName);
            return new ListenlayoutId(true, string.Empty);
        }

        /// <summary>
        /// A null id stands for the default. The empty-name check applies to both stores. Otherwise
        /// the result is whatever the chosen store returns, which for the database is null when the
        /// name is unknown.
        /// </summary>
        public Listenlayout Load(ListenlayoutId id)
        {
            if (id == null)
                id = GetDefaultId();

            var storage = id.IsSystem ? fileStorage : dbStorage;

            if (string.IsNullOrEmpty(id.Name))
                return new Listenlayout();

            return storage.GetContent(id.Name);
        }

        /// <summary>
        /// Unlike Load, id must not be null here; the layout goes to the store chosen by IsSystem
        /// under id.Name.
        /// </summary>
        public void Save(ListenlayoutId id, Listenlayout layout)
        {
            var storage = id.IsSystem ? fileStorage : dbStorage;
            storage.SetContent(id.Name, layout);
        }
    }
}
