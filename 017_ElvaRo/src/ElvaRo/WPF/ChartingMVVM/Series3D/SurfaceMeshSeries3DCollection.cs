namespace ElvaRo.WPF.ChartingMVVM.Series3D
{
    /// <summary>
    /// SurfaceMeshSeries3D collection.
    /// </summary>
    public class SurfaceMeshSeries3DCollection : ChildObjectCollection<SurfaceMeshSeries3D>
    {
        #region Constructor.
        
        /// <summary>
        /// Default contructor.
        /// </summary>
        public SurfaceMeshSeries3DCollection()
            : base()
        {
        }
        #endregion

    }
}
