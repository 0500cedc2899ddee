/*
 * Draws the gap of an X-axis scale break in the GDI path, either as a filled strip or as diagonal
 * line hatching, over the full height of the natrb area. DrawScaleBreakGapGdi first finds the
 * strip's horizontal span in pixels, from the axis and the break end or from the neighbouring bar,
 * and then branches on the break's gap style.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;

using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.Views.View3D;

using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Views.ViewPolar;
using SharpDX.Mathematics.Interop;
using System.Runtime.CompilerServices;
using System.Drawing.Text;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;
using BarRD = global::Lcal;
using RoutinesBase = ElvaRo.RenderingEngine.DrawData;
using Routines2D = ElvaRo.RenderingEngines.Gdi.DrawDataGdi;
using AntiAliasing = ElvaRo.RenderingDefinitions.LineAntialias;

namespace ElvaRo.WinForms.Charting
{
    #region LightningChart

	public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt, IDisposable
	{
        #region Private members

        #region Constructs and Destructs

        /// <summary>
        /// With no bar, the strip runs from a graph edge to the coordinate xqrne returns for
        /// m_dEnd. The right edge less one pixel is used when the axis is reversed, and the left
        /// edge otherwise. With a bar, the strip is m_dGap wide and sits against the bar's outer
        /// side.
        /// </summary>
        void DrawScaleBreakGapGdi(
            AxisX delp_axis,            
            BarRD delq_bar,
            ScaleBreak delr_sb)
        {
            float margTop = m_viewXY.natrb.Y;
            float margBottom = m_viewXY.natrb.Bottom;        
            float barLeft = 0;
            float barRight = 0;            
            float barWidth = (float)delr_sb.m_dGap;
            if (delq_bar == null) {
                if (delp_axis.m_bReversed) {
					barRight = m_viewXY.natrb.Right - 1f;
                    barWidth = (float)(barRight - delp_axis.xqrne(delr_sb.m_dEnd, false, null));
                    barLeft = barRight - barWidth;                    
                }
                else {
                    barLeft = m_viewXY.natrb.X;
                    barWidth = (float)(delp_axis.xqrne(delr_sb.m_dEnd, false, null) - barLeft);
                    barRight = barLeft + barWidth;
                }
            }
            else {
                if (delp_axis.m_bReversed) {
                    // On a reversed axis the strip lies left of the bar's oqoit rectangle.
                    // Otherwise it lies to the right of it and is one pixel narrower than m_dGap.
                    barLeft = delq_bar.oqoit.Left - barWidth;
                    barRight = delq_bar.oqoit.Left;
                }
                else {
                    barLeft = delq_bar.oqoit.Right;
                    barWidth -= 1f;
                    barRight = barLeft + barWidth;
                }
            }
            if (delr_sb.m_style == AxisRangeGapStyle.Fill) {
                RectangleRD rect = new RectangleRD();
                rect.X = barLeft;
                rect.Width = barWidth;
                rect.Y = m_viewXY.natrb.Y;
                // The rectangle is one pixel shorter than natrb. A zero or negative width draws
                // nothing, which happens when the bar-less strip would end at or before its
                // starting edge.
                rect.Height = m_viewXY.natrb.Height - 1f;
                if (rect.Width > 0) {                    
                    ibivn(
                        rect,
                        delr_sb.m_fill,                        
                        false,
                        new RectangleRD(),
                        true, true);                    
                }
            }
            else if (delr_sb.m_style == AxisRangeGapStyle.DiagonalLineDown || delr_sb.m_style == AxisRangeGapStyle.DiagonalLineUp) {
                float spacing = (float)delr_sb.m_dDiagonalLineSpacing;
                // Hatching starts m_dGap above the top margin, so the first segments already reach
                // the top edge.
                float y1 = (float)(margTop - delr_sb.m_dGap);
                // There is one pair of points per line. For example, margTop 50, margBottom 150,
                // gap 10 and spacing 5 give y1 = 40 and (110 / 5 + 1) = 23 lines, or 46 points.
                ElvaRo.RenderingDefinitions.PointFloat[] points = new ElvaRo.RenderingDefinitions.PointFloat[(int)((margBottom - y1) / spacing + 1) * 2];
                // Each segment rises or falls by the strip width, so every line runs at 45
                // degrees.
                float lineSlope = barWidth;
                if (delr_sb.m_style == AxisRangeGapStyle.DiagonalLineUp) {
                    // Up lines end higher than they start, so their starting point moves down by
                    // one rise to keep the same vertical coverage.
                    y1 += lineSlope;             
                }
                for (int i = 0; i < points.Length / 2; i++) {
                    points[i * 2].X = barLeft;
                    points[i * 2].Y = y1;
                    points[i * 2 + 1].X = barRight;
                    if (delr_sb.m_style == AxisRangeGapStyle.DiagonalLineDown)
                        points[i * 2 + 1].Y = y1 + lineSlope;
                    else
                        points[i * 2 + 1].Y = y1 - lineSlope;
                    y1 += spacing;
                }
                Routines2D r2d = lmtlq.dycko(
                    points,
                    true,
                    (float)delr_sb.m_lineStyle.m_dWidth,
                    ChartExtensions.ToLineDash(delr_sb.m_lineStyle.m_enumPattern),
                    delr_sb.m_lineStyle.m_iPatternScale,
                    (AntiAliasing)delr_sb.m_lineStyle.m_enumAntiAliasing,
                    delr_sb.m_lineStyle.natjm,
                    delr_sb.m_lineStyle.natjn,
                    false,
                    false);
                // The span is clamped to natrb before it is used as the drawing rectangle.
                if (m_viewXY.natrb.Right < barRight) barRight = m_viewXY.natrb.Right;
                if (barLeft < m_viewXY.natrb.Left) barLeft = m_viewXY.natrb.Left;
                // The rectangle from dyckz is saved and handed back to dycla after drawing, so the
                // strip rectangle set here only applies to this draw. r2d is disposed on both
                // branches, even when the span is empty.
                if (barLeft < barRight) {
                    RectangleRD rr = lmtlq.dyckz();
                    lmtlq.dycla(new RectangleRD(barLeft, margTop, barRight - barLeft, margBottom - margTop - 1));
                    lmtlq.dyckj(r2d, true);
                    r2d.Dispose();
                    lmtlq.dycla(rr);
                }
                else {
                    r2d.Dispose();
                }
            }
            else if (delr_sb.m_style != AxisRangeGapStyle.Empty) {
                // Any style other than Fill, the two diagonal styles and Empty draws nothing and
                // only reports an informational message.
                ReportChartMessage(MessageSeverity.Information, MessageType.InvalidPropertySetting, this, string.Format(gtbbp.ljpln(3547), delr_sb.m_style), "", false, null);
            }
        }
        #endregion

        #endregion

    }

    #endregion
}
