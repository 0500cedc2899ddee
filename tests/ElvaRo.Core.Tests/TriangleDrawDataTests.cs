using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingEngine11;
using SharpDX.Direct3D;
using Xunit;

namespace ElvaRo.Core.Tests
{
    public class TriangleDrawDataTests
    {
        [Fact]
        public void MakeTriangleDrawData_ReversedWinding_LeavesATrailingPartialTriangleOut()
        {
            var engine = new ElvaRo.RenderingEngine11.RenderingEngine11();
            DrawData dd = null;
            PointFloat[] points = { new PointFloat(0, 0), new PointFloat(1, 0), new PointFloat(0, 1), new PointFloat(5, 5) };
            engine.MakeTriangleDrawData(ref dd, points, new ColorRD(255, 1, 2, 3), false);
            Vector2ColorInt[] v = ((DrawData11)dd).V2CI;
            Assert.Equal(new[] { 0f, 0f, 1f }, new[] { v[0].X, v[1].X, v[2].X });
        }

        [Fact]
        public void IsMouseOverTriangleDrawData_TestsTheLastTexturedTriangle()
        {
            var engine = new ElvaRo.RenderingEngine11.RenderingEngine11();
            var dd = new DrawData11(null)
            {
                PrimitiveTopology = PrimitiveTopology.TriangleList,
                TV2 = new[] { new TextureVector2 { X = 0, Y = 0 }, new TextureVector2 { X = 10, Y = 0 }, new TextureVector2 { X = 0, Y = 10 } }
            };
            int hit;
            Assert.True(engine.IsMouseOverTriangleDrawData(dd, 2, 2, 0f, out hit));
            Assert.Equal(0, hit);
        }
    }
}
