/*
 * One sort entry of a grid layout: a column name and its direction, compared by value so
 * GridLayout can match sort lists position by position.
 */
using System;
using System.Xml.Serialization;
using RenriNex.Remoting;

namespace RenriNex.ValreRix.Basismodul
{
	[JsonSerializable]
	public class GridSortInfoItem
	{
		[XmlAttribute]
		public string ColumnName { get; set; }

		[XmlAttribute]
		public SortDirection SortOrder { get; set; }

		public override bool Equals(object obj)
		{
			var sortInfo = obj as GridSortInfoItem;
			return sortInfo != null && this.ColumnName == sortInfo.ColumnName && this.SortOrder == sortInfo.SortOrder;
		}

		public override int GetHashCode()
		{
			return this.ColumnName.GetHashCodeSafe() ^ this.SortOrder.GetHashCode();
		}
	}
}
