/*
 * Turns bound string values into doubles for one-way WPF bindings, reading either a comma or a dot
 * as the decimal separator and passing the value through unchanged when parsing fails.
 */
using ElvaRo.WPF.ChartingMVVM.Titles;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ElvaRo.WPF.ChartingMVVM.TypeConverters
{
    /// <summary>
    /// String to double converter.
    /// </summary>
    [Description("String to double converter.")]
    [ValueConversion(typeof(string), typeof(double))]
    public class StringToDoubleConverter : IValueConverter
    {
        static bool ParseDouble(string doubleString, out double result)
        {
            result = double.NaN;
            try
            {
                // Commas become dots so "1,5" parses as 1.5 under the invariant culture; "1,234.5"
                // becomes "1.234.5" and fails to parse.
                doubleString = doubleString.Replace(',', '.');
                result = double.Parse(doubleString, CultureInfo.InvariantCulture);
            }
            catch
            {
                // Any exception lands here, including the one from Replace on a null string, and
                // result stays NaN.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Converter method.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double result;
            // A non-string value arrives as null through the as cast. On failure the original
            // object is returned, and the culture argument is not used.
            if (ParseDouble(value as string, out result))
                return result;
            else
                return value;
        }

        /// <summary>
        /// Back converter method.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
