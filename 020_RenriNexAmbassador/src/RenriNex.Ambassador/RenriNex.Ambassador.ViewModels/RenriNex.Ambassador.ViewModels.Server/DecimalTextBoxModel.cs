using System.Globalization;
using System.Windows;

namespace RenriNex.ViewModels
{
    public class DecimalTextBoxModel :
		ConvertedTextBoxModel<decimal>
	{
		public DecimalTextBoxModel(ViewModel owner) :
			base(owner)
		{
			this.TextAlignment = TextAlignment.Right;
			this.Value = 0m;
		}

		public override string Text
		{
			get { return this.Value.ToString(); }
			set
			{
				decimal v;

				if (decimal.TryParse(value, out v))
				{
					this.Value = v;
				}
			}
		}
	}

    public class NullableCurrencyTextBoxModel :
		ConvertedTextBoxModel<decimal?>
	{
		public NullableCurrencyTextBoxModel(ViewModel owner) :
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

				return this.Value.Value.ToString("C");
			}
			set
			{
				decimal v;

				if (decimal.TryParse(value, NumberStyles.Currency, CultureInfo.CurrentCulture, out v))
				{
					this.Value = v;
					return;
				}

				this.Value = null;
			}
		}
	}
}
