using ElvaRo.RenderingEngine11;
using SharpDX.Direct3D;
using Xunit;

namespace ElvaRo.Core.Tests
{
    public class LineHitTests
    {
        static DrawData11 Line(PrimitiveTopology topology)
        {
            return new DrawData11(null)
            {
                PrimitiveTopology = topology,
                V2CI = new[] { new Vector2ColorInt { X = 0, Y = 0 }, new Vector2ColorInt { X = 10, Y = 0 }, new Vector2ColorInt { X = 10, Y = 10 } }
            };
        }

        [Fact]
        public void IsMouseOverDrawData_TestsTheSecondSegmentOfAThreePointStrip()
        {
            var engine = new ElvaRo.RenderingEngine11.RenderingEngine11();
            Assert.True(engine.IsMouseOverDrawData(Line(PrimitiveTopology.LineStrip), 10, 5));
        }

        [Fact]
        public void IsMouseOverDrawData_SkipsTheUnpairedLastVertexOfALineList()
        {
            var engine = new ElvaRo.RenderingEngine11.RenderingEngine11();
            Assert.True(engine.IsMouseOverDrawData(Line(PrimitiveTopology.LineList), 5, 0));
            Assert.False(engine.IsMouseOverDrawData(Line(PrimitiveTopology.LineList), 10, 5));
        }
    }
}
