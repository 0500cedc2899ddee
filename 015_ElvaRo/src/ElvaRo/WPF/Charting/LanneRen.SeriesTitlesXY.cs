/*
 * Lays out and draws the titles of the XY view's series, one Y axis at a time, and keeps the
 * view's m_autoLabelLocator in step with them. For each visible series it picks a placement mode
 * from the title's drag, auto-placement and lock flags, works out an anchor point, fills the
 * title's background and border, and queues text items into one of three lists by how they must be
 * clipped. Every processed title gets its m_rectDraw refreshed and is handed to the locator,
 * either as a movable item or as a non-movable title. Titles of hidden series are removed from the
 * locator. After all axes are walked, the three lists are drawn, each under its own clip
 * rectangle, and the previous clip is put back each time.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting
{
	public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		/// <summary>
		/// Throws ChartException when a visible series cannot be bound to its X or Y axis, so a bad
		/// axis index stops the whole title pass partway, after some titles have already been
		/// filled.
		/// </summary>
		private void DrawSeriesTitlesXY()
		{
			// Set only on the aligned paths; every other placement gets its position from
			// pointFloat.
			float titleX;
			float titleY;
			// The alignments and pointFloat live outside the loops, so a series that does not set
			// them inherits the values left by the previous series.
			Alignment vertAlignment = Alignment.Center;
			Alignment horizAlignment = Alignment.Center;
			new PointFloat(0f, 0f);
			PointFloat pointFloat = new PointFloat(0f, 0f);
			// Text items are split by clipping: titleRects is drawn unclipped, marginClippedRects
			// under the view's rbluo clip, and segmentClippedRects under each series' own Y
			// segment.
			List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> titleRects = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
			List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> marginClippedRects = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
			List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> segmentClippedRects = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
			// targetRects is reassigned only for the series-title and ConstantLine branches.
			// Polygon and Band series never add to it, because they set skipRendering.
			List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> targetRects = titleRects;
			if (this.m_viewXY.m_listYAxes != null)
			{
				foreach (Axes.AxisY axisY in this.m_viewXY.m_listYAxes)
				{
					IList<SeriesXY.SeriesBaseXY> seriesOfAxisY = this.m_viewXY.GetSeriesOfAxisY(axisY);
					// Every series of this axis shares one segmentTop and segmentHeight. These
					// bound the vertical alignment and the stack-segment clipping below.
					axisY.GetGraphSegmentTopAndHeight(out float segmentTop, out float segmentHeight);
					foreach (SeriesXY.SeriesBaseXY seriesBaseXY in seriesOfAxisY)
					{
						bool skipRendering = false;
						Titles.BorderedFilledTitle borderedFilledTitle = null;
						bool limitInsideMargins = true;
						if (seriesBaseXY.m_bVisible)
						{
							// A series that cannot highlight against this view is re-parented to
							// it before its axes are assigned.
							if (!seriesBaseXY.CanHighlight(this.m_viewXY))
							{
								seriesBaseXY.SetNewParent(this.m_viewXY);
							}
							if (!this.m_viewXY.AssignSeriesXAxis(seriesBaseXY))
							{
								throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, tawgm.rbqwg(78394), false);
							}
							if (!this.m_viewXY.AssignSeriesYAxis(seriesBaseXY))
							{
								throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, tawgm.rbqwg(78329), false);
							}
							ElvaRo.WPF.Charting.TitlePlacement placement = ElvaRo.WPF.Charting.TitlePlacement.Undefined;
							// The six series types handled here all carry a SeriesTitle in
							// m_title. The chain below picks it out, so seriesTitle is never null
							// after it.
							if (seriesBaseXY is SeriesXY.PointLineSeriesBase || seriesBaseXY is SeriesXY.BarSeries || seriesBaseXY is SeriesXY.StockSeries || seriesBaseXY is SeriesXY.IntensitySeriesBase || seriesBaseXY is SeriesXY.LineCollection || seriesBaseXY is SeriesXY.BlockSeriesBase)
							{
								Titles.SeriesTitle seriesTitle = null;
								if (seriesBaseXY is SeriesXY.PointLineSeriesBase pointLineSeriesBase)
								{
									seriesTitle = pointLineSeriesBase.m_title;
								}
								else if (seriesBaseXY is SeriesXY.BarSeries barSeries)
								{
									seriesTitle = barSeries.m_title;
								}
								else if (seriesBaseXY is SeriesXY.StockSeries stockSeries)
								{
									seriesTitle = stockSeries.m_title;
								}
								else if (seriesBaseXY is SeriesXY.IntensitySeriesBase intensitySeriesBase)
								{
									seriesTitle = intensitySeriesBase.m_title;
								}
								else if (seriesBaseXY is SeriesXY.LineCollection lineCollection)
								{
									seriesTitle = lineCollection.m_title;
								}
								else if (seriesBaseXY is SeriesXY.BlockSeriesBase blockSeriesBase)
								{
									seriesTitle = blockSeriesBase.m_title;
								}
								// Stack-segment limiting takes precedence over the title's own
								// margin flag when choosing the target list.
								if (seriesBaseXY.m_bLimitYToStackSegment)
								{
									targetRects = segmentClippedRects;
								}
								else if (seriesTitle.m_bLimitInsideGraphMargins)
								{
									targetRects = marginClippedRects;
								}
								else
								{
									targetRects = titleRects;
								}
								// An invisible title is skipped. With auto-placement on, the
								// series' points are still registered with the locator for
								// point-line, line-collection and block series.
								if (!seriesTitle.m_bVisible)
								{
									if (this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
									{
										if (seriesBaseXY is SeriesXY.PointLineSeriesBase)
										{
											this.m_viewXY.m_autoLabelLocator.AddSeriesPoints(seriesBaseXY as SeriesXY.PointLineSeriesBase);
										}
										else if (seriesBaseXY is SeriesXY.LineCollection)
										{
											this.m_viewXY.m_autoLabelLocator.AddSeriesPoints(seriesBaseXY as SeriesXY.LineCollection);
										}
										else if (seriesBaseXY is SeriesXY.BlockSeriesBase)
										{
											this.m_viewXY.m_autoLabelLocator.AddSeriesPoints(seriesBaseXY as SeriesXY.BlockSeriesBase);
										}
									}
									continue;
								}
								borderedFilledTitle = seriesTitle;
								// Placement order: a dragged title is UserPositioned. Otherwise,
								// with the locator's auto-placement on, a title without
								// m_bAutoPlacement is Aligned, a locked one is AutoLocked and the
								// rest are Auto. With auto-placement off, the title is always
								// Aligned.
								if (seriesTitle.m_bDraggedByUser)
								{
									placement = ElvaRo.WPF.Charting.TitlePlacement.UserPositioned;
								}
								else if (this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
								{
									if (!seriesTitle.m_bAutoPlacement)
									{
										placement = ElvaRo.WPF.Charting.TitlePlacement.Aligned;
									}
									else if (seriesTitle.m_bLockAutoPosition)
									{
										placement = ElvaRo.WPF.Charting.TitlePlacement.AutoLocked;
									}
									else
									{
										placement = ElvaRo.WPF.Charting.TitlePlacement.Auto;
									}
								}
								else
								{
									placement = ElvaRo.WPF.Charting.TitlePlacement.Aligned;
								}
								// Only Aligned titles get a computed anchor here; UserPositioned
								// and AutoLocked positions are computed after the shared checks
								// below.
								if (placement == ElvaRo.WPF.Charting.TitlePlacement.Aligned)
								{
									bool outerBorder = seriesTitle.m_border.m_style == BorderType.Outer;
									float borderWidth = (float)seriesTitle.m_border.m_dWidth;
									limitInsideMargins = seriesTitle.m_bLimitInsideGraphMargins;
									titleX = 0f;
									titleY = 0f;
									// Any horizontal value other than Left or Center falls to the
									// right-edge branch. Example with m_iMarginLeft 50, rbixd 800,
									// m_iMarginRight 30 and an Outer border of width 2: Left gives
									// 51 + 2 = 53, the right branch gives 800 - 30 - 1 - 2 = 767.
									if (seriesTitle.m_enumHorizAlign == AlignmentHorizontal.Left)
									{
										titleX = (float)(this.m_viewXY.m_iMarginLeft + 1);
										if (outerBorder)
										{
											titleX = titleX + borderWidth;
										}
										// A left-placed title uses Alignment.Far and a
										// right-placed one uses Near, so the text extends inward
										// from the anchor.
										horizAlignment = Alignment.Far;
									}
									else if (seriesTitle.m_enumHorizAlign != AlignmentHorizontal.Center)
									{
										titleX = (float)(this.rbixd - this.m_viewXY.m_iMarginRight - 1);
										if (outerBorder)
										{
											titleX = titleX - borderWidth;
										}
										horizAlignment = Alignment.Near;
									}
									else
									{
										// Integer division happens before the float cast: with 51,
										// 800 and 30 the sum is 821 and the centre is 410, not
										// 410.5.
										titleX = (float)((this.m_viewXY.m_iMarginLeft + this.rbixd - this.m_viewXY.m_iMarginRight) / 2);
										horizAlignment = Alignment.Center;
									}
									// Vertical anchors come from the axis segment, not the whole
									// graph. A Top title sits at segmentTop, inset by an Outer
									// border width, and a bottom title sits at segmentTop +
									// segmentHeight.
									if (seriesTitle.m_enumVertAlign == AlignmentVertical.Top)
									{
										titleY = segmentTop;
										if (outerBorder)
										{
											titleY = titleY + borderWidth;
										}
										vertAlignment = Alignment.Far;
									}
									else if (seriesTitle.m_enumVertAlign != AlignmentVertical.Center)
									{
										titleY = segmentTop + segmentHeight;
										if (outerBorder)
										{
											titleY = titleY - borderWidth;
										}
										vertAlignment = Alignment.Near;
									}
									else
									{
										// When this condition fails, titleY keeps its start value
										// of 0. Otherwise it is the segment midpoint, for example
										// top 40 and height 200 give 140.
										if (!(seriesBaseXY is SeriesXY.PolygonSeries) || seriesTitle.m_enumHorizAlign != AlignmentHorizontal.Center)
										{
											titleY = (segmentTop + segmentTop + segmentHeight) / 2f;
										}
										vertAlignment = Alignment.Center;
									}
									// The user offset is applied after alignment and border
									// insets, so it shifts the title relative to the aligned
									// anchor.
									titleX = titleX + seriesTitle.m_offset.m_iX;
									titleY = titleY + seriesTitle.m_offset.m_iY;
									if (seriesTitle.m_shadow.m_style == TextShadowStyle.DropShadow)
									{
										new PointFloat(titleX + seriesTitle.m_shadow.m_offset.m_iX, titleY + seriesTitle.m_shadow.m_offset.m_iY);
									}
									else if (seriesTitle.m_shadow.m_style == TextShadowStyle.HighContrast)
									{
										new PointFloat(titleX, titleY);
									}
									pointFloat = new PointFloat(titleX, titleY);
								}
							}
							else if (seriesBaseXY is SeriesXY.PolygonSeries)
							{
								// Polygon titles are never filled or queued for drawing here
								// (skipRendering). The code only decides their placement, updates
								// m_rectDraw and removes dragged ones from the locator.
								skipRendering = true;
								placement = ElvaRo.WPF.Charting.TitlePlacement.Undefined;
								Titles.PolygonSeriesTitle polygonTitle = (seriesBaseXY as SeriesXY.PolygonSeries).m_title;
								if (!polygonTitle.m_bVisible)
								{
									continue;
								}
								borderedFilledTitle = polygonTitle;
								if (polygonTitle.m_bDraggedByUser)
								{
									placement = ElvaRo.WPF.Charting.TitlePlacement.UserPositioned;
								}
								else if (this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
								{
									if (!polygonTitle.m_bAutoPlacement)
									{
										placement = ElvaRo.WPF.Charting.TitlePlacement.Aligned;
									}
									else if (polygonTitle.m_bLockAutoPosition)
									{
										placement = ElvaRo.WPF.Charting.TitlePlacement.AutoLocked;
									}
									else
									{
										placement = ElvaRo.WPF.Charting.TitlePlacement.Auto;
									}
								}
								else
								{
									placement = ElvaRo.WPF.Charting.TitlePlacement.Aligned;
								}
							}
							else if (seriesBaseXY is SeriesXY.ConstantLine)
							{
								SeriesXY.ConstantLine constantLine = seriesBaseXY as SeriesXY.ConstantLine;
								Titles.SeriesTitle lineTitle = constantLine.m_title;
								if (!lineTitle.m_bVisible)
								{
									continue;
								}
								// Same list choice as for the other series titles. It must be
								// redone per series because targetRects carries the previous
								// series' list.
								if (seriesBaseXY.m_bLimitYToStackSegment)
								{
									targetRects = segmentClippedRects;
								}
								else if (lineTitle.m_bLimitInsideGraphMargins)
								{
									targetRects = marginClippedRects;
								}
								else
								{
									targetRects = titleRects;
								}
								borderedFilledTitle = lineTitle;
								limitInsideMargins = lineTitle.m_bLimitInsideGraphMargins;
								if (lineTitle.m_bDraggedByUser)
								{
									placement = ElvaRo.WPF.Charting.TitlePlacement.UserPositioned;
								}
								else if (this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
								{
									if (!lineTitle.m_bAutoPlacement)
									{
										placement = ElvaRo.WPF.Charting.TitlePlacement.Aligned;
									}
									else if (lineTitle.m_bLockAutoPosition)
									{
										placement = ElvaRo.WPF.Charting.TitlePlacement.AutoLocked;
									}
									else
									{
										placement = ElvaRo.WPF.Charting.TitlePlacement.Auto;
									}
								}
								else
								{
									placement = ElvaRo.WPF.Charting.TitlePlacement.Aligned;
								}
								if (placement == ElvaRo.WPF.Charting.TitlePlacement.Aligned)
								{
									if (lineTitle.m_enumHorizAlign == AlignmentHorizontal.Left)
									{
										titleX = (float)(this.m_viewXY.m_iMarginLeft + 1);
										if (lineTitle.m_border.m_style == BorderType.Outer)
										{
											titleX = titleX + (float)lineTitle.m_border.m_dWidth;
										}
										horizAlignment = Alignment.Far;
									}
									else if (lineTitle.m_enumHorizAlign != AlignmentHorizontal.Center)
									{
										titleX = (float)(this.rbixd - this.m_viewXY.m_iMarginRight - 1);
										if (lineTitle.m_border.m_style == BorderType.Outer)
										{
											titleX = titleX - (float)lineTitle.m_border.m_dWidth;
										}
										horizAlignment = Alignment.Near;
									}
									else
									{
										titleX = (float)((this.m_viewXY.m_iMarginLeft + this.rbixd - this.m_viewXY.m_iMarginRight) / 2);
										horizAlignment = Alignment.Center;
									}
									// A constant line's title is anchored vertically at the line's
									// value converted to a coordinate within this axis segment,
									// after passing through MathRoutines.rblfn.
									titleY = (float)MathRoutines.rblfn(constantLine.m_axisY.ValueToCoord(constantLine.m_dValue, segmentTop, segmentHeight));
									// The vertical alignments here are the reverse of the
									// series-title case: Top uses Near and adds the border width,
									// and any non-Center value uses Far and subtracts it.
									if (lineTitle.m_enumVertAlign == AlignmentVertical.Top)
									{
										vertAlignment = Alignment.Near;
										if (lineTitle.m_border.m_style == BorderType.Outer)
										{
											titleY = titleY + (float)lineTitle.m_border.m_dWidth;
										}
									}
									else if (lineTitle.m_enumVertAlign != AlignmentVertical.Center)
									{
										vertAlignment = Alignment.Far;
										if (lineTitle.m_border.m_style == BorderType.Outer)
										{
											titleY = titleY - (float)lineTitle.m_border.m_dWidth;
										}
									}
									else
									{
										vertAlignment = Alignment.Center;
									}
									// A stack-limited constant line drops its title when the
									// anchor lies more than half a text height outside the
									// segment. With segmentTop 100, height 200 and text height 20,
									// titles are kept for titleY from 90 to 310.
									if (constantLine.m_bLimitYToStackSegment)
									{
										global::ElvaRo.RenderingDefinitions.SharedFont font = borderedFilledTitle.m_font;
										// The text is measured with the full-size font only when
										// no measurement is cached yet, and that result stays in
										// m_rectTextMeasured.
										if (borderedFilledTitle.m_rectTextMeasured == RectangleRD.Empty)
										{
											borderedFilledTitle.m_rectTextMeasured = this.rbjbe(borderedFilledTitle.m_strTitleText, font);
										}
										float halfHeight = borderedFilledTitle.m_rectTextMeasured.Height / 2f;
										if (titleY < segmentTop - halfHeight || segmentTop + segmentHeight + halfHeight < titleY)
										{
											continue;
										}
									}
									titleX = titleX + lineTitle.m_offset.m_iX;
									titleY = titleY + lineTitle.m_offset.m_iY;
									if (lineTitle.m_shadow.m_style == TextShadowStyle.DropShadow)
									{
										new PointFloat(titleX + lineTitle.m_shadow.m_offset.m_iX, titleY + lineTitle.m_shadow.m_offset.m_iY);
									}
									else if (lineTitle.m_shadow.m_style == TextShadowStyle.HighContrast)
									{
										new PointFloat(titleX, titleY);
									}
									pointFloat = new PointFloat(titleX, titleY);
								}
							}
							else if (seriesBaseXY is SeriesXY.Band)
							{
								skipRendering = true;
								Titles.SeriesTitle bandTitle = (seriesBaseXY as SeriesXY.Band).m_title;
								if (!bandTitle.m_bVisible)
								{
									continue;
								}
								borderedFilledTitle = bandTitle;
								if (bandTitle.m_bDraggedByUser)
								{
									placement = ElvaRo.WPF.Charting.TitlePlacement.UserPositioned;
								}
								else if (this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
								{
									if (!bandTitle.m_bAutoPlacement)
									{
										placement = ElvaRo.WPF.Charting.TitlePlacement.Aligned;
									}
									else if (bandTitle.m_bLockAutoPosition)
									{
										placement = ElvaRo.WPF.Charting.TitlePlacement.AutoLocked;
									}
									else
									{
										placement = ElvaRo.WPF.Charting.TitlePlacement.Auto;
									}
								}
								else
								{
									placement = ElvaRo.WPF.Charting.TitlePlacement.Aligned;
								}
							}
							// borderedFilledTitle stays null for series types none of the branches
							// above handle, so those series do nothing further here.
							if (borderedFilledTitle != null && borderedFilledTitle.m_bVisible)
							{
								// A title the user dragged leaves the locator's movable set; its
								// series' points are registered again in its place.
								if (placement == ElvaRo.WPF.Charting.TitlePlacement.UserPositioned && this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
								{
									this.m_viewXY.m_autoLabelLocator.RemoveTitle(borderedFilledTitle);
									if (seriesBaseXY is SeriesXY.PointLineSeriesBase)
									{
										this.m_viewXY.m_autoLabelLocator.AddSeriesPoints(seriesBaseXY as SeriesXY.PointLineSeriesBase);
									}
									else if (seriesBaseXY is SeriesXY.LineCollection)
									{
										this.m_viewXY.m_autoLabelLocator.AddSeriesPoints(seriesBaseXY as SeriesXY.LineCollection);
									}
									else if (seriesBaseXY is SeriesXY.BlockSeriesBase)
									{
										this.m_viewXY.m_autoLabelLocator.AddSeriesPoints(seriesBaseXY as SeriesXY.BlockSeriesBase);
									}
								}
								// Titles are laid out and drawn with a font at 90% of the
								// configured size, for example 10 becomes 9.
								global::ElvaRo.RenderingDefinitions.SharedFont titleFont = new global::ElvaRo.RenderingDefinitions.SharedFont(borderedFilledTitle.m_font, borderedFilledTitle.m_font.Size * 0.9f);
								// The cached measurement is swapped for the 90% measurement during
								// layout and restored afterwards, so the title's stored extent
								// keeps the full-size value between passes.
								RectangleRD savedExtent = borderedFilledTitle.m_rectTextMeasured;
								borderedFilledTitle.m_rectTextMeasured = this.rbjbe(borderedFilledTitle.m_strTitleText, titleFont);
								if (placement == ElvaRo.WPF.Charting.TitlePlacement.UserPositioned)
								{
									// CalculateTitlePosition receives both alignments by ref and
									// may change them along with the returned point.
									pointFloat = this.CalculateTitlePosition(borderedFilledTitle, ref vertAlignment, ref horizAlignment);
									new PointFloat(pointFloat.X + borderedFilledTitle.m_shadow.m_offset.m_iX, pointFloat.Y + borderedFilledTitle.m_shadow.m_offset.m_iY);
								}
								else if (placement == ElvaRo.WPF.Charting.TitlePlacement.AutoLocked)
								{
									// AutoLocked titles are pinned to their stored value position,
									// converted through the series' X and Y axes and truncated to
									// whole pixels, and are centred on that point.
									pointFloat.X = (int)seriesBaseXY.m_axisX.ValueToCoordPx(borderedFilledTitle.m_pointLockedValuePosition.X, false, null);
									pointFloat.Y = (int)seriesBaseXY.m_axisY.ValueToCoord(borderedFilledTitle.m_pointLockedValuePosition.Y, segmentTop, segmentHeight);
									horizAlignment = Alignment.Center;
									vertAlignment = Alignment.Center;
								}
								// The item takes m_rectTextMeasured by ref, and it is re-measured
								// with the reduced font on the next line into m_rectFTextMeasured.
								global::ElvaRo.RenderingDefinitions.BatchTextDrawItem titleRect = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(seriesBaseXY, borderedFilledTitle, borderedFilledTitle.m_strTitleText, pointFloat.ToRenderingType(), titleFont, borderedFilledTitle.m_color, (global::ElvaRo.RenderingDefinitions.Alignment)horizAlignment, (global::ElvaRo.RenderingDefinitions.Alignment)vertAlignment, borderedFilledTitle.m_dAngle, ref borderedFilledTitle.m_rectTextMeasured);
								titleRect.m_rectFTextMeasured = this.rbjbe(borderedFilledTitle.m_strTitleText, titleFont);
								// rbjol gets the item and rbjbe as its measuring function. The
								// point it returns is treated as the title's centre when the
								// bounds are built on the next line.
								PointFloat alignmentPoint = rbjol(titleRect, this.rbjbe).ToChartType();
								// Example: a centre of (200, 100) with a 60 × 20 measured extent
								// gives bounds at (170, 90), 60 wide and 20 high.
								RectangleRD titleBounds = new RectangleRD(alignmentPoint.X - borderedFilledTitle.m_rectTextMeasured.Width / 2f, alignmentPoint.Y - borderedFilledTitle.m_rectTextMeasured.Height / 2f, borderedFilledTitle.m_rectTextMeasured.Width, borderedFilledTitle.m_rectTextMeasured.Height);
								// m_rectDraw keeps the bounds truncated to whole pixels, so 170.7
								// is stored as 170.
								borderedFilledTitle.m_rectDraw = new RectangleRD((float)((int)titleBounds.Left), (float)((int)titleBounds.Top), (float)((int)titleBounds.Width), (float)((int)titleBounds.Height));
								RectangleRD savedClip = new RectangleRD();
								// Auto titles are neither filled nor queued here. Polygon and Band
								// titles are skipped too.
								if (!skipRendering && placement != ElvaRo.WPF.Charting.TitlePlacement.Auto)
								{
									// The segment clip is set only around the background and
									// border fill. The text itself is clipped later, when its list
									// is drawn.
									savedClip = this.m_rdGDI.GetClipRect();
									if (seriesBaseXY.m_bLimitYToStackSegment)
									{
										this.m_rdGDI.SetClipRect(new RectangleRD(savedClip.X, segmentTop, savedClip.Width, segmentHeight));
									}
									this.RenderBorderedFill(titleBounds, new PointFloat(0.5f, 0.5f), borderedFilledTitle.m_fill, limitInsideMargins, this.m_viewXY.rblup, borderedFilledTitle.m_dAngle, borderedFilledTitle.m_border.m_style, (float)borderedFilledTitle.m_border.m_dWidth, borderedFilledTitle.m_border.m_color1, borderedFilledTitle.m_border.m_color2);
									// Only the title the view currently records under the mouse,
									// with a highlight style set, gets the highlight colour from
									// rbjwa.
									if (borderedFilledTitle == this.m_viewXY.mibMouseOn.Item && borderedFilledTitle.m_mouseHighlight != Highlight.None)
									{
										titleRect.m_color = this.rbjwa(borderedFilledTitle);
									}
									if (seriesBaseXY.m_bLimitYToStackSegment)
									{
										this.m_rdGDI.SetClipRect(savedClip);
									}
									// The shadow items are added before the main text item, so
									// they come earlier in the same list.
									targetRects.AddRange(borderedFilledTitle.m_shadow.MakeShadowBatchTextDrawItems(titleRect));
									targetRects.Add(titleRect);
								}
								else
								{
									// A null titleRect tells the locator step below not to
									// register this title as non-movable.
									titleRect = null;
								}
								borderedFilledTitle.m_rectTextMeasured = savedExtent;
								ElvaRo.WPF.Charting.Titles.AutoLabelItem treeEdge = null;
								// The truncated draw rectangle is copied because the AutoLabelItem
								// constructor takes the rectangle by ref.
								RectangleRD boundsRect = new RectangleRD(borderedFilledTitle.m_rectDraw.Location, borderedFilledTitle.m_rectDraw.Size);
								if (seriesBaseXY is SeriesXY.PointLineSeriesBase || seriesBaseXY is SeriesXY.BarSeries || seriesBaseXY is SeriesXY.StockSeries || seriesBaseXY is SeriesXY.IntensitySeriesBase || seriesBaseXY is SeriesXY.LineCollection || seriesBaseXY is SeriesXY.BlockSeriesBase)
								{
									Titles.SeriesTitle autoTitle = null;
									if (seriesBaseXY is SeriesXY.PointLineSeriesBase)
									{
										autoTitle = (seriesBaseXY as SeriesXY.PointLineSeriesBase).m_title;
									}
									else if (seriesBaseXY is SeriesXY.BarSeries)
									{
										autoTitle = (seriesBaseXY as SeriesXY.BarSeries).m_title;
									}
									else if (seriesBaseXY is SeriesXY.StockSeries)
									{
										autoTitle = (seriesBaseXY as SeriesXY.StockSeries).m_title;
									}
									else if (seriesBaseXY is SeriesXY.IntensitySeriesBase)
									{
										autoTitle = (seriesBaseXY as SeriesXY.IntensitySeriesBase).m_title;
									}
									else if (seriesBaseXY is SeriesXY.LineCollection)
									{
										autoTitle = (seriesBaseXY as SeriesXY.LineCollection).m_title;
									}
									else if (seriesBaseXY is SeriesXY.BlockSeriesBase)
									{
										autoTitle = (seriesBaseXY as SeriesXY.BlockSeriesBase).m_title;
									}
									// The auto-label item is created once per title and reused. On
									// reuse its drawing fields are refreshed from the current
									// title and reduced font.
									if (placement == ElvaRo.WPF.Charting.TitlePlacement.Auto || placement == ElvaRo.WPF.Charting.TitlePlacement.AutoLocked)
									{
										if (autoTitle.m_autoLabelItem == null)
										{
											autoTitle.m_autoLabelItem = new ElvaRo.WPF.Charting.Titles.AutoLabelItem(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(seriesBaseXY, autoTitle, autoTitle.m_strTitleText, new ElvaRo.RenderingDefinitions.PointFloat(), titleFont, autoTitle.m_color, global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, autoTitle.m_dAngle, ref boundsRect));
										}
										else
										{
											autoTitle.m_autoLabelItem.m_drawItem.m_color = autoTitle.m_color;
											autoTitle.m_autoLabelItem.m_drawItem.m_dAngle = autoTitle.m_dAngle;
											autoTitle.m_autoLabelItem.m_drawItem.m_font = titleFont;
											autoTitle.m_autoLabelItem.m_drawItem.m_objectRelated = seriesBaseXY;
											autoTitle.m_autoLabelItem.m_drawItem.m_strText = autoTitle.m_strTitleText;
											autoTitle.m_autoLabelItem.m_drawItem.m_titleRelated = autoTitle;
											// An unlocked title has its stored value location
											// reset to (NaN, NaN) and its available locations
											// dropped, so the locator keeps no earlier placement
											// for it.
											if (!autoTitle.m_bLockAutoPosition)
											{
												autoTitle.m_autoLabelItem.m_locationFormAsValues = new PointDouble2D(Double.NaN, Double.NaN);
												autoTitle.m_autoLabelItem.m_aAvailableLocations = null;
											}
										}
										// Only Auto and AutoLocked titles of these series types
										// get a treeEdge; polygon and band titles never do.
										treeEdge = autoTitle.m_autoLabelItem;
									}
								}
								else if (seriesBaseXY is SeriesXY.ConstantLine)
								{
									Titles.SeriesTitle constantLineTitle = (seriesBaseXY as SeriesXY.ConstantLine).m_title;
									if (placement == ElvaRo.WPF.Charting.TitlePlacement.Auto || placement == ElvaRo.WPF.Charting.TitlePlacement.AutoLocked)
									{
										if (constantLineTitle.m_autoLabelItem == null)
										{
											constantLineTitle.m_autoLabelItem = new ElvaRo.WPF.Charting.Titles.AutoLabelItem(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(seriesBaseXY, constantLineTitle, constantLineTitle.m_strTitleText, new ElvaRo.RenderingDefinitions.PointFloat(), titleFont, constantLineTitle.m_color, global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, constantLineTitle.m_dAngle, ref boundsRect));
										}
										else
										{
											constantLineTitle.m_autoLabelItem.m_drawItem.m_color = constantLineTitle.m_color;
											constantLineTitle.m_autoLabelItem.m_drawItem.m_dAngle = constantLineTitle.m_dAngle;
											constantLineTitle.m_autoLabelItem.m_drawItem.m_font = titleFont;
											constantLineTitle.m_autoLabelItem.m_drawItem.m_objectRelated = seriesBaseXY;
											constantLineTitle.m_autoLabelItem.m_drawItem.m_strText = constantLineTitle.m_strTitleText;
											constantLineTitle.m_autoLabelItem.m_drawItem.m_titleRelated = constantLineTitle;
											if (!constantLineTitle.m_bLockAutoPosition)
											{
												constantLineTitle.m_autoLabelItem.m_locationFormAsValues = new PointDouble2D(Double.NaN, Double.NaN);
												constantLineTitle.m_autoLabelItem.m_aAvailableLocations = null;
											}
										}
										treeEdge = constantLineTitle.m_autoLabelItem;
									}
								}
								// Auto titles go to the locator as movable items. Titles drawn
								// here (Aligned, UserPositioned, AutoLocked) are registered as
								// non-movable through their draw item.
								if (placement == ElvaRo.WPF.Charting.TitlePlacement.Auto)
								{
									if (treeEdge != null)
									{
										this.m_viewXY.m_autoLabelLocator.AddItem(treeEdge);
									}
								}
								else if (titleRect != null)
								{
									this.m_viewXY.m_autoLabelLocator.AddNonMovableTitle(titleRect);
								}
							}
						}
						else
						{
							// A hidden series removes its title from the locator, so a title left
							// from an earlier pass is no longer tracked. This covers all nine
							// series types with titles.
							Titles.BorderedFilledTitle hiddenTitle = null;
							if (seriesBaseXY is SeriesXY.PointLineSeriesBase)
							{
								hiddenTitle = (seriesBaseXY as SeriesXY.PointLineSeriesBase).m_title;
							}
							else if (seriesBaseXY is SeriesXY.BarSeries)
							{
								hiddenTitle = (seriesBaseXY as SeriesXY.BarSeries).m_title;
							}
							else if (seriesBaseXY is SeriesXY.StockSeries)
							{
								hiddenTitle = (seriesBaseXY as SeriesXY.StockSeries).m_title;
							}
							else if (seriesBaseXY is SeriesXY.IntensitySeriesBase)
							{
								hiddenTitle = (seriesBaseXY as SeriesXY.IntensitySeriesBase).m_title;
							}
							else if (seriesBaseXY is SeriesXY.ConstantLine)
							{
								hiddenTitle = (seriesBaseXY as SeriesXY.ConstantLine).m_title;
							}
							else if (seriesBaseXY is SeriesXY.Band)
							{
								hiddenTitle = (seriesBaseXY as SeriesXY.Band).m_title;
							}
							else if (seriesBaseXY is SeriesXY.PolygonSeries)
							{
								hiddenTitle = (seriesBaseXY as SeriesXY.PolygonSeries).m_title;
							}
							else if (seriesBaseXY is SeriesXY.LineCollection)
							{
								hiddenTitle = (seriesBaseXY as SeriesXY.LineCollection).m_title;
							}
							else if (seriesBaseXY is SeriesXY.BlockSeriesBase)
							{
								hiddenTitle = (seriesBaseXY as SeriesXY.BlockSeriesBase).m_title;
							}
							if (hiddenTitle != null)
							{
								this.m_viewXY.m_autoLabelLocator.RemoveTitle(hiddenTitle);
							}
						}
					}
				}
			}
			// Unclipped titles from every axis are drawn together in one batch call.
			if (titleRects.Count > 0)
			{
				this.m_rdGDI.DrawRotatedStringBatch(titleRects);
			}
			// Segment-limited titles are drawn one at a time, because each needs the clip of its
			// own series' Y segment.
			if (segmentClippedRects.Count > 0)
			{
				RectangleRD savedSegmentClip = this.m_rdGDI.GetClipRect();
				foreach (global::ElvaRo.RenderingDefinitions.BatchTextDrawItem segmentRect in segmentClippedRects)
				{
					SeriesXY.SeriesBaseXY rectSeries = segmentRect.m_objectRelated as SeriesXY.SeriesBaseXY;
					if (rectSeries != null)
					{
						// Without a Y axis, the clip spans from the top margin to the bottom
						// margin: m_iMarginTop 20, rbixc 600 and m_iMarginBottom 40 give top 20
						// and height 540.
						float top = this.m_viewXY.m_iMarginTop;
						float height = (float)(this.rbixc - top - this.m_viewXY.m_iMarginBottom);
						if (rectSeries.m_axisY != null)
						{
							rectSeries.m_axisY.GetGraphSegmentTopAndHeight(out top, out height);
						}
						// The horizontal extent of the clip comes from rblup; only the vertical
						// range changes per series.
						this.m_rdGDI.SetClipRect(new RectangleRD(this.m_viewXY.rblup.X, top, this.m_viewXY.rblup.Width, height));
						this.m_rdGDI.DrawRotatedAnchoredString(segmentRect.m_strText, segmentRect.m_pnLocation, segmentRect.m_pnAnchor, segmentRect.m_enumHorizontalAlign, segmentRect.m_enumVerticalAlign, segmentRect.m_font, segmentRect.m_color, segmentRect.m_dAngle, ref segmentRect.m_rectFTextMeasured);
					}
				}
				// The clip is restored once, after the whole loop, rather than after each item.
				this.m_rdGDI.SetClipRect(savedSegmentClip);
			}
			if (marginClippedRects.Count > 0)
			{
				RectangleRD savedMarginClip = this.m_rdGDI.GetClipRect();
				// Margin-limited titles share a single clip, rbluo, so they can be drawn in one
				// batch.
				this.m_rdGDI.SetClipRect(this.m_viewXY.rbluo);
				this.m_rdGDI.DrawRotatedStringBatch(marginClippedRects);
				this.m_rdGDI.SetClipRect(savedMarginClip);
			}
		}
	}
}
