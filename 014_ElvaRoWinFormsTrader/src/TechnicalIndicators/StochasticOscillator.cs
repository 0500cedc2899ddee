/*
 * Draws a two-line oscillator, a %K line and its %D moving average, in the indicator's own
 * segment. The segment's Y axis is fixed to 0..100, with custom ticks at 0, the oversold level,
 * the overbought level and 100. AttachToChart builds the series, the two value labels and the
 * ticks. CalculateIndicatorValues then picks the input array, runs
 * TechnicalAnalysisRoutines.CalculateStochasticOscillator and records how many leading points the
 * result lacks. AddNewData aligns the results to X values using that count plus the source offset
 * and notifies the owner's indicators. Most property setters store their field first and then
 * refresh the chart objects through ApplyIfConstructed, often behind a null check on the series.
 */
using System;
using System.Collections.Generic;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
  /// <summary>
  /// Stochastic Oscillator.
  /// This indicator is a segment-indicator, meaning it is bound to a main segment.
  /// Oscillator is typically considered especially useful when the market is ranging between support and resistance levels.
  /// Therefore, the Oscillator has overbought and oversold ranges defined that users can configure to meet their personal preference.
  /// </summary>
  public class StochasticOscillator : SegmentIndicator
  {
    #region Fields

    #region Objects
    /// <summary>
    /// Both line series are created in ConstructObjects. Several setters test them for null to tell
    /// whether the indicator has been attached yet.
    /// </summary>
    internal PointLineSeries _dataSeriesOscillator = null;
    internal PointLineSeries _dataSeriesMovingAverage = null;

    internal AxisX _xAxis = null;

    /// <summary>
    /// Value labels that AddNewData moves to the last %K and %D values. They are added to the
    /// owner's indicator panes in ConstructObjects and disposed in RemoveIndicator.
    /// </summary>
    internal ValueLabel _rangeOscillator = null;
    internal ValueLabel _rangeMovingAverage = null;
    #endregion

    /// <summary>
    /// Number of leading X values that have no oscillator value, set by CalculateIndicatorValues as
    /// input length minus output length. For example, 100 X values and 87 results give 13.
    /// AddNewData and GetBufferSize both depend on it.
    /// </summary>
    internal int _calculationOffset = 0;

    const string _labelOscillator = "Stochastic Oscillator (%K)";
    const string _labelMovingAverage = "Moving Average (%D)";
    #endregion

    #region Public properties

    internal int _periodCount = 14;
    /// <summary>
    /// The number of time periods used to calculate the oscillator (%K) line values.
    /// </summary>
    [System.ComponentModel.Description("The number of time periods used to calculate the oscillator (%K) line values.")]
    [System.ComponentModel.DefaultValue(typeof(int), "14")]
    public int PeriodCount
    {
      get { return _periodCount; }
      set
      {
        // Values below 1 are raised to 1. A data update runs only when both series exist, so
        // setting this before the indicator is attached just stores the value.
        if (value < 1)
          value = 1;
        _periodCount = value;
        if (_dataSeriesOscillator != null && _dataSeriesMovingAverage != null)
          this.Update(IndicatorUpdateFlags.Data);
      }
    }

    internal int _movingAveragePeriods = 3;
    /// <summary>
    /// The number of time periods used to calculate the moving average (%D) line.
    /// </summary>
    [System.ComponentModel.Description("The number of time periods used to calculate the moving average (%D) line.")]
    [System.ComponentModel.DefaultValue(typeof(int), "3")]
    public int MovingAveragePeriods
    {
      get { return _movingAveragePeriods; }
      set
      {
        // Uses the same clamp to at least 1 as PeriodCount. AddNewData also uses this value to
        // drop the first MovingAveragePeriods - 1 X values for the %D line, so it must match the
        // value that produced the %D results.
        if (value < 1)
          value = 1;
        _movingAveragePeriods = value;
        if (_dataSeriesOscillator != null && _dataSeriesMovingAverage != null)
          this.Update(IndicatorUpdateFlags.Data);
      }
    }

    internal double _overboughtRange = 80;
    /// <summary>
    /// Overbought range. Values above this are considered overbought. Default value is 80.
    /// </summary>
    [System.ComponentModel.Description("Overbought range. Values above this are considered overbought. Default value is 80.")]
    [System.ComponentModel.DefaultValue(typeof(double), "80")]
    public double OverboughtRange
    {
      get { return _overboughtRange; }
      set
      {
        _overboughtRange = value;
        // The ticks are rebuilt from scratch because each level and its label text are fixed into
        // a CustomAxisTick when ConstructRangeMarks creates it.
        ApplyIfConstructed(() =>
        {
          ConstructRangeMarks();
          Update(IndicatorUpdateFlags.Appearance);
        });
      }
    }

    internal double _oversoldRange = 20;
    /// <summary>
    /// Oversold range. Values below this are considered oversold. Default value is 20.
    /// </summary>
    [System.ComponentModel.Description("Oversold range. Values below this are considered oversold. Default value is 20.")]
    [System.ComponentModel.DefaultValue(typeof(double), "20")]
    public double OversoldRange
    {
      get { return _oversoldRange; }
      set
      {
        _oversoldRange = value;
        ApplyIfConstructed(() =>
        {
          ConstructRangeMarks();
          Update(IndicatorUpdateFlags.Appearance);
        });
      }
    }


    internal System.Drawing.Color _oscillatorLineColor = Definitions.AppearanceSettings.IndicatorBlue;
    /// <summary>
    /// Gets or sets the color of the Oscillator line.
    /// </summary>
    [System.ComponentModel.Description("Gets or sets the color of the Oscillator line.")]
    public System.Drawing.Color OscillatorLineColor
    {
      get { return _oscillatorLineColor; }
      set
      {
        _oscillatorLineColor = value;
        // The series null check keeps the lambda from reaching _rangeOscillator before
        // ConstructObjects has built it. The value label is recolored along with the line so the
        // two stay matched.
        if (_dataSeriesOscillator != null)
          ApplyIfConstructed(() =>
          {
            ChartRoutines.UpdateLineAndPointStyle(_dataSeriesOscillator, LineWidth, _oscillatorLineColor);
            _rangeOscillator.SetValueLabelColor(_oscillatorLineColor);
            Update(IndicatorUpdateFlags.Appearance);
          });
      }
    }

    internal System.Drawing.Color _movingAverageLineColor = Definitions.AppearanceSettings.IndicatorCyan;
    /// <summary>
    /// Gets or sets the color of the Moving Average line.
    /// </summary>
    [System.ComponentModel.Description("Gets or sets the color of the Moving Average line.")]
    public System.Drawing.Color MovingAverageLineColor
    {
      get { return _movingAverageLineColor; }
      set
      {
        _movingAverageLineColor = value;
        if (_dataSeriesMovingAverage != null)
          ApplyIfConstructed(() =>
          {
            ChartRoutines.UpdateLineAndPointStyle(_dataSeriesMovingAverage, LineWidth, _movingAverageLineColor);
            _rangeMovingAverage.SetValueLabelColor(_movingAverageLineColor);
            Update(IndicatorUpdateFlags.Appearance);
          });
      }
    }

    internal System.Drawing.Color _overboughtColor = Definitions.AppearanceSettings.RsiHighColor;
    /// <summary>
    /// Gets or sets the color of the overbought limit.
    /// </summary>
    [System.ComponentModel.Description("Gets or sets the color of the overbought limit.")]
    public System.Drawing.Color OverboughtColor
    {
      get { return _overboughtColor; }
      set
      {
        _overboughtColor = value;
        // Tick colors are also fixed at construction, so a color change needs the same full
        // rebuild as a level change.
        ApplyIfConstructed(() =>
        {
          ConstructRangeMarks();
          Update(IndicatorUpdateFlags.Appearance);
        });
      }
    }

    internal System.Drawing.Color _oversoldColor = Definitions.AppearanceSettings.RsiLowColor;
    /// <summary>
    /// Gets or sets the color of the oversold limit.
    /// </summary>
    [System.ComponentModel.Description("Gets or sets the color of the oversold limit.")]
    public System.Drawing.Color OversoldColor
    {
      get { return _oversoldColor; }
      set
      {
        _oversoldColor = value;
        ApplyIfConstructed(() =>
        {
          ConstructRangeMarks();
          Update(IndicatorUpdateFlags.Appearance);
        });
      }
    }


    internal double _lineWidth = 2.0;
    /// <summary>
    /// Gets or sets the width of the Oscillator and Moving Average lines.
    /// </summary>
    [System.ComponentModel.Description("Gets or sets the width of the Oscillator and Moving Average lines.")]
    [System.ComponentModel.DefaultValue(typeof(double), "2")]
    public double LineWidth
    {
      get { return _lineWidth; }
      set
      {
        _lineWidth = value;
        // Both lines share one width, so both are restyled together, and each keeps its own color.
        if (_dataSeriesOscillator != null && _dataSeriesMovingAverage != null)
          ApplyIfConstructed(() =>
          {
            ChartRoutines.UpdateLineAndPointStyle(_dataSeriesOscillator, _lineWidth, OscillatorLineColor);
            ChartRoutines.UpdateLineAndPointStyle(_dataSeriesMovingAverage, _lineWidth, MovingAverageLineColor);
            Update(IndicatorUpdateFlags.Appearance);
          });
      }
    }

    internal bool _limitYToStackSegment = true;
    /// <summary>
    /// Indicator is clipped outside the segment it belongs to.
    /// </summary>
    [System.ComponentModel.Description("Indicator is clipped outside the segment it belongs to.")]
    [System.ComponentModel.DefaultValue(true)]
    public bool LimitYToStackSegment
    {
      get { return _limitYToStackSegment; }
      set
      {
        _limitYToStackSegment = value;
        if (_dataSeriesOscillator != null && _dataSeriesMovingAverage != null)
          ApplyIfConstructed(() =>
          {
            // The same clipping flag is pushed to both series and to both value labels, so all
            // four follow one setting.
            _dataSeriesOscillator.LimitYToStackSegment = _dataSeriesMovingAverage.LimitYToStackSegment = LimitYToStackSegment;
            _rangeOscillator.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _rangeMovingAverage.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            Update(IndicatorUpdateFlags.Appearance);
          });
      }
    }

    #endregion

    #region Constructor

    /// <summary>
    /// Stochastic Oscillator indicator.
    /// <para>This indicator is a segment-indicator, meaning it is bound to a main segment.
    /// </para>
    /// </summary>
    public StochasticOscillator()
        : base(null, null)
    {
      Title = "Stochastic Oscillator";

      // No series exist yet, so the line-color setters only store their fields here;
      // ConstructObjects applies the colors later.
      OscillatorLineColor = Definitions.AppearanceSettings.IndicatorBlue;
      MovingAverageLineColor = Definitions.AppearanceSettings.IndicatorCyan;
      OverboughtColor = Definitions.AppearanceSettings.RsiHighColor;
      OversoldColor = Definitions.AppearanceSettings.RsiLowColor;
    }

    /// <summary>
    /// Called from AttachToChart after _xAxis is set. Builds the %K and %D series on the segment Y
    /// axis and fixes that axis to 0..100 with custom ticks enabled. It then creates the two value
    /// labels in the owner's indicator panes and adds the range ticks. _objectsConstructed is set
    /// last, after every object it covers exists.
    /// </summary>
    void ConstructObjects()
    {
      _dataSeriesOscillator = new PointLineSeries(_view, _xAxis, _segmentYAxis);
      _dataSeriesOscillator.LineStyle.Width = LineWidth;
      _dataSeriesOscillator.Title.Text = Title;
      _dataSeriesOscillator.Tag = this;
      _view.PointLineSeries.Add(_dataSeriesOscillator);

      _dataSeriesMovingAverage = new PointLineSeries(_view, _xAxis, _segmentYAxis);
      _dataSeriesMovingAverage.LineStyle.Width = LineWidth;
      _dataSeriesMovingAverage.Title.Text = "Moving Average (%D)";
      _dataSeriesMovingAverage.Tag = this;
      _view.PointLineSeries.Add(_dataSeriesMovingAverage);

      _dataSeriesOscillator.LimitYToStackSegment = _dataSeriesMovingAverage.LimitYToStackSegment = LimitYToStackSegment;

      ChartRoutines.UpdateLineAndPointStyle(_dataSeriesOscillator, LineWidth, OscillatorLineColor);
      ChartRoutines.UpdateLineAndPointStyle(_dataSeriesMovingAverage, LineWidth, MovingAverageLineColor);

      // The stochastic values are plotted on a fixed 0..100 scale, and AddNewData restores this
      // range after each data load.
      _segmentYAxis.SetRange(0, 100);
      _segmentYAxis.Title.Text = Title;
      _segmentYAxis.CustomTicksEnabled = true;

      _rangeOscillator = new ValueLabel(_owner, _xAxis, _segmentYAxis);
      _rangeOscillator.SetValueLabelColor(OscillatorLineColor);
      _rangeOscillator.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
      _owner._indicatorPanes.Add(_rangeOscillator);

      _rangeMovingAverage = new ValueLabel(_owner, _xAxis, _segmentYAxis);
      _rangeMovingAverage.SetValueLabelColor(MovingAverageLineColor);
      _rangeMovingAverage.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
      _owner._indicatorPanes.Add(_rangeMovingAverage);

      ConstructRangeMarks();

      _objectsConstructed = true;
    }

    /// <summary>
    /// Disposes and clears any existing custom ticks first, so repeated calls from the range and
    /// color setters replace the four ticks instead of stacking duplicates. The 0 and 100 ticks
    /// take the axis's major division color. The oversold and overbought ticks take their own
    /// colors and show their level to two decimals, using the current culture's separator: for
    /// example, 20 is written as 20.00.
    /// </summary>
    internal void ConstructRangeMarks()
    {
      ChartRoutines.DisposeAllAndClear(_segmentYAxis.CustomTicks);

      _segmentYAxis.CustomTicks.Add(new CustomAxisTick(_segmentYAxis, 0, "0.00", 8, true, _segmentYAxis.MajorDivTickStyle.Color, CustomTickStyle.TickAndGrid)); // Also serves as baseline.
      _segmentYAxis.CustomTicks.Add(new CustomAxisTick(_segmentYAxis, OversoldRange, OversoldRange.ToString("0.00"), 8, true, OversoldColor, CustomTickStyle.TickAndGrid));
      _segmentYAxis.CustomTicks.Add(new CustomAxisTick(_segmentYAxis, OverboughtRange, OverboughtRange.ToString("0.00"), 8, true, OverboughtColor, CustomTickStyle.TickAndGrid));
      _segmentYAxis.CustomTicks.Add(new CustomAxisTick(_segmentYAxis, 100, "100", 8, true, _segmentYAxis.MajorDivTickStyle.Color, CustomTickStyle.TickAndGrid)); // Also serves as baseline.

      _segmentYAxis.InvalidateCustomTicks();
    }

    #endregion

    internal override void AttachToChart(TradingChart owner)
    {
      base.AttachToChart(owner);
      // _xAxis must be taken from the owner before ConstructObjects, because every series and
      // label built there is bound to it.
      _xAxis = _owner._xAxis;

      ConstructObjects();
    }

    internal override void RemoveIndicator()
    {
      // Each series is removed from the view before it is disposed. Both labels are disposed
      // before the base class finishes the removal.
      _view.PointLineSeries.Remove(_dataSeriesOscillator);
      _dataSeriesOscillator.Dispose();
      _view.PointLineSeries.Remove(_dataSeriesMovingAverage);
      _dataSeriesMovingAverage.Dispose();

      _rangeOscillator.Dispose();
      _rangeMovingAverage.Dispose();

      base.RemoveIndicator();
    }

    internal override string GetCursorTitle(SeriesBaseXY series)
    {
      // Any series other than the %D series, including null, gets the oscillator title.
      if (series == _dataSeriesMovingAverage)
        return "MovingAverage";
      return "Oscillator";
    }

    internal override int GetBufferSize(SeriesBaseXY series = null)
    {
      // The %D line starts MovingAveragePeriods - 1 points after the first %K point, so its buffer
      // adds that lag. With _calculationOffset at 13 and MovingAveragePeriods at 3, this returns
      // 15.
      if (series == _dataSeriesMovingAverage)
        return (_calculationOffset + MovingAveragePeriods - 1);
      return _calculationOffset;
    }

    /// <summary>
    /// Gets the indicator X/Y values.
    /// </summary>
    public override double[][] GetIndicatorValues()
    {
      // Index 0 holds the %K values and index 1 the %D values. An indicator that uses this one as
      // its source picks one of these arrays by its source index.
      return new double[][] { _dataSeriesOscillator.GetYValues(), _dataSeriesMovingAverage.GetYValues() };
    }

    internal void CalculateIndicatorValues(
        double[] xValues, double[] highValues, double[] lowValues,
        out double[] oscillatorValues, out double[] movingAverageValues)
    {
      // The input is chosen in this order: a source indicator's array first, then a selected OHLC
      // field, otherwise xValues itself. An OhlcField value with no case below also leaves xValues
      // in place.
      var valuesToCalculateWith = xValues;
      var xValuesLength = xValues.Length;

      // _offset is reset on every call and then copied from the source indicator, so any shift the
      // source already carries is passed on to AddNewData.
      _offset = 0;
      if (_sourceIndicator != null)
      {
        var sourceValues = _sourceIndicator.GetIndicatorValues();
        // An out-of-range index is written back as 0, which corrects the stored selection and not
        // just this call's choice. For example, index 2 with two source arrays fails the check
        // because 2 + 1 > 2.
        if (_sourceIndex < 0 || _sourceIndex + 1 > sourceValues.Length)
          _sourceIndex = 0; // Default to first index.

        valuesToCalculateWith = sourceValues[_sourceIndex];
        _offset = _sourceIndicator._offset;
      }
      else if (_sourceField != null)
      {
        var ohlcDatas = _owner.GetCurrentData();
        switch (_sourceField)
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

      TechnicalAnalysisRoutines.CalculateStochasticOscillator(
          valuesToCalculateWith, highValues, lowValues, PeriodCount, MovingAveragePeriods, out oscillatorValues,
          out movingAverageValues);

      // xValuesLength comes from xValues even when another input array is used, so the offset
      // measures the results against the X values. If either output is null, the offset is 0.
      if (oscillatorValues != null && movingAverageValues != null)
        _calculationOffset = xValuesLength - oscillatorValues.Length; // If we calculate only certain amount of points, retrieve/get the offset.
      else
        _calculationOffset = 0;
    }

    internal void AddNewData(double[] xValues, double[] oscillatorValues, double[] movingAverageValues)
    {
      // Both series are cleared first, so a call with null input leaves the lines empty.
      _dataSeriesOscillator.Clear();
      _dataSeriesMovingAverage.Clear();

      if (xValues != null && oscillatorValues != null)
      {
        // Each %K value is paired with the X value shifted by _calculationOffset + _offset. With
        // offsets 13 and 0, result 0 sits at xValues[13]. xValues must therefore hold at least
        // oscillatorValues.Length plus both offsets.
        var xValuesWithOffset = new double[oscillatorValues.Length];
        for (var i = 0; i < oscillatorValues.Length; i++)
          xValuesWithOffset[i] = xValues[i + _calculationOffset + _offset];

        _dataSeriesOscillator.AddPoints(xValuesWithOffset, oscillatorValues, false);
        if (movingAverageValues != null)
        {
          // The %D line drops the first MovingAveragePeriods - 1 of the shifted X values. For
          // example, 87 %K points with MovingAveragePeriods at 3 give 85 X values, copied from
          // index 2.
          var xValues2 = new double[xValuesWithOffset.Length - MovingAveragePeriods + 1];
          Array.Copy(xValuesWithOffset, MovingAveragePeriods - 1, xValues2, 0, xValues2.Length);

          _dataSeriesMovingAverage.AddPoints(xValues2, movingAverageValues, false);

          // Each label shows the last value of its line; double.MaxValue is passed instead when
          // that line has no data.
          _rangeMovingAverage.SetValueLabelPositionAndText(movingAverageValues[movingAverageValues.Length - 1]);
        }
        else
        {
          _rangeMovingAverage.SetValueLabelPositionAndText(double.MaxValue);
        }
        _rangeOscillator.SetValueLabelPositionAndText(oscillatorValues[oscillatorValues.Length - 1]);
      }
      else
      {
        _rangeOscillator.SetValueLabelPositionAndText(double.MaxValue);
        _rangeMovingAverage.SetValueLabelPositionAndText(double.MaxValue);
      }

      // Every indicator on the owner gets OnSourceUpdated with this instance, and only after both
      // series hold the new points.
      foreach (var linkedIndicator in _owner.Indicators)
        linkedIndicator.OnSourceUpdated(this);

      // Restores the fixed 0..100 range after the points are added.
      _segmentYAxis.SetRange(0, 100);
    }

    internal override void ApplyValueLabelStyle(ValueLabelType labelType)
    {
      _rangeOscillator.SetValueLabelType(labelType);
      _rangeMovingAverage.SetValueLabelType(labelType);
    }
  }
}
