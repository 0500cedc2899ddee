/*
 * Draws the XY view for one X axis either as a single page or, in sweep mode, as two side-by-side
 * pages split at the scroll position with a gap between them. RenderPages sets up clip rectangles
 * on the axis and passes each page's list of visible ranges to RenderSweepPages, or to
 * RenderAnnotations when only front annotations are wanted. RenderSweepPages calls RenderPage once
 * per visible range, and RenderPage draws grids, series, cursors and annotations in a fixed
 * back-to-front order. Chart margins, client width and the renderer's clip rectangle are shared
 * state: these methods overwrite them per range and restore them afterwards, so callers see them
 * unchanged. UpdateAxisSettingsAndActiveAxisRange tells the axis which page and range is being
 * drawn. CalculateAutomaticMarginsForViewXY and RestoreYAxisProperties are layout helpers that run
 * alongside rendering.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ElvaRo.Common.InternalEnums;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.Annotations;
using ElvaRo.WPF.BindableCharting.Axes;

namespace ElvaRo.WPF.BindableCharting
{
	public sealed partial class LightningChart :  System.Windows.Controls.ContentControl , System.Windows.IWeakEventListener, ElvaRo.WPF.BindableCharting.IChartNode, ElvaRo.WPF.BindableCharting.IChartNodeInt, IDisposable
	{
        /// <summary>
        /// Picks one or two sweep pages, stores their clip rectangles in
        /// axisX.m_rectClipSweepPage0/1, and renders each page's visible ranges inside them. When
        /// justRenderAnnotationsOnFront is set, series are skipped and only annotations are drawn
        /// with the same page layout. The renderer's clip rectangle is always cleared before
        /// returning.
        /// </summary>
        private void RenderPages(bool bDrawIntensitySeries, bool bDrawAllXGridsInBackgroundOrFront, int iXIndex, AxisX axisX, bool bSweep, bool justRenderAnnotationsOnFront = false)
        {
	        // Two pages are needed only in sweep mode, once the scroll position reaches the gap
	        // zone at the end of the axis.
	        int nSweepingPages = 1;
	        if(bSweep == true)
	        {
		        double axisintervallength = (axisX.m_dMaximum - axisX.m_dMinimum);
		        // The gap is a percentage of the axis span, for example min 0, max 10 and 20
		        // percent give a gap of 2, so any scroll position above 8 switches to two pages.
		        double intervalgap        = (axisX.m_dSweepingGapPercents*axisintervallength)/100.0;
		        if(axisX.m_dScrollPos > ((axisX.m_dMaximum - intervalgap)))
		        {
			        nSweepingPages = 2;
		        }

		        if(nSweepingPages == 1)
		        {
			        // With a single sweep page the clip is simply the inner graph rectangle.
			        axisX.m_rectClipSweepPage0 = m_viewXY.m_drawRoundGraphRectInside;

			        // When the margin border is drawn behind series, the clip grows by one pixel
			        // on every side so the series can meet the border line.
			        if(m_viewXY.m_tbMarginBorder.RenderBehindSeriesEnabled())
			        {
				        axisX.m_rectClipSweepPage0.X -= 1;
				        axisX.m_rectClipSweepPage0.Y -= 1;
				        axisX.m_rectClipSweepPage0.Width  += 2;
				        axisX.m_rectClipSweepPage0.Height += 2;
			        }

			        int nsp = 0;

			        // If the axis belongs to a valid graph segment, the clip keeps the page's X
			        // and width but is narrowed vertically to that segment's top and bottom. The
			        // same test is repeated for every clip set in this method.
			        int nXSegActive = axisX.m_iGridSegmentIndex;
			        if(0 <= nXSegActive && nXSegActive < m_viewXY.m_drawRoundGsdi.SegmentCount)
			        {
				        RectangleRD rect = new RectangleRD(axisX.m_rectClipSweepPage0.Left, m_viewXY.m_drawRoundGsdi.SegmentTops[nXSegActive],
                            axisX.m_rectClipSweepPage0.Width, m_viewXY.m_drawRoundGsdi.SegmentBottoms[nXSegActive] - m_viewXY.m_drawRoundGsdi.SegmentTops[nXSegActive]);
                        m_rd.SetClipRect(rect);
			        }
			        else
                        m_rd.SetClipRect(axisX.m_rectClipSweepPage0);
                    if(justRenderAnnotationsOnFront)
                        RenderAnnotations(axisX, 0, 1, axisX.m_drawingSettings.ListVisibleRangePage0, false, false);
                    else
			            RenderSweepPages(nsp, 1, bDrawIntensitySeries, bDrawAllXGridsInBackgroundOrFront, iXIndex, axisX, axisX.m_drawingSettings.ListVisibleRangePage0);
                }
		        else
		        {
			        // Page 0 holds the older data and starts one gap after the value scroll minus
			        // span; for example, scroll 11, span 10 and gap 2 put its left edge at value
			        // 3.
			        double pos = axisX.m_dScrollPos - axisintervallength + intervalgap;

			        axisX.m_rectClipSweepPage0.X = MathRoutines.RoundToInt(axisX.ValueToCoordNonDPI(pos, false));
			        axisX.m_rectClipSweepPage0.Y = m_viewXY.m_drawRoundGraphRectInside.Y;
			        axisX.m_rectClipSweepPage0.Height = m_viewXY.m_drawRoundGraphRectInside.Height;
			        // Page 0 runs from that coordinate to the right edge of the plot, one pixel
			        // short of the right margin.
			        axisX.m_rectClipSweepPage0.Width  = m_iClientSizeW - m_viewXY.m_iMarginRight - axisX.m_rectClipSweepPage0.X - 1; //Don't ever go out of client area


			        // On a reversed axis page 0 starts at the left edge of the graph and ends one
			        // pixel before the coordinate of the split value.
			        if(axisX.m_bReversed)
			        {
				        float X = m_viewXY.m_drawRoundGraphRectInside.X;
				        axisX.m_rectClipSweepPage0.X = X;
				        float right = MathRoutines.RoundToInt(axisX.ValueToCoordNonDPI(pos, false)) - 1;
				        axisX.m_rectClipSweepPage0.Width = right - X;
			        }

			        axisX.m_rectClipSweepPage0.Y = m_viewXY.m_drawRoundGraphRectInside.Y;
			        axisX.m_rectClipSweepPage0.Height = m_viewXY.m_drawRoundGraphRectInside.Height;

			        if(m_viewXY.m_tbMarginBorder.RenderBehindSeriesEnabled())
			        {
				        axisX.m_rectClipSweepPage0.Y -= 1;
				        axisX.m_rectClipSweepPage0.Height += 2;
				        axisX.m_rectClipSweepPage0.Width += 1;
			        }

			        // The same rounded graph rectangle is used as a fixed reference for placing
			        // page 1.
			        RectangleRD graphRectInside = m_viewXY.m_drawRoundGraphRectInside;
			        
			        // The gap in pixels is the same percentage of the plot width between margins;
			        // for example, client width 1000 with margins 50 and 50 gives 900 pixels, and
			        // 20 percent of that is 180.
			        int nGap = MathRoutines.RoundToInt( ((m_iClientSizeW - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight)*axisX.m_dSweepingGapPercents)/100.0);
			        
			        if(axisX.m_bReversed)
			        {		
				        // On a reversed axis page 1 starts at the coordinate of scroll minus span.
				        // Its width is the graph width minus the gap when the gap would pass the
				        // graph's left edge, and otherwise it reaches from that coordinate to the
				        // graph's right edge.
				        int nP = MathRoutines.RoundToInt(axisX.ValueToCoordNonDPI(axisX.m_dScrollPos - axisintervallength, false));
				        axisX.m_rectClipSweepPage1.X = nP;
				        if(nP - nGap < graphRectInside.Left )
				        {
					        axisX.m_rectClipSweepPage1.Width = (graphRectInside.Right - graphRectInside.Left) - nGap;
				        }
				        else
				        {
					        axisX.m_rectClipSweepPage1.Width = graphRectInside.Right - nP;
				        }
			        }
			        else
			        {
				        
				        // Page 1 holds the newest data and ends at the coordinate of scroll minus
				        // span, for example value 1 in the earlier example.
				        int nP = MathRoutines.RoundToInt(axisX.ValueToCoordNonDPI(axisX.m_dScrollPos - axisintervallength, false));
				        axisX.m_rectClipSweepPage1.X = graphRectInside.X;
				        // If the gap after page 1's right end would go past the plot's right edge,
				        // page 1's left edge moves right by the overflow so the gap still fits
				        // inside the plot.
				        if(nP + nGap > m_iClientSizeW - m_viewXY.m_iMarginRight)
				        {
					        axisX.m_rectClipSweepPage1.X += (nP + nGap) - (m_iClientSizeW - m_viewXY.m_iMarginRight);
				        }
				        // The width may come out zero or negative; later steps check for that
				        // before drawing series.
				        axisX.m_rectClipSweepPage1.Width = nP - axisX.m_rectClipSweepPage1.X;
			        }

			        axisX.m_rectClipSweepPage1.Y = graphRectInside.Y;
			        axisX.m_rectClipSweepPage1.Height = graphRectInside.Height;

			        // Page 1 gets the same one-pixel widening as page 0 when the border is drawn
			        // behind series, except on the right edge.
			        if(m_viewXY.m_tbMarginBorder.RenderBehindSeriesEnabled())
			        {
				        axisX.m_rectClipSweepPage1.X -= 1;
				        axisX.m_rectClipSweepPage1.Y -= 1;
				        axisX.m_rectClipSweepPage1.Height += 2;
				        axisX.m_rectClipSweepPage1.Width += 1;
			        }

			        int nXSegActive = axisX.m_iGridSegmentIndex;
			        if(0 <= nXSegActive && nXSegActive < m_viewXY.m_drawRoundGsdi.SegmentCount)
			        {
				        RectangleRD rect = new RectangleRD(axisX.m_rectClipSweepPage0.Left, m_viewXY.m_drawRoundGsdi.SegmentTops[nXSegActive],
                            axisX.m_rectClipSweepPage0.Width, m_viewXY.m_drawRoundGsdi.SegmentBottoms[nXSegActive] - m_viewXY.m_drawRoundGsdi.SegmentTops[nXSegActive]);
				        m_rd.SetClipRect(rect);
			        }
			        else
				        m_rd.SetClipRect(axisX.m_rectClipSweepPage0);

			        // Range index 0 is set for page 0 before any of its ranges are rendered.
			        axisX.m_iVisibleRangeIndex0 = 0;
                        

			        // A page with no width still has its annotations drawn. In a normal pass, the
			        // last argument selects the annotations flagged to render behind axes.
			        if(justRenderAnnotationsOnFront || axisX.m_rectClipSweepPage0.Width <= 0)
			        {
				        RenderAnnotations(axisX, 0, 2, axisX.m_drawingSettings.ListVisibleRangePage0, false, !justRenderAnnotationsOnFront);
			        }
			        else
			        {
				        RenderSweepPages(0, 2, bDrawIntensitySeries, bDrawAllXGridsInBackgroundOrFront, iXIndex, axisX, axisX.m_drawingSettings.ListVisibleRangePage0);
			        }

			        // After page 0 is drawn, its stored clip is stretched to the full client
			        // height while keeping its X and width.
			        axisX.m_rectClipSweepPage0.Y = 0;
			        axisX.m_rectClipSweepPage0.Height = m_iClientSizeH;

			        // The clip is cleared between pages, so page 1 starts from no clipping unless
			        // one of the next branches sets a rectangle.
			        m_rd.SetClipRect(RectangleRD.Empty);

			        int nSeg2 = axisX.m_iGridSegmentIndex;
			        if(0 <= nSeg2 && nSeg2 < m_viewXY.m_drawRoundGsdi.SegmentCount)
			        {
				        RectangleRD rect = new RectangleRD(axisX.m_rectClipSweepPage1.Left, m_viewXY.m_drawRoundGsdi.SegmentTops[nSeg2],
                            axisX.m_rectClipSweepPage1.Width, m_viewXY.m_drawRoundGsdi.SegmentBottoms[nSeg2] - m_viewXY.m_drawRoundGsdi.SegmentTops[nSeg2]);
				        m_rd.SetClipRect(rect);
			        }
			        else if(0 < axisX.m_rectClipSweepPage1.Width)
			        {
				        m_rd.SetClipRect(axisX.m_rectClipSweepPage1);
			        }

			        if (justRenderAnnotationsOnFront || axisX.m_rectClipSweepPage1.Width <= 0)
			        {
				        RenderAnnotations(axisX, 1, 2, axisX.m_drawingSettings.ListVisibleRangePage1, false, !justRenderAnnotationsOnFront);
			        }
			        else if (0 < axisX.m_rectClipSweepPage1.Width)
			        {
				        RenderSweepPages(1, 2, bDrawIntensitySeries, bDrawAllXGridsInBackgroundOrFront, iXIndex, axisX, axisX.m_drawingSettings.ListVisibleRangePage1);
			        }

			        // Page 1's stored clip also becomes full client height once it has been drawn.
			        axisX.m_rectClipSweepPage1.Height = m_iClientSizeH;

			        m_rd.SetClipRect(RectangleRD.Empty);
		        }
	        }
	        else
	        {
		        // Without sweeping, there is one page whose clip rectangle comes from the axis's
		        // own initial clipping rectangle.
		        axisX.m_rectClipSweepPage0 = MakeInitialClippingRectangleForXAxis(axisX);

		        int nSegInd = axisX.m_iGridSegmentIndex;
		        if(0 <= nSegInd && nSegInd < m_viewXY.m_drawRoundGsdi.SegmentCount)
		        {
			        RectangleRD rect = new RectangleRD(axisX.m_rectClipSweepPage0.Left, m_viewXY.m_drawRoundGsdi.SegmentTops[nSegInd],
                        axisX.m_rectClipSweepPage0.Width, m_viewXY.m_drawRoundGsdi.SegmentBottoms[nSegInd] - m_viewXY.m_drawRoundGsdi.SegmentTops[nSegInd]);
			        m_rd.SetClipRect(rect);
		        }
		        else
			        m_rd.SetClipRect(axisX.m_rectClipSweepPage0);

				// Nothing is drawn when page 0 has no visible ranges.
				if (axisX.m_drawingSettings.ListVisibleRangePage0 != null && 0 < axisX.m_drawingSettings.ListVisibleRangePage0.Count)
				{
					// Margins are saved here and restored after drawing, on top of the restore the
					// called methods already do.
					int nSaved0 = m_iMarginLeft, nSaved1 = m_iMarginRight, nSaved2 = m_viewXY.m_iMarginLeft, nSaved3 = m_viewXY.m_iMarginRight;

					if(justRenderAnnotationsOnFront)
					{
						RenderAnnotations(axisX, 0, 1, axisX.m_drawingSettings.ListVisibleRangePage0, false, false);
					}
					else
					{
						RenderSweepPages(0, 1, bDrawIntensitySeries, bDrawAllXGridsInBackgroundOrFront, iXIndex, axisX, axisX.m_drawingSettings.ListVisibleRangePage0);
					}

					m_iMarginLeft = nSaved0; m_iMarginRight = nSaved1; m_viewXY.m_iMarginLeft = nSaved2; m_viewXY.m_iMarginRight = nSaved3;
				}
	        }

	        m_rd.SetClipRect(RectangleRD.Empty);
        }

        /// <summary>
        /// Draws the annotations whose behind-series and behind-axes flags match the arguments,
        /// once for each visible range of the given sweep page. Does nothing for a null or empty
        /// range list. Margins, the clip rectangle and the axis's visible range index reflect each
        /// range while it is drawn. Margins and the clip rectangle are put back afterwards.
        /// </summary>
        private void RenderAnnotations(AxisX axisX, int sweepPageIndex, int sweepPageCount, List<AxisRange> listVisibleRange,
            bool renderBehindSeries, bool renderBehindAxes)
        {
            if(listVisibleRange != null && 0 < listVisibleRange.Count)
            {
                int nSaved0 = m_iMarginLeft, nSaved1 = m_iMarginRight, nSaved2 = m_viewXY.m_iMarginLeft, nSaved3 = m_viewXY.m_iMarginRight;

                // The current clip is saved so the caller's clipping is back in place after the
                // loop.
                RectangleRD nSaved4 = m_rd.GetClipRect();

                // When enabled scale breaks overlap on this page, each range is clipped to its own
                // horizontal extent rather than to the whole page.
                bool scaleBreakEnabled = axisX.HasOverlappingEnabledScaleBreaks(sweepPageIndex);

                for(int r = 0; r < listVisibleRange.Count; r++)
                {
                    AxisRange axisRange = listVisibleRange[r];

                    // Margins are set so the range's draw rectangle acts as the plot area; for
                    // example, client width 800 with a range drawn from 60 to 700 gives left
                    // margin 60 and right margin 100.
                    m_iMarginLeft = m_viewXY.m_iMarginLeft = (int)axisRange.DrawRectangle.Left;
                    m_iMarginRight = m_viewXY.m_iMarginRight = (int)(m_iClientSizeW - axisRange.DrawRectangle.Right);

                    RectangleRD rect;
                    if(sweepPageIndex == 0)
                    {
                        axisX.m_iVisibleRangeIndex0 = r;

                        // The per-range rectangle takes X and width from the range and Y and
                        // height from page 0's clip, each truncated to an integer.
                        if(scaleBreakEnabled)
                            rect = new RectangleRD((float)(int)axisRange.DrawRectangle.X, (float)(int)axisX.m_rectClipSweepPage0.Y, (float)(int)axisRange.DrawRectangle.Width, (float)(int)axisX.m_rectClipSweepPage0.Height);
                        else
                            rect = axisX.m_rectClipSweepPage0;
                    }
                    else
                    {
                        axisX.m_iVisibleRangeIndex1 = r;

                        if(scaleBreakEnabled)
                            rect = new RectangleRD((float)(int)axisRange.DrawRectangle.X, (float)(int)axisX.m_rectClipSweepPage0.Y, (float)(int)axisRange.DrawRectangle.Width, (float)(int)axisX.m_rectClipSweepPage0.Height);
                        else
                            rect = axisX.m_rectClipSweepPage1;
                    }

                    // This points the axis at the current page's settings and range, so
                    // value-to-coordinate conversion inside DrawAnnotation uses them.
                    AxisRange activeAxisRange = UpdateAxisSettingsAndActiveAxisRange(sweepPageIndex, axisX, r);

                    IEnumerable<AnnotationXY> list = m_viewXY.m_listAnnotations;

                    if(list != null)
                    {
                        foreach(AnnotationXY ann in list)
                        {
                            // An annotation is drawn only when it is visible and both of its layer
                            // flags match the requested layer.
                            if(ann.m_bVisible && ann.m_bBehind == renderBehindSeries && ann.m_bRenderBehindAxes == renderBehindAxes)
                            {
                                // An annotation bound to an X axis is drawn only in passes for
                                // that axis, using that axis's range. An unbound annotation is
                                // drawn in every pass, using the range of the first X axis and no
                                // active range.
                                if(ann.m_axisX != null)
                                {
                                    if(ann.m_axisX == axisX)
                                        this.DrawAnnotation(ann.m_axisX.m_dMinimum, ann.m_axisX.m_dMaximum, sweepPageIndex, sweepPageCount, rect, ann, activeAxisRange);
                                }
                                else
                                    this.DrawAnnotation(m_viewXY.m_listXAxes[0].m_dMinimum, m_viewXY.m_listXAxes[0].m_dMaximum, sweepPageIndex, sweepPageCount, rect, ann, null);

                                // Each annotation drawn is recorded once in
                                // m_listDrawedAnnotations, even when several ranges or pages draw
                                // it.
                                if(!m_listDrawedAnnotations.Contains(ann))
                                {
                                    m_listDrawedAnnotations.Add(ann);
                                }
                            }
                        }
                    }
                }


                m_iMarginLeft = nSaved0; m_iMarginRight = nSaved1; m_viewXY.m_iMarginLeft = nSaved2; m_viewXY.m_iMarginRight = nSaved3;

                m_rd.SetClipRect(nSaved4);
            }
        }
        /// <summary>
        /// Runs only once per set flag: the flag is cleared first, then every visible Y axis puts
        /// back the positioning settings it stored earlier.
        /// </summary>
        private void RestoreYAxisProperties()
        {
	        if(m_bRestoreYAxisProperties)
	        {
		        m_bRestoreYAxisProperties = false;

		        for(int nAxisIndex = 0; nAxisIndex < m_iVisibleYAxisCount; nAxisIndex++)
						m_listVisibleYAxes[nAxisIndex].RestoreStoredPositioningSettings();
	        }
        }
        /// <summary>
        /// Recomputes view margins from the axes and compares the visible axis counts and margins
        /// with the values passed in from the previous layout. A change frees axis draw data and
        /// updates Y axis heights, and it may set m_bUpdateAutomaticMargins. When that flag is set,
        /// the margins are calculated once more against fresh graph segment info, and the flag is
        /// cleared.
        /// </summary>
        private void CalculateAutomaticMarginsForViewXY(int iVisibleXAxisPrevCount, int iVisibleYAxisPrevCount, int iMarginL, int iMarginR, int iMarginT, int iMarginB, YAxesLayout yAxesLayout)
        {
	        this.StoreAndUpdateViewXYMarginsFromAxes(yAxesLayout);

            if ((m_iVisibleXAxisCount != iVisibleXAxisPrevCount) || (m_iVisibleYAxisCount != iVisibleYAxisPrevCount) ||
		        (iMarginL != m_viewXY.m_iMarginLeft) ||
		        (iMarginT != m_viewXY.m_iMarginTop)  ||
		        (iMarginR != m_viewXY.m_iMarginRight) ||
		        (iMarginB != m_viewXY.m_iMarginBottom) )
            {
		        // Axis draw data depends on the margins and axis counts, so it is thrown away
		        // before Y axis positions are recalculated.
		        m_viewXY.FreeAxesDrawData();
		        bool freeDrawDataForSeries = m_viewXY.UpdateYAxisTopAndHeight();
                if (freeDrawDataForSeries)
                {
                    // Layout of series inside chart has changed. Free drawdata from series.
                    m_viewXY.FreeAllSeriesDrawData(false);
                    // Make another layout loop. This is needed to get correct heights for series.
                    m_bUpdateAutomaticMargins = true;
                }

                // Auto-spaced legend boxes change the margins and gaps, which forces the second
                // layout pass below.
                if(m_viewXY.m_bAutoSpaceLegendBoxes)
                {
                    m_legendBoxLayoutCalculator.CalculateMarginsAndGaps();

                    m_bUpdateAutomaticMargins = true;
                }
            }

            // The flag may also have been set before this call; either way the second pass runs
            // here.
            if(m_bUpdateAutomaticMargins)
            {
                m_viewXY.FreeAxesDrawData();
                // Segment info is refreshed before the margin recalculation because the margins
                // depend on the segment layout, and refreshed again afterwards because the new
                // margins change it.
                m_viewXY.m_drawRoundGsdi = m_viewXY.GetGraphSegmentInfo();

                //Then recalculate margins because of this run.
                StoreAndUpdateViewXYMarginsFromAxes(yAxesLayout);

                m_viewXY.m_drawRoundGsdi = m_viewXY.GetGraphSegmentInfo();

                m_bUpdateAutomaticMargins = false;
            }
        }

        /// <summary>
        /// Renders every visible range of one sweep page with RenderPage, setting the margins to
        /// each range's draw rectangle in turn and restoring them at the end. Does nothing for a
        /// null or empty range list.
        /// </summary>
        private void RenderSweepPages(int sweepPageIndex, int sweepPageCount, bool bDrawIntensitySeries, bool bDrawAllXGridsInBackgroundOrFront, int iXIndex, AxisX axisX,
	        List<AxisRange> listVisibleRange)
        {
            if(listVisibleRange != null && 0 < listVisibleRange.Count)
            {
	            int nSaved0 = m_iMarginLeft, nSaved1 = m_iMarginRight, nSaved2 = m_viewXY.m_iMarginLeft, nSaved3 = m_viewXY.m_iMarginRight;

                bool recalculateSeriesDrawdata = false;
                // With overlapping enabled scale breaks, all axis and series draw data is freed so
                // it is rebuilt for each range, and each range is clipped to its own extent.
                // Otherwise only bar series draw data is freed.
                if (axisX.HasOverlappingEnabledScaleBreaks(sweepPageIndex))
                {
                    FreeAxesDrawData();
                    FreeAllSeriesDrawData();
                    recalculateSeriesDrawdata = true;
                }
                else
                {
                    m_viewXY.FreeAllBarSeriesDrawData();
                }

                // Y axis top and height are refreshed once per page, before any range is drawn.
                m_viewXY.UpdateYAxisTopAndHeight();

                for(int r = 0; r < listVisibleRange.Count; r++)
                {
	                AxisRange axisRange = listVisibleRange[r];

                    m_iMarginLeft = m_viewXY.m_iMarginLeft = (int)axisRange.DrawRectangle.Left;
	                m_iMarginRight = m_viewXY.m_iMarginRight = (int)(m_iClientSizeW - axisRange.DrawRectangle.Right);

	                RectangleRD rect;
	                if(sweepPageIndex == 0)
	                {
		                axisX.m_iVisibleRangeIndex0 = r;

                        if (recalculateSeriesDrawdata)
                            rect = new RectangleRD((float)(int)axisRange.DrawRectangle.X, (float)(int)axisX.m_rectClipSweepPage0.Y, (float)(int)axisRange.DrawRectangle.Width, (float)(int)axisX.m_rectClipSweepPage0.Height);
                        else
                            rect = axisX.m_rectClipSweepPage0;
	                }
                    else
	                {
		                axisX.m_iVisibleRangeIndex1 = r;

                        if (recalculateSeriesDrawdata)
                            rect = new RectangleRD((float)(int)axisRange.DrawRectangle.X, (float)(int)axisX.m_rectClipSweepPage0.Y, (float)(int)axisRange.DrawRectangle.Width, (float)(int)axisX.m_rectClipSweepPage0.Height);
                        else
                            rect = axisX.m_rectClipSweepPage1;
	                }

	                // The range minimum is passed both as the lower bound and as the first value
	                // to draw.
	                RenderPage(sweepPageIndex, sweepPageCount, bDrawIntensitySeries, bDrawAllXGridsInBackgroundOrFront, iXIndex, axisRange.Minimum, axisRange.Maximum, axisRange.Minimum, 
                        rect, axisX, r);
                }

	            m_iMarginLeft = nSaved0; m_iMarginRight = nSaved1; m_viewXY.m_iMarginLeft = nSaved2; m_viewXY.m_iMarginRight = nSaved3;
            }
        }

        /// <summary>
        /// Render one page of data.
        /// </summary>
        /// <param name="rectClipPage">Rectangle on which the series need to be clipped.</param>
        private void RenderPage(int sweepPageIndex, int sweepPageCount, bool drawIntensitySeries, bool drawAllXGridsInBackgroundOrFront, int xAxisIndex, double minimum, double maximum, double firstValueToDraw,
            RectangleRD rectClipPage, AxisX axisX, int rangeIndex)
        {
	        // Client width and both margins are saved here and restored on both exit paths. The
	        // view's margins are copied from the restored values so the two stay in step.
	        int iSaved0 = m_iClientSizeW;
	        int iSaved1 = m_iMarginLeft;
	        int iSaved2 = m_iMarginRight;

            // The scale-break state is looked up once and passed to the series composers and
            // drawers below.
            bool scaleBreakEnabled = axisX.HasOverlappingEnabledScaleBreaks(sweepPageIndex);


            // This must run before any drawing, because the grid and series read the active page
            // settings and range from the axis.
            AxisRange activeAxisRange = UpdateAxisSettingsAndActiveAxisRange(sweepPageIndex, axisX, rangeIndex);

            // The X grid is drawn here, before any clip is set, only when grids are not drawn all
            // at once elsewhere.
            if (drawAllXGridsInBackgroundOrFront == false)
            {
                DrawXGrid(axisX, sweepPageIndex, sweepPageCount, minimum, maximum, xAxisIndex, activeAxisRange);

                //Clip every render inside graph rectangle.
                m_rd.SetClipRect(rectClipPage);
            }

            // Annotations from the first layer pass are drawn before the empty-page check, so they
            // still appear on a page with less than one pixel of width.
            RenderAnnotations(axisX, minimum, maximum, sweepPageIndex, sweepPageCount, rectClipPage, true, true, activeAxisRange);

            //If we have nothing to show with this scale break page, then return without drawing anything
            if (rectClipPage.Width < 1)
            {
                m_iClientSizeW = iSaved0; m_iMarginLeft = iSaved1; m_iMarginRight = iSaved2;
                m_viewXY.m_iMarginLeft = m_iMarginLeft;
                m_viewXY.m_iMarginRight = m_iMarginRight;
                return;
            }

            // This is followed by the second layer pass of annotations, behind series and cursors.
            RenderAnnotations(axisX, minimum, maximum, sweepPageIndex, sweepPageCount, rectClipPage, false, true, activeAxisRange);
            
            // Most series drawing depends on _featureNumbers[8] being positive; line and high-low
            // draw data are composed before anything is drawn from them.
            if (_featureNumbers[8] > 0)
            {
                //These create drawing context from list of visible points etc...
		        ComposeLineSeriesDrawData(axisX, minimum, maximum, sweepPageIndex, firstValueToDraw, sweepPageCount, scaleBreakEnabled);
		        ComposeHighLowSeriesDrawData(axisX, minimum, maximum, sweepPageIndex, firstValueToDraw, sweepPageCount);

                m_rd.SetClipRect(rectClipPage);

                DrawCursors(axisX, minimum, maximum, true, sweepPageIndex);

                //Cursors will reset our clip rect, set it again
                m_rd.SetClipRect(rectClipPage);

                // Layers marked Behind are drawn here in this order: polygons, bands, constant
                // lines and line collections, then bar series.
                DrawPolygonSeries(axisX, SeriesDrawingOrderFilter.Behind, minimum, maximum, sweepPageIndex, rectClipPage, scaleBreakEnabled);
                DrawBands(true, axisX, SeriesDrawingOrderFilter.Behind, minimum, maximum, sweepPageIndex, rectClipPage, rangeIndex);
                DrawConstantLines(axisX, SeriesDrawingOrderFilter.Behind, sweepPageIndex, rectClipPage);
                DrawLineCollections(axisX, minimum, maximum, sweepPageIndex, rectClipPage, true, scaleBreakEnabled);

                //This series are overlapping which does not make sense to draw it too many times
                if (sweepPageIndex != 1 && sweepPageCount != 2)
                    DrawBarSeries(axisX, rectClipPage, scaleBreakEnabled, activeAxisRange);
            }

	        // The page clip is set again because the drawers above may leave a different clip in
	        // place.
	        m_rd.SetClipRect(rectClipPage);

	        if(drawIntensitySeries)
            {
                //Intensity series
                if (_featureNumbers[8] > 0)
                    DrawIntensitySeries(axisX, minimum, maximum, sweepPageIndex, firstValueToDraw, sweepPageCount, scaleBreakEnabled);

                // Map points need a positive _featureNumbers[9], whereas intensity series need
                // _featureNumbers[8].
                if(_featureNumbers[9] > 0)
                    DrawMapPoints(axisX);

                if(sweepPageIndex != 1 && sweepPageCount != 2)
                    m_rd.SetClipRect(rectClipPage);
	        }

            // Stays empty unless stock series exist but _featureNumbers[22] is not positive; in
            // that case the message is drawn at the end of the page.
            string licenseNag = "";
            if (_featureNumbers[8] > 0)
            {
                if(sweepPageIndex != 1 && sweepPageCount != 2)
                {
                    DrawPersistentLineSeriesLayers(axisX);
                }

                // From here on, front layers are drawn in this order: stock series marked with the
                // true flag, high-low and line series, block-based series, digital lines, then
                // stock series marked with the false flag.
                DrawHighLowSeries(axisX, minimum, maximum, sweepPageIndex, firstValueToDraw, sweepPageCount);

                if (m_viewXY.m_listStockStickSeries.Count > 0)
                {
                    // Proper license for StockSeries.
                    if (_featureNumbers[22] > 0)
                        DrawStockSeries(axisX, minimum, maximum, sweepPageIndex, firstValueToDraw, sweepPageCount, true);
                    else
                        licenseNag = "StockSeries is not allowed to use in this License. Please contact to sales to buy proper license";
                }

                // Normal series
                DrawLineSeries(axisX, minimum, maximum, sweepPageIndex, sweepPageCount);

                // Each block-series list is converted with ToBlockSeriesList and drawn through the
                // view's shared multi-series draw data for that kind, which is passed by
                // reference.
                DrawBlockSeries(m_viewXY.m_listSampleDataBlockSeries.ToBlockSeriesList(),
                     ref m_viewXY.m_ddMultiSeriesSampleDataBlockSeries, axisX, minimum, maximum, sweepPageIndex, sweepPageCount);
                DrawBlockSeries(m_viewXY.m_listLiteLineSeries.ToBlockSeriesList(),
                     ref m_viewXY.m_ddMultiSeriesLiteLineSeries, axisX, minimum, maximum, sweepPageIndex, sweepPageCount);
                DrawBlockSeries(m_viewXY.m_listLiteFreeformLineSeries.ToBlockSeriesList(),
                     ref m_viewXY.m_ddMultiSeriesFreeformLiteLineSeries, axisX, minimum, maximum, sweepPageIndex, sweepPageCount);
                DrawDigitalLineSeries(axisX, minimum, maximum, sweepPageIndex, sweepPageCount, false);



                if (m_viewXY.m_listStockStickSeries.Count > 0)
                {
                    //Proper license for StockSeries.
                    if (_featureNumbers[22] > 0)
                        DrawStockSeries(axisX, minimum, maximum, sweepPageIndex, firstValueToDraw, sweepPageCount, false);
                    else
                        licenseNag = "StockSeries is not allowed to use in this License. Please contact to sales to buy proper license";
                }



                //Render curves
                    DrawLineCollections(axisX, minimum, maximum,sweepPageIndex, rectClipPage, false, scaleBreakEnabled);

                    //Constant lines render
                    DrawConstantLines(axisX, SeriesDrawingOrderFilter.OnFront, sweepPageIndex, rectClipPage);

                    // Event markers and front cursors are clipped to the page's horizontal extent
                    // but over the full client height, so they can extend beyond the graph area
                    // vertically.
                    RectangleRD rectFullHeight = new RectangleRD(rectClipPage.X, 0, rectClipPage.Width, m_iClientSizeH);
                    m_rd.SetClipRect(rectClipPage);

                    DrawBands(true, axisX, SeriesDrawingOrderFilter.OnFront, minimum, maximum, sweepPageIndex, rectClipPage, rangeIndex);

                    DrawPolygonSeries(axisX, SeriesDrawingOrderFilter.OnFront, minimum, maximum, sweepPageIndex, rectClipPage, scaleBreakEnabled);
                    foreach(BatchTextDrawItem item in m_viewXY.m_listPolygonSeriesTitles)
                    {
                        DrawPolygonSeriesTitle(rectClipPage, item);
                    }

                    m_rd.SetClipRect(rectFullHeight);

                    DrawChartEventMarkers(axisX, minimum, maximum, sweepPageIndex, activeAxisRange);

                    m_rd.SetClipRect(rectFullHeight);

                    DrawCursors(axisX, minimum, maximum, false, sweepPageIndex);

                    // The last annotation pass draws the front layer on top of everything else.
                    RenderAnnotations(axisX, minimum, maximum, sweepPageIndex, sweepPageCount, rectClipPage, true, false, activeAxisRange);
            }
            if (licenseNag != "")
            {
                StringBuilder message = new StringBuilder();
                message.Append(licenseNag);
                DrawLicensingNag(message.ToString());
            }

            // The clip is cleared before the saved sizes are put back, so no clipping carries over
            // to the next page or range.
            m_rd.SetClipRect(RectangleRD.Empty);
            
            
            m_iClientSizeW = iSaved0;
            m_iMarginLeft  = iSaved1;
            m_iMarginRight = iSaved2;
            m_viewXY.m_iMarginLeft = m_iMarginLeft;
            m_viewXY.m_iMarginRight = m_iMarginRight;
        }


        /// <summary>
        /// Makes PageSettings0 active for page 0 and PageSettings1 for any other index, then takes
        /// that page's range at rangeIndex. A negative rangeIndex gives a null active range. The
        /// result is stored on the axis and also returned.
        /// </summary>
        private static AxisRange UpdateAxisSettingsAndActiveAxisRange(int sweepPageIndex, AxisX axisX, int rangeIndex)
        {
            AxisRange activeAxisRange = null;

            if(sweepPageIndex == 0)
            {
                axisX.m_activePageSettings = axisX.m_drawingSettings.PageSettings0;
            }
            else
            {
                axisX.m_activePageSettings = axisX.m_drawingSettings.PageSettings1;
            }

            if(0 <= rangeIndex)
            {
                if(sweepPageIndex == 0)
                {
                    activeAxisRange = axisX.m_drawingSettings.ListVisibleRangePage0[rangeIndex];
                }
                else
                {
                    activeAxisRange = axisX.m_drawingSettings.ListVisibleRangePage1[rangeIndex];
                }
            }

            axisX.m_activeAxisRange = activeAxisRange;
            return activeAxisRange;
        }
    }
}
