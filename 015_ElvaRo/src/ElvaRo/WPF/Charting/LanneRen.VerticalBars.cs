/*
 * Draws the vertical bar series of one X axis, working through the Y axes one at a time. For each
 * Y axis it collects the visible series bound to that axis pair, builds bar groups over the X
 * range, then computes bar positions and rectangles and stores the first and last group on the
 * axis. Drawing then runs three passes over the collected series: shadows, filled rectangles with
 * their immediate labels, and finally labels that stacked views deferred. Each series keeps its
 * state in m_BarSeriesDrawData (rectangles, data indexes, fills, values), and the passes read and
 * modify it in turn. The renderer m_rd is shared by all passes, so every step sets its own clip
 * rectangle and stencil and then restores the clip or disables the stencil before the next series
 * or label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;

namespace ElvaRo.WPF.Charting
{

	/// <summary>
	/// Chart control.
	/// </summary>
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		/// <summary>
		/// axisXSecondary is the X axis whose series are drawn, and rectGraphBounds is the plot
		/// area in pixels used for clipping and culling. When bFillValuesXToRangeValues is true,
		/// visible bars are recomputed and the old rectangles and data indexes are cleared before
		/// grouping. A non-null segment narrows the X range.
		/// </summary>
		private void DrawBarSeriesVertical(AxisX axisXSecondary, RectangleRD rectGraphBounds, Boolean bFillValuesXToRangeValues, AxisRange segment = null)
		{
			// Top and height in pixels of the current Y axis's graph segment. They are refilled
			// for each Y axis and reused for the zero baseline, stack-segment clipping, clip-area
			// data and segment-anchored labels.
			Single fStackingGraphPartTop = 0F;
			Single fStackingGraphPartHeight = 0F;
			// The X range defaults to the whole axis, and a non-null segment overrides both ends.
			// For example, an axis of 0..100 with a segment of 20..40 yields 20..40.
			Double dSegmentMinimum = axisXSecondary.m_dMinimum;
			Double dSegmentMaximum = axisXSecondary.m_dMaximum;
			if (segment != null)
			{
				dSegmentMinimum = segment.Minimum;
				dSegmentMaximum = segment.Maximum;
			}
			// Clip rectangle in effect on entry. The shadow draw and each series' fill and label
			// pass set the clip back to it when they finish.
			RectangleRD prevClip = m_rd.GetClipRect();
			// Render bar series separately on every vertical axis (YAxis).
			var viewYCount = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0;

			// A series is collected only in the iteration whose Y axis equals its own, so it is
			// drawn at most once per call. With no Y axes, nothing is drawn.
			for (Int32 iVerticalAxisCounter = 0; iVerticalAxisCounter < viewYCount; iVerticalAxisCounter++)
			{
				AxisY axisYSecondary = m_viewXY.m_listYAxes[iVerticalAxisCounter];
				axisYSecondary.GetGraphSegmentTopAndHeight(out fStackingGraphPartTop, out fStackingGraphPartHeight);
				// Series bound to both this X axis and this Y axis, in m_listBarSeries order.
				// Every later pass iterates only this list.
				List<BarSeries> listBarSeriesInAxisPair = new List<BarSeries>();

				// Build list of bar series assigned to bottom axis <axisXSecondary>
				// and to vertical axis <axisYSecondary>.
				int iMaxSamples = 0;
				// Pixel coordinate of value 0 on this Y axis within its segment. It is handed to
				// CalculateBarRectangles as the stacking baseline.
				float stackBaselinePos = axisYSecondary.ValueToCoord(0d, fStackingGraphPartTop, fStackingGraphPartHeight);
				// Passed by ref to each series' before-rendering event. Nothing in this method
				// resets it between series, so once it is true, that series and the later ones in
				// this Y axis's loop are skipped.
				Boolean bReversed = false;

				var barSeriesCount = m_viewXY.m_listBarSeries != null ? m_viewXY.m_listBarSeries.Count : 0;

				for (Int32 iBar = 0; iBar < barSeriesCount; iBar++)
				{
					BarSeries barSeries = m_viewXY.m_listBarSeries[iBar];
					if (!barSeries.m_bVisible) continue; // Skip invisible series.
					// A series that fails CanHighlight for this view is given the view as its
					// parent with SetNewParent before its axes are resolved.
					if (!barSeries.CanHighlight(m_viewXY))
						barSeries.SetNewParent(m_viewXY);
					// The X axis must resolve for every visible series, including series on other
					// X axes. A failure stops rendering with a ChartException of type
					// InvalidAxisIndexForSeries.
					if (!m_viewXY.AssignSeriesXAxis(barSeries))
						throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::tawgm.rbqwg(79413), false);
					if (barSeries.m_axisX == axisXSecondary)
					{
						// The Y axis is resolved only for series on this X axis, and a failure
						// raises the same exception type.
						if (!m_viewXY.AssignSeriesYAxis(barSeries))
							throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::tawgm.rbqwg(79304), false);
						// Series whose m_aValues is null are left out of the list, so they get no
						// bars, shadows or labels here.
						if (barSeries.m_axisY == axisYSecondary && barSeries.m_aValues != null)
						{
							barSeries.RaiseBeforeSeriesRenderingEvent(ref bReversed);
							if (!bReversed)
							{
								// Add series to list of coresponding bar series.
								listBarSeriesInAxisPair.Add(barSeries);
								// When false, the rectangles and data indexes left from an earlier
								// pass are kept unchanged when the bar groups are built.
								if (bFillValuesXToRangeValues)
								{
									// Fill values of XsAsDoubles array with index of values.
									barSeries.UpdateVisibleBars(rectGraphBounds);
									// Clear previous render parameters.
									barSeries.m_BarSeriesDrawData.m_rectangles.Clear();
									barSeries.m_BarSeriesDrawData.m_dataIndexs.Clear();
								}
								// Calculate maximal samples in bar series.
								Int32 barSeriesSamples = barSeries.m_aValues.Length;
								// Update iMaxSamples value.
								if (barSeriesSamples > iMaxSamples)
									iMaxSamples = barSeriesSamples;
							} // bReversed == false
						}
					}
				}

				List<global::BarGroup> barSeries_new_rectangles = new List<global::BarGroup>();
				// Groups cover dSegmentMinimum..dSegmentMaximum, and iMaxSamples is the largest
				// value count found above (for example, lengths 5, 12 and 8 give 12). A returned
				// count of zero skips position and rectangle calculation.
				int iEffectiveBarSeriesCount = CreateBarGroupsInRange(listBarSeriesInAxisPair, iMaxSamples, ref barSeries_new_rectangles, dSegmentMinimum, dSegmentMaximum);

				// First and last group are reset before the check, so an axis with no effective
				// series keeps no groups from an earlier render.
				axisYSecondary.m_barGroupDataFirst = null;
				axisYSecondary.m_barGroupDataLast = null;
				if (0 < iEffectiveBarSeriesCount)
				{
					axisYSecondary.m_listBarGroupData = barSeries_new_rectangles;
					// Positions must come first because their visible-bar count is an input to
					// CalculateBarRectangles. The rectangles are then sized against this axis's
					// segment and the zero baseline.
					Int32 bars_visible = CalculateBarPositions(axisXSecondary, iEffectiveBarSeriesCount, barSeries_new_rectangles, segment);
					CalculateBarRectangles(axisXSecondary, fStackingGraphPartTop, fStackingGraphPartHeight, axisYSecondary, bars_visible, iEffectiveBarSeriesCount, stackBaselinePos, barSeries_new_rectangles);
					// Reading [0] and [Count - 1] requires the group list to be non-empty whenever
					// the effective count is positive.
					axisYSecondary.m_barGroupDataFirst = barSeries_new_rectangles[0];
					axisYSecondary.m_barGroupDataLast = barSeries_new_rectangles[barSeries_new_rectangles.Count - 1];
				}

				// Render bars. Render shadows first. 
				Single shapeLeft = rectGraphBounds.Left;
				Single shapeRight = rectGraphBounds.Right;
				Single shapeTop = rectGraphBounds.Top;
				Single shapeBottom = rectGraphBounds.Bottom;

				// Layered is assumed when the view has no axis layout object. Only Stacked and
				// Segmented narrow clipping to the axis segment below.
				YAxesLayout yAxesLayout = YAxesLayout.Layered;
				if (m_viewXY.m_axisLayout != null)
				{
					yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
				}

				// Shadow pass: it finishes for all series before any fill, so shadows lie beneath
				// every bar of this Y axis. With m_bApplyZIndex, series go in ascending m_iZIndex,
				// and the stable OrderBy keeps list order for equal values.
				foreach (var barSeries in m_viewXY.m_bApplyZIndex ? listBarSeriesInAxisPair.OrderBy(x => x.m_iZIndex).ToList() : listBarSeriesInAxisPair)
				{
					// UpdateVisibleBars runs again here whatever bFillValuesXToRangeValues was.
					barSeries.UpdateVisibleBars(rectGraphBounds);
					global::ElvaRo.RenderingEngine.DrawData barSeriesRg = null;
					// With clip areas, the stencil is cleared with rbjad and rbjem is drawn into
					// it. The series' clip-area data is cleared from it in the branches below, and
					// the stencil is disabled at the end of the iteration.
					Boolean bClippingEnabled = barSeries.m_aClipAreas != null;
					if (bClippingEnabled)
					{
						barSeriesRg = CreateClipAreaData(barSeries, dSegmentMinimum, dSegmentMaximum, fStackingGraphPartTop, fStackingGraphPartHeight);
						m_rd.ClearStencil(rbjad, 0);
						m_rd.DrawDataAsStencil(rbjem);
					}
					else
					{
						// Without clip areas, any internal clip-area data from earlier is dropped.
						barSeries.m_aClipAreasInternal = null;
					}
					if (barSeries.m_shadow.m_bVisible)
					{
						// Inner bar location (by default) - used to draw shadows.
						m_rd.SetClipRect(rectGraphBounds);

						// A null draw-data object returns from the whole method, so no later
						// series or Y axis is processed in this call.
						if (barSeries.m_BarSeriesDrawData == null) 
							return;

						// One shadow rectangle per bar, aligned by index with m_rectangles. A bar
						// whose shadow misses the graph bounds gets zero width, so its slot stays
						// but draws nothing.
						RectangleRD[] sr = new RectangleRD[barSeries.m_BarSeriesDrawData.m_rectangles.Count];
						for (int srCount = 0; srCount < barSeries.m_BarSeriesDrawData.m_rectangles.Count; srCount++)
						{
							RectangleRD rectangle = barSeries.m_BarSeriesDrawData.m_rectangles[srCount];
							// The overlap test uses the union of the bar and its shifted copy on
							// each side. For example, a bar from x=10 to 20 with X offset -15
							// spans -5..20, so it passes when the graph left is at most 20.
							if (Math.Max(rectangle.Right + barSeries.m_shadow.m_offset.m_iX, rectangle.Right) >= shapeLeft
								&& shapeRight >= Math.Min(rectangle.Left, rectangle.Left + barSeries.m_shadow.m_offset.m_iX)
								&& Math.Max(rectangle.Bottom, rectangle.Bottom + barSeries.m_shadow.m_offset.m_iY) >= shapeTop
								&& shapeBottom >= Math.Min(rectangle.Top, rectangle.Top + barSeries.m_shadow.m_offset.m_iY))
							{
								// The shadow is the bar moved by the integer shadow offset, with
								// the same width and height.
								sr[srCount].X = rectangle.X + barSeries.m_shadow.m_offset.m_iX;
								sr[srCount].Y = rectangle.Y + barSeries.m_shadow.m_offset.m_iY;
								sr[srCount].Width = rectangle.Width;
								sr[srCount].Height = rectangle.Height;
							}
							else
							{
								sr[srCount].Width = 0;
							}
						}

						// Gradient fill is not used for shadows.
						global::ElvaRo.RenderingEngine.DrawData.Dispose(barSeries.rbncc);
						// The previous shadow draw data was disposed just above, so rbncc holds
						// only the newly built object. Every colour argument is the shadow colour
						// and the border width is zero.
						barSeries.rbncc = m_rd.MakeRectListDrawData(
							sr,
							barSeries.m_shadow.m_color,
							barSeries.m_shadow.m_color,
							global::ElvaRo.RenderingDefinitions.Direction.None,
							0,
							barSeries.m_shadow.m_color);

						// A series limited to its stack segment in a Stacked or Segmented layout
						// is clipped to the segment's horizontal band intersected with the graph
						// bounds. Every other case uses the whole graph bounds.
						if (barSeries.m_bLimitYToStackSegment)
						{
							if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
							{
								RectangleRD rSeriesClipping = new RectangleRD(rectGraphBounds.Left, fStackingGraphPartTop, rectGraphBounds.Width, fStackingGraphPartHeight);
								rSeriesClipping.Intersect(rectGraphBounds);
								m_rd.SetClipRect(rSeriesClipping);

								if (bClippingEnabled)
								{
									// With clip areas, the clip band is drawn into the stencil in
									// white and the series' clip-area data is cleared from it. The
									// temporary draw data is disposed immediately.
									global::ElvaRo.RenderingEngine.DrawData rgStackSegM = m_rd.MakeRectListDrawData(new RectangleRD[] { rSeriesClipping }, ColorRD.White, ColorRD.White, global::ElvaRo.RenderingDefinitions.Direction.None, 0, ColorRD.White);
									m_rd.DrawDataAsStencil(rgStackSegM);
									m_rd.ClearDataFromStencil(barSeriesRg);
									global::ElvaRo.RenderingEngine.DrawData.Dispose(rgStackSegM);
								}
							}
							else
							{
								m_rd.SetClipRect(rectGraphBounds);
								if(bClippingEnabled)
								{
									// Same stencil sequence as the stacked case, using the whole
									// graph bounds.
									global::ElvaRo.RenderingEngine.DrawData rgStackSegM = m_rd.MakeRectListDrawData(new RectangleRD[] { rectGraphBounds }, ColorRD.White, ColorRD.White, global::ElvaRo.RenderingDefinitions.Direction.None, 0, ColorRD.White);
									m_rd.DrawDataAsStencil(rgStackSegM);
									m_rd.ClearDataFromStencil(barSeriesRg);
									global::ElvaRo.RenderingEngine.DrawData.Dispose(rgStackSegM);
								}
							}
						} // barSeries.m_bLimitYToStackSegment
						else
						{
							m_rd.SetClipRect(rectGraphBounds);
							if(bClippingEnabled)
							{
								// Same stencil sequence for series not limited to their stack
								// segment.
								global::ElvaRo.RenderingEngine.DrawData rgStackSegM = m_rd.MakeRectListDrawData(new RectangleRD[] { rectGraphBounds }, ColorRD.White, ColorRD.White, global::ElvaRo.RenderingDefinitions.Direction.None, 0, ColorRD.White);
								m_rd.DrawDataAsStencil(rgStackSegM);
								m_rd.ClearDataFromStencil(barSeriesRg);
								global::ElvaRo.RenderingEngine.DrawData.Dispose(rgStackSegM);
							}
						}

						// Draws the shadows, then returns the clip to its entry value.
						m_rd.DrawWithDrawData(barSeries.rbncc);
						m_rd.SetClipRect(prevClip);
					}
					else
					{
						// When the shadow is hidden, shadow draw data from an earlier render is
						// released and cleared.
						global::ElvaRo.RenderingEngine.DrawData.Dispose(barSeries.rbncc);
						barSeries.rbncc = null;
					}

					// The stencil is disabled per series, so one series' clip areas do not carry
					// over to the next.
					if(bClippingEnabled)
						m_rd.DisableStencil();
					global::ElvaRo.RenderingEngine.DrawData.Dispose(barSeriesRg);
				}

				// Render bar series' filled rectangles
				var listRenderDataMap = new List<List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>>();
				// Stacked views do not draw labels during the fill pass. These parallel lists, one
				// entry per queued label, carry the series, label rectangle, saved clip and
				// segment flag to the deferred pass, and they must stay index-aligned with
				// listRenderDataMap.
				var listBarSeriesForLabels = new List<BarSeries>();
				var listRectanglesOfBarSeriesForLabels = new List<RectangleRD>();
				var listRectanglesClippingOfBarSeriesForLabels = new List<RectangleRD>();
				var listRectanglesSegmentedForLabels = new List<bool>();

				// Fill and label pass, in the same order as the shadow pass.
				foreach (var barSeries in m_viewXY.m_bApplyZIndex ? listBarSeriesInAxisPair.OrderBy(x => x.m_iZIndex).ToList() : listBarSeriesInAxisPair)
				{
					global::ElvaRo.RenderingEngine.DrawData barSeriesRg = null;
					Boolean bClippingEnabled = barSeries.m_aClipAreas != null;
					if (bClippingEnabled)
					{
						// Unlike the shadow pass, the stencil is not prepared here. That happens
						// below, and only when the series has bars.
						barSeriesRg = CreateClipAreaData(barSeries, dSegmentMinimum, dSegmentMaximum, fStackingGraphPartTop, fStackingGraphPartHeight);
					}
					else
					{
						barSeries.m_aClipAreasInternal = null;
					}
					// Get rectangles to be filled.
					int barDataCount = barSeries.m_BarSeriesDrawData.m_rectangles.Count; 
					// With zero bar rectangles, fills are skipped and the label loop runs no
					// iterations.
					if (0 < barDataCount)
					{
						Boolean bHighlighted = barSeries.IsHighlighted();
						if (bHighlighted)
						{
							barSeries.m_colorBorderRD.CalculateGradient(ColorRD.Black, 50d);
						}
						// Records on the series whether this render draws it highlighted.
						barSeries.m_bIsDrawnHighlighted = bHighlighted;
							// Bitmap and colour-over-bitmap fills need a texture. One is created
							// from the bitmap data and alpha when the index is negative or the
							// renderer reports the texture disposed; a live texture is reused.
							if ((barSeries.m_fill.m_enumStyle == RectFillStyle.Bitmap || barSeries.m_fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
							&& barSeries.m_fill.m_bitmapFill.m_image != null
							&& !(barSeries.m_fill.m_bitmapFill.m_texture >= 0 && !m_rd.IsTextureDisposed(barSeries.m_fill.m_bitmapFill.m_texture)))
						{
							barSeries.m_fill.m_bitmapFill.m_texture = m_rd.CreateTexture(barSeries.m_fill.m_bitmapFill.m_bitmapData, barSeries.m_fill.m_bitmapFill.m_iImageAlpha);
						}

						// Extend fill color array to bar count - single color is used for all bars.
						while (barSeries.m_BarSeriesDrawData.m_fills.Count < barDataCount)
							barSeries.m_BarSeriesDrawData.m_fills.Add(Fill.HandleFill(barSeries.m_fill, true));

						// Getting PaletteSteps fill should be refreshed
						foreach (var item in barSeries.m_BarSeriesDrawData.m_fills)
						{
							// After the fill list has been padded to the bar count, each fill's
							// cached fill and stencil vertex data is marked dirty, so the next
							// draw rebuilds it.
							if (item.m_ddFill != null)
							{
								item.m_ddFill.MarkVertexDataDirty();
							}
							if (item.m_ddStencil != null)
							{
								item.m_ddStencil.MarkVertexDataDirty();
							}
						}
						// When fills outnumber rectangles, RemoveRectangles is asked to drop the
						// surplus starting at index m_rectangles.Count. For example, 7 fills and 5
						// rectangles request 2 removals from index 5.
						if (barSeries.m_BarSeriesDrawData.m_fills.Count > barSeries.m_BarSeriesDrawData.m_rectangles.Count)
						{
							for (int iCount = barSeries.m_BarSeriesDrawData.m_rectangles.Count; iCount < barSeries.m_BarSeriesDrawData.m_fills.Count; iCount++)
							{
								barSeries.RemoveRectangles(barSeries.m_BarSeriesDrawData.m_rectangles.Count, barSeries.m_BarSeriesDrawData.m_fills.Count - barSeries.m_BarSeriesDrawData.m_rectangles.Count);
							}
						}
						// Base colours, tint, gradient direction and gradient type are captured
						// before any highlight changes, so they can be restored after drawing.
						Int32 iFillColorsCount = barSeries.m_BarSeriesDrawData.m_fills.Count;
						ColorRD colorFillBase = barSeries.m_fill.m_color;
						ColorRD colorFillSecBase = barSeries.m_fill.m_colorGradient;
						ColorRD colorBitmapTint = barSeries.m_fill.m_bitmapFill.m_imageTintColor;
						Double dGradDirBase = barSeries.m_fill.m_dGradientDirection;
						GradientFill gradFillBase = barSeries.m_fill.m_enumGradientFillType;
						// Highlighting changes only the per-bar fill copies, blending each colour
						// at 50 toward the highlight colour.
						if (0 < iFillColorsCount && bHighlighted)
						{
							// Apply highlighted bar colors to fill colors.
							if(barSeries.m_mouseHighlight == Highlight.Blink)
							{
								// rbixa is incremented once for each blinking, highlighted series
								// drawn.
								this.rbixa++;

								for (Int32 x8 = 0; x8 < iFillColorsCount; x8++)
								{
									// The Blink colours are blended toward rbiwi, while Simple
									// blends toward DefaultColors.SimpleHighlightGradient, each at 50.
									barSeries.m_BarSeriesDrawData.m_fills[x8].m_color = colorFillBase.CalculateGradient(rbiwi, 50d);
									barSeries.m_BarSeriesDrawData.m_fills[x8].m_colorGradient = colorFillSecBase.CalculateGradient(rbiwi, 50d);
									barSeries.m_BarSeriesDrawData.m_fills[x8].m_bitmapFill.m_imageTintColor = colorBitmapTint.CalculateGradient(rbiwi, 50d);

									// The gradient type on each fill copy is set back to the
									// series' base type.
									barSeries.m_BarSeriesDrawData.m_fills[x8].m_enumGradientFillType = gradFillBase;
								}
							}
							else if(barSeries.m_mouseHighlight == Highlight.Simple)
							{
								for (Int32 x8 = 0; x8 < iFillColorsCount; x8++)
								{
									barSeries.m_BarSeriesDrawData.m_fills[x8].m_color = colorFillBase.CalculateGradient(global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), 50d);
									barSeries.m_BarSeriesDrawData.m_fills[x8].m_colorGradient = colorFillSecBase.CalculateGradient(global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), 50d);
									barSeries.m_BarSeriesDrawData.m_fills[x8].m_bitmapFill.m_imageTintColor = colorBitmapTint.CalculateGradient(global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), 50d);
									barSeries.m_BarSeriesDrawData.m_fills[x8].m_enumGradientFillType = gradFillBase;
								}
							}
						}
						// Getting PaletteSteps direction can be per bar series but needs to be reversed for specific rectangles.
						int iCount0 = barSeries.m_BarSeriesDrawData.m_fills.Count;

						// Per-fill gradient directions are saved, so the negative-value change
						// below can be undone after drawing.
						List<Double> temp_grads = null;
						if (0 < iCount0)
						{
							temp_grads = new List<Double>(iCount0);

							for (int i = 0; i < iCount0; i++)
							{
								temp_grads.Add(barSeries.m_BarSeriesDrawData.m_fills[i].m_dGradientDirection);
							}

							for (int i1 = 0; i1 < iCount0; i1++)
							{
								// m_values must have at least as many entries as m_fills. A
								// negative bar mirrors the series' base direction: base 90 gives
								// 270, base 450 gives 360 - 90 = 270, and base 0 gives 360.
								if (barSeries.m_BarSeriesDrawData.m_values[i1] < 0)
								{
									barSeries.m_BarSeriesDrawData.m_fills[i1].m_dGradientDirection = 360 - ( dGradDirBase % 360 );
								}
							}
						}
						// Fill clipping follows the shadow pass: the segment band for limited
						// series in Stacked or Segmented layouts, otherwise the graph bounds.
						if (barSeries.m_bLimitYToStackSegment)
						{
							if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
							{
								RectangleRD crop = new RectangleRD(rectGraphBounds.Left, fStackingGraphPartTop, rectGraphBounds.Width, fStackingGraphPartHeight);
								crop.Intersect(rectGraphBounds);
								m_rd.SetClipRect(crop);
								if (bClippingEnabled)
								{
									// With clip areas, the stencil is cleared, the bar rectangles
									// (including border width) are drawn into it, and the
									// clip-area data is then cleared from it before the fill draw.
									m_rd.ClearStencil(rbjad, 0);
									global::ElvaRo.RenderingEngine.DrawData rg = m_rd.MakeRectListDrawData(
									barSeries.m_BarSeriesDrawData.m_rectangles.ToArray(),
									ColorRD.White, // Not used when fill is disabled
									ColorRD.White,
									global::ElvaRo.RenderingDefinitions.Direction.None,
									(Single)barSeries.m_dBorderWidth,
									ColorRD.White);
									m_rd.DrawDataAsStencil(rg);
									m_rd.ClearDataFromStencil(barSeriesRg);
									global::ElvaRo.RenderingEngine.DrawData.Dispose(rg);
								}
							}
							else
							{
								m_rd.SetClipRect(rectGraphBounds);
								if (bClippingEnabled)
								{
									// Same stencil sequence, clipped to the whole graph bounds.
									m_rd.ClearStencil(rbjad, 0);
									global::ElvaRo.RenderingEngine.DrawData rg = m_rd.MakeRectListDrawData(
									barSeries.m_BarSeriesDrawData.m_rectangles.ToArray(),
									ColorRD.White, // Not used when fill is disabled
									ColorRD.White,
									global::ElvaRo.RenderingDefinitions.Direction.None,
									(Single)barSeries.m_dBorderWidth,
									ColorRD.White);
									m_rd.DrawDataAsStencil(rg);
									m_rd.ClearDataFromStencil(barSeriesRg);
									global::ElvaRo.RenderingEngine.DrawData.Dispose(rg);
								}
							}
						}// barSeries.m_bLimitYToStackSegment
						else
						{
							m_rd.SetClipRect(rectGraphBounds);
							if(bClippingEnabled)
							{
								// Same stencil sequence for series not limited to their stack
								// segment.
								m_rd.ClearStencil(rbjad, 0);
								global::ElvaRo.RenderingEngine.DrawData rg = m_rd.MakeRectListDrawData(
								barSeries.m_BarSeriesDrawData.m_rectangles.ToArray(),
								ColorRD.White,
								ColorRD.White,
								global::ElvaRo.RenderingDefinitions.Direction.None,
								(Single)barSeries.m_dBorderWidth,
								ColorRD.White);
								m_rd.DrawDataAsStencil(rg);
								m_rd.ClearDataFromStencil(barSeriesRg);
								global::ElvaRo.RenderingEngine.DrawData.Dispose(rg);
							}
						}

						// Each rectangle is drawn with the fill at the same index and the series
						// border. The last argument tells it whether the stencil set up above is
						// active.
						RenderFillRectangles(barSeries.m_BarSeriesDrawData.m_rectangles, barSeries.m_BarSeriesDrawData.m_fills, 0,
							(float)barSeries.m_dBorderWidth, barSeries.m_colorBorderRD, bClippingEnabled);

						if (bClippingEnabled)
							m_rd.DisableStencil();

						// The saved directions are put back, so mirrored values do not build up
						// across renders.
						if (temp_grads != null)
						{
							for (int i = 0; i < iCount0; i++)
							{
								barSeries.m_BarSeriesDrawData.m_fills[i].m_dGradientDirection = temp_grads[i];
							}
						}

						// After a highlighted draw, the per-bar colours and tint return to the
						// captured bases. m_fill's colour and gradient are also reassigned their
						// captured values.
						if (bHighlighted)
						{
							// Restore original fills.
							barSeries.m_fill.m_color = colorFillBase;
							barSeries.m_fill.m_colorGradient = colorFillSecBase;
							for (Int32 x9 = 0; x9 < iFillColorsCount; x9++)
							{
								barSeries.m_BarSeriesDrawData.m_fills[x9].m_color = colorFillBase;
								barSeries.m_BarSeriesDrawData.m_fills[x9].m_colorGradient = colorFillSecBase;
								barSeries.m_BarSeriesDrawData.m_fills[x9].m_bitmapFill.m_imageTintColor = colorBitmapTint;
							}
						}
					}

					// Clip-area data is released before the labels. Labels drawn immediately in
					// this pass use no stencil.
					global::ElvaRo.RenderingEngine.DrawData.Dispose(barSeriesRg);


					// The clip is reset before the label loop, and each label below sets its own
					// clip before drawing.
					m_rd.SetClipRect(RectangleRD.Empty);
					// Render bar series' labels.
					for (Int32 iLabelIndex = 0; iLabelIndex < barDataCount; iLabelIndex++)
					{
						RectangleRD rBar = barSeries.m_BarSeriesDrawData.m_rectangles[iLabelIndex];
						// m_dataIndexs maps a bar slot to a value index, and a negative entry
						// falls back to the slot. For example, slot 3 with index -1 reads
						// m_aValues[3].
						Int32 iValueIndex = barSeries.m_BarSeriesDrawData.m_dataIndexs[iLabelIndex];
						if (iValueIndex < 0)
							iValueIndex = iLabelIndex;


						// Only series with visible labels and non-empty value text get a label.
						if (barSeries.m_labelStyle.m_bVisible && barSeries.m_aValues[iValueIndex].Text != null && barSeries.m_aValues[iValueIndex].Text.Length > 0)
						{
							global::ElvaRo.RenderingDefinitions.SharedFont barSeriesLblInfo = barSeries.m_labelStyle.m_font;
							// 1. Lets check cache holds value for given text and style;
							// 2. If not calculate value with MeasureString(...)
							// 3. Cache calculated value for future usage;

							if (barSeries.m_aValues[iValueIndex].rbkue == RectangleRD.Empty || barSeries.m_aValues[iValueIndex].rbkuf != barSeriesLblInfo.Size)
							{
								// rbkue caches what rbjbe returns for this text and font, and
								// rbkuf records the font size it was computed with. It is
								// recomputed only when the cache is Empty or the size differs.
								barSeries.m_aValues[iValueIndex].rbkue = this.rbjbe(barSeries.m_aValues[iValueIndex].Text, barSeriesLblInfo);
								barSeries.m_aValues[iValueIndex].rbkuf = barSeriesLblInfo.Size;
							}

							RectangleRD rCValue = barSeries.m_aValues[iValueIndex].rbkue;

							// For any angle that is not a multiple of 360, the placement size
							// becomes the rotated extents from RotateRect: width fLeft - fRight
							// and height fTop - fBottom. Angles of 360 or -720 count as unrotated.
							if (barSeries.m_labelStyle.m_dAngle % 360 != 0)
							{
								Single fLeft, fRight, fTop, fBottom;
								Single dAngleInRads = SharpDX.MathUtil.DegreesToRadians((Single)barSeries.m_labelStyle.m_dAngle);
								RenderingEngineBase.RotateRect(rCValue.Width, rCValue.Height, dAngleInRads, out fLeft, out fRight, out fTop, out fBottom);
								rCValue.Width = fLeft - fRight;
								rCValue.Height = fTop - fBottom;
							}

							//
							// Label is visible, locate it and prepare border rectangle:
							//

							// 1. Calculate vertical location of valueLabel rectangle
							Double dLabelsHorizOffset = barSeries.m_aValues[iValueIndex].Value;
							Alignment enumLabelsAlignH = Alignment.Center;
							Alignment enumLabelsAlignV = Alignment.Center;
							// The horizontal position is an integer pixel and the vertical one a
							// Single. Each stays 0 when its alignment matches no case below.
							Int32 iLabelsGraphLeft = 0;
							Single iLabelsGraphBottom = 0;
							// Set for stack-segment alignments. Such labels are drawn with the
							// clip cleared, and the previous clip is restored afterwards.
							Boolean bStacking0 = false;
							Boolean stackingTest = false; // in this case stacking can affect label position
							if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarCenter)
							{
								// Force Center aligned labels at center of bar (from 3D view or regular charts)
								iLabelsGraphBottom = MathRoutines.RoundToInt(rBar.Y + rBar.Height / 2);
								enumLabelsAlignV = Alignment.Center;
							}
							else if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop
								|| barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom)
							{
								// Force Bottom aligned labels at bottom of bar.
								Boolean bStackLabelAtBarBottom = false;
								Int32 iLabelDistance = barSeries.m_labelStyle.m_iDistance;
								Single iDrawBorderWidth = (Single)barSeries.m_labelStyle.m_border.m_dWidth;
								if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.None || m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Stack)
								{ // Normal stacking - does not use multiple YAxes per segmented graph.

									// For None or Stack, the label goes to the bar's Y edge for
									// BarTop with a non-negative value on a normal axis or a
									// negative value on a reversed one, and for BarBottom in the
									// opposite combinations. For example, BarTop on a normal axis
									// with value 5 picks rBar.Y.
									if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop && !barSeries.m_axisY.m_bReversed && 0 <= dLabelsHorizOffset
										|| barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop && barSeries.m_axisY.m_bReversed && dLabelsHorizOffset < 0
										|| barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom && barSeries.m_axisY.m_bReversed && 0 <= dLabelsHorizOffset
										|| barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom && !barSeries.m_axisY.m_bReversed && dLabelsHorizOffset < 0)
										bStackLabelAtBarBottom = true;
								}
								else
								{
									// Other stacking modes ignore the value's sign and use only
									// the alignment and the axis direction.
									bStackLabelAtBarBottom = (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop && !barSeries.m_axisY.m_bReversed) || (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom && barSeries.m_axisY.m_bReversed);
								}
								// Any stacking other than None sends these labels to the deferred
								// pass.
								stackingTest = m_viewXY.m_barViewOptions.m_enumStacking != BarsStacking.None;

								if (bStackLabelAtBarBottom)
								{
									iLabelsGraphBottom = MathRoutines.RoundToInt(rBar.Y);
								}
								else // if stacking - normal stack or not.
								{
									// At the Y + Height edge, the label is pulled in by its own
									// height when inside and pushed out when outside. Distance and
									// border width are negated, so the shared step below moves the
									// other way. For example, Y 50, Height 100 and label height 14
									// inside give 136.
									iLabelsGraphBottom = MathRoutines.RoundToInt(rBar.Y + rBar.Height);
									if (!barSeries.m_labelStyle.m_bOutside)
									{
										iLabelsGraphBottom -= rCValue.Height;
									}
									else
									{
										iLabelsGraphBottom += rCValue.Height;
									}
									iLabelDistance = -iLabelDistance;
									iDrawBorderWidth = -iDrawBorderWidth;
								}
								// Outside labels move up by the distance (plus outer border width)
								// with Near alignment, and inside labels move down with Far. With
								// the negation above, distance 4 inside at the Y + Height edge
								// gives 136 + (-4) = 132.
								if (barSeries.m_labelStyle.m_bOutside)
								{
									enumLabelsAlignV = Alignment.Near;
									iLabelsGraphBottom -= iLabelDistance;
									if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
										iLabelsGraphBottom -= iDrawBorderWidth;
								}
								else
								{
									enumLabelsAlignV = Alignment.Far;
									iLabelsGraphBottom += iLabelDistance;
									if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
										iLabelsGraphBottom += iDrawBorderWidth;
								}
							}
							else if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentTop)
							{
								bStacking0 = true;
								// Anchored to the segment top. The label moves up by distance and
								// outer border width when outside and down when inside.
								iLabelsGraphBottom = fStackingGraphPartTop;
								if (barSeries.m_labelStyle.m_bOutside)
								{
									enumLabelsAlignV = Alignment.Near;
									iLabelsGraphBottom -= barSeries.m_labelStyle.m_iDistance;
									if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
										iLabelsGraphBottom -= (Single)barSeries.m_labelStyle.m_border.m_dWidth;
								}
								else
								{
									enumLabelsAlignV = Alignment.Far;
									iLabelsGraphBottom += barSeries.m_labelStyle.m_iDistance;
									if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
										iLabelsGraphBottom += (Single)barSeries.m_labelStyle.m_border.m_dWidth;
								}
							}
							else if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentBottom)
							{
								bStacking0 = true;
								// Anchored to the segment's bottom edge; for example, top 200 and
								// height 150 give 350. Outside labels move down and inside labels
								// move up.
								iLabelsGraphBottom = fStackingGraphPartTop + fStackingGraphPartHeight;
								if (barSeries.m_labelStyle.m_bOutside)
								{
									enumLabelsAlignV = Alignment.Far;
									iLabelsGraphBottom += barSeries.m_labelStyle.m_iDistance;
									if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
										iLabelsGraphBottom += (Single)barSeries.m_labelStyle.m_border.m_dWidth;
								}
								else
								{
									enumLabelsAlignV = Alignment.Near;
									iLabelsGraphBottom -= barSeries.m_labelStyle.m_iDistance;
									if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
										iLabelsGraphBottom -= (Single)barSeries.m_labelStyle.m_border.m_dWidth;
								}
							}

							// 2. Calculate horizontal location of valueLabel rectangle.
							if (barSeries.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft)
							{
								// BarLeft and BarRight anchor at a bar edge. They shift outward by
								// distance and outer border width (truncated to Int32) when
								// outside and inward when inside. BarCenter uses the rounded bar
								// centre.
								iLabelsGraphLeft = MathRoutines.RoundToInt(rBar.X);
								if (barSeries.m_labelStyle.m_bOutside)
								{
									enumLabelsAlignH = Alignment.Near;
									iLabelsGraphLeft -= barSeries.m_labelStyle.m_iDistance;
									if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
										iLabelsGraphLeft -= (Int32)barSeries.m_labelStyle.m_border.m_dWidth;
								}
								else
								{
									enumLabelsAlignH = Alignment.Far;
									iLabelsGraphLeft += barSeries.m_labelStyle.m_iDistance;
									if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
										iLabelsGraphLeft += (Int32)barSeries.m_labelStyle.m_border.m_dWidth;
								}
							}
							else if (barSeries.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarCenter)
							{
								iLabelsGraphLeft = MathRoutines.RoundToInt((rBar.X + (rBar.Width / 2)));
								enumLabelsAlignH = Alignment.Center;
							}
							else if (barSeries.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight)
							{
								iLabelsGraphLeft = MathRoutines.RoundToInt(rBar.X + rBar.Width);
								if (barSeries.m_labelStyle.m_bOutside)
								{
									enumLabelsAlignH = Alignment.Far;
									iLabelsGraphLeft += barSeries.m_labelStyle.m_iDistance;
									if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
										iLabelsGraphLeft += (Int32)barSeries.m_labelStyle.m_border.m_dWidth;
								}
								else
								{
									enumLabelsAlignH = Alignment.Near;
									iLabelsGraphLeft -= barSeries.m_labelStyle.m_iDistance;
									if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
										iLabelsGraphLeft -= (Int32)barSeries.m_labelStyle.m_border.m_dWidth;
								}
							}

							// 3. Apply offsets given by user (pixel based).
							iLabelsGraphLeft += barSeries.m_labelStyle.m_offset.m_iX;
							// User pixel offsets are added last, after all alignment adjustments.
							iLabelsGraphBottom += barSeries.m_labelStyle.m_offset.m_iY;

							// For stack-segment labels, the current clip is saved and cleared. The
							// saved value is also queued with deferred labels; other labels store
							// Empty and clip to the graph bounds.
							RectangleRD prevClip0 = RectangleRD.Empty;
							if (bStacking0)
							{
								prevClip0 = m_rd.GetClipRect();
								m_rd.SetClipRect(RectangleRD.Empty);
							}
							else
								m_rd.SetClipRect(rectGraphBounds);

							// Render label.
							List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> listRenderDataMap1 = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
							// The cached measured rectangle is passed to the text item by ref and
							// read back afterwards for the label size.
							RectangleRD rectValueRenderInput = barSeries.m_aValues[iValueIndex].rbkue;
							global::ElvaRo.RenderingDefinitions.BatchTextDrawItem renderDataValueLabel = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(
								barSeries,
								null,
								barSeries.m_aValues[iValueIndex].Text,
								new ElvaRo.RenderingDefinitions.PointFloat(iLabelsGraphLeft, (Single)iLabelsGraphBottom),
								barSeries.m_labelStyle.m_font,
								barSeries.m_labelStyle.m_color,
								(global::ElvaRo.RenderingDefinitions.Alignment)enumLabelsAlignH,
								(global::ElvaRo.RenderingDefinitions.Alignment)enumLabelsAlignV,
								barSeries.m_labelStyle.m_dAngle,
								ref rectValueRenderInput);

							// rbjol gives the label's anchor point, and the label rectangle is
							// centred on it using the measured width and height.
							PointFloat P = rbjol(renderDataValueLabel, rbjbe).ToChartType();
							RectangleRD valueLabelRect = new RectangleRD(
								P.X - (rectValueRenderInput.Width / 2), 
								P.Y - (rectValueRenderInput.Height / 2), 
								rectValueRenderInput.Width, 
								rectValueRenderInput.Height);

							// Labels lying wholly left or right of the graph, above y = 0, or
							// below rbixc are neither queued nor drawn.
							if (!( valueLabelRect.Right < shapeLeft || shapeRight < valueLabelRect.Left 
								|| valueLabelRect.Bottom < 0 || rbixc < valueLabelRect.Top ))
							{
								// The location is rewritten to the rectangle's centre with centre
								// alignments, so the text lands where the background shape is
								// drawn.
								renderDataValueLabel.m_pnLocation.X = valueLabelRect.X + valueLabelRect.Width / 2;
								renderDataValueLabel.m_pnLocation.Y = valueLabelRect.Y + valueLabelRect.Height / 2;
								renderDataValueLabel.m_enumHorizontalAlign = global::ElvaRo.RenderingDefinitions.Alignment.Center;
								renderDataValueLabel.m_enumVerticalAlign = global::ElvaRo.RenderingDefinitions.Alignment.Center;

								// Stacked views queue the label. The index in each parallel list
								// matches the text items added to listRenderDataMap below.
								if (stackingTest)
								{
									listBarSeriesForLabels.Add(barSeries);
									listRectanglesOfBarSeriesForLabels.Add(valueLabelRect);
									listRectanglesClippingOfBarSeriesForLabels.Add(prevClip0);
									listRectanglesSegmentedForLabels.Add(bStacking0);

								}
								else
								{
									// Otherwise the background is drawn now. Limited series in
									// Stacked or Segmented layouts clip to the segment band; in
									// other cases the clip chosen above stays.
									if(barSeries.m_bLimitYToStackSegment)
									{
										if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
										{
											RectangleRD rSeriesClipping = new RectangleRD(rectGraphBounds.Left, fStackingGraphPartTop, rectGraphBounds.Width, fStackingGraphPartHeight);
											m_rd.SetClipRect(rSeriesClipping);
										}
									}

									FillShape(
										valueLabelRect,
										new PointFloat(0.5f, 0.5f),
										barSeries.m_labelStyle.m_fill,
										!barSeries.m_labelStyle.m_bOutside,
										this.m_viewXY.rblup,
										barSeries.m_labelStyle.m_dAngle,
										barSeries.m_labelStyle.m_border.m_style,
										(Single)barSeries.m_labelStyle.m_border.m_dWidth,
										barSeries.m_labelStyle.m_border.m_color1,
										barSeries.m_labelStyle.m_border.m_color2,
										false);
								}


								// Shadow text items go before the label text, so they draw beneath
								// it.
								if (barSeries.m_labelStyle.m_shadow != null)
									listRenderDataMap1.AddRange(barSeries.m_labelStyle.m_shadow.MakeShadowBatchTextDrawItems(renderDataValueLabel));
								listRenderDataMap1.Add(renderDataValueLabel);
								// One list per queued label keeps listRenderDataMap aligned with
								// the parallel lists.
								if (stackingTest)
								{
									listRenderDataMap.Add(listRenderDataMap1);
								}
								else
								{

									// Immediate text draw: limited series in Stacked or Segmented
									// layouts use the band intersected with the graph bounds.
									// Otherwise outside labels clear the clip and inside labels
									// keep the current one.
									if(barSeries.m_bLimitYToStackSegment)
									{
										if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
										{
											RectangleRD rSeriesClipping = new RectangleRD(rectGraphBounds.Left, fStackingGraphPartTop, rectGraphBounds.Width, fStackingGraphPartHeight);
											rSeriesClipping.Intersect(rectGraphBounds);
											m_rd.SetClipRect(rSeriesClipping);
										}
										else
										{
											if (barSeries.m_labelStyle.m_bOutside) m_rd.SetClipRect(RectangleRD.Empty);
										}
									}
									else
									{
										if (barSeries.m_labelStyle.m_bOutside) m_rd.SetClipRect(RectangleRD.Empty);
									}
									m_rd.DrawRotatedStringBatch(listRenderDataMap1, false);
								}
							}
							// Restores the clip saved for a stack-segment label.
							if (bStacking0)
							{
								m_rd.SetClipRect(prevClip0);
							}
						}
					}

					// Restore clipping -> render whole area.
					m_rd.SetClipRect(prevClip);
				}

				// Render the deferred bar series' labels.
				if (0 < listBarSeriesForLabels.Count)
				{
					// Deferred pass, run after every series of this Y axis has been filled. For
					// each queued label it re-applies the clip-area stencil, picks a clip, and
					// draws the background and then the text.
					for (Int32 iLabelCount = listBarSeriesForLabels.Count, iLabelIndex = 0; iLabelIndex < iLabelCount; iLabelIndex++)
					{
						BarSeries barSeriesForLabels = listBarSeriesForLabels[iLabelIndex];
						RectangleRD valueLabelRect = listRectanglesOfBarSeriesForLabels[iLabelIndex];
						List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> listRenderDataMap2 = listRenderDataMap[iLabelIndex];
						Boolean l0 = listRectanglesSegmentedForLabels[iLabelIndex];

						RectangleRD rectInternal = listRectanglesClippingOfBarSeriesForLabels[iLabelIndex];
						global::ElvaRo.RenderingEngine.DrawData rg = null;
						Boolean bClippingEnabled = barSeriesForLabels.m_aClipAreas != null;
						if (bClippingEnabled)
						{
							// As in the shadow pass, the stencil gets rbjem with the series'
							// clip-area data cleared from it.
							rg = CreateClipAreaData(barSeriesForLabels, dSegmentMinimum, dSegmentMaximum, fStackingGraphPartTop, fStackingGraphPartHeight);
							m_rd.ClearStencil(rbjad, 0);
							m_rd.DrawDataAsStencil(rbjem);
							m_rd.ClearDataFromStencil(rg);
						}
						else
						{
							barSeriesForLabels.m_aClipAreasInternal = null;
						}
						// Limited series in Stacked or Segmented layouts clip the background to
						// the segment band without intersecting the graph bounds. Otherwise the
						// clip stored with the label is used.
						if (barSeriesForLabels.m_bLimitYToStackSegment)
						{
							if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
							{
								RectangleRD rInternal = new RectangleRD(rectGraphBounds.Left, fStackingGraphPartTop, rectGraphBounds.Width, fStackingGraphPartHeight);
								m_rd.SetClipRect(rInternal);
							}
							else
							{
								m_rd.SetClipRect(rectInternal);
							}
						}
						else
						{
							m_rd.SetClipRect(rectInternal);
						}
						// The clip-area data is released once written into the stencil, and the
						// stencil stays enabled until the end of this iteration.
						global::ElvaRo.RenderingEngine.DrawData.Dispose(rg);

						// The last argument tells FillShape whether the stencil is in use.
						FillShape(
							valueLabelRect,
							new PointFloat(0.5f, 0.5f),
							barSeriesForLabels.m_labelStyle.m_fill,
							!barSeriesForLabels.m_labelStyle.m_bOutside,
							this.m_viewXY.rblup,
							barSeriesForLabels.m_labelStyle.m_dAngle,
							barSeriesForLabels.m_labelStyle.m_border.m_style,
							(Single)barSeriesForLabels.m_labelStyle.m_border.m_dWidth,
							barSeriesForLabels.m_labelStyle.m_border.m_color1,
							barSeriesForLabels.m_labelStyle.m_border.m_color2,
							bClippingEnabled);



						// Text clip: the segment band intersected with the graph bounds for
						// limited series in Stacked or Segmented layouts, otherwise the graph
						// bounds.
						if (barSeriesForLabels.m_bLimitYToStackSegment)
						{
							if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
							{
								RectangleRD rSeriesClipping = new RectangleRD(rectGraphBounds.Left, fStackingGraphPartTop, rectGraphBounds.Width, fStackingGraphPartHeight);
								rSeriesClipping.Intersect(rectGraphBounds);
								m_rd.SetClipRect(rSeriesClipping);
							}
							else
							{
								m_rd.SetClipRect(rectGraphBounds);
							}
						}
						else
						{
							m_rd.SetClipRect(rectGraphBounds);
						}


						// Render.
						m_rd.DrawRotatedStringBatch(listRenderDataMap2, false);

						// Stack-segment labels put back the clip saved with them.
						if (l0)
						{
							m_rd.SetClipRect(rectInternal);
						}

						// The stencil is disabled per label, so the next label starts without it.
						if (bClippingEnabled)
							m_rd.DisableStencil();
					}
				}
			}

		}


	}
}
