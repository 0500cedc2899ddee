/*
 * Renders XY line series, block series and error bars through the GDI rendering device. For a line
 * series, the code builds a clip rectangle from the sweep page, the Y segment and the visible X
 * range. It then draws error bars, line segments, point markers and event markers in that order,
 * each under an optional stencil made from the series clip areas. Incremental-update fields on
 * each series are saved, reset so coordinates are rebuilt from the axis minimum, and then put
 * back. Block series are prepared together into one multi-series draw data, which is drawn per
 * series when batched and in one pass at the end otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

using ElvaRo.Common.InternalEnums;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Views;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;

using static ElvaRo.Common.InternalExtensions.InternalExtensions;

using Gdi = ElvaRo.RenderingEngines.Gdi;

namespace ElvaRo.WPF.BindableCharting
{
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		#region DrawingMethods

		#region GDIPlusDrawingMethods:

		/// <summary>
		/// Draws every line series bound to axisX for one sweep page. It does nothing when the GDI
		/// device is null. Series are handled one after another, so the clip and stencil state set
		/// for one series is reset before the next.
		/// </summary>
		void DrawLineSeriesGDI(Axes.AxisX axisX, double xAxisMin, double xAxisMax, int sweepPageIndex, double firstValueToDraw, int pageCount)
		{
			if (m_rdGDI == null)
				return;

			IList<SeriesXY.PointLineSeriesBase> linesOfAxis = m_viewXY.GetLineSeriesOfAxisX(axisX);
			RectangleRD clientRect = m_rdGDI.GetClipRect();
			// White rectangle over the whole clip area; each stencil is built from it with the
			// clip-area shapes removed. It is disposed after the loop.
			Gdi.DrawDataGdi fillChartDD = m_rdGDI.MakeRectangle(clientRect, 0, ColorRD.White, ColorRD.White, 0);
			// Without an axis layout, Y axes are treated as layered, so no series is limited to a
			// segment.
			YAxesLayout yAxesLayout = YAxesLayout.Layered;
			if (m_viewXY.m_axisLayout != null)
			{
				yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
			}

			RectangleRD rectClipSweepPage;
			// Index 0 uses page 0's clip rectangle; any other index uses page 1's.
			if (sweepPageIndex == 0)
			{
				rectClipSweepPage = axisX.m_rectClipSweepPage0;
			}
			else
			{
				rectClipSweepPage = axisX.m_rectClipSweepPage1;
			}

			m_rdGDI.SetClipRect(GDIRectFEmpty);
			// False only for SVG file output. The flag decides whether the clip rectangle is set
			// before the stencil is built (true) or after it (false); this order is repeated for
			// each draw pass below.
			bool giveBackRange = m_dcGDI.m_destination != Destination.FileSVG;

			foreach (var ls in linesOfAxis)
			{
				// A series is drawn only if it is visible, is assigned to both an X and a Y axis,
				// and its rendering is not cancelled.
				if (ls.m_bVisible && ls.m_iAssignXAxisIndex >= 0 && ls.m_iAssignYAxisIndex >= 0 && !ls.m_bCancelRendering)
				{
					if (!ls.OwnerAndChartValidAndAxesNotNull(m_viewXY))
					{
						ls.SetSubNodeOwners(m_viewXY);
					}

					// A failed axis check throws, which ends the whole call, so series later in
					// the list are not drawn.
					if (!m_viewXY.CheckAndUpdateSeriesXAxis(ls))
						throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid x-axis or index for line series in when making draw data.", false);
					if (!m_viewXY.CheckAndUpdateSeriesYAxis(ls))
						throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid y-axis or index for line series in when making draw data.", false);

					if (ls.m_axisX != null)
					{
						Axes.AxisY yAxis = ls.m_axisY;
						if (yAxis != null)
						{
							RectangleRD rectY = rectClipSweepPage;

							float segmentTop, segmentHeight;
							// The segment bounds are used for the stacked clip and for the
							// clip-area stencil.
							yAxis.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);

							if (ls.m_bLimitYToStackSegment)
							{
								// In a layered layout the series keeps the whole sweep page
								// rectangle even when it is limited to its segment.
								if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
								{
									//Y clip region is only the area of the segment...
									RectangleRD clipRegion = new RectangleRD(m_viewXY.m_drawRoundGraphRectInside.Left, segmentTop, m_viewXY.m_drawRoundGraphRectInside.Width, segmentHeight);
									clipRegion.Intersect(rectClipSweepPage);
									rectY = clipRegion;
								}
							}

							if (sweepPageIndex == 0)
							{
								//clip based on the visible range, so series outside of the range are not included for render
								int rangeCount = axisX.m_drawingSettings.ListVisibleRangePage0.Count;
								// Only sweep page 0 narrows the clip to a visible range, and only
								// when the stored range index is inside the list.
								if (0 <= axisX.m_iVisibleRangeIndex0 && axisX.m_iVisibleRangeIndex0 < rangeCount)
								{
									AxisRange visibleRange = axisX.m_drawingSettings.ListVisibleRangePage0[axisX.m_iVisibleRangeIndex0];
									var rectRangeCropped = visibleRange.DrawRectangle;

									//[AN-20563] also include area for connecting continuous series over scale breaks
									if (ls.m_bContinuousOverScaleBreak && 0 <= visibleRange.ScaleBreakIndex)
									{
										// Adds the gap of the range's scale break, so a line
										// joining across the break is not cut off. Example: X=100,
										// Width=200, gap 10 gives Width 210. On a reversed axis X
										// also moves to 90, so the added strip is on the left
										// (90..300).
										float localAxisGap = (float)axisX.m_listScaleBreaks[visibleRange.ScaleBreakIndex].m_dGap;
										rectRangeCropped.Width += localAxisGap; // include right ScaleBreak gap
										if (axisX.m_bReversed)
											rectRangeCropped.X -= localAxisGap;
									}
									rectRangeCropped.Intersect(rectY);

									rectY = rectRangeCropped;
								}
							}

							// An empty rectangle skips the series entirely, including its markers,
							// event markers and statistics update.
							if (rectY.Width <= 0)
								continue;

							Gdi.DrawDataGdi ddStencil = null;
							if (ls.m_aClipAreas != null)
							{
								ddStencil = MakeClipAreasDrawDataGDI(ls, xAxisMin, xAxisMax, segmentTop, segmentHeight);
							}

							bool bErrorBarsEnabled = false;
							SeriesXY.FreeformPointLineSeries fpls = null;
							// Only these two series types have error bar settings. fpls is kept
							// for the freeform-specific state reset below.
							if (ls is SeriesXY.PointLineSeries)
							{
								SeriesXY.PointLineSeries pls = ls as SeriesXY.PointLineSeries;
								bErrorBarsEnabled = pls.m_errorBarSettings.m_bShowXError || pls.m_errorBarSettings.m_bShowYError;
							}
							else if (ls is SeriesXY.FreeformPointLineSeries)
							{
								fpls = ls as SeriesXY.FreeformPointLineSeries;
								bErrorBarsEnabled = fpls.m_errorBarSettings.m_bShowXError || fpls.m_errorBarSettings.m_bShowYError;
							}

							// draw error bars
							if (bErrorBarsEnabled && ls.m_iActualPointCount > 0)
							{
								// Error bars are always computed with sweep index 0, xAxisMin as
								// the first value and no rewind, whatever page is being drawn.
								List<Gdi.DrawDataGdi> ddsErrorBars = AddErrorBarsDrawDataGDI(ls, xAxisMin, xAxisMax, 0, xAxisMin, 0);

								if (giveBackRange)
									m_rdGDI.SetClipRect(rectY);

								// The stencil is rebuilt from the full-chart rectangle minus the
								// clip areas before each pass, because it is cleared after each
								// pass.
								if (ddStencil != null)
								{
									m_rdGDI.ClearStencil();
									m_rdGDI.AddDrawDataToStencil(fillChartDD);
									m_rdGDI.ExcludeDrawDataFromStencil(ddStencil);
									m_rdGDI.ApplyStencil();
								}

								if (!giveBackRange)
									m_rdGDI.SetClipRect(rectY);
								m_rdGDI.DrawWithDrawData(ddsErrorBars);

								if (ddStencil != null)
								{
									m_rdGDI.ClearStencil();
								}

							}

							// draw line segments
							if (ls.m_bLineVisible && ls.m_iActualPointCount > 0)
							{
								bool overlappingScaleBreaks = axisX.HasOverlappingEnabledScaleBreaks(sweepPageIndex);

								// cache original values (before updating) of drawing properties
								var fxLineCache = ls.m_dLinePreviousUpdateLastPointX;
								var iSamplesLineCache = ls.m_iLinePreviousUpdateLastSampleIndex;
								int fpLNPCIUI0Cache = 0;
								if (fpls != null)
								{
									fpLNPCIUI0Cache = fpls.m_iLineLastNonPointCountLimitedUpdateIndex0;
									fpls.m_iLineLastNonPointCountLimitedUpdateIndex0 = 0;
								}
								// force static cached values to be forgotten (XFree-1536)
								ls.m_iLinePreviousUpdateLastSampleIndex = -1;
								ls.m_dLinePreviousUpdateLastPointX = xAxisMin;

								//draw lines using custom class pointsegment prepared by line series
								bool bDataBreakingEnabled = ls.IsDataBreakingEnabled();

								int iStartIndex = 0;
								// On page 0, when the series has no cached page-0 line draw data,
								// conversion starts at index 1 instead of 0.
								if (0 == sweepPageIndex && 0 == ls.m_ddLineList0.Count) // ***XFree-389 0 == dataList.Count
								{
									iStartIndex = 1;
								}

								List<int[]> listLineSegmentsIndexes;

								// Returns one point array per line piece. Each array with at least
								// two points is drawn separately with the same clip and stencil.
								var wer = ls.LinePointsToCoords(xAxisMin, xAxisMax, m_iClientSizeW, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, sweepPageIndex, firstValueToDraw, iStartIndex, 0, false, out listLineSegmentsIndexes, true);
								// A null result draws no line; the points, event markers and
								// clean-up below still run.
								if (wer == null)
								{
									wer = new List<PointFloat[]>();
								}

								for (int i = 0; i < wer.Count; i++)
								{
									PointFloat[] points = wer[i];

									if (points != null && points.Length >= 2)
									{
										float dOrgLineWidth = (float)ls.m_lineStyle.m_dWidth;

										//Special LOD render case needed for really large data sets:
										if (m_renderOptions != null && m_renderOptions.m_renderOptionsViewXY != null && !m_renderOptions.m_renderOptionsViewXY.m_bGDILineSeriesCompression)
										{
											if (m_bTriggerGDIRender && points.Length != 0)
											{
												//Force minimum lines to be visible
												float dimmetric = ls.m_fPrintXMax - ls.m_fPrintXMin;
												// Example: extents 400 and 300 with 3000 points give
												// 300/1500 = 0.2. With 100 points the result is 6,
												// which the cap lowers to the original width. With
												// 20000 points it is 0.03, raised to 0.05.
												if ((ls.m_fPrintYMax - ls.m_fPrintYMin) < dimmetric)
												{
													dimmetric = ls.m_fPrintYMax - ls.m_fPrintYMin;
												}

												ls.m_lineStyle.m_dWidth = dimmetric / (points.Length / 2d);
												if (dOrgLineWidth < ls.m_lineStyle.m_dWidth)
												{
													ls.m_lineStyle.m_dWidth = dOrgLineWidth;
												}

												if (ls.m_lineStyle.m_dWidth < 0.05)
												{
													ls.m_lineStyle.m_dWidth = 0.05;
												}
											}

										}

										if (giveBackRange)
											m_rdGDI.SetClipRect(rectY);

										if (ddStencil != null)
										{
											m_rdGDI.ClearStencil();
											m_rdGDI.AddDrawDataToStencil(fillChartDD);
											m_rdGDI.ExcludeDrawDataFromStencil(ddStencil);
											m_rdGDI.ApplyStencil();
										}

										if (!giveBackRange)
											m_rdGDI.SetClipRect(rectY);

										// Line draw data takes the series style, so the scaled
										// width above is used here. The original width is put back
										// right after drawing.
										Gdi.DrawDataGdi ddLines = m_rdGDI.MakeLineDrawData(points.ToRenderingType(), bDataBreakingEnabled, ls.m_lineStyle, true);
										if (ddLines != null)
										{
											m_rdGDI.DrawWithDrawData(ddLines, true);
											ls.m_lineStyle.m_dWidth = dOrgLineWidth;
											ddLines.Dispose();
										}

										// restore static cached values if their updating was halted
										if (!overlappingScaleBreaks)
										{
											ls.m_dLinePreviousUpdateLastPointX = fxLineCache;
											ls.m_iLinePreviousUpdateLastSampleIndex = iSamplesLineCache;
											if (fpls != null)
											{
												fpls.m_iLineLastNonPointCountLimitedUpdateIndex0 = fpLNPCIUI0Cache;
											}
										}
									}
								}
							}

							// The stencil is turned off after the lines; the marker pass builds
							// its own.
							m_rdGDI.DisableStencil();

							// draw markers, disable stencil
							if (ls.m_bPointsVisible && ls.m_iActualPointCount > 0)
							{
								// cache original values (before updating) of drawing properties
								var fxPointsCache = ls.m_dPointsPreviousUpdateLastPointX;
								var iSamplesPointsCache = ls.m_iPointsPreviousUpdateLastSampleIndex;
								// force static cached values to be forgotten (XFree-1536)
								ls.m_dPointsPreviousUpdateLastPointX = xAxisMin;
								ls.m_iPointsPreviousUpdateLastSampleIndex = -1;

								if (ls is SeriesXY.FreeformPointLineSeries)
									(ls as SeriesXY.FreeformPointLineSeries).m_iPointsLastNonPointCountLimitedUpdateIndex0 = 0;

								int[] visibleSampleIndexRange;
								// Markers use sweep index 0, xAxisMin as the first value, start
								// index 1 and the series scroll-mode shift error. They also return
								// the visible sample index range used for per-point colours.
								PointFloat[] points = ls.PointsToCoords(xAxisMin, xAxisMax, m_iClientSizeW, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, 0, xAxisMin, 1, ls.m_fScrollModeShiftError, out visibleSampleIndexRange);

								if (giveBackRange)
									m_rdGDI.SetClipRect(rectY);

								if (ddStencil != null)
								{
									m_rdGDI.ClearStencil();
									m_rdGDI.AddDrawDataToStencil(fillChartDD);
									m_rdGDI.ExcludeDrawDataFromStencil(ddStencil);
									m_rdGDI.ApplyStencil();
								}

								if (!giveBackRange)
									m_rdGDI.SetClipRect(rectY);

								// Per-point colouring is off unless the series implements
								// IPerPointColoredSeries.
								PointColoringTarget pcTarget = ls is SeriesXY.IPerPointColoredSeries ? ((ls as SeriesXY.IPerPointColoredSeries).PointColoringTaget) : PointColoringTarget.Off;
								m_rdGDI.DrawWithDrawData(m_rdGDI.MakeShapeListDrawData(points.ToRenderingType(), ls.m_pointStyle.ToMarkerSymbolData(), pcTarget, visibleSampleIndexRange), true);

								// restore static cached values if their updating was halted
								ls.m_iPointsPreviousUpdateLastSampleIndex = iSamplesPointsCache;
								ls.m_dPointsPreviousUpdateLastPointX = fxPointsCache;
							}

							// The stencil is disposed before event markers, so event markers are
							// drawn without the clip areas, and always with sweep index 0.
							ElvaRo.RenderingEngine.DrawData.Dispose(ddStencil);

							// draw event markers
							DrawSeriesEventMarkersGDI(xAxisMin, xAxisMax, ls, 0);

							// Leaves the device with no stencil for the next series.
							m_rdGDI.ClearStencil();
							m_rdGDI.DisableStencil();

							//save visible x range for statistics
							ls.m_stat.VisibleXMin = xAxisMin;
						}
					}
				}
			}
			ElvaRo.RenderingEngine.DrawData.Dispose(fillChartDD);
		}

		/// <summary>
		/// Draws a list of block series for one sweep page. PrepareSeriesForRendering can stop the
		/// call, and it also reports whether drawing is batched (each series drawn in the loop) or
		/// done in one pass at the end.
		/// </summary>
		void DrawBlockSeriesGDI(List<SeriesXY.BlockSeriesBase> listSeries, Axes.AxisX axisX, double minimum, double maximum, int sweepPageIndex, int sweepPageCount)
		{
			bool isBatched = false;
			if (!m_viewXY.PrepareSeriesForRendering<SeriesXY.BlockSeriesBase>(minimum, maximum, m_rdGDI, sweepPageIndex, sweepPageCount, listSeries, out isBatched))
				return;

			RectangleRD rectClipSweepPage;
			if (sweepPageIndex == 0)
			{
				rectClipSweepPage = axisX.m_rectClipSweepPage0;
			}
			else
			{
				rectClipSweepPage = axisX.m_rectClipSweepPage1;
			}


			YAxesLayout yAxesLayout = YAxesLayout.Layered;
			if (m_viewXY.m_axisLayout != null)
			{
				yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
			}

			// Inverts the current anti-alias state for the block drawing. It is switched off again
			// at the end.
			m_rdGDI.EnableAntiAlias(!m_rdGDI.AntiAliasActive());
			// Graph width in pixels from the chart's client width and margins; for example 800 −
			// 50 − 30 = 720.
			int iGraphWidth = m_iClientSizeW - m_iMarginLeft - m_iMarginRight;
			bool reversedX = axisX.m_bReversed;

			//build multiseriesRenderingData if not already built
			int seriesCount = listSeries.Count;

			// The shared properties are reused while the series count matches the first dimension
			// of AllStartIndex, and are rebuilt otherwise.
			if (m_multiSeriesCommonProperties == null || m_multiSeriesCommonProperties.AllStartIndex.GetLength(0) != seriesCount)
				m_multiSeriesCommonProperties = new MultiSeriesCommonProperties(seriesCount);

			//ensure arrays will be gone through:
			ColorRD[] colors = new ColorRD[seriesCount];
			float[][] fSinglePointsArray = new float[seriesCount][];
			double[][,] blockPolygons = new double[seriesCount][,];
			float[][][] vertexBuffers = new float[seriesCount][][];
			float[][][,] multisamplingIndicesBlocks = new float[seriesCount][][,];
			double[][][,] interpolatedBlocks = new double[seriesCount][][,];

			GDIMultiseriesProperties gdiMultiseriesProperties = new GDIMultiseriesProperties(seriesCount);
			for (int i = 0; i < seriesCount; i++)
			{
				// Forces each series to rebuild all its draw data from its blocks.
				listSeries[i].m_bRefreshAllDDFromBlocks = true;
				listSeries[i].RefreshRenderingData(minimum, maximum, sweepPageIndex, sweepPageCount,
					ref colors, ref fSinglePointsArray, ref blockPolygons, ref vertexBuffers,
					ref multisamplingIndicesBlocks, ref interpolatedBlocks,
					iGraphWidth, reversedX, m_multiSeriesCommonProperties,
					true, i);
				//Segment properties:
				float segmentTop, segmentHeight;
				listSeries[i].m_axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);

				// Colour, segment limits, axes and X range are recorded per series index, because
				// the multi-series draw data handles all series at once.
				m_multiSeriesCommonProperties.Color[i] = listSeries[i].m_color;

				gdiMultiseriesProperties.LimitStyle[i] = listSeries[i].m_eLimitYToSegment;
				gdiMultiseriesProperties.SegmentHeight[i] = segmentHeight;
				gdiMultiseriesProperties.SegmentTop[i] = segmentTop;
				gdiMultiseriesProperties.XAxis[i] = listSeries[i].m_axisX;
				gdiMultiseriesProperties.YAxis[i] = listSeries[i].m_axisY;
				gdiMultiseriesProperties.XAxisMin[i] = minimum;
				gdiMultiseriesProperties.XAxisMax[i] = maximum;
			}

			//prepare gdi drawing:
			bool giveBackRange = m_dcGDI.m_destination != Destination.FileSVG;

			ElvaRo.RenderingEngine.DrawData ddPrepared = null;
			// Builds one draw data object for all series. Series i is later drawn from it by
			// index, or all at once with index -1.
			m_rdGDI.UpdateMultiSeriesDrawData(ref ddPrepared,
				blockPolygons, vertexBuffers, interpolatedBlocks,
				m_multiSeriesCommonProperties, gdiMultiseriesProperties);

			for (int i = 0; i < seriesCount; i++)
			{
				var bs = listSeries[i];

				// Skips hidden or unassigned series, and series with no point to render and no
				// visible series marker in the range.
				if (!bs.m_bVisible || bs.m_iAssignXAxisIndex < 0 || bs.m_iAssignYAxisIndex < 0
					|| (bs.m_iPointCountToRender < 1 && !bs.IsAtLeastOneSeriesMarkerVisible(minimum, maximum)))
					continue;

				Axes.AxisY blockAxisY = bs.m_axisY;
				if (blockAxisY == null || bs.m_axisX == null)
					continue;

				// The visible range is read only when the index is inside ListVisibleRangePage0;
				// otherwise the sweep page clip is used.
				int rangeCount = axisX.m_drawingSettings.ListVisibleRangePage0.Count;
				// The range rectangle is used only when the index is in range; otherwise the sweep
				// page clip is used directly.
				RectangleRD curRangeRect = (0 <= axisX.m_iVisibleRangeIndex0 && axisX.m_iVisibleRangeIndex0 < rangeCount)
					? axisX.m_drawingSettings.ListVisibleRangePage0[axisX.m_iVisibleRangeIndex0].DrawRectangle
					: rectClipSweepPage;
				RectangleRD clipRecForRange = curRangeRect;

				if (0 <= axisX.m_iVisibleRangeIndex0 && axisX.m_iVisibleRangeIndex0 < rangeCount)
				{
					clipRecForRange.Intersect(rectClipSweepPage);
				}

				//AN-6751 Clip lines reaching outside the segment top and bottom:
				RectangleRD cropY = rectClipSweepPage;
				// Only series with more than one point to render are clipped, drawn and given
				// event markers.
				if (1 < bs.m_iPointCountToRender)
				{
					float segmentTop, segmentHeight;
					blockAxisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);

					if (bs.m_eLimitYToSegment == LimitYToSegment.Clip)
					{
						if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
						{
							RectangleRD clipRegion = default(RectangleRD);
							// With the border drawn over the series, the segment clip spans the
							// full inner graph width. With the border behind the series, it spans
							// only the current range's width.
							if (!m_viewXY.Border.m_RenderBehindSeries)
							{
								clipRegion = new RectangleRD(m_viewXY.m_drawRoundGraphRectInside.Left, segmentTop, m_viewXY.m_drawRoundGraphRectInside.Width, segmentHeight);
							}
							else
							{
								clipRegion = new RectangleRD(curRangeRect.X, segmentTop, curRangeRect.Width, segmentHeight);
							}

							clipRegion.Intersect(rectClipSweepPage);
							cropY = clipRegion;
						}
					}

					// On page 0 with a valid range, the clip is also narrowed to that range.
					if (0 == sweepPageIndex && 0 <= axisX.m_iVisibleRangeIndex0 && axisX.m_iVisibleRangeIndex0 < rangeCount)
					{
						RectangleRD rYIntersected = curRangeRect;
						rYIntersected.Intersect(cropY);
						cropY = rYIntersected;
					}

					if (cropY.Width <= 0)
						continue;

					// In batched mode the clip is set around the stencil in the same order as for
					// line series. In non-batched mode it is stored per series instead.
					if (isBatched && giveBackRange)
					{
						//give back clip rect for batched series
						m_rdGDI.SetClipRect(cropY);
					}

					//create stencil for area-chart
					Gdi.DrawDataGdi ddStencil = null;
					if (bs.m_aClipAreas != null)
					{
						ddStencil = MakeClipAreasDrawDataGDI(bs, minimum, maximum, segmentTop, segmentHeight);

						// In batched mode the stencil is applied to the device right away from the
						// shared fill stencil, so the clip-area draw data can be disposed at once.
						// Non-batched mode keeps it in ClipAreas for the final render.
						if (isBatched)
						{
							//We can't use same stencil in two DrawDatas that are cached!:
							m_rdGDI.ClearStencil(m_colorStencilClear);
							m_rdGDI.DrawDataAsStencil(m_ddFillChartStencilGDI);
							m_rdGDI.ExcludeDrawDataFromStencil(ddStencil);
							m_rdGDI.ApplyStencil();
							object stencilToDispose = ddStencil;
							ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref stencilToDispose);
						}
					}

					if (isBatched && !giveBackRange)
					{
						//give back clip rect for batched series
						m_rdGDI.SetClipRect(cropY);
					}

					//Clamp values:
					double localYMin = double.MinValue;
					double localYMax = double.MaxValue;
					if (bs.m_eLimitYToSegment == LimitYToSegment.ClampToSegment)
					{
						localYMin = bs.m_axisY.m_dMinimum;
						localYMax = bs.m_axisY.m_dMaximum;
					}
					m_multiSeriesCommonProperties.YAxisMinMax[i, 0] = localYMin;
					m_multiSeriesCommonProperties.YAxisMinMax[i, 1] = localYMax;

					// Highlighted series are drawn 2 pixels wider.
					float lineWidth = (float)bs.m_dLineWidth;
					if (bs.IsHighlighted())
						lineWidth += 2;

					m_multiSeriesCommonProperties.LineWidth[i] = lineWidth;

					// Batched mode draws series i now. Otherwise its clip rectangle, stencil, fill
					// and clear colour are stored so the single render after the loop can use
					// them.
					if (isBatched) //We draw now
					{
						m_rdGDI.RenderMultiSeriesDrawData(ddPrepared, m_multiSeriesCommonProperties, giveBackRange, i);
					}
					else
					{
						//we have to set additional properties manually:
						m_multiSeriesCommonProperties.ClipRects[i] = cropY;
						m_multiSeriesCommonProperties.ClipAreas[i] = ddStencil;
						m_multiSeriesCommonProperties.Fill = m_ddFillChartStencil;
						m_multiSeriesCommonProperties.StencilClearColor = m_colorStencilClear;
						//render will be done all together in the end
					}

					if (bs.m_aClipAreas != null)
					{
						m_rdGDI.DisableStencil();
					}

					// Event markers are drawn here only in batched mode.
					if (isBatched)
						DrawSeriesEventMarkersGDI(minimum, maximum, bs, sweepPageIndex);
				}
			} //*Series for

			//Draw bulk if not batched:
			if (!isBatched)
			{
				m_rdGDI.RenderMultiSeriesDrawData(ddPrepared, m_multiSeriesCommonProperties, giveBackRange, -1);
			}

			// Resets the device to the sweep page clip, no anti-aliasing and counter-clockwise
			// culling after the blocks.
			m_rdGDI.SetClipRect(rectClipSweepPage);
			m_rdGDI.EnableAntiAlias(false);
			m_rdGDI.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.CullMode, Cull.CounterClockwise);
		}

		/// <summary>
		/// Builds error bar line draw data for one series, listing X bars before Y bars. The list
		/// is empty unless the series is a point-line or freeform point-line series whose points
		/// type is ErrorPoints and whose error coordinates are not empty.
		/// </summary>
		List<Gdi.DrawDataGdi> AddErrorBarsDrawDataGDI(SeriesXY.PointLineSeriesBase ls, double xAxisMin, double xAxisMax, int sweepPageIndex, double firstValueToDraw, int iSeekStartPointsRewind)
		{
			List<Gdi.DrawDataGdi> ddCollected = new List<Gdi.DrawDataGdi>();

			if (ls is SeriesXY.PointLineSeries || ls is SeriesXY.FreeformPointLineSeries)
			{
				SeriesXY.PointLineSeries pls = ls as SeriesXY.PointLineSeries;
				SeriesXY.FreeformPointLineSeries fpls = ls as SeriesXY.FreeformPointLineSeries;

				ErrorBarSettings errorBarSettings = null;
				List<Gdi.DrawDataGdi> ddsXErrors = new List<Gdi.DrawDataGdi>();
				List<Gdi.DrawDataGdi> ddsYErrors = new List<Gdi.DrawDataGdi>();
				bool isCorrectPointType = false;

				if (pls != null)
				{
					errorBarSettings = pls.m_errorBarSettings;
					isCorrectPointType = pls.m_pointsType == PointsType.ErrorPoints;
				}
				else if (fpls != null)
				{
					errorBarSettings = fpls.m_errorBarSettings;
					isCorrectPointType = fpls.m_pointsType == PointsType.ErrorPoints;
				}

				if (errorBarSettings != null && isCorrectPointType)
				{
					if (errorBarSettings.m_bShowXError || errorBarSettings.m_bShowYError)
					{
						int sideLineLength = errorBarSettings.m_iEndLength;

						SeriesXY.SeriesErrorPoint[] coords = null;

						if (pls != null)
						{
							// The incremental-update state is saved and reset around
							// PointsToErrorCoords and always put back afterwards, so error bars do
							// not change the state that later line updates use.
							int iRangeSeekStartPointIndexCache = pls.m_iEBLastRangeSeekStartPointIndex0;
							int iUpdatePointsCache = pls.m_iEBPreviousUpdateLastSampleIndex;
							double fWorldXCache = pls.m_dEBPreviousUpdateLastPointX;
							// force static cached values to be ignored (XFree-1536)
							pls.m_iEBLastRangeSeekStartPointIndex0 = 0;
							pls.m_iEBPreviousUpdateLastSampleIndex = -1;
							pls.m_dEBPreviousUpdateLastPointX = xAxisMin;

							coords = pls.PointsToErrorCoords(xAxisMin, xAxisMax, m_iClientSizeW, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, sweepPageIndex, firstValueToDraw, iSeekStartPointsRewind);

							// restore static cached values if their updating was halted (XFree-1536)
							pls.m_iEBLastRangeSeekStartPointIndex0 = iRangeSeekStartPointIndexCache;
							pls.m_iEBPreviousUpdateLastSampleIndex = iUpdatePointsCache;
							pls.m_dEBPreviousUpdateLastPointX = fWorldXCache;

						}
						else
						{
							int iRangeSeekStartPointIndexCache = fpls.m_iEBLastNonPointCountLimitedUpdateIndex0;
							// force static cached value(s) to be ignored (XFree-1536)
							fpls.m_iEBLastNonPointCountLimitedUpdateIndex0 = 0;

							coords = fpls.PointsToErrorCoords(xAxisMin, xAxisMax, m_iClientSizeW, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, sweepPageIndex, firstValueToDraw, iSeekStartPointsRewind);

							// restore static cached values if their updating was halted (XFree-1536)
							fpls.m_iEBLastNonPointCountLimitedUpdateIndex0 = iRangeSeekStartPointIndexCache;
						}

						int pointsLength = 0;
						if (coords != null)
							pointsLength = coords.Length;
						if (errorBarSettings.m_bShowXError)
						{
							if (pointsLength > 0)
							{
								// Six points per data point, in pairs: 0–1 is the horizontal bar,
								// 2–3 the left end cap, and 4–5 the right end cap.
								PointFloat[] errorBarPoints = new PointFloat[pointsLength * 6];
								float thicknessPerTwo = errorBarSettings.m_iXThickness / 2f;
								for (int i = 0; i < pointsLength; i++)
								{
									float fex = (float)coords[i].X;
									float fey = (float)coords[i].Y;

									// The bar ends are pulled in by half the bar thickness.
									// Example: X=100, minus error 10, plus error 15, thickness 4
									// gives a bar from 92 to 113 with caps at 90 and 115.
									errorBarPoints[i * 6].X = (float)(fex - coords[i].ErrorXMinus + thicknessPerTwo);
									errorBarPoints[i * 6].Y = fey;

									errorBarPoints[i * 6 + 1].X = (float)(fex + coords[i].ErrorXPlus - thicknessPerTwo);
									errorBarPoints[i * 6 + 1].Y = fey;

									errorBarPoints[i * 6 + 2].X = (float)(fex - coords[i].ErrorXMinus);
									// Integer division: an end length of 5 gives a cap from Y−2 to
									// Y+3.
									errorBarPoints[i * 6 + 2].Y = fey - (sideLineLength / 2);

									errorBarPoints[i * 6 + 3].X = (float)(fex - coords[i].ErrorXMinus);
									errorBarPoints[i * 6 + 3].Y = errorBarPoints[i * 6 + 2].Y + (sideLineLength);

									errorBarPoints[i * 6 + 4].X = (float)(fex + coords[i].ErrorXPlus);
									errorBarPoints[i * 6 + 4].Y = errorBarPoints[i * 6 + 2].Y;

									errorBarPoints[i * 6 + 5].X = (float)(fex + coords[i].ErrorXPlus);
									errorBarPoints[i * 6 + 5].Y = errorBarPoints[i * 6 + 3].Y;
								}

								LineStyle xErrorLineStyle = new LineStyle(null);
								xErrorLineStyle.m_dWidth = errorBarSettings.m_iXThickness;
								xErrorLineStyle.m_color = errorBarSettings.m_colorX;
								// Blink highlight counts one more active effect and mixes the
								// colour 50 with the blink gradient. Any other highlight mixes it
								// with the simple highlight gradient.
								if (ls.IsHighlighted())
								{
									if (ls.m_mouseHighlight == Highlight.Blink)
									{
										m_iActiveEffectCount++;
										xErrorLineStyle.m_color = xErrorLineStyle.m_color.CalculateGradient(m_colorBlinkGradient, 50);
									}
									else
									{
										xErrorLineStyle.m_color = xErrorLineStyle.m_color.CalculateGradient(DefaultColors.SimpleHighlightGradient.ToColorRD(), 50);
									}
								}

								ddsXErrors.Add(m_rdGDI.MakeLineDrawData(errorBarPoints.ToRenderingType(), true, xErrorLineStyle, true));

								// The temporary line style is disposed once the draw data has been
								// made from it.
								xErrorLineStyle.Dispose();
							}
						}

						if (errorBarSettings.m_bShowYError)
						{
							if (coords != null && 0 < pointsLength)
							{
								PointFloat[] errorBarPoints = new PointFloat[pointsLength * 6];
								float thicknessPerTwo = errorBarSettings.m_iYThickness / 2f;
								// On a reversed Y axis the half-thickness inset changes sign, so
								// the bar ends stay pulled in toward the point.
								if (ls.m_axisY.m_bReversed)
									thicknessPerTwo = -thicknessPerTwo;

								for (int i = 0; i < pointsLength; i++)
								{
									float fex = (float)coords[i].X;
									float fey = (float)coords[i].Y;

									errorBarPoints[i * 6].X = fex;
									// Y bars mirror the X layout: 0–1 is the vertical bar, 2–3 the
									// cap at Y plus the upper error, and 4–5 the cap at Y minus
									// the lower error.
									errorBarPoints[i * 6].Y = (float)(fey + coords[i].ErrorYPlus - thicknessPerTwo);

									errorBarPoints[i * 6 + 1].X = fex;
									errorBarPoints[i * 6 + 1].Y = (float)(fey - coords[i].ErrorYMinus + thicknessPerTwo);

									errorBarPoints[i * 6 + 2].X = fex - (sideLineLength / 2);
									errorBarPoints[i * 6 + 2].Y = (float)(fey + coords[i].ErrorYPlus);

									errorBarPoints[i * 6 + 3].X = errorBarPoints[i * 6 + 2].X + (sideLineLength);
									errorBarPoints[i * 6 + 3].Y = (float)(fey + coords[i].ErrorYPlus);

									errorBarPoints[i * 6 + 4].X = errorBarPoints[i * 6 + 2].X;
									errorBarPoints[i * 6 + 4].Y = (float)(fey - coords[i].ErrorYMinus);

									errorBarPoints[i * 6 + 5].X = errorBarPoints[i * 6 + 3].X;
									errorBarPoints[i * 6 + 5].Y = (float)(fey - coords[i].ErrorYMinus);
								}

								LineStyle yErrorLineStyle = new LineStyle(null);
								yErrorLineStyle.m_dWidth = errorBarSettings.m_iYThickness;
								yErrorLineStyle.m_color = errorBarSettings.m_colorY;
								if (ls.IsHighlighted())
								{
									if (ls.m_mouseHighlight == Highlight.Blink)
									{
										m_iActiveEffectCount++;
										yErrorLineStyle.m_color = yErrorLineStyle.m_color.CalculateGradient(m_colorBlinkGradient, 50);
									}
									else
									{
										yErrorLineStyle.m_color = yErrorLineStyle.m_color.CalculateGradient(DefaultColors.SimpleHighlightGradient.ToColorRD(), 50);
									}
								}

								ddsYErrors.Add(m_rdGDI.MakeLineDrawData(errorBarPoints.ToRenderingType(), true, yErrorLineStyle, true));

								yErrorLineStyle.Dispose();
							}
						}
					}
				}

				// X error draw data comes first, then Y, so X bars are drawn before Y bars.
				ddCollected.AddRange(ddsXErrors);
				ddCollected.AddRange(ddsYErrors);
			}

			return ddCollected;
		}

		#endregion

		#endregion // End of DrawingMethods
	}
}
