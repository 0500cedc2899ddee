namespace ElvaRo.WPF.ChartingMVVM.Series3D
{
    /// <summary>
    /// EventArgs class for cell changed event.
    /// </summary>
    public class TraceCellChangedEventArgs : ChartEventArgs
    {
        /// <summary>
        /// New active row after successful trace.
        /// </summary>
        public int NewRow;
        /// <summary>
        /// New active column after successful trace.
        /// </summary>
        public int NewColumn;
        /// <summary>
        /// <see cref="SurfaceSeries3DBase"/> sender.
        /// </summary>
        public SurfaceSeries3DBase Series;
    }
}
