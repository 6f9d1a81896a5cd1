/*
 * Collects the named target cells of one worksheet. Cells are serialized as "Cell" items under
 * "Cells", and ExcelExporter finds the worksheet by Name.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using RenriNex.Entities;
using RenriNex.Remoting.Server;


namespace RenriNex.ValreRix.Basismodul
{
	public class ExportExcelSheet
	{
	    private string name;

		private readonly List<ExportExcelCell> cells = new List<ExportExcelCell>();

	    public ExportExcelSheet()
	    {
	    }

	    public ExportExcelSheet(string name)
	    {
	        this.name = name;
	    }

	    [XmlAttribute]
		[Remote(Fetch = true)]
		public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

		[XmlArray("Cells")]
		[XmlArrayItem("Cell", typeof(ExportExcelCell))]
		[Remote(Fetch = true)]
		public List<ExportExcelCell> Cells
		{
			get { return this.cells; }
		}

		public void Add(string cellName, string cellContent)
		{
			this.cells.Add(new ExportExcelCell(cellName, cellContent));
		}

		/// <summary>
		/// Turns a 1-based column number into one or two letters. For column 28, rest is 27 % 26 =
		/// 1 and cnt is 1, which gives "AB", so row 4 becomes "AB4". Column 1 gives "A".
		/// </summary>
		public void Add(int rowIndex, int columnIndex, string cellContent)
		{
			int rest = (columnIndex - 1) % 26;
			int cnt = (columnIndex - 1) / 26;

			if(cnt > 0)
				Add($"{ (char)(cnt - 1 + 65) }{ (char)(rest + 65) }{ rowIndex }", cellContent);
			else
				Add($"{ (char)(rest + 65) }{ rowIndex }", cellContent);
		}
		/// <summary>
		/// The column letters are prefixed to the row, so "C" and 5 give "C5".
		/// </summary>
		public void Add(int rowIndex, string columnIndex, string cellContent)
		{
			Add(columnIndex + rowIndex, cellContent);
		}
	}
}
