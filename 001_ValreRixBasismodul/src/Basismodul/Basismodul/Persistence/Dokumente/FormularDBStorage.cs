/*
 * Stores forms as SerializedFormular rows for one folder and keeps an in-memory observable list of
 * their names. The constructor fills that list once from the rows whose Ordner matches. SetContent
 * adds to the list only when it creates a row, and Delete removes from it. Every read and write
 * runs on one context from the persistence service in a ReadCommitted transaction. GetContent
 * rebuilds a Formular from the stored Daten, Steuerdaten and Dateityp through
 * LegacyFormularConverter, and SetContent stores control data built by the same converter. Exists
 * answers from the list, not from the database.
 */
using System;
using RenriNex.Entities;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using log4net;

namespace RenriNex.ValreRix.Basismodul
{
    public class FormularDBStorage : DisposableObject, IDokumentStorage<Formular>
    {
        private static readonly ILog log = LogManager.GetLogger( typeof( FormularDBStorage ) );

        private readonly ItemPersistenceService<BasisItemContext> persistenceService;
        private readonly String ordner;
        private readonly BasisItemContext context;
        private readonly ObservableCollection<DokumentInfo> dokumentInfos;

        public FormularDBStorage( DisposableObject owner, ItemPersistenceService<BasisItemContext> persistenceService, String ordner )
            : base( owner )
        {
            this.persistenceService = persistenceService;
            this.ordner = ordner;

            this.context = persistenceService.CreateContext( this );

            this.dokumentInfos = new ObservableCollection<DokumentInfo>();
            // Only names are loaded here; the content of a form is read when GetContent is called.
            // Rows added later through another context are not in the list.
            using ( var tx = context.BeginTransaction( IsolationLevel.ReadCommitted ) )
                foreach ( var sl in tx.Query<SerializedFormular>().Where( sf => sf.Ordner == ordner ) )
                    this.dokumentInfos.Add( new FormularInfo( this, sl.Name ) );
        }

        public string OrdnerId
        {
            // OrdnerId and Ordner both return the folder string given to the constructor.
            get { return ordner; }
        }

        public string Ordner
        {
            get { return ordner; }
        }

        public Formular GetContent( String name )
        {
            using ( var tx = context.BeginTransaction( IsolationLevel.ReadCommitted ) )
            {
                // Rows match on both name and folder, so the same name can occur in other folders
                // without a clash.
                SerializedFormular sl = tx.Query<SerializedFormular>().FirstOrDefault( item => item.Name == name && item.Ordner == ordner );
                return LegacyFormularConverter.Convert( sl.Daten, sl.Steuerdaten, sl.Dateityp );
            }
        }

        public void SetContent( String name, Formular formular )
        {
            // newItem is set inside the save callback only when no matching row exists. It stays
            // null when an existing row is overwritten.
            SerializedFormular newItem = null;
            context.Save(
                tx =>
                {
                    SerializedFormular sl = tx.Query<SerializedFormular>().FirstOrDefault( item => item.Name == name && item.Ordner == ordner );
                    if ( sl == null )
                    {
                        sl = context.Create<SerializedFormular>();
                        sl.Name = name;
                        sl.Ordner = ordner;
                        newItem = sl;
                    }
                    sl.Daten = formular.Daten;
                    sl.Steuerdaten = LegacyFormularConverter.CreateSteuerdaten( formular );
                    sl.Dateityp = formular.Dateityp;
                },
                IsolationLevel.ReadCommitted );

            // The list grows only for new rows, so saving an existing form again adds no duplicate
            // name.
            if ( newItem != null )
                this.dokumentInfos.Add( new FormularInfo( this, newItem.Name ) );
        }

        public bool IsLastWriteAccessSupported
        {
            get { return false; }
        }

        public DateTime GetLastWriteAccess( string name )
        {
            // Fixed value of 1 January year 1, in line with IsLastWriteAccessSupported returning
            // false.
            return new DateTime( 1, 1, 1 );
        }

        public void Delete( String name )
        {
            context.Save( tx =>
            {
                // The list entry is removed inside the save callback, before the row itself is
                // deleted.
                this.dokumentInfos.Remove( this.dokumentInfos.FirstOrDefault( di => di.Name == name ) );

                log.Info( "Formular gelöscht: " + name );
                tx.Query<SerializedFormular>().FirstOrDefault( sl => sl.Name == name && sl.Ordner == ordner ).Delete();
            },
            IsolationLevel.ReadCommitted );
        }

        public System.Collections.Generic.IEnumerable<DokumentInfo> DokumentInfos
        {
            get { return this.dokumentInfos; }
        }


        public bool Exists( string name )
        {
            // Checks only the cached names, which are filled at construction and updated by
            // SetContent and Delete.
            return this.dokumentInfos.Any( di => di.Name == name );
        }

        public Boolean IsSystem
        {
            get
            {
                return false;
            }
        }


        public IDokumentContentInfo GetContentInfo( DokumentInfo dokumentInfo )
        {
            return null;
        }


    }
}
