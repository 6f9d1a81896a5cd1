/*
 * Turns a nullable bool into a plain bool for WPF bindings, so null and false both become false,
 * and passes values back unchanged; it can also be used directly in XAML as a markup extension.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using System.Globalization;

namespace RenriNex.ValreRix.Basismodul {
	public class BoolConverter : MarkupExtension, IValueConverter {

		public override object ProvideValue(IServiceProvider serviceProvider) {
			return this;
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			return ((bool?) value) == true;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			return value;
		}
	}
}
