// Chart members that LightningChart.OverlaysAndHighlights reads.
// amyfh: the action that FreeUnmanagedResources' device-recovery tail queues on the dispatcher (starts the
// device-recreation timer if one exists).
// amxee: the debug help request flag that DrawDebugData tests (help text or status line); nothing sets it, so the
// status line is drawn.
// amyds(OverlayLabel): the GDI overlay-label painter of the Paint* nag painters. Like its Direct3D twin
// RenderOverlayLabel (LightningChart.WPF.ChartingMVVM.cs :142) it measures with amxcp, fills with RenderFill, draws the
// rectangle with DrawRectangle (LightningChart.TitlesAndBackgrounds) and the text with GdiRenderer.DrawText.
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.OverlayElements;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart
    {
        private void StartDeviceRecreationTimer()
        {
            if (m_timerRenderDeviceRecreater != null)
            {
                m_timerRenderDeviceRecreater.Start();
            }
        }

        internal bool amxee;

        private void amyds(OverlayLabel label)
        {
            if (label.m_bVisible == false) return;

            // Measure text width and height.
            RectangleRD measuredRect = amxcp(label.m_strText, label.m_textStyle.m_font);

            // Save text size.
            label.m_size.m_dWidth = measuredRect.Width;
            label.m_size.m_dHeight = measuredRect.Height;

            const float fRelWidth = 1f;
            const float fRelHeight = 1f;

            float tx = measuredRect.Width;
            float ty = measuredRect.Height;

            // Enable Graph Drawing Rect.
            RectangleRD rectSavedClip = RectangleRD.Empty;
            if (label.m_bLimitInsideGraphMargins)
            {
                rectSavedClip = m_rdGDI.GetClipRect();
                m_rdGDI.SetClipRect(m_viewXY.m_drawRoundGraphRect);
            }

            PointFloat rotCenter = new PointFloat((float)label.m_pnAnchor.m_dX, (float)label.m_pnAnchor.m_dY);

            if (label.m_shadow.m_bVisible == true)
            {
                Fill shadowFill = new Fill(null);
                shadowFill.m_color = label.m_shadow.m_color;
                shadowFill.m_enumGradientFillType = GradientFill.Solid;

                RectangleRD rectShadow = new RectangleRD
                    (
                        (float)(label.m_pnLocation.X - tx * fRelWidth / 2.0 + label.m_shadow.m_offset.m_iX),
                        (float)(label.m_pnLocation.Y - ty * fRelHeight / 2.0 + label.m_shadow.m_offset.m_iY),
                        tx * fRelWidth,
                        ty * fRelHeight
                    );

                RenderFill(rectShadow, rotCenter, label.m_dAngle, shadowFill, true);

                shadowFill.Dispose();
            }

            {
                RectangleRD rect = new RectangleRD((float)(label.m_pnLocation.X - tx * fRelWidth / 2), (float)(label.m_pnLocation.Y - ty * fRelHeight / 2), tx * fRelWidth, ty * fRelHeight);

                DrawRectangle(
                    rect,
                    rotCenter,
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

            PointFloat stringRectLT;
            PointFloat rotatedStringLoc;
            Tools2D.CalcLabelTextLocationForRotatedRect(
                new SizeFloat((float)label.m_size.m_dWidth, (float)label.m_size.m_dHeight),
                new PointFloat((float)label.m_pnLocation.X, (float)label.m_pnLocation.Y),
                rotCenter,
                label.m_textStyle.m_enumHorizAlign,
                label.m_textStyle.m_enumVertAlign,
                label.m_dAngle,
                label.m_textStyle.m_iDistance,
                out stringRectLT,
                out rotatedStringLoc
                );
            PointFloat centerTextLoc = new PointFloat(rotatedStringLoc.X, rotatedStringLoc.Y);

            bool bCutEdges = label.m_textStyle.m_bCutOnEdges && label.m_dAngle % 90.0 == 0.0;

            if (label.m_textStyle.m_bVisible == true)
            {
                if (bCutEdges)
                {
                    RectangleRD rectBounds = m_rd.CalcRotatedRectBoundsRect(new ElvaRo.RenderingDefinitions.SizeFloat(tx, ty), label.m_dAngle, new PointFloat(rotCenter.X, rotCenter.Y).RDConv(), new PointFloat((float)label.m_pnLocation.X, (float)label.m_pnLocation.Y).RDConv());
                    if (label.m_bLimitInsideGraphMargins)
                        m_rdGDI.SetClipRect(RectangleRD.Intersect(m_rdGDI.GetClipRect(), rectBounds));
                    else
                        m_rdGDI.SetClipRect(rectBounds);
                }

                if (label.m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
                {
                    RectangleRD m_rectShadowTextMeasured = new RectangleRD();
                    PointFloat ptfTextShadowLoc = new PointFloat
                        (
                        stringRectLT.X + label.m_textStyle.m_offset.m_iX + label.m_textStyle.m_shadow.m_offset.m_iX,
                        stringRectLT.Y + label.m_textStyle.m_offset.m_iY + label.m_textStyle.m_shadow.m_offset.m_iY
                        );
                    m_rdGDI.DrawText
                        (
                        label.m_strText,
                        ptfTextShadowLoc.RDConv(),
                        centerTextLoc.RDConv(),
                        label.m_textStyle.m_font,
                        label.m_textStyle.m_shadow.m_color,
                        label.m_textStyle.m_dAngle + label.m_dAngle,
                        ref m_rectShadowTextMeasured
                        );
                }
                else if (label.m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
                {
                    RectangleRD m_rectShadowTextMeasured = new RectangleRD();
                    int[] offsetX = new int[] { 1, 1, 1, 0, -1, -1, -1, 0 };
                    int[] offsetY = new int[] { -1, 0, 1, 1, 1, 0, -1, -1 };
                    for (int i = 0; i < 8; i++)
                    {
                        PointFloat ptfTextShadowLoc = new PointFloat
                            (
                            stringRectLT.X + label.m_textStyle.m_offset.m_iX + offsetX[i],
                            stringRectLT.Y + label.m_textStyle.m_offset.m_iY + offsetY[i]
                            );

                        m_rdGDI.DrawText
                            (
                            label.m_strText,
                            ptfTextShadowLoc.RDConv(),
                            centerTextLoc.RDConv(),
                            label.m_textStyle.m_font,
                            label.m_textStyle.m_shadow.m_contrastColor,
                            label.m_textStyle.m_dAngle + label.m_dAngle,
                            ref m_rectShadowTextMeasured
                            );
                    }
                }

                m_rdGDI.DrawText(
                    label.m_strText,
                    (new PointFloat(stringRectLT.X + label.m_textStyle.m_offset.m_iX, stringRectLT.Y + label.m_textStyle.m_offset.m_iY)).RDConv(),
                    centerTextLoc.RDConv(),
                    label.m_textStyle.m_font,
                    label.m_textStyle.m_color,
                    label.m_textStyle.m_dAngle + label.m_dAngle,
                    ref label.m_textStyle.m_rectTextMeasured
                    );
            }

            if ((label.m_bLimitInsideGraphMargins) || bCutEdges)
                m_rdGDI.SetClipRect(rectSavedClip);
        }
    }
}
