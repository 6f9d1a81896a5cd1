/*
 * Describes one grid column, saved as XML attributes and as JSON: its name, header and width. The
 * filter and data type fields stay out of the XML. The width is held in ActualWidth and written to
 * XML through ActualWidthM, converted with Listenlayout's PixelPerInch and MmPerInch factors.
 */
using System;
using System.Xml.Serialization;

using RenriNex.Remoting;

namespace RenriNex.ValreRix.Basismodul
{
	[JsonSerializable]
	public class GridColumnLayout
	{
		[XmlAttribute]
		public string ColumnName { get; set; }

		[XmlAttribute]
		public string Header { get; set; }

		[XmlIgnore]
		public double ActualWidth { get; set; }

		[XmlAttribute]
		public double ActualWidthM
		{
			// Divides by PixelPerInch and multiplies by MmPerInch; the setter does the reverse. A
			// round trip returns the original width up to floating-point rounding.
			get { return this.ActualWidth / Listenlayout.PixelPerInch * Listenlayout.MmPerInch; }
			set { this.ActualWidth = value * Listenlayout.PixelPerInch / Listenlayout.MmPerInch; }
		}

		[XmlIgnore]
		public string FilterType { get; set; }

		[XmlIgnore]
		public object FilterValue { get; set; }

		[XmlIgnore]
		public object[] FilterValues { get; set; }

		[XmlIgnore]
		public string FilterOperation { get; set; }

		[XmlIgnore]
		public string DefaultFilterOperation { get; set; }

		[XmlIgnore]
		public string DataType { get; set; }

		/// <summary>
		/// Columns match when names are equal and widths differ by less than 0.000001. NaN equals
		/// NaN, and NaN on one side also equals exactly 100.0 on the other.
		/// </summary>
		public override bool Equals(object obj)
		{
			GridColumnLayout column = obj as GridColumnLayout;
			return column != null
				   && this.ColumnName == column.ColumnName
				   && (double.IsNaN(this.ActualWidth) && double.IsNaN((column).ActualWidth)
					   || double.IsNaN(this.ActualWidth) && (column).ActualWidth == 100.0
					   || this.ActualWidth == 100.0 && double.IsNaN((column).ActualWidth)
					   || Math.Abs(this.ActualWidth - (column).ActualWidth) < 0.000001D);
		}

		public override int GetHashCode()
		{
			return this.ColumnName.GetHashCodeSafe() ^ this.ActualWidth.GetHashCode();
		}

		public override string ToString()
		{
			return this.ColumnName ?? string.Empty;
		}
	}
}
