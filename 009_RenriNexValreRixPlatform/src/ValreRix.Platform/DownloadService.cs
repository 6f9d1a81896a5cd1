/*
 * Process-wide registry that maps newly generated guids to downloadable data. Each entry is
 * removed when its owner is disposed, and every access locks the dictionary.
 */
using System;
using System.Collections.Generic;

namespace RenriNex.ValreRix.Platform
{
	public class DownloadService
	{
		private readonly Dictionary<Guid, BinaryData> dict = new Dictionary<Guid, BinaryData>();

		#region Singleton

		private DownloadService()
		{ }

		private static readonly DownloadService instance = new DownloadService();
		public static DownloadService Instance
		{
			get { return instance; }
		}
		#endregion

		public BinaryData GetItem(Guid guid)
		{
			lock (dict)
			{
				if (dict.ContainsKey(guid))
				{
					return dict[guid];
				}
				// An unknown guid gives null, and DownloadApp then sends nothing.
				return null;
			}
		}

		public Guid Register(BinaryData item)
		{
			lock (dict)
			{
				if (item != null)
				{
					Guid guid = Guid.NewGuid();
					dict.Add(guid, item);

					// The handler captures this entry's guid, so disposing the owner removes only
					// that entry.
					item.Owner.Disposed += new EventHandler(
						delegate
						{
							lock (dict)
							{
								dict.Remove(guid);
							}
						}
					);

					return guid;
				}
				// A null item stores nothing and returns Guid.Empty.
				return Guid.Empty;
			}
		}
	}
}
