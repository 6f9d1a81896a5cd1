using System;
using System.IO;


namespace RenriNex.ValreRix.Basismodul
{
	/// <summary>
	/// Schreibt die Werte der Schulstatistik in eine Kopie der Excel-Datei, die der Benutzer angibt.
	/// </summary>
	public class StalaExcelExporter : ExcelExporter
	{
		public StalaExcelExporter(StalaExportExcelWorkbook workbook, Action<string> logAction, string inputExcelFile)
			: base(SetFileName(workbook, inputExcelFile), logAction, Path.GetDirectoryName(Path.GetFullPath(inputExcelFile)))
		{
		}

		private static StalaExportExcelWorkbook SetFileName(StalaExportExcelWorkbook workbook, string inputExcelFile)
		{
			workbook.FileName = Path.GetFileName(inputExcelFile);
			return workbook;
		}
	}
}
