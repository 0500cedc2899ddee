// Uncalled members of LanneRen.SmithView.cs, moved here verbatim (kept out of the build): nothing in any part calls them, and
// it runs on names no part declares (the engine call DrawGraphicsSolid, ViewSmith.SolidGraphics and m_pointSize;
// DrawAxisGraphLine: CreateLine, GraphicsRD, LinePatternRD, LineCapRD, LineJoinRD, ColorRD.ToUInt).
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.SeriesRound;
using ElvaRo.WinForms.Charting.SeriesSmith;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views.ViewRound;
using ElvaRo.WinForms.Charting.Views.ViewSmith;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;
using SolidRD = ElvaRo.RenderingDefinitions.BatchTextDrawItem;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart : UserControl, IChartNode
    {
        /// <summary>
        /// To draw the Smith Chart's grid with the selected Smith Gridtype.
        /// </summary>
        private void DrawImage_ViewSmith_AxisGraph()
        {
            int iLeft = m_viewSmith.Margins.Left;
            int iTop = m_viewSmith.Margins.Top;
            // Width and height are the view size minus both margins on that axis.
            int iWidth = m_viewSmith.m_pointSize.X - m_viewSmith.Margins.Right - m_viewSmith.Margins.Left;
            int iHeight = m_viewSmith.m_pointSize.Y - m_viewSmith.Margins.Bottom - m_viewSmith.Margins.Top;
            RectangleRD rectangleGraph = new RectangleRD(iLeft, iTop, iWidth, iHeight);

            float centerX = rectangleGraph.Width / 2f + rectangleGraph.Left;
            float centerY = rectangleGraph.Height / 2f + rectangleGraph.Top;

            DrawAxisGraphLine(new PointFloat(centerX, rectangleGraph.Top), new PointFloat(centerX, rectangleGraph.Bottom), ColorRD.Red);
            DrawAxisGraphLine(new PointFloat(rectangleGraph.Left, centerY), new PointFloat(rectangleGraph.Right, centerY), ColorRD.Red);

            DrawAxisGraphLine(new PointFloat(rectangleGraph.Left, rectangleGraph.Top), new PointFloat(rectangleGraph.Left, rectangleGraph.Bottom), ColorRD.Red);
            DrawAxisGraphLine(new PointFloat(rectangleGraph.Left, rectangleGraph.Top), new PointFloat(rectangleGraph.Right, rectangleGraph.Top), ColorRD.Red);
            DrawAxisGraphLine(new PointFloat(rectangleGraph.Left, rectangleGraph.Bottom), new PointFloat(rectangleGraph.Right, rectangleGraph.Bottom), ColorRD.Red);
            DrawAxisGraphLine(new PointFloat(rectangleGraph.Right, rectangleGraph.Top), new PointFloat(rectangleGraph.Right, rectangleGraph.Bottom), ColorRD.Red);

            if (ViewSmith.SolidGraphics != null)
            {
                for (int i = 0; i < ViewSmith.SolidGraphics.Count; i++)
                {

                    m_rd.DrawGraphicsSolid(ViewSmith.SolidGraphics[i]);
                }
            }
        }

            /// <summary>
        /// Draws a line of the axis graph.
        /// </summary>
        internal void DrawAxisGraphLine(PointFloat pointStart, PointFloat pointEnd, ColorRD color)
        {
            PointFloat[] points = new PointFloat[] { pointStart, pointEnd };
            // A new line object is created for each call and disposed right after drawing.
            GraphicsRD graphicsLine = m_rd.CreateLine(points, false, 5f, LinePatternRD.Solid, 1, LineCapRD.Flat, color.ToUInt(), LineJoinRD.Miter, false, false, true);
            m_rd.DrawGraphicsSolid(graphicsLine);
            graphicsLine.Dispose();
        }

}
}
