/*
 * Right-aligned text box for an optional int that converts between Text and Value.
 */
using System;
using System.Windows;

namespace RenriNex.ViewModels
{
    public class NullableIntTextBoxModel :
		ConvertedTextBoxModel<int?>
	{
		public NullableIntTextBoxModel(ViewModel owner) :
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
				// Blank text such as "  " clears Value, and "42" sets 42. Anything else, including
				// "4x" or a number beyond the int range, throws ArgumentException and leaves Value
				// unchanged.
				if (string.IsNullOrWhiteSpace(value))
				{
					this.Value = null;
					return;
				}

				int v;

				if (int.TryParse(value, out v))
				{
					this.Value = v;
					return;
				}

				throw new ArgumentException();
			}
		}
	}
}
