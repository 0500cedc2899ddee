/*
 * Draws the titles of the visible XY series and registers them with the view's automatic label
 * locator. For each Y axis it takes the series bound to that axis and the axis's graph segment.
 * For each series it resolves the title and a positioning mode (user, automatic, locked automatic
 * or non-automatic), builds an anchor point for non-automatic titles from margins, alignment and
 * offset, and measures the text. Titles drawn here are sorted into three lists by their clipping
 * rule and drawn at the end, while automatically placed titles go to the locator. Title objects
 * keep state between calls: their measured rectangle, their actual rectangle and a cached analysis
 * entry for the locator.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using Microsoft.Win32;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Resources;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Types;
using ElvaRo.WinForms.Charting.UI;
using ElvaRo.WinForms.Charting.UI.Dialogs;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.Views2D;

namespace ElvaRo.WinForms.Charting
{
	public sealed partial class LightningChart : UserControl, IChartNode
	{
		/// <summary>
		/// Walks every Y axis and its series, resolves each title's mode and anchor, and fills the
		/// three title lists that the tail of the method draws. It throws ChartException when a
		/// visible series has no valid X or Y axis index.
		/// </summary>
		private void AutoplaceSeriesTitles()
		{
			PointFloat pt = new PointFloat(0, 0);	// Anchor point of the series title.
			Alignment enumVAlignForUse = Alignment.Center;
			Alignment enumHAlignForUse = Alignment.Center;
			PointFloat ptFinal = new PointFloat(0, 0);
			// Titles that are not limited in any way; they are drawn with whatever clip is current
			// at the end.
			List<TextDrawing> listTitleInfos = new List<TextDrawing>();
			// Titles that are clipped to m_recGraphBounds when drawn.
			List<TextDrawing> listTitleInfosLimitedToGraphMargins = new List<TextDrawing>();
			// Titles that are clipped, one by one, to the graph segment of their own Y axis when
			// drawn.
			List<TextDrawing> listTitleInfosLimitedToStackSegment = new List<TextDrawing>();
			// Points at one of the three lists above and is reassigned per series. Polygon and
			// band branches do not reassign it, so for them it keeps its last value.
			List<TextDrawing> listTitleInfosToUse = listTitleInfos;
			float yGraphTop, yGraphHeight;
			// Passed to DrawRectangle when the title's filling is drawn.
			bool bAllowTitleOutOfGraphMargins;

			// A null axis list skips all title work, but the three lists are still checked below;
			// being empty, nothing is drawn.
			if(m_viewXY.m_listYAxes != null)
			{
				foreach(AxisY axisY in m_viewXY.m_listYAxes)
				{
					// Only series bound to this Y axis are visited here, and the segment top and
					// height are fetched once per axis for all of them.
					IList<SeriesBaseXY> seriesList = m_viewXY.GetSeriesOfAxisY(axisY);
					axisY.GetGraphSegmentTopAndHeight(out yGraphTop, out yGraphHeight);
				
					foreach(SeriesBaseXY seriesXY in seriesList)
					{
						BorderedFilledTitle title = null;
						// Reset per series; only the non-automatic series-title branch and the
						// constant-line branch set it from the title.
						bAllowTitleOutOfGraphMargins = true;

						// A hidden series draws nothing, but the locator must drop any space its
						// title was holding, so the title is looked up by type (first matching
						// type wins) and released.
						if(!seriesXY.m_bVisible)
						{
							BorderedFilledTitle otherTitle = null;
							if((seriesXY as PointLineSeriesBase) != null)
							{
								otherTitle = ((PointLineSeriesBase)seriesXY).m_title;
							}
							else if((seriesXY as BarSeries) != null) 
							{
								otherTitle = ((BarSeries)seriesXY).m_title;
							}
							else if((seriesXY as StockSeries) != null) 
							{
								otherTitle = ((StockSeries)seriesXY).m_title;
							}
							else if((seriesXY as IntensitySeriesBase) != null) 
							{
								otherTitle = ((IntensitySeriesBase)seriesXY).m_title;
							}
							else if((seriesXY as ConstantLine) != null) 
							{
								otherTitle = ((seriesXY as ConstantLine).m_title);
							}
							else if((seriesXY as Band) != null) 
							{
								otherTitle = ((seriesXY as Band).m_title);
							}
							else if((seriesXY as PolygonSeries) != null) 
							{
								otherTitle = ((seriesXY as PolygonSeries).m_title);
							}
							else if((seriesXY as LineCollection) != null) 
							{
								otherTitle = ((seriesXY as LineCollection).m_title);
							}
							else if((seriesXY as BlockSeriesBase) != null) 
							{
								otherTitle = ((seriesXY as BlockSeriesBase).m_title);
							}
							
							if(otherTitle != null)
							{
								m_viewXY.m_autoLabelLocator.ReleaseIntersecting(otherTitle);
							}
							continue;
						}
						// Indices of invisible axes are filled in automatically when they are not
						// all defined. This runs before the axis index checks below.
						if(!seriesXY.CheckIndicesOfInvisibleAxesDefined(m_viewXY))
						{
							seriesXY.SetIndicesOfInvisibleAxesAuto(m_viewXY);
						}
						// A visible series with an X or Y axis index the view rejects stops the
						// whole pass with an exception, so no titles are drawn for that frame.
						if(!m_viewXY.CheckAxisXIndex(seriesXY))
							throw new ChartException(this, MessageType.InvalidAxisIndexForSeries,
								CoreResCHT.GetString(CoreResID.GEN_axis_index_is_invalid_for_series_no_horizontal_axis_is_definit),false);
						if(!m_viewXY.CheckAxisYIndex(seriesXY))
							throw new ChartException(this, MessageType.InvalidAxisIndexForSeries,
								CoreResCHT.GetString(CoreResID.GEN_axis_index_is_invalid_for_series_no_vertical_axis_is_definite),false);

						// True only for polygon series and bands; it keeps their titles from being
						// drawn here.
						bool bAuto = false;
						// Stays NotPositioned for series types that match no branch below; their
						// title stays null and they are skipped.
						PositioningMode enumPositioningMode = PositioningMode.NotPositioned;
						TextMeasurer measurerNonAuto;
					
						// Series with a series title.
						if((seriesXY as PointLineSeriesBase) != null  ||
							(seriesXY as BarSeries) != null  ||
							(seriesXY as StockSeries) != null ||
							(seriesXY as IntensitySeriesBase) != null ||
							(seriesXY as LineCollection) != null ||
							(seriesXY as BlockSeriesBase) != null)
						{
							// Picks the title of the first matching type; the same type order is
							// used again further down.
							SeriesTitle seriesTitle = null;
						
							if((seriesXY as PointLineSeriesBase) != null) 
								seriesTitle = (seriesXY as PointLineSeriesBase).m_title;
							else if((seriesXY as BarSeries) != null) 
								seriesTitle = (seriesXY as BarSeries).m_title;
							else if((seriesXY as StockSeries) != null) 
								seriesTitle = (seriesXY as StockSeries).m_title;
							else if((seriesXY as IntensitySeriesBase) != null) 
								seriesTitle = (seriesXY as IntensitySeriesBase).m_title;
							else if((seriesXY as LineCollection) != null) 
								seriesTitle = (seriesXY as LineCollection).m_title;
							else if((seriesXY as BlockSeriesBase) != null) 
								seriesTitle = (seriesXY as BlockSeriesBase).m_title;
					
							// Stack-segment limiting takes precedence over the graph-margin limit
							// when both apply.
							if(seriesXY.m_bLimitYToStackSegment)
								listTitleInfosToUse = listTitleInfosLimitedToStackSegment;
							else if(seriesTitle.m_bLimitInsideGraphMargins)
								listTitleInfosToUse = listTitleInfosLimitedToGraphMargins;
							else
								listTitleInfosToUse = listTitleInfos;
						
							// Skip disabled titles.
							if(!seriesTitle.m_bVisible)
							{
                                // AUTOPLACEMENT
                                // Free the locations held by the series.
                                if(!m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
									continue;
								if((seriesXY as PointLineSeriesBase) != null)
								{
									m_viewXY.m_autoLabelLocator.MarkLocationFreeOfOwner(seriesXY as PointLineSeriesBase);
								}
								else if((seriesXY as LineCollection) != null)
								{
									m_viewXY.m_autoLabelLocator.MarkLocationsFreeOfOwner(seriesXY as LineCollection);
								}
								else if((seriesXY as BlockSeriesBase) != null)
								{
									m_viewXY.m_autoLabelLocator.MarkLocationsFreeOfOwner(seriesXY as BlockSeriesBase);
								}
								continue;
							}
							title = seriesTitle;
						
							// A user-set position wins over everything. Otherwise the view-wide
							// auto placement switch must be on and the title must ask for auto
							// placement; locking then picks the locked mode.
							if(seriesTitle.m_bPositionedByUser)
								enumPositioningMode = PositioningMode.UserPositioned;
							else if(m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
							{
								if(seriesTitle.m_bAutoPlacement)
								{
									if(seriesTitle.m_bLockAutoPosition)
										enumPositioningMode = PositioningMode.LockedAutomaticallyPositioned;
									else
										enumPositioningMode = PositioningMode.AutomaticallyPositioned;
								}
								else
									enumPositioningMode = PositioningMode.NonAutoPositioned;
							}
							else
								enumPositioningMode = PositioningMode.NonAutoPositioned;

							// AUTOPLACEMENT
							if(enumPositioningMode == PositioningMode.NonAutoPositioned)
							{
								// An outer border makes the filled box larger, so the anchor is
								// pulled inward by the border width at the edge it is aligned to.
								bool bTitleDrawFilling = seriesTitle.m_border.m_style == BorderType.Outer;
								float ucFillingWidth = (float)seriesTitle.m_border.m_dWidth;

								bAllowTitleOutOfGraphMargins = seriesTitle.m_bLimitInsideGraphMargins;

								// Process horiz. alignment.
								pt.X=0;		//init
								pt.Y=0;		//init
								// Left alignment anchors one pixel inside the left margin with Far
								// alignment, so the text extends away from the anchor. Right
								// alignment mirrors this with Near.
								if(seriesTitle.m_enumHorizAlign == AlignmentHorizontal.Left)
								{
									pt.X = m_viewXY.m_iMarginLeft + 1;
									if(bTitleDrawFilling) pt.X += ucFillingWidth;
									enumHAlignForUse = Alignment.Far;
								}
								else if(seriesTitle.m_enumHorizAlign == AlignmentHorizontal.Center)
								{
									// Midpoint between the left margin and oapci minus the right
									// margin; e.g. left 50, oapci 650, right 20 gives (50 + 630) /
									// 2 = 340.
									pt.X = (m_viewXY.m_iMarginLeft + oapci-m_viewXY.m_iMarginRight) / 2;
									enumHAlignForUse = Alignment.Center;
								}
								else
								{
									pt.X = oapci-m_viewXY.m_iMarginRight - 1;
									if(bTitleDrawFilling) pt.X -= ucFillingWidth;
									enumHAlignForUse = Alignment.Near;
								}

								// Process vert. alignment.
								if(seriesTitle.m_enumVertAlign == AlignmentVertical.Top)
								{
									// Vertical anchors use the Y axis's own graph segment, not the
									// whole control. E.g. top 40, height 200 gives 40 for Top, (40
									// + 240) / 2 = 140 for Center and 240 for Bottom.
									pt.Y = yGraphTop;
									if(bTitleDrawFilling) pt.Y += ucFillingWidth;
									enumVAlignForUse = Alignment.Far;
								}
								else if(seriesTitle.m_enumVertAlign == AlignmentVertical.Center)
								{
									if(!(seriesXY is PolygonSeries && seriesTitle.m_enumHorizAlign == AlignmentHorizontal.Center))
									{
										// Ignore for PolygonSeries and Center.
										pt.Y = (yGraphTop + (yGraphTop + yGraphHeight)) / 2;
									}
									enumVAlignForUse = Alignment.Center;
								}
								else
								{
									pt.Y = (yGraphTop + yGraphHeight);
									if(bTitleDrawFilling) pt.Y -= ucFillingWidth;
									enumVAlignForUse = Alignment.Near;
								}

								// Apply offset.
								pt.X+=seriesTitle.m_offset.m_iX;
								pt.Y+=seriesTitle.m_offset.m_iY;

								ptFinal = new PointFloat(pt.X,pt.Y);
							}
							
						}
						// Polygon series.
						else if(seriesXY is PolygonSeries)
						{	
							// Polygon titles only get a mode here. Their anchor comes from the
							// user position, a locked position or the locator, and they are never
							// drawn in this method.
							enumPositioningMode = PositioningMode.NotPositioned;
							bAuto = true;
							title = ((PolygonSeries)seriesXY).m_title;
							if(!title.m_bVisible)
								continue;
							
							// AUTOPLACEMENT
							if(title.m_bPositionedByUser)
								enumPositioningMode = PositioningMode.UserPositioned;
							else if(m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
							{
								if(title.m_bAutoPlacement)
								{
									if(title.m_bLockAutoPosition)
										enumPositioningMode = PositioningMode.LockedAutomaticallyPositioned;
									else
										enumPositioningMode = PositioningMode.AutomaticallyPositioned;
								}
								else
									enumPositioningMode = PositioningMode.NonAutoPositioned;
							}
							else
								enumPositioningMode = PositioningMode.NonAutoPositioned;
						}
						// Constant line.
						else if(seriesXY is ConstantLine)
						{
							// A constant line's title anchors vertically to the line's value
							// mapped into the axis segment and rounded to an integer. Here Top
							// uses Near and Bottom uses Far alignment, and the border width shifts
							// the anchor down for Top and up for Bottom.
							ConstantLine pLine = seriesXY as ConstantLine;
							SeriesTitle seriesTitle = pLine.m_title;
							if(!seriesTitle.m_bVisible)
								continue;

							// Modify which of the listTitleInfo* to use if limitations apply.
							if(seriesXY.m_bLimitYToStackSegment)
								listTitleInfosToUse = listTitleInfosLimitedToStackSegment;
							else if(seriesTitle.m_bLimitInsideGraphMargins)
								listTitleInfosToUse = listTitleInfosLimitedToGraphMargins;
							else
								listTitleInfosToUse = listTitleInfos;
						
							// Process the overall logic.
							title = seriesTitle;
							bAllowTitleOutOfGraphMargins = seriesTitle.m_bLimitInsideGraphMargins;
							if(seriesTitle.m_bPositionedByUser)
								enumPositioningMode = PositioningMode.UserPositioned;
							else if(m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
							{
								if(seriesTitle.m_bAutoPlacement)
								{
									if(seriesTitle.m_bLockAutoPosition)
										enumPositioningMode = PositioningMode.LockedAutomaticallyPositioned;
									else
										enumPositioningMode = PositioningMode.AutomaticallyPositioned;
								}
								else
									enumPositioningMode = PositioningMode.NonAutoPositioned;
							}
							else
								enumPositioningMode = PositioningMode.NonAutoPositioned;

							// AUTOPLACEMENT
							if(enumPositioningMode == PositioningMode.NonAutoPositioned)
							{
								// Process horiz. alignment.
								if(seriesTitle.m_enumHorizAlign == AlignmentHorizontal.Left)
								{
									pt.X = m_viewXY.m_iMarginLeft + 1;
									if(seriesTitle.m_border.m_style == BorderType.Outer) pt.X += (float)seriesTitle.m_border.m_dWidth;
									enumHAlignForUse = Alignment.Far;
								}
								else if(seriesTitle.m_enumHorizAlign == AlignmentHorizontal.Center)
								{
									pt.X = (m_viewXY.m_iMarginLeft + oapci-m_viewXY.m_iMarginRight) / 2;
									enumHAlignForUse = Alignment.Center;
								}
								else
								{
									pt.X = oapci-m_viewXY.m_iMarginRight - 1;
									if(seriesTitle.m_border.m_style == BorderType.Outer) pt.X -= (float)seriesTitle.m_border.m_dWidth;
									enumHAlignForUse = Alignment.Near;
								}

								// Process vert. alignment.
								pt.Y = MathRoutines.RoundToInt(pLine.m_axisY.ValueToCoordInSegment(pLine.m_dValue,yGraphTop,yGraphHeight));
								if(seriesTitle.m_enumVertAlign == AlignmentVertical.Top)
								{
									enumVAlignForUse = Alignment.Near;
									if(seriesTitle.m_border.m_style == BorderType.Outer) pt.Y += (float)seriesTitle.m_border.m_dWidth;
								}
								else if(seriesTitle.m_enumVertAlign == AlignmentVertical.Center)
								{
									enumVAlignForUse = Alignment.Center;
								}
								else
								{
									enumVAlignForUse = Alignment.Far;
									if(seriesTitle.m_border.m_style == BorderType.Outer) pt.Y -= (float)seriesTitle.m_border.m_dWidth;
								}

								if(pLine.m_bLimitYToStackSegment)
								{
									// The title's measured rectangle is filled in only when empty,
									// using the title's own measurer, and it stays stored on the
									// title.
									TextMeasurer measurerDelegate = title.m_textMeasurer;
									if(title.m_measurerGdi == RectangleRD.Empty)
										title.m_measurerGdi = oapfv(title.m_strTitleText,measurerDelegate);
									// A stack-limited constant line whose anchor is more than half
									// a title height outside its segment is skipped entirely. E.g.
									// top 100, height 200, title height 20 keeps anchors only from
									// 90 to 310.
									float ucMarginHeight = title.m_measurerGdi.Height/2;

									if(pt.Y < yGraphTop-ucMarginHeight || yGraphTop+yGraphHeight+ucMarginHeight < pt.Y)
										continue;
								}

								// Apply offset.
								pt.X+=seriesTitle.m_offset.m_iX;
								pt.Y+=seriesTitle.m_offset.m_iY;

								ptFinal = new PointFloat(pt.X,pt.Y);
							}
						}
						else if(seriesXY is Band)
						{
							// Band titles, like polygon titles, only get a mode and are never
							// drawn here.
							enumPositioningMode = PositioningMode.NotPositioned;
							bAuto = true;
							title = ((seriesXY as Band).m_title) as BorderedFilledTitle;
							if(!title.m_bVisible)
								continue;
							
							// AUTOPLACEMENT
							if(title.m_bPositionedByUser)
								enumPositioningMode = PositioningMode.UserPositioned;
							else if(m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
							{
								if(title.m_bAutoPlacement)
								{
									if(title.m_bLockAutoPosition)
										enumPositioningMode = PositioningMode.LockedAutomaticallyPositioned;
									else
										enumPositioningMode = PositioningMode.AutomaticallyPositioned;
								}
								else
									enumPositioningMode = PositioningMode.NonAutoPositioned;
							}
							else
								enumPositioningMode = PositioningMode.NonAutoPositioned;
						}
						
						// Every series that reached this point with a visible title is measured,
						// positioned and handed to the locator.
						if(title!=null && title.m_bVisible)
						{
							// Free the location held for a user-positioned title.
							if(enumPositioningMode == PositioningMode.UserPositioned
								&& m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
							{
								// A title the user has placed must not hold any automatic
								// location. Both the area it intersects and the locations its
								// series owns are freed.
								m_viewXY.m_autoLabelLocator.ReleaseIntersecting(title);

								// Release the geometric object that had it.
								if((seriesXY as PointLineSeriesBase) != null)
								{
									m_viewXY.m_autoLabelLocator.MarkLocationFreeOfOwner(seriesXY as PointLineSeriesBase);
								}
								else if((seriesXY as LineCollection) != null)
								{
									m_viewXY.m_autoLabelLocator.MarkLocationsFreeOfOwner(seriesXY as LineCollection);
								}
								else if((seriesXY as BlockSeriesBase) != null)
								{
									m_viewXY.m_autoLabelLocator.MarkLocationsFreeOfOwner(seriesXY as BlockSeriesBase);
								}
							}

							// Titles are measured and drawn at 90% of the title font size, e.g. 10
							// becomes 9.
							measurerNonAuto = new TextMeasurer(title.m_textMeasurer,title.m_textMeasurer.m_faSize*0.9f);
							
							// The stored measured rectangle is replaced only for the measuring and
							// drawing below and is put back afterwards. The automatic placement
							// keeps using the old size.
							RectangleRD preCalcifierOfOldAutoplacedTitleSize = title.m_measurerGdi;

							// Calculate size.
							title.m_measurerGdi = oapfv(title.m_strTitleText,measurerNonAuto);

							// Process various positioning modes.
							if(enumPositioningMode == PositioningMode.UserPositioned)
							{
								// The user-positioned helper returns the point and also overwrites
								// both alignments through ref.
								ptFinal = CalculateUserPositionedTitlePoint(title, ref enumVAlignForUse, ref enumHAlignForUse);
							}
							else if(enumPositioningMode == PositioningMode.LockedAutomaticallyPositioned)
							{
								// A locked position is stored in axis values and is turned back
								// into coordinates each pass, truncated to int and centered on the
								// point.
								ptFinal.X = (int)seriesXY.m_axisX.ValueToCoord(title.m_ptfLockedAutoPosition.X, false, null);
								ptFinal.Y = (int)seriesXY.m_axisY.ValueToCoordInSegment(title.m_ptfLockedAutoPosition.Y,yGraphTop,yGraphHeight);
								enumHAlignForUse = Alignment.Center;
								enumVAlignForUse = Alignment.Center;
							}

							// Create a new TextDrawing.
							TextDrawing strDrawing = new TextDrawing(seriesXY,title,title.m_strTitleText,ptFinal,measurerNonAuto,title.m_textFill,
								(TextAlignment)enumHAlignForUse,(TextAlignment)enumVAlignForUse,
								title.m_dAngle,ref title.m_measurerGdi);
							// The drawing carries its own measurement, separate from the title's
							// rectangle that was passed by ref.
							strDrawing.m_rectMeasured = oapfv(title.m_strTitleText,measurerNonAuto);

							// Get point where rectangle is drawn.
							PointFloat ptRealStart = GetTextDrawingRealStartPointF(strDrawing,oapfv);

							// Create rectangle that will be drawn.
							RectangleRD recText = new RectangleRD(ptRealStart.X-title.m_measurerGdi.Width/2,ptRealStart.Y-title.m_measurerGdi.Height/2,
								title.m_measurerGdi.Width,title.m_measurerGdi.Height);
							// The truncated copy becomes the title's actual rectangle, which also
							// seeds the locator's analysis rectangle below.
							title.m_recActualInGdi = new RectangleRD((int)recText.Left,(int)recText.Top,
								(int)recText.Width,(int)recText.Height);

							// Draw filling.
							RectangleRD recGraphPrev;
							// Only non-automatic, user-positioned and locked titles of
							// non-polygon, non-band series get their filling drawn and a text
							// drawing queued. Other titles leave strDrawing null.
							if(!bAuto && enumPositioningMode != PositioningMode.AutomaticallyPositioned)
							{
								// For stack-limited series the clip is narrowed to the axis
								// segment only while the filling is drawn, then restored.
								recGraphPrev = oapkn.GetClipRectangle();
								if(seriesXY.m_bLimitYToStackSegment)
								{
									oapkn.SetClipRectangle(new RectangleRD(recGraphPrev.X,yGraphTop,recGraphPrev.Width,yGraphHeight));
								}
								this.DrawRectangle(recText,new PointFloat(.5f,.5f),title.m_fill,
									bAllowTitleOutOfGraphMargins,m_viewXY.m_recInnerBounds,title.m_dAngle,
									title.m_border.m_style,(float)title.m_border.m_dWidth,title.m_border.m_eColor,
									title.m_border.m_dotLine);

								// Add title highlight effect (while mouse is upon it).
								if(title == m_viewXY.m_mouseHighlighter.m_highlightedObject && title.m_mouseHighlight != MouseOverHighlight.None)
								{
									strDrawing.m_textFill = GetHighlightedTextFill(title);
								}
								if(seriesXY.m_bLimitYToStackSegment)
								{
									oapkn.SetClipRectangle(recGraphPrev);
								}

								// Shadow drawings go into the list ahead of the text drawing
								// itself.
								listTitleInfosToUse.AddRange(title.m_shadow.GetShadow(strDrawing));
								listTitleInfosToUse.Add(strDrawing);
							}
							else
							{
								// Don't draw.
								strDrawing = null;
							}

							// Restore the original size.
							title.m_measurerGdi = preCalcifierOfOldAutoplacedTitleSize;
							
							// Add title (clipped) so as to get reserved area for future title drawing.
							TextDrawingPositionable strDrawingForAnalysis = null;
							// Copy of the actual rectangle, passed by ref into a new analysis
							// entry.
							RectangleRD recOfControlAnalysis = new RectangleRD(title.m_recActualInGdi.Location,title.m_recActualInGdi.Size);

							if((seriesXY as PointLineSeriesBase) != null  ||
								(seriesXY as BarSeries) != null  ||
								(seriesXY as StockSeries) != null ||
								(seriesXY as IntensitySeriesBase) != null ||
								(seriesXY as LineCollection) != null ||
								(seriesXY as BlockSeriesBase) != null)
							{
								SeriesTitle seriesTitle = null;
						
								if((seriesXY as PointLineSeriesBase) != null) 
									seriesTitle = (seriesXY as PointLineSeriesBase).m_title;
								else if((seriesXY as BarSeries) != null) 
									seriesTitle = (seriesXY as BarSeries).m_title;
								else if((seriesXY as StockSeries) != null) 
									seriesTitle = (seriesXY as StockSeries).m_title;
								else if((seriesXY as IntensitySeriesBase) != null) 
									seriesTitle = (seriesXY as IntensitySeriesBase).m_title;
								else if((seriesXY as LineCollection) != null) 
									seriesTitle = (seriesXY as LineCollection).m_title;
								else if((seriesXY as BlockSeriesBase) != null) 
									seriesTitle = (seriesXY as BlockSeriesBase).m_title;
								
								// The analysis entry is cached on the title and created only once.
								// Later passes refresh its text, fill, angle, measurer and owner,
								// and an unlocked title gets its stored location cleared to NaN
								// and its owner to null, so the locator places it again.
								if(enumPositioningMode == PositioningMode.AutomaticallyPositioned
									|| enumPositioningMode == PositioningMode.LockedAutomaticallyPositioned)
								{
									if(seriesTitle.m_analysisTitleInfo == null)
									{
										seriesTitle.m_analysisTitleInfo = new TextDrawingPositionable(new TextDrawing(seriesXY,seriesTitle,seriesTitle.m_strTitleText,
											default(PointFloat), 
											measurerNonAuto,seriesTitle.m_textFill,
											TextAlignment.Center,TextAlignment.Center,seriesTitle.m_dAngle,
											ref recOfControlAnalysis));
									}
									else
									{
										seriesTitle.m_analysisTitleInfo.m_textDrawing.m_textFill = seriesTitle.m_textFill;
										seriesTitle.m_analysisTitleInfo.m_textDrawing.m_dAngle = seriesTitle.m_dAngle;
										seriesTitle.m_analysisTitleInfo.m_textDrawing.m_measurer = measurerNonAuto;
										seriesTitle.m_analysisTitleInfo.m_textDrawing.m_owner = seriesXY;
										seriesTitle.m_analysisTitleInfo.m_textDrawing.m_strText = seriesTitle.m_strTitleText;
										seriesTitle.m_analysisTitleInfo.m_textDrawing.m_title = seriesTitle;
										if(!seriesTitle.m_bLockAutoPosition)
										{
											// Mark as unlocked.
											seriesTitle.m_analysisTitleInfo.m_ptStoredLocationAfterAutoPlacement = new PointDouble2D(double.NaN,double.NaN);
											seriesTitle.m_analysisTitleInfo.m_oStoredLocationOwnerAfterAutoPlacement = null;
										}
									}
									strDrawingForAnalysis = seriesTitle.m_analysisTitleInfo;
								}
							}
							else if(seriesXY is ConstantLine)
							{
								SeriesTitle seriesTitle = ((seriesXY as ConstantLine).m_title);
								
								// Same caching and refresh rules as for the other series titles
								// above.
								if(enumPositioningMode == PositioningMode.AutomaticallyPositioned
									|| enumPositioningMode == PositioningMode.LockedAutomaticallyPositioned)
								{
									if(seriesTitle.m_analysisTitleInfo == null)
									{
										seriesTitle.m_analysisTitleInfo = new TextDrawingPositionable(new TextDrawing(seriesXY,seriesTitle,seriesTitle.m_strTitleText,
											default(PointFloat), 
											measurerNonAuto,seriesTitle.m_textFill,
											TextAlignment.Center,TextAlignment.Center,seriesTitle.m_dAngle,
											ref recOfControlAnalysis));
									}
									else
									{
										seriesTitle.m_analysisTitleInfo.m_textDrawing.m_textFill = seriesTitle.m_textFill;
										seriesTitle.m_analysisTitleInfo.m_textDrawing.m_dAngle = seriesTitle.m_dAngle;
										seriesTitle.m_analysisTitleInfo.m_textDrawing.m_measurer = measurerNonAuto;
										seriesTitle.m_analysisTitleInfo.m_textDrawing.m_owner = seriesXY;
										seriesTitle.m_analysisTitleInfo.m_textDrawing.m_strText = seriesTitle.m_strTitleText;
										seriesTitle.m_analysisTitleInfo.m_textDrawing.m_title = seriesTitle;
										if(!seriesTitle.m_bLockAutoPosition)
										{
											// Mark as unlocked.
											seriesTitle.m_analysisTitleInfo.m_ptStoredLocationAfterAutoPlacement = new PointDouble2D(double.NaN,double.NaN);
											seriesTitle.m_analysisTitleInfo.m_oStoredLocationOwnerAfterAutoPlacement = null;
										}
									}
									strDrawingForAnalysis = seriesTitle.m_analysisTitleInfo;
								}
							}

							// AUTOPLACEMENT
							if(enumPositioningMode == PositioningMode.AutomaticallyPositioned)
							{
								// Title is placed by the label locator.
								if(strDrawingForAnalysis != null)
									m_viewXY.m_autoLabelLocator.AddAutoPlacedTitle(strDrawingForAnalysis);
							}
							else if(strDrawing != null)
							{
								m_viewXY.m_autoLabelLocator.AddFixedTitle(strDrawing);
							}
						}
					}
				}
			}

		
			// Unlimited titles are drawn with the current clip.
			if(listTitleInfos.Count > 0)
			{
				oapkn.DrawTitles(listTitleInfos);
			}

			if(listTitleInfosLimitedToStackSegment.Count > 0)
			{
				// Each stack-limited title is clipped to its own series' axis segment, spanning
				// the inner bounds horizontally. The clip saved here is restored once after the
				// loop.
				RectangleRD recGraphPrev = oapkn.GetClipRectangle();

				foreach(TextDrawing text in listTitleInfosLimitedToStackSegment)
				{
					SeriesBaseXY series = text.m_owner as SeriesBaseXY;
					if(series != null)
					{
						// Fallback when the series has no Y axis: from the top margin down to
						// oapch minus the bottom margin.
						float nTop = m_viewXY.m_iMarginTop,
							nHeight = oapch - nTop - m_viewXY.m_iMarginBottom;
						if(series.m_axisY != null)
							series.m_axisY.GetGraphSegmentTopAndHeight(out nTop,out nHeight);
						oapkn.SetClipRectangle(new RectangleRD(this.m_viewXY.m_recInnerBounds.X,nTop,
							this.m_viewXY.m_recInnerBounds.Width,nHeight));
						oapkn.DrawText(text.m_strText,text.m_ptStart,text.m_format,
							text.m_measurer,text.m_textFill,text.m_dAngle,ref text.m_rectMeasured);
					}
				}
				
				oapkn.SetClipRectangle(recGraphPrev);
			}

			// Graph-margin-limited titles are drawn clipped to m_recGraphBounds, then the previous
			// clip is restored.
			if(listTitleInfosLimitedToGraphMargins.Count > 0)
			{
				RectangleRD recClipPrev = oapkn.GetClipRectangle();
				oapkn.SetClipRectangle(this.m_viewXY.m_recGraphBounds);
				oapkn.DrawTitles(listTitleInfosLimitedToGraphMargins);
				oapkn.SetClipRectangle(recClipPrev);
			}
		}
		
	}
}
