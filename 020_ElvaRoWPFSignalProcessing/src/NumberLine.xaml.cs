/*
 * Builds a path markup string that draws three small bracket shapes, placed from half the bound
 * width and height. The converter parameter picks one of two layouts. Unresolved bindings yield an
 * empty string, and ConvertBack returns null.
 */
namespace ElvaRo.WPF.SignalProcessing
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    /// <summary>
    /// Converts parameters to string for path geometry.
    /// </summary>
    internal class NumberConverter : IMultiValueConverter
    {
                #region Methods

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            foreach (object value in values)
            {
                // Any unset binding value returns early, so the double casts below never see
                // UnsetValue.
                if (value == DependencyProperty.UnsetValue)
                {
                    return "";
                }
            }
            // values[0] and values[1] must be boxed doubles. For 200 and 80: width 100, height 40,
            // quarterWidth 50.
            double width = (double)values[0] / 2d;
            double height = (double)values[1]/2d;
            int quarterWidth = (int)(width / 2d);
            string geometryString = "";
            // For width 100, height 40 and quarterWidth 50, the brackets start at (0,0), (50,40)
            // and (100,0). Each "h6v30h-6" draws a 6-wide, 30-tall bracket closed on the right.
            // The last one uses "h-6v30h6", so it closes on the left.
            if ((parameter as string) == "Intermediate Lines")
            {
                int X1 = 0;
                int Y1 = 0;
                int X2 = quarterWidth;
                int Y2 = (int)(height);
                int X3 = (int)(width);
                int Y3 = 0;
                geometryString = "M " 
                    + X1.ToString() + ", " + Y1.ToString() + "h6v30h-6M" 
                    + X2.ToString() + ", " + Y2.ToString() + "h6v30h-6M" 
                    + X3.ToString() + ", " + Y3.ToString() + "h-6v30h6";
            }
            else
            {
                // For the same example, the other layout starts its brackets at (50,0), (0,40) and
                // (100,40).
                int X1 = quarterWidth;
                int Y1 = 0; 
                int X2 = 0;
                int Y2 = (int)(height);
                int X3 = (int)(width);
                int Y3 = (int)(height);
                geometryString = "M " + X1.ToString() + ", " + Y1.ToString()+ "h6v30h-6M" + X2.ToString() + ", "+Y2.ToString() + "h6v30h-6M"+X3.ToString()+", "+Y3.ToString()+"h-6v30h6";
            }
            return geometryString;
        }
        /// <summary>
        /// Returns null, so no bound value is ever converted back.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
