using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
	#region Momentum Oscillator
	/// <summary>
	/// Oscillator that is shown in its own stacked segment, with a y-axis that starts at the range
	/// 0 to 100.
	/// </summary>
	public class MomentumOscillator : SegmentIndicator
	{
		#region Class members
		internal PointLineSeries _series;
        internal AxisX _xAxis;
        internal ValueLabel _indicatorLevel;

		// Offset of the values of this indicator from the first value in the chart
		internal int _drawStartIndex;

		private const string _lineTitle = "MO";

		// The count of time periods used in the calculation
		internal int _periodCount = 10;

		// The color of the line in the indicator
		internal Color _lineColor = Definitions.AppearanceSettings.OverlayLineColor;

		// The width of the line in the indicator
		internal double _lineWidth = 2;
        /// <summary>
        /// Defaults to true, which matches the DefaultValue declared on the property.
        /// </summary>
        internal bool _limitYToStackSegment = true;
		#endregion

		#region MomentumOscillator()
		/// <summary>
		/// Creates a new Momentum Oscillator Indicator object and adds it to the chart
		/// </summary>
		public MomentumOscillator()
			: base(null, null)
		{
			Title = "MomentumOscillator";
            // _series is still null at this point, so this only stores the colour.
            LineColor = Definitions.AppearanceSettings.OverlayLineColor;
		}

		// Constructs the objects of the indicator
		private void ConstructObjects()
		{
			// _yAxis comes from the base class; this line assumes base.Construct has already set
			// it.
			_series = new PointLineSeries(_view, _xAxis, _segmentYAxis);
			_series.LineStyle.Width = LineWidth;
			_series.Title.Text = Title;
			_series.Tag = this;
			_view.PointLineSeries.Add(_series);
            _series.LimitYToStackSegment = LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(_series, LineWidth, LineColor);

			// Sets the starting range only; later data does not change it here.
			_segmentYAxis.SetRange(0, 100);
			_segmentYAxis.Title.Text = Title;

            // The level is added to the owner's objects so the chart owns it until DeleteObjects
            // removes it.
            _indicatorLevel = new ValueLabel(_owner, _xAxis, _segmentYAxis);
            _indicatorLevel.SetValueLabelColor(LineColor);
            _indicatorLevel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_indicatorLevel);

            _objectsConstructed = true;
		}
		#endregion

		#region Imlementation of abstract methods
		internal override void AttachToChart(TradingChart owner)
		{
			base.AttachToChart(owner);
			_xAxis = _owner._xAxis;
			// _xAxis has to be set before ConstructObjects creates the series.
			ConstructObjects();
		}

		// Deletes the objects of the Momentum Oscillator
		internal override void RemoveIndicator()
		{
			_view.PointLineSeries.Remove(_series);
			_series.Dispose();
            // The level is removed along with the series; otherwise its label would stay on the
            // chart.
            _indicatorLevel.Dispose();

			base.RemoveIndicator();
		}		

		internal override string GetCursorTitle(SeriesBaseXY series)
		{
			return Title;
		}

		internal override int GetBufferSize(SeriesBaseXY series = null)
		{
			return _drawStartIndex;
		}

		public override double[][] GetIndicatorValues()
		{
			return new double[][] { _series.GetYValues() };
		}
		#endregion

		#region Calculate()
		// The raw values depend on what other Indicator this indicator depends on. 
		// So to get the raw values first it is necessary to refesh the raw values 
		// of the Indicator which this indicator depends on. This is done by calling GetIndicatorValues(). 
		// Then the raw values of the Indicator the same indicator depends on is returned,
		// for example if Indicator A depends on Indicator B and if user asks for A.GetIndicatorValues(), 
		// first GetIndicatorValues() is called on B to refresh that indicates raw values. 
		// Then the raw values of B are returned. Finally calculate() is called and some changes 
		// can be made to the values decided in GetIndicatorValues() function
		internal double[] Calculate(double[] sourceValues)
		{
			double[] values = sourceValues;
			int allValuesCount = values.Length;

			_offset = 0;

			if (_sourceIndicator != null)
			{
				double[][] source = _sourceIndicator.GetIndicatorValues();
				// A source index out of range falls back to 0. There is no guard against an empty
				// source array.
				if (_sourceIndex < 0 || _sourceIndex + 1 > source.Length)
					_sourceIndex = 0;
	
				values = source[_sourceIndex];
				// Inherits the source's x offset so the oscillator lines up with a source that is
				// itself shifted.
				_offset = _sourceIndicator._offset;
			}
			else if (_sourceField != null)
			{
				OhlcData[] ohlc = _owner.GetCurrentData();
				switch (_sourceField)
				{
					case OhlcField.Open:
						values = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlc);
						break;
					case OhlcField.High:
						values = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlc);
						break;
					case OhlcField.Low:
						values = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlc);
						break;
					case OhlcField.Close:
						values = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlc);
						break;
					case OhlcField.Volume:
						values = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlc);
						break;
					case OhlcField.OpenInterest:
						values = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlc);
						break;
				}
			}

			// A period count of 10 on 100 values may give a shorter result, and the shortfall
			// becomes _drawStartIndex.
			double[] Indicator = TechnicalAnalysisRoutines.CalculateMomentumOscillator(values, _periodCount);

			//assign _drawStartIndex which is the number of points that the source array is larger than the calculation value array
			if (Indicator != null)
				_drawStartIndex = allValuesCount - Indicator.Length;
			else
				_drawStartIndex = 0;
			return Indicator;
		}

		// Reflects the calculated Indicator values to the corresponding series in the chart
		internal void UpdateSeries(double[] calculatedValues, double[] rawValues)
		{
            _series.Clear();
			if (calculatedValues != null && rawValues != null)
			{
				double[] range = new double[rawValues.Length];
				for (int index = 0; index < rawValues.Length; index++)
				{
					// Changes a result index to a chart x. For example, index 0 with 10 leading
					// points and an offset of 0 plots at the x of point 10.
					range[index] = calculatedValues[index + _drawStartIndex + _offset];
				}

				_series.AddPoints(range, rawValues, false);
                _indicatorLevel.SetValueLabelPositionAndText(rawValues[rawValues.Length - 1]);
			}
			else
				_indicatorLevel.SetValueLabelPositionAndText(double.MaxValue);

            foreach(Indicator ind in _owner.Indicators)
                ind.OnSourceUpdated(this);

            // Runs after the updates are queued, so overlay indicators on this segment redraw
            // against the new values.
            FitSegmentYAxis(); 
		}
		#endregion
        internal override void ApplyValueLabelStyle(ValueLabelType Type)
        {
            _indicatorLevel.SetValueLabelType(Type);
        }
		#region Public properties
		#region PeriodCount
		/// <summary>
		/// Gets or sets the count of the time periods in the Momentum Oscillator calculation (set to 10 periods by default).
		/// </summary>
		[DefaultValue(typeof(Int32), "10")]
		[Description("The number of time periods in the Momentum Oscillator calculation, set to 10 periods by default.")]
		public int PeriodCount
		{
			get { return _periodCount; }
			set
			{
				// Values below 1 are raised to 1, so the calculation never gets a period of zero
				// or less.
				if (value < 1)
					value = 1;
				_periodCount = value;
				if (_series != null)
					Update(IndicatorUpdateFlags.Data);
			}
		}
		#endregion
		#region LineStyle
		/// <summary>
		/// Gets or sets the color of the Momentum Oscillator line
		/// </summary>
		[Description("Gets or sets the color of the Momentum Oscillator line.")]
		public Color LineColor
		{
			get { return _lineColor; }
			set
			{
				_lineColor = value;
				if (_series != null)
					ApplyIfConstructed(
						delegate
						{
                            ChartRoutines.UpdateLineAndPointStyle(_series, LineWidth, value);
                            _indicatorLevel.SetValueLabelColor(value);

							Update(IndicatorUpdateFlags.Appearance);
						});
			}
		}

		/// <summary>
		/// Gets or sets the width of the Momentum Oscillator line
		/// </summary>
		[DefaultValue(typeof(double), "2")]
		[Description("Gets or sets the width of the Momentum Oscillator line.")]
		public double LineWidth
		{
			get { return _lineWidth; }
			set
			{
				_lineWidth = value;
				if (_series != null)
					ApplyIfConstructed(
						delegate
						{
                            // The width is applied together with the current colour, because this
                            // call sets both together.
                            ChartRoutines.UpdateLineAndPointStyle(_series, value, LineColor);

							Update(IndicatorUpdateFlags.Appearance);
						});
			}
		}
		#endregion
        #region LimitYToStackSegment

        /// <summary>
        /// Gets or sets if Indicator is limited to stack segment Y values
        /// </summary>
        [DefaultValue(true)]
        [Description("Indicator is clipped outside the segment it belongs to.")]
        public bool LimitYToStackSegment
        {
            get { return _limitYToStackSegment; }
            set
            {
                _limitYToStackSegment = value;
                if (_series != null)
                    ApplyIfConstructed(
                        delegate
                        {
                            // The series and the level clip together, so the value marker hides
                            // whenever the line is clipped.
                            _series.LimitYToStackSegment = value;
                            _indicatorLevel.SetVisibilityOfYOutofBoundsValue(value);

                            Update(IndicatorUpdateFlags.Appearance);
                        });
            }
        }
        #endregion
		#endregion
	}
	#endregion
}
