/*
 * Builds WPF path markup for a triangle half the size of the two bound values, pointing down for
 * the "CLOSE" parameter and up otherwise.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace ElvaRo.WPF.SignalProcessing
{
    internal class NumberConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            foreach (object obj in values)
            {
                // Returns an empty string while any binding source is still unset, so the path
                // stays empty instead of failing on the casts below.
                if (obj == DependencyProperty.UnsetValue)
                {
                    return "";
                }
            }

            double w;
            double h;
            int r;
            string geometry;

            // Example: 40 and 20 give w 20, h 10 and r 10, so "CLOSE" yields "M 0,0 10,10 20,0"
            // and any other parameter yields "M 10,0 0,10 20,10"; the points after M are drawn as
            // lines.
            w = (double)values[0] / 2;
            h = (double)values[1] / 2;
            r = (int)(w / 2);
  
            geometry = "";
      
            if (parameter as string == "CLOSE")
            {
                geometry = "M " + 0.ToString() + "," + 0.ToString() + " " + r.ToString() + "," + ((int)h).ToString()
                    + " " + ((int)w).ToString() + "," + 0.ToString();
                }
            else
            {
                geometry = "M " + r.ToString() + "," + 0.ToString() + " " + 0.ToString() + "," + ((int)h).ToString()
                    + " " + ((int)w).ToString() + "," + ((int)h).ToString();
            }

            return geometry;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
