// DrawVerticalScrollBar, with the names the horizontal twin DrawScrollBar (LightningChart.DisposeAndResize.cs) uses: m_rectBar,
// m_bFocused/m_ddFocusRect, m_ddButton1/2, m_ddButton1Icon/2Icon, m_ddScrollThumb, ScrollBarState/MouseOverItem, m_texture/m_bitmapData.
// LanneRen.DrawChart draws every chart-level vertical scroll bar with it.
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.BindableCharting
{
    public sealed partial class LightningChart
    {
        private void DrawVerticalScrollBar(VerticalScrollBar scrollBar)
        {
            if (!scrollBar.m_bVisible)
                return;

            if (scrollBar != null)
            {
                scrollBar.SetSubNodeOwners(this);
            }

            //calculate Bar size and position
            int iBarX = scrollBar.m_offset.m_iX;
            int iBarY = scrollBar.m_offset.m_iY;
            int iBarW = (int)scrollBar.m_size.m_dWidth;
            int iBarH = (int)scrollBar.m_size.m_dHeight;
            // In ViewXY the bar spans the plot height between the top and bottom margins.
            if (m_chartType == ActiveView.ViewXY)
            {
                switch (scrollBar.m_alignment)
                {
                    case VerticalScrollBarAlignment.RightToGraph:
                        iBarH = m_iClientSizeH - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom;
                        iBarX += m_iClientSizeW - m_viewXY.m_iMarginRight;
                        iBarY += m_viewXY.m_iMarginTop;
                        break;
                    case VerticalScrollBarAlignment.LeftToGraph:
                        iBarH = m_iClientSizeH - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom;
                        iBarX += m_viewXY.m_iMarginLeft - iBarW;
                        iBarY += m_viewXY.m_iMarginTop;
                        break;
                    case VerticalScrollBarAlignment.GraphCenter:
                        iBarH = m_iClientSizeH - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom;
                        // GraphCenter centers the bar on the full client width, not on the plot area.
                        iBarX += m_iClientSizeW / 2 - iBarW / 2;
                        iBarY += m_viewXY.m_iMarginTop;
                        break;
                }
            }

            //calculate Button size and position
            bool bDrawScrollBox = true;
            int iScrollBoxX = 0;
            int iScrollBoxY = 0;
            int iScrollBoxW = 0;
            int iScrollBoxH = 0;
            int iButtonXdelta = (int)scrollBar.m_buttonOptions.m_dWidth;
            int iButtonYdelta = (int)scrollBar.m_buttonOptions.m_dHeight;
            int iScrollBoxQuantum = (int)scrollBar.m_scrollThumbOptions.m_buttonShape.m_dBorderWidth;
            int iButtonY1 = iBarY;
            int iButtonY2 = iBarY + iBarH - iButtonYdelta;
            // Auto-sized buttons are squares as wide as the bar, so the lower button's top is recomputed.
            if (scrollBar.m_buttonOptions.m_bAutoSize)
            {
                iButtonXdelta = iBarW;
                iButtonYdelta = iButtonXdelta;
                iButtonY2 = iBarY + iBarH - iButtonYdelta;
            }
            scrollBar.m_buttonOptions.m_buttonShape.m_dWidth = iButtonXdelta - 2 * scrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;
            scrollBar.m_buttonOptions.m_buttonShape.m_dHeight = iButtonYdelta - 2 * scrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;
            if (scrollBar.m_dLargeChange > scrollBar.m_dMaximum - scrollBar.m_dMinimum)
            {
                // When LargeChange exceeds the value range the thumb is not drawn.
                bDrawScrollBox = false;
            }
            else
            {
                int iPossibleH = iBarH - iButtonYdelta * 2;
                int iScrollBoxLength = (int)(iPossibleH * scrollBar.m_dLargeChange / (scrollBar.m_dMaximum - scrollBar.m_dMinimum) + 0.5);
                if (iScrollBoxLength < 1)
                    iScrollBoxLength = 1;
                // The drawn thumb is at least 10 px high so it stays clickable even for a tiny page.
                iScrollBoxH = iScrollBoxLength < 10 ? 10 : iScrollBoxLength;
                // The thumb offset is clamped so the thumb's bottom stays above the lower button.
                int iScrollBoxPos = (int)((scrollBar.m_dValue - scrollBar.m_dMinimum) * iPossibleH / (scrollBar.m_dMaximum - scrollBar.m_dMinimum));
                if (iScrollBoxPos > iPossibleH - iScrollBoxH)
                    iScrollBoxPos = iPossibleH - iScrollBoxH;
                iScrollBoxY = iBarY + iScrollBoxPos + iButtonYdelta;
                // Without auto-size, the thumb's thickness comes from the thumb options' height setting.
                if (scrollBar.m_scrollThumbOptions.m_bAutoSize)
                    iScrollBoxW = iBarW;
                else
                    iScrollBoxW = (int)scrollBar.m_scrollThumbOptions.m_dHeight;
                scrollBar.m_scrollThumbOptions.m_buttonShape.m_dWidth = iScrollBoxW - 2 * iScrollBoxQuantum;
                scrollBar.m_scrollThumbOptions.m_buttonShape.m_dHeight = iScrollBoxH - 2 * iScrollBoxQuantum;
                iScrollBoxX = iBarX;
            }

            //clipping
            RectangleRD drawRect = m_rd.GetClipRect();
            m_rd.SetClipRect(new RectangleRD(0, 0, m_iClientSizeW, m_iClientSizeH));

            //set scroll bar rect
            scrollBar.m_rectBar = new RectangleRD(iBarX, iBarY, iBarW, iBarH);

            //draw focus frame
            if (scrollBar.m_bFocused && scrollBar.m_ddFocusRect == null)
            {
                float x = (float)(scrollBar.m_lineStyle.m_dWidth / 2.0);
                float addition = 0;
                if (scrollBar.m_border.m_style == BorderType.Outer)
                {
                    x += (float)scrollBar.m_border.m_dWidth;
                    addition = (float)scrollBar.m_border.m_dWidth;
                }
                ElvaRo.RenderingEngine.DrawData.Dispose(scrollBar.m_ddFocusRect);
                scrollBar.m_ddFocusRect = m_rd.MakeBorderRectDrawData(
                     new RectangleRD(iBarX - x, iBarY - x,
                          (float)(iBarW + (2.0 * addition) + scrollBar.m_lineStyle.m_dWidth),
                          (float)(iBarH + (2.0 * addition) + scrollBar.m_lineStyle.m_dWidth)),
                     true, (float)scrollBar.m_lineStyle.m_dWidth, ((LinePattern)scrollBar.m_lineStyle.m_enumPattern).ToRenderingType(), scrollBar.m_lineStyle.m_iPatternScale,
                     ((LineAntialias)scrollBar.m_lineStyle.m_enumAntiAliasing).ToRenderingType(), scrollBar.m_lineStyle.m_color.ToArgb(),
                     scrollBar.m_lineStyle.m_enumJointMitering);
            }

            if (scrollBar.m_ddButton1 == null || scrollBar.m_ddButton2 == null)
            {
                //draw buttons; a pressed button under the mouse swaps its gradient colours, restored right after
                ColorRD c1 = scrollBar.m_buttonOptions.m_buttonShape.m_color1;
                ColorRD c2 = scrollBar.m_buttonOptions.m_buttonShape.m_color2;
                if ((scrollBar.m_eState == ScrollBarBase.ScrollBarState.Button1Down) &&
                    (scrollBar.m_eMouseOverItem == ScrollBarBase.MouseOverItem.Button1))
                {
                    scrollBar.m_buttonOptions.m_buttonShape.m_color1 = c2;
                    scrollBar.m_buttonOptions.m_buttonShape.m_color2 = c1;
                }
                m_rd.MakeShapeListDrawData(ref scrollBar.m_ddButton1, new ElvaRo.RenderingDefinitions.PointFloat[] { new ElvaRo.RenderingDefinitions.PointFloat(iBarX + iBarW / 2f, iButtonY1 + iButtonYdelta / 2f) }, scrollBar.m_buttonOptions.m_buttonShape.ToPointShapeData(), false, false, null, PointColoringTarget.Off);
                scrollBar.m_buttonOptions.m_buttonShape.m_color1 = c1;
                scrollBar.m_buttonOptions.m_buttonShape.m_color2 = c2;
                if ((scrollBar.m_eState == ScrollBarBase.ScrollBarState.Button2Down) &&
                    (scrollBar.m_eMouseOverItem == ScrollBarBase.MouseOverItem.Button2))
                {
                    scrollBar.m_buttonOptions.m_buttonShape.m_color1 = c2;
                    scrollBar.m_buttonOptions.m_buttonShape.m_color2 = c1;
                }
                m_rd.MakeShapeListDrawData(ref scrollBar.m_ddButton2, new ElvaRo.RenderingDefinitions.PointFloat[] { new ElvaRo.RenderingDefinitions.PointFloat(iBarX + iBarW / 2f, iButtonY2 + iButtonYdelta / 2f) }, scrollBar.m_buttonOptions.m_buttonShape.ToPointShapeData(), false, false, null, PointColoringTarget.Off);
                scrollBar.m_buttonOptions.m_buttonShape.m_color1 = c1;
                scrollBar.m_buttonOptions.m_buttonShape.m_color2 = c2;
            }

            if (scrollBar.m_ddButton1Icon == null || scrollBar.m_ddButton2Icon == null)
            {
                //draw up/down arrows: the symbol is turned 180 degrees for the first one and restored afterwards
                float angle = (float)scrollBar.m_buttonOptions.m_symbol.m_dAngle;
                scrollBar.m_buttonOptions.m_symbol.m_dAngle += 180;
                int xAdd = 0, yAdd = 0;
                // A pressed button shifts its arrow by one pixel right and down.
                if (scrollBar.m_eState == ScrollBarBase.ScrollBarState.Button1Down)
                {
                    xAdd = 1;
                    yAdd = 1;
                }
                if (scrollBar.m_buttonOptions.m_symbol.m_enumShape == Shape.Bitmap)
                {
                    if (scrollBar.m_buttonOptions.m_symbol.m_texture < 0 || m_rd.IsTextureDisposed(scrollBar.m_buttonOptions.m_symbol.m_texture))
                    {
                        scrollBar.m_buttonOptions.m_symbol.m_texture = m_rd.CreateTexture(
                            scrollBar.m_buttonOptions.m_symbol.m_bitmapData,
                            scrollBar.m_buttonOptions.m_symbol.m_iBitmapAlphaLevel);
                    }
                }
                m_rd.MakeShapeListDrawData(ref scrollBar.m_ddButton1Icon, new ElvaRo.RenderingDefinitions.PointFloat[] { new ElvaRo.RenderingDefinitions.PointFloat(iBarX + iBarW / 2f + xAdd, iButtonY1 + iButtonYdelta / 2f + yAdd) }, scrollBar.m_buttonOptions.m_symbol.ToPointShapeData(), false, false, null, PointColoringTarget.Off);
                scrollBar.m_buttonOptions.m_symbol.m_dAngle = angle;
                xAdd = yAdd = 0;
                if (scrollBar.m_eState == ScrollBarBase.ScrollBarState.Button2Down)
                {
                    xAdd = 1;
                    yAdd = 1;
                }
                m_rd.MakeShapeListDrawData(ref scrollBar.m_ddButton2Icon, new ElvaRo.RenderingDefinitions.PointFloat[] { new ElvaRo.RenderingDefinitions.PointFloat(iBarX + iBarW / 2f + xAdd, iButtonY2 + iButtonYdelta / 2f + yAdd) }, scrollBar.m_buttonOptions.m_symbol.ToPointShapeData(), false, false, null, PointColoringTarget.Off);
            }

            if (scrollBar.m_ddScrollThumb == null)
            {
                //draw thumb; it looks pressed while dragged or while selected under the mouse
                ColorRD c1 = scrollBar.m_scrollThumbOptions.m_buttonShape.m_color1;
                ColorRD c2 = scrollBar.m_scrollThumbOptions.m_buttonShape.m_color2;
                bool bPressed = (scrollBar.m_eState == ScrollBarBase.ScrollBarState.DraggingScrollThumb ||
                                    (scrollBar.m_interactionState == UserInteractiveObject.InteractionState.Selecting && scrollBar.m_eMouseOverItem == ScrollBarBase.MouseOverItem.ScrollBox));
                if (bPressed)
                {
                    scrollBar.m_scrollThumbOptions.m_buttonShape.m_color1 = c2;
                    scrollBar.m_scrollThumbOptions.m_buttonShape.m_color2 = c1;
                }
                // The thumb is centered on the bar's axis whatever its own width is.
                m_rd.MakeShapeListDrawData(ref scrollBar.m_ddScrollThumb, new ElvaRo.RenderingDefinitions.PointFloat[] { new ElvaRo.RenderingDefinitions.PointFloat(iScrollBoxX + iBarW / 2f, iScrollBoxY + iScrollBoxH / 2) }, scrollBar.m_scrollThumbOptions.m_buttonShape.ToPointShapeData(), false, false, null, PointColoringTarget.Off);
                if (bPressed)
                {
                    scrollBar.m_scrollThumbOptions.m_buttonShape.m_color1 = c1;
                    scrollBar.m_scrollThumbOptions.m_buttonShape.m_color2 = c2;
                }
            }

            if (scrollBar.m_bFocused)
            {
                m_rd.DrawWithDrawData(scrollBar.m_ddFocusRect);
            }

            DrawRectFillRotatedBordered(new RectangleRD(iBarX, iBarY, iBarW, iBarH), new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), scrollBar.m_backgroundFill, false,
                RectangleRD.Empty, 0,
                scrollBar.m_border.m_style, (float)scrollBar.m_border.m_dWidth, scrollBar.m_border.m_color1, scrollBar.m_border.m_color2, false);

            // Oval buttons are drawn anti-aliased; arrows are always drawn anti-aliased.
            bool bOvalButtons = scrollBar.m_buttonOptions.m_style == ScrollButtonStyle.Oval;
            if (bOvalButtons)
                m_rd.EnableAntiAlias(true);
            m_rd.DrawWithDrawData(scrollBar.m_ddButton1);
            m_rd.DrawWithDrawData(scrollBar.m_ddButton2);
            if (!bOvalButtons)
                m_rd.EnableAntiAlias(true);
            m_rd.DrawWithDrawData(scrollBar.m_ddButton1Icon);
            m_rd.DrawWithDrawData(scrollBar.m_ddButton2Icon);
            m_rd.EnableAntiAlias(false);
            if (bDrawScrollBox)
            {
                if (scrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval)
                    m_rd.EnableAntiAlias(true);
                m_rd.DrawWithDrawData(scrollBar.m_ddScrollThumb);
                if (scrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval)
                    m_rd.EnableAntiAlias(false);
            }
            m_rd.SetClipRect(drawRect);
        }
    }
}
