// DrawXAxisGapGDI, the software-path counterpart of RenderScaleBreakGapX (LanneRen.AxisTitlesAndTicks), called as
// rbkbh(axis, segment, scaleBreak) beside rbjwt. Names, as RenderScaleBreakGapX uses them: graph rectangle rbluo,
// ValueToCoordPx, the line style's colour/mitering m_iColorCached/m_dashStyle, RenderFill (LanneRen_WPF_net40); the
// no-draw style is AxisRangeGapStyle.None. RenderDeviceGDIPlus.DrawWithDrawData disposes by default, so the call
// passes false and the following Dispose stays.
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Axes;

namespace ElvaRo.WPF.Charting
{
    partial class LightningChart
    {
        private void DrawXAxisGapGDI(AxisX axisX, AxisRange axisRange, ScaleBreak er)
        {
            float fTop = m_viewXY.rbluo.Y;
            float fBottom = m_viewXY.rbluo.Bottom;
            float fX = 0;
            float fX2 = 0;
            float fGap = (float)er.m_dGap;
            if (axisRange == null)
            {
                // With no range before the break, the gap runs from the graph edge to the break
                // end: the right edge when the axis is reversed, the left edge otherwise.
                if (axisX.m_bReversed)
                {
                    fX2 = m_viewXY.rbluo.Right - 1;
                    // Here the gap width is worked out from the coordinate of the break end, and
                    // the configured m_dGap is not used for the geometry.
                    fGap = (float)(fX2 - axisX.ValueToCoordPx(er.m_dEnd, false, null));
                    fX = fX2 - fGap;
                }
                else
                {
                    fX = m_viewXY.rbluo.X;
                    fGap = (float)(axisX.ValueToCoordPx(er.m_dEnd, false, null) - fX);
                    fX2 = fX + fGap;
                }
            }
            else
            {
                // With a range, the gap is put on the side of the range where values continue:
                // left of it when reversed, right of it otherwise.
                if (axisX.m_bReversed)
                {
                    fX = axisRange.DrawRectangle.Left - fGap;
                    fX2 = axisRange.DrawRectangle.Left;
                }
                else
                {
                    fX = axisRange.DrawRectangle.Right;
                    // One pixel is taken off in the normal direction so the gap does not overlap
                    // the next range's first column; the reversed side keeps the full width.
                    fGap -= 1;
                    fX2 = fX + fGap;
                }
            }

            if (er.m_style == AxisRangeGapStyle.Fill)
            {
                RectangleRD rdGap = new RectangleRD();
                rdGap.X = fX;
                rdGap.Width = fGap;
                rdGap.Y = m_viewXY.rbluo.Y;
                rdGap.Height = m_viewXY.rbluo.Height - 1;
                // A zero or negative width, for example when the break end is off-screen, skips
                // the fill.
                if (rdGap.Width > 0)
                {
                    RenderFill(rdGap, er.m_fill, true);
                }
            }
            else if (er.m_style == AxisRangeGapStyle.DiagonalLineDown ||
                er.m_style == AxisRangeGapStyle.DiagonalLineUp)
            {
                float fSpacing = (float)er.m_dDiagonalLineSpacing;
                // Starting one gap height above the top keeps the slanted lines that enter from
                // the upper-left corner, so the band has no empty triangle at the top.
                float fStart = (float)(fTop - er.m_dGap);
                // Room for one start/end pair per spacing step from fTop minus the gap down to
                // fBottom, plus one extra pair so the last diagonal still reaches the bottom edge.
                // Example: fTop 10, gap 20, bottom 110, spacing 10 gives (110 - (-10)) / 10 + 1 =
                // 13 lines, 26 points. A zero spacing makes the division infinite or undefined
                // before the cast, so spacing is expected to be positive.
                PointFloat[] aLines = new PointFloat[(int)((fBottom - fStart) / fSpacing + 1) * 2];
                if (er.m_style == AxisRangeGapStyle.DiagonalLineUp)
                {
                    // For upward lines each segment ends fGap above where it starts, so the start
                    // is pushed down by the gap to keep the same vertical coverage as the downward
                    // style.
                    fStart += fGap;
                }
                for (int i = 0; i < aLines.Length / 2; ++i)
                {
                    aLines[i * 2].X = fX;
                    aLines[i * 2].Y = fStart;
                    aLines[i * 2 + 1].X = fX2;
                    if (er.m_style == AxisRangeGapStyle.DiagonalLineDown)
                    {
                        aLines[i * 2 + 1].Y = fStart + fGap;
                    }
                    else
                    {
                        aLines[i * 2 + 1].Y = fStart - fGap;
                    }
                    fStart += fSpacing;
                }

                global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi dd = m_rdGDI.MakeLineDrawData(aLines.ToRenderingType(), true, (float)er.m_lineStyle.m_dWidth,
                    global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(er.m_lineStyle.m_enumPattern), er.m_lineStyle.m_iPatternScale,
                    (global::ElvaRo.RenderingDefinitions.LineAntialias)er.m_lineStyle.m_enumAntiAliasing, er.m_lineStyle.m_iColorCached,
                    er.m_lineStyle.m_dashStyle, false, false);
                // The line segments are built with the full gap width, and only the clip rectangle
                // is narrowed to the graph area, so lines that cross the edge are cut rather than
                // bent.
                if (m_viewXY.rbluo.Right < fX2)
                {
                    fX2 = m_viewXY.rbluo.Right;
                }
                if (fX < m_viewXY.rbluo.Left)
                {
                    fX = m_viewXY.rbluo.Left;
                }
                // A gap lying wholly outside the graph collapses to fX >= fX2 after clamping, and
                // then nothing is drawn.
                if (fX < fX2)
                {
                    // The current clip is saved and put back afterwards so later drawing is not
                    // confined to the gap band.
                    RectangleRD rdCurrentClip = m_rdGDI.GetClipRect();
                    m_rdGDI.SetClipRect(new RectangleRD(fX, fTop, fX2 - fX, fBottom - fTop - 1));
                    m_rdGDI.DrawWithDrawData(dd, false);
                    m_rdGDI.SetClipRect(rdCurrentClip);
                }
                dd.Dispose();
            }
            else if (er.m_style != AxisRangeGapStyle.None)
            {
                OnChartMessage(MessageSeverity.Information, MessageType.InvalidPropertySetting, this,
                    string.Format("ScaleBreak Gap style <{0}> is not implemented", er.m_style), "");
            }
        }
    }
}
