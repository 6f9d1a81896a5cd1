using System;

namespace RenriNex.ValreRix.Basismodul
{
	/// <summary>
	/// Ein Dokument (Formular, Listenlayout) in einem <see cref="IDokumentStorage"/>, bezeichnet durch seinen Namen.
	/// </summary>
	public class DokumentInfo
	{
		private readonly IDokumentStorage storage;
		private readonly string name;

		public DokumentInfo(IDokumentStorage storage, string name)
		{
			this.storage = storage;
			this.name = name;
		}

		public IDokumentStorage Storage
		{
			get { return storage; }
		}

		public string Name
		{
			get { return name; }
		}

		public bool IsLastWriteAccessSupported
		{
			get { return storage.IsLastWriteAccessSupported; }
		}

		public DateTime LastWriteAccess
		{
			get { return storage.GetLastWriteAccess(name); }
		}

		public IDokumentContentInfo GetContentInfo()
		{
			return storage.GetContentInfo(this);
		}

		public void Delete()
		{
			storage.Delete(name);
		}
	}
}
