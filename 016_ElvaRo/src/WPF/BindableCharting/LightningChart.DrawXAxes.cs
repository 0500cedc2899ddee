// DrawXAxes, the Direct3D pass LanneRen.DrawXYChart calls: the same walk as the GDI twin DrawXAxesGDI (LanneRen.AxesAndCursorsGdi): per
// visible X axis, sweeping pages / visible ranges / plain, each through the 17-argument DrawXAxis (LightningChart.XAxis),
// titles batched per page, vertical labels last, with the engine m_rd, DrawXAxis/DrawXAxisGap and
// DrawRotatedStringBatch(list, false). The axes' draw data is kept between frames, so the GDI pass's per-axis
// FreeDrawData is not done here.
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.Axes;

namespace ElvaRo.WPF.BindableCharting
{
    public sealed partial class LightningChart
    {
        private void DrawXAxes()
        {
            m_rd.EnableAntiAlias(true);
            m_rd.EnableAntiAlias(false);

            bool barMode = true;
            bool tickLabelsInbetween = false;
            bool limitLabelSpacingToBarSpacing = true;

            // Moused titles are cleared before any axis draws, so the list holds only the titles
            // of this frame.
            m_viewXY.m_listMousedXAxisTitles.Clear();
            List<BatchTextDrawItem> createdVertLabels = new List<BatchTextDrawItem>();
            List<BatchTextDrawItem> createdAxisTitles = new List<BatchTextDrawItem>();
            List<BatchTextDrawItem> createdUnitsTitles = new List<BatchTextDrawItem>();
            // The clip is saved once here and put back at the end, because each axis path changes
            // it.
            RectangleRD origClipRect = m_rd.GetClipRect();
            for (int i = 0; i < m_iVisibleXAxisCount; i++)
            {
                AxisX axisX = m_listVisibleXAxes[i];
                float firstAxisPos = m_aXAxisPosition[i];
                if (axisX != null)
                {
                    axisX.SetSubNodeOwners(m_viewXY);
                }

                // Mouse scaling is checked for each axis and passed down, so each axis decides
                // this for itself.
                bool transformEnabled = axisX.AllowMouseScaling(m_viewXY);

                if (axisX.m_enumScrollMode == XAxisScrollMode.Sweeping)
                {
                    int sweepPage = 1;
                    double scaleWidth = axisX.m_dMaximum - axisX.m_dMinimum;
                    double gapWidth = axisX.m_dSweepingGapPercents * scaleWidth / 100.0;
                    if (axisX.m_dScrollPos > axisX.m_dMaximum - gapWidth)
                    {
                        sweepPage = 2;
                    }

                    if (sweepPage == 1)
                    {
                        m_rd.SetClipRect(RectangleRD.Empty);

                        List<BatchTextDrawItem> createdAxisTitlesPage1 = new List<BatchTextDrawItem>();
                        DrawXAxis(axisX, 0, sweepPage, firstAxisPos,
                          m_viewXY.m_drawRoundGraphRect.Height, 0, axisX.m_dMinimum, axisX.m_dMaximum,
                          limitLabelSpacingToBarSpacing, transformEnabled, barMode, tickLabelsInbetween, true,
                          ref createdAxisTitlesPage1, ref createdVertLabels, ref createdUnitsTitles, null);
                        if (createdAxisTitlesPage1.Count > 0)
                        {
                            m_rd.DrawRotatedStringBatch(createdAxisTitlesPage1, false);
                        }
                        if (createdAxisTitles.Count > 0)
                        {
                            m_viewXY.m_listMousedXAxisTitles.AddRange(createdAxisTitles);
                        }

                        createdAxisTitlesPage1.DisposeAllAndClear();
                    }
                    else
                    {
                        // Page 2 starts when the scroll position enters the gap at the end of the
                        // scale. For example, with minimum 0, maximum 100 and a gap of 10 percent,
                        // the gap width is 10, so scroll position 95 starts page 2. Then sweepPos0
                        // = 95 - 100 + 10 = 5, and page 0 is drawn only from value 5 to the end,
                        // beyond the gap.
                        double sweepPos0 = axisX.m_dScrollPos - scaleWidth + gapWidth;
                        // The gap width in pixels is taken from the client width minus the
                        // margins, with the same percentage as the value gap. For example, with
                        // client width 1000, margins 50 and 30, and 10 percent, the gap is 92
                        // pixels.
                        int clippingWidth = MathRoutines.RoundToInt((m_iClientSizeW - m_viewXY.m_iMarginLeft
                          - m_viewXY.m_iMarginRight) * axisX.m_dSweepingGapPercents / 100.0);

                        RectangleRD roundViewRect = m_viewXY.m_drawRoundGraphRect;

                        if (axisX.m_bReversed)
                        {
                            // The reversed axis starts its page-0 clip one pixel left of the graph
                            // area so the edge tick is not cut off.
                            axisX.m_rectClipSweepPage0.X = roundViewRect.X - 1;
                            axisX.m_rectClipSweepPage0.Width = MathRoutines.RoundToInt(axisX.ValueToCoordNonDPI(sweepPos0, false, null) - m_viewXY.m_iMarginLeft);
                        }
                        else
                        {
                            // On a normal axis, page 0 keeps only its right part, from the
                            // coordinate of sweepPos0 to the right margin. The added pixel keeps
                            // the last tick inside the clip.
                            axisX.m_rectClipSweepPage0.X = MathRoutines.RoundToInt(axisX.ValueToCoordNonDPI(sweepPos0, false, null));
                            axisX.m_rectClipSweepPage0.Width = m_iClientSizeW - m_viewXY.m_iMarginRight - axisX.m_rectClipSweepPage0.X + 1;
                        }

                        if (axisX.m_rectClipSweepPage0.Width > 0)
                        {
                            axisX.m_rectClipSweepPage0.Y = 0;
                            axisX.m_rectClipSweepPage0.Height = m_iClientSizeH;

                            List<BatchTextDrawItem> createdAxisTitlesPage0 = new List<BatchTextDrawItem>();
                            m_rd.SetClipRect(axisX.m_rectClipSweepPage0);
                            DrawXAxis(axisX, 0, sweepPage, firstAxisPos,
                              m_viewXY.m_drawRoundGraphRect.Height, 0, axisX.m_dMinimum, axisX.m_dMaximum,
                              limitLabelSpacingToBarSpacing, transformEnabled, barMode, tickLabelsInbetween, true,
                              ref createdAxisTitlesPage0, ref createdVertLabels, ref createdAxisTitles, null);
                            if (createdAxisTitlesPage0.Count > 0)
                            {
                                // The clip is saved and then widened into the margin so that
                                // titles and labels outside the graph area are not cut. The saved
                                // values are put back afterwards, because m_rectClipSweepPage0 is
                                // kept on the axis beyond this draw.
                                int w = (int)axisX.m_rectClipSweepPage0.Width;
                                int x = (int)axisX.m_rectClipSweepPage0.X;

                                if (axisX.m_bReversed)
                                {
                                    axisX.m_rectClipSweepPage0.Width = m_viewXY.m_iMarginLeft + w;
                                    axisX.m_rectClipSweepPage0.X = 0;
                                }
                                else
                                {
                                    axisX.m_rectClipSweepPage0.Width = m_iClientSizeW - x;
                                }
                                m_rd.SetClipRect(axisX.m_rectClipSweepPage0);
                                m_rd.DrawRotatedStringBatch(createdAxisTitlesPage0, false);
                                axisX.m_rectClipSweepPage0.X = x;
                                axisX.m_rectClipSweepPage0.Width = w;
                            }
                            m_rd.SetClipRect(RectangleRD.Empty);

                            createdAxisTitlesPage0.DisposeAllAndClear();
                        }

                        bool widthReduced = false;
                        if (axisX.m_bReversed)
                        {
                            int realCoordX = MathRoutines.RoundToInt(axisX.ValueToCoordNonDPI(axisX.m_dScrollPos - scaleWidth, false, null));
                            axisX.m_rectClipSweepPage1.X = realCoordX;
                            // If the page-1 area would run into the gap on the reversed side, its
                            // width is cut by the gap width. widthReduced then stops the clip from
                            // being widened for titles, so the gap stays clear.
                            if (realCoordX - clippingWidth < roundViewRect.Left)
                            {
                                axisX.m_rectClipSweepPage1.Width = roundViewRect.Right - roundViewRect.Left - clippingWidth;
                                widthReduced = true;
                            }
                            else
                            {
                                axisX.m_rectClipSweepPage1.Width = roundViewRect.Right - realCoordX;
                            }
                        }
                        else
                        {
                            int realCoordX = MathRoutines.RoundToInt(axisX.ValueToCoordNonDPI(axisX.m_dScrollPos - scaleWidth, false, null));
                            // On a normal axis, page 1 reaches from the left edge to the scroll
                            // coordinate. If that would leave less than the gap before the right
                            // margin, the width is cut by the gap width.
                            if (realCoordX + clippingWidth > m_iClientSizeW - m_viewXY.m_iMarginRight)
                            {
                                axisX.m_rectClipSweepPage1.Width = m_iClientSizeW - clippingWidth
                                  - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight;
                                widthReduced = true;
                            }
                            else
                            {
                                // One pixel is subtracted here for the same reason as on page 0,
                                // so the edge tick at the left border is kept.
                                axisX.m_rectClipSweepPage1.X = roundViewRect.X - 1;
                                axisX.m_rectClipSweepPage1.Width = realCoordX - axisX.m_rectClipSweepPage1.X;
                            }
                        }

                        if (axisX.m_rectClipSweepPage1.Width > 0)
                        {
                            List<BatchTextDrawItem> createdAxisTitlesPage1 = new List<BatchTextDrawItem>();
                            axisX.m_rectClipSweepPage1.Y = 0;
                            axisX.m_rectClipSweepPage1.Height = m_iClientSizeH;
                            m_rd.SetClipRect(axisX.m_rectClipSweepPage1);
                            // Page 1 is drawn with the scale moved up by one full width. Its
                            // values are the continuation of page 0 and are drawn over the area
                            // where page 0 was cut away.
                            DrawXAxis(axisX, 1, sweepPage, firstAxisPos,
                              m_viewXY.m_drawRoundGraphRect.Height, 0, axisX.m_dMinimum + scaleWidth, axisX.m_dMaximum + scaleWidth,
                              limitLabelSpacingToBarSpacing, transformEnabled, barMode, tickLabelsInbetween, true,
                              ref createdAxisTitlesPage1, ref createdVertLabels, ref createdUnitsTitles, null);
                            if (createdAxisTitlesPage1.Count > 0)
                            {
                                int w = (int)axisX.m_rectClipSweepPage1.Width;
                                int x = (int)axisX.m_rectClipSweepPage1.X;
                                if (axisX.m_bReversed)
                                {
                                    if (!widthReduced)
                                    {
                                        axisX.m_rectClipSweepPage1.Width = m_iClientSizeW - x;
                                    }
                                }
                                else
                                {
                                    if (!widthReduced)
                                    {
                                        axisX.m_rectClipSweepPage1.X = 0;
                                        axisX.m_rectClipSweepPage1.Width = m_viewXY.m_iMarginLeft + w;
                                    }
                                }
                                m_rd.SetClipRect(axisX.m_rectClipSweepPage1);
                                m_rd.DrawRotatedStringBatch(createdAxisTitlesPage1, false);
                                axisX.m_rectClipSweepPage1.X = x;
                                axisX.m_rectClipSweepPage1.Width = w;
                            }
                            m_rd.SetClipRect(RectangleRD.Empty);

                            createdAxisTitlesPage1.DisposeAllAndClear();
                        }
                    }
                }
                else
                {
                    axisX.m_rectClipSweepPage0 = m_viewXY.m_drawRoundGraphRectInside;
                    List<BatchTextDrawItem> createdAxisTitlesPage0 = new List<BatchTextDrawItem>();
                    m_rd.SetClipRect(RectangleRD.Empty);

                    // Axes with visible range pages, which come from scale breaks, are drawn once
                    // for each range. m_iVisibleRangeIndex0 tells the drawing code which range it
                    // is handling.
                    if (axisX.m_drawingSettings.ListVisibleRangePage0 != null && axisX.m_drawingSettings.ListVisibleRangePage0.Count > 0)
                    {
                        for (int k = 0; k < axisX.m_drawingSettings.ListVisibleRangePage0.Count; k++)
                        {
                            AxisRange item = axisX.m_drawingSettings.ListVisibleRangePage0[k];
                            axisX.m_iVisibleRangeIndex0 = k;
                            DrawXAxis(axisX, 0, 1, firstAxisPos,
                              m_viewXY.m_drawRoundGraphRect.Height, 0, item.Minimum, item.Maximum,
                              limitLabelSpacingToBarSpacing, transformEnabled, barMode, tickLabelsInbetween, true,
                              ref createdAxisTitlesPage0, ref createdVertLabels, ref createdUnitsTitles, item);
                        }
                        float overlapMin = 0f;
                        float overlapMax = 0f;
                        ScaleBreak scaleBreakStart = null;
                        ScaleBreak scaleBreakEnd = null;
                        axisX.GetOverlapOnAxisMinMax(ref scaleBreakStart, ref scaleBreakEnd, ref overlapMin, ref overlapMax);
                        // A style of 0 draws no gap mark at the start break, so only other styles
                        // call DrawXAxisGap.
                        if (scaleBreakStart != null && scaleBreakStart.m_style != 0)
                        {
                            DrawXAxisGap(axisX, null, scaleBreakStart);
                        }
                    }
                    else
                    {
                        DrawXAxis(axisX, 0, 1, firstAxisPos,
                          m_viewXY.m_drawRoundGraphRect.Height, 0, axisX.m_dMinimum, axisX.m_dMaximum,
                          limitLabelSpacingToBarSpacing, transformEnabled, barMode, tickLabelsInbetween, true,
                          ref createdAxisTitlesPage0, ref createdVertLabels, ref createdUnitsTitles, null);
                    }

                    m_rd.SetClipRect(RectangleRD.Empty);
                    if (createdAxisTitlesPage0.Count > 0)
                    {
                        m_rd.DrawRotatedStringBatch(createdAxisTitlesPage0, false);
                    }
                    if (createdUnitsTitles.Count > 0)
                    {
                        m_viewXY.m_listMousedXAxisTitles.AddRange(createdUnitsTitles);
                    }
                    createdAxisTitlesPage0.DisposeAllAndClear();
                }

                if (m_bRestoreXAxisProperties)
                {
                    // Saved settings are applied only when their lists are not empty. The lists
                    // are read by the visible-axis index i, so they must be in the same order as
                    // m_listVisibleXAxes.
                    if (m_listXAxisOriginalTitleVerticalAligns.Count != 0 && axisX.m_title != null)
                    {
                        axisX.m_title.m_enumVertAlign = m_listXAxisOriginalTitleVerticalAligns[i];
                    }
                    if (m_listXAxisOriginalUnitsVerticalAligns.Count != 0 && axisX.m_units != null)
                    {
                        axisX.m_units.m_enumVertAlign = m_listXAxisOriginalUnitsVerticalAligns[i];
                    }
                    axisX.m_enumLabelsPos = m_listXAxisOriginalLabelPos[i];
                    axisX.m_enumAlignment = m_listXAxisOriginalVerticalAligns[i];
                    if (m_listXAxisOriginalMajorTickStyleAlingments.Count != 0 && axisX.m_majorTickStyle != null)
                    {
                        axisX.m_majorTickStyle.m_enumAlignment = m_listXAxisOriginalMajorTickStyleAlingments[i];
                    }
                    if (m_listXAxisOriginalMinorTickStyleAlingments.Count != 0 && axisX.m_minorTickStyle != null)
                    {
                        axisX.m_minorTickStyle.m_enumAlignment = m_listXAxisOriginalMinorTickStyleAlingments[i];
                    }
                }

            }

            m_rd.SetClipRect(RectangleRD.Empty);
            // Vertical labels from all axes are drawn last and without a clip, so they are not cut
            // by any page clip.
            if (createdVertLabels.Count > 0)
            {
                m_rd.DrawRotatedStringBatch(createdVertLabels, false);
            }

            createdVertLabels.DisposeAllAndClear();
            m_rd.SetClipRect(origClipRect);
        }
    }
}
