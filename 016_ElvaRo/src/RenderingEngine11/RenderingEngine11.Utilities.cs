/*
 * Provides Direct3D 11 helpers for the renderer: averaged vertex normals for grids and indexed
 * triangle lists, ray picking of grid cells, patterned hairline and legend draw data, back-buffer,
 * viewport and statistics access, a debug listing of live SharpDX objects, in-place 3D transforms
 * of draw data, and building or partly updating the polar intensity mesh. Vertex arrays passed in
 * are changed in place. Draw-data builders fill DrawData11 arrays, set count, stride and source,
 * and set dirty flags. Parallel work gives each task its own output, or guards a shared minimum
 * with a SpinLock, and merges the results afterwards.
 */
using ElvaRo.Common;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;

namespace ElvaRo.RenderingEngine11
{
  #region RenderingEngine11

  internal partial class RenderingEngine11 : RenderingEngine.RenderingEngineBase, IDebugRE
  {
    #region Utility functions

    /// <summary>
    /// Sets averaged unit normals on column 0, the last column and the second-to-last column of a
    /// row-major grid (index = row * colCount + col). The second-to-last column is reached through
    /// iTmp2, which is decremented for it and restored at the end of each row.
    /// </summary>
    private void CalculateAvgNormalsForFirstColumnAndLastTwoColumns<T>(T[] vertices, int colCount, int rowCount, bool oppositeNormals) where T : RenderingEngine.IPositionContainer, INormalContainer
    {
      // iTmp2 starts as the offset of the last column; fBaseVal is the numerator used when
      // dividing by the length, so every stored normal has unit length and its sign follows
      // oppositeNormals.
      int iTmp2 = colCount - 1;
      float fBaseVal = oppositeNormals ? -1 : 1;

      for (int k = 0; k < rowCount; k++)
      {
        float x = 0.0f;
        float y = 0.0f;
        float z = 0.0f;
        // Column 0 takes at most two triangles: one reaching the row above and one reaching the
        // row below. For example, with colCount 4 and k 1, iTmp is 4, the upper triangle is (4, 0,
        // 5) and the lower one is (4, 5, 8); the running sums x, y and z are passed to the helper
        // by reference.
        int iTmp = k * colCount;

        if (0 < k)
        {
          int i = iTmp - colCount;
          int j = iTmp + 1;
          AddTriangleNormalToResultantTmp(iTmp, i, j, ref x, ref y, ref z, ref vertices);
        }

        if (k < rowCount - 1)
        {
          int i = iTmp + 1;
          int j = iTmp + colCount;
          AddTriangleNormalToResultantTmp(iTmp, i, j, ref x, ref y, ref z, ref vertices);
        }

        // If no triangle was added, as with a single row, or the sum cancels out, the length is 0
        // and the normal is stored as the zero vector instead of being divided by zero.
        float f = (float)Math.Sqrt(x * x + y * y + z * z);
        if (f != 0)
        {
          float fVal = fBaseVal / f;
          x *= fVal;
          y *= fVal;
          z *= fVal;
        }

        vertices[k * colCount].Normal = new SharpDX.Vector3(x, y, z);

        // This is the last column of row k; with colCount 4 and k 1, iTmp is 7, the upper triangle
        // is (7, 6, 3) and the lower one is (7, 11, 6).
        iTmp = k * colCount + iTmp2;

        x = 0.0f;
        y = 0.0f;
        z = 0.0f;

        if (0 < k)
        {
          int i = iTmp - 1;
          int j = iTmp - colCount;
          AddTriangleNormalToResultantTmp(iTmp, i, j, ref x, ref y, ref z, ref vertices);
        }

        if (k < rowCount - 1)
        {
          int i = iTmp + colCount;
          int j = iTmp - 1;
          AddTriangleNormalToResultantTmp(iTmp, i, j, ref x, ref y, ref z, ref vertices);
        }

        f = (float)Math.Sqrt(x * x + y * y + z * z);
        if (f != 0)
        {
          float fVal = fBaseVal / f;
          x *= fVal;
          y *= fVal;
          z *= fVal;
        }

        vertices[k * colCount + iTmp2].Normal = new SharpDX.Vector3(x, y, z);

        // After the decrement, iTmp2 and iTmp index the next column to the left, so the triangles
        // below are built around that vertex and the result is written to it.
        iTmp2--;
        iTmp--;

        x = 0.0f;
        y = 0.0f;
        z = 0.0f;

        // The second-to-last column uses two triangles below it on the first row, four on interior
        // rows and two above it on the last row. With colCount 4 and k 0, iTmp is 2 and the
        // triangles are (2, 6, 1) and (2, 3, 6). The index arithmetic needs a colCount of at least
        // 3.
        if (k == 0)
        {

          int i = iTmp + colCount;
          int j = iTmp - 1;
          AddTriangleNormalToResultantTmp(iTmp, i, j, ref x, ref y, ref z, ref vertices);
          j = i;
          i = iTmp + 1;
          AddTriangleNormalToResultantTmp(iTmp, i, j, ref x, ref y, ref z, ref vertices);
        }
        else if (k < rowCount - 1)
        {

          int i = iTmp - 1;
          int j = iTmp - colCount;
          AddTriangleNormalToResultantTmp(iTmp, i, j, ref x, ref y, ref z, ref vertices);

          i = iTmp - colCount;
          j = iTmp + 1;
          AddTriangleNormalToResultantTmp(iTmp, i, j, ref x, ref y, ref z, ref vertices);

          i = iTmp + colCount;
          j = iTmp - 1;
          AddTriangleNormalToResultantTmp(iTmp, i, j, ref x, ref y, ref z, ref vertices);

          i = iTmp + 1;
          j = iTmp + colCount;
          AddTriangleNormalToResultantTmp(iTmp, i, j, ref x, ref y, ref z, ref vertices);
        }
        else
        {
          int i = iTmp - 1;
          int j = iTmp - colCount;
          AddTriangleNormalToResultantTmp(iTmp, i, j, ref x, ref y, ref z, ref vertices);

          i = iTmp - colCount;
          j = iTmp + 1;
          AddTriangleNormalToResultantTmp(iTmp, i, j, ref x, ref y, ref z, ref vertices);
        }

        f = (float)Math.Sqrt(x * x + y * y + z * z);
        if (f != 0)
        {
          float fVal = fBaseVal / f;
          x *= fVal;
          y *= fVal;
          z *= fVal;
        }

        vertices[k * colCount + iTmp2].Normal = new SharpDX.Vector3(x, y, z);
        // This restores iTmp2 to the last-column offset so the next row starts from the same
        // columns.
        iTmp2++;
      }
    }

    /// <summary>
    /// Splits the triangles into one chunk per task. Each task accumulates into its own normals
    /// array as long as the vertex array, so tasks never write shared memory. A second parallel
    /// pass sums those arrays for each vertex, normalises the sum and writes it into vertices.
    /// Memory use is iTaskCount times the vertex count in Vector3 values.
    /// </summary>
    internal static void CalculateAvgNormalsForIndexedTriangleList<T>(T[] vertices, uint[] indices, bool oppositeDirection) where T : RenderingEngine.IPositionContainer, INormalContainer
    {
      int iVerticesCount = vertices.Length;

      // The split is made on triangle counts, so chunk edges fall on whole triangles; each chunk
      // count is multiplied by 3 below to get index positions.
      RenderingEngineBase.ArrayProcessThreadInfo[] aThreadInfos = RenderingEngineBase.DivideArrayForThreads(indices.Length / 3, m_iCoreCount);
      int iTaskCount = aThreadInfos.Length;
      ThreadParamsAvgNormalsForIndexedTriangleList[] aThreadParams = new ThreadParamsAvgNormalsForIndexedTriangleList[iTaskCount];

      // Chunks are assumed to be contiguous and in order. If the counts were 4, 3 and 3 and the
      // first start was 0, the start index positions would be 0, 12 and 21.
      int iStartIndex = aThreadInfos[0].StartIndex;

      for (int k = 0; k < iTaskCount; k++)
      {
        ThreadParamsAvgNormalsForIndexedTriangleList threadParams;

        threadParams = new ThreadParamsAvgNormalsForIndexedTriangleList();
        threadParams.startIndex = iStartIndex;
        threadParams.countToProcess = aThreadInfos[k].Count * 3;

        threadParams.normals = new SharpDX.Vector3[iVerticesCount];

        aThreadParams[k] = threadParams;

        iStartIndex += threadParams.countToProcess;
      }

      // Parallel.For returns only after every task has finished, so the merge below sees complete
      // per-task sums.
      Parallel.For(0, iTaskCount, i => ThreadProcAvgNormalsForIndexedTriangleList(aThreadParams[i], indices, vertices));


      // Calculate avg normal.
      float fDirection = oppositeDirection ? -1.0f : 1.0f;

      // Each iteration reads every task's entry i and writes only vertices[i], so no locking is
      // needed.
      Parallel.For(0, iVerticesCount, SM.DefaultParallelOptions, delegate (int i)
      {
        float fSumX = aThreadParams[0].normals[i].X;
        float fSumY = aThreadParams[0].normals[i].Y;
        float fSumZ = aThreadParams[0].normals[i].Z;

        for (int k = 1; k < iTaskCount; k++)
        {
          fSumX += aThreadParams[k].normals[i].X;
          fSumY += aThreadParams[k].normals[i].Y;
          fSumZ += aThreadParams[k].normals[i].Z;
        }

        float fTmp = (float)Math.Sqrt(fSumX * fSumX + fSumY * fSumY + fSumZ * fSumZ);
        // A vertex whose summed normal is zero, such as one that no triangle references, keeps the
        // Normal it already had.
        if (fTmp != 0)
        {
          float fTmp2 = fDirection / fTmp;
          vertices[i].Normal = new SharpDX.Vector3(fTmp2 * fSumX, fTmp2 * fSumY, fTmp2 * fSumZ);
        }
      });
    }

    /// <summary>
    /// Tests the pick ray against each triangle and keeps the nearest hit. Triangles are read from
    /// index triples, or from consecutive vertex triples when indices is null. The hit's first
    /// index position is turned into a grid row and column. On no hit the outputs stay -1, -1 and
    /// float.MaxValue.
    /// </summary>
    private void DetectMouseHitCell(Vector3Normal3ColorInt[] vertices, uint[] indices, SharpDX.Ray pickRay, int indicesPerRow, out int mouseHitCol, out int mouseHitRow, out float distance)
    {
      mouseHitCol = -1;
      mouseHitRow = -1;
      distance = float.MaxValue;

      int vertexCount = vertices.Length;

      if (indices != null)
      {
        // With an index list, the loop runs over index triples, so the count must be the index
        // count and not the vertex count.
        vertexCount = indices.Length;
      }

      int resultCol = -1;
      int resultRow = -1;
      float fMinDist = float.MaxValue;
      int iMinIndex = -1;
      // SpinLock is a struct; the lambda captures this local, so every iteration shares the one
      // instance. Copying it into another variable would give separate locks and lose mutual
      // exclusion.
      SpinLock spinLock = new SpinLock();

      if (indices != null)
      {
        Parallel.For(0, vertexCount / 3, SM.DefaultParallelOptions, delegate (int i)
        {
          int v = i * 3;
          SharpDX.Vector3 tmpPos1 = vertices[(int)indices[v]].Position;
          SharpDX.Vector3 tmpPos2 = vertices[(int)indices[v + 1]].Position;
          SharpDX.Vector3 tmpPos3 = vertices[(int)indices[v + 2]].Position;

          SharpDX.Vector3 collisionPoint;

          if (pickRay.Intersects(ref tmpPos1, ref tmpPos2, ref tmpPos3, out collisionPoint))
          {
            float fTmpDist = SharpDX.Vector3.Distance(pickRay.Position, collisionPoint);

            bool bLockTaken = false;
            // The comparison and both writes happen under the lock, so fMinDist and iMinIndex
            // always describe the same triangle. Equal distances keep whichever triangle took the
            // lock first.
            spinLock.Enter(ref bLockTaken);
            if (fTmpDist < fMinDist)
            {
              fMinDist = fTmpDist;
              iMinIndex = v;
            }
            if (bLockTaken)
            {
              spinLock.Exit(false);
            }
          }
        });
      }
      else
      {
        Parallel.For(0, vertexCount / 3, SM.DefaultParallelOptions, delegate (int i)
        {
          int v = i * 3;
          SharpDX.Vector3 tmpPos1 = vertices[v].Position;
          SharpDX.Vector3 tmpPos2 = vertices[v + 1].Position;
          SharpDX.Vector3 tmpPos3 = vertices[v + 2].Position;

          SharpDX.Vector3 collisionPoint;

          if (pickRay.Intersects(ref tmpPos1, ref tmpPos2, ref tmpPos3, out collisionPoint))
          {
            float fTmpDist = SharpDX.Vector3.Distance(pickRay.Position, collisionPoint);

            bool bLockTaken = false;
            spinLock.Enter(ref bLockTaken);
            if (fTmpDist < fMinDist)
            {
              fMinDist = fTmpDist;
              iMinIndex = v;
            }
            if (bLockTaken)
            {
              spinLock.Exit(false);
            }
          }
        });
      }

      if (0 <= iMinIndex)
      {
        // Each row holds indicesPerRow index entries and each cell holds 6 (two triangles). For
        // example, indicesPerRow 60 and iMinIndex 135 give row 135 / 60 = 2 and column (135 - 120)
        // / 6 = 2.
        resultRow = iMinIndex / indicesPerRow;
        resultCol = ((iMinIndex - resultRow * indicesPerRow) / 6);
      }

      distance = fMinDist;
      mouseHitCol = resultCol;
      mouseHitRow = resultRow;
    }

    /// <summary>
    /// Same search as the Vector3Normal3ColorInt overload, for Vector3Normal3Value vertices; a
    /// change to one of the three overloads needs to be made in the others.
    /// </summary>
    private void DetectMouseHitCell(Vector3Normal3Value[] vertices, uint[] indices, SharpDX.Ray pickRay, int indicesPerRow, out int mouseHitCol, out int mouseHitRow, out float distance)
    {
      mouseHitCol = -1;
      mouseHitRow = -1;
      distance = float.MaxValue;

      int vertexCount = vertices.Length;

      if (indices != null)
      {
        vertexCount = indices.Length;
      }

      int resultCol = -1;
      int resultRow = -1;
      float fMinDist = float.MaxValue;
      int iMinIndex = -1;
      SpinLock spinLock = new SpinLock();

      if (indices != null)
      {
        Parallel.For(0, vertexCount / 3, SM.DefaultParallelOptions, delegate (int i)
        {
          int v = i * 3;
          SharpDX.Vector3 tmpPos1 = vertices[(int)indices[v]].Position;
          SharpDX.Vector3 tmpPos2 = vertices[(int)indices[v + 1]].Position;
          SharpDX.Vector3 tmpPos3 = vertices[(int)indices[v + 2]].Position;

          SharpDX.Vector3 collisionPoint;

          if (pickRay.Intersects(ref tmpPos1, ref tmpPos2, ref tmpPos3, out collisionPoint))
          {
            float fTmpDist = SharpDX.Vector3.Distance(pickRay.Position, collisionPoint);

            bool bLockTaken = false;
            spinLock.Enter(ref bLockTaken);
            if (fTmpDist < fMinDist)
            {
              fMinDist = fTmpDist;
              iMinIndex = v;
            }
            if (bLockTaken)
            {
              spinLock.Exit(false);
            }
          }
        });
      }
      else
      {
        Parallel.For(0, vertexCount / 3, SM.DefaultParallelOptions, delegate (int i)
        {
          int v = i * 3;
          SharpDX.Vector3 tmpPos1 = vertices[v].Position;
          SharpDX.Vector3 tmpPos2 = vertices[v + 1].Position;
          SharpDX.Vector3 tmpPos3 = vertices[v + 2].Position;

          SharpDX.Vector3 collisionPoint;

          if (pickRay.Intersects(ref tmpPos1, ref tmpPos2, ref tmpPos3, out collisionPoint))
          {
            float fTmpDist = SharpDX.Vector3.Distance(pickRay.Position, collisionPoint);

            bool bLockTaken = false;
            spinLock.Enter(ref bLockTaken);
            if (fTmpDist < fMinDist)
            {
              fMinDist = fTmpDist;
              iMinIndex = v;
            }
            if (bLockTaken)
            {
              spinLock.Exit(false);
            }
          }
        });
      }

      if (0 <= iMinIndex)
      {
        resultRow = iMinIndex / indicesPerRow;
        resultCol = ((iMinIndex - resultRow * indicesPerRow) / 6);
      }

      distance = fMinDist;
      mouseHitCol = resultCol;
      mouseHitRow = resultRow;
    }

    /// <summary>
    /// Same search as the other overloads, for TextureVector3 vertices.
    /// </summary>
    private void DetectMouseHitCell(TextureVector3[] vertices, uint[] indices, SharpDX.Ray pickRay, int indicesPerRow, out int mouseHitCol, out int mouseHitRow, out float distance)
    {
      mouseHitCol = -1;
      mouseHitRow = -1;
      distance = float.MaxValue;

      int vertexCount = vertices.Length;

      if (indices != null)
      {
        vertexCount = indices.Length;
      }

      int resultCol = -1;
      int resultRow = -1;
      float fMinDist = float.MaxValue;
      int iMinIndex = -1;
      SpinLock spinLock = new SpinLock();

      if (indices != null)
      {
        Parallel.For(0, vertexCount / 3, SM.DefaultParallelOptions, delegate (int i)
        {
          int v = i * 3;
          SharpDX.Vector3 tmpPos1 = vertices[(int)indices[v]].Position;
          SharpDX.Vector3 tmpPos2 = vertices[(int)indices[v + 1]].Position;
          SharpDX.Vector3 tmpPos3 = vertices[(int)indices[v + 2]].Position;

          SharpDX.Vector3 collisionPoint;

          if (pickRay.Intersects(ref tmpPos1, ref tmpPos2, ref tmpPos3, out collisionPoint))
          {
            float fTmpDist = SharpDX.Vector3.Distance(pickRay.Position, collisionPoint);

            bool bLockTaken = false;
            spinLock.Enter(ref bLockTaken);
            if (fTmpDist < fMinDist)
            {
              fMinDist = fTmpDist;
              iMinIndex = v;
            }
            if (bLockTaken)
            {
              spinLock.Exit(false);
            }
          }
        });
      }
      else
      {
        Parallel.For(0, vertexCount / 3, SM.DefaultParallelOptions, delegate (int i)
        {
          int v = i * 3;
          SharpDX.Vector3 tmpPos1 = vertices[v].Position;
          SharpDX.Vector3 tmpPos2 = vertices[v + 1].Position;
          SharpDX.Vector3 tmpPos3 = vertices[v + 2].Position;

          SharpDX.Vector3 collisionPoint;

          if (pickRay.Intersects(ref tmpPos1, ref tmpPos2, ref tmpPos3, out collisionPoint))
          {
            float fTmpDist = SharpDX.Vector3.Distance(pickRay.Position, collisionPoint);

            bool bLockTaken = false;
            spinLock.Enter(ref bLockTaken);
            if (fTmpDist < fMinDist)
            {
              fMinDist = fTmpDist;
              iMinIndex = v;
            }
            if (bLockTaken)
            {
              spinLock.Exit(false);
            }
          }
        });
      }

      if (0 <= iMinIndex)
      {
        resultRow = iMinIndex / indicesPerRow;
        resultCol = ((iMinIndex - resultRow * indicesPerRow) / 6);
      }

      distance = fMinDist;
      mouseHitCol = resultCol;
      mouseHitRow = resultRow;
    }

    private static void UpdateCollisionDistance(ref SharpDX.Ray ray, ref SharpDX.Vector3 v1, ref SharpDX.Vector3 v2, ref SharpDX.Vector3 v3, ref SharpDX.Vector3 vCamera,
      out SharpDX.Vector3 collisionPoint, out float collisionDistance)
    {
      SharpDX.Plane plane = new SharpDX.Plane(v1, v2, v3);

      // The ray is intersected with the unbounded plane through the three points, not with the
      // triangle itself, so points outside the triangle also count.
      ray.Intersects(ref plane, out collisionPoint);

      // d1, d2 and d3 all measure from the camera to the same collision point, so their average
      // equals that single distance.
      float d1 = SharpDX.Vector3.Distance(vCamera, collisionPoint);
      float d2 = SharpDX.Vector3.Distance(vCamera, collisionPoint);
      float d3 = SharpDX.Vector3.Distance(vCamera, collisionPoint);

      collisionDistance = (d1 + d2 + d3) / 3;
    }

    #endregion Utility functions

    #region Prepare draw data

    /// <summary>
    /// Expands the world coordinates into a patterned line list of position plus packed colour,
    /// with a stride of 12 + 4 = 16 bytes. Marking the vertex data dirty causes the GPU copy to be
    /// rebuilt.
    /// </summary>
    private void MakePatternedHairLine3D(ref DrawData11 dd, ref SharpDX.Vector3[] coordsW, int color, LinePattern linePattern, int patterScale, bool separateLines)
    {
      dd.V3CI = CreatePatterned3DHairLine(coordsW, null, separateLines, linePattern, patterScale, color);
      dd.VertexCount = dd.V3CI.Length;
      dd.VertexStride = sizeof(float) * 3 + sizeof(int) * 1;
      dd.CurrentVectorSource = DrawData11.VectorSource.V3CI;

      dd.MarkVertexDataDirty();
    }

    /// <summary>
    /// Same as the single-colour overload, but with a colour for each input point.
    /// </summary>
    private void MakePatternedHairLine3D(ref DrawData11 dd, ref SharpDX.Vector3[] coordsW, int[] colors, LinePattern linePattern, int patterScale, bool separateLines)
    {
      dd.V3CI = CreatePatterned3DHairLine(coordsW, null, separateLines, linePattern, patterScale, colors);
      dd.VertexCount = dd.V3CI.Length;
      dd.VertexStride = sizeof(float) * 3 + sizeof(int) * 1;
      dd.CurrentVectorSource = DrawData11.VectorSource.V3CI;
    }

    private void MakePatternedHairLine3DFromIndex(ref DrawData11 dd, ref SharpDX.Vector3[] coordsW, ref uint[] index, int color, LinePattern linePattern, int patterScale, bool separateLines)
    {
      dd.V3CI = CreatePatterned3DHairLine(coordsW, index, separateLines, linePattern, patterScale, color);
      dd.VertexCount = dd.V3CI.Length;
      dd.VertexStride = sizeof(float) * 3 + sizeof(int) * 1;
      dd.CurrentVectorSource = DrawData11.VectorSource.V3CI;

      // Alternatively this could be done differently so that indexes are not needed.

      DisposeItem(ref dd.IndexBuffer);
      // The index list is consumed by the expansion above, so the disposed index buffer and this
      // array are both cleared and the draw data carries no index list next to the expanded
      // vertices.
      dd.Index = null;
    }

    public override RenderingEngine.DrawData MakeLegendIconLineDrawData(
        int iconWidth,
        PointFloat[] points,
        bool separateLines,
        float width,
        LinePattern linePattern,
        LineAntialias aa,
        int lineColor,
        LineJointMitering lineJointMetering,
        bool allowEndJoint,
        bool forceBeginJoint
        )
    {
      // Null or empty points give null and no draw data.
      if (points == null || points.Length < 1)
        return null;

      // The pattern passed on is always SmallDot; the requested pattern only chooses the scale,
      // which keeps 0 for patterns not listed.
      LinePattern lineLegendPattern = LinePattern.SmallDot;
      int linePatternScale = 0;
      // With iconWidth 30: Solid gives 30, Dash gives 10, Dot gives 6, SmallDot gives 4 (30 / 7 is
      // about 4.29) and DashDot gives 12, because Math.Round rounds 12.5 to even.
      if (linePattern == LinePattern.Solid)
        linePatternScale = (iconWidth);
      else if (linePattern == LinePattern.Dash)
        linePatternScale = (int)Math.Round((double)iconWidth / 3);
      else if (linePattern == LinePattern.Dot)
        linePatternScale = (int)Math.Round((double)iconWidth / 5);
      else if (linePattern == LinePattern.SmallDot)
        linePatternScale = (int)Math.Round((double)iconWidth / 7);
      else if (linePattern == LinePattern.DashDot)
        linePatternScale = (int)Math.Round(iconWidth / 2.4);

      RenderingEngine.DrawData dd = null;

      MakeLineDrawData(LineDrawDataType.Undefined, ref dd, points, separateLines, width, lineLegendPattern,
        linePatternScale, aa, lineColor, lineJointMetering, allowEndJoint, forceBeginJoint);
      return dd;
    }

    #endregion Prepare draw data

    /// <summary>
    /// Set render target. This can be texture or RenderTarget or SwapChain.BackBuffer. **NOTE** Don't mix texture and other ways, i.e.
    /// may cause troubles.
    /// </summary>
    internal SharpDX.Direct3D11.Texture2D BackBuffer
    {
      set
      {
        // Assigning the current texture again is ignored, so the Direct2D resize steps do not run
        // needlessly.
        if (value == m_backBuffer)
          return;

        // When the size has changed, the Direct2D resources are released before the swap and
        // rebuilt after it, so they always wrap the current texture.
        if (m_bSizeChanged)
          PreResizeD2D();

        m_backBuffer = value;
        // The native pointer is cached with the texture; a null value throws here because
        // NativePointer is read on it.
        m_bbNativePointer = m_backBuffer.NativePointer;

        if (m_bSizeChanged)
          AfterResizeD2D();
      }

      get
      {
        return m_backBuffer;
      }
    }

    public override double FPS
    {
      get
      {
        return m_FpsCounter.GetFPS();
      }
    }

    /// <summary>
    /// Read measured mapping time (there's time from start mapping to transform ending) and reset the counter.
    /// </summary>
    public DurationMeasData[] GetAndResetMappingMeasData()
    {
      // NOT USED anymore.
      return new DurationMeasData[0];
    }

    /// <summary>
    /// Statistics about memory consumption for last rendering frame.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public BufferStatistics BufferStatsForFrame
    {
      get
      {
        // When the buffer manager does not exist, a new empty statistics object is returned
        // instead of null.
        if (m_Buffers != null)
          return m_Buffers.BufferStatsForFrame;
        return new BufferStatistics();
      }
    }

    

    /// <summary>
    /// Statistics about memory consumption.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public BufferStatistics BufferStatsTotal
    {
      get
      {
        if (m_Buffers != null)
          return m_Buffers.BufferStatsTotal;
        return new BufferStatistics();
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public BufferCountStats BufferCounts
    {
      get
      {
        // Returns default counts when there is no buffer manager.
        if (m_Buffers != null)
          return m_Buffers.GetBufferCounts(50);
        return new BufferCountStats();
      }
    }

    internal Dispatcher UpkeepDispatcher
    {
      get { return m_UpkeepDispatcher; }
    }

    #region Debug

    private String GetObjects()
    {
      // Lists each object that SharpDX's ObjectTracker reports as active, with its creation time,
      // type and text, or "dead", followed by a fragment of its creation stack trace.
      List<SharpDX.Diagnostics.ObjectReference> objects = SharpDX.Diagnostics.ObjectTracker.FindActiveObjects();
      var outputStr = new System.Text.StringBuilder();
      // The pattern needs a digit, a closing parenthesis and a colon, with optional whitespace
      // between them, then takes the rest of the line, since "." stops at a newline.
      string pattern = "\\d\\s*\\)\\s*\\:\\s*(.*)";
      outputStr.Append("Got ");
      outputStr.Append(objects.Count);
      outputStr.Append(" items:\n");

      System.Text.RegularExpressions.Regex parser = new
        System.Text.RegularExpressions.Regex(pattern);

      foreach (var o in objects)
      {
        outputStr.Append(o.CreationTime.ToString());
        outputStr.Append(": ");

        outputStr.Append((o.Object.IsAlive) ? o.Object.Target.GetType().Name + " - " + o.Object.Target?.ToString() : "dead");
        outputStr.Append(" - ");
        System.Text.RegularExpressions.Match match = parser.Match(o.StackTrace);
        // Captures[0] is the whole match, digit included, not only the group; with "...12):
        // Create" the value is "2): Create". When nothing matches, the text "no cap" is written.
        outputStr.Append((match.Captures.Count >= 1) ? match.Captures[0].Value : "no cap");

        outputStr.Append("\n");
      }

      return outputStr.ToString();
    }

    /// <summary>
    /// Indirectly calls ID3D11Device->Flush and flushes immediate context.
    /// </summary>
    private void Flush()
    {
      // Does nothing before a device context exists.
      if (m_context != null)
        m_context.Flush();
    }

    public bool CheckForMemoryLeaks()
    {
      // Returns true on every path, whatever GetObjects reports.
      string strLeaks = GetObjects();

      return true;
    }

    /// <summary>
    /// Tells if Hardware accelerated rendering is supported.
    /// </summary>
    /// <returns>True if DirectX 11.0 is supported.</returns>
    public static bool IsHardwareRenderingSupported(bool WPF)
    {
      // A throwaway hardware device with BGRA support is created at the supported feature levels.
      // Creation failure or any exception reports false.
      bool bIsSupported = false;

      SharpDX.Direct3D11.Device testDevice = null;
      try
      {
        SharpDX.Direct3D11.DeviceCreationFlags dcFlags = SharpDX.Direct3D11.DeviceCreationFlags.BgraSupport;

        testDevice = new SharpDX.Direct3D11.Device(SharpDX.Direct3D.DriverType.Hardware, dcFlags, m_aSupportedFeatureLevels);
        bIsSupported = (testDevice != null);
        if (!bIsSupported) return false;

        // Direct2D support on that device is also required; returning from inside try still runs
        // the finally block, so the device is disposed on every path.
        bool bD2D = CheckD2DSupport(testDevice);
        if (!bD2D) return false;
      }
      catch (Exception)
      {
        bIsSupported = false;
      }
      finally
      {
        DisposeItem(ref testDevice);
      }
      return bIsSupported;
    }

    protected override void HeadlesStateChanged()
    {
    }

    /// <summary>
    /// This was originally just to test why Direct2D caused memory leaks
    /// </summary>
    /// <param name="type">0=pre 1=post</param>
    [Conditional("DEBUG_LOG_BB_COUNTS")]
    void LogBackBuffer(int type, string msg)
    {
      // Calls are removed at compile time unless DEBUG_LOG_BB_COUNTS is defined. Type 0 stores the
      // back buffer's reference count, type 1 clears it, and other values change nothing.
      if (m_backBuffer != null)
      {
        int iRefCount = m_backBuffer.GetRefCount();

        if (type == 0)
        {
          m_iLastBBCount = iRefCount;
        }
        else if (type == 1)
        {
          m_iLastBBCount = 0;
        }
      }
    }

    /// <summary>
    /// Function to check that the texture referenced in the render target description is still the same used when the render target view was created.
    /// This actually does not cause error but causes copying of the texture, when Flush is called (in special circumstances) causing the loss of the
    /// back buffer contents (comparing back buffer texture to itself).
    /// </summary>
    [Conditional("DEBUG_VERIFY_RENDERTARGET_VALIDITY"), Conditional("LIGHTNINGCHART_DEBUG"), Conditional("DEBUG")]
    void CheckRenderTargetValidity()
    {
    }

    #endregion Debug

    #region Viewport
    private RectangleRD GetViewPort()
    {
      if (m_context != null && m_context.Rasterizer != null)
      {
        // Only the first viewport bound to the rasterizer is used; its float edges are truncated
        // to ints.
        ViewPort[] vp = m_context.Rasterizer.GetViewports<ViewPort>();
        return new RectangleRD((int)vp[0].Left, (int)vp[0].Top, (int)vp[0].Width, (int)vp[0].Height);
      }
      return RectangleRD.Empty;
    }

    /// <summary>
    /// Try not to call this function when vieport is between BeginScene and EndScene.
    /// </summary>
    /// <param name="viewPort">New viewport rectangle, in device coordinates.</param>
    /// <returns>Original viewport rectangle, in device coordinates.</returns>
    public override RectangleRD SetViewPort(RectangleRD viewPort)
    {
      // The current viewport is read first so the caller gets it back and can restore it later by
      // passing it to this method again.
      RectangleRD rc = GetViewPort();
      if (m_context != null && m_context.Rasterizer != null)
      {
        // The rasterizer is only changed when the rectangle differs. Without a context nothing is
        // set and Empty is returned.
        if (rc != viewPort)
          m_context.Rasterizer.SetViewport(viewPort.X, viewPort.Y, viewPort.Width, viewPort.Height);
      }
      return rc;
    }

    #endregion Viewport

    public void ClearAllTextBuffers()
    {
      CleanupTextBuffers(true);
    }

    protected override void TransformDrawData3D(RenderingEngine.DrawData drawData, ref SharpDX.Matrix transformMatrix)
    {
      DrawData11 dd = drawData as DrawData11;

      if (dd != null)
      {
        SharpDX.Matrix normalMatrix;
        // A result equal to Matrix.Zero is taken as a failed inversion; the transform itself is
        // then used for normals instead of the inverse transpose.
        SharpDX.Matrix.Invert(ref transformMatrix, out normalMatrix);
        normalMatrix = normalMatrix == SharpDX.Matrix.Zero ? transformMatrix : SharpDX.Matrix.Transpose(normalMatrix);
        // Positions and normals are transformed in place using the first non-null vertex array.
        // Normals go through the inverse transpose of the matrix without its translation, and
        // are renormalised.
        for (int i = 0; i < dd.VertexCount; i++)
        {
          // Only the first non-null array in this order is transformed, over VertexCount entries.
          // Arrays without normals (V3CI, V3V) have only their positions moved.
          if (dd.TV3 != null)
          {
            SharpDX.Vector3 tmpPos = new SharpDX.Vector3(dd.TV3[i].Position.X, dd.TV3[i].Position.Y, dd.TV3[i].Position.Z);
            SharpDX.Vector3.Transform(ref tmpPos, ref transformMatrix, out tmpPos);

            dd.TV3[i].Position = tmpPos;
            SharpDX.Vector3.TransformNormal(ref dd.TV3[i].Normal, ref normalMatrix, out dd.TV3[i].Normal);
            dd.TV3[i].Normal.Normalize();
          }
          else if (dd.V3CI != null)
          {
            SharpDX.Vector3.Transform(ref dd.V3CI[i].Position, ref transformMatrix, out dd.V3CI[i].Position);
          }
          else if (dd.V3NCI != null)
          {
            SharpDX.Vector3.Transform(ref dd.V3NCI[i].Position, ref transformMatrix, out dd.V3NCI[i].Position);
            SharpDX.Vector3.TransformNormal(ref dd.V3NCI[i].Normal, ref normalMatrix, out dd.V3NCI[i].Normal);
            dd.V3NCI[i].Normal.Normalize();
          }
          else if (dd.V3NV != null)
          {
            SharpDX.Vector3.Transform(ref dd.V3NV[i].Position, ref transformMatrix, out dd.V3NV[i].Position);
            SharpDX.Vector3.TransformNormal(ref dd.V3NV[i].Normal, ref normalMatrix, out dd.V3NV[i].Normal);
            dd.V3NV[i].Normal.Normalize();
          }
          else if (dd.V3V != null)
          {
            SharpDX.Vector3.Transform(ref dd.V3V[i].Position, ref transformMatrix, out dd.V3V[i].Position);
          }
        }
      }
    }

    public override LineDrawDataType GetDDType(RenderingEngine.DrawData dd)
    {
      DrawData11 dd11 = dd as DrawData11;

      if (dd11 != null)
      {
        // Topologies that are not listed here, and draw data that is not DrawData11, return
        // Undefined.
        switch (dd11.PrimitiveTopology)
        {
          case SharpDX.Direct3D.PrimitiveTopology.PointList:
            return LineDrawDataType.Points;

          case SharpDX.Direct3D.PrimitiveTopology.LineList:
            return LineDrawDataType.LineList;

          case SharpDX.Direct3D.PrimitiveTopology.LineListWithAdjacency:
            return LineDrawDataType.LineListWithAdjacency;

          case SharpDX.Direct3D.PrimitiveTopology.LineStrip:
            return LineDrawDataType.LineStrip;

          case SharpDX.Direct3D.PrimitiveTopology.TriangleList:
            return LineDrawDataType.TriangleList;

          case SharpDX.Direct3D.PrimitiveTopology.TriangleStrip:
            return LineDrawDataType.TriangleStrip;
        }
      }

      return LineDrawDataType.Undefined;
    }

    public override void UpdateIntensityPolarPartialDrawData(ref RenderingEngine.DrawData dd, double[,] data, uint angleStart, uint amplitudeStart, uint angleCount, uint amplitudeCount)
    {
      DrawData11 dd11 = dd as DrawData11;
      if (dd11 == null)
      {
        return;
      }

      // The data block can be smaller than the mesh; its first index runs over angles and its
      // second over amplitudes.
      uint iAngleCountToUpdate = (uint)data.GetLength(0);
      uint iAmplitudeCountToUpdate = (uint)data.GetLength(1);
      for (uint i = 0; i < iAngleCountToUpdate; i++) // angle
      {
        for (uint j = 0; j < iAmplitudeCountToUpdate; j++) // amplitude
        {
          // Take wrapping into account
          uint wrappedAngle = (angleStart + i) % angleCount;
          // Both axes wrap. With angleCount 360, angleStart 358 and 4 data rows, the angles
          // written are 358, 359, 0 and 1.
          uint wrappedAmplitude = (amplitudeStart + j) % amplitudeCount;
          uint vertexIndex = ((wrappedAngle) * (amplitudeCount) + (wrappedAmplitude));
          // This index matches the layout built by UpdateIntensityPolarDrawData (angle *
          // amplitudeCount + amplitude), so V2V must already hold angleCount * amplitudeCount
          // entries.
          dd11.V2V[vertexIndex].Value = (float)data[i, j];
        }
      }

      // Only values change, so the index data is left as it is and only the vertex data is marked
      // dirty.
      dd11.MarkVertexDataDirty();
    }

    public override void UpdateIntensityPolarDrawData(ref RenderingEngine.DrawData dd, double[,] data)
    {
      DrawData11 dd11 = dd as DrawData11;
      // Any other draw data, or null, is replaced by a new DrawData11, and the caller's reference
      // is updated to it.
      if (dd11 == null)
      {
        dd11 = new DrawData11(this);
        dd = dd11;
      }

      int angleCount = data.GetLength(0);
      int amplitudeCount = data.GetLength(1);

      // The arrays are reallocated only when the grid size changes, so repeated updates of the
      // same size reuse them.
      if (dd11.V2V == null || dd11.V2V.Length != angleCount * amplitudeCount)
      {
        dd11.V2V = new Vector2Value[angleCount * amplitudeCount];
      }

      // Each cell between neighbouring angle and amplitude rows is two triangles of 3 indices. A 3
      // by 4 grid gives 2 * 3 * 6 = 36 indices for 12 vertices; a grid with only one angle or one
      // amplitude gives no triangles.
      int indexCount = (angleCount - 1) * (amplitudeCount - 1) * 2 * 3;

      if (dd11.Index == null || dd11.Index.Length != indexCount)
      {
        dd11.Index = new uint[indexCount];
      }

      int iIndex = 0;
      for (uint i = 0; i < angleCount; i++)
      {
        for (uint j = 0; j < amplitudeCount; j++)
        {
          // Vertices are stored by angle then amplitude, and the position holds the grid indices
          // (i, j) with the value from data.
          int vertexIndex = (int)(j + i * amplitudeCount);
          dd11.V2V[vertexIndex] = new Vector2Value(i, j, (float)data[i, j]);

          if (i < angleCount - 1 && j < amplitudeCount - 1)
          {
            // For cell (0, 0) with amplitudeCount 4, tl is 0, bl is 4, br is 5 and tr is 1, giving
            // the triangles (0, 4, 5) and (0, 5, 1).
            uint tl = (j) + ((i) * (uint)amplitudeCount);
            uint bl = (j) + ((i + 1) * (uint)amplitudeCount);
            uint br = (j + 1) + ((i + 1) * (uint)amplitudeCount);
            uint tr = (j + 1) + ((i) * (uint)amplitudeCount);

            dd11.Index[iIndex++] = tl;
            dd11.Index[iIndex++] = bl;
            dd11.Index[iIndex++] = br;

            dd11.Index[iIndex++] = tl;
            dd11.Index[iIndex++] = br;
            dd11.Index[iIndex++] = tr;
          }
        }
      }

      dd11.VertexCount = dd11.V2V.Length;
      // The stride is 12 bytes: two position floats plus one value float.
      dd11.VertexStride = sizeof(float) * 2 + sizeof(float) * 1;
      dd11.CurrentVectorSource = DrawData11.VectorSource.V2V;

      dd11.IndexCount = dd11.Index.Length;
      dd11.PrimitiveTopology = SharpDX.Direct3D.PrimitiveTopology.TriangleList;

      // Both vertex and index data are flagged, so the GPU buffers are rebuilt from the new
      // arrays.
      dd11.MarkVertexDataDirty();
      dd11.IndexDataDirty = true;
    }
  }
  #endregion RenderingEngine11
}
