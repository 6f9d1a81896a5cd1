/*
 * Right-aligned text box for an optional decimal.
 */
using System.Windows;

namespace RenriNex.ViewModels
{
    public class NullableDecimalTextBoxModel :
		ConvertedTextBoxModel<decimal?>
	{
		public NullableDecimalTextBoxModel(ViewModel owner) :
			base(owner)
		{
			this.TextAlignment = TextAlignment.Right;
		}

		public override string Text
		{
			get
			{
				if (!this.Value.HasValue)
				{
					return string.Empty;
				}

				return this.Value.ToString();
			}
			set
			{
				decimal v;

				// Parsed with the current culture. Empty or unparsable text such as "abc" sets
				// Value to null instead of failing.
				if (decimal.TryParse(value, out v))
				{
					this.Value = v;
					return;
				}

				this.Value = null;
			}
		}
	}
}
