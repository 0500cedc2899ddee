// Uncalled members of PointLineSeries3D.cs, moved here verbatim (kept out of the build): nothing in any part calls them, and
// it is a rewrite on engine members declared nowhere. The README lists this file.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using System.IO;
using System.Drawing.Imaging;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.DataCursor;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Titles;
using System.Globalization;
using System.Collections.Generic;
using SharpDX;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;

namespace ElvaRo.WinForms.Charting.Series3D
{
  public partial class PointLineSeries3D : SeriesBase3D, IDataCursor<PointDouble3D>, ILegendBoxItem
    {
    /// <summary>
    ///  Creates position data for graphics objects and work memory for render
    /// </summary>
    internal void PrepareForGraphics()
    {
      // Nothing can be built without a rendering engine. Existing graphics are left untouched in
      // that case.
      if (m_Chart == null || m_Chart.m_rd == null)
      {
        return;
      }

      if (m_XAxis == null || m_YAxis == null || m_ZAxis == null)
      {
        PullNodesViewInL();
      }

      // Previous line and point graphics are released before rebuilding, so early returns below
      // leave the series with no graphics rather than stale ones.
      m_Chart.m_rd.DisposeIndexBuffer(ref m_lineGraphicsData);

      global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_lineGraphics);
      global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_pointGraphics);

      m_pointTransforms = null;
      m_lineTransforms = null;
      m_pointHitBoxes = null;

      natwy = (this.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles);

      // With both line and points hidden the graphics stay released, and natsc is not cleared, so
      // the rebuild is requested again.
      if (m_bLineVisible == false && m_bPointsVisible == false)
      {
        return;
      }
      natsc = false;

      IRenderingEngine rd = m_Chart.m_rd;

      View3D owner = m_Parent as View3D;
      bool bBuildColors = IsBreakingEnabled();

      // LOCK
      lock (m_dataLock)
      {
        // World positions are computed under the data lock because they are read straight from the
        // point arrays, which AddPoints may reallocate.
        m_worldPositions = owner.PointAxesValuesObjectToCoordW(this);
        if (m_worldPositions == null || m_worldPositions.Length < 1)
        {
          return;
        }
        int iPointCount = m_worldPositions.Length;

        // RENDER POINTS AND MARKERS
        if (m_bPointsVisible && m_pointStyle != null)
        {
          bool bBuildPointSizes = this.m_bIndividualPointSizes && this.m_pointsType == PointsType3D.Points;
          // Compact points carry no colour, so per-point colours apply only to the Points and
          // CompactPointsColor types. Per-point sizes come only from the Points type.
          bool bBuildPointColors = this.m_bIndividualPointColors && this.m_pointsType != PointsType3D.CompactPoints;

          int iCountt = iPointCount;
          // A closed line repeats its first point at the end. That duplicate is dropped from the
          // markers so the same point is not drawn twice. Example: 5 positions with the first
          // equal to the last give 4 markers.
          if (iPointCount > 1)
          {
            if (m_worldPositions[0].X == m_worldPositions[iPointCount - 1].X &&
              m_worldPositions[0].Y == m_worldPositions[iPointCount - 1].Y &&
              m_worldPositions[0].Z == m_worldPositions[iPointCount - 1].Z)
            {
              iCountt--;
            }
          }

          if (this.m_pointOptimization == PointsRenderOptimization3D.Pixels)
          {
            if (bBuildPointColors)
            {
              updatePointsArray();
              m_pointGraphics = m_Chart.m_rd.MakePointDrawData3D(m_worldPositions, this.m_renderColors, iCountt);

            }
            else
            {
              // render engine call
              m_pointGraphics = m_Chart.m_rd.MakePointDrawData3D(m_worldPositions, this.m_material.m_3DMaterial.m_diffuseColor, iCountt);
            }
          }
          else
          {
            SharpDX.Vector3[] positions = new SharpDX.Vector3[iCountt];
            int[] colors = null;      // 4 8bit color components: RGBA
            SharpDX.Vector2[] size2d = null;
            SharpDX.Vector3[] size3d = null;

            if (bBuildPointColors)
            {
              colors = new int[iCountt];
            }

            if (bBuildPointSizes)
            {
              if (this.m_pointStyle.m_shapeType == ShapeType.Shape2D)
              {
                size2d = new SharpDX.Vector2[iCountt];
              }
              else
              {
                size3d = new SharpDX.Vector3[iCountt];
              }
            }

            m_bTransparentPoints = false;

            for (int i = 0; i < iCountt; ++i)
            {
              if (bBuildPointColors)
              {
                int index = (int)m_worldPositions[i].Index;
                // The bound check guards against a world position whose Index lies outside the
                // stored array. Such an entry keeps colour 0.
                if (this.m_pointsType == PointsType3D.Points && m_points != null && index < m_points.Length)
                {
                  colors[i] = m_points[index].Color.ToArgb();
                }
                else if (this.m_pointsType == PointsType3D.CompactPointsColor && m_pointsCompactColored != null && index < m_pointsCompactColored.Length)
                {
                  colors[i] = m_pointsCompactColored[index].Color;
                }
              }

              if (bBuildPointSizes)
              {
                int index = (int)m_worldPositions[i].Index;
                if (m_points != null && index < m_points.Length)
                {
                  if (this.m_pointStyle.m_shapeType == ElvaRo.WinForms.Charting.Views.View3D.ShapeType.Shape3D)
                  {
                    size3d[i] = new SharpDX.Vector3(m_points[index].SizeFactor, m_points[index].SizeFactor, m_points[index].SizeFactor);
                  }
                  else
                  {
                    size2d[i] = new SharpDX.Vector2(m_points[index].SizeFactor, m_points[index].SizeFactor);
                  }
                }
              }

              positions[i].X = (float)m_worldPositions[i].X;
              positions[i].Y = (float)m_worldPositions[i].Y;
              positions[i].Z = (float)m_worldPositions[i].Z;

              if (colors != null)
              {
                // The alpha byte is compared against fully opaque. Any point with alpha below 0xFF
                // marks the series as containing transparent points.
                m_bTransparentPoints |= ((colors[i] & 0xFF000000) != 0xFF000000); // alpha not opaque
              }
            }

            // render engine call
            PointShapeData pargs = ChartExtensions.ToShapeSettings3D(this.m_pointStyle);
            if (m_pointStyle.m_shapeType == ShapeType.Shape3D)
            {
              pargs.color1 = this.m_material.m_3DMaterial.m_diffuseColor.ToArgb();
            }
            else if (m_pointStyle.m_shape2D != null && m_pointStyle.m_shape2D.m_enumShape == Shape.Bitmap)
            {
              pargs.textureID = m_Chart.m_rd.CreateTexture(m_pointStyle.m_shape2D.m_bitmapImageRd, m_pointStyle.m_shape2D.m_iBitmapAlphaLevel);
              m_pointStyle.m_shape2D.m_iTextureResourceImage = pargs.textureID;
            }

            m_Chart.m_rd.MakePointDrawData3D(ref this.m_pointGraphics, positions, colors, size2d, size3d, pargs, this.m_bUseGSForPixelRendering);
          }

          // Prepare for hit test
          if (this.m_bUserInteraction && this.m_pointStyle.m_shapeType == ShapeType.Shape3D)
          {
            this.CreateHitTestBoxes(iCountt);
          }
        }

        // RENDER LINE
        if (m_bLineVisible && iPointCount > 1)
        {
          float fLineWidth = (float)m_lineStyle.m_dWidth;
          LineOptimization enumLineOptOrg = m_lineStyle.m_enumLineOptimization;
          bool bFlipLineWidth = false;
          // For this engine type, with this flag and line optimization off, the width is negated
          // while the line is built. It is restored after the line graphics are built, below.
          if (m_Chart.m_rd.GetDirectX() == 9/*Directx11*/ && m_Chart.lmtji && m_lineStyle.m_enumLineOptimization == LineOptimization.Normal)
          {
            bFlipLineWidth = true;
            m_lineStyle.m_dWidth = -m_lineStyle.m_dWidth;
          }

          // Get vertex positions for draw
          SharpDX.Vector3[] verticesArray;

          if (this.m_lineStyle.m_enumLineOptimization != LineOptimization.Normal && this.m_lineStyle.m_enumPattern == LinePattern.Solid)
          {
            global::ElvaRo.RenderingEngine.DrawData.cfdul(ref m_lineSegmentModel);

            // The segment model detail scales with the line width, at 20 subdivisions per width
            // unit and never fewer than 3. Example: width 0.1 gives 2, which is raised to 3; width
            // 1.5 gives 30.
            int iCount = (int)(20f * fLineWidth);

            if (iCount < 3)
            {
              iCount = 3;
            }

            m_lineSegmentModel = rd.CreateSphere(fLineWidth, iCount, iCount);
            m_Chart.m_rd.ChangeVerticeColors3D(m_lineSegmentModel, m_lineStyle.m_colorRD);

            if (m_lineTransforms == null || m_lineTransforms.Length < iPointCount)
            {
              m_lineTransforms = new SharpDX.Matrix[iPointCount];
            }

            for (int i = 0; i < iPointCount; ++i)
            {
              m_lineTransforms[i] = Matrix.Translation((float)m_worldPositions[i].X, (float)m_worldPositions[i].Y, (float)m_worldPositions[i].Z);
            }
          }

          verticesArray = null;

          // Data breaking
          if (bBuildColors)
          {
            // With breaking on, the line is built as separate segments with two vertices each. So
            // at most (count - 1) * 2 vertices are needed, and the array is trimmed afterward.
            verticesArray = new SharpDX.Vector3[iPointCount * 2];
            int iOut = 0;
            m_renderColors = new RenderingDefinitions.ColorRD[iPointCount * 2];
            ColorRD lineC = ChartExtensions.ColorToRD(m_material.DiffuseColor);

            for (int i = 0; i < iPointCount - 1; ++i)
            {
              // A segment is emitted only between consecutive data indexes, so a skipped break
              // value leaves a gap. The second condition keeps the wrap from the last point back
              // to index 0, which closes the line.
              if (m_worldPositions[i].Index == m_worldPositions[i + 1].Index - 1 || m_worldPositions[i].Index == this.m_iPointCount - 1 && m_worldPositions[i + 1].Index == 0)
              {
                verticesArray[iOut].X = (float)m_worldPositions[i].X;
                verticesArray[iOut].Y = (float)m_worldPositions[i].Y;
                verticesArray[iOut].Z = (float)m_worldPositions[i].Z;

                if (this.m_pointsType == PointsType3D.Points)
                {
                  m_renderColors[iOut] = ChartExtensions.ColorToRD(m_points[m_worldPositions[i].Index].Color);
                }
                else
                {
                  m_renderColors[iOut] = lineC;
                }
                iOut++;

                verticesArray[iOut].X = (float)m_worldPositions[i + 1].X;
                verticesArray[iOut].Y = (float)m_worldPositions[i + 1].Y;
                verticesArray[iOut].Z = (float)m_worldPositions[i + 1].Z;

                if (this.m_pointsType == PointsType3D.Points)
                {
                  m_renderColors[iOut] = ChartExtensions.ColorToRD(m_points[m_worldPositions[i + 1].Index].Color);
                }
                else
                {
                  m_renderColors[iOut] = lineC;
                }
                iOut++;
              }
            }

            // The colour array is resized with the vertices, so both stay the same length for the
            // engine call.
            if (verticesArray.Length != iOut)
            {
              Array.Resize(ref verticesArray, iOut);
              Array.Resize(ref m_renderColors, iOut);
            }
          }
          else
          {
            verticesArray = new SharpDX.Vector3[iPointCount];
            m_renderColors = new RenderingDefinitions.ColorRD[iPointCount];
            ColorRD lineC = m_material.m_3DMaterial.m_diffuseColor;

            for (int i = 0; i < iPointCount; ++i)
            {
              verticesArray[i].X = (float)m_worldPositions[i].X;
              verticesArray[i].Y = (float)m_worldPositions[i].Y;
              verticesArray[i].Z = (float)m_worldPositions[i].Z;

              if (this.m_pointsType == PointsType3D.Points)
              {
                m_renderColors[i] = ChartExtensions.ColorToRD(m_points[m_worldPositions[i].Index].Color);
              }
              else if (m_pointsType == PointsType3D.CompactPointsColor)
              {
                m_renderColors[i] = ColorRD.FromArgb(m_pointsCompactColored[m_worldPositions[i].Index].Color);
              }
              else
              {
                m_renderColors[i] = lineC;
              }
            }
          }

          if (m_bMultiColorLine)
          {
            m_lineGraphics = m_Chart.m_rd.MakeLineDrawData3D(verticesArray, bBuildColors,
              (float)m_lineStyle.m_dWidth, (gtasb)m_lineStyle.m_enumLineOptimization, (LinePattern)m_lineStyle.m_enumPattern, m_lineStyle.m_iPatternScale,
              (LineAntialias)m_lineStyle.m_enumAntiAliasing, m_renderColors, m_lineStyle.natjn);
          }
          else
          {
            m_lineGraphics = m_Chart.m_rd.MakeLineDrawData3D(verticesArray, bBuildColors,
              (float)m_lineStyle.m_dWidth, (gtasb)m_lineStyle.m_enumLineOptimization, (LinePattern)m_lineStyle.m_enumPattern, m_lineStyle.m_iPatternScale,
              (LineAntialias)m_lineStyle.m_enumAntiAliasing, m_lineStyle.m_colorRD, m_lineStyle.natjn);
          }

          // Restore line data
          if (bFlipLineWidth == true)
          {
            // Only the width is actually changed above. The optimization mode is restored with it
            // so both return to their state before the build.
            m_lineStyle.m_dWidth = fLineWidth;
            m_lineStyle.m_enumLineOptimization = enumLineOptOrg;
          }
        }
      }
    }

    }
}
