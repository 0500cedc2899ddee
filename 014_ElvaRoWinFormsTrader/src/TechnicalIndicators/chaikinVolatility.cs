using System.Drawing;
using System.ComponentModel;
using ElvaRo.WinForms.Trader.Routines;
using ElvaRo.WinForms.Charting.SeriesXY;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
  /// <summary>
  /// Calculates Chaikin Volatility values by measuring the rate of change of a moving average of a high-low range.
  /// </summary>
  public class ChaikinVolatility : SegmentIndicator
  {
    internal PointLineSeries pls;
    internal ElvaRo.WinForms.Charting.Axes.AxisX _axisX;
    internal ValueLabel _valueLabel;
    internal int valuesBeginAt;

    internal int periodCount = 10;

    internal int periodCountMA = 10;

    internal MovingAverageType movingAverageType;

    internal System.Drawing.Color lineColor = Definitions.AppearanceSettings.IndicatorBlue;

    internal double lineWidth = 2;

    internal bool limitYToStackSegment = true;

    const MovingAverageType MOVING_AVERAGE_TYPE = MovingAverageType.ExponentialMovingAverage;
    const string NAME = "Chaikin Volatility";

    /// <summary>
    /// Creates a new Chaikin Volatility indicator.
    /// </summary>
    public ChaikinVolatility() : base(null, null)
    {      
      this.Title = "Chaikin Volatility";
      // Goes through the setter, which only stores the field here because pls is still null.
      this.LineColor = Definitions.AppearanceSettings.IndicatorBlue;
    }

    private void RealConstruct()
    {
      // Called once the owner is attached; _view, axisYind and _owner must already be set by the
      // base attach.
      pls = new PointLineSeries(_view, _axisX, _segmentYAxis);
      pls.LineStyle.Width = this.LineWidth;
      pls.Title.Text = this.Title;
      pls.Tag = this;
      this._view.PointLineSeries.Add(pls);
      pls.LimitYToStackSegment = this.LimitYToStackSegment;

      // Apply chart data.
      ChartRoutines.UpdateLineAndPointStyle(pls, this.LineWidth, this.LineColor);

      // A fixed 0 to 100 starting range for the indicator's own y axis.
      this._segmentYAxis.SetRange(0.0D, 100.0D);
      this._segmentYAxis.Title.Text = this.Title;

      // Setup Name Label.
      this._valueLabel = new ValueLabel(_owner, this._axisX, this._segmentYAxis);
      this._valueLabel.SetValueLabelColor(this.LineColor);
      this._valueLabel.SetVisibilityOfYOutofBoundsValue(this.LimitYToStackSegment);
      this._owner._indicatorPanes.Add(this._valueLabel);

      // Marks the series, axis setup and label as ready for later updates.
      this._objectsConstructed = true;
    }

    internal override void AttachToChart(TradingChart owner)
    {
      base.AttachToChart(owner);

      this._axisX = this._owner._xAxis;

      this.RealConstruct();
    }

    internal override void RemoveIndicator()
    {
      // Removes from the view before disposal so the chart never holds a disposed series.
      this._view.PointLineSeries.Remove(this.pls);
      this.pls.Dispose();
      this._valueLabel.Dispose();

      base.RemoveIndicator();
    }

    internal override string GetCursorTitle(SeriesBaseXY referenceSeries)
    {
      return this.Title;
    }

    internal override int GetBufferSize(SeriesBaseXY referenceSeries = null)
    {
      // Z order follows the number of skipped leading points, so a line starting later gets a
      // higher order.
      return this.valuesBeginAt;
    }

    /// <summary>
    /// Gets the calculated indicator data values in 2D array. 
    /// </summary>
    /// <returns>Two dimensional double value array.</returns>
    public override double[][] GetIndicatorValues()
    {
      return new double[][] { pls.GetYValues() };
    }

    internal double[] CalculateChaikinVolatility(double[] xVals, double[] hlvals)
    {
      double[] inputVals = xVals;
      // Taken from the chart's own x values before any source swap, so valuesBeginAt measures the
      // shift against the chart's data length, not against the chained or field input.
      int dataLength = inputVals.Length;
      this._offset = 0;

      // If this indicator is chained to another, use that instead.
      if (this._sourceIndicator != null)
      {
        // Get the source indicator output values
        double[][] inputIndicatorValues = this._sourceIndicator.GetIndicatorValues();
        // If source indicator index is outside the source indicator values array, revert back to 0
        if (this._sourceIndex < 0 || this._sourceIndex + 1 > inputIndicatorValues.Length)
        {
          this._sourceIndex = 0;
        }
        inputVals = inputIndicatorValues[this._sourceIndex];
        // A chained source is itself shifted; inheriting its offset keeps this line aligned with
        // the source line's x positions.
        this._offset = this._sourceIndicator._offset;
      }
      // Uses a chart's current data series as the source data if no specific source indicator or source field is given.
      else if (this._sourceField != null)
      {
        switch (this._sourceField)
        {
          case OhlcField.Open:
            inputVals = OhlcDataRoutines.GetOpenValuesFromOhlcData(this._owner.GetCurrentData());
            break;
          case OhlcField.High:
            inputVals = OhlcDataRoutines.GetHighValuesFromOhlcData(this._owner.GetCurrentData());
            break;
          case OhlcField.Low:
            inputVals = OhlcDataRoutines.GetLowValuesFromOhlcData(this._owner.GetCurrentData());
            break;
          case OhlcField.Close:
            inputVals = OhlcDataRoutines.GetCloseValuesFromOhlcData(this._owner.GetCurrentData());
            break;
          case OhlcField.Volume:
            inputVals = OhlcDataRoutines.GetVolumeValuesFromOhlcData(this._owner.GetCurrentData());
            break;
          case OhlcField.OpenInterest:
            inputVals = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(this._owner.GetCurrentData());
            break;
          default:
            break;
        }
      }

      double[] result = TechnicalAnalysisRoutines.CalculateChaikinVolatility(inputVals, hlvals, this.PeriodCount, this.PeriodCountMA, this.MovingAverageType);
      if (result != null)
      {
        // The routine returns only the values it could compute, so the missing head is the shift
        // onto the input's index axis. Example: 100 inputs and 81 results give valuesBeginAt 19.
        this.valuesBeginAt = dataLength - result.Length;
      }
      else
      {
        this.valuesBeginAt = 0;
      }
      return result;
    }

    internal void DrawValuesToChart(double[] indVals, double[] xVals)
    {
      this.pls.Clear();
      if (indVals != null && xVals != null)
      {
        // take the values' bars  (because SMA is not calculated for first Values)
        double[] recalXVals = new double[xVals.Length];
        for (int i = 0; i < xVals.Length; i++)
        {
          // The x array is rebuilt from the index values valuesBeginAt and the source offset on.
          // Example: index 0 with valuesBeginAt 19 and offset 5 lands at indVals[24].
          recalXVals[i] = indVals[i + this.valuesBeginAt + this._offset];
        }
        this.pls.AddPoints(recalXVals, xVals, false);
        // The name label tracks the last plotted y value.
        this._valueLabel.SetValueLabelPositionAndText(xVals[xVals.Length - 1]);
      }
      else
      {
        // With no data the label gets double.MaxValue, which places it out of the visible range.
        this._valueLabel.SetValueLabelPositionAndText(double.MaxValue);
      }

      // Every indicator re-evaluates its z order against this one because valuesBeginAt, the value
      // InternalGetZOrder reports, has just changed.
      foreach (Indicator ind in this._owner.Indicators)
      {
        ind.OnSourceUpdated(this);
      }
      this.FitSegmentYAxis();
    }

    internal override void ApplyValueLabelStyle(ValueLabelType valueLabelType)
    {
      this._valueLabel.SetValueLabelType(valueLabelType);
    }

    /// <summary>
    /// Gets or sets the number of time periods in the Chaikin Volatility calculation, set to 10 periods by default.
    /// </summary>
    [
    Description("The number of time periods in the Chaikin Volatility calculation, set to 10 periods by default."),
    DefaultValue(10)
    ]
    public int PeriodCount
    {
      get
      {
        return this.periodCount;
      }
      set
      {
        int valSet = value;
        // Values below 1 are clamped to 1, so the calculation always gets a positive period.
        if (valSet < 1)
        {
          valSet = 1;
        }
        this.periodCount = valSet;

        // Don't update the chart before the chart has been constructed.
        if (this.pls != null)
        {
          this.Update(IndicatorUpdateFlags.Data);
        }
      }
    }

    /// <summary>
    /// Gets or sets the number of time periods for the moving average used in Chaikin Volatility calculations, set to 10 periods by default.
    /// </summary>
    [
    Description("The number of time periods for the moving average used in Chaikin Volatility calculations, set to 10 periods by default."),
    DefaultValue(10)
    ]
    public int PeriodCountMA
    {
      get
      {
        return this.periodCountMA;
      }
      set
      {
        int valSet = value;
        if (valSet < 1)
        {
          valSet = 1;
        }
        this.periodCountMA = valSet;

        // Don't update the chart before the chart has been constructed.
        if (this.pls != null)
        {
          this.Update(IndicatorUpdateFlags.Data);
        }
      }
    }

    /// <summary>
    /// Gets or sets which moving average is used during Chaikin Volatility calculations.
    /// Uses Exponential Moving Average by default.
    /// </summary>
    [
    Description("Gets or sets which moving average is used during Chaikin Volatility calculations. Uses Exponential Moving Average by default."),
    DefaultValue(MovingAverageType.ExponentialMovingAverage)
    ]
    public MovingAverageType MovingAverageType
    {
      get
      {
        return this.movingAverageType;
      }
      set
      {
        this.movingAverageType = value;

        // Don't update the chart before the chart has been constructed.
        if (this.pls != null)
        {
          this.Update(IndicatorUpdateFlags.Data);
        }
      }
    }

    /// <summary>
    /// Gets or sets the color of the Chaikin Volatility line.
    /// </summary>
    [
    Description("Gets or sets the color of the Chaikin Volatility line."),
    ]
    public Color LineColor
    {
      get
      {
        return this.lineColor;
      }
      set
      {
        Color colorVal = value;
        this.lineColor = colorVal;

        // Don't update the chart before the chart has been constructed.
        if (this.pls != null)
        {
          // Chart objects are touched only on the UI thread; the new colour is captured so a later
          // set cannot change what this call applies.
          this.ApplyIfConstructed(() =>
          {
            ChartRoutines.UpdateLineAndPointStyle(this.pls, this.LineWidth, colorVal);
            this._valueLabel.SetValueLabelColor(colorVal);
            this.Update(IndicatorUpdateFlags.Appearance);
          });
        }
      }
    }

    /// <summary>
    /// Gets or sets the width of the Chaikin Volatility line.
    /// </summary>
    [
    Description("Gets or sets the width of the Chaikin Volatility line."),
    DefaultValue(2D)
    ]
    public double LineWidth
    {
      get
      {
        return this.lineWidth;
      }
      set
      {
        var valSet = value;
        this.lineWidth = valSet;

        // Don't update the chart before the chart has been constructed.
        if (this.pls != null)
        {
          // The width is captured into the closure for the same reason the colour setter captures
          // its value.
          this.ApplyIfConstructed(() =>
          {
            ChartRoutines.UpdateLineAndPointStyle(this.pls, valSet, this.LineColor);
            this.Update(IndicatorUpdateFlags.Appearance);
          });
        }
      }
    }

    /// <summary>
    /// Indicator is clipped outside the segment it belongs to.
    /// </summary>
    [
    Description("Indicator is clipped outside the segment it belongs to."),
    DefaultValue(true)]
    public bool LimitYToStackSegment
    {
      get
      {
        return this.limitYToStackSegment;
      }
      set
      {
        var valueSet = value;
        this.limitYToStackSegment = valueSet;

        if (this.pls != null)
        {
          this.ApplyIfConstructed(() =>
          {
            // Line series.
            this.pls.LimitYToStackSegment = valueSet;

            // Name label.
            this._valueLabel.SetVisibilityOfYOutofBoundsValue(valueSet);

            // Refresh to get rid of disappeared line ends.
            this.Update(IndicatorUpdateFlags.Appearance);
          });
        }
      }
    }
  }
}
