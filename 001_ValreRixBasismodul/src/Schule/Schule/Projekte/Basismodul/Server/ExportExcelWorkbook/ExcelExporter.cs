/*
 * Fills a copy of a template workbook with cell values. CreateExcelFile copies FileName from dir
 * into a new temporary folder, opens the copy with ClosedXML, and writes every sheet's cells. It
 * then saves the copy and returns its path, leaving the template unchanged. Progress text goes to
 * logAction. Cancel is checked before each cell, so after it is set the remaining cells are
 * skipped but the partly filled file is still saved.
 */
using System;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using log4net;


namespace RenriNex.ValreRix.Basismodul
{
	public class ExcelExporter : IExcelExporter
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(ExcelExporter));
		private readonly ExportExcelWorkbook exportContext;
		private readonly Action<string> logAction;
		private readonly string dir;


		public ExcelExporter(ExportExcelWorkbook exportContext, Action<string> logAction, string dir)
		{
			this.exportContext = exportContext;
			this.logAction = logAction;
			this.dir = dir;
		}

		public bool Cancel { get; set; }

		public string CreateExcelFile()
		{
			// A new GUID folder per call keeps concurrent exports of the same FileName apart.
			// File.Copy throws if the target already exists.
			var outputDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			var filePath = Path.Combine(outputDir, exportContext.FileName);
			AddLog($"Bereite Export vor...");
			
			log.Debug($"OutputDir: {outputDir}");
			Directory.CreateDirectory(outputDir);
			File.Copy(Path.Combine(dir, exportContext.FileName), filePath);
			
			AddLog($"Öffne Excel-Datei");
			var workbook = new XLWorkbook(filePath);
			var sheets = exportContext.Sheets;
			foreach (var sheet in sheets)
			{
				FillSheet(workbook, sheet);
			}

			AddLog($"Speichere Excel-Datei");
			workbook.Save();

			return filePath;
		}

		private void AddLog(string s)
		{
			logAction.Invoke(s);
		}

		private void FillSheet(IXLWorkbook workbook, ExportExcelSheet sheet)
		{
			AddLog($"Fülle Arbeitsblatt: {sheet.Name}");
			var worksheet = workbook.Worksheets.FirstOrDefault(w => w.Name == sheet.Name); // ClosedXML 0.105: Worksheet(name) throws for a missing sheet
			if(worksheet == null)
				return;
			
			foreach (var cell in sheet.Cells)
			{
				// Breaking only ends this sheet's loop. Later sheets are still visited but write
				// nothing while Cancel stays true.
				if (Cancel)
					break;

				AddLog($"Schreibe Zelle {cell.Name}: {cell.Content}");
				// Content that parses as an int is stored as a number, and anything else as text.
				// For example, "42" becomes a number, while "4.2" and "" stay text.
				worksheet.Cell(cell.Name).Value = int.TryParse(cell.Content, out var num) ? (XLCellValue)num : cell.Content;
			}
		}
	}
}
