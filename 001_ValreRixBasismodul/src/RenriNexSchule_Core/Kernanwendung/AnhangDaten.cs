/*
 * Separate record holding one attachment's raw bytes in column Daten.
 */
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
	[TableName("AnhangDaten")]
	public class AnhangDaten : BasisItem
	{
		private readonly Blob blob = new Blob();

		[BlobMember(ColumnName = "Daten")]
		public virtual Blob Blob { get { return blob; } }
	}
}
