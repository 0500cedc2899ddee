/*
 * Builds vertex data for a DirectX 9 renderer: solid 2D bar shapes, triangle fans around a centre,
 * triangle lists and triangle strips, plus one 3D triangle strip. Each 2D maker fills an array of
 * FastColored2DVertexDirectX on a DrawDataDirectX. It then stores that array as
 * FastPrimitiveVertices when m_bFastVerticesSupported is set, or converts it into
 * Colored2DVertexDirectX PrimitiveVertices when it is not. The ref-based makers reuse the DrawData
 * passed in when it already has the right type, and create and return a new one otherwise.
 * Conversions with many vertices are split across Parallel.For.
 */
namespace ElvaRo.RenderingEngine9 {

  using System;
  using ElvaRo.RenderingDefinitions;
  using ElvaRo.RenderingEngine;
  using System.ComponentModel;
  using System.Threading.Tasks;

  /// <summary>
  /// Renderer class that overrides the DrawData makers of RenderingEngineBase and packs geometry
  /// into DirectX vertex formats.
  /// </summary>
  [Description("DirectX9 Rendering engine for LanneRen.")]
  internal class RenderingEngine9 : RenderingEngineBase {

    #region Members, declarations
    #region Fields
    /// <summary>
    /// Chooses the vertex format the 2D makers below produce. When true, they keep the
    /// FastColored2DVertexDirectX array as it is. When false, they pass it through
    /// ConvertFastVerticesToVertices, or write Colored2DVertexDirectX with RHW 1 directly. The 3D
    /// strip maker does not read it.
    /// </summary>
    internal bool m_bFastVerticesSupported;
    #endregion Fields
    #endregion Members, declarations

    #region Members, DrawData makers

    /// <summary>
    /// Returns a triangle-list DrawData for one bar drawn in a flat pseudo-3D style, centred on
    /// centerPoint and filling size. Shapes built by hand get exact vertex counts: Beveled 18,
    /// Cylinder and RoundedCylinder 60, and each triangle shape 3. Ellipsoid and Simple come from
    /// the shared circle and rectangle triangulators.
    /// </summary>
    public override DrawData
      Make3DBarShape2DDrawData(PointFloat centerPoint, SizeFloat size, BarShape3D shape, ColorRD color) {
      DrawDataDirectX dd = null;
      DrawDataType type = DrawDataType.TriangleListPrimitives;
      FastColored2DVertexDirectX[] aVerts = null;
      Int32 argbColor = color.ToArgb();
      dd = new DrawDataDirectX(this);
      dd.Type = type;
      // Single-point contour: the circle and rectangle triangulators take the centre from here and
      // the extent from size.Width and size.Height.
      PointFloat[] contour = new PointFloat[] { centerPoint };

      int n = 0;
      // cx is the right edge and x the left edge. cy is the edge with the larger Y and y the edge
      // with the smaller Y. For centre (0,0) and size 40x50 this gives cx=20, x=-20, cy=25, y=-25.
      float cx = centerPoint.X + size.Width / 2f;
      float x = cx - size.Width, cy = centerPoint.Y + size.Height / 2f, y = cy - size.Height;
      switch (shape) {
        // Six triangles that cut a notch of a quarter width by a fifth height into opposite
        // corners. With 40x50 at (0,0): dx=10, dy=10, xx=10, xxx=-10, yy=15, yyy=-15. Triangles
        // then span points such as (20,-15), (20,15) and (10,25).
        case BarShape3D.Beveled:
          aVerts = new FastColored2DVertexDirectX[18];

          cx = centerPoint.X + size.Width / 2f;
          x = cx - size.Width; cy = centerPoint.Y + size.Height / 2f; y = cy - size.Height;
          float dx = size.Width / 4f;
          float dy = size.Height / 5f;
          float xx = cx - dx, xxx = x + dx;
          float yy = cy - dy, yyy = y + dy;

          aVerts[n++] = new FastColored2DVertexDirectX(cx, yyy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(cx, yy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xx, cy, argbColor);

          aVerts[n++] = new FastColored2DVertexDirectX(cx, yyy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xx, cy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xx, y, argbColor);

          aVerts[n++] = new FastColored2DVertexDirectX(xx, cy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxx, cy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xx, y, argbColor);

          aVerts[n++] = new FastColored2DVertexDirectX(xxx, y, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xx, y, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxx, cy, argbColor);

          aVerts[n++] = new FastColored2DVertexDirectX(xxx, cy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(x, yy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxx, y, argbColor);

          aVerts[n++] = new FastColored2DVertexDirectX(x, yy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(x, yyy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxx, y, argbColor);

          break;

        // Triangle with its apex at the smaller-Y edge and a base only half the bar width
        // (±Width/4). Pyramid uses the full width instead.
        case BarShape3D.Cone:
          aVerts = new FastColored2DVertexDirectX[3];
          aVerts[n++] = new FastColored2DVertexDirectX(centerPoint.X, centerPoint.Y - size.Height / 2f, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(centerPoint.X + size.Width / 4f, centerPoint.Y + size.Height / 2f, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(centerPoint.X - size.Width / 4f, centerPoint.Y + size.Height / 2f, argbColor);
          break;

        // Twenty triangles on a grid of sevenths across the width and twentieths down the height.
        // The first ten use the bar colour for the outer body. The last ten reuse the same grid
        // points in a darker colour for the shaded inner face.
        case BarShape3D.Cylinder:

          aVerts = new FastColored2DVertexDirectX[60];

          dx = size.Width / 7f;
          dy = size.Height / 20f;
          cx = centerPoint.X + size.Width / 2f;
          x = cx - size.Width;
          cy = centerPoint.Y + size.Height / 2f;
          y = cy - size.Height;
          xx = cx - dx;
          float xxxx = cx - 2 * dx;
          xxx = x + dx;
          float xxxxx = x + 2 * dx;
          yy = cy - dy;
          float yyyy = cy - 2 * dy;
          float ym = cy - 3 * dy;
          yyy = y + dy;
          float yyyyy = y + 2 * dy;
          float ym2 = y + 3 * dy;
          float ym3 = y + 4 * dy;
          float ym4 = y + 5 * dy;

          // Vertices are written in fixed triples. n must reach exactly 60 by the break, so adding
          // or dropping a triangle requires resizing the array above.
          aVerts[n++] = new FastColored2DVertexDirectX(cx, ym2, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(cx, yyyy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xx, ym3, argbColor);

          aVerts[n++] = new FastColored2DVertexDirectX(xx, ym3, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(cx, yyyy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xx, yy, argbColor);

          aVerts[n++] = new FastColored2DVertexDirectX(xx, ym3, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xx, yy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxxx, ym4, argbColor);

          aVerts[n++] = new FastColored2DVertexDirectX(xxxx, ym4, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xx, yy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxxx, cy, argbColor);

          aVerts[n++] = new FastColored2DVertexDirectX(xxxx, ym4, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxxx, cy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxxxx, ym4, argbColor);

          aVerts[n++] = new FastColored2DVertexDirectX(xxxxx, ym4, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxxx, cy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxxxx, cy, argbColor);

          aVerts[n++] = new FastColored2DVertexDirectX(xxxxx, ym4, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxxxx, cy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxx, ym3, argbColor);

          aVerts[n++] = new FastColored2DVertexDirectX(xxx, ym3, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxxxx, cy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxx, yy, argbColor);

          aVerts[n++] = new FastColored2DVertexDirectX(xxx, ym3, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxx, yy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(x, ym2, argbColor);

          aVerts[n++] = new FastColored2DVertexDirectX(x, ym2, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxx, yy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(x, yyyy, argbColor);

          // Inner shadow hexagon
          argbColor = ColorRD.FromArgb(3 * color.R / 4, 3 * color.G / 4, 3 * color.B / 4).ToArgb();

          aVerts[n++] = new FastColored2DVertexDirectX(xx, ym3, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxxx, ym4, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxxxx, ym4, argbColor);

          aVerts[n++] = new FastColored2DVertexDirectX(xx, ym3, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxxxx, ym4, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxx, ym3, argbColor);

          aVerts[n++] = new FastColored2DVertexDirectX(cx, ym2, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xx, ym3, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxx, ym3, argbColor);

          aVerts[n++] = new FastColored2DVertexDirectX(cx, ym2, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxx, ym3, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(x, ym2, argbColor);

          aVerts[n++] = new FastColored2DVertexDirectX(cx, yyyyy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(cx, ym2, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(x, ym2, argbColor);

          aVerts[n++] = new FastColored2DVertexDirectX(cx, yyyyy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(x, ym2, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(x, yyyyy, argbColor);

          aVerts[n++] = new FastColored2DVertexDirectX(cx, yyyyy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(x, yyyyy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xx, yyy, argbColor);

          aVerts[n++] = new FastColored2DVertexDirectX(xx, yyy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(x, yyyyy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxx, yyy, argbColor);

          aVerts[n++] = new FastColored2DVertexDirectX(xx, yyy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxx, yyy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxxx, y, argbColor);

          aVerts[n++] = new FastColored2DVertexDirectX(xxxx, y, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxx, yyy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxxxx, y, argbColor);

          break;

        case BarShape3D.Ellipsoid:
          // Ellipse of size.Width by size.Height around the centre, with the same colour at both
          // gradient ends so the fill is uniform.
          aVerts = TriangulateCircleList(contour, Shape.Circle, null, true, size.Width, size.Height, 0f, 0f, (ArgbColorArray)argbColor, (ArgbColorArray)argbColor, GradientFillPoint.Edge);
          break;

        case BarShape3D.Pyramid:
          aVerts = new FastColored2DVertexDirectX[3];
          aVerts[n++] = new FastColored2DVertexDirectX(centerPoint.X, centerPoint.Y - size.Height / 2f, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(centerPoint.X + size.Width / 2f, centerPoint.Y + size.Height / 2f, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(centerPoint.X - size.Width / 2f, centerPoint.Y + size.Height / 2f, argbColor);
          break;

        // Mirror of Cone: the apex sits at the larger-Y edge and the narrow base at the smaller-Y
        // edge.
        case BarShape3D.ReversedCone:
          aVerts = new FastColored2DVertexDirectX[3];
          aVerts[n++] = new FastColored2DVertexDirectX(centerPoint.X, centerPoint.Y + size.Height / 2f, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(centerPoint.X - size.Width / 4f, centerPoint.Y - size.Height / 2f, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(centerPoint.X + size.Width / 4f, centerPoint.Y - size.Height / 2f, argbColor);
          break;

        // Mirror of Pyramid: the apex sits at the larger-Y edge and the full-width base at the
        // smaller-Y edge.
        case BarShape3D.ReversedPyramid:
          aVerts = new FastColored2DVertexDirectX[3];
          aVerts[n++] = new FastColored2DVertexDirectX(centerPoint.X, centerPoint.Y + size.Height / 2f, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(centerPoint.X - size.Width / 2f, centerPoint.Y - size.Height / 2f, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(centerPoint.X + size.Width / 2f, centerPoint.Y - size.Height / 2f, argbColor);
          break;

        // Same 60-vertex layout as Cylinder, but the sides sit at ±Width/3 from the centre (cx and
        // cx2) with a step of Width/15. For Width 30 at X=0 that gives cx=10, cx2=-10, dx=2, xx=8,
        // xxxx=6, xxx=-8, xxxxx=-6.
        case BarShape3D.RoundedCylinder:
          aVerts = new FastColored2DVertexDirectX[60];

          dx = size.Width / 15f;
          dy = size.Height / 20f;
          cx = centerPoint.X + size.Width / 3f;
          float cx2 = centerPoint.X - size.Width / 3f;
          cy = centerPoint.Y + size.Height / 2f;
          y = cy - size.Height;
          xx = cx - dx;
          xxxx = cx - 2 * dx;
          xxx = cx2 + dx;
          xxxxx = cx2 + 2 * dx;
          yy = cy - dy;
          // This one row is pulled one extra unit towards the smaller-Y edge compared with
          // Cylinder.
          yyyy = cy - 2 * dy - 1;
          ym = cy - 3 * dy;
          yyy = y + dy;
          yyyyy = y + 2 * dy;
          ym2 = y + 3 * dy;
          ym3 = y + 4 * dy;
          ym4 = y + 5 * dy;

          aVerts[n++] = new FastColored2DVertexDirectX(cx, ym2, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(cx, yyyy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xx, ym3, argbColor);

          aVerts[n++] = new FastColored2DVertexDirectX(xx, ym3, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(cx, yyyy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xx, yy, argbColor);

          aVerts[n++] = new FastColored2DVertexDirectX(xx, ym3, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xx, yy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxxx, ym4, argbColor);

          aVerts[n++] = new FastColored2DVertexDirectX(xxxx, ym4, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xx, yy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxxx, cy, argbColor);

          aVerts[n++] = new FastColored2DVertexDirectX(xxxx, ym4, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxxx, cy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxxxx, ym4, argbColor);

          aVerts[n++] = new FastColored2DVertexDirectX(xxxxx, ym4, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxxx, cy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxxxx, cy, argbColor);

          aVerts[n++] = new FastColored2DVertexDirectX(xxxxx, ym4, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxxxx, cy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxx, ym3, argbColor);

          aVerts[n++] = new FastColored2DVertexDirectX(xxx, ym3, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxxxx, cy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxx, yy, argbColor);

          aVerts[n++] = new FastColored2DVertexDirectX(xxx, ym3, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxx, yy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(cx2, ym2, argbColor);

          aVerts[n++] = new FastColored2DVertexDirectX(cx2, ym2, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxx, yy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(cx2, yyyy, argbColor);

          //Inner shadow hexagon
          argbColor = ColorRD.FromArgb(3 * color.R / 4, 3 * color.G / 4, 3 * color.B / 4).ToArgb();

          // Moves both side columns one unit inward before the darker inner triangles are written.
          // The shaded face therefore sits just inside the outer body at cx and cx2, while the
          // outer triangles already written keep the original positions.
          cx--;
          cx2++;

          aVerts[n++] = new FastColored2DVertexDirectX(xx, ym3, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxxx, ym4, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxxxx, ym4, argbColor);

          aVerts[n++] = new FastColored2DVertexDirectX(xx, ym3, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxxxx, ym4, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxx, ym3, argbColor);

          aVerts[n++] = new FastColored2DVertexDirectX(cx, ym2, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xx, ym3, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxx, ym3, argbColor);

          aVerts[n++] = new FastColored2DVertexDirectX(cx, ym2, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxx, ym3, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(cx2, ym2, argbColor);

          aVerts[n++] = new FastColored2DVertexDirectX(cx, yyyyy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(cx, ym2, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(cx2, ym2, argbColor);

          aVerts[n++] = new FastColored2DVertexDirectX(cx, yyyyy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(cx2, ym2, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(cx2, yyyyy, argbColor);

          aVerts[n++] = new FastColored2DVertexDirectX(cx, yyyyy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(cx2, yyyyy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xx, yyy, argbColor);

          aVerts[n++] = new FastColored2DVertexDirectX(xx, yyy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(cx2, yyyyy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxx, yyy, argbColor);

          aVerts[n++] = new FastColored2DVertexDirectX(xx, yyy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxx, yyy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxxx, y, argbColor);

          aVerts[n++] = new FastColored2DVertexDirectX(xxxx, y, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxx, yyy, argbColor);
          aVerts[n++] = new FastColored2DVertexDirectX(xxxxx, y, argbColor);

          break;

        case BarShape3D.Simple:
          // Axis-aligned rectangle of size around the centre, with a solid fill in the single bar
          // colour.
          aVerts = TriangulateRectList(contour, Shape.Rectangle, null, true, size.Width, size.Height, 0f, 0f, (ArgbColorArray)argbColor, (ArgbColorArray)argbColor, GradientFillPoint.Solid, Direction.None);
          break;
      }

      // The same vertex array becomes either the fast buffer or the converted classic buffer,
      // matching the format selected by m_bFastVerticesSupported.
      if (m_bFastVerticesSupported)
        dd.FastPrimitiveVertices = aVerts;
      else
        dd.PrimitiveVertices = ConvertFastVerticesToVertices(aVerts);

      return dd;
    }

    /// <summary>
    /// Builds a triangle fan as a triangle list. Each triangle joins center to two consecutive
    /// points of pf. The clockwise flag chooses which of the two points comes second and so sets
    /// the winding. Four points give three triangles: (c,p0,p1), (c,p1,p2), (c,p2,p3).
    /// </summary>
    public override DrawData
      MakeCenteredTriangleDrawData(
        PointFloat center,
        PointFloat[] pf,
        ColorRD color,
        bool clockwise) {
      DrawDataDirectX dd = new DrawDataDirectX(this);
      int len = pf.Length;
      // Three slots are reserved per point, while the loops below write only len-1 triangles.
      FastColored2DVertexDirectX[] aVerts = new FastColored2DVertexDirectX[len * 3];
      dd.Type = DrawDataType.TriangleListPrimitives;
      Int32 argbColor = color.ToArgb();
      if (clockwise) {
        for (int i = 0; i < len - 1; i++) {
          aVerts[i * 3] = new FastColored2DVertexDirectX(center.X, center.Y, argbColor);
          aVerts[i * 3 + 1] = new FastColored2DVertexDirectX(pf[i].X, pf[i].Y, argbColor);
          aVerts[i * 3 + 2] = new FastColored2DVertexDirectX(pf[i + 1].X, pf[i + 1].Y, argbColor);
        }
      } else {
        // Counter-clockwise order: the later point is placed before the earlier one in each
        // triangle.
        for (int i = 0; i < len - 1; i++) {
          aVerts[i * 3] = new FastColored2DVertexDirectX(center.X, center.Y, argbColor);
          aVerts[i * 3 + 1] = new FastColored2DVertexDirectX(pf[i + 1].X, pf[i + 1].Y, argbColor);
          aVerts[i * 3 + 2] = new FastColored2DVertexDirectX(pf[i].X, pf[i].Y, argbColor);
        }
      }
      if (m_bFastVerticesSupported)
        dd.FastPrimitiveVertices = aVerts;
      else
        dd.PrimitiveVertices = ConvertFastVerticesToVertices(aVerts);
      return dd;
    }

    /// <summary>
    /// Fills ddRef with a triangle list that gives every vertex its own colour. pf and color are
    /// read in parallel triples, so color must be at least as long as pf. Only len/3 whole
    /// triangles are written, so with 7 points index 6 is not touched.
    /// </summary>
    public override void MakeTriangleDrawData(ref DrawData ddRef, PointFloat[] pf, ColorRD[] color, bool clockwise) {
      // A DrawData of another kind, or null, is replaced with a new DrawDataDirectX that is
      // returned through ddRef.
      DrawDataDirectX dd = ddRef as DrawDataDirectX;
      if (dd == null) {
        dd = new DrawDataDirectX(this);
        ddRef = dd;
      }
      dd.Type = DrawDataType.TriangleListPrimitives;

      int len = pf.Length;
      FastColored2DVertexDirectX[] aVertsWithColor = null;
      // The existing fast array is written over in place when its length already matches, which
      // avoids a new allocation on repeated updates of the same geometry.
      if (dd.FastPrimitiveVertices != null && dd.FastPrimitiveVertices.Length == len)
        aVertsWithColor = dd.FastPrimitiveVertices;
      else
        aVertsWithColor = new FastColored2DVertexDirectX[len];

      if (clockwise) {
        for (int i = 0; i < len / 3; i++) {
          aVertsWithColor[i * 3].X = pf[i * 3].X;
          aVertsWithColor[i * 3].Y = pf[i * 3].Y;
          aVertsWithColor[i * 3].Color = color[i * 3].ToArgb();
          aVertsWithColor[i * 3 + 1].X = pf[i * 3 + 1].X;
          aVertsWithColor[i * 3 + 1].Y = pf[i * 3 + 1].Y;
          aVertsWithColor[i * 3 + 1].Color = color[i * 3 + 1].ToArgb();
          aVertsWithColor[i * 3 + 2].X = pf[i * 3 + 2].X;
          aVertsWithColor[i * 3 + 2].Y = pf[i * 3 + 2].Y;
          aVertsWithColor[i * 3 + 2].Color = color[i * 3 + 2].ToArgb();
        }
      } else {
        // Counter-clockwise: the second and third points of each triple are swapped, so the input
        // (a,b,c) is stored as (a,c,b).
        for (int i = 0; i < len / 3; i++) {
          aVertsWithColor[i * 3].X = pf[i * 3].X;
          aVertsWithColor[i * 3].Y = pf[i * 3].Y;
          aVertsWithColor[i * 3].Color = color[i * 3].ToArgb();
          aVertsWithColor[i * 3 + 1].X = pf[i * 3 + 2].X;
          aVertsWithColor[i * 3 + 1].Y = pf[i * 3 + 2].Y;
          aVertsWithColor[i * 3 + 1].Color = color[i * 3 + 2].ToArgb();
          aVertsWithColor[i * 3 + 2].X = pf[i * 3 + 1].X;
          aVertsWithColor[i * 3 + 2].Y = pf[i * 3 + 1].Y;
          aVertsWithColor[i * 3 + 2].Color = color[i * 3 + 1].ToArgb();
        }
      }
      if (m_bFastVerticesSupported)
        dd.FastPrimitiveVertices = aVertsWithColor;
      else
        ConvertFastVerticesToVertices(aVertsWithColor, ref dd.PrimitiveVertices);
    }

    /// <summary>
    /// Triangle-list maker with one ARGB colour for all vertices. Its output array is always newly
    /// allocated. Type is set only when a new DrawDataDirectX is created here, so a reused one
    /// keeps its current Type.
    /// </summary>
    public override void MakeTriangleDrawData(ref DrawData ddRef, PointFloat[] pf, Int32 color, bool clockwise) {
      DrawDataDirectX dd = ddRef as DrawDataDirectX;
      if (dd == null) {
        dd = new DrawDataDirectX(this);
        ddRef = dd;
        dd.Type = DrawDataType.TriangleListPrimitives;
      }

      int len = pf.Length;
      FastColored2DVertexDirectX[] aPrimitiveVertices = new FastColored2DVertexDirectX[len];
      if (clockwise) {
        // Below 1000 points a plain loop is used. From 1000 upward the triangles are spread over
        // Parallel.For. Each iteration writes only its own three slots of aPrimitiveVertices and
        // reads only its own triple of pf.
        if (len < 1000) {
          for (int i = 0; i < len / 3; i++) {
            aPrimitiveVertices[i * 3].X = pf[i * 3].X;
            aPrimitiveVertices[i * 3].Y = pf[i * 3].Y;
            aPrimitiveVertices[i * 3].Color = color;
            aPrimitiveVertices[i * 3 + 1].X = pf[i * 3 + 1].X;
            aPrimitiveVertices[i * 3 + 1].Y = pf[i * 3 + 1].Y;
            aPrimitiveVertices[i * 3 + 1].Color = color;
            aPrimitiveVertices[i * 3 + 2].X = pf[i * 3 + 2].X;
            aPrimitiveVertices[i * 3 + 2].Y = pf[i * 3 + 2].Y;
            aPrimitiveVertices[i * 3 + 2].Color = color;
          }
        } else {
          Parallel.For(0, len / 3, SM.DefaultParallelOptions, i => {
            aPrimitiveVertices[i * 3].X = pf[i * 3].X;
            aPrimitiveVertices[i * 3].Y = pf[i * 3].Y;
            aPrimitiveVertices[i * 3].Color = color;
            aPrimitiveVertices[i * 3 + 1].X = pf[i * 3 + 1].X;
            aPrimitiveVertices[i * 3 + 1].Y = pf[i * 3 + 1].Y;
            aPrimitiveVertices[i * 3 + 1].Color = color;
            aPrimitiveVertices[i * 3 + 2].X = pf[i * 3 + 2].X;
            aPrimitiveVertices[i * 3 + 2].Y = pf[i * 3 + 2].Y;
            aPrimitiveVertices[i * 3 + 2].Color = color;
          });
        }
      } else {
        // Same two paths as above, with the second and third point of each triple swapped to
        // reverse the winding.
        if (len < 1000) {
          for (int i = 0; i < len / 3; i++) {
            aPrimitiveVertices[i * 3].X = pf[i * 3].X;
            aPrimitiveVertices[i * 3].Y = pf[i * 3].Y;
            aPrimitiveVertices[i * 3].Color = color;
            aPrimitiveVertices[i * 3 + 1].X = pf[i * 3 + 2].X;
            aPrimitiveVertices[i * 3 + 1].Y = pf[i * 3 + 2].Y;
            aPrimitiveVertices[i * 3 + 1].Color = color;
            aPrimitiveVertices[i * 3 + 2].X = pf[i * 3 + 1].X;
            aPrimitiveVertices[i * 3 + 2].Y = pf[i * 3 + 1].Y;
            aPrimitiveVertices[i * 3 + 2].Color = color;
          }
        } else {
          Parallel.For(0, len / 3, SM.DefaultParallelOptions, i => {
            aPrimitiveVertices[i * 3].X = pf[i * 3].X;
            aPrimitiveVertices[i * 3].Y = pf[i * 3].Y;
            aPrimitiveVertices[i * 3].Color = color;
            aPrimitiveVertices[i * 3 + 1].X = pf[i * 3 + 2].X;
            aPrimitiveVertices[i * 3 + 1].Y = pf[i * 3 + 2].Y;
            aPrimitiveVertices[i * 3 + 1].Color = color;
            aPrimitiveVertices[i * 3 + 2].X = pf[i * 3 + 1].X;
            aPrimitiveVertices[i * 3 + 2].Y = pf[i * 3 + 1].Y;
            aPrimitiveVertices[i * 3 + 2].Color = color;
          });
        }
      }
      if (m_bFastVerticesSupported)
        dd.FastPrimitiveVertices = aPrimitiveVertices;
      else
        dd.PrimitiveVertices = ConvertFastVerticesToVertices(aPrimitiveVertices);
    }

    /// <summary>
    /// Forwards to the Int32 overload using the colour's packed value.
    /// </summary>
    public override void MakeTriangleDrawData(ref DrawData ddRef, PointFloat[] pf, ColorRD color, bool clockwise) {
      MakeTriangleDrawData(ref ddRef, pf, color.Color, clockwise);
    }

    /// <summary>
    /// Copies points one to one into a triangle list with one colour; the caller supplies the
    /// points already grouped in threes. Null or empty input disposes ddRef, sets it to null and
    /// returns.
    /// </summary>
    public override void MakeTriangleListDrawData(ref DrawData ddRef, PointFloat[] verts, Int32 color) {
      if (verts == null || verts.Length < 1) {
        RenderingEngine.DrawData.DisposeAndNull(ref ddRef);
        return;
      }

      // When ddRef is already a DrawDataDirectX it is reused without changing its Type.
      DrawDataDirectX dd = ddRef as DrawDataDirectX;
      if (dd == null) {
        dd = new DrawDataDirectX(this);
        dd.Type = DrawDataType.TriangleListPrimitives;
        ddRef = dd;
      }

      int len = verts.Length;

      // The fast path always builds a new array and sets PrimitiveVertices to null. The classic
      // path sets FastPrimitiveVertices to null. This leaves only one buffer populated for
      // drawing.
      if (m_bFastVerticesSupported) {
        FastColored2DVertexDirectX[] aVerts = new FastColored2DVertexDirectX[len];
        // Work is split across Parallel.For only from 1000 vertices upward; each index is written
        // by exactly one iteration.
        if (len < 1000)
          for (int i = 0; i < len; i++) {
            aVerts[i].X = verts[i].X;
            aVerts[i].Y = verts[i].Y;
            aVerts[i].Color = color;
          } else
          Parallel.For(0, len, SM.DefaultParallelOptions, i => {
            aVerts[i].X = verts[i].X;
            aVerts[i].Y = verts[i].Y;
            aVerts[i].Color = color;
          });

        dd.FastPrimitiveVertices = aVerts;
        dd.PrimitiveVertices = null;
      } else {
        // The classic buffer is reused when its length equals the point count, and reallocated
        // otherwise.
        if (dd.PrimitiveVertices == null || !(dd.PrimitiveVertices.Length == len))
          dd.PrimitiveVertices = new Colored2DVertexDirectX[len];

        if (len < 1000)
          for (int i = 0; i < len; i++) {
            dd.PrimitiveVertices[i].X = verts[i].X;
            dd.PrimitiveVertices[i].Y = verts[i].Y;
            dd.PrimitiveVertices[i].Color = color;
            // RHW 1 marks every vertex as an already transformed screen-space vertex in the
            // classic format.
            dd.PrimitiveVertices[i].RHW = 1f;
          } else
          Parallel.For(0, len, SM.DefaultParallelOptions, i => {
            dd.PrimitiveVertices[i].X = verts[i].X;
            dd.PrimitiveVertices[i].Y = verts[i].Y;
            dd.PrimitiveVertices[i].Color = color;
            dd.PrimitiveVertices[i].RHW = 1f;
          });
        dd.FastPrimitiveVertices = null;
      }
    }

    /// <summary>
    /// Same conversion as MakeTriangleListDrawData, but a newly created DrawData is typed as a
    /// triangle strip. Each vertex after the first two then forms a triangle with the two before
    /// it. Null or empty input disposes ddRef and sets it to null.
    /// </summary>
    public override void MakeTriangleStripDrawData(
      ref DrawData ddRef,
      PointFloat[] verts,
      Int32 color) {
      if (verts == null || verts.Length < 1) {
        RenderingEngine.DrawData.DisposeAndNull(ref ddRef);
        return;
      }

      // An existing DrawDataDirectX is reused as it is, including its current Type.
      DrawDataDirectX dd = ddRef as DrawDataDirectX;
      if (dd == null) {
        dd = new DrawDataDirectX(this);
        dd.Type = DrawDataType.TriangleStripPrimitives;
        ddRef = dd;
      }

      int len = verts.Length;

      if (m_bFastVerticesSupported) {
        FastColored2DVertexDirectX[] aVerts = new FastColored2DVertexDirectX[len];
        if (len < 1000)
          for (int i = 0; i < len; i++) {
            aVerts[i].X = verts[i].X;
            aVerts[i].Y = verts[i].Y;
            aVerts[i].Color = color;
          } else
          Parallel.For(0, len, SM.DefaultParallelOptions, i => {
            aVerts[i].X = verts[i].X;
            aVerts[i].Y = verts[i].Y;
            aVerts[i].Color = color;
          });

        dd.FastPrimitiveVertices = aVerts;
        dd.PrimitiveVertices = null;
      } else {
        // Reuses the classic array when the length matches; otherwise a new one of len vertices is
        // allocated.
        if (dd.PrimitiveVertices == null || !(dd.PrimitiveVertices.Length == len))
          dd.PrimitiveVertices = new Colored2DVertexDirectX[len];

        if (len < 1000)
          for (int i = 0; i < len; i++) {
            dd.PrimitiveVertices[i].X = verts[i].X;
            dd.PrimitiveVertices[i].Y = verts[i].Y;
            dd.PrimitiveVertices[i].Color = color;
            dd.PrimitiveVertices[i].RHW = 1f;
          } else
          Parallel.For(0, len, SM.DefaultParallelOptions, i => {
            dd.PrimitiveVertices[i].X = verts[i].X;
            dd.PrimitiveVertices[i].Y = verts[i].Y;
            dd.PrimitiveVertices[i].Color = color;
            dd.PrimitiveVertices[i].RHW = 1f;
          });
        dd.FastPrimitiveVertices = null;
      }
    }

    /// <summary>
    /// 3D variant: turns PointFloat3D points into PositionColored vertices with one colour on a
    /// DrawData3DDirectX strip. It does not consult m_bFastVerticesSupported. Null or empty input
    /// disposes ddRef and sets it to null.
    /// </summary>
    public override void MakeTriangleStripDrawData(ref DrawData ddRef, PointFloat3D[] verts, Int32 color) {
      if (verts == null || verts.Length < 1) {
        RenderingEngine.DrawData.DisposeAndNull(ref ddRef);
        return;
      }

      // A DrawData of any other kind, or null, is replaced with a new DrawData3DDirectX typed as a
      // 3D triangle strip.
      DrawData3DDirectX dd = ddRef as DrawData3DDirectX;
      if (dd == null) {
        dd = new DrawData3DDirectX(this);
        dd.Type = DrawDataType3D.TriangleStripPrimitives;
        ddRef = dd;
      }

      int len = verts.Length;
      PositionColored[] aVerts = new PositionColored[len];

      // The threshold here is 100000 points rather than the 1000 used by the 2D makers. Below it a
      // plain loop runs, and above it Parallel.For fills separate indices.
      if (len < 100000) {
        for (int i = 0; i < len; i++) {
          aVerts[i].X = verts[i].X;
          aVerts[i].Y = verts[i].Y;
          aVerts[i].Z = verts[i].Z;
          aVerts[i].Color = color;
        }
      } else {
        Parallel.For(0, len, SM.DefaultParallelOptions, i => {
          aVerts[i].X = verts[i].X;
          aVerts[i].Y = verts[i].Y;
          aVerts[i].Z = verts[i].Z;
          aVerts[i].Color = color;
        });
      }

      // The new array always replaces any previous vertex data on dd.
      dd.PrimitiveVertices = aVerts;
    }

    #endregion Members, DrawData makers
  }
}
