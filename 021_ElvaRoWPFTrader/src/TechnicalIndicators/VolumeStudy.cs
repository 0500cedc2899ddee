/*
 * Draws traded volume as vertical bars in its own chart segment, split between an up collection
 * and a down collection when TwoColors is on. CompleteWithChart binds the main X axis and builds
 * both collections, an extra bar series, the value label and a range-change handler that resets
 * the Y label format. CalculateComplete turns X values, per-bar direction flags and volumes into
 * bars. It fills the LineCollectionData and VerticalBarsStat that the ILineSettings members read
 * back for bar width and ownership, then signals all indicators and fits the Y axis. OnRemove
 * detaches the handler and disposes everything initCollections created.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    ///     Displays the traded volume for each data point as vertical bars.
    /// </summary>
    public class VolumeStudy : SegmentIndicator, ILineSettings
    {
        private AxisX _xAxis;

        /// <summary>
        ///     LineCollection used for UP values.
        /// </summary>
        internal LineCollection _barSeries;

        /// <summary>
        ///     LineCollection used for DOWN values.
        /// </summary>
        internal LineCollection _barSeries2;

        internal ValueLabelLine _valueLabel;
        /// <summary>
        /// Last volumes given to CalculateComplete, returned as they are by GetIndicatorValues;
        /// null before the first calculation.
        /// </summary>
        internal double[] results;
        /// <summary>
        /// First and last X and the point count of the latest bars; GetWidth derives the bar width
        /// from them.
        /// </summary>
        internal VerticalBarsStat _stat;
        /// <summary>
        /// Per-point X, volume and owning collection from the latest calculation, handed out by
        /// GetOwner.
        /// </summary>
        internal LineCollectionData _data;
        /// <summary>
        /// Extra bar series added to the same view; only SetColor changes its fill colour and
        /// title.
        /// </summary>
        private BarSeries extraSeries;
        private const string DefaultTitle = "Volume";
        private static Color AppColor = Definitions.DeepYellow;

        public VolumeStudy()
            : base(null, null)
        {
            Title = "Volume";
            Color = Definitions.AppearanceSettings.VolumeIndicatorColor;
        }

        private void initCollections()
        {
            // Without a view nothing is built and the collections stay null, which the property
            // callbacks and SetWidth check for.
            if(OwnerView == null)
            {
                return;
            }
            // UP collection
            _barSeries = new LineCollection(OwnerView, _xAxis, yAxisSeg)
            {
                Tag = this,
                Highlight = Highlight.None,
                LineStyle = {Color = TwoColors ? Definitions.AppearanceSettings.CandleUpColor : Color},
                Title = {Text = Title},
                AllowUserInteraction = false,
                LimitYToStackSegment = LimitYToStackSegment
            };

            // The up collection takes the candle-up colour in two-colour mode and Color otherwise.
            OwnerView.LineCollections.Add(_barSeries);

            // DOWN collection
            _barSeries2 = new LineCollection(OwnerView, _xAxis, yAxisSeg)
            {
                Tag = this,
                Highlight = Highlight.None,
                LineStyle = { Color = Definitions.AppearanceSettings.CandleDownColor },
                Title = { Text = Title },
                AllowUserInteraction = false,
                LimitYToStackSegment = LimitYToStackSegment
            };

            OwnerView.LineCollections.Add(_barSeries2);

            yAxisSeg.Title.Text = Title;
            yAxisSeg.AutoFormatLabels = false;
            // Subscribed here and unsubscribed first in OnRemove, so the segment axis keeps no
            // handler after removal.
            yAxisSeg.RangeChanged += OnRangeChanged;

            extraSeries = new BarSeries(OwnerView, _xAxis, yAxisSeg);
            extraSeries.Fill.Style = RectFillStyle.ColorOnly;
            extraSeries.Fill.GradientFill = GradientFill.Linear;
            extraSeries.AllowUserInteraction = false;
            OwnerView.BarSeries.Add(extraSeries);

            _valueLabel = new ValueLabelLine(OwnerChart, _xAxis, yAxisSeg);
            _valueLabel.SetValueLabelStyle(Color);
            // The label is hidden whenever the bars are clipped to their segment.
            _valueLabel.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(_valueLabel);
            IsInitialized = true;
        }

        internal override void OnRemove()
        {
            // The handler is detached before any collection is disposed.
            yAxisSeg.RangeChanged -= OnRangeChanged;
            OwnerView.LineCollections.Remove(_barSeries);
            _barSeries.Dispose();

            OwnerView.LineCollections.Remove(_barSeries2);
            _barSeries2.Dispose();

            OwnerView.BarSeries.Remove(extraSeries);
            extraSeries.Dispose();

            _valueLabel.Close();
            base.OnRemove();
        }

        internal override void CompleteWithChart(TradingChart chart)
        {
            base.CompleteWithChart(chart);
            _xAxis = OwnerChart.xAxisMain;
            initCollections();
        }

        internal override string GetSeriesTitle(SeriesBaseXY series)
        {
            return Title;
        }

        /// <summary>
        ///     Gets a collection of doubles that contains the calculated values for all points. If no indicator
        ///     values calculated, method returns null.
        /// </summary>
        /// <returns>An array of doubles containing indicator values or null.</returns>
        public override double[][] GetIndicatorValues()
        {
            return new double[][] { results };
        }

        private void OnRangeChanged(object sender, RangeChangedEventArgs e)
        {
            // Compares the wanted label format with the axis's current one; on a mismatch this
            // render is cancelled and the new format is set, and once they match rendering is left
            // alone.
            var newLabels = ElvaRo.WPF.Trader.Routines.ChartRoutines.GetKMBLabelTextForAxisY(e.Axis);
            if (e.Axis.GetLabelsFormat() != newLabels) {
                e.CancelRendering = true;
                e.Axis.LabelsNumberFormat = newLabels;
            }            
        }

        internal void CalculateComplete(double[] xValues, bool[] bools, double[] result)
        {
            // Both collections are emptied first, so in two-colour mode neither keeps bars from an
            // earlier calculation.
            _barSeries.Lines = new SegmentLine[0];
            _barSeries2.Lines = new SegmentLine[0];

            results = result;

            // Needs at least one X value, since indexes 0 and newLength-1 are read; result and
            // bools are indexed per X value, so all three must be equally long.
            var newLength = xValues.Length;
            _stat.FirstX = xValues[0];
            _stat.LastX = xValues[newLength-1];
            _stat.Count = newLength;

            _data = new LineCollectionData();
            _data.XValues = xValues;
            _data.YValues = result;
            // Holds, for each point, the collection its bar was placed in.
            _data.Lines = new LineCollection[result.Length];

            // Builds one vertical bar per point, from a base of 0 up to its volume.
            var lines = ElvaRo.WPF.Trader.Routines.ChartRoutines.MakeLineCollectionVerticalBars(0d, xValues, result);

            if (TwoColors)
            {
                var upLines = new List<SegmentLine>();
                var downLines = new List<SegmentLine>();
                for (int i = 0; i < xValues.Length; i++)
                {
                    // A false flag sends the bar to the down collection and true to the up
                    // collection: flags {true, false, true} give up bars 0 and 2 and down bar 1.
                    if (bools[i] == false)
                    {
                        downLines.Add(lines[i]);
                        _data.Lines[i] = _barSeries2;
                        // Only the last bar sets the label colour, so the label matches the newest
                        // bar's direction.
                        if (i == xValues.Length - 1)
                        {
                            _valueLabel.SetValueLabelStyle(Definitions.AppearanceSettings.CandleDownColor);
                        }
                    }
                    else
                    {
                        upLines.Add(lines[i]);
                        _data.Lines[i] = _barSeries;
                        if (i == xValues.Length - 1)
                        {
                            _valueLabel.SetValueLabelStyle(Definitions.AppearanceSettings.CandleUpColor);
                        }
                    }
                }
                _barSeries.Lines = upLines.ToArray();
                _barSeries2.Lines = downLines.ToArray();
            }
            else
            {
                // In single-colour mode every bar goes to the up collection, the down collection
                // stays empty, and the label takes Color.
                _barSeries.Lines = lines;
                for (int i = 0; i < result.Length; i++)
                {
                    _data.Lines[i] = _barSeries;
                }
                _valueLabel.SetValueLabelStyle(Color);
            }

            // The label shows the newest volume.
            _valueLabel.SetValue(result[result.Length - 1]);
            Update(IndicatorUpdateFlags.Appearance);

            foreach (Indicator indicator in OwnerChart.Indicators)
            {
                indicator.SignalDataChange(this);
            }

            bool mutedYAxis = false;
            // Fits the segment's Y axis to the new bars after all other updates; the out flag is
            // not used.
            yAxisSeg.Fit(0, out mutedYAxis, false, false);
        }

        internal override void SetValueLabelStyle(ValueLabelType val)
        {
            _valueLabel.ConfigValueLabelType(val);
        }

        float ILineSettings.GetWidth()
        {
            // Bar width in pixels is the screen span from first to last X divided by the gaps
            // between points, floored, capped at 10, then narrowed by 0.5 unless it had to be
            // raised to 1. Over 10 points, a 360-pixel span gives floor(360/9) = 40, capped to 10,
            // returned as 9.5. A 45-pixel span gives 5, returned as 4.5, and a 5-pixel span gives
            // 0, raised to 1. With one point or none the result is 9.5.
            float xBW = 10f;
            if (this._stat.Count > 1)
            {
                xBW = (float)Math.Floor((this._xAxis.ValueToCoord(this._stat.LastX, true) - this._xAxis.ValueToCoord(this._stat.FirstX, true)) / (this._stat.Count - 1));
            }
            if (xBW > 10f)
            {
                xBW = 10f;
            }
            if (xBW < 1f)
            {
                xBW = 1f;
            }
            else
            {
                xBW -= 0.5f;
            }
            return xBW;
        }

        void ILineSettings.SetWidth(float calcBarWidth)
        {
            // Returns quietly when the collections were never built.
            if (_barSeries == null)
            {
                return;
            }
            // Both collections get the same width: the whole-pixel part of the request minus 0.5,
            // so 4.7 gives 3.5.
            _barSeries.LineStyle.Width = Math.Floor(calcBarWidth) - 0.5f;
            _barSeries2.LineStyle.Width = Math.Floor(calcBarWidth) - 0.5f;
        }

        void ILineSettings.SetColor(Color appColor, string appTitle)
        {
            // Only the extra bar series takes this colour and title; nothing happens when it does
            // not exist.
            if(extraSeries == null)
            {
                return;
            }
            extraSeries.Fill.Color = appColor;
            extraSeries.Title.Text = appTitle;
        }

        bool ILineSettings.IsVisible()
        {
            // Always reports visible.
            return true;
        }

        LineCollectionData ILineSettings.GetOwner()
        {
            // Returns the data from the latest CalculateComplete, or null before it.
            return _data;
        }

        /// <summary>
        ///     When enabled, the Volume bars are colored based on the OHLC-data's candlestick/bar color of that day.
        /// </summary>
        [Description("When enabled, the Volume bars are colored based on the OHLC-data's candlestick/bar color of that day.")]
        [DefaultValue(true)]
        public bool TwoColors
        {
            get { return (bool)GetValue(TwoColorsProperty); }
            set { SetValue(TwoColorsProperty, value); }
        }

        /// <summary>
        ///     Gets or sets the color of the Volume indicator. Has effect only when two-colored Volume bars are not used.
        /// </summary>
        [Description("Gets or sets the color of the Volume indicator. Has effect only when two-colored Volume bars are not used.")]
        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        /// <summary>
        ///     Indicator is clipped outside the segment it belongs to.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }

        private static void OnTwoColorsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (VolumeStudy)d;
            // Returns early until both collections exist.
            if (indicator._barSeries == null || indicator._barSeries2 == null) return;
            indicator.Begin_InternalChange(() =>
            {
                // Turning two-colour mode off gives the up collection Color, turning it on gives
                // it the candle-up colour; a data update follows because bars are split between
                // the collections only in CalculateComplete.
                if ((bool)e.NewValue == false)
                {
                    indicator._barSeries.LineStyle.Color = indicator.Color;
                }
                else
                {
                    indicator._barSeries.LineStyle.Color = Definitions.AppearanceSettings.CandleUpColor;
                }
                indicator.Update(IndicatorUpdateFlags.Data);
            });
        }

        private static void OnColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (VolumeStudy)d;
            if (indicator._barSeries == null) return;
            indicator.Begin_InternalChange(() =>
            {
                // The up collection and the value label follow Color only in single-colour mode. In
                // two-colour mode the up collection keeps the candle-up colour and
                // CalculateComplete sets the label colour per bar.
                if (indicator.TwoColors == false)
                {
                    indicator._barSeries.LineStyle.Color = (Color)e.NewValue;
                    indicator._valueLabel.SetValueLabelStyle((Color)e.NewValue);
                }
                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        private static void OnLimitYToStackSegmentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (VolumeStudy)d;
            if (indicator._barSeries == null || indicator._barSeries2 == null) return;
            indicator.Begin_InternalChange(() =>
            {
                // Both collections share one clipping setting, and the label hides whenever
                // clipping is on.
                indicator._barSeries.LimitYToStackSegment = indicator._barSeries2.LimitYToStackSegment = (bool)e.NewValue;
                indicator._valueLabel.SetHidden((bool)e.NewValue);
                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// Defaults match the DefaultValue attributes: two colours on and clipping on.
        /// </summary>
        public static readonly DependencyProperty TwoColorsProperty = DependencyProperty.Register("TwoColors", typeof(bool), typeof(VolumeStudy), new PropertyMetadata(true, OnTwoColorsPropertyChanged));
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(VolumeStudy), new PropertyMetadata(Definitions.AppearanceSettings.VolumeIndicatorColor, OnColorPropertyChanged));
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register("LimitYToStackSegment", typeof(bool), typeof(VolumeStudy), new PropertyMetadata(true, OnLimitYToStackSegmentPropertyChanged));
    }
}
