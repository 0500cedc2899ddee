/*
 * Fills the TradingChart's presets array with eighteen colour themes covering menus, the chart
 * area, candles, axes, cursor and indicators. Three themes are built by setting each
 * AppearanceSettings property one by one. The other fifteen come from CreateAppearanceSettings, a
 * few with properties overwritten afterwards. The finished themes are gathered into one new array
 * in a fixed order that differs from the order they are built in. The presets field stays null
 * until definePresets has run, so any code that reads it has to run after that call.
 */
using System.Windows.Media;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Markers;
using ElvaRo.WPF.Charting.Primitives;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.ViewXY;

namespace ElvaRo.WPF.Trader
{
	/// <summary>
	/// Chart that supports candlesticks and common stock indicators.
	/// </summary>
	public sealed partial class TradingChart : DataAwareControl
	{
		/// <summary>
		/// Preset definition references
		/// </summary>
		internal AppearanceSettings[] presets;
		/// <summary>
		/// Builds every built-in theme and stores them in presets, replacing any earlier array.
		/// Off, Black and Neon set each colour by hand. The other fifteen are each derived from a
		/// single base colour through CreateAppearanceSettings, with two numeric arguments and a flag
		/// per call. Every call creates new AppearanceSettings objects, so a caller that edits one
		/// preset does not change any other.
		/// </summary>
		private void definePresets()
		{
			// Light theme: pale grey surfaces, a white graph background and dark text. Alpha
			// values below 255 are used for overlays such as selection, grid and cursor so that
			// the content beneath stays visible.
			AppearanceSettings Off = new AppearanceSettings();
			Off.MenuBackground = Color.FromArgb(255, 220, 220, 220);
			Off.MenuForeground = Colors.Black;
			Off.MenuButtonSelection = Color.FromArgb(255, 180, 210, 210);
			Off.MenuBorder = Colors.DarkGray;
			// The menu selection fill has the same RGB as the selection border but alpha 100,
			// which makes it a see-through tint of the border. Black and Neon follow the same
			// pattern with their own colours.
			Off.MenuSelection = Color.FromArgb(100, 150, 180, 180);
			Off.MenuSelectionBorder = Color.FromArgb(255, 150, 180, 180);
			Off.MenuSelectionText = Colors.Black;

			Off.BackgroundColor = Color.FromArgb(255, 230, 230, 230);
			Off.ForegroundColor = Colors.Black;
			Off.GraphBackgroundColor = Color.FromArgb(255, 255, 255, 255);
			// The up and down candle colours are the same values as the strong MACD histogram bars
			// further down. If one is changed without the other, rising candles and positive MACD
			// bars will no longer match.
			Off.CandleUpColor = Color.FromArgb(255, 0, 200, 0);
			Off.CandleDownColor = Color.FromArgb(255, 200, 0, 0);
			Off.LineSeriesColor = Colors.Red;
			// The area fill is blended from two colours that both have alpha 100, so the fill
			// under the line series stays translucent.
			Off.AreaFillColor = ChartTools.CalcGradient(Color.FromArgb(100, 0, 0, 0), Color.FromArgb(100, 255, 0, 0), 50);
			Off.CursorLabelsFillColor = Color.FromArgb(210, 240, 240, 240);
			Off.CursorLabelsTextColor = Colors.Black;
			Off.CursorHairCrossColor = Color.FromArgb(150, 100, 100, 100);
			Off.GridLineColor = Color.FromArgb(80, 150, 150, 150);
			Off.AxisLabelsColor = Color.FromArgb(255, 40, 40, 40);
			Off.AxisMajorTicksColor = Color.FromArgb(180, 40, 40, 40);
			Off.AxisMinorTicksColor = Color.FromArgb(100, 40, 40, 40);
			Off.CursorTrackingPointColor = Color.FromArgb(150, 30, 30, 30);
			Off.AxisColor = Colors.Gray;
			Off.AxisTitleColor = Colors.DarkGray;
			Off.GraphBorderColor = Colors.DarkGray;
			Off.ChartTitleColor = Colors.DarkGray;
			// Off, Black and Neon list the same four colours, but each theme gets its own new
			// array. Changing an entry in one theme's array leaves the other themes unchanged.
			Off.MovingAverageColors = new Color[] { Colors.Cyan, Colors.YellowGreen, Colors.Orange, Colors.Magenta };
			Off.MovingAverageBlendColor = Colors.Gray;
			Off.OverlayLineColor = Color.FromArgb(255, 255, 150, 0);
			Off.RsiColor = Color.FromArgb(255, 248, 195, 0);
			Off.RsiLowColor = Colors.Lime;
			Off.RsiHighColor = Colors.Red;
			Off.VolumeIndicatorColor = Color.FromArgb(255, 248, 195, 0);
			Off.MacdBaseLineColor = Colors.Silver;
			Off.MacdHistogramPositiveStrong = Color.FromArgb(255, 0, 200, 0);
			// The weak MACD bars are the strong colours blended toward White, which lightens them
			// on this light background. Black blends the same way toward Black instead.
			Off.MacdHistogramPositiveWeak = ChartTools.CalcGradient(Color.FromArgb(255, 0, 200, 0), Colors.White, 50);
			Off.MacdHistogramNegativeStrong = Color.FromArgb(255, 200, 0, 0);
			Off.MacdHistogramNegativeWeak = ChartTools.CalcGradient(Color.FromArgb(255, 200, 0, 0), Colors.White, 50);
			// The Bollinger fill and the drawing tool fill copy CornflowerBlue's R, G and B and
			// replace only the alpha: 100 for the band and 50 for drawing tools. Both stay the
			// same hue as the band line.
			Off.BollingerBandFillColor = Color.FromArgb(100, Colors.CornflowerBlue.R, Colors.CornflowerBlue.G, Colors.CornflowerBlue.B);
			Off.BollingerBandLineColor = Colors.CornflowerBlue;
			Off.DrawingToolFillColor = Color.FromArgb(50, Colors.CornflowerBlue.R, Colors.CornflowerBlue.G, Colors.CornflowerBlue.B);

			// FromRgb always gives alpha 255, so every indicator and moving average colour in this
			// group is fully opaque.
			Off.BasicLine = Color.FromRgb(80, 80, 120);
			Off.HistogramStandard = Color.FromRgb(150, 150, 150);
			Off.IndicatorBlue = Color.FromRgb(0, 40, 255);
			Off.IndicatorCyan = Color.FromRgb(0, 200, 200);
			Off.IndicatorGreen = Color.FromRgb(0, 225, 0);
			Off.IndicatorOrange = Color.FromRgb(235, 140, 0);
			Off.IndicatorPale = Color.FromRgb(150, 150, 130);
			Off.IndicatorRed = Color.FromRgb(255, 20, 0);
			Off.IndicatorSignalDark = Color.FromRgb(150, 0, 100);
			Off.IndicatorSignalLight = Color.FromRgb(140, 200, 80);
			Off.MovingAverageBlue = Color.FromRgb(0, 100, 255);
			Off.MovingAverageCyan = Color.FromRgb(0, 220, 220);
			Off.MovingAveragePink = Color.FromRgb(255, 0, 220);
			Off.MovingAverageYellow = Color.FromRgb(200, 180, 0);
			Off.OverlayPale = Color.FromRgb(50, 50, 50);
			Off.UpperLine = Color.FromRgb(0, 225, 0);
			Off.LowerLine = Color.FromRgb(255, 20, 0);
			Off.UITextColor = Color.FromArgb(255, 40, 40, 40);
			Off.UIButtonColor = Color.FromArgb(200, 220, 220, 220);
			
			// Dark theme: near-black surfaces, black graph background and white text. The amber
			// colour (248, 195, 0) is shared by the axis, titles, RSI line and menu selection.
			AppearanceSettings Black = new AppearanceSettings();
			Black.MenuBackground = Color.FromArgb(255, 45, 40, 33);
			Black.MenuForeground = Colors.White;
			// The menu button highlight is the amber colour blended toward Black, so it sits
			// between the amber and the dark menu background.
			Black.MenuButtonSelection = ChartTools.CalcGradient(Color.FromArgb(255, 248, 195, 0), Colors.Black, 65);
			Black.MenuBorder = Color.FromArgb(255, 139, 69, 19);
			Black.MenuSelection = Color.FromArgb(100, 248, 195, 0);
			Black.MenuSelectionBorder = Color.FromArgb(255, 248, 195, 0);
			Black.MenuSelectionText = Colors.Black;

			Black.BackgroundColor = Color.FromArgb(255, 20, 20, 20);
			Black.ForegroundColor = Colors.White;
			Black.GraphBackgroundColor = Color.FromArgb(255, 0, 0, 0);
			Black.CandleUpColor = Color.FromArgb(255, 40, 255, 40);
			Black.CandleDownColor = Color.FromArgb(255, 255, 40, 40);
			// The cursor colours swap the light theme's values: white hair cross at alpha 150, and
			// dark label fill (10, 10, 10) at alpha 210 with white text.
			Black.CursorHairCrossColor = Color.FromArgb(150, 255, 255, 255);
			Black.CursorLabelsFillColor = Color.FromArgb(210, 10, 10, 10);
			Black.CursorLabelsTextColor = Colors.White;
			Black.GridLineColor = Color.FromArgb(80, 150, 150, 150);
			Black.AxisLabelsColor = Colors.White;
			Black.LineSeriesColor = Colors.Yellow;
			Black.AreaFillColor = ChartTools.CalcGradient(Color.FromArgb(100, 255, 255, 255), Color.FromArgb(100, Colors.Yellow.R, Colors.Yellow.G, Colors.Yellow.B), 50);
			Black.AxisMajorTicksColor = Color.FromArgb(180, 255, 255, 255);
			Black.AxisMinorTicksColor = Color.FromArgb(100, 255, 255, 255);
			Black.CursorTrackingPointColor = Color.FromArgb(150, 200, 200, 200);
			Black.AxisColor = Color.FromArgb(255, 248, 195, 0);
			Black.AxisTitleColor = Color.FromArgb(255, 248, 195, 0);
			Black.GraphBorderColor = Colors.SaddleBrown;
			Black.ChartTitleColor = Color.FromArgb(255, 248, 195, 0);
			Black.MovingAverageColors = new Color[] { Colors.Cyan, Colors.YellowGreen, Colors.Orange, Colors.Magenta };
			Black.MovingAverageBlendColor = Colors.White;
			Black.OverlayLineColor = Colors.White;
			Black.VolumeIndicatorColor = Colors.Orange;
			Black.RsiColor = Color.FromArgb(255, 248, 195, 0);
			// RSI threshold colours are Lime and Red blended toward White, so both are lighter
			// than the pure colours.
			Black.RsiLowColor = ChartTools.CalcGradient(Colors.Lime, Colors.White, 30);
			Black.RsiHighColor = ChartTools.CalcGradient(Colors.Red, Colors.White, 30);
			Black.MacdBaseLineColor = Colors.White;
			Black.MacdHistogramPositiveStrong = Color.FromArgb(255, 40, 255, 40);
			// The weak MACD bars are the strong colours blended toward Black, so on the black
			// graph they look dimmer than the strong bars.
			Black.MacdHistogramPositiveWeak = ChartTools.CalcGradient(Color.FromArgb(255, 40, 255, 40), Colors.Black, 50);
			Black.MacdHistogramNegativeStrong = Color.FromArgb(255, 255, 40, 40);
			Black.MacdHistogramNegativeWeak = ChartTools.CalcGradient(Color.FromArgb(255, 255, 40, 40), Colors.Black, 50);
			Black.BollingerBandFillColor = Color.FromArgb(100, Colors.LightBlue.R, Colors.LightBlue.G, Colors.LightBlue.B);
			Black.BollingerBandLineColor = Colors.LightBlue;
			Black.DrawingToolFillColor = Color.FromArgb(50, Colors.LightBlue.R, Colors.LightBlue.G, Colors.LightBlue.B);
			Black.BasicLine = Color.FromRgb(255, 255, 140);
			Black.HistogramStandard = Color.FromRgb(220, 220, 110);
			Black.IndicatorBlue = Color.FromRgb(20, 130, 255);
			Black.IndicatorCyan = Color.FromRgb(50, 220, 255);
			Black.IndicatorGreen = Color.FromRgb(100, 250, 40);
			Black.IndicatorOrange = Color.FromRgb(255, 150, 20);
			Black.IndicatorPale = Color.FromRgb(255, 255, 200);
			Black.IndicatorRed = Color.FromRgb(240, 60, 40);
			Black.IndicatorSignalDark = Color.FromRgb(205, 40, 185);
			Black.IndicatorSignalLight = Color.FromRgb(160, 255, 70);
			Black.MovingAverageBlue = Color.FromRgb(60, 150, 255);
			Black.MovingAverageCyan = Color.FromRgb(70, 255, 250);
			Black.MovingAveragePink = Color.FromRgb(255, 40, 220);
			Black.MovingAverageYellow = Color.FromRgb(255, 255, 0);
			Black.OverlayPale = Color.FromRgb(255, 255, 220);
			Black.UpperLine = Color.FromRgb(100, 250, 40);
			Black.LowerLine = Color.FromRgb(240, 60, 40);
			Black.UITextColor = Color.FromArgb(255, 220, 200, 200);
			Black.UIButtonColor = Color.FromArgb(200, 30, 30, 30);
			
			// Cyan-based theme. Most colours are set directly or blended from Cyan, Aqua,
			// LightCyan and a blue-violet (120, 120, 255).
			AppearanceSettings Neon = new AppearanceSettings();
			// The menu background and the window background below both blend (120, 120, 255) with
			// Black. Only the third argument differs, 85 here and 90 for the window.
			Neon.MenuBackground = ChartTools.CalcGradient(Color.FromArgb(255, 120, 120, 255), Colors.Black, 85);
			Neon.MenuForeground = ChartTools.CalcGradient(Colors.Cyan, Colors.White, 90);
			Neon.MenuButtonSelection = ChartTools.CalcGradient(Colors.Cyan, Colors.Black, 70);
			Neon.MenuBorder = Colors.Aqua;
			Neon.MenuSelection = Color.FromArgb(100, 50, 230, 230);
			Neon.MenuSelectionBorder = Color.FromArgb(255, 50, 230, 230);
			Neon.MenuSelectionText = Colors.Black;

			Neon.BackgroundColor = ChartTools.CalcGradient(Color.FromArgb(255, 120, 120, 255), Colors.Black, 90);
			Neon.ForegroundColor = Colors.Aqua;
			Neon.GraphBackgroundColor = Color.FromArgb(255, 10, 50, 80);
			Neon.CandleUpColor = Colors.Cyan;
			// Down candles are White blended with Cyan, while up candles are pure Cyan. This
			// separates them by lightness rather than by hue.
			Neon.CandleDownColor = ChartTools.CalcGradient(Colors.White, Colors.Cyan, 10);
			Neon.CursorLabelsFillColor = Color.FromArgb(210, 20, 60, 60);
			Neon.CursorLabelsTextColor = Colors.White;
			Neon.CursorHairCrossColor = Color.FromArgb(150, 255, 255, 255);
			Neon.LineSeriesColor = Color.FromArgb(255, 128, 255, 255);
			Neon.AreaFillColor = ChartTools.CalcGradient(Color.FromArgb(100, 255, 255, 255), Color.FromArgb(100, 128, 255, 255), 50);
			Neon.AxisLabelsColor = Colors.Cyan;
			// Grid lines use the line series colour (128, 255, 255) at alpha 50. Major and minor
			// ticks use the same RGB at 180 and 100.
			Neon.GridLineColor = Color.FromArgb(50, 128, 255, 255);
			Neon.AxisMajorTicksColor = Color.FromArgb(180, 128, 255, 255);
			Neon.AxisMinorTicksColor = Color.FromArgb(100, 128, 255, 255);
			Neon.CursorTrackingPointColor = Color.FromArgb(150, Colors.Magenta.R, Colors.Magenta.G, Colors.Magenta.B);
			Neon.AxisColor = Colors.LightCyan;
			Neon.AxisTitleColor = Colors.Aqua;
			Neon.GraphBorderColor = Colors.Cyan;
			Neon.ChartTitleColor = Colors.Aqua;
			Neon.MovingAverageColors = new Color[] { Colors.Cyan, Colors.YellowGreen, Colors.Orange, Colors.Magenta };
			Neon.MovingAverageBlendColor = Colors.Blue;
			Neon.OverlayLineColor = Colors.Lime;
			Neon.VolumeIndicatorColor = Colors.Aqua;
			Neon.RsiColor = Colors.Aqua;
			Neon.RsiLowColor = ChartTools.CalcGradient(Colors.Lime, Colors.LightCyan, 50);
			Neon.RsiHighColor = ChartTools.CalcGradient(Colors.Red, Colors.LightCyan, 50);
			Neon.MacdBaseLineColor = Colors.Teal;
			// Each MACD bar is Lime or Red blended with Cyan. The positive pair uses 20 for strong
			// and 65 for weak. The negative pair uses 20 and 35, so the two weak colours are
			// blended by different amounts.
			Neon.MacdHistogramPositiveStrong = ChartTools.CalcGradient(Colors.Lime, Colors.Cyan, 20);
			Neon.MacdHistogramPositiveWeak = ChartTools.CalcGradient(Colors.Lime, Colors.Cyan, 65);
			Neon.MacdHistogramNegativeStrong = ChartTools.CalcGradient(Colors.Red, Colors.Cyan, 20);
			Neon.MacdHistogramNegativeWeak = ChartTools.CalcGradient(Colors.Red, Colors.Cyan, 35);
			Neon.BollingerBandFillColor = Color.FromArgb(100, Colors.LightBlue.R, Colors.LightBlue.G, Colors.LightBlue.B);
			Neon.BollingerBandLineColor = Colors.LightBlue;
			Neon.DrawingToolFillColor = Color.FromArgb(50, Colors.LightBlue.R, Colors.LightBlue.G, Colors.LightBlue.B);
			Neon.BasicLine = Color.FromRgb(60, 230, 250);
			Neon.HistogramStandard = Color.FromRgb(100, 200, 200);
			Neon.IndicatorBlue = Color.FromRgb(100, 100, 255);
			Neon.IndicatorCyan = Color.FromRgb(20, 220, 250);
			Neon.IndicatorGreen = Color.FromRgb(100, 255, 100);
			Neon.IndicatorOrange = Color.FromRgb(255, 150, 20);
			Neon.IndicatorPale = Color.FromRgb(180, 220, 220);
			Neon.IndicatorRed = Color.FromRgb(255, 20, 40);
			Neon.IndicatorSignalDark = Color.FromRgb(180, 80, 180);
			Neon.IndicatorSignalLight = Color.FromRgb(180, 255, 160);
			Neon.MovingAverageBlue = Color.FromRgb(20, 150, 255);
			Neon.MovingAverageCyan = Color.FromRgb(80, 220, 220);
			Neon.MovingAveragePink = Color.FromRgb(255, 50, 255);
			Neon.MovingAverageYellow = Color.FromRgb(255, 255, 0);
			Neon.OverlayPale = Color.FromRgb(220, 255, 180);
			Neon.UpperLine = Color.FromRgb(60, 255, 60);
			Neon.LowerLine = Color.FromRgb(255, 20, 40);
			Neon.UITextColor = Colors.Aqua;
			Neon.UIButtonColor = Color.FromArgb(200, 20, 30, 40);

			// value colors
			Color CandleUps = Color.FromArgb(255, 210, 220, 0);
			// Most calls pass 30 and 85. CondleDown and marker1 use 50 as the first number,
			// basicLine uses 75 as the second, and volume uses 90.
			AppearanceSettings CondleUp = CreateAppearanceSettings(CandleUps, 30, 85, false);
			Color CandleDowns = Colors.Red;
			AppearanceSettings CondleDown = CreateAppearanceSettings(CandleDowns, 50, 85, false);
			// Unlike the other bases, this one is read from Definitions rather than from Colors or
			// FromArgb.
			Color LineSeries = Definitions.DeepYellow;
			AppearanceSettings LineSer = CreateAppearanceSettings(LineSeries, 30, 85, false);
			Color Bar4 = Colors.CornflowerBlue;
			AppearanceSettings bar4 = CreateAppearanceSettings(Bar4, 30, 85, false);
			Color BasicLine = Colors.LightGray;
			AppearanceSettings basicLine = CreateAppearanceSettings(BasicLine, 30, 75, false);
			Color Marker1 = Color.FromArgb(255, 80, 220, 100);
			AppearanceSettings marker1 = CreateAppearanceSettings(Marker1, 50, 85, false);
			Color Volume = Colors.Purple;
			AppearanceSettings volume = CreateAppearanceSettings(Volume, 30, 90, false);
			Color OverLine = Colors.Cyan;
			AppearanceSettings overLine = CreateAppearanceSettings(OverLine, 30, 85, false);
			Color PaleLine = Colors.DarkGoldenrod;
			AppearanceSettings paleLine = CreateAppearanceSettings(PaleLine, 30, 85, false);
			Color UpperLine = Colors.Aquamarine;
			AppearanceSettings upperLine = CreateAppearanceSettings(UpperLine, 30, 85, false);
			Color Bar2 = Colors.Firebrick;
			AppearanceSettings bar2 = CreateAppearanceSettings(Bar2, 30, 85, true);
			// These assignments come after CreateAppearanceSettings, so they replace whatever that
			// call put in the same properties. bar2 and lowerLine are the only presets built with
			// the flag set to true, and each gets this hand-set trio. The text and axis label
			// colour is a darkened form of the base colour, for example Firebrick gives 36, 8, 8.
			// The hair cross uses double those channels (72, 16, 16) at alpha 150.
			bar2.ForegroundColor = Color.FromRgb(36, 8, 8);
			bar2.AxisLabelsColor = Color.FromRgb(36, 8, 8);
			bar2.CursorHairCrossColor = Color.FromArgb(150, 72, 16, 16);
			Color Bar3 = Colors.Crimson;
			AppearanceSettings bar3 = CreateAppearanceSettings(Bar3, 30, 85, false);
			Color LowerLine = Colors.Olive;
			AppearanceSettings lowerLine = CreateAppearanceSettings(LowerLine, 30, 85, true);
			// Same override trio as bar2. Olive is 128, 128, 0, and halving it gives the 64, 64, 0
			// used for text and axis labels. The hair cross is 100, 100, 0 at alpha 150 and is not
			// derived from the other two values.
			lowerLine.ForegroundColor = Color.FromRgb(64, 64, 0);
			lowerLine.AxisLabelsColor = Color.FromRgb(64, 64, 0);
			lowerLine.CursorHairCrossColor = Color.FromArgb(150, 100, 100, 0);
			Color Marker2 = Colors.DarkOrchid;
			AppearanceSettings marker2 = CreateAppearanceSettings(Marker2, 30, 85, false);
			Color Highlight = Colors.Orange;
			AppearanceSettings highLight = CreateAppearanceSettings(Highlight, 30, 85, false);
			
			// A preset's index is its position in this list: overLine is 0, bar2 3, Black 8, Off
			// 9, Neon 10, CondleUp 11 and volume 17. Reordering or inserting entries moves every
			// later index. Assigning a new array replaces the field's reference, so any earlier
			// reference to the old array still points to the old theme objects.
			presets = new AppearanceSettings[] { overLine, paleLine, upperLine, bar2, bar3, lowerLine, marker2, highLight, Black, Off, Neon,
												 CondleUp, CondleDown, LineSer, bar4, basicLine, marker1, volume};
		}
	}
}
