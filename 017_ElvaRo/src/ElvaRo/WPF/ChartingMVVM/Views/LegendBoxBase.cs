/*
 * Builds a chart legend box as a WPF dependency object: each public dependency property has a
 * change callback that copies the value into an internal field, a render-side color or font, or a
 * child node, and most callbacks then ask the chart to redraw. The constructor and deserialization
 * both set up the working state: default fonts, fill, shadow and offset, plus a pair of scroll
 * bars only while automatic sizing is off. Pointer input goes through
 * InteractiveDeviceStateChanged, which hit tests the borders and corners of the displayed
 * rectangle mtxfx and stores the hovered edge in mtxgk. While resizing, it shifts mtxgf/mtxge and
 * changes m_iWidth/m_iHeight by the pointer delta. Series title actions and check box changes are
 * raised as chart events, and handlers added before a chart exists wait in m_pendingHandlers until
 * SetSubNodeOwners sees the chart. mtxhd and mtvhc lay out and draw the horizontal and vertical
 * scroll bars inside the border of mtxfx.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.ChartingMVVM.Views
{
    /// <summary>
    /// LegendBox shows the series names and line/point styles in a box.
    /// </summary>
    [Serializable]
    [Description("LegendBox shows the series names and line/point styles in a box.")]
    public class LegendBoxBase : DraggableObject
    {
        internal bool m_bSkipDependencyPropertyChangedCallback;
        internal RectangleRD m_borderRect = RectangleRD.Empty;
        internal ColorRD m_colorCheckBox = ColorRD.White;
        internal ColorRD m_colorCheckMark = ColorRD.Black;
        internal ColorRD m_colorHighlightSeriesTitle = ColorRD.Yellow;
        internal ColorRD m_colorSeriesTitle = ColorRD.White;
        internal ColorRD m_colorUnits = ColorRD.White;
        internal int m_iLegendBoxCheckBoxBorderWidth = 1;
        internal int m_iLegendBoxCheckBoxSize = 15;
        // Legend icon size, read by the legend layout (LegendBoxLayoutCalculator/Utils) and the chart: 20 px.
        internal int m_iIconSizeWidth = 20;
        internal int m_iIconSizeHeight = 20;
        #region Enums

        /// <summary>Scroll bar visibility for LegendBox</summary>
        public enum LegendBoxScrollBarVisibility : int
        {
            /// <summary>No scroll bars</summary>
            None = 0,
            /// <summary>Only horizontal scroll bar</summary>
            Horizontal = 1,
            /// <summary>Only vertical scroll bar</summary>
            Vertical = 2,
            /// <summary>Both scroll bars</summary>
            Both = 3
        }

        /// <summary>Check mark style of the legend box check boxes (CheckMarkStyleProperty's default is
        /// the only member that code names).</summary>
        public enum CheckmarkStyle
        {
            /// <summary>The default check mark</summary>
            Normal
        }

        /// <summary>Constant defining minimum width</summary>
        internal static readonly int MinWidth = 50; // pixel
        /// <summary>Constant defining minimum height</summary>
        internal static readonly int MinHeight = 25; // pixel
        /// <summary>
        /// The window resize frame border sizes from SystemParameters, truncated to whole pixels,
        /// widen the area that counts as over the box. IsPositionOver and the edge hit test in
        /// InteractiveDeviceStateChanged both add them outside mtxfx, so a border can be grabbed
        /// slightly outside the drawn box. These are static initializers, so they are read once,
        /// and a later change to the system setting is not picked up.
        /// </summary>
        private static int OutsidePixelMarginHorizontal = (int)SystemParameters.ResizeFrameVerticalBorderWidth;
        private static int OutsidePixelMarginVertical = (int)SystemParameters.ResizeFrameHorizontalBorderHeight;

        /// <summary>Enumeration for over positions or handle.</summary>
        internal enum woamt
        {
            /// <summary>Do not resize.</summary>
            mtrbe = 0,
            /// <summary>Left border.</summary>
            mtrvs = 1,
            /// <summary>Top border.</summary>
            mtrvt = 2,
            /// <summary>Right border.</summary>
            mtsis = 3,
            /// <summary>Bottom border.</summary>
            mtxcd = 4,
            /// <summary>Left top corner.</summary>
            mtxig = 5,
            /// <summary>Right top corner.</summary>
            mtxih = 6,
            /// <summary>Left bottom corner.</summary>
            mtxii = 7,
            /// <summary>Right bottom corner.</summary>
            mtrdf = 8
        }
        #endregion

        #region Public events
        /// <summary>Occurs when a user interactive device is pressed down on a series title.</summary>
        [field: NonSerialized]
        [Description("Occurs when a user interactive device is pressed down on a series title.")]
        public static RoutedEvent SeriesTitleMouseDownEvent = EventManager.RegisterRoutedEvent(global::jjkxj.mudtt(35089), RoutingStrategy.Bubble, typeof(SeriesTitleUserActionEventHandler), typeof(LegendBoxBase));
        /// <summary>Occurs when a user interactive device button is released over a series title.</summary>
        [field: NonSerialized]
        [Description("Occurs when a user interactive device button is released over a series title.")]
        public static RoutedEvent SeriesTitleMouseUpEvent = EventManager.RegisterRoutedEvent(global::jjkxj.mudtt(35250), RoutingStrategy.Bubble, typeof(SeriesTitleUserActionEventHandler), typeof(LegendBoxBase));
        /// <summary>Occurs when a user interactive device button is clicked on a series title.</summary>
        [field: NonSerialized]
        [Description("Occurs when a user interactive device button is clicked on a series title.")]
        public static RoutedEvent SeriesTitleMouseClickEvent = EventManager.RegisterRoutedEvent(global::jjkxj.mudtt(35318), RoutingStrategy.Bubble, typeof(SeriesTitleUserActionEventHandler), typeof(LegendBoxBase));
        /// <summary>Occurs when a mouse button is double-clicked on a series title.</summary>
        [field: NonSerialized]
        [Description("Occurs when a mouse button is double-clicked on a series title.")]
        public static RoutedEvent SeriesTitleMouseDoubleClickEvent = EventManager.RegisterRoutedEvent(global::jjkxj.mudtt(35292), RoutingStrategy.Bubble, typeof(SeriesTitleUserActionEventHandler), typeof(LegendBoxBase));

        /// <summary>The delegate to use for handlers that receive the CheckBoxStateChanged event.</summary>
        [Description("The delegate to use for handlers that receive the CheckBoxStateChanged event.")]
        public delegate void CheckBoxStateChangedHandler(object sender, CheckBoxStateChangedEventArgs e);

        /// <summary>The delegate to use for handlers that receive the SeriesTitleMouseAction event.</summary>
        [Description("The delegate to use for handlers that receive the SeriesTitleMouseAction event.")]
        public delegate void SeriesTitleUserActionEventHandler(object sender, SeriesTitleUserActionEventArgs e);

        /// <summary>Event occurs when the state of a series title check box has changed.</summary>
        [field: NonSerialized]
        [Description("Occurs when the state of a series title check box has changed.")]
        public virtual event CheckBoxStateChangedHandler CheckBoxStateChanged;

        /// <summary>Occurs when a user interactive device button is clicked, pressed down, or released over a LegendBox series title or when the mouse is doubleclicked.</summary>
        [Description("Occurs when a mouse button is clicked, pressed down, or released over a LegendBox series title or when the mouse is doubleclicked.")]
        public event RoutedEventHandler SeriesTitleMouseClick
        {
            // Before a chart is attached, handlers are queued in m_pendingHandlers. anglb passes
            // the queue the new chart when the owner changes.
            add
            {
                // Where the handler goes depends on m_chart at the moment of subscription. Once a
                // chart is attached, the handler goes straight into the chart's routed event store
                // under SeriesTitleMouseClickEvent, which is the event mtxha raises for
                // ButtonClicked.
                if (m_chart != null)
                {
                    m_chart.AddHandler(SeriesTitleMouseClickEvent, value);
                }
                else
                {
                    // The handler is held in m_pendingHandlers under the routed event it belongs
                    // to. SetSubNodeOwners later hands the holder the chart through mtwpk, and
                    // Dispose hands it the chart through mtwpl before disposing the holder.
                    m_pendingHandlers.mtsgx(SeriesTitleMouseClickEvent, value);
                }
            }
            remove
            {
                if (m_chart != null)
                {
                    m_chart.RemoveHandler(SeriesTitleMouseClickEvent, value);
                }
                else
                {
                    m_pendingHandlers.mtwpj(SeriesTitleMouseClickEvent, value);
                }
            }
        }

        /// <summary>Occurs when a mouse button is clicked, pressed down, or released over a LegendBox series title or when the mouse is doubleclicked.</summary>
        [Description("Occurs when a mouse button is clicked, pressed down, or released over a LegendBox series title or when the mouse is doubleclicked.")]
        public event RoutedEventHandler SeriesTitleMouseUp
        {
            // Uses the same routing as SeriesTitleMouseClick, under SeriesTitleMouseUpEvent: the
            // handler goes directly to the chart when one is attached, otherwise into
            // m_pendingHandlers. mtxha raises this event for ButtonUp device events.
            add
            {
                if (m_chart != null)
                {
                    m_chart.AddHandler(SeriesTitleMouseUpEvent, value);
                }
                else
                {
                    m_pendingHandlers.mtsgx(SeriesTitleMouseUpEvent, value);
                }
            }
            remove
            {
                if (m_chart != null)
                {
                    m_chart.RemoveHandler(SeriesTitleMouseUpEvent, value);
                }
            }
        }

        /// <summary>Occurs when a mouse button is clicked, pressed down, or released over a LegendBox series title or when the mouse is doubleclicked.</summary>
        [Description("Occurs when a mouse button is clicked, pressed down, or released over a LegendBox series title or when the mouse is doubleclicked.")]
        public event RoutedEventHandler SeriesTitleMouseDoubleClick
        {
            // Uses the same routing as SeriesTitleMouseClick, under
            // SeriesTitleMouseDoubleClickEvent, which mtxha raises for ButtonDoubleClicked device
            // events.
            add
            {
                if (m_chart != null)
                {
                    m_chart.AddHandler(SeriesTitleMouseDoubleClickEvent, value);
                }
                else
                {
                    m_pendingHandlers.mtsgx(SeriesTitleMouseDoubleClickEvent, value);
                }
            }
            remove
            {
                if (m_chart != null)
                {
                    m_chart.RemoveHandler(SeriesTitleMouseDoubleClickEvent, value);
                }
            }
        }

        /// <summary>Occurs when a user interactive device is pressed down on a LegendBox series title.</summary>
        [Description("Occurs when a user interactive device is pressed down on a LegendBox series title.")]
        public event RoutedEventHandler SeriesTitleMouseDown
        {
            // Uses the same routing as SeriesTitleMouseClick, under SeriesTitleMouseDownEvent,
            // which mtxha raises for ButtonDown device events.
            add
            {
                if (m_chart != null)
                {
                    m_chart.AddHandler(SeriesTitleMouseDownEvent, value);
                }
                else
                {
                    m_pendingHandlers.mtsgx(SeriesTitleMouseDownEvent, value);
                }
            }
            remove
            {
                if (m_chart != null)
                {
                    m_chart.RemoveHandler(SeriesTitleMouseDownEvent, value);
                }
            }
        }
        #endregion

        #region Dependency property definitions

        /// <summary>
        /// Each registration pairs a default value with a static change callback defined further
        /// down. The callbacks copy the new value into a backing field or render-side copy and then
        /// ask the chart to redraw. VisibleProperty defaults to true, and its callback mtuhs writes
        /// m_bVisible.
        /// </summary>
        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register(global::jjkxj.mudtt(34872), typeof(bool), typeof(LegendBoxBase), new PropertyMetadata(true, new PropertyChangedCallback(mtuhs)));
        public static readonly DependencyProperty CheckMarkStyleProperty = DependencyProperty.Register(global::jjkxj.mudtt(34864), typeof(CheckmarkStyle), typeof(LegendBoxBase), new PropertyMetadata(CheckmarkStyle.Normal, new PropertyChangedCallback(mtxhh)));
        public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register(global::jjkxj.mudtt(34831), typeof(PointIntXY), typeof(LegendBoxBase), new PropertyMetadata(null, new PropertyChangedCallback(mtuif)));
        /// <summary>
        /// Registered through ChartNode.RegisterDependencyProperty so that it can carry the
        /// coercion LayoutCoerceValue. While AutoSize is off, HorizontalRowSpan and
        /// VerticalColumnSpan are coerced to Horizontal and Vertical before mtxhj stores the value.
        /// </summary>
        public static readonly DependencyProperty LayoutProperty = ChartNode.RegisterDependencyProperty<LegendBoxLayout, LegendBoxBase>(global::jjkxj.mudtt(34822), LegendBoxLayout.Horizontal, new PropertyChangedCallback(mtxhj), new ChartNode.CoerceValueDelegate(LayoutCoerceValue), null);
        public static readonly DependencyProperty ShowCheckboxesProperty = DependencyProperty.Register(global::jjkxj.mudtt(34845), typeof(bool), typeof(LegendBoxBase), new PropertyMetadata(true, new PropertyChangedCallback(mtxhk)));
        public static readonly DependencyProperty CheckBoxColorProperty = DependencyProperty.Register(global::jjkxj.mudtt(34924), typeof(Color), typeof(LegendBoxBase), new PropertyMetadata(DefaultColors.LegendBoxCheckBox, new PropertyChangedCallback(mtxhn)));
        /// <summary>
        /// The default of 3 matches the initial value of mtxfy, which mtxho keeps in step with this
        /// property and OnDeserialized resets to 3.
        /// </summary>
        public static readonly DependencyProperty CheckBoxBorderWidthProperty = DependencyProperty.Register(global::jjkxj.mudtt(34938), typeof(int), typeof(LegendBoxBase), new PropertyMetadata(3, new PropertyChangedCallback(mtxho)));
        /// <summary>
        /// The coercion mtxhm clamps negative sizes to 0. The default 15 equals the initial
        /// m_iLegendBoxCheckBoxSizeBase and mtxgo.
        /// </summary>
        public static readonly DependencyProperty CheckBoxSizeProperty = ChartNode.RegisterDependencyProperty<int, LegendBoxBase>(global::jjkxj.mudtt(34894), 15, new PropertyChangedCallback(mtxhl), new ChartNode.CoerceValueDelegate(mtxhm), null);
        public static readonly DependencyProperty CheckMarkColorProperty = DependencyProperty.Register(global::jjkxj.mudtt(34907), typeof(Color), typeof(LegendBoxBase), new PropertyMetadata(DefaultColors.LegendBoxCheckMark, new PropertyChangedCallback(mtxhp)));
        /// <summary>
        /// The three font properties default to null in their metadata. Initialize replaces that
        /// with default fonts through WPFSeriesTitleFont, WPFUnitsFont and WPFValueFont, so a newly
        /// built box has all three fonts set.
        /// </summary>
        public static readonly DependencyProperty SeriesTitleFontProperty = DependencyProperty.Register(global::jjkxj.mudtt(34986), typeof(WpfFont), typeof(LegendBoxBase), new PropertyMetadata(null, new PropertyChangedCallback(mtxhq)));
        public static readonly DependencyProperty SeriesTitleColorProperty = DependencyProperty.Register(global::jjkxj.mudtt(35002), typeof(Color), typeof(LegendBoxBase), new PropertyMetadata(DefaultColors.LegendBoxText, new PropertyChangedCallback(mtxhr)));
        public static readonly DependencyProperty ValueLabelFontProperty = DependencyProperty.Register(global::jjkxj.mudtt(34955), typeof(WpfFont), typeof(LegendBoxBase), new PropertyMetadata(null, new PropertyChangedCallback(mtxhs)));
        public static readonly DependencyProperty ValueLabelColorProperty = DependencyProperty.Register(global::jjkxj.mudtt(34970), typeof(Color), typeof(LegendBoxBase), new PropertyMetadata(DefaultColors.LegendBoxText, new PropertyChangedCallback(mtxht)));
        public static readonly DependencyProperty UnitsFontProperty = DependencyProperty.Register(global::jjkxj.mudtt(35050), typeof(WpfFont), typeof(LegendBoxBase), new PropertyMetadata(null, new PropertyChangedCallback(mtxhu)));
        public static readonly DependencyProperty UnitsColorProperty = DependencyProperty.Register(global::jjkxj.mudtt(35044), typeof(Color), typeof(LegendBoxBase), new PropertyMetadata(DefaultColors.LegendBoxText, new PropertyChangedCallback(mtxhv)));
        public static readonly DependencyProperty UseSeriesTitlesColorsProperty = DependencyProperty.Register(global::jjkxj.mudtt(35071), typeof(bool), typeof(LegendBoxBase), new PropertyMetadata(false, new PropertyChangedCallback(mtxhw)));
        /// <summary>
        /// Fill and Shadow also default to null in metadata. CreateFill and CreateShadow install
        /// concrete instances during Initialize, and again whenever the property is later set to
        /// null.
        /// </summary>
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register(global::jjkxj.mudtt(35013), typeof(Fill), typeof(LegendBoxBase), new PropertyMetadata(null, new PropertyChangedCallback(mtxhx)));
        public static readonly DependencyProperty ShadowProperty = DependencyProperty.Register(global::jjkxj.mudtt(35034), typeof(Shadow), typeof(LegendBoxBase), new PropertyMetadata(null, new PropertyChangedCallback(mtxhy)));
        /// <summary>
        /// The coercion mtwoy turns negative widths into 0, so -2 becomes 0. A width of 0 also
        /// turns off edge resizing, because the resize hit test runs only while m_iBorderWidth is
        /// above 0.
        /// </summary>
        public static readonly DependencyProperty BorderWidthProperty = ChartNode.RegisterDependencyProperty<int, LegendBoxBase>(global::jjkxj.mudtt(35025), 1, new PropertyChangedCallback(mtwoq), new ChartNode.CoerceValueDelegate(mtwoy), null);
        public static readonly DependencyProperty BorderColorProperty = DependencyProperty.Register(global::jjkxj.mudtt(35629), typeof(Color), typeof(LegendBoxBase), new PropertyMetadata(DefaultColors.LegendBoxBorder, new PropertyChangedCallback(mtwos)));
        public static readonly DependencyProperty MoveFromSeriesTitleProperty = DependencyProperty.Register(global::jjkxj.mudtt(35641), typeof(bool), typeof(LegendBoxBase), new PropertyMetadata(true, new PropertyChangedCallback(mtxhz)));
        public static readonly DependencyProperty ShowIconsProperty = DependencyProperty.Register(global::jjkxj.mudtt(35703), typeof(bool), typeof(LegendBoxBase), new PropertyMetadata(true, new PropertyChangedCallback(mtxia)));
        public static readonly DependencyProperty HighlightSeriesOnTitleProperty = DependencyProperty.Register(global::jjkxj.mudtt(35649), typeof(bool), typeof(LegendBoxBase), new PropertyMetadata(true, new PropertyChangedCallback(mtxib)));
        public static readonly DependencyProperty HighlightSeriesTitleColorProperty = DependencyProperty.Register(global::jjkxj.mudtt(35827), typeof(Color), typeof(LegendBoxBase), new PropertyMetadata(DefaultColors.LegendBoxCategory, new PropertyChangedCallback(mtxic)));
        public static readonly DependencyProperty AllowResizeProperty = DependencyProperty.Register(global::jjkxj.mudtt(35805), typeof(bool), typeof(LegendBoxBase), new PropertyMetadata(true, new PropertyChangedCallback(mtxhf)));
        /// <summary>
        /// AutoSize starts true, so a new box has no scroll bars. Width and Height start at 0, and
        /// setting either one through its property turns AutoSize off.
        /// </summary>
        public static readonly DependencyProperty AutoSizeProperty = DependencyProperty.Register(global::jjkxj.mudtt(35369), typeof(bool), typeof(LegendBoxBase), new PropertyMetadata(true, new PropertyChangedCallback(mtwsn)));
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register(global::jjkxj.mudtt(35362), typeof(int), typeof(LegendBoxBase), new PropertyMetadata(0, new PropertyChangedCallback(mtucf)));
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register(global::jjkxj.mudtt(35384), typeof(int), typeof(LegendBoxBase), new PropertyMetadata(0, new PropertyChangedCallback(mtwon)));
        /// <summary>
        /// Unlike most callbacks here, OnScrollBarVisibilityChanged has no mtxgp guard and no
        /// equality check; it stores the value and invalidates.
        /// </summary>
        public static readonly DependencyProperty ScrollBarVisibilityProperty = DependencyProperty.Register(global::jjkxj.mudtt(35391), typeof(LegendBoxScrollBarVisibility), typeof(LegendBoxBase), new PropertyMetadata(LegendBoxScrollBarVisibility.Both, new PropertyChangedCallback(OnScrollBarVisibilityChanged)));

        #endregion

        #region Dependency Properties

        /// <summary>Gets or sets if legend box is visible. This is a dependency property.</summary>
        [Description("Gets or sets if legend box is visible. This is a dependency property.")]
        public bool Visible
        {
            get
            {
                return (bool)this.GetValue(VisibleProperty);
            }
            set
            {
                this.SetValue(VisibleProperty, value);
            }
        }

        /// <summary>Gets or sets LegendBox checkbox marker style. This is a dependency property.</summary>
        [Description("Gets or sets LegendBox checkbox marker style. This is a dependency property.")]
        public CheckmarkStyle CheckMarkStyle
        {
            get
            {
                return (CheckmarkStyle)this.GetValue(CheckMarkStyleProperty);
            }
            set
            {
                this.SetValue(CheckMarkStyleProperty, value);
            }
        }

        /// <summary>Gets or sets LegendBox checkbox border width. This is a dependency property.</summary>
        [Description("Gets or sets LegendBox checkbox border width. This is a dependency property.")]
        public int CheckBoxBorderWidth
        {
            get
            {
                return (int)this.GetValue(CheckBoxBorderWidthProperty);
            }
            set
            {
                this.SetValue(CheckBoxBorderWidthProperty, value);
            }
        }

        /// <summary>Gets or sets offset from location calculated by Position property. This is a dependency property.</summary>
        [Description("Gets or sets offset from location calculated by Position property. This is a dependency property.")]
        public PointIntXY Offset
        {
            get
            {
                return (PointIntXY)this.GetValue(OffsetProperty);
            }
            set
            {
                // Setting null does not leave the box without an offset: mtuif passes null to
                // SetOffset, which calls CreateOffset and installs a new (0,0) point owned by this
                // box.
                this.SetValue(OffsetProperty, value);
            }
        }

        /// <summary>Gets or sets layout. This is a dependency property.</summary>
        [Description("Gets or sets layout. This is a dependency property.")]
        public LegendBoxLayout Layout
        {
            get
            {
                return (LegendBoxLayout)this.GetValue(LayoutProperty);
            }
            set
            {
                // While AutoSize is off, a spanning layout assigned here is stored as its plain
                // counterpart, so reading the property back can return a different value than was
                // set.
                this.SetValue(LayoutProperty, value);
            }
        }

        /// <summary>Gets or sets if show checkboxes for selecting visibility of series. This is a dependency property.</summary>
        [Description("Gets or sets if show checkboxes for selecting visibility of series. This is a dependency property.")]
        public bool ShowCheckboxes
        {
            get
            {
                return (bool)this.GetValue(ShowCheckboxesProperty);
            }
            set
            {
                this.SetValue(ShowCheckboxesProperty, value);
            }
        }

        /// <summary>Gets or sets checkbox size in DPI. This is a dependency property.</summary>
        [Description("Gets or sets checkbox size in DPI. This is a dependency property.")]
        public int CheckBoxSize
        {
            get
            {
                return (int)this.GetValue(CheckBoxSizeProperty);
            }
            set
            {
                // The coerced value is written to both m_iLegendBoxCheckBoxSizeBase and mtxgo by
                // mtxhl, so a negative size ends up as 0 in both.
                this.SetValue(CheckBoxSizeProperty, value);
            }
        }

        /// <summary>Gets or sets checkbox color. This is a dependency property.</summary>
        [Description("Gets or sets checkbox color. This is a dependency property.")]
        public Color CheckBoxColor
        {
            get
            {
                return (Color)this.GetValue(CheckBoxColorProperty);
            }
            set
            {
                this.SetValue(CheckBoxColorProperty, value);
            }
        }

        /// <summary>Gets or sets checkbox mark color. This is a dependency property.</summary>
        [Description("Gets or sets checkbox mark color. This is a dependency property.")]
        public Color CheckMarkColor
        {
            get
            {
                return (Color)this.GetValue(CheckMarkColorProperty);
            }
            set
            {
                this.SetValue(CheckMarkColorProperty, value);
            }
        }

        /// <summary>Gets or sets series title font. This is a dependency property.</summary>
        [Description("Gets or sets series title font. This is a dependency property.")]
        public WpfFont SeriesTitleFont
        {
            get
            {
                return (WpfFont)this.GetValue(SeriesTitleFontProperty);
            }
            set
            {
                // The box takes over the font it is given. When a different instance is set, mtxhq
                // disposes the previously assigned WpfFont and rebuilds the shared rendering font
                // from the new one.
                this.SetValue(SeriesTitleFontProperty, value);
            }
        }

        /// <summary>Gets or sets series title color. This is a dependency property.</summary>
        [Description("Gets or sets series title color. This is a dependency property.")]
        public Color SeriesTitleColor
        {
            get
            {
                return (Color)this.GetValue(SeriesTitleColorProperty);
            }
            set
            {
                this.SetValue(SeriesTitleColorProperty, value);
            }
        }

        /// <summary>Gets or sets series value text font. This is a dependency property.</summary>
        [Description("Gets or sets series value text font. This is a dependency property.")]
        public WpfFont ValueLabelFont
        {
            get
            {
                return (WpfFont)this.GetValue(ValueLabelFontProperty);
            }
            set
            {
                this.SetValue(ValueLabelFontProperty, value);
            }
        }

        /// <summary>Gets or sets series value color. This is a dependency property.</summary>
        [Description("Gets or sets series value color. This is a dependency property.")]
        public Color ValueLabelColor
        {
            get
            {
                return (Color)this.GetValue(ValueLabelColorProperty);
            }
            set
            {
                this.SetValue(ValueLabelColorProperty, value);
            }
        }

        /// <summary>Gets or sets units text font. This is a dependency property.</summary>
        [Description("Gets or sets units text font. This is a dependency property.")]
        public WpfFont UnitsFont
        {
            get
            {
                return (WpfFont)this.GetValue(UnitsFontProperty);
            }
            set
            {
                this.SetValue(UnitsFontProperty, value);
            }
        }

        /// <summary>Gets or sets units text color. This is a dependency property.</summary>
        [Description("Gets or sets units text color. This is a dependency property.")]
        public Color UnitsColor
        {
            get
            {
                return (Color)this.GetValue(UnitsColorProperty);
            }
            set
            {
                this.SetValue(UnitsColorProperty, value);
            }
        }
        
        /// <summary>Gets or sets if use series title color. If false, uses Items color. This is a dependency property.</summary>
        [Description("Gets or sets if use series title color. If false, uses Items color. This is a dependency property.")]
        public bool UseSeriesTitlesColors
        {
            get
            {
                return (bool)this.GetValue(UseSeriesTitlesColorsProperty);
            }
            set
            {
                this.SetValue(UseSeriesTitlesColorsProperty, value);
            }
        }

        /// <summary>Gets or sets fill. This is a dependency property.</summary>
        [Description("Gets or sets fill. This is a dependency property.")]
        public Fill Fill
        {
            get
            {
                return (Fill)this.GetValue(FillProperty);
            }
            set
            {
                // A different Fill disposes the current one and is re-parented to this box. Null
                // installs a default legend fill through CreateFill. Setting the same instance
                // again does nothing.
                this.SetValue(FillProperty, value);
            }
        }

        /// <summary>Gets or sets shadow beneath the legend box. This is a dependency property.</summary>
        [Description("Gets or sets shadow beneath the legend box. This is a dependency property.")]
        public Shadow Shadow
        {
            get
            {
                return (Shadow)this.GetValue(ShadowProperty);
            }
            set
            {
                // Null installs a default shadow through CreateShadow: visible, offset 2 pixels
                // right and down, and drawn in the default shadow color.
                this.SetValue(ShadowProperty, value);
            }
        }

        /// <summary>Gets or sets border width. This is a dependency property.</summary>
        [Description("Gets or sets border width. This is a dependency property.")]
        public int BorderWidth
        {
            get
            {
                return (int)this.GetValue(BorderWidthProperty);
            }
            set
            {
                this.SetValue(BorderWidthProperty, value);
            }
        }

        /// <summary>Gets or sets border color. This is a dependency property.</summary>
        [Description("Gets or sets border color. This is a dependency property.")]
        public Color BorderColor
        {
            get
            {
                return (Color)this.GetValue(BorderColorProperty);
            }
            set
            {
                this.SetValue(BorderColorProperty, value);
            }
        }

        /// <summary>Gets or sets if allow legendbox moving from series title, which prevents sending messages from the series title clicks. This is a dependency property.</summary>
        [Description("Gets or sets if allow legendbox moving from series title, which prevents sending messages from the series title clicks. This is a dependency property.")]
        public bool MoveFromSeriesTitle
        {
            get
            {
                return (bool)this.GetValue(MoveFromSeriesTitleProperty);
            }
            set
            {
                // Its callback mtxhz stores the value in m_bMoveFromSeriesTitle without asking the
                // chart to redraw, unlike the other flags.
                this.SetValue(MoveFromSeriesTitleProperty, value);
            }
        }

        /// <summary>Gets or sets if show icons. This is a dependency property.</summary>
        [Description("Gets or sets if show icons. This is a dependency property.")]
        public bool ShowIcons
        {
            get
            {
                return (bool)this.GetValue(ShowIconsProperty);
            }
            set
            {
                this.SetValue(ShowIconsProperty, value);
            }
        }

        /// <summary>Highlight series, if user interactive device is over it or title on legendbox.</summary>
        [Description("Highlight series, if user interactive device is over it or title on legendbox.")]
        public bool HighlightSeriesOnTitle
        {
            get
            {
                return (bool)this.GetValue(HighlightSeriesOnTitleProperty);
            }
            set
            {
                this.SetValue(HighlightSeriesOnTitleProperty, value);
            }
        }

        /// <summary>Highlighted series title color on legend box.</summary>
        [Description("Highlighted series title color on legend box.")]
        public Color HighlightSeriesTitleColor
        {
            get
            {
                return (Color)this.GetValue(HighlightSeriesTitleColorProperty);
            }
            set
            {
                this.SetValue(HighlightSeriesTitleColorProperty, value);
            }
        }

        /// <summary>Gets or sets the width of the legend box. This is a dependency property.</summary>
        [Description("Gets or sets the width of the legend box. This is a dependency property.")]
        public int Width
        {
            get
            {
                return (int)this.GetValue(WidthProperty);
            }
            set
            {
                // Setting a width here also turns AutoSize off, which creates the scroll bars, and
                // sets mtxgi; see mtucf.
                this.SetValue(WidthProperty, value);
            }
        }

        /// <summary>Gets or sets the height of the legend box. This is a dependency property.</summary>
        [Description("Gets or sets the height of the legend box. This is a dependency property.")]
        public int Height
        {
            get
            {
                return (int)this.GetValue(HeightProperty);
            }
            set
            {
                // Works like Width but for the height: it writes m_iHeight, sets mtxgj and turns
                // AutoSize off; see mtwon.
                this.SetValue(HeightProperty, value);
            }
        }

        /// <summary>Scroll bar visibility setting</summary>
        [Description("Scroll bar visibility setting")]
        public LegendBoxScrollBarVisibility ScrollBarVisibility
        {
            get
            {
                return (LegendBoxScrollBarVisibility)this.GetValue(ScrollBarVisibilityProperty);
            }
            set
            {
                this.SetValue(ScrollBarVisibilityProperty, value);
            }
        }

        /// <summary>Gets or sets whether the legend box can be resized by user interactive device. This is a dependency property.</summary>
        [Description("Gets or sets whether the legend box can be resized by user interactive device. This is a dependency property.")]
        public bool AllowResize
        {
            get
            {
                return (bool)this.GetValue(AllowResizeProperty);
            }
            set
            {
                // When false, InteractiveDeviceStateChanged leaves mtxgk at mtrbe. No resize
                // cursor is then shown, and dragging an edge cannot resize the box.
                this.SetValue(AllowResizeProperty, value);
            }
        }

        /// <summary>Gets or sets whether the legend box resizes itself. This is a dependency property.</summary>
        [Description("Gets or sets whether the legend box resizes itself. This is a dependency property.")]
        public bool AutoSize
        {
            get
            {
                return (bool)this.GetValue(AutoSizeProperty);
            }
            set
            {
                // Turning this off creates scroll bars and rewrites spanning layouts to plain
                // ones; turning it on disposes the scroll bars. See mtwsn.
                this.SetValue(AutoSizeProperty, value);
            }
        }

        #endregion
        #region Member variables

        #region Serializable

        /// <summary>Offset from the default coordinates.</summary>
        internal PointIntXY m_offset;
        /// <summary>This property defines how legend box presents series. This is a dependency property.</summary>
        internal LegendBoxLayout m_layout;
        /// <summary>This defines that how we use title color in legend box.</summary>
        internal bool m_bUseSeriesTitlesColors;
        /// <summary>Fill information.</summary>
        internal Fill m_fill;
        /// <summary>Shadow information.</summary>
        internal Shadow m_shadow;
        /// <summary>Horizontal scrollbar.</summary>
        internal HorizontalScrollBar m_horizontalScrollBar;
        /// <summary>Vertical scrollbar.</summary>
        internal VerticalScrollBar m_verticalScrollBar;
        /// <summary>Height of legendbox.</summary>
        internal int m_iHeight;
        /// <summary>Width of legendbox.</summary>
        internal int m_iWidth;

        /// <summary>Color definition for wpf user interface.</summary>
        internal Color m_colorHighlightSeriesTitleUI;
        /// <summary>Color definition for wpf user interface.</summary>
        internal Color m_colorBorderUI;
        /// <summary>Color definition for wpf user interface.</summary>
        internal Color m_colorCheckBoxUI;
        /// <summary>Color definition for wpf user interface.</summary>
        internal Color m_colorCheckMarkUI;
        /// <summary>Color definition for wpf user interface.</summary>
        internal Color m_colorSeriesTitleUI;
        /// <summary>Color definition for wpf user interface.</summary>
        internal Color m_colorSeriesValueUI;
        /// <summary>Color definition for wpf user interface.</summary>
        internal Color m_colorUnitsUI;
        /// <summary>Keeps track of the area that legend box displays.</summary>
        [NonSerialized] internal RectangleRD mtxfx;
        /// <summary>Check mark style.</summary>
        internal CheckmarkStyle m_checkMarkStyle;

        /// <summary>Legend box position.</summary>
        internal LegendBoxPosition m_position = LegendBoxPosition.BottomRight;
        /// <summary>Defines if checkboxes are shown.</summary>
        internal bool m_bShowCheckboxes = true;
        /// <summary>Border width.</summary>
        internal int m_iBorderWidth = 1;
        /// <summary>
        /// These are the backing fields for MoveFromSeriesTitle, ShowIcons, HighlightSeriesOnTitle,
        /// ScrollBarVisibility, AutoSize and AllowResize, written by their property callbacks. Each
        /// initial value matches the registered default, so the fields and properties agree before
        /// any callback has run.
        /// </summary>
        internal bool m_bMoveFromSeriesTitle = true;
        internal bool m_bShowIcons = true;
        internal bool m_bHighlightSeriesWhenMouseOverTitle = true;
        internal LegendBoxScrollBarVisibility m_scrollBarVisibility = LegendBoxScrollBarVisibility.Both;
        internal bool m_bAutoSize = true;
        internal bool m_bAllowMouseResize = true;
        /// <summary>Checkbox size in pixels.</summary>
        internal int m_iLegendBoxCheckBoxSizeBase = 15;
        #endregion

        #region Non-Serializable
        /// <summary>
        /// Holds routed event handlers subscribed while no chart is attached. Dispose clears it,
        /// and OnDeserialized creates a new one because non-serialized fields come back empty.
        /// </summary>
        [NonSerialized] private global::jjktt m_pendingHandlers = new global::jjktt();

        /// <summary>
        /// These are render-side copies of the highlight, border, check box, check mark, series
        /// title, value and units colors. Each matching color callback updates the UI color and its
        /// copy together through ChartTools.SetColorAndUpdateColorRD. OnDeserialized rebuilds the
        /// copies from the serialized UI colors. mtwny also colors the scroll bar borders, buttons
        /// and thumbs.
        /// </summary>
        [NonSerialized] internal ColorRD mtxfr = ColorRD.Yellow;

        [NonSerialized] internal ColorRD mtwny = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.LegendBoxBorder);
        [NonSerialized] internal ColorRD mtxfs = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.LegendBoxCheckBox);
        [NonSerialized] internal ColorRD mtxft = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.LegendBoxCheckMark);
        [NonSerialized] internal ColorRD mtxfu = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.LegendBoxText);
        [NonSerialized] internal ColorRD mtxfv = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.LegendBoxText);
        [NonSerialized] internal ColorRD mtxfw = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.LegendBoxText);

        /// <summary>Checkbox border width.</summary>
        [NonSerialized] internal int mtxfy = 3;
        /// <summary>Minimum width.</summary>
        [NonSerialized] internal int mtxfz = 20;
        /// <summary>Minimum height.</summary>
        [NonSerialized] internal int mtxga = 20;
        /// <summary>Size of the checkbox.</summary>
        [NonSerialized] internal int mtxgo = 15;

        /// <summary>
        /// The item whose check state mtxgz reports. It may be an XY, 3D or polar series, a polar
        /// sector, or a 3D pie slice.
        /// </summary>
        [NonSerialized] internal object mtxgb;
        /// <summary>
        /// The item passed as Series in the SeriesTitleUserActionEventArgs that mtxha raises.
        /// </summary>
        [NonSerialized] internal object mtxgc;
        // Series under the pointer, and whether the box must be drawn again (LegendBoxObject reads them).
        [NonSerialized] internal object m_obj;
        // The entry pressed last (written by LegendBoxObject's legend hit tests).
        [NonSerialized] internal object m_objMouseDown;
        [NonSerialized] internal bool m_bNeedRedraw;
        /// <summary>Rendered bounds of the legend box.</summary>
        [NonSerialized] internal RectangleXY mtxgd;
        /// <summary>
        /// mtxge and mtxgf hold the box's Y and X. SetItemDragPosition copies them from mtxfx, and
        /// ChildPropertyChanged copies them from m_offset after a user drag. A resize from the left
        /// or top edge shifts them by the pointer delta.
        /// </summary>
        [NonSerialized] internal int mtxge;
        [NonSerialized] internal int mtxgf;
        [NonSerialized] internal int mtxgg;
        [NonSerialized] internal int mtxgh;
        /// <summary>
        /// mtxgi and mtxgj are set to true when Width or Height is assigned through its property.
        /// </summary>
        [NonSerialized] internal bool mtxgi;
        [NonSerialized] internal bool mtxgj;
        /// <summary>Border or corner being hovered or resized.</summary>
        [NonSerialized] internal woamt mtxgk;
        /// <summary>Stores the previous <code>X</code> value of the legend box for resizing calculations.</summary>
        [NonSerialized] private int m_iPreviousX;
        /// <summary>Stores the previous <code>Y</code> value of the legend box for resizing calculations.</summary>
        [NonSerialized] private int m_iPreviousY;
        [NonSerialized] internal bool mtxgn;
        /// <summary>
        /// While true, the AutoSize, AllowResize, Width, Height, position, offset and layout
        /// callbacks return at once and leave the box unchanged.
        /// </summary>
        [NonSerialized] internal bool mtxgp;
        #endregion
        #endregion

        #region Constructors

        /// <summary>Default constructor.</summary>
        public LegendBoxBase()
            : this(null)
        {
        }

        /// <summary>Constructor.</summary>
        /// <param name="owner"></param>
        public LegendBoxBase(IChartNode owner)
            : base(owner)
        {
            // mtxgo is seeded from the base check box size before Initialize runs; OnDeserialized
            // repeats the same assignment.
            mtxgo = m_iLegendBoxCheckBoxSizeBase;
            Initialize();
        }
        #endregion

        #region Initialize (override base class)

        /// <summary>
        /// Sets up the default drawing state: fonts first, then fill, shadow and offset, then
        /// optional scroll bars, and last the colors. SetSubNodeOwners also calls this when m_fill
        /// is null.
        /// </summary>
        private void Initialize()
        {
            {
                #region Fonts

                WPFSeriesTitleFont();
                WPFUnitsFont();
                WPFValueFont();

                #endregion

                // CreateFill has to run before mtxgr, because the scroll bar arrow symbols take
                // m_fill.m_colorGradient as their color; with no fill that read would fail.
                CreateFill();
                CreateShadow();
                CreateOffset();
            }

            // Scroll bars exist only for fixed-size boxes. With the field default m_bAutoSize =
            // true, none are created here.
            if (!m_bAutoSize)
            {
                mtxgr();
            }

            // The render colors are first converted into the UI color fields and then pushed as
            // current property values. Each color callback returns when its UI field already
            // equals the new value, so these SetCurrentValue calls update the properties without a
            // second conversion or a redraw.
            m_colorHighlightSeriesTitleUI = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(mtxfr);
            m_colorBorderUI = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(mtwny);
            m_colorCheckBoxUI = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(mtxfs);
            m_colorCheckMarkUI = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(mtxft);
            m_colorSeriesTitleUI = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(mtxfu);
            m_colorSeriesValueUI = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(mtxfv);
            m_colorUnitsUI = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(mtxfw);

            this.SetCurrentValue(HighlightSeriesTitleColorProperty, m_colorHighlightSeriesTitleUI);
            this.SetCurrentValue(BorderColorProperty, m_colorBorderUI);
            this.SetCurrentValue(CheckBoxColorProperty, m_colorCheckBoxUI);
            this.SetCurrentValue(CheckMarkColorProperty, m_colorCheckMarkUI);
            this.SetCurrentValue(SeriesTitleColorProperty, m_colorSeriesTitleUI);
            this.SetCurrentValue(ValueLabelColorProperty, m_colorSeriesValueUI);
            this.SetCurrentValue(UnitsColorProperty, m_colorUnitsUI);
        }

        /// <summary>
        /// Replaces any existing pair with new horizontal and vertical scroll bars, styled from the
        /// current border color mtwny and the fill gradient; m_fill must be non-null. Both bars get
        /// an 8 pixel thickness, a 1 pixel outer border, borderless solid buttons, 6x6 arrow
        /// symbols, a fixed-size solid thumb 6 pixels thick and a transparent track.
        /// </summary>
        internal void mtxgr()
        {
            DisposeScrollBars();

            m_horizontalScrollBar = new HorizontalScrollBar();
            m_horizontalScrollBar.m_size.Height = 8;
            m_horizontalScrollBar.m_border.m_style = BorderType.Outer;
            ChartTools.SetColorAndUpdateColorWPF(ref m_horizontalScrollBar.m_border.m_color1, mtwny, ref m_horizontalScrollBar.m_border.m_color1UI);
            ChartTools.SetColorAndUpdateColorWPF(ref m_horizontalScrollBar.m_border.m_color2, mtwny, ref m_horizontalScrollBar.m_border.m_color2UI);
            m_horizontalScrollBar.m_border.m_dWidth = 1;
            m_horizontalScrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth = 0d;
            m_horizontalScrollBar.m_buttonOptions.m_buttonShape.m_enumGradientFill = GradientFillPoint.Solid;
            ChartTools.SetColorAndUpdateColorWPF(ref m_horizontalScrollBar.m_buttonOptions.m_buttonShape.m_color1RD, mtwny, ref m_horizontalScrollBar.m_buttonOptions.m_buttonShape.m_color1UI);
            m_horizontalScrollBar.m_buttonOptions.m_symbol.m_dWidth = 6d;
            m_horizontalScrollBar.m_buttonOptions.m_symbol.m_dHeight = 6d;
            m_horizontalScrollBar.m_buttonOptions.m_symbol.m_enumGradientFill = GradientFillPoint.Solid;
            ChartTools.SetColorAndUpdateColorWPF(ref m_horizontalScrollBar.m_buttonOptions.m_symbol.m_color1RD, m_fill.m_colorGradient, ref m_horizontalScrollBar.m_buttonOptions.m_symbol.m_color1UI);
            m_horizontalScrollBar.m_scrollThumbOptions.m_bAutoSize = false;
            m_horizontalScrollBar.m_scrollThumbOptions.m_buttonShape.m_dBorderWidth = 0d;
            m_horizontalScrollBar.m_scrollThumbOptions.m_buttonShape.m_enumGradientFill = GradientFillPoint.Solid;
            ChartTools.SetColorAndUpdateColorWPF(ref m_horizontalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1RD, mtwny, ref m_horizontalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1UI);
            m_horizontalScrollBar.m_scrollThumbOptions.m_dHeight = 6;
            m_horizontalScrollBar.m_backgroundFill.m_enumGradientFillType = GradientFill.Solid;
            ChartTools.SetColorAndUpdateColorWPF(ref m_horizontalScrollBar.m_backgroundFill.m_color, ColorRD.Transparent, ref m_horizontalScrollBar.m_backgroundFill.m_colorUI);
            // Large change is set one above the maximum. mtxhd and mtvhc hide the thumb while
            // large change exceeds maximum minus minimum. For example, with minimum 0 and maximum
            // 10, large change 11 exceeds the range of 10, so the thumb stays hidden until those
            // values change.
            m_horizontalScrollBar.m_dLargeChange = m_horizontalScrollBar.m_dMaximum + 1;
            // Parenting the bar to this box makes anglb and change notification reach it.
            m_horizontalScrollBar.SetSubNodeOwners(this);

            m_verticalScrollBar = new VerticalScrollBar();
            m_verticalScrollBar.m_size.Width = 8;
            m_verticalScrollBar.m_border.m_style = BorderType.Outer;
            ChartTools.SetColorAndUpdateColorWPF(ref m_verticalScrollBar.m_border.m_color1, mtwny, ref m_verticalScrollBar.m_border.m_color1UI);
            ChartTools.SetColorAndUpdateColorWPF(ref m_verticalScrollBar.m_border.m_color2, mtwny, ref m_verticalScrollBar.m_border.m_color2UI);
            m_verticalScrollBar.m_border.m_dWidth = 1;
            m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth = 0d;
            m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_enumGradientFill = GradientFillPoint.Solid;
            ChartTools.SetColorAndUpdateColorWPF(ref m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color1RD, mtwny, ref m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color1UI);
            m_verticalScrollBar.m_buttonOptions.m_symbol.m_dWidth = 6d;
            m_verticalScrollBar.m_buttonOptions.m_symbol.m_dHeight = 6d;
            m_verticalScrollBar.m_buttonOptions.m_symbol.m_enumGradientFill = GradientFillPoint.Solid;
            ChartTools.SetColorAndUpdateColorWPF(ref m_verticalScrollBar.m_buttonOptions.m_symbol.m_color1RD, m_fill.m_colorGradient, ref m_verticalScrollBar.m_buttonOptions.m_symbol.m_color1UI);
            m_verticalScrollBar.m_scrollThumbOptions.m_bAutoSize = false;
            m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_dBorderWidth = 0d;
            m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_enumGradientFill = GradientFillPoint.Solid;
            ChartTools.SetColorAndUpdateColorWPF(ref m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1RD, mtwny, ref m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1UI);
            m_verticalScrollBar.m_scrollThumbOptions.m_dHeight = 6;
            m_verticalScrollBar.m_backgroundFill.m_enumGradientFillType = GradientFill.Solid;
            ChartTools.SetColorAndUpdateColorWPF(ref m_verticalScrollBar.m_backgroundFill.m_color, ColorRD.Transparent, ref m_verticalScrollBar.m_backgroundFill.m_colorUI);
            m_verticalScrollBar.m_dLargeChange = m_verticalScrollBar.m_dMaximum + 1;
            m_verticalScrollBar.SetSubNodeOwners(this);
        }

        /// <summary>
        /// Disposes and clears both bars. Null bars are skipped, so calling this again, or before
        /// any bars exist, does nothing more.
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
        /// Re-applies the border color mtwny and the fill gradient to the existing scroll bar parts
        /// without recreating the bars. ChildPropertyChanged calls it when the stored colors no
        /// longer match. A null bar is skipped.
        /// </summary>
        internal void mtxgt()
        {
            if (m_horizontalScrollBar != null)
            {
                ChartTools.SetColorAndUpdateColorWPF(ref m_horizontalScrollBar.m_border.m_color1, mtwny, ref m_horizontalScrollBar.m_border.m_color1UI);
                ChartTools.SetColorAndUpdateColorWPF(ref m_horizontalScrollBar.m_border.m_color2, mtwny, ref m_horizontalScrollBar.m_border.m_color2UI);
                ChartTools.SetColorAndUpdateColorWPF(ref m_horizontalScrollBar.m_buttonOptions.m_buttonShape.m_color1RD, mtwny, ref m_horizontalScrollBar.m_buttonOptions.m_buttonShape.m_color1UI);
                ChartTools.SetColorAndUpdateColorWPF(ref m_horizontalScrollBar.m_buttonOptions.m_symbol.m_color1RD, m_fill.m_colorGradient, ref m_horizontalScrollBar.m_buttonOptions.m_symbol.m_color1UI);
                ChartTools.SetColorAndUpdateColorWPF(ref m_horizontalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1RD, mtwny, ref m_horizontalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1UI);
            }

            if (m_verticalScrollBar != null)
            {
                ChartTools.SetColorAndUpdateColorWPF(ref m_verticalScrollBar.m_border.m_color1, mtwny, ref m_verticalScrollBar.m_border.m_color1UI);
                ChartTools.SetColorAndUpdateColorWPF(ref m_verticalScrollBar.m_border.m_color2, mtwny, ref m_verticalScrollBar.m_border.m_color2UI);
                ChartTools.SetColorAndUpdateColorWPF(ref m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color1RD, mtwny, ref m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color1UI);
                ChartTools.SetColorAndUpdateColorWPF(ref m_verticalScrollBar.m_buttonOptions.m_symbol.m_color1RD, m_fill.m_colorGradient, ref m_verticalScrollBar.m_buttonOptions.m_symbol.m_color1UI);
                ChartTools.SetColorAndUpdateColorWPF(ref m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1RD, mtwny, ref m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1UI);
            }
        }

        /// <summary>
        /// Replaces m_fill with a new Fill owned by this box in the default legend colors, sets its
        /// Color and GradientColor properties, and publishes it as FillProperty's current value.
        /// mtxhx then finds the same instance already in m_fill and returns, so SetFill is not run
        /// a second time.
        /// </summary>
        private void CreateFill()
        {
            if (m_fill != null)
            {
                m_fill.Dispose();
            }
            m_fill = new Fill(this);
            ChartTools.SetColorAndUpdateColorRD(ref m_fill.m_colorUI, DefaultColors.LegendBox, ref m_fill.m_color);
            ChartTools.SetColorAndUpdateColorRD(ref m_fill.m_colorGradientUI, DefaultColors.LegendBoxGradient, ref m_fill.m_colorGradient);
            m_fill.SetCurrentValue(Fill.ColorProperty, m_fill.m_colorUI);
            m_fill.SetCurrentValue(Fill.GradientColorProperty, m_fill.m_colorGradientUI);
            this.SetCurrentValue(FillProperty, m_fill);
        }

        /// <summary>
        /// Builds the default shadow: default shadow color, offset (2,2), visible. The values are
        /// written to both the fields and the shadow's own properties so that reads through either
        /// agree. Publishing it through ShadowProperty re-enters mtxhy, which finds the same
        /// instance and returns.
        /// </summary>
        private void CreateShadow()
        {
            if (m_shadow != null)
            {
                m_shadow.Dispose();
            }
            m_shadow = new Shadow(this);
            ChartTools.SetColorAndUpdateColorRD(ref m_shadow.m_colorUI, DefaultColors.LegendBoxShadow, ref m_shadow.m_color);
            m_shadow.m_offset.m_iX = 2;
            m_shadow.m_offset.m_iY = 2;
            m_shadow.m_bVisible = true;
            m_shadow.SetCurrentValue(Shadow.ColorProperty, m_shadow.m_colorUI);
            m_shadow.m_offset.SetCurrentValue(PointIntXY.XProperty, m_shadow.m_offset.m_iX);
            m_shadow.m_offset.SetCurrentValue(PointIntXY.YProperty, m_shadow.m_offset.m_iY);
            m_shadow.SetCurrentValue(Shadow.VisibleProperty, m_shadow.m_bVisible);
            this.SetCurrentValue(ShadowProperty, m_shadow);
        }

        /// <summary>Creates offset parameters.</summary>
        protected virtual void CreateOffset()
        {
            // Disposes the previous offset before replacing it with (0,0). SetCurrentValue then
            // re-enters mtuif, and its SetOffset call finds the same instance and returns.
            if (m_offset != null)
            {
                m_offset.Dispose();
            }
            m_offset = new PointIntXY(this, 0, 0);
            this.SetCurrentValue(OffsetProperty, m_offset);
        }

        /// <summary>
        /// The base answer is false; the method is virtual so derived legend boxes can return
        /// something else.
        /// </summary>
        internal virtual bool muegx()
        {
            return false;
        }

        protected override void Dispose(bool disposing)
        {
            // Child nodes are disposed only on the disposing path. If the chart reference is still
            // valid, m_pendingHandlers.mtwpl receives the chart before the holder itself is
            // disposed. On both paths the references are then cleared, so later use finds null
            // instead of disposed objects, and the base class finishes.
            if (disposing)
            {
                // Drawing parameters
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
                if (m_pendingHandlers != null)
                {
                    if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
                    {
                        m_pendingHandlers.mtwpl(m_chart);
                    }
                    m_pendingHandlers.Dispose();
                }
            }
            m_offset = null;
            m_shadow = null;
            m_fill = null;
            m_fontSeriesTitle = null;
            m_fontUnitsText = null;
            m_fontValueText = null;
            m_horizontalScrollBar = null;
            m_verticalScrollBar = null;
            m_pendingHandlers = null;
            base.Dispose(disposing);
        }
        #endregion

        #region SetDefaultDrawingParameters (override base class)

        /// <summary>
        /// Asks the owning view to free all cached legend box icon data. It does nothing when the
        /// owner is not a ViewBase. InteractiveDeviceStateChanged calls it after every resize step.
        /// </summary>
        internal void mtxgw()
        {
            if (m_owner is ViewBase)
            {
                (m_owner as ViewBase).FreeAllLegendBoxIconData();
            }
        }

        /// <summary>Frees the object's draw parameters.</summary>
        internal virtual void FreeDrawData()
        {
            // Disposes the fill's draw data holder; m_fill itself stays assigned.
            if (m_fill != null)
            {
                m_fill.Dispose();
            }
        }
        #endregion

        #region Property related methods

        #region Properties E to L

        /// <summary>
        /// Returns early for the same instance, so re-entry from CreateOffset's SetCurrentValue
        /// ends here. Otherwise it disposes the old offset, adopts the new one and re-parents it to
        /// this box. Null falls through to CreateOffset, which sets a (0,0) offset.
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
                m_offset.SetSubNodeOwners(this);
            }
            else
            {
                CreateOffset();
            }
        }

        /// <summary>
        /// Follows the same pattern as SetOffset: a repeated instance is ignored, the old fill is
        /// disposed, and a new fill is re-parented. Null falls back to CreateFill and its default
        /// legend colors.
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
                m_fill.SetSubNodeOwners(this);
            }
            else
            {
                CreateFill();
            }
        }

        /// <summary>
        /// Unlike SetFill and SetOffset, this has no same-instance check and does not dispose the
        /// previous shadow. mtxhy performs the equality check before calling it. Null falls back to
        /// CreateShadow.
        /// </summary>
        private void SetShadow(Shadow shadow)
        {
            m_shadow = shadow;
            if (m_shadow != null)
            {
                m_shadow.SetSubNodeOwners(this);
            }
            else
            {
                CreateShadow();
            }
        }
        #endregion

        #endregion

        #region Coordinate retreiving methods

        /// <summary>
        /// Defines cursor shape when it's hovering over this UI object.
        /// </summary>
        public override void SetProperCursor()
        {
            // With no hovered edge, the base cursor is used. Otherwise the edge decides the
            // cursor, but only in states where a resize can start or is running. In any other
            // state, such as Drag, the default cursor is shown even when an edge is recorded.
            if (mtxgk == woamt.mtrbe)
            {
                base.SetProperCursor();
            }
            else if (m_interactionState == UserInteractiveObject.InteractionState.IdleOver || m_interactionState == UserInteractiveObject.InteractionState.Resize || m_interactionState == UserInteractiveObject.InteractionState.Selecting || m_interactionState == UserInteractiveObject.InteractionState.Release || m_interactionState == UserInteractiveObject.InteractionState.Selected)
            {
                // Left and right edges give SizeWE, top and bottom give SizeNS, the top-left and
                // bottom-right corners give SizeNWSE, and the top-right and bottom-left corners
                // give SizeNESW.
                switch (mtxgk)
                {
                    case woamt.mtxcd:
                        SetChartCursor(MouseCursors.SizeNS);
                        break;

                    case woamt.mtxii:
                        SetChartCursor(MouseCursors.SizeNESW);
                        break;

                    case woamt.mtrdf:
                        SetChartCursor(MouseCursors.SizeNWSE);
                        break;

                    case woamt.mtrvs:
                        SetChartCursor(MouseCursors.SizeWE);
                        break;

                    case woamt.mtsis:
                        SetChartCursor(MouseCursors.SizeWE);
                        break;

                    case woamt.mtrvt:
                        SetChartCursor(MouseCursors.SizeNS);
                        break;

                    case woamt.mtxig:
                        SetChartCursor(MouseCursors.SizeNWSE);
                        break;

                    case woamt.mtxih:
                        SetChartCursor(MouseCursors.SizeNESW);
                        break;
                }
            }
            else
            {
                SetChartCursor(MouseCursors.Default);
            }
        }
        #endregion

        /// <summary>
        /// Reports the current check state of mtxgb: the visibility flag for series and polar
        /// sectors, the explode flag for a 3D pie slice, and false for any other type or null. It
        /// needs m_chart to be set, and returns whatever the chart's RaiseEvent reports.
        /// </summary>
        internal bool mtxgz()
        {
            bool checkedState = false;

            if (mtxgb is SeriesXY.SeriesBaseXY)
            {
                checkedState = ((SeriesXY.SeriesBaseXY)mtxgb).m_bVisible;
            }
            else if (mtxgb is Series3D.SeriesBase3D)
            {
                checkedState = ((Series3D.SeriesBase3D)mtxgb).m_bVisible;
            }
            else if (mtxgb is SeriesPolar.SeriesBasePolar)
            {
                checkedState = ((SeriesPolar.SeriesBasePolar)mtxgb).m_bVisible;
            }
            else if (mtxgb is SeriesPolar.Sector)
            {
                checkedState = ((SeriesPolar.Sector)mtxgb).m_bVisible;
            }
            else if (mtxgb is ViewPie3D.PieSlice)
            {
                // For pie slices the check box follows explode rather than visibility, so the
                // event reports whether the slice is pulled out.
                checkedState = ((ViewPie3D.PieSlice)mtxgb).m_bExplode;
            }

            CheckBoxStateChangedEventArgs eventArgs = new CheckBoxStateChangedEventArgs();
            eventArgs.IsChecked = checkedState;
            eventArgs.Series = mtxgb as UserInteractiveObject;

            // The event is raised through the chart with this box as sender and the new args. A
            // non-pie series appears as Series, and a type that is not a UserInteractiveObject
            // gives null there.
            return m_chart.RaiseEvent(CheckBoxStateChanged, new object[] { this, eventArgs });
        }

        /// <summary>
        /// Raises routed events when a SeriesName, Icon, or Lines is clicked.
        /// </summary>
        internal bool mtxha(UserInteractiveDeviceEventType eventType, UserInteractiveDeviceEventArgs args)
        {
            // Wheel and move events are not title actions; the method returns false for them and
            // raises nothing.
            if (eventType == UserInteractiveDeviceEventType.WheelScrolled || eventType == UserInteractiveDeviceEventType.Moved)
            {
                return false;
            }

            // The device args are kept on the object and wrapped together with mtxgc as the
            // series, so handlers can see both the pointer data and the entry that was hit.
            m_userInteractiveDeviceEventArgs = args;
            SeriesTitleUserActionEventArgs e = new SeriesTitleUserActionEventArgs();
            e.UserEventArguments = m_userInteractiveDeviceEventArgs;
            e.Series = mtxgc as UserInteractiveObject;

            // Each button event type maps to one routed event raised on the chart. The wrapper
            // travels in RoutedEventArgs.Source, so handlers read it from there.
            // m_bMouseEventHandled becomes true if either the routed event or the wrapped device
            // args were marked handled.
            if (eventType == UserInteractiveDeviceEventType.ButtonDown)
            {
                RoutedEventArgs eventArgs = new RoutedEventArgs(SeriesTitleMouseDownEvent);
                eventArgs.Source = e;
                m_chart.RaiseEvent(eventArgs);
                m_bMouseEventHandled = eventArgs.Handled || e.UserEventArguments.Handled;
                return true;
            }
            if (eventType == UserInteractiveDeviceEventType.ButtonClicked)
            {
                RoutedEventArgs eventArgs = new RoutedEventArgs(SeriesTitleMouseClickEvent);
                eventArgs.Source = e;
                m_chart.RaiseEvent(eventArgs);
                m_bMouseEventHandled = eventArgs.Handled || e.UserEventArguments.Handled;
                return true;
            }
            if (eventType == UserInteractiveDeviceEventType.ButtonUp)
            {
                RoutedEventArgs eventArgs = new RoutedEventArgs(SeriesTitleMouseUpEvent);
                eventArgs.Source = e;
                m_chart.RaiseEvent(eventArgs);
                m_bMouseEventHandled = eventArgs.Handled || e.UserEventArguments.Handled;
                return true;
            }
            else if (eventType == UserInteractiveDeviceEventType.ButtonDoubleClicked)
            {
                RoutedEventArgs eventArgs = new RoutedEventArgs(SeriesTitleMouseDoubleClickEvent);
                eventArgs.Source = e;
                m_chart.RaiseEvent(eventArgs);
                m_bMouseEventHandled = eventArgs.Handled || e.UserEventArguments.Handled;
                return true;
            }
            // Any other event type raises nothing and reports false.
            return false;
        }

        #region Mouse boolean stuff...

        /// <summary>Allows mouse cursor to set over box.</summary>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // With useDIP the coordinates are first converted to pixels, so that both sides of the
            // test use the same units as mtxfx.
            if (useDIP)
            {
                ConvertDIPsToPixels(ref x, ref y);
            }

            // The margins around the box allow resizing from just outside the border.
            if (x >= mtxfx.X - OutsidePixelMarginHorizontal && x <= mtxfx.Right + OutsidePixelMarginHorizontal && y >= mtxfx.Y - OutsidePixelMarginVertical && y <= mtxfx.Bottom + OutsidePixelMarginVertical)
            {
                return true;
            }

            return false;
        }
        #endregion

        #region Dragging overrides

        protected override void SetItemDragStartPosition()
        {
            // The drag starts from the box's drawn top-left in mtxfx with a zero pointer offset,
            // so the move is measured from where the box is shown and not from where the pointer
            // first went down.
            m_iDragStartItemPositionX = (int)mtxfx.Location.X;
            m_iDragStartItemPositionY = (int)mtxfx.Location.Y;
            m_iMouseMoveOffsetFromDownX = 0;
            m_iMouseMoveOffsetFromDownY = 0;
        }

        protected override void SetItemDragPosition(int x, int y, bool FinalPosition)
        {
            double dX = x;
            double dY = y;
            // mtwmu marks the box as placed by dragging. angla then copies the offset into the
            // position fields, and mtxhi clears the flag when leaving Manual position.
            m_bDraggedByUser = true;

            // Without a valid chart, the raw x and y stay as the stored value position.
            if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
            {
                AxisX axisX = m_axisX;
                AxisY axisY = m_axisY;

                // In an XY view, a missing axis falls back to the view's first X or Y axis.
                if (m_chart.m_chartType == ActiveView.ViewXY)
                {
                    ViewXY.ViewXY view = m_chart.m_viewXY;
                    if (axisX == null)
                    {
                        axisX = view.m_listXAxes != null ? view.m_listXAxes[0] : null;
                    }
                    if (axisY == null)
                    {
                        axisY = view.m_listYAxes != null ? view.m_listYAxes[0] : null;
                    }
                }
                else if (m_chart.m_chartType == ActiveView.ViewPolar)
                {
                    AxisPolar axisPolar = m_axisPolar;
                    if (axisPolar == null)
                    {
                        axisPolar = m_chart.m_viewPolar.m_listAxesPolar[0];
                    }
                    // Polar views convert the pointer position itself, using half the largest grid
                    // diameter as the radius.
                    axisPolar.CoordToValue(x, y, axisPolar.m_dGridDiameterMax / 2d, out dX, out dY, false);
                }

                // When both axes are known, the stored position is the box's top-left corner
                // converted to axis values, not the pointer. In a polar view this replaces the
                // polar result only if m_axisX and m_axisY are both set.
                if (axisX != null && axisY != null)
                {
                    axisX.CoordToValue((int)mtxfx.X, out dX, false, true);
                    axisY.CoordToValue((int)mtxfx.Y, out dY, true);
                }
            }

            // The value position is stored for the base dragging code, and mtxgf/mtxge are synced
            // to the drawn corner in mtxfx.
            m_pointMouseMoveValuePosition = new PointDouble2D(dX, dY);
            mtxgf = (int)mtxfx.X;
            mtxge = (int)mtxfx.Y;
        }
        #endregion

        internal void mtxhb(int x, int y, int width, int height)
        {
            // Stores the bounds the renderer last used; GetRenderedRect returns them unchanged.
            mtxgd.X = x;
            mtxgd.Y = y;
            mtxgd.Width = width;
            mtxgd.Height = height;
        }

        /// <summary>Gets the bounds of this legend box.</summary>
        public RectangleXY GetRenderedRect()
        {
            return mtxgd;
        }

        #region Serialization stuff

        /// <summary>Method, which is called after the object is deserialized.
        /// Does not call the method on base class.</summary>
        /// <param name="context">Streaming context.</param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Binary deserialization skips constructors and field initializers, so all
            // non-serialized state is rebuilt here. That covers the shared fonts (from the
            // serialized WpfFont refs), the hovered edge, the check box metrics, an empty mtxfx, a
            // new handler holder, and every render color (from its UI color).
            m_fontSeriesTitle = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(m_fontSeriesTitleRef);
            m_fontUnitsText = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(m_fontUnitsTextRef);
            m_fontValueText = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(m_fontValueTextRef);

            mtxgk = woamt.mtrbe;
            mtxfz = 20;
            mtxga = 20;
            mtxfy = 3;
            mtxgo = m_iLegendBoxCheckBoxSizeBase;
            mtxfx = default(RectangleRD);
            m_pendingHandlers = new global::jjktt();

            mtxfr = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorHighlightSeriesTitleUI);
            mtwny = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorBorderUI);
            mtxfs = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorCheckBoxUI);
            mtxft = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorCheckMarkUI);
            mtxfu = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorSeriesTitleUI);
            mtxfv = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorSeriesValueUI);
            mtxfw = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorUnitsUI);
        }
        #endregion

        #region Clone (override base class)

        internal override void ChildPropertyChanged(object source, object target, uint flags, string name)
        {
            if (m_owner != null)
            {
                // For fixed-size boxes the scroll bar colors are refreshed only when the fill
                // gradient or border color no longer matches what the horizontal bar holds. This
                // reads m_horizontalScrollBar, so it expects the bars to exist whenever AutoSize
                // is off.
                if (!m_bAutoSize)
                {
                    if ((m_fill.m_colorGradient != m_horizontalScrollBar.m_buttonOptions.m_symbol.m_color1RD || mtwny != m_horizontalScrollBar.m_border.m_color1))
                    {
                        mtxgt();
                    }
                }
                // After a user drag, the offset values become the box position in mtxgf/mtxge.
                if (m_bDraggedByUser)
                {
                    mtxgf = m_offset.X;
                    mtxge = m_offset.Y;
                }
            }
            // The change is passed on with this box as the source, whichever child raised it.
            base.ChildPropertyChanged(this, target, flags, name);
        }

        internal override bool SetSubNodeOwners(IChartNodeInt parent)
        {
            // The old chart is remembered so that m_pendingHandlers.mtwpk runs only when the chart
            // really changes to a non-null one.
            LightningChart previousChart = m_chart;
            bool changed = base.SetSubNodeOwners(parent);

            if (previousChart != m_chart && m_chart != null)
            {
                m_pendingHandlers.mtwpk(m_chart);
            }

            // A null fill means the drawing state is gone, for example after Dispose cleared it.
            // Initialize then rebuilds everything and the call reports a change.
            if (m_fill == null)
            {
                Initialize();
                changed = true;
            }
            else
            {
                // Each child is re-parented and the change flags are OR-ed, so one changed child
                // makes the whole call return true.
                changed |= m_fill.SetSubNodeOwners(this);
            }

            if (m_shadow != null)
            {
                changed |= m_shadow.SetSubNodeOwners(this);
            }

            if (m_offset != null)
            {
                changed |= m_offset.SetSubNodeOwners(this);
            }

            if (m_horizontalScrollBar != null)
            {
                changed |= m_horizontalScrollBar.SetSubNodeOwners(this);
            }

            if (m_verticalScrollBar != null)
            {
                changed |= m_verticalScrollBar.SetSubNodeOwners(this);
            }

            return changed;
        }
        #endregion

        #region ToString (override base class)

        /// <summary>Returns name of this object.</summary>
        public override string ToString()
        {
            // Returns an empty string.
            return string.Empty;
        }

        #endregion

        #region Drag handling

        /// <summary>
        /// Checks if the mouse's current location is on the legendbox's horizontal scroll bar.
        /// </summary>
        internal bool mtxhc(int x, int y)
        {
            // Tests a strip along the inside of the bottom border, starting inside the left
            // border. Its width is m_size.Width, which mtxhd sets to the last drawn bar width, and
            // its height is m_size.Height. Example: mtxfx at (100,50) sized 200x100, border 1, bar
            // 186x8 gives x from 101 to 287 and y from 141 to 149.
            if (m_horizontalScrollBar != null)
            {
                // This tests the horizontal scroll bar of the legend box...
                if (x >= mtxfx.X + m_iBorderWidth && x <= mtxfx.X + m_iBorderWidth + m_horizontalScrollBar.m_size.Width && y >= mtxfx.Y + mtxfx.Height - m_iBorderWidth - m_horizontalScrollBar.m_size.Height && y <= mtxfx.Y + mtxfx.Height - m_iBorderWidth)
                {
                    return true;
                }
            }
            return false;
        }

        internal override bool InteractiveDeviceStateChanged(UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus objectState, bool isActive, bool isCaptured, bool isResizing)
        {
            // Runs on every pointer state change and does one of three things. In hover-like
            // states it finds which edge or corner is under the pointer. In the Resize state it
            // applies the pointer movement to position and size. In all other states it clears the
            // edge. Resizes and drags cause Dispose to be called on the scroll bars.
            bool invalidate = false;

            if (m_interactionState == UserInteractiveObject.InteractionState.IdleOver || m_interactionState == UserInteractiveObject.InteractionState.Selecting || m_interactionState == UserInteractiveObject.InteractionState.Release || m_interactionState == UserInteractiveObject.InteractionState.Selected)
            {
                // Start hit testing for interaction
                woamt charthittest = woamt.mtrbe;

                // Edge detection needs both AllowResize and a border wider than 0; otherwise
                // charthittest stays mtrbe.
                if (m_bAllowMouseResize)
                {
                    // Resizing options start here.
                    if (m_iBorderWidth > 0)
                    {
                        int xpos = 0;
                        int ypos = 0;

                        if (m_chart != null)
                        {
                            // The chart's last device coordinate is used rather than the args.
                            // Without a chart the pointer is treated as being at (0,0).
                            Double2 position = m_chart.m_d2UserInteractiveDeviceEventCoord;
                            xpos = (int)position.X;
                            ypos = (int)position.Y;
                        }

                        // The bottom-right zone reaches inward by the scroll bar thicknesses, so
                        // grabbing the square where the two bars meet also resizes from that
                        // corner.
                        int scrollBarHeight = (int)(m_horizontalScrollBar != null ? m_horizontalScrollBar.m_scrollBarBounds.Height : 0);
                        int scrollBarWidth = (int)(m_verticalScrollBar != null ? m_verticalScrollBar.m_scrollBarBounds.Width : 0);

                        // Example: Right 300, Bottom 150, border 1, margin 4, no bars. The pointer
                        // (299,149) satisfies 299 ≤ 299 ≤ 304 and 149 ≤ 149 ≤ 154, so it hits the
                        // bottom-right corner mtrdf.
                        if (mtxfx.Right - scrollBarWidth - m_iBorderWidth <= xpos && xpos <= mtxfx.Right + OutsidePixelMarginHorizontal && mtxfx.Bottom - scrollBarHeight - m_iBorderWidth <= ypos && ypos <= mtxfx.Bottom + OutsidePixelMarginVertical)
                        {
                            charthittest = woamt.mtrdf;
                        }
                        else if (mtxfx.X - OutsidePixelMarginHorizontal <= xpos && xpos <= mtxfx.X + m_iBorderWidth)
                        {
                            charthittest = woamt.mtrvs;
                        }
                        else if (mtxfx.Right - m_iBorderWidth <= xpos && xpos <= mtxfx.Right + OutsidePixelMarginHorizontal)
                        {
                            charthittest = woamt.mtsis;
                        }

                        // Top and bottom bands turn a left or right hit into a corner, or on their
                        // own mark the top or bottom edge. Example: (100,50) first falls in the
                        // left band 96..101 and then in the top band 46..51, so the result is the
                        // top-left corner mtxig.
                        if (charthittest != woamt.mtrdf)
                        {
                            if (mtxfx.Y - OutsidePixelMarginVertical <= ypos && ypos <= mtxfx.Y + m_iBorderWidth)
                            {
                                if (charthittest == woamt.mtrvs)
                                {
                                    charthittest = woamt.mtxig;
                                }
                                else if (charthittest == woamt.mtsis)
                                {
                                    charthittest = woamt.mtxih;
                                }
                                else
                                {
                                    charthittest = woamt.mtrvt;
                                }
                            }
                            else if (mtxfx.Bottom - m_iBorderWidth <= ypos && ypos <= mtxfx.Bottom + OutsidePixelMarginVertical)
                            {
                                if (charthittest == woamt.mtrvs)
                                {
                                    charthittest = woamt.mtxii;
                                }
                                else if (charthittest == woamt.mtsis)
                                {
                                    charthittest = woamt.mtrdf;
                                }
                                else
                                {
                                    charthittest = woamt.mtxcd;
                                }
                            }
                        }

                        // The pointer is remembered only when an edge is hit; it is the base for
                        // the first resize delta.
                        if (charthittest != woamt.mtrbe)
                        {
                            m_iPreviousX = xpos;
                            m_iPreviousY = ypos;
                        }
                    }
                    // Resizing options end here.
                }

                mtxgk = charthittest;
            }
            else if (m_interactionState == UserInteractiveObject.InteractionState.Resize)
            {
                // Left and top edges move the origin (mtxgf, mtxge) by the delta and shrink the
                // size by the same amount, which keeps the opposite edge in place. Right and
                // bottom edges change only the size.
                Double2 position = m_chart.m_d2UserInteractiveDeviceEventCoord;
                int xpos = (int)position.X;
                int ypos = (int)position.Y;

                int dX = xpos - m_iPreviousX;
                int dY = ypos - m_iPreviousY;

                // Example on the left edge with the pointer going from 100 to 95: dX = -5, so
                // mtxgf drops by 5 and m_iWidth grows by 5.
                if (mtxgk == woamt.mtrvs)
                {
                    mtxgf += dX;
                    m_iWidth -= dX;
                }
                else if (mtxgk == woamt.mtsis)
                {
                    m_iWidth += dX;
                }
                else if (mtxgk == woamt.mtrvt)
                {
                    m_iHeight -= dY;
                    mtxge += dY;
                }
                else if (mtxgk == woamt.mtxcd)
                {
                    m_iHeight += dY;
                }
                else if (mtxgk == woamt.mtxig)
                {
                    m_iHeight -= dY;
                    mtxgf += dX;
                    mtxge += dY;
                    m_iWidth -= dX;
                }
                else if (mtxgk == woamt.mtxih)
                {
                    m_iHeight -= dY;
                    mtxge += dY;
                    m_iWidth += dX;
                }
                else if (mtxgk == woamt.mtxii)
                {
                    m_iHeight += dY;
                    mtxgf += dX;
                    m_iWidth -= dX;
                }
                else if (mtxgk == woamt.mtrdf)
                {
                    m_iHeight += dY;
                    m_iWidth += dX;
                }

                // The current pointer becomes the base for the next delta, so each event applies
                // only the movement since the previous one.
                m_iPreviousX = xpos;
                m_iPreviousY = ypos;

                invalidate = true;

                // The cached legend icons are freed after every resize step.
                mtxgw();
            }
            else
            {
                // Any other state clears the hovered edge. A drag also counts as a change that
                // needs the scroll bars refreshed below.
                if (m_interactionState == UserInteractiveObject.InteractionState.Drag)
                {
                    invalidate = true;
                }
                mtxgk = woamt.mtrbe;
            }

            // After a resize or drag, Dispose is called on both bars; the next mtxhd/mtvhc pass
            // then lays them out again for the new box size.
            if (m_horizontalScrollBar != null)
            {
                if (invalidate)
                {
                    m_horizontalScrollBar.Dispose();
                }
            }

            if (m_verticalScrollBar != null)
            {
                if (invalidate)
                {
                    m_verticalScrollBar.Dispose();
                }
            }
            // The base class is told a resize is under way whenever an edge is hovered or held,
            // not only during the Resize state.
            return base.InteractiveDeviceStateChanged(e, eventType, objectState, isActive, isCaptured, mtxgk != woamt.mtrbe);
        }

        protected internal virtual bool LegendBoxTitleStateUpdateEnabled()
        {
            // Title highlighting follows the pointer only when HighlightSeriesOnTitle is on and
            // the box is hovered or selected.
            return m_bHighlightSeriesWhenMouseOverTitle && (m_interactionState == UserInteractiveObject.InteractionState.IdleOver || m_interactionState == UserInteractiveObject.InteractionState.Selected);
        }

        #region ScrollBar rendering


        /// <summary>
        /// Lays out and draws the horizontal scroll bar along the inside bottom border of mtxfx.
        /// Button, arrow and thumb geometry is built only where it is null, so existing geometry is
        /// reused. The drawn width is written back to m_size.Width at the end for mtxhc.
        /// </summary>
        internal void mtxhd(IRenderingEngine engine)
        {
            if (m_horizontalScrollBar == null)
            {
                return;
            }

            m_horizontalScrollBar.Dispose();

            // Dispose has already been called on the bar before this visibility check, so a hidden
            // bar also has it called on every pass.
            if (m_scrollBarVisibility == LegendBoxScrollBarVisibility.None || m_scrollBarVisibility == LegendBoxScrollBarVisibility.Vertical)
            {
                return;
            }

            // The bar is aligned to the bottom border. When the vertical bar is
            // also shown, the horizontal bar leaves room for it on the right.
            HorizontalScrollBar scrollBar = m_horizontalScrollBar;
            // Example: mtxfx at (100,50) sized 200x100, border 1, bar border 1, bar height 8 gives
            // xpos = 100 + 1 + 1 = 102 and ypos = 50 + 100 - 1 - 8 - 1 = 140.
            int xpos = (int)(mtxfx.X + m_iBorderWidth + (int)m_horizontalScrollBar.m_border.m_dWidth);
            int barWidth;
            int height = (int)m_horizontalScrollBar.m_size.m_dHeight;
            int ypos = (int)(mtxfx.Y + mtxfx.Height - m_iBorderWidth - height - (int)m_horizontalScrollBar.m_border.m_dWidth);
            // With only this bar shown, the width is 200 - 2 - 2 = 196. With both bars shown, it
            // also leaves the corner for the vertical bar: 200 - 2 - 8 - 4 = 186.
            if (m_scrollBarVisibility == LegendBoxScrollBarVisibility.Horizontal)
            {
                barWidth = (int)(mtxfx.Width - m_iBorderWidth * 2 - (int)m_horizontalScrollBar.m_border.m_dWidth * 2);
            }
            else
            {
                barWidth = (int)(mtxfx.Width - m_iBorderWidth * 2 - m_horizontalScrollBar.m_size.Height - (int)m_horizontalScrollBar.m_border.m_dWidth * 4);
            }

            bool thumbVisible = true;
            int thumbX = 0;
            int thumbY = 0;
            int thumbLength = 0;
            int thumbHeight = 0;

            // Calculate button sizes
            int buttonLength = (int)scrollBar.m_buttonOptions.m_dWidth;
            int buttonHeight = (int)scrollBar.m_buttonOptions.m_dHeight;

            // Align to vertical center
            int buttonY = ypos + (height - buttonHeight) / 2;

            // Auto-sized buttons become squares as tall as the bar and line up with its top.
            if (scrollBar.m_buttonOptions.m_bAutoSize)
            {
                buttonLength = height;
                buttonHeight = buttonLength;
                buttonY = ypos;
            }

            // The button shape is smaller than the button by its border on each side.
            scrollBar.m_buttonOptions.m_buttonShape.m_dWidth = buttonLength - 2d * scrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;
            scrollBar.m_buttonOptions.m_buttonShape.m_dHeight = buttonHeight - 2d * scrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;

            // Example: a width of 186 with 8 pixel buttons leaves a 170 pixel track for the thumb.
            int trackLength = barWidth - buttonLength * 2;

            // Check if the scroll bar is small enough that all plot area fits to visibility window.
            if (scrollBar.m_dLargeChange > scrollBar.m_dMaximum - scrollBar.m_dMinimum)
            {
                // When one page covers the whole range, there is nothing to scroll and the thumb
                // is not drawn.
                thumbVisible = false;
            }
            else
            {
                // Example: track 170, large change 10, range 0..100 gives 170 × 10 / 100 + 0.5 =
                // 17.5, truncated to 17. The size is raised to at least 1, and the drawn length to
                // at least 10.
                int thumbSize = (int)((trackLength * scrollBar.m_dLargeChange / (scrollBar.m_dMaximum - scrollBar.m_dMinimum)) + 0.5);
                if (thumbSize < 1)
                {
                    thumbSize = 1;
                }
                thumbLength = thumbSize;
                if (thumbLength < 10)
                {
                    thumbLength = 10;
                }

                int thumbBorderWidth = (int)(scrollBar.m_scrollThumbOptions.m_buttonShape.m_dBorderWidth);
                // Example: value 50 moves the thumb 50 × 170 / 100 = 85, within the cap of 170 -
                // 17 = 153, so thumbX = 102 + 8 + 85 = 195. The cap keeps the thumb inside the
                // track when its minimum length is larger than its computed size.
                int movementWidth = (int)((scrollBar.m_dValue - scrollBar.m_dMinimum) * trackLength / (scrollBar.m_dMaximum - scrollBar.m_dMinimum));
                if (movementWidth > trackLength - thumbLength)
                {
                    movementWidth = trackLength - thumbLength;
                }
                thumbX = xpos + buttonLength + movementWidth;
                thumbHeight = (int)scrollBar.m_scrollThumbOptions.m_dHeight;
                // With the fixed thumb set up by mtxgr (height 6 in an 8 pixel bar), thumbY ends
                // up at ypos + (8 - 6) / 2 = ypos + 1.
                if (scrollBar.m_scrollThumbOptions.m_bAutoSize)
                {
                    thumbHeight = height;
                }

                scrollBar.m_scrollThumbOptions.m_buttonShape.m_dWidth = thumbLength - 2 * thumbBorderWidth;
                scrollBar.m_scrollThumbOptions.m_buttonShape.m_dHeight = thumbHeight - 2 * thumbBorderWidth;
                thumbY = ypos + (height - thumbHeight) / 2;
            }

            // Save for up-to-date attributes
            scrollBar.m_scrollBarBounds = new RectangleRD(xpos, ypos, barWidth, height);

            // Render the scroll bar
            //////////////////////////////
            // Pointer buttons refreshing 
            //
            if (scrollBar.m_upButtonGeometry == null || scrollBar.m_downButtonGeometry == null)
            {
                // For the pressed look, the button colors are swapped only while the up button is
                // the one clicked, and are restored right after its geometry is built. The swap
                // therefore does not carry over to the down button or to later frames.
                var tmpColor_buttonColor = scrollBar.m_buttonOptions.m_buttonShape.m_color1RD;
                var tmpColor_mouseOverColor = scrollBar.m_buttonOptions.m_buttonShape.m_color2RD;

                if (scrollBar.m_changedByUser == ScrollBarBase.ChangedByUser.buttonUpClicked && scrollBar.m_buttonState == ScrollBarBase.ScrollBarButtonState.upButton)
                {
                    scrollBar.m_buttonOptions.m_buttonShape.m_color1RD = tmpColor_mouseOverColor;
                    scrollBar.m_buttonOptions.m_buttonShape.m_color2RD = tmpColor_buttonColor;
                }

                engine.MakeShapeListDrawData(ref scrollBar.m_upButtonGeometry, new ElvaRo.RenderingDefinitions.PointFloat[] { new ElvaRo.RenderingDefinitions.PointFloat(xpos + buttonLength / 2f, buttonY + buttonHeight / 2f) }, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(scrollBar.m_buttonOptions.m_buttonShape), false, false, null, ElvaRo.WPF.BindableCharting.PointColoringTarget.Off);

                scrollBar.m_buttonOptions.m_buttonShape.m_color1RD = tmpColor_buttonColor;
                scrollBar.m_buttonOptions.m_buttonShape.m_color2RD = tmpColor_mouseOverColor;

                if (scrollBar.m_changedByUser == ScrollBarBase.ChangedByUser.buttonDownClicked && scrollBar.m_buttonState == ScrollBarBase.ScrollBarButtonState.downButton)
                {
                    scrollBar.m_buttonOptions.m_buttonShape.m_color1RD = tmpColor_mouseOverColor;
                    scrollBar.m_buttonOptions.m_buttonShape.m_color2RD = tmpColor_buttonColor;
                }

                engine.MakeShapeListDrawData(ref scrollBar.m_downButtonGeometry, new ElvaRo.RenderingDefinitions.PointFloat[] { new ElvaRo.RenderingDefinitions.PointFloat(xpos + (float)barWidth - buttonLength / 2f, buttonY + buttonHeight / 2f) }, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(scrollBar.m_buttonOptions.m_buttonShape), false, false, null, ElvaRo.WPF.BindableCharting.PointColoringTarget.Off);

                scrollBar.m_buttonOptions.m_buttonShape.m_color1RD = tmpColor_buttonColor;
                scrollBar.m_buttonOptions.m_buttonShape.m_color2RD = tmpColor_mouseOverColor;
            }
            // Arrows
            if (scrollBar.m_upArrowGeometry == null || scrollBar.m_downArrowGeometry == null)
            {
                // Save the current angle
                float tmpFloat_angle = (float)scrollBar.m_buttonOptions.m_symbol.m_dAngle;

                // Override with our current value.
                scrollBar.m_buttonOptions.m_symbol.m_dAngle += 180;

                // Check for shifting
                int shiftX = 0;
                int shiftY = 0;

                if (scrollBar.m_changedByUser == ScrollBarBase.ChangedByUser.buttonUpClicked)
                {
                    shiftX = 1;
                    shiftY = 1;
                }

                // A bitmap symbol needs a live texture. One is created when the index is unset or
                // the engine reports it disposed.
                if (scrollBar.m_buttonOptions.m_symbol.m_enumShape == Shape.Bitmap)
                {
                    if (scrollBar.m_buttonOptions.m_symbol.m_iBitmapResourceIndex < 0 || engine.IsTextureDisposed(scrollBar.m_buttonOptions.m_symbol.m_iBitmapResourceIndex))
                    {
                        scrollBar.m_buttonOptions.m_symbol.m_iBitmapResourceIndex = engine.CreateTexture(scrollBar.m_buttonOptions.m_symbol.m_renderingBitmap, scrollBar.m_buttonOptions.m_symbol.m_iBitmapAlphaLevel);
                    }
                }

                // The up arrow uses the symbol turned by 180 degrees; the stored angle is restored
                // before the down arrow is built. A clicked button shifts its arrow 1 pixel right
                // and down.
                engine.MakeShapeListDrawData(ref scrollBar.m_upArrowGeometry, new ElvaRo.RenderingDefinitions.PointFloat[] { new ElvaRo.RenderingDefinitions.PointFloat(xpos + buttonLength / 2f + shiftX, buttonY + buttonHeight / 2f + shiftY) }, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(scrollBar.m_buttonOptions.m_symbol), false, false, null, ElvaRo.WPF.BindableCharting.PointColoringTarget.Off);

                scrollBar.m_buttonOptions.m_symbol.m_dAngle = tmpFloat_angle;
                shiftX = 0;
                shiftY = 0;

                if (scrollBar.m_changedByUser == ScrollBarBase.ChangedByUser.buttonDownClicked)
                {
                    shiftX = 1; shiftY = 1;
                }

                engine.MakeShapeListDrawData(ref scrollBar.m_downArrowGeometry, new ElvaRo.RenderingDefinitions.PointFloat[] { new ElvaRo.RenderingDefinitions.PointFloat(xpos + (float)barWidth - buttonLength / 2f + shiftX, buttonY + buttonHeight / 2f + shiftY) }, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(scrollBar.m_buttonOptions.m_symbol), false, false, null, ElvaRo.WPF.BindableCharting.PointColoringTarget.Off);
            }
            // "thumb" -button refreshing
            if (scrollBar.m_thumbGeometry == null)
            {
                var tmpColor_buttonColor = scrollBar.m_scrollThumbOptions.m_buttonShape.m_color1RD;
                var tmpColor_mouseOverColor = scrollBar.m_scrollThumbOptions.m_buttonShape.m_color2RD;
                // The thumb uses swapped colors while it is being dragged, or while it is pressed
                // as the selected part of the bar.
                bool tmpBoolean_isMouseOver = (scrollBar.m_changedByUser == ScrollBarBase.ChangedByUser.scrollBoxDragged || (scrollBar.m_interactionState == UserInteractiveObject.InteractionState.Selecting && scrollBar.m_buttonState == ScrollBarBase.ScrollBarButtonState.scrollBox));

                if (tmpBoolean_isMouseOver)
                {
                    scrollBar.m_scrollThumbOptions.m_buttonShape.m_color1RD = tmpColor_mouseOverColor;
                    scrollBar.m_scrollThumbOptions.m_buttonShape.m_color2RD = tmpColor_buttonColor;
                }

                engine.MakeShapeListDrawData(ref scrollBar.m_thumbGeometry, new ElvaRo.RenderingDefinitions.PointFloat[] { new ElvaRo.RenderingDefinitions.PointFloat(thumbX + thumbLength / 2, thumbY + thumbHeight / 2) }, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(scrollBar.m_scrollThumbOptions.m_buttonShape), false, false, null, ElvaRo.WPF.BindableCharting.PointColoringTarget.Off);

                if (tmpBoolean_isMouseOver)
                {
                    scrollBar.m_scrollThumbOptions.m_buttonShape.m_color1RD = tmpColor_buttonColor;
                    scrollBar.m_scrollThumbOptions.m_buttonShape.m_color2RD = tmpColor_mouseOverColor;
                }
            }

            // The background rectangle is positioned with a center point
            // instead of top left coordinates.
            PointFloat center = new PointFloat(0.5f, 0.5f);
            RectangleRD backgroundRect = new RectangleRD(xpos, ypos, barWidth, height);

            // The track is painted first with the bar's fill and border, so buttons, arrows and
            // thumb are drawn on top of it.
            m_chart.m_PaintRectangle(backgroundRect, center, scrollBar.m_backgroundFill, false, RectangleRD.Empty, 0d, scrollBar.m_border.m_style, (float)scrollBar.m_border.m_dWidth, scrollBar.m_border.m_color1, scrollBar.m_border.m_color2, false);
            bool ovalButtons = false;
            if (scrollBar.m_buttonOptions.m_style == ScrollButtonStyle.Oval)
            {
                ovalButtons = true;
            }

            // Render buttons and arrows
            if (ovalButtons)
            {
                // Oval buttons are drawn with anti-aliasing. Arrows are drawn anti-aliased in both
                // cases, and anti-aliasing is switched off again before the thumb, which gets it
                // back only when its style is oval.
                engine.EnableAntiAlias(true);
            }
            engine.DrawWithDrawData(scrollBar.m_upButtonGeometry);
            engine.DrawWithDrawData(scrollBar.m_downButtonGeometry);

            if (!ovalButtons)
            {
                engine.EnableAntiAlias(true);
            }
            engine.DrawWithDrawData(scrollBar.m_upArrowGeometry);
            engine.DrawWithDrawData(scrollBar.m_downArrowGeometry);
            engine.EnableAntiAlias(false);
            if (thumbVisible)
            {
                if (scrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval)
                {
                    engine.EnableAntiAlias(true);
                }
                engine.DrawWithDrawData(scrollBar.m_thumbGeometry);
                if (scrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval)
                {
                    engine.EnableAntiAlias(false);
                }
            }

            // The drawn width is stored back so that mtxhc tests against the bar as it was last
            // drawn.
            m_horizontalScrollBar.m_size.Width = barWidth;
        }

        /// <summary>
        /// The vertical counterpart of mtxhd, placed along the inside right border. It also draws a
        /// focus rectangle while the bar has keyboard focus. The drawn height is written back to
        /// m_size.Height at the end.
        /// </summary>
        internal void mtvhc(IRenderingEngine engine)
        {
            if (m_verticalScrollBar == null)
            {
                return;
            }

            m_verticalScrollBar.Dispose();

            if (m_scrollBarVisibility == LegendBoxScrollBarVisibility.None || m_scrollBarVisibility == LegendBoxScrollBarVisibility.Horizontal)
            {
                return;
            }

            // Example: mtxfx at (100,50) sized 200x100, border 1, bar border 1, bar width 8 gives
            // xpos = 100 + 200 - 1 - 8 - 1 = 290 and ypos = 50 + 1 + 1 = 52.
            int xpos = (int)(mtxfx.X + mtxfx.Width - m_iBorderWidth - m_verticalScrollBar.m_size.m_dWidth - (int)m_verticalScrollBar.m_border.m_dWidth);
            int ypos = (int)(mtxfx.Y + m_iBorderWidth + (int)m_verticalScrollBar.m_border.m_dWidth);
            int dWidth = (int)m_verticalScrollBar.m_size.m_dWidth;
            int dY;
            // With only this bar shown, the height is 100 - 2 - 2 = 96. With both bars shown, it
            // also leaves the corner for the horizontal bar: 100 - 2 - 8 - 4 = 86.
            if (m_scrollBarVisibility == LegendBoxScrollBarVisibility.Vertical)
            {
                dY = (int)(mtxfx.Height - m_iBorderWidth * 2 - (int)m_verticalScrollBar.m_border.m_dWidth * 2);
            }
            else
            {
                dY = (int)(mtxfx.Height - m_iBorderWidth * 2 - m_verticalScrollBar.m_size.Width - (int)m_verticalScrollBar.m_border.m_dWidth * 4);
            }

            bool thumbVisible = true;
            int thumbY = 0;
            int thumbX = 0;
            int thumbHeight = 0;
            int thumbWidth = 0;

            // Calculate button sizes
            int buttonWidth = (int)m_verticalScrollBar.m_buttonOptions.m_dWidth;
            int buttonHeight = (int)m_verticalScrollBar.m_buttonOptions.m_dHeight;

            // The down button sits at the bottom of the bar. With height 86 and 8 pixel buttons it
            // starts at 52 + 86 - 8 = 130.
            int bottombuttonPosY = ypos + dY - buttonHeight;
            int topButtonPosY = ypos;

            if (m_verticalScrollBar.m_buttonOptions.m_bAutoSize)
            {
                buttonWidth = dWidth;
                buttonHeight = buttonWidth;
                bottombuttonPosY = ypos + dY - buttonHeight;
            }

            m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_dWidth = buttonWidth - 2d * m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;
            m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_dHeight = buttonHeight - 2d * m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;

            //=======ScrollThumb begin============
            // Check if the scroll bar is small enough that all plot area fits to visibility window.
            if (m_verticalScrollBar.m_dLargeChange > m_verticalScrollBar.m_dMaximum - m_verticalScrollBar.m_dMinimum)
            {
                thumbVisible = false;
            }
            else
            {
                // Example: track 86 - 16 = 70, large change 10, range 100 gives 70 × 10 / 100 +
                // 0.5 = 7.5, truncated to 7. That is below 10, so the thumb is drawn 10 tall.
                int trackLength = dY - buttonHeight * 2;
                int thumbSize = (int)(trackLength * m_verticalScrollBar.m_dLargeChange / (m_verticalScrollBar.m_dMaximum - m_verticalScrollBar.m_dMinimum) + 0.5);
                if (thumbSize < 1)
                {
                    thumbSize = 1;
                }
                if (thumbSize < 10)
                {
                    thumbHeight = 10;
                }
                else
                {
                    thumbHeight = thumbSize;
                }
                int movementHeight = (int)((m_verticalScrollBar.m_dValue - m_verticalScrollBar.m_dMinimum) * trackLength / (m_verticalScrollBar.m_dMaximum - m_verticalScrollBar.m_dMinimum));
                if (movementHeight > trackLength - thumbHeight)
                {
                    movementHeight = trackLength - thumbHeight;
                }
                // Example: value 50 moves the thumb 50 × 70 / 100 = 35, within the cap of 70 - 10
                // = 60, so thumbY = 52 + 35 + 8 = 95.
                thumbY = ypos + movementHeight + buttonHeight;
                if (m_verticalScrollBar.m_scrollThumbOptions.m_bAutoSize)
                {
                    thumbWidth = dWidth;
                }
                else
                {
                    thumbWidth = (int)m_verticalScrollBar.m_scrollThumbOptions.m_dHeight;
                }

                int border_w = (int)m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_dBorderWidth;
                m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_dWidth = thumbWidth - 2 * border_w;
                m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_dHeight = thumbHeight - 2 * border_w;
                thumbX = xpos;
            }
            //=======ScrollThumb end============

            //=======ScrollBar Border begin============

            // Save for up-to-date attributes
            m_verticalScrollBar.m_scrollBarBounds = new RectangleRD(xpos, ypos, dWidth, dY);

            //=======ScrollBar Border end============

            if (m_verticalScrollBar.m_bHasKeyFocus && m_verticalScrollBar.m_focusGeometry == null)
            {
                // The focus outline is centered on its line width. An outer border grows it
                // further by the border width on each side, so the outline surrounds the border
                // instead of covering it.
                float centerCorrectionX = (float)(m_verticalScrollBar.m_lineStyle.m_dWidth / 2);
                float borderWidthOffset = 0;
                if (m_verticalScrollBar.m_border.m_style == BorderType.Outer)
                {
                    centerCorrectionX = centerCorrectionX + (float)m_verticalScrollBar.m_border.m_dWidth;
                    borderWidthOffset = (float)m_verticalScrollBar.m_border.m_dWidth;
                }

                global::ElvaRo.RenderingEngine.DrawData.Dispose(m_verticalScrollBar.m_focusGeometry);

                m_verticalScrollBar.m_focusGeometry = engine.MakeBorderRectDrawData(new RectangleRD(xpos - centerCorrectionX, ypos - centerCorrectionX, (float)(dWidth + 2d * borderWidthOffset + m_verticalScrollBar.m_lineStyle.m_dWidth), (float)(dY + 2d * borderWidthOffset + m_verticalScrollBar.m_lineStyle.m_dWidth)), true, (float)m_verticalScrollBar.m_lineStyle.m_dWidth, ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(m_verticalScrollBar.m_lineStyle.m_enumPattern), m_verticalScrollBar.m_lineStyle.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)m_verticalScrollBar.m_lineStyle.m_enumAntiAliasing, m_verticalScrollBar.m_lineStyle.m_color.ToArgb(), m_verticalScrollBar.m_lineStyle.m_lineState);
            }

            //////////////////////////////
            // Pointer buttons refreshing 
            //
            if (m_verticalScrollBar.m_upButtonGeometry == null || m_verticalScrollBar.m_downButtonGeometry == null)
            {
                var tmpColor_buttonColor = m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color1RD;
                var tmpColor_mouseOverColor = m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color2RD;

                if (m_verticalScrollBar.m_changedByUser == ScrollBarBase.ChangedByUser.buttonUpClicked && m_verticalScrollBar.m_buttonState == ScrollBarBase.ScrollBarButtonState.upButton)
                {
                    m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color1RD = tmpColor_mouseOverColor;
                    m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color2RD = tmpColor_buttonColor;
                }

                engine.MakeShapeListDrawData(ref m_verticalScrollBar.m_upButtonGeometry, new ElvaRo.RenderingDefinitions.PointFloat[] { new ElvaRo.RenderingDefinitions.PointFloat(xpos + dWidth / 2f, topButtonPosY + buttonHeight / 2f) }, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(m_verticalScrollBar.m_buttonOptions.m_buttonShape), false, false, null, ElvaRo.WPF.BindableCharting.PointColoringTarget.Off);

                m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color1RD = tmpColor_buttonColor;
                m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color2RD = tmpColor_mouseOverColor;

                if (m_verticalScrollBar.m_changedByUser == ScrollBarBase.ChangedByUser.buttonDownClicked && m_verticalScrollBar.m_buttonState == ScrollBarBase.ScrollBarButtonState.downButton)
                {
                    m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color1RD = tmpColor_mouseOverColor;
                    m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color2RD = tmpColor_buttonColor;
                }

                engine.MakeShapeListDrawData(ref m_verticalScrollBar.m_downButtonGeometry, new ElvaRo.RenderingDefinitions.PointFloat[] { new ElvaRo.RenderingDefinitions.PointFloat(xpos + dWidth / 2f, bottombuttonPosY + buttonHeight / 2f) }, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(m_verticalScrollBar.m_buttonOptions.m_buttonShape), false, false, null, ElvaRo.WPF.BindableCharting.PointColoringTarget.Off);

                m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color1RD = tmpColor_buttonColor;
                m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color2RD = tmpColor_mouseOverColor;
            }
            // Arrows
            if (m_verticalScrollBar.m_upArrowGeometry == null || m_verticalScrollBar.m_downArrowGeometry == null)
            {
                // Save the current angle
                float bottomButtonAngle = (float)m_verticalScrollBar.m_buttonOptions.m_symbol.m_dAngle;

                // Override with our current value.
                m_verticalScrollBar.m_buttonOptions.m_symbol.m_dAngle += 180;

                // Check for shifting
                int shiftX = 0;
                int shiftY = 0;

                if (m_verticalScrollBar.m_changedByUser == ScrollBarBase.ChangedByUser.buttonUpClicked)
                {
                    shiftX = 1; shiftY = 1;
                }

                if (m_verticalScrollBar.m_buttonOptions.m_symbol.m_enumShape == Shape.Bitmap)
                {
                    if (m_verticalScrollBar.m_buttonOptions.m_symbol.m_iBitmapResourceIndex < 0 || engine.IsTextureDisposed(m_verticalScrollBar.m_buttonOptions.m_symbol.m_iBitmapResourceIndex))
                    {
                        m_verticalScrollBar.m_buttonOptions.m_symbol.m_iBitmapResourceIndex = engine.CreateTexture(m_verticalScrollBar.m_buttonOptions.m_symbol.m_renderingBitmap, m_verticalScrollBar.m_buttonOptions.m_symbol.m_iBitmapAlphaLevel);
                    }
                }

                engine.MakeShapeListDrawData(ref m_verticalScrollBar.m_upArrowGeometry, new ElvaRo.RenderingDefinitions.PointFloat[] { new ElvaRo.RenderingDefinitions.PointFloat(xpos + dWidth / 2f + shiftX, topButtonPosY + buttonHeight / 2f + shiftY) }, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(m_verticalScrollBar.m_buttonOptions.m_symbol), false, false, null, ElvaRo.WPF.BindableCharting.PointColoringTarget.Off);

                m_verticalScrollBar.m_buttonOptions.m_symbol.m_dAngle = bottomButtonAngle;
                shiftX = 0;
                shiftY = 0;

                if (m_verticalScrollBar.m_changedByUser == ScrollBarBase.ChangedByUser.buttonDownClicked)
                {
                    shiftX = 1; shiftY = 1;
                }

                engine.MakeShapeListDrawData(ref m_verticalScrollBar.m_downArrowGeometry, new ElvaRo.RenderingDefinitions.PointFloat[] { new ElvaRo.RenderingDefinitions.PointFloat(xpos + dWidth / 2f + shiftX, bottombuttonPosY + buttonHeight / 2f + shiftY) }, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(m_verticalScrollBar.m_buttonOptions.m_symbol), false, false, null, ElvaRo.WPF.BindableCharting.PointColoringTarget.Off);
            }
            // "thumb" -button refreshing
            if (m_verticalScrollBar.m_thumbGeometry == null)
            {
                var tmpColor_buttonColor = m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1RD;
                var tmpColor_mouseOverColor = m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color2RD;
                bool tmpBoolean_isMouseOver = (m_verticalScrollBar.m_changedByUser == ScrollBarBase.ChangedByUser.scrollBoxDragged || (m_verticalScrollBar.m_interactionState == UserInteractiveObject.InteractionState.Selecting && m_verticalScrollBar.m_buttonState == ScrollBarBase.ScrollBarButtonState.scrollBox));

                if (tmpBoolean_isMouseOver)
                {
                    m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1RD = tmpColor_mouseOverColor;
                    m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color2RD = tmpColor_buttonColor;
                }

                engine.MakeShapeListDrawData(ref m_verticalScrollBar.m_thumbGeometry, new ElvaRo.RenderingDefinitions.PointFloat[] { new ElvaRo.RenderingDefinitions.PointFloat(thumbX + dWidth / 2f, thumbY + thumbHeight / 2) }, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape), false, false, null, ElvaRo.WPF.BindableCharting.PointColoringTarget.Off);

                if (tmpBoolean_isMouseOver)
                {
                    m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1RD = tmpColor_buttonColor;
                    m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color2RD = tmpColor_mouseOverColor;
                }
            }

            // The focus outline is drawn before the track, so the track and buttons paint over its
            // inner part.
            if (m_verticalScrollBar.m_bHasKeyFocus)
            {
                engine.DrawWithDrawData(m_verticalScrollBar.m_focusGeometry);
            }

            // The background rectangle is positioned with a center point
            // instead of top left coordinates.
            PointFloat center = new PointFloat(0.5f, 0.5f);
            RectangleRD backgroundRect = new RectangleRD(xpos, ypos, dWidth, dY);

            m_chart.m_PaintRectangle(backgroundRect, center, m_verticalScrollBar.m_backgroundFill, false, RectangleRD.Empty, 0d, m_verticalScrollBar.m_border.m_style, (float)m_verticalScrollBar.m_border.m_dWidth, m_verticalScrollBar.m_border.m_color1, m_verticalScrollBar.m_border.m_color2, false);
            bool ovalButtons = false;
            if (m_verticalScrollBar.m_buttonOptions.m_style == ScrollButtonStyle.Oval)
            {
                ovalButtons = true;
            }
            // Render buttons and arrows
            if (ovalButtons)
            {
                engine.EnableAntiAlias(true);
            }
            engine.DrawWithDrawData(m_verticalScrollBar.m_upButtonGeometry);
            engine.DrawWithDrawData(m_verticalScrollBar.m_downButtonGeometry);

            if (!ovalButtons)
            {
                engine.EnableAntiAlias(true);
            }
            engine.DrawWithDrawData(m_verticalScrollBar.m_upArrowGeometry);
            engine.DrawWithDrawData(m_verticalScrollBar.m_downArrowGeometry);
            engine.EnableAntiAlias(false);
            if (thumbVisible)
            {
                if (m_verticalScrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval)
                {
                    engine.EnableAntiAlias(true);
                }
                engine.DrawWithDrawData(m_verticalScrollBar.m_thumbGeometry);
                if (m_verticalScrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval)
                {
                    engine.EnableAntiAlias(false);
                }
            }

            // The drawn height is stored back on the bar for later reads of its size.
            m_verticalScrollBar.m_size.Height = dY;
        }
        #endregion

        #endregion

        #region Legend methods

        /// <summary>
        /// Stores the position directly, without the drag flag handling of mtxhi or a redraw. The
        /// method is virtual so derived boxes can add to it.
        /// </summary>
        internal virtual void mtyxj(LegendBoxPosition position)
        {
            m_position = position;
        }

        /// <summary>
        /// Picks a color that stands out against the given one. If none of the channels is 255, it
        /// blends 50 toward white; if any channel is 255, it blends 50 toward black. Example:
        /// (200,100,50) blends toward white, while (255,0,0) blends toward black.
        /// </summary>
        internal static ColorRD mtxhe(ColorRD color)
        {
            byte R = color.R;
            int tmpInt_G = color.G;
            int tmpInt_B = color.B;
            if (R != 255 && tmpInt_G != 255 && tmpInt_B != 255)
            {
                return color.CalculateGradient(ColorRD.White, 50d);
            }
            else
            {
                return color.CalculateGradient(ColorRD.Black, 50d);
            }
        }
        #endregion

        #region Responds to dependency properties defined in this object

        /// <summary>
        /// Freezable cloning calls this for a blank instance. The default constructor runs, so the
        /// copy starts with no owner and default drawing state.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new LegendBoxBase();
        }

        internal static void mtwsn(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxBase legendBox = d as LegendBoxBase;
            // This guard appears in several callbacks below: while mtxgp is set, property changes
            // are accepted by the property system but are not applied to the box.
            if (legendBox.mtxgp)
            {
                return;
            }

            bool autoSize = (bool)e.NewValue;
            legendBox.m_bAutoSize = autoSize;

            // Turning AutoSize off builds scroll bars with mtxgr and applies the same layout
            // rewrite as LayoutCoerceValue to m_layout, then pushes the result back to
            // LayoutProperty so the property and field agree.
            if (!autoSize)
            {
                legendBox.mtxgr();

                if (legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    legendBox.m_layout = LegendBoxLayout.Horizontal;
                }
                else if (legendBox.m_layout == LegendBoxLayout.VerticalColumnSpan)
                {
                    legendBox.m_layout = LegendBoxLayout.Vertical;
                }

                legendBox.SetCurrentValue(LayoutProperty, legendBox.m_layout);
            }
            else
            {
                // Turning AutoSize on removes the scroll bars; mtxhd and mtvhc then return at
                // their null checks.
                legendBox.DisposeScrollBars();
            }

            legendBox.InvalidateChart(16u, null);
        }

        internal static void mtxhf(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxBase legendBox = d as LegendBoxBase;
            if (legendBox.mtxgp)
            {
                return;
            }

            bool allowResize = (bool)e.NewValue;
            // Only the flag changes. A resize that is already under way keeps the edge stored in
            // mtxgk until the state changes.
            legendBox.m_bAllowMouseResize = allowResize;
            legendBox.InvalidateChart(16u, null);
        }

        internal static void mtwon(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxBase legendBox = d as LegendBoxBase;
            if (legendBox.mtxgp)
            {
                return;
            }

            // A height set through the property switches the box to fixed size. Pushing AutoSize
            // false also runs mtwsn, which rewrites a spanning layout and builds the scroll bars;
            // this callback then builds them once more with mtxgr.
            legendBox.m_iHeight = (int)e.NewValue;
            legendBox.mtxgj = true;

            if (legendBox.m_bAutoSize)
            {
                legendBox.m_bAutoSize = false;
                legendBox.SetCurrentValue(AutoSizeProperty, false);
                legendBox.mtxgr();
            }

            legendBox.InvalidateChart(16u, null);
        }

        internal static void mtucf(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxBase legendBox = d as LegendBoxBase;
            if (legendBox.mtxgp)
            {
                return;
            }

            // Works like the Height callback: it stores the width, sets mtxgi, and switches
            // AutoSize off if it was on, which builds the scroll bars and makes spanning layouts
            // plain.
            legendBox.m_iWidth = (int)e.NewValue;
            legendBox.mtxgi = true;

            if (legendBox.m_bAutoSize)
            {
                legendBox.m_bAutoSize = false;
                legendBox.SetCurrentValue(AutoSizeProperty, false);
                legendBox.mtxgr();
            }

            legendBox.InvalidateChart(16u, null);
        }

        private static void OnScrollBarVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxBase legendBox = d as LegendBoxBase;
            // Only the field changes. mtxhd and mtvhc read it on the next draw and return early
            // for a hidden direction.
            LegendBoxScrollBarVisibility legendBoxScrollBarVisibility_local = (LegendBoxScrollBarVisibility)e.NewValue;
            legendBox.m_scrollBarVisibility = legendBoxScrollBarVisibility_local;
            legendBox.InvalidateChart(0, null);
        }

        internal static void mtuhs(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxBase legendBox = (LegendBoxBase)d;
            bool value = (bool)e.NewValue;
            // m_bVisible is compared rather than the old property value, so a matching field means
            // no redraw.
            if (legendBox.m_bVisible == value)
            {
                return;
            }
            legendBox.m_bVisible = value;
            legendBox.InvalidateChart(16u, null);
        }

        internal static void mtxhh(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Stores the style and redraws only when it differs from m_checkMarkStyle.
            LegendBoxBase legendBox = (LegendBoxBase)d;
            CheckmarkStyle style = (CheckmarkStyle)e.NewValue;
            if (legendBox.m_checkMarkStyle == style)
            {
                return;
            }

            legendBox.m_checkMarkStyle = style;
            legendBox.InvalidateChart(16u, null);
        }

        internal static void mtxhi(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // This callback handles a position change, including the guard.
            LegendBoxBase legendBox = d as LegendBoxBase;
            if (legendBox.mtxgp)
            {
                return;
            }

            LegendBoxPosition position = (LegendBoxPosition)e.NewValue;

            // The drag flag is cleared when the position being left is Manual. So Manual →
            // BottomRight drops the dragged placement, and so does Manual → Manual, because
            // m_position is checked before it is overwritten.
            if (legendBox.m_position == LegendBoxPosition.Manual)
            {
                legendBox.m_bDraggedByUser = false;
            }

            legendBox.m_position = position;
            legendBox.InvalidateChart(16u, null);
        }

        internal static void mtuif(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // SetOffset handles the cases: the same instance is ignored, a new one is adopted and
            // re-parented, and null gets a fresh (0,0) offset.
            LegendBoxBase legendBox = d as LegendBoxBase;
            if (legendBox.mtxgp)
            {
                return;
            }

            PointIntXY offset = e.NewValue as PointIntXY;

            legendBox.SetOffset(offset);

            legendBox.InvalidateChart(16u, null);
        }

        public static object LayoutCoerceValue(DependencyObject d, object baseValue)
        {
            // While AutoSize is on, any layout passes through unchanged.
            if (!((d as LegendBoxBase).m_bAutoSize))
            {
                LegendBoxLayout layout = (LegendBoxLayout)baseValue;

                if (layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    layout = LegendBoxLayout.Horizontal;
                }
                else if (layout == LegendBoxLayout.VerticalColumnSpan)
                {
                    layout = LegendBoxLayout.Vertical;
                }

                return layout;
            }
            
            return baseValue;
        }

        internal static void mtxhj(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Stores the already coerced layout, so m_layout holds no spanning layout while
            // AutoSize is off.
            LegendBoxBase legendBox = d as LegendBoxBase;
            if (legendBox.mtxgp)
            {
                return;
            }

            LegendBoxLayout layout = (LegendBoxLayout)e.NewValue;

            legendBox.m_layout = layout;
            legendBox.InvalidateChart(16u, null);
        }

        internal static void mtxhk(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Shows or hides the series check boxes. The value is stored and a redraw requested
            // only when it differs from m_bShowCheckboxes.
            LegendBoxBase legendBox = (LegendBoxBase)d;
            bool value = (bool)e.NewValue;
            if (legendBox.m_bShowCheckboxes == value)
            {
                return;
            }

            legendBox.m_bShowCheckboxes = value;
            legendBox.InvalidateChart(16u, null);
        }

        internal static void mtxhl(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The base size and the working size mtxgo are set together, so both follow the new
            // value. An unchanged size causes no redraw.
            LegendBoxBase legendBox = (LegendBoxBase)d;
            int value = (int)e.NewValue;
            if (legendBox.m_iLegendBoxCheckBoxSizeBase == value)
            {
                return;
            }

            legendBox.m_iLegendBoxCheckBoxSizeBase = legendBox.mtxgo = value;
            legendBox.InvalidateChart(16u, null);
        }

        internal static object mtxhm(DependencyObject d, object baseValue)
        {
            // Example: -4 becomes 0, and 15 stays 15. The value is never made larger.
            int coercedValue = (int)baseValue;
            return coercedValue > 0 ? coercedValue : 0;
        }

        internal static void mtxhn(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The color callbacks share one pattern: an unchanged UI color returns early;
            // otherwise SetColorAndUpdateColorRD updates the UI field and its render copy (here
            // mtxfs), followed by a redraw.
            LegendBoxBase legendBox = (LegendBoxBase)d;
            Color value = (Color)e.NewValue;
            if (legendBox.m_colorCheckBoxUI == value)
            {
                return;
            }

            ChartTools.SetColorAndUpdateColorRD(ref legendBox.m_colorCheckBoxUI, value, ref legendBox.mtxfs);
            legendBox.InvalidateChart(16u, null);
        }

        internal static void mtxho(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Keeps mtxfy in step with CheckBoxBorderWidth and redraws only on a real change. No
            // coercion is registered, so negative widths are stored as given.
            LegendBoxBase legendBox = (LegendBoxBase)d;
            int value = (int)e.NewValue;
            if (legendBox.mtxfy == value)
            {
                return;
            }

            legendBox.mtxfy = value;
            legendBox.InvalidateChart(16u, null);
        }

        internal static void mtxhp(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Uses the same pattern as the check box color, with the check mark pair
            // m_colorCheckMarkUI and mtxft.
            LegendBoxBase legendBox = (LegendBoxBase)d;
            Color value = (Color)e.NewValue;
            if (legendBox.m_colorCheckMarkUI == value)
            {
                return;
            }

            ChartTools.SetColorAndUpdateColorRD(ref legendBox.m_colorCheckMarkUI, value, ref legendBox.mtxft);
            legendBox.InvalidateChart(16u, null);
        }

        internal static void mtxhq(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a repeated non-null instance is skipped. A null value still disposes the
            // previous font, clears the ref and passes null to ToSharedFont.
            LegendBoxBase legendBox = (LegendBoxBase)d;
            WpfFont font = (WpfFont)e.NewValue;

            if (legendBox.m_fontSeriesTitleRef == font && font != null)
            {
                return;
            }

            // The old font is disposed before the new one is stored, so the box owns whatever
            // fonts are assigned to it.
            if (legendBox.m_fontSeriesTitleRef != null)
            {
                legendBox.m_fontSeriesTitleRef.Dispose();
            }

            legendBox.m_fontSeriesTitleRef = font;

            legendBox.m_fontSeriesTitle = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(legendBox.m_fontSeriesTitleRef);

            if (font != null)
            {
                // Re-parenting lets the font's own changes reach this box and its chart.
                font.SetSubNodeOwners(legendBox);
            }

            legendBox.InvalidateChart(16u, null);
        }

        internal static void mtxhr(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Uses the same pattern as the other color callbacks, for the series title pair
            // m_colorSeriesTitleUI and mtxfu.
            LegendBoxBase legendBox = (LegendBoxBase)d;
            Color value = (Color)e.NewValue;
            if (legendBox.m_colorSeriesTitleUI == value)
            {
                return;
            }

            ChartTools.SetColorAndUpdateColorRD(ref legendBox.m_colorSeriesTitleUI, value, ref legendBox.mtxfu);
            legendBox.InvalidateChart(16u, null);
        }

        internal static void mtxhs(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Uses the same steps as the series title font callback, for the value label font pair
            // m_fontValueTextRef and m_fontValueText.
            LegendBoxBase legendBox = (LegendBoxBase)d;
            WpfFont font = (WpfFont)e.NewValue;

            if (legendBox.m_fontValueTextRef == font && font != null)
            {
                return;
            }

            if (legendBox.m_fontValueTextRef != null)
            {
                legendBox.m_fontValueTextRef.Dispose();
            }

            legendBox.m_fontValueTextRef = font;

            legendBox.m_fontValueText = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(legendBox.m_fontValueTextRef);

            if (font != null)
            {
                font.SetSubNodeOwners(legendBox);
            }

            legendBox.InvalidateChart(16u, null);
        }

        internal static void mtxht(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Uses the same pattern as the other color callbacks, for the value label pair
            // m_colorSeriesValueUI and mtxfv.
            LegendBoxBase legendBox = (LegendBoxBase)d;
            Color value = (Color)e.NewValue;
            if (legendBox.m_colorSeriesValueUI == value)
            {
                return;
            }

            ChartTools.SetColorAndUpdateColorRD(ref legendBox.m_colorSeriesValueUI, value, ref legendBox.mtxfv);
            legendBox.InvalidateChart(16u, null);
        }

        internal static void mtxhu(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Uses the same steps as the other font callbacks, for the units font pair
            // m_fontUnitsTextRef and m_fontUnitsText, except that the new font is not re-parented
            // here.
            LegendBoxBase legendBox = (LegendBoxBase)d;
            WpfFont font = (WpfFont)e.NewValue;

            if (legendBox.m_fontUnitsTextRef == font && font != null)
            {
                return;
            }

            if (legendBox.m_fontUnitsTextRef != null)
            {
                legendBox.m_fontUnitsTextRef.Dispose();
            }

            legendBox.m_fontUnitsTextRef = font;

            legendBox.m_fontUnitsText = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(legendBox.m_fontUnitsTextRef);
            legendBox.InvalidateChart(16u, null);
        }

        internal static void mtxhv(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Uses the same pattern as the other color callbacks, for the units pair
            // m_colorUnitsUI and mtxfw.
            LegendBoxBase legendBox = (LegendBoxBase)d;
            Color value = (Color)e.NewValue;
            if (legendBox.m_colorUnitsUI == value)
            {
                return;
            }

            ChartTools.SetColorAndUpdateColorRD(ref legendBox.m_colorUnitsUI, value, ref legendBox.mtxfw);
            legendBox.InvalidateChart(16u, null);
        }

        internal static void mtxhw(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Switches between series title coloring and the plain title color. The value is
            // stored and a redraw requested only on a change.
            LegendBoxBase legendBox = (LegendBoxBase)d;
            bool value = (bool)e.NewValue;
            if (legendBox.m_bUseSeriesTitlesColors == value)
            {
                return;
            }

            legendBox.m_bUseSeriesTitlesColors = value;
            legendBox.InvalidateChart(16u, null);
        }

        internal static void mtxhx(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A repeated instance returns before SetFill. Otherwise the old fill is disposed and
            // replaced, or rebuilt with defaults when the new value is null.
            LegendBoxBase legendBox = (LegendBoxBase)d;
            Fill value = (Fill)e.NewValue;
            if (legendBox.m_fill == value)
            {
                return;
            }

            legendBox.SetFill(value);
            legendBox.InvalidateChart(96u, null);
        }

        internal static void mtxhy(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The equality check here is the only one for shadows, since SetShadow itself has
            // none.
            LegendBoxBase legendBox = (LegendBoxBase)d;
            Shadow value = (Shadow)e.NewValue;
            if (legendBox.m_shadow == value)
            {
                return;
            }

            legendBox.SetShadow(value);
            legendBox.InvalidateChart(16u, null);
        }

        internal static void mtwoq(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The value arrives already clamped by mtwoy. The hit test, scroll bar placement and
            // mtxhc all read m_iBorderWidth, so all of them follow the change from the next event
            // or draw.
            LegendBoxBase legendBox = (LegendBoxBase)d;
            int value = (int)e.NewValue;
            if (legendBox.m_iBorderWidth == value)
            {
                return;
            }

            legendBox.m_iBorderWidth = value;

            legendBox.InvalidateChart(16u, null);
        }

        internal static void mtwos(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Updates m_colorBorderUI and mtwny together. The scroll bars pick the new color up
            // through mtxgt, which ChildPropertyChanged calls when the colors differ.
            LegendBoxBase legendBox = (LegendBoxBase)d;
            Color value = (Color)e.NewValue;
            if (legendBox.m_colorBorderUI == value)
            {
                return;
            }

            ChartTools.SetColorAndUpdateColorRD(ref legendBox.m_colorBorderUI, value, ref legendBox.mtwny);
            legendBox.InvalidateChart(16u, null);
        }

        internal static void mtxhz(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Stores the flag without an equality check and without a redraw, since it changes
            // only behavior and not the drawing.
            LegendBoxBase legendBox = (LegendBoxBase)d;
            bool value = (bool)e.NewValue;

            legendBox.m_bMoveFromSeriesTitle = value;
        }

        internal static void mtxia(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The value is stored and a redraw requested only when the icon visibility really
            // changes.
            LegendBoxBase legendBox = (LegendBoxBase)d;
            bool value = (bool)e.NewValue;
            if (legendBox.m_bShowIcons == value)
            {
                return;
            }

            legendBox.m_bShowIcons = value;
            legendBox.InvalidateChart(0u, null);
        }

        internal static void mtxib(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // LegendBoxTitleStateUpdateEnabled reads this flag, so turning it off stops title
            // highlighting while the pointer is over the box.
            LegendBoxBase legendBox = (LegendBoxBase)d;
            bool value = (bool)e.NewValue;
            if (legendBox.m_bHighlightSeriesWhenMouseOverTitle == value)
            {
                return;
            }

            legendBox.m_bHighlightSeriesWhenMouseOverTitle = value;
            legendBox.InvalidateChart(0u, null);
        }

        internal static void mtxic(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Uses the same pattern as the other color callbacks, for the highlight pair
            // m_colorHighlightSeriesTitleUI and mtxfr.
            LegendBoxBase legendBox = (LegendBoxBase)d;
            Color value = (Color)e.NewValue;
            if (legendBox.m_colorHighlightSeriesTitleUI == value)
            {
                return;
            }

            ChartTools.SetColorAndUpdateColorRD(ref legendBox.m_colorHighlightSeriesTitleUI, value, ref legendBox.mtxfr);
            legendBox.InvalidateChart(0u, null);
        }

        #region Coerce...

        internal static object mtwoy(DependencyObject d, object baseValue)
        {
            // Works like mtxhm: negative border widths become 0, for example -1 gives 0.
            int coercedValue = (int)baseValue;
            return coercedValue > 0 ? coercedValue : 0;
        }

        #endregion
        #endregion

        #region Font managing

        private void WPFSeriesTitleFont()
        {
            // Creates the default shared font, disposes the old WpfFont, and wraps the new one as
            // a WpfFont owned by this box. Publishing it re-enters mtxhq, which finds the same
            // non-null instance and returns, so the font just built is not disposed.
            m_fontSeriesTitle = DefaultFonts.Create(FontUsage.Default);

            if (m_fontSeriesTitleRef != null)
            {
                m_fontSeriesTitleRef.Dispose();
            }

            m_fontSeriesTitleRef = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatFont(m_fontSeriesTitle, this);
            this.SetCurrentValue(SeriesTitleFontProperty, m_fontSeriesTitleRef);
        }

        private void WPFUnitsFont()
        {
            // Uses the same steps as WPFSeriesTitleFont for the units font; mtxhu returns early on
            // the same instance.
            m_fontUnitsText = DefaultFonts.Create(FontUsage.Default);

            if (m_fontUnitsTextRef != null)
            {
                m_fontUnitsTextRef.Dispose();
            }

            m_fontUnitsTextRef = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatFont(m_fontUnitsText, this);
            this.SetCurrentValue(UnitsFontProperty, m_fontUnitsTextRef);
        }

        private void WPFValueFont()
        {
            // Uses the same steps as WPFSeriesTitleFont for the value label font; mtxhs returns
            // early on the same instance.
            m_fontValueText = DefaultFonts.Create(FontUsage.Default);

            if (m_fontValueTextRef != null)
            {
                m_fontValueTextRef.Dispose();
            }

            m_fontValueTextRef = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatFont(m_fontValueText, this);
            this.SetCurrentValue(ValueLabelFontProperty, m_fontValueTextRef);
        }
        #endregion

        #region Font member variables
        #region Dependency property internals
        /// <summary>Series title font reference.</summary>
        internal WpfFont m_fontSeriesTitleRef;
        /// <summary>
        /// This rendering font is rebuilt from m_fontSeriesTitleRef by mtxhq and OnDeserialized, so
        /// the two stay paired.
        /// </summary>
        internal global::ElvaRo.RenderingDefinitions.SharedFont m_fontSeriesTitle; // Font used for rendering SeriesTitle
        /// <summary>Legendbox values text font reference.</summary>
        internal WpfFont m_fontValueTextRef;
        /// <summary>Font used for rendering values</summary>
        internal global::ElvaRo.RenderingDefinitions.SharedFont m_fontValueText;
        /// <summary>Legendbox units text font reference.</summary>
        internal WpfFont m_fontUnitsTextRef;
        /// <summary>Font used for rendering Units</summary>
        internal global::ElvaRo.RenderingDefinitions.SharedFont m_fontUnitsText;
        #endregion
        #endregion
    }
}
