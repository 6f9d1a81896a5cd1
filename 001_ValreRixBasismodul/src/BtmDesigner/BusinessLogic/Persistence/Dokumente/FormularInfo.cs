namespace RenriNex.ValreRix.Basismodul
{
	public class FormularInfo : DokumentInfo
	{
		public FormularInfo(IDokumentStorage dokumentStorage, string name)
			: base(dokumentStorage, name)
		{
		}
	}
}
