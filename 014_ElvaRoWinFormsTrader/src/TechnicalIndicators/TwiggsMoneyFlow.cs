/*
 * Computes Twiggs Money Flow from a chosen value series plus high, low and volume arrays, then
 * draws it as one line with a last-value label in the indicator's own segment. AttachToChart takes
 * the chart's X axis and builds the series and label. CalculateTMF picks the input, returns the
 * result and records how many leading bars lack a value, and SetIndicatorValues uses that count
 * and the source offset to place the points. Property setters store their value and request a data
 * or appearance update once the series exists.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;

using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
  /// <summary>
  /// CalculateTMF writes the warmup length and _offset, and SetIndicatorValues and GetBufferSize
  /// read them, so a calculation must come before drawing.
  /// </summary>
  public class TwiggsMoneyFlow : SegmentIndicator
  {
    #region Constants

    private const string _defaultIndicatorName = "TMF";

    #endregion

    #region Variables
    #region Charting

    internal PointLineSeries _series;

    internal AxisX _axisX;

    internal ValueLabel _seriesLabel;

    #endregion

    #region Calculations

    /// <summary>
    /// Source length minus result length, or 0 when the calculation returns null.
    /// </summary>
    internal int _seriesWarmupLength;

    internal int _periodCount = 21;

    #endregion

    #region Style Settings

    internal Color _lineColor = Definitions.AppearanceSettings.OverlayLineColor;
    internal double _lineWidth = 2;
    internal bool _limitYToSegmentBounds = true;

    #endregion
    #endregion

    #region Constructor

    /// <summary>
    /// _series is still null here, so the LineColor setter only stores the color.
    /// </summary>
    public TwiggsMoneyFlow()
      : base(null, null)
    {
      this.Title = _defaultIndicatorName;
      this.LineColor = Definitions.AppearanceSettings.OverlayLineColor;
    }

    #endregion

    #region Initialization

    /// <summary>
    /// Needs _view, _owner, _segmentYAxis and _axisX, which AttachToChart supplies first. The flag
    /// at the end is set only after the series and the label exist.
    /// </summary>
    private void InitializeObjects()
    {
      #region Charting

      _series = new PointLineSeries(_view, _axisX, _segmentYAxis);
      _series.LineStyle.Width = this.LineWidth;
      _series.Title.Text = this.Title;
      _series.Tag = this;
      _view.PointLineSeries.Add(_series);

      _series.LimitYToStackSegment = this.LimitYToStackSegment;
      ChartRoutines.UpdateLineAndPointStyle(_series, this.LineWidth, this.LineColor);
      #endregion

      #region Update axis

      _segmentYAxis.SetRange(0, 100);
      _segmentYAxis.Title.Text = this.Title;

      #endregion


      _seriesLabel = new ValueLabel(_owner, _axisX, _segmentYAxis);
      _seriesLabel.SetValueLabelColor(this.LineColor);
      _seriesLabel.SetVisibilityOfYOutofBoundsValue(this.LimitYToStackSegment);
      _owner._indicatorPanes.Add(_seriesLabel);


      _objectsConstructed = true;
    }

    #endregion

    #region Intenals

    #region Add/Remove

    /// <summary>
    /// _axisX is taken from the owner before InitializeObjects builds the series and the label on
    /// it.
    /// </summary>
    internal override void AttachToChart(TradingChart owner)
    {
      base.AttachToChart(owner);

      _axisX = _owner._xAxis;

      this.InitializeObjects();
    }

    /// <summary>
    /// The series leaves the view before it is disposed, and the base removal runs last.
    /// </summary>
    internal override void RemoveIndicator()
    {
      _view.PointLineSeries.Remove(_series); _series.Dispose();

      _seriesLabel.Dispose();

      base.RemoveIndicator();
    }

    #endregion

    internal override string GetCursorTitle(SeriesBaseXY series = null)
    {
      return this.Title;
    }

    internal override int GetBufferSize(SeriesBaseXY series = null)
    {
      return _seriesWarmupLength;
    }

    /// <summary>
    /// Only index 0 exists, holding the single money-flow line.
    /// </summary>
    public override double[][] GetIndicatorValues()
    {
      return new double[][]
      {
        _series.GetYValues()
      };
    }

    #region Calculations

    /// <summary>
    /// Only the main value series can be swapped for another indicator's output or an OHLC field;
    /// highValues, lowValues and volumeValues pass through as given. For example, 300 input bars
    /// and 280 results give a warmup of 20.
    /// </summary>
    internal double[] CalculateTMF(double[] sourceValues, double[] highValues, double[] lowValues, double[] volumeValues)
    {
      double[] values = sourceValues;
      var firstValue = values.Length;


      // Reset on each call; it takes the source indicator's offset only when that source is used.
      // An out-of-range _sourceIndex falls back to 0 and stays stored.
      _offset = 0;
      if (_sourceIndicator != null)
      {
        var indicatorValues = _sourceIndicator.GetIndicatorValues();

        if (_sourceIndex < 0 || _sourceIndex + 1 > indicatorValues.Length)
        {
          _sourceIndex = 0;
        }
        values = indicatorValues[_sourceIndex];

        _offset = _sourceIndicator._offset;
      }
      else
      if (_sourceField != null)
      {
        var ohlcData = _owner.GetCurrentData();

        switch (_sourceField)
        {
          case OhlcField.Open: values = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcData); break;
          case OhlcField.High: values = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData); break;
          case OhlcField.Low: values = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData); break;
          case OhlcField.Close: values = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcData); break;

          case OhlcField.Volume: values = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData); break;
          case OhlcField.OpenInterest: values = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlcData); break;
        }
      }

      var resultValues = TechnicalAnalysisRoutines.CalculateTwiggsMoneyFlow(
        values,
        highValues, lowValues, volumeValues,
        this.PeriodCount);

      if (resultValues != null)
      {
        _seriesWarmupLength = firstValue - resultValues.Length;
      }
      else
      {
        _seriesWarmupLength = 0;
      }

      return resultValues;
    }

    /// <summary>
    /// sourceValues gives the X coordinate of each bar. Run CalculateTMF first so that the warmup
    /// and offset match resultValues.
    /// </summary>
    internal void SetIndicatorValues(double[] sourceValues, double[] resultValues)
    {
      _series.Clear();

      if (sourceValues != null && resultValues != null)
      {
        double[] xValues = new double[resultValues.Length];
        for (int n = 0; n < resultValues.Length; n++)
        {
          // Points take the X the warmup and the inherited offset further on, so the first value sits
          // under the bar that completes its first window.
          xValues[n] = sourceValues[n + _seriesWarmupLength + _offset];
        }

        _series.AddPoints(xValues, resultValues, false);

        _seriesLabel.SetValueLabelPositionAndText(resultValues[resultValues.Length - 1]);
      }
      else
      {
        // With no results, the label gets double.MaxValue in place of a value.
        _seriesLabel.SetValueLabelPositionAndText(double.MaxValue);
      }

      // Every indicator on the chart is told of the change before the Y axis is fitted to the new
      // points.
      foreach (Indicator indicator in _owner.Indicators)
      {
        indicator.OnSourceUpdated(this);
      }

      this.FitSegmentYAxis();
    }

    internal override void ApplyValueLabelStyle(ValueLabelType valueLabelType)
    {
      _seriesLabel.SetValueLabelType(valueLabelType);
    }

    #endregion
    #endregion

    #region Publics

    [DefaultValue(21)]
    [Description("The number of time periods in the Twiggs Money Flow calculations, set to 21 periods by default.")]
    public int PeriodCount
    {
      get { return _periodCount; }
      set
      {
        // A count of 0 or below is stored as 1, and the data update waits until the series exists.
        if (value < 1) { value = 1; }

        _periodCount = value;

        if (_series != null)
          this.Update(IndicatorUpdateFlags.Data);
      }
    }

    [Description("Gets or sets the color of the Twiggs Money Flow line.")]
    public Color LineColor
    {
      get { return _lineColor; }
      set
      {
        _lineColor = value;

        // Before attachment, only the color is stored, and InitializeObjects applies it to the
        // line and its label later.
        if (_series != null)
          this.ApplyIfConstructed(() =>
          {
            ChartRoutines.UpdateLineAndPointStyle(_series, this.LineWidth, _lineColor);
            _seriesLabel.SetValueLabelColor(_lineColor);
            this.Update(IndicatorUpdateFlags.Appearance);
          });
      }
    }

    [DefaultValue(2d)]
    [Description("Gets or sets the width of the Twiggs Money Flow line.")]
    public double LineWidth
    {
      get { return _lineWidth; }
      set
      {
        _lineWidth = value;

        if (_series != null)
          this.ApplyIfConstructed(() =>
          {
            ChartRoutines.UpdateLineAndPointStyle(_series, _lineWidth, this.LineColor);
            this.Update(IndicatorUpdateFlags.Appearance);
          });
      }
    }

    [DefaultValue(true)]
    [Description("Indicator is clipped outside the segment it belongs to.")]
    public bool LimitYToStackSegment
    {
      get { return _limitYToSegmentBounds; }
      set
      {
        _limitYToSegmentBounds = value;

        // Clipping and the label's visibility for out-of-bounds values follow the same flag.
        if (_series != null)
          this.ApplyIfConstructed(() =>
          {
            _series.LimitYToStackSegment = _limitYToSegmentBounds;

            _seriesLabel.SetVisibilityOfYOutofBoundsValue(_limitYToSegmentBounds);

            this.Update(IndicatorUpdateFlags.Appearance);
          });
      }
    }

    #endregion
  }
}
