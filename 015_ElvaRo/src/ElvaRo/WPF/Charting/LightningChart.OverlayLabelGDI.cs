// DrawOverlayLabelGDI, the software-page counterpart of LanneRen.TitlesAndOverlays's DrawOverlayLabel (DrawOverlayLabel, the same steps on
// m_rd); the GDI nags of LanneRen_Legacy_WPF_CS (Render*Overlay) draw their labels with it. Names, as DrawOverlayLabel uses them:
// measure delegate rbjbe, the label font m_textStyle.rbgjr, graph rectangles rbluo/rblup, RenderFillBrush and
// RenderBorderedFill (LanneRen_WPF_net40).
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting
{
    partial class LightningChart
    {
        /// <summary>
        /// Draws one overlay label on the software drawing path: background shadow, filled and
        /// bordered box, then text with an optional drop or high-contrast shadow. The label is
        /// centered on m_pnLocation and rotated by m_dAngle around m_pnAnchor.
        /// </summary>
        void DrawOverlayLabelGDI(OverlayElements.OverlayLabel label)
        {
            // A hidden label is skipped completely, so its stored size is not refreshed either.
            if (label.m_bVisible == false) return;

            // Measure text width and height.
            RectangleRD measuredRect = rbjbe(label.m_strText, label.m_textStyle.m_font);

            // Save text size.
            label.m_size.m_dWidth = measuredRect.Width;
            // The measured size is written back to the label before drawing, and the text
            // placement further down reads it from there.
            label.m_size.m_dHeight = measuredRect.Height;

            // Both scale factors are 1, so the box is exactly the text size. For example, text
            // measuring 80 x 20 centered at (200, 100) gives a box from (160, 90) to (240, 110).
            const float fRelWidth = 1f;
            const float fRelHeight = 1f;

            float tx = measuredRect.Width;
            float ty = measuredRect.Height;

            // Enable Graph Drawing Rect.
            RectangleRD rectSavedClip = RectangleRD.Empty;
            // The current clip is saved only here. The restore at the end depends on rectSavedClip
            // holding this value whenever either clip change was made.
            if (label.m_bLimitInsideGraphMargins)
            {
                rectSavedClip = m_rdGDI.GetClipRect();
                // Keeps the label inside the XY graph area. This needs m_viewXY to be set even if
                // the label is not in an XY view.
                m_rdGDI.SetClipRect(m_viewXY.rbluo);
            }

            // Get the rotation center.
            PointFloat rotCenter = new PointFloat((float)label.m_pnAnchor.m_dX, (float)label.m_pnAnchor.m_dY);

            // Draw shadow.
            if (label.m_shadow.m_bVisible == true)
            {
                // The shadow uses a temporary solid fill in the shadow color. It is disposed
                // straight after drawing, so it must not be kept.
                Fill shadowFill = new Fill(null);
                shadowFill.m_color = label.m_shadow.m_color;
                shadowFill.m_enumGradientFillType = GradientFill.Solid;

                // The shadow box is the label box moved by the shadow offset in whole pixels, and
                // it rotates around the same anchor as the box.
                RectangleRD rectShadow = new RectangleRD
                    (
                        (float)(label.m_pnLocation.X - tx * fRelWidth / 2.0 + label.m_shadow.m_offset.m_iX),
                        (float)(label.m_pnLocation.Y - ty * fRelHeight / 2.0 + label.m_shadow.m_offset.m_iY),
                        tx * fRelWidth,
                        ty * fRelHeight
                    );

                // The final argument is true here, while the box drawn next passes its own clip
                // flag and inner graph rect, so the shadow and the box are clipped in different
                // ways.
                RenderFillBrush(rectShadow, rotCenter, label.m_dAngle, shadowFill, true);

                shadowFill.Dispose();
            }

            // Draw the filled and bordered rectangle.
            {
                // This is the same centered rectangle as the shadow, without the offset.
                RectangleRD rect = new RectangleRD((float)(label.m_pnLocation.X - tx * fRelWidth / 2), (float)(label.m_pnLocation.Y - ty * fRelHeight / 2), tx * fRelWidth, ty * fRelHeight);

                RenderBorderedFill(
                    rect,
                    rotCenter,
                    label.m_fill,
                    label.m_bLimitInsideGraphMargins,
                    m_viewXY.rblup,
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
            // Works out where the text goes inside the rotated box, using the alignment and the
            // distance from the edge. stringRectLT is the unrotated top-left corner of the text.
            // rotatedStringLoc is the point the text canvas turns around.
            Tools2D.CalcLabelTextLocationForRotatedRect(
                new RenderingDefinitions.SizeFloat((float)label.m_size.m_dWidth, (float)label.m_size.m_dHeight),
                new RenderingDefinitions.PointFloat((float)label.m_pnLocation.X, (float)label.m_pnLocation.Y),
                new RenderingDefinitions.PointFloat(rotCenter.X, rotCenter.Y),
                label.m_textStyle.m_enumHorizAlign,
                label.m_textStyle.m_enumVertAlign,
                label.m_dAngle,
                label.m_textStyle.m_iDistance,
                out stringRectLT,
                out rotatedStringLoc
                );
            // Every text pass (drop shadow, the eight contrast copies and the main text) turns
            // around this one point, so the copies stay lined up with the text.
            RenderingDefinitions.PointFloat centerTextLoc = new RenderingDefinitions.PointFloat(rotatedStringLoc.X, rotatedStringLoc.Y);

            // Check if text cutting needed.
            bool bCutEdges = label.m_textStyle.m_bCutOnEdges && label.m_dAngle % 90.0 == 0.0;

            // Draw the text.
            if (label.m_textStyle.m_bVisible == true)
            {
                // Cutting is used only at multiples of 90 degrees, so the rotated bounds stay an
                // axis-aligned box. For example, 45 % 90 is 45, so a 45 degree label is never cut.
                // When the graph-margin clip is active, the cut box is intersected with it so that
                // neither limit is lost.
                if (bCutEdges)
                {
                    RectangleRD rectBounds = m_rd.CalcRotatedRectBoundsRect(new RenderingDefinitions.SizeFloat(tx, ty), label.m_dAngle, new RenderingDefinitions.PointFloat(rotCenter.X, rotCenter.Y), new RenderingDefinitions.PointFloat((float)label.m_pnLocation.X, (float)label.m_pnLocation.Y));
                    if (label.m_bLimitInsideGraphMargins)
                        m_rdGDI.SetClipRect(RectangleRD.Intersect(m_rdGDI.GetClipRect(), rectBounds));
                    else
                        m_rdGDI.SetClipRect(rectBounds);
                }


                // Draw text shadow.
                if (label.m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
                {
                    // This measured rectangle is thrown away, so the shadow pass does not
                    // overwrite the main text's m_rectTextMeasured.
                    RectangleRD m_rectShadowTextMeasured = new RectangleRD();
                    RenderingDefinitions.PointFloat ptfTextShadowLoc = new RenderingDefinitions.PointFloat
                        (
                        stringRectLT.X + label.m_textStyle.m_offset.m_iX + label.m_textStyle.m_shadow.m_offset.m_iX,
                        stringRectLT.Y + label.m_textStyle.m_offset.m_iY + label.m_textStyle.m_shadow.m_offset.m_iY
                        );
                    // The text's own angle is added to the label angle. A label at 90 degrees with
                    // text at -90 degrees draws the text level.
                    m_rdGDI.DrawRotatedString
                        (
                        label.m_strText,
                        ptfTextShadowLoc,
                        centerTextLoc,
                        label.m_textStyle.m_font,
                        label.m_textStyle.m_shadow.m_color,
                        label.m_textStyle.m_dAngle + label.m_dAngle,
                        ref m_rectShadowTextMeasured
                        );
                }
                else if (label.m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
                {
                    RectangleRD m_rectShadowTextMeasured = new RectangleRD();
                    // These arrays are the eight neighbours around the text position (the four
                    // sides and four corners). The text is drawn once at each spot in the contrast
                    // color, which makes a one-pixel outline behind the main text.
                    int[] offsetX = new int[] { 1, 1, 1, 0, -1, -1, -1, 0 };
                    int[] offsetY = new int[] { -1, 0, 1, 1, 1, 0, -1, -1 };
                    // Eight is the length of both offset arrays. They have to stay the same length
                    // as each other and as this loop count.
                    for (int i = 0; i < 8; i++)
                    {
                        RenderingDefinitions.PointFloat ptfTextShadowLoc = new RenderingDefinitions.PointFloat
                            (
                            stringRectLT.X + label.m_textStyle.m_offset.m_iX + offsetX[i],
                            stringRectLT.Y + label.m_textStyle.m_offset.m_iY + offsetY[i]
                            );

                        m_rdGDI.DrawRotatedString
                            (
                            label.m_strText,
                            ptfTextShadowLoc,
                            centerTextLoc,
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
                    new RenderingDefinitions.PointFloat(stringRectLT.X + label.m_textStyle.m_offset.m_iX, stringRectLT.Y + label.m_textStyle.m_offset.m_iY),
                    centerTextLoc,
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
    }
}
