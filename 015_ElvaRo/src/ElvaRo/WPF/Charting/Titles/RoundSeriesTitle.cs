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
    /// Round series title class.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Round series title.")]
    public class RoundSeriesTitle : BorderedFilledTitle
    {
        /// <summary>
        /// The null default is replaced during construction by CreateOfList, so each instance
        /// starts with its own (0,0) offset.
        /// </summary>
        public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register(
            nameof(RoundSeriesTitle.Offset),
            typeof(PointIntXY),
            typeof(RoundSeriesTitle),
            new PropertyMetadata(null, new PropertyChangedCallback(OnOffsetChanged)));

        //---------------------------------- VARIABLES
        #region --- [public MEMBER VARIABLES] ---

        /// <summary>
        /// Create default Round series title.
        /// </summary>
        public RoundSeriesTitle() : this(null) { }
        /// <summary>
        /// Create series title with given owner.
        /// </summary>
        /// <param name="owner">Title owner.</param>
        public RoundSeriesTitle(IChartNode owner) : this(owner, FontUsage.SeriesBaseRoundTitle) { }
        #endregion --- [public MEMBER VARIABLES] ---

        #region --- [internal MEMBER VARIABLES] ---
        internal PointIntXY m_pointOffset;

        #endregion --- [internal MEMBER VARIABLES] ---

        #region --- [MISC. FUNCTIONS] ---
        /// <summary>
        /// Both public constructors end up here, using FontUsage.SeriesBaseRoundTitle as font info.
        /// </summary>
        internal RoundSeriesTitle(IChartNode owner, FontUsage fiFontInfo) : base(owner, fiFontInfo)
        {
            InitializeClass();
        }
        private void InitializeClass()
        {
            CreateOfList();
        }
        #endregion --- [MISC. FUNCTIONS] ---
        protected override void Dispose(bool disposing)
        {
            // The offset is disposed only when disposing is true. The reference is cleared in both
            // cases.
            if (disposing && m_pointOffset != null)
                m_pointOffset.Dispose();
            m_pointOffset = null;
            base.Dispose(disposing);
        }
        private void CreateOfList()
        {
            if (m_pointOffset != null)
                m_pointOffset.Dispose();
            m_pointOffset = new PointIntXY(this, 0, 0);
            // The field is assigned first, so OnOffsetChanged sees an equal value and returns
            // without disposing it again.
            SetCurrentValue(OffsetProperty, m_pointOffset);
        }

        #region --- [Public PROPERTIES] ---
        /// <summary>
        /// Gets or sets offset.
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
            // The title owns its offset. Disposal is skipped when the same instance is assigned
            // again.
            if (m_pointOffset != null && m_pointOffset != offset)
                m_pointOffset.Dispose();
            m_pointOffset = offset;
            // Null is replaced by a fresh (0,0) offset, so the property does not stay null.
            if (m_pointOffset != null)
                m_pointOffset.SetNewParent(this);
            else
                CreateOfList();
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
            var g = (RoundSeriesTitle)d;
            var nextValue = (PointIntXY)e.NewValue;
            // Returns early when the field already holds the value. This covers the re-entrant
            // call made from CreateOfList.
            if (g.m_pointOffset == nextValue)
                return;

            g.SetOffset(nextValue);
            g.SetProperty(0, null);
        }
        #endregion

        #region --- Freezable ---
        protected override Freezable CreateInstanceCore()
        {
            // Freezable clones start from the parameterless constructor, so a clone begins with a
            // null owner.
            return new RoundSeriesTitle();
        }

        #endregion
    }
}
