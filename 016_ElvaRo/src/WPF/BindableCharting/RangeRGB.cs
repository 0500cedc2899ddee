namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// RGB range
    /// </summary>
    [System.Serializable]
    public class RangeRGB : PointRGBRange
	
    {

        /// <summary>
        /// The default range is (0,0,0) to (1,1,1). Each range gets its own point instances, which
        /// UpdatePropertyValues copies into Min and Max.
        /// </summary>
        public RangeRGB()
        {
            m_min = new PointRGB(0, 0, 0);
            m_max = new PointRGB(1, 1, 1);
            UpdatePropertyValues();
        }



        public RangeRGB(IChartNode owner, PointRGB min, PointRGB max)
            : base(owner, min, max)
        {
        }

        public RangeRGB(PointRGB min, PointRGB max)
            : this(null, min, max)
        {
        }
    }
}
