/*
 * Draws the vertical bar series attached to one x-axis through the GDI device lmtlq, one y-axis at
 * a time. For each y-axis it collects the visible series bound to that x/y pair, builds bar groups
 * over the visible x range, lays them out and stores the groups on the axis. It then draws in
 * passes: shadows for every series first, then each series' fills, borders and labels. In stacked
 * modes, label backgrounds and texts are held back and drawn last. Highlighting temporarily
 * rewrites the per-bar Fill objects and gradient directions and resets them once the bars are
 * drawn.
 */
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
{
	/// <summary>
	/// Chart control.
	/// </summary>
	public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
	{
		#region Bar series rendering

		// DrawBarSeriesVerticalGDI: the vertical counterpart of DrawBarSeriesHorizontalGdi (DrawBarSeriesHorizontalGDI); DrawBarSeries calls it for vertical bars.
		// Names as in DrawBarSeriesHorizontalGdi (GDI device lmtlq's dyc... methods, BarSeries nauan/fbhix/fbhiz/fbhja, group helpers BuildBarGroupsInRange/SetBarGroupCentersX/LayoutVerticalBarGroups); the third
		// parameter is the axis area (Lcal) that DrawBarSeries passes.
		private void RenderBarSeries(AxisX xAxis, RectangleRD fRect, Lcal segmentArea = null)
		{
			// Filled per y-axis by GetGraphSegmentTopAndHeight, then reused for layout, for
			// segment clipping and for stack-segment label placement.
			float fGraphSegmentTopLocal;
			float fGraphSegmentHeightLocal;

			// Grouping uses the x-axis range unless an area is passed, whose oqoio/oqoip replace
			// it. For example, an axis of 0..100 with an area giving 20..40 groups only 20..40.
			// The clip areas built later still get the full xAxis.m_dMinimum/m_dMaximum.
			double dMinimum = xAxis.m_dMinimum, dMaximum = xAxis.m_dMaximum;
			if (segmentArea != null)
			{
				dMinimum = segmentArea.oqoio;
				dMaximum = segmentArea.oqoip;
			}

			// A null y-axis list gives a count of zero, so nothing is drawn at all.
			int iYAxisCount = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0;

			// This is false only for SVG file output. It decides whether the clip rectangle is
			// applied before or after the dyckd..dycke block in the shadow and fill passes.
			bool bDoStateSaveRestoreSVG = (m_dcGDI.botgm != global::ElvaRo.Common.InternalEnums.Destination.FileSVG);

			// Everything below repeats per y-axis: collecting series, grouping, layout and all
			// drawing passes. A series therefore appears only in the pass for the y-axis its natkq
			// refers to.
			for (int iYAxisIndex = 0; iYAxisIndex < iYAxisCount; iYAxisIndex++)
			{

				AxisY axisY = m_viewXY.m_listYAxes[iYAxisIndex];

				axisY.GetGraphSegmentTopAndHeight(out fGraphSegmentTopLocal, out fGraphSegmentHeightLocal);

				List<BarSeries> listBarSeries = new List<BarSeries>();
				// Holds the largest m_aValues length among accepted series and sizes the grouping.
				// For example, series with 3 and 5 values give 5.
				Int32 iMaximumValueCount = 0;
				float fYCoordOfZero = axisY.GetValueToCoordinatesConversionResult(0, fGraphSegmentTopLocal, fGraphSegmentHeightLocal);
				// Passed by ref to opjyy. A series is kept only when it comes back false, and the
				// variable is not reset between series in this loop.
				bool bAborted = false;



				int iCount = m_viewXY.m_listBarSeries != null ? m_viewXY.m_listBarSeries.Count : 0;
				for (int i = 0; i < iCount; i++)
				{
					BarSeries barSeries = m_viewXY.m_listBarSeries[i];
					if (barSeries.m_bVisible)
					{
						// The series is reattached to the view before its axes are checked (unconditionally, as DrawBarSeriesHorizontalGdi does:
						// these series have no owner-and-axes test).
						barSeries.ChangeParentChartNode(m_viewXY);

						// This x-axis check runs for every visible series, even those bound to
						// another x-axis. The y-axis check below runs only for series whose natkp
						// is this xAxis.
						if (!m_viewXY.ContainsXAxisIndex(barSeries))
						{
							throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid x-axis or index for BarSeries when trying to draw.", false);
						}
						if (barSeries.natkp == xAxis)
						{
							if (!m_viewXY.ContainsYAxisIndex(barSeries))
							{
								throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid y-axis or index for BarSeries when trying to draw.", false);
							}

							if (barSeries.natkq == axisY)
							{

								barSeries.opjyy(ref bAborted);
								if (!bAborted)
								{

									listBarSeries.Add(barSeries);

									int iCurrentValueCount = barSeries.m_aValues.Length;
									if (iCurrentValueCount > iMaximumValueCount)
									{
										iMaximumValueCount = iCurrentValueCount;
									}
								}
							}
						}
					}
				}

				// BuildBarGroupsInRange fills groupDataList for values inside dMinimum..dMaximum
				// and returns the group count. The list is kept on the axis as navde.
				List<BarGroup> groupDataList = new List<BarGroup>();
				Int32 iGroupCount = BuildBarGroupsInRange(listBarSeries, iMaximumValueCount, ref groupDataList, dMinimum, dMaximum);
				axisY.navde = groupDataList;

				// The group width returned here is an int and feeds LayoutVerticalBarGroups
				// together with the zero-value y coordinate from above.
				int fGroupWidth = SetBarGroupCentersX(xAxis, iGroupCount, groupDataList, segmentArea);
				LayoutVerticalBarGroups(xAxis, fGraphSegmentTopLocal, fGraphSegmentHeightLocal, axisY, fGroupWidth, iGroupCount, fYCoordOfZero, groupDataList);

				// First and last groups are cleared, then set only when at least one group exists.
				// With zero groups both stay null.
				axisY.navbj = null;
				axisY.navbk = null;
				if (iGroupCount > 0)
				{
					axisY.navbj = groupDataList[0];
					axisY.navbk = groupDataList[groupDataList.Count - 1];
				}

				// Draw.
				float fLeft = fRect.Left;
				float fRight = fRect.Right;
				float fTop = fRect.Top;
				float fBottom = fRect.Bottom;

				// Built once per y-axis from the plot rectangle and reused as the first argument
				// to dycka in the shadow and fill passes.
				ElvaRo.RenderingEngines.Gdi.DrawDataGdi drawDataClipRect = lmtlq.dyckt(fRect, 0, ColorRD.White, ColorRD.White, 0);



				// Layered is the default when there is no axis layout object. Only Stacked and
				// Segmented narrow clipping to the y segment below.
				YAxesLayout enumYAxesLayout = YAxesLayout.Layered;
				if (m_viewXY.m_axisLayout != null)
				{
					enumYAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
				}



				// Draw shadows...
				Int32 iBarSeriesCount = listBarSeries.Count;
				// Shadows for all series are drawn before any fill, so every series' bars paint
				// over every shadow, including those of other series.
				for (Int32 j = 0; j < iBarSeriesCount; j++)
				{
					BarSeries barSeries = listBarSeries[j];

					ElvaRo.RenderingEngines.Gdi.DrawDataGdi drawDataClipAreas = null;
					bool bClipAreasExist = (barSeries.m_aClipAreas != null);
					if (bClipAreasExist)
					{

						drawDataClipAreas = MakeClipAreasDrawDataGdi(barSeries, xAxis.m_dMinimum, xAxis.m_dMaximum, fGraphSegmentTopLocal, fGraphSegmentHeightLocal);
					}

					if (barSeries.m_shadow.m_bVisible)
					{
						RectangleRD rectSaved = lmtlq.dyckz();
						// One shadow rectangle per bar rectangle in nauan.fbhix, at the same
						// index.
						RectangleRD[] rects = new RectangleRD[barSeries.nauan.fbhix.Count];
						for (Int32 k = 0; k < barSeries.nauan.fbhix.Count; k++)
						{
							RectangleRD rect = barSeries.nauan.fbhix[k];

							// A shadow is kept when the span covered by the bar and its offset
							// copy overlaps fRect. Example: a bar spanning x 10..20 with offset +5
							// covers up to 25. With fLeft 22 it is kept; with fLeft 30 it is
							// dropped.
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
								// Dropped shadows keep X and Y at the array's default 0 and get
								// zero width, so the array still lines up index for index with
								// fbhix.
								rects[k].Width = 0;
							}
						}

						ElvaRo.RenderingEngines.Gdi.DrawDataGdi drawDataRects = lmtlq.dyclj(rects, barSeries.m_shadow.color, barSeries.m_shadow.color, Direction.None, 0, barSeries.m_shadow.color);

						// Clipping defaults to the plot rectangle. With m_bLimitYToStackSegment in
						// Stacked or Segmented layout, it is the segment band intersected with
						// fRect. Example: fRect at y 0..400 and segment top 200, height 100 give a
						// clip of 200..300.
						RectangleRD rectClipShadow = fRect;
						if (barSeries.m_bLimitYToStackSegment)
						{
							if ((enumYAxesLayout == YAxesLayout.Stacked) || (enumYAxesLayout == YAxesLayout.Segmented))
							{
								ElvaRo.RenderingDefinitions.RectangleRD rectSegment = new RectangleRD(fRect.Left, fGraphSegmentTopLocal, fRect.Width, fGraphSegmentHeightLocal);
								rectSegment.Intersect(fRect);
								rectClipShadow = rectSegment;
							}
						}

						if (bDoStateSaveRestoreSVG)
						{
							lmtlq.dycla(rectClipShadow);
						}

						if (bClipAreasExist)
						{
							lmtlq.dyckd();

							lmtlq.dycka(drawDataClipRect);
							lmtlq.dyckf(drawDataClipAreas);
							lmtlq.dycke();
						}

						if (!bDoStateSaveRestoreSVG)
						{
							lmtlq.dycla(rectClipShadow);
						}

						lmtlq.dyckj(drawDataRects, true);


						// Puts back the rectangle read from dyckz before this shadow, so the next
						// series starts from the same state.
						lmtlq.dycla(rectSaved);
					}
					else
					{
						// A hidden shadow clears nauam on the series.
						barSeries.nauam = null;
					}

					if (bClipAreasExist)
					{
						lmtlq.dyckg();
					}
				}



				
				// Five parallel lists share one index per deferred label. Entries are appended
				// together only when the label is visible in stacked mode, and they are consumed
				// after all series are drawn.
				List<List<BatchTextDrawItem>> delayedTextInsideBarSShadow = new List<List<BatchTextDrawItem>>();
				List<BarSeries> delayedCustomRenderingSStacked = new List<BarSeries>();
				List<RectangleRD> delayedCustomRenderingRectangleSStacked = new List<RectangleRD>();
				List<RectangleRD> delayedCustomRenderingRectangleRestoreSStacked = new List<RectangleRD>();
				List<bool> delayedCustomRenderingClipRectRestoreSStacked = new List<bool>();
				
				
				  // Draw border/fill.
				for (Int32 i = 0; i < iBarSeriesCount; i++)
				{
					BarSeries barSeries = listBarSeries[i];

					ElvaRo.RenderingEngines.Gdi.DrawDataGdi drawDataClipAreas = null;
					bool bClipAreasExist = (barSeries.m_aClipAreas != null);
					if (bClipAreasExist)
					{

						drawDataClipAreas = MakeClipAreasDrawDataGdi(barSeries, xAxis.m_dMinimum, xAxis.m_dMaximum, fGraphSegmentTopLocal, fGraphSegmentHeightLocal);
					}

					// The number of bar rectangles. When it is zero, fill drawing is skipped and
					// the label loop below does nothing.
					int iVerticesCount = barSeries.nauan.fbhix.Count;

					RectangleRD rectSaved = lmtlq.dyckz();

					if (0 < iVerticesCount)
					{
						// Gradient drawing.
						bool bIsMouseInteractingWithSeries = barSeries.IsHighlighted();

						ColorRD colorBorderActual = barSeries.m_clrBorderBuffered;
						if (bIsMouseInteractingWithSeries)
						{
							colorBorderActual.CalculateGradient(ColorRD.Black, 50);
						}
						// Stores whether the series is highlighted in this frame.
						barSeries.natjj = bIsMouseInteractingWithSeries;

						// Adding Fill collections, if it is less than needed...
						while (barSeries.nauan.fbhiz.Count < iVerticesCount)
						{
							barSeries.nauan.fbhiz.Add(Fill.HandleFill(barSeries.m_fill, true));
						}

						  // Make sure the amount of fill objects is same as amount of rectangles.
						if (barSeries.nauan.fbhiz.Count > barSeries.nauan.fbhix.Count)
						{
							for (int j = barSeries.nauan.fbhix.Count; j < barSeries.nauan.fbhiz.Count; j++)
							{
								barSeries.rknub(barSeries.nauan.fbhix.Count, barSeries.nauan.fbhiz.Count - barSeries.nauan.fbhix.Count);
							}
						}

						int fillCount = barSeries.nauan.fbhiz.Count;
						// The series' fill colors, tint, direction and gradient type are copied
						// before highlighting, so the per-bar fills can be reset after drawing.
						ColorRD colorFillBackup = barSeries.m_fill.m_color;
						ColorRD colorFillGradientBackup = barSeries.m_fill.m_colorGradient;
						ColorRD colorFillBitmapImageTintBackup = barSeries.m_fill.m_bitmapFill.m_imageTintColor;

						Double dGradientDirectionBackup = barSeries.m_fill.m_dGradientDirection;
						GradientFill gradientFillTypeBackup = barSeries.m_fill.m_enumGradientFillType;

						// Mouse-interaction...
						if (bIsMouseInteractingWithSeries)
						{
							// Blink mixes each per-bar fill 50% toward lmtby and increments lmtcq.
							// Simple mixes toward SimpleHighlightGradient. Both start from the
							// series backups, so every bar gets the same highlighted colors. Other
							// Highlight values leave the fills untouched.
							if (barSeries.m_mouseHighlight == Highlight.Blink)
							{

								lmtcq++;

								for (Int32 j = 0; j < fillCount; j++)
								{
									barSeries.nauan.fbhiz[j].m_color = colorFillBackup.CalculateGradient(lmtby, 50);
									barSeries.nauan.fbhiz[j].m_colorGradient = colorFillGradientBackup.CalculateGradient(lmtby, 50);
									barSeries.nauan.fbhiz[j].m_bitmapFill.m_imageTintColor = colorFillBitmapImageTintBackup.CalculateGradient(lmtby, 50);
									barSeries.nauan.fbhiz[j].m_enumGradientFillType = gradientFillTypeBackup;
								}
							}
							else
							{
								if (barSeries.m_mouseHighlight == Highlight.Simple)
								{
									for (Int32 j = 0; j < fillCount; j++)
									{
										barSeries.nauan.fbhiz[j].m_color = colorFillBackup.CalculateGradient(DefaultColors.SimpleHighlightGradient.ToColorRD(), 50);
										barSeries.nauan.fbhiz[j].m_colorGradient = colorFillGradientBackup.CalculateGradient(DefaultColors.SimpleHighlightGradient.ToColorRD(), 50);
										barSeries.nauan.fbhiz[j].m_bitmapFill.m_imageTintColor = colorFillBitmapImageTintBackup.CalculateGradient(DefaultColors.SimpleHighlightGradient.ToColorRD(), 50);
										barSeries.nauan.fbhiz[j].m_enumGradientFillType = gradientFillTypeBackup;
									}
								}
							}
						}

						// Each fill's gradient direction is saved. Bars whose fbhiy entry is
						// negative get 360 minus the series direction mod 360: 90 gives 270, 450
						// gives 270 and 0 gives 360. The originals are put back right after
						// DrawStacks.
						int gradientCount = barSeries.nauan.fbhiz.Count;
						List<double> dGradientDirectionsOriginal = null;
						if (0 < gradientCount)
						{
							dGradientDirectionsOriginal = new List<double>(gradientCount);
							for (int j = 0; j < gradientCount; j++)
							{
								dGradientDirectionsOriginal.Add(barSeries.nauan.fbhiz[j].m_dGradientDirection);
							}

							for (int j = 0; j < gradientCount; j++)
							{
								if (barSeries.nauan.fbhiy[j] < 0)
								{
									barSeries.nauan.fbhiz[j].m_dGradientDirection = 360 - dGradientDirectionBackup % 360;
								}
							}
						}

						// Same clip rule as the shadow pass: the plot rectangle, or the segment
						// band when limited in Stacked or Segmented layout.
						RectangleRD rectClipFill = fRect;
						if (barSeries.m_bLimitYToStackSegment)
						{
							if ((enumYAxesLayout == YAxesLayout.Stacked) || (enumYAxesLayout == YAxesLayout.Segmented))
							{
								ElvaRo.RenderingDefinitions.RectangleRD rectSegment = new RectangleRD(fRect.Left, fGraphSegmentTopLocal, fRect.Width, fGraphSegmentHeightLocal);
								rectSegment.Intersect(fRect);
								rectClipFill = rectSegment;
							}
						}



						if (bDoStateSaveRestoreSVG)
						{
							lmtlq.dycla(rectClipFill);
						}

						if (bClipAreasExist)
						{
							lmtlq.dyckd();

							lmtlq.dycka(drawDataClipRect);
							lmtlq.dyckf(drawDataClipAreas);
							lmtlq.dycke();
						}


						if (!bDoStateSaveRestoreSVG)
						{
							lmtlq.dycla(rectClipFill);
						}

						// Draws every rectangle with its matching fill at angle 0, with the series
						// border width and buffered border color. The outside flag is false and
						// the border kind comes from Inner.
						DrawStacks(barSeries.nauan.fbhix, barSeries.nauan.fbhiz, 0, (float)barSeries.m_dBorderWidth, barSeries.m_clrBorderBuffered, false);

						
						if (bClipAreasExist)
						{
							lmtlq.dyckg();
						}

						if (dGradientDirectionsOriginal != null)
						{
							for (int j = 0; j < gradientCount; j++)
							{
								barSeries.nauan.fbhiz[j].m_dGradientDirection = dGradientDirectionsOriginal[j];
							}
						}

						// If is colored because of interactions...
						if (bIsMouseInteractingWithSeries)
						{
							barSeries.m_fill.m_color = colorFillBackup;
							barSeries.m_fill.m_colorGradient = colorFillGradientBackup;

							for (Int32 j = 0; j < fillCount; j++)
							{
								barSeries.nauan.fbhiz[j].m_color = colorFillBackup;
								barSeries.nauan.fbhiz[j].m_colorGradient = colorFillGradientBackup;
								barSeries.nauan.fbhiz[j].m_bitmapFill.m_imageTintColor = colorFillBitmapImageTintBackup;
							}
						}
					}



					// Only this pass disposes its clip-area draw data, once per series after its
					// fills.
					if (drawDataClipAreas != null)
					{
						drawDataClipAreas.Dispose();
					}

					
					// Draw texts...
					for (int j = 0; j < iVerticesCount; j++)
					{
						RectangleRD rectRect = barSeries.nauan.fbhix[j];
						int iDataPointIndex = barSeries.nauan.fbhja[j];
						if (iDataPointIndex < 0)
						{
							iDataPointIndex = j;
						}

						// A label is produced only when the style is visible and the value's text
						// is non-null and non-empty.
						if (barSeries.m_labelStyle.m_bVisible)
						{
							if (barSeries.m_aValues[iDataPointIndex].Text != null)
							{

								if (barSeries.m_aValues[iDataPointIndex].Text.Length > 0)
								{

									SharedFont fontFont = barSeries.m_labelStyle.m_font;
									// The values keep no text size, so it is measured here as DrawBarSeriesHorizontalGdi does.
									RectangleRD rectTextUnrotated = lmtgt(barSeries.m_aValues[iDataPointIndex].Text, fontFont);
									RectangleRD rectTextMeasured = rectTextUnrotated;

									// For angles that are not a multiple of 360, the measured size
									// is replaced by the extent RotateRect returns. Only this size
									// shifts bottom-placed labels in the BarTop/BarBottom branch.
									// The actual label rectangle below uses the unrotated size.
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

									// BarCenter uses the rectangle's mid-height. Any alignment not
									// handled below leaves fTextY at 0 before the offset is added.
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
										// With Overlap or Stack, the edge depends on value sign
										// and axis reversal. BarTop on an unreversed axis uses
										// rectangle Y for a value of 5, but Y + Height for a value
										// of -3. Other stacking modes look only at alignment and
										// reversal.
										if ((m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Overlap) || (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Stack))
										{
											bUseRectangleTop = (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop && !barSeries.natkq.m_bReversed && 0 <= dValue)
														 || (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop && barSeries.natkq.m_bReversed && dValue < 0)
														 || (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom && barSeries.natkq.m_bReversed && 0 <= dValue)
														 || (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom && !barSeries.natkq.m_bReversed && dValue < 0);
										}
										else
										{
											bUseRectangleTop = (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop && !barSeries.natkq.m_bReversed)
														 || (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom && barSeries.natkq.m_bReversed);
										}
										// True for every stacking mode except Overlap. It is set
										// only in this branch, so BarCenter and stack-segment
										// labels are always drawn immediately.
										bIsStackingStacked = (m_viewXY.m_barViewOptions.m_enumStacking != BarsStacking.Overlap);

										// Select bar top or bottom based on axis orientation...
										if (bUseRectangleTop)
										{
											fTextY = MathRoutines.RoundToInt(rectRect.Y);
										}
										else
										{
											// At the bottom edge, text height is subtracted when
											// inside and added when outside. Distance and border
											// width are negated so the outside/inside step goes
											// the other way. Example: bottom 300, height 12,
											// distance 4, outside gives 300 + 12 + 4 = 316; inside
											// gives 300 - 12 - 4 = 284.
											fTextY = MathRoutines.RoundToInt(rectRect.Y + rectRect.Height);
											if (!barSeries.m_labelStyle.m_bOutside)
											{
												fTextY -= rectTextMeasured.Height;
											}
											else
											{
												fTextY += rectTextMeasured.Height;
											}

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
										// Stack-segment labels set this flag, which makes the text
										// clip switch to lmtlu and be restored afterwards.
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


									// Left and right edges move away from the bar when outside and
									// into it when inside. The border width is cast to int because
									// iTextX is int. Example: X 50, width 20, BarRight, outside,
									// distance 3, outer border 1.6 gives 70 + 3 + 1 = 74.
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

									// The user's label offset is added after all alignment steps,
									// in both axes.
									iTextX += barSeries.m_labelStyle.m_offset.m_iX; // Add given label offset to calculated text location...
									fTextY += barSeries.m_labelStyle.m_offset.m_iY;


									#region Draw batch of text draw items
									// Stack-segment labels save the current rectangle and apply
									// lmtlu. All others apply fRect without saving, and that is
									// undone by dycla(rectSaved) after the label loop.
									RectangleRD rectTextClipSaved = lmtlu;
									if (bDrawTextInsideBarRectangleLocal)
									{
										rectTextClipSaved = lmtlq.dyckz();
										lmtlq.dycla(lmtlu);
									}
									else
									{
										lmtlq.dycla(fRect);
									}

									List<BatchTextDrawItem> batchTextDrawItems = new List<BatchTextDrawItem>();
									RectangleRD rectTextReal = rectTextUnrotated;
									// m_rectText is swapped for a fresh measurement so the draw
									// item can take it by ref, and the old value is put back after
									// the label.
									RectangleRD rectTextOld = barSeries.m_labelStyle.m_rectText;
									barSeries.m_labelStyle.m_rectText = lmtgt(barSeries.m_aValues[iDataPointIndex].Text, fontFont);

									BatchTextDrawItem batchTextDrawItem = new BatchTextDrawItem(barSeries, null, barSeries.m_aValues[iDataPointIndex].Text, new ElvaRo.RenderingDefinitions.PointFloat(iTextX, fTextY), fontFont, barSeries.m_labelStyle.m_color, (ElvaRo.RenderingDefinitions.Alignment)enumAlignmentH, (ElvaRo.RenderingDefinitions.Alignment)enumAlignmentV, barSeries.m_labelStyle.m_dAngle, ref barSeries.m_labelStyle.m_rectText);
									batchTextDrawItem.m_rectFTextMeasured = lmtgt(barSeries.m_aValues[iDataPointIndex].Text, fontFont);

									ElvaRo.RenderingDefinitions.PointFloat ptfCenterPoint = ibimb(batchTextDrawItem, lmtgt);
									// The label rectangle is the unrotated text size centered on
									// the point from ibimb. It is tested against fLeft/fRight
									// horizontally but against 0 and lmtcs vertically. Example: a
									// top at 500 with lmtcs 480 is skipped.
									RectangleRD rectTextActual = new RectangleRD(ptfCenterPoint.X - rectTextReal.Width / 2, ptfCenterPoint.Y - rectTextReal.Height / 2, rectTextReal.Width, rectTextReal.Height);
									if (!((rectTextActual.Right < fLeft) || (fRight < rectTextActual.Left) || (rectTextActual.Bottom < 0) || (lmtcs < rectTextActual.Top)))
									{
										// In stacked modes the series, label rectangle, saved clip
										// and flag are queued. Otherwise the label background is
										// drawn now, clipped to its own rectangle, or to that
										// rectangle's overlap with the segment band.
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
													ElvaRo.RenderingDefinitions.RectangleRD rectSegment = new RectangleRD(fRect.Left, fGraphSegmentTopLocal, fRect.Width, fGraphSegmentHeightLocal);
													rectSegment.Intersect(rectTextActual);
													rectTextClip = rectSegment;
												}
											}

											lmtlq.dycla(rectTextClip);

											DrawRectFillRotatedBorderedGDI(rectTextActual, new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), barSeries.m_labelStyle.m_fill, !barSeries.m_labelStyle.m_bOutside, m_viewXY.natrc, barSeries.m_labelStyle.m_dAngle, ChartExtensions.ToBorderKind(barSeries.m_labelStyle.m_border.m_style), (float)barSeries.m_labelStyle.m_border.m_dWidth, barSeries.m_labelStyle.m_border.m_color1, barSeries.m_labelStyle.m_border.m_color2);
											#endregion
										}


										// Shadow text items go into the batch before the label
										// itself, so dyckv receives them first.
										if (barSeries.m_labelStyle.m_shadow != null)
										{

											batchTextDrawItems.AddRange(barSeries.m_labelStyle.m_shadow.CreateShadowStackItems(batchTextDrawItem));
										}

										batchTextDrawItems.Add(batchTextDrawItem);
										

										// Added under the same condition as the four queued lists
										// above, so index i refers to the same label in all five.
										if (bIsStackingStacked)
										{
											delayedTextInsideBarSShadow.Add(batchTextDrawItems);
										}
										else
										{
											// Immediate text clips to lmtlu for outside labels and
											// to fRect for inside ones. Segment limiting in
											// Stacked or Segmented layout overrides both with the
											// band.
											RectangleRD rectStringClip = barSeries.m_labelStyle.m_bOutside ? lmtlu : fRect;
											if (barSeries.m_bLimitYToStackSegment)
											{
												if ((enumYAxesLayout == YAxesLayout.Stacked) || (enumYAxesLayout == YAxesLayout.Segmented))
												{
													ElvaRo.RenderingDefinitions.RectangleRD rectSegment = new RectangleRD(fRect.Left, fGraphSegmentTopLocal, fRect.Width, fGraphSegmentHeightLocal);
													rectSegment.Intersect(fRect);
													rectStringClip = rectSegment;
												}
											}

											lmtlq.dycla(rectStringClip);

											lmtlq.dyckv(batchTextDrawItems);
										}
									}

									barSeries.m_labelStyle.m_rectText = rectTextOld;

									if (bDrawTextInsideBarRectangleLocal)
									{
										lmtlq.dycla(rectTextClipSaved);
									}
									#endregion
								}
							}
						}
					}

					lmtlq.dycla(rectSaved);

					// Draw data is released per series once its labels are done. The deferred pass
					// uses only the queued rectangles and text items.
					barSeries.FreeDrawData(false);
				}

				// Queued labels are drawn after every series' bars, so their backgrounds and texts
				// lie above all bars of this y-axis.
				if (0 < delayedCustomRenderingSStacked.Count)
				{
					Int32 iCount2 = delayedCustomRenderingSStacked.Count;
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
						   
							drawDataClipAreas = MakeClipAreasDrawDataGdi(barSeriesStacked, xAxis.m_dMinimum, xAxis.m_dMaximum, fGraphSegmentTopLocal, fGraphSegmentHeightLocal);

							lmtlq.dyckd();
							
							// Unlike the earlier passes, the stencil here starts from
							// m_ddFillChartStencilGDI rather than the plot clip draw data.
							lmtlq.dycka(m_ddFillChartStencilGDI);
							lmtlq.dyckf(drawDataClipAreas);
							lmtlq.dycke();

						}

						RectangleRD rectTextClipStacked = rectTextActualStacked;
						if (barSeriesStacked.m_bLimitYToStackSegment)
						{
							if ((enumYAxesLayout == YAxesLayout.Stacked) || (enumYAxesLayout == YAxesLayout.Segmented))
							{
								ElvaRo.RenderingDefinitions.RectangleRD rectSegment = new RectangleRD(fRect.Left, fGraphSegmentTopLocal, fRect.Width, fGraphSegmentHeightLocal);
								rectSegment.Intersect(rectTextActualStacked);
								rectTextClipStacked = rectSegment;
							}
						}

						lmtlq.dycla(rectTextClipStacked);
	
						// The clip-area draw data is disposed right after the stencil is set up.
						// The dyckg pairing still runs at the end of the iteration.
						ElvaRo.RenderingEngine.DrawData.Dispose(drawDataClipAreas);
						DrawRectFillRotatedBorderedGDI(rectTextActualStacked, new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), barSeriesStacked.m_labelStyle.m_fill, !barSeriesStacked.m_labelStyle.m_bOutside, m_viewXY.natrc, barSeriesStacked.m_labelStyle.m_dAngle, ChartExtensions.ToBorderKind(barSeriesStacked.m_labelStyle.m_border.m_style), (float)barSeriesStacked.m_labelStyle.m_border.m_dWidth, barSeriesStacked.m_labelStyle.m_border.m_color1, barSeriesStacked.m_labelStyle.m_border.m_color2);

						// Deferred text always starts from fRect, with no lmtlu choice for outside
						// labels, narrowed only by segment limiting.
						RectangleRD rectStringClipStacked = fRect;
						if (barSeriesStacked.m_bLimitYToStackSegment)
						{
							if ((enumYAxesLayout == YAxesLayout.Stacked) || (enumYAxesLayout == YAxesLayout.Segmented))
							{
								ElvaRo.RenderingDefinitions.RectangleRD rectSegment = new RectangleRD(fRect.Left, fGraphSegmentTopLocal, fRect.Width, fGraphSegmentHeightLocal);
								rectSegment.Intersect(fRect);
								rectStringClipStacked = rectSegment;
							}
						}

						lmtlq.dycla(rectStringClipStacked);

						lmtlq.dyckv(batchTextDrawItemsStacked);

						// Only stack-segment labels have a saved rectangle to restore.
						if (bDrawTextInsideBarRectangleStacked)
						{
							lmtlq.dycla(rectSavedStacked);
						}

						if (bClipAreasExist)
						{
							lmtlq.dyckg();
						}

						#endregion
					}
				}
			}
		}

		/// <summary>
		/// Draws each rectangle with the fill at the same index, so fills needs at least as many
		/// items as betRects. The clip bound is the current rotation rectangle.
		/// </summary>
		// DrawRectListColorFilledGDI (DrawBarSeriesHorizontalGdi and RenderBarSeries call it; the angle is matchInd, the clip flag matchOutside, and
		// BorderType.Inner is borderType's default).
		private void DrawStacks(List<RectangleRD> betRects, List<Fill> fills, int matchInd, float borderWidth, ColorRD borderColor, bool matchOutside, 
			BorderType borderType = BorderType.Inner)
		{
			// Every rectangle uses the same clip bound, read once before the loop, and the same
			// 0.5 pixel offset.
			int nRects = betRects.Count;

			RectangleRD oldClip = lmtlq.dyckz();
			ElvaRo.RenderingDefinitions.PointFloat ptfOffsetAll = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);

			for (int i = 0; i < nRects; i++)
			{
				RectangleRD rect = betRects[i];
				// The List indexer throws ArgumentOutOfRangeException if fills has fewer items
				// than betRects, which is why the fill pass pads fbhiz first.
				Fill fill = fills[i];

				DrawRectFillRotatedBorderedGDI(rect, ptfOffsetAll, fill, matchOutside, oldClip, matchInd, ChartExtensions.ToBorderKind(borderType), borderWidth, borderColor, borderColor);
			}
		}

		#endregion
	}
}
