namespace RenriNex.ValreRix.Basismodul
{
	/// <summary>
	/// Ein geladenes Dokument mit seiner <see cref="DokumentInfo"/>.
	/// </summary>
	public class DokumentContentInfo<T> : IDokumentContentInfo
	{
		public DokumentContentInfo(DokumentInfo dokumentInfo, T content)
		{
			DokumentInfo = dokumentInfo;
			Content = content;
		}

		public DokumentInfo DokumentInfo { get; }

		public T Content { get; }
	}
}
