using System.ComponentModel;
using System.Windows;
using System;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.TypeConverters;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting.Titles
{
    /// <summary>
    /// Round sector title class.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Polar sector title.")]
    public class PolarSectorTitle : BorderedFilledTitle
    {
        //---------------------------------- VARIABLES
        public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register(
            nameof(PolarSectorTitle.Offset),
            typeof(PointIntXY),
            typeof(PolarSectorTitle),
            new PropertyMetadata(null, new PropertyChangedCallback(OnOffsetChanged)));

        /// <summary>
        /// The default of 50 must match the field initializer and the DefaultValue attribute. No
        /// range check is applied, so values outside 0..100 are stored unchanged. With 50 the title
        /// sits halfway between axis begin and axis end.
        /// </summary>
        public static readonly DependencyProperty RadialOffsetPercentageProperty = DependencyProperty.Register(
            nameof(RadialOffsetPercentage),
            typeof(int),
            typeof(PolarSectorTitle),
            new PropertyMetadata(50, new PropertyChangedCallback(OnRadialOffsetPercentageChanged)));
        #region --- [public MEMBER VARIABLES] ---

        /// <summary>
        /// Create default Polar sector title.
        /// </summary>
        public PolarSectorTitle() : this(null) { }
        /// <summary>
        /// Create sector title with given owner.
        /// </summary>
        /// <param name="owner">Title owner.</param>
        public PolarSectorTitle(IChartNode owner) : this(owner, FontUsage.PolarSectorTitle) { }
        #endregion --- [public MEMBER VARIABLES] ---

        #region --- [internal MEMBER VARIABLES] ---
        /// <summary>
        /// These fields mirror the dependency properties. The change callbacks keep them in step,
        /// and Dispose and anglb work only on the fields.
        /// </summary>
        internal PointIntXY m_pointOffset;
        internal int m_iRadialOffsetPercentage = 50;

        #endregion --- [internal MEMBER VARIABLES] ---

        #region --- [MISC. FUNCTIONS] ---
        /// <summary>
        /// Both public constructors end up here. The parameterless one passes a null owner, and
        /// both pass FontUsage.PolarSectorTitle as font info.
        /// </summary>
        internal PolarSectorTitle(IChartNode owner, FontUsage fiFontInfo) : base(owner, fiFontInfo)
        {
            InitializeClass();
        }
        private void InitializeClass()
        {
            CreateOfList();
        }
        #endregion --- [MISC. FUNCTIONS] ---
        /// <summary>
        /// The offset is disposed only when disposing is true. The reference is cleared in both
        /// cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_pointOffset != null)
                    m_pointOffset.Dispose();
            }
            m_pointOffset = null;
            base.Dispose(disposing);
        }
        private void CreateOfList()
        {
            if (m_pointOffset != null)
                m_pointOffset.Dispose();
            // The field is assigned before SetCurrentValue. This lets OnOffsetChanged see an equal
            // value and return at once, instead of disposing and replacing the offset again.
            // SetCurrentValue also leaves any binding on OffsetProperty in place.
            m_pointOffset = new PointIntXY(this, 0, 0);
            SetCurrentValue(OffsetProperty, m_pointOffset);
        }

        #region --- [Public PROPERTIES] ---
        /// <summary>
        /// Get or sets offset.
        /// </summary>
        [Description("Gets or sets offset. This is a dependency property.")]
        public PointIntXY Offset
        {
            get
            {
                return (PointIntXY)GetValue(OffsetProperty);
            }
            set
            {
                SetValue(OffsetProperty, value);
            }
        }

        private void SetOffset(PointIntXY offset)
        {
            // Disposal is skipped when the same instance is assigned again, so a re-assigned
            // offset stays usable.
            if (m_pointOffset != null && m_pointOffset != offset)
                m_pointOffset.Dispose();
            m_pointOffset = offset;
            // A null value is replaced by a new (0,0) offset, so the property does not stay null
            // after a change.
            if (m_pointOffset != null)
                m_pointOffset.SetNewParent(this);
            else
                CreateOfList();
        }

        /// <summary>
        /// Gets or sets radial offset of title as percentage. 0 = axis begin, 100 = axis end.
        /// </summary>
        [Description("Gets or sets radial offset of title as percentage. 0 = axis begin, 100 = axis end. This is a dependency property.")]
        [DefaultValue(50)]
        public int RadialOffsetPercentage
        {
            get
            {
                return (int)GetValue(RadialOffsetPercentageProperty);
            }
            set
            {
                SetValue(RadialOffsetPercentageProperty, value);
            }
        }
        #endregion --- [Public PROPERTIES] ---


        #region --- [XML Load/Save] ---

        internal override bool SetNewParent(IChartNodeInt owner)
        {
            bool chartLayoutChanged;

            chartLayoutChanged = base.SetNewParent(owner);
            if (m_pointOffset != null)
                chartLayoutChanged |= m_pointOffset.SetNewParent(this);

            return chartLayoutChanged;
        }
        #endregion --- [XML Load/Save] ---

        #region --- [DP Handlers] ---
        internal static void OnOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var g = (PolarSectorTitle)d;
            var nextValue = (PointIntXY)e.NewValue;
            // Returns early when the field already holds the value. This covers the re-entrant
            // call made from CreateOfList.
            if (g.m_pointOffset == nextValue)
                return;

            g.SetOffset(nextValue);
            g.SetProperty(0, null);
        }

        internal static void OnRadialOffsetPercentageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var g = (PolarSectorTitle)d;
            var nextValue = (int)e.NewValue;
            // Without this guard, an unchanged value would still trigger amxoy.
            if (g.m_iRadialOffsetPercentage == nextValue)
                return;

            g.m_iRadialOffsetPercentage = nextValue;
            g.SetProperty(0, null);
        }
        #endregion

        #region --- Freezable ---

        protected override Freezable CreateInstanceCore()
        {
            // Freezable clones start from the parameterless constructor, so a clone begins with a
            // null owner.
            return new PolarSectorTitle();
        }

        #endregion
    }
}
