// Uncalled members of ViewBase.cs, moved here verbatim (kept out of the build): nothing in any part calls them, and
// it is a rewrite on engine members declared nowhere (FillPolygon, DrawPolygon, CreateTriangleList, RenderItem, IDDKeyItem, ThinBorder.IsValid/GetIntersectObjectIsInterior/m_iWidth); the chart draws the margin border through DrawMarginEdge (joined from 016). The README lists this file.
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.SeriesRound;
using System.ComponentModel;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.RenderingDefinitions;
using PolygonRD = ElvaRo.RenderingEngine.DrawData;
using static ElvaRo.WinForms.Charting.Views.View3D.View3D;

namespace ElvaRo.WinForms.Charting.Views
{
    public abstract class ViewBase : ChartNode, IDDContainer
    {
        internal void DrawMarginBorder(IRenderingEngine renderingEngine, bool backGround = false)
        {
            if (this.m_tbMarginBorder != null)
            {
                // Drawn only in the pass that matches the border's interior setting: backGround
                // true draws interior borders, false draws the others.
                if (!this.m_tbMarginBorder.IsValid() || this.m_tbMarginBorder.GetIntersectObjectIsInterior() != backGround)
                {
                    return;
                }
                float x1 = MarginsRect.Left;
                float x2 = MarginsRect.Right;
                float y1 = MarginsRect.Top;
                float y2 = MarginsRect.Bottom;
                float width = m_tbMarginBorder.m_iWidth;
                // Inner edges are inset by the border width. For a rect 80..500 by 30..300 with
                // width 2, the inner frame is 82..498 by 32..298.
                float x1a = x1 + width;
                float x2a = x2 - width;
                float y1a = y1 + width;
                float y2a = y2 - width;

                // Points alternate inner and outer corner around the frame and repeat the first
                // pair at the end, closing the ring between the two rectangles.
                ElvaRo.RenderingDefinitions.PointFloat[] xy = new ElvaRo.RenderingDefinitions.PointFloat[]
                {
                    new ElvaRo.RenderingDefinitions.PointFloat(x1a,y1a),
                    new ElvaRo.RenderingDefinitions.PointFloat(x1,y1),

                    new ElvaRo.RenderingDefinitions.PointFloat(x2a,y1a),
                    new ElvaRo.RenderingDefinitions.PointFloat(x2,y1),

                    new ElvaRo.RenderingDefinitions.PointFloat(x2a,y2a),
                    new ElvaRo.RenderingDefinitions.PointFloat(x2,y2),

                    new ElvaRo.RenderingDefinitions.PointFloat(x1a,y2a),
                    new ElvaRo.RenderingDefinitions.PointFloat(x1,y2),

                    new ElvaRo.RenderingDefinitions.PointFloat(x1a,y1a),
                    new ElvaRo.RenderingDefinitions.PointFloat(x1,y1)
                };

                if (renderingEngine != null)
                {
                    // The polygon is kept in m_marginBorderPolygon and reused by ref on later
                    // draws; FreeDrawData releases it.
                    renderingEngine.FillPolygon(ref this.m_marginBorderPolygon, xy, this.m_tbMarginBorder.anaba);
                    renderingEngine.DrawPolygon(this.m_marginBorderPolygon);
                }
                else
                {
                    if (this.m_Chart != null && this.m_Chart.m_rd != null)
                    {
                        PolygonRD marginPolygon = null;

                        // Without an engine the same ring is sent as a plain triangle list: two
                        // triangles for each side, 24 points in total.
                        ElvaRo.RenderingDefinitions.PointFloat[] triangles = new ElvaRo.RenderingDefinitions.PointFloat[]
                        { 
                        new ElvaRo.RenderingDefinitions.PointFloat(x1a,y1a), new ElvaRo.RenderingDefinitions.PointFloat(x1,y1), 
                        new ElvaRo.RenderingDefinitions.PointFloat(x2a,y1a), new ElvaRo.RenderingDefinitions.PointFloat(x1,y1), 
                        new ElvaRo.RenderingDefinitions.PointFloat(x2,y1), new ElvaRo.RenderingDefinitions.PointFloat(x2a,y1a), 

                        new ElvaRo.RenderingDefinitions.PointFloat(x2a,y1a), new ElvaRo.RenderingDefinitions.PointFloat(x2,y1), 
                        new ElvaRo.RenderingDefinitions.PointFloat(x2a,y2a), new ElvaRo.RenderingDefinitions.PointFloat(x2,y1), 
                        new ElvaRo.RenderingDefinitions.PointFloat(x2,y2), new ElvaRo.RenderingDefinitions.PointFloat(x2a,y2a), 

                        new ElvaRo.RenderingDefinitions.PointFloat(x2a,y2a), new ElvaRo.RenderingDefinitions.PointFloat(x2,y2), 
                        new ElvaRo.RenderingDefinitions.PointFloat(x1a,y2a), new ElvaRo.RenderingDefinitions.PointFloat(x2,y2), 
                        new ElvaRo.RenderingDefinitions.PointFloat(x1,y2), new ElvaRo.RenderingDefinitions.PointFloat(x1a,y2a), 

                        new ElvaRo.RenderingDefinitions.PointFloat(x1a,y2a), new ElvaRo.RenderingDefinitions.PointFloat(x1,y2), 
                        new ElvaRo.RenderingDefinitions.PointFloat(x1a,y1a), new ElvaRo.RenderingDefinitions.PointFloat(x1,y2), 
                        new ElvaRo.RenderingDefinitions.PointFloat(x1,y1), new ElvaRo.RenderingDefinitions.PointFloat(x1a,y1a) 
                        };

                        this.m_Chart.m_rd.CreateTriangleList(ref marginPolygon, triangles, (ColorRD)m_tbMarginBorder.anaba, true);
                        this.m_Chart.m_rd.RenderItem(marginPolygon as IDDKeyItem, false);
                        // This polygon is built, drawn and disposed within each call, so nothing
                        // is cached on this path.
                        marginPolygon.Dispose();
                    }
                }
            }
        }

    
        // First-commit field: its dispose/reset sites now use m_listSeriesTitles, the same list (016 ViewBase.m_listSeriesTitles); UserInteractionInfoRequest is declared in no part.
        [NonSerialized]
        internal List<UserInteractionInfoRequest> m_listUserInteractionInfoRequests = new List<UserInteractionInfoRequest>(50);
    }
}
