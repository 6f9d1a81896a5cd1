/*
 * Pairs two stores for the same folder name and routes each call by FormularId.IsSystem. When it
 * is true, the call goes to a file store in a subfolder of the system forms directory; otherwise
 * it goes to a database store. The database store is given this service as its owner, and the file
 * store takes no owner.
 */
using System;
using System.IO;
using RenriNex.Entities;
using log4net;

namespace RenriNex.ValreRix.Basismodul
{
	public class FormularStorageService : DisposableObject
	{
		private readonly IDokumentStorage<Formular> fileStorage;
		private readonly IDokumentStorage<Formular> dbStorage;


		public FormularStorageService( DisposableObject owner, ItemPersistenceService<BasisItemContext> persistenceService, FileSystemService fileSystemService, string ordner )
			: base( owner )
		{
			// For example, ordner "Briefe" gives the directory <base>\Daten\Formulare\Briefe.
			this.fileStorage = new FormularFileStorage( Path.Combine( fileSystemService.SystemFormulareDirectory, ordner ) );
			this.dbStorage = new FormularDBStorage( this, persistenceService, ordner );
		}

		public IDokumentStorage<Formular> FileStorage
		{
			get
			{
				return this.fileStorage;
			}
		}

		public IDokumentStorage<Formular> DBStorage
		{
			get
			{
				return this.dbStorage;
			}
		}

		/// <summary>
		/// Lädt ein Formular von dem in der gegebenen <code>FormularId</code> angegebenen Ort.
		/// </summary>
		/// <param name="id">Formularidentifier</param>
		/// <returns>Saved Formular</returns>
		public Formular Load( FormularId id )
		{
			// Load rejects a null or empty name with NotSupportedException. Save has no such check
			// and passes id.Name directly to the chosen store.
			var storage = id.IsSystem ? fileStorage : dbStorage;

			if ( !string.IsNullOrEmpty( id.Name ) )
				return storage.GetContent( id.Name );
			else
				throw new NotSupportedException( "Es muss eine formularId angegeben werden" );
		}

		/// <summary>
		/// Speichert ein Formular
		/// </summary>
		/// <param name="id">Formularidentifier</param>
		/// <param name="formular">Formular</param>
		public void Save( FormularId id, Formular formular )
		{
			var storage = id.IsSystem ? fileStorage : dbStorage;

			storage.SetContent( id.Name, formular );
		}
	}
}
