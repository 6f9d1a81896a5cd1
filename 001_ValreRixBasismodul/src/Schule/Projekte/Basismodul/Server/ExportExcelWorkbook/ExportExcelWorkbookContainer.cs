/*
 * XML root that wraps exactly one workbook. XmlSerializer cannot handle the interface-typed
 * Workbook, so that property is ignored and exposed instead as a one-element array. The element
 * name of the array item picks the concrete type.
 */
using System.Linq;
using System.Xml.Serialization;


namespace RenriNex.ValreRix.Basismodul
{
	[XmlRoot]
	public class ExportExcelWorkbookContainer
	{
		[XmlIgnore]
		public IExportExcelWorkbook Workbook { get; set; }

		[XmlArray(nameof(Workbook))]
		[XmlArrayItem(nameof(ExportExcelWorkbook), typeof(ExportExcelWorkbook))]
		[XmlArrayItem(nameof(StalaExportExcelWorkbook), typeof(StalaExportExcelWorkbook))]
		public object[] WorkbookSerialization
		{
			get => new object[] { Workbook };
			// Single throws unless the deserialized array holds exactly one item.
			set => Workbook = (IExportExcelWorkbook)value.Single();
		}
	}
}
