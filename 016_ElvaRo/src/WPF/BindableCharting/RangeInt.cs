namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Range (0 -> 1 )
    /// </summary>
    [
        System.ComponentModel.TypeConverter(typeof(TypeConverters.GeneralTypeConverter)),
        System.Serializable
    ]
    public class RangeInt : Range<int>
    {
        /// <summary>
        /// Create new instance
        /// </summary>
        public RangeInt()
        {
        }

        /// <summary>
        /// Create new instance
        /// </summary>
        /// <param name="owner">Parent node</param>
        /// <param name="min">Min value</param>
        /// <param name="max">Max value</param>
        public RangeInt(IChartNode owner, int min, int max) : base(owner, min, max)
        {
        }

        /// <summary>
        /// Create new instance
        /// </summary>
        /// <param name="min">Min value</param>
        /// <param name="max">Max value</param>
        public RangeInt(int min, int max) : base(null, min, max)
        {
        }

        #region DependencyProperties

        #region Max
        /// <summary>
        /// Max value
        /// </summary>
        [
            System.ComponentModel.Description("Max value")
        ]
        public int Max
        {
            // The getter reads the base field m_max, not the property. The setter goes through
            // MaxProperty so its registered MaxChanged callback runs. The defaults of 1 for Max
            // and 0 for Min give the 0 to 1 range in the summary.
            get
            {
                return m_max;
            }
            set
            {
                SetValue(MaxProperty, value);
            }
        }

        /// <summary>Identifies the Max dependency property.</summary>
        public static readonly System.Windows.DependencyProperty MaxProperty = System.Windows.DependencyProperty.Register(
            "Max",
            typeof(int),
            typeof(RangeInt),
            new System.Windows.PropertyMetadata(1, new System.Windows.PropertyChangedCallback(MaxChanged)));
        #endregion

        #region Min
        /// <summary>
        /// Min value
        /// </summary>
        [
            System.ComponentModel.Description("Min value")
        ]
        public int Min
        {
            get
            {
                // Reads m_min from the base class. Writes go through MinProperty so MinChanged is
                // invoked.
                return m_min;
            }
            set
            {
                SetValue(MinProperty, value);
            }
        }

        /// <summary>Identifies the Min dependency property.</summary>
        public static readonly System.Windows.DependencyProperty MinProperty = System.Windows.DependencyProperty.Register(
            "Min",
            typeof(int),
            typeof(RangeInt),
            new System.Windows.PropertyMetadata(0, new System.Windows.PropertyChangedCallback(MinChanged)));
        #endregion
        #endregion
    }
}
