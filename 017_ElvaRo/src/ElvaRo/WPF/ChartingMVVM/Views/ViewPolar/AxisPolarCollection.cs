namespace ElvaRo.WPF.ChartingMVVM.Views.ViewPolar
{
    /// <summary>
    /// Collection class for axis polar objects.
    /// </summary>
    public class AxisPolarCollection : ChildObjectCollection<ElvaRo.WPF.ChartingMVVM.Axes.AxisPolar>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public AxisPolarCollection() : base()
        {
        }
    }
}
