/*
 * Builds vertex meshes for a SharpDX-based renderer from chart geometry: batched rectangles with
 * an optional gradient and inner border, a closed cylinder with rounded edges, per-point marker
 * shapes, a hexagon with an optional border ring, and polylines. Each builder fills a vertex array
 * and hands it to a gtaqf mesh together with a vertex count, a topology and a format tag from
 * gtaqf.okowx. Some arrays are rented through ceihz, which reports whether they came from the
 * shared ArrayPool. The methods that take a ref mesh reuse the caller's mesh when its type fits;
 * otherwise they put a new one in the ref slot, so callers must keep the updated reference. When a
 * builder ends with no vertices, a pooled array goes back to the pool before null is returned,
 * since no mesh then holds it.
 */
using SharpDX;
using System;
using System.Buffers;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX.Direct3D;
using PointColoringTarget = ElvaRo.WinForms.Charting.PointColoringTarget;

internal partial class gtaqm : RenderingEngineBase, gtast
{
    /// <summary>
    /// Fills one triangle-list mesh with every rectangle that has nonzero width and height, two
    /// triangles each. When borderWidth is positive it also adds four border bands inside each
    /// rectangle. Returns null when no rectangle qualifies.
    /// </summary>
    public override gtanv xwzha(
      RectangleRD[] rectangles,
      ColorRD color1,
      ColorRD color2,
      gtars gradient,
      float borderWidth,
      ColorRD borderColor)
    {
      int length = rectangles.Length;
      // Six vertices per rectangle, and a border adds four bands of two triangles, 24 more.
      // Example: 3 rectangles with a border need 3*6 + 3*24 = 90 slots. This is an upper bound
      // because skipped rectangles leave slots unused; index, not the capacity, is the real count.
      int vertexCapacity = length * 2 * 3;
      bool innerBorder = false;
      if (borderWidth > 0f)
      {
        innerBorder = true;
        vertexCapacity += length * 4 * 2 * 3;
      }
      bool poolUs;
      // Passing null means no existing mesh's array is reused. poolUs reports whether the array
      // came from the shared pool, which decides where it must be returned.
      gtanh[] meshVertices = this.ceihz((gtaqf) null, vertexCapacity, out poolUs);
      int firstColor = color1.ivhfw();
      int secondColor = color2.ivhfw();
      // With the default gradient both colors become the first one, so the fill is solid whichever
      // corner mapping is chosen below.
      if (gradient == default(gtars))
        secondColor = firstColor;
      // These defaults put the first color on top and the second at the bottom, and they also
      // apply to any gradient value not named below.
      int topLeftColor = firstColor;
      int bottomLeftColor = secondColor;
      int topRightColor = firstColor;
      int bottomRightColor = secondColor;
      // bouhn and bouho give top-to-bottom, bouhl reverses it, bouhk and bouhp give left-to-right,
      // and bouhm reverses that. The triangles interpolate between the corner colors.
      if (gradient == gtars.bouhn || gradient == gtars.bouho)
      {
        topLeftColor = firstColor;
        bottomLeftColor = secondColor;
        topRightColor = firstColor;
        bottomRightColor = secondColor;
      }
      else if (gradient == gtars.bouhl)
      {
        topLeftColor = secondColor;
        bottomLeftColor = firstColor;
        topRightColor = secondColor;
        bottomRightColor = firstColor;
      }
      else if (gradient == gtars.bouhk || gradient == gtars.bouhp)
      {
        topLeftColor = firstColor;
        bottomLeftColor = firstColor;
        topRightColor = secondColor;
        bottomRightColor = secondColor;
      }
      else if (gradient == gtars.bouhm)
      {
        topLeftColor = secondColor;
        bottomLeftColor = secondColor;
        topRightColor = firstColor;
        bottomRightColor = firstColor;
      }
      int index = 0;
      for (int i = 0; i < length; ++i)
      {
        // Zero-width or zero-height rectangles emit nothing and do not advance index. Negative
        // sizes are not filtered here.
        if (rectangles[i].Width != 0f && rectangles[i].Height != 0f)
        {
          // First triangle: top-left, top-right, bottom-left. The next triple is top-right,
          // bottom-right, bottom-left, sharing the diagonal so the pair covers the rectangle.
          meshVertices[index].dvaep = rectangles[i].X;
          meshVertices[index].dvaeq = rectangles[i].Y;
          meshVertices[index].dvaer = topLeftColor;
          ++index;
          meshVertices[index].dvaep = rectangles[i].X + rectangles[i].Width;
          meshVertices[index].dvaeq = rectangles[i].Y;
          meshVertices[index].dvaer = topRightColor;
          ++index;
          meshVertices[index].dvaep = rectangles[i].X;
          meshVertices[index].dvaeq = rectangles[i].Y + rectangles[i].Height;
          meshVertices[index].dvaer = bottomLeftColor;
          ++index;
          meshVertices[index].dvaep = rectangles[i].X + rectangles[i].Width;
          meshVertices[index].dvaeq = rectangles[i].Y;
          meshVertices[index].dvaer = topRightColor;
          ++index;
          meshVertices[index].dvaep = rectangles[i].X + rectangles[i].Width;
          meshVertices[index].dvaeq = rectangles[i].Y + rectangles[i].Height;
          meshVertices[index].dvaer = bottomRightColor;
          ++index;
          meshVertices[index].dvaep = rectangles[i].X;
          meshVertices[index].dvaeq = rectangles[i].Y + rectangles[i].Height;
          meshVertices[index].dvaer = bottomLeftColor;
          ++index;
          if (innerBorder)
          {
            // All 24 border vertices get the same color up front, and only their positions are
            // written below. This relies on the 24 slots reserved per rectangle in vertexCapacity.
            int borderArgb = borderColor.ivhfw();
            for (int j = 0; j < 24; ++j)
              meshVertices[index + j].dvaer = borderArgb;
            // Top band: full width, from Y to Y + borderWidth. The band lies inside the rectangle
            // and overdraws the fill emitted just before it.
            meshVertices[index].dvaep = rectangles[i].X;
            meshVertices[index].dvaeq = rectangles[i].Y;
            ++index;
            meshVertices[index].dvaep = rectangles[i].X + rectangles[i].Width;
            meshVertices[index].dvaeq = rectangles[i].Y;
            ++index;
            meshVertices[index].dvaep = rectangles[i].X;
            meshVertices[index].dvaeq = rectangles[i].Y + borderWidth;
            ++index;
            meshVertices[index].dvaep = rectangles[i].X + rectangles[i].Width;
            meshVertices[index].dvaeq = rectangles[i].Y;
            ++index;
            meshVertices[index].dvaep = rectangles[i].X + rectangles[i].Width;
            meshVertices[index].dvaeq = rectangles[i].Y + borderWidth;
            ++index;
            meshVertices[index].dvaep = rectangles[i].X;
            meshVertices[index].dvaeq = rectangles[i].Y + borderWidth;
            ++index;
            // Bottom band: full width, from Y + Height - borderWidth to Y + Height.
            meshVertices[index].dvaep = rectangles[i].X;
            meshVertices[index].dvaeq = rectangles[i].Y + rectangles[i].Height - borderWidth;
            ++index;
            meshVertices[index].dvaep = rectangles[i].X + rectangles[i].Width;
            meshVertices[index].dvaeq = rectangles[i].Y + rectangles[i].Height - borderWidth;
            ++index;
            meshVertices[index].dvaep = rectangles[i].X;
            meshVertices[index].dvaeq = rectangles[i].Y + rectangles[i].Height;
            ++index;
            meshVertices[index].dvaep = rectangles[i].X + rectangles[i].Width;
            meshVertices[index].dvaeq = rectangles[i].Y + rectangles[i].Height - borderWidth;
            ++index;
            meshVertices[index].dvaep = rectangles[i].X + rectangles[i].Width;
            meshVertices[index].dvaeq = rectangles[i].Y + rectangles[i].Height;
            ++index;
            meshVertices[index].dvaep = rectangles[i].X;
            meshVertices[index].dvaeq = rectangles[i].Y + rectangles[i].Height;
            ++index;
            // Left band: X to X + borderWidth, spanning only between the top and bottom bands so
            // the corners are not covered twice. Example: a 10x10 rectangle at the origin with
            // border 2 gives a left band from (0,2) to (2,8).
            meshVertices[index].dvaep = rectangles[i].X;
            meshVertices[index].dvaeq = rectangles[i].Y + borderWidth;
            ++index;
            meshVertices[index].dvaep = rectangles[i].X + borderWidth;
            meshVertices[index].dvaeq = rectangles[i].Y + borderWidth;
            ++index;
            meshVertices[index].dvaep = rectangles[i].X;
            meshVertices[index].dvaeq = rectangles[i].Y + rectangles[i].Height - borderWidth;
            ++index;
            meshVertices[index].dvaep = rectangles[i].X + borderWidth;
            meshVertices[index].dvaeq = rectangles[i].Y + borderWidth;
            ++index;
            meshVertices[index].dvaep = rectangles[i].X + borderWidth;
            meshVertices[index].dvaeq = rectangles[i].Y + rectangles[i].Height - borderWidth;
            ++index;
            meshVertices[index].dvaep = rectangles[i].X;
            meshVertices[index].dvaeq = rectangles[i].Y + rectangles[i].Height - borderWidth;
            ++index;
            // Right band: X + Width - borderWidth to X + Width, with the same vertical span as the
            // left band.
            meshVertices[index].dvaep = rectangles[i].X + rectangles[i].Width - borderWidth;
            meshVertices[index].dvaeq = rectangles[i].Y + borderWidth;
            ++index;
            meshVertices[index].dvaep = rectangles[i].X + rectangles[i].Width;
            meshVertices[index].dvaeq = rectangles[i].Y + borderWidth;
            ++index;
            meshVertices[index].dvaep = rectangles[i].X + rectangles[i].Width - borderWidth;
            meshVertices[index].dvaeq = rectangles[i].Y + rectangles[i].Height - borderWidth;
            ++index;
            meshVertices[index].dvaep = rectangles[i].X + rectangles[i].Width;
            meshVertices[index].dvaeq = rectangles[i].Y + borderWidth;
            ++index;
            meshVertices[index].dvaep = rectangles[i].X + rectangles[i].Width;
            meshVertices[index].dvaeq = rectangles[i].Y + rectangles[i].Height - borderWidth;
            ++index;
            meshVertices[index].dvaep = rectangles[i].X + rectangles[i].Width - borderWidth;
            meshVertices[index].dvaeq = rectangles[i].Y + rectangles[i].Height - borderWidth;
            ++index;
          }
        }
      }
      // The mesh gets the array, its pool flag and the actual vertex count index rather than
      // vertexCapacity, so unused tail slots are not drawn.
      if (0 < index)
      {
                gtaqf mesh = new gtaqf(this)
                {
                    apflr = PrimitiveTopology.TriangleList,
                    apfmm = meshVertices,
                    apfmg = index,
                    apfmi = poolUs,
                    apflo = index,
                    apflp = 12,
                    apfmj = gtaqf.okowx.yffdo
                };
                this.ceieh(mesh, false);
                return (gtanv) mesh;
      }
      // No mesh took the array, so a pooled array has to go back here or it would never return to
      // the pool.
      if (poolUs)
        ArrayPool<gtanh>.Shared.Return(meshVertices, false);
      return (gtanv) null;
    }

    /// <summary>
    /// Builds a closed cylinder around a vertical axis through center, with its bottom and top
    /// edges rounded by quarter-circle arcs. The result is a single-color triangle list of
    /// sectorCount wedges. The radius-and-height profile is built once in the XY plane and then
    /// rotated about Y to form each wedge.
    /// </summary>
    public override gtanv xwzhb(
      float radius,
      float height,
      float cornerRadius,
      int sectorCount,
      int cornerSegments,
      Vector3 center,
      ColorRD color)
    {
      int argb = color.ivhfw();
      // The corner radius is clamped to the cylinder radius and to half the height, so the arcs
      // never pass the axis or each other. Example: radius 5, height 4 and cornerRadius 3 give
      // cornerRadius 2, with both arc centers at center.Y.
      if (radius < cornerRadius)
        cornerRadius = radius;
      // At least one segment per arc keeps segmentAngle finite and the profile indexing below
      // valid.
      if (cornerSegments < 1)
        cornerSegments = 1;
      float bottom = center.Y - height / 2f;
      float top = center.Y + height / 2f;
      if ((top - bottom) / 2f < cornerRadius)
        cornerRadius = (top - bottom) / 2f;
      float lowerArcCenterY = bottom + cornerRadius;
      float upperArcCenterY = top - cornerRadius;
      float centerX = center.X;
      float centerZ = center.Z;
      // sectorAngle is a full turn divided among the sectors; segmentAngle is a quarter turn
      // divided among the segments of one arc.
      double sectorAngle = 6.283185307179586 / (double) sectorCount;
      double segmentAngle = 3.141592653589793 / (double) cornerSegments / 2.0;
      // Profile layout: index 0 is the bottom point on the axis, then cornerSegments + 1 points on
      // the lower arc, then cornerSegments + 1 on the upper arc, then the top point on the axis.
      // Example: cornerSegments 2 gives 1 + 3 + 3 + 1 = 8 points.
      Vector3[] profile = new Vector3[1 + (cornerSegments + 1) * 2 + 1];
      profile[0] = new Vector3(0f, bottom, 0f);
      profile[profile.Length - 1] = new Vector3(0f, top, 0f);
      int profileIndex = 1;
      // The lower arc starts at three quarters of a turn, the point straight below its center,
      // which is (radius - cornerRadius, bottom). It sweeps to the point level with its center, at
      // x = radius.
      double angle = 4.71238898038469;
      for (int k = 0; k < cornerSegments + 1; ++k)
      {
        // The last arc point is set to exactly angle 0 instead of the accumulated sum, so it lands
        // exactly at x = radius. Example with 2 segments: the angles are 3π/2, 7π/4, then 0.
        if (k == cornerSegments)
          angle = 0.0;
        float px = radius - cornerRadius + (float) (Math.Cos(angle) * cornerRadius);
        float py = lowerArcCenterY + (float) (Math.Sin(angle) * cornerRadius);
        profile[profileIndex].X = px;
        profile[profileIndex].Y = py;
        profile[profileIndex++].Z = 0f;
        angle += segmentAngle;
      }
      // The upper arc runs from angle 0 at (radius, upperArcCenterY) to PI_Per2Double, ending at
      // (radius - cornerRadius, top). Its last point is again set exactly rather than accumulated.
      angle = 0.0;
      for (int k = 0; k < cornerSegments + 1; ++k)
      {
        if (k == cornerSegments)
          angle = PI_Per2Double;
        float px = radius - cornerRadius + (float) (Math.Cos(angle) * cornerRadius);
        float py = upperArcCenterY + (float) (Math.Sin(angle) * cornerRadius);
        profile[profileIndex].X = px;
        profile[profileIndex].Y = py;
        profile[profileIndex++].Z = 0f;
        angle += segmentAngle;
      }
      // Only two rings are kept: currentRing holds the profile at the wedge's start angle and
      // nextRing at its end. They are swapped after each wedge, so every rotation is computed
      // once.
      double rotation = 0.0;
      Vector3[] nextRing = new Vector3[profile.Length];
      Vector3[] currentRing = new Vector3[profile.Length];
      SharpDX.Matrix transform = SharpDX.Matrix.RotationY((float) rotation);
      SharpDX.Vector3.TransformCoordinate(profile, ref transform, currentRing);
      // Per sector there are 3 vertices for the bottom cap triangle, 6 per lower-arc segment, 6
      // for the straight wall, 6 per upper-arc segment and 3 for the top cap, which gives 12 *
      // cornerSegments + 12. Example: 2 segments and 16 sectors give 16 * 36 = 576 vertices.
      gtamz[] vertices = new gtamz[sectorCount * (cornerSegments * 2 * 6 + 6 + 6)];
      int count = 0;
      for (int sector = 0; sector < sectorCount; ++sector)
      {
        transform = SharpDX.Matrix.RotationY((float) (rotation + sectorAngle));
        SharpDX.Vector3.TransformCoordinate(profile, ref transform, nextRing);
        // Bottom cap triangle: axis point 0 with profile point 1 on both rings. The rotation is
        // about the origin, so X and Z are shifted to the center after transforming, while Y
        // already includes center.Y from the profile.
        vertices[count].npjhv.X = currentRing[0].X + centerX;
        vertices[count].npjhv.Y = currentRing[0].Y;
        vertices[count].npjhv.Z = currentRing[0].Z + centerZ;
        vertices[count++].npjhx = argb;
        vertices[count].npjhv.X = nextRing[1].X + centerX;
        vertices[count].npjhv.Y = nextRing[1].Y;
        vertices[count].npjhv.Z = nextRing[1].Z + centerZ;
        vertices[count++].npjhx = argb;
        vertices[count].npjhv.X = currentRing[1].X + centerX;
        vertices[count].npjhv.Y = currentRing[1].Y;
        vertices[count].npjhv.Z = currentRing[1].Z + centerZ;
        vertices[count++].npjhx = argb;
        // Each pass adds two triangles forming the quad between profile points p and p + 1 on the
        // two rings. After the loop p equals cornerSegments.
        int p = 0;
        for (int k = 0; k < cornerSegments; ++k)
        {
          p = k + 1;
          vertices[count].npjhv.X = currentRing[p].X + centerX;
          vertices[count].npjhv.Y = currentRing[p].Y;
          vertices[count].npjhv.Z = currentRing[p].Z + centerZ;
          vertices[count++].npjhx = argb;
          vertices[count].npjhv.X = nextRing[p].X + centerX;
          vertices[count].npjhv.Y = nextRing[p].Y;
          vertices[count].npjhv.Z = nextRing[p].Z + centerZ;
          vertices[count++].npjhx = argb;
          vertices[count].npjhv.X = currentRing[p + 1].X + centerX;
          vertices[count].npjhv.Y = currentRing[p + 1].Y;
          vertices[count].npjhv.Z = currentRing[p + 1].Z + centerZ;
          vertices[count++].npjhx = argb;
          vertices[count].npjhv.X = currentRing[p + 1].X + centerX;
          vertices[count].npjhv.Y = currentRing[p + 1].Y;
          vertices[count].npjhv.Z = currentRing[p + 1].Z + centerZ;
          vertices[count++].npjhx = argb;
          vertices[count].npjhv.X = nextRing[p].X + centerX;
          vertices[count].npjhv.Y = nextRing[p].Y;
          vertices[count].npjhv.Z = nextRing[p].Z + centerZ;
          vertices[count++].npjhx = argb;
          vertices[count].npjhv.X = nextRing[p + 1].X + centerX;
          vertices[count].npjhv.Y = nextRing[p + 1].Y;
          vertices[count].npjhv.Z = nextRing[p + 1].Z + centerZ;
          vertices[count++].npjhx = argb;
        }
        // p is now cornerSegments + 1, the last lower-arc point, and this quad joins it to the
        // first upper-arc point as the straight wall. When cornerRadius was clamped to half the
        // height, both points coincide and the quad has zero area.
        ++p;
        vertices[count].npjhv.X = currentRing[p].X + centerX;
        vertices[count].npjhv.Y = currentRing[p].Y;
        vertices[count].npjhv.Z = currentRing[p].Z + centerZ;
        vertices[count++].npjhx = argb;
        vertices[count].npjhv.X = nextRing[p].X + centerX;
        vertices[count].npjhv.Y = nextRing[p].Y;
        vertices[count].npjhv.Z = nextRing[p].Z + centerZ;
        vertices[count++].npjhx = argb;
        vertices[count].npjhv.X = currentRing[p + 1].X + centerX;
        vertices[count].npjhv.Y = currentRing[p + 1].Y;
        vertices[count].npjhv.Z = currentRing[p + 1].Z + centerZ;
        vertices[count++].npjhx = argb;
        vertices[count].npjhv.X = currentRing[p + 1].X + centerX;
        vertices[count].npjhv.Y = currentRing[p + 1].Y;
        vertices[count].npjhv.Z = currentRing[p + 1].Z + centerZ;
        vertices[count++].npjhx = argb;
        vertices[count].npjhv.X = nextRing[p].X + centerX;
        vertices[count].npjhv.Y = nextRing[p].Y;
        vertices[count].npjhv.Z = nextRing[p].Z + centerZ;
        vertices[count++].npjhx = argb;
        vertices[count].npjhv.X = nextRing[p + 1].X + centerX;
        vertices[count].npjhv.Y = nextRing[p + 1].Y;
        vertices[count].npjhv.Z = nextRing[p + 1].Z + centerZ;
        vertices[count++].npjhx = argb;
        // Upper-arc quads, with p running from cornerSegments + 2 through 2 * cornerSegments + 1.
        for (int k = 0; k < cornerSegments; ++k)
        {
          ++p;
          vertices[count].npjhv.X = currentRing[p].X + centerX;
          vertices[count].npjhv.Y = currentRing[p].Y;
          vertices[count].npjhv.Z = currentRing[p].Z + centerZ;
          vertices[count++].npjhx = argb;
          vertices[count].npjhv.X = nextRing[p].X + centerX;
          vertices[count].npjhv.Y = nextRing[p].Y;
          vertices[count].npjhv.Z = nextRing[p].Z + centerZ;
          vertices[count++].npjhx = argb;
          vertices[count].npjhv.X = currentRing[p + 1].X + centerX;
          vertices[count].npjhv.Y = currentRing[p + 1].Y;
          vertices[count].npjhv.Z = currentRing[p + 1].Z + centerZ;
          vertices[count++].npjhx = argb;
          vertices[count].npjhv.X = currentRing[p + 1].X + centerX;
          vertices[count].npjhv.Y = currentRing[p + 1].Y;
          vertices[count].npjhv.Z = currentRing[p + 1].Z + centerZ;
          vertices[count++].npjhx = argb;
          vertices[count].npjhv.X = nextRing[p].X + centerX;
          vertices[count].npjhv.Y = nextRing[p].Y;
          vertices[count].npjhv.Z = nextRing[p].Z + centerZ;
          vertices[count++].npjhx = argb;
          vertices[count].npjhv.X = nextRing[p + 1].X + centerX;
          vertices[count].npjhv.Y = nextRing[p + 1].Y;
          vertices[count].npjhv.Z = nextRing[p + 1].Z + centerZ;
          vertices[count++].npjhx = argb;
        }
        // p becomes 2 * cornerSegments + 2, the last upper-arc point, and p + 1 is the top point
        // on the axis, which closes the top cap triangle.
        ++p;
        vertices[count].npjhv.X = currentRing[p + 1].X + centerX;
        vertices[count].npjhv.Y = currentRing[p + 1].Y;
        vertices[count].npjhv.Z = currentRing[p + 1].Z + centerZ;
        vertices[count++].npjhx = argb;
        vertices[count].npjhv.X = currentRing[p].X + centerX;
        vertices[count].npjhv.Y = currentRing[p].Y;
        vertices[count].npjhv.Z = currentRing[p].Z + centerZ;
        vertices[count++].npjhx = argb;
        vertices[count].npjhv.X = nextRing[p].X + centerX;
        vertices[count].npjhv.Y = nextRing[p].Y;
        vertices[count].npjhv.Z = nextRing[p].Z + centerZ;
        vertices[count++].npjhx = argb;
        // The ring just computed becomes the next wedge's start, so adjacent wedges share
        // identical edge coordinates.
        Vector3[] swap = currentRing;
        currentRing = nextRing;
        nextRing = swap;
        rotation += sectorAngle;
      }
            // Unlike the rectangle mesh, this array is allocated with new rather than rented, and
            // count equals its length.
            gtaqf mesh = new gtaqf(this)
            {
                apflr = PrimitiveTopology.TriangleList,
                apfmp = vertices,
                apflo = count,
                apflp = 28,
                apfmj = gtaqf.okowx.yffdr
            };
            this.ceihd<gtamz>(mesh.apfmp, true, mesh.apflr == PrimitiveTopology.TriangleList);
            return (gtanv) mesh;
    }

    /// <summary>
    /// Rebuilds meshObject to draw the same marker shape at every point. The marker's vertices are
    /// built once around the origin, and the points are stored on the mesh separately. Null or
    /// empty points hand meshObject to gtanv.cfdum instead of building anything.
    /// </summary>
    public override void xwzhc(
      ref gtanv meshObject,
      PointFloat[] points,
      gtatn style,
      bool allowPoints,
      bool forcePoints,
      int[] pointColors = null,
      PointColoringTarget coloringTarget = PointColoringTarget.Off)
    {
      // Point coloring is on only when a target is chosen and at least one color is supplied. It
      // selects the gtaqg mesh type, which carries the per-point colors.
      bool pointColoring = coloringTarget != default(PointColoringTarget) && pointColors != null && pointColors.Length != 0;
      if (points == null || points.Length < 1)
      {
        gtanv.cfdum(ref meshObject);
      }
      else
      {
        gtarw shape = style.wrnws;
        int textureId = style.wrnwt;
        bool shapeOption = style.wrnwu;
        float width = style.wrnwv;
        float height = style.wrnww;
        float angle = style.wrnxe;
        float borderWidth = style.wrnxc;
        int color1 = style.wrnwx;
        int color2 = style.wrnwy;
        int color3 = style.wrnwz;
        int textureColor = style.wrnxf;
        int borderColor = style.wrnxd;
        gtarv fillStyle = style.wrnxa;
        gtars gradient = style.wrnxb;
        float shapeParameter = style.wrnxg;
        gtaqf mesh = null;
        if (pointColoring)
        {
          gtaqg pointColorMesh = (gtaqg) null;
          // 66051 marks the color slot that per-point colors replace. Any slot already holding it
          // is first moved to 66050, so only the target slot carries the marker. Example: target
          // Color2 with color1 equal to 66051 leaves color1 as 66050 and color2 as 66051.
          int perPointColor = 66051;
          int replacementColor = 66050;
          if (coloringTarget != default(PointColoringTarget))
          {
            if (color1 == perPointColor)
              color1 = replacementColor;
            if (color2 == perPointColor)
              color2 = replacementColor;
            if (color3 == perPointColor)
              color3 = replacementColor;
            if (borderColor == perPointColor)
              borderColor = replacementColor;
            if (coloringTarget == PointColoringTarget.Color1)
              color1 = perPointColor;
            if (coloringTarget == PointColoringTarget.Color2)
              color2 = perPointColor;
            if (coloringTarget == PointColoringTarget.Color3)
              color3 = perPointColor;
            if (coloringTarget == PointColoringTarget.BorderColor)
              borderColor = perPointColor;
          }
          // A gtaqg is assignable to the gtaqf variable mesh. An existing gtaqg is reused after
          // nsotu; otherwise the old object is disposed and a new gtaqg is stored in meshObject.
          if (meshObject is gtaqg)
          {
            mesh = pointColorMesh = meshObject as gtaqg;
            pointColorMesh.nsotu();
          }
          else
          {
            if (meshObject != null)
              ((IDisposable) meshObject).Dispose();
            mesh = pointColorMesh = (gtaqg) (meshObject = (gtanv) new gtaqg(this));
          }
          pointColorMesh.cmgmq = pointColors;
        }
        else if (meshObject is gtaqf)
        {
          // Without point coloring, an existing gtaqf is reused after nsotu; any other non-null
          // object is disposed and replaced.
          mesh = meshObject as gtaqf;
          mesh.nsotu();
        }
        else
        {
          if (meshObject != null)
            ((IDisposable) meshObject).Dispose();
          mesh = (gtaqf) (meshObject = (gtanv) new gtaqf(this));
        }
        // The as-cast yields null when dujux returns something other than a gtaqr. The shape
        // builders receive the result either way.
        gtaqr texture = fcvvv.dujux(textureId) as gtaqr;
        // grtat builds its quad once through ceigf. The points array and its count are attached to
        // the mesh rather than expanded into vertices.
        if (shape == gtarw.grtat)
        {
          mesh.apflr = PrimitiveTopology.TriangleList;
          mesh.apfmk = this.ceigf(new PointFloat(0.0f, 0.0f), width, height, borderWidth, angle, textureColor);
          // The texture id is swapped only when it is non-negative and differs from the one held.
          // The old id goes to dujva and the new one to dujuw with 1, so reusing a mesh with the
          // same texture makes neither call.
          if (0 <= textureId && mesh.apfkh != textureId)
          {
            fcvvv.dujva(mesh.apfkh);
            mesh.apfkh = textureId;
            fcvvv.dujuw(textureId, 1);
          }
          mesh.apflo = mesh.apfmk.Length;
          mesh.apflp = 24;
          mesh.apfmj = gtaqf.okowx.yffdm;
          mesh.apfmt = points;
          mesh.wscag = true;
          mesh.apfng = points.Length;
          mesh.apfnh = 8;
        }
        else if ((borderWidth <= 0f && width <= 1f && height <= 1f && allowPoints) | forcePoints)
        {
          mesh.apflr = PrimitiveTopology.PointList;
          int length = points.Length;
          bool poolUs;
          gtanh[] pointVertices = this.ceihz(mesh, length, out poolUs);
          // Per-point colors go into the vertices only for the Color1 target and only with exactly
          // one color per point. Otherwise every vertex takes color1, which under point coloring
          // may now hold the marker value.
          bool useColors = coloringTarget == PointColoringTarget.Color1 && pointColors != null && pointColors.Length == length;
          for (int index = 0; index < length; ++index)
          {
            if (useColors)
              pointVertices[index].dvaer = pointColors[index];
            else
              pointVertices[index].dvaer = color1;
            pointVertices[index].dvaep = points[index].X;
            pointVertices[index].dvaeq = points[index].Y;
          }
          mesh.apfmm = pointVertices;
          mesh.apfmg = length;
          mesh.apflo = length;
          mesh.apflp = 12;
          mesh.apfmj = gtaqf.okowx.yffdo;
          mesh.wscaf = true;
        }
        else
        {
          PrimitiveTopology primitiveTopology = PrimitiveTopology.TriangleList;
          gtanh[] outlineVertices = (gtanh[]) null;
          gtanh[] shapeVertices = (gtanh[]) null;
          // The outline shapes are built at the outer size, the inner size grown by the border on
          // each side. Example: width 10 with border 2 gives an outline 14 wide.
          float outerHeight = height + 2f * borderWidth;
          float outerWidth = width + 2f * borderWidth;
          int outlineColor = borderColor;
          mesh.apflr = primitiveTopology;
          // A pooled array held from an earlier build is returned first, because the shape
          // builders produce a fresh array that replaces it.
          if (mesh.apfmm != null && mesh.apfmi)
          {
            ArrayPool<gtanh>.Shared.Return(mesh.apfmm, false);
            mesh.apfmm = (gtanh[]) null;
          }
          int vertexCount = 0;
          bool poolUs = false;
          // Each case sets shapeVertices and vertexCount, and poolUs where its builder reports
          // one. For grtam, grtao and grtan, a positive border also produces a separate outline
          // array; grtam and grtan also pass its contour texture coordinates on to the fill
          // builder.
          switch (shape)
          {
            case gtarw.grtam:
              if (borderWidth > 0f)
              {
                Vector2[] contourTexCoords;
                outlineVertices = this.ceigg(new PointFloat(0.0f, 0.0f), shape, texture, shapeOption, outerWidth, outerHeight, borderWidth, angle, out contourTexCoords, outlineColor);
                shapeVertices = this.ceigh(new PointFloat(0.0f, 0.0f), color1, color2, fillStyle, gradient, contourTexCoords, out vertexCount);
                break;
              }
              shapeVertices = this.ceigi(new PointFloat(0.0f, 0.0f), texture, shapeOption, width, height, borderWidth, angle, color1, color2, fillStyle, gradient, out vertexCount);
              break;
            case gtarw.grtao:
              if (borderWidth > 0f)
              {
                Vector2[] contourTexCoords;
                outlineVertices = this.ceigj(new PointFloat(0.0f, 0.0f), width, height, outerWidth, outerHeight, angle, borderColor, out contourTexCoords);
                shapeVertices = this.ceigk(new PointFloat(0.0f, 0.0f), texture, shapeOption, width, height, borderWidth, angle, color1, color2, fillStyle, out vertexCount, out poolUs);
                break;
              }
              shapeVertices = this.ceigk(new PointFloat(0.0f, 0.0f), texture, shapeOption, width, height, borderWidth, angle, color1, color2, fillStyle, out vertexCount, out poolUs);
              break;
            case gtarw.grtar:
              shapeVertices = this.ceigl(new PointFloat(0.0f, 0.0f), width, height, borderWidth, angle, color1, color2, borderColor, fillStyle, shapeParameter, out vertexCount, out poolUs);
              break;
            case gtarw.grtas:
              shapeVertices = this.ceigm(new PointFloat(0.0f, 0.0f), shape, shapeOption, width, height, borderWidth, outlineColor, angle, color1, color2, fillStyle, out vertexCount);
              break;
            case gtarw.grtan:
              if (borderWidth > 0f)
              {
                Vector2[] contourTexCoords;
                outlineVertices = this.ceign(new PointFloat(0.0f, 0.0f), shape, texture, shapeOption, outerWidth, outerHeight, borderWidth, angle, out contourTexCoords, borderColor);
                shapeVertices = this.ceigo(new PointFloat(0.0f, 0.0f), shape, texture, shapeOption, width, height, borderWidth, angle, contourTexCoords, color1, color2, fillStyle, gradient, out vertexCount);
                break;
              }
              shapeVertices = this.ceigp(new PointFloat(0.0f, 0.0f), shape, texture, shapeOption, width, height, borderWidth, angle, color1, color2, fillStyle, gradient, out vertexCount);
              break;
            case gtarw.grtap:
              // grtap and grtaq get a generic vertex set from hnqdc and copy its position and
              // color into a rented array of the same length.
              gtasy[] dataset1 = RenderingEngineBase.hnqdc(new PointFloat(0.0f, 0.0f), shape, width, height, borderWidth, angle, (gtaqv) color1, (gtaqv) color2, (gtaqv) color3, (gtaqv) borderColor, shapeParameter);
              int length1 = dataset1.Length;
              shapeVertices = this.ceihz((gtaqf) null, length1, out poolUs);
              vertexCount = length1;
              for (int index = 0; index < length1; ++index)
              {
                shapeVertices[index].dvaep = dataset1[index].howhn;
                shapeVertices[index].dvaeq = dataset1[index].howho;
                shapeVertices[index].dvaer = dataset1[index].howhp;
              }
              break;
            case gtarw.grtaq:
              gtasy[] dataset2 = RenderingEngineBase.hnqdc(new PointFloat(0.0f, 0.0f), shape, width, height, borderWidth, angle, (gtaqv) color1, (gtaqv) color2, (gtaqv) color3, (gtaqv) borderColor, shapeParameter);
              int length2 = dataset2.Length;
              shapeVertices = this.ceihz((gtaqf)null, length2, out poolUs);
              vertexCount = length2;
              for (int index = 0; index < length2; ++index)
              {
                shapeVertices[index].dvaep = dataset2[index].howhn;
                shapeVertices[index].dvaeq = dataset2[index].howho;
                shapeVertices[index].dvaer = dataset2[index].howhp;
              }
              break;
            case gtarw.grtaf:
              shapeVertices = this.ceiid(new PointFloat(0.0f, 0.0f), shape, width, height, angle, color1, out vertexCount, out poolUs);
              break;
            case gtarw.grtag:
              shapeVertices = this.ceiia(new PointFloat(0.0f, 0.0f), shape, width, height, angle, color1, out vertexCount, out poolUs);
              break;
            case gtarw.grtak:
              shapeVertices = this.ceiic(new PointFloat(0.0f, 0.0f), shape, width, height, angle, color1, out vertexCount, out poolUs);
              break;
            case gtarw.grtal:
              shapeVertices = this.ceiib(new PointFloat(0.0f, 0.0f), shape, width, height, angle, color1, out vertexCount, out poolUs);
              break;
            case gtarw.grtah:
              shapeVertices = this.ceiie(new PointFloat(0.0f, 0.0f), shape, width, height, angle, color1, out vertexCount, out poolUs);
              break;
            case gtarw.grtai:
              shapeVertices = this.ceiif(new PointFloat(0.0f, 0.0f), shape, width, height, angle, color1, out vertexCount, out poolUs);
              break;
            case gtarw.grtaj:
              shapeVertices = this.ceiig(new PointFloat(0.0f, 0.0f), shape, width, height, angle, color1, out vertexCount, out poolUs);
              break;
            case gtarw.grtau:
              uint[] indices;
              // grtau also yields an index list, which is stored on the mesh, and its vertex count
              // is the array length. A null result from ceidh gives a count of 0.
              shapeVertices = this.ceidh(new PointFloat(0.0f, 0.0f), width, height, angle, (ColorRD) color1, (ColorRD) color2, borderWidth, (ColorRD) borderColor, fillStyle, gradient, out indices);
              vertexCount = shapeVertices != null ? shapeVertices.Length : 0;
              mesh.apfmv = indices;
              break;
          }
          // The outline and the shape are merged into one array, outline first. The combined array
          // is read back through mesh.apfmm, so this relies on ceihz placing it on the mesh.
          // Example: 24 outline and 36 shape vertices give 60, with the shape starting at slot 24.
          if (outlineVertices != null)
          {
            bool combinedPooled;
            this.ceihz(mesh, vertexCount + outlineVertices.Length, out combinedPooled);
            outlineVertices.CopyTo(mesh.apfmm, 0);
            Array.Copy(shapeVertices, 0, mesh.apfmm, outlineVertices.Length, vertexCount);
            // Once copied, the shape array is no longer needed, so a pooled one goes back now and
            // poolUs switches to describe the combined array.
            if (poolUs)
              ArrayPool<gtanh>.Shared.Return(shapeVertices, false);
            poolUs = combinedPooled;
            vertexCount = outlineVertices.Length + vertexCount;
          }
          else
            mesh.apfmm = shapeVertices;
          // The final topology overrides the one set earlier. Shapes whose enum value is 6 or less
          // draw as lines, grtau draws as a triangle strip to match its index list, and the rest
          // draw as triangle lists.
          mesh.apflr = (uint) shape > 6U ? (shape == gtarw.grtau ? PrimitiveTopology.TriangleStrip : PrimitiveTopology.TriangleList) : PrimitiveTopology.LineList;
          mesh.apfmg = vertexCount;
          mesh.apfmi = poolUs;
          mesh.apflo = vertexCount;
          mesh.apflp = 12;
          mesh.apfmj = gtaqf.okowx.yffdo;
          int length3 = points.Length;
          if (0 < length3)
          {
            mesh.apfmt = points;
            mesh.wscag = true;
            mesh.apfng = length3;
            mesh.apfnh = 8;
          }
          else
          {
            mesh.apfmt = (PointFloat[]) null;
            mesh.apfng = 0;
          }
        }
        mesh.wscaf = true;
      }
    }

    /// <summary>
    /// Builds a flat hexagon around the origin as vertices plus strip indices. It has a fill of 7
    /// vertices and a border ring of 12, and either part can be absent. The finished vertices are
    /// then passed to hnqfm with position and angle.
    /// </summary>
    private gtanh[] ceidh(
      PointFloat position,
      float width,
      float height,
      float angle,
      ColorRD color1,
      ColorRD color2,
      float borderWidth,
      ColorRD borderColor,
      gtarv fillStyle,
      gtars gradient,
      out uint[] indices)
    {
      // Left and right vertices lie at half the width and the top and bottom edges at half the
      // height. The slanted edges meet those edges at a quarter of the width from the center.
      float halfWidth = width / 2f;
      float quarterWidth = width / 4f;
      float halfHeight = height / 2f;
      int centerColor = color1.Color;
      int secondColor = color2.Color;
      int lowerLeftColor = color2.Color;
      int lowerRightColor = lowerLeftColor;
      int upperRightColor = lowerLeftColor;
      int upperLeftColor = lowerLeftColor;
      int leftColor = 0;
      int spareColor1 = 0;
      int rightColor = 0;
      int spareColor2 = 0;
      // hnqfj may overwrite the color slots passed by ref from the fill style and gradient. Slots
      // it leaves unchanged keep their starting values: color2 for the four corners and 0 for the
      // others.
      ElvaRo.RenderingEngine.RenderingEngineBase.hnqfj(fillStyle, gradient, centerColor, secondColor, ref centerColor, ref leftColor, ref spareColor1, ref rightColor, ref spareColor2, ref lowerLeftColor, ref lowerRightColor, ref upperRightColor, ref upperLeftColor);
      // The fill is skipped only when both colors are 0. With no fill and no positive border, the
      // vertex array is empty and both outputs are null.
      bool hasFill = color1.Color != 0 || color2.Color != 0;
      gtanh[] vertices = new gtanh[(hasFill ? 7 : 0) + (0f < borderWidth ? 12 : 0)];
      if (vertices == null || vertices.Length == 0)
      {
        indices = (uint[]) null;
        return (gtanh[]) null;
      }
      // 13 indices for the fill, 14 for the border ring, and 2 more when both exist. Those after
      // the fill are left to hnqfl, which receives the next free slot indexCount.
      indices = new uint[(hasFill ? 13 : 0) + (hasFill && 0f < borderWidth ? 2 : 0) + (0f < borderWidth ? 14 : 0)];
      uint borderOffset = 0;
      int indexCount = 0;
      if (hasFill)
      {
        // Rim order is right, lower right, lower left, left, upper left, upper right, with the
        // center at index 0.
        vertices[0] = new gtanh(0.0f, 0.0f, centerColor);
        vertices[1] = new gtanh(halfWidth, 0.0f, rightColor);
        vertices[2] = new gtanh(quarterWidth, -halfHeight, lowerRightColor);
        vertices[3] = new gtanh(-quarterWidth, -halfHeight, lowerLeftColor);
        vertices[4] = new gtanh(-halfWidth, 0.0f, leftColor);
        vertices[5] = new gtanh(-quarterWidth, halfHeight, upperLeftColor);
        vertices[6] = new gtanh(quarterWidth, halfHeight, upperRightColor);
        // Border vertices follow the 7 fill vertices, or start at 0 when there is no fill.
        borderOffset = 7U;
        // Read as a strip, 0,1,2,0,3,0,4,…,6,0,1 yields the wedges 0-1-2, 0-2-3 and so on to
        // 0-6-1. The other triangles repeat a wedge or repeat the center, so they add no new area.
        // Ending on 1 closes the last wedge.
        indices[indexCount++] = 0U;
        indices[indexCount++] = 1U;
        indices[indexCount++] = 2U;
        indices[indexCount++] = 0U;
        indices[indexCount++] = 3U;
        indices[indexCount++] = 0U;
        indices[indexCount++] = 4U;
        indices[indexCount++] = 0U;
        indices[indexCount++] = 5U;
        indices[indexCount++] = 0U;
        indices[indexCount++] = 6U;
        indices[indexCount++] = 0U;
        indices[indexCount++] = 1U;
      }
      if (0f < borderWidth)
      {
        float quarterHeight = height / 4f;
        ElvaRo.RenderingDefinitions.PointFloat innerCorner;
        ElvaRo.RenderingDefinitions.PointFloat innerSide;
        // hnqfk returns innerSide on the X axis and innerCorner for one inner corner. The other
        // inner points are its mirror images by sign.
        ElvaRo.RenderingEngine.RenderingEngineBase.hnqfk(width, height, borderWidth, halfWidth, quarterWidth, halfHeight, quarterHeight, out innerCorner, out innerSide);
        int borderArgb = borderColor.Color;
        // The ring pairs inner and outer points around the hexagon: inner right, outer right,
        // outer lower right, inner lower right, and so on through the remaining sides.
        vertices[borderOffset] = new gtanh(innerSide.X, 0.0f, borderArgb);
        vertices[borderOffset + 1] = new gtanh(halfWidth, 0.0f, borderArgb);
        vertices[borderOffset + 2] = new gtanh(quarterWidth, -halfHeight, borderArgb);
        vertices[borderOffset + 3] = new gtanh(innerCorner.X, innerCorner.Y, borderArgb);
        vertices[borderOffset + 4] = new gtanh(-quarterWidth, -halfHeight, borderArgb);
        vertices[borderOffset + 5] = new gtanh(-innerCorner.X, innerCorner.Y, borderArgb);
        vertices[borderOffset + 6] = new gtanh(-halfWidth, 0.0f, borderArgb);
        vertices[borderOffset + 7] = new gtanh(-innerSide.X, 0.0f, borderArgb);
        vertices[borderOffset + 8] = new gtanh(-quarterWidth, halfHeight, borderArgb);
        vertices[borderOffset + 9] = new gtanh(-innerCorner.X, -innerCorner.Y, borderArgb);
        vertices[borderOffset + 10] = new gtanh(quarterWidth, halfHeight, borderArgb);
        vertices[borderOffset + 11] = new gtanh(innerCorner.X, -innerCorner.Y, borderArgb);
        ElvaRo.RenderingEngine.RenderingEngineBase.hnqfl(indices, borderOffset, indexCount);
      }
      // hnqfm receives fill and border together, and only after every vertex has been built around
      // the origin.
      ElvaRo.RenderingEngine.RenderingEngineBase.hnqfm<gtanh>(vertices, position, angle);
      return vertices;
    }

    /// <summary>
    /// Forwards the Color value of the ColorRD to the overload that takes a packed int color.
    /// </summary>
    public override void xwzhj(
      ref gtanv meshObject,
      PointFloat[] points,
      ColorRD color,
      bool closed)
    {
      this.xwzhj(ref meshObject, points, color.Color, closed);
    }

    /// <summary>
    /// Fills meshObject with a polyline from ceihi, using the given color array and closing the
    /// line when closed is true. Anything in meshObject that is not a gtaqf is replaced in the ref
    /// slot by a new triangle-list mesh.
    /// </summary>
    public override void xwzhj(
      ref gtanv meshObject,
      PointFloat[] points,
      ColorRD[] colors,
      bool closed)
    {
      gtaqf mesh = meshObject as gtaqf;
      if (mesh == null)
      {
        mesh = new gtaqf(this)
        {
          apflr = PrimitiveTopology.TriangleList
        };
        meshObject = (gtanv) mesh;
      }
      int vertexCount;
      bool pooled;
      // ceihi writes the vertices and reports their count and pool flag. Both are copied onto the
      // mesh, and the flag is what xwzhc checks before returning an old array to the pool.
      this.ceihi(mesh, points, colors, closed, out vertexCount, out pooled);
      mesh.apfmg = vertexCount;
      mesh.apfmi = pooled;
      mesh.apflo = vertexCount;
      mesh.apflp = 12;
      mesh.apfmj = gtaqf.okowx.yffdo;
      mesh.nsotu();
    }
}
