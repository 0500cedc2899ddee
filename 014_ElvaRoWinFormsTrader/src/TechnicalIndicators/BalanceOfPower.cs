using System;
using System.Collections.Generic;
using System.Drawing;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;
using System.ComponentModel;
using System.Windows.Forms;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
	/// <summary>
	/// A point-line-indicator.
	/// </summary>
	public class BalanceOfPower : SegmentIndicator
	{
		#region MEMBERS
		
		/// <summary>
		/// The serie that the indicator lives in
		/// </summary>
		internal PointLineSeries _ownerSeries;

		/// <summary>
		/// The X-axis that the indicator uses for drawing. It is not the same as used by OwnerSeries, but always the one in View.
		/// </summary>
		internal AxisX _axisX;

		private const string _titleCaption = "BOP";

		/// <summary>
		/// Describes the value axis used for that indicator.
		/// </summary>
		internal ValueLabel _axisHelper;

		/// <summary>
		/// Contains an integer value with the number of time periods used for smoothing the indicator. Used internally
		/// </summary>
		internal int _periodCounts = 14;

		private const MovingAverageType _defaultMovingAverageType = MovingAverageType.SimpleMovingAverage;
		/// <summary>
		/// Contains a Trader.MovingAverageType value determining which moving average is used to smooth the indicator. Used internally
		/// </summary>
		internal MovingAverageType _type = MovingAverageType.SimpleMovingAverage;

		/// <summary>
		/// Contains a Color object with the color of the main line of the Balance of Power. Used internally
		/// </summary>
		internal Color _lineColor = Definitions.AppearanceSettings.IndicatorRed;

		/// <summary>
		/// Contains an double value with the width of the main line of the Balance of Power. Used internally
		/// </summary>
		internal double _lineWidth = 2;

		/// <summary>
		/// Contains a bool value determining if indicator is clipped outside the segment it belongs to. Used internally
		/// </summary>
		internal bool _limitYToStackSegment = true;

		/// <summary>
		/// An integer value keeping track of how many values are in the beginning of a data set were not valid for the indicator formula but were skipped as invalid.
		/// Needed for drawing indicators - they need to make an offset. Styled indicators do not need an offset - every data point should belong to a data point in the target series.
		/// </summary>
		internal int _startIndex;
		#endregion
		
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="BalanceOfPower"/> class.
		/// </summary>
		public BalanceOfPower()
			: base(null, null)
		{
			this.Title = $"Balance of Power";
			this.LineColor = Definitions.AppearanceSettings.IndicatorRed;
		}

		#endregion
		private void InitObjects()
		{
			this._ownerSeries = new PointLineSeries(this._view, this._axisX, this._segmentYAxis);
			this._ownerSeries.LineStyle.Width = LineWidth;
			this._ownerSeries.Title.Text = this.Title;
			this._ownerSeries.Tag = this;
			this._view.PointLineSeries.Add(this._ownerSeries);
			this._ownerSeries.LimitYToStackSegment = LimitYToStackSegment;
			ChartRoutines.UpdateLineAndPointStyle(this._ownerSeries, this.LineWidth, this.LineColor);

			// An initial 0..100 range. FitValueAxes in DrawResults refits it to the data.
			this._segmentYAxis.SetRange(0, 100);

			this._segmentYAxis.Title.Text = this.Title;

			_axisHelper = new ValueLabel(_owner, _axisX, _segmentYAxis);
			_axisHelper.SetValueLabelColor(LineColor);
			_axisHelper.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
			_owner._indicatorPanes.Add(_axisHelper);

			this._objectsConstructed = true;
		}

		internal override void AttachToChart(TradingChart owner)
		{
			base.AttachToChart(owner);

			this._axisX = _owner._xAxis;

			InitObjects();
		}

		internal override void RemoveIndicator()
		{
			this._view.PointLineSeries.Remove(this._ownerSeries);
			_ownerSeries.Dispose();
			_axisHelper.Dispose();

			base.RemoveIndicator();
		}

		internal override string GetCursorTitle(SeriesBaseXY series)
		{
			return this.Title;
		}

		internal override int GetBufferSize(SeriesBaseXY series = null)
		{
			return _startIndex;
		}

		/// <summary>
		/// Gets the calculated values. The outer array has only single element.
		/// </summary>
		public override double[][] GetIndicatorValues()
		{
			// Values are read back from the drawn series rather than stored, so they reflect the
			// last DrawResults and need the owner to be assigned.
			return new[] { _ownerSeries.GetYValues() };
		}

		internal double[] CalculateIndicatorValues(double[] inputOpens, double[] inputHighs, double[] inputLows, double[] inputCloses)
        {
			// Closes are the default input; a source indicator or a selected OHLC field replaces
			// them. Opens, highs and lows always come from the chart arrays.
			double[] inputArray = inputCloses;
			// This is taken before the input is replaced, so the start index stays relative to the
			// chart data.
			int totalCount = inputArray.Length;

			_offset = 0;
			if (_sourceIndicator != null)
			{
				double[][] array = _sourceIndicator.GetIndicatorValues();
				// An out-of-range source index falls back to the first value array of the source
				// indicator.
				if (_sourceIndex < 0 || _sourceIndex + 1 > array.Length)
					_sourceIndex = 0;
				inputArray = array[_sourceIndex];
				// The source indicator's offset is inherited so the line aligns with the line it
				// was drawn against.
				_offset = _sourceIndicator._offset;
			}
			else if (_sourceField.HasValue)
			{
				OhlcData[] data = _owner.GetCurrentData();
				switch (_sourceField)
				{
					case OhlcField.Open:
						inputArray = OhlcDataRoutines.GetOpenValuesFromOhlcData(data);
						break;
					case OhlcField.High:
						inputArray = OhlcDataRoutines.GetHighValuesFromOhlcData(data);
						break;
					case OhlcField.Low:
						inputArray = OhlcDataRoutines.GetLowValuesFromOhlcData(data);
						break;
					case OhlcField.Close:
						inputArray = OhlcDataRoutines.GetCloseValuesFromOhlcData(data);
						break;
					case OhlcField.Volume:
						inputArray = OhlcDataRoutines.GetVolumeValuesFromOhlcData(data);
						break;
					case OhlcField.OpenInterest:
						inputArray = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data);
						break;
				}
			}

			double[] values = TechnicalAnalysisRoutines.CalculateBalanceOfPower(inputOpens, inputHighs, inputLows, inputArray, this._periodCounts, this._type);

			if (values != null)
			{
				// The number of leading points dropped by smoothing. For example, 100 inputs and
				// 87 values give 13.
				this._startIndex = totalCount - values.Length;
			}
			else
			{
				this._startIndex = 0;
			}

			return values;
		}
		/// <summary>
		/// Draws the indicator on a chart.
		/// </summary>
		internal void DrawResults(double[] inputX, double[] inputY)
		{
			// Cleared first so that null input leaves no stale points.
			_ownerSeries.Clear();

			if (inputX != null && inputY != null)
			{
				double[] valuesX = new double[inputY.Length];
				for (int i = 0; i < inputY.Length; ++i)
				{
					// The same bar as in the bar indicator: skipped leading points plus the
					// inherited offset further on.
					valuesX[i] = inputX[i + _startIndex + _offset];
				}

				_ownerSeries.AddPoints(valuesX, inputY, false);

				// The last value drives the axis annotation, so this assumes inputY is non-empty.
				_axisHelper.SetValueLabelPositionAndText(inputY[inputY.Length - 1]);
			}
			else
			{
				_axisHelper.SetValueLabelPositionAndText(double.MaxValue);
			}

			// Indicators that use this one as a source refresh their formula appearance.
			foreach (Indicator i in _owner.Indicators)
				i.OnSourceUpdated(this);

			FitSegmentYAxis();
		}

		internal override void ApplyValueLabelStyle(ValueLabelType type)
		{
			_axisHelper.SetValueLabelType(type);
		}

		#region Properties

		/// <summary>
		/// Gets or sets the number of time periods used for smoothing the indicator.
		/// </summary>
		[Description("The number of time periods used for smoothing the indicator.")]
		[DefaultValue(typeof(int), "14")]
		public int PeriodCount
		{
			get
			{
				return this._periodCounts;
			}

			set
			{
				// Values below 1 are raised to 1.
				if (value < 1)
					value = 1;

				this._periodCounts = value;

				// Before an owner is assigned, the series is null, so only the field is stored.
				if (_ownerSeries != null)
				{
					this.Update(IndicatorUpdateFlags.Data);
				}
			}
		}

		/// <summary>
		/// Gets or sets which moving average is used to smooth the indicator.
		/// </summary>
		[Description("Gets or sets which moving average is used to smooth the indicator.")]
		[DefaultValue(MovingAverageType.SimpleMovingAverage)]
		public MovingAverageType MovingAverageType
		{
			get
			{
				return this._type;
			}

			set
			{
				this._type = value;

				if (_ownerSeries != null)
				{
					this.Update(IndicatorUpdateFlags.Data);
				}
			}
		}

		/// <summary>
		/// Gets or sets the color of the Balance of Power line.
		/// </summary>
		[Description("Gets or sets the color of the Balance of Power line.")]
		public Color LineColor
		{
			get
			{
				return this._lineColor;
			}

			set
			{
				Color color = value;
				this._lineColor = color;

				if (_ownerSeries != null)
				{
					// The series and label are updated on the UI thread. The field is stored
					// immediately on the calling thread.
					ApplyIfConstructed(new Action(() =>
					{
						ChartRoutines.UpdateLineAndPointStyle(this._ownerSeries, this.LineWidth, color);
						_axisHelper.SetValueLabelColor(color);

						this.Update(IndicatorUpdateFlags.Appearance);
					}));
				}
			}
		}

		/// <summary>
		/// Gets or sets the width of the Balance of Power line.
		/// </summary>
		[Description("Gets or sets the width of the Balance of Power line.")]
		[DefaultValue(typeof(double), "2")]
		public double LineWidth
		{
			get
			{
				return this._lineWidth;
			}

			set
			{
				double width = value;
				this._lineWidth = width;

				if (_ownerSeries != null)
				{
					ApplyIfConstructed(new Action(() =>
					{
						ChartRoutines.UpdateLineAndPointStyle(this._ownerSeries, width, this.LineColor);

						this.Update(IndicatorUpdateFlags.Appearance);
					}));
				}
			}
		}

		/// <summary>
		/// Gets or sets if indicator is clipped outside the segment it belongs to.
		/// </summary>
		[Description("Indicator is clipped outside the segment it belongs to.")]
		[DefaultValue(true)]
		public bool LimitYToStackSegment
		{
			get
			{
				return this._limitYToStackSegment;
			}

			set
			{
				this._limitYToStackSegment = value;
				if (_ownerSeries != null)
				{
					ApplyIfConstructed(new Action(() =>
					{
						this._ownerSeries.LimitYToStackSegment = value;
						_axisHelper.SetVisibilityOfYOutofBoundsValue(value);

						this.Update(IndicatorUpdateFlags.Appearance);
					}));
				}
			}
		}
		#endregion
	}
}
