// The GDI page pass's line, block and stock series and the series event marker's Y-axis ticks (LanneRen.HighLowAndErrorBars
// CreateErrorBarPrimitives builds the error bars).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.Common.InternalEnums;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngines.Gdi;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.ViewXY;
using static ElvaRo.Common.InternalExtensions.InternalExtensions;
using Gdi = ElvaRo.RenderingEngines.Gdi;
using LineJointMitering = ElvaRo.RenderingDefinitions.LineJointMitering;

namespace ElvaRo.WPF.Charting
{
    partial class LightningChart
    {
		void DrawLineSeriesGDI(Axes.AxisX axisX, double xAxisMin, double xAxisMax, int sweepPageIndex, double firstValueToDraw, int pageCount)
		{
			if (m_rdGDI == null)
				return;

			IList<SeriesXY.PointLineSeriesBase> linesOfAxis = m_viewXY.GetLineSeriesOfAxisX(axisX);
			RectangleRD clientRect = m_rdGDI.GetClipRect();
			Gdi.DrawDataGdi fillChartDD = m_rdGDI.MakeRectangle(clientRect, 0, ColorRD.White, ColorRD.White, 0);
			YAxesLayout yAxesLayout = YAxesLayout.Layered;
			if (m_viewXY.m_axisLayout != null)
			{
				yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
			}

			RectangleRD rectClipSweepPage;
			if (sweepPageIndex == 0)
			{
				rectClipSweepPage = axisX.m_rectPrimaryRange;
			}
			else
			{
				rectClipSweepPage = axisX.m_rectSecondaryRange;
			}

			// The clip is cleared first so that drawing the preceding series leaves no clip rect
			// behind.
			m_rdGDI.SetClipRect(RectangleRD.Empty);
			bool giveBackRange = rbjfw.m_destination != Destination.FileSVG;

			foreach (var ls in linesOfAxis)
			{
				if (ls.m_bVisible && ls.m_iAssignXAxisIndex >= 0 && ls.m_iAssignYAxisIndex >= 0 && !ls.m_bCancelRendering)
				{
					if (!ls.CanHighlight(m_viewXY))
					{
						ls.SetNewParent(m_viewXY);
					}

					if (!m_viewXY.AssignSeriesXAxis(ls))
						throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid x-axis or index for line series in when making draw data.", false);
					if (!m_viewXY.AssignSeriesYAxis(ls))
						throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid y-axis or index for line series in when making draw data.", false);

					if (ls.m_axisX != null)
					{
						Axes.AxisY yAxis = ls.m_axisY;
						if (yAxis != null)
						{
							RectangleRD rectY = rectClipSweepPage;

							float segmentTop, segmentHeight;
							yAxis.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);

							// Segment clipping applies only in stacked or segmented layouts. In
							// layered layout the segment spans the whole graph anyway.
							if (ls.m_bLimitYToStackSegment)
							{
								if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
								{
									//Y clip region is only the area of the segment...
									RectangleRD clipRegion = new RectangleRD(m_viewXY.rblup.Left, segmentTop, m_viewXY.rblup.Width, segmentHeight);
									clipRegion.Intersect(rectClipSweepPage);
									rectY = clipRegion;
								}
							}

							// On sweep page 0 the clip is narrowed to the current visible range of
							// the X axis. Other pages keep only the segment and page clip.
							if (sweepPageIndex == 0)
							{
								//clip based on the visible range, so series outside of the range are not included for render
								int rangeCount = axisX.m_segments.ListVisibleRangePage0.Count;
								if (0 <= axisX.m_iVisibleRangeIndex0 && axisX.m_iVisibleRangeIndex0 < rangeCount)
								{
									AxisRange visibleRange = axisX.m_segments.ListVisibleRangePage0[axisX.m_iVisibleRangeIndex0];
									var rectRangeCropped = visibleRange.DrawRectangle;

									//[AN-20563] also include area for connecting continuous series over scale breaks
									if (ls.m_bContinuousOverScaleBreak && 0 <= visibleRange.ScaleBreakIndex)
									{
										float localAxisGap = (float)axisX.m_listScaleBreaks[visibleRange.ScaleBreakIndex].m_dGap;
										rectRangeCropped.Width += localAxisGap; // include right ScaleBreak gap
										if (axisX.m_bReversed)
											rectRangeCropped.X -= localAxisGap;
									}
									rectRangeCropped.Intersect(rectY);

									rectY = rectRangeCropped;
								}
							}

							// An empty intersection means the series lies outside the visible
							// range and is not drawn at all.
							if (rectY.Width <= 0)
								continue;

							Gdi.DrawDataGdi ddStencil = null;
							if (ls.m_aClipAreas != null)
							{
								ddStencil = MakeClipAreasDrawDataGDI(ls, xAxisMin, xAxisMax, segmentTop, segmentHeight);
							}

							bool bErrorBarsEnabled = false;
							SeriesXY.FreeformPointLineSeries fpls = null;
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
							if (bErrorBarsEnabled && ls.m_iPointCount > 0)
							{
								List<Gdi.DrawDataGdi> ddsErrorBars = CreateErrorBarPrimitives(ls, xAxisMin, xAxisMax, 0, xAxisMin, 0);

								// SVG output sets the clip rect after the stencil is applied, and
								// other destinations set it before. The order matters because
								// applying the stencil and setting the clip interact differently
								// per destination.
								if (giveBackRange)
									m_rdGDI.SetClipRect(rectY);

								if (ddStencil != null)
								{
									// The stencil is everything inside the client rect except the
									// clip areas. Drawing is masked out where the series' clip
									// areas lie.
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
									// Only non-empty draw data is drawn, and the series line width
									// is restored only here. When MakeLineDrawData returns null,
									// the LOD-adjusted width stays on the series.
									m_rdGDI.ClearStencil();
								}

							}

							// draw line segments
							if (ls.m_bLineVisible && ls.m_iPointCount > 0)
							{
								bool overlappingScaleBreaks = axisX.HasScaleBreaksInRange(sweepPageIndex);

								// cache original values (before updating) of drawing properties
								var fxLineCache = ls.rbnuo;
								var iSamplesLineCache = ls.rbneh;
								int fpLNPCIUI0Cache = 0;
								if (fpls != null)
								{
									fpLNPCIUI0Cache = fpls.m_iLineStartIndexMain;
									fpls.m_iLineStartIndexMain = 0;
								}
								// force static cached values to be forgotten (XFree-1536)
								ls.rbneh = -1;
								ls.rbnuo = xAxisMin;

								//draw lines using custom class pointsegment prepared by line series
								bool bDataBreakingEnabled = ls.IsDataBreakingEnabled();

								int iStartIndex = 0;
								// On the first sweep page, an empty line draw data list makes
								// conversion start from index 1 instead of 0.
								if (0 == sweepPageIndex && 0 == ls.rbnug.Count) // ***XFree-389 0 == dataList.Count
								{
									iStartIndex = 1;
								}

								List<int[]> listLineSegmentsIndexes;

								var wer = ls.GetLineCoordinates(xAxisMin, xAxisMax, rbixd, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, sweepPageIndex, firstValueToDraw, iStartIndex, 0, false, out listLineSegmentsIndexes, true);
								// A null result draws no line; the points, event markers and
								// clean-up below still run.
								if (wer == null)
								{
									wer = new List<PointFloat[]>();
								}

								for (int i = 0; i < wer.Count; i++)
								{
									PointFloat[] points = wer[i];

									// A line needs at least two points; shorter segment arrays are
									// skipped.
									if (points != null && points.Length >= 2)
									{
										float dOrgLineWidth = (float)ls.m_lineStyle.m_dWidth;

										//Special LOD render case needed for really large data sets:
										if (m_renderOptions != null && m_renderOptions.m_renderOptionsViewXY != null && !m_renderOptions.m_renderOptionsViewXY.m_bGDILineSeriesCompression)
										{
											if (m_bTriggerGDIRender && points.Length != 0)
											{
												//Force minimum lines to be visible
												float dimmetric = ls.rbnuc - ls.rbnub;
												if ((ls.rbnue - ls.rbnud) < dimmetric)
												{
													dimmetric = ls.rbnue - ls.rbnud;
												}

												// LOD width is the smaller plot extent divided by
												// the segment count. For example, a 400 px extent
												// with 20000 points gives 400 / 10000 = 0.04, which
												// is below the 0.05 floor, so 0.05 is used. The
												// width never exceeds the style's own width.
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

										// The line style passed here may carry the LOD-reduced
										// width computed above. The original width is put back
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
											ls.rbnuo = fxLineCache;
											ls.rbneh = iSamplesLineCache;
											if (fpls != null)
											{
												fpls.m_iLineStartIndexMain = fpLNPCIUI0Cache;
											}
										}
									}
								}
							}

							// Markers are drawn without the clip-area stencil from the line pass.
							// The stencil is rebuilt below only if clip areas exist.
							m_rdGDI.DisableStencil();

							// draw markers, disable stencil
							if (ls.m_bPointsVisible && ls.m_iPointCount > 0)
							{
								// cache original values (before updating) of drawing properties
								var fxPointsCache = ls.rbntv;
								var iSamplesPointsCache = ls.rbnty;
								// force static cached values to be forgotten (XFree-1536)
								ls.rbntv = xAxisMin;
								ls.rbnty = -1;

								if (ls is SeriesXY.FreeformPointLineSeries)
									(ls as SeriesXY.FreeformPointLineSeries).m_iPointStartIndexMain = 0;

								int[] visibleSampleIndexRange;
								// Markers are always converted as sweep page 0 starting from
								// xAxisMin, whatever sweep page this call is for.
								PointFloat[] points = ls.GetPointCoordinates(xAxisMin, xAxisMax, rbixd, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, 0, xAxisMin, 1, ls.rbnuq, out visibleSampleIndexRange);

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

								PointColoringTarget pcTarget = ls is SeriesXY.IPerPointColoredSeries ? ((ls as SeriesXY.IPerPointColoredSeries).PointColoringTaget) : PointColoringTarget.Off;
								m_rdGDI.DrawWithDrawData(m_rdGDI.MakeShapeListDrawData(points.ToRenderingType(), ls.m_pointStyle.ToMarkerSymbolData(), pcTarget, visibleSampleIndexRange), true);

								// restore static cached values if their updating was halted
								ls.rbnty = iSamplesPointsCache;
								ls.rbntv = fxPointsCache;
							}

							// The stencil draw data is disposed once per series, after every pass
							// that used it.
							ElvaRo.RenderingEngine.DrawData.Dispose(ddStencil);

							// draw event markers
							DrawSeriesEventMarkers(xAxisMin, xAxisMax, ls, 0);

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

		void DrawBlockSeriesGDI(List<SeriesXY.BlockSeriesBase> listSeries, Axes.AxisX axisX, double minimum, double maximum, int sweepPageIndex, int sweepPageCount)
		{
			bool isBatched = false;
			if (!m_viewXY.PrepareSeriesForRendering<SeriesXY.BlockSeriesBase>(minimum, maximum, m_rdGDI, sweepPageIndex, sweepPageCount, listSeries, out isBatched, out _))
				return;

			RectangleRD rectClipSweepPage;
			if (sweepPageIndex == 0)
			{
				rectClipSweepPage = axisX.m_rectPrimaryRange;
			}
			else
			{
				rectClipSweepPage = axisX.m_rectSecondaryRange;
			}


			YAxesLayout yAxesLayout = YAxesLayout.Layered;
			if (m_viewXY.m_axisLayout != null)
			{
				yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
			}

			// This toggles anti-aliasing relative to its current state. It is reset to off at the
			// end.
			m_rdGDI.EnableAntiAlias(!m_rdGDI.AntiAliasActive());
			int iGraphWidth = rbixd - rbjex - rbjez;
			bool reversedX = axisX.m_bReversed;

			//build multiseriesRenderingData if not already built
			int seriesCount = listSeries.Count;

			// Common properties are reused between calls and rebuilt only when the series count
			// changes.
			if (rbjft == null || rbjft.AllStartIndex.GetLength(0) != seriesCount)
				rbjft = new MultiSeriesCommonProperties(seriesCount);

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
				// Forces every series to rebuild its draw data from blocks, so no cached GPU-side
				// data is used for GDI output.
				listSeries[i].rbnef = true;
				listSeries[i].RefreshRenderingData(minimum, maximum, sweepPageIndex, sweepPageCount,
					ref colors, ref fSinglePointsArray, ref blockPolygons, ref vertexBuffers,
					ref multisamplingIndicesBlocks, ref interpolatedBlocks,
					iGraphWidth, reversedX, rbjft,
					true, i, true);
				//Segment properties:
				float segmentTop, segmentHeight;
				listSeries[i].m_axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);

				rbjft.Color[i] = listSeries[i].m_color;

				gdiMultiseriesProperties.LimitStyle[i] = listSeries[i].m_eLimitYToSegment;
				gdiMultiseriesProperties.SegmentHeight[i] = segmentHeight;
				gdiMultiseriesProperties.SegmentTop[i] = segmentTop;
				gdiMultiseriesProperties.XAxis[i] = listSeries[i].m_axisX;
				gdiMultiseriesProperties.YAxis[i] = listSeries[i].m_axisY;
				gdiMultiseriesProperties.XAxisMin[i] = minimum;
				gdiMultiseriesProperties.XAxisMax[i] = maximum;
			}

			//prepare gdi drawing:
			bool giveBackRange = rbjfw.m_destination != Destination.FileSVG;

			ElvaRo.RenderingEngine.DrawData ddPrepared = null;
			// One prepared draw data holds all series. It is rendered per series when batched, or
			// once at the end otherwise.
			m_rdGDI.UpdateMultiSeriesDrawData(ref ddPrepared,
				blockPolygons, vertexBuffers, interpolatedBlocks,
				rbjft, gdiMultiseriesProperties);

			for (int i = 0; i < seriesCount; i++)
			{
				var bs = listSeries[i];

				if (!bs.m_bVisible || bs.m_iAssignXAxisIndex < 0 || bs.m_iAssignYAxisIndex < 0
					|| (bs.rbncy < 1 && !bs.rbjxe(minimum, maximum)))
					continue;

				Axes.AxisY blockAxisY = bs.m_axisY;
				if (blockAxisY == null || bs.m_axisX == null)
					continue;

				// The visible range is read only when the index is inside ListVisibleRangePage0;
				// otherwise the sweep page clip is used.
				int rangeCount = axisX.m_segments.ListVisibleRangePage0.Count;
				RectangleRD curRangeRect = (0 <= axisX.m_iVisibleRangeIndex0 && axisX.m_iVisibleRangeIndex0 < rangeCount)
					? axisX.m_segments.ListVisibleRangePage0[axisX.m_iVisibleRangeIndex0].DrawRectangle
					: rectClipSweepPage;
				RectangleRD clipRecForRange = curRangeRect;

				if (0 <= axisX.m_iVisibleRangeIndex0 && axisX.m_iVisibleRangeIndex0 < rangeCount)
				{
					clipRecForRange.Intersect(rectClipSweepPage);
				}

				//AN-6751 Clip lines reaching outside the segment top and bottom:
				RectangleRD cropY = rectClipSweepPage;
				// Series with fewer than two points to render skip clipping and drawing entirely
				// here, even if markers are visible.
				if (1 < bs.rbncy)
				{
					float segmentTop, segmentHeight;
					blockAxisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);

					if (bs.m_eLimitYToSegment == LimitYToSegment.Clip)
					{
						if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
						{
							RectangleRD clipRegion = default(RectangleRD);
							if (!m_viewXY.Border.m_RenderBehindSeries)
							{
								clipRegion = new RectangleRD(m_viewXY.rblup.Left, segmentTop, m_viewXY.rblup.Width, segmentHeight);
							}
							else
							{
								clipRegion = new RectangleRD(curRangeRect.X, segmentTop, curRangeRect.Width, segmentHeight);
							}

							clipRegion.Intersect(rectClipSweepPage);
							cropY = clipRegion;
						}
					}

					if (0 == sweepPageIndex && 0 <= axisX.m_iVisibleRangeIndex0 && axisX.m_iVisibleRangeIndex0 < rangeCount)
					{
						RectangleRD rYIntersected = curRangeRect;
						rYIntersected.Intersect(cropY);
						cropY = rYIntersected;
					}

					if (cropY.Width <= 0)
						continue;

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

						// Batched draw data is cached, so the clip-area stencil is applied to the
						// renderer now and its draw data is freed immediately. In bulk mode the
						// stencil instead travels in ClipAreas and stays alive.
						if (isBatched)
						{
							//We can't use same stencil in two DrawDatas that are cached!:
							m_rdGDI.ClearStencil(rbjad);
							m_rdGDI.DrawDataAsStencil(rbjfz);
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
					rbjft.YAxisMinMax[i, 0] = localYMin;
					rbjft.YAxisMinMax[i, 1] = localYMax;

					float lineWidth = (float)bs.m_dLineWidth;
					// Highlighted series are drawn 2 px wider.
					if (bs.IsHighlighted())
						lineWidth += 2;

					rbjft.LineWidth[i] = lineWidth;

					if (isBatched) //We draw now
					{
						m_rdGDI.RenderMultiSeriesDrawData(ddPrepared, rbjft, giveBackRange, i);
					}
					else
					{
						//we have to set additional properties manually:
						rbjft.ClipRects[i] = cropY;
						rbjft.ClipAreas[i] = ddStencil;
						rbjft.Fill = rbjem;
						rbjft.StencilClearColor = rbjad;
						//render will be done all together in the end
					}

					if (bs.m_aClipAreas != null)
					{
						m_rdGDI.DisableStencil();
					}

					if (isBatched)
						DrawSeriesEventMarkers(minimum, maximum, bs, sweepPageIndex);
				}
			} //*Series for

			//Draw bulk if not batched:
			if (!isBatched)
			{
				// Index -1 renders every series in one pass using the per-series clip rects and
				// stencils gathered above.
				m_rdGDI.RenderMultiSeriesDrawData(ddPrepared, rbjft, giveBackRange, -1);
			}

			// This restores the page clip, anti-aliasing and cull mode for whatever draws after
			// the block series.
			m_rdGDI.SetClipRect(rectClipSweepPage);
			m_rdGDI.EnableAntiAlias(false);
			m_rdGDI.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.Counterclockwise);
		}



        private void DrawYAxisTicksOnMarkerGDI(SeriesEventMarker marker, MarkerSymbolData symbolData, AxisY axisY, int x)
        {
            // -1000 marks that no cursor was drawn for this marker; it is overwritten with the
            // drawn X only for cursored markers with a Y axis.
            marker.m_iDrawCenterCursorX = -1000;
            if ((axisY != null) && marker.IsCursoredMarker())
            {
                marker.m_iDrawCenterCursorX = x;
                float clipTop;
                float clipHeight;
                int[] lineColors;
                var pointFloatArray = CreateAxisYLinePoints(symbolData, axisY, x, out clipTop, out clipHeight, out lineColors);
                DrawDataGdi drawDataGdi = null;
                // A single color gives a plain line; otherwise the overload that takes a color per
                // point builds the draw data.
                if (lineColors != null && lineColors.Length == 1)
                {
                    drawDataGdi = m_rdGDI.MakeLineDrawData(pointFloatArray.ToRenderingType(), true, 1.0f, LinePattern.Solid.ToRenderingType(), 1, ElvaRo.RenderingDefinitions.LineAntialias.None, lineColors[0], LineJointMitering.Mitered, false, false);
                }
                else
                {
                    m_rdGDI.MakeLineDrawData(pointFloatArray.ToRenderingType(), true, 1.0f, LinePattern.Solid.ToRenderingType(), 1, ElvaRo.RenderingDefinitions.LineAntialias.None, lineColors[0], LineJointMitering.Mitered, false, false, lineColors, ref drawDataGdi);
                }
                var clipRect = m_rdGDI.GetClipRect();
                // Cursor ticks are clipped to the plot width minus 1 pixel each side, or to the X
                // axis's active range rectangle when one exists. The clip from before is restored
                // afterwards.
                var rectangleRD = new RectangleRD((rbjex + 1), clipTop, (rbixd - rbjex - rbjez - 2), clipHeight);
                if ((marker.m_axisX != null) && (marker.m_axisX.m_activeAxisRange != null))
                {
                    rectangleRD.X = marker.m_axisX.m_activeAxisRange.DrawRectangle.Left;
                    rectangleRD.Width = marker.m_axisX.m_activeAxisRange.DrawRectangle.Width;
                }
                m_rdGDI.SetClipRect(rectangleRD);
                m_rdGDI.DrawWithDrawData(drawDataGdi, true);
                m_rdGDI.SetClipRect(clipRect);
                drawDataGdi.Dispose();
            }
        }

        private void DrawStockSeriesGDI(AxisX axisX, double xAxisMin, double xAxisMax, int sweepPageIndex, double firstValueToDraw, int pageCount, bool behind)
        {
            if (m_rdGDI == null)
            {
                return;
            }
            if (m_viewXY.m_listStockStickSeries.Count < 1)
            {
                return;
            }
            RectangleRD rectangleRD;
            if (sweepPageIndex == 0)
            {
                rectangleRD = axisX.m_rectPrimaryRange;
            }
            else
            {
                rectangleRD = axisX.m_rectSecondaryRange;
            }
            bool hasOverlappingScaleBreaks = axisX.HasScaleBreaksInRange(sweepPageIndex);
            // A rectangle over the whole page clip serves as the stencil base; when clip areas
            // exist, they are cut out of it per point.
            DrawDataGdi drawDataGdi = this.m_rdGDI.MakeRectangle(rectangleRD, 0.0, ColorRD.White, ColorRD.White, 0.0);
            YAxesLayout layeredLayout = YAxesLayout.Layered;
            if (this.m_viewXY.m_axisLayout != null)
            {
                layeredLayout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
            }
            // For SVG output the clip is set after the stencil rather than before it; every other
            // destination sets it first.
            bool preventClippingForSVG = rbjfw.m_destination != Destination.FileSVG;
            foreach (var stockSeries in this.m_viewXY.m_listStockStickSeries)
            {
                if ((!(stockSeries.m_bVisible) || (stockSeries.m_axisX != axisX) || (stockSeries.m_axisY == null) || stockSeries.m_bBehindLineSeries != behind || stockSeries.m_iDataCount == 0))
                {
                    continue;
                }
                int yAxisIndex = (m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.IndexOf(stockSeries.m_axisY) : -1);
                // In the layered layout every series is treated as if on axis 0, so the index only
                // matters for rejecting series whose axis is not in the view's list.
                if (m_viewXY.m_axisLayout.m_YAxesLayout == YAxesLayout.Layered)
                {
                    yAxisIndex = 0;
                }
                if (yAxisIndex < 0)
                {
                    continue;
                }
                stockSeries.m_axisY.GetGraphSegmentTopAndHeight(out float graphSegTop, out float segmentHeight);
                RectangleRD segmentRect = rectangleRD;
                RectangleRD clipRect = rectangleRD;
                // With overlapping scale breaks on page 0, the clip is narrowed to the current
                // visible range's rectangle; the index is bounds-checked against the list first.
                if (sweepPageIndex == 0 & hasOverlappingScaleBreaks && 0 <= axisX.m_iVisibleRangeIndex0 && axisX.m_iVisibleRangeIndex0 < axisX.m_segments.ListVisibleRangePage0.Count)
                {
                    AxisRange visibleRange = axisX.m_segments.ListVisibleRangePage0[axisX.m_iVisibleRangeIndex0];
                    var drw = visibleRange.DrawRectangle;
                    drw.Intersect(clipRect);
                    clipRect = drw;
                }
                double dLinePreviousUpdateLastPointX0 = stockSeries.m_dBuiltToX;
                // The seek is started from the left edge of this range with no saved end index
                // (-1), so the whole visible range is converted from scratch.
                stockSeries.m_dBuiltToX = xAxisMin;
                int iLineLastRangeSeekEndPointIndex0 = stockSeries.m_iFirstCoordinateIndex;
                stockSeries.m_iFirstCoordinateIndex = -1;
                // PointsToCoords advances the series' seek state, so the previous last X and seek
                // index are saved before the call and put back after it; otherwise a later draw
                // would resume seeking from this draw's position.
                StockSeriesPointCoordinates[] stockSeriesPointCoordinatesArray = stockSeries.GetPointCoordinates(xAxisMin, xAxisMax, rbixd, m_viewXY.m_iMarginLeft,
                    m_viewXY.m_iMarginRight, 0, xAxisMin, 0, 0);
                stockSeries.m_dBuiltToX = dLinePreviousUpdateLastPointX0;
                stockSeries.m_iFirstCoordinateIndex = iLineLastRangeSeekEndPointIndex0;
                if (stockSeriesPointCoordinatesArray != null)
                {
                    ColorRD colorStickUp = stockSeries.m_colorStickUp;
                    ColorRD colorStickDown = stockSeries.m_colorStickDown;
                    ColorRD color = stockSeries.m_fillUp.m_color;
                    ColorRD colorDown = stockSeries.m_fillDown.m_color;
                    ColorRD colorGradient = stockSeries.m_fillUp.m_colorGradient;
                    ColorRD colorGradientDown = stockSeries.m_fillDown.m_colorGradient;
                    LineStyle lineStyle = new LineStyle(null);
                    // Limiting a series to its stack segment applies only to stacked or segmented
                    // layouts; in a layered layout the series keeps the full page clip.
                    if (stockSeries.m_bLimitYToStackSegment)
                    {
                        if (layeredLayout == YAxesLayout.Stacked || layeredLayout == YAxesLayout.Segmented)
                        {
                            segmentRect = new RectangleRD(clipRect.Left, graphSegTop, clipRect.Width, segmentHeight);
                            segmentRect.Intersect(clipRect);
                            clipRect = segmentRect;
                        }
                    }
                    DrawDataGdi clipAreasDrawData = null;
                    if (stockSeries.m_aClipAreas != null)
                    {
                        clipAreasDrawData = MakeClipAreasDrawDataGDI(stockSeries, xAxisMin, xAxisMax, graphSegTop, segmentHeight);
                    }
                    for (int i = 0; i < stockSeriesPointCoordinatesArray.Length; i++)
                    {
                        StockSeriesPointCoordinates stockSeriesPointCoordinate = stockSeriesPointCoordinatesArray[i];
                        // Up or down is picked per point, so one series mixes both colors.
                        lineStyle.m_color = stockSeriesPointCoordinatesArray[i].CloseAboveOpen ? colorStickUp : colorStickDown;
                        lineStyle.m_dWidth = stockSeries.m_iStickWidth;
                        DrawDataGdi lineDrawData = m_rdGDI.MakeLineDrawData((new PointFloat[] { stockSeriesPointCoordinate.High.ToChartType(), stockSeriesPointCoordinate.Low.ToChartType() }).ToRenderingType(), true, lineStyle, false);
                        if (preventClippingForSVG)
                        {
                            m_rdGDI.SetClipRect(clipRect);
                        }
                        if (clipAreasDrawData != null)
                        {
                            m_rdGDI.ClearStencil();
                            m_rdGDI.AddDrawDataToStencil(drawDataGdi);
                            m_rdGDI.ExcludeDrawDataFromStencil(clipAreasDrawData);
                            m_rdGDI.ApplyStencil();
                        }
                        if (!preventClippingForSVG)
                        {
                            m_rdGDI.SetClipRect(clipRect);
                        }
                        m_rdGDI.DrawWithDrawData(lineDrawData, true);
                        if (stockSeries.m_style == StockStyle.CandleStick || stockSeries.m_style == StockStyle.OptimizedCandleStick)
                        {
                            PointFloat pointFloat = new PointFloat(0.5f, 0.5f);
                            Fill fill = stockSeriesPointCoordinatesArray[i].CloseAboveOpen ? stockSeries.m_fillUp : stockSeries.m_fillDown;
                            // Fill colors are set for the candle's direction and restored after
                            // drawing, so the shared fill objects keep their own values.
                            ColorRD savedColor = fill.m_color;
                            ColorRD savedColorGradient = fill.m_colorGradient;
                            fill.m_color = stockSeriesPointCoordinatesArray[i].CloseAboveOpen ? color : colorDown;
                            fill.m_colorGradient = stockSeriesPointCoordinatesArray[i].CloseAboveOpen ? colorGradient : colorGradientDown;
                            if (stockSeries.m_style == StockStyle.CandleStick)
                            {
                                this.RenderBorderedFill(stockSeriesPointCoordinate.Range, pointFloat, fill, false, this.m_viewXY.rblup, 0.0, stockSeries.m_border.m_style, (float)stockSeries.m_border.m_dWidth, stockSeries.m_border.m_color1, stockSeries.m_border.m_color2);
                            }
                            else
                            {
                                this.RenderBorderedFill(stockSeriesPointCoordinate.Range, pointFloat, fill, false, this.m_viewXY.rblup, 0.0, BorderType.None, 0f, stockSeries.m_border.m_color1, stockSeries.m_border.m_color2);
                            }
                            fill.m_color = savedColor;
                            fill.m_colorGradient = savedColorGradient;
                        }
                        else if (stockSeriesPointCoordinatesArray[i].CloseAboveOpen)
                        {
                            // For an up bar, the open tick runs from the range's bottom edge to
                            // the stick on the left, and the close tick runs from the top edge to
                            // the right. A reversed X axis swaps which side each tick is on.
                            PointFloat openStart = new PointFloat(stockSeriesPointCoordinate.Range.Left, stockSeriesPointCoordinate.Range.Bottom);
                            if (axisX.m_bReversed)
                            {
                                openStart.X = stockSeriesPointCoordinate.Range.Right;
                            }
                            PointFloat openEnd = new PointFloat(stockSeriesPointCoordinate.Low.X, stockSeriesPointCoordinate.Range.Bottom);
                            lineDrawData = m_rdGDI.MakeLineDrawData((new PointFloat[] { openStart, openEnd }).ToRenderingType(), true, lineStyle, false);
                            m_rdGDI.DrawWithDrawData(lineDrawData, true);
                            PointFloat closeStart = new PointFloat(stockSeriesPointCoordinate.Low.X, stockSeriesPointCoordinate.Range.Top);
                            PointFloat closeEnd = new PointFloat(stockSeriesPointCoordinate.Range.Right, stockSeriesPointCoordinate.Range.Top);
                            if (axisX.m_bReversed)
                            {
                                closeEnd.X = stockSeriesPointCoordinate.Range.Left;
                            }
                            lineDrawData = m_rdGDI.MakeLineDrawData((new PointFloat[] { closeStart, closeEnd }).ToRenderingType(), true, lineStyle, false);
                            m_rdGDI.DrawWithDrawData(lineDrawData, true);
                        }
                        else
                        {
                            // For a down bar, the open tick sits on the top edge and the close
                            // tick on the bottom edge.
                            PointFloat openStart = new PointFloat(stockSeriesPointCoordinate.Range.Left, stockSeriesPointCoordinate.Range.Top);
                            if (axisX.m_bReversed)
                            {
                                openStart.X = stockSeriesPointCoordinate.Range.Right;
                            }
                            PointFloat openEnd = new PointFloat(stockSeriesPointCoordinate.High.X, stockSeriesPointCoordinate.Range.Top);
                            lineDrawData = m_rdGDI.MakeLineDrawData((new PointFloat[] { openStart, openEnd }).ToRenderingType(), true, lineStyle, false);
                            m_rdGDI.DrawWithDrawData(lineDrawData, true);
                            PointFloat closeStart = new PointFloat(stockSeriesPointCoordinate.Low.X, stockSeriesPointCoordinate.Range.Bottom);
                            PointFloat closeEnd = new PointFloat(stockSeriesPointCoordinate.Range.Right, stockSeriesPointCoordinate.Range.Bottom);
                            if (axisX.m_bReversed)
                            {
                                closeEnd.X = stockSeriesPointCoordinate.Range.Left;
                            }
                            lineDrawData = m_rdGDI.MakeLineDrawData((new PointFloat[] { closeStart, closeEnd }).ToRenderingType(), true, lineStyle, false);
                            m_rdGDI.DrawWithDrawData(lineDrawData, true);
                        }
                    }
                    lineStyle.Dispose();
                }
                // Series event markers are drawn after each series' bars, so they appear above
                // them, and the series' draw data is freed afterwards.
                DrawSeriesEventMarkers(axisX.m_dMinimum, axisX.m_dMaximum, stockSeries, 0);
                stockSeries.FreeDrawData(false);
            }
        }
    }
}
