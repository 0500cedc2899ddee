namespace ElvaRo.WinForms.Charting.Series3D
{
    /// <summary>
    /// Arguments of <see cref="SurfaceSeries3DBase.TraceCellChanged"/>.
    /// </summary>
    public class TraceCellChangedEventArgs : ChartEventArgs
    {
        /// <summary>
        /// New column in which tracer resides.
        /// </summary>
        public int NewColumn;

        /// <summary>
        /// New row in which tracer resides.
        /// </summary>
        public int NewRow;

        /// <summary>
        /// Series associated to Tracer.
        /// </summary>
        public SurfaceSeries3DBase Series;
    }
}
