using ElvaRo.WPF.Charting.Views.ViewXY;
using System;
using System.Windows.Media;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Trader.Routines;
using ElvaRo.WPF.Charting;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
	/// <summary>
	/// Represents the Parabolic Stop and Reversal (SAR) technical indicator.
	/// </summary>
	public class ParabolicSAR : Indicator
	{

		#region fields


		/// <summary>
		/// Points only, with no connecting line; stays null until AssignToChart runs.
		/// </summary>
		internal PointLineSeries _parabolicSAR;

		protected AxisX _xAxis;
		protected AxisY _yAxis;

		internal ValueLabelLine _valueLabel;

		private const double defaultPointSize = 4d;

		internal bool _limitYToStackSegment;

		/// <summary>
		/// Starts at 2 and is recomputed from each result; falls back to 2 again when the
		/// calculation returns null.
		/// </summary>
		internal int _shift = 2;

		internal double _accelerationFactor = 0.02;
		internal double _maximumAccelerationFactor = 0.20;
		internal Color _iColor = Definitions.AppearanceSettings.IndicatorBlue;
		internal double _pointSize = defaultPointSize;
		internal bool _trackIndicator = true;

		#endregion


		#region constructors

		/// <summary>
		/// Constructs the Parabolic Stop and Reversal (SAR) indicator.
		/// </summary>
		public ParabolicSAR()
			: base(null, null)
		{
			PointColor = Definitions.AppearanceSettings.IndicatorBlue;
			Title = "Parabolic SAR";
		}

		#endregion



		#region methods

		internal override void CompleteWithChart(TradingChart chart)
		{
			base.CompleteWithChart(chart);
			_xAxis = OwnerChart.xAxisMain;
			// The y-axis comes from the owner for this indicator, unlike OBV, which relies on the
			// segment axis from its base class.
			_yAxis = OwnerChart.yAxisMain;
			constructObjects();
		}

		private void constructObjects()
		{
			_parabolicSAR = new PointLineSeries(OwnerView, _xAxis, _yAxis);
			_parabolicSAR.Tag = this; // assign reference to this indicator
			_parabolicSAR.AllowUserInteraction = true;
			_parabolicSAR.Highlight = Highlight.None;
			_parabolicSAR.LineVisible = false;
			_parabolicSAR.PointsVisible = true;
			_parabolicSAR.PointStyle.BorderWidth = 0;
			_parabolicSAR.PointStyle.GradientFill = GradientFillPoint.Solid;
			_parabolicSAR.PointStyle.Color1 = this.PointColor;
			_parabolicSAR.LineStyle.Color = PointColor;
			_parabolicSAR.PointStyle.Width = _parabolicSAR.PointStyle.Height = PointSize;
			_parabolicSAR.CursorTrackEnabled = TrackIndicator;
			_parabolicSAR.LimitYToStackSegment = LimitYToStackSegment;
			// A right click on a point asks to remove the indicator; the handler is on the series,
			// so it stops firing once the series is disposed.
			_parabolicSAR.MouseDown += new MouseEventHandler(_parabolicSAR_MouseDown);
			// LimitYToStackSegment is set before this Add, unlike OBV, where the setting is
			// applied after adding.
			OwnerView.PointLineSeries.Add(_parabolicSAR);

			// colorful y-axis label
			_valueLabel = new ValueLabelLine(OwnerChart, _xAxis, _yAxis);
			_valueLabel.SetValueLabelStyle(this.PointColor);
			_valueLabel.SetHidden(LimitYToStackSegment);
			// add to list of valueLabel indicators
			OwnerChart.volumeGridLines.Add(_valueLabel);

			IsInitialized = true;
		}

		void _parabolicSAR_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.RightButton == MouseButtonState.Pressed) // delete series
			{
				if (MessageBox.Show("Delete " + Title + " from chart?", Title, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
				{
					OnRemove();
				}
			}
		}

		/// <summary>
		/// Returns -1 when this indicator's axis is not in the view's list.
		/// </summary>
		internal override int GetVisibleSegmentIndex()
		{
			return OwnerView.YAxes.FindIndex(
				delegate(AxisY y)
				{
					return (y == _yAxis);
				}
				);
		}

		internal override string GetSeriesTitle(SeriesBaseXY yAxisObject)
		{
			return "PSAR";
		}

		internal override int GetFirstPointIndex(SeriesBaseXY yAxisObject = null)
		{
			return _shift;
		}

		/// <summary>
		/// Returns an array of Parabolic SAR indicator values.
		/// </summary>
		/// <returns>two dimensional array of values</returns>
		public override double[][] GetIndicatorValues()
		{
			return new double[][] { _parabolicSAR.GetYValues() };
		}

		/// <summary>
		/// Nothing here is null-checked, so this assumes AssignToChart has already run.
		/// </summary>
		internal override void OnRemove()
		{
			// clears all chart objects created by this indicator
			OwnerView.PointLineSeries.Remove(_parabolicSAR);
			_parabolicSAR.Dispose();

			_valueLabel.Close();

			base.OnRemove();
		}

		#endregion




		#region indicator calculations routine

		/// <summary>
		/// Returns PSAR values and sets _shift and indicatorOffset. points is passed to the calculation
		/// unchanged, and len always comes from the original data, even when the input is swapped.
		/// </summary>
		internal double[] GetParabolicSAR(double[] data, double[] points)
		{
			double[] tmp_data = data;
			int len = tmp_data.Length;

			// set Y axis
			_parabolicSAR.AssignYAxisIndex = 0; // main axis
			_valueLabel.SetSelectedYAxis(0);

			// reset offset
			indicatorOffset = 0;

			// check for input values
			if (_source != null)
			{ // from indicator

				double[][] indicatorValues = _source.GetIndicatorValues();
				// limit index value if it is invalid
				if (_seriesIndex < 0 || _seriesIndex + 1 > indicatorValues.Length)
				{
					_seriesIndex = 0;
				}

				tmp_data = indicatorValues[_seriesIndex];

				if (_source is SegmentIndicator)
				{ // indicator is a segment indicator, so Y axis index changes
					// A segment indicator has its own y-axis, so the points and the value label
					// must follow it or they would be drawn against the price scale.
					_parabolicSAR.AssignYAxisIndex = _source.GetVisibleSegmentIndex();
					_valueLabel.SetSelectedYAxis(_source.GetVisibleSegmentIndex());
				}

				// calculate offset
				// if this indicator is displayed in the same axis, but source indicator starts later
				// , then set our offset to that value
				indicatorOffset = _source.indicatorOffset;
			}
			else if (_ohlcField != null)
			{ // from source data

				OhlcData[] data2 = OwnerChart.GetCurrentData();

				switch (_ohlcField)
				{
					case OhlcField.Open:
						{
							tmp_data = OhlcDataRoutines.GetOpenValuesFromOhlcData(data2);
							break;
						}
					case OhlcField.High:
						{
							tmp_data = OhlcDataRoutines.GetHighValuesFromOhlcData(data2);
							break;
						}
					case OhlcField.Low:
						{
							tmp_data = OhlcDataRoutines.GetLowValuesFromOhlcData(data2);
							break;
						}
					case OhlcField.Close:
						{
							tmp_data = OhlcDataRoutines.GetCloseValuesFromOhlcData(data2);
							break;
						}
					case OhlcField.Volume:
						{
							tmp_data = OhlcDataRoutines.GetVolumeValuesFromOhlcData(data2);
							break;
						}
					case OhlcField.OpenInterest:
						{
							tmp_data = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data2);
							break;
						}
				}
			}

			// Example: 100 inputs and 98 results give _shift 2, so the first point sits two bars
			// in.
			double[] psarien = TechnicalAnalysisRoutines.CalculateParabolicSAR(tmp_data, points, AccelerationFactor, MaximumAccelerationFactor);
            if (psarien != null)
            {
                _shift = len - psarien.Length;
            }
            else
            {
                _shift = 2;
            }

			return psarien;
		}

		/// <summary>
		/// Places each point at data[i + _shift + indicatorOffset]; data needs _shift more entries than
		/// values.
		/// </summary>
		internal void SetParabolicSARData(double[] data, double[] values)
		{
			// clear old values
			_parabolicSAR.Clear();

			if (data != null && values != null)
			{
				// create x-values
				double[] xval = new double[values.Length];
				for (int i = 0; i < values.Length; i++)
					xval[i] = data[i + _shift + indicatorOffset];
				// update time
				_parabolicSAR.AddPoints(xval, values, false);

				// update series label color
				_valueLabel.SetValue(values[values.Length - 1]);
			}
			else
			{
				_valueLabel.SetValue(double.MaxValue);
			}

			// notify children items (they may depend on this indicator values)
			foreach (Indicator i in OwnerChart.Indicators)
			{ // trigger update
				// Lets indicators built on PSAR recalculate. Unlike OBV, this does not trigger
				// recalculation forces.
				i.SignalDataChange(this);
			}
		}

		internal override void SetValueLabelStyle(ValueLabelType value)
		{
			_valueLabel.ConfigValueLabelType(value);
		}

		#endregion



		#region public properties

		/// <summary>
		/// Acceleration Factor used in Parabolic SAR calculations, set to 0.02 by default. 
		/// This value is used as initial AF value and as an incremental value.
		/// </summary>
		[Description("Acceleration Factor used in Parabolic SAR calculations, set to 0.02 by default. This value is used as initial AF value and as an incremental value.")]
		[DefaultValue(typeof(Double), "0.02")]
		public double AccelerationFactor
		{
			get { return _accelerationFactor; }
			set
			{
				_accelerationFactor = value;
				if (_parabolicSAR != null)
				{
					// A factor change needs a full data update, not just an appearance update,
					// because it alters the computed values.
					Update(IndicatorUpdateFlags.Data);
				}
			}
		}

		/// <summary>
		/// Maximum Acceleration Factor used in Parabolic SAR calculations, set to 0.2 by default.
		/// AF cannot go above this value.
		/// </summary>
		[Description("Maximum Acceleration Factor used in Parabolic SAR calculations, set to 0.2 by default. AF cannot go above this value.")]
		[DefaultValue(typeof(Double), "0.2")]
		public double MaximumAccelerationFactor
		{
			get { return _maximumAccelerationFactor; }
			set
			{
				_maximumAccelerationFactor = value;
				if (_parabolicSAR != null)
				{
					Update(IndicatorUpdateFlags.Data);
				}
			}
		}

		/// <summary>
		/// The color of the Parabolic SAR points.
		/// </summary>
		[Description("The color of the Parabolic SAR points.")]
		public Color PointColor
		{
			get { return _iColor; }
			set
			{
				_iColor = value;

				if (_parabolicSAR != null)
				{
					Begin_InternalChange(delegate
						{
							_parabolicSAR.PointStyle.Color1 = value;
							_parabolicSAR.LineStyle.Color = value;

							_valueLabel.SetValueLabelStyle(value);
							Update(IndicatorUpdateFlags.Appearance);
						});
				}
			}
		}

		/// <summary>
		/// Gets or sets the size of the Parabolic SAR points.
		/// </summary>
		[Description("Gets or sets the size of the Parabolic SAR points.")]
		[DefaultValue(4d)]
		public double PointSize
		{
			get { return _pointSize; }
			set
			{
				_pointSize = value;

				if (_parabolicSAR != null)
				{
					Begin_InternalChange(delegate
					{
						// The value is converted to float and used for both width and height, so
						// points stay square.
						_parabolicSAR.PointStyle.Width = _parabolicSAR.PointStyle.Height = (float)value;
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

				if (_parabolicSAR != null)
				{
					// Set directly, without updateIndicatorSave or an update call.
					_parabolicSAR.CursorTrackEnabled = value;
				}
			}
		}

		/// <summary>
		/// Parabolic SAR is clipped outside the main segment, and not shown on segment indicators.
		/// </summary>
		[Description("Parabolic SAR is clipped outside the main segment, and not shown on segment indicators.")]
		[DefaultValue(true)]
		public bool LimitYToStackSegment
		{
			get { return _limitYToStackSegment; }
			set
			{
				_limitYToStackSegment = value;

				if (_parabolicSAR != null)
				{
					Begin_InternalChange(delegate
					{
						_parabolicSAR.LimitYToStackSegment = value;
						_valueLabel.SetHidden(value);
						Update(IndicatorUpdateFlags.Appearance);
					});
				}
			}
		}

		#endregion
	}
}
