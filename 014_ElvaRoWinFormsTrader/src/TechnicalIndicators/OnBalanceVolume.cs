using System;
using System.Drawing;
using System.ComponentModel;
using ElvaRo.WinForms.Trader;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
	/// <summary>
	/// Represents the On-Balance Volume (OBV) technical indicator.
	/// Can be displayed only as a segment indicator.
	/// </summary>
	public class OnBalanceVolume : SegmentIndicator
	{

		#region fields


		/// <summary>
		/// Holds the computed OBV values; stays null until AssignToChart runs, so property setters
		/// check it before touching the chart.
		/// </summary>
		internal PointLineSeries _obvLine;

		internal AxisX _xAxis;

		internal ValueLabel _valueLabel;

		/// <summary>
		/// Number of leading input points that have no OBV value, so the line starts this many x
		/// positions to the right.
		/// </summary>
		internal int _shift;

		private const String defaultTitle = "OBV";
		internal Color _lineColor = Definitions.AppearanceSettings.IndicatorCyan;
		internal double _lineWidth = 2;
		internal bool _limitYToStackSegment = true;

		#endregion


		#region constructors

		/// <summary>
		/// Constructs On-Balance Volume indicator.
		/// Can be displayed only as a segment indicator.
		/// </summary>
		public OnBalanceVolume()
			: base(null, null)
		{
			Title = "OBV";

			LineColor = Definitions.AppearanceSettings.IndicatorCyan;
		}

		#endregion



		#region methods

		/// <summary>
		/// Builds the series and value label once the chart is known; needs _view, _yAxis and
		/// _owner from the base AssignToChart.
		/// </summary>
		private void constructObjects()
		{
			_obvLine = new PointLineSeries(_view, _xAxis, _segmentYAxis);
			_obvLine.Title.Text = Title;
			_obvLine.Tag = this; // assign reference to this indicator

			// add to chart collections
			_view.PointLineSeries.Add(_obvLine);

			// other params
			_obvLine.LimitYToStackSegment = LimitYToStackSegment; // must be done after adding to the chart
			ChartRoutines.UpdateLineAndPointStyle(_obvLine, LineWidth, LineColor);

			// other params
			_segmentYAxis.Title.Text = Title;
			_segmentYAxis.AutoFormatLabels = false; // prevents y-axis labels to be updated while motion
			// The handler is attached here and detached in ClearIndicator; both must use the same
			// method so the removal matches.
			_segmentYAxis.RangeChanged += new AxisBase.RangeChangedEventHandler(_yAxis_RangeChanged);

			// colorful y-axis label
			_valueLabel = new ValueLabel(_owner, _xAxis, _segmentYAxis);
			_valueLabel.SetValueLabelColor(LineColor);
			_valueLabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
			// add to list of valueLabel indicators
			_owner._indicatorPanes.Add(_valueLabel);

			// Marks that chart objects exist, so later updates can reach the series and label.
			_objectsConstructed = true;
		}

		/// <summary>
		/// The base call must run first because constructObjects uses the owner, view and axis it
		/// sets.
		/// </summary>
		internal override void AttachToChart(TradingChart chart)
		{
			base.AttachToChart(chart);
			_xAxis = _owner._xAxis;
			constructObjects();
		}


		internal override void RemoveIndicator()
		{
			// Detached first so no range event reaches this indicator while its series is being
			// removed.
			_segmentYAxis.RangeChanged -= new AxisBase.RangeChangedEventHandler(_yAxis_RangeChanged);

			// clears all chart objects created by this indicator
			if (_obvLine != null)
			{
				_view.PointLineSeries.Remove(_obvLine);
				_obvLine.Dispose();
			}

			// Unlike the line above, the label is not null-checked, so this assumes AssignToChart
			// has already run.
			_valueLabel.Dispose();

			base.RemoveIndicator();
		}


		internal override string GetCursorTitle(SeriesBaseXY yAxisObject)
		{
			return Title;
		}

		internal override int GetBufferSize(SeriesBaseXY yAxisObject = null)
		{
			return _shift;
		}

		/// <summary>
		/// Returns an array of On-Balance Volume indicator values.
		/// </summary>
		/// <returns>two dimensional array of values</returns>
		public override double[][] GetIndicatorValues()
		{
			return new double[][] { _obvLine.GetYValues() };
		}

		#endregion




		#region event handlers

		/// <summary>
		/// When the axis range changes, the label format is recomputed; if it differs, this frame
		/// is skipped and the new format is applied.
		/// </summary>
		private void _yAxis_RangeChanged(Object sender, RangeChangedEventArgs e)
		{
			string labelsFormat = ChartRoutines.GetABCSuffix(e.Axis);
			if (e.Axis.GetLabelsFormat() != labelsFormat)
			{
				e.CancelRendering = true;
				e.Axis.LabelsNumberFormat = labelsFormat;
			}
		}

		#endregion



		#region indicator calculation routine

		/// <summary>
		/// Returns OBV for the chosen input and sets _shift and _offset for indicator_update. len
		/// is taken from the original close series before the input is swapped.
		/// </summary>
		internal double[] indicator_calculate(double[] closeData, double[] volumeData)
		{
			int len = closeData.Length;

			// reset offset
			_offset = 0;

			// check for input values
			if (_sourceIndicator != null)
			{ // from indicator

				double[][] indicatorValues = _sourceIndicator.GetIndicatorValues();
				// limit index value if it is invalid
				if (_sourceIndex < 0 || _sourceIndex + 1 > indicatorValues.Length)
				{
					// An out-of-range index falls back to the first output of the source
					// indicator.
					_sourceIndex = 0;
				}

				closeData = indicatorValues[_sourceIndex];

				// calculate offset
				// if this indicator is displayed in the same axis, but source indicator starts later
				// , then set our offset to that value
				_offset = _sourceIndicator._offset;
			}
			else if (_sourceField != null)
			{ // from source data

				OhlcData[] data = _owner.GetCurrentData();

				switch (_sourceField)
				{
					case OhlcField.Open:
						{
							closeData = OhlcDataRoutines.GetOpenValuesFromOhlcData(data);
							break;
						}
					case OhlcField.High:
						{
							closeData = OhlcDataRoutines.GetHighValuesFromOhlcData(data);
							break;
						}
					case OhlcField.Low:
						{
							closeData = OhlcDataRoutines.GetLowValuesFromOhlcData(data);
							break;
						}
					case OhlcField.Close:
						{
							closeData = OhlcDataRoutines.GetCloseValuesFromOhlcData(data);
							break;
						}
					case OhlcField.Volume:
						{
							closeData = OhlcDataRoutines.GetVolumeValuesFromOhlcData(data);
							break;
						}
					case OhlcField.OpenInterest:
						{
							closeData = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data);
							break;
						}
				}
			}

			// Example: 100 closes and 99 OBV values give a shift of 1; a null result sets the
			// shift to 0.
			double[] obvien = TechnicalAnalysisRoutines.CalculateOnBalanceVolume(closeData, volumeData, 0f);

            if (obvien != null)
            {
                _shift = len - obvien.Length;
            }
            else
            {
                _shift = 0;
            }

			return obvien;
		}

		/// <summary>
		/// closeData supplies base x positions, so it needs at least as many entries as values.
		/// Each point is placed at closeData[i] + _shift + _offset.
		/// </summary>
		internal void indicator_update(double[] closeData, double[] values)
		{
			// clear old values
			_obvLine.Clear();

			if (closeData != null && values != null)
			{
				// create x-values
				double[] xval = new double[values.Length];
				for (int i = 0; i < values.Length; i++)
					xval[i] = closeData[i] + _shift + _offset;
				// update time
				_obvLine.AddPoints(xval, values, false);

				// update series label color
				_valueLabel.SetValueLabelPositionAndText(values[values.Length - 1]);
			}
			else
			{
				// With no data, the label gets double.MaxValue as its value in place of a real
				// last value.
				_valueLabel.SetValueLabelPositionAndText(double.MaxValue);
			}

			// notify children items (they may depend on this indicator values)
			foreach (Indicator i in _owner.Indicators)
			{ // trigger update
				// Every indicator on the chart is notified, so ones built on OBV can recalculate
				// from the new values.
				i.OnSourceUpdated(this);
			}

			// trigger recalculation forces
			FitSegmentYAxis();
		}

		internal override void ApplyValueLabelStyle(ValueLabelType value)
		{
			_valueLabel.SetValueLabelType(value);
		}

		#endregion



		#region public properties

		/// <summary>
		/// Gets or sets the color of the On-Balance Volume line.
		/// </summary>
		[Description("Gets or sets the color of the On-Balance Volume line.")]
		public Color LineColor
		{
			get { return _lineColor; }
			set
			{
				_lineColor = value;

				if (_obvLine != null)
				{
					// Style changes go through updateIndicatorSave and then an appearance-only
					// update, so no recalculation runs.
					ApplyIfConstructed(delegate
						{
							ChartRoutines.UpdateLineAndPointStyle(_obvLine, this.LineWidth, value);
							_valueLabel.SetValueLabelColor(value);

							Update(IndicatorUpdateFlags.Appearance);
						});
				}
			}
		}

		/// <summary>
		/// Gets or sets the width of the On-Balance Volume line.
		/// </summary>
		[Description("Gets or sets the width of the On-Balance Volume line.")]
		[DefaultValue(typeof(Double), "2")]
		public double LineWidth
		{
			get { return _lineWidth; }
			set
			{
				_lineWidth = value;
				if (_obvLine != null)
				{
					ApplyIfConstructed(delegate
					{
						ChartRoutines.UpdateLineAndPointStyle(_obvLine, value, this.LineColor);
						Update(IndicatorUpdateFlags.Appearance);
					});
				}
			}
		}

		/// <summary>
		/// Indicator is clipped outside the segment it belongs to.
		/// </summary>
		[Description("Indicator is clipped outside the segment it belongs to.")]
		[DefaultValue(true)]
		public bool LimitYToStackSegment
		{
			get { return _limitYToStackSegment; }
			set
			{
				_limitYToStackSegment = value;

				if (_obvLine != null)
				{
					ApplyIfConstructed(delegate
					{
						_obvLine.LimitYToStackSegment = value;
						_valueLabel.SetVisibilityOfYOutofBoundsValue(value);
						Update(IndicatorUpdateFlags.Appearance);
					});
				}
			}
		}


		#endregion
	}

}
