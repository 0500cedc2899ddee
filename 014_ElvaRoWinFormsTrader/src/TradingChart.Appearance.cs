/*
 * Applies a visual theme to the trading chart control and to everything drawn on it. SetAppearance
 * has two paths. While isUpdatingColors is false, a value whose integer is below 8 only switches
 * the chart's built-in ColorTheme, raises the flag and returns. Every other call takes an
 * AppearanceSettings entry indexed by the enum's integer value and publishes it through
 * Definitions.AppearanceSettings. It then pushes that entry's colors onto the color menu check
 * marks, series, data cursor, axes, indicators, drawing tools, event markers and annotations
 * inside one BeginUpdate/EndUpdate batch. After the batch it restyles the surrounding WinForms
 * buttons, menu items and menu strip renderers.
 */
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Trader.DrawingTools;
using ElvaRo.WinForms.Trader.TechnicalIndicators;
using System.Windows.Threading;
using System.Drawing.Imaging;
using Label = System.Windows.Forms.Label;
using Panel = System.Windows.Forms.Panel;

namespace ElvaRo.WinForms.Trader
{
    public partial class TradingChart : DataAwareControl
    {
        /// <summary>
        /// Sets the TradingChart appearance.
        /// </summary>
        public void SetAppearance(Appearance appearance)
        {
            // Without a chart the whole call does nothing. That includes the menu, button and
            // renderer updates further down, which are skipped as well.
            if (_chart == null)
                return;
            // Two paths meet here. While isUpdatingColors is false, a value whose integer is below
            // 8 only switches the chart's ColorTheme and leaves settings, series and controls
            // alone. Values of 8 or more always take the full path below, and so do values below 8
            // once the flag is true. Example: with the flag false, a first call with a value below
            // 8 sets the flag and the theme. A second call with the same value skips this block
            // and applies the full settings.
            if (isUpdatingColors == false && (int)appearance < 8)
            {
                // The flag is raised before the theme is assigned, and this method never lowers
                // it. This block therefore runs at most once until isUpdatingColors is set back to
                // false.
                isUpdatingColors = true;

                // Each named case maps to the ColorTheme of the same name, except Wall, which maps
                // to CustomDynamicTheme. Any other value reaching this switch falls to default,
                // changes nothing, and still returns below.
                switch (appearance)
                {
                    case Appearance.TurquoiseHexagon:
                        _chart.ColorTheme = ColorTheme.TurquoiseHexagon;
                        break;
                    case Appearance.Magma:
                        _chart.ColorTheme = ColorTheme.Magma;
                        break;
                    case Appearance.Auroras:
                        _chart.ColorTheme = ColorTheme.Auroras;
                        break;
                    case Appearance.BrushedMetal:
                        _chart.ColorTheme = ColorTheme.BrushedMetal;
                        break;
                    case Appearance.RedCarbon:
                        _chart.ColorTheme = ColorTheme.RedCarbon;
                        break;
                    case Appearance.Paper:
                        _chart.ColorTheme = ColorTheme.Paper;
                        break;
                    case Appearance.CyberSpace:
                        _chart.ColorTheme = ColorTheme.CyberSpace;
                        break;
                    case Appearance.Wall:
                        _chart.ColorTheme = ColorTheme.CustomDynamicTheme;
                        break;
                    default:
                        break;
                }
                // Returning here leaves _appearance, Definitions.AppearanceSettings, the menu
                // check marks and every color below at their previous values for this call.
                return;
            }

            // _appearance records the value only on this full path. The theme-only path above
            // leaves it unchanged.
            _appearance = appearance;
            // _appearanceSettings is indexed directly by the enum's integer value. It therefore needs one
            // entry per Appearance value, in the same order, or this throws or picks the wrong
            // settings.
            AppearanceSettings settings = _appearanceSettings[(int)appearance];
            // Published before any styling. The DateRange and PriceRange loops further down read
            // their label colors from Definitions.AppearanceSettings rather than from the local
            // variable. At that point it holds this same entry.
            Definitions.AppearanceSettings = settings;

            // The enum name is matched against menu captions. Two names are shortened first:
            // TurquoiseHexagon becomes TurquoiseHex and BrushedMetal becomes BrushedMtl, and every
            // other name is used as is. A new appearance whose caption differs from its enum name
            // needs a mapping here, or no item ends up checked.
            string name = appearance.ToString();
            if (name == "TurquoiseHexagon")
            {
                name = "TurquoiseHex";
            }
            else if (name == "BrushedMetal")
            {
                name = "BrushedMtl";
            }
            // Every menu item is unchecked first, and then only the one whose caption equals name
            // is checked, so at most one check mark remains. Items that are not ToolStripMenuItem
            // are skipped by the type test. If no caption matches, the menu ends with nothing
            // checked.
            foreach (var mi in ColorMenu.DropDownItems)
            {
                if (mi is ToolStripMenuItem)
                {
                    if ((mi as ToolStripMenuItem).Checked)
                    {
                        (mi as ToolStripMenuItem).Checked = false;
                    }
                    // For a ToolStripItem, ToString returns its Text. This therefore compares the
                    // visible caption with the mapped name, case-sensitively.
                    if ((mi as ToolStripMenuItem).ToString() == name)
                    {
                        (mi as ToolStripMenuItem).Checked = true;
                    }
                }
            }

            // BeginUpdate pairs with the EndUpdate after the chart title is set. All series, axis,
            // indicator, tool and marker changes between them are applied as one batch rather than
            // redrawing after each property.
            _chart.BeginUpdate();
            // Each of the first four MovingAverageColors is blended with MovingAverageBlendColor
            // by ChartTools.CalcGradient with 50 as the third argument. MovingAverageColors must
            // hold at least four entries, or the indexing throws.
            Color[] tickGradients = new Color[4];
            for (int i = 0; i < 4; i++)
            {
                tickGradients[i] = ChartTools.CalcGradient(settings.MovingAverageColors[i], settings.MovingAverageBlendColor, 50);
            }

            // The graph border follows GraphBorderColor for every appearance, whichever path
            // through the checks below is taken.
            _viewXY.Border.Color = settings.GraphBorderColor;
            // Only values above 7 replace the chart and graph backgrounds with solid colors from
            // settings. For 7 and below, the current background colors and gradient fills are kept
            // as they are.
            if ((int)appearance > 7)
            {
                _chart.Background.Color = settings.BackgroundColor;
                _chart.Background.GradientFill = GradientFill.Solid;

                _viewXY.GraphBackground.Color = settings.GraphBackgroundColor;
                _viewXY.GraphBackground.GradientFill = GradientFill.Solid;
            }

            // The time range bar follows BackgroundColor for every appearance, including those
            // whose chart background is left unchanged above.
            TimeRangeBar.BackColor = settings.BackgroundColor;

            // Wick and body share one color per direction, so an up candle is drawn entirely in
            // CandleUpColor and a down candle in CandleDownColor. The body border is given the
            // down color but a width of 0.
            _stockSeries.ColorStickUp = settings.CandleUpColor;
            _stockSeries.FillUp.Color = settings.CandleUpColor;
            _stockSeries.ColorStickDown = settings.CandleDownColor;
            _stockSeries.FillDown.Color = settings.CandleDownColor;
            _stockSeries.FillBorder.Color1 = settings.CandleDownColor;
            _stockSeries.FillBorder.Width = 0;

            // Color.FromArgb(100, color) keeps the RGB of AreaFillColor and sets alpha to 100,
            // about 39 percent opaque (100/255), so what lies behind the band shows through. Only
            // the fill is themed; the high edge line is switched off.
            _highLowSeries.Fill.Color = Color.FromArgb(100, settings.AreaFillColor);
            _highLowSeries.Fill.GradientFill = GradientFill.Solid;
            _highLowSeries.LineVisibleHigh = false;

            _lineSeries.LineStyle.Color = settings.LineSeriesColor;

            // All four arguments are Color, so their order must match ApplyTheme's parameters:
            // label fill, label text, hair cross, then tracking point.
            _dataCursor.ApplyTheme(settings.CursorLabelsFillColor, settings.CursorLabelsTextColor, settings.CursorHairCrossColor, settings.CursorTrackingPointColor);

            // The result table fill is BackgroundColor rebuilt at alpha 180, about 71 percent
            // opaque. Example: a BackgroundColor of (30, 30, 30) gives (180, 30, 30, 30).
            _dataCursor._resultTable.Fill.Color = Color.FromArgb(180, settings.BackgroundColor.R, settings.BackgroundColor.G, settings.BackgroundColor.B);

            // BrushedMetal and Paper get a gradient at alpha 100 and no shadow assignment, so
            // their shadow keeps whatever color it already had. Every other appearance gets a
            // black shadow at alpha 160 and a gradient at alpha 180, both taken from
            // GraphBackgroundColor's RGB where a color is derived.
            if (appearance == Appearance.BrushedMetal || appearance == Appearance.Paper)
            {
                _dataCursor._resultTable.Fill.GradientColor = Color.FromArgb(100, settings.GraphBackgroundColor.R, settings.GraphBackgroundColor.G, settings.GraphBackgroundColor.B);
            }
            else
            {
                _dataCursor._resultTable.Shadow.Color = Color.FromArgb(160, 0, 0, 0);
                _dataCursor._resultTable.Fill.GradientColor = Color.FromArgb(180, settings.GraphBackgroundColor.R, settings.GraphBackgroundColor.G, settings.GraphBackgroundColor.B);
            }

            // Above 7, the border is AxisLabelsColor at alpha 40, about 16 percent opaque. For 7
            // and below, the branch below keeps the border's current RGB and rewrites only its
            // alpha.
            if ((int)appearance > 7)
            {
                _dataCursor._resultTable.BorderColor = Color.FromArgb(40, settings.AxisLabelsColor.R, settings.AxisLabelsColor.G, settings.AxisLabelsColor.B);
            }
            else
            {
                // The current BorderColor is read back and rebuilt with alpha 80. Repeated calls
                // therefore leave its RGB as it was and the alpha fixed at 80, rather than fading
                // it further each time.
                _dataCursor._resultTable.BorderColor = Color.FromArgb(80, _dataCursor._resultTable.BorderColor.R, _dataCursor._resultTable.BorderColor.G, _dataCursor._resultTable.BorderColor.B);
            }
            // These two lines apply to every appearance: a one-pixel border, and series titles in
            // AxisLabelsColor.
            _dataCursor._resultTable.BorderWidth = 1;
            _dataCursor._resultTable.SeriesTitleColor = settings.AxisLabelsColor;

            // This is a reference comparison against fixed slots of _appearanceSettings. It holds because
            // settings was taken from the same array. These three slots get a dark zoom rectangle
            // and all others a white one, so reordering the array changes which themes these are.
            if (settings == _appearanceSettings[3] || settings == _appearanceSettings[5] || settings == _appearanceSettings[9])
            {
                // The chained assignment gives the zoom-in and zoom-out rectangles the same color:
                // dark gray (50, 50, 50) at alpha 150 here, and white at alpha 200 in the other
                // branch.
                _viewXY.ZoomPanOptions.ZoomOutRectLine.Color = _viewXY.ZoomPanOptions.ZoomRectLine.Color = Color.FromArgb(150, 50, 50, 50);

            }
            else
            {
                _viewXY.ZoomPanOptions.ZoomOutRectLine.Color = _viewXY.ZoomPanOptions.ZoomRectLine.Color = Color.FromArgb(200, 255, 255, 255);
            }


            // Every axis returned by getAllAxesFromChart gets a solid major grid in GridLineColor,
            // a hidden minor grid, themed labels and themed major and minor ticks. X and Y titles
            // both take AxisTitleColor. AxisColor is applied only to Y axes, so X axes keep their
            // current axis line color.
            foreach (var axis in getAllAxesFromChart())
            {
                axis.MajorGrid.Pattern = LinePattern.Solid;
                axis.MajorGrid.Color = settings.GridLineColor;
                axis.MinorGrid.Visible = false;
                axis.LabelsColor = settings.AxisLabelsColor;
                if (axis is AxisX)
                {
                    (axis as AxisX).Title.Color = settings.AxisTitleColor;
                }
                if (axis is AxisY)
                {
                    (axis as AxisY).Title.Color = settings.AxisTitleColor;
                    // This is a reference comparison, so only the exact _secondaryYAxis instance
                    // is skipped, and it keeps its own axis color.
                    if (axis != _secondaryYAxis)
                    {
                        axis.AxisColor = settings.AxisColor;
                    }
                }
                axis.MajorDivTickStyle.Color = settings.AxisMajorTicksColor;
                axis.MinorDivTickStyle.Color = settings.AxisMinorTicksColor;
            }

            // Custom ticks on _xAxis take GridLineColor so they match the major grid set above.
            // Custom ticks on any other axis are not touched.
            foreach (var tick in _xAxis.CustomTicks)
            {
                tick.Color = settings.GridLineColor;
            }

            // Constant lines are matched by their exact, case-sensitive title "Close". A line with
            // any other title keeps its color.
            foreach (var line in _viewXY.ConstantLines)
            {
                if (line.Title.Text == "Close")
                {
                    line.LineStyle.Color = settings.AxisColor;
                }
            }

            // Only the remove button of each segment indicator is themed: fill, border and
            // caption.
            foreach (SegmentIndicator annotation in Indicators.OfType<SegmentIndicator>())
            {
                annotation._removeButton.Fill.Color = settings.UIButtonColor;
                annotation._removeButton.BorderLineStyle.Color = settings.GraphBorderColor;
                annotation._removeButton.TextStyle.Color = settings.UITextColor;
            }

            // The type tests run in order and each match ends with continue, so the first matching
            // branch decides the color and BollingerBand is tested before all others. Since `is`
            // also matches subclasses, a type derived from a listed one takes that branch's color.
            // Anything matching none falls through to OverlayPale. Example: an
            // ExponentialMovingAverage gets MovingAveragePink, and a VIDYA gets MovingAverageCyan.
            foreach (MovingAverage movingAverage in Indicators.OfType<MovingAverage>())
            {
                if (movingAverage is BollingerBand)
                {
                    // Fill, border line and main line are set separately; the border and main line
                    // both take BollingerBandLineColor.
                    BollingerBand movingAverageBollingerBand = (BollingerBand)movingAverage;
                    movingAverageBollingerBand.FillColor = settings.BollingerBandFillColor;
                    movingAverageBollingerBand.BorderLineColor = settings.BollingerBandLineColor;
                    movingAverageBollingerBand.Color = settings.BollingerBandLineColor;
                    continue;
                }

                if (movingAverage is ExponentialMovingAverage)
                {
                    movingAverage.Color = settings.MovingAveragePink;
                    continue;
                }

                if (movingAverage is SimpleMovingAverage)
                {
                    movingAverage.Color = settings.MovingAverageYellow;
                    continue;
                }

                if (movingAverage is VIDYA || movingAverage is WeightedMovingAverage)
                {
                    movingAverage.Color = settings.MovingAverageCyan;
                    continue;
                }

                if (movingAverage is TriangularMovingAverage || movingAverage is TimeSeriesMovingAverage || movingAverage is WellesWilderSmoothingAverage)
                {
                    movingAverage.Color = settings.MovingAverageBlue;
                    continue;
                }
                movingAverage.Color = settings.OverlayPale;
            }

            // From here on, each indicator type has its own loop assigning fixed slots of
            // settings. Indicators of unlisted types keep their current colors. OfType matches
            // derived types, so an indicator deriving from two listed types is styled by each
            // matching loop in turn, and the later loop's values stay.
            foreach (AccumulationDistribution indicator in Indicators.OfType<AccumulationDistribution>())
            {
                indicator.LineColor = settings.IndicatorOrange;
            }
            foreach (AccumulativeSwingIndex indicator in Indicators.OfType<AccumulativeSwingIndex>())
            {
                indicator.LineColor = settings.IndicatorOrange;
            }
            foreach (Aroon indicator in Indicators.OfType<Aroon>())
            {
                // Aroon up takes IndicatorOrange and Aroon down takes IndicatorBlue, the same pair
                // used for the Kijun and Tenkan lines of the Ichimoku loop below.
                indicator.AroonUpLineColor = settings.IndicatorOrange;
                indicator.AroonDownLineColor = settings.IndicatorBlue;
            }
            foreach (AroonOscillator indicator in Indicators.OfType<AroonOscillator>())
            {
                indicator.LineColor = settings.IndicatorPale;
            }
            // The main line takes IndicatorBlue, while the minus and plus directional lines reuse
            // LowerLine and UpperLine respectively.
            foreach (AverageDirectionalIndex indicator in Indicators.OfType<AverageDirectionalIndex>())
            {
                indicator.LineColor = settings.IndicatorBlue;
                indicator.DiMinusColor = settings.LowerLine;
                indicator.DiPlusColor = settings.UpperLine;
            }
            foreach (AverageTrueRange indicator in Indicators.OfType<AverageTrueRange>())
            {
                indicator.LineColor = settings.IndicatorBlue;
            }
            // Up and down bars reuse the candle colors, so they match the price series set above.
            foreach (AwesomeOscillator indicator in Indicators.OfType<AwesomeOscillator>())
            {
                indicator.ColorUp = settings.CandleUpColor;
                indicator.ColorDown = settings.CandleDownColor;
            }
            foreach (BalanceOfPower indicator in Indicators.OfType<BalanceOfPower>())
            {
                indicator.LineColor = settings.IndicatorRed;
            }
            foreach (CenterOfGravity indicator in Indicators.OfType<CenterOfGravity>())
            {
                indicator.LineColor = settings.IndicatorCyan;
                indicator.SignalLineColor = settings.IndicatorSignalLight;
            }
            // Here the indicator's inner zero-line series is reached directly. Every zero, middle
            // and constant line themed in this method takes MacdBaseLineColor.
            foreach (ChaikinMoneyFlow indicator in Indicators.OfType<ChaikinMoneyFlow>())
            {
                indicator.LineColor = settings.IndicatorBlue;
                indicator._constantZerolineSeries.LineStyle.Color = settings.MacdBaseLineColor;
            }
            foreach (ChaikinOscillator indicator in Indicators.OfType<ChaikinOscillator>())
            {
                indicator.LineColor = settings.IndicatorBlue;
                indicator._constantZerolineSeries.LineStyle.Color = settings.MacdBaseLineColor;
            }
            foreach (ChaikinVolatility indicator in Indicators.OfType<ChaikinVolatility>())
            {
                indicator.LineColor = settings.IndicatorBlue;
            }
            // The forecast oscillator's inner zeroline series is recolored directly, next to its
            // main line in IndicatorRed.
            foreach (ChandeForecastOscillator indicator in Indicators.OfType<ChandeForecastOscillator>())
            {
                indicator.LineColor = settings.IndicatorRed;
                indicator.zeroline.LineStyle.Color = settings.MacdBaseLineColor;
            }
            foreach (ChandeMomentumOscillator indicator in Indicators.OfType<ChandeMomentumOscillator>())
            {
                indicator.LineColor = settings.IndicatorGreen;
                indicator._middleLine.LineStyle.Color = settings.MacdBaseLineColor;
            }
            // The fill is IndicatorBlue at alpha 40, about 16 percent opaque, so it is a faint
            // tint of the line's own color.
            foreach (CommodityChannelIndex indicator in Indicators.OfType<CommodityChannelIndex>())
            {
                indicator.LineColor = settings.IndicatorBlue;
                indicator.FillColor = Color.FromArgb(40, settings.IndicatorBlue);
            }
            foreach (CoppockCurve indicator in Indicators.OfType<CoppockCurve>())
            {
                indicator.LineColor = settings.IndicatorBlue;
            }
            foreach (CorrelationCoefficient indicator in Indicators.OfType<CorrelationCoefficient>())
            {
                indicator.LineColor = settings.IndicatorBlue;
            }
            foreach (DetrendedPriceOscillator indicator in Indicators.OfType<DetrendedPriceOscillator>())
            {
                indicator.LineColor = settings.IndicatorPale;
            }
            // Channel-style overlays reuse the Bollinger band fill and line colors. Here both
            // channel edges take the band line color and the midline takes IndicatorOrange
            // instead.
            foreach (DonchianChannels indicator in Indicators.OfType<DonchianChannels>())
            {
                indicator.FillColor = settings.BollingerBandFillColor;
                indicator.UpperLineColor = settings.BollingerBandLineColor;
                indicator.LowerLineColor = settings.BollingerBandLineColor;
                indicator.MidLineColor = settings.IndicatorOrange;
            }
            foreach (EaseOfMovement indicator in Indicators.OfType<EaseOfMovement>())
            {
                indicator.LineColor = settings.IndicatorPale;
            }
            // The signal series is colored directly with IndicatorSignalDark, next to the main
            // line in IndicatorBlue.
            foreach (EhlerFisherTransform indicator in Indicators.OfType<EhlerFisherTransform>())
            {
                indicator.LineColor = settings.IndicatorBlue;
                indicator.pointLineSeriesSignal.LineStyle.Color = settings.IndicatorSignalDark;
            }
            // Bull takes UpperLine and bear takes LowerLine, the same pairing as the fractal chaos
            // band edges below.
            foreach (ElderRayIndex indicator in Indicators.OfType<ElderRayIndex>())
            {
                indicator.BullLineColor = settings.UpperLine;
                indicator.BearLineColor = settings.LowerLine;
            }
            foreach (EldersForceIndex indicator in Indicators.OfType<EldersForceIndex>())
            {
                indicator.LineColor = settings.IndicatorRed;
                indicator._zeroLine.LineStyle.Color = settings.MacdBaseLineColor;
            }
            foreach (ElderThermometerCustom indicator in Indicators.OfType<ElderThermometerCustom>())
            {
                indicator.BullColor = settings.CandleUpColor;
                indicator.BearColor = settings.CandleDownColor;
            }
            foreach (FractalChaosBands indicator in Indicators.OfType<FractalChaosBands>())
            {
                indicator.UpperLineColor = settings.UpperLine;
                indicator.LowerLineColor = settings.LowerLine;
                indicator.FillColor = settings.BollingerBandFillColor;
            }
            foreach (FractalChaosOscillator indicator in Indicators.OfType<FractalChaosOscillator>())
            {
                indicator.LineColor = settings.IndicatorCyan;
            }
            foreach (GopalakrishnanRangeIndex indicator in Indicators.OfType<GopalakrishnanRangeIndex>())
            {
                indicator.LineColor = settings.IndicatorOrange;
            }
            foreach (HighLowBands indicator in Indicators.OfType<HighLowBands>())
            {
                indicator.LineColor = settings.BollingerBandLineColor;
                indicator.FillColor = settings.BollingerBandFillColor;
            }
            foreach (HighMinusLow indicator in Indicators.OfType<HighMinusLow>())
            {
                indicator.LineColor = settings.IndicatorCyan;
            }
            foreach (HistoricalVolatilityIndex indicator in Indicators.OfType<HistoricalVolatilityIndex>())
            {
                indicator.LineColor = settings.IndicatorBlue;
            }
            // Each Ichimoku line takes a different slot. The cloud fill is IndicatorGreen and the
            // reverse fill IndicatorRed, both rebuilt at alpha 35, about 14 percent opaque, so
            // they match the Senkou Span B and A lines. Example: an IndicatorGreen of (0, 200, 0)
            // gives a cloud fill of (35, 0, 200, 0).
            foreach (IchimokuCloud indicator in Indicators.OfType<IchimokuCloud>())
            {
                indicator.TenkanSenColor = settings.MovingAverageBlue;
                indicator.KijunSenColor = settings.IndicatorOrange;
                indicator.ChikouSpanColor = settings.MovingAveragePink;
                indicator.SenkouSpanAColor = settings.IndicatorRed;
                indicator.SenkouSpanBColor = settings.IndicatorGreen;
                indicator._cloudSeries.Fill.Color = Color.FromArgb(35, settings.IndicatorGreen.R, settings.IndicatorGreen.G, settings.IndicatorGreen.B);
                indicator._cloudSeries.ReverseFill.Color = Color.FromArgb(35, settings.IndicatorRed.R, settings.IndicatorRed.G, settings.IndicatorRed.B);
            }
            // HighColor takes LowerLine and LowColor takes UpperLine, the same crossed pairing
            // used for SuperTrend below.
            foreach (IntradayMomentumIndex indicator in Indicators.OfType<IntradayMomentumIndex>())
            {
                indicator.HighColor = settings.LowerLine;
                indicator.LowColor = settings.UpperLine;
                indicator.Color = settings.IndicatorPale;

                // After the three colors are set, the inner series gets a new palette object from
                // InitPalette on every theme change.
                indicator._lineSeries.ValueRangePalette = indicator.InitPalette();
            }
            foreach (KeltnerChannels indicator in Indicators.OfType<KeltnerChannels>())
            {
                indicator.LineColor = settings.BollingerBandLineColor;
                indicator.FillColor = settings.BollingerBandFillColor;
            }
            // The histogram takes a single color, MacdHistogramPositiveWeak, and the signal line
            // IndicatorSignalLight, as in the other oscillators with signal lines below.
            foreach (KlingerVolumeOscillator indicator in Indicators.OfType<KlingerVolumeOscillator>())
            {
                indicator.KVOLineColor = settings.IndicatorCyan;
                indicator.SignalLineColor = settings.IndicatorSignalLight;
                indicator.HistogramColor = settings.MacdHistogramPositiveWeak;
                indicator._constantLineZero.LineStyle.Color = settings.MacdBaseLineColor;
            }
            foreach (Kurtosis indicator in Indicators.OfType<Kurtosis>())
            {
                indicator.LineColor = settings.IndicatorPale;
            }
            foreach (LinearRegression indicator in Indicators.OfType<LinearRegression>())
            {
                indicator.LineColor = settings.IndicatorBlue;
            }
            foreach (LinearRegressionSlope indicator in Indicators.OfType<LinearRegressionSlope>())
            {
                indicator.LineColor = settings.IndicatorSignalDark;
            }
            foreach (LinearRegressionIF indicator in Indicators.OfType<LinearRegressionIF>())
            {
                indicator.LineColorIntercept = settings.IndicatorCyan;
                indicator.LineColorForecast = settings.IndicatorRed;
            }
            foreach (MassIndex indicator in Indicators.OfType<MassIndex>())
            {
                indicator.LineColor = settings.IndicatorBlue;
            }
            foreach (MedianPrice indicator in Indicators.OfType<MedianPrice>())
            {
                indicator.LineColor = settings.OverlayPale;
            }
            foreach (MomentumOscillator indicator in Indicators.OfType<MomentumOscillator>())
            {
                indicator.LineColor = settings.OverlayLineColor;
            }
            // Overbought and oversold reuse the RSI colors, as the stochastic and Williams %R
            // loops below do.
            foreach (MoneyFlowIndex indicator in Indicators.OfType<MoneyFlowIndex>())
            {
                indicator.Color = settings.IndicatorCyan;
                indicator.OverboughtColor = settings.RsiHighColor;
                indicator.OversoldColor = settings.RsiLowColor;
            }
            // This loop and the next make identical assignments: four histogram shades for strong
            // and weak positive and negative bars, plus the MACD, signal and base lines.
            foreach (MovingAverageConvergenceDivergence indicator in Indicators.OfType<MovingAverageConvergenceDivergence>())
            {
                indicator.MacdLineColor = settings.IndicatorCyan;
                indicator.SignalLineColor = settings.IndicatorSignalLight;
                indicator.HistogramPositiveStrongColor = settings.MacdHistogramPositiveStrong;
                indicator.HistogramNegativeStrongColor = settings.MacdHistogramNegativeStrong;
                indicator.HistogramPositiveWeakColor = settings.MacdHistogramPositiveWeak;
                indicator.HistogramNegativeWeakColor = settings.MacdHistogramNegativeWeak;
                indicator.BaseLineColor = settings.MacdBaseLineColor;
            }
            foreach (MovingAverageConvergenceDivergenceCustom indicator in Indicators.OfType<MovingAverageConvergenceDivergenceCustom>())
            {
                indicator.MacdLineColor = settings.IndicatorCyan;
                indicator.SignalLineColor = settings.IndicatorSignalLight;
                indicator.HistogramPositiveStrongColor = settings.MacdHistogramPositiveStrong;
                indicator.HistogramNegativeStrongColor = settings.MacdHistogramNegativeStrong;
                indicator.HistogramPositiveWeakColor = settings.MacdHistogramPositiveWeak;
                indicator.HistogramNegativeWeakColor = settings.MacdHistogramNegativeWeak;
                indicator.BaseLineColor = settings.MacdBaseLineColor;
            }
            foreach (MovingAverageEnvelopes indicator in Indicators.OfType<MovingAverageEnvelopes>())
            {
                indicator.LineColor = settings.BollingerBandLineColor;
                indicator.FillColor = settings.BollingerBandFillColor;
            }
            foreach (NegativeVolumeIndex indicator in Indicators.OfType<NegativeVolumeIndex>())
            {
                indicator.LineColor = settings.LowerLine;
            }
            foreach (OnBalanceVolume indicator in Indicators.OfType<OnBalanceVolume>())
            {
                indicator.LineColor = settings.IndicatorCyan;
            }
            foreach (OpenInterest indicator in Indicators.OfType<OpenInterest>())
            {
                indicator.Color = settings.IndicatorPale;
            }
            foreach (ParabolicSAR indicator in Indicators.OfType<ParabolicSAR>())
            {
                indicator.PointColor = settings.IndicatorBlue;
            }
            foreach (PercentagePriceOscillator indicator in Indicators.OfType<PercentagePriceOscillator>())
            {
                indicator.PPOLineColor = settings.IndicatorCyan;
                indicator.SignalLineColor = settings.IndicatorSignalLight;
                indicator.HistogramColor = settings.MacdHistogramPositiveWeak;
                indicator._zeroLine.LineStyle.Color = settings.MacdBaseLineColor;
            }
            foreach (PerformanceIndex indicator in Indicators.OfType<PerformanceIndex>())
            {
                indicator.LineColor = settings.IndicatorSignalLight;
            }
            foreach (PositiveVolumeIndex indicator in Indicators.OfType<PositiveVolumeIndex>())
            {
                indicator.LineColor = settings.UpperLine;
            }
            foreach (PrettyGoodOscillator indicator in Indicators.OfType<PrettyGoodOscillator>())
            {
                indicator.LineColor = settings.IndicatorOrange;
            }
            foreach (PriceVolumeTrend indicator in Indicators.OfType<PriceVolumeTrend>())
            {
                indicator.LineColor = settings.IndicatorCyan;
            }
            // The band line takes MacdHistogramPositiveWeak rather than the Bollinger line color,
            // while the fill still uses BollingerBandFillColor.
            foreach (PrimeNumberBands indicator in Indicators.OfType<PrimeNumberBands>())
            {
                indicator.LineColor = settings.MacdHistogramPositiveWeak;
                indicator.FillColor = settings.BollingerBandFillColor;
            }
            foreach (PrimeNumberOscillator indicator in Indicators.OfType<PrimeNumberOscillator>())
            {
                indicator.LineColor = settings.MacdHistogramPositiveWeak;
                indicator._zeroLine.LineStyle.Color = settings.MacdBaseLineColor;
            }
            foreach (QStick indicator in Indicators.OfType<QStick>())
            {
                indicator.LineColor = settings.IndicatorPale;
            }
            foreach (RainbowOscillator indicator in Indicators.OfType<RainbowOscillator>())
            {
                indicator.PositiveColor = settings.CandleUpColor;
                indicator.NegativeColor = settings.CandleDownColor;
            }
            foreach (RandomWalkIndex indicator in Indicators.OfType<RandomWalkIndex>())
            {
                indicator.RWIHighColor = settings.CandleUpColor;
                indicator.RWILowColor = settings.CandleDownColor;
            }
            foreach (RangeActionVerificationIndex indicator in Indicators.OfType<RangeActionVerificationIndex>())
            {
                indicator.LineColor = settings.IndicatorGreen;
            }
            foreach (RateOfChange indicator in Indicators.OfType<RateOfChange>())
            {
                indicator.LineColor = settings.IndicatorCyan;
            }
            // The palette is regenerated from GenerateValueRangePalette after HighColor, LowColor
            // and Color are set, then assigned to the inner m_plsRelativeStrengthIndex series.
            foreach (RelativeStrengthIndex indicator in Indicators.OfType<RelativeStrengthIndex>())
            {
                indicator.HighColor = settings.RsiHighColor;
                indicator.LowColor = settings.RsiLowColor;
                indicator.Color = settings.IndicatorPale;
                indicator.m_plsRelativeStrengthIndex.ValueRangePalette = indicator.GenerateValueRangePalette();

            }
            foreach (SchaffTrendCycle indicator in Indicators.OfType<SchaffTrendCycle>())
            {
                indicator.LineColor = settings.IndicatorPale;
            }
            foreach (SchaffTrendCycleSignal indicator in Indicators.OfType<SchaffTrendCycleSignal>())
            {
                indicator.LineColor = settings.IndicatorPale;
            }
            foreach (SecondarySymbol indicator in Indicators.OfType<SecondarySymbol>())
            {
                indicator.LineColor = settings.IndicatorOrange;
            }
            foreach (Skewness indicator in Indicators.OfType<Skewness>())
            {
                indicator.LineColor = settings.IndicatorPale;
            }
            // All four constant lines take MacdBaseLineColor, and the trend line takes
            // IndicatorGreen.
            foreach (SQNTrend indicator in Indicators.OfType<SQNTrend>())
            {
                indicator.LineColor = settings.IndicatorGreen;
                indicator.mConstantLine1.LineStyle.Color = settings.MacdBaseLineColor;
                indicator.mConstantLine2.LineStyle.Color = settings.MacdBaseLineColor;
                indicator.mConstantLine3.LineStyle.Color = settings.MacdBaseLineColor;
                indicator.mConstantLine4.LineStyle.Color = settings.MacdBaseLineColor;
            }
            foreach (StandardDeviation indicator in Indicators.OfType<StandardDeviation>())
            {
                indicator.LineColor = settings.IndicatorPale;
            }
            foreach (StandardError indicator in Indicators.OfType<StandardError>())
            {
                indicator.LineColor = settings.IndicatorPale;
            }
            foreach (StandardErrorBands indicator in Indicators.OfType<StandardErrorBands>())
            {
                indicator.LineColor = settings.BollingerBandLineColor;
                indicator.FillColor = settings.BollingerBandFillColor;
            }
            // The three stochastic loops make the same assignments: oscillator line blue,
            // moving-average line cyan, and the RSI colors for overbought and oversold.
            foreach (StochasticMomentumIndex indicator in Indicators.OfType<StochasticMomentumIndex>())
            {
                indicator.OscillatorLineColor = settings.IndicatorBlue;
                indicator.MovingAverageLineColor = settings.IndicatorCyan;
                indicator.OverboughtColor = settings.RsiHighColor;
                indicator.OversoldColor = settings.RsiLowColor;
            }
            foreach (StochasticOscillator indicator in Indicators.OfType<StochasticOscillator>())
            {
                indicator.OscillatorLineColor = settings.IndicatorBlue;
                indicator.MovingAverageLineColor = settings.IndicatorCyan;
                indicator.OverboughtColor = settings.RsiHighColor;
                indicator.OversoldColor = settings.RsiLowColor;
            }
            foreach (StochasticOscillatorSmoothed indicator in Indicators.OfType<StochasticOscillatorSmoothed>())
            {
                indicator.OscillatorLineColor = settings.IndicatorBlue;
                indicator.MovingAverageLineColor = settings.IndicatorCyan;
                indicator.OverboughtColor = settings.RsiHighColor;
                indicator.OversoldColor = settings.RsiLowColor;
            }
            foreach (StollerAverageRangeChannel indicator in Indicators.OfType<StollerAverageRangeChannel>())
            {
                indicator.LineColor = settings.BollingerBandLineColor;
                indicator.FillColor = settings.BollingerBandFillColor;
            }
            // UpperLineColor takes LowerLine and LowerLineColor takes UpperLine.
            foreach (SuperTrend indicator in Indicators.OfType<SuperTrend>())
            {
                indicator.UpperLineColor = settings.LowerLine;
                indicator.LowerLineColor = settings.UpperLine;
            }
            foreach (SwingIndex indicator in Indicators.OfType<SwingIndex>())
            {
                indicator.LineColor = settings.IndicatorBlue;
            }
            foreach (TradeVolumeIndex indicator in Indicators.OfType<TradeVolumeIndex>())
            {
                indicator.LineColor = settings.IndicatorPale;
            }
            foreach (TripleExponentialAverage indicator in Indicators.OfType<TripleExponentialAverage>())
            {
                indicator.LineColor = settings.IndicatorBlue;
                indicator._signalSeries.LineStyle.Color = settings.IndicatorSignalDark;
                indicator._zeroLine.LineStyle.Color = settings.MacdBaseLineColor;
            }
            foreach (TrueStrengthIndex indicator in Indicators.OfType<TrueStrengthIndex>())
            {
                indicator.LineColor = settings.IndicatorCyan;
                indicator.SignalLineColor = settings.IndicatorSignalLight;
            }
            foreach (TwiggsMoneyFlow indicator in Indicators.OfType<TwiggsMoneyFlow>())
            {
                indicator.LineColor = settings.OverlayLineColor;
            }
            // The two histograms reuse the strong positive and negative MACD shades, and the line
            // takes LineSeriesColor.
            foreach (TwoHistogramsAndLine indicator in Indicators.OfType<TwoHistogramsAndLine>())
            {
                indicator.LineColor = settings.LineSeriesColor;
                indicator.HistogramColor1 = settings.MacdHistogramPositiveStrong;
                indicator.HistogramColor2 = settings.MacdHistogramNegativeStrong;
            }
            foreach (TypicalPrice indicator in Indicators.OfType<TypicalPrice>())
            {
                indicator.LineColor = settings.OverlayPale;
            }
            foreach (UltimateOscillator indicator in Indicators.OfType<UltimateOscillator>())
            {
                indicator.LineColor = settings.IndicatorRed;
            }
            foreach (UltimateOscillatorSmoothed indicator in Indicators.OfType<UltimateOscillatorSmoothed>())
            {
                indicator.LineColor = settings.IndicatorRed;
            }
            foreach (VerticalHorizontalFilter indicator in Indicators.OfType<VerticalHorizontalFilter>())
            {
                indicator.LineColor = settings.IndicatorGreen;
            }
            // Volume bars use the candle up and down RGB rebuilt at alpha 150, about 59 percent
            // opaque. Example: a CandleUpColor of (0, 160, 80) gives (150, 0, 160, 80).
            foreach (Volume indicator in Indicators.OfType<Volume>())
            {
                indicator.SetColors(Color.FromArgb(150, settings.CandleUpColor.R, settings.CandleUpColor.G, settings.CandleUpColor.B), Color.FromArgb(150, settings.CandleDownColor.R, settings.CandleDownColor.G, settings.CandleDownColor.B));
            }
            // The down series always takes CandleDownColor. The up series is recolored here only
            // when TwoColors is true; otherwise this loop assigns it nothing beyond the Color
            // property.
            foreach (VolumeStudy indicator in Indicators.OfType<VolumeStudy>())
            {
                indicator.Color = settings.VolumeIndicatorColor;
                indicator._volumeDownSeries.LineStyle.Color = settings.CandleDownColor;
                if (indicator.TwoColors == true)
                {
                    indicator._volumeUpSeries.LineStyle.Color = settings.CandleUpColor;
                }
            }
            foreach (VolumeOscillator indicator in Indicators.OfType<VolumeOscillator>())
            {
                indicator.VOLineColor = settings.IndicatorCyan;
                indicator.SignalLineColor = settings.IndicatorSignalLight;
                indicator.HistogramColor = settings.MacdHistogramPositiveWeak;
                indicator._zeroLine.LineStyle.Color = settings.MacdBaseLineColor;
            }
            foreach (VolumeRateOfChange indicator in Indicators.OfType<VolumeRateOfChange>())
            {
                indicator.LineColor = settings.IndicatorCyan;
            }
            foreach (WeightedClose indicator in Indicators.OfType<WeightedClose>())
            {
                indicator.LineColor = settings.OverlayPale;
            }
            foreach (WilliamsAccumulationDistribution indicator in Indicators.OfType<WilliamsAccumulationDistribution>())
            {
                indicator.LineColor = settings.IndicatorGreen;
            }
            foreach (WilliamsPercentRange indicator in Indicators.OfType<WilliamsPercentRange>())
            {
                indicator.LineColor = settings.IndicatorCyan;
                indicator.OverboughtColor = settings.RsiHighColor;
                indicator.OversoldColor = settings.RsiLowColor;
            }
            foreach (WilliamsVariableAccumulationDistribution indicator in Indicators.OfType<WilliamsVariableAccumulationDistribution>())
            {
                indicator.LineColor = settings.IndicatorCyan;
            }
            foreach (ZValue indicator in Indicators.OfType<ZValue>())
            {
                indicator.LineColor = settings.IndicatorPale;
            }

            foreach (Arrow tool in DrawingTools.OfType<Arrow>())
            {
            }
            // Drawing tools follow one scheme. Lines and borders take LineSeriesColor, fills and
            // areas DrawingToolFillColor, and labels AxisLabelsColor. Free text takes
            // AxisTitleColor. Tools of unlisted types keep their colors.
            foreach (CrossLine tool in DrawingTools.OfType<CrossLine>())
            {
                tool.LineColor = settings.LineSeriesColor;
            }
            foreach (CycleLines tool in DrawingTools.OfType<CycleLines>())
            {
                tool.LineColor = settings.LineSeriesColor;
                tool.FillColor = settings.DrawingToolFillColor;
            }
            // The date label reads Definitions.AppearanceSettings, which holds this same settings
            // entry, so its fill matches the chart background and its text the axis labels.
            foreach (DateRange tool in DrawingTools.OfType<DateRange>())
            {
                tool.LineColor = settings.LineSeriesColor;
                tool.AreaColor = settings.DrawingToolFillColor;
                tool._label.Fill.Color = Definitions.AppearanceSettings.BackgroundColor;
                tool._label.TextStyle.Color = Definitions.AppearanceSettings.AxisLabelsColor;
            }
            foreach (ElliotWave tool in DrawingTools.OfType<ElliotWave>())
            {
                tool.LineColor = settings.LineSeriesColor;
                tool.LabelColor = settings.AxisLabelsColor;
            }
            foreach (Ellipse tool in DrawingTools.OfType<Ellipse>())
            {
                tool.FillColor = settings.DrawingToolFillColor;
                tool.LineColor = settings.LineSeriesColor;
            }
            foreach (FibonacciArc tool in DrawingTools.OfType<FibonacciArc>())
            {
                tool.LineColor = settings.LineSeriesColor;
                tool.LabelColor = settings.AxisLabelsColor;
            }
            foreach (FibonacciExtension tool in DrawingTools.OfType<FibonacciExtension>())
            {
                tool.LineColor = settings.LineSeriesColor;
                tool.LabelColor = settings.AxisLabelsColor;
            }
            foreach (FibonacciFan tool in DrawingTools.OfType<FibonacciFan>())
            {
                tool.LineColor = settings.LineSeriesColor;
                tool.LabelColor = settings.AxisLabelsColor;
            }
            foreach (FibonacciRetracement tool in DrawingTools.OfType<FibonacciRetracement>())
            {
                tool.LineColor = settings.LineSeriesColor;
                tool.LabelColor = settings.AxisLabelsColor;
            }
            foreach (FibonacciTimeZones tool in DrawingTools.OfType<FibonacciTimeZones>())
            {
                tool.LineColor = settings.LineSeriesColor;
                tool.FillColor = settings.DrawingToolFillColor;
            }
            foreach (FlatTopBottom tool in DrawingTools.OfType<FlatTopBottom>())
            {
                tool.LineColor = settings.LineSeriesColor;
                tool.FillColor = settings.DrawingToolFillColor;
            }
            foreach (FreehandAnnotation tool in DrawingTools.OfType<FreehandAnnotation>())
            {
                // A freehand annotation's border follows the line color and its text
                // AxisTitleColor, unlike the label-style tools above.
                tool.BorderColor = settings.LineSeriesColor;
                tool.FillColor = settings.DrawingToolFillColor;
                tool.TextColor = settings.AxisTitleColor;
            }
            foreach (HeadAndShoulders tool in DrawingTools.OfType<HeadAndShoulders>())
            {
                tool.LineColor = settings.LineSeriesColor;
                tool.FillColor = settings.DrawingToolFillColor;
                tool.LabelColor = settings.AxisLabelsColor;
            }
            foreach (HorizontalLine tool in DrawingTools.OfType<HorizontalLine>())
            {
                tool.LineColor = settings.LineSeriesColor;
            }
            foreach (HorizontalRay tool in DrawingTools.OfType<HorizontalRay>())
            {
                tool.LineColor = settings.LineSeriesColor;
            }
            foreach (LinearRegressionChannel tool in DrawingTools.OfType<LinearRegressionChannel>())
            {
                tool.LineColor = settings.LineSeriesColor;
            }
            foreach (ParallelChannel tool in DrawingTools.OfType<ParallelChannel>())
            {
                tool.LineColor = settings.LineSeriesColor;
                tool.FillColor = settings.DrawingToolFillColor;
            }
            foreach (Pitchfork tool in DrawingTools.OfType<Pitchfork>())
            {
                tool.LineColor = settings.LineSeriesColor;
                tool.FillColor = settings.DrawingToolFillColor;
            }
            foreach (PlainText tool in DrawingTools.OfType<PlainText>())
            {
                tool.TextColor = settings.AxisTitleColor;
            }
            // The price measure label is styled the same way as the date range label above, from
            // Definitions.AppearanceSettings.
            foreach (PriceRange tool in DrawingTools.OfType<PriceRange>())
            {
                tool.LineColor = settings.LineSeriesColor;
                tool.AreaColor = settings.DrawingToolFillColor;
                tool._measure.Fill.Color = Definitions.AppearanceSettings.BackgroundColor;
                tool._measure.TextStyle.Color = Definitions.AppearanceSettings.AxisLabelsColor;
            }
            // Fully qualified because System.Drawing.Rectangle is also in scope through the using
            // directives.
            foreach (ElvaRo.WinForms.Trader.DrawingTools.Rectangle tool in DrawingTools.OfType<ElvaRo.WinForms.Trader.DrawingTools.Rectangle>())
            {
                tool.LineColor = settings.LineSeriesColor;
                tool.FillColor = settings.DrawingToolFillColor;
            }
            // Fully qualified because System.Windows.Forms.TextBox is also in scope. Both text and
            // border take AxisTitleColor here.
            foreach (ElvaRo.WinForms.Trader.DrawingTools.TextBox tool in DrawingTools.OfType<ElvaRo.WinForms.Trader.DrawingTools.TextBox>())
            {
                tool.TextColor = settings.AxisTitleColor;
                tool.FillColor = settings.DrawingToolFillColor;
                tool.BorderColor = settings.AxisTitleColor;
            }
            foreach (SineWave tool in DrawingTools.OfType<SineWave>())
            {
                tool.LineColor = settings.LineSeriesColor;
            }
            foreach (TrendLine tool in DrawingTools.OfType<TrendLine>())
            {
                tool.LineColor = settings.LineSeriesColor;
            }
            foreach (ElvaRo.WinForms.Trader.DrawingTools.Triangle tool in DrawingTools.OfType<ElvaRo.WinForms.Trader.DrawingTools.Triangle>())
            {
                tool.LineColor = settings.LineSeriesColor;
                tool.FillColor = settings.DrawingToolFillColor;
            }
            foreach (VerticalLine tool in DrawingTools.OfType<VerticalLine>())
            {
                tool.LineColor = settings.LineSeriesColor;
            }
            foreach (XABCDPattern tool in DrawingTools.OfType<XABCDPattern>())
            {
                tool.LineColor = settings.LineSeriesColor;
                tool.FillColor = settings.DrawingToolFillColor;
                tool.LabelColor = settings.AxisLabelsColor;
            }

            // Only markers whose Tag holds a boxed bool, of either value, are restyled. Markers
            // with any other Tag or none keep their colors.
            foreach (ChartEventMarker marker in _viewXY.ChartEventMarkers)
            {
                if (marker.Tag is bool)
                {
                    marker.Symbol.Color1 = settings.AxisMajorTicksColor;
                    marker.Label.Color = settings.AxisLabelsColor;
                }
            }

            // The two annotations take different slots: the primary follows the axis labels and
            // the secondary the chart title.
            _primaryAnnotation.TextStyle.Color = settings.AxisLabelsColor;
            _secondaryAnnotation.TextStyle.Color = settings.ChartTitleColor;

            _chart.Title.Color = settings.ChartTitleColor;
            // Closes the batch opened by BeginUpdate. Everything after this styles WinForms
            // controls outside the chart, which are set directly.
            _chart.EndUpdate();

            // Range toggle buttons take ForegroundColor for their text, unlike the time range and
            // search buttons below, which use MenuForeground. Hover and pressed backgrounds share
            // one CalcGradient blend of MenuForeground and MenuBackground, with 80 as the third
            // argument.
            foreach (ToggleButton button in GetRangeButtons())
            {
                button.FlatAppearance.BorderColor = settings.AxisLabelsColor;
                button.ForeColor = settings.ForegroundColor;
                button.BackColor = settings.MenuBackground;
                button.FlatAppearance.MouseOverBackColor = ChartTools.CalcGradient(settings.MenuForeground, settings.MenuBackground, 80);
                button.FlatAppearance.MouseDownBackColor = ChartTools.CalcGradient(settings.MenuForeground, settings.MenuBackground, 80);
            }

            // Only a checked _toolbarButton1 is changed. It gets a new bold font built from its
            // current font and the same blended back color as hovered buttons. An unchecked button
            // keeps its font and back color, so an earlier bold style is not reset here.
            if (_toolbarButton1.IsChecked == true)
            {
                _toolbarButton1.Font = new System.Drawing.Font(_toolbarButton1.Font, FontStyle.Bold);
                _toolbarButton1.BackColor = ChartTools.CalcGradient(settings.MenuForeground, settings.MenuBackground, 80);
            }

            // The time range button and the search button below receive identical styling from the
            // menu colors.
            TimeRangeButton.FlatAppearance.BorderColor = settings.AxisLabelsColor;
            TimeRangeButton.ForeColor = settings.MenuForeground;
            TimeRangeButton.BackColor = settings.MenuBackground;
            TimeRangeButton.FlatAppearance.MouseOverBackColor = ChartTools.CalcGradient(settings.MenuForeground, settings.MenuBackground, 80);
            TimeRangeButton.FlatAppearance.MouseDownBackColor = ChartTools.CalcGradient(settings.MenuForeground, settings.MenuBackground, 80);

            SearchButton.FlatAppearance.BorderColor = settings.AxisLabelsColor;
            SearchButton.ForeColor = settings.MenuForeground;
            SearchButton.BackColor = settings.MenuBackground;
            SearchButton.FlatAppearance.MouseOverBackColor = ChartTools.CalcGradient(settings.MenuForeground, settings.MenuBackground, 80);
            SearchButton.FlatAppearance.MouseDownBackColor = ChartTools.CalcGradient(settings.MenuForeground, settings.MenuBackground, 80);

            // Each foreach casts items to ToolStripDropDownItem, so these four menus must hold
            // only such items. A ToolStripSeparator would throw InvalidCastException here, unlike
            // in the type-checked ColorMenu loop above. A white ImageTransparentColor makes white
            // pixels in indicator and tool menu images draw as transparent.
            foreach (ToolStripDropDownItem mi in IndicatorMenu.DropDownItems)
            {
                mi.ForeColor = settings.MenuForeground;
                mi.BackColor = settings.MenuBackground;
                mi.ImageTransparentColor = System.Drawing.Color.White;
            }
            foreach (ToolStripDropDownItem mi in ToolMenu.DropDownItems)
            {
                mi.ForeColor = settings.MenuForeground;
                mi.BackColor = settings.MenuBackground;
                mi.ImageTransparentColor = System.Drawing.Color.White;
            }
            foreach (ToolStripDropDownItem mi in ChartTypeMenu.DropDownItems)
            {
                mi.ForeColor = settings.MenuForeground;
                mi.BackColor = settings.MenuBackground;
            }
            foreach (ToolStripDropDownItem mi in ColorMenu.DropDownItems)
            {
                mi.ForeColor = settings.MenuForeground;
                mi.BackColor = settings.MenuBackground;
            }

            // A new renderer is built for each strip on every call, using the current menu colors.
            // Only the chart type strip passes (int)_priceChartType as the first argument; the
            // other three pass 0.
            IndicatorMenuStrip.Renderer = new AtomToolstripRenderer(0, settings.MenuSelectionBorder, settings.MenuBorder, settings.MenuSelection, settings.MenuForeground, settings.MenuBackground, settings.AxisLabelsColor);
            ToolMenuStrip.Renderer = new AtomToolstripRenderer(0, settings.MenuSelectionBorder, settings.MenuBorder, settings.MenuSelection, settings.MenuForeground, settings.MenuBackground, settings.AxisLabelsColor);
            ChartTypeMenuStrip.Renderer = new AtomToolstripRenderer((int)_priceChartType, settings.MenuSelectionBorder, settings.MenuBorder, settings.MenuSelection, settings.MenuForeground, settings.MenuBackground, settings.AxisLabelsColor);
            ColorMenuStrip.Renderer = new AtomToolstripRenderer(0, settings.MenuSelectionBorder, settings.MenuBorder, settings.MenuSelection, settings.MenuForeground, settings.MenuBackground, settings.AxisLabelsColor);
        }
    }
}
