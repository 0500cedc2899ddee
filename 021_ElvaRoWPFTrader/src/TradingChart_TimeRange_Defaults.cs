/*
 * Derives a whole chart colour scheme from a single base colour, and hands out the chart's
 * time-range toggle buttons as lists. CreateAppearanceSettings first computes a few shared
 * intermediate colours. It then fills each AppearanceSettings property either with
 * ChartTools.CalcGradient, which blends the base colour or a fixed named colour with a partner
 * colour by a numeric amount, or by putting new alpha values on existing RGB values with
 * Color.FromArgb. A lightTheme flag swaps the blend partner between Black and White for menus,
 * backgrounds and several indicator colours. The range-button methods return the sixteen range
 * ToggleButton members of this partial class in a new list.
 */
using ElvaRo.WPF.Charting;

namespace ElvaRo.WPF.Trader
{
    public sealed partial class TradingChart : DataAwareControl
    {
        #region AppearanceSettings calcs

        /// <summary>
        /// Nothing here reads or changes control state, so the same four arguments always give an
        /// equal scheme. graphBackgroundDarkening is passed straight through as a CalcGradient
        /// amount, and gridLineAlpha becomes the grid colour's alpha byte.
        /// </summary>
        AppearanceSettings CreateAppearanceSettings(System.Windows.Media.Color baseColor, byte gridLineAlpha, double graphBackgroundDarkening, bool lightTheme = false)
        {
            // The grid base is blended toward Black on a light theme and toward White on a dark
            // one. Its alpha is applied later from gridLineAlpha.
            System.Windows.Media.Color gridLineBase = (lightTheme)
                ? ChartTools.CalcGradient(baseColor, System.Windows.Media.Colors.Black, 80)
                : ChartTools.CalcGradient(baseColor, System.Windows.Media.Colors.White, 80);
            // On a dark theme this is computed exactly like gridLineBase. It stays separate
            // because RSI and MACD colours derive from it regardless of theme.
            System.Windows.Media.Color lightColor = ChartTools.CalcGradient(baseColor, System.Windows.Media.Colors.White, 80);
            // indicatorBase and bollingerLine use identical arguments, so they are equal colours.
            // indicatorBase is the partner colour for most indicator and moving-average blends
            // further down.
            System.Windows.Media.Color indicatorBase = ChartTools.CalcGradient(baseColor, System.Windows.Media.Colors.White, 40);
            System.Windows.Media.Color bollingerLine = ChartTools.CalcGradient(baseColor, System.Windows.Media.Colors.White, 40);
            // Keeps the Bollinger line's RGB and sets alpha to 100 of 255, which gives a
            // translucent band fill.
            System.Windows.Media.Color bollingerFill = System.Windows.Media.Color.FromArgb(100, bollingerLine.R, bollingerLine.G, bollingerLine.B);
            // Uses the same RGB with alpha 50, so the drawing-tool fill is about half as opaque as
            // the Bollinger fill.
            System.Windows.Media.Color drawingToolFill = System.Windows.Media.Color.FromArgb(50, bollingerLine.R, bollingerLine.G, bollingerLine.B);
            System.Windows.Media.Color selectionColor = ChartTools.CalcGradient(baseColor, System.Windows.Media.Colors.White, 50);
            AppearanceSettings settings = new AppearanceSettings();
            // The ternaries in this block swap the blend partner with the theme so menu background
            // and text keep their contrast. On a light theme the background goes toward White and
            // the text toward Black.
            settings.MenuBackground = (lightTheme)
                ? ChartTools.CalcGradient(baseColor, System.Windows.Media.Colors.White, 85)
                : ChartTools.CalcGradient(baseColor, System.Windows.Media.Colors.Black, 85);
            settings.MenuForeground = (lightTheme)
                ? ChartTools.CalcGradient(baseColor, System.Windows.Media.Colors.Black, 95)
                : ChartTools.CalcGradient(baseColor, System.Windows.Media.Colors.White, 95);

            settings.MenuButtonSelection = (lightTheme)
                ? ChartTools.CalcGradient(baseColor, System.Windows.Media.Colors.White, 60)
                : ChartTools.CalcGradient(baseColor, System.Windows.Media.Colors.Black, 60);
            settings.MenuBorder = ChartTools.CalcGradient(baseColor, System.Windows.Media.Colors.White, 40);
            // Selection fill and border share selectionColor's RGB and differ only in alpha: 100
            // for the fill and 255 (opaque) for the border.
            settings.MenuSelection = System.Windows.Media.Color.FromArgb(100, selectionColor.R, selectionColor.G, selectionColor.B);
            settings.MenuSelectionBorder = System.Windows.Media.Color.FromArgb(255, selectionColor.R, selectionColor.G, selectionColor.B);
            // On a light theme the selected text is plain black, not a blend of the base colour.
            settings.MenuSelectionText = (lightTheme)
                ? System.Windows.Media.Colors.Black
                : ChartTools.CalcGradient(baseColor, System.Windows.Media.Colors.White, 95);
            settings.BackgroundColor = (lightTheme)
                ? ChartTools.CalcGradient(baseColor, System.Windows.Media.Colors.White, 90)
                : ChartTools.CalcGradient(baseColor, System.Windows.Media.Colors.Black, 90);
            settings.ForegroundColor = ChartTools.CalcGradient(baseColor, System.Windows.Media.Colors.White, 70);
            // The graph area is the one background whose darkening amount comes from the caller
            // rather than a constant. The same amount also drives UIButtonColor at the end of this
            // method.
            settings.GraphBackgroundColor = ChartTools.CalcGradient(baseColor, System.Windows.Media.Colors.Black, graphBackgroundDarkening);
            // Candles start from fixed Lime and Red and are blended with baseColor by 30, so up
            // and down candles stay green and red under any theme colour.
            settings.CandleUpColor = ChartTools.CalcGradient(System.Windows.Media.Colors.Lime, baseColor, 30);
            settings.CandleDownColor = ChartTools.CalcGradient(System.Windows.Media.Colors.Red, baseColor, 30);
            // Divides each RGB channel by 3 (integer division) and uses alpha 210. For example,
            // base (150, 90, 30) gives a label fill of (50, 30, 10, alpha 210).
            settings.CursorLabelsFillColor = System.Windows.Media.Color.FromArgb(210, (byte)(baseColor.R / 3), (byte)(baseColor.G / 3), (byte)(baseColor.B / 3));
            settings.CursorLabelsTextColor = ChartTools.CalcGradient(baseColor, System.Windows.Media.Colors.White, 80);
            // The hair cross is a fixed white at alpha 150 and does not depend on baseColor or the
            // theme.
            settings.CursorHairCrossColor = System.Windows.Media.Color.FromArgb(150, 255, 255, 255);
            settings.LineSeriesColor = baseColor;
            settings.AreaFillColor = ChartTools.CalcGradient(baseColor, System.Windows.Media.Colors.Black, 40);
            settings.AxisLabelsColor = ChartTools.CalcGradient(baseColor, System.Windows.Media.Colors.White, 80);
            // Rebuilds gridLineBase with the caller's alpha. For example, gridLineAlpha 40 with a
            // base of (200, 200, 200) gives (200, 200, 200, alpha 40).
            settings.GridLineColor = System.Windows.Media.Color.FromArgb(gridLineAlpha, gridLineBase.R, gridLineBase.G, gridLineBase.B);
            settings.AxisMajorTicksColor = System.Windows.Media.Color.FromArgb(180, baseColor.R, baseColor.G, baseColor.B);
            settings.AxisMinorTicksColor = System.Windows.Media.Color.FromArgb(100, baseColor.R, baseColor.G, baseColor.B);
            // Takes Magenta's RGB with alpha 150, giving a semi-transparent fixed colour that
            // ignores baseColor.
            settings.CursorTrackingPointColor = System.Windows.Media.Color.FromArgb(150, System.Windows.Media.Colors.Magenta.R, System.Windows.Media.Colors.Magenta.G, System.Windows.Media.Colors.Magenta.B);
            settings.AxisColor = ChartTools.CalcGradient(baseColor, System.Windows.Media.Colors.Black, 30);
            settings.AxisTitleColor = ChartTools.CalcGradient(baseColor, System.Windows.Media.Colors.White, 30);
            settings.GraphBorderColor = ChartTools.CalcGradient(baseColor, System.Windows.Media.Colors.White, 30);
            settings.ChartTitleColor = ChartTools.CalcGradient(baseColor, System.Windows.Media.Colors.White, 30);
            // These four fixed named colours do not follow baseColor or lightTheme.
            settings.MovingAverageColors = new System.Windows.Media.Color[4]
            {
                System.Windows.Media.Colors.Cyan,
                System.Windows.Media.Colors.YellowGreen,
                System.Windows.Media.Colors.Orange,
                System.Windows.Media.Colors.Magenta
            };
            // The blend partner here is Cyan, not Black or White.
            settings.MovingAverageBlendColor = ChartTools.CalcGradient(baseColor, System.Windows.Media.Colors.Cyan, 50);
            settings.OverlayLineColor = ChartTools.CalcGradient(baseColor, System.Windows.Media.Colors.White, 35);
            settings.VolumeIndicatorColor = indicatorBase;
            settings.RsiColor = lightColor;
            // RSI low and high bands use the same Lime and Red pair as the candles, but they blend
            // with indicatorBase instead of baseColor.
            settings.RsiLowColor = ChartTools.CalcGradient(System.Windows.Media.Colors.Lime, indicatorBase, 30);
            settings.RsiHighColor = ChartTools.CalcGradient(System.Windows.Media.Colors.Red, indicatorBase, 30);
            settings.MacdBaseLineColor = ChartTools.CalcGradient(lightColor, System.Windows.Media.Colors.White, 80);
            // Strong and weak histogram shades differ only in blend amount, 20 versus 40, against
            // lightColor.
            settings.MacdHistogramPositiveStrong = ChartTools.CalcGradient(System.Windows.Media.Colors.Lime, lightColor, 20);
            settings.MacdHistogramPositiveWeak = ChartTools.CalcGradient(System.Windows.Media.Colors.Lime, lightColor, 40);
            settings.MacdHistogramNegativeStrong = ChartTools.CalcGradient(System.Windows.Media.Colors.Red, lightColor, 20);
            settings.MacdHistogramNegativeWeak = ChartTools.CalcGradient(System.Windows.Media.Colors.Red, lightColor, 40);
            settings.BollingerBandFillColor = bollingerFill;
            settings.BollingerBandLineColor = bollingerLine;
            settings.DrawingToolFillColor = drawingToolFill;
            settings.BasicLine = ChartTools.CalcGradient(baseColor, System.Windows.Media.Colors.White, 40);
            settings.HistogramStandard = ChartTools.CalcGradient(baseColor, System.Windows.Media.Colors.White, 40);
            settings.IndicatorBlue = ChartTools.CalcGradient(System.Windows.Media.Colors.Blue, indicatorBase, 45);
            settings.IndicatorCyan = ChartTools.CalcGradient(System.Windows.Media.Colors.Cyan, indicatorBase, 30);
            settings.IndicatorGreen = ChartTools.CalcGradient(System.Windows.Media.Colors.Green, indicatorBase, 30);
            settings.IndicatorOrange = ChartTools.CalcGradient(System.Windows.Media.Colors.Orange, indicatorBase, 30);
            // Pale, cyan and yellow lines in this section switch to darker named colours on a
            // light theme, so they remain visible against the light background.
            settings.IndicatorPale = (lightTheme)
                ? ChartTools.CalcGradient(System.Windows.Media.Colors.DarkSlateGray, indicatorBase, 30)
                : ChartTools.CalcGradient(System.Windows.Media.Colors.WhiteSmoke, indicatorBase, 30);
            settings.IndicatorRed = ChartTools.CalcGradient(System.Windows.Media.Colors.Red, indicatorBase, 30);
            settings.IndicatorSignalDark = ChartTools.CalcGradient(System.Windows.Media.Colors.Purple, indicatorBase, 30);
            settings.IndicatorSignalLight = ChartTools.CalcGradient(System.Windows.Media.Colors.Olive, indicatorBase, 30);
            settings.MovingAverageBlue = ChartTools.CalcGradient(System.Windows.Media.Colors.DodgerBlue, indicatorBase, 30);
            settings.MovingAverageCyan = (lightTheme)
                ? ChartTools.CalcGradient(System.Windows.Media.Colors.DarkCyan, indicatorBase, 30)
                : ChartTools.CalcGradient(System.Windows.Media.Colors.Cyan, indicatorBase, 30);
            settings.MovingAveragePink = ChartTools.CalcGradient(System.Windows.Media.Colors.Magenta, indicatorBase, 30);
            settings.MovingAverageYellow = (lightTheme)
                ? ChartTools.CalcGradient(System.Windows.Media.Colors.DarkGoldenrod, indicatorBase, 30)
                : ChartTools.CalcGradient(System.Windows.Media.Colors.Yellow, indicatorBase, 30);
            settings.OverlayPale = (lightTheme)
                ? ChartTools.CalcGradient(System.Windows.Media.Colors.Black, indicatorBase, 30)
                : ChartTools.CalcGradient(System.Windows.Media.Colors.WhiteSmoke, indicatorBase, 30);
            settings.UpperLine = ChartTools.CalcGradient(System.Windows.Media.Colors.Green, indicatorBase, 30);
            settings.LowerLine = ChartTools.CalcGradient(System.Windows.Media.Colors.Red, indicatorBase, 30);

            settings.UITextColor = ChartTools.CalcGradient(baseColor, System.Windows.Media.Colors.White, 70);
            // Uses the graph darkening plus 5. For example, a darkening of 70 gives 75 for
            // buttons. No clamping is applied here, so any range limit is up to CalcGradient.
            settings.UIButtonColor = ChartTools.CalcGradient(baseColor, System.Windows.Media.Colors.Black, graphBackgroundDarkening + 5);

            // Every call returns a new AppearanceSettings instance.
            return settings;
        }

        #endregion

        #region GetAllRangeButtons
        /// <summary>
        /// Gets List of all RangeButton UI elements
        /// </summary>
        public System.Collections.Generic.List<System.Windows.Controls.Primitives.ToggleButton> GetAllRangeButtons()
        {
            // The list is built on every call, so callers can add to or remove from it without
            // affecting the chart. The order is not sorted by duration.
            return new System.Collections.Generic.List<System.Windows.Controls.Primitives.ToggleButton>()
            {
                ButtonRange10D,
                ButtonRange10m,
                ButtonRange10Y,
                ButtonRange12H,
                ButtonRange1D,
                ButtonRange1H,
                ButtonRange1M,
                ButtonRange1m,
                ButtonRange1Y,
                ButtonRange20Y,
                ButtonRange3H,
                ButtonRange3M,
                ButtonRange3Y,
                ButtonRange50Y,
                ButtonRange5D,
                ButtonRange5Y,
            };
        }

        /// <summary>
        /// Puts the result of GetAllRangeButtons into another new list, so it returns the same
        /// sixteen buttons in the same order.
        /// </summary>
        private System.Collections.Generic.List<System.Windows.Controls.Primitives.ToggleButton> GetAllRangeButtons2()
        {
            System.Collections.Generic.List<System.Windows.Controls.Primitives.ToggleButton> buttons = new System.Collections.Generic.List<System.Windows.Controls.Primitives.ToggleButton>();
            // AddRange copies only the button references. The ToggleButton controls themselves are
            // shared with the chart.
            buttons.AddRange(GetAllRangeButtons());
            return buttons;
        }

        #endregion
    }
}
