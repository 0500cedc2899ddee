// Out of the build: uncalled first-commit members of LightningChart.GdiLinesAndAnnotations.cs, kept verbatim (no caller in 017/018; written on names
// declared in no part): amybs.

namespace ElvaRo.WPF.ChartingMVVM
{
    public partial class LightningChart
    {
		/// <summary>
		/// Draws the bands of the given layer for one x-axis part. A sectionIndex of -1 means no
		/// section.
		/// </summary>
		private void amybs(Axes.AxisX xAxis, tasni layer, double minimum, double maximum, int partIndex, ElvaRo.RenderingDefinitions.RectangleRD graphArea, int sectionIndex = -1) {
			float segmentTop, segmentHeight, bandBottom, bandRight, bandTop, bandLeft;
			// The clip in effect on entry is set back after the loop.
			ElvaRo.RenderingDefinitions.RectangleRD previousClip = m_rdGDI.GetClipRect();
			tasqq section = null;
			if (0 <= sectionIndex) {
				if (partIndex == 0) {
					section = xAxis.m_drawingSettings.ListVisibleRangePage0[sectionIndex];
				} else {
					section = xAxis.m_drawingSettings.ListVisibleRangePage1[sectionIndex];
				}
			}
			YAxesLayout yAxesLayout = YAxesLayout.Layered;
			if (m_viewXY.m_axisLayout != null) {
				yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
			}
			if (m_viewXY.m_listBands != null) {
				foreach (SeriesXY.Band band in m_viewXY.m_listBands) {
					if (band.m_bVisible) {
						if (band.m_axisX == null && band.m_enumBinding == AxisBinding.XAxis || band.m_axisY == null && band.m_enumBinding == AxisBinding.YAxis) {
							band.SetSubNodeOwners(m_viewXY);
						}
						if (band.m_enumBinding == AxisBinding.XAxis && !m_viewXY.CheckAndUpdateSeriesXAxis(band)) {
							throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, tastd.anfys(73942), false);
						}
						// Begin and end are ordered only for the range tests. Drawing below uses
						// the raw values and orders the pixel positions instead.
						double valueBegin = band.m_dValueBegin;
						double valueEnd = band.m_dValueEnd;
						if (band.m_dValueEnd < band.m_dValueBegin) {
							valueBegin = band.m_dValueEnd;
							valueEnd = band.m_dValueBegin;
						}
						if (band.m_enumBinding == AxisBinding.XAxis) {
							// Example: with minimum 0 and maximum 10, an X band from 12 to 15 is
							// skipped.
							if (band.m_axisX != xAxis || maximum < valueBegin || valueEnd < minimum) {
								continue;
							}
						}
						if (band.m_enumBinding == AxisBinding.YAxis && !m_viewXY.CheckAndUpdateSeriesYAxis(band)) {
							throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, tastd.anfys(73973), false);
						}
						Axes.AxisY yAxis = band.m_axisY;
						// X bands always pass. Y bands are skipped when their range lies wholly
						// outside the y axis minimum..maximum.
						if (band.m_enumBinding != AxisBinding.YAxis || band.m_axisY == yAxis && !(yAxis.m_dMaximum < valueBegin) && !(valueEnd < yAxis.m_dMinimum)) {
							bool skip = false;
							band.muaob(ref skip);
							if (!skip) {
								ElvaRo.RenderingDefinitions.RectangleRD area;
								if (band.m_enumBinding == AxisBinding.XAxis) {
									area = graphArea;
								} else {
									area = m_viewXY.m_drawRoundGraphRectInside;
								}
								ElvaRo.RenderingDefinitions.RectangleRD clipArea = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
								if (yAxis != null && band.m_bLimitYToStackSegment) {
									float stackTop, stackHeight;
									yAxis.GetGraphSegmentTopAndHeight(out stackTop, out stackHeight);
									if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented) {
										ElvaRo.RenderingDefinitions.RectangleRD stackRect = new ElvaRo.RenderingDefinitions.RectangleRD(m_viewXY.m_drawRoundGraphRectInside.Left, stackTop, m_viewXY.m_drawRoundGraphRectInside.Width, stackHeight);
										stackRect.Intersect(area);
										clipArea = stackRect;
									} else {
										clipArea = area;
									}
								} else {
									clipArea = area;
								}
								// The fill colours are saved so they can be written back on each
								// skip path and while the band is in Drag state.
								ElvaRo.RenderingDefinitions.ColorRD fillColor = band.m_fill.m_color;
								ElvaRo.RenderingDefinitions.ColorRD gradientColor = band.m_fill.m_colorGradient;
								ElvaRo.RenderingDefinitions.ColorRD bitmapColor = band.m_fill.m_bitmapFill.m_imageTintColor;
								// clipFirst decides whether the clip rectangle is set before or
								// after the mask block. When amxhf.amvzh equals tasnm.amwks it is
								// set after.
								bool clipFirst = !(m_dcGDI.Item == ElvaRo.Common.InternalEnums.Destination.FileSVG);
								// Each band starts from an Empty clip, so the previous band's clip
								// does not carry over.
								m_rdGDI.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
								if (band.m_enumBinding == AxisBinding.YAxis) {
									bool drawNow = false;
									if (band.m_bIsBehind && layer == 0) {
										drawNow = true;
									} else if (!band.m_bIsBehind && layer == tasni.OnFront) {
										drawNow = true;
									}
									if (drawNow) {
										band.m_axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
										float beginY = yAxis.ValueToCoordInternal(band.m_dValueBegin, segmentTop, segmentHeight), endY = yAxis.ValueToCoordInternal(band.m_dValueEnd, segmentTop, segmentHeight);
										// Screen Y grows downward, so the values are swapped to
										// keep bandTop <= bandBottom. Example: beginY 120.4 and
										// endY 80.6 round to top 81 and bottom 120, a height of 40
										// with the inclusive +1.
										if (beginY > endY) {
											bandBottom = beginY;
											bandTop = endY;
										} else {
											bandTop = beginY;
											bandBottom = endY;
										}
										bandTop = MathRoutines.RoundToInt(bandTop);
										bandBottom = MathRoutines.RoundToInt(bandBottom);
										float left = partIndex == 0 ? xAxis.mudcp.Left : xAxis.mudcq.Left, right = partIndex == 0 ? xAxis.mudcp.Right : xAxis.mudcq.Right;
										bool reversed = xAxis.m_bReversed;
										// Example: a border width of 2.7 gives a margin of 3.
										float borderMargin = (int) band.m_dBorderWidth + 1, gap = -1;
										if (section != null) {
											if (0 <= section.ScaleBreakIndex) {
												gap = (float) xAxis.m_listScaleBreaks[section.ScaleBreakIndex].m_dGap;
											}
											if (reversed) {
												if (!band.m_bFirstRender) {
													right = band.m_fLastRenderRectEndX;
												}
												left = xAxis.m_activeAxisRange.DrawRectangle.Left - gap - .5f;
												band.m_fLastRenderRectEndX = (int) left;
											} else {
												if (!band.m_bFirstRender) {
													left = band.m_fLastRenderRectEndX;
												}
												right = xAxis.m_activeAxisRange.DrawRectangle.Right + gap;
												band.m_fLastRenderRectEndX = (int) right;
											}
										} else {
											left = m_iOrigMarginLeft - borderMargin;
											right = m_iClientSizeW - m_iOrigMarginRight - m_iOrigMarginLeft + 2 * borderMargin;
										}
										band.m_bFirstRender = false;
										// The rectangle is inset 1 px on each side horizontally.
										// Its height counts both edge rows.
										band.m_rectDrawWhenBindToYAxis = new ElvaRo.RenderingDefinitions.RectangleRD(m_iOrigMarginLeft + 1, bandTop, m_iClientSizeW - m_iOrigMarginRight - m_iOrigMarginLeft - 2, bandBottom - bandTop + 1);

										if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement && band.m_title.m_bAutoPlacement) {
											band.m_rectDrawWhenBindToYAxis.amvlm(m_viewXY.m_drawRoundGraphRectInside);
										}
										ElvaRo.RenderingDefinitions.RectangleRD sectionRectangle = default(ElvaRo.RenderingDefinitions.RectangleRD);
										sectionRectangle.X = band.m_rectDrawWhenBindToYAxis.X;
										sectionRectangle.Y = bandTop;
										sectionRectangle.Width = band.m_rectDrawWhenBindToYAxis.Width;
										sectionRectangle.Height = bandBottom - bandTop + 1;
										sectionRectangle.Intersect(m_viewXY.m_drawRoundGraphRectInside);
										List<ElvaRo.RenderingDefinitions.RectangleRD> rectangles = new List<ElvaRo.RenderingDefinitions.RectangleRD>();
										rectangles.Add(sectionRectangle);
										List<Fill> fills = new List<Fill>();
										fills.Add(band.m_fill);
										if (clipFirst) {
											m_rdGDI.SetClipRect(clipArea);
										}
										bool hasMask = band.m_aClipAreas != null;
										if (hasMask) {
											RenderPrimitive mask = CreateClipAreaGeometry(band, minimum, maximum, segmentTop, segmentHeight);
											// The mask area covers the whole control, from (0,0)
											// to amwza by amwyz.
											RenderPrimitive maskArea = m_rdGDI.CreateRectangle(new ElvaRo.RenderingDefinitions.RectangleRD(0f, 0f, m_iClientSizeW, m_iClientSizeH), 0d, ElvaRo.RenderingDefinitions.ColorRD.White, ElvaRo.RenderingDefinitions.ColorRD.White, 0d);
											m_rdGDI.ResetClipPaths();
											m_rdGDI.AddClipRegion(maskArea);
											m_rdGDI.AddExcludedRegion(mask);
											m_rdGDI.ApplyClipPaths();
										}
										if (!clipFirst) {
											m_rdGDI.SetClipRect(clipArea);
										}
										amybq(rectangles, fills, 0, (float) band.m_dBorderWidth, band.m_colorBorder, false);
										if (band.m_title.m_bVisible) {
											amyby(band, graphArea);
										} else {
											m_viewXY.m_autoLabelLocator.RemoveTitle(band.m_title);
										}
										if (hasMask) {
											m_rdGDI.ResetClipPaths();
										}
										m_rdGDI.SetClipRect(graphArea);
									}
								} else if (band.m_enumBinding == AxisBinding.XAxis) {
									bool drawNow = false;
									if (band.m_bIsBehind && layer == 0) {
										drawNow = true;
									} else if (!band.m_bIsBehind && layer == tasni.OnFront) {
										drawNow = true;
									}
									if (drawNow) {
										AxisPageSettings axisScale;
										if (partIndex == 0) {
											axisScale = xAxis.m_drawingSettings.PageSettings0;
										} else {
											axisScale = xAxis.m_drawingSettings.PageSettings1;
										}
										double scaleValue = axisScale.XFactor;
										int widthPixels = m_iClientSizeW - m_iMarginLeft - m_iMarginRight;
										float leftX = m_iMarginLeft, rightX = m_iClientSizeW - m_iMarginRight;
										if (section != null) {
											leftX = (int) section.DrawRectangle.Left;
											// The right edge is held to the section. Example:
											// rightX 800 and section right 599.6 give (int)600.1 =
											// 600.
											rightX = (int) (rightX < section.DrawRectangle.Right ? rightX : section.DrawRectangle.Right + .5f);
											widthPixels = (int) (rightX - leftX);
										}
										float beginX = (float) xAxis.muddv(minimum, xAxis.LogClamp(minimum), xAxis.LogClamp(maximum), band.m_dValueBegin, scaleValue, widthPixels, leftX, rightX);
										float endX = (float) xAxis.muddv(minimum, xAxis.LogClamp(minimum), xAxis.LogClamp(maximum), band.m_dValueEnd, scaleValue, widthPixels, leftX, rightX);
										beginX = MathRoutines.RoundToInt(beginX);
										endX = MathRoutines.RoundToInt(endX);
										if (endX > beginX) {
											bandRight = endX;
											bandLeft = beginX;
										} else {
											bandLeft = endX;
											bandRight = beginX;
										}
										// A band wholly left of the left margin or right of the
										// right margin is skipped. Its title still goes to anafp,
										// and its fill colours are restored.
										if (bandRight < m_viewXY.m_iMarginLeft || m_iClientSizeW - m_viewXY.m_iMarginRight < bandLeft) {
											m_viewXY.m_autoLabelLocator.RemoveTitle(band.m_title);
											band.m_fill.m_color = fillColor;
											band.m_fill.m_colorGradient = gradientColor;
											band.m_fill.m_bitmapFill.m_imageTintColor = bitmapColor;
											continue;
										}
										float borderWidth = (float) band.m_dBorderWidth;
										// The rectangle reaches borderWidth above and below analy
										// and is half a pixel wider. Example: Top 50, Height 300
										// and border 2 give Y 48 and height 304.
										ElvaRo.RenderingDefinitions.RectangleRD bandRect = new ElvaRo.RenderingDefinitions.RectangleRD(bandLeft, m_viewXY.m_drawRoundGraphRectInside.Top - borderWidth, bandRight - bandLeft + .5f, m_viewXY.m_drawRoundGraphRectInside.Height + borderWidth * 2);
										if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement && band.m_title.m_bAutoPlacement) {
											bandRect.Intersect(graphArea);
										}
										if ((bandRect.Width <= 0) || (bandRect.Height <= 0)) {
											m_viewXY.m_autoLabelLocator.RemoveTitle(band.m_title);
											band.m_fill.m_color = fillColor;
											band.m_fill.m_colorGradient = gradientColor;
											band.m_fill.m_bitmapFill.m_imageTintColor = bitmapColor;
											continue;
										}
										// It is rebuilt from the same values, so the drawn
										// rectangle does not depend on the amvlm call made above
										// for the size test.
										bandRect = new ElvaRo.RenderingDefinitions.RectangleRD(bandLeft, m_viewXY.m_drawRoundGraphRectInside.Top - borderWidth, bandRight - bandLeft + .5f, m_viewXY.m_drawRoundGraphRectInside.Height + borderWidth * 2);
										List<ElvaRo.RenderingDefinitions.RectangleRD> rectangles = new List<ElvaRo.RenderingDefinitions.RectangleRD>();
										rectangles.Add(bandRect);
										List<Fill> fills = new List<Fill>();
										fills.Add(band.m_fill);
										if (clipFirst) {
											m_rdGDI.SetClipRect(clipArea);
										}
										bool hasMask = band.m_aClipAreas != null;
										if (hasMask) {
											RenderPrimitive mask = CreateClipAreaGeometry(band, minimum, maximum, m_viewXY.m_drawRoundGraphRectInside.Top, m_viewXY.m_drawRoundGraphRectInside.Height);
											RenderPrimitive maskArea = m_rdGDI.CreateRectangle(new ElvaRo.RenderingDefinitions.RectangleRD(0f, 0f, m_iClientSizeW, m_iClientSizeH), 0d, ElvaRo.RenderingDefinitions.ColorRD.White, ElvaRo.RenderingDefinitions.ColorRD.White, 0d);
											m_rdGDI.ResetClipPaths();
											m_rdGDI.AddClipRegion(maskArea);
											m_rdGDI.AddExcludedRegion(mask);
											m_rdGDI.ApplyClipPaths();
										}
										if (!clipFirst) {
											m_rdGDI.SetClipRect(clipArea);
										}
										amybq(rectangles, fills, 0, (float) band.m_dBorderWidth, band.m_colorBorder, false);
										// The rectangle, after amvlm with graphArea, is stored per
										// part: anbzs for part 0, anbzt otherwise.
										bandRect.Intersect(graphArea);
										if (partIndex == 0) {
											band.m_rectBorderPage0.Add(bandRect);
										} else {
											band.m_rectBorderPage1.Add(bandRect);
										}
										if (band.m_title.m_bVisible) {
											amyby(band, graphArea);
										} else {
											m_viewXY.m_autoLabelLocator.RemoveTitle(band.m_title);
										}
										if (hasMask) {
											m_rdGDI.ResetClipPaths();
										}
									}
								}
								if (band.m_interactionState == UserInteractiveObject.InteractionState.Drag) {
									band.m_fill.m_color = fillColor;
									band.m_fill.m_colorGradient = gradientColor;
									band.m_fill.m_bitmapFill.m_imageTintColor = bitmapColor;
								}
							}
						}
					}
				}
			}
			m_rdGDI.SetClipRect(previousClip);
		}
    }
}
