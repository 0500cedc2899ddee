using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingEngine11;
using Xunit;

namespace ElvaRo.Core.Tests
{
    public class ValueLineTests
    {
        static readonly PointFloat[] Closed = { new PointFloat(0, 0), new PointFloat(10, 0), new PointFloat(10, 10), new PointFloat(0, 0) };
        static readonly float[] Values = { 0, 1, 2, 3 };

        [Fact]
        public void MakeLineDrawData_BuildsAClosedWideValueLine_Engine11()
        {
            DrawData dd = null;
            new ElvaRo.RenderingEngine11.RenderingEngine11().MakeLineDrawData(ref dd, Closed, false, 4f, LinePattern.Solid, 1, LineAntialias.None, 0, LineJointMitering.Rounded, false, false, Values);
            Assert.NotNull(dd);
        }

        [Fact]
        public void MakeLineDrawData_BuildsAClosedWideValueLine_Engine9()
        {
            DrawData dd = null;
            new ElvaRo.RenderingEngine9.RenderingEngine9().MakeLineDrawData(ref dd, Closed, false, 4f, LinePattern.Solid, 1, LineAntialias.None, 0, LineJointMitering.Rounded, false, false, Values);
            Assert.NotNull(dd);
        }
    

        [Fact]
        public void MakeLineDrawData_ThinValueLineWithARepeatedPoint_StaysOnTheLine_Engine11()
        {
            DrawData dd = null;
            // The middle point is repeated; every triangle must stay on the line y = 10 from x 10 to 30.
            PointFloat[] points = { new PointFloat(10, 10), new PointFloat(20, 10), new PointFloat(20, 10), new PointFloat(30, 10) };
            float[] values = { 0, 1, 2, 3 };
            new ElvaRo.RenderingEngine11.RenderingEngine11().MakeLineDrawData(ref dd, points, false, 0.5f, LinePattern.Solid, 1, LineAntialias.None, 0, LineJointMitering.Rounded, false, false, values);
            Vector2Value[] verts = ((DrawData11)dd).V2V;
            Assert.All(verts, v => Assert.InRange(v.Position.X, 9.5f, 30.5f));
            Assert.All(verts, v => Assert.InRange(v.Position.Y, 9.5f, 10.5f));
            // The first section (10 -> 20) is drawn too, not only the last one.
            Assert.Contains(verts, v => v.Position.X < 11f);
        }
    }
}
