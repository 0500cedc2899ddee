using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Container for PointRGB range with min and max values.
    /// </summary>
    [Serializable]
    public class PointRGBRange : Range<PointRGB>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner">Parent node</param>
        /// <param name="min">Minimum</param>
        /// <param name="max">Maximum</param>
        public PointRGBRange(IChartNode owner, PointRGB min, PointRGB max) : base(owner, min, max) { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="min">Minimum</param>
        /// <param name="max">Maximum</param>
        public PointRGBRange(PointRGB min, PointRGB max) : base(null, min, max) { }

        /// <summary>
        /// Constructor
        /// </summary>
        public PointRGBRange() : base() { }
    }
}
