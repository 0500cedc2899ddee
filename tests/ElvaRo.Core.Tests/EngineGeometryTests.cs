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

        [Fact]
        public void IsMouseOverEngineMesh_Engine9_HitsAFlatMeshInTheZeroPlane()
        {
            var engine = new ElvaRo.RenderingEngine9.RenderingEngine9();
            engine.CurrentEffectSetValue("WorldProjection", Matrix.Identity);
            // One triangle lying in z = 0, so the hit point has a zero Z.
            var dd = new DrawData3DDirectX(engine)
            {
                Type = DrawDataType3D.TriangleListPrimitives,
                PrimitiveVerticesWithNormals = new PositionNormalColored[3],
            };
            dd.PrimitiveVerticesWithNormals[0].Position = new Vector3(0, 0, 0);
            dd.PrimitiveVerticesWithNormals[1].Position = new Vector3(10, 0, 0);
            dd.PrimitiveVerticesWithNormals[2].Position = new Vector3(0, 10, 0);
            var mesh = new EngineMesh(0, MeshType.Face) { DrawData = dd };
            float distance;
            EngineMesh over;
            bool hit = engine.IsMouseOverEngineMesh(mesh, 0, 0, new Ray(new Vector3(2, 2, -10), Vector3.UnitZ), out distance, out over);
            Assert.True(hit);
            Assert.Same(mesh, over);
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

    public class ThinPolyLineTests
    {
        [Fact]
        public void MakeLineDrawData_ThinLineWithARepeatedPoint_StaysInsideItsBand_Engine9()
        {
            DrawData dd = null;
            // The repeated point makes the segment after the first one zero-length.
            PointFloat[] points = { new PointFloat(100, 100), new PointFloat(200, 100), new PointFloat(200, 100), new PointFloat(300, 100) };
            new ElvaRo.RenderingEngine9.RenderingEngine9().MakeLineDrawData(LineDrawDataType.Undefined, ref dd, points, false, 1f,
                LinePattern.Solid, 1, LineAntialias.None, -1, LineJointMitering.Mitered, false, false);
            var v = ((ElvaRo.RenderingEngine9.DrawDataDirectX)dd).FastPrimitiveVertices;
            Assert.NotEmpty(v);
            // Half a pixel either side of y = 100; unset look-ahead corners put vertices at (0, 0).
            Assert.All(v, p => Assert.InRange(p.Y, 99f, 101f));
        }

        [Fact]
        public void MakeLineDrawData_ThinLineWithAPointNextToTheLastKeptOne_StillReachesTheLastPoint_Engine11()
        {
            var engine = new ElvaRo.RenderingEngine11.RenderingEngine11();
            DrawData dd = null;
            // (0.5, 0) lies within one pixel of (0, 0), so it does not start a segment of its own.
            PointFloat[] points = { new PointFloat(0, 0), new PointFloat(0.5f, 0), new PointFloat(10, 0), new PointFloat(20, 0) };
            int[] colors = { -1, -1, -1, -1 };
            engine.MakeLineDrawData(LineDrawDataType.Undefined, ref dd, points, false, 0.5f, LinePattern.Solid, 1,
                LineAntialias.None, -1, LineJointMitering.Mitered, false, false, colors);
            float right = float.MinValue;
            foreach (var v in ((DrawData11)dd).V2CI)
                right = System.Math.Max(right, v.X);
            // Without the fix the stale look-ahead is drawn again and the line stops at x = 10.
            Assert.Equal(20f, right);
        }

        [Fact]
        public void MakeLineAndArrowTips_ThreePointsWithoutTips_LineReachesTheLastPoint_Engine9()
        {
            DrawData line = null, begin = null, end = null;
            // An L-shaped line: right, then down to (200, 200). No tips, so no end is moved.
            PointFloat[] points = { new PointFloat(100, 100), new PointFloat(200, 100), new PointFloat(200, 200) };
            new ElvaRo.RenderingEngine9.RenderingEngine9().MakeLineAndArrowTips(points, 2f, LinePattern.Solid, 1, LineAntialias.None,
                LineJointMitering.Mitered, -1, ArrowStyle.None, ArrowStyle.None, 1f, ref line, ref begin, ref end);
            float bottom = float.MinValue;
            foreach (var v in ((ElvaRo.RenderingEngine9.DrawDataDirectX)line).FastPrimitiveVertices)
                bottom = System.Math.Max(bottom, v.Y);
            // Without the fix the last point is replaced by the second one and the line stops at y = 100.
            Assert.InRange(bottom, 199f, 201f);
        }

        [Fact]
        public void MakeLineAndArrowTips_ThreePointsNoTips_EndsAtTheLastPoint_Engine11()
        {
            var engine = new ElvaRo.RenderingEngine11.RenderingEngine11();
            DrawData line = null, begin = null, end = null;
            PointFloat[] points = { new PointFloat(0, 0), new PointFloat(10, 0), new PointFloat(10, 10) };
            engine.MakeLineAndArrowTips(points, 1f, LinePattern.Solid, 1, LineAntialias.None, LineJointMitering.Mitered, -1,
                ArrowStyle.None, ArrowStyle.None, 1f, ref line, ref begin, ref end);
            float bottom = float.MinValue;
            foreach (var v in ((DrawData11)line).V2CI)
                bottom = System.Math.Max(bottom, v.Y);
            // Without the fix the last point is replaced by the second one, so the line stays at y = 0.
            Assert.Equal(10f, bottom);
        }
    }

    public class IndexedTextureHitTests
    {
        [Fact]
        public void IsMouseOverDrawData_IndexedTexturedGrid_FindsThePointInTheSecondTriangle_Engine9()
        {
            var engine = new ElvaRo.RenderingEngine9.RenderingEngine9();
            // A 2 x 2 intensity grid keeps its four shared vertices and an index list.
            var dd = new ElvaRo.RenderingEngine9.DrawDataDirectX(engine)
            {
                Type = DrawDataType.TexturedTriangleListPrimitives,
                TextureVertices = new[]
                {
                    new TransformedColoredTextured(0, 0, 0, 1, -1, 0, 0), new TransformedColoredTextured(10, 0, 0, 1, -1, 0, 0),
                    new TransformedColoredTextured(0, 10, 0, 1, -1, 0, 0), new TransformedColoredTextured(10, 10, 0, 1, -1, 0, 0),
                },
                Indices32 = new uint[] { 0, 1, 2, 2, 1, 3 },
            };
            Assert.True(engine.IsMouseOverDrawData(dd, 8, 8));
        }
    }

    public class DrawDataCopyTests
    {
        [Fact]
        public void Copy_KeepsNotColoredVertices_SoTheCopyCanBeDrawn_Engine9()
        {
            var engine = new ElvaRo.RenderingEngine9.RenderingEngine9();
            var dd = new DrawDataDirectX(engine)
            {
                Type = DrawDataType.TriangleListPrimitives,
                NotColoredPrimitiveVertices = new[] { new NotColored2DVertexDirectX(0, 0, 1), new NotColored2DVertexDirectX(1, 0, 2), new NotColored2DVertexDirectX(0, 1, 3) }
            };
            Assert.True(dd.IsValid());
            var copy = (DrawDataDirectX)dd.Copy();
            Assert.True(copy.IsValid());
            Assert.Equal(new[] { 1f, 2f, 3f }, System.Array.ConvertAll(copy.NotColoredPrimitiveVertices, v => v.Z));
        }
    }

    public class ShiftCombineTests
    {
        [Fact]
        public void CombineDrawData_WithShift_KeepsTheOneValidPieceAfterAnEmptyOne_Engine9()
        {
            var engine = new ElvaRo.RenderingEngine9.RenderingEngine9();
            var empty = new ElvaRo.RenderingEngine9.DrawDataDirectX(engine);
            var valid = new ElvaRo.RenderingEngine9.DrawDataDirectX(engine)
            {
                Type = DrawDataType.TriangleListPrimitives,
                FastPrimitiveVertices = new FastColored2DVertexDirectX[3],
            };
            DrawData result = engine.CombineDrawData(new System.Collections.Generic.List<DrawData> { empty, valid }, 0f);
            Assert.Same(valid, result);
        }
    }

    public class SurfaceNormalTests
    {
        [Fact]
        public void MakeSurfaceSeriesDrawData3D_SmoothShadedNonIndexed_GetsUnitNormals_Engine9()
        {
            var engine = new ElvaRo.RenderingEngine9.RenderingEngine9();
            DrawData dd = null, cache = null;
            // A flat 2 x 2 grid, indexed [column][row].
            Vector3[][] grid = { new[] { new Vector3(0, 0, 0), new Vector3(0, 0, 1) }, new[] { new Vector3(1, 0, 0), new Vector3(1, 0, 1) } };
            int[] colors = null;
            int cx = 0, cz = 0, sx = 2, sz = 2;
            object vb = null, ib = null;
            DrawDataType3D type = DrawDataType3D.TriangleListPrimitives;
            engine.MakeSurfaceSeriesDrawData3D(ref dd, ref cache, RenderingEngineBase.SurfaceFillStyle.SolidColor, 4, new ColorRD(255, 1, 2, 3),
                null, 255, false, false, 2, 2, ref grid, ref colors, null, 2, false, ref cx, ref cz, ref sx, ref sz,
                true, false, false, false, true, ref vb, ref ib, ref type, null);
            var v = ((DrawData3DDirectX)dd).PrimitiveVerticesWithNormals;
            Assert.Equal(6, v.Length);
            // Smooth shading keeps the averaged normals; without them every normal stays zero.
            Assert.All(v, p => Assert.Equal(1f, p.Normal.Length(), 3));
        }
    }

    public class PatternedLine3DTests
    {
        [Fact]
        public void UpdateLineDrawData3D_OnePointDashedLine_DoesNotThrow_Engine9()
        {
            DrawData dd = null;
            // One point gives no dash at all, so the patterned output is empty.
            var ex = Record.Exception(() => new ElvaRo.RenderingEngine9.RenderingEngine9().UpdateLineDrawData3D(ref dd, new[] { new SharpDX.Vector3(1, 2, 3) },
                false, 2f, LineOptimization.Normal, LinePattern.Dash, 1, LineAntialias.None, new ColorRD(255, 1, 2, 3), LineJointMitering.Mitered));
            Assert.Null(ex);
        }

        [Fact]
        public void UpdateLineDrawData3D_OnePointDashedLine_DoesNotThrow_Engine11()
        {
            DrawData dd = null;
            // One point gives no dash at all, so the patterned output is empty.
            var ex = Record.Exception(() => new ElvaRo.RenderingEngine11.RenderingEngine11().UpdateLineDrawData3D(ref dd, new[] { new SharpDX.Vector3(1, 2, 3) },
                false, 2f, LineOptimization.Normal, LinePattern.Dash, 1, LineAntialias.None, new ColorRD(255, 1, 2, 3), LineJointMitering.Mitered));
            Assert.Null(ex);
        }
    }

    public class TextureRectangleClipTests
    {
        [Fact]
        public void MakeRectangleTextureDrawData_ReversedX_ClipsTheRightEdgeAtTheBackBuffer_Engine11()
        {
            var engine = new ElvaRo.RenderingEngine11.RenderingEngine11();
            DrawData dd = null;
            // Back buffer is 600 wide with no margins; the quad spans x 100..700, given right to left.
            engine.MakeRectangleTextureDrawData(ref dd, -1, 700, 100, 0, 100, true, false);
            var v = ((DrawData11)dd).TV2;
            float right = float.MinValue;
            foreach (var p in v)
                right = System.Math.Max(right, p.X);
            Assert.Equal(600f, right);
        }
    }

    public class ShiftDrawData2DTests
    {
        [Fact]
        public void ShiftDrawData2D_ValueVertices_ReturnsAShiftedCopy_Engine11()
        {
            var engine = new ElvaRo.RenderingEngine11.RenderingEngine11();
            var dd = new DrawData11(engine);
            dd.V2V = new[] { new Vector2Value(10, 20, 1) };
            var shifted = (DrawData11)engine.ShiftDrawData2D(dd, 5, 7);
            Assert.Equal(15f, shifted.V2V[0].Position.X);
            Assert.Equal(27f, shifted.V2V[0].Position.Y);
            // The source is left where it was.
            Assert.Equal(10f, dd.V2V[0].Position.X);
        }
    }

    public class LineCornerPointTests
    {
        [Fact]
        public void CalculateLineCornerPoints_LeftPointingLine_OffsetsByHalfTheWidth()
        {
            // A line at 2.5 rad (pointing up-left); half width 10.
            PointFloat a1 = new PointFloat(0, 0), a2 = new PointFloat(-8, 6);
            PointFloat a1L, a1R, a2L, a2R;
            RenderingEngineBase.CalculateLineCornerPoints(2.5f, 10f, a1, a2, out a1L, out a1R, out a2L, out a2R);
            double offset = System.Math.Sqrt(a1L.X * a1L.X + a1L.Y * a1L.Y);
            // The truncated Taylor series gives an offset of about 10.23 here.
            Assert.Equal(10.0, offset, 3);
        }
    }
}
