/*
 * Draws every vertical bar series bound to one x-axis through the GDI renderer, working one y-axis
 * at a time. For each y-axis it collects the visible series on that axis pair, lets the group
 * helpers lay out the bar groups, and stores the group data on the y-axis. It then draws in
 * passes: shadows for all collected series, then fills, borders and labels per series, then the
 * deferred label backgrounds and texts. The renderer's clip rectangle and stencil are shared state
 * across all passes, so each pass saves and restores the clip and disables the stencil after using
 * it. Per-bar fill colors and gradient directions are changed in place for highlighting and
 * restored after the fills are drawn.
 */
using ElvaRo.Common;
using ElvaRo.Common.InternalEnums;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngines.Gdi;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;

namespace ElvaRo.WPF.BindableCharting
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
		#region methods

		#region private/internal methods

		/// <summary>
		/// clipRect is the area the bars are drawn into. axisRange, when given, replaces the x-axis
		/// minimum and maximum for group layout and group width only. A ChartException is thrown
		/// when a visible series has an invalid x-axis, or when a series on this x-axis has an
		/// invalid y-axis.
		/// </summary>
		private void DrawBarSeriesVerticalGDI(ElvaRo.WPF.BindableCharting.Axes.AxisX axisX, ElvaRo.RenderingDefinitions.RectangleRD clipRect, AxisRange axisRange = null)
		{
			float fGraphSegmentTopLocal;
			float fGraphSegmentHeightLocal;

			// Only the group helpers receive dMinimum/dMaximum; clip-area draw data below is
			// always built from axisX.m_dMinimum and axisX.m_dMaximum, even when axisRange is
			// given.
			double dMinimum = axisX.m_dMinimum, dMaximum = axisX.m_dMaximum;
			if (axisRange != null)
			{
				dMinimum = axisRange.Minimum;
				dMaximum = axisRange.Maximum;
			}

			// A null y-axis list counts as zero axes, so the loop does not run and nothing is
			// drawn.
			int iYAxisCount = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0;

			// For SVG file output the clip rectangle is set after the stencil has been built; for
			// every other destination it is set before. Both the shadow pass and the fill pass
			// branch on this flag.
			bool bDoStateSaveRestoreSVG = (m_dcGDI.m_destination != Destination.FileSVG);

			for (int iYAxisIndex = 0; iYAxisIndex < iYAxisCount; iYAxisIndex++)
			{

				ElvaRo.WPF.BindableCharting.Axes.AxisY axisY = m_viewXY.m_listYAxes[iYAxisIndex];

				// The segment top and height are in pixels. They are reused below for the zero
				// baseline, for the stack-segment clip rectangles and for labels aligned to a
				// stack segment.
				axisY.GetGraphSegmentTopAndHeight(out fGraphSegmentTopLocal, out fGraphSegmentHeightLocal);

				List<BarSeries> listBarSeries = new List<BarSeries>();
				Int32 iMaximumValueCount = 0;
				// Pixel y of value 0 on this axis, passed to the group data calculation.
				float fYCoordOfZero = axisY.ValueToCoord(0, fGraphSegmentTopLocal, fGraphSegmentHeightLocal);
				// Declared once per y-axis and passed by reference to each collected series'
				// before-rendering event; a series whose event reports abort is left out of every
				// pass.
				bool bAborted = false;



				// A null bar series list counts as zero, leaving the list empty and the group
				// count as returned for no series.
				int iCount = m_viewXY.m_listBarSeries != null ? m_viewXY.m_listBarSeries.Count : 0;
				for (int i = 0; i < iCount; i++)
				{
					ElvaRo.WPF.BindableCharting.SeriesXY.BarSeries barSeries = m_viewXY.m_listBarSeries[i];
					if (barSeries.m_bVisible)
					{
						if (!barSeries.OwnerAndChartValidAndAxesNotNull(m_viewXY))
						{
							// Sets the owners again when the series lacks a valid owner, chart or
							// axes, before the axis checks rely on them.
							barSeries.SetSubNodeOwners(m_viewXY);
						}

						// The x-axis check runs for every visible series, including those that
						// belong to a different x-axis.
						if (!m_viewXY.CheckAndUpdateSeriesXAxis(barSeries))
						{
							throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid x-axis or index for BarSeries when trying to draw.", false);
						}
						if (barSeries.m_axisX == axisX)
						{
							if (!m_viewXY.CheckAndUpdateSeriesYAxis(barSeries))
							{
								throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid y-axis or index for BarSeries when trying to draw.", false);
							}

							// A series is collected only when both its x-axis and its y-axis match
							// the pair being drawn.
							if (barSeries.m_axisY == axisY)
							{

								barSeries.RaiseBeforeSeriesRenderingEvent(ref bAborted);
								if (!bAborted)
								{

									listBarSeries.Add(barSeries);

									// Tracks the largest value count among collected series;
									// counts 5, 8 and 3 leave 8.
									int iCurrentValueCount = barSeries.m_aValues.Count;
									if (iCurrentValueCount > iMaximumValueCount)
									{
										iMaximumValueCount = iCurrentValueCount;
									}
								}
							}
						}
					}
				}

				List<BarGroupData> groupDataList = new List<BarGroupData>();
				// Fills groupDataList and returns the group count; the list is then stored on the
				// y-axis.
				Int32 iGroupCount = GetBarSeriesGroupsVertical(listBarSeries, iMaximumValueCount, ref groupDataList, dMinimum, dMaximum);
				axisY.m_listBarGroupData = groupDataList;

				// The group width is an integer despite its prefix. It feeds the group data
				// calculation together with the zero baseline and segment bounds.
				int fGroupWidth = CalculateBarSeriesGroupWidthVertical(axisX, iGroupCount, groupDataList, axisRange);
				CalculateBarSeriesGroupDataVertical(axisX, fGraphSegmentTopLocal, fGraphSegmentHeightLocal, axisY, fGroupWidth, iGroupCount, fYCoordOfZero, groupDataList);

				// Cleared first so an axis with no groups keeps no references from an earlier
				// draw.
				axisY.m_barGroupDataFirst = null;
				axisY.m_barGroupDataLast = null;
				if (iGroupCount > 0)
				{
					axisY.m_barGroupDataFirst = groupDataList[0];
					axisY.m_barGroupDataLast = groupDataList[groupDataList.Count - 1];
				}

				// Draw.
				float fLeft = clipRect.Left;
				float fRight = clipRect.Right;
				float fTop = clipRect.Top;
				float fBottom = clipRect.Bottom;

				// The whole clip rectangle as draw data. It serves as the stencil base from which
				// a series' clip areas are cut out, so bars are hidden inside those areas.
				ElvaRo.RenderingEngines.Gdi.DrawDataGdi drawDataClipRect = m_rdGDI.MakeRectangle(clipRect, 0, ColorRD.White, ColorRD.White, 0);



				// Layered is the default when no axis layout exists; only Stacked and Segmented
				// trigger clipping to the axis segment.
				YAxesLayout enumYAxesLayout = YAxesLayout.Layered;
				if (m_viewXY.m_axisLayout != null)
				{
					enumYAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
				}



				// Draw shadows...
				Int32 iBarSeriesCount = listBarSeries.Count;
				// Shadows are drawn for all collected series before any fill, so no shadow lands
				// on top of another series' bars.
				for (Int32 j = 0; j < iBarSeriesCount; j++)
				{
					ElvaRo.WPF.BindableCharting.SeriesXY.BarSeries barSeries = listBarSeries[j];

					ElvaRo.RenderingEngines.Gdi.DrawDataGdi drawDataClipAreas = null;
					// Clip-area draw data is rebuilt for each series in both the shadow pass and
					// the fill pass. Each pass disposes its copy.
					bool bClipAreasExist = (barSeries.m_aClipAreas != null);
					if (bClipAreasExist)
					{

						// The clip-area draw data is built again in the fill pass, and each pass
						// disposes its own copy at the end of the series.
						drawDataClipAreas = MakeClipAreasDrawDataGDI(barSeries, axisX.m_dMinimum, axisX.m_dMaximum, fGraphSegmentTopLocal, fGraphSegmentHeightLocal);
					}

					if (barSeries.m_shadow.m_bVisible)
					{
						RectangleRD rectSaved = m_rdGDI.GetClipRect();
						// One entry per bar rectangle. Entries that are culled get Width 0 and
						// keep default X and Y.
						RectangleRD[] rects = new RectangleRD[barSeries.m_barRenderingData.m_rectangles.Count];
						for (Int32 k = 0; k < barSeries.m_barRenderingData.m_rectangles.Count; k++)
						{
							RectangleRD rect = barSeries.m_barRenderingData.m_rectangles[k];

							// Culls a bar when the span covering both the bar and its offset
							// shadow lies fully outside the clip rectangle. Example: Left 10,
							// Right 20 and shadow X offset 5 span 10..25, so with fLeft 30 the
							// test 25 < 30 culls it.
							if (!(
							  (Math.Max(rect.Right + barSeries.m_shadow.m_offset.m_iX, rect.Right) < fLeft) || (fRight < Math.Min(rect.Left, rect.Left + barSeries.m_shadow.m_offset.m_iX)) ||
							  (Math.Max(rect.Bottom, rect.Bottom + barSeries.m_shadow.m_offset.m_iY) < fTop) || (fBottom < Math.Min(rect.Top, rect.Top + barSeries.m_shadow.m_offset.m_iY))
							  ))
							{

								rects[k].X = rect.X + barSeries.m_shadow.m_offset.m_iX;
								rects[k].Y = rect.Y + barSeries.m_shadow.m_offset.m_iY;
								rects[k].Width = rect.Width;
								rects[k].Height = rect.Height;
							}
							else
							{
								rects[k].Width = 0;
							}
						}

						// Every shadow rectangle is drawn flat in the shadow color, with no
						// gradient direction.
						ElvaRo.RenderingEngines.Gdi.DrawDataGdi drawDataRects = m_rdGDI.MakeRectListDrawData(rects, barSeries.m_shadow.m_color, barSeries.m_shadow.m_color, Direction.None.ToRenderingType(), 0, barSeries.m_shadow.m_color);

						RectangleRD rectClipShadow = clipRect;
						// With stack-segment limiting in a Stacked or Segmented layout, the
						// shadows are clipped to this axis's segment intersected with the clip
						// rectangle.
						if (barSeries.m_bLimitYToStackSegment)
						{
							if ((enumYAxesLayout == YAxesLayout.Stacked) || (enumYAxesLayout == YAxesLayout.Segmented))
							{
								ElvaRo.RenderingDefinitions.RectangleRD rectSegment = new RectangleRD(clipRect.Left, fGraphSegmentTopLocal, clipRect.Width, fGraphSegmentHeightLocal);
								rectSegment.Intersect(clipRect);
								rectClipShadow = rectSegment;
							}
						}

						if (bDoStateSaveRestoreSVG)
						{
							m_rdGDI.SetClipRect(rectClipShadow);
						}

						if (bClipAreasExist)
						{
							// The stencil starts from the full clip rectangle, and the clip areas
							// are then removed from it.
							m_rdGDI.ClearStencil();

							m_rdGDI.DrawDataAsStencil(drawDataClipRect);
							m_rdGDI.ExcludeDrawDataFromStencil(drawDataClipAreas);
							m_rdGDI.ApplyStencil();
						}

						if (!bDoStateSaveRestoreSVG)
						{
							m_rdGDI.SetClipRect(rectClipShadow);
						}

						m_rdGDI.DrawWithDrawData(drawDataRects, true);


						// Restores the clip saved before this series so the next series starts
						// from the same clip.
						m_rdGDI.SetClipRect(rectSaved);
					}
					else
					{
						// A series with hidden shadows drops any stored shadow draw data.
						barSeries.m_ddBarShadows = null;
					}

					if (bClipAreasExist)
					{
						// The stencil is disabled for every series that has clip areas, even when
						// its shadow was not drawn.
						m_rdGDI.DisableStencil();
					}

					if (drawDataClipAreas != null)
					{
						drawDataClipAreas.Dispose();
					}
				}



				
				// These five lists run in parallel: entry i of each describes the same deferred
				// label. They collect labels across all series on this axis, and the deferred pass
				// draws them after every series' bars, so later bars cannot cover them.
				List<List<BatchTextDrawItem>> delayedTextInsideBarSShadow = new List<List<BatchTextDrawItem>>();
				List<BarSeries> delayedCustomRenderingSStacked = new List<BarSeries>();
				List<RectangleRD> delayedCustomRenderingRectangleSStacked = new List<RectangleRD>();
				List<RectangleRD> delayedCustomRenderingRectangleRestoreSStacked = new List<RectangleRD>();
				List<bool> delayedCustomRenderingClipRectRestoreSStacked = new List<bool>();
				
				
				  // Draw border/fill.
				for (Int32 i = 0; i < iBarSeriesCount; i++)
				{
					ElvaRo.WPF.BindableCharting.SeriesXY.BarSeries barSeries = listBarSeries[i];

					ElvaRo.RenderingEngines.Gdi.DrawDataGdi drawDataClipAreas = null;
					bool bClipAreasExist = (barSeries.m_aClipAreas != null);
					if (bClipAreasExist)
					{

						drawDataClipAreas = MakeClipAreasDrawDataGDI(barSeries, axisX.m_dMinimum, axisX.m_dMaximum, fGraphSegmentTopLocal, fGraphSegmentHeightLocal);
					}

					int iVerticesCount = barSeries.m_barRenderingData.m_rectangles.Count;

					// This clip is saved before the fill and label steps and restored once the
					// series is done.
					RectangleRD rectSaved = m_rdGDI.GetClipRect();

					// A series with no rectangles skips the fill; its label loop below then runs
					// zero times.
					if (0 < iVerticesCount)
					{
						// Gradient drawing.
						bool bIsMouseInteractingWithSeries = barSeries.IsHighlighted();

						ColorRD colorBorderActual = barSeries.m_colorBorder;
						if (bIsMouseInteractingWithSeries)
						{
							colorBorderActual.CalculateGradient(ColorRD.Black, 50);
						}
						// Records whether this draw used the highlighted state.
						barSeries.m_bIsDrawnHighlighted = bIsMouseInteractingWithSeries;

						// Adding Fill collections, if it is less than needed...
						while (barSeries.m_barRenderingData.m_fills.Count < iVerticesCount)
						{
							barSeries.m_barRenderingData.m_fills.Add(Fill.Clone(barSeries.m_fill, true));
						}

						  // Make sure the amount of fill objects is same as amount of rectangles.
						if (barSeries.m_barRenderingData.m_fills.Count > barSeries.m_barRenderingData.m_rectangles.Count)
						{
							for (int j = barSeries.m_barRenderingData.m_rectangles.Count; j < barSeries.m_barRenderingData.m_fills.Count; j++)
							{
								barSeries.RemoveFills(barSeries.m_barRenderingData.m_rectangles.Count, barSeries.m_barRenderingData.m_fills.Count - barSeries.m_barRenderingData.m_rectangles.Count);
							}
						}

						int fillCount = barSeries.m_barRenderingData.m_fills.Count;
						// These backups of the series fill feed the highlight blends and are
						// written back after drawing.
						ColorRD colorFillBackup = barSeries.m_fill.m_color;
						ColorRD colorFillGradientBackup = barSeries.m_fill.m_colorGradient;
						ColorRD colorFillBitmapImageTintBackup = barSeries.m_fill.m_bitmapFill.m_imageTintColor;

						Double dGradientDirectionBackup = barSeries.m_fill.m_dGradientDirection;
						GradientFill gradientFillTypeBackup = barSeries.m_fill.m_enumGradientFillType;

						// Mouse-interaction...
						if (bIsMouseInteractingWithSeries)
						{
							// Blink increments the active effect count and blends each per-bar
							// fill 50% toward the blink color. Simple blends toward the default
							// highlight gradient. Any other highlight mode leaves the colors as
							// they are.
							if (barSeries.m_mouseHighlight == Highlight.Blink)
							{

								m_iActiveEffectCount++;

								for (Int32 j = 0; j < fillCount; j++)
								{
									barSeries.m_barRenderingData.m_fills[j].m_color = colorFillBackup.CalculateGradient(m_colorBlinkGradient, 50);
									barSeries.m_barRenderingData.m_fills[j].m_colorGradient = colorFillGradientBackup.CalculateGradient(m_colorBlinkGradient, 50);
									barSeries.m_barRenderingData.m_fills[j].m_bitmapFill.m_imageTintColor = colorFillBitmapImageTintBackup.CalculateGradient(m_colorBlinkGradient, 50);
									barSeries.m_barRenderingData.m_fills[j].m_enumGradientFillType = gradientFillTypeBackup;
								}
							}
							else
							{
								if (barSeries.m_mouseHighlight == Highlight.Simple)
								{
									for (Int32 j = 0; j < fillCount; j++)
									{
										barSeries.m_barRenderingData.m_fills[j].m_color = colorFillBackup.CalculateGradient(DefaultColors.SimpleHighlightGradient.ToColorRD(), 50);
										barSeries.m_barRenderingData.m_fills[j].m_colorGradient = colorFillGradientBackup.CalculateGradient(DefaultColors.SimpleHighlightGradient.ToColorRD(), 50);
										barSeries.m_barRenderingData.m_fills[j].m_bitmapFill.m_imageTintColor = colorFillBitmapImageTintBackup.CalculateGradient(DefaultColors.SimpleHighlightGradient.ToColorRD(), 50);
										barSeries.m_barRenderingData.m_fills[j].m_enumGradientFillType = gradientFillTypeBackup;
									}
								}
							}
						}

						// Each fill's gradient direction is saved first so it can be restored
						// after the draw.
						int gradientCount = barSeries.m_barRenderingData.m_fills.Count;
						List<double> dGradientDirectionsOriginal = null;
						if (0 < gradientCount)
						{
							dGradientDirectionsOriginal = new List<double>(gradientCount);
							for (int j = 0; j < gradientCount; j++)
							{
								dGradientDirectionsOriginal.Add(barSeries.m_barRenderingData.m_fills[j].m_dGradientDirection);
							}

							for (int j = 0; j < gradientCount; j++)
							{
								// Indexes m_values by fill index, so there must be a value for
								// each fill. Negative bars get the base direction mirrored as 360
								// minus base modulo 360; a base of 90 becomes 270, which flips the
								// gradient for bars below zero.
								if (barSeries.m_barRenderingData.m_values[j] < 0)
								{
									barSeries.m_barRenderingData.m_fills[j].m_dGradientDirection = 360 - dGradientDirectionBackup % 360;
								}
							}
						}

						// Applies the same stack-segment clip rule as the shadow pass.
						RectangleRD rectClipFill = clipRect;
						if (barSeries.m_bLimitYToStackSegment)
						{
							if ((enumYAxesLayout == YAxesLayout.Stacked) || (enumYAxesLayout == YAxesLayout.Segmented))
							{
								ElvaRo.RenderingDefinitions.RectangleRD rectSegment = new RectangleRD(clipRect.Left, fGraphSegmentTopLocal, clipRect.Width, fGraphSegmentHeightLocal);
								rectSegment.Intersect(clipRect);
								rectClipFill = rectSegment;
							}
						}



						if (bDoStateSaveRestoreSVG)
						{
							m_rdGDI.SetClipRect(rectClipFill);
						}

						if (bClipAreasExist)
						{
							m_rdGDI.ClearStencil();

							m_rdGDI.DrawDataAsStencil(drawDataClipRect);
							m_rdGDI.ExcludeDrawDataFromStencil(drawDataClipAreas);
							m_rdGDI.ApplyStencil();
						}


						if (!bDoStateSaveRestoreSVG)
						{
							m_rdGDI.SetClipRect(rectClipFill);
						}

						// Draws every rectangle with its own fill, using the series border width
						// and the series border color.
						DrawRectListColorFilledGDI(barSeries.m_barRenderingData.m_rectangles, barSeries.m_barRenderingData.m_fills, 0, (float)barSeries.m_dBorderWidth, barSeries.m_colorBorder, false);

						
						if (bClipAreasExist)
						{
							m_rdGDI.DisableStencil();
						}

						// Puts back the gradient directions saved before the negative-value
						// mirroring.
						if (dGradientDirectionsOriginal != null)
						{
							for (int j = 0; j < gradientCount; j++)
							{
								barSeries.m_barRenderingData.m_fills[j].m_dGradientDirection = dGradientDirectionsOriginal[j];
							}
						}

						// If is colored because of interactions...
						if (bIsMouseInteractingWithSeries)
						{
							// Writes the backed-up colors back to the series fill and to every
							// per-bar fill, undoing the highlight blend for the next draw.
							barSeries.m_fill.m_color = colorFillBackup;
							barSeries.m_fill.m_colorGradient = colorFillGradientBackup;

							for (Int32 j = 0; j < fillCount; j++)
							{
								barSeries.m_barRenderingData.m_fills[j].m_color = colorFillBackup;
								barSeries.m_barRenderingData.m_fills[j].m_colorGradient = colorFillGradientBackup;
								barSeries.m_barRenderingData.m_fills[j].m_bitmapFill.m_imageTintColor = colorFillBitmapImageTintBackup;
							}
						}
					}



					// The label step does not use the clip-area draw data, so it is disposed here.
					if (drawDataClipAreas != null)
					{
						drawDataClipAreas.Dispose();
					}

					
					// Draw texts...
					for (int j = 0; j < iVerticesCount; j++)
					{
						RectangleRD rectRect = barSeries.m_barRenderingData.m_rectangles[j];
						// Maps the rectangle to its index in m_aValues; a negative index falls
						// back to the rectangle index j.
						int iDataPointIndex = barSeries.m_barRenderingData.m_dataIndexs[j];
						if (iDataPointIndex < 0)
						{
							iDataPointIndex = j;
						}

						// A label is drawn only when the label style is visible and the point has
						// non-empty text.
						if (barSeries.m_labelStyle.m_bVisible)
						{
							if (barSeries.m_aValues[iDataPointIndex].Text != null)
							{

								if (barSeries.m_aValues[iDataPointIndex].Text.Length > 0)
								{

									SharedFont fontFont = barSeries.m_labelStyle.m_font;
									// The cached text size is reused unless it is empty or the
									// font size has changed since it was measured.
									if (barSeries.m_aValues[iDataPointIndex].m_rectText == RectangleRD.Empty || barSeries.m_aValues[iDataPointIndex].m_fLastFontHeight != fontFont.Size)
									{
										barSeries.m_aValues[iDataPointIndex].m_rectText = m_measureString(barSeries.m_aValues[iDataPointIndex].Text, fontFont);
										barSeries.m_aValues[iDataPointIndex].m_fLastFontHeight = fontFont.Size;
									}
									RectangleRD rectTextMeasured = barSeries.m_aValues[iDataPointIndex].m_rectText;

									// For a non-zero angle the measured rectangle becomes the
									// bounding box of the rotated text; near 90 degrees its width
									// and height roughly swap.
									if (barSeries.m_labelStyle.m_dAngle % 360 != 0)
									{

										float fWidthNew, fHeightNew, fMinXNew, fMinYNew;
										float fAngleInRads = SharpDX.MathUtil.DegreesToRadians((float)barSeries.m_labelStyle.m_dAngle);
										ElvaRo.RenderingEngine.RenderingEngineBase.RotateRect(rectTextMeasured.Width, rectTextMeasured.Height, fAngleInRads, out fWidthNew, out fMinXNew, out fHeightNew, out fMinYNew);
										rectTextMeasured.Width = fWidthNew - fMinXNew;
										rectTextMeasured.Height = fHeightNew - fMinYNew;
									}

									double dValue = barSeries.m_aValues[iDataPointIndex].Value;

									Alignment enumAlignmentH = Alignment.Center;
									Alignment enumAlignmentV = Alignment.Center;

									Int32 iTextX = 0;
									float fTextY = 0;

									bool bDrawTextInsideBarRectangleLocal = false;
									bool bIsStackingStacked = false;

									// BarCenter places the label at the vertical middle of the bar
									// rectangle.
									if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarCenter)
									{

										fTextY = MathRoutines.RoundToInt(rectRect.Y + rectRect.Height / 2);
										enumAlignmentV = Alignment.Center;
									}
									else if ((barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop) || (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom))
									{

										bool bUseRectangleTop = false;

										int iOffset = barSeries.m_labelStyle.m_iDistance;
										float fOuterBorderWidth = (float)barSeries.m_labelStyle.m_border.m_dWidth;
										// In Overlap and Stack modes the edge depends on the value
										// sign and axis reversal. BarTop on a normal axis with
										// value -3 uses the bottom edge, because a negative bar
										// grows downward. In other stacking modes only alignment
										// and reversal decide.
										if ((m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Overlap) || (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Stack))
										{
											bUseRectangleTop = (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop && !barSeries.m_axisY.m_bReversed && 0 <= dValue)
														 || (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop && barSeries.m_axisY.m_bReversed && dValue < 0)
														 || (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom && barSeries.m_axisY.m_bReversed && 0 <= dValue)
														 || (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom && !barSeries.m_axisY.m_bReversed && dValue < 0);
										}
										else
										{
											bUseRectangleTop = (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop && !barSeries.m_axisY.m_bReversed)
														 || (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom && barSeries.m_axisY.m_bReversed);
										}
										// Only labels aligned to BarTop or BarBottom can be
										// deferred; any stacking mode except Overlap defers them.
										bIsStackingStacked = (m_viewXY.m_barViewOptions.m_enumStacking != BarsStacking.Overlap);

										// Select bar top or bottom based on axis orientation...
										if (bUseRectangleTop)
										{
											fTextY = MathRoutines.RoundToInt(rectRect.Y);
										}
										else
										{
											// At the bottom edge the label height is subtracted
											// for inside labels and added for outside ones.
											fTextY = MathRoutines.RoundToInt(rectRect.Y + rectRect.Height);
											if (!barSeries.m_labelStyle.m_bOutside)
											{
												fTextY -= rectTextMeasured.Height;
											}
											else
											{
												fTextY += rectTextMeasured.Height;
											}

											// The distance and border width are negated so that
											// the offset steps apply in the reverse direction.
											// With distance 4 and an outside label at the bottom,
											// y becomes bottom + height + 4.
											iOffset = -iOffset;

											// Negate outline width, so that offset works correctly.
											fOuterBorderWidth = -fOuterBorderWidth;
										}

										if (barSeries.m_labelStyle.m_bOutside)
										{
											enumAlignmentV = Alignment.Near;

											fTextY -= iOffset;
											if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
											{
												fTextY -= fOuterBorderWidth;
											}
										}
										else
										{
											enumAlignmentV = Alignment.Far;

											fTextY += iOffset;
											if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
											{
												fTextY += fOuterBorderWidth;
											}
										}
									}
									else if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentTop)
									{
										// Aligned to the graph segment top rather than to the bar.
										// The flag empties the clip for the label and later
										// restores the saved clip.
										bDrawTextInsideBarRectangleLocal = true;

										// Select stack segment top or bottom based on axis orientation...
										fTextY = fGraphSegmentTopLocal;

										if (barSeries.m_labelStyle.m_bOutside)
										{
											enumAlignmentV = Alignment.Near;

											fTextY -= barSeries.m_labelStyle.m_iDistance;
											if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
											{
												fTextY -= (float)barSeries.m_labelStyle.m_border.m_dWidth;
											}
										}
										else
										{
											enumAlignmentV = Alignment.Far;

											fTextY += barSeries.m_labelStyle.m_iDistance;
											if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
											{
												fTextY += (float)barSeries.m_labelStyle.m_border.m_dWidth;
											}
										}
									}
									else if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentBottom)
									{
										bDrawTextInsideBarRectangleLocal = true;

										// Select stack segment top or bottom based on axis orientation...
										fTextY = fGraphSegmentTopLocal + fGraphSegmentHeightLocal;

										if (barSeries.m_labelStyle.m_bOutside)
										{
											enumAlignmentV = Alignment.Far;

											fTextY += barSeries.m_labelStyle.m_iDistance;
											if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
											{
												fTextY += (float)barSeries.m_labelStyle.m_border.m_dWidth;
											}
										}
										else
										{
											enumAlignmentV = Alignment.Near;

											fTextY -= barSeries.m_labelStyle.m_iDistance;
											if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
											{
												fTextY -= (float)barSeries.m_labelStyle.m_border.m_dWidth;
											}
										}
									}


									// Outside labels move away from the chosen bar edge, while
									// inside labels move inward from it. The border width is
									// truncated to int here, so 1.5 adds 1.
									if (barSeries.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft)
									{

										iTextX = MathRoutines.RoundToInt(rectRect.X);
										if (barSeries.m_labelStyle.m_bOutside)
										{
											enumAlignmentH = Alignment.Near;

											iTextX -= barSeries.m_labelStyle.m_iDistance;
											if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
											{
												iTextX -= (int)barSeries.m_labelStyle.m_border.m_dWidth;
											}
										}
										else
										{
											enumAlignmentH = Alignment.Far;

											iTextX += barSeries.m_labelStyle.m_iDistance;
											if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
											{
												iTextX += (int)barSeries.m_labelStyle.m_border.m_dWidth;
											}
										}
									}
									else if (barSeries.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarCenter)
									{

										iTextX = MathRoutines.RoundToInt(rectRect.X + rectRect.Width / 2);
										enumAlignmentH = Alignment.Center;
									}
									else if (barSeries.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight)
									{

										iTextX = MathRoutines.RoundToInt(rectRect.X + rectRect.Width);
										if (barSeries.m_labelStyle.m_bOutside)
										{
											enumAlignmentH = Alignment.Far;

											iTextX += barSeries.m_labelStyle.m_iDistance;
											if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
											{
												iTextX += (int)barSeries.m_labelStyle.m_border.m_dWidth;
											}
										}
										else
										{
											enumAlignmentH = Alignment.Near;

											iTextX -= barSeries.m_labelStyle.m_iDistance;
											if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
											{
												iTextX -= (int)barSeries.m_labelStyle.m_border.m_dWidth;
											}
										}
									}

									// The label style's own offset is added after alignment and
									// distance.
									iTextX += barSeries.m_labelStyle.m_offset.m_iX; // Add given label offset to calculated text location...
									fTextY += barSeries.m_labelStyle.m_offset.m_iY;


									#region Draw batch of text draw items
									// Stack-segment labels save the current clip and use the empty
									// rectangle; all other labels are clipped to the plot clip
									// rectangle.
									RectangleRD rectTextClipSaved = GDIRectFEmpty;
									if (bDrawTextInsideBarRectangleLocal)
									{
										rectTextClipSaved = m_rdGDI.GetClipRect();
										m_rdGDI.SetClipRect(GDIRectFEmpty);
									}
									else
									{
										m_rdGDI.SetClipRect(clipRect);
									}

									List<BatchTextDrawItem> batchTextDrawItems = new List<BatchTextDrawItem>();
									// rectTextReal keeps the cached unrotated size. The style's
									// measured rectangle is replaced while the batch item takes it
									// by reference, then restored after the label is handled.
									RectangleRD rectTextReal = barSeries.m_aValues[iDataPointIndex].m_rectText;
									RectangleRD rectTextOld = barSeries.m_labelStyle.m_rectTextMeasured;
									barSeries.m_labelStyle.m_rectTextMeasured = m_measureString(barSeries.m_aValues[iDataPointIndex].Text, fontFont);

									BatchTextDrawItem batchTextDrawItem = new BatchTextDrawItem(barSeries, null, barSeries.m_aValues[iDataPointIndex].Text, (new PointFloat(iTextX, fTextY)).ToRenderingType(), fontFont, barSeries.m_labelStyle.m_color, (ElvaRo.RenderingDefinitions.Alignment)enumAlignmentH, (ElvaRo.RenderingDefinitions.Alignment)enumAlignmentV, barSeries.m_labelStyle.m_dAngle, ref barSeries.m_labelStyle.m_rectTextMeasured);
									batchTextDrawItem.m_rectFTextMeasured = m_measureString(barSeries.m_aValues[iDataPointIndex].Text, fontFont);

									PointFloat ptfCenterPoint = CalcCenterPointOfBatchTextDrawItem(batchTextDrawItem, m_measureString).ToChartType();
									// The label rectangle is centered on the computed center point
									// using the unrotated size. It is culled horizontally against
									// the clip rectangle but vertically only against the client
									// height, 0..m_iClientSizeH.
									RectangleRD rectTextActual = new RectangleRD(ptfCenterPoint.X - rectTextReal.Width / 2, ptfCenterPoint.Y - rectTextReal.Height / 2, rectTextReal.Width, rectTextReal.Height);
									if (!((rectTextActual.Right < fLeft) || (fRight < rectTextActual.Left) || (rectTextActual.Bottom < 0) || (m_iClientSizeH < rectTextActual.Top)))
									{
										// Deferred labels store their series, rectangle, saved
										// clip and clip flag so the deferred pass can draw them
										// after all bars.
										if (bIsStackingStacked)
										{
											delayedCustomRenderingSStacked.Add(barSeries);
											delayedCustomRenderingRectangleSStacked.Add(rectTextActual);
											delayedCustomRenderingRectangleRestoreSStacked.Add(rectTextClipSaved);
											delayedCustomRenderingClipRectRestoreSStacked.Add(bDrawTextInsideBarRectangleLocal);
										}
										else
										{
											#region draw bar text border/fill

											RectangleRD rectTextClip = rectTextActual;
											if (barSeries.m_bLimitYToStackSegment)
											{
												if ((enumYAxesLayout == YAxesLayout.Stacked) || (enumYAxesLayout == YAxesLayout.Segmented))
												{
													ElvaRo.RenderingDefinitions.RectangleRD rectSegment = new RectangleRD(clipRect.Left, fGraphSegmentTopLocal, clipRect.Width, fGraphSegmentHeightLocal);
													rectSegment.Intersect(rectTextActual);
													rectTextClip = rectSegment;
												}
											}

											m_rdGDI.SetClipRect(rectTextClip);

											// The label background and border are rotated about
											// the rectangle center, 0.5 by 0.5, using the label's
											// angle.
											DrawRectFillRotatedBorderedGDI(rectTextActual, (new PointFloat(0.5f, 0.5f)).ToRenderingType(), barSeries.m_labelStyle.m_fill, !barSeries.m_labelStyle.m_bOutside, m_viewXY.m_drawRoundGraphRectInside, barSeries.m_labelStyle.m_dAngle, barSeries.m_labelStyle.m_border.m_style, (float)barSeries.m_labelStyle.m_border.m_dWidth, barSeries.m_labelStyle.m_border.m_color1, barSeries.m_labelStyle.m_border.m_color2);
											#endregion
										}


										if (barSeries.m_labelStyle.m_shadow != null)
										{

											// Shadow text items are added before the main item, so
											// the main text is drawn on top of them.
											batchTextDrawItems.AddRange(barSeries.m_labelStyle.m_shadow.MakeShadowBatchTextDrawItems(batchTextDrawItem));
										}

										batchTextDrawItems.Add(batchTextDrawItem);
										

										if (bIsStackingStacked)
										{
											delayedTextInsideBarSShadow.Add(batchTextDrawItems);
										}
										else
										{
											// Inside labels are clipped to clipRect and outside
											// labels to the empty rectangle, unless stack-segment
											// limiting replaces both with the segment clip.
											RectangleRD rectStringClip = barSeries.m_labelStyle.m_bOutside ? GDIRectFEmpty : clipRect;
											if (barSeries.m_bLimitYToStackSegment)
											{
												if ((enumYAxesLayout == YAxesLayout.Stacked) || (enumYAxesLayout == YAxesLayout.Segmented))
												{
													ElvaRo.RenderingDefinitions.RectangleRD rectSegment = new RectangleRD(clipRect.Left, fGraphSegmentTopLocal, clipRect.Width, fGraphSegmentHeightLocal);
													rectSegment.Intersect(clipRect);
													rectStringClip = rectSegment;
												}
											}

											m_rdGDI.SetClipRect(rectStringClip);

											m_rdGDI.DrawRotatedStringBatch(batchTextDrawItems);
										}
									}

									barSeries.m_labelStyle.m_rectTextMeasured = rectTextOld;

									if (bDrawTextInsideBarRectangleLocal)
									{
										m_rdGDI.SetClipRect(rectTextClipSaved);
									}
									#endregion
								}
							}
						}
					}

					// Restores the clip saved before the fill step, undoing any clip changes made
					// by the labels.
					m_rdGDI.SetClipRect(rectSaved);

					// Releases the series' draw data.
					barSeries.FreeDrawData(false);
				}

				if (0 < delayedCustomRenderingSStacked.Count)
				{
					Int32 iCount2 = delayedCustomRenderingSStacked.Count;
					// Deferred labels are drawn in the order they were collected, each with its
					// background and border first and its text after.
					for (Int32 i = 0; i < iCount2; i++)
					{
						BarSeries barSeriesStacked = delayedCustomRenderingSStacked[i];
						RectangleRD rectTextActualStacked = delayedCustomRenderingRectangleSStacked[i];
						List<BatchTextDrawItem> batchTextDrawItemsStacked = delayedTextInsideBarSShadow[i];
						bool bDrawTextInsideBarRectangleStacked = delayedCustomRenderingClipRectRestoreSStacked[i];
						RectangleRD rectSavedStacked = delayedCustomRenderingRectangleRestoreSStacked[i];
						
						#region draw bar text border/fill

						ElvaRo.RenderingEngines.Gdi.DrawDataGdi drawDataClipAreas = null;
						bool bClipAreasExist = (barSeriesStacked.m_aClipAreas != null);
						if (bClipAreasExist)
						{
						   
							// Here the stencil base is m_ddFillChartStencilGDI, with this series'
							// clip areas cut out of it.
							drawDataClipAreas = MakeClipAreasDrawDataGDI(barSeriesStacked, axisX.m_dMinimum, axisX.m_dMaximum, fGraphSegmentTopLocal, fGraphSegmentHeightLocal);

							m_rdGDI.ClearStencil();
							
							m_rdGDI.DrawDataAsStencil(m_ddFillChartStencilGDI);
							m_rdGDI.ExcludeDrawDataFromStencil(drawDataClipAreas);
							m_rdGDI.ApplyStencil();

						}

						RectangleRD rectTextClipStacked = rectTextActualStacked;
						// The label background is clipped to its own rectangle, or to that
						// rectangle intersected with the segment when stack-segment limiting
						// applies.
						if (barSeriesStacked.m_bLimitYToStackSegment)
						{
							if ((enumYAxesLayout == YAxesLayout.Stacked) || (enumYAxesLayout == YAxesLayout.Segmented))
							{
								ElvaRo.RenderingDefinitions.RectangleRD rectSegment = new RectangleRD(clipRect.Left, fGraphSegmentTopLocal, clipRect.Width, fGraphSegmentHeightLocal);
								rectSegment.Intersect(rectTextActualStacked);
								rectTextClipStacked = rectSegment;
							}
						}

						m_rdGDI.SetClipRect(rectTextClipStacked);
	
						ElvaRo.RenderingEngine.DrawData.Dispose(drawDataClipAreas);
						DrawRectFillRotatedBorderedGDI(rectTextActualStacked, (new PointFloat(0.5f, 0.5f)).ToRenderingType(), barSeriesStacked.m_labelStyle.m_fill, !barSeriesStacked.m_labelStyle.m_bOutside, m_viewXY.m_drawRoundGraphRectInside, barSeriesStacked.m_labelStyle.m_dAngle, barSeriesStacked.m_labelStyle.m_border.m_style, (float)barSeriesStacked.m_labelStyle.m_border.m_dWidth, barSeriesStacked.m_labelStyle.m_border.m_color1, barSeriesStacked.m_labelStyle.m_border.m_color2);

						// The text is clipped to the plot clip rectangle, or to the segment within
						// it when stack-segment limiting applies.
						RectangleRD rectStringClipStacked = clipRect;
						if (barSeriesStacked.m_bLimitYToStackSegment)
						{
							if ((enumYAxesLayout == YAxesLayout.Stacked) || (enumYAxesLayout == YAxesLayout.Segmented))
							{
								ElvaRo.RenderingDefinitions.RectangleRD rectSegment = new RectangleRD(clipRect.Left, fGraphSegmentTopLocal, clipRect.Width, fGraphSegmentHeightLocal);
								rectSegment.Intersect(clipRect);
								rectStringClipStacked = rectSegment;
							}
						}

						m_rdGDI.SetClipRect(rectStringClipStacked);

						m_rdGDI.DrawRotatedStringBatch(batchTextDrawItemsStacked);

						if (bDrawTextInsideBarRectangleStacked)
						{
							m_rdGDI.SetClipRect(rectSavedStacked);
						}

						if (bClipAreasExist)
						{
							// The stencil is disabled after each deferred label whose series has
							// clip areas.
							m_rdGDI.DisableStencil();
						}

						#endregion
					}
				}
			}
		}
		#endregion
		#endregion
    }
}
