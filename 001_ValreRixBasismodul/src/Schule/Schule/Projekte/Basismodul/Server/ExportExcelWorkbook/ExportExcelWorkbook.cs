/*
 * Describes one export: the name of a template file, an output file name, and the sheets with
 * their cells. CreateExporter points the exporter at the "Statistik" subfolder of datenDir, which
 * is where the template is read from.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using RenriNex.Entities;
using RenriNex.Remoting.Server;


namespace RenriNex.ValreRix.Basismodul
{
	public class ExportExcelWorkbook : IExportExcelWorkbook
	{
		[XmlAttribute]
		public string FileName { get; set; }

		[XmlAttribute]
		public string OutputFileName { get; set; }

		public IExcelExporter CreateExporter(Action<string> logAction, string datenDir)
		{
			return new ExcelExporter(this, logAction, Path.Combine(datenDir, "Statistik"));
		}

		[XmlArray("Sheets")]
		[XmlArrayItem("Sheet", typeof(ExportExcelSheet))]
		public List<ExportExcelSheet> Sheets { get; } = new List<ExportExcelSheet>();
	}
}
