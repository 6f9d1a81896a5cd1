namespace RenriNex.ValreRix.Basismodul
{
	/// <summary>
	/// Wandelt die Word-Dokumente der Formulare um; die Umsetzung (Dokument-Engine) setzt der Server beim Start (<see cref="Instance"/>).
	/// </summary>
	public abstract class RichTextConverterAbstractionLayer
	{
		public static RichTextConverterAbstractionLayer Instance { get; set; }

		/// <summary>Ein Formular der Versionen vor 3 (.doc/.docx mit Feldern der Steuerdaten) als RTF mit Seriendruckfeldern.</summary>
		public abstract byte[] ConvertLegacy(byte[] daten, string dateityp, Formulare.Xaml.Document legacyDoc);

		/// <summary>RTF als .docx.</summary>
		public abstract byte[] Convert(byte[] daten, Formulare.Xaml.Document doc);
	}
}
