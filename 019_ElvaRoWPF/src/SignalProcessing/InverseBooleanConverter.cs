/*
 * Negates a bound bool one way only; a value that is not a bool passes through unchanged, and
 * converting back throws NotSupportedException.
 */
using System;
using System.Windows.Data;
namespace ElvaRo.WPF.SignalProcessing
{
	[ValueConversion(typeof(bool), typeof(bool))]
	public class InverseBooleanConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value is bool)
			{
				return !(bool)value;
			}
			return value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
