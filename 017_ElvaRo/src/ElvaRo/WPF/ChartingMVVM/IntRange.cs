/*
 * Range specialized to int; each of its constructors only forwards to a Range base constructor.
 */
using System;



namespace ElvaRo.WPF.ChartingMVVM
{
    
    [Serializable]
    public class IntRange : Range<int>
    { 
        
        public IntRange(IChartNode owner, int min, int max) : base(owner, min, max)
        { }

        /// <summary>
        /// For a range with no IChartNode owner; the base receives null.
        /// </summary>
        public IntRange(int min, int max) : base(null, min, max)
        { }

        /// <summary>
        /// Parameterless form, as serializers and binding code often require.
        /// </summary>
        public IntRange() : base() { }
    }
}
