using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
	/// <summary>
	/// An indicator, which uses bar series.
	/// </summary>
	public class AwesomeOscillator : SegmentIndicator, IBarSeries_MACD
	{
		#region MEMBERS

		private const string _titleCaption = "Awesome Oscillator";

		/// <summary>
		/// The X-axis that the indicator uses for drawing. It is not the same as used by OwnerSeries, but always the one in View.
		/// </summary>
		private AxisX _axisX;
		#region View references

		/// <summary>
		/// A series to draw the positive bars. Null until LivePanel has been assigned.
		/// </summary>
		internal LineCollection _uplines;

		/// <summary>
		/// A series to draw the negative bars. Null until LivePanel has been assigned.
		/// </summary>
		internal LineCollection _downlines;

		/// <summary>
		/// Series statistics for the bar series.
		/// </summary>
		internal VerticalBarsStat _stat;

		/// <summary>
		/// Stores references between the bar positions, their values and the line collections drawing them.
		/// </summary>
		internal LineCollectionData _srcMap;

		/// <summary>
		/// A series to draw the bars. Null until LivePanel has been assigned.
		/// </summary>
		private BarSeries _barSeries;

		/// <summary>
		/// Describes the value axis used for that indicator.
		/// </summary>
		internal ValueLabel _axisHelper;
		#endregion
		/// <summary>
		/// Values calculated by the indicator need to be stored for later use.
		/// </summary>
		internal double[] _values;

		/// <summary>
		/// An integer value keeping track of how many values are in the beginning of a data set were not valid for the indicator formula but were skipped as invalid.
		/// Needed for drawing indicators - they need to make an offset. Styled indicators do not need an offset - every data point should belong to a data point in the target series.
		/// </summary>
		internal int _startIndex;

		/// <summary>
		/// Contains an integer value with the number of short-term periods in the Awesome Oscillator calculations. Used internally
		/// </summary>
		internal int _periodCountShort = 5;

		/// <summary>
		/// Contains an integer value with the number of long-term periods in the Awesome Oscillator calculations. Used internally
		/// </summary>
		internal int _periodCountLong = 34;

		/// <summary>
		/// Contains a Color object with the color of the bar, when its value is higher that the previous bar. Used internally
		/// </summary>
		internal Color _colorPositive = Definitions.AppearanceSettings.CandleUpColor;

		/// <summary>
		/// Contains a Color object with the color of the bar, when its value is lower that the previous bar. Used internally
		/// </summary>
		internal Color _colorNegative = Definitions.AppearanceSettings.CandleDownColor;

		/// <summary>
		/// Contains a bool value determining if indicator is clipped outside the segment it belongs to. Used internally
		/// </summary>
		internal bool _limitYToStackSegment = true;
		#endregion
		
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="AwesomeOscillator"/> class.
		/// </summary>
		public AwesomeOscillator()
			: base(null, null)
		{
			this.Title = $"Awesome Oscillator";
			this.ColorUp = Definitions.AppearanceSettings.CandleUpColor;
			this.ColorDown = Definitions.AppearanceSettings.CandleDownColor;
		}

		#endregion
		private void InitObjects()
		{
			this._uplines = new LineCollection(this._view, this._axisX, this._segmentYAxis);
			this._uplines.Tag = this;
			this._uplines.Highlight = ElvaRo.WinForms.Charting.Highlight.Off;
			this._uplines.LineStyle.Color = this.ColorUp;
			this._uplines.Title.Text = this.Title;
			this._uplines.AllowUserInteraction = false;
			this._uplines.LimitYToStackSegment = this.LimitYToStackSegment;
			this._view.LineCollections.Add(this._uplines);

			this._downlines = new LineCollection(this._view, this._axisX, this._segmentYAxis);
			this._downlines.Tag = this;
			this._downlines.Highlight = ElvaRo.WinForms.Charting.Highlight.Off;
			this._downlines.LineStyle.Color = this.ColorDown;
			this._downlines.Title.Text = this.Title;
			this._downlines.AllowUserInteraction = false;
			this._downlines.LimitYToStackSegment = this.LimitYToStackSegment;
			this._view.LineCollections.Add(this._downlines);

			this._segmentYAxis.Title.Text = this.Title;

			this._barSeries = new BarSeries(this._view, this._axisX, this._segmentYAxis);
			this._barSeries.Fill.Style = RectFillStyle.ColorOnly;
			this._barSeries.Fill.GradientFill = ElvaRo.WinForms.Charting.GradientFill.Solid;
			this._barSeries.AllowUserInteraction = false;
			this._view.BarSeries.Add(this._barSeries);

			this._axisHelper = new ValueLabel(this._owner, this._axisX, this._segmentYAxis);
			this._axisHelper.SetValueLabelColor(this.ColorUp);
			this._axisHelper.SetVisibilityOfYOutofBoundsValue(this.LimitYToStackSegment);
			_owner._indicatorPanes.Add(this._axisHelper);

			this._objectsConstructed = true;
		}

		internal override void RemoveIndicator()
		{
			this._view.LineCollections.Remove(this._uplines);
			this._uplines.Dispose();
			this._view.LineCollections.Remove(this._downlines);
			this._downlines.Dispose();

			this._view.BarSeries.Remove(this._barSeries);
			this._barSeries.Dispose();

			_axisHelper.Dispose();

			base.RemoveIndicator();
		}

		internal override void AttachToChart(TradingChart owner)
		{
			base.AttachToChart(owner);
			this._axisX = _owner._xAxis;

			InitObjects();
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
			return new[] { _values };
		}

		internal double[] CalculateIndicatorValues(double[] inputLows, double[] inputHighs)
		{
			double[] inputArray = inputLows;
			// The low prices are the default input; a source indicator or a selected OHLC field
			// replaces them, while the highs always come from inputHighs. totallCount is taken
			// before replacement, so start indexes stay relative to the chart data.
			int totallCount = inputArray.Length;

			_offset = 0;
			if (_sourceIndicator != null)
			{
				double[][] array = _sourceIndicator.GetIndicatorValues();
				// An out-of-range source index falls back to the first value array of the source
				// indicator. For example, index 3 against a two-array source becomes 0.
				if (_sourceIndex < 0 || _sourceIndex + 1 > array.Length)
					_sourceIndex = 0;
				inputArray = array[_sourceIndex];
				// The source indicator's own offset is inherited, so bars line up with the bars it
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
			
			this._values = TechnicalAnalysisRoutines.CalculateAwesomeOscillator(inputArray, inputHighs, this._periodCountShort, this._periodCountLong);

			if (_values != null)
			{
				// The result is shorter than the input by the points the formula could not use.
				// For example, 100 input points and 67 values give a start index of 33, and
				// drawing takes every X that many bars further on.
				this._startIndex = totallCount - _values.Length;
			}
			else
			{
				this._startIndex = 0;
			}

			return _values;
		}

		/// <summary>
		/// Draws the indicator on a chart.
		/// </summary>
		internal void DrawResults(double[] colX, double[] colHighs)
		{
			// Both collections are emptied first, so null input leaves no stale bars from a
			// previous calculation.
			this._uplines.Lines = new SegmentLine[0];
			this._downlines.Lines = new SegmentLine[0];

			if (colX != null && colHighs != null)
			{
				double[] valuesX = new double[colHighs.Length];
				for (int i = 0; i < colHighs.Length; ++i)
				{
					// Each X is that of the bar past the skipped leading points plus any offset
					// inherited from a source indicator. For example, with a start index of 33
					// and an offset of 0, the first bar sits at colX[33].
					valuesX[i] = colX[i + _startIndex + _offset];
				}

				int pointCount = valuesX.Length;

				// This assumes colHighs is non-empty. An empty array fails here because there is
				// no last element.
				this._stat.FirstX = valuesX[0];
				this._stat.LastX = valuesX[pointCount - 1];
				this._stat.Count = pointCount;

				_srcMap = new LineCollectionData()
				{
					xValues = valuesX,
					yValues = colHighs,
					lineCollections = new LineCollection[colHighs.Length],
				};

				SegmentLine[] lines = ChartRoutines.MakeLineCollectionVerticalBars(0, valuesX, colHighs);
				List<SegmentLine> linesP = new List<SegmentLine>();
				// The first bar has no predecessor to compare with, so it always counts as rising.
				linesP.Add(lines[0]);
				_srcMap.lineCollections[0] = _uplines;
				List<SegmentLine> linesN = new List<SegmentLine>();

				for (int i = 1; i < valuesX.Length; ++i)
				{
					// An equal value counts as rising, so flat runs are drawn in the up colour.
					if (colHighs[i] >= colHighs[i - 1])
					{
						linesP.Add(lines[i]);
						_srcMap.lineCollections[i] = _uplines;
					}
					else
					{
						linesN.Add(lines[i]);
						_srcMap.lineCollections[i] = _downlines;
					}

					// The axis label takes the colour of the last bar. This runs only inside the
					// loop, so a single-bar series keeps its previous label colour.
					if (i == valuesX.Length - 1)
					{
						if (colHighs[i] >= colHighs[i - 1])
						{
							_axisHelper.SetValueLabelColor(ColorUp);
						}
						else
						{
							_axisHelper.SetValueLabelColor(ColorDown);
						}
					}
				}

				this._uplines.Lines = linesP.ToArray();
				this._downlines.Lines = linesN.ToArray();

				_axisHelper.SetValueLabelPositionAndText(colHighs[colHighs.Length - 1]);

				this.Update(IndicatorUpdateFlags.Appearance);
			}
			else
			{
				// double.MaxValue is passed when there is nothing to draw, in place of a real last
				// value.
				_axisHelper.SetValueLabelPositionAndText(double.MaxValue);
			}

			// Other indicators may take this one as their source, so each one is asked to refresh
			// its formula appearance.
			foreach (Indicator i in _owner.Indicators)
				i.OnSourceUpdated(this);

			bool flag;
			this._segmentYAxis.Fit(0, out flag, false, false);
		}

		float IBarSeries_MACD.GetCorrentWidth()
		{
			float lineBarWidth = 10;

			if (this._stat.Count > 1)
			{
				// The bar width is the pixel distance between the first and last bars divided by
				// the number of gaps. For example, bars spanning 400 px over 51 points give
				// floor(400 / 50) = 8.
				lineBarWidth = (float)Math.Floor((double)(this._axisX.ValueToCoord(this._stat.LastX, true) - this._axisX.ValueToCoord(this._stat.FirstX, true)) / (this._stat.Count - 1));
			}

			// The width is clamped to the range 1..10. Any width above 1 loses half a pixel, which
			// leaves a gap between neighbouring bars; for example, 8 becomes 7.5.
			if (lineBarWidth > 10)
			{
				lineBarWidth = 10;
			}

			if (lineBarWidth < 1)
			{
				lineBarWidth = 1;
			}
			else
			{
				lineBarWidth = lineBarWidth - 0.5f;
			}

			return lineBarWidth;
		}

		void IBarSeries_MACD.SetLineWidth(float lineWidth)
		{
			// Floor and then minus half a pixel, matching the gap rule in GetRecommendedBarWidth.
			this._uplines.LineStyle.Width = Math.Floor(lineWidth) - 0.5;
			this._downlines.LineStyle.Width = Math.Floor(lineWidth) - 0.5;
		}

		void IBarSeries_MACD.SetTitle(Color color, string title)
		{
			this._barSeries.Fill.Color = color;
			this._barSeries.Title.Text = title;
		}

		bool IBarSeries_MACD.IsActive()
		{
			return true;
		}

		LineCollectionData IBarSeries_MACD.GetVerticalBarsData()
		{
			return this._srcMap;
		}

		internal override void ApplyValueLabelStyle(ValueLabelType type)
		{
			_axisHelper.SetValueLabelType(type);
		}
		#region Properties

		/// <summary>
		/// Gets or sets the number of short-term periods in the Awesome Oscillator calculations, set to 5 periods by default.
		/// </summary>
		[Description("The number of short-term periods in the Awesome Oscillator calculations, set to 5 periods by default.")]
		[DefaultValue(typeof(int), "5")]
		public int PeriodCountShort
		{
			get
			{
				return this._periodCountShort;
			}

			set
			{
				// Values below 1 are raised to 1 and not rejected.
				if (value < 1)
					value = 1;

				this._periodCountShort = value;

				// Before an owner is assigned, the line collections are null, so only the field is
				// stored and nothing recalculates.
				if (_uplines != null && _downlines != null)
				{
					this.Update(IndicatorUpdateFlags.Data);
				}
			}
		}

		/// <summary>
		/// Gets or sets the number of long-term periods in the Awesome Oscillator calculations, set to 34 periods by default.
		/// </summary>
		[Description("The number of long-term periods in the Awesome Oscillator calculations, set to 34 periods by default.")]
		[DefaultValue(typeof(int), "34")]
		public int PeriodCountLong
		{
			get
			{
				return this._periodCountLong;
			}

			set
			{
				if (value < 1)
					value = 1;

				this._periodCountLong = value;

				if (_uplines != null && _downlines != null)
				{
					this.Update(IndicatorUpdateFlags.Data);
				}
			}
		}
		/// <summary>
		/// Gets or sets the color of the bar, when its value is higher that the previous bar.
		/// </summary>
		[Description("Gets or sets the color of the bar, when its value is higher that the previous bar.")]
		public Color ColorUp
		{
			get
			{
				return this._colorPositive;
			}

			set
			{
				Color color = value;
				// The label follows the new colour only while the value line still shows the old
				// up colour. This keeps the label in step with the current bar direction.
				if (this._axisHelper != null && this._axisHelper.valueLine.LineStyle.Color == this._colorPositive)
				{
					this._axisHelper.SetValueLabelColor(color);
				}
				this._colorPositive = color;

				if (this._uplines != null)
				{
					// The drawing objects are changed on the UI thread. The field itself has
					// already been stored on the calling thread.
					ApplyIfConstructed(new Action(() =>
					{
						this._uplines.LineStyle.Color = color;

						this.Update(IndicatorUpdateFlags.Appearance);
					}));
				}
			}
		}

		/// <summary>
		/// Gets or sets the color of the bar, when its value is lower that the previous bar.
		/// </summary>
		[Description("Gets or sets the color of the bar, when its value is lower that the previous bar.")]
		public Color ColorDown
		{
			get
			{
				return this._colorNegative;
			}

			set
			{
				Color color = value;
				// This is the same rule as ColorUp: the label is recoloured only if it currently
				// shows the down colour.
				if (this._axisHelper != null && this._axisHelper.valueLine.LineStyle.Color == this._colorNegative)
				{
					this._axisHelper.SetValueLabelColor(color);
				}
				this._colorNegative = color;

				if (this._downlines != null)
				{
					ApplyIfConstructed(new Action(() =>
					{
						this._downlines.LineStyle.Color = color;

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
				if (_uplines != null && _downlines != null)
				{
					ApplyIfConstructed(new Action(() =>
					{
						// Both bar collections and the axis helper are kept at the same clipping
						// setting.
						this._uplines.LimitYToStackSegment = this._downlines.LimitYToStackSegment = value;
						this._axisHelper.SetVisibilityOfYOutofBoundsValue(value);

						this.Update(IndicatorUpdateFlags.Appearance);
					}));
				}
			}
		}
		#endregion
	}
}
