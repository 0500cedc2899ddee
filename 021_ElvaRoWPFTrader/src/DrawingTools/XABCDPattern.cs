/*
 * Draws a five-point X-A-B-C-D price pattern on a trading chart: a solid polyline through the
 * points placed so far, two filled triangles (X-A-B and B-C-D), two dotted diagonals (A-C and X-D)
 * and four ratio labels. ConfigureForTrader picks the axes and then builds every series, every
 * label and the five control points. The control points sit in ControlPoints at indices 0 to 4,
 * and the rest of the class reads them by those indices. As the drawing phase advances,
 * HandleVisibilities_Private reveals parts of the pattern and, unless Magnetic is set, passes the
 * control-point coordinates to SetLineData; SetDataMagnetic feeds the same method with prices
 * snapped to a value array. The dependency-property callbacks restyle the live series and return
 * early while the fields they touch are null, that is before setup or after ResetDrawingTool.
 */
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Trader.Routines;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace ElvaRo.WPF.Trader.DrawingTools
{
	public class XABCDPattern : DrawingTool
	{
		/// <summary>
		/// Default for LineWidth and for its DefaultValue attribute; it applies only to the main
		/// polyline, because the two dotted diagonals are fixed at width 1.
		/// </summary>
		private const double lineWidthDefault = 2.0;

		// Lines
		private FreeformPointLineSeries fpls;
		/// <summary>
		/// Despite its name, SetLineData gives this dotted line the A and C points, not X and B.
		/// </summary>
		private FreeformPointLineSeries fpls_XB;
		/// <summary>
		/// Despite its name, SetLineData makes this dotted line join X and D.
		/// </summary>
		private FreeformPointLineSeries fpls_BC;

		// Areas
		private PolygonSeries pgs;
		/// <summary>
		/// Filled triangle over X, A and B, shown from the third point on; pgs fills B, C and D
		/// once D is placed.
		/// </summary>
		private PolygonSeries pgs_XAD;

		// Labels
		SeriesEventMarker label_XA;
		/// <summary>
		/// The four ratio labels are markers on fpls placed at leg midpoints; each shows a
		/// price-leg ratio with three decimals, and SetLineData rewrites their text and position on
		/// every update.
		/// </summary>
		SeriesEventMarker label_XB;
		SeriesEventMarker label_XD;
		SeriesEventMarker label_XC;

		/// <summary>
		/// Runs before LocalInit, so any property callback triggered here finds null series and
		/// returns early; LocalInit later reads these colors when it builds the series.
		/// </summary>
		public XABCDPattern()
		{
			// User defined properties

			LineColor = Definitions.AppearanceSettings.LineSeriesColor;
			FillColor = Definitions.AppearanceSettings.DrawingToolFillColor;
		}

		/// <summary>
		/// Reads _chart, _axisX and _axisY, so it must run after ConfigureForTrader has set them.
		/// It must also create fpls before SetupLabel and the control points, which attach to it.
		/// </summary>
		private void LocalInit()
		{
			// Init the main series, which connects the X, A, B, C and D control points
			fpls = new FreeformPointLineSeries(_chart, _axisX, _axisY);
			fpls.Tag = this;
			fpls.AllowUserInteraction = false;
			fpls.ShowInLegendBox = false;
			fpls.IncludeInAutoFit = false;
			_chart.FreeformPointLineSeries.Add(fpls);


			// Init XB-series
			fpls_XB = new FreeformPointLineSeries(_chart, _axisX, _axisY);
			fpls_XB.Tag = this;
			fpls_XB.LineStyle.Color = LineColor;
			fpls_XB.LineStyle.Pattern = LinePattern.Dot;
			fpls_XB.LineStyle.Width = 1;
			fpls_XB.AllowUserInteraction = false;
			fpls_XB.ShowInLegendBox = false;
			fpls_XB.IncludeInAutoFit = false;
			// Dotted lines and polygons start hidden; HandleVisibilities_Private switches them on
			// as points are placed.
			fpls_XB.Visible = false;
			_chart.FreeformPointLineSeries.Add(fpls_XB);

			// Init BC-series
			fpls_BC = new FreeformPointLineSeries(_chart, _axisX, _axisY);
			fpls_BC.Tag = this;
			fpls_BC.LineStyle.Color = LineColor;
			fpls_BC.LineStyle.Pattern = LinePattern.Dot;
			fpls_BC.LineStyle.Width = 1;
			fpls_BC.AllowUserInteraction = false;
			fpls_BC.ShowInLegendBox = false;
			fpls_BC.IncludeInAutoFit = false;
			fpls_BC.Visible = false;
			_chart.FreeformPointLineSeries.Add(fpls_BC);

			// Init the BCD polygon
			pgs = new PolygonSeries(_chart, _axisX, _axisY);
			pgs.Tag = this;
			pgs.Border.Width = 0;
			pgs.Border.Color = System.Windows.Media.Color.FromArgb(0, 0, 0, 0);
			pgs.Fill.GradientFill = GradientFill.Solid;
			pgs.Fill.Color = FillColor;
			pgs.AllowUserInteraction = false;
			pgs.ShowInLegendBox = false;
			pgs.IncludeInAutoFit = false;
			pgs.Visible = false;
			_chart.PolygonSeries.Add(pgs);

			// Init XAB polygon
			pgs_XAD = new PolygonSeries(_chart, _axisX, _axisY);
			pgs_XAD.Tag = this;
			pgs_XAD.Border.Width = 0;
			pgs_XAD.Border.Color = System.Windows.Media.Color.FromArgb(0, 0, 0, 0);
			pgs_XAD.Fill.GradientFill = GradientFill.Solid;
			pgs_XAD.Fill.Color = FillColor;
			pgs_XAD.AllowUserInteraction = false;
			pgs_XAD.ShowInLegendBox = false;
			pgs_XAD.IncludeInAutoFit = false;
			pgs_XAD.Visible = false;
			_chart.PolygonSeries.Add(pgs_XAD);

			// Limit
			fpls.LimitYToStackSegment = fpls_XB.LimitYToStackSegment = fpls_BC.LimitYToStackSegment = pgs.LimitYToStackSegment = pgs_XAD.LimitYToStackSegment = LimitYToStackSegment;


			// Labels
			this.label_XA = SetupLabel();
			this.label_XB = SetupLabel();
			this.label_XD = SetupLabel();
			this.label_XC = SetupLabel();

			// ControlPoints
			ControlPoint cptStart = new ControlPoint();
			cptStart.Init(this, fpls);
			cptStart.SetLabel("X");
			cptStart.SetLabelColor(LabelColor);

			ControlPoint cptEnd = new ControlPoint();
			cptEnd.Init(this, fpls);
			cptEnd.SetLabel("A");
			cptEnd.SetLabelColor(LabelColor);

			ControlPoint cpt_B = new ControlPoint();
			cpt_B.Init(this, fpls);
			cpt_B.SetLabel("B");
			cpt_B.SetLabelColor(LabelColor);

			ControlPoint cpt_C = new ControlPoint();
			cpt_C.Init(this, fpls);
			cpt_C.SetLabel("C");
			cpt_C.SetLabelColor(LabelColor);

			ControlPoint cpt_D = new ControlPoint();
			cpt_D.Init(this, fpls);
			cpt_D.SetLabel("D");
			cpt_D.SetLabelColor(LabelColor);


			// Order X, A, B, C, D here fixes indices 0 to 4, which SetLineData, SetDataMagnetic,
			// HandleVisibilities_Private and the LabelColor callback all index directly.
			this.ControlPoints.Add(cptStart);
			this.ControlPoints.Add(cptEnd);
			this.ControlPoints.Add(cpt_B);
			this.ControlPoints.Add(cpt_C);
			this.ControlPoints.Add(cpt_D);

			// Inital appearance
			ChartRoutines.UpdateLineAndControlPointStyle(fpls, LineWidth, LineColor);
		}

		/// <summary>
		/// Creates one ratio label as a marker on fpls, with a zero-size symbol so only its text is
		/// drawn. The text starts empty and its visibility follows ShowRatios as it is when the
		/// label is created; fpls must already exist.
		/// </summary>
		private SeriesEventMarker SetupLabel()
		{
			SeriesEventMarker marker = new SeriesEventMarker(fpls);
			marker.Tag = true;
			marker.Symbol.BorderWidth = 0;
			marker.Symbol.Width = marker.Symbol.Height = 0;
			marker.Label.Text = "";
			marker.Label.Font.Size = 16;
			marker.Label.Color = LabelColor;
			marker.Label.Visible = ShowRatios;
			marker.HorizontalPosition = SeriesEventMarkerHorizontalPosition.AtXValue;
			marker.VerticalPosition = SeriesEventMarkerVerticalPosition.AtYValue;
			marker.Label.Distance = 10;
			marker.Label.HorizontalAlign = AlignmentHorizontal.Right;
			marker.AllowUserInteraction = false;
			marker.Label.AllowUserInteraction = false;

			fpls.SeriesEventMarkers.Add(marker);

			return marker;
		}


		// *********************************************************
		// DrawingTool-specific
		// *********************************************************

		internal override void ConfigureForTrader(TradingChart _chart)
		{
			// LocalInit runs only after both axes below are assigned, because every series it
			// creates is bound to them.
			base.ConfigureForTrader(_chart);
			this._axisX = this._trader.xAxisMain;
			this._axisY = this._trader.TraderYAxisFromDrawingTool(this);

			LocalInit();
		}

		internal override List<SeriesEventMarker> GenerateMarkers()
		{
			// Returns the live marker list of the main polyline, which includes the four ratio
			// labels added by SetupLabel.
			return fpls.SeriesEventMarkers;
		}

		/// <summary>
		/// Tears down in dependency order: labels first, because they live in the marker list of
		/// fpls, then fpls itself, then the other series, then the base state. Nulling each field
		/// makes the property callbacks return early afterwards, and makes a second call skip
		/// objects already removed.
		/// </summary>
		internal override void ResetDrawingTool()
		{
			if (this.label_XA != null)
			{
				fpls.SeriesEventMarkers.Remove(this.label_XA);
				this.label_XA.Dispose();
				this.label_XA = null;
			}
			if (this.label_XB != null)
			{
				fpls.SeriesEventMarkers.Remove(this.label_XB);
				this.label_XB.Dispose();
				this.label_XB = null;
			}
			if (this.label_XD != null)
			{
				fpls.SeriesEventMarkers.Remove(this.label_XD);
				this.label_XD.Dispose();
				this.label_XD = null;
			}
			if (this.label_XC != null)
			{
				fpls.SeriesEventMarkers.Remove(this.label_XC);
				this.label_XC.Dispose();
				this.label_XC = null;
			}


			if (this.fpls != null)
			{
				// Clearing drops any markers still attached beyond the four labels removed above,
				// before the series is disposed.
				fpls.SeriesEventMarkers.Clear();
				_chart.FreeformPointLineSeries.Remove(this.fpls);
				this.fpls.Dispose();
				this.fpls = null;
			}
			if (this.fpls_XB != null)
			{
				_chart.FreeformPointLineSeries.Remove(this.fpls_XB);
				this.fpls_XB.Dispose();
				this.fpls_XB = null;
			}
			if (this.fpls_BC != null)
			{
				_chart.FreeformPointLineSeries.Remove(this.fpls_BC);
				this.fpls_BC.Dispose();
				this.fpls_BC = null;
			}
			if (this.pgs != null)
			{
				_chart.PolygonSeries.Remove(this.pgs);
				this.pgs.Dispose();
				this.pgs = null;
			}
			if (this.pgs_XAD != null)
			{
				_chart.PolygonSeries.Remove(this.pgs_XAD);
				this.pgs_XAD.Dispose();
				this.pgs_XAD = null;
			}

			base.ResetDrawingTool();
		}

		internal override void SetDisplayPoints()
		{
			// The visibility update and the line-data refresh both run inside PerformToolAction
			// through HandleVisibilities_Private.
			PerformToolAction(HandleVisibilities_Private);
		}
		/// <summary>
		/// Rebuilds geometry and ratio labels from five X positions and five prices. fpls is reset
		/// to X and A on each call, and B, C and D are appended only when their control points are
		/// visible, so the polyline grows with the drawing phase without piling up points across
		/// calls. Ratios use double division, so a zero-length denominator leg yields a non-finite
		/// value rather than an exception.
		/// </summary>
		private void SetLineData(double XValue, double AValue, double BValue, double CValue, double DValue, double XPriceValue, double APriceValue, double BPriceValue, double CPriceValue, double DPriceValue)
		{
			fpls.Points = new SeriesPoint[] { new SeriesPoint(XValue, XPriceValue), new SeriesPoint(AValue, APriceValue) };

			// Visibility of ControlPoints[2] to [4] is set per phase by
			// HandleVisibilities_Private, so these branches follow drawing progress.
			if (ControlPoints[2].Visible)
			{
				fpls.AddPoints(new SeriesPoint[] { new SeriesPoint(BValue, BPriceValue) }, false);
				pgs_XAD.Points = new PointDouble2D[] { new PointDouble2D(XValue, XPriceValue), new PointDouble2D(AValue, APriceValue), new PointDouble2D(BValue, BPriceValue) };

				// Label sits halfway between X and B and shows |B-A| / |A-X|; for X=100, A=110,
				// B=104 that is 6/10, shown as "0.600".
				label_XA.XValue = (XValue + BValue) / 2.0;
				label_XA.YValue = (XPriceValue + BPriceValue) / 2.0;
				label_XA.Label.Text = (Math.Abs(BPriceValue - APriceValue) / Math.Abs(APriceValue - XPriceValue)).ToString("f3");
			}
			if (ControlPoints[3].Visible)
			{
				fpls.AddPoints(new SeriesPoint[] { new SeriesPoint(CValue, CPriceValue) }, false);

				// Dotted line runs from A to C, and label_XB sits at its midpoint showing |C-B| /
				// |B-A|; for A=110, B=104, C=108 that is 4/6, shown as "0.667".
				fpls_XB.Points = new SeriesPoint[] { new SeriesPoint(AValue, APriceValue), new SeriesPoint(CValue, CPriceValue) };
				label_XB.XValue = (AValue + CValue) / 2.0;
				label_XB.YValue = (APriceValue + CPriceValue) / 2.0;
				label_XB.Label.Text = (Math.Abs(CPriceValue - BPriceValue) / Math.Abs(BPriceValue - APriceValue)).ToString("f3");
			}
			if (ControlPoints[4].Visible)
			{
				fpls.AddPoints(new SeriesPoint[] { new SeriesPoint(DValue, DPriceValue) }, false);
				// Dotted line runs from X to D; pgs below fills the B-C-D triangle.
				fpls_BC.Points = new SeriesPoint[] { new SeriesPoint(XValue, XPriceValue), new SeriesPoint(DValue, DPriceValue) };

				pgs.Points = new PointDouble2D[] { new PointDouble2D(BValue, BPriceValue), new PointDouble2D(CValue, CPriceValue), new PointDouble2D(DValue, DPriceValue) };

				label_XD.XValue = (XValue + DValue) / 2.0;
				label_XD.YValue = (XPriceValue + DPriceValue) / 2.0;
				// Shows the ratio |D-A| / |A-X|, e.g. X=100, A=110, D=101 gives 9/10 =
				// "0.900".
				label_XD.Label.Text = (Math.Abs(DPriceValue - APriceValue) / Math.Abs(APriceValue - XPriceValue)).ToString("f3");

				// Label sits halfway between B and D and shows |D-C| / |C-B|; for B=104, C=108,
				// D=101 that is 7/4, shown as "1.750".
				label_XC.XValue = (BValue + DValue) / 2.0;
				label_XC.YValue = (BPriceValue + DPriceValue) / 2.0;
				label_XC.Label.Text = (Math.Abs(DPriceValue - CPriceValue) / Math.Abs(CPriceValue - BPriceValue)).ToString("f3");
			}
		}

		/// <summary>
		/// Treats each control point's X as an index into values and takes the price at the rounded
		/// index, then redraws through SetLineData. The control points themselves are not moved;
		/// only the prices passed on are snapped. A point keeps its own Y if values is null or if
		/// its X lies outside 0 to values.Length-1.
		/// </summary>
		internal void SetDataMagnetic(double[] values)
		{
			// Update add control points according to magnetic prices.
			ControlPoint cX = ControlPoints[0];
			ControlPoint cA = ControlPoints[1];
			ControlPoint cB = ControlPoints[2];
			ControlPoint cC = ControlPoints[3];
			ControlPoint cD = ControlPoints[4];

			double price_X = cX.Y;
			double price_A = cA.Y;
			double price_B = cB.Y;
			double price_C = cC.Y;
			double price_D = cD.Y;

			if (values != null)
			{
				// The range test uses the unrounded X. With 10 values, X=3.4 reads values[3],
				// X=9.4 fails the test and keeps its Y, and X=-0.2 keeps its Y even though it
				// would round to 0.
				if (cX.X >= 0 && cX.X <= values.Length - 1)
				{
					// Math.Round rounds halves to even, so X=2.5 reads values[2] and X=3.5 reads
					// values[4].
					price_X = values[(int)Math.Round(cX.X)];
				}
				if (cA.X >= 0 && cA.X <= values.Length - 1)
				{
					price_A = values[(int)Math.Round(cA.X)];
				}
				if (cB.X >= 0 && cB.X <= values.Length - 1)
				{
					price_B = values[(int)Math.Round(cB.X)];
				}
				if (cC.X >= 0 && cC.X <= values.Length - 1)
				{
					price_C = values[(int)Math.Round(cC.X)];
				}
				if (cD.X >= 0 && cD.X <= values.Length - 1)
				{
					price_D = values[(int)Math.Round(cD.X)];
				}
			}
			// X positions are passed unchanged; only the prices come from values.
			this.SetLineData(cX.X, cA.X, cB.X, cC.X, cD.X, price_X, price_A, price_B, price_C, price_D);
		}


		// *********************************************************
		// User-defined properties
		// *********************************************************

		public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register("LineColor", typeof(System.Windows.Media.Color), typeof(XABCDPattern), new PropertyMetadata(Definitions.AppearanceSettings.LineSeriesColor, OnLineColorPropertyChanged));
		/// <summary>
		/// Does nothing until LocalInit has created the lines. The main line keeps LineWidth, while
		/// both dotted lines are restyled at a fixed width of 1.
		/// </summary>
		private static void OnLineColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			XABCDPattern obj = (XABCDPattern)d;
			if (obj.fpls == null || obj.fpls_XB == null || obj.fpls_BC == null)
			{
				return;
			}
			obj.PerformToolAction(delegate
			{
				ChartRoutines.UpdateLineAndControlPointStyle(obj.fpls, obj.LineWidth, (System.Windows.Media.Color)e.NewValue);
				ChartRoutines.UpdateLineAndControlPointStyle(obj.fpls_XB, 1, (System.Windows.Media.Color)e.NewValue);
				ChartRoutines.UpdateLineAndControlPointStyle(obj.fpls_BC, 1, (System.Windows.Media.Color)e.NewValue);
			});
		}
		[Description("Gets or sets the color of the XABCD pattern lines.")]
		public System.Windows.Media.Color LineColor
		{
			get { return (System.Windows.Media.Color)this.GetValue(LineColorProperty); }
			set { this.SetValue(LineColorProperty, value); }
		}


		public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register("LineWidth", typeof(double), typeof(XABCDPattern), new PropertyMetadata(defaultValue: lineWidthDefault, OnLineWidthPropertyChanged));
		/// <summary>
		/// Only the main polyline takes LineWidth; the dotted lines stay at width 1.
		/// </summary>
		private static void OnLineWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			XABCDPattern obj = (XABCDPattern)d;
			if (obj.fpls == null)
			{
				return;
			}
			obj.PerformToolAction(delegate
			{
				ChartRoutines.UpdateLineAndControlPointStyle(obj.fpls, (double)e.NewValue, obj.LineColor);
			});
		}
		[Description("Gets or sets the width of the XABCD pattern line.")]
		[DefaultValue(lineWidthDefault)]
		public double LineWidth
		{
			get { return (double)this.GetValue(LineWidthProperty); }
			set { this.SetValue(LineWidthProperty, value); }
		}


		public static readonly DependencyProperty FillColorProperty = DependencyProperty.Register("FillColor", typeof(System.Windows.Media.Color), typeof(XABCDPattern), new PropertyMetadata(Definitions.AppearanceSettings.DrawingToolFillColor, OnFillColorPropertyChanged));
		/// <summary>
		/// Recolors both triangles together; does nothing while either is null.
		/// </summary>
		private static void OnFillColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			XABCDPattern obj = (XABCDPattern)d;
			if (obj.pgs == null || obj.pgs_XAD == null)
			{
				return;
			}
			obj.PerformToolAction(delegate
			{
				obj.pgs.Fill.Color = (System.Windows.Media.Color)e.NewValue;
				obj.pgs_XAD.Fill.Color = (System.Windows.Media.Color)e.NewValue;
			});
		}
		[Description("Gets or sets the color of the XAB- and BCD-areas.")]
		public System.Windows.Media.Color FillColor
		{
			get { return (System.Windows.Media.Color)this.GetValue(FillColorProperty); }
			set { this.SetValue(FillColorProperty, value); }
		}


		public static readonly DependencyProperty LabelColorProperty = DependencyProperty.Register("LabelColor", typeof(System.Windows.Media.Color), typeof(XABCDPattern), new PropertyMetadata(Definitions.AppearanceSettings.AxisLabelsColor, OnLabelColorPropertyChanged));
		/// <summary>
		/// Recolors the four ratio labels and the X to D point labels through ControlPoints indices
		/// 0 to 4. The label null check also covers the control points, because LocalInit creates
		/// both together.
		/// </summary>
		private static void OnLabelColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			XABCDPattern obj = (XABCDPattern)d;
			if (obj.label_XA == null || obj.label_XB == null || obj.label_XD == null || obj.label_XC == null)
			{
				return;
			}
			obj.PerformToolAction(delegate
			{
				obj.label_XA.Label.Color = (System.Windows.Media.Color)e.NewValue;
				obj.label_XB.Label.Color = (System.Windows.Media.Color)e.NewValue;
				obj.label_XD.Label.Color = (System.Windows.Media.Color)e.NewValue;
				obj.label_XC.Label.Color = (System.Windows.Media.Color)e.NewValue;

				obj.ControlPoints[0].SetLabelColor((System.Windows.Media.Color)e.NewValue);
				obj.ControlPoints[1].SetLabelColor((System.Windows.Media.Color)e.NewValue);
				obj.ControlPoints[2].SetLabelColor((System.Windows.Media.Color)e.NewValue);
				obj.ControlPoints[3].SetLabelColor((System.Windows.Media.Color)e.NewValue);
				obj.ControlPoints[4].SetLabelColor((System.Windows.Media.Color)e.NewValue);
			});
		}
		[Description("Gets or sets the color of the labels")]
		public System.Windows.Media.Color LabelColor
		{
			get { return (System.Windows.Media.Color)this.GetValue(LabelColorProperty); }
			set { this.SetValue(LabelColorProperty, value); }
		}


		public static readonly DependencyProperty ShowRatiosProperty = DependencyProperty.Register("ShowRatios", typeof(bool), typeof(XABCDPattern), new PropertyMetadata(true, OnShowRatiosPropertyChanged));
		/// <summary>
		/// Toggles only the label text; HandleVisibilities_Private manages the markers' own Visible
		/// flags.
		/// </summary>
		private static void OnShowRatiosPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			XABCDPattern obj = (XABCDPattern)d;
			if (obj.label_XA == null || obj.label_XB == null || obj.label_XD == null || obj.label_XC == null)
			{
				return;
			}
			obj.PerformToolAction(delegate
			{
				obj.label_XA.Label.Visible = (bool)e.NewValue;
				obj.label_XB.Label.Visible = (bool)e.NewValue;
				obj.label_XD.Label.Visible = (bool)e.NewValue;
				obj.label_XC.Label.Visible = (bool)e.NewValue;
			});
		}
		[Description("When enabled, shows ratio values between various legs.")]
		[DefaultValue(true)]
		public bool ShowRatios
		{
			get { return (bool)this.GetValue(ShowRatiosProperty); }
			set { this.SetValue(ShowRatiosProperty, value); }
		}


		public static readonly DependencyProperty MagneticProperty = DependencyProperty.Register("Magnetic", typeof(bool), typeof(XABCDPattern), new PropertyMetadata(false, OnMagneticPropertyChanged));
		/// <summary>
		/// Re-runs SetDisplayPoints to refresh visibilities. Turning Magnetic off makes
		/// HandleVisibilities_Private push raw control-point coordinates again; turning it on
		/// leaves the last drawn data in place until SetDataMagnetic is called.
		/// </summary>
		private static void OnMagneticPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			XABCDPattern obj = (XABCDPattern)d;
			if (obj.fpls == null || obj.fpls_XB == null || obj.fpls_BC == null)
			{
				return;
			}
			obj.PerformToolAction(delegate
			{
				obj.SetDisplayPoints();
			});
		}
		[Description("XABCD pattern's control points are attached to the nearest OHLC-data value in vertical direction.")]
		[DefaultValue(false)]
		public bool Magnetic
		{
			get { return (bool)this.GetValue(MagneticProperty); }
			set { this.SetValue(MagneticProperty, value); }
		}


		public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register("LimitYToStackSegment", typeof(bool), typeof(XABCDPattern), new PropertyMetadata(false, OnLimitYToStackSegmentPropertyChanged));
		/// <summary>
		/// LocalInit copies the current value when it creates the series, because this callback
		/// returns early before they exist.
		/// </summary>
		private static void OnLimitYToStackSegmentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			XABCDPattern obj = (XABCDPattern)d;
			if (obj.fpls == null || obj.fpls_XB == null || obj.fpls_BC == null || obj.pgs == null || obj.pgs_XAD == null)
			{
				return;
			}
			obj.PerformToolAction(delegate
			{
				obj.fpls.LimitYToStackSegment = obj.fpls_XB.LimitYToStackSegment = obj.fpls_BC.LimitYToStackSegment = obj.pgs.LimitYToStackSegment = obj.pgs_XAD.LimitYToStackSegment = (bool)e.NewValue;
			});
		}
		[Description("XABCD pattern is clipped outside the main segment, and not shown on segment indicators.")]
		[DefaultValue(false)]
		public bool LimitYToStackSegment
		{
			get { return (bool)this.GetValue(LimitYToStackSegmentProperty); }
			set { this.SetValue(LimitYToStackSegmentProperty, value); }
		}

		/// <summary>
		/// Reveals the pattern step by step for the current drawing phase. Everything is hidden at
		/// the first click; then X and A appear; then B with the X-A-B triangle and the first
		/// ratio; then C with the A-C line and its ratio; then D with the B-C-D triangle, the X-D
		/// line and the last two ratios. Any other phase leaves visibility unchanged.
		/// </summary>
		private void HandleVisibilities_Private()
		{
			ControlPoint cX = ControlPoints[0];
			ControlPoint cA = ControlPoints[1];
			ControlPoint cB = ControlPoints[2];
			ControlPoint cC = ControlPoints[3];
			ControlPoint cD = ControlPoints[4];

			if (_drawinPhase == UserInputState.FIRST_LEFT_MOUSE)
			{
				cX.Visible = false;
				cA.Visible = false;
				cB.Visible = false;
				cC.Visible = false;
				cD.Visible = false;
			}
			else if (_drawinPhase == UserInputState.SENT_TWO_POINTS)
			{
				// Control-point letter labels are switched on one at a time as each point is
				// placed.
				cX.Visible = true;
				cA.Visible = true;
				cB.Visible = false;
				cC.Visible = false;
				cD.Visible = false;

				cX.eventMarker.Label.Visible = true;
				cA.eventMarker.Label.Visible = true;
			}
			else if (_drawinPhase == UserInputState.SENT_THREE_POINTS)
			{
				cX.Visible = true;
				cA.Visible = true;
				cB.Visible = true;
				cC.Visible = false;
				cD.Visible = false;

				cB.eventMarker.Label.Visible = true;
				pgs_XAD.Visible = true;
				label_XA.Visible = true;
			}
			else if (_drawinPhase == UserInputState.SENT_FOUR_POINTS)
			{
				cX.Visible = true;
				cA.Visible = true;
				cB.Visible = true;
				cC.Visible = true;
				cD.Visible = false;

				cC.eventMarker.Label.Visible = true;
				fpls_XB.Visible = true;
				label_XB.Visible = true;
			}
			else if (_drawinPhase == UserInputState.SENT_FIVE_POINTS)
			{
				cX.Visible = true;
				cA.Visible = true;
				cB.Visible = true;
				cC.Visible = true;
				cD.Visible = true;

				cD.eventMarker.Label.Visible = true;
				pgs.Visible = true;
				fpls_BC.Visible = true;
				label_XD.Visible = true;
				label_XC.Visible = true;
			}
			// With Magnetic on, line data is left to SetDataMagnetic, the only other caller of
			// SetLineData.
			if (Magnetic == false)
			{
				this.SetLineData(cX.X, cA.X, cB.X, cC.X, cD.X, cX.Y, cA.Y, cB.Y, cC.Y, cD.Y);
			}
			// Update with the Calculations flag runs after every pass, whatever the phase.
			Update(DrawingToolsUpdateFlags.Calculations);
		}
	}
}
