// DrawBoxOfLegendBox, the Direct3D counterpart of the GDI rbkcc (LanneRen.LegendBoxXY:392, same steps on m_rdGDI);
// LightningChart.WireframesAndDots:1149 rbjkg(...) is this call.
using System;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Views;

namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart
    {
        internal void DrawBoxOfLegendBox(int iX, int iY, int iW, int iH, int iBounds, ref RectangleRD borderRect, Shadow shadow, int borderWidth, ColorRD colorBorder, Fill fill)
        {
            // Fix size constraints if they are set too low
            if (iW < LegendBoxBase.MinWidth) iW = LegendBoxBase.MinWidth;
            if (iH < LegendBoxBase.MinHeight) iH = LegendBoxBase.MinHeight;

            // Each side grows by the bounds margin on both edges, e.g. width 100 with bounds 3
            // gives a printable width of 106.
            int iPrintableW = iW + iBounds * 2;
            int iPrintableH = iH + iBounds * 2;
            int iPrintableX = iX;
            int iPrintableY = iY;

            RectangleRD clipRect;

            if (shadow.m_bVisible)
            {
                // A visible shadow widens the clip area by the offset size in each axis, so the
                // shadow is not clipped away. For example, an offset of (-4, 5) adds 4 to the
                // width and 5 to the height.
                iPrintableW += Math.Abs(shadow.m_offset.m_iX);
                iPrintableH += Math.Abs(shadow.m_offset.m_iY);

                // A negative offset puts the shadow left of or above the box, so the clip origin
                // moves by the same amount. A positive offset only grows the size.
                if (shadow.m_offset.m_iX < 0)
                {
                    iPrintableX += shadow.m_offset.m_iX;
                }

                if (shadow.m_offset.m_iY < 0)
                {
                    iPrintableY += shadow.m_offset.m_iY;
                }
            }

            // The clip origin steps back by the bounds margin so that it matches the doubled
            // bounds added to the width and height.
            clipRect = new RectangleRD(iPrintableX - iBounds, iPrintableY - iBounds, iPrintableW, iPrintableH);

            if (shadow.m_bVisible)
            {
                // Constant colored for shadow
                Fill fillShadow = new Fill(null)
                {
                    m_color = shadow.m_color,
                    m_enumStyle = RectFillStyle.ColorOnly,
                    m_enumGradientFillType = GradientFill.Solid,
                };

                // The shadow is filled before the box itself, so the box is drawn over it. The
                // shadow uses the box's own size, shifted by the offset.
                FillShape(
                    new RectangleRD(iX + shadow.m_offset.m_iX, iY + shadow.m_offset.m_iY, iW, iH),
                    fillShadow,
                    true,
                    clipRect);

                // The temporary shadow fill is created for each draw, so it is disposed here
                // straight after use.
                fillShadow.Dispose();
            }

            // The clip is set only after the shadow is drawn. The shadow call passes its own clip
            // rectangle.
            m_rd.SetClipRect(clipRect);

            // Rotation center, if automatic rotation is performed
            PointFloat rotCenter = new PointFloat(.5f, .5f);
            RectangleRD rectDest = new RectangleRD(iX, iY, iW, iH);

            FillShape(
                rectDest,
                rotCenter,
                fill,
                true,
                RectangleRD.Empty,
                0,
                BorderType.Inner,
                borderWidth,
                colorBorder,
                colorBorder, false);

            // The border rectangle uses the clamped size, not the size the caller asked for. It
            // then becomes the clip, so the legend contents drawn after this stay inside the box.
            borderRect = new RectangleRD(iX, iY, iW, iH);
            m_rd.SetClipRect(borderRect);

        }
    }
}
