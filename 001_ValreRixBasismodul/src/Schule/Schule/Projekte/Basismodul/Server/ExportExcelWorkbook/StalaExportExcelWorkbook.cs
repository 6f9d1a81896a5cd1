using System;
using System.IO;
using System.Xml.Serialization;


namespace RenriNex.ValreRix.Basismodul
{
	/// <summary>
	/// Die Werte der Schulstatistik (Stala) für die Excel-Datei des Statistischen Landesamts.
	/// </summary>
	public class StalaExportExcelWorkbook : ExportExcelWorkbook
	{
		[XmlAttribute]
		public int LaufendesSchuljahr { get; set; }

		public new IExcelExporter CreateExporter(Action<string> logAction, string datenDir)
		{
			return new StalaExcelExporter(this, logAction, Path.Combine(datenDir, "Statistik", FileName));
		}
	}
}
