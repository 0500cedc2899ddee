/*
 * Builds the cached draw data for a high-low series on one sweep page of the XY view: the area
 * fill, the high and low lines, and the point shapes. DoComposeHighLowSeriesDD first checks the
 * owner and axes and lets event handlers cancel rendering. It rebuilds draw data only when points
 * changed or the x-axis is scrolling, and otherwise only computes a pixel shift for the data
 * already built. New data comes from the series' PointsToColumns and PointsToCoords and is turned
 * into renderer objects through m_rd. Page 0 stores results in per-page containers, while other
 * pages append to flat lists; fields on the series carry coordinates and shift values from one
 * call to the next. PersistentLayerUpdateBegin saves and empties the renderer clip rectangle
 * before starting a persistent layer update.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;

using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.BindableCharting
{
	public sealed partial class LightningChart
	{
		#region private-method

		/// <summary>
		/// Composes draw data for one series and one sweep page; nSweepPageIndex 0 writes into the
		/// per-page containers indexed by the active page, and any other value appends to the
		/// page-1 lists.
		/// </summary>
		void
		DoComposeHighLowSeriesDD(HighLowSeriesBase hls, int nSweepPageIndex, 
			double dMinVisibleX, double dMaxVisibleX, double dFirstValueToDraw, 
			int iNumOfPagesToDraw)
		{
			// could be that series is not yet appended to chart. Normally
			// we should not come here without owner, though.
			if (!hls.OwnerAndChartValidAndAxesNotNull(m_viewXY))
			{
				// Attaches the series to this view so that the axis checks below have an owner to
				// work with.
				hls.SetSubNodeOwners(m_viewXY);
			}

			// Invalid x- or y-axis assignments are reported as a ChartException with its last
			// argument false, rather than being skipped silently.
			if (!m_viewXY.CheckAndUpdateSeriesXAxis(hls))
			{
				throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid x-axis or index for highlow series in when making draw data.", false);
			}
			if (!m_viewXY.CheckAndUpdateSeriesYAxis(hls))
			{
				throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid y-axis or index for highlow series in when making draw data.", false);
			}

			// some precalculated cache values
			int iAxisYIndex = -1;
			// IndexOf yields -1 when the series' y-axis is not in the view's list, and the early
			// return below then skips the series.
			if (m_viewXY.m_listYAxes != null)
				iAxisYIndex = m_viewXY.m_listYAxes.IndexOf(hls.m_axisY);

			// Without an axis layout object the layout is treated as Layered.
			YAxesLayout enumCurrentLayout = YAxesLayout.Layered;			

			if (m_viewXY.m_axisLayout != null)
			{
				enumCurrentLayout = m_viewXY.m_axisLayout.m_YAxesLayout;		
			}

			// In Layered layout every series is handled as if on the first y-axis, so a -1 from
			// IndexOf is overridden and the series is still drawn.
			if (enumCurrentLayout == YAxesLayout.Layered)
			{
				iAxisYIndex = 0;
			}

			if (iAxisYIndex < 0)
				return;

			bool		bAALine1				= hls.m_bAntialias;
			LineAntialias enumAALine2			= hls.m_lineStyle.m_enumAntiAliasing;

			LineAntialias enumAALine3 = default(LineAntialias);
			if (hls.m_lineStyleLow != null)
				enumAALine3 = hls.m_lineStyleLow.m_enumAntiAliasing;


			AxisX			axisx	= hls.m_axisX;
			AxisY			axisy	= hls.m_axisY;

			if (axisx == null)
			{
				// When no x-axis object is attached yet, one is taken from the view's list by
				// index and cached on the series; an index at or beyond the list count leaves it
				// null and the method returns.
				if (hls.m_iAssignXAxisIndex < (m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0))
				{
					axisx = hls.m_axisX = m_viewXY.m_listXAxes[hls.m_iAssignXAxisIndex];
				}
			}
			if (axisx == null || axisy == null)
				return;


			// The flag is cleared first so a cancel from a previous render pass does not carry
			// over; handlers receive it by reference and may set it to true to skip this series.
			hls.m_bCancelRendering = false;
			hls.RaiseBeforeSeriesRenderingEvent(ref hls.m_bCancelRendering);
			if (hls.m_bCancelRendering)
				return;

			bool		bNoRecalcPossible		= false;
			bool		bInverseY				= false;
			bool		bScrollRecalcNeeded		= false;
						
			// Passed to the area stencil builder so fills follow a reversed x-axis.
			bool		bInverseX				= hls.m_axisX.m_bReversed;

			//extra precalculations
			bool bOverlappingEnabledScaleBreaks  = axisx.HasOverlappingEnabledScaleBreaks(nSweepPageIndex);
			// With overlapping enabled scale breaks on page 0 and a valid visible range index, the
			// cached data cannot be reused, so the points-changed flag is forced on to make the
			// update branch below run.
			if (bOverlappingEnabledScaleBreaks && 
				axisx.m_listScaleBreaks != null && 0 < axisx.m_listScaleBreaks.Count && 
				nSweepPageIndex == 0 && 0 <= axisx.m_iVisibleRangeIndex0)
			{
				hls.m_aHasPointsChangedSinceLastDrawdataUpdate[nSweepPageIndex] = true;
			}

			// Changed points route to the update branch through one of two flags:
			// bNoRecalcPossible on page 0 and bInverseY on any other page.
			if (hls.m_aHasPointsChangedSinceLastDrawdataUpdate[nSweepPageIndex])
			{
				// sweeping cannot recalc line 
				if (nSweepPageIndex == 0)
				{
					bNoRecalcPossible = true;
				}
				else
				{
					bInverseY = true;
				}
			}

			// scrolling keeps changing scale so recalc must be always done
			if ((hls.m_iLinePreviousUpdateLastSampleIndex < hls.m_iActualPointCount - 1 && axisx.m_bScrollingNow)
				|| (hls.m_dLineXAxisMaxPreviousRound != dMaxVisibleX && axisx.m_bScrollingNow))
			{
				// While the axis scrolls, new samples past the last processed index or a moved
				// visible maximum force a full rebuild; bScrollRecalcNeeded also lets each column
				// through the update test inside the loop.
				bNoRecalcPossible = true;

				bScrollRecalcNeeded = true;
			}

			// fShiftX is the pixel offset stored at the end for old data; bOldX records that the
			// line path already computed it, so the points path does not compute it again.
			float fShiftX = 0;
			bool  bOldX = false;
			// The stored shift value from the previous call is passed to PointsToColumns and
			// PointsToCoords.
			float fOldShiftX = hls.m_fScrollModeShiftError;

			bool bScrollingProceeded = false;

			// ************************************
			// Update high amd low-lines data.
			if (bNoRecalcPossible || bInverseY)
			{
				int iPageIndex = hls.GetActivePageIndex();
				
				// sets how many pages at the beginning are not drawn
				int iPageIndexRecalcsStart = 1; // line begins on second page
				// Recalculation starts at 1 here by default, and becomes 2 only for page 1 when it
				// has no area data yet.
				if (nSweepPageIndex == 0 && (hls.m_ddAreaList0[iPageIndex].ListDrawData.Count == 0) && !hls.m_bContinuousOverScaleBreak)
				{
					iPageIndexRecalcsStart = 1;
				}
				else if (nSweepPageIndex == 1 && (hls.m_ddAreaList1.Count == 0))
				{
					iPageIndexRecalcsStart = 2;
				}

				// These values are captured before PointsToColumns, because the call may advance
				// the series' previous-update fields; the copies serve the shift calculation and
				// the restore when nothing is drawn.
				double dLinePreviousUpdateLastPointXRestore = hls.m_dLinePreviousUpdateLastPointX;
				float fLinePreviousUpdateCoordXRestore = hls.m_fLinePreviousUpdateCoordX;
				int iLineVisibleFrom = hls.m_iLinePreviousUpdateLastSampleIndex;
				bool bLinePositionActuallyPassed = false;
								
				// create area and line columns
				List<HighLowSeriesBase.DrawColumnContainer> columns = hls.PointsToColumns(dMinVisibleX, dMaxVisibleX, m_iClientSizeW,
					m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, nSweepPageIndex, dFirstValueToDraw, iPageIndexRecalcsStart, fOldShiftX);
				// True only when PointsToColumns moved the last processed sample index, meaning
				// new columns were actually produced.
				bLinePositionActuallyPassed = iLineVisibleFrom != hls.m_iLinePreviousUpdateLastSampleIndex;

				// add breaks to area and lines
				bool dataBreakingEnabled = hls.IsDataBreakingEnabled();
				// double.MinValue marks that no previous point exists. Example: a previous last
				// point drawn at 500 px that now maps to 480 px gives a shift of -20.
				if (axisx.m_bScrollingNow
					&& dLinePreviousUpdateLastPointXRestore != double.MinValue)
				{
						fShiftX = axisx.ValueToCoordNonDPI(dLinePreviousUpdateLastPointXRestore, false, null)
							- fLinePreviousUpdateCoordXRestore;

					// With pixel rounding enabled, the shift is passed through
					// AdjustShiftToIntegerAndStoreShiftError before it is used.
					if (hls.m_bScrollModeShiftPixelRounding)
					{
						fShiftX = AdjustShiftToIntegerAndStoreShiftError(hls, fShiftX);
					}

					bOldX = true;
				}

				// loop through columns (normally just one, but several when breaks are used)
				if (columns != null && 0 < columns.Count)
				{
					// Each container carries its own column set and a StartAfterBreak flag, and
					// every container is processed the same way.
					for (int iColumnIndex = 0; iColumnIndex < columns.Count; iColumnIndex++)
					{
						var drawcolumns = columns[iColumnIndex].Columns;

						// Calculate where coordinate begins for area series, there is not a simple general rule 
						int nAreaLandmarksFirst = 0;
						// The landmark count, 0 or 1, is passed as the last argument to each
						// MakeLineDrawData call for this column.
						if (columns[iColumnIndex].StartAfterBreak)
						{
							// not necessary to include when starting after break
							nAreaLandmarksFirst = 0;
						}
						else if (0 < hls.m_iLinePreviousUpdateLastSampleIndex && !bOverlappingEnabledScaleBreaks)
						{
							// there are some landmarks about first signal sample point
							nAreaLandmarksFirst = 1;
						}

						// New draw data is built only when samples advanced, a scroll forced a
						// rebuild, or NaN points were added while data breaking is enabled;
						// otherwise existing data is kept.
						if (bLinePositionActuallyPassed || bScrollRecalcNeeded || (dataBreakingEnabled && hls.m_bAddedNaNPoints))
						{
							// Area                  
							if (drawcolumns != null)
							{
									// Fills both temporaries by reference: the normal area and the
									// reversed area drawn with m_fillReverse's color; the stencil
									// fill is requested when the series asks for it or a limit is
									// exceeded.
									m_rd.MakeHighLowAreaStencilDrawData(ref hls.m_ddAreaTemp, 
										drawcolumns, hls.m_fDeceedCoordinate, hls.m_fExceedCoordinate, 
										bInverseX, hls.m_bUseStencilFill || hls.m_bLimitExceeded, hls.m_fill.m_color, hls.m_fillReverse.m_color, 
										ref hls.m_ddReversedTemp); 

								// Add data to area series
								if (nSweepPageIndex == 0)
								{
									// Page 0 adds into the container of the active page without a
									// null check, while the page-1 branch skips null results.
									hls.m_ddAreaList0[iPageIndex].AddDrawData(hls.m_ddAreaTemp);
									hls.m_ddAreaList0Reversed[iPageIndex].AddDrawData(hls.m_ddReversedTemp);
								}
								else
								{
									if (hls.m_ddAreaTemp != null)
										hls.m_ddAreaList1.Add(hls.m_ddAreaTemp);
									if (hls.m_ddReversedTemp != null)
										hls.m_ddAreaList1Reversed.Add(hls.m_ddReversedTemp); 
								}

								// The temporaries are cleared after being handed to the lists so
								// the next column or call does not reuse them.
								hls.m_ddAreaTemp = null;
								hls.m_ddReversedTemp = null;

								// Lines
								if (hls.m_bLineVisible || hls.m_bLineVisibleLow)
								{
									// Indicate whether the line is visible.
									bool bLowVisibleShiftX = hls.m_bLineVisibleLow;
									// These visibility flags tell MakeLineDrawData which of the
									// two lines to produce.
									bool bHighVisibleShiftX = hls.m_bLineVisible;

									// A highlighted series is drawn with temporary copies of its
									// line styles, each 2 units wider and with its color blended
									// toward a highlight color.
									if (hls.IsHighlighted())
									{
										// highlighted
										hls.m_bIsDrawnHighlighted = true;
										LineStyle lsHighLowHigh;
										LineStyle lsHighLowLow = null;

										// style from high
										lsHighLowHigh = new LineStyle(null);
										lsHighLowHigh.m_dWidth = hls.m_lineStyle.m_dWidth + 2;
										lsHighLowHigh.m_enumPattern = hls.m_lineStyle.m_enumPattern;
										lsHighLowHigh.m_iPatternScale = hls.m_lineStyle.m_iPatternScale;
										lsHighLowHigh.m_enumJointMitering = hls.m_lineStyle.m_enumJointMitering;
										lsHighLowHigh.m_enumAntiAliasing = hls.m_lineStyle.m_enumAntiAliasing;

										if (hls.m_lineStyleLow != null)
										{
											//style from low
											lsHighLowLow = new LineStyle(null);
											lsHighLowLow.m_dWidth = hls.m_lineStyleLow.m_dWidth + 2;
											lsHighLowLow.m_enumPattern = hls.m_lineStyleLow.m_enumPattern;
											lsHighLowLow.m_iPatternScale = hls.m_lineStyleLow.m_iPatternScale;
											lsHighLowLow.m_enumJointMitering = hls.m_lineStyleLow.m_enumJointMitering;
											lsHighLowLow.m_enumAntiAliasing = hls.m_lineStyleLow.m_enumAntiAliasing;
										}

										// Blink uses the chart's blink gradient color and counts
										// an active effect; any other highlight mode blends 50
										// toward the default highlight gradient.
										if (hls.m_mouseHighlight == Highlight.Blink)
										{
											m_iActiveEffectCount++;
											lsHighLowHigh.m_color = hls.m_lineStyle.m_color.CalculateGradient(m_colorBlinkGradient, 50);
											if (lsHighLowLow != null)
											{
												lsHighLowLow.m_color = hls.m_lineStyleLow.m_color.CalculateGradient(m_colorBlinkGradient, 50);
											}
										}
										else
										{
											lsHighLowHigh.m_color = hls.m_lineStyle.m_color.CalculateGradient(DefaultColors.SimpleHighlightGradient.ToColorRD(), 50);
											if (lsHighLowLow !=null)
											{
												lsHighLowLow.m_color = hls.m_lineStyleLow.m_color.CalculateGradient(DefaultColors.SimpleHighlightGradient.ToColorRD(), 50);
											}
										}

										// The returned list holds the low line at index 0 and the
										// high line at index 1, matching where they are stored
										// below.
										List< DrawData > ddListLowHigh = null;
										if (lsHighLowLow != null)
										{
											ddListLowHigh = m_rd.MakeLineDrawData(drawcolumns, bLowVisibleShiftX, bHighVisibleShiftX,
												dataBreakingEnabled,
												(float) lsHighLowLow.m_dWidth, ((LinePattern) lsHighLowLow.m_enumPattern).ToRenderingType(), lsHighLowLow.m_iPatternScale,
												((LineAntialias) lsHighLowLow.m_enumAntiAliasing).ToRenderingType(), lsHighLowLow.m_enumJointMitering, lsHighLowLow.m_color.ToArgb(),
												(float) lsHighLowHigh.m_dWidth, ((LinePattern) lsHighLowHigh.m_enumPattern).ToRenderingType(), lsHighLowHigh.m_iPatternScale,
												((LineAntialias) lsHighLowHigh.m_enumAntiAliasing).ToRenderingType(), lsHighLowHigh.m_enumJointMitering, lsHighLowHigh.m_color.ToArgb(), nAreaLandmarksFirst);
										}
										else
										{
											// just one line in this (low line is similar to high)
											ddListLowHigh = m_rd.MakeLineDrawData(drawcolumns, false, bHighVisibleShiftX,
												dataBreakingEnabled,
												1.0f, LinePattern.Solid.ToRenderingType(), 1,
												LineAntialias.None.ToRenderingType(), LineJointMitering.Mitered, 0,
												(float) lsHighLowHigh.m_dWidth, ((LinePattern) lsHighLowHigh.m_enumPattern).ToRenderingType(), lsHighLowHigh.m_iPatternScale,
												((LineAntialias) lsHighLowHigh.m_enumAntiAliasing).ToRenderingType(), lsHighLowHigh.m_enumJointMitering, lsHighLowHigh.m_color.ToArgb(), nAreaLandmarksFirst);
										}

										// The temporary highlight styles are disposed as soon as
										// their values have been passed to MakeLineDrawData.
										if (lsHighLowHigh != null)
											lsHighLowHigh.Dispose();

										if (lsHighLowLow != null)
											lsHighLowLow.Dispose();

										// Either entry may be null, for example when that line is
										// not visible, and null entries are skipped.
										if (nSweepPageIndex == 0)
										{
											if (ddListLowHigh[0] != null)
												hls.m_ddLineListLow0[iPageIndex].AddDrawData(ddListLowHigh[0]);
											if (ddListLowHigh[1] != null)
												hls.m_ddLineListHigh0[iPageIndex].AddDrawData(ddListLowHigh[1]);
										}
										else
										{
											if (ddListLowHigh[0] != null)
												hls.m_ddLineListLow1.Add(ddListLowHigh[0]);
											if (ddListLowHigh[1] != null)
												hls.m_ddLineListHigh1.Add(ddListLowHigh[1]);
										}
									}
									else
									{
										// Do not highlight
										hls.m_bIsDrawnHighlighted = false;
										// The non-highlighted path calls MakeLineDrawData the same
										// way but uses the series' own line styles unchanged.
										List< DrawData > ddListLowHigh = null;
										if (hls.m_lineStyleLow != null)
										{
											ddListLowHigh = m_rd.MakeLineDrawData(drawcolumns, bLowVisibleShiftX, bHighVisibleShiftX,
												dataBreakingEnabled,
												(float) hls.m_lineStyleLow.m_dWidth, ((LinePattern) hls.m_lineStyleLow.m_enumPattern).ToRenderingType(), hls.m_lineStyleLow.m_iPatternScale,
												((LineAntialias) hls.m_lineStyleLow.m_enumAntiAliasing).ToRenderingType(), hls.m_lineStyleLow.m_enumJointMitering, hls.m_lineStyleLow.m_color.ToArgb(),
												(float) hls.m_lineStyle.m_dWidth, ((LinePattern) hls.m_lineStyle.m_enumPattern).ToRenderingType(), hls.m_lineStyle.m_iPatternScale,
												((LineAntialias) hls.m_lineStyle.m_enumAntiAliasing).ToRenderingType(), hls.m_lineStyle.m_enumJointMitering, hls.m_lineStyle.m_color.ToArgb(), nAreaLandmarksFirst);
										}
										else
										{
											ddListLowHigh = m_rd.MakeLineDrawData(drawcolumns, false, bHighVisibleShiftX,
												dataBreakingEnabled,
												1.0f, LinePattern.Solid.ToRenderingType(), 1,
												LineAntialias.None.ToRenderingType(), LineJointMitering.Mitered, 0,
												(float) hls.m_lineStyle.m_dWidth, ((LinePattern) hls.m_lineStyle.m_enumPattern).ToRenderingType(), hls.m_lineStyle.m_iPatternScale,
												((LineAntialias) hls.m_lineStyle.m_enumAntiAliasing).ToRenderingType(), hls.m_lineStyle.m_enumJointMitering, hls.m_lineStyle.m_color.ToArgb(), nAreaLandmarksFirst);
										}

										// Add data to series
										if (nSweepPageIndex == 0)
										{
											if (ddListLowHigh[0] != null)
												hls.m_ddLineListLow0[iPageIndex].AddDrawData(ddListLowHigh[0]);
											if (ddListLowHigh[1] != null)
												hls.m_ddLineListHigh0[iPageIndex].AddDrawData(ddListLowHigh[1]);
										}
										else
										{
											if (ddListLowHigh[0] != null)
												hls.m_ddLineListLow1.Add(ddListLowHigh[0]);
											if (ddListLowHigh[1] != null)
												hls.m_ddLineListHigh1.Add(ddListLowHigh[1]);
										}
									} // Non-highlighted line data
								} // Visible line data
							} // Draw column not null
						}
						else
						{
							// updated nothing
							if (axisx.m_bScrollingNow)
							{
								// When nothing was drawn during a scroll, the previous-update
								// coordinate is put back to its value before PointsToColumns, so
								// the next shift is measured from the last data actually built.
								hls.m_fLinePreviousUpdateCoordX = fLinePreviousUpdateCoordXRestore;
							}
						}
					} // end of columns loop

					// ************************
					// draw points as shapes      
					if ((hls.m_bPointsVisibleHigh || hls.m_bPointsVisibleLow) && 
						(hls.m_pointStyleHigh != null || hls.m_pointStyleLow != null))
					{
						// value restore
						double dPointsPreviousUpdateLastPointXRestore = hls.m_dPointsPreviousUpdateLastPointX;
						// Point shapes keep a separate set of previous-update fields, captured
						// here before PointsToCoords may change them.
						float fPointsPreviousUpdateCoordXRestore = hls.m_fPointsPreviousUpdateCoordX;
						int iPointsPreviousUpdateLastSampleIndexRestore = hls.m_iPointsPreviousUpdateLastSampleIndex;

						int nPageIndexStartForRecalcs = 0;
						if (nSweepPageIndex == 0)
						{
							// Page 0 always starts point recalculation at 0; only page 1 with an
							// empty point list starts at 1.
							if (0 < hls.m_ddPointsList0.Count && hls.m_ddPointsList0[iPageIndex].ListDrawData.Count == 0)
							{
								nPageIndexStartForRecalcs = 0;
							}
						}
						else if (hls.m_ddPointsList1.Count == 0)
						{
							nPageIndexStartForRecalcs = 1;
						}

						PointFloat[] paLowHighPositions = null;

						int[] aiHighShapeColors = null;
						// Returns the high point coordinates and also fills the low positions and
						// the per-point colors through out parameters.
						var arrayOfCoordinates = hls.PointsToCoords(dMinVisibleX, dMaxVisibleX, 
							m_iClientSizeW, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, 
							nSweepPageIndex, dFirstValueToDraw, nPageIndexStartForRecalcs, out paLowHighPositions, fOldShiftX, out aiHighShapeColors);
						bool bPointsPositionActuallyChanged = !(hls.m_iPointsPreviousUpdateLastSampleIndex == iPointsPreviousUpdateLastSampleIndexRestore);
						
						if (bPointsPositionActuallyChanged || hls.m_bAddedNaNPoints)
						{
							// The points path computes its own shift only in Scrolling mode, and
							// only when the line path has not already done so.
							if (axisx.m_bScrollingNow && dLinePreviousUpdateLastPointXRestore != double.MinValue
								&& !bOldX && axisx.m_enumScrollMode == XAxisScrollMode.Scrolling)
							{
								fShiftX = axisx.ValueToCoordNonDPI(dPointsPreviousUpdateLastPointXRestore, false, null)
									- fPointsPreviousUpdateCoordXRestore;
								if (hls.m_bScrollModeShiftPixelRounding)
								{
									fShiftX = AdjustShiftToIntegerAndStoreShiftError(hls, fShiftX);
								}
							}

							// Make shapes
							if (arrayOfCoordinates != null)
							{
								if (hls.m_bPointsVisibleHigh && hls.m_pointStyleHigh != null && 
									hls.m_pointStyleHigh.m_enumShape == Shape.Bitmap)
								{
									// A bitmap shape texture is created on demand when its handle
									// is negative or the renderer reports it disposed, and the
									// handle is stored on the style for later reuse.
									if (hls.m_pointStyleHigh.m_texture < 0 
										|| m_rd.IsTextureDisposed(hls.m_pointStyleHigh.m_texture))
									{
										hls.m_pointStyleHigh.m_texture = m_rd.CreateTexture(hls.m_pointStyleHigh.m_bitmapData, 
											hls.m_pointStyleHigh.m_iBitmapAlphaLevel);
									}
								}
								if (hls.m_bPointsVisibleLow && hls.m_pointStyleLow != null && 
									hls.m_pointStyleLow.m_enumShape == Shape.Bitmap)
								{
									if (hls.m_pointStyleLow.m_texture < 0 
										|| m_rd.IsTextureDisposed(hls.m_pointStyleLow.m_texture))
									{
										hls.m_pointStyleLow.m_texture = m_rd.CreateTexture(hls.m_pointStyleLow.m_bitmapData,
											hls.m_pointStyleLow.m_iBitmapAlphaLevel);
									}
								}

								// Make shapes for high-low series
								PointColoringTarget enumSeriesColoredPointType = PointColoringTarget.Off;
								// The coloring target is read through the series'
								// IPerPointColoredSeries interface and controls per-point colors
								// in every shape call below.
								if (ReferenceEquals(hls,null) == false)
								{
									enumSeriesColoredPointType = ((IPerPointColoredSeries)hls).PointColoringTaget;
								}

								// Default
								PointShapeStyle pssLow = hls.m_bPointsVisibleLow ? (hls is AreaSeries ? null : hls.m_pointStyleLow) : null;
								PointShapeStyle pssHigh = hls.m_bPointsVisibleHigh ? hls.m_pointStyleHigh : null;

								if (hls.IsHighlighted())
								{
									// Highlighted
									hls.m_bIsDrawnHighlighted = true;

									int iHighlightColorRD = DefaultColors.SimpleHighlightGradient.ToArgb();

									//Blink effect
									if (hls.m_mouseHighlight == Highlight.Blink)
									{
										m_iActiveEffectCount++;
										iHighlightColorRD = m_colorBlinkGradient.ToArgb();
									}

									PointShapeStyle pssHighPointsHighlighted  = null;
									int[] aiHighShapeColorsHighlighted  = null;
									if (pssHigh != null)
									{
										// Change point colors if necessary
										pssHighPointsHighlighted = new PointShapeStyle(null,
											pssHigh.m_enumShape,
											pssHigh.m_color1.CalculateGradient((ColorRD)iHighlightColorRD, 50).ToPlatColor(),
											pssHigh.m_color2.CalculateGradient((ColorRD)iHighlightColorRD, 50).ToPlatColor(),
											pssHigh.m_color3.CalculateGradient((ColorRD)iHighlightColorRD, 50).ToPlatColor(),
											pssHigh.BorderColor,
											pssHigh.m_dWidth + 2,
											pssHigh.m_dHeight + 2,
											pssHigh.m_dBorderWidth,
											pssHigh.m_dAngle,
											pssHigh.m_dBodyThickness,
											pssHigh.m_enumGradientFill,
											pssHigh.m_enumLinearGradientDirection,
											null);
												
										// Color array (null if unnecessary)
										aiHighShapeColorsHighlighted = aiHighShapeColors;

										if (enumSeriesColoredPointType != PointColoringTarget.Off)
										{
											int iColorTo = iHighlightColorRD;
											// Arrays longer than 100000 entries are blended with
											// Parallel.For; shorter ones use a plain loop.
											if (100000 < aiHighShapeColors.Length) 
											{
												Parallel.For(0, aiHighShapeColors.Length, SM.DefaultParallelOptions, delegate(int i)
												{
												aiHighShapeColorsHighlighted[i] = aiHighShapeColorsHighlighted[i].CalculateGradientColor(iColorTo, 50);
												});
											}
											else
											{
												for (int i = 0; i < aiHighShapeColors.Length; i++)
												{
													aiHighShapeColorsHighlighted[i] = aiHighShapeColorsHighlighted[i].CalculateGradientColor(iColorTo, 50);
												}
											}
										}
										
										// The copy shares pssHigh's texture handle and is disposed
										// at the end of this block, so this flag is turned off on
										// it.
										pssHighPointsHighlighted.m_bAllowTextureDispose = false;
										// Render type Bitmap additions
										pssHighPointsHighlighted.m_bitmapImage = pssHigh.m_bitmapImage;
										pssHighPointsHighlighted.m_iBitmapImageWidth = pssHigh.m_iBitmapImageWidth;
										pssHighPointsHighlighted.m_iBitmapImageHeight = pssHigh.m_iBitmapImageHeight;
										pssHighPointsHighlighted.m_texture = pssHigh.m_texture;
										pssHighPointsHighlighted.m_colorBitmapImageTint = 
											pssHigh.m_colorBitmapImageTint.CalculateGradient((ColorRD)iHighlightColorRD, 50);
									}

									// Change point colors if necessary
									int[] aiLowShapeColorsHighlighted = aiHighShapeColors;

									PointShapeStyle pssLowPointsHighlighted = null;
									if (pssLow != null)
									{
										// The low copy is built the same way, with its numeric
										// sizes cast to float.
										pssLowPointsHighlighted = new PointShapeStyle(null,
											pssLow.m_enumShape,
											pssLow.m_color1.CalculateGradient((ColorRD)iHighlightColorRD, 50).ToPlatColor(),
											pssLow.m_color2.CalculateGradient((ColorRD)iHighlightColorRD, 50).ToPlatColor(),
											pssLow.m_color3.CalculateGradient((ColorRD)iHighlightColorRD, 50).ToPlatColor(),
											pssLow.BorderColor,
											(float)(pssLow.m_dWidth + 2),
											(float)(pssLow.m_dHeight + 2),
											(float)pssLow.m_dBorderWidth,
											(float)pssLow.m_dAngle,
											(float)pssLow.m_dBodyThickness,
											pssLow.m_enumGradientFill,
											pssLow.m_enumLinearGradientDirection,
											null);
											
										if (enumSeriesColoredPointType != PointColoringTarget.Off)
										{
											int iColorTo = iHighlightColorRD;
											if (100000 < aiHighShapeColors.Length) 
											{
												Parallel.For(0, aiHighShapeColors.Length, SM.DefaultParallelOptions, delegate(int i)
												{
													aiLowShapeColorsHighlighted[i] = aiLowShapeColorsHighlighted[i].CalculateGradientColor(iColorTo, 50);
												});
											}
											else
											{
												for (int i = 0; i < aiHighShapeColors.Length; i++)
												{
													aiLowShapeColorsHighlighted[i] = aiLowShapeColorsHighlighted[i].CalculateGradientColor(iColorTo, 50);
												}
											}
										}			
												
										pssLowPointsHighlighted.m_bAllowTextureDispose = false;
										// Render type Bitmap additions
										pssLowPointsHighlighted.m_bitmapImage = pssLow.m_bitmapImage;
										pssLowPointsHighlighted.m_iBitmapImageWidth = pssLow.m_iBitmapImageWidth;
										pssLowPointsHighlighted.m_iBitmapImageHeight = pssLow.m_iBitmapImageHeight;
										pssLowPointsHighlighted.m_texture = pssLow.m_texture;
										pssLowPointsHighlighted.m_colorBitmapImageTint = 
											pssLow.m_colorBitmapImageTint.CalculateGradient((ColorRD)iHighlightColorRD, 50);		
									}

									// Low shapes are placed at paLowHighPositions and high shapes
									// at arrayOfCoordinates, both produced by PointsToCoords.
									if (nSweepPageIndex == 0)
									{
										if (pssLowPointsHighlighted != null)
										{
											DrawData ddShapesLow = null;
											// The fourth argument is true exactly when
											// hls.m_bUserInteraction is false.
											m_rd.MakeShapeListDrawData(ref ddShapesLow,
												paLowHighPositions.ToRenderingType(),
												pssLowPointsHighlighted.ToPointShapeData(),
												hls.m_bUserInteraction == false, false,
												aiLowShapeColorsHighlighted, enumSeriesColoredPointType);

											hls.m_ddPointsListLow0[iPageIndex].AddDrawData(ddShapesLow);
										}

										if (pssHighPointsHighlighted != null)
										{
											DrawData ddShapesHigh = null;
											m_rd.MakeShapeListDrawData(ref ddShapesHigh,
												arrayOfCoordinates.ToRenderingType(),
												pssHighPointsHighlighted.ToPointShapeData(),
												hls.m_bUserInteraction == false, false,
												aiHighShapeColorsHighlighted, enumSeriesColoredPointType);

											hls.m_ddPointsListHigh0[iPageIndex].AddDrawData(ddShapesHigh);
										}
									}
									else
									{
										if (pssLowPointsHighlighted != null)
										{
											DrawData ddShapesLow = null;
											m_rd.MakeShapeListDrawData(ref ddShapesLow,
												paLowHighPositions.ToRenderingType(),
												pssLowPointsHighlighted.ToPointShapeData(),
												hls.m_bUserInteraction == false, false,
												aiLowShapeColorsHighlighted, enumSeriesColoredPointType);

											hls.m_ddPointsListLow1.Add(ddShapesLow);
										}
										if (pssHighPointsHighlighted != null)
										{
											DrawData ddShapesHigh = null;
											m_rd.MakeShapeListDrawData(ref ddShapesHigh,
												arrayOfCoordinates.ToRenderingType(),
												pssHighPointsHighlighted.ToPointShapeData(),
												hls.m_bUserInteraction == false, false,
												aiHighShapeColorsHighlighted, enumSeriesColoredPointType);

											hls.m_ddPointsListHigh1.Add(ddShapesHigh);
										}
									}

									// Both temporary highlighted styles are disposed only after
									// every shape list has been built from them.
									if (pssLowPointsHighlighted != null)
										pssLowPointsHighlighted.Dispose();

									if (pssHighPointsHighlighted != null)
										pssHighPointsHighlighted.Dispose();

								} // highlighted
								else
								{
									// Do not highlight
									hls.m_bIsDrawnHighlighted = false;

									// Without highlighting, the series' own point styles and the
									// unmodified color array are used.
									if (nSweepPageIndex == 0)
									{
										if (pssLow != null)
										{
											DrawData ddShapesLow = null;
											m_rd.MakeShapeListDrawData(ref ddShapesLow,
												paLowHighPositions.ToRenderingType(),
												pssLow.ToPointShapeData(),
												hls.m_bUserInteraction == false, false,
												aiHighShapeColors, enumSeriesColoredPointType);

											hls.m_ddPointsListLow0[iPageIndex].AddDrawData(ddShapesLow);
										}


										if (pssHigh != null)
										{
											DrawData ddShapesHigh = null;
											m_rd.MakeShapeListDrawData(ref ddShapesHigh,
												arrayOfCoordinates.ToRenderingType(), pssHigh.ToPointShapeData(),
												hls.m_bUserInteraction == false, false,
												aiHighShapeColors, enumSeriesColoredPointType);

											hls.m_ddPointsListHigh0[iPageIndex].AddDrawData(ddShapesHigh);
										}
									}
									else
									{
										if (pssLow != null)
										{
											DrawData ddShapesLow = null;
											m_rd.MakeShapeListDrawData(ref ddShapesLow,
												paLowHighPositions.ToRenderingType(), pssLow.ToPointShapeData(),
												hls.m_bUserInteraction == false, false,
												aiHighShapeColors, enumSeriesColoredPointType);

											hls.m_ddPointsListLow1.Add(ddShapesLow);
										}

										if (pssHigh != null)
										{
											DrawData ddShapesHigh = null;
											m_rd.MakeShapeListDrawData(ref ddShapesHigh,
												arrayOfCoordinates.ToRenderingType(), pssHigh.ToPointShapeData(),
												hls.m_bUserInteraction == false, false,
												aiHighShapeColors, enumSeriesColoredPointType);

											hls.m_ddPointsListHigh1.Add(ddShapesHigh);
										}
									}
								}
							} // not null point data
						}
						else
						{
							// updated nothing
							if (axisx.m_bScrollingNow)
							{
								// When no points were redrawn during a scroll, the points
								// coordinate is restored in the same way as the line coordinate.
								hls.m_fPointsPreviousUpdateCoordX = fPointsPreviousUpdateCoordXRestore;
							}
						}
					} // end points
				} // columns not null
			} // update needed for current page
			else
			{
				// When no rebuild is needed and the axis is scrolling, old data is shifted
				// instead. Example: if the previous visible minimum now maps to 30 px and the new
				// minimum to 50 px, fShiftX is -20.
				if (axisx.m_bScrollingNow)
				{
					if (axisx.m_enumScrollMode == XAxisScrollMode.Scrolling)
					{
						fShiftX = axisx.ValueToCoordNonDPI(
							hls.m_stat.VisibleXMin, false, null) -
							axisx.ValueToCoordNonDPI(
							dMinVisibleX, false, null);
						// The stored line coordinate takes the unrounded shift, before any pixel
						// rounding of fShiftX.
						hls.m_fLinePreviousUpdateCoordX += fShiftX;
						if (hls.m_bScrollModeShiftPixelRounding)
						{
							fShiftX = AdjustShiftToIntegerAndStoreShiftError(hls, fShiftX);
						}
					}
					// Marks that this call handled scrolling by shifting existing data; this is
					// saved below as m_bShiftOldData.
					bScrollingProceeded = true;
				}
			}

			//memo
			hls.m_stat.VisibleXMin = dMinVisibleX;
			// The shift from this call is stored for both lines and points, and VisibleXMin above
			// becomes the reference for the next call's shift in the cached-data branch.
			hls.m_bShiftOldData = bScrollingProceeded;
			hls.m_fScrollModeOldShiftX = fShiftX;
			hls.m_fScrollModeOldShiftXPoint = fShiftX;
		} // method end

		#endregion private-method

		/// <summary>
		/// Does nothing unless a renderer exists and the device is available; layer types other
		/// than the two checked below also do nothing.
		/// </summary>
		internal void PersistentLayerUpdateBegin(PersistentSeriesRenderingLayerBase layer)
		{
			if (m_rd != null)
			{
				if (m_deviceState == DeviceState.DeviceAvailable)
				{
					if (m_rd.GetDirectX() == 11)
					{
						// Under DirectX 11 a drawing frame is started before the layer is
						// rendered.
						m_rd.StartDrawingFrame(true);
					}
					// disable immediate rendering for all series during persistent layer rendering
					m_rectOldClipForPersistence = m_rd.GetClipRect();
					m_rd.SetClipRect(RectangleRD.Empty);

					// begin rendering the selected persistent layer
					if (layer is PersistentSeriesRenderingLayer)
						this.DoPersistentLayerUpdateBegin((PersistentSeriesRenderingLayer)layer);
					else if (layer is PersistentSeriesRenderingIntensityLayer)
						this.DoPersistentIntensityLayerUpdateBegin((PersistentSeriesRenderingIntensityLayer)layer);
				}
			}
		}
	}
}
