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
using ElvaRo.WPF.Charting.Indicators;
using ElvaRo.WPF.Charting.Shapes;
using ElvaRo.WPF.Trader.TechnicalIndicators;

namespace ElvaRo.WPF.Trader {	 
	public sealed partial class TradingChart : DataAwareControl {
		public TradingChart() {
			olqwx = 1;
			olqwy = 1;
			olqwz = new DateTime(1970, 1, 1);
			olqxa = Appearance.Dark;
			olqxb = "";
			olqxc = new DateTime(0);
			olqxd = new DateTime(1970, 1, 1);
			olqxe = new DateTime(1970, 1, 2);
			olqxv = true;
			olqyc = true;
			olqyd = true;
			olqye = true;
			olqyl = new LicenseHandler();
			olqym = 4;
			olqyn = new string[]{lhjoe.olsmo(36956), lhjoe.olsmo(37047), lhjoe.olsmo(37072), lhjoe.olsmo(37115), lhjoe.olsmo(37125), lhjoe.olsmo(37146), lhjoe.olsmo(37155), lhjoe.olsmo(37189), lhjoe.olsmo(37210), lhjoe.olsmo(37226), lhjoe.olsmo(37216), lhjoe.olsmo(37235), lhjoe.olsmo(37249), lhjoe.olsmo(37271), lhjoe.olsmo(37304), lhjoe.olsmo(37326), lhjoe.olsmo(37335), lhjoe.olsmo(37346), lhjoe.olsmo(37384), lhjoe.olsmo(37394), lhjoe.olsmo(37418), lhjoe.olsmo(37427)};
			olqyo = new string[]{lhjoe.olsmo(37465), lhjoe.olsmo(37487), lhjoe.olsmo(37473), lhjoe.olsmo(37540), lhjoe.olsmo(37558), lhjoe.olsmo(37571), lhjoe.olsmo(37613), lhjoe.olsmo(37627), lhjoe.olsmo(37632), lhjoe.olsmo(37654), lhjoe.olsmo(37668), lhjoe.olsmo(37688), lhjoe.olsmo(37708)};
			olqyp = new string[]{lhjoe.olsmo(37701), lhjoe.olsmo(37740), lhjoe.olsmo(37734), lhjoe.olsmo(37767), lhjoe.olsmo(37807), lhjoe.olsmo(37835), lhjoe.olsmo(37841), lhjoe.olsmo(37880), lhjoe.olsmo(37902), lhjoe.olsmo(37919), lhjoe.olsmo(37914), lhjoe.olsmo(37930), lhjoe.olsmo(37945), lhjoe.olsmo(37966), lhjoe.olsmo(37994), lhjoe.olsmo(38009), lhjoe.olsmo(38023), lhjoe.olsmo(38061), lhjoe.olsmo(38072), lhjoe.olsmo(38108), lhjoe.olsmo(38101), lhjoe.olsmo(38115), lhjoe.olsmo(38158), lhjoe.olsmo(38173), lhjoe.olsmo(38164), lhjoe.olsmo(38190), lhjoe.olsmo(38176), lhjoe.olsmo(38216), lhjoe.olsmo(38235), lhjoe.olsmo(38244), lhjoe.olsmo(38259), lhjoe.olsmo(38278), lhjoe.olsmo(38293), lhjoe.olsmo(38318), lhjoe.olsmo(38307)};
			olqyr = Double.MaxValue;
			olqys = Double.MinValue;
			InitializeComponent();
			olqxo = new SecurityInfo {
				Symbol = lhjoe.olsmo(38329), Name = lhjoe.olsmo(38325), ExchangeShort = lhjoe.olsmo(38329), ExchangeLong = lhjoe.olsmo(38349), Currency = lhjoe.olsmo(38336), Price = 0, Region = lhjoe.olsmo(38325), TimeZone = "", Type = ""
			};
			olrbk();
			olqxp = new List<lhjob>();
			olqxq = new List<Indicator>();
			olqxr = new List<bool>();
			olqyv = new ObservableCollection<Indicator>();
			olqyv.CollectionChanged += olqzl;
			olqyw = new ObservableCollection<DrawingTool>();
			olqyw.CollectionChanged += olqzr;
			olqyx = new ObservableCollection<Heatmap>();
			olqyx.CollectionChanged += olqzs;
			olqwf = new LightningChart();
			checkLicense();
			// With no licence the chart is never added to the grid, and none of the setup below
			// runs. Fields assigned only in the other branch stay null, so later code that reaches
			// them must allow for that.
			if (olqwe == LicenseLevel.none) {
				WrongLicense.Visibility = Visibility.Visible;
			} else {
				ChartGrid.Children.Add(olqwf);
				Grid.SetRow(olqwf, 1);
				// Every change up to EndUpdate is batched into one update, so the chart is not
				// redrawn for each property set.
				olqwf.BeginUpdate();
				olquy = olqwf.ViewXY;
				olquy.AxisLayout.YAxesLayout = YAxesLayout.Manual;
				olquy.AxisLayout.YAxisTitleAutoPlacement = false;
				olquy.AxisLayout.YAxisAutoPlacement = YAxisAutoPlacement.Manual;
				// Clears every default segment and then adds one. Both Y axes below use
				// SegmentIndex 0, so this single segment must exist before they are configured.
				while (0 < olquy.AxisLayout.Segments.Count) {
					olquy.AxisLayout.Segments.RemoveAndDispose(0);
				}
				YAxisSegment segment = new YAxisSegment(olquy.AxisLayout);
				segment.Height = 3;
				olquy.AxisLayout.Segments.Add(segment);
				olqwg = olquy.YAxes[0];
				olqwg.SegmentIndex = 0;
				olqwg.MajorDivTickStyle.LineLength = 8;
				olqwg.Units.Visible = true;
				olqwg.Units.Text = "";
				olqwg.Units.DistanceToAxis = 55;
				olqwg.Units.HorizontalAlign = YAxisTitleAlignmentHorizontal.Center;
				olqwg.Title.Text = lhjoe.olsmo(38364);
				olqwg.MouseDoubleClick += olral;
				olqwg.RangeChanged += olrab;
				olqwg.Title.VerticalAlign = YAxisTitleAlignmentVertical.Top;
				olqwg.Title.HorizontalAlign = YAxisTitleAlignmentHorizontal.Left;
				olqwg.Title.Angle = 0;
				olqwg.Title.DistanceToAxis = Definitions.YAxisTitleDistanceToAxis;
				olqwg.Title.AllowUserInteraction = false;
				olqwh = new AxisY(olquy);
				olqwh.SegmentIndex = 0;
				olqwh.MajorDivTickStyle.Visible = false;
				olqwh.MinorDivTickStyle.Visible = false;
				olqwh.Title.Visible = false;
				olqwh.AllowUserInteraction = false;
				olqwh.AllowScaling = false;
				olqwh.AxisColor = System.Windows.Media.Colors.Transparent;
				// The hidden axis reserves space in device pixels scaled by the horizontal DPI. At
				// 150% scaling, 40 becomes 60.
				olqwh.AxisThickness = 40 * VisualTreeHelper.GetDpi(this).DpiScaleX;
				olqwh.LabelsVisible = false;
				olqwh.MajorGrid.Visible = false;
				olqwh.MinorGrid.Visible = false;
				olquy.YAxes.Add(olqwh);
				olquy.LegendBoxes[0].Visible = false;
				olquz = olquy.XAxes[0];
				olquz.ValueType = AxisValueType.DateTime;
				olquz.AxisThickness = 56;
				olquz.AxisColor = System.Windows.Media.Colors.Transparent;
				olquz.MouseDoubleClick += olrak;
				olquz.CustomTicksEnabled = true;
				olquz.AllowScaling = false;
				olquz.Highlight = Highlight.Off;
				olqyj = new AxisX(olquy);
				olqyj.AxisColor = System.Windows.Media.Colors.Transparent;
				olqyj.AxisThickness = 15;
				olqyj.MajorGrid.Visible = false;
				olqyj.MinorGrid.Visible = false;
				olqyj.MajorDivTickStyle.Visible = false;
				olqyj.MinorDivTickStyle.Visible = false;
				olqyj.LabelsVisible = false;
				olqyj.MouseDoubleClick += olqzx;
				olqyj.RangeChanged += olqzw;
				olqyj.AllowScaling = false;
				olqyj.Highlight = Highlight.Off;
				olquy.XAxes.Add(olqyj);
				olqwi = new StockSeries(olquy, olquz, olqwg);
				olqwi.Highlight = Highlight.Off;
				olqwi.FillUp.GradientFill = GradientFill.Solid;
				olqwi.FillDown.GradientFill = GradientFill.Solid;
				olqwi.LimitYToStackSegment = LimitOhlcDataToStackSegment;
				olqwi.ItemWidth = olqxh;
				olqwi.Behind = true;
				// Fixed packing when DataPacking is true, otherwise adjusting.
				olqwi.Packing = DataPacking ? StockSeriesPacking.Fixed : StockSeriesPacking.Adjusting;
				olquy.StockSeries.Add(olqwi);
				olqwj = new HighLowSeries(olquy, olquz, olqwg);
				olqwj.Highlight = Highlight.Off;
				// Left out of auto-fit so that only the price series drives the Y range. It also
				// skips cursor tracking and user interaction.
				olqwj.IncludeInAutoFit = false;
				olqwj.CursorTrackEnabled = false;
				olqwj.LimitYToStackSegment = LimitOhlcDataToStackSegment;
				olqwj.ShowInLegendBox = false;
				olqwj.AllowUserInteraction = false;
				olquy.HighLowSeries.Add(olqwj);
				olqwk = new PointLineSeries(olquy, olquz, olqwg);
				olqwk.Highlight = Highlight.Off;
				olqwk.LimitYToStackSegment = LimitOhlcDataToStackSegment;
				olqwk.LineStyle.Width = 2;
				ChartRoutines.UpdateLineAndPointStyle(olqwk, olqwk.LineStyle.Width, olqwk.LineStyle.Color);
				olquy.PointLineSeries.Add(olqwk);
				// Runs after the stock, high-low and line series are added to the view, so the
				// chart-type switch can find all three.
				olrbo(PriceChartType.CandleSticks);
				olqwl = new lhjob(this, olquz, olqwg);
				olqwl.olqvk(double.MaxValue);
				olqxp.Add(olqwl);
				// The built-in cursor is hidden because the DataCursor created next takes its
				// place.
				olquy.DataCursor.Visible = false;
				olqyu = new DataCursor(this, olquy, olrav, olrbf);
				olqyu.olren = TrackOhlcData;
				olqwm = new AnnotationXY(olquy, olquz, olqwg);
				olqwm.BorderVisible = false;
				olqwm.Fill.Style = RectFillStyle.Off;
				olqwm.Shadow.Visible = false;
				olqwm.Style = AnnotationStyle.Label;
				// The location is in percent of the view. An anchor of (0, 0.5) pins the label's
				// left edge at its vertical middle.
				olqwm.LocationCoordinateSystem = CoordinateSystem.ViewPercentage;
				olqwm.Highlight = Highlight.Off;
				olqwm.MouseClick += olqzk;
				olqwm.AllowAnchorAdjust = false;
				olqwm.AllowTargetMove = false;
				olqwm.AllowRotate = false;
				olqwm.AllowDragging = false;
				olqwm.AllowResize = false;
				olqwm.ClipInsideGraph = false;
				olqwm.Anchor.SetValues(0, 0.5);
				olqwm.TextStyle.Font.Size = 17;
				olqwm.Text = "";
				olquy.Annotations.Add(olqwm);
				// X axes are placed under the last Y axis only. The second X axis added above
				// follows this rule too.
				olquy.AxisLayout.XAxisAutoPlacement = XAxisAutoPlacement.LastYAxisOnly;
				foreach (AxisX xAxis in olquy.XAxes) {
					xAxis.Title.Visible = false;
				}
				olqwf.Options.ShowHints = HintsVisible.No;
				olqwf.Title.Align = ChartTitleAlignment.Left;
				olqwf.Title.AllowDragging = false;
				olqwf.Title.Visible = true;
				olquy.ZoomPanOptions.WheelZooming = WheelZooming.DefaultInverted;
				olquy.ZoomPanOptions.DevicePrimaryButtonAction = ZoomPanLeftButtonAction;
				olquy.ZoomPanOptions.DeviceSecondaryButtonAction = ZoomPanRightButtonAction;
				// With zooming off, the wheel is disabled and only a mouse button mapped to Zoom
				// is switched off. A button mapped to pan keeps working.
				if (ZoomingEnabled == false) {
					olquy.ZoomPanOptions.WheelZooming = WheelZooming.Off;
					if (ZoomPanLeftButtonAction == ZoomPanMouseButtonAction.Zoom) {
						olquy.ZoomPanOptions.DevicePrimaryButtonAction = UserInteractiveDeviceButtonAction.Off;
					}
					if (ZoomPanRightButtonAction == ZoomPanMouseButtonAction.Zoom) {
						olquy.ZoomPanOptions.DeviceSecondaryButtonAction = UserInteractiveDeviceButtonAction.Off;
					}
				}
				olquz.RangeChanged += olraa;
				olqwf.PreviewMouseRightButtonDown += olqzh;
				olqwf.PreviewMouseRightButtonUp += olqzg;
				olqwf.PreviewMouseLeftButtonDown += olqzf;
				olqwf.PreviewMouseLeftButtonUp += olqze;
				olqwf.ChartMessage += olraw;
				olqxn = ButtonRange1Y;
				// ThemeColorChanged is subscribed after this call, so setting the initial
				// appearance does not reach that handler.
				SetAppearance(Appearance.Blue);
				olqwf.ThemeColorChanged += olqzv;
				olqwf.BeforeRendering += olqzt;
				olqwf.AfterRendering += olqzu;
				olqwf.EndUpdate();
				symbolSearch.bcjpn += olqzz;
				symbolSearch.bcjpo += olqzy;
				olqwf.SizeChanged += olqzj;
				olqwf.PreviewMouseMove += olqzi;
				olqwf.PreviewKeyDown += olqzd;
				olqwf.Options.ShowDebugData = false;
				// The chart is not re-rendered while a resize is in progress.
				olqwf.ChartRenderOptions.UpdateOnResize = false;
				olqwf.ChartRenderOptions.UpdateOnResizeTimeInterval = 0;
				// This sets the TLS protocol for the whole process, not only for this control.
				System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
			}
		}
		/// <summary>
		/// Only basic, pro and none are handled; any other level leaves the menus as they are.
		/// Every child of the menus is cast to MenuItem, so a separator or other element there
		/// throws InvalidCastException.
		/// </summary>
		internal void applyLicenseLevel(LicenseLevel level) {
			// Basic keeps enabled only the indicators whose names are in olqyn and the chart types
			// whose names are in olqyo. Every other entry is disabled and gets a tooltip and an
			// icon.
			if (level == LicenseLevel.basic) {
				foreach (var menu in this.mainIndicatorItem.Items) {
					foreach (MenuItem menuItem in ((MenuItem)menu).Items) {
						if (!olqyn.Contains(menuItem.Name)) {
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
				foreach (MenuItem menuItem in mainItem.Items) {
					if (!olqyo.Contains(menuItem.Name)) {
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
						if (!olqyn.Contains(menuItem.Name)) {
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
		/// Falls back to LicenseChecker when the stored info has no feature list or olqyy is
		/// non-empty. Otherwise the level comes from the feature list. Either way the resulting
		/// level is applied to the menus before the constructor decides whether to add the chart.
		/// </summary>
		private void checkLicense() {
			olqyk = olqyl.GetLicenseInfo();
			if (olqyk.featureLists == null || olqyy != string.Empty) {
				byte[] data = null;
				int validationResult;
				DateTime validUntil;
				byte[] licenseData = null;
				// The trailing false and null arguments are passed as they stand, and licenseData
				// is filled through ref.
				LicenseChecker.Validate(this.GetType(), new LicenseInstance(this, olqyy, false), data, out validationResult, out validUntil, ref licenseData, null, false);
				olqwe = licenseLevelFromData(licenseData);
			} else {
				olqwe = licenseLevelFromInfo(olqyk);
			}
			applyLicenseLevel(olqwe);
		}
		/// <summary>
		/// Reads fixed offsets 20 to 22, so licenseData needs at least 23 bytes. A null array
		/// throws NullReferenceException and a shorter one throws IndexOutOfRangeException.
		/// </summary>
		private LicenseLevel licenseLevelFromData(byte[] licenseData) {
			LicenseLevel level = LicenseLevel.none;
			// Byte 22 must be 1 for any licence. Byte 21 gives pro and is checked before byte 20,
			// which gives basic, so with all three set to 1 the result is pro.
			if (licenseData[22] == 1 && licenseData[21] == 1) {
				level = LicenseLevel.pro;
			} else if (licenseData[22] == 1 && licenseData[20] == 1) {
				level = LicenseLevel.basic;
			}
			return level;
		}
		/// <summary>
		/// Pro stops the loop at once. Basic does not break, so a later TradingPro entry still
		/// upgrades the result, and the order of the list does not matter. A list with neither
		/// feature, or an empty list, gives none.
		/// </summary>
		private LicenseLevel licenseLevelFromInfo(LicenseInfo licenseInfo) {
			LicenseLevel level = LicenseLevel.none;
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
