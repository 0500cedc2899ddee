/*
 * Builds the chart's colour scheme from one base colour and lays out the time-range toolbar.
 * CreateAppearanceSettings fills a fresh AppearanceSettings with colours made mostly from
 * baseColor, a few fixed named colours and ChartTools.CalcGradient. lightTheme switches the mix
 * partner or the source colour for the menu, the background and several indicator colours.
 * CreateTimeRangeButtons creates sixteen ToggleButtons on TimeRangeBar, stores them in the
 * _toolbarButton2 to _toolbarButton17 fields and routes every click to updateTimePeriod.
 * GetAllRangeButtons and GetRangeButtons read those same fields back as new lists, so they give
 * the buttons only after CreateTimeRangeButtons has assigned them.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting;

namespace ElvaRo.WinForms.Trader
{
    public partial class TradingChart : DataAwareControl
    {
        /// <summary>
        /// Returns a new settings object on each call, so callers can hold or change it without
        /// touching another theme. gridAlpha affects only GridLineColor, and backgroundDarkness
        /// affects only GraphBackgroundColor and UIButtonColor. lightTheme defaults to false, which
        /// picks the dark-theme branch of every conditional below.
        /// </summary>
        private AppearanceSettings CreateAppearanceSettings(Color baseColor, byte gridAlpha, double backgroundDarkness, bool lightTheme = false)
        {
            // The grid is mixed toward the colour that contrasts with the theme background: Black
            // for a light theme and White for a dark one. Its alpha is applied later from
            // gridAlpha.
            Color gridBase = lightTheme
                ? ChartTools.CalcGradient(baseColor, Color.Black, 80d)
                : ChartTools.CalcGradient(baseColor, Color.White, 80d);

            // These shared bases feed many later colours, so changing one shifts a whole group.
            // rsiBase drives the RSI and MACD colours, and indicatorBase drives the volume colour,
            // the RSI bounds and the Indicator and MovingAverage colours. indicatorBase and
            // bandLine come from the same call, and in the dark theme rsiBase matches gridBase
            // before gridBase gets its alpha.
            Color rsiBase = ChartTools.CalcGradient(baseColor, Color.White, 80d);
            Color indicatorBase = ChartTools.CalcGradient(baseColor, Color.White, 40d);
            Color bandLine = ChartTools.CalcGradient(baseColor, Color.White, 40d);
            // Both fills keep bandLine's RGB but replace its alpha: 100 of 255 for the Bollinger
            // fill and 50 for the drawing-tool fill, so the tool fill is the more see-through of
            // the two.
            Color bandFill = Color.FromArgb(100, bandLine.R, bandLine.G, bandLine.B);
            Color toolFill = Color.FromArgb(50, bandLine.R, bandLine.G, bandLine.B);

            AppearanceSettings settings = new AppearanceSettings();
            // For menu background, button selection, selection and selection border, the light
            // theme mixes with White and the dark theme with Black, using the same weight in both;
            // foreground text does the reverse. MenuBorder below does not depend on the theme.
            settings.MenuBackground = lightTheme
                ? ChartTools.CalcGradient(baseColor, Color.White, 85d)
                : ChartTools.CalcGradient(baseColor, Color.Black, 85d);

            settings.MenuForeground = lightTheme
                ? ChartTools.CalcGradient(baseColor, Color.Black, 95d)
                : ChartTools.CalcGradient(baseColor, Color.White, 95d);

            settings.MenuButtonSelection =
                lightTheme
                    ? ChartTools.CalcGradient(baseColor, Color.White, 75d)
                    : ChartTools.CalcGradient(baseColor, Color.Black, 75d);

            settings.MenuBorder = ChartTools.CalcGradient(baseColor, Color.White, 40d);
            settings.MenuSelection = lightTheme
                ? ChartTools.CalcGradient(baseColor, Color.White, 60d)
                : ChartTools.CalcGradient(baseColor, Color.Black, 60d);

            settings.MenuSelectionBorder = lightTheme
                ? ChartTools.CalcGradient(baseColor, Color.White, 30d)
                : ChartTools.CalcGradient(baseColor, Color.Black, 30d);

            // In the light theme, selected menu text is plain Black rather than a mix made from
            // baseColor.
            settings.MenuSelectionText = lightTheme
                ? Color.Black
                : ChartTools.CalcGradient(baseColor, Color.White, 95d);

            settings.BackgroundColor = lightTheme
                ? ChartTools.CalcGradient(baseColor, Color.White, 90d)
                : ChartTools.CalcGradient(baseColor, Color.Black, 90d);

            // From here on most colours ignore lightTheme. Only IndicatorPale, MovingAverageCyan,
            // MovingAverageYellow and OverlayPale branch on it again.
            settings.ForegroundColor = ChartTools.CalcGradient(baseColor, Color.White, 70d);
            // The darkness factor is passed straight through, so the caller sets the shade of the
            // graph area instead of it being fixed like the other backgrounds.
            settings.GraphBackgroundColor = ChartTools.CalcGradient(baseColor, Color.Black, backgroundDarkness);
            settings.CandleUpColor = ChartTools.CalcGradient(Color.Lime, baseColor, 30d);
            settings.CandleDownColor = ChartTools.CalcGradient(Color.Red, baseColor, 30d);
            // Each channel is integer-divided by 3 before the byte cast, so results stay within 0
            // to 85 and cannot overflow. For example, baseColor (150, 90, 30) gives (50, 30, 10)
            // at alpha 210.
            settings.CursorLabelsFillColor = Color.FromArgb(210, (byte)(baseColor.R / 3), (byte)(baseColor.G / 3), (byte)(baseColor.B / 3));
            settings.CursorLabelsTextColor = ChartTools.CalcGradient(baseColor, Color.White, 80d);
            // The hair cross and the tracking point use fixed colours at alpha 150 and do not
            // depend on baseColor.
            settings.CursorHairCrossColor = Color.FromArgb(150, Color.White.R, Color.White.G, Color.White.B);
            settings.LineSeriesColor = baseColor;
            settings.AreaFillColor = ChartTools.CalcGradient(baseColor, Color.Black, 40d);
            settings.AxisLabelsColor = ChartTools.CalcGradient(baseColor, Color.White, 80d);
            // gridBase keeps its RGB and takes the caller's alpha. For example, gridAlpha 40 gives
            // a faint grid and 255 gives an opaque one.
            settings.GridLineColor = Color.FromArgb(gridAlpha, gridBase.R, gridBase.G, gridBase.B);
            settings.AxisMajorTicksColor = Color.FromArgb(180, baseColor.R, baseColor.G, baseColor.B);
            settings.AxisMinorTicksColor = Color.FromArgb(100, baseColor.R, baseColor.G, baseColor.B);
            settings.CursorTrackingPointColor = Color.FromArgb(150, Color.Magenta.R, Color.Magenta.G,
                Color.Magenta.B);
            settings.AxisColor = ChartTools.CalcGradient(baseColor, Color.Black, 30d);
            settings.AxisTitleColor = ChartTools.CalcGradient(baseColor, Color.White, 30d);
            settings.GraphBorderColor = ChartTools.CalcGradient(baseColor, Color.White, 30d);
            settings.ChartTitleColor = ChartTools.CalcGradient(baseColor, Color.White, 30d);
            // A new four-element array is allocated on each call, so two settings objects never
            // share this array.
            settings.MovingAverageColors = new Color[4] { Color.Cyan, Color.YellowGreen, Color.Orange, Color.Magenta };
            settings.MovingAverageBlendColor = ChartTools.CalcGradient(baseColor, Color.Cyan, 50d);
            settings.OverlayLineColor = ChartTools.CalcGradient(baseColor, Color.White, 35d);
            settings.VolumeIndicatorColor = indicatorBase;
            settings.RsiColor = rsiBase;
            // These mirror the candle colours, Lime for low and Red for high, but are mixed with
            // indicatorBase instead of baseColor, still with weight 30.
            settings.RsiLowColor = ChartTools.CalcGradient(Color.Lime, indicatorBase, 30d);
            settings.RsiHighColor = ChartTools.CalcGradient(Color.Red, indicatorBase, 30d);

            // The MACD colours are built on rsiBase. The strong and weak histogram shades of the
            // same hue differ only in the weight passed, 20 against 40.
            settings.MacdBaseLineColor = ChartTools.CalcGradient(rsiBase, Color.White, 80d);
            settings.MacdHistogramPositiveStrong = ChartTools.CalcGradient(Color.Lime, rsiBase, 20d);
            settings.MacdHistogramPositiveWeak = ChartTools.CalcGradient(Color.Lime, rsiBase, 40d);
            settings.MacdHistogramNegativeStrong = ChartTools.CalcGradient(Color.Red, rsiBase, 20d);
            settings.MacdHistogramNegativeWeak = ChartTools.CalcGradient(Color.Red, rsiBase, 40d);
            settings.BollingerBandFillColor = bandFill;
            settings.BollingerBandLineColor = bandLine;
            settings.DrawingToolFillColor = toolFill;
            settings.BasicLine = ChartTools.CalcGradient(baseColor, Color.White, 40d);
            settings.HistogramStandard = ChartTools.CalcGradient(baseColor, Color.White, 40d);
            settings.IndicatorBlue = ChartTools.CalcGradient(Color.Blue, indicatorBase, 45d);
            settings.IndicatorCyan = ChartTools.CalcGradient(Color.Cyan, indicatorBase, 30d);
            settings.IndicatorGreen = ChartTools.CalcGradient(Color.Green, indicatorBase, 30d);
            settings.IndicatorOrange = ChartTools.CalcGradient(Color.Orange, indicatorBase, 30d);
            settings.IndicatorPale = lightTheme
                ? ChartTools.CalcGradient(Color.DarkSlateGray, indicatorBase, 30d)
                : ChartTools.CalcGradient(Color.WhiteSmoke, indicatorBase, 30d);

            settings.IndicatorRed = ChartTools.CalcGradient(Color.Red, indicatorBase, 30d);
            settings.IndicatorSignalDark = ChartTools.CalcGradient(Color.Purple, indicatorBase, 30d);
            settings.IndicatorSignalLight = ChartTools.CalcGradient(Color.Olive, indicatorBase, 30d);
            settings.MovingAverageBlue = ChartTools.CalcGradient(Color.DodgerBlue, indicatorBase, 30d);

            settings.MovingAverageCyan = lightTheme
                ? ChartTools.CalcGradient(Color.DarkCyan, indicatorBase, 30d)
                : ChartTools.CalcGradient(Color.Cyan, indicatorBase, 30d);

            settings.MovingAveragePink = ChartTools.CalcGradient(Color.Magenta, indicatorBase, 30d);

            settings.MovingAverageYellow = lightTheme
                ? ChartTools.CalcGradient(Color.DarkGoldenrod, indicatorBase, 30d)
                : ChartTools.CalcGradient(Color.Yellow, indicatorBase, 30d);

            settings.OverlayPale = lightTheme
                ? ChartTools.CalcGradient(Color.Black, indicatorBase, 30d)
                : ChartTools.CalcGradient(Color.WhiteSmoke, indicatorBase, 30d);

            settings.UpperLine = ChartTools.CalcGradient(Color.Green, indicatorBase, 30d);
            settings.LowerLine = ChartTools.CalcGradient(Color.Red, indicatorBase, 30d);
            settings.UITextColor = ChartTools.CalcGradient(baseColor, Color.White, 70d);
            // The button colour uses backgroundDarkness plus 5, so 60 becomes 65. Buttons
            // therefore differ from the graph background by that fixed step of the same factor.
            settings.UIButtonColor = ChartTools.CalcGradient(baseColor, Color.Black, backgroundDarkness + 5d);
            return settings;
        }

        /// <summary>
        /// Buttons are created from _toolbarButton17 down to _toolbarButton2 and spaced 29 pixels
        /// apart. Each Left is 29 times the button's position in creation order, from 29 for the
        /// second up to 435 for the sixteenth. Changing the spacing means editing every Left value.
        /// </summary>
        private void CreateTimeRangeButtons()
        {
            // _toolbarButton17 gets no Left assignment, so it keeps ToggleButton's default Left,
            // which the 29-pixel steps of the others treat as the first slot.
            _toolbarButton17 = new ToggleButton();
            _toolbarButton17.Parent = TimeRangeBar;
            _toolbarButton17.TrueText = "1H";
            // All sixteen buttons share the updateTimePeriod handler, so any change to that
            // handler affects every time range.
            _toolbarButton17.Click += updateTimePeriod;
            _toolbarButton16 = new ToggleButton();
            _toolbarButton16.Parent = TimeRangeBar;
            _toolbarButton16.Left = 29;
            _toolbarButton16.TrueText = "1D";
            _toolbarButton16.Click += updateTimePeriod;
            _toolbarButton15 = new ToggleButton();
            _toolbarButton15.Parent = TimeRangeBar;
            _toolbarButton15.Left = 58;
            _toolbarButton15.TrueText = "1M";
            _toolbarButton15.Click += updateTimePeriod;
            _toolbarButton14 = new ToggleButton();
            _toolbarButton14.Parent = TimeRangeBar;
            _toolbarButton14.Left = 87;
            _toolbarButton14.TrueText = "5m";
            _toolbarButton14.Click += updateTimePeriod;
            _toolbarButton13 = new ToggleButton();
            _toolbarButton13.Parent = TimeRangeBar;
            _toolbarButton13.Left = 116;
            _toolbarButton13.TrueText = "15m";
            _toolbarButton13.Click += updateTimePeriod;
            _toolbarButton12 = new ToggleButton();
            _toolbarButton12.Parent = TimeRangeBar;
            _toolbarButton12.Left = 145;
            _toolbarButton12.TrueText = "30m";
            // The 30m button is the only one checked here, so it is the selected range before any
            // click reaches updateTimePeriod.
            _toolbarButton12.IsChecked = true;
            _toolbarButton12.Click += updateTimePeriod;
            _toolbarButton11 = new ToggleButton();
            _toolbarButton11.Parent = TimeRangeBar;
            _toolbarButton11.Left = 174;
            _toolbarButton11.TrueText = "45m";
            _toolbarButton11.Click += updateTimePeriod;
            _toolbarButton10 = new ToggleButton();
            _toolbarButton10.Parent = TimeRangeBar;
            _toolbarButton10.Left = 203;
            _toolbarButton10.TrueText = "60m";
            _toolbarButton10.Click += updateTimePeriod;
            _toolbarButton9 = new ToggleButton();
            _toolbarButton9.Parent = TimeRangeBar;
            _toolbarButton9.Left = 232;
            _toolbarButton9.TrueText = "1s";
            _toolbarButton9.Click += updateTimePeriod;
            _toolbarButton8 = new ToggleButton();
            _toolbarButton8.Parent = TimeRangeBar;
            _toolbarButton8.Left = 261;
            _toolbarButton8.TrueText = "5s";
            _toolbarButton8.Click += updateTimePeriod;
            _toolbarButton7 = new ToggleButton();
            _toolbarButton7.Parent = TimeRangeBar;
            _toolbarButton7.Left = 290;
            _toolbarButton7.TrueText = "10s";
            _toolbarButton7.Click += updateTimePeriod;
            _toolbarButton6 = new ToggleButton();
            _toolbarButton6.Parent = TimeRangeBar;
            _toolbarButton6.Left = 319;
            _toolbarButton6.TrueText = "15s";
            _toolbarButton6.Click += updateTimePeriod;
            _toolbarButton5 = new ToggleButton();
            _toolbarButton5.Parent = TimeRangeBar;
            _toolbarButton5.Left = 348;
            _toolbarButton5.TrueText = "30s";
            _toolbarButton5.Click += updateTimePeriod;
            _toolbarButton4 = new ToggleButton();
            _toolbarButton4.Parent = TimeRangeBar;
            _toolbarButton4.Left = 377;
            _toolbarButton4.TrueText = "45s";
            _toolbarButton4.Click += updateTimePeriod;
            _toolbarButton3 = new ToggleButton();
            _toolbarButton3.Parent = TimeRangeBar;
            _toolbarButton3.Left = 406;
            _toolbarButton3.TrueText = "50s";
            _toolbarButton3.Click += updateTimePeriod;
            _toolbarButton2 = new ToggleButton();
            _toolbarButton2.Parent = TimeRangeBar;
            _toolbarButton2.Left = 435;
            _toolbarButton2.TrueText = "60s";
            _toolbarButton2.Click += updateTimePeriod;
        }

        /// <summary>
        /// Returns all time range bar buttons.
        /// </summary>
        public List<ToggleButton> GetAllRangeButtons()
        {
            // The list runs from _toolbarButton2 to _toolbarButton17, the reverse of creation
            // order. Its first entry is the rightmost button (Left 435) and its last is the
            // leftmost. A new 16-entry list is built from the current field values on each call.
            return new List<ToggleButton>
            {
                _toolbarButton2, _toolbarButton3, _toolbarButton4, _toolbarButton5, _toolbarButton6, _toolbarButton7, _toolbarButton8, _toolbarButton9, _toolbarButton10, _toolbarButton11, _toolbarButton12, _toolbarButton13, _toolbarButton14, _toolbarButton15, _toolbarButton16,
                _toolbarButton17,
            };
        }

        /// <summary>
        /// Copies the result of GetAllRangeButtons into another new list with the same 16 buttons
        /// in the same order. Only the list is new; the button objects themselves are shared.
        /// </summary>
        private List<ToggleButton> GetRangeButtons()
        {
            var results = new List<ToggleButton>();
            results.AddRange(GetAllRangeButtons());
            return results;
        }
    }
}
