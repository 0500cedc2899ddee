using System.Windows;
using ElvaRo.WPF.Charting.Views.ViewXY;
using System.Windows.Input;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Media;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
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
        internal ValueLabelLine _indicatorLevel;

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
			_series = new PointLineSeries(OwnerView, _xAxis, yAxisSeg);
			_series.LineStyle.Width = LineWidth;
			_series.Title.Text = Title;
			_series.Tag = this;
			OwnerView.PointLineSeries.Add(_series);
            _series.LimitYToStackSegment = LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(_series, LineWidth, LineColor);

			// Sets the starting range only; later data does not change it here.
			yAxisSeg.SetRange(0, 100);
			yAxisSeg.Title.Text = Title;

            // The level is added to the owner's objects so the chart owns it until DeleteObjects
            // removes it.
            _indicatorLevel = new ValueLabelLine(OwnerChart, _xAxis, yAxisSeg);
            _indicatorLevel.SetValueLabelStyle(LineColor);
            _indicatorLevel.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(_indicatorLevel);

            IsInitialized = true;
		}
		#endregion

		#region Imlementation of abstract methods
		internal override void CompleteWithChart(TradingChart owner)
		{
			base.CompleteWithChart(owner);
			_xAxis = OwnerChart.xAxisMain;
			// _xAxis has to be set before ConstructObjects creates the series.
			ConstructObjects();
		}

		// Deletes the objects of the Momentum Oscillator
		internal override void OnRemove()
		{
			OwnerView.PointLineSeries.Remove(_series);
			_series.Dispose();
            // The level is removed along with the series; otherwise its label would stay on the
            // chart.
            _indicatorLevel.Close();

			base.OnRemove();
		}		

		internal override string GetSeriesTitle(SeriesBaseXY series)
		{
			return Title;
		}

		internal override int GetFirstPointIndex(SeriesBaseXY series = null)
		{
			return _drawStartIndex;
		}

		public override double[][] GetIndicatorValues()
		{
			return new double[][] { _series.GetYValues() };
		}
		#endregion

		#region GetMomentumOscillator()
		// The raw values depend on what other Indicator this indicator depends on. 
		// So to get the raw values first it is necessary to refesh the raw values 
		// of the Indicator which this indicator depends on. This is done by calling GetIndicatorValues(). 
		// Then the raw values of the Indicator the same indicator depends on is returned,
		// for example if Indicator A depends on Indicator B and if user asks for A.GetIndicatorValues(), 
		// first GetIndicatorValues() is called on B to refresh that indicates raw values. 
		// Then the raw values of B are returned. Finally calculate() is called and some changes 
		// can be made to the values decided in GetIndicatorValues() function
		internal double[] GetMomentumOscillator(double[] sourceValues)
		{
			double[] values = sourceValues;
			int allValuesCount = values.Length;

			indicatorOffset = 0;

			if (_source != null)
			{
				double[][] source = _source.GetIndicatorValues();
				// A source index out of range falls back to 0. There is no guard against an empty
				// source array.
				if (_seriesIndex < 0 || _seriesIndex + 1 > source.Length)
					_seriesIndex = 0;
	
				values = source[_seriesIndex];
				// Inherits the source's x offset so the oscillator lines up with a source that is
				// itself shifted.
				indicatorOffset = _source.indicatorOffset;
			}
			else if (_ohlcField != null)
			{
				OhlcData[] ohlc = OwnerChart.GetCurrentData();
				switch (_ohlcField)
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
		internal void SetMomentumOscillatorData(double[] calculatedValues, double[] rawValues)
		{
            _series.Clear();
			if (calculatedValues != null && rawValues != null)
			{
				double[] range = new double[rawValues.Length];
				for (int index = 0; index < rawValues.Length; index++)
				{
					// Changes a result index to a chart x. For example, index 0 with 10 leading
					// points and an offset of 0 plots at the x of point 10.
					range[index] = calculatedValues[index + _drawStartIndex + indicatorOffset];
				}

				_series.AddPoints(range, rawValues, false);
                _indicatorLevel.SetValue(rawValues[rawValues.Length - 1]);
			}
			else
				_indicatorLevel.SetValue(double.MaxValue);

            foreach(Indicator ind in OwnerChart.Indicators)
                ind.SignalDataChange(this);

            // Runs after the updates are queued, so overlay indicators on this segment redraw
            // against the new values.
            PerformReset(); 
		}
		#endregion
        internal override void SetValueLabelStyle(ValueLabelType Type)
        {
            _indicatorLevel.ConfigValueLabelType(Type);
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
					Begin_InternalChange(
						delegate
						{
                            ChartRoutines.UpdateLineAndPointStyle(_series, LineWidth, value);
                            _indicatorLevel.SetValueLabelStyle(value);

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
					Begin_InternalChange(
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
                    Begin_InternalChange(
                        delegate
                        {
                            // The series and the level clip together, so the value marker hides
                            // whenever the line is clipped.
                            _series.LimitYToStackSegment = value;
                            _indicatorLevel.SetHidden(value);

                            Update(IndicatorUpdateFlags.Appearance);
                        });
            }
        }
        #endregion
		#endregion
	}
	#endregion
}
