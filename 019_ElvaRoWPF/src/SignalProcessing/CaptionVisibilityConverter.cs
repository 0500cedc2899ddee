/*
 * Turns a bound string into a Visibility for WPF bindings: text shows its element, while a null,
 * empty or non-string value collapses it so it takes no layout space.
 */
using System;
using System.Windows.Data;

namespace ElvaRo.WPF.SignalProcessing
{
    [ValueConversion(typeof(string), typeof(System.Windows.Visibility))]
    public class CaptionVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            System.Windows.Visibility visibility = System.Windows.Visibility.Visible;

            // The as-cast yields null for non-string values, so they collapse too.
            if (string.IsNullOrEmpty(value as string))
            {
                visibility = System.Windows.Visibility.Collapsed;
            }

            return visibility;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
