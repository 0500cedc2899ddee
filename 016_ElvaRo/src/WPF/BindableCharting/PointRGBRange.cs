using System;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// A range between two PointRGB values, defined by a min and a max.
    /// </summary>
    [Serializable]
    public class PointRGBRange : Range<PointRGB>
    {
        public PointRGBRange(IChartNode owner, PointRGB min, PointRGB max) : base(owner, min, max)
        { }

        /// <summary>
        /// Passes a null owner to the base, for ranges created without an owning chart node.
        /// </summary>
        public PointRGBRange(PointRGB min, PointRGB max) : base(null, min, max)
        { }
        public PointRGBRange() : base() { }
    }
}
