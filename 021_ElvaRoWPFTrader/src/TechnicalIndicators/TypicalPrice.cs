using System.Windows.Media;
using System.Windows;
using ElvaRo.WPF.Charting.Views.ViewXY;
using System.Windows.Input;
using System.Collections.Generic;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
  /// <summary>
  /// Typical Price indicator.
  /// </summary>
  public class TypicalPrice : Indicator
  {
    #region Constants
    const double DEFAULT_LINEWIDTH = 2.0;
    #endregion

    #region Fields
    #region Objects
    internal PointLineSeries _dataSeries = null;

    internal ValueLabelLine _range = null;

    internal int _calculationOffset = 0;

    protected AxisX _xAxis = null;
    protected AxisY _yAxis = null;
    #endregion
    #endregion

    #region Public properties

    internal Color _lineColor = Definitions.AppearanceSettings.OverlayPale;
    /// <summary>
    /// The color of the Typical Price line.
    /// </summary>
    [System.ComponentModel.Description("The color of the Typical Price line.")]
    public Color LineColor
    {
      get { return _lineColor; }
      set
      {
        _lineColor = value;
        if (_dataSeries != null)
          Begin_InternalChange(() =>
          {
            ChartRoutines.UpdateLineAndPointStyle(_dataSeries, LineWidth, _lineColor);
            _range.SetValueLabelStyle(_lineColor);
            Update(IndicatorUpdateFlags.Appearance);
          });
      }
    }

    internal double _lineWidth = DEFAULT_LINEWIDTH;
    /// <summary>
    /// The width of the Typical Price line.
    /// </summary>
    [System.ComponentModel.Description("The width of the Typical Price line.")]
    [System.ComponentModel.DefaultValue(DEFAULT_LINEWIDTH)]
    public double LineWidth
    {
      get { return _lineWidth; }
      set
      {
        _lineWidth = value;
        if (_dataSeries != null)
          Begin_InternalChange(() =>
          {
            ChartRoutines.UpdateLineAndPointStyle(_dataSeries, _lineWidth, LineColor);
            Update(IndicatorUpdateFlags.Appearance);
          });
      }
    }

    internal bool _trackIndicator = true;
    /// <summary>
    /// Allow Data Cursor to track this indicator.
    /// </summary>
    [System.ComponentModel.Description("Allow Data Cursor to track this indicator.")]
    [System.ComponentModel.DefaultValue(true)]
    public bool TrackIndicator
    {
      get { return _trackIndicator; }
      set
      {
        _trackIndicator = value;
        if (_dataSeries != null)
          Begin_InternalChange(() =>
          {
            _dataSeries.CursorTrackEnabled = _trackIndicator;
            Update(IndicatorUpdateFlags.Appearance);
          });
      }
    }

    internal bool _limitYToStackSegment = true;
    /// <summary>
    /// Typical Price line is clipped outside the main segment, and not shown on segment indicators.
    /// </summary>
    [System.ComponentModel.Description("Typical Price line is clipped outside the main segment, and not shown on segment indicators.")]
    [System.ComponentModel.DefaultValue(true)]
    public bool LimitYToStackSegment
    {
      get { return _limitYToStackSegment; }
      set
      {
        _limitYToStackSegment = value;
        if (_dataSeries != null)
          Begin_InternalChange(() =>
          {
            _dataSeries.LimitYToStackSegment = LimitYToStackSegment;
            _range.SetHidden(LimitYToStackSegment);
            Update(IndicatorUpdateFlags.Appearance);
          });
      }
    }
    #endregion

    #region Constructor
    /// <summary>
    /// The Typical Price trading indicator.
    /// </summary>
    public TypicalPrice()
        : base(null, null)
    {
      // The setter runs while _dataSeries is still null, so only the field is stored;
      // ConstructObjects applies it.
      LineColor = Definitions.AppearanceSettings.OverlayPale;
      Title = "Typical Price";
    }
    #endregion

    internal override void CompleteWithChart(TradingChart owner)
    {
      base.CompleteWithChart(owner);
      _xAxis = OwnerChart.xAxisMain;
      // The Y axis is looked up by indicator after base.Initialize has set OwnerChart.
      _yAxis = OwnerChart.yAxisMain;

      ConstructObjects();
    }

    void ConstructObjects()
    {
      _dataSeries = new PointLineSeries(OwnerView, _xAxis, _yAxis);
      _dataSeries.Tag = this;
      // User interaction must be on for the line to raise the MouseDown event used for right-click
      // removal.
      _dataSeries.AllowUserInteraction = true;
      _dataSeries.Highlight = Highlight.None;
      _dataSeries.MouseDown += dataSeries_MouseDown;
      _dataSeries.CursorTrackEnabled = TrackIndicator;
      _dataSeries.LimitYToStackSegment = LimitYToStackSegment;
      OwnerView.PointLineSeries.Add(_dataSeries);

      ChartRoutines.UpdateLineAndPointStyle(_dataSeries, LineWidth, LineColor);

      _range = new ValueLabelLine(OwnerChart, _xAxis, _yAxis);
      _range.SetValueLabelStyle(LineColor);
      _range.SetHidden(LimitYToStackSegment);

      OwnerChart.volumeGridLines.Add(_range);

      IsInitialized = true;
    }

    void dataSeries_MouseDown(object sender, MouseEventArgs e)
    {
      // A right-click on the line asks the user to confirm, then removes the indicator by
      // de-initializing it.
      if (e.RightButton == MouseButtonState.Pressed)
      {
        if (MessageBox.Show("Remove indicator '" + Title + "'?", Title, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
          OnRemove();
      }
    }

    internal override int GetVisibleSegmentIndex()
    {
      // Returns -1 when _yAxis is not among the view's Y axes.
      return (OwnerView.YAxes.FindIndex(find_yAxis));
    }

    bool find_yAxis(AxisY axis)
    {
      return (axis == _yAxis);
    }


    internal override string GetSeriesTitle(SeriesBaseXY series)
    {
      return "";
    }

    internal override int GetFirstPointIndex(SeriesBaseXY series = null)
    {
      return _calculationOffset;
    }

    /// <summary>
    /// Gets the indicator X/Y values.
    /// </summary>
    public override double[][] GetIndicatorValues()
    {
      return new double[][] { _dataSeries.GetYValues() };
    }

    internal override void OnRemove()
    {
      OwnerView.PointLineSeries.Remove(_dataSeries);
      _dataSeries.Dispose();

      _range.Close();

      base.OnRemove();
    }

    internal double[] GetTypicalPrice(
        double[] xValues, double[] highValues, double[] lowValues)
    {
      // With no source, the low values are the third input to the typical-price calculation,
      // together with X and high values.
      var valuesToCalculateWith = lowValues;
      // The offset is based on the length of the low values, not of the X values.
      var xValuesLength = lowValues.Length;

      // The line goes back on the first Y axis on every calculation unless the source below is a
      // segment indicator.
      _dataSeries.AssignYAxisIndex = 0;
      _range.SetSelectedYAxis(0);
      indicatorOffset = 0;
      if (_source != null)
      {
        var sourceValues = _source.GetIndicatorValues();
        if (_seriesIndex < 0 || _seriesIndex + 1 > sourceValues.Length)
          _seriesIndex = 0; // Default to first index.

        valuesToCalculateWith = sourceValues[_seriesIndex];
        // When the source is drawn in its own segment, the line and its range marker move to that
        // segment's Y axis so they share its scale.
        if (_source is SegmentIndicator)
        {
          _dataSeries.AssignYAxisIndex = _source.GetVisibleSegmentIndex();
          _range.SetSelectedYAxis(_source.GetVisibleSegmentIndex());
        }

        indicatorOffset = _source.indicatorOffset;
      }
      else if (_ohlcField != null)
      {
        var ohlcDatas = OwnerChart.GetCurrentData();
        switch (_ohlcField)
        {
          case OhlcField.Open:
            valuesToCalculateWith = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcDatas);
            break;
          case OhlcField.High:
            valuesToCalculateWith = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcDatas);
            break;
          case OhlcField.Low:
            valuesToCalculateWith = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcDatas);
            break;
          case OhlcField.Close:
            valuesToCalculateWith = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcDatas);
            break;
          case OhlcField.Volume:
            valuesToCalculateWith = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcDatas);
            break;
          case OhlcField.OpenInterest:
            valuesToCalculateWith = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlcDatas);
            break;
        }
      }

      var output = TechnicalAnalysisRoutines.CalculateTypicalPrice(xValues, highValues, valuesToCalculateWith);

      // A shorter output than the input makes the difference the offset; e.g. 50 lows and 48
      // results give 2.
      if (output != null)
        _calculationOffset = xValuesLength - output.Length; // If we calculate only certain amount of points, retrieve/get the offset.
      else
        _calculationOffset = 0;

      return output;
    }

    internal void SetTypicalPriceData(double[] xValues, double[] output)
    {
      _dataSeries.Clear();
      if (xValues != null && output != null)
      {
        var xValuesWithOffset = new double[output.Length];
        // Each X value is shifted by the dropped points and the source's offset so the line lines
        // up with its source bars.
        for (var i = 0; i < output.Length; i++)
          xValuesWithOffset[i] = xValues[i] + _calculationOffset + indicatorOffset;

        _dataSeries.AddPoints(xValuesWithOffset, output, false);

        // The range marker follows the last value; this assumes output is not empty.
        _range.SetValue(output[output.Length - 1]);
      }
      else
      {
        // double.MaxValue is passed when there is no value for the range marker.
        _range.SetValue(double.MaxValue);
      }

      // Every indicator on the chart is notified so those using this one as a source can
      // recompute.
      foreach (var linkedIndicator in OwnerChart.Indicators)
        linkedIndicator.SignalDataChange(this);
    }

    internal override void SetValueLabelStyle(ValueLabelType labelType)
    {
      _range.ConfigValueLabelType(labelType);
    }
  }
}
