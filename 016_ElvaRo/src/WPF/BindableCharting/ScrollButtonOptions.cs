namespace ElvaRo.WPF.BindableCharting
{
    using System;
    using System.Windows;
    using System.ComponentModel;
    using System.Runtime.Serialization;

    using RenderingDefinitions;
    using TypeConverters;
    using ElvaRo.Common.InternalExtensions;

    /// <summary>
    /// Scroll button options.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Scroll button options.")]
    public class ScrollButtonOptions : ScrollThumbOptions
    {
        #region Fields

        internal PointShapeStyle m_symbol;

        internal double m_dWidth = 10;

        #endregion Fields

        #region Dependency properties

        public static readonly DependencyProperty WidthProperty = ChartNode.RegisterDependencyProperty<double, ScrollButtonOptions>("Width", 0.0,
            new PropertyChangedCallback(OnWidthChanged),
            new ChartNode.CoerceValueDelegate(OnWidthValidateValue));

        [Description("Width.")]
        [DefaultValue(20)]
        public int Width
        {
            get
            {
                // The stored double is truncated, so 12.7 reads back as 12.
                return (int)(double)GetValue(ScrollButtonOptions.WidthProperty);
            }
            set
            {
                SetValue(ScrollButtonOptions.WidthProperty, (double)value);
            }
        }

        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(PointShapeStyle), typeof(ScrollButtonOptions),
            new PropertyMetadata(null, OnIconChanged));

        [Description("Arrow icons inside button.")]
        public PointShapeStyle Icon
        {
            get
            {
                return (PointShapeStyle)GetValue(ScrollButtonOptions.IconProperty);
            }
            set
            {
                SetValue(ScrollButtonOptions.IconProperty, value);
            }
        }

        #endregion Dependency properties

        #region Constructors

        /// <summary>
        /// Registers this type's own AutoSize change handler, which sets both the width and the
        /// height of the button shape. The default stays true.
        /// </summary>
        static ScrollButtonOptions()
        {
            ScrollButtonOptions.AutoSizeProperty.OverrideMetadata(typeof(ScrollButtonOptions), 
                new PropertyMetadata(true, new PropertyChangedCallback(OnAutoSizeChanged)));
        }

        public ScrollButtonOptions()
          : base()
        {
            Initialize();
        }

        public ScrollButtonOptions(ScrollBarBase owner)
          : base(owner)
        {
            Initialize();
        }

        #endregion Constructors

        #region Methods

        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new ScrollButtonOptions();
        }

        private void Initialize()
        {
            InitializeProperties();
        }

        /// <summary>
        /// Builds the default arrow icon: a triangle with an edge gradient in three colours, a 30
        /// degree angle, 10 by 10. The fields are filled first and then pushed through
        /// SetCurrentValue, which leaves any binding in place.
        /// </summary>
        private void InitializeProperties()
        {
            this.m_symbol = new PointShapeStyle(this);

            ChartTools.SetColorRD(ref this.m_symbol.m_color1, ColorRD.Orange, ref this.m_symbol.m_color1UI);
            ChartTools.SetColorRD(ref this.m_symbol.m_color2, ColorRD.Black, ref this.m_symbol.m_color2UI);
            ChartTools.SetColorRD(ref this.m_symbol.m_color3, ColorRD.White, ref this.m_symbol.m_color3UI);
            this.m_symbol.m_enumLinearGradientDirection = Direction.Right;
            this.m_symbol.m_enumGradientFill = GradientFillPoint.Edge;
            this.m_symbol.m_enumShape = Shape.Triangle;
            this.m_symbol.m_dAngle = 30;
            this.m_symbol.m_dHeight = 10;
            this.m_symbol.m_dWidth = this.m_dWidth;

            this.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, this.m_symbol.m_color1.ToPlatColor());
            this.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, this.m_symbol.m_color2.ToPlatColor());
            this.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color3Property, this.m_symbol.m_color3.ToPlatColor());
            this.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.LinearGradientDirectionProperty, this.m_symbol.m_enumLinearGradientDirection);
            this.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.GradientFillProperty, this.m_symbol.m_enumGradientFill);
            this.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.ShapeProperty, this.m_symbol.m_enumShape);
            this.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.AngleProperty, this.m_symbol.m_dAngle);
            this.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.HeightProperty, this.m_symbol.m_dHeight);
            this.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.WidthProperty, this.m_symbol.m_dWidth);
            
            // m_dWidth already equals the icon width, so OnWidthChanged returns early here without
            // touching the button shape or redrawing.
            SetCurrentValue(ScrollButtonOptions.WidthProperty, this.m_symbol.m_dWidth);
            SetCurrentValue(ScrollButtonOptions.HeightProperty, this.m_symbol.m_dHeight);
            // m_symbol already holds this instance, so OnIconChanged sees no change and returns.
            // The icon just built is therefore not disposed.
            SetCurrentValue(ScrollButtonOptions.IconProperty, this.m_symbol);
        }

        /// <summary>
        /// Also makes this object the owner of the icon. The result is true if either call reports
        /// a change.
        /// </summary>
        internal override bool SetSubNodeOwners(IChartNodeInt owner)
        {
            bool b = base.SetSubNodeOwners(owner);
            if (m_symbol != null)
            {
                b |= m_symbol.SetSubNodeOwners(this);
            }
            return (b);
        }

        #region Event Callbacks

        /// <summary>
        /// With AutoSize on, the button width is taken from the owner bar's height and the height
        /// copies it, which gives a square button. With it off, the stored Width and Height are
        /// used.
        /// </summary>
        internal static void OnAutoSizeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ScrollButtonOptions sbtop = (ScrollButtonOptions)o;
            bool newValue = (bool)e.NewValue;
            if (sbtop.m_bAutoSize == newValue)
            {
                return;
            }
            sbtop.m_bAutoSize = newValue;

            if (sbtop.m_bAutoSize == true)
            {
                sbtop.m_buttonShape.m_dWidth = sbtop.m_owner.m_size.Height;
                sbtop.m_buttonShape.m_dHeight = sbtop.m_buttonShape.m_dWidth;
            }
            else
            {
                sbtop.m_buttonShape.m_dWidth = sbtop.m_dWidth;
                sbtop.m_buttonShape.m_dHeight = sbtop.m_dHeight;
            }
            sbtop.InvalidateChart(0, null);
        }
        internal static void OnWidthChanged(System.Windows.DependencyObject o, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            ScrollButtonOptions sbtop = (ScrollButtonOptions)o;

            double newValue = (double)e.NewValue;
            if (sbtop.m_dWidth == newValue)
            {
                return;
            }
            sbtop.m_dWidth = newValue;
            if (sbtop.m_bAutoSize == true)
            {
                sbtop.m_buttonShape.m_dWidth = sbtop.m_owner is VerticalScrollBar ? sbtop.m_owner.m_size.Width : sbtop.m_owner.m_size.Height;
            }
            else
            {
                sbtop.m_buttonShape.m_dWidth = sbtop.m_dWidth;
            }
            sbtop.InvalidateChart(0, null);
        }

        /// <summary>
        /// Setting the same icon instance again is ignored. Any other value, including null, goes
        /// through Icon_changed and redraws the chart.
        /// </summary>
        internal static void OnIconChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ScrollButtonOptions o1 = (ScrollButtonOptions)o;
            PointShapeStyle n1 = (PointShapeStyle)e.NewValue;
            if (o1.m_symbol == n1)
            {
                return;
            }
            o1.Icon_changed(n1);
            o1.InvalidateChart(0, null);
        }


        #endregion Event Callbacks

        #region Property setters

        /// <summary>
        /// Widths below 1 are raised to 1, so 0.4 and -5 both become 1.
        /// </summary>
        internal static object OnWidthValidateValue(DependencyObject d,object value)
        {
            double width = (double)value;
            if (width < 1)
            { width = 1; }
            return width;
        }

        #endregion Property setters

        #region Other Protected Methods

        /// <summary>
        /// m_buttonShape is cleared before base.Dispose runs, so the base class finds it null and
        /// does not dispose it a second time.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.m_symbol != null)
                {
                    this.m_symbol.Dispose();
                }
                if (this.m_buttonShape != null)
                {
                    this.m_buttonShape.Dispose();
                }
            }
            this.m_buttonShape = null;
            this.m_owner = null;
            this.m_symbol = null;
            base.Dispose(disposing);
        }

        #endregion Other Protected methods

        #region Private Methods

        /// <summary>
        /// Disposes the previous icon, then adopts the new one and makes this object its owner. A
        /// null icon is replaced by a freshly built default, which also resets Width, Height and
        /// Icon.
        /// </summary>
        private void Icon_changed(PointShapeStyle n)
        {
            if (this.m_symbol != null)
            {
                this.m_symbol.Dispose();
            }
            this.m_symbol = n;
            if (this.m_symbol != null)
            {
                this.m_symbol.SetSubNodeOwners(this);
                return;
            }
            this.InitializeProperties();
        }

        #endregion Private methods

        #region Serialization

        /// <summary>
        /// Rebuilds the three icon ColorRD values from the stored WPF colours.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {

            this.m_symbol.m_color1 = this.m_symbol.m_color1UI.ToColorRD();
            this.m_symbol.m_color2 = this.m_symbol.m_color2UI.ToColorRD();
            this.m_symbol.m_color3 = this.m_symbol.m_color3UI.ToColorRD();

        }

        #endregion Serialization

        #endregion Methods
    }
}
