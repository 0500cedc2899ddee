/*
 * Turns a bound caption value into a Visibility so that an empty caption takes no layout space.
 * The conversion only works one way.
 */
using System.Windows;
using System.Windows.Data;

namespace ElvaRo.WPF.SignalProcessing
{
    [ValueConversion(typeof(string), typeof(Visibility))]
    public class CaptionVisibilityConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility visibility = Visibility.Visible;

            // The as-cast gives null for a non-string value, so null, an empty string and any
            // non-string all become Collapsed. Everything else stays Visible.
            if (string.IsNullOrEmpty(value as string))
            {
                visibility = Visibility.Collapsed;
            }
            return visibility;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Converting back is not supported and always returns null.
            return null;
        }

        #endregion
    }
}
