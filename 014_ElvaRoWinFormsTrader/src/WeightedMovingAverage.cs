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
        Title = Localization.Strings.TitleWeightedMovingAverage;
        Color = Definitions.AppearanceSettings.MovingAverageCyan;
      }

      // run indicator specific construction
      internal override void AttachToChart(TradingChart chart)
      {
        base.AttachToChart(chart);

        // The base constructs the series and axes first; the value label needs them to exist.
        setupVisuals();
      }

      // setup visuals
      private void setupVisuals()
      {
        // value label
        _cursorLabel = new ValueLabel(_owner, _xAxis, _yAxis);
        _cursorLabel.SetValueLabelColor(Color);
        _cursorLabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
        _owner._indicatorPanes.Add(_cursorLabel);
        _objectsConstructed = true;

      }

      // calculate Weighted Moving Average line
      internal override double[] CalculateMovingAverage(double[] closePriceValues, int period)
      {
        double[] calculationSource = closePriceValues;
        // determine previous length
        int previousLength = calculationSource.Length;
        
        // Based on the indicator configuration, set up appropriately.
        _series.AssignYAxisIndex = 0; // default, overriden if source indicator exists and is SegmentIndicator
        _cursorLabel.SetAxis(0); // default

        _offset = 0; // default, overriden if source indicator exists

        if (_sourceIndicator != null)
        {
          double[][] sourceValues = _sourceIndicator.GetIndicatorValues();
          // An out-of-range source index is reset to 0 and kept for later runs.
          if (_sourceIndex < 0 || _sourceIndex + 1 > sourceValues.Length) _sourceIndex = 0; // ignore indexes out of bounds
          calculationSource = sourceValues[_sourceIndex];
          if (_sourceIndicator is SegmentIndicator)
          {
            _series.AssignYAxisIndex = _sourceIndicator.GetYAxisIndex();
            _cursorLabel.SetAxis(_sourceIndicator.GetYAxisIndex());
          }
          // Inheriting the parent's offset keeps this average aligned with the bars the parent was
          // drawn against.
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

        double[] tempWeightedMovingAverageValues =
          TechnicalAnalysisRoutines.CalculateWeightedMovingAverage(calculationSource, period);

        // calculate and store calculated start index
        if (tempWeightedMovingAverageValues != null)
          _bufferSize = previousLength - tempWeightedMovingAverageValues.Length;
        else
          _bufferSize = 0;
        
        return(tempWeightedMovingAverageValues);
      }

      /// <summary>
      /// Gets the internal y-values of the Weighted Moving Average indicator.
      /// </summary>
      /// <returns>A one-dimensional array containing all y-values of the Weighted Moving Average indicator.</returns>
      public override double[][] GetIndicatorValues()
      {
        return new double[][] { _series.GetYValues() };
      }
    }
  }
}
