/*
 * Holds a grid's saved layout: its columns, total summaries and sort entries, serialized as XML
 * arrays and JSON. The first GroupCount sort entries are the grouping columns. The static Equals
 * compares two layouts by value; order matters for columns and sort entries but not for summaries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using RenriNex.Entities;
using RenriNex.Remoting;

namespace RenriNex.ValreRix.Basismodul
{
	[JsonSerializable]
	public class GridLayout
	{
		/// <summary>
		/// These lists are readonly and exposed only through getters; XmlSerializer fills such
		/// collections by adding to them.
		/// </summary>
		private readonly List<GridColumnLayout> columns = new List<GridColumnLayout>();
		private readonly List<GridTotalSummaryItem> totalSummaryItems = new List<GridTotalSummaryItem>();
		private readonly List<GridSortInfoItem> sortInfoItems = new List<GridSortInfoItem>();

		[XmlArray("Columns")]
		[XmlArrayItem("Column", typeof(GridColumnLayout))]
		public List<GridColumnLayout> Columns
		{
			get { return this.columns; }
		}

		[XmlArray("TotalSummary")]
		[XmlArrayItem("TotalSummaryItem", typeof(GridTotalSummaryItem))]
		public List<GridTotalSummaryItem> TotalSummaryItems
		{
			get { return this.totalSummaryItems; }
		}

		[XmlArray("SortInfo")]
		[XmlArrayItem("SortInfoItem", typeof(GridSortInfoItem))]
		public List<GridSortInfoItem> SortInfoItems
		{
			get { return this.sortInfoItems; }
		}

		[XmlAttribute]
		public int GroupCount { get; set; }

		[XmlIgnore]
		public string FilterString { get; set; }

		[XmlIgnore]
		public bool IsFilterEnabled { get; set; }

		public bool IsGrouped(string columnName)
		{
			// Example: with GroupCount 2 and sort items A, B, C, IsGrouped("B") is true and
			// IsGrouped("C") is false.
			return this.sortInfoItems.Take(this.GroupCount).Any(item => item.ColumnName == columnName);
		}

		/// <summary>
		/// Both layouts must be non-null. FilterString and IsFilterEnabled are not compared.
		/// </summary>
		public static bool Equals(GridLayout layout1, GridLayout layout2)
		{
			return layout1.GroupCount == layout2.GroupCount
				   && OrderedListEquals(layout1.Columns, layout2.Columns)
				   && ListEquals(layout1.TotalSummaryItems, layout2.TotalSummaryItems)
				   && OrderedListEquals(layout1.SortInfoItems, layout2.SortInfoItems);
		}

		private static bool OrderedListEquals(IEnumerable list1, IEnumerable list2)
		{
			var l1 = list1.Cast<object>().ToArray();
			var l2 = list2.Cast<object>().ToArray();
			// With object arguments, Equals resolves to object.Equals(object, object). Two nulls
			// are equal, and otherwise each item's own Equals override decides.
			return l1.Length == l2.Length && Enumerable.Range(0, l1.Length).All(index => Equals(l1[index], l2[index]));
		}

		private static bool ListEquals(IEnumerable list1, IEnumerable list2)
		{
			var l1 = list1.Cast<object>();
			var l2 = list2.Cast<object>();
			// Counts must match, and every item needs an equal partner on the other side.
			// Duplicates are not paired off, so [a, a, b] and [a, b, b] count as equal.
			return l1.Count() == l2.Count()
				   && l1.All(i1 => l2.Any(i2 => Equals(i1, i2)))
				   && l2.All(i2 => l1.Any(i1 => Equals(i1, i2)));
		}
	}
}
