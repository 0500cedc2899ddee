namespace ElvaRo.WPF.ChartingMVVM.Series3D
{
    /// <summary>
    /// SurfaceGridSeries3D collection.
    /// </summary>
    public class SurfaceGridSeries3DCollection : ChildObjectCollection<SurfaceGridSeries3D>
    {
        #region Constructor.
        
        /// <summary>
        /// Default contructor.
        /// </summary>
        public SurfaceGridSeries3DCollection()
            : base()
        {
        }
        #endregion

    }
}
