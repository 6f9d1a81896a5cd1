/*
 * Control model whose value is an optional DateTime, with no added behaviour.
 */
using System;

namespace RenriNex.ViewModels
{
    public class NullableDatePickerModel :
		CommonControlModel<DateTime?>
	{
		public NullableDatePickerModel(ViewModel owner)
			: base(owner)
		{
		}
	}
}
