using System;
using System.Windows;
using System.ComponentModel;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using rrmg = ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM.Maps {
    /// <summary>
    /// LineLayer.
    /// </summary>
    [
    Serializable(),
	TypeConverter(typeof(GeneralTypeConverter))
	]
    [Description("LineLayer.")]
    public class LineLayer : MapLayer {
        /// <summary>
        /// Gets or sets if automatically adjust line width. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if automatically adjust line width. This is a dependency property.")]
        [DefaultValue(false)]
        public bool AutoAdjustLineWidth {
            get {
                return (bool)GetValue(AutoAdjustLineWidthProperty);
            }
            set {
                SetValue(AutoAdjustLineWidthProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets line width coefficient. Adjust line width. This is a dependency property.
        /// </summary>
        [Description("Gets or sets line width coefficient. Adjust line width. This is a dependency property.")]
        [DefaultValue(1.0)]
        public double LineWidthCoeff {
            get {
                return (double)GetValue(LineWidthCoeffProperty);
            }
            set {
                SetValue(LineWidthCoeffProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets line draw style. Determine how line is drawn. This is a dependency property.
        /// </summary>
        [Description("Gets or sets line draw style. Determine how line is drawn. This is a dependency property.")]
        [DefaultValue(Map.DrawStyle.Options)]
        public Map.DrawStyle LineDrawStyle {
            get {
                return (Map.DrawStyle)GetValue(LineDrawStyleProperty);
            }
            set {
                SetValue(LineDrawStyleProperty, value);
            }
        }
        /// <summary>
        /// The DependencyProperty for the AutoAdjustLineWidth property.
        /// </summary>
        public static readonly DependencyProperty AutoAdjustLineWidthProperty =
                DependencyProperty.Register(tastd.anfys(38473), typeof(bool), typeof(LineLayer),
                new PropertyMetadata(
                        false,
                        new PropertyChangedCallback(OnAutoAdjustLineWidthChanged)));
        /// <summary>
        /// The DependencyProperty for the LineWidthCoeff property.
        /// </summary>
        public static readonly DependencyProperty LineWidthCoeffProperty =
                DependencyProperty.Register(tastd.anfys(38501), typeof(double), typeof(LineLayer),
                new PropertyMetadata(
                        1.0,
                        new PropertyChangedCallback(OnLineWidthCoeffChanged)));
        /// <summary>
        /// The DependencyProperty for the LineDrawStyle property.
        /// </summary>
        public static readonly DependencyProperty LineDrawStyleProperty =
                DependencyProperty.Register(tastd.anfys(38801), typeof(Map.DrawStyle), typeof(LineLayer),
                new PropertyMetadata(
                        Map.DrawStyle.Options,
                        new PropertyChangedCallback(OnLineDrawStyleChanged)));

        /// <summary>
        /// Mirror of AutoAdjustLineWidthProperty, kept in step by its callback; its starting value
        /// matches the registered default.
        /// </summary>
        internal bool m_bAutoAdjustLineWidth = false;
        /// <summary>
        /// Mirror of LineWidthCoeffProperty. The default 1.0 must match the PropertyMetadata
        /// default so that reads before any change agree.
        /// </summary>
        internal double m_dLineWidthCoeff = 1.0;
        /// <summary>
        /// Mirror of LineDrawStyleProperty, starting at the registered default
        /// Map.DrawStyle.Options.
        /// </summary>
        internal Map.DrawStyle m_lineDrawStyle = Map.DrawStyle.Options;

        #region Constructors
        /// <summary>
        /// Default constructor
        /// </summary>
        public LineLayer()
            : base() {
            // Each constructor calls Construct once after the base constructor has run.
            Construct();
        }
        /// <summary>
        /// Construct a layer with a reference to its parent map.
        /// </summary>
        public LineLayer(Map owner)
            : base(owner) {
            Construct();
        }
        #endregion
        protected override void Construct()
        {
			base.Construct();
		}
        internal static void OnAutoAdjustLineWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            LineLayer layer = (LineLayer)d;
            bool newValue = (bool)e.NewValue;
            // Skipping equal values avoids sending a change notice when nothing changed.
            if (layer.m_bAutoAdjustLineWidth == newValue)
                return;
            layer.m_bAutoAdjustLineWidth = newValue;
            // Flag 16384 is the same notice every property callback in these classes sends after
            // changing a mirror field.
            layer.InvalidateChart(16384u, null);
        }
        internal static void OnLineWidthCoeffChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            LineLayer layer = (LineLayer)d;
            double newValue = (double)e.NewValue;
            // An exact double comparison, so any differing value, however small the difference,
            // sends a notice. No range is checked here, so zero or negative coefficients are
            // stored as given.
            if (layer.m_dLineWidthCoeff == newValue)
                return;
            layer.m_dLineWidthCoeff = newValue;
            layer.InvalidateChart(16384u, null);
        }
        internal static void OnLineDrawStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            LineLayer layer = (LineLayer)d;
            Map.DrawStyle newValue = (Map.DrawStyle)e.NewValue;
            // The mirror is updated before the notice so that anything handling the notice reads
            // the new draw style.
            if (layer.m_lineDrawStyle == newValue)
                return;
            layer.m_lineDrawStyle = newValue;
            layer.InvalidateChart(16384u, null);
        }
        /// <summary>
        /// Returns a CloneCore which is a non-frozencopy of the current object's property values.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore() {
            // Freezable cloning builds the new instance with the default constructor, so it starts
            // from Construct's defaults before the property values are copied in.
            return new LineLayer();
        }
    }
}
