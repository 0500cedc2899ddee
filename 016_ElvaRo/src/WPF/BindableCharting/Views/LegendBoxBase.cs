// LegendBoxBase: the base of LegendBoxXY, LegendBoxRound, LegendBox3DBase and their subclasses. The
// other flavours' copies (011, 015, 017) hold another internal design; this one is written from the
// callers here: the subclasses, LegendBoxLayoutCalculator, the views' legend handling and the
// chart's legend drawing. It holds the legend box's settings as dependency properties and the state
// that the layout and the mouse handling keep between frames.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.TypeConverters;

namespace ElvaRo.WPF.BindableCharting.Views
{
    /// <summary>
    /// Legend box: shows the series titles with their icons and check boxes in a box.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("LegendBox shows the series names and line/point styles in a box.")]
    public class LegendBoxBase : DraggableObject
    {
        /// <summary> Which scroll bars the legend box may show. </summary>
        public enum LegendBoxScrollBarVisibility : int
        {
            None = 0,
            Horizontal = 1,
            Vertical = 2,
            Both = 3
        }

        internal static readonly int MinWidth = 50;
        internal static readonly int MinHeight = 25;

        #region Dependency properties
        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register("Visible", typeof(bool), typeof(LegendBoxBase), new PropertyMetadata(true, OnVisibleChanged));
        public static readonly DependencyProperty LayoutProperty = DependencyProperty.Register("Layout", typeof(LegendBoxLayout), typeof(LegendBoxBase), new PropertyMetadata(LegendBoxLayout.Vertical, OnLayoutChanged));
        public static readonly DependencyProperty BorderColorProperty = DependencyProperty.Register("BorderColor", typeof(Color), typeof(LegendBoxBase), new PropertyMetadata(Colors.Gray, OnColorChanged));
        public static readonly DependencyProperty CheckBoxColorProperty = DependencyProperty.Register("CheckBoxColor", typeof(Color), typeof(LegendBoxBase), new PropertyMetadata(Colors.White, OnColorChanged));
        public static readonly DependencyProperty CheckMarkColorProperty = DependencyProperty.Register("CheckMarkColor", typeof(Color), typeof(LegendBoxBase), new PropertyMetadata(Colors.Black, OnColorChanged));
        public static readonly DependencyProperty SeriesTitleColorProperty = DependencyProperty.Register("SeriesTitleColor", typeof(Color), typeof(LegendBoxBase), new PropertyMetadata(Colors.White, OnColorChanged));
        public static readonly DependencyProperty ValueLabelColorProperty = DependencyProperty.Register("ValueLabelColor", typeof(Color), typeof(LegendBoxBase), new PropertyMetadata(Colors.White, OnColorChanged));
        public static readonly DependencyProperty UnitsColorProperty = DependencyProperty.Register("UnitsColor", typeof(Color), typeof(LegendBoxBase), new PropertyMetadata(Colors.White, OnColorChanged));
        public static readonly DependencyProperty ShowCheckboxesProperty = DependencyProperty.Register("ShowCheckboxes", typeof(bool), typeof(LegendBoxBase), new PropertyMetadata(true, OnShowCheckboxesChanged));
        public static readonly DependencyProperty ShowIconsProperty = DependencyProperty.Register("ShowIcons", typeof(bool), typeof(LegendBoxBase), new PropertyMetadata(true, OnShowIconsChanged));
        // AutoSize/Width/Height and their callbacks as 017's LegendBoxBase has them (LegendBoxLayoutCalculator
        // writes them back with SetCurrentValue after a layout or a mouse resize).
        public static readonly DependencyProperty AutoSizeProperty = DependencyProperty.Register("AutoSize", typeof(bool), typeof(LegendBoxBase), new PropertyMetadata(true, OnAutoSizeChanged));
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(int), typeof(LegendBoxBase), new PropertyMetadata(0, OnWidthChanged));
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(int), typeof(LegendBoxBase), new PropertyMetadata(0, OnHeightChanged));
        #endregion

        #region Fields
        internal LegendBoxPosition m_position = LegendBoxPosition.BottomRight;
        internal LegendBoxLayout m_layout = LegendBoxLayout.Vertical;
        internal PointIntXY m_offset;
        internal Fill m_fill;
        internal Shadow m_shadow;
        internal HorizontalScrollBar m_horizontalScrollBar;
        internal VerticalScrollBar m_verticalScrollBar;
        internal LegendBoxScrollBarVisibility m_scrollBarVisibility = LegendBoxScrollBarVisibility.Both;
        internal bool m_bShowCheckboxes = true;
        internal bool m_bShowIcons = true;
        internal bool m_bUseSeriesTitlesColors = true;
        internal bool m_bHighlightSeriesWhenMouseOverTitle = true;
        internal bool m_bMoveFromSeriesTitle = true;
        internal bool m_bAutoSize = true;
        internal bool m_bAllowMouseResize = true;
        internal int m_iBorderWidth = 1;
        internal int m_iWidth;
        internal int m_iHeight;
        /// <summary> Check box size before DPI scaling, and as scaled for drawing. </summary>
        internal int m_iLegendBoxCheckBoxSizeBase = 15;
        internal int m_iLegendBoxCheckBoxSize = 15;
        internal int m_iLegendBoxCheckBoxBorderWidth = 1;
        internal int m_iLegendBoxIconWidth = 20;
        internal int m_iLegendBoxIconHeight = 20;

        [NonSerialized] internal ColorRD m_colorBorder = ColorRD.Gray;
        internal Color m_colorBorderUI = Colors.Gray;
        [NonSerialized] internal ColorRD m_colorCheckBox = ColorRD.White;
        internal Color m_colorCheckBoxUI = Colors.White;
        [NonSerialized] internal ColorRD m_colorCheckMark = ColorRD.Black;
        internal Color m_colorCheckMarkUI = Colors.Black;
        [NonSerialized] internal ColorRD m_colorSeriesTitle = ColorRD.White;
        internal Color m_colorSeriesTitleUI = Colors.White;
        [NonSerialized] internal ColorRD m_colorSeriesValue = ColorRD.White;
        internal Color m_colorSeriesValueUI = Colors.White;
        [NonSerialized] internal ColorRD m_colorUnits = ColorRD.White;
        internal Color m_colorUnitsUI = Colors.White;
        [NonSerialized] internal ColorRD m_colorHighlightSeriesTitle = ColorRD.Yellow;

        [NonSerialized] internal SharedFont m_fontSeriesTitle;
        internal WpfFont m_fontSeriesTitleRef;
        [NonSerialized] internal SharedFont m_fontValueText;
        internal WpfFont m_fontValueTextRef;
        [NonSerialized] internal SharedFont m_fontUnitsText;
        internal WpfFont m_fontUnitsTextRef;

        // Layout of the last frame: the box rectangle, its corner, and the size it had.
        [NonSerialized] internal RectangleRD m_borderRect = RectangleRD.Empty;
        [NonSerialized] internal int m_iLeft;
        [NonSerialized] internal int m_iTop;
        [NonSerialized] internal int m_iPreviousLegendBoxWidth;
        [NonSerialized] internal int m_iPreviousLegendBoxHeight;
        [NonSerialized] internal bool m_bInitialWidthSet;
        [NonSerialized] internal bool m_bInitialHeightSet;
        [NonSerialized] internal bool m_bRefreshDraw = true;

        // Mouse handling state.
        [NonSerialized] internal bool m_bHasInternallyHighlightedTitle;
        [NonSerialized] internal bool m_bSkipDependencyPropertyChangedCallback;
        [NonSerialized] internal InteractionState m_enumPrevState = InteractionState.Idle;
        [NonSerialized] internal float m_fMouseXRatioOutsideGraph;
        [NonSerialized] internal float m_fMouseYRatioOutsideGraph;
        [NonSerialized] internal bool m_bMouseXAtLeftOfGraph;
        [NonSerialized] internal bool m_bMouseXAtRightOfGraph;
        [NonSerialized] internal bool m_bMouseYInsideGraph;
        /// <summary> Series whose check box or title the last mouse event changed; the view raises the events for it. </summary>
        [NonSerialized] internal object m_seriesVisibleStateChanged;
        [NonSerialized] internal object m_seriesTitleMouseStateChanged;
        /// <summary> Series under the pointer, series pressed, and whether the box must be drawn again. </summary>
        [NonSerialized] internal object m_obj;
        [NonSerialized] internal object m_objMouseDown;
        [NonSerialized] internal bool m_bNeedRedraw;
        #endregion

        #region Events
        /// <summary> Handler of CheckBoxStateChanged. </summary>
        public delegate void CheckBoxStateChangedHandler(object sender, CheckBoxStateChangedEventArgs e);
        /// <summary> Handler of the series title mouse events. </summary>
        public delegate void SeriesTitleUserActionHandler(object sender, SeriesTitleUserActionEventArgs e);

        /// <summary> Occurs when the check box of a series title has been toggled. </summary>
        [Description("Occurs when the check box of a series title has been toggled.")]
        public event CheckBoxStateChangedHandler CheckBoxStateChanged;
        /// <summary> Occurs when a mouse button is pressed on a series title. </summary>
        [Description("Occurs when a mouse button is pressed on a series title.")]
        public event SeriesTitleUserActionHandler SeriesTitleMouseDown;
        /// <summary> Occurs when a mouse button is released on a series title. </summary>
        [Description("Occurs when a mouse button is released on a series title.")]
        public event SeriesTitleUserActionHandler SeriesTitleMouseUp;
        /// <summary> Occurs when a series title is clicked. </summary>
        [Description("Occurs when a series title is clicked.")]
        public event SeriesTitleUserActionHandler SeriesTitleMouseClick;

        /// <summary>
        /// Raises CheckBoxStateChanged for the series whose check box the last release toggled,
        /// through the chart, so that RaiseEventsAfterDraw is kept.
        /// </summary>
        internal void InvokeCheckBoxStateChangedEvent()
        {
            UserInteractiveObject series = m_seriesVisibleStateChanged as UserInteractiveObject;
            if (CheckBoxStateChanged == null || series == null || m_chart == null)
                return;
            CheckBoxStateChangedEventArgs args = new CheckBoxStateChangedEventArgs { Series = series, IsChecked = series.m_bVisible };
            m_chart.RaiseEvent(CheckBoxStateChanged, new object[] { this, args });
        }

        /// <summary>
        /// Raises the series title event that matches the pointer event type.
        /// </summary>
        internal void InvokeSeriesTitleStateChangedEvent(UserInteractiveDeviceEventType eventType)
        {
            UserInteractiveObject series = m_seriesTitleMouseStateChanged as UserInteractiveObject;
            SeriesTitleUserActionHandler handler = null;
            if (eventType == UserInteractiveDeviceEventType.ButtonDown)
                handler = SeriesTitleMouseDown;
            else if (eventType == UserInteractiveDeviceEventType.ButtonUp)
                handler = SeriesTitleMouseUp;
            else if (eventType == UserInteractiveDeviceEventType.ButtonClicked)
                handler = SeriesTitleMouseClick;
            if (handler == null || series == null || m_chart == null)
                return;
            SeriesTitleUserActionEventArgs args = new SeriesTitleUserActionEventArgs { Series = series, UserEventArguments = m_userInteractiveDeviceEventArguments };
            m_chart.RaiseEvent(handler, new object[] { this, args });
        }
        #endregion

        #region Construction
        public LegendBoxBase() : this(null) { }

        public LegendBoxBase(IChartNode owner) : base(owner)
        {
            CreateFonts();
            CreateOffset();
            CreateFill();
            m_shadow = new Shadow(this);
            CreateScrollBars();
            m_colorBorderUI = m_colorBorder.ToPlatColor();
            m_colorCheckBoxUI = m_colorCheckBox.ToPlatColor();
            m_colorCheckMarkUI = m_colorCheckMark.ToPlatColor();
            m_colorSeriesTitleUI = m_colorSeriesTitle.ToPlatColor();
            m_colorSeriesValueUI = m_colorSeriesValue.ToPlatColor();
            m_colorUnitsUI = m_colorUnits.ToPlatColor();
        }

        private void CreateFonts()
        {
            m_fontSeriesTitle = DefaultFonts.Create(FontUsage.Default);
            m_fontSeriesTitleRef = m_fontSeriesTitle.ToPlatFont(this);
            m_fontValueText = DefaultFonts.Create(FontUsage.Default);
            m_fontValueTextRef = m_fontValueText.ToPlatFont(this);
            m_fontUnitsText = DefaultFonts.Create(FontUsage.Default);
            m_fontUnitsTextRef = m_fontUnitsText.ToPlatFont(this);
        }

        /// <summary> Creates the offset of the box from its position; subclasses publish it. </summary>
        protected virtual void CreateOffset()
        {
            if (m_offset != null)
                m_offset.Dispose();
            m_offset = new PointIntXY(this, 0, 0);
        }

        private void CreateFill()
        {
            if (m_fill != null)
                m_fill.Dispose();
            m_fill = new Fill(this);
            m_fill.m_color = ColorRD.FromArgb(150, 0, 0, 0);
            m_fill.m_colorGradient = ColorRD.FromArgb(150, 30, 30, 30);
            m_fill.SetCurrentValue(Fill.ColorProperty, m_fill.m_color.ToPlatColor());
            m_fill.SetCurrentValue(Fill.GradientColorProperty, m_fill.m_colorGradient.ToPlatColor());
        }

        /// <summary> Creates the scroll bars that a box too small for its items shows. </summary>
        internal void CreateScrollBars()
        {
            if (m_horizontalScrollBar != null)
                m_horizontalScrollBar.Dispose();
            if (m_verticalScrollBar != null)
                m_verticalScrollBar.Dispose();
            m_horizontalScrollBar = new HorizontalScrollBar(this);
            m_verticalScrollBar = new VerticalScrollBar(this);
        }

        /// <summary>
        /// Frees the legend icon data of the view that owns this box (017 LegendBoxBase's form): the
        /// layout calls it when the box's size changed.
        /// </summary>
        internal void FreeSeriesIconData()
        {
            if (m_owner is ViewBase)
            {
                (m_owner as ViewBase).FreeAllLegendBoxIconData();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                FreeDrawData();
                if (m_offset != null) m_offset.Dispose();
                if (m_fill != null) m_fill.Dispose();
                if (m_shadow != null) m_shadow.Dispose();
                if (m_horizontalScrollBar != null) m_horizontalScrollBar.Dispose();
                if (m_verticalScrollBar != null) m_verticalScrollBar.Dispose();
                if (m_fontSeriesTitleRef != null) m_fontSeriesTitleRef.Dispose();
                if (m_fontValueTextRef != null) m_fontValueTextRef.Dispose();
                if (m_fontUnitsTextRef != null) m_fontUnitsTextRef.Dispose();
            }
            m_offset = null;
            m_fill = null;
            m_shadow = null;
            m_horizontalScrollBar = null;
            m_verticalScrollBar = null;
            base.Dispose(disposing);
        }
        #endregion

        #region Internal methods
        /// <summary> True when the box shows category headings; the subclasses with categories say so. </summary>
        internal virtual bool IsCategorized()
        {
            return false;
        }

        /// <summary> Sets the position; the subclasses publish it through their own Position property. </summary>
        internal virtual void SetPosition(LegendBoxPosition legendBoxPosition)
        {
            m_position = legendBoxPosition;
            m_bRefreshDraw = true;
        }

        /// <summary> Title highlighting follows the mouse only while nothing is being dragged or resized. </summary>
        internal bool LegendBoxTitleStateUpdateEnabled()
        {
            return m_bVisible && m_bUserInteraction && !m_bDraggedByUser;
        }

        /// <summary> Frees the fill's draw data; the box is drawn again from its settings. </summary>
        internal virtual void FreeDrawData()
        {
            if (m_fill != null)
                m_fill.FreeDrawData();
            m_bRefreshDraw = true;
        }

        /// <summary> The fill colour a simple highlight gives the box: half way towards white. </summary>
        internal static ColorRD CalcLegendBoxSimpleHighlightColor(ColorRD color)
        {
            return color.CalculateGradient(ColorRD.White, 50);
        }

        internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
        {
            bool changed = base.SetSubNodeOwners(ownerNode);
            if (m_offset != null) changed |= m_offset.SetSubNodeOwners(this);
            if (m_fill != null) changed |= m_fill.SetSubNodeOwners(this);
            if (m_shadow != null) changed |= m_shadow.SetSubNodeOwners(this);
            if (m_horizontalScrollBar != null) changed |= m_horizontalScrollBar.SetSubNodeOwners(this);
            if (m_verticalScrollBar != null) changed |= m_verticalScrollBar.SetSubNodeOwners(this);
            return changed;
        }
        #endregion

        #region Change callbacks
        /// <summary>
        /// Position change of any subclass's Position property. A subclass that sets its own
        /// property from SetPosition raises m_bSkipDependencyPropertyChangedCallback, so the
        /// position is not applied twice.
        /// </summary>
        internal static void PositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxBase box = (LegendBoxBase)d;
            if (box.m_bSkipDependencyPropertyChangedCallback)
                return;
            LegendBoxPosition position = (LegendBoxPosition)Enum.ToObject(typeof(LegendBoxPosition), Convert.ToInt32(e.NewValue));
            if (box.m_position == position)
                return;
            box.m_position = position;
            box.m_bRefreshDraw = true;
            box.InvalidateChart(0, null);
        }

        internal static void OnVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxBase box = (LegendBoxBase)d;
            bool visible = (bool)e.NewValue;
            if (box.m_bVisible == visible)
                return;
            box.m_bVisible = visible;
            box.InvalidateChart(0, null);
        }

        internal static void OnLayoutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxBase box = (LegendBoxBase)d;
            LegendBoxLayout layout = (LegendBoxLayout)e.NewValue;
            if (box.m_layout == layout)
                return;
            box.m_layout = layout;
            box.m_bRefreshDraw = true;
            box.InvalidateChart(0, null);
        }

        internal static void OnShowCheckboxesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxBase box = (LegendBoxBase)d;
            box.m_bShowCheckboxes = (bool)e.NewValue;
            box.m_bRefreshDraw = true;
            box.InvalidateChart(0, null);
        }

        internal static void OnShowIconsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxBase box = (LegendBoxBase)d;
            box.m_bShowIcons = (bool)e.NewValue;
            box.m_bRefreshDraw = true;
            box.InvalidateChart(0, null);
        }

        /// <summary>
        /// Manual size builds the scroll bars and turns the spanning layouts into their plain forms;
        /// automatic size drops the scroll bars.
        /// </summary>
        internal static void OnAutoSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxBase box = (LegendBoxBase)d;
            if (box.m_bSkipDependencyPropertyChangedCallback)
                return;
            box.m_bAutoSize = (bool)e.NewValue;
            if (!box.m_bAutoSize)
            {
                box.CreateScrollBars();
                if (box.m_layout == LegendBoxLayout.HorizontalRowSpan)
                    box.m_layout = LegendBoxLayout.Horizontal;
                else if (box.m_layout == LegendBoxLayout.VerticalColumnSpan)
                    box.m_layout = LegendBoxLayout.Vertical;
                box.SetCurrentValue(LayoutProperty, box.m_layout);
            }
            else
            {
                if (box.m_horizontalScrollBar != null) box.m_horizontalScrollBar.Dispose();
                if (box.m_verticalScrollBar != null) box.m_verticalScrollBar.Dispose();
                box.m_horizontalScrollBar = null;
                box.m_verticalScrollBar = null;
            }
            box.InvalidateChart(16u, null);
        }

        /// <summary> An explicit width or height switches the box to manual size. </summary>
        internal static void OnWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxBase box = (LegendBoxBase)d;
            if (box.m_bSkipDependencyPropertyChangedCallback)
                return;
            box.m_iWidth = (int)e.NewValue;
            box.SetManualSize();
        }

        internal static void OnHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxBase box = (LegendBoxBase)d;
            if (box.m_bSkipDependencyPropertyChangedCallback)
                return;
            box.m_iHeight = (int)e.NewValue;
            box.SetManualSize();
        }

        private void SetManualSize()
        {
            if (m_bAutoSize)
            {
                m_bAutoSize = false;
                SetCurrentValue(AutoSizeProperty, false);
                CreateScrollBars();
            }
            InvalidateChart(16u, null);
        }

        /// <summary> One callback for the colour properties: each keeps its UI and rendering fields in step. </summary>
        internal static void OnColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxBase box = (LegendBoxBase)d;
            Color color = (Color)e.NewValue;
            if (e.Property == BorderColorProperty) ChartTools.SetColor(ref box.m_colorBorderUI, color, ref box.m_colorBorder);
            else if (e.Property == CheckBoxColorProperty) ChartTools.SetColor(ref box.m_colorCheckBoxUI, color, ref box.m_colorCheckBox);
            else if (e.Property == CheckMarkColorProperty) ChartTools.SetColor(ref box.m_colorCheckMarkUI, color, ref box.m_colorCheckMark);
            else if (e.Property == SeriesTitleColorProperty) ChartTools.SetColor(ref box.m_colorSeriesTitleUI, color, ref box.m_colorSeriesTitle);
            else if (e.Property == ValueLabelColorProperty) ChartTools.SetColor(ref box.m_colorSeriesValueUI, color, ref box.m_colorSeriesValue);
            else if (e.Property == UnitsColorProperty) ChartTools.SetColor(ref box.m_colorUnitsUI, color, ref box.m_colorUnits);
            box.InvalidateChart(0, null);
        }
        #endregion

        #region Properties
        [Description("Is legend box visible. This is a dependency property.")]
        public bool Visible { get { return (bool)GetValue(VisibleProperty); } set { SetValue(VisibleProperty, value); } }
        [Description("Legend box layout. This is a dependency property.")]
        public LegendBoxLayout Layout { get { return (LegendBoxLayout)GetValue(LayoutProperty); } set { SetValue(LayoutProperty, value); } }
        [Description("Border color. This is a dependency property.")]
        public Color BorderColor { get { return (Color)GetValue(BorderColorProperty); } set { SetValue(BorderColorProperty, value); } }
        [Description("Check box color. This is a dependency property.")]
        public Color CheckBoxColor { get { return (Color)GetValue(CheckBoxColorProperty); } set { SetValue(CheckBoxColorProperty, value); } }
        [Description("Check mark color. This is a dependency property.")]
        public Color CheckMarkColor { get { return (Color)GetValue(CheckMarkColorProperty); } set { SetValue(CheckMarkColorProperty, value); } }
        [Description("Series title color. This is a dependency property.")]
        public Color SeriesTitleColor { get { return (Color)GetValue(SeriesTitleColorProperty); } set { SetValue(SeriesTitleColorProperty, value); } }
        [Description("Value label color. This is a dependency property.")]
        public Color ValueLabelColor { get { return (Color)GetValue(ValueLabelColorProperty); } set { SetValue(ValueLabelColorProperty, value); } }
        [Description("Units color. This is a dependency property.")]
        public Color UnitsColor { get { return (Color)GetValue(UnitsColorProperty); } set { SetValue(UnitsColorProperty, value); } }
        [Description("Show check boxes. This is a dependency property.")]
        public bool ShowCheckboxes { get { return (bool)GetValue(ShowCheckboxesProperty); } set { SetValue(ShowCheckboxesProperty, value); } }
        [Description("Show series icons. This is a dependency property.")]
        public bool ShowIcons { get { return (bool)GetValue(ShowIconsProperty); } set { SetValue(ShowIconsProperty, value); } }
        [Description("Gets or sets whether the legend box resizes itself. This is a dependency property.")]
        public bool AutoSize { get { return (bool)GetValue(AutoSizeProperty); } set { SetValue(AutoSizeProperty, value); } }
        [Description("Gets or sets the width of the legend box. This is a dependency property.")]
        public int Width { get { return (int)GetValue(WidthProperty); } set { SetValue(WidthProperty, value); } }
        [Description("Gets or sets the height of the legend box. This is a dependency property.")]
        public int Height { get { return (int)GetValue(HeightProperty); } set { SetValue(HeightProperty, value); } }
        /// <summary> Offset of the box from its position. </summary>
        [Description("Offset of the legend box from its position.")]
        public PointIntXY Offset { get { return m_offset; } }
        #endregion
    }
}
