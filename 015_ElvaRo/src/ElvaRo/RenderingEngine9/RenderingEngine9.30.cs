/*
 * Handles two jobs for the DirectX 9 renderer: ray picking against 3D draw data and grid surfaces,
 * and building, flipping or transforming vertex normals. Picking tests a ray against triangles
 * taken from vertex arrays, in consecutive triples or through 16- or 32-bit index arrays, and
 * keeps the nearest hit. The indexed normal averaging runs in two parallel passes. The first
 * splits the triangles into ranges, and each task adds face normals into its own buffer of
 * per-vertex sums. The second adds those buffers for each vertex and normalizes the result. Shared
 * instance state is limited to the device vertex buffer list, which is guarded by its own lock,
 * and the index buffer size limit.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using NVertex = SharpDX.Direct3D9.VertexElement;


using ElvaRo.RenderingEngine;
using ElvaRo.RenderingEngine.DX9;

namespace ElvaRo.RenderingEngine9
{
  /// <summary>
  /// RenderingEngine implementation for LanneRen using DirectX 9.
  /// </summary>
  internal partial class RenderingEngine9 : RenderingEngineBase
  {
    #region Public Methods

    /// <summary>
    /// Checks whether position is over a particular 3D shape.
    /// If found returns distance. If still remaining part of ray is within shape, returns distance 0.
    /// </summary>
    /// <param name="drawData">Shape's vertices and other draw data.</param>
    /// <param name="x">X coordinate, in range 0-1 in cartesian coordinate system.</param>
    /// <param name="y">Y coordinate, in range 0-1 in cartesian coordinate system.</param>
    /// <param name="distance">If found, distance between ray's origin and point where ray escapes the shape.</param>
    /// <returns>True if ray has crossed the shape.</returns>
    public override bool IsPositionOverDrawData(DrawData drawData, float x, float y, SharpDX.Ray pickRay,
      SharpDX.Vector3[] aV3NormalTextured, SharpDX.Vector3[] aV3NormalNonTextured, out float distance, out SharpDX.Vector3 intersectionPoint, bool returnFirst)
    {
      // The float.MaxValue start means any real hit is nearer, and the final return test depends
      // on this sentinel. If nothing is hit, intersectionPoint stays NaN in every component.
      distance = float.MaxValue;
      DrawData3DDirectX dd = drawData as DrawData3DDirectX;
      intersectionPoint = new SharpDX.Vector3(float.NaN, float.NaN, float.NaN);
      // Draw data of any other type, or null, cannot be picked here and returns false with the
      // sentinel outputs.
      if (dd == null)
        return false;
      float fDistance = 0;
      SharpDX.Vector3[] av3Vertices = null;
      // Only the first usable source is taken, in this order: the caller's textured positions, the
      // caller's non-textured positions, then positions copied from the draw data's textured
      // vertices or from PrimitiveVerticesWithNormals. The two caller arrays must also be
      // non-empty. If no source is found, no triangle is tested and the result is false.
      if ((aV3NormalTextured != null && aV3NormalTextured.Length > 0))
        av3Vertices = aV3NormalTextured;
      else if ((aV3NormalNonTextured != null && aV3NormalNonTextured.Length > 0))
        av3Vertices = aV3NormalNonTextured;
      else if (dd.PositionNormalTextured != null)
      {
        // Only positions are copied, because the ray test below needs plain Vector3 values.
        List<SharpDX.Vector3> lPositionNormalTextured = new List<SharpDX.Vector3>();

        foreach (PositionNormalTextured ch in dd.PositionNormalTextured)
          lPositionNormalTextured.Add(ch.Position);
        av3Vertices = lPositionNormalTextured.ToArray();
      }
      else if (dd.PrimitiveVerticesWithNormals != null)
      {
        List<SharpDX.Vector3> lPositions = new List<SharpDX.Vector3>();
        foreach (PositionNormalColored pnc in dd.PrimitiveVerticesWithNormals)
          lPositions.Add(pnc.Position);
        av3Vertices = lPositions.ToArray();
      }
      if (av3Vertices != null)
      {
        // Check if mouse ray is over any of the triangles.
        int iVertexCount;
        bool bIndexed = false;
        // Indices16 wins when both index arrays are set. The loop count then becomes the number of
        // indices, not the number of vertices.
        if (dd.Indices16 != null)
        {
          iVertexCount = dd.Indices16.Length;
          bIndexed = true;
        }
        else if (dd.Indices32 != null)
        {
          iVertexCount = dd.Indices32.Length;
          bIndexed = true;
        }
        else
          iVertexCount = av3Vertices.Length;
        // Each step handles one triangle. The bound of count minus 2 keeps iV + 2 in range, and
        // one or two leftover entries are ignored. With 7 indices, iV takes the values 0 and 3,
        // and index 6 is never read.
        for (int iV = 0; iV < iVertexCount - 2; iV += 3)
        {
          // Without indices, the triangle is the three consecutive vertices. The values are uint
          // so they share a type with the index arrays.
          uint i1 = (uint)iV;
          uint i2 = i1 + 1;
          uint i3 = i1 + 2;
          if (bIndexed)
          {
            if (dd.Indices16 != null)
            {
              i1 = dd.Indices16[iV];
              i2 = dd.Indices16[iV + 1];
              i3 = dd.Indices16[iV + 2];
            }
            else
            {
              i1 = dd.Indices32[iV];
              i2 = dd.Indices32[iV + 1];
              i3 = dd.Indices32[iV + 2];
            }
          }
          // intersectionPoint keeps the point of the nearest hit found so far.
          SharpDX.Vector3 v3Hit;
          // Indices must be valid positions in av3Vertices, or the array access throws.
          if (pickRay.Intersects(ref av3Vertices[i1], ref av3Vertices[i2], ref av3Vertices[i3], out v3Hit))
          {
            // The distance is measured from the ray origin to the hit point. The nearest hit is
            // kept in both distance and intersectionPoint.
            fDistance = SharpDX.Vector3.Distance(pickRay.Position, v3Hit);
            if (fDistance < distance)
            {
              distance = fDistance;
              intersectionPoint = v3Hit;
            }
            // With returnFirst set, the method stops at the first hit in index order, which need
            // not be the nearest.
            if (returnFirst)
              return true;
          }
        }
      }
      // True when any triangle was hit, because only a hit lowers distance below the sentinel.
      return distance < float.MaxValue;
    }

    /// <summary>
    /// Checks whether DrawData3D contains primitive vertices with normals.
    /// </summary>
    /// <param name="drawData"></param>
    /// <returns></returns>
    public override bool DrawData3DContainsPrimitiveVerticesWithNormals(DrawData drawData)
    {
      // Returns false for null or any other type, because the as cast yields null.
      return (drawData as DrawData3DDirectX) != null && ((drawData as DrawData3DDirectX).PrimitiveVerticesWithNormals != null);
    }

    public override bool IsDrawData3DIndexed(DrawData drawData)
    {
      DrawData3DDirectX d3d = drawData as DrawData3DDirectX;
      // Counts as indexed when either the 16-bit or the 32-bit index array is present.
      return d3d != null && (d3d.Indices16 != null || d3d.Indices32 != null);
    }

    public override RenderingDefinitions.DrawDataType3D Get3DDDType(object drawData)
    {
      if (drawData is DrawData3DDirectX)
        return (drawData as DrawData3DDirectX).Type;
      // Null or non-DirectX draw data is reported as LineListPrimitives by default.
      return RenderingDefinitions.DrawDataType3D.LineListPrimitives;
    }

    /// <summary>
    /// Gets x coordinate of first vertex in draw data.
    /// </summary>
    /// <param name="dd"></param>
    /// <param name="xCoord"></param>
    /// <returns></returns>
    public override bool GetFirstXCoord(DrawData dd, out float xCoord)
    {
      // float.MinValue is the not-found sentinel, and the return value compares against it.
      xCoord = float.MinValue;
      DrawDataDirectX ddx = dd as DrawDataDirectX;
      if (ddx == null)
        return false;

      // For dot, line list and line strip primitives, FastPrimitiveVertices is preferred. Empty or
      // null arrays fall through to PrimitiveVertices.
      if (ddx.Type == DrawDataType.Dots || ddx.Type == DrawDataType.LineListPrimitives
        || ddx.Type == DrawDataType.LineStripPrimitives)
      {
        if (ddx.FastPrimitiveVertices != null && ddx.FastPrimitiveVertices.Length > 0)
        {
          xCoord = ddx.FastPrimitiveVertices[0].X;
        }
        else if (ddx.PrimitiveVertices != null && ddx.PrimitiveVertices.Length > 0)
        {
          xCoord = ddx.PrimitiveVertices[0].X;
        }
      }
      else if (ddx.Type == DrawDataType.TriangleListPrimitives)
      {
        if (ddx.FastPrimitiveVertices != null && ddx.FastPrimitiveVertices.Length > 0)
        {
          xCoord = ddx.FastPrimitiveVertices[0].X;
        }
        else if (ddx.PrimitiveVertices != null && ddx.PrimitiveVertices.Length > 0)
        {
          xCoord = ddx.PrimitiveVertices[0].X;
        }
      }
      else if (ddx.Type == DrawDataType.LineStripDxLine)
      {
        // The DxLine types read only DxLineVertices.
        if (ddx.DxLineVertices != null && ddx.DxLineVertices.Length > 0)
          xCoord = ddx.DxLineVertices[0].X;
      }
      else if (ddx.Type == DrawDataType.LinesDxLine)
      {
        if (ddx.DxLineVertices != null && ddx.DxLineVertices.Length > 0)
          xCoord = ddx.DxLineVertices[0].X;
      }

      // False for unhandled types, for null or empty arrays, and also when the first X really is
      // float.MinValue.
      return xCoord > float.MinValue;
    }
    #endregion

    #region Private methods

    /// <summary>
    /// Check surface size according to GPU.
    /// </summary>
    /// <param name="gridSizeX"></param>
    /// <param name="gridSizeZ"></param>
    /// <returns></returns>
    internal bool CheckSurfaceSizeForGPU(int gridSizeX, int gridSizeZ)
    {
      // A grid of gridSizeX by gridSizeZ vertices has (X-1)(Z-1) cells, with two triangles and six
      // indices per cell. A 3 by 4 grid needs 2*2*3 = 12 triangles and 36 indices, so it fits only
      // if m_iIndexBufferMaxSize is at least 36.
      int iTriangles = 2 * (gridSizeX - 1) * (gridSizeZ - 1);
      int iElements = iTriangles * 3;
      return m_iIndexBufferMaxSize >= iElements;
    }

    internal void AddVertexBufferToList(VertexBufferExt vertexBuffer)
    {
      // The list is shared across threads, so every other access to it must take the same lock.
      lock (m_lockListDeviceVertexBuffers)
      {
        m_listDeviceVertexBuffers.Add(vertexBuffer);
      }

    }

    /// <summary>
    /// Calculates cross product normals for positioned data.
    /// </summary>
    /// <param name="vertices"></param>
    /// <param name="oppositeDirection"></param>
    internal static void CalculateNormalsForNonIndexedTriangleList(PositionNormalColored[] vertices, bool oppositeDirection)
    {
      int countAll = vertices.Length;
      // Vertices beyond the last full multiple of three get no normal.
      int countTriangles = countAll / 3;

      float fDirection = oppositeDirection ? -1 : 1;
      // Each iteration writes only its own three vertices, so iterations never overlap and no
      // locking is needed.
      System.Threading.Tasks.Parallel.For(0, countTriangles, SM.DefaultParallelOptions, iLoop =>
      {
        SharpDX.Vector3 pos0, pos1, pos2, u, v, normal;
        float fLength, fInvLength;

        int i = iLoop * 3;
        pos0 = vertices[i].Position;
        pos1 = vertices[i + 1].Position;
        pos2 = vertices[i + 2].Position;

        //---------------------------------
        // my crossproduct
        // 
        // u = pos1 - pos0
        u.X = pos1.X - pos0.X;
        u.Y = pos1.Y - pos0.Y;
        u.Z = pos1.Z - pos0.Z;

        // v = pos2 - pos0
        v.X = pos2.X - pos0.X;
        v.Y = pos2.Y - pos0.Y;
        v.Z = pos2.Z - pos0.Z;

        // n = u wergl v
        normal.X = u.Y * v.Z - u.Z * v.Y;
        normal.Y = u.Z * v.X - u.X * v.Z;
        normal.Z = u.X * v.Y - u.Y * v.X;

        // normalize
        fLength = (float)Math.Sqrt((normal.X * normal.X) + (normal.Y * normal.Y) + (normal.Z * normal.Z));
        // A degenerate triangle has a zero cross product and keeps the zero normal, since the else
        // branch multiplies by 1.
        if (fLength != 0)
        {
          // The face normal is negated unless oppositeDirection is set. For positions (0,0,0),
          // (1,0,0), (0,1,0), u×v = (0,0,1), so with oppositeDirection false the stored normal is
          // (0,0,-1).
          fInvLength = (-fDirection) / fLength;
          normal.X *= fInvLength;
          normal.Y *= fInvLength;
          normal.Z *= fInvLength;
        }
        else
        {
          fInvLength = 1;
          normal.X *= fInvLength;
          normal.Y *= fInvLength;
          normal.Z *= fInvLength;
        }
        // Flat shading: all three vertices of the triangle receive the same face normal.
        vertices[i].Normal.X = vertices[i + 1].Normal.X = vertices[i + 2].Normal.X = normal.X;
        vertices[i].Normal.Y = vertices[i + 1].Normal.Y = vertices[i + 2].Normal.Y = normal.Y;
        vertices[i].Normal.Z = vertices[i + 1].Normal.Z = vertices[i + 2].Normal.Z = normal.Z;
      }
      );
    }

    /// <summary>
    /// Calculates cross product normals for positioned data.
    /// </summary>
    /// <param name="vertices"></param>
    /// <param name="oppositeDirection"></param>
    internal static void CalculateNormalsForNonIndexedTriangleList(PositionNormalValue[] vertices, bool oppositeDirection)
    {
      // Same per-triangle flat normals for PositionNormalValue vertices, with the same sign rule.
      int countAll = vertices.Length;
      int countTriangles = countAll / 3;

      float fDirection = oppositeDirection ? -1 : 1;
      System.Threading.Tasks.Parallel.For(0, countTriangles, SM.DefaultParallelOptions, iLoop =>
      {
        {
          SharpDX.Vector3 pos0, pos1, pos2, u, v, normal;
          float fLength, fInvLength;

          int i = iLoop * 3;
          pos0 = vertices[i].Position;
          pos1 = vertices[i + 1].Position;
          pos2 = vertices[i + 2].Position;

          //---------------------------------
          // my crossproduct
          // 
          // u = pos1 - pos0
          u.X = pos1.X - pos0.X;
          u.Y = pos1.Y - pos0.Y;
          u.Z = pos1.Z - pos0.Z;

          // v = pos2 - pos0
          v.X = pos2.X - pos0.X;
          v.Y = pos2.Y - pos0.Y;
          v.Z = pos2.Z - pos0.Z;

          // n = u wergl v
          normal.X = u.Y * v.Z - u.Z * v.Y;
          normal.Y = u.Z * v.X - u.X * v.Z;
          normal.Z = u.X * v.Y - u.Y * v.X;

          // normalize
          fLength = (float)Math.Sqrt((normal.X * normal.X) + (normal.Y * normal.Y) + (normal.Z * normal.Z));
          if (fLength != 0)
          {
            fInvLength = (-fDirection) / fLength;
            normal.X *= fInvLength;
            normal.Y *= fInvLength;
            normal.Z *= fInvLength;
          }
          else
          {
            fInvLength = 1;
            normal.X *= fInvLength;
            normal.Y *= fInvLength;
            normal.Z *= fInvLength;
          }
          vertices[i].Normal.X = vertices[i + 1].Normal.X = vertices[i + 2].Normal.X = normal.X;
          vertices[i].Normal.Y = vertices[i + 1].Normal.Y = vertices[i + 2].Normal.Y = normal.Y;
          vertices[i].Normal.Z = vertices[i + 1].Normal.Z = vertices[i + 2].Normal.Z = normal.Z;
        }
      }
      );
    }

    /// <summary>
    /// Reverses every normal in place, so calling it twice restores the original normals.
    /// </summary>
    internal static void FlipNormals(PositionNormalColored[] vertices)
    {
      int countAll = vertices.Length;
      for (int i = 0; i < countAll; i++)
      {
        vertices[i].Normal *= -1;
      }
    }

    internal static void FlipNormals(PositionNormalTextured[] vertices)
    {
      int countAll = vertices.Length;
      for (int i = 0; i < countAll; i++)
      {
        vertices[i].Normal *= -1;
      }
    }

    /// <summary>
    /// Transforms the draw data's vertices in place. Positions get rotation and translation, and
    /// normals get rotation only.
    /// </summary>
    private void ApplyTransform(ref DrawData3DDirectX dd, ref SharpDX.Matrix mR, ref SharpDX.Matrix mT)
    {
      // Nothing to do when neither vertex array is present.
      if (dd == null || (dd.PrimitiveVertices == null && dd.PrimitiveVerticesWithNormals == null))
        return;
      // SharpDX multiplies row vectors, so Multiply(mR, mT) applies the rotation first and then
      // the translation.
      SharpDX.Matrix m = SharpDX.Matrix.Multiply(mR, mT);
      // When both arrays are set, only PrimitiveVertices is transformed.
      if (dd.PrimitiveVertices != null)
      {
        for (int i = 0; i < dd.PrimitiveVertices.Length; i++)
        {
          SharpDX.Vector3 pos = dd.PrimitiveVertices[i].Position;
          // Transform returns a Vector4, and the cast keeps x, y and z without dividing by w.
          dd.PrimitiveVertices[i].Position = (SharpDX.Vector3)SharpDX.Vector3.Transform(pos, m);
        }
      }
      else if (dd.PrimitiveVerticesWithNormals != null)
      {
        for (int i = 0; i < dd.PrimitiveVerticesWithNormals.Length; i++)
        {

          SharpDX.Vector3 pos = dd.PrimitiveVerticesWithNormals[i].Position;
          dd.PrimitiveVerticesWithNormals[i].Position = (SharpDX.Vector3)SharpDX.Vector3.Transform(pos, m);

          // Rotate normal.
          SharpDX.Mathematics.Interop.RawVector4 v4 = (SharpDX.Mathematics.Interop.RawVector4)SharpDX.Vector3.Transform(dd.PrimitiveVerticesWithNormals[i].Normal, mR);
          dd.PrimitiveVerticesWithNormals[i].Normal = SharpDX.Vector3.Normalize(new SharpDX.Vector3(v4.X, v4.Y, v4.Z));
        }
      }
    }

    // Converts indices from 16 bit to 32 bit unsigned values.
    internal static uint[] ConvertIndices16To32(ushort[] indices)
    {
      // Each ushort value from 0 to 65535 widens to uint without loss, and the order is kept.
      int countIndices = indices.Length;
      uint[] result = new uint[countIndices];
      for (int i = 0; i < countIndices; i++)
      {
        result[i] = indices[i];
      }
      return result;
    }

    static void QuitPoolThread(Object o)
    {
      // Blocks until every event in the array is signaled. The argument must be a ManualResetEvent
      // array.
      ManualResetEvent[] doneEvents = o as ManualResetEvent[];
      WaitHandle[] wh = (WaitHandle[])doneEvents;
      WaitHandle.WaitAll(wh);
    }

    /// <summary>
    /// Parameters for one averaging task. Its normals array covers every vertex, so tasks add into
    /// separate buffers and need no locks.
    /// </summary>
    struct ThreadParamsAvgNormalsForIndexedTriangleListTextured
    {
      public PositionNormalTextured[] verts;
      public uint[] indices;
      /// <summary>
      /// startIndex and countToProcess are positions in the index array, that is triangles times
      /// three.
      /// </summary>
      public int startIndex;
      public int countToProcess;
      public SharpDX.Vector3[] normals;
      public bool oppositeDirection;
    }

    /// <summary>
    /// Calculates avg normals for indexed primitive. Useful for example when only positions are rotated.
    /// </summary>
    /// <param name="vertices"></param>
    /// <param name="indices"></param>
    /// <param name="oppositeDirection"></param>
    internal static void CalculateAvgNormalsForIndexedTriangleList(PositionNormalTextured[] vertices, uint[] indices, bool oppositeDirection)
    {
      int countVertices = vertices.Length;
      int countIndices = indices.Length;
      // Pass one: each task adds face normals for its triangle range into its own buffer. Pass
      // two: each vertex's buffers are added up and normalized.
      int max_triangles = countIndices / 3;

      float fDirection = oppositeDirection ? -1 : 1;
      // The triangle count is split across m_iCoreCount. Each part's triangle count is turned into
      // an index count below.
      ArrayProcessThreadInfo[] aInfos = DivideArrayForThreads(countIndices / 3, m_iCoreCount);
      int countTasks = aInfos.Length;
      ThreadParamsAvgNormalsForIndexedTriangleListTextured[] aThreadParams =
          new ThreadParamsAvgNormalsForIndexedTriangleListTextured[countTasks];

      // The ranges are laid end to end from the first part's start. If the parts held 3, 3 and 4
      // triangles from 0, the index ranges would be [0,9), [9,18) and [18,30).
      int iIndex = aInfos[0].StartIndex;
      for (int i = 0; i < countTasks; i++)
      {
        ThreadParamsAvgNormalsForIndexedTriangleListTextured tp = new ThreadParamsAvgNormalsForIndexedTriangleListTextured();
        tp.verts = vertices;
        tp.indices = indices;
        tp.startIndex = iIndex;
        tp.countToProcess = aInfos[i].Count * 3;
        tp.oppositeDirection = oppositeDirection;
        // Memory use is countTasks times countVertices vectors for the partial sums.
        tp.normals = new SharpDX.Vector3[countVertices];
        aThreadParams[i] = tp;
        iIndex += tp.countToProcess;
      }

      // This pass runs with default parallel options rather than SM.DefaultParallelOptions.
      System.Threading.Tasks.Parallel.For(0, countTasks, i =>
      {
        ThreadProcAvgNormalsForIndexedTriangleListPositionNormalTextured(aThreadParams[i]);
      }
      );

      // Parallel.For returns only after every task has finished, so all partial buffers are
      // complete before this sum starts.
      System.Threading.Tasks.Parallel.For(0, countVertices, SM.DefaultParallelOptions, i =>
      {
        float fLength, fInvLength;
        SharpDX.Vector3 normal;

        normal.X = 0;
        normal.Y = 0;
        normal.Z = 0;

        for (int iT = 0; iT < countTasks; iT++)
        {
          normal.X += aThreadParams[iT].normals[i].X;
          normal.Y += aThreadParams[iT].normals[i].Y;
          normal.Z += aThreadParams[iT].normals[i].Z;
        }
        fLength = (float)Math.Sqrt((normal.X * normal.X) + (normal.Y * normal.Y) + (normal.Z * normal.Z));
        // normalize
        if (fLength != 0)
        {
          // fDirection is applied only here. A vertex whose sum is zero, for example one no
          // triangle uses, keeps its existing normal.
          fInvLength = fDirection / fLength;
          vertices[i].Normal.X = fInvLength * normal.X;
          vertices[i].Normal.Y = fInvLength * normal.Y;
          vertices[i].Normal.Z = fInvLength * normal.Z;
        }
      }
      );
    }

    /// <summary>
    /// Adds the face normal of each triangle in [startIndex, startIndex + countToProcess) to its
    /// three vertices in tp.normals.
    /// </summary>
    static void ThreadProcAvgNormalsForIndexedTriangleListPositionNormalTextured(ThreadParamsAvgNormalsForIndexedTriangleListTextured tp)
    {
      int start = tp.startIndex;
      int stop = start + tp.countToProcess;

      SharpDX.Vector3 va, vb, cross, ab, ac;
      float fLength, fInvLength;

      int iIndices = tp.indices.Length;
      int max_triangles = iIndices / 3;
      uint[] indices = tp.indices;
      uint index0, index1, index2;
      float fDir = tp.oppositeDirection ? -1 : 1;
      PositionNormalTextured[] verts = tp.verts;
      int vertexCount = verts.Length;
      SharpDX.Vector3[] normals = tp.normals;

      for (int i = start; i < stop; i += 3)
      {
        index0 = indices[i];
        index1 = indices[i + 1];
        index2 = indices[i + 2];

        //	Calculate normal of this triangle.
        vb = verts[(int)index1].Position;
        va = verts[(int)index0].Position;
        ab.X = vb.X - va.X;
        ab.Y = vb.Y - va.Y;
        ab.Z = vb.Z - va.Z;

        vb = verts[(int)index2].Position;
        ac.X = vb.X - va.X;
        ac.Y = vb.Y - va.Y;
        ac.Z = vb.Z - va.Z;

        // If either edge's Y difference is negative infinity, the triangle contributes nothing to
        // its vertices.
        if (ab.Y == float.NegativeInfinity || ac.Y == float.NegativeInfinity)
        {
          continue;
        }

        // cross product
        cross.X = ab.Y * ac.Z - ab.Z * ac.Y;
        cross.Y = ab.Z * ac.X - ab.X * ac.Z;
        cross.Z = ab.X * ac.Y - ab.Y * ac.X;

        // normalize manually
        fLength = cross.X * cross.X + cross.Y * cross.Y + cross.Z * cross.Z;
        if (fLength != 0.0)
        {
          fInvLength = -1f / fLength;
          cross.X *= fInvLength;
          cross.Y *= fInvLength;
          cross.Z *= fInvLength;
        }
        // Save this normal for each vertex of this triangle.
        normals[index0].X += cross.X;
        normals[index0].Y += cross.Y;
        normals[index0].Z += cross.Z;

        normals[index1].X += cross.X;
        normals[index1].Y += cross.Y;
        normals[index1].Z += cross.Z;

        normals[index2].X += cross.X;
        normals[index2].Y += cross.Y;
        normals[index2].Z += cross.Z;
      }
    }

    /// <summary>
    /// Same two-pass averaging for PositionNormalColored vertices, using that type's parameter
    /// struct and range procedure.
    /// </summary>
    internal static void CalculateAvgNormalsForIndexedTriangleList(PositionNormalColored[] vertices, uint[] indices, bool oppositeDirection)
    {
      int countVertices = vertices.Length;
      int countIndices = indices.Length;
      int max_triangles = countIndices / 3;

      float fDirection = oppositeDirection ? -1 : 1;
      ArrayProcessThreadInfo[] aInfos = DivideArrayForThreads(countIndices / 3, m_iCoreCount);
      int countTasks = aInfos.Length;
      ThreadParamsAvgNormalsForIndexedTriangleList[] aThreadParams =
          new ThreadParamsAvgNormalsForIndexedTriangleList[countTasks];

      int iIndex = aInfos[0].StartIndex;
      for (int i = 0; i < countTasks; i++)
      {
        ThreadParamsAvgNormalsForIndexedTriangleList tp = new ThreadParamsAvgNormalsForIndexedTriangleList();
        tp.verts = vertices;
        tp.indices = indices;
        tp.startIndex = iIndex;
        tp.countToProcess = aInfos[i].Count * 3;
        tp.oppositeDirection = oppositeDirection;
        tp.normals = new SharpDX.Vector3[countVertices];
        aThreadParams[i] = tp;
        iIndex += tp.countToProcess;
      }
      System.Threading.Tasks.Parallel.For(0, countTasks, (System.Action<int>)(i =>
        {
          ThreadProcAvgNormalsForIndexedTriangleListPositionNormalColored(aThreadParams[i]);
        })
        );

      System.Threading.Tasks.Parallel.For(0, countVertices, SM.DefaultParallelOptions, i =>
      {
        SharpDX.Vector3 normal; normal.X = 0; normal.Y = 0; normal.Z = 0;
        float fLength, fInvLength;
        for (int iT = 0; iT < countTasks; iT++)
        {
          normal.X += aThreadParams[iT].normals[i].X;
          normal.Y += aThreadParams[iT].normals[i].Y;
          normal.Z += aThreadParams[iT].normals[i].Z;
        }
        fLength = (float)Math.Sqrt((normal.X * normal.X) + (normal.Y * normal.Y) + (normal.Z * normal.Z));
        // normalize
        if (fLength != 0)
        {
          fInvLength = fDirection / fLength;
          vertices[i].Normal.X = fInvLength * normal.X;
          vertices[i].Normal.Y = fInvLength * normal.Y;
          vertices[i].Normal.Z = fInvLength * normal.Z;
        }
      }
      );
    }

    /// <summary>
    /// Same two-pass averaging for PositionNormalValue vertices.
    /// </summary>
    internal static void CalculateAvgNormalsForIndexedTriangleList(PositionNormalValue[] vertices, uint[] indices, bool oppositeDirection)
    {
      int countVertices = vertices.Length;
      int countIndices = indices.Length;
      int max_triangles = countIndices / 3;

      float fDirection = oppositeDirection ? -1 : 1;
      ArrayProcessThreadInfo[] aInfos = DivideArrayForThreads(countIndices / 3, m_iCoreCount);
      int countTasks = aInfos.Length;
      ThreadParamsAvgNormalsValueForIndexedTriangleList[] aThreadParams =
          new ThreadParamsAvgNormalsValueForIndexedTriangleList[countTasks];

      int iIndex = aInfos[0].StartIndex;
      for (int i = 0; i < countTasks; i++)
      {
        ThreadParamsAvgNormalsValueForIndexedTriangleList tp = new ThreadParamsAvgNormalsValueForIndexedTriangleList();
        tp.verts = vertices;
        tp.indices = indices;
        tp.startIndex = iIndex;
        tp.countToProcess = aInfos[i].Count * 3;
        tp.oppositeDirection = oppositeDirection;
        tp.normals = new SharpDX.Vector3[countVertices];
        aThreadParams[i] = tp;
        iIndex += tp.countToProcess;
      }
      System.Threading.Tasks.Parallel.For(0, countTasks, (System.Action<int>)(i =>
      {
        ThreadProcAvgNormalsValueForIndexedTriangleListPositionNormalColored(aThreadParams[i]);
      })
        );

      System.Threading.Tasks.Parallel.For(0, countVertices, SM.DefaultParallelOptions, i =>
      {
        SharpDX.Vector3 normal; normal.X = 0; normal.Y = 0; normal.Z = 0;
        float fLength, fInvLength;
        for (int iT = 0; iT < countTasks; iT++)
        {
          normal.X += aThreadParams[iT].normals[i].X;
          normal.Y += aThreadParams[iT].normals[i].Y;
          normal.Z += aThreadParams[iT].normals[i].Z;
        }
        fLength = (float)Math.Sqrt((normal.X * normal.X) + (normal.Y * normal.Y) + (normal.Z * normal.Z));
        // normalize
        if (fLength != 0)
        {
          fInvLength = fDirection / fLength;
          vertices[i].Normal.X = fInvLength * normal.X;
          vertices[i].Normal.Y = fInvLength * normal.Y;
          vertices[i].Normal.Z = fInvLength * normal.Z;
        }
      }
      );
    }



    /// <summary>
    /// Range procedure for PositionNormalColored vertices. It matches the textured version step for
    /// step.
    /// </summary>
    static void ThreadProcAvgNormalsForIndexedTriangleListPositionNormalColored(ThreadParamsAvgNormalsForIndexedTriangleList tp)
    {
      int start = tp.startIndex;
      int stop = start + tp.countToProcess;

      SharpDX.Vector3 va, vb, cross, ab, ac;
      float fLength, fInvLength;

      int iIndices = tp.indices.Length;
      int max_triangles = iIndices / 3;
      uint[] indices = tp.indices;
      uint index0, index1, index2;
      float fDir = tp.oppositeDirection ? -1 : 1;
      PositionNormalColored[] verts = tp.verts;
      int vertexCount = verts.Length;
      SharpDX.Vector3[] normals = tp.normals;

      for (int i = start; i < stop; i += 3)
      {
        index0 = indices[i];
        index1 = indices[i + 1];
        index2 = indices[i + 2];

        //	Calculate normal of this triangle.
        vb = verts[(int)index1].Position;
        va = verts[(int)index0].Position;
        ab.X = vb.X - va.X;
        ab.Y = vb.Y - va.Y;
        ab.Z = vb.Z - va.Z;

        vb = verts[(int)index2].Position;
        ac.X = vb.X - va.X;
        ac.Y = vb.Y - va.Y;
        ac.Z = vb.Z - va.Z;

        if (ab.Y == float.NegativeInfinity || ac.Y == float.NegativeInfinity)
        {
          continue;
        }

        // cross product
        cross.X = ab.Y * ac.Z - ab.Z * ac.Y;
        cross.Y = ab.Z * ac.X - ab.X * ac.Z;
        cross.Z = ab.X * ac.Y - ab.Y * ac.X;

        // normalize manually
        fLength = cross.X * cross.X + cross.Y * cross.Y + cross.Z * cross.Z;
        if (fLength != 0.0)
        {
          fInvLength = -1f / fLength;
          cross.X *= fInvLength;
          cross.Y *= fInvLength;
          cross.Z *= fInvLength;
        }
        // Save this normal for each vertex of this triangle.
        normals[index0].X += cross.X;
        normals[index0].Y += cross.Y;
        normals[index0].Z += cross.Z;

        normals[index1].X += cross.X;
        normals[index1].Y += cross.Y;
        normals[index1].Z += cross.Z;

        normals[index2].X += cross.X;
        normals[index2].Y += cross.Y;
        normals[index2].Z += cross.Z;
      }
    }

    /// <summary>
    /// Range procedure for PositionNormalValue vertices. It matches the other range procedures step
    /// for step.
    /// </summary>
    static void ThreadProcAvgNormalsValueForIndexedTriangleListPositionNormalColored(ThreadParamsAvgNormalsValueForIndexedTriangleList tp)
    {
      int start = tp.startIndex;
      int stop = start + tp.countToProcess;

      SharpDX.Vector3 va, vb, cross, ab, ac;
      float fLength, fInvLength;

      int iIndices = tp.indices.Length;
      int max_triangles = iIndices / 3;
      uint[] indices = tp.indices;
      uint index0, index1, index2;
      float fDir = tp.oppositeDirection ? -1 : 1;
      PositionNormalValue[] verts = tp.verts;
      int vertexCount = verts.Length;
      SharpDX.Vector3[] normals = tp.normals;

      for (int i = start; i < stop; i += 3)
      {
        index0 = indices[i];
        index1 = indices[i + 1];
        index2 = indices[i + 2];

        //	Calculate normal of this triangle.
        vb = verts[(int)index1].Position;
        va = verts[(int)index0].Position;
        ab.X = vb.X - va.X;
        ab.Y = vb.Y - va.Y;
        ab.Z = vb.Z - va.Z;

        vb = verts[(int)index2].Position;
        ac.X = vb.X - va.X;
        ac.Y = vb.Y - va.Y;
        ac.Z = vb.Z - va.Z;

        if (ab.Y == float.NegativeInfinity || ac.Y == float.NegativeInfinity)
        {
          continue;
        }

        // cross product
        cross.X = ab.Y * ac.Z - ab.Z * ac.Y;
        cross.Y = ab.Z * ac.X - ab.X * ac.Z;
        cross.Z = ab.X * ac.Y - ab.Y * ac.X;

        // normalize manually
        fLength = cross.X * cross.X + cross.Y * cross.Y + cross.Z * cross.Z;
        if (fLength != 0.0)
        {
          fInvLength = -1f / fLength;
          cross.X *= fInvLength;
          cross.Y *= fInvLength;
          cross.Z *= fInvLength;
        }
        // Save this normal for each vertex of this triangle.
        normals[index0].X += cross.X;
        normals[index0].Y += cross.Y;
        normals[index0].Z += cross.Z;

        normals[index1].X += cross.X;
        normals[index1].Y += cross.Y;
        normals[index1].Z += cross.Z;

        normals[index2].X += cross.X;
        normals[index2].Y += cross.Y;
        normals[index2].Z += cross.Z;
      }
    }

    /// <summary>
    /// Finds the triangle nearest to the ray origin that the ray hits, and turns its position in
    /// the index or vertex list into a grid row and column.
    /// </summary>
    void DetectMouseHitCell(PositionNormalColored[] vertices, uint[] indices, SharpDX.Ray pickRay,
      int indicesPerRow, out int mouseHitCol, out int mouseHitRow, out float distance)
    {
      System.Threading.SpinLock spinLock;
      mouseHitCol = -1;
      mouseHitRow = -1;
      distance = float.MaxValue;

      int countVertices = vertices.Length;
      if (indices != null)
        countVertices = indices.Length;
      int currentCol = -1, currentRow = -1;
      var fMinDist = float.MaxValue; int iMinIndex = -1;
      // The lambdas capture this local, so every iteration shares one SpinLock instance instead of
      // a copy of the struct.
      spinLock = new System.Threading.SpinLock();

      if (indices != null)
      {
        // Each iteration tests one triangle. Only a hit takes the lock.
        System.Threading.Tasks.Parallel.For(0, countVertices / 3, SM.DefaultParallelOptions, (i) =>
        {
          int iZero = i * 3;
          SharpDX.Vector3 normalCoords;
          if (pickRay.Intersects(ref vertices[indices[iZero]].Position, ref vertices[indices[iZero + 1]].Position, ref vertices[indices[iZero + 2]].Position, out normalCoords))
          {
            var fTempDistance = SharpDX.Vector3.Distance(pickRay.Position, normalCoords);
            // The lock keeps fMinDist and iMinIndex in step, so no thread pairs one triangle's
            // distance with another triangle's index.
            bool lockTaken = false; spinLock.Enter(ref lockTaken);
            // When two hits are equally near, whichever iteration enters the lock first wins, so
            // the result can vary from run to run.
            if (fTempDistance < fMinDist)
            {
              fMinDist = fTempDistance; iMinIndex = iZero;
            }
            if (lockTaken)
              spinLock.Exit(false);
          }
        }
        );
      }
      else
      {
        System.Threading.Tasks.Parallel.For(0, countVertices / 3, SM.DefaultParallelOptions, (i) =>
        {
          int iZero = i * 3;
          SharpDX.Vector3 normalCoords;
          if (pickRay.Intersects(ref vertices[iZero].Position, ref vertices[iZero + 1].Position, ref vertices[iZero + 2].Position, out normalCoords))
          {
            var fTempDistance = SharpDX.Vector3.Distance(pickRay.Position, normalCoords);
            bool lockTaken = false; spinLock.Enter(ref lockTaken);
            if (fTempDistance < fMinDist)
            {
              fMinDist = fTempDistance;
              iMinIndex = iZero;
            }
            if (lockTaken)
              spinLock.Exit(false);
          }
        }
        );
      }

      if (0 <= iMinIndex)
      {
        // iMinIndex is the first index position of the hit triangle, and each cell takes six
        // positions. With indicesPerRow 60 and iMinIndex 75: row 1, remainder 15, column 2.
        currentRow = iMinIndex / indicesPerRow;
        int iExtra = iMinIndex - (currentRow * indicesPerRow);
        currentCol = iExtra / 6;
      }
      // With no hit, the distance is float.MaxValue and both row and column stay -1.
      distance = fMinDist;
      mouseHitCol = currentCol;
      mouseHitRow = currentRow;
    }

    /// <summary>
    /// Same nearest-hit cell search for textured vertices.
    /// </summary>
    void DetectMouseHitCell(PositionNormalTextured[] vertices, uint[] indices, SharpDX.Ray pickRay, int indicesPerRow,
      out int mouseHitCol, out int mouseHitRow, out float distance)
    {
      System.Threading.SpinLock spinLock;
      mouseHitCol = -1;
      mouseHitRow = -1;
      distance = float.MaxValue;

      int countVertices = vertices.Length;
      if (indices != null)
        countVertices = indices.Length;
      int currentCol = -1, currentRow = -1;

      var fMinDist = float.MaxValue; int iMinIndex = -1;
      spinLock = new System.Threading.SpinLock();
      if (indices != null)
      {
        System.Threading.Tasks.Parallel.For(0, countVertices / 3, SM.DefaultParallelOptions, (i) =>
        {
          int iZero = i * 3;
          SharpDX.Vector3 normalCoords;
          if (pickRay.Intersects(ref vertices[indices[iZero]].Position, ref vertices[indices[iZero + 1]].Position, ref vertices[indices[iZero + 2]].Position, out normalCoords))
          {
            var fTempDistance = SharpDX.Vector3.Distance(pickRay.Position, normalCoords);
            bool lockTaken = false; spinLock.Enter(ref lockTaken);
            if (fTempDistance < fMinDist)
            {
              fMinDist = fTempDistance; iMinIndex = iZero;
            }
            if (lockTaken)
              spinLock.Exit(false);

          }
        }
        );
      }
      else
      {
        System.Threading.Tasks.Parallel.For(0, countVertices / 3, SM.DefaultParallelOptions, (i) =>
        {
          int iZero = i * 3;
          SharpDX.Vector3 normalCoords;
          if (pickRay.Intersects(ref vertices[iZero].Position, ref vertices[iZero + 1].Position, ref vertices[iZero + 2].Position, out normalCoords))
          {
            var fTempDistance = SharpDX.Vector3.Distance(pickRay.Position, normalCoords);
            bool lockTaken = false; spinLock.Enter(ref lockTaken);
            if (fTempDistance < fMinDist)
            {
              fMinDist = fTempDistance; iMinIndex = iZero;
            }
            if (lockTaken)
              spinLock.Exit(false);
          }
        }
        );
      }
      if (0 <= iMinIndex)
      {
        currentRow = iMinIndex / indicesPerRow;
        int iExtra = iMinIndex - (currentRow * indicesPerRow);
        currentCol = iExtra / 6;
      }
      distance = fMinDist;
      mouseHitCol = currentCol;
      mouseHitRow = currentRow;
    }
    #endregion
  }
}
