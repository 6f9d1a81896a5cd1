/*
 * Derives fixed paths under the application's base directory. The Daten and Sql folders are
 * computed once in the constructor. The forms and list-layout folders and the stammdaten.xml and
 * Schulbezirksverzeichnis.csv files under Daten are combined anew on each get. No path is checked
 * for existence.
 */
using System;
using System.IO;

namespace RenriNex.ValreRix.Basismodul
{
	public class FileSystemService
	{
		#region Fields

		private readonly string datenDirectory;
		private readonly string sqlDirectory;

		#endregion Fields


		#region Public Constructors

		public FileSystemService()
		{
			datenDirectory = Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "Daten" );
			sqlDirectory = Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "Sql" );
		}

		#endregion Public Constructors


		#region Properties

		public string DatenDirectory
		{
			get
			{
				return datenDirectory;
			}
		}

		public string SqlDirectory
		{
			get
			{
				return sqlDirectory;
			}
		}

		/// <summary>
		/// FormularStorageService appends a folder name to this path for each file store.
		/// </summary>
		public string SystemFormulareDirectory
		{
			get
			{
				return Path.Combine( this.DatenDirectory, "Formulare" );
			}
		}

		public string SystemListenlayoutsDirectory
		{
			get
			{
				return Path.Combine( this.DatenDirectory, "Listenlayouts" );
			}
		}

		public string StammdatenFile
		{
			get
			{
				return Path.Combine( this.DatenDirectory, "stammdaten.xml" );
			}
		}

		public string SchulbezirksverzeichnisFile
		{
			get
			{
				return Path.Combine( this.DatenDirectory, "Schulbezirksverzeichnis.csv" );
			}
		}

		#endregion Properties
	}
}
