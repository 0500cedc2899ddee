using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.SeriesXY;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace InteractiveExamples
{
    public partial class ExampleTrillionDigital : Window, IDisposable
    {
        #region Fields
        /// <summary> 
        /// the chart
        /// </summary>
        private ElvaRo.WPF.Charting.LightningChart _chart;

        /// <summary> 
        /// time measure
        /// </summary>
        private Stopwatch _stopWatch;

        /// <summary> 
        /// iteration number of render
        /// </summary>
        private int _iRound = 0;

        /// <summary> 
        /// series count
        /// </summary>
        private int _seriesCount;

        /// <summary> 
        /// number of plots per render
        /// </summary>
        private int _appendCountPerRound;

        /// <summary> 
        /// x-axis or in this example time axis length
        /// </summary>
        private double _xLen;

        /// <summary> 
        /// counting frames rendered for FPS (Frames Per Second) chart information
        /// </summary>
        private int _framesRenderedCount = 0;

        /// <summary> 
        /// the time span between two plot points - unit: us
        /// </summary>
        private const double XInterval = 1;

        /// <summary> 
        /// the offset of random value compared to y-axis start
        /// </summary>
        private const double YMin = 0;

        /// <summary> 
        /// the amplitude of random value
        /// </summary>
        private const double YMax = 10;

        /// <summary> 
        /// prerender for rounds
        /// </summary>
        private const int PreGenerateDataForRoundCount = 200;

        /// <summary> 
        /// pregenerated y-axis data for performacy improvement, precalculate the y-values, so that the random generation is not occupying cpu resource
        /// </summary>
        private uint[][] _data;

        /// <summary>
        /// The data points that have been appended
        /// </summary>
        private long _pointsAppended;

        /// <summary>
        /// Thickness of plot line
        /// </summary>
        private const float LineWidth = 1f;

        /// <summary>
        /// random generator for input data
        /// </summary>
        private Random rdm = new Random();
        #endregion

        #region Constructor
        /// <summary>
        /// Constructs the instance
        /// </summary>
        public ExampleTrillionDigital()
        {
            InitializeComponent();
            _stopWatch = new Stopwatch();
            CreateChart();
        }
        #endregion

        #region IDisposable members
        /// <summary>
        /// Disposal
        /// </summary>
        public void Dispose()
        {
            // The stopwatch stops and the handler detaches before the chart is disposed, so no
            // later frame touches a disposed chart.
            Stop();
            CompositionTarget.Rendering -= CompositionTarget_Rendering;
            if (_chart != null) 
            {
                _chart.Dispose();
                _chart = null;
            }
        }
        #endregion

        #region Methods
        private void UpdateTotalDataPoints(object? sender, EventArgs e)
        {
            if (_chart == null) { return; }
            TotalDataPoints.Content = (_pointsAppended * _seriesCount).ToString("N0");
        }

        /// <summary>
        /// creates the chart and renders it to view
        /// </summary>
        private void CreateChart()
        {

            _chart = new ElvaRo.WPF.Charting.LightningChart();

            // Batching the setup into one update avoids redrawing after each property change.
            _chart.BeginUpdate();

            //set chart data
            _chart.ChartName = "1 Trillion Points";
            
            //anti-aliasing
            _chart.ChartRenderOptions.DeviceType = ElvaRo.WPF.Charting.RendererDeviceType.AutoPreferD11;
            _chart.ChartRenderOptions.LineAAType2D = ElvaRo.WPF.Charting.LineAntiAliasingType.QLAA;

            _chart.Title.Font.Size = 25;
            _chart.Title.Text = "Digital Line Series 1 TRILLION (and more) data points showcase";
            _chart.Title.Align = ElvaRo.WPF.Charting.ChartTitleAlignment.TopCenter;

            //create xy viewport
            ElvaRo.WPF.Charting.Views.ViewXY.ViewXY view = _chart.ViewXY;

            //set x axis settings
            view.XAxes[0].ScrollMode = ElvaRo.WPF.Charting.XAxisScrollMode.Sweeping;
            view.XAxes[0].SweepingGap = 0;
            view.XAxes[0].ValueType = ElvaRo.WPF.Charting.AxisValueType.Number;
            view.XAxes[0].AutoFormatLabels = false;
            view.XAxes[0].LabelsNumberFormat = "N0";
            view.XAxes[0].Title.Text = "Point number";
            view.XAxes[0].SetRange(0, 100000);
            view.XAxes[0].MajorGrid.Pattern = LinePattern.Solid;
            view.XAxes[0].Units.Text = "Points";

            //set y axis settings
            view.DropOldSeriesData = true;
            view.AxisLayout.YAxesLayout = ElvaRo.WPF.Charting.YAxesLayout.Stacked;
            view.AxisLayout.SegmentsGap = 2;
            view.AxisLayout.YAxisAutoPlacement = ElvaRo.WPF.Charting.YAxisAutoPlacement.LeftThenRight;
            view.AxisLayout.YAxisTitleAutoPlacement = true;
            // Margins are fixed by hand, because automatic adjustment would shift the plot area
            // whenever axes are shown or hidden.
            view.AxisLayout.AutoAdjustMargins = false;
            view.Margins = new Thickness(70, 35, 70, 40);

            //band #1 - used as the rectangle for DigitalLineSeries performance improvement
            ElvaRo.WPF.Charting.SeriesXY.Band band1 = new ElvaRo.WPF.Charting.SeriesXY.Band(view, view.XAxes[0], view.YAxes[0]);
            band1.BorderWidth = 0;
            band1.Fill.Color = Color.FromArgb(255, 0, 0, 0);
            band1.Fill.GradientColor = Color.FromArgb(0, 0, 0, 0);
            band1.Fill.GradientFill = ElvaRo.WPF.Charting.GradientFill.Linear;
            band1.Fill.GradientDirection = 0;
            band1.Binding = ElvaRo.WPF.Charting.AxisBinding.XAxis;
            band1.AllowUserInteraction = false;
            view.Bands.Add(band1);

            //band #2 - used as the rectangle for DigitalLineSeries performance improvement
            ElvaRo.WPF.Charting.SeriesXY.Band band2 = new ElvaRo.WPF.Charting.SeriesXY.Band(view, view.XAxes[0], view.YAxes[0]);
            band2.BorderWidth = 0;
            band2.Fill.Color = Color.FromArgb(0, 0, 0, 0);
            band2.Fill.GradientColor = Color.FromArgb(150, 255, 255, 255);
            band2.Fill.GradientFill = ElvaRo.WPF.Charting.GradientFill.Linear;
            band2.Fill.GradientDirection = 0;
            band2.Binding = ElvaRo.WPF.Charting.AxisBinding.XAxis;
            band2.AllowUserInteraction = false;
            view.Bands.Add(band2);

            view.LegendBoxes[0].Visible = false;

            _chart.EndUpdate();

            //Add chart to host
            gridMain.Children.Add(_chart);
            Grid.SetRow(_chart, 0);
            Grid.SetColumn(_chart, 1);

            Start();
        }

        /// <summary>
        /// handles button 'Start/Stop' click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonStartStop_Click(object sender, RoutedEventArgs e)
        {
            Start();
        }

        /// <summary>
        /// reset chart
        /// </summary>
        public void Start()
        {
            _iRound = 0;
            _pointsAppended = 0;
            _framesRenderedCount = 0;

            //Stop stopwatch used for FPS measurement
            _stopWatch.Stop();

            // Removing the handler before adding it keeps exactly one subscription, no matter how
            // often Restart is pressed.
            CompositionTarget.Rendering -= CompositionTarget_Rendering;
            CompositionTarget.Rendering += CompositionTarget_Rendering;

            //rename button text to Restart
            buttonStartStop.Content = "Restart";

            //get view reference
            ElvaRo.WPF.Charting.Views.ViewXY.ViewXY view = _chart.ViewXY;

            //get user input
            int seriesCount;
            int appendCountPerRound;
            double xLen;
            try
            {
                seriesCount = int.Parse(textBoxSeriesCount.Text);
            }
            catch
            {
                MessageBox.Show("Invalid series count text input");
                return;
            }

            try
            {
                appendCountPerRound = int.Parse(textBoxAppendCountPerRound.Text);
            }
            catch
            {
                MessageBox.Show("Invalid append count");
                return;
            }

            try
            {
                xLen = double.Parse(textBoxXLen.Text);
            }
            catch
            {
                MessageBox.Show("Invalid X-Axis length text input");
                return;
            }

            _seriesCount = seriesCount;
            _appendCountPerRound = appendCountPerRound;
            _xLen = xLen;

            //Prepare input data - allocate memory for the buffer
            _data = CreateInputData(_seriesCount, _appendCountPerRound);

            // The update batch opens only after all three inputs have parsed. An early return on
            // bad input therefore never leaves BeginUpdate without its EndUpdate.
            _chart.BeginUpdate();

            //remove all old series and series if exist
            DisposeAllAndClear(view.DigitalLineSeries);
            DisposeAllAndClear(view.YAxes);

            Color seriesColor = new Color();

            //create new series and y axes
            for (int i = 0; i < _seriesCount; i++)
            {
                // The colors cycle through the palette by index, so any series count can be
                // handled.
                seriesColor = ElvaRo.WPF.Charting.DefaultColors.SeriesForBlackBackgroundWpf[i % (ElvaRo.WPF.Charting.DefaultColors.SeriesForBlackBackgroundWpf.Length)];
                //new axis
                ElvaRo.WPF.Charting.Axes.AxisY axisY = new ElvaRo.WPF.Charting.Axes.AxisY(view);
                axisY.SetRange(YMin, YMax);
                axisY.Title.Text = String.Format("Ch {0}", i + 1);
                axisY.Title.Angle = 0;
                axisY.Title.Color = ChartTools.CalcGradient(seriesColor, Colors.White, 50);
                axisY.Units.Visible= false;
                axisY.AllowScaling = false;
                axisY.MajorGrid.Visible = false;
                axisY.MinorGrid.Visible = false;
                axisY.MajorGrid.Pattern = LinePattern.Solid;
                axisY.AutoDivSeparationPercent = 0;
                axisY.Units.Text = "mV";
                axisY.Visible = true;
                // Apply layout for the Y axes
                axisY.MajorDivTickStyle.Alignment =
                    (i % 2 == 0) ? ElvaRo.WPF.Charting.Alignment.Near : ElvaRo.WPF.Charting.Alignment.Far;
                axisY.Title.HorizontalAlign =
                    (i % 2 == 0) ? ElvaRo.WPF.Charting.YAxisTitleAlignmentHorizontal.Left : ElvaRo.WPF.Charting.YAxisTitleAlignmentHorizontal.Right;

                // Last Y axis has MiniScale
                if (i == _seriesCount - 1)
                {
                    axisY.MiniScale.ShowX = true;
                    axisY.MiniScale.ShowY = true;
                    axisY.MiniScale.Color = Color.FromArgb(255, 255, 204, 0);
                    axisY.MiniScale.HorizontalAlign = ElvaRo.WPF.Charting.AlignmentHorizontal.Right;
                    axisY.MiniScale.VerticalAlign = ElvaRo.WPF.Charting.AlignmentVertical.Center;
                    axisY.MiniScale.Offset = new ElvaRo.WPF.Charting.PointIntXY(-30, -30);
                    axisY.MiniScale.LabelX.Color = Colors.White;
                    axisY.MiniScale.LabelY.Color = Colors.White;
                    axisY.MiniScale.PreferredSize=new ElvaRo.WPF.Charting.SizeDoubleXY(50,50);
                }

                view.YAxes.Add(axisY);

                ElvaRo.WPF.Charting.SeriesXY.DigitalLineSeries series = new ElvaRo.WPF.Charting.SeriesXY.DigitalLineSeries(view, view.XAxes[0], axisY);
                view.DigitalLineSeries.Add(series);
                series.Color = ChartTools.CalcGradient(seriesColor, Colors.White, 50);
                series.DigitalLow = 0;
                series.DigitalHigh = YMax;
                series.SamplingFrequency = XInterval;
                // With a frequency of 1, the first sample sits at X = 1.
                series.FirstSampleTimeStamp = 1 / series.SamplingFrequency;
                series.ScrollModePointsKeepLevel = 1;
                series.AllowUserInteraction = false;
            }

            //set initial XAxis range (optional)
            view.XAxes[0].SetRange(0, _xLen);

            //prefill if check box is checked
            if (checkBoxPrefill.IsChecked == true) 
            {
                PrefillChartWithData();
            }


            _chart.EndUpdate();
        }

        /// <summary>
        /// cleaning chart resources
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        public static void DisposeAllAndClear<T>(List<T> list) where T : IDisposable
        {
            // A null list is ignored. Null items are skipped by the null-conditional Dispose.
            if (list == null) return;

            // Dispose and clear all items in list, from last to first
            while (list.Count > 0)
            {
                // Items are taken from the end so RemoveAt never shifts the remaining elements.
                // Each item is removed from the list before it is disposed.
                int index = list.Count - 1;
                T item = list[index];
                list.RemoveAt(index);
                item?.Dispose();
            }
        }

        /// <summary>
        /// render component
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CompositionTarget_Rendering(object? sender, EventArgs e)
        {
            // This will get called on every rendering cycle.
            // This could be used to continously plot data for example
            _framesRenderedCount++;
            // The total counter turns red once it passes 1e12 points. The product is long, so it
            // does not overflow at that size.
            if (_pointsAppended * _seriesCount > 1E+12) TotalDataPoints.Foreground = new SolidColorBrush(Colors.Red);
            TotalDataPoints.Content = (_pointsAppended * _seriesCount).ToString("N0");
            RenderNextFrame();
        }

        /// <summary>
        /// Render performance optimization
        /// </summary>
        private void RenderNextFrame()
        {
            // Guards against frames that arrive after the chart has been disposed and set to null.
            if (_chart == null) { return; }

            // Start stops the stopwatch, so the first frame after a restart begins timing again.
            // FPS is frames divided by elapsed milliseconds, times 1000.
            if (_stopWatch.IsRunning == false)
            {
                _stopWatch.Restart();
            }

            Dispatcher.Invoke(() =>
            {
                //update chart information
                FpsCounter.Content = ((double)_framesRenderedCount / _stopWatch.ElapsedMilliseconds * 1000.0d).ToString("0.0");
                // On-screen points are the visible X span capped by the points appended so far,
                // times the series count. Before the view fills up, the appended count is the
                // smaller value.
                DataPointsInVisibleArea.Content = ((Math.Min(_chart.ViewXY.XAxes[0].Maximum - _chart.ViewXY.XAxes[0].Minimum, _pointsAppended))  * _seriesCount).ToString("N0");

                //generate new data
                FeedData();
            });
        }

        /// <summary>
        /// pregenerating points
        /// </summary>
        /// <param name="seriesCount"></param>
        /// <param name="appendCountPerRound"></param>
        /// <returns></returns>
        private uint[][] CreateInputData(int seriesCount, int appendCountPerRound)
        {
            uint[][] arrays = new uint[seriesCount][];
            for (int iSeries = 0; iSeries < seriesCount; iSeries++)
            {
                // Each series holds 200 rounds of words. For example, 200 * 1000 = 200,000 uints,
                // which is 6.4 million samples per series.
                int totalCount = PreGenerateDataForRoundCount * appendCountPerRound;
                uint[] values = new uint[totalCount];
                for (int iPoint = 0; iPoint < totalCount; iPoint++)
                {
                    uint value = 0;
                    // NextDouble is in [0, 1), so the index is 0 to 4, and each of those five bit
                    // patterns is equally likely.
                    switch ((int)(rdm.NextDouble() * 5))
                    {
                        case 0:
                            value = 0;
                            break;
                        case 1:
                            value = 0xFF000000;
                            break;
                        case 2:
                            value = 0x000000FF;
                            break;
                        case 3:
                            value = 0x0000FF00;
                            break;
                        case 4:
                            value = 0x000FF000;
                            break;
                        case 5:
                            value = 0xFFFFFFFF;
                            break;
                    }
                    values[iPoint] = value;
                }
                arrays[iSeries] = values;
            }
            return arrays;
        }

        /// <summary>
        /// prefill buffer with stock data
        /// </summary>
        private void PrefillChartWithData()
        {
            // Prefill covers about 90% of the X length, and the division by 32 turns points into
            // uint words. The quotient is cut to whole rounds, so a short length gives zero
            // rounds: 9000 / 1000 / 32 = 0.28 gives 0 for the default 10000 length and 1000 words.
            int roundsToPrefill = (int)(0.9 * _xLen / _appendCountPerRound / 32);
            int framesWithData = roundsToPrefill * _appendCountPerRound / 32;

            // Each iteration writes only to its own series index, so the series are filled in
            // parallel without sharing a target.
            Parallel.For(0, _seriesCount, (int seriesIndex) =>
            {
                uint[] data = _data[seriesIndex];
                for (int i = 0; i < roundsToPrefill; i++)
                {
                    uint[] points = new uint[_appendCountPerRound];
                    // The offset wraps every PreGenerateDataForRoundCount rounds, so prefill
                    // reuses the same pregenerated pattern instead of reading past the buffer.
                    Array.Copy(data, i % PreGenerateDataForRoundCount * _appendCountPerRound, points, 0, _appendCountPerRound);
                    _chart.ViewXY.DigitalLineSeries[seriesIndex].AddBits(points, false);
                }
            });

            _pointsAppended += (long)framesWithData * 32 * 32;
            _iRound = _iRound + roundsToPrefill;
            double newScrollPosition = _pointsAppended * XInterval;
            _chart.ViewXY.XAxes[0].ScrollPosition = newScrollPosition;
        }

        /// <summary>
        /// Similar logic to PrefillChartWithData but with multitreading support
        /// </summary>
        private void FeedData()
        {
            if (_chart == null) { return; }
            //chart update
            _chart.BeginUpdate();
            
            //prerendering for performance
            Parallel.For(0, _seriesCount, (int seriesIndex) =>
            {
                uint[] data = _data[seriesIndex];
                uint[] points = new uint[_appendCountPerRound];
                // Round 203 reads slice 3 (203 % 200) at offset 3 * _appendCountPerRound. This
                // keeps every read inside the 200-round buffer, however long the run.
                Array.Copy(data, (_iRound % PreGenerateDataForRoundCount) * _appendCountPerRound, points, 0, _appendCountPerRound);

                //set buffered points to series
                _chart.ViewXY.DigitalLineSeries[seriesIndex].AddBits(points, false);
            });

            // Each uint passed to AddBits carries 32 one-bit samples, so a round adds
            // _appendCountPerRound * 32 points per series. For example, 1000 words make 32,000
            // points.
            _pointsAppended += _appendCountPerRound * 32;
            // See where new data could be fitted in the XAxis range.
            double newScrollPosition = _pointsAppended * XInterval;
            _chart.ViewXY.XAxes[0].ScrollPosition = newScrollPosition;

            // Show data holders when XAxis is at the right mode of operation
            
            if (_chart.ViewXY.XAxes[0].ScrollMode == ElvaRo.WPF.Charting.XAxisScrollMode.Scrolling)
            {
                // Resize data holders for amount of data that is visible
                double XAxisWidth = _chart.ViewXY.XAxes[0].Maximum - _chart.ViewXY.XAxes[0].Minimum;
                // The left band covers the leftmost twentieth of the visible span. For a span of
                // 100,000 it is 5000 wide, from (scroll - 100,000) to (scroll - 95,000).
                double dataHolderWidth = XAxisWidth / 20;
                _chart.ViewXY.Bands[0].SetValues(newScrollPosition - XAxisWidth, newScrollPosition - XAxisWidth + dataHolderWidth);
                // Visible is written only when it changes, which avoids setting the property on
                // every frame.
                if (_chart.ViewXY.Bands[0].Visible == false)
                {
                    _chart.ViewXY.Bands[0].Visible = true;
                }
                // The right band is a sixth of the left band's width and ends at the newest point.
                // For a span of 100,000 it is about 833 wide.
                _chart.ViewXY.Bands[1].SetValues(newScrollPosition - dataHolderWidth / 6, newScrollPosition);
                if (_chart.ViewXY.Bands[1].Visible == false)
                {
                    _chart.ViewXY.Bands[1].Visible = true;
                }
            }
            else
            {
                // Hide data holders
                if (_chart.ViewXY.Bands[0].Visible == true)
                {
                    _chart.ViewXY.Bands[0].Visible = false;
                }
                if (_chart.ViewXY.Bands[1].Visible == true)
                {
                    _chart.ViewXY.Bands[1].Visible = false;
                }
            }

            _chart.EndUpdate();

            // The round advances only after the slice has been appended, so the next frame takes
            // the next pregenerated slice.
            _iRound++;
        }

        /// <summary>
        /// set axises visible or not
        /// </summary>
        /// <param name="yAxis"></param>
        /// <param name="visible"></param>
        private void SetYAxisVisible(ElvaRo.WPF.Charting.Axes.AxisY yAxis, bool visible)
        {
            yAxis.LabelsVisible = visible;
            yAxis.MajorDivTickStyle.Visible = visible;
            yAxis.MinorDivTickStyle.Visible = visible;
            yAxis.Title.Visible = visible;
            if (visible)
            {
                // A thickness of 0 hides the axis line while leaving the axis itself visible.
                yAxis.AxisThickness = 3;
            }
            else
            {
                yAxis.AxisThickness = 0;
            }
        }

        /// <summary>
        /// handle comboBoxScrollmode selected index changed event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBoxScrollMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_chart != null)
            {
                if (comboBoxScrollMode.SelectedIndex == 0)
                {
                    _chart.ViewXY.XAxes[0].ScrollMode = ElvaRo.WPF.Charting.XAxisScrollMode.Sweeping;
                }
                else if (comboBoxScrollMode.SelectedIndex == 1)
                {
                    _chart.ViewXY.XAxes[0].ScrollMode = ElvaRo.WPF.Charting.XAxisScrollMode.Scrolling;
                }
            }
        }

        /// <summary>
        /// handle buttonZoomX+ clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonZoomXPlus_Click(object sender, RoutedEventArgs e)
        {
            ZoomX(0.5);
        }

        /// <summary>
        /// handle buttonZoomX- clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonZoomXMinus_Click(object sender, RoutedEventArgs e)
        {
            ZoomX(2);
        }

        /// <summary>
        /// zoom X axis with zooming factor
        /// </summary>
        /// <param name="factor"></param>
        private void ZoomX(double factor)
        {
            _chart.BeginUpdate();

            //factor is right side data ratio. 0.5 = 50%, 2 = 200%
            ElvaRo.WPF.Charting.Axes.AxisX xAxis = _chart.ViewXY.XAxes[0];
            double xValueLen = xAxis.Maximum - xAxis.Minimum;
            // The right edge stays at the scroll position. A factor of 0.5 halves the span and 2
            // doubles it; for example, a 10,000 span ending at 50,000 becomes 45,000 to 50,000.
            xAxis.SetRange(xAxis.ScrollPosition - xValueLen * factor, xAxis.ScrollPosition);

            _chart.EndUpdate();
        }

        /// <summary>
        /// handle buttonZoomY+ clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonZoomYPlus_Click(object sender, RoutedEventArgs e)
        {
            ZoomY(0.5);
        }

        /// <summary>
        /// handle buttonZoomY- clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonZoomYMinus_Click(object sender, RoutedEventArgs e)
        {
            ZoomY(2);
        }

        /// <summary>
        /// zoom Y axis with zoom factor
        /// </summary>
        /// <param name="factor"></param>
        private void ZoomY(double factor)
        {
            _chart.BeginUpdate();
            foreach (ElvaRo.WPF.Charting.Axes.AxisY yAxis in _chart.ViewXY.YAxes)
            {
                double yValueLen = yAxis.Maximum - yAxis.Minimum;
                double newyValueLen = factor * yValueLen;
                double centerPosition = (yAxis.Minimum + yAxis.Maximum) / 2;
                // Y zoom keeps each axis centered. For example, 0 to 10 at factor 0.5 becomes 2.5
                // to 7.5.
                yAxis.SetRange(centerPosition - newyValueLen / 2, centerPosition + newyValueLen / 2);
            }
            _chart.EndUpdate();
        }

        /// <summary>
        /// handle data point number options button clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonPointCount_Checked(object sender, RoutedEventArgs e)
        {
            ulong totalPointCount = 1000000;
            ulong seriesCount = 1;
            ulong appendCountPerIteration = 1000;
            ulong xLen = 1000;
            ulong iterationKilo = 1;

            if (sender == button10M)
            {
                totalPointCount = 10000 * 1000;
                seriesCount = 8;
            }
            else if (sender == button100M)
            {
                totalPointCount = 100000 * 1000;
                seriesCount = 8;
            }
            else if (sender == button1000M)
            {
                totalPointCount = 1000000 * 1000;
                seriesCount = 8;
            }
            else if (sender == button5000M)
            {
                totalPointCount = 5000000UL * 1000;
                seriesCount = 16;
            }
            else if (sender == button10000M)
            {
                totalPointCount = 10000000UL * 1000;
                seriesCount = 10;
            }
            else if (sender == button20000M)
            {
                totalPointCount = 20000000UL * 1000;
                seriesCount = 20;
            }
            else if (sender == button30000M)
            {
                totalPointCount = 30000000UL * 1000;
                seriesCount = 30;
            }
            else if (sender == button40000M)
            {
                totalPointCount = 40000000UL * 1000;
                seriesCount = 40;
            }
            else if (sender == button50000M)
            {
                totalPointCount = 50000000UL * 1000;
                seriesCount = 50;
            }
            else if (sender == button80000M)
            {
                totalPointCount = 80000000UL * 1000;
                seriesCount = 80;
            }
            else if (sender == button500000M)
            {
                totalPointCount = 500000000UL * 1000;
                seriesCount = 100;
                iterationKilo = 5;
            }
            else if (sender == button1000000M)
            {
                totalPointCount = 1000000000UL * 1000;
                seriesCount = 100;
                iterationKilo = 10;
            }

            // The X length is the number of points per series, so the preset total is spread
            // evenly over the channels.
            xLen = totalPointCount / seriesCount;
            // The per-round word count is derived from the chosen size. For 1 trillion: xLen =
            // 1e12 / 100 = 1e10, then 1e10 / 5000 / 32 / 10 = 6250 words per round. All values are
            // ulong, so each division truncates.
            appendCountPerIteration = xLen / 5000 / 32 / iterationKilo; // Note: iterationKilo is here for 32*1024

            if (textBoxSeriesCount != null) textBoxSeriesCount.Text = seriesCount.ToString();
            if (textBoxAppendCountPerRound != null) textBoxAppendCountPerRound.Text = appendCountPerIteration.ToString();
            if (textBoxXLen != null) textBoxXLen.Text = xLen.ToString();

        }

        /// <summary>
        /// handle cehckBox status changed - axis visibility
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBoxAxesVisible_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (_chart != null)
            {
                bool visible = checkBoxAxesVisible.IsChecked == true;

                _chart.BeginUpdate();

                // Last() throws on an empty collection, so at least one Y axis must exist when
                // this runs.
                ElvaRo.WPF.Charting.Axes.AxisY lastYAxis = _chart.ViewXY.YAxes.Last();
                _chart.ViewXY.AxisLayout.AutoAdjustMargins = false;
                foreach (ElvaRo.WPF.Charting.Axes.AxisY yAxis in _chart.ViewXY.YAxes)
                {
                    // Except the last Y axis (which always needs to stay visible), hide all except the title
                    if (yAxis != lastYAxis)
                    {
                        yAxis.Visible = visible;
                    }
                    // The last Y axis is always visible
                    else
                    {
                        yAxis.Visible = true;
                        SetYAxisVisible(yAxis, visible);
                        // The MiniScale is shown only while the axes are hidden, so the view still
                        // has a scale reference.
                        lastYAxis.MiniScale.Visible = !visible;
                    }
                }
                _chart.EndUpdate();
            }
        }

        #endregion

        #region Public interface
        /// <summary>
        /// Stops the FPS measurement
        /// </summary>
        public void Stop()
        {
            if (IsRunning)
            {
                _stopWatch.Stop();
            }
        }

        /// <summary>
        /// Returns true if example is in running state
        /// </summary>
        internal bool IsRunning => _stopWatch.IsRunning;
        #endregion
    }
}
