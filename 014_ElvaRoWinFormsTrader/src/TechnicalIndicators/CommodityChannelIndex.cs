/*
 * Plots a Commodity Channel Index as a line in its own chart segment, with a shaded band between
 * the oversold and overbought levels and a value label for the latest reading. AttachToChart
 * stores the chart's X axis and then builds the line, band and label, so the setters only restyle
 * objects that already exist. _ChangeValuesIfNeeded takes high, low and close arrays. By default
 * the high array is the primary input, but a source indicator or a chosen OHLC field can replace
 * it, while the low and close arrays are always passed through as given. _updateCCIValues then
 * uses the skip count and offset from that call to place the results on bar times, notifies the
 * chart's indicators and refits the Y axis.
 */
using ElvaRo.WinForms.Trader.Routines;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Titles;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// Commodity Channel Index.
    /// </summary>
    public class CommodityChannelIndex : SegmentIndicator
    {
        /// <summary>
        /// _band is the shaded strip between the two levels; _calculatedValuesStart counts the
        /// leading bars without an index value.
        /// </summary>
        internal PointLineSeries _valueLine; internal ElvaRo.WinForms.Charting.SeriesXY.Band _band;
        internal AxisX _axisX; internal ValueLabel _label; internal int _calculatedValuesStart;

        private const string DefaultTitle = "CCI";

        /// <summary>
        /// Backing field for PeriodCount, whose setter keeps it at 1 or more.
        /// </summary>
        internal int _cciPeriodCount = 20;

        internal Color _lineColor = Definitions.AppearanceSettings.IndicatorBlue;

        internal double _lineWidth = 2;

        /// <summary>
        /// Upper edge of the band; the lower edge below defaults to -100.
        /// </summary>
        internal double _overBoughtLevel = 100;

        internal double _overSoldLevel = -100;

        /// <summary>
        /// Indicator blue at alpha 40 of 255, so the band is translucent over the chart.
        /// </summary>
        internal Color _fillColor = Color.FromArgb(40, Definitions.AppearanceSettings.IndicatorBlue);

        internal bool _limitYToStackSegment = true;

        /// <summary>
        /// Constructs CommodityChannelIndex.
        /// </summary>
        public CommodityChannelIndex() : base(null, null)
        {
            // Set before the chart objects exist so _constructObjects uses it for the series and
            // the axis title.
            base.Title = DefaultTitle;
            // _valueLine is still null, so only the field is set; the colour is applied during
            // construction.
            LineColor = Definitions.AppearanceSettings.IndicatorBlue;
        }

        void _constructObjects()
        {
            // Needs _axisX already assigned, which AttachToChart does just before calling this
            // method.
            _valueLine = new PointLineSeries(_view, _axisX, _segmentYAxis);

            _valueLine.LineStyle.Width = LineWidth;

            _valueLine.Title.Text = Title;
            
            _valueLine.Tag = this;
            _view.PointLineSeries.Add(_valueLine);

            _band = new ElvaRo.WinForms.Charting.SeriesXY.Band(_view, _axisX, _segmentYAxis);
            // The band is bound to the Y axis and takes the oversold level first and the
            // overbought level second.
            _band.Binding = AxisBinding.YAxis;
            _band.SetValues(_overSoldLevel, _overBoughtLevel);
            _band.Fill.GradientFill = GradientFill.Solid;
            _band.Fill.Color = FillColor;
            _band.ShowInLegendBox = false;
            _band.AllowUserInteraction = false;
            _band.Tag = this;
            _view.Bands.Add(_band);

            // The line and the band share one clipping setting.
            _valueLine.LimitYToStackSegment = _band.LimitYToStackSegment = _limitYToStackSegment;


            ChartRoutines.UpdateLineAndPointStyle(_valueLine, LineWidth, LineColor);

            // No fixed range is set here; FitSegmentYAxis sizes the axis on each value update.
            _segmentYAxis.Title.Text = Title;

            _label = new ValueLabel(_owner, _axisX, _segmentYAxis);
            _label.SetValueLabelColor(LineColor);
            _label.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_label);

            // Set last, after every chart object has been created.
            _objectsConstructed = true;
        }

        internal override void AttachToChart(TradingChart owner)
        {
            base.AttachToChart(owner);
            _axisX = _owner._xAxis;
            _constructObjects();
        }

        internal override void RemoveIndicator()
        {
            // The line and the band are removed from their view collections and disposed, and the
            // label is disposed, before the base class cleans up.
            _view.PointLineSeries.Remove(_valueLine);
            _valueLine.Dispose();

            _view.Bands.Remove(_band);
            _band.Dispose();


            _label.Dispose();

            base.RemoveIndicator();
        }

        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            return Title;
        }

        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            // Ignores the series argument and reports the leading bars that have no value.
            return _calculatedValuesStart;
        }

        /// <summary>
        /// Gets indicator value arrays.
        /// Always contains single value array with values of indicators line series.
        /// </summary>
        /// <returns>Indicator value arrays.</returns>
        public override double[][] GetIndicatorValues()
        {
            // One array only, so 0 is the only valid _sourceIndex for an indicator reading from
            // this one.
            return new double[][] { _valueLine.GetYValues() };
        }

        /// <summary>
        /// The bar count comes from the high array before any replacement, and
        /// _calculatedValuesStart is measured against that count.
        /// </summary>
        internal double[] _ChangeValuesIfNeeded(double[] highValues, double[] lowValues, double[] closeValues, int cciPeriodCount)
        {
            double[] values = highValues;
            int valuesCount = values.Length;

            // Reset on every call; only a source indicator sets a non-zero offset.
            _offset = 0;

            if (_sourceIndicator != null)
            {
                double[][] sourceValues = _sourceIndicator.GetIndicatorValues();

                // An index outside the source's arrays falls back to the first one.
                if (_sourceIndex < 0 || _sourceIndex + 1 > sourceValues.Length)
                {
                    _sourceIndex = 0;
                }

                values = sourceValues[_sourceIndex];
                // Inherits the source's shift so that plotted points stay aligned with their bars.
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField.HasValue)
            {
                // Field values come from the chart's current data. Any field without a case leaves
                // the high array as the input.
                OhlcData[] ohlcData = _owner.GetCurrentData();
                switch (_sourceField.Value)
                {
                    case OhlcField.Open:
                        values = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.High:
                        values = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.Low:
                        values = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.Close:
                        values = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.Volume:
                        values = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.OpenInterest:
                        values = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlcData);
                        break;
                }
            }

            // The first argument may now be a replacement series, but low and close stay as they
            // were passed in.
            double[] ret = TechnicalAnalysisRoutines.CalculateCommodityChannelIndex(values, lowValues, closeValues, cciPeriodCount);

            if (ret != null)
            {
                // With 100 bars and 81 results, 19 leading bars are skipped.
                _calculatedValuesStart = valuesCount - ret.Length;
            }
            else
            {
                // A null result counts as no skipped bars.
                _calculatedValuesStart = 0;
            }


            return ret;
        }


        internal void _updateCCIValues(double[] dateTimes, double[] cciValues)
        {
            // Cleared first, so null input leaves the line empty and the label is given
            // double.MaxValue instead of a reading.
            _valueLine.Clear();
            if (dateTimes != null && cciValues != null)
            {
                double[] cciOxAxisValues = new double[cciValues.Length];
                for (int i = 0; i < cciValues.Length; i++)
                {
                    // Each plotted point takes the X of the bar past those skipped during warm-up
                    // plus the source indicator's offset. With 100 bars and period 20 giving 81
                    // results, the shift is 19.
                    cciOxAxisValues[i] = dateTimes[i + _calculatedValuesStart + _offset];
                }

                _valueLine.AddPoints(cciOxAxisValues, cciValues, false);

                // The label shows the newest value, which requires at least one result.
                _label.SetValueLabelPositionAndText(cciValues[cciValues.Length - 1]);

            }
            else
            {
                _label.SetValueLabelPositionAndText(double.MaxValue);
            }

            // Every indicator on the chart, this one included, is told that this indicator
            // changed.
            foreach (Indicator i in _owner.Indicators)
            {
                i.OnSourceUpdated(this);
            }

            // Refits the segment's Y axis to the new points.
            FitSegmentYAxis();
        }

        internal override void ApplyValueLabelStyle(ValueLabelType valueLabel)
        {
            _label.SetValueLabelType(valueLabel);
        }


        /// <summary> 
        /// Commodity Channel Index PeriodCount.
        /// Value must be >= 1.
        /// Default value is 20.
        /// </summary>
        [Description("The number of time periods used in the Commodity Channel Index calculation, set to 20 periods by default.")]

        [DefaultValue(typeof(int), "20")]
        public int PeriodCount
        {
            get { return _cciPeriodCount; }
            set
            {
                // Values below 1 are clamped, so 0 or -3 become 1.
                if (value < 1)
                {
                    value = 1;
                }
                _cciPeriodCount = value;
                // Before attachment only the field is stored; afterwards the change triggers a
                // data update.
                if (_valueLine != null)
                {
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }


        /// <summary>
        /// Commodity Channel Index LineColor.
        /// </summary>
        [Description("Gets or sets the color of the Commodity Channel Index line.")]
        public Color LineColor
        {
            get { return _lineColor; }
            set
            {
                _lineColor = value;
                if (_valueLine != null)
                {
                    // Deferred through ApplyIfConstructed; it recolours both the line and the
                    // label.
                    ApplyIfConstructed(delegate
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_valueLine, _lineWidth, _lineColor);
                        _label.SetValueLabelColor(_lineColor);

                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary>
        /// Commodity Channel Index LineWidth.
        /// Default value is 2.
        /// </summary>
        [Description("Gets or sets the width of the Commodity Channel Index line.")]

        [DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get
            {
                return _lineWidth;
            }
            set
            {
                _lineWidth = value;

                if (_valueLine != null)
                {
                    ApplyIfConstructed(delegate
                    {
                        // Reapplies the style with the new width and the current colour.
                        ChartRoutines.UpdateLineAndPointStyle(_valueLine, _lineWidth, LineColor);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary>
        /// Commodity Channel Index OverboughtLevel.
        /// Default value is 100.
        /// </summary>
        [Description("Overbought level. Values above this are considered overbought. Default value is 100.")]

        [DefaultValue(typeof(double), "100")]
        public double OverboughtLevel
        {
            get { return _overBoughtLevel; }
            set
            {
                _overBoughtLevel = value;
                if (_band != null)
                {
                    ApplyIfConstructed(delegate
                    {
                        // The band is reset with both edges, reading the other edge through its
                        // property.
                        _band.SetValues(OversoldLevel, _overBoughtLevel);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary>
        /// Commodity Channel Index OversoldLevel.
        /// Default value is -100.
        /// </summary>
        [Description("Oversold level. Values below this are considered oversold. Default value is -100.")]

        [DefaultValue(typeof(double), "-100")]
        public double OversoldLevel
        {
            get { return _overSoldLevel; }
            set
            {
                _overSoldLevel = value;
                if (_band != null)
                {
                    ApplyIfConstructed(delegate
                    {
                        // Same as the overbought setter, with the new lower edge first.
                        _band.SetValues(_overSoldLevel, OverboughtLevel);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of the area between overbought and oversold levels.
        /// </summary>
        [Description("Gets or sets the color of the area between overbought and oversold levels.")]
        public Color FillColor
        {
            get { return _fillColor; }
            set
            {
                _fillColor = value;
                if (_band != null)
                {
                    ApplyIfConstructed(delegate
                    {
                        // Replaces only the fill colour; the solid fill mode set at construction
                        // stays.
                        _band.Fill.Color = _fillColor;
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
                // Both objects must exist, because the chained assignment below writes to each of
                // them.
                if (_valueLine != null && _band != null)
                {
                    ApplyIfConstructed(delegate
                    {
                        _valueLine.LimitYToStackSegment = _band.LimitYToStackSegment = _limitYToStackSegment;
                        _label.SetVisibilityOfYOutofBoundsValue(_limitYToStackSegment);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }



    }
}
