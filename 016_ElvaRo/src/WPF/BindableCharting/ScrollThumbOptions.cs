namespace ElvaRo.WPF.BindableCharting
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.ComponentModel;
    using System.Runtime.Serialization;

    using RenderingDefinitions;
    using TypeConverters;
    using ElvaRo.Common.InternalExtensions;

    /// <summary>
    /// Represents a scroll bar thumb.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Represents a scroll bar thumb.")]
    public class ScrollThumbOptions : ChartNode
    {
        #region Fields

        /// <summary>
        /// These fields mirror the dependency properties. Each change callback compares against
        /// them so that setting an unchanged value does not redraw.
        /// </summary>
        internal bool m_bAutoSize;

        /// <summary>
        /// The shape actually drawn for the thumb. The dependency properties are copied into it.
        /// </summary>
        internal PointShapeStyle m_buttonShape;

        /// <summary>
        /// The height the user asked for. It is applied to the shape only while AutoSize is off.
        /// </summary>
        internal double m_dHeight;

        /// <summary>
        /// Not serialized. UpdateOwners sets it again from the node's owner.
        /// </summary>
        [NonSerialized]
        internal ScrollBarBase m_owner;

        internal ScrollButtonStyle m_style;

        #endregion Fields

        #region Dependency properties

        public static readonly DependencyProperty AutoSizeProperty = DependencyProperty.Register("AutoSize", 
            typeof(bool), typeof(ScrollThumbOptions), 
            new PropertyMetadata(true, new PropertyChangedCallback(OnAutoSizeChanged)));

        [Description("Gets or sets if automatically size the scroll buttons. Height is set to match bar height. This is a dependency property.")]
        [DefaultValue(true)]
        public bool AutoSize
        {
            get
            {
                return (bool)GetValue(ScrollThumbOptions.AutoSizeProperty);
            }
            set
            {
                SetValue(ScrollThumbOptions.AutoSizeProperty, value);
            }
        }


        /// <summary>
        /// Values below 1 are raised to 1 by OnHeightValidateValue. The getter truncates, so 7.9
        /// reads back as 7.
        /// </summary>
        public static readonly DependencyProperty HeightProperty = ChartNode.RegisterDependencyProperty<double, ScrollThumbOptions>("Height", 20.0, 
            new PropertyChangedCallback(OnHeightChanged),
            new ChartNode.CoerceValueDelegate(OnHeightValidateValue));

        [Description("Gets or sets height. This is a dependency property.")]
        [DefaultValue(20)]
        public int Height
        {
            get
            {
                return (int)(double)GetValue(ScrollThumbOptions.HeightProperty);
            }
            set
            {
                SetValue(ScrollThumbOptions.HeightProperty, (double)value);
            }
        }

        /// <summary>
        /// The constructor replaces this registered default with the button shape's first colour,
        /// so a new instance reports that colour instead.
        /// </summary>
        public static readonly DependencyProperty Color1Property = DependencyProperty.Register("Color1", typeof(System.Windows.Media.Color),
            typeof(ScrollThumbOptions), new PropertyMetadata(Colors.Red, new PropertyChangedCallback(OnColorChanged1)));

        [Description("Gets or sets color 1. This is a dependency property.")]
        public System.Windows.Media.Color Color1
        {
            get
            {
                return (System.Windows.Media.Color)GetValue(ScrollThumbOptions.Color1Property);
            }
            set
            {
                SetValue(ScrollThumbOptions.Color1Property, value);
            }
        }

        public static readonly DependencyProperty Color2Property = DependencyProperty.Register("Color2", typeof(System.Windows.Media.Color),
            typeof(ScrollThumbOptions), new PropertyMetadata(Colors.Red, new PropertyChangedCallback(OnColorChanged2)));

        [Description("Gets or sets color 2. This is a dependency property.")]
        public System.Windows.Media.Color Color2
        {
            get
            {
                return (System.Windows.Media.Color)GetValue(ScrollThumbOptions.Color2Property);
            }
            set
            {
                SetValue(ScrollThumbOptions.Color2Property, value);
            }
        }

        public static readonly DependencyProperty GradientFillProperty = DependencyProperty.Register("GradientFill", typeof(GradientFillPoint), typeof(ScrollThumbOptions),
            new PropertyMetadata(GradientFillPoint.Linear, new PropertyChangedCallback(OnGradientFillChanged)));

        [Description("Gets or sets gradient fill. This is a dependency property.")]
        public GradientFillPoint GradientFill
        {
            get
            {
                return (GradientFillPoint)GetValue(ScrollThumbOptions.GradientFillProperty);
            }
            set
            {
                SetValue(ScrollThumbOptions.GradientFillProperty, value);
            }
        }

        public static readonly DependencyProperty LinearGradientDirectionProperty = DependencyProperty.Register("LinearGradientDirection", typeof(Direction), typeof(ScrollThumbOptions),
            new PropertyMetadata(Direction.Down, new PropertyChangedCallback(OnLinearGradientDirectionChanged)));

        [Description("Gets or sets gradient direction. This is a dependency property.")]
        [DefaultValue(Direction.Down)]
        public Direction LinearGradientDirection
        {
            get
            {
                return (Direction)GetValue(ScrollThumbOptions.LinearGradientDirectionProperty);
            }
            set
            {
                SetValue(ScrollThumbOptions.LinearGradientDirectionProperty, value);
            }
        }


        /// <summary>
        /// Negative widths are raised to 0. The constructor sets the width to 1.
        /// </summary>
        public static readonly DependencyProperty BorderWidthProperty = ChartNode.RegisterDependencyProperty<double, ScrollThumbOptions>("BorderWidth", 0.0,
            new PropertyChangedCallback(OnBorderWidthChanged), 
            new ChartNode.CoerceValueDelegate(OnBorderWidthValidateValue));

        [Description("Gets or sets border width. This is a dependency property.")]
        [DefaultValue(typeof(System.Double), "0")]
        public double BorderWidth
        {
            get
            {
                return (double)GetValue(ScrollThumbOptions.BorderWidthProperty);
            }
            set
            {
                SetValue(ScrollThumbOptions.BorderWidthProperty, value);
            }
        }


        /// <summary>
        /// Stored in the shape's fourth colour slot, m_color4.
        /// </summary>
        public static readonly DependencyProperty BorderColorProperty = DependencyProperty.Register("BorderColor", typeof(System.Windows.Media.Color),
            typeof(ScrollThumbOptions), new PropertyMetadata(Colors.Red, new PropertyChangedCallback(OnBorderColorChanged)));

        [Description("Gets or sets border color. This is a dependency property.")]
        public System.Windows.Media.Color BorderColor
        {
            get
            {
                return (System.Windows.Media.Color)GetValue(ScrollThumbOptions.BorderColorProperty);
            }
            set
            {
                SetValue(ScrollThumbOptions.BorderColorProperty, value);
            }
        }

        /// <summary>
        /// Rectangle maps to a rectangular shape, and every other value gives a circle.
        /// </summary>
        public static readonly DependencyProperty StyleProperty = DependencyProperty.Register("Style", typeof(ScrollButtonStyle), typeof(ScrollThumbOptions), 
            new PropertyMetadata(ScrollButtonStyle.Rectangle, new PropertyChangedCallback(OnStyleChanged)));

        [Description("Gets or sets button style. This is a dependency property.")]
        [DefaultValue(ScrollButtonStyle.Rectangle)]
        public ScrollButtonStyle Style
        {
            get
            {
                return (ScrollButtonStyle)GetValue(ScrollThumbOptions.StyleProperty);
            }
            set
            {
                SetValue(ScrollThumbOptions.StyleProperty, value);
            }
        }

        #endregion Dependency properties

        #region Constructors

        public ScrollThumbOptions()
          : base()
        {
            Initialize();
        }

        public ScrollThumbOptions(ScrollBarBase owner)
          : base(owner)
        {
            Initialize();
        }

        #endregion Constructors

        #region Methods

        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new ScrollThumbOptions();
        }

        /// <summary>
        /// Only references are copied, so the clone and its source share one button shape and one
        /// owner. Disposing either one disposes the shape both of them draw.
        /// </summary>
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);
            ScrollThumbOptions source = sourceFreezable as ScrollThumbOptions;
            this.m_buttonShape = source.m_buttonShape;
            this.m_owner = source.m_owner;
        }

        /// <summary>
        /// Fields get known values before InitializeProperties runs, because the change callbacks
        /// fired by SetCurrentValue compare against them. m_owner stays null until UpdateOwners,
        /// even when an owner was passed to the constructor.
        /// </summary>
        private void Initialize()
        {
            this.m_bAutoSize = true;
            this.m_buttonShape = null;
            this.m_dHeight = 20;
            this.m_owner = null;
            InitializeProperties();
        }

        private void InitializeProperties()
        {
            // Builds the default thumb: a rectangle with a downward linear gradient, 10 by 10,
            // with a border width of 1.
            this.m_buttonShape = new PointShapeStyle(this);

            ChartTools.SetColorRD(ref this.m_buttonShape.m_color1, ColorRD.FromArgb(240, 240, 240), ref this.m_buttonShape.m_color1UI);
            ChartTools.SetColorRD(ref this.m_buttonShape.m_color2, ColorRD.FromArgb(100, 100, 100), ref this.m_buttonShape.m_color2UI);
            ChartTools.SetColorRD(ref this.m_buttonShape.m_color3, ColorRD.White, ref this.m_buttonShape.m_color3UI);
            this.m_buttonShape.m_enumLinearGradientDirection = Direction.Down;
            this.m_buttonShape.m_enumGradientFill = GradientFillPoint.Linear;
            this.m_buttonShape.m_enumShape = Shape.Rectangle;
            this.m_buttonShape.m_dHeight = 10;
            this.m_buttonShape.m_dWidth = 10;
            this.m_buttonShape.m_dBorderWidth = 1;

            SetCurrentValue(ScrollThumbOptions.Color1Property, this.m_buttonShape.m_color1.ToPlatColor());
            SetCurrentValue(ScrollThumbOptions.Color2Property, this.m_buttonShape.m_color2.ToPlatColor());
            SetCurrentValue(ScrollThumbOptions.LinearGradientDirectionProperty, this.m_buttonShape.m_enumLinearGradientDirection);
            SetCurrentValue(ScrollThumbOptions.GradientFillProperty, this.m_buttonShape.m_enumGradientFill);
            // m_style is pushed as it stands. OnStyleChanged compares it with itself and returns,
            // so the shape stays the Rectangle set above.
            SetCurrentValue(ScrollThumbOptions.StyleProperty, this.m_style);
            SetCurrentValue(ScrollThumbOptions.BorderWidthProperty, this.m_buttonShape.m_dBorderWidth);
            // The value 10 differs from the 20 set in Initialize, so OnHeightChanged stores 10.
            // There is no owner yet, so the shape's height stays as set above.
            SetCurrentValue(ScrollThumbOptions.HeightProperty, this.m_buttonShape.m_dHeight);
        }

        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {

            // Rebuilds the three ColorRD values from their stored WPF colours after
            // deserialization.
            this.m_buttonShape.m_color1 = this.m_buttonShape.m_color1UI.ToColorRD();
            this.m_buttonShape.m_color2 = this.m_buttonShape.m_color2UI.ToColorRD();
            this.m_buttonShape.m_color3 = this.m_buttonShape.m_color3UI.ToColorRD();
            
        }

        #region Event Callbacks

        internal static void OnAutoSizeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ScrollThumbOptions sbtop = (ScrollThumbOptions)o;
            bool newValue = (bool)e.NewValue;
            if (sbtop.m_bAutoSize == newValue)
            {
                return;
            }
            sbtop.autosize_changed(newValue);
            sbtop.InvalidateChart(0, null);
        }
        /// <summary>
        /// With AutoSize on, the shape's height follows the owner bar's height. Without an owner it
        /// keeps its current height until UpdateOwners runs. With AutoSize off, the requested
        /// height is used.
        /// </summary>
        internal static void OnHeightChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ScrollThumbOptions sbtop = (ScrollThumbOptions)o;
            double newValue = (double)e.NewValue;
            if (sbtop.m_dHeight == newValue)
            {
                return;
            }
            sbtop.m_dHeight = newValue;
            if (sbtop.m_bAutoSize == true)
            {
                if (sbtop.m_owner != null)
                {
                    sbtop.m_buttonShape.m_dHeight = sbtop.m_owner.m_size.Height;
                }
            }
            else
            {
                sbtop.m_buttonShape.m_dHeight = sbtop.m_dHeight;
            }

            sbtop.InvalidateChart(0, null);
        }

        /// <summary>
        /// The WPF colour is converted to ColorRD before the comparison, so setting an equal colour
        /// does not redraw.
        /// </summary>
        internal static void OnColorChanged1(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ScrollThumbOptions sbtop = (ScrollThumbOptions)o;
            ColorRD newValue = ((System.Windows.Media.Color)e.NewValue).ToColorRD();
            if (sbtop.m_buttonShape.m_color1 == newValue)
            {
                return;
            }
            sbtop.m_buttonShape.m_color1 = newValue;
            sbtop.InvalidateChart(0, null);
        }
        internal static void OnColorChanged2(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ScrollThumbOptions sbtop = (ScrollThumbOptions)o;
            ColorRD newValue = ((System.Windows.Media.Color)e.NewValue).ToColorRD();
            if (sbtop.m_buttonShape.m_color2 == newValue)
            {
                return;
            }
            sbtop.m_buttonShape.m_color2 = newValue;
            sbtop.InvalidateChart(0, null);
        }

        internal static void OnGradientFillChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ScrollThumbOptions sbtop = (ScrollThumbOptions)o;
            GradientFillPoint newValue = (GradientFillPoint)e.NewValue;
            if (sbtop.m_buttonShape.m_enumGradientFill == newValue)
            {
                return;
            }
            sbtop.m_buttonShape.m_enumGradientFill = newValue;
            sbtop.InvalidateChart(0, null);
        }
        internal static void OnLinearGradientDirectionChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ScrollThumbOptions sbtop = (ScrollThumbOptions)o;
            Direction newValue = (Direction)e.NewValue;
            if (sbtop.m_buttonShape.m_enumLinearGradientDirection == newValue)
            {
                return;
            }
            sbtop.m_buttonShape.m_enumLinearGradientDirection = newValue;
            sbtop.InvalidateChart(0, null);
        }

        internal static void OnBorderWidthChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ScrollThumbOptions sbtop = (ScrollThumbOptions)o;
            double newValue = (double)e.NewValue;
            if (sbtop.m_buttonShape.m_dBorderWidth == newValue)
            {
                return;
            }
            sbtop.m_buttonShape.m_dBorderWidth = newValue;
            sbtop.InvalidateChart(0, null);
        }
        internal static void OnBorderColorChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ScrollThumbOptions sbtop = (ScrollThumbOptions)o;
            ColorRD newValue = ((System.Windows.Media.Color)e.NewValue).ToColorRD();
            if (sbtop.m_buttonShape.m_colorBorder == newValue)
            {
                return;
            }
            sbtop.m_buttonShape.m_colorBorder = newValue;
            sbtop.InvalidateChart(0, null);
        }

        internal static void OnStyleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ScrollThumbOptions sbtop = (ScrollThumbOptions)o;
            ScrollButtonStyle newValue = (ScrollButtonStyle)e.NewValue;
            if (sbtop.m_style == newValue)
            {
                return;
            }
            sbtop.style_changed(newValue);
            sbtop.InvalidateChart(0, null);
        }
        #endregion Event Callbacks

        #region Property setters

        internal static object OnHeightValidateValue(DependencyObject d, object value) 
        {
            double height = (double)value;
            if (height < 1)
            { height = 1; }
            return height;
        }

        /// <summary>
        /// For example, -2 becomes 0, and 0 is kept.
        /// </summary>
        internal static object OnBorderWidthValidateValue(DependencyObject d, object value)
        {
            double borderWidth = (double)value;

            if (borderWidth < 0)
            { borderWidth = 0; }
            return borderWidth;
        }

        private void style_changed(ScrollButtonStyle n)
        {
            this.m_style = n;
            if (this.m_style == ScrollButtonStyle.Rectangle)
            {
                this.m_buttonShape.m_enumShape = Shape.Rectangle;
                return;
            }
            this.m_buttonShape.m_enumShape = Shape.Circle;
        }

        /// <summary>
        /// Switching AutoSize on takes the width from a vertical owner bar, else the height.
        /// Switching it off restores the requested height.
        /// </summary>
        private void autosize_changed(bool n)
        {
            this.m_bAutoSize = n;
            if (this.m_bAutoSize == true)
            {
                if (this.m_owner is VerticalScrollBar)
                {
                    this.m_buttonShape.m_dWidth = this.m_owner.m_size.Width;
                    return;
                }
                this.m_buttonShape.m_dHeight = this.m_owner.m_size.Height;
                return;
            }
            this.m_buttonShape.m_dHeight = this.m_dHeight;
        }

        #endregion Property setters

        #region Other Protected Methods

        /// <summary>
        /// References are cleared on both paths, so a call that is not disposing also drops the
        /// shape and the owner.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.m_buttonShape != null)
                {
                    this.m_buttonShape.Dispose();
                }
            }
            this.m_buttonShape = null;
            this.m_owner = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs when the node is attached to an owner. m_owner becomes null if that owner is not a
        /// ScrollBarBase. With AutoSize on, a vertical bar makes the thumb as wide as the bar and a
        /// horizontal bar makes it as tall as the bar. With AutoSize off, only the height is reset
        /// to the requested value and the width is left unchanged.
        /// </summary>
        internal override bool SetSubNodeOwners(IChartNodeInt owner)
        {
            bool flag;
            flag = base.SetSubNodeOwners(owner);
            this.m_owner = ((IChartNodeInt)this).Parent as ScrollBarBase;
            bool v = false;
            if (((IChartNodeInt)this).Parent is VerticalScrollBar)
            {
                v = true;
            }
            flag |= this.m_buttonShape.SetSubNodeOwners(this);
            if (this.m_bAutoSize == true)
            {
                if (v == true)
                {
                    this.m_buttonShape.m_dWidth = this.m_owner.m_size.Width;
                }
                else
                {
                    this.m_buttonShape.m_dHeight = this.m_owner.m_size.Height;
                }
                return flag;
            }
            this.m_buttonShape.m_dHeight = this.m_dHeight;
            return flag;
        }
        #endregion Other Protected methods

        #endregion Methods
    }
}
