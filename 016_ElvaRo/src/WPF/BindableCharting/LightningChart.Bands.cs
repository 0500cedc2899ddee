/*
 * Draws the XY view's bands for one X axis, one sweep page and, optionally, one visible axis
 * range. It also sets up and removes stencils for annotations. DrawBands walks the view's band
 * list and keeps only visible bands on this axis, in the current drawing-order pass, that fall
 * inside the X range. It builds a horizontal strip for a Y-bound band or a vertical strip for an
 * X-bound band, tints the fill while the band is highlighted, masks the band's clip areas through
 * a stencil, and draws the fill and title with either the DirectX renderer (m_rd) or the GDI
 * renderer (m_rdGDI). The chart's client width and margins are saved on entry and written back on
 * exit and before each exception. ApplyStencilOnAnnotation and DisableAnnotationStencil work as a
 * pair: the first turns a stencil on for an annotation and the second switches it off.
 */
namespace ElvaRo.WPF.BindableCharting {
  using ElvaRo.Common.InternalExtensions;

  #region Using

  using System.Collections.Generic;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Threading;

  using ElvaRo.WPF.BindableCharting.Annotations;
  using ElvaRo.WPF.BindableCharting.Axes;
  using ElvaRo.WPF.BindableCharting.SeriesXY;
  using ElvaRo.WPF.BindableCharting.Titles;
  using ElvaRo.WPF.BindableCharting.Views;
  using ElvaRo.WPF.BindableCharting.Views.ViewXY;
  using ElvaRo.Common;
  using ElvaRo.Common.InternalEnums;
  using ElvaRo.RenderingDefinitions;
  using ElvaRo.RenderingEngine;
  using ElvaRo.RenderingEngines.Gdi;
  #endregion Using

  public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNodeInt {

    #region DrawBands

    /// <summary>
    /// isDXRenderer chooses between m_rd and m_rdGDI for every draw call. seriesDrawingOrderFilter
    /// makes each call draw only the behind bands or only the front bands, so the method runs once
    /// per pass. The default rangeIndex of -1 means no axis range, and Y-bound strips then span the
    /// full width between the original margins.
    /// </summary>
    private void DrawBands(bool isDXRenderer, AxisX axisX, SeriesDrawingOrderFilter seriesDrawingOrderFilter,
                           double xAxisMin, double xAxisMax, int sweepPageIndex, RectangleRD rectClip, int rangeIndex = -1) {
      float axisYSegmentTop, axisYSegmentHeight, x1, x2, y1, y2;
      bool bAbortRendering = false;
      // These snapshots are written back to the chart and to the view at the end of the method and
      // before each ChartException, so the layout fields end up as they were on entry.
      var intClientSizeW = m_iClientSizeW;
      var intMarginLeft = m_iMarginLeft;
      var intMarginRight = m_iMarginRight;
      AxisRange axisRange = null;
      // A non-negative rangeIndex picks the visible range from the list for the current sweep page
      // (page 0 or page 1). With -1, axisRange stays null, and both band kinds fall back to
      // margin-based edges.
      if (rangeIndex >= 0) {
        if (sweepPageIndex == 0) {
          axisRange = axisX.m_drawingSettings.ListVisibleRangePage0[rangeIndex];
        }
        else {
          axisRange = axisX.m_drawingSettings.ListVisibleRangePage1[rangeIndex];
        }
      }

      // When the view has no axis layout object, the layout counts as Layered. Only the Stacked
      // and Segmented layouts narrow the plot area to a Y axis segment further down.
      YAxesLayout enumYAxesLayout = YAxesLayout.Layered;
      if (m_viewXY.m_axisLayout != null) {
        enumYAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
      }

      var isWindows = !isDXRenderer;
      // This is true only for the GDI path with a GDI context whose destination is not an SVG
      // file. In that case the plot-area clip is set before the stencil work; other GDI cases set
      // it after the stencil work.
      bool makeSaveClip = m_dcGDI != null && m_dcGDI.m_destination != Destination.FileSVG && isWindows;

      if (m_viewXY.m_listBands != null) {
        //  Not Surface Items.
        foreach (var band in m_viewXY.m_listBands ?? EmptyList<Band>.Value) {
          // Hidden bands are skipped entirely, so they get no highlight bookkeeping and no title
          // removal.
          if (!band.m_bVisible)
            continue;
          //  Determine AxisX binding if not yet determined.
          if (null == band.m_axisX && AxisBinding.XAxis == band.m_enumBinding
              || null == band.m_axisY && AxisBinding.YAxis == band.m_enumBinding) {
            // A null axis reference for the binding in use is resolved here, so that the
            // comparison with axisX below sees the band's real axis.
            band.SetSubNodeOwners(m_viewXY);
          }

          //  Limit drawing to Band's AxisX.
          if (band.m_axisX == axisX) {
            // Only bands attached to the axisX being drawn take part. For an X-bound band whose
            // axis check fails, the layout fields are restored and a ChartException is thrown.
            if (AxisBinding.XAxis == band.m_enumBinding && !m_viewXY.CheckAndUpdateSeriesXAxis(band)) {
              //  Restore Chart's values.
              m_iClientSizeW = intClientSizeW;
              m_iMarginLeft = intMarginLeft;
              m_iMarginRight = intMarginRight;
              m_viewXY.m_iMarginLeft = m_iMarginLeft;
              m_viewXY.m_iMarginRight = m_iMarginRight;
              throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid x-axis/index for Band.");
            }

            // The two values are ordered only for the visibility test. For example, begin 8 and
            // end 3 give the range 3..8. The drawing code below uses the raw values and sorts the
            // screen coordinates itself.
            double dValueBegin = band.m_dValueBegin;
            double dValueEnd = band.m_dValueEnd;
            if (band.m_dValueEnd < band.m_dValueBegin) {
              dValueBegin = band.m_dValueEnd;
              dValueEnd = band.m_dValueBegin;
            }

            //  Decide whether to draw or not.
            bool bDraw = true;
            // An X-bound band is skipped when it lies wholly outside the range [xAxisMin,
            // xAxisMax]. For a band 3..8 and an axis 10..20, 8 < 10 holds, so it is not drawn. A
            // band that ends exactly at xAxisMin is still drawn.
            if (AxisBinding.XAxis == band.m_enumBinding && (xAxisMax < dValueBegin || dValueEnd < xAxisMin))
              bDraw = false;
            // The Y axis is checked only for bands that are still going to be drawn. A failure
            // restores the layout fields and throws, just as the X case does.
            if (bDraw && AxisBinding.YAxis == band.m_enumBinding && !m_viewXY.CheckAndUpdateSeriesYAxis(band)) {
              //  Restore Chart's values.
              m_iClientSizeW = intClientSizeW;
              m_iMarginLeft = intMarginLeft;
              m_iMarginRight = intMarginRight;
              m_viewXY.m_iMarginLeft = m_iMarginLeft;
              m_viewXY.m_iMarginRight = m_iMarginRight;
              throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid y-axis/index for Band.");
            }
            if (bDraw) {
              var axisY = band.m_axisY;
              // A handler can set bAbortRendering. The flag is declared once, outside the loop,
              // and is never reset, so after it is set no later band in this call is drawn.
              band.RaiseBeforeSeriesRenderingEvent(ref bAbortRendering);
              if (!bAbortRendering) {

                RectangleRD rectBase;
                // An X-bound band starts from the rectClip that the caller passes in. A Y-bound
                // band starts from the view's inner graph rectangle.
                if (AxisBinding.XAxis == band.m_enumBinding) {
                  rectBase = rectClip;
                }
                else {
                  rectBase = m_viewXY.m_drawRoundGraphRectInside;
                }

                RectangleRD rectPlotArea;

                //  Limit drawing to plot area of the Chart margins intersected with
                //  the stacked Y axis segment, if attached to a limited axis.
                if (null != axisY && band.m_bLimitYToStackSegment) {
                  // When the band is limited to its Y axis segment and the layout is Stacked or
                  // Segmented, the plot area becomes that segment's strip across the full graph
                  // width, intersected with rectBase. In the Layered layout the segment is
                  // ignored.
                  axisY.GetGraphSegmentTopAndHeight(out axisYSegmentTop, out axisYSegmentHeight);
                  if (enumYAxesLayout == YAxesLayout.Stacked
                      || enumYAxesLayout == YAxesLayout.Segmented) {
                    var rect2 = new RectangleRD(m_viewXY.m_drawRoundGraphRectInside.Left, axisYSegmentTop, m_viewXY.m_drawRoundGraphRectInside.Width, axisYSegmentHeight);
                    rect2.Intersect(rectBase);
                    rectPlotArea = rect2;
                  }
                  else {
                    rectPlotArea = rectBase;
                  }
                }
                else {
                  rectPlotArea = rectBase;
                }

                //  Modify Fill (will restore after drawing).
                var colorFillBackup = band.m_fill.m_color;
                // The original fill, gradient and bitmap tint colors are restored after drawing
                // and on every early continue, so a highlight tint never stays on the band's Fill
                // object.
                var gradFillBackup = band.m_fill.m_colorGradient;
                var bitmapImageTintColor = band.m_fill.m_bitmapFill.m_imageTintColor;
                // A highlighted band has all three colors mixed toward the blink color or toward
                // the default highlight gradient, each with the factor 40. Only the blink case
                // increments m_iActiveEffectCount. m_bIsDrawnHighlighted records which state was
                // drawn.
                if (band.IsHighlighted()) {
                  if (band.m_mouseHighlight == Highlight.Blink) {
                    band.m_bIsDrawnHighlighted = true;
                    band.m_fill.m_color = band.m_fill.m_color.CalculateGradient(m_colorBlinkGradient, 40d);
                    band.m_fill.m_colorGradient = band.m_fill.m_colorGradient.CalculateGradient(m_colorBlinkGradient, 40d);
                    band.m_fill.m_bitmapFill.m_imageTintColor = band.m_fill.m_bitmapFill.m_imageTintColor.CalculateGradient(m_colorBlinkGradient, 40d);
                    m_iActiveEffectCount++;
                  }
                  else {
                    band.m_bIsDrawnHighlighted = true;
                    band.m_fill.m_color = band.m_fill.m_color.CalculateGradient(DefaultColors.SimpleHighlightGradient.ToColorRD(), 40d);
                    band.m_fill.m_colorGradient = band.m_fill.m_colorGradient.CalculateGradient(DefaultColors.SimpleHighlightGradient.ToColorRD(), 40d);
                    band.m_fill.m_bitmapFill.m_imageTintColor = band.m_fill.m_bitmapFill.m_imageTintColor.CalculateGradient(DefaultColors.SimpleHighlightGradient.ToColorRD(), 40d);
                  }
                }
                else {
                  band.m_bIsDrawnHighlighted = false;
                }

                //  Just in case these are set.
                if (!isDXRenderer) {
                  // The GDI clip is reset to an empty rectangle before either band kind is drawn.
                  // The plot-area clip is applied again later.
                  m_rdGDI.SetClipRect(RectangleRD.Empty);
                }
                // Y-bound band: a horizontal strip. It is drawn in the Behind pass when
                // m_bIsBehind is set, and in the OnFront pass otherwise.
                if (AxisBinding.YAxis == band.m_enumBinding) {
                  var bDrawShape = false;
                  if (band.m_bIsBehind && seriesDrawingOrderFilter == SeriesDrawingOrderFilter.Behind)
                    bDrawShape = true;
                  else if (!band.m_bIsBehind && SeriesDrawingOrderFilter.OnFront == seriesDrawingOrderFilter)
                    bDrawShape = true;
                  if (bDrawShape) {
                    float fTop;
                    float fHeight;
                    band.m_axisY.GetGraphSegmentTopAndHeight(out fTop, out fHeight);
                    // Both values are mapped within the axis segment and then ordered so that y1
                    // is the upper, smaller screen coordinate, whatever the order of begin and end
                    // or the axis direction.
                    var y0 = axisY.ValueToCoord(band.m_dValueBegin, fTop, fHeight);
                    var yEnd = axisY.ValueToCoord(band.m_dValueEnd, fTop, fHeight);
                    if (y0 > yEnd) {
                      y2 = y0;
                      y1 = yEnd;
                    }
                    else {
                      y1 = y0;
                      y2 = yEnd;
                    }
                    // With the segment limit on, the strip is clamped to the segment. For example,
                    // with fTop 50 and fHeight 100, y values of 30..170 become 50..150. Without
                    // the limit, the values are only rounded to whole pixels and not clamped.
                    if (band.m_bLimitYToStackSegment) {
                      if (y1 < fTop) {
                        y1 = fTop;
                      }
                      if (y2 > fTop + fHeight) {
                        y2 = fTop + fHeight;
                      }
                    }
                    else {
                      y1 = MathRoutines.RoundToInt(y1);
                      y2 = MathRoutines.RoundToInt(y2);
                    }
                    //  Decide edges of drawing area.
                    var fHeightR = y2 - y1 + 1;
                    // fHeightR, computed above, counts both edge rows: y1 100 and y2 120 give 21.
                    // The left and right edges start from the clip rectangle of the current sweep
                    // page.
                    float fXLeft = (sweepPageIndex == 0 ? axisX.m_rectClipSweepPage0.Left : axisX.m_rectClipSweepPage1.Left);
                    float fXRight = (sweepPageIndex == 0 ? axisX.m_rectClipSweepPage0.Right : axisX.m_rectClipSweepPage1.Right);
                    var bReverseDirection = axisX.m_bReversed;
                    float fMargin = ((int)band.m_dBorderWidth) + 1;
                    //  If ranges are active, use designated individual range drawing areas.
                    if (axisRange != null) {
                      // When the range is tied to a scale break, gapDistance is that break's gap.
                      // The gap is added on the trailing side so that adjacent ranges meet without
                      // a hole.
                      var gapDistance = 0F;
                      var hasOverlappingEnabledScaleBreaks = axisX.HasOverlappingEnabledScaleBreaks(sweepPageIndex);
                      if (axisRange.ScaleBreakIndex != null && axisRange.ScaleBreakIndex >= 0) {
                        gapDistance = (float) axisX.m_listScaleBreaks[axisRange.ScaleBreakIndex].m_dGap;
                      }
                      // After a band's first render, with overlapping enabled scale breaks, the
                      // strip starts at the end edge recorded for the previous range and runs to
                      // the active range's edge plus the gap.
                      if (!band.m_bFirstRender && hasOverlappingEnabledScaleBreaks) {
                        //  Use previous end line as begin line and current segment's right drawing edge as 
                        //  end line to avoid gaps (possible when segments overlap) and uneven rendering thickness.
                        if (bReverseDirection) {
                          fXLeft = axisX.m_activeAxisRange.DrawRectangle.Left - gapDistance - 0.5F;
                          fXRight = band.m_fLastRenderRectEndX;
                        }
                        else {
                          fXLeft = band.m_fLastRenderRectEndX;
                          fXRight = axisX.m_activeAxisRange.DrawRectangle.Right + gapDistance;
                        }
                      }
                      else if (hasOverlappingEnabledScaleBreaks) {
                        // On a first render with overlapping breaks, the strip covers this range's
                        // own draw rectangle. It is widened by the gap on the right, or on the
                        // left with an extra 0.5 when the axis is reversed.
                        if (bReverseDirection) {
                          fXLeft = axisRange.DrawRectangle.Left - gapDistance - 0.5F;
                          fXRight = axisRange.DrawRectangle.Right;
                        }
                        else {
                          fXLeft = axisRange.DrawRectangle.Left;
                          fXRight = axisRange.DrawRectangle.Right + gapDistance;
                        }
                      }
                      else if (sweepPageIndex == 0) {
                        fXLeft = axisX.m_rectClipSweepPage0.Left;
                        fXRight = axisX.m_rectClipSweepPage0.Right;
                      }
                      else {
                        fXLeft = axisX.m_rectClipSweepPage1.Left;
                        fXRight = axisX.m_rectClipSweepPage1.Right;
                      }

                      // The trailing edge, truncated to an int, is stored as the starting edge for
                      // the next range: the left edge on a reversed axis, the right edge
                      // otherwise.
                      if (bReverseDirection) {
                        band.m_fLastRenderRectEndX = (int)fXLeft;
                      }
                      else {
                        band.m_fLastRenderRectEndX = (int)fXRight;
                      }
                      new RectangleRD(fXLeft, y1, fXRight - fXLeft, fHeightR);
                    }
                    //  For normal range, create a new rectangle for the drawing area.
                    else {
                      fXLeft = m_iOrigMarginLeft - fMargin;
                      fXRight = m_iClientSizeW - m_iOrigMarginRight - m_iOrigMarginLeft + 2 * fMargin;
                      new RectangleRD(m_iOrigMarginLeft - fMargin, y1, m_iClientSizeW - m_iOrigMarginRight - m_iOrigMarginLeft + 2 * fMargin, fHeightR);
                    }

                    // After the first Y-bound draw, this band takes the continuation path of the
                    // scale-break logic for later ranges.
                    band.m_bFirstRender = false;
                    // The stored strip runs from one pixel inside the original left margin across
                    // the width between the original margins, minus 2. For example, client width
                    // 800 with margins 60 and 20 gives X 61 and width 718. The strip is cut to the
                    // graph only when title auto-placement is on.
                    band.m_rectDrawWhenBindToYAxis = new RectangleRD(m_iOrigMarginLeft + 1, y1, m_iClientSizeW - m_iOrigMarginRight - m_iOrigMarginLeft - 2, fHeightR);
                    if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement && band.m_title.m_bAutoPlacement) {
                      band.m_rectDrawWhenBindToYAxis.Intersect(m_viewXY.m_drawRoundGraphRectInside);
                    }

                    // The rectangle that is actually filled takes X and width from the stored
                    // strip, and y1 and fHeightR from above, and is always cut to the inner graph
                    // rectangle.
                    var rect = new RectangleRD();
                    rect.X = band.m_rectDrawWhenBindToYAxis.X;
                    rect.Y = y1;
                    rect.Width = band.m_rectDrawWhenBindToYAxis.Width;
                    rect.Height = fHeightR;
                    rect.Intersect(m_viewXY.m_drawRoundGraphRectInside);

                    // The rectangle and its fill are wrapped in one-element lists because that is
                    // the shape DrawRectListColorFilled(GDI) takes.
                    var rectDraw = new List<RectangleRD>();
                    rectDraw.Add(rect);
                    var band0 = new List<Fill>();
                    band0.Add(band.m_fill);

                    // Here the plot-area clip is set before the stencil calls. The other GDI case
                    // sets it after them.
                    if (makeSaveClip) {
                      m_rdGDI.SetClipRect(rectPlotArea);
                    }
                    //  Stencil drawing areas to src drawing areas.
                    //  First draw this area to the stencil.
                    //  Then falloff ext. stencil from this area.
                    //  -> only overlapping areas will pass the stencil test.
                    var bHasClipAreas = (band.m_aClipAreas != null);
                    // DirectX: the band rectangle is written to a cleared stencil and the clip
                    // areas are then cleared out of it, so fill passes only inside the band and
                    // outside the clip areas. GDI: the stencil starts from the chart fill stencil
                    // minus the clip areas. Temporary draw data is disposed right away in both
                    // cases.
                    if (bHasClipAreas) {
                      if (isDXRenderer) {
                        m_rd.ClearStencil(m_colorStencilClear, 0);
                        var dd = m_rd.MakeRectListDrawData(rectDraw.ToArray(), ColorRD.White, ColorRD.White, Direction.None.ToRenderingType(), 0, ColorRD.White);
                        m_rd.DrawDataAsStencil(dd);
                        DrawData.Dispose(dd);
                        var ddClippedAreas = MakeClipAreasDrawData(band, xAxisMin, xAxisMax, fTop, fHeight);
                        m_rd.ClearDataFromStencil(ddClippedAreas);
                        DrawData.Dispose(ddClippedAreas);
                      }
                      else {
                        var ddClippedAreas = MakeClipAreasDrawDataGDI(band, xAxisMin, xAxisMax, fTop, fHeight);
                        m_rdGDI.ClearStencil();
                        m_rdGDI.AddDrawDataToStencil(m_ddFillChartStencilGDI);
                        m_rdGDI.ExcludeDrawDataFromStencil(ddClippedAreas);
                        m_rdGDI.ApplyStencil();
                        DrawData.Dispose(ddClippedAreas);
                      }
                    }
                    //  Clean up invalid clip areas
                    else {
                      // Without clip areas, any combined clip areas left over from earlier are
                      // dropped.
                      band.m_aCombinedClipAreas = null;
                    }

                    // GDI cases that did not set the clip before the stencil calls set it here, so
                    // every GDI draw is limited to rectPlotArea.
                    if (!isDXRenderer && !makeSaveClip) {
                      m_rdGDI.SetClipRect(rectPlotArea);
                    }
                    // The DirectX call is told whether the stencil is active. The GDI call always
                    // passes false, since its stencil was already applied on the renderer through
                    // ApplyStencil.
                    if (isDXRenderer) {
                      DrawRectListColorFilled(rectDraw, band0, 0, (float) band.m_dBorderWidth, band.m_colorBorder,
                        bHasClipAreas);
                    }
                    else {
                      DrawRectListColorFilledGDI(rectDraw, band0, 0, (float) band.m_dBorderWidth, band.m_colorBorder, false);
                    }

                    // A hidden title is removed from the auto label locator instead of being
                    // drawn.
                    if (band.m_title.m_bVisible) {
                      if (isDXRenderer) {
                        DrawBandTitle(band, sweepPageIndex, rectClip);
                      }
                      else {
                        DrawBandTitleGDI(band, rectClip);
                      }
                    }
                    else {
                      m_viewXY.m_autoLabelLocator.RemoveTitle(band.m_title);
                    }

                    // The stencil is cleared and disabled only if this band turned it on, after
                    // both the fill and the title have been drawn.
                    if (bHasClipAreas) {
                      if (isDXRenderer) {
                        m_rd.ClearStencil(m_colorStencilClear, 0);
                        m_rd.DisableStencil();
                      }
                      else {
                        m_rdGDI.ClearStencil();
                        m_rdGDI.DisableStencil();
                      }
                    }
                    // The caller's clip rectangle is put back on the active renderer for the rest
                    // of the pass.
                    if (isDXRenderer) {
                      m_rd.SetClipRect(rectClip);
                    }
                    else {
                      m_rdGDI.SetClipRect(rectClip);
                    }
                  } //  if (bDrawShape) {
                } //  if (AxisBinding.YAxis == band.m_enumBinding) {
                else if (AxisBinding.XAxis == band.m_enumBinding) {
                  // X-bound band: a vertical strip. It uses the same Behind/OnFront pass rule as
                  // the Y-bound case.
                  var bDrawShape = false;
                  if (band.m_bIsBehind && seriesDrawingOrderFilter == SeriesDrawingOrderFilter.Behind)
                    bDrawShape = true;
                  else if (!band.m_bIsBehind && SeriesDrawingOrderFilter.OnFront == seriesDrawingOrderFilter)
                    bDrawShape = true;
                  if (bDrawShape) {
                    // The page settings of the current sweep page supply XFactor for the
                    // value-to-pixel mapping.
                    AxisPageSettings ettings;
                    if (sweepPageIndex == 0) {
                      ettings = axisX.m_drawingSettings.PageSettings0;
                    }
                    else {
                      ettings = axisX.m_drawingSettings.PageSettings1;
                    }
                    double dXFactor = ettings.XFactor;
                    // By default the area runs from the left margin to the client width minus the
                    // right margin; for example, 800 with margins 60/20 gives 60..780 and width
                    // 720. A range replaces the left edge with its truncated left edge, and the
                    // right edge with the smaller of the two right edges, where the range's right
                    // edge is rounded. For example, 300.7..500.3 gives 300..500 and width 200.
                    var intAreaWidth = m_iClientSizeW - m_iMarginLeft - m_iMarginRight;
                    float fltLeftAutoRange = m_iMarginLeft;
                    float fltRightAutoRange = m_iClientSizeW - m_iMarginRight;
                    if (axisRange != null) {
                      fltLeftAutoRange = (int) axisRange.DrawRectangle.Left;
                      fltRightAutoRange = fltRightAutoRange < axisRange.DrawRectangle.Right
                        ? fltRightAutoRange
                        : (int) (axisRange.DrawRectangle.Right + 0.5F);
                      intAreaWidth = (int) (fltRightAutoRange - fltLeftAutoRange);
                    }

                    // Both band values are mapped with the axis limits passed through LogClamp and
                    // then rounded to whole pixels.
                    var fltX1 = (float) axisX.ValueToCoordNonDPId(xAxisMin, axisX.LogClamp(xAxisMin),
                      axisX.LogClamp(xAxisMax), band.m_dValueBegin,
                      dXFactor, intAreaWidth, fltLeftAutoRange, fltRightAutoRange);
                    var fltX2 = (float) axisX.ValueToCoordNonDPId(xAxisMin, axisX.LogClamp(xAxisMin),
                      axisX.LogClamp(xAxisMax), band.m_dValueEnd,
                      dXFactor, intAreaWidth, fltLeftAutoRange, fltRightAutoRange);
                    fltX1 = MathRoutines.RoundToInt(fltX1);
                    fltX2 = MathRoutines.RoundToInt(fltX2);
                    // The coordinates are ordered so that x1 <= x2. A band whose begin value lies
                    // past its end value, or one on a reversed axis, still gets a positive width.
                    if (fltX2 > fltX1) {
                      x2 = fltX2;
                      x1 = fltX1;
                    }
                    else {
                      x1 = fltX2;
                      x2 = fltX1;
                    }
                    // A strip wholly outside the view's margins removes its title and skips to the
                    // next band. The fill colors must be restored here because the common restore
                    // at the end of the loop body is not reached.
                    if (x2 < m_viewXY.m_iMarginLeft || m_iClientSizeW - m_viewXY.m_iMarginRight < x1) {
                      m_viewXY.m_autoLabelLocator.RemoveTitle(band.m_title);
                      //  Restore Fill.
                      band.m_fill.m_color = colorFillBackup;
                      band.m_fill.m_colorGradient = gradFillBackup;
                      band.m_fill.m_bitmapFill.m_imageTintColor = bitmapImageTintColor;
                      continue;
                    }

                    // The strip spans the inner graph height, grown by the border width at both
                    // the top and the bottom. Its width includes both edge pixels (x2 - x1 + 1).
                    var fltMargin = (float) band.m_dBorderWidth;
                    var rect = new RectangleRD(x1, m_viewXY.m_drawRoundGraphRectInside.Top - fltMargin,
                      x2 - x1 + 1, m_viewXY.m_drawRoundGraphRectInside.Height + fltMargin * 2);
                    // The intersection with rectClip, done only when title auto-placement is on,
                    // serves here only for the emptiness test below.
                    if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement && band.m_title.m_bAutoPlacement) {
                      rect.Intersect(rectClip);
                    }
                    // An empty strip takes the same path as an off-screen one: title removed, fill
                    // restored, next band.
                    if (rect.Width <= 0 || rect.Height <= 0) {
                      m_viewXY.m_autoLabelLocator.RemoveTitle(band.m_title);
                      //  Restore Fill.
                      band.m_fill.m_color = colorFillBackup;
                      band.m_fill.m_colorGradient = gradFillBackup;
                      band.m_fill.m_bitmapFill.m_imageTintColor = bitmapImageTintColor;
                      continue;
                    }

                    // The strip is rebuilt without the intersection, so the border may reach past
                    // rectClip. The plot-area clip and the stencil limit what shows.
                    rect = new RectangleRD(x1, m_viewXY.m_drawRoundGraphRectInside.Top - fltMargin,
                      x2 - x1 + 1, m_viewXY.m_drawRoundGraphRectInside.Height + fltMargin * 2);
                    var rectDraw = new List<RectangleRD>();
                    rectDraw.Add(rect);
                    var band0 = new List<Fill>();
                    band0.Add(band.m_fill);

                    if (makeSaveClip) {
                      m_rdGDI.SetClipRect(rectPlotArea);
                    }
                    // This is the same stencil setup as for Y-bound bands, except that the clip
                    // areas are mapped against the inner graph rectangle's top and height.
                    var bHasClipAreas = (band.m_aClipAreas != null);
                    if (bHasClipAreas) {
                      if (isDXRenderer) {
                        m_rd.ClearStencil(m_colorStencilClear, 0);
                        var dd = m_rd.MakeRectListDrawData(rectDraw.ToArray(), ColorRD.White, ColorRD.White, Direction.None.ToRenderingType(), 0, ColorRD.White);
                        m_rd.DrawDataAsStencil(dd);
                        DrawData.Dispose(dd);
                        var ddClippedAreas = MakeClipAreasDrawData(band, xAxisMin, xAxisMax, m_viewXY.m_drawRoundGraphRectInside.Top, m_viewXY.m_drawRoundGraphRectInside.Height);
                        m_rd.ClearDataFromStencil(ddClippedAreas);
                        DrawData.Dispose(ddClippedAreas);
                      }
                      else {
                        var ddClippedAreas = MakeClipAreasDrawDataGDI(band, xAxisMin, xAxisMax, m_viewXY.m_drawRoundGraphRectInside.Top, m_viewXY.m_drawRoundGraphRectInside.Height);
                        m_rdGDI.ClearStencil();
                        m_rdGDI.AddDrawDataToStencil(m_ddFillChartStencilGDI);
                        m_rdGDI.ExcludeDrawDataFromStencil(ddClippedAreas);
                        m_rdGDI.ApplyStencil();
                        DrawData.Dispose(ddClippedAreas);
                      }
                    }
                    //  Clean up invalid clip areas
                    else {
                      band.m_aCombinedClipAreas = null;
                    }

                    if (!isDXRenderer && !makeSaveClip) {
                      m_rdGDI.SetClipRect(rectPlotArea);
                    }
                    if (isDXRenderer) {
                      DrawRectListColorFilled(rectDraw, band0, 0, (float) band.m_dBorderWidth, band.m_colorBorder,
                        bHasClipAreas);
                    }
                    else {
                      DrawRectListColorFilledGDI(rectDraw, band0, 0, (float) band.m_dBorderWidth, band.m_colorBorder, false);
                    }
                    // The strip as recorded, clipped to rectClip, is appended to the border list
                    // of the current sweep page. The lists are only added to here.
                    rect.Intersect(rectClip);
                    if (sweepPageIndex == 0)
                      band.m_rectBorderPage0.Add(rect);
                    else
                      band.m_rectBorderPage1.Add(rect);
                    // As in the Y-bound case, the title is drawn while the stencil is still
                    // active, or removed from the locator when hidden.
                    if (band.m_title.m_bVisible) {
                      if (isDXRenderer) {
                        DrawBandTitle(band, sweepPageIndex, rectClip);
                      }
                      else {
                        DrawBandTitleGDI(band, rectClip);
                      }
                    }
                    else {
                      m_viewXY.m_autoLabelLocator.RemoveTitle(band.m_title);
                    }

                    if (bHasClipAreas) {
                      if (isDXRenderer) {
                        m_rd.ClearStencil(m_colorStencilClear, 0);
                        m_rd.DisableStencil();
                      }
                      else {
                        m_rdGDI.ClearStencil();
                        m_rdGDI.DisableStencil();
                      }
                    }
                  }
                }
                //  Restore Fill.
                band.m_fill.m_color = colorFillBackup;
                // This restore runs for every band that reached the drawing branch, whether or not
                // a shape was drawn in this pass.
                band.m_fill.m_colorGradient = gradFillBackup;
                band.m_fill.m_bitmapFill.m_imageTintColor = bitmapImageTintColor;
              }
            }
          }
        }
      }
      // The layout fields are written back even when no band was drawn, keeping the chart and the
      // view in step.
      m_iClientSizeW = intClientSizeW;
      m_iMarginLeft = intMarginLeft;
      m_iMarginRight = intMarginRight;
      m_viewXY.m_iMarginLeft = m_iMarginLeft;
      m_viewXY.m_iMarginRight = m_iMarginRight;
    }
    #endregion DrawBands

    /// <summary>
    /// When there are cleared areas, the stencil is filled with either the graph-margin area or the
    /// whole area, depending on m_bLimitInsideGraphMargins, and the cleared areas are then removed
    /// from it. The result is true only when a stencil was set up; with null the stencil is left
    /// untouched.
    /// </summary>
    private bool ApplyStencilOnAnnotation(AnnotationXY annotation, DrawData ddClearedAreas) {
      // Always stencil test for annotations (to allow "hang over" on scale)
      if (ddClearedAreas != null) {
        m_rd.ClearStencil(m_colorStencilClear, 0);
        if (annotation.m_bLimitInsideGraphMargins) {
          m_rd.DrawDataAsStencil(m_ddFillChartStencil);
        }
        else {
          m_rd.DrawDataAsStencil(m_ddFillWholeArea);
        }
        m_rd.ClearDataFromStencil(ddClearedAreas);
        return true;
      }
      return false;
    }

    /// <summary>
    /// The stencil is disabled if either piece of data is non-null. Callers pass the same data they
    /// used to turn the stencil on, so a call with two nulls does nothing.
    /// </summary>
    private void DisableAnnotationStencil(DrawData ddFillStencil, DrawData ddClearedAreas) {
      if (ddFillStencil != null || ddClearedAreas != null)
        m_rd.DisableStencil();
    }
  }
}
