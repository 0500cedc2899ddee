/*
 * Builds and draws the titles of every visible XY series, grouped per Y axis, and feeds the view's
 * auto label locator with fixed titles, auto-placed titles and series points. Each series picks a
 * render state (user-dragged, auto-placed locked or free, or fixed location), gets an anchor point
 * and alignments, and then a measured, centred draw rectangle. Drawable titles have their fill and
 * border painted at once, while their text and shadow items go into one of three batch lists
 * chosen by the clipping they need. After all axes are walked, each list is drawn with its own
 * clip rectangle, the previous clip is restored and the items are disposed.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using pointf = ElvaRo.RenderingDefinitions.PointFloat;
using pointdd = ElvaRo.RenderingDefinitions.PointDouble2D;
using RenderTitleState = ElvaRo.Common.InternalEnums.RenderTitleState;
using MouseHighlightStyle = ElvaRo.WPF.ChartingMVVM.Highlight;
using ElvaRo.Common.InternalExtensions;
namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region "Updated draw mvdb"
        /// <summary>
        /// Runs once per draw pass: the series title list of the view is rebuilt from scratch, and
        /// the auto label locator receives this pass's titles and points, so it must run before
        /// anything reads m_listSeriesTitles or places auto labels.
        /// </summary>
        private void DrawSeriesAndLineTitles()
        {
			// Vertical (num) and horizontal (num2) anchor coordinates; they are only computed on
			// the Location paths, and user-dragged titles take their point from
			// CalculateTitlePosition instead.
			float num;
			float num2;
			// Anchor of the current title; it, the alignments and the target list are declared
			// outside the loops, so a series that does not set them carries over the values of the
			// previous series.
			PointFloat pointFloat2 = new PointFloat(0f, 0f);
			// Text items drawn with whatever clip rectangle is already active.
			List<BatchTextDrawItem> lbtitemsNone = new List<BatchTextDrawItem>();
			// Text items clipped to the inner graph rectangle, drawn as one batch.
			List<BatchTextDrawItem> lbtitemsClipped = new List<BatchTextDrawItem>();
			// Text items of series limited to their stack segment; each is drawn under its own Y
			// axis segment clip.
			List<BatchTextDrawItem> lbtitemsYed = new List<BatchTextDrawItem>();
			// Current target list for the series being processed, switched per series by its
			// segment and margin settings.
			List<BatchTextDrawItem> list = lbtitemsNone;
			Alignment stringAlignmentBasedVert = Alignment.Center;
			Alignment stringAlignmentBasedHor = Alignment.Center;
			// The title list is rebuilt on every call, so the previous pass's items are disposed
			// first.
			this.m_viewXY.m_listSeriesTitles.DisposeAllAndClear<BatchTextDrawItem>();
			if (this.m_viewXY.m_listYAxes != null)
			{
				// Series are visited per Y axis, so num3 and num4 below always describe the graph
				// segment of the axis the series belongs to.
				foreach (AxisY axisY in this.m_viewXY.m_listYAxes ?? global::tasph<AxisY>.amsyy)
				{
					IList<SeriesBaseXY> seriesOfAxisY = this.m_viewXY.GetSeriesOfAxisY(axisY);
					float num3;
					float num4;
					// num3 is the segment top and num4 its height in pixels, used for vertical
					// alignment, stack clipping and value-to-coordinate mapping.
					axisY.GetGraphSegmentTopAndHeight(out num3, out num4);
					foreach (SeriesBaseXY seriesBaseXY in seriesOfAxisY)
					{
						BorderedFilledTitle borderedFilledTitle = null;
						bool limitTitleToinsideGraphMargins = true;
						// Hidden series go to the else branch at the end, which only removes their
						// title from the auto label locator.
						if (seriesBaseXY.m_bVisible)
						{
							if (!seriesBaseXY.muant(this.m_viewXY))
							{
								seriesBaseXY.SetSubNodeOwners(this.m_viewXY);
							}
							// A series with a negative axis index is skipped silently here, before
							// the index checks below get a chance to throw.
							if (seriesBaseXY.m_iAssignXAxisIndex < 0 || seriesBaseXY.m_iAssignYAxisIndex < 0)
							{
								continue;
							}
							// An index that cannot be resolved to an axis is a hard error that
							// aborts the whole title pass.
							if (!this.m_viewXY.CheckAndUpdateSeriesXAxis(seriesBaseXY))
							{
								throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid x-axis or index for series when trying to draw titles.", false);
							}
							if (!this.m_viewXY.CheckAndUpdateSeriesYAxis(seriesBaseXY))
							{
								throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid y-axis or index for series when trying to draw titles.", false);
							}
							// Set for PolygonSeries and Band; these titles get no draw rectangle
							// update, no painting and no text item in this method.
							bool flag = false;
							// Stays DoNotRender unless one of the type branches below picks a
							// state.
							RenderTitleState renderTitleState = RenderTitleState.DoNotRender;
							// These six types all expose a SeriesTitle through m_title and share
							// one placement path; the chain below picks the cast that matches.
							if (seriesBaseXY is PointLineSeriesBase || seriesBaseXY is BarSeries || seriesBaseXY is StockSeries || seriesBaseXY is IntensitySeriesBase || seriesBaseXY is LineCollection || seriesBaseXY is BlockSeriesBase)
							{
								SeriesTitle seriesTitle = null;
								if (seriesBaseXY is PointLineSeriesBase)
								{
									seriesTitle = ((PointLineSeriesBase)seriesBaseXY).m_title;
								}
								else if (seriesBaseXY is BarSeries)
								{
									seriesTitle = ((BarSeries)seriesBaseXY).m_title;
								}
								else if (seriesBaseXY is StockSeries)
								{
									seriesTitle = ((StockSeries)seriesBaseXY).m_title;
								}
								else if (seriesBaseXY is IntensitySeriesBase)
								{
									seriesTitle = ((IntensitySeriesBase)seriesBaseXY).m_title;
								}
								else if (seriesBaseXY is LineCollection)
								{
									seriesTitle = ((LineCollection)seriesBaseXY).m_title;
								}
								else if (seriesBaseXY is BlockSeriesBase)
								{
									seriesTitle = ((BlockSeriesBase)seriesBaseXY).m_title;
								}
								// Segment limiting wins over the margin flag: a stack-limited
								// series goes to the per-segment list even when its title is also
								// limited to the graph margins.
								if (seriesBaseXY.m_bLimitYToStackSegment)
								{
									list = lbtitemsYed;
								}
								else if (seriesTitle.m_bLimitInsideGraphMargins)
								{
									list = lbtitemsClipped;
								}
								else
								{
									list = lbtitemsNone;
								}
								// An invisible title is not drawn, but while auto placement is on,
								// the points of line, line collection and block series are still
								// handed to the locator; all paths then skip to the next series.
								if (!seriesTitle.m_bVisible)
								{
									if (!this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
									{
										continue;
									}
									if (seriesBaseXY is PointLineSeriesBase)
									{
										this.m_viewXY.m_autoLabelLocator.AddSeriesPoints(seriesBaseXY as PointLineSeriesBase);
										continue;
									}
									if (seriesBaseXY is LineCollection)
									{
										this.m_viewXY.m_autoLabelLocator.AddSeriesPoints(seriesBaseXY as LineCollection);
										continue;
									}
									if (!(seriesBaseXY is BlockSeriesBase))
									{
										continue;
									}
									this.m_viewXY.m_autoLabelLocator.AddSeriesPoints(seriesBaseXY as BlockSeriesBase);
									continue;
								}
								else
								{
									// State priority: a title dragged by the user overrides auto
									// placement, and auto placement applies only when it is
									// enabled both on the locator and on the title; otherwise the
									// fixed Location is used.
									borderedFilledTitle = seriesTitle;
									limitTitleToinsideGraphMargins = seriesTitle.m_bLimitInsideGraphMargins;
									if (seriesTitle.m_bDraggedByUser)
									{
										renderTitleState = RenderTitleState.MovedByUser;
									}
									else if (this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
									{
										if (seriesTitle.m_bAutoPlacement)
										{
											if (seriesTitle.m_bLockAutoPosition)
											{
												renderTitleState = RenderTitleState.AutolabelLocked;
											}
											else
											{
												renderTitleState = RenderTitleState.AutolabelFree;
											}
										}
										else
										{
											renderTitleState = RenderTitleState.Location;
										}
									}
									else
									{
										renderTitleState = RenderTitleState.Location;
									}
								}
								// Only the Location state derives its anchor here; dragged and
								// locked titles are positioned further down.
								if (renderTitleState == RenderTitleState.Location)
								{
									// With an Outer border the anchor is pushed inward by the
									// border width, so the border stays inside the graph margins.
									bool flag2 = seriesTitle.m_border.m_style == BorderType.Outer;
									float num5 = (float)seriesTitle.m_border.m_dWidth;
									limitTitleToinsideGraphMargins = seriesTitle.m_bLimitInsideGraphMargins;
									num2 = 0f;
									num = 0f;
									// Left anchors just inside the left margin with Far alignment,
									// and Right anchors just inside the right margin with Near
									// alignment.
									if (seriesTitle.m_enumHorizAlign == AlignmentHorizontal.Left)
									{
										num2 = (float)(this.m_viewXY.m_iMarginLeft + 1);
										if (flag2)
										{
											num2 += num5;
										}
										stringAlignmentBasedHor = Alignment.Far;
									}
									else if (seriesTitle.m_enumHorizAlign == AlignmentHorizontal.Center)
									{
										// Integer division before the cast, e.g. left margin 40,
										// client width 800, right margin 20 gives (40+800-20)/2 =
										// 410.
										num2 = (float)((this.m_viewXY.m_iMarginLeft + this.m_iClientSizeW - this.m_viewXY.m_iMarginRight) / 2);
										stringAlignmentBasedHor = Alignment.Center;
									}
									else
									{
										// With client width 800 and right margin 20 the anchor is
										// 779, or 777 with a 2-pixel Outer border.
										num2 = (float)(this.m_iClientSizeW - this.m_viewXY.m_iMarginRight - 1);
										if (flag2)
										{
											num2 -= num5;
										}
										stringAlignmentBasedHor = Alignment.Near;
									}
									// Vertical placement is taken from the Y axis segment, not the
									// whole chart, so each stacked segment carries its own titles.
									if (seriesTitle.m_enumVertAlign == AlignmentVertical.Top)
									{
										num = num3;
										if (flag2)
										{
											num += num5;
										}
										stringAlignmentBasedVert = Alignment.Far;
									}
									else if (seriesTitle.m_enumVertAlign == AlignmentVertical.Center)
									{
										// For a PolygonSeries with horizontal Center, num stays 0
										// here and only the offset is added later.
										if (!(seriesBaseXY is PolygonSeries) || seriesTitle.m_enumHorizAlign != AlignmentHorizontal.Center)
										{
											// Segment midpoint, e.g. top 50 and height 300 gives
											// (50+50+300)/2 = 200.
											num = (num3 + num3 + num4) / 2f;
										}
										stringAlignmentBasedVert = Alignment.Center;
									}
									else
									{
										// Bottom edge of the segment, e.g. 50 + 300 = 350, then
										// moved up by the border width when the border is Outer.
										num = num3 + num4;
										if (flag2)
										{
											num -= num5;
										}
										stringAlignmentBasedVert = Alignment.Near;
									}
									// The user offset is applied after alignment, so it moves the
									// title relative to its aligned anchor.
									num2 += seriesTitle.m_offset.m_iX;
									num += seriesTitle.m_offset.m_iY;
									if (seriesTitle.m_shadow.m_style == TextShadowStyle.DropShadow)
									{
										new PointFloat(num2 + seriesTitle.m_shadow.m_offset.m_iX, num + seriesTitle.m_shadow.m_offset.m_iY);
									}
									else if (seriesTitle.m_shadow.m_style == TextShadowStyle.HighContrast)
									{
										new PointFloat(num2, num);
									}
									pointFloat2 = new PointFloat(num2, num);
								}
							}
							else if (seriesBaseXY is PolygonSeries)
							{
								// Polygon titles only get their render state resolved; flag stops
								// them from being drawn or batched below.
								flag = true;
								renderTitleState = RenderTitleState.DoNotRender;
								PolygonSeriesTitle title = (seriesBaseXY as PolygonSeries).m_title;
								if (!title.m_bVisible)
								{
									continue;
								}
								borderedFilledTitle = title;
								if (title.m_bDraggedByUser)
								{
									renderTitleState = RenderTitleState.MovedByUser;
								}
								else if (this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
								{
									if (title.m_bAutoPlacement)
									{
										if (title.m_bLockAutoPosition)
										{
											renderTitleState = RenderTitleState.AutolabelLocked;
										}
										else
										{
											renderTitleState = RenderTitleState.AutolabelFree;
										}
									}
									else
									{
										renderTitleState = RenderTitleState.Location;
									}
								}
								else
								{
									renderTitleState = RenderTitleState.Location;
								}
							}
							else if (seriesBaseXY is ConstantLine)
							{
								// Constant line titles are drawn like series titles, but their
								// vertical anchor follows the line's value instead of the segment
								// edges.
								ConstantLine constantLine = seriesBaseXY as ConstantLine;
								SeriesTitle title2 = constantLine.m_title;
								if (!title2.m_bVisible)
								{
									continue;
								}
								// List choice follows the same rule as the six series types above.
								if (seriesBaseXY.m_bLimitYToStackSegment)
								{
									list = lbtitemsYed;
								}
								else if (title2.m_bLimitInsideGraphMargins)
								{
									list = lbtitemsClipped;
								}
								else
								{
									list = lbtitemsNone;
								}
								borderedFilledTitle = title2;
								limitTitleToinsideGraphMargins = title2.m_bLimitInsideGraphMargins;
								if (title2.m_bDraggedByUser)
								{
									renderTitleState = RenderTitleState.MovedByUser;
								}
								else if (this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
								{
									if (title2.m_bAutoPlacement)
									{
										if (title2.m_bLockAutoPosition)
										{
											renderTitleState = RenderTitleState.AutolabelLocked;
										}
										else
										{
											renderTitleState = RenderTitleState.AutolabelFree;
										}
									}
									else
									{
										renderTitleState = RenderTitleState.Location;
									}
								}
								else
								{
									renderTitleState = RenderTitleState.Location;
								}
								// Horizontal placement matches the series branch, but vertical
								// alignment is inverted: Top maps to Near and Bottom to Far,
								// around the line's Y coordinate.
								if (renderTitleState == RenderTitleState.Location)
								{
									if (title2.m_enumHorizAlign == AlignmentHorizontal.Left)
									{
										num2 = (float)(this.m_viewXY.m_iMarginLeft + 1);
										if (title2.m_border.m_style == BorderType.Outer)
										{
											num2 += (float)title2.m_border.m_dWidth;
										}
										stringAlignmentBasedHor = Alignment.Far;
									}
									else if (title2.m_enumHorizAlign == AlignmentHorizontal.Center)
									{
										num2 = (float)((this.m_viewXY.m_iMarginLeft + this.m_iClientSizeW - this.m_viewXY.m_iMarginRight) / 2);
										stringAlignmentBasedHor = Alignment.Center;
									}
									else
									{
										num2 = (float)(this.m_iClientSizeW - this.m_viewXY.m_iMarginRight - 1);
										if (title2.m_border.m_style == BorderType.Outer)
										{
											num2 -= (float)title2.m_border.m_dWidth;
										}
										stringAlignmentBasedHor = Alignment.Near;
									}
									// The line value is mapped into the axis segment and rounded
									// to a whole pixel.
									num = MathRoutines.RoundToInt(constantLine.m_axisY.ValueToCoordInternal(constantLine.m_dValue, num3, num4));
									if (title2.m_enumVertAlign == AlignmentVertical.Top)
									{
										stringAlignmentBasedVert = Alignment.Near;
										if (title2.m_border.m_style == BorderType.Outer)
										{
											num += (float)title2.m_border.m_dWidth;
										}
									}
									else if (title2.m_enumVertAlign == AlignmentVertical.Center)
									{
										stringAlignmentBasedVert = Alignment.Center;
									}
									else
									{
										stringAlignmentBasedVert = Alignment.Far;
										if (title2.m_border.m_style == BorderType.Outer)
										{
											num -= (float)title2.m_border.m_dWidth;
										}
									}
									// A stack-limited constant line whose Y falls outside its
									// segment is skipped, with half the text height as tolerance.
									if (constantLine.m_bLimitYToStackSegment)
									{
										SharedFont font = borderedFilledTitle.m_font;
										if (borderedFilledTitle.m_rectTextMeasured == RectangleRD.Empty)
										{
											borderedFilledTitle.m_rectTextMeasured = this.amxcp(borderedFilledTitle.m_strTitleText, font);
										}
										// For example, text height 20, segment top 50 and height
										// 300 keep the title only while num lies in [40, 360].
										float x = borderedFilledTitle.m_rectTextMeasured.Height / 2f;
										if (num < num3 - x || num3 + num4 + x < num)
										{
											continue;
										}
									}
									num2 += title2.m_offset.m_iX;
									num += title2.m_offset.m_iY;
									if (title2.m_shadow.m_style == TextShadowStyle.DropShadow)
									{
										new PointFloat(num2 + title2.m_shadow.m_offset.m_iX, num + title2.m_shadow.m_offset.m_iY);
									}
									else if (title2.m_shadow.m_style == TextShadowStyle.HighContrast)
									{
										new PointFloat(num2, num);
									}
									pointFloat2 = new PointFloat(num2, num);
								}
							}
							else if (seriesBaseXY is Band)
							{
								// Band titles, like polygon titles, only resolve their render
								// state; flag blocks drawing here.
								flag = true;
								SeriesTitle title3 = (seriesBaseXY as Band).m_title;
								if (!title3.m_bVisible)
								{
									continue;
								}
								borderedFilledTitle = title3;
								if (title3.m_bDraggedByUser)
								{
									renderTitleState = RenderTitleState.MovedByUser;
								}
								else if (this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
								{
									if (title3.m_bAutoPlacement)
									{
										if (title3.m_bLockAutoPosition)
										{
											renderTitleState = RenderTitleState.AutolabelLocked;
										}
										else
										{
											renderTitleState = RenderTitleState.AutolabelFree;
										}
									}
									else
									{
										renderTitleState = RenderTitleState.Location;
									}
								}
								else
								{
									renderTitleState = RenderTitleState.Location;
								}
							}
							// Common path for every type that produced a visible title and a
							// render state.
							if (borderedFilledTitle != null && borderedFilledTitle.m_bVisible)
							{
								// A dragged title no longer takes part in auto placement, so it is
								// removed from the locator and its series points are registered
								// again.
								if (renderTitleState == RenderTitleState.MovedByUser && this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
								{
									this.m_viewXY.m_autoLabelLocator.RemoveTitle(borderedFilledTitle);
									if (seriesBaseXY is PointLineSeriesBase)
									{
										this.m_viewXY.m_autoLabelLocator.AddSeriesPoints(seriesBaseXY as PointLineSeriesBase);
									}
									else if (seriesBaseXY is LineCollection)
									{
										this.m_viewXY.m_autoLabelLocator.AddSeriesPoints(seriesBaseXY as LineCollection);
									}
									else if (seriesBaseXY is BlockSeriesBase)
									{
										this.m_viewXY.m_autoLabelLocator.AddSeriesPoints(seriesBaseXY as BlockSeriesBase);
									}
								}
								// The text size is measured once and cached in m_rectTextMeasured;
								// it is measured again only while that rectangle is empty.
								SharedFont font = borderedFilledTitle.m_font;
								if (borderedFilledTitle.m_rectTextMeasured == RectangleRD.Empty)
								{
									borderedFilledTitle.m_rectTextMeasured = this.amxcp(borderedFilledTitle.m_strTitleText, font);
								}
								// A stored DX rectangle is copied into m_rectDraw first; for flag
								// types it stays as is and feeds aRect below.
								if (borderedFilledTitle.m_rectDrawDX != RectangleRD.Empty)
								{
									borderedFilledTitle.m_rectDraw = borderedFilledTitle.m_rectDrawDX;
								}
								// Dragged titles get anchor and alignments from
								// CalculateTitlePosition, which writes the alignments through the
								// ref arguments.
								if (renderTitleState == RenderTitleState.MovedByUser)
								{
									pointFloat2 = this.CalculateTitlePosition(borderedFilledTitle, ref stringAlignmentBasedVert, ref stringAlignmentBasedHor);
									new PointFloat(pointFloat2.X + borderedFilledTitle.m_shadow.m_offset.m_iX, pointFloat2.Y + borderedFilledTitle.m_shadow.m_offset.m_iY);
								}
								else if (renderTitleState == RenderTitleState.AutolabelLocked)
								{
									// A locked auto label keeps its position in axis values, so it
									// is turned back into pixels on each pass and centred on that
									// point.
									pointFloat2.X = (float)((int)seriesBaseXY.m_axisX.mtyav(borderedFilledTitle.m_pointLockedValuePosition.X, false, null));
									pointFloat2.Y = (float)((int)seriesBaseXY.m_axisY.ValueToCoordInternal(borderedFilledTitle.m_pointLockedValuePosition.Y, num3, num4));
									stringAlignmentBasedHor = Alignment.Center;
									stringAlignmentBasedVert = Alignment.Center;
								}
								// The measured rectangle is passed by ref into the draw item.
								BatchTextDrawItem batchTextDrawItem = new BatchTextDrawItem(seriesBaseXY, borderedFilledTitle, borderedFilledTitle.m_strTitleText, (new PointFloat(pointFloat2.X, pointFloat2.Y)).ToRenderingType(), font, borderedFilledTitle.m_color, (RenderingDefinitions.Alignment)stringAlignmentBasedHor, (RenderingDefinitions.Alignment)stringAlignmentBasedVert, borderedFilledTitle.m_dAngle, ref borderedFilledTitle.m_rectTextMeasured);
								// The returned point is used as the centre of the title rectangle
								// built on the next line.
								PointFloat pointFloat3 = GetLabelPosition(batchTextDrawItem, this.amxcp).ToChartType();
								// Centre (100,200) with a measured 60 by 20 text gives the
								// rectangle (70,190,60,20).
								RectangleRD rectangleRD = new RectangleRD(pointFloat3.X - borderedFilledTitle.m_rectTextMeasured.Width / 2f, pointFloat3.Y - borderedFilledTitle.m_rectTextMeasured.Height / 2f, borderedFilledTitle.m_rectTextMeasured.Width, borderedFilledTitle.m_rectTextMeasured.Height);
								// Integer casts truncate toward zero, e.g. a left edge of 70.7
								// becomes 70; the result is also stored as the DX rectangle for
								// later passes.
								if (!flag)
								{
									borderedFilledTitle.m_rectDraw = new RectangleRD((float)((int)rectangleRD.Left), (float)((int)rectangleRD.Top), (float)((int)rectangleRD.Width), (float)((int)rectangleRD.Height));
									borderedFilledTitle.UpdateDrawRectWPF();
									borderedFilledTitle.m_rectDrawDX = borderedFilledTitle.m_rectDraw;
								}
								// Free auto labels are neither painted nor batched here; their
								// item goes to the locator instead.
								if (!flag && renderTitleState != RenderTitleState.AutolabelFree)
								{
									this.m_rd.GetClipRect();
									// Clip area for a stack-limited title: the inner graph width
									// crossed with this axis's segment.
									RectangleRD clipRect = new RectangleRD(this.m_viewXY.m_drawRoundGraphRectInside.X, num3, this.m_viewXY.m_drawRoundGraphRectInside.Width, num4);
									// Stack-limited titles always clip their fill to the segment;
									// other titles clip to the inner graph rectangle only if they
									// are limited to the margins.
									if (seriesBaseXY.m_bLimitYToStackSegment)
									{
										m_PaintRectangle(rectangleRD, new PointFloat(0.5f, 0.5f), borderedFilledTitle.m_fill, true, clipRect, borderedFilledTitle.m_dAngle, borderedFilledTitle.m_border.m_style, (float)borderedFilledTitle.m_border.m_dWidth, borderedFilledTitle.m_border.m_color1, borderedFilledTitle.m_border.m_color2, false);
									}
									else
									{
										m_PaintRectangle(rectangleRD, new PointFloat(0.5f, 0.5f), borderedFilledTitle.m_fill, limitTitleToinsideGraphMargins, this.m_viewXY.m_drawRoundGraphRectInside, borderedFilledTitle.m_dAngle, borderedFilledTitle.m_border.m_style, (float)borderedFilledTitle.m_border.m_dWidth, borderedFilledTitle.m_border.m_color1, borderedFilledTitle.m_border.m_color2, false);
									}
									// The title under the mouse is drawn in its highlight colour
									// unless its highlight style is None.
									if (borderedFilledTitle == this.m_viewXY.m_mousedObject.Item && borderedFilledTitle.m_mouseHighlight != MouseHighlightStyle.None)
									{
										batchTextDrawItem.m_color = GetHighlightColor(borderedFilledTitle);
									}
									// Shadow texts are added before the main text, so they come
									// first in the batch.
									list.AddRange(borderedFilledTitle.m_shadow.CreateShadowTexts(batchTextDrawItem));
									list.Add(batchTextDrawItem);
								}
								else
								{
									// Cleared so the fixed title registration at the end is
									// skipped for this title.
									batchTextDrawItem = null;
								}
								AutoLabelItem autoLabelItem = null;
								// Snapshot of the current draw rectangle, handed by ref to a newly
								// created auto label item.
								RectangleRD aRect = new RectangleRD(borderedFilledTitle.m_rectDraw.X, borderedFilledTitle.m_rectDraw.Y, borderedFilledTitle.m_rectDraw.Width, borderedFilledTitle.m_rectDraw.Height);
								// Only the six series types and constant lines can get an auto
								// label item, so Band and Polygon titles never reach the locator
								// from here.
								if (seriesBaseXY is PointLineSeriesBase || seriesBaseXY is BarSeries || seriesBaseXY is StockSeries || seriesBaseXY is IntensitySeriesBase || seriesBaseXY is LineCollection || seriesBaseXY is BlockSeriesBase)
								{
									SeriesTitle seriesTitle2 = null;
									if (seriesBaseXY is PointLineSeriesBase)
									{
										seriesTitle2 = ((PointLineSeriesBase)seriesBaseXY).m_title;
									}
									else if (seriesBaseXY is BarSeries)
									{
										seriesTitle2 = ((BarSeries)seriesBaseXY).m_title;
									}
									else if (seriesBaseXY is StockSeries)
									{
										seriesTitle2 = ((StockSeries)seriesBaseXY).m_title;
									}
									else if (seriesBaseXY is IntensitySeriesBase)
									{
										seriesTitle2 = ((IntensitySeriesBase)seriesBaseXY).m_title;
									}
									else if (seriesBaseXY is LineCollection)
									{
										seriesTitle2 = ((LineCollection)seriesBaseXY).m_title;
									}
									else if (seriesBaseXY is BlockSeriesBase)
									{
										seriesTitle2 = ((BlockSeriesBase)seriesBaseXY).m_title;
									}
									if (renderTitleState == RenderTitleState.AutolabelFree || renderTitleState == RenderTitleState.AutolabelLocked)
									{
										// The auto label item is created once and kept on the
										// title; later passes refresh its colour, angle, font,
										// text and owners.
										if (seriesTitle2.m_autoLabelItem == null)
										{
											seriesTitle2.m_autoLabelItem = new AutoLabelItem(new BatchTextDrawItem(seriesBaseXY, seriesTitle2, seriesTitle2.m_strTitleText, (default(PointFloat)).ToRenderingType(), font, seriesTitle2.m_color, RenderingDefinitions.Alignment.Center, RenderingDefinitions.Alignment.Center, seriesTitle2.m_dAngle, ref aRect));
										}
										else
										{
											seriesTitle2.m_autoLabelItem.m_drawItem.m_color = seriesTitle2.m_color;
											seriesTitle2.m_autoLabelItem.m_drawItem.m_dAngle = seriesTitle2.m_dAngle;
											seriesTitle2.m_autoLabelItem.m_drawItem.m_font = font;
											seriesTitle2.m_autoLabelItem.m_drawItem.m_objectRelated = seriesBaseXY;
											seriesTitle2.m_autoLabelItem.m_drawItem.m_strText = seriesTitle2.m_strTitleText;
											seriesTitle2.m_autoLabelItem.m_drawItem.m_titleRelated = seriesTitle2;
											// An unlocked label loses its stored position and
											// candidate locations, so the locator has to place it
											// again.
											if (!seriesTitle2.m_bLockAutoPosition)
											{
												seriesTitle2.m_autoLabelItem.m_locationFormAsValues = new PointDouble2D(double.NaN, double.NaN, null);
												seriesTitle2.m_autoLabelItem.m_aAvailableLocations = null;
											}
										}
										autoLabelItem = seriesTitle2.m_autoLabelItem;
									}
								}
								else if (seriesBaseXY is ConstantLine)
								{
									ConstantLine constantLine2 = seriesBaseXY as ConstantLine;
									SeriesTitle seriesTitle3 = constantLine2.m_title;
									// Same create-or-refresh rule as above, applied to the
									// constant line title.
									if (renderTitleState == RenderTitleState.AutolabelFree || renderTitleState == RenderTitleState.AutolabelLocked)
									{
										if (seriesTitle3.m_autoLabelItem == null)
										{
											seriesTitle3.m_autoLabelItem = new AutoLabelItem(new BatchTextDrawItem(seriesBaseXY, seriesTitle3, seriesTitle3.m_strTitleText, (default(PointFloat)).ToRenderingType(), font, seriesTitle3.m_color, RenderingDefinitions.Alignment.Center, RenderingDefinitions.Alignment.Center, seriesTitle3.m_dAngle, ref aRect));
										}
										else
										{
											seriesTitle3.m_autoLabelItem.m_drawItem.m_color = seriesTitle3.m_color;
											seriesTitle3.m_autoLabelItem.m_drawItem.m_dAngle = seriesTitle3.m_dAngle;
											seriesTitle3.m_autoLabelItem.m_drawItem.m_font = font;
											seriesTitle3.m_autoLabelItem.m_drawItem.m_objectRelated = seriesBaseXY;
											seriesTitle3.m_autoLabelItem.m_drawItem.m_strText = seriesTitle3.m_strTitleText;
											seriesTitle3.m_autoLabelItem.m_drawItem.m_titleRelated = seriesTitle3;
											if (!seriesTitle3.m_bLockAutoPosition)
											{
												seriesTitle3.m_autoLabelItem.m_locationFormAsValues = new PointDouble2D(double.NaN, double.NaN, null);
												seriesTitle3.m_autoLabelItem.m_aAvailableLocations = null;
											}
										}
										autoLabelItem = seriesTitle3.m_autoLabelItem;
									}
								}
								// Free labels go to the locator for placement; every other title
								// that got a text item counts as a fixed obstacle and is also
								// added to the view's title list.
								if (renderTitleState == RenderTitleState.AutolabelFree)
								{
									if (autoLabelItem != null)
									{
										this.m_viewXY.m_autoLabelLocator.AddItem(autoLabelItem);
									}
								}
								else if (batchTextDrawItem != null)
								{
									this.m_viewXY.m_autoLabelLocator.AddNonMovableTitle(batchTextDrawItem);
									this.m_viewXY.m_listSeriesTitles.Add(batchTextDrawItem);
								}
							}
						}
						else
						{
							// Hidden series: the title of any known type is pulled out of auto
							// placement so no label is kept for it.
							BorderedFilledTitle borderedFilledTitle2 = null;
							if (seriesBaseXY is PointLineSeriesBase)
							{
								borderedFilledTitle2 = ((PointLineSeriesBase)seriesBaseXY).m_title;
							}
							else if (seriesBaseXY is BarSeries)
							{
								borderedFilledTitle2 = ((BarSeries)seriesBaseXY).m_title;
							}
							else if (seriesBaseXY is StockSeries)
							{
								borderedFilledTitle2 = ((StockSeries)seriesBaseXY).m_title;
							}
							else if (seriesBaseXY is IntensitySeriesBase)
							{
								borderedFilledTitle2 = ((IntensitySeriesBase)seriesBaseXY).m_title;
							}
							else if (seriesBaseXY is ConstantLine)
							{
								borderedFilledTitle2 = (seriesBaseXY as ConstantLine).m_title;
							}
							else if (seriesBaseXY is Band)
							{
								borderedFilledTitle2 = (seriesBaseXY as Band).m_title;
							}
							else if (seriesBaseXY is PolygonSeries)
							{
								borderedFilledTitle2 = (seriesBaseXY as PolygonSeries).m_title;
							}
							else if (seriesBaseXY is LineCollection)
							{
								borderedFilledTitle2 = (seriesBaseXY as LineCollection).m_title;
							}
							else if (seriesBaseXY is BlockSeriesBase)
							{
								borderedFilledTitle2 = (seriesBaseXY as BlockSeriesBase).m_title;
							}
							if (borderedFilledTitle2 != null)
							{
								this.m_viewXY.m_autoLabelLocator.RemoveTitle(borderedFilledTitle2);
							}
						}
					}
				}
			}
			// Unclipped titles are drawn in a single batch under the current clip.
			if (lbtitemsNone.Count > 0)
			{
				this.m_rd.DrawRotatedStringBatch(lbtitemsNone, false);
				lbtitemsNone.DisposeAllAndClear<BatchTextDrawItem>();
			}
			// Each stack-limited title is drawn alone, with the clip set to its own series' Y
			// segment.
			if (lbtitemsYed.Count > 0)
			{
				RectangleRD clipRect = this.m_rd.GetClipRect();
				foreach (BatchTextDrawItem batchTextDrawItem2 in lbtitemsYed)
				{
					SeriesTitle seriesTitle4 = batchTextDrawItem2.m_titleRelated as SeriesTitle;
					SeriesBaseXY seriesBaseXY2 = seriesTitle4.m_owner as SeriesBaseXY;
					if (seriesBaseXY2 != null)
					{
						// Defaults when the series has no Y axis: the full height between the top
						// and bottom margins.
						float num7 = (float)this.m_viewXY.m_iMarginTop;
						float num8 = (float)(this.m_iClientSizeH - this.m_viewXY.m_iMarginTop - this.m_viewXY.m_iMarginBottom);
						if (seriesBaseXY2.m_axisY != null)
						{
							seriesBaseXY2.m_axisY.GetGraphSegmentTopAndHeight(out num7, out num8);
						}
						// Clip to the inner graph width and this series' segment height.
						this.m_rd.SetClipRect(new RectangleRD(this.m_viewXY.m_drawRoundGraphRectInside.X, num7, this.m_viewXY.m_drawRoundGraphRectInside.Width, num8));
						this.m_rd.DrawRotatedString(batchTextDrawItem2);
					}
				}
				// The clip active before this block is restored, so later drawing is not left with
				// a segment clip.
				this.m_rd.SetClipRect(clipRect);
				lbtitemsYed.DisposeAllAndClear<BatchTextDrawItem>();
			}
			// Margin-limited titles are drawn as one batch clipped to the inner graph rectangle,
			// then the previous clip is restored and the items disposed.
			if (lbtitemsClipped.Count > 0)
			{
				RectangleRD clipRect2 = this.m_rd.GetClipRect();
				this.m_rd.SetClipRect(this.m_viewXY.m_drawRoundGraphRectInside);
				this.m_rd.DrawRotatedStringBatch(lbtitemsClipped, false);
				this.m_rd.SetClipRect(clipRect2);
				lbtitemsClipped.DisposeAllAndClear<BatchTextDrawItem>();
			}
		}
        #endregion // Updated draw mvdb
    }
}
