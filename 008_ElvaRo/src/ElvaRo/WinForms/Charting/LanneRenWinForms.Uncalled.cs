// Uncalled member of LanneRenWinForms.cs, moved here verbatim (kept out of the build): FillWatermarkRectangle (a fixed test pattern);
// nothing in any part calls it, and it runs on engine calls no part declares (DrawPolyline, DrawPolylineData, DrawRectangle(rect, color),
// RenderingEngine.DashStyle/OutlineStyle/BrushStyle) and the field lmtce, declared nowhere.
using System;
using System.Text;
using System.Diagnostics;
using System.Drawing.Design;
using System.Reflection;
using System.Resources;
using System.Security.Permissions;
using System.ComponentModel;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Views;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Collections.Concurrent;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
    {
        private void FillWatermarkRectangle()
        {
            ElvaRo.RenderingDefinitions.PointFloat[] pt = new PointFloat[4];
            pt[0] = new ElvaRo.RenderingDefinitions.PointFloat(100, 100);
            pt[1] = new ElvaRo.RenderingDefinitions.PointFloat(100, 105);
            pt[2] = new ElvaRo.RenderingDefinitions.PointFloat(105, 105);
            pt[3] = new ElvaRo.RenderingDefinitions.PointFloat(105, 100);

            // The polyline is built once and cached in lmtce. Later calls only redraw the cached
            // data.
            if (lmtce == null)
            {
                lmtce = m_rd.DrawPolyline(pt, false, 1, ElvaRo.RenderingEngine.DashStyle.Solid, 1,
                    ElvaRo.RenderingEngine.OutlineStyle.None, ColorRD.Purple.ToColor(), ElvaRo.RenderingEngine.BrushStyle.Solid, true, false, true);
            }
            m_rd.DrawPolylineData(lmtce);

            // The squares use fixed coordinates, independent of the control size, at alpha 120.
            RectangleRD rect;
            float x = 110;
            float y = 100;

            //create oranges
            rect = new ElvaRo.RenderingDefinitions.RectangleRD(x, y, 5, 5);
            m_rd.DrawRectangle(rect, ColorRD.FromArgb(120, ColorRD.Orange));

            rect = new ElvaRo.RenderingDefinitions.RectangleRD(x - 10.5f, y + 9.5f, 5, 5);
            m_rd.DrawRectangle(rect, ColorRD.FromArgb(120, ColorRD.Red));


            rect = new ElvaRo.RenderingDefinitions.RectangleRD(x - 10, y + 30, 5, 5);
            m_rd.DrawRectangle(rect, ColorRD.FromArgb(120, ColorRD.Red));

            rect = new ElvaRo.RenderingDefinitions.RectangleRD(x - 10.4f, y + 40, 5, 5);
            m_rd.DrawRectangle(rect, ColorRD.FromArgb(120, ColorRD.Red));

            rect = new ElvaRo.RenderingDefinitions.RectangleRD(x - 10.5f, y + 50, 5, 5);
            m_rd.DrawRectangle(rect, ColorRD.FromArgb(120, ColorRD.Red));

            rect = new ElvaRo.RenderingDefinitions.RectangleRD(x - 10.6f, y + 60, 5, 5);
            m_rd.DrawRectangle(rect, ColorRD.FromArgb(120, ColorRD.Red));

            rect = new ElvaRo.RenderingDefinitions.RectangleRD(x - 10.9f, y + 70, 5, 5);
            m_rd.DrawRectangle(rect, ColorRD.FromArgb(120, ColorRD.Red));


            rect = new ElvaRo.RenderingDefinitions.RectangleRD(0, y + 80, 5, 5);
            m_rd.DrawRectangle(rect, ColorRD.FromArgb(120, ColorRD.Red));

            rect = new ElvaRo.RenderingDefinitions.RectangleRD(0.1f, y + 90, 5, 5);
            m_rd.DrawRectangle(rect, ColorRD.FromArgb(120, ColorRD.Red));

            rect = new ElvaRo.RenderingDefinitions.RectangleRD(0, y + 100, 5, 5);
            m_rd.DrawRectangle(rect, ColorRD.FromArgb(120, ColorRD.Red));


            rect = new ElvaRo.RenderingDefinitions.RectangleRD(0, y + 110, 5.2f, 5);
            m_rd.DrawRectangle(rect, ColorRD.FromArgb(120, ColorRD.Red));

            rect = new ElvaRo.RenderingDefinitions.RectangleRD(0, y + 120, 5.6f, 5);
            m_rd.DrawRectangle(rect, ColorRD.FromArgb(120, ColorRD.Red));


            rect = new ElvaRo.RenderingDefinitions.RectangleRD(-0.3f, y + 140, 5, 5);
            m_rd.DrawRectangle(rect, ColorRD.FromArgb(120, ColorRD.Red));

            rect = new ElvaRo.RenderingDefinitions.RectangleRD(0.6f, y + 150, 5, 5);
            m_rd.DrawRectangle(rect, ColorRD.FromArgb(120, ColorRD.Red));
        }

    }
}
