using System;
using System.Globalization;
using System.Windows.Data;

namespace UHPC_Plot.UserControls
{
    /// <summary>
    /// Checks a radio button when the bound enum value is named by the parameter, and sets that
    /// value when it is checked.
    /// </summary>
    public class EnumMatchConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && value.ToString() == (string)parameter;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool isChecked && isChecked ? Enum.Parse(targetType, (string)parameter) : Binding.DoNothing;
        }
    }
}
