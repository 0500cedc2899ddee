// tawed: the 3D cursor's tracking state (DataCursor3D.cs, field rbpjl): the tracked node and value, the three
// axis label texts with their measured rectangles, and the three axis indicator triangles.
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.Charting.DataCursor
{
    internal class tawed
    {
        // Tracked series or mesh model, null when nothing is tracked.
        internal ChartNode rblck;

        // Tracked value.
        internal PointDouble3D rblcz;

        // X, Y and Z axis label texts and their measured rectangles.
        internal string rblcl;
        internal string rblcm;
        internal string rblda;
        internal RectangleRD rblcs;
        internal RectangleRD rblct;
        internal RectangleRD rbldd;

        // X, Y and Z axis indicator triangles: corner points and draw data.
        internal ElvaRo.RenderingDefinitions.PointFloat3D[] rblcv;
        internal ElvaRo.RenderingDefinitions.PointFloat3D[] rblcw;
        internal ElvaRo.RenderingDefinitions.PointFloat3D[] rblde;
        internal DrawData rblco;
        internal DrawData rblcp;
        internal DrawData rbldb;

        // Frees the indicator draw data.
        internal void rbgkz()
        {
            DrawData.DisposeAndNull(ref rblco);
            DrawData.DisposeAndNull(ref rblcp);
            DrawData.DisposeAndNull(ref rbldb);
        }
    }
}
