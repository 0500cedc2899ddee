// First-commit bodies of LightningChart.VerticalBarsGdi.cs, moved here verbatim (kept out of the build): a rewrite of the GDI vertical-bar pass and its
// rectangle-list fill on names no part declares (gtawf.AddClipRect/BeginClipCombination/SetBaseClipArea/GetCurrentRotationRectangle,
// RectangleRD.CombineRect, ColorRD.Highlight, DrawRectPolygon, chartscaletransforms, ...); the methods in LightningChart.VerticalBarsGdi.cs keep their names
// and carry the bodies of 016's same methods (named there).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Permissions;
using System.Windows.Forms;
using Microsoft.Win32;
using ElvaRo;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WinForms.Charting
	public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
{
    {

		private void RenderBarSeries(AxisX xAxis, RectangleRD fRect, chartscaletransforms winScaling = null)
		{
			float segmentTop = 0.0f;
			float segmentHeight  = 0.0f;
			double minXVal = xAxis.m_dMinimum;
			double maxXVal = xAxis.m_dMaximum;

			// winScaling replaces the X range only for sprite layout and base pixel. Series clip
			// areas below still use the axis minimum and maximum.
			if (winScaling != null)
			{
				minXVal = winScaling.xMin;
				maxXVal = winScaling.xMax;
			}
			int yAxisCount = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0;
			// When ClipOrder is not AreaFirst, the rectangle clip is pushed before the series
			// clip-area combination. Otherwise it is pushed after it. The shadow and bar passes
			// both follow this order.
			bool clipRectFirst = m_dcGDI.ClipOrder != ClipOrder.AreaFirst;
			for (int yAxisIndx = 0; yAxisIndx < yAxisCount; yAxisIndx++)
			{
				AxisY yAxis = m_viewXY.m_listYAxes[yAxisIndx];
				yAxis.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
				var barSeriesList = new List<BarSeries>();
				int maxSeriesLength = 0;
				var zeroPos = yAxis.GetValueAtPosition(0, segmentTop, segmentHeight);
				bool isGroupColored = false;
				int seriesCount = m_viewXY.m_listBarSeries == null ? 0 : m_viewXY.m_listBarSeries.Count;
				for (int barSeriesIndx = 0; barSeriesIndx < seriesCount; barSeriesIndx++)
				{
					BarSeries barSeries = m_viewXY.m_listBarSeries[barSeriesIndx];
					if (!barSeries.m_bVisible) continue;
					// Draw data is built only when the check fails. It is released after the
					// series' labels with FreeDrawData(false).
					if (!barSeries.CheckDrawData(m_viewXY))
						barSeries.CreateDrawData(m_viewXY);
					// X axis validity is checked for every visible series, including those on
					// other X axes. Y axis validity is checked only for series on this X axis.
					// With no Y axes, neither check runs.
					if (!m_viewXY.BarSeriesHasValidXAxis(barSeries))
						throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, Tex.GetString(89239), false);
					if (barSeries.XAxis == xAxis)
					{
						if (!m_viewXY.BarSeriesHasValidYAxis(barSeries))
							throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, Tex.GetString(89298), false);
						if (barSeries.yAxis == yAxis)
						{
							barSeries.GetGroupColored(ref isGroupColored);
							if (!isGroupColored)
							{
								barSeriesList.Add(barSeries);
								// The longest values array among the collected series sets the
								// sprite count passed to the layout.
								int segLen = barSeries.m_aValues.Length;
								if (segLen > maxSeriesLength)
								{
									maxSeriesLength = segLen;
								}
							}
						}
					}
				}
				List<BarSprite> yAxisBarSprites = new List<BarSprite>();
				// CalculateSprites returns how many series were laid out. The first and last
				// sprite are cleared before the check, so an axis that gets no bars this pass
				// keeps no sprite references from an earlier pass.
				int barSerCount = this.CalculateSprites(barSeriesList, maxSeriesLength, ref yAxisBarSprites, minXVal, maxXVal);
				yAxis.m_firstBarSprite = null;
				yAxis.m_lastBarSprite = null;
				if (0 < barSerCount)
				{
					yAxis.m_listBarSprites = yAxisBarSprites;
					int valBasePix = CalculateValueBasePixel(xAxis, barSerCount, yAxisBarSprites, winScaling);
					BarSeriesValueProgression(xAxis, segmentTop, segmentHeight, yAxis, valBasePix, barSerCount, zeroPos, yAxisBarSprites);
					yAxis.m_firstBarSprite = yAxisBarSprites[0];
					yAxis.m_lastBarSprite = yAxisBarSprites[yAxisBarSprites.Count - 1];
				}

				float rectLeft = fRect.Left;
				float rectRight = fRect.Right;
				float rectTop = fRect.Top;
				float rectBottom = fRect.Bottom;

				// This clip area covers the whole plot rectangle and is the base that each series
				// clip area is intersected with.
				ClipAreaGraphics bmpClip = lmtlq.CreateClipArea(fRect, 0.0, ColorRD.White, ColorRD.White, 0.0);

				// Layered is used when no axis layout is set, so the stack-segment limit never
				// applies then.
				YAxesLayout yaxisLayout = YAxesLayout.Layered;
				if (m_viewXY.m_axisLayout != null)
					yaxisLayout = m_viewXY.m_axisLayout.m_YAxesLayout;

				// OrderBy is stable, so series with equal ZIndex keep their list order. The same
				// ordering is used for the shadow pass and the bar pass.
				foreach (BarSeries barSeries in m_viewXY.m_bApplyZIndex? barSeriesList.OrderBy(x => x.ZIndex).ToList() : barSeriesList)
				{
                    ClipAreaGraphics clipArea = null;
                    bool hasClipping = (barSeries.m_aClipAreas != null);
                    if (hasClipping)
					{
						clipArea = CreateClipAreaFromSeriesClip(barSeries, xAxis.m_dMinimum,xAxis.m_dMaximum, segmentTop, segmentHeight);
					}
					if (barSeries.m_shadow.m_bVisible)
					{
						RectangleRD fCompRect = lmtlq.GetCurrentRotationRectangle();
						RectangleRD[] newRects = new RectangleRD[barSeries.m_drawHelper.m_listBarRectangles.Count];
						for (int i = 0; i < barSeries.m_drawHelper.m_listBarRectangles.Count; i++)
						{
							RectangleRD rectShad = barSeries.m_drawHelper.m_listBarRectangles[i];
							// A shadow is kept if either the bar or the bar moved by the shadow
							// offset overlaps fRect. For example, with Right 95, offset X 10 and
							// rectLeft 100, Max(105, 95) = 105 is not below 100, so the shadow is
							// kept. Culled entries get Width 0 and stay in the array, so indexes
							// still match barRects.
							if (!(Math.Max(rectShad.Right + barSeries.m_shadow.m_offset.m_iX, rectShad.Right) < rectLeft ||
								rectRight < Math.Min(rectShad.Left, rectShad.Left + barSeries.m_shadow.m_offset.m_iX) ||
								Math.Max(rectShad.Bottom, rectShad.Bottom + barSeries.m_shadow.m_offset.m_iY) < rectTop ||
								rectBottom < Math.Min(rectShad.Top, rectShad.Top + barSeries.m_shadow.m_offset.m_iY)))
							{
								newRects[i].X = rectShad.X + barSeries.m_shadow.m_offset.m_iX;
								newRects[i].Y = rectShad.Y + barSeries.m_shadow.m_offset.m_iY;
								newRects[i].Width = rectShad.Width;
								newRects[i].Height = rectShad.Height;
							}
							else
							{
								newRects[i].Width = 0;
							}
						}
						ClipAreaGraphics bmpClipShad = lmtlq.CreateClipAreaForPolygon(newRects, barSeries.m_shadow.color,
							barSeries.m_shadow.color, LinePatternRD.Solid, 0, barSeries.m_shadow.color);
						RectangleRD shadowClipRect = fRect;
						// With stacked or segmented Y axes, the clip is reduced to this axis
						// segment band, combined with fRect.
						if (barSeries.m_bLimitYToStackSegment && (yaxisLayout == YAxesLayout.Stacked || yaxisLayout == YAxesLayout.Segmented))
						{
							shadowClipRect = new RectangleRD(fRect.Left, segmentTop, fRect.Width, segmentHeight);
							shadowClipRect.CombineRect(fRect);
						}
						if (clipRectFirst)
						{
							lmtlq.AddClipRect(shadowClipRect);
						}
						if (hasClipping)
						{
							lmtlq.BeginClipCombination();
							lmtlq.SetBaseClipArea(bmpClip);
							lmtlq.IntersectClipArea(clipArea);
							lmtlq.EndClipCombination();
						}
						if (!clipRectFirst)
						{
							lmtlq.AddClipRect(shadowClipRect);
						}
						lmtlq.AddClipArea(bmpClipShad, true);
						// Puts back the rotation rectangle captured before the shadow clips were
						// pushed.
						lmtlq.AddClipRect(fCompRect);
					}
					else
					{
						barSeries.m_shadowDrawData = null;
					}
					if (hasClipping)
					{
                        lmtlq.RemoveClipArea();
                    }
				}



				List<List<DrawObjText>> yAxisTitledBarsObjs = new List<List<DrawObjText>>();
				List<BarSeries> matchedBarSeriesForTitles = new List<BarSeries>();
				List<RectangleRD> matchedBarSeriesForTitlesRectangles = new List<RectangleRD>();
				List<RectangleRD> matchedBarSeriesForClipArea = new List<RectangleRD>();
				List<bool> matchedBarSeriesForTitlesIsVertClip = new List<bool>();
				
				foreach(var barSeries in m_viewXY.m_bApplyZIndex? barSeriesList.OrderBy(x => x.ZIndex).ToList() : barSeriesList)
				{
                    ClipAreaGraphics clipArea = null;
                    bool hasClipping = (barSeries.m_aClipAreas != null);
					if(hasClipping)
					{
						clipArea = CreateClipAreaFromSeriesClip(barSeries,xAxis.m_dMinimum,xAxis.m_dMaximum,segmentTop,segmentHeight);
					}
					int barsCount = barSeries.m_drawHelper.m_listBarRectangles.Count;
					RectangleRD fCompRectXX = lmtlq.GetCurrentRotationRectangle();
					if (0 < barsCount)
					{
						bool isHighlighted = barSeries.IsHighlighted();
						if (isHighlighted)
							barSeries.m_borderColor.Highlight(ColorRD.Black, 50);
						barSeries.m_bIsHighlighted = isHighlighted;
						// The per-bar fill list is kept the same length as barRects. Missing
						// entries are padded with deep copies of the series fill, and extra
						// entries are removed.
						while (barSeries.m_drawHelper.m_listBarFills.Count < barsCount)
						{
							barSeries.m_drawHelper.m_listBarFills.Add(
								Fill.DeepCopy(barSeries.m_fill, true));
						}
						if (barSeries.m_drawHelper.m_listBarFills.Count > barSeries.m_drawHelper.m_listBarRectangles.Count)
						{
							for (int segIndx = barSeries.m_drawHelper.m_listBarRectangles.Count; segIndx < barSeries.m_drawHelper.m_listBarFills.Count; segIndx++)
							{
								barSeries.RemoveFillFromRenderingInfo(barSeries.m_drawHelper.m_listBarRectangles.Count, barSeries.m_drawHelper.m_listBarFills.Count - barSeries.m_drawHelper.m_listBarRectangles.Count);
							}
						}
						int colorListCountXX = barSeries.m_drawHelper.m_listBarFills.Count;

						ColorRD fillColor = barSeries.m_fill.m_color;
						ColorRD fillColor2 = barSeries.m_fill.m_colorGradient;
						ColorRD fillColor3 = barSeries.m_fill.m_bitmapFill.m_imageTintColor;
						double fillDir = barSeries.m_fill.m_dGradientDirection;
						GradientFill grdFillType = barSeries.m_fill.m_enumGradientFillType;
						// Highlight tints are written into the per-bar fills only for this draw.
						// Every tint is computed from the series base colours read above, not from
						// each bar's own colour.
						if (isHighlighted)
						{
							if (barSeries.m_mouseHighlight == Highlight.Blink)
							{
								lmtcq++;
								for (int indxx = 0; indxx < colorListCountXX; indxx++)
								{
									barSeries.m_drawHelper.m_listBarFills[indxx].m_color = fillColor.Highlight(lmtby, 50);
									barSeries.m_drawHelper.m_listBarFills[indxx].m_colorGradient = fillColor2.Highlight(lmtby, 50);
									barSeries.m_drawHelper.m_listBarFills[indxx].m_bitmapFill.m_imageTintColor = fillColor3.Highlight(lmtby, 50);
									barSeries.m_drawHelper.m_listBarFills[indxx].m_enumGradientFillType = grdFillType;
								}
							}
							else if (barSeries.m_mouseHighlight == Highlight.Simple)
							{
								for (int indxx = 0; indxx < colorListCountXX; indxx++)
								{
									barSeries.m_drawHelper.m_listBarFills[indxx].m_color = fillColor.Highlight(ConversionHelpers.ToColorRD(DefaultColors.SimpleHighlightGradient), 50);
									barSeries.m_drawHelper.m_listBarFills[indxx].m_colorGradient = fillColor2.Highlight(ConversionHelpers.ToColorRD(DefaultColors.SimpleHighlightGradient), 50);
									barSeries.m_drawHelper.m_listBarFills[indxx].m_bitmapFill.m_imageTintColor = fillColor3.Highlight(ConversionHelpers.ToColorRD(DefaultColors.SimpleHighlightGradient), 50);
									barSeries.m_drawHelper.m_listBarFills[indxx].m_enumGradientFillType = grdFillType;
								}
							}
						}
						int barSegmentCount = barSeries.m_drawHelper.m_listBarFills.Count;
						List<double> gradDirsXX = null;
						if (0 < barSegmentCount)
						{
							gradDirsXX = new List<double>(barSegmentCount);
							for (int indxx = 0; indxx < barSegmentCount; indxx++)
							{
								gradDirsXX.Add(barSeries.m_drawHelper.m_listBarFills[indxx].m_dGradientDirection);
							}
							// Bars with a negative value get the series gradient direction
							// mirrored, so the gradient runs away from the base line on both
							// sides. For example, 90 gives 270 and 450 gives 270. The previous
							// directions are saved first and put back after drawing, so the
							// mirroring does not build up across frames.
							for (int indxx = 0; indxx < barSegmentCount; indxx++)
							{
								// m_listBarValues is indexed by fill position, so it must hold at
								// least as many entries as barRects.
								if (barSeries.m_drawHelper.m_listBarValues[indxx] < 0.0)
								{
									barSeries.m_drawHelper.m_listBarFills[indxx].m_dGradientDirection = (360.0 - (fillDir % 360));
								}
							}
						}
						RectangleRD barsClipRect = fRect;
                        if (barSeries.m_bLimitYToStackSegment && (yaxisLayout == YAxesLayout.Stacked || yaxisLayout == YAxesLayout.Segmented))
						{
							barsClipRect = new RectangleRD(fRect.Left, segmentTop, fRect.Width, segmentHeight);
							barsClipRect.CombineRect(fRect);
						}
						if (clipRectFirst)
						{
							lmtlq.AddClipRect(barsClipRect);
						}
						if (hasClipping)
						{
							lmtlq.BeginClipCombination();
							lmtlq.SetBaseClipArea(bmpClip);
							lmtlq.IntersectClipArea(clipArea);
							lmtlq.EndClipCombination();
						}
						if (!clipRectFirst)
						{
							lmtlq.AddClipRect(barsClipRect);
						}

						this.DrawStacks(barSeries.m_drawHelper.m_listBarRectangles, barSeries.m_drawHelper.m_listBarFills, 0,
							(float)barSeries.m_dBorderWidth, barSeries.m_borderColor, false, BorderType.Inner);
						

						if (hasClipping)
						{
							lmtlq.RemoveClipArea();
						}
						if (gradDirsXX != null)
						{
							for (int indxx = 0; indxx < barSegmentCount; indxx++)
							{
								barSeries.m_drawHelper.m_listBarFills[indxx].m_dGradientDirection = gradDirsXX[indxx];
							}
						}
						// The restore writes the series base colours into every per-bar fill.
						// After a highlighted frame, all bars carry the m_fill colours.
						if (isHighlighted)
						{
							barSeries.m_fill.m_color = fillColor;
							barSeries.m_fill.m_colorGradient = fillColor2;

							for (int indxx = 0; indxx < colorListCountXX; indxx++)
							{
								barSeries.m_drawHelper.m_listBarFills[indxx].m_color = fillColor;
								barSeries.m_drawHelper.m_listBarFills[indxx].m_colorGradient = fillColor2;
								barSeries.m_drawHelper.m_listBarFills[indxx].m_bitmapFill.m_imageTintColor = fillColor3;
							}
						}
					}
					// The series clip area is used only by the bar drawing above, so it is
					// disposed before the labels.
					if (clipArea != null)
					{
						clipArea.Dispose();
					}
					for (int indx = 0; indx < barsCount; indx++)
					{
						RectangleRD betRect = barSeries.m_drawHelper.m_listBarRectangles[indx];
						// A negative value index means the bar has no value mapping, so the bar
						// index is used instead.
						int valIndx = barSeries.m_drawHelper.m_listReductedAndSortedBarsToValues[indx];
						if (valIndx < 0)
							valIndx = indx;
						if (barSeries.m_labelStyle.m_bVisible && barSeries.m_aValues[indx].Text != null && barSeries.m_aValues[indx].Text.Length > 0)
						{
							FontObj font = barSeries.m_labelStyle.m_font;
							// Text bounds are cached per value and measured again only when empty
							// or when the font size changes.
							if (barSeries.m_aValues[valIndx].textBoundsRect == RectangleRD.Empty ||
								barSeries.m_aValues[valIndx].textBoundsHeight != font.m_iSize)
							{
								barSeries.m_aValues[valIndx].textBoundsRect = lmtgt.Invoke(barSeries.m_aValues[valIndx].Text, font);
								barSeries.m_aValues[valIndx].textBoundsHeight = font.m_iSize; 
							}
							RectangleRD titleBounds = barSeries.m_aValues[valIndx].textBoundsRect;
							// A rotated label uses the axis-aligned bounds of the rotated text for
							// placement. For example, 40×10 at 90° becomes 10×40.
							if (barSeries.m_labelStyle.m_dAngle % 360.0 != 0.0)
							{
								float right;
								float left;
								float bottom;
								float top;
								float angle = SharpDX.MathUtil.DegreesToRadians((float)barSeries.m_labelStyle.m_dAngle);
								RenderingEngineBase.GetRotatedRectBoundaries(titleBounds.Width, titleBounds.Height, angle, out right, out left, out bottom, out top);
								titleBounds.Width = right - left;
								titleBounds.Height = bottom - top;
							}
							double value = barSeries.m_aValues[valIndx].Value;
							Alignment horizAllign = Alignment.Center;
							Alignment vertAllign = Alignment.Center;
							int xpos = 0;
							float ypos = 0;
							bool isVertClip = false;
							bool hasUngroupColors = false;
							if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarCenter)
							{
								ypos = MathRoutines.RoundToInt(betRect.Y + betRect.Height / 2);
								vertAllign = Alignment.Center;
							}
							else if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop || barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom)
							{
								bool isTop = false;
								int labelDist = barSeries.m_labelStyle.m_iDistance;
								float borderWidth = (float)barSeries.m_labelStyle.m_border.m_dWidth;
                                if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.None ||
                                    m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Stack)
                                {
                                    // With no stacking or plain Stack, the label side depends on
                                    // the value's sign and on axis reversal. For example, BarTop
                                    // with value -3 on a non-reversed axis gives isTop false, so
                                    // the label goes to the bar's lower pixel edge, which is its
                                    // far end. Other stacking modes ignore the sign.
                                    isTop = (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop && !barSeries.yAxis.m_bReversed && value >= 0) ||
                                            (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop && barSeries.yAxis.m_bReversed && value < 0) ||
                                            (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom && barSeries.yAxis.m_bReversed && value >= 0) ||
                                            (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom && !barSeries.yAxis.m_bReversed && value < 0);
                                }
                                else
                                {
                                    isTop = ((barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop && !barSeries.yAxis.m_bReversed) ||
                                        (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom && barSeries.yAxis.m_bReversed));
                                }
								// When stacking is on, labels placed at BarTop or BarBottom are
								// deferred and drawn after all series on this axis. This keeps
								// them above bars of later series. Other vertical alignments leave
								// this false and draw at once.
								hasUngroupColors = (m_viewXY.m_barViewOptions.m_enumStacking != BarsStacking.None);
								if (isTop)
								{
									ypos = MathRoutines.RoundToInt(betRect.Y);
								}
								else//bottom
								{
									// For a bottom anchor, the position is shifted by the text
									// height. The distance and border width are then negated, so
									// the shared Outside/inside step below moves the label the
									// other way. For example, bottom 200, height 12, inside,
									// distance 5 gives 188 + (-5) = 183.
									ypos = MathRoutines.RoundToInt(betRect.Y + betRect.Height);
									if (barSeries.m_labelStyle.m_bOutside == false)
									{
										ypos -= titleBounds.Height;
									}
									else
									{
										ypos += titleBounds.Height;
									}
									labelDist = -labelDist;
									borderWidth = -borderWidth;
								}
								if (barSeries.m_labelStyle.m_bOutside)
								{
									vertAllign = Alignment.Near;
									ypos -= labelDist;
									if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
									{
										ypos -= (float)borderWidth;
									}
								}
								else
								{
									vertAllign = Alignment.Far;
									ypos += labelDist;
									if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
									{
										ypos += (float)borderWidth;
									}
								}
								
							}
							else if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentTop)
							{
								// Labels tied to the axis segment edge may lie outside the plot
								// area. The clip is widened to lmtlu, and the saved rotation
								// rectangle is put back after the label.
								isVertClip = true;
								ypos = segmentTop;
								if (barSeries.m_labelStyle.m_bOutside)
								{
									vertAllign = Alignment.Near;
									ypos -= barSeries.m_labelStyle.m_iDistance;
									if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
									{
										ypos -= (float)barSeries.m_labelStyle.m_border.m_dWidth;
									}
								}
								else
								{
									vertAllign = Alignment.Far;
									ypos += barSeries.m_labelStyle.m_iDistance;
									if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
									{
										ypos += (float)barSeries.m_labelStyle.m_border.m_dWidth;
									}
								}
							}
							else if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentBottom)
							{
								isVertClip = true;
								ypos = segmentTop + segmentHeight;
								if (barSeries.m_labelStyle.m_bOutside)
								{
									vertAllign = Alignment.Far;
									ypos += barSeries.m_labelStyle.m_iDistance;
									if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
									{
										ypos += (float)barSeries.m_labelStyle.m_border.m_dWidth;
									}
								}
								else
								{
									vertAllign = Alignment.Near;
									ypos -= barSeries.m_labelStyle.m_iDistance;
									if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
									{
										ypos -= (float)barSeries.m_labelStyle.m_border.m_dWidth;
									}
								}
							}
							if (barSeries.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft)
							{
								xpos = MathRoutines.RoundToInt(betRect.X);
								if (barSeries.m_labelStyle.m_bOutside)
								{
									horizAllign = Alignment.Near;
									xpos -= barSeries.m_labelStyle.m_iDistance;
									if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
									{
										// Horizontal offsets truncate the border width to int, so
										// 1.5 gives 1. Vertical offsets keep it as float.
										xpos -= (int)barSeries.m_labelStyle.m_border.m_dWidth;
									}
								}
								else
								{
									horizAllign = Alignment.Far;
									xpos += barSeries.m_labelStyle.m_iDistance;
									if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
									{
										xpos += (int)barSeries.m_labelStyle.m_border.m_dWidth;
									}
								}
							}
							else if (barSeries.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarCenter)
							{
								xpos = MathRoutines.RoundToInt(betRect.X + betRect.Width / 2);
								horizAllign = Alignment.Center;
							}
							else if (barSeries.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight)
							{
								xpos = MathRoutines.RoundToInt(betRect.X + betRect.Width);
								if (barSeries.m_labelStyle.m_bOutside)
								{
									horizAllign = Alignment.Far;
									xpos += barSeries.m_labelStyle.m_iDistance;
									if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
									{
										xpos += (int)barSeries.m_labelStyle.m_border.m_dWidth;
									}
								}
								else
								{
									horizAllign = Alignment.Near;
									xpos -= barSeries.m_labelStyle.m_iDistance;
									if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
									{
										xpos -= (int)barSeries.m_labelStyle.m_border.m_dWidth;
									}
								}
							}
							xpos += barSeries.m_labelStyle.m_offset.m_iX;
							ypos += barSeries.m_labelStyle.m_offset.m_iY;
							// Labels not tied to a segment edge keep lmtlu as the rectangle
							// recorded for the deferred pass.
							RectangleRD fCompRect2 = lmtlu;
							if (isVertClip)
							{
								fCompRect2 = lmtlq.GetCurrentRotationRectangle();
								lmtlq.AddClipRect(lmtlu);
							}
							else
							{
								lmtlq.AddClipRect(fRect);
							}

                            List<DrawObjText> incDrawObjects = new List<DrawObjText>();
							// The cached measured size is read before m_shapeTextBounds is
							// replaced. The label style's bounds are swapped only for building the
							// text object and are restored after, whether or not the label is
							// drawn.
							var titleMeasureCheck = barSeries.m_aValues[valIndx].textBoundsRect;
							var stlCheck = barSeries.m_labelStyle.m_shapeTextBounds;
							barSeries.m_labelStyle.m_shapeTextBounds = lmtgt.Invoke(barSeries.m_aValues[valIndx].Text, font);
							var barTxtDrawObj = new DrawObjText(barSeries, null, barSeries.m_aValues[valIndx].Text, new PointFloat(xpos, ypos), font,
								barSeries.m_labelStyle.m_textColor, (AlignmentRD)horizAllign, (AlignmentRD)vertAllign, barSeries.m_labelStyle.m_dAngle, ref barSeries.m_labelStyle.m_shapeTextBounds, false);
							barTxtDrawObj.m_sTextStored = lmtgt.Invoke(barSeries.m_aValues[valIndx].Text, font);
							PointFloat titlePos = ConvertCoordinates(barTxtDrawObj, lmtgt);

							// The label rectangle is centred on the converted position and uses
							// the unrotated measured size.
							RectangleRD titleRect = new RectangleRD(titlePos.X - titleMeasureCheck.Width / 2f, titlePos.Y - titleMeasureCheck.Height / 2, titleMeasureCheck.Width, titleMeasureCheck.Height);
							// Labels are culled horizontally against fRect and vertically against
							// 0 to lmtcs.
							if (!(titleRect.Right < rectLeft || rectRight < titleRect.Left || titleRect.Bottom < 0 || lmtcs < titleRect.Top))
							{
								// These four lists and yAxisTitledBarsObjs are filled together
								// under the same condition. They must stay the same length,
								// because the deferred pass reads them by one shared index.
								if (hasUngroupColors)
								{
									matchedBarSeriesForTitles.Add(barSeries);
									matchedBarSeriesForTitlesRectangles.Add(titleRect);
                                    matchedBarSeriesForClipArea.Add(fCompRect2);
                                    matchedBarSeriesForTitlesIsVertClip.Add(isVertClip);
                                }
                                else
								{
									if (barSeries.m_bLimitYToStackSegment && (yaxisLayout == YAxesLayout.Stacked || yaxisLayout == YAxesLayout.Segmented))
									{
										RectangleRD rectVert = new RectangleRD(fRect.Left, segmentTop, fRect.Width, segmentHeight);
										rectVert.CombineRect(titleRect);
										lmtlq.AddClipRect(rectVert);
									}
									else
									{
										lmtlq.AddClipRect(titleRect);
									}
									this.DrawRectPolygon(titleRect, new PointFloat(0.5f, 0.5f), barSeries.m_labelStyle.m_fill, !barSeries.m_labelStyle.m_bOutside, m_viewXY.natrc, barSeries.m_labelStyle.m_dAngle,
										ConversionHelpers.ToBorderStyle(barSeries.m_labelStyle.m_border.m_style), (float)barSeries.m_labelStyle.m_border.m_dWidth, barSeries.m_labelStyle.m_border.m_color1,
										barSeries.m_labelStyle.m_border.m_color2);
								}

								// Shadow objects go in before the text so they are drawn under it.
								if (barSeries.m_labelStyle.m_shadow != null)
								{
									incDrawObjects.AddRange(barSeries.m_labelStyle.m_shadow.GetDrawObjects(barTxtDrawObj));
								}
								incDrawObjects.Add(barTxtDrawObj);
								if (hasUngroupColors)
								{
									yAxisTitledBarsObjs.Add(incDrawObjects);
								}
								else
								{
									if (barSeries.m_bLimitYToStackSegment && (yaxisLayout == YAxesLayout.Stacked || yaxisLayout == YAxesLayout.Segmented))
									{
										RectangleRD rectVert = new RectangleRD(fRect.Left, segmentTop, fRect.Width, segmentHeight);
										rectVert.CombineRect(fRect);
										lmtlq.AddClipRect(rectVert);
									}
									else if (barSeries.m_labelStyle.m_bOutside)
									{
										lmtlq.AddClipRect(lmtlu);
									}
									else
									{
										lmtlq.AddClipRect(fRect);
									}
									lmtlq.DrawDrawObjs(incDrawObjects);
								}
                            }
                            barSeries.m_labelStyle.m_shapeTextBounds = stlCheck;
							if (isVertClip)
							{
								lmtlq.AddClipRect(fCompRect2);
							}
						}
					}
					// Restores the rotation rectangle captured before this series changed the
					// clip.
					lmtlq.AddClipRect(fCompRectXX);
                    barSeries.FreeDrawData(false);
                }
				// Deferred labels are drawn only after every series on this Y axis has drawn its
				// bars.
				if (0 < matchedBarSeriesForTitles.Count)
				{
					int matchedLen = matchedBarSeriesForTitles.Count;
					for(int matchIndx = 0;matchIndx < matchedLen;matchIndx++)
					{
						var matchedBarSeries = matchedBarSeriesForTitles[matchIndx];
						var matchedTitleRect = matchedBarSeriesForTitlesRectangles[matchIndx];
						var matchedDrawObjs = yAxisTitledBarsObjs[matchIndx];
						bool matchedIsVertClip = matchedBarSeriesForTitlesIsVertClip[matchIndx];
						var matchedClipRect = matchedBarSeriesForClipArea[matchIndx];
						ClipAreaGraphics clipArea = null;
						bool hasClipping = (matchedBarSeries.m_aClipAreas != null);
						if (hasClipping)
						{
							clipArea = CreateClipAreaFromSeriesClip(matchedBarSeries, xAxis.m_dMinimum, xAxis.m_dMaximum, segmentTop, segmentHeight);
							lmtlq.BeginClipCombination();
							lmtlq.SetBaseClipArea(m_ddFillChartStencilGDI);
							lmtlq.IntersectClipArea(clipArea);
							lmtlq.EndClipCombination();
						}
						if (matchedBarSeries.m_bLimitYToStackSegment && (yaxisLayout == YAxesLayout.Stacked || yaxisLayout == YAxesLayout.Segmented))
						{
							RectangleRD rectVert = new RectangleRD(fRect.Left, segmentTop, fRect.Width, segmentHeight);
							rectVert.CombineRect(matchedTitleRect);
							lmtlq.AddClipRect(rectVert);
						}
						else
						{
							lmtlq.AddClipRect(matchedTitleRect);
						}
						ObjectUtils.SafeDispose(clipArea);
						this.DrawRectPolygon(matchedTitleRect, new PointFloat(0.5f, 0.5f), matchedBarSeries.m_labelStyle.m_fill, !matchedBarSeries.m_labelStyle.m_bOutside, m_viewXY.natrc, matchedBarSeries.m_labelStyle.m_dAngle,
						ConversionHelpers.ToBorderStyle(matchedBarSeries.m_labelStyle.m_border.m_style), (float)matchedBarSeries.m_labelStyle.m_border.m_dWidth, matchedBarSeries.m_labelStyle.m_border.m_color1,
						matchedBarSeries.m_labelStyle.m_border.m_color2);
						if (matchedBarSeries.m_bLimitYToStackSegment && (yaxisLayout == YAxesLayout.Stacked || yaxisLayout == YAxesLayout.Segmented))
						{
							RectangleRD rectVert = new RectangleRD(fRect.Left, segmentTop, fRect.Width, segmentHeight);
							rectVert.CombineRect(fRect);
							lmtlq.AddClipRect(rectVert);
						}
						else
						{
							lmtlq.AddClipRect(fRect);
						}
						lmtlq.DrawDrawObjs(matchedDrawObjs);
						if (matchedIsVertClip)
						{
							lmtlq.AddClipRect(matchedClipRect);
						}
						if (hasClipping)
						{
							lmtlq.RemoveClipArea();
						}
					}
				}
			}
		}

		/// <summary>
		/// Draws each rectangle with the fill at the same index, so fills needs at least as many
		/// items as betRects. The clip bound is the current rotation rectangle.
		/// </summary>
		private void DrawStacks(List<RectangleRD> betRects, List<Fill> fills, int matchInd, float borderWidth, ColorRD borderColor, bool matchOutside, 
			BorderType borderType = BorderType.Inner)
		{
			int rectLen = betRects.Count;
			RectangleRD rectBound = lmtlq.GetCurrentRotationRectangle();
			PointFloat origin = new PointFloat(0.5f, 0.5f);
			for (int i = 0; i < rectLen; i++)
			{
				RectangleRD betRect = betRects[i];
				Fill fill = fills[i];
				DrawRectPolygon(betRect, origin, fill, matchOutside, rectBound, matchInd, ConversionHelpers.ToBorderStyle(borderType), borderWidth, borderColor, borderColor);
			}
		}
    }
}
