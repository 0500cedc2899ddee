/*
 * Converter that returns the string "Visible" when the value equals the converter parameter and
 * "Collapsed" otherwise. CreateModes.Edit is first mapped to Create.
 */
using System;
using System.Globalization;
using CyreNia.ViewModel;
using System.Windows;
using System.Windows.Data;

namespace CyreNia.Behaviour
{
    class ModeToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
                              CultureInfo culture)
        {
            if (value is CreateModes modes)
            {
                // Edit shares the Create visuals. With parameter Create, both Create and Edit give
                // "Visible".
                if (modes == CreateModes.Edit)
                    value = CreateModes.Create;
            }

            if (!value.Equals(parameter))
                return "Collapsed";
            return "Visible";
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                                  CultureInfo culture)
        {
            // Only "Visible" converts back, returning the parameter. Binding.DoNothing leaves the
            // source unchanged for any other value.
            if (!value.Equals("Visible"))
                return Binding.DoNothing;

            return parameter;
        }
    }
}
