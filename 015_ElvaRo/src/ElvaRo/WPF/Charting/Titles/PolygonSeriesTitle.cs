using System;
using System.ComponentModel;
using System.Security;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.TypeConverters;
using ElvaRo.RenderingDefinitions;
using System.Windows;
using System.Runtime.Serialization;

namespace ElvaRo.WPF.Charting.Titles
{
    /// <summary>
    /// Title for a polygon series. It starts hidden. Its alignment, offset, margin limiting and
    /// placement settings are dependency properties, and the change callbacks copy them into the m_
    /// fields.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Polygon series title class.")]
    public class PolygonSeriesTitle : BorderedFilledTitle
    {
        // Fields that this class reads and writes and that none of its files declared.
        internal global::ElvaRo.RenderingDefinitions.SharedFont rbnax;

        //---------------------------------- VARIABLES
        #region --- [public MEMBER VARIABLES] ---
        public static readonly DependencyProperty VerticalAlignProperty = DependencyProperty.Register(
            nameof(VerticalAlign),
            typeof(PolygonTitleAlignmentVertical),
            typeof(PolygonSeriesTitle),
            new PropertyMetadata(PolygonTitleAlignmentVertical.CenterOfGravity, new PropertyChangedCallback(OnVerticalAlignChanged)));

        public static readonly DependencyProperty HorizontalAlignProperty = DependencyProperty.Register(
            nameof(HorizontalAlign),
            typeof(PolygonTitleAlignmentHorizontal),
            typeof(PolygonSeriesTitle),
            new PropertyMetadata(PolygonTitleAlignmentHorizontal.CenterOfGravity, new PropertyChangedCallback(OnHorizontalAlignChanged)));

        public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register(
            nameof(PolygonSeriesTitle.Offset),
            typeof(PointIntXY),
            typeof(PolygonSeriesTitle),
            new PropertyMetadata(null, new PropertyChangedCallback(OnOffsetChanged)));

        public static readonly DependencyProperty LimitInsideGraphMarginsProperty = DependencyProperty.Register(
            nameof(LimitInsideGraphMargins),
            typeof(bool),
            typeof(PolygonSeriesTitle),
            new PropertyMetadata(false, new PropertyChangedCallback(OnLimitInsideGraphMarginsChanged)));

        public static readonly DependencyProperty AutoPlacementProperty = DependencyProperty.Register(
            nameof(AutoPlacement),
            typeof(bool),
            typeof(PolygonSeriesTitle),
            new PropertyMetadata(false, new PropertyChangedCallback(OnAutoPlacementChanged)));

        public static readonly DependencyProperty LockAutoPositionProperty = DependencyProperty.Register(
            nameof(LockAutoPosition),
            typeof(bool),
            typeof(PolygonSeriesTitle),
            new PropertyMetadata(false, new PropertyChangedCallback(OnLockAutoPositionChanged)));

        static PolygonSeriesTitle()
        {
            // Overrides the inherited Visible default to false for this type only, keeping
            // AffectsRender and the base change callback. Other title types keep their own
            // default.
            TitleBase.VisibleProperty.OverrideMetadata(
                typeof(PolygonSeriesTitle),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(TitleBase.OnVisibleChanged)));
        }

        /// <summary>
        /// Create new polygon series title with default settings.
        /// </summary>
        public PolygonSeriesTitle() : this(null) { }

        #endregion --- [public MEMBER VARIABLES] ---

        #region --- [serialized algorithm variables] ---
        /// <summary>
        /// Excluded from serialization, so after deserialization this holds its type's default
        /// value.
        /// </summary>
        [NonSerialized]
        internal global::ElvaRo.RenderingDefinitions.SharedFont anbyu;
        #endregion --- [serialized algorithm variables] ---

        #region --- [internal MEMBER VARIABLES] ---
        internal PolygonTitleAlignmentVertical m_enumVertAlign = PolygonTitleAlignmentVertical.CenterOfGravity;
        internal PolygonTitleAlignmentHorizontal m_enumHorizAlign = PolygonTitleAlignmentHorizontal.CenterOfGravity;
        internal PointIntXY m_offset;
        internal bool m_bLimitInsideGraphMargins = false;
        internal bool m_bAutoPlacement = false;
        internal bool m_bLockAutoPosition = false;
        #endregion --- [internal MEMBER VARIABLES] ---

        // The auto-label slot is BorderedFilledTitle.m_autoLabelItem.

        #region --- [MISC. FUNCTIONS] ---
        /// <summary>
        /// Uses FontUsage.PolygonSeriesTitle, the same font info that CreateFont passes to taspg.amwqd.
        /// </summary>
        public PolygonSeriesTitle(IChartNode owner) : base(owner, FontUsage.PolygonSeriesTitle)
        {
            InitializeClass();
        }
        #endregion --- [MISC. FUNCTIONS] ---
        #region --- [Serialization] ---
        /// <summary>
        /// Runs after the object is deserialized. amvlw and amuxw are rebuilt from the loaded
        /// m_colorUI and m_fontRef, so those two must already hold their loaded values here.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            m_color = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorUI);
            m_font = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(m_fontRef);
        }
        #endregion --- [Serialization] ---
        /// <summary>
        /// Field values are written first and then copied into the dependency properties, so
        /// GetValue and the fields agree from the start. Visible is set to false both here and
        /// through the overridden metadata default.
        /// </summary>
        private void InitializeClass()
        {
            m_bVisible = false;
            m_strTitleText = global::tawgm.rbqwg(57239);
            m_dAngle = 0;
            ChartTools.SetColorAndUpdateColorWPF(ref m_color, ColorRD.Red, ref m_colorUI);
            CreateOfList();

            // Set DP values after the base has been created
            SetCurrentValue(VisibleProperty, false);
            SetCurrentValue(TextProperty, m_strTitleText);
            SetCurrentValue(AngleProperty, m_dAngle);
            SetCurrentValue(ColorProperty, m_colorUI);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_offset != null)
                {
                    m_offset.Dispose();
                }
            }
            m_offset = null;
            base.Dispose(disposing);
        }
        /// <summary>
        /// The field is assigned before SetCurrentValue, so OnOffsetChanged sees an equal value and
        /// returns without disposing or replacing it.
        /// </summary>
        private void CreateOfList()
        {
            if (m_offset != null)
                m_offset.Dispose();
            m_offset = new PointIntXY(this, 0, 0);
            SetCurrentValue(PolygonSeriesTitle.OffsetProperty, m_offset);
        }

        /// <summary>
        /// The old font reference is disposed before it is replaced. The new one is pushed into
        /// FontProperty so that the property and m_fontRef hold the same instance.
        /// </summary>
        protected override void CreateFont()
        {
            if (m_fontRef != null)
                m_fontRef.Dispose();
            m_font = DefaultFonts.Create(FontUsage.PolygonSeriesTitle);
            m_fontRef = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatFont(m_font, this);
            SetCurrentValue(TitleBase.FontProperty, m_fontRef);
        }

        protected override void CreateShadow()
        {
            base.CreateShadow();
            // The shadow color is black at alpha 200 out of 255, about 78 percent opaque. The
            // offset is set to 1 on both X and Y.
            ChartTools.SetColorAndUpdateColorWPF(ref m_shadow.m_color, ColorRD.FromArgb(200, ColorRD.Black), ref m_shadow.m_colorUI);
            m_shadow.m_style = TextShadowStyle.DropShadow;
            m_shadow.m_offset.m_iX = 1;
            m_shadow.m_offset.m_iY = 1;
            // The fields above were written directly, so they are copied into the matching
            // dependency properties. Without this step, GetValue would keep returning the earlier
            // values.
            m_shadow.SetCurrentValue(TextShadow.DropColorProperty, m_shadow.m_colorUI);
            m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_shadow.m_style);
            m_shadow.m_offset.SetCurrentValue(PointIntXY.XProperty, m_shadow.m_offset.m_iX);
            m_shadow.m_offset.SetCurrentValue(PointIntXY.YProperty, m_shadow.m_offset.m_iY);
        }
        #region --- [Public PROPERTIES] ---

        /// <summary>
        /// Gets or sets vertical alignment within Y axis.
        /// </summary>
        [Description("Gets or sets vertical alignment within Y axis. This is a dependency property.")]
        [DefaultValue(PolygonTitleAlignmentVertical.CenterOfGravity)]
        public PolygonTitleAlignmentVertical VerticalAlign
        {
            get
            {
                return (PolygonTitleAlignmentVertical)GetValue(VerticalAlignProperty);
            }
            set
            {
                SetValue(VerticalAlignProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets horizontal alignment within X axis.
        /// </summary>
        [Description("Gets or sets horizontal alignment within X axis. This is a dependency property.")]
        [DefaultValue(PolygonTitleAlignmentHorizontal.CenterOfGravity)]
        public PolygonTitleAlignmentHorizontal HorizontalAlign
        {
            get
            {
                return (PolygonTitleAlignmentHorizontal)GetValue(HorizontalAlignProperty);
            }
            set
            {
                SetValue(HorizontalAlignProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets offset of its aligned position.
        /// </summary>
        [Description("Gets or sets offset of its aligned position. This is a dependency property.")]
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
            // The title owns its offset. The previous one is disposed unless the same instance is
            // assigned again. Null is replaced by a fresh (0,0) offset.
            if (m_offset != null && m_offset != offset)
                m_offset.Dispose();
            m_offset = offset;
            if (m_offset != null)
                m_offset.SetNewParent(this);
            else
                CreateOfList();
        }

        /// <summary>
        /// Gets or sets if limits text inside graph margins area.
        /// </summary>
        [Description("Gets or sets if limits text inside graph margins area. This is a dependency property.")]
        [DefaultValue(false)]
        public bool LimitInsideGraphMargins
        {
            get
            {
                return (bool)GetValue(LimitInsideGraphMarginsProperty);
            }
            set
            {
                SetValue(LimitInsideGraphMarginsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets if place title automatically on chart near the series data.
        /// </summary>
        [Description("Gets or sets if place title automatically on chart near the series data. This is a dependency property.")]
        [DefaultValue(false)]
        public bool AutoPlacement
        {
            get
            {
                return (bool)GetValue(AutoPlacementProperty);
            }
            set
            {
                SetValue(AutoPlacementProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets if lock title position to current X and Y data values.
        /// Prevent automatic title placement routine from relocating the title.
        /// </summary>
        [Description("Gets or sets if lock title position to current X and Y data values. Prevent automatic title placement routine from relocating the title. This is a dependency property.")]
        [DefaultValue(false)]
        public bool LockAutoPosition
        {
            get
            {
                return (bool)GetValue(LockAutoPositionProperty);
            }
            set
            {
                SetValue(LockAutoPositionProperty, value);
            }
        }

        /// <summary>
        /// Locking pins the title at the integer centre of anbzg and zeroes m_iDraggedOffsetStartX, m_iDraggedOffsetStartY, m_itemDragOffsetX and
        /// m_itemDragOffsetY. Unlocking clears m_bDraggedByUser and sets amzcn to NaN on both axes.
        /// </summary>
        private void SetLockAutoPosition(bool lockPosition)
        {
            m_bLockAutoPosition = lockPosition;
            if (m_bLockAutoPosition)
            {
                m_iDraggedOffsetStartX = 0;
                m_iDraggedOffsetStartY = 0;
                m_itemDragOffsetX = 0;
                m_itemDragOffsetY = 0;

                // The centre is computed in float and truncated toward zero. For example, X 10 and
                // Width 31 give 10 + 15.5 = 25.5, which is stored as 25.
                m_itemDragStartX = (int)(m_rectDraw.X + m_rectDraw.Width / 2f);
                m_itemDragStartY = (int)(m_rectDraw.Y + m_rectDraw.Height / 2f);
                m_iSelectingMouseX = m_itemDragStartX;
                m_iSelectingMouseY = m_itemDragStartY;

                // Recomputes the same centre with the same truncation, so the drag position and
                // m_itemDragStartX/m_itemDragStartY agree.
                SetItemDragPosition((int)(m_rectDraw.X + m_rectDraw.Width / 2f), (int)(m_rectDraw.Y + m_rectDraw.Height / 2f), false);
            }
            else
            {
                m_bDraggedByUser = false;
                m_pointMouseMoveValuePosition = new PointDouble2D(Double.NaN, Double.NaN);
            }
        }
        #endregion --- [Public PROPERTIES] ---

        #region --- [XML Load/Save] ---
        internal override bool SetNewParent(IChartNodeInt owner)
        {
            // Any exception makes the method report no layout change instead of propagating.
            // Unlike the other titles, this one also passes m_fontRef through anglb.
            try
            {
                bool chartLayoutChanged;

                chartLayoutChanged = base.SetNewParent(owner);
                if (m_offset != null)
                    chartLayoutChanged |= m_offset.SetNewParent(this);
                if (m_fontRef != null)
                    chartLayoutChanged |= m_fontRef.SetNewParent(this);

                return chartLayoutChanged;
            }
            catch { return false; }
        }
        #endregion --- [XML Load/Save] ---

        #region --- [DP Handlers] ---
        internal static void OnVerticalAlignChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var g = (PolygonSeriesTitle)d;
            var nextValue = (PolygonTitleAlignmentVertical)e.NewValue;
            // Returns early when the value is unchanged, so no redundant amxoy call is made.
            if (g.m_enumVertAlign == nextValue)
                return;

            g.m_enumVertAlign = nextValue;
            g.SetProperty(0, null);
        }

        internal static void OnHorizontalAlignChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var g = (PolygonSeriesTitle)d;
            var nextValue = (PolygonTitleAlignmentHorizontal)e.NewValue;
            if (g.m_enumHorizAlign == nextValue)
                return;

            g.m_enumHorizAlign = nextValue;
            g.SetProperty(0, null);
        }

        internal static void OnOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var g = (PolygonSeriesTitle)d;
            var nextValue = (PointIntXY)e.NewValue;
            if (g.m_offset == nextValue)
                return;

            g.SetOffset(nextValue);
            g.SetProperty(0, null);
        }

        internal static void OnLimitInsideGraphMarginsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var g = (PolygonSeriesTitle)d;
            var nextValue = (bool)e.NewValue;
            if (g.m_bLimitInsideGraphMargins == nextValue)
                return;

            g.m_bLimitInsideGraphMargins = nextValue;
            g.SetProperty(0, null);
        }
        internal static void OnAutoPlacementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var g = (PolygonSeriesTitle)d;
            var nextValue = (bool)e.NewValue;
            if (g.m_bAutoPlacement == nextValue)
                return;

            g.m_bAutoPlacement = nextValue;
            // This handler passes 1 to amxoy, where every other handler in this class passes 0.
            g.SetProperty(1, null);
        }

        internal static void OnLockAutoPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var g = (PolygonSeriesTitle)d;
            var nextValue = (bool)e.NewValue;
            if (g.m_bLockAutoPosition == nextValue)
                return;

            // The position state is updated before amxoy, so the following call sees it.
            g.SetLockAutoPosition(nextValue);
            g.SetProperty(0, null);
        }
        #endregion

        #region --- Freezable ---

        protected override Freezable CreateInstanceCore()
        {
            // Freezable clones start from the parameterless constructor, so they begin hidden with
            // a null owner.
            return new PolygonSeriesTitle();
        }

        #endregion
    }
}
