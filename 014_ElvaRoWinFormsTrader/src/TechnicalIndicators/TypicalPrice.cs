/*
 * Draws a single typical-price line, plus a value label on its last point, on the Y axis the owner
 * assigns. AttachToChart takes both axes from the owner and builds the series and the label.
 * CalculateIndicatorValues chooses the input, may move the line onto a segment indicator's axis,
 * calls TechnicalAnalysisRoutines.CalculateTypicalPrice and records the leading gap. AddNewData
 * plots the result and notifies the owner's indicators. A right click on the line asks whether to
 * remove the indicator.
 */
using System.Collections.Generic;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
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
    /// <summary>
    /// Created in ConstructObjects. The setters check it for null to tell whether the indicator is
    /// attached yet.
    /// </summary>
    internal PointLineSeries _dataSeries = null;

    internal ValueLabel _range = null;

    /// <summary>
    /// Set in CalculateIndicatorValues as the length of lowValues minus the output length, and
    /// returned by GetBufferSize.
    /// </summary>
    internal int _calculationOffset = 0;

    protected AxisX _xAxis = null;
    protected AxisY _yAxis = null;
    #endregion
    #endregion

    #region Public properties

    internal System.Drawing.Color _lineColor = Definitions.AppearanceSettings.OverlayPale;
    /// <summary>
    /// The color of the Typical Price line.
    /// </summary>
    [System.ComponentModel.Description("The color of the Typical Price line.")]
    public System.Drawing.Color LineColor
    {
      get { return _lineColor; }
      set
      {
        _lineColor = value;
        // Recolors both the line and its value label so they stay matched.
        if (_dataSeries != null)
          ApplyIfConstructed(() =>
          {
            ChartRoutines.UpdateLineAndPointStyle(_dataSeries, LineWidth, _lineColor);
            _range.SetValueLabelColor(_lineColor);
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
          ApplyIfConstructed(() =>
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
        // ConstructObjects also copies this value into CursorTrackEnabled, so a value set before
        // attaching still takes effect.
        if (_dataSeries != null)
          ApplyIfConstructed(() =>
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
          ApplyIfConstructed(() =>
          {
            _dataSeries.LimitYToStackSegment = LimitYToStackSegment;
            _range.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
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
      // No series exists yet, so only the field is stored; ConstructObjects applies the color.
      LineColor = Definitions.AppearanceSettings.OverlayPale;
      Title = "Typical Price";
    }
    #endregion

    internal override void AttachToChart(TradingChart owner)
    {
      base.AttachToChart(owner);
      _xAxis = _owner._xAxis;
      // The Y axis is requested from the owner for this indicator, so the line is drawn on
      // whichever axis the owner returns.
      _yAxis = _owner.GetIndicatorOwner(this);

      ConstructObjects();
    }

    /// <summary>
    /// Binds the series to the owner's axes and enables user interaction. It wires MouseDown for
    /// right-click removal and copies the tracking and clipping flags. The label is then added to
    /// the owner's panes, and _objectsConstructed is set after all objects exist.
    /// </summary>
    void ConstructObjects()
    {
      _dataSeries = new PointLineSeries(_view, _xAxis, _yAxis);
      _dataSeries.Tag = this;
      _dataSeries.AllowUserInteraction = true;
      _dataSeries.Highlight = Highlight.None;
      _dataSeries.MouseDown += dataSeries_MouseDown;
      _dataSeries.CursorTrackEnabled = TrackIndicator;
      _dataSeries.LimitYToStackSegment = LimitYToStackSegment;
      _view.PointLineSeries.Add(_dataSeries);

      ChartRoutines.UpdateLineAndPointStyle(_dataSeries, LineWidth, LineColor);

      _range = new ValueLabel(_owner, _xAxis, _yAxis);
      _range.SetValueLabelColor(LineColor);
      _range.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);

      _owner._indicatorPanes.Add(_range);

      _objectsConstructed = true;
    }

    void dataSeries_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      // Only the right button acts, and the indicator is removed only when the user answers Yes.
      if (e.Button == System.Windows.Forms.MouseButtons.Right)
      {
        if (System.Windows.Forms.MessageBox.Show("Remove indicator '" + Title + "'?", Title, System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
          RemoveIndicator();
      }
    }

    internal override int GetYAxisIndex()
    {
      // Returns the position of _yAxis in the view's Y axes, matched with == in find_yAxis.
      return (_view.YAxes.FindIndex(find_yAxis));
    }

    bool find_yAxis(AxisY axis)
    {
      return (axis == _yAxis);
    }


    internal override string GetCursorTitle(SeriesBaseXY series)
    {
      return "";
    }

    internal override int GetBufferSize(SeriesBaseXY series = null)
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

    /// <summary>
    /// Removes the series from the view before disposing it, then disposes the label and lets the
    /// base class finish.
    /// </summary>
    internal override void RemoveIndicator()
    {
      _view.PointLineSeries.Remove(_dataSeries);
      _dataSeries.Dispose();

      _range.Dispose();

      base.RemoveIndicator();
    }

    internal double[] CalculateIndicatorValues(
        double[] xValues, double[] highValues, double[] lowValues)
    {
      // Without a source, lowValues is the input, and lowValues.Length is always what the output
      // length is measured against.
      var valuesToCalculateWith = lowValues;
      var xValuesLength = lowValues.Length;

      // Axis index 0 is restored on every call, so once a segment-indicator source is cleared, the
      // line and label return to axis 0.
      _dataSeries.AssignYAxisIndex = 0;
      _range.SetAxis(0);
      _offset = 0;
      if (_sourceIndicator != null)
      {
        var sourceValues = _sourceIndicator.GetIndicatorValues();
        // An out-of-range _sourceIndex is stored back as 0, so later calls also use the first
        // array.
        if (_sourceIndex < 0 || _sourceIndex + 1 > sourceValues.Length)
          _sourceIndex = 0; // Default to first index.

        valuesToCalculateWith = sourceValues[_sourceIndex];
        // A segment indicator's values live on its own axis, so the line and the label follow that
        // axis index.
        if (_sourceIndicator is SegmentIndicator)
        {
          _dataSeries.AssignYAxisIndex = _sourceIndicator.GetYAxisIndex();
          _range.SetAxis(_sourceIndicator.GetYAxisIndex());
        }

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

      // The chosen input array goes in the third argument, after xValues and highValues.
      var output = TechnicalAnalysisRoutines.CalculateTypicalPrice(xValues, highValues, valuesToCalculateWith);

      // For example, 100 low values and 98 results give an offset of 2; a null result gives 0.
      if (output != null)
        _calculationOffset = xValuesLength - output.Length; // If we calculate only certain amount of points, retrieve/get the offset.
      else
        _calculationOffset = 0;

      return output;
    }

    internal void AddNewData(double[] xValues, double[] output)
    {
      // The series is cleared first, so a null result leaves the line empty and the label receives
      // double.MaxValue.
      _dataSeries.Clear();
      if (xValues != null && output != null)
      {
        var xValuesWithOffset = new double[output.Length];
        for (var i = 0; i < output.Length; i++)
          xValuesWithOffset[i] = xValues[i] + _calculationOffset + _offset;

        _dataSeries.AddPoints(xValuesWithOffset, output, false);

        // The label shows the last computed value.
        _range.SetValueLabelPositionAndText(output[output.Length - 1]);
      }
      else
      {
        _range.SetValueLabelPositionAndText(double.MaxValue);
      }

      // Every indicator on the owner gets OnSourceUpdated with this instance once the new points
      // are in the series.
      foreach (var linkedIndicator in _owner.Indicators)
        linkedIndicator.OnSourceUpdated(this);
    }

    internal override void ApplyValueLabelStyle(ValueLabelType labelType)
    {
      _range.SetValueLabelType(labelType);
    }
  }
}
