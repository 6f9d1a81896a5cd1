/*
 * Journal entry that carries a file, with its bytes held in a separate AnhangDaten record that is
 * created along with it. Blob passes through the blob of that record. FileSource returns the bytes
 * only when the blob holds data and FileType is set, and returns null otherwise.
 */
using System;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
	[TableName("Anhang")]
	public class Anhang : Journaleintrag
	{
		private string fileType;
		private AnhangDaten anhangDaten = new AnhangDaten();

		protected Anhang() {}

		[CompositionMember("FK_Anhang_Daten", Fetch = false)]
		public virtual AnhangDaten AnhangDaten
		{
			get { return anhangDaten; }
			protected set { anhangDaten = value; }
		}

		[PropertyMember]
		public virtual Blob Blob { get { return anhangDaten.Blob; } }

		#region Anhang Media
		public virtual byte[] FileSource
		{
			get
			{
				if (!anhangDaten.Blob.IsNull && FileType != null)
				{
					return anhangDaten.Blob.GetBlob();
				}
				return null;
			}
		}

		[ColumnMember(10)]
		public virtual string FileType
		{
			get { return fileType; }
			set
			{
				if (value == null)
				{
					this.Set(() => FileType, ref fileType, value);
				}
				else
				{
					this.Set(() => FileType, ref fileType, value);
				}
			}
		}
		public virtual event EventHandler FileTypeChanged
		{
			add { Events.AddHandler(() => FileType, value); }
			remove { Events.RemoveHandler(() => FileType, value); }
		}
		#endregion
	}
}
