/*
 * Holds one cell address in A1 form, such as "B3", and the text to write there. The parameterless
 * constructor lets XmlSerializer create it, and both values are serialized as XML attributes.
 */
using System.Xml.Serialization;
using RenriNex.Entities;
using RenriNex.Remoting.Server;


namespace RenriNex.ValreRix.Basismodul
{
	public class ExportExcelCell
	{
	    private string name;
	    private string content;

	    public ExportExcelCell()
	    {
	    }

	    public ExportExcelCell(string name, string content)
	    {
	        this.name = name;
	        this.content = content;
	    }

	    [XmlAttribute]
		[Remote(Fetch = true)]
		public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

		[XmlAttribute]
		[Remote(Fetch = true)]
		public string Content
		{
			get { return this.content; }
			set { this.content = value; }
		}
	}
}
