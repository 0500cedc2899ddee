/*
 * Builds DirectX 9 draw data for 3D lines, flat rectangles and point clouds as part of the
 * RenderingEngine9 class. A line is kept in one of three forms: raw world coordinates for the DX
 * line drawer, a plain vertex list, or one cylinder per segment. Cylinders are built in parallel
 * into per-segment slots, moved into place by ApplyTransform and merged by CombineDrawData, and
 * the draw data they replace is disposed first. Patterned lines are first split into dash endpoint
 * pairs by CreatePatterned3DHairLine or MakePatternedHairLine3D. Rectangles are two triangles in
 * the XZ plane at Y = 0, with normals flipped based on the camera location.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Threading.Tasks;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.RenderingEngine9
  {
  /// <summary>
  /// Rendering engine based on DirectX9.
  /// </summary>
  internal partial class RenderingEngine9 : RenderingEngineBase
    {
    /// <summary>
    /// When true, MakeRectangleDrawData3D limits texture coordinates with
    /// TextureCoordinateMaxForNonPow2 and tiles by repeating geometry instead of repeating texture
    /// coordinates.
    /// </summary>
    internal bool m_bRequirePowerOf2TextureSize;

    /// <summary>
    /// Rebuilds line draw data with a single colour, reusing the caller's object when it is a
    /// DrawData3DDirectX. In the cylinder branches that object is disposed and replaced, so the
    /// caller must use the ddRef written back at the end.
    /// </summary>
    public override void UpdateLineDrawData3D(ref DrawData ddRef, SharpDX.Vector3[] coordsW, bool separateLines,
      float width, LineOptimization lineOptimization, LinePattern linePattern, int patternScale, 
      LineAntialias aa, ColorRD color, LineJointMitering lineJointMitering)
      {
      // A DrawData3DDirectX passed in is updated in place; any other type, or null, gets a fresh
      // instance.
      DrawData3DDirectX dd = ddRef as DrawData3DDirectX;
      if( dd == null )
        dd = new DrawData3DDirectX(this);

      DrawDataType3D eDataType = DrawDataType3D.LineStripPrimitives;
      // Returning here leaves ddRef untouched, so the caller keeps whatever it passed in,
      // including null.
      if( coordsW == null || coordsW.Length < 1 )
        return;

      // Selects one of four kinds from separateLines and lineOptimization. Only
      // PerformanceWithDxLine keeps a DX-line kind; every other optimization becomes a cylinder
      // build further down.
      if( separateLines )
        {
        if( lineOptimization == LineOptimization.PerformanceWithDxLine )
          {
          eDataType = DrawDataType3D.LinesDxLine;
          }
        else
          {
          eDataType = DrawDataType3D.LineListPrimitives;
          }
        }
      else
        {
        if( lineOptimization == LineOptimization.PerformanceWithDxLine )
          {
          eDataType = DrawDataType3D.LineStripDxLine;
          }
        else
          {
          eDataType = DrawDataType3D.LineStripPrimitives;
          }
        }

      int iArgb = color.ToArgb();

      dd.LineAntiAliasing = aa;
      dd.LineColor = Color.FromArgb(iArgb);

      // Both payloads are cleared so that leftovers from an earlier update on the reused object
      // cannot be drawn together with the new data.
      dd.PrimitiveVertices = null;
      dd.DxLineVectors = null;

      int iCount = coordsW.Length;

      if( eDataType == DrawDataType3D.LinesDxLine || eDataType == DrawDataType3D.LineStripDxLine )
        {
        dd.LinePattern = linePattern;
        dd.LinePatternScale = patternScale;
        // A positive width keeps the DX line form. A zero or negative width falls back to plain
        // line primitives and stores the negated width, e.g. -2 is stored as 2.
        if( 0 < width )
          {
          dd.LineWidth = width;
          // The caller's array reference is stored, not copied, so later changes to coordsW show
          // up in this draw data.
          dd.DxLineVectors = coordsW;
          if( separateLines )
            dd.Type = DrawDataType3D.LinesDxLine;
          else
            dd.Type = DrawDataType3D.LineStripDxLine;
          }
        else
          {
          if( separateLines )
            dd.Type = DrawDataType3D.LineListPrimitives;
          else
            dd.Type = DrawDataType3D.LineStripPrimitives;

          dd.LineWidth = -width;

          dd.PrimitiveVertices = new PositionColored[iCount];
          for( int k = 0; k < iCount; k++ )
            {
            dd.PrimitiveVertices[k].X = coordsW[k].X;
            dd.PrimitiveVertices[k].Y = coordsW[k].Y;
            dd.PrimitiveVertices[k].Z = coordsW[k].Z;
            dd.PrimitiveVertices[k].Color = iArgb;
            }
          }
        }
      else if( eDataType == DrawDataType3D.LineStripPrimitives )
        {
        // Each segment becomes a cylinder, so the result is a triangle list even though the input
        // is a line strip.
        dd.Type = DrawDataType3D.TriangleListPrimitives;

        // Cylinder slice count grows with width and is never below 3. For example, width 0.1 gives
        // (int)2 and is clamped to 3, while width 0.5 gives 10 slices.
        int iSlices = (int)(20 * width);
        if( iSlices < 3 )
          iSlices = 3;

        // Solid pattern
        if( linePattern == LinePattern.Solid )
          {
          // A strip of n points has n - 1 segments, e.g. 4 points give 3 cylinders joining points
          // 0-1, 1-2 and 2-3. Each parallel iteration writes only its own slot, so no locking is
          // needed.
          DrawData3DDirectX[] aDD = new DrawData3DDirectX[iCount - 1];
          Parallel.For(0, iCount - 1, SM.DefaultParallelOptions,
            delegate(int i)
            {
            SharpDX.Vector3 vPos = coordsW[i];
            SharpDX.Vector3 vDiff = coordsW[i + 1] - coordsW[i];

            // The cylinder is built with length equal to the segment length and is then rotated
            // and moved so that its centre sits at the segment midpoint.
            DrawData3DDirectX ddCyl = (DrawData3DDirectX)CreateCylinderFor3DLine(width, width, vDiff.Length(), iSlices, 1, iArgb, iArgb);

            SharpDX.Matrix mTrans = SharpDX.Matrix.Translation(vPos + vDiff / 2.0f);
            SharpDX.Vector3 vJoint = new SharpDX.Vector3(vDiff.X, vDiff.Y, vDiff.Z);
            vJoint.Normalize();

            // The yaw comes from the direction's X and Z, and the pitch comes from acos of Y plus
            // PI_Per2Double. For a direction straight up (0, 1, 0), yaw is atan2(0, 0) = 0 and
            // pitch is 0 + PI_Per2Double.
            float angleY = (float)Math.Atan2(vJoint.X, vJoint.Z);
            float angleX = (float)(Math.Acos(vJoint.Y) + RenderingEngineBase.PI_Per2Double);
            SharpDX.Matrix mRot = SharpDX.Matrix.RotationYawPitchRoll(angleY, angleX, 0);
            ApplyTransform(ref ddCyl, ref mRot, ref mTrans);
            aDD[i] = ddCyl;
            });

          // The old draw data is disposed before being replaced by the merged cylinders.
          dd.Dispose();
          dd = (DrawData3DDirectX)CombineDrawData(new List<DrawData3DDirectX>(aDD));
          }
        // Pattern
        else
          {
          // The pattern helper returns dash endpoints in consecutive pairs, so cylinder i runs
          // from entry 2i to entry 2i + 1.
          Vector3ColorInt[] aCoords = base.CreatePatterned3DHairLine(
            coordsW, null, separateLines, linePattern, patternScale,
            iArgb);
          iCount = aCoords.Length;
          DrawData3DDirectX[] aDD = new DrawData3DDirectX[Math.Max(iCount - 1, 0)];
          Parallel.For(0, iCount / 2, SM.DefaultParallelOptions,
            delegate(int i)
            {
            SharpDX.Vector3 vPos = aCoords[i * 2].Position;
            SharpDX.Vector3 vDiff = aCoords[i * 2 + 1].Position - aCoords[i * 2].Position;

            DrawData3DDirectX ddCyl = (DrawData3DDirectX)CreateCylinderFor3DLine(width, width, vDiff.Length(), iSlices, 1, iArgb, iArgb);

            SharpDX.Matrix mTrans = SharpDX.Matrix.Translation(vPos + vDiff / 2.0f);
            SharpDX.Vector3 vJoint = new SharpDX.Vector3(vDiff.X, vDiff.Y, vDiff.Z);
            vJoint.Normalize();

            float angleY = (float)Math.Atan2(vJoint.X, vJoint.Z);
            float angleX = (float)(Math.Acos(vJoint.Y) + RenderingEngineBase.PI_Per2Double);
            SharpDX.Matrix mRot = SharpDX.Matrix.RotationYawPitchRoll(angleY, angleX, 0);
            ApplyTransform(ref ddCyl, ref mRot, ref mTrans);
            aDD[i] = ddCyl;
            });

          dd.Dispose();
          dd = (DrawData3DDirectX)CombineDrawData(new List<DrawData3DDirectX>(aDD));
          }
        }
      // LineListPrimitives
      else if( eDataType == DrawDataType3D.LineListPrimitives )
        {
        dd.Type = DrawDataType3D.TriangleListPrimitives;

        int iSlices = (int)(20 * width);
        if( iSlices < 3 )
          iSlices = 3;

        // Solid pattern
        if( linePattern == LinePattern.Solid )
          {
          // Separate lines pair points (0,1), (2,3) and so on. An odd trailing point is ignored,
          // so 5 points give 2 cylinders.
          DrawData3DDirectX[] aDD = new DrawData3DDirectX[iCount / 2];
          Parallel.For(0, iCount / 2, SM.DefaultParallelOptions,
            delegate(int iRound)
            {
            int i = iRound * 2;
            SharpDX.Vector3 vPos = coordsW[i];
            SharpDX.Vector3 vDiff = coordsW[i + 1] - coordsW[i];

            DrawData3DDirectX ddCyl = (DrawData3DDirectX)CreateCylinderFor3DLine(width, width, vDiff.Length(), iSlices, 1, iArgb, iArgb);

            SharpDX.Matrix mTrans = SharpDX.Matrix.Translation(vPos + vDiff / 2.0f);
            // Here vDiff itself is normalized, which is safe because the translation has already
            // used its full length.
            vDiff.Normalize();

            float angleY = (float)Math.Atan2(vDiff.X, vDiff.Z);
            float angleX = (float)(Math.Acos(vDiff.Y) + RenderingEngineBase.PI_Per2Double);
            SharpDX.Matrix mRot = SharpDX.Matrix.RotationYawPitchRoll(angleY, angleX, 0);

            ApplyTransform(ref ddCyl, ref mRot, ref mTrans);
            aDD[iRound] = ddCyl;
            });

          dd.Dispose();
          dd = (DrawData3DDirectX)CombineDrawData(new List<DrawData3DDirectX>(aDD));
          }
        // Pattern
        else
          {
          Vector3ColorInt[] aCoords = CreatePatterned3DHairLine(coordsW, null, separateLines, linePattern, patternScale,
                                                  iArgb);
          iCount = aCoords.Length;
          // With no dash pairs returned, the draw data keeps the TriangleListPrimitives type set
          // above and holds no vertices.
          if(0 < iCount)
            {
            DrawData3DDirectX[] aDD = new DrawData3DDirectX[iCount - 1];
            Parallel.For(0, iCount / 2, SM.DefaultParallelOptions,
              delegate(int i)
              {
              SharpDX.Vector3 vPos = aCoords[i * 2].Position;
              SharpDX.Vector3 vDiff = aCoords[i * 2 + 1].Position - aCoords[i * 2].Position;

              DrawData3DDirectX ddCyl = (DrawData3DDirectX)CreateCylinderFor3DLine(width, width, vDiff.Length(), iSlices, 1, iArgb, iArgb);

              SharpDX.Matrix mTrans = SharpDX.Matrix.Translation(vPos + vDiff / 2.0f);
              SharpDX.Vector3 vJoint = new SharpDX.Vector3(vDiff.X, vDiff.Y, vDiff.Z);
              vJoint.Normalize();

              float angleY = (float)Math.Atan2(vJoint.X, vJoint.Z);
              float angleX = (float)(Math.Acos(vJoint.Y) + RenderingEngineBase.PI_Per2Double);
              SharpDX.Matrix mRot = SharpDX.Matrix.RotationYawPitchRoll(angleY, angleX, 0);

              ApplyTransform(ref ddCyl, ref mRot, ref mTrans);
              aDD[i] = ddCyl;
              });

            dd.Dispose();
            dd = (DrawData3DDirectX)CombineDrawData(new List<DrawData3DDirectX>(aDD));
            }
          }
        }
      // Writes back the possibly replaced object; for cylinder results this is a different
      // instance from the one passed in.
      ddRef = dd;
      }

    /// <summary>
    /// Returns immediately without doing anything for this engine.
    /// </summary>
    public override void ChangeGeometryShader()
      {
      return;
      }

    /// <summary>
    /// Creates new line draw data with one colour per input point. aColors must be non-empty,
    /// because the base colour is read from element 0. In the per-vertex branches it must also have
    /// at least as many entries as coordsW.
    /// </summary>
    public override DrawData MakeLineDrawData3D(SharpDX.Vector3[] coordsW, bool separateLines, 
      float width, LineOptimization lineOptimization, LinePattern linePattern, int patternScale, 
      LineAntialias aa, ColorRD[] aColors, LineJointMitering lineJointMitering)
      {
      if( coordsW == null || coordsW.Length < 1 )
        return null;

      DrawDataType3D eDataType = DrawDataType3D.LineStripPrimitives;

      // The kind is chosen from separateLines and lineOptimization. PerformanceWithDxLine selects
      // the primitive kinds, and any other value selects the kinds that become cylinders below.
      if( separateLines )
        {
        if( lineOptimization == LineOptimization.PerformanceWithDxLine )
          {
          eDataType = DrawDataType3D.LineListPrimitives;
          }
        else
          {
          eDataType = DrawDataType3D.LinesDxLine;
          }
        }
      else
        {
        if( lineOptimization == LineOptimization.PerformanceWithDxLine )
          {
          eDataType = DrawDataType3D.LineStripPrimitives;
          }
        else
          {
          eDataType = DrawDataType3D.LineStripDxLine;
          }
        }

      DrawData3DDirectX dd = new DrawData3DDirectX(this);
      dd.LineAntiAliasing = aa;
      dd.LineColor = Color.FromArgb(aColors[0].ToArgb());
      dd.LinePattern = linePattern;
      dd.LinePatternScale = patternScale;
      dd.LineWidth = width;
      dd.Type = eDataType;
      dd.PrimitiveVertices = null;
      dd.DxLineVectors = null;

      if( eDataType == DrawDataType3D.LineListPrimitives || eDataType == DrawDataType3D.LineStripPrimitives )
        {
        if( coordsW != null )
          {
          // A solid line copies the points one-to-one into coloured vertices, so each vertex takes
          // its own colour from aColors.
          if( linePattern == LinePattern.Solid )
            {
            int iCount = coordsW.Length;
            PositionColored[] aPrimitiveVertices = new PositionColored[iCount];
            Parallel.For(0, iCount, SM.DefaultParallelOptions,
              delegate(int i)
              {
              aPrimitiveVertices[i].X = coordsW[i].X;
              aPrimitiveVertices[i].Y = coordsW[i].Y;
              aPrimitiveVertices[i].Z = coordsW[i].Z;
              aPrimitiveVertices[i].Color = aColors[i].ToArgb();
              });

            dd.PrimitiveVertices = aPrimitiveVertices;
            }
          else
            {
            int iCount = aColors.Length;
            int[] iColors = new int[iCount];
            for( int i = 0; i < iCount; i++ )
              iColors[i] = aColors[i].ToArgb();

            // MakePatternedHairLine3D fills dd with dash segments. Since those are separate pairs,
            // the type is forced to a line list even when the input was a strip.
            MakePatternedHairLine3D(ref dd, ref coordsW, iColors, linePattern, patternScale, separateLines);
            dd.Type = DrawDataType3D.LineListPrimitives;
            }
          }
        else
          {
          dd.PrimitiveVertices = null;
          }
        }
      else if( eDataType == DrawDataType3D.LineStripDxLine )
        {
        // Each strip segment becomes a cylinder whose colour blends from the start point's colour
        // to the end point's colour.
        dd.Type = DrawDataType3D.TriangleListPrimitives;

        int iSlices = (int)(20 * width);
        if( iSlices < 3 )
          iSlices = 3;

        int iCount = coordsW.Length;

        if( linePattern == LinePattern.Solid )
          {
          // One cylinder per consecutive pair, so aColors must cover every index up to iCount - 1.
          DrawData3DDirectX[] aDD = new DrawData3DDirectX[iCount - 1];
          Parallel.For(0, iCount - 1, SM.DefaultParallelOptions,
            delegate(int i)
            {
            SharpDX.Vector3 vPos = coordsW[i];
            SharpDX.Vector3 vDiff = coordsW[i + 1] - coordsW[i];

            int iArgb1 = aColors[i].ToArgb();
            int iArgb2 = aColors[i + 1].ToArgb();

            DrawData3DDirectX ddCyl = (DrawData3DDirectX)CreateCylinderFor3DLine(width, width, vDiff.Length(), iSlices, 1, iArgb1, iArgb2);

            SharpDX.Matrix mTrans = SharpDX.Matrix.Translation(vPos + vDiff / 2.0f);
            SharpDX.Vector3 vJoint = new SharpDX.Vector3(vDiff.X, vDiff.Y, vDiff.Z);
            vJoint.Normalize();

            float angleY = (float)Math.Atan2(vJoint.X, vJoint.Z);
            float angleX = (float)(Math.Acos(vJoint.Y) + RenderingEngineBase.PI_Per2Double );
            SharpDX.Matrix mRot = SharpDX.Matrix.RotationYawPitchRoll(angleY, angleX, 0);
            ApplyTransform(ref ddCyl, ref mRot, ref mTrans);
            aDD[i] = ddCyl;
            });

          dd.Dispose();
          dd = (DrawData3DDirectX)CombineDrawData(new List<DrawData3DDirectX>(aDD));
          }
        else
          {
          iCount = aColors.Length;
          int[] iColors = new int[iCount];
          for( int i = 0; i < iCount; i++ )
            iColors[i] = aColors[i].ToArgb();

          // The colour array passed here lets each dash endpoint carry its own colour, which is
          // then read back from aCoords.
          Vector3ColorInt[] aCoords = CreatePatterned3DHairLine(coordsW, null, separateLines, linePattern, patternScale,
                                                  iColors);
          iCount = aCoords.Length;
          DrawData3DDirectX[] aDD = new DrawData3DDirectX[Math.Max(iCount - 1, 0)];
          // Only the iCount / 2 complete endpoint pairs are turned into cylinders.
          Parallel.For(0, iCount / 2, SM.DefaultParallelOptions,
            delegate(int i)
            {
            SharpDX.Vector3 vPos = aCoords[i * 2].Position;
            SharpDX.Vector3 vDiff = aCoords[i * 2 + 1].Position - aCoords[i * 2].Position;

            int iArgb1 = aCoords[i * 2].Color;
            int iArgb2 = aCoords[i * 2 + 1].Color;

            DrawData3DDirectX ddCyl = (DrawData3DDirectX)CreateCylinderFor3DLine(width, width, vDiff.Length(), iSlices, 1, iArgb1, iArgb2);

            SharpDX.Matrix mTrans = SharpDX.Matrix.Translation(vPos + vDiff / 2.0f);
            SharpDX.Vector3 vJoint = new SharpDX.Vector3(vDiff.X, vDiff.Y, vDiff.Z);
            vJoint.Normalize();

            float angleY = (float)Math.Atan2(vJoint.X, vJoint.Z);
            float angleX = (float)(Math.Acos(vJoint.Y) + RenderingEngineBase.PI_Per2Double);
            SharpDX.Matrix mRot = SharpDX.Matrix.RotationYawPitchRoll(angleY, angleX, 0);
            
            ApplyTransform(ref ddCyl, ref mRot, ref mTrans);
            aDD[i] = ddCyl;
            });

          dd.Dispose();
          dd = (DrawData3DDirectX)CombineDrawData(new List<DrawData3DDirectX>(aDD));
          }
        }
      else if( eDataType == DrawDataType3D.LinesDxLine )
        {
        // This branch builds cylinders one after another into a list instead of in parallel, and
        // it uses CreateCylinder rather than CreateCylinderFor3DLine.
        int iSlices = (int)(20 * width);
        if( iSlices < 3 )
          iSlices = 3;

        int iCount = coordsW.Length;
        List<DrawData3DDirectX> aDD = new List<DrawData3DDirectX>(iCount);

        // Pattern
        if( linePattern != LinePattern.Solid )
          {
          iCount = aColors.Length;
          int[] iColors = new int[iCount];
          for( int i = 0; i < iCount; i++ )
            iColors[i] = aColors[i].ToArgb();

          Vector3ColorInt[] aCoords = CreatePatterned3DHairLine(coordsW, null, separateLines, linePattern, patternScale,
                                                  iColors);
          // Steps through dash endpoint pairs. The bound Length - 1 skips an odd trailing entry,
          // e.g. 7 entries give pairs starting at 0, 2 and 4.
          for( int i = 0; i < aCoords.Length - 1; i += 2 )
            {
            SharpDX.Vector3 vPos = aCoords[i].Position;
            SharpDX.Vector3 vDiff = aCoords[i + 1].Position - vPos;

            DrawData3DDirectX ddCyl = (DrawData3DDirectX)CreateCylinder(width, width, vDiff.Length(), iSlices, 1, aCoords[i].Color, aCoords[i + 1].Color);

            SharpDX.Matrix mTrans = SharpDX.Matrix.Translation(vPos + vDiff / 2.0f);
            vDiff.Normalize();

            float angleY = (float)Math.Atan2(vDiff.X, vDiff.Z);
            float angleX = (float)(Math.Acos(vDiff.Y) + RenderingEngineBase.PI_Per2Double);
            SharpDX.Matrix mRot = SharpDX.Matrix.RotationYawPitchRoll(angleY, angleX, 0);

            ApplyTransform(ref ddCyl, ref mRot, ref mTrans);
            aDD.Add(ddCyl);
            }
          }
        // Solid pattern
        else
          {
          // Pairs points (0,1), (2,3) and so on, each coloured from its two endpoints. An odd last
          // point is skipped.
          for( int i = 0; i < iCount - 1; i += 2 )
            {
            SharpDX.Vector3 vPos = coordsW[i];
            SharpDX.Vector3 vDiff = coordsW[i + 1] - vPos;

            DrawData3DDirectX ddCyl = (DrawData3DDirectX)CreateCylinder(width, width, vDiff.Length(), iSlices, 1, 
                                                                          aColors[i].ToArgb(), aColors[i + 1].ToArgb());

            SharpDX.Matrix mTrans = SharpDX.Matrix.Translation(vPos + vDiff / 2.0f);
            vDiff.Normalize();

            float angleY = (float)Math.Atan2(vDiff.X, vDiff.Z);
            float angleX = (float)(Math.Acos(vDiff.Y) + RenderingEngineBase.PI_Per2Double);
            SharpDX.Matrix mRot = SharpDX.Matrix.RotationYawPitchRoll(angleY, angleX, 0);

            ApplyTransform(ref ddCyl, ref mRot, ref mTrans);
            aDD.Add(ddCyl);
            }
          }
        // Combine into vertex buffer.

        dd.Dispose();
        // The merged cylinders replace the disposed draw data, whose LinesDxLine type no longer
        // applies.
        dd = (DrawData3DDirectX)CombineDrawData(aDD);
        }

      return dd;
      }

    /// <summary>
    /// Builds a rectangle of width by height centred on the origin in the XZ plane at Y = 0, either
    /// textured or filled with the material's diffuse colour. The result is returned through dd,
    /// and the texture argument is not touched here.
    /// </summary>
    public override void MakeRectangleDrawData3D(double width, double height, int imageAlpha,
      bool useImage, BitmapFillLayout fillLayout, int imageWidth, int imageHeight, IBitmapData image, 
      int tileCountWidth, int tileCountHeight, 
      Material material, SharpDX.Vector3 cameraLocation, ref int texture, ref DrawData dd)
      {
      DrawData3DDirectX ddLocal = new DrawData3DDirectX(this);
      ddLocal.Type = DrawDataType3D.TriangleListPrimitives;
      // For width 4 and height 2, x runs from bx = -2 to dx = 2 and z runs from cy = 1 to ey = -1.
      float hy = (float)(height / 2.0);
      float ax = (float)(width / 2.0);
      float bx = -ax;
      float cy = hy, dx = ax, ey = -hy, fx = bx;

      // Two triangles share the corner (bx, cy) and the diagonal to (dx, ey): the first covers the
      // top-right half and the second covers the bottom-left half.
      SharpDX.Vector3[] av = new SharpDX.Vector3[]
        {
        new SharpDX.Vector3(bx, 0, cy),
        new SharpDX.Vector3(dx, 0, cy),
        new SharpDX.Vector3(dx, 0, ey),
        new SharpDX.Vector3(bx, 0, cy),
        new SharpDX.Vector3(dx, 0, ey),
        new SharpDX.Vector3(fx, 0, ey)
        };

      if( useImage )
        {
        float dMaxU = 1; float dMaxV = 1;
        // In this mode texture coordinates stay within the maxima computed from the image size, so
        // tiling must be done with geometry.
        if( m_bRequirePowerOf2TextureSize )
          {
          SizeFloat s = image.GetSize();
          int w = (int)s.Width;
          int h = (int)s.Height;
          TextureCoordinateMaxForNonPow2(w, h, out dMaxU, out dMaxV);

          // These texture coordinates match the six corners of av one-to-one.
          PointFloat[] a = new PointFloat[]
          {
          new PointFloat(0.0f, 0.0f),
          new PointFloat(dMaxU, 0.0f),
          new PointFloat(dMaxU, dMaxV),
          new PointFloat(0.0f, 0.0f),
          new PointFloat(dMaxU, dMaxV),
          new PointFloat(0.0f, dMaxV)
          };

          // Each tile gets its own two triangles carrying the full texture range. For example, 2
          // by 3 tiles give 2 * 3 * 2 * 3 = 36 vertices, and width 4 gives tiles 2 wide starting
          // at x = -2.
          if( fillLayout == BitmapFillLayout.Tile )
            {
            int n = tileCountWidth * tileCountHeight * 2 * 3;
            ddLocal.PositionNormalTextured = new PositionNormalTextured[n];

            int c = 0;
            float tileW = (float)width / tileCountWidth;
            float tileH = (float)height / tileCountHeight;

            for( int i = 0; i < tileCountWidth; i++ )
              {
              float x = bx + i * tileW;
              float x2 = x + tileW;

              for( int j = 0; j < tileCountHeight; j++ )
                {
                // Rows run from cy downwards in z, matching the order of the single-quad corners.
                float y1 = cy - j * tileH;
                float y2 = y1 - tileH;

                ddLocal.PositionNormalTextured[c].Position.X = x;
                ddLocal.PositionNormalTextured[c].Position.Y = 0;
                ddLocal.PositionNormalTextured[c].Position.Z = y1;
                ddLocal.PositionNormalTextured[c].Tuv.X = a[0].X;
                ddLocal.PositionNormalTextured[c].Tuv.Y = a[0].Y;
                c++;

                ddLocal.PositionNormalTextured[c].Position.X = x2;
                ddLocal.PositionNormalTextured[c].Position.Y = 0;
                ddLocal.PositionNormalTextured[c].Position.Z = y1;
                ddLocal.PositionNormalTextured[c].Tuv.X = a[1].X;
                ddLocal.PositionNormalTextured[c].Tuv.Y = a[1].Y;
                c++;

                ddLocal.PositionNormalTextured[c].Position.X = x2;
                ddLocal.PositionNormalTextured[c].Position.Y = 0;
                ddLocal.PositionNormalTextured[c].Position.Z = y2;
                ddLocal.PositionNormalTextured[c].Tuv.X = a[2].X;
                ddLocal.PositionNormalTextured[c].Tuv.Y = a[2].Y;
                c++;

                ddLocal.PositionNormalTextured[c].Position.X = x;
                ddLocal.PositionNormalTextured[c].Position.Y = 0;
                ddLocal.PositionNormalTextured[c].Position.Z = y1;
                ddLocal.PositionNormalTextured[c].Tuv.X = a[3].X;
                ddLocal.PositionNormalTextured[c].Tuv.Y = a[3].Y;
                c++;

                ddLocal.PositionNormalTextured[c].Position.X = x2;
                ddLocal.PositionNormalTextured[c].Position.Y = 0;
                ddLocal.PositionNormalTextured[c].Position.Z = y2;
                ddLocal.PositionNormalTextured[c].Tuv.X = a[4].X;
                ddLocal.PositionNormalTextured[c].Tuv.Y = a[4].Y;
                c++;

                ddLocal.PositionNormalTextured[c].Position.X = x;
                ddLocal.PositionNormalTextured[c].Position.Y = 0;
                ddLocal.PositionNormalTextured[c].Position.Z = y2;
                ddLocal.PositionNormalTextured[c].Tuv.X = a[5].X;
                ddLocal.PositionNormalTextured[c].Tuv.Y = a[5].Y;
                c++;
                }
              }
            }
          else
            {
            ddLocal.PositionNormalTextured = new PositionNormalTextured[6];
            for( int i = 0; i < 6; i++ )
              {
              ddLocal.PositionNormalTextured[i].Position.X = av[i].X;
              ddLocal.PositionNormalTextured[i].Position.Y = av[i].Y;
              ddLocal.PositionNormalTextured[i].Position.Z = av[i].Z;
              ddLocal.PositionNormalTextured[i].Tuv.X = a[i].X;
              ddLocal.PositionNormalTextured[i].Tuv.Y = a[i].Y;
              }
            }
          }
        else
          {
          // Without the power-of-two requirement the quad keeps six vertices and expresses tiling
          // through texture coordinates up to the tile counts, e.g. 3 by 2 tiles give u up to 3
          // and v up to 2.
          if( fillLayout == BitmapFillLayout.Tile )
            {
            dMaxU = tileCountWidth;
            dMaxV = tileCountHeight;
            }
          PointFloat[] a = new PointFloat[]
          {
          new PointFloat(0.0f, 0.0f),
          new PointFloat(dMaxU, 0.0f),
          new PointFloat(dMaxU, dMaxV),
          new PointFloat(0.0f, 0.0f),
          new PointFloat(dMaxU, dMaxV),
          new PointFloat(0.0f, dMaxV)
          };

          ddLocal.PositionNormalTextured = new PositionNormalTextured[6];
          for( int i = 0; i < 6; i++ )
            {
            ddLocal.PositionNormalTextured[i].Position.X = av[i].X;
            ddLocal.PositionNormalTextured[i].Position.Y = av[i].Y;
            ddLocal.PositionNormalTextured[i].Position.Z = av[i].Z;
            ddLocal.PositionNormalTextured[i].Tuv.X = a[i].X;
            ddLocal.PositionNormalTextured[i].Tuv.Y = a[i].Y;
            }
          }

        ddLocal.Type = DrawDataType3D.TexturedTriangleListPrimitives;

        // Normals are computed first so that their direction can be compared with the camera.
        CalculateNormalsPositionNormalTextured(ddLocal.PositionNormalTextured, true);

        // The length check guards against zero tile counts, which leave the vertex array empty. If
        // the angle between the first normal and the direction from the camera to the first vertex
        // is below PI_Per2Double, all normals are flipped.
        if( ddLocal.PositionNormalTextured.Length > 0 && CalcAngleBetweenVectors(ddLocal.PositionNormalTextured[0].Normal, ddLocal.PositionNormalTextured[0].Position - cameraLocation) < (PI_Per2Double) )
          FlipNormals(ddLocal.PositionNormalTextured);
        }
      // Image not used
      else
        {
        // Without an image the rectangle uses coloured vertices with normals, all in the
        // material's diffuse colour.
        ddLocal.Type = DrawDataType3D.TriangleListPrimitives;
        int argbColored = material.m_diffuseColor.ToArgb();
        ddLocal.PrimitiveVerticesWithNormals = new PositionNormalColored[6];
        for( int i = 0; i < 6; i++ )
          {
          ddLocal.PrimitiveVerticesWithNormals[i].Position.X = av[i].X;
          ddLocal.PrimitiveVerticesWithNormals[i].Position.Y = av[i].Y;
          ddLocal.PrimitiveVerticesWithNormals[i].Position.Z = av[i].Z;
          ddLocal.PrimitiveVerticesWithNormals[i].Color = argbColored;
          }
        CalculateNormalsForNonIndexedTriangleList(ddLocal.PrimitiveVerticesWithNormals, true);

        // Same camera test as the textured branch. No length check is needed because this array
        // always holds six vertices.
        if( CalcAngleBetweenVectors(ddLocal.PrimitiveVerticesWithNormals[0].Normal, ddLocal.PrimitiveVerticesWithNormals[0].Position - cameraLocation) < PI_Per2Double )
          FlipNormals(ddLocal.PrimitiveVerticesWithNormals);
        }

      dd = ddLocal;
      }

    /// <summary>
    /// Builds a dot list with one shared colour. The count argument only decides between the
    /// parallel and sequential loop, while the number of vertices always comes from coordsW.Length.
    /// </summary>
    public override DrawData MakePointDrawData3D(PointFloat3DWithIndex[] coordsW, 
      ColorRD color, int count)
      {
      DrawData3DDirectX dd = new DrawData3DDirectX(this);
      dd.Type = DrawDataType3D.Dots;
      int iCount = coordsW.Length;
      PositionColored[] aVertices = new PositionColored[iCount];
      int argbColored = color.ToArgb();

      // Small inputs use a plain loop; the parallel loop is used only when count exceeds
      // c_ParallelForMinCount.
      if (RenderingEngineBase.c_ParallelForMinCount < count)
      {
        Parallel.For(0, iCount, SM.DefaultParallelOptions,
          delegate(int i)
          {
            aVertices[i].Color = argbColored;
            aVertices[i].X = coordsW[i].X;
            aVertices[i].Y = coordsW[i].Y;
            aVertices[i].Z = coordsW[i].Z;
          });
      }
      else
      {
        for (int i = 0; i < iCount; i++)
        {
          aVertices[i].Color = argbColored;
          aVertices[i].X = coordsW[i].X;
          aVertices[i].Y = coordsW[i].Y;
          aVertices[i].Z = coordsW[i].Z;
        }
      }
      dd.PrimitiveVertices = aVertices;
      return dd;
      }

    /// <summary>
    /// Same as the single-colour overload, but each dot takes its colour from aColor. aColor must
    /// therefore have at least coordsW.Length entries.
    /// </summary>
    public override DrawData MakePointDrawData3D(PointFloat3DWithIndex[] coordsW, 
      ColorRD[] aColor, int count)
      {
      DrawData3DDirectX dd = new DrawData3DDirectX(this);
      dd.Type = DrawDataType3D.Dots;
      int iCount = coordsW.Length;
      PositionColored[] aVertices = new PositionColored[iCount];

      // As in the other overload, count chooses between parallel and sequential filling, and each
      // iteration writes only its own vertex.
      if (RenderingEngineBase.c_ParallelForMinCount < count)
      {
        Parallel.For(0, iCount, SM.DefaultParallelOptions,
          delegate(int i)
          {
            aVertices[i].Color = aColor[i].ToArgb();
            aVertices[i].X = coordsW[i].X;
            aVertices[i].Y = coordsW[i].Y;
            aVertices[i].Z = coordsW[i].Z;
          });
      }
      else
      {
        for (int i = 0; i < iCount; i++)
        {
          aVertices[i].Color = aColor[i].ToArgb();
          aVertices[i].X = coordsW[i].X;
          aVertices[i].Y = coordsW[i].Y;
          aVertices[i].Z = coordsW[i].Z;
        }
      }

      dd.PrimitiveVertices = aVertices;
      return dd;
      }

    }
  }
