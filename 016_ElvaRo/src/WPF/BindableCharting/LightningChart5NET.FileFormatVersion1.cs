/*
 * Draws overlay labels, intensity series and the chart title on the GDI path, and holds the
 * dependency-property callbacks that copy new property values into the chart's fields.
 * DrawOverlayLabelGDI measures a label, draws its shadow box, its bordered fill and its rotated
 * text, and narrows the GDI clip rectangle while it does so. DrawIntensitySeriesGDI renders one X
 * axis's intensity series into a temporary render target. It then captures that target as a bitmap
 * and copies the graph area onto the GDI or SVG graphics, swapping the client size and mouse
 * highlights out and back around the draw. CalculateTitlePositionGDI turns margins, top or bottom
 * X axes, legend boxes and the border into a title anchor and text alignment. Most property
 * callbacks skip unchanged values, hand the new one to a setter and invalidate the chart.
 */
using ChartType = ElvaRo.WPF.BindableCharting.ActiveView; // m_chartType's type
using System;
using System.Collections.Generic;
using System.Linq;
using ElvaRo.WPF.BindableCharting;
using System.Diagnostics;
using System.Windows.Threading;
using System.Windows;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.Series3D;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using ElvaRo.WPF.BindableCharting.Views.ViewPolar;
using ElvaRo.WPF.BindableCharting.Views.ViewSmith;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.OverlayElements;
using ElvaRo.WPF.BindableCharting.Annotations;
using ElvaRo.WPF.BindableCharting.Titles;
using InternalEnums = ElvaRo.Common.InternalEnums;

namespace ElvaRo.WPF.BindableCharting
{
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region Private member functions

        /// <summary>
        /// Draws one overlay label in layers, each rotated by label.m_dAngle around the label's
        /// anchor: the optional shadow box, the bordered fill and the text with its optional text
        /// shadow. The measured text size is stored back in label.m_size and also feeds the text
        /// placement. Clip changes made for margin limiting or edge cutting are undone at the end.
        /// </summary>
        void DrawOverlayLabelGDI(OverlayElements.OverlayLabel label)
        {
            // A hidden label returns before measuring, so its m_size keeps whatever it held from
            // the last visible draw.
            if (label.m_bVisible == false) return;

            // Measure text width and height.
            ElvaRo.RenderingDefinitions.RectangleRD measuredRect = m_measureString(label.m_strText, label.m_textStyle.m_font);

            // Get default location (center).
            double dTextX = label.m_pnLocation.X;
            double dTextY = label.m_pnLocation.Y;

            // Save text size.
            label.m_size.m_dWidth = measuredRect.Width;
            // The stored size is read again below by CalcLabelTextLocationForRotatedRect, so it
            // must be written before that call.
            label.m_size.m_dHeight = measuredRect.Height;

            // Relative factors of 1 make the box exactly the text size, centred on m_pnLocation.
            // For example, text measuring 80 x 20 at location (200, 100) gives a box with left
            // 160, top 90, width 80 and height 20.
            const float fRelWidth = 1f;
            const float fRelHeight = 1f;

            float tx = measuredRect.Width;
            float ty = measuredRect.Height;

            // Enable Graph Drawing Rect.
            RectangleRD rectSavedClip = RectangleRD.Empty;
            // When limited to the graph margins, the current GDI clip is saved and replaced by the
            // rounded graph rectangle; the saved value is set back at the end of the method.
            if (label.m_bLimitInsideGraphMargins)
            {
                rectSavedClip = m_rdGDI.GetClipRect();
                m_rdGDI.SetClipRect(m_viewXY.m_drawRoundGraphRect);
            }

            // Get the rotation center.
            PointFloat rotCenter = new PointFloat((float)label.m_pnAnchor.m_dX, (float)label.m_pnAnchor.m_dY);

            // Draw shadow.
            if (label.m_shadow.m_bVisible == true)
            {
                // The shadow uses a temporary solid Fill in the shadow colour, which is disposed
                // as soon as the shadow box is drawn.
                Fill shadowFill = new Fill(null);
                shadowFill.m_color = label.m_shadow.m_color;
                shadowFill.m_enumGradientFillType = GradientFill.Solid;

                // The shadow box has the same size as the label box, shifted by the shadow offset.
                // An offset of (3, 3) moves it 3 px right and down; it rotates around the same
                // anchor as the label box.
                RectangleRD rectShadow = new RectangleRD
                    (
                        (float)(label.m_pnLocation.X - tx * fRelWidth / 2.0 + label.m_shadow.m_offset.m_iX),
                        (float)(label.m_pnLocation.Y - ty * fRelHeight / 2.0 + label.m_shadow.m_offset.m_iY),
                        tx * fRelWidth,
                        ty * fRelHeight
                    );

                DrawColoredFillGDI(rectShadow, rotCenter, label.m_dAngle, shadowFill, true);

                shadowFill.Dispose();
            }

            // Draw the filled and bordered rectangle.
            {
                // Same centred rectangle as the shadow but without the offset; the limit flag and
                // the inner rounded graph rectangle are passed so the bordered fill can be kept
                // inside the graph.
                RectangleRD rect = new RectangleRD((float)(label.m_pnLocation.X - tx * fRelWidth / 2), (float)(label.m_pnLocation.Y - ty * fRelHeight / 2), tx * fRelWidth, ty * fRelHeight);

                DrawRectFillRotatedBorderedGDI(
                    rect,
                    rotCenter.ToRenderingType(),
                    label.m_fill,
                    label.m_bLimitInsideGraphMargins,
                    m_viewXY.m_drawRoundGraphRectInside,
                    label.m_dAngle,
                    label.m_border.m_style,
                    (float)label.m_border.m_dWidth,
                    label.m_border.m_color1,
                    label.m_border.m_color2
                    );
            }

            // Draw the text.
            // Calculate text location.
            // Get text alignment.
            RenderingDefinitions.PointFloat stringRectLT;
            RenderingDefinitions.PointFloat rotatedStringLoc;
            // From the stored size, location, anchor, both text alignments, angle and text
            // distance, this yields two points. stringRectLT is the top-left of the unrotated
            // string; rotatedStringLoc is the point the string is rotated around.
            Tools2D.CalcLabelTextLocationForRotatedRect(
                (new SizeFloat((float)label.m_size.m_dWidth, (float)label.m_size.m_dHeight)).ToRenderingType(),
                (new PointFloat((float)label.m_pnLocation.X, (float)label.m_pnLocation.Y)).ToRenderingType(),
                rotCenter.ToRenderingType(),
                label.m_textStyle.m_enumHorizAlign,
                label.m_textStyle.m_enumVertAlign,
                label.m_dAngle,
                label.m_textStyle.m_iDistance,
                out stringRectLT,
                out rotatedStringLoc
                );
            // Every text draw below (shadows and main text) rotates around this same centre, so
            // the shadow stays aligned with the text at any angle.
            PointFloat centerTextLoc = new PointFloat(rotatedStringLoc.X, rotatedStringLoc.Y);

            // Check if text cutting needed.
            bool bCutEdges = label.m_textStyle.m_bCutOnEdges && label.m_dAngle % 90.0 == 0.0;

            // Draw the text.
            if (label.m_textStyle.m_bVisible == true)
            {
                if (bCutEdges)
                {
                    // The clip becomes the axis-aligned bounds of the rotated text box. When the
                    // label is also limited to the margins, it is intersected with the graph clip
                    // set earlier, so both limits hold.
                    RectangleRD rectBounds = m_rd.CalcRotatedRectBoundsRect((new SizeFloat(tx, ty)).ToRenderingType(), label.m_dAngle, (new PointFloat(rotCenter.X, rotCenter.Y)).ToRenderingType(), (new PointFloat((float)label.m_pnLocation.X, (float)label.m_pnLocation.Y)).ToRenderingType());
                    if (label.m_bLimitInsideGraphMargins)
                        m_rdGDI.SetClipRect(RectangleRD.Intersect(m_rdGDI.GetClipRect(), rectBounds));
                    else
                        m_rdGDI.SetClipRect(rectBounds);
                }


                // Draw text shadow.
                if (label.m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
                {
                    // The drop shadow is drawn once, moved by the text offset plus the shadow
                    // offset, at the sum of the text angle and the label angle. It measures into a
                    // local rectangle, so only the main text updates m_rectTextMeasured.
                    RectangleRD m_rectShadowTextMeasured = new RectangleRD();
                    PointFloat ptfTextShadowLoc = new PointFloat
                        (
                        stringRectLT.X + label.m_textStyle.m_offset.m_iX + label.m_textStyle.m_shadow.m_offset.m_iX,
                        stringRectLT.Y + label.m_textStyle.m_offset.m_iY + label.m_textStyle.m_shadow.m_offset.m_iY
                        );
                    m_rdGDI.DrawRotatedString
                        (
                        label.m_strText,
                        ptfTextShadowLoc.ToRenderingType(),
                        centerTextLoc.ToRenderingType(),
                        label.m_textStyle.m_font,
                        label.m_textStyle.m_shadow.m_color,
                        label.m_textStyle.m_dAngle + label.m_dAngle,
                        ref m_rectShadowTextMeasured
                        );
                }
                else if (label.m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
                {
                    RectangleRD m_rectShadowTextMeasured = new RectangleRD();
                    // The high-contrast shadow draws the text eight times in the contrast colour,
                    // once at each of the eight neighbouring pixel offsets taken as pairs
                    // (offsetX[i], offsetY[i]). For example i = 0 gives (1, -1). The main text is
                    // drawn on top afterwards, leaving a one-pixel halo.
                    int[] offsetX = new int[] { 1, 1, 1, 0, -1, -1, -1, 0 };
                    int[] offsetY = new int[] { -1, 0, 1, 1, 1, 0, -1, -1 };
                    for (int i = 0; i < 8; i++)
                    {
                        PointFloat ptfTextShadowLoc = new PointFloat
                            (
                            stringRectLT.X + label.m_textStyle.m_offset.m_iX + offsetX[i],
                            stringRectLT.Y + label.m_textStyle.m_offset.m_iY + offsetY[i]
                            );

                        // Each halo copy measures into the shared local rectangle, so the label's
                        // own measured rectangle is left to the main text draw.
                        m_rdGDI.DrawRotatedString
                            (
                            label.m_strText,
                            ptfTextShadowLoc.ToRenderingType(),
                            centerTextLoc.ToRenderingType(),
                            label.m_textStyle.m_font,
                            label.m_textStyle.m_shadow.m_contrastColor,
                            label.m_textStyle.m_dAngle + label.m_dAngle,
                            ref m_rectShadowTextMeasured
                            );
                    }
                }

                // Draw string by rotating the string canvas.
                m_rdGDI.DrawRotatedString(
                    label.m_strText,
                    (new PointFloat(stringRectLT.X + label.m_textStyle.m_offset.m_iX, stringRectLT.Y + label.m_textStyle.m_offset.m_iY)).ToRenderingType(),
                    centerTextLoc.ToRenderingType(),
                    label.m_textStyle.m_font,
                    label.m_textStyle.m_color,
                    label.m_textStyle.m_dAngle + label.m_dAngle,
                    ref label.m_textStyle.m_rectTextMeasured
                    );
            }

            // Disable Graph Drawing Rect.
            if ((label.m_bLimitInsideGraphMargins) || bCutEdges)
                m_rdGDI.SetClipRect(rectSavedClip);

        }

        /// <summary>
        /// Renders the intensity series bound to axisX into a temporary texture, then copies the
        /// captured graph area onto the GDI or SVG graphics. Nothing happens without a rendering
        /// engine and a ViewXY, for a sweep page index other than 0 or 1, or when no series of the
        /// axis is visible. The steps run in a fixed order: save the target, create and clear the
        /// texture, free draw data, swap the client size and highlights, draw, restore highlights,
        /// capture, copy, then restore the size and the target.
        /// </summary>
        void DrawIntensitySeriesGDI(
            Axes.AxisX axisX,
            double xAxisMin,
            double xAxisMax,
            int sweepPageIndex,
            double firstValueToDraw,
            int pageCount,
            bool hasOverlappingExcludeRange
            )
        {
            if (m_rd == null || m_viewXY == null)
                return;

            // Only sweep pages 0 and 1 are drawn; any other index returns before any render state
            // is touched.
            if (sweepPageIndex < 0 || sweepPageIndex > 1)
                return;

            IList<SeriesXY.IntensitySeriesBase> listIntensitySelection = m_viewXY.GetIntensitySeriesOfAxisX(axisX);
            if (listIntensitySelection.Count < 1)
                return;

            bool bHasVisibleSeries = false;
            foreach (SeriesXY.IntensitySeriesBase intensitySeries in listIntensitySelection)
            {
                if (intensitySeries.m_bVisible == true)
                {
                    bHasVisibleSeries = true;
                    break;
                }
            }
            if (bHasVisibleSeries == false)
                return;

            // The current render target and its surface size are saved. The size becomes the
            // client size during drawing, and the target is set back at the end.
            int iCurrentRenderTarget = m_rd.GetRenderTarget();
            ElvaRo.RenderingDefinitions.PointInt pnSizeSavedRenderingBounds = m_rd.GetSurfaceSize(iCurrentRenderTarget);

            // Create temporary render target.
            int rtid = m_rd.CreateRenderTargetTexture(m_iClientSizeW, m_iClientSizeH);

            // A RenderingEngine11 needs the drawing wrapped in BeginRenderWPF/StartDrawingFrame
            // and EndDrawingFrame/EndRenderWPF. The same flag is passed when the original target
            // is set back.
            bool bIsRD11 = m_rd is ElvaRo.RenderingEngine11.RenderingEngine11;
            if (bIsRD11)
            {
                m_rd.BeginRenderWPF(pnSizeSavedRenderingBounds.X, pnSizeSavedRenderingBounds.Y);
                m_rd.StartDrawingFrame(false);
            }

            m_rd.SetRenderTarget(0, ref rtid, true);
            ElvaRo.RenderingDefinitions.ColorRD transparentColor = ElvaRo.RenderingDefinitions.ColorRD.Transparent;
            // The texture is cleared to the transparent colour so that, after MakeTransparent
            // below, pixels the series did not draw show the GDI content underneath.
            m_rd.Clear(transparentColor, 0, 0);

            foreach (IntensitySeriesBase intensitySeries in listIntensitySelection)
            {
                // Each series drops its cached draw data so it is rebuilt for the temporary
                // surface instead of reusing geometry made for the normal client size.
                intensitySeries.FreeDrawData(false);
            }

            // Save clientsize.
            int iSavedClientSizeW = m_iClientSizeW;
            int iSavedClientSizeH = m_iClientSizeH;
            // Set temporary bitmap size.
            m_iClientSizeW = pnSizeSavedRenderingBounds.X;
            // While drawing, the client size equals the saved target's surface size. The original
            // size is put back only after the bitmap has been copied, because the copy rectangles
            // use both sizes.
            m_iClientSizeH = pnSizeSavedRenderingBounds.Y;

            int iSeriesCount = listIntensitySelection.Count;
            Highlight[] highlights = new Highlight[iSeriesCount];
            for (int i = 0; i < iSeriesCount; i++)
            {
                SeriesXY.IntensitySeriesBase intensitySeries = listIntensitySelection[i];
                // Each series' mouse highlight is saved and set to None, so the captured bitmap
                // shows no highlight. Each Y axis's cached top and height is also marked invalid,
                // so it is worked out again for the temporary size.
                highlights[i] = intensitySeries.m_mouseHighlight;
                intensitySeries.m_mouseHighlight = Highlight.None;
                intensitySeries.m_axisY.m_bCachedTopAndHeight = false;
            }


            // This is the shared intensity drawing routine; here its output goes to the cleared
            // temporary texture because that texture is the current render target.
            DrawIntensitySeries(
                axisX,
                xAxisMin,
                xAxisMax,
                sweepPageIndex,
                firstValueToDraw,
                pageCount,
                hasOverlappingExcludeRange
                );


            for (int i = 0; i < iSeriesCount; i++)
            {
                // Highlights are restored right after drawing, by index, matching the order in
                // which they were saved.
                listIntensitySelection[i].m_mouseHighlight = highlights[i];
            }

            // The RenderingEngine11 frame must be closed before the texture is captured.
            if (bIsRD11)
            {
                m_rd.EndDrawingFrame(true, false);
                m_rd.EndRenderWPF();
            }

            // bitmap to get items from
            System.Drawing.Bitmap drawingBitmap = ElvaRo.RenderingEngine.BitmapDataWinForms.GetImage(m_rd.CaptureRenderTargetToBitmap(rtid));
            // Pixels with the same RGB as the clear colour become transparent in the captured
            // bitmap. This also applies to any series pixel that happens to have that RGB.
            drawingBitmap.MakeTransparent(System.Drawing.Color.FromArgb(transparentColor.R, transparentColor.G, transparentColor.B));

            // Calculate graphRectangles

            // Find a large rectangle
            RectangleRD rdSource = new RectangleRD
                (
                m_viewXY.m_iMarginLeft + 1,
                m_viewXY.m_iMarginTop + 1,
                m_iClientSizeW - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight - 2,
                m_iClientSizeH - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom - 2
                );
            // The source uses the temporary client size and the destination the saved one, both
            // inset one pixel inside the view margins, so the image is scaled if the sizes differ.
            // For example, left margin 50, right margin 20 and saved width 800 give a destination
            // at x = 51 with width 800 - 50 - 20 - 2 = 728.
            RectangleRD rdDest = new RectangleRD
                (
                m_viewXY.m_iMarginLeft + 1,
                m_viewXY.m_iMarginTop + 1,
                iSavedClientSizeW - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight - 2,
                iSavedClientSizeH - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom - 2
                );

            // For printing, both rectangles start one pixel outside the left margin and are wider
            // than in the screen case. The destination keeps the top margin as its y and has no
            // inset in its size.
            if (m_dcGDI.m_destination == ElvaRo.Common.InternalEnums.Destination.Print)
            {
                rdSource = new RectangleRD
                (
                m_viewXY.m_iMarginLeft - 1,
                m_viewXY.m_iMarginTop - 1,
                m_iClientSizeW - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight + 1,
                m_iClientSizeH - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom + 1
                );
                rdDest = new RectangleRD
                (
                m_viewXY.m_iMarginLeft - 1,
                m_viewXY.m_iMarginTop,
                iSavedClientSizeW - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight,
                iSavedClientSizeH - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom
                );
            }

            // SVG output goes through the SVG graphics' DrawBitmap; every other destination uses
            // System.Drawing DrawImage with pixel units.
            if (m_dcGDI.m_destination == ElvaRo.Common.InternalEnums.Destination.FileSVG)
                m_rdGDI.m_graphicsSVG.DrawBitmap
                    (
                    drawingBitmap,
                    rdDest.ToRectangle(),
                    rdSource.ToRectangle()
                    );
            else
                m_rdGDI.m_graphics.DrawImage(
                    drawingBitmap,
                    rdDest.ToRectangle(),
                    rdSource.ToRectangle(),
                    System.Drawing.GraphicsUnit.Pixel
                    );

            // The bitmap exists only for this copy and is disposed once it is drawn.
            drawingBitmap.Dispose();

            // Restore clientsize.
            m_iClientSizeW = iSavedClientSizeW;
            // The client size is restored only after both rectangles have been computed from it.
            m_iClientSizeH = iSavedClientSizeH;

            // Set back the rendertarget
            m_rd.SetRenderTarget(
                0,
                ref iCurrentRenderTarget,
                bIsRD11
                );
        }

        /// <summary>
        /// Returns the title location and text alignments used to draw the title. A title dragged
        /// by the user takes its location from CalculateDraggedTitleLocationGDI. Otherwise a
        /// vertical anchor (fPosition) is found from the alignment group (top, bottom or centre).
        /// The horizontal anchor and border correction come from the exact alignment, and Y is
        /// finally clamped to keep the title on the chart.
        /// </summary>
        private ChartTitlePosition CalculateTitlePositionGDI(ElvaRo.WPF.BindableCharting.Views.ViewBase view)
        {
            ChartTitlePosition position = new ChartTitlePosition();

            if (m_title.m_bDraggedByUser)
            {
                // The title is measured before the dragged-location call, and again on the normal
                // path, so the measured rectangle is current in both branches.
                m_title.m_rectTextMeasured = m_measureString(m_title.m_strTitleText, m_title.m_font);
                position.Location = CalculateDraggedTitleLocationGDI(m_title, ref position.TextVertAlign, ref position.TextHorizAlign);
                return position;
            }

            // Undragged titles are always centred vertically on the anchor; the horizontal
            // alignment is set in the switch below.
            position.TextVertAlign = Alignment.Center;

            float fTopYPos = 0;
            float fBottomYPos = 0;
            float fLeftXPos = 0;
            float fRightXPos = 0;
            bool isViewXY = false;

            // Only ViewXY supplies margins. For other views all four positions stay 0, and the top
            // position is also reduced by the total height of X axes placed on top.
            if (m_chartType == ChartType.ViewXY)
            {
                isViewXY = true;
                fTopYPos += m_viewXY.m_iMarginTop;
                fBottomYPos = m_viewXY.m_iMarginBottom;
                fLeftXPos = m_viewXY.m_iMarginLeft;
                fRightXPos = m_viewXY.m_iMarginRight;
                fTopYPos -= m_fTotalHeightOfXAxesOnTop;
            }

            float fPosition = 0;
            int axisHeight = 0;
            float offset = 0;
            float titleHeight = 0;


            m_title.m_rectTextMeasured = m_measureString(m_title.m_strTitleText, m_title.m_font);
            // Half the title height is kept as the clamp margin at the end, so the title cannot
            // extend past the top or bottom edge.
            titleHeight = m_title.m_rectTextMeasured.Height / 2;
            // The range tests on ChartTitleAlignment depend on the declared order of its values.
            // Anything that is neither a top nor a bottom alignment falls through to the vertical
            // middle.
            if (m_title.m_enumAlign >= ChartTitleAlignment.TopLeft && m_title.m_enumAlign <= ChartTitleAlignment.TopRight)
            {
                if (isViewXY)
                {
                    if (((object)view) is ViewXY)
                    {
                        ViewXY viewXY = ((object)view) as ViewXY;
                        if (viewXY.m_listXAxes != null)
                        {
                            // Move the top attach point down by the axis heights for the title position
                            foreach (Axes.AxisX axisX in viewXY.m_listXAxes ?? EmptyList<AxisX>.Value)
                            {
                                // Only the first visible X axis at 0 percent counts, because the
                                // loop breaks after it. Its height is the thickness, plus the
                                // major tick length for Near or Center ticks, plus the label gap
                                // and font height for Near labels. For Center labels, fontHeight /
                                // 2 - offset is added instead, but only when half the label
                                // dimension exceeds the tick height.
                                if (axisX.m_bVisible && axisX.m_dPositionInPercents == 0)
                                {
                                    // The height of "MM" in the axis label font serves as the
                                    // label line height. For example, thickness 2, Near ticks of
                                    // 5, gap 3 and a height of 14 give axisHeight 24.
                                    RectangleRD textSize = m_measureString("MM", axisX.m_labelsFont);
                                    int fontHeight = (int)textSize.Height;

                                    // If axisX on the top of the chart move the top title position down by the axis height
                                    axisHeight += (int)axisX.m_dAxisThickness;

                                    if (axisX.m_majorTickStyle.m_bVisible && axisX.m_majorTickStyle.m_enumAlignment == Alignment.Near)
                                        axisHeight += axisX.m_majorTickStyle.m_iLineLength;
                                    else if (axisX.m_majorTickStyle.m_bVisible && axisX.m_majorTickStyle.m_enumAlignment == Alignment.Center)
                                        axisHeight += axisX.m_majorTickStyle.m_iLineLength;

                                    offset = axisHeight;
                                    if (axisX.m_enumLabelsPos == Alignment.Near)
                                    {
                                        axisHeight += (int)axisX.m_dLabelTickGap + fontHeight;
                                    }
                                    else if (axisX.m_enumLabelsPos == Alignment.Center && axisX.m_iLabelsDimensionsOnAxis / 2 > offset)
                                        axisHeight += fontHeight / 2 - (int)offset;

                                    break;
                                }
                            }
                        }

                        // If any visible legend box has a position value from 0 to 2, the title
                        // sits at half of m_fAxisTitleSize. Otherwise it sits at fTopYPos / 2 -
                        // axisHeight; for example a top position of 60 with axisHeight 24 gives 6.
                        if (viewXY.m_listLegendBoxes != null && 0 < viewXY.m_listLegendBoxes.Count)
                        {
                            bool isJustified = false;

                            // Check if a LegendBox is positioned on top.
                            if (viewXY.m_listLegendBoxes != null)
                            {
                                foreach (LegendBoxXY legend in viewXY.m_listLegendBoxes ?? EmptyList<LegendBoxXY>.Value)
                                {
                                    if (legend.m_bVisible && 0 <= (int)legend.m_position && (int)legend.m_position <= 2)
                                    {
                                        fPosition = (m_title.m_fAxisTitleSize / 2);
                                        isJustified = true;
                                        break;
                                    }
                                }
                            }

                            // If not justify with axis x.
                            if (!isJustified)
                            {
                                fPosition = fTopYPos / 2 - axisHeight;
                            }
                        }
                        else
                            fPosition = fTopYPos / 2 - axisHeight;
                    }
                    else
                        fPosition = fTopYPos / 2 - axisHeight;
                }
                else
                {
                    // Non-XY views have no margins here, so a top title is simply placed half its
                    // own height below the top edge.
                    fPosition = m_title.m_rectTextMeasured.Height / 2;
                }
            }
            else if (m_title.m_enumAlign >= ChartTitleAlignment.BottomLeft && m_title.m_enumAlign <= ChartTitleAlignment.BottomRight)
            {
                if (isViewXY)
                {
                    if (((object)view) is ViewXY)
                    {
                        ViewXY viewXY = ((object)view) as ViewXY;
                        // Move the bottom attach point up by the axis heights for the title position
                        if (viewXY.m_listXAxes != null)
                        {
                            foreach (AxisX axisX in viewXY.m_listXAxes ?? EmptyList<AxisX>.Value)
                            {
                                // Mirrors the top case for the first visible X axis at 100
                                // percent, counting Far or Center ticks and Far or Center labels.
                                if (axisX.m_bVisible && axisX.m_dPositionInPercents == 100)
                                {
                                    RectangleRD textSize = m_measureString("MM", axisX.m_labelsFont);
                                    int fontHeight = (int)textSize.Height;

                                    // If axisX on the bottom of the the chart move the bottom title position up by the axis height
                                    axisHeight += (int)axisX.m_dAxisThickness;

                                    if (axisX.m_majorTickStyle.m_bVisible && axisX.m_majorTickStyle.m_enumAlignment == Alignment.Far)
                                        axisHeight += axisX.m_majorTickStyle.m_iLineLength;
                                    else if (axisX.m_majorTickStyle.m_bVisible && axisX.m_majorTickStyle.m_enumAlignment == Alignment.Center)
                                        axisHeight += axisX.m_majorTickStyle.m_iLineLength;

                                    offset = axisHeight;

                                    if (axisX.m_enumLabelsPos == Alignment.Far)
                                    {
                                        axisHeight += (int)axisX.m_dLabelTickGap + fontHeight;
                                    }
                                    else if (axisX.m_enumLabelsPos == Alignment.Center && axisX.m_iLabelsDimensionsOnAxis / 2 > offset)
                                        axisHeight += fontHeight / 2 - (int)offset;

                                    break;
                                }
                            }
                        }

                        // A visible legend box with a position value from 5 to 7 puts the title at
                        // m_fAxisTitleSize / 2 above the bottom edge. Otherwise it goes to clientH
                        // - fBottomYPos / 2 + axisHeight; for example 600 - 80 / 2 + 24 gives 584.
                        if (viewXY.m_listLegendBoxes != null && 0 < viewXY.m_listLegendBoxes.Count)
                        {
                            bool isJustified = false;

                            // Check if a LegendBox is positioned on bottom.
                            if (viewXY.m_listLegendBoxes != null)
                            {
                                foreach (LegendBoxXY legend in viewXY.m_listLegendBoxes ?? EmptyList<LegendBoxXY>.Value)
                                {
                                    if (legend.m_bVisible && 5 <= (int)legend.m_position && (int)legend.m_position <= 7)
                                    {
                                        fPosition = m_iClientSizeH - (m_title.m_fAxisTitleSize / 2);
                                        isJustified = true;
                                        break;
                                    }
                                }
                            }

                            // If not justify with axis x.
                            if (!isJustified)
                            {
                                fPosition = m_iClientSizeH - fBottomYPos / 2 + axisHeight;
                            }
                        }
                        else
                            fPosition = m_iClientSizeH - fBottomYPos / 2 + axisHeight;
                    }
                    else
                        fPosition = m_iClientSizeH - fBottomYPos / 2 + axisHeight;
                }
                else
                {
                    fPosition = m_iClientSizeH - m_title.m_rectTextMeasured.Height / 2;
                }
            }
            else
            {
                // The left-centre and right-centre alignments use the vertical middle of the
                // client area.
                fPosition = m_iClientSizeH / 2f;
            }

            float fTotalX = 0;
            float fTotalY = 0;
            float borderWidth = 0;
            ElvaRo.WPF.BindableCharting.BorderType borderType;
            borderType = m_title.m_border.m_style;
            // The border width counts only when a border is drawn. Top alignments always add it to
            // Y, and an Outer border adds it once more while also moving X inward.
            if (borderType != ElvaRo.WPF.BindableCharting.BorderType.None)
            {
                borderWidth = (float)m_title.m_border.m_dWidth;
            }


            // Left alignments anchor at the left edge or left margin with Far text alignment.
            // Centre alignments anchor at half the width with Center alignment, and right ones at
            // the width or the width minus the right margin with Near alignment. For example,
            // TopCenter with width 800, zero offset, fPosition 6 and a 2 px Outer border gives
            // (400, 10).
            switch (m_title.m_enumAlign)
            {
                case ChartTitleAlignment.TopLeft:
                    fTotalX = m_title.m_offset.m_iX + (borderType == BorderType.Outer ? borderWidth : 0);
                    fTotalY = fPosition + borderWidth + m_title.m_offset.m_iY + (borderType == BorderType.Outer ? borderWidth : 0);
                    position.TextHorizAlign = Alignment.Far;

                    break;
                case ChartTitleAlignment.BottomLeft:
                    fTotalX = m_title.m_offset.m_iX + (borderType == BorderType.Outer ? borderWidth : 0);
                    fTotalY = fPosition + m_title.m_offset.m_iY - (borderType == BorderType.Outer ? borderWidth : 0);
                    position.TextHorizAlign = Alignment.Far;

                    break;
                case ChartTitleAlignment.TopLeftMargin:
                    fTotalX = fLeftXPos + m_title.m_offset.m_iX + (borderType == BorderType.Outer ? borderWidth : 0);
                    fTotalY = fPosition + borderWidth + m_title.m_offset.m_iY + (borderType == BorderType.Outer ? borderWidth : 0);
                    position.TextHorizAlign = Alignment.Far;
                    break;
                case ChartTitleAlignment.BottomLeftMargin:
                    fTotalX = fLeftXPos + m_title.m_offset.m_iX + (borderType == BorderType.Outer ? borderWidth : 0);
                    fTotalY = fPosition + m_title.m_offset.m_iY - (borderType == BorderType.Outer ? borderWidth : 0);
                    position.TextHorizAlign = Alignment.Far;
                    break;
                case ChartTitleAlignment.TopCenter:
                    fTotalX = m_iClientSizeW / 2f + m_title.m_offset.m_iX;
                    fTotalY = fPosition + borderWidth + m_title.m_offset.m_iY + (borderType == BorderType.Outer ? borderWidth : 0);
                    position.TextHorizAlign = Alignment.Center;
                    break;
                case ChartTitleAlignment.BottomCenter:
                    fTotalX = m_iClientSizeW / 2f + m_title.m_offset.m_iX;
                    fTotalY = fPosition + m_title.m_offset.m_iY - (borderType == BorderType.Outer ? borderWidth : 0);
                    position.TextHorizAlign = Alignment.Center;
                    break;
                case ChartTitleAlignment.TopRightMargin:
                    fTotalX = m_iClientSizeW - fRightXPos + m_title.m_offset.m_iX - (borderType == BorderType.Outer ? borderWidth : 0);
                    fTotalY = fPosition + borderWidth + m_title.m_offset.m_iY + (borderType == BorderType.Outer ? borderWidth : 0);
                    position.TextHorizAlign = Alignment.Near;
                    break;
                case ChartTitleAlignment.BottomRightMargin:
                    fTotalX = m_iClientSizeW - fRightXPos + m_title.m_offset.m_iX - (borderType == BorderType.Outer ? borderWidth : 0);
                    fTotalY = fPosition + m_title.m_offset.m_iY - (borderType == BorderType.Outer ? borderWidth : 0);
                    position.TextHorizAlign = Alignment.Near;
                    break;
                case ChartTitleAlignment.TopRight:
                    fTotalX = m_iClientSizeW + m_title.m_offset.m_iX - (borderType == BorderType.Outer ? borderWidth : 0);
                    fTotalY = fPosition + borderWidth + m_title.m_offset.m_iY + (borderType == BorderType.Outer ? borderWidth : 0);
                    position.TextHorizAlign = Alignment.Near;
                    break;
                case ChartTitleAlignment.BottomRight:
                    fTotalX = m_iClientSizeW + m_title.m_offset.m_iX - (borderType == BorderType.Outer ? borderWidth : 0);
                    fTotalY = fPosition + m_title.m_offset.m_iY - (borderType == BorderType.Outer ? borderWidth : 0);
                    position.TextHorizAlign = Alignment.Near;
                    break;
                case ChartTitleAlignment.LeftCenter:
                    fTotalX = m_title.m_offset.m_iX + (borderType == BorderType.Outer ? borderWidth : 0);
                    fTotalY = fPosition + m_title.m_offset.m_iY;
                    position.TextHorizAlign = Alignment.Far;
                    break;
                case ChartTitleAlignment.RightCenter:
                    fTotalX = m_iClientSizeW + m_title.m_offset.m_iX - (borderType == BorderType.Outer ? borderWidth : 0);
                    fTotalY = fPosition + m_title.m_offset.m_iY;
                    position.TextHorizAlign = Alignment.Near;
                    break;
            }

            // Y is clamped to the range titleHeight to clientH - titleHeight. With a title height
            // of 20 and client height 600, Y = 6 becomes 10 and Y = 595 becomes 590.
            if (fTotalY < titleHeight)
                fTotalY = titleHeight;
            if (m_iClientSizeH - titleHeight < fTotalY)
                fTotalY = m_iClientSizeH - titleHeight;

            // Coordinates are truncated to whole pixels, not rounded.
            position.Location.X = (int)fTotalX;
            position.Location.Y = (int)fTotalY;

            return position;
        }

        void DebugPlace()
        {
        }

        #endregion

        #region Private member functions

        /// <summary>
        /// Because of the Conditional attribute, calls to this method are removed from compiled
        /// code unless DEBUG_LOG_PIX_ALIGN_OPERATIONS is defined.
        /// </summary>
        [Conditional("DEBUG_LOG_PIX_ALIGN_OPERATIONS")]
        void PixAlignLog(string message)
        {
        }

        #endregion

        #region dependency properties

        /// <summary>
        /// The theme is applied only when it differs from the stored one. The chart then reports a
        /// property change on itself through ChildPropertyChanged.
        /// </summary>
        internal static void ColorThemeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LightningChart chart = d as LightningChart;
            ColorTheme colorTheme = (ColorTheme)e.NewValue;
            if (chart.m_colorTheme != colorTheme)
            {
                chart.m_colorTheme = colorTheme;
                chart.SetTheme(colorTheme);
                chart.ChildPropertyChanged(chart, chart, 1024u, "");
            }
        }

        /// <summary>
        /// Only the stored name changes; the chart is not invalidated.
        /// </summary>
        internal static void ChartNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
                return;
            LightningChart chart = d as LightningChart;
            chart.m_strChartName = (string)e.NewValue;
        }

        // The callbacks of the ActiveView, Options, ChartRenderOptions, OutputStream and EffectAnimator properties (GCF.LanneRen
        // registers them): each hands the new value to the chart's setter for it (SetActiveView,
        // SetChartOptions, SetChartRenderOptions, SetOutputSream), which nothing else calls.
        internal static void ActiveViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
                return;
            LightningChart chart = d as LightningChart;
            chart.SetActiveView((ActiveView)e.NewValue);
        }

        internal static void OptionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
                return;
            LightningChart chart = d as LightningChart;
            chart.SetChartOptions((ChartOptions)e.NewValue);
        }

        internal static void ChartRenderOptionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
                return;
            LightningChart chart = d as LightningChart;
            chart.SetChartRenderOptions((Views.RenderOptionsCommon)e.NewValue);
        }

        /// <summary>
        /// Unlike its neighbours, this callback has no equality check, so every change reaches
        /// SetOutputSream.
        /// </summary>
        internal static void OutputStreamChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LightningChart chart = d as LightningChart;
            chart.SetOutputSream((System.IO.Stream)e.NewValue);
        }

        /// <summary>
        /// The given timer takes over the effect ticks (blinking colours) from the chart's own effect timer; null brings
        /// back a timer of the chart's own.
        /// </summary>
        internal static void EffectAnimatorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
                return;
            LightningChart chart = d as LightningChart;
            DispatcherTimer timer = (DispatcherTimer)e.NewValue;
            // The current timer is released together with its tick handler before the new one is
            // taken, so the handler is never attached to two timers. The given timer is then
            // subscribed and started here.
            chart.ReleaseTimer(ref chart.m_effectControllerTimer, chart.m_effectControllerTimer_Tick);
            if (timer == null)
            {
                chart.CreateEffectControllerTimer();
                return;
            }
            chart.m_effectControllerTimer = timer;
            timer.Tick += chart.m_effectControllerTimer_Tick;
            timer.Start();
        }

        internal static void BackgroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
                return;
            LightningChart chart = d as LightningChart;
            chart.m_backgroundBrush = (System.Windows.Media.Brush)e.NewValue;
            // The brush is kept in m_backgroundBrush even when no canvas exists yet; it is applied
            // to the canvas only if one is present.
            if (chart.m_canvas != null)
                chart.m_canvas.Background = chart.m_backgroundBrush;
        }

        /// <summary>
        /// Runs only when the collection instance changes. The old collection loses its owner and
        /// stops listening for collection changes. The new one gets the chart as owner, starts
        /// listening and passes the chart to each scroll bar's SetSubNodeOwners. The chart is then
        /// invalidated.
        /// </summary>
        static void HorizontalScrollBarsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = d as LightningChart;
            var newCollection = e.NewValue as HorizontalScrollBarCollection;
            var oldCollection = e.OldValue as HorizontalScrollBarCollection;

            if (!ReferenceEquals(oldCollection, newCollection))
            {
                chart.m_listHorizontalScrollBars = newCollection;

                if (oldCollection != null)
                {
                    oldCollection.m_ownerWeakReference.Target = null;
                    oldCollection.UnsubscribeFromCollectionChanged();
                }

                if (newCollection != null)
                {
                    newCollection.m_ownerWeakReference.Target = chart;
                    newCollection.SubscribeToCollectionChanged();
                    foreach (var axis in newCollection)
                        axis.SetSubNodeOwners(chart);
                }

                chart.InvalidateChart(chart);
            }
        }

        /// <summary>
        /// Same detach, attach and invalidate sequence as for the horizontal scroll bars, applied
        /// to the vertical collection.
        /// </summary>
        static void VerticalScrollBarsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = d as LightningChart;
            var newCollection = e.NewValue as VerticalScrollBarCollection;
            var oldCollection = e.OldValue as VerticalScrollBarCollection;

            if (!ReferenceEquals(oldCollection, newCollection))
            {
                chart.m_listVerticalScrollBars = newCollection;

                if (oldCollection != null)
                {
                    oldCollection.m_ownerWeakReference.Target = null;
                    oldCollection.UnsubscribeFromCollectionChanged();
                }

                if (newCollection != null)
                {
                    newCollection.m_ownerWeakReference.Target = chart;
                    newCollection.SubscribeToCollectionChanged();
                    foreach (var axis in newCollection)
                        axis.SetSubNodeOwners(chart);
                }

                chart.InvalidateChart(chart);
            }
        }

        /// <summary>
        /// A non-null manager is stored and the chart is added to it. A null value removes the
        /// chart from the currently stored manager and then clears the field.
        /// </summary>
        internal static void ChartManagerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
                return;
            LightningChart chart = d as LightningChart;
            ChartManager.ChartManager chartManager = (ChartManager.ChartManager)e.NewValue;
            if (chartManager != null)
            {
                chart.m_chartManager = chartManager;
                if (chart.m_chartManager != null)
                    chart.m_chartManager.AddChart(chart);
            }
            else
            {
                if (chart.m_chartManager != null)
                    chart.m_chartManager.RemoveChart(chart);
                chart.m_chartManager = null;
            }
        }

        /// <summary>
        /// Assigning the same non-null Fill instance again is ignored; a null value is still passed
        /// on to SetChartBackground.
        /// </summary>
        internal static void ChartBackgroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
                return;
            LightningChart chart = d as LightningChart;
            Fill chartBackground = (Fill)e.NewValue;
            if (chart.m_fillBackground == chartBackground && chartBackground != null)
                return;
            chart.SetChartBackground(chartBackground);
            chart.InvalidateChart(chart);
        }

        /// <summary>
        /// A new title is applied. For a ViewXY chart the axes draw data is also freed, so the axes
        /// are drawn again along with the new title.
        /// </summary>
        internal static void TitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
                return;
            LightningChart chart = d as LightningChart;
            ChartTitle title = (ChartTitle)e.NewValue;
            if (chart.m_title == title && title != null)
                return;

            chart.SetTitle(title);
            if (chart.m_chartType == ChartType.ViewXY)
                chart.FreeAxesDrawData();
            chart.InvalidateChart(chart);
        }

        /// <summary>
        /// Both values are cast with as, so a value of another type counts as null; the view is
        /// replaced only when the instances differ.
        /// </summary>
        internal static void View3DChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = d as LightningChart;
            var oldView = e.OldValue as ElvaRo.WPF.BindableCharting.Views.View3D.View3D;
            var newView = e.NewValue as ElvaRo.WPF.BindableCharting.Views.View3D.View3D;

            if (newView == oldView)
                return;

            chart.SetView3D(newView);
            chart.InvalidateChart(chart);
        }

        /// <summary>
        /// Event delegate that Microsoft .NET will call when ViewXY property has changed.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        internal static void ViewXYChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Same instance comparison as the 3D view, followed by SetViewXY and a redraw.
            var chart = d as LightningChart;
            var oldView = e.OldValue as ElvaRo.WPF.BindableCharting.Views.ViewXY.ViewXY;
            var newView = e.NewValue as ElvaRo.WPF.BindableCharting.Views.ViewXY.ViewXY;

            if (newView == oldView)
                return;

            chart.SetViewXY(newView);
            chart.InvalidateChart(chart);
        }


        /// <summary>
        /// Same instance comparison, followed by SetViewPolar and a redraw.
        /// </summary>
        internal static void ViewPolarChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = d as LightningChart;
            var oldView = e.OldValue as ElvaRo.WPF.BindableCharting.Views.ViewPolar.ViewPolar;
            var newView = e.NewValue as ElvaRo.WPF.BindableCharting.Views.ViewPolar.ViewPolar;

            if (newView == oldView)
                return;

            chart.SetViewPolar(newView);
            chart.InvalidateChart(chart);
        }

        /// <summary>
        /// Event delegate that Microsoft .NET will call when ViewSmith property has changed.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        internal static void ViewSmithChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Setting the same non-null Smith view instance that the chart already holds is
            // ignored.
            if (e.NewValue == e.OldValue)
                return;
            LightningChart chart = d as LightningChart;
            ViewSmith viewSmith = (ViewSmith)e.NewValue;
            if (chart.m_viewSmith == viewSmith && viewSmith != null)
                return;
            chart.SetViewSmith(viewSmith);
            chart.InvalidateChart(chart);
        }

        /// <summary>
        /// Setting the same non-null pie view instance that the chart already holds is ignored; any
        /// other value is applied and the chart redrawn.
        /// </summary>
        internal static void ViewPie3DChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
                return;
            LightningChart chart = d as LightningChart;
            ElvaRo.WPF.BindableCharting.Views.ViewPie3D.ViewPie3D viewPie3D = (ElvaRo.WPF.BindableCharting.Views.ViewPie3D.ViewPie3D)e.NewValue;
            if (chart.m_viewPie3D == viewPie3D && viewPie3D != null)
                return;
            chart.SetViewPie3D(viewPie3D);
            chart.InvalidateChart(chart);
        }

        #endregion

    }
}
