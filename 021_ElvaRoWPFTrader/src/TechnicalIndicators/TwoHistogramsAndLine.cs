/*
 * Shows an indicator made of one point line and two vertical-bar histograms in a chart's stacked Y
 * segment, with a value label for each of the three. CompleteWithChart must run before any data
 * call, because only it builds the series and labels. AddLine and AddHistogram sort the caller's
 * dates, map them to chart X values and refill a series. ProcessHistograms then stacks or unstacks
 * the first histogram on the second. The dependency property callbacks push style changes into
 * series that already exist, and tooltips map a point index back to its date through the stored
 * date arrays.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;
namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
  public class TwoHistogramsAndLine : SegmentIndicator
  {
    #region DependencyProperties
    /// <summary>
    /// Default width 2.0. Like every property here, a value set before the series exist is only
    /// stored, and CreateSeries reads it later.
    /// </summary>
    public static readonly DependencyProperty LineWidthProperty =
      DependencyProperty.Register(Strings.LineWidth, typeof(double), typeof(TwoHistogramsAndLine), new PropertyMetadata(2.0, LineWidthPropertyChanged));
    public static readonly DependencyProperty LineColorProperty =
      DependencyProperty.Register(Strings.LineColor, typeof(Color), typeof(TwoHistogramsAndLine), new PropertyMetadata(Definitions.AppearanceSettings.LineSeriesColor, LineColorPropertyChanged));
    public static readonly DependencyProperty LineSeriesTitleProperty =
      DependencyProperty.Register(Strings.LineSeriesTitle, typeof(string), typeof(TwoHistogramsAndLine), new PropertyMetadata(Strings.LineIndicator, LineSeriesTitlePropertyChanged));
    /// <summary>
    /// Both histogram widths default to 5.0. AddHistogram overwrites the series width with its
    /// barWidth argument without changing this property.
    /// </summary>
    public static readonly DependencyProperty HistogramWidth1Property =
      DependencyProperty.Register(Strings.HistogramWidth1, typeof(double), typeof(TwoHistogramsAndLine), new PropertyMetadata(5.0, HistogramWidth1PropertyChanged));
    public static readonly DependencyProperty HistogramWidth2Property =
      DependencyProperty.Register(Strings.HistogramWidth2, typeof(double), typeof(TwoHistogramsAndLine), new PropertyMetadata(5.0, HistogramWidth2PropertyChanged));
    public static readonly DependencyProperty HistogramColor1Property =
      DependencyProperty.Register(Strings.HistogramColor1, typeof(Color), typeof(TwoHistogramsAndLine), new PropertyMetadata(Definitions.AppearanceSettings.MacdHistogramPositiveStrong, HistogramColor1PropertyChanged));
    public static readonly DependencyProperty HistogramColor2Property =
      DependencyProperty.Register(Strings.HistogramColor2, typeof(Color), typeof(TwoHistogramsAndLine), new PropertyMetadata(Definitions.AppearanceSettings.MacdHistogramNegativeStrong, HistogramColor2PropertyChanged));
    public static readonly DependencyProperty HistogramTitle1Property =
      DependencyProperty.Register(Strings.HistogramTitle1, typeof(string), typeof(TwoHistogramsAndLine), new PropertyMetadata(Strings.Histogram, HistogramTitle1PropertyChanged));
    public static readonly DependencyProperty HistogramTitle2Property =
      DependencyProperty.Register(Strings.HistogramTitle2, typeof(string), typeof(TwoHistogramsAndLine), new PropertyMetadata(Strings.Histogram, HistogramTitle2PropertyChanged));
    /// <summary>
    /// Defaults to true, so the first histogram's bars are lifted onto the second's wherever both
    /// are filled at the same X.
    /// </summary>
    public static readonly DependencyProperty HistogramsStackedProperty =
      DependencyProperty.Register(Strings.HistogramsStacked, typeof(bool), typeof(TwoHistogramsAndLine), new PropertyMetadata(true, HistogramsStackedChanged));
    /// <summary>
    /// Defaults to true. The same flag clips all three series and hides all three value labels.
    /// </summary>
    public static readonly DependencyProperty LimitYToStackSegmentProperty =
      DependencyProperty.Register(Strings.LimitYToStackSegment, typeof(bool), typeof(TwoHistogramsAndLine), new PropertyMetadata(true, LimitYToStackSegmentChanged));
    #endregion
    internal int id;
    const string Custom_Indicator_Group = "Custom Indicator";
    AxisX axisX;
    PointLineSeries lineSeries;
    LineCollection histogramSeries1;
    LineCollection histogramSeries2;
    internal ValueLabelLine lineSeriesLimit;
    internal ValueLabelLine histogramSeries1Limit;
    internal ValueLabelLine histogramSeries2Limit;
    /// <summary>
    /// Sorted date arrays kept in the same order as the points or bars built from them, so a point
    /// index from the chart maps back to a date in GetDateTimeRange.
    /// </summary>
    internal DateTime[] lineXValues;
    internal DateTime[] histogram1XValues;
    internal DateTime[] histogram2XValues;
    /// <summary>
    /// Passes null for both base arguments. It re-applies the default colors from the property
    /// metadata as local values and sets the indicator title.
    /// </summary>
    public TwoHistogramsAndLine()
      : base(null, null)
    {
      Title = Strings.TwoHistogramsAndLineIndicator;
      LineColor = Definitions.AppearanceSettings.LineSeriesColor;
      HistogramColor1 = Definitions.AppearanceSettings.MacdHistogramPositiveStrong;
      HistogramColor2 = Definitions.AppearanceSettings.MacdHistogramNegativeStrong;
    }

    /// <summary>
    /// Builds the line, the two histogram collections and three value labels on the shared axisX
    /// and yAxisSeg. It registers them with the view and chart, then sets IsInitialized. It reads
    /// the current property values, so settings made earlier take effect here.
    /// </summary>
    void CreateSeries()
    {
      lineSeries = new PointLineSeries(OwnerView, axisX, yAxisSeg) { Tag = this };
      lineSeries.Title.Text = LineSeriesTitle;
      lineSeries.Highlight = Highlight.None;
      lineSeries.AllowUserInteraction = true;
      lineSeries.LineStyle.Width = (float)LineWidth;
      lineSeries.LimitYToStackSegment = LimitYToStackSegment;
      // Gives the segment an initial Y range of 0 to 100 and names the axis after the indicator.
      yAxisSeg.SetRange(0, 100);
      yAxisSeg.Title.Text = Title;
      OwnerView.PointLineSeries.Add(lineSeries);
      ChartRoutines.UpdateLineAndPointStyle(lineSeries, LineWidth, LineColor);
      histogramSeries1 = new LineCollection(OwnerView, axisX, yAxisSeg) { Tag = this };
      histogramSeries1.Highlight = Highlight.None;
      histogramSeries1.AllowUserInteraction = false;
      // Both histograms set Behind and disallow user interaction, unlike the line series.
      histogramSeries1.Behind = true;
      histogramSeries1.LimitYToStackSegment = LimitYToStackSegment;
      histogramSeries1.LineStyle.Width = HistogramWidth1;
      histogramSeries1.LineStyle.Color = HistogramColor1;
      histogramSeries1.Title.Text = HistogramTitle1;
      OwnerView.LineCollections.Add(histogramSeries1);
      histogramSeries2 = new LineCollection(OwnerView, axisX, yAxisSeg) { Tag = this };
      histogramSeries2.Highlight = Highlight.None;
      histogramSeries2.AllowUserInteraction = false;
      histogramSeries2.Behind = true;
      histogramSeries2.LimitYToStackSegment = LimitYToStackSegment;
      histogramSeries2.LineStyle.Width = HistogramWidth2;
      histogramSeries2.LineStyle.Color = HistogramColor2;
      histogramSeries2.Title.Text = HistogramTitle2;
      OwnerView.LineCollections.Add(histogramSeries2);
      // Each label starts in the line color and disabled until data arrives. It is hidden while
      // LimitYToStackSegment is true. The histogram colors are applied to their labels only when a
      // histogram is added or its color property changes.
      lineSeriesLimit = new ValueLabelLine(OwnerChart, axisX, yAxisSeg);
      lineSeriesLimit.SetValueLabelStyle(LineColor);
      lineSeriesLimit.SetHidden(LimitYToStackSegment);
      lineSeriesLimit.SetEnabled(false);
      OwnerChart.volumeGridLines.Add(lineSeriesLimit);
      histogramSeries1Limit = new ValueLabelLine(OwnerChart, axisX, yAxisSeg);
      histogramSeries1Limit.SetValueLabelStyle(LineColor);
      histogramSeries1Limit.SetHidden(LimitYToStackSegment);
      histogramSeries1Limit.SetEnabled(false);
      OwnerChart.volumeGridLines.Add(histogramSeries1Limit);
      histogramSeries2Limit = new ValueLabelLine(OwnerChart, axisX, yAxisSeg);
      histogramSeries2Limit.SetValueLabelStyle(LineColor);
      histogramSeries2Limit.SetHidden(LimitYToStackSegment);
      histogramSeries2Limit.SetEnabled(false);
      OwnerChart.volumeGridLines.Add(histogramSeries2Limit);
      IsInitialized = true;
    }
    /// <summary>
    /// Order matters: the base call runs first, then axisX is taken from the chart's main X axis,
    /// because CreateSeries passes axisX to every series and label.
    /// </summary>
    internal override void CompleteWithChart(TradingChart chart)
    {
      base.CompleteWithChart(chart);
      axisX = OwnerChart.xAxisMain;
      CreateSeries();
    }
    /// <summary>
    /// Undoes CreateSeries: each series is removed from the view before being disposed, and the
    /// three labels are closed. The base cleanup runs last.
    /// </summary>
    internal override void OnRemove()
    {
      OwnerView.PointLineSeries.Remove(lineSeries);
      lineSeries.Dispose();
      OwnerView.LineCollections.Remove(histogramSeries1);
      histogramSeries1.Dispose();
      OwnerView.LineCollections.Remove(histogramSeries2);
      histogramSeries2.Dispose();
      lineSeriesLimit.Close();
      histogramSeries1Limit.Close();
      histogramSeries2Limit.Close();
      base.OnRemove();
    }
    /// <summary>
    /// Compares series by reference and reads the title properties live, so a changed title shows
    /// without touching the series. Any other series gets the indicator Title.
    /// </summary>
    internal override string GetSeriesTitle(ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY series)
    {
      if (series == lineSeries)
        return LineSeriesTitle;
      if (series == histogramSeries1)
        return HistogramTitle1;
      if (series == histogramSeries2)
        return HistogramTitle2;
      return Title;
    }
    /// <summary>
    /// Gets the indicator values.
    /// </summary>
    /// <returns>The data arrays of the parent SeriesXY.</returns>
    public override double[][] GetIndicatorValues()
    {
      double[] histogram1Values = new double[histogramSeries1.Lines.Length];
      for (int i = 0; i < histogramSeries1.Lines.Length; i++)
      {
        histogram1Values[i] = histogramSeries1.Lines[i].BY;
      }
      double[] histogram2Values = new double[histogramSeries2.Lines.Length];
      for (int i = 0; i < histogramSeries2.Lines.Length; i++)
      {
        histogram2Values[i] = histogramSeries2.Lines[i].BY;
      }
      return new double[3][] { lineSeries.GetYValues(), histogram1Values, histogram2Values };
    }
    /// <summary>
    /// Adds histogram data to the (first or second) histogram.
    /// </summary>
    /// <param name="xValues">Data structure holding the X data of the Plot data.</param>
    /// <param name="yValues">Data structure holding the Y data of the Plot data.</param>
    /// <param name="barWidth">Bar width of the histogram.</param>
    /// <param name="color">Color of the histogram bars.</param>
    /// <param name="histogramIndex">Index (1-2) of the histogram.</param>
    public void AddHistogram(DateTime[] xValues, double[] yValues, double barWidth, Color color, int histogramIndex)
    {
      Array.Sort(xValues, yValues);
      OwnerChart.BeginUpdate();
      // The chart's X values and OHLC data decide the X mapping. When either is null, dates are
      // replaced by plain indexes 0..n-1 in the else branch.
      double[] chartXValues = OwnerChart.GetXValues();
      OhlcData[] ohlcData = OwnerChart.GetOhlcData();
      if (chartXValues != null && ohlcData != null)
      {
        DateTime[] chartDateTimes = new DateTime[ohlcData.Length];
        for (int i = 0; i < ohlcData.Length; i++)
        {
          chartDateTimes[i] = ohlcData[i].DateTime;
        }
        int leftInsertedCount = 0, rightInsertedCount = 0;
        var xValuesList = new List<double>();
        // Dates before the first bar get negative X values and dates after the last bar get X
        // values beyond the chart's last X value. For example, three early dates go -1, then
        // -2,-1, then -3,-2,-1. Two late dates after a last chart X of 99 get 100 and 101. Other
        // dates go through DateTimeToXValue. Input is sorted, so list order still matches xValues.
        for (int i = 0; i < xValues.Length; i++)
        {
          if (xValues[i] < chartDateTimes[0])
          {
            // Shifts every earlier left-side value down by one before inserting -1, so the oldest
            // date always ends up furthest left.
            for (int j = 0; j < leftInsertedCount; j++)
              xValuesList[j] -= 1;
            xValuesList.Insert(leftInsertedCount, -1);
            leftInsertedCount++;
          }
          else if (xValues[i] > chartDateTimes[chartDateTimes.Length - 1])
          {
            rightInsertedCount++;
            xValuesList.Add(chartXValues[chartXValues.Length - 1] + rightInsertedCount);
          }
          else
          {
            xValuesList.Add(OwnerChart.DateTimeToXValue(xValues[i]));
          }
        }
        if (histogramIndex == 1)
        {
          histogram1XValues = xValues;
          // The new bars replace the whole first collection. Setting HistogramColor1 fires its
          // callback, which recolors the series and its label; the label value is the last y
          // value.
          histogramSeries1.Lines = ChartRoutines.MakeLineCollectionVerticalBars(0, xValuesList.ToArray(), yValues);
          histogramSeries1.LineStyle.Width = barWidth;
          HistogramColor1 = color;
          histogramSeries1Limit.SetEnabled(true);
          histogramSeries1Limit.SetValue(yValues[yValues.Length - 1]);
          histogramSeries1Limit.SetValueLabelStyle(color);
        }
        else if (histogramIndex == 2)
        {
          // Unstacks the first histogram before the second is replaced (skipAdd selects the
          // unstack branch), because its offsets came from the old second histogram. The
          // ProcessHistograms call after the branches stacks again against the new bars.
          ProcessHistograms(true);
          histogram2XValues = xValues;
          histogramSeries2.Lines = ChartRoutines.MakeLineCollectionVerticalBars(0, xValuesList.ToArray(), yValues);
          histogramSeries2.LineStyle.Width = barWidth;
          HistogramColor2 = color;
          histogramSeries2Limit.SetEnabled(true);
          histogramSeries2Limit.SetValue(yValues[yValues.Length - 1]);
          histogramSeries2Limit.SetValueLabelStyle(color);
        }
      }
      else //No virtual X axis.
      {
        // Without a chart X mapping, each histogram date is placed at its array index.
        double[] calculatedXValues = new double[xValues.Length];
        for (int i = 0; i < calculatedXValues.Length; i++)
        {
          calculatedXValues[i] = i;
        }
        if (histogramIndex == 1)
        {
          histogram1XValues = xValues;
          histogramSeries1.Lines = ChartRoutines.MakeLineCollectionVerticalBars(0, calculatedXValues, yValues);
          histogramSeries1.LineStyle.Width = barWidth;
          HistogramColor1 = color;
          histogramSeries1Limit.SetEnabled(true);
          histogramSeries1Limit.SetValue(yValues[yValues.Length - 1]);
          histogramSeries1Limit.SetValueLabelStyle(color);
        }
        else if (histogramIndex == 2)
        {
          ProcessHistograms(true);
          histogram2XValues = xValues;
          histogramSeries2.Lines = ChartRoutines.MakeLineCollectionVerticalBars(0, calculatedXValues, yValues);
          histogramSeries2.LineStyle.Width = barWidth;
          HistogramColor2 = color;
          histogramSeries2Limit.SetEnabled(true);
          histogramSeries2Limit.SetValue(yValues[yValues.Length - 1]);
          histogramSeries2Limit.SetValueLabelStyle(color);
        }
      }
      // Re-applies stacking (or unstacking) and refreshes both histogram labels after either
      // histogram changes. PerformReset and EndUpdate then close the BeginUpdate batch.
      ProcessHistograms();
      PerformReset();
      OwnerChart.EndUpdate();
    }
    /// <summary>
    /// Adds line data to the line series.
    /// </summary>
    /// <param name="xValues">Array of indicator X-axis values.</param>
    /// <param name="yValues">Array of indicator Y-axis values.</param>
    /// <param name="lineWidth">Width of the line series.</param>
    /// <param name="color">Color of the line series.</param>
    public void AddLine(DateTime[] xValues, double[] yValues, double lineWidth, Color color)
    {
      OwnerChart.BeginUpdate();
      // Clears the old points first, because AddPoints appends to whatever the series holds.
      lineSeries.Points = null;
      Array.Sort(xValues, yValues);
      lineXValues = xValues;
      double[] chartXValues = OwnerChart.GetXValues();
      OhlcData[] ohlcData = OwnerChart.GetOhlcData();
      if (chartXValues != null && ohlcData != null)
      {
        DateTime[] chartDateTimes = new DateTime[ohlcData.Length];
        for (int i = 0; i < ohlcData.Length; i++)
        {
          chartDateTimes[i] = ohlcData[i].DateTime;
        }
        int leftInsertedCount = 0, rightInsertedCount = 0;
        var xValuesList = new List<double>();
        for (int i = 0; i < xValues.Length; i++)
        {
          // Same mapping as in AddHistogram: early dates get -n..-1 and late dates get the chart's
          // last X plus 1, 2 and so on.
          if (xValues[i] < chartDateTimes[0])
          {
            for (int j = 0; j < leftInsertedCount; j++)
              xValuesList[j] -= 1;
            xValuesList.Insert(leftInsertedCount, -1);
            leftInsertedCount++;
          }
          else if (xValues[i] > chartDateTimes[chartDateTimes.Length - 1])
          {
            rightInsertedCount++;
            xValuesList.Add(chartXValues[chartXValues.Length - 1] + rightInsertedCount);
          }
          else
          {
            xValuesList.Add(OwnerChart.DateTimeToXValue(xValues[i]));
          }
        }
        lineSeries.AddPoints(xValuesList.ToArray(), yValues, false);
      }
      else //No virtual X axis.
      {
        double[] calculatedXValues = new double[xValues.Length];
        for (int i = 0; i < calculatedXValues.Length; i++)
        {
          calculatedXValues[i] = i;
        }
        lineSeries.AddPoints(calculatedXValues, yValues, false);
      }
      // The width and color arguments style the series directly, without changing the LineWidth or
      // LineColor properties.
      ChartRoutines.UpdateLineAndPointStyle(lineSeries, lineWidth, color);
      lineSeriesLimit.SetEnabled(true);
      lineSeriesLimit.SetValue(yValues[yValues.Length - 1]);
      lineSeriesLimit.SetValueLabelStyle(color);
      PerformReset();
      OwnerChart.EndUpdate();
    }
    /// <summary>
    /// When either histogram is empty, no stacking is done and both labels get double.MaxValue
    /// instead of a bar value. Otherwise it either stacks (HistogramsStacked true and skipAdd
    /// false) or removes any stacking offset from the first histogram. It then sets each label to
    /// its last bar's top.
    /// </summary>
    void ProcessHistograms(bool skipAdd=false)
    {
      if (histogramSeries1.Lines.Length == 0 || histogramSeries2.Lines.Length == 0)
      {
        histogramSeries1Limit.SetValue(double.MaxValue);
        histogramSeries2Limit.SetValue(double.MaxValue);
        return;
      }
      if (HistogramsStacked && !skipAdd)
      {
        // Every pair of bars is compared, costing length1 × length2 checks. A first-histogram bar
        // is moved only when it shares the exact X (AX) with a second-histogram bar and both tops
        // have the same sign, so opposite signs and zero tops stay on the baseline.
        for (int i = 0; i < histogramSeries2.Lines.Length; i++)
        {
          for (int j = 0; j < histogramSeries1.Lines.Length; j++)
          {
            if (histogramSeries1.Lines[j].AX == histogramSeries2.Lines[i].AX && (histogramSeries1.Lines[j].BY * histogramSeries2.Lines[i].BY) > 0)
            {
              // Both ends move by the second bar's height. For example, a second bar from 0 to 3
              // lifts a first bar from 0 to 2 into 3 to 5.
              histogramSeries1.Lines[j].AY += histogramSeries2.Lines[i].BY - histogramSeries2.Lines[i].AY;
              histogramSeries1.Lines[j].BY += histogramSeries2.Lines[i].BY - histogramSeries2.Lines[i].AY;
            }
          }
        }
      }
      else
      {
        // Unstacking keeps the bar's height and drops it back to the baseline. For example, AY 3
        // and BY 5 become AY 0 and BY 2. Bars already at AY 0 are left alone.
        for (int i = 0; i < histogramSeries1.Lines.Length; i++)
        {
          if (histogramSeries1.Lines[i].AY != 0)
          {
            histogramSeries1.Lines[i].BY = histogramSeries1.Lines[i].BY - histogramSeries1.Lines[i].AY;
            histogramSeries1.Lines[i].AY = 0;
          }
        }
      }
      // The labels show the last bar's top. For the first histogram that includes any stacking
      // offset.
      histogramSeries1Limit.SetValue(histogramSeries1.Lines[histogramSeries1.Lines.Length - 1].BY);
      histogramSeries2Limit.SetValue(histogramSeries2.Lines[histogramSeries2.Lines.Length - 1].BY);
      // Only the first collection is invalidated, since only its line data is edited in place
      // here.
      histogramSeries1.InvalidateData();
    }
    /// <summary>
    /// Returns a zero-length range whose begin and end are the stored date at pointIndex. Any
    /// series that is not the line or the first histogram is looked up in the second histogram's
    /// dates.
    /// </summary>
    internal DateTimeRange GetDateTimeRange(ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY series, int pointIndex)
    {
      if (series == lineSeries)
        return new DateTimeRange { Begin = lineXValues[pointIndex], End = lineXValues[pointIndex] };
      else if (series == histogramSeries1)
        return new DateTimeRange { Begin = histogram1XValues[pointIndex], End = histogram1XValues[pointIndex] };
      return new DateTimeRange { Begin = histogram2XValues[pointIndex], End = histogram2XValues[pointIndex] };
    }
    /// <summary>
    /// Refills only the line from X values that are already chart X values, with no date mapping.
    /// lineXValues is left as it was. Null input leaves the line empty and sets its label to
    /// double.MaxValue. Each indicator on the chart is then told that this one's data changed, and
    /// the chart is reset.
    /// </summary>
    internal void UpdateTrading(double[] testXValues, double[] indicatorValues)
    {
      lineSeries.Clear();
      if (testXValues != null && indicatorValues != null)
      {
        lineSeries.AddPoints(testXValues, indicatorValues, false);
        lineSeriesLimit.SetValue(indicatorValues[indicatorValues.Length - 1]);
      }
      else
        lineSeriesLimit.SetValue(double.MaxValue);
      foreach (Indicator indicator in OwnerChart.Indicators)
      {
        indicator.SignalDataChange(this);
      }
      PerformReset();
    }
    /// <summary>
    /// Applies one label type to all three value labels.
    /// </summary>
    internal override void SetValueLabelStyle(ValueLabelType type)
    {
      histogramSeries1Limit.ConfigValueLabelType(type);
      histogramSeries2Limit.ConfigValueLabelType(type);
      lineSeriesLimit.ConfigValueLabelType(type);
    }
    #region DependencyProperties
    [Description("Gets or sets the width of the indicator line.")]
    [DefaultValue(typeof(double), "2")]
    public double LineWidth
    {
      get { return (double)GetValue(LineWidthProperty); }
      set { SetValue(LineWidthProperty, value); }
    }
    [Description("Gets or sets the color of the indicator line.")]
    public Color LineColor
    {
      get { return (Color)GetValue(LineColorProperty); }
      set { SetValue(LineColorProperty, value); }
    }
    [Description("Gets or sets the title of the indicator line.")]
    public string LineSeriesTitle
    {
      get { return (string)GetValue(LineSeriesTitleProperty); }
      set { SetValue(LineSeriesTitleProperty, value); }
    }
    [Description("Gets or sets the bar width of the first histogram.")]
    [DefaultValue(typeof(double), "5")]
    public double HistogramWidth1
    {
      get { return (double)GetValue(HistogramWidth1Property); }
      set { SetValue(HistogramWidth1Property, value); }
    }
    [Description("Gets or sets the bar width of the second histogram.")]
    [DefaultValue(typeof(double), "5")]
    public double HistogramWidth2
    {
      get { return (double)GetValue(HistogramWidth2Property); }
      set { SetValue(HistogramWidth2Property, value); }
    }
    [Description("Gets or sets the bar color of the second histogram.")]
    public Color HistogramColor1
    {
      get { return (Color)GetValue(HistogramColor1Property); }
      set { SetValue(HistogramColor1Property, value); }
    }
    [Description("Gets or sets the bar color of the second histogram.")]
    public Color HistogramColor2
    {
      get { return (Color)GetValue(HistogramColor2Property); }
      set { SetValue(HistogramColor2Property, value); }
    }
    [Description("Gets or sets the title of the first histogram.")]
    public string HistogramTitle1
    {
      get { return (string)GetValue(HistogramTitle1Property); }
      set { SetValue(HistogramTitle1Property, value); }
    }
    [Description("Gets or sets the title of the second histogram.")]
    public string HistogramTitle2
    {
      get { return (string)GetValue(HistogramTitle2Property); }
      set { SetValue(HistogramTitle2Property, value); }
    }
    [Description("Gets or sets whether the histograms are stacked.")]
    [DefaultValue(true)]
    public bool HistogramsStacked
    {
      get { return (bool)GetValue(HistogramsStackedProperty); }
      set { SetValue(HistogramsStackedProperty, value); }
    }
    [Description("Indicator is clipped outside the segment it belongs to.")]
    [DefaultValue(true)]
    public bool LimitYToStackSegment
    {
      get { return (bool)GetValue(LimitYToStackSegmentProperty); }
      set { SetValue(LimitYToStackSegmentProperty, value); }
    }
    /// <summary>
    /// Every callback casts to this type and returns early while the series are still null, i.e.
    /// before CreateSeries. The new value stays stored in the property. Changes that touch series
    /// go through Begin_InternalChange and end with an appearance update.
    /// </summary>
    static void LineWidthPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
      var indicatorObj = (TwoHistogramsAndLine)obj;
      if (indicatorObj.lineSeries == null)
        return;
      indicatorObj.Begin_InternalChange(delegate ()
      {
        // Uses the incoming width with the current LineColor, since UpdateLineAndPointStyle sets
        // both together.
        ChartRoutines.UpdateLineAndPointStyle(indicatorObj.lineSeries, (double)e.NewValue, indicatorObj.LineColor);
        indicatorObj.Update(IndicatorUpdateFlags.Appearance);
      });
    }

    static void LineColorPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
      var indicatorObj = (TwoHistogramsAndLine)obj;
      if (indicatorObj.lineSeries == null)
        return;
      indicatorObj.Begin_InternalChange(delegate ()
      {
        ChartRoutines.UpdateLineAndPointStyle(indicatorObj.lineSeries, indicatorObj.LineWidth, (Color)e.NewValue);
        // The line's value label follows the line color.
        indicatorObj.lineSeriesLimit.SetValueLabelStyle((Color)e.NewValue);
        indicatorObj.Update(IndicatorUpdateFlags.Appearance);
      });
    }

    /// <summary>
    /// Only requests an appearance update. The series title is read through GetSeriesTitle rather
    /// than written here.
    /// </summary>
    static void LineSeriesTitlePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
      var indicatorObj = (TwoHistogramsAndLine)obj;
      if (indicatorObj.lineSeries == null)
        return;
      indicatorObj.Update(IndicatorUpdateFlags.Appearance);
    }

    static void HistogramWidth1PropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
      var indicatorObj = (TwoHistogramsAndLine)obj;
      if (indicatorObj.histogramSeries1 == null)
        return;
      // Changes the drawn bar width only. Bar data is not rebuilt.
      indicatorObj.Begin_InternalChange(delegate ()
      {
        indicatorObj.histogramSeries1.LineStyle.Width = (double)e.NewValue;
        indicatorObj.Update(IndicatorUpdateFlags.Appearance);
      });
    }

    static void HistogramWidth2PropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
      var indicatorObj = (TwoHistogramsAndLine)obj;
      if (indicatorObj.histogramSeries2 == null)
        return;
      indicatorObj.Begin_InternalChange(delegate ()
      {
        indicatorObj.histogramSeries2.LineStyle.Width = (double)e.NewValue;
        indicatorObj.Update(IndicatorUpdateFlags.Appearance);
      });
    }

    static void HistogramColor1PropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
      var indicatorObj = (TwoHistogramsAndLine)obj;
      if (indicatorObj.histogramSeries1 == null)
        return;
      indicatorObj.Begin_InternalChange(delegate ()
      {
        indicatorObj.histogramSeries1.LineStyle.Color = (Color)e.NewValue;
        // The histogram's value label is recolored along with its bars.
        indicatorObj.histogramSeries1Limit.SetValueLabelStyle((Color)e.NewValue);
        indicatorObj.Update(IndicatorUpdateFlags.Appearance);
      });
    }

    static void HistogramColor2PropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
      var indicatorObj = (TwoHistogramsAndLine)obj;
      if (indicatorObj.histogramSeries2 == null)
        return;
      indicatorObj.Begin_InternalChange(delegate ()
      {
        indicatorObj.histogramSeries2.LineStyle.Color = (Color)e.NewValue;
        indicatorObj.histogramSeries2Limit.SetValueLabelStyle((Color)e.NewValue);
        indicatorObj.Update(IndicatorUpdateFlags.Appearance);
      });
    }

    /// <summary>
    /// Gated on lineSeries rather than the histogram series, because all three are created together
    /// in CreateSeries.
    /// </summary>
    static void HistogramTitle1PropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
      var indicatorObj = (TwoHistogramsAndLine)obj;
      if (indicatorObj.lineSeries == null)
        return;
      indicatorObj.Update(IndicatorUpdateFlags.Appearance);
    }

    static void HistogramTitle2PropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
      var indicatorObj = (TwoHistogramsAndLine)obj;
      if (indicatorObj.lineSeries == null)
        return;
      indicatorObj.Update(IndicatorUpdateFlags.Appearance);
    }

    /// <summary>
    /// Needs both histograms to exist. ProcessHistograms then stacks when the new value is true and
    /// unstacks when it is false, using the bars already present.
    /// </summary>
    static void HistogramsStackedChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
      var indicatorObj = (TwoHistogramsAndLine)obj;
      if (indicatorObj.histogramSeries1 == null || indicatorObj.histogramSeries2 == null)
        return;
      indicatorObj.Begin_InternalChange(delegate ()
      {
        indicatorObj.ProcessHistograms();
        indicatorObj.Update(IndicatorUpdateFlags.Appearance);
      });
    }

    /// <summary>
    /// One flag drives clipping on all three series and label visibility. While clipped the labels
    /// are hidden, and turning the flag off shows them again.
    /// </summary>
    static void LimitYToStackSegmentChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
      var indicatorObj = (TwoHistogramsAndLine)obj;
      if (indicatorObj.lineSeries == null || indicatorObj.histogramSeries1 == null || indicatorObj.histogramSeries2 == null)
        return;
      indicatorObj.Begin_InternalChange(delegate ()
      {
        indicatorObj.lineSeries.LimitYToStackSegment =
        indicatorObj.histogramSeries1.LimitYToStackSegment =
        indicatorObj.histogramSeries2.LimitYToStackSegment = (bool)e.NewValue;
        indicatorObj.lineSeriesLimit.SetHidden((bool)e.NewValue);
        indicatorObj.histogramSeries1Limit.SetHidden((bool)e.NewValue);
        indicatorObj.histogramSeries2Limit.SetHidden((bool)e.NewValue);
        indicatorObj.Update(IndicatorUpdateFlags.Appearance);
      });
    }
    #endregion
  }
}
