/*
 * Draws a palette color scale for a legend box: a column of value-range bands stacked from the
 * bottom up, or from the top down when reversed, with optional contour lines between bands, a
 * border frame, and value labels beside it. _OnPrintIntLeftSideElements takes its geometry from
 * _GetLegendBoxScaleGeometry and sizes each band by the palette's legend label mode. It fills each
 * band through FillScaleRectangleHorizontally and then hands the band to
 * _OnPrintScalingLegendLayer under a scissor rectangle. Labels are not drawn here; they are
 * appended to the caller's scrolledLabels and scrolledLegendLabelsToPrint lists, and
 * scrolledLabels also serves as the overlap test for later labels. Each clipped draw changes
 * m_rd's scissor rectangle and restores it afterwards, and m_viewXY.m_rectLegendScaleStep is
 * overwritten for every band.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPolar;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.SeriesPolar;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LanneRen : ContentControl, IWeakEventListener, IChartNode
        , IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Lays out the palette scale of a legend box in one pass over the cached palette steps,
        /// drawing bands, contour lines and a frame, and queueing value labels. y grows downward:
        /// when bReversed is false, drawing starts at the bottom of the scale with the step-0 band
        /// and moves up. When bReversed is true, drawing starts at the top and moves down. It
        /// returns without drawing anything if the palette has no steps or the contour lines leave
        /// no room for colors.
        /// </summary>
        private void _OnPrintIntLeftSideElements(int xLeft, int yOrigin, int margin, object oSeries
      , bool bReversed, double dblContourLineWidthRealWorld, ColorRD colorBackground, SurfaceFillStyle surfaceFillStyle
      , ValueRangePalette rangePalette, LegendBoxBase graphics, PointInt viewLeftTopInGC
      , List<ScrolledLegendLabel> scrolledLabels, List<ScrolledLegendLabelToPrint> scrolledLegendLabelsToPrint
      )
        {
            // Supplies the grid size, border width, scale width (m_iScaleSizeDim2) and scale
            // length (m_iScaleSizeDim1) used for the whole layout.
            LegendBoxSurfaces legendBoxSurfaces = this._GetLegendBoxScaleGeometry(graphics);

            // Foreground color used for every queued value label.
            ColorRD colorForeground = graphics.mtxfv;

            // font for Value Text Labels
            global::RenderFont fontValueText = global::RenderFontFactory.CreateFont(graphics.m_fontValueText);

            SizeDoubleXY sizeGrid = legendBoxSurfaces.m_sizeGrid;

            // Top edge of the scale area, excluding yOrigin; yOrigin is added only where absolute
            // rectangles are built.
            float yScaleTop = viewLeftTopInGC.Y + margin;

            float contourLineWidth = 0;

            float iBorderWidth = legendBoxSurfaces.m_iScaleBorderWidth;
            float iScaleWidth = legendBoxSurfaces.m_iScaleSizeDim2;
            float iScaleExtensionLength = legendBoxSurfaces.m_iScaleSizeDim1;

            // Both values are inset by the border width so that bands start inside the frame line.
            float xLeftCenterAbsolute = viewLeftTopInGC.X + iBorderWidth;
            float yPosition = yScaleTop + iBorderWidth;

            // Contour width depends on the series type: zero when the series' contour style is
            // None or NoLine, and zero for polar point-line series. Any other type leaves it at 0,
            // so no contour lines are drawn and no space is reserved for them. The value is then
            // rounded to whole pixels, for example 1.5 to 2 and 1.4 to 1.
            if (oSeries is WaterfallSeries3D)
            {
                contourLineWidth = (float)(
                  ((oSeries as WaterfallSeries3D).m_contourLineStyle == XYContourLineStyle.None)
                  ? 0
                  : dblContourLineWidthRealWorld);
            }
            else if (oSeries is SurfaceGridSeries3D)
            {
                contourLineWidth = (float)(
               ((oSeries as SurfaceGridSeries3D).m_contourLineType == ContourLineType.NoLine)
                  ? 0
                  : dblContourLineWidthRealWorld);
            }
            else if (oSeries is SurfaceMeshSeries3D)
            {
                contourLineWidth = (float)(
                  ((oSeries as SurfaceMeshSeries3D).m_contourLineType == ContourLineType.NoLine)
                  ? 0
                  : dblContourLineWidthRealWorld);
            }
            else if (oSeries is IntensitySeriesBase)
            {
                contourLineWidth = (float)(
                    ((oSeries as IntensitySeriesBase).m_contourLineType == ContourLineType.NoLine)
                  ? 0 : dblContourLineWidthRealWorld);
            }
            else if (oSeries is PointLineSeriesPolar)
            {
                contourLineWidth = 0;
            }

            // contour line width is rounded to whole pixels
            contourLineWidth = (int)(contourLineWidth + 0.5f);

            // When not reversed, yPosition moves to the bottom edge of the scale, because bands
            // are stacked upward from there.
            if (!bReversed)
            {
                yPosition += iScaleExtensionLength;
            }

            // Absolute left x of the colored bands; the frame and the label column are placed
            // relative to it.
            float xLeftFill = xLeft + xLeftCenterAbsolute;

            // The cached step lists are rebuilt when either one is missing or its count differs
            // from the configured step count, so edits to m_listSteps are picked up before
            // drawing.
            int iPaletteSteps = rangePalette.m_listSteps != null ? rangePalette.m_listSteps.Count : 0;

            if (rangePalette.m_listCachedStepValues == null
              || rangePalette.m_listCachedStepValues.Count != iPaletteSteps
              || rangePalette.m_listCachedSteps == null
              || rangePalette.m_listCachedSteps.Count != iPaletteSteps
              )
            {
                rangePalette.UpdateCachedSteps();
            }
            List<PaletteStep> _listSteps = rangePalette.m_listCachedSteps;

            int iSteps = _listSteps.Count;

            // With no cached steps there is nothing to draw; later code indexes _listSteps[iSteps
            // - 1] and depends on this guard.
            if (iSteps < 1)
            {
                return;
            }

            // Length left for the colored bands once one contour line per inner boundary is
            // reserved. For example, a length of 200 with 5 steps and a contour width of 2 leaves
            // 200 - 4*2 = 192.
            double dblSizeForColorScale = iScaleExtensionLength;

            if (0 < iSteps)
            {
                dblSizeForColorScale -= ((iSteps - 1) * contourLineWidth);
            }

            string scrolledString = "";
            RectangleRD rectBoundsPixelsLabel = RectangleRD.Empty;

            // too small a scale drawing space for drawing the color spectrum and the contour lines
            if (dblSizeForColorScale <= 0)
            {
                return;
            }

            double dMappedLayerSize = 0.0;

            // These defaults are used only by the equidistant branch; the other two branches
            // overwrite them, and the loop below reuses the denominator for every step.
            double delta_px_denominator = 1.0;
            double delta_px_numerator = 1.0;
            bool valuesAreNonZero = rangePalette.HasPositiveLimits();
            LegendLabelShowMode legendLabelShowMode = rangePalette.m_LegendLabelShowMode;
            // Logarithmic mode sizes bands by their log2 span over the span from the palette
            // minimum to the last step's maximum. It needs positive limits, otherwise it falls
            // through to linear sizing. Example: minimum 1, step maxima 4 and 16, size 120 gives a
            // denominator of 4 - 0 = 4, so the first band is 120 * 2 / 4 = 60.
            if (legendLabelShowMode == LegendLabelShowMode.ValueDependedLogarithmical && valuesAreNonZero)
            {
                delta_px_denominator = Math.Log(_listSteps[iSteps - 1].m_dMaxValue, 2.0) - Math.Log(rangePalette.m_dMinValue, 2.0);
                delta_px_numerator = Math.Abs(Math.Log(_listSteps[0].m_dMaxValue, 2.0) - Math.Log(rangePalette.m_dMinValue, 2.0));
                dMappedLayerSize = dblSizeForColorScale * delta_px_numerator / delta_px_denominator;
            }
            else if (legendLabelShowMode == LegendLabelShowMode.EquidistantAllocation)
            {
                // Equidistant mode gives every band the same share, for example 192 / 4 = 48
                // pixels.
                dMappedLayerSize = dblSizeForColorScale / iSteps;
            }
            else
            {
                // Linear mode sizes the first band by its value span over the full range. Example:
                // minimum 0, step maxima 10, 20 and 40, size 192 gives 192 * 10 / 40 = 48 for the
                // first band; the loop then gives 48 and 96.
                delta_px_denominator = _listSteps[iSteps - 1].m_dMaxValue - rangePalette.m_dMinValue;
                delta_px_numerator = Math.Abs(_listSteps[0].m_dMaxValue - rangePalette.m_dMinValue);
                dMappedLayerSize = dblSizeForColorScale * delta_px_numerator / delta_px_denominator;
            }

            // Only the whole-pixel part is drawn, and the fraction is kept in dMappedLayerSize so
            // the loop can carry it into later bands.
            float iStep_ValueToRight = (int)(dMappedLayerSize);
            dMappedLayerSize -= (iStep_ValueToRight);

            // When stacking upward, yPosition becomes the top of the first band.
            if (!bReversed)
            {
                yPosition -= iStep_ValueToRight;
            }

            // Bottom edge of the first band, used as the frame bottom when not reversed; reversed
            // layouts replace it after the loop.
            float yBottomOfFrame = yOrigin + yPosition + iStep_ValueToRight;
            float yTopOfFrame = yOrigin + yScaleTop;

            RectangleRD rectangleFrame = new RectangleRD(xLeftFill, yOrigin + yPosition
              , iScaleWidth, iStep_ValueToRight);

            // The current band's rectangle, truncated to integers, is stored on the XY view before
            // its fill is created and drawn.
            m_viewXY.m_rectLegendScaleStep = new RectangleRD((float)(int)(rectangleFrame.X), (float)(int)(rectangleFrame.Y)
              , (float)(int)(rectangleFrame.Width), (float)(int)(rectangleFrame.Height));

            // Fill for step 0; this object is reused for contour lines and disposed before each
            // new step fill is created.
            Fill fillTM = CreateScaleStepFill(
         surfaceFillStyle
         , rangePalette
         , _listSteps
         , colorBackground
         , 0
         , false
         , bReversed);

            float scaleWidthRealWorld = (float)(sizeGrid.Width);
            float scaleHeightRealWorld = (float)(sizeGrid.Height);

            RectangleRD rectBoundsPixelsFillInLegend = rectangleFrame;

            // Drawing happens only when ClipToLegendBox reports a visible part; the clipped
            // rectangle comes back through the ref argument.
            if (this.ClipToLegendBox(graphics, ref rectBoundsPixelsFillInLegend, false))
            {
                this.FillScaleRectangleHorizontally(
                  surfaceFillStyle
                  , rectangleFrame
                  , fillTM
                  , rectBoundsPixelsFillInLegend);

                // The scissor is narrowed to the clipped band while the layer is drawn and then
                // restored, so later drawing is not cut off.
                RectangleRD rectScissorsCopy = m_rd.GetScissorRectangle();
                m_rd.SetScissorRectangle(rectBoundsPixelsFillInLegend);

                // The layer receives the band's bottom edge and a height one pixel smaller than
                // the band; later steps pass their full height.
                this._OnPrintScalingLegendLayer(oSeries
               , xLeftFill, yOrigin + yPosition + iStep_ValueToRight
               , scaleWidthRealWorld, scaleHeightRealWorld
               , iScaleWidth, iStep_ValueToRight - 1f
               , _listSteps
               , 0, bReversed
               );

                m_rd.SetScissorRectangle(rectScissorsCopy);
            }

            // The contour line above the first band (or below it when reversed) is drawn only for
            // a non-zero width. In reversed mode, yPosition first moves past the band.
            if (0f < contourLineWidth)
            {
                if (!bReversed)
                {
                    yPosition -= contourLineWidth;
                }
                else
                {
                    yPosition += iStep_ValueToRight;
                }
                rectangleFrame = new RectangleRD(
               (float)(int)(xLeftFill)
               , (float)(int)(yOrigin + yPosition)
               , iScaleWidth
               , contourLineWidth);

                // The step fill is switched to a solid color-only fill in the contour color, so
                // the same object can draw the line.
                fillTM.m_color = GetContourLineColor(oSeries, _listSteps, 0);

                fillTM.m_enumGradientFillType = GradientFill.Solid;
                fillTM.m_enumStyle = RectFillStyle.ColorOnly;

                RectangleRD rectBoundsPixelsOutlineInLegend = new RectangleRD(rectangleFrame.X, rectangleFrame.Y
               , rectangleFrame.Width, rectangleFrame.Height);

                if (this.ClipToLegendBox(graphics, ref rectBoundsPixelsOutlineInLegend, false))
                {
                    this.DrawFillRectangle(
                      rectangleFrame
                      , fillTM
                      , true//fill
                      , rectBoundsPixelsOutlineInLegend);
                }

                // In reversed mode, this moves past the line just drawn, so the next band starts
                // below it.
                if (bReversed)
                {
                    yPosition += contourLineWidth;
                }
            }
            else if (bReversed)
            {
                // Without contour lines, reversed mode still has to move down past the first band.
                yPosition += iStep_ValueToRight;
            }

            // label of the minimum value
            scrolledString = global::PaletteLabelFormatter.FormatStepValue(
               oSeries
               , rangePalette
               , -1);

            // Labels sit to the right of the bands, separated by the margin and the border width.
            float xLeftOfText = xLeftFill + iScaleWidth + margin + iBorderWidth;

            float yTopOfText = 0;

            // Minimum-value label, requested with index -1. It is placed at the bottom of the
            // scale, or at the top when reversed, and queued only if its text is non-empty and
            // m_bShowMinValueLegendLabel is set.
            if (!String.IsNullOrEmpty(scrolledString))
            {
                rectBoundsPixelsLabel = mtuvd(scrolledString, fontValueText);
                yTopOfText = yOrigin + yScaleTop + iScaleExtensionLength + iBorderWidth;
                if (bReversed)
                {
                    yTopOfText = yOrigin + yScaleTop + iBorderWidth;
                }
                rectBoundsPixelsLabel.Location = new PointFloat((int)xLeftOfText, (int)yTopOfText);

                if (rangePalette.m_bShowMinValueLegendLabel)
                {
                    // The label entry is added first because the print entry takes a ref to the
                    // m_rectPixelBounds field of that last element. That ref is only possible
                    // because ScrolledLegendLabel is a reference type.
                    scrolledLabels.Add(new ScrolledLegendLabel(scrolledString, rectBoundsPixelsLabel, false));

                    scrolledLegendLabelsToPrint.Add(new ScrolledLegendLabelToPrint(
                       legendBoxSurfaces
                       , null
                       , scrolledString
                       , new PointFloat(xLeftOfText, yTopOfText)
                       , fontValueText
                       , colorForeground
                       , global::LabelAlignment.Center
                       , global::LabelAlignment.Left
                       , 0.0d
                       , ref scrolledLabels[scrolledLabels.Count - 1].m_rectPixelBounds
                       )
                    );
                }
            }

            // Draws each band after the first. Every band gets its own fill, an optional contour
            // line above it, and a label for the boundary it shares with the previous band.
            for (int iStep = 1; iStep < iSteps; iStep++)
            {
                legendLabelShowMode = rangePalette.m_LegendLabelShowMode;
                double dblSizeForColorScaleStep;
                // Each band's share uses the span between its maximum and the previous step's
                // maximum over the same denominator as the first band, so the shares add up to the
                // full color length.
                if (legendLabelShowMode == LegendLabelShowMode.ValueDependedLogarithmical && valuesAreNonZero)
                {
                    delta_px_numerator = Math.Log(_listSteps[iStep].m_dMaxValue, 2.0) - Math.Log(_listSteps[iStep - 1].m_dMaxValue, 2.0);
                    dblSizeForColorScaleStep = delta_px_numerator * (dblSizeForColorScale) / delta_px_denominator;
                }
                else if (legendLabelShowMode == LegendLabelShowMode.EquidistantAllocation)
                {
                    dblSizeForColorScaleStep = dblSizeForColorScale / iSteps;
                }
                else
                {
                    delta_px_numerator = _listSteps[iStep].m_dMaxValue - _listSteps[iStep - 1].m_dMaxValue;
                    dblSizeForColorScaleStep = delta_px_numerator * (dblSizeForColorScale) / delta_px_denominator;
                }
                // Carry of fractional pixels: with 10 pixels and 4 equidistant steps, each share
                // is 2.5. The bands come out as 2, 3, 2, 3, because each time the carried fraction
                // reaches 1, a band gets one extra pixel and the total stays at 10.
                iStep_ValueToRight = (int)(dblSizeForColorScaleStep);
                dblSizeForColorScaleStep -= (iStep_ValueToRight);

                dMappedLayerSize += dblSizeForColorScaleStep;

                // accumulated fractions are added as whole pixels
                if (1.0 <= dMappedLayerSize)
                {
                    iStep_ValueToRight++;
                    dMappedLayerSize--;
                }

                // When stacking upward, this moves yPosition to the top of the new band; in
                // reversed mode yPosition already is its top.
                if (!bReversed)
                {
                    yPosition -= iStep_ValueToRight;
                }

                yTopOfText = yOrigin + yPosition;

                rectangleFrame = new RectangleRD(
              xLeftFill
              , yTopOfText
              , iScaleWidth
              , iStep_ValueToRight);

                // The previous step's fill is disposed before a new one is created for this step.
                if (fillTM != null)
                {
                    fillTM.Dispose();
                }

                fillTM = CreateScaleStepFill(
               surfaceFillStyle
               , rangePalette
               , _listSteps
               , colorBackground
               , iStep
               , false
               , bReversed);

                m_viewXY.m_rectLegendScaleStep = new RectangleRD((float)(int)(rectangleFrame.X), (float)(int)(rectangleFrame.Y)
          , (float)(int)(rectangleFrame.Width), (float)(int)(rectangleFrame.Height));

                rectBoundsPixelsFillInLegend = rectangleFrame;

                if (this.ClipToLegendBox(graphics, ref rectBoundsPixelsFillInLegend, false))
                {
                    this.FillScaleRectangleHorizontally(
                      surfaceFillStyle
                      , rectangleFrame
                      , fillTM
                      , rectBoundsPixelsFillInLegend);

                    RectangleRD rectScissorsCopy = m_rd.GetScissorRectangle();
                    m_rd.SetScissorRectangle(rectBoundsPixelsFillInLegend);

                    this._OnPrintScalingLegendLayer(
                      oSeries
                      , xLeftFill, yTopOfText + iStep_ValueToRight
                      , scaleWidthRealWorld, scaleHeightRealWorld
                      , iScaleWidth, iStep_ValueToRight
                      , _listSteps
                      , iStep, bReversed
                      );

                    m_rd.SetScissorRectangle(rectScissorsCopy);
                }

                // Moves past this band: upward over the contour line that follows it, or downward
                // over the band itself in reversed mode.
                if (!bReversed)
                    yPosition -= contourLineWidth;
                else
                    yPosition += iStep_ValueToRight;

                yTopOfText = yOrigin + yPosition;

                // Contour lines are drawn here only between bands. The line after the last band is
                // drawn after the loop, at the scale end.
                if (contourLineWidth > 0f
                  && iStep < (iSteps - 1))
                {
                    rectangleFrame = new RectangleRD(
                   (float)(int)xLeftFill
                   , (float)(int)yTopOfText
                   , iScaleWidth
                   , contourLineWidth);

                    fillTM.m_color = GetContourLineColor(oSeries, _listSteps, iStep);

                    fillTM.m_enumStyle = RectFillStyle.ColorOnly;
                    fillTM.m_enumGradientFillType = GradientFill.Solid;

                    RectangleRD rectBoundsPixelsOutlineInLegend = new RectangleRD(rectangleFrame.X, rectangleFrame.Y
                   , rectangleFrame.Width, rectangleFrame.Height);

                    if (this.ClipToLegendBox(graphics, ref rectBoundsPixelsOutlineInLegend, false))
                    {
                        this.DrawFillRectangle(
                          rectangleFrame
                          , fillTM
                          , true//fill
                          , rectBoundsPixelsOutlineInLegend);
                    }
                }

                yTopOfText = yOrigin + yPosition;
                // The label for this boundary shows the value at index iStep - 1, the boundary
                // between the previous step and this one.
                scrolledString = global::PaletteLabelFormatter.FormatStepValue(
                   oSeries
                   , rangePalette
                   , iStep - 1);

                rectBoundsPixelsLabel = mtuvd(scrolledString, fontValueText);

                // Places the label at the middle of the contour line between this band and the
                // previous one. When not reversed, that line is below the band, reached by adding
                // the contour width, the band height and half a contour width to the top of the
                // line above. When reversed, it is above the band, reached by subtracting the band
                // height and adding half a contour width.
                if (!bReversed)
                    yTopOfText += contourLineWidth + iStep_ValueToRight + contourLineWidth / 2f;
                else
                    yTopOfText += -iStep_ValueToRight + contourLineWidth / 2f;

                rectBoundsPixelsLabel.Location = new PointFloat((int)xLeftOfText, (int)yTopOfText);

                // A boundary label is queued only if it does not overlap any label already
                // accepted and the previous step has m_bShowLegendLabel set. An overlapping label
                // is skipped rather than moved.
                if (iStep < (iSteps - 1) && !OverlapsLabels(
                  scrolledLabels
                   , rectBoundsPixelsLabel
                   ))
                {
                    if (_listSteps[iStep - 1].m_bShowLegendLabel)
                    {
                        scrolledLabels.Add(new ScrolledLegendLabel(scrolledString, rectBoundsPixelsLabel, false));

                        scrolledLegendLabelsToPrint.Add(new ScrolledLegendLabelToPrint(
                           legendBoxSurfaces
                           , null
                           , scrolledString
                           , new PointFloat(xLeftOfText, yTopOfText)
                           , fontValueText
                           , colorForeground
                           , global::LabelAlignment.Center
                           , global::LabelAlignment.Left
                           , 0.0d
                           , ref scrolledLabels[scrolledLabels.Count - 1].m_rectPixelBounds
                           )
                        );
                    }
                }
                else if (iStep == iSteps - 1)
                {
                    // the label may not overlap the label of the maximum value
                    string bestString = global::PaletteLabelFormatter.FormatStepValue(
                       oSeries
                       , rangePalette
                       , (iSteps - 1));

                    // For the last boundary, the maximum-value label's bounds are measured in
                    // advance and placed at the scale end, so the last boundary label can be
                    // tested against it.
                    RectangleRD bestBounds = mtuvd(bestString, fontValueText);

                    // The predicted maximum label is moved half its height down in reversed mode
                    // or up otherwise.
                    float bottom = yOrigin + yScaleTop + margin;
                    if (bReversed)
                    {
                        bottom += bestBounds.Height / 2f;
                    }
                    else
                    {
                        bottom -= bestBounds.Height / 2f;
                    }

                    bestBounds.Location = new PointFloat((int)xLeftOfText, (int)bottom);

                    // The last boundary label is queued only if it is enabled and clear of
                    // accepted labels, and it also does not overlap the predicted maximum label.
                    if (_listSteps[iStep - 1].m_bShowLegendLabel
                      && !OverlapsLabels(
                        scrolledLabels
                         , rectBoundsPixelsLabel
                         ))
                    {
                        if (!OverlapsLabels(
                          new List<ScrolledLegendLabel>()
                           {
                           new ScrolledLegendLabel(scrolledString, rectBoundsPixelsLabel, false)
                           },
                          bestBounds
                           ))
                        {
                            scrolledLabels.Add(new ScrolledLegendLabel(scrolledString, rectBoundsPixelsLabel, false));

                            scrolledLegendLabelsToPrint.Add(new ScrolledLegendLabelToPrint(
                               legendBoxSurfaces
                               , null
                               , scrolledString
                               , new PointFloat(xLeftOfText, yTopOfText)
                               , fontValueText
                               , colorForeground
                               , global::LabelAlignment.Center
                               , global::LabelAlignment.Left
                               , 0.0d
                               , ref scrolledLabels[scrolledLabels.Count - 1].m_rectPixelBounds
                               )
                            );
                        }
                    }
                }

                // In reversed mode, this moves past the contour gap that follows the band.
                if (bReversed)
                {
                    yPosition += contourLineWidth;
                }
            }

            // contour line at the end of the value range
            if (contourLineWidth > 0f
              && 0 < iSteps)
            {
                // Closing contour line at the scale end: at yScaleTop when stacking upward, or at
                // the bottom of the length when reversed. Its color comes from the last step.
                if (!bReversed)
                {
                    rectangleFrame = new RectangleRD(
                   (float)(int)(xLeftFill)
                   , yOrigin + yScaleTop
                   , iScaleWidth
                   , contourLineWidth);
                }
                else
                {
                    rectangleFrame = new RectangleRD(
                   (float)(int)(xLeftFill)
                   , yOrigin + yScaleTop + iScaleExtensionLength
                   , iScaleWidth
                   , contourLineWidth);
                }

                fillTM.m_color = GetContourLineColor(oSeries, _listSteps, iSteps - 1);

                fillTM.m_enumStyle = RectFillStyle.ColorOnly;
                fillTM.m_enumGradientFillType = GradientFill.Solid;

                RectangleRD rectBoundsPixelsOutlineInLegend = new RectangleRD(rectangleFrame.X, rectangleFrame.Y
               , rectangleFrame.Width, rectangleFrame.Height);

                if (this.ClipToLegendBox(graphics, ref rectBoundsPixelsOutlineInLegend, false))
                {
                    this.DrawFillRectangle(
                      rectangleFrame
                      , fillTM
                      , true//fill
                      , rectBoundsPixelsOutlineInLegend);
                }
            }

            // The fill is released after its last use; the frame below draws with a line list
            // instead.
            if (fillTM != null)
            {
                fillTM.Dispose();
                fillTM = null;
            }

            // Frame extents come from the last rectangle drawn, either the closing contour line or
            // the last band. The maximum label is anchored to the same edge.
            if (!bReversed)
            {
                yTopOfFrame = rectangleFrame.Y;
                yTopOfText = yTopOfFrame;
            }
            else
            {
                yTopOfFrame += iBorderWidth;
                yBottomOfFrame = rectangleFrame.Y + rectangleFrame.Height;
                yTopOfText = yBottomOfFrame;
            }

            // label of the maximum value
            if (_listSteps[iSteps - 1].m_bShowLegendLabel)
            {
                // Maximum-value label. The label entry is added with empty bounds rather than the
                // measured ones, and the print entry takes a ref to that entry's bounds field.
                scrolledString = global::PaletteLabelFormatter.FormatStepValue(
                   oSeries
                   , rangePalette
                   , iSteps - 1);

                rectBoundsPixelsLabel = mtuvd(scrolledString, fontValueText);

                scrolledLabels.Add(new ScrolledLegendLabel(scrolledString, RectangleRD.Empty, false));

                scrolledLegendLabelsToPrint.Add(new ScrolledLegendLabelToPrint(
                   legendBoxSurfaces
                   , null
                   , scrolledString
                   , new PointFloat(xLeftOfText, yTopOfText)
                   , fontValueText
                   , colorForeground
                   , global::LabelAlignment.Center
                   , global::LabelAlignment.Left
                   , 0.0d
                   , ref scrolledLabels[scrolledLabels.Count - 1].m_rectPixelBounds
                   )
                );
            }

            // border frame around the scale
            float frameTop = yTopOfFrame - iBorderWidth / 2f;
            // Frame edges are offset by half the border width so that the stroke centers on the
            // scale outline.
            float frameLeft = xLeftFill - iBorderWidth / 2f;
            float frameRight = xLeftFill + iScaleWidth + iBorderWidth / 2f;
            float frameBottom = yBottomOfFrame + iBorderWidth / 2f;

            // One pixel is added to each size so that the right and bottom strokes fall inside the
            // clip rectangle.
            rectBoundsPixelsFillInLegend = new RectangleRD(frameLeft, frameTop
              , frameRight - frameLeft + 1f, frameBottom - frameTop + 1f);

            // The frame is drawn only if part of it is visible, under a temporary scissor that is
            // restored afterwards.
            if (this.ClipToLegendBox(graphics, ref rectBoundsPixelsFillInLegend, false))
            {
                RectangleRD rectScissorsFrameCopy = m_rd.GetScissorRectangle();
                m_rd.SetScissorRectangle(rectBoundsPixelsFillInLegend);

                // The eight points form the top, right, bottom and left edges as consecutive
                // pairs. The top and bottom edges extend half a border width past each side so
                // that the flat-capped strokes cover the corners.
                global::RenderLineList frameLines = m_rd.CreateLineList(
                  new PointFloat[]
                  {
                      new PointFloat(frameLeft - iBorderWidth / 2f, frameTop),
                      new PointFloat(frameRight + iBorderWidth / 2f, frameTop),
                      new PointFloat(frameRight, frameTop),
                      new PointFloat(frameRight, frameBottom),
                      new PointFloat(frameLeft - iBorderWidth / 2f, frameBottom),
                      new PointFloat(frameRight + iBorderWidth / 2f, frameBottom),
                      new PointFloat(frameLeft, frameBottom),
                      new PointFloat(frameLeft, frameTop)
                  }
                  , true
                  , iBorderWidth
                  , global::LinePatternRD.Solid
                  , 1
                  , global::LineCapRD.Flat
                  , legendBoxSurfaces.BorderColor.ToColorRD()
                  , global::LineAntialiasingRD.Normal
                  , true
                  , false
                  , true);

                m_rd.DrawLineList(frameLines);
                // The line list is released right after drawing, before the scissor is restored.
                global::RenderLineList.DisposeSafely(frameLines);

                m_rd.SetScissorRectangle(rectScissorsFrameCopy);
            }
        }

        /// <summary>
        /// Returns the scale surfaces of a 3D, XY or polar legend box. Any other LegendBoxBase
        /// subtype gets null.
        /// </summary>
        private LegendBoxSurfaces _GetLegendBoxScaleGeometry(LegendBoxBase graphics)
        {
            LegendBoxSurfaces legendBoxSurfaces = null;

            if (graphics is LegendBox3D)
            {
                legendBoxSurfaces = (graphics as LegendBox3D).m_legendBoxSurfaceScale;
            }
            else if (graphics is LegendBoxXY)
            {
                legendBoxSurfaces = (graphics as LegendBoxXY).m_legendBoxIntensityScale;
            }
            else if (graphics is LegendBoxPolar)
            {
                legendBoxSurfaces = (graphics as LegendBoxPolar).m_scale;
            }

            return legendBoxSurfaces;
        }

        /// <summary>
        /// Fills one scale band. With FromSurfacePoints, the band's width is split into
        /// ColorSpectrumArray.Length - 1 equal slices, each a gradient between neighbouring
        /// spectrum colors. For example, a width of 20 and 5 colors gives four 5-pixel slices.
        /// Every other style gets a single rectangle in the fill's own colors. The caller's fill
        /// object has its m_color and m_colorGradient overwritten.
        /// </summary>
        private void FillScaleRectangleHorizontally(
     SurfaceFillStyle surfaceFillStyle
     , RectangleRD rectangleFrame
     , Fill fillTM
     , RectangleRD rectBounds)
        {
            if (surfaceFillStyle == SurfaceFillStyle.FromSurfacePoints)
            {
                float iStepWidth = rectangleFrame.Width / (LanneRen.ColorSpectrumArray.Length - 1);
                float xCurrent = rectangleFrame.X;
                for (int i = 0; i < LanneRen.ColorSpectrumArray.Length - 1; i++)
                {
                    RectangleRD rectangleCurrent = new RectangleRD(xCurrent, rectangleFrame.Y, iStepWidth, rectangleFrame.Height);

                    // Each slice runs from spectrum color i to color i + 1, so adjacent slices
                    // meet on the same color.
                    fillTM.m_color = LanneRen.ColorSpectrumArray[i];
                    fillTM.m_colorGradient = LanneRen.ColorSpectrumArray[i + 1];

                    DrawFillRectangle(rectangleCurrent
                   , fillTM
                   , true//fill
                   , rectBounds);

                    xCurrent += iStepWidth;
                }
                return;
            }

            DrawFillRectangle(rectangleFrame
         , fillTM
         , true//fill
         , rectBounds);
        }

        /// <summary>
        /// Same as FillScaleRectangleHorizontally, but the spectrum slices are stacked along the
        /// height. The caller's fill object is also modified.
        /// </summary>
        private void FillScaleRectangleVertically(
     SurfaceFillStyle surfaceFillStyle
     , RectangleRD rectangleFrame
     , Fill fillTM
     , RectangleRD rectBounds)
        {
            if (surfaceFillStyle == SurfaceFillStyle.FromSurfacePoints)
            {
                float iStepHeightDefault = rectangleFrame.Height / (LanneRen.ColorSpectrumArray.Length - 1);
                float yCurrent = rectangleFrame.Y;
                for (int i = 0; i < LanneRen.ColorSpectrumArray.Length - 1; i++)
                {
                    RectangleRD rectangleStep = new RectangleRD(rectangleFrame.X, yCurrent, rectangleFrame.Width, iStepHeightDefault);

                    // The color pair is swapped compared with the horizontal variant: color i + 1
                    // goes in m_color and color i in m_colorGradient.
                    fillTM.m_color = LanneRen.ColorSpectrumArray[i + 1];
                    fillTM.m_colorGradient = LanneRen.ColorSpectrumArray[i];

                    DrawFillRectangle(rectangleStep
                   , fillTM
                   , true//fill
                   , rectBounds);

                    yCurrent += iStepHeightDefault;
                }
                return;
            }

            DrawFillRectangle(rectangleFrame
         , fillTM
         , true//fill
         , rectBounds);
        }
    }
}
