/*
 * Measures, places and draws the automatic titles of the XY series, one Y axis at a time, and
 * registers each title with the view's auto label locator as an obstacle. For each visible series
 * it picks the title object by concrete type and chooses a placement degree: fixed to data point,
 * soft, moderate or manual. It then computes anchor coordinates, measures the text with a font
 * scaled to 0.9, and stores an integer bounding rectangle in the title. Titles drawn here are
 * collected into one of three lists: global, limited to graph margins, or limited to the stack
 * segment. After all axes are processed, each list is rendered under its own rendering bounds,
 * which are restored afterwards. Titles of hidden series are still added as obstacle rectangles.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using WMF = System.Windows.Media;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Chart control.
	/// </summary>
	public sealed partial class LightningChart : UserControl
	{
		/// <summary>
		/// Measure and locate automatic series titles
		/// </summary>
		private void LocateSeriesTitles()
		{
			// valueAlignX and valueAlignY are assigned only inside the manual-placement branches,
			// just before they are combined into titleCoords.
			float valueAlignY;
			float valueAlignX;
			// The alignments and titleCoords are declared outside both loops, so they keep the
			// previous series' values unless a branch below assigns them again.
			Alignment horizTextAlignment = Alignment.Center;
			Alignment vertTextAlignment = Alignment.Center;
			PointFloat titleCoords = new PointFloat(0, 0);
			// Title text elements are split by how they are clipped at the end: global (current
			// bounds), local (graph margins) and local stacks (the owner axis segment).
			List<GraphicElement> listTitleElemsGlobal = new List<GraphicElement>();
			List<GraphicElement> listTitleElemsLocal = new List<GraphicElement>();
			List<GraphicElement> listTitleElemsLocalStacks = new List<GraphicElement>();
			// listTitleElemsCurrent only points at one of the three lists and starts at the global
			// one; each branch that adds elements retargets it first.
			List<GraphicElement> listTitleElemsCurrent = listTitleElemsGlobal;

			if (m_viewXY.m_listYAxes == null)
				return;

			foreach (AxisY axisY in m_viewXY.m_listYAxes)
			{
				IList<SeriesBaseXY> listSeries = m_viewXY.GetSeriesOfAxisY(axisY);

				float graphTop;
				float graphHeight;
				// graphTop and graphHeight bound this Y axis' segment of the graph and are used
				// for vertical alignment, value-to-coordinate mapping and stack clipping.
				axisY.GetGraphSegmentTopAndHeight(out graphTop, out graphHeight);

				foreach (SeriesBaseXY series in listSeries)
				{
					BorderedFilledTitle title = null;
					bool bTitleConstraint = true;
					if (series.m_bVisible)
					{
						#region determine axis
						// Axes are assigned lazily, so the validity checks below run against axes
						// that are certain to be set.
						if (!series.AreAxesAssigned(this.m_viewXY))
						{
							series.AssignAxes(this.m_viewXY);
						}
						#endregion

						// A series whose X or Y axis cannot be resolved aborts the whole pass with
						// a ChartException instead of skipping the series.
						if (!this.m_viewXY.HasValidXAxis(series))
							throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Unable to define X-axis for a series.", false);
						if (!this.m_viewXY.HasValidYAxis(series))
							throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Unable to define Y-axis for a series.", false);

						bool isPolygonSeries = false;
						AutoLabelPlacementDegree titlePlacement = AutoLabelPlacementDegree.None;

						CachedFont font1;
						RectangleRD textRectCopy;
						GraphicElement titleElem;
						PointFloat finalTitleOrigin;
						RectangleRD rdCalcedTitleRekt;

						// These six series types all carry a SeriesTitle in m_title and share one
						// placement path; PolygonSeries, ConstantLine and Band are handled
						// separately below.
						if (series is PointLineSeriesBase ||
							series is BarSeries ||
							series is StockSeries ||
							series is IntensitySeriesBase ||
							series is LineCollection ||
							series is BlockSeriesBase)
						{
							SeriesTitle goToChoice = null; // Concrete title object of the series

							if (series is PointLineSeriesBase)
								goToChoice = (series as PointLineSeriesBase).m_title;
							else if (series is BarSeries)
								goToChoice = (series as BarSeries).m_title;
							else if (series is StockSeries)
								goToChoice = (series as StockSeries).m_title;
							else if (series is IntensitySeriesBase)
								goToChoice = (series as IntensitySeriesBase).m_title;
							else if (series is LineCollection)
								goToChoice = (series as LineCollection).m_title;
							else if (series is BlockSeriesBase)
								goToChoice = (series as BlockSeriesBase).m_title;

							// Stack-segment limiting takes precedence over the title's own margin
							// limit when choosing the target list.
							if (series.m_bLimitYToStackSegment)
							{
								listTitleElemsCurrent = listTitleElemsLocalStacks;
							}
							else if (goToChoice.m_bLimitInsideGraphMargins)
							{
								listTitleElemsCurrent = listTitleElemsLocal;
							}
							else
							{
								listTitleElemsCurrent = listTitleElemsGlobal;
							}

							// An invisible title on a point-line, line collection or block series
							// is still located against title obstacles when auto placement is
							// enabled; other types, or a disabled locator, simply skip the series.
							if (!goToChoice.m_bVisible)
							{
								if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement == false)
									continue;

								if (series is PointLineSeriesBase)
									m_viewXY.m_autoLabelLocator.LocateTitleUsingTitleObstaclesOnly(series as PointLineSeriesBase);
								else if (series is LineCollection)
									m_viewXY.m_autoLabelLocator.LocateTitleUsingTitleObstaclesOnly(series as LineCollection);
								else if (series is BlockSeriesBase)
									m_viewXY.m_autoLabelLocator.LocateTitleUsingTitleObstaclesOnly(series as BlockSeriesBase);
								continue;
							}
							title = goToChoice;

							// Placement rules: exact data point placement wins; otherwise auto
							// placement needs the locator switch on, and then lock gives Soft and
							// no lock gives Moderate. Example: exact false, locator on, auto true,
							// lock true gives Soft.
							if (goToChoice.m_bExactDataPointPlacement == true)
							{
								titlePlacement = AutoLabelPlacementDegree.FixedToDataPoint;
							}
							else if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
							{
								if (goToChoice.m_bAutoPlacement == true)
								{
									if (goToChoice.m_bLockAutoPosition == true)
									{
										titlePlacement = AutoLabelPlacementDegree.Soft;
									}
									else
									{
										titlePlacement = AutoLabelPlacementDegree.Moderate;
									}
								}
								else
								{
									titlePlacement = AutoLabelPlacementDegree.Manual;
								}
							}
							else
							{
								titlePlacement = AutoLabelPlacementDegree.Manual;
							}

							// Only manual placement computes an anchor from the alignment enums
							// here; the other degrees get their coordinates further down.
							if (titlePlacement == AutoLabelPlacementDegree.Manual)
							{
								// With an outer border, the anchor is moved inward by the border
								// width so the border stays inside the margins.
								bool b = goToChoice.m_border.m_style == BorderType.Outer;
								float borderWidth = (float)goToChoice.m_border.m_dWidth;
								bTitleConstraint = goToChoice.m_bLimitInsideGraphMargins;
								valueAlignY = 0;
								valueAlignX = 0;

								#region Calculate title horizontal component

								if (goToChoice.m_enumHorizAlign == AlignmentHorizontal.Left)
								{
									// Left anchor is one pixel inside the left margin; horizontal
									// text alignment is set to Far.
									valueAlignX = this.m_viewXY.m_iMarginLeft + 1;
									if (b)
										valueAlignX += borderWidth;
									horizTextAlignment = Alignment.Far;
								}
								else if (goToChoice.m_enumHorizAlign == AlignmentHorizontal.Center)
								{ // Center
									// Center anchor is the midpoint between the margins; e.g. left
									// margin 50, lmtct 650, right margin 20 gives (50 + 650 - 20)
									// / 2 = 340.
									valueAlignX = (this.m_viewXY.m_iMarginLeft + lmtct - this.m_viewXY.m_iMarginRight) / 2;
									horizTextAlignment = Alignment.Center;
								}
								else
								{ // Right
									// Right anchor is one pixel inside lmtct minus the right
									// margin, with text alignment Near.
									valueAlignX = lmtct - this.m_viewXY.m_iMarginRight - 1;
									if (b)
										valueAlignX -= borderWidth;
									horizTextAlignment = Alignment.Near;
								}
								#endregion

								#region Calculate title vertical component

								if (goToChoice.m_enumVertAlign == AlignmentVertical.Top)
								{
									// Vertical alignment uses this axis' segment, not the whole
									// graph, so titles follow stacked Y axes.
									valueAlignY = graphTop;
									if (b)
										valueAlignY += borderWidth;
									vertTextAlignment = Alignment.Far;
								}
								else if (goToChoice.m_enumVertAlign == AlignmentVertical.Center)
								{
									if (!(series is PolygonSeries && goToChoice.m_enumHorizAlign == AlignmentHorizontal.Center))
									{
										// Midpoint of the segment; e.g. top 100 and height 300
										// give (100 + 100 + 300) / 2 = 250.
										valueAlignY = (graphTop + graphTop + graphHeight) / 2f;
									}
									vertTextAlignment = Alignment.Center;
								}
								else
								{ // Bottom
									valueAlignY = graphTop + graphHeight;
									if (b)
										valueAlignY -= borderWidth;
									vertTextAlignment = Alignment.Near;
								}
								#endregion

								// Apply x-distance and y-distance selected by user.
								valueAlignX += goToChoice.m_offset.m_iX;
								// User offsets are added after the alignment and border
								// adjustments, so they shift the final anchor.
								valueAlignY += goToChoice.m_offset.m_iY;

								titleCoords = new PointFloat(valueAlignX, valueAlignY);
							}
						}
						else if (series is PolygonSeries)
						{
							// isPolygonSeries stops the title from being drawn or listed in this
							// method; only its bounding rectangle is computed.
							isPolygonSeries = true;
							titlePlacement = AutoLabelPlacementDegree.None;

							PolygonSeriesTitle polyTitle = (series as PolygonSeries).m_title;
							if (!polyTitle.m_bVisible)
								continue;
							title = polyTitle;
							if (polyTitle.m_bExactDataPointPlacement == true)
							{
								titlePlacement = AutoLabelPlacementDegree.FixedToDataPoint;
							}
							else if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
							{
								if (polyTitle.m_bAutoPlacement == true)
								{
									if (polyTitle.m_bLockAutoPosition == true)
									{
										titlePlacement = AutoLabelPlacementDegree.Soft;
									}
									else
									{
										titlePlacement = AutoLabelPlacementDegree.Moderate;
									}
								}
								else
								{
									titlePlacement = AutoLabelPlacementDegree.Manual;
								}
							}
							else
							{
								titlePlacement = AutoLabelPlacementDegree.Manual;
							}
						}
						else if (series is ConstantLine)
						{
							ConstantLine constantLine = series as ConstantLine;

							SeriesTitle constantLineTitle = constantLine.m_title;
							if (!constantLineTitle.m_bVisible)
								continue;

							// Same list selection as above: stack segment first, then margin
							// limit, otherwise global.
							if (series.m_bLimitYToStackSegment)
							{
								listTitleElemsCurrent = listTitleElemsLocalStacks;
							}
							else if (constantLineTitle.m_bLimitInsideGraphMargins)
							{
								listTitleElemsCurrent = listTitleElemsLocal;
							}
							else
							{
								listTitleElemsCurrent = listTitleElemsGlobal;
							}

							title = constantLineTitle;
							// bTitleConstraint is passed to RenderTitle together with the graph
							// rectangle.
							bTitleConstraint = constantLineTitle.m_bLimitInsideGraphMargins;
							if (constantLineTitle.m_bExactDataPointPlacement == true)
							{
								titlePlacement = AutoLabelPlacementDegree.FixedToDataPoint;
							}
							else if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
							{
								if (constantLineTitle.m_bAutoPlacement == true)
								{
									if (constantLineTitle.m_bLockAutoPosition == true)
									{
										titlePlacement = AutoLabelPlacementDegree.Soft;
									}
									else
									{
										titlePlacement = AutoLabelPlacementDegree.Moderate;
									}
								}
								else
								{
									titlePlacement = AutoLabelPlacementDegree.Manual;
								}
							}
							else
							{
								titlePlacement = AutoLabelPlacementDegree.Manual;
							}

							if (titlePlacement == AutoLabelPlacementDegree.Manual)
							{
								if (constantLineTitle.m_enumHorizAlign == AlignmentHorizontal.Left)
								{
									valueAlignX = this.m_viewXY.m_iMarginLeft + 1;
									if (constantLineTitle.m_border.m_style == BorderType.Outer)
										valueAlignX += (float)constantLineTitle.m_border.m_dWidth;
									horizTextAlignment = Alignment.Far;
								}
								else if (constantLineTitle.m_enumHorizAlign == AlignmentHorizontal.Center)
								{
									valueAlignX = (this.m_viewXY.m_iMarginLeft + lmtct - this.m_viewXY.m_iMarginRight) / 2;
									horizTextAlignment = Alignment.Center;
								}
								else
								{
									valueAlignX = lmtct - this.m_viewXY.m_iMarginRight - 1;
									if (constantLineTitle.m_border.m_style == BorderType.Outer)
										valueAlignX -= (float)constantLineTitle.m_border.m_dWidth;
									horizTextAlignment = Alignment.Near;
								}
								// The Y anchor is the constant value mapped through the Y axis
								// into this segment, clamped to the float range so that extreme
								// values stay representable.
								valueAlignY = (float)MathRoutines.LimitToFloatRange(constantLine.m_axisY.ValueToCoord(constantLine.m_dValue, graphTop, graphHeight));
								// Unlike the shared branch, Top maps to Near and Bottom maps to
								// Far here, with the border shifting the anchor away from the
								// line.
								if (constantLineTitle.m_enumVertAlign == AlignmentVertical.Top)
								{
									vertTextAlignment = Alignment.Near;
									if (constantLineTitle.m_border.m_style == BorderType.Outer)
										valueAlignY += (float)constantLineTitle.m_border.m_dWidth;
								}
								else if (constantLineTitle.m_enumVertAlign == AlignmentVertical.Center)
								{
									vertTextAlignment = Alignment.Center;
								}
								else
								{
									vertTextAlignment = Alignment.Far;
									if (constantLineTitle.m_border.m_style == BorderType.Outer)
										valueAlignY -= (float)constantLineTitle.m_border.m_dWidth;
								}

								// For stack-limited lines, the title is skipped if its anchor lies
								// more than half a title height outside the segment. E.g. top 100,
								// height 200 and title height 20 accept Y from 90 to 310, so Y =
								// 320 is skipped. The size is measured only if it is still empty.
								if (constantLine.m_bLimitYToStackSegment)
								{
									CachedFont font = title.m_font;
									if (title.m_szTitle == RectangleRD.Empty)
										title.m_szTitle = lmtgt(title.m_strTitleText, font);
									float halfHeight = title.m_szTitle.Height / 2f;
									if (valueAlignY < graphTop - halfHeight
									 || graphTop + graphHeight + halfHeight < valueAlignY)
										continue;
								}

								// Apply x-distance and y-distance selected by user.
								valueAlignX += constantLineTitle.m_offset.m_iX;
								valueAlignY += constantLineTitle.m_offset.m_iY;

								titleCoords = new PointFloat(valueAlignX, valueAlignY);
							}
						}
						else if (series is Band)
						{
							// Band titles follow the polygon path: a placement degree is chosen,
							// but the title is not drawn here.
							isPolygonSeries = true;
							SeriesTitle bandTitle = (series as Band).m_title;
							if (!bandTitle.m_bVisible)
								continue;
							title = bandTitle;
							if (bandTitle.m_bExactDataPointPlacement == true)
							{
								titlePlacement = AutoLabelPlacementDegree.FixedToDataPoint;
							}
							else if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
							{
								if (bandTitle.m_bAutoPlacement == true)
								{
									if (bandTitle.m_bLockAutoPosition == true)
									{
										titlePlacement = AutoLabelPlacementDegree.Soft;
									}
									else
									{
										titlePlacement = AutoLabelPlacementDegree.Moderate;
									}
								}
								else
								{
									titlePlacement = AutoLabelPlacementDegree.Manual;
								}
							}
							else
							{
								titlePlacement = AutoLabelPlacementDegree.Manual;
							}
						}

						// Series of any other type leave title null and are skipped.
						if (title == null)
							continue;
						if (title.m_bVisible == false)
							continue;

						// Titles fixed to a data point reserve their area as an obstacle, and
						// line-type series are then located against the title obstacles.
						if (titlePlacement == AutoLabelPlacementDegree.FixedToDataPoint && m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
						{
							// Add obstacle area, to be used in the calculation for colliding with titles.
							m_viewXY.m_autoLabelLocator.AddObstacleRect(title);

							if (series is PointLineSeriesBase)
								m_viewXY.m_autoLabelLocator.LocateTitleUsingTitleObstaclesOnly(series as PointLineSeriesBase);
							else if (series is LineCollection)
								m_viewXY.m_autoLabelLocator.LocateTitleUsingTitleObstaclesOnly(series as LineCollection);
							else if (series is BlockSeriesBase)
								m_viewXY.m_autoLabelLocator.LocateTitleUsingTitleObstaclesOnly(series as BlockSeriesBase);
						}

						// Use a font size that is somewhat smaller than the one to be drawn.
						font1 = new CachedFont(title.m_font, title.m_font.dSizeInPixelsF * 0.9f);
						// The stored size is saved because m_szTitle is temporarily replaced by
						// the measurement with the 0.9-scaled font and restored after drawing.
						textRectCopy = title.m_szTitle;
						title.m_szTitle = lmtgt(title.m_strTitleText, font1);

						if (titlePlacement == AutoLabelPlacementDegree.FixedToDataPoint)
						{
							// CalculateFixedTitlePosition may also change both alignments through
							// ref; Soft maps the stored data point to truncated pixel coordinates
							// and centers the text on it.
							titleCoords = CalculateFixedTitlePosition(title, ref vertTextAlignment, ref horizTextAlignment);
						}
						else if (titlePlacement == AutoLabelPlacementDegree.Soft)
						{
							titleCoords.X = (int)series.m_axisX.ValueToCoord(title.m_dataPoint.X, false, null);
							titleCoords.Y = (int)series.m_axisY.ValueToCoord(title.m_dataPoint.Y, graphTop, graphHeight);

							horizTextAlignment = Alignment.Center;
							vertTextAlignment = Alignment.Center;
						}

						// m_szTitle is passed by ref, so the element works with the reduced-font
						// measurement taken above.
						titleElem = new GraphicElement(
							series,
							title,
							title.m_strTitleText,
							titleCoords,
							font1,
							title.m_textfill,
							(RendererAlignment)horizTextAlignment,
							(RendererAlignment)vertTextAlignment,
							title.m_dAngle, ref title.m_szTitle, false);

						titleElem.m_szEstimatedTextRect = lmtgt(title.m_strTitleText, font1);
						// The bounding rectangle is centered on the element origin; e.g. origin
						// (300, 150) and size 80 x 20 give left 260, top 140.
						finalTitleOrigin = GetGraphicElementOrigin(titleElem, lmtgt);

						rdCalcedTitleRekt = new RectangleRD(finalTitleOrigin.X - (title.m_szTitle.Width / 2f),
							finalTitleOrigin.Y - (title.m_szTitle.Height / 2f),
							title.m_szTitle.Width,
							title.m_szTitle.Height);

						// m_rekt stores the same rectangle with each component truncated to an
						// integer.
						title.m_rekt = new RectangleRD((int)rdCalcedTitleRekt.Left,
							(int)rdCalcedTitleRekt.Top,
							(int)rdCalcedTitleRekt.Width,
							(int)rdCalcedTitleRekt.Height);

						RectangleRD oldRect;

						// Only non-polygon titles that are not placed moderately are drawn and
						// listed; for the rest only m_rekt is kept.
						if (!isPolygonSeries && titlePlacement != AutoLabelPlacementDegree.Moderate)
						{
							// For stack-limited series, the rendering bounds are narrowed to this
							// segment vertically while the title box is drawn, then restored
							// below.
							oldRect = lmtlq.GetRenderingBounds();
							if (series.m_bLimitYToStackSegment)
							{
								// Rendering bounds must respect the current graph segment
								lmtlq.SetRenderingBounds(new RectangleRD(oldRect.X, graphTop, oldRect.Width, graphHeight));
							}

							// Draws the title's fill and border box centered on the computed
							// rectangle; the text itself is rendered later from the lists.
							RenderTitle(rdCalcedTitleRekt,
								new PointFloat(0.5f, 0.5f),
								title.m_fill,
								bTitleConstraint,
								m_viewXY.m_rectangleGraph,
								title.m_dAngle,
								title.m_border.m_style.ToBorderRendererEnum(),
								(float)title.m_border.m_dWidth,
								title.m_border.m_colFill,
								title.m_border.m_colOutline);

							// A focused, highlightable title gets a highlight fill on its text
							// element only.
							if (title == m_viewXY.m_focusTracker.m_focusedObject && title.m_mouseHighlight != ChartElementMouseHighlighting.None)
								titleElem.m_colFill = GetMouseHighlightTitleFillColor(title);

							if (series.m_bLimitYToStackSegment)
							{
								lmtlq.SetRenderingBounds(oldRect);
							}

							// Shadow elements are added ahead of the title element in the same
							// list.
							listTitleElemsCurrent.AddRange(title.m_shadow.FindTitleShadowElements(titleElem));
							listTitleElemsCurrent.Add(titleElem);
						}
						else // Compute the bounding rectangle only, no need to store it in a list
						{
							// A null element also means no obstacle rectangle is added at the end
							// of this iteration.
							titleElem = null;
						}

						// Restores the size measured with the full font, undoing the temporary
						// 0.9-scale measurement.
						title.m_szTitle = textRectCopy;

						TwoDObstacle obstacle = null;
						// titleRect copies m_rekt and is passed by ref when a new custom obstacle
						// is created.
						RectangleRD titleRect = new RectangleRD(title.m_rekt.Location, title.m_rekt.Size);

						if (series is PointLineSeriesBase ||
							series is BarSeries ||
							series is StockSeries ||
							series is IntensitySeriesBase ||
							series is LineCollection ||
							series is BlockSeriesBase)
						{
							SeriesTitle goToChoice = null; // Concrete title object of the series

							if (series is PointLineSeriesBase)
								goToChoice = (series as PointLineSeriesBase).m_title;
							else if (series is BarSeries)
								goToChoice = (series as BarSeries).m_title;
							else if (series is StockSeries)
								goToChoice = (series as StockSeries).m_title;
							else if (series is IntensitySeriesBase)
								goToChoice = (series as IntensitySeriesBase).m_title;
							else if (series is LineCollection)
								goToChoice = (series as LineCollection).m_title;
							else if (series is BlockSeriesBase)
								goToChoice = (series as BlockSeriesBase).m_title;

							// Moderate and Soft titles keep one custom obstacle per title. It is
							// created on first use and refreshed on later passes with the current
							// font, text, angle and fill.
							if (titlePlacement == AutoLabelPlacementDegree.Moderate || titlePlacement == AutoLabelPlacementDegree.Soft)
							{
								if (goToChoice.m_customObstacles == null)
								{
									goToChoice.m_customObstacles = new TwoDObstacle(new GraphicElement(
										series,
										goToChoice,
										goToChoice.m_strTitleText,
										default(PointFloat),
										font1,
										goToChoice.m_textfill,
										RendererAlignment.Center,
										RendererAlignment.Center,
										goToChoice.m_dAngle,
										ref titleRect,
										false));
								}
								else
								{
									goToChoice.m_customObstacles.m_goesTo.m_colFill = goToChoice.m_textfill;
									goToChoice.m_customObstacles.m_goesTo.m_dAngle = goToChoice.m_dAngle;
									goToChoice.m_customObstacles.m_goesTo.m_font = font1;
									goToChoice.m_customObstacles.m_goesTo.m_owner = series;
									goToChoice.m_customObstacles.m_goesTo.m_strTitleText = goToChoice.m_strTitleText;
									goToChoice.m_customObstacles.m_goesTo.m_title = goToChoice;

									if (!goToChoice.m_bLockAutoPosition)
									{
										// An unlocked title has its stored point reset to NaN and
										// its title obstacle list cleared, while a locked title
										// keeps both.
										goToChoice.m_customObstacles.m_point = new PointDouble2D(double.NaN, double.NaN);
										goToChoice.m_customObstacles.m_titleObstacles = null;
									}
								}
								obstacle = goToChoice.m_customObstacles;
							}
						}
						else if (series is ConstantLine)
						{
							SeriesTitle constantLineTitle = (series as ConstantLine).m_title;

							if (titlePlacement == AutoLabelPlacementDegree.Moderate || titlePlacement == AutoLabelPlacementDegree.Soft)
							{
								if (constantLineTitle.m_customObstacles == null)
								{
									constantLineTitle.m_customObstacles = new TwoDObstacle(new GraphicElement(
										series,
										constantLineTitle,
										constantLineTitle.m_strTitleText,
										default(PointFloat),
										font1,
										constantLineTitle.m_textfill,
										RendererAlignment.Center,
										RendererAlignment.Center,
										constantLineTitle.m_dAngle,
										ref titleRect,
										false));
								}
								else
								{
									constantLineTitle.m_customObstacles.m_goesTo.m_colFill = constantLineTitle.m_textfill;
									constantLineTitle.m_customObstacles.m_goesTo.m_dAngle = constantLineTitle.m_dAngle;
									constantLineTitle.m_customObstacles.m_goesTo.m_font = font1;
									constantLineTitle.m_customObstacles.m_goesTo.m_owner = series;
									constantLineTitle.m_customObstacles.m_goesTo.m_strTitleText = constantLineTitle.m_strTitleText;
									constantLineTitle.m_customObstacles.m_goesTo.m_title = constantLineTitle;

									if (!constantLineTitle.m_bLockAutoPosition)
									{
										constantLineTitle.m_customObstacles.m_point = new PointDouble2D(double.NaN, double.NaN);
										constantLineTitle.m_customObstacles.m_titleObstacles = null;
									}
								}
								obstacle = constantLineTitle.m_customObstacles;
							}
						}

						// Moderate titles are given to the locator as soft obstacles; every other
						// placement that drew an element adds that element's rectangle as a fixed
						// obstacle.
						if (titlePlacement == AutoLabelPlacementDegree.Moderate)
						{
							if (obstacle != null)
								m_viewXY.m_autoLabelLocator.AddSoftObstacle(obstacle);
						}
						else
						{
							if (titleElem != null)
								m_viewXY.m_autoLabelLocator.AddObstacleRect(titleElem);
						}
					}
					else // series not visible
					{
						// Add obstacle area, to be used in the calculation for colliding with titles.
						BorderedFilledTitle hideTitle = null;
						// A hidden series' title still occupies space for collision purposes, so
						// it is added as an obstacle rectangle whenever the type is recognized.
						if (series is PointLineSeriesBase)
							hideTitle = (series as PointLineSeriesBase).m_title;
						else if (series is BarSeries)
							hideTitle = (series as BarSeries).m_title;
						else if (series is StockSeries)
							hideTitle = (series as StockSeries).m_title;
						else if (series is IntensitySeriesBase)
							hideTitle = (series as IntensitySeriesBase).m_title;
						else if (series is ConstantLine)
							hideTitle = (series as ConstantLine).m_title;
						else if (series is Band)
							hideTitle = (series as Band).m_title;
						else if (series is PolygonSeries)
							hideTitle = (series as PolygonSeries).m_title;
						else if (series is LineCollection)
							hideTitle = (series as LineCollection).m_title;
						else if (series is BlockSeriesBase)
							hideTitle = (series as BlockSeriesBase).m_title;

						if (hideTitle != null)
							m_viewXY.m_autoLabelLocator.AddObstacleRect(hideTitle);
					}
				} // for y-axis list of all series
			}

			// Global titles render under whatever bounds are current, so they are not clipped to
			// the graph.
			if (listTitleElemsGlobal.Count > 0)
				lmtlq.RenderLocalNonStacked(listTitleElemsGlobal);

			if (listTitleElemsLocalStacks.Count > 0)
			{
				RectangleRD saveRect = lmtlq.GetRenderingBounds();
				// Each stacked element is clipped to its owner's Y-axis segment, spanning the
				// graph rectangle horizontally.
				foreach (GraphicElement elem in listTitleElemsLocalStacks)
				{
					SeriesBaseXY ownerSeries = elem.m_owner as SeriesBaseXY;
					if (ownerSeries != null)
					{
						float segmentTop = m_viewXY.m_iMarginTop;
						// Default segment without an axis: from the top margin down to lmtcs minus
						// the bottom margin.
						float segmentHeight = lmtcs - segmentTop - m_viewXY.m_iMarginBottom;
						if (ownerSeries.m_axisY != null)
							ownerSeries.m_axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);

						lmtlq.SetRenderingBounds(new RectangleRD(m_viewXY.m_rectangleGraph.X, segmentTop, m_viewXY.m_rectangleGraph.Width, segmentHeight));
						lmtlq.RenderTitleText(elem.m_strTitleText, elem.m_position, elem.m_pivotPoint, elem.m_horizAlignment, elem.m_vertAlignment,
							elem.m_font, elem.m_colFill, elem.m_dAngle, ref elem.m_szEstimatedTextRect);
					}
				}
				// Restores the bounds saved before the stacked loop so later rendering is
				// unaffected.
				lmtlq.SetRenderingBounds(saveRect);
			}

			if (listTitleElemsLocal.Count > 0)
			{
				RectangleRD storedRect = lmtlq.GetRenderingBounds();
				// Local titles are clipped to the graph margins rectangle, and the previous bounds
				// are put back afterwards.
				lmtlq.SetRenderingBounds(m_viewXY.m_rectangleGraphMargins);
				lmtlq.RenderLocalNonStacked(listTitleElemsLocal);
				lmtlq.SetRenderingBounds(storedRect);
			}
		}
	}
}
