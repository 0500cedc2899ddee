using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingEngine9;
using ElvaRo.RenderingEngine11;
using SharpDX;
using SharpDX.Mathematics.Interop;
using Xunit;

namespace ElvaRo.Core.Tests
{
    public class QuarterTurnRectangleTests
    {
        [Fact]
        public void MakeRectangle_QuarterTurn_SwapsWidthAndHeightAroundTheSameCentre_Engine9()
        {
            var engine = new ElvaRo.RenderingEngine9.RenderingEngine9();
            DrawData dd = null;
            // 100 x 20 at (0,0): centre (50,10). Turned 90 degrees it is 20 x 100 at (40,-40).
            engine.MakeRectangle(new RectangleRD(0, 0, 100, 20), 90, new ColorRD(255, 1, 2, 3), new ColorRD(255, 4, 5, 6), ref dd);
            var v = ((ElvaRo.RenderingEngine9.DrawDataDirectX)dd).FastPrimitiveVertices;
            Assert.Equal(new[] { 40f, -40f }, new[] { v[0].X, v[0].Y });
            // Bottom-right corner: (60, 60); without the swap it lands at (140, -20).
            Assert.Equal(new[] { 60f, 60f }, new[] { v[5].X, v[5].Y });
        }
    }

    public class Polygon3DMousePointTests
    {
        [Fact]
        public void UpdatePolygon3DMousePoints_SwitchingGeometryKind_FillsTheArrayThatWasSetToNull_Engine9()
        {
            var engine = new ElvaRo.RenderingEngine9.RenderingEngine9();
            var dd = new DrawData3DDirectX(engine);
            dd.PositionNormalTextured = new PositionNormalTextured[3];
            Matrix world = Matrix.Identity;
            Vector3[] textured = new Vector3[0];
            Vector3[] nonTextured = new Vector3[0];

            // The first call fills the textured array and sets the other one to null.
            engine.UpdatePolygon3DMousePoints(dd, ref world, ref textured, ref nonTextured);
            Assert.Null(nonTextured);

            // The same object now holds non-textured vertices: the null array must be allocated.
            dd.PositionNormalTextured = null;
            dd.PrimitiveVerticesWithNormals = new PositionNormalColored[2];
            engine.UpdatePolygon3DMousePoints(dd, ref world, ref textured, ref nonTextured);
            Assert.Equal(2, nonTextured.Length);
            Assert.Null(textured);
        }
    }

    public class PickRayTests
    {
        [Fact]
        public void IsPositionOverDrawData_Engine9_ReturnsThePointOfTheNearestHit()
        {
            var engine = new ElvaRo.RenderingEngine9.RenderingEngine9();
            DrawData dd = new DrawData3DDirectX(engine);
            // Two triangles across the ray: the near one (z = 2) first in the buffer, the far one (z = 5) last.
            Vector3[] positions =
            {
                new Vector3(-1, -1, 2), new Vector3(1, -1, 2), new Vector3(0, 1, 2),
                new Vector3(-1, -1, 5), new Vector3(1, -1, 5), new Vector3(0, 1, 5),
            };
            float distance;
            Vector3 hit;
            bool over = engine.IsPositionOverDrawData(dd, 0, 0, new Ray(new Vector3(0, 0, -10), Vector3.UnitZ), positions, null, out distance, out hit, false);
            Assert.True(over);
            Assert.Equal(12f, distance, 3);
            Assert.Equal(2f, hit.Z, 3);
        }
    }

    public class WireframeTests
    {
        [Fact]
        public void MakeSurfaceSeriesWireFrameDrawData3D_ValueColouredHairlines_CarryEachPointsValue()
        {
            var engine = new ElvaRo.RenderingEngine11.RenderingEngine11();
            DrawData dd = null;
            // A 2 x 2 grid, indexed [column][row].
            Vector3[][] grid = { new[] { new Vector3(0, 0, 0), new Vector3(0, 0, 1) }, new[] { new Vector3(1, 0, 0), new Vector3(1, 0, 1) } };
            int[] pointColors = null;
            float[,] values = { { 1f, 2f }, { 3f, 4f } };
            engine.MakeSurfaceSeriesWireFrameDrawData3D(2, 2, ref dd, ref grid, ref pointColors, LineOptimization.Hairline, -1, 1f,
                LinePattern.Solid, 1, Vector3.Zero, false, true, values);
            Vector3Value[] lines = ((DrawData11)dd).V3V;
            // Segments in build order: row 0 across, column 0 down, column 1 down, row 1 across.
            Assert.Equal(new[] { 1f, 3f, 1f, 2f, 3f, 4f, 2f, 4f }, System.Array.ConvertAll(lines, v => v.Value));
        }
    }

    public class PanDrawDataTests
    {
        [Fact]
        public void PanDrawData_MovesTexturedVertices_AndKeepsTheirTextureCoordinateAndColour()
        {
            var engine = new ElvaRo.RenderingEngine11.RenderingEngine11();
            var dd = new DrawData11(null)
            {
                TV2 = new[] { new TextureVector2 { X = 1, Y = 2, Color = 0x11223344, tex = new RawVector2(0.5f, 0.25f) } }
            };
            engine.PanDrawData(dd, 10, 20);
            Assert.Equal(11f, dd.TV2[0].X);
            Assert.Equal(22f, dd.TV2[0].Y);
            Assert.Equal(0x11223344, dd.TV2[0].Color);
            Assert.Equal(0.5f, dd.TV2[0].tex.X);
        }
    }

    public class DisposableContainerTests
    {
        private sealed class Item : DisposableItem { }

        [Fact]
        public void AddItem_AfterFreeItems_KeepsTheSlotOfAnItemThatIsStillReferenced()
        {
            var container = new DisposableContainer<Item>();
            var kept = new Item();
            int keptId = container.AddItem(kept);
            container.AddRef(keptId);      // two references
            container.FreeItems();         // drops one; kept survives in its slot

            int newId = container.AddItem(new Item());

            Assert.NotEqual(keptId, newId);
            Assert.Same(kept, container.GetItem(keptId));
        }
    }
}
