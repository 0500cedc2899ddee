using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingEngine11;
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
    }
}
