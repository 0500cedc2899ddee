using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Container for PointDoubleXYZ range with min and max values.
    /// </summary>
    [Serializable]
    public class PointDoubleXYZRange : Range<PointDoubleXYZ>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner">Parent node</param>
        /// <param name="min">Minimum</param>
        /// <param name="max">Maximum</param>
        public PointDoubleXYZRange(IChartNode owner, PointDoubleXYZ min, PointDoubleXYZ max) : base(owner, min, max) { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="min">Minimum</param>
        /// <param name="max">Maximum</param>
        public PointDoubleXYZRange(PointDoubleXYZ min, PointDoubleXYZ max) : base(null, min, max) { }

        /// <summary>
        /// Constructor
        /// </summary>
        public PointDoubleXYZRange() : base() { }
    }
}
