/*
 * Draws volume as vertical bars in the indicator's own segment, split across two line collections
 * so that up and down bars can carry different colours. buildIndicator creates the two
 * collections, a BarSeries whose fill and title are set through IBarSeries_MACD, a Y-axis
 * RangeChanged handler and a value label; RemoveIndicator unhooks and disposes all of them.
 * setData builds one vertical segment per X value and, when TwoColors is on, sorts each into the
 * up or down collection by upValues. It also records the first X, last X and count in _statistics
 * and the owning collection of each bar in _volumeThisIndicator. It then updates the label,
 * notifies the other indicators and refits the axis. The IBarSeries_MACD members derive a bar
 * width from _statistics and expose the per-bar data.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// Class for Volume indicator.
    /// </summary>
    public class VolumeStudy : SegmentIndicator, IBarSeries_MACD
    {
        /// <summary>
        /// Field default only; the constructor replaces it with the appearance setting.
        /// </summary>
        static Color DEFAULT_VOLUME_INDICATOR_COLOR = Definitions.DeepYellow;
        const string _defaultTitleText = "Volume";

        AxisX _xAxis;
        internal LineCollection _volumeUpSeries;
        internal LineCollection _volumeDownSeries;
        internal ValueLabel _valueLabelHelper;
        internal bool _barColorsFromData = true;
        internal Color _color = DEFAULT_VOLUME_INDICATOR_COLOR;
        /// <summary>
        /// The volume array from the latest setData, returned as element 0 by GetIndicatorValues;
        /// null before the first setData.
        /// </summary>
        internal double[] _yValues;
        /// <summary>
        /// First X, last X and bar count from the latest setData; GetCorrentWidth reads them to
        /// estimate pixel spacing.
        /// </summary>
        internal VerticalBarsStat _statistics;
        /// <summary>
        /// Per-bar X, Y and the collection that holds each bar; rebuilt on every setData and
        /// returned through GetVerticalBarsData.
        /// </summary>
        internal LineCollectionData _volumeThisIndicator;

        internal bool _limitYToStackSegment = true;

        BarSeries _volumeWidthRef;

        /// <summary>
        /// Constructs a Volume indicator.
        /// </summary>
        public VolumeStudy() : base(null, null)
        {
            this.Title = Localization.Strings.Volume_Title;
            this._color = Definitions.AppearanceSettings.VolumeIndicatorColor;
        }

        private void buildIndicator()
        {
            // Without a view nothing is built, so the series fields stay null; the property
            // setters and SetLineWidth check for that.
            if (this._view == null)
                return;

            _volumeUpSeries = new LineCollection(_view, _xAxis, _segmentYAxis);
            _volumeUpSeries.Tag = this;
            _volumeUpSeries.Highlight = Highlight.Off;
            // In two-colour mode the up collection uses the candle-up colour, otherwise Color. The
            // down collection always uses the candle-down colour and only receives bars in
            // two-colour mode.
            _volumeUpSeries.LineStyle.Color = this.TwoColors ? Definitions.AppearanceSettings.CandleUpColor : this.Color;
            _volumeUpSeries.Title.Text = this.Title;
            _volumeUpSeries.AllowUserInteraction = false;
            _volumeUpSeries.LimitYToStackSegment = this.LimitYToStackSegment;
            this._view.LineCollections.Add(_volumeUpSeries);

            _volumeDownSeries = new LineCollection(_view, _xAxis, _segmentYAxis);
            _volumeDownSeries.Tag = this;
            _volumeDownSeries.Highlight = Highlight.Off;
            _volumeDownSeries.LineStyle.Color = Definitions.AppearanceSettings.CandleDownColor;
            _volumeDownSeries.Title.Text = this.Title;
            _volumeDownSeries.AllowUserInteraction = false;
            _volumeDownSeries.LimitYToStackSegment = this.LimitYToStackSegment;
            this._view.LineCollections.Add(_volumeDownSeries);

            _segmentYAxis.Title.Text = this.Title;
            // Automatic formatting is turned off because volumeValueAxisRangeChanged chooses the
            // label format instead.
            _segmentYAxis.AutoFormatLabels = false;
            // Unsubscribed at the start of RemoveIndicator, so the handler does not outlive the
            // indicator.
            _segmentYAxis.RangeChanged += volumeValueAxisRangeChanged;

            _volumeWidthRef = new BarSeries(_view, _xAxis, _segmentYAxis);
            _volumeWidthRef.Fill.Style = RectFillStyle.ColorOnly;
            _volumeWidthRef.Fill.GradientFill = GradientFill.Solid;
            _volumeWidthRef.AllowUserInteraction = false;

            this._view.BarSeries.Add(_volumeWidthRef);

            _valueLabelHelper = new ValueLabel(_owner, _xAxis, _segmentYAxis);
            _valueLabelHelper.SetValueLabelColor(this.Color);
            _valueLabelHelper.SetVisibilityOfYOutofBoundsValue(this.LimitYToStackSegment);
            _owner._indicatorPanes.Add(_valueLabelHelper);

            this._objectsConstructed = true;
        }

        internal override void RemoveIndicator()
        {
            _segmentYAxis.RangeChanged -= volumeValueAxisRangeChanged;

            _view.LineCollections.Remove(_volumeUpSeries);
            _volumeUpSeries.Dispose();

            _view.LineCollections.Remove(_volumeDownSeries);
            _volumeDownSeries.Dispose();

            _view.BarSeries.Remove(_volumeWidthRef);
            _volumeWidthRef.Dispose();

            _valueLabelHelper.Dispose();

            base.RemoveIndicator();
        }

        internal override void AttachToChart(TradingChart owner)
        {
            base.AttachToChart(owner);
            this._xAxis = _owner._xAxis;
            buildIndicator();
        }

        internal override string GetCursorTitle(SeriesBaseXY ser)
        {
            return this.Title;
        }

        /// <summary>
        /// Retrieves the location and amount of points in the elements within the array returned from GetIndicatorValues.
        /// </summary>
        /// <returns>Locations and amount of points in the indicator's elements.</returns>
        public override double[][] GetIndicatorValues()
        {
            return new double[][] {
                _yValues,
            };
        }

        void volumeValueAxisRangeChanged(object sender, RangeChangedEventArgs e)
        {
            // Just a simple adjustment for Volume indicator Y-axis value labels...

            string format = ChartRoutines.GetABCSuffix(e.Axis);
            // When the computed suffix format differs from the current one, this render is
            // cancelled and the new format is applied.
            if (e.Axis.GetLabelsFormat() != format)
            {
                e.CancelRendering = true;
                e.Axis.LabelsNumberFormat = format;
            }
        }

        internal void setData(double[] xValues, bool[] upValues, double[] yValues)
        {
            // Both collections are emptied first so bars from the previous data set do not linger.
            this._volumeUpSeries.Lines = new SegmentLine[] { };
            this._volumeDownSeries.Lines = new SegmentLine[] { };
            this._yValues = yValues;

            // xValues must be non-empty, because element 0 and element len-1 are read. upValues
            // and yValues must be at least as long for the loops below.
            int len = xValues.Length;
            this._statistics.FirstX = xValues[0];
            this._statistics.LastX = xValues[len - 1];
            this._statistics.Count = len;

            this._volumeThisIndicator = new LineCollectionData();
            this._volumeThisIndicator.xValues = xValues;
            this._volumeThisIndicator.yValues = yValues;
            // One slot per bar, filled below with the collection that draws it.
            this._volumeThisIndicator.lineCollections = new LineCollection[yValues.Length];

            // lines[i] corresponds to xValues[i], which the split loop relies on when it picks
            // bars by index.
            SegmentLine[] lines = ChartRoutines.MakeLineCollectionVerticalBars(0, xValues, yValues);
            if (TwoColors)
            {
                System.Collections.Generic.List<SegmentLine> upLines = new System.Collections.Generic.List<SegmentLine>();
                System.Collections.Generic.List<SegmentLine> downLines = new System.Collections.Generic.List<SegmentLine>();
                for (int i = 0; i < xValues.Length; i++)
                {
                    // Each bar goes to the collection matching its upValues entry. The last bar
                    // also sets the label colour; for example, a final down bar gives a
                    // candle-down-coloured label.
                    if (upValues[i])
                    {
                        upLines.Add(lines[i]);
                        this._volumeThisIndicator.lineCollections[i] = _volumeUpSeries;
                        if (i == xValues.Length - 1)
                            _valueLabelHelper.SetValueLabelColor(Definitions.AppearanceSettings.CandleUpColor);
                    }
                    else
                    {
                        downLines.Add(lines[i]);
                        this._volumeThisIndicator.lineCollections[i] = _volumeDownSeries;
                        if (i == xValues.Length - 1)
                            _valueLabelHelper.SetValueLabelColor(Definitions.AppearanceSettings.CandleDownColor);
                    }
                }

                _volumeUpSeries.Lines = upLines.ToArray();
                _volumeDownSeries.Lines = downLines.ToArray();
            }
            else
            {
                // In single-colour mode every bar goes into the up collection, and the down
                // collection stays empty from the reset above.
                _volumeUpSeries.Lines = lines;
                for (int i = 0; i < yValues.Length; i++)
                    this._volumeThisIndicator.lineCollections[i] = _volumeUpSeries;

                _valueLabelHelper.SetValueLabelColor(this.Color);
            }
            // The label shows the most recent volume.
            _valueLabelHelper.SetValueLabelPositionAndText(yValues[yValues.Length - 1]);
            this.Update(IndicatorUpdateFlags.Appearance);

            // Recalculate value labels
            for (int i = 0; i < _owner.Indicators.Count; i++)
                _owner.Indicators[i].OnSourceUpdated(this);

            // Refit the Y-axis so that Volume doesn't get clipped by other indicators.
            bool fittingRequired;
            // The axis is refitted last, after the other indicators have been notified; the
            // fittingRequired result is not used.
            _segmentYAxis.Fit(0, out fittingRequired, false, false);
        }

        internal override void ApplyValueLabelStyle(ValueLabelType type)
        {
            _valueLabelHelper.SetValueLabelType(type);
        }

        /// <summary>
        /// Width comes from the pixel distance between the first and last bar divided by the number
        /// of gaps. The result is floored, capped at 10, raised to 1 if below it, and otherwise
        /// reduced by 0.5. For example, 100 px to 500 px over 81 bars gives 400/80 = 5, which
        /// returns 4.5. With one bar or none, the default 10 returns 9.5.
        /// </summary>
        float IBarSeries_MACD.GetCorrentWidth()
        {
            float ret = 10;
            if (_statistics.Count > 1)
                ret = (float)Math.Floor((double)(_xAxis.ValueToCoord(_statistics.LastX, true) - _xAxis.ValueToCoord(_statistics.FirstX, true)) / (_statistics.Count - 1));

            if (ret > 10)
                ret = 10;
            if (ret < 1)
                ret = 1;
            else
                ret -= 0.5f;

            return ret;
        }

        /// <summary>
        /// Only the up collection is null-checked; both collections are created together in
        /// buildIndicator.
        /// </summary>
        void IBarSeries_MACD.SetLineWidth(float thickness)
        {
            if (this._volumeUpSeries == null)
                return;

            // The thickness is floored and reduced by 0.5; for example, 4.5 becomes 3.5.
            this._volumeUpSeries.LineStyle.Width = Math.Floor(thickness) - 0.5;
            this._volumeDownSeries.LineStyle.Width = Math.Floor(thickness) - 0.5;
        }

        void IBarSeries_MACD.SetTitle(Color clr, string txt)
        {
            if (this._volumeWidthRef == null)
                return;

            this._volumeWidthRef.Fill.Color = clr;
            this._volumeWidthRef.Title.Text = txt;
        }

        /// <summary>
        /// Always reports active.
        /// </summary>
        bool IBarSeries_MACD.IsActive()
        {
            return true;
        }

        /// <summary>
        /// Null until the first setData.
        /// </summary>
        LineCollectionData IBarSeries_MACD.GetVerticalBarsData()
        {
            return this._volumeThisIndicator;
        }

        #region Public properties
        /// <summary>
        /// When enabled, the Volume bars are colored based on the OHLC-data's candlestick/bar color of that day.
        /// </summary>
        [Description(@"When enabled, the Volume bars are colored based on the OHLC-data's candlestick/bar color of that day.")]
        [DefaultValue(true)]
        public bool TwoColors
        {
            get { return this._barColorsFromData; }
            set
            {
                this._barColorsFromData = value;

                // Only the up collection is recoloured. The bars are re-split by the data update,
                // because setData decides which collection each bar goes into.
                if (this._volumeUpSeries != null && this._volumeDownSeries != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        if (value == false)
                            _volumeUpSeries.LineStyle.Color = this.Color;
                        else
                            _volumeUpSeries.LineStyle.Color = Definitions.AppearanceSettings.CandleUpColor;

                        Update(IndicatorUpdateFlags.Data);
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of the Volume indicator. Has effect only when two-colored Volume bars are not used.
        /// </summary>
        [Description(@"Gets or sets the color of the Volume indicator. Has effect only when two-colored Volume bars are not used.")]
        public Color Color
        {
            get { return this._color; }
            set
            {
                this._color = value;

                if (this._volumeUpSeries != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        // In two-colour mode the colour is stored but not shown; the TwoColors
                        // setter applies it when two-colour mode is switched off.
                        if (!TwoColors)
                            _volumeUpSeries.LineStyle.Color = value;
                        if (!TwoColors)
                            _valueLabelHelper.SetValueLabelColor(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary>
        /// When enabled, the indicator is clipped outside of the segment it belongs to.
        /// </summary>
		[System.ComponentModel.Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return this._limitYToStackSegment; }
            set
            {
                this._limitYToStackSegment = value;

                if (this._volumeUpSeries != null && this._volumeDownSeries != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        // The chained assignment sets the same flag on both collections.
                        _volumeUpSeries.LimitYToStackSegment = 
                            _volumeDownSeries.LimitYToStackSegment = value;
                        _valueLabelHelper.SetVisibilityOfYOutofBoundsValue(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }
        #endregion
    }
}
