/*
 * Hit-tests geometry against a pointer position and against picking rays, reports texture and
 * device validity, and lazily creates and schedules shader effects for the DirectX 11 engine. The
 * 2D tests read screen-space vertex buffers in float, int or double form, plus a list of screen
 * offsets at which the geometry is repeated. The 3D tests walk triangle lists, triangle strips or
 * camera-facing point quads and track the nearest intersection. In most tests an else-if chain
 * picks the first non-null vertex source in a fixed order, so a geometry that carries several
 * buffers is tested against only that one. Ray distances are measured either from the ray origin
 * or, for collision data and node chains, from the camera position after the hit is moved by the
 * current view matrix. ScheduleDraw tests the flags in a fixed order, creates each effect only
 * while its field is null, and adds it to the shared effect list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.IO;
using SharpDX.DXGI;

using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;


namespace ElvaRo.DirectX
{
  internal partial class DirectX11Engine : RenderingEngineBase, ILanneRenEngine
  {
    #region Collision detection


    /// <summary>
    /// Checks if given 2D point is within the line geometry.
    /// </summary>
    /// <param name="tile">Geometry from which point is searched from</param>
    public override bool IsPointInsideGeometry(
      GeometryBase tile,
      float mouse_inputX, 
      float mouse_inputY)
    {
      // A NaN X coordinate returns false before any geometry is examined. The Y coordinate is
      // passed on unchecked.
      if (float.IsNaN(mouse_inputX) == true)
      {
        return false;
      }

      // Any geometry that is not a GeometryDX11, including null, fails the cast and falls through
      // to false.
      GeometryDX11 geom = tile as GeometryDX11;
      if (geom != null)
      {
        switch (geom.m_topology)
        {
          case PrimitiveTopology.LineList:
            // The buffers are tried in the order float, int, double. The first non-null one
            // decides the result even when it does not hit, because the later buffers sit in else
            // branches.
            if(geom.m_specializedVertexBufferX != null)
            {
              // The final argument is true for LineList and false for LineStrip, which lets the
              // shared line test tell the two topologies apart.
              return IsPointInLineGeometry(geom.m_specializedVertexBufferX, geom.m_screenPositionOffSetUsed, mouse_inputX, mouse_inputY, true);
            }
            else if(geom.m_specializedVertexBufferXInt != null)
            {
              return IsPointInLineGeometry(geom.m_specializedVertexBufferXInt, geom.m_screenPositionOffSetUsed, mouse_inputX, mouse_inputY, true);
            }
            else if(geom.m_specializedVertexBufferXDouble != null)
            {
              return IsPointInLineGeometry(geom.m_specializedVertexBufferXDouble, geom.m_screenPositionOffSetUsed, mouse_inputX, mouse_inputY, true);
            }

            break;
          // For adjacency lines, only the int and double buffers are tested against the drawn
          // width. A float buffer returns false outright.
          case PrimitiveTopology.LineListWithAdjacency:
            if (geom.m_specializedVertexBufferX != null)
            {
              return false;
            }
            else if (geom.m_specializedVertexBufferXInt != null)
            {
              // Half the line width is passed as the allowed distance from the centre line. For
              // example, m_fLineWidth 6 allows points up to 3 on either side.
              return IsPointInThickLineGeometry(geom.m_specializedVertexBufferXInt, geom.m_screenPositionOffSetUsed, mouse_inputX, mouse_inputY, geom.m_fLineWidth / 2f);
            }
            else if (geom.m_specializedVertexBufferXDouble != null)
            {
              return IsPointInThickLineGeometry(geom.m_specializedVertexBufferXDouble, geom.m_screenPositionOffSetUsed, mouse_inputX, mouse_inputY, geom.m_fLineWidth / 2f);
            }

            break;
          case PrimitiveTopology.LineStrip:
            if(geom.m_specializedVertexBufferX != null)
            {
              return IsPointInLineGeometry(geom.m_specializedVertexBufferX, geom.m_screenPositionOffSetUsed, mouse_inputX, mouse_inputY, false);
            }
            else if(geom.m_specializedVertexBufferXInt != null)
            {
              return IsPointInLineGeometry(geom.m_specializedVertexBufferXInt, geom.m_screenPositionOffSetUsed, mouse_inputX, mouse_inputY, false);
            }

            break;

          case PrimitiveTopology.TriangleList:
            // At least three vertices are required, since fewer cannot form a triangle. A buffer
            // with fewer than three vertices falls through to the next buffer type.
            if (geom.m_specializedVertexBufferX != null && geom.m_specializedVertexBufferX.Length >= 3)
            {
              // A miss here breaks out of the switch to the final false rather than trying the int
              // or double buffers.
              if (IsPointInBarlike(mouse_inputX, mouse_inputY, 1, geom.m_specializedVertexBufferX, geom.m_screenPositionOffSetUsed))
              {
                return true;
              }
            }
            else if (geom.m_specializedVertexBufferXInt != null && geom.m_specializedVertexBufferXInt.Length >= 3)
            {
              if (IsPointInBarlike(mouse_inputX, mouse_inputY, 1, geom.m_specializedVertexBufferXInt, geom.m_screenPositionOffSetUsed))
              {
                return true;
              }
            }
            else if (geom.m_specializedVertexBufferXDouble != null && geom.m_specializedVertexBufferXDouble.Length >= 3)
            {
              if (IsPointInBarlike(mouse_inputX, mouse_inputY, 1, geom.m_specializedVertexBufferXDouble, geom.m_screenPositionOffSetUsed))
              {
                return true;
              }
            }
            break;

          case PrimitiveTopology.TriangleStrip:
            // Triangle strips are never hit in this 2D test.
            return false;
        }
      }

      return false;
    }


    public override bool IsPointInsideRay(
      GeometryBase geomInput,
      float mouse_inputX, 
      float mouse_inputY, 
      Ray rayIn, 
      Vector3[] vertexArrayIN, 
      Vector3[] vertexArrayOUT,
      out float pfDistanceOUT,
      out Vector3 out_hitPoint,
      bool bFindNearest)
    {
      // The MaxValue sentinel means no hit yet. The final return compares against it, so it must
      // stay the starting value.
      pfDistanceOUT = float.MaxValue;

      GeometryDX11 tile = geomInput as GeometryDX11;
      // The hit point starts as NaN on every axis, so callers can tell that no intersection was
      // found when the method returns false.
      out_hitPoint = new Vector3(float.NaN, float.NaN, float.NaN);
      if (tile == null)
      {
        return false;
      }

      float pfDistance = 0;
      Vector3[] vertexArray = null;
      Vector3 nearestPoint = new Vector3(float.NaN, float.NaN, float.NaN);

      // Caller-supplied positions take priority over the geometry's own buffers, with the IN array
      // checked before the OUT array.
      if (vertexArrayIN != null)
      {
        vertexArray = vertexArrayIN;
      }
      else if (vertexArrayOUT != null)
      {
        vertexArray = vertexArrayOUT;
      }

      int iVertexCount = 0;
      // With an index buffer the loop count is the number of indices, not vertices. Each index
      // then selects a vertex from whichever position source was chosen.
      if (tile.m_index != null)
      {
        iVertexCount = tile.m_index.Length;
      }
      else if (vertexArray != null)
      {
        iVertexCount = vertexArray.Length;
      }
      else if (tile.m_specializedVertexBufferNormal != null)
      {
        iVertexCount = tile.m_specializedVertexBufferNormal.Length;
      }
      else if (tile.m_specializedVertexBufferPoint != null)
      {
        iVertexCount = tile.m_specializedVertexBufferPoint.Length;
      }
      else if (tile.m_specializedVertexBufferColor != null)
      {
        iVertexCount = tile.m_specializedVertexBufferColor.Length;
      }

      if (tile.m_topology == PrimitiveTopology.TriangleList)
      {
        // Comparing the uint counter with an int expression promotes both to long, so a count
        // below 3 gives a negative bound and the loop body never runs. With 9 indices, n takes the
        // values 0, 3 and 6, giving three triangles.
        for (uint n = 0; n < iVertexCount - 2; n += 3)
        {
          uint ix1 = n;
          uint ix2 = n + 1;
          uint ix3 = n + 2;

          if (tile.m_index != null)
          {
            ix1 = tile.m_index[n];
            ix2 = tile.m_index[n + 1];
            ix3 = tile.m_index[n + 2];
          }

          Vector3 v1 = new Vector3();
          Vector3 v2 = new Vector3();
          Vector3 v3 = new Vector3();

          // Position sources are tried in the order external array, normal buffer, point buffer,
          // colour buffer. If none is present, all three vertices stay at the origin.
          if (vertexArray != null)
          {
            v1 = vertexArray[ix1];
            v2 = vertexArray[ix2];
            v3 = vertexArray[ix3];
          }
          else if (tile.m_specializedVertexBufferNormal != null)
          {
            v1 = tile.m_specializedVertexBufferNormal[ix1].Position;
            v2 = tile.m_specializedVertexBufferNormal[ix2].Position;
            v3 = tile.m_specializedVertexBufferNormal[ix3].Position;
          }
          else if (tile.m_specializedVertexBufferPoint != null)
          {
            v1 = tile.m_specializedVertexBufferPoint[ix1].Position;
            v2 = tile.m_specializedVertexBufferPoint[ix2].Position;
            v3 = tile.m_specializedVertexBufferPoint[ix3].Position;
          }
          else if (tile.m_specializedVertexBufferColor != null)
          {
            // Only X, Y and Z are copied from the colour vertex position into a Vector3 for the
            // ray test.
            v1 = new Vector3(tile.m_specializedVertexBufferColor[ix1].Position.X, tile.m_specializedVertexBufferColor[ix1].Position.Y, tile.m_specializedVertexBufferColor[ix1].Position.Z);
            v2 = new Vector3(tile.m_specializedVertexBufferColor[ix2].Position.X, tile.m_specializedVertexBufferColor[ix2].Position.Y, tile.m_specializedVertexBufferColor[ix2].Position.Z);
            v3 = new Vector3(tile.m_specializedVertexBufferColor[ix3].Position.X, tile.m_specializedVertexBufferColor[ix3].Position.Y, tile.m_specializedVertexBufferColor[ix3].Position.Z);
          }

          // Intersects overwrites out_hitPoint on every call, whether or not it hits. That is why
          // the closest point is tracked separately in nearestPoint and written back at the end.
          if (rayIn.Intersects(ref v1, ref v2, ref v3, out out_hitPoint))
          {
            pfDistance = Vector3.Distance(rayIn.Position, out_hitPoint);
            if (pfDistance < pfDistanceOUT)
            {
              pfDistanceOUT = pfDistance;
              nearestPoint = out_hitPoint;
            }

            // With bFindNearest set, the first intersecting triangle ends the search, and the
            // distance and hit point are those of that triangle. Without it, every triangle is
            // examined and the smallest distance is kept.
            if (bFindNearest == true)
            {
              return true;
            }
          }
        }
      }
      else if (tile.m_topology == PrimitiveTopology.TriangleStrip)
      {
        // Without an index buffer, triangle n of the strip uses vertices (n+2, n, n+1). It starts
        // as (2, 0, 1), becomes (3, 1, 2) after the increments at the loop end, and so on.
        uint ixA = 2;
        uint ixB = 0;
        uint ixC = 1;

        for (int n = 0; n < iVertexCount - 2; n++)
        {
          if (tile.m_index != null)
          {
            // With an index buffer, the same three positions are read from the index array for
            // each n, so the increments below are skipped.
            ixA = tile.m_index[n + 2];
            ixB = tile.m_index[n];
            ixC = tile.m_index[n + 1];
          }

          Vector3 vA = new Vector3();
          Vector3 vB = new Vector3();
          Vector3 vC = new Vector3();

          if (vertexArray != null)
          {
            vA = vertexArray[ixA];
            vB = vertexArray[ixB];
            vC = vertexArray[ixC];
          }
          else if (tile.m_specializedVertexBufferNormal != null)
          {
            vA = tile.m_specializedVertexBufferNormal[ixA].Position;
            vB = tile.m_specializedVertexBufferNormal[ixB].Position;
            vC = tile.m_specializedVertexBufferNormal[ixC].Position;
          }
          else if (tile.m_specializedVertexBufferPoint != null)
          {
            vA = tile.m_specializedVertexBufferPoint[ixA].Position;
            vB = tile.m_specializedVertexBufferPoint[ixB].Position;
            vC = tile.m_specializedVertexBufferPoint[ixC].Position;
          }
          else if (tile.m_specializedVertexBufferColor != null)
          {
            vA = new Vector3(tile.m_specializedVertexBufferColor[ixA].Position.X, tile.m_specializedVertexBufferColor[ixA].Position.Y, tile.m_specializedVertexBufferColor[ixA].Position.Z);
            vB = new Vector3(tile.m_specializedVertexBufferColor[ixB].Position.X, tile.m_specializedVertexBufferColor[ixB].Position.Y, tile.m_specializedVertexBufferColor[ixB].Position.Z);
            vC = new Vector3(tile.m_specializedVertexBufferColor[ixC].Position.X, tile.m_specializedVertexBufferColor[ixC].Position.Y, tile.m_specializedVertexBufferColor[ixC].Position.Z);
          }

          if (rayIn.Intersects(ref vA, ref vB, ref vC, out out_hitPoint))
          {
            pfDistance = Vector3.Distance(rayIn.Position, out_hitPoint);
            if (pfDistance < pfDistanceOUT)
            {
              pfDistanceOUT = pfDistance;
              nearestPoint = out_hitPoint;
            }

            if (bFindNearest == true)
            {
              return true;
            }
          }

          if (tile.m_index == null)
          {
            ixA++;
            ixB++;
            ixC++;
          }
        }
      }
      else if (tile.m_topology == PrimitiveTopology.PointList)
      {
        // The view-projection matrix is transposed before use in the row-vector Vector4.Transform
        // below.
        Matrix matViewProj = m_matViewProjection;
        matViewProj.Transpose();

        // The count is taken straight from the point buffer, replacing the count chosen above.
        iVertexCount = tile.m_specializedVertexBufferPoint.Length;

        float fPointWidth = tile.m_fPointWidth;
        float fPointHeight = tile.m_fPointHeight;

        Matrix matRotation = Matrix.RotationZ(cfPI_Per2);

        // The point size in pixels is turned into a fraction of the back buffer. For example, a
        // width of 8 on an 800-pixel buffer gives 0.01.
        float fScaleX = 1f / m_iBackBufferW * fPointWidth;
        float fScaleY = 1f / m_iBackBufferH * fPointHeight;

        Vector3 vecUp = m_matProjectionCurrent.Up;
        // The quad is oriented to face back along the ray. Its side axis is the cross product of
        // that look direction with the projection matrix's Up vector.
        Vector3 vecLook = -rayIn.Direction;
        vecLook.Normalize();

        Vector3 vecSide;
        Vector3.Cross(ref vecLook, ref vecUp, out vecSide);
        vecSide.Normalize();

        Vector3 vecSide90;
        // Applying the same Z rotation three times in a row yields three more side directions,
        // which are used for the remaining corner offsets.
        Vector3.Transform(ref vecSide, ref matRotation, out vecSide90);
        Vector3 vecSide180;
        Vector3.Transform(ref vecSide90, ref matRotation, out vecSide180);
        Vector3 vecSide270;
        Vector3.Transform(ref vecSide180, ref matRotation, out vecSide270);

        for (int i = 0; i < iVertexCount; i++)
        {
          Vector3 vecCenter = new Vector3();
          if (tile.m_specializedVertexBufferPoint != null)
          {
            vecCenter = tile.m_specializedVertexBufferPoint[i].Position;
          }

          Vector4 vecCenter4 = new Vector4(vecCenter, 1f);
          Vector4 vecProjected;
          Vector4.Transform(ref vecCenter4, ref matViewProj, out vecProjected);

          // Scaling the offsets by the projected W grows them with depth. After the perspective
          // divide by W, the quad keeps roughly the same on-screen size whatever its distance.
          Vector3 vecOffset90 = vecSide90 * fScaleX * vecProjected.W;
          Vector3 vecOffset270 = vecSide270 * fScaleX * vecProjected.W;
          Vector3 vecOffset0 = vecSide * fScaleY * vecProjected.W;
          Vector3 vecOffset180 = vecSide180 * fScaleY * vecProjected.W;

          // Corners 1 and 2 lie on opposite sides of the centre. Corner 3 shares the first offset
          // with corner 1 and the second with corner 2, and the ray is tested against the triangle
          // (3, 1, 2).
          Vector3 vecCorner1 = vecOffset0 + vecOffset90 + vecCenter;
          Vector3 vecCorner2 = vecOffset180 + vecOffset270 + vecCenter;
          Vector3 vecCorner3 = vecOffset0 + vecOffset270 + vecCenter;

          if (rayIn.Intersects(ref vecCorner3, ref vecCorner1, ref vecCorner2, out out_hitPoint))
          {
            pfDistance = Vector3.Distance(rayIn.Position, out_hitPoint);
            if (pfDistance < pfDistanceOUT)
            {
              pfDistanceOUT = pfDistance;
              nearestPoint = out_hitPoint;
            }

            if (bFindNearest == true)
            {
              return true;
            }
          }
        }
      }

      // The nearest recorded hit is returned, not the last one Intersects wrote. It remains NaN
      // when nothing was hit.
      out_hitPoint = nearestPoint;
      return pfDistanceOUT < float.MaxValue;
    }

    /// <summary>
    /// Picks the vertex source first, then hands the search to the generic GetClosestPointIndex
    /// helper. Indexed geometry passes m_pickingIndex to the helper rather than m_index.
    /// </summary>
    public override void IsPointInsideRay_GetClosestPointIndex(GeometryBase geomInput, int mouse_inputX, int mouse_inputY, Ray rayIn, int tolerancePX, out float pfDistanceOUT,
      out int point_indexOUT, out int point_index2)
    {
      GeometryDX11 tile = geomInput as GeometryDX11;

      // These defaults of NaN distance and indices of -1 are what the caller receives whenever no
      // branch below applies.
      pfDistanceOUT = float.NaN;
      point_indexOUT = -1;
      point_index2 = -1;

      if (tile == null)
      {
        return;
      }

      // For indexed geometry, the normal, colour and normal-colour buffers are tried in that
      // order, and the topology is not checked.
      if (tile.m_index != null)
      {
        if (tile.m_specializedVertexBufferNormal != null)
        {
          GetClosestPointIndex<VertexPositionNormal>(tile.m_specializedVertexBufferNormal, tile.m_pickingIndex, rayIn, tolerancePX, out point_indexOUT, out point_index2, out pfDistanceOUT);
          return;
        }

        if (tile.m_specializedVertexBufferColor != null)
        {
          GetClosestPointIndex<VertexPositionColor>(tile.m_specializedVertexBufferColor, tile.m_pickingIndex, rayIn, tolerancePX, out point_indexOUT, out point_index2, out pfDistanceOUT);
          return;
        }

        if (tile.m_specializedVertexBufferNormalColor != null)
        {
          GetClosestPointIndex<VertexPositionNormalColor>(tile.m_specializedVertexBufferNormalColor, tile.m_pickingIndex, rayIn, tolerancePX, out point_indexOUT, out point_index2, out pfDistanceOUT);
          return;
        }
      }
      else if (tile.m_specializedVertexBufferNormal != null)
      {
        // Non-indexed geometry is searched only when its topology is TriangleList. For any other
        // topology the defaults are returned.
        if (tile.m_topology == PrimitiveTopology.TriangleList)
        {
          GetClosestPointIndex<VertexPositionNormal>(tile.m_specializedVertexBufferNormal, null, rayIn, tolerancePX, out point_indexOUT, out point_index2, out pfDistanceOUT);
          return;
        }
      }
      else if (tile.m_specializedVertexBufferNormalColor != null)
      {
        if (tile.m_topology == PrimitiveTopology.TriangleList)
        {
          GetClosestPointIndex<VertexPositionNormalColor>(tile.m_specializedVertexBufferNormalColor, null, rayIn, tolerancePX, out point_indexOUT, out point_index2, out pfDistanceOUT);
          return;
        }
      }
      else
      {
        // A geometry holding the int point buffer returns the defaults at once, before the colour
        // buffer is considered.
        if (tile.m_specializedVertexBufferXPointInt != null)
        {
          return;
        }

        if (tile.m_specializedVertexBufferColor != null && tile.m_topology == PrimitiveTopology.TriangleList)
        {
          GetClosestPointIndex<VertexPositionColor>(tile.m_specializedVertexBufferColor, null, rayIn, tolerancePX, out point_indexOUT, out point_index2, out pfDistanceOUT);
        }
      }
    }

    public override bool IsPointInsideTriangleGeometry(
      GeometryBase geomInput,
      float mouse_inputX,
      float mouse_inputY,
      float tolerance,
      out int triangleIndex)
    {
      // The triangle index starts at -1 and stays there on every false return.
      triangleIndex = -1;

      if (float.IsNaN(mouse_inputX) == true)
      {
        return false;
      }

      GeometryDX11 geom = geomInput as GeometryDX11;
      if (geom == null)
      {
        return false;
      }

      Vector3 vecA = Vector3.Zero;
      Vector3 vecB = Vector3.Zero;
      Vector3 vecC = Vector3.Zero;
      Vector3 vecMouse = new Vector3(mouse_inputX, mouse_inputY, 0f);

      // Each entry in the offset list shifts the whole geometry to another screen position, and
      // the geometry is hit-tested at each one in turn. A null or empty list is replaced by a
      // single default entry so the loop still runs once.
      PointFloat[] offsets = geom.m_screenPositionOffSetUsed;
      if (offsets == null || offsets.Length < 1)
      {
        offsets = new PointFloat[1];
      }

      for (int iOffset = 0; iOffset < offsets.Length; iOffset++)
      {
        float fOffsetX = offsets[iOffset].X;
        float fOffsetY = offsets[iOffset].Y;

        if (geom.m_topology == PrimitiveTopology.TriangleList)
        {
          bool bIndexed = false;
          int iIndexCount = 0;
          // An empty index array counts as non-indexed, so the vertices are read in sequence.
          if (geom.m_index != null && geom.m_index.Length != 0)
          {
            bIndexed = true;
            iIndexCount = geom.m_index.Length;
          }

          if (geom.m_specializedVertexBufferX != null && geom.m_specializedVertexBufferX.Length >= 3)
          {
            Vertex2D[] vertices = geom.m_specializedVertexBufferX;
            int iCount = vertices.Length;
            if (bIndexed)
            {
              iCount = iIndexCount;
            }

            // iLastStart is the last start position that still has three entries. With a count of
            // 7, triangles start at 0 and 3, and the loop stops at 6 because 6 exceeds 4.
            int iLastStart = iCount - 3;
            for (int i = 0; i < iCount; i += 3)
            {
              int i1 = i;
              int i2 = i1 + 1;
              int i3 = i1 + 2;

              if (iLastStart < i1)
              {
                break;
              }

              if (bIndexed)
              {
                i1 = (int)geom.m_index[i];
                i2 = (int)geom.m_index[i + 1];
                i3 = (int)geom.m_index[i + 2];
              }

              vecA.X = vertices[i1].X + fOffsetX;
              vecA.Y = vertices[i1].Y + fOffsetY;
              vecB.X = vertices[i2].X + fOffsetX;
              vecB.Y = vertices[i2].Y + fOffsetY;
              vecC.X = vertices[i3].X + fOffsetX;
              vecC.Y = vertices[i3].Y + fOffsetY;

              // These four checks reject the triangle when the point lies strictly left of, right
              // of, above or below all three corners. This avoids the full point-in-triangle test
              // for most triangles.
              if (mouse_inputX < vecA.X && mouse_inputX < vecB.X && mouse_inputX < vecC.X)
                continue;
              if (vecA.X < mouse_inputX && vecB.X < mouse_inputX && vecC.X < mouse_inputX)
                continue;
              if (mouse_inputY < vecA.Y && mouse_inputY < vecB.Y && mouse_inputY < vecC.Y)
                continue;
              if (vecA.Y < mouse_inputY && vecB.Y < mouse_inputY && vecC.Y < mouse_inputY)
                continue;

              // The tolerance is passed to the shared point-in-triangle test. The first triangle
              // hit at the first matching offset ends the search.
              if (RenderingEngineBase.IsPointInTriangle(vecA, vecB, vecC, vecMouse, tolerance))
              {
                // The reported index is the triangle's position in vertex or index order. For
                // example, i = 6 gives triangle 2, whatever offset produced the hit.
                triangleIndex = i / 3;
                return true;
              }
            }
          }
          else if (geom.m_specializedVertexBufferXInt != null && geom.m_specializedVertexBufferXInt.Length >= 3)
          {
            Vertex2DInt[] vertices = geom.m_specializedVertexBufferXInt;
            int iCount = vertices.Length;
            if (bIndexed)
            {
              iCount = iIndexCount;
            }

            // The int buffer uses the same triangle walk, the same offsets and the same
            // bounding-box rejection as the float buffer above.
            for (int i = 0; i < iCount; i += 3)
            {
              int i1 = i;
              int i2 = i + 1;
              int i3 = i + 2;

              if (bIndexed)
              {
                i1 = (int)geom.m_index[i];
                i2 = (int)geom.m_index[i + 1];
                i3 = (int)geom.m_index[i + 2];
              }

              vecA.X = vertices[i1].X + fOffsetX;
              vecA.Y = vertices[i1].Y + fOffsetY;
              vecB.X = vertices[i2].X + fOffsetX;
              vecB.Y = vertices[i2].Y + fOffsetY;
              vecC.X = vertices[i3].X + fOffsetX;
              vecC.Y = vertices[i3].Y + fOffsetY;

              if (mouse_inputX < vecA.X && mouse_inputX < vecB.X && mouse_inputX < vecC.X)
                continue;
              if (vecA.X < mouse_inputX && vecB.X < mouse_inputX && vecC.X < mouse_inputX)
                continue;
              if (mouse_inputY < vecA.Y && mouse_inputY < vecB.Y && mouse_inputY < vecC.Y)
                continue;
              if (vecA.Y < mouse_inputY && vecB.Y < mouse_inputY && vecC.Y < mouse_inputY)
                continue;

              if (RenderingEngineBase.IsPointInTriangle(vecA, vecB, vecC, vecMouse, tolerance))
              {
                triangleIndex = i / 3;
                return true;
              }
            }
          }
        }
      }

      return false;
    }

    public override bool IsPointInsideRay(
      GeometryCollisionData geomInput,
      float mouse_inputX,
      float mouse_inputY,
      Ray rayIn,
      Vector3[] vertexArrayIN,
      Vector3[] vertexArrayOUT,
      out float pfDistanceOUT,
      bool bFindNearest)
    {
      // This overload works on collision data rather than GPU buffers. Its distance is measured
      // from the camera position, not from the ray origin.
      pfDistanceOUT = float.MaxValue;

      GeometryCollisionData tile = geomInput;
      if (tile == null)
      {
        return false;
      }

      float pfDistance = 0;
      Vector3[] vertexArray = null;

      if (vertexArrayIN != null)
      {
        vertexArray = vertexArrayIN;
      }
      else if (vertexArrayOUT != null)
      {
        vertexArray = vertexArrayOUT;
      }
      else if(tile.m_vertexArrayForCollisionCheck != null)
      {
        // NOTE! Triangle strip rendering (column chart, surface and also point chart etc)
        // & log scale axis & smithchart and others that use transformed vertice arrays
        // -> Needs to use transformed points during Collision detection.
        //    This section is there for handling these cases.
        List<Vector3> transformedVectorArray = new List<Vector3>();
        // Each stored vertex is scaled per axis: negative components are multiplied by
        // ION_View_InverseSUC and the others by ION_View_InverseSUB. For example, with SUC.X = 0.5
        // and SUB.Y = 2, the position (-4, 3) becomes (-2, 6).
        foreach (GeometryCollisionData.SeriesVertex stTemp in tile.m_vertexArrayForCollisionCheck)
        {
          SharpDX.Vector3 pos1 = new SharpDX.Vector3(stTemp.m_pos.X, stTemp.m_pos.Y, stTemp.m_pos.Z);
          if (stTemp.m_pos.X < 0f)
          {
            pos1.X *= tile.ION_View_InverseSUC.X;
          }
          else
          {
            pos1.X *= tile.ION_View_InverseSUB.X;
          }
          if (stTemp.m_pos.Y < 0f)
          {
            pos1.Y *= tile.ION_View_InverseSUC.Y;
          }
          else
          {
            pos1.Y *= tile.ION_View_InverseSUB.Y;
          }
          if (stTemp.m_pos.Z < 0f)
          {
            pos1.Z *= tile.ION_View_InverseSUC.Z;
          }
          else
          {
            pos1.Z *= tile.ION_View_InverseSUB.Z;
          }

          transformedVectorArray.Add(pos1);
        }

        vertexArray = transformedVectorArray.ToArray();
      }

      // If no position array can be obtained, no triangle is tested and the method returns false.
      if (vertexArray != null)
      {
        int iVertexCount = 0;
        if (tile.m_index != null)
        {
          iVertexCount = tile.m_index.Length;
        }
        else
        {
          iVertexCount = vertexArray.Length;
        }

        // Triangles are read three indices at a time, or three vertices at a time without an index
        // buffer. A trailing incomplete triple is skipped.
        for (int n = 0; n < iVertexCount - 2; n += 3)
        {
          uint ix1 = (uint)n;
          uint ix2 = (uint)n + 1;
          uint ix3 = (uint)n + 2;

          if (tile.m_index != null)
          {
            ix1 = tile.m_index[n];
            ix2 = tile.m_index[n + 1];
            ix3 = tile.m_index[n + 2];
          }

          Vector3 nearestPoint;
          if (RenderingEngineBase.RayIntersectsTriangle(ref rayIn, ref vertexArray[ix1], ref vertexArray[ix2], ref vertexArray[ix3], out pfDistance, out nearestPoint))
          {
            Vector3 vectorT;
            Vector3.TransformCoordinate(ref nearestPoint, ref m_matViewCurrent, out vectorT);
            // The distance is computed only when the view-space hit has all three components
            // non-zero. Each such hit overwrites pfDistanceOUT, so without bFindNearest the value
            // comes from the last qualifying triangle in index order.
            if (vectorT.X != 0f && vectorT.Y != 0f && vectorT.Z != 0f)
            {
              pfDistanceOUT = (float)Math.Sqrt(Math.Pow(vectorT.X - m_vecCameraPosition.X, 2) + Math.Pow(vectorT.Y - m_vecCameraPosition.Y, 2) + Math.Pow(vectorT.Z - m_vecCameraPosition.Z, 2));
            }

            // The early return happens on any intersection, even one whose distance was not
            // recorded above.
            if (bFindNearest == true)
            {
              return true;
            }
          }
        }
      }

      return pfDistanceOUT < float.MaxValue;
    }

    public override bool IsPointInsideRayChain(
      GeometryNode nodeInput,
      float mouse_inputX,
      float mouse_inputY,
      Ray rayIn,
      out float pfDistanceOUT,
      out GeometryNode nodeHit)
    {
      pfDistanceOUT = float.MaxValue;
      nodeHit = null;

      // The first node's geometry is cast directly, so a geometry of another type throws here
      // instead of returning false. A null geometry on the first node returns false.
      GeometryDX11 tile = (GeometryDX11)nodeInput.Geometry;
      if (tile == null)
      {
        return false;
      }

      GeometryNode node = nodeInput;
      // iIndexOffset adds up the vertex or index counts of the nodes already walked. Vertex
      // numbers passed on are therefore global across the chain: after a first node of 30 indices,
      // the second node's vertex 4 is reported as 34.
      uint iIndexOffset = 0;

      while (node != null)
      {
        // Nodes without geometry are skipped without adding to the offset.
        tile = (GeometryDX11)node.Geometry;
        if (tile == null)
        {
          node = node.Next;
          continue;
        }

        int iVertexCount = 0;
        if (tile.m_index != null)
        {
          iVertexCount = tile.m_index.Length;
        }
        else if (tile.m_specializedVertexBufferNormal != null)
        {
          iVertexCount = tile.m_specializedVertexBufferNormal.Length;
        }
        else if (tile.m_specializedVertexBufferPoint != null)
        {
          iVertexCount = tile.m_specializedVertexBufferPoint.Length;
        }
        else if (tile.m_specializedVertexBufferColor != null)
        {
          iVertexCount = tile.m_specializedVertexBufferColor.Length;
        }

        // Only TriangleList nodes are tested, but the count of every node with geometry still adds
        // to the offset at the end of the loop.
        if (tile.m_topology == PrimitiveTopology.TriangleList)
        {
          Vector3 nearestPoint = new Vector3();
          // fDistance and fNearestDistance reset to MaxValue for each node, so the nearest hit is
          // tracked per node.
          float fDistance = float.MaxValue;
          float fNearestDistance = float.MaxValue;

          for (uint n = 0; n < iVertexCount - 2; n += 3)
          {
            uint ix1 = n;
            uint ix2 = n + 1;
            uint ix3 = n + 2;

            if (tile.m_index != null)
            {
              ix1 = tile.m_index[n];
              ix2 = tile.m_index[n + 1];
              ix3 = tile.m_index[n + 2];
            }

            Vector3 v1;
            Vector3 v2;
            Vector3 v3;

            if (tile.m_specializedVertexBufferNormal != null)
            {
              v1 = tile.m_specializedVertexBufferNormal[ix1].Position;
              v2 = tile.m_specializedVertexBufferNormal[ix2].Position;
              v3 = tile.m_specializedVertexBufferNormal[ix3].Position;
            }
            else if (tile.m_specializedVertexBufferPoint != null)
            {
              v1 = tile.m_specializedVertexBufferPoint[ix1].Position;
              v2 = tile.m_specializedVertexBufferPoint[ix2].Position;
              v3 = tile.m_specializedVertexBufferPoint[ix3].Position;
            }
            else if (tile.m_specializedVertexBufferColor != null)
            {
              v1 = new Vector3(tile.m_specializedVertexBufferColor[ix1].Position.X, tile.m_specializedVertexBufferColor[ix1].Position.Y, tile.m_specializedVertexBufferColor[ix1].Position.Z);
              v2 = new Vector3(tile.m_specializedVertexBufferColor[ix2].Position.X, tile.m_specializedVertexBufferColor[ix2].Position.Y, tile.m_specializedVertexBufferColor[ix2].Position.Z);
              v3 = new Vector3(tile.m_specializedVertexBufferColor[ix3].Position.X, tile.m_specializedVertexBufferColor[ix3].Position.Y, tile.m_specializedVertexBufferColor[ix3].Position.Z);
            }
            else
            {
              // With no position buffer, all three vertices are the origin, which forms a
              // degenerate triangle.
              v3 = new Vector3();
              v1 = v2 = v3;
            }

            // The helper receives fDistance and nodeHit by reference together with the chain-wide
            // vertex number. The loop then keeps the returned point whenever fDistance has dropped
            // below the node's nearest so far.
            Vector3 hitPoint = RenderingEngineBase.GetRayTriangleIntersection(nodeInput, ref rayIn, ref fDistance, ref nodeHit, iIndexOffset + ix1, ref v1, ref v2, ref v3);
            if (fDistance < fNearestDistance)
            {
              fNearestDistance = fDistance;
              nearestPoint = hitPoint;
            }
          }

          if (fNearestDistance < float.MaxValue)
          {
            Vector3 vectorT;
            Vector3.TransformCoordinate(ref nearestPoint, ref m_matViewCurrent, out vectorT);
            // The hit is moved into view space and its distance to m_vecCameraPosition is
            // computed. Math.Min keeps the smallest distance over all nodes, and a view-space
            // point exactly at the origin is ignored.
            if (vectorT.X != 0f || vectorT.Y != 0f || vectorT.Z != 0f)
            {
              pfDistanceOUT = Math.Min(pfDistanceOUT, (float)Math.Sqrt(Math.Pow(vectorT.X - m_vecCameraPosition.X, 2) + Math.Pow(vectorT.Y - m_vecCameraPosition.Y, 2) + Math.Pow(vectorT.Z - m_vecCameraPosition.Z, 2)));
            }
          }
        }

        iIndexOffset += (uint)iVertexCount;
        node = node.Next;
      }

      return pfDistanceOUT < float.MaxValue;
    }

    #endregion

    #region Device and texture state

    public override bool IsTextureInvalid(int textureIndex)
    {
      // Negative indices are treated as invalid without asking the texture manager.
      if (textureIndex < 0)
      {
        return true;
      }

      // The public check goes through two private overloads. It is invalid if the manager returns
      // nothing that casts to TextureDX11, if the wrapper holds no Texture2D, or if that Texture2D
      // is disposed.
      TextureDX11 texture = m_textureManager.GetTexture(textureIndex) as TextureDX11;
      return IsTextureInvalid(texture);
    }

    private bool IsTextureInvalid(TextureDX11 texture)
    {
      return texture == null || IsTextureInvalid(texture.m_texture);
    }

    private bool IsTextureInvalid(Texture2D texture)
    {
      return texture == null || texture.IsDisposed;
    }

    public override bool IsLegacyDevice()
    {
      return m_bLegacyDevice;
    }

    public override bool IsDeviceValid()
    {
      // The device counts as usable only when it exists, is not disposed and no restart of pass
      // settings is pending.
      return m_d3ddev != null && !m_d3ddev.IsDisposed && !m_bRestartPassSettings;
    }

    #endregion

    #region schedule draw

    public override object ScheduleDraw(EffectFlags effectFlags, params int[] flagIndexes)
    {
      int[] effectFlagsArray = GetEffectFlagsArray(effectFlags);

      // If indexes are supplied but their count does not match the flag array derived from
      // effectFlags, the derived array is used instead. Calling with no params gives an empty
      // array, which is replaced unless the derived array is also empty.
      if (flagIndexes != null && flagIndexes.Length != effectFlagsArray.Length)
      {
        flagIndexes = effectFlagsArray;
      }

      int[] iDefaultEffectFlags = DirectX11Effect_BasicEffect.DefaultEffectFlags;
      // Slot 3 of the default flag array is set to the current usage flag before it is handed to
      // the basic effect constructors.
      iDefaultEffectFlags[3] = m_effectFlagsUsage;

      // The Phong variant is served by the basic effect family.
      if(effectFlags == EffectFlags.BasicEffectPhong)
      {
        effectFlags = EffectFlags.BasicEffect;
      }

      // The families are tested in a fixed order: basic, 2D intensity, multi-colour line, blur,
      // then persistent intensity. When several bits are set, only the first matching family is
      // scheduled.
      if ((effectFlags & EffectFlags.BasicEffect) == EffectFlags.BasicEffect)
      {
        m_effectFlagsCurrent = EffectFlags.BasicEffect;

        // Basic shader
        if (this.m_effectBasic == null)
        {
          // Each effect is created only while its field is null. Every created effect is also
          // added to m_lstEffects, so the shared list holds each instance once.
          this.m_effectBasic = new DirectX11Effect_BasicEffect(this, effectFlags, iDefaultEffectFlags, false);
          this.m_lstEffects.Add(m_effectBasic);
        }

        // Basic shader for tile rendering
        if (this.m_effectBasicTileRender == null)
        {
          this.m_effectBasicTileRender = new DirectX11Effect_BasicEffect(this, effectFlags, iDefaultEffectFlags, true);
          this.m_effectBasicTileRender.m_sName = CommonStringResources.GetString(57024);
          this.m_lstEffects.Add(m_effectBasicTileRender);
        }

        // Both basic instances get their draw time updated and are scheduled, but only the
        // non-tile instance is returned.
        m_effectBasic.UpdateLastDrawTime();
        m_effectBasicTileRender.UpdateLastDrawTime();

        m_effectBasic.Schedule(flagIndexes);
        m_effectBasicTileRender.Schedule(flagIndexes);

        return m_effectBasic;
      }

      #region IntensityEffekt2D
      if ((effectFlags & EffectFlags.IntensityEffect2D) == EffectFlags.IntensityEffect2D)
      {
        m_effectFlagsCurrent = EffectFlags.IntensityEffect2D;

        // IntensityGraph shader
        if (this.m_effect2DIntensity != null)
        {
          this.m_effect2DIntensity.UpdateLastDrawTime();
          this.m_effect2DIntensity.Schedule(flagIndexes);

          return m_effect2DIntensity;
        }

        this.m_effect2DIntensity = new DirectX11Effect_IntensityEffect2D(this, effectFlags, flagIndexes);
        this.m_lstEffects.Add(m_effect2DIntensity);

        return m_effect2DIntensity;
      }
      #endregion
      #region MultiColorLineEffect
      if ((effectFlags & EffectFlags.MultiColorLineEffect) == EffectFlags.MultiColorLineEffect)
      {
        m_effectFlagsCurrent = EffectFlags.MultiColorLineEffect;

        // MultiColorLineEffect
        if (this.m_effectMultiColorLine != null)
        {
          this.m_effectMultiColorLine.UpdateLastDrawTime();
          this.m_effectMultiColorLine.Schedule(flagIndexes);

          return m_effectMultiColorLine;
        }

        this.m_effectMultiColorLine = new DirectX11Effect_MultiColorLineEffect(this, effectFlags, flagIndexes);
        this.m_lstEffects.Add(m_effectMultiColorLine);

        return m_effectMultiColorLine;
      }
      #endregion
      #region  Blur effect
      if ((effectFlags & EffectFlags.BlurEffect) == EffectFlags.BlurEffect)
      {
        m_effectFlagsCurrent = EffectFlags.BlurEffect;

        // Blur shader
        if (this.m_effectBlur == null)
        {
          // The boolean constructor argument is true for this blur instance and false for the
          // tile-render instance.
          this.m_effectBlur = new DirectX11Effect_BlurEffect(this, effectFlags, flagIndexes, true);
          this.m_lstEffects.Add(m_effectBlur);
        }

        // Blur shader for tile rendering
        if (this.m_effectBlurTileRender == null)
        {
          this.m_effectBlurTileRender = new DirectX11Effect_BlurEffect(this, effectFlags, flagIndexes, false);
          this.m_effectBlurTileRender.m_sName = CommonStringResources.GetString(57060);
          this.m_lstEffects.Add(m_effectBlurTileRender);
        }

        m_effectBlur.UpdateLastDrawTime();
        m_effectBlur.Schedule(flagIndexes);

        m_effectBlurTileRender.UpdateLastDrawTime();
        m_effectBlurTileRender.Schedule(flagIndexes);

        return m_effectBlur;
      }
      #endregion
      #region Persistent intensity
      if ((effectFlags & EffectFlags.PersistentIntensityEffect) == EffectFlags.PersistentIntensityEffect)
      {
        m_effectFlagsCurrent = EffectFlags.PersistentIntensityEffect;

        // Persistent intensity shader
        if (this.m_effectPersistentIntensity == null)
        {
          this.m_effectPersistentIntensity = new DirectX11Effect_PersistentIntensityEffect(this, effectFlags, true, flagIndexes);
          this.m_effectPersistentIntensity.m_sName = CommonStringResources.GetString(56982);
          this.m_lstEffects.Add(m_effectPersistentIntensity);
        }

        // Persistent intensity shader for tile rendering
        if (this.m_effectPersistentIntensityTileRender == null)
        {
          this.m_effectPersistentIntensityTileRender = new DirectX11Effect_PersistentIntensityEffect(this, effectFlags, false, flagIndexes);
          this.m_effectPersistentIntensityTileRender.m_sName = CommonStringResources.GetString(57014);
          this.m_lstEffects.Add(m_effectPersistentIntensityTileRender);
        }

        // Both persistent intensity instances are refreshed and scheduled, but here the
        // tile-render instance is the one returned.
        m_effectPersistentIntensity.UpdateLastDrawTime();
        m_effectPersistentIntensity.Schedule(flagIndexes);

        m_effectPersistentIntensityTileRender.UpdateLastDrawTime();
        m_effectPersistentIntensityTileRender.Schedule(flagIndexes);

        return m_effectPersistentIntensityTileRender;
      }
      #endregion

      // Null is returned when none of the five effect families is present in effectFlags.
      return null;
    }
    #endregion

  }
}
