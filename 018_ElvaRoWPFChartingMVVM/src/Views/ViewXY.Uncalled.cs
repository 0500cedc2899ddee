// Out of the build: first-commit members of ViewXY.cs, kept verbatim. Uncalled (no caller in 015-018 under this or any name found); written on members declared nowhere.
using System;
using ElvaRo.Common.InternalExtensions;
using System.Collections.Generic;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Maps;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;

namespace ElvaRo.WPF.ChartingMVVM.Views
{
	public partial class ViewXY
	{
            /// <summary>
            /// Builds an aspect-locked zoom rectangle on the axes chosen by the aspect-ratio
            /// settings, then converts its pixel corners into axis values. If either axis list is
            /// null, all four outputs are zero and the out axes may be null.
            /// </summary>
            private void CalculateAspectRatioZoomRanges(int iX1, int iY1, int iX2, int iY2, out double p_dMaxY, out double p_dMinY, out double p_dMinX,
                out double p_dMaxX, bool p_bLimitInsideGraph, out AxisX xAxis, out AxisY yAxis)
            {
                xAxis = m_listXAxes != null ? m_listXAxes[m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex] : null;
                yAxis = m_listYAxes != null ? m_listYAxes[m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex] : null;
                if (xAxis is null || yAxis is null)
                {
                    p_dMaxY = 0;
                    p_dMinY = 0;
                    p_dMinX = 0;
                    p_dMaxX = 0;
                    return;
                }
                // A drag narrower than two pixels is widened to two, so width and height never
                // reach zero before they are divided into the aspect ratio. For example, iX1 = 100
                // and iX2 = 100 become 100 and 102.
                if (iX2 - 1 <= iX1)
                {
                    iX2 = iX1 + 2;
                }
                if (iY2 - 1 <= iY1)
                {
                    iY2 = iY1 + 2;
                }
                RecalculateAxisSelectionConversionRatio();
                RectangleZoomMode rectangleZoomMode = m_zoomPanOptions.m_rectangleZoomMode;
                bool bLimitArea = m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph;
                // The plot area excludes the margins plus one pixel of border on each side. For
                // example, an 800 pixel image with margins of 50 and 30 gives 800 - 50 - 30 - 2 =
                // 718.
                double graphWidth = (double)m_chart.m_iImageWidth - (double)m_iMarginLeft - (double)m_iMarginRight - 2.0;
                double graphHeight = (double)m_chart.m_iImageHeight - (double)m_iMarginTop - (double)m_iMarginBottom - 2.0;
                double aspectRatio = graphWidth / graphHeight;
                double width = iX2 - iX1;
                double height = iY2 - iY1;
                // When zooming about the origin, the rectangle is mirrored around the origin
                // pixel, so the drag end sets half of the width or height. An origin at x = 300
                // with a drag end at 340 gives an offset of 40, so iX2 = 340, iX1 = 260 and the
                // width is 80.
                if (m_zoomPanOptions.IsZoomAboutOrigin())
                {
                    if (rectangleZoomMode != RectangleZoomMode.AboutYAxisZoomOrigin)
                    {
                        float xOrigin = xAxis.GetPixelLocationValue(xAxis.m_dZoomOrigin, false, null);
                        if (xOrigin < analn.anarv.X)
                        {
                            iX2 = (int)analn.anarv.X;
                        }
                        else
                        {
                            iX2 = (int)xOrigin;
                        }
                        // The offset is taken as an absolute value, so the result is the same
                        // whichever side of the origin the drag ends on.
                        int originOffsetX = (int)(xOrigin - analn.anarv.X);
                        if (originOffsetX < 0)
                        {
                            originOffsetX = -originOffsetX;
                        }
                        iX1 = iX2 - 2 * originOffsetX;
                        width = iX2 - iX1;
                    }
                    if (rectangleZoomMode != RectangleZoomMode.AboutXAxisZoomOrigin)
                    {
                        float yOrigin = yAxis.GetPixelLocationValue(yAxis.m_dZoomOrigin);
                        if (yOrigin < analn.anarv.Y)
                        {
                            iY2 = (int)analn.anarv.Y;
                        }
                        else
                        {
                            iY2 = (int)yOrigin;
                        }
                        // Screen Y grows downward, so the subtraction is the reverse of the X
                        // case; the absolute value that follows makes the order irrelevant.
                        int originOffsetY = (int)(analn.anarv.Y - yOrigin);
                        if (originOffsetY < 0)
                        {
                            originOffsetY = -originOffsetY;
                        }
                        iY1 = iY2 - 2 * originOffsetY;
                        height = iY2 - iY1;
                    }
                }
                // The shorter side is grown to match the plot's aspect ratio, so the rectangle
                // only ever expands. With a ratio of 2.0 and a 100 x 80 drag, the width becomes
                // 160 and the height stays 80.
                if (width < height * aspectRatio)
                {
                    width = height * aspectRatio;
                }
                else
                {
                    height = width / aspectRatio;
                }
                // If the grown rectangle is larger than the plot, both sides are scaled down by
                // the same factor, so the aspect ratio is kept while it is made to fit.
                if (bLimitArea)
                {
                    if (graphWidth < width)
                    {
                        double scale = graphWidth / width;
                        width = graphWidth;
                        height *= scale;
                    }
                    if (graphHeight < height)
                    {
                        double scale = graphHeight / height;
                        height = graphHeight;
                        width *= scale;
                    }
                }
                switch (rectangleZoomMode)
                {
                    case RectangleZoomMode.Horizontal:
                    case RectangleZoomMode.Vertical:
                    case RectangleZoomMode.HorizontalAndVertical:
                        // The rectangle is anchored at the drag start and extends toward the drag
                        // end, so a drag in any direction keeps the start corner fixed.
                        if (analn.anaru.X < analn.anarv.X)
                        {
                            iX1 = (int)analn.anaru.X;
                            iX2 = iX1 + (int)width;
                        }
                        else
                        {
                            iX2 = (int)analn.anaru.X;
                            iX1 = iX2 - (int)width;
                        }
                        if (analn.anaru.Y < analn.anarv.Y)
                        {
                            iY1 = (int)analn.anaru.Y;
                            iY2 = iY1 + (int)height;
                        }
                        else
                        {
                            iY2 = (int)analn.anaru.Y;
                            iY1 = iY2 - (int)height;
                        }
                        break;
                    case RectangleZoomMode.AboutXAxisZoomOrigin:
                        // The rectangle is centred horizontally on the X zoom origin; vertically
                        // it stays anchored at the drag start.
                        iX1 = (int)(xAxis.GetPixelLocationValue(xAxis.m_dZoomOrigin, false, null) - width / 2.0);
                        iX2 = iX1 + (int)width;
                        if (analn.anarv.Y < analn.anaru.Y)
                        {
                            iY2 = (int)analn.anaru.Y;
                            iY1 = iY2 - (int)height;
                        }
                        else
                        {
                            iY1 = (int)analn.anaru.Y;
                            iY2 = iY1 + (int)height;
                        }
                        break;
                    case RectangleZoomMode.AboutYAxisZoomOrigin:
                        // The rectangle is centred vertically on the Y zoom origin; horizontally
                        // it stays anchored at the drag start.
                        iY1 = (int)(yAxis.GetPixelLocationValue(yAxis.m_dZoomOrigin) - height / 2.0);
                        iY2 = iY1 + (int)height;
                        if (analn.anarv.X < analn.anaru.X)
                        {
                            iX2 = (int)analn.anaru.X;
                            iX1 = iX2 - (int)width;
                        }
                        else
                        {
                            iX1 = (int)analn.anaru.X;
                            iX2 = iX1 + (int)width;
                        }
                        break;
                    case RectangleZoomMode.AboutXYZoomOrigin:
                        iX1 = (int)(xAxis.GetPixelLocationValue(xAxis.m_dZoomOrigin, false, null) - width / 2.0);
                        iX2 = iX1 + (int)width;
                        iY1 = (int)(yAxis.GetPixelLocationValue(yAxis.m_dZoomOrigin) - height / 2.0);
                        iY2 = iY1 + (int)height;
                        break;
                }
                // Any rectangle that crosses a plot edge is shifted back inside while its size is
                // kept. Because the right and bottom checks run after the left and top ones, they
                // win when the rectangle is larger than the plot.
                if (bLimitArea)
                {
                    if (iX1 < m_iMarginLeft - 1)
                    {
                        iX1 = m_iMarginLeft - 1;
                        iX2 = iX1 + (int)width;
                    }
                    if (iY1 < m_iMarginTop + 1)
                    {
                        iY1 = m_iMarginTop + 1;
                        iY2 = iY1 + (int)height;
                    }
                    if (m_chart.m_iImageWidth - m_iMarginRight - 1 < iX2)
                    {
                        iX2 = m_chart.m_iImageWidth - m_iMarginRight - 1;
                        iX1 = iX2 - (int)width;
                    }
                    if (m_chart.m_iImageHeight - m_iMarginBottom - 1 < iY2)
                    {
                        iY2 = m_chart.m_iImageHeight - m_iMarginBottom - 1;
                        iY1 = iY2 - (int)height;
                    }
                }
                // Screen Y points downward, so the top pixel iY1 gives the Y maximum and the
                // bottom pixel iY2 gives the minimum.
                xAxis.GetData(iX1, out p_dMinX, false);
                yAxis.GetData((float)iY1, out p_dMaxY);
                xAxis.GetData(iX2, out p_dMaxX, false);
                yAxis.GetData((float)iY2, out p_dMinY);
            }
	}
}
