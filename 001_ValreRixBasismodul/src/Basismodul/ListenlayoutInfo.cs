/*
 * Names a list layout document kept in a document storage; it adds nothing to DokumentInfo.
 */
namespace RenriNex.ValreRix.Basismodul
{
	public class ListenlayoutInfo : DokumentInfo
	{
		public ListenlayoutInfo(IDokumentStorage dokumentStorage, string name)
			: base(dokumentStorage, name)
		{
		}
	}
}
