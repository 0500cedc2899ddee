using ElvaRo.RenderingDefinitions;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.BindableCharting.Axes;
using System.ComponentModel;
using System.Runtime.Remoting.Contexts;
using System.Runtime.Serialization;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Grid options.
    /// </summary>
    [Serializable]
    [Description("Grid options.")]
    public class GridOptions : ChartNode, IGridOptions
    {
        #region data
        /// <summary>
        /// Cached copies of the dependency property values. The change callbacks compare against
        /// these and return early when equal, so DependencyChanged fires only on real changes.
        /// </summary>
        internal Color m_colorUI;
        internal bool m_bVisible = true;
        internal LinePattern m_enumPattern = LinePattern.Solid;
        internal int m_iPatternScale = 1;
        #endregion

        #region Constructor
        public GridOptions() : this(null)
        {
            // NOP
        }

        /// <summary>
        /// Not serialized. It is rebuilt from m_colorUI after deserialization, so the two colour
        /// forms must always be changed together through SetColorUI.
        /// </summary>
        [NonSerialized] internal RenderingDefinitions.ColorRD m_color = RenderingDefinitions.ColorRD.White;
        public GridOptions(IChartNode owner) : base(owner)
        {
            // The default ColorRD is converted into m_colorUI first. The SetCurrentValue below
            // then finds m_colorUI already equal in ColorPropertyChanged and raises no change
            // notification.
            ChartTools.ConvertFromNetColor(ref m_color, m_color, ref m_colorUI);
            SetCurrentValue(GridOptions.ColorProperty, m_colorUI);

        }

        /// <summary>
        /// Keeps the UI colour and the rendering colour in step; assigning m_colorUI alone would
        /// leave m_color stale.
        /// </summary>
        void SetColorUI(Color value)
        {
            m_colorUI = value;
            m_color = ChartTools.CalcColor(m_colorUI);
        }

        #endregion

        #region Desctructor

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion

        #region Serialization support

        [System.Runtime.Serialization.OnDeserialized]
        private void DeserializeData(StreamingContext context)
        {
            // Restores m_color, which is skipped by serialization, from the deserialized UI
            // colour.
            SetColorUI(m_colorUI); // UI
        }
        #endregion

        #region internal translation

        /// <summary>
        /// When the owner is an AxisPolarBase, its grid draw data is marked dirty (LanneRen.PieAndPolar rebuilds it) before the change is forwarded.
        /// The change is forwarded with this object as sender, whoever raised it.
        /// </summary>
        internal override void ChildPropertyChanged(object sender, object e, uint change_type, string additionalData)
        {
            if (m_owner != null && m_owner is ElvaRo.WPF.BindableCharting.Axes.AxisPolarBase)
            {
                (m_owner as ElvaRo.WPF.BindableCharting.Axes.AxisPolarBase).m_bIsGridDrawDataDirty = true;
            }

            base.ChildPropertyChanged(this, e, change_type, additionalData);
        }
        #endregion

        /// <summary>
        /// Gets a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            return "";
        }

        #region Public Depedency Properties

        #region Visible property
        static void VisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridOptions options = (GridOptions)d;
            bool value = (bool)e.NewValue;
            if (options.m_bVisible == value)
                return;

            options.m_bVisible = value;
            options.InvalidateChart(0u, null);
        }

        /// <summary>
        /// Gets or sets if grid if visible or not. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if grid if visible or not. This is a dependency property.")]
        public bool Visible
        {
            get { return (bool)GetValue(GridOptions.VisibleProperty); }
            set { SetValue(GridOptions.VisibleProperty, value); }
        }
        /// <summary>
        /// Grid visible or not dependency property
        /// </summary>
        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register(
            "Visible",
                typeof(bool),
                typeof(GridOptions), new PropertyMetadata(true, GridOptions.VisiblePropertyChanged));
        #endregion

        #region Color property
        static void ColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridOptions options = (GridOptions)d;
            Color newColor = (Color)e.NewValue;
            if (options.m_colorUI == newColor)
                return;

            options.SetColorUI(newColor);
            options.InvalidateChart(0u, null);
        }

        /// <summary>
        /// Gets or sets line color. This is a dependency property.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Description("Gets or sets line color. This is a dependency property.")]
        public Color Color
        {
            get { return (Color)GetValue(GridOptions.ColorProperty); }
            set { SetValue(GridOptions.ColorProperty, value); }
        }
        /// <summary>
        /// Grid color dependency property
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(
            "Color",
                typeof(Color), // UI
                typeof(GridOptions), new PropertyMetadata(Colors.Black, GridOptions.ColorPropertyChanged));
        #endregion

        #region LinePattern property
        static void PatternPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridOptions options = (GridOptions)d;
            LinePattern value = (LinePattern)e.NewValue;
            if (options.m_enumPattern == value)
                return;

            options.m_enumPattern = value;
            options.InvalidateChart(0u, null);
        }

        /// <summary>
        /// Gets or sets line pattern. This is a dependency property.
        /// </summary>
        [Description("Gets or sets line pattern. This is a dependency property.")]
        public LinePattern Pattern
        {
            get { return (LinePattern)GetValue(GridOptions.PatternProperty); }
            set { SetValue(GridOptions.PatternProperty, value); }
        }
        /// <summary>
        /// Grid line pattern dependency property
        /// </summary>
        public static readonly DependencyProperty PatternProperty = DependencyProperty.Register(
            "Pattern",
                typeof(LinePattern),
                typeof(GridOptions), new PropertyMetadata(LinePattern.Solid, GridOptions.PatternPropertyChanged));
        #endregion

        #region PatternScale property
        static void PatternScalePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridOptions options = (GridOptions)d;
            int value = (int)e.NewValue;
            // Zero or negative scales are forced to 1, for example -3 becomes 1. SetCurrentValue
            // re-enters this callback with 1, which stores it and notifies. The outer call then
            // finds the value equal and returns, so only one notification is raised.
            if (value <= 0)
            {
                options.SetCurrentValue(PatternScaleProperty, 1);
                value = 1;
            }
            if (options.m_iPatternScale == value)
                return;

            options.m_iPatternScale = value;
            options.InvalidateChart(0u, null);
        }
        /// <summary>
        /// Gets or sets pattern scale. This is a dependency property.
        /// </summary>
        [Description("Gets or sets pattern scale. This is a dependency property.")]
        public int PatternScale
        {
            get { return (int)GetValue(GridOptions.PatternScaleProperty); }
            set { SetValue(GridOptions.PatternScaleProperty, value); }
        }
        /// <summary>
        /// Grid pattern scale dependency property
        /// </summary>
        public static readonly DependencyProperty PatternScaleProperty = DependencyProperty.Register(
            "PatternScale",
                typeof(int),
                typeof(GridOptions), new PropertyMetadata(1, GridOptions.PatternScalePropertyChanged));
        #endregion
        #endregion

        #region Freezable

        /// <summary>
        /// Freezable cloning requires a fresh instance of this exact type.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new GridOptions();
        }

        #endregion
    }
}
