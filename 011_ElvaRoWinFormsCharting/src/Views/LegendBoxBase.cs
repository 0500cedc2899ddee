/*
 * Holds the state and behaviour shared by the legend box views: colours, fonts, fill, shadow,
 * offset, size and layout settings, plus edge resizing, the series title and check box events, and
 * drawing of the box's own scroll bars. Each colour is stored twice, as a serialized
 * System.Drawing colour that the properties expose and as a non-serialized rendering colour; Init
 * fills the UI copies from the rendering ones and OnDeserialized does the reverse. Scroll bars are
 * built by xychf when the box gets a fixed size, dropped again when AutoSize is turned on, and
 * laid out and drawn by clpmv and clpmw on each call. Pointer handling goes through
 * ProcessUserInteraction, which stores the resize edge under the pointer in nvjif while hovering
 * and changes width, height and the nvjia/nvjhz position while resizing; SetProperCursor then maps
 * that edge to a cursor. Property setters end in ExecPropertyChanged, which re-applies scroll bar
 * colours and copies the offset once the box has been dragged.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Collections.Generic;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.SeriesPolar;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using PointColoringTarget = ElvaRo.WPF.BindableCharting.PointColoringTarget;

namespace ElvaRo.WinForms.Charting.Views
{
    /// <summary>
    /// LegendBox shows the series names and line/point styles in a box.
    /// </summary>
    [Serializable, TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [Description("LegendBox shows the series names and line/point styles in a box.")]
    public class LegendBoxBase : DraggableObject
    {
        /// <summary>The layout the legend box layout calculator last computed (position, size, rows, columns).</summary>
        [NonSerialized] internal global::LegendBoxLayout natnk;
        /// <summary>The category colour (m_colorCategory, the same on LegendBoxXY, LegendBox3D and LegendBoxRound
        /// with this default). Declared once here: the legend drawing (LanneRen.LegendPalette) reads it through LegendBoxBase.</summary>
        [NonSerialized] internal ElvaRo.RenderingDefinitions.ColorRD natnl = ChartExtensions.ColorToRD(DefaultColors.LegendBoxCategory);
        // Hooks that the subclasses override; the base does nothing.
        internal virtual bool IsPositionUpperSideOfView() { return false; }
        internal virtual void xycij(bool bMove, UserInteractiveObject mcc) { }
        internal virtual void InvokeSeriesTitleEvent(bool passMouseOverOn, UserInteractiveObject passUserInteractiveObject) { }
        internal virtual void PerformMemoryRelease(ChartNode chartNode) { }
        internal virtual LegendBoxSurfaces GetLegendBoxIntensityScales() { return default; }
        internal virtual bool LegendBoxCategorizationIsShown() { return false; }
        internal virtual bool IsPositionBottomSideOfView() { return false; }
        // The pointer-over state (ViewBase's legend press/click/release handlers: false before the visibility test, true once the
        // pointer is inside the box), and on entering, the per-event item marks cleared as ViewRoundBase/ViewXY.3 do at that step
        // (m_seriesVisibleStateChanged/m_seriesTitleMouseStateChanged).
        internal void MouseMvedOverMe(bool bOver)
        {
            m_bMouseOverItem = bOver;
            // Entering the box clears nvjhw and nvjhx, the items that xychp and xychq put into
            // their event arguments, so until they are set again those events report a null item.
            if (bOver) { nvjhw = null; nvjhx = null; }
        }

        #region --- Internal Variables ---
        /// <summary>
        /// Anchor position written by wugeu; the BottomRight default applies until then, and Offset
        /// shifts the box away from the location this produces.
        /// </summary>
        internal LegendBoxPosition m_position = LegendBoxPosition.BottomRight;
        /// <summary>
        /// Owned offset: SetOffset and Dispose dispose it, ExecPropertyChanged copies its X and Y
        /// into nvjia and nvjhz once the user has dragged the box, and a null assignment is
        /// replaced by a new (0, 0) point.
        /// </summary>
        internal PointIntXY m_offset;
        /// <summary>
        /// Span layouts (HorizontalRowSpan, VerticalColumnSpan) are kept only while AutoSize is on;
        /// the Layout and AutoSize setters fold them to Horizontal or Vertical for a fixed-size
        /// box.
        /// </summary>
        internal LegendBoxLayout m_layout;
        internal bool m_bShowCheckboxes = true;
        internal bool m_bUseSeriesTitlesColors = false;
        internal Fill m_fill;
        internal Shadow m_shadow;
        /// <summary>
        /// Border thickness in pixels, kept at 0 or more by BorderWidth. It also sizes the resize
        /// grip, so 0 turns edge resizing off in ProcessUserInteraction, and it insets both scroll
        /// bars in clpmv, clpmw and xycht.
        /// </summary>
        internal int m_iBorderWidth = 1;
        // Read by LegendBoxLayoutCalculator, LanneRen.Series3DAndLegend/LegendPieAndPolar: the box grows by its border width on each side.
        [NonSerialized] internal ElvaRo.WinForms.Charting.BorderType m_borderType = ElvaRo.WinForms.Charting.BorderType.Outer;
        internal bool m_bMoveFromSeriesTitle = true;
        internal bool m_bShowIcons = true;
        internal bool m_bHighlightSeriesWhenMouseOverTitle = true;
        /// <summary>
        /// Both bars are null while the box auto-sizes; xychf creates them when a fixed size is
        /// chosen and DisposeScrollBars drops them again.
        /// </summary>
        internal HorizontalScrollBar m_horizontalScrollBar;
        internal VerticalScrollBar m_verticalScrollBar;
        /// <summary>
        /// Read by clpmv and clpmw: None (or its alias Off) skips both bars, Horizontal skips the
        /// vertical bar and Vertical the horizontal one, and each bar gives up the shared corner
        /// only when both are shown.
        /// </summary>
        internal LegendBoxScrollBarVisibility m_scrollBarVisibility = LegendBoxScrollBarVisibility.Both;
        internal bool m_bAllowMouseResize = true;
        internal bool m_bAutoSize = true;
        /// <summary>
        /// Rendering-side twin of m_colorHighlightSeriesTitleUI. Each ColorRD field from here
        /// through nvjhr is excluded from serialization, so OnDeserialized rebuilds it from its UI
        /// colour, while Init copies it the other way at construction.
        /// </summary>
        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.ColorRD nvjhm = ElvaRo.RenderingDefinitions.ColorRD.Yellow;
        /// <summary>
        /// Fixed size used once AutoSize is off; the Height and Width setters switch AutoSize off,
        /// and edge resizing in ProcessUserInteraction changes both by the pointer delta.
        /// </summary>
        internal int m_iHeight = 0;
        internal int m_iWidth = 0;
        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.ColorRD natku = ChartExtensions.ColorToRD(Charting.DefaultColors.LegendBoxBorder);
        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.ColorRD nvjhn = ChartExtensions.ColorToRD(Charting.DefaultColors.LegendBoxCheckBox);
        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.ColorRD nvjho = ChartExtensions.ColorToRD(Charting.DefaultColors.LegendBoxCheckMark);
        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.ColorRD nvjhp = ChartExtensions.ColorToRD(Charting.DefaultColors.LegendBoxText);
        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.ColorRD nvjhq = ChartExtensions.ColorToRD(Charting.DefaultColors.LegendBoxText);
        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.ColorRD nvjhr = ChartExtensions.ColorToRD(Charting.DefaultColors.LegendBoxText);
        /// <summary>
        /// Serialized System.Drawing copies of the rendering colours above, returned by the public
        /// colour properties; each setter passes the UI field and its rendering twin together to
        /// ChartTools.AssignColorUI.
        /// </summary>
        internal System.Drawing.Color m_colorHighlightSeriesTitleUI;
        internal System.Drawing.Color m_colorBorderUI;
        internal System.Drawing.Color m_colorCheckBoxUI;
        internal System.Drawing.Color m_colorCheckMarkUI;
        internal System.Drawing.Color m_colorSeriesTitleUI;
        internal System.Drawing.Color m_colorSeriesValueUI;
        internal System.Drawing.Color m_colorUnitsUI;
        /// <summary>
        /// Serialized check box size set through CheckBoxSize; nvjij is the working copy, reseeded
        /// from it by the constructor and by OnDeserialized.
        /// </summary>
        internal int m_iLegendBoxCheckBoxSizeBase = 15;
        /// <summary>
        /// Transient values whose field initializers do not run on deserialization, so
        /// OnDeserialized resets them to these same 3, 20 and 20.
        /// </summary>
        [NonSerialized]
        internal int nvjht = 3;
        [NonSerialized]
        internal int nvjhu = 20;
        [NonSerialized]
        internal int nvjhv = 20;
        /// <summary>
        /// Box rectangle in pixels that IsPositionOver, the resize edge search, drag handling,
        /// xycht and both scroll bar layouts measure against; OnDeserialized clears it to an empty
        /// rectangle.
        /// </summary>
        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.RectangleRD nvjhs;
        /// <summary>
        /// Item behind a check box action; xychp reads its visible or explode flag and passes it as
        /// the event's Series.
        /// </summary>
        [NonSerialized]
        internal object nvjhw;
        /// <summary>
        /// Item behind a title action, passed by xychq as the event's Series.
        /// </summary>
        [NonSerialized]
        internal object nvjhx;
        /// <summary>
        /// Rendered rectangle stored by clpms and handed out unchanged by GetRenderedRect.
        /// </summary>
        [NonSerialized]
        internal RectangleXY nvjhy;
        /// <summary>
        /// nvjhz and nvjia are the box Y and X positions: a drag copies them from nvjhs, resizing
        /// from the top or left edge moves them by the pointer delta, and ExecPropertyChanged
        /// overwrites them from the offset once the user has dragged the box.
        /// </summary>
        [NonSerialized]
        internal int nvjhz;
        [NonSerialized]
        internal int nvjia;
        [NonSerialized]
        internal int natnb;
        [NonSerialized]
        internal int natnc;
        /// <summary>
        /// Set once Width (nvjid) or Height (nvjie) is assigned through its property; nothing in
        /// this class clears them.
        /// </summary>
        [NonSerialized]
        internal bool nvjid = false;
        [NonSerialized]
        internal bool nvjie = false;
        /// <summary>
        /// Resize edge under the pointer, chosen by ProcessUserInteraction. None means no grip,
        /// which makes SetProperCursor defer to the base cursor and passes false as the onEdge
        /// argument to the base handler.
        /// </summary>
        [NonSerialized]
        internal pegdv nvjif = pegdv.None;
        // The entry part (title, icon, check box) and the item under the pointer: written by LegendBoxObject (m_interactionMark,
        // m_objLegendBoxSeries) and read by ViewBase's legend handling under these names.
        [NonSerialized] internal LegendBoxInteractionItem m_currentlyHighlightedIcon;
        [NonSerialized] internal object m_currentlyHighlightedItem;
        /// <summary>
        /// Pointer position at the previous resize step; ProcessUserInteraction records it whenever
        /// an edge is found while hovering and after each resize step, so every step applies only
        /// the movement since the last one.
        /// </summary>
        [NonSerialized]
        private int m_iResizeLastX;
        [NonSerialized]
        private int m_iResizeLastY;
        /// <summary>
        /// Working check box size; CheckBoxSize writes it together with the base size so the two
        /// stay equal.
        /// </summary>
        [NonSerialized]
        internal int nvjij = 15;
        // natmf, natmp, natms, natmt, natmm: the legend's DPI-scaled row gap, check-box border, icon width and height, and its category font,
        // set by the chart's legend measuring (LanneRen.Series3DAndLegend) and read by its drawing and layout (LanneRen.LegendPalette, LightningChart.LegendBoxLayout,
        // LegendBoxLayoutCalculator, Droplets).
        [NonSerialized] internal int natmf;
        internal double m_dVerticalTitlesGapUI = 0; // the row gap LanneRen.Series3DAndLegend scales into natmf; 0 stacks rows with no gap
        [NonSerialized] internal int natmp;
        [NonSerialized] internal int natms;
        [NonSerialized] internal int natmt;
        [NonSerialized] internal ElvaRo.RenderingDefinitions.SharedFont natmm;
        [NonSerialized]
        internal bool nvjii = false;
        /// <summary>
        /// Shared font built from m_fontSeriesTitleRef. The three SharedFont fields are not
        /// serialized, so OnDeserialized rebuilds each from its saved System.Drawing font, and
        /// xychk rebuilds one whenever its font is replaced.
        /// </summary>
        [NonSerialized]
        internal SharedFont nvjip;
        internal System.Drawing.Font m_fontSeriesTitleRef;
        [NonSerialized]
        internal SharedFont nvjiq;
        internal System.Drawing.Font m_fontValueTextRef;
        [NonSerialized]
        internal SharedFont nvjir;
        internal System.Drawing.Font m_fontUnitsTextRef;
        #endregion --- Internal Variables ---

        #region --- Public Events ---
        [Description("The delegate to use for handlers that receive the CheckBoxStateChanged event.")]
        public delegate void CheckBoxStateChangedHandler(object sender, CheckBoxStateChangedEventArgs e); 
        /// <summary>
        /// Handler list behind CheckBoxStateChanged, excluded from serialization, so subscribers
        /// are not saved with the chart and are gone after deserialization.
        /// </summary>
        [NonSerialized]
        private CheckBoxStateChangedHandler m_checkBoxStateChanged;
        [Description("Occurs when the state of a series title check box has changed.")]
        public virtual event CheckBoxStateChangedHandler CheckBoxStateChanged
        {
            // Lock-free subscribe: read the current list, build the combined list, and publish it
            // with CompareExchange only if no other thread replaced the field meanwhile; a lost
            // race loops and retries with the newer list, so concurrent subscriptions are not
            // dropped.
            add
            {
                CheckBoxStateChangedHandler h;
                do
                {
                    h = m_checkBoxStateChanged;
                    CheckBoxStateChangedHandler h2 = (CheckBoxStateChangedHandler)Delegate.Combine(h, value);
                    if (System.Threading.Interlocked.CompareExchange(ref m_checkBoxStateChanged, h2, h) == h)
                    {
                        break;
                    }
                }
                while (true);
            }
            // Same retry loop with Delegate.Remove; removing a handler that was never added leaves
            // the list as it was, and the exchange still succeeds on the first pass.
            remove
            {
                CheckBoxStateChangedHandler h;
                do
                {
                    h = m_checkBoxStateChanged;
                    CheckBoxStateChangedHandler h2 = (CheckBoxStateChangedHandler)Delegate.Remove(h, value);
                    if (System.Threading.Interlocked.CompareExchange(ref m_checkBoxStateChanged, h2, h) == h)
                    {
                        break;
                    }
                }
                while (true);
            }
        }
        /// <summary>
        /// Handler lists for the four series title events that xychq raises, one per button event
        /// type; none of them is serialized.
        /// </summary>
        [NonSerialized]
        private SeriesTitleUserActionEventHandler m_seriesTitleMouseDown;
        [NonSerialized]
        private SeriesTitleUserActionEventHandler m_seriesTitleMouseUp;
        [NonSerialized]
        private SeriesTitleUserActionEventHandler m_seriesTitleMouseClick;
        [NonSerialized]
        private SeriesTitleUserActionEventHandler m_seriesTitleMouseDoubleClick;
        [Description("The delegate to use for handlers that receive the SeriesTitleMouseAction event.")]
        public delegate void SeriesTitleUserActionEventHandler(object sender, SeriesTitleUserActionEventArgs e); 
        [Description("Occurs when a user interactive device is pressed down on a series title.")]
        public virtual event SeriesTitleUserActionEventHandler SeriesTitleMouseDown
        {
            // Same compare-and-swap subscribe loop as CheckBoxStateChanged; the Up, Click and
            // DoubleClick events repeat it for their own fields.
            add
            {
                SeriesTitleUserActionEventHandler h;
                do
                {
                    h = m_seriesTitleMouseDown;
                    SeriesTitleUserActionEventHandler h2 = (SeriesTitleUserActionEventHandler)Delegate.Combine(h, value);
                    if (System.Threading.Interlocked.CompareExchange(ref m_seriesTitleMouseDown, h2, h) == h)
                    {
                        break;
                    }
                }
                while (true);
            }
            remove
            {
                SeriesTitleUserActionEventHandler h;
                do
                {
                    h = m_seriesTitleMouseDown;
                    SeriesTitleUserActionEventHandler h2 = (SeriesTitleUserActionEventHandler)Delegate.Remove(h, value);
                    if (System.Threading.Interlocked.CompareExchange(ref m_seriesTitleMouseDown, h2, h) == h)
                    {
                        break;
                    }
                }
                while (true);
            }
        }
        [Description("Occurs when a user interactive device button is released over a series title.")]
        public virtual event SeriesTitleUserActionEventHandler SeriesTitleMouseUp
        {
            add
            {
                SeriesTitleUserActionEventHandler h;
                do
                {
                    h = m_seriesTitleMouseUp;
                    SeriesTitleUserActionEventHandler h2 = (SeriesTitleUserActionEventHandler)Delegate.Combine(h, value);
                    if (System.Threading.Interlocked.CompareExchange(ref m_seriesTitleMouseUp, h2, h) == h)
                    {
                        break;
                    }
                }
                while (true);
            }
            remove
            {
                SeriesTitleUserActionEventHandler h;
                do
                {
                    h = m_seriesTitleMouseUp;
                    SeriesTitleUserActionEventHandler h2 = (SeriesTitleUserActionEventHandler)Delegate.Remove(h, value);
                    if (System.Threading.Interlocked.CompareExchange(ref m_seriesTitleMouseUp, h2, h) == h)
                    {
                        break;
                    }
                }
                while (true);
            }
        }
        [Description("Occurs when a user interactive device button is clicked on a series title.")]
        public virtual event SeriesTitleUserActionEventHandler SeriesTitleMouseClick
        {
            add
            {
                SeriesTitleUserActionEventHandler h;
                do
                {
                    h = m_seriesTitleMouseClick;
                    SeriesTitleUserActionEventHandler h2 = (SeriesTitleUserActionEventHandler)Delegate.Combine(h, value);
                    if (System.Threading.Interlocked.CompareExchange(ref m_seriesTitleMouseClick, h2, h) == h)
                    {
                        break;
                    }
                }
                while (true);
            }
            remove
            {
                SeriesTitleUserActionEventHandler h;
                do
                {
                    h = m_seriesTitleMouseClick;
                    SeriesTitleUserActionEventHandler h2 = (SeriesTitleUserActionEventHandler)Delegate.Remove(h, value);
                    if (System.Threading.Interlocked.CompareExchange(ref m_seriesTitleMouseClick, h2, h) == h)
                    {
                        break;
                    }
                }
                while (true);
            }
        }
        [Description("Occurs when a mouse button is double-clicked on a series title.")]
        public virtual event SeriesTitleUserActionEventHandler SeriesTitleMouseDoubleClick
        {
            add
            {
                SeriesTitleUserActionEventHandler h;
                do
                {
                    h = m_seriesTitleMouseDoubleClick;
                    SeriesTitleUserActionEventHandler h2 = (SeriesTitleUserActionEventHandler)Delegate.Combine(h, value);
                    if (System.Threading.Interlocked.CompareExchange(ref m_seriesTitleMouseDoubleClick, h2, h) == h)
                    {
                        break;
                    }
                }
                while (true);
            }
            remove
            {
                SeriesTitleUserActionEventHandler h;
                do
                {
                    h = m_seriesTitleMouseDoubleClick;
                    SeriesTitleUserActionEventHandler h2 = (SeriesTitleUserActionEventHandler)Delegate.Remove(h, value);
                    if (System.Threading.Interlocked.CompareExchange(ref m_seriesTitleMouseDoubleClick, h2, h) == h)
                    {
                        break;
                    }
                }
                while (true);
            }
        }
        #endregion --- Public Events ---

        #region --- Constructor ---

        /// <summary>
        /// Owner-less constructor, forwarding null so the box starts unattached until
        /// ChangeParentChartNode gives it a parent.
        /// </summary>
        internal LegendBoxBase() : this(null)
        {
        }

        public LegendBoxBase(IChartNode owner) : base(owner)
        {
            // Seeds the working check box size from the base size before Init, matching the rule
            // CheckBoxSize keeps afterwards.
            nvjij = m_iLegendBoxCheckBoxSizeBase;
            Init();
        }

        #endregion --- Constructor ---

        #region --- Init ---

        /// <summary>
        /// Builds the owned parts in a fixed order: fonts, then fill, shadow and offset, and only
        /// then the scroll bars for a fixed-size box, because xychf reads m_fill.m_colorGradient
        /// for the arrow symbols and needs the fill to exist. Last it copies each rendering colour
        /// into its UI twin. ChangeParentChartNode reruns it whenever the fill is null.
        /// </summary>
        private void Init()
        {
            CreateSeriesTitleFont();
            CreateUnitsFont();
            CreateValueLabelFont();
            CreateFill();
            CreateShadow();
            CreateOffset();

            // m_bAutoSize starts true, so a newly constructed box skips this; it matters when Init
            // runs again from ChangeParentChartNode on a box that has been switched to a fixed
            // size.
            if (!m_bAutoSize)
            {
                xychf();
            }

            m_colorHighlightSeriesTitleUI = ChartExtensions.ToColor(nvjhm);
            m_colorBorderUI = ChartExtensions.ToColor(natku);
            m_colorCheckBoxUI = ChartExtensions.ToColor(nvjhn);
            m_colorCheckMarkUI = ChartExtensions.ToColor(nvjho);
            m_colorSeriesTitleUI = ChartExtensions.ToColor(nvjhp);
            m_colorSeriesValueUI = ChartExtensions.ToColor(nvjhq);
            m_colorUnitsUI = ChartExtensions.ToColor(nvjhr);
        }

        /// <summary>
        /// Replaces both scroll bars with freshly styled ones: 8 pixels thick with a one-pixel
        /// outer border, flat solid buttons and thumb in the border colour natku, 6 by 6 arrow
        /// symbols in the fill's gradient colour, a fixed 6-pixel thumb and a transparent
        /// background. Each bar is reparented to this box. Within this class it is called from
        /// Init, the AutoSize setter and the Height and Width setters.
        /// </summary>
        internal void xychf()
        {
            // Disposing first means a repeated call does not leave the earlier bars behind
            // undisposed.
            DisposeScrollBars();

            m_horizontalScrollBar = new HorizontalScrollBar();
            m_horizontalScrollBar.m_size.Height = 8;
            m_horizontalScrollBar.m_border.m_style = BorderType.Outer;
            ChartTools.AssignColor(ref m_horizontalScrollBar.m_border.m_color1, natku,
            ref m_horizontalScrollBar.m_border.m_color1UI);
            ChartTools.AssignColor(ref m_horizontalScrollBar.m_border.m_color2, natku,
            ref m_horizontalScrollBar.m_border.m_color2UI);
            m_horizontalScrollBar.m_border.m_dWidth = 1;
            m_horizontalScrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth = 0;
            m_horizontalScrollBar.m_buttonOptions.m_buttonShape.m_enumGradientFill
            = GradientFillPoint.Solid;
            ChartTools.AssignColor(
                ref m_horizontalScrollBar.m_buttonOptions.m_buttonShape.m_color1, natku,
                ref m_horizontalScrollBar.m_buttonOptions.m_buttonShape.m_color1UI);
            m_horizontalScrollBar.m_buttonOptions.m_symbol.m_dWidth = 6;
            m_horizontalScrollBar.m_buttonOptions.m_symbol.m_dHeight = 6;
            m_horizontalScrollBar.m_buttonOptions.m_symbol.m_enumGradientFill
            = GradientFillPoint.Solid;
            ChartTools.AssignColor(
                ref m_horizontalScrollBar.m_buttonOptions.m_symbol.m_color1, m_fill.m_colorGradient,
                ref m_horizontalScrollBar.m_buttonOptions.m_symbol.m_color1UI);
            m_horizontalScrollBar.m_scrollThumbOptions.m_bAutoSize = false;
            m_horizontalScrollBar.m_scrollThumbOptions.m_buttonShape.m_dBorderWidth
            = 0;
            m_horizontalScrollBar.m_scrollThumbOptions.m_buttonShape.m_enumGradientFill
            = GradientFillPoint.Solid;
            ChartTools.AssignColor(
                ref m_horizontalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1,
                natku, ref
                m_horizontalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1UI);
            m_horizontalScrollBar.m_scrollThumbOptions.m_dHeight = 6;
            m_horizontalScrollBar.m_backgroundFill.m_enumGradientFillType =
            GradientFill.Solid;
            ChartTools.AssignColor(
                ref m_horizontalScrollBar.m_backgroundFill.m_color,
                ElvaRo.RenderingDefinitions.ColorRD.Transparent,
                ref m_horizontalScrollBar.m_backgroundFill.m_colorUI);
            // A large change one above the maximum exceeds Maximum - Minimum whenever Minimum is
            // not negative, which is the test clpmv uses to hide the thumb; with Minimum 0 and
            // Maximum 100, 101 > 100, so no thumb is drawn until these values change.
            m_horizontalScrollBar.m_dLargeChange = m_horizontalScrollBar.m_dMaximum +
            1;
            m_horizontalScrollBar.ChangeParentChartNode(this);

            // Vertical twin of the bar above, with Width as its thickness instead of Height.
            m_verticalScrollBar = new VerticalScrollBar();
            m_verticalScrollBar.m_size.Width = 8;
            m_verticalScrollBar.m_border.m_style = BorderType.Outer;
            ChartTools.AssignColor(ref m_verticalScrollBar.m_border.m_color1, natku, ref
            m_verticalScrollBar.m_border.m_color1UI);
            ChartTools.AssignColor(ref m_verticalScrollBar.m_border.m_color2, natku, ref
            m_verticalScrollBar.m_border.m_color2UI);
            m_verticalScrollBar.m_border.m_dWidth = 1;
            m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth = 0;
            m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_enumGradientFill =
            GradientFillPoint.Solid;
            ChartTools.AssignColor(
                ref m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color1, natku,
                ref m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color1UI);
            m_verticalScrollBar.m_buttonOptions.m_symbol.m_dWidth = 6;
            m_verticalScrollBar.m_buttonOptions.m_symbol.m_dHeight = 6;
            m_verticalScrollBar.m_buttonOptions.m_symbol.m_enumGradientFill =
            GradientFillPoint.Solid;
            ChartTools.AssignColor(
                ref m_verticalScrollBar.m_buttonOptions.m_symbol.m_color1, m_fill.m_colorGradient,
                ref m_verticalScrollBar.m_buttonOptions.m_symbol.m_color1UI);
            m_verticalScrollBar.m_scrollThumbOptions.m_bAutoSize = false;
            m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_dBorderWidth =
            0;
            m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_enumGradientFill =
            GradientFillPoint.Solid;
            ChartTools.AssignColor(
                ref m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1,
                natku, ref
                m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1UI);
            m_verticalScrollBar.m_scrollThumbOptions.m_dHeight = 6;
            m_verticalScrollBar.m_backgroundFill.m_enumGradientFillType =
            GradientFill.Solid;
            ChartTools.AssignColor(
                ref m_verticalScrollBar.m_backgroundFill.m_color,
                ElvaRo.RenderingDefinitions.ColorRD.Transparent,
                ref m_verticalScrollBar.m_backgroundFill.m_colorUI);
            m_verticalScrollBar.m_dLargeChange = m_verticalScrollBar.m_dMaximum + 1;
            m_verticalScrollBar.ChangeParentChartNode(this);
        }

        /// <summary>
        /// Disposes and nulls each bar that exists; nulling matters because clpmv, clpmw, xycht and
        /// the resize edge search test these fields for null to decide whether bars are present.
        /// </summary>
        private void DisposeScrollBars()
        {
            if (m_horizontalScrollBar != null)
            {
                m_horizontalScrollBar.Dispose();
                m_horizontalScrollBar = null;
            }
            if (m_verticalScrollBar != null)
            {
                m_verticalScrollBar.Dispose();
                m_verticalScrollBar = null;
            }
        }

        /// <summary>
        /// Re-applies natku to the borders, buttons and thumbs of any existing bars and the fill's
        /// gradient colour to their arrow symbols, so a changed border or fill colour reaches bars
        /// built earlier. ExecPropertyChanged calls it when the horizontal bar's colours no longer
        /// match.
        /// </summary>
        internal void xychh()
        {
            if (m_horizontalScrollBar != null)
            {
                ChartTools.AssignColor(ref m_horizontalScrollBar.m_border.m_color1, natku, ref
                m_horizontalScrollBar.m_border.m_color1UI);
                ChartTools.AssignColor(ref m_horizontalScrollBar.m_border.m_color2, natku, ref
                m_horizontalScrollBar.m_border.m_color2UI);
                ChartTools.AssignColor(
                    ref
                    m_horizontalScrollBar.m_buttonOptions.m_buttonShape.m_color1,
                    natku,
                    ref
                    m_horizontalScrollBar.m_buttonOptions.m_buttonShape.m_color1UI);
                ChartTools.AssignColor(
                    ref m_horizontalScrollBar.m_buttonOptions.m_symbol.m_color1,
                    m_fill.m_colorGradient,
                    ref
                    m_horizontalScrollBar.m_buttonOptions.m_symbol.m_color1UI);
                ChartTools.AssignColor(
                    ref
                    m_horizontalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1,
                    natku,
                    ref
                    m_horizontalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1UI);
            }
            if (m_verticalScrollBar != null)
            {
                ChartTools.AssignColor(ref m_verticalScrollBar.m_border.m_color1, natku, ref
                m_verticalScrollBar.m_border.m_color1UI);
                ChartTools.AssignColor(ref m_verticalScrollBar.m_border.m_color2, natku, ref
                m_verticalScrollBar.m_border.m_color2UI);
                ChartTools.AssignColor(ref m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color1,
                natku,
                ref m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color1UI);
                ChartTools.AssignColor(
                    ref m_verticalScrollBar.m_buttonOptions.m_symbol.m_color1,
                    m_fill.m_colorGradient,
                    ref
                    m_verticalScrollBar.m_buttonOptions.m_symbol.m_color1UI);
                ChartTools.AssignColor(
                    ref
                    m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1,
                    natku,
                    ref
                    m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1UI);
            }
        }

        /// <summary>
        /// Replaces the fill with a new one owned by this box, disposing the old one, and sets its
        /// default colour and gradient colour through AssignColorUI.
        /// </summary>
        private void CreateFill()
        {
            if (m_fill != null)
            {
                m_fill.Dispose();
            }
            m_fill = new Fill(this);
            ChartTools.AssignColorUI(ref m_fill.m_colorUI, Charting.DefaultColors.LegendBox,
            ref m_fill.m_color);
            ChartTools.AssignColorUI(ref m_fill.m_colorGradientUI,
            Charting.DefaultColors.LegendBoxGradient, ref m_fill.m_colorGradient);
        }

        /// <summary>
        /// New visible shadow, offset 2 pixels right and 2 down, in the default shadow colour; an
        /// existing shadow is disposed first.
        /// </summary>
        private void CreateShadow()
        {
            if (m_shadow != null)
            {
                m_shadow.Dispose();
            }
            m_shadow = new Shadow(this);
            ChartTools.AssignColorUI(ref m_shadow.m_colorUI, Charting.DefaultColors.LegendBoxShadow, ref m_shadow.color);
            m_shadow.m_offset.m_iX = 2;
            m_shadow.m_offset.m_iY = 2;
            m_shadow.m_bVisible = true;
        }

        /// <summary>
        /// Virtual, so a derived box may change how its offset is created; the base disposes any
        /// old offset and starts at (0, 0) from the anchored position.
        /// </summary>
        protected virtual void CreateOffset()
        {
            if (m_offset != null)
            {
                m_offset.Dispose();
            }
            m_offset = new PointIntXY(this, 0, 0);
        }

        /// <summary>
        /// Swaps in a new System.Drawing font for one of the three text slots and rebuilds its
        /// SharedFont from it. The old font is disposed only when it is a different object, so
        /// assigning the font the box already holds does not dispose it; any other previous font
        /// object is disposed, which makes the box the owner of fonts given to it.
        /// </summary>
        internal void xychk(System.Drawing.Font font, ref System.Drawing.Font fontRef, ref
        SharedFont fontDefinition)
        {
            if (fontRef != null && fontRef != font)
            {
                fontRef.Dispose();
            }
            fontRef = font;
            fontDefinition = ChartExtensions.ToFontInfo(fontRef);
        }

        /// <summary>
        /// Virtual query that answers false in the base; derived boxes can override it.
        /// </summary>
        internal virtual bool wkqjl()
        {
            return false;
        }

        #endregion --- Init ---

        #region --- Dispose ---

        /// <summary>
        /// Disposes the owned fill, offset, shadow and scroll bars only when disposing is true, but
        /// clears those references and the three SharedFont fields on both paths before the base
        /// runs, so later null checks, such as the one in ChangeParentChartNode, find nothing to
        /// reuse.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_fill != null)
                {
                    m_fill.Dispose();
                }
                if (m_offset != null)
                {
                    m_offset.Dispose();
                }
                if (m_shadow != null)
                {
                    m_shadow.Dispose();
                }
                if (m_horizontalScrollBar != null)
                {
                    m_horizontalScrollBar.Dispose();
                }
                if (m_verticalScrollBar != null)
                {
                    m_verticalScrollBar.Dispose();
                }
            }

            m_offset = null;
            m_shadow = null;
            m_fill = null;
            nvjip = null;
            nvjir = null;
            nvjiq = null;
            m_horizontalScrollBar = null;
            m_verticalScrollBar = null;
            base.Dispose(disposing);
        }

        #endregion --- Dispose ---

        /// <summary>
        /// Asks the parent view, when it is a ViewBase, to free its legend box icon data through
        /// FreeAllLegendBoxIconData; ProcessUserInteraction calls it after each resize step.
        /// </summary>
        internal void xychl()
        {
            if (m_Parent is ViewBase)
            {
                (m_Parent as ViewBase).FreeAllLegendBoxIconData();
            }
        }

        /// <summary>
        /// Releases only the fill's brushes in the base; virtual so a derived box can free more
        /// draw data.
        /// </summary>
        internal virtual void FreeDrawData()
        {
            if (m_fill != null)
            {
                m_fill.DisposeBrushes();
            }
        }

        #region --- Property set methods ---

        /// <summary>
        /// Assigning the current instance does nothing, so it is not disposed. Otherwise the old
        /// offset is disposed, the new one is adopted and reparented, and null is replaced by a
        /// fresh (0, 0) offset, so m_offset stays non-null after this call.
        /// </summary>
        private void SetOffset(PointIntXY offset)
        {
            if (m_offset == offset)
            {
                return;
            }
            if (m_offset != null)
            {
                m_offset.Dispose();
            }
            m_offset = offset;
            if (m_offset != null)
            {
                m_offset.ChangeParentChartNode(this);
            }
            else
            {
                CreateOffset();
            }
        }

        /// <summary>
        /// Same rules as SetOffset: an identical fill is ignored, the old fill is disposed, a new
        /// fill is reparented, and null falls back to CreateFill's default, keeping m_fill non-null
        /// for xychf, xychh and ExecPropertyChanged, which read its gradient colour.
        /// </summary>
        private void SetFill(Fill fill)
        {
            if (fill == m_fill)
            {
                return;
            }
            if (m_fill != null)
            {
                m_fill.Dispose();
            }
            m_fill = fill;
            if (m_fill != null)
            {
                m_fill.ChangeParentChartNode(this);
            }
            else
            {
                CreateFill();
            }
        }

        /// <summary>
        /// Adopts and reparents the given shadow; null is replaced by the default shadow from
        /// CreateShadow.
        /// </summary>
        private void SetShadow(Shadow shadow)
        {
            m_shadow = shadow;
            if (m_shadow != null)
            {
                m_shadow.ChangeParentChartNode(this);
            }
            else
            {
                CreateShadow();
            }
        }
        #endregion

        /// <summary>
        /// With no resize edge the base cursor applies. With an edge, a sizing cursor is shown only
        /// in the hover, resize, selecting, release and selected states; diagonal corners follow
        /// the screen axes, so top-left and bottom-right share the NW-SE cursor and top-right and
        /// bottom-left the NE-SW one. Any other state, such as a drag, gets the default cursor.
        /// </summary>
        public override void SetProperCursor()
        {
            if (nvjif == pegdv.None)
            {
                base.SetProperCursor();
                return;
            }
            if (m_eInteraction == InteractionState.IdleOver || m_eInteraction == InteractionState.Resize ||
            m_eInteraction == InteractionState.Selecting || m_eInteraction == InteractionState.Release ||
            m_eInteraction == InteractionState.Selected)
            {
                switch (nvjif)
                {
                    case pegdv.Bottom:
                        SetChartCursor(MouseCursors.SizeNS);
                        return;
                    case pegdv.BottomLeft:
                        SetChartCursor(MouseCursors.SizeNESW);
                        return;
                    case pegdv.BottomRight:
                        SetChartCursor(MouseCursors.SizeNWSE);
                        return;
                    case pegdv.Left:
                        SetChartCursor(MouseCursors.SizeWE);
                        return;
                    case pegdv.Right:
                        SetChartCursor(MouseCursors.SizeWE);
                        return;
                    case pegdv.Top:
                        SetChartCursor(MouseCursors.SizeNS);
                        return;
                    case pegdv.TopLeft:
                        SetChartCursor(MouseCursors.SizeNWSE);
                        return;
                    case pegdv.TopRight:
                        SetChartCursor(MouseCursors.SizeNESW);
                        return;
                    // None has already returned above, so this covers only values outside the enum
                    // and leaves the cursor as it was.
                    default:
                        return;
                }
            }
            SetChartCursor(MouseCursors.Default);
        }

        /// <summary>
        /// Notifies through ExecPropertyChanged like the other visual setters, which also refreshes
        /// scroll bar colours and the dragged position.
        /// </summary>
        [Description("Is legend box visible."), DefaultValue(true)]
        public bool Visible
        {
            get
            {
                return m_bVisible;
            }
            set
            {
                m_bVisible = value;
                ExecPropertyChanged(this, this, 16, "");
            }
        }
        [Description("Offset from location calculated by Position property.")]
        public PointIntXY Offset
        {
            get
            {
                return m_offset;
            }
            set
            {
                SetOffset(value);
                ExecPropertyChanged(this, this, 16, "");
            }
        }
        /// <summary>
        /// For a fixed-size box the span layouts fold to their plain forms and an unchanged value
        /// returns without notifying; for example, with AutoSize off and Horizontal current,
        /// assigning HorizontalRowSpan becomes Horizontal and nothing is raised. With AutoSize on,
        /// every assignment is stored and notified, even an equal one.
        /// </summary>
        [Description("LegendBox Layout."), DefaultValue(LegendBoxLayout.Horizontal)]
        public LegendBoxLayout Layout
        {
            get
            {
                return m_layout;
            }
            set
            {
                if (!m_bAutoSize)
                {
                    if (value == LegendBoxLayout.HorizontalRowSpan)
                    {
                        value = LegendBoxLayout.Horizontal;
                    }
                    else if (value == LegendBoxLayout.VerticalColumnSpan)
                    {
                        value = LegendBoxLayout.Vertical;
                    }
                    if (value == m_layout)
                    {
                        return;
                    }
                }
                m_layout = value;
                ExecPropertyChanged(this, this, 16, "");
            }
        }
        [Description("Show checkboxes for selecting visibility of series."), DefaultValue(true)]
        public bool ShowCheckboxes
        {
            get
            {
                return m_bShowCheckboxes;
            }
            set
            {
                m_bShowCheckboxes = value;
                ExecPropertyChanged(this, this, 16, "");
            }
        }
        /// <summary>
        /// Writes the UI colour and its rendering twin nvjhn together; the other colour properties
        /// follow the same pattern with their own pair of fields.
        /// </summary>
        [Description("Checkbox color.")]
        public System.Drawing.Color CheckBoxColor
        {
            get
            {
                return m_colorCheckBoxUI;
            }
            set
            {
                ChartTools.AssignColorUI(ref m_colorCheckBoxUI, value, ref nvjhn);
                ExecPropertyChanged(this, this, 16, "");
            }
        }
        [Description("Checkbox mark color."), DefaultValue(typeof(System.Drawing.Color), "Khaki")]
        public System.Drawing.Color CheckMarkColor
        {
            get
            {
                return m_colorCheckMarkUI;
            }
            set
            {
                ChartTools.AssignColorUI(ref m_colorCheckMarkUI, value, ref nvjho);
                ExecPropertyChanged(this, this, 16, "");
            }
        }
        /// <summary>
        /// Goes through xychk, so the title font assigned before is disposed unless it is the same
        /// object as the new one.
        /// </summary>
        [Description("Series title font.")]
        public System.Drawing.Font SeriesTitleFont
        {
            get
            {
                return m_fontSeriesTitleRef;
            }
            set
            {
                xychk(value, ref m_fontSeriesTitleRef, ref nvjip);
                ExecPropertyChanged(this, this, 16, "");
            }
        }
        /// <summary>
        /// Builds the default font as a SharedFont first and then turns it into the System.Drawing
        /// font the property returns; CreateUnitsFont and CreateValueLabelFont do the same for
        /// their own slots.
        /// </summary>
        private void CreateSeriesTitleFont()
        {
            nvjip = DefaultFonts.Create(FontUsage.Default);
            m_fontSeriesTitleRef = ChartExtensions.ToFont(nvjip, this);
        }
        [Description("Series title color."), DefaultValue(typeof(System.Drawing.Color), "White")]
        public System.Drawing.Color SeriesTitleColor
        {
            get
            {
                return m_colorSeriesTitleUI;
            }
            set
            {
                ChartTools.AssignColorUI(ref m_colorSeriesTitleUI, value, ref nvjhp);
                ExecPropertyChanged(this, this, 16, "");
            }
        }
        [Description("Series value label font.")]
        public System.Drawing.Font ValueLabelFont
        {
            get
            {
                return m_fontValueTextRef;
            }
            set
            {
                xychk(value, ref m_fontValueTextRef, ref nvjiq);
                ExecPropertyChanged(this, this, 16, "");
            }
        }
        private void CreateUnitsFont()
        {
            nvjir = DefaultFonts.Create(FontUsage.Default);
            m_fontUnitsTextRef = ChartExtensions.ToFont(nvjir, this);
        }
        [Description("Series value label color."), DefaultValue(typeof(System.Drawing.Color), "White")]
        public System.Drawing.Color ValueLabelColor
        {
            get
            {
                return m_colorSeriesValueUI;
            }
            set
            {
                ChartTools.AssignColorUI(ref m_colorSeriesValueUI, value, ref nvjhq);
                ExecPropertyChanged(this, this, 16, "");
            }
        }
        [Description("Units text font.")]
        public System.Drawing.Font UnitsFont
        {
            get
            {
                return m_fontUnitsTextRef;
            }
            set
            {
                xychk(value, ref m_fontUnitsTextRef, ref nvjir);
                ExecPropertyChanged(this, this, 16, "");
            }
        }
        private void CreateValueLabelFont()
        {
            nvjiq = DefaultFonts.Create(FontUsage.Default);
            m_fontValueTextRef = ChartExtensions.ToFont(nvjiq, this);
        }
        [Description("Units text color."), DefaultValue(typeof(System.Drawing.Color), "White")]
        public System.Drawing.Color UnitsColor
        {
            get
            {
                return m_colorUnitsUI;
            }
            set
            {
                ChartTools.AssignColorUI(ref m_colorUnitsUI, value, ref nvjhr);
                ExecPropertyChanged(this, this, 16, "");
            }
        }
        [Description("Use series title color."), DefaultValue(false)]
        public bool UseSeriesTitlesColors
        {
            get
            {
                return m_bUseSeriesTitlesColors;
            }
            set
            {
                m_bUseSeriesTitlesColors = value;
                ExecPropertyChanged(this, this, 16, "");
            }
        }
        /// <summary>
        /// Replacing the fill disposes the old one through SetFill and notifies with a different
        /// flag sum than the other setters; when the box has a parent and a fixed size, the
        /// notification that follows also recolours the scroll bar arrows to the new gradient
        /// colour.
        /// </summary>
        [Description("Fill.")]
        public Fill Fill
        {
            get
            {
                return m_fill;
            }
            set
            {
                SetFill(value);
                ExecPropertyChanged(this, this, (uint)(64 + 16 + 16), "");
            }
        }
        [Description("Shadow beneath the LegendBox.")]
        public Shadow Shadow
        {
            get
            {
                return m_shadow;
            }
            set
            {
                SetShadow(value);
                ExecPropertyChanged(this, this, 16, "");
            }
        }
        /// <summary>
        /// Negative widths clamp to 0, which also disables edge resizing, because the edge search
        /// needs a border wider than zero.
        /// </summary>
        [Description("Border width."), DefaultValue(1)]
        public int BorderWidth
        {
            get
            {
                return m_iBorderWidth;
            }
            set
            {
                if (value < 0)
                {
                    value = 0;
                }
                m_iBorderWidth = value;
                ExecPropertyChanged(this, this, 16, "");
            }
        }
        [Description("Border color.")]
        public System.Drawing.Color BorderColor
        {
            get
            {
                return m_colorBorderUI;
            }
            set
            {
                ChartTools.AssignColorUI(ref m_colorBorderUI, value, ref natku);
                ExecPropertyChanged(this, this, 16, "");
            }
        }
        /// <summary>
        /// Stores the flag without raising a property change, unlike the other setters.
        /// </summary>
        [Description("Allow LegendBox moving from series title, which prevents sending messages from the series title clicks."), DefaultValue(true)]
        public bool MoveFromSeriesTitle
        {
            get
            {
                return m_bMoveFromSeriesTitle;
            }
            set
            {
                m_bMoveFromSeriesTitle = value;
            }
        }
        /// <summary>
        /// Read by LegendBoxTitleStateUpdateEnabled; like the behaviour-only settings below it, the
        /// setter notifies with flag 0.
        /// </summary>
        [Description("Highlight series, if user interactive device is over it or title on legend box."), DefaultValue(true)]
        public bool HighlightSeriesOnTitle
        {
            get
            {
                return m_bHighlightSeriesWhenMouseOverTitle;
            }
            set
            {
                m_bHighlightSeriesWhenMouseOverTitle = value;
                ExecPropertyChanged(this, this, 0, "");
            }
        }
        [Description("Highlighted series title color on legend box."), DefaultValue(typeof(System.Drawing.Color), "Yellow")]
        public System.Drawing.Color HighlightSeriesTitleColor
        {
            get
            {
                return m_colorHighlightSeriesTitleUI;
            }
            set
            {
                ChartTools.AssignColorUI(ref m_colorHighlightSeriesTitleUI, value,
                ref nvjhm);
                ExecPropertyChanged(this, this, 0, "");
            }
        }
        [Description("Show icons."), DefaultValue(true)]
        public bool ShowIcons
        {
            get
            {
                return m_bShowIcons;
            }
            set
            {
                m_bShowIcons = value;
                ExecPropertyChanged(this, this, 0, "");
            }
        }
        [Description("Allow resize by user interactive device."), DefaultValue(true)]
        public bool AllowResize
        {
            get
            {
                return m_bAllowMouseResize;
            }
            set
            {
                m_bAllowMouseResize = value;
                ExecPropertyChanged(this, this, 0, "");
            }
        }
        /// <summary>
        /// Turning auto-size off builds new scroll bars, replacing any existing ones, and folds
        /// span layouts to plain ones; turning it on disposes the bars. xychf runs before the
        /// notification, so ExecPropertyChanged, which reads the horizontal bar's colours while
        /// AutoSize is off, finds the bar in place.
        /// </summary>
        [Description("Automatic sizing based on contents."), DefaultValue(true)]
        public bool AutoSize
        {
            get
            {
                return m_bAutoSize;
            }
            set
            {
                m_bAutoSize = value;
                if (!value)
                {
                    xychf();
                    if (m_layout == LegendBoxLayout.HorizontalRowSpan)
                    {
                        m_layout = LegendBoxLayout.Horizontal;
                    }
                    else if (m_layout == LegendBoxLayout.VerticalColumnSpan)
                    {
                        m_layout = LegendBoxLayout.Vertical;
                    }
                }
                else
                {
                    DisposeScrollBars();
                }
                ExecPropertyChanged(this, this, 0, "");
            }
        }
        /// <summary>
        /// Setting a height marks nvjie and, if the box was auto-sizing, switches it to a fixed
        /// size and builds the scroll bars before notifying; the value itself is stored without a
        /// range check.
        /// </summary>
        [Description("Height. Applies when AutoSize is not used."), DefaultValue(0)]
        public int Height
        {
            get
            {
                return m_iHeight;
            }
            set
            {
                m_iHeight = value;
                nvjie = true;
                if (m_bAutoSize)
                {
                    m_bAutoSize = false;
                    xychf();
                }
                ExecPropertyChanged(this, this, 0, "");
            }
        }
        /// <summary>
        /// Mirror of Height for the width, marking nvjid instead.
        /// </summary>
        [Description("Width. Applies when AutoSize is not used."), DefaultValue(0)]
        public int Width
        {
            get
            {
                return m_iWidth;
            }
            set
            {
                m_iWidth = value;
                nvjid = true;
                if (m_bAutoSize)
                {
                    m_bAutoSize = false;
                    xychf();
                }
                ExecPropertyChanged(this, this, 0, "");
            }
        }
        [Description("Legend box scroll bar visibility setting."), DefaultValue(LegendBoxScrollBarVisibility.Both)]
        public LegendBoxScrollBarVisibility ScrollBarVisibility
        {
            get
            {
                return m_scrollBarVisibility;
            }
            set
            {
                m_scrollBarVisibility = value;
                ExecPropertyChanged(this, this, 0, "");
            }
        }
        /// <summary>
        /// Negative sizes clamp to 0, and the base and working sizes always get the same value: -4
        /// stores 0 in both and 12 stores 12 in both.
        /// </summary>
        [Description("LegendBox checkbox size in DPI."), DefaultValue(15)]
        public int CheckBoxSize
        {
            get
            {
                return m_iLegendBoxCheckBoxSizeBase;
            }
            set
            {
                if (value < 0)
                {
                    nvjij = m_iLegendBoxCheckBoxSizeBase = 0;
                }
                else
                {
                    nvjij = m_iLegendBoxCheckBoxSizeBase = value;
                }

                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Raises CheckBoxStateChanged for the item in nvjhw. IsChecked is its visibility for XY,
        /// 3D and polar series and for sectors, its explode flag for a 3D pie slice, and false for
        /// any other item or null. Series is the item cast with as, so it is null when the item is
        /// not a UserInteractiveObject. The result is whatever m_Chart.RaiseChartEvent returns.
        /// </summary>
        internal bool xychp()
        {
            bool isChecked = false;
            if (nvjhw is SeriesBaseXY)
            {
                isChecked = (nvjhw as SeriesBaseXY).m_bVisible;
            }
            else if (nvjhw is Series3D.SeriesBase3D)
            {
                isChecked = (nvjhw as Series3D.SeriesBase3D).m_bVisible;
            }
            else if (nvjhw is SeriesPolar.SeriesBasePolar)
            {
                isChecked = (nvjhw as SeriesPolar.SeriesBasePolar).m_bVisible;
            }
            else if (nvjhw is Sector)
            {
                isChecked = (nvjhw as Sector).m_bVisible;
            }
            else if (nvjhw is ViewPie3D.PieSlice)
            {
                isChecked = (nvjhw as ViewPie3D.PieSlice).m_bExplode;
            }
            ElvaRo.WinForms.Charting.Views.CheckBoxStateChangedEventArgs args =
            new CheckBoxStateChangedEventArgs();
            args.IsChecked = isChecked;
            args.Series = nvjhw as UserInteractiveObject;
            return m_Chart.RaiseChartEvent(m_checkBoxStateChanged, new object[] { this, args });
        }

        /// <summary>
        /// Raises the title event that matches eventType, with the stored device event m_tievent
        /// and the item nvjhx. Wheel and move events return false before any arguments are built,
        /// and any type not mapped below also returns false.
        /// </summary>
        internal bool xychq(UserInteractiveDeviceEventType eventType)
        {
            if (eventType == UserInteractiveDeviceEventType.WheelScrolled || eventType ==
            UserInteractiveDeviceEventType.Moved)
            {
                return false;
            }
            SeriesTitleUserActionEventArgs args = new SeriesTitleUserActionEventArgs();
            args.UserEventArguments = m_tievent;
            args.Series = nvjhx as UserInteractiveObject;
            if (eventType == UserInteractiveDeviceEventType.ButtonDown)
            {
                return m_Chart.RaiseChartEvent(m_seriesTitleMouseDown, new object[] { this, args });
            }
            else if (eventType == UserInteractiveDeviceEventType.ButtonClicked)
            {
                return m_Chart.RaiseChartEvent(m_seriesTitleMouseClick, new object[] { this, args });
            }
            else if (eventType == UserInteractiveDeviceEventType.ButtonUp)
            {
                return m_Chart.RaiseChartEvent(m_seriesTitleMouseUp, new object[] { this, args });
            }
            else if (eventType == UserInteractiveDeviceEventType.ButtonDoubleClicked)
            {
                return m_Chart.RaiseChartEvent(m_seriesTitleMouseDoubleClick, new object[] { this, args });
            }
            return false;
        }

        internal static readonly int MinWidth = 50;
        internal static readonly int MinHeight = 25;
        /// <summary>
        /// Grip margin outside the box: the Windows sizing border width times the border
        /// multiplier, read once when the type is initialized. The vertical margin reuses the same
        /// value.
        /// </summary>
        private static int OutsidePixelMarginHorizontal = System.Windows.Forms.SystemInformation.SizingBorderWidth
        * System.Windows.Forms.SystemInformation.BorderMultiplierFactor;
        private static int OutsidePixelMarginVertical = OutsidePixelMarginHorizontal;

        /// <summary>
        /// Inclusive hit test on nvjhs grown by the grip margin on every side, so the pointer
        /// counts as over the box while it is in the resize zone just outside. Example: X 100,
        /// width 200, margin 4 accepts x from 96 through 304. DIP input is converted to pixels
        /// first.
        /// </summary>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            if (useDIP)
            {
                UserInteractiveObject.DipToPixels(ref x, ref y);
            }
            return (x >= nvjhs.X - OutsidePixelMarginHorizontal &&
            x <= nvjhs.Right + OutsidePixelMarginHorizontal &&
            y >= nvjhs.Y - OutsidePixelMarginVertical &&
            y <= nvjhs.Bottom + OutsidePixelMarginVertical);
        }

        /// <summary>
        /// Resize grip identifiers; None (0) is the only value meaning no grip, which the (uint)
        /// test at the end of ProcessUserInteraction relies on.
        /// </summary>
        internal enum pegdv
        {
            None = 0,
            Left = 1,
            Top = 2,
            Right = 3,
            Bottom = 4,
            TopLeft = 5,
            TopRight = 6,
            BottomLeft = 7,
            BottomRight = 8,
        }

        /// <summary>
        /// Starts a drag from the box's current top-left corner with no pointer offset recorded.
        /// </summary>
        protected override void SetItemDragStartPosition()
        {
            m_iStartItemPaddleXPos = (int)nvjhs.Location.X;
            m_iStartItemPaddleYPos = (int)nvjhs.Location.Y;
            m_iMouseXDiffer = 0;
            m_iMouseYDiffer = 0;
        }

        /// <summary>
        /// Records the drag position as chart values. Without a valid chart the raw pixel x and y
        /// are kept. In an XY chart missing axes fall back to the first X and Y axis; in a polar
        /// chart x and y are converted by the polar axis with half the maximum grid diameter.
        /// Whenever both X and Y axes are known, the values come from the box corner in nvjhs
        /// rather than from x and y. The box corner is then copied into nvjia and nvjhz.
        /// </summary>
        protected override void SetItemDragPosition(int x, int y, bool FinalPosition)
        {
            double dAxisX, dAxisY;
            dAxisX = x;
            dAxisY = y;
            m_bDraggedByUser = true;
            if (ChartExtensions.IsValid(m_Chart, false))
            {
                AxisX axisX = m_axisX;
                AxisY axisY = m_axisY;
                if (m_Chart.m_chartType == ActiveView.ViewXY)
                {
                    ViewXY.ViewXY viewXY = m_Chart.m_viewXY;
                    if (axisX == null)
                    {
                        axisX = viewXY.m_listXAxes != null ? viewXY.m_listXAxes[0] : null;
                    }
                    if (axisY == null)
                    {
                        axisY = viewXY.m_listYAxes != null ? viewXY.m_listYAxes[0] : null;
                    }
                }
                else if (m_Chart.m_chartType == ActiveView.ViewPolar)
                {
                    AxisPolar axisPolar = m_axisPolar;
                    if (axisPolar == null)
                    {
                        axisPolar = m_Chart.m_viewPolar.m_listAxesPolar[0];
                    }
                    axisPolar.CoordToValue(x, y, axisPolar.m_dGridDiameterMax / 2, out dAxisX, out dAxisY, false);
                }
                // m_axisX and m_axisY can be set outside the XY case too, and then this also
                // replaces the polar result.
                if (axisX != null && axisY != null)
                {
                    axisX.CoordToValue((int)nvjhs.X, out dAxisX, false, true);
                    axisY.CoordToValue((int)nvjhs.Y, out dAxisY, true);
                }
            }
            m_dragValue = new ElvaRo.WinForms.Charting.PointDouble2D(dAxisX, dAxisY);
            nvjia = (int)nvjhs.X;
            nvjhz = (int)nvjhs.Y;
        }

        /// <summary>
        /// Stores the rectangle exactly as given, with no check of the sizes.
        /// </summary>
        internal void clpms(int x, int y, int width, int height)
        {
            nvjhy.X = x;
            nvjhy.Y = y;
            nvjhy.Width = width;
            nvjhy.Height = height;
        }

        public RectangleXY GetRenderedRect()
        {
            return nvjhy;
        }

        /// <summary>
        /// Rebuilds all non-serialized state after the serialized fields are restored, because
        /// field initializers and constructors do not run then: SharedFonts from the saved fonts,
        /// the grip and transient values back to their initial values, the working check box size
        /// from the base size, an empty box rectangle, and each rendering colour from its
        /// serialized UI colour.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            nvjip = ChartExtensions.ToFontInfo(m_fontSeriesTitleRef);
            nvjir = ChartExtensions.ToFontInfo(m_fontUnitsTextRef);
            nvjiq = ChartExtensions.ToFontInfo(m_fontValueTextRef);
            nvjif = pegdv.None;
            nvjhu = 20;
            nvjhv = 20;
            nvjht = 3;
            // The working checkbox size is taken from the saved base size.
            nvjij = m_iLegendBoxCheckBoxSizeBase;
            nvjhs = default(ElvaRo.RenderingDefinitions.RectangleRD);
            nvjhm = ChartExtensions.ColorToRD(m_colorHighlightSeriesTitleUI);
            natku = ChartExtensions.ColorToRD(m_colorBorderUI);
            nvjhn = ChartExtensions.ColorToRD(m_colorCheckBoxUI);
            nvjho = ChartExtensions.ColorToRD(m_colorCheckMarkUI);
            nvjhp = ChartExtensions.ColorToRD(m_colorSeriesTitleUI);
            nvjhq = ChartExtensions.ColorToRD(m_colorSeriesValueUI);
            nvjhr = ChartExtensions.ColorToRD(m_colorUnitsUI);
        }

        /// <summary>
        /// None and Off are the same value, so every check against None in clpmv and clpmw also
        /// covers Off.
        /// </summary>
        public enum LegendBoxScrollBarVisibility
        {
            None,
            Horizontal,
            Vertical,
            Both,
            /// <summary> Another name the trader's data cursor uses for None (no scroll bar; same value). </summary>
            Off = None,
        }

        /// <summary>
        /// Runs for every property change routed through this box. With a parent and a fixed size
        /// it recolours the scroll bars when the horizontal bar's arrow or border colour no longer
        /// matches the fill gradient or natku; only the horizontal bar is compared, while xychh
        /// updates both. After a user drag it copies the offset into nvjia and nvjhz. It then
        /// forwards to the base with this box as sender, whatever sender was passed in.
        /// </summary>
        internal override void ExecPropertyChanged(object sender, object source, uint changeFlags, string
        propertyName)
        {
            if (m_Parent != null)
            {
                if (!m_bAutoSize)
                {
                    if (m_fill.m_colorGradient !=
                    m_horizontalScrollBar.m_buttonOptions.m_symbol.m_color1 || natku
                    != m_horizontalScrollBar.m_border.m_color1)
                    {
                        xychh();
                    }
                }
                if (m_bDraggedByUser)
                {
                    nvjia = m_offset.X;
                    nvjhz = m_offset.Y;
                }
            }

            base.ExecPropertyChanged(this, source, changeFlags, propertyName);
        }

        /// <summary>
        /// Reparents the box and then each owned part, OR-ing the results so the return is true if
        /// anything changed. A null fill triggers Init instead, which rebuilds fonts, fill, shadow
        /// and offset, plus scroll bars for a fixed-size box, and counts as a change.
        /// </summary>
        internal override bool ChangeParentChartNode(IChartNodeInt owner)
        {
            bool changed = base.ChangeParentChartNode(owner);

            if (m_fill == null)
            {
                Init();
                changed = true;
            }
            else
            {
                changed |= m_fill.ChangeParentChartNode(this);
            }
            if (m_shadow != null)
            {
                changed |= m_shadow.ChangeParentChartNode(this);
            }
            if (m_offset != null)
            {
                changed |= m_offset.ChangeParentChartNode(this);
            }
            if (m_horizontalScrollBar != null)
            {
                changed |= m_horizontalScrollBar.ChangeParentChartNode(this);
            }
            if (m_verticalScrollBar != null)
            {
                changed |= m_verticalScrollBar.ChangeParentChartNode(this);
            }
            return changed;
        }

        /// <summary>
        /// Returns an empty string rather than the type name.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Tells whether a point lies on the horizontal scroll bar strip inside the bottom-left of
        /// the border, using the width clpmv last stored in m_size.Width. Example: a box at (100,
        /// 50) with height 120, border 1, bar width 186 and thickness 8 accepts x from 101 to 287
        /// and y from 161 to 169. The answer is false when no bar exists.
        /// </summary>
        internal bool xycht(int x, int y)
        {
            if (m_horizontalScrollBar != null && x >= nvjhs.X + m_iBorderWidth &&
            x <= nvjhs.X + m_iBorderWidth + m_horizontalScrollBar.m_size.Width && y
            >= nvjhs.Y + nvjhs.Height - m_iBorderWidth - m_horizontalScrollBar.m_size.Height
            && y <= nvjhs.Y + nvjhs.Height - m_iBorderWidth)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// While hovering or selecting it only finds which edge lies under the pointer and stores
        /// it in nvjif; in the Resize state it moves the box edges by the pointer delta since the
        /// last step; any other state clears the edge, and a drag counts as a change. A change
        /// disposes both scroll bars before the base handler runs, and the base is told whether a
        /// grip is under the pointer.
        /// </summary>
        internal override bool ProcessUserInteraction(UserInteractiveDeviceEventArgs eventArgs,
        UserInteractiveDeviceEventType eventType, ElvaRo.Common.InternalEnums.PositionOverStatus deviceState, bool firstOption, bool secondOption,
        bool onEdge)
        {
            bool changed = false;
            if (m_eInteraction == InteractionState.IdleOver || m_eInteraction == InteractionState.Selecting ||
            m_eInteraction == InteractionState.Release || m_eInteraction == InteractionState.Selected)
            {
                pegdv edge = pegdv.None;
                if (m_bAllowMouseResize)
                {
                    // A zero border width turns the grip search off, leaving edge at None.
                    if (m_iBorderWidth > 0)
                    {
                        int mouseX = 0, mouseY = 0;
                        // The pointer position comes from the chart's lmtfd value; without a chart
                        // it stays at (0, 0).
                        if (m_Chart != null)
                        {
                            ElvaRo.RenderingDefinitions.Double2 position = m_Chart.lmtfd;
                            mouseX = (int)position.X;
                            mouseY = (int)position.Y;
                        }
                        // The bars' plot rectangles, stored by clpmv and clpmw, widen the
                        // bottom-right grip to cover the corner where the two bars meet.
                        int scrollBarHeight = (int)(m_horizontalScrollBar != null ?
                        m_horizontalScrollBar.m_rdtPlotAreaRect.Height : 0);
                        int scrollBarWidth = (int)(m_verticalScrollBar != null ? m_verticalScrollBar.m_rdtPlotAreaRect.Width :
                        0);
                        // Bottom-right is tried first over that larger zone. Example: Right 300,
                        // Bottom 200, border 1, bars 8 thick and margin 4 give x from 291 to 304
                        // and y from 191 to 204. Then the left and right strips are tried, each
                        // running from the margin outside to the border inside.
                        if (nvjhs.Right - scrollBarWidth - m_iBorderWidth <= mouseX && mouseX <= nvjhs.Right +
                        OutsidePixelMarginHorizontal && nvjhs.Bottom - scrollBarHeight - m_iBorderWidth <= mouseY &&
                        mouseY <= nvjhs.Bottom + OutsidePixelMarginVertical)
                        {
                            edge = pegdv.BottomRight;
                        }
                        else if (nvjhs.X - OutsidePixelMarginHorizontal <= mouseX && mouseX <= nvjhs.X +
                        m_iBorderWidth)
                        {
                            edge = pegdv.Left;
                        }
                        else if (nvjhs.Right - m_iBorderWidth <= mouseX && mouseX <= nvjhs.Right +
                        OutsidePixelMarginHorizontal)
                        {
                            edge = pegdv.Right;
                        }
                        // A side found above is combined with a top or bottom strip into a corner;
                        // with no side, the strip alone gives Top or Bottom. The top strip is
                        // tested first, so it wins when a very short box matches both.
                        if (edge != pegdv.BottomRight)
                        {
                            if (nvjhs.Y - OutsidePixelMarginVertical <= mouseY && mouseY <= nvjhs.Y +
                            m_iBorderWidth)
                            {
                                if (edge == pegdv.Left)
                                {
                                    edge = pegdv.TopLeft;
                                }
                                else if (edge == pegdv.Right)
                                {
                                    edge = pegdv.TopRight;
                                }
                                else
                                {
                                    edge = pegdv.Top;
                                }
                            }
                            else if (nvjhs.Bottom - m_iBorderWidth <= mouseY && mouseY <= nvjhs.Bottom +
                            OutsidePixelMarginVertical)
                            {
                                if (edge == pegdv.Left)
                                {
                                    edge = pegdv.BottomLeft;
                                }
                                else if (edge == pegdv.Right)
                                {
                                    edge = pegdv.BottomRight;
                                }
                                else
                                {
                                    edge = pegdv.Bottom;
                                }
                            }
                        }

                        // The pointer is remembered only when a grip is found; that becomes the
                        // baseline the first resize step measures from.
                        if (edge != pegdv.None)
                        {
                            m_iResizeLastX = mouseX;
                            m_iResizeLastY = mouseY;
                        }
                    }
                }
                // Also reached when resizing is not allowed, so nvjif is cleared to None then.
                nvjif = edge;
            }
            else if (m_eInteraction == InteractionState.Resize)
            {
                // Deltas are measured from the previous step, not from the start of the resize.
                // Example: the pointer moves from x 300 to 306; on the Right edge the width grows
                // by 6, while on the Left edge nvjia moves 6 right and the width shrinks by 6,
                // keeping the right side in place.
                ElvaRo.RenderingDefinitions.Double2 position = m_Chart.lmtfd;
                int mouseX = (int)position.X;
                int mouseY = (int)position.Y;
                int deltaX = mouseX - m_iResizeLastX;
                int deltaY = mouseY - m_iResizeLastY;
                if (nvjif == pegdv.Left)
                {
                    nvjia += deltaX;
                    m_iWidth -= deltaX;
                }
                else if (nvjif == pegdv.Right)
                {
                    m_iWidth += deltaX;
                }
                else if (nvjif == pegdv.Top)
                {
                    m_iHeight -= deltaY;
                    nvjhz += deltaY;
                }
                else if (nvjif == pegdv.Bottom)
                {
                    m_iHeight += deltaY;
                }
                else if (nvjif == pegdv.TopLeft)
                {
                    m_iHeight -= deltaY;
                    nvjia += deltaX;
                    nvjhz += deltaY;
                    m_iWidth -= deltaX;
                }
                else if (nvjif == pegdv.TopRight)
                {
                    m_iHeight -= deltaY;
                    nvjhz += deltaY;
                    m_iWidth += deltaX;
                }
                else if (nvjif == pegdv.BottomLeft)
                {
                    m_iHeight += deltaY;
                    nvjia += deltaX;
                    m_iWidth -= deltaX;
                }
                else if (nvjif == pegdv.BottomRight)
                {
                    m_iHeight += deltaY;
                    m_iWidth += deltaX;
                }

                // Saving the pointer here makes the next step apply only new movement; the
                // parent's icon data is then freed through xychl.
                m_iResizeLastX = mouseX;
                m_iResizeLastY = mouseY;
                changed = true;
                xychl();
            }
            else
            {
                // Any other state, such as a drag, ends grip tracking.
                if (m_eInteraction == InteractionState.Drag)
                {
                    changed = true;
                }
                nvjif = pegdv.None;
            }

            // Both bars are disposed but kept after a resize or drag; clpmv and clpmw go on using
            // the same objects and rebuild any draw data they find null.
            if (m_horizontalScrollBar != null)
            {
                if (changed)
                {
                    m_horizontalScrollBar.Dispose();
                }
            }

            if (m_verticalScrollBar != null)
            {
                if (changed)
                {
                    m_verticalScrollBar.Dispose();
                }
            }

            // The (uint) cast tests for any grip, since only None is 0.
            return base.ProcessUserInteraction(eventArgs, eventType, deviceState, firstOption, secondOption, (uint)nvjif != 0);
        }

        /// <summary>
        /// Title highlight state updates only when highlighting is on and the box is hovered or
        /// selected, so it does not update while the box is dragged or resized.
        /// </summary>
        protected internal virtual bool LegendBoxTitleStateUpdateEnabled()
        {
            return m_bHighlightSeriesWhenMouseOverTitle && (m_eInteraction ==
            InteractionState.IdleOver || m_eInteraction == InteractionState.Selected);
        }

        /// <summary>
        /// Lays out and draws the horizontal scroll bar along the bottom inside edge of the box.
        /// Draw data for buttons, arrows and thumb is built only when missing, with colours swapped
        /// for the pressed part while building and restored after; the background and border are
        /// drawn on every call. The final width goes into m_size.Width, which xycht reads for hit
        /// testing.
        /// </summary>
        internal void clpmv(IRenderingEngine engine)
        {
            if (m_horizontalScrollBar == null)
            {
                return;
            }
            // The bar is disposed on every call and still used below; a hidden bar returns right
            // after this with nothing drawn.
            m_horizontalScrollBar.Dispose();
            if (m_scrollBarVisibility == LegendBoxScrollBarVisibility.None ||
            m_scrollBarVisibility == LegendBoxScrollBarVisibility.Vertical)
            {
                return;
            }
            HorizontalScrollBar scrollBar = m_horizontalScrollBar;
            // Left and top are inset by the box border and the bar's own border, so the bar sits
            // just above the bottom border.
            int left = (int)(nvjhs.X + m_iBorderWidth + (int)m_horizontalScrollBar.m_border.m_dWidth);
            int width;
            int height = (int)m_horizontalScrollBar.m_size.m_dHeight;
            int top = (int)(nvjhs.Y + nvjhs.Height - m_iBorderWidth - height - (int)m_horizontalScrollBar.m_border.m_dWidth);
            // With only this bar it spans the inside less two bar borders; with both bars it also
            // leaves the corner free, using its own thickness as that room. Example: box width
            // 200, borders 1, thickness 8 gives 196 alone or 200 - 2 - 8 - 4 = 186 with both.
            if (m_scrollBarVisibility == LegendBoxScrollBarVisibility.Horizontal)
            {
                width = (int)(nvjhs.Width - m_iBorderWidth * 2 - (int)m_horizontalScrollBar.m_border.m_dWidth * 2);
            }
            else
            {
                width = (int)(nvjhs.Width - m_iBorderWidth * 2 - m_horizontalScrollBar.m_size.Height - (int)m_horizontalScrollBar.m_border.m_dWidth * 4);
            }
            bool thumbVisible = true;
            int thumbX = 0;
            int thumbY = 0;
            int thumbWidth = 0;
            int thumbLength = 0;
            int thumbHeight = 0;
            int buttonWidth = (int)scrollBar.m_buttonOptions.m_dWidth;
            int buttonHeight = (int)scrollBar.m_buttonOptions.m_dHeight;
            int buttonY = top + (height - buttonHeight) / 2;
            // Auto-sized buttons become squares as tall as the bar and align to its top; otherwise
            // they use their own size centred vertically.
            if (scrollBar.m_buttonOptions.m_bAutoSize)
            {
                buttonWidth = height;
                buttonHeight = buttonWidth;
                buttonY = top;
            }
            // The button shape is drawn inside its border, so twice the border width comes off
            // each dimension.
            scrollBar.m_buttonOptions.m_buttonShape.m_dWidth = buttonWidth - 2 * scrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;
            scrollBar.m_buttonOptions.m_buttonShape.m_dHeight = buttonHeight - 2 * scrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;
            // Track is the room between the two buttons in which the thumb moves.
            int track = width - buttonWidth * 2;
            ElvaRo.RenderingDefinitions.RectangleRD rect;
            ElvaRo.RenderingDefinitions.PointFloat center;
            bool oval;
            // The thumb is hidden when one page exceeds the whole range.
            if (scrollBar.m_dLargeChange > scrollBar.m_dMaximum - scrollBar.m_dMinimum)
            {
                thumbVisible = false;
            }
            else
            {
                // Thumb length is the page's share of the track, rounded to nearest and kept at
                // least 1; the drawn width is kept at least 10. Example: track 170, range 100,
                // large change 20 gives 34.5, so 34.
                thumbLength = (int)(track * scrollBar.m_dLargeChange / (scrollBar.m_dMaximum - scrollBar.m_dMinimum) + .5);
                if (thumbLength < 1)
                {
                    thumbLength = 1;
                }
                thumbWidth = thumbLength;
                if (thumbWidth < 10)
                {
                    thumbWidth = 10;
                }
                int thumbBorder = (int)scrollBar.m_scrollThumbOptions.m_buttonShape.m_dBorderWidth;
                // The offset is the value's share of the track, truncated, then pulled back so the
                // thumb ends inside the track. Example: value 90 in 0 to 100 on track 170 gives
                // 153, cut to 170 - 34 = 136.
                int thumbOffset = (int)((scrollBar.m_dValue - scrollBar.m_dMinimum) * track /
                (scrollBar.m_dMaximum - scrollBar.m_dMinimum));
                if (thumbOffset > track - thumbWidth)
                {
                    thumbOffset = track - thumbWidth;
                }
                thumbX = left + buttonWidth + thumbOffset;
                thumbHeight = (int)scrollBar.m_scrollThumbOptions.m_dHeight;
                // An auto-sized thumb fills the bar's thickness; otherwise it uses its own height,
                // centred in the bar.
                if (scrollBar.m_scrollThumbOptions.m_bAutoSize)
                {
                    thumbHeight = height;
                }
                scrollBar.m_scrollThumbOptions.m_buttonShape.m_dWidth = thumbWidth - 2 * thumbBorder;
                scrollBar.m_scrollThumbOptions.m_buttonShape.m_dHeight = thumbHeight - 2 * thumbBorder;
                thumbY = top + (height - thumbHeight) / 2;
            }
            // This stored plot rectangle is what the resize corner search in
            // ProcessUserInteraction reads for the bar's height.
            scrollBar.m_rdtPlotAreaRect = new ElvaRo.RenderingDefinitions.RectangleRD(left, top, width, height);
            // Both buttons are built from one shared button shape, so its colours are swapped only
            // for the pressed button while that button's draw data is made and restored straight
            // after; leaving them swapped would colour the other button as pressed too.
            if (scrollBar.rdoLabel_Up == null || scrollBar.rdoLabel_Down == null)
            {
                ElvaRo.RenderingDefinitions.ColorRD color1 = scrollBar.m_buttonOptions.m_buttonShape.m_color1;
                ElvaRo.RenderingDefinitions.ColorRD color2 = scrollBar.m_buttonOptions.m_buttonShape.m_color2;
                if (scrollBar.m_eMouseOverItem == ScrollBarBase.MouseOverItem.eMouseOverButtonUp && scrollBar.m_eScrollType ==
                ScrollBarBase.ScrollAction.eButtonUpScroll)
                {
                    scrollBar.m_buttonOptions.m_buttonShape.m_color1 = color2;
                    scrollBar.m_buttonOptions.m_buttonShape.m_color2 = color1;
                }
                engine.MakeShapeListDrawData(ref scrollBar.rdoLabel_Up, new[]
                {
                new ElvaRo.RenderingDefinitions.PointFloat(left + buttonWidth / 2f, buttonY + buttonHeight / 2f)
                }, ChartExtensions.ToShapeSettings(scrollBar.m_buttonOptions.m_buttonShape), false, false,
                null, PointColoringTarget.Off);
                scrollBar.m_buttonOptions.m_buttonShape.m_color1 = color1;
                scrollBar.m_buttonOptions.m_buttonShape.m_color2 = color2;
                if (scrollBar.m_eMouseOverItem == ScrollBarBase.MouseOverItem.eMouseOverButtonDown && scrollBar.m_eScrollType ==
                ScrollBarBase.ScrollAction.eButtonDownScroll)
                {
                    scrollBar.m_buttonOptions.m_buttonShape.m_color1 = color2;
                    scrollBar.m_buttonOptions.m_buttonShape.m_color2 = color1;
                }
                engine.MakeShapeListDrawData(ref scrollBar.rdoLabel_Down, new[]
                {
                new ElvaRo.RenderingDefinitions.PointFloat(left + (float)width - buttonWidth / 2f, buttonY + buttonHeight / 2f)
                }, ChartExtensions.ToShapeSettings(scrollBar.m_buttonOptions.m_buttonShape), false, false,
                null, PointColoringTarget.Off);
                scrollBar.m_buttonOptions.m_buttonShape.m_color1 = color1;
                scrollBar.m_buttonOptions.m_buttonShape.m_color2 = color2;
            }
            // The first arrow is built with the symbol turned 180 degrees and the angle is
            // restored before the second, so the two arrows point opposite ways from one shared
            // symbol. A hovered button's arrow is shifted 1 pixel right and down.
            if (scrollBar.rdoModel == null || scrollBar.rdoModelQuality == null)
            {
                float angle = (float)scrollBar.m_buttonOptions.m_symbol.m_dAngle;
                scrollBar.m_buttonOptions.m_symbol.m_dAngle += 180;
                int pressOffsetX = 0;
                int pressOffsetY = 0;
                if (scrollBar.m_eMouseOverItem == ScrollBarBase.MouseOverItem.eMouseOverButtonUp)
                {
                    pressOffsetX = 1;
                    pressOffsetY = 1;
                }
                // A bitmap symbol needs a texture, created when there is none yet (negative index)
                // or the engine reports it disposed.
                if (scrollBar.m_buttonOptions.m_symbol.m_enumShape == Shape.Bitmap)
                {
                    if (scrollBar.m_buttonOptions.m_symbol.m_iTextureResourceImage < 0 ||
                    engine.IsTextureDisposed(scrollBar.m_buttonOptions.m_symbol.m_iTextureResourceImage))
                    {
                        scrollBar.m_buttonOptions.m_symbol.m_iTextureResourceImage =
                        engine.CreateTexture(scrollBar.m_buttonOptions.m_symbol.m_bitmapImageRd,
                        scrollBar.m_buttonOptions.m_symbol.m_iBitmapAlphaLevel);
                    }
                }
                engine.MakeShapeListDrawData(ref scrollBar.rdoModel, new[]
                {
                new ElvaRo.RenderingDefinitions.PointFloat(left + buttonWidth / 2f + pressOffsetX, buttonY + buttonHeight / 2f + pressOffsetY)
                }, ChartExtensions.ToShapeSettings(scrollBar.m_buttonOptions.m_symbol), false, false, null,
                PointColoringTarget.Off);
                scrollBar.m_buttonOptions.m_symbol.m_dAngle = angle;
                pressOffsetX = 0;
                pressOffsetY = 0;
                if (scrollBar.m_eMouseOverItem == ScrollBarBase.MouseOverItem.eMouseOverButtonDown)
                {
                    pressOffsetX = 1;
                    pressOffsetY = 1;
                }
                engine.MakeShapeListDrawData(ref scrollBar.rdoModelQuality, new[]
                {
                new ElvaRo.RenderingDefinitions.PointFloat(left + (float)width - buttonWidth / 2f + pressOffsetX, buttonY + buttonHeight / 2f + pressOffsetY)
                }, ChartExtensions.ToShapeSettings(scrollBar.m_buttonOptions.m_symbol), false, false, null,
                PointColoringTarget.Off);
            }
            // Thumb draw data, with colours swapped while the thumb is hovered or being dragged
            // and restored after building.
            if (scrollBar.rdoImage_BackgroundFill == null)
            {
                ElvaRo.RenderingDefinitions.ColorRD thumbColor1 = scrollBar.m_scrollThumbOptions.m_buttonShape.m_color1;
                ElvaRo.RenderingDefinitions.ColorRD thumbColor2 = scrollBar.m_scrollThumbOptions.m_buttonShape.m_color2;
                bool thumbPressed = scrollBar.m_eMouseOverItem == ScrollBarBase.MouseOverItem.eMouseOverScrollBox ||
                (scrollBar.m_eInteraction == InteractionState.Selecting &&
                scrollBar.m_eScrollType == ScrollBarBase.ScrollAction.eScrollBoxScroll);
                if (thumbPressed)
                {
                    scrollBar.m_scrollThumbOptions.m_buttonShape.m_color1 = thumbColor2;
                    scrollBar.m_scrollThumbOptions.m_buttonShape.m_color2 = thumbColor1;
                }
                engine.MakeShapeListDrawData(ref scrollBar.rdoImage_BackgroundFill, new[]
                {
                new ElvaRo.RenderingDefinitions.PointFloat(thumbX + thumbWidth / 2, thumbY + thumbHeight / 2)
                }, ChartExtensions.ToShapeSettings(scrollBar.m_scrollThumbOptions.m_buttonShape), false, false,
                null, PointColoringTarget.Off);
                if (thumbPressed)
                {
                    scrollBar.m_scrollThumbOptions.m_buttonShape.m_color1 = thumbColor1;
                    scrollBar.m_scrollThumbOptions.m_buttonShape.m_color2 = thumbColor2;
                }
            }
            // Background and border are drawn on every call, unlike the cached parts above.
            center = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);
            rect = new ElvaRo.RenderingDefinitions.RectangleRD(left, top, width, height);
            m_Chart.DrawRectFillRotatedBordered(rect, center, scrollBar.m_backgroundFill, false,
            ElvaRo.RenderingDefinitions.RectangleRD.Empty, 0, scrollBar.m_border.m_style,
            (float)scrollBar.m_border.m_dWidth, scrollBar.m_border.m_color1, scrollBar.m_border.m_color2, false);
            oval = false;
            if (scrollBar.m_buttonOptions.m_style == ScrollButtonStyle.Oval)
            {
                oval = true;
            }
            // Anti-aliasing is on for oval buttons and always for the arrow symbols, then switched
            // off; the thumb gets it only when its style is oval.
            if (oval)
            {
                engine.EnableAntiAlias(true);
            }
            engine.DrawWithDrawData(scrollBar.rdoLabel_Up);
            engine.DrawWithDrawData(scrollBar.rdoLabel_Down);
            if (!oval)
            {
                engine.EnableAntiAlias(true);
            }
            engine.DrawWithDrawData(scrollBar.rdoModel);
            engine.DrawWithDrawData(scrollBar.rdoModelQuality);
            engine.EnableAntiAlias(false);
            if (thumbVisible)
            {
                if (scrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval)
                {
                    engine.EnableAntiAlias(true);
                }
                engine.DrawWithDrawData(scrollBar.rdoImage_BackgroundFill);
                if (scrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval)
                {
                    engine.EnableAntiAlias(false);
                }
            }
            // xycht reads this width to hit test the bar.
            m_horizontalScrollBar.m_size.Width = width;
        }

        /// <summary>
        /// Vertical counterpart of clpmv along the right inside edge, with buttons at top and
        /// bottom and the thumb moving down the track. It also draws an optional key control border
        /// mesh, and writes its final height into m_size.Height.
        /// </summary>
        internal void clpmw(IRenderingEngine engine)
        {
            if (m_verticalScrollBar == null)
            {
                return;
            }
            m_verticalScrollBar.Dispose();
            if (m_scrollBarVisibility == LegendBoxScrollBarVisibility.None ||
            m_scrollBarVisibility == LegendBoxScrollBarVisibility.Horizontal)
            {
                return;
            }
            // Right-aligned inside the box and bar borders. With both bars the height also leaves
            // the bottom corner free, using this bar's own thickness. Example: box height 120,
            // borders 1, thickness 8 gives 116 alone or 120 - 2 - 8 - 4 = 106 with both.
            int left = (int)(nvjhs.X + nvjhs.Width - m_iBorderWidth - m_verticalScrollBar.m_size.m_dWidth - (int)m_verticalScrollBar.m_border.m_dWidth);
            int top = (int)(nvjhs.Y + m_iBorderWidth + (int)m_verticalScrollBar.m_border.m_dWidth);
            int width = (int)m_verticalScrollBar.m_size.m_dWidth;
            int height;
            if (m_scrollBarVisibility == LegendBoxScrollBarVisibility.Vertical)
            {
                height = (int)(nvjhs.Height - m_iBorderWidth * 2 - (int)m_verticalScrollBar.m_border.m_dWidth * 2);
            }
            else
            {
                height = (int)(nvjhs.Height - m_iBorderWidth * 2 - m_verticalScrollBar.m_size.Width - (int)m_verticalScrollBar.m_border.m_dWidth * 4);
            }
            bool thumbVisible = true;
            int thumbY = 0;
            int thumbX = 0;
            int thumbLength = 0;
            int thumbWidth = 0;
            int buttonWidth = (int)m_verticalScrollBar.m_buttonOptions.m_dWidth;
            int buttonHeight = (int)m_verticalScrollBar.m_buttonOptions.m_dHeight;
            int bottomButtonY = top + height - buttonHeight;
            int topButtonY = top;
            // Auto-sized buttons become squares as wide as the bar, and the lower one is moved so
            // it ends at the bar's bottom.
            if (m_verticalScrollBar.m_buttonOptions.m_bAutoSize)
            {
                buttonWidth = width;
                buttonHeight = buttonWidth;
                bottomButtonY = top + height - buttonHeight;
            }
            m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_dWidth = buttonWidth - 2 * m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;
            m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_dHeight = buttonHeight - 2 * m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;
            ElvaRo.RenderingDefinitions.PointFloat center;
            ElvaRo.RenderingDefinitions.RectangleRD rect;
            bool oval;
            if (m_verticalScrollBar.m_dLargeChange > m_verticalScrollBar.m_dMaximum - m_verticalScrollBar.m_dMinimum)
            {
                thumbVisible = false;
            }
            else
            {
                // Same length rules as the horizontal bar: rounded page share, at least 1, then at
                // least 10. Example: track 90, range 100, large change 5 gives 4.5 + 0.5, so 5,
                // lifted to 10.
                int track = height - buttonHeight * 2;
                int rawLength = (int)(track * m_verticalScrollBar.m_dLargeChange / (m_verticalScrollBar.m_dMaximum - m_verticalScrollBar.m_dMinimum) + .5);
                if (rawLength < 1)
                {
                    rawLength = 1;
                }
                if (rawLength < 10)
                {
                    thumbLength = 10;
                }
                else
                {
                    thumbLength = rawLength;
                }
                // The clamp keeps the thumb above the lower button, and thumbY then adds the upper
                // button's height. Example: top 51, button 8 and offset 40 give thumbY 99.
                int thumbOffset = (int)((m_verticalScrollBar.m_dValue - m_verticalScrollBar.m_dMinimum) * track / (m_verticalScrollBar.m_dMaximum - m_verticalScrollBar.m_dMinimum));
                if (thumbOffset > track - thumbLength)
                {
                    thumbOffset = track - thumbLength;
                }
                thumbY = top + thumbOffset + buttonHeight;
                // Thumb thickness is the bar width when auto-sized, otherwise the thumb's
                // m_dHeight setting, which here acts as its size across the bar.
                if (m_verticalScrollBar.m_scrollThumbOptions.m_bAutoSize)
                {
                    thumbWidth = width;
                }
                else
                {
                    thumbWidth = (int)m_verticalScrollBar.m_scrollThumbOptions.m_dHeight;
                }
                int thumbBorder = (int)m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_dBorderWidth;
                m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_dWidth = thumbWidth - 2 * thumbBorder;
                m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_dHeight = thumbLength - 2 * thumbBorder;
                thumbX = left;
            }
            m_verticalScrollBar.m_rdtPlotAreaRect = new ElvaRo.RenderingDefinitions.RectangleRD(left, top, width, height);
            // The key control border mesh is built only when missing, around the bar grown by half
            // the line width plus the outer border width, and it is drawn before the background.
            if (m_verticalScrollBar.m_bDrawKeyControlBorder)
            {
                if (m_verticalScrollBar.rdoMesh == null)
                {
                    float halfLine = (float)(m_verticalScrollBar.m_lineStyle.m_dWidth / 2);
                    float borderOffset = 0;
                    if (m_verticalScrollBar.m_border.m_style == BorderType.Outer)
                    {
                        halfLine += (float)m_verticalScrollBar.m_border.m_dWidth;
                        borderOffset = (float)m_verticalScrollBar.m_border.m_dWidth;
                    }
                    ElvaRo.RenderingEngine.DrawData.Dispose(m_verticalScrollBar.rdoMesh);
                    m_verticalScrollBar.rdoMesh = engine.MakeBorderRectDrawData(new ElvaRo.RenderingDefinitions.RectangleRD(left - halfLine, top - halfLine, (float)(width + 2.0 * borderOffset + m_verticalScrollBar.m_lineStyle.m_dWidth), (float)(height + 2.0 * borderOffset + m_verticalScrollBar.m_lineStyle.m_dWidth)), true, (float)m_verticalScrollBar.m_lineStyle.m_dWidth, (ElvaRo.RenderingDefinitions.LinePattern)m_verticalScrollBar.m_lineStyle.m_enumPattern, m_verticalScrollBar.m_lineStyle.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)m_verticalScrollBar.m_lineStyle.m_enumAntiAliasing, m_verticalScrollBar.m_lineStyle.natja.ToArgb(), m_verticalScrollBar.m_lineStyle.natjn);
                }
            }
            // Same swap and restore of the shared button colours as in clpmv.
            if (m_verticalScrollBar.rdoLabel_Up == null || m_verticalScrollBar.rdoLabel_Down == null)
            {
                ElvaRo.RenderingDefinitions.ColorRD color1 = m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color1;
                ElvaRo.RenderingDefinitions.ColorRD color2 = m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color2;
                if (m_verticalScrollBar.m_eMouseOverItem == ScrollBarBase.MouseOverItem.eMouseOverButtonUp && m_verticalScrollBar.m_eScrollType ==
                ScrollBarBase.ScrollAction.eButtonUpScroll)
                {
                    m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color1 = color2;
                    m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color2 = color1;
                }
                engine.MakeShapeListDrawData(ref m_verticalScrollBar.rdoLabel_Up, new[]
                {
                new ElvaRo.RenderingDefinitions.PointFloat(left + width / 2f, topButtonY + buttonHeight / 2f)
                }, ChartExtensions.ToShapeSettings(m_verticalScrollBar.m_buttonOptions.m_buttonShape), false, false, null, PointColoringTarget.Off);
                m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color1 = color1;
                m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color2 = color2;
                if (m_verticalScrollBar.m_eMouseOverItem == ScrollBarBase.MouseOverItem.eMouseOverButtonDown && m_verticalScrollBar.m_eScrollType ==
                ScrollBarBase.ScrollAction.eButtonDownScroll)
                {
                    m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color1 = color2;
                    m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color2 = color1;
                }
                engine.MakeShapeListDrawData(ref m_verticalScrollBar.rdoLabel_Down, new[]
                {
                new ElvaRo.RenderingDefinitions.PointFloat(left + width / 2f, bottomButtonY + buttonHeight / 2f)
                }, ChartExtensions.ToShapeSettings(m_verticalScrollBar.m_buttonOptions.m_buttonShape), false, false, null, PointColoringTarget.Off);
                m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color1 = color1;
                m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color2 = color2;
            }
            // Arrows as in clpmv: the top one is built at the angle plus 180 and the bottom one at
            // the restored angle, each shifted 1 pixel when its button is hovered.
            if (m_verticalScrollBar.rdoModel == null || m_verticalScrollBar.rdoModelQuality == null)
            {
                float angle = (float)m_verticalScrollBar.m_buttonOptions.m_symbol.m_dAngle;
                m_verticalScrollBar.m_buttonOptions.m_symbol.m_dAngle += 180;
                int pressOffsetX = 0;
                int pressOffsetY = 0;
                if (m_verticalScrollBar.m_eMouseOverItem == ScrollBarBase.MouseOverItem.eMouseOverButtonUp)
                {
                    pressOffsetX = 1;
                    pressOffsetY = 1;
                }
                if (m_verticalScrollBar.m_buttonOptions.m_symbol.m_enumShape == Shape.Bitmap)
                {
                    if (m_verticalScrollBar.m_buttonOptions.m_symbol.m_iTextureResourceImage < 0 || engine.IsTextureDisposed(m_verticalScrollBar.m_buttonOptions.m_symbol.m_iTextureResourceImage))
                    {
                        m_verticalScrollBar.m_buttonOptions.m_symbol.m_iTextureResourceImage = engine.CreateTexture(m_verticalScrollBar.m_buttonOptions.m_symbol.m_bitmapImageRd, m_verticalScrollBar.m_buttonOptions.m_symbol.m_iBitmapAlphaLevel);
                    }
                }
                engine.MakeShapeListDrawData(ref m_verticalScrollBar.rdoModel, new[]
                {
                new ElvaRo.RenderingDefinitions.PointFloat(left + width / 2f + pressOffsetX, topButtonY + buttonHeight / 2f + pressOffsetY)
                }, ChartExtensions.ToShapeSettings(m_verticalScrollBar.m_buttonOptions.m_symbol), false, false, null, PointColoringTarget.Off);
                m_verticalScrollBar.m_buttonOptions.m_symbol.m_dAngle = angle;
                pressOffsetX = 0;
                pressOffsetY = 0;
                if (m_verticalScrollBar.m_eMouseOverItem == ScrollBarBase.MouseOverItem.eMouseOverButtonDown)
                {
                    pressOffsetX = 1;
                    pressOffsetY = 1;
                }
                engine.MakeShapeListDrawData(ref m_verticalScrollBar.rdoModelQuality, new[]
                {
                new ElvaRo.RenderingDefinitions.PointFloat(left + width / 2f + pressOffsetX, bottomButtonY + buttonHeight / 2f + pressOffsetY)
                }, ChartExtensions.ToShapeSettings(m_verticalScrollBar.m_buttonOptions.m_symbol), false, false, null, PointColoringTarget.Off);
            }
            if (m_verticalScrollBar.rdoImage_BackgroundFill == null)
            {
                ElvaRo.RenderingDefinitions.ColorRD thumbColor1 = m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1;
                ElvaRo.RenderingDefinitions.ColorRD thumbColor2 = m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color2;
                bool thumbPressed = m_verticalScrollBar.m_eMouseOverItem == ScrollBarBase.MouseOverItem.eMouseOverScrollBox || m_verticalScrollBar.m_eInteraction == InteractionState.Selecting && m_verticalScrollBar.m_eScrollType == ScrollBarBase.ScrollAction.eScrollBoxScroll;
                if (thumbPressed)
                {
                    m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1 = thumbColor2;
                    m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color2 = thumbColor1;
                }
                engine.MakeShapeListDrawData(ref m_verticalScrollBar.rdoImage_BackgroundFill, new[]
                {
                new ElvaRo.RenderingDefinitions.PointFloat(thumbX + width / 2f, thumbY + thumbLength / 2)
                }, ChartExtensions.ToShapeSettings(m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape), false, false, null, PointColoringTarget.Off);
                if (thumbPressed)
                {
                    m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1 = thumbColor1;
                    m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color2 = thumbColor2;
                }
            }
            if (m_verticalScrollBar.m_bDrawKeyControlBorder)
            {
                engine.DrawWithDrawData(m_verticalScrollBar.rdoMesh);
            }
            center = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);
            rect = new ElvaRo.RenderingDefinitions.RectangleRD(left, top, width, height);
            m_Chart.DrawRectFillRotatedBordered(rect, center, m_verticalScrollBar.m_backgroundFill, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty, 0, m_verticalScrollBar.m_border.m_style, (float)m_verticalScrollBar.m_border.m_dWidth, m_verticalScrollBar.m_border.m_color1, m_verticalScrollBar.m_border.m_color2, false);
            oval = false;
            if (m_verticalScrollBar.m_buttonOptions.m_style == ScrollButtonStyle.Oval)
            {
                oval = true;
            }
            if (oval)
            {
                engine.EnableAntiAlias(true);
            }
            engine.DrawWithDrawData(m_verticalScrollBar.rdoLabel_Up);
            engine.DrawWithDrawData(m_verticalScrollBar.rdoLabel_Down);
            if (!oval)
            {
                engine.EnableAntiAlias(true);
            }
            engine.DrawWithDrawData(m_verticalScrollBar.rdoModel);
            engine.DrawWithDrawData(m_verticalScrollBar.rdoModelQuality);
            engine.EnableAntiAlias(false);
            if (thumbVisible)
            {
                if (m_verticalScrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval)
                {
                    engine.EnableAntiAlias(true);
                }
                engine.DrawWithDrawData(m_verticalScrollBar.rdoImage_BackgroundFill);
                if (m_verticalScrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval)
                {
                    engine.EnableAntiAlias(false);
                }
            }
            // Stores the final height, as clpmv stores the horizontal bar's width.
            m_verticalScrollBar.m_size.Height = height;
        }

        /// <summary>
        /// Virtual position setter; the base only stores the value, without notifying.
        /// </summary>
        internal virtual void wugeu(LegendBoxPosition position)
        {
            m_position = position;
        }

        /// <summary>
        /// Returns a contrasting shade: a colour with no channel at 255 is taken toward white by
        /// CalculateGradient with 50, one with any full channel toward black. Example: (200, 30,
        /// 30) goes toward white and (255, 0, 0) toward black.
        /// </summary>
        internal static ElvaRo.RenderingDefinitions.ColorRD
        xychw(ElvaRo.RenderingDefinitions.ColorRD color)
        {
            byte red = color.R, green = color.G, blue = color.B;
            if (red != 255 && green != 255 && blue != 255)
            {
                return color.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.White,
                50);
            }
            return color.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.Black,
            50);
        }
    }
}
