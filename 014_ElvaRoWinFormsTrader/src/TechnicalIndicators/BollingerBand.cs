/*
 * Draws a Bollinger Band on a trading chart: a moving-average line inherited from
 * SimpleMovingAverage, plus a HighLowSeries that holds the upper and lower bands, with a value
 * label for each of the three lines. AttachToChart builds the chart objects. CalculateIndicator
 * picks the input values (another indicator's output, an OHLC field, or the passed array) and
 * computes the band. UpdateValuesToSeries then plots the results and notifies every indicator on
 * the chart. The appearance properties only store their value until the HighLowSeries exists;
 * after that they push the change into the series and request an update, and RemoveIndicator takes
 * the objects back off the chart.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;
 
namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// Class for Bollinger Band indicator. Bollinger Band offers a visual representation of volatility in the price movements.
    /// </summary>
    public class BollingerBand : SimpleMovingAverage
    {
        /// <summary>
        /// Holds both bands: each point has one X, with the upper band in YHigh and the lower band
        /// in YLow, and GetIndicatorValues reads the bands back from it. It stays null until
        /// CreateObjects runs with a view, and the property setters test it for null to know
        /// whether chart objects exist yet.
        /// </summary>
        internal HighLowSeries m_highLowSeries;
 
        const double SETTING_DEFAULT_NUMBER_OF_STANDARD_DEVIATIONS = 2.0;
        const double SETTING_DEFAULT_BORDER_LINE_WIDTH = 1.5;
        const BollingerBandFillType SETTING_DEFAULT_FILL_TYPE = BollingerBandFillType.Solid;
 
        /// <summary>
        /// Colored with the inherited Color, while m_high and m_low follow BorderLineColor, so a
        /// BorderLineColor change recolors only those two labels.
        /// </summary>
        internal ValueLabel m_average;
        /// <summary>
        /// Value labels for the last upper and lower band values.
        /// </summary>
        internal ValueLabel m_high;
        internal ValueLabel m_low;
        internal BollingerBandFillType m_fillType = SETTING_DEFAULT_FILL_TYPE;
        internal Color m_fillColor = Definitions.AppearanceSettings.BollingerBandFillColor;
        internal Color m_borderLineColor = Definitions.AppearanceSettings.BollingerBandLineColor;
        internal double m_borderLineWidth = SETTING_DEFAULT_BORDER_LINE_WIDTH;
        internal double m_numberOfStandardDeviations = SETTING_DEFAULT_NUMBER_OF_STANDARD_DEVIATIONS;
 
        /// <summary>
        /// Constructor for BollingerBand.
        /// </summary>
        public BollingerBand()
        {
            m_borderLineColor = Definitions.AppearanceSettings.BollingerBandLineColor;
            m_fillColor = Definitions.AppearanceSettings.BollingerBandFillColor;
            Title = "Bollinger Band";
        }
 
        internal override void AttachToChart(TradingChart owner)
        {
            // CreateObjects reads _view, _owner, _xAxis and _yAxis, so it runs after the base
            // attach; if _view is still null it builds nothing.
            base.AttachToChart(owner);
            CreateObjects();
        }
 
        void CreateObjects()
        {
            // Without a view nothing is built, m_highLowSeries stays null and _objectsConstructed
            // is not set here, so later property changes are only stored.
            if (_view == null) return;
 
            m_highLowSeries = new HighLowSeries(_view, _xAxis, _yAxis);
            m_highLowSeries.Tag = this;
            m_highLowSeries.AllowUserInteraction = true;
            m_highLowSeries.Highlight = Highlight.None;
            // Right-clicking the band asks for confirmation, and only a Yes answer calls
            // RemoveIndicator.
            m_highLowSeries.MouseDown += delegate(object sender, MouseEventArgs e)
            {
                if (e.Button == MouseButtons.Right)
                {
                    if (MessageBox.Show("Do you want to remove " + Title + " from the chart?", Title, MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        RemoveIndicator();
                    }
                }
            };
            _view.HighLowSeries.Add(m_highLowSeries);
            // Fill and ReverseFill get the same solid color and the same style: an Empty fill type
            // turns both off, and any other fill type fills both with FillColor.
            m_highLowSeries.Fill.Color = FillColor;
            m_highLowSeries.Fill.GradientFill = GradientFill.Solid;
            m_highLowSeries.Fill.Style = (FillType == BollingerBandFillType.Empty) ? RectFillStyle.None : RectFillStyle.ColorOnly;
            m_highLowSeries.ReverseFill.Color = FillColor;
            m_highLowSeries.ReverseFill.GradientFill = GradientFill.Solid;
            m_highLowSeries.ReverseFill.Style = (FillType == BollingerBandFillType.Empty) ? RectFillStyle.None : RectFillStyle.ColorOnly;
 
            m_highLowSeries.LineStyleHigh.Color = BorderLineColor;
            m_highLowSeries.LineStyleHigh.Width = (float)BorderLineWidth;
            m_highLowSeries.LineStyleLow.Color = BorderLineColor;
            m_highLowSeries.LineStyleLow.Width = (float)BorderLineWidth;
            m_highLowSeries.LimitYToStackSegment = LimitYToStackSegment;
 
            // m_average is the last-value marker for the moving average line.
            m_average = new ValueLabel(_owner, _xAxis, _yAxis);
            m_average.SetValueLabelColor(Color);
            m_average.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            // Each label is registered in the owner's _indicatorPanes list.
            _owner._indicatorPanes.Add(m_average);
            m_high = new ValueLabel(_owner, _xAxis, _yAxis);
            m_high.SetValueLabelColor(BorderLineColor);
            m_high.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(m_high);
            m_low = new ValueLabel(_owner, _xAxis, _yAxis);
            m_low.SetValueLabelColor(BorderLineColor);
            m_low.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(m_low);
            // Set only after the series and all three labels exist; the property setters pass
            // their changes through ApplyIfConstructed.
            _objectsConstructed = true;
        }
 
        internal override void RemoveIndicator()
        {
            // Removes and disposes the band series and the two band labels before the base removal
            // runs.
            _view.HighLowSeries.Remove(m_highLowSeries);
            m_highLowSeries.Dispose();
            m_high.Dispose();
            m_low.Dispose();
            base.RemoveIndicator();
        }
 
        /// <summary>
        /// Returns the values of this indicator. 
        /// </summary>
        /// <returns>Return double[][] { average, high, low }.</returns>
        public override double[][] GetIndicatorValues()
        {
            // The band arrays are sized from the series' current points, so they reflect only what
            // UpdateValuesToSeries last plotted. Index 0 is the average from _series, 1 the upper
            // band and 2 the lower band; a dependent indicator's _sourceIndex selects from this
            // order.
            double[] high = new double[m_highLowSeries.PointCount];
            double[] low = new double[m_highLowSeries.PointCount];
            for (int tt = 0; tt < m_highLowSeries.PointCount; tt++)
            {
                high[tt] = m_highLowSeries.Points[tt].YHigh;
                low[tt] = m_highLowSeries.Points[tt].YLow;
            }
            return new double[][] { _series.GetYValues(), high, low };
        }
 
        internal void CalculateIndicator(double[] timeStamps, double[] highValues, double[] lowValues, double startTime, int offsetIndex, out double[] returnTimeStamps, out double[] upperBandValues, out double[] lowerBandValues)
        {
            // operatingValues starts as the passed array and is replaced only when a source
            // indicator or source field is set. valueCount is fixed from the passed array before
            // any replacement.
            double[] operatingValues = timeStamps;
            int valueCount = operatingValues.Length;
            // Series and labels go back to Y axis 0 on every calculation; only a SegmentIndicator
            // source moves them to its own axis below.
            _series.AssignYAxisIndex = 0;
            m_highLowSeries.AssignYAxisIndex = 0;
            m_average.SetAxis(0);
            m_high.SetAxis(0);
            m_low.SetAxis(0);
            _offset = 0;
            if (_sourceIndicator != null)
            {
                double[][] indicator = _sourceIndicator.GetIndicatorValues();
                // An out-of-range _sourceIndex falls back to 0: with a source returning three
                // arrays, index 3 gives 3 + 1 > 3, so the first array is used.
                if (_sourceIndex < 0 || _sourceIndex + 1 > indicator.Length)
                    _sourceIndex = 0;
                operatingValues = indicator[_sourceIndex];
                if (_sourceIndicator is SegmentIndicator)
                {
                    _series.AssignYAxisIndex = _sourceIndicator.GetYAxisIndex();
                    m_highLowSeries.AssignYAxisIndex = _sourceIndicator.GetYAxisIndex();
                    m_average.SetAxis(_sourceIndicator.GetYAxisIndex());
                    m_high.SetAxis(_sourceIndicator.GetYAxisIndex());
                    m_low.SetAxis(_sourceIndicator.GetYAxisIndex());
                }
                // The source's own offset is carried over so plotted X values line up with the
                // source's points.
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField != null)
            {
                OhlcData[] currentData = _owner.GetCurrentData();
                // If _sourceField matches none of these six cases, operatingValues stays the
                // passed array.
                switch (_sourceField)
                {
                    case OhlcField.Open: operatingValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(currentData); break;
                    case OhlcField.High: operatingValues = OhlcDataRoutines.GetHighValuesFromOhlcData(currentData); break;
                    case OhlcField.Low: operatingValues = OhlcDataRoutines.GetLowValuesFromOhlcData(currentData); break;
                    case OhlcField.Close: operatingValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(currentData); break;
                    case OhlcField.Volume: operatingValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(currentData); break;
                    case OhlcField.OpenInterest: operatingValues = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(currentData); break;
                }
            }
            TechnicalAnalysisRoutines.CalculateBollingerBand(operatingValues, highValues, lowValues, NumberOfStandardDeviations, PeriodCount, out returnTimeStamps, out upperBandValues, out lowerBandValues);
            // _bufferSize counts the inputs that produced no output: 100 passed values with 81
            // results gives 19. UpdateValuesToSeries adds this to each index when choosing X.
            if (returnTimeStamps != null)
                _bufferSize = valueCount - returnTimeStamps.Length;
            else
                _bufferSize = 0;
        }
 
        internal void UpdateValuesToSeries(double[] returnTimeStamps, double[] averageLine, double[] upperBandValues, double[] lowerBandValues)
        {
            _series.Clear();
            m_highLowSeries.Clear();
            // All four arrays must be non-null to plot. averageLine and both band arrays must
            // share one non-zero length, and returnTimeStamps must reach index averageLine.Length
            // - 1 + _bufferSize + _offset.
            if (returnTimeStamps != null && averageLine != null && lowerBandValues != null && upperBandValues != null)
            {
                double[] x = new double[averageLine.Length];
                for (int vv = 0; vv < averageLine.Length; vv++)
                {
                    // Each result takes the X of its bar, the calculation lag and the source offset
                    // further on. With a lag of 19 and an offset of 0, result 0 lands at X = returnTimeStamps[19].
                    x[vv] = returnTimeStamps[vv + _bufferSize + _offset];
                }
                _series.AddPoints(x, averageLine, false);
                int points = x.Length;
                HighLowSeriesPoint[] pointArray = new HighLowSeriesPoint[points];
                for (int j = 0; j < points; j++)
                {
                    pointArray[j].X = x[j];
                    pointArray[j].YHigh = upperBandValues[j];
                    pointArray[j].YLow = lowerBandValues[j];
                }
                // Assigning the whole array replaces the cleared points in one step.
                m_highLowSeries.Points = pointArray;
                // Each label takes the last value of its line.
                m_high.SetValueLabelPositionAndText(upperBandValues[upperBandValues.Length - 1]);
                m_average.SetValueLabelPositionAndText(averageLine[averageLine.Length - 1]);
                m_low.SetValueLabelPositionAndText(lowerBandValues[lowerBandValues.Length - 1]);
            }
            else
            {
                // Without a result, the labels get Double.MaxValue in place of a value.
                m_high.SetValueLabelPositionAndText(Double.MaxValue);
                m_average.SetValueLabelPositionAndText(Double.MaxValue);
                m_low.SetValueLabelPositionAndText(Double.MaxValue);
            }
            // Every indicator on the chart receives OnSourceUpdated with this indicator, after the
            // series hold the new values.
            foreach (Indicator ind in _owner.Indicators)
            {
                ind.OnSourceUpdated(this);
            }
        }
 
        internal override void ApplyValueLabelStyle(ValueLabelType labelType)
        {
            // The chosen label type goes to all three labels.
            m_high.SetValueLabelType(labelType);
            m_average.SetValueLabelType(labelType);
            m_low.SetValueLabelType(labelType);
        }
 
        /// <summary>
        /// Bollinger Band fill type
        /// </summary>
        [System.ComponentModel.Description("Bollinger Band fill type")]
        [System.ComponentModel.DefaultValue(SETTING_DEFAULT_FILL_TYPE)]
        public BollingerBandFillType FillType
        {
            get { return m_fillType; }
            set
            {
                m_fillType = value;
                // Before the series exists, the value is only stored; CreateObjects reads it
                // through FillType when it builds the series.
                if (m_highLowSeries != null)
                {
                    ApplyIfConstructed(delegate
                    {
                        if (m_fillType == BollingerBandFillType.Empty)
                        {
                            m_highLowSeries.Fill.Style = RectFillStyle.None;
                            m_highLowSeries.ReverseFill.Style = RectFillStyle.None;
                        }
                        else
                        {
                            m_highLowSeries.Fill.Style = RectFillStyle.ColorOnly;
                            m_highLowSeries.ReverseFill.Style = RectFillStyle.ColorOnly;
                        }
                        Update(IndicatorUpdateFlags.Appearance);
                    }
                        );
                }
            }
        }
 
        /// <summary>
        /// The color of the Bollinger Band
        /// </summary>
        [System.ComponentModel.Description("The color of the Bollinger Band")]
        public Color FillColor
        {
            get { return m_fillColor; }
            set
            {
                // Both fills take the color, matching how CreateObjects sets them.
                m_fillColor = value;
                if (m_highLowSeries != null)
                {
                    ApplyIfConstructed(delegate
                    {
                        m_highLowSeries.Fill.Color = m_fillColor;
                        m_highLowSeries.ReverseFill.Color = m_fillColor;
                        Update(IndicatorUpdateFlags.Appearance);
                    }
                        );
                }
            }
        }
 
        /// <summary>
        /// The color of the border of the band
        /// </summary>
        [System.ComponentModel.Description("The color of the border of the band")]
        public Color BorderLineColor
        {
            get { return m_borderLineColor; }
            set
            {
                m_borderLineColor = value;
                if (m_highLowSeries != null)
                {
                    ApplyIfConstructed(delegate
                    {
                        m_highLowSeries.LineStyleHigh.Color = m_borderLineColor;
                        m_highLowSeries.LineStyleLow.Color = m_borderLineColor;
                        // The band labels follow the border color; the average label keeps its
                        // own.
                        m_high.SetValueLabelColor(m_borderLineColor);
                        m_low.SetValueLabelColor(m_borderLineColor);
                        Update(IndicatorUpdateFlags.Appearance);
                    }
                        );
                }
            }
        }
 
        /// <summary>
        /// Gets or sets the width of the border of the band.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the width of the border of the band.")]
        [System.ComponentModel.DefaultValue(SETTING_DEFAULT_BORDER_LINE_WIDTH)]
        public double BorderLineWidth
        {
            get { return m_borderLineWidth; }
            set
            {
                m_borderLineWidth = value;
                if (m_highLowSeries != null)
                {
                    ApplyIfConstructed(delegate
                    {
                        // The width is stored as a double, but the series line style takes a
                        // float.
                        m_highLowSeries.LineStyleHigh.Width = (float)m_borderLineWidth;
                        m_highLowSeries.LineStyleLow.Width = (float)m_borderLineWidth;
                        Update(IndicatorUpdateFlags.Appearance);
                    }
                    );
                }
            }
        }
 
        /// <summary>
        /// Number of Standard Deviations. Upper band is SD * this value above Simple Moving Average line, and Lower band respectively below.
        /// </summary>
        [System.ComponentModel.Description("Number of Standard Deviations. Upper band is SD * this value above Simple Moving Average line, and Lower band respectively below.")]
        [System.ComponentModel.DefaultValue(SETTING_DEFAULT_NUMBER_OF_STANDARD_DEVIATIONS)]
        public double NumberOfStandardDeviations
        {
            get { return m_numberOfStandardDeviations; }
            set
            {
                // Negative values are clamped to 0, so -1.5 is stored as 0.
                if (value < 0)
                    value = 0;
                m_numberOfStandardDeviations = value;
                if (m_highLowSeries != null)
                {
                    ApplyIfConstructed(delegate
                    {
                        // This setting changes the calculation, so it requests a data update
                        // instead of an appearance update.
                        Update(IndicatorUpdateFlags.Data);
                    }
                    );
                }
            }
        }
    }
}
