// LegendBoxBase: the base of LegendBoxXY, LegendBoxRound, LegendBox3DBase and their subclasses. It holds the
// legend box's settings as dependency properties and the state that the layout and the mouse handling keep
// between frames.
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
        // AutoSize/Width/Height and their callbacks (LegendBoxLayoutCalculator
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
        [NonSerialized] internal RectangleXY m_renderedRect;
        // m_bRefreshDraw and m_enumPrevState are UserInteractiveObject's: the views set them on the
        // legend box and ViewBase reads them through the base type to decide the redraw.

        // Mouse handling state.
        [NonSerialized] internal bool m_bHasInternallyHighlightedTitle;
        [NonSerialized] internal bool m_bSkipDependencyPropertyChangedCallback;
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
        /// Frees the legend icon data of the view that owns this box: the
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

        #region Rendered rectangle and scroll bars
        /// <summary> Keeps the rectangle the box was drawn at, with the size that was passed in. </summary>
        internal void SetRenderedRect(int x, int y, int width, int height)
        {
            m_renderedRect.X = x;
            m_renderedRect.Y = y;
            m_renderedRect.Width = width;
            m_renderedRect.Height = height;
        }
        #endregion

        // DrawHorizontalScrollBar / DrawVerticalScrollBar, with the ScrollBarBase draw-data and state names that the
        // chart's own scroll-bar drawing uses (LightningChart.DisposeAndResize DrawScrollBar).
        #region DrawHorizontalScrollBar
        internal void DrawHorizontalScrollBar(global::ElvaRo.RenderingEngine.IRenderingEngine renderEngine)
        {
            if (m_horizontalScrollBar == null)
                return;

            // Cached draw data is freed on every call, so the items are rebuilt below from the current
            // geometry.
            m_horizontalScrollBar.FreeDrawData();

            // The bar still exists when hidden; it is just not drawn.
            if (m_scrollBarVisibility == LegendBoxScrollBarVisibility.None || m_scrollBarVisibility == LegendBoxScrollBarVisibility.Vertical)
                return;

            var hsb= m_horizontalScrollBar;
            int x, y,
                width, height,
                offsetX= 0,
                offsetY= 0,
                bX,
                length= 0,
                bY1= 0,
                thX= 0;

            x= (int)(m_borderRect.X + m_iBorderWidth + (int)m_horizontalScrollBar.m_border.m_dWidth);
            y= (int)(m_borderRect.Y + m_borderRect.Height - m_iBorderWidth - (int)m_horizontalScrollBar.m_size.m_dHeight - (int)m_horizontalScrollBar.m_border.m_dWidth);
            height= (int)m_horizontalScrollBar.m_size.m_dHeight;
            // When both bars are shown, the horizontal bar gives up the vertical bar's thickness plus two
            // more border widths, so it stops short of the corner.
            if (m_scrollBarVisibility == LegendBoxScrollBarVisibility.Horizontal)
                width= (int)(m_borderRect.Width - m_iBorderWidth * 2 - (int)m_horizontalScrollBar.m_border.m_dWidth * 2);
            else
                width= (int)(m_borderRect.Width - m_iBorderWidth * 2 - m_horizontalScrollBar.m_size.Height - (int)m_horizontalScrollBar.m_border.m_dWidth * 4);

            // scroll thumb
            bool drawThumb= true;

            // scrollbar buttons

            int iButtonW= 0, iButtonH= 0;
            int yButton= y;

            iButtonW= (int)hsb.m_buttonOptions.m_dWidth;
            iButtonH= (int)hsb.m_buttonOptions.m_dHeight;
            yButton= y + (height - iButtonH) / 2;

            if (hsb.m_buttonOptions.m_bAutoSize)
            {
                iButtonW= height;
                iButtonH= iButtonW;
                yButton= y;
            }

            hsb.m_buttonOptions.m_buttonShape.m_dWidth= iButtonW - 2 * hsb.m_buttonOptions.m_buttonShape.m_dBorderWidth;
            hsb.m_buttonOptions.m_buttonShape.m_dHeight= iButtonH - 2 * hsb.m_buttonOptions.m_buttonShape.m_dBorderWidth;

            // The thumb track is the bar width minus both buttons. For example, a width of 100 with
            // 8-pixel buttons leaves 84.
            thX= width - (iButtonW * 2);


            // scrollThumb
            if (hsb.m_dLargeChange > hsb.m_dMaximum- hsb.m_dMinimum)
                drawThumb= false;  // don't show thumb
            else
            {
                // The thumb length is proportional to page size over range, rounded, with a minimum of 10
                // pixels. For example, large change 20 over range 100 on an 84-pixel track gives 17.
                bX= (int) (hsb.m_dLargeChange * thX / (hsb.m_dMaximum- hsb.m_dMinimum) + 0.5);

                if (bX < 1) bX= 1;

                length= bX;

                if (length< 10) length= 10;

                int tickThick= (int)hsb.m_scrollThumbOptions.m_buttonShape.m_dBorderWidth;
                int x2= (int) ( (hsb.m_dValue - hsb.m_dMinimum) * thX / (hsb.m_dMaximum- hsb.m_dMinimum));

                // Clamped so the lengthened thumb never runs past the end button.
                if (x2 > thX - length)
                    x2= thX - length;

                offsetX= x + iButtonW+ x2;

                bY1= (int)hsb.m_scrollThumbOptions.m_dHeight;

                if (hsb.m_scrollThumbOptions.m_bAutoSize)
                    bY1= height;

                hsb.m_scrollThumbOptions.m_buttonShape.m_dWidth= length - 2 * tickThick;
                hsb.m_scrollThumbOptions.m_buttonShape.m_dHeight= bY1 - 2 * tickThick;
                offsetY= y + (height - bY1) / 2;
            }


            // The laid-out rectangle is stored for hit tests and for the resize grip size.
            hsb.m_rectBar= new RectangleRD(x, y, width, height);

            if (hsb.m_ddButton1 == null || hsb.m_ddButton2 == null)
            {
                //---------------- draw scroll button 1,2
                ColorRD color1= hsb.m_buttonOptions.m_buttonShape.m_color1;
                ColorRD color2= hsb.m_buttonOptions.m_buttonShape.m_color2;

                // The pressed first button is drawn with its gradient colors swapped; the originals are
                // restored right after building each button.
                if (hsb.m_changedByUser == ScrollBarBase.ChangedByUser.buttonUpClicked && hsb.m_buttonState == ScrollBarBase.ScrollBarButtonState.upButton)
                {
                    hsb.m_buttonOptions.m_buttonShape.m_color1 = color2;
                    hsb.m_buttonOptions.m_buttonShape.m_color2 = color1;
                }

                renderEngine.MakeShapeListDrawData(ref hsb.m_ddButton1,
                    (new PointFloat[] { new PointFloat(x + iButtonW / 2.0f, yButton + iButtonH / 2.0f) }).ToRenderingType(),
                    hsb.m_buttonOptions.m_buttonShape.ToPointShapeData(),
                    false,
                    false,
                    null,
                    PointColoringTarget.Off);

                hsb.m_buttonOptions.m_buttonShape.m_color1 = color1;
                hsb.m_buttonOptions.m_buttonShape.m_color2 = color2;

                if (hsb.m_changedByUser == ScrollBarBase.ChangedByUser.buttonDownClicked && hsb.m_buttonState == ScrollBarBase.ScrollBarButtonState.downButton)
                {
                    hsb.m_buttonOptions.m_buttonShape.m_color1 = color2;
                    hsb.m_buttonOptions.m_buttonShape.m_color2 = color1;
                }

                renderEngine.MakeShapeListDrawData(ref hsb.m_ddButton2,
                    (new PointFloat[] { new PointFloat(x + width - iButtonW / 2.0f, yButton + iButtonH / 2.0f) }).ToRenderingType(),
                    hsb.m_buttonOptions.m_buttonShape.ToPointShapeData(),
                    false,
                    false,
                    null,
                    PointColoringTarget.Off);

                hsb.m_buttonOptions.m_buttonShape.m_color1 = color1;
                hsb.m_buttonOptions.m_buttonShape.m_color2 = color2;
            }

            if (hsb.m_ddButton1Icon == null || hsb.m_ddButton2Icon == null)
            {
                //-------------- draw marker 1,2
                float bt= (float)hsb.m_buttonOptions.m_symbol.m_dAngle;
                // The first arrow symbol is rotated 180 degrees to point the other way; the angle is
                // restored after it is built.
                hsb.m_buttonOptions.m_symbol.m_dAngle+= 180;
                int o= 0, q= 0;

                // A pressed button shifts its symbol by one pixel in x and y.
                if (hsb.m_changedByUser == ScrollBarBase.ChangedByUser.buttonUpClicked)
                {
                    o= 1;
                    q= 1;
                }

                if (hsb.m_buttonOptions.m_symbol.m_enumShape == Shape.Bitmap)
                {
                    if (hsb.m_buttonOptions.m_symbol.m_texture < 0 || renderEngine.IsTextureDisposed(hsb.m_buttonOptions.m_symbol.m_texture))
                        hsb.m_buttonOptions.m_symbol.m_texture = renderEngine.CreateTexture(hsb.m_buttonOptions.m_symbol.m_bitmapData, hsb.m_buttonOptions.m_symbol.m_iBitmapAlphaLevel);
                }

                renderEngine.MakeShapeListDrawData(ref hsb.m_ddButton1Icon,
                    (new PointFloat[] { new PointFloat(x + iButtonW / 2.0f + o, yButton + iButtonH / 2.0f + q) }).ToRenderingType(),
                    hsb.m_buttonOptions.m_symbol.ToPointShapeData(),
                    false,
                    false,
                    null,
                    PointColoringTarget.Off);

                hsb.m_buttonOptions.m_symbol.m_dAngle = bt;
                o = 0;
                q = 0;

                if (hsb.m_changedByUser == ScrollBarBase.ChangedByUser.buttonDownClicked)
                {
                    o= 1;
                    q= 1;
                }

                renderEngine.MakeShapeListDrawData(ref hsb.m_ddButton2Icon,
                    (new PointFloat[] { new PointFloat(x + width - iButtonW / 2.0f + o, yButton + iButtonH / 2.0f + q) }).ToRenderingType(),
                    hsb.m_buttonOptions.m_symbol.ToPointShapeData(),
                    false,
                    false,
                    null,
                    PointColoringTarget.Off);
            }

            // thumb
            if (hsb.m_ddScrollThumb == null)
            {
                ColorRD color1= hsb.m_scrollThumbOptions.m_buttonShape.m_color1;
                ColorRD color2= hsb.m_scrollThumbOptions.m_buttonShape.m_color2;
                bool h= hsb.m_changedByUser == ScrollBarBase.ChangedByUser.scrollBoxDragged || (hsb.m_interactionState == InteractionState.Selecting && hsb.m_buttonState == ScrollBarBase.ScrollBarButtonState.scrollBox);

                if (h)
                {
                    hsb.m_scrollThumbOptions.m_buttonShape.m_color1= color2;
                    hsb.m_scrollThumbOptions.m_buttonShape.m_color2= color1;
                }

                renderEngine.MakeShapeListDrawData(ref hsb.m_ddScrollThumb,
                    (new PointFloat[] { new PointFloat(offsetX + length / 2, offsetY + bY1 / 2) }).ToRenderingType(),
                    hsb.m_scrollThumbOptions.m_buttonShape.ToPointShapeData(),
                    false,
                    false,
                    null,
                    PointColoringTarget.Off);

                if (h)
                {
                    hsb.m_scrollThumbOptions.m_buttonShape.m_color1= color1;
                    hsb.m_scrollThumbOptions.m_buttonShape.m_color2= color2;
                }
            }

            // background
            var   rotationOrigin= new PointFloat(.5f, .5f);
            var   rect = new RectangleRD(x, y, width, height);

            m_chart.DrawRectFillRotatedBordered(rect, rotationOrigin.ToRenderingType(), hsb.m_backgroundFill, false,
                RectangleRD.Empty, 0, hsb.m_border.m_style, (float)hsb.m_border.m_dWidth, hsb.m_border.m_color1, hsb.m_border.m_color2, false);

            bool ovalButtons = false;

            if (hsb.m_buttonOptions.m_style == ScrollButtonStyle.Oval)
            {
                ovalButtons= true;
            }

            // disable marker sorting
            if (ovalButtons)
                renderEngine.EnableAntiAlias(true);
            renderEngine.DrawWithDrawData(hsb.m_ddButton1);
            renderEngine.DrawWithDrawData(hsb.m_ddButton2);
            if (!ovalButtons)
                renderEngine.EnableAntiAlias(true);
            renderEngine.DrawWithDrawData(hsb.m_ddButton1Icon);
            renderEngine.DrawWithDrawData(hsb.m_ddButton2Icon);
            renderEngine.EnableAntiAlias(false);

            if (drawThumb)
            {
                if (hsb.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval)
                {
                    renderEngine.EnableAntiAlias(true);
                }

                renderEngine.DrawWithDrawData(hsb.m_ddScrollThumb);

                if (hsb.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval)
                {
                    renderEngine.EnableAntiAlias(false);
                }
            }

            // The drawn width is kept for the horizontal scroll bar hit test.
            m_horizontalScrollBar.m_size.Width= width;
        }
        #endregion

        #region DrawVerticalScrollBar
        internal void DrawVerticalScrollBar(global::ElvaRo.RenderingEngine.IRenderingEngine renderEngine)
        {
            if (m_verticalScrollBar == null)
                return;

            m_verticalScrollBar.FreeDrawData();

            if (m_scrollBarVisibility == LegendBoxScrollBarVisibility.None || m_scrollBarVisibility == LegendBoxScrollBarVisibility.Horizontal)
                return;

            int x, y,
                width, height;

            x= (int) (m_borderRect.X + m_borderRect.Width - m_iBorderWidth - m_verticalScrollBar.m_size.m_dWidth - (int) m_verticalScrollBar.m_border.m_dWidth);
            y= (int)(m_borderRect.Y + m_iBorderWidth + (int)m_verticalScrollBar.m_border.m_dWidth);
            width= (int)m_verticalScrollBar.m_size.m_dWidth;
            // Same layout as the horizontal bar: when both are shown, the vertical bar leaves room for the
            // horizontal bar's height at the bottom.
            if (m_scrollBarVisibility == LegendBoxScrollBarVisibility.Vertical)
                height= (int) (m_borderRect.Height - m_iBorderWidth * 2 - (int)m_verticalScrollBar.m_border.m_dWidth * 2);
            else
                height= (int) (m_borderRect.Height - m_iBorderWidth * 2 - m_verticalScrollBar.m_size.Width - (int) m_verticalScrollBar.m_border.m_dWidth * 4);

            bool drawThumb= true;

            int iButtonW, iButtonH,
                yThumb= 0,
                thumbLength= 0,
                offsetX= 0, offsetY,
                bY1,
                thY;

            iButtonW= (int)m_verticalScrollBar.m_buttonOptions.m_dWidth;
            iButtonH= (int)m_verticalScrollBar.m_buttonOptions.m_dHeight;
            // The end button sits at the bottom of the track.
            offsetY= y + height - iButtonH;

            if (m_verticalScrollBar.m_buttonOptions.m_bAutoSize)
            {
                iButtonW= width;
                iButtonH= iButtonW;
                offsetY= y + height - iButtonH;
            }

            m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_dWidth= iButtonW - 2 * m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;
            m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_dHeight= iButtonH - 2 * m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;
            //-----------
            if (m_verticalScrollBar.m_dLargeChange > m_verticalScrollBar.m_dMaximum- m_verticalScrollBar.m_dMinimum)
            {
                drawThumb= false;  // don't show thumb
            }
            else
            {
                // The track is the height minus both buttons; the thumb length rule and the 10-pixel minimum
                // match the horizontal bar.
                thY= height - (iButtonH * 2);

                bY1= (int) (m_verticalScrollBar.m_dLargeChange * thY / (m_verticalScrollBar.m_dMaximum - m_verticalScrollBar.m_dMinimum) + 0.5);

                if (bY1 < 1) bY1= 1;

                if (bY1 < 10)
                    thumbLength= 10;
                else
                    thumbLength= bY1;

                int y2= (int) ( (m_verticalScrollBar.m_dValue - m_verticalScrollBar.m_dMinimum) * thY / (m_verticalScrollBar.m_dMaximum- m_verticalScrollBar.m_dMinimum));

                if (y2 > thY - thumbLength)
                    y2= thY - thumbLength;

                yThumb= y + y2 + iButtonH;

                int bX1;

                if (m_verticalScrollBar.m_scrollThumbOptions.m_bAutoSize)
                    bX1= width;
                else
                    bX1= (int)m_verticalScrollBar.m_scrollThumbOptions.m_dHeight;

                int tickThick= (int)m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_dBorderWidth;
                m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_dWidth= (float)(bX1 - 2 * tickThick);
                m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_dHeight= (float)(thumbLength - 2 * tickThick);
                offsetX= x;
            }

            m_verticalScrollBar.m_rectBar= new RectangleRD(x, y, width, height);

            // borders
            if (m_verticalScrollBar.m_bFocused && m_verticalScrollBar.m_ddFocusRect == null)
            {
                float outerOffset= (float)(m_verticalScrollBar.m_lineStyle.m_dWidth / 2);
                float borderOffset = 0;

                if (m_verticalScrollBar.m_border.m_style == BorderType.Outer)
                {
                    outerOffset += (float)m_verticalScrollBar.m_border.m_dWidth;
                    borderOffset  = (float)m_verticalScrollBar.m_border.m_dWidth;
                }

                global::ElvaRo.RenderingEngine.DrawData.Dispose(m_verticalScrollBar.m_ddFocusRect);

                m_verticalScrollBar.m_ddFocusRect = renderEngine.MakeBorderRectDrawData(
                    new RectangleRD(x - outerOffset, y - outerOffset, (float)(width + 2 * borderOffset + m_verticalScrollBar.m_lineStyle.m_dWidth), (float)(height + 2 * borderOffset + m_verticalScrollBar.m_lineStyle.m_dWidth)),
                    true,
                    (float)m_verticalScrollBar.m_lineStyle.m_dWidth,
                    ((LinePattern)m_verticalScrollBar.m_lineStyle.m_enumPattern).ToRenderingType(),
                    m_verticalScrollBar.m_lineStyle.m_iPatternScale,
                    ((LineAntialias)m_verticalScrollBar.m_lineStyle.m_enumAntiAliasing).ToRenderingType(),
                    m_verticalScrollBar.m_lineStyle.m_color.ToArgb(),
                    m_verticalScrollBar.m_lineStyle.m_enumJointMitering);
            }

            // start, end value buttons
            if (m_verticalScrollBar.m_ddButton1 == null || m_verticalScrollBar.m_ddButton2 == null)
            {
                // draw scroll button 1,2
                ColorRD color1= m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color1;
                ColorRD color2= m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color2;

                if (m_verticalScrollBar.m_changedByUser == ScrollBarBase.ChangedByUser.buttonUpClicked && m_verticalScrollBar.m_buttonState == ScrollBarBase.ScrollBarButtonState.upButton)
                {
                    m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color1 = color2;
                    m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color2 = color1;
                }

                renderEngine.MakeShapeListDrawData(ref m_verticalScrollBar.m_ddButton1,
                    (new PointFloat[] { new PointFloat( x + width / 2.0f, y + iButtonH / 2.0f) }).ToRenderingType(),
                    m_verticalScrollBar.m_buttonOptions.m_buttonShape.ToPointShapeData(),
                    false,
                    false,
                    null,
                    PointColoringTarget.Off);

                m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color1 = color1;
                m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color2 = color2;

                if (m_verticalScrollBar.m_changedByUser == ScrollBarBase.ChangedByUser.buttonDownClicked && m_verticalScrollBar.m_buttonState == ScrollBarBase.ScrollBarButtonState.downButton)
                {
                    m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color1 = color2;
                    m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color2 = color1;
                }

                renderEngine.MakeShapeListDrawData(ref m_verticalScrollBar.m_ddButton2,
                    (new PointFloat[] { new PointFloat(x + width / 2.0f, offsetY + iButtonH / 2.0f) }).ToRenderingType(),
                    m_verticalScrollBar.m_buttonOptions.m_buttonShape.ToPointShapeData(),
                    false,
                    false,
                    null,
                    PointColoringTarget.Off);

                m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color1 = color1;
                m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color2 = color2;
            }

            if (m_verticalScrollBar.m_ddButton1Icon == null || m_verticalScrollBar.m_ddButton2Icon == null)
            {
                // draw marker 1,2
                float angle= (float)m_verticalScrollBar.m_buttonOptions.m_symbol.m_dAngle;
                m_verticalScrollBar.m_buttonOptions.m_symbol.m_dAngle+= 180;
                int	dx= 0, dy= 0;

                if (m_verticalScrollBar.m_changedByUser == ScrollBarBase.ChangedByUser.buttonUpClicked)
                {
                    dx= 1;
                    dy= 1;
                }

                if (m_verticalScrollBar.m_buttonOptions.m_symbol.m_enumShape == Shape.Bitmap)
                {
                    if (m_verticalScrollBar.m_buttonOptions.m_symbol.m_texture < 0 || renderEngine.IsTextureDisposed(m_verticalScrollBar.m_buttonOptions.m_symbol.m_texture))
                        m_verticalScrollBar.m_buttonOptions.m_symbol.m_texture = renderEngine.CreateTexture(m_verticalScrollBar.m_buttonOptions.m_symbol.m_bitmapData, m_verticalScrollBar.m_buttonOptions.m_symbol.m_iBitmapAlphaLevel);
                }

                renderEngine.MakeShapeListDrawData(ref m_verticalScrollBar.m_ddButton1Icon,
                    (new PointFloat[1] { new PointFloat(x + width / 2.0f + dx, y + iButtonH / 2.0f + dy) }).ToRenderingType(),
                    m_verticalScrollBar.m_buttonOptions.m_symbol.ToPointShapeData(),
                    false,
                    false,
                    null,
                    PointColoringTarget.Off);

                m_verticalScrollBar.m_buttonOptions.m_symbol.m_dAngle = angle;
                dx = 0;
                dy = 0;

                if (m_verticalScrollBar.m_changedByUser == ScrollBarBase.ChangedByUser.buttonDownClicked)
                {
                    dx= 1;
                    dy= 1;
                }

                renderEngine.MakeShapeListDrawData(ref m_verticalScrollBar.m_ddButton2Icon,
                    (new PointFloat[] { new PointFloat(x + width / 2.0f + dx, offsetY + iButtonH / 2.0f + dy) }).ToRenderingType(),
                    m_verticalScrollBar.m_buttonOptions.m_symbol.ToPointShapeData(),
                    false,
                    false,
                    null,
                    PointColoringTarget.Off);
            }

            // thumb
            if (m_verticalScrollBar.m_ddScrollThumb == null)
            {
                ColorRD color1= m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1;
                ColorRD color2= m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color2;
                bool h= m_verticalScrollBar.m_changedByUser == ScrollBarBase.ChangedByUser.scrollBoxDragged || (m_verticalScrollBar.m_interactionState == InteractionState.Selecting && m_verticalScrollBar.m_buttonState == ScrollBarBase.ScrollBarButtonState.scrollBox);

                if (h)
                {
                    m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1= color2;
                    m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color2= color1;
                }

                renderEngine.MakeShapeListDrawData(ref m_verticalScrollBar.m_ddScrollThumb,
                    (new PointFloat[] { new PointFloat(offsetX + width / 2.0f, yThumb + thumbLength / 2) }).ToRenderingType(),
                    m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.ToPointShapeData(),
                    false,
                    false,
                    null,
                    PointColoringTarget.Off);

                if (h)
                {
                    m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1= color1;
                    m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color2= color2;
                }
            }

            if (m_verticalScrollBar.m_bFocused)
                renderEngine.DrawWithDrawData(m_verticalScrollBar.m_ddFocusRect);

            // background
            var rotationOrigin= new PointFloat(.5f, .5f);
            var rect = new RectangleRD(x, y, width, height);

            m_chart.DrawRectFillRotatedBordered(rect, rotationOrigin.ToRenderingType(), m_verticalScrollBar.m_backgroundFill, false,
                RectangleRD.Empty, 0, m_verticalScrollBar.m_border.m_style,
                (float)m_verticalScrollBar.m_border.m_dWidth, m_verticalScrollBar.m_border.m_color1,
                m_verticalScrollBar.m_border.m_color2, false);

            bool ovalButtons = false;

            if (m_verticalScrollBar.m_buttonOptions.m_style == ScrollButtonStyle.Oval)
            {
                ovalButtons= true;
            }

            // disable marker sorting
            if (ovalButtons)
                renderEngine.EnableAntiAlias(true);
            renderEngine.DrawWithDrawData(m_verticalScrollBar.m_ddButton1);
            renderEngine.DrawWithDrawData(m_verticalScrollBar.m_ddButton2);
            if (!ovalButtons)
                renderEngine.EnableAntiAlias(true);
            renderEngine.DrawWithDrawData(m_verticalScrollBar.m_ddButton1Icon);
            renderEngine.DrawWithDrawData(m_verticalScrollBar.m_ddButton2Icon);
            renderEngine.EnableAntiAlias(false);

            if (drawThumb)
            {
                if (m_verticalScrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval)
                {
                    renderEngine.EnableAntiAlias(true);
                }

                renderEngine.DrawWithDrawData(m_verticalScrollBar.m_ddScrollThumb);

                if (m_verticalScrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval)
                {
                    renderEngine.EnableAntiAlias(false);
                }
            }

            // The drawn height is stored back, as the horizontal bar stores its width.
            m_verticalScrollBar.m_size.Height= height;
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
