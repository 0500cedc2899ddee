/*
 * Recolours the whole trading chart control to match a chosen Appearance. SetAppearance works in
 * two stages. While _isInternalColorChange is clear, a value below 8 only assigns the matching
 * ColorTheme to LightningChart1, raises the flag and returns. A call made with the flag set, or
 * with a value of 8 or more, runs the full pass. The full pass picks an AppearanceSettings preset
 * by the enum's integer value and publishes it through Definitions.AppearanceSettings. It then
 * replaces shared brush resources, ticks the matching menu item and pushes preset colours into the
 * series, axes, cursor, indicators, drawing tools and event markers between BeginUpdate and
 * EndUpdate, and finally updates WPF-level brushes and range buttons.
 */
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Trader.DrawingTools;
using ElvaRo.WPF.Trader.TechnicalIndicators;
using ChartTools = ElvaRo.WPF.Charting.ChartTools;

namespace ElvaRo.WPF.Trader
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;
    using ElvaRo.WPF.Charting.Axes;
    using ElvaRo.WPF.Charting.EventMarkers;
    using ElvaRo.WPF.Charting.SeriesXY;
    using Rectangle = ElvaRo.WPF.Trader.DrawingTools.Rectangle;
    using TextBox = ElvaRo.WPF.Trader.DrawingTools.TextBox;




    /// <summary>
    /// Interaction logic for TradingChart.xaml
    /// </summary>
    public sealed partial class TradingChart : DataAwareControl
    {

        /// <summary>
        /// Set while SetAppearance assigns a chart ColorTheme, so the call that follows takes the full
        /// recolouring pass.
        /// </summary>
        private bool _isInternalColorChange;

        /// <summary>
        /// Set selected appearance for the LanneRen® Trading and re-color all its contents.
        /// </summary>
        /// <param name="appearance">Appearance to switch</param>
        public void SetAppearance(Appearance appearance)
        {
            // Nothing is coloured until the XY view exists. A call made before that is dropped
            // entirely: the color field, the menu tick and every colour stay as they were, and the
            // requested appearance is not remembered anywhere.
            if (ViewXY1 == null)
                return;

            // The first stage runs only while the flag is clear and the enum's integer value is
            // below 8. Nothing in this method clears the flag again, so once it is set, every
            // later call goes straight to the full recolouring pass below, whatever its value.
            if (!_isInternalColorChange && (int)appearance < 8)
            {
                // The flag is raised before the theme assignment. Any SetAppearance call made
                // during or after that assignment therefore skips this stage rather than entering
                // it again.
                _isInternalColorChange = true;
                // Only eight members pair with a chart ColorTheme here. A value below 8 that
                // matches none of these cases still raises the flag and returns, with no theme
                // assigned and no recolouring done.
                switch (appearance)
                {
                    case Appearance.TurquoiseHexagon:

                        LightningChart1.ColorTheme = ColorTheme.TurquoiseHexagon;

                        break;
                    case Appearance.Magma:

                        LightningChart1.ColorTheme = ColorTheme.Magma;

                        break;
                    case Appearance.Auroras:

                        LightningChart1.ColorTheme = ColorTheme.Auroras;

                        break;

                    case Appearance.BrushedMetal:

                        LightningChart1.ColorTheme = ColorTheme.BrushedMetal;

                        break;

                    case Appearance.RedCarbon:

                        LightningChart1.ColorTheme = ColorTheme.RedCarbon;

                        break;

                    case Appearance.Paper:

                        LightningChart1.ColorTheme = ColorTheme.Paper;

                        break;

                    case Appearance.CyberSpace:

                        LightningChart1.ColorTheme = ColorTheme.CyberSpace;

                        break;

                    case Appearance.Wall:

                        // Wall has no ColorTheme of its own in this switch and gets the custom
                        // dynamic theme instead.
                        LightningChart1.ColorTheme = ColorTheme.CustomDynamicTheme;

                        break;
                }
                // Returning here leaves the preset, the resource brushes, the menu ticks and every
                // series and tool colour untouched. This call changes only the chart theme.
                return;
            }

            // values holds the header text of the settings menu item to tick. The menu loop
            // compares it with plain string equality, so each text must match its menu header
            // exactly, including spaces and case. TurquoiseHexagon is matched against the header
            // User, not against its own name.
            string values = "";
            // An appearance that is not listed in this switch keeps the initial value of values,
            // and the menu loop then compares headers against that.
            switch (appearance)
            {
                case Appearance.TurquoiseHexagon:
                    values = "User";
                    break;
                case Appearance.Magma:
                    values = "Magma";
                    break;
                case Appearance.Auroras:
                    values = "Auroras";
                    break;
                case Appearance.BrushedMetal:
                    values = "Brushed Metal";
                    break;
                case Appearance.RedCarbon:
                    values = "Red Carbon";
                    break;
                case Appearance.Paper:
                    values = "Paper";
                    break;
                case Appearance.CyberSpace:
                    values = "CyberSpace";
                    break;
                case Appearance.Wall:
                    values = "Wall";
                    break;
                case Appearance.Dark:
                    values = "Dark";
                    break;
                case Appearance.White:
                    values = "White";
                    break;
                case Appearance.Turquoise:
                    values = "Turquoise";
                    break;
                case Appearance.AcidGreen:
                    values = "AcidGreen";
                    break;
                case Appearance.Red:
                    values = "Red";
                    break;
                case Appearance.DeepYellow:
                    values = "DeepYellow";
                    break;
                case Appearance.Blue:
                    values = "Blue";
                    break;
                case Appearance.Silver:
                    values = "Silver";
                    break;
                case Appearance.Emerald:
                    values = "Emerald";
                    break;
                case Appearance.Purple:
                    values = "Purple";
                    break;
            }

            // The current appearance is stored in the color field before any colour changes. It
            // already holds the new value even if a later step in this method throws.
            color = appearance;

            // The enum's integer value is used directly as an index into presets. presets must
            // therefore hold one entry for every value that can be passed in, in enum order. An
            // index past its end throws before any series, axis or brush is recoloured.
            AppearanceSettings settings = presets[(int)appearance];
            // Publishing the preset here, ahead of the loops, matters. The DateRange and
            // PriceRange loops further down read their annotation colours from
            // Definitions.AppearanceSettings rather than from settings, and they see the new
            // preset only because this assignment has already run.
            Definitions.AppearanceSettings = settings;

            // Each of these six resource entries is replaced with a new brush object rather than
            // having its Color changed. Elements that look these keys up dynamically pick up the
            // new brushes. The range-button step at the end of the method reads two of these
            // brushes back by key and casts them, so they must stay SolidColorBrush.
            Resources["ColorTheme_UIBackgroundColorBrush"] = new SolidColorBrush(settings.MenuBackground);
            Resources["ColorTheme_UIWhiteColorBrush"] = new SolidColorBrush(settings.MenuForeground);
            Resources["ColorTheme_UIButtonColorFilledBrush"] = new SolidColorBrush(settings.MenuButtonSelection);
            Resources["ColorTheme_UIButtonColorBrush"] = new SolidColorBrush(settings.MenuBorder);
            Resources["ColorTheme_UIButtonColorSelectedBrush"] = new SolidColorBrush(settings.MenuSelection);
            Resources["ColorTheme_UIButtonColorSelectedBorderBrush"] = new SolidColorBrush(settings.MenuSelectionBorder);


            // Every MenuItem directly under settingsItem is unchecked first and then checked only
            // when its header equals values. Items whose header matches end up ticked and all
            // others end up unticked. Children that are not MenuItem, such as separators, are
            // skipped by OfType.
            foreach (MenuItem item in settingsItem.Items.OfType<MenuItem>())
            {
                if (item.IsChecked)
                    item.IsChecked = false;
                // Header must not be null, because ToString is called on it. The match is
                // case-sensitive and exact, so Red Carbon and RedCarbon count as different
                // headers.
                if (item.Header.ToString() == values)
                    item.IsChecked = true;
            }

            // From here to EndUpdate, all chart property changes are batched, so the chart applies
            // them together rather than reacting to each of the many assignments below one at a
            // time.
            LightningChart1.BeginUpdate();

            Color[] colors = new Color[4];

            for (int i = 0; i < 4; i++)
            {
                colors[i] = ChartTools.CalcGradient(settings.MovingAverageColors[i], settings.MovingAverageBlendColor, 50.0);
            }

            // The graph border colour is set for every appearance, including the theme-backed ones
            // that skip the background step below.
            ViewXY1.Border.Color = settings.GraphBorderColor;

            // Only values of 8 and above get solid chart and graph backgrounds taken from the
            // preset. For lower values, both backgrounds and their gradient fill modes are left as
            // they currently are.
            if ((int)appearance > 7)
            {
                LightningChart1.ChartBackground.Color = settings.BackgroundColor;
                LightningChart1.ChartBackground.GradientFill = GradientFill.Solid;

                // The graph area inside the border gets its own preset colour, separate from the
                // outer chart background set just above, and is also forced to a solid fill.
                ViewXY1.GraphBackground.Color = settings.GraphBackgroundColor;
                ViewXY1.GraphBackground.GradientFill = GradientFill.Solid;
            }

            // The time range bar is made transparent for every appearance, so it shows whatever
            // lies behind it instead of a colour of its own.
            TimeRangeBar.Background = new SolidColorBrush(Colors.Transparent);

            Resources["ColorTheme_UITextColorBrush"] = new SolidColorBrush(settings.AxisLabelsColor);
            // The selected-text brush is the axis label colour at 0.08 opacity, about 8 percent,
            // so a highlight drawn with it is a faint tint of the text colour. It is a separate
            // brush object from the plain text brush above.
            var brush = new SolidColorBrush(settings.AxisLabelsColor)
            {
                Opacity = 0.08,
            };
            Resources["ColorTheme_UITextColorSelectedBrush"] = brush;
            // Candle sticks and bodies share one colour per direction: CandleUpColor for rising
            // candles and CandleDownColor for falling ones. The body border takes the down colour
            // with a width of 0.
            stockSeries.ColorStickUp = settings.CandleUpColor;
            stockSeries.FillUp.Color = settings.CandleUpColor;
            stockSeries.ColorStickDown = settings.CandleDownColor;
            stockSeries.FillDown.Color = settings.CandleDownColor;
            stockSeries.FillBorder.Color1 = settings.CandleDownColor;
            stockSeries.FillBorder.Width = 0;
            // The high-low area keeps the preset's area colour but its alpha is forced to 100 out
            // of 255, about 39 percent, whatever alpha the preset carried. For example, an
            // AreaFillColor of 255,128,0 becomes ARGB 100,255,128,0. The high line is switched
            // off.
            HighLow.Fill.Color = Color.FromArgb(100, settings.AreaFillColor.R, settings.AreaFillColor.G, settings.AreaFillColor.B);
            HighLow.Fill.GradientFill = GradientFill.Solid;
            HighLow.LineVisibleHigh = false;
            // The pointLineSeriesNoExchangeData series takes the same LineSeriesColor that most
            // drawing tools below also use.
            pointLineSeriesNoExchangeData.LineStyle.Color = settings.LineSeriesColor;

            // The cursor gets four colours in one call, in this argument order: label fill, label
            // text, hair cross and tracking point.
            dataCursor.changeObject(settings.CursorLabelsFillColor, settings.CursorLabelsTextColor, settings.CursorHairCrossColor, settings.CursorTrackingPointColor);

            // The legend box fill is the preset background at alpha 180 of 255, about 71 percent.
            // For example, a BackgroundColor of 20,20,30 becomes ARGB 180,20,20,30.
            dataCursor.cursorLegendBox.Fill.Color = Color.FromArgb(180, settings.BackgroundColor.R, settings.BackgroundColor.G, settings.BackgroundColor.B);
            // BrushedMetal and Paper get a lighter gradient end, the graph background at alpha
            // 100, and keep whatever shadow colour the box already had. Every other appearance
            // sets a black shadow at alpha 160 and a denser gradient end at alpha 180.
            if (appearance == Appearance.BrushedMetal || appearance == Appearance.Paper)
            {
                dataCursor.cursorLegendBox.Fill.GradientColor = Color.FromArgb(100, settings.GraphBackgroundColor.R, settings.GraphBackgroundColor.G, settings.GraphBackgroundColor.B);
            }
            else
            {
                dataCursor.cursorLegendBox.Shadow.Color = Color.FromArgb(160, 0, 0, 0);
                dataCursor.cursorLegendBox.Fill.GradientColor = Color.FromArgb(180, settings.GraphBackgroundColor.R, settings.GraphBackgroundColor.G, settings.GraphBackgroundColor.B);
            }

            // For values of 8 and above, the legend border is rebuilt from the axis label colour
            // at alpha 40. For lower values, only the alpha of the existing border colour is
            // changed to 80 and its RGB stays the same, so repeated calls give the same result
            // rather than fading it further.
            if ((int)appearance > 7)
                dataCursor.cursorLegendBox.BorderColor = Color.FromArgb(40, settings.AxisLabelsColor.R, settings.AxisLabelsColor.G, settings.AxisLabelsColor.B);
            else
                dataCursor.cursorLegendBox.BorderColor = Color.FromArgb(80, dataCursor.cursorLegendBox.BorderColor.R, dataCursor.cursorLegendBox.BorderColor.G, dataCursor.cursorLegendBox.BorderColor.B);
            // The border width and the series title colour are applied for every appearance,
            // whichever border colour branch ran above.
            dataCursor.cursorLegendBox.BorderWidth = 1;
            dataCursor.cursorLegendBox.SeriesTitleColor = settings.AxisLabelsColor;

            // The chosen settings are compared with ==, and a match on the entries at indexes 3, 5
            // or 9 gives a dark grey zoom rectangle line, ARGB 150,50,50,50. Every other preset
            // gets white at alpha 200. The chained assignment gives the zoom-in and zoom-out
            // rectangle lines the same colour.
            if (settings == presets[3] || settings == presets[5] || settings == presets[9])
            {
                ViewXY1.ZoomPanOptions.ZoomOutRectLine.Color = ViewXY1.ZoomPanOptions.ZoomRectLine.Color = Color.FromArgb(150, 50, 50, 50);
            }
            else
            {
                ViewXY1.ZoomPanOptions.ZoomOutRectLine.Color = ViewXY1.ZoomPanOptions.ZoomRectLine.Color = Color.FromArgb(200, 255, 255, 255);
            }

            

            // Every axis returned by TradingChartAxis gets solid major grid lines in the grid
            // colour, hidden minor grid lines, and the preset label colour, whether it is an X or
            // a Y axis.
            foreach (var axis in TradingChartAxis())
            {
                axis.MajorGrid.Pattern = LinePattern.Solid;
                axis.MajorGrid.Color = settings.GridLineColor;

                axis.MinorGrid.Visible = false;
                axis.LabelsColor = settings.AxisLabelsColor;

                // Title is reached through the concrete axis type, so X and Y axes are cast
                // separately. Both get the same AxisTitleColor.
                if (axis is AxisX)
                {
                    ((AxisX)axis).Title.Color = settings.AxisTitleColor;
                }

                if (axis is AxisY)
                {
                    ((AxisY)axis).Title.Color = settings.AxisTitleColor;

                    // The axis line colour is set only on Y axes, and never on yAxisSecond, which
                    // keeps its existing AxisColor. This loop gives X axes no axis colour either.
                    if (axis != yAxisSecond)
                        axis.AxisColor = settings.AxisColor;
                }

                // Major and minor tick marks take separate preset colours. Minor grid lines are
                // hidden above, but the minor ticks are still coloured.
                axis.MajorDivTickStyle.Color = settings.AxisMajorTicksColor;
                axis.MinorDivTickStyle.Color = settings.AxisMinorTicksColor;
            }

            // The main X axis's custom ticks take the grid line colour, so they match the major
            // grid lines set in the axis loop above.
            foreach (CustomAxisTick tick in xAxisMain.CustomTicks)
            {
                tick.Color = settings.GridLineColor;
            }

            // Among the view's constant lines, only those whose title text is exactly Bid are
            // recoloured, and they get the axis colour. Any other constant line in the view is
            // left as it is by this loop.
            foreach (ConstantLine line in ViewXY1.ConstantLines)
            {
                if (line.Title.Text == "Bid")
                {
                    line.LineStyle.Color = settings.AxisColor;
                }
            }

            foreach (SegmentIndicator indicator in indicatorCollection.OfType<SegmentIndicator>())
            {
                // Every SegmentIndicator's close button takes the preset button fill, the graph
                // border colour as its outline, and the UI text colour for its label.
                indicator.uiCloseButton.Fill.Color = settings.UIButtonColor;
                indicator.uiCloseButton.BorderLineStyle.Color = settings.GraphBorderColor;
                indicator.uiCloseButton.TextStyle.Color = settings.UITextColor;
            }

            // In this moving-average chain, the first matching type test wins. A class that
            // derives from more than one tested type takes the earliest branch, and any
            // MovingAverage subtype not listed falls through to OverlayPale.
            foreach (MovingAverage average in indicatorCollection.OfType<MovingAverage>())
            {
                if (average is BollingerBand)
                {
                    // A Bollinger band takes its fill from the preset's band fill colour. Its
                    // border line and its main colour both share BollingerBandLineColor.
                    var bollingerBand = (BollingerBand) average;
                    bollingerBand.FillColor = settings.BollingerBandFillColor;
                    bollingerBand.BorderLineColor = settings.BollingerBandLineColor;
                    bollingerBand.Color = settings.BollingerBandLineColor;
                } else if (average is ExponentialMovingAverage)
                {
                    // The exponential, simple, VIDYA/weighted and triangular/time-series/Welles
                    // Wilder groups each take one of four distinct moving-average colours, so
                    // overlays of different kinds stay apart on the price pane.
                    average.Color = settings.MovingAveragePink;
                } else if (average is SimpleMovingAverage)
                {
                    average.Color = settings.MovingAverageYellow;
                } else if(average is VIDYA || average is WeightedMovingAverage)
                {
                    average.Color = settings.MovingAverageCyan;
                } else if(average is TriangularMovingAverage || average is TimeSeriesMovingAverage || average is WellesWilderSmoothingAverage)
                {
                    average.Color = settings.MovingAverageBlue;
                }
                else
                {
                    average.Color = settings.OverlayPale;
                }
            }

            // From here on, each indicator type has its own loop. OfType also matches derived
            // types, so an indicator whose class derives from another type in this list is
            // recoloured by both loops and keeps the colours of the later one.
            foreach (AccumulationDistribution accumulationDistribution in indicatorCollection.OfType<AccumulationDistribution>())
            {
                accumulationDistribution.LineColor = settings.IndicatorOrange;
            }

            foreach (AccumulativeSwingIndex accumulativeSwingIndex in indicatorCollection.OfType<AccumulativeSwingIndex>())
            {
                accumulativeSwingIndex.LineColor = settings.IndicatorOrange;
            }

            foreach (Aroon aroon in indicatorCollection.OfType<Aroon>())
            {
                // The Aroon up line takes IndicatorOrange and the down line takes IndicatorBlue,
                // while the single Aroon oscillator line below takes IndicatorPale.
                aroon.AroonUpLineColor = settings.IndicatorOrange;
                aroon.AroonDownLineColor = settings.IndicatorBlue;
            }

            foreach (AroonOscillator aroonOscillator in indicatorCollection.OfType<AroonOscillator>())
            {
                aroonOscillator.LineColor = settings.IndicatorPale;
            }

            foreach (AverageDirectionalIndex averageDirectionalIndex in indicatorCollection.OfType<AverageDirectionalIndex>())
            {
                // The main directional line is blue. The minus and plus directional lines take the
                // preset LowerLine and UpperLine colours, the same pair used by Elder ray, fractal
                // chaos bands and the volume indices.
                averageDirectionalIndex.LineColor = settings.IndicatorBlue;
                averageDirectionalIndex.DiMinusColor = settings.LowerLine;
                averageDirectionalIndex.DiPlusColor = settings.UpperLine;
            }

            foreach (AverageTrueRange averageTrueRange in indicatorCollection.OfType<AverageTrueRange>())
            {
                averageTrueRange.LineColor = settings.IndicatorBlue;
            }

            foreach (AwesomeOscillator averageTrueRange in indicatorCollection.OfType<AwesomeOscillator>())
            {
                // The awesome oscillator bars follow the candle colours, up and down, so rising
                // and falling bars match the price candles.
                averageTrueRange.ColorUp = settings.CandleUpColor;
                averageTrueRange.ColorDown = settings.CandleDownColor;
            }

            foreach (BalanceOfPower balanceOfPower in indicatorCollection.OfType<BalanceOfPower>())
            {
                balanceOfPower.LineColor = settings.IndicatorRed;
            }

            foreach (CenterOfGravity centerOfGravity in indicatorCollection.OfType<CenterOfGravity>())
            {
                centerOfGravity.LineColor = settings.IndicatorCyan;
                centerOfGravity.SignalLineColor = settings.IndicatorSignalLight;
            }

            foreach (ChaikinMoneyFlow chaikinMoneyFlow in indicatorCollection.OfType<ChaikinMoneyFlow>())
            {
                chaikinMoneyFlow.LineColor = settings.IndicatorBlue;
                // The separator is drawn in MacdBaseLineColor, the colour that the zero, centre
                // and constant lines of many oscillators further down also take.
                chaikinMoneyFlow.separator.LineStyle.Color = settings.MacdBaseLineColor;
            }

            foreach (ChaikinOscillator chaikinOscillator in indicatorCollection.OfType<ChaikinOscillator>())
            {
                chaikinOscillator.LineColor = settings.IndicatorBlue;
                chaikinOscillator.separator.LineStyle.Color = settings.MacdBaseLineColor;
            }

            foreach (ChaikinVolatility chaikinVolatility in indicatorCollection.OfType<ChaikinVolatility>())
            {
                chaikinVolatility.LineColor = settings.IndicatorBlue;
            }

            foreach (ChandeForecastOscillator chandeForecastOscillator in indicatorCollection.OfType<ChandeForecastOscillator>())
            {
                chandeForecastOscillator.LineColor = settings.IndicatorRed;
                // Here the base line is reached through the stackedBaseLine member, whereas the
                // next loop uses constantLine. Each indicator names its reference line
                // differently, so each loop has to reach it by that indicator's own member.
                chandeForecastOscillator.stackedBaseLine.LineStyle.Color = settings.MacdBaseLineColor;
            }

            foreach (ChandeMomentumOscillator chandeMomentumOscillator in indicatorCollection.OfType<ChandeMomentumOscillator>())
            {
                chandeMomentumOscillator.LineColor = settings.IndicatorGreen;
                chandeMomentumOscillator.constantLine.LineStyle.Color = settings.MacdBaseLineColor;
            }

            foreach (CommodityChannelIndex commodityChannelIndex in indicatorCollection.OfType<CommodityChannelIndex>())
            {
                commodityChannelIndex.LineColor = settings.IndicatorBlue;
                // The fill is IndicatorBlue with its alpha forced to 40 of 255, about 16 percent,
                // so it reads as a faint tint of the line colour. For example, an IndicatorBlue of
                // 0,120,255 becomes ARGB 40,0,120,255.
                commodityChannelIndex.FillColor = System.Windows.Media.Color.FromArgb(40, settings.IndicatorBlue.R, settings.IndicatorBlue.G, settings.IndicatorBlue.B);
            }

            foreach (CoppockCurve coppockCurve in indicatorCollection.OfType<CoppockCurve>())
            {
                coppockCurve.LineColor = settings.IndicatorBlue;
            }

            foreach (CorrelationCoefficient correlationCoefficient in indicatorCollection.OfType<CorrelationCoefficient>())
            {
                correlationCoefficient.LineColor = settings.IndicatorBlue;
            }

            foreach (DetrendedPriceOscillator detrendedPriceOscillator in indicatorCollection.OfType<DetrendedPriceOscillator>())
            {
                detrendedPriceOscillator.LineColor = settings.IndicatorPale;
            }

            foreach (DonchianChannels donchianChannels in indicatorCollection.OfType<DonchianChannels>())
            {
                // Donchian channels reuse the Bollinger band fill and line colours for both
                // bounds, and give the middle line a distinct IndicatorOrange.
                donchianChannels.FillColor = settings.BollingerBandFillColor;
                donchianChannels.UpperLineColor = settings.BollingerBandLineColor;
                donchianChannels.LowerLineColor = settings.BollingerBandLineColor;
                donchianChannels.MidLineColor = settings.IndicatorOrange;
            }

            foreach (EaseOfMovement easeOfMovement in indicatorCollection.OfType<EaseOfMovement>())
            {
                easeOfMovement.LineColor = settings.IndicatorPale;
            }

            foreach (EhlerFisherTransform ehlerFisherTransform in indicatorCollection.OfType<EhlerFisherTransform>())
            {
                ehlerFisherTransform.LineColor = settings.IndicatorBlue;
                // The signal series is reached directly and takes the dark signal colour. The
                // Klinger, MACD, PPO, TSI and volume oscillator loops use the light signal colour
                // instead.
                ehlerFisherTransform.signalSeries.LineStyle.Color = settings.IndicatorSignalDark;
            }

            foreach (ElderRayIndex elderRayIndex in indicatorCollection.OfType<ElderRayIndex>())
            {
                // Bull power takes UpperLine and bear power takes LowerLine.
                elderRayIndex.BullLineColor = settings.UpperLine;
                elderRayIndex.BearLineColor = settings.LowerLine;
            }

            foreach (EldersForceIndex eldersForceIndex in indicatorCollection.OfType<EldersForceIndex>())
            {
                eldersForceIndex.LineColor = settings.IndicatorRed;
                eldersForceIndex.efiCenterLine.LineStyle.Color = settings.MacdBaseLineColor;
            }

            foreach (ElderThermometerCustom elderThermometerCustom in indicatorCollection.OfType<ElderThermometerCustom>())
            {
                // Bull and bear colours follow the candle up and down colours, so the thermometer
                // matches the price candles.
                elderThermometerCustom.BullColor = settings.CandleUpColor;
                elderThermometerCustom.BearColor = settings.CandleDownColor;
            }

            foreach (FractalChaosBands fractalChaosBands in indicatorCollection.OfType<FractalChaosBands>())
            {
                // The fractal chaos bands use the UpperLine and LowerLine pair for their bounds,
                // but the Bollinger band fill for the area between them.
                fractalChaosBands.UpperLineColor = settings.UpperLine;
                fractalChaosBands.LowerLineColor = settings.LowerLine;
                fractalChaosBands.FillColor = settings.BollingerBandFillColor;
            }

            foreach (FractalChaosOscillator fractalChaosOscillator in indicatorCollection.OfType<FractalChaosOscillator>())
            {
                fractalChaosOscillator.LineColor = settings.IndicatorCyan;
            }

            foreach (GopalakrishnanRangeIndex gopalakrishnanRangeIndex in indicatorCollection.OfType<GopalakrishnanRangeIndex>())
            {
                gopalakrishnanRangeIndex.LineColor = settings.IndicatorOrange;
            }

            foreach (HighLowBands highLowBands in indicatorCollection.OfType<HighLowBands>())
            {
                // High-low bands, Keltner channels, moving-average envelopes, standard error bands
                // and Stoller channels all take the Bollinger band line and fill colours, so every
                // band overlay looks alike.
                highLowBands.LineColor = settings.BollingerBandLineColor;
                highLowBands.FillColor = settings.BollingerBandFillColor;
            }

            foreach (HighMinusLow highMinusLow in indicatorCollection.OfType<HighMinusLow>())
            {
                highMinusLow.LineColor = settings.IndicatorCyan;
            }

            foreach (HistoricalVolatilityIndex historicalVolatilityIndex in indicatorCollection.OfType<HistoricalVolatilityIndex>())
            {
                historicalVolatilityIndex.LineColor = settings.IndicatorBlue;
            }

            foreach (IchimokuCloud ichimokuCloud in indicatorCollection.OfType<IchimokuCloud>())
            {
                // Each Ichimoku line gets its own preset colour. TenkanSen and ChikouSpan borrow
                // the moving-average blue and pink rather than indicator colours.
                ichimokuCloud.TenkanSenColor = settings.MovingAverageBlue;
                ichimokuCloud.KijunSenColor = settings.IndicatorOrange;
                ichimokuCloud.ChikouSpanColor = settings.MovingAveragePink;
                ichimokuCloud.SenkouSpanAColor = settings.IndicatorRed;
                ichimokuCloud.SenkouSpanBColor = settings.IndicatorGreen;
                // The cloud fill and the reverse fill take the SenkouSpanB and SenkouSpanA line
                // colours, green and red, at alpha 35 of 255, about 14 percent. For example, an
                // IndicatorGreen of 0,200,80 gives a fill of ARGB 35,0,200,80.
                ichimokuCloud._cloudSeries.Fill.Color = Color.FromArgb(35, settings.IndicatorGreen.R, settings.IndicatorGreen.G, settings.IndicatorGreen.B);
                ichimokuCloud._cloudSeries.ReverseFill.Color = Color.FromArgb(35, settings.IndicatorRed.R, settings.IndicatorRed.G, settings.IndicatorRed.B);
                
            }

            foreach (IntradayMomentumIndex intradayMomentumIndex in indicatorCollection.OfType<IntradayMomentumIndex>())
            {
                // The high colour is taken from LowerLine and the low colour from UpperLine. The
                // line itself takes IndicatorPale.
                intradayMomentumIndex.HighColor = settings.LowerLine;
                intradayMomentumIndex.LowColor = settings.UpperLine;
                intradayMomentumIndex.Color = settings.IndicatorPale;
                // Once the three colours are set, InitPalette builds a new palette, which replaces
                // the value-range palette on _dataLine. Keep this call after the assignments so
                // the palette is built when the new colours are already in place.
                intradayMomentumIndex._dataLine.ValueRangePalette = intradayMomentumIndex.InitPalette();
            }

            foreach (KeltnerChannels keltnerChannels in indicatorCollection.OfType<KeltnerChannels>())
            {
                keltnerChannels.LineColor = settings.BollingerBandLineColor;
                keltnerChannels.FillColor = settings.BollingerBandFillColor;
            }

            foreach (KlingerVolumeOscillator klingerVolumeOscillator in indicatorCollection.OfType<KlingerVolumeOscillator>())
            {
                // The Klinger histogram takes the weak positive MACD colour, as the PPO and volume
                // oscillator histograms do. Its zero line takes the base line colour.
                klingerVolumeOscillator.KVOLineColor = settings.IndicatorCyan;
                klingerVolumeOscillator.SignalLineColor = settings.IndicatorSignalLight;
                klingerVolumeOscillator.HistogramColor = settings.MacdHistogramPositiveWeak;
                klingerVolumeOscillator.zeroLine.LineStyle.Color = settings.MacdBaseLineColor;
            }

            foreach (Kurtosis kurtosis in indicatorCollection.OfType<Kurtosis>())
            {
                kurtosis.LineColor = settings.IndicatorPale;
            }

            foreach (var linearRegression in indicatorCollection.OfType<LinearRegression>())
            {
                linearRegression.LineColor = settings.IndicatorBlue;
            }

            foreach (LinearRegressionSlope linearRegressionSlope in indicatorCollection.OfType<LinearRegressionSlope>())
            {
                linearRegressionSlope.LineColor = settings.IndicatorSignalDark;
            }

            foreach (LinearRegressionIF linearRegressionIF in indicatorCollection.OfType<LinearRegressionIF>())
            {
                linearRegressionIF.LineColorIntercept = settings.IndicatorCyan;
                linearRegressionIF.LineColorForecast = settings.IndicatorRed;
            }

            foreach (MassIndex massIndex in indicatorCollection.OfType<MassIndex>())
            {
                massIndex.LineColor = settings.IndicatorBlue;
            }

            foreach (MedianPrice medianPrice in indicatorCollection.OfType<MedianPrice>())
            {
                medianPrice.LineColor = settings.OverlayPale;
            }

            foreach (MomentumOscillator momentumOscillator in indicatorCollection.OfType<MomentumOscillator>())
            {
                // The momentum oscillator and Twiggs money flow take OverlayLineColor, which is
                // used only by these two indicators in this method.
                momentumOscillator.LineColor = settings.OverlayLineColor;
            }

            foreach (MoneyFlowIndex moneyFlowIndex in indicatorCollection.OfType<MoneyFlowIndex>())
            {
                moneyFlowIndex.Color = settings.IndicatorCyan;
                // The overbought and oversold colours come from the RSI pair. Money flow, the
                // three stochastic variants and Williams %R share this pair with the RSI loop.
                moneyFlowIndex.OverboughtColor = settings.RsiHighColor;
                moneyFlowIndex.OversoldColor = settings.RsiLowColor;
            }

            foreach (MovingAverageConvergenceDivergence macd in indicatorCollection.OfType<MovingAverageConvergenceDivergence>())
            {
                // Both the standard and the custom MACD take the same seven colours: cyan line,
                // light signal, four histogram shades split by sign and strength, and the base
                // line.
                macd.MacdLineColor = settings.IndicatorCyan;
                macd.SignalLineColor = settings.IndicatorSignalLight;
                macd.HistogramPositiveStrongColor = settings.MacdHistogramPositiveStrong;
                macd.HistogramNegativeStrongColor = settings.MacdHistogramNegativeStrong;
                macd.HistogramPositiveWeakColor = settings.MacdHistogramPositiveWeak;
                macd.HistogramNegativeWeakColor = settings.MacdHistogramNegativeWeak;
                macd.BaseLineColor = settings.MacdBaseLineColor;
            }

            foreach (MovingAverageConvergenceDivergenceCustom macdCustom in indicatorCollection.OfType<MovingAverageConvergenceDivergenceCustom>())
            {
                macdCustom.MacdLineColor = settings.IndicatorCyan;
                macdCustom.SignalLineColor = settings.IndicatorSignalLight;
                macdCustom.HistogramPositiveStrongColor = settings.MacdHistogramPositiveStrong;
                macdCustom.HistogramNegativeStrongColor = settings.MacdHistogramNegativeStrong;
                macdCustom.HistogramPositiveWeakColor = settings.MacdHistogramPositiveWeak;
                macdCustom.HistogramNegativeWeakColor = settings.MacdHistogramNegativeWeak;
                macdCustom.BaseLineColor = settings.MacdBaseLineColor;
            }

            foreach (MovingAverageEnvelopes mae in indicatorCollection.OfType<MovingAverageEnvelopes>())
            {
                mae.LineColor = settings.BollingerBandLineColor;
                mae.FillColor = settings.BollingerBandFillColor;
            }

            foreach (NegativeVolumeIndex negativeVolumeIndex in indicatorCollection.OfType<NegativeVolumeIndex>())
            {
                // Negative volume index takes LowerLine and positive volume index takes UpperLine,
                // so the two read as a pair.
                negativeVolumeIndex.LineColor = settings.LowerLine;
            }

            foreach (OnBalanceVolume onBalanceVolume in indicatorCollection.OfType<OnBalanceVolume>())
            {
                onBalanceVolume.LineColor = settings.IndicatorCyan;
            }

            foreach (OpenInterest openInterest in indicatorCollection.OfType<OpenInterest>())
            {
                openInterest.Color = settings.IndicatorPale;
            }

            foreach (ParabolicSAR parabolicSar in indicatorCollection.OfType<ParabolicSAR>())
            {
                parabolicSar.PointColor = settings.IndicatorBlue;
            }

            foreach (PercentagePriceOscillator percentagePriceOscillator in indicatorCollection.OfType<PercentagePriceOscillator>())
            {
                // The PPO follows the MACD and Klinger scheme: cyan main line, light signal, weak
                // positive histogram, and the base colour for its constant line.
                percentagePriceOscillator.PPOLineColor = settings.IndicatorCyan;
                percentagePriceOscillator.SignalLineColor = settings.IndicatorSignalLight;
                percentagePriceOscillator.HistogramColor = settings.MacdHistogramPositiveWeak;
                percentagePriceOscillator.constantLine.LineStyle.Color = settings.MacdBaseLineColor;
            }

            foreach (PerformanceIndex performanceIndex in indicatorCollection.OfType<PerformanceIndex>())
            {
                performanceIndex.LineColor = settings.IndicatorSignalLight;
            }

            foreach (PositiveVolumeIndex positiveVolumeIndex in indicatorCollection.OfType<PositiveVolumeIndex>())
            {
                positiveVolumeIndex.LineColor = settings.UpperLine;
            }

            foreach (PrettyGoodOscillator prettyGoodOscillator in indicatorCollection.OfType<PrettyGoodOscillator>())
            {
                prettyGoodOscillator.LineColor = settings.IndicatorOrange;
            }

            foreach (PriceVolumeTrend priceVolumeTrend in indicatorCollection.OfType<PriceVolumeTrend>())
            {
                priceVolumeTrend.LineColor = settings.IndicatorCyan;
            }

            foreach (PrimeNumberBands primeNumberBands in indicatorCollection.OfType<PrimeNumberBands>())
            {
                // Prime number bands and the prime number oscillator take the weak positive MACD
                // colour as their line colour, not an indicator colour.
                primeNumberBands.LineColor = settings.MacdHistogramPositiveWeak;
                primeNumberBands.FillColor = settings.BollingerBandFillColor;
            }

            foreach (PrimeNumberOscillator primeNumberOscillator in indicatorCollection.OfType<PrimeNumberOscillator>())
            {
                primeNumberOscillator.LineColor = settings.MacdHistogramPositiveWeak;
                primeNumberOscillator.zeroLine.LineStyle.Color = settings.MacdBaseLineColor;
            }

            foreach (QStick qStick in indicatorCollection.OfType<QStick>())
            {
                qStick.LineColor = settings.IndicatorPale;
            }

            foreach (RainbowOscillator rainbowOscillator in indicatorCollection.OfType<RainbowOscillator>())
            {
                // The rainbow oscillator's positive and negative colours follow the candle up and
                // down colours.
                rainbowOscillator.PositiveColor = settings.CandleUpColor;

                rainbowOscillator.NegativeColor = settings.CandleDownColor;
            }

            foreach (RandomWalkIndex randomWalkIndex in indicatorCollection.OfType<RandomWalkIndex>())
            {
                // The random walk index's high and low lines also follow the candle up and down
                // colours, as the rainbow oscillator and Elder thermometer do.
                randomWalkIndex.RWIHighColor = settings.CandleUpColor;
                randomWalkIndex.RWILowColor = settings.CandleDownColor;
            }

            foreach (RangeActionVerificationIndex rangeActionVerificationIndex in indicatorCollection.OfType<RangeActionVerificationIndex>())
            {
                rangeActionVerificationIndex.LineColor = settings.IndicatorGreen;
            }

            foreach (RateOfChange rateOfChange in indicatorCollection.OfType<RateOfChange>())
            {
                rateOfChange.LineColor = settings.IndicatorCyan;
            }

            foreach (RelativeStrengthIndex relativeStrengthIndex in indicatorCollection.OfType<RelativeStrengthIndex>())
            {

                // The RSI high and low colours come from the preset's RSI pair, and the line
                // itself takes IndicatorPale.
                relativeStrengthIndex.HighColor = settings.RsiHighColor;

                relativeStrengthIndex.LowColor = settings.RsiLowColor;

                relativeStrengthIndex.Color = settings.IndicatorPale;

                // CreatePalette builds a new palette, which replaces the one on _lineSeries. Keep
                // this call after the three assignments above so the palette is built when the new
                // colours are already set.
                relativeStrengthIndex._lineSeries.ValueRangePalette = relativeStrengthIndex.CreatePalette();

            }

            foreach (SchaffTrendCycle schaffTrendCycle in indicatorCollection.OfType<SchaffTrendCycle>())
            {
                schaffTrendCycle.LineColor = settings.IndicatorPale;
            }

            foreach (SchaffTrendCycleSignal schaffTrendCycleSignal in indicatorCollection.OfType<SchaffTrendCycleSignal>())
            {
                schaffTrendCycleSignal.LineColor = settings.IndicatorPale;
            }

            foreach (SecondarySymbol secondarySymbol in indicatorCollection.OfType<SecondarySymbol>())
            {
                secondarySymbol.LineColor = settings.IndicatorOrange;
            }

            foreach (Skewness skewness in indicatorCollection.OfType<Skewness>())
            {
                skewness.LineColor = settings.IndicatorPale;
            }

            foreach (SQNTrend sqnTrend in indicatorCollection.OfType<SQNTrend>())
            {
                sqnTrend.LineColor = settings.IndicatorGreen;
                // All four reference lines, _cl0 to _cl3, take the same base line colour. Each one
                // is assigned separately because they are distinct members.
                sqnTrend._cl0.LineStyle.Color = settings.MacdBaseLineColor;
                sqnTrend._cl1.LineStyle.Color = settings.MacdBaseLineColor;
                sqnTrend._cl2.LineStyle.Color = settings.MacdBaseLineColor;
                sqnTrend._cl3.LineStyle.Color = settings.MacdBaseLineColor;
            }

            foreach (StandardDeviation standardDeviation in indicatorCollection.OfType<StandardDeviation>())
            {
                standardDeviation.LineColor = settings.IndicatorPale;
            }

            foreach (StandardError standardError in indicatorCollection.OfType<StandardError>())
            {
                standardError.LineColor = settings.IndicatorPale;
            }

            foreach (StandardErrorBands standardErrorBands in indicatorCollection.OfType<StandardErrorBands>())
            {
                standardErrorBands.LineColor = settings.BollingerBandLineColor;
                standardErrorBands.FillColor = settings.BollingerBandFillColor;
            }

            foreach (StochasticMomentumIndex stochasticMomentumIndex in indicatorCollection.OfType<StochasticMomentumIndex>())
            {
                // The three stochastic variants share one scheme: blue oscillator line, cyan
                // moving average, and the RSI pair for overbought and oversold.
                stochasticMomentumIndex.OscillatorLineColor = settings.IndicatorBlue;
                stochasticMomentumIndex.MovingAverageLineColor = settings.IndicatorCyan;
                stochasticMomentumIndex.OverboughtColor = settings.RsiHighColor;
                stochasticMomentumIndex.OversoldColor = settings.RsiLowColor;
            }

            foreach (StochasticOscillator stochasticOscillator in indicatorCollection.OfType<StochasticOscillator>())
            {
                stochasticOscillator.OscillatorLineColor = settings.IndicatorBlue;
                stochasticOscillator.MovingAverageLineColor = settings.IndicatorCyan;
                stochasticOscillator.OverboughtColor = settings.RsiHighColor;
                stochasticOscillator.OversoldColor = settings.RsiLowColor;
            }

            foreach (StochasticOscillatorSmoothed stochasticOscillatorSmoothed in indicatorCollection.OfType<StochasticOscillatorSmoothed>())
            {
                stochasticOscillatorSmoothed.OscillatorLineColor = settings.IndicatorBlue;
                stochasticOscillatorSmoothed.MovingAverageLineColor = settings.IndicatorCyan;
                stochasticOscillatorSmoothed.OverboughtColor = settings.RsiHighColor;
                stochasticOscillatorSmoothed.OversoldColor = settings.RsiLowColor;
            }

            foreach (StollerAverageRangeChannel stollerAverageRangeChannel in indicatorCollection.OfType<StollerAverageRangeChannel>())
            {
                stollerAverageRangeChannel.LineColor = settings.BollingerBandLineColor;
                stollerAverageRangeChannel.FillColor = settings.BollingerBandFillColor;
            }

            foreach (SuperTrend superTrend in indicatorCollection.OfType<SuperTrend>())
            {
                // The upper line takes LowerLine and the lower line takes UpperLine.
                superTrend.UpperLineColor = settings.LowerLine;
                superTrend.LowerLineColor = settings.UpperLine;
            }

            foreach (SwingIndex swingIndex in indicatorCollection.OfType<SwingIndex>())
            {
                swingIndex.LineColor = settings.IndicatorBlue;
            }

            foreach (TradeVolumeIndex tradeVolumeIndex in indicatorCollection.OfType<TradeVolumeIndex>())
            {
                tradeVolumeIndex.LineColor = settings.IndicatorPale;
            }

            foreach (TripleExponentialAverage tripleExponentialAverage in indicatorCollection.OfType<TripleExponentialAverage>())
            {
                tripleExponentialAverage.LineColor = settings.IndicatorBlue;
                // The signal series and the constant line are reached through the indicator's own
                // members. They take the dark signal colour and the base line colour.
                tripleExponentialAverage._signalSeries.LineStyle.Color = settings.IndicatorSignalDark;
                tripleExponentialAverage._constantLine.LineStyle.Color = settings.MacdBaseLineColor;
            }

            foreach (TrueStrengthIndex trueStrengthIndex in indicatorCollection.OfType<TrueStrengthIndex>())
            {
                trueStrengthIndex.LineColor = settings.IndicatorCyan;
                trueStrengthIndex.SignalLineColor = settings.IndicatorSignalLight;
            }

            foreach (TwiggsMoneyFlow twiggsMoneyFlow in indicatorCollection.OfType<TwiggsMoneyFlow>())
            {
                twiggsMoneyFlow.LineColor = settings.OverlayLineColor;
            }

            foreach (TwoHistogramsAndLine twoHistogramsAndLine in indicatorCollection.OfType<TwoHistogramsAndLine>())
            {
                // TwoHistogramsAndLine takes the line series colour for its line and the strong
                // positive and negative MACD colours for its two histograms.
                twoHistogramsAndLine.LineColor = settings.LineSeriesColor;
                twoHistogramsAndLine.HistogramColor1 = settings.MacdHistogramPositiveStrong;
                twoHistogramsAndLine.HistogramColor2 = settings.MacdHistogramNegativeStrong;
            }

            foreach (TypicalPrice typicalPrice in indicatorCollection.OfType<TypicalPrice>())
            {
                typicalPrice.LineColor = settings.OverlayPale;
            }

            foreach (UltimateOscillator ultimateOscillator in indicatorCollection.OfType<UltimateOscillator>())
            {
                ultimateOscillator.LineColor = settings.IndicatorRed;
            }

            foreach (UltimateOscillatorSmoothed ultimateOscillatorSmoothed in indicatorCollection.OfType<UltimateOscillatorSmoothed>())
            {
                ultimateOscillatorSmoothed.LineColor = settings.IndicatorRed;
            }

            foreach (VerticalHorizontalFilter verticalHorizontalFilter in indicatorCollection.OfType<VerticalHorizontalFilter>())
            {
                verticalHorizontalFilter.LineColor = settings.IndicatorGreen;
            }

            foreach (Volume volume in indicatorCollection.OfType<Volume>())
            {
                // Volume bars take the candle up and down colours, in that argument order, at
                // alpha 150 of 255, about 59 percent. For example, a CandleUpColor of 0,200,0
                // becomes ARGB 150,0,200,0.
                volume.SetColors(System.Windows.Media.Color.FromArgb(150, settings.CandleUpColor.R, settings.CandleUpColor.G, settings.CandleUpColor.B), System.Windows.Media.Color.FromArgb(150, settings.CandleDownColor.R, settings.CandleDownColor.G, settings.CandleDownColor.B));
            }

            foreach (VolumeStudy volumeVa in indicatorCollection.OfType<VolumeStudy>())
            {
                volumeVa.Color = settings.VolumeIndicatorColor;
                // _barSeries2 always takes the down colour. _barSeries is given the up colour only
                // when TwoColors is set; otherwise this loop does not touch its line colour.
                volumeVa._barSeries2.LineStyle.Color = settings.CandleDownColor;
                if (volumeVa.TwoColors)
                {
                    volumeVa._barSeries.LineStyle.Color = settings.CandleUpColor;
                }
            }

            foreach (VolumeOscillator volumeOscillator in indicatorCollection.OfType<VolumeOscillator>())
            {
                // The volume oscillator follows the MACD-like scheme: cyan main line, light
                // signal, weak positive histogram, and the base colour for its constant line.
                volumeOscillator.VOLineColor = settings.IndicatorCyan;
                volumeOscillator.SignalLineColor = settings.IndicatorSignalLight;
                volumeOscillator.HistogramColor = settings.MacdHistogramPositiveWeak;
                volumeOscillator.constantLine.LineStyle.Color = settings.MacdBaseLineColor;
            }

            foreach (VolumeRateOfChange volumeRateOfChange in indicatorCollection.OfType<VolumeRateOfChange>())
            {
                volumeRateOfChange.LineColor = settings.IndicatorCyan;
            }

            foreach (WeightedClose weightedClose in indicatorCollection.OfType<WeightedClose>())
            {
                weightedClose.LineColor = settings.OverlayPale;
            }

            foreach (WilliamsAccumulationDistribution williamsAccumulationDistribution in indicatorCollection.OfType<WilliamsAccumulationDistribution>())
            {
                williamsAccumulationDistribution.LineColor = settings.IndicatorGreen;
            }

            foreach (WilliamsPercentRange williamsPercentRange in indicatorCollection.OfType<WilliamsPercentRange>())
            {
                williamsPercentRange.LineColor = settings.IndicatorCyan;
                williamsPercentRange.OverboughtColor = settings.RsiHighColor;
                williamsPercentRange.OversoldColor = settings.RsiLowColor;
            }

            foreach (WilliamsVariableAccumulationDistribution williamsVariableAccumulationDistribution in indicatorCollection.OfType<WilliamsVariableAccumulationDistribution>())
            {
                williamsVariableAccumulationDistribution.LineColor = settings.IndicatorCyan;
            }

            foreach (ZValue zValue in indicatorCollection.OfType<ZValue>())
            {
                zValue.LineColor = settings.IndicatorPale;
            }

            //DrawingTools implementation

            foreach (Arrow arrow in drawingToolCollection.OfType<Arrow>())
            {
                // Arrows take their colour through SetArrowColor rather than through a setter
                // here. The first control point's marker symbol is then set to ARGB 0,0,0,0, which
                // is fully transparent, so that symbol's fill does not show.
                arrow.SetArrowColor();
                arrow.ControlPoints[0].eventMarker.Symbol.Color1 = Color.FromArgb(0x00, 0x00, 0x00, 0x00);
            }

            foreach (CrossLine crossLine in drawingToolCollection.OfType<CrossLine>())
            {
                // The drawing tools share a small set of preset colours: LineSeriesColor for lines
                // and borders, DrawingToolFillColor for filled areas, AxisLabelsColor for labels
                // and AxisTitleColor for free text.
                crossLine.LineColor = settings.LineSeriesColor;
            }

            foreach (CycleLines cycleLines in drawingToolCollection.OfType<CycleLines>())
            {
                cycleLines.LineColor = settings.LineSeriesColor;
                cycleLines.FillColor = settings.DrawingToolFillColor;
            }

            foreach (DateRange dateRange in drawingToolCollection.OfType<DateRange>())
            {
                dateRange.LineColor = settings.LineSeriesColor;
                dateRange.AreaColor = settings.DrawingToolFillColor;
                // The calculation annotation reads from Definitions.AppearanceSettings, not from
                // settings. At this point both refer to the new preset only because of the
                // assignment near the top of the method.
                dateRange.annotationCalc.Fill.Color = Definitions.AppearanceSettings.BackgroundColor;
                dateRange.annotationCalc.TextStyle.Color = Definitions.AppearanceSettings.AxisLabelsColor;
            }

            foreach (ElliotWave elliotWave in drawingToolCollection.OfType<ElliotWave>())
            {
                // Elliott wave lines take the line series colour and its labels take the axis
                // label colour, so they read like axis text.
                elliotWave.LineColor = settings.LineSeriesColor;
                elliotWave.LabelColor = settings.AxisLabelsColor;
            }

            foreach (Ellipse ellipse in drawingToolCollection.OfType<Ellipse>())
            {
                // Ellipses, rectangles, triangles, channels and pitchforks all take the same fill
                // and line colours, so shapes drawn on the chart look uniform.
                ellipse.FillColor = settings.DrawingToolFillColor;
                ellipse.LineColor = settings.LineSeriesColor;
            }

            foreach (FibonacciArc fibonacciArc in drawingToolCollection.OfType<FibonacciArc>())
            {
                fibonacciArc.LineColor = settings.LineSeriesColor;
                fibonacciArc.LabelColor = settings.AxisLabelsColor;
                // SetDisplayPoints is called for each Fibonacci tool and for the regression
                // channel after their colours change. Keep it after the colour assignments.
                fibonacciArc.SetDisplayPoints();
            }

            foreach (FibonacciExtension fibonacciExtension in drawingToolCollection.OfType<FibonacciExtension>())
            {
                fibonacciExtension.LineColor = settings.LineSeriesColor;
                fibonacciExtension.LabelColor = settings.AxisLabelsColor;
                fibonacciExtension.SetDisplayPoints();
            }

            foreach (FibonacciFan fibonacciFan in drawingToolCollection.OfType<FibonacciFan>())
            {
                fibonacciFan.LineColor = settings.LineSeriesColor;
                fibonacciFan.LabelColor = settings.AxisLabelsColor;
                fibonacciFan.SetDisplayPoints();
            }

            foreach (FibonacciRetracement fibonacciRetracement in drawingToolCollection.OfType<FibonacciRetracement>())
            {
                fibonacciRetracement.LineColor = settings.LineSeriesColor;
                fibonacciRetracement.LabelColor = settings.AxisLabelsColor;
                fibonacciRetracement.SetDisplayPoints();
            }

            foreach (FibonacciTimeZones fibonacciTimeZones in drawingToolCollection.OfType<FibonacciTimeZones>())
            {
                fibonacciTimeZones.LineColor = settings.LineSeriesColor;
                fibonacciTimeZones.FillColor = settings.DrawingToolFillColor;
            }

            foreach (FlatTopBottom flatTopBottom in drawingToolCollection.OfType<FlatTopBottom>())
            {
                flatTopBottom.LineColor = settings.LineSeriesColor;
                
                // Flat top/bottom tools take the shared line and fill colours, like the other
                // area-based tools.
                flatTopBottom.FillColor = settings.DrawingToolFillColor;
            }

            foreach (FreehandAnnotation freehandAnnotation in drawingToolCollection.OfType<FreehandAnnotation>())
            {
                // A freehand annotation uses the line colour for its border, the tool fill for its
                // body, and the axis title colour for its text.
                freehandAnnotation.BorderColor = settings.LineSeriesColor;
                freehandAnnotation.FillColor = settings.DrawingToolFillColor;
                freehandAnnotation.TextColor = settings.AxisTitleColor;
            }

            foreach (HeadAndShoulders headAndShoulders in drawingToolCollection.OfType<HeadAndShoulders>())
            {
                headAndShoulders.LineColor = settings.LineSeriesColor;
                headAndShoulders.FillColor = settings.DrawingToolFillColor;
                headAndShoulders.LabelColor = settings.AxisLabelsColor;
            }

            foreach (HorizontalLine horizontalLine in drawingToolCollection.OfType<HorizontalLine>())
            {
                horizontalLine.LineColor = settings.LineSeriesColor;
            }

            foreach (HorizontalRay horizontalRay in drawingToolCollection.OfType<HorizontalRay>())
            {
                horizontalRay.LineColor = settings.LineSeriesColor;
            }

            foreach (LinearRegressionChannel linearRegressionChannel in drawingToolCollection.OfType<LinearRegressionChannel>())
            {
                linearRegressionChannel.LineColor = settings.LineSeriesColor;
                linearRegressionChannel.SetDisplayPoints();
            }

            foreach (ParallelChannel parallelChannel in drawingToolCollection.OfType<ParallelChannel>())
            {
                parallelChannel.LineColor = settings.LineSeriesColor;
                parallelChannel.FillColor = settings.DrawingToolFillColor;
            }

            foreach (Pitchfork pitchfork in drawingToolCollection.OfType<Pitchfork>())
            {
                pitchfork.LineColor = settings.LineSeriesColor;
                pitchfork.FillColor = settings.DrawingToolFillColor;
            }

            foreach (PlainText plainText in drawingToolCollection.OfType<PlainText>())
            {
                // Plain text has no line or fill, so only its text colour is set, from the axis
                // title colour.
                plainText.TextColor = settings.AxisTitleColor;
            }

            foreach (PriceRange priceRange in drawingToolCollection.OfType<PriceRange>())
            {
                priceRange.LineColor = settings.LineSeriesColor;
                priceRange.AreaColor = settings.DrawingToolFillColor;
                // As with DateRange, the price label reads its fill and text colours from
                // Definitions.AppearanceSettings, which already holds the new preset.
                priceRange.txt.Fill.Color = Definitions.AppearanceSettings.BackgroundColor;
                priceRange.txt.TextStyle.Color = Definitions.AppearanceSettings.AxisLabelsColor;
            }

            foreach (Rectangle rectangle in drawingToolCollection.OfType<Rectangle>())
            {
                rectangle.LineColor = settings.LineSeriesColor;
                rectangle.FillColor = settings.DrawingToolFillColor;
            }

            foreach (TextBox textBox in drawingToolCollection.OfType<TextBox>())
            {
                // The text box uses the axis title colour for both its text and its border, with
                // the shared tool fill behind.
                textBox.TextColor = settings.AxisTitleColor;
                textBox.FillColor = settings.DrawingToolFillColor;
                textBox.BorderColor = settings.AxisTitleColor;
            }

            foreach (SineWave sineWave in drawingToolCollection.OfType<SineWave>())
            {
                sineWave.LineColor = settings.LineSeriesColor;
            }

            foreach (TrendLine trendLine in drawingToolCollection.OfType<TrendLine>())
            {
                trendLine.LineColor = settings.LineSeriesColor;
            }

            foreach (ElvaRo.WPF.Trader.DrawingTools.Triangle triangle in drawingToolCollection.OfType<ElvaRo.WPF.Trader.DrawingTools.Triangle>())
            {
                triangle.LineColor = settings.LineSeriesColor;
                triangle.FillColor = settings.DrawingToolFillColor;
            }

            foreach (VerticalLine verticalLine in drawingToolCollection.OfType<VerticalLine>())
            {
                verticalLine.LineColor = settings.LineSeriesColor;
                // After LineColor is set, the mobjverticalline line style is forced to ARGB
                // 0,0,0,0, which is fully transparent, whichever preset is active.
                verticalLine.mobjverticalline.LineStyle.Color = Color.FromArgb(0x00, 0x00, 0x00, 0x00);
            }

            foreach (XABCDPattern xabcdPattern in drawingToolCollection.OfType<XABCDPattern>())
            {
                // XABCD patterns take all three shared tool colours: line, fill and label.
                xabcdPattern.LineColor = settings.LineSeriesColor;
                xabcdPattern.FillColor = settings.DrawingToolFillColor;
                xabcdPattern.LabelColor = settings.AxisLabelsColor;
            }

            // After each tool's own colours are set, the draw-tool manager recolours, in one call,
            // the annotation UI elements gathered by GetDrawingToolAnnotationUIElements.
            _drawToolManager.SetColors(GetDrawingToolAnnotationUIElements());

            foreach (ChartEventMarker chartEventMarker in ViewXY1.ChartEventMarkers)
            {
                // Only event markers whose Tag holds a bool, whether true or false, get the tick
                // and label colours. Markers with any other tag, or none, keep their colours.
                if (chartEventMarker.Tag is bool)
                {
                    chartEventMarker.Symbol.Color1 = settings.AxisMajorTicksColor;
                    chartEventMarker.Label.Color = settings.AxisLabelsColor;
                }
            }

            // The info annotation and the chart title share ChartTitleColor. EndUpdate closes the
            // batch opened by BeginUpdate, so every chart change since then is applied together.
            infoAnnotation.TextStyle.Color = settings.ChartTitleColor;
            LightningChart1.Title.Color = settings.ChartTitleColor;
            LightningChart1.EndUpdate();

            // These are WPF element brushes, not chart properties, so they fall outside the chart
            // update batch. The grid behind the chart takes the preset background, and the
            // control's Foreground, which WPF children inherit unless they set their own, takes
            // ForegroundColor.
            ChartGrid.Background = new SolidColorBrush(settings.BackgroundColor);
            Foreground = new SolidColorBrush(settings.ForegroundColor);

            // The local names are crossed: foreground holds the UI background brush and background
            // holds the UI white brush. Both are the brushes created near the top of this call, so
            // the casts to SolidColorBrush succeed.
            var foreground = (SolidColorBrush)Resources["ColorTheme_UIBackgroundColorBrush"];
            var background = (SolidColorBrush)Resources["ColorTheme_UIWhiteColorBrush"];

            // Each range button gets the white brush for its text and the background brush for its
            // fill. All buttons share these two brush objects rather than getting copies.
            foreach (ToggleButton button in GetAllRangeButtons())
            {
                button.Foreground = background;
                button.Background = foreground;
            }

            // GetValueOrDefault treats an indeterminate, null state as unchecked. A checked
            // toggleButton is made bold and given the filled button brush; an unchecked one is not
            // changed by this block.
            if (toggleButton.IsChecked.GetValueOrDefault())
            {
                toggleButton.FontWeight = FontWeights.Bold;
                toggleButton.Background = (SolidColorBrush)Resources["ColorTheme_UIButtonColorFilledBrush"];
            }
        }
    }
}
