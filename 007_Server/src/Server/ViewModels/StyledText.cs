/*
 * Pairs a fixed text with font size, weight and horizontal alignment settings of WPF types; only
 * the text is set through the constructor.
 */
using RenriNex.Remoting;
using System.Windows;

namespace RenriNex.ValreRix.Basismodul
{
	public class StyledText
	{
		private readonly string text;

		public StyledText(string text)
		{
			this.text = text;
		}

		public string Text => text;

		public double FontSize { get; set; }

		public FontWeight FontWeight { get; set; }

		public HorizontalAlignment HorizontalContentAlignment { get; set; }
	}
}
