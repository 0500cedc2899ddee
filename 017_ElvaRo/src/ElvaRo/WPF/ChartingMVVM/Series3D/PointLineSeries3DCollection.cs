using System.Windows;

namespace ElvaRo.WPF.ChartingMVVM.Series3D
{
    /// <summary>
    /// Collection for PointLineSeries3D objects.
    /// </summary>
    public class PointLineSeries3DCollection : ChildObjectCollection<PointLineSeries3D>
    {
        /// <summary>
        /// Constructs new PointLineSeries3DCollection.
        /// </summary>
        public PointLineSeries3DCollection()
            : base()
        {
        }
    } //End public class PointLineSeries3DCollection : ChildObjectCollection<PointLineSeries3D>

} //End Namespace ElvaRo.WPF.ChartingMVVM.Series3D
