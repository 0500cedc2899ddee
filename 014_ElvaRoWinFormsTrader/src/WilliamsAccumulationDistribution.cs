using System;
using System.ComponentModel;
using System.Drawing;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;
using ElvaRo.WinForms.Trader.TechnicalIndicators;

namespace ElvaRo.WinForms.Trader
{
  namespace TechnicalIndicators
  {
    /// <summary>
    /// Williams Accumulation/Distribution Indicator.
    /// </summary>
    public class WilliamsAccumulationDistribution : SegmentIndicator
    {
      // visual object(s)
      internal PointLineSeries _series;
      internal AxisX _xAxis;
      internal ValueLabel _valueLabel;
      
      // calculated start index
      internal int _calculatedStartIndex = 0;
      
      // default values
      private const string _defaultTitle = "WAD";

      // custom property members
      internal Color _lineColor = Definitions.AppearanceSettings.IndicatorGreen;
      internal double _lineWidth = 2;
      internal bool _useVolume = true;
      internal bool _limitYToStackSegment = true;

      /// <summary>
      /// Gets or sets the color of the Williams Accumulation Distribution line.
      /// </summary>
      [Description("Gets or sets the color of the Williams Accumulation Distribution line.")]
      public Color LineColor
      {
        get { return _lineColor; }
        set
        {
          _lineColor = value;
          if (_series != null)
          {
            ApplyIfConstructed(() =>
            {
              ChartRoutines.UpdateLineAndPointStyle(_series, LineWidth, _lineColor);
              _valueLabel.SetValueLabelColor(_lineColor);
              Update(IndicatorUpdateFlags.Appearance);
            });
          }
        }
      }
      
      /// <summary>
      /// Gets or sets the width of the Williams Accumulation Distribution line.
      /// </summary>
      [Description("Gets or sets the width of the Williams Accumulation Distribution line.")]
      [DefaultValue(typeof(double), "2")]
      public double LineWidth
      {
        get { return _lineWidth; }
        set
        {
          _lineWidth = value;
          if (_series != null)
          {
            ApplyIfConstructed(() =>
            {
              ChartRoutines.UpdateLineAndPointStyle(_series, _lineWidth, LineColor);
              Update(IndicatorUpdateFlags.Appearance);
            });
          }
        }
      }

      /// <summary>
      /// Gets or sets whether Volume values should be taken into account during calculations.
      /// </summary>
      [Description("Gets or sets whether Volume values should be taken into account during calculations.")]
      [DefaultValue(true)]
      public bool UseVolume
      {
        get { return _useVolume; }
        set
        {
          _useVolume = value;
          if (_series != null)
          {
            // A volume change alters the calculated values, so it requests a data recalculation
            // rather than an appearance update.
            ApplyIfConstructed(handleCalculationSettingsChanged);
          }
        }
      }

      /// <summary>
      /// Indicator is clipped outside the segment it belongs to.
      /// </summary>
      [Description("Indicator is clipped outside the segment it belongs to.")]
      [DefaultValue(true)]
      public bool LimitYToStackSegment
      {
        get { return _limitYToStackSegment; }
        set
        {
          _limitYToStackSegment = value;
          if (_series != null)
          {
            ApplyIfConstructed(() =>
            {
              _series.LimitYToStackSegment = _limitYToStackSegment;
              _valueLabel.SetVisibilityOfYOutofBoundsValue(_limitYToStackSegment);
              Update(IndicatorUpdateFlags.Appearance);
            });
          }
        }
      }

      /// <summary>
      /// Initializes an instance of the Williams Accumulation Distribution Indicator with default settings.
      /// </summary>
      public WilliamsAccumulationDistribution() : 
        base(null, null)
      {
        Title = Localization.Strings.TitleWilliamsAccumulationDistribution;
        LineColor = Definitions.AppearanceSettings.IndicatorGreen;
      }

      private void finalizeSetup()
      {
        // The series is plotted on this indicator's own segment y-axis, not the main price axis.
        _series = new PointLineSeries(_view, _xAxis, _segmentYAxis);
        _series.LineStyle.Width = LineWidth;
        _series.Title.Text = Title;
        _series.Tag = this;
        _view.PointLineSeries.Add(_series);
        _series.LimitYToStackSegment = LimitYToStackSegment;

        ChartRoutines.UpdateLineAndPointStyle(_series, LineWidth, LineColor);

        // The range 0 to 100 is only the initial range of the segment axis.
        _segmentYAxis.SetRange(0.0, 100.0);
        _segmentYAxis.Title.Text = Title;
        _segmentYAxis.AutoFormatLabels = false;
        // The handler is removed again in UserRemove, before the series is disposed.
        _segmentYAxis.RangeChanged += _yAxisSegment_RangeChanged;

        _valueLabel = new ValueLabel(_owner, _xAxis, _segmentYAxis);
        _valueLabel.SetValueLabelColor(LineColor);
        _valueLabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
        _owner._indicatorPanes.Add(_valueLabel);

        _objectsConstructed = true;
      }

      // run indicator specific construction
      internal override void AttachToChart(TradingChart chart)
      {
        base.AttachToChart(chart);
        _xAxis = _owner._xAxis; // default to main axes
        
        // visuals and calculations
        finalizeSetup();
      }

      // run indicator specific destruction
      internal override void RemoveIndicator()
      {
        // Detaching the handler first stops the removed indicator from still reacting to range
        // changes.
        _segmentYAxis.RangeChanged -= _yAxisSegment_RangeChanged;
        _view.PointLineSeries.Remove(_series);
        _series.Dispose();
        _valueLabel.Dispose();
        base.RemoveIndicator();
      }

      internal override string GetCursorTitle(SeriesBaseXY series)
      {
        return Title;
      }

      internal override int GetBufferSize(SeriesBaseXY series = null)
      {
        return _calculatedStartIndex;
      }

      /// <summary>
      /// Gets the internal y-values of the Williams Accumulation/Distribution indicator.
      /// </summary>
      /// <returns>A one-dimensional array containing all y-values of the Williams Accumulation/Distribution indicator.</returns>
      public override double[][] GetIndicatorValues()
      {
        return new double[][] { _series.GetYValues() };
      }

      private void _yAxisSegment_RangeChanged(object sender, RangeChangedEventArgs e)
      {
        string calculatedLabelFormat = ChartRoutines.GetABCSuffix(e.Axis);
        if (e.Axis.GetLabelsFormat() != calculatedLabelFormat)
        {
          // When the computed format differs, this render pass is cancelled and the new format is
          // set so the labels render again; once the formats match, rendering goes ahead.
          e.CancelRendering = true;
          e.Axis.LabelsNumberFormat = calculatedLabelFormat; // re-render labels
        }
      }

      // calculate Williams Accumulation Distribution indicator
      internal double[] DoIndicatorCalculations(double[] openPriceValues, double[] highPriceValues, double[] lowPriceValues, double[] closePriceValues)
      {
        // The open values are the default first input; a source indicator or field replaces only
        // this one, while high, low and close always come from the arguments.
        double[] calculationSource = openPriceValues;
        // determine previous length
        int previousLength = calculationSource.Length;

        // Unlike the overlays, the axis assignment is never changed here, because this indicator
        // always draws in its own segment.
        _offset = 0; // default, overriden if source indicator exists

        if (_sourceIndicator != null)
        {
          double[][] sourceValues = _sourceIndicator.GetIndicatorValues();
          // An out-of-range source index is reset to 0 and kept for later runs.
          if (_sourceIndex < 0 || _sourceIndex + 1 > sourceValues.Length) _sourceIndex = 0; // ignore indexes out of bounds
          calculationSource = sourceValues[_sourceIndex];
          _offset = _sourceIndicator._offset; // follow parent indicator output offset
        }
        else if (_sourceField != null)
        {
          OhlcData[] data = _owner.GetCurrentData();
          switch (_sourceField)
          {
            case OhlcField.Open:
              calculationSource = OhlcDataRoutines.GetOpenValuesFromOhlcData(data);
              break;
            case OhlcField.High:
              calculationSource = OhlcDataRoutines.GetHighValuesFromOhlcData(data);
              break;
            case OhlcField.Low:
              calculationSource = OhlcDataRoutines.GetLowValuesFromOhlcData(data);
              break;
            case OhlcField.Close:
              calculationSource = OhlcDataRoutines.GetCloseValuesFromOhlcData(data);
              break;
            case OhlcField.Volume:
              calculationSource = OhlcDataRoutines.GetVolumeValuesFromOhlcData(data);
              break;
            case OhlcField.OpenInterest:
              calculationSource = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data);
              break;
          }
        }

        double[] williamsAccumulationDistributionValues =
          TechnicalAnalysisRoutines.CalculateWilliamsAccumulationDistribution(
            calculationSource, highPriceValues, lowPriceValues, closePriceValues, UseVolume);

        // calculate and store calculated start index
        if (williamsAccumulationDistributionValues != null)
          _calculatedStartIndex = previousLength - williamsAccumulationDistributionValues.Length;
        else
          _calculatedStartIndex = 0;

        return(williamsAccumulationDistributionValues);
      }
      
      // internal function to finalize numerical calculations
      internal void HandleCalculationResults(double[] xValues, double[] yValues)
      {
        _series.Clear();
        if (xValues != null && yValues != null)
        {
          // apply offsets
          double[] xValuesOrdinal = new double[yValues.Length];
          // Each point takes the X the start index plus the inherited offset further on, so with
          // start index 1 and offset 0 the first point sits on bar 1.
          for (int i = 0; i < yValues.Length; i++) xValuesOrdinal[i] = xValues[i + _calculatedStartIndex + _offset];

          _series.AddPoints(xValuesOrdinal, yValues, false);
          // Only the last value is shown, so an empty but non-null result would fail here.
          _valueLabel.SetValueLabelPositionAndText(yValues[yValues.Length - 1]);
        }
        else
        {
          // no values to show, hide value label
          _valueLabel.SetValueLabelPositionAndText(Double.MaxValue);
        }
        // calculate dependent indicators
        foreach (Indicator indicator in _owner.Indicators)
        {
          indicator.OnSourceUpdated(this);
        }

        // Listeners are notified only after the series and all dependent indicators have been
        // updated.
        FitSegmentYAxis();
      }

      // set value label type
      internal override void ApplyValueLabelStyle(ValueLabelType type)
      {
        _valueLabel.SetValueLabelType(type);
      }

      private void handleCalculationSettingsChanged()
      {
        Update(IndicatorUpdateFlags.Data); // force recalculation
      }
    }
  }
}
