// Out of the build: uncalled first-commit members of LightningChart.LicenseAndAlignment.cs, kept verbatim (no caller in 017/018; 016's twin
// LanneRen.LegendScaleLayout DrawTestPattern is uncalled too; written on names declared in no part: amwyl, CreatePolygonPrimitive, RenderPrimitive,
// LinePatternRD, LineJoinRD, ToPackedColor, AntiAliasingRD): _DrawPixelAlignmentTest.

namespace ElvaRo.WPF.ChartingMVVM
{
    public partial class LightningChart
    {
        private void _DrawPixelAlignmentTest()
        {
            var corners = new ElvaRo.RenderingDefinitions.PointFloat[]
            {
                new ElvaRo.RenderingDefinitions.PointFloat(100f, 100f),
                new ElvaRo.RenderingDefinitions.PointFloat(100f, 105f),
                new ElvaRo.RenderingDefinitions.PointFloat(105f, 105f),
                new ElvaRo.RenderingDefinitions.PointFloat(105f, 100f)
            };

            // The outline primitive is created once and reused on every call.
            if (this.amwyl == null)
            {
                // A 5 by 5 outline on whole coordinates, drawn without anti-aliasing, as the
                // reference.
                this.amwyl = this.m_rd.CreatePolygonPrimitive(corners, false, 1f, LinePatternRD.Solid, 1, LineJoinRD.Miter, ColorRD.Purple.ToPackedColor(), AntiAliasingRD.None, true, false);
            }
            this.m_rd.RenderPrimitive(this.amwyl);

            float x = 110f;
            float y = 100f;
            this.m_rd.DrawRect(new RectangleRD(x, y, 5f, 5f), ColorRD.FromArgb(120, ColorRD.Orange));

            // Fractional positions on either side of half a pixel, such as 99.4, 99.5 and 99.6,
            // show how fills are rounded against that reference.
            RectangleRD[] testRectangles =
            {
                new RectangleRD(99.5f, 109.5f, 5f, 5f),
                new RectangleRD(100f, 130f, 5f, 5f),
                new RectangleRD(99.6f, 140f, 5f, 5f),
                new RectangleRD(99.5f, 150f, 5f, 5f),
                new RectangleRD(99.4f, 160f, 5f, 5f),
                new RectangleRD(99.1f, 170f, 5f, 5f),
                new RectangleRD(0f, 180f, 5f, 5f),
                new RectangleRD(0.1f, 190f, 5f, 5f),
                new RectangleRD(0f, 200f, 5f, 5f),
                new RectangleRD(0f, 210f, 5.2f, 5f),
                new RectangleRD(0f, 220f, 5.6f, 5f),
                new RectangleRD(-0.3f, 240f, 5f, 5f),
                new RectangleRD(0.6f, 250f, 5f, 5f)
            };
            foreach (RectangleRD rect in testRectangles)
            {
                this.m_rd.DrawRect(rect, ColorRD.FromArgb(120, ColorRD.Red));
            }
        }
    }
}
