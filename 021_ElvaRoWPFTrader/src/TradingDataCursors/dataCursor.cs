using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Trader.DrawingTools;
using ElvaRo.WPF.Trader.Routines;
using ElvaRo.WPF.Trader.SpecialCharts;
using ElvaRo.WPF.Trader.TechnicalIndicators;
using Point = System.Windows.Point;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WPF.Trader.TradingDataCursors
{
	/// <summary>
	/// Data Cursor can be used to track series at mouse location in a <see cref="TradingChart"/> chart.
	/// </summary>
	public class DataCursor : VisualObject
	{


		/// <summary>
		/// Creates a new DataCursor object.
		/// </summary>
		internal DataCursor(TradingChart trader, ViewXY view, DataSamplingValuesDel forte, GetSelectedBarIndicesDel gestad)
		{
			getSelBarsDel = forte;
			getSelectedVolumeCandles = gestad;
			this.view = view;
			chart = this.view.OwnerChart;
			this.trader = trader;

			// XAXis Anno
			rangeAnn = makeNewAnnotation();
			rangeAnn.Anchor.SetValues(.5, 0);
			rangeAnn.TextStyle.HorizAlign = AlignmentHorizontal.Center;
			rangeAnn.Visible = false;


	    
			// YAxis Anno
			valueAnn = makeNewAnnotation();
			valueAnn.RotateAngle = 0;
			valueAnn.Anchor.SetValues(0, .5);
			valueAnn.LocationRelativeOffset.SetValues(10d, 0d);
			valueAnn.Visible = false;

			// Line Cursor
			lineCursor = new LineSeriesCursor(view, view.XAxes[0]);
		   lineCursor.LineStyle.Pattern = LinePattern.Solid;
		   lineCursor.LineStyle.Width = 2;
		   lineCursor.LineStyle.Color = lineCursorColor;
		   lineCursor.TrackPoint.Color1 = Color.FromArgb(50, 255,255,255);
		   lineCursor.TrackPoint.Color2 = Color.FromArgb(50, 255, 255, 255);
		   lineCursor.TrackPoint.Shape = Shape.HollowBasic;
		   lineCursor.TrackPoint.Width -= 1;
		   lineCursor.TrackPoint.Height -= 1;
		   lineCursor.TrackPoint.BorderWidth = 2;
		   lineCursor.TrackPoint.BorderColor = Color.FromArgb(150, 255, 255, 255);

		   lineCursor.ThinHairCross = true;

		   lineCursor.AllowUserInteraction = false;
		   lineCursor.Style = style;
		   lineCursor.Visible = false;
			this.view.LineSeriesCursors.Add(lineCursor);


			// Constant line to indicate value
			constantLine = new ConstantLine(view, this.view.XAxes[0], this.view.YAxes[0]);
			constantLine.LineStyle.Color = lineCursorColor;
			constantLine.LineStyle.Pattern = LinePattern.Solid;
			constantLine.LineStyle.Width = 2;
			constantLine.AllowUserInteraction = false;
			constantLine.ShowInLegendBox = false;
			constantLine.IncludeInAutoFit = false;
			constantLine.Visible = false;
			this.view.ConstantLines.Add(constantLine);



			// LegendBox
			cursorLegendBox = view.LegendBoxes[0];
			cursorLegendBox.ShowCheckboxes = false;
			cursorLegendBox.Layout = LegendBoxLayout.VerticalColumnSpan;
			cursorLegendBox.Categorization = LegendBoxCategorization.None;
			cursorLegendBox.AllowResize = false;
			cursorLegendBox.Highlight = Highlight.None;
			cursorLegendBox.AllowUserInteraction = false;
			cursorLegendBox.AutoSize = true;
			cursorLegendBox.HighlightSeriesOnTitle = false;
			cursorLegendBox.ScrollBarVisibility = LegendBoxBase.LegendBoxScrollBarVisibility.DoNotShow;
			cursorLegendBox.HighlightSeriesTitleColor = Colors.White;


	  }

		#region properties

		/// <summary>
		/// OHLC field to observe, Open / High / Low / Close
		/// </summary>
		public static readonly DependencyProperty OhlcFieldProperty = DependencyProperty.Register("OhlcField", typeof(PriceChartOhlcField), typeof(DataCursor),
																				new PropertyMetadata(PriceChartOhlcField.Close, OhlcFieldPropertyChanged));

		/// <summary>
		/// OHLC field to observe, Open / High / Low / Close
		/// </summary>
		[Description("OHLC field to observe, Open / High / Low / Close"), DefaultValue(PriceChartOhlcField.Close)]
		public PriceChartOhlcField OhlcField
		{
			get => (PriceChartOhlcField)GetValue(OhlcFieldProperty);
			set => SetValue(OhlcFieldProperty, value);
		}

		private static void OhlcFieldPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var tcv = (DataCursor)sender;

			// not after initialization
			if (tcv.lineCursor == null || tcv.constantLine == null || tcv.curserSeries == null)
			{
				return;
			}
			tcv.updateCursor();
		}
		#endregion




		#region private

		//events
		internal delegate bool DataSamplingValuesDel(int location, out DateTimeRange range, out bool summertime, SeriesBaseXY ser1);
		internal delegate double[] GetSelectedBarIndicesDel();


	  /// <summary> The padding on the left & right side of the custom cursor. </summary>
	  private const int cursorLegendBoxSidePadding = 2;

		/// <summary> Trading chart that owns the cursor. </summary>
		private TradingChart trader;

		/// <summary> View the cursor is drawn in. </summary>
		private ViewXY view;

		/// <summary> Chart that owns the view. </summary>
		private LightningChart chart;

		/// <summary> Style of the line cursor. </summary>
		private CursorStyle style;

		/// <summary> Delegate that gives the time range of a sampled bar. </summary>
		private DataSamplingValuesDel getSelBarsDel;

		/// <summary> Delegate that gives the x values of the selected bars. </summary>
		private GetSelectedBarIndicesDel getSelectedVolumeCandles;

		/// <summary> Series that is currently tracked by the cursor. </summary>
		private SeriesBaseXY curserSeries;

		/// <summary> Annotation visible at top for the time/date value. </summary>
		internal AnnotationXY rangeAnn;

		/// <summary> Annotation visible at the left side for the display of the value. </summary>
		internal AnnotationXY valueAnn;

		/// <summary> Cursor that is visible. </summary>
		internal LineSeriesCursor lineCursor;

		/// <summary> Constant line visible between the cursor and the location of the value on the Y axis. </summary>
		internal ConstantLine constantLine;

		/// <summary> LegendBox to display the values of the series on that location. </summary>
		internal LegendBoxXY cursorLegendBox;

		/// <summary>
		/// Gets if the cursor legend box is activated.
		/// </summary>
		internal bool CursorLegendBoxEnabled { get; set; } = true;

		/// <summary> Whether the stock series is tracked by the cursor. </summary>
		internal bool SecondaryDataCursorVisible = true;

     

	   #region visible color

		readonly Color lineCursorColor = Color.FromArgb(200, 255, 255, 255);

		readonly Color boundsColor = Colors.Red;

		readonly Color textColor = Colors.White;
		#endregion


	  /// <summary> Enables or disables the cursor. Disabling removes the visible cursor. </summary>
	  /// <param name="enabled"></param>
	  internal void setCursorLegendBoxEnabled(bool enabled)
	  {
		// Turning the cursor off hides it at once rather than on the next mouse move.
		CursorLegendBoxEnabled = enabled;
		if (!enabled)
		  removeCursor();
	  }



	  /// <summary> Get the value at the if the is line series visible at the x axis value. </summary>
	  /// <param name="mouseAxisValueX"></param>
	  /// <param name="yAxisValue"></param>
	  /// <param name="xAxisValue"></param>
	  /// <param name="index"></param>
	  /// <param name="series"></param>
	  /// <returns></returns>
	  private bool getValue(double mouseAxisValueX, out double yAxisValue, out double xAxisValue, out int index, SeriesBaseXY series)
	  {
		yAxisValue = 0;

		var lineSeries = series as PointLineSeries;
		// does that X value exist in that series?
		var result = lineSeries.SolveYValueAtXValue(mouseAxisValueX);
		if (result.SolveStatus == LineSeriesSolveStatus.Success)
		{
		  // For x values that cover several points, the middle of their y range is used.
		  yAxisValue = (result.YMax + result.YMin) / 2;
		  xAxisValue = result.NearestX;
		  index = result.NearestDataPointIndex;
		  return true;
		}
		else
		{
		  index = -1;
		  xAxisValue = double.NaN;
		  return false;
		}
	  }

	  /// <summary> Method to add additional information to the TTL of a series. </summary>
	  /// <param name="series"></param>
	  /// <param name="basicString"></param>
	  /// <returns></returns>
	  private string modifyCursorSeriesWithTTL(SeriesBaseXY series, string basicString)
	  {
		string interString= "";


		// MetaInfo Tag? -> ClassName
		if (series.Tag != null && series.Tag is Indicator)
		  interString = ((Indicator)series.Tag).GetSeriesTitle(series) + "  -  ";

		// Basic string
		interString += basicString;

		return interString;
	  }

	  /// <summary> Foreach loop to update the cursor series series. </summary>
	  /// <param name="sender"></param>
	  /// <param name="e"></param>
	  internal void cursorSeries_MouseMove(object sender, MouseEventArgs e)
	  {
		// A mouse move while the cursor is disabled still hides any cursor left over from earlier.
		if (CursorLegendBoxEnabled == false)
		{
		  removeCursor();
		  return;
		}
		updateCursor();
	  }
	  /// <summary>See MouseMove</summary>
	  internal void updateCursor()
	  {

		// All changes below go into one chart update, which must be closed at the end of the
		// method.
		chart.BeginUpdate();
		int nRelevantSerie = 0;

		// Every series is first hidden from the legend, so only the series handled below show up
		// in the cursor legend.
		foreach (var item in view.GetAll2DSeries())
		  item.ShowInLegendBox = false;

		// --- Get mouse coordinates ---
        // Note: squares are not dpi compatible, thus we have to get the exact px position out of the axis.
        var mousePositionDip = Mouse.GetPosition(chart);
        // Hit testing by segment works in device pixels, so the mouse position in DIPs is
        // converted first. The later distance checks still use the DIP values in mouseDeviceX and
        // mouseDeviceY.
        var maxLeftTop = new Point(DpiHelper.DipToPx(mousePositionDip.X, true), DpiHelper.DipToPx(mousePositionDip.Y, true));
		var customListSeries = ChartRoutines.GetSeriesOfSegmentMouseIsOverOf(view, maxLeftTop, out int segment);

		string format = "#,##0";
		double axisMaxValue = 0;
	double axisMinValue = 0;
		AxisY axis;
		// segment is -1 when the mouse is over no segment; format then stays "#,##0" and both axis
		// bounds stay 0.
		if(segment != -1)
		{
            axis = view.GetYAxesInSegment(segment)[0];
			axisMaxValue = axis.Maximum;
			  axisMinValue= axis.Minimum;
			// The number of decimals depends on the visible span of the first Y axis in the
			// segment. For example, a span of 0.05 gives 8 decimals, 0.5 gives 4, 50 gives 2, and
			// 500 gives 0. Spans over 100000 or under 0.001 show no decimals.
			double diff = axisMaxValue - axisMinValue;
			if (diff > 100000)
				format = "#,##0";
			else if (diff < 0.001)
				format = "#,##0";
			else if (diff < 0.1)
				format = "#,##0.00000000";
			else if (diff < 1)
				format = "#,##0.0000";
			else if (diff <= 100)
				format = "#,##0.00";
		}


		// Heatmap bands are listed in the legend. Series that are hidden, custom, constant lines,
		// drawing tools, other bands, grids or areas are skipped. HighLow series other than the
		// three named indicators also lose cursor tracking, so the HighLow loop below ignores
		// them.
		foreach (var item in customListSeries)
		{
		  if (item.Tag is Heatmap && item is Band)
		  {
			item.ShowInLegendBox = true;
		  }
		  else if (!item.Visible || (item.Tag is CustomSeries) || item is ConstantLine || item.Tag is DrawingTool || item is Band || item is IntensityGridSeries)
			continue;

		  else if (item is PointLineSeries)
			item.ShowInLegendBox = ((PointLineSeries)item).CursorTrackEnabled;

		  else if (item is StockSeries)
			item.ShowInLegendBox = SecondaryDataCursorVisible;
		 
		  else if (item is HighLowSeries)
		  {
			if (item.Tag is SuperTrend || item.Tag is PrimeNumberBands || item.Tag is RainbowOscillator)
			{
			  item.ShowInLegendBox = ((HighLowSeries)item).CursorTrackEnabled;
			}
			else
			{
			  item.ShowInLegendBox = false;
			  ((HighLowSeries)item).CursorTrackEnabled = false;

			}
		  }
		  else if (item is AreaSeries)
		  {
				continue;
			}
		  else
			item.ShowInLegendBox = true;
		}



		float mouseDeviceX = (float)(mousePositionDip.X), mouseDeviceY = (float)mousePositionDip.Y;
		double valueOfMouseX;
		// Adding 0.5 before the cast rounds the mouse x to the nearest pixel.
		view.XAxes[0].CoordToValue((int)(mouseDeviceX + .5), out valueOfMouseX, false, true);




		// --- Which line series are close to the mouse location? Get the nearest ---
		int temporaryIndex = 0;
		// MaxValue as the start means the first series that solves always becomes the nearest one.
		double temporaryNearestDistance = double.MaxValue;
		SeriesBaseXY nearestSeries = null;
		double nearestX = 0, nearestY = 0; bool isGreen = false;
		foreach (var series in customListSeries.OfType<PointLineSeries>())
		{
		  if (series.Visible && series.CursorTrackEnabled)
		  {
			series.ShowInLegendBox = true;

			// Get value of series & x axis -> line series value at x value
			nRelevantSerie++;

			// Does the series' visible range contain the mouse? -> PointLineSeries!
			bool solveSucceeded = false;
			double yAxisValue = 0, xAxisValue = 0;
			int index = -1;
			// Parabolic SAR uses the stored point at the nearest index. Other line series use the
			// midpoint of the solved min and max y.
			if (series.Tag is ParabolicSAR)
			{
			  var result = series.SolveYValueAtXValue(valueOfMouseX);
			  if (result.SolveStatus == LineSeriesSolveStatus.Success)
			  {
				solveSucceeded = true;
				xAxisValue = series.Points[result.NearestDataPointIndex].X;
				yAxisValue = series.Points[result.NearestDataPointIndex].Y;
				index = result.NearestDataPointIndex;
			  }

			}
			else
			  solveSucceeded = getValue(valueOfMouseX, out yAxisValue, out xAxisValue, out index, series);


			if (solveSucceeded)
			{

			  // Save this one if it's the nearest to the mouse position
			  double xValueOnGraph =
				view.XAxes[series.AssignXAxisIndex].ValueToCoord(xAxisValue, true);
			  double yValueOnGraph =
				view.YAxes[series.AssignYAxisIndex].ValueToCoord(yAxisValue, true);
			  // The distance is measured on screen in pixels, so series on different axes can be
			  // compared with each other.
			  double newDistance = Math.Sqrt((xValueOnGraph - mouseDeviceX) * (xValueOnGraph - mouseDeviceX) + (yValueOnGraph - mouseDeviceY) * (yValueOnGraph - mouseDeviceY));

			  if (newDistance < temporaryNearestDistance)
			  {
				temporaryNearestDistance = newDistance;
				nearestSeries = series;
				nearestX = xAxisValue;
				nearestY = yAxisValue;
				temporaryIndex = index;
			  }
					#region update legendbox
						if (series.Tag is SecondarySymbol)
						{
							if(trader.PriceAxisType == AxisType.Percentage)
							{
								double start = ((SecondarySymbol)series.Tag)._trackingMultiple;
								// Percentage change from the symbol's start value. For example,
								// start 50 and value 55 give 10.00%. A start of 0 gives infinity
								// or NaN.
								double percentage = ((yAxisValue - start) / (start)) * 100;
								series.Title.Text = modifyCursorSeriesWithTTL(series, yAxisValue.ToString("#,##0.00")+"["+
									  percentage.ToString("#,##0.00")+"%]");

							}
							else
								series.Title.Text = yAxisValue > 10000 || yAxisValue < -10000
								? modifyCursorSeriesWithTTL(series, yAxisValue.ToKMB())
								: modifyCursorSeriesWithTTL(series, yAxisValue.ToString(format));
						}
						else
							series.Title.Text = yAxisValue > 10000 || yAxisValue < -10000
							? modifyCursorSeriesWithTTL(series, yAxisValue.ToKMB())
							: modifyCursorSeriesWithTTL(series, yAxisValue.ToString(format));

					#endregion

					#region update color RSI max-min-middle
					if (series.Tag is RelativeStrengthIndex){
				    series.LineStyle.Color = ((RelativeStrengthIndex)series.Tag).GetColorByValue(yAxisValue);
			      }
          #endregion update color

				}
						else
							series.Title.Text = modifyCursorSeriesWithTTL(series, "");
		  }
		}

		// -------- Update HighLowChart --------
		foreach (var series in customListSeries.OfType<HighLowSeries>())
		{
		  if (series.CursorTrackEnabled && !(series.Tag is Pitchfork))
		  {
			nRelevantSerie++;

			double yAxisValue = 0;
			double xAxisValue = 0;
			int index = -1;

			// Does the series' visible range contain the mouse? -> HighLow!
			var result = series.SolveYValueAtXValue(valueOfMouseX);
			if (result.SolveStatus == LineSeriesSolveStatus.Success)
			{
			  // Save this one if it's the nearest to the mouse position
			  xAxisValue = result.NearestX;
			  index = result.NearestDataPointIndex;
			  float maxYOnGraph = view.YAxes[series.AssignYAxisIndex].ValueToCoord(result.YMax, true);
			  float minYOnGraph = view.YAxes[series.AssignYAxisIndex].ValueToCoord(result.YMin, true);

			  // Which one of the max or min value is closer to mouse y?

			  bool maxBigger = Math.Abs(maxYOnGraph - mouseDeviceY) > Math.Abs(minYOnGraph - mouseDeviceY) ? false : true;
			  float closestY = 0;
			  if (maxBigger) { yAxisValue = result.YMax; closestY = maxYOnGraph; }
			  else { yAxisValue = result.YMin; closestY = minYOnGraph; }


			  float xValueOnGraph = view.XAxes[series.AssignXAxisIndex].ValueToCoord(xAxisValue, true);
			  double newDistance = Math.Sqrt((xValueOnGraph - mouseDeviceX) * (xValueOnGraph - mouseDeviceX) + (closestY - mouseDeviceY) * (closestY - mouseDeviceY));

			  if (newDistance < temporaryNearestDistance)
			  {
				temporaryNearestDistance = newDistance;
				nearestSeries = series;
				nearestX = xAxisValue;
				nearestY = yAxisValue;
				temporaryIndex = index;
			  }

			  if (series.Tag is PrimeNumberBands)
			  {
				double yValueMin = result.YMin;
				if (yAxisValue > 10000 || yAxisValue < -10000)
				{ series.Title.Text = modifyCursorSeriesWithTTL(series, yAxisValue.ToKMB() + " / " + yValueMin.ToKMB()); }
				else
				{
				  series.Title.Text = modifyCursorSeriesWithTTL(series, yAxisValue.ToString(format) + " / " + yValueMin.ToString(format));
				}
			  }
			  else
				series.Title.Text = yAxisValue > 10000 || yAxisValue < -10000
				? modifyCursorSeriesWithTTL(series, yAxisValue.ToKMB())
				: modifyCursorSeriesWithTTL(series, yAxisValue.ToString(format));


			}
			else
			{ series.Title.Text = modifyCursorSeriesWithTTL(series, ""); }
		  }
		}

		// -------- Update LineCollection --------
		var doneGroups = new List<CustomSeries>();
		foreach (var series in customListSeries.OfType<LineCollection>())
		{
		  if (series.Visible && series.Lines.Length > 0 && !(series.Tag is Volume))
		  {
					// Tag is a custom series.
					#region CustomSeries -> .Series
					if(series.Tag is CustomSeries){
						int bar = -1;
						#region fit this namespace routine
						CustomSeries lseries = (CustomSeries)series.Tag;
						bool grouped = lseries.IsGroup();
						if (grouped && doneGroups.Contains(lseries)) continue;
						// Solves across the custom series' sampled x values and returns the
						// nearest sample, its y value and the line collection that owns it.
						bool sampleFound = solveY(valueOfMouseX, lseries.GetSolveData(), out bar, out double sampleX, out double closestYValue, out LineCollection theseries);
						#endregion


						if (sampleFound)
						{
							AxisY y = view.YAxes[series.AssignYAxisIndex];
							AxisX x = view.XAxes[series.AssignXAxisIndex];

							float curYValAtXCoordPx = y.ValueToCoord(closestYValue, true);
							float curXValAtXCoordPx = x.ValueToCoord(sampleX, true);
							double newDistance = Math.Sqrt((curXValAtXCoordPx - mouseDeviceX) * (curXValAtXCoordPx - mouseDeviceX) + (curYValAtXCoordPx - mouseDeviceY) * (curYValAtXCoordPx - mouseDeviceY));
							// Using <= lets a custom series win a tie against a series found
							// earlier.
							if (newDistance <= temporaryNearestDistance)
							{
								temporaryNearestDistance = newDistance;
								nearestSeries = theseries;
								nearestY = closestYValue;
								nearestX = sampleX;
								temporaryIndex = bar;
							}


							#region title
							if (closestYValue > 10000 || closestYValue < -10000)
						  {
							lseries.SetTitle(theseries.LineStyle.Color, modifyCursorSeriesWithTTL(theseries, closestYValue.ToKMB()));
						  }
						  else
						  {
							lseries.SetTitle(theseries.LineStyle.Color, modifyCursorSeriesWithTTL(theseries, closestYValue.ToString(format)));
						  }
									#endregion title
					}
					if (sampleFound)
					  nRelevantSerie++;
					// A grouped custom series is handled only at its first collection. Since all
					// collections of the group return the same solve data, one pass covers them.
					if(grouped){doneGroups.Add(lseries); continue;}
						else { continue; }

					}
					// CustomStudies. custom line series(multiple) which does not convert into a custom series.
					else if (series.Tag is TwoHistogramsAndLine || series.Tag is CustomStudy)
					  {
						int index = -1;
						double distance = double.MaxValue;

						// find the line with the least distance to the mouse x position
						
						for (int i = 0; i < series.Lines.Length; i++)
						{
						  float xXAx = view.XAxes[series.AssignXAxisIndex].ValueToCoord(series.Lines[i].BX, true);
						  // This compares only horizontal pixel distance, using the pixel mouse x,
						  // with the 2D distances used by other series. That makes these studies
						  // easy to win.
						  if (Math.Abs(xXAx - maxLeftTop.X) < distance){
							distance = Math.Abs(xXAx - maxLeftTop.X);
							index = i;
							if (distance < temporaryNearestDistance)
						    {
							  temporaryNearestDistance = distance;
							  nearestSeries = series;
							  nearestX = series.Lines[i].BX;
							  nearestY = series.Lines[i].BY;
							  temporaryIndex = index;
						    }
						  }
						  else
						    continue;
						}

						if (index >= 0)
						{
						  series.Title.Text = modifyCursorSeriesWithTTL(series, series.Lines[index].BY.ToString(format));
						  nRelevantSerie++;
						}
					  }
					  #endregion
			  }
				// Volume Series
				else if (series.Tag is Volume)
				{
			((Volume)series.Tag).RefreshTitle((int)valueOfMouseX);
				}
			}

		// -------- Update StockSeries -------- 

		foreach (StockSeries stockSeries in customListSeries.OfType<StockSeries>())
		{
		  if (stockSeries.Visible && stockSeries.Tag is SecondarySymbol)
		  {
			  //make percentage of secondary symbol TTL? - help by using base value of symbol
			  double valueX;
			  // The X axis value is rounded to a bar index in the stock data; a mouse outside the
			  // data skips the series.
			  view.XAxes[0].CoordToValue((int)mouseDeviceX, out valueX, true, true);
			  int index = (int)Math.Round(valueX);
			  if (index < 0 || index >= stockSeries.DataCount)
				  continue;
			  
			  if (trader.PriceAxisType == AxisType.Percentage)
			  {
				  double start = ((SecondarySymbol)stockSeries.Tag)._trackingMultiple;
				  double percentage = ((stockSeries.DataPoints[(int)Math.Round(valueX)].Close - start) / (start)) * 100;
				  stockSeries.Title.Text = modifyCursorSeriesWithTTL(stockSeries, stockSeries.DataPoints[(int)Math.Round(valueX)].Close.ToString("#,##0.00") + "[" + percentage.ToString("#,##0.00") + "%]");
					}
			  else
				  stockSeries.Title.Text = modifyCursorSeriesWithTTL(stockSeries, stockSeries.DataPoints[(int)Math.Round(valueX)].Close.ToString(format));
		  }
		  else if ( (stockSeries.Visible && !(stockSeries.Tag is DrawingTool)) && SecondaryDataCursorVisible)
		  {
			stockSeries.ShowInLegendBox = true;
			nRelevantSerie++;


			// -------- First, see if user is on candle --------
			StockSeriesData sdata;
			if (stockSeries.GetItemOnUserInteractiveDeviceLocation(out sdata))
			{
			  // Save this one if it's the nearest to the mouse position
			  nearestSeries = stockSeries;
			  // When the mouse is on a candle, that candle wins without a distance test and
			  // replaces any nearer indicator found before.
			  temporaryIndex = ((ElvaRo.WPF.Charting.Tools.SeriesIndex)sdata.Tag).Index;
			  nearestX = ((AxisBase)view.XAxes[stockSeries.AssignXAxisIndex]).DateTimeToAxisValue(sdata.Date);
			  nearestY = OhlcDataRoutines.GetOhlcValue(ref sdata, OhlcField);

			  isGreen = sdata.Close > sdata.Open;

							if (trader.PriceAxisType == AxisType.Percentage)
								stockSeries.Title.Text = nearestY.ToString("#,##0.00") + "[" + ((nearestY - trader.SymbolStartValue) / (trader.SymbolStartValue) * 100d).ToString("#,##0.00") + "%]";
							else
								stockSeries.Title.Text = nearestY.ToString(format) ;

			}
			else
			{
			  // No candle in crosshair. Let's find the closest indicator points to mouse
			  int sampleIndex = -1;
			  // The x values of the sampled bars are searched for the one nearest the mouse, and
			  // its index is used as the data point index.
			  double[] selectedBarIndices = getSelectedVolumeCandles();
			  bool success = solveYStock(valueOfMouseX, selectedBarIndices, out sampleIndex);

			  if (success)
			  {
				sdata = stockSeries.DataPoints[sampleIndex];
				// Calculate distance
				AxisY y = view.YAxes[stockSeries.AssignYAxisIndex];
				AxisX x = view.XAxes[stockSeries.AssignXAxisIndex];

				double yValAtXCoord = OhlcDataRoutines.GetOhlcValue(ref sdata, OhlcField);
				float curYValAtXCoordPx = y.ValueToCoord(yValAtXCoord, true);

				double curXValAtXCoordVAl = selectedBarIndices[sampleIndex];
				float curXValAtXCoordPx = x.ValueToCoord(curXValAtXCoordVAl, true);

				double newDistance = Math.Sqrt((curXValAtXCoordPx - mouseDeviceX) * (curXValAtXCoordPx - mouseDeviceX) + (curYValAtXCoordPx - mouseDeviceY) * (curYValAtXCoordPx - mouseDeviceY));
				if (newDistance <= temporaryNearestDistance)
				{
				  temporaryNearestDistance = newDistance;
				  nearestSeries = stockSeries;
				  temporaryIndex = sampleIndex;
				  nearestX = curXValAtXCoordVAl;
				  nearestY = yValAtXCoord;
				}

				isGreen = sdata.Close > sdata.Open;

									if(trader.PriceAxisType == AxisType.Percentage)

				  stockSeries.Title.Text =  yValAtXCoord.ToString("#,##0.00")
										  + "[" +
										  ((yValAtXCoord- trader.SymbolStartValue) / (trader.SymbolStartValue) * 100d).ToString("#,##0.00")
										  + "%]";

				else
								stockSeries.Title.Text =  yValAtXCoord.ToString(format);
			  }
			}



		  }


		}










		#region highlight nearest

		if (nearestSeries != null)
		{
		  // Position Anno for crosshair label
		  AxisX theXAxis = view.XAxes[nearestSeries.AssignXAxisIndex];
		  AxisY theYAxis = view.YAxes[nearestSeries.AssignYAxisIndex];

			var color = GetColor(nearestSeries, isGreen, nearestY);

			#region order based on Intensity Grid
			DateTimeRange range;
			bool hasTime;

			foreach(var heatmap in customListSeries.OfType<IntensityGridSeries>())
			{
					// If the nearest point falls inside a heatmap, the point is mapped to a grid
					// cell. For example, halfway across a grid with SizeX 11 gives column 5. The
					// cell value is then added to the heatmap's band title.
					if (nearestX >= heatmap.RangeMinX && nearestX <= heatmap.RangeMaxX && nearestY >= heatmap.RangeMinY && nearestY <= heatmap.RangeMaxY)
					{
						double aa = (nearestX - heatmap.RangeMinX) / (heatmap.RangeMaxX - heatmap.RangeMinX);
						double bb = (nearestY - heatmap.RangeMinY) / (heatmap.RangeMaxY - heatmap.RangeMinY);

						int _ib1 = (int)Math.Round(aa * (heatmap.SizeX - 1));
						int _ib2 = (int)Math.Round(bb * (heatmap.SizeY - 1));
						var found = customListSeries.Find(delegate (SeriesBaseXY s) { return s.Tag == heatmap.Tag && s is Band; });

						if (found != null)
							((Band)found).Title.Text = ((Heatmap)heatmap.Tag).Title + " [" + heatmap.GetDataValue(_ib1,_ib2);
					}
			}
			#endregion order based on Intensity Grid

			// X axis AnnotationXY
			rangeAnn.Visible = true;
			rangeAnn.AssignXAxisIndex = nearestSeries.AssignXAxisIndex;
			// The range label is anchored to the minimum of the last Y axis so it sits at the
			// bottom edge of the graph.
			rangeAnn.AssignYAxisIndex = view.YAxes.Count - 1;
			// Set value anchor here to avoid flickering with solid background.
			rangeAnn.TargetAxisValues.SetValues(nearestX, view.YAxes[view.YAxes.Count - 1].Minimum);

			rangeAnn.BorderLineStyle.Color = color;
			rangeAnn.ArrowLineStyle.Color = color;

			// The delegate turns the winning data index into the time span of its bar. The index
			// means different things depending on the kind of series that won.
			bool rangeFound = getSelBarsDel(temporaryIndex, out range, out hasTime, nearestSeries);
			string rng = "no sampling?";
			if (rangeFound)
			{
				// A single instant shows as date and time. Within one day the date is shown once.
				// Spans over several days show both ends in full.
				if (range.Begin == range.End)
				{
					if (hasTime)
						rng = range.End.ToShortDateString() + " " + range.End.ToLongTimeString();
					else
						rng = range.End.ToShortDateString();
				}
				else if (range.Begin.Date == range.End.Date)
				{
					if (hasTime)
						rng = range.Begin.ToShortDateString() + " " + range.Begin.ToLongTimeString() + " - " + range.End.ToLongTimeString();
					else
						rng = range.Begin.ToShortDateString();
				}
				else
				{
					if (hasTime)
						rng = range.Begin.ToShortDateString() + " " + range.Begin.ToLongTimeString() + " - " + range.End.ToShortDateString() + " " + range.End.ToLongTimeString();
					else
						rng = range.Begin.ToShortDateString() + " - " + range.End.ToShortDateString();
				}
			}
			else
			{
				rng = "N / A";
			}

			rangeAnn.Text = rng;


			// Y axis AnnotationXY
			int xaxisificator = view.XAxes.IndexOf(theXAxis);
			int yaxisificator = view.YAxes.IndexOf(theYAxis);

			// The value label is placed on the side where the Y axes are placed.
			double X = view.AxisLayout.YAxisAutoPlacement == YAxisAutoPlacement.PreferRightThenLeft ? theXAxis.Maximum : theXAxis.Minimum;
			valueAnn.Visible = true;
			valueAnn.AssignXAxisIndex = xaxisificator;
			valueAnn.AssignYAxisIndex = yaxisificator;

			// Set value anchor here to avoid flickering with solid background.
			// Now the X Value of the anchor is either the left or right axis.
			valueAnn.TargetAxisValues.SetValues(X, nearestY);
		  
					if(trader.PriceAxisType == AxisType.Percentage && nearestSeries.Tag is SecondarySymbol)
					{
						// Y axis 0 measures percentages against the main symbol's start value.
						// Other axes use the secondary symbol's own start value.
						if (nearestSeries.AssignYAxisIndex == 0) // main symbol
						{
							double start = trader.SymbolStartValue;
							valueAnn.Text = ((nearestY - start) / (start) * 100d).ToString("#,##0.00") + " % ";
						}
						else {
							double start = ((SecondarySymbol)nearestSeries.Tag)._trackingMultiple;

							valueAnn.Text = ((nearestY - start) / (start) * 100d).ToString("#,##0.00") + " % ";
						}
					}
					else
						if (axisMaxValue > 10000 || axisMinValue < -10000)
							valueAnn.Text = nearestY.ToKMB();
						else
							valueAnn.Text = nearestY.ToString(format);

			valueAnn.BorderLineStyle.Color = color;
			valueAnn.ArrowLineStyle.Color = color;
			valueAnn.ChangeOrder(OrderChangeAction.MoveFront);


			// Line cursor
			lineCursor.AssignXAxisIndex = xaxisificator;
			lineCursor.ValueAtXAxis = nearestX;
			lineCursor.Visible = true;

			// Constant line to indicate value
			constantLine.AssignXAxisIndex = xaxisificator;
			constantLine.AssignYAxisIndex = yaxisificator;
			constantLine.Value = nearestY;
			constantLine.Visible = true;
			constantLine.ShowInLegendBox = false;

			// LegendBox
			cursorLegendBox.Visible = nRelevantSerie > 0;
			cursorLegendBox.Position = LegendBoxPositionXY.TopRight;
					// LegendBox
					int padding = 20;
					
						// Near the right edge of the graph the legend box moves to the left of the
						// mouse so it stays inside the chart; otherwise it sits 20 px to the
						// right.
						if (mouseDeviceX >
									view.GetMarginsRect(true).Right -
									cursorLegendBox.Width)
					  padding = -cursorLegendBox.GetRenderedRect().Width - 20;

					cursorLegendBox.Offset.SetValues((int)maxLeftTop.X + padding,
													 (int)maxLeftTop.Y);

			
			// Switching to another nearest series clears the point markers left on the previous
			// one before the new one gets its markers.
			if (nearestSeries != curserSeries)
			{ highlightReset(); }

		  // Points of the nearest line series are shown as a highlight; Ichimoku cloud series are
		  // left as they are.
		  if(nearestSeries is PointLineSeriesBase && !(nearestSeries.Tag is IchimokuCloud))
			((PointLineSeriesBase)nearestSeries).PointsVisible = true;

			curserSeries = nearestSeries;
		}
		else
		  {
			removeCursor();
		  }
		#endregion highlight nearest
		  chart.EndUpdate();
	  }



	  /// <summary> Resets all series that are highlighted due to mouse-over of the data-cursor.</summary>
	  internal void highlightReset()
	  {
		foreach(var series in view.GetAllLineSeries())
		{
		  // Fibonacci arcs and Parabolic SAR keep their points, because those series always show
		  // them.
		  if (series.PointsVisible && !(series.Tag is FibonacciArc) && !(series.Tag is ParabolicSAR))
		  series.PointsVisible = false;
		}
	  }

	  /// <summary> Find the nearest line series. </summary>
	  private bool solveY(double mouseAxisValueX, ElvaRo.WPF.Charting.SeriesXY.LineCollectionData samples, out int index, out double sampleX, out double closestY, out LineCollection theseries)
	  {
		index = -1;
		theseries = null;
		sampleX = 0;
		closestY = 0;
		if (samples == null || samples.XValues.Length == 0)
		  return false;

		double temporaryDistance = double.MaxValue;
		//solve the Y value at a certain X value, with the result of S1
		var sampleXValues = samples.XValues;
		int count = sampleXValues.Length;
		index = -1;
		for (int i = 0; i < count; i++)
		{
		  // Takes the absolute distance between a sample x and the mouse x.
		  var distance = sampleXValues[i] - mouseAxisValueX;
		  if (distance < 0) { distance *= -1; }

		  // The scan stops at the first sample that is farther away than the best one found so
		  // far. This gives the nearest sample only when the x values are sorted; for equal
		  // distances the first index wins.
		  if (distance < temporaryDistance)
		  {
			temporaryDistance = distance;
			index = i;
		  }
		  else if (distance > temporaryDistance)
		  { break; }
		}

		if (index >= 0)
		{
		  sampleX = sampleXValues[index];
		  closestY = samples.YValues[index];
		  theseries = samples.Lines[index];
		  return true;
		}
		return false;
	  }




	  /// <summary> Find the nearest line series. </summary>
	  private bool solveYStock(double mouseAxisValueX, double[] data, out int result)
	  {
		result = -1;

		if (data == null)
		  return false;

		double temporaryDistance = double.MaxValue;
		//solve the Y value at a certain X value, with the result of S1
		var smp = data;
		int count = smp.Length;
		for (int i = 0; i < count; i++)
		{
		  var sampler = smp[i] - mouseAxisValueX;
		  if (sampler < 0) { sampler *= -1; }

		  if (sampler < temporaryDistance)
		  {
			temporaryDistance = sampler;
			result = i;
		  }
		  else if (sampler > temporaryDistance)
		  { break; }
		}

		if (result >= 0)
		{
		  return true;
		}
		return false;
	  }



	  /// <summary> Remove cursor. </summary>
	  internal void removeCursor()
	  {
		chart.BeginUpdate();
		rangeAnn.Visible = false;
		valueAnn.Visible = false;
		lineCursor.Visible = false;
		constantLine.Visible = false;
		cursorLegendBox.Visible = false;
		highlightReset();
		chart.EndUpdate();
	  }


	  /// <summary> Get the color based upon if the series is an Line Series, HighLow of stock series. On top of that the value is set so that is determines 
	  /// if the color is darker or lighter.  </summary>
	  /// <param name="series"></param>
	  /// <param name="green"></param>
	  /// <param name="val"></param>
	  /// <returns></returns>
	  private Color GetColor(SeriesBaseXY series, bool green, double val)
	  {
		var col = Colors.Red;
		if (series is PointLineSeries && series.Tag is RelativeStrengthIndex)
		{
		  col = ((RelativeStrengthIndex)series.Tag).GetColorByValue(val);
		}
		else if (series is PointLineSeries)
		{
		  col = ((PointLineSeries)series).LineStyle.Color;
		}
		else if (series is HighLowSeries)
		{
		  col = ((HighLowSeries)series).LineStyleHigh.Color;
		}
		else if (series is LineCollection && (series.Tag is Volume || series.Tag is MovingAverageConvergenceDivergence || series.Tag is TwoHistogramsAndLine || series.Tag is PercentagePriceOscillator || series.Tag is AwesomeOscillator ||
		  series.Tag is ElderThermometerCustom || series.Tag is RainbowOscillator ||
		  series.Tag is CustomStudy))
		{
		  col = ((LineCollection)series).LineStyle.Color;
		}
		else if (series is StockSeries)
		{
		  var stock = (StockSeries)series;
		  if (green)
		  {
			col = stock.FillUp.Color;
		  }
		  else
		  {
			col = stock.FillDown.Color;
		  }
		}

		// background color
		double lum = ColorRoutines.CalculateLuminance(col);

		// Colors that are too bright are darkened and colors that are too dark are lightened, so
		// the label borders stay visible against the dark label fill.
		const double colorHighLuminance = 0.6;
		const double colorLowLuminance = 0.2;
		if (lum > colorHighLuminance)
		{
		  // too bright; use darker version of same color
		  col = ChartTools.CalcGradient(col, Colors.Black, 30);
		}
		else if (lum < colorLowLuminance)
		{
		  // too dark; use brighter version of same color
		  col = ChartTools.CalcGradient(col, Colors.White, 50);
		}
		return col;
	  }

	  #region create anno object
	  /// <summary> Create a new Annotation XY.</summary>
	  /// <returns></returns>
	  private AnnotationXY makeNewAnnotation()
	  {
		// Each annotation is added to the view here, so the constructor creates both labels
		// exactly once.
		AnnotationXY result = new AnnotationXY(view, view.XAxes[0], view.YAxes[0]);
		result.Style = AnnotationStyle.RectangleWithArrow;
		result.Sizing = AnnotationXYSizing.Automatic;
		result.CornerRoundRadius = 4;
		result.Shadow.Visible = false;
		result.BorderLineStyle.Color = boundsColor;
		result.BorderLineStyle.Width = 1.5f;
		result.Fill.GradientFill = GradientFill.Solid;
		result.TargetCoordinateSystem = AnnotationTargetCoordinates.AxisValues;
		result.LocationCoordinateSystem = CoordinateSystem.RelativeCoordinatesToTarget;
		// The offset of 10 places the label below its target. The value label overrides it with a
		// horizontal offset.
		result.LocationRelativeOffset.SetValues(0d, 10d);
		result.ClipInsideGraph = false;
		result.AllowUserInteraction = false;
		result.RenderBehindAxes = false;
		result.AutoSizePadding = 4;
		result.TextStyle.MultiLineTextHorizontalAlign = AlignmentHorizontal.Center;
		result.Fill.Color = Color.FromArgb(210, 0, 0, 50);
		result.ArrowLineStyle.Color = boundsColor;
		result.TextStyle.Font.Family = view.XAxes[0].LabelsFont.Family;
		result.TextStyle.Font.Size = view.XAxes[0].LabelsFont.Size;
		result.TextStyle.Color = textColor;
		result.ArrowLineStyle.Width = 6;
		result.ArrowStyleBegin = ArrowStyle.Arrow;
		view.Annotations.Add(result);
		return result;
	  }
	  #endregion

	  /// <summary> Change the visible color of the Data cursor of a LightningTrader. </summary>
	  /// <param name="Fill"></param>
	  /// <param name="TextColor"></param>
	  /// <param name="cross"></param>
	  /// <param name="PointCircle"></param>
	  internal void changeObject(Color Fill, Color TextColor, Color cross, Color PointCircle)
	  {
		chart.BeginUpdate();
		rangeAnn.Fill.Color = Fill;
		valueAnn.Fill.Color = Fill;
		lineCursor.LineStyle.Color = cross;
		constantLine.LineStyle.Color = cross;
		rangeAnn.TextStyle.Color =TextColor;
		valueAnn.TextStyle.Color= TextColor;
		lineCursor.TrackPoint.BorderColor = PointCircle;
		// Redraws the cursor right away so the new colors show without a mouse move.
		updateCursor();
		chart.EndUpdate();
	  }
	  #endregion private
	}
}
