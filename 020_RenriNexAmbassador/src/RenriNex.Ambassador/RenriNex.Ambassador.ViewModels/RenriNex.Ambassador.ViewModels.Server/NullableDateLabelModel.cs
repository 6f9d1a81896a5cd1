/*
 * Label for an optional date. Text is empty without a value and otherwise formatted with the given
 * format, by default "d", the current culture's short date pattern.
 */
using System;

namespace RenriNex.ViewModels
{
    public class NullableDateLabelModel :
		LabelModel<DateTime?>
	{
		private readonly string format;

		public NullableDateLabelModel(ViewModel owner, string format = "d")
			: base(owner)
		{
			this.format = format;
		}

		public override string Text
		{
			get
			{
				if (!this.Value.HasValue)
				{
					return String.Empty;
				}

				return this.Value.Value.ToString(this.format);
			}
			set { }
		}
	}
}
