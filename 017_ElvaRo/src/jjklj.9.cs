/*
 * Builds and refreshes vertex data for several drawable primitives: a rounded-edge solid of
 * revolution, scatter-point markers, a hexagon marker with a strip index list, and plain triangle
 * lists or strips from point arrays. Each public method either reuses the jjksk passed by ref,
 * when it has the right type, or replaces it with a new jjklc or jjkld. It then fills a vertex
 * array and sets the topology, vertex count and the paired mtraq and mtqzr values. Large point
 * arrays are filled with Parallel.For through per-call state objects (lhkng, lhknh, lhkni) whose
 * loop bodies live on those objects.
 */
using System;

internal partial class jjklj : ElvaRo.RenderingEngine.RenderingEngineBase, jjknq {
  /// <summary>
  /// Draws a half profile in the XY plane, then sweeps it around the Y axis in `slices` steps and
  /// stitches neighbouring copies into a triangle list. The profile runs from a point on the axis
  /// at the top, through a quarter arc, down a straight wall and through a second quarter arc, to a
  /// point on the axis at the bottom. The result is a new jjklc and is never a reused primitive.
  /// </summary>
  public override jjksk mudwq(float radius, float height, float cornerRadius, int slices, int cornerSections, SharpDX.Vector3 center, ElvaRo.RenderingDefinitions.ColorRD color) {
    // The colour is converted once here and written into every vertex, so the whole solid has one
    // colour.
    int startColor = color.mtssf();
    // Limits cornerRadius to the radius, so the arc centre at radius - cornerRadius never crosses
    // the axis.
    if (radius < cornerRadius) {
      cornerRadius = radius;
    }
    // At least one section keeps sectionAngleDelta finite and gives each arc at least its two end
    // points.
    if (cornerSections < 1) {
      cornerSections = 1;
    }
    // topY is the smaller Y value, so the "top" arc is the one at lower Y.
    float topY = center.Y - height / 2f;
    float bottomY = center.Y + height / 2f;
    // Limits the corners to half the height, so the two arcs meet at most at mid-height. With
    // height 4 and cornerRadius 3, the radius becomes 2 and yTopTop equals yBottomBottom, which
    // leaves a wall of zero height.
    if ((bottomY - topY) / 2f < cornerRadius) {
      cornerRadius = (bottomY - topY) / 2f;
    }
    // Y centres of the two corner arcs.
    float yTopTop = (float) (topY + cornerRadius);
    float yBottomBottom = (float) (bottomY - cornerRadius);
    float centerX = center.X;
    float z = center.Z;
    // For example, slices 16 gives a step of π/8, and cornerSections 2 gives an arc step of π/4.
    // With slices 0 the sweep loop never runs and the result holds no vertices.
    double angleSegment = Math.PI / slices * 2d;
    double sectionAngleDelta = Math.PI / cornerSections / 2d;
    // Profile layout: index 0 is the top axis point, 1..cs+1 the top arc, cs+2..2cs+2 the bottom
    // arc, and the last index the bottom axis point. With cornerSections 2 the length is 8.
    int length = 1 + (cornerSections + 1) * 2 + 1;
    var circleVertices = new SharpDX.Vector3[length];
    circleVertices [0] = new SharpDX.Vector3(0f, topY, 0f);
    circleVertices [length - 1] = new SharpDX.Vector3(0f, bottomY, 0f);
    float x = 0, y = 0;
    int veIndex = 1;
    // The top arc starts at 3π/2, where cos is 0 and sin is -1. That puts the first arc point at
    // (radius - cornerRadius, topY), level with the top axis point.
    double sectionAngle = 3 * (Math.PI / 2d);
    for (int section = 0; section < cornerSections + 1; section++) {
      // The last angle is set to exactly 0 instead of the accumulated sum. The arc then ends
      // exactly at (radius, yTopTop), free of rounding drift.
      if (section == cornerSections) {
        sectionAngle = 0d;
      }
      x = radius - cornerRadius + (float) (Math.Cos (sectionAngle) * cornerRadius);
      y = yTopTop + (float) (Math.Sin (sectionAngle) * cornerRadius);
      circleVertices [veIndex].X = x;
      circleVertices [veIndex].Y = y;
      circleVertices [veIndex++].Z = 0f;
      sectionAngle += sectionAngleDelta;
    }
    // The bottom arc runs from angle 0, at (radius, yBottomBottom), around to (radius -
    // cornerRadius, bottomY).
    sectionAngle = 0d;
    for (int section = 0; section < cornerSections + 1; section++) {
      if (section == cornerSections) {
        // As in the top arc, the end angle is set directly so the last point lands exactly on
        // bottomY.
        sectionAngle = PI_Per2Double;
      }
      x = radius - cornerRadius + (float) (Math.Cos (sectionAngle) * cornerRadius);
      y = yBottomBottom + (float) (Math.Sin (sectionAngle) * cornerRadius);
      circleVertices [veIndex].X = x;
      circleVertices [veIndex].Y = y;
      circleVertices [veIndex++].Z = 0f;
      sectionAngle += sectionAngleDelta;
    }
    double angle = 0d;
    // v2 holds the profile at the current angle and v1 holds it at the next angle. The two buffers
    // are swapped after each slice, so each profile is rotated only once.
    SharpDX.Vector3[] v1 = new SharpDX.Vector3[circleVertices.Length];
    SharpDX.Vector3[] v2 = new SharpDX.Vector3[circleVertices.Length];
    // Angle 0 gives an identity rotation, so v2 starts as an untransformed copy of the profile.
    SharpDX.Matrix rotation = SharpDX.Matrix.RotationY ((float) angle);
    SharpDX.Vector3.TransformCoordinate (circleVertices, ref rotation, v2);
    // Each slice emits 3 (top cap) + 6·cs (top arc) + 6 (wall) + 6·cs (bottom arc) + 3 (bottom
    // cap) = 12·cs + 12 vertices. For slices 16 and cs 2 that is 16 · 36 = 576.
    var verts = new jjkjc[slices * ((cornerSections * 2) * 6 + 6 + 6)];
    int vertsIndex = 0;
    for (int side = 0; side < slices; side++) {
      rotation = SharpDX.Matrix.RotationY ((float) (angle + angleSegment));
      // The rotation is about the Y axis through the origin, so X and Z are offset by the centre
      // afterwards. Y is not offset because the profile already includes center.Y.
      SharpDX.Vector3.TransformCoordinate (circleVertices, ref rotation, v1);
      // Top cap triangle: the top axis point, the first arc point of the next profile and that of
      // the current profile.
      verts [vertsIndex].mtpzl.X = v2 [0].X + centerX;
      verts [vertsIndex].mtpzl.Y = v2 [0].Y;
      verts [vertsIndex].mtpzl.Z = v2 [0].Z + z;
      verts [vertsIndex++].mtpzj = startColor;
      verts [vertsIndex].mtpzl.X = v1 [1].X + centerX;
      verts [vertsIndex].mtpzl.Y = v1 [1].Y;
      verts [vertsIndex].mtpzl.Z = v1 [1].Z + z;
      verts [vertsIndex++].mtpzj = startColor;
      verts [vertsIndex].mtpzl.X = v2 [1].X + centerX;
      verts [vertsIndex].mtpzl.Y = v2 [1].Y;
      verts [vertsIndex].mtpzl.Z = v2 [1].Z + z;
      verts [vertsIndex++].mtpzj = startColor;
      int side1 = 0;
      // Each top-arc segment between profile indices s and s+1 becomes two triangles: (v2[s],
      // v1[s], v2[s+1]) and (v2[s+1], v1[s], v1[s+1]).
      for (int section = 0; section < cornerSections; section++) {
        side1 = section + 1;
        verts [vertsIndex].mtpzl.X = v2 [side1].X + centerX;
        verts [vertsIndex].mtpzl.Y = v2 [side1].Y;
        verts [vertsIndex].mtpzl.Z = v2 [side1].Z + z;
        verts [vertsIndex++].mtpzj = startColor;
        verts [vertsIndex].mtpzl.X = v1 [side1].X + centerX;
        verts [vertsIndex].mtpzl.Y = v1 [side1].Y;
        verts [vertsIndex].mtpzl.Z = v1 [side1].Z + z;
        verts [vertsIndex++].mtpzj = startColor;
        verts [vertsIndex].mtpzl.X = v2 [side1 + 1].X + centerX;
        verts [vertsIndex].mtpzl.Y = v2 [side1 + 1].Y;
        verts [vertsIndex].mtpzl.Z = v2 [side1 + 1].Z + z;
        verts [vertsIndex++].mtpzj = startColor;
        verts [vertsIndex].mtpzl.X = v2 [side1 + 1].X + centerX;
        verts [vertsIndex].mtpzl.Y = v2 [side1 + 1].Y;
        verts [vertsIndex].mtpzl.Z = v2 [side1 + 1].Z + z;
        verts [vertsIndex++].mtpzj = startColor;
        verts [vertsIndex].mtpzl.X = v1 [side1].X + centerX;
        verts [vertsIndex].mtpzl.Y = v1 [side1].Y;
        verts [vertsIndex].mtpzl.Z = v1 [side1].Z + z;
        verts [vertsIndex++].mtpzj = startColor;
        verts [vertsIndex].mtpzl.X = v1 [side1 + 1].X + centerX;
        verts [vertsIndex].mtpzl.Y = v1 [side1 + 1].Y;
        verts [vertsIndex].mtpzl.Z = v1 [side1 + 1].Z + z;
        verts [vertsIndex++].mtpzj = startColor;
      }
      // side1 now points at index cs+1, the last top-arc point. The quad below joins it to index
      // cs+2, the first bottom-arc point, and forms the straight outer wall at x = radius.
      side1++;
      verts [vertsIndex].mtpzl.X = v2 [side1].X + centerX;
      verts [vertsIndex].mtpzl.Y = v2 [side1].Y;
      verts [vertsIndex].mtpzl.Z = v2 [side1].Z + z;
      verts [vertsIndex++].mtpzj = startColor;
      verts [vertsIndex].mtpzl.X = v1 [side1].X + centerX;
      verts [vertsIndex].mtpzl.Y = v1 [side1].Y;
      verts [vertsIndex].mtpzl.Z = v1 [side1].Z + z;
      verts [vertsIndex++].mtpzj = startColor;
      verts [vertsIndex].mtpzl.X = v2 [side1 + 1].X + centerX;
      verts [vertsIndex].mtpzl.Y = v2 [side1 + 1].Y;
      verts [vertsIndex].mtpzl.Z = v2 [side1 + 1].Z + z;
      verts [vertsIndex++].mtpzj = startColor;
      verts [vertsIndex].mtpzl.X = v2 [side1 + 1].X + centerX;
      verts [vertsIndex].mtpzl.Y = v2 [side1 + 1].Y;
      verts [vertsIndex].mtpzl.Z = v2 [side1 + 1].Z + z;
      verts [vertsIndex++].mtpzj = startColor;
      verts [vertsIndex].mtpzl.X = v1 [side1].X + centerX;
      verts [vertsIndex].mtpzl.Y = v1 [side1].Y;
      verts [vertsIndex].mtpzl.Z = v1 [side1].Z + z;
      verts [vertsIndex++].mtpzj = startColor;
      verts [vertsIndex].mtpzl.X = v1 [side1 + 1].X + centerX;
      verts [vertsIndex].mtpzl.Y = v1 [side1 + 1].Y;
      verts [vertsIndex].mtpzl.Z = v1 [side1 + 1].Z + z;
      verts [vertsIndex++].mtpzj = startColor;
      // Bottom-arc segments, stitched like the top ones, run from index cs+2 up to 2cs+2.
      for (int section = 0; section < cornerSections; section++) {
        side1++;
        verts [vertsIndex].mtpzl.X = v2 [side1].X + centerX;
        verts [vertsIndex].mtpzl.Y = v2 [side1].Y;
        verts [vertsIndex].mtpzl.Z = v2 [side1].Z + z;
        verts [vertsIndex++].mtpzj = startColor;
        verts [vertsIndex].mtpzl.X = v1 [side1].X + centerX;
        verts [vertsIndex].mtpzl.Y = v1 [side1].Y;
        verts [vertsIndex].mtpzl.Z = v1 [side1].Z + z;
        verts [vertsIndex++].mtpzj = startColor;
        verts [vertsIndex].mtpzl.X = v2 [side1 + 1].X + centerX;
        verts [vertsIndex].mtpzl.Y = v2 [side1 + 1].Y;
        verts [vertsIndex].mtpzl.Z = v2 [side1 + 1].Z + z;
        verts [vertsIndex++].mtpzj = startColor;
        verts [vertsIndex].mtpzl.X = v2 [side1 + 1].X + centerX;
        verts [vertsIndex].mtpzl.Y = v2 [side1 + 1].Y;
        verts [vertsIndex].mtpzl.Z = v2 [side1 + 1].Z + z;
        verts [vertsIndex++].mtpzj = startColor;
        verts [vertsIndex].mtpzl.X = v1 [side1].X + centerX;
        verts [vertsIndex].mtpzl.Y = v1 [side1].Y;
        verts [vertsIndex].mtpzl.Z = v1 [side1].Z + z;
        verts [vertsIndex++].mtpzj = startColor;
        verts [vertsIndex].mtpzl.X = v1 [side1 + 1].X + centerX;
        verts [vertsIndex].mtpzl.Y = v1 [side1 + 1].Y;
        verts [vertsIndex].mtpzl.Z = v1 [side1 + 1].Z + z;
        verts [vertsIndex++].mtpzj = startColor;
      }
      // side1 becomes 2cs+2, the last bottom-arc point, so side1 + 1 is the bottom axis point that
      // closes this cap triangle.
      side1++;
      verts [vertsIndex].mtpzl.X = v2 [side1 + 1].X + centerX;
      verts [vertsIndex].mtpzl.Y = v2 [side1 + 1].Y;
      verts [vertsIndex].mtpzl.Z = v2 [side1 + 1].Z + z;
      verts [vertsIndex++].mtpzj = startColor;
      verts [vertsIndex].mtpzl.X = v2 [side1].X + centerX;
      verts [vertsIndex].mtpzl.Y = v2 [side1].Y;
      verts [vertsIndex].mtpzl.Z = v2 [side1].Z + z;
      verts [vertsIndex++].mtpzj = startColor;
      verts [vertsIndex].mtpzl.X = v1 [side1].X + centerX;
      verts [vertsIndex].mtpzl.Y = v1 [side1].Y;
      verts [vertsIndex].mtpzl.Z = v1 [side1].Z + z;
      verts [vertsIndex++].mtpzj = startColor;
      // Swapping the buffers lets the next slice reuse this slice's rotated profile as its current
      // edge, so v1 is only overwritten by the next transform.
      SharpDX.Vector3[] v3 = v2;
      v2 = v1;
      v1 = v3;
      angle += angleSegment;
    }
    var cylinder = new jjklc (this);
    cylinder.mtran = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
    cylinder.mtqzy = verts;
    // After all loops vertsIndex equals the allocated length, so the count covers every vertex
    // written.
    cylinder.mtrao = vertsIndex;
    // In this file mtraq is set to 28 with mtqzy, 24 with mtqzt and 12 with mtqzv.
    cylinder.mtraq = 28;
    cylinder.mtqzr = jjklc.qmcfl.mtqzy;
    mtrry<jjkjc> (cylinder.mtqzy, true, cylinder.mtran == SharpDX.Direct3D.PrimitiveTopology.TriangleList);
    return cylinder;
  }
  /// <summary>
  /// Fills a scatter primitive for `points` in one of three ways: a shared shape (mtsjr) with the
  /// point list attached, a plain point list, or a marker mesh built around the origin with the
  /// point list attached. The marker's colour slots can be redirected to per-point colours through
  /// coloringTarget.
  /// </summary>
  public override void mttdy(ref jjksk primitive, ElvaRo.RenderingDefinitions.PointFloat[] points, jjkok style, bool simpleFill, bool forcePoints, int[] pointColors = null, ElvaRo.WPF.ChartingMVVM.PointColoringTarget coloringTarget = ElvaRo.WPF.ChartingMVVM.PointColoringTarget.Off) {
    // Per-point colours apply only when a target is chosen and a non-empty colour array is given.
    bool hasIndiems = coloringTarget != ElvaRo.WPF.ChartingMVVM.PointColoringTarget.Off && pointColors != null && pointColors.Length > 0;
    // With no points, the primitive is handed to jjksk.mttrk and nothing else is set up.
    if (points == null || points.Length < 1) {
      jjksk.mttrk(ref primitive);
      return;
    }
    jjkmt fillShape = style.mtsrh;
    int fillCE = style.mtsri;
    bool isFillEmpty = style.mtsrj;
    
    float shapeSize = style.mtqmj;
    float wv = style.mtsrk;
    float wh = style.mtsrs;
    float borderThickness = style.mtsrq;
    int clrEndPointSeries1 = style.mtsrl;
    int clrEndPointSeries2 = style.mtsrm;
    int clrEndPointSeries3 = style.mtsrn;
    int circleSections = style.mtsrt;
    int clrBorder = style.mtsrr;
    jjkms rectangleFillDirection = style.mtsro;
    jjkmp rectangleBorderLineDirection = style.mtsrp;
    float angleOrCornerRadius = style.mtsru;
    jjklc rpScatterPoints = null;
    jjklo rpFillFont = null;
    if (hasIndiems) {
      jjkld rpPointManipulations = null;
      // Any colour slot that already equals the value in dummyForSpecialPalette is moved to
      // `replacement`. Afterwards only the slot chosen by coloringTarget carries that value.
      int dummyForSpecialPalette = 0x010303;
      int replacement = 0x010302;
      if (coloringTarget != ElvaRo.WPF.ChartingMVVM.PointColoringTarget.Off) {
        if (clrEndPointSeries1 == dummyForSpecialPalette) {
          clrEndPointSeries1 = replacement;
        }
        
        if (clrEndPointSeries2 == dummyForSpecialPalette) {
          clrEndPointSeries2 = replacement;
        }
        
        if (clrEndPointSeries3 == dummyForSpecialPalette) {
          clrEndPointSeries3 = replacement;
        }
        
        if (clrBorder == dummyForSpecialPalette) {
          clrBorder = replacement;
        }
        
        // Only one of these four targets can match, so exactly one slot is marked, or none for
        // other target values.
        if (coloringTarget == ElvaRo.WPF.ChartingMVVM.PointColoringTarget.Color1) {
          clrEndPointSeries1 = dummyForSpecialPalette;
        }
        
        if (coloringTarget == ElvaRo.WPF.ChartingMVVM.PointColoringTarget.Color2) {
          clrEndPointSeries2 = dummyForSpecialPalette;
        }
        
        if (coloringTarget == ElvaRo.WPF.ChartingMVVM.PointColoringTarget.Color3) {
          clrEndPointSeries3 = dummyForSpecialPalette;
        }
        
        if (coloringTarget == ElvaRo.WPF.ChartingMVVM.PointColoringTarget.BorderColor) {
          clrBorder = dummyForSpecialPalette;
        }
      }
      
      
      // An existing jjkld is reused and gets muect() first. Assigning it to the jjklc variable
      // shows that jjkld derives from jjklc.
      if (primitive is jjkld) {
        rpScatterPoints = rpPointManipulations = primitive as jjkld;
        rpScatterPoints.muect ();
      } else {
        // Any other primitive type is disposed before being replaced, so its resources are not
        // held by two objects.
        if (primitive != null && primitive != null) {
          ((System.IDisposable) primitive).Dispose ();
        }
        
        rpScatterPoints = rpPointManipulations = new jjkld (this);
        primitive = rpPointManipulations;
      }
      
      rpPointManipulations.mtrbl = pointColors; // copy reference
    } else {
      // A jjkld left from an earlier coloured call also matches here and is reused as it is. This
      // branch does not clear its mtrbl.
      if (primitive is jjklc)
        // is not null already
      {
        rpScatterPoints = primitive as jjklc;
        rpScatterPoints.muect ();
      }
      // create new
      else {
        if (primitive != null) ((System.IDisposable) primitive).Dispose ();
        primitive = rpScatterPoints = new jjklc(this);
      }
    }
    
    // The lookup result is null unless mttqx returns a jjklo for fillCE.
    rpFillFont = mttfk.mttqx (fillCE) as jjklo;
    // The mtsjr shape is built once at the origin into mtqzt. The point array goes into mtrac as
    // separate per-instance data, with a count in mtrap.
    if (fillShape == jjkmt.mtsjr) {
      rpScatterPoints.mtran = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
      rpScatterPoints.mtqzt = mtqkm (new ElvaRo.RenderingDefinitions.PointFloat (0f, 0f), shapeSize, wv, borderThickness, wh, circleSections);
      // When fillCE is non-negative and differs from the stored one, mttqz is called with the old
      // value, the new value is stored, and mttqw(fillCE, 1) is called. An equal fillCE skips all
      // three calls.
      if (0 <= fillCE && rpScatterPoints.mtqah != fillCE) {
        mttfk.mttqz (rpScatterPoints.mtqah);
        rpScatterPoints.mtqah = fillCE;
        mttfk.mttqw (fillCE, 1);
      }
      rpScatterPoints.mtrao = rpScatterPoints.mtqzt.Length;
      rpScatterPoints.mtraq = 24;
      rpScatterPoints.mtqzr = jjklc.qmcfl.mtqzt;
      rpScatterPoints.mtrac = points;
      rpScatterPoints.mttrm = true;
      rpScatterPoints.mtrap = points.Length;
      rpScatterPoints.mtrar = 8;
    }
    else if (borderThickness <= 0 && shapeSize <= 1 && wv <= 1 && simpleFill || forcePoints) {
      rpScatterPoints.mtran = SharpDX.Direct3D.PrimitiveTopology.PointList;
      int len = points.Length;
      var verticesPs = new jjkje[len];
      // Per-point colours are used only when Color1 is targeted and the colour count matches the
      // point count. Otherwise every point gets series colour 1.
      bool usePointColor = hasIndiems && coloringTarget == ElvaRo.WPF.ChartingMVVM.PointColoringTarget.Color1 && pointColors.Length == len;
      for (int n = 0; n < len; n++) {
        if (usePointColor) {
          verticesPs [n].mtpzj = pointColors [n];
        } else {
          verticesPs [n].mtpzj = clrEndPointSeries1;
        }
        verticesPs [n].mtpzo = points [n].X;
        verticesPs [n].mtpzp = points [n].Y;
      }
      rpScatterPoints.mtqzv = verticesPs;
      rpScatterPoints.mtrao = verticesPs.Length;
      rpScatterPoints.mtraq = 12;
      rpScatterPoints.mtqzr = jjklc.qmcfl.mtqzv;
      rpScatterPoints.mttrl = true;
    } else {
      // Marker mesh path: one marker is built around (0, 0) and the point positions are attached
      // as instance data.
      SharpDX.Direct3D.PrimitiveTopology pointMarkerPart = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
      jjkje[] v1 = null;
      jjkje[] v2 = null;
      
      // Outer sizes including the border on both sides. For example, wv 10 and borderThickness 2
      // give 14.
      float wv_wb = wv + 2f * borderThickness;
      float wh_wb = shapeSize + 2f * borderThickness;
      int clrEndPointAndBorder = clrBorder;
      
      rpScatterPoints.mtran = pointMarkerPart;
      switch (fillShape) {
      case jjkmt.mtsjl:
        if (borderThickness > 0) {
          SharpDX.Vector2[] relativeOffsetsTH;
          // With a border, the outer shape is built first at outer size. Its relative offsets are
          // then passed to the fill builder, so the fill fits inside the border.
          v1 = mtqhd (new ElvaRo.RenderingDefinitions.PointFloat (0f, 0f), fillShape, rpFillFont, isFillEmpty, wh_wb, wv_wb, borderThickness, wh, out relativeOffsetsTH, clrEndPointAndBorder);
          v2 = mtqhh (new ElvaRo.RenderingDefinitions.PointFloat (0f, 0f), clrEndPointSeries1, clrEndPointSeries2, rectangleFillDirection, rectangleBorderLineDirection, relativeOffsetsTH);
        } else {
          v2 = mtqhe (new ElvaRo.RenderingDefinitions.PointFloat (0f, 0f), rpFillFont, isFillEmpty, shapeSize, wv, borderThickness, wh, clrEndPointSeries1, clrEndPointSeries2, rectangleFillDirection, rectangleBorderLineDirection);
        }
        break;
      case jjkmt.mtshn:
        if (borderThickness > 0) {
          SharpDX.Vector2[] relativeOffsetsTH;
          v1 = mtqhj (new ElvaRo.RenderingDefinitions.PointFloat (0f, 0f), shapeSize, wv, wh_wb, wv_wb, wh, clrEndPointAndBorder, out relativeOffsetsTH);
          v2 = mtqhk (new ElvaRo.RenderingDefinitions.PointFloat (0f, 0f), rpFillFont, isFillEmpty, shapeSize, wv, borderThickness, wh, clrEndPointSeries1, clrEndPointSeries2, rectangleFillDirection);
        } else {
          v2 = mtqhk (new ElvaRo.RenderingDefinitions.PointFloat (0f, 0f), rpFillFont, isFillEmpty, shapeSize, wv, borderThickness, wh, clrEndPointSeries1, clrEndPointSeries2, rectangleFillDirection);
        }
        break;
      case jjkmt.mtsjp:
        // This builder gets the border colour itself, so it yields a single array and v1 stays
        // null.
        v2 = mtqhl (new ElvaRo.RenderingDefinitions.PointFloat (0f, 0f), shapeSize, wv, borderThickness, wh, clrEndPointSeries1, clrEndPointSeries2, clrEndPointAndBorder, rectangleFillDirection, angleOrCornerRadius);
        break;
      case jjkmt.mtsjq:
        v2 = mtqhi (new ElvaRo.RenderingDefinitions.PointFloat (0f, 0f), fillShape, isFillEmpty, shapeSize, wv, borderThickness, clrEndPointAndBorder, wh, clrEndPointSeries1, clrEndPointSeries2, rectangleFillDirection);
        break;
      case jjkmt.mtsjm:
        if (borderThickness > 0) {
          SharpDX.Vector2[] relativeOffsetsTH;
          v1 = mtqhf (new ElvaRo.RenderingDefinitions.PointFloat (0f, 0f), fillShape, (jjksx)rpFillFont, isFillEmpty, wh_wb, wv_wb, borderThickness, wh, out relativeOffsetsTH, clrEndPointAndBorder);
          v2 = mtqhg (new ElvaRo.RenderingDefinitions.PointFloat (0f, 0f), fillShape, rpFillFont, isFillEmpty, shapeSize, wv, borderThickness, wh, relativeOffsetsTH, clrEndPointSeries1, clrEndPointSeries2, rectangleFillDirection, rectangleBorderLineDirection);
        } else {
          v2 = mtqhf (new ElvaRo.RenderingDefinitions.PointFloat (0f, 0f), fillShape, (jjksx)rpFillFont, isFillEmpty, shapeSize, wv, borderThickness, wh, clrEndPointSeries1, clrEndPointSeries2, rectangleFillDirection, rectangleBorderLineDirection);
        }
        break;
      case jjkmt.mtsjn:
        {
          // mttuv returns another vertex type. Only X, Y and colour are copied into jjkje.
          var v1v2f = mttuv (new ElvaRo.RenderingDefinitions.PointFloat (0f, 0f), fillShape, shapeSize, wv, borderThickness, wh, (jjkls)clrEndPointSeries1, (jjkls)clrEndPointSeries2, (jjkls)clrEndPointSeries3, (jjkls)clrEndPointAndBorder, angleOrCornerRadius);
          int le = v1v2f.Length;
          v2 = new jjkje[le];
          for (int n = 0; n < le; n++) {
            v2 [n].mtpzo = v1v2f [n].mtpzo;
            v2 [n].mtpzp = v1v2f [n].mtpzp;
            v2 [n].mtpzj = v1v2f [n].mtpzj;
          }
          break;
        }
      case jjkmt.mtsjo:
        {
          var v1v2f = mttuv (new ElvaRo.RenderingDefinitions.PointFloat (0f, 0f), fillShape, shapeSize, wv, borderThickness, wh, (jjkls)clrEndPointSeries1, (jjkls)clrEndPointSeries2, (jjkls)clrEndPointSeries3, (jjkls)clrEndPointAndBorder, angleOrCornerRadius);
          int le = v1v2f.Length;
          v2 = new jjkje[le];
          for (int n = 0; n < le; n++) {
            v2 [n].mtpzo = v1v2f [n].mtpzo;
            v2 [n].mtpzp = v1v2f [n].mtpzp;
            v2 [n].mtpzj = v1v2f [n].mtpzj;
          }
          break;
        }
      case jjkmt.mtsje:
        // These outline shapes get only series colour 1 and are later drawn as a line list.
        v2 = mtqli (new ElvaRo.RenderingDefinitions.PointFloat (0f, 0f), fillShape, shapeSize, wv, wh, clrEndPointSeries1);
        break;
      case jjkmt.mtsjf:
        v2 = mtqlf (new ElvaRo.RenderingDefinitions.PointFloat (0f, 0f), fillShape, shapeSize, wv, wh, clrEndPointSeries1);
        break;
      case jjkmt.mtsjj:
        v2 = mtqlh (new ElvaRo.RenderingDefinitions.PointFloat (0f, 0f), fillShape, shapeSize, wv, wh, clrEndPointSeries1);
        break;
      case jjkmt.mtsjk:
        v2 = mtqlg (new ElvaRo.RenderingDefinitions.PointFloat (0f, 0f), fillShape, shapeSize, wv, wh, clrEndPointSeries1);
        break;
      case jjkmt.mtsjg:
        v2 = mtqlj (new ElvaRo.RenderingDefinitions.PointFloat (0f, 0f), fillShape, shapeSize, wv, wh, clrEndPointSeries1);
        break;
      case jjkmt.mtsjh:
        v2 = mtqlk (new ElvaRo.RenderingDefinitions.PointFloat (0f, 0f), fillShape, shapeSize, wv, wh, clrEndPointSeries1);
        break;
      case jjkmt.mtsji:
        v2 = mtqll (new ElvaRo.RenderingDefinitions.PointFloat (0f, 0f), fillShape, shapeSize, wv, wh, clrEndPointSeries1);
        break;
      case jjkmt.mtsjs:
        uint[] indices;
        // The hexagon marker is indexed, so its index array is stored along with the vertices.
        v2 = mtqhc (new ElvaRo.RenderingDefinitions.PointFloat (0f, 0f), shapeSize, wv, wh, (ElvaRo.RenderingDefinitions.ColorRD)clrEndPointSeries1, (ElvaRo.RenderingDefinitions.ColorRD)clrEndPointSeries2, borderThickness, (ElvaRo.RenderingDefinitions.ColorRD)clrEndPointAndBorder, rectangleFillDirection, rectangleBorderLineDirection, out indices);
        rpScatterPoints.mtrae = indices;
        break;
      }
      // Border vertices come first and fill vertices follow in one array.
      if (v1 != null) {
        rpScatterPoints.mtqzv = new jjkje[v1.Length + v2.Length];
        v1.CopyTo (rpScatterPoints.mtqzv, 0);
        v2.CopyTo (rpScatterPoints.mtqzv, v1.Length);
      } else {
        rpScatterPoints.mtqzv = v2;
      }
      
      // The topology is set again here by shape, which replaces the TriangleList set before the
      // switch.
      switch (fillShape) {
      case jjkmt.mtsje:
      case jjkmt.mtsjf:
      case jjkmt.mtsjg:
      case jjkmt.mtsjh:
      case jjkmt.mtsji:
      case jjkmt.mtsjj:
      case jjkmt.mtsjk:
        rpScatterPoints.mtran = SharpDX.Direct3D.PrimitiveTopology.LineList;
        break;
      case jjkmt.mtsjs: // indexed markers
        rpScatterPoints.mtran = SharpDX.Direct3D.PrimitiveTopology.TriangleStrip;
        break;
      default:
        rpScatterPoints.mtran = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
        break;
      }
      
      // mtqzv is null when no case above matched, which gives a count of 0.
      rpScatterPoints.mtrao = rpScatterPoints.mtqzv != null ? rpScatterPoints.mtqzv.Length : 0;
      rpScatterPoints.mtraq = 12;
      rpScatterPoints.mtqzr = jjklc.qmcfl.mtqzv;
      int numberOfPoints = points.Length;
      if (0 < numberOfPoints) {
        rpScatterPoints.mtrac = points;
        rpScatterPoints.mttrm = true;
        rpScatterPoints.mtrap = numberOfPoints;
        rpScatterPoints.mtrar = 8;
      } else {
        rpScatterPoints.mtrac = null;
        rpScatterPoints.mtrap = 0;
      }
    }
    // Every path ends with mttrl set.
    rpScatterPoints.mttrl = true;
  }
  /// <summary>
  /// Builds a hexagon marker for a triangle strip: a centre plus six corners for the fill, and a
  /// 12-vertex ring for the border. Each part is present only when its colour or thickness calls
  /// for it. The second argument (shapeSize at the call site) sets the width, wv the height, and wb
  /// is passed only to the final mttwv step. Returns null vertices and null indices when neither
  /// part is needed.
  /// </summary>
  private jjkje[] mtqhc(ElvaRo.RenderingDefinitions.PointFloat offset
, float wh, float wv, float wb, ElvaRo.RenderingDefinitions.ColorRD clrFill, ElvaRo.RenderingDefinitions.ColorRD clrSeries1
, float borderThickness, ElvaRo.RenderingDefinitions.ColorRD clrBorder
, jjkms rectangleFillDirection, jjkmp rectangleBorderLineDirection, out uint[] indices) {
  // Corners sit at ±halfWidth on the X axis and at ±wh/4 on the top and bottom edges. For wh 8 and
  // wv 6 they are (±4, 0) and (±2, ±3).
  float halfWidth = wh / 2f;
  float wh_quart = wh / 4f;
  float halfHeight = wv / 2f;
  int cfill = clrFill.Color;
  int c1 = clrSeries1.Color;
  // All corner colours default to the series colour. mttsz then sets them, and cfill, from the
  // fill and border directions.
  int c1l = clrSeries1.Color;
  int c1r = c1l, c2l = c1l, c2r = c1l;
  int c1l2 = 0, c1r2 = 0, c2l2 = 0, c2r2 = 0;
  mttsz (rectangleFillDirection, rectangleBorderLineDirection, cfill, c1, ref cfill, ref c1l2, ref c2l2, ref c1r2, ref c2r2, ref c1l, ref c1r, ref c2r, ref c2l);
  // The fill part exists only when the fill colour is nonzero.
  bool hasTexture = clrFill.Color != 0 || clrFill.Color != 0;
  // Fill and border together give 7 + 12 = 19 vertices. The border ring starts at index pl.
  var vertices = new jjkje[(hasTexture ? 7 : 0) + (0f < borderThickness ? 12 : 0)];
  if (vertices == null || vertices.Length == 0) {
    indices = null;
    return null;
  }
  // Fill and border together give 13 + 2 + 14 = 29 indices. The 2 extra slots exist only when both
  // parts are present.
  indices = new uint[(hasTexture ? 13 : 0) + (hasTexture && 0f < borderThickness ? 2 : 0) + (0f < borderThickness ? 14 : 0)];
  uint pl = 0;
  int ml = 0;
  if (hasTexture) {
    vertices [0] = new jjkje(0f, 0f, cfill); // center 0
    vertices [1] = new jjkje(halfWidth, 0f, c1r2); // 1
    vertices [2] = new jjkje(wh_quart, -halfHeight, c1r); // 2
    vertices [3] = new jjkje(-wh_quart, -halfHeight, c1l); // 3
    vertices [4] = new jjkje(-halfWidth, 0f, c1l2); // 4
    vertices [5] = new jjkje(-wh_quart, halfHeight, c2l); // 5
    vertices [6] = new jjkje(wh_quart, halfHeight, c2r); // 6
    pl = 7;
    // The centre alternates with the corners. As a strip this yields the fan triangles 0-1-2,
    // 0-2-3, 0-3-4, 0-4-5, 0-5-6 and 0-6-1, and the windows (0,3,0), (0,4,0), (0,5,0) and (0,6,0)
    // collapse to zero area. 0-1-2 is emitted twice.
    indices [ml++] = 0;
    indices [ml++] = 1;
    indices [ml++] = 2;
    indices [ml++] = 0;
    indices [ml++] = 3;
    indices [ml++] = 0;
    indices [ml++] = 4;
    indices [ml++] = 0;
    indices [ml++] = 5;
    indices [ml++] = 0;
    indices [ml++] = 6;
    indices [ml++] = 0;
    indices [ml++] = 1;
  }
  if (0f < borderThickness) {
    float quarterHeight = wv / 4f;
    ElvaRo.RenderingDefinitions.PointFloat innerCorner, innerSide;
    // mttwt derives the inner corner and inner side points of the ring from the outer size and
    // borderThickness.
    mttwt (wh, wv, borderThickness, halfWidth, wh_quart, halfHeight, quarterHeight, out innerCorner, out innerSide);
    int cborder = clrBorder.Color;
    // The ring interleaves the six outer hexagon corners with the inner points, all in the border
    // colour.
    vertices [pl + 0] = new jjkje(innerSide.X, 0f, cborder);
    vertices [pl + 1] = new jjkje(halfWidth, 0f, cborder);
    vertices [pl + 2] = new jjkje(wh_quart, -halfHeight, cborder);
    vertices [pl + 3] = new jjkje(innerCorner.X, innerCorner.Y, cborder);
    vertices [pl + 4] = new jjkje(-wh_quart, -halfHeight, cborder);
    vertices [pl + 5] = new jjkje(-innerCorner.X, innerCorner.Y, cborder);
    vertices [pl + 6] = new jjkje(-halfWidth, 0f, cborder);
    vertices [pl + 7] = new jjkje(-innerSide.X, 0f, cborder);
    vertices [pl + 8] = new jjkje(-wh_quart, halfHeight, cborder);
    vertices [pl + 9] = new jjkje(-innerCorner.X, -innerCorner.Y, cborder);
    vertices [pl + 10] = new jjkje(wh_quart, halfHeight, cborder);
    vertices [pl + 11] = new jjkje(innerCorner.X, -innerCorner.Y, cborder);
    // mttwu writes the border indices from position ml onward, for vertices that start at pl.
    mttwu (indices, pl, ml);
  }
  // mttwv runs last, after both parts are written, with the offset and wb.
  mttwv (vertices, offset, wb);
  return vertices;
}
  public override void mtteb(ref jjksk primitive, ElvaRo.RenderingDefinitions.PointFloat[] points, ElvaRo.RenderingDefinitions.ColorRD color, bool keepOrder) {
    mtteb(ref primitive, points, color.Color, keepOrder);
  }
  /// <summary>
  /// A reused primitive keeps its topology. This overload still resets mtraq and mtqzr on every
  /// call.
  /// </summary>
  public override void mtteb(ref jjksk primitive, ElvaRo.RenderingDefinitions.PointFloat[] points, ElvaRo.RenderingDefinitions.ColorRD[] colors, bool keepOrder) {
    jjklc triangles = primitive as jjklc;
    if (triangles == null) {
      triangles = new jjklc (this);
      triangles.mtran = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
      primitive = triangles;
    }
    // The colour-array form of mtrqf fills the vertices, and may replace the array through ref.
    mtrqf (ref triangles.mtqzv, points, colors, keepOrder);
    triangles.mtrao = triangles.mtqzv.Length;
    triangles.mtraq = 12;
    triangles.mtqzr = jjklc.qmcfl.mtqzv;
    // muect runs after the arrays and counts are set.
    triangles.muect ();
  }
  /// <summary>
  /// Copies points into a triangle-list vertex array in one colour, and reuses the given array when
  /// its length matches. When normalizeRgbas is false, each triangle's winding is reversed. Only
  /// whole triangles are written, so with 7 points vertices 0–5 are filled and index 6 is left as
  /// it was.
  /// </summary>
  private static void mtrqf(ref jjkje[] vertices, ElvaRo.RenderingDefinitions.PointFloat[] rpPoints, ElvaRo.RenderingDefinitions.ColorRD cEnd, bool normalizeRgbas) {
    lhkng state = new lhkng {
      mtqpt = rpPoints
    };
    int les = state.mtqpt.Length;
    state.mtqmd = vertices;
    // A new array is allocated on size change, and the caller's reference is updated through ref.
    if (state.mtqmd == null || state.mtqmd.Length != les) {
      state.mtqmd = new jjkje[les];
      vertices = state.mtqmd;
    }
    
    state.mtqmk = cEnd.mtssf ();
    if (normalizeRgbas) {
      // Below 1000 points a plain loop is used. Larger inputs go through Parallel.For, one
      // iteration per triangle.
      if (les < 1000) {
        for (int n = 0; n < les / 3; n++) {
          state.mtqmd [n * 3].mtpzo = state.mtqpt [n * 3].X;
          state.mtqmd [n * 3].mtpzp = state.mtqpt [n * 3].Y;
          state.mtqmd [n * 3].mtpzj = state.mtqmk;
          state.mtqmd [n * 3 + 1].mtpzo = state.mtqpt [n * 3 + 1].X;
          state.mtqmd [n * 3 + 1].mtpzp = state.mtqpt [n * 3 + 1].Y;
          state.mtqmd [n * 3 + 1].mtpzj = state.mtqmk;
          state.mtqmd [n * 3 + 2].mtpzo = state.mtqpt [n * 3 + 2].X;
          state.mtqmd [n * 3 + 2].mtpzp = state.mtqpt [n * 3 + 2].Y;
          state.mtqmd [n * 3 + 2].mtpzj = state.mtqmk;
        }
        return;
      }
      
      // jjkim.mtpwk fills the ParallelOptions argument, and state.mtrxe is the loop body that
      // reads the same state fields.
      System.Threading.Tasks.Parallel.For (0, les / 3, jjkim.mtpwk, state.mtrxe);
      return;
    }
    
    if (les < 1000) {
      // The second and third points are swapped, so a triangle (a, b, c) is stored as (a, c, b),
      // with the opposite winding.
      for (int n = 0; n + 2 < les; n += 3) {
        state.mtqmd [n].mtpzo = state.mtqpt [n].X;
        state.mtqmd [n].mtpzp = state.mtqpt [n].Y;
        state.mtqmd [n].mtpzj = state.mtqmk;
        state.mtqmd [n + 1].mtpzo = state.mtqpt [n + 2].X;
        state.mtqmd [n + 1].mtpzp = state.mtqpt [n + 2].Y;
        state.mtqmd [n + 1].mtpzj = state.mtqmk;
        state.mtqmd [n + 2].mtpzo = state.mtqpt [n + 1].X;
        state.mtqmd [n + 2].mtpzp = state.mtqpt [n + 1].Y;
        state.mtqmd [n + 2].mtpzj = state.mtqmk;
      }
      
      return;
    }
    
    // The parallel form of the swapped copy, with state.mtrxf as the body.
    System.Threading.Tasks.Parallel.For (0, les / 3, jjkim.mtpwk, state.mtrxf);
  }
  
  
  /// <summary>
  /// Int colour form. A new primitive gets TriangleList and mtraq 12 only when it is created. A
  /// reused one keeps both, and mtqzr is set on every call.
  /// </summary>
  public override void mtteb(ref jjksk primitive, ElvaRo.RenderingDefinitions.PointFloat[] rpPoints, int color, bool keepOrder) {
    jjklc triangles = primitive as jjklc;
    if (triangles == null) {
      triangles = new jjklc (this);
      triangles.mtran = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
      triangles.mtraq = 12;
      primitive = triangles;
    }
    mtrqf (ref triangles.mtqzv, rpPoints, (ElvaRo.RenderingDefinitions.ColorRD)color, keepOrder);
    triangles.mtrao = triangles.mtqzv.Length;
    triangles.mtqzr = jjklc.qmcfl.mtqzv;
    triangles.muect ();
  }
  /// <summary>
  /// Copies points one to one into a triangle-list vertex array in a single colour.
  /// </summary>
  public override void mudxs(ref jjksk primitive, ElvaRo.RenderingDefinitions.PointFloat[] points, int color) {
    var state = new lhknh { mtqlt = points, mtqmc = color };
    // Null or empty input returns at once and leaves the primitive unchanged, even when it is
    // null.
    if (state.mtqlt == null || state.mtqlt.Length < 1) {
      return;
    }
    
    // A reused jjklc keeps its existing topology, mtraq and mtqzr. Only a new one gets
    // TriangleList settings.
    state.mtqnf = primitive as jjklc;
    if (state.mtqnf == null) {
      state.mtqnf = new jjklc (this);
      state.mtqnf.mtran = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
      state.mtqnf.mtraq = 12;
      state.mtqnf.mtqzr = jjklc.qmcfl.mtqzv;
      primitive = state.mtqnf;
    }
    
    int les = state.mtqlt.Length;
    // The vertex array is replaced only when the point count changes. Otherwise it is overwritten
    // in place.
    if (state.mtqnf.mtqzv == null || state.mtqnf.mtqzv.Length != les) {
      state.mtqnf.mtqzv = new jjkje[les];
    }
    
    // Below 100000 points a plain loop is used. Above that, Parallel.For runs state.mtqpw per
    // index with jjkim.mtpwk as options.
    if (les < 100000) {
      for (int n = 0; n < les; n++) {
        state.mtqnf.mtqzv [n].mtpzo = state.mtqlt [n].X;
        state.mtqnf.mtqzv [n].mtpzp = state.mtqlt [n].Y;
        state.mtqnf.mtqzv [n].mtpzj = state.mtqmc;
      }
    } else {
      System.Threading.Tasks.Parallel.For (0, les, jjkim.mtpwk, state.mtqpw);
    }
    state.mtqnf.mtrao = les;
    state.mtqnf.muect ();
  }
  /// <summary>
  /// Same as mudxs, except that a newly created primitive gets TriangleStrip and the parallel body
  /// is state.mtqpz.
  /// </summary>
  public override void mudxt(ref jjksk primitive, ElvaRo.RenderingDefinitions.PointFloat[] points, int color) {
    var state = new lhkni { mtqlt = points, mtqmc = color };
    if (state.mtqlt == null || state.mtqlt.Length < 1) {
      return;
    }
    
    state.mtqnf = primitive as jjklc;
    if (state.mtqnf == null) {
      state.mtqnf = new jjklc (this);
      state.mtqnf.mtran = SharpDX.Direct3D.PrimitiveTopology.TriangleStrip;
      state.mtqnf.mtraq = 12;
      state.mtqnf.mtqzr = jjklc.qmcfl.mtqzv;
      primitive = state.mtqnf;
    }
    
    int les = state.mtqlt.Length;
    if (state.mtqnf.mtqzv == null || state.mtqnf.mtqzv.Length != les) {
      state.mtqnf.mtqzv = new jjkje[les];
    }
    
    // Same 100000-point threshold between the plain loop and Parallel.For.
    if (les < 100000) {
      for (int n = 0; n < les; n++) {
        state.mtqnf.mtqzv [n].mtpzo = state.mtqlt [n].X;
        state.mtqnf.mtqzv [n].mtpzp = state.mtqlt [n].Y;
        state.mtqnf.mtqzv [n].mtpzj = state.mtqmc;
      }
    } else {
      System.Threading.Tasks.Parallel.For (0, les, jjkim.mtpwk, state.mtqpz);
    }
    state.mtqnf.mtrao = les;
    state.mtqnf.muect ();
  }
}
