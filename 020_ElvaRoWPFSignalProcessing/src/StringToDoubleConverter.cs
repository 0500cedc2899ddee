/*
 * Converts bound text to a double for WPF bindings. Every comma becomes a period and the string is
 * parsed with the invariant culture, so "3,5" and "3.5" both give 3.5. Text that fails to parse,
 * or a value that is not a string, is returned unchanged. Converting back is not supported.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;

namespace ElvaRo.WPF.SignalProcessing
{
    [ValueConversion(typeof(string), typeof(double))]
    public class StringToDoubleConverter : IValueConverter
    {
        private static bool IsConvertible(string text, out double dValue)//conversion of number format
        {
            dValue = double.NaN;
            try
            {
                // Every comma is replaced, so "1,000.5" becomes "1.000.5" and fails to parse.
                text = text.Replace(',', '.');
                dValue = double.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
                return true;
            }
            catch { return false; }
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double dValue;
            if (IsConvertible(value as string, out dValue))
                return dValue;
            return value;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
