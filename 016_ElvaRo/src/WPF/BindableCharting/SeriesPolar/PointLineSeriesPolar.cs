using System;
using System.ComponentModel;
using System.Windows;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.DataCursor;
#if WPFDOTNET4
using System.Linq;
#endif

namespace ElvaRo.WPF.BindableCharting.SeriesPolar
{
    /// <summary>
    /// Point Line Series
    /// </summary>
    [Serializable]
    [Description("Point line series for polar chart.")]
    public class PointLineSeriesPolar : SeriesBasePolar
    {
        /// <summary>
        /// Custom line events delegate.
        /// </summary>
        [Description("The delegate to use for handlers that receive the CustomLinePointColoringAndShaping event.")]
        public delegate void CustomLinePointColoringAndShapingEventHandler(object sender, CustomLinePointColoringAndShapingPolarEventArgs e);

        [field: NonSerialized]
        [Description("Custom line coloring and shaping.")]
        public event CustomLinePointColoringAndShapingEventHandler CustomLinePointColoringAndShaping;

        /// <summary>
        /// Closed line
        /// </summary>
        public static readonly DependencyProperty ClosedLineProperty =
            DependencyProperty.Register("ClosedLine", typeof(bool), typeof(PointLineSeriesPolar), new PropertyMetadata(false, ClosedLineChanged));
        [Description("Gets or sets whether series is drawn as closed polyline, i.e. line is drawn from last point to first. This is a dependency property.")]
        public bool ClosedLine
        {
            get { return ((bool)(GetValue(ClosedLineProperty))); }
            set { SetValue(ClosedLineProperty, value); }
        }
        internal bool m_bClosedLine;
        internal static void ClosedLineChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PointLineSeriesPolar t = (PointLineSeriesPolar)d;
            bool x = (bool)e.NewValue;
            if (t.m_bClosedLine != x)
            {
                t.m_bClosedLine = x;
                t.InvalidateChart(RegenFlags.DrawData);
            }
        }

        public static readonly DependencyProperty UnitsTextProperty =
            DependencyProperty.Register("UnitsText", typeof(string), typeof(PointLineSeriesPolar),
            new PropertyMetadata(null, UnitsTextChanged));
        [Description("Gets or sets Palette value units texts.")]
        public string UnitsText
        {
            get { return ((string)(GetValue(UnitsTextProperty))); }
            set { SetValue(UnitsTextProperty, value); }
        }
        internal static void UnitsTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PointLineSeriesPolar t = (PointLineSeriesPolar)d;
            string x = (string)e.NewValue;
            if (t.m_strUnitsText != x)
            {
                t.m_strUnitsText = x;
                t.InvalidateChart(RegenFlags.None);
            }
        }

        public static readonly DependencyProperty PaletteValueFormatProperty =
            DependencyProperty.Register("PaletteValueFormat", typeof(string), typeof(PointLineSeriesPolar),
            new PropertyMetadata(null, PaletteValueFormatChanged));
        [Description("Palette value LegendBox format string.")]
        public string PaletteValueFormat
        {
            get { return ((string)(GetValue(PaletteValueFormatProperty))); }
            set { SetValue(PaletteValueFormatProperty, value); }
        }
        internal static void PaletteValueFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PointLineSeriesPolar t = (PointLineSeriesPolar)d;
            string x = (string)e.NewValue;
            if (t.m_strLegendBoxValuesFormat != x)
            {
                t.m_strLegendBoxValuesFormat = x;
                t.InvalidateChart(RegenFlags.None);
            }
        }

        public PointLineSeriesPolar()
            : base()
        {
            Construct();
        }

        public PointLineSeriesPolar(Views.ViewPolar.ViewPolar owner, Axes.AxisPolar axisPolar)
            : base(owner, axisPolar)
        {
            Construct();
        }
        

        protected override bool IsCustomLinePointColorsAndShapingSubscribedTo()
        {
            return (CustomLinePointColoringAndShaping != null);
        }

        internal override int[] GetCustomLinePointColorsAndShaping(ref ElvaRo.RenderingDefinitions.PointFloat[] coords, bool canModifyCoords, bool canModifyColors, ref int[] dataPointIndices)
        {
            if (coords == null || coords.Length == 0)
            {
                return null;
            }

            if (CustomLinePointColoringAndShaping != null)
            {
                int unitCoordLength = coords.Length;
                int[] unitColors = new int[unitCoordLength];
                PointFloat[] customisedSeriesPoints = new PointFloat[unitCoordLength];
                // Converted to primary DPI 96. Half in both dimensions in 192 DPI.
                float dpiScaleFactorX = 1f;
                float dpiScaleFactorY = 1f;
                if (m_chart != null)
                {
                    dpiScaleFactorX = DpiHelper.DpiXFactor;
                    dpiScaleFactorY = DpiHelper.DpiYFactor;
                }
                for (int i = 0; i < unitCoordLength; i++)
                {
                    customisedSeriesPoints[i].X = coords[i].X / dpiScaleFactorX;
                    customisedSeriesPoints[i].Y = coords[i].Y / dpiScaleFactorY;
                    unitColors[i] = LineStyle.m_colorInt;
                }

                // Give data for function and get colours for each point
                var args = new CustomLinePointColoringAndShapingPolarEventArgs();
                args.CanModifyColors = canModifyColors;
                args.CanModifyCoords = canModifyCoords;
                args.Colors = unitColors;
                args.Coords = customisedSeriesPoints;
                args.Series = this;
                args.DataPointIndices = dataPointIndices;
                args.HasDataPointIndices = dataPointIndices != null;
                CustomLinePointColoringAndShaping(this, args);
                customisedSeriesPoints = args.Coords;
                unitColors = args.Colors;

                // Points
                int coordLength = customisedSeriesPoints.Length;
                if (unitCoordLength != coordLength)
                {
                    coords = new ElvaRo.RenderingDefinitions.PointFloat[coordLength];
                }
                for (int i = 0; i < coordLength; i++)
                {
                    coords[i].X = customisedSeriesPoints[i].X * dpiScaleFactorX;
                    coords[i].Y = customisedSeriesPoints[i].Y * dpiScaleFactorY;
                }
                return unitColors;
            }

            return null;
        }


        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }


        public override string ToString()
        {
            return "";
        }

        protected override Freezable CreateInstanceCore()
        {
            return new PointLineSeriesPolar();
        }
    }

}
