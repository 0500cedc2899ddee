using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Runtime.Serialization;
using System.Windows.Markup;
using System.Windows.Media.Effects;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.RenderingDefinitions;
namespace ElvaRo.WPF.Charting.Titles
{
    /// <summary>
    /// Series title class. It's a base class for most of series titles.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [DescriptionAttribute("Series title class." +
" It's a base class for most of series titles.")]
    public class SeriesTitle : BorderedFilledTitle
    {
        // Fields that this class reads and writes and that none of its files declared.
        internal global::ElvaRo.RenderingDefinitions.ColorRD m_colorRD;
        internal global::ElvaRo.RenderingDefinitions.RectangleRD m_rectLimitedBounds;
        internal global::ElvaRo.RenderingDefinitions.RectangleRD m_rectTitle;

        #region Members
        internal PointIntXY m_offset;
        internal bool m_bLockAutoPosition;
        /// <summary> A temporary variable for holding series object. </summary>
        [NonSerialized]
        internal SeriesBaseXY m_tempSeries;
        internal AlignmentVertical m_enumVertAlign = AlignmentVertical.Center;
        internal AlignmentHorizontal m_enumHorizAlign = AlignmentHorizontal.Left;
        internal bool m_bLimitInsideGraphMargins = true;
        internal bool m_bAutoPlacement = true;
        #endregion
        #region Construction
        /// <summary> Constructor. </summary>
        public SeriesTitle()
            : this(null, FontUsage.SeriesTitle)
        {
        }
        /// <summary> Constructor. </summary>
        public SeriesTitle(IChartNode owner)
            : this(owner, FontUsage.SeriesTitle)
        {
        }
        /// <summary> Constructor. </summary>
        internal SeriesTitle(IChartNode owner, FontUsage args)
            : base(owner, args)
        {
            InitializeMembers();
        }
        /// <summary> On deserialized. </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // amvlw is rebuilt from the deserialized m_colorUI, matching how both are set together
            // in InitializeMembers.
            m_color = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorUI);
        }
        private void InitializeMembers()
        {
            // A new series title starts hidden with placeholder text.
            m_bVisible = false;
            m_strTitleText = "New Title";
            m_dAngle = 0;
            // amvlw and m_colorUI are both set here by reference from the same red color.
            ChartTools.SetColorAndUpdateColorWPF(ref m_color, ColorRD.Red, ref m_colorUI);
            m_enumHorizAlign = AlignmentHorizontal.Left;
            m_enumVertAlign = AlignmentVertical.Center;
            CreateOffset();
            // The field defaults are pushed into the dependency properties with SetCurrentValue,
            // which leaves existing bindings in place. Because the fields already match, the
            // change callbacks do nothing further.
            SetCurrentValue(VisibleProperty, m_bVisible);
            SetCurrentValue(TextProperty, m_strTitleText);
            SetCurrentValue(AngleProperty, m_dAngle);
            SetCurrentValue(ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_color));
            SetCurrentValue(HorizontalAlignProperty, m_enumHorizAlign);
            SetCurrentValue(VerticalAlignProperty, m_enumVertAlign);
        }
        /// <summary> Dispose. </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_offset != null)
                {
                    m_offset.Dispose();
                }
            }
            // The reference is cleared in both dispose paths, but the offset is disposed only when
            // disposing is true.
            m_offset = null;
            base.Dispose(disposing);
        }
        private void CreateOffset()
        {
            if (m_offset != null)
            {
                m_offset.Dispose();
            }
            // m_offset must be assigned before SetCurrentValue. OnOffsetChanged then finds it
            // equal to the new value and does not call SetOffset again.
            m_offset = new PointIntXY(this, 0, 0);
            SetCurrentValue(OffsetProperty, m_offset);
        }
        /// <summary> Create shadow. </summary>
        protected override void CreateShadow()
        {
            base.CreateShadow();
            // The shadow is semi-transparent black, with alpha 200 out of 255.
            ChartTools.SetColorAndUpdateColorWPF(
                ref m_shadow.m_color,
                ColorRD.FromArgb(200, ColorRD.Black),
                ref m_shadow.m_colorUI);
            m_shadow.m_style = TextShadowStyle.DropShadow;
            // The drop shadow is offset by one pixel right and one pixel down.
            m_shadow.m_offset.m_iX = 1;
            m_shadow.m_offset.m_iY = 1;
            // Each field set above is mirrored into its dependency property so that the property
            // getters report the same values.
            m_shadow.SetCurrentValue(TextShadow.DropColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_shadow.m_color));
            m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_shadow.m_style);
            m_shadow.m_offset.SetCurrentValue(PointIntXY.XProperty, m_shadow.m_offset.m_iX);
            m_shadow.m_offset.SetCurrentValue(PointIntXY.YProperty, m_shadow.m_offset.m_iY);
        }
        private void SetOffset(PointIntXY value)
        {
            // The old offset is disposed only when a different instance replaces it. Setting the
            // same object again keeps it alive.
            if (m_offset != null && m_offset != value)
            {
                m_offset.Dispose();
            }
            m_offset = value;
            if (m_offset != null)
            {
                // The new offset is attached to this title as its parent.
                m_offset.SetNewParent(this);
            }
            else
            {
                // A null offset is never kept. It is replaced by a fresh zero offset, which
                // CreateOffset also writes back into OffsetProperty.
                CreateOffset();
            }
        }
        private void SetLockAutoPosition(bool value)
        {
            m_bLockAutoPosition = value;
            if (m_bLockAutoPosition)
            {
                // With an empty m_rectDraw, locking only sets the flag. No position is captured, and
                // m_pointLockedValuePosition keeps whatever it held before.
                if (m_rectDraw != RectangleRD.Empty)
                {
                    m_iDraggedOffsetStartX = 0;
                    m_iDraggedOffsetStartY = 0;
                    m_itemDragOffsetX = 0;
                    m_itemDragOffsetY = 0;
                    // The horizontal centre is shifted one pixel right and truncated by the int
                    // cast. For X 100 and Width 50 this gives 100 + 1 + 25 = 126.
                    m_itemDragStartX = (int)(m_rectDraw.X + 1 + m_rectDraw.Width / 2);
                    m_itemDragStartY = (int)(m_rectDraw.Y + m_rectDraw.Height / 2);
                    double y = m_rectDraw.Y + m_rectDraw.Height / 2;
                    // This replaces the truncated value from the line above with a rounded one, so
                    // m_itemDragStartY, and m_iSelectingMouseY copied from it, hold the rounded centre. For X 100, Width
                    // 50, Y 20 and Height 16 the locked point is (126, 28).
                    m_itemDragStartY = (int)Math.Round(y);
                    m_iSelectingMouseX = m_itemDragStartX;
                    m_iSelectingMouseY = m_itemDragStartY;
                    // The screen centre is turned into axis values only for XY series. Other
                    // owners leave m_pointLockedValuePosition unchanged.
                    if (m_Parent is SeriesBaseXY)
                    {
                        SeriesBaseXY series = m_Parent as SeriesBaseXY;
                        double x2 = 0;
                        double y2 = 0;
                        // The series' own X axis is used first. Without one, the first X axis of
                        // the view is used, but only when IsValidRef(m_Chart, false) holds and the view
                        // has at least one X axis. If neither applies, x2 stays 0.
                        if (series.m_axisX != null)
                        {
                            series.m_axisX.CoordToValue(m_itemDragStartX, out x2, false, false);
                        }
                        else if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) && m_Chart.m_viewXY != null && m_Chart.m_viewXY.m_listXAxes != null && m_Chart.m_viewXY.m_listXAxes.Count > 0)
                        {
                            m_Chart.m_viewXY.m_listXAxes[0].CoordToValue(m_itemDragStartX, out x2, false, false);
                        }
                        // The same fallback applies to Y: the series axis first, then the view's
                        // first Y axis, otherwise 0.
                        if (series.m_axisY != null)
                        {
                            series.m_axisY.CoordToValue(m_itemDragStartY, out y2, false);
                        }
                        else if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) && m_Chart.m_viewXY != null && m_Chart.m_viewXY.m_listYAxes != null && m_Chart.m_viewXY.m_listYAxes.Count > 0)
                        {
                            m_Chart.m_viewXY.m_listYAxes[0].CoordToValue(m_itemDragStartY, out y2, false);
                        }
                        m_pointLockedValuePosition = new PointDouble(x2, y2);
                    }
                }
            }
            else
            {
                // Unlocking clears m_bDraggedByUser and marks the locked data point as unset with NaN in both
                // coordinates.
                m_bDraggedByUser = false;
                m_pointLockedValuePosition = new PointDouble(double.NaN, double.NaN);
            }
        }
        /// <summary> Set item drag position. </summary>
        protected override void SetItemDragPosition(int x, int y, bool FinalPosition)
        {
            // The base drag runs before m_bDraggedByUser is set and before the conversion. If the owner is
            // not an XY series, the exception is thrown after the base has already applied the
            // move.
            base.SetItemDragPosition(x, y, FinalPosition);
            m_bDraggedByUser = true;
            if (m_Parent is SeriesBaseXY)
            {
                SeriesBaseXY series = m_Parent as SeriesBaseXY;
                double x2 = 0;
                double y2 = 0;
                if (series.m_axisX != null)
                {
                    // The screen position passed in, not the base's result, is converted to axis
                    // values using the same axis fallback as SetLockAutoPosition. An axis that
                    // cannot be found leaves its value at 0.
                    series.m_axisX.CoordToValue(x, out x2, false, false);
                }
                else if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) && m_Chart.m_viewXY != null && m_Chart.m_viewXY.m_listXAxes != null && m_Chart.m_viewXY.m_listXAxes.Count > 0)
                {
                    m_Chart.m_viewXY.m_listXAxes[0].CoordToValue(x, out x2, false, false);
                }
                if (series.m_axisY != null)
                {
                    series.m_axisY.CoordToValue(y, out y2, false);
                }
                else if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) && m_Chart.m_viewXY != null && m_Chart.m_viewXY.m_listYAxes != null && m_Chart.m_viewXY.m_listYAxes.Count > 0)
                {
                    m_Chart.m_viewXY.m_listYAxes[0].CoordToValue(y, out y2, false);
                }
                m_pointMouseMoveValuePosition = new PointDouble2D(x2, y2);
            }
            else
            {
                // Dragging a title is supported only when its owner is a SeriesBaseXY.
                throw new Exception("Type of m_owner is not SeriesBaseXY: " + m_Parent.ToString());
            }
        }
        internal override bool SetNewParent(IChartNodeInt parent)
        {
            // The non-short-circuiting |= makes sure every child is re-parented even after an
            // earlier one has reported a change.
            bool bVisibilityChanged = base.SetNewParent(parent);
            if (m_offset != null)
            {
                bVisibilityChanged |= m_offset.SetNewParent(this);
            }
            if (m_fontRef != null)
            {
                bVisibilityChanged |= m_fontRef.SetNewParent(this);
            }
            return bVisibilityChanged;
        }
        public override string ToString()
        {
            return "";
        }
        #endregion
        /// <summary> Dependency property that can be used as a binding target. </summary>
        public static readonly DependencyProperty VerticalAlignProperty = DependencyProperty.Register(
            "VerticalAlign",
            typeof(AlignmentVertical),
            typeof(SeriesTitle),
            new PropertyMetadata(AlignmentVertical.Center, OnVerticalAlignChanged));
        /// <summary> Dependency property that can be used as a binding target. </summary>
        public static readonly DependencyProperty HorizontalAlignProperty = DependencyProperty.Register(
            "HorizontalAlign",
            typeof(AlignmentHorizontal),
            typeof(SeriesTitle),
            new PropertyMetadata(AlignmentHorizontal.Left, OnHorizontalAlignChanged));
        /// <summary> Dependency property that can be used as a binding target. </summary>
        public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register(
            "Offset",
            typeof(PointIntXY),
            typeof(SeriesTitle),
            new PropertyMetadata(null, OnOffsetChanged));
        /// <summary> Dependency property that can be used as a binding target. </summary>
        public static readonly DependencyProperty LimitInsideGraphMarginsProperty = DependencyProperty.Register(
            "LimitInsideGraphMargins",
            typeof(bool),
            typeof(SeriesTitle),
            new PropertyMetadata(true, OnLimitInsideGraphMarginsChanged));
        /// <summary> Dependency property that can be used as a binding target. </summary>
        public static readonly DependencyProperty AutoPlacementProperty = DependencyProperty.Register(
            "AutoPlacement",
            typeof(bool),
            typeof(SeriesTitle),
            new PropertyMetadata(true, OnAutoPlacementChanged));
        /// <summary> Dependency property that can be used as a binding target. </summary>
        public static readonly DependencyProperty LockAutoPositionProperty = DependencyProperty.Register(
            "LockAutoPosition",
            typeof(bool),
            typeof(SeriesTitle),
            new PropertyMetadata(false, OnLockAutoPositionChanged));
        #region Functions
        internal static void OnVerticalAlignChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeriesTitle o = (SeriesTitle)d;
            AlignmentVertical NewValue = (AlignmentVertical)e.NewValue;
            if (o.m_enumVertAlign != NewValue)
            {
                o.m_enumVertAlign = NewValue;
                // The display is refreshed only after the field has changed.
                o.SetProperty(0, null);
            }
        }
        internal static void OnHorizontalAlignChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeriesTitle o = (SeriesTitle)d;
            AlignmentHorizontal NewValue = (AlignmentHorizontal)e.NewValue;
            if (o.m_enumHorizAlign != NewValue)
            {
                o.m_enumHorizAlign = NewValue;
                o.SetProperty(0, null);
            }
        }
        internal static void OnOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeriesTitle o = (SeriesTitle)d;
            PointIntXY NewValue = (PointIntXY)e.NewValue;
            // This guard stops the callback from repeating work when the field already holds the
            // value. That is the case for values pushed in by CreateOffset, InitializeMembers and
            // SetWorldOffset.
            if (o.m_offset != NewValue)
            {
                o.SetOffset(NewValue);
                o.SetProperty(0, null);
            }
        }
        internal static void OnLimitInsideGraphMarginsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeriesTitle o = (SeriesTitle)d;
            bool NewValue = (bool)e.NewValue;
            if (o.m_bLimitInsideGraphMargins != NewValue)
            {
                o.m_bLimitInsideGraphMargins = NewValue;
                o.SetProperty(0, null);
            }
        }
        internal static void OnAutoPlacementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeriesTitle o = (SeriesTitle)d;
            bool NewValue = (bool)e.NewValue;
            if (o.m_bAutoPlacement != NewValue)
            {
                o.m_bAutoPlacement = NewValue;
                o.SetProperty(1, null);
            }
        }
        internal static void OnLockAutoPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeriesTitle o = (SeriesTitle)d;
            bool NewValue = (bool)e.NewValue;
            if (o.m_bLockAutoPosition != NewValue)
            {
                // The lock state is captured or cleared before the refresh, so the refresh sees
                // the updated m_pointLockedValuePosition.
                o.SetLockAutoPosition(NewValue);
                o.SetProperty(0, null);
            }
        }
        #endregion
        #region Properties Dependency
        /// <summary> Vertical align </summary>
        [DescriptionAttribute("Gets or sets vertical alignment within Y axis." +
" This is a dependency property.")]
        [DefaultValueAttribute(AlignmentVertical.Center)]
        public AlignmentVertical VerticalAlign
        {
            get
            {
                return (AlignmentVertical)GetValue(VerticalAlignProperty);
            }
            set
            {
                SetValue(VerticalAlignProperty, value);
            }
        }
        /// <summary> Horizontal align </summary>
        [DescriptionAttribute("Gets or sets horizontal alignment within X axis." +
" This is a dependency property.")]
        [DefaultValueAttribute(AlignmentHorizontal.Left)]
        public AlignmentHorizontal HorizontalAlign
        {
            get
            {
                return (AlignmentHorizontal)GetValue(HorizontalAlignProperty);
            }
            set
            {
                SetValue(HorizontalAlignProperty, value);
            }
        }
        /// <summary> Offset </summary>
        [DescriptionAttribute("Gets or sets offset of its aligned position." +
" This is a dependency property.")]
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
        /// <summary> Defines if limit text inside graph margins </summary>
        [DescriptionAttribute("Gets or sets if limits text inside graph margins area." +
" This is a dependency property.")]
        [DefaultValueAttribute(true)]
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
        /// <summary> If automatic placement is turned on, title is placed near the series data </summary>
        [DescriptionAttribute("Gets or sets if place title automatically on chart near the series data." +
" This is a dependency property.")]
        [DefaultValueAttribute(true)]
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
        /// If true, title position is locked to current X and Y data values.
        /// </summary>
        [DescriptionAttribute("Gets or sets if lock title position to current X and Y data values." +
" Prevent automatic title placement routine from relocating the title." +
" This is a dependency property.")]
        [DefaultValueAttribute(false)]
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
        #endregion
        /// <summary> When implemented in a derived class, creates a new instance of the
        /// System.Windows.Freezable derived class. </summary>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning needs a new instance of the exact derived type, so each subclass
            // overrides this.
            return new SeriesTitle();
        }
    } // End of class

    /// <summary>
    /// Series3D title class.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [DescriptionAttribute("Series3D title class.")]
    public class SeriesTitle3D : SeriesTitle3DBase
    {
        #region Members
        internal PointDoubleXYZ m_worldOffset;
        #endregion
        #region Construction
        /// <summary> Constructor. </summary>
        public SeriesTitle3D()
            : this(null)
        {
        }
        /// <summary> Constructor. </summary>
        public SeriesTitle3D(IChartNode owner)
            : this(owner, FontUsage.SeriesTitle)
        {
        }
        /// <summary> Constructor. </summary>
        internal SeriesTitle3D(IChartNode owner, FontUsage args)
            : base(owner, args)
        {
            InitializeMembers();
        }
        private void InitializeMembers()
        {
            CreateWorldOffset();
        }
        /// <summary> Dispose. </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_worldOffset != null)
                {
                    m_worldOffset.Dispose();
                }
            }
            // The reference is cleared in both dispose paths, but the point is disposed only when
            // disposing is true.
            m_worldOffset = null;
            base.Dispose(disposing);
        }
        private void CreateWorldOffset()
        {
            if (m_worldOffset != null)
            {
                m_worldOffset.Dispose();
            }
            // The field is assigned before SetCurrentValue, so OnWorldOffsetChanged sees equal
            // values and does not recurse.
            m_worldOffset = new PointDoubleXYZ(this, 0, 0, 0);
            SetCurrentValue(WorldOffsetProperty, m_worldOffset);
        }
        private void SetWorldOffset(PointDoubleXYZ value)
        {
            // The previous world offset is disposed only when a different instance replaces it.
            if (m_worldOffset != null && m_worldOffset != value)
            {
                m_worldOffset.Dispose();
            }
            m_worldOffset = value;
            if (m_worldOffset != null)
            {
                m_worldOffset.SetNewParent(this);
            }
            else
            {
                // A null world offset is replaced by a new one at (0, 0, 0), so m_worldOffset is
                // not left null after this call.
                CreateWorldOffset();
            }
        }
        internal override bool SetNewParent(IChartNodeInt parent)
        {
            bool bVisibilityChanged = base.SetNewParent(parent);
            // A missing world offset is recreated at the origin and reported as a change. Unlike
            // CreateWorldOffset, this does not write the new point into WorldOffsetProperty.
            if (m_worldOffset == null)
            {
                m_worldOffset = new PointDoubleXYZ(this, 0, 0, 0);
                bVisibilityChanged = true;
            }
            else
            {
                // An existing world offset is re-parented to this title, and any change it reports
                // is merged in.
                bVisibilityChanged |= m_worldOffset.SetNewParent(this);
            }
            return bVisibilityChanged;
        }
        #endregion
        /// <summary> Dependency property that can be used as a binding target. </summary>
        public static readonly DependencyProperty WorldOffsetProperty = DependencyProperty.Register(
            "WorldOffset",
            typeof(PointDoubleXYZ),
            typeof(SeriesTitle3D),
            new PropertyMetadata(null, OnWorldOffsetChanged));
        #region Functions
        internal static void OnWorldOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeriesTitle3D o = (SeriesTitle3D)d;
            PointDoubleXYZ NewValue = (PointDoubleXYZ)e.NewValue;
            if (o.m_worldOffset != NewValue)
            {
                o.SetWorldOffset(NewValue);
                o.SetProperty(0, null);
            }
        }
        #endregion
        #region Properties Dependency
        /// <summary> Offset as world coordinates. </summary>
        [DescriptionAttribute("Gets or sets offset as world values." +
" This is a dependency property.")]
        public PointDoubleXYZ WorldOffset
        {
            get
            {
                return (PointDoubleXYZ)GetValue(WorldOffsetProperty);
            }
            set
            {
                SetValue(WorldOffsetProperty, value);
            }
        }
        #endregion
        /// <summary> When implemented in a derived class, creates a new instance of the
        /// System.Windows.Freezable derived class. </summary>
        protected override Freezable CreateInstanceCore()
        {
            // A new instance of this exact type is returned so that Freezable cloning keeps the 3D
            // title type.
            return new SeriesTitle3D();
        }
    } // End of class

    /// <summary>
    /// Series3DBar title.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [DescriptionAttribute("Series3DBar title.")]
    public class SeriesTitle3DBar : SeriesTitle3DBase
    {
        #region Members
        internal PointDoubleXYZ m_worldOffset;
        #endregion
        #region Construction
        /// <summary> Constructor. </summary>
        public SeriesTitle3DBar()
            : this(null)
        {
        }
        /// <summary> Constructor. </summary>
        public SeriesTitle3DBar(IChartNode owner)
            : this(owner, FontUsage.BarSeries3DTitle)
        {
        }
        /// <summary> Constructor. </summary>
        internal SeriesTitle3DBar(IChartNode owner, FontUsage args)
            : base(owner, args)
        {
            InitializeMembers();
        }
        private void InitializeMembers()
        {
            CreateWorldOffset();
        }
        /// <summary> Dispose. </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_worldOffset != null)
                {
                    m_worldOffset.Dispose();
                }
            }
            // The reference is cleared in both dispose paths, but the point is disposed only when
            // disposing is true.
            m_worldOffset = null;
            base.Dispose(disposing);
        }
        private void CreateWorldOffset()
        {
            if (m_worldOffset != null)
            {
                m_worldOffset.Dispose();
            }
            // The field is assigned before SetCurrentValue, so OnWorldOffsetChanged does not call
            // SetWorldOffset again.
            m_worldOffset = new PointDoubleXYZ(this, 0, 0, 0);
            SetCurrentValue(WorldOffsetProperty, m_worldOffset);
        }
        private void SetWorldOffset(PointDoubleXYZ value)
        {
            // The previous world offset is disposed only when a different instance replaces it.
            if (m_worldOffset != null && m_worldOffset != value)
            {
                m_worldOffset.Dispose();
            }
            m_worldOffset = value;
            if (m_worldOffset != null)
            {
                m_worldOffset.SetNewParent(this);
            }
            else
            {
                // A null world offset is replaced by a new one at (0, 0, 0).
                CreateWorldOffset();
            }
        }
        internal override bool SetNewParent(IChartNodeInt parent)
        {
            bool bVisibilityChanged = base.SetNewParent(parent);
            // A missing world offset is recreated at the origin and reported as a change. This
            // does not write the new point into WorldOffsetProperty.
            if (m_worldOffset == null)
            {
                m_worldOffset = new PointDoubleXYZ(this, 0, 0, 0);
                bVisibilityChanged = true;
            }
            else
            {
                bVisibilityChanged |= m_worldOffset.SetNewParent(this);
            }
            return bVisibilityChanged;
        }
        #endregion
        /// <summary> Dependency property that can be used as a binding target. </summary>
        public static readonly DependencyProperty WorldOffsetProperty = DependencyProperty.Register(
            "WorldOffset",
            typeof(PointDoubleXYZ),
            typeof(SeriesTitle3DBar),
            new PropertyMetadata(null, OnWorldOffsetChanged));
        #region Functions
        internal static void OnWorldOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeriesTitle3DBar o = (SeriesTitle3DBar)d;
            PointDoubleXYZ NewValue = (PointDoubleXYZ)e.NewValue;
            if (o.m_worldOffset != NewValue)
            {
                o.SetWorldOffset(NewValue);
                o.SetProperty(0, null);
            }
        }
        #endregion
        #region Properties Dependency
        /// <summary> Offset as world coordinates. </summary>
        [DescriptionAttribute("Gets or sets offset as world values." +
" This is a dependency property.")]
        public PointDoubleXYZ WorldOffset
        {
            get
            {
                return (PointDoubleXYZ)GetValue(WorldOffsetProperty);
            }
            set
            {
                SetValue(WorldOffsetProperty, value);
            }
        }
        #endregion
        /// <summary> When implemented in a derived class, creates a new instance of the
        /// System.Windows.Freezable derived class. </summary>
        protected override Freezable CreateInstanceCore()
        {
            // A new instance of this exact type is returned so that Freezable cloning keeps the
            // bar title type.
            return new SeriesTitle3DBar();
        }
    } // End of class

    /// <summary>
    /// Series3D title base class. It's a base class for all 3D-series titles.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [DescriptionAttribute("Series3D title base class." +
" It's a base class for all 3D-series titles.")]
    public class SeriesTitle3DBase : BorderedFilledTitle
    {
        #region Construction
        /// <summary> Constructor. </summary>
        public SeriesTitle3DBase()
        {
        }
        /// <summary> Constructor. </summary>
        public SeriesTitle3DBase(IChartNode owner)
            : base(owner)
        {
        }
        /// <summary> Constructor. </summary>
        internal SeriesTitle3DBase(IChartNode owner, FontUsage args)
            : base(owner, args)
        {
        }
        /// <summary> Gets a Boolean value indicating whether this object allow dragging. </summary>
        [DescriptionAttribute("Allow user to move title.")]
        [BrowsableAttribute(false)]
        public bool AllowDragging
        {
            get
            {
                // This property is read-only here, and it reports the inherited drag flag.
                return m_bAllowDragging;
            }
        }
        #endregion
        /// <summary> When implemented in a derived class, creates a new instance of the
        /// System.Windows.Freezable derived class. </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new SeriesTitle3DBase();
        }
    }
}
