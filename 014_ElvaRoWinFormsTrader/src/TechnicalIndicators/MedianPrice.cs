using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
	#region Median Price
	/// <summary>
	/// Overlay indicator drawn on the price y-axis chosen by the owner chart; it is removed by
	/// right-clicking its line and confirming.
	/// </summary>
	public class MedianPrice : Indicator
	{
		#region Class members

		// Series of the indicator
		internal PointLineSeries _series;
		/// <summary>
		/// ValueLabel that shows the latest indicator value; it is set to double.MaxValue when there is
		/// nothing to show.
		/// </summary>
		internal ValueLabel _indicatorLevel;

		// Offset of the values of this indicator from the first value in the chart
		internal int _drawStartIndex;

		private const double _defaultLineWidth = 2;

		protected AxisX _xAxis;
		protected AxisY _yAxis;

		// The color of the line in the indicator
		internal Color _lineColor = Definitions.AppearanceSettings.OverlayPale;

		// The width of the line in the indicator
		internal double _lineWidth = _defaultLineWidth;
		
		/// <summary>
		/// Copied into the series CursorTrackEnabled when the series is built, and re-applied
		/// through the queued action whenever the property is set.
		/// </summary>
		internal bool _trackIndicator = true;
		/// <summary>
		/// Starts at true, the DefaultValue the LimitYToStackSegment property declares.
		/// </summary>
		internal bool _limitYToStackSegment = true;
		#endregion

		#region MedianPrice()
		/// <summary>
		/// Creates a new Median Price Indicator object and adds it to the chart
		/// </summary>
		public MedianPrice()
			: base(null, null)
		{
			// Goes through the property so the colour is stored; _series is still null, so no
			// chart update is queued yet.
			LineColor = Definitions.AppearanceSettings.OverlayPale;
			Title = "MedianPrice";
		}
		#endregion

		#region Construct()
		// Initializes contruction
		internal override void AttachToChart(TradingChart owner)
		{
            base.AttachToChart(owner);

			_xAxis = _owner._xAxis;
			// The y-axis is chosen by the owner, so this indicator can be placed on whichever axis
			// the chart assigns.
			_yAxis = _owner.GetIndicatorOwner(this);

			// Needs _owner, _view and both axes set first, because the series and the level are
			// created on those axes.
			ConstructObjects();
		}

		// Constructs the objects of the indicator
		private void ConstructObjects()
		{
            _series = new PointLineSeries(_view, _xAxis, _yAxis);
			_series.Tag = this;
			// User interaction must stay enabled or the MouseDown handler that removes the
			// indicator never fires.
			_series.AllowUserInteraction = true;
			_series.Highlight = Highlight.None;
			_series.MouseDown += new MouseEventHandler(OnSeriesMouseDown);

			_series.CursorTrackEnabled = TrackIndicator;
			_series.LimitYToStackSegment = LimitYToStackSegment;
			_view.PointLineSeries.Add(_series);

            ChartRoutines.UpdateLineAndPointStyle(_series, LineWidth, LineColor);
            
            _indicatorLevel = new ValueLabel(_owner, _xAxis, _yAxis);
            _indicatorLevel.SetValueLabelColor(LineColor);
            _indicatorLevel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_indicatorLevel);

            // Set last, so the flag is only true once the series and the level exist and have been
            // registered.
            _objectsConstructed = true;
		}

		// Asks for confirmation and removes the indicator on right click
		private void OnSeriesMouseDown(object sender, MouseEventArgs e)
		{
			// Only a right click followed by Yes removes the indicator; any other button or answer
			// leaves it in place.
			if (e.Button == MouseButtons.Right
				&& MessageBox.Show("Do you want to remove " + Title + " from the chart?", Title, MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				RemoveIndicator();
			}
		}
		#endregion

		#region Implementation of abstract methods

		internal override int GetYAxisIndex()
		{
			// Returns -1 when _yAxis is no longer in the view's axis list.
			return _view.YAxes.FindIndex(delegate(AxisY axis) { return axis == _yAxis; });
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

		// Deletes the objects of the Median Price
		internal override void RemoveIndicator()
		{
			_view.PointLineSeries.Remove(_series);
			_series.Dispose();
			// The series is removed and disposed before the level, and the base cleanup runs last.
			_indicatorLevel.Dispose();

			base.RemoveIndicator();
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
		internal double[] Calculate(double[] sourceValues, double[] rawValues)
		{
			double[] values = sourceValues;
			int allValuesCount = values.Length;

			// Resets to axis 0 on every run, so a source that is no longer a segment indicator
			// does not keep the previous assignment.
			_series.AssignYAxisIndex = 0;
			_indicatorLevel.SetAxis(0);

			_offset = 0;

			if (_sourceIndicator != null)
			{
				double[][] source = _sourceIndicator.GetIndicatorValues();
				// A source index outside the source's arrays falls back to 0. An empty source
				// array would still fail on the next line.
				if (_sourceIndex < 0 || _sourceIndex + 1 > source.Length)
					_sourceIndex = 0;

				values = source[_sourceIndex];

                if (_sourceIndicator is SegmentIndicator)
                {
                    // A segment source lives on its own y-axis, so the line and the level move
                    // onto that axis to share its scale.
                    _series.AssignYAxisIndex = _sourceIndicator.GetYAxisIndex();
                    _indicatorLevel.SetAxis(_sourceIndicator.GetYAxisIndex());
                }

                // Carries over the source's x shift so that chained indicators stay aligned with
                // the bars.
                _offset = _sourceIndicator._offset;
			}
			else if (_sourceField != null)
			{
				// When no switch case matches, values keeps sourceValues.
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

			double[] Indicator = TechnicalAnalysisRoutines.CalculateMedianPrice(values, rawValues);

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
					// calculatedValues holds the bars' x positions; each value takes the x of its
					// bar, the draw start plus the source offset further on. For example, value 3
					// with draw start 10 and offset 2 takes bar 15's x.
					range[index] = calculatedValues[index + _drawStartIndex + _offset];
				}

				_series.AddPoints(range, rawValues, false);
				// The label tracks the last point. calculatedValues must hold the draw start and
				// the offset more entries than rawValues.
				_indicatorLevel.SetValueLabelPositionAndText(rawValues[rawValues.Length - 1]);
			}
			else
				_indicatorLevel.SetValueLabelPositionAndText(double.MaxValue);

            // Indicators that use this one as their source are queued to update, so they recompute
            // from the new values.
            foreach(Indicator ind in _owner.Indicators)
                ind.OnSourceUpdated(this);
		}
        #endregion
		internal override void ApplyValueLabelStyle(ValueLabelType Type)
        {
            _indicatorLevel.SetValueLabelType(Type);
        }

		#region Public properties

		#region LineColor

		/// <summary>
		/// Gets or sets the color of the Median Price line
		/// </summary>
		[Description("The color of the Median Price line.")]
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
                            // The new value is passed in directly, because the delegate may run
                            // later, after other property changes.
                            ChartRoutines.UpdateLineAndPointStyle(_series, LineWidth, value);
                            _indicatorLevel.SetValueLabelColor(value);

							Update(IndicatorUpdateFlags.Appearance);
						});
			}
		}

		/// <summary>
		/// Gets or sets the width of the Median Price line
		/// </summary>
		[DefaultValue(2d)]
		[Description("The width of the Median Price line.")]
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
							// Passes the current LineColor with the new width so the colour is not
							// lost when the style is reapplied.
							ChartRoutines.UpdateLineAndPointStyle(_series, value, LineColor);

							Update(IndicatorUpdateFlags.Appearance);
						});
			}
		}
		#endregion
		#region TrackIndicator
        /// <summary>
        /// Gets or sets if Data Cursor should track this indicator
        /// </summary>
        [DefaultValue(true)]
        [Description("Allow Data Cursor to track this indicator.")]
        public bool TrackIndicator
        {
            get { return _trackIndicator; }
            set
            {
                _trackIndicator = value;
                if (_series != null)
                    ApplyIfConstructed(
                        delegate
                        {
                            _series.CursorTrackEnabled = value;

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
		[Description("Median Price line is clipped outside the main segment, and not shown on segment indicators.")]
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
							// Keeps the series clipping and the level clipping in step; leaving
							// one out would let them disagree.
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
