/*
 * Reads the two zoom values typed into the dialog's edit boxes as doubles.
 */
using System;
using System.Windows.Forms;
namespace ElvaRo.WPF.ChartingMVVM.Maps
{
    internal partial class ZoomLevelDialog : Form
    {
        public ZoomLevelDialog()
        {
            InitializeComponent();
        }

        public double GetZoomLevel()
        {
            return StringTo_Double(zoomLevel.Text);
        }
        
        public double GetHisoricalZoomLevel()
        {
            return StringTo_Double(hisoricalZoomLevelEdit.Text);
        }
        /// <summary>
        /// Parses with the invariant culture, allowing only a leading sign and a decimal point. For
        /// example, "-2.5" gives -2.5, while "1,5", " 3" or "1e3" fail and give 0.
        /// </summary>
        private static double StringTo_Double(string _value)
        {     
            double _result = 0;
            
            try
            {
                double.TryParse(_value, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out _result);
            }
            catch (ArgumentException)
            {
                
            }
            return _result;
        }
    }
}
