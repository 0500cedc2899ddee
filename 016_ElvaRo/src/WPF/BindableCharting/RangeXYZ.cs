namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// XYZ range. Used mainly in 3D charts.
    /// </summary>
    [System.Serializable]
    public class RangeXYZ : PointDoubleXYZRange

    {

        /// <summary>
        /// The default range is (0,0,0) to (1,1,1). Each range gets its own point instances, which
        /// UpdatePropertyValues then copies into the Min and Max properties.
        /// </summary>
        public RangeXYZ()
        {
            m_min = new PointDoubleXYZ(0,0,0);
            m_max = new PointDoubleXYZ(1,1,1);
            UpdatePropertyValues();
        }



        public RangeXYZ(IChartNode owner, PointDoubleXYZ min, PointDoubleXYZ max)
            : base(owner, min, max)
        {
        }

        public RangeXYZ(PointDoubleXYZ min, PointDoubleXYZ max)
            : this(null, min, max)
        {
        }
    }
}
