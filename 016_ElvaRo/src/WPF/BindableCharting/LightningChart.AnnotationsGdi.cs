/*
 * Renders XY annotations, band titles and the X-axis major grid through the GDI renderer m_rdGDI.
 * For each annotation, DrawAnnotationGDI fixes up owners and axes, rebuilds the draw data for one
 * sweep page and works out the clip rectangles. It then paints the layers in a fixed order
 * (shadow, arrow, fill, border, text) so that later layers cover earlier ones. The helpers share
 * the renderer's clip rectangle and stencil state: every ApplyStencil is matched by a
 * DisableStencil, and the caller's clip rectangle is saved and put back before returning. Band
 * titles are queued as one text batch with their shadows and drawn under a clip chosen by the
 * band's binding.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Text;
using System.Runtime;
using System.Security.Permissions;
using System.Timers;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Forms;
using SharpDX;
using SharpDX.Direct3D11;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingEngines.Gdi;
using ElvaRo.WPF.BindableCharting.Annotations;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region Designer Render

        #region Methods

        /// <summary>
        /// Returns RectangleRD.Empty when the annotation is outside the graph for this sweep page;
        /// otherwise it returns rectClip unchanged after drawing.
        /// </summary>
        private RectangleRD DrawAnnotationGDI(
            double xAxisMin, double xAxisMax, int sweepPageIndex, int sweepPageCount,
            RectangleRD rectClip, AnnotationXY annotation, AxisRange ar = null)
        {
            // The owner chain is repaired before any axis or style field is read, and the text
            // style is re-parented to this annotation on each call.
            if (!annotation.OwnerAndChartValid(m_viewXY)) { annotation.SetSubNodeOwners(m_viewXY); }
            if (annotation.m_textStyle != null) { annotation.m_textStyle.SetSubNodeOwners(annotation); }
            // Axis references are resolved lazily from the stored assignment indexes whenever they
            // are null.
            if (annotation.m_axisX == null) { annotation.SetXAxisIndex(annotation.m_iAssignXAxisIndex); }
            if (annotation.m_axisY == null) { annotation.SetYAxisIndex(annotation.m_iAssignYAxisIndex); }
            // This early exit comes before the clip or stencil is touched, so nothing has to be
            // restored on this path.
            if (!annotation.IsInsideGraph(sweepPageIndex, sweepPageCount, ar)) { return RectangleRD.Empty; }

            // When an AxisRange is supplied, its Minimum and Maximum replace xAxisMin and
            // xAxisMax; AxisValuesBoundaries sizing instead rebuilds from the range object itself.
            if (ar != null)
            {
                if (annotation.m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
                { annotation.RebuildDrawData(ar, sweepPageIndex, true); }
                else
                { annotation.RebuildDrawDataGDI(ar.Minimum, ar.Maximum, sweepPageIndex); }
            }
            else
            {
                annotation.RebuildDrawDataGDI(xAxisMin, xAxisMax, sweepPageIndex);
            }
            annotation.m_aIsDrawDataDirty[sweepPageIndex] = true;

            AxisX ax = null;     // AxisX spacing index
            Boolean bClipOnX = false;   // Clip border anntoation by X
            XAxisScrollMode eScrolling = XAxisScrollMode.None;
            if (annotation.m_axisX != null)
            {
                ax = annotation.m_axisX;
                eScrolling = ax.m_enumScrollMode;
                // Scale-break clipping applies only on sweep page 0, on a non-scrolling X axis
                // with overlapping enabled scale breaks, and only when the annotation has
                // m_bClipOnScaleBreak set.
                bClipOnX = ax.HasOverlappingEnabledScaleBreaks(sweepPageIndex) &&
                           annotation.m_bClipOnScaleBreak &&
                           (sweepPageIndex == 0) &&
                           annotation.m_axisX.m_enumScrollMode == XAxisScrollMode.None;
            }

            // Both clip rectangles start as the whole client area and stay that way unless a
            // branch below narrows them.
            RectangleRD rectClipVisible = new RectangleRD(0f, 0f, m_iClientSizeW, m_iClientSizeH);
            RectangleRD rectClipOver = rectClipVisible;

            DrawData ddClear = null;
            // The shortcut path needs an X axis in None or Scrolling mode, no scale-break clipping
            // and m_bLimitInsideGraphMargins; it takes the axis's page-0 clip and leaves ddClear
            // null. Every other case calls PrepareAnnotationXYClipping, which may change both
            // rectangles by ref and may return draw data to subtract from later stencils.
            if (ax != null)
            {
                if (  eScrolling == XAxisScrollMode.None
                    || eScrolling == XAxisScrollMode.Scrolling)
                {
                    if (!bClipOnX && annotation.m_bLimitInsideGraphMargins) { rectClipVisible = ax.m_rectClipSweepPage0; rectClipOver = rectClipVisible; }
                    else
                    {
                        ddClear = PrepareAnnotationXYClipping(
                            sweepPageIndex, sweepPageCount, annotation, ar,
                            bClipOnX, ref rectClipVisible, ref rectClipOver, false);
                    }
                }
                else
                {
                    ddClear = PrepareAnnotationXYClipping(
                        sweepPageIndex, sweepPageCount, annotation, ar,
                        bClipOnX, ref rectClipVisible, ref rectClipOver, false);
                }
            }
            else
            {
                ddClear = PrepareAnnotationXYClipping(
                    sweepPageIndex, sweepPageCount, annotation, ar,
                    bClipOnX, ref rectClipVisible, ref rectClipOver, false);
            }

            PointFloat pnLocatCoord;
            SizeFloat SizeFill;
            PointFloat pnTextLoc;
            PointFloat pnTextAnchor;
            // The caller's clip is saved here and restored just before returning, whichever
            // drawing branches run.
            RectangleRD rectClipPrev = m_rdGDI.GetClipRect();
            // Sweep page 0 reads the *0 render fields; any other page index reads the *1 fields.
            if (sweepPageIndex == 0)
            {
                pnLocatCoord = annotation.m_pnRenderLocationCoord0.ToChartType();
                SizeFill = annotation.m_renderFillSize0.ToChartType();
                pnTextLoc = annotation.m_pnTextLocation0.ToChartType();
                pnTextAnchor = annotation.m_pnTextAnchor0.ToChartType();
            }
            else
            {
                pnLocatCoord = annotation.m_pnRenderLocationCoord1.ToChartType();
                SizeFill = annotation.m_renderFillSize1.ToChartType();
                pnTextLoc = annotation.m_pnTextLocation1.ToChartType();
                pnTextAnchor = annotation.m_pnTextAnchor1.ToChartType();
            }

            // A shadow is drawn only for non-arrow styles that have a shadow stencil.
            if (annotation.m_style != AnnotationStyle.Arrow)
            {
                if (annotation.m_shadow.m_bVisible && annotation.m_ddGDIShadowFillStencil != null)
                {
                    // The shadow rectangle is centred on the render location and shifted by the
                    // shadow offset: a location of (100,50), a size of 40x20 and an offset of
                    // (3,3) give the rectangle (83,43,40,20).
                    RectangleRD rectShadow = new RectangleRD(
                        pnLocatCoord.X - SizeFill.Width / 2f + annotation.m_shadow.m_offset.m_iX,
                        pnLocatCoord.Y - SizeFill.Height / 2f + annotation.m_shadow.m_offset.m_iY,
                        SizeFill.Width, SizeFill.Height);
                    // The stencil is the shadow shape minus ddClear. The solid shadow fill is then
                    // rotated by the annotation angle about m_pnRenderFillAnchor and drawn with no
                    // border.
                    m_rdGDI.SetClipRect(rectClipVisible);
                    m_rdGDI.ClearStencil();
                    AddDrawDataToStencilGDI(annotation.m_ddGDIShadowFillStencil);
                    m_rdGDI.ClearDataFromStencil(ddClear);
                    m_rdGDI.ApplyStencil();
                    Fill fShadow = new Fill(null);
                    fShadow.m_color = annotation.m_shadow.m_color;
                    fShadow.m_enumGradientFillType = GradientFill.Solid;

                    DrawRectFillRotatedBorderedGDI(rectShadow,
                        annotation.m_pnRenderFillAnchor, fShadow,
                        false, RectangleRD.Empty,
                        annotation.m_dAngle, BorderType.None, 0f,
                        ColorRD.Transparent, ColorRD.Transparent);
                    m_rdGDI.DisableStencil();
                    // The temporary shadow Fill is created per call and disposed here.
                    fShadow.Dispose();
                }
            }

            // Arrow lines and tips use rectClipOver, which can differ from rectClipVisible after
            // PrepareAnnotationXYClipping.
            if (annotation.m_ddGDIArrowLineDrawData != null)
            {
                m_rdGDI.SetClipRect(rectClipOver);
                // For filled styles the stencil is the chart area (or the whole area) with the
                // annotation's own fill shape and ddClear cleared out, so the line is masked where
                // the fill is painted.
                if (annotation.IsFilledStyle()
                    && annotation.m_ddGDIFillStencil != null)
                {
                    m_rdGDI.ClearStencil(m_colorStencilClear);

                    if (annotation.m_bLimitInsideGraphMargins)
                    { m_rdGDI.DrawDataAsStencil(m_ddFillChartStencilGDI); }
                    else
                    { m_rdGDI.DrawDataAsStencil(m_ddFillWholeAreaGDI); }

                    m_rdGDI.ClearDataFromStencil(annotation.m_ddGDIFillStencil);
                    m_rdGDI.ClearDataFromStencil(ddClear);
                    m_rdGDI.ApplyStencil();
                }
                else
                {
                    // Otherwise a stencil is applied only when ddClear exists.
                    ApplyStencilOnAnnotationGDI(annotation, ddClear);
                }
                m_rdGDI.DrawWithDrawData(annotation.m_ddGDIArrowLineDrawData);
                if (annotation.m_ddGDIArrowBeginTip != null)
                    m_rdGDI.DrawWithDrawData(annotation.m_ddGDIArrowBeginTip);
                if (annotation.m_ddGDIArrowEndTip != null)
                    m_rdGDI.DrawWithDrawData(annotation.m_ddGDIArrowEndTip);
                // The disable condition covers both branches above: the filled branch applied a
                // stencil when the fill stencil existed, and the other branch applied one when
                // ddClear existed.
                DisableAnnotationStencilGDI(annotation.m_ddGDIFillStencil, ddClear);
            }
            // Fill, border and text all draw within the visible clip.
            m_rdGDI.SetClipRect(rectClipVisible);
            // Under scale-break clipping, the body is drawn only when the annotation's location
            // lies inside the X range.
            if (!bClipOnX || annotation.m_bLocationInsideXRange)
            {
                // A fill needs a fill stencil, a fill style other than None and a filled
                // annotation style.
                if (annotation.m_ddGDIFillStencil != null &&
                        annotation.m_fill.m_enumStyle != RectFillStyle.None && annotation.IsFilledStyle())
                {

                    m_rdGDI.ClearStencil();
                    AddDrawDataToStencilGDI(annotation.m_ddGDIFillStencil);
                    m_rdGDI.ClearDataFromStencil(ddClear);
                    m_rdGDI.ApplyStencil();
                    // This uses the same centring as the shadow rectangle, without the offset.
                    RectangleRD rectFill = new RectangleRD(pnLocatCoord.X - SizeFill.Width / 2f, pnLocatCoord.Y - SizeFill.Height / 2f, SizeFill.Width, SizeFill.Height);

                    DrawRectFillRotatedBorderedGDI(rectFill,
                        annotation.m_pnRenderFillAnchor, annotation.m_fill,
                        false, rectClipVisible,
                        annotation.m_dAngle, BorderType.None, 0f, ColorRD.Transparent, ColorRD.Transparent);
                    m_rdGDI.DisableStencil();
                }
                
                // Arrow-style annotations never get a rectangular border.
                if (annotation.m_bBorderVisible && 
                    annotation.m_style != AnnotationStyle.Arrow && 
                    annotation.m_ddGDIBorder != null)
                {
                    DrawAnnotationBorderGDI(sweepPageIndex, annotation, annotation.m_ddGDIBorder, ddClear);
                }

                // A stencil wraps the text only when ddClear exists; the returned flag says
                // whether it must be disabled afterwards.
                if (annotation.m_textStyle.m_bVisible)
                {
                    bool bStencilting = ApplyStencilOnAnnotationGDI(annotation, ddClear);
                    DrawAnnotationTitleAndShadowGDI(annotation, pnTextLoc, pnTextAnchor);
                    if (bStencilting)
                    {
                        m_rdGDI.DisableStencil();
                    }
                }
            }
            // The measured text rectangle is reset after use; MeasureAnnotation fills it again on
            // the next text draw.
            annotation.m_rectTextMeasured = RectangleRD.Empty;

            // ddClear is owned by this method and is disposed once all layers that subtract it
            // have been drawn.
            if (ddClear != null)
            {
                ddClear.Dispose();
            }
            m_rdGDI.SetClipRect(rectClipPrev);
            return rectClip;
        }
        /// <summary>
        /// Opaque borders (alpha 255) are drawn straight from their draw data, using a stencil only
        /// to subtract ddCleared. Translucent borders are first turned into a stencil, and the
        /// page's border rectangle is then filled through it, so each pixel in the border shape
        /// receives the colour once.
        /// </summary>
        private void DrawAnnotationBorderGDI(int sweepPageIndex, AnnotationXY annotation, DrawDataGdi ddBorder, DrawData ddCleared)
        {
            if (annotation.m_lineStyleBorder.m_color.A == 255)
            {
                if (ddCleared != null)
                {
                    m_rdGDI.ClearStencil(m_colorStencilClear);
                    m_rdGDI.DrawDataAsStencil(ddBorder);
                    m_rdGDI.ClearDataFromStencil(ddCleared);
                    m_rdGDI.ApplyStencil();
                }
                m_rdGDI.DrawWithDrawData(ddBorder, true);
                if (ddCleared != null)
                {
                    m_rdGDI.DisableStencil();
                }
            }
            else
            {
                m_rdGDI.ClearStencil(m_colorStencilClear);
                m_rdGDI.DrawDataAsStencil(ddBorder);
                // ddCleared is subtracted only when present; the border-shape stencil is applied
                // in either case.
                if (ddCleared != null)
                {
                    m_rdGDI.ClearDataFromStencil(ddCleared);
                }
                m_rdGDI.ApplyStencil();
                RectangleRD rectBorder;
                if (sweepPageIndex == 0)
                {
                    rectBorder = annotation.m_rectBorder0;
                }
                else
                {
                    rectBorder = annotation.m_rectBorder1;
                }
                // m_fillBorder's colour is overwritten on every translucent draw to match the
                // border line colour.
                annotation.m_fillBorder.m_color = annotation.m_lineStyleBorder.m_color;

                // No rotation or anchor offset is applied here, because the border shape in the
                // stencil already carries the annotation's geometry.
                DrawRectFillRotatedBorderedGDI(rectBorder,
                    (new PointFloat(0.5f, 0.5f)).ToRenderingType(), annotation.m_fillBorder, false, RectangleRD.Empty,
                    0, BorderType.None, 0f, ColorRD.Transparent, ColorRD.Transparent);
                
                m_rdGDI.DisableStencil();
            }
        }

        /// <summary>
        /// The stencil is disabled when either source could have enabled it.
        /// </summary>
        private void DisableAnnotationStencilGDI(DrawData ddFillStencil, DrawData ddCleared)
        {
            if (ddFillStencil != null ||
                ddCleared != null)
            {
                m_rdGDI.DisableStencil();
            }
        }

        /// <summary>
        /// Returns true only when a stencil was applied; the caller must then call DisableStencil
        /// after drawing.
        /// </summary>
        private bool ApplyStencilOnAnnotationGDI(AnnotationXY annotation, DrawData ddCleared)
        {
            if (ddCleared != null)
            {
                m_rdGDI.ClearStencil(m_colorStencilClear);
                if (annotation.m_bLimitInsideGraphMargins)
                { m_rdGDI.DrawDataAsStencil(m_ddFillChartStencilGDI); }
                else
                { m_rdGDI.DrawDataAsStencil(m_ddFillWholeAreaGDI); }
                m_rdGDI.ClearDataFromStencil(ddCleared);
                m_rdGDI.ApplyStencil();
                return true;
            }
            return false;
        }

        /// <summary>
        /// The text location is truncated to whole pixels and used as the rotation centre. The row
        /// fields (m_iRowCount, m_sRowStrings, m_fRowWidths, m_fRowHeight) are read after
        /// MeasureAnnotation runs.
        /// </summary>
        private void DrawAnnotationTitleAndShadowGDI(AnnotationXY annotation, PointFloat pnTextLoc, PointFloat pnTextAnchor)
        {
            PointFloat pnCenter = new PointFloat(
                (int)(pnTextLoc.X),
                (int)(pnTextLoc.Y));
            SharedFont font = annotation.m_textStyle.m_font;
            
            annotation.MeasureAnnotation(true);
            PointFloat pnTL;
            BatchTextDrawItem batch;
            // Measure
            RectangleRD rectnf = annotation.m_rectTextMeasured;
            // This shift moves the anchored location to the block centre: for an 80x20 block with
            // anchor (0,0) it is (40,10), and for anchor (0.5,0.5) it is zero.
            PointFloat anchorCompensation = new PointFloat(rectnf.Width * (0.5f - pnTextAnchor.X), rectnf.Height * (0.5f - pnTextAnchor.Y));
            float x = pnCenter.X + MathRoutines.RoundToInt(anchorCompensation.X);
            float y = pnCenter.Y + MathRoutines.RoundToInt(anchorCompensation.Y);
            // limitLeft and limitRight are the block's horizontal edges and are used for Left and
            // Right multi-line alignment.
            float halfWidth = rectnf.Width / 2f;
            float limitLeft = x - halfWidth;
            float limitRight = x + halfWidth;
            PointFloat pnAnchor_RotatedTextAnchor = new PointFloat(0.5f, 0.5f);
            float dAngle = MathUtil.DegreesToRadians((float)(annotation.m_dAngle));
            RectangleRD rectRow = default(RectangleRD);

            // y2 starts at the top of the block, and the first row adds half a row height so that
            // y2 marks row centres. For y=100, a block height of 60 and a row height of 20, the
            // rows are centred at 80, 100 and 120.
            var y2 = y - rectnf.Height / 2f;

            // With zero rows nothing is drawn, not even a shadow.
            if (0 < annotation.m_iRowCount)
            {
                rectRow.Height = annotation.m_fRowHeight;
                TextShadow shadowText = annotation.m_textStyle.m_shadow;
                if (annotation.m_textStyle.m_shadow.m_style != TextShadowStyle.None)
                {
                    // The shadow pass runs over all rows before the text pass, so the text is
                    // painted on top.
                    for (int r = 0; r < annotation.m_iRowCount; r++)
                    {
                        string sRow = annotation.m_sRowStrings[r];
                        rectRow.Width = annotation.m_fRowWidths[r];

                        if (r == 0)
                        {
                            y2 += rectRow.Height / 2f;
                        }

                        float xR;
                        // With Left alignment each row's centre sits half its width right of
                        // limitLeft: a limitLeft of 60 and a row width of 30 give 75.
                        if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Left)
                        {
                            xR = limitLeft + rectRow.Width / 2f;
                        }
                        else if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Right)
                        {
                            xR = limitRight - rectRow.Width / 2f;
                        }
                        else
                        {
                            xR = x;
                        }

                        pnTL = new PointFloat(xR, y2);
                        y2 += rectRow.Height;

                        // Rows are rotated about pnCenter, the truncated text location, only when
                        // the angle is not a multiple of 360.
                        if (annotation.m_dAngle % 360 != 0)
                        {
                            AxisRoundBase.RotateAround(pnCenter, ref pnTL, dAngle);
                        }
                        // A drop shadow is a single copy of the row shifted by the shadow offset,
                        // drawn in the shadow colour.
                        if (annotation.m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
                        {
                            PointFloat pnTL2 = new PointFloat(pnTL.X + shadowText.m_offset.m_iX, pnTL.Y + shadowText.m_offset.m_iY);
                            // A fresh rectangle copy is used because the draw calls take it by
                            // ref.
                            RectangleRD rectRow2 = new RectangleRD(rectRow.Location, rectRow.Size);
                            // With layer grouping the row is queued in m_listBatchTexts instead of
                            // being drawn immediately.
                            if (annotation.m_bLayerGrouping)
                            {
                                batch = new BatchTextDrawItem(annotation, null, sRow, pnTL2.ToRenderingType(), font, annotation.m_textStyle.m_shadow.m_color, Alignment.Center.ToRenderingType(), Alignment.Center.ToRenderingType(), annotation.m_dAngle, ref rectRow2);
                                batch.m_pnAnchor = pnAnchor_RotatedTextAnchor.ToRenderingType();
                                annotation.m_listBatchTexts.Add(batch);
                            }
                            else
                            { m_rdGDI.DrawRotatedString(sRow, pnTL2.ToRenderingType(), pnAnchor_RotatedTextAnchor.ToRenderingType(), font, annotation.m_textStyle.m_shadow.m_color, annotation.m_dAngle, ref rectRow2); }

                        }
                        else if (annotation.m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
                        {
                            // These paired arrays list the eight neighbouring one-pixel offsets,
                            // so the row is stamped eight times in the contrast colour to form a
                            // halo.
                            int[] pnBlurY = { -1, 0, 1, 1, 1, 0, -1, -1 };
                            int[] pnBlurX = { 1, 1, 1, 0, -1, -1, -1, 0 };
                            for (int i = 0; i < 8; i++)
                            {
                                RectangleRD rectRowNew = new RectangleRD(rectRow.Location, rectRow.Size);
                                PointFloat pnTL2 = new PointFloat(pnTL.X + pnBlurX[i], pnTL.Y + pnBlurY[i]);
                                if (annotation.m_bLayerGrouping)
                                {
                                    batch = new BatchTextDrawItem(annotation, null, sRow, pnTL2.ToRenderingType(), font, annotation.m_textStyle.m_shadow.m_contrastColor, Alignment.Center.ToRenderingType(), Alignment.Center.ToRenderingType(), annotation.m_dAngle, ref rectRowNew);
                                    batch.m_pnAnchor = pnAnchor_RotatedTextAnchor.ToRenderingType();
                                    annotation.m_listBatchTexts.Add(batch);
                                }
                                else
                                {
                                    m_rdGDI.DrawRotatedString(sRow, pnTL2.ToRenderingType(), pnAnchor_RotatedTextAnchor.ToRenderingType(), font, annotation.m_textStyle.m_shadow.m_contrastColor, annotation.m_dAngle, ref rectRowNew);
                                }
                            }
                        }
                    }
                    // y2 is reset so the text pass starts from the same top edge as the shadow
                    // pass.
                    y2 = y - rectnf.Height / 2f;
                }

                for (int r = 0; r < annotation.m_iRowCount; r++)
                {
                    string sRow = annotation.m_sRowStrings[r];
                    rectRow.Width = annotation.m_fRowWidths[r];
                    if (r == 0)
                    {
                        y2 += rectRow.Height / 2f;
                    }

                    float xR;
                    if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Left)
                    {
                        xR = limitLeft + rectRow.Width / 2f;
                    }
                    else if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Right)
                    {
                        xR = limitRight - rectRow.Width / 2f;
                    }
                    else
                    {
                        xR = x;
                    }
                    pnTL = new PointFloat(xR, y2);
                    
                    y2 += rectRow.Height;
                    
                    // Whitespace-only rows still advance y2, keeping the spacing, but are not
                    // drawn or rotated.
                    if (!string.IsNullOrWhiteSpace(sRow))
                    {
                        if (annotation.m_dAngle % 360 != 0)
                        {
                            AxisRoundBase.RotateAround(pnCenter, ref pnTL, dAngle);
                        }

                        if (annotation.m_bLayerGrouping)
                        {
                            batch = new BatchTextDrawItem(annotation, null, sRow, pnTL.ToRenderingType(), font, annotation.m_textStyle.m_color, Alignment.Center.ToRenderingType(), Alignment.Center.ToRenderingType(), annotation.m_dAngle, ref rectRow);
                            batch.m_pnAnchor = pnAnchor_RotatedTextAnchor.ToRenderingType();
                            annotation.m_listBatchTexts.Add(batch);

                        }
                        else
                        { m_rdGDI.DrawRotatedString(sRow, pnTL.ToRenderingType(), pnAnchor_RotatedTextAnchor.ToRenderingType(), font, annotation.m_textStyle.m_color, annotation.m_dAngle, ref rectRow); }
                    }
                }
            }
        }

        /// <summary>
        /// The reference rectangle is the widest page-0 border rectangle for an X-bound band, or
        /// m_rectDrawWhenBindToYAxis otherwise; with no rectangles it stays GDIRectFEmpty.
        /// </summary>
        private void DrawBandTitleGDI(Band band, RectangleRD rectClipSweepPage)
        {
            int iLoc_x = 0;
            int iLoc_y = 0;
            Alignment eAlignHoriz;
            Alignment eAlignVert;
            PointFloat pnLocRounded;
            RectangleRD rectBandReference = this.GDIRectFEmpty;
            if (band.m_enumBinding == AxisBinding.XAxis)
            {
                foreach (RectangleRD rectBorder in band.m_rectBorderPage0)
                {
                    if (rectBandReference.Width < rectBorder.Width)
                    { rectBandReference = rectBorder; }
                }
            }
            else
            { rectBandReference = band.m_rectDrawWhenBindToYAxis; }

            // Left alignment places the point one pixel inside the left border and uses Far
            // alignment, so the text extends into the band: X=100 with a border width of 2 gives
            // 103.
            if (band.m_title.m_enumHorizAlign == AlignmentHorizontal.Left)
            {
                iLoc_x = MathRoutines.RoundToInt(rectBandReference.X + band.m_dBorderWidth) + 1;
                eAlignHoriz = Alignment.Far;
            }
            else if (band.m_title.m_enumHorizAlign == AlignmentHorizontal.Center)
            {
                iLoc_x = MathRoutines.RoundToInt(rectBandReference.X + rectBandReference.Width / 2f);
                eAlignHoriz = Alignment.Center;
            }
            else
            {
                // Right alignment mirrors this: X=100, a width of 200 and a border of 2 give 297,
                // with Near alignment.
                iLoc_x = MathRoutines.RoundToInt(rectBandReference.X + rectBandReference.Width - band.m_dBorderWidth) - 1;
                eAlignHoriz = Alignment.Near;
            }

            if (band.m_title.m_enumVertAlign == AlignmentVertical.Top)
            {
                iLoc_y = MathRoutines.RoundToInt(rectBandReference.Y + band.m_dBorderWidth) + 1;
                eAlignVert = Alignment.Far;
            }
            else if (band.m_title.m_enumVertAlign == AlignmentVertical.Center)
            {
                iLoc_y = MathRoutines.RoundToInt(rectBandReference.Y + rectBandReference.Height / 2f);
                eAlignVert = Alignment.Center;
            }
            else
            {
                iLoc_y = MathRoutines.RoundToInt(rectBandReference.Y + rectBandReference.Height - band.m_dBorderWidth) - 1;
                eAlignVert = Alignment.Near;
            }
            // The title's offset is added after the alignment position has been chosen.
            iLoc_x += band.m_title.m_offset.m_iX;
            iLoc_y += band.m_title.m_offset.m_iY;
            pnLocRounded = new PointFloat(iLoc_x, iLoc_y);

            // A title dragged by the user takes its location from
            // CalculateDraggedTitleLocationGDI, which may also change both alignments.
            if (band.m_title.m_bDraggedByUser)
            {
                pnLocRounded = CalculateDraggedTitleLocationGDI(band.m_title, ref eAlignVert, ref eAlignHoriz);
            }
            // The title is drawn at 90% of its font size; a 10-point font becomes 9-point.
            SharedFont fontTitle = new SharedFont(band.m_title.m_font, band.m_title.m_font.Size * 0.9f);

            List<BatchTextDrawItem> arrTextBatch = new List<BatchTextDrawItem>();

            // m_rectTextMeasured temporarily holds the measurement at the reduced font for
            // building the batch item and border, and is restored before the batch is drawn.
            RectangleRD rectTextMeasuredBackup = band.m_title.m_rectTextMeasured;

            band.m_title.m_rectTextMeasured = m_measureString(band.m_title.m_strTitleText, fontTitle);

            BatchTextDrawItem batchMainText = new BatchTextDrawItem(
                band.m_title,
                band.m_title,
                band.m_title.m_strTitleText,
                pnLocRounded.ToRenderingType(), fontTitle, band.m_title.m_color,
                (ElvaRo.RenderingDefinitions.Alignment)eAlignHoriz,
                (ElvaRo.RenderingDefinitions.Alignment)eAlignVert,
                band.m_title.m_dAngle,
                ref band.m_title.m_rectTextMeasured);
            batchMainText.m_rectFTextMeasured = m_measureString(band.m_title.m_strTitleText, fontTitle);
            // Shadow items are added before the main text, so the main text is drawn last and sits
            // on top.
            arrTextBatch.AddRange(band.m_title.m_shadow.MakeShadowBatchTextDrawItems(batchMainText));
            arrTextBatch.Add(batchMainText);

            // The fill and border rectangle is centred on the text's centroid and rotated by the
            // title angle.
            PointFloat pnCentroid = CalcCenterPointOfBatchTextDrawItem(batchMainText, m_measureString).ToChartType();

            RectangleRD rectBorderRounded = new RectangleRD(
                pnCentroid.X - band.m_title.m_rectTextMeasured.Width / 2f,
                pnCentroid.Y - band.m_title.m_rectTextMeasured.Height / 2f,
                band.m_title.m_rectTextMeasured.Width,
                band.m_title.m_rectTextMeasured.Height);
            DrawRectFillRotatedBorderedGDI(rectBorderRounded,
                (new PointFloat(0.50f, 0.50f)).ToRenderingType(),
                band.m_title.m_fill, band.m_title.m_bLimitInsideGraphMargins, m_viewXY.m_drawRoundGraphRectInside,
                band.m_title.m_dAngle, band.m_title.m_border.m_style, (float)band.m_title.m_border.m_dWidth, band.m_title.m_border.m_color1, band.m_title.m_border.m_color2);

            // Limited titles clip to the graph rectangle when Y-bound, or to the sweep page's
            // horizontal span over the graph height when X-bound. Unlimited X-bound titles clip to
            // the page's span over the full client height, and unlimited Y-bound titles clip to
            // GDIRectFEmpty.
            RectangleRD rectClipPrev = m_rdGDI.GetClipRect();
            if (band.m_title.m_bLimitInsideGraphMargins)
            {
                RectangleRD rectForTitle = m_viewXY.m_drawRoundGraphRect;

                {
                    if ((band.m_enumBinding == AxisBinding.YAxis)
                        )
                    {
                        m_rdGDI.SetClipRect(rectForTitle);
                    }
                    else
                    {
                        m_rdGDI.SetClipRect(new RectangleRD(rectClipSweepPage.X, rectForTitle.Y, rectClipSweepPage.Width, rectForTitle.Height));
                    }
                }
            }
            else if (band.m_enumBinding == ElvaRo.WPF.BindableCharting.AxisBinding.XAxis)
            {
                m_rdGDI.SetClipRect(new RectangleRD(rectClipSweepPage.X, 0, rectClipSweepPage.Width, m_iClientSizeH));
            }
            else
            {
                m_rdGDI.SetClipRect(this.GDIRectFEmpty);
            }
            band.m_title.m_rectTextMeasured = rectTextMeasuredBackup;
            m_rdGDI.DrawRotatedStringBatch(arrTextBatch);
            // The caller's clip is restored after the batch is drawn.
            m_rdGDI.SetClipRect(rectClipPrev);
        }


        /// <summary>
        /// Returns at once when there is no visible major grid; otherwise it delegates to
        /// DrawXAxisGDI with the graph's top margin and height, passing fresh lists for it to fill.
        /// </summary>
        private void DrawXGridGDI(AxisX axisX, int sweepPageIndex, int sweepPageCount, double xAxisMin, double xAxisMax,
            int axisIndex, AxisRange axisRange)
        {
            if (axisX.m_majorGrid == null || !axisX.m_majorGrid.m_bVisible)
            {
                return;
            }

            List<BatchTextDrawItem> arrThin = new List<BatchTextDrawItem>();
            List<BatchTextDrawItem> arrLabel = new List<BatchTextDrawItem>();
            List<BatchTextDrawItem> arrBorder = new List<BatchTextDrawItem>();
            DrawXAxisGDI(axisX, sweepPageIndex, sweepPageCount, m_viewXY.m_iMarginTop, m_viewXY.m_drawRoundGraphRect.Height,
                0, xAxisMin, xAxisMax, false, false, false, true, false,
                ref arrThin, ref arrLabel, ref arrBorder, axisRange);

        }

        #endregion Methods 
        #endregion
    }
}
