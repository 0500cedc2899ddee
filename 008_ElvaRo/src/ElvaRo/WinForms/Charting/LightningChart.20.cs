using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewXY;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode
    {

        #region Grid/Axis routines


        /// <summary>
        /// Expands each grid line into short segment pairs along the plot span, following the
        /// grid's dash pattern. Returns null for a null input or when the control size is not
        /// positive. The output holds tmLinesToGenerate * tmTotalSegments * tmPattern * 2 vertices.
        /// </summary>
        private RenderingDefinitions.PointFloat[] GenerateDashedGridLinesData(RenderingDefinitions.PointFloat[] lineCoordPair, bool xAxisLines, GridOptions gridOptions)
        {
            if (lineCoordPair == null || m_iCtrlHeightTmpIsInvalid())
            {
                return null;
            }

            int len = lineCoordPair.Length;
            float fStart = 0;
            float fEnd = 0;
            // Lines for the X axis run vertically between the top and bottom margins. Lines for
            // the Y axis run horizontally between the left and right margins.
            if (xAxisLines)
            {
                fStart = m_viewXY.m_iMarginTop;
                fEnd = lmtcs - m_viewXY.m_iMarginBottom;
            }
            else
            {
                fStart = m_viewXY.m_iMarginLeft;
                fEnd = lmtct - m_viewXY.m_iMarginRight;
            }

            // tmOut holds start/end offsets, in pixels, of each drawn piece within one pattern
            // repeat of length tmBaseFillLength. Consecutive entry pairs become one segment.
            int tmPattern = 1;
            int tmBaseFillLength = 5;
            int tmTotalSegments = 1;
            float[] tmOut;

            // Get pattern properties
            if (gridOptions.m_enumPattern == LinePattern.Dash)
            {
                // 1 x Dash
                tmPattern = 1;
                // For example, a pattern scale of 2 gives a repeat length of 10 px. Each repeat
                // then draws 0 to 5 px, and a 300 px span needs ceil(300 / 10) = 30 repeats.
                tmBaseFillLength *= gridOptions.m_iPatternScale;
                // The ceiling lets the last repeat run past fEnd by up to one repeat length. A
                // pattern scale of 0 makes the repeat length 0, and the division then yields
                // infinity or NaN before the cast.
                tmTotalSegments = (int)Math.Ceiling((double)((fEnd - fStart) / tmBaseFillLength));

                tmOut = new float[tmPattern * 2];
                tmOut[0] = 0;
                tmOut[1] = 0.5f * tmBaseFillLength;

            }
            else if (gridOptions.m_enumPattern == LinePattern.Dot)
            {
                // 1 dot
                tmPattern = 1;
                tmBaseFillLength = 4;
                tmBaseFillLength *= gridOptions.m_iPatternScale;
                tmTotalSegments = (int)Math.Ceiling((double)((fEnd - fStart) / tmBaseFillLength));

                tmOut = new float[tmPattern * 2];
                tmOut[0] = 0;
                tmOut[1] = 0.2f * tmBaseFillLength;

            }
            else if (gridOptions.m_enumPattern == LinePattern.DashDot)
            {
                // 1 x dash and 1 x dot
                tmPattern = 2;
                tmBaseFillLength *= gridOptions.m_iPatternScale;
                tmTotalSegments = (int)Math.Ceiling((double)((fEnd - fStart) / tmBaseFillLength));

                tmOut = new float[tmPattern * 2];
                tmOut[0] = 0;
                // DashDot draws a dash over 0 to 40% of the repeat and a dot over 65 to 75%. That
                // gives two segments, or four offsets, per repeat.
                tmOut[1] = 0.4f * tmBaseFillLength;
                tmOut[2] = 0.65f * tmBaseFillLength;
                tmOut[3] = 0.75f * tmBaseFillLength;
            }
            else if (gridOptions.m_enumPattern == LinePattern.SmallDot)
            {
                // 1 dot
                tmPattern = 1;
                tmBaseFillLength = 2;
                tmBaseFillLength *= gridOptions.m_iPatternScale;
                tmTotalSegments = (int)Math.Ceiling((double)((fEnd - fStart) / tmBaseFillLength));

                tmOut = new float[tmPattern * 2];
                tmOut[0] = 0;
                tmOut[1] = 0.5f * tmBaseFillLength;
            }
            else
            {
                // None
                tmPattern = 1;
                // Without a pattern, one segment covers the whole span. tmBaseFillLength stays at
                // 5, but it is only multiplied by fill = 0, so it has no effect.
                tmTotalSegments = 1;

                tmOut = new float[tmPattern * 2];
                tmOut[0] = 0;
                tmOut[1] = fEnd - fStart;
            }

            int tmPatternInner = tmTotalSegments * tmPattern;

            int tmLinesToGenerate = len / 2;
            RenderingDefinitions.PointFloat[] tmVertData = null;
            // The product check also skips allocation when the segment count is zero or negative.
            // That happens when fEnd <= fStart, and the method then returns null.
            if (tmLinesToGenerate > 0 && (tmLinesToGenerate * tmPatternInner * 2) > 0)
            {
                tmVertData = new RenderingDefinitions.PointFloat[tmLinesToGenerate * tmPatternInner * 2];

                int index = 0;
                // Only the first point of each pair is read, because it supplies the fixed
                // coordinate of the line. The second point is ignored.
                for (int main = 0; main < len; main = main + 2)
                {
                    for (int fill = 0; fill < tmTotalSegments; fill++)
                    {
                        for (int pat = 0; pat < (tmPattern * 2); pat++)
                        {
                            if (xAxisLines)
                            {
                                tmVertData[index].X = lineCoordPair[main].X;
                                // Offsets are rounded to whole pixels before being added, so
                                // segment ends fall on pixel boundaries.
                                tmVertData[index++].Y = fStart + (fill * tmBaseFillLength) + (float)ChartTools.RoundToNearestInterval(tmOut[pat], 1.0);

                            }
                            else
                            {
                                tmVertData[index].X = fStart + (fill * tmBaseFillLength) + (float)ChartTools.RoundToNearestInterval(tmOut[pat], 1.0);
                                tmVertData[index++].Y = lineCoordPair[main].Y;
                            }


                        }

                    }
                }
            }

            return tmVertData;

        }


        /// <summary>
        /// Rebuilds each grid line so it spans the full plot area between the margins. Only the
        /// first point of each input pair is used. The output has the same length as the input, so
        /// the input length must be even, or main + 1 runs past the end.
        /// </summary>
        private RenderingDefinitions.PointFloat[] GenerateSolidGridLinesData(RenderingDefinitions.PointFloat[] lineCoordPair, bool xAxisLines, GridOptions gridOptions)
        {
            if (lineCoordPair == null || lmtcs <= 0 || lmtct <= 0 || lineCoordPair.Length < 1)
            {
                return null;
            }

            float fStart = 0;
            float fEnd = 0;
            if (xAxisLines)
            {
                fStart = m_viewXY.m_iMarginTop;
                fEnd = lmtcs - m_viewXY.m_iMarginBottom;
            }
            else
            {
                fStart = m_viewXY.m_iMarginLeft;
                fEnd = lmtct - m_viewXY.m_iMarginRight;
            }

            RenderingDefinitions.PointFloat[] tmVertData = new RenderingDefinitions.PointFloat[lineCoordPair.Length];

            for (int main = 0; main < lineCoordPair.Length; main = main + 2)
            {
                if (xAxisLines)
                {
                    tmVertData[main].X = lineCoordPair[main].X;
                    tmVertData[main].Y = fStart;

                    tmVertData[main + 1].X = lineCoordPair[main].X;
                    tmVertData[main + 1].Y = fEnd;

                }
                else
                {
                    tmVertData[main].X = fStart;
                    tmVertData[main].Y = lineCoordPair[main].Y;

                    tmVertData[main + 1].X = fEnd;
                    tmVertData[main + 1].Y = lineCoordPair[main].Y;
                }

            }

            return tmVertData;
        }


        /// <summary>
        /// True when an X coordinate lies left of the left margin or right of the control width
        /// minus the right margin.
        /// </summary>
        private bool CursorOutsideDrawingArea(float coord)
        {
            return coord < m_viewXY.m_iMarginLeft || coord > (lmtct - m_viewXY.m_iMarginRight);
        }


        /// <summary>
        /// True when either control dimension, lmtct or lmtcs, is zero or negative.
        /// </summary>
        private bool m_iCtrlHeightTmpIsInvalid()
        {
            return lmtct <= 0 || lmtcs <= 0;
        }

        #endregion


    }
}
