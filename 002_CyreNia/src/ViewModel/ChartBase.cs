/*
 * Builds and runs a segmented XY chart with three stacked Y-axis segments (position, speed and
 * torque), a point-tracking cursor, a per-series label marker and draggable splitter lines between
 * segments. The constructor attaches a chart manager and calls CreateChart, which creates the
 * segments first, then one Y axis per segment, then the cursor, then one splitter per segment
 * boundary. Load, zoom, pan and splitter mouse-up events recompute segment heights, splitter
 * positions and marker positions from the pixel layout. Most changes are wrapped in Updating
 * true/false, which brackets BeginUpdate/EndUpdate. Derived classes add series with
 * CreateSampleDataSeries and attach markers with CreateCursorLegends, and Dispose tears the layout
 * down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows.Input;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.ChartManager;

namespace CyreNia.ViewModel
{
    public class ChartBase : IDisposable
    {
        protected LightningChart chart;

        /// <summary>
        /// Fully transparent white. A series whose line color equals it by value gets no marker in
        /// CreateCursorLegends and is skipped by UpdateCursor.
        /// </summary>
        protected Color Transparent = Color.FromArgb(0, 255, 255, 255);

        /// <summary>
        /// Segment indices returned by CreateSegment in CreateChart; CreateGenericYAxes reads them
        /// to place each axis in its segment.
        /// </summary>
        protected int positionSegmentIndex;
        protected int speedSegmentIndex;
        protected int torqueSegmentIndex;
        private AxisY positionAxis;
        private AxisY speedAxis;
        private AxisY torqueAxis;

        /// <summary>
        /// Attached to the chart before CreateChart runs, with memory garbage collecting on;
        /// Dispose detaches it from the chart before disposing it.
        /// </summary>
        private ChartManager cm;

        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(ChartBase));
        protected ChartBase()
        {
            cm = new ChartManager();
            chart = new LightningChart();
            chart.ChartManager = cm;
            // Splitter and marker positions are derived from pixel coordinates, so they are
            // recomputed once the control is loaded.
            chart.Loaded += Chart_Loaded;
            cm.MemoryGarbageCollecting = true;

            CreateChart();
        }

        private void Chart_Loaded(object sender, RoutedEventArgs e)
        {
            // UpdateCursorLegendPositions and UpdateSplitterPositions set Updating themselves, so
            // these calls nest inside this pair; every true must be matched by a false.
            Updating = true;

            UpdateCursorLegendPositions();
            UpdateSplitterPositions();

            Updating = false;
        }

        public LightningChart Chart { get { return chart; } }

        /// <summary>
        /// Set-only switch: true calls BeginUpdate and false calls EndUpdate.
        /// </summary>
        public bool Updating
        {
            set
            {
                if (value)
                {
                    chart.BeginUpdate();
                }
                else
                {
                    chart.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Returns null after Dispose, because Dispose sets chart to null.
        /// </summary>
        protected ViewXY View
        {
            get
            {
                if (chart == null)
                    return null;
                return chart.ViewXY;

            }
        }

        /// <summary>
        /// Order matters: segments must exist before CreateGenericYAxes reads their indices, and
        /// axes must exist before the splitter loop looks up the first axis of each segment.
        /// </summary>
        private void CreateChart()
        {
            Updating = true;

            chart.ChartName = "CreateChart";
            chart.ChartRenderOptions.AntiAliasLevel = 4;

            //Title
            chart.Title.Visible = true;
            chart.Title.Color = (Color)Application.Current.Resources["SelectedColor"];
            chart.Title.AllowUserInteraction = false;
            // Remove title
            chart.Title.Text = string.Empty;

            //Views
            ViewXY view = chart.ViewXY;
            view.ZoomPanOptions.ViewFitYMarginPixels = 20;

            //X Axises
            AxisX xAxis = view.XAxes[0];
            xAxis.ValueType = AxisValueType.Time;
            xAxis.Title.Visible = false;

            //To be able to zoom beyond the first and last sample
            xAxis.RangeRevertEnabled = false;
            xAxis.ScrollMode = XAxisScrollMode.Scrolling;


            //Y Axises
            //Dispose all yaxis and segments
            foreach (AxisY a in view.YAxes) { a.Dispose(); }
            view.YAxes.Clear();
            foreach (YAxisSegment t in view.AxisLayout.Segments) { t.Dispose(); }
            view.AxisLayout.Segments.Clear();

            view.AxisLayout.YAxesLayout = YAxesLayout.Segmented;//This creates a default segment
            // 30 is also the value ShowSegment restores; HideSegment sets the gap to 0 once one or
            // no axis is left visible.
            view.AxisLayout.SegmentsGap = 30;//necessary for constant lines to fit proper and making it possible to show segments.
            view.AxisLayout.YAxisAutoPlacement = YAxisAutoPlacement.RightThenLeft;
            view.AxisLayout.AutoAdjustMargins = true;
            view.AxisLayout.YAxisTitleAutoPlacement = true;


            //Positions
            positionSegmentIndex = CreateSegment(Properties.Settings.Default.ChartCreatePositionHeight);
            speedSegmentIndex = CreateSegment(Properties.Settings.Default.ChartCreateSpeedHeight);
            torqueSegmentIndex = CreateSegment(Properties.Settings.Default.ChartCreateTorqueHeight);

            //Remove default Legendboxes
            chart.ViewXY.LegendBoxes.Clear();
            CreateGenericYAxes();

            //Cursor
            LineSeriesCursor cursor = new LineSeriesCursor(chart.ViewXY, xAxis);
            cursor.ValueAtXAxis = 0.1;
            cursor.SnapToPoints = true;
            cursor.Style = CursorStyle.PointTracking;
            cursor.LineStyle.Color = Color.FromArgb(128, 255, 255, 255);
            cursor.TrackPoint.Shape = global::ElvaRo.WPF.Charting.Shape.Circle;
            cursor.TrackPoint.Color1 = Colors.Transparent;
            cursor.TrackPoint.GradientFill = GradientFillPoint.No;
            cursor.TrackPoint.BorderColor = Colors.White;
            cursor.TrackPoint.BorderWidth = 1;
            cursor.TrackPoint.Width = 9;
            cursor.TrackPoint.Height = 9;
            chart.ViewXY.LineSeriesCursors.Add(cursor);


            //Add splitters
            for (int i = 0; i < chart.ViewXY.AxisLayout.Segments.Count - 1; i++)
            {
                AxisY ay = view.GetYAxesInSegment(i)[0];
                ConstantLine splitter = new ConstantLine(view, xAxis, ay);
                //Clicking splitter
                splitter.MouseUp += new MouseEventHandler(splitter_MouseUp);
                splitter.Tag = i;

                splitter.LineStyle.Color = Color.FromArgb(100, 100, 100, 100);
                splitter.LineStyle.Width = 5;

                //Exclude from zoom-all
                splitter.IncludeInAutoFit = false;

                //Legend
                splitter.ShowInLegendBox = false;

                chart.ViewXY.ConstantLines.Add(splitter);

            }

            //Events
            chart.ViewXY.Panned += ViewXY_Panned;
            chart.ViewXY.Zoomed += ViewXY_Zoomed;
            chart.ViewXY.BeforePanning += ViewXY_BeforePanning;

            Updating = false;
        }

        private void ViewXY_BeforePanning(object sender, BeforePanningXYEventArgs e)
        {
            // Cancels any pan that would move the first X axis's minimum below zero, so the view
            // cannot scroll before time 0.
            if (e.XRanges[0].NewMin < 0)
            {
                e.Cancel = true;
            }
        }

        private void ViewXY_Zoomed(object sender, ZoomedXYEventArgs e)
        {
            UpdateCursorLegendPositions();
            UpdateSplitterPositions();
        }

        private void ViewXY_Panned(object sender, PannedXYEventArgs e)
        {
            UpdateCursorLegendPositions();
            UpdateSplitterPositions();
        }

        /// <summary>
        /// Order matters: resize the two segments around the dropped splitter, then recentre all
        /// splitters in the new gaps, then re-lay the labels.
        /// </summary>
        private void splitter_MouseUp(object sender, MouseEventArgs e)
        {
            UpdateSplitterSegments((ConstantLine)sender);
            UpdateSplitterPositions();
            UpdateCursorLegendPositions();
        }

        /// <summary>
        /// Reads the splitter's pixel Y as a fraction of the span from the top of the upper segment
        /// to the bottom of the lower one, then splits the two segments' combined height in that
        /// ratio, so their sum stays the same. Example: heights 1 and 1, upper top at 0 px, lower
        /// bottom at 400 px, splitter at 100 px gives 100/400 × 2 = 0.5 for the upper segment and
        /// 1.5 for the lower.
        /// </summary>
        protected void UpdateSplitterSegments(ConstantLine splitter)
        {
            ViewXY view = chart.ViewXY;

            // With fewer than three Y axes this method does nothing.
            if (view.YAxes.Count < 3)
            {
                return;
            }

            Updating = true;

            int topSegmentIndex = (int)splitter.Tag;
            int bottomSegmentIndex = topSegmentIndex + 1;
            double topSegmentHeight = view.AxisLayout.Segments[topSegmentIndex].Height;
            double bottomSegmentHeight = view.AxisLayout.Segments[bottomSegmentIndex].Height;

            // Converts the splitter's value back to a pixel row through the axis it was assigned
            // to.
            float splitterYCoord = view.YAxes[splitter.AssignYAxisIndex].ValueToCoord(splitter.Value);
            GraphSegmentInfo gsi = view.GetGraphSegmentInfo(); //is returned in graph coordinate values / pixels
            float graphSegmentHeight = gsi.SegmentBottoms[bottomSegmentIndex] - gsi.SegmentTops[topSegmentIndex];
            float topGraphStart = gsi.SegmentTops[bottomSegmentIndex];
            float bottomGraphEnd = gsi.SegmentBottoms[topSegmentIndex];
            double newTopHeight = ((splitterYCoord - gsi.SegmentTops[topSegmentIndex]) / graphSegmentHeight) * (topSegmentHeight + bottomSegmentHeight);
            double newBottomHeight = (topSegmentHeight + bottomSegmentHeight) - newTopHeight;
            view.AxisLayout.Segments[topSegmentIndex].Height = newTopHeight;
            view.AxisLayout.Segments[bottomSegmentIndex].Height = newBottomHeight;

            Updating = false;
        }

        /// <summary>
        /// Puts each tagged constant line midway between the bottom of its segment and the top of
        /// the next. Example: bottom at 200 px and next top at 230 px gives 215 px, which is then
        /// converted back to a value on the line's axis.
        /// </summary>
        protected void UpdateSplitterPositions()
        {
            ViewXY view = chart.ViewXY;

            if (view.YAxes.Count < 3)
            {
                return;
            }

            Updating = true;

            GraphSegmentInfo gsi = view.GetGraphSegmentInfo();
            foreach (ConstantLine cl in view.ConstantLines)
            {
                // The loop stops at the first constant line without a tag, so splitters must come
                // first in ConstantLines.
                if (cl.Tag == null)
                {
                    break;
                }
                int currentSegmentIndex = (int)cl.Tag;
                // Axis index and segment index are treated as the same number here: the splitter
                // is hidden when the axis below it is hidden.
                if (!chart.ViewXY.YAxes[currentSegmentIndex + 1].Visible)
                {
                    cl.Visible = false;
                }
                else
                {
                    cl.Visible = true;
                    AxisY ay = view.YAxes[cl.AssignYAxisIndex];
                    float cy = (gsi.SegmentBottoms[currentSegmentIndex] + gsi.SegmentTops[currentSegmentIndex + 1]) / 2;
                    double newY = 0;
                    ay.CoordToValue(cy, out newY);
                    cl.Value = newY;
                }
            }

            Updating = false;
        }

        /// <summary>
        /// Recolors the series line and title only if the series belongs to this chart. The marker
        /// takes the series' current line color, which equals c only when the series was found.
        /// </summary>
        public void UpdateColors(SampleDataSeries s, Color c)
        {
            // Title
            int index = chart.ViewXY.SampleDataSeries.IndexOf(s);
            if (index != -1)
            {
                chart.ViewXY.SampleDataSeries[index].LineStyle.Color = c;
                chart.ViewXY.SampleDataSeries[index].Title.Color = c;
            }

            // Cursor markers 
            SeriesEventMarker m = s.Tag as SeriesEventMarker;
            if (m != null)
            {
                m.Symbol.Color1 = s.LineStyle.Color;
            }
        }

        /// <summary>
        /// Adds one marker per non-transparent series and stores it in the series Tag, where
        /// UpdateColors, UpdateCursor and UpdateCursorLegendPositions find it. Calling this twice
        /// adds a second marker, and Tag then points to the newer one.
        /// </summary>
        protected void CreateCursorLegends()
        {
            foreach (SampleDataSeries s in chart.ViewXY.SampleDataSeries)
            {
                if (s.LineStyle.Color == Transparent)
                    continue;

                // Add event marker here (for cursor)
                SeriesEventMarker m = new SeriesEventMarker(s);
                m.Symbol.Shape = global::ElvaRo.WPF.Charting.SeriesMarkerPointShape.Circle;
                m.Symbol.GradientFill = GradientFillPoint.No;
                m.Symbol.Color1 = s.LineStyle.Color;
                m.Symbol.Width = 10;
                m.Symbol.Height = 10;
                m.Symbol.Antialiasing = false;
                m.Label.Text = s.Title.Text;
                m.Label.VerticalAlign = AlignmentVertical.Bottom;
                // Vertically at the top of the series' Y axis; horizontally at the X value that
                // UpdateCursorLegendPositions assigns.
                m.VerticalPosition = SeriesEventMarkerVerticalPosition.YAxisTop;
                m.HorizontalPosition = SeriesEventMarkerHorizontalPosition.AtXValue;
                m.Offset.Y = 10;
                m.AllowUserInteraction = false;
                m.ClipInsideGraph = false;
                m.Label.Distance = 5;
                m.Label.Font = new WpfFont("Serif", 12, "12", true, false);
                s.SeriesEventMarkers.Add(m);
                s.Tag = m;
            }
        }

        /// <summary>
        /// For each segment, lays its series' markers out left to right, starting 10 px inside the
        /// graph's left margin and advancing by each label's measured width plus 25 px. Example:
        /// margin left 50 and a label 80 px wide put the first marker at 60 and the next at 165.
        /// Each pixel position is converted to an X value, which is why this runs again after every
        /// zoom and pan, so the labels stay put on screen.
        /// </summary>
        protected void UpdateCursorLegendPositions()
        {
            Updating = true;

            ViewXY view = chart.ViewXY;
            AxisX xAxis = view.XAxes[0];

            GraphSegmentInfo gsi = view.GetGraphSegmentInfo();
            int left = (int)view.GetMarginsRect(true).Left;

            //For all segments
            for (int s = 0; s < gsi.SegmentCount; s++)
            {
                List<SeriesBaseXY> series = new List<SeriesBaseXY>();
                //Get series belonging to the segment (Y-axes in ythe segment)
                foreach (AxisY ay in view.GetYAxesInSegment(s))
                {
                    //Get all series using an Y-axis
                    series.AddRange(view.GetSeriesOfAxisY(ay));
                }

                //For all series
                int xPos = left + 10;
                for (int l = 0; l < series.Count; l++)
                {
                    //Try find tag
                    SeriesEventMarker m = series[l].Tag as SeriesEventMarker;
                    // Series without a marker are skipped and take up no space.
                    if (m == null)
                        continue;

                    double newX;
                    xAxis.CoordToValue(xPos, out newX);
                    m.XValue = newX;


                    //Increase the X position for the next legendbox by using the width of the current legendbox
                    xPos = xPos + chart.MeasureText(m.Label.Text, m.Label.Font).X + 25;
                }

            }

            Updating = false;
        }

        /// <summary>
        /// Rewrites each marker label as the series title plus the sample at the nearest data point
        /// to x, formatted to four decimals, or the title plus " - - -" when solving fails. The
        /// shown value is the nearest sample, not an interpolated one.
        /// </summary>
        public void UpdateCursor(double x)
        {
            Updating = true;
            foreach (SampleDataSeries s in chart.ViewXY.SampleDataSeries)
            {
                if (s.LineStyle.Color == Transparent)
                    continue;

                bool found = false;
                string value = "";
                string name = "";
                name = s.Title.Text;
                LineSeriesValueSolveResult res = s.SolveYValueAtXValue(x);
                if (res.SolveStatus == LineSeriesSolveStatus.Success)
                {
                    found = true;
                    value = s.SamplesDouble[res.NearestDataPointIndex].ToString("0.0000");
                }

                SeriesEventMarker m = s.Tag as SeriesEventMarker;
                if (m != null)
                {
                    if (found)
                    {
                        m.Label.Text = name + " " + value;
                    }
                    else
                    {
                        m.Label.Text = name + " - - -";
                    }
                }
            }

            Updating = false;
        }

        /// <summary>
        /// Appends a segment with the given height and returns its index, which is always the last
        /// position in the list.
        /// </summary>
        private int CreateSegment(double height)
        {
            chart.ViewXY.AxisLayout.Segments.Add(new CreateSegment(chart.ViewXY.AxisLayout, height)
            {
                Height = height
            });

            return chart.ViewXY.AxisLayout.Segments.Count - 1;
        }

        /// <summary>
        /// The index is checked against the Y-axis count but used on both YAxes and Segments,
        /// relying on axes being added in segment order. Hiding an already hidden segment does
        /// nothing. Example: with three visible axes, hiding one leaves the gap at 30; hiding a
        /// second leaves one visible and sets the gap to 0.
        /// </summary>
        protected void HideSegment(int index)
        {
            if (index < 0 || index > chart.ViewXY.YAxes.Count - 1)
            {
                return;
            };

            if (chart.ViewXY.YAxes[index].Visible)
            {
                CreateSegment segment = chart.ViewXY.AxisLayout.Segments[index] as CreateSegment;
                chart.ViewXY.YAxes[index].Visible = false;
                segment.ShowSegment = false;

                int visibleAxes = chart.ViewXY.YAxes.Count(x => x.Visible);
                if (visibleAxes <= 1)
                {
                    chart.ViewXY.AxisLayout.SegmentsGap = 0;
                }
            }
        }

        /// <summary>
        /// Mirror of HideSegment. The gap goes back to 30 only once more than one axis is visible.
        /// </summary>
        protected void ShowSegment(int index)
        {
            if (index < 0 || index > chart.ViewXY.YAxes.Count - 1)
            {
                return;
            };

            if (!chart.ViewXY.YAxes[index].Visible)
            {
                CreateSegment segment = chart.ViewXY.AxisLayout.Segments[index] as CreateSegment;
                chart.ViewXY.YAxes[index].Visible = true;
                segment.ShowSegment = true;

                int visibleAxes = chart.ViewXY.YAxes.Count(x => x.Visible);
                if (visibleAxes > 1)
                {
                    chart.ViewXY.AxisLayout.SegmentsGap = 30;
                }
            }
        }

        /// <summary>
        /// Axes are appended in segment order, which the shared-index lookups in HideSegment,
        /// ShowSegment and UpdateSplitterPositions depend on.
        /// </summary>
        protected void CreateGenericYAxes()
        {
            positionAxis = CreateYAxis(positionSegmentIndex);
            positionAxis.Title.Text = "Position";
            positionAxis.ZoomingEnabled = true;

            speedAxis = CreateYAxis(speedSegmentIndex);
            speedAxis.Title.Text = "Speed";

            torqueAxis = CreateYAxis(torqueSegmentIndex);
            torqueAxis.Title.Text = "Torque";
        }

        /// <summary>
        /// Appends the new axis to YAxes, so its index is the current axis count, and places it in
        /// the given segment with zooming and user interaction enabled.
        /// </summary>
        private AxisY CreateYAxis(int segmentIndex)
        {

            AxisY ayLeftTop = new AxisY(chart.ViewXY);
            ayLeftTop.SegmentIndex = segmentIndex;
            ayLeftTop.AllowUserInteraction = true;
            ayLeftTop.ZoomingEnabled = true;
            chart.ViewXY.YAxes.Add(ayLeftTop);

            return ayLeftTop;
        }

        /// <summary>
        /// Creates a series on the first X axis and the given Y axis, holding doubles timestamped
        /// from 0, and registers it with the view. LimitYToStackSegment keeps its drawing inside
        /// the Y axis's segment.
        /// </summary>
        protected SampleDataSeries CreateSampleDataSeries(AxisY y, Color c)
        {
            SampleDataSeries series = new SampleDataSeries(chart.ViewXY, chart.ViewXY.XAxes[0], y);
            series.AllowUserInteraction = false;
            series.LineStyle.Color = c;
            series.LineStyle.Width = 2;
            series.LineStyle.AntiAliasing = LineAntialias.Normal;

            //Not using chart title points everywhere for axis and segment titles.
            series.Title.Visible = false;
            series.Title.Color = c;
            series.Title.HorizontalAlign = AlignmentHorizontal.Center;
            series.Title.VerticalAlign = AlignmentVertical.Center;
            series.Title.AllowUserInteraction = false;
            series.PointsVisible = false;
            series.Visible = true;

            series.LimitYToStackSegment = true;

            series.SampleFormat = SampleFormat.FastDouble;
            series.FirstSampleTimeStamp = 0;

            //Scroll mode
            series.ScrollModePointsKeepLevel = 20;
            series.ScrollingStabilizing = true;

            chart.ViewXY.SampleDataSeries.Add(series);

            return series;
        }

        /// <summary>
        /// Removes the series if present and disposes it either way.
        /// </summary>
        protected void RemoveSampleDataSeries(SampleDataSeries s)
        {
            int idx = chart.ViewXY.SampleDataSeries.IndexOf(s);
            if (idx != -1) { chart.ViewXY.SampleDataSeries.RemoveAt(idx); }
            s.Dispose();
        }

        /// <summary>
        /// Only widens the axis range, never narrows it, adding a margin of 10 % of each extreme's
        /// magnitude. Example: samples from 50 to 200 give at least 45 to 220, and a minimum of -50
        /// gives -55. It needs at least one sample for Min and Max.
        /// </summary>
        public void FitSeries(SampleDataSeries s, AxisY y)
        {
            if (y == null || s == null)
            {
                return;
            }
            Updating = true;
            //Min
            double min = s.SamplesDouble.Min();
            min = min - Math.Abs(min * 0.1);
            if (min < y.Minimum)
            {
                y.Minimum = min;
            }
            //Max
            double max = s.SamplesDouble.Max();
            max = max + Math.Abs(max * 0.1);
            if (max > y.Maximum)
            {
                y.Maximum = max;
            }

            Updating = false;
        }

        /// <summary>
        /// Like FitSeries, but for a single value, and it also only widens. Example: value 120 with
        /// maximum 100 sets the maximum to 132. A value of 0 adds no margin.
        /// </summary>
        public void FitValue(double value, AxisY y)
        {
            if (y == null)
            {
                return;
            }
            Updating = true;

            //Min
            if (value < y.Minimum)
            {
                y.Minimum = value - Math.Abs(value * 0.1);
            }

            //Max
            if (value > y.Maximum)
            {
                y.Maximum = value + Math.Abs(value * 0.1);
            }

            Updating = false;
        }

        private void Chart_ChartMessage(ChartMessageInfo info)
        {
            Log.Warn(string.Format("{0} [{1}] ({2})", info.Description, info.Details, info.Source.GetType()));
        }
        #region IDisposable Members
        /// <summary>
        /// Implements IDisposable.Dispose by calling Dispose(true)
        /// and suppressing finalization
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Releases the chart, its axes, segments and chart manager
        /// </summary>
        /// <param name="disposing">Indicates whether this is being called 
        /// by a call to Dispose (true) or an internal .Net 
        /// garbage collection call (false).
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // Runs only on an explicit Dispose. Axes and segments are disposed before their lists
            // are cleared, and the manager is detached before it is disposed. Nulling chart makes
            // a second call a no-op and makes View return null.
            if (disposing && chart != null)
            {
                //Dispose all axes and segments
                foreach (AxisY a in chart.ViewXY.YAxes) { a.Dispose(); }
                chart.ViewXY.YAxes.Clear();
                foreach (YAxisSegment t in chart.ViewXY.AxisLayout.Segments) { t.Dispose(); }
                chart.ViewXY.AxisLayout.Segments.Clear();
                chart.ChartManager = null;
                cm.Dispose();
                cm = null;
                chart = null;
            }
        }
        #endregion
    }
}
