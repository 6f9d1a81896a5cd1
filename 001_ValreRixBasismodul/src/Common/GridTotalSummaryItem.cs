/*
 * One total summary of a grid layout: the column being summarized, the column that shows the
 * result, and the kind of summary. Equality and the hash use all three fields, which lets
 * GridLayout compare summary lists regardless of order.
 */
using System;
using System.Xml.Serialization;
using RenriNex.Remoting;

namespace RenriNex.ValreRix.Basismodul
{
	[JsonSerializable]
	public class GridTotalSummaryItem
	{
		[XmlAttribute]
		public string ColumnName { get; set; }

		[XmlAttribute]
		public string ShowInColumnName { get; set; }

		[XmlAttribute]
		public GridSummaryType SummaryType { get; set; }

		public override bool Equals(object obj)
		{
			GridTotalSummaryItem item = obj as GridTotalSummaryItem;
			return item != null
				   && this.ColumnName == item.ColumnName
				   && this.ShowInColumnName == item.ShowInColumnName
				   && this.SummaryType == item.SummaryType;
		}

		public override int GetHashCode()
		{
			return this.ColumnName.GetHashCodeSafe()
				   ^ this.ShowInColumnName.GetHashCodeSafe()
				   ^ this.SummaryType.GetHashCode();
		}
	}
}
