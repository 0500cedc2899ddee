/*
 * Draws the bands of an XY view that belong to one X axis, in the pass (behind or in front of the
 * series) the caller selects, through either the rendering engine or the GDI callback surface.
 * DrawBands walks the view's band list and skips bands that are not visible, that belong to
 * another X axis, or that are X-bound and lie outside the visible X range. For each remaining band
 * it builds one rectangle: a horizontal strip for Y-bound bands and a vertical strip for X-bound
 * bands. Highlighted bands are tinted only for the draw, and their colors are restored afterwards.
 * Bands with clip areas open and release a stencil or clip path in the same way as
 * BeginAnnotationClipping and EndAnnotationClipping.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using StackMode = ElvaRo.Common.InternalEnums.SeriesDrawingOrderFilter;
using GeometryRD = ElvaRo.RenderingEngine.DrawData;
// DrawBands' AxisRange (tasqq) and its GDI clip-area geometry (CreateClipAreaGeometry's RenderPrimitive).
using StackedYInfo = global::tasqq;
using GeometryForCallback = global::RenderPrimitive;

namespace ElvaRo.WPF.ChartingMVVM
{
  public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable, IComponentConnector
  {
    #region Source from LightningChart
    /// <summary>
    /// Renders the bands bound to the given X axis.
    /// </summary>
    /// <param name="bRenderDirect">True to render with the rendering engine, false to render into the callback surface.</param>
    /// <param name="axisX">X axis whose bands are rendered.</param>
    /// <param name="stackMode">Which bands to render: the ones behind or in front of the series.</param>
    /// <param name="dMin">Minimum of the visible X range.</param>
    /// <param name="dMax">Maximum of the visible X range.</param>
    /// <param name="viewIndex">0 for the X view, otherwise the Y view.</param>
    /// <param name="rectClip">Clipping rectangle.</param>
    /// <param name="stackIndex">Index of the stacked axis info, or negative if none.</param>
    private void DrawBands(bool bRenderDirect, AxisX axisX, StackMode stackMode, double dMin, double dMax, int viewIndex, RectangleRD rectClip, int stackIndex = -1)
    {
      // These are shared scratch values for both binding branches; segmentTop and segmentHeight
      // are rewritten by each Y-bound band before use.
      float segmentTop, segmentHeight, bottomY, topY, pixelRight, pixelLeft;
      // Declared once outside the loop. In this method only the muaob call on each band writes it,
      // and that call decides whether the band is drawn.
      bool bHidden = false;

      // The client width and both margins are saved here and written back on every exit, including
      // before the two throws. The view's margin fields are also synced to them, so the values
      // seen after the call match those on entry.
      int iWidthBackup = m_iClientSizeW;
      int iMarginLeftBackup = m_iMarginLeft;
      int iMarginRightBackup = m_iMarginRight;
      StackedYInfo stackedInfo = null;

      // A negative stackIndex, the default, leaves stackedInfo null, and both branches then fall
      // back to the full plot extents. Otherwise the index picks from the page 0 or page 1 list
      // according to viewIndex.
      if (stackIndex >= 0)
      {
        if (viewIndex == 0)
        {
          stackedInfo = axisX.m_drawingSettings.ListVisibleRangePage0[stackIndex];
        }
        else
        {
          stackedInfo = axisX.m_drawingSettings.ListVisibleRangePage1[stackIndex];
        }
      }
      // Falls back to Layered when the view has no axis layout object. In that case the stack
      // segment limit below never narrows the plotting area.
      YAxesLayout yAxesLayout = YAxesLayout.Layered;
      if (m_viewXY.m_axisLayout != null)
      {
        yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
      }

      // A separate clip applies only to callback (GDI) rendering that does not target SVG. When it
      // applies, the plotting clip is set before any clip-area paths are built; otherwise it is
      // set after them.
      bool bSeparateClip = !bRenderDirect && (m_dcGDI != null) && m_dcGDI.Item != ElvaRo.Common.InternalEnums.Destination.FileSVG;
      if (m_viewXY.m_listBands != null)
      {
        System.Collections.Generic.IList<Band> listBands = m_viewXY.m_listBands;
        foreach (Band oBand in listBands != null ? listBands : new System.Collections.Generic.List<Band>())
        {

          // Invisible bands are skipped entirely, with no title removal and no highlight handling.
          if (oBand.m_bVisible == true)
          {
            // A band whose binding names an axis it does not yet have is re-attached to the view's
            // axes before the axis comparison below.
            if ((oBand.m_axisX == null && oBand.m_enumBinding == AxisBinding.XAxis) ||

                (oBand.m_axisY == null && oBand.m_enumBinding == AxisBinding.YAxis))
            {
              oBand.SetSubNodeOwners(m_viewXY);
            }

            // Only bands whose X axis is this exact instance are handled, whatever their binding,
            // so Y-bound bands are drawn only in the call made for their own X axis.
            if (object.ReferenceEquals(oBand.m_axisX, axisX))
            {
              // If the X axis check fails, the saved width and margins are restored before the
              // exception leaves the method.
              if (oBand.m_enumBinding == AxisBinding.XAxis &&

                  !(m_viewXY.CheckAndUpdateSeriesXAxis(oBand)))
              {
                m_iClientSizeW = iWidthBackup;
                m_iMarginLeft = iMarginLeftBackup;
                m_iMarginRight = iMarginRightBackup;
                m_viewXY.m_iMarginLeft = m_iMarginLeft;
                m_viewXY.m_iMarginRight = m_iMarginRight;

                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid X axis index for SeriesXY", false);
              }

              double dBandMin = oBand.m_dValueBegin;
              double dBandMax = oBand.m_dValueEnd;
              // Begin and end may be given in either order. For example, begin 15 and end 12 are
              // swapped to a range of 12..15 for the overlap test.
              if (oBand.m_dValueEnd < oBand.m_dValueBegin)
              {
                dBandMin = oBand.m_dValueEnd;
                dBandMax = oBand.m_dValueBegin;
              }

              // Y-bound bands always pass this test. X-bound bands pass only when [dBandMin,
              // dBandMax] overlaps [dMin, dMax]. For example, with a visible range of 0..10, a
              // band of 12..15 fails because 10 < 12, and a band of 8..20 passes.
              if (oBand.m_enumBinding != AxisBinding.XAxis
                  || object.ReferenceEquals(oBand.m_axisX, axisX) && !(dMax < dBandMin) && !(dBandMax < dMin))
              {
                // Check that the band is associated with a valid Y axis
                if (oBand.m_enumBinding == AxisBinding.YAxis &&

                    !(m_viewXY.CheckAndUpdateSeriesYAxis(oBand)))
                {
                  m_iClientSizeW = iWidthBackup;
                  m_iMarginLeft = iMarginLeftBackup;
                  m_iMarginRight = iMarginRightBackup;
                  m_viewXY.m_iMarginLeft = m_iMarginLeft;
                  m_viewXY.m_iMarginRight = m_iMarginRight;

                  throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid Y axis index for SeriesXY", false);
                }

                AxisY oAxisY = oBand.m_axisY;

                // bHidden carries the result of this call. The band's drawing, highlight tint and
                // color restore all happen only when it comes back false.
                oBand.muaob(ref bHidden);
                if (bHidden == false)
                {
                  RectangleRD rdAxesPlottingBand;

                  // X-bound bands use the caller's clip rectangle. Y-bound bands use the inner
                  // graph rectangle, so they are not limited by rectClip here.
                  if (oBand.m_enumBinding == AxisBinding.XAxis)
                  {
                    rdAxesPlottingBand = rectClip;
                  }
                  else
                  {
                    rdAxesPlottingBand = m_viewXY.m_drawRoundGraphRectInside;
                  }

                  RectangleRD rdPlottingBand;

                  // The area is narrowed to the Y axis segment only when the band asks for it and
                  // the layout is Stacked or Segmented. The segment rectangle spans the graph
                  // width and is intersected with the area chosen above. Layered layout keeps the
                  // whole area.
                  if (oAxisY != null && oBand.m_bLimitYToStackSegment)
                  {
                    oAxisY.GetGraphSegmentTopAndHeight(out float fSegmentTop, out segmentHeight);
                    if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                    {
                      RectangleRD rectangle = new RectangleRD(m_viewXY.m_drawRoundGraphRectInside.Left,
                          fSegmentTop, m_viewXY.m_drawRoundGraphRectInside.Width, segmentHeight);
                      rectangle.Intersect(rdAxesPlottingBand);
                      rdPlottingBand = rectangle;
                    }
                    else
                    {
                      rdPlottingBand = rdAxesPlottingBand;
                    }
                  }
                  else
                  {
                    rdPlottingBand = rdAxesPlottingBand;
                  }

                  // The three fill colors are saved before tinting. They are restored after
                  // drawing and on every early continue, so the tint never stays in the band's
                  // fill and is never applied again to an already tinted color on the next render.
                  ColorRD colorRDBeforeHighlight = oBand.m_fill.m_color;
                  ColorRD colorRDVerticalBeforeHighlight = oBand.m_fill.m_colorGradient;
                  ColorRD colorRDBitmapBeforeHighlight = oBand.m_fill.m_bitmapFill.m_imageTintColor;

                  if (oBand.IsHighlighted() == true)
                  {
                    // Blink tints toward m_colorBlinkGradient and counts in m_iActiveEffectCount. Other highlight modes tint
                    // toward DefaultColors.amysl. Both use a factor of 40.
                    if (oBand.m_mouseHighlight == Highlight.Blink)
                    {
                      // Blink highlighting also increments m_iActiveEffectCount once per tinted
                      // band per call.
                      oBand.m_bLastTranslation = true;
                      oBand.m_fill.m_color = oBand.m_fill.m_color.CalculateGradient(m_colorBlinkGradient, 40d);
                      oBand.m_fill.m_colorGradient = oBand.m_fill.m_colorGradient.CalculateGradient(m_colorBlinkGradient, 40d);
                      oBand.m_fill.m_bitmapFill.m_imageTintColor = oBand.m_fill.m_bitmapFill.m_imageTintColor.CalculateGradient(m_colorBlinkGradient, 40d);

                      m_iActiveEffectCount++;
                    }
                    else
                    {
                      // This branch tints toward DefaultColors.SimpleHighlightGradient.
                      oBand.m_bLastTranslation = true;
                      oBand.m_fill.m_color = oBand.m_fill.m_color.CalculateGradient(ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), 40d);
                      oBand.m_fill.m_colorGradient = oBand.m_fill.m_colorGradient.CalculateGradient(ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), 40d);
                      oBand.m_fill.m_bitmapFill.m_imageTintColor = oBand.m_fill.m_bitmapFill.m_imageTintColor.CalculateGradient(ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), 40d);
                    }
                  }
                  else
                  {
                    // m_bLastTranslation records whether this render applied a highlight tint.
                    oBand.m_bLastTranslation = false;
                  }

                  // For callback rendering, any previous clip rectangle is cleared before this
                  // band sets its own.
                  if (bRenderDirect == false)
                  {
                    m_rdGDI.SetClipRect(RectangleRD.Empty);
                  }

                  if (oBand.m_enumBinding == AxisBinding.YAxis)
                  {
                    bool draw = false;

                    // A band is drawn only in the pass that matches its m_bIsBehind flag. The
                    // other pass, and any other stackMode value, leaves draw false, so nothing is
                    // drawn and no title is touched.
                    if (oBand.m_bIsBehind && stackMode == StackMode.Behind)
                    {
                      draw = true;
                    }
                    else if (!oBand.m_bIsBehind && (stackMode == StackMode.OnFront))
                    {
                      draw = true;
                    }

                    if (draw == true)
                    {
                      // Begin and end are mapped into pixel rows of the band's own Y axis segment.
                      // They are then ordered so that topY is the smaller coordinate, whichever
                      // value is larger.
                      oBand.m_axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);

                      float yPixel1 = oAxisY.ValueToCoordInternal(oBand.m_dValueBegin, segmentTop, segmentHeight);
                      float yPixel2 = oAxisY.ValueToCoordInternal(oBand.m_dValueEnd, segmentTop, segmentHeight);

                      if (yPixel1 > yPixel2)
                      {
                        bottomY = yPixel1;
                        topY = yPixel2;

                      }
                      else
                      {
                        topY = yPixel1;
                        bottomY = yPixel2;

                      }

                      // With the segment limit on, the strip is clamped to the segment. For
                      // example, with segmentTop 100, segmentHeight 200 and a strip of rows
                      // 80..350, the result is rows 100..300. Without the limit, both edges are
                      // rounded to whole pixels instead.
                      if (oBand.m_bLimitYToStackSegment == true)
                      {
                        if (topY < segmentTop)
                        {
                          topY = segmentTop;
                        }
                        if (segmentTop + segmentHeight < bottomY)
                        {
                          bottomY = segmentTop + segmentHeight;
                        }
                      }
                      else
                      {
                        topY = MathRoutines.RoundToInt(topY);
                        bottomY = MathRoutines.RoundToInt(bottomY);
                      }

                      // The height counts both edge rows. For example, rows 10 through 19 give a
                      // height of 10.
                      float fHeight = bottomY - topY + 1f;
                      float fBandPosition = viewIndex == 0 ?
                          axisX.mudcp.Left : axisX.mudcq.Left;
                      float fBandEnd = viewIndex == 0 ?
                          axisX.mudcp.Right : axisX.mudcq.Right;
                      bool bReversed = axisX.m_bReversed;
                      float rectExtensionByLineWidth = (int)oBand.m_dBorderWidth + 1f;

                      // Used only for stacked axes. It works out the band's horizontal span from
                      // the stack's draw rectangle, widened by a scale break gap when the stack
                      // has one. The right edge of that span, or the left edge when the axis is
                      // reversed, is stored in m_fLastRenderRectEndX.
                      if (stackedInfo != null)
                      {
                        // Axis has stacked mode => limit band coverage to match the stack
                        float fGap = 0f;
                        bool bStackedAxis = axisX.mudds(viewIndex);

                        // A negative ScaleBreakIndex means there is no entry in anfio, so the gap stays 0.
                        if (0 <= stackedInfo.ScaleBreakIndex)
                        {
                          fGap = (float)axisX.muddg[stackedInfo.ScaleBreakIndex].m_dGap;
                        }

                        // After the first render, a stacked axis starts the span at the edge
                        // stored in the previous render and runs to the active range's rectangle
                        // edge. The first render uses the stacked info's own rectangle instead.
                        if (!oBand.m_bFirstRender & bStackedAxis)
                        {
                          if (bReversed)
                          {
                            fBandPosition = axisX.m_activeAxisRange.DrawRectangle.Left - fGap - 0.5f;
                            fBandEnd = oBand.m_fLastRenderRectEndX;
                          }
                          else
                          {
                            fBandPosition = oBand.m_fLastRenderRectEndX;
                            fBandEnd = axisX.m_activeAxisRange.DrawRectangle.Right + fGap;
                          }
                        }
                        else if (bStackedAxis)
                        {
                          if (bReversed)
                          {
                            fBandPosition = stackedInfo.DrawRectangle.Left - fGap - 0.5f;
                            fBandEnd = stackedInfo.DrawRectangle.Right;
                          }
                          else
                          {
                            fBandPosition = stackedInfo.DrawRectangle.Left;
                            fBandEnd = stackedInfo.DrawRectangle.Right + fGap;
                          }
                        }
                        else if (viewIndex == 0)
                        {
                          fBandPosition = axisX.mudcp.Left;
                          fBandEnd = axisX.mudcp.Right;
                        }
                        else
                        {
                          fBandPosition = axisX.mudcq.Left;
                          fBandEnd = axisX.mudcq.Right;
                        }

                        if (bReversed)
                        {
                          oBand.m_fLastRenderRectEndX = (int)fBandPosition;
                        }
                        else
                        {
                          oBand.m_fLastRenderRectEndX = (int)fBandEnd;
                        }
                      }

                      // This is cleared after the first pass through this branch, so the next
                      // render on a stacked axis takes the stored-edge path above.
                      oBand.m_bFirstRender = false;

                      // The strip runs one pixel inside each original margin. For example, with a
                      // client width of 800 and original margins of 50 and 30, X is 51 and the
                      // width is 718, so the strip ends at 769 while the right margin starts at
                      // 770.
                      oBand.m_rectDrawWhenBindToYAxis = new RectangleRD((float)(m_iOrigMarginLeft + 1), topY, (float)(m_iClientSizeW - m_iOrigMarginRight - m_iOrigMarginLeft - 2), fHeight);

                      //update band title position value if auto placement is on
                      if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement == true && oBand.m_title.m_bAutoPlacement == true)
                      {
                        // With title auto placement on, the stored rectangle is cut to the inner
                        // graph area before it is used below.
                        oBand.m_rectDrawWhenBindToYAxis.Intersect(m_viewXY.m_drawRoundGraphRectInside);
                      }

                      // The drawn rectangle takes its horizontal extent from the stored rectangle
                      // and its vertical extent from the computed strip. It is always cut to the
                      // inner graph area.
                      RectangleRD rectBandPosition = new RectangleRD();

                      rectBandPosition.X = oBand.m_rectDrawWhenBindToYAxis.X;
                      rectBandPosition.Y = topY;
                      rectBandPosition.Width = oBand.m_rectDrawWhenBindToYAxis.Width;
                      rectBandPosition.Height = fHeight;
                      rectBandPosition.Intersect(m_viewXY.m_drawRoundGraphRectInside);

                      List<RectangleRD> listBandSections = new List<RectangleRD>();

                      listBandSections.Add(rectBandPosition);

                      List<Fill> listFills = new List<Fill>();
                      listFills.Add(oBand.m_fill);

                      if (bSeparateClip == true)
                      {
                        m_rdGDI.SetClipRect(rdPlottingBand);
                      }

                      // A band with clip areas masks its fill and title. Direct rendering writes
                      // the band rectangle into the stencil and then removes the clip area
                      // geometry built for this Y segment. Callback rendering builds a clip path
                      // of the chart region minus that geometry. Temporary geometries are disposed
                      // as soon as they have been applied.
                      bool bBandUsesPlotMatrix = oBand.m_aClipAreas != null;

                      // This is the same open, apply and release sequence as BeginAnnotationClipping. The clip
                      // opened here stays active through the fill and title and is closed after
                      // the title.
                      if (bBandUsesPlotMatrix == true)
                      {
                        if (bRenderDirect == true)
                        {
                          m_rd.ClearStencil(m_colorStencilClear, 0);

                          GeometryRD tempGeometry = m_rd.MakeRectListDrawData(listBandSections.ToArray(), ColorRD.White, ColorRD.White, ElvaRo.RenderingDefinitions.Direction.None, 0f, ColorRD.White);

                          m_rd.DrawDataAsStencil(tempGeometry);

                          DrawData.Dispose(tempGeometry);

                          GeometryRD firstSectionPlotMatrixGeometry = MakeClipAreasDrawData(oBand, dMin, dMax, segmentTop, segmentHeight);

                          m_rd.ClearDataFromStencil(firstSectionPlotMatrixGeometry);

                          DrawData.Dispose(firstSectionPlotMatrixGeometry);
                        }
                        else
                        {
                          GeometryForCallback firstSectionPlotMatrixGeometry = CreateClipAreaGeometry(oBand, dMin, dMax, segmentTop, segmentHeight);

                          m_rdGDI.ResetClipPaths();
                          m_rdGDI.AddClipRegion(m_ddFillChartStencilGDI);
                          m_rdGDI.AddExcludedRegion(firstSectionPlotMatrixGeometry);
                          m_rdGDI.ApplyClipPaths();

                          DrawData.Dispose(firstSectionPlotMatrixGeometry);
                        }
                      }
                      else
                      {

                        oBand.muanm = null;

                      }

                      // When no separate clip was set earlier, the plotting clip is applied here,
                      // after any clip paths.
                      if (bRenderDirect == false && bSeparateClip == false)
                      {
                        m_rdGDI.SetClipRect(rdPlottingBand);
                      }

                      // Direct rendering passes the clip area flag so the fill honors the stencil.
                      // Callback rendering always passes false, because its mask is already in the
                      // clip paths.
                      if (bRenderDirect == true)
                      {
                        DrawRectangleFills(listBandSections,
                                    listFills, 0d, (float)oBand.m_dBorderWidth, oBand.m_colorBorder, bBandUsesPlotMatrix);

                      }
                      else
                      {
                        FillRectanglesWithInnerBorder(listBandSections,
                                     listFills, 0, (float)oBand.m_dBorderWidth, oBand.m_colorBorder, false);

                      }

                      //------------- now draw band title:
                      if (oBand.m_title.m_bVisible == true)
                      {
                        if (bRenderDirect == true)
                        {
                          RenderBandTitle(oBand, viewIndex, rectClip);
                        }
                        else
                        {
                          DrawBandTitleGDI(oBand, rectClip);
                        }
                      }
                      else
                      {
                        m_viewXY.m_autoLabelLocator.RemoveTitle(oBand.m_title);
                      }

                      // The mask is released only after the title, so the title is clipped in the
                      // same way as the fill.
                      if (bBandUsesPlotMatrix == true)
                      {
                        if (bRenderDirect == true)
                        {
                          m_rd.ClearStencil(m_colorStencilClear, 0);
                          m_rd.DisableStencil();

                        }
                        else
                        {
                          m_rdGDI.ResetClipPaths();
                          m_rdGDI.RestoreClipRect();
                        }
                      }

                      // Every drawn Y-bound band leaves the renderer clipped to rectClip.
                      if (bRenderDirect == true)
                      {
                        m_rd.SetClipRect(rectClip);
                      }
                      else
                      {
                        m_rdGDI.SetClipRect(rectClip);
                      }
                    }
                  }
                  else if (oBand.m_enumBinding == AxisBinding.XAxis)
                  {
                    bool draw = false;

                    if (oBand.m_bIsBehind && stackMode == StackMode.Behind)
                    {
                      draw = true;
                    }
                    else if (!oBand.m_bIsBehind && (stackMode == StackMode.OnFront))
                    {
                      draw = true;
                    }

                    if (draw == true)
                    {
                      // The page settings are chosen by viewIndex. Their XFactor is passed on as
                      // dMaxValue.
                      var miscParameters = viewIndex == 0 ? axisX.m_drawingSettings.PageSettings0 : axisX.m_drawingSettings.PageSettings1;

                      double dMaxValue = miscParameters.XFactor;

                      // By default, the horizontal range is the plot between the current margins.
                      int nPlotWidth = m_iClientSizeW - m_iMarginLeft - m_iMarginRight;

                      float fMoveBegin = m_iMarginLeft;
                      float fMoveEnd = m_iClientSizeW - m_iMarginRight;

                      // For a stacked axis, the range starts at the stack's left edge and ends at
                      // the plot's right edge or the stack's right edge plus 0.5, both truncated.
                      // For example, a plot end of 770 and a stack right of 400.2 give 400.7,
                      // truncated to 400. The width is the difference between the two.
                      if (stackedInfo != null)
                      {
                        fMoveBegin = (int)stackedInfo.DrawRectangle.Left;

                        fMoveEnd = (int)(fMoveEnd < stackedInfo.DrawRectangle.Right ? fMoveEnd : stackedInfo.DrawRectangle.Right + 0.5f);

                        nPlotWidth = (int)(fMoveEnd - fMoveBegin);

                      }

                      // Begin and end each pass through the axis call with the log-clamped visible
                      // limits and the range above. The results are rounded and used as x pixel
                      // positions.
                      float dPixelXBegin = (float)axisX.muddv(dMin, axisX.LogClamp(dMin), axisX.LogClamp(dMax), oBand.m_dValueBegin,
                              dMaxValue, nPlotWidth, fMoveBegin, fMoveEnd);
                      float dPixelXEnd = (float)axisX.muddv(dMin, axisX.LogClamp(dMin), axisX.LogClamp(dMax), oBand.m_dValueEnd,
                              dMaxValue, nPlotWidth, fMoveBegin, fMoveEnd);

                      dPixelXBegin = MathRoutines.RoundToInt(dPixelXBegin);
                      dPixelXEnd = MathRoutines.RoundToInt(dPixelXEnd);

                      // The two positions are ordered so that pixelLeft is the smaller. This keeps
                      // the layout correct when the values are swapped or the axis maps right to
                      // left.
                      if (dPixelXEnd > dPixelXBegin)
                      {
                        pixelRight = dPixelXEnd;
                        pixelLeft = dPixelXBegin;

                      }
                      else
                      {
                        pixelLeft = dPixelXEnd;
                        pixelRight = dPixelXBegin;

                      }

                      // A band entirely left of the view's left margin, or entirely right of its
                      // right margin, is skipped. For example, with a left margin of 50, pixels
                      // 10..40 are skipped. Because continue bypasses the common restore at the
                      // end of the loop body, the highlight colors are restored here.
                      if (pixelRight < m_viewXY.m_iMarginLeft || m_iClientSizeW - m_viewXY.m_iMarginRight < pixelLeft)
                      {
                        m_viewXY.m_autoLabelLocator.RemoveTitle(oBand.m_title);

                        //revert highlight change
                        oBand.m_fill.m_color = colorRDBeforeHighlight;
                        oBand.m_fill.m_colorGradient = colorRDVerticalBeforeHighlight;
                        oBand.m_fill.m_bitmapFill.m_imageTintColor = colorRDBitmapBeforeHighlight;

                        continue;
                      }

                      // The strip reaches past the inner graph area by one border width above and
                      // below. Its width counts both edge columns, so pixels 100..149 give a width
                      // of 50.
                      float rectExtensionByLineWidth = (float)oBand.m_dBorderWidth;

                      RectangleRD sectorCoverageRect1 = new RectangleRD(pixelLeft, m_viewXY.m_drawRoundGraphRectInside.Top - rectExtensionByLineWidth, pixelRight - pixelLeft + 1f,
                          m_viewXY.m_drawRoundGraphRectInside.Height + rectExtensionByLineWidth * 2f);

                      //update band position value if auto placement
                      if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement == true && oBand.m_title.m_bAutoPlacement == true)
                      {
                        // With title auto placement on, the strip is cut to rectClip only to test
                        // whether anything of it remains visible.
                        sectorCoverageRect1.Intersect(rectClip);
                      }

                      // An empty result means nothing would show. As in the margin test above, the
                      // title is removed and the colors are restored before continue.
                      if (sectorCoverageRect1.Width <= 0f || sectorCoverageRect1.Height <= 0f)
                      {
                        m_viewXY.m_autoLabelLocator.RemoveTitle(oBand.m_title);

                        //revert highlight change
                        oBand.m_fill.m_color = colorRDBeforeHighlight;
                        oBand.m_fill.m_colorGradient = colorRDVerticalBeforeHighlight;
                        oBand.m_fill.m_bitmapFill.m_imageTintColor = colorRDBitmapBeforeHighlight;


                        continue;
                      }


                      // The rectangle is rebuilt at full size, without the rectClip cut, for
                      // drawing and masking.
                      sectorCoverageRect1 = new RectangleRD(pixelLeft, m_viewXY.m_drawRoundGraphRectInside.Top - rectExtensionByLineWidth, pixelRight - pixelLeft + 1f,
                          m_viewXY.m_drawRoundGraphRectInside.Height + rectExtensionByLineWidth * 2f);
                      List<RectangleRD> listBandSections = new List<RectangleRD>();

                      listBandSections.Add(sectorCoverageRect1);

                      List<Fill> listFills = new List<Fill>();
                      listFills.Add(oBand.m_fill);

                      if (bSeparateClip == true)
                      {
                        m_rdGDI.SetClipRect(rdPlottingBand);
                      }

                      bool bBandUsesPlotMatrix = oBand.m_aClipAreas != null;

                      // This follows the same mask sequence as the Y-bound branch. Here the clip
                      // area geometry spans the full inner graph height instead of one axis
                      // segment.
                      if (bBandUsesPlotMatrix == true)
                      {
                        if (bRenderDirect == true)
                        {
                          m_rd.ClearStencil(m_colorStencilClear, 0);

                          GeometryRD tempGeometry = m_rd.MakeRectListDrawData(listBandSections.ToArray(), ColorRD.White, ColorRD.White, ElvaRo.RenderingDefinitions.Direction.None, 0f, ColorRD.White);

                          m_rd.DrawDataAsStencil(tempGeometry);

                          DrawData.Dispose(tempGeometry);
                          GeometryRD plotMatrixGeometry = MakeClipAreasDrawData(oBand, dMin, dMax, m_viewXY.m_drawRoundGraphRectInside.Top, m_viewXY.m_drawRoundGraphRectInside.Height);

                          m_rd.ClearDataFromStencil(plotMatrixGeometry);

                          DrawData.Dispose(plotMatrixGeometry);
                        }
                        else
                        {

                          GeometryForCallback listGeometriesForCallback0 = CreateClipAreaGeometry(oBand, dMin, dMax, m_viewXY.m_drawRoundGraphRectInside.Top, m_viewXY.m_drawRoundGraphRectInside.Height);

                          m_rdGDI.ResetClipPaths();
                          m_rdGDI.AddClipRegion(m_ddFillChartStencilGDI);
                          m_rdGDI.AddExcludedRegion(listGeometriesForCallback0);
                          m_rdGDI.ApplyClipPaths();

                          DrawData.Dispose(listGeometriesForCallback0);

                        }
                      }
                      else
                      {
                        oBand.muanm = null;
                      }


                      if (bRenderDirect == false && bSeparateClip == false)
                      {
                        m_rdGDI.SetClipRect(rdPlottingBand);
                      }

                      if (bRenderDirect == true)
                      {
                        DrawRectangleFills(listBandSections,
                                    listFills, 0d, (float)oBand.m_dBorderWidth, oBand.m_colorBorder, bBandUsesPlotMatrix);

                      }
                      else
                      {
                        FillRectanglesWithInnerBorder(listBandSections,
                                     listFills, 0, (float)oBand.m_dBorderWidth, oBand.m_colorBorder, false);
                      }

                      // The stored boundary is the drawn strip cut to rectClip. It is added to the
                      // page 0 or page 1 list according to viewIndex, one entry per drawn X-bound
                      // band per call.
                      sectorCoverageRect1.Intersect(rectClip);

                      //----------- store band boundaries:
                      if (viewIndex == 0)
                      {
                        oBand.m_rectBorderPage0.Add(sectorCoverageRect1);

                      }
                      else
                      {
                        oBand.m_rectBorderPage1.Add(sectorCoverageRect1);

                      }


                      //------------- now draw band title:
                      if (oBand.m_title.m_bVisible == true)
                      {
                        if (bRenderDirect == true)
                        {
                          RenderBandTitle(oBand, viewIndex, rectClip);
                        }
                        else
                        {
                          DrawBandTitleGDI(oBand, rectClip);
                        }
                      }
                      else
                      {
                        m_viewXY.m_autoLabelLocator.RemoveTitle(oBand.m_title);
                      }

                      // The mask is released after the title. Unlike the Y-bound branch, this
                      // branch does not reset the clip rectangle to rectClip afterwards.
                      if (bBandUsesPlotMatrix == true)
                      {
                        if (bRenderDirect == true)
                        {
                          m_rd.ClearStencil(m_colorStencilClear, 0);
                          m_rd.DisableStencil();

                        }
                        else
                        {
                          m_rdGDI.ResetClipPaths();
                          m_rdGDI.RestoreClipRect();

                        }
                      }
                    }
                  }

                  //revert highlight change
                  oBand.m_fill.m_color = colorRDBeforeHighlight;
                  // This is the common restore for every band that passed the hidden check.
                  // Without it, the tint from this render would stay in the band's fill.
                  oBand.m_fill.m_colorGradient = colorRDVerticalBeforeHighlight;
                  oBand.m_fill.m_bitmapFill.m_imageTintColor = colorRDBitmapBeforeHighlight;
                }
              }
            }
          }
        }
      }

      // Normal exit: the same restore as before the throws, so the width and margins match their
      // values on entry.
      m_iClientSizeW = iWidthBackup;
      m_iMarginLeft = iMarginLeftBackup;
      m_iMarginRight = iMarginRightBackup;

      m_viewXY.m_iMarginLeft = m_iMarginLeft;
      m_viewXY.m_iMarginRight = m_iMarginRight;
    }

    /// <summary>
    /// Sets up clipping for an annotation and applies its geometry.
    /// </summary>
    /// <param name="annotation"></param>
    /// <param name="geometry"></param>
    /// <returns>True if a geometry was applied.</returns>
    private bool BeginAnnotationClipping(AnnotationXY annotation, GeometryRD geometry)
    {
      // Returns true only when a geometry was applied. The clip opened here stays active until
      // EndAnnotationClipping releases it.
      if (geometry != null)
      {
        // The stencil is cleared, filled with either the chart area (when the annotation is
        // limited inside the graph margins) or the whole area, and then the annotation geometry is
        // removed from it. Drawing is then masked to the area outside that geometry.
        m_rd.ClearStencil(m_colorStencilClear, 0);

        if (annotation.m_bLimitInsideGraphMargins == true)
        {
          m_rd.DrawDataAsStencil(m_ddFillChartStencil);
        }
        else
        {
          m_rd.DrawDataAsStencil(m_ddFillWholeArea);
        }

        m_rd.ClearDataFromStencil(geometry);

        return true;
      }
      return false;
    }

    /// <summary>
    /// Releases the clipping if either geometry was applied.
    /// </summary>
    /// <param name="geometry1"></param>
    /// <param name="geometry2"></param>
    private void EndAnnotationClipping(GeometryRD geometry1, GeometryRD geometry2)
    {
      // The stencil is disabled if either geometry was set. Unlike the band path, it is not
      // cleared here.
      if (geometry1 != null || geometry2 != null)
      {
        m_rd.DisableStencil();
      }
    }
    #endregion
  }
}
