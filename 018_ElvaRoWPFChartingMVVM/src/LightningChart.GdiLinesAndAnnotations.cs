/*
 * Draws constant lines and XY annotations through the GDI renderer m_rdGDI, whose clip state all
 * the methods here share. DrawConstantLinesGDI walks the view's constant line list and draws each
 * visible line that belongs to the given X axis and layer as a horizontal primitive clipped to its
 * part. DrawAnnotationGDI rebuilds one annotation's draw data, picks its clip, then paints the
 * shadow, arrow, fill, border and text in that order. DrawAnnotationBorderGDI,
 * BeginAnnotationClipGDI and ReleaseAnnotationClipGDI set up and undo stencil clips. Each
 * ApplyClipPaths here is followed by a matching RestoreClipRect.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using tasni = ElvaRo.Common.InternalEnums.SeriesDrawingOrderFilter;

namespace ElvaRo.WPF.ChartingMVVM {
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable, IComponentConnector {
		/// <summary>
		/// Draws only the lines whose resolved X axis is xAxis, so callers run it once per X axis.
		/// It throws ChartException when a line's X or Y axis index cannot be resolved.
		/// </summary>
		private void DrawConstantLinesGDI(Axes.AxisX xAxis, tasni layer, int partIndex, ElvaRo.RenderingDefinitions.RectangleRD graphArea) {
			// A null or empty list returns before any axis layout lookup.
			if (m_viewXY.m_listConstantLineSeries == null || m_viewXY.m_listConstantLineSeries.Count < 1) {
				return;
			}
			// segmentTop and segmentHeight are refilled for each line from its Y axis and then
			// reused by the clip logic. skip is passed by ref to muaob.
			float segmentTop = 0, segmentHeight = 0, lineY = 0;
			bool skip = false;
			// Layered is the default when there is no axis layout. Only the Stacked and Segmented
			// layouts later narrow the clip to the Y segment.
			YAxesLayout yAxesLayout = YAxesLayout.Layered;
			if (m_viewXY.m_axisLayout != null) {
				yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
			}
			foreach (SeriesXY.ConstantLine line in m_viewXY.m_listConstantLineSeries) {
				// A negative axis index means the line is unassigned. Such lines are skipped
				// without error.
				if (line.m_iAssignXAxisIndex >= 0 && line.m_iAssignYAxisIndex >= 0) {
					if (line.m_bVisible == true) {
						// When muant returns false, the line's sub-node owners are pointed at this
						// view before it is used.
						if (!line.muant(m_viewXY)) {
							line.SetSubNodeOwners(m_viewXY);
						}
						// The X axis is resolved before line.m_axisX is compared with xAxis. The Y
						// axis is checked only for lines on this X axis.
						if (!m_viewXY.CheckAndUpdateSeriesXAxis(line)) {
							throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, tastd.anfys(74578), false);
						}
						if (line.m_axisX == xAxis) {
							if (!m_viewXY.CheckAndUpdateSeriesYAxis(line)) {
								throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, tastd.anfys(73872), false);
							}
							// This parses as (m_bIsBehind && layer == 0) ? true : (!m_bIsBehind &&
							// layer == OnFront). Behind lines draw only in layer 0 and the others
							// only in OnFront.
							if (line.m_bIsBehind && layer == 0 ? true : !line.m_bIsBehind && layer == tasni.OnFront) {
								Axes.AxisY yAxis = line.m_axisY;
								yAxis.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
								// When muaob sets skip, nothing is drawn for this line.
								line.muaob(ref skip);
								if (!skip) {
									// A gap of -1 is used when ScaleBreakIndex is negative.
									float gap = -1f;
									bool reversed = xAxis.m_bReversed;
									// The gap comes from the muddg entry at the scale break index,
									// read only when that index is non-negative.
									if (0 <= xAxis.m_activeAxisRange.ScaleBreakIndex) {
										gap = (float) xAxis.muddg[xAxis.m_activeAxisRange.ScaleBreakIndex].m_dGap;
									}
									// Part 0 takes its horizontal extent from mudcp, and any other
									// part from mudcq.
									float left = partIndex == 0 ? line.m_axisX.mudcp.Left : line.m_axisX.mudcq.Left, right = partIndex == 0 ? line.m_axisX.mudcp.Right : line.m_axisX.mudcq.Right;
									bool hasScaleBreak = xAxis.mudds(partIndex);
									RenderPrimitive path = null;
									// Converts the line value to a pixel Y within this Y axis
									// segment.
									lineY = yAxis.ValueToCoordInternal(line.m_dValue, segmentTop, segmentHeight);
									if (xAxis.m_activeAxisRange != null) {
										// With a scale break, the extents chain across calls
										// through m_fLastRenderRectEndX. After the first render,
										// one edge starts where the previous call ended, and the
										// other edge is the active range's draw rectangle widened
										// by the gap. For example, when not reversed, Right 400
										// and gap 10 give right 410, which is stored and becomes
										// the next call's left.
										if (hasScaleBreak) {
											if (reversed) {
												if (!line.m_bFirstRender) {
													right = line.m_fLastRenderRectEndX;
												}
												// The cast to int truncates the reversed left edge
												// before it is stored.
												left = (int) (xAxis.m_activeAxisRange.DrawRectangle.Left - gap);
												line.m_fLastRenderRectEndX = left;
											} else {
												if (!line.m_bFirstRender) {
													left = line.m_fLastRenderRectEndX;
												}
												right = xAxis.m_activeAxisRange.DrawRectangle.Right + gap;
												line.m_fLastRenderRectEndX = (int) right;
											}
										}
									}
									// m_rect is a band as tall as the line width, centred on
									// lineY. For example, lineY 100 and width 3 give top (int)98.5
									// = 98 and height 3.
									if (partIndex == 0) {
										line.m_rect = new ElvaRo.RenderingDefinitions.RectangleRD(m_iOrigMarginLeft, (int) (lineY - line.m_lineStyle.m_dWidth / 2d), m_iClientSizeW - m_iOrigMarginLeft - m_iOrigMarginRight, (int) line.m_lineStyle.m_dWidth);
									} else {
										line.m_rect = new ElvaRo.RenderingDefinitions.RectangleRD(m_iOrigMarginLeft, (int) (lineY - line.m_lineStyle.m_dWidth / 2d), m_iClientSizeW - m_iOrigMarginLeft - m_iOrigMarginRight, (int) line.m_lineStyle.m_dWidth);
									}
									// A highlighted line is drawn 2 px wider, in its own colour
									// blended with the highlight colour at 50. Blink uses m_colorBlinkGradient
									// instead and counts each such line in m_iActiveEffectCount.
									if (line.IsHighlighted()) {
										ElvaRo.RenderingDefinitions.ColorRD highlightColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient);
										float extraWidth = 0;
										if (line.m_mouseHighlight == Highlight.Blink) {
											line.m_bLastTranslation = true;
											highlightColor = m_colorBlinkGradient;
											m_iActiveEffectCount++;
											extraWidth = 2;
										} else {
											line.m_bLastTranslation = true;
											highlightColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient);
											extraWidth = 2;
										}
										// The endpoints span the full margin-to-margin width.
										// Trimming to left and right comes from the clip
										// rectangle, not from these points.
										path = m_rdGDI.CreateLine(new ElvaRo.RenderingDefinitions.PointFloat[]{new ElvaRo.RenderingDefinitions.PointFloat(m_iMarginLeft, lineY), new ElvaRo.RenderingDefinitions.PointFloat(m_iClientSizeW - m_iMarginRight, lineY)}, false, (float) (line.m_lineStyle.m_dWidth + extraWidth), (global::ElvaRo.RenderingDefinitions.LinePattern) line.m_lineStyle.m_enumPattern, line.m_lineStyle.m_iPatternScale, (global::ElvaRo.RenderingDefinitions.LineAntialias) line.m_lineStyle.m_enumAntiAliasing, line.m_lineStyle.m_color.CalculateGradient(highlightColor, 50).ToArgb(), line.m_lineStyle.m_lineState, true, false);
									} else {
										// m_bLastTranslation records whether the highlighted style
										// was used on this pass.
										line.m_bLastTranslation = false;
										path = m_rdGDI.CreateLine(new ElvaRo.RenderingDefinitions.PointFloat[]{new ElvaRo.RenderingDefinitions.PointFloat(m_iMarginLeft, lineY), new ElvaRo.RenderingDefinitions.PointFloat(m_iClientSizeW - m_iMarginRight, lineY)}, false, (float) line.m_lineStyle.m_dWidth, (global::ElvaRo.RenderingDefinitions.LinePattern) line.m_lineStyle.m_enumPattern, line.m_lineStyle.m_iPatternScale, (global::ElvaRo.RenderingDefinitions.LineAntialias) line.m_lineStyle.m_enumAntiAliasing, line.m_lineStyle.m_color.ToArgb(), line.m_lineStyle.m_lineState, true, false);
									}
									// lineRect keeps graphArea's vertical extent but takes its
									// horizontal extent from left and right.
									ElvaRo.RenderingDefinitions.RectangleRD lineRect = graphArea;
									lineRect.X = left;
									lineRect.Width = right - left;
									line.m_bFirstRender = false;
									ElvaRo.RenderingDefinitions.RectangleRD clipRect = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
									// Only a line limited to its stack segment, in a Stacked or
									// Segmented layout, clips to its segment band intersected with
									// the graph area. Every other line clips to lineRect.
									if (line.m_bLimitYToStackSegment) {
										if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented) {
											ElvaRo.RenderingDefinitions.RectangleRD segmentRect = new ElvaRo.RenderingDefinitions.RectangleRD(lineRect.Left, segmentTop, lineRect.Width, segmentHeight);
											segmentRect.Intersect(graphArea);
											clipRect = segmentRect;
										} else {
											clipRect = lineRect;
										}
									} else {
										clipRect = lineRect;
									}
									// With clip areas, the stencil is lineRect minus the geometry
									// built over the X axis minimum to maximum. The mask is
									// disposed once it has been applied.
									if (line.m_aClipAreas != null) {
										m_rdGDI.ResetClipPaths();
										m_rdGDI.SetClipRegion(lineRect);
										RenderPrimitive mask = CreateClipAreaGeometry(line, xAxis.m_dMinimum, xAxis.m_dMaximum, segmentTop, segmentHeight);
										m_rdGDI.AddExcludedRegion(mask);
										m_rdGDI.ApplyClipPaths();
										global::ElvaRo.RenderingEngine.DrawData.Dispose(mask);
									}
									m_rdGDI.SetClipRect(clipRect);
									m_rdGDI.DrawPrimitive(path, true);
									// The restore is paired with the ApplyClipPaths above, so it
									// runs only when clip areas were set.
									if (line.m_aClipAreas != null) {
										m_rdGDI.RestoreClipRect();
									}
									// The path is disposed on every pass, and m_ddLine is disposed
									// and nulled.
									path.Dispose();
									global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref line.m_ddLine);
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Returns bounds unchanged, or Empty when anfxm rejects this part, render index and
		/// section. Before drawing, it fixes owners, resolves axes and rebuilds the draw data for
		/// partIndex.
		/// </summary>
		private ElvaRo.RenderingDefinitions.RectangleRD DrawAnnotationGDI(double minimum, double maximum, int partIndex, int renderIndex, ElvaRo.RenderingDefinitions.RectangleRD bounds, Annotations.AnnotationXY annotation, tasqq section = null) {
			if (!annotation.OwnerAndChartValid(m_viewXY)) {
				annotation.SetSubNodeOwners(m_viewXY);
			}
			if (annotation.m_textStyle != null) {
				annotation.m_textStyle.SetSubNodeOwners(annotation);
			}
			// Axes are resolved from the assign indices only while they are still null.
			if (annotation.m_axisX == null) {
				annotation.ancwu(annotation.m_iAssignXAxisIndex);
			}
			if (annotation.m_axisY == null) {
				annotation.ancwt(annotation.m_iAssignYAxisIndex);
			}
			if (!annotation.anfxm(partIndex, renderIndex, section)) {
				return ElvaRo.RenderingDefinitions.RectangleRD.Empty;
			}
			// With a section, AxisValuesBoundaries sizing rebuilds from the section itself, and
			// other sizings use the section's minimum and maximum. Without a section, the minimum
			// and maximum arguments are used.
			if (section != null) {
				if (annotation.m_sizing == AnnotationXYSizing.AxisValuesBoundaries) {
					annotation.RebuildDrawData(section, partIndex, true);
				} else {
					annotation.RebuildDrawDataGDI(section.Minimum, section.Maximum, partIndex);
				}
			} else {
				annotation.RebuildDrawDataGDI(minimum, maximum, partIndex);
			}
			annotation.m_aIsDrawDataDirty[partIndex] = true;
			Axes.AxisX xAxis = null;
			bool clipOnScaleBreak = false;
			XAxisScrollMode scrollMode = XAxisScrollMode.None;
			if (annotation.m_axisX != null) {
				xAxis = annotation.m_axisX;
				scrollMode = xAxis.m_enumScrollMode;
				// All four must hold: mudds(partIndex) is true, m_bClipOnScaleBreak is set, this
				// is part 0, and the scroll mode is None.
				clipOnScaleBreak = xAxis.mudds(partIndex) && annotation.m_bClipOnScaleBreak && partIndex == 0 && annotation.m_axisX.m_enumScrollMode == XAxisScrollMode.None;
			}
			// The default clip is the whole client area.
			ElvaRo.RenderingDefinitions.RectangleRD clipRect = new ElvaRo.RenderingDefinitions.RectangleRD(0, 0, m_iClientSizeW, m_iClientSizeH);
			ElvaRo.RenderingDefinitions.RectangleRD fillClipRect = clipRect;
			global::ElvaRo.RenderingEngine.DrawData clipGeometry = null;
			ElvaRo.RenderingDefinitions.PointFloat anchor, textOrigin;
			ElvaRo.RenderingDefinitions.SizeFloat size;
			ElvaRo.RenderingDefinitions.PointFloat textLocation;
			bool limitedToGraph = false;
			// The plain mudcp rectangle is used only when the scroll mode is None or Scrolling, no
			// scale-break clip applies, and the annotation is limited inside the margins.
			// Otherwise CreateAnnotationClipRegion may change both rectangles by ref and returns
			// geometry to exclude.
			if (xAxis != null) {
				if (scrollMode == XAxisScrollMode.None || scrollMode == XAxisScrollMode.Scrolling) {
					if (!clipOnScaleBreak && annotation.m_bLimitInsideGraphMargins) {
						clipRect = xAxis.mudcp;
						fillClipRect = clipRect;
						limitedToGraph = true;
					}
				}
			}
			if (!limitedToGraph) {
				clipGeometry = CreateAnnotationClipRegion(partIndex, renderIndex, annotation, section, clipOnScaleBreak, ref clipRect, ref fillClipRect, false);
			}
			// The caller's clip is saved here and set back at the end.
			ElvaRo.RenderingDefinitions.RectangleRD previousClip = m_rdGDI.GetClipRect();
			// Part 0 reads the cached positions ending in 0, and any other part reads those ending
			// in 1.
			if (partIndex == 0) {
				anchor = annotation.m_pnRenderLocationCoord0.ToRenderingType();
				size = annotation.m_renderFillSize0.ToRenderingType();
				textLocation = annotation.m_pnTextLocation0.ToRenderingType();
				textOrigin = annotation.m_pnTextAnchor0.ToRenderingType();
			} else {
				anchor = annotation.m_pnRenderLocationCoord1.ToRenderingType();
				size = annotation.m_renderFillSize1.ToRenderingType();
				textLocation = annotation.m_pnTextLocation1.ToRenderingType();
				textOrigin = annotation.m_pnTextAnchor1.ToRenderingType();
			}
			// Arrows get no shadow. The shadow rectangle is the fill rectangle centred on the
			// anchor and moved by the shadow offset. For example, anchor (100,50), size 40x20 and
			// offset (3,3) give (83,43,40,20). It is filled solid in the shadow colour inside the
			// shadow stencil minus clipGeometry, rotated by m_dAngle.
			if (annotation.m_style != AnnotationStyle.Arrow) {
				if (annotation.m_shadow.m_bVisible && annotation.m_ddGDIShadowFillStencil != null) {
					ElvaRo.RenderingDefinitions.RectangleRD shadowRect = new ElvaRo.RenderingDefinitions.RectangleRD(anchor.X - size.Width / 2f + annotation.m_shadow.m_offset.m_iX, anchor.Y - size.Height / 2f + annotation.m_shadow.m_offset.m_iY, size.Width, size.Height);
					m_rdGDI.SetClipRect(clipRect);
					m_rdGDI.ResetClipPaths();
					m_rdGDI.AddClipRegion(annotation.m_ddGDIShadowFillStencil);
					m_rdGDI.ExcludeRegion(clipGeometry);
					m_rdGDI.ApplyClipPaths();
					Fill shadowFill = new Fill(null);
					shadowFill.m_color = annotation.m_shadow.m_color;
					shadowFill.m_enumGradientFillType = GradientFill.Solid;
					DrawRectangle(shadowRect, annotation.m_pnRenderFillAnchor, shadowFill, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty, annotation.m_dAngle, BorderType.None, 0f, ElvaRo.RenderingDefinitions.ColorRD.Transparent, ElvaRo.RenderingDefinitions.ColorRD.Transparent);
					m_rdGDI.RestoreClipRect();
					shadowFill.Dispose();
				}
			}
			// For filled styles with a fill stencil, the arrow is drawn inside the chart or
			// whole-area stencil minus the fill shape and clipGeometry. Other styles use
			// BeginAnnotationClipGDI.
			if (annotation.m_ddGDIArrowLineDrawData != null) {
				m_rdGDI.SetClipRect(fillClipRect);
				if (annotation.IsFilledStyle() && annotation.m_ddGDIFillStencil != null) {
					m_rdGDI.ResetClipPaths(m_colorStencilClear);
					if (annotation.m_bLimitInsideGraphMargins) {
						m_rdGDI.SetClipRegion(m_ddFillChartStencilGDI);
					} else {
						m_rdGDI.SetClipRegion(m_ddFillWholeAreaGDI);
					}
					m_rdGDI.ExcludeRegion(annotation.m_ddGDIFillStencil);
					m_rdGDI.ExcludeRegion(clipGeometry);
					m_rdGDI.ApplyClipPaths();
				} else {
					BeginAnnotationClipGDI(annotation, clipGeometry);
				}
				m_rdGDI.DrawPrimitives(annotation.m_ddGDIArrowLineDrawData);
				if (annotation.m_ddGDIArrowBeginTip != null) {
					m_rdGDI.DrawPrimitives(annotation.m_ddGDIArrowBeginTip);
				}
				if (annotation.m_ddGDIArrowEndTip != null) {
					m_rdGDI.DrawPrimitives(annotation.m_ddGDIArrowEndTip);
				}
				// Restores the clip when either geometry is non-null.
				ReleaseAnnotationClipGDI(annotation.m_ddGDIFillStencil, clipGeometry);
			}
			m_rdGDI.SetClipRect(clipRect);
			// When clipping on a scale break, fill, border and text are drawn only if
			// m_bLocationInsideXRange is set.
			if (!clipOnScaleBreak || annotation.m_bLocationInsideXRange) {
				// The fill needs a stencil, a fill style other than None, and a filled annotation
				// style. It is painted inside the stencil minus clipGeometry.
				if (annotation.m_ddGDIFillStencil != null && annotation.m_fill.m_enumStyle != RectFillStyle.None && annotation.IsFilledStyle()) {
					m_rdGDI.ResetClipPaths();
					m_rdGDI.AddClipRegion(annotation.m_ddGDIFillStencil);
					m_rdGDI.ExcludeRegion(clipGeometry);
					m_rdGDI.ApplyClipPaths();
					ElvaRo.RenderingDefinitions.RectangleRD fillRect = new ElvaRo.RenderingDefinitions.RectangleRD(anchor.X - size.Width / 2f, anchor.Y - size.Height / 2f, size.Width, size.Height);
					DrawRectangle(fillRect, annotation.m_pnRenderFillAnchor, annotation.m_fill, false, clipRect, annotation.m_dAngle, BorderType.None, 0f, ElvaRo.RenderingDefinitions.ColorRD.Transparent, ElvaRo.RenderingDefinitions.ColorRD.Transparent);
					m_rdGDI.RestoreClipRect();
				}
				if (annotation.m_bBorderVisible && annotation.m_style != AnnotationStyle.Arrow) {
					if (annotation.m_ddGDIBorder != null) {
						DrawAnnotationBorderGDI(partIndex, annotation, annotation.m_ddGDIBorder, clipGeometry);
					}
				}
				if (annotation.m_textStyle.m_bVisible) {
					// BeginAnnotationClipGDI reports whether it changed the clip, so the restore
					// runs only in that case.
					bool clipped = BeginAnnotationClipGDI(annotation, clipGeometry);
					DrawAnnotationTextGDI(annotation, textLocation, textOrigin);
					if (clipped) {
						m_rdGDI.RestoreClipRect();
					}
				}
			}
			// m_rectText is cleared after every draw.
			annotation.m_rectText = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
			if (clipGeometry != null) {
				clipGeometry.Dispose();
			}
			m_rdGDI.SetClipRect(previousClip);
			return bounds;
		}
		private void DrawAnnotationBorderGDI(int partIndex, Annotations.AnnotationXY annotation, RenderPrimitive borderPath, global::ElvaRo.RenderingEngine.DrawData clipGeometry) {
			// An opaque border (alpha 255) is drawn directly as its path, with a stencil only when
			// clipGeometry exists. A translucent border instead fills the part's border rectangle
			// through a border-path stencil.
			if (annotation.m_lineStyleBorder.m_color.A == 255) {
				if (clipGeometry != null) {
					m_rdGDI.ResetClipPaths(m_colorStencilClear);
					m_rdGDI.SetClipRegion(borderPath);
					m_rdGDI.ExcludeRegion(clipGeometry);
					m_rdGDI.ApplyClipPaths();
				}
				m_rdGDI.DrawPrimitive(borderPath, true);
				if (clipGeometry != null) {
					m_rdGDI.RestoreClipRect();
				}
			} else {
				m_rdGDI.ResetClipPaths(m_colorStencilClear);
				m_rdGDI.SetClipRegion(borderPath);
				if (clipGeometry != null) {
					m_rdGDI.ExcludeRegion(clipGeometry);
				}
				m_rdGDI.ApplyClipPaths();
				ElvaRo.RenderingDefinitions.RectangleRD borderRect;
				if (partIndex == 0) {
					borderRect = annotation.m_rectBorder0;
				} else {
					borderRect = annotation.m_rectBorder1;
				}
				// The border colour is copied into m_fillBorder on every translucent draw.
				annotation.m_fillBorder.m_color = annotation.m_lineStyleBorder.m_color;
				DrawRectangle(borderRect, 
					new PointFloat (0.5f, 0.5f), 
					annotation.m_fillBorder, 
					false, 
					ElvaRo.RenderingDefinitions.RectangleRD.Empty, 
					0, 
					BorderType.None, 
					0, 
					ElvaRo.RenderingDefinitions.ColorRD.Transparent, 
					ElvaRo.RenderingDefinitions.ColorRD.Transparent);
				m_rdGDI.RestoreClipRect();}
		}
		/// <summary>
		/// Pairs with an ApplyClipPaths done while either geometry was non-null.
		/// </summary>
		private void ReleaseAnnotationClipGDI(global::ElvaRo.RenderingEngine.DrawData shapeGeometry, global::ElvaRo.RenderingEngine.DrawData clipGeometry) {
			if (shapeGeometry != null || clipGeometry != null){
				m_rdGDI.RestoreClipRect();
			}
		}
		/// <summary>
		/// The stencil is the chart-fill region or the whole area, minus clipGeometry. It returns
		/// false and leaves the clip untouched when clipGeometry is null, so the caller must not
		/// restore.
		/// </summary>
		private bool BeginAnnotationClipGDI(Annotations.AnnotationXY annotation, global::ElvaRo.RenderingEngine.DrawData clipGeometry) {
			if (clipGeometry != null){
				m_rdGDI.ResetClipPaths(m_colorStencilClear);
				if (annotation.m_bLimitInsideGraphMargins) {
					m_rdGDI.SetClipRegion(m_ddFillChartStencilGDI);
				} else {
					m_rdGDI.SetClipRegion(m_ddFillWholeAreaGDI);
				}
				m_rdGDI.ExcludeRegion(clipGeometry);
				m_rdGDI.ApplyClipPaths();
				return true;
			}
			return false;
		}
	}
}
