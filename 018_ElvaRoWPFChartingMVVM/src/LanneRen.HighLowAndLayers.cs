/*
 * Builds renderer draw data for high-low series and runs the begin and end steps of persistent
 * rendering layers. BuildHighLowSeriesDrawData checks the series' axes and decides whether cached
 * data must be rebuilt. When it must, it turns the columns returned by series.mtzzp into area
 * stencil, line and point-shape draw data, stores them in per-page lists (data set 0) or flat
 * lists (other data sets), and records the X shift used for scrolling.
 * mBeginPersistentLayerRendering saves the viewport into m_rectOldClipForPersistence and redirects
 * drawing to a layer texture through mBeginPersistentLayer or mBeginPersistentIntensityLayer.
 * mEndPersistentLayerRendering must follow it: it restores the saved render target and viewport,
 * and for intensity layers it merges new traces into the history texture and swaps the two texture
 * handles.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Markup;
using System.Windows.Interop;

using System.Windows.Media.Effects;
using System.Reflection;
using System.Security.Cryptography;
using BindingFlags = System.Reflection.BindingFlags;

using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;

using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;

using System.Runtime.Versioning;
using ElvaRo.Common.InternalExtensions;


namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// iDataSet decides where results go: 0 appends to the lists of the page returned by
        /// series.mtzzx(), and any other value appends to flat lists (mtzyl, mtzyn, mtzyh, mtzyj,
        /// mtzyt, mtzyv). dXMax is compared with the previous round to detect scrolling, and dXMin
        /// is stored as the visible minimum at the end for the next call's shift.
        /// </summary>
        private void BuildHighLowSeriesDrawData(ElvaRo.WPF.ChartingMVVM.SeriesXY.HighLowSeriesBase series,
            int iDataSet, double dXMin, double dXMax, double dScale, int iIndex)
        {
			// could be that series is not yet appended to chart. Normally
			// we should not come here without owner, though.
			if (!series.muant(m_viewXY))
			{
				// When series.muant returns false for this view, the owners are set to m_viewXY
				// before the axis checks run.
				series.SetSubNodeOwners(m_viewXY);
			}

			// Both axis checks run before any draw state is touched. A failure throws a
			// ChartException, so no partial draw data is produced for the series.
			if (!m_viewXY.CheckAndUpdateSeriesXAxis(series))
			{
				throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid x-axis or index for highlow series in when making draw data.", false);
			}
			if (!m_viewXY.CheckAndUpdateSeriesYAxis(series))
			{
				throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid y-axis or index for highlow series in when making draw data.", false);
			}

			// some precalculated cache values
			int iAxisYIndex = -1;
			// IndexOf returns -1 when the series' Y axis is not in the list, and the index also
			// stays -1 when the list is null.
			if (m_viewXY.m_listYAxes != null)
				iAxisYIndex = m_viewXY.m_listYAxes.IndexOf(series.m_axisY);

			// When there is no axis layout object, the layout is treated as Layered.
			YAxesLayout enumCurrentLayout = YAxesLayout.Layered;			

			if (m_viewXY.m_axisLayout != null)
			{
				enumCurrentLayout = m_viewXY.m_axisLayout.m_YAxesLayout;		
			}

			// In Layered layout every series maps to index 0, so the -1 test below can end the
			// method only in the other layouts.
			if (enumCurrentLayout == YAxesLayout.Layered)
			{
				iAxisYIndex = 0;
			}

			if (iAxisYIndex < 0)
				return;

			bool		bAALine1				= series.m_bAntialias;
			LineAntialias enumAALine2			= series.m_lineStyle.m_enumAntiAliasing;

			LineAntialias enumAALine3 = default(LineAntialias);
			if (series.m_lineStyleLow != null)
				enumAALine3 = series.m_lineStyleLow.m_enumAntiAliasing;


			AxisX			axisx	= series.m_axisX;
			AxisY			axisy	= series.m_axisY;

			// A missing X axis is taken from m_iAssignXAxisIndex when that index is below the
			// X-axis count. The result is written back into series.m_axisX, so later calls find it
			// directly.
			if (axisx == null)
			{
				if (series.m_iAssignXAxisIndex < (m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0))
				{
					axisx = series.m_axisX = m_viewXY.m_listXAxes[series.m_iAssignXAxisIndex];
				}
			}
			// Without both axes there is nothing to map the samples to, so the method ends without
			// building data.
			if (axisx == null || axisy == null)
				return;


			// m_bCancelRendering is reset and then passed by reference to series.muaob. If muaob
			// leaves it true, this build is skipped.
			series.m_bCancelRendering = false;
			series.muaob(ref series.m_bCancelRendering);
			if (series.m_bCancelRendering)
				return;

			// bNoRecalcPossible and bInverseY both lead into the rebuild branch below.
			// bScrollRecalcNeeded also forces area and lines to be rebuilt for every column, even
			// when no new sample was consumed.
			bool		bNoRecalcPossible		= false;
			bool		bInverseY				= false;
			bool		bScrollRecalcNeeded		= false;
						
			// This is read from series.m_axisX, which equals axisx at this point. It is passed to
			// the area stencil builder.
			bool		bInverseX				= series.m_axisX.m_bReversed;

			//extra precalculations
			bool bOverlappingEnabledScaleBreaks  = axisx.mudds(iDataSet);
			// With overlapping scale breaks on data set 0, a non-empty axisx.muddg and a
			// non-negative axisx.mudcr, the series is marked as changed, which forces the rebuild
			// below.
			if (bOverlappingEnabledScaleBreaks && 
				axisx.muddg != null && 0 < axisx.muddg.Count && 
				iDataSet == 0 && 0 <= axisx.mudcr)
			{
				series.m_aHasPointsChangedSinceLastDrawdataUpdate[iDataSet] = true;
			}

			// A change since the last update forces a rebuild. Data set 0 goes through
			// bNoRecalcPossible and other data sets through bInverseY; either flag leads into the
			// same branch.
			if (series.m_aHasPointsChangedSinceLastDrawdataUpdate[iDataSet])
			{
				// sweeping cannot recalc line 
				if (iDataSet == 0)
				{
					bNoRecalcPossible = true;
				}
				else
				{
					bInverseY = true;
				}
			}

			// scrolling keeps changing scale so recalc must be always done
			if ((series.m_iLinePreviousUpdateLastSampleIndex < series.m_iPointCount - 1 && axisx.mudct)
				|| (series.m_dLineXAxisMaxPreviousRound != dXMax && axisx.mudct))
			{
				// Reached while axisx.mudct is set and either unconsumed samples remain or the X
				// maximum moved. For example, with the last drawn index at 98 and 100 points, 98 <
				// 99 triggers the rebuild.
				bNoRecalcPossible = true;

				bScrollRecalcNeeded = true;
			}

			// fShiftX is the shift handed to the series at the end and stays 0 unless a scroll
			// branch computes it. bOldX records that the line branch already computed it, so the
			// points branch leaves it unchanged.
			float fShiftX = 0;
			bool  bOldX = false;
			// The series' stored shift error is passed unchanged to both coordinate builders,
			// mtzzp and mtzzr.
			float fOldShiftX = series.m_fScrollModeShiftError;

			// Only the no-rebuild branch sets this flag; it ends up in series.mtzza.
			bool bScrollingProceeded = false;

			// ************************************
			// Update high amd low-lines data.
			if (bNoRecalcPossible || bInverseY)
			{
				// iPageIndex selects the page whose area, line and point lists receive data set 0
				// output.
				int iPageIndex = series.mtzzx();
				
				// sets how many pages at the beginning are not drawn
				int iPageIndexRecalcsStart = 1; // line begins on second page
				// Data set 1 with no area data yet starts at page 2; every other case keeps the
				// start at page 1.
				if (iDataSet == 0 && (series.m_ddAreaList0[iPageIndex].ListDrawData.Count == 0) && !series.m_bContinuousOverScaleBreak)
				{
					iPageIndexRecalcsStart = 1;
				}
				else if (iDataSet == 1 && (series.mtzyl.Count == 0))
				{
					iPageIndexRecalcsStart = 2;
				}

				// mtzzp can advance the series' previous-update sample index, as the comparison
				// after the call shows. These copies are taken first so the shift can be measured
				// from the old state and the old coordinate can be put back when nothing is drawn.
				double dLinePreviousUpdateLastPointXRestore = series.m_dLinePreviousUpdateLastPointX;
				float fLinePreviousUpdateCoordXRestore = series.m_fLinePreviousUpdateCoordX;
				int iLineVisibleFrom = series.m_iLinePreviousUpdateLastSampleIndex;
				bool bLinePositionActuallyPassed = false;
								
				// create area and line columns
				List<HighLowSeriesBase.jmokf> columns = series.mtzzp(dXMin, dXMax, m_iClientSizeW,
					m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, iDataSet, dScale, iPageIndexRecalcsStart, fOldShiftX);
				// True when mtzzp moved the last sample index, meaning new samples were turned
				// into columns.
				bLinePositionActuallyPassed = iLineVisibleFrom != series.m_iLinePreviousUpdateLastSampleIndex;

				// add breaks to area and lines
				bool dataBreakingEnabled = series.IsDataBreakingEnabled();
				// The shift is axisx.mtyav of the previous last point minus the coordinate where
				// that point was drawn. For example, 480 and 500 give -20. double.MinValue marks
				// that there is no previous point, and then no shift is computed.
				if (axisx.mudct
					&& dLinePreviousUpdateLastPointXRestore != double.MinValue)
				{
						fShiftX = axisx.mtyav(dLinePreviousUpdateLastPointXRestore, false, null)
							- fLinePreviousUpdateCoordXRestore;

					// With pixel rounding enabled, the shift is passed through ShiftInWholePixels
					// before it is used or stored.
					if (series.m_bScrollModeShiftPixelRounding)
					{
						fShiftX = ShiftInWholePixels(series, fShiftX);
					}

					bOldX = true;
				}

				// loop through columns (normally just one, but several when breaks are used)
				if (columns != null && 0 < columns.Count)
				{
					// Each column carries its own draw columns (muaag) and a muaah flag. Output
					// from all columns is appended to the same lists, in column order.
					for (int iColumnIndex = 0; iColumnIndex < columns.Count; iColumnIndex++)
					{
						var drawcolumns = columns[iColumnIndex].muaag;

						// Calculate where coordinate begins for area series, there is not a simple general rule 
						int nAreaLandmarksFirst = 0;
						// nAreaLandmarksFirst is 1 only when the column lacks muaah, an earlier
						// sample index is above 0 and no overlapping scale break applies. It is
						// passed to every MakeLineDrawData call for this column.
						if (columns[iColumnIndex].muaah)
						{
							// not necessary to include when starting after break
							nAreaLandmarksFirst = 0;
						}
						else if (0 < series.m_iLinePreviousUpdateLastSampleIndex && !bOverlappingEnabledScaleBreaks)
						{
							// there are some landmarks about first signal sample point
							nAreaLandmarksFirst = 1;
						}

						// Area and lines are rebuilt only when new samples were consumed,
						// scrolling forces it, or NaN points were added while data breaking is on.
						// Otherwise the line coordinate is rolled back below.
						if (bLinePositionActuallyPassed || bScrollRecalcNeeded || (dataBreakingEnabled && series.m_bAddedNaNPoints))
						{
							// Area                  
							if (drawcolumns != null)
							{
									// The stencil call writes the normal and reversed area draw
									// data into series.mtzyx and series.mtzyw through its ref
									// arguments. They are coloured from m_fill and m_fillReverse.
									m_rd.MakeHighLowAreaStencilDrawData(ref series.mtzyx, 
										drawcolumns, series.mtzyz, series.mtzyy, 
										bInverseX, series.mtzze || series.mtzzf, series.m_fill.m_color, series.m_fillReverse.m_color, 
										ref series.mtzyw); 

								// Add data to area series
								if (iDataSet == 0)
								{
									// For data set 0 both area results go to the page chosen by
									// iPageIndex, so each page collects its own area pieces.
									series.m_ddAreaList0[iPageIndex].AddDrawData(series.mtzyx);
									series.m_ddAreaList0Reversed[iPageIndex].AddDrawData(series.mtzyw);
								}
								else
								{
									// Other data sets append to flat lists and skip null results.
									if (series.mtzyx != null)
										series.mtzyl.Add(series.mtzyx);
									if (series.mtzyw != null)
										series.mtzyn.Add(series.mtzyw); 
								}

								// The scratch fields are cleared so the next stencil call gets
								// null ref arguments instead of objects already stored in the
								// lists.
								series.mtzyx = null;
								series.mtzyw = null;

								// Lines
								if (series.m_bLineVisible || series.m_bLineVisibleLow)
								{
									// Indicate whether the line is visible.
									bool bLowVisibleShiftX = series.m_bLineVisibleLow;
									bool bHighVisibleShiftX = series.m_bLineVisible;

									// When highlighted, m_bLastTranslation is set and temporary
									// styles are built from the series styles, 2 units wider and
									// with colours mixed 50 toward the blink or simple highlight
									// gradient.
									if (series.IsHighlighted())
									{
										// highlighted
										series.m_bLastTranslation = true;
										LineStyle lsHighLowHigh;
										LineStyle lsHighLowLow = null;

										// style from high
										lsHighLowHigh = new LineStyle(null);
										// For example, a high-line width of 1.5 becomes 3.5 while
										// highlighted.
										lsHighLowHigh.m_dWidth = series.m_lineStyle.m_dWidth + 2;
										lsHighLowHigh.m_enumPattern = series.m_lineStyle.m_enumPattern;
										lsHighLowHigh.m_iPatternScale = series.m_lineStyle.m_iPatternScale;
										lsHighLowHigh.m_enumJointMitering = series.m_lineStyle.m_enumJointMitering;
										lsHighLowHigh.m_enumAntiAliasing = series.m_lineStyle.m_enumAntiAliasing;

										if (series.m_lineStyleLow != null)
										{
											//style from low
											lsHighLowLow = new LineStyle(null);
											lsHighLowLow.m_dWidth = series.m_lineStyleLow.m_dWidth + 2;
											lsHighLowLow.m_enumPattern = series.m_lineStyleLow.m_enumPattern;
											lsHighLowLow.m_iPatternScale = series.m_lineStyleLow.m_iPatternScale;
											lsHighLowLow.m_enumJointMitering = series.m_lineStyleLow.m_enumJointMitering;
											lsHighLowLow.m_enumAntiAliasing = series.m_lineStyleLow.m_enumAntiAliasing;
										}

										// Each blinking build increments m_iActiveEffectCount and
										// mixes toward m_colorBlinkGradient instead of the default
										// highlight colour.
										if (series.m_mouseHighlight == Highlight.Blink)
										{
											m_iActiveEffectCount++;
											lsHighLowHigh.m_color = series.m_lineStyle.m_color.CalculateGradient(m_colorBlinkGradient, 50);
											if (lsHighLowLow != null)
											{
												lsHighLowLow.m_color = series.m_lineStyleLow.m_color.CalculateGradient(m_colorBlinkGradient, 50);
											}
										}
										else
										{
											lsHighLowHigh.m_color = series.m_lineStyle.m_color.CalculateGradient(ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), 50);
											if (lsHighLowLow !=null)
											{
												lsHighLowLow.m_color = series.m_lineStyleLow.m_color.CalculateGradient(ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), 50);
											}
										}

										// With a low style, MakeLineDrawData gets the low
										// parameters and then the high ones. Without one, the low
										// slot gets a hidden placeholder (visibility false, width
										// 1, solid, no antialiasing, colour 0), so only the high
										// line is built.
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

										// The temporary styles are disposed only after
										// MakeLineDrawData has taken their values.
										if (lsHighLowHigh != null)
											lsHighLowHigh.Dispose();

										if (lsHighLowLow != null)
											lsHighLowLow.Dispose();

										// Entry 0 of the result goes to the low-line list (mtzyg
										// or mtzyh) and entry 1 to the high-line list
										// (m_ddLineListHigh0 or mtzyj), matching the low-then-high
										// parameter order. Null entries are skipped.
										if (iDataSet == 0)
										{
											if (ddListLowHigh[0] != null)
												series.mtzyg[iPageIndex].AddDrawData(ddListLowHigh[0]);
											if (ddListLowHigh[1] != null)
												series.m_ddLineListHigh0[iPageIndex].AddDrawData(ddListLowHigh[1]);
										}
										else
										{
											if (ddListLowHigh[0] != null)
												series.mtzyh.Add(ddListLowHigh[0]);
											if (ddListLowHigh[1] != null)
												series.mtzyj.Add(ddListLowHigh[1]);
										}
									}
									else
									{
										// Do not highlight
										series.m_bLastTranslation = false;
										// Same call pattern as the highlighted branch but with the
										// series' own styles, so there are no temporary LineStyle
										// objects to dispose.
										List< DrawData > ddListLowHigh = null;
										if (series.m_lineStyleLow != null)
										{
											ddListLowHigh = m_rd.MakeLineDrawData(drawcolumns, bLowVisibleShiftX, bHighVisibleShiftX,
												dataBreakingEnabled,
												(float) series.m_lineStyleLow.m_dWidth, ((LinePattern) series.m_lineStyleLow.m_enumPattern).ToRenderingType(), series.m_lineStyleLow.m_iPatternScale,
												((LineAntialias) series.m_lineStyleLow.m_enumAntiAliasing).ToRenderingType(), series.m_lineStyleLow.m_enumJointMitering, series.m_lineStyleLow.m_color.ToArgb(),
												(float) series.m_lineStyle.m_dWidth, ((LinePattern) series.m_lineStyle.m_enumPattern).ToRenderingType(), series.m_lineStyle.m_iPatternScale,
												((LineAntialias) series.m_lineStyle.m_enumAntiAliasing).ToRenderingType(), series.m_lineStyle.m_enumJointMitering, series.m_lineStyle.m_color.ToArgb(), nAreaLandmarksFirst);
										}
										else
										{
											ddListLowHigh = m_rd.MakeLineDrawData(drawcolumns, false, bHighVisibleShiftX,
												dataBreakingEnabled,
												1.0f, LinePattern.Solid.ToRenderingType(), 1,
												LineAntialias.None.ToRenderingType(), LineJointMitering.Mitered, 0,
												(float) series.m_lineStyle.m_dWidth, ((LinePattern) series.m_lineStyle.m_enumPattern).ToRenderingType(), series.m_lineStyle.m_iPatternScale,
												((LineAntialias) series.m_lineStyle.m_enumAntiAliasing).ToRenderingType(), series.m_lineStyle.m_enumJointMitering, series.m_lineStyle.m_color.ToArgb(), nAreaLandmarksFirst);
										}

										// Add data to series
										if (iDataSet == 0)
										{
											if (ddListLowHigh[0] != null)
												series.mtzyg[iPageIndex].AddDrawData(ddListLowHigh[0]);
											if (ddListLowHigh[1] != null)
												series.m_ddLineListHigh0[iPageIndex].AddDrawData(ddListLowHigh[1]);
										}
										else
										{
											if (ddListLowHigh[0] != null)
												series.mtzyh.Add(ddListLowHigh[0]);
											if (ddListLowHigh[1] != null)
												series.mtzyj.Add(ddListLowHigh[1]);
										}
									} // Non-highlighted line data
								} // Visible line data
							} // Draw column not null
						}
						else
						{
							// updated nothing
							if (axisx.mudct)
							{
								// Nothing was drawn for this column, so the coordinate goes back
								// to the value captured before mtzzp. The next build then measures
								// its shift from the last position actually drawn.
								series.m_fLinePreviousUpdateCoordX = fLinePreviousUpdateCoordXRestore;
							}
						}
					} // end of columns loop

					// ************************
					// draw points as shapes      
					if ((series.m_bPointsVisibleHigh || series.m_bPointsVisibleLow) && 
						(series.m_pointStyleHigh != null || series.m_pointStyleLow != null))
					{
						// value restore
						double dPointsPreviousUpdateLastPointXRestore = series.m_dPointsPreviousUpdateLastPointX;
						// Point state is captured before mtzzr runs. A change in the sample index
						// then shows that new points were produced, and the coordinate can be
						// restored when no shapes are made.
						float fPointsPreviousUpdateCoordXRestore = series.m_fPointsPreviousUpdateCoordX;
						int iPointsPreviousUpdateLastSampleIndexRestore = series.m_iPointsPreviousUpdateLastSampleIndex;

						// Data set 0 always starts at page 0; data set 1 starts at 1 while its
						// point list is empty.
						int nPageIndexStartForRecalcs = 0;
						if (iDataSet == 0)
						{
							if (0 < series.m_ddPointsList0.Count && series.m_ddPointsList0[iPageIndex].ListDrawData.Count == 0)
							{
								nPageIndexStartForRecalcs = 0;
							}
						}
						else if (series.m_ddPointsList1.Count == 0)
						{
							nPageIndexStartForRecalcs = 1;
						}

						global::ElvaRo.RenderingDefinitions.PointFloat[] paLowHighPositions = null;

						int[] aiHighShapeColors = null;
						// mtzzr returns the high-point coordinates and, through out parameters,
						// the low-point positions and the per-point colour array. High and low
						// shapes both use that colour array.
						var arrayOfCoordinates = series.mtzzr(dXMin, dXMax, 
							m_iClientSizeW, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, 
							iDataSet, dScale, nPageIndexStartForRecalcs, out paLowHighPositions, fOldShiftX, out aiHighShapeColors);
						// True when mtzzr advanced the points' last sample index.
						bool bPointsPositionActuallyChanged = !(series.m_iPointsPreviousUpdateLastSampleIndex == iPointsPreviousUpdateLastSampleIndexRestore);
						
						if (bPointsPositionActuallyChanged || series.m_bAddedNaNPoints)
						{
							// The points branch computes its own shift only in Scrolling mode and
							// only when the line branch did not (bOldX false). It uses the points'
							// previous X and drawn coordinate.
							if (axisx.mudct && dLinePreviousUpdateLastPointXRestore != double.MinValue
								&& !bOldX && axisx.m_enumScrollMode == XAxisScrollMode.Scrolling)
							{
								fShiftX = axisx.mtyav(dPointsPreviousUpdateLastPointXRestore, false, null)
									- fPointsPreviousUpdateCoordXRestore;
								if (series.m_bScrollModeShiftPixelRounding)
								{
									fShiftX = ShiftInWholePixels(series, fShiftX);
								}
							}

							// Make shapes
							if (arrayOfCoordinates != null)
							{
								// Bitmap shapes need a texture. It is created when the stored
								// index is negative or the texture has been disposed, and the new
								// index is kept on the style for later builds. Low-point bitmaps
								// follow below in the same way.
								if (series.m_bPointsVisibleHigh && series.m_pointStyleHigh != null && 
									series.m_pointStyleHigh.m_enumShape == Shape.Bitmap)
								{
									if (series.m_pointStyleHigh.m_iBitmapResourceIndex < 0 
										|| m_rd.IsTextureDisposed(series.m_pointStyleHigh.m_iBitmapResourceIndex))
									{
										series.m_pointStyleHigh.m_iBitmapResourceIndex = m_rd.CreateTexture(series.m_pointStyleHigh.m_renderingBitmap, 
											series.m_pointStyleHigh.m_iBitmapAlphaLevel);
									}
								}
								if (series.m_bPointsVisibleLow && series.m_pointStyleLow != null && 
									series.m_pointStyleLow.m_enumShape == Shape.Bitmap)
								{
									if (series.m_pointStyleLow.m_iBitmapResourceIndex < 0 
										|| m_rd.IsTextureDisposed(series.m_pointStyleLow.m_iBitmapResourceIndex))
									{
										series.m_pointStyleLow.m_iBitmapResourceIndex = m_rd.CreateTexture(series.m_pointStyleLow.m_renderingBitmap,
											series.m_pointStyleLow.m_iBitmapAlphaLevel);
									}
								}

								// Make shapes for high-low series
								ElvaRo.WPF.BindableCharting.PointColoringTarget enumSeriesColoredPointType = ElvaRo.WPF.BindableCharting.PointColoringTarget.Off; // the engine's MakeShapeListDrawData parameter type
								// The per-point colouring target is read by casting the series to
								// IPerPointColoredSeries, which throws InvalidCastException if the
								// series does not implement it. Off leaves shapes in their style
								// colours.
								if (ReferenceEquals(series,null) == false)
								{
									enumSeriesColoredPointType = (ElvaRo.WPF.BindableCharting.PointColoringTarget)((IPerPointColoredSeries)series).PointColoringTaget;
								}

								// Default
								PointShapeStyle pssLow = series.m_bPointsVisibleLow ? (series is AreaSeries ? null : series.m_pointStyleLow) : null;
								PointShapeStyle pssHigh = series.m_bPointsVisibleHigh ? series.m_pointStyleHigh : null;

								if (series.IsHighlighted())
								{
									// Highlighted
									series.m_bLastTranslation = true;

									// The highlight colour starts as the simple highlight gradient
									// and is replaced by the blink gradient when blinking.
									int iHighlightColorRD = DefaultColors.SimpleHighlightGradient.ToArgb();

									//Blink effect
									if (series.m_mouseHighlight == Highlight.Blink)
									{
										m_iActiveEffectCount++;
										iHighlightColorRD = m_colorBlinkGradient.ToArgb();
									}

									PointShapeStyle pssHighPointsHighlighted  = null;
									int[] aiHighShapeColorsHighlighted  = null;
									// The highlighted high style copies pssHigh with each colour
									// mixed 50 toward the highlight colour, width and height grown
									// by 2, and the bitmap fields carried over.
									if (pssHigh != null)
									{
										// Change point colors if necessary
										pssHighPointsHighlighted = new PointShapeStyle(null,
											pssHigh.m_enumShape,
											pssHigh.m_color1RD.CalculateGradient((ColorRD)iHighlightColorRD, 50).ToPlatColor(),
											pssHigh.m_color2RD.CalculateGradient((ColorRD)iHighlightColorRD, 50).ToPlatColor(),
											pssHigh.m_color3RD.CalculateGradient((ColorRD)iHighlightColorRD, 50).ToPlatColor(),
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

										// aiHighShapeColorsHighlighted is the same array object as
										// aiHighShapeColors, so the mix is applied in place. With
										// per-point colouring on, arrays of more than 100000
										// entries use Parallel.For and smaller ones a plain loop.
										if (enumSeriesColoredPointType != ElvaRo.WPF.BindableCharting.PointColoringTarget.Off)
										{
											int iColorTo = iHighlightColorRD;
											// The test is strict: 100000 colours run in the plain
											// loop, while 100001 run in parallel.
											if (100000 < aiHighShapeColors.Length) 
											{
												System.Threading.Tasks.Parallel.For(0, aiHighShapeColors.Length, SM.DefaultParallelOptions, delegate(int i)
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
										
										// m_bDeleteBitmaps is set false on the copy, which shares
										// pssHigh's bitmap image and resource index.
										pssHighPointsHighlighted.m_bDeleteBitmaps = false;
										// Render type Bitmap additions
										pssHighPointsHighlighted.m_bitmapImage = pssHigh.m_bitmapImage;
										pssHighPointsHighlighted.m_iBitmapWidth = pssHigh.m_iBitmapWidth;
										pssHighPointsHighlighted.m_iBitmapHeight = pssHigh.m_iBitmapHeight;
										pssHighPointsHighlighted.m_iBitmapResourceIndex = pssHigh.m_iBitmapResourceIndex;
										pssHighPointsHighlighted.m_colorBitmapImageTintRD = 
											pssHigh.m_colorBitmapImageTintRD.CalculateGradient((ColorRD)iHighlightColorRD, 50);
									}

									// Change point colors if necessary
									int[] aiLowShapeColorsHighlighted = aiHighShapeColors;

									// The low copy is built like the high copy, with its sizes
									// cast to float, and its colour array refers to the same array
									// as aiHighShapeColors.
									PointShapeStyle pssLowPointsHighlighted = null;
									if (pssLow != null)
									{
										pssLowPointsHighlighted = new PointShapeStyle(null,
											pssLow.m_enumShape,
											pssLow.m_color1RD.CalculateGradient((ColorRD)iHighlightColorRD, 50).ToPlatColor(),
											pssLow.m_color2RD.CalculateGradient((ColorRD)iHighlightColorRD, 50).ToPlatColor(),
											pssLow.m_color3RD.CalculateGradient((ColorRD)iHighlightColorRD, 50).ToPlatColor(),
											pssLow.BorderColor,
											(float)(pssLow.m_dWidth + 2),
											(float)(pssLow.m_dHeight + 2),
											(float)pssLow.m_dBorderWidth,
											(float)pssLow.m_dAngle,
											(float)pssLow.m_dBodyThickness,
											pssLow.m_enumGradientFill,
											pssLow.m_enumLinearGradientDirection,
											null);
											
										if (enumSeriesColoredPointType != ElvaRo.WPF.BindableCharting.PointColoringTarget.Off)
										{
											int iColorTo = iHighlightColorRD;
											if (100000 < aiHighShapeColors.Length) 
											{
												System.Threading.Tasks.Parallel.For(0, aiHighShapeColors.Length, SM.DefaultParallelOptions, delegate(int i)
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
												
										pssLowPointsHighlighted.m_bDeleteBitmaps = false;
										// Render type Bitmap additions
										pssLowPointsHighlighted.m_bitmapImage = pssLow.m_bitmapImage;
										pssLowPointsHighlighted.m_iBitmapWidth = pssLow.m_iBitmapWidth;
										pssLowPointsHighlighted.m_iBitmapHeight = pssLow.m_iBitmapHeight;
										pssLowPointsHighlighted.m_iBitmapResourceIndex = pssLow.m_iBitmapResourceIndex;
										pssLowPointsHighlighted.m_colorBitmapImageTintRD = 
											pssLow.m_colorBitmapImageTintRD.CalculateGradient((ColorRD)iHighlightColorRD, 50);		
									}

									// Data set 0 stores shapes on the current page
									// (m_ddPointsListLow0 and mtzyu), and other data sets append
									// to mtzyt and mtzyv. Low shapes use paLowHighPositions and
									// high shapes use arrayOfCoordinates.
									if (iDataSet == 0)
									{
										if (pssLowPointsHighlighted != null)
										{
											DrawData ddShapesLow = null;
											m_rd.MakeShapeListDrawData(ref ddShapesLow,
												paLowHighPositions,
												pssLowPointsHighlighted.ToPointShapeData(),
												series.m_bUserInteraction == false, false,
												aiLowShapeColorsHighlighted, enumSeriesColoredPointType);

											series.m_ddPointsListLow0[iPageIndex].AddDrawData(ddShapesLow);
										}

										if (pssHighPointsHighlighted != null)
										{
											DrawData ddShapesHigh = null;
											m_rd.MakeShapeListDrawData(ref ddShapesHigh,
												arrayOfCoordinates,
												pssHighPointsHighlighted.ToPointShapeData(),
												series.m_bUserInteraction == false, false,
												aiHighShapeColorsHighlighted, enumSeriesColoredPointType);

											series.mtzyu[iPageIndex].AddDrawData(ddShapesHigh);
										}
									}
									else
									{
										if (pssLowPointsHighlighted != null)
										{
											DrawData ddShapesLow = null;
											m_rd.MakeShapeListDrawData(ref ddShapesLow,
												paLowHighPositions,
												pssLowPointsHighlighted.ToPointShapeData(),
												series.m_bUserInteraction == false, false,
												aiLowShapeColorsHighlighted, enumSeriesColoredPointType);

											series.mtzyt.Add(ddShapesLow);
										}
										if (pssHighPointsHighlighted != null)
										{
											DrawData ddShapesHigh = null;
											m_rd.MakeShapeListDrawData(ref ddShapesHigh,
												arrayOfCoordinates,
												pssHighPointsHighlighted.ToPointShapeData(),
												series.m_bUserInteraction == false, false,
												aiHighShapeColorsHighlighted, enumSeriesColoredPointType);

											series.mtzyv.Add(ddShapesHigh);
										}
									}

									// The temporary highlighted styles are disposed only after
									// their shape data has been made.
									if (pssLowPointsHighlighted != null)
										pssLowPointsHighlighted.Dispose();

									if (pssHighPointsHighlighted != null)
										pssHighPointsHighlighted.Dispose();

								} // highlighted
								else
								{
									// Do not highlight
									series.m_bLastTranslation = false;

									// Without highlighting, the original styles and the unmodified
									// colour array go straight to MakeShapeListDrawData.
									if (iDataSet == 0)
									{
										if (pssLow != null)
										{
											DrawData ddShapesLow = null;
											m_rd.MakeShapeListDrawData(ref ddShapesLow,
												paLowHighPositions,
												pssLow.ToPointShapeData(),
												series.m_bUserInteraction == false, false,
												aiHighShapeColors, enumSeriesColoredPointType);

											series.m_ddPointsListLow0[iPageIndex].AddDrawData(ddShapesLow);
										}


										if (pssHigh != null)
										{
											DrawData ddShapesHigh = null;
											m_rd.MakeShapeListDrawData(ref ddShapesHigh,
												arrayOfCoordinates, pssHigh.ToPointShapeData(),
												series.m_bUserInteraction == false, false,
												aiHighShapeColors, enumSeriesColoredPointType);

											series.mtzyu[iPageIndex].AddDrawData(ddShapesHigh);
										}
									}
									else
									{
										if (pssLow != null)
										{
											DrawData ddShapesLow = null;
											m_rd.MakeShapeListDrawData(ref ddShapesLow,
												paLowHighPositions, pssLow.ToPointShapeData(),
												series.m_bUserInteraction == false, false,
												aiHighShapeColors, enumSeriesColoredPointType);

											series.mtzyt.Add(ddShapesLow);
										}

										if (pssHigh != null)
										{
											DrawData ddShapesHigh = null;
											m_rd.MakeShapeListDrawData(ref ddShapesHigh,
												arrayOfCoordinates, pssHigh.ToPointShapeData(),
												series.m_bUserInteraction == false, false,
												aiHighShapeColors, enumSeriesColoredPointType);

											series.mtzyv.Add(ddShapesHigh);
										}
									}
								}
							} // not null point data
						}
						else
						{
							// updated nothing
							if (axisx.mudct)
							{
								// No shapes were made, so the points coordinate goes back to its
								// value before mtzzr.
								series.m_fPointsPreviousUpdateCoordX = fPointsPreviousUpdateCoordXRestore;
							}
						}
					} // end points
				} // columns not null
			} // update needed for current page
			else
			{
				// No rebuild is needed. In Scrolling mode the shift is axisx.mtyav of the previous
				// visible minimum minus that of the new minimum. For example, 100 and 130 give
				// -30, which is added to the stored line coordinate before any rounding.
				if (axisx.mudct)
				{
					if (axisx.m_enumScrollMode == XAxisScrollMode.Scrolling)
					{
						fShiftX = axisx.mtyav(
							series.m_stat.VisibleXMin, false, null) -
							axisx.mtyav(
							dXMin, false, null);
						series.m_fLinePreviousUpdateCoordX += fShiftX;
						if (series.m_bScrollModeShiftPixelRounding)
						{
							fShiftX = ShiftInWholePixels(series, fShiftX);
						}
					}
					// bScrollingProceeded is set whenever axisx.mudct is set, in any scroll mode.
					bScrollingProceeded = true;
				}
			}

			//memo
			series.m_stat.VisibleXMin = dXMin;
			// The visible minimum was just stored for the next build's shift. mtzzb and mtzzc both
			// get the final fShiftX, which is 0 when no branch computed a shift.
			series.mtzza = bScrollingProceeded;
			series.mtzzb = fShiftX;
			series.mtzzc = fShiftX;
		}


        /// <summary>
        /// Runs only with a renderer and an available device. The viewport returned by SetViewPort
        /// is kept in m_rectOldClipForPersistence for mEndPersistentLayerRendering to restore, so
        /// begin and end calls must be paired.
        /// </summary>
        internal void mBeginPersistentLayerRendering(ElvaRo.WPF.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingLayerBase layer)
        {
            if (m_rd != null && m_deviceState == DeviceState.DeviceAvailable)
            {
                // Temporarily disable the custom view if 3D pie is used
                if (m_rd.GetDirectX() == FeatureNumberViewPie3D)
                {
                    // A frame is started with true only when GetDirectX equals
                    // FeatureNumberViewPie3D.
                    m_rd.StartDrawingFrame(true);
                }

                m_rectOldClipForPersistence = m_rd.SetViewPort(RectangleRD.Empty); // returns the viewport it replaces (IRenderingEngine has no getter)

                m_rd.SetViewPort(RectangleRD.Empty);
                // A layer matching neither subclass gets only the viewport change and no
                // render-target switch.
                if (layer is ElvaRo.WPF.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingLayer)
                {
                    mBeginPersistentLayer((ElvaRo.WPF.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingLayer)layer);
                }
                else if (layer is ElvaRo.WPF.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingIntensityLayer)
                {
                    mBeginPersistentIntensityLayer((ElvaRo.WPF.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingIntensityLayer)layer);
                }
            }
        }


        /// <summary>
        /// Makes sure the offscreen texture exists, recreating it through _CreateLowLevelData, and
        /// remembers the current render target. It then draws into the offscreen texture. Pending
        /// flags choose the starting content: the clear colour, the old texture copied through the
        /// blur effect with an alpha factor, a plain copy of the old texture, or transparency.
        /// </summary>
        internal void mBeginPersistentLayer(ElvaRo.WPF.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingLayer layer)
        {
            if (layer.m_iOffscreenTexture < 0 || m_rd.IsTextureDisposed(layer.m_iOffscreenTexture))
            {
                layer._CreateLowLevelData();
            }

            if (m_rd.IsValidDevice())
            {
                if (layer.m_iOffscreenTextureRow < 0 || m_rd.IsTextureDisposed(layer.m_iOffscreenTextureRow))
                {
                    // The handle stored here is the target mEndPersistentLayerRendering switches
                    // back to.
                    layer.m_iOffscreenTextureRow = m_rd.GetRenderTarget();
                }

                m_rd.SetRenderTarget(0, ref layer.m_iOffscreenTexture, false);
                // On engine 9 a drawing frame is started right after the target switch.
                if (m_iRenderEngine == 9)
                {
                    // Must call this again to enable custom view again.
                    m_rd.StartDrawingFrame(false);
                }

                bool bTexturesAlreadySet = false;

                // A pending clear fills with the layer's clear colour and sets bTexturesAlreadySet
                // so the branches below do not clear again. The flag is reset once done.
                if (layer.m_bClearPending)
                {
                    m_rd.Clear(layer.m_clearColorRD, 0, 0);
                    layer.m_bClearPending = false;
                    bTexturesAlreadySet = true;
                }
                // Alpha multiply redraws the old texture through the blur effect with AlphaFactor.
                // If the effect fails to load, the method returns with the offscreen texture bound
                // and the flag still set, so the next begin call tries again.
                if (layer.m_bAlphaMultiplyPending)
                {
                    if (!bTexturesAlreadySet)
                        m_rd.Clear(layer.m_clearColorRD, 0, 0);

                    int iWidth = layer.m_iWidth;
                    int iHeight = layer.m_iHeight;

                    bool bUseEffect = layer.m_bAlphaMultiplyPending;
                    if (bUseEffect)
                    {
                        m_rd.CurrentEffectSet(m_rd.LoadEffect(EffectFlags.BlurEffect, null));
                        if (!m_rd.CurrentEffectLoaded())
                        {
                            return;
                        }

                        m_rd.CurrentEffectSetTechnique("EffectQuality");
                        m_rd.CurrentEffectBegin();
                        m_rd.CurrentEffectSetValue("AlphaFactor", layer.m_fAlphaFactor);
                        m_rd.CurrentEffectCommitChanges();
                        m_rd.CurrentEffectBeginPass(0);
                    }

                    // Blending is off during the copy so the old pixels, alpha included, replace
                    // the target contents; it is turned back on right after.
                    m_rd.SetRenderState(RenderState.AlphaBlendEnable, false);
                    // Engine 9 draws to width - 1 and height - 1, other engines to the full size.
                    // For example, an 800x600 layer is drawn to 799x599 on engine 9.
                    if (m_iRenderEngine == 9)
                    {
                        m_rd.DrawTexture(layer.m_oldTexture, 0, 0, iWidth - 1, iHeight - 1);
                    }
                    else
                    {
                        m_rd.DrawTexture(layer.m_oldTexture, 0, 0, iWidth, iHeight);
                    }
                    m_rd.SetRenderState(RenderState.AlphaBlendEnable, true);

                    if (bUseEffect)
                    {
                        m_rd.CurrentEffectEndPass();
                        m_rd.CurrentEffectEnd();
                    }

                    layer.m_bAlphaMultiplyPending = false;
                }
                else if (layer.m_bTextureRecreatingCloneFromOldTexture)
                {
                    // Texture recreation copies the old content into the new texture without the
                    // effect, and then clears its flag.
                    if (!bTexturesAlreadySet)
                        m_rd.Clear(layer.m_clearColorRD, 0, 0);

                    m_rd.SetRenderState(RenderState.AlphaBlendEnable, false);
                    int iWidth = layer.m_iWidth;
                    int iHeight = layer.m_iHeight;
                    if (m_iRenderEngine == 9)
                    {
                        m_rd.DrawTexture(layer.m_oldTexture, 0, 0, iWidth - 1, iHeight - 1);
                    }
                    else
                    {
                        m_rd.DrawTexture(layer.m_oldTexture, 0, 0, iWidth, iHeight);
                    }
                    m_rd.SetRenderState(RenderState.AlphaBlendEnable, true);

                    layer.m_bTextureRecreatingCloneFromOldTexture = false;
                }
                else
                {
                    // With no pending work, the target starts transparent unless a pending clear
                    // already filled it.
                    if (!bTexturesAlreadySet)
                        m_rd.Clear(ColorRD.Transparent, 0);
                }
            }
        }


        /// <summary>
        /// New traces are drawn into m_renderTargetTextureSeriesLines rather than into the history
        /// texture in m_iOffscreenTexture. mEndPersistentLayerRendering then combines the two.
        /// </summary>
        internal void mBeginPersistentIntensityLayer(ElvaRo.WPF.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingIntensityLayer layer)
        {
            if (layer.m_iOffscreenTexture < 0 || m_rd.IsTextureDisposed(layer.m_iOffscreenTexture))
            {
                // Texture size has changed.
                layer.m_bAllowViewUpdateOnClear = false;
                // The layer is cleared with m_bAllowViewUpdateOnClear off, and the flag is set
                // back to true afterwards.
                layer.Clear();
                layer.m_bAllowViewUpdateOnClear = true;
            }

            // A lines texture whose size no longer matches the client size is disposed, so the
            // next check recreates it at m_iClientSizeW by m_iClientSizeH.
            if (0 <= layer.m_renderTargetTextureSeriesLines && !m_rd.IsTextureDisposed(layer.m_renderTargetTextureSeriesLines) && !m_rd.TextureSizeMatch(layer.m_renderTargetTextureSeriesLines, m_iClientSizeW, m_iClientSizeH))
            {
                ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(this, ref layer.m_renderTargetTextureSeriesLines);
            }

            if (layer.m_renderTargetTextureSeriesLines == -1 || m_rd.IsTextureDisposed(layer.m_renderTargetTextureSeriesLines))
            {
                layer.m_renderTargetTextureSeriesLines = m_rd.CreateRenderTargetTexture(m_iClientSizeW, m_iClientSizeH);
            }

            if (layer.m_iOffscreenTextureRow == -1 || m_rd.IsTextureDisposed(layer.m_iOffscreenTextureRow))
            {
                // As in mBeginPersistentLayer, this is the target the end call restores.
                layer.m_iOffscreenTextureRow = m_rd.GetRenderTarget();
            }

            // Switch to render onto this texture.
            m_rd.SetRenderTarget(0, ref layer.m_renderTargetTextureSeriesLines, false);

            // Records whether engine 9 is in use, so the end call knows to close the scene opened
            // here.
            layer.m_bUseBeginSceneEndScene = (m_iRenderEngine == 9);
            if (layer.m_bUseBeginSceneEndScene)
            {
                m_rd.StartDrawingFrame(false);
            }

            // The lines texture starts each pass filled with the layer's clear colour.
            m_rd.Clear(layer.m_clearColorRD, 0f, 0);
        }


        /// <summary>
        /// For an intensity layer, ends the line scene and makes sure a combined texture exists at
        /// client size. It draws the history texture into that texture, through the encode effect
        /// when m_bUseEncodeEffect is set, and then swaps handles. Other layers only end the scene
        /// on engine 9. Both paths restore the saved render target and viewport.
        /// </summary>
        internal void mEndPersistentLayerRendering(ElvaRo.WPF.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingLayerBase layer)
        {
            if (m_rd != null && m_rd.IsValidDevice() && m_deviceState == DeviceState.DeviceAvailable)
            {
                if (layer is ElvaRo.WPF.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingIntensityLayer)
                {
                    ElvaRo.WPF.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingIntensityLayer intensityLayer = (ElvaRo.WPF.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingIntensityLayer)layer;

                    int iWidth = m_iClientSizeW;
                    int iHeight = m_iClientSizeH;

                    if (intensityLayer.m_bUseBeginSceneEndScene)
                    {
                        m_rd.EndScene();
                    }

                    // A combined texture of the wrong size is disposed and recreated below at the
                    // client size.
                    if (0 <= intensityLayer.m_renderTargetTextureCombined && !m_rd.IsTextureDisposed(intensityLayer.m_renderTargetTextureCombined) && !m_rd.TextureSizeMatch(intensityLayer.m_renderTargetTextureCombined, m_iClientSizeW, m_iClientSizeH))
                    {
                        ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(this, ref intensityLayer.m_renderTargetTextureCombined);
                    }

                    if (intensityLayer.m_renderTargetTextureCombined < 0 || m_rd.IsTextureDisposed(intensityLayer.m_renderTargetTextureCombined))
                    {
                        intensityLayer.m_renderTargetTextureCombined = m_rd.CreateRenderTargetTexture(m_iClientSizeW, m_iClientSizeH);
                    }

                    if (intensityLayer.m_bUseEncodeEffect)
                    {
                        // Render the effect onto the current texture.
                        int iPersistentDataArrowEffectNumber = GetMaxPaletteStepCount();

                        m_rd.CurrentEffectSet(m_rd.LoadEffect(EffectFlags.PersistentIntensityEffect, new int[] { iPersistentDataArrowEffectNumber }));
                        // If the effect does not load, only the viewport is restored before
                        // returning. The lines texture stays bound and no swap happens; on engine
                        // 9 without aux or save surfaces the saved target handle is disposed
                        // first.
                        if (!m_rd.CurrentEffectLoaded())
                        {
                            if (!m_rd.UseAuxSurface() && !m_rd.UseSaveSurface() && 0 <= layer.m_iOffscreenTextureRow && m_iRenderEngine == 9)
                            {
                                ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(this, ref layer.m_iOffscreenTextureRow);
                            }
                            m_rd.SetViewPort(m_rectOldClipForPersistence);
                            return;
                        }

                        m_rd.SetRenderTarget(0, ref intensityLayer.m_renderTargetTextureCombined, false);

                        if (intensityLayer.m_bUseBeginSceneEndScene)
                        {
                            m_rd.StartDrawingFrame(false);
                        }

                        m_rd.Clear(layer.m_clearColorRD, 0f, 0);

                        // old state history texture (persistent indexes).
                        m_rd.CurrentEffectSetTexture("TraceIndexDataTex", intensityLayer.m_iOffscreenTexture);

                        // new trace index texture.
                        m_rd.CurrentEffectSetTexture("NewTraceIndexDataTex", intensityLayer.m_renderTargetTextureSeriesLines);

                        // Parameter settings of "EncodeConstant" and "EncodeFactor".
                        m_rd.CurrentEffectSetTechnique("EncodeConstant");
                        m_rd.CurrentEffectSetValue("EncodeFactor", (float)intensityLayer.m_dHistoryIntensityFactor);

                        // This needs at least one palette step; an empty list throws. The
                        // intensity is divided by the last step's maximum and clamped to 0..1, so
                        // 30 with a maximum of 100 gives 0.3 and 150 gives 1. When that maximum
                        // equals the palette minimum, the raw intensity is only clamped.
                        double dMaxPaletteIndex = intensityLayer.m_palette.m_listSteps[intensityLayer.m_palette.m_listSteps.Count - 1].m_dMaxValue;
                        double dMinPaletteIndex = intensityLayer.m_palette.m_dMinValue;

                        double dTraceIntensity = intensityLayer.m_dNewTraceIntensity;
                        if (dMaxPaletteIndex - dMinPaletteIndex != 0)
                        {
                            dTraceIntensity = intensityLayer.m_dNewTraceIntensity / dMaxPaletteIndex;
                        }

                        if (dTraceIntensity > 1)
                        {
                            dTraceIntensity = 1;
                        }
                        if (dTraceIntensity < 0)
                        {
                            dTraceIntensity = 0;
                        }

                        m_rd.CurrentEffectSetValue("NewTraceIndex", (float)dTraceIntensity);

                        m_rd.CurrentEffectCommitChanges();
                        m_rd.CurrentEffectBegin();

                        m_rd.CurrentEffectBeginPass(0);
                    }
                    else
                    {
                        m_rd.SetRenderTarget(0, ref intensityLayer.m_renderTargetTextureCombined, false);

                        if (intensityLayer.m_bUseBeginSceneEndScene)
                        {
                            m_rd.StartDrawingFrame(false);
                        }

                        m_rd.Clear(layer.m_clearColorRD, 0f, 0);
                    }

                    // The history texture is drawn over the whole combined target, inside the
                    // effect pass when the encode effect is active, using the same engine 9 size
                    // rule as the begin path.
                    if (m_iRenderEngine == 9)
                    {
                        m_rd.DrawTexture(layer.m_iOffscreenTexture, 0, 0, iWidth - 1, iHeight - 1);
                    }
                    else
                    {
                        m_rd.DrawTexture(layer.m_iOffscreenTexture, 0, 0, iWidth, iHeight);
                    }

                    if (intensityLayer.m_bUseEncodeEffect)
                    {
                        m_rd.CurrentEffectEndPass();

                        // Restore state changes in effect rendering.
                        m_rd.CurrentEffectEnd();
                    }

                    if (intensityLayer.m_bUseBeginSceneEndScene)
                    {
                        m_rd.EndScene();
                    }
                    // Swapping makes the combined texture the history for the next frame and
                    // reuses the old history as the next combined target, with no copy and no new
                    // allocation.
                    int iTextureNumberTemp = intensityLayer.m_iOffscreenTexture;
                    intensityLayer.m_iOffscreenTexture = intensityLayer.m_renderTargetTextureCombined;
                    intensityLayer.m_renderTargetTextureCombined = iTextureNumberTemp;
                }
                else
                {
                    if (m_iRenderEngine == 9)
                    {
                        // Back to default view.
                        m_rd.EndScene();
                    }
                }

                // Switches back to the target remembered at begin time. On engine 9 without aux or
                // save surfaces that handle is then disposed, so the next begin call fetches it
                // again.
                m_rd.SetRenderTarget(0, ref layer.m_iOffscreenTextureRow, false);
                if (m_iRenderEngine == 9 && !m_rd.UseAuxSurface() && !m_rd.UseSaveSurface() && 0 <= layer.m_iOffscreenTextureRow)
                {
                    ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(this, ref layer.m_iOffscreenTextureRow);
                }

                // Restores the viewport saved by mBeginPersistentLayerRendering.
                m_rd.SetViewPort(m_rectOldClipForPersistence);
            }
        }
    }
}
