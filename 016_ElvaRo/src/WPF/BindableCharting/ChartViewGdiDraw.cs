/*
 * Draws the vertical palette scale that a legend box shows for surface, waterfall and intensity
 * series through the GDI renderer, plus the visibility checkbox for such a series.
 * DrawLegendBoxVerticalScaleGDI splits the scale height among the palette steps and fills one band
 * per step. It places a separator between bands and asks DrawWireframeLegendBoxVerticalGDI to
 * overlay the series' wireframe style on each band. That method picks one of the
 * MakeWireframeLegendBox… builders by series and wireframe type and draws the draw data they
 * return. Value labels are not drawn here: they are queued in listBatchTexts, and listItemTexts
 * keeps the rectangles already placed for overlap tests. Every drawing step saves the m_rdGDI clip
 * rectangle, narrows it to the legend-box client area, then restores it.
 */
using WaterfallContourLineStyle = ElvaRo.WPF.BindableCharting.WaterfallContourLineType; // WaterfallSeries3D.m_contourLineStyle's type
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngines.Gdi;
using ElvaRo.WPF.BindableCharting.Series3D;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.Views;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using Rectangle = System.Drawing.Rectangle;

using SurfaceContourLineType = ElvaRo.WPF.BindableCharting.ContourLineType3D; // the surface series' contour type (None = no lines)
namespace ElvaRo.WPF.BindableCharting
{
    #region class ChartViewGdiDraw
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl
    {
        #region LightningChart

        /// <summary>
        /// Fills a vertical colour scale, one band per palette step, inside the scale box whose
        /// corner is at pointScaleBoxStartOffset, shifted by iX and iY. Screen Y grows downward.
        /// Unless reversed, the first step sits at the bottom and later steps stack upward;
        /// reversed stacks them downward from the top. Labels and their measured rectangles are
        /// appended to the two caller-owned lists so the caller can draw them in one batch. Returns
        /// without drawing anything, border included, when the palette has no steps or no height is
        /// left for the bands.
        /// </summary>
        private void DrawLegendBoxVerticalScaleGDI(int iX,
            int iY,
            int ciSpace,
            object series,
            bool reversed,
            double contourLineWidth,
            ColorRD colorTone,
            SurfaceFillStyle fillStyle,
            ValueRangePalette palette,
            LegendBoxBase legendBox,
            PointInt pointScaleBoxStartOffset,
            List<TextWithDimensions> listItemTexts,
            List<BatchTextDrawItem> listBatchTexts)
        {
            LegendBoxSurfaces legendBoxSurfaceToUse = GetLegendBoxSurface(legendBox);
            ColorRD colorText = legendBox.m_colorSeriesValue;
            SharedFont fontValue = legendBox.m_fontValueText;

            int iBorderWidth = legendBoxSurfaceToUse.m_iScaleBorderWidth;

            SizeDoubleXY sizeGrid = legendBoxSurfaceToUse.m_sizeGrid;
            // Despite its name, fThisX holds a vertical offset: the top of the scale relative to
            // iY, made from the start offset's Y plus the spacing.
            float fThisX = pointScaleBoxStartOffset.Y + ciSpace;
            float fContourLineWidth = (float)contourLineWidth;
            float fBorderWidth = iBorderWidth;
            // fHeight comes from the scale's second dimension and is used below as the band width;
            // fItemHeight is the total height shared by all bands and separators.
            float fHeight = legendBoxSurfaceToUse.m_iScaleSizeDim2;
            float fItemHeight = legendBoxSurfaceToUse.m_iScaleSizeDim1;
            float fNewX = pointScaleBoxStartOffset.X + fBorderWidth;
            // fNewY is the running vertical cursor relative to iY. Each band and separator moves
            // it up (normal order) or down (reversed).
            float fNewY = fThisX + fBorderWidth;

            #region waterfall && surface
            // For these series types the contour-line setting replaces the passed width: any
            // contour style other than None gives a 1-pixel separator between bands, None gives no
            // separator. For any other series, the contourLineWidth argument is kept.
            if (series is WaterfallSeries3D) {
                fContourLineWidth = (((series as WaterfallSeries3D).m_contourLineStyle != WaterfallContourLineStyle.None) ? 1f : 0f);
            } else if (series is SurfaceGridSeries3D) {
                fContourLineWidth = (((series as SurfaceGridSeries3D).m_contourLineType != SurfaceContourLineType.None) ? 1f : 0f);
            } else if (series is SurfaceMeshSeries3D) {
                fContourLineWidth = (((series as SurfaceMeshSeries3D).m_contourLineType != SurfaceContourLineType.None) ? 1f : 0f);
            } else if (series is IntensitySeriesBase) {
                fContourLineWidth = (((series as IntensitySeriesBase).m_contourLineType != ElvaRo.RenderingDefinitions.ContourLineTypeXY.None) ? 1f : 0f);
            }
            #endregion

            // In normal order the cursor starts at the scale bottom, because each band subtracts
            // its own height before it is drawn.
            if (reversed == false) {
                fNewY = fNewY + fItemHeight;
            }

            float fNewStartX = iX + fNewX;

            // The sorted, scaled step list is rebuilt when its count no longer matches the step
            // list; a null step list counts as zero steps.
            if (palette.m_listSortedScaledPaletteSteps.Count != ((palette.m_listSteps != null) ? palette.m_listSteps.Count : 0)) {
                palette.UpdateSortedScaledPalette();
            }

            List<PaletteStep> listUpPalettes = palette.m_listSortedPaletteStepsForLegendBox;

            int iPalettesCount = listUpPalettes.Count;
            if (iPalettesCount < 1) {
                return;
            }

            // dMaxVal is the whole value span from the palette minimum to the last step's maximum.
            // Each band's pixel height is its share of this span.
            double dMaxVal = (listUpPalettes[iPalettesCount - 1].m_dMaxValue - palette.m_dMinValue);
            // Pixels left for the bands after one separator between each pair of steps. Example:
            // height 98, two steps, 1-pixel separator gives 97.
            double dHeightToUse = fItemHeight - (iPalettesCount - 1) * fContourLineWidth;

            string sTextToDraw = "";
            RectangleRD rectContourLabelText = RectangleRD.Empty;

            if (dHeightToUse <= 0) {
                return;
            }

            double dFraction = 0;

            // The first band covers the range from the palette minimum to step 0's maximum. Its
            // height is truncated to whole pixels, and the dropped part is carried in dFraction.
            // Example: 97 pixels, two equal steps gives 48.5, so the band gets 48 and 0.5 is
            // carried.
            double dPaletteRangeThisStep = Math.Abs(listUpPalettes[0].m_dMaxValue - palette.m_dMinValue);
            dFraction = ((double)dHeightToUse * dPaletteRangeThisStep / dMaxVal);
            float fHeightThisStep = (int)((double)dHeightToUse * dPaletteRangeThisStep / dMaxVal);
            dFraction -= fHeightThisStep;

            if (reversed == false) {
                fNewY -= fHeightThisStep;
            }
            // Bottom edge of the first band, absolute. In normal order this is later used as the
            // bottom of the border frame.
            float fScaleBottomY = (iY + fNewY + fHeightThisStep);
            float fYLegendStringStart = iY + fThisX;

            float fX = fNewStartX;
            float fY = (iY + fNewY);

            // Band rectangle: fHeight is its width and fHeightThisStep its height.
            var rectbgPalette = new RectangleRD((int)fX, (int)(iY + fNewY), (int)fHeight, (int)fHeightThisStep);
            Fill drawPalette = GetSeriesFillForLegendBoxItem(fillStyle, palette, listUpPalettes, colorTone, 0, false, reversed);

            float fSizeGridWidth = (float)sizeGrid.Width;
            float fSizeGridHeight = (float)sizeGrid.Height;
            float fBoxValueBorderWidthDrawn = fContourLineWidth;

            var checkForDrawRect = rectbgPalette;
            RectangleRD rectDrawAbsolute;
            // The band is filled only if part of it lies inside the legend box client area, and
            // checkForDrawRect is cut down to that part. The clipped rectangle is stored in
            // m_viewXY.m_drawRoundGraphRectInside before the fill. The wireframe is drawn with the
            // clip set to the same area, and the previous clip is restored afterwards.
            if (CheckRectangleAgainstLegendBoxClientArea(legendBox, ref checkForDrawRect, relativeToLegendBoxStart: true)) {
                rectDrawAbsolute = new RectangleRD((int)checkForDrawRect.X, (int)checkForDrawRect.Y, (int)checkForDrawRect.Width, (int)checkForDrawRect.Height);

                m_viewXY.m_drawRoundGraphRectInside = rectDrawAbsolute;
                DrawLegendBoxVerticalScaleFillGDI(fillStyle, rectbgPalette, drawPalette, rectDrawAbsolute);
                var rectNewClipRect = m_rdGDI.GetClipRect();
                m_rdGDI.SetClipRect(checkForDrawRect);
                DrawWireframeLegendBoxVerticalGDI(series,
                    fNewStartX, iY + fNewY + fHeightThisStep, fSizeGridWidth, fSizeGridHeight, fHeight, fHeightThisStep - 1,
                    listUpPalettes, 0, reversed);
                m_rdGDI.SetClipRect(rectNewClipRect);
            }

            // Separator after the first band. The band's fill object is reused and switched to a
            // solid separator colour. In normal order the cursor first moves up by the separator
            // width. In reversed order it moves past the band, and past the separator only after
            // drawing.
            if (0 < fBoxValueBorderWidthDrawn) {
                if (reversed == false) {
                    fNewY -= fBoxValueBorderWidthDrawn;
                } else {
                    fNewY += fHeightThisStep;
                }
                rectbgPalette = new RectangleRD((int)fX, (int)(iY + fNewY), (int)fHeight, (int)fBoxValueBorderWidthDrawn);
                drawPalette.m_color = GetLegendBoxSurfaceSeparatorColor(series, listUpPalettes, 0);
                drawPalette.m_enumGradientFillType = GradientFill.Solid;
                drawPalette.m_enumStyle = RectFillStyle.ColorOnly;

                var rectTemp = new RectangleRD(rectbgPalette.X, rectbgPalette.Y, rectbgPalette.Width, rectbgPalette.Height);
                if (CheckRectangleAgainstLegendBoxClientArea(legendBox, ref rectTemp, relativeToLegendBoxStart: true)) {
                    // The previous round-rect value is restored after the separator fill, so only
                    // this call sees the separator's clipped rectangle.
                    RectangleRD rectOld = m_viewXY.m_drawRoundGraphRectInside;
                    m_viewXY.m_drawRoundGraphRectInside = new RectangleRD((int)rectTemp.X, (int)rectTemp.Y, (int)rectTemp.Width, (int)rectTemp.Height);
                    DrawRectFillGDI(rectbgPalette, drawPalette, true);
                    m_viewXY.m_drawRoundGraphRectInside = rectOld;
                }

                if (reversed) {
                    fNewY += fBoxValueBorderWidthDrawn;
                }
            } else {
                // With no separator, reversed order still has to step past the first band.
                if (reversed) {
                    fNewY += fHeightThisStep;
                }
            }

            // Label for index -1, shown only when m_bShowMinValueLegendLabel is set. It goes at
            // the scale bottom in normal order and at the scale top when reversed.
            sTextToDraw = LegendBoxLayoutCalculator.FormatLegendBoxScaleValue(series, palette, -1);
            rectContourLabelText = m_measureString(sTextToDraw, fontValue);
            // Labels start to the right of the scale: left edge plus scale width, spacing and
            // border width.
            float fRightBlockStart = (fNewStartX + fHeight + ciSpace + fBorderWidth);
            float fYpos = iY + fThisX + fItemHeight + fBorderWidth;
            if (reversed) {
                fYpos = iY + fThisX + fBorderWidth;
            }
            rectContourLabelText.Location = (new PointFloat((int)fRightBlockStart, (int)fYpos)).ToRenderingType();

            #region batch draw text

            if (palette.m_bShowMinValueLegendLabel) {
                listItemTexts.Add(new TextWithDimensions(sTextToDraw, rectContourLabelText));
                // The batch item takes a reference to the measured rectangle of the list entry
                // just added, so that entry and the item share that measurement.
                BatchTextDrawItem bxf1 = new BatchTextDrawItem(legendBoxSurfaceToUse, null, sTextToDraw, (new PointFloat(fRightBlockStart, fYpos)).ToRenderingType(), fontValue, colorText,
                    Alignment.Far.ToRenderingType(), Alignment.Center.ToRenderingType(), 0, ref listItemTexts[listItemTexts.Count - 1].m_rectTextMeasured);
                listBatchTexts.Add(bxf1);
            }

            #endregion

            // Remaining bands use error diffusion. Each band takes the truncated pixel share of
            // its own value range, the dropped part adds to dFraction, and once the carried total
            // reaches 1 the band gets one extra pixel. Continuing the example, the second band
            // computes 48.5, so it gets 48 plus 1 from the carried 1.0, for 49. The bands add up
            // to the 97 pixels available.
            for (int iPaletteIndexToDrawHere = 1; iPaletteIndexToDrawHere < iPalettesCount; iPaletteIndexToDrawHere++) {
                dPaletteRangeThisStep = listUpPalettes[iPaletteIndexToDrawHere].m_dMaxValue - listUpPalettes[iPaletteIndexToDrawHere - 1].m_dMaxValue;
                double dFit = dPaletteRangeThisStep * dHeightToUse / dMaxVal;

                fHeightThisStep = (int)dFit;
                dFit -= fHeightThisStep;
                dFraction += dFit;
                if (1 <= dFraction) {
                    fHeightThisStep++;
                    dFraction -= 1;
                }

                if (reversed == false) {
                    fNewY -= fHeightThisStep;
                }
                float fNewEndY = (iY + fNewY);

                // The assignment inside the constructor also updates fY, which the wireframe call
                // below uses as the band's top.
                rectbgPalette = new RectangleRD((int)fX, (int)(fY = (iY + fNewY)), (int)fHeight, (int)fHeightThisStep);
                // A new fill is built for every step, so the previous one is disposed first.
                if (drawPalette != null) {
                    drawPalette.Dispose();
                }
                drawPalette = GetSeriesFillForLegendBoxItem(fillStyle, palette, listUpPalettes, colorTone, iPaletteIndexToDrawHere, false, reversed);
                checkForDrawRect = rectbgPalette;
                if (CheckRectangleAgainstLegendBoxClientArea(legendBox, ref checkForDrawRect, relativeToLegendBoxStart: true)) {
                    RectangleRD rectRound = new RectangleRD((int)checkForDrawRect.X, (int)checkForDrawRect.Y, (int)checkForDrawRect.Width, (int)checkForDrawRect.Height);
                    m_viewXY.m_drawRoundGraphRectInside = rectRound;
                    DrawLegendBoxVerticalScaleFillGDI(fillStyle, rectbgPalette, drawPalette, rectRound);
                    var rectNewClipRect = m_rdGDI.GetClipRect();
                    m_rdGDI.SetClipRect(checkForDrawRect);
                    DrawWireframeLegendBoxVerticalGDI(series, fNewStartX, fY + fHeightThisStep, fSizeGridWidth, fSizeGridHeight, fHeight, fHeightThisStep - 1, listUpPalettes, iPaletteIndexToDrawHere, reversed);
                    m_rdGDI.SetClipRect(rectNewClipRect);
                }

                if (reversed == false) {
                    fNewY -= fBoxValueBorderWidthDrawn;
                } else {
                    fNewY += fHeightThisStep;
                }
                fNewEndY = (iY + fNewY);

                // Separators go only between bands; none is drawn after the last step.
                if ((0 < fBoxValueBorderWidthDrawn) && (iPaletteIndexToDrawHere < iPalettesCount - 1)) {
                    rectbgPalette = new RectangleRD((int)fX, (int)fNewEndY, (int)fHeight, (int)fBoxValueBorderWidthDrawn);
                    drawPalette.m_color = GetLegendBoxSurfaceSeparatorColor(series, listUpPalettes, iPaletteIndexToDrawHere);
                    drawPalette.m_enumStyle = RectFillStyle.ColorOnly;
                    drawPalette.m_enumGradientFillType = GradientFill.Solid;

                    var rectTemp = new RectangleRD(rectbgPalette.X, rectbgPalette.Y, rectbgPalette.Width, rectbgPalette.Height);
                    if (CheckRectangleAgainstLegendBoxClientArea(legendBox, ref rectTemp, relativeToLegendBoxStart: true)) {
                        RectangleRD rectOld = m_viewXY.m_drawRoundGraphRectInside;
                        m_viewXY.m_drawRoundGraphRectInside = new RectangleRD((int)rectTemp.X, (int)rectTemp.Y, (int)rectTemp.Width, (int)rectTemp.Height);
                        DrawRectFillGDI(rectbgPalette, drawPalette, true);
                        m_viewXY.m_drawRoundGraphRectInside = rectOld;
                    }
                }

                fNewEndY = (iY + fNewY);

                // The boundary label uses the previous step's index. In normal order it is centred
                // half a separator below this band's bottom, on the separator between the two
                // steps. In reversed order it sits half a separator below this band's top.
                sTextToDraw = LegendBoxLayoutCalculator.FormatLegendBoxScaleValue(series, palette, iPaletteIndexToDrawHere - 1);
                rectContourLabelText = m_measureString(sTextToDraw, fontValue);
                if (reversed == false) {
                    fNewEndY += fBoxValueBorderWidthDrawn + fHeightThisStep + fBoxValueBorderWidthDrawn / 2;
                } else {
                    fNewEndY += -fHeightThisStep + fBoxValueBorderWidthDrawn / 2;
                }
                rectContourLabelText.Location = (new PointFloat((int)fRightBlockStart, (int)fNewEndY)).ToRenderingType();
                // A boundary label is added only if its rectangle does not overlap any label
                // already accepted, and only if the lower step's m_bShowLegendLabel is set. The
                // last boundary is handled by the next branch.
                if ((iPaletteIndexToDrawHere < iPalettesCount - 1) && !Intersect(listItemTexts, rectContourLabelText)) {
                    if (listUpPalettes[iPaletteIndexToDrawHere - 1].m_bShowLegendLabel) {
                        listItemTexts.Add(new TextWithDimensions(sTextToDraw, rectContourLabelText));

                        BatchTextDrawItem bxf = new BatchTextDrawItem(legendBoxSurfaceToUse,
                            null, sTextToDraw, (new PointFloat(fRightBlockStart, fNewEndY)).ToRenderingType(), fontValue, colorText,
                            Alignment.Far.ToRenderingType(), Alignment.Center.ToRenderingType(), 0.0f,
                            ref listItemTexts[listItemTexts.Count - 1].m_rectTextMeasured);
                        bxf.m_rectFTextMeasured = m_measureString(sTextToDraw, fontValue);
                        listBatchTexts.Add(bxf);
                    }
                } else if (iPaletteIndexToDrawHere == iPalettesCount - 1) {
                    string sTextToDraw2 = LegendBoxLayoutCalculator.FormatLegendBoxScaleValue(series, palette, iPalettesCount - 1);

                    RectangleRD rectContourLabelText2 = m_measureString(sTextToDraw2, fontValue);
                    float fNewestEndY2 = (iY + fThisX + ciSpace);
                    if (reversed) {
                        fNewestEndY2 += rectContourLabelText2.Height / 2;
                    } else {
                        fNewestEndY2 -= rectContourLabelText2.Height / 2;
                    }
                    rectContourLabelText2.Location = (new PointFloat((int)fRightBlockStart, (int)fNewestEndY2)).ToRenderingType();
                    if (listUpPalettes[iPalettesCount - 1].m_bShowLegendLabel) {
                        if (!Intersect(listItemTexts, rectContourLabelText)) {
                            if (!Intersect(new List<TextWithDimensions>() { new TextWithDimensions(sTextToDraw, rectContourLabelText) }, rectContourLabelText2)) {
                                listItemTexts.Add(new TextWithDimensions(sTextToDraw, rectContourLabelText));

                                BatchTextDrawItem bxf = new BatchTextDrawItem(legendBoxSurfaceToUse,
                                    null, sTextToDraw, (new PointFloat(fRightBlockStart, fNewEndY)).ToRenderingType(), fontValue, colorText,
                                    Alignment.Far.ToRenderingType(), Alignment.Center.ToRenderingType(), 0.0f,
                                    ref listItemTexts[listItemTexts.Count - 1].m_rectTextMeasured);
                                bxf.m_rectFTextMeasured = m_measureString(sTextToDraw, fontValue);
                                listBatchTexts.Add(bxf);
                            }
                        }
                    }
                }

                // In reversed order the cursor steps over the separator after it has been drawn,
                // matching the first band's handling.
                if (reversed) {
                    fNewY += fBoxValueBorderWidthDrawn;
                }
            }

            // rectbgPalette now holds the last rectangle built in the loop or before it. In normal
            // order its Y is the top of the scale, used for the top label and the border's top
            // edge. When reversed, its bottom edge becomes both the label position and the
            // border's bottom.
            float fBXpalS;
            float fBXpalE = fScaleBottomY;
            if (reversed == false) {
                fYLegendStringStart = rectbgPalette.Y;
                fBXpalS = fYLegendStringStart;
            } else {
                fYLegendStringStart += fBorderWidth;
                fBXpalE = rectbgPalette.Y + rectbgPalette.Height;
                fBXpalS = fBXpalE;
            }
            // The top-end label is queued without an overlap test, because the loop already
            // dropped any boundary label that would collide with it.
            if (listUpPalettes[iPalettesCount - 1].m_bShowLegendLabel) {
                sTextToDraw = LegendBoxLayoutCalculator.FormatLegendBoxScaleValue(series, palette, iPalettesCount - 1);
                rectContourLabelText = m_measureString(sTextToDraw, fontValue);

                listItemTexts.Add(new TextWithDimensions(sTextToDraw, RectangleRD.Empty));

                BatchTextDrawItem bxf = new BatchTextDrawItem(legendBoxSurfaceToUse,
                    null, sTextToDraw, (new PointFloat(fRightBlockStart, fBXpalS)).ToRenderingType(), fontValue, colorText,
                    Alignment.Far.ToRenderingType(), Alignment.Center.ToRenderingType(), 0.0f,
                    ref listItemTexts[listItemTexts.Count - 1].m_rectTextMeasured);
                bxf.m_rectFTextMeasured = m_measureString(sTextToDraw, fontValue);
                listBatchTexts.Add(bxf);
            }

            // The border rectangle is grown by half the border width on each side, so a stroke of
            // that width centred on these edges surrounds the bands without covering them.
            float fBRectY1 = fYLegendStringStart - fBorderWidth / 2;
            float fBRectX1 = fNewStartX - fBorderWidth / 2;
            float fBRectX2 = fNewStartX + fHeight + fBorderWidth / 2;
            float fBRectY2 = fBXpalE + fBorderWidth / 2;

            // The extra pixel in width and height makes the clip test cover the far edges of the
            // frame.
            var checkForLineDrawRect = new RectangleRD(fBRectX1, fBRectY1, fBRectX2 - fBRectX1 + 1, fBRectY2 - fBRectY1 + 1);
            if (CheckRectangleAgainstLegendBoxClientArea(legendBox, ref checkForLineDrawRect, relativeToLegendBoxStart: true)) {

                // Solid, non-antialiased, mitered line in the scale border colour and width.
                LineStyle lineStyle = new LineStyle(null) {
                    m_color = legendBoxSurfaceToUse.m_scaleBorderColor, 
                    m_dWidth = fBorderWidth, 
                    m_enumPattern = LinePattern.Solid, 
                    m_enumAntiAliasing = LineAntialias.None
                };

                lineStyle.m_enumJointMitering = LineJointMitering.Mitered;

                var rectNewClipRect = m_rdGDI.GetClipRect();
                m_rdGDI.SetClipRect(checkForLineDrawRect);
                // The frame is one connected path whose every segment lies on an edge: top, right,
                // bottom, then left. The top and bottom runs are extended by half the border width
                // so the corners are filled. The clip limits it to the visible part of the legend
                // box.
                m_rdGDI.DrawWithDrawData(m_rdGDI.MakeLineDrawData(
                        (new PointFloat[]{
                        new PointFloat(fBRectX1 - fBorderWidth / 2, fBRectY1),
                        new PointFloat(fBRectX2 + fBorderWidth / 2, fBRectY1),
                        new PointFloat(fBRectX2, fBRectY1),
                        new PointFloat(fBRectX2, fBRectY2),
                        new PointFloat(fBRectX1 - fBorderWidth / 2, fBRectY2),
                        new PointFloat(fBRectX2 + fBorderWidth / 2, fBRectY2),
                        new PointFloat(fBRectX1, fBRectY2),
                        new PointFloat(fBRectX1, fBRectY1) }).ToRenderingType(), true, lineStyle, false), true);
                m_rdGDI.SetClipRect(rectNewClipRect);
                lineStyle.Dispose();
            }

            // Releases the fill left over from the last band or separator.
            if (drawPalette != null) {
                drawPalette.Dispose();
            }
        }

        /// <summary>
        /// Chooses the wireframe builder by series type and draws its output over one band; fLeft
        /// and fBottom are the band's bottom-left corner. Nothing is drawn when the series'
        /// wireframe type is None or the series is of another type. A gradient palette is passed to
        /// the builder as the gradient flag. Intensity series convert their wireframe type with
        /// To3DType; waterfall series use the overload that takes a waterfall wireframe type.
        /// </summary>
        private void DrawWireframeLegendBoxVerticalGDI(
            object series,
            float fLeft, float fBottom,
            float fXStep, float fYStep,
            float fScaleWidth, float fScaleItemHeight,
            List<PaletteStep> listPalettes,
            int palette,
            bool reversed)
        {
            List<DrawDataGdi> listDrawData = null;
            if (series is SurfaceGridSeries3D) {
                SurfaceGridSeries3D seriesTemp = series as SurfaceGridSeries3D;
                if (seriesTemp.m_wireframeType != SurfaceWireframeType3D.None) {
                    listDrawData = MakeWireframeLegendBoxVerticalScaleGDI(
                        fLeft, fBottom, fScaleWidth, fScaleItemHeight,
                        seriesTemp.m_lineStyleWireframe,
                        seriesTemp.m_wireframeType, listPalettes, palette,
                        fXStep, fYStep,
                        seriesTemp.m_palette.m_type == PaletteType.Gradient,
                        reversed);
                }
            } else if (series is SurfaceMeshSeries3D) {
                SurfaceMeshSeries3D seriesTemp = series as SurfaceMeshSeries3D;
                if (seriesTemp.m_wireframeType != SurfaceWireframeType3D.None) {
                    listDrawData = MakeWireframeLegendBoxVerticalScaleGDI(
                        fLeft, fBottom, fScaleWidth, fScaleItemHeight,
                        seriesTemp.m_lineStyleWireframe,
                        seriesTemp.m_wireframeType, listPalettes, palette,
                        fXStep, fYStep,
                        seriesTemp.m_palette.m_type == PaletteType.Gradient,
                        reversed);
                }
            } else if (series is WaterfallSeries3D) {
                WaterfallSeries3D seriesTemp = series as WaterfallSeries3D;
                if (seriesTemp.m_wireframeStyle != WaterfallWireframeType.None) {
                    listDrawData = MakeWireframeLegendBoxVerticalScaleGDI(
                        fLeft, fBottom, fScaleWidth, fScaleItemHeight, fXStep, fYStep,
                        seriesTemp.m_lineStyleWireframe, seriesTemp.m_wireframeStyle,
                        listPalettes, palette, fXStep, fYStep, seriesTemp.m_palette.m_type == PaletteType.Gradient,
                        reversed);
                }
            } else if (series is IntensitySeriesBase) {
                IntensitySeriesBase seriesTemp = series as IntensitySeriesBase;
                if (seriesTemp.m_wireframeType != SurfaceWireframeType.None) {
                    listDrawData = MakeWireframeLegendBoxVerticalScaleGDI(
                        fLeft, fBottom, fScaleWidth, fScaleItemHeight,
                        seriesTemp.m_lineStyleWireframe,
                        seriesTemp.m_wireframeType.To3DType(), listPalettes, palette,
                        fXStep, fYStep,
                        seriesTemp.m_palette.m_type == PaletteType.Gradient,
                        reversed);
                }
            }

            // Each draw data item is drawn in the order the builder returned it, under the clip
            // rectangle set by the caller.
            if (listDrawData != null) {
                foreach (DrawDataGdi drawData in listDrawData) {
                    m_rdGDI.DrawWithDrawData(drawData, true);
                }
            }
        }

        /// <summary>
        /// Draws the series-visibility checkbox at (iX, iY) when the legend box shows checkboxes;
        /// the box is checked when the series' m_bVisible is set. For 3D and XY series, the
        /// checkbox rectangle is stored on m_lbMouseObject before the clip test, so it is updated
        /// even when the box is scrolled out of view. Any other series type gets an unchecked box
        /// and no stored rectangle.
        /// </summary>
        private void DrawCheckBoxForSurfaceSeriesOnLegendBoxGDI(
            object series,
            int iX, int iY,
            int ciSpace,
            LegendBoxBase  legendBox )
        {
            if (legendBox.m_bShowCheckboxes){
                bool bEnabled = false;
                int iCheckBoxSize = legendBox.m_iLegendBoxCheckBoxSize;
                int iLeft = iX;
                int iTop = iY;

                if (series is SeriesBase3D) {
                    bEnabled = (series as SeriesBase3D).m_bVisible;
                    (series as SeriesBase3D).m_lbMouseObject.m_rectLegendCheckBox = new RectangleRD(iLeft, iTop, iCheckBoxSize, iCheckBoxSize);
                } else if (series is SeriesBaseXY) {
                    bEnabled = (series as SeriesBaseXY).m_bVisible;
                    (series as SeriesBaseXY).m_lbMouseObject.m_rectLegendCheckBox = new RectangleRD(iLeft, iTop, iCheckBoxSize, iCheckBoxSize);
                }

                var checkForCheckBoxMiscDraw = new RectangleRD(iLeft, iTop, iCheckBoxSize, iCheckBoxSize);
                // Nothing is drawn unless part of the box lies inside the legend box client area,
                // and drawing is clipped to that part.
                if (CheckRectangleAgainstLegendBoxClientArea(legendBox, ref checkForCheckBoxMiscDraw, relativeToLegendBoxStart: true)) {

                    RectangleRD rectOldclipRect = m_rdGDI.GetClipRect();
                    m_rdGDI.SetClipRect(checkForCheckBoxMiscDraw);
                    m_rdGDI.DrawCheckBox(iLeft, iTop, iCheckBoxSize,
                        legendBox.m_iLegendBoxCheckBoxBorderWidth, bEnabled,
                        legendBox.m_colorCheckBox, legendBox.m_colorCheckMark);
                    m_rdGDI.SetClipRect(rectOldclipRect);
                }
            }
        }
        /// <summary>
        /// Builds draw data for one band from a surface wireframe type. A private line style copies
        /// colour, pattern and width from the series style with mitered joints, and is disposed
        /// once the builders have used it. WireframePalettedByY takes its colour from this band's
        /// palette step when the index is in range. The dot builders get the band's top-left corner
        /// and a width reduced by half an X step. Plain Dots always pass false as the gradient
        /// flag. None returns null.
        /// </summary>
        private List<DrawDataGdi> MakeWireframeLegendBoxVerticalScaleGDI(
            float fBottomLeftX, float fBottomLeftY,
            float fScaleWidth, float fScaleItemHeight,
            LineStyle lineStyle, SurfaceWireframeType3D wireFrameStyle, List<PaletteStep> listPalettes, int palette,
            float fXStep, float fYStep,
            bool gradient, bool reversed)
        {
            LineStyle ls = new LineStyle(null);
            ls.m_color = lineStyle.m_color;
            ls.m_enumPattern = lineStyle.m_enumPattern;
            ls.m_enumJointMitering = LineJointMitering.Mitered;
            ls.m_dWidth = lineStyle.m_dWidth;
            if (wireFrameStyle == SurfaceWireframeType3D.WireframePalettedByY
                && palette < listPalettes.Count) {
                ls.m_color = listPalettes[palette].m_color;
            }

            List<DrawDataGdi> lt = null;
            switch (wireFrameStyle) {
                case SurfaceWireframeType3D.Dots: {
                        lt = MakeWireframeLegendBoxFrameDDDotsGDI(false,
                            fBottomLeftX, fBottomLeftY - fScaleItemHeight, fXStep, fYStep,
                            fScaleWidth - fXStep / 2, fScaleItemHeight,
                            wireFrameStyle, ls.m_color, listPalettes, palette, false,
                            reversed);
                    }
                    break;
                case SurfaceWireframeType3D.DotsPalettedByY:
                case SurfaceWireframeType3D.DotsPalettedByValue: {
                        lt = MakeWireframeLegendBoxFrameDDDotsGDI(false,
                            fBottomLeftX, fBottomLeftY - fScaleItemHeight, fXStep, fYStep,
                            fScaleWidth - fXStep / 2, fScaleItemHeight,
                            wireFrameStyle, ls.m_color, listPalettes, palette, gradient,
                            reversed);
                    }
                    break;
                case SurfaceWireframeType3D.DotsSourcePointColored: {
                        lt = MakeWireframeLegendBoxDDDotsSourcePointColoredGDI(false,
                            fBottomLeftX, fBottomLeftY - fScaleItemHeight,
                            fScaleWidth - fXStep / 2, fScaleItemHeight,
                            fXStep, fYStep);
                    }
                    break;
                case SurfaceWireframeType3D.Wireframe:
                case SurfaceWireframeType3D.WireframePalettedByY:
                case SurfaceWireframeType3D.WireframePalettedByValue: {
                        lt = MakeWireframeLegendBoxVerticalDDGDI(
                            fBottomLeftX, fBottomLeftY, fScaleWidth, fScaleItemHeight,
                            fXStep, fYStep, wireFrameStyle, listPalettes, palette, ls, gradient,
                            reversed);
                    }
                    break;
                case SurfaceWireframeType3D.WireframeSourcePointColored: {
                        lt = MakeWireframeLegendBoxVerticalDDSourcePointColoredGDI(
                            fBottomLeftX, fBottomLeftY, fScaleWidth, fScaleItemHeight,
                            fXStep, fYStep, wireFrameStyle, ls);
                    }
                    break;
                case SurfaceWireframeType3D.None:
                    break;
            }
            ls.Dispose();
            return lt;
        }
        /// <summary>
        /// Waterfall variant: copies the series line style in the same way, uses the band's step
        /// colour for WireframePalettedByY, and maps each waterfall wireframe type to its surface
        /// equivalent before building. Waterfall types not listed in the switch return null.
        /// </summary>
        private List<DrawDataGdi> MakeWireframeLegendBoxVerticalScaleGDI(
            float fLeft, float fBottom,
            float fScaleWidth, float fScaleItemHeight,
            float fXStep, float fYStep,
            LineStyle lineStyle, WaterfallWireframeType wireFrameStyle, List<PaletteStep> listPalettes, int palette,
            float fWireframeXStep, float fWireframeYStep,
            bool gradient, bool reversed)
        {
            LineStyle ls = new LineStyle(null);
            ls.m_color = lineStyle.m_color;
            ls.m_enumPattern = lineStyle.m_enumPattern;
            ls.m_enumJointMitering = LineJointMitering.Mitered;
            ls.m_dWidth = lineStyle.m_dWidth;
            if (wireFrameStyle == WaterfallWireframeType.WireframePalettedByY) {
                ls.m_color = listPalettes[palette].m_color;
            }

            List<DrawDataGdi> lt = null;
            switch (wireFrameStyle) {
                case WaterfallWireframeType.Wireframe:
                    lt = MakeWireframeLegendBoxVerticalDDGDI(fLeft, fBottom, fScaleWidth, fScaleItemHeight,
                        fXStep, fYStep,
                        SurfaceWireframeType3D.Wireframe, listPalettes, palette, ls, gradient,
                        reversed);
                    break;
                case WaterfallWireframeType.WireframePalettedByY:
                    lt = MakeWireframeLegendBoxVerticalDDGDI(fLeft, fBottom, fScaleWidth, fScaleItemHeight,
                        fXStep, fYStep,
                        SurfaceWireframeType3D.WireframePalettedByY, listPalettes, palette, ls, gradient,
                        reversed);
                    break;
                case WaterfallWireframeType.WireframeSourcePointColored:
                    lt = MakeWireframeLegendBoxVerticalDDSourcePointColoredGDI(fLeft, fBottom, fScaleWidth, fScaleItemHeight,
                        fXStep, fYStep,
                        SurfaceWireframeType3D.WireframeSourcePointColored, ls);
                    break;
            }
            ls.Dispose();
            return lt;
        }

        /// <summary>
        /// Builds a source-point-coloured wireframe across a rectangle whose bottom-left is (fLeft,
        /// fBottom). Colours blend along the width through ColorSpectrumArray, split into equal
        /// segments of width fXInc. paletteSteps is the current segment and dInpercents the
        /// position inside it. Example: width 40 and 5 colours give fXInc 10; at fLeft+15 the
        /// segment index is 1 at 50 percent, halfway between entries 1 and 2. Vertical lines come
        /// first, then horizontal rows upward every fYStep. Each line gets its own LineStyle,
        /// disposed once its draw data is made.
        /// </summary>
        private List<DrawDataGdi> MakeWireframeLegendBoxVerticalDDSourcePointColoredGDI(
            float fLeft, float fBottom, float fScaleWidth, float fScaleH, float fXStep, float fYStep, SurfaceWireframeType3D wireFrameStyle,
            LineStyle lineStyle)
        {
            List<DrawDataGdi> ldd = new List<DrawDataGdi>();

            ColorRD color1 = ColorRD.Red;
            ColorRD color2 = ColorRD.Violet;
            PointFloat[] points = new PointFloat[2];

            // All lines start one pixel above the given bottom edge.
            fBottom -= 1;

            int iColorArrayLength = ColorSpectrumArray.Length;
            float fXInc = (fScaleWidth) / (iColorArrayLength - 1);
            float fX1 = fLeft;
            int paletteSteps = 0;
            // Vertical lines at each fXStep from the left edge to just short of the right edge,
            // each spanning the full height.
            for (float fX = fLeft; fX < fLeft + fScaleWidth; fX += fXStep) {
                // The segment index moves forward once x has passed the current segment's end.
                if (fX1 + fXInc < fX) {
                    fX1 += fXInc;
                    paletteSteps++;
                }
                double dInpercents = (fX - fX1) / fXInc * 100;

                color1 = ColorSpectrumArray[paletteSteps];
                color2 = ColorSpectrumArray[paletteSteps + 1];
                points[0] = new PointFloat(fX, fBottom);
                points[1] = new PointFloat(fX, fBottom - fScaleH);
                LineStyle ls = new LineStyle(null) {
                    m_color = color1.CalculateGradient(color2, dInpercents),
                    m_enumAntiAliasing = lineStyle.m_enumAntiAliasing,
                    m_enumJointMitering = lineStyle.m_enumJointMitering,
                    m_enumPattern = lineStyle.m_enumPattern,
                    m_dWidth = lineStyle.m_dWidth,
                    m_iPatternScale = lineStyle.m_iPatternScale
                };
                ldd.Add(m_rdGDI.MakeLineDrawData(points.ToRenderingType(), true, ls, false));
                ls.Dispose();
            }
            // Horizontal rows from the bottom upward, stopping before the top edge. Each row is a
            // chain of fXStep-long pieces, each coloured for its own x position.
            for (float fY = fBottom; fBottom - fScaleH < fY; fY -= fYStep) {
                fX1 = fLeft;
                paletteSteps = 0;
                for (float fX = fLeft; fX < fLeft + fScaleWidth; fX += fXStep) {
                    // The last piece is pulled back so it ends exactly at the right edge instead
                    // of running past it.
                    if (fLeft + fScaleWidth < fX + fXStep) {
                        fX = fLeft + fScaleWidth - fXStep;
                    }
                    if (fX1 + fXInc < fX) {
                        fX1 += fXInc;
                        paletteSteps++;
                    }
                    double dInpercents = (fX - fX1) / fXInc * 100;
                    color1 = ColorSpectrumArray[paletteSteps];
                    color2 = ColorSpectrumArray[paletteSteps + 1];
                    points[0] = new PointFloat(fX, fY);
                    points[1] = new PointFloat(fX + fXStep, fY);
                    LineStyle ls = new LineStyle(null) {
                        m_color = color1.CalculateGradient(color2, dInpercents),
                        m_enumAntiAliasing = lineStyle.m_enumAntiAliasing,
                        m_enumJointMitering = lineStyle.m_enumJointMitering,
                        m_enumPattern = lineStyle.m_enumPattern,
                        m_dWidth = lineStyle.m_dWidth,
                        m_iPatternScale = lineStyle.m_iPatternScale
                    };
                    ldd.Add(m_rdGDI.MakeLineDrawData(points.ToRenderingType(), true, ls, false));
                    ls.Dispose();
                }
            }
            return ldd;
        }
    }
    #endregion
    #endregion
}
