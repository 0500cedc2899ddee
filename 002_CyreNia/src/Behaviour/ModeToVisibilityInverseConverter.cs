/*
 * Opposite of the mode converter, without its Edit mapping: returns "Collapsed" when the value
 * equals the parameter and "Visible" otherwise.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CyreNia.Behaviour
{
    class ModeToVisibilityInverseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
                              CultureInfo culture)
        {
            if (!value.Equals(parameter))
                return "Visible";
            return "Collapsed";
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                                  CultureInfo culture)
        {
            // Only "Collapsed" converts back, yielding the parameter. Other values leave the
            // source untouched.
            if (!value.Equals("Collapsed"))
                return Binding.DoNothing;

            return parameter;
        }
    }
}
