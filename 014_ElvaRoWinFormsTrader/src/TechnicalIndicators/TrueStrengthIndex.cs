/*
 * Computes a True Strength Index line and its signal line from a chosen data series, then draws
 * both, each with a last-value label, in the indicator's own chart segment. AttachToChart takes
 * the chart's X axis and then builds the two series and labels, so nothing that draws can run
 * before it. CalculateTSI picks the input (another indicator's output, an OHLC field, or the array
 * passed in), runs the calculation and records how many leading bars each output lacks.
 * SetIndicatorValues then uses those warmup counts and the source offset to place the points.
 * Property setters clamp or store their value and request a data or appearance update once the
 * series exist.
 */
using System;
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
  /// CalculateTSI writes the warmup lengths and _offset, and SetIndicatorValues and GetBufferSize
  /// read them, so a calculation must come before drawing the matching arrays.
  /// </summary>
  public class TrueStrengthIndex : SegmentIndicator
  {
    #region Constants

    private const string _defaultIndicatorName = "TSI";
    private const MovingAverageType _defaultFirstSmoothMovingAverage = MovingAverageType.ExponentialMovingAverage;
    private const MovingAverageType _defaultDoubleSmoothMovingAverage = MovingAverageType.ExponentialMovingAverage;
    private const MovingAverageType _defaultSignalMovingAverage = MovingAverageType.ExponentialMovingAverage;

    #endregion

    #region Variables
    #region Charting

    internal PointLineSeries _lineSeries;
    internal PointLineSeries _signalSeries;

    internal AxisX _axisX;

    internal ValueLabel _lineSeriesLabel;
    internal ValueLabel _signalSeriesLabel;

    #endregion

    #region Calculations

    /// <summary>
    /// Counts the leading source bars that have no output value: the source length minus the output
    /// length, as set by CalculateTSI.
    /// </summary>
    internal int _lineSeriesWarmupLength;
    internal int _signalSeriesWarmupLength;

    /// <summary>
    /// The period setters raise any value below 1 to 1, so each of these counts is always at least
    /// 1.
    /// </summary>
    internal int _priceChangePeriods = 1;
    internal int _firstSmoothPeriods = 25;
    internal int _doubleSmoothPeriods = 13;
    internal int _signalPeriods = 13;

    internal MovingAverageType _firstSmoothMovingAverage;
    internal MovingAverageType _doubleSmoothMovingAverage;
    internal MovingAverageType _signalMovingAverage;

    #endregion

    #region Style Settings

    internal Color _lineColor = Definitions.AppearanceSettings.IndicatorCyan;
    internal Color _signalLineColor = Definitions.AppearanceSettings.IndicatorSignalLight;
    internal double _lineWidth = 2;
    internal bool _limitYToSegmentBounds = true;

    #endregion
    #endregion

    #region Constructor

    /// <summary>
    /// At this point the series are still null, so the LineColor and SignalLineColor setters only
    /// store the colors and skip their restyling.
    /// </summary>
    public TrueStrengthIndex()
      : base(null, null)
    {
      this.Title = "TSI";
      this.LineColor = Definitions.AppearanceSettings.IndicatorCyan;
      this.SignalLineColor = Definitions.AppearanceSettings.IndicatorSignalLight;
    }

    #endregion

    #region Initialization

    /// <summary>
    /// Needs _view, _owner, _segmentYAxis and _axisX to be in place; AttachToChart provides _axisX
    /// just before it calls this.
    /// </summary>
    private void InitializeObjects()
    {
      #region Charting

      _lineSeries = new PointLineSeries(_view, _axisX, _segmentYAxis);
      _lineSeries.LineStyle.Width = this.LineWidth;
      _lineSeries.Title.Text = this.Title;
      _lineSeries.Tag = this;
      _view.PointLineSeries.Add(_lineSeries);

      _signalSeries = new PointLineSeries(_view, _axisX, _segmentYAxis);
      _signalSeries.LineStyle.Width = this.LineWidth;
      _signalSeries.Title.Text = "Signal";
      _signalSeries.Tag = this;
      _view.PointLineSeries.Add(_signalSeries);

      // Both series share one clipping flag and one width. Here the signal line takes the
      // moving-average blend color, while its label below takes SignalLineColor.
      _lineSeries.LimitYToStackSegment = _signalSeries.LimitYToStackSegment = this.LimitYToStackSegment;
      ChartRoutines.UpdateLineAndPointStyle(_lineSeries, this.LineWidth, this.LineColor);
      ChartRoutines.UpdateLineAndPointStyle(_signalSeries, this.LineWidth, Definitions.AppearanceSettings.MovingAverageBlendColor);
      #endregion

      #region Update axis

      // The segment starts with a 0 to 100 range; SetIndicatorValues calls FitSegmentYAxis after
      // new points are added.
      _segmentYAxis.SetRange(0, 100);
      _segmentYAxis.Title.Text = this.Title;

      #endregion


      // Each label is registered in the owner's _indicatorPanes, and RemoveIndicator disposes it.
      _lineSeriesLabel = new ValueLabel(_owner, _axisX, _segmentYAxis);
      _lineSeriesLabel.SetValueLabelColor(this.LineColor);
      _lineSeriesLabel.SetVisibilityOfYOutofBoundsValue(this.LimitYToStackSegment);
      _owner._indicatorPanes.Add(_lineSeriesLabel);

      _signalSeriesLabel = new ValueLabel(_owner, _axisX, _segmentYAxis);
      _signalSeriesLabel.SetValueLabelColor(this.SignalLineColor);
      _signalSeriesLabel.SetVisibilityOfYOutofBoundsValue(this.LimitYToStackSegment);
      _owner._indicatorPanes.Add(_signalSeriesLabel);


      // The flag is set last, so it only becomes true once every series and label exists.
      _objectsConstructed = true;
    }

    #endregion

    #region Intenals

    #region Add/Remove

    /// <summary>
    /// _owner is read only after the base call. _axisX is assigned before InitializeObjects because
    /// both series and both labels are built on it.
    /// </summary>
    internal override void AttachToChart(TradingChart owner)
    {
      base.AttachToChart(owner);

      _axisX = _owner._xAxis;

      this.InitializeObjects();
    }

    /// <summary>
    /// Each series is taken out of the view's list before it is disposed, and the base removal runs
    /// last, after this indicator's own objects are gone.
    /// </summary>
    internal override void RemoveIndicator()
    {
      _view.PointLineSeries.Remove(_lineSeries); _lineSeries.Dispose();
      _view.PointLineSeries.Remove(_signalSeries); _signalSeries.Dispose();

      _lineSeriesLabel.Dispose();
      _signalSeriesLabel.Dispose();

      base.RemoveIndicator();
    }

    #endregion

    /// <summary>
    /// Any series other than the signal series, null included, gets the indicator title.
    /// </summary>
    internal override string GetCursorTitle(SeriesBaseXY series = null)
    {
      if (series == _signalSeries)
        return "Signal";
      else
        return this.Title;
    }

    /// <summary>
    /// Returns the warmup recorded by the last CalculateTSI. The signal count is the larger one
    /// whenever the signal output is shorter than the line output.
    /// </summary>
    internal override int GetBufferSize(SeriesBaseXY series = null)
    {
      if (series == _signalSeries)
        return _signalSeriesWarmupLength;
      else
        return _lineSeriesWarmupLength;
    }

    /// <summary>
    /// Index 0 holds the TSI line and index 1 the signal line; another indicator's _sourceIndex
    /// picks one of these, the same way CalculateTSI reads its own source.
    /// </summary>
    public override double[][] GetIndicatorValues()
    {
      return new double[][]
      {
        _lineSeries.GetYValues(),
        _signalSeries.GetYValues()
      };
    }

    #region Calculations

    /// <summary>
    /// Both warmups use the length of the array passed in, taken before sourceValues may be
    /// replaced below. For example, 300 input bars with a 262-value line and a 250-value signal
    /// give warmups of 38 and 50.
    /// </summary>
    internal void CalculateTSI(double[] sourceValues, out double[] lineValues, out double[] signalValues)
    {
      int firstValue = sourceValues.Length;

      // _offset is reset on every call and only becomes non-zero when the input is another
      // indicator, which hands on its own offset.
      _offset = 0;
      // Input precedence: a source indicator first, then an OHLC field, and otherwise the array
      // passed in is used as it is.
      if (_sourceIndicator != null)
      {
        var indicatorValues = _sourceIndicator.GetIndicatorValues();

        // An index outside the source's arrays falls back to 0 and stays stored; for example,
        // index 2 against a two-array result becomes 0.
        if (_sourceIndex < 0 || _sourceIndex + 1 > indicatorValues.Length)
        {
          _sourceIndex = 0;
        }
        sourceValues = indicatorValues[_sourceIndex];

        _offset = _sourceIndicator._offset;
      }
      else
      if (_sourceField != null)
      {
        var ohlcData = _owner.GetCurrentData();

        // A field value not listed here leaves sourceValues unchanged.
        switch (_sourceField)
        {
          case OhlcField.Open: sourceValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcData); break;
          case OhlcField.High: sourceValues = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData); break;
          case OhlcField.Low: sourceValues = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData); break;
          case OhlcField.Close: sourceValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcData); break;

          case OhlcField.Volume: sourceValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData); break;
          case OhlcField.OpenInterest: sourceValues = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlcData); break;
        }
      }

      TechnicalAnalysisRoutines.CalculateTrueStrengthIndex(
        sourceValues,
        this.PriceChangePeriods,
        this.FirstSmoothPeriods, this.DoubleSmoothPeriods, this.SignalPeriods,
        this.FirstSmoothMovingAverage, this.DoubleSmoothMovingAverage, this.SignalMovingAverage,
        out lineValues, out signalValues);

      // A null line result resets both warmups to 0.
      if (lineValues != null)
      {
        _lineSeriesWarmupLength = firstValue - lineValues.Length;
        _signalSeriesWarmupLength = firstValue - signalValues.Length;
      }
      else
      {
        _lineSeriesWarmupLength = 0;
        _signalSeriesWarmupLength = 0;
      }
    }

    /// <summary>
    /// sourceValues supplies the X coordinate of each bar. CalculateTSI must run first so that the
    /// warmups and _offset match these result arrays.
    /// </summary>
    internal void SetIndicatorValues(double[] sourceValues, double[] lineValues, double[] signalValues)
    {
      _lineSeries.Clear();
      _signalSeries.Clear();

      if (sourceValues != null && lineValues != null)
      {
        double[] xValues = new double[lineValues.Length];
        for (int n = 0; n < lineValues.Length; n++)
        {
          // Each point takes the X the warmup and the source offset further on. For example, with
          // a warmup of 38 and an offset of 5, the first TSI point lands at
          // sourceValues[43].
          xValues[n] = sourceValues[n + _lineSeriesWarmupLength + _offset];
        }

        _lineSeries.AddPoints(xValues, lineValues, false);

        #region Last value labels

        if (signalValues != null)
        {
          // xValues has lineValues.Length entries, so this length works out to
          // signalValues.Length. The copy takes the tail of xValues, so both lines end on the same
          // bar; for example, 262 line values and 250 signal values copy xValues[12] through
          // xValues[261].
          double[] xValues2 = new double[xValues.Length - lineValues.Length + signalValues.Length];
          Array.Copy(xValues, lineValues.Length - signalValues.Length, xValues2, 0, xValues2.Length);

          _signalSeries.AddPoints(xValues2, signalValues, false);

          _signalSeriesLabel.SetValueLabelPositionAndText(signalValues[signalValues.Length - 1]);
        }
        else
        {
          // Without signal values, this label gets double.MaxValue instead of a value, as both
          // labels do below when there is no line output.
          _signalSeriesLabel.SetValueLabelPositionAndText(double.MaxValue);
        }

        _lineSeriesLabel.SetValueLabelPositionAndText(lineValues[lineValues.Length - 1]);
        #endregion
      }
      else
      {
        _lineSeriesLabel.SetValueLabelPositionAndText(double.MaxValue);
        _signalSeriesLabel.SetValueLabelPositionAndText(double.MaxValue);
      }

      // After the points change, every indicator on the chart gets OnSourceUpdated with this
      // indicator as the argument, and only then is the segment's Y axis fitted.
      foreach (Indicator indicator in _owner.Indicators)
      {
        indicator.OnSourceUpdated(this);
      }

      this.FitSegmentYAxis();
    }

    internal override void ApplyValueLabelStyle(ValueLabelType valueLabelType)
    {
      _lineSeriesLabel.SetValueLabelType(valueLabelType);
      _signalSeriesLabel.SetValueLabelType(valueLabelType);
    }

    #endregion
    #endregion

    #region Publics

    /// <summary>
    /// Values below 1, such as 0 or -3, are stored as 1. A data update is requested only once the
    /// series exist, that is, after AttachToChart.
    /// </summary>
    [DefaultValue(1)]
    [Description("The number of time periods used to calculate the price change (value - value n periods ago).")]
    public int PriceChangePeriods
    {
      get { return _priceChangePeriods; }
      set
      {
        if (value < 1) { value = 1; }

        _priceChangePeriods = value;

        if (_lineSeries != null)
          this.Update(IndicatorUpdateFlags.Data);
      }
    }

    [DefaultValue(25)]
    [Description("The number of time periods used to calculate the first smoothing.")]
    public int FirstSmoothPeriods
    {
      get { return _firstSmoothPeriods; }
      set
      {
        if (value < 1) { value = 1; }

        _firstSmoothPeriods = value;

        if (_lineSeries != null)
          this.Update(IndicatorUpdateFlags.Data);
      }
    }

    [DefaultValue(13)]
    [Description("The number of time periods used to calculate the second (double) smoothing.")]
    public int DoubleSmoothPeriods
    {
      get { return _doubleSmoothPeriods; }
      set
      {
        if (value < 1) { value = 1; }

        _doubleSmoothPeriods = value;

        if (_lineSeries != null)
          this.Update(IndicatorUpdateFlags.Data);
      }
    }

    [DefaultValue(13)]
    [Description("The number of time periods used to calculate the Signal line.")]
    public int SignalPeriods
    {
      get { return _signalPeriods; }
      set
      {
        if (value < 1) { value = 1; }

        _signalPeriods = value;

        if (_lineSeries != null && _signalSeries != null)
          this.Update(IndicatorUpdateFlags.Data);
      }
    }

    [DefaultValue(_defaultFirstSmoothMovingAverage)]
    [Description("Gets or sets which moving average is used during the first smoothing.")]
    public MovingAverageType FirstSmoothMovingAverage
    {
      get { return _firstSmoothMovingAverage; }
      // The moving-average choices are stored without any check and trigger a data update once
      // both series exist.
      set
      {
        _firstSmoothMovingAverage = value;

        if (_lineSeries != null && _signalSeries != null)
          this.Update(IndicatorUpdateFlags.Data);
      }
    }

    [DefaultValue(_defaultDoubleSmoothMovingAverage)]
    [Description("Gets or sets which moving average is used during the second (double) smoothing.")]
    public MovingAverageType DoubleSmoothMovingAverage
    {
      get { return _doubleSmoothMovingAverage; }
      set
      {
        _doubleSmoothMovingAverage = value;

        if (_lineSeries != null && _signalSeries != null)
          this.Update(IndicatorUpdateFlags.Data);
      }
    }

    [DefaultValue(_defaultSignalMovingAverage)]
    [Description("Gets or sets which moving average is used to calculate the Signal line.")]
    public MovingAverageType SignalMovingAverage
    {
      get { return _signalMovingAverage; }
      set
      {
        _signalMovingAverage = value;

        if (_lineSeries != null && _signalSeries != null)
          this.Update(IndicatorUpdateFlags.Data);
      }
    }

    [Description("Gets or sets the color of the True Strength Index line.")]
    public Color LineColor
    {
      get { return _lineColor; }
      set
      {
        _lineColor = value;

        // Before the series exist, only the color is stored, and InitializeObjects applies it to
        // the line and its label later. Otherwise the restyling goes through ApplyIfConstructed.
        if (_lineSeries != null)
          this.ApplyIfConstructed(() =>
          {
            ChartRoutines.UpdateLineAndPointStyle(_lineSeries, this.LineWidth, _lineColor);
            _lineSeriesLabel.SetValueLabelColor(_lineColor);
            this.Update(IndicatorUpdateFlags.Appearance);
          });
      }
    }

    [Description("Gets or sets the color of the Signal line.")]
    public Color SignalLineColor
    {
      get { return _signalLineColor; }
      set
      {
        _signalLineColor = value;

        // InitializeObjects gives the signal label this color but the signal line the blend color,
        // so only this setter puts SignalLineColor on the line itself.
        if (_signalSeries != null)
          this.ApplyIfConstructed(() =>
          {
            ChartRoutines.UpdateLineAndPointStyle(_signalSeries, this.LineWidth, _signalLineColor);
            _signalSeriesLabel.SetValueLabelColor(_signalLineColor);
            this.Update(IndicatorUpdateFlags.Appearance);
          });
      }
    }

    [DefaultValue(2d)]
    [Description("Gets or sets the width of the indicator lines.")]
    public double LineWidth
    {
      get { return _lineWidth; }
      set
      {
        _lineWidth = value;

        // One width applies to both lines, and each keeps its own color.
        if (_lineSeries != null && _signalSeries != null)
          this.ApplyIfConstructed(() =>
          {
            ChartRoutines.UpdateLineAndPointStyle(_lineSeries, _lineWidth, this.LineColor);
            ChartRoutines.UpdateLineAndPointStyle(_signalSeries, _lineWidth, this.SignalLineColor);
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

        // Only _lineSeries is checked, but InitializeObjects creates both series and both labels
        // together.
        if (_lineSeries != null)
          this.ApplyIfConstructed(() =>
          {
            _lineSeries.LimitYToStackSegment = _limitYToSegmentBounds;
            _signalSeries.LimitYToStackSegment = _limitYToSegmentBounds;

            _lineSeriesLabel.SetVisibilityOfYOutofBoundsValue(_limitYToSegmentBounds);
            _signalSeriesLabel.SetVisibilityOfYOutofBoundsValue(_limitYToSegmentBounds);

            this.Update(IndicatorUpdateFlags.Appearance);
          });
      }
    }

    #endregion
  }
}
