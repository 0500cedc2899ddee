/*
 * Holds error bar settings for XY series as dependency properties on a Freezable ChartNode: X and
 * Y visibility, colors, line thicknesses and end length. Each changed callback copies the new
 * value into an internal field and requests a redraw with InvalidateChart(0). Thickness and end
 * length are first coerced to at least 1. Each color is kept twice, as a serialized WPF Color and
 * a non-serialized ColorRD, and the constructor and OnDeserialized keep each pair consistent. The
 * file also defines PositionChangedEventArgs, event data carrying a LineSeriesCursor and a new
 * value.
 */
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
    [System.Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [System.ComponentModel.Description("Error bar settings.")]
    public class ErrorBarSettings : ChartNode
    {
        /// <summary>
        /// Internal mirrors of the dependency properties. Thickness 2 and end length 10 match the
        /// registered defaults.
        /// </summary>
        internal bool m_bShowXError;
        internal bool m_bShowYError;
        /// <summary>
        /// WPF-side colors. These are the serialized copies from which OnDeserialized rebuilds the
        /// rendering colors.
        /// </summary>
        internal Color m_colorXUI;
        internal Color m_colorYUI;
        /// <summary>
        /// Rendering colors, excluded from serialization. They start as DefaultColors.ErrorBars
        /// converted to ColorRD.
        /// </summary>
        [System.NonSerialized]
        internal ColorRD m_colorX = DefaultColors.ErrorBars.ToColorRD();
        [System.NonSerialized]
        internal ColorRD m_colorY = DefaultColors.ErrorBars.ToColorRD();
        internal int m_iXThickness = 2;
        internal int m_iYThickness = 2;
        internal int m_iEndLength = 10;

        /// <summary>
        /// Chains to the owner constructor with null, so clones made by CreateInstanceCore also run
        /// the color setup.
        /// </summary>
        public ErrorBarSettings() : this(null) { }

        public ErrorBarSettings(IChartNode owner): base(owner)
        {
            // The WPF colors are derived from the rendering colors before SetCurrentValue. If
            // XColorChanged or YColorChanged then runs, it finds the WPF copy already equal and
            // returns without a redraw. SetCurrentValue changes the effective value without
            // replacing a binding or local value.
            m_colorXUI = m_colorX.ToPlatColor();
            m_colorYUI = m_colorY.ToPlatColor();
            SetCurrentValue(XColorProperty, m_colorXUI);
            SetCurrentValue(YColorProperty, m_colorYUI);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Field initializers do not run during formatter deserialization, and the ColorRD fields
        /// are NonSerialized. This method therefore rebuilds them from the deserialized WPF colors.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            m_colorX = m_colorXUI.ToColorRD();
            m_colorY = m_colorYUI.ToColorRD();
        }

        /// <summary>
        /// Returns an empty string, so ToString-based displays show no text for this node.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Changed callback pattern shared by the methods below: cast, skip if the mirror already
        /// has the value, store it, then redraw.
        /// </summary>
        internal static void ShowXErrorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (ErrorBarSettings)d;
            var newValue = (bool)e.NewValue;

            if (obj.m_bShowXError == newValue)
                return;

            obj.m_bShowXError = newValue;
            obj.InvalidateChart(0);
        }

        internal static void ShowYErrorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (ErrorBarSettings)d;
            var newValue = (bool)e.NewValue;

            if (obj.m_bShowYError == newValue)
                return;

            obj.m_bShowYError = newValue;
            obj.InvalidateChart(0);
        }

        /// <summary>
        /// Compares against the WPF copy only. It then passes both the WPF color and the ColorRD by
        /// reference to ChartTools.SetColor with the new value before redrawing.
        /// </summary>
        internal static void XColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (ErrorBarSettings)d;
            var newValue = (Color)e.NewValue;

            if (obj.m_colorXUI == newValue)
                return;

            ChartTools.SetColor(ref obj.m_colorXUI, newValue, ref obj.m_colorX);
            obj.InvalidateChart(0);
        }

        internal static void YColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (ErrorBarSettings)d;
            var newValue = (Color)e.NewValue;

            if (obj.m_colorYUI == newValue)
                return;

            ChartTools.SetColor(ref obj.m_colorYUI, newValue, ref obj.m_colorY);
            obj.InvalidateChart(0);
        }

        /// <summary>
        /// Receives the value after CoerceThickness, so m_iXThickness is at least 1.
        /// </summary>
        internal static void XThicknessChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (ErrorBarSettings)d;
            var newValue = (int)e.NewValue;

            if (obj.m_iXThickness == newValue)
                return;

            obj.m_iXThickness = newValue;
            obj.InvalidateChart(0);
        }

        internal static void YThicknessChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (ErrorBarSettings)d;
            var newValue = (int)e.NewValue;

            if (obj.m_iYThickness == newValue)
                return;

            obj.m_iYThickness = newValue;
            obj.InvalidateChart(0);
        }

        /// <summary>
        /// Receives the value after CoerceEndLength, so m_iEndLength is at least 1.
        /// </summary>
        internal static void EndLengthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (ErrorBarSettings)d;
            var newValue = (int)e.NewValue;

            if (obj.m_iEndLength == newValue)
                return;

            obj.m_iEndLength = newValue;
            obj.InvalidateChart(0);
        }

        /// <summary>
        /// Shared by XThickness and YThickness. It raises anything below 1 to 1: 0 or -4 becomes 1,
        /// and 3 stays 3.
        /// </summary>
        internal static object CoerceThickness(DependencyObject d, object value)
        {
            int val = (int)value;
            if (val < 1)
                val = 1;

            return val;
        }

        /// <summary>
        /// The same floor for EndLength: 0 becomes 1, and 10 stays 10.
        /// </summary>
        internal static object CoerceEndLength(DependencyObject d, object value)
        {
            int val = (int)value;
            if (val < 1)
                val = 1;

            return val;
        }

        #region Properties
        /// <summary>
        /// The wrappers only call GetValue and SetValue, so all side effects live in the changed
        /// and coerce callbacks.
        /// </summary>
        [System.ComponentModel.Description("Show X error.")]
        public bool ShowXError
        {
            get { return (bool)GetValue(ShowXErrorProperty); }
            set { SetValue(ShowXErrorProperty, value); }
        }

        [System.ComponentModel.Description("Show Y error.")]
        public bool ShowYError
        {
            get { return (bool)GetValue(ShowYErrorProperty); }
            set { SetValue(ShowYErrorProperty, value); }
        }

        [System.ComponentModel.Description("X color")]
        public Color XColor
        {
            get { return (Color)GetValue(XColorProperty); }
            set { SetValue(XColorProperty, value); }
        }

        [System.ComponentModel.Description("Y color")]
        public Color YColor
        {
            get { return (Color)GetValue(YColorProperty); }
            set { SetValue(YColorProperty, value); }
        }

        [System.ComponentModel.Description("X thickness")]
        public int XThickness
        {
            get { return (int)GetValue(XThicknessProperty); }
            set { SetValue(XThicknessProperty, value); }
        }

        [System.ComponentModel.Description("Y thickness")]
        public int YThickness
        {
            get { return (int)GetValue(YThicknessProperty); }
            set { SetValue(YThicknessProperty, value); }
        }

        [System.ComponentModel.Description("End length")]
        public int EndLength
        {
            get { return (int)GetValue(EndLengthProperty); }
            set { SetValue(EndLengthProperty, value); }
        }
        #endregion

        #region Freeze

        /// <summary>
        /// Returns a new ErrorBarSettings for Freezable cloning. Through the parameterless
        /// constructor it also sets the default colors.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new ErrorBarSettings();
        }
        #endregion

        #region Dependency properties

        public static readonly DependencyProperty ShowXErrorProperty = DependencyProperty.Register("ShowXError", typeof(bool), typeof(ErrorBarSettings), new PropertyMetadata(false, ShowXErrorChanged));

        public static readonly DependencyProperty ShowYErrorProperty = DependencyProperty.Register("ShowYError", typeof(bool), typeof(ErrorBarSettings), new PropertyMetadata(false, ShowYErrorChanged));

        /// <summary>
        /// Both color properties default to DefaultColors.ErrorBars. The constructor then sets the
        /// current value to that color after a round trip through ColorRD.
        /// </summary>
        public static readonly DependencyProperty XColorProperty = DependencyProperty.Register("XColor", typeof(Color), typeof(ErrorBarSettings), new PropertyMetadata(DefaultColors.ErrorBars, XColorChanged));

        public static readonly DependencyProperty YColorProperty = DependencyProperty.Register("YColor", typeof(Color), typeof(ErrorBarSettings), new PropertyMetadata(DefaultColors.ErrorBars, YColorChanged));

        /// <summary>
        /// Registered via RegisterDependencyProperty with a coerce callback. X and Y share
        /// CoerceThickness.
        /// </summary>
        public static readonly DependencyProperty XThicknessProperty = RegisterDependencyProperty<int, ErrorBarSettings>("XThickness", 2, XThicknessChanged, CoerceThickness);

        public static readonly DependencyProperty YThicknessProperty = RegisterDependencyProperty<int, ErrorBarSettings>("YThickness", 2, YThicknessChanged, CoerceThickness);

        public static readonly DependencyProperty EndLengthProperty = RegisterDependencyProperty<int, ErrorBarSettings>("EndLength", 10, EndLengthChanged, CoerceEndLength);
        #endregion
    }

    /// <summary>
    /// Event data holding a LineSeriesCursor, a new value and a CancelRendering flag. NewValue
    /// starts as NaN, not 0, until it is assigned.
    /// </summary>
    public class PositionChangedEventArgs : ChartEventArgs
    {
        public double NewValue = double.NaN;
        public bool CancelRendering;
        public LineSeriesCursor Cursor;

        public PositionChangedEventArgs() { }
    }
}
