using ElvaRo.WPF.Charting.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Media;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;
#pragma warning disable 1591

namespace ElvaRo.WPF.Trader
{
  namespace TechnicalIndicators
  {
    /// <summary>
    /// Weighted Close simple moving average indicator.
    /// </summary>
    public class WeightedClose : Indicator
    {
      // visual object(s)
      internal PointLineSeries _series;
      internal ValueLabelLine _valueLabel;
      
      // default value(s)
      private const double _defaultLineWidth = 2.0;
      
      // calculated start index
      internal int _calculatedStartIndex = 0;
      
      // chart view references
      protected AxisX _xAxis;
      protected AxisY _yAxis;

      // custom property members
      internal bool _limitYToStackSegment = true;
      internal Color _lineColor = Definitions.AppearanceSettings.OverlayPale;
      internal double _lineWidth = _defaultLineWidth;
      internal bool _trackIndicator = true;

      /// <summary>
      /// The color of the Weighted Close line.
      /// </summary>
      [Description("The color of the Weighted Close line.")]
      public Color LineColor
      {
        get { return _lineColor; }
        set
        {
          _lineColor = value;
          // Before ConstructIndicator runs there is no series, so the color is only stored and is
          // applied in setupVisuals.
          if (_series != null)
          {
            Begin_InternalChange(() =>
            {
              ChartRoutines.UpdateLineAndPointStyle(_series, LineWidth, _lineColor);
              _valueLabel.SetValueLabelStyle(_lineColor);
              Update(IndicatorUpdateFlags.Appearance);
            });
          }
        }
      }
      
      /// <summary>
      /// The width of the Weighted Close line.
      /// </summary>
      [Description("The width of the Weighted Close line.")]
      [DefaultValue(_defaultLineWidth)]
      public double LineWidth
      {
        get { return _lineWidth; }
        set
        {
          _lineWidth = value;
          if (_series != null)
          {
            Begin_InternalChange(() =>
            {
              ChartRoutines.UpdateLineAndPointStyle(_series, _lineWidth, LineColor);
              Update(IndicatorUpdateFlags.Appearance);
            });
          }
        }
      }

      /// <summary>
      /// Allow Data Cursor to track this indicator.
      /// </summary>
      [Description("Allow Data Cursor to track this indicator.")]
      [DefaultValue(true)]
      public bool TrackIndicator
      {
        get { return _trackIndicator; }
        set
        {
          _trackIndicator = value;
          if (_series != null)
          {
            Begin_InternalChange(() =>
            {
              _series.CursorTrackEnabled = _trackIndicator;
              Update(IndicatorUpdateFlags.Appearance);
            });
          }
        }
      }
      
      /// <summary>
      /// Weighted Close line is clipped outside the main segment, and not shown on segment indicators.
      /// </summary>
      [Description("Weighted Close line is clipped outside the main segment, and not shown on segment indicators.")]
      [DefaultValue(true)]
      public bool LimitYToStackSegment
      {
        get { return _limitYToStackSegment; }
        set
        {
          _limitYToStackSegment = value;
          if (_series != null)
          {
            Begin_InternalChange(() =>
            {
              _series.LimitYToStackSegment = _limitYToStackSegment;
              _valueLabel.SetHidden(_limitYToStackSegment);
              Update(IndicatorUpdateFlags.Appearance);
            });
          }
        }
      }

      /// <summary>
      /// Initializes an instance of the Weighted Close indicator with default settings.
      /// </summary>
      public WeightedClose() :
        base(null, null)
      {
        // Assigned through the property while no series exists yet, so this only stores the color.
        LineColor = Definitions.AppearanceSettings.OverlayPale;
        Title = Strings.TitleWeightedClose;
      }

      // run indicator specific construction
      internal override void CompleteWithChart(TradingChart chart)
      {
        base.CompleteWithChart(chart);
        _xAxis = OwnerChart.xAxisMain; // default to main axes
        _yAxis = OwnerChart.yAxisMain; // get input axis

        // visuals and calculations
        setupVisuals();
      }
      
      // setup visuals
      private void setupVisuals()
      {
        // The Tag links the series back to this indicator; user interaction is on so the
        // right-click handler can receive mouse events.
        _series = new PointLineSeries(OwnerView, _xAxis, _yAxis) {Tag = this, AllowUserInteraction = true, Highlight = Highlight.None};
        _series.CursorTrackEnabled = TrackIndicator;
        _series.LimitYToStackSegment = LimitYToStackSegment;
        _series.MouseDown += _series_MouseDown;
        OwnerView.PointLineSeries.Add(_series);
        ChartRoutines.UpdateLineAndPointStyle(_series, LineWidth, LineColor);
        _valueLabel = new ValueLabelLine(OwnerChart, _xAxis, _yAxis);
        _valueLabel.SetValueLabelStyle(LineColor);
        _valueLabel.SetHidden(LimitYToStackSegment);
        OwnerChart.volumeGridLines.Add(_valueLabel);
        IsInitialized = true;
      }

      private void _series_MouseDown(object sender, MouseEventArgs e)
      {
        // Only a right-click that the user confirms with Yes removes the indicator.
        if (e.RightButton == MouseButtonState.Pressed)
        {
          if (MessageBox.Show(Strings.RemoveIndicatorConfirm1 + Title + Strings.RemoveIndicatorConfirm2, 
            Title, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
          {
            OnRemove();
          }
        }
      }

      internal override int GetVisibleSegmentIndex()
      {
        // Returns -1 when the axis is not in the view's list.
        return OwnerView.YAxes.FindIndex(axis => axis == _yAxis);
      }

      internal override string GetSeriesTitle(SeriesBaseXY series)
      {
        return Strings.TitleWeightedClose;
      }

      internal override int GetFirstPointIndex(SeriesBaseXY series = null)
      {
        return _calculatedStartIndex;
      }

      /// <summary>
      /// Gets the internal y-values of the Weighted Close indicator.
      /// </summary>
      /// <returns>A one-dimensional array containing all y-values of the Weighted Close indicator.</returns>
      public override double[][] GetIndicatorValues()
      {
        return new double[][] { _series.GetYValues() };
      }

      /// <summary>
      /// The series is taken out of the view before it is disposed, and the label removed, before
      /// the base removal runs.
      /// </summary>
      internal override void OnRemove()
      {
        OwnerView.PointLineSeries.Remove(_series);
        _series.Dispose();
        _valueLabel.Close();
        base.OnRemove();
      }

      // calculate Weighted Close line
      internal double[] GetWeightedClose(double[] highPriceValues, double[] lowPriceValues, double[] closePriceValues)
      {
        // The close values are the default input; a source indicator or source field replaces only
        // this third input, while high and low always come from the arguments.
        double[] calculationSource = closePriceValues;
        // determine previous length
        int previousLength = calculationSource.Length;
        
        // Based on the indicator configuration, set up appropriately.
        _series.AssignYAxisIndex = 0; // default, overriden if source indicator exists and is SegmentIndicator
        _valueLabel.SetSelectedYAxis(0); // default

        indicatorOffset = 0; // default, overriden if source indicator exists

        if (_source != null)
        {
          double[][] sourceValues = _source.GetIndicatorValues();
          // An out-of-range source index is reset to 0 and stored, so later runs read the first
          // output of the source indicator.
          if (_seriesIndex < 0 || _seriesIndex + 1 > sourceValues.Length) _seriesIndex = 0; // ignore indexes out of bounds
          calculationSource = sourceValues[_seriesIndex];
          if (_source is SegmentIndicator)
          {
            _series.AssignYAxisIndex = _source.GetVisibleSegmentIndex();
            _valueLabel.SetSelectedYAxis(_source.GetVisibleSegmentIndex());
          }
          // The parent's offset is inherited so this line lines up with the bars the parent was
          // drawn against.
          indicatorOffset = _source.indicatorOffset; // follow parent indicator output offset
        }
        else if (_ohlcField != null)
        {
          OhlcData[] data = OwnerChart.GetCurrentData();
          switch (_ohlcField)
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

        double[] weightedClosePriceValues =
          TechnicalAnalysisRoutines.CalculateWeightedClose(highPriceValues, lowPriceValues, calculationSource);

        // calculate and store calculated start index
        if (weightedClosePriceValues != null) _calculatedStartIndex = previousLength - weightedClosePriceValues.Length;
        else _calculatedStartIndex = 0;

        return(weightedClosePriceValues);
      }
      
      // internal function to finalize numerical calculations
      internal void SetWeightedCloseData(double[] xValues, double[] yValues)
      {
        _series.Clear();
        if (xValues != null && yValues != null)
        {
          // apply offsets
          double[] xValuesOrdinal = new double[yValues.Length];
          // Each point is shifted right by the start index plus the inherited offset; with x = 0,
          // start index 3 and offset 2 the first point lands on bar 5.
          for (int i = 0; i < yValues.Length; i++) xValuesOrdinal[i] = xValues[i] + _calculatedStartIndex + indicatorOffset;

          _series.AddPoints(xValuesOrdinal, yValues, false);
          // Only the last value is shown on the label, so an empty but non-null result would fail
          // here.
          _valueLabel.SetValue(yValues[yValues.Length - 1]);
        }
        else
        {
          // no values to show, hide value label
          _valueLabel.SetValue(Double.MaxValue);
        }
        // calculate dependent indicators
        foreach (Indicator indicator in OwnerChart.Indicators)
        {
          indicator.SignalDataChange(this);
        }
      }

      // set value label type
      internal override void SetValueLabelStyle(ValueLabelType type)
      {
        _valueLabel.ConfigValueLabelType(type);
      }
    }
  }
}
