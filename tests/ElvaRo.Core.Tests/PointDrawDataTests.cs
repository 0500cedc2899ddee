using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingEngine11;
using SharpDX;
using Xunit;

namespace ElvaRo.Core.Tests
{
    public class PointDrawDataTests
    {
        [Fact]
        public void MakePointDrawData3D_FillsDots_IntoDrawDataThatHadNoDotArray()
        {
            var engine = new ElvaRo.RenderingEngine11.RenderingEngine11();
            DrawData dd = new DrawData11(engine);
            engine.MakePointDrawData3D(ref dd, new[] { new Vector3(1, 2, 3) }, null, null, null, new PointShapeData(Shape.Rectangle, 4, 4), true);
            Assert.Equal(new Vector3(1, 2, 3), ((DrawData11)dd).V3CI[0].Position);
        }
    }
}
