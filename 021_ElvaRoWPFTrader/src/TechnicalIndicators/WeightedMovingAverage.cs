using System.Windows;
using ElvaRo.WPF.Charting.Views.ViewXY;
using System.Windows.Input;
using System.Windows.Media;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader
{
  namespace TechnicalIndicators
  {
    /// <summary>
    /// Weighted Moving Average.
    /// </summary>
    public class WeightedMovingAverage : MovingAverage
    {
      /// <summary>
      /// Initializes an instance of the Weighted Moving Average indicator.
      /// </summary>
      public WeightedMovingAverage() :
        base(null, null, null, null)
      {
        Title = Strings.TitleWeightedMovingAverage;
        Color = Definitions.AppearanceSettings.MovingAverageCyan;
      }

      // run indicator specific construction
      internal override void CompleteWithChart(TradingChart chart)
      {
        base.CompleteWithChart(chart);

        // The base constructs the series and axes first; the value label needs them to exist.
        setupVisuals();
      }

      // setup visuals
      private void setupVisuals()
      {
        // value label
        valueLine = new ValueLabelLine(OwnerChart, _xAxis, _yAxis);
        valueLine.SetValueLabelStyle(Color);
        valueLine.SetHidden(LimitYToStackSegment);
        OwnerChart.volumeGridLines.Add(valueLine);
        IsInitialized = true;

      }

      // calculate Weighted Moving Average line
      internal override double[] Calculate(double[] closePriceValues, int period)
      {
        double[] calculationSource = closePriceValues;
        // determine previous length
        int previousLength = calculationSource.Length;
        
        // Based on the indicator configuration, set up appropriately.
        _lineSeries.AssignYAxisIndex = 0; // default, overriden if source indicator exists and is SegmentIndicator
        valueLine.SetSelectedYAxis(0); // default

        indicatorOffset = 0; // default, overriden if source indicator exists

        if (_source != null)
        {
          double[][] sourceValues = _source.GetIndicatorValues();
          // An out-of-range source index is reset to 0 and kept for later runs.
          if (_seriesIndex < 0 || _seriesIndex + 1 > sourceValues.Length) _seriesIndex = 0; // ignore indexes out of bounds
          calculationSource = sourceValues[_seriesIndex];
          if (_source is SegmentIndicator)
          {
            _lineSeries.AssignYAxisIndex = _source.GetVisibleSegmentIndex();
            valueLine.SetSelectedYAxis(_source.GetVisibleSegmentIndex());
          }
          // Inheriting the parent's offset keeps this average aligned with the bars the parent was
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

        double[] tempWeightedMovingAverageValues =
          TechnicalAnalysisRoutines.CalculateWeightedMovingAverage(calculationSource, period);

        // calculate and store calculated start index
        if (tempWeightedMovingAverageValues != null)
          firstIndicatorPointIndex = previousLength - tempWeightedMovingAverageValues.Length;
        else
          firstIndicatorPointIndex = 0;
        
        return(tempWeightedMovingAverageValues);
      }

      /// <summary>
      /// Gets the internal y-values of the Weighted Moving Average indicator.
      /// </summary>
      /// <returns>A one-dimensional array containing all y-values of the Weighted Moving Average indicator.</returns>
      public override double[][] GetIndicatorValues()
      {
        return new double[][] { _lineSeries.GetYValues() };
      }
    }
  }
}
