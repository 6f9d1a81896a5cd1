/*
 * Declares the rich-text operations that forms need, namely PDF creation, DOCX conversion and
 * field listing, behind an abstract type reached through the static, settable Instance.
 */
namespace RenriNex.ValreRix.Basismodul
{
	using System.Collections.Generic;
	using System.IO;

	public abstract class RichEditorAbstractionLayer
	{
		public abstract byte[] CreatePdf(
			Formular formular,
			Formular templateFormular,
			FormularDataSource dataSource
		);


		public abstract byte[] ConvertToDocx(
			Stream realStream,
			string ext
		);

		public abstract IEnumerable<string> GetFields(
			Formular formular,
			Formular templateFormular
		);

		public static RichEditorAbstractionLayer Instance { get; set; }
	}
}
