// Uncalled members of LanneRen.26.cs, moved here verbatim (kept out of the build): nothing in any part calls them, and
// it runs on names no part declares (ibihv, the engine call qodew).
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using ElvaRo.WinForms;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.OverlayElements;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewPolar;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt
    {
        /// <summary>
        /// Draws one overlay label, with its shadow box, fill and border, optional clipping, and
        /// text with an optional shadow.
        /// </summary>
        private void ibivu( OverlayLabel label )
        {
            if (label.m_bVisible)
            {
                RectangleRD rectangleRD;
                // A label with empty text takes its size from the fill bitmap instead of from
                // measured text. m_size is overwritten with this size on every draw.
                if (label.m_strText != "")
                {
                    rectangleRD = this.lmtgt.Invoke(label.m_strText, label.m_textStyle.m_font);
                }
                else
                {
                    rectangleRD = new RectangleRD( 0f, 0f, (float)label.m_fill.Bitmap.m_iImageWidth, (float)label.m_fill.Bitmap.m_iImageHeight );
                }
                label.m_size.Width = (double)rectangleRD.Width;
                float num = (float)label.m_size.Width;
                label.m_size.Height = (double)rectangleRD.Height;
                float num2 = (float)label.m_size.Height;
                RectangleRD rectangleRD2 = RectangleRD.Empty;
                // The bounds default to the whole control, lmtct by lmtcs, and become natrb
                // whenever there is an XY view.
                RectangleRD rectangleRD3 = new RectangleRD( 0f, 0f, (float)this.lmtct, (float)this.lmtcs );
                if (m_viewXY != null)
                {
                    rectangleRD3 = m_viewXY.natrb;
                }
                // When the label is limited to the graph margins, the current rectangle is saved
                // in rectangleRD2 before the margins are applied.
                if (label.m_bLimitInsideGraphMargins)
                {
                    rectangleRD2 = m_rd.GetClipRect();
                    m_rd.SetClipRect(rectangleRD3);
                }
                PointFloat anchor = new PointFloat( (float)label.m_pnAnchor.m_dX, (float)label.m_pnAnchor.m_dY );
                if (label.m_shadow.m_bVisible)
                {
                    Fill fillStyle = new Fill( (IChartNode) null );
                    fillStyle.m_color = label.m_shadow.color;
                    fillStyle.m_enumGradientFillType = GradientFill.Solid;
                    // The shadow is a solid box the size of the label, moved by the shadow offset.
                    // It is drawn before the label fill so it lies underneath.
                    RectangleRD rectangleRD4 = new RectangleRD( (float)(label.m_pnLocation.X - (double)(num / 2f) + label.m_shadow.m_offset.m_iX), (float)(label.m_pnLocation.Y - (double)(num2 / 2f) + label.m_shadow.m_offset.m_iY), num, num2 );
                    this.ibihv(rectangleRD4, anchor, label.m_dAngle, fillStyle, true, true, false);
                    // The temporary fill exists only for this shadow and is disposed right away.
                    fillStyle.Dispose();
                }
                // lmtem keeps the label box, centred on m_pnLocation, after the draw.
                this.lmtem = new RectangleRD( (float)(label.m_pnLocation.m_dX - (double)(num / 2f)), (float)(label.m_pnLocation.m_dY - (double)(num2 / 2f)), num, num2 );
                this.DrawRectFillRotatedBordered(lmtem, anchor, label.m_fill, label.m_bLimitInsideGraphMargins, rectangleRD3, label.m_dAngle, label.m_border.m_style, (float) label.m_border.m_dWidth, label.m_border.m_color1, label.m_border.m_color2, false, false);
                PointFloat pointFloat = default(PointFloat);
                PointFloat textAnchor = default(PointFloat);
                Tools2D.ComputeAlignedPosition( new SizeFloat( (float) label.m_size.m_dWidth, (float) label.m_size.m_dHeight ), new PointFloat( (float)label.m_pnLocation.m_dX, (float)label.m_pnLocation.m_dY ), anchor, label.m_textStyle.m_enumHorizAlign, label.m_textStyle.m_enumVertAlign, label.m_dAngle, label.m_textStyle.m_iDistance, out pointFloat, out textAnchor );
                PointFloat pointFloat2 = new PointFloat( textAnchor.X, textAnchor.Y );
                // Text is cut to the label edges only when the label angle is an exact multiple of
                // 90 degrees, for example 0, 90 or -180.
                bool flag = label.m_textStyle.m_bCutOnEdges && label.m_dAngle % 90.0 == 0.0;
                if (label.m_textStyle.m_bVisible)
                {
                    if (flag)
                    {
                        RectangleRD rectangleRD5 = m_rd.qodew( new SizeFloat( num, num2 ), label.m_dAngle, new PointFloat( anchor.X, anchor.Y ), new PointFloat( (float)label.m_pnLocation.m_dX, (float)label.m_pnLocation.m_dY ) );
                        // With margin limiting on, the cut rectangle is combined through cqfde
                        // with the margin rectangle already set, rather than replacing it.
                        if (label.m_bLimitInsideGraphMargins)
                        {
                            m_rd.SetClipRect(RectangleRD.Intersect( m_rd.GetClipRect(), rectangleRD5 ));
                        }
                        else
                        {
                            m_rd.SetClipRect(rectangleRD5);
                        }
                    }
                    RectangleRD rectangleRD6 = default(RectangleRD);
                    SharedFont font = label.m_textStyle.m_font;
                    // The text origin adds the text-style offset. A drop shadow also adds its own
                    // offset on top of that.
                    if (label.m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
                    {
                        PointFloat pointFloat3 = new PointFloat( pointFloat.X + (float)label.m_textStyle.m_offset.m_iX + (float)label.m_textStyle.m_shadow.m_offset.m_iX, pointFloat.Y + (float)label.m_textStyle.m_offset.m_iY + (float)label.m_textStyle.m_shadow.m_offset.m_iY );
                        m_rd.DrawRotatedString(label.m_strText, pointFloat3, pointFloat2, font, label.m_textStyle.m_shadow.m_color, label.m_textStyle.m_dAngle + label.m_dAngle, ref rectangleRD6);
                    }
                    else if (label.m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
                    {
                        // The two arrays give the eight one-pixel neighbour offsets around the
                        // text, as X and Y pairs by index. The text is drawn in natlw at each of
                        // them to build an outline.
                        int[] array = new int[]
                        {
                            1,
                            1,
                            1,
                            0,
                            -1,
                            -1,
                            -1,
                            0
                        };
                        int[] array2 = new int[]
                        {
                            -1,
                            0,
                            1,
                            1,
                            1,
                            0,
                            -1,
                            -1
                        };
                        for (int i = 0; i < 8; i++)
                        {
                            PointFloat pointFloat4 = new PointFloat( pointFloat.X + (float)label.m_textStyle.m_offset.m_iX + (float)array[i], pointFloat.Y + (float)label.m_textStyle.m_offset.m_iY + (float)array2[i] );
                            m_rd.DrawRotatedString(label.m_strText, pointFloat4, pointFloat2, font, label.m_textStyle.m_shadow.m_contrastColor, label.m_textStyle.m_dAngle + label.m_dAngle, ref rectangleRD6);
                        }
                    }
                    // The main text is drawn last so that it covers its shadow. Its angle is the
                    // text angle plus the label angle.
                    m_rd.DrawRotatedString(label.m_strText, new PointFloat( pointFloat.X + (float)label.m_textStyle.m_offset.m_iX, pointFloat.Y + (float)label.m_textStyle.m_offset.m_iY ), pointFloat2, font, label.m_textStyle.m_color, label.m_textStyle.m_dAngle + label.m_dAngle, ref rectangleRD6);
                }
                if (label.m_bLimitInsideGraphMargins | flag)
                {
                    m_rd.SetClipRect(rectangleRD2);
                }
            }
        }

    }
}
