/*
 * Contracts for a named document store. Callers can check, delete and list documents by name, read
 * last-write times where that is supported, and get content info for each document. The generic
 * version adds typed reading and writing of content under the same name.
 */
using System;
using System.Collections.Generic;


using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
  public interface IDokumentContentInfo
  {
    DokumentInfo DokumentInfo { get; }
  }

	public interface IDokumentStorage
	{
		#region Instance Properties
		string OrdnerId { get; }
		string Ordner { get; }
		bool IsLastWriteAccessSupported { get;}
		#endregion

		#region Instance Methodren
		DateTime GetLastWriteAccess(string name);
		void Delete(string name);
		IEnumerable<DokumentInfo> DokumentInfos { get; }
		bool Exists(string name);
		bool IsSystem { get;}
		IDokumentContentInfo GetContentInfo(DokumentInfo dokumentInfo);
		#endregion
	}

  public interface IDokumentStorage<T> : IDokumentStorage
  {
    T GetContent(string name);
    void SetContent(string name, T content);
  }
}
