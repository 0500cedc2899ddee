/*
 * Turns a 2D intensity grid of rendering points into Direct3D 9 draw data, keeps those grids up to
 * date and hit-tests draw data against the mouse. MakeIntensityDrawData lays the points out in
 * row-major order and builds two triangles per cell. It then either returns that data or, for
 * static optimization, stores it in GPU buffers kept by the caller, one set for each of two sweep
 * pages. The two scroll methods shift vertex heights of 3D grid data one row back and write a new
 * row at the end. IsMouseOverDrawData reads the vertex arrays these produce, including the
 * textured grid built here.
 */
using System;
using System.Linq;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting;
using ElvaRo.RenderingDefinitions;
using System.ComponentModel.Design;
using System.Drawing.Imaging;
using SharpDX.Direct3D9;
using SharpDX.Mathematics;
using SharpDX.Mathematics.Interop;
using SharpDX;
using System.Windows;

namespace ElvaRo.RenderingEngine9
{
  /// <summary>
  /// Rendering engine for DirectX9.
  /// </summary>
  internal partial class RenderingEngine9 : RenderingEngineBase
  {
    #region 3D surface

    /// <summary>
    /// Builds the intensity fill, an optional cross-diagonal triangulation and optional node
    /// markers from renderingPoints, indexed [column][row]. iTriangleCount must equal 2 *
    /// (iVertexCols - 1) * (iVertexRows - 1), because each cell writes six indices into an array of
    /// iTriangleCount * 3 entries; for 3 x 2 vertices that is 4 triangles and 12 indices. Buffer
    /// creation and allocation failures are caught and reported, and they set
    /// intensityGridIsTooBig.
    /// </summary>
    public override void MakeIntensityDrawData(double xAxisMin, double xAxisMax, bool xAxisReversed, int sweepPageIndex, float graphSegmentTop, float graphSegmentHeight,
      int iVertexCols, int iVertexRows,
      out DrawData ddIntensity, out DrawData ddCross, out DrawData ddNodes,
      int iVertexCount, int iTriangleCount, out int vertexStrideSize,
      bool mouseInteraction,
      IntensitySeriesOptimization optimization, IntensityFillStyle fillStyle, ContourLineTypeXY contourLineType,
      SurfaceWireframeType wireframeType, 
      bool columnFirst, bool useCrossTriangulating, bool showNodes, int toneColor,
      IntensityRenderingPoint[][] renderingPoints,
      ref object vbStaticSurface0, ref object ibStaticSurface0,
      ref object vbStaticSurface1, ref object ibStaticSurface1,
      ref object ibStaticSurfaceCross0, ref object ibStaticSurfaceCross1, ref int staticSurfaceDrawDataType,
      ref bool intensityGridIsTooBig)
    {
      // Every out value starts empty, so when nothing is drawn, or an exception is caught before
      // the end, the caller gets nulls and a stride of -1.
      ddNodes = null;
      ddCross = null;
      ddIntensity = null;
      vertexStrideSize = -1;

      // These are cell counts, one less than the vertex counts in each direction. A single vertex
      // row or column gives zero cells and an empty index list.
      int cols = iVertexCols - 1;
      int rows = iVertexRows - 1;

      // When the grid is too large for the GPU, static buffers are not used and the indexed lists
      // are expanded to non-indexed lists further down.
      bool gpu = CheckSurfaceSizeForGPU(iVertexCols, iVertexRows);

      // Static buffers are used only for the two buffered optimizations and only when the grid
      // fits the GPU.
      bool staticData =
        (optimization == IntensitySeriesOptimization.StaticData ||
        optimization == IntensitySeriesOptimization.DynamicValuesData) && gpu;

      // With mouse interaction the data stays in ddIntensity rather than being moved into buffers.
      // That way IsMouseOverDrawData can still read its TextureVertices.
      if (mouseInteraction)
      {
        staticData = false;
      }

      bool fastColorZones =
        contourLineType == ContourLineTypeXY.FastColorZones ||
        contourLineType == ContourLineTypeXY.FastPalettedZones;

      bool hasPalette =
        contourLineType == ContourLineTypeXY.FastPalettedZones
        || contourLineType == ContourLineTypeXY.PalettedLine;

      // Intensity data is also built for fast color zones or mouse hit-testing, even when there is
      // no fill. If none of these apply, no draw data is made, including the nodes.
      bool drawIntensity =
        fillStyle != IntensityFillStyle.None
        || fastColorZones
        || mouseInteraction;

      if (drawIntensity)
      {
        DrawDataDirectX ddi = new DrawDataDirectX(this);
        ddi.TextureVertices = new TransformedColoredTextured[iVertexCount];
        ddi.Type = DrawDataType.TexturedTriangleListPrimitives;

        // With no fill or a toned fill, every vertex gets the single toneColor. Only
        // FromSurfacePoints overwrites it per vertex below.
        if (fillStyle == IntensityFillStyle.None || fillStyle == IntensityFillStyle.Toned)
        {
          for (int v = 0; v < iVertexCount; v++)
          {
            ddi.TextureVertices[v].Color = toneColor;
          }
        }

        bool fromSurfacePoints = fillStyle == IntensityFillStyle.FromSurfacePoints;

        // Vertices are stored row by row, so grid point (i, j) lands at index j * iVertexCols + i.
        // The index loops below depend on this layout.
        int n = 0;
        for (int j = 0; j < iVertexRows; j++)
        {
          for (int i = 0; i < iVertexCols; i++)
          {
            ddi.TextureVertices[n].X = renderingPoints[i][j].X;
            ddi.TextureVertices[n].Y = renderingPoints[i][j].Y;
            ddi.TextureVertices[n].Rhw = 1;
            // Tv carries the point's Value, not a position, so the texture lookup depends on the
            // data value at each vertex.
            ddi.TextureVertices[n].Tv = renderingPoints[i][j].Value;

            if (fromSurfacePoints)
              ddi.TextureVertices[n].Color = renderingPoints[i][j].Color;

            n++;
          }
        }

        int vertexIndex = 0;
        int iIndexCount = iTriangleCount * 3;

        try
        {
          uint[] tempIndices = new uint[iIndexCount];
          uint[] tempCross = null;

          // An index list longer than the GPU's index buffer limit only raises a performance
          // warning here. Construction carries on.
          if (optimization == IntensitySeriesOptimization.StaticData ||
            optimization == IntensitySeriesOptimization.DynamicValuesData)
          {
            if (iIndexCount > m_iIndexBufferMaxSize)
            {
              EmitEngineMessage(MessageSeverity.Warning, EngineMessageType.PerformanceWarning, string.Format("Surface needs index buffer size of {0}. Your GPU supports only index buffer size of {1}.", iIndexCount, m_iIndexBufferMaxSize), "Use smaller surface for better performance.", this, this, DateTime.Now);
            }
          }

          bool rdmRev = xAxisReversed;

          // Each cell (i, j) becomes two triangles sharing the edge from (i+1, j) to (i, j+1). For
          // example, with 3 columns, cell i=1, j=0 gives indices 1, 2, 4 and 4, 2, 5. Slot 3
          // always holds the lower-left vertex.
          for (int j = 0; j < rows; j++)
          {
            for (int i = 0; i < cols; i++)
            {
              tempIndices[vertexIndex + 0] = (uint)(j * iVertexCols + i + 0);
              tempIndices[vertexIndex + 3] = (uint)((j + 1) * iVertexCols + i + 0);

              // With a reversed x axis, slots 1 and 2, and slots 4 and 5, swap vertices. This
              // lists each triangle in the opposite order, reversing its winding.
              if (rdmRev)
              {
                tempIndices[vertexIndex + 2] = (uint)(j * iVertexCols + i + 1);
                tempIndices[vertexIndex + 1] = (uint)((j + 1) * iVertexCols + i + 0);
                tempIndices[vertexIndex + 5] = (uint)(j * iVertexCols + i + 1);
                tempIndices[vertexIndex + 4] = (uint)((j + 1) * iVertexCols + i + 1);
              }
              else
              {
                tempIndices[vertexIndex + 1] = (uint)(j * iVertexCols + i + 1);
                tempIndices[vertexIndex + 2] = (uint)((j + 1) * iVertexCols + i + 0);
                tempIndices[vertexIndex + 4] = (uint)(j * iVertexCols + i + 1);
                tempIndices[vertexIndex + 5] = (uint)((j + 1) * iVertexCols + i + 1);
              }

              vertexIndex += 6;
            }
          }

          vertexIndex = 0;
          // The cross triangulation splits each cell along the other diagonal, from (i, j) to
          // (i+1, j+1). With 3 columns, cell 1 of row 0 gives 1, 2, 5 and 1, 5, 4, again with the
          // vertex order flipped when the axis is reversed.
          if (useCrossTriangulating)
          {
            tempCross = new uint[iIndexCount];
            for (int j = 0; j < rows; j++)
            {
              for (int i = 0; i < cols; i++)
              {
                tempCross[vertexIndex + 0] = (uint)(j * iVertexCols + i + 0);
                tempCross[vertexIndex + 3] = (uint)((j + 0) * iVertexCols + i + 0);

                if (rdmRev)
                {
                  tempCross[vertexIndex + 2] = (uint)(j * iVertexCols + i + 1);
                  tempCross[vertexIndex + 1] = (uint)((j + 1) * iVertexCols + i + 1);
                  tempCross[vertexIndex + 5] = (uint)((j + 1) * iVertexCols + i + 1);
                  tempCross[vertexIndex + 4] = (uint)((j + 1) * iVertexCols + i + 0);
                }
                else
                {
                  tempCross[vertexIndex + 1] = (uint)(j * iVertexCols + i + 1);
                  tempCross[vertexIndex + 2] = (uint)((j + 1) * iVertexCols + i + 1);
                  tempCross[vertexIndex + 4] = (uint)((j + 1) * iVertexCols + i + 1);
                  tempCross[vertexIndex + 5] = (uint)((j + 1) * iVertexCols + i + 0);
                }

                vertexIndex += 6;
              }
            }
          }

          // The index arrays are always built as 32-bit values. For the 16-bit format they are
          // cast down, which only holds while every vertex index fits in 16 bits; a grid too
          // large for the GPU keeps 32-bit indices, as it is expanded below.
          if (m_indexBufferFormat == IndexBufferFormat.Format32 || !gpu)
          {
            ddi.Indices32 = tempIndices;
          }
          else
          {
            ddi.Indices16 = ConvertIndices32To16(tempIndices);
          }
          // The shared vertex array is kept before a possible expansion replaces ddi. The cross
          // data's indices then still refer to the original grid vertices.
          var tv = ddi.TextureVertices;
          if (!gpu)
          {
            // For grids too large for the GPU, the indexed list is expanded into a plain triangle
            // list, which is why 32-bit indices were kept for this case.
            ddi = ConvertIndexedTriangleListToNonIndexedTriangleList(ddi, false) as DrawDataDirectX;
          }

          if (useCrossTriangulating)
          {
            // The cross data reuses the same vertices and applies the same index-width and
            // expansion rules as the main fill. Only its index list differs.
            DrawDataDirectX ddc = new DrawDataDirectX(this);
            ddc.TextureVertices = tv;
            ddc.Type = DrawDataType.TexturedTriangleListPrimitives;
            if (m_indexBufferFormat == IndexBufferFormat.Format32 || !gpu)
            {
              ddc.Indices32 = tempCross;
            }
            else
            {
              ddc.Indices16 = ConvertIndices32To16(tempCross);
            }

            if (!gpu)
            {
              ddc = ConvertIndexedTriangleListToNonIndexedTriangleList(ddc, false) as DrawDataDirectX;
            }

            ddCross = ddc;
          }

          // Sweep page 0 and every other page index write to separate buffer sets. The caller's
          // existing buffer objects are passed in and the stored results are returned through the
          // ref parameters. Only this path sets vertexStrideSize.
          if (staticData)
          {
            if (sweepPageIndex == 0)
            {
              vbStaticSurface0 = StoreVertexBufferDataFromVertices(vbStaticSurface0, ddi, false, out vertexStrideSize);
              ibStaticSurface0 = StoreIndexBufferDataFromIndices(ibStaticSurface0, ddi, false);
              if (useCrossTriangulating)
              {
                ibStaticSurfaceCross0 = StoreIndexBufferDataFromIndices(ibStaticSurfaceCross0, ddCross, false);
              }
            }
            else
            {
              vbStaticSurface1 = StoreVertexBufferDataFromVertices(vbStaticSurface1, ddi, false, out vertexStrideSize);
              ibStaticSurface1 = StoreIndexBufferDataFromIndices(ibStaticSurface1, ddi, false);
              if (useCrossTriangulating)
              {
                ibStaticSurfaceCross1 = StoreIndexBufferDataFromIndices(ibStaticSurfaceCross1, ddCross, false);
              }
            }

            staticSurfaceDrawDataType = 8;

            // dynamic data optimization method stores data to the buffers
            // and does not need the original DrawData (ddIntensity) anymore
            ddi = null;
          }

          // Node markers read the same points in the same row-major order, each with its own point
          // color. They are built whether or not the fill went into static buffers.
          if (showNodes)
          {
            int[] colors = new int[iVertexCount];

            PointFloat[] list = new PointFloat[iVertexCount];
            n = 0;
            for (int j = 0; j < iVertexRows; j++)
            {
              for (int i = 0; i < iVertexCols; i++)
              {
                list[n].X = renderingPoints[i][j].X;
                list[n].Y = renderingPoints[i][j].Y;
                colors[n] = renderingPoints[i][j].Color;

                n++;
              }
            }

            ddNodes = MakeMultiColorRectListDrawData(list,
              5, 5, 0, 45,
              Shape.Rectangle,
              GradientFillPoint.Edge,
              Direction.Down,
              ColorRD.White, ColorRD.Black,
              ColorRD.Gray, ColorRD.Black,
              colors);
          }

          // In the static case this hands back null, because the data now lives in the stored
          // buffers. If an exception is caught before this line, ddIntensity stays null, but
          // ddCross may already be set.
          ddIntensity = ddi;
        }
        catch (OutOfMemoryException oome)
        {
          // A caught failure only flags the grid and emits a recoverable-error message. Outputs
          // assigned before the failure keep their values.
          intensityGridIsTooBig = true;

          EmitEngineMessage(MessageSeverity.RecoverableError, EngineMessageType.SharpDXBufferCreationError,
            EngineMessageType.SharpDXBufferCreationError.ToString<EngineMessageType>(),
            "Cannot allocate enough space for an array. The InetsityGridSeries is disabled. It can be caused by 32-bit project preference. " + oome.ToString(),
             this, null, DateTime.Now);
        }
        catch (SharpDX.SharpDXException sdxe)
        {
          intensityGridIsTooBig = true;
          EmitEngineMessage(MessageSeverity.RecoverableError, EngineMessageType.SharpDXBufferCreationError,
            EngineMessageType.SharpDXBufferCreationError.ToString<EngineMessageType>(),
            "Cannot create SharpDX.Direct3D11.Buffer. The InetsityGridSeries is disabled. It can be caused by 32-bit project preference. " + sdxe.ToString(),
            this, null, DateTime.Now);
        }
      }
    }

    /// <summary>
    /// Refreshes the texture of intensity draw data from its source object and returns the
    /// texture's container ID. This happens only when level 0 of the texture is exactly cols by
    /// rows. In every other case, including a null, non-DirectX or disposed texture, texture stays
    /// -1.
    /// </summary>
    public override void UpdateIntensityGridPixelTexture(DrawData drawData, out int texture, int cols, int rows)
    {
      DrawDataDirectX drawDataDx = drawData as DrawDataDirectX;

      texture = -1;

      if (drawDataDx != null && drawDataDx.Texture != null && !drawDataDx.Texture.IsDisposed)
      {
        drawDataDx.Texture.UpdateFromObject();

        SharpDX.Direct3D9.Texture texture2D = (drawDataDx.Texture as TextureUV).m_texture;

        if (texture2D != null && !texture2D.IsDisposed)
        {
          SharpDX.Direct3D9.SurfaceDescription desc = texture2D.GetLevelDescription(0);

          // A size mismatch leaves texture at -1 and does not touch the stored IDs, so the caller
          // can tell the texture no longer matches the grid.
          if (desc.Width == cols && desc.Height == rows)
          {
            // The same ID is written to both the texture object and the draw data, so both refer
            // to the same container entry.
            texture = m_TextureUVContainer.GetID(drawDataDx.Texture);

            drawDataDx.Texture.ID = texture;
            drawDataDx.TextureID = texture;
          }
        }
      }
    }
    #endregion
    #region 3D Grid dynamic data optimization

    /// <summary>
    /// Scrolls an indexed 3D grid one row back: each vertex takes the height (Y) of the vertex one
    /// row later, and the last row takes new heights from coordsWY. X and Z are never changed, so
    /// only heights move while the grid stays in place.
    /// </summary>
    public override void InsertRowBackAndScrollToSurfaceGrid3DIndexedDrawData(DrawData drawData, int colCount, int rowCount, int newDataCopyCount,
      bool suppressLighting, bool oppositeNormals, ref float[] coordsWY)
    {
      DrawData3DDirectX ddd = drawData as DrawData3DDirectX;

      if (ddd == null)
        return;

      int n = 0;
      int g = 0;

      //Row 0 gets values from row 1 etc, with each number i being the ID number in PrimitiveVerticesWithNormals
      for (int j = 1; j < rowCount; j++)
      {
        for (int i = 0; i < colCount; i++)
        {
          // With colCount 3, vertex n = 4 (row 1, column 1) is copied to g = 1. Going upward
          // through the rows reads each row before the next pass overwrites it.
          n = j * colCount + i;
          g = (j - 1) * colCount + i;
          ddd.PrimitiveVerticesWithNormals[g].Position.Y = ddd.PrimitiveVerticesWithNormals[n].Position.Y;
        }
      }

      //The last row gets its values from the new row list coordsWY
      for (int k = 0; k < newDataCopyCount; k++)
      {
        // Only the first newDataCopyCount vertices of the last row are replaced. Any further
        // vertices in that row keep the height they had before the scroll.
        g = (rowCount - 1) * colCount + k;
        ddd.PrimitiveVerticesWithNormals[g].Position.Y = coordsWY[k];
      }

      // Normal averaging works on 32-bit indices, so a 16-bit list is widened first. The draw
      // data's own index list is not replaced.
      uint[] indices = ddd.Indices32;
      if (ddd.Indices16 != null)
      {
        indices = ConvertIndices16To32(ddd.Indices16);
      }

      // Normals are recomputed after the whole shift, because every height may have changed. With
      // suppressLighting they are left as they were.
      if (!suppressLighting)
        CalculateAvgNormalsForIndexedTriangleList(ddd.PrimitiveVerticesWithNormals, indices, oppositeNormals);
    }

    /// <summary>
    /// Same scroll for a non-indexed grid, where each cell owns six consecutive vertices. Cell rows
    /// 1 to rowCount - 2 move back by one cell row, and then the cells of cellRow are rebuilt.
    /// Their top edge comes from coordsAtRow and their bottom edge from coordsWY, so both arrays
    /// need at least colCount entries.
    /// </summary>
    public override void InsertRowBackAndScrollToSurfaceGrid3DTriangleDrawData(DrawData drawData, int colCount, int rowCount, int newDataCopyCount,
      bool suppressLighting, bool oppositeNormals, int cellRow, float[] coordsAtRow, ref float[] coordsWY)
    {
      DrawData3DDirectX ddd = drawData as DrawData3DDirectX;
      if (ddd == null)
        return;

      int n = 0;
      int g = 0;

      for (int j = 1; j < rowCount - 1; j++)
      {
        for (int i = 0; i < colCount - 1; i++)
        {
          // With colCount 4, cell i=1 of cell row 2 starts at n = (2*3 + 1) * 6 = 42 and moves to
          // g = (1*3 + 1) * 6 = 24. All six vertices are copied as a block.
          n = (j * (colCount - 1) + i) * 6;
          g = ((j - 1) * (colCount - 1) + i) * 6;

          for (int k = 0; k < 6; k++)
          {
            ddd.PrimitiveVerticesWithNormals[g + k].Position.Y = ddd.PrimitiveVerticesWithNormals[n + k].Position.Y;
          }
        }
      }

      // Update from new row
      for (int i = 0; i < colCount - 1; i++)
      {
        // The six vertices form triangles (top i, top i+1, bottom i) and (bottom i, top i+1,
        // bottom i+1). This is the same split as the non-reversed index pattern in
        // MakeIntensityDrawData.
        g = (cellRow * (colCount - 1) + i) * 6;

        ddd.PrimitiveVerticesWithNormals[g + 0].Position.Y = coordsAtRow[i];
        ddd.PrimitiveVerticesWithNormals[g + 1].Position.Y = coordsAtRow[i + 1];
        ddd.PrimitiveVerticesWithNormals[g + 2].Position.Y = coordsWY[i];
        ddd.PrimitiveVerticesWithNormals[g + 3].Position.Y = coordsWY[i];
        // This copies the value just written to vertex 1, so it equals coordsAtRow[i + 1].
        ddd.PrimitiveVerticesWithNormals[g + 4].Position.Y = ddd.PrimitiveVerticesWithNormals[g + 1].Position.Y;
        ddd.PrimitiveVerticesWithNormals[g + 5].Position.Y = coordsWY[i + 1];
      }

      // Face normals are computed directly from the six-vertex groups, with no index list.
      if (!suppressLighting)
        CalculateNormalsForNonIndexedTriangleList(ddd.PrimitiveVerticesWithNormals, oppositeNormals);
    }

    #endregion

    /// <summary>
    /// The (ushort) cast keeps only the low 16 bits, so an index of 70000 becomes 4464. Callers
    /// must make sure every index is below 65536.
    /// </summary>
    internal static ushort[] ConvertIndices32To16(uint[] indices)
    {
      int c = indices.Length;
      ushort[] cn = new ushort[c];
      for (int i = 0; i < c; i++)
      {
        cn[i] = (ushort)indices[i];
      }
      return cn;
    }

    /// <summary>
    /// Maps triangle-list position i to a vertex index. The 32-bit list wins if both lists exist,
    /// then the 16-bit list. Without either, the data is non-indexed and position i is the vertex
    /// itself.
    /// </summary>
    private static int GetTexturedVertexIndex(DrawDataDirectX ddd, int i)
    {
      if (ddd.Indices32 != null)
        return (int)ddd.Indices32[i];
      if (ddd.Indices16 != null)
        return ddd.Indices16[i];
      return i;
    }

    /// <summary>
    /// Wires
    ///  - Transform line points to rotated coordinate system of
    ///    the line between the points.
    ///  - Check if mouse coordinates are between the line and-
    ///    if close enough to the line.
    /// 
    /// Triangle filling
    ///  - Check if mouse coordinates are inside traingle.
    /// </summary>
    public override Boolean IsMouseOverDrawData(DrawData data, Single x, Single y)
    {
      //Mouse must be available for determining if the cursor is over the data
      if (Single.IsNaN(x))
        return false;

      // Only DirectX draw data of the types listed below can be hit. Any other data, or any type
      // without vertices, falls through to false.
      DrawDataDirectX ddDirectX = data as DrawDataDirectX;
      if (ddDirectX != null)
      {
        switch (ddDirectX.Type)
        {
          case DrawDataType.LineListPrimitives:
            {
              if (ddDirectX.PrimitiveVertices != null && ddDirectX.PrimitiveVertices.Length > 1)
              {
                Colored2DVertexDirectX[] vertices = ddDirectX.PrimitiveVertices;

                // Line lists are read as independent pairs. With an odd vertex count, the last
                // vertex is never tested.
                int line_count = vertices.Length / 2;
                // The hit band is half the line width on each side, plus 1 unit. For a width of 4,
                // the cursor may be up to 3 units from the line across it.
                float width = ddDirectX.LineWidth / 2;

                Vector2 p0, p1, p; float α;
                for (int i = 0; i < line_count * 2; i += 2)
                {
                  p0.X = vertices[i].X;
                  p0.Y = vertices[i].Y;
                  p1.X = vertices[i + 1].X;
                  p1.Y = vertices[i + 1].Y;
                  p.X = x; p.Y = y;

                  // Moving p0 to the origin and rotating by minus the segment's angle puts p1 on
                  // the X axis. The test then becomes a box check: X in [-1, length + 1] and Y
                  // within the band.
                  α = CalcAngleOfLineVectorFloat(p0.X, p0.Y, p1.X, p1.Y);

                  p1.X = p1.X - p0.X;
                  p1.Y = p1.Y - p0.Y;

                  p.X = p.X - p0.X;
                  p.Y = p.Y - p0.Y;

                  p = Vector2.TransformCoordinate(p, Matrix.RotationZ(-α));

                  // Line found from this point?
                  if (p.X >= -1 && p.X <= p1.Length() + 1 && p.Y >= -width - 1 && p.Y <= width + 1)
                  {
                    return true;
                  }
                }
              }
              //Fast wires in use
              else if (ddDirectX.FastPrimitiveVertices != null && ddDirectX.FastPrimitiveVertices.Length > 1)
              {
                FastColored2DVertexDirectX[] vertices = ddDirectX.FastPrimitiveVertices;

                int line_count = vertices.Length / 2;
                float width = ddDirectX.LineWidth / 2;

                Vector2 p0, p1, p; float α;
                for (int i = 0; i < line_count * 2; i += 2)
                {
                  p0.X = vertices[i].X;
                  p0.Y = vertices[i].Y;
                  p1.X = vertices[i + 1].X;
                  p1.Y = vertices[i + 1].Y;
                  p.X = x; p.Y = y;

                  α = CalcAngleOfLineVectorFloat(p0.X, p0.Y, p1.X, p1.Y);

                  p1.X = p1.X - p0.X;
                  p1.Y = p1.Y - p0.Y;

                  p.X = p.X - p0.X;
                  p.Y = p.Y - p0.Y;

                  p = Vector2.TransformCoordinate(p, Matrix.RotationZ(-α));

                  // Line found from this point?
                  if (p.X >= -1 && p.X <= p1.Length() + 1 && p.Y >= -width - 1 && p.Y <= width + 1)
                  {
                    return true;
                  }
                }                
              }
            }
            break;
          // Line strips test each pair of consecutive vertices, so n vertices give n - 1 segments.
          // The first vertex array that is present and has at least two entries is the only one
          // tested.
          case DrawDataType.LineStripPrimitives:
            {
              if (ddDirectX.PrimitiveVertices != null && ddDirectX.PrimitiveVertices.Length > 1)
              {
                Colored2DVertexDirectX[] vertices = ddDirectX.PrimitiveVertices;

                int vertexCount = vertices.Length;
                float width = ddDirectX.LineWidth / 2;

                Vector2 p0, p1, p; float α;
                for (int i = 1; i < vertexCount; i++)
                {
                  p0.X = vertices[i - 1].X;
                  p0.Y = vertices[i - 1].Y;
                  p1.X = vertices[i].X;
                  p1.Y = vertices[i].Y;
                  p.X = x; p.Y = y;

                  α = CalcAngleOfLineVectorFloat(p0.X, p0.Y, p1.X, p1.Y);

                  p1.X = p1.X - p0.X;
                  p1.Y = p1.Y - p0.Y;

                  p.X = p.X - p0.X;
                  p.Y = p.Y - p0.Y;

                  p = Vector2.TransformCoordinate(p, Matrix.RotationZ(-α));

                  // Line found from this point?
                  if (p.X >= -1 && p.X <= p1.Length() + 1 && p.Y >= -width - 1 && p.Y <= width + 1)
                  {
                    return true;
                  }
                }
              }
              //Fast wires in use
              else if (ddDirectX.FastPrimitiveVertices != null && ddDirectX.FastPrimitiveVertices.Length > 1)
              {
                FastColored2DVertexDirectX[] vertices = ddDirectX.FastPrimitiveVertices;

                int vertexCount = vertices.Length;
                float width = ddDirectX.LineWidth / 2;

                Vector2 p0, p1, p; float α;
                for (int i = 1; i < vertexCount; i++)
                {
                  p0.X = vertices[i - 1].X;
                  p0.Y = vertices[i - 1].Y;
                  p1.X = vertices[i].X;
                  p1.Y = vertices[i].Y;
                  p.X = x; p.Y = y;

                  α = CalcAngleOfLineVectorFloat(p0.X, p0.Y, p1.X, p1.Y);

                  p1.X = p1.X - p0.X;
                  p1.Y = p1.Y - p0.Y;

                  p.X = p.X - p0.X;
                  p.Y = p.Y - p0.Y;

                  p = Vector2.TransformCoordinate(p, Matrix.RotationZ(-α));

                  // Line found from this point?
                  if (p.X >= -1 && p.X <= p1.Length() + 1 && p.Y >= -width - 1 && p.Y <= width + 1)
                  {
                    return true;
                  }
                }
              }
              //Fast paletted wires in use
              else if (ddDirectX.FastPalettedPrimitiveVertices != null && ddDirectX.FastPalettedPrimitiveVertices.Length > 1)
              {
                FastPaletted2DVertexDirectX[] vertices = ddDirectX.FastPalettedPrimitiveVertices;

                int vertexCount = vertices.Length;
                float width = ddDirectX.LineWidth / 2;

                Vector2 p0, p1, p; float α;
                for (int i = 1; i < vertexCount; i++)
                {
                  p0.X = vertices[i - 1].X;
                  p0.Y = vertices[i - 1].Y;
                  p1.X = vertices[i].X;
                  p1.Y = vertices[i].Y;
                  p.X = x; p.Y = y;

                  α = CalcAngleOfLineVectorFloat(p0.X, p0.Y, p1.X, p1.Y);

                  p1.X = p1.X - p0.X;
                  p1.Y = p1.Y - p0.Y;

                  p.X = p.X - p0.X;
                  p.Y = p.Y - p0.Y;

                  p = Vector2.TransformCoordinate(p, Matrix.RotationZ(-α));

                  // Line found from this point?
                  if (p.X >= -1 && p.X <= p1.Length() + 1 && p.Y >= -width - 1 && p.Y <= width + 1)
                  {
                    return true;
                  }
                }
              }
            }
            break;
          // The DxLine vertices are already 2D vectors, so they are assigned directly instead of
          // field by field. The pairing and band test match the primitive line list.
          case DrawDataType.LinesDxLine:
            {
              if (ddDirectX.DxLineVertices != null && ddDirectX.DxLineVertices.Length > 1)
              {
                RawVector2[] vertices = ddDirectX.DxLineVertices;

                int line_count = vertices.Length / 2;
                float width = ddDirectX.LineWidth / 2;

                Vector2 p0, p1, p; float α;
                for (int i = 0; i < line_count * 2; i += 2)
                {
                  p0 = vertices[i];
                  p1 = vertices[i + 1];
                  p.X = x; p.Y = y;

                  α = CalcAngleOfLineVectorFloat(p0.X, p0.Y, p1.X, p1.Y);

                  p1.X = p1.X - p0.X;
                  p1.Y = p1.Y - p0.Y;

                  p.X = p.X - p0.X;
                  p.Y = p.Y - p0.Y;

                  p = Vector2.TransformCoordinate(p, Matrix.RotationZ(-α));

                  // Line found from this point?
                  if (p.X >= -1 && p.X <= p1.Length() + 1 && p.Y >= -width - 1 && p.Y <= width + 1)
                  {
                    return true;
                  }
                }
              }
            }
            break;
          // Same as the primitive line strip, reading segments between consecutive DxLine
          // vertices.
          case DrawDataType.LineStripDxLine:
            {
              if (ddDirectX.DxLineVertices != null && ddDirectX.DxLineVertices.Length > 1)
              {
                RawVector2[] vertices = ddDirectX.DxLineVertices;

                int vertexCount = vertices.Length;
                float width = ddDirectX.LineWidth / 2;

                Vector2 p0, p1, p; float α;
                for (int i = 1; i < vertexCount; i++)
                {
                  p0 = vertices[i - 1];
                  p1 = vertices[i];
                  p.X = x; p.Y = y;

                  α = CalcAngleOfLineVectorFloat(p0.X, p0.Y, p1.X, p1.Y);

                  p1.X = p1.X - p0.X;
                  p1.Y = p1.Y - p0.Y;

                  p.X = p.X - p0.X;
                  p.Y = p.Y - p0.Y;

                  p = Vector2.TransformCoordinate(p, Matrix.RotationZ(-α));

                  // Line found from this point?
                  if (p.X >= -1 && p.X <= p1.Length() + 1 && p.Y >= -width - 1 && p.Y <= width + 1)
                  {
                    return true;
                  }
                }
              }
            }
            break;
          // Colored and fast triangles test the cursor point itself, passing 1 as the extra
          // argument to the triangle check. The corner points built here are not used in those two
          // branches.
          case DrawDataType.TriangleListPrimitives:
            {
              if (ddDirectX.PrimitiveVertices != null && ddDirectX.PrimitiveVertices.Length >= 3)
              {
                Colored2DVertexDirectX[] vertices = ddDirectX.PrimitiveVertices;

                Vector3 v0, v1, v2, test1, test2, test3, test4, p;
                v0.Z = 0; v1.Z = 0; v2.Z = 0;
                test1 = new Vector3(x - 1, y - 1, 0);
                test2 = new Vector3(x + 1, y - 1, 0);
                test3 = new Vector3(x + 1, y + 1, 0);
                test4 = new Vector3(x - 1, y + 1, 0);
                p = new Vector3(x, y, 0);

                int n = vertices.Length;
                for (int i = 0; i < n; i += 3)
                {
                  v0.X = vertices[i].X;
                  v0.Y = vertices[i].Y;
                  v1.X = vertices[i + 1].X;
                  v1.Y = vertices[i + 1].Y;
                  v2.X = vertices[i + 2].X;
                  v2.Y = vertices[i + 2].Y;

                  if (CheckIfPointIsInsideTriangle(v0, v1, v2, p, 1))
                    return true;
                }
              }
              //Fast triangles in use
              else if (ddDirectX.FastPrimitiveVertices != null && ddDirectX.FastPrimitiveVertices.Length >= 3)
              {
                FastColored2DVertexDirectX[] vertices = ddDirectX.FastPrimitiveVertices;

                Vector3 v0, v1, v2, test1, test2, test3, test4, p;
                v0.Z = 0; v1.Z = 0; v2.Z = 0;
                test1 = new Vector3(x - 1, y - 1, 0);
                test2 = new Vector3(x + 1, y - 1, 0);
                test3 = new Vector3(x + 1, y + 1, 0);
                test4 = new Vector3(x - 1, y + 1, 0);
                p = new Vector3(x, y, 0);

                int n = vertices.Length;
                for (int i = 0; i < n; i += 3)
                {
                  v0.X = vertices[i].X;
                  v0.Y = vertices[i].Y;
                  v1.X = vertices[i + 1].X;
                  v1.Y = vertices[i + 1].Y;
                  v2.X = vertices[i + 2].X;
                  v2.Y = vertices[i + 2].Y;

                  if (CheckIfPointIsInsideTriangle(v0, v1, v2, p, 1))
                    return true;
                }
              }
              //Fast paletted triangles in use
              else if (ddDirectX.FastPalettedPrimitiveVertices != null && ddDirectX.FastPalettedPrimitiveVertices.Length >= 3)
              {
                FastPaletted2DVertexDirectX[] vertices = ddDirectX.FastPalettedPrimitiveVertices;

                Vector3 v0, v1, v2, test1, test2, test3, test4;
                v0.Z = 0; v1.Z = 0; v2.Z = 0;
                test1 = new Vector3(x - 1, y - 1, 0);
                test2 = new Vector3(x + 1, y - 1, 0);
                test3 = new Vector3(x + 1, y + 1, 0);
                test4 = new Vector3(x - 1, y + 1, 0);

                int n = vertices.Length;
                for (int i = 0; i < n; i += 3)
                {
                  v0.X = vertices[i].X;
                  v0.Y = vertices[i].Y;
                  v1.X = vertices[i + 1].X;
                  v1.Y = vertices[i + 1].Y;
                  v2.X = vertices[i + 2].X;
                  v2.Y = vertices[i + 2].Y;

                  // For paletted triangles, the cursor counts as inside if any corner of the 2 x 2
                  // square around it lies in the triangle. This makes a hit up to one unit away
                  // from an edge.
                  if (CheckIfPointIsInsideTriangle(v0, v1, v2, test1) ||
                      CheckIfPointIsInsideTriangle(v0, v1, v2, test2) ||
                      CheckIfPointIsInsideTriangle(v0, v1, v2, test3) ||
                      CheckIfPointIsInsideTriangle(v0, v1, v2, test4))
                  {
                    return true;
                  }
                }
              }
            }
            break;
          // The textured grid from MakeIntensityDrawData is hit-tested here, which needs
          // ddIntensity to be kept with its vertices (the mouse-interaction case).
          case DrawDataType.TexturedTriangleListPrimitives:
            {
              if (ddDirectX.TextureVertices != null && ddDirectX.TextureVertices.Length >= 3)
              {
                TransformedColoredTextured[] vertices = ddDirectX.TextureVertices;

                Vector3 v0, v1, v2, test1, test2, test3, test4;
                v0.Z = 0; v1.Z = 0; v2.Z = 0;
                test1 = new Vector3(x - 1, y - 1, 0);
                test2 = new Vector3(x + 1, y - 1, 0);
                test3 = new Vector3(x + 1, y + 1, 0);
                test4 = new Vector3(x - 1, y + 1, 0);

                // An indexed grid that still shares vertices is read through its index list.
                int n = ddDirectX.Indices32 != null ? ddDirectX.Indices32.Length : (ddDirectX.Indices16 != null ? ddDirectX.Indices16.Length : vertices.Length);

                // Each group of three list positions is resolved through GetTexturedVertexIndex.
                // This works the same for indexed data and for data already expanded to a plain
                // triangle list.
                for (int i = 0; i < n; i += 3)
                {
                  int k0 = GetTexturedVertexIndex(ddDirectX, i);
                  int k1 = GetTexturedVertexIndex(ddDirectX, i + 1);
                  int k2 = GetTexturedVertexIndex(ddDirectX, i + 2);
                  v0.X = vertices[k0].X;
                  v0.Y = vertices[k0].Y;
                  v1.X = vertices[k1].X;
                  v1.Y = vertices[k1].Y;
                  v2.X = vertices[k2].X;
                  v2.Y = vertices[k2].Y;

                  if (CheckIfPointIsInsideTriangle(v0, v1, v2, test1) ||
                      CheckIfPointIsInsideTriangle(v0, v1, v2, test2) ||
                      CheckIfPointIsInsideTriangle(v0, v1, v2, test3) ||
                      CheckIfPointIsInsideTriangle(v0, v1, v2, test4))
                  {
                    return true;
                  }
                }
              }
            }            
            break;
        }
      }

      // Reached when no segment or triangle contains the cursor, or when the data type is not
      // handled above.
      return false;
    }
  }
}
