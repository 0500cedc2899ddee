/*
 * Custom segment indicator made of one point line and two vertical-bar histograms on the segment's
 * own Y axis, each paired with a value label for its latest value. AttachToChart takes the chart's
 * X axis and then ConstructObjects creates the series and labels and registers them, so AddLine,
 * AddHistogram, SetData and the setters that touch series all rely on attachment. AddLine and
 * AddHistogram sort the caller's dates together with their values, map each date to a chart X
 * coordinate (continuing past either end of the bar data in whole units), and keep the sorted
 * dates for MapIndicatorValue. When both histograms hold bars and stacking is on, first-histogram
 * bars are lifted by the height of a same-sign second-histogram bar at the same X.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;

using ElvaRo.WinForms.Trader.Routines;
using System.ComponentModel;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
	/// Two histrograms and a line IndicatorMACD.
	/// </summary>
    public class TwoHistogramsAndLine : SegmentIndicator
    {
		internal int _correctAlignmentOffset;

		// axis
		AxisX _xAxis;

		// View objects
        PointLineSeries indicatorLine;

        /// <summary>
        /// Each line is one bar running from AY to BY. GetIndicatorValues reads BY as the bar's
        /// value, and stacking shifts both ends of a bar.
        /// </summary>
        LineCollection histogramValues1;
        LineCollection histogramValues2;

		/// <summary>
		/// Labels for the latest line value and the latest value of each histogram; they start
		/// hidden and are shown by AddLine and AddHistogram.
		/// </summary>
		internal ValueLabel helperValues;
        internal ValueLabel helperHistogramValues1;
        internal ValueLabel helperHistogramValues2;

		// XValues
		internal DateTime[] indicatorLineXValues;
		/// <summary>
		/// Sorted dates as stored by AddHistogram, indexed by bar position in MapIndicatorValue.
		/// </summary>
		internal DateTime[] histogramXValuesV1;
		internal DateTime[] histogramXValuesV2;

		// Defaults
		private const string DEFAULT_TITLE = "Custom Indicator";

        /// <summary>
        /// Backing fields; the setters always store here, but push changes to the series only once
        /// they exist.
        /// </summary>
        internal double _lineWidth = 2.0;
        internal Color _lineColor = Definitions.AppearanceSettings.LineSeriesColor;

        internal string _lineSeriesTitle = "Signal";

        internal double _histogramWidth1 = 1;
        internal double _histogramWidth2 = 1;

        internal Color _histogramColor1 = Definitions.AppearanceSettings.MacdHistogramPositiveStrong;
        internal Color _histogramColor2 = Definitions.AppearanceSettings.MacdHistogramNegativeStrong;

        internal string _histogramTitle1 = "MACD";
        internal string _histogramTitle2 = "Difference";

        internal bool _histogramsStacked = true;

        internal bool _limitYToStackSegment = true;


        /// <summary>
        /// Initializes a new instance of the <see cref="TwoHistogramsAndLine"/> class.
        /// </summary>
        public TwoHistogramsAndLine() : base(null, null)
        {
            // The series are still null at this point, so these setters only store the values,
            // which ConstructObjects then applies.
            Title = DEFAULT_TITLE;

            LineColor = Definitions.AppearanceSettings.LineSeriesColor;
            HistogramColor1 = Definitions.AppearanceSettings.MacdHistogramPositiveStrong;
            HistogramColor2 = Definitions.AppearanceSettings.MacdHistogramNegativeStrong;
        }


		private void ConstructObjects()
		{
			// Uses _xAxis, which AttachToChart sets just before calling this method.
			indicatorLine = new PointLineSeries(_view, _xAxis, _segmentYAxis);
			indicatorLine.Tag = this;
			indicatorLine.Title.Text = LineSeriesTitle;
            indicatorLine.Highlight = Highlight.None;
            indicatorLine.AllowUserInteraction = true;
            indicatorLine.LineStyle.Width = (float)LineWidth;
			indicatorLine.LimitYToStackSegment = LimitYToStackSegment;

			// Starts with a fixed 0 to 100 range; FitSegmentYAxis refits it after data is added.
			_segmentYAxis.SetRange(0, 100);
			_segmentYAxis.Title.Text = Title;

			this._view.PointLineSeries.Add(indicatorLine);
			ChartRoutines.UpdateLineAndPointStyle(indicatorLine, LineWidth, LineColor);

            histogramValues1 = new LineCollection(_view, _xAxis, _segmentYAxis);
            histogramValues1.Tag = this;
            histogramValues1.Highlight = Highlight.None;
            // Unlike the line, the histograms take no user interaction and are marked Behind.
            histogramValues1.AllowUserInteraction = false;
            histogramValues1.Behind = true;
			histogramValues1.LimitYToStackSegment = LimitYToStackSegment;
            histogramValues1.LineStyle.Width = HistogramWidth1;
            histogramValues1.LineStyle.Color = HistogramColor1;
            histogramValues1.Title.Text = HistogramTitle1;

			this._view.LineCollections.Add(histogramValues1);

            histogramValues2 = new LineCollection(_view, _xAxis, _segmentYAxis);
            histogramValues2.Tag = this;
            histogramValues2.Highlight = Highlight.None;
            histogramValues2.AllowUserInteraction = false;
            histogramValues2.Behind = true;
			histogramValues2.LimitYToStackSegment = LimitYToStackSegment;
            histogramValues2.LineStyle.Width = HistogramWidth2;
            histogramValues2.LineStyle.Color = HistogramColor2;
            histogramValues2.Title.Text = HistogramTitle2;

			this._view.LineCollections.Add(histogramValues2);

			// CustomHighLowAxes
			this.helperValues = new ValueLabel(_owner, _xAxis, _segmentYAxis);
			this.helperValues.SetValueLabelColor(LineColor);
            this.helperValues.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            this.helperValues.SetVisibility(false);
			this._owner._indicatorPanes.Add(this.helperValues);

            this.helperHistogramValues1 = new ValueLabel(_owner, _xAxis, _segmentYAxis);
            this.helperHistogramValues1.SetValueLabelColor(LineColor);
			this.helperHistogramValues1.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
			this.helperHistogramValues1.SetVisibility(false);
			this._owner._indicatorPanes.Add(this.helperHistogramValues1);

            this.helperHistogramValues2 = new ValueLabel(_owner, _xAxis, _segmentYAxis);
            this.helperHistogramValues2.SetValueLabelColor(LineColor);
			this.helperHistogramValues2.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            this.helperHistogramValues2.SetVisibility(false);
			this._owner._indicatorPanes.Add(this.helperHistogramValues2);

			// Marks construction as done; the property setters route their series updates through
			// ApplyIfConstructed.
			_objectsConstructed = true;
		}

		internal override void AttachToChart(TradingChart owner)
		{
			// The base runs first so that _owner is available before its X axis is read.
			base.AttachToChart(owner);

			// Set axes
			_xAxis = _owner._xAxis;
			
			// Construct objects
			ConstructObjects();
		}

        internal override void RemoveIndicator()
        {
            // Each series is removed from the view before it is disposed, and the base removal
            // runs last.
            this._view.PointLineSeries.Remove(this.indicatorLine);
            this.indicatorLine.Dispose();
            this._view.LineCollections.Remove(this.histogramValues1);
            this.histogramValues1.Dispose();
            this._view.LineCollections.Remove(this.histogramValues2);
            this.histogramValues2.Dispose();

            this.helperValues.Dispose();
            this.helperHistogramValues1.Dispose();
            this.helperHistogramValues2.Dispose();


            base.RemoveIndicator();
        }

        internal override string GetCursorTitle(SeriesBaseXY referenceObject)
        {
            // Maps a hovered series to its own title. Any other object falls back to the indicator
            // Title.
            if (referenceObject == indicatorLine)
                return LineSeriesTitle;

            if (referenceObject == histogramValues1)
                return HistogramTitle1;

            if (referenceObject == histogramValues2)
                return HistogramTitle2;
            
            return Title;
        }

        /// <summary>
        /// Returns the line, the first histogram and the second histogram, in that order. With
        /// stacking on, the first histogram's tops include the stacked offset, not the raw values.
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            var indicatorHistogramYValues1 = new double[histogramValues1.Lines.Length];
            for (int i = 0; i < histogramValues1.Lines.Length; i++)
                indicatorHistogramYValues1[i] = histogramValues1.Lines[i].BY;
            var indicatorHistogramYValues2 = new double[histogramValues2.Lines.Length];
            for (int i = 0; i < histogramValues2.Lines.Length; i++)
                indicatorHistogramYValues2[i] = histogramValues2.Lines[i].BY;
            return new double[][] { indicatorLine.GetYValues(), indicatorHistogramYValues1, indicatorHistogramYValues2 };
        }

        public void AddHistogram(DateTime[] xValues, double[] yValues, double barWidth, Color color, int histogramIndex)
        {
			// Sort Values
			Array.Sort(xValues, yValues);

			_owner.BeginUpdate();

			// Dates are mapped to chart coordinates only when both bar centers and OHLC data
			// exist; otherwise the bars sit at index positions 0 to n-1.
			double[] barCenterValues = _owner.GetXValues();
			var ohlcData = _owner.GetOhlcData();
			if (barCenterValues != null && ohlcData != null)
			{
				DateTime[] chartXValues = new DateTime[ohlcData.Length];
				for (int i = 0; i < ohlcData.Length; i++)
					chartXValues[i] = ohlcData[i].DateTime;

				int negativeCount = 0;
				int positiveCount = 0;

				List<double> xValuesTmp = new List<double>();
				for (int i = 0; i < xValues.Length; i++)
				{
					// Each date before the first bar is inserted at -1 after every earlier one has
					// been shifted down by 1. For example, for sorted early dates d1 and d2 the
					// list goes [-1] and then [-2, -1], which keeps them in date order.
					if (xValues[i] < chartXValues[0])
					{
						for (int j = 0; j < negativeCount; j++)
							xValuesTmp[j] -= 1;
						xValuesTmp.Insert(negativeCount, -1);
						negativeCount++;
					}
					else if (xValues[i] > chartXValues[chartXValues.Length - 1])
					{
						// Dates after the last bar continue from its center one unit at a time.
						// For example, a last center of 99 gives 100, then 101.
						positiveCount++;
						xValuesTmp.Add(barCenterValues[barCenterValues.Length - 1] + positiveCount);
					}
					else
						xValuesTmp.Add(_owner.DateTimeToXValue(xValues[i]));
				}

				// Only 1 and 2 select a histogram; any other index computes X values but changes
				// no series.
				if (histogramIndex == 1)
				{
					histogramXValuesV1 = xValues;
					histogramValues1.Lines = ChartRoutines.MakeLineCollectionVerticalBars(0, xValuesTmp.ToArray(), yValues);
					histogramValues1.LineStyle.Width = barWidth;
					HistogramColor1 = color;
                    helperHistogramValues1.SetVisibility(true);
                    // After sorting, the last y value belongs to the latest date.
                    helperHistogramValues1.SetValueLabelPositionAndText(yValues[yValues.Length - 1]);
                    helperHistogramValues1.SetValueLabelColor(color);
				}
				else if (histogramIndex == 2)
				{
                    // A forced pass first moves the first histogram's bars back to a zero base, so
                    // the stacking pass at the end starts from unstacked bars.
                    UpdateHistogramStackingStatus(true);
                    histogramXValuesV2 = xValues;
					histogramValues2.Lines = ChartRoutines.MakeLineCollectionVerticalBars(0, xValuesTmp.ToArray(), yValues);
					histogramValues2.LineStyle.Width = barWidth;
					HistogramColor2 = color;
                    helperHistogramValues2.SetVisibility(true);
                    helperHistogramValues2.SetValueLabelPositionAndText(yValues[yValues.Length - 1]);
                    helperHistogramValues2.SetValueLabelColor(color);
                }
			}
			else
				{
                // Without chart data, points are spaced by position alone.
                double[] xAsDoubleValues = new double[xValues.Length];
				for (int i = 0; i < xAsDoubleValues.Length; i++)
					xAsDoubleValues[i] = i;

				if (histogramIndex == 1)
				{
					histogramXValuesV1 = xValues;
					histogramValues1.Lines = ChartRoutines.MakeLineCollectionVerticalBars(0, xAsDoubleValues, yValues);
					histogramValues1.LineStyle.Width = barWidth;
					HistogramColor1 = color;
                    helperHistogramValues1.SetVisibility(true);
                    helperHistogramValues1.SetValueLabelPositionAndText(yValues[yValues.Length - 1]);
                    helperHistogramValues1.SetValueLabelColor(color);
				}
				else if (histogramIndex == 2)
				{
                    UpdateHistogramStackingStatus(true);
                    histogramXValuesV2 = xValues;
					histogramValues2.Lines = ChartRoutines.MakeLineCollectionVerticalBars(0, xAsDoubleValues, yValues);
					histogramValues2.LineStyle.Width = barWidth;
					HistogramColor2 = color;
                    helperHistogramValues2.SetVisibility(true);
                    helperHistogramValues2.SetValueLabelPositionAndText(yValues[yValues.Length - 1]);
                    helperHistogramValues2.SetValueLabelColor(color);
                }
			}

            // Re-applies stacking once the new bars are in place.
            UpdateHistogramStackingStatus();

			FitSegmentYAxis();
			_owner.EndUpdate();
		}

        public void AddLine(DateTime[] xValues, double[] yValues, double lineWidth, Color color)
        {
            // Clear previous values
            _owner.BeginUpdate();
			// Removes the earlier points, because AddPoints below adds to the series.
			indicatorLine.Points = null;

			Array.Sort(xValues, yValues);

			// Stored after sorting so that the indices in MapIndicatorValue match the plotted
			// order.
			indicatorLineXValues = xValues;

			var barCenterValues = _owner.GetXValues();
            var ohlcData = _owner.GetOhlcData();
            if (barCenterValues != null && ohlcData != null)
            {
                DateTime[] chartXValues = new DateTime[ohlcData.Length];
                for (int i = 0; i < ohlcData.Length; i++)
                    chartXValues[i] = ohlcData[i].DateTime;

                int negativeCount = 0;
                int positiveCount = 0;

                List<double> xValuesTmp = new List<double>();
                for (int i = 0; i < xValues.Length; i++)
                {
                    // Same mapping as in AddHistogram: early dates get -1, -2 and so on in date
                    // order, late dates get the last center plus 1, 2 and so on, and all other
                    // dates go through DateTimeToXValue.
                    if (xValues[i] < chartXValues[0])
                    {
                        for (int j = 0; j < negativeCount; j++)
                            xValuesTmp[j] -= 1;
                        xValuesTmp.Insert(negativeCount, -1);
                        negativeCount++;
                    }
                    else if (xValues[i] > chartXValues[chartXValues.Length - 1])
                    {
                        positiveCount++;
                        xValuesTmp.Add(barCenterValues[barCenterValues.Length - 1] + positiveCount);
                    }
                    else
                        xValuesTmp.Add(_owner.DateTimeToXValue(xValues[i]));
                }
                indicatorLine.AddPoints(xValuesTmp.ToArray(), yValues, false);
            }
            else
            {
                double[] xAsDoubleValues = new double[xValues.Length];
                for (int i = 0; i < xAsDoubleValues.Length; i++)
                    xAsDoubleValues[i] = i;
				indicatorLine.AddPoints(xAsDoubleValues, yValues, false);
            }
            
            // The width and color given here are applied directly to the series and are not stored
            // in _lineWidth or _lineColor.
            ChartRoutines.UpdateLineAndPointStyle(indicatorLine, lineWidth, color);

			helperValues.SetVisibility(true);
			helperValues.SetValueLabelPositionAndText(yValues[yValues.Length - 1]);
			helperValues.SetValueLabelColor(color);

			FitSegmentYAxis();
			_owner.EndUpdate();
        }

		private void UpdateHistogramStackingStatus(bool forceUpdate = false)
		{
            // Unstacking runs when forced or when stacking is off. Each first-histogram bar whose
            // base is off zero is moved back to a zero base while keeping its height; for example,
            // AY 3 and BY 8 become AY 0 and BY 5.
            if (histogramValues1.Lines.Length > 0 && histogramValues2.Lines.Length > 0)
			{
                if (HistogramsStacked && !forceUpdate)
                {
                    for (int i = 0; i < histogramValues2.Lines.Length; i++)
                    {
                        var lineCollection = histogramValues1.Lines;
                        for (int x = 0; x < lineCollection.Length; x++)
                        {
                            // The same sign is checked by multiplying the two tops. For example, a
                            // second bar from 0 to 4 lifts a first bar from 0 to 2 to the span 4
                            // to 6. Each pass adds the offset again, which is why callers run a
                            // forced reset pass before stacking.
                            if (lineCollection[x].AX == histogramValues2.Lines[i].AX && (histogramValues2.Lines[i].BY * lineCollection[x].BY) > 0)
                            {
                                lineCollection[x].AY += histogramValues2.Lines[i].BY - histogramValues2.Lines[i].AY;
                                lineCollection[x].BY += histogramValues2.Lines[i].BY - histogramValues2.Lines[i].AY;
                            }
                        }
                    }
                }
                else
                {
                    var lineCollection = histogramValues1.Lines;
                    for (int x = 0; x < lineCollection.Length; x++)
                    {
                        if (lineCollection[x].AY != 0)
                        {
                            lineCollection[x].BY -= lineCollection[x].AY;
                            lineCollection[x].AY = 0;
                        }
                    }
                }

				// With stacking on, the first label shows the lifted top of the last bar.
				helperHistogramValues1.SetValueLabelPositionAndText(histogramValues1.Lines[histogramValues1.Lines.Length - 1].BY);
				helperHistogramValues2.SetValueLabelPositionAndText(histogramValues2.Lines[histogramValues2.Lines.Length - 1].BY);

                // Only the first histogram's bars are changed here, so only it is invalidated.
                histogramValues1.InvalidateData();
			}
			else
			{
				// When either histogram is empty, double.MaxValue is passed in place of a value,
				// as SetData does for an empty line.
				helperHistogramValues1.SetValueLabelPositionAndText(double.MaxValue);
				helperHistogramValues2.SetValueLabelPositionAndText(double.MaxValue);
			}
		}

		/// <summary>
		/// Maps given value to DateTime.
		/// </summary>
		internal DateTimeRange MapIndicatorValue(SeriesBaseXY series, int value)
		{
			// value is an index into the stored dates, so Begin and End are the same instant. Any
			// series other than the line and the first histogram falls through to the second
			// histogram's dates.
			if (series == indicatorLine)
				return new DateTimeRange { Begin = indicatorLineXValues[value], End = indicatorLineXValues[value] };
			if (series == histogramValues1)
				return new DateTimeRange { Begin = histogramXValuesV1[value], End = histogramXValuesV1[value] };
			
			return new DateTimeRange { Begin = histogramXValuesV2[value], End = histogramXValuesV2[value] };
		}

		/// <summary>
		/// Sets the data.
		/// </summary>
		/// <param name="xValues">Indicator X values.</param>
		/// <param name="yValues">Indicator Y values.</param>
		internal void SetData(double[] xValues, double[] yValues)
		{
			// Unlike AddLine, this takes X values that are already chart coordinates and leaves
			// indicatorLineXValues unchanged.
			indicatorLine.Clear();

			if (xValues != null && yValues != null && yValues.Length > 0)
            {
                indicatorLine.AddPoints(xValues, yValues, false);

				helperValues.SetValueLabelPositionAndText(yValues[yValues.Length - 1]);
            }
			else
				helperValues.SetValueLabelPositionAndText(double.MaxValue);

			// Every indicator on the chart, including this one, receives OnSourceUpdated with this
			// indicator as the source.
			foreach (var indicator in _owner.Indicators)
				indicator.OnSourceUpdated(this);

			FitSegmentYAxis();
		}

        internal override void ApplyValueLabelStyle(ValueLabelType valueLabelType)
        {
            // Applies one label style to all three labels.
            helperHistogramValues1.SetValueLabelType(valueLabelType);
            helperHistogramValues2.SetValueLabelType(valueLabelType);
            helperValues.SetValueLabelType(valueLabelType);
        }

        #region Properties

        /// <summary>
        /// Gets or sets the width of the indicator line.
        /// </summary>
        [Description("Gets or sets the width of the indicator line."),
		DefaultValue(typeof(double), "2")]
		public double LineWidth
        {
            get { return _lineWidth; }
            set
            {
                _lineWidth = value;
                // The value is always stored; the style update is applied only when the line
                // exists and goes through ApplyIfConstructed.
                if (indicatorLine != null)
                    ApplyIfConstructed(() =>
			                {
				                ChartRoutines.UpdateLineAndPointStyle(this.indicatorLine, value, this._lineColor);

				                Update(IndicatorUpdateFlags.Appearance);
			                });
            }
        }

		/// <summary>
		/// Gets or sets the color of the indicator line.
		/// </summary>
		[Description("Gets or sets the color of the indicator line.")]
		public Color LineColor
		{
			get { return _lineColor; }
			set
			{
				_lineColor = value;
				if (indicatorLine != null)
					ApplyIfConstructed(() =>
			                {
				                ChartRoutines.UpdateLineAndPointStyle(this.indicatorLine, this._lineWidth, value);

								// A new line color also recolors the line's value label.
								helperValues.SetValueLabelColor(value);

								Update(IndicatorUpdateFlags.Appearance);
			                });
			}
		}


		/// <summary>
		/// Gets or sets the title of the indicator line.
		/// </summary>
		[Description("Gets or sets the title of the indicator line.")]
		public string LineSeriesTitle
		{
			get { return _lineSeriesTitle; }
			set
			{
				_lineSeriesTitle = value;
				// The title is not written to the series here; only an appearance update is
				// requested, and GetCursorTitle reads the field.
				if (indicatorLine != null)
					Update(IndicatorUpdateFlags.Appearance);
			}
		}


        /// <summary>
        /// Gets or sets the bar width of the first histogram.
        /// </summary>
        [Description("Gets or sets the bar width of the first histogram."), 
		DefaultValue(typeof(double), "5")]
		public double HistogramWidth1
        {
            get { return _histogramWidth1; }
            set
            {
                _histogramWidth1 = value;
                if (histogramValues1 != null)
                    ApplyIfConstructed(() =>
			                {
				                histogramValues1.LineStyle.Width = value;

								Update(IndicatorUpdateFlags.Appearance);
			                });

            }
        }

        /// <summary>
        /// Gets or sets the bar width of the second histogram.
        /// </summary>
        [Description("Gets or sets the bar width of the second histogram."), 
		DefaultValue(typeof(double), "5")]
        public double HistogramWidth2
        {
            get { return _histogramWidth2; }
            set
            {
                _histogramWidth2 = value;
                if (histogramValues2 != null)
                    ApplyIfConstructed(() =>
			                {
				                histogramValues2.LineStyle.Width = value;

				                Update(IndicatorUpdateFlags.Appearance);
			                });
            }
        }


        /// <summary>
        /// Gets or sets the bar color of the first histogram.
        /// </summary>
        [Description("Gets or sets the bar color of the second histogram.")]
        public Color HistogramColor1
        {
            get { return _histogramColor1; }
            set
            {
                _histogramColor1 = value;
                if (histogramValues1 != null)
                    ApplyIfConstructed(() =>
			                {
				                histogramValues1.LineStyle.Color = value;

								// A new bar color also recolors the matching histogram label.
								this.helperHistogramValues1.SetValueLabelColor(value);

								Update(IndicatorUpdateFlags.Appearance);
			                });
            }
        }

        /// <summary>
        /// Gets or sets the bar color of the second histogram.
        /// </summary>
        [Description("Gets or sets the bar color of the second histogram.")]
        public Color HistogramColor2
        {
            get { return _histogramColor2; }
            set
            {
                _histogramColor2 = value;
                if (histogramValues2 != null)
                    ApplyIfConstructed(() =>
			                {
				                histogramValues2.LineStyle.Color = value;

				                this.helperHistogramValues2.SetValueLabelColor(value);

				                Update(IndicatorUpdateFlags.Appearance);
			                });
            }
        }


        /// <summary>
        /// Gets or sets the title of the first histogram.
        /// </summary>
        [Description("Gets or sets the title of the first histogram.")]
        public string HistogramTitle1
        {
            get { return _histogramTitle1; }
            set
            {
                _histogramTitle1 = value;
                // The new title is kept in the field and an appearance update is requested; it is
                // not written to the histogram series here.
                if (indicatorLine != null)
                    Update(IndicatorUpdateFlags.Appearance);
            }
        }

        /// <summary>
        /// Gets or sets the title of the second histogram.
        /// </summary>
        [Description("Gets or sets the title of the second histogram.")]
        public string HistogramTitle2
        {
            get { return _histogramTitle2; }
            set
			{
				_histogramTitle2 = value;
				if (indicatorLine != null)
					Update(IndicatorUpdateFlags.Appearance);
			}
        }


        /// <summary>
        /// Gets or sets whether the histograms are stacked.
        /// </summary>
        [Description("Gets or sets whether the histograms are stacked."), 
		DefaultValue(true)]
        public bool HistogramsStacked
        {
            get { return _histogramsStacked; }
            set
            {
                _histogramsStacked = value;
				if (histogramValues1 != null && histogramValues2 != null)
                {
                    // The forced pass removes existing offsets, and the second pass stacks again
                    // only if the new value is true.
                    UpdateHistogramStackingStatus(true);
                    UpdateHistogramStackingStatus();
                }
            }
        }

        /// <summary>
        /// Indicator is clipped outside the segment it belongs to.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to."),
		DefaultValue(true)]
		public bool LimitYToStackSegment
		{
			get { return _limitYToStackSegment; }
			set
			{
				_limitYToStackSegment = value;
				if (indicatorLine != null && histogramValues1 != null && histogramValues2 != null)
					ApplyIfConstructed(()=>
			                {
				                // Clipping is set on all three series and on their labels
				                // together, so they stay consistent.
				                indicatorLine.LimitYToStackSegment = 
									histogramValues1.LimitYToStackSegment = 
									histogramValues2.LimitYToStackSegment = value;
				
				                helperValues.SetVisibilityOfYOutofBoundsValue(value);
				                helperHistogramValues1.SetVisibilityOfYOutofBoundsValue(value);
				                helperHistogramValues2.SetVisibilityOfYOutofBoundsValue(value);

				                Update(IndicatorUpdateFlags.Appearance);
			                });
			}
		}
        #endregion
    }


}
