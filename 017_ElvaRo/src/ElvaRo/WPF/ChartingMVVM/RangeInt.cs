/*
 * RangeInt sets up an integer range: the parameterless constructor starts at 0 to 1 and copies
 * that into its properties, and the other constructors only pass arguments through.
 */
namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// IntRange
    /// </summary>
    [System.Serializable]
    public class RangeInt : IntRange

    {
        public RangeInt()
        {
            m_min = 0;
            m_max = 1;
            UpdatePropertyValues();
        }



        public RangeInt(IChartNode owner, int min, int max)
            : base(owner, min, max)
        {
        }

        public RangeInt(int min, int max)
            : this(null, min, max)
        {
        }
    }
}
