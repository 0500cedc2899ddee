using System;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;

using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.DrawingTools;
using ElvaRo.WinForms.Trader.TechnicalIndicators;


namespace ElvaRo.WinForms.Trader
{
	public partial class TradingChart : DataAwareControl
	{
		/// <summary>
		/// Updates the last OHLC data point (replaces the last data point with the specified data). Useful for "updating the live bar".
		/// </summary>
		/// <param name="dataPoint">The data point that will replace the last data point.</param>
		public void UpdateLastDataPoint(OhlcData dataPoint)
		{
			// The guard checks only _ohlcData, yet _visibleOhlcData and _aggregatedOhlcData are also indexed at Length - 1
			// below, so all three arrays must hold at least one element whenever _ohlcData does.
			if (_ohlcData == null || _ohlcData.Length == 0)
			{
				ShowLicenseError(Localization.Strings.OhlcDataOperation);
				return;
			}

			// Every replacement and indicator recalculation below happens inside this update block
			// so the chart redraws once, at EndUpdate, rather than after each series change.
			_chart.BeginUpdate();

			// Keep the time stamp of the last data point.
			dataPoint.DateTime = _visibleOhlcData[_visibleOhlcData.Length - 1].DateTime;
			// Replace in user provided array.
			_ohlcData[_ohlcData.Length - 1] = dataPoint;
			// Replace in modified array.
			_visibleOhlcData[_visibleOhlcData.Length - 1] = dataPoint;
			// Replace in chart's data source array.
			_aggregatedOhlcData[_aggregatedOhlcData.Length - 1] = dataPoint;

			// Replace last datapoint in Main OHLC series. 
			if (PriceChartType == ElvaRo.WinForms.Trader.PriceChartType.Candlestick || PriceChartType == ElvaRo.WinForms.Trader.PriceChartType.Bars)
			{
				// The converter takes an array, so the single point is wrapped and element 0 taken
				// back out.
				StockSeriesData[] ssData2 = BarSeriesData_AddOhlcBars(new OhlcData[] { dataPoint });
				_stockSeries.DataPoints[_stockSeries.DataCount - 1] = ssData2[0];

				_stockSeries.InvalidateData();
			}
			// Replace last datapoint in support Line series.
			else if (PriceChartType == ElvaRo.WinForms.Trader.PriceChartType.Line)
			{
				// A line chart shows only closes, so only Y changes. For chart types not listed
				// here, only the arrays are updated.
				_lineSeries.Points[_lineSeries.PointCount - 1].Y = dataPoint.Close;

				_lineSeries.InvalidateData();
			}
			// Replace last datapoint in support Line series and support High-low series.
			else if (PriceChartType == ElvaRo.WinForms.Trader.PriceChartType.Mountain)
			{
				// The mountain fill's upper edge and the line both track the close and must move
				// together.
				_highLowSeries.Points[_highLowSeries.PointCount - 1].YHigh = dataPoint.Close;
				_lineSeries.Points[_lineSeries.PointCount - 1].Y = dataPoint.Close;

				_highLowSeries.InvalidateData();
				_lineSeries.InvalidateData();
			}

			// Re-calculate all the indicators.
			UpdateIndicators(_indicators.ToList(), IndicatorUpdateFlags.Appearance | IndicatorUpdateFlags.Data);
			// Re-calculate all the drawing tools.
			HandleDrawingToolUpdate(_drawingTools.ToList(), DrawingToolsUpdateFlags.Appearance | DrawingToolsUpdateFlags.Calculations);

			_chart.EndUpdate();

			// Update the price tracker to the last data point.
			_mainIndicatorPane.SetValueLabelPositionAndText(LastDataPointY());
			// Up or down colour follows the new bar's close against its open.
			_mainIndicatorPane.SetValueLabelColor(LastCandleColor());

			// Raised last, once all data and visuals agree. With no subscribers nothing happens.
			OhlcDataModified?.Invoke();
		}

		/// <summary>
		/// Adds a new secondary dataset (symbol) so that it can be compared with the primary data.
		/// </summary>
		/// <param name="name">Name of the dataset. Will be displayed in the chart legend, and it can be modified from there.</param>
		/// <returns>The object representing the created secondary datset symbol.</returns>
		public SecondarySymbol AddSecondaryDataset(string name)
		{
			// Adding any secondary symbol switches the whole price axis, including the primary
			// data, to percentage so differently priced symbols share one scale.
			PriceAxisType = AxisType.Percentage;
			var st = new SecondarySymbol(name);
			// The symbol is held in the Indicators collection, so it is recalculated with the
			// other indicators.
			Indicators.Add(st);

			return st;
		}

		/// <summary>
		/// The X values of the data points.
		/// </summary>
		internal double[] GetXValues()
		{
			// The flag selects which of the two X arrays callers get. Both must align with the
			// same data points.
			if (_dataPacking)
			{
				return _segmentPositions;
			}
			else
			{
				return _values;
			}
		}

		/// <summary>
		/// The X of the bar at <paramref name="index"/>: its date on the time axis, and past either end
		/// of the data (or with no data) one bin's seconds further for each bar.
		/// </summary>
		internal double BarIndexToXValue(int index)
		{
			double[] x = GetXValues();
			if (x == null || x.Length == 0)
				return index * (double)GetNumberOfSecondsInBin();
			int nearest = Math.Min(Math.Max(index, 0), x.Length - 1);
			return x[nearest] + (index - nearest) * (double)GetNumberOfSecondsInBin();
		}

		/// <summary>
		/// The value of the last OHLC datapoint's close value.
		/// </summary>
		internal double LastDataPointY()
		{
			if (_aggregatedOhlcData == null || _aggregatedOhlcData.Length < 1)
			{
				// With no data the close is reported as 0.
				return 0;
			}

			return _aggregatedOhlcData[_aggregatedOhlcData.Length - 1].Close;
		}

		/// <summary>
		/// Defines the color by comparing the last candle's OHLC values.
		/// </summary>
		internal Color LastCandleColor()
		{
			if (_aggregatedOhlcData == null || _aggregatedOhlcData.Length < 1)
			{
				// With no data the up colour is the default.
				return Definitions.AppearanceSettings.CandleUpColor;
			}

			// A close equal to the open counts as an up candle.
			if (_aggregatedOhlcData[_aggregatedOhlcData.Length - 1].Close >= _aggregatedOhlcData[_aggregatedOhlcData.Length - 1].Open)
			{
				return Definitions.AppearanceSettings.CandleUpColor;
			}
			else
			{
				return Definitions.AppearanceSettings.CandleDownColor;
			}
		}

		/// <summary>
		/// Returns the closest chart area X-axis position that corresponds to the specified <paramref name="dateTime"/>.
		/// </summary>
		public double DateTimeToXValue(DateTime dateTime)
		{
			// Aligned OHLC data must be known.
			double retVal = 0;

			// Min and Max throw on an empty sequence, so _timeStamps must hold data. Dates outside its
			// range clamp to the first or last X.
			if (dateTime < _timeStamps.Min())
			{
				return _values.Min();
			}

			if (dateTime > _timeStamps.Max())
			{
				return _values.Max();
			}

			// _timeStamps and _values are parallel arrays, and interpolation assumes _timeStamps is ascending.
			// Example: times 10:00 and 10:10 at X 4 and 5 map 10:03 to 4 + 1 × 0.3 = 4.3. If no
			// exact match or bracketing pair is found, 0 is returned.
			for (var i = 0; i < _timeStamps.Length; i++)
			{
				// Have matching records.
				if (dateTime == _timeStamps[i])
				{
					retVal = _values[i];
					break;
				}
				else if (i > 0)
				{
					// Interpolate between given values.
					if (dateTime > _timeStamps[i - 1] && dateTime < _timeStamps[i])
					{
						// The cast to double keeps the tick division from truncating to 0.
						var ratio = (double)(dateTime.Ticks - _timeStamps[i - 1].Ticks) / (_timeStamps[i].Ticks - _timeStamps[i - 1].Ticks);
						retVal = _values[i - 1] + (_values[i] - _values[i - 1]) * ratio;
					}
				}
			}

			return retVal;
		}

		/// <summary>
		/// Adjusts candle stick width according to available screen width.
		/// </summary>
		private void AdjustCandleStickWidth()
		{
			// Item width is capped at 10 px, and items narrower than 5 px get a 1 px stick.
			// Example: a 799 px margin rect over 200 bars (an X range of 200 bins' seconds) gives 3 px, so the stick is 1.
			var itemWidth = CalculateItemWidth();

			if (itemWidth > 10)
			{
				itemWidth = 10;
			}

			if (itemWidth < 5)
			{
				_stockSeries.StickWidth = 1;
			}
			else
			{
				_stockSeries.StickWidth = 2;
			}

			_stockSeries.ItemWidth = itemWidth;
		}
		private int CalculateItemWidth()
		{
			// item width calc
			// The X axis is in seconds; one bar spans a bin's seconds.
			var min = (int)Math.Ceiling((_xAxis.Maximum - _xAxis.Minimum) / GetNumberOfSecondsInBin());
			// The cast truncates, so the width rounds down and items never overlap.
			var itesmSpace = (int)(double)(_viewXY.GetMarginsRect(true).Width / min);

			return itesmSpace;
		}

		/// <summary>
		/// Creates the color schemes.
		/// </summary>
		private void InitDefaultAppearanceSettings()
		{
			#region Style1

			var s1 = new AppearanceSettings()
			{
				MenuBackground = Color.FromArgb(255, 220, 220, 220),
				MenuForeground = Color.Black,
				MenuButtonSelection = Color.FromArgb(255, 150, 180, 180),
				MenuBorder = Color.DarkGray,
				MenuSelection = Color.FromArgb(100, 150, 180, 180),
				MenuSelectionBorder = Color.FromArgb(255, 150, 180, 180),
				MenuSelectionText = Color.Black,

				BackgroundColor = Color.FromArgb(255, 230, 230, 230),
				ForegroundColor = Color.Black,
				GraphBackgroundColor = Color.FromArgb(255, 255, 255, 255),

				CandleUpColor = Color.FromArgb(255, 0, 200, 0),
				CandleDownColor = Color.FromArgb(255, 200, 0, 0),

				LineSeriesColor = Color.Red,
				AreaFillColor = ChartTools.CalcGradient(Color.FromArgb(100, 0, 0, 0), Color.FromArgb(100, 255, 0, 0), 50),

				CursorLabelsFillColor = Color.FromArgb(210, 240, 240, 240),
				CursorLabelsTextColor = Color.Black,
				CursorHairCrossColor = Color.FromArgb(150, 100, 100, 100),
				GridLineColor = Color.FromArgb(80, 150, 150, 150),
				AxisLabelsColor = Color.FromArgb(255, 40, 40, 40),
				AxisMajorTicksColor = Color.FromArgb(180, 40, 40, 40),
				AxisMinorTicksColor = Color.FromArgb(100, 40, 40, 40),
				CursorTrackingPointColor = Color.FromArgb(150, 30, 30, 30),
				AxisColor = Color.Gray,
				AxisTitleColor = Color.DarkGray,

				GraphBorderColor = Color.DarkGray,
				ChartTitleColor = Color.DarkGray,

				MovingAverageColors = new[] { Color.Cyan, Color.YellowGreen, Color.Orange, Color.Magenta },
				MovingAverageBlendColor = Color.Gray,

				OverlayLineColor = Color.FromArgb(255, 255, 150, 0),

				RsiColor = Color.FromArgb(255, 248, 195, 0),
				RsiLowColor = Color.Lime,
				RsiHighColor = Color.Red,
				VolumeIndicatorColor = Color.FromArgb(255, 248, 195, 0),

				MacdBaseLineColor = Color.Silver,
				MacdHistogramPositiveStrong = Color.FromArgb(255, 0, 200, 0),
				MacdHistogramPositiveWeak = ChartTools.CalcGradient(Color.FromArgb(255, 0, 200, 0), Color.White, 50),
				MacdHistogramNegativeStrong = Color.FromArgb(255, 200, 0, 0),
				MacdHistogramNegativeWeak = ChartTools.CalcGradient(Color.FromArgb(255, 200, 0, 0), Color.White, 50),

				BollingerBandFillColor = Color.FromArgb(100, Color.CornflowerBlue.R, Color.CornflowerBlue.G, Color.CornflowerBlue.B),
				BollingerBandLineColor = Color.CornflowerBlue,

				DrawingToolFillColor = Color.FromArgb(50, Color.CornflowerBlue.R, Color.CornflowerBlue.G, Color.CornflowerBlue.B),

				BasicLine = Color.FromArgb(80, 80, 120),
				HistogramStandard = Color.FromArgb(150, 150, 150),
				IndicatorBlue = Color.FromArgb(0, 40, 255),
				IndicatorCyan = Color.FromArgb(0, 200, 200),
				IndicatorGreen = Color.FromArgb(0, 225, 0),
				IndicatorOrange = Color.FromArgb(235, 140, 0),
				IndicatorPale = Color.FromArgb(150, 150, 130),
				IndicatorRed = Color.FromArgb(255, 20, 0),
				IndicatorSignalDark = Color.FromArgb(150, 0, 100),
				IndicatorSignalLight = Color.FromArgb(140, 200, 80),
				MovingAverageBlue = Color.FromArgb(0, 100, 255),
				MovingAverageCyan = Color.FromArgb(0, 220, 220),
				MovingAveragePink = Color.FromArgb(255, 0, 220),
				MovingAverageYellow = Color.FromArgb(200, 180, 0),
				OverlayPale = Color.FromArgb(50, 50, 50),
				UpperLine = Color.FromArgb(0, 225, 0),
				LowerLine = Color.FromArgb(255, 20, 0),
				UITextColor = Color.FromArgb(255, 40, 40, 40),
				UIButtonColor = Color.FromArgb(200, 220, 220, 220),
			};

			#endregion

			#region Style2

			var s2 = new AppearanceSettings()
			{
				MenuBackground = Color.FromArgb(255, 45, 40, 33),
				MenuForeground = Color.White,
				MenuButtonSelection = ChartTools.CalcGradient(Color.FromArgb(248, 195, 0), Color.Black, 60),
				MenuBorder = Color.FromArgb(255, 139, 69, 19),
				MenuSelection = ChartTools.CalcGradient(Color.FromArgb(248, 195, 0), Color.Black, 60),
				MenuSelectionBorder = ChartTools.CalcGradient(Color.FromArgb(248, 195, 0), Color.Black, 30),
				MenuSelectionText = Color.Black,

				BackgroundColor = Color.FromArgb(255, 20, 20, 20),
				ForegroundColor = Color.White,
				GraphBackgroundColor = Color.FromArgb(255, 0, 0, 0),

				CandleUpColor = Color.FromArgb(255, 40, 255, 40),
				CandleDownColor = Color.FromArgb(255, 255, 40, 40),

				CursorHairCrossColor = Color.FromArgb(150, 255, 255, 255),
				CursorLabelsFillColor = Color.FromArgb(210, 10, 10, 10),
				CursorLabelsTextColor = Color.White,

				GridLineColor = Color.FromArgb(80, 150, 150, 150),

				AxisLabelsColor = Color.White,

				LineSeriesColor = Color.Yellow,
				AreaFillColor = ChartTools.CalcGradient(Color.FromArgb(100, 255, 255, 255), Color.FromArgb(100, Color.Yellow.R, Color.Yellow.G, Color.Yellow.B), 50),

				AxisMajorTicksColor = Color.FromArgb(180, 255, 255, 255),
				AxisMinorTicksColor = Color.FromArgb(100, 255, 255, 255),
				CursorTrackingPointColor = Color.FromArgb(150, 200, 200, 200),
				AxisColor = Color.FromArgb(255, 248, 195, 0),
				AxisTitleColor = Color.FromArgb(255, 248, 195, 0),

				GraphBorderColor = Color.SaddleBrown,
				ChartTitleColor = Color.FromArgb(255, 248, 195, 0),

				MovingAverageColors = new[] { Color.Cyan, Color.YellowGreen, Color.Orange, Color.Magenta },
				MovingAverageBlendColor = Color.White,
				OverlayLineColor = Color.White,
				VolumeIndicatorColor = Color.Orange,

				RsiColor = Color.FromArgb(255, 248, 195, 0),
				RsiLowColor = ChartTools.CalcGradient(Color.Lime, Color.White, 30),
				RsiHighColor = ChartTools.CalcGradient(Color.Red, Color.White, 30),

				MacdBaseLineColor = Color.White,
				MacdHistogramPositiveStrong = Color.FromArgb(255, 40, 255, 40),
				MacdHistogramPositiveWeak = ChartTools.CalcGradient(Color.FromArgb(255, 40, 255, 40), Color.Black, 50),
				MacdHistogramNegativeStrong = Color.FromArgb(255, 255, 40, 40),
				MacdHistogramNegativeWeak = ChartTools.CalcGradient(Color.FromArgb(255, 255, 40, 40), Color.Black, 50),

				BollingerBandFillColor = Color.FromArgb(100, Color.LightBlue.R, Color.LightBlue.G, Color.LightBlue.B),
				BollingerBandLineColor = Color.LightBlue,

				DrawingToolFillColor = Color.FromArgb(50, Color.LightBlue.R, Color.LightBlue.G, Color.LightBlue.B),

				BasicLine = Color.FromArgb(255, 255, 140),
				HistogramStandard = Color.FromArgb(220, 220, 110),
				IndicatorBlue = Color.FromArgb(20, 130, 255),
				IndicatorCyan = Color.FromArgb(50, 220, 255),
				IndicatorGreen = Color.FromArgb(100, 250, 40),
				IndicatorOrange = Color.FromArgb(255, 150, 20),
				IndicatorPale = Color.FromArgb(255, 255, 200),
				IndicatorRed = Color.FromArgb(240, 60, 40),
				IndicatorSignalDark = Color.FromArgb(205, 40, 185),
				IndicatorSignalLight = Color.FromArgb(160, 255, 70),
				MovingAverageBlue = Color.FromArgb(60, 150, 255),
				MovingAverageCyan = Color.FromArgb(70, 255, 250),
				MovingAveragePink = Color.FromArgb(255, 40, 220),
				MovingAverageYellow = Color.FromArgb(255, 255, 0),
				OverlayPale = Color.FromArgb(255, 255, 220),
				UpperLine = Color.FromArgb(100, 250, 40),
				LowerLine = Color.FromArgb(240, 60, 40),
				UITextColor = Color.FromArgb(255, 220, 200, 200),
				UIButtonColor = Color.FromArgb(200, 30, 30, 30),
			};

			#endregion

			#region Style3

			var s3 = new AppearanceSettings()
			{
				MenuBackground = ChartTools.CalcGradient(Color.FromArgb(255, 120, 120, 255), Color.Black, 85),
				MenuForeground = ChartTools.CalcGradient(Color.Cyan, Color.White, 90),

				MenuButtonSelection = ChartTools.CalcGradient(Color.FromArgb(255, 120, 120, 255), Color.Black, 75),
				MenuBorder = Color.Aqua,
				MenuSelection = ChartTools.CalcGradient(Color.FromArgb(50, 230, 230), Color.Black, 60),
				MenuSelectionBorder = ChartTools.CalcGradient(Color.FromArgb(50, 230, 230), Color.Black, 30),
				MenuSelectionText = Color.Black,

				BackgroundColor = ChartTools.CalcGradient(Color.FromArgb(255, 120, 120, 255), Color.Black, 90),
				ForegroundColor = Color.Aqua,

				GraphBackgroundColor = Color.FromArgb(255, 10, 50, 80),

				CandleUpColor = Color.Cyan,
				CandleDownColor = ChartTools.CalcGradient(Color.White, Color.Cyan, 10),

				CursorLabelsFillColor = Color.FromArgb(210, 20, 60, 60),
				CursorLabelsTextColor = Color.White,
				CursorHairCrossColor = Color.FromArgb(150, 255, 255, 255),

				LineSeriesColor = Color.FromArgb(255, 128, 255, 255),
				AreaFillColor = ChartTools.CalcGradient(Color.FromArgb(100, 255, 255, 255), Color.FromArgb(100, 128, 255, 255), 50),

				AxisLabelsColor = Color.Cyan,
				GridLineColor = Color.FromArgb(50, 128, 255, 255),

				AxisMajorTicksColor = Color.FromArgb(180, 128, 255, 255),
				AxisMinorTicksColor = Color.FromArgb(100, 128, 255, 255),

				CursorTrackingPointColor = Color.FromArgb(150, Color.Magenta.R, Color.Magenta.G, Color.Magenta.B),
				AxisColor = Color.LightCyan,
				AxisTitleColor = Color.Aqua,

				GraphBorderColor = Color.Cyan,
				ChartTitleColor = Color.Aqua,

				MovingAverageColors = new[] { Color.Cyan, Color.YellowGreen, Color.Orange, Color.Magenta },
				MovingAverageBlendColor = Color.Blue,

				OverlayLineColor = Color.Lime,

				VolumeIndicatorColor = Color.Aqua,

				RsiColor = Color.Aqua,
				RsiLowColor = ChartTools.CalcGradient(Color.Lime, Color.LightCyan, 50),
				RsiHighColor = ChartTools.CalcGradient(Color.Red, Color.LightCyan, 50),

				MacdBaseLineColor = Color.Teal,
				MacdHistogramPositiveStrong = ChartTools.CalcGradient(Color.Lime, Color.Cyan, 20),
				MacdHistogramPositiveWeak = ChartTools.CalcGradient(Color.Lime, Color.Cyan, 65),
				MacdHistogramNegativeStrong = ChartTools.CalcGradient(Color.Red, Color.Cyan, 20),
				MacdHistogramNegativeWeak = ChartTools.CalcGradient(Color.Red, Color.Cyan, 35),

				BollingerBandFillColor = Color.FromArgb(100, Color.LightBlue.R, Color.LightBlue.G, Color.LightBlue.B),
				BollingerBandLineColor = Color.LightBlue,

				DrawingToolFillColor = Color.FromArgb(50, Color.LightBlue.R, Color.LightBlue.G, Color.LightBlue.B),

				BasicLine = Color.FromArgb(60, 230, 250),
				HistogramStandard = Color.FromArgb(100, 200, 200),
				IndicatorBlue = Color.FromArgb(100, 100, 255),
				IndicatorCyan = Color.FromArgb(20, 220, 250),
				IndicatorGreen = Color.FromArgb(100, 255, 100),
				IndicatorOrange = Color.FromArgb(255, 150, 20),
				IndicatorPale = Color.FromArgb(180, 220, 220),
				IndicatorRed = Color.FromArgb(255, 20, 40),
				IndicatorSignalDark = Color.FromArgb(180, 80, 180),
				IndicatorSignalLight = Color.FromArgb(180, 255, 160),
				MovingAverageBlue = Color.FromArgb(20, 150, 255),
				MovingAverageCyan = Color.FromArgb(80, 220, 220),
				MovingAveragePink = Color.FromArgb(255, 50, 255),
				MovingAverageYellow = Color.FromArgb(255, 255, 0),
				OverlayPale = Color.FromArgb(220, 255, 180),
				UpperLine = Color.FromArgb(60, 255, 60),
				LowerLine = Color.FromArgb(255, 20, 40),
				UITextColor = Color.Aqua,
				UIButtonColor = Color.FromArgb(200, 20, 30, 40),
			};

			#endregion

			#region Style4

			var s4c = Color.FromArgb(255, 210, 220, 0);
			var s4 = CreateAppearanceSettings(s4c, 30, 85, false);

			#endregion

			#region Style5

			var s5c = Color.Red;
			var s5 = CreateAppearanceSettings(s5c, 50, 85, false);

			#endregion

			#region Style6

			var s6c = Definitions.DeepYellow;
			var s6 = CreateAppearanceSettings(s6c, 30, 85, false);

			#endregion

			#region Style7

			var s7c = Color.CornflowerBlue;
			var s7 = CreateAppearanceSettings(s7c, 30, 85, false);

			#endregion

			#region Style8

			var s8c = Color.LightGray;
			var s8 = CreateAppearanceSettings(s8c, 30, 75, false);

			#endregion

			#region Style9

			var s9c = Color.FromArgb(255, 80, 220, 100);
			var s9 = CreateAppearanceSettings(s9c, 50, 85, false);

			#endregion

			#region Style10

			var s10c = Color.Purple;
			var s10 = CreateAppearanceSettings(s10c, 30, 90, false);

			#endregion

			#region Style11

			var s11c = Color.Cyan;
			var s11 = CreateAppearanceSettings(s11c, 30, 85, false);

			#endregion

			#region Style12

			var s12c = Color.DarkGoldenrod;
			var s12 = CreateAppearanceSettings(s12c, 30, 85, false);

			#endregion

			#region Style13

			var s13c = Color.Aquamarine;
			var s13 = CreateAppearanceSettings(s13c, 30, 85, false);

			#endregion

			#region Style14

			var s14c = Color.Firebrick;
			// The overrides below must follow the CreateAppearanceSettings call so they replace
			// the generated values. s16 uses the same pattern.
			var s14 = CreateAppearanceSettings(s14c, 30, 85, true);
			s14.ForegroundColor = Color.FromArgb(255, 36, 8, 8);
			s14.AxisLabelsColor = Color.FromArgb(255, 36, 8, 8);
			s14.CursorHairCrossColor = Color.FromArgb(150, 72, 16, 16);

			#endregion

			#region Style15

			var s15c = Color.Crimson;
			var s15 = CreateAppearanceSettings(s15c, 30, 85, false);

			#endregion

			#region Style16

			var s16c = Color.Olive;
			var s16 = CreateAppearanceSettings(s16c, 30, 85, true);
			s16.ForegroundColor = Color.FromArgb(255, 64, 64, 0);
			s16.AxisLabelsColor = Color.FromArgb(255, 64, 64, 0);
			s16.CursorHairCrossColor = Color.FromArgb(150, 100, 100, 0);

			#endregion

			#region Style17

			var s17c = Color.DarkOrchid;
			var s17 = CreateAppearanceSettings(s17c, 30, 85, false);

			#endregion

			#region Style18

			var s18c = Color.Orange;
			var s18 = CreateAppearanceSettings(s18c, 30, 85, false);

			#endregion

			// The array order is not the creation order: a theme is picked by its index here, so
			// reordering changes which theme each index selects. There are 18 entries.
			_appearanceSettings = new AppearanceSettings[]
			{
				s11, s12, s13, s14, s15, s16, s17, s18,
				s2, s1, s3, s4, s5, s6, s7, s8, s9, s10
			};
		}
	}
}
