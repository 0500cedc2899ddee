/*
 * Builds CPU-side vertex arrays for simple shapes, each packed into a DrawData11 with topology,
 * vertex array, count, stride and CurrentVectorSource set together. The shapes are 3D cones and
 * cylinders as triangle lists of position, normal and color vertices, a 2D rectangle shaded left,
 * center and right, and 2D elliptical ring sectors. A further method makes a color-blended copy of
 * existing triangle data. Another splits the band between pairs of neighbouring columns into two
 * triangle sets of different colors. The 3D builders fill sector slices in parallel and derive
 * normals only after every position is final. The 2D builders reuse a passed DrawData11 after
 * marking it dirty, or create one and hand it back through the ref parameter.
 */
using System;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.Mathematics.Interop;
using SharpDX.DXGI;
using Device = SharpDX.Direct3D11.Device;
using Matrix = SharpDX.Matrix;
using Vector2 = SharpDX.Vector2;
using Vector3 = SharpDX.Vector3;

namespace ElvaRo.RenderingEngine11
{
  internal partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
  {
    /// <summary>
    /// Rotation keeps the 'Side' vertices order (for using culling)
    /// </summary>
    public override DrawData MakeConeDrawData3D(float radius, float height, int sectorCount, Vector3 center, ColorRD color, bool reversed)
    {
      // All vertices share one ARGB value; the vertex constructor takes it by ref, so it must be a
      // variable, here a local captured by the parallel lambda.
      int iColor = color.ToArgb();
      // The shape is centered vertically on center.Y: center.Y 1 and height 4 give fYMin -1 and
      // fYMax 3, with the base at fYMin unless reversed.
      float
        fYMin = center.Y - height / 2,
        fYMax = center.Y + height / 2,
        fCenterX = center.X,
        fCenterZ = center.Z;
      // Angle step in radians, e.g. sectorCount 8 gives π/4. With sectorCount 0 the step is
      // infinite but the vertex count is 0, so the loop never runs and an empty array is returned.
      double
        dAngleStepOnSector = Math.PI / sectorCount * 2;
      // Six vertices per sector: one base triangle and one side triangle reaching the apex.
      int
        iVertexCount = sectorCount * 6;
      var aPositions = new Vector3Normal3ColorInt[iVertexCount];

      // Each iteration writes only the six slots starting at iSector*6, so iterations never touch
      // the same array element.
      System.Threading.Tasks.Parallel.For(0, sectorCount, SM.DefaultParallelOptions, iSector =>
      {
        // Sector iSector spans iSector*step to (iSector+1)*step; point 1 sits at the start angle
        // and point 2 at the end angle, both on a circle of the given radius in the XZ plane.
        double
          dAngle = (iSector + 1) * dAngleStepOnSector;
        // With 4 sectors the last end angle would be 2π; using 0 gives exactly sector 0's start
        // point, and the start angle -π/2 lands on the same point as 3π/2.
        if (iSector == sectorCount - 1)
          dAngle = 0; // Use the same side vertices on cone start/end to avoid precision issues
        float
          fX1 = fCenterX + (float)(Math.Cos(dAngle - dAngleStepOnSector) * radius),
          fZ1 = fCenterZ + (float)(Math.Sin(dAngle - dAngleStepOnSector) * radius);
        float
          fX2 = fCenterX + (float)(Math.Cos(dAngle) * radius),
          fZ2 = fCenterZ + (float)(Math.Sin(dAngle) * radius);

        var iPos = iSector * 6;
        // Reversed turns the cone upside down: the base triangle moves to fYMax and the apex to
        // fYMin, and every triangle lists points 1 and 2 in the opposite order to the other
        // branch.
        if (reversed)
        {
          aPositions[iPos++] = new Vector3Normal3ColorInt(fCenterX, fYMax, fCenterZ, ref iColor);
          aPositions[iPos++] = new Vector3Normal3ColorInt(fX2, fYMax, fZ2, ref iColor);
          aPositions[iPos++] = new Vector3Normal3ColorInt(fX1, fYMax, fZ1, ref iColor);
          aPositions[iPos++] = new Vector3Normal3ColorInt(fCenterX, fYMin, fCenterZ, ref iColor);
          aPositions[iPos++] = new Vector3Normal3ColorInt(fX1, fYMax, fZ1, ref iColor);
          aPositions[iPos++] = new Vector3Normal3ColorInt(fX2, fYMax, fZ2, ref iColor);
        }
        else
        {
          // Base triangle runs center, point 1, point 2; the side triangle runs apex, point 2,
          // point 1, the opposite rim order.
          aPositions[iPos++] = new Vector3Normal3ColorInt(fCenterX, fYMin, fCenterZ, ref iColor);
          aPositions[iPos++] = new Vector3Normal3ColorInt(fX1, fYMin, fZ1, ref iColor);
          aPositions[iPos++] = new Vector3Normal3ColorInt(fX2, fYMin, fZ2, ref iColor);
          aPositions[iPos++] = new Vector3Normal3ColorInt(fCenterX, fYMax, fCenterZ, ref iColor);
          aPositions[iPos++] = new Vector3Normal3ColorInt(fX2, fYMin, fZ2, ref iColor);
          aPositions[iPos++] = new Vector3Normal3ColorInt(fX1, fYMin, fZ1, ref iColor);
        }
      });

      var dd = new DrawData11(this);
      dd.PrimitiveTopology = PrimitiveTopology.TriangleList;
      dd.V3NCI = aPositions;
      dd.VertexCount = iVertexCount;
      dd.VertexStride = Utilities.SizeOf<Vector3Normal3ColorInt>();
      dd.CurrentVectorSource = DrawData11.VectorSource.V3NCI;
      // Normals are derived from the finished positions, so this call must come after all vertices
      // are written.
      CalculateNormalsForNonIndexedTriangles(dd.V3NCI, true, dd.PrimitiveTopology == PrimitiveTopology.TriangleList);
      return dd;
    }


    /// <summary>
    /// Builds the same non-reversed cone around the origin, spanning -height/2 to +height/2 in Y,
    /// then moves every position through TransformMatrix.
    /// </summary>
    public override DrawData MakeConeDrawData3D(float radius, float height, int sectorCount, Matrix TransformMatrix, ColorRD color)
    {
      var center = new Vector3(0, 0, 0);
      int iColor = color.ToArgb();
      float
        fYMin = center.Y - height / 2,
        fYMax = center.Y + height / 2,
        fCenterX = center.X,
        fCenterZ = center.Z;
      double
        dAngleStepOnSector = Math.PI / sectorCount * 2;
      int
        iVertexCount = sectorCount * 6;
      var aPositions = new Vector3Normal3ColorInt[iVertexCount];

      System.Threading.Tasks.Parallel.For(0, sectorCount, SM.DefaultParallelOptions, iSector =>
      {
        double
          dAngle = (iSector + 1) * dAngleStepOnSector;
        if (iSector == sectorCount - 1)
          dAngle = 0; // Use the same side vertices on cone start/end to avoid precision issues
        float
          fX1 = fCenterX + (float)(Math.Cos(dAngle - dAngleStepOnSector) * radius),
          fZ1 = fCenterZ + (float)(Math.Sin(dAngle - dAngleStepOnSector) * radius);
        float
          fX2 = fCenterX + (float)(Math.Cos(dAngle) * radius),
          fZ2 = fCenterZ + (float)(Math.Sin(dAngle) * radius);

        var iPos = iSector * 6;
        aPositions[iPos++] = new Vector3Normal3ColorInt(fCenterX, fYMin, fCenterZ, ref iColor);
        aPositions[iPos++] = new Vector3Normal3ColorInt(fX1, fYMin, fZ1, ref iColor);
        aPositions[iPos++] = new Vector3Normal3ColorInt(fX2, fYMin, fZ2, ref iColor);
        aPositions[iPos++] = new Vector3Normal3ColorInt(fCenterX, fYMax, fCenterZ, ref iColor);
        aPositions[iPos++] = new Vector3Normal3ColorInt(fX2, fYMin, fZ2, ref iColor);
        aPositions[iPos++] = new Vector3Normal3ColorInt(fX1, fYMin, fZ1, ref iColor);
      });

      // Positions are transformed after the parallel fill is complete. TransformCoordinate treats
      // each as a point with W = 1 and divides by the resulting W.
      for (int i = 0; i < iVertexCount; i++)
      {
        var vector = new Vector3(aPositions[i].Position.X, aPositions[i].Position.Y, aPositions[i].Position.Z);
        Vector3.TransformCoordinate(ref vector, ref TransformMatrix, out vector);
        aPositions[i].Position.X = vector.X;
        aPositions[i].Position.Y = vector.Y;
        aPositions[i].Position.Z = vector.Z;
      }

      var dd = new DrawData11(this);
      dd.PrimitiveTopology = PrimitiveTopology.TriangleList;
      dd.V3NCI = aPositions;
      dd.VertexCount = iVertexCount;
      dd.VertexStride = Utilities.SizeOf<Vector3Normal3ColorInt>();
      dd.CurrentVectorSource = DrawData11.VectorSource.V3NCI;
      // Because normals are computed from the transformed positions, rotation or scaling in
      // TransformMatrix is reflected in them.
      CalculateNormalsForNonIndexedTriangles(dd.V3NCI, true, dd.PrimitiveTopology == PrimitiveTopology.TriangleList);
      return dd;
    }


    /// <summary>
    /// Builds a flat rectangle split at its middle into left and right halves of two triangles
    /// each, colored colorLeft at the left edge, colorCenter on the middle line and colorRight at
    /// the right edge; angle is in degrees.
    /// </summary>
    public override void MakeCylinder(PointFloat anchor, PointFloat center, float width, float height, float angle, ColorRD colorLeft, ColorRD colorCenter, ColorRD colorRight, ref DrawData drawData)
    {
      // A DrawData11 passed in is reused and marked dirty; otherwise a new one is created and
      // returned through drawData.
      var di = drawData as DrawData11;
      if (di == null) { di = new DrawData11(this); drawData = di; }
      else di.MarkVertexDataDirty();

      // Generate matrix with rotation:
      Matrix matrixRotation = Matrix.RotationZ(angle * (float)Math.PI / 180);

      // Twelve vertices: four triangles, two per half.
      var aVertices = new Vector2ColorInt[12];

      // PLACE COORDINATES TO TEMPORARY ARRAY AS CENTER:
      di.PrimitiveTopology = PrimitiveTopology.TriangleList;
      // Convert from proportion to size in space units
      float fXAddition = (0.5f - anchor.X) * width;
      // anchor is a proportion of the size that picks which point of the rectangle lands on the
      // rotation origin. With width 10 and anchor.X 0, fXAddition is 5, so xLeft is 0 and xRight
      // 10, putting the left edge on the origin; anchor.X 0.5 centers it.
      float fYAddition = (anchor.Y - 0.5f) * height;

      // Corners are relative to the anchor point, so the Z rotation below turns the rectangle
      // about that point before it is moved to center.
      float
        xLeft = -width / 2 + fXAddition,
        yBottom = -height / 2 + fYAddition,
        xMiddle = fXAddition,
        xRight = width / 2 + fXAddition,
        yTop = height / 2 + fYAddition;

      // From here fXAddition and fYAddition hold the screen position of the anchor. Y is
      // subtracted below, turning local Y-up into screen Y-down, so anchor.Y 0 (yTop 0, yBottom
      // -height) makes the rectangle extend to larger screen Y from center.Y.
      fXAddition = center.X;
      fYAddition = center.Y;   // Apply center point
      int iColorLeft = colorLeft.ToArgb();
      int iColorRight = colorRight.ToArgb();
      int iColorCenter = colorCenter.ToArgb();
      // Each corner is rotated once and stored in every slot that shares it. The triangles are (0
      // left-bottom, 1 left-top, 2 mid-top), (3 mid-top, 4 mid-bottom, 5 left-bottom), (6
      // mid-bottom, 7 mid-top, 8 right-top) and (9 right-top, 10 right-bottom, 11 mid-bottom).
      Vector2 v = new Vector2(xLeft, yBottom);
      v = Vector2.TransformCoordinate(v, matrixRotation);
      aVertices[0] = new Vector2ColorInt(fXAddition + v.X, fYAddition - v.Y, iColorLeft);
      aVertices[5] = new Vector2ColorInt(fXAddition + v.X, fYAddition - v.Y, iColorLeft);
      v = new Vector2(xLeft, yTop);
      v = Vector2.TransformCoordinate(v, matrixRotation);
      aVertices[1] = new Vector2ColorInt(fXAddition + v.X, fYAddition - v.Y, iColorLeft);
      v = new Vector2(xMiddle, yTop);
      v = Vector2.TransformCoordinate(v, matrixRotation);
      aVertices[2] = new Vector2ColorInt(fXAddition + v.X, fYAddition - v.Y, iColorCenter);
      aVertices[3] = new Vector2ColorInt(fXAddition + v.X, fYAddition - v.Y, iColorCenter);
      aVertices[7] = new Vector2ColorInt(fXAddition + v.X, fYAddition - v.Y, iColorCenter);
      v = new Vector2(xMiddle, yBottom);
      v = Vector2.TransformCoordinate(v, matrixRotation);
      aVertices[4] = new Vector2ColorInt(fXAddition + v.X, fYAddition - v.Y, iColorCenter);
      aVertices[6] = new Vector2ColorInt(fXAddition + v.X, fYAddition - v.Y, iColorCenter);
      aVertices[11] = new Vector2ColorInt(fXAddition + v.X, fYAddition - v.Y, iColorCenter);
      v = new Vector2(xRight, yTop);
      v = Vector2.TransformCoordinate(v, matrixRotation);
      aVertices[8] = new Vector2ColorInt(fXAddition + v.X, fYAddition - v.Y, iColorRight);
      aVertices[9] = new Vector2ColorInt(fXAddition + v.X, fYAddition - v.Y, iColorRight);
      v = new Vector2(xRight, yBottom);
      v = Vector2.TransformCoordinate(v, matrixRotation);
      aVertices[10] = new Vector2ColorInt(fXAddition + v.X, fYAddition - v.Y, iColorRight);

      di.V2CI = aVertices;
      di.VertexCount = aVertices.Length;
      di.VertexStride = Utilities.SizeOf<Vector2ColorInt>();
      di.CurrentVectorSource = DrawData11.VectorSource.V2CI;
    }


    /// <summary>
    /// Builds a closed cylinder with the same sector angles as the cone: per sector a bottom cap
    /// triangle, two side triangles forming the wall quad, and a top cap triangle.
    /// </summary>
    public override DrawData MakeCylinderDrawData3D(float radius, float height, int sectorCount, Vector3 center, ColorRD color)
    {
      int iColor = color.ToArgb();
      float
        fYMin = center.Y - height / 2,
        fYMax = center.Y + height / 2,
        fCenterX = center.X,
        fCenterZ = center.Z;
      double
        dAngleStepOnSector = Math.PI / sectorCount * 2;
      // Twelve vertices per sector, e.g. 16 sectors give 192 vertices.
      int
        iVertexCount = sectorCount * 12;
      var aPositions = new Vector3Normal3ColorInt[iVertexCount];

      System.Threading.Tasks.Parallel.For(0, sectorCount, SM.DefaultParallelOptions, iSector =>
      {
        double
          dAngle = (iSector + 1) * dAngleStepOnSector;
        if (iSector == sectorCount - 1)
          dAngle = 0; // Use the same side vertices on cylinder start/end to avoid precision issues
        float
          fX1 = fCenterX + (float)(Math.Cos(dAngle - dAngleStepOnSector) * radius),
          fZ1 = fCenterZ + (float)(Math.Sin(dAngle - dAngleStepOnSector) * radius);
        float
          fX2 = fCenterX + (float)(Math.Cos(dAngle) * radius),
          fZ2 = fCenterZ + (float)(Math.Sin(dAngle) * radius);

        var iPos = iSector * 12;
        // Bottom cap triangle: center, point 1, point 2, all at fYMin.
        aPositions[iPos++] = new Vector3Normal3ColorInt(fCenterX, fYMin, fCenterZ, ref iColor);
        aPositions[iPos++] = new Vector3Normal3ColorInt(fX1, fYMin, fZ1, ref iColor);
        aPositions[iPos++] = new Vector3Normal3ColorInt(fX2, fYMin, fZ2, ref iColor);
        // The wall quad between points 1 and 2 is split along the diagonal from point 1 at the
        // bottom to point 2 at the top, giving (p1 bottom, p1 top, p2 top) and (p2 bottom, p1
        // bottom, p2 top).
        aPositions[iPos++] = new Vector3Normal3ColorInt(fX1, fYMin, fZ1, ref iColor);
        aPositions[iPos++] = new Vector3Normal3ColorInt(fX1, fYMax, fZ1, ref iColor);
        aPositions[iPos++] = new Vector3Normal3ColorInt(fX2, fYMax, fZ2, ref iColor);
        aPositions[iPos++] = new Vector3Normal3ColorInt(fX2, fYMin, fZ2, ref iColor);
        aPositions[iPos++] = new Vector3Normal3ColorInt(fX1, fYMin, fZ1, ref iColor);
        aPositions[iPos++] = new Vector3Normal3ColorInt(fX2, fYMax, fZ2, ref iColor);
        // Top cap lists point 2 before point 1, the reverse of the bottom cap, so the two caps
        // wind oppositely.
        aPositions[iPos++] = new Vector3Normal3ColorInt(fCenterX, fYMax, fCenterZ, ref iColor);
        aPositions[iPos++] = new Vector3Normal3ColorInt(fX2, fYMax, fZ2, ref iColor);
        aPositions[iPos++] = new Vector3Normal3ColorInt(fX1, fYMax, fZ1, ref iColor);
      });

      var dd = new DrawData11(this);
      dd.PrimitiveTopology = PrimitiveTopology.TriangleList;
      dd.V3NCI = aPositions;
      dd.VertexCount = iVertexCount;
      dd.VertexStride = Utilities.SizeOf<Vector3Normal3ColorInt>();
      dd.CurrentVectorSource = DrawData11.VectorSource.V3NCI;
      CalculateNormalsForNonIndexedTriangles(dd.V3NCI, true, dd.PrimitiveTopology == PrimitiveTopology.TriangleList);
      return dd;
    }


    /// <summary>
    /// Fills an angular range of an elliptical ring as a triangle list. width and height are full
    /// axis lengths, angles are in radians, and thickness sets the band width. Outer-edge vertices
    /// get colorOuter and inner-edge vertices colorInner.
    /// </summary>
    public override void MakeEllipseSectorDrawData(PointFloat center, double startAngle, double endAngle, double axisAngle, float width, float height,
      ColorRD colorInner, ColorRD colorOuter, float thickness, ref DrawData drawData)
    {
      // Half the bounding-box diagonal; it is used only to choose the segment count.
      double radius = Math.Sqrt(width * width + height * height) / 2.0;
      // This simplifies to π·sqrt(2·radius). For width = height = 100, radius ≈ 70.71 and the
      // result is about 37.36, so 37 segments. The count ignores the angle range, so a short arc
      // gets as many segments as a full turn.
      int segments = (int)(2.0 * Math.PI * radius / Math.Sqrt(2.0 * radius)); // adaptive segments
      // With too few segments any existing drawData is disposed and the ref set to null, so the
      // caller gets null rather than an empty object.
      if (segments < 1)
      {
        DrawData.DisposeAndNull(ref drawData);
        return;
      }
      // Parameter step per segment; it is negative when endAngle is below startAngle, which walks
      // the arc the other way.
      double deltaAngle = (endAngle - startAngle) / (double)segments;
      var vertices = new Vector2ColorInt[segments * 2 * 3];
      // a and b are the outer semi-axes; a2 and b2 shrink each by thickness/2. Each is clamped at
      // 0, so a thickness of at least both width and height collapses the inner edge to the center
      // and gives a filled pie slice.
      double
        a = width / 2.0,
        b = height / 2.0,
        a2 = (width - thickness) / 2.0,
        b2 = (height - thickness) / 2.0;
      if (a2 < 0)
        a2 = 0;
      if (b2 < 0)
        b2 = 0;
      int
        innerColor = colorInner.ToArgb(),
        outerColor = colorOuter.ToArgb();
      double
        xx = center.X,
        yy = center.Y;
      // The axis rotation is fixed for the whole sector; only the parameter angle changes in the
      // loop.
      float
        cosAngle = (float)Math.Cos(startAngle),
        sinAngle = (float)Math.Sin(startAngle),
        cosAxisAngle = (float)Math.Cos(axisAngle),
        sinAxisAngle = (float)Math.Sin(axisAngle);
      // Point at parameter t on an ellipse rotated by axisAngle φ: x = cx + a·cos t·cos φ − b·sin
      // t·sin φ and y = cy − (a·cos t·sin φ + b·sin t·cos φ). The leading minus flips Y for screen
      // space. (x1, y1) is the outer start point and (x2_, y2_) the inner one.
      float
        x1 = (float)(xx + a * cosAngle * cosAxisAngle - b * sinAngle * sinAxisAngle),
        y1 = (float)(yy - a * cosAngle * sinAxisAngle - b * sinAngle * cosAxisAngle);
      float
        x2_ = (float)(xx + a2 * cosAngle * cosAxisAngle - b2 * sinAngle * sinAxisAngle),
        y2_ = (float)(yy - a2 * cosAngle * sinAxisAngle - b2 * sinAngle * cosAxisAngle);

      // startAngle is reused as the running angle; it is a by-value parameter, so the caller's
      // value is unchanged.
      for (int id = 0; id < segments; id++)
      {
        startAngle += deltaAngle;
        cosAngle = (float)Math.Cos(startAngle);
        sinAngle = (float)Math.Sin(startAngle);
        float x2 = (float)(xx + a * cosAngle * cosAxisAngle - b * sinAngle * sinAxisAngle);
        float y2 = (float)(yy - a * cosAngle * sinAxisAngle - b * sinAngle * cosAxisAngle);
        float x2_2 = (float)(xx + a2 * cosAngle * cosAxisAngle - b2 * sinAngle * sinAxisAngle);
        float y2_2 = (float)(yy - a2 * cosAngle * sinAxisAngle - b2 * sinAngle * cosAxisAngle);
        // The quad between the previous and current edges is split into (inner previous, inner
        // current, outer previous) and (inner current, outer current, outer previous).
        vertices[id * 6 + 0].X = x2_;
        vertices[id * 6 + 0].Y = y2_;
        vertices[id * 6 + 0].Color = innerColor;
        vertices[id * 6 + 1].X = x2_2;
        vertices[id * 6 + 1].Y = y2_2;
        vertices[id * 6 + 1].Color = innerColor;
        vertices[id * 6 + 2].X = x1;
        vertices[id * 6 + 2].Y = y1;
        vertices[id * 6 + 2].Color = outerColor;
        vertices[id * 6 + 3].X = x2_2;
        vertices[id * 6 + 3].Y = y2_2;
        vertices[id * 6 + 3].Color = innerColor;
        vertices[id * 6 + 4].X = x2;
        vertices[id * 6 + 4].Y = y2;
        vertices[id * 6 + 4].Color = outerColor;
        vertices[id * 6 + 5].X = x1;
        vertices[id * 6 + 5].Y = y1;
        vertices[id * 6 + 5].Color = outerColor;
        // The current edge becomes the previous edge of the next segment, so neighbouring segments
        // share exact coordinates.
        x1 = x2;
        y1 = y2;
        x2_ = x2_2;
        y2_ = y2_2;
      }

      // The target object is obtained only after the vertices are built, so the early return above
      // leaves no new object behind.
      var di = drawData as DrawData11;
      if (di == null) { di = new DrawData11(this); drawData = di; }
      else di.MarkVertexDataDirty();

      di.PrimitiveTopology = PrimitiveTopology.TriangleList;
      di.V2CI = vertices;
      di.VertexCount = vertices.Length;
      di.VertexStride = Utilities.SizeOf<Vector2ColorInt>();
      di.CurrentVectorSource = DrawData11.VectorSource.V2CI;
    }


    /// <summary>
    /// Returns a new triangle-list copy whose vertex colors are blended toward colorHighlight by
    /// dGradientPositionPercents through CalcGradient; the source arrays are only read.
    /// </summary>
    public override DrawData MakeHighlightedTriangleDrawData(DrawData data, ColorRD colorHighlight, double dGradientPositionPercents)
    {
      var ddSource = data as DrawData11;
      // Returns null for anything other than a DrawData11 triangle list.
      if (ddSource == null)
        return null;
      if (ddSource.PrimitiveTopology != PrimitiveTopology.TriangleList)
        return null;

      var dd = new DrawData11(this);
      dd.PrimitiveTopology = ddSource.PrimitiveTopology;
      dd.VertexCount = ddSource.VertexCount;
      dd.VertexStride = ddSource.VertexStride;
      dd.CurrentVectorSource = ddSource.CurrentVectorSource;
      int iHighlightColor = colorHighlight.ToArgb();

      // Positions and colours are copied; V3NCI normals are carried over from the source in the
      // copy.
      if (ddSource.V2CI != null)
      {
        int iCount = ddSource.V2CI.Length;
        dd.V2CI = new Vector2ColorInt[iCount];
        // Each index is read and written independently, so the parallel loop needs no
        // coordination.
        System.Threading.Tasks.Parallel.For(0, iCount, SM.DefaultParallelOptions, i =>
        {
          dd.V2CI[i].X = ddSource.V2CI[i].X;
          dd.V2CI[i].Y = ddSource.V2CI[i].Y;
          dd.V2CI[i].Color = CalcGradient(ddSource.V2CI[i].Color, iHighlightColor, dGradientPositionPercents);
        });
      }

      if (ddSource.V3NCI != null)
      {
        int iCount = ddSource.V3NCI.Length;
        dd.V3NCI = new Vector3Normal3ColorInt[iCount];
        System.Threading.Tasks.Parallel.For(0, iCount, SM.DefaultParallelOptions, i =>
        {
          // The whole-struct assignment brings over every field of the vertex; after it only Color
          // differs from the source.
          dd.V3NCI[i] = ddSource.V3NCI[i];
          dd.V3NCI[i].Position.X = ddSource.V3NCI[i].Position.X;
          dd.V3NCI[i].Position.Y = ddSource.V3NCI[i].Position.Y;
          dd.V3NCI[i].Position.Z = ddSource.V3NCI[i].Position.Z;
          dd.V3NCI[i].Color = CalcGradient(ddSource.V3NCI[i].Color, iHighlightColor, dGradientPositionPercents);
        });
      }

      // Instance positions are copied into new arrays, so later edits to either object's arrays do
      // not affect the other.
      if (ddSource.Instance2DPos != null)
      {
        dd.Instance2DPos = new PointFloat[ddSource.Instance2DPos.Length];
        for (int i = 0; i < ddSource.Instance2DPos.Length; i++)
          dd.Instance2DPos[i] = ddSource.Instance2DPos[i];
      }
      if (ddSource.Instance3DPos != null)
      {
        dd.Instance3DPos = new Vector3[ddSource.Instance3DPos.Length];
        for (int i = 0; i < ddSource.Instance3DPos.Length; i++)
          dd.Instance3DPos[i] = ddSource.Instance3DPos[i];
      }
      dd.InstanceCount = ddSource.InstanceCount;

      // Instance data is flagged dirty before UpdateVertexBuffer is called for the new object.
      dd.InstanceDataDirty = true;
      UpdateVertexBuffer(ref dd, false);

      return dd;
    }

    #region MakeStencilForHighLowArea

    /// <summary>
    /// Make 2 DrawData objects forming stencil for 2 area pieces: 
    /// - one filled with fillColor - drawData;
    /// - one filled with reverseColor - revDrawData.
    /// </summary>
    public override void MakeHighLowAreaStencilDrawData(ref DrawData dd, DrawColumnForArea[] aCoords, float deceedCoordinate, float exceedCoordinate, bool xAxisReversed,
      bool makeStencil, ColorRD fillColor, ColorRD reverseFillColor, ref DrawData revDD)
    {
      // Empty input returns with dd and revDD untouched. A single column gives zero pairs, so both
      // outputs are disposed and set to null at the end.
      if (aCoords.Length < 1)
        return;

      // Each output is reused and marked dirty when it is a DrawData11; otherwise a new one is
      // created and assigned through its ref.
      var dd11 = dd as DrawData11;
      if (dd11 == null) { dd11 = new DrawData11(this); dd = dd11; }
      else dd11.MarkVertexDataDirty();

      dd11.PrimitiveTopology = PrimitiveTopology.TriangleList;
      dd11.VertexStride = Utilities.SizeOf<Vector2ColorInt>();
      dd11.CurrentVectorSource = DrawData11.VectorSource.V2CI;

      var revDD11 = revDD as DrawData11;
      if (revDD11 == null) { revDD11 = new DrawData11(this); revDD = revDD11; }
      else revDD.MarkVertexDataDirty();

      revDD11.PrimitiveTopology = PrimitiveTopology.TriangleList;
      revDD11.VertexStride = Utilities.SizeOf<Vector2ColorInt>();
      revDD11.CurrentVectorSource = DrawData11.VectorSource.V2CI;

      // The capacity is only a starting guess; each pair adds three or six vertices.
      var vecList = new System.Collections.Generic.List<Vector2ColorInt>((aCoords.Length - 1) * 2);
      var revVecList = new System.Collections.Generic.List<Vector2ColorInt>((aCoords.Length - 1) * 2);
      // The scratch point arrays are reused every iteration. Each triangle is converted into a new
      // v2ci array before AddRange, so overwriting the points later does not alter entries already
      // added.
      var triangleNormal = new PointFloat[6];
      var partTriangle = new PointFloat[3];
      // n pairs of neighbouring columns; pair i spans column i to column i+1.
      int n = aCoords.Length - 1;

      // In stencil mode both outputs get the same white color.
      if (makeStencil)
        fillColor = reverseFillColor = (ColorRD)ColorRD.White.ToArgb();

      for (int i = 0; i < n; i++)
      {
        // The four Y values of column i are held as maxLow1 (fHighMinY), maxHigh1 (fHighMaxY),
        // minLow1 (fLowMinY) and minHigh1 (fLowMaxY); the "2" names hold those of column i+1.
        float
          maxLow1 = aCoords[i].fHighMinY,
          maxHigh1 = aCoords[i].fHighMaxY,
          minLow1 = aCoords[i].fLowMinY,
          minHigh1 = aCoords[i].fLowMaxY;
        float
          maxLow2 = aCoords[i + 1].fHighMinY,
          maxHigh2 = aCoords[i + 1].fHighMaxY,
          minLow2 = aCoords[i + 1].fLowMinY,
          minHigh2 = aCoords[i + 1].fLowMaxY;
        // Exchanging values if axis reversed:
        if (xAxisReversed)
        {
          // With a reversed axis the two columns' values trade places, so the "1" values belong to
          // column i+1.
          float exchange; // temp variable
          exchange = maxLow1;
          maxLow1 = maxLow2;
          maxLow2 = exchange;
          exchange = maxHigh1;
          maxHigh1 = maxHigh2;
          maxHigh2 = exchange;
          exchange = minLow1;
          minLow1 = minLow2;
          minLow2 = exchange;
          exchange = minHigh1;
          minHigh1 = minHigh2;
          minHigh2 = exchange;
        }

        // Check maximums:
        float
          maxLow11 = minLow1,
          maxHigh11 = minHigh1,
          maxLow22 = maxLow2,
          maxHigh22 = maxHigh2;
        // maxLow11 ends as the smallest and maxHigh11 as the largest of column 1's four values,
        // and maxLow22 and maxHigh22 likewise for column 2. For example, values 5, 9, 3 and 7 give
        // 3 and 9. These extents supply every vertex Y below.
        if (minHigh1 < maxLow11)
          maxLow11 = minHigh1;
        if (maxLow1 < maxLow11)
          maxLow11 = maxLow1;
        if (maxHigh1 < maxLow11)
          maxLow11 = maxHigh1;
        if (maxHigh11 < minLow1)
          maxHigh11 = minLow1;
        if (maxHigh11 < maxLow1)
          maxHigh11 = maxLow1;
        if (maxHigh11 < maxHigh1)
          maxHigh11 = maxHigh1;
        if (minLow2 < maxLow22)
          maxLow22 = minLow2;
        if (maxHigh2 < maxLow22)
          maxLow22 = maxHigh2;
        if (minHigh2 < maxLow22)
          maxLow22 = minHigh2;
        if (maxHigh22 < minHigh2)
          maxHigh22 = minHigh2;
        if (maxHigh22 < minLow2)
          maxHigh22 = minLow2;
        if (maxHigh22 < maxLow2)
          maxHigh22 = maxLow2;

        float
          x1 = aCoords[i].fX,
          x2 = aCoords[i + 1].fX;
        // When reversed, x1 becomes the next column's x minus 0.5 and x2 the current column's x
        // plus 0.5; fX 20 then 10 gives 9.5 and 20.5.
        if (xAxisReversed)
        {
          float exchange = x1;
          x1 = x2 - 0.5f;
          x2 = exchange + 0.5f;
        }
        // Equal x values would give zero-width triangles, so x2 is pushed half a unit right.
        if (x2 == x1)
          x2 += 0.5f;
        // Find out how the triangles representing column's area should be formed:
        maxLow1 = (int)maxLow1;
        // The four values compared below (fHighMinY and fLowMinY of each column) are truncated
        // toward zero, so 10.2 and 10.9 count as equal. Vertex Y values still come from the
        // untruncated extents.
        minLow1 = (int)minLow1;
        minLow2 = (int)minLow2;
        maxLow2 = (int)maxLow2;
        // Branch order matters, since each later test assumes the earlier ones failed. Here
        // fHighMinY ≤ fLowMinY holds at both columns, so the whole quad between the two column
        // extents goes to the fill list.
        if (maxLow1 <= minLow1 && maxLow2 <= minLow2)
        {
          // low1 is above whole of low2
          triangleNormal[0].X = x1;
          triangleNormal[0].Y = maxLow11;
          triangleNormal[1].X = x1;
          triangleNormal[1].Y = maxHigh11;
          triangleNormal[2].X = x2;
          triangleNormal[2].Y = maxHigh22;
          triangleNormal[3].X = x1;
          triangleNormal[3].Y = maxLow11;
          triangleNormal[4].X = x2;
          triangleNormal[4].Y = maxHigh22;
          triangleNormal[5].X = x2;
          triangleNormal[5].Y = maxLow22;

          var v2ci = new Vector2ColorInt[triangleNormal.Length];
          MakeTriangleVector2ColorIntArray(ref v2ci, triangleNormal, fillColor, false);
          vecList.AddRange(v2ci);
        }
        else if (minLow1 < maxLow1 && minLow2 < maxLow2)
        {
          // low2 is above whole of low1
          triangleNormal[0].X = x1;
          // Reached when fLowMinY < fHighMinY at both columns: the same quad goes to the reverse
          // list instead.
          triangleNormal[0].Y = maxLow11;
          triangleNormal[1].X = x1;
          triangleNormal[1].Y = maxHigh11;
          triangleNormal[2].X = x2;
          triangleNormal[2].Y = maxHigh22;
          triangleNormal[3].X = x1;
          triangleNormal[3].Y = maxLow11;
          triangleNormal[4].X = x2;
          triangleNormal[4].Y = maxHigh22;
          triangleNormal[5].X = x2;
          triangleNormal[5].Y = maxLow22;

          var v2ci = new Vector2ColorInt[triangleNormal.Length];
          MakeTriangleVector2ColorIntArray(ref v2ci, triangleNormal, reverseFillColor, false);
          revVecList.AddRange(v2ci);
        }
        else if (maxLow1 < minLow1 && minLow2 < maxLow2)
        {
          // low1 stays above low2 at the start, low2 remains above low1 at the end
          float
            AX = x1, AY = maxLow11,
            BX = x1, BY = maxHigh11,
            CX = x2, CY = maxLow22,
            DX = x2, DY = maxHigh22;
          // The relation flips between the columns (fHighMinY below fLowMinY at column 1, the
          // opposite at column 2). A and B are column 1's extent minimum and maximum; C and D are
          // column 2's.
          PointFloat
            A = new PointFloat(AX, AY),
            B = new PointFloat(BX, BY),
            C = new PointFloat(CX, CY),
            D = new PointFloat(DX, DY),
            X;
          // X, where diagonals A–D and B–C meet, splits the pair: A, B, X is filled and X, D, C
          // gets the reverse color. If they do not meet, X falls back to x1 at the mean of the
          // four Y values, e.g. 2, 8, 4 and 6 give 5.
          bool res = LineIntersection(A, D, B, C, out X);
          if (res == false)
          {
            float height = (AY + BY + CY + DY) / 4;
            X = new PointFloat(AX, height);
          }

          partTriangle[0] = A;
          partTriangle[1] = B;
          partTriangle[2] = X;

          var v2ci = new Vector2ColorInt[partTriangle.Length];
          MakeTriangleVector2ColorIntArray(ref v2ci, partTriangle, fillColor, false);
          vecList.AddRange(v2ci);

          partTriangle[0] = X;
          partTriangle[1] = D;
          partTriangle[2] = C;
          v2ci = new Vector2ColorInt[partTriangle.Length];
          MakeTriangleVector2ColorIntArray(ref v2ci, partTriangle, reverseFillColor, false);
          revVecList.AddRange(v2ci);
        }
        else if (minLow1 == maxLow1)
        {
          // low1 top corners cross low2 top corners
          float
            AX = x1, AY = maxLow11,
            CX = x2, CY = maxLow22,
            DX = x2, DY = maxHigh22;

          // The values are equal at column 1 after truncation: one triangle runs from column 1's
          // minimum to column 2's full extent.
          partTriangle[0].X = AX;
          partTriangle[0].Y = AY;
          partTriangle[1].X = DX;
          partTriangle[1].Y = DY;
          partTriangle[2].X = CX;
          partTriangle[2].Y = CY;

          if (minLow2 < maxLow2)
          {
            var v2ci = new Vector2ColorInt[partTriangle.Length];
            MakeTriangleVector2ColorIntArray(ref v2ci, partTriangle, reverseFillColor, false);
            revVecList.AddRange(v2ci);
          }
          else
          {
            var v2ci = new Vector2ColorInt[partTriangle.Length];
            MakeTriangleVector2ColorIntArray(ref v2ci, partTriangle, fillColor, false);
            vecList.AddRange(v2ci);
          }
        }
        else if (minLow2 == maxLow2)
        {
          float
            AX = x1, AY = maxLow11,
            BX = x1, BY = maxHigh11,
            CX = x2, CY = maxLow22;

          // The values are equal at column 2: one triangle spans column 1's full extent and
          // narrows to column 2's minimum.
          partTriangle[0].X = AX;
          partTriangle[0].Y = AY;
          partTriangle[1].X = BX;
          partTriangle[1].Y = BY;
          partTriangle[2].X = CX;
          partTriangle[2].Y = CY;

          if (maxLow1 < minLow1)
          {
            var v2ci = new Vector2ColorInt[partTriangle.Length];
            MakeTriangleVector2ColorIntArray(ref v2ci, partTriangle, fillColor, false);
            vecList.AddRange(v2ci);
          }
          else
          {
            var v2ci = new Vector2ColorInt[partTriangle.Length];
            MakeTriangleVector2ColorIntArray(ref v2ci, partTriangle, reverseFillColor, false);
            revVecList.AddRange(v2ci);
          }
        }
        else
        {
          // low1 bottom cross low2 top corners
          float
            AX = x1, AY = maxLow11,
            BX = x1, BY = maxHigh11,
            CX = x2, CY = maxLow22,
            DX = x2, DY = maxHigh22;
          // The remaining case is the mirror of the crossing above (fLowMinY below fHighMinY at
          // column 1, the opposite at column 2), so the two triangles swap colors.
          PointFloat
            A = new PointFloat(AX, AY),
            B = new PointFloat(BX, BY),
            C = new PointFloat(CX, CY),
            D = new PointFloat(DX, DY),
            X;
          bool res = LineIntersection(A, D, B, C, out X);

          // If the diagonals do not meet, only A, B, C is drawn, in the reverse color, with no
          // fallback point.
          if (res == true)
          {
            // A, B, X - high
            partTriangle[0] = A;
            partTriangle[1] = B;
            partTriangle[2] = X;
            var v2ci = new Vector2ColorInt[partTriangle.Length];
            MakeTriangleVector2ColorIntArray(ref v2ci, partTriangle, reverseFillColor, false);
            revVecList.AddRange(v2ci);

            // X, D, C - low
            partTriangle[0] = X;
            partTriangle[1] = D;
            partTriangle[2] = C;
            v2ci = new Vector2ColorInt[partTriangle.Length];
            MakeTriangleVector2ColorIntArray(ref v2ci, partTriangle, fillColor, false);
            vecList.AddRange(v2ci);
          }
          else
          {
            // A, B, C
            partTriangle[0] = A;
            partTriangle[1] = B;
            partTriangle[2] = C;
            var v2ci = new Vector2ColorInt[partTriangle.Length];
            MakeTriangleVector2ColorIntArray(ref v2ci, partTriangle, reverseFillColor, false);
            revVecList.AddRange(v2ci);
          }
        }
      }

      // Set results to member variable arrays for drawing later:
      if (vecList != null && 0 < vecList.Count)
      {
        // The new array replaces any previous one, and VertexCount follows its length.
        dd11.V2CI = vecList.ToArray();
        dd11.VertexCount = dd11.V2CI.Length;
      }
      else
      {
        // An empty piece is disposed and its ref set to null, so callers see null rather than an
        // object with no vertices.
        RE11_Extensions.DisposeNullSafe(dd);
        dd = null;
      }

      if (revVecList != null && 0 < revVecList.Count)
      {
        revDD11.V2CI = revVecList.ToArray();
        revDD11.VertexCount = revDD11.V2CI.Length;
      }
      else
      {
        RE11_Extensions.DisposeNullSafe(revDD);
        revDD = null;
      }
    }

    #endregion
  }
}
