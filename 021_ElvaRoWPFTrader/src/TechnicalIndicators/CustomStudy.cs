using ElvaRo.WPF.Charting.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using ElvaRo.WPF.Trader.Routines;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;

namespace ElvaRo.WPF.Trader.TechnicalIndicators 
{
    /// <summary>
    /// Custom indicator which can be updated from outside by assigning it new values from a single or multiple data-series.
    /// After object is created, the CustomStudy needs to be added to desired place, as the custom study with UpdateCustomStudy method to update it's values.
    /// </summary>
    [Serializable()]
    public class CustomStudy : SegmentIndicator 
    {
        /// <summary>
        /// Line series added by AddDataSeries, kept index-aligned with _lineSeriesTitleStrings so
        /// GetNameOfSeries can map a series back to the title given by the caller.
        /// </summary>
        internal List<PointLineSeries> _customDataSeries;
        /// <summary>
        /// Bar histograms, kept index-aligned with _histogramTitleStrings in the same way.
        /// </summary>
        internal List<LineCollection> _customDataHistograms;
        private List<string> _lineSeriesTitleStrings;
        private List<string> _histogramTitleStrings;
        internal AxisX _xAxisBound;
        internal List<ValueLabelLine> volumeGridLines;
        /// <summary>
        /// Mirrors Offset and is returned as the trim width, so a shift of 3 periods reports 3 as
        /// the trim width.
        /// </summary>
        internal int _offsetForLabels;
        private const string _BASIC_TITLE = "Custom Study";
        internal int _offsetTime;
        internal double _lineWidth = 2;
        internal bool _limitYToStackSegment = true;

        /// <summary>
        /// Used internally to initialize this indicator
        /// </summary>
        public CustomStudy() : base(null, null) 
        {
            // Sets only the title; the collections are created later in Initialize, once the chart
            // owner exists.
            Title = "Custom Study";
        }

        private void CreateObjects() 
        {
            _customDataSeries = new List<PointLineSeries>();
            _customDataHistograms = new List<LineCollection>();
            _lineSeriesTitleStrings = new List<string>();
            _histogramTitleStrings = new List<string>();
            volumeGridLines = new List<ValueLabelLine>();
            // Starting Y range for custom data; values added later are not used to rescale it
            // here.
            yAxisSeg.SetRange(-100, 100);
            yAxisSeg.Title.Text = Title;
            IsInitialized = true;
        }

        /// <summary>
        /// Base initialization must run first because it sets OwnerChart and OwnerView, which CreateObjects
        /// and the axis binding read.
        /// </summary>
        internal override void CompleteWithChart(TradingChart parent)
        {
            base.CompleteWithChart(parent);
            _xAxisBound = OwnerChart.xAxisMain;
            CreateObjects();
        }

        internal override void OnRemove()
        {
            // Walks backwards so removing from the list never shifts an item that has not been
            // visited yet.
            for (int i = _customDataSeries.Count - 1; i >= 0; i--)
            {
                PointLineSeries item = _customDataSeries[i];
                // Each item is taken out of this list and out of the chart view before it is
                // disposed, so neither holds a disposed object.
                _customDataSeries.Remove(item);
                OwnerView.PointLineSeries.Remove(item);
                item.Dispose();
            }

            for (int i = _customDataHistograms.Count - 1; i >= 0; i--)
            {
                LineCollection item = _customDataHistograms[i];
                _customDataHistograms.Remove(item);
                OwnerView.LineCollections.Remove(item);
                item.Dispose();
            }


            for (int i = volumeGridLines.Count - 1; i >= 0; i--)
            {
                ValueLabelLine item = volumeGridLines[i];
                volumeGridLines.Remove(item);
                item.Close();
            }
            base.OnRemove();
        }

        internal override string GetSeriesTitle(SeriesBaseXY series) 
        {
            // The index found in a custom list is also the index of its title, because
            // AddDataSeries appends the series and its title in the same step.
            if (series is PointLineSeries) 
            {
                int idx = _customDataSeries.FindIndex(delegate(PointLineSeries match) { return match == series; });
                if (idx >= 0) 
                {
                    return _lineSeriesTitleStrings[idx];
                }
                else 
                {
                    // A line series that this study did not add falls back to the title on the
                    // series itself.
                    return (series as PointLineSeries).Title.Text;
                }
            }
            else if (series is LineCollection) 
            {
                int idx = _customDataHistograms.FindIndex(delegate(LineCollection match) { return match == series; });
                if (idx >= 0) 
                {
                    return _histogramTitleStrings[idx];
                }
                else 
                {
                    return (series as LineCollection).Title.Text;
                }
            }
            else 
            {
                return Title;
            }
        }

        /// <summary>
        /// Returns the number of elements from the used BasicData array that is not included in the returned Indicator results.
        /// </summary>
        /// <returns>Returns the number of elements from the used BasicData array that is not included in the returned Indicator results</returns>
        internal override int GetFirstPointIndex(SeriesBaseXY series = null) 
        {
            return _offsetForLabels;
        }

        /// <summary>
        /// Gets values from all custom series
        /// </summary>
        /// <returns>Returns the calculated Indicator values as a two dimensional array</returns>
        public override double[][] GetIndicatorValues() 
        {
            // Line series come first in the result, then histograms, each group in the order it
            // was added, whatever order the calls were interleaved in.
            List<double[]> allValuesList = new List<double[]>();
            for (int i = 0; i < _customDataSeries.Count; i++) 
            {
                allValuesList.Add(_customDataSeries[i].GetYValues());
            }

            for (int i = 0; i < _customDataHistograms.Count; i++) 
            {
                double[] values = new double[_customDataHistograms[i].Lines.Length];
                for (int j = 0; j < _customDataHistograms[i].Lines.Length; j++) 
                {
                    // Each vertical bar stores its value in the end Y coordinate, BY.
                    values[j] = _customDataHistograms[i].Lines[j].BY;
                }

                allValuesList.Add(values);
            }
            return allValuesList.ToArray();
        }

        /// <summary>
        /// Adds a new data serie to the CustomStudy
        /// </summary>
        /// <param name="dataValues">Y-value array that is displayed in the CustomStudy</param>
        /// <param name="showAsHistogram">Enables/disables showing the values as vertical bars (histograms). If disabled, the Y-value array is shown as a line series.</param>
        /// <param name="seriesColor">Color of the displayed series</param>
        /// <param name="seriesTitle">Title of the displayed series (Note: will be ignored and bar's  title will be called "Custom Study", if showAsHistogram = true)</param>
        /// <param name="barWidth">Optional: width of possible vertical bar histograms.</param>
        public void AddDataSeries(double[] dataValues, bool showAsHistogram, Color seriesColor, string seriesTitle, double barWidth = 2) 
        {
            // BeginUpdate and EndUpdate bracket the whole addition so the chart redraws once and
            // not after every step.
            OwnerChart.BeginUpdate();

            double[] xValues = new double[dataValues.Length];
            for (int i = 0; i < dataValues.Length; i++) 
            {
                // One bar per data value from the first bar, shifted by Offset; for example Offset 2
                // gives the dates of bars 2, 3, 4 and so on.
                xValues[i] = OwnerChart.BarIndexToXValue(i + Offset);
            }

            if (showAsHistogram) 
            {
                LineCollection lines = new LineCollection(OwnerView, _xAxisBound, yAxisSeg);
                lines.Tag = this;
                lines.Highlight = Highlight.Simple;
                lines.Behind = true;
                lines.LimitYToStackSegment = LimitYToStackSegment;
                lines.LineStyle.Color = seriesColor;
                _customDataHistograms.Add(lines);
                OwnerView.LineCollections.Add(lines);
                _histogramTitleStrings.Add(seriesTitle);
                // Bars are built from a base of zero up to each data value.
                lines.Lines = ChartRoutines.MakeLineCollectionVerticalBars(0, xValues, dataValues);
                lines.LineStyle.Width = barWidth;

            }
            else 
            {
                PointLineSeries lineSeries = new PointLineSeries(OwnerView, _xAxisBound, yAxisSeg);
                lineSeries.Tag = this;
                lineSeries.LineStyle.Width = LineWidth;
                lineSeries.LimitYToStackSegment = LimitYToStackSegment;
                ChartRoutines.UpdateLineAndPointStyle(lineSeries, LineWidth, seriesColor);
                _customDataSeries.Add(lineSeries);
                OwnerView.PointLineSeries.Add(lineSeries);
                _lineSeriesTitleStrings.Add(seriesTitle);
                // The series gets the same X positions as a histogram would.
                lineSeries.AddPoints(xValues, dataValues, true);
            }

            ValueLabelLine vLabel = new ValueLabelLine(OwnerChart, _xAxisBound, yAxisSeg);
            vLabel.SetValueLabelStyle(seriesColor);
            vLabel.SetHidden(LimitYToStackSegment);
            // The label shows the last value; an empty dataValues array gives no value, as in
            // CustomOverlay.
            vLabel.SetValue(dataValues.Length > 0 ? dataValues[dataValues.Length - 1] : Double.MaxValue);
            volumeGridLines.Add(vLabel);
            OwnerChart.volumeGridLines.Add(vLabel);

            // Tells every indicator on the chart that this study changed, so indicators that use
            // it as a source can recalculate.
            foreach (Indicator ind in OwnerChart.Indicators) 
            {
                ind.SignalDataChange(this);
            }
            PerformReset();

            OwnerChart.EndUpdate();
        }

        /// <summary>
        /// Rebuilds X positions from the bars' dates and the present Offset; Y values
        /// are kept as they are.
        /// </summary>
        internal void UpdateCrossIndicatorOffset() 
        {
            OwnerChart.BeginUpdate();
            //Update offset for plotted value series
            _customDataSeries.ForEach(delegate(PointLineSeries indSerie) 
            {
                double[] existingTimestamps = indSerie.GetXValues();
                double[] existingValues = indSerie.GetYValues();
                for (int i = 0; i < existingTimestamps.Length; i++) 
                {
                    // The series data is cleared and added again so the chart takes the new X
                    // values.
                    existingTimestamps[i] = OwnerChart.BarIndexToXValue(i + Offset);
                }
                
                indSerie.Clear();
                indSerie.AddPoints(existingTimestamps, existingValues, false);
            });
            
            //Update offset for plotted histogram series
            _customDataHistograms.ForEach(delegate(LineCollection histogram) 
            {
                for (int i = 0; i < histogram.Lines.Length; i++) 
                {
                    // Both ends of a vertical bar share one X position.
                    histogram.Lines[i].AX = OwnerChart.BarIndexToXValue(i + Offset);
                    histogram.Lines[i].BX = OwnerChart.BarIndexToXValue(i + Offset);
                }
                // Bar lines are edited in place, so the collection is told its data changed.
                histogram.InvalidateData();
            });
            OwnerChart.EndUpdate();
        }

        internal override void SetValueLabelStyle(ValueLabelType newType) 
        {
            OwnerChart.BeginUpdate();
            foreach (ValueLabelLine v in volumeGridLines) 
            {
                v.ConfigValueLabelType(newType);
            }
            OwnerChart.EndUpdate();
        }

        #region Properties region

        /// <summary>
        /// Gets or sets the time offset in time periods for the whole CustomStudy. Positive offset moves all added data to start later, and negative value towards the start.
        /// </summary>
        [Description("Moves the indicator horizontally based on the given number of time periods.")]
        [DefaultValue(typeof(int),"0")]
        public int Offset 
        {
            get 
            {
                return _offsetTime;
            }

            // The new offset applies immediately to every series already added; data added later
            // uses it too.
            set 
            {
                _offsetTime = value;
                _offsetForLabels = value;
                UpdateCrossIndicatorOffset();
            }
        }

        /// <summary>
        /// Gets or sets the width of all CustomStudy custom data lines in pixels.
        /// </summary>
        [Description("Gets or sets the width of all Custom Study lines.")]
        [DefaultValue(typeof(System.Double), "2")]
        public double LineWidth 
        {
            get 
            {
                return _lineWidth;
            }

            // Only line series use LineWidth; histogram bars keep the barWidth given when they
            // were added.
            set 
            {
                _lineWidth = value;
                Begin_InternalChange(delegate 
                {
                    _customDataSeries.ForEach(delegate(PointLineSeries x) 
                    {
                        x.LineStyle.Width = _lineWidth;
                    });
                    Update(IndicatorUpdateFlags.Appearance);
                });
            }
        }

        /// <summary>
        /// Gets or sets whether the CustomStudy custom data series and bar histograms are displayed cropped outside the segment they belong to.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment 
        {
            get 
            {
                return _limitYToStackSegment;
            }

            // Updates lines, bars and value labels together so all parts of the study clip the
            // same way.
            set 
            {
                _limitYToStackSegment = value;
                Begin_InternalChange(delegate 
                {
                    _customDataSeries.ForEach(delegate(PointLineSeries lines) 
                    {
                        lines.LimitYToStackSegment = _limitYToStackSegment;
                    });

                    _customDataHistograms.ForEach(delegate(LineCollection lines) 
                    {
                        lines.LimitYToStackSegment = _limitYToStackSegment;
                    });

                    foreach (ValueLabelLine lab in volumeGridLines) 
                    {
                        lab.SetHidden(_limitYToStackSegment);
                    }
                    Update(IndicatorUpdateFlags.Appearance);
                });
            }
        }
        #endregion
    }
}
