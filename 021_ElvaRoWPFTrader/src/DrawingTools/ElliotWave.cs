/*
 * Draws an Elliot Wave on a trading chart as a polyline through up to nine control points, each
 * carrying a text label. ConfigureForTrader picks the axes and calls CreateSeries, which builds
 * one freeform line series and the nine control points; ResetDrawingTool tears the series down
 * again. SetDisplayPoints turns points on as the drawing phase advances, and SetWaveType relabels
 * points and shows or hides them by wave type. Outside magnetic mode both finish by calling
 * SetSeriesPoints, which rebuilds the line from the visible points; with Magnetic on,
 * UpdateMagneticMode draws the line instead, with Y values snapped to a supplied array. Every
 * property change callback does nothing while the series does not exist.
 */
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Trader.Routines;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace ElvaRo.WPF.Trader.DrawingTools
{
    /// <summary>
    /// <para>Elliot Wave is a style of technical analysis which uses cyclical harmonies in natural phenomena to predict recurrences in the financial markets.</para>
    /// </summary>
    public class ElliotWave : DrawingTool
    {
        #region Public properties
        /// <summary>
        /// Defaults to ElliotWaveType.ElliotWave. Before the series exists the callback returns
        /// early, and CreateSeries reads the current value itself to choose the first five labels,
        /// so a type set before setup is still honoured.
        /// </summary>
        public readonly static DependencyProperty WaveTypeProperty = DependencyProperty.Register(lhjoe.olsmo(54141), typeof(ElliotWaveType), typeof(ElliotWave),
            new PropertyMetadata(ElliotWaveType.ElliotWave, new PropertyChangedCallback(OnWaveTypeChanged)));
        /// <summary>
        /// Gets/sets the type of the Elliot Wave.
        /// </summary>
        [Description("Gets or sets the type of the Elliot Wave.")]
        public ElliotWaveType WaveType
        {
            get { return (ElliotWaveType)GetValue(WaveTypeProperty); }
            set { SetValue(WaveTypeProperty, value); }
        }
        /// <summary>
        /// The default is Definitions.AppearanceSettings.LineSeriesColor, the same value the
        /// constructor assigns. A later change restyles the series through
        /// ChartRoutines.UpdateLineAndControlPointStyle, together with the current LineWidth.
        /// </summary>
        public readonly static DependencyProperty LineColorProperty = DependencyProperty.Register(lhjoe.olsmo(54132), typeof(Color), typeof(ElliotWave),
            new PropertyMetadata(Definitions.AppearanceSettings.LineSeriesColor, new PropertyChangedCallback(OnLineColorChanged)));
        /// <summary>
        /// Gets/sets the color of the wave line.
        /// </summary>
        [Description("Gets or sets the color of the wave line.")]
        public Color LineColor
        {
            get { return (Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }
        /// <summary>
        /// Stored as a double. CreateSeries passes it to UpdateLineAndControlPointStyle as a float,
        /// while OnLineWidthChanged passes the double unchanged.
        /// </summary>
        public readonly static DependencyProperty LineWidthProperty = DependencyProperty.Register(lhjoe.olsmo(54158), typeof(double), typeof(ElliotWave),
            new PropertyMetadata(2.0, new PropertyChangedCallback(OnLineWidthChanged)));
        /// <summary>
        /// Gets/sets the width of the wave line.
        /// </summary>
        [Description("Gets or sets the width of the wave line."), DefaultValue(2.0)]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }
        /// <summary>
        /// CreateSeries applies this color to control points 1 to 8 only. OnLabelColorChanged later
        /// applies it to all nine, point 0 included, even though point 0 has no label text.
        /// </summary>
        public readonly static DependencyProperty LabelColorProperty = DependencyProperty.Register(lhjoe.olsmo(54144), typeof(Color), typeof(ElliotWave),
            new PropertyMetadata(Definitions.AppearanceSettings.AxisLabelsColor, new PropertyChangedCallback(OnLabelColorChanged)));
        /// <summary>
        /// Gets/sets the color of the labels
        /// </summary>
        [Description("Gets or sets the color of the labels")]
        public Color LabelColor
        {
            get { return (Color)GetValue(LabelColorProperty); }
            set { SetValue(LabelColorProperty, value); }
        }
        /// <summary>
        /// Turning this on or off reruns SetDisplayPoints, which shows or hides points and redraws the line if
        /// not magnetic.
        /// </summary>
        public readonly static DependencyProperty MagneticProperty = DependencyProperty.Register(lhjoe.olsmo(54165), typeof(bool), typeof(ElliotWave),
            new PropertyMetadata(false, new PropertyChangedCallback(OnMagneticChanged)));
        /// <summary>
        /// Gets/sets if the Elliot Wave's control points are attached to the nearest OHLC-data value in vertical direction.
        /// </summary>
        [Description("Elliot Wave's control points are attached to the nearest OHLC-data value in vertical direction."), DefaultValue(false)]
        public bool Magnetic
        {
            get { return (bool)GetValue(MagneticProperty); }
            set { SetValue(MagneticProperty, value); }
        }
        /// <summary>
        /// CreateSeries copies this value onto the series, and every later change is pushed to the
        /// series again. A value set before the series exists is therefore not lost.
        /// </summary>
        public readonly static DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register(lhjoe.olsmo(54188), typeof(bool), typeof(ElliotWave),
            new PropertyMetadata(false, new PropertyChangedCallback(OnLimitYToStackSegmentChanged)));
        /// <summary>
        /// Gets/sets if the Elliot Wave is clipped outside the main segment, and not shown on segment indicators.
        /// </summary>
        [Description("Elliot Wave is clipped outside the main segment, and not shown on segment indicators."), DefaultValue(false)]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }
        #endregion
        #region Private fields
        /// <summary>
        /// Null until ConfigureForTrader runs CreateSeries, and null again after ResetDrawingTool.
        /// Every property callback checks this field and returns at once while it is null.
        /// </summary>
        private FreeformPointLineSeries waveSeries = null;
        #endregion
        /// <summary>
        /// Constructs an ElliotWave drawing tool object.
        /// </summary>
        public ElliotWave()
        {
            // waveSeries is still null here, so OnLineColorChanged returns without touching any
            // series. CreateSeries reads the stored value later.
            LineColor = Definitions.AppearanceSettings.LineSeriesColor;
        }
        /// <summary>
        /// Needs _chart, _axisX and _axisY, which ConfigureForTrader sets just before calling it.
        /// Each call adds a new series to the chart and nine more entries to ControlPoints, so it
        /// should run only once between resets.
        /// </summary>
        private void CreateSeries()
        {
            waveSeries = new FreeformPointLineSeries(_chart, _axisX, _axisY);
            waveSeries.Tag = this;  //Declare this object as managing object
            // The line itself takes no mouse input and is left out of the legend and out of
            // automatic axis fitting. The drawing therefore does not widen the chart's fitted data
            // range.
            waveSeries.AllowUserInteraction = false;
            waveSeries.ShowInLegendBox = false;
            waveSeries.IncludeInAutoFit = false; 
            // The series is registered with the chart here; ResetDrawingTool removes it again.
            _chart.FreeformPointLineSeries.Add(waveSeries);
            waveSeries.LimitYToStackSegment = LimitYToStackSegment;
            // These five defaults apply to ElliotWave, to ImpulseWave and to any type not matched
            // below. The text comes from lhjoe.olsmo, looked up by number.
            string label1 = lhjoe.olsmo(44808);
            string label2 = lhjoe.olsmo(44810);
            string label3 = lhjoe.olsmo(44804);
            string label4 = lhjoe.olsmo(44806);
            string label5 = lhjoe.olsmo(44800);
            // The first labels depend on the wave type at creation time; later type changes are
            // relabelled through SetWaveType. Points 6 to 8 reuse the correction labels, whatever the
            // type.
            if(WaveType == ElliotWaveType.CorrectionWave || WaveType == ElliotWaveType.TriangleWave)
            {
                label1 = lhjoe.olsmo(44825); label2 = lhjoe.olsmo(44842);
                label3 = lhjoe.olsmo(44836); label4 = lhjoe.olsmo(44838);
                label5 = lhjoe.olsmo(44832);
            }
            else if(WaveType == ElliotWaveType.DoubleComboWave || WaveType == ElliotWaveType.TripleComboWave)
            {
                // The combo set passes the same argument, 44860, for label2 and label4, so those
                // two points get the same text.
                label1 = lhjoe.olsmo(44834); label2 = lhjoe.olsmo(44860);
                label3 = lhjoe.olsmo(44862); label4 = lhjoe.olsmo(44860);
                label5 = lhjoe.olsmo(44856);
            }
            // Exactly nine control points are created, and code elsewhere indexes ControlPoints[0] to
            // ControlPoints[8] directly. Adding or removing one means changing SetSeriesPoints, UpdateMagneticMode,
            // SetWaveType, UpdateControlPointVisibility and OnLabelColorChanged as well. Point 0 is the
            // start and gets no label.
            ControlPoint cp0 = new ControlPoint();
            // Point 0 is tied to the series but gets neither label text nor label color here.
            cp0.Init(this, waveSeries);
            ControlPoint cp1 = new ControlPoint();
            cp1.Init(this, waveSeries); cp1.SetLabel(label1); cp1.eventMarker.Label.Visible = true; cp1.SetLabelColor(LabelColor);
            ControlPoint cp2 = new ControlPoint();
            cp2.Init(this, waveSeries); cp2.SetLabel(label2); cp2.eventMarker.Label.Visible = true; cp2.SetLabelColor(LabelColor);
            ControlPoint cp3 = new ControlPoint();
            cp3.Init(this, waveSeries); cp3.SetLabel(label3); cp3.eventMarker.Label.Visible = true; cp3.SetLabelColor(LabelColor);
            ControlPoint cp4 = new ControlPoint();
            cp4.Init(this, waveSeries); cp4.SetLabel(label4); cp4.eventMarker.Label.Visible = true; cp4.SetLabelColor(LabelColor);
            ControlPoint cp5 = new ControlPoint();
            cp5.Init(this, waveSeries); cp5.SetLabel(label5); cp5.eventMarker.Label.Visible = true; cp5.SetLabelColor(LabelColor);
            ControlPoint cp6 = new ControlPoint();
            cp6.Init(this, waveSeries); cp6.SetLabel(lhjoe.olsmo(44825)); cp6.eventMarker.Label.Visible = true; cp6.SetLabelColor(LabelColor);
            ControlPoint cp7 = new ControlPoint();
            cp7.Init(this, waveSeries); cp7.SetLabel(lhjoe.olsmo(44842)); cp7.eventMarker.Label.Visible = true; cp7.SetLabelColor(LabelColor);
            ControlPoint cp8 = new ControlPoint();
            cp8.Init(this, waveSeries); cp8.SetLabel(lhjoe.olsmo(44836)); cp8.eventMarker.Label.Visible = true; cp8.SetLabelColor(LabelColor);
            // The order of insertion decides the index of each point in ControlPoints, and that index
            // fixes which X and Y each point feeds in SetSeriesPoints.
            ControlPoints.Add(cp0); ControlPoints.Add(cp1); ControlPoints.Add(cp2); ControlPoints.Add(cp3); ControlPoints.Add(cp4); ControlPoints.Add(cp5); ControlPoints.Add(cp6);
            ControlPoints.Add(cp7); ControlPoints.Add(cp8);
            // Width and color are applied once, at creation. Later changes arrive through
            // OnLineWidthChanged and OnLineColorChanged.
            ChartRoutines.UpdateLineAndControlPointStyle(waveSeries, (float)LineWidth, LineColor);
        }
        /// <summary>
        /// The base setup has to run first, because _axisX and _axisY are read from state it prepares
        /// and CreateSeries needs them to build the series.
        /// </summary>
        internal override void ConfigureForTrader(TradingChart chart)
        {
            base.ConfigureForTrader(chart);
            // X always comes from the trader's main X axis. The Y axis is chosen per tool by
            // TraderYAxisFromDrawingTool.
            _axisX = _trader.xAxisMain;
            _axisY = _trader.TraderYAxisFromDrawingTool(this);
            CreateSeries();
        }
        /// <summary>
        /// Reads waveSeries directly. Calling this before ConfigureForTrader or after
        /// ResetDrawingTool, while the field is null, throws a NullReferenceException.
        /// </summary>
        internal override List<ElvaRo.WPF.Charting.EventMarkers.SeriesEventMarker> GenerateMarkers()
        {
            // Assumes the series exists, which means ConfigureForTrader has already run.
            return waveSeries.SeriesEventMarkers;
        }
        internal override void ResetDrawingTool()
        {
            // When the field is already null, a repeated reset goes straight to the base reset.
            if(waveSeries != null)
            {
                waveSeries.SeriesEventMarkers.Clear();
                _chart.FreeformPointLineSeries.Remove(waveSeries);
                // Setting the field back to null after disposal matters. The property callbacks
                // treat null as "no series" and skip their work, so they never touch a disposed
                // series.
                waveSeries.Dispose();
                waveSeries = null;
            }
            // The base reset runs last, after this tool's series is gone from the chart.
            base.ResetDrawingTool();
        }
        internal override void SetDisplayPoints()
        {
            // PerformToolAction is the same wrapper every property callback uses.
            // OnWaveTypeChanged and OnMagneticChanged call this method from inside their own
            // PerformToolAction, so on those paths the wrapper is nested.
            PerformToolAction(() =>
            {
                UpdateControlPointVisibility();
            });
        }
        /// <summary>
        /// Assigning Points replaces whatever the series held, so no earlier points linger. Points
        /// 0 and 1 go in even when hidden, so with every point hidden at phase zero the line still
        /// has two points. Example: points 0 to 4 visible and 5 to 8 hidden gives five series
        /// points, (x0,y0) to (x4,y4). If point 3 were hidden while point 4 was visible, the line
        /// would run straight from point 2 to point 4.
        /// </summary>
        private void SetSeriesPoints(double x0, double x1, double x2, double x3, double x4, double x5, double x6, double x7, double x8, double y0, double y1, double y2, double y3, double y4, double y5, double y6, double y7, double y8)
        {
            // Rebuilds the polyline from scratch on each call: points 0 and 1 are always included,
            // and points 2 to 8 are appended only while visible, so hidden points never extend the
            // line. Index 2 to 8 must match the ControlPoints order set up in CreateSeries.
            waveSeries.Points = new SeriesPoint[] { new SeriesPoint(x0, y0), new SeriesPoint(x1, y1) };
            if(ControlPoints[2].Visible) { waveSeries.AddPoints(new SeriesPoint[1] { new SeriesPoint(x2, y2) }, false); }
            if(ControlPoints[3].Visible) { waveSeries.AddPoints(new SeriesPoint[1] { new SeriesPoint(x3, y3) }, false); }
            if(ControlPoints[4].Visible) { waveSeries.AddPoints(new SeriesPoint[1] { new SeriesPoint(x4, y4) }, false); }
            if(ControlPoints[5].Visible) { waveSeries.AddPoints(new SeriesPoint[1] { new SeriesPoint(x5, y5) }, false); }
            if(ControlPoints[6].Visible) { waveSeries.AddPoints(new SeriesPoint[1] { new SeriesPoint(x6, y6) }, false); }
            if(ControlPoints[7].Visible) { waveSeries.AddPoints(new SeriesPoint[1] { new SeriesPoint(x7, y7) }, false); }
            if(ControlPoints[8].Visible) { waveSeries.AddPoints(new SeriesPoint[1] { new SeriesPoint(x8, y8) }, false); }
        }
        /// <summary>
        /// Only the line is snapped. Each ControlPoint.Y is copied into a local, and only the
        /// locals are replaced, so the control points stay where they were placed. values is
        /// indexed by the rounded X, so it is expected to hold one entry per X step, starting at 0.
        /// </summary>
        internal void UpdateMagneticMode(double[] values)
        {
            ControlPoint cp0 = ControlPoints[0];
            ControlPoint cp1 = ControlPoints[1];
            ControlPoint cp2 = ControlPoints[2];
            ControlPoint cp3 = ControlPoints[3];
            ControlPoint cp4 = ControlPoints[4];
            ControlPoint cp5 = ControlPoints[5];
            ControlPoint cp6 = ControlPoints[6];
            ControlPoint cp7 = ControlPoints[7];
            ControlPoint cp8 = ControlPoints[8];
            double y0 = cp0.Y;
            double y1 = cp1.Y;
            double y2 = cp2.Y;
            double y3 = cp3.Y;
            double y4 = cp4.Y;
            double y5 = cp5.Y;
            double y6 = cp6.Y;
            double y7 = cp7.Y;
            double y8 = cp8.Y;
            // With a null array every point keeps its raw Y, and the line looks as it would
            // outside magnetic mode.
            if(values != null)
            {
                // Example with 10 values: X = 3.4 reads values[3] and X = 3.6 reads values[4]. X =
                // 9.3 is above 9, so it keeps its own Y even though it would round to 9. Negative
                // X keeps its own Y. Math.Round sends halves to the even neighbour, so X = 2.5
                // reads values[2]. An empty array matches no point, because Length - 1 is -1.
                if(cp0.X >= 0 && cp0.X <= values.Length - 1) { y0 = values[(int)Math.Round(cp0.X)]; }
                if(cp1.X >= 0 && cp1.X <= values.Length - 1) { y1 = values[(int)Math.Round(cp1.X)]; }
                if(cp2.X >= 0 && cp2.X <= values.Length - 1) { y2 = values[(int)Math.Round(cp2.X)]; }
                if(cp3.X >= 0 && cp3.X <= values.Length - 1) { y3 = values[(int)Math.Round(cp3.X)]; }
                if(cp4.X >= 0 && cp4.X <= values.Length - 1) { y4 = values[(int)Math.Round(cp4.X)]; }
                if(cp5.X >= 0 && cp5.X <= values.Length - 1) { y5 = values[(int)Math.Round(cp5.X)]; }
                if(cp6.X >= 0 && cp6.X <= values.Length - 1) { y6 = values[(int)Math.Round(cp6.X)]; }
                if(cp7.X >= 0 && cp7.X <= values.Length - 1) { y7 = values[(int)Math.Round(cp7.X)]; }
                if(cp8.X >= 0 && cp8.X <= values.Length - 1) { y8 = values[(int)Math.Round(cp8.X)]; }
            }
            // This call draws whether or not Magnetic is set; it is the only path in this class
            // that draws while Magnetic is on.
            SetSeriesPoints(cp0.X, cp1.X, cp2.X, cp3.X, cp4.X, cp5.X, cp6.X, cp7.X, cp8.X, y0, y1, y2, y3, y4, y5, y6, y7, y8);
        }
        /// <summary>
        /// Only points 4 to 8 have their visibility switched; points 0 to 3 keep theirs. Every
        /// listed case rewrites the labels of points 1 to 3. Points that a case hides keep whatever
        /// label they had. A type that matches no case changes nothing, but the line is still
        /// redrawn when Magnetic is off.
        /// </summary>
        internal void SetWaveType(ElliotWaveType waveType)
        {
            ControlPoint cp0 = ControlPoints[0];
            ControlPoint cp1 = ControlPoints[1];
            ControlPoint cp2 = ControlPoints[2];
            ControlPoint cp3 = ControlPoints[3];
            ControlPoint cp4 = ControlPoints[4];
            ControlPoint cp5 = ControlPoints[5];
            ControlPoint cp6 = ControlPoints[6];
            ControlPoint cp7 = ControlPoints[7];
            ControlPoint cp8 = ControlPoints[8];
            switch(waveType)
            {
                // All eight labelled points are shown, so the line can pass through all nine
                // points.
                case ElliotWaveType.ElliotWave:
                    cp1.SetLabel(lhjoe.olsmo(45046)); cp2.SetLabel(lhjoe.olsmo(54107)); cp3.SetLabel(lhjoe.olsmo(54101));
                    cp4.SetLabel(lhjoe.olsmo(54103)); cp5.SetLabel(lhjoe.olsmo(54097)); cp6.SetLabel(lhjoe.olsmo(54099));
                    cp7.SetLabel(lhjoe.olsmo(54125)); cp8.SetLabel(lhjoe.olsmo(54127));
                    cp4.Visible = true; cp5.Visible = true; cp6.Visible = true; cp7.Visible = true; cp8.Visible = true;
                    break;
                // Points 6 to 8 are hidden and their labels are left alone, so the line ends at
                // point 5, six points at most.
                case ElliotWaveType.ImpulseWave:
                    cp1.SetLabel(lhjoe.olsmo(45046)); cp2.SetLabel(lhjoe.olsmo(54107)); cp3.SetLabel(lhjoe.olsmo(54101));
                    cp4.SetLabel(lhjoe.olsmo(54103)); cp5.SetLabel(lhjoe.olsmo(54097));
                    cp4.Visible = true; cp5.Visible = true; cp6.Visible = false; cp7.Visible = false; cp8.Visible = false;
                    break;
                // Points 4 to 8 are hidden, so the line has at most four points, 0 to 3.
                // DoubleComboWave below does the same with other labels.
                case ElliotWaveType.CorrectionWave:
                    cp1.SetLabel(lhjoe.olsmo(54099)); cp2.SetLabel(lhjoe.olsmo(54125)); cp3.SetLabel(lhjoe.olsmo(54127));
                    cp4.Visible = false; cp5.Visible = false; cp6.Visible = false; cp7.Visible = false; cp8.Visible = false;
                    break;
                // Points 4 and 5 are shown and 6 to 8 hidden, so the line has up to six points.
                // TripleComboWave follows the same pattern.
                case ElliotWaveType.TriangleWave:
                    cp1.SetLabel(lhjoe.olsmo(54099)); cp2.SetLabel(lhjoe.olsmo(54125)); cp3.SetLabel(lhjoe.olsmo(54127));
                    cp4.SetLabel(lhjoe.olsmo(54121)); cp5.SetLabel(lhjoe.olsmo(54123));
                    cp4.Visible = true; cp5.Visible = true; cp6.Visible = false; cp7.Visible = false; cp8.Visible = false;
                    break;
                case ElliotWaveType.DoubleComboWave:
                    cp1.SetLabel(lhjoe.olsmo(54117)); cp2.SetLabel(lhjoe.olsmo(54119)); cp3.SetLabel(lhjoe.olsmo(54113));
                    cp4.Visible = false; cp5.Visible = false; cp6.Visible = false; cp7.Visible = false; cp8.Visible = false;
                    break;
                case ElliotWaveType.TripleComboWave:
                    cp1.SetLabel(lhjoe.olsmo(54117)); cp2.SetLabel(lhjoe.olsmo(54119)); cp3.SetLabel(lhjoe.olsmo(54113));
                    // Like the combo labels in CreateSeries, points 2 and 4 receive the same
                    // argument, 54119.
                    cp4.SetLabel(lhjoe.olsmo(54119)); cp5.SetLabel(lhjoe.olsmo(54115));
                    cp4.Visible = true; cp5.Visible = true; cp6.Visible = false; cp7.Visible = false; cp8.Visible = false;
                    break;
            }
            // In magnetic mode the points are not redrawn here; the snapped Y values come from
            // UpdateMagneticMode, so redrawing with raw Y values here would undo the snapping.
            if(!(Magnetic)) { SetSeriesPoints(cp0.X, cp1.X, cp2.X, cp3.X, cp4.X, cp5.X, cp6.X, cp7.X, cp8.X, cp0.Y, cp1.Y, cp2.Y, cp3.Y, cp4.Y, cp5.Y, cp6.Y, cp7.Y, cp8.Y); }
        }
        private static void OnWaveTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The anonymous object carries the tool and the event args into the lambda. While the
            // series is missing, CreateSeries picks up WaveType itself.
            var context = new { Wave = (ElliotWave)d, Args = e };
            if(context.Wave.waveSeries == null) return;
            context.Wave.PerformToolAction(() =>
            {
                // Relabels the points and sets their visibility first, then SetDisplayPoints recomputes
                // visibility and redraws with the new set of points.
                context.Wave.SetWaveType((ElliotWaveType)context.Args.NewValue);
                context.Wave.SetDisplayPoints();
            });
        }
        private static void OnLineColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var context = new { Wave = (ElliotWave)d, Args = e };
            if(context.Wave.waveSeries == null) return;
            context.Wave.PerformToolAction(() =>
            {
                // The new color comes from the event args, and the width is read from the
                // LineWidth property at that moment.
                ChartRoutines.UpdateLineAndControlPointStyle(context.Wave.waveSeries, context.Wave.LineWidth, (Color)context.Args.NewValue);
            });
        }
        private static void OnLineWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var context = new { Wave = (ElliotWave)d, Args = e };
            if(context.Wave.waveSeries == null) return;
            context.Wave.PerformToolAction(() =>
            {
                // The mirror of the color callback: the width comes from the event args, and the
                // color is read from LineColor.
                ChartRoutines.UpdateLineAndControlPointStyle(context.Wave.waveSeries, (double)context.Args.NewValue, context.Wave.LineColor);
            });
        }
        private static void OnLabelColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var context = new { Wave = (ElliotWave)d, Args = e };
            if(context.Wave.waveSeries == null) return;
            context.Wave.PerformToolAction(() =>
            {
                // Each point is addressed by index 0 to 8, which relies on CreateSeries having
                // built exactly nine points in that order.
                context.Wave.ControlPoints[0].SetLabelColor((Color)context.Args.NewValue);
                context.Wave.ControlPoints[1].SetLabelColor((Color)context.Args.NewValue);
                context.Wave.ControlPoints[2].SetLabelColor((Color)context.Args.NewValue);
                context.Wave.ControlPoints[3].SetLabelColor((Color)context.Args.NewValue);
                context.Wave.ControlPoints[4].SetLabelColor((Color)context.Args.NewValue);
                context.Wave.ControlPoints[5].SetLabelColor((Color)context.Args.NewValue);
                context.Wave.ControlPoints[6].SetLabelColor((Color)context.Args.NewValue);
                context.Wave.ControlPoints[7].SetLabelColor((Color)context.Args.NewValue);
                context.Wave.ControlPoints[8].SetLabelColor((Color)context.Args.NewValue);
            });
        }
        private static void OnMagneticChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only the tool is captured, because SetDisplayPoints reads the Magnetic property
            // itself. Switching Magnetic off redraws the line from the raw control point Y values.
            // Switching it on leaves the current line as it is until UpdateMagneticMode is called.
            var context = new { Wave = (ElliotWave)d };
            if(context.Wave.waveSeries == null) return;
            context.Wave.PerformToolAction(() =>
            {
                context.Wave.SetDisplayPoints();
            });
        }
        private static void OnLimitYToStackSegmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var context = new { Wave = (ElliotWave)d, Args = e };
            if(context.Wave.waveSeries == null) return;
            context.Wave.PerformToolAction(() =>
            {
                // The new value goes straight to the series; the points need no redraw for this
                // change.
                context.Wave.waveSeries.LimitYToStackSegment = (bool)context.Args.NewValue;
            });
        }
        /// <summary>
        /// _drawinPhase is compared with the UserInputState constants. Example: at SENT_FOUR_POINTS
        /// only cp3 is switched on; cp0 to cp2 are already visible from earlier phases, so the line
        /// runs through points 0 to 3. A phase matching none of the values leaves visibility
        /// unchanged, and the line is still redrawn.
        /// </summary>
        private void UpdateControlPointVisibility()
        {
            ControlPoint cp0 = ControlPoints[0];
            ControlPoint cp1 = ControlPoints[1];
            ControlPoint cp2 = ControlPoints[2];
            ControlPoint cp3 = ControlPoints[3];
            ControlPoint cp4 = ControlPoints[4];
            ControlPoint cp5 = ControlPoints[5];
            ControlPoint cp6 = ControlPoints[6];
            ControlPoint cp7 = ControlPoints[7];
            ControlPoint cp8 = ControlPoints[8];
            // An _drawinPhase of zero hides all nine points. Every other matched value only turns one
            // point on (the first turns on two), so points become visible one step at a time and
            // stay visible.
            if(_drawinPhase == 0)
            {
                cp0.Visible = false; cp1.Visible = false; cp2.Visible = false; cp3.Visible = false; cp4.Visible = false;
                cp5.Visible = false; cp6.Visible = false; cp7.Visible = false; cp8.Visible = false;
            }
            else if(_drawinPhase == UserInputState.SENT_TWO_POINTS) { cp0.Visible = true; cp1.Visible = true; }
            else if(_drawinPhase == UserInputState.SENT_THREE_POINTS) { cp2.Visible = true; }
            else if(_drawinPhase == UserInputState.SENT_FOUR_POINTS) { cp3.Visible = true; }
            else if(_drawinPhase == UserInputState.SENT_FIVE_POINTS) { cp4.Visible = true; }
            else if(_drawinPhase == UserInputState.SENT_SIX_POINTS) { cp5.Visible = true; }
            else if(_drawinPhase == UserInputState.SENT_SEVEN_POINTS) { cp6.Visible = true; }
            else if(_drawinPhase == UserInputState.SENT_EIGHT_POINTS) { cp7.Visible = true; }
            else if(_drawinPhase == UserInputState.SENT_NINE_POINTS) { cp8.Visible = true; }
            // Same rule as in SetWaveType: with Magnetic on, the line is left for UpdateMagneticMode so that snapped
            // Y values are not overwritten by the raw control point Y values.
            if(!(Magnetic)) { SetSeriesPoints(cp0.X, cp1.X, cp2.X, cp3.X, cp4.X, cp5.X, cp6.X, cp7.X, cp8.X, cp0.Y, cp1.Y, cp2.Y, cp3.Y, cp4.Y, cp5.Y, cp6.Y, cp7.Y, cp8.Y); }
            // This runs whether or not the line was redrawn above, so the calculation update also
            // happens in magnetic mode.
            Update(DrawingToolsUpdateFlags.Calculations);
        }
    }
}
