namespace ElvaRo.WPF.BindableCharting
{
    using System;
    using System.Windows;
    using System.ComponentModel;
    using System.Windows.Media;
    using System.Runtime.Serialization;

    using RenderingDefinitions;
    using TypeConverters;

    /// <summary>
    /// Shadow class shows a shadow behind it's master object.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Shadow class shows a shadow behind it's master object.")]
    public class Shadow : ChartNode
    {
        #region Fields

        internal bool m_bVisible = true;

        /// <summary>
        /// Not serialized. OnDeserialized rebuilds it from m_colorUI. The default is black with
        /// alpha 160 out of 255.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_color = ColorRD.FromArgb(160, ColorRD.Black);

        internal System.Windows.Media.Color m_colorUI;

        internal PointIntXY m_offset;

        #endregion Fields

        #region Dependency properties

        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(System.Windows.Media.Color),
            typeof(Shadow), new PropertyMetadata(System.Windows.Media.Color.FromArgb(160, System.Windows.Media.Colors.Black.R, System.Windows.Media.Colors.Black.G,
                System.Windows.Media.Colors.Black.B), new PropertyChangedCallback(OnColorChanged)));

        [Description("Gets or sets color. This is a dependency property.")]
        public System.Windows.Media.Color Color
        {
            get
            {
                return (System.Windows.Media.Color)GetValue(Shadow.ColorProperty);
            }
            set
            {
                SetValue(Shadow.ColorProperty, value);
            }
        }


        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register("Visible", typeof(bool), typeof(Shadow),
            new PropertyMetadata(true, new PropertyChangedCallback(OnVisibleChanged)));

        [Description("Gets or sets if shadow is visible or not. This is a dependency property.")]
        [DefaultValue(true)]
        public bool Visible
        {
            get
            {
                return (bool)GetValue(Shadow.VisibleProperty);
            }
            set
            {
                SetValue(Shadow.VisibleProperty, value);
            }
        }

        /// <summary>
        /// The default is null, but every constructor replaces it with an offset of (1, 1).
        /// </summary>
        public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register("Offset", typeof(PointIntXY), typeof(Shadow),
            new PropertyMetadata(null, new PropertyChangedCallback(OnOffsetChanged)));

        [Description("Gets or sets shadow offset from the object. This is a dependency property.")]
        public PointIntXY Offset
        {
            get
            {
                return (PointIntXY)GetValue(Shadow.OffsetProperty);
            }
            set
            {
                SetValue(Shadow.OffsetProperty, value);
            }
        }

        #endregion Dependency properties

        #region Constructors

        public Shadow()
          : this(null)
        {
        }

        /// <summary>
        /// Both colour fields are set before SetCurrentValue, so OnColorChanged sees no change and
        /// does not redraw during construction.
        /// </summary>
        public Shadow(IChartNode owner)
          : base(owner)
        {
            InitializeProperties();
            Initialize_color(this.m_color);
            SetCurrentValue(ColorProperty, this.m_colorUI);
        }

        #endregion Constructors

        #region Methods

        #region Event Callbacks

        private static void OnColorChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Shadow opt = (Shadow)o;
            System.Windows.Media.Color newValue = (System.Windows.Media.Color)e.NewValue;

            if (opt.m_colorUI == newValue)
            {
                return;
            }

            opt.Initialize_color(newValue);

            opt.InvalidateChart(0, null);
        }

        private static void OnVisibleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Shadow opt = (Shadow)o;
            bool newValue = (bool)e.NewValue;

            if (opt.m_bVisible == newValue)
            {
                return;
            }

            opt.m_bVisible = newValue;

            opt.InvalidateChart(0, null);
        }

        private static void OnOffsetChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Shadow opt = (Shadow)o;
            PointIntXY newValue = (PointIntXY)e.NewValue;

            // An offset equal to the stored one is ignored, so it is neither disposed nor given a
            // new owner.
            if (opt.m_offset == newValue)
            {
                return;
            }

            opt.Offset_changed(newValue);

            opt.InvalidateChart(0, null);
        }
        #endregion Event Callbacks

        #region Property setters

        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new Shadow();
        }

        #endregion Property setters

        #region Other Protected Methods

        /// <summary>
        /// The offset reference is cleared on both paths, and it is disposed only when disposing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.m_offset != null)
                { this.m_offset.Dispose(); }
            }
            this.m_offset = null;
            base.Dispose(disposing);
        }

        #endregion Other Protected methods

        #region Private Methods

        /// <summary>
        /// Disposes any earlier offset before creating one at (1, 1). SetCurrentValue re-enters
        /// OnOffsetChanged, which finds this same instance already stored and returns.
        /// </summary>
        private void InitializeProperties()
        {
            if (this.m_offset != null)
            {
                this.m_offset.Dispose();
            }
            this.m_offset = new PointIntXY(this, 1, 1);
            SetCurrentValue(OffsetProperty, this.m_offset);
        }

        /// <summary>
        /// The old offset is disposed only when a different one replaces it. A null offset is
        /// replaced by a new (1, 1) offset owned by this shadow.
        /// </summary>
        private void Offset_changed(PointIntXY n)
        {
            if (this.m_offset != null && this.m_offset != n)
            {
                this.m_offset.Dispose();
            }
            this.m_offset = n;
            if (this.m_offset != null)
            {
                this.m_offset.SetSubNodeOwners(this);
                return;
            }
            InitializeProperties();
        }

        /// <summary>
        /// Keeps the WPF colour and its ColorRD conversion in step. OnColorChanged compares against
        /// m_colorUI.
        /// </summary>
        private void Initialize_color(System.Windows.Media.Color n)
        {
            this.m_colorUI = n;
            this.m_color = this.m_colorUI;
        }

        #endregion Private methods

        #region Serialization

        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            Initialize_color(this.m_colorUI);
        }

        /// <summary>
        /// Also makes this shadow the owner of the offset. The result is true if either call
        /// reports a change.
        /// </summary>
        internal override bool SetSubNodeOwners(IChartNodeInt owner)   
        {
            bool flag;
            flag = base.SetSubNodeOwners(owner);
            if (this.m_offset != null)
            {
                flag |= this.m_offset.SetSubNodeOwners(this);
            }
            return (flag);
        }

        #endregion Serialization

        public override String ToString()
        {
            return ("");
        }

        #endregion Methods
    }
}
