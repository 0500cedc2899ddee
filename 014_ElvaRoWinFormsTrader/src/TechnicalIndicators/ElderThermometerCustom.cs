/*
 * Draws an Elder thermometer in its own chart segment as a set of vertical bars, each coloured
 * bull or bear. The input comes from a source indicator's series, from a field of the owner's
 * price data, or from the array the caller passes. CalculatePriceData runs the thermometer
 * calculation and records the lookback and offset. UpdateLineCollections then uses those two
 * values to line each bar up with its timestamp. It sorts the bars into two line collections,
 * moves the value label and notifies the owner's indicators. AttachToChart must run first, since
 * Construct builds every drawing object those steps use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Titles;
using Definitions = ElvaRo.WinForms.Trader.Definitions;
using System.Runtime.CompilerServices;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// Segment indicator that also implements IBarSeries_MACD, so the chart can ask it for bar
    /// width, per-bar data and a title fill; _result holds the values last drawn and is what
    /// GetIndicatorValues hands to indicators that use this one as their source.
    /// </summary>
    public class ElderThermometerCustom : SegmentIndicator, IBarSeries_MACD
    {
        /// <summary>
        /// Despite its name, _y holds the owner's main x-axis; AttachToChart assigns it, and it
        /// serves as the horizontal axis of every drawn object and converts bar timestamps to
        /// pixels in GetCorrentWidth.
        /// </summary>
        AxisX _y;
        internal LineCollection LCThermometerBull;
        internal LineCollection LCThermometerBear;
        internal VerticalBarsStat StatisticsLines;
        /// <summary>
        /// Index-aligned timestamp, value and owning line collection for each bar; rebuilt by every
        /// UpdateLineCollections call that has data, returned through GetVerticalBarsData, and null
        /// until then.
        /// </summary>
        internal LineCollectionData LineArray;
        private BarSeries BarSeries;
        internal ValueLabel TitleLabel;
        internal double[] _result;
        internal int _lookbackPeriods;
        private const string _pluginFriendlyName = "Elder Thermometer Custom";
        internal int _period = 21;
        internal Color _bullColor = Definitions.AppearanceSettings.CandleUpColor;
        internal Color _bearColor = Definitions.AppearanceSettings.CandleDownColor;
        internal bool _limitToStack = true;

        #region HELPER METHODS
        /// <summary>
        /// Creates the two coloured line collections, the bar series and the value label,
        /// registering each with the view or the owner's panes; it reads the current settings, so
        /// colours and clipping set before attachment carry over.
        /// </summary>
        void Construct()
        {
            #region LineCollection (LCThermometerBull)
            LCThermometerBull = new LineCollection(_view, _y, _segmentYAxis);
            LCThermometerBull.Tag = this;
            LCThermometerBull.Highlight = Highlight.None;
            LCThermometerBull.LineStyle.Color = this.BullColor;
            LCThermometerBull.Title.Text = this.Title;
            LCThermometerBull.AllowUserInteraction = false;
            LCThermometerBull.LimitYToStackSegment = this.LimitYToStackSegment;
            _view.LineCollections.Add(LCThermometerBull);
            #endregion

            #region LineCollection (LCThermometerBear)
            LCThermometerBear = new LineCollection(_view, _y, _segmentYAxis);
            LCThermometerBear.Tag = this;
            LCThermometerBear.Highlight = Highlight.None;
            LCThermometerBear.LineStyle.Color = this.BearColor;
            LCThermometerBear.Title.Text = this.Title;
            LCThermometerBear.AllowUserInteraction = false;
            LCThermometerBear.LimitYToStackSegment = this.LimitYToStackSegment;
            _view.LineCollections.Add(LCThermometerBear);
            #endregion

            #region Axis X
            _segmentYAxis.Title.Text = this.Title;
            #endregion

            #region BarSeries
            BarSeries = new BarSeries(_view, _y, _segmentYAxis);
            BarSeries.Fill.Style = RectFillStyle.ColorOnly;
            BarSeries.Fill.GradientFill = GradientFill.Solid;
            BarSeries.AllowUserInteraction = false;
            _view.BarSeries.Add(BarSeries);
            #endregion

            #region TitleLabel
            this.TitleLabel = new ValueLabel(base._owner, _y, _segmentYAxis);
            this.TitleLabel.SetValueLabelColor(this.BullColor);
            this.TitleLabel.SetVisibilityOfYOutofBoundsValue(this.LimitYToStackSegment);
            base._owner._indicatorPanes.Add(this.TitleLabel);
            #endregion

            // Marks the drawing objects as built; the property setters route their changes through
            // ApplyIfConstructed.
            _objectsConstructed = true;
        }

        /// <summary>
        /// Requires Construct to have run; each object is taken out of its view collection before
        /// being disposed, and the base removal comes last, after this indicator's own objects are
        /// gone.
        /// </summary>
        internal override void RemoveIndicator()
        {
            _view.LineCollections.Remove(LCThermometerBull);
            LCThermometerBull.Dispose();

            _view.LineCollections.Remove(LCThermometerBear);
            LCThermometerBear.Dispose();

            _view.BarSeries.Remove(BarSeries);
            BarSeries.Dispose();

            this.TitleLabel.Dispose();

            base.RemoveIndicator();
        }
        #endregion HELPER METHODS

        #region CONSTRUCTORS
        /// <summary>
        /// With no owner yet, the setters called here find no label or collections and only store
        /// the colours.
        /// </summary>
        public ElderThermometerCustom() : base(null, null)
        {
            this.Title = _pluginFriendlyName;
            this.BullColor = Definitions.AppearanceSettings.CandleUpColor;
            this.BearColor = Definitions.AppearanceSettings.CandleDownColor;
        }
        #endregion

        #region UTILITY METHODS
        internal override void AttachToChart(TradingChart owner)
        {
            base.AttachToChart(owner);
            _y = _owner._xAxis;
            // Construction needs the owner's main x-axis, so it happens here rather than in the
            // constructor.
            Construct();

        }

       

        internal override string GetCursorTitle(SeriesBaseXY parent)
        {
            return this.Title;
        }

        /// <summary>
        /// Reports the lookback count, which is zero before any calculation.
        /// </summary>
        internal override int GetBufferSize(SeriesBaseXY parent = null)
        {
            return _lookbackPeriods;
        }
        #endregion

        #region IMPLEMENTED METHODS
        /// <summary>
        /// Exposes a single series, the combined bar values from the last UpdateLineCollections
        /// call; it is null before that call.
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            return new double[][] { _result };
        }

        /// <summary>
        /// Picks the input series, runs the thermometer calculation and derives the lookback;
        /// totalLength is read from the passed array before any replacement, so the lookback is
        /// measured against the caller's array length.
        /// </summary>
        internal void CalculatePriceData(double[] data, double[] highData, out double[] X, out double[] HL)
        {
            int totalLength = data.Length;

            _offset = 0;

            if (_sourceIndicator != null)
            {
                // Indicator has been provided as input for this indicator
                double[][] indicatorResult = _sourceIndicator.GetIndicatorValues();
                // A negative index, or one past the source's series count, falls back to the first
                // series; for example, index 3 with two series becomes 0.
                if (_sourceIndex < 0 || _sourceIndex + 1 > indicatorResult.Length)
                {
                    _sourceIndex = 0;
                }
                data = indicatorResult[_sourceIndex];
                // Inherit the source's offset so the timestamps also skip the periods the source
                // itself left out.
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField != null)
            {
                // Chart data is used as source
                OhlcData[] currentData = _owner.GetCurrentData();
                switch (_sourceField)
                {
                    case OhlcField.Open: data = OhlcDataRoutines.GetOpenValuesFromOhlcData(currentData); break;
                    case OhlcField.High: data = OhlcDataRoutines.GetHighValuesFromOhlcData(currentData); break;
                    case OhlcField.Low: data = OhlcDataRoutines.GetLowValuesFromOhlcData(currentData); break;
                    case OhlcField.Close: data = OhlcDataRoutines.GetCloseValuesFromOhlcData(currentData); break;
                    case OhlcField.Volume: data = OhlcDataRoutines.GetVolumeValuesFromOhlcData(currentData); break;
                    case OhlcField.OpenInterest: data = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(currentData); break;
                }
            }

            // highData is passed through unchanged, whichever input source was chosen above.
            TechnicalAnalysisRoutines.CalculateElderThermometerCustom(data, highData, this.PeriodCount, out X, out HL);

            if (X != null)
            {
                // For example, 100 input values and 79 outputs give a lookback of 21; without
                // output the lookback is 0.
                _lookbackPeriods = totalLength - X.Length;
            }
            else
            {
                _lookbackPeriods = 0;
            }
        }

        /// <summary>
        /// Rebuilds the bars from timestamps t and two value arrays of equal length; t must hold at
        /// least highs.Length plus the lookback plus the offset entries.
        /// </summary>
        internal void UpdateLineCollections(double[] t, double[] highs, double[] T)
        {
            // Clearing first means that a call with null input leaves both collections empty
            // instead of showing the previous bars.
            LCThermometerBull.Lines = new SegmentLine[0];
            LCThermometerBear.Lines = new SegmentLine[0];

            if (t != null && highs != null && T != null)
            {
                var updatedTimestamps = new double[highs.Length];
                for (int i = 0; i < highs.Length; i++)
                {
                    // Source values are one per input period while the series starts after the
                    // lookback, so each takes the timestamp the lookback count plus any
                    // offset inherited from a source indicator further on, to line the bars up with their
                    // periods.
                    updatedTimestamps[i] = t[i + _lookbackPeriods + _offset];
                }

                int dataLength = updatedTimestamps.Length;

                #region VerticalBarsStat (StatisticsLines)
                // These bounds and the count drive the bar spacing in GetCorrentWidth; at least
                // one value is needed, since index 0 and dataLength - 1 are read directly.
                this.StatisticsLines.FirstX = updatedTimestamps[0];
                this.StatisticsLines.LastX = updatedTimestamps[dataLength - 1];
                this.StatisticsLines.Count = dataLength;
                #endregion

                var values = new double[highs.Length];
                for (int i = 0; i < highs.Length; i++)
                {
                    // A bar takes the highs value when that value is nonzero and T is zero, and
                    // otherwise takes T; for example, highs 5 with T 0 gives 5, highs 5 with T 3
                    // gives 3, and highs 0 with T -2 gives -2.
                    if (highs[i] != 0 && T[i] == 0)
                    {
                        values[i] = highs[i];
                    }
                    else
                    {
                        values[i] = T[i];
                    }
                }

                _result = values;

                #region LineArray (LineArray)
                LineArray = new LineCollectionData();
                LineArray.xValues = updatedTimestamps;
                LineArray.yValues = values;
                LineArray.lineCollections = new LineCollection[values.Length];
                // segments[i] belongs to values[i] and updatedTimestamps[i]; the code below sorts
                // the segments into the two collections by the same test used for the values.
                var segments = ChartRoutines.MakeLineCollectionVerticalBars(0.0, updatedTimestamps, values);

                var LCBullLines = new List<SegmentLine>();
                // The first bar goes into the bull collection whatever its values, which is why
                // the loop below starts at 1.
                LCBullLines.Add(segments[0]);
                LineArray.lineCollections[0] = LCThermometerBull;

                var LCBearLines = new List<SegmentLine>();
                for (int i = 1; i < updatedTimestamps.Length; i++)
                {
                    // Same test as the value loop, so each bar's colour matches the array its
                    // height came from.
                    if (highs[i] != 0 && T[i] == 0)
                    {
                        LCBullLines.Add(segments[i]);
                        LineArray.lineCollections[i] = LCThermometerBull;
                    }
                    else
                    {
                        LCBearLines.Add(segments[i]);
                        LineArray.lineCollections[i] = LCThermometerBear;
                    }
                }

                this.LCThermometerBull.Lines = LCBullLines.ToArray();
                this.LCThermometerBear.Lines = LCBearLines.ToArray();

                // The appearance update follows the line assignment so that the new bars are the
                // ones redrawn.
                this.Update(IndicatorUpdateFlags.Appearance);

                // The label shows the last highs value in the bull colour when that value is
                // nonzero, and otherwise the last T value in the bear colour; unlike the bar test,
                // this test does not look at T.
                if (highs[highs.Length - 1] != 0)
                {
                    this.TitleLabel.SetValueLabelPositionAndText(highs[highs.Length - 1]);
                    this.TitleLabel.SetValueLabelColor(this.BullColor);
                }
                else
                {
                    this.TitleLabel.SetValueLabelPositionAndText(T[T.Length - 1]);
                    this.TitleLabel.SetValueLabelColor(this.BearColor);
                }



                #endregion LineArray (LineArray)
            }
            else
            {
                // Without data, the label is given Double.MaxValue as its position.
                this.TitleLabel.SetValueLabelPositionAndText(Double.MaxValue);
            }

            // Every indicator of the owner is notified, not only those using this one as source;
            // this runs after _result is replaced, so the notified indicators can read the new
            // values.
            foreach(Indicator ind in _owner.Indicators)
            {
                ind.OnSourceUpdated(this);
            }

            bool furtherUpdationNeeded;
            // Refit the segment's y-axis to the new bar heights; the out flag is not used.
            _segmentYAxis.Fit(0, out furtherUpdationNeeded, false, false);
        }

        /// <summary>
        /// Bar width in pixels is the pixel distance from the first bar to the last divided by the
        /// count minus one, floored, capped at 10, then raised to 1 if below 1 or else reduced by
        /// 0.5; for example, 300 pixels over 61 bars gives 4.5, 2000 pixels gives 9.5, and a single
        /// bar gives 9.5.
        /// </summary>
        float IBarSeries_MACD.GetCorrentWidth()
        {
            float gap = 10;
            if (StatisticsLines.Count > 1)
            {
                gap = (float)Math.Floor((_y.ValueToCoord(StatisticsLines.LastX, true) - _y.ValueToCoord(StatisticsLines.FirstX, true)) / (double)(StatisticsLines.Count - 1));
            }

            if (gap > 10)
            {
                gap = 10;
            }

            if (gap < 1)
            {
                gap = 1;
            }
            else
            {
                gap -= 0.5f;
            }

            return gap;
        }

        void IBarSeries_MACD.SetLineWidth(float height)
        {
            // The width is floored and then reduced by 0.5, so a height of 4.5 gives 3.5.
            this.LCThermometerBull.LineStyle.Width = Math.Floor((double)height) - 0.5;
            this.LCThermometerBear.LineStyle.Width = Math.Floor((double)height) - 0.5;
        }

        void IBarSeries_MACD.SetTitle(Color color, string title)
        {
            BarSeries.Fill.Color = color;
            BarSeries.Title.Text = title;
        }
        
        bool IBarSeries_MACD.IsActive()
        {
            return true;
        }

        LineCollectionData IBarSeries_MACD.GetVerticalBarsData()
        {
            return LineArray;
        }

        internal override void ApplyValueLabelStyle(ValueLabelType type)
        {
            TitleLabel.SetValueLabelType(type);
        }
        #endregion IMPLEMENTED METHODS

        #region SETTINGS
        /// <summary>
        /// The number of time periods when comparing current High/Low values to values n periods ago.
        /// </summary>
        [Description("The number of time periods when comparing current High/Low values to values n periods ago.")]
        [DefaultValue(typeof(int), "21")]
        public int PeriodCount
        {
            get { return _period; }
            set
            {
                // Periods below 1 are raised to 1; for example, 0 or -5 become 1.
                if (value < 1)
                {
                    value = 1;
                }

                _period = value;

                // Recalculation runs only once Construct has created both collections.
                if (this.LCThermometerBull != null && this.LCThermometerBear != null)
                {
                    this.Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of the bullish thermometer bars.
        /// </summary>
        [Description("Gets or sets the color of the bullish thermometer bars.")]
        public Color BullColor
        {
            get { return _bullColor; }
            set
            {
                // The label takes the new colour only if it currently shows the old bull colour,
                // so a label showing the bear colour is left alone; the comparison must come
                // before _bullColor is overwritten.
                if(this.TitleLabel != null && this.TitleLabel.valueLine.LineStyle.Color == _bullColor)
                {
                    this.TitleLabel.SetValueLabelColor(value);
                }

                _bullColor = value;

                if (this.LCThermometerBull != null)
                {
                    ApplyIfConstructed(new Action(() =>
                    {
                    this.LCThermometerBull.LineStyle.Color = value;
                    this.Update(IndicatorUpdateFlags.Appearance);
                }));
            }
            }
        }

        /// <summary>
        /// Gets or sets the color of the bearish thermometer bars.
        /// </summary>
        [Description("Gets or sets the color of the bearish thermometer bars.")]
        public Color BearColor
        {
            get { return _bearColor; }
            set
            {
                // Same rule as BullColor: the label switches only if it currently shows the old
                // bear colour.
                if (this.TitleLabel != null && this.TitleLabel.valueLine.LineStyle.Color == _bearColor)
                {
                    this.TitleLabel.SetValueLabelColor(value);
                }

                _bearColor = value;

                if(this.LCThermometerBear != null)
                {
                    ApplyIfConstructed(new Action(() =>
                    {
                    this.LCThermometerBear.LineStyle.Color = value;
                    this.Update(IndicatorUpdateFlags.Appearance);
                }));
            }
            }
        }

        /// <summary>
        /// Indicator is clipped outside the segment it belongs to.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public new bool LimitYToStackSegment
        {
            get { return _limitToStack; }
            set
            {
                _limitToStack = value;

                if (this.LCThermometerBull != null && this.LCThermometerBear != null)
                {
                    ApplyIfConstructed(new Action(() =>
                    {
                        // Both collections and the label's out-of-bounds visibility switch
                        // together, so the bars and the label clip alike.
                        this.LCThermometerBull.LimitYToStackSegment = this.LCThermometerBear.LimitYToStackSegment = value;
                        this.TitleLabel.SetVisibilityOfYOutofBoundsValue(value);
                        this.Update(IndicatorUpdateFlags.Appearance);
                    }));
                }
            }
        }
        #endregion SETTINGS
    }
}
