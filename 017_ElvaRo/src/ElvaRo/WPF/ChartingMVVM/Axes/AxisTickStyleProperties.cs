using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;//Color
using System.ComponentModel;

namespace ElvaRo.WPF.ChartingMVVM.Axes
{
    /// <summary>
    /// Axis tick style class. This includes tick style data also for round chart views.
    /// </summary>
    [Serializable]
    [Description("Axis tick style class.")]
    public class AxisTickStyle : ChartNode
    {
        /// <summary>
        /// Identifies the LineLength dependency property.
        /// </summary>        
        public static readonly DependencyProperty LineLengthProperty;
        
        /// <summary>
        /// Not serialized, so this is null after deserialization until something sets it again.
        /// </summary>
        [NonSerialized]
        internal AxisBase m_axisTopParent;

        /// <summary>
        /// Not serialized; RestoreTransients rebuilds it from m_colorUI after deserialization.
        /// </summary>
        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.ColorRD m_colorPrivate = ElvaRo.RenderingDefinitions.ColorRD.White;
        /// <summary>
        /// Serialized, and the source from which m_colorPrivate is rebuilt, so the two must be kept
        /// in step.
        /// </summary>
        internal Color m_colorUI;
        /// <summary>
        /// Mirrors of the dependency property values. The change handlers compare against them to
        /// skip redundant redraw commands, so their defaults match the registered defaults (5,
        /// true, Near, White).
        /// </summary>
        internal int m_iLineLength = 5;
        internal bool m_bVisible = true;
        internal Alignment m_enumAlignment = Alignment.Near;

        /// <summary>
        /// Identifies the Visible dependency property.
        /// </summary>        
        public static readonly DependencyProperty VisibleProperty;

        /// <summary>
        /// Identifies the Alignment dependency property.
        /// </summary>        
        public static readonly DependencyProperty AlignmentProperty;

        /// <summary>
        /// Identifies the Color dependency property.
        /// </summary>
        public static readonly DependencyProperty ColorProperty;

        /// <summary>
        /// Axis tick style constructor.
        /// </summary>
        public AxisTickStyle():
            this(null)
        {
        }

        /// <summary>
        /// Axis tick style constructor.
        /// </summary>
        /// <param name="owner">Parent view.</param>
        public AxisTickStyle(IChartNode owner):
            base(owner)
        {
            Construct();
        }
        
        /// <summary>
        /// Releases the managed and unmanaged resources used by the tick style object.
        /// </summary>
        /// <param name="disposing">True to indicate that Dispose was called directly or indirectly from a user's code; false to indicate that Dispose was called by the runtime from inside the finalizer and should not reference other objects.</param>
        protected override void Dispose(bool disposing)
        {            
            // Drops the parent axis reference before base disposal runs.
            m_axisTopParent = null;
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Initializes the default tick style values.
        /// </summary>
        protected virtual void Construct()
        {
            m_iLineLength = 5;
            m_enumAlignment = Alignment.Near;            
            
            // Sets both m_colorUI and m_colorPrivate from white, so the pair is consistent before
            // the properties are pushed.
            SetColorPrivate(ElvaRo.RenderingDefinitions.JavaColor.ConvertColor(ElvaRo.RenderingDefinitions.ColorRD.White));

            // SetCurrentValue changes the effective value without replacing the value source, so
            // later bindings or styles still apply. The fields already hold these values, so the
            // change handlers find no difference and issue no command.
            this.SetCurrentValue(LineLengthProperty, m_iLineLength);
            this.SetCurrentValue(AlignmentProperty, m_enumAlignment);
            this.SetCurrentValue(ColorProperty, m_colorUI);
        }

        #region PRIVATE PROPERTIES

        private void SetColorPrivate(Color color_)
        {            
            // m_colorUI is assigned first because m_colorPrivate is converted from it.
            m_colorUI = color_;
            
            m_colorPrivate = ElvaRo.RenderingDefinitions.JavaColor.ConvertColor(m_colorUI);
        }
        #endregion

        [System.Runtime.Serialization.OnDeserialized]
        private void RestoreTransients(System.Runtime.Serialization.StreamingContext context_)
        {
            // Rebuilds the non-serialized colour from the deserialized m_colorUI.
            SetColorPrivate(m_colorUI);                       
        }

        /// <summary>
        /// Gets string presentation of the object.
        /// </summary>
        /// <returns>String presentation.</returns>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Handles the LineLength property change.
        /// </summary>
        /// <param name="riveConnector_">AxisTickStyle object on which the property changed.</param>
        /// <param name="e_">Event arguments.</param>
        static void LineLengthPropertyChanged(DependencyObject riveConnector_, DependencyPropertyChangedEventArgs e_)
        {
            AxisTickStyle elem = (AxisTickStyle)riveConnector_;
            int nNewVal = (int)e_.NewValue;
            
            // Redraw is requested only on a real change, so pushing an equal value costs nothing.
            if (elem.m_iLineLength != nNewVal)
            {
                elem.m_iLineLength = nNewVal;
                elem.InvokeCommand(ChartCommand.AFFECTS_TICK_STYLE, null);
            }
        }

        static void VisiblePropertyChanged(DependencyObject riveConnector_, DependencyPropertyChangedEventArgs e_)
        {
            AxisTickStyle elem = (AxisTickStyle)riveConnector_;
            bool bNewVal = (bool)e_.NewValue;

            if (elem.m_bVisible != bNewVal)
            {
                elem.m_bVisible = bNewVal;
                elem.InvokeCommand(ChartCommand.AFFECTS_TICK_STYLE, null);
            }
        }

        static void AlignmentPropertyChanged(DependencyObject riveConnector_, DependencyPropertyChangedEventArgs e_)
        {
            AxisTickStyle elem = (AxisTickStyle)riveConnector_;
            Alignment enumNewVal = (Alignment)e_.NewValue;

            if (elem.m_enumAlignment != enumNewVal)
            {
                elem.m_enumAlignment = enumNewVal;
                elem.InvokeCommand(ChartCommand.AFFECTS_TICK_STYLE, null);
            }
        }

        static void ColorPropertyChanged(DependencyObject riveConnector_, DependencyPropertyChangedEventArgs e_)
        {
            AxisTickStyle elem = (AxisTickStyle)riveConnector_;
            Color colorNewVal = (Color)e_.NewValue;

            if (elem.m_colorUI != colorNewVal)
            {
                // Goes through SetColorPrivate so that both colour representations change
                // together.
                elem.SetColorPrivate(colorNewVal);
                elem.InvokeCommand(ChartCommand.AFFECTS_TICK_STYLE, null);
            }
        }

        /// <summary>
        /// Accepts zero and above; a length of 0 is allowed.
        /// </summary>
        static bool IsValidChiselLineLength( object value_)
        {
            int val = (int)value_;
            return 0 <= val;
        }

        static object CoerceChiselLineLengthProperty(DependencyObject riveConnector_, object value_)
        {
            AxisTickStyle elem = (AxisTickStyle)riveConnector_;
            int val = (int)value_;
            // Clamps to a minimum of 0, e.g. -3 becomes 0.
            if (val < 0) val = 0;
            return val;
        }

        #region PUBLIC PROPERTIES

        [Description("Gets or sets line length. This is a dependency property.")]
        public int LineLength
        {
            get { return (int)GetValue(LineLengthProperty); }
            set { SetValue(LineLengthProperty, value); }
        }

        [Description("Gets or sets division ticks visibility. This is a dependency property.")]
        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        [Description("Gets or sets alignment. This is a dependency property.")]
        public Alignment Alignment
        {
            get { return (Alignment)GetValue(AlignmentProperty); }
            set { SetValue(AlignmentProperty, value); }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Description("Gets or sets line color. This is a dependency property.")]
        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
        #endregion

        /// <summary>
        /// Creates a new instance of the Freezable derived class.
        /// </summary>
        /// <returns>The new instance.</returns>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning builds the copy from this, so it must return the most derived
            // type. AxisTickStyleRound overrides it for that reason.
            return new AxisTickStyle();
        }

        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);

            // This plain field is not a dependency property, so Freezable cloning does not copy
            // it. The clone shares the source's parent reference rather than a copy of it.
            m_axisTopParent = ((AxisTickStyle)sourceFreezable).m_axisTopParent;
        }

        /// <summary>
        /// The registered defaults here must stay equal to the field initializers, or the first
        /// change comparison would be made against a wrong mirror value.
        /// </summary>
        static AxisTickStyle()
        {
            LineLengthProperty =  ChartNode.RegisterProperty<int, AxisTickStyle>(
  global::jjkxj.mudtt( 77489),
              5, LineLengthPropertyChanged, CoerceChiselLineLengthProperty, IsValidChiselLineLength);

            VisibleProperty = DependencyProperty.Register(global::jjkxj.mudtt( 77452), typeof(bool), typeof(AxisTickStyle),
                                                   new PropertyMetadata(true, VisiblePropertyChanged));
             
            AlignmentProperty = DependencyProperty.Register(global::jjkxj.mudtt( 77444), typeof(Alignment), typeof(AxisTickStyle),
                                                   new PropertyMetadata(Alignment.Near, AlignmentPropertyChanged));
 
            ColorProperty = DependencyProperty.Register(
  global::jjkxj.mudtt( 77470), typeof(Color), typeof(AxisTickStyle),
                                                   new PropertyMetadata(Colors.White, ColorPropertyChanged));
        }
    }

    /// <summary>
    /// Axis tick style class for round views. This includes tick style data for round chart views.
    /// </summary>
    [Serializable]
    [Description("Axis tick style class for round views.")]
    public class AxisTickStyleRound : AxisTickStyle
    {
        /// <summary>
        /// Used both as the field's initial value and as the registered default, keeping the two
        /// equal.
        /// </summary>
        private const int m_iTickMarkWidthDefault = 2;

        /// <summary>
        /// Identifies the TickMarkWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty TickMarkWidthProperty;

        int m_iTickMarkWidth = m_iTickMarkWidthDefault;

        /// <summary>
        /// Axis tick style constructor.
        /// </summary>
        public AxisTickStyleRound()
            : base()
        {
        }

        /// <summary>
        /// Axis tick style constructor.
        /// </summary>
        /// <param name="owner">Parent view.</param>
        public AxisTickStyleRound(IChartNode owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Creates a new instance of the Freezable derived class.
        /// </summary>
        /// <returns>The new instance.</returns>
        protected override Freezable CreateInstanceCore()
        {
            return new AxisTickStyleRound();
        }

        #region DEPENDENCY PROPERTIES & PROPERTY CHANGE

        /// <summary>
        /// Handles the TickMarkWidth property change.
        /// </summary>
        /// <param name="riveConnector_">AxisTickStyle object on which the property changed.</param>
        /// <param name="e_">Event arguments.</param>
        static void TickMarkWidthPropertyChanged(DependencyObject riveConnector_, DependencyPropertyChangedEventArgs e_)
        {
            AxisTickStyleRound elem = (AxisTickStyleRound)riveConnector_;
            int nNewVal = (int)e_.NewValue;

            if (elem.m_iTickMarkWidth != nNewVal)
            {
                elem.m_iTickMarkWidth = nNewVal;
                // Issues a width-specific command rather than the general tick style command used
                // by the base class.
                elem.InvokeCommand(ChartCommand.AFFECTS_TICK_MARK_WIDTH, null);
            }
        }

        static object CoerceTickMarkWidthProperty(DependencyObject riveConnector_, object value_)
        {
            int val = (int)value_;
            // Tick mark width has a minimum of 1, e.g. 0 or -4 becomes 1. No validation callback
            // is registered, so this coercion is the only bound.
            if (1 > val) val = 1;
            return val;
        }

        #endregion

        #region PUBLIC PROPERTIES

        [Description("Gets or sets tick mark width. This is a dependency property.")]
        public int TickMarkWidth
        {
            get { return (int)GetValue(TickMarkWidthProperty); }
            set { SetValue(TickMarkWidthProperty, value); }
        }
        #endregion
        static AxisTickStyleRound()
        {
            TickMarkWidthProperty = ChartNode.RegisterProperty<int, AxisTickStyleRound>(
                            global::jjkxj.mudtt( 77460),
                            m_iTickMarkWidthDefault, TickMarkWidthPropertyChanged, CoerceTickMarkWidthProperty, null);
        }
    }
}
