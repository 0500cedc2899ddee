using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Container for integer range with min and max values.
    /// </summary>
    [Serializable]
    public class IntRange : Range<int>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner">Parent node</param>
        /// <param name="min">Minimum</param>
        /// <param name="max">Maximum</param>
        public IntRange(IChartNode owner, int min, int max) : base(owner, min, max) { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="min">Minimum</param>
        /// <param name="max">Maximum</param>
        public IntRange(int min, int max) : base(null, min, max) { }

        /// <summary>
        /// Constructor
        /// </summary>
        public IntRange() : base() { }
    }
}
