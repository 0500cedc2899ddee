using System.Drawing;
using System.ComponentModel;
using ElvaRo.WinForms.Trader.Routines;
using ElvaRo.WinForms.Charting.SeriesXY;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
  /// <summary>
  /// Calculates Chande Forecast Oscillator values by comparing a security’s current price with the linear regression forecast price for that time period.
  /// </summary>
  public class ChandeForecastOscillator : SegmentIndicator
  {
    internal PointLineSeries pls;
    internal ConstantLine zeroline;

    internal ElvaRo.WinForms.Charting.Axes.AxisX _axisX;
    internal ValueLabel _valueLabel;
    internal int valuesBeginAt;

    internal int periodCount = 14;

    internal System.Drawing.Color lineColor = Definitions.AppearanceSettings.IndicatorRed;

    internal double lineWidth = 2;

    internal bool limitYToStackSegment = true;

    const string NAME = "CFO";


    /// <summary>
    /// Creates a new Chande Forecast Oscillator indicator.
    /// </summary>
    public ChandeForecastOscillator () : base(null, null)
    {      
      this.Title = "Chande Forecast Oscillator";
      this.LineColor = Definitions.AppearanceSettings.IndicatorRed;
    }

    private void RealConstruct()
    {
      pls = new PointLineSeries(_view, _axisX, _segmentYAxis);
      pls.LineStyle.Width = this.LineWidth;
      pls.Title.Text = this.Title;
      pls.Tag = this;
      this._view.PointLineSeries.Add(pls);

      // A fixed line at y 0 drawn behind the series, with no interaction or legend entry, shows
      // where the oscillator crosses zero.
      zeroline = new ConstantLine(_view, _axisX, _segmentYAxis);
      zeroline.LineStyle.Width = 1;
      zeroline.LineStyle.Color = Definitions.AppearanceSettings.MacdBaseLineColor;
      zeroline.AllowUserInteraction = false;
      zeroline.Value = 0;
      zeroline.ShowInLegendBox = false;
      zeroline.Behind = true;
      this._view.ConstantLines.Add(zeroline);

      // The zero line clips together with the main line so both vanish at the segment edge
      // together.
      pls.LimitYToStackSegment = zeroline.LimitYToStackSegment = this.LimitYToStackSegment;

      // Apply chart data.
      ChartRoutines.UpdateLineAndPointStyle(pls, this.LineWidth, this.LineColor);

      this._segmentYAxis.SetRange(0.0D, 100.0D);
      this._segmentYAxis.Title.Text = this.Title;

      // Setup Name Label.
      this._valueLabel = new ValueLabel(_owner, this._axisX, this._segmentYAxis);
      this._valueLabel.SetValueLabelColor(this.LineColor);
      this._valueLabel.SetVisibilityOfYOutofBoundsValue(this.LimitYToStackSegment);
      this._owner._indicatorPanes.Add(this._valueLabel);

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
      this._view.PointLineSeries.Remove(this.pls);
      this.pls.Dispose();

      // The zero line is removed and disposed as well, or it would stay in the view after detach.
      this._view.ConstantLines.Remove(this.zeroline);
      this.zeroline.Dispose();

      this._valueLabel.Dispose();

      base.RemoveIndicator();
    }

    internal override string GetCursorTitle(SeriesBaseXY referenceSeries)
    {
      return this.Title;
    }

    internal override int GetBufferSize(SeriesBaseXY referenceSeries = null)
    {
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


    internal double[] CalculateChandeForecastOscillator(double[] vals)
    {
      double[] inputVals = vals;
      // Length of the chart's own x values, captured before a chained or field source may replace
      // the input.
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
        // Inherits the source indicator's shift so the chained line stays aligned with it.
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

      double[] result = TechnicalAnalysisRoutines.CalculateChandeForecastOscillator(inputVals, this.PeriodCount);
      if (result != null)
      {
        // Skipped leading inputs the oscillator cannot compute for, used to shift the line right.
        // Example: 50 inputs and 37 results give valuesBeginAt 13.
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
          // Plotted x is the index value valuesBeginAt and the source offset on.
          recalXVals[i] = indVals[i + this.valuesBeginAt + this._offset];
        }
        this.pls.AddPoints(recalXVals, xVals, false);
        this._valueLabel.SetValueLabelPositionAndText(xVals[xVals.Length - 1]);
      }
      else
      {
        // With no data, double.MaxValue places the label out of view.
        this._valueLabel.SetValueLabelPositionAndText(double.MaxValue);
      }

      // Every indicator updates its z order because this one's valuesBeginAt may have changed.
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
    /// Gets or sets the number of time periods in the Chande Forecast Oscillator calculations.
    /// </summary>
    [
    Description("The number of time periods in the Chande Forecast Oscillator calculations."),
    DefaultValue(14)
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
        // The period is clamped to at least 2.
        if (valSet < 2)
        {
          valSet = 2;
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
    /// Gets or sets the color of the Chande Forecast Oscillator line.
    /// </summary>
    [
    Description("Gets or sets the color of the Chande Forecast Oscillator line."),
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
          // The chart update runs on the UI thread with the captured colour.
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
    /// Gets or sets the width of the Chande Forecast Oscillator line.
    /// </summary>
    [
    Description("Gets or sets the width of the Chande Forecast Oscillator line."),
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
            this.pls.LimitYToStackSegment = this.zeroline.LimitYToStackSegment = valueSet;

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
