// Out of the build: uncalled first-commit members of LightningChart.RectangleFill.cs, kept verbatim (no caller in 017/018; written on names
// declared in no part): PaintRectangle_LGA_norotation.

namespace ElvaRo.WPF.ChartingMVVM
{
    public partial class LightningChart
    {
        /// <summary>
        /// Integer-position variant for event markers. When bScissor is set, drawing is clipped to
        /// the axis layout of the XY view.
        /// </summary>
        private void PaintRectangle_LGA_norotation(PointInt eventMarkerOrigin, PointFloat rotationCenter,
            SizeInt eventMarkerSize, EventMarkerFill fill,
            bool bScissor, double dCounterclockwiseRotationAngleDegrees, BorderType borderType, float borderThickness, ColorRD colorBorder, ColorRD colorShadow)
        {
            if (m_rd == null)
                return;

            if (fill.m_enumStyle == RectFillStyle.None)
                if (borderType == BorderType.None || borderThickness <= 0)
                    return;

            RectangleRD scissorRD = RectangleRD.Empty;
            if (bScissor)
            {
                scissorRD = m_rd.GetClipRect();
                m_rd.SetScissorRectangle(m_viewXY.axisLayout);
            }
            ColorRD l_ColorUpLeft = fill.CustomColor1;
            ColorRD l_ColorDownRight = fill.CustomColor2;
            Direction l_enumGradientDirection = fill.m_enumGradientDirection;

            // With no fill style only the border remains to be drawn, so the body is made
            // transparent with no gradient.
            if (fill.m_enumStyle == RectFillStyle.None)
            {
                l_ColorUpLeft = ColorRD.Transparent;
                l_enumGradientDirection = Direction.None;
            }
            PointInt l_PointBitmapFill = new PointInt(eventMarkerOrigin.X, eventMarkerOrigin.Y);
            SizeInt s_SizeBitmapFill = new SizeInt(eventMarkerSize.Width, eventMarkerSize.Height);
            PointFloat rotationCenterF = new PointFloat(rotationCenter.X, rotationCenter.Y);

            // For every style except ColorOverBitmap, the colour, gradient and border are drawn in
            // this single call before any bitmap.
            if (fill.m_enumStyle != RectFillStyle.ColorOverBitmap)
            { 
                m_rd.PaintRectangle(rotationCenterF,
                    (PointFloat)l_PointBitmapFill,
                    (SizeFloat)s_SizeBitmapFill,
                    l_ColorUpLeft, l_ColorDownRight, (ElvaRo.RenderingDefinitions.Direction)(l_enumGradientDirection),
                    dCounterclockwiseRotationAngleDegrees,
                    (ElvaRo.RenderingDefinitions.BorderType)(borderType), borderThickness,
                    colorBorder, colorShadow);
            }


            // The scissor is restored here and set again inside the bitmap block, so each pass
            // leaves the clip as it found it.
            if (bScissor)
            {
                m_rd.SetClipRect(scissorRD);
            }

            #region Fill Gradient / Bitmap / ColorOverBitmap

            if (fill.m_enumStyle == RectFillStyle.Bitmap ||
                fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
            {
                RectangleRD scissorRD2 = RectangleRD.Empty;
                if (bScissor)
                {
                    scissorRD2 = m_rd.GetClipRect();
                    m_rd.SetScissorRectangle(m_viewXY.axisLayout);
                }

                // The image is registered on first use or re-added when it is dynamic, and the
                // index is cached in the fill.
                if ((fill.m_bitmapFill.m_iResourceId < 0) || (m_rd.CreateTexture(fill.m_bitmapFill.m_iResourceId)))
                    fill.m_bitmapFill.m_iResourceId = m_rd.AddImage(fill.m_bitmapFill.m_bitmapFill, fill.m_bitmapFill.m_iImageAlpha);

                float fShadowOffset = 0.0f;

                if (borderType == BorderType.Inner)
                {
                    fShadowOffset = borderThickness;
                }

                m_bContainsBitmaps = m_rd.DrawRotatedTexturedRect(rotationCenterF,
                    (PointFloat)l_PointBitmapFill,
                    (SizeFloat)s_SizeBitmapFill,
                    fill.m_bitmapFill.m_iResourceId,
                    (ElvaRo.RenderingDefinitions.BitmapFillLayout)fill.m_bitmapFill.m_enumLayout,
                    fill.m_bitmapFill.m_iImageWidth, fill.m_bitmapFill.m_iImageHeight,
                    fill.m_bitmapFill.m_imageTintColor,
                    dCounterclockwiseRotationAngleDegrees, fShadowOffset);

                if (bScissor)
                {
                    m_rd.SetClipRect(scissorRD2);
                }
            }

            // For ColorOverBitmap, the colour and the border are painted after the bitmap so that
            // they cover it.
            if (fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
            {
                m_rd.PaintRectangle(rotationCenterF,
                    (PointFloat)l_PointBitmapFill,
                    (SizeFloat)s_SizeBitmapFill,
                    l_ColorUpLeft, l_ColorDownRight, (ElvaRo.RenderingDefinitions.Direction)(l_enumGradientDirection),
                    dCounterclockwiseRotationAngleDegrees,
                    (ElvaRo.RenderingDefinitions.BorderType)(borderType), borderThickness,
                    colorBorder, colorShadow);
            }
            #endregion Fill Gradient / Bitmap / ColorOverBitmap
        }
    }
}
