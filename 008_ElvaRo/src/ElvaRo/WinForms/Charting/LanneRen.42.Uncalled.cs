// Uncalled members of LanneRen.42.cs, moved here verbatim (kept out of the build): nothing in any part calls them, and
// it runs on names no part declares (width, height, ibjbl, ChartTitle.m_RectangleRD).
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using Microsoft.Win32;
using System.Xml.Serialization;
using System.Linq;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Places the chart title. It returns the title centre position and its alignment flags. A
        /// missing view or title returns a default geometry.
        /// </summary>
        private OverlayGeometry ibjbx(Views.ViewBase view)
        {
            OverlayGeometry geometry = new OverlayGeometry();
            
            if (view == null || m_title == null)
            {
                return geometry;
            }

            geometry.align = Alignment.Center;

            float leftMargin = 0;
            float rightMargin = 0;
            float topMargin = 0;
            float bottomMargin = 0;

            float topPadding = 0;
            float bottomPadding = 0;
            float leftPadding = 0;
            float rightPadding = 0;

            if (view is Charting.Views.ViewXY.ViewXY)
            {
                var viewXY = view as Views.ViewXY.ViewXY;

                var marginTop = viewXY.m_iMarginTop;
                var marginBottom = viewXY.m_iMarginBottom;
                leftMargin = viewXY.m_iMarginLeft;
                rightMargin = viewXY.m_iMarginRight;

                // Padding is only added when the axis layout adjusts its margins automatically.
                // Views other than ViewXY use zero margins and zero padding.
                topPadding = viewXY.AxisLayout.m_bAutoAdjustMargins ? viewXY.m_iPaddingTop : 0;
                bottomPadding = viewXY.AxisLayout.m_bAutoAdjustMargins ? viewXY.m_iPaddingBottom : 0;
                leftPadding = viewXY.AxisLayout.m_bAutoAdjustMargins ? viewXY.m_iPaddingLeft : 0;
                rightPadding = viewXY.AxisLayout.m_bAutoAdjustMargins ? viewXY.m_iPaddingRight : 0;
            }

            // Measure the title only when no size is stored yet, including a stored rectangle with
            // zero height.
            if (m_title.m_RectangleRD == RectangleRD.Empty || m_title.m_RectangleRD.Height == 0)
            {
                m_title.m_RectangleRD = MeasureText(m_title.m_strTitleText, m_title.m_font);
            }

            var titleHeight = (Int32)m_title.m_RectangleRD.Height;
            var titleMiddleHeight = (float)titleHeight / 2;
            var titleY = 0f;

            // These checks rely on the enum order: all top alignments lie between TopLeft and
            // TopRight, and all bottom ones between BottomLeft and BottomRight.
            if ((int)m_title.m_enumAlign >= (int)ChartTitleAlignment.TopLeft
                && (int)m_title.m_enumAlign <= (int)ChartTitleAlignment.TopRight)
            {
                // titleY is the vertical centre. With a 20 px title, the top alignments start at
                // 10 and the bottom ones at height - 10.
                titleY = titleMiddleHeight;
            }
            else if ((int)m_title.m_enumAlign >= (int)ChartTitleAlignment.BottomLeft
                     && (int)m_title.m_enumAlign <= (int)ChartTitleAlignment.BottomRight)
            {
                titleY = this.height - titleMiddleHeight;
            }
            else
            {
                titleY = this.height / 2f;
            }

            float titleX = 0;
            float borderThicknessTotal = 0;
            BorderType borderType = m_title.m_border.m_style;
            if (borderType != BorderType.None)
            {
                borderThicknessTotal = (float)m_title.m_border.m_dWidth;
            }

            // From this point borderThicknessTotal is 0, so none of the border terms below move
            // the title.
            borderThicknessTotal = 0;

            switch (m_title.m_enumAlign)
            {
                case ChartTitleAlignment.TopLeft:
                    titleX = m_title.m_offset.m_iX + (borderType == BorderType.Outer ? borderThicknessTotal : 0) + leftPadding;
                    titleY += borderThicknessTotal + m_title.m_offset.m_iY + (borderType == BorderType.Outer ? borderThicknessTotal : 0) + topPadding;
                    geometry.verticalAlign = Alignment.Far;
                    break;

                case ChartTitleAlignment.BottomLeft:
                    titleX = m_title.m_offset.m_iX + (borderType == BorderType.Outer ? borderThicknessTotal : 0) + leftPadding;
                    titleY += +m_title.m_offset.m_iY - (borderType == BorderType.Outer ? borderThicknessTotal : 0) - bottomPadding;
                    geometry.verticalAlign = Alignment.Far;
                    break;

                case ChartTitleAlignment.TopLeftMargin:
                    titleX = leftMargin + m_title.m_offset.m_iX + (borderType == BorderType.Outer ? borderThicknessTotal : 0);
                    titleY += borderThicknessTotal + m_title.m_offset.m_iY + (borderType == BorderType.Outer ? borderThicknessTotal : 0) + topPadding;
                    geometry.verticalAlign = Alignment.Far;
                    break;

                case ChartTitleAlignment.BottomLeftMargin:
                    titleX = leftMargin + m_title.m_offset.m_iX + (borderType == BorderType.Outer ? borderThicknessTotal : 0);
                    titleY += m_title.m_offset.m_iY - (borderType == BorderType.Outer ? borderThicknessTotal : 0) - bottomPadding;
                    geometry.verticalAlign = Alignment.Far;

                    break;

                case ChartTitleAlignment.TopCenter:
                    // Centred titles shift by half the difference of the left and right padding.
                    // With padding 40 and 10, the title moves 15 px to the right of width / 2.
                    titleX = width / 2f + m_title.m_offset.m_iX + leftPadding / 2 - rightPadding / 2;
                    titleY += borderThicknessTotal + m_title.m_offset.m_iY + (borderType == BorderType.Outer ? borderThicknessTotal : 0) + topPadding;
                    geometry.verticalAlign = Alignment.Center;
                    break;

                case ChartTitleAlignment.BottomCenter:
                    titleX = width / 2f + m_title.m_offset.m_iX + leftPadding / 2 - rightPadding / 2;
                    titleY += m_title.m_offset.m_iY - (borderType == BorderType.Outer ? borderThicknessTotal : 0) - bottomPadding;
                    geometry.verticalAlign = Alignment.Center;
                    break;

                case ChartTitleAlignment.TopRightMargin:
                    titleX = width - rightMargin + m_title.m_offset.m_iX - (borderType == BorderType.Outer ? borderThicknessTotal : 0);
                    titleY += borderThicknessTotal + m_title.m_offset.m_iY + (borderType == BorderType.Outer ? borderThicknessTotal : 0) + topPadding;
                    geometry.verticalAlign = Alignment.Near;
                    break;

                case ChartTitleAlignment.BottomRightMargin:
                    titleX = width - rightMargin + m_title.m_offset.m_iX - (borderType == BorderType.Outer ? borderThicknessTotal : 0);
                    titleY += m_title.m_offset.m_iY - (borderType == BorderType.Outer ? borderThicknessTotal : 0) - bottomPadding;
                    geometry.verticalAlign = Alignment.Near;
                    break;

                case ChartTitleAlignment.TopRight:
                    titleX = width + m_title.m_offset.m_iX - (borderType == BorderType.Outer ? borderThicknessTotal : 0) - rightPadding;
                    titleY += borderThicknessTotal + m_title.m_offset.m_iY + (borderType == BorderType.Outer ? borderThicknessTotal : 0) + topPadding;
                    geometry.verticalAlign = Alignment.Near;
                    break;

                case ChartTitleAlignment.BottomRight:
                    titleX = width + m_title.m_offset.m_iX - (borderType == BorderType.Outer ? borderThicknessTotal : 0) - rightPadding;
                    titleY += m_title.m_offset.m_iY - (borderType == BorderType.Outer ? borderThicknessTotal : 0) - bottomPadding;
                    geometry.verticalAlign = Alignment.Near;
                    break;

                case ChartTitleAlignment.LeftCenter:
                    titleX = m_title.m_offset.m_iX + (borderType == BorderType.Outer ? borderThicknessTotal : 0) + leftPadding;
                    titleY += m_title.m_offset.m_iY - bottomPadding / 2 + topPadding / 2;
                    geometry.verticalAlign = Alignment.Far;
                    break;

                case ChartTitleAlignment.RightCenter:
                    titleX = this.width + m_title.m_offset.m_iX - (borderType == BorderType.Outer ? borderThicknessTotal : 0) - rightPadding;
                    titleY += m_title.m_offset.m_iY - bottomPadding / 2 + topPadding / 2;
                    geometry.verticalAlign = Alignment.Near;
                    break;
            }

            geometry.offset.X = (int)titleX;
            geometry.offset.Y = (int)titleY;

            // With the 3D effect on, the offset and both alignments are replaced by the result of
            // ibjbl.
            if (m_title.m_bUse3DEffect)
            {
                geometry.offset = ibjbl(m_title, ref geometry.align, ref geometry.verticalAlign);
            }

            return geometry;
        }

    }
}
