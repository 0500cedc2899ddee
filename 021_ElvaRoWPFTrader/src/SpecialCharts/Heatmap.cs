/*
 * Shows a heatmap on a trading chart by wrapping an intensity grid series and a hidden band, both
 * tagged with this object, which are built once InitObject supplies the chart and its first view.
 * Dependency properties hold the title, extent, interpolation and stack-segment clipping, and
 * their change callbacks push each new value into the series through MakeChartOperation. SetSize,
 * SetPalette and AddData write to the series directly and return early while no trading chart is
 * attached. InitObject must run before any of these has effect, and ClearAndDispose removes and
 * disposes both series from the view.
 */
using ElvaRo.WPF.Charting;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace ElvaRo.WPF.Trader.SpecialCharts
{
    /// <summary>
    /// Heatmap is a two-dimensional background presentation made from colored cells corresponding to the values of data. Useful for visualising many individual data points.
    /// </summary>
    public class Heatmap : VisualObject
    {
        /// <summary>
        /// Assigned only by InitObject; while it is null, SetSize, SetPalette and AddData return
        /// without doing anything.
        /// </summary>
        internal TradingChart tradingChart;
        internal ElvaRo.WPF.Charting.Views.ViewXY.ViewXY viewXY;
        /// <summary>
        /// Becomes true only as the last step of InitIntensityGridSeries, so MakeChartOperation
        /// never runs a change against half-built series.
        /// </summary>
        internal bool initialized = false;
        internal ElvaRo.WPF.Charting.SeriesXY.IntensityGridSeries intensityGridSeries;
        /// <summary>
        /// Band that is kept invisible and only carries the title and the palette end colors;
        /// SetPalette overwrites its fill with the first and last palette colors.
        /// </summary>
        internal ElvaRo.WPF.Charting.SeriesXY.Band colorPreview;

        /// <summary>
        /// Shared by the Title property's default value and its DefaultValue attribute so the two
        /// stay equal.
        /// </summary>
        private const string TITLE_TEXT = "Heatmap";

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title), typeof(string), typeof(Heatmap),
            new PropertyMetadata(TITLE_TEXT, new PropertyChangedCallback((d, e) =>
            {
                Heatmap heatmap = (Heatmap)d;
                // Both series must exist because the new title is written to each of them; before
                // InitObject or after ClearAndDispose the change is only stored in the property.
                if (heatmap.intensityGridSeries == null || heatmap.colorPreview == null) return;
                heatmap.MakeChartOperation(() => {
                    heatmap.intensityGridSeries.Title.Text = e.NewValue.ToString();
                    heatmap.colorPreview.Title.Text = e.NewValue.ToString();
                });
            })));

        public static readonly DependencyProperty StartXProperty = DependencyProperty.Register(nameof(StartX), typeof(double), typeof(Heatmap),
            new PropertyMetadata(0d, new PropertyChangedCallback((d, e) =>
            {
                Heatmap heatmap = (Heatmap)d;
                if (heatmap.intensityGridSeries == null) return;
                heatmap.MakeChartOperation(() => {
                    // Calls SetSize with the new start X and the other three current values, so
                    // the grid's ranges are rebuilt from all four properties; the other extent
                    // callbacks below follow the same pattern for their own coordinate.
                    heatmap.SetSize((double)e.NewValue, heatmap.StartY, heatmap.EndX, heatmap.EndY);
                });
            })));

        public static readonly DependencyProperty StartYProperty = DependencyProperty.Register(nameof(StartY), typeof(double), typeof(Heatmap),
            new PropertyMetadata(0d, new PropertyChangedCallback((d, e) =>
            {
            Heatmap heatmap = (Heatmap)d;
            if (heatmap.intensityGridSeries == null) return;
            heatmap.MakeChartOperation(() => {
                heatmap.SetSize(heatmap.StartX, (double)e.NewValue, heatmap.EndX, heatmap.EndY);
            });
        })));

        public static readonly DependencyProperty EndXProperty = DependencyProperty.Register(nameof(EndX), typeof(double), typeof(Heatmap),
            new PropertyMetadata(10d, new PropertyChangedCallback((d, e) =>
            {
            Heatmap heatmap = (Heatmap)d;
            if (heatmap.intensityGridSeries == null) return;
            heatmap.MakeChartOperation(() => {
                heatmap.SetSize(heatmap.StartX, heatmap.StartY, (double)e.NewValue, heatmap.EndY);
            });
        })));

        public static readonly DependencyProperty EndYProperty = DependencyProperty.Register(nameof(EndY), typeof(double), typeof(Heatmap),
            new PropertyMetadata(10d, new PropertyChangedCallback((d, e) =>
            {
            Heatmap heatmap = (Heatmap)d;
            if (heatmap.intensityGridSeries == null) return;
            heatmap.MakeChartOperation(() => {
                heatmap.SetSize(heatmap.StartX, heatmap.StartY, heatmap.EndX, (double)e.NewValue);
            });
        })));

        public static readonly DependencyProperty InterpolationProperty = DependencyProperty.Register(nameof(Interpolation), typeof(bool), typeof(Heatmap),
            new PropertyMetadata(true, new PropertyChangedCallback((d, e) =>
            {
            Heatmap heatmap = (Heatmap)d;
            if (heatmap.intensityGridSeries == null) return;
            heatmap.MakeChartOperation(() => {
                // True selects a gradient palette that blends between steps, false a stepped
                // palette with one flat color per step.
                heatmap.intensityGridSeries.ValueRangePalette.Type = (bool)e.NewValue ? PaletteType.Gradient : PaletteType.Steps;
            });
        })));

        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register(nameof(LimitYToStackSegment), typeof(bool), typeof(Heatmap),
            new PropertyMetadata(false, new PropertyChangedCallback((d, e) =>
            {
                Heatmap heatmap = (Heatmap)d;
                if (heatmap.intensityGridSeries == null) return;
                heatmap.MakeChartOperation(() =>
                 {
                     // Forwarded to the series, which does the clipping to the stack segment
                     // itself.
                     heatmap.intensityGridSeries.LimitYToStackSegment = (bool)e.NewValue;
                 });
            })));

        /// <summary>
        /// Title shown in the data cursor box.
        /// </summary>
        [Description("Title shown in the data cursor box.")]
        [DefaultValue(TITLE_TEXT)]
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the start X-position of the heatmap. The X-axis values are indexed, meaning that the first data point has X-value of 0, the second has 1 etc.
        /// </summary>
        [Description("Gets or sets the start X-position of the heatmap. The X-axis values are indexed, meaning that the first data point has X-value of 0, the second has 1 etc.")]
        [DefaultValue(typeof(double), "0")]
        public double StartX
        {
            get { return (double)GetValue(StartXProperty); }
            set { SetValue(StartXProperty, value); }
        }

        /// <summary>
        /// Gets or sets the start Y-position (price value) of the heatmap.
        /// </summary>
        [Description("Gets or sets the start Y-position (price value) of the heatmap.")]
        [DefaultValue(typeof(double), "0")]
        public double StartY
        {
            get { return (double)GetValue(StartYProperty); }
            set { SetValue(StartYProperty, value); }
        }

        /// <summary>
        /// Gets or sets the end X-position of the heatmap. The X-axis values are indexed, meaning that the first data point has X-value of 0, the second has 1 etc.
        /// </summary>
        [Description("Gets or sets the end X-position of the heatmap. The X-axis values are indexed, meaning that the first data point has X-value of 0, the second has 1 etc.")]
        [DefaultValue(typeof(double), "10")]
        public double EndX
        {
            get { return (double)GetValue(EndXProperty); }
            set { SetValue(EndXProperty, value); }
        }

        /// <summary>
        /// Gets or sets the end Y-position (price value) of the heatmap.
        /// </summary>
        [Description("Gets or sets the end Y-position (price value) of the heatmap.")]
        [DefaultValue(typeof(double), "10")]
        public double EndY
        {
            get { return (double)GetValue(EndYProperty); }
            set { SetValue(EndYProperty, value); }
        }

        /// <summary>
        /// Enables or disables the interpolation of the heatmap.
        /// </summary>
        [Description("Enables or disables the interpolation of the heatmap.")]
        [DefaultValue(true)]
        public bool Interpolation
        {
            get { return (bool)GetValue(InterpolationProperty); }
            set { SetValue(InterpolationProperty, value); }
        }

        /// <summary>
        /// Heatmap is clipped outside the main segment, and not shown on segment indicators.
        /// </summary>
        [Description("Heatmap is clipped outside the main segment, and not shown on segment indicators.")]
        [DefaultValue(false)]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }

        /// <summary>
        /// Heatmap constructor.
        /// </summary>
        public Heatmap() { }

        #region Internal

        /// <summary>
        /// Precondition: viewXY is set and has at least one X and one Y axis, because both series
        /// are bound to the first of each. The series takes its initial palette type and clipping
        /// from the current Interpolation and LimitYToStackSegment values, so values set before
        /// InitObject are not lost.
        /// </summary>
        private void InitIntensityGridSeries()
        {
            intensityGridSeries = new ElvaRo.WPF.Charting.SeriesXY.IntensityGridSeries(this.viewXY, this.viewXY.XAxes[0], this.viewXY.YAxes[0]);
            // Tagging both series with this Heatmap lets code that finds a series in the view map
            // it back to its owner.
            intensityGridSeries.Tag = this;
            intensityGridSeries.AllowUserInteraction = false;
            intensityGridSeries.ShowInLegendBox = false;
            intensityGridSeries.ContourLineType = ElvaRo.WPF.Charting.ContourLineTypeXY.None;
            intensityGridSeries.WireframeType = ElvaRo.WPF.Charting.SurfaceWireframeType.None;
            intensityGridSeries.ValueRangePalette.Type = Interpolation ? ElvaRo.WPF.Charting.PaletteType.Gradient : ElvaRo.WPF.Charting.PaletteType.Steps;
            intensityGridSeries.LimitYToStackSegment = LimitYToStackSegment;
            viewXY.IntensityGridSeries.Add(intensityGridSeries);

            colorPreview = new ElvaRo.WPF.Charting.SeriesXY.Band(this.viewXY, this.viewXY.XAxes[0], this.viewXY.YAxes[0]);
            colorPreview.Tag = this;
            colorPreview.Title.Text = Constants.GetString(Constants.StringID.Heatmap);
            // Initial red-to-blue fill; SetPalette replaces these colors with the custom palette's
            // last and first entries.
            colorPreview.Fill.Color = System.Windows.Media.Color.FromArgb(255, 255, 0, 0);
            colorPreview.Fill.GradientColor = System.Windows.Media.Color.FromArgb(255, 0, 0, 255);
            colorPreview.Visible = false;
            viewXY.Bands.Add(colorPreview);

            this.initialized = true;
        }

        /// <summary>
        /// Entry point that attaches the heatmap to a chart; it must run before any size, palette
        /// or data call takes effect.
        /// </summary>
        internal void InitObject(TradingChart tradingChart)
        {
            this.tradingChart = tradingChart;
            this.viewXY = tradingChart.ViewXY1;
            this.InitIntensityGridSeries();
        }

        /// <summary>
        /// Each series is removed from the view's collection before it is disposed, and the field
        /// is then nulled so the property callbacks return early afterwards.
        /// </summary>
        internal void ClearAndDispose()
        {
            if (intensityGridSeries != null)
            {
                viewXY.IntensityGridSeries.Remove(intensityGridSeries);
                intensityGridSeries.Dispose();
                intensityGridSeries = null;
            }

            if (colorPreview != null)
            {
                viewXY.Bands.Remove(colorPreview);
                colorPreview.Dispose();
                colorPreview = null;
            }
        }

        /// <summary>
        /// Brackets the action in BeginUpdate/EndUpdate when a chart is attached, and skips the
        /// action itself until initialization is done; the bracketing still happens when the action
        /// is skipped.
        /// </summary>
        internal void MakeChartOperation(Action ChartOperation)
        {
            bool chartSetVisible = this.tradingChart != null;

            if (chartSetVisible)
                this.tradingChart.BeginUpdate();

            if (this.initialized)
            {
                ChartOperation();
            }

            if (chartSetVisible)
                this.tradingChart.EndUpdate();
        }

        internal int GetListSeriesAcceptsPointerSignal(ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY series = null)
        {
            // Always returns 0, whatever series is passed.
            return 0;
        }

        /// <summary>
        /// The series argument is ignored; the tracking text is always the current Title.
        /// </summary>
        internal string GetTrackingInfo(ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY series)
        {
            return this.Title;
        }

        /// <summary>
        /// Sets the start and end positions for the heatmap
        /// </summary>
        public void SetSize(double startX, double startY, double endX, double endY)
        {
            if (this.tradingChart == null) return;

            // Each assignment raises its property callback, which calls SetSize again with the
            // values stored so far. The nested call writes back values that are already stored, so
            // their callbacks do not fire and the nesting stops one level deep; the final
            // SetRangesXY below then applies all four new values.
            this.StartX = startX;
            this.StartY = startY;
            this.EndX = endX;
            this.EndY = endY;

            intensityGridSeries.SetRangesXY(startX, endX, startY, endY);
        }

        /// <summary>
        /// Sets up a custom intensity palette.
        /// </summary>
        /// <param name="colors">Array of colors.</param>
        /// <param name="values">Array of corresponding values. Must have equal length with the color array.</param>
        public void SetPalette(Color[] colors, double[] values)
        {
            // Arrays of unequal length leave the palette unchanged, with no error. Example: colors
            // {blue, yellow, red} with values {0, 50, 100} give three palette steps, blue at 0 and
            // red at 100.
            if (this.tradingChart == null || colors.Length != values.Length) return;

            tradingChart.BeginUpdate();

            // Existing steps are cleared first, so the palette is replaced as a whole rather than
            // extended.
            intensityGridSeries.ValueRangePalette.Steps.Clear();
            for (int i = 0; i < colors.Length; i++)
            {
                intensityGridSeries.ValueRangePalette.Steps.Add(new ElvaRo.WPF.Charting.PaletteStep(intensityGridSeries.ValueRangePalette, colors[i], values[i]));
            }

            // The band's main color takes the last palette color and its gradient color the first;
            // with the example above that is red and blue.
            colorPreview.Fill.Color = colors[colors.Length - 1];
            colorPreview.Fill.GradientColor = colors[0];

            tradingChart.EndUpdate();
        }

        /// <summary>
        /// Adds the heatmap data. Each row of the input data matrix corresponds to a top-to-bottom heatmap row.
        /// </summary>
        /// <param name="data">Input data.</param>
        public void AddData(IntensityPoint[,] data)
        {
            if (this.tradingChart == null) return;

            // The grid is sized from the matrix's two dimensions, e.g. a 3 by 5 array gives
            // SetSize(3, 5), before the array itself is assigned.
            intensityGridSeries.SetSize(data.GetLength(0), data.GetLength(1));
            intensityGridSeries.Data = data;

            // Marks the new data as changed so the series redraws it; unlike SetPalette this is
            // not wrapped in BeginUpdate/EndUpdate.
            intensityGridSeries.InvalidateData();
        }

        #endregion
    }
}
