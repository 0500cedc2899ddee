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

        [Fact]
        public void UpdatePointShapeDrawData_TriangleLinearDown_GivesTheTipTheFirstColor()
        {
            var engine = new ElvaRo.RenderingEngine11.RenderingEngine11();
            DrawData dd = null;
            var psd = new PointShapeData(Shape.Triangle, 20, 20, 111, 222, 0, 0, 0f, 0f);
            psd.gradientFillPoint = GradientFillPoint.Linear;
            psd.gradientDirection = Direction.Down;
            engine.UpdatePointShapeDrawData(ref dd, 100, 100, psd);
            Vector2ColorInt[] v = ((DrawData11)dd).V2CI;
            Vector2ColorInt tip = v[0];
            foreach (Vector2ColorInt p in v)
                if (p.Y < tip.Y) tip = p;
            Assert.Equal(111, tip.Color);
        }

        [Fact]
        public void UpdatePointShapeDrawData_RectangleLinearDownBlends_AndSolidKeepsOneColor()
        {
            var engine = new ElvaRo.RenderingEngine11.RenderingEngine11();
            var psd = new PointShapeData(Shape.Rectangle, 20, 20, 111, 222, 0, 0, 0f, 0f);
            psd.gradientFillPoint = GradientFillPoint.Linear;
            psd.gradientDirection = Direction.Down;
            DrawData dd = null;
            engine.UpdatePointShapeDrawData(ref dd, 100, 100, psd);
            foreach (Vector2ColorInt p in ((DrawData11)dd).V2CI)
                Assert.Equal(p.Y < 100 ? 111 : 222, p.Color);

            psd.gradientFillPoint = GradientFillPoint.Solid;
            dd = null;
            engine.UpdatePointShapeDrawData(ref dd, 100, 100, psd);
            Assert.All(((DrawData11)dd).V2CI, p => Assert.Equal(111, p.Color));
        }

        [Fact]
        public void MakeShapeListDrawData_RebuiltAsDots_DropsTheEarlierInstances()
        {
            var engine = new ElvaRo.RenderingEngine11.RenderingEngine11();
            DrawData dd = null;
            var centers = new[] { new PointFloat(10, 10), new PointFloat(20, 20), new PointFloat(30, 30) };
            engine.MakeShapeListDrawData(ref dd, centers, new PointShapeData(Shape.Rectangle, 8, 8), false, false);
            engine.MakeShapeListDrawData(ref dd, centers, new PointShapeData(Shape.Rectangle, 1, 1), true, true);
            var dd11 = (DrawData11)dd;
            Assert.Equal(3, dd11.V2CI.Length);
            Assert.Equal(0, dd11.InstanceCount);
            Assert.Null(dd11.Instance2DPos);
        }
    }
}
