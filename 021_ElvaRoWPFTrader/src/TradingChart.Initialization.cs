/*
 * Builds the trading chart control and gates it by license. The constructor first seeds time,
 * scroll and selection state and fills the string tables that decide which menu entries a license
 * level unlocks. It then works out the license level and applies it to the menus. Only if a level
 * was found does it attach the chart and configure it. The setup covers a segmented Y layout, a
 * main and a hidden second Y axis, a date-time X axis plus a hidden second X axis, three price
 * series sharing the main axes, an info annotation, zoom and pan options, and the mouse, key and
 * render handlers. The level comes either from the validator's byte output or from the stored
 * feature list.
 */
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Trader.Routines;
using ElvaRo.WPF.Trader.TradingDataCursors;
using ElvaRo.WPF.Trader.DrawingTools;
using ElvaRo.WPF.Trader.SpecialCharts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Net;
using System.Collections.ObjectModel;
using ElvaRo.Licensing;
using System.Runtime.CompilerServices;
using System.Windows.Controls.Primitives;

using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Media.Animation;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Trader.TechnicalIndicators;

namespace ElvaRo.WPF.Trader {	 
	public sealed partial class TradingChart : DataAwareControl {
		/// <summary>
		/// The fields are seeded before InitializeComponent. checkLicense has to come after it,
		/// because applyLicenseLevel walks mainIndicatorItem and mainItem, which are named elements
		/// that InitializeComponent creates.
		/// </summary>
		public TradingChart() {
			historicalFirstIndex = 1;
			historicalLastIndex = 1;
			historicalStartingDate = new DateTime(1970, 1, 1);
			color = Appearance.Dark;
			activeSeriesType = "";
			lastClickedTime = new DateTime(0);
			// The first and last timestamps start one day apart, so the initial time span is not
			// empty.
			firstTimestamp = new DateTime(1970, 1, 1);
			lastTimestamp = new DateTime(1970, 1, 2);
			yAxisIsAutoFitting = true;
			zoomedTowardsPresent = true;
			dragOnYAxis = true;
			autoScroll = true;
			hndlrLicensing = new LicenseHandler();
			initialBarCount = 4;
			instrumentNames = new string[]{lhjoe.olsmo(36956), lhjoe.olsmo(37047), lhjoe.olsmo(37072), lhjoe.olsmo(37115), lhjoe.olsmo(37125), lhjoe.olsmo(37146), lhjoe.olsmo(37155), lhjoe.olsmo(37189), lhjoe.olsmo(37210), lhjoe.olsmo(37226), lhjoe.olsmo(37216), lhjoe.olsmo(37235), lhjoe.olsmo(37249), lhjoe.olsmo(37271), lhjoe.olsmo(37304), lhjoe.olsmo(37326), lhjoe.olsmo(37335), lhjoe.olsmo(37346), lhjoe.olsmo(37384), lhjoe.olsmo(37394), lhjoe.olsmo(37418), lhjoe.olsmo(37427)};
			instrumentSymbols = new string[]{lhjoe.olsmo(37465), lhjoe.olsmo(37487), lhjoe.olsmo(37473), lhjoe.olsmo(37540), lhjoe.olsmo(37558), lhjoe.olsmo(37571), lhjoe.olsmo(37613), lhjoe.olsmo(37627), lhjoe.olsmo(37632), lhjoe.olsmo(37654), lhjoe.olsmo(37668), lhjoe.olsmo(37688), lhjoe.olsmo(37708)};
			instrumentExchanges = new string[]{lhjoe.olsmo(37701), lhjoe.olsmo(37740), lhjoe.olsmo(37734), lhjoe.olsmo(37767), lhjoe.olsmo(37807), lhjoe.olsmo(37835), lhjoe.olsmo(37841), lhjoe.olsmo(37880), lhjoe.olsmo(37902), lhjoe.olsmo(37919), lhjoe.olsmo(37914), lhjoe.olsmo(37930), lhjoe.olsmo(37945), lhjoe.olsmo(37966), lhjoe.olsmo(37994), lhjoe.olsmo(38009), lhjoe.olsmo(38023), lhjoe.olsmo(38061), lhjoe.olsmo(38072), lhjoe.olsmo(38108), lhjoe.olsmo(38101), lhjoe.olsmo(38115), lhjoe.olsmo(38158), lhjoe.olsmo(38173), lhjoe.olsmo(38164), lhjoe.olsmo(38190), lhjoe.olsmo(38176), lhjoe.olsmo(38216), lhjoe.olsmo(38235), lhjoe.olsmo(38244), lhjoe.olsmo(38259), lhjoe.olsmo(38278), lhjoe.olsmo(38293), lhjoe.olsmo(38318), lhjoe.olsmo(38307)};
			// The two selection values start at opposite ends of the double range, so they differ
			// until something assigns them.
			selectedPointTemp = Double.MaxValue;
			selectedPoint = Double.MinValue;
			InitializeComponent();
			// Placeholder security description with zero price and empty time zone and type.
			SecurityInfo = new SecurityInfo {
				Symbol = lhjoe.olsmo(38329), Name = lhjoe.olsmo(38325), ExchangeShort = lhjoe.olsmo(38329), ExchangeLong = lhjoe.olsmo(38349), Currency = lhjoe.olsmo(38336), Price = 0, Region = lhjoe.olsmo(38325), TimeZone = "", Type = ""
			};
			definePresets();
			volumeGridLines = new List<ValueLabelLine>();
			mainIndicatorSeries = new List<Indicator>();
			split = new List<bool>();
			// Each collection is subscribed before anything is added, so every later add or remove
			// of an indicator, drawing tool or heatmap reaches its handler.
			indicatorCollection = new ObservableCollection<Indicator>();
			indicatorCollection.CollectionChanged += Indicators_CollectionChanged;
			drawingToolCollection = new ObservableCollection<DrawingTool>();
			drawingToolCollection.CollectionChanged += DrawingTools_CollectionChanged;
			heatmapCollection = new ObservableCollection<Heatmap>();
			heatmapCollection.CollectionChanged += Heatmaps_CollectionChanged;
			// The chart object is always created, but it is attached to ChartGrid only when a
			// license level was found. With level none, the WrongLicense element is shown instead,
			// and none of the axes, series or handlers below are set up.
			LightningChart1 = new LightningChart();
			checkLicense();
			if (licenseLevel == LicenseLevel.none) {
				WrongLicense.Visibility = Visibility.Visible;
			} else {
				ChartGrid.Children.Add(LightningChart1);
				Grid.SetRow(LightningChart1, 1);
				// Paired with the EndUpdate call after the render handlers are attached, so all
				// axis, series and option changes in between sit inside one update bracket.
				LightningChart1.BeginUpdate();
				ViewXY1 = LightningChart1.ViewXY;
				ViewXY1.AxisLayout.YAxesLayout = YAxesLayout.Segmented;
				ViewXY1.AxisLayout.YAxisTitleAutoPlacement = false;
				ViewXY1.AxisLayout.YAxisAutoPlacement = YAxisAutoPlacement.Manual;
				// Removes and disposes every existing segment and then adds a single segment of
				// height 3. Index 0 is therefore the only segment, and both Y axes are placed in
				// it.
				while (0 < ViewXY1.AxisLayout.Segments.Count) {
					ViewXY1.AxisLayout.Segments.RemoveAndDispose(0);
				}
				YAxisSegment segment = new YAxisSegment(ViewXY1.AxisLayout);
				segment.Height = 3;
				ViewXY1.AxisLayout.Segments.Add(segment);
				// The main Y axis is the view's existing first axis, not a new one, so its
				// double-click and range-changed handlers attach to that default axis.
				yAxisMain = ViewXY1.YAxes[0];
				yAxisMain.SegmentIndex = 0;
				yAxisMain.MajorDivTickStyle.LineLength = 8;
				yAxisMain.Units.Visible = true;
				yAxisMain.Units.Text = "";
				yAxisMain.Units.DistanceToAxis = 55;
				yAxisMain.Units.HorizontalAlign = YAxisTitleAlignmentHorizontal.Center;
				yAxisMain.Title.Text = lhjoe.olsmo(38364);
				yAxisMain.MouseDoubleClick += YAxisMain_MouseDoubleClick;
				yAxisMain.RangeChanged += YAxisMain_RangeChanged;
				yAxisMain.Title.VerticalAlign = YAxisTitleAlignmentVertical.Top;
				yAxisMain.Title.HorizontalAlign = YAxisTitleAlignmentHorizontal.Left;
				yAxisMain.Title.Angle = 0;
				yAxisMain.Title.DistanceToAxis = Definitions.YAxisTitleDistanceToAxis;
				yAxisMain.Title.AllowUserInteraction = false;
				// The second Y axis has no ticks, labels, grid, colour or interaction, so it only
				// takes up width. Its thickness is 40 times the horizontal DPI factor; for
				// example, at 150 percent scaling DpiScaleX is 1.5, giving 60.
				yAxisSecond = new AxisY(ViewXY1);
				yAxisSecond.SegmentIndex = 0;
				yAxisSecond.MajorDivTickStyle.Visible = false;
				yAxisSecond.MinorDivTickStyle.Visible = false;
				yAxisSecond.Title.Visible = false;
				yAxisSecond.AllowUserInteraction = false;
				yAxisSecond.AllowScaling = false;
				yAxisSecond.AxisColor = System.Windows.Media.Colors.Transparent;
				yAxisSecond.AxisThickness = 40 * VisualTreeHelper.GetDpi(this).DpiScaleX;
				yAxisSecond.LabelsVisible = false;
				yAxisSecond.MajorGrid.Visible = false;
				yAxisSecond.MinorGrid.Visible = false;
				ViewXY1.YAxes.Add(yAxisSecond);
				ViewXY1.LegendBoxes[0].Visible = false;
				// The main X axis is also the view's existing first axis, switched to date-time
				// values. CustomTicksEnabled is on, so its ticks are not the automatically
				// generated ones.
				xAxisMain = ViewXY1.XAxes[0];
				xAxisMain.ValueType = AxisValueType.DateTime;
				xAxisMain.AxisThickness = 56;
				xAxisMain.AxisColor = System.Windows.Media.Colors.Transparent;
				xAxisMain.MouseDoubleClick += XAxisMain_MouseDoubleClick;
				xAxisMain.CustomTicksEnabled = true;
				xAxisMain.AllowScaling = false;
				xAxisMain.Highlight = Highlight.Off;
				// A second, invisible 15-thick X axis. Its double-click and range-changed events
				// are its only hooks, since scaling and highlighting are off.
				settingTimeAxis = new AxisX(ViewXY1);
				settingTimeAxis.AxisColor = System.Windows.Media.Colors.Transparent;
				settingTimeAxis.AxisThickness = 15;
				settingTimeAxis.MajorGrid.Visible = false;
				settingTimeAxis.MinorGrid.Visible = false;
				settingTimeAxis.MajorDivTickStyle.Visible = false;
				settingTimeAxis.MinorDivTickStyle.Visible = false;
				settingTimeAxis.LabelsVisible = false;
				settingTimeAxis.MouseDoubleClick += SettingTimeAxis_MouseDoubleClick;
				settingTimeAxis.RangeChanged += SettingTimeAxis_RangeChanged;
				settingTimeAxis.AllowScaling = false;
				settingTimeAxis.Highlight = Highlight.Off;
				ViewXY1.XAxes.Add(settingTimeAxis);
				// The stock series is drawn behind the others. Its packing follows DataPacking,
				// and its item width is set from DefaultNumberOfBars.
				stockSeries = new StockSeries(ViewXY1, xAxisMain, yAxisMain);
				stockSeries.Highlight = Highlight.Off;
				stockSeries.FillUp.GradientFill = GradientFill.Solid;
				stockSeries.FillDown.GradientFill = GradientFill.Solid;
				stockSeries.LimitYToStackSegment = LimitOhlcDataToStackSegment;
				stockSeries.ItemWidth = DefaultNumberOfBars;
				stockSeries.Behind = true;
				stockSeries.Packing = DataPacking ? StockSeriesPacking.On : StockSeriesPacking.Off;
				ViewXY1.StockSeries.Add(stockSeries);
				// The high-low series is kept out of auto-fit, cursor tracking, the legend and
				// user interaction.
				HighLow = new HighLowSeries(ViewXY1, xAxisMain, yAxisMain);
				HighLow.Highlight = Highlight.Off;
				HighLow.IncludeInAutoFit = false;
				HighLow.CursorTrackEnabled = false;
				HighLow.LimitYToStackSegment = LimitOhlcDataToStackSegment;
				HighLow.ShowInLegendBox = false;
				HighLow.AllowUserInteraction = false;
				ViewXY1.HighLowSeries.Add(HighLow);
				pointLineSeriesNoExchangeData = new PointLineSeries(ViewXY1, xAxisMain, yAxisMain);
				pointLineSeriesNoExchangeData.Highlight = Highlight.Off;
				pointLineSeriesNoExchangeData.LimitYToStackSegment = LimitOhlcDataToStackSegment;
				pointLineSeriesNoExchangeData.LineStyle.Width = 2;
				// The line width of 2 is set first, so UpdateLineAndPointStyle receives 2 together
				// with the series' current colour.
				ChartRoutines.UpdateLineAndPointStyle(pointLineSeriesNoExchangeData, pointLineSeriesNoExchangeData.LineStyle.Width, pointLineSeriesNoExchangeData.LineStyle.Color);
				ViewXY1.PointLineSeries.Add(pointLineSeriesNoExchangeData);
				// The chart type is chosen only after all three price series have been added to
				// the view.
				ChangeChartTypeInternal(PriceChartType.CandleSticks);
				// The grid line starts at double.MaxValue and becomes the first entry of
				// volumeGridLines, which was created earlier in the constructor.
				gridLines = new ValueLabelLine(this, xAxisMain, yAxisMain);
				gridLines.SetValue(double.MaxValue);
				volumeGridLines.Add(gridLines);
				ViewXY1.DataCursor.Visible = false;
				// The view's own cursor is hidden and replaced by this DataCursor, which is given
				// the two callbacks TryGetDataRange and GetXValues.
				dataCursor = new DataCursor(this, ViewXY1, TryGetDataRange, GetXValues);
				dataCursor.SecondaryDataCursorVisible = TrackOhlcData;
				// The info annotation is placed in screen coordinates, is not clipped to the
				// graph, and is locked against anchoring, moving, rotating, dragging and resizing.
				// Only clicks reach it.
				infoAnnotation = new AnnotationXY(ViewXY1, xAxisMain, yAxisMain);
				infoAnnotation.BorderVisible = false;
				infoAnnotation.Fill.Style = RectFillStyle.Off;
				infoAnnotation.Shadow.Visible = false;
				infoAnnotation.Style = AnnotationStyle.Rectangle;
				infoAnnotation.LocationCoordinateSystem = CoordinateSystem.ScreenCoordinates;
				infoAnnotation.Highlight = Highlight.Off;
				infoAnnotation.MouseClick += InfoAnnotation_MouseClick;
				infoAnnotation.AllowAnchorAdjust = false;
				infoAnnotation.AllowTargetMove = false;
				infoAnnotation.AllowRotate = false;
				infoAnnotation.AllowDragging = false;
				infoAnnotation.AllowResize = false;
				infoAnnotation.ClipInsideGraph = false;
				infoAnnotation.Anchor.SetValues(0, 0.5);
				infoAnnotation.TextStyle.Font.Size = 17;
				infoAnnotation.Text = "";
				ViewXY1.Annotations.Add(infoAnnotation);
				// Runs after the second X axis has been added, so the loop hides the titles of
				// both X axes.
				ViewXY1.AxisLayout.XAxisAutoPlacement = XAxisAutoPlacement.AllBottom;
				foreach (AxisX xAxis in ViewXY1.XAxes) {
					xAxis.Title.Visible = false;
				}
				LightningChart1.Options.ShowHints = HintsVisible.No;
				LightningChart1.Title.Align = ChartTitleAlignment.TopLeft;
				LightningChart1.Title.AllowDragging = false;
				LightningChart1.Title.Visible = true;
				ViewXY1.ZoomPanOptions.WheelZooming = WheelZooming.HorizontalAndVertical;
				// The casts map this control's button-action values onto the library's enum, which
				// relies on the two enums sharing numeric values.
				ViewXY1.ZoomPanOptions.DevicePrimaryButtonAction = (UserInteractiveDeviceButtonAction)ZoomPanLeftButtonAction;
				ViewXY1.ZoomPanOptions.DeviceSecondaryButtonAction = (UserInteractiveDeviceButtonAction)ZoomPanRightButtonAction;
				// When zooming is disabled, wheel zoom is turned off, and so is any button mapped
				// to Zoom. Other mappings stay. For example, left set to Zoom and right set to Pan
				// gives primary Off and secondary still panning.
				if (ZoomingEnabled == false) {
					ViewXY1.ZoomPanOptions.WheelZooming = WheelZooming.Off;
					if (ZoomPanLeftButtonAction == ZoomPanMouseButtonAction.Zoom) {
						ViewXY1.ZoomPanOptions.DevicePrimaryButtonAction = UserInteractiveDeviceButtonAction.Off;
					}
					if (ZoomPanRightButtonAction == ZoomPanMouseButtonAction.Zoom) {
						ViewXY1.ZoomPanOptions.DeviceSecondaryButtonAction = UserInteractiveDeviceButtonAction.Off;
					}
				}
				xAxisMain.RangeChanged += XAxisMain_RangeChanged;
				LightningChart1.PreviewMouseRightButtonDown += Chart_PreviewMouseRightButtonDown;
				LightningChart1.PreviewMouseRightButtonUp += Chart_PreviewMouseRightButtonUp;
				LightningChart1.PreviewMouseLeftButtonDown += Chart_PreviewMouseLeftButtonDown;
				LightningChart1.PreviewMouseLeftButtonUp += Chart_PreviewMouseLeftButtonUp;
				LightningChart1.ChartMessage += OnChartMessage;
				toggleButton = ButtonRange1Y;
				// ThemeColorChanged is subscribed after this call, so any theme change raised
				// during SetAppearance is not handled by Chart_ThemeColorChanged.
				SetAppearance(Appearance.Blue);
				LightningChart1.ThemeColorChanged += Chart_ThemeColorChanged;
				LightningChart1.BeforeRendering += Chart_BeforeRendering;
				LightningChart1.AfterRendering += Chart_AfterRendering;
				LightningChart1.EndUpdate();
				// The symbol search handlers are attached only in the licensed branch, after
				// EndUpdate.
				symbolSearch.GetSymbolSearchResult += GetSymbolsAsync;
				symbolSearch.SearchListSelectedIndexChanged += SymbolSearch_SearchListSelectedIndexChanged;
				LightningChart1.SizeChanged += Chart_SizeChanged;
				LightningChart1.PreviewMouseMove += Chart_PreviewMouseMove;
				LightningChart1.PreviewKeyDown += Chart_PreviewKeyDown;
				LightningChart1.MouseEnter += OnChartMouseEnter;
				LightningChart1.MouseLeave += OnChartMouseLeave;
				LightningChart1.Options.ShowDebugData = false;
				// Redraws on resize are switched off, with a zero interval.
				LightningChart1.ChartRenderOptions.UpdateOnResize = false;
				LightningChart1.ChartRenderOptions.UpdateOnResizeTimeInterval = 0;
				// This is a process-wide static setting. It replaces the enabled protocols with
				// TLS 1.2 for all later HTTPS connections in the application, not just this
				// control's.
				System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
			}
		}
		/// <summary>
		/// Called from checkLicense. Both menus must be two levels deep with only MenuItem entries,
		/// because each entry is cast without a check. The pro level disables nothing and leaves
		/// the chart-type menu alone. Any level value other than basic, pro or none changes
		/// nothing.
		/// </summary>
		internal void applyLicenseLevel(LicenseLevel level) {
			// Basic keeps enabled only the indicators whose names are in instrumentNames and the chart types
			// whose names are in instrumentSymbols. Every other entry is disabled and gets a tooltip and an
			// icon.
			if (level == LicenseLevel.basic) {
				foreach (var menu in this.mainIndicatorItem.Items) {
					foreach (MenuItem menuItem in ((MenuItem)menu).Items) {
						// Matching is exact, case-sensitive string equality of the item's Name
						// against the array.
						if (!instrumentNames.Contains(menuItem.Name)) {
							menuItem.IsEnabled = false;
							menuItem.ToolTip = lhjoe.olsmo(38358);
							menuItem.Icon = new Image {
								Source = new BitmapImage(new Uri(lhjoe.olsmo(38433), UriKind.Relative))
							};
						} else {
							menuItem.Icon = new Image {
								Source = new BitmapImage(new Uri(lhjoe.olsmo(38470), UriKind.Relative))
							};
						}
					}
				}
				// Unlike the indicator loop, allowed chart-type entries keep their existing icon;
				// only entries not in the list get the disabled icon.
				foreach (MenuItem menuItem in mainItem.Items) {
					if (!instrumentSymbols.Contains(menuItem.Name)) {
						menuItem.IsEnabled = false;
						menuItem.ToolTip = lhjoe.olsmo(38358);
						menuItem.Icon = new Image {
							Source = new BitmapImage(new Uri(lhjoe.olsmo(38433), UriKind.Relative))
						};
					}
				}
			} else if (level == LicenseLevel.pro) {
				foreach (var menu in mainIndicatorItem.Items) {
					foreach (MenuItem menuItem in ((MenuItem)menu).Items) {
						// Under pro every item stays enabled. Only the icon differs, depending on
						// whether the name is in instrumentNames.
						if (!instrumentNames.Contains(menuItem.Name)) {
							menuItem.Icon = new Image {
								Source = new BitmapImage(new Uri(lhjoe.olsmo(38845), UriKind.Relative))
							};
						} else {
							menuItem.Icon = new Image {
								Source = new BitmapImage(new Uri(lhjoe.olsmo(38470), UriKind.Relative))
							};
						}
					}
				}
			} else if (level == LicenseLevel.none) {
				// With no license, every indicator and chart-type entry is disabled, whatever its
				// name.
				foreach (var menu in mainIndicatorItem.Items) {
					foreach (MenuItem menuItem in ((MenuItem)menu).Items) {
						menuItem.IsEnabled = false;
						menuItem.ToolTip = lhjoe.olsmo(38358);
						menuItem.Icon = new Image {
							Source = new BitmapImage(new Uri(lhjoe.olsmo(38433), UriKind.Relative))
						};
					}
				}
				foreach (MenuItem menuItem in mainItem.Items) {
					menuItem.IsEnabled = false;
					menuItem.ToolTip = lhjoe.olsmo(38358);
					menuItem.Icon = new Image {
						Source = new BitmapImage(new Uri(lhjoe.olsmo(38433), UriKind.Relative))
					};
				}
			}
		}
		/// <summary>
		/// Falls back to LicenseChecker when the stored info has no feature list or strDeploymentKey is
		/// non-empty. Otherwise the level comes from the feature list. Either way the resulting
		/// level is applied to the menus before the constructor decides whether to add the chart.
		/// </summary>
		private void checkLicense() {
			licensing = hndlrLicensing.GetLicenseInfo();
			// A null deployment key also passes the "not empty" test, so it takes the validator
			// path as well.
			if (licensing.featureLists == null || strDeploymentKey != string.Empty) {
				byte[] data = null;
				int validationResult;
				DateTime validUntil;
				byte[] licenseData = null;
				// The input data is null, and licenseData starts null and is filled through the
				// ref argument. The validation result and expiry outputs are not used; the level
				// depends on licenseData alone.
				LicenseChecker.Validate(this.GetType(), new LicenseInstance(this, strDeploymentKey, false), data, out validationResult, out validUntil, ref licenseData, null, false);
				licenseLevel = licenseLevelFromData(licenseData);
			} else {
				licenseLevel = licenseLevelFromInfo(licensing);
			}
			applyLicenseLevel(licenseLevel);
		}
		/// <summary>
		/// Needs at least 23 bytes. Byte 22 must be 1 for any level, and byte 21 is checked before
		/// byte 20. For example, bytes 20–22 of 1,1,1 give pro, 1,0,1 give basic, and any value
		/// with byte 22 equal to 0 gives none.
		/// </summary>
		private LicenseLevel licenseLevelFromData(byte[] licenseData) {
			LicenseLevel level = LicenseLevel.none;
			if (licenseData[22] == 1 && licenseData[21] == 1) {
				level = LicenseLevel.pro;
			} else if (licenseData[22] == 1 && licenseData[20] == 1) {
				level = LicenseLevel.basic;
			}
			return level;
		}
		private LicenseLevel licenseLevelFromInfo(LicenseInfo licenseInfo) {
			LicenseLevel level = LicenseLevel.none;
			// TradingPro ends the scan at once. Trading only sets basic and keeps scanning, so a
			// later TradingPro still upgrades the level. For example, [Trading, TradingPro] gives
			// pro, [Trading] gives basic, and an empty list gives none.
			foreach (FeatureList featureList in licenseInfo.featureLists) {
				if (featureList.feature == Feature.TradingPro) {
					level = LicenseLevel.pro;
					break;
				} else if (featureList.feature == Feature.Trading) {
					level = LicenseLevel.basic;
				}
			}
			return level;
		}
	}
}
