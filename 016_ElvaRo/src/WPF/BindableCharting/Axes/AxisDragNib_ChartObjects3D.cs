using System;
using System.Windows;
using System.Windows.Media;
using System.Runtime.Serialization;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using System.ComponentModel;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.BindableCharting.Axes
{
    /// <summary>
    /// Represents a drag nib on the end of the axis.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Axis drag nib represents a dragging area on the end of X or Y axis.")]
    public class AxisDragNib : ChartNode
    {
        #region Dependency Properties

        /// <summary>
        /// The <see cref="SizeProperty"/> dependency property's name.
        /// </summary>
        public static readonly DependencyProperty SizeProperty = RegisterDependencyProperty<SizeDoubleXY, AxisDragNib>("Size", null, new PropertyChangedCallback(SizeChanged), CoerceSize, null);
        /// <summary>
        /// The <see cref="ReversedProperty"/> dependency property's name.
        /// </summary>
        public static readonly DependencyProperty ReversedProperty = DependencyProperty.Register("Reversed", typeof(bool), typeof(AxisDragNib), new PropertyMetadata(false, ReversedChanged));
        /// <summary>
        /// The <see cref="ColorProperty"/> dependency property's name.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(AxisDragNib), new PropertyMetadata(Colors.DarkOrange, ColorChanged));
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets nib size.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets nib size. This is a dependency property.")]
        public SizeDoubleXY Size
        {
            get { return (SizeDoubleXY)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }
        /// <summary>
        /// Gets or sets if Nib move is reversed.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets if Nib move is reversed. This is a dependency property.")]
        public bool Reversed
        {
            get { return (bool)GetValue(ReversedProperty); }
            set { SetValue(ReversedProperty, value); }
        }
        /// <summary>
        /// Gets or sets nib color.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets nib color. This is a dependency property.")]
        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
        #endregion

        #region Private Properties

        internal SizeDoubleXY m_size;
        internal bool m_bReversed;

        /// <summary>
        /// Not serialized. OnDeserialized rebuilds it from m_colorUI.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_color = DefaultColors.AxisNibs2D.ToColorRD();
        internal Color m_colorUI;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="AxisDragNib"/> class.
        /// </summary>
        public AxisDragNib()
            : this(null)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="AxisDragNib"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public AxisDragNib(IChartNode owner)
            : base(owner)
        {
            Construct();
        }
        #endregion

        #region Construction and Disposal

        private void Construct()
        {
            // CreateSize disposes any existing size, then pushes a 4 by 4 size into the property.
            // SetCurrentValue is used so bindings on the property stay in place.
            CreateSize();
            // The colour comes from the field initializer's default, not the DarkOrange metadata
            // default. m_colorUI is set first, so ColorChanged finds the value equal and does not
            // redraw.
            SetColor(m_color.ToPlatColor());
            this.SetCurrentValue(AxisDragNib.ColorProperty, m_colorUI);
        }

        /// <summary>
        /// Keeps the UI colour and its rendering copy in step. Every colour change must go through
        /// here.
        /// </summary>
        private void SetColor(Color color)
        {
            m_colorUI = color;
            m_color = m_colorUI.ToColorRD();
        }

        /// <summary>
        /// Releases the unmanaged resources used by an instance of the <see cref="AxisDragNib"/> class and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The size is disposed only on an explicit dispose. The reference is always dropped.
            if (disposing && m_size != null)
                m_size.Dispose();
            m_size = null;
            base.Dispose(disposing);
        }
        private void CreateSize()
        {
            if (m_size != null)
                m_size.Dispose();
            m_size = new SizeDoubleXY(this, 4, 4);
            this.SetCurrentValue(SizeProperty, m_size);
        }
        #endregion

        /// <summary>
        /// Called when deserialized.
        /// </summary>
        /// <param name="context">The context.</param>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // m_color is not serialized, so after deserialization it is rebuilt from the restored
            // m_colorUI.
            SetColor(m_colorUI);
        }
        internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
        {
            // The result is true if the base or the size sub-node changed owner.
            bool bChanged = base.SetSubNodeOwners(ownerNode);

            if (m_size != null)
                bChanged |= m_size.SetSubNodeOwners(this);

            return bChanged;
        }

        /// <summary>
        /// Returns the string describing the AxisDragNib object.
        /// </summary>
        /// <returns>Always empty string.</returns>
        public override string ToString()
        {
            return "";
        }

        internal override void ChildPropertyChanged(object relayer, object source, uint flags, string param)
        {
            // Passes this nib as the relayer instead of the incoming one, so the notification
            // continues upward as coming from the nib.
            base.ChildPropertyChanged(this, source, flags, param);
        }

        internal static void SizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisDragNib nib = (AxisDragNib)d;
            SizeDoubleXY NewValue = (SizeDoubleXY)e.NewValue;
            // Setting the instance already held only re-attaches its owner and returns without a
            // redraw. Construct and CreateSize rely on this because they assign m_size before
            // pushing it into the property.
            if (nib.m_size == NewValue)
            {
                if (nib.m_size != null)
                {
                    nib.m_size.SetSubNodeOwners(nib);
                }
                return;
            }
            // The previous size instance is replaced here without being disposed.
            nib.m_size = NewValue;
            if (NewValue != null)
            {
                NewValue.SetSubNodeOwners(nib);
            }
            nib.InvalidateChart();
        }

        internal static void ReversedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisDragNib nib = (AxisDragNib)d;
            bool NewValue = (bool)e.NewValue;
            // An unchanged value skips the redraw.
            if (nib.m_bReversed == NewValue)
                return;
            nib.m_bReversed = NewValue;
            nib.InvalidateChart();
            return;
        }

        internal static void ColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisDragNib nib = (AxisDragNib)d;
            Color NewValue = (Color)e.NewValue;
            // The comparison uses the UI colour, so an equal value skips both the conversion and
            // the redraw.
            if (nib.m_colorUI == NewValue)
                return;
            nib.SetColor(NewValue);
            nib.InvalidateChart();
            return;
        }
        internal static object CoerceSize(DependencyObject d, object value)
        {
            AxisDragNib nib = (AxisDragNib)d;
            SizeDoubleXY sizeNew = (SizeDoubleXY)value;
            if (sizeNew == null)
                return value;
            // A negative side makes a new clamped copy owned by this nib rather than editing the
            // caller's object. For example, width -3 and height 5 become a new size of 0 by 5. A
            // size that is already non-negative is returned as the same instance.
            double height = sizeNew.m_dHeight;
            if (height < 0)
                height = 0;
            double width = sizeNew.m_dWidth;
            if (width < 0)
                width = 0;
            if (height != sizeNew.m_dHeight || width != sizeNew.m_dWidth)
            {
                sizeNew = new SizeDoubleXY(nib, width, height);
            }

            return sizeNew;
        }
        /// <summary>
        /// When implemented in a derived class, creates a new instance of the
        /// <see cref="T:System.Windows.Freezable"/> derived class.
        /// </summary>
        /// <returns>The new instance.</returns>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning starts from this instance. Its constructor already applies the
            // default size and colour before the values are copied onto it.
            return new AxisDragNib();
        }
    }

    /// <summary>
    /// Represents a pair of drag nibs on the both ends of the axis.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Axis drag nib represents a dragging area on the both ends of axis.")]
    public class AxisDragNib3D : ChartNode
    {
        #region Dependency Properties

        /// <summary>
        /// The <see cref="SizeProperty"/> dependency property's name.
        /// </summary>
        public static readonly DependencyProperty SizeProperty = RegisterDependencyProperty<SizeDoubleXY, AxisDragNib3D>("Size", null, new PropertyChangedCallback(SizeChanged), CoerceSize, null);
        /// <summary>
        /// The <see cref="ReversedProperty"/> dependency property's name.
        /// </summary>
        public static readonly DependencyProperty ReversedProperty = DependencyProperty.Register("Reversed", typeof(bool), typeof(AxisDragNib3D), new PropertyMetadata(false, ReversedChanged));
        /// <summary>
        /// The <see cref="ColorProperty"/> dependency property's name.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(AxisDragNib3D), new PropertyMetadata(Colors.DarkOrange, ColorChanged));

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets nib size.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets nib size. This is a dependency property.")]
        public SizeDoubleXY Size
        {
            get { return (SizeDoubleXY)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }
        /// <summary>
        /// Gets or sets if Nib move is reversed.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets if Nib move is reversed. This is a dependency property.")]
        public bool Reversed
        {
            get { return (bool)GetValue(ReversedProperty); }
            set { SetValue(ReversedProperty, value); }
        }
        /// <summary>
        /// Gets or sets nib color.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets nib color. This is a dependency property.")]
        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
        #endregion

        #region Private Properties

        internal SizeDoubleXY m_size;
        internal bool m_bReversed;

        [NonSerialized]
        internal ColorRD m_color = DefaultColors.AxisNibs3D.ToColorRD();
        internal Color m_colorUI;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="AxisDragNib3D"/> class.
        /// </summary>
        public AxisDragNib3D()
            : this(null)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="AxisDragNib3D"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public AxisDragNib3D(Axes.Axis3DBase owner)
            : base(owner)
        {
            Construct();
        }
        #endregion

        #region Construction and Disposal

        protected void Construct()
        {

            // m_size must be set before SetCurrentValue so that SizeChanged sees the same instance
            // and skips the redraw.
            m_size = new SizeDoubleXY(this, 2, 1);
            // The field initializer's default colour overrides the DarkOrange metadata default.
            // SetColor fills m_colorUI from it before that value is pushed into the property.
            SetColor(m_color.ToPlatColor());
            this.SetCurrentValue(AxisDragNib3D.SizeProperty, m_size);
            this.SetCurrentValue(AxisDragNib3D.ColorProperty, m_colorUI);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="AxisDragNib3D"/> class and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The size is disposed only on an explicit dispose. The reference is always dropped.
            if (disposing && m_size != null)
                m_size.Dispose();
            m_size = null;
            base.Dispose(disposing);
        }

        private void SetSize(SizeDoubleXY value)
        {
            m_size = value;
            if (m_size != null)
            {
                // Unlike CoerceSize, this clamps the given instance in place, so the object passed
                // in is modified.
                if (m_size.m_dHeight < 0)
                    m_size.m_dHeight = 0;
                if (m_size.m_dWidth < 0)
                    m_size.m_dWidth = 0;
                m_size.SetSubNodeOwners(this);
                return;
            }
            // A null size is never kept; it is replaced by the 2 by 1 default. That default goes
            // back through SizeChanged, which takes the same-instance path.
            CreateSize();
        }

        private void SetColor(Color color)
        {
            m_colorUI = color;
            m_color = m_colorUI.ToColorRD();
        }
        private void CreateSize()
        {
            m_size = new SizeDoubleXY(this, 2, 1);
            this.SetCurrentValue(AxisDragNib3D.SizeProperty, m_size);
        }
        #endregion

        /// <summary>
        /// Called when deserialized.
        /// </summary>
        /// <param name="context">The context.</param>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // m_color is not serialized, so after deserialization it is rebuilt from the restored
            // m_colorUI.
            SetColor(m_colorUI);
        }

        /// <summary>
        /// Returns the string describing the AxisDragNib3D object.
        /// </summary>
        /// <returns>Always empty string.</returns>
        public override string ToString()
        {
            return "";
        }

        internal static void SizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisDragNib3D nib = (AxisDragNib3D)d;
            SizeDoubleXY NewValue = (SizeDoubleXY)e.NewValue;
            // Re-setting the current instance only re-attaches the owner. This path is also
            // reached from CreateSize, which assigns m_size before calling SetCurrentValue.
            if (nib.m_size == NewValue)
            {
                if (nib.m_size != null)
                {
                    nib.m_size.SetSubNodeOwners(nib);
                }
                return;
            }
            // SetSize clamps, attaches the owner or builds a default, and only then is the chart
            // redrawn.
            nib.SetSize(NewValue);
            nib.InvalidateChart();
        }

        internal static void ReversedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisDragNib3D nib = (AxisDragNib3D)d;
            bool NewValue = (bool)e.NewValue;
            if (nib.m_bReversed == NewValue)
                return;
            nib.m_bReversed = NewValue;
            nib.InvalidateChart();
        }

        internal static void ColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisDragNib3D nib = (AxisDragNib3D)d;
            Color NewValue = (Color)e.NewValue;
            if (nib.m_colorUI == NewValue)
                return;
            nib.SetColor(NewValue);
            nib.InvalidateChart();
        }
        internal static object CoerceSize(DependencyObject d, object value)
        {
            AxisDragNib3D nib = (AxisDragNib3D)d;
            SizeDoubleXY sizeNew = (SizeDoubleXY)value;
            if (sizeNew == null)
                return value;
            // Same clamping as in AxisDragNib: only a size with a negative side is replaced by a
            // new copy, so the caller's object is left unchanged.
            double height = sizeNew.m_dHeight;
            if (height < 0)
                height = 0;
            double width = sizeNew.m_dWidth;
            if (width < 0)
                width = 0;
            if (height != sizeNew.m_dHeight || width != sizeNew.m_dWidth)
            {
                sizeNew = new SizeDoubleXY(nib, width, height);
            }

            return sizeNew;
        }

        /// <summary>
        /// When implemented in a derived class, creates a new instance of the
        /// <see cref="T:System.Windows.Freezable"/> derived class.
        /// </summary>
        /// <returns>The new instance.</returns>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning starts from this instance. Its constructor already applies the 2
            // by 1 size and default colour before the values are copied onto it.
            return new AxisDragNib3D();
        }
    }
}
