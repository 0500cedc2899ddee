/*
 * Draws the vertical bar series that belong to one X-axis, working through each Y-axis of the XY
 * view in turn. For each Y-axis, a first pass picks the visible series bound to both axes.
 * GetBarSeriesGroupsVertical, CalculateBarSeriesGroupWidthVertical and
 * CalculateBarSeriesGroupDataVertical then run in that order to build the bar groups and fill each
 * series' m_barRenderingData rectangles. Three drawing passes follow: shadows for every picked
 * series, then bar fills, then value labels. Labels of stacked bars are queued in parallel batch
 * lists and drawn after all series on that Y-axis, so later bars cannot paint over them. The
 * renderer's clip rectangle and stencil are shared state that each step sets and then restores or
 * disables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;


using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.Annotations;


namespace ElvaRo.WPF.BindableCharting
{
	#region Class LightningChart

	//-----------------------------------------------------------------------------------
	// Class: LightningChart
	//-----------------------------------------------------------------------------------
	/// <summary>
	/// Chart control.
	/// </summary>
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		#region DrawBarSeriesVertical
		/// <summary>
		/// Draws bar series that are on chart view.
		/// </summary>
		/// <param name="axisX">X-axis to be drawn.</param>
		/// <param name="clipRect">Chart clip rect.</param>
		private void DrawBarSeriesVertical(AxisX axisX, RectangleRD clipRect, bool hasOverlappingScaleBreak, AxisRange axisRange = null)
		{
			// Filled per Y-axis by GetGraphSegmentTopAndHeight with the pixel band of that axis's
			// segment. The band is used for value-to-pixel mapping, per-segment clipping and
			// segment-anchored labels.
			float segTop = 0;
			float segHeight = 0;

			// The axis limits are the default range. A non-null axisRange replaces both, and
			// grouping, group width and clip areas below all use the replaced range.
			double axisXMin = axisX.m_dMinimum;
			double axisXMax = axisX.m_dMaximum;
			if (axisRange != null)
			{
				axisXMin = axisRange.Minimum;
				axisXMax = axisRange.Maximum;
			}

			// Restored after each series' shadows and labels, so later drawing in the chart starts
			// from the same clip rectangle.
			RectangleRD savedClipRect = m_rd.GetClipRect();

			// A null Y-axis list counts as zero axes, so nothing is drawn.
			int iNYs = (m_viewXY.m_listYAxes != null) ? m_viewXY.m_listYAxes.Count : 0;
			for (int iAxIdx = 0; iAxIdx < iNYs; iAxIdx++)
			{
				AxisY axisY = m_viewXY.m_listYAxes[iAxIdx];

				axisY.GetGraphSegmentTopAndHeight(out segTop, out segHeight);

				List<BarSeries> aBarSeries = new List<BarSeries>();
				int iNMaxValues = 0;

				// Pixel coordinate of value 0 on this Y-axis; it is passed on as the base that bar
				// rectangles are measured from.
				float fBasePos = axisY.ValueToCoord(0, segTop, segHeight);

				// Passed by reference to each series' before-rendering event in the loop below; a
				// true value keeps that series out of aBarSeries.
				bool cancel = false;

				// Get series on this Y-axis, but do not draw.
				//-------------------------------------------------------------------------------
				int iNs = (m_viewXY.m_listBarSeries != null) ? m_viewXY.m_listBarSeries.Count : 0;
				// Selection pass. A series is kept when it is visible, its X-axis is axisX, its
				// Y-axis is axisY, it has a value list and its event did not cancel. The largest
				// value count among kept series is also recorded.
				for (int iSerIdx = 0; iSerIdx < iNs; iSerIdx++)
				{
					BarSeries barSeries = m_viewXY.m_listBarSeries[iSerIdx];

					if (barSeries.m_bVisible)
					{
						// Re-establishes owner links for a series whose owner, chart or axes are
						// not set, before its axes are checked.
						if (!barSeries.OwnerAndChartValidAndAxesNotNull(m_viewXY))
						{
							barSeries.SetSubNodeOwners(m_viewXY);
						}

						// This check runs for every visible series, including series on other
						// axes, so one visible series with a bad X-axis index throws and stops the
						// whole draw.
						if (!m_viewXY.CheckAndUpdateSeriesXAxis(barSeries))
						{
							throw new ChartException(this, MessageType.InvalidAxisIndexForSeries,
								"Invalid x-axis or index for BarSeries when trying to draw.");
						}

						if (barSeries.m_axisX == axisX)
						{
							// The Y-axis is checked only for series already matched to this
							// X-axis.
							if (!m_viewXY.CheckAndUpdateSeriesYAxis(barSeries))
							{
								throw new ChartException(this, MessageType.InvalidAxisIndexForSeries,
									"Invalid y-axis or index for BarSeries when trying to draw.");
							}

							if (barSeries.m_axisY == axisY)
							{
								if (barSeries.m_aValues != null)
								{
									barSeries.RaiseBeforeSeriesRenderingEvent(ref cancel);
									if (!cancel)
									{
										aBarSeries.Add(barSeries);
										// With an overlapping scale break, the previous rectangles
										// are copied to the mouse hit container and then cleared,
										// so the rectangles and data indexes rebuilt below start
										// empty.
										if (hasOverlappingScaleBreak)
										{
											barSeries.CopyRenderingRectsToMouseRectContainer(clipRect);
											barSeries.m_barRenderingData.m_rectangles.Clear();
											barSeries.m_barRenderingData.m_dataIndexs.Clear();
										}

										// Example: kept series with 5 and 8 values give
										// iNMaxValues = 8, which bounds how many value slots the
										// grouping step walks.
										int iCount = barSeries.m_aValues.Count;

										if (iCount > iNMaxValues)
											iNMaxValues = iCount;
									}
								}
							}
						}
					}
				}

				// Process series.
				//-------------------------------------------------------------------------------
				List<BarGroupData> listBarGroupData = new List<BarGroupData>();

				// Grouping, group width and group data must run in this order, because each step
				// reads the list filled by the step before it.
				int iNGroups = GetBarSeriesGroupsVertical(aBarSeries, iNMaxValues, ref listBarGroupData, axisXMin, axisXMax);

				// The group list is stored on the Y-axis so it stays available after this draw.
				axisY.m_listBarGroupData = listBarGroupData;

				// The group width is worked out from the group count and the X range, using
				// axisRange when one is given.
				int iGroupWidth = CalculateBarSeriesGroupWidthVertical(axisX, iNGroups, listBarGroupData, axisRange);


				CalculateBarSeriesGroupDataVertical(axisX, segTop, segHeight, axisY, iGroupWidth, iNGroups,
					fBasePos, listBarGroupData);

				// Reset on every draw, so an axis with no groups this time keeps no stale first or
				// last group.
				axisY.m_barGroupDataFirst = null;
				axisY.m_barGroupDataLast = null;

				if (iNGroups > 0)
				{
					axisY.m_barGroupDataFirst = listBarGroupData[0];
					axisY.m_barGroupDataLast = listBarGroupData[listBarGroupData.Count - 1];
				}

				// Clip edges used below to cull shadow rectangles and label rectangles that lie
				// entirely outside the plot area.
				float iLeft = clipRect.Left;
				float iRight = clipRect.Right;
				float iTop = clipRect.Top;
				float iBottom = clipRect.Bottom;

				// Layered is used when no axis layout is set. Only the Stacked and Segmented
				// layouts turn on the per-segment clipping below.
				YAxesLayout enumStacking = YAxesLayout.Layered;

				if (m_viewXY.m_axisLayout != null)
				{
					enumStacking = m_viewXY.m_axisLayout.m_YAxesLayout;
				}

				int iNSeries = aBarSeries.Count;
				// Shadow pass. Shadows of all picked series are drawn before any bar fill, so
				// every shadow lies beneath the bars.
				for (int iSerIdx = 0; iSerIdx < iNSeries; iSerIdx++)
				{
					BarSeries barSeries = aBarSeries[iSerIdx];
					// The rendering rectangles are handed to the mouse hit container before
					// drawing.
					barSeries.CopyRenderingRectsToMouseRectContainer(clipRect);

					DrawData ddClipAreas = null;

					bool isClipped = barSeries.m_aClipAreas != null;

					// With clip areas, the stencil is cleared and filled with the chart fill
					// stencil. The clip areas are later removed from the stencil, so nothing is
					// drawn where a clip area lies.
					if (isClipped)
					{
						ddClipAreas = MakeClipAreasDrawData(barSeries, axisXMin, axisXMax, segTop, segHeight);
						m_rd.ClearStencil(m_colorStencilClear, 0);
						m_rd.DrawDataAsStencil(m_ddFillChartStencil);
					}
					else
					{
						barSeries.m_aCombinedClipAreas = null;
					}

					if (barSeries.m_shadow.m_bVisible)
					{
						m_rd.SetClipRect(clipRect);

						// Null rendering data returns from the whole method, so the remaining
						// series and Y-axes are not drawn and the clip rectangle stays at
						// clipRect.
						if (barSeries.m_barRenderingData == null)
						{
							return;
						}

						{
							// One shadow slot per bar keeps indexes aligned with the bar
							// rectangles. A shadow is culled only when the union of bar and offset
							// shadow lies wholly outside the clip. Example: Right = 50, offset X =
							// -10 and iLeft = 60 give Max(40, 50) = 50 < 60, so it is culled.
							RectangleRD[] rectBarShadowsArray = new RectangleRD[barSeries.m_barRenderingData.m_rectangles.Count];
							for (int n = 0; n < barSeries.m_barRenderingData.m_rectangles.Count; n++)
							{
								RectangleRD rShadow = barSeries.m_barRenderingData.m_rectangles[n];

								if (!((Math.Max(rShadow.Right + barSeries.m_shadow.m_offset.m_iX, rShadow.Right) < iLeft) ||
									(iRight < Math.Min(rShadow.Left, rShadow.Left + barSeries.m_shadow.m_offset.m_iX)) ||
									(Math.Max(rShadow.Bottom, rShadow.Bottom + barSeries.m_shadow.m_offset.m_iY) < iTop) ||
									(iBottom < Math.Min(rShadow.Top, rShadow.Top + barSeries.m_shadow.m_offset.m_iY))))
								{
									rectBarShadowsArray[n].X = rShadow.X + barSeries.m_shadow.m_offset.m_iX;
									rectBarShadowsArray[n].Y = rShadow.Y + barSeries.m_shadow.m_offset.m_iY;
									rectBarShadowsArray[n].Width = rShadow.Width;
									rectBarShadowsArray[n].Height = rShadow.Height;
								}
								else
								{
									rectBarShadowsArray[n].Width = 0; // disable drawing
								}
							}

							// The shadow draw data from the previous frame is disposed before it
							// is replaced, so GPU resources are not left behind.
							DrawData.Dispose(barSeries.m_ddBarShadows);

							barSeries.m_ddBarShadows = m_rd.MakeRectListDrawData(rectBarShadowsArray,
								barSeries.m_shadow.m_color, barSeries.m_shadow.m_color, Direction.None.ToRenderingType(), 0, barSeries.m_shadow.m_color);

							// When limited to its stack segment, the shadow clip is the clip
							// rectangle intersected with the segment band, but only in Stacked or
							// Segmented layout.
							if (barSeries.m_bLimitYToStackSegment)
							{
								if (enumStacking == YAxesLayout.Stacked || enumStacking == YAxesLayout.Segmented)
								{
									RectangleRD rectClip = new RectangleRD(clipRect.Left, segTop, clipRect.Width, segHeight);
									rectClip.Intersect(clipRect);

									m_rd.SetClipRect(rectClip);

									// The stencil is redrawn over the clip rectangle and the clip
									// areas are then removed from it. The temporary rectangle draw
									// data is disposed at once.
									if (true == isClipped)
									{
										DrawData ddClipRect2 = m_rd.MakeRectListDrawData(
											new RectangleRD[] { rectClip }, ColorRD.White, ColorRD.White, Direction.None.ToRenderingType(), 0, ColorRD.White);

										m_rd.DrawDataAsStencil(ddClipRect2);
										m_rd.ClearDataFromStencil(ddClipAreas);

										DrawData.Dispose(ddClipRect2);
									}
								}
							}

							// In every other case the shadows are clipped to the full chart clip
							// rectangle.
							if (!barSeries.m_bLimitYToStackSegment ||
								!(enumStacking == YAxesLayout.Stacked || enumStacking == YAxesLayout.Segmented))
							{
								m_rd.SetClipRect(clipRect);

								if (true == isClipped)
								{
									DrawData ddClipRect2 = m_rd.MakeRectListDrawData(
										new RectangleRD[] { clipRect }, ColorRD.White, ColorRD.White, Direction.None.ToRenderingType(), 0, ColorRD.White);

									m_rd.DrawDataAsStencil(ddClipRect2);
									m_rd.ClearDataFromStencil(ddClipAreas);

									DrawData.Dispose(ddClipRect2);
								}
							}

							// After the shadows are drawn, the saved clip rectangle is restored
							// for the next series.
							m_rd.DrawWithDrawData(barSeries.m_ddBarShadows);
							m_rd.SetClipRect(savedClipRect);
						}
					}
					else
					{
						// With shadows hidden, old shadow draw data is released and cleared, so a
						// later frame does not draw stale shadows.
						DrawData.Dispose(barSeries.m_ddBarShadows);
						barSeries.m_ddBarShadows = null;
					}

					// The stencil is turned off and the clip-area draw data is released for each
					// series. The bar pass rebuilds its own.
					if (isClipped)
						m_rd.DisableStencil();

					DrawData.Dispose(ddClipAreas);
				}

				// Parallel lists: the same index in each refers to one deferred stacked label,
				// holding its text items, series, box rectangle, clip to restore and whether a
				// restore is needed.
				List<List<BatchTextDrawItem>> batchTextDrawItems = new List<List<BatchTextDrawItem>>();
				List<BarSeries> batchBarSeries = new List<BarSeries>();
				List<RectangleRD> batchRectanglesText = new List<RectangleRD>();
				List<RectangleRD> batchOldClipRects = new List<RectangleRD>();
				List<bool> batchClipResetNeeded = new List<bool>();
				//-------------------------------------------------------------------------------
				for (int iSerIdx = 0; iSerIdx < iNSeries; iSerIdx++)
				{
					BarSeries barSeries = aBarSeries[iSerIdx];

					DrawData ddClipAreas = null;

					bool isClipped = barSeries.m_aClipAreas != null;

					if (isClipped)
					{
						ddClipAreas = MakeClipAreasDrawData(barSeries, axisXMin, axisXMax, segTop, segHeight);
					}
					else
					{
						barSeries.m_aCombinedClipAreas = null;
					}

					// Here m_barRenderingData is read without a null check; the shadow pass
					// returns early when it is null only while shadows are visible.
					int iNRectangles = barSeries.m_barRenderingData.m_rectangles.Count;
					if (0 < iNRectangles)
					{
						bool isHighlighted = barSeries.IsHighlighted();
						
						if ((isHighlighted) && ((object)barSeries.m_colorBorder != null)) barSeries.m_colorBorder.CalculateGradient(
								ColorRD.Black, 50d);

						// Records the highlight state that the bars are drawn with in this frame.
						barSeries.m_bIsDrawnHighlighted = isHighlighted;

						// A bitmap texture is created only when the fill style uses a bitmap, an
						// image exists, and no live texture exists (the index is negative or the
						// texture is disposed).
						if ((barSeries.m_fill.m_enumStyle == RectFillStyle.Bitmap ||
							barSeries.m_fill.m_enumStyle == RectFillStyle.ColorOverBitmap) &&
							barSeries.m_fill.m_bitmapFill.m_image != null &&
							(barSeries.m_fill.m_bitmapFill.m_texture < 0 ||
							m_rd.IsTextureDisposed(barSeries.m_fill.m_bitmapFill.m_texture)))
						{
							barSeries.m_fill.m_bitmapFill.m_texture =
								m_rd.CreateTexture(barSeries.m_fill.m_bitmapFill.m_bitmapData, barSeries.m_fill.m_bitmapFill.m_iImageAlpha);
						}
						while (barSeries.m_barRenderingData.m_fills.Count < iNRectangles) barSeries.m_barRenderingData.m_fills.Add(Fill.Clone(barSeries.m_fill, true));

						foreach (Fill fill in barSeries.m_barRenderingData.m_fills)
						{
							if (fill.m_ddFill != null) { fill.m_ddFill.MarkVertexDataDirty(); }
							if (fill.m_ddStencil != null) { fill.m_ddStencil.MarkVertexDataDirty(); }
						}

						// Fills beyond the rectangle count are passed to RemoveFills, starting at
						// the rectangle count.
						if (barSeries.m_barRenderingData.m_fills.Count > barSeries.m_barRenderingData.m_rectangles.Count)
						{
							for (int i = barSeries.m_barRenderingData.m_rectangles.Count; i < barSeries.m_barRenderingData.m_fills.Count; i++)
							{
								barSeries.RemoveFills(barSeries.m_barRenderingData.m_rectangles.Count, (barSeries.m_barRenderingData.m_fills.Count - barSeries.m_barRenderingData.m_rectangles.Count));
							}
						}

						int iNFills = barSeries.m_barRenderingData.m_fills.Count;

						// The series' own colors are kept here, so the highlight mix below can be
						// undone after drawing.
						ColorRD fillColor = barSeries.m_fill.m_color;
						ColorRD fillColorGradient = barSeries.m_fill.m_colorGradient;
						ColorRD bitmapTintColor = barSeries.m_fill.m_bitmapFill.m_imageTintColor;
						double gDir = barSeries.m_fill.m_dGradientDirection;
						GradientFill gFillType = barSeries.m_fill.m_enumGradientFillType;

						// highlight
						if (isHighlighted)
						{
							// Blink raises the active effect count and mixes fill, gradient and
							// tint colors 50% with the blink color. Simple mixes them 50% with the
							// default highlight color instead.
							if (barSeries.m_mouseHighlight == Highlight.Blink)
							{
								m_iActiveEffectCount++;

								for (int i = 0; i < iNFills; i++)
								{
									barSeries.m_barRenderingData.m_fills[i].m_color = fillColor.CalculateGradient(m_colorBlinkGradient,
										50d);
									barSeries.m_barRenderingData.m_fills[i].m_colorGradient = fillColorGradient.CalculateGradient(m_colorBlinkGradient,
										50d);
									barSeries.m_barRenderingData.m_fills[i].m_bitmapFill.m_imageTintColor = bitmapTintColor.CalculateGradient(m_colorBlinkGradient,
										50d);
									barSeries.m_barRenderingData.m_fills[i].m_enumGradientFillType = gFillType;
								}
							}
							else if (barSeries.m_mouseHighlight == Highlight.Simple)
							{
								for (int i = 0; i < iNFills; i++)
								{
									barSeries.m_barRenderingData.m_fills[i].m_color = fillColor.CalculateGradient(
										DefaultColors.SimpleHighlightGradient.ToColorRD(), 50d);
									barSeries.m_barRenderingData.m_fills[i].m_colorGradient = fillColorGradient.CalculateGradient(
										DefaultColors.SimpleHighlightGradient.ToColorRD(), 50d);
									barSeries.m_barRenderingData.m_fills[i].m_bitmapFill.m_imageTintColor = bitmapTintColor.CalculateGradient(
										DefaultColors.SimpleHighlightGradient.ToColorRD(), 50d);
									barSeries.m_barRenderingData.m_fills[i].m_enumGradientFillType = gFillType;
								}
							}
						}

						// negative bar gradient direction hack
						//---------------------------------------------------------------------
						int iNDirs = barSeries.m_barRenderingData.m_fills.Count;
						List<double> daOriginalGDirs = null;
						if (0 < iNDirs)
						{
							daOriginalGDirs = new List<double>(iNDirs);
							for (int i = 0; i < iNDirs; i++) daOriginalGDirs.Add(
								barSeries.m_barRenderingData.m_fills[i].m_dGradientDirection);

							for (int i = 0; i < iNDirs; i++)
							{
								if (barSeries.m_barRenderingData.m_values[i] < 0)
								{
									barSeries.m_barRenderingData.m_fills[i].m_dGradientDirection = 360d - (gDir % 360d);
								}
							}
						}

						//----------------------------------------------------------------------
						if (barSeries.m_bLimitYToStackSegment)
						{
							if (enumStacking == YAxesLayout.Stacked || enumStacking == YAxesLayout.Segmented)
							{
								RectangleRD rectClip = new RectangleRD(clipRect.Left, segTop, clipRect.Width, segHeight);
								rectClip.Intersect(clipRect);

								m_rd.SetClipRect(rectClip);
								
								if (true == isClipped)
								{
									m_rd.ClearStencil(m_colorStencilClear, 0);

									DrawData ddStencil = m_rd.MakeRectListDrawData(
										barSeries.m_barRenderingData.m_rectangles.ToArray(),
										ColorRD.White, ColorRD.White, Direction.None.ToRenderingType(), (float)barSeries.m_dBorderWidth, ColorRD.White);

									m_rd.DrawDataAsStencil(ddStencil);
									m_rd.ClearDataFromStencil(ddClipAreas);

									DrawData.Dispose(ddStencil);
								}
							}
						}

						if (!barSeries.m_bLimitYToStackSegment ||
							!(enumStacking == YAxesLayout.Stacked || enumStacking == YAxesLayout.Segmented))
						{
							m_rd.SetClipRect(clipRect);

							if (true == isClipped)
							{
								m_rd.ClearStencil(m_colorStencilClear, 0);

								DrawData ddStencil = m_rd.MakeRectListDrawData(
									barSeries.m_barRenderingData.m_rectangles.ToArray(),
									ColorRD.White, ColorRD.White, Direction.None.ToRenderingType(), (float)barSeries.m_dBorderWidth, ColorRD.White);

								m_rd.DrawDataAsStencil(ddStencil);
								m_rd.ClearDataFromStencil(ddClipAreas);

								DrawData.Dispose(ddStencil);
							}
						}

						// All bars of the series are drawn in one call. The clipped flag makes the
						// drawing use the stencil built above.
						DrawRectListColorFilled(barSeries.m_barRenderingData.m_rectangles,
							barSeries.m_barRenderingData.m_fills, 0, (float)barSeries.m_dBorderWidth, barSeries.m_colorBorder,
							isClipped);

						if (true == isClipped) m_rd.DisableStencil();


						// negative bar remove gradient direction hack
						//---------------------------------------------------------------------
						if (daOriginalGDirs != null)
						{
							for (int i = 0; i < iNDirs; i++)
							{
								barSeries.m_barRenderingData.m_fills[i].m_dGradientDirection = daOriginalGDirs[i];
							}
						}

						// The unmixed fill and gradient colors are written back to the series fill
						// and to every per-bar fill; the tint is restored only on the per-bar
						// fills.
						if (isHighlighted)
						{
							barSeries.m_fill.m_color = fillColor;
							barSeries.m_fill.m_colorGradient = fillColorGradient;

							for (int i = 0; i < iNFills; i++)
							{
								barSeries.m_barRenderingData.m_fills[i].m_color = fillColor;
								barSeries.m_barRenderingData.m_fills[i].m_colorGradient = fillColorGradient;
								barSeries.m_barRenderingData.m_fills[i].m_bitmapFill.m_imageTintColor = bitmapTintColor;
							}
						}

					} // end using rects

					// Label pass for this series. The clip-area draw data is released first,
					// because the labels of non-stacked bars do not use the stencil.
					DrawData.Dispose(ddClipAreas);

					// text
					m_rd.SetClipRect(RectangleRD.Empty);
					for (int i = 0; i < iNRectangles; i++)
					{
						RectangleRD r = barSeries.m_barRenderingData.m_rectangles[i];

						// Maps rectangle i to its value. A negative data index means the rectangle
						// index itself is the value index.
						int ri = barSeries.m_barRenderingData.m_dataIndexs[i];
						if (ri < 0) { ri = i; }

						// A label is drawn only when the label style is visible and the value has
						// non-empty text.
						if (barSeries.m_labelStyle.m_bVisible && barSeries.m_aValues[ri].Text != null && barSeries.m_aValues[ri].Text.Length > 0)
						{
							SharedFont font = barSeries.m_labelStyle.m_font;

							// The measured text size is cached on the value and measured again
							// only when the cache is empty or the font size has changed.
							if ((barSeries.m_aValues[ri].m_rectText == RectangleRD.Empty) ||
								(barSeries.m_aValues[ri].m_fLastFontHeight != font.Size))
							{
								barSeries.m_aValues[ri].m_rectText = m_measureString(barSeries.m_aValues[ri].Text, font);
								barSeries.m_aValues[ri].m_fLastFontHeight = font.Size;
							}

							RectangleRD rectText = barSeries.m_aValues[ri].m_rectText;

							// For any angle that is not a multiple of 360, the local size is
							// derived from RotateRect's outputs as shown; the cached m_rectText
							// keeps the unrotated size.
							if (barSeries.m_labelStyle.m_dAngle % 360 != 0)
							{
								float angle = SharpDX.MathUtil.DegreesToRadians((float)barSeries.m_labelStyle.m_dAngle);

								float rtW, rtH, dmW, dmH;
								RenderingEngineBase.RotateRect(rectText.Width, rectText.Height, angle, out rtW, out rtH, out dmW, out dmH);

								rectText.Width = rtW - rtH;
								rectText.Height = dmW - dmH;
							}

							double dValue = barSeries.m_aValues[ri].Value;

							Alignment enumHorzAlign = Alignment.Center;
							Alignment enumVerAlign = Alignment.Center;
							int iPosX = 0;
							float iPosY = 0;
							bool bIsStack = false;
							bool bIsSegmentedTop = false;

							// Picks the label's vertical anchor: the bar centre, a bar edge chosen
							// below, or the top or bottom of the Y segment.
							if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarCenter)
							{
								iPosY = MathRoutines.RoundToInt(r.Y + r.Height / 2.0f);
								enumVerAlign = Alignment.Center;
							}
							else if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarAuto || 
								barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom)
							{
								// True anchors the label at r.Y, false at r.Y + r.Height. With no
								// stacking or Stack mode, the choice depends on the align mode,
								// axis reversal and value sign; for example BarAuto, a
								// non-reversed axis and value 5 give true. Other stacking modes
								// ignore the sign.
								bool bIsBarLow = false;

								int iOutLineDistance = barSeries.m_labelStyle.m_iDistance;
								float fOutLineWidth = (float)barSeries.m_labelStyle.m_border.m_dWidth;

								if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.None ||
									m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Stack)
								{
									bIsBarLow = ((barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarAuto) &&
									(!barSeries.m_axisY.m_bReversed) && (0 <= dValue)) ||
									((barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarAuto) &&
									(barSeries.m_axisY.m_bReversed) && (dValue < 0)) ||
									((barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom) &&
									(barSeries.m_axisY.m_bReversed) && (0 <= dValue)) ||
									((barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom) &&
									(!barSeries.m_axisY.m_bReversed) && (dValue < 0));
								}
								else
								{
									bIsBarLow = ((barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarAuto) &&
									(!barSeries.m_axisY.m_bReversed)) ||
									((barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom) &&
									(barSeries.m_axisY.m_bReversed));
								}

								// Any stacking mode other than None makes this label deferred to
								// the batch drawn after all bars.
								bIsStack = (m_viewXY.m_barViewOptions.m_enumStacking != BarsStacking.None);

								if (bIsBarLow)
								{
									iPosY = MathRoutines.RoundToInt(r.Y);
								}
								else
								{
									// Anchored at r.Y + r.Height, an inside label moves up by the
									// text height and an outside one moves down. Example: Y = 100,
									// Height = 50 and text height 12 inside give 138. The distance
									// and border width are negated, so the shared adjustment below
									// moves the other way.
									iPosY = MathRoutines.RoundToInt(r.Y + r.Height);
									if (!barSeries.m_labelStyle.m_bOutside)
									{
										iPosY -= rectText.Height;
									}
									else
									{
										iPosY += rectText.Height;
									}

									iOutLineDistance = -iOutLineDistance;
									fOutLineWidth = -fOutLineWidth;
								}

								// Outside labels are Near-aligned and pulled back by the distance,
								// plus the border width for an outer border; inside labels are
								// Far-aligned and pushed the other way.
								if (barSeries.m_labelStyle.m_bOutside)
								{
									enumVerAlign = Alignment.Near;
									iPosY -= iOutLineDistance;
									if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
									{
										iPosY -= fOutLineWidth;
									}
								}
								else
								{
									enumVerAlign = Alignment.Far;
									iPosY += iOutLineDistance;
									if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
									{
										iPosY += fOutLineWidth;
									}
								}
							}
							else if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentTop)
							{
								// Anchors at the segment top. bIsSegmentedTop, which is also set
								// for the bottom variant, later removes the clip so text can
								// extend beyond the segment.
								bIsSegmentedTop = true;

								iPosY = segTop;
								if (barSeries.m_labelStyle.m_bOutside)
								{
									enumVerAlign = Alignment.Near;
									iPosY -= barSeries.m_labelStyle.m_iDistance;
									if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
									{
										iPosY -= (float)barSeries.m_labelStyle.m_border.m_dWidth;
									}
								}
								else
								{
									enumVerAlign = Alignment.Far;
									iPosY += barSeries.m_labelStyle.m_iDistance;
									if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
									{
										iPosY += (float)barSeries.m_labelStyle.m_border.m_dWidth;
									}
								}
							}
							else if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentBottom)
							{
								bIsSegmentedTop = true;

								// Anchors at the segment bottom, with the outside and inside
								// directions mirrored compared with the top variant.
								iPosY = segTop + segHeight;
								if (barSeries.m_labelStyle.m_bOutside)
								{
									enumVerAlign = Alignment.Far;
									iPosY += barSeries.m_labelStyle.m_iDistance;
									if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
									{
										iPosY += (float)barSeries.m_labelStyle.m_border.m_dWidth;
									}
								}
								else
								{
									enumVerAlign = Alignment.Near;
									iPosY -= barSeries.m_labelStyle.m_iDistance;
									if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
									{
										iPosY -= (float)barSeries.m_labelStyle.m_border.m_dWidth;
									}
								}
							}

							// Horizontal placement mirrors the vertical rules. Here the border
							// width is truncated to an integer before it is added.
							if (barSeries.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft)
							{
								iPosX = MathRoutines.RoundToInt(r.X);
								if (barSeries.m_labelStyle.m_bOutside)
								{
									enumHorzAlign = Alignment.Near;
									iPosX -= barSeries.m_labelStyle.m_iDistance;
									if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
									{
										iPosX -= (int)barSeries.m_labelStyle.m_border.m_dWidth;
									}
								}
								else
								{
									enumHorzAlign = Alignment.Far;
									iPosX += barSeries.m_labelStyle.m_iDistance;
									if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
									{
										iPosX += (int)barSeries.m_labelStyle.m_border.m_dWidth;
									}
								}
							}
							else if (barSeries.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarCenter)
							{
								iPosX = MathRoutines.RoundToInt(r.X + r.Width / 2.0f);
								enumHorzAlign = Alignment.Center;
							}
							else if (barSeries.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight)
							{
								iPosX = MathRoutines.RoundToInt(r.X + r.Width);
								if (barSeries.m_labelStyle.m_bOutside)
								{
									enumHorzAlign = Alignment.Far;
									iPosX += barSeries.m_labelStyle.m_iDistance;
									if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
									{
										iPosX += (int)barSeries.m_labelStyle.m_border.m_dWidth;
									}
								}
								else
								{
									enumHorzAlign = Alignment.Near;
									iPosX -= barSeries.m_labelStyle.m_iDistance;
									if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
									{
										iPosX -= (int)barSeries.m_labelStyle.m_border.m_dWidth;
									}
								}
							}

							// add offset from properties
							iPosX = (int)(iPosX + barSeries.m_labelStyle.m_offset.m_iX);
							// The style offset is added last, so it shifts the label from
							// whichever anchor was chosen.
							iPosY = (iPosY + barSeries.m_labelStyle.m_offset.m_iY);

							// Stays Empty unless the segment anchor needs its clip rectangle
							// restored later.
							RectangleRD rectClipBackup = RectangleRD.Empty;
							if (bIsSegmentedTop)
							{
								// change clip rect so that portion of text outside of segment is drawn
								rectClipBackup = m_rd.GetClipRect();
								m_rd.SetClipRect(RectangleRD.Empty);
							}
							else
							{
								m_rd.SetClipRect(clipRect);
							}

							// Shadow text items are added ahead of the text item, so the text is
							// drawn over its shadow.
							List<BatchTextDrawItem> items = new List<BatchTextDrawItem>();


							RectangleRD _tempRect = barSeries.m_aValues[ri].m_rectText;
							BatchTextDrawItem item = new BatchTextDrawItem(
								barSeries, null, barSeries.m_aValues[ri].Text, (new PointFloat(iPosX, iPosY)).ToRenderingType(), font,
								barSeries.m_labelStyle.m_color,
								(ElvaRo.RenderingDefinitions.Alignment)enumHorzAlign, (ElvaRo.RenderingDefinitions.Alignment)enumVerAlign,
								barSeries.m_labelStyle.m_dAngle, ref _tempRect);
							// The label box is centred on the item's computed centre point, using
							// the size that the item constructor wrote back into _tempRect.
							PointFloat iCenterPoint = CalcCenterPointOfBatchTextDrawItem(item, m_measureString).ToChartType();


							RectangleRD rect = new RectangleRD(
								iCenterPoint.X - _tempRect.Width / 2,
								iCenterPoint.Y - _tempRect.Height / 2,
								_tempRect.Width, _tempRect.Height);


							// Labels wholly outside the clip horizontally, or outside 0 to the
							// client height vertically, are skipped. Any removed segment clip is
							// restored before moving on.
							if ((rect.Right < iLeft) ||
								(iRight < rect.Left) ||
								(rect.Bottom < 0) ||
								(m_iClientSizeH < rect.Top))
							{
								if (bIsSegmentedTop)
								{
									// restore clip rect
									m_rd.SetClipRect(rectClipBackup);
								}
								continue;
							}

							// The item is re-anchored at the box centre with centre alignment, so
							// it no longer depends on the earlier alignment choice.
							item.m_pnLocation.X = rect.X + rect.Width / 2;
							item.m_pnLocation.Y = rect.Y + rect.Height / 2;
							item.m_enumHorizontalAlign = ElvaRo.RenderingDefinitions.Alignment.Center;
							item.m_enumVerticalAlign = ElvaRo.RenderingDefinitions.Alignment.Center;

							// delayed drawing
							if (bIsStack)
							{
								// add label to batch for later processing
								batchBarSeries.Add(barSeries);
								// The box and the clip state are stored under the same index as
								// the series, to be paired with the text items added below.
								batchRectanglesText.Add(rect);
								batchOldClipRects.Add(rectClipBackup);
								batchClipResetNeeded.Add(bIsSegmentedTop);
							}
							else
							{
								// A non-stacked label's background box is drawn at once, clipped
								// to the segment band when the series is limited to it.
								if (barSeries.m_bLimitYToStackSegment)
								{
									if (enumStacking == YAxesLayout.Stacked || enumStacking == YAxesLayout.Segmented)
									{
										RectangleRD rectClip = new RectangleRD(clipRect.Left, segTop, clipRect.Width, segHeight);
										m_rd.SetClipRect(rectClip);
									}
								}

								DrawRectFillRotatedBordered(rect, (new PointFloat(0.5f, 0.5f)).ToRenderingType(),
									barSeries.m_labelStyle.m_fill, !barSeries.m_labelStyle.m_bOutside,
									m_viewXY.m_drawRoundGraphRectInside, barSeries.m_labelStyle.m_dAngle,
									barSeries.m_labelStyle.m_border.m_style, (float)barSeries.m_labelStyle.m_border.m_dWidth, barSeries.m_labelStyle.m_border.m_color1, barSeries.m_labelStyle.m_border.m_color2,
									false);
							}

							// The label shadow adds its own batch items, derived from the text
							// item.
							if (barSeries.m_labelStyle.m_shadow != null)
							{
								items.AddRange(barSeries.m_labelStyle.m_shadow.MakeShadowBatchTextDrawItems(item));
							}

							items.Add(item);

							if (bIsStack)
							{
								// add text to batch for later processing
								batchTextDrawItems.Add(items);
							}
							else
							{
								// Non-stacked text is drawn now. It is clipped to the segment band
								// when limited; otherwise an outside label gets an empty clip
								// rectangle, and an inside label keeps the clip set above.
								if (barSeries.m_bLimitYToStackSegment &&
									(enumStacking == YAxesLayout.Stacked || enumStacking == YAxesLayout.Segmented))
								{
									RectangleRD rectClip = new RectangleRD(clipRect.Left, segTop, clipRect.Width, segHeight);
									rectClip.Intersect(clipRect);
									m_rd.SetClipRect(rectClip);
								}
								else
								{
									if (barSeries.m_labelStyle.m_bOutside)
									{
										m_rd.SetClipRect(RectangleRD.Empty);
									}
								}
								m_rd.DrawRotatedStringBatch(items, false);
							}

							if (bIsSegmentedTop)
							{
								// restore clip rect
								m_rd.SetClipRect(rectClipBackup);
							}
						}
					} // end for i

					// text end
					m_rd.SetClipRect(savedClipRect);
				} // end for iSerIdx

				// text draw
				if (0 < batchBarSeries.Count)
				{
					// Deferred stacked labels are drawn in queue order. For each one the clip-area
					// stencil is rebuilt, and the background box is drawn before its text.
					for (int i = 0, iNBatches = batchBarSeries.Count; i < iNBatches; i++)
					{
						BarSeries barSeries = batchBarSeries[i];
						RectangleRD rectText = batchRectanglesText[i];
						List<BatchTextDrawItem> textDrawItems = batchTextDrawItems[i];
						bool bIsSegmentedTop = batchClipResetNeeded[i];
						RectangleRD rectClip = batchOldClipRects[i];

						DrawData ddClipAreas = null;

						bool isClipped = barSeries.m_aClipAreas != null;

						if (isClipped)
						{
							ddClipAreas = MakeClipAreasDrawData(barSeries, axisXMin, axisXMax, segTop, segHeight);
							m_rd.ClearStencil(m_colorStencilClear, 0);
							m_rd.DrawDataAsStencil(m_ddFillChartStencil);
							m_rd.ClearDataFromStencil(ddClipAreas);
						}
						else
						{
							barSeries.m_aCombinedClipAreas = null;
						}

						// The background box is clipped to the unintersected segment band when
						// limited; otherwise it uses the stored clip rectangle.
						if (barSeries.m_bLimitYToStackSegment &&
							(enumStacking == YAxesLayout.Stacked || enumStacking == YAxesLayout.Segmented))
						{
							RectangleRD rectClip2 = new RectangleRD(clipRect.Left, segTop, clipRect.Width, segHeight);
							m_rd.SetClipRect(rectClip2);
						}
						else
						{
							m_rd.SetClipRect(rectClip);
						}

						// The clip-area draw data is released once the stencil holds its shape;
						// the stencil itself stays on until the end of this label.
						DrawData.Dispose(ddClipAreas);

						DrawRectFillRotatedBordered(rectText, (new PointFloat(0.5f, 0.5f)).ToRenderingType(),
							barSeries.m_labelStyle.m_fill, !barSeries.m_labelStyle.m_bOutside,
							m_viewXY.m_drawRoundGraphRectInside, barSeries.m_labelStyle.m_dAngle,
							barSeries.m_labelStyle.m_border.m_style, (float)barSeries.m_labelStyle.m_border.m_dWidth, barSeries.m_labelStyle.m_border.m_color1, barSeries.m_labelStyle.m_border.m_color2,
							isClipped);

						// The text of a limited label is clipped to the segment band intersected
						// with the chart clip rectangle.
						if (barSeries.m_bLimitYToStackSegment)
						{
							if (enumStacking == YAxesLayout.Stacked || enumStacking == YAxesLayout.Segmented)
							{
								RectangleRD rectClip2 = new RectangleRD(clipRect.Left, segTop, clipRect.Width, segHeight);
								rectClip2.Intersect(clipRect);
								m_rd.SetClipRect(rectClip2);
							}
						}

						m_rd.DrawRotatedStringBatch(textDrawItems, false);

						// Restores the clip rectangle that a segment-anchored label had saved.
						if (bIsSegmentedTop)
						{
							m_rd.SetClipRect(rectClip);
						}

						// Turns the stencil off per label, so the next label's clip areas start
						// from a fresh stencil.
						if (isClipped)
						{
							m_rd.DisableStencil();
						}
					}
				}
			}
		}
		#endregion
	}

	#endregion
}
