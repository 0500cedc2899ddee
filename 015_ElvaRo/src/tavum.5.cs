/*
 * Builds 2D and 3D vertex geometry for the rendering engine: stroked arcs, filled arc rings and
 * elliptical rings, a rotated rectangle with three colors, segmented meshes sized by radius,
 * height and segment count, and a copy of an existing triangle-list buffer made with a given color
 * and factor. Arc and ring points use center plus cosine for x and center minus sine for y, so
 * angles turn counterclockwise on a y-down screen. Most 2D methods compute their points, then
 * reuse the caller's tavuf through a ref parameter or put a new one there, and set its topology,
 * vertex array, vertex count, stride and kind. The mesh methods instead fill a generator object,
 * run one of its per-segment methods through Parallel.For, and wrap the generated array in a new
 * buffer.
 */
using System;
using System.Threading.Tasks;
using ElvaRo;
using ElvaRo.RenderingDefinitions;

internal partial class tavum : ElvaRo.RenderingEngine.RenderingEngineBase, tavwt
{
  /// <summary>
  /// Strokes a circular arc: samples the arc into points, computes a bounding box for a band of the
  /// given thickness inside the radius, then hands the points to rbqyq as either a solid line or
  /// separate two-point dashes.
  /// </summary>
  public override void rbraj(ElvaRo.RenderingDefinitions.PointFloat center, double startAngle, double endAngle, double innerAngleInset, double outerAngleInset, double radius, ElvaRo.RenderingDefinitions.ColorRD color, ElvaRo.RenderingDefinitions.ColorRD outerColor, double thickness, bool alternatePoints, tavvz lineStyle, int lineStyleParameter, ref ElvaRo.RenderingDefinitions.PointFloat[] points, ref ElvaRo.RenderingDefinitions.RectangleRD bounds, ref tawbn buffer)
  {
    // A radius below 1 resets the buffer through rbiae and leaves bounds unchanged.
    if (radius < 1.0)
    {
      tawbn.rbiae(ref buffer);
      return;
    }
    float x = center.X;
    float y = center.Y;
    var fullCircle = 2.0 * Math.PI;
    var start = startAngle;
    var end = endAngle;
    var closed = false;
    // The remainder keeps the sign of the difference. A remainder within 0.00001 of 0 or of 2π
    // makes a closed full circle, so equal start and end angles draw a whole circle, not nothing.
    var sweep = (end - start) % fullCircle;
    if (Math.Abs(sweep) < 0.00001 || Math.Abs(sweep - fullCircle) < 0.00001)
    {
      sweep = fullCircle;
      closed = true;
    }
    // The count is |sweep|·√(radius/2). For example, radius 50 and sweep π give π·50/√100 ≈ 15.7,
    // which truncates to 15 segments.
    int pointCount = (int)Math.Abs(sweep * radius / Math.Sqrt(2.0 * radius));
    // Unlike the small-radius case, these two early returns leave buffer and bounds exactly as the
    // caller passed them.
    if (pointCount < 1)
    {
      return;
    }
    if (pointCount > 20000)
    {
      return;
    }
    // Holds one more slot than there are segments, so the end point of an open arc fits.
    ElvaRo.RenderingDefinitions.PointFloat[] arcPoints = new ElvaRo.RenderingDefinitions.PointFloat[pointCount + 1];
    double angle = start;
    double angleStep = sweep / pointCount;
    int index;
    // A closed circle computes only pointCount points and then copies the first into the last
    // slot, so the loop meets itself exactly and not at a rounded end angle.
    int count = closed ? pointCount : pointCount + 1;
    for (index = 0; index < count; index++)
    {
      float pointX = (float)(x + Math.Cos(angle) * radius);
      float pointY = (float)(y - Math.Sin(angle) * radius);
      arcPoints[index].X = pointX;
      arcPoints[index].Y = pointY;
      angle += angleStep;
    }
    if (closed)
    {
      arcPoints[pointCount].X = arcPoints[0].X;
      arcPoints[pointCount].Y = arcPoints[0].Y;
    }
    // The count is rounded down to an even number, never below 2, here, after the arc points have
    // been filled. An odd count such as 31 becomes 30 for the bounds loop, so that loop can skip
    // the final step of the arc.
    pointCount = Math.Max(pointCount & 0x7FFFFFFE, 2);
    // Each inset shrinks both ends of the span by its angle. The ends are built from start +
    // sweep, so a closed circle spans the clamped 2π and not the raw endAngle.
    double innerStart = startAngle + innerAngleInset;
    double innerEnd = start + sweep - innerAngleInset;
    double innerStep = (innerEnd - innerStart) / pointCount;
    double outerStart = startAngle + outerAngleInset;
    double outerEnd = start + sweep - outerAngleInset;
    double outerStep = (outerEnd - outerStart) / pointCount;
    double outerRadius = radius;
    // The band grows inward from the radius, and a thickness larger than the radius collapses the
    // inner edge onto the center.
    double innerRadius = outerRadius - thickness;
    if (innerRadius < 0.0)
    {
      innerRadius = 0.0;
    }
    int colorValue = color.rbhbh();
    double innerAngle = innerStart;
    double outerAngle = outerStart;
    float outerX = (float)(x + Math.Cos(outerAngle) * outerRadius);
    float outerY = (float)(y - Math.Sin(outerAngle) * outerRadius);
    float innerX = (float)(x + Math.Cos(innerAngle) * innerRadius);
    float innerY = (float)(y - Math.Sin(innerAngle) * innerRadius);
    float nextOuterX = 0f;
    float nextOuterY = 0f;
    float nextInnerX = 0f;
    float nextInnerY = 0f;
    float minX = float.MaxValue;
    float minY = float.MaxValue;
    float maxX = float.MinValue;
    float maxY = float.MinValue;
    int segment;
    // Each pass widens the box by the current and next point on both the outer and inner edges, so
    // the box covers the whole band, not just the stroked centerline.
    for (segment = 0; segment < pointCount; segment++)
    {
      // The final step snaps to the exact end angles, so the steps added up in floating point
      // cannot leave the last edge short.
      if (segment == pointCount - 1)
      {
        innerAngle = innerEnd;
        outerAngle = outerEnd;
      }
      else
      {
        innerAngle += innerStep;
        outerAngle += outerStep;
      }
      nextOuterX = (float)(x + Math.Cos(outerAngle) * outerRadius);
      nextOuterY = (float)(y - Math.Sin(outerAngle) * outerRadius);
      nextInnerX = (float)(x + Math.Cos(innerAngle) * innerRadius);
      nextInnerY = (float)(y - Math.Sin(innerAngle) * innerRadius);
      if (outerX < minX)
        minX = outerX;
      if (outerY < minY)
        minY = outerY;
      if (nextOuterX < minX)
        minX = nextOuterX;
      if (nextOuterY < minY)
        minY = nextOuterY;
      if (innerX < minX)
        minX = innerX;
      if (innerY < minY)
        minY = innerY;
      if (nextInnerX < minX)
        minX = nextInnerX;
      if (nextInnerY < minY)
        minY = nextInnerY;
      if (outerX > maxX)
        maxX = outerX;
      if (outerY > maxY)
        maxY = outerY;
      if (nextOuterX > maxX)
        maxX = nextOuterX;
      if (nextOuterY > maxY)
        maxY = nextOuterY;
      if (innerX > maxX)
        maxX = innerX;
      if (innerY > maxY)
        maxY = innerY;
      if (nextInnerX > maxX)
        maxX = nextInnerX;
      if (nextInnerY > maxY)
        maxY = nextInnerY;
      outerX = nextOuterX;
      outerY = nextOuterY;
      innerX = nextInnerX;
      innerY = nextInnerY;
    }
    bounds = new ElvaRo.RenderingDefinitions.RectangleRD(minX, minY, maxX - minX, maxY - minY);
    // A non-null buffer of another type is rejected. A null one is replaced by a new tavuf written
    // back through the ref parameter.
    tavuf lineBuffer = buffer as tavuf;
    if (lineBuffer == null)
    {
      if (buffer != null)
      {
        throw new System.ArgumentException("transformBufferIn");
      }
      else
      {
        lineBuffer = new tavuf(this);
        buffer = lineBuffer;
      }
    }
    else
    {
      // When rbiai is set, the caller's buffer is not reused: a fresh tavuf takes its place in the
      // ref parameter.
      if (lineBuffer.rbiai)
      {
        lineBuffer = new tavuf(this);
        buffer = lineBuffer;
      }
    }
    float lineWidth = (float)thickness;
    if (alternatePoints)
    {
      // Each pass writes the pair into its own two slots, so each pair is one dash.
      ElvaRo.RenderingDefinitions.PointFloat[] reducedPoints = new ElvaRo.RenderingDefinitions.PointFloat[arcPoints.Length / 2 * 2];
      // The length is rounded down to even: 16 arc points make 8 dashes, while 17 points also make
      // 8 and the last point is dropped.
      for (int pairIndex = 0; pairIndex < arcPoints.Length / 2; pairIndex++)
      {
        ElvaRo.RenderingDefinitions.PointFloat first = arcPoints[pairIndex * 2];
        ElvaRo.RenderingDefinitions.PointFloat second = arcPoints[pairIndex * 2 + 1];
        reducedPoints[pairIndex * 2] = first;
        reducedPoints[pairIndex * 2 + 1] = second;
      }
      int[] reducedColors = new int[reducedPoints.Length];
      // Every point gets the same packed color. outerColor is not read on this path.
      for (int colorIndex = 0; colorIndex < reducedPoints.Length; colorIndex++)
      {
        reducedColors[colorIndex] = color.rbhbh();
      }
      tawbn reducedTarget = lineBuffer;
      // This call differs from the solid branch only in the fourth argument, true here and false
      // there.
      this.rbqyq(tavwn.rbgun, ref reducedTarget, reducedPoints, true, lineWidth, lineStyle, lineStyleParameter, tavwa.rbfla, colorValue, tavwd.rbgtu, true, false, reducedColors, false);
    }
    else
    {
      // The solid branch passes every arc point, including the duplicated closing point of a full
      // circle.
      int[] pointColors = new int[arcPoints.Length];
      for (int colorIndex = 0; colorIndex < arcPoints.Length; colorIndex++)
      {
        pointColors[colorIndex] = color.rbhbh();
      }
      tawbn target = lineBuffer;
      this.rbqyq(tavwn.rbgun, ref target, arcPoints, false, lineWidth, lineStyle, lineStyleParameter, tavwa.rbfla, colorValue, tavwd.rbgtu, true, false, pointColors, false);
    }
  }

  /// <summary>
  /// Fills a circular ring segment as a triangle list, with inner-edge vertices in innerColor and
  /// outer-edge vertices in outerColor. It also returns a closed outline polygon and a bounding
  /// box, and submits the buffer through rbery.
  /// </summary>
  public override void rbrak(ElvaRo.RenderingDefinitions.PointFloat center, double startAngle, double endAngle, double innerAngleInset, double outerAngleInset, double radius, ElvaRo.RenderingDefinitions.ColorRD innerColor, ElvaRo.RenderingDefinitions.ColorRD outerColor, double thickness, ref ElvaRo.RenderingDefinitions.PointFloat[] outline, ref ElvaRo.RenderingDefinitions.RectangleRD bounds, ref tawbn buffer)
  {
    if (radius < 1.0)
    {
      tawbn.rbiae(ref buffer);
      return;
    }
    float x = center.X;
    float y = center.Y;
    var fullCircle = 2.0 * Math.PI;
    var start = startAngle;
    var sweep = endAngle - start;
    // There is no modulo here, unlike the stroked arc: a negative sweep draws nothing, and any
    // sweep of 2π or more is clamped to one full turn.
    if (sweep < 0.0)
    {
      return;
    }
    if (sweep >= fullCircle)
    {
      sweep = fullCircle;
      endAngle = startAngle + sweep;
    }
    // Uses the same √(radius/2) density as the stroked arc, but never fewer than the engine's
    // default minimum arc point count.
    int pointCount = Math.Max((int)Math.Abs(sweep * radius / Math.Sqrt(2.0 * radius)), ElvaRo.RenderingEngine.RenderingEngineBase.m_DefaultMinArcPointCount);
    if (pointCount > 20000)
    {
      return;
    }
    // The count is rounded down to even with no lower floor, so an odd count such as 31 becomes
    // 30.
    pointCount = pointCount & 0x7FFFFFFE;
    double innerStart = startAngle + innerAngleInset;
    double innerEnd = endAngle - innerAngleInset;
    // The divisor is pointCount - 1 because segment k places its next edge at start + k·step, and
    // the last segment snaps to the end angle.
    double innerStep = (innerEnd - innerStart) / (pointCount - 1);
    double outerStart = startAngle + outerAngleInset;
    double outerEnd = endAngle - outerAngleInset;
    double outerStep = (outerEnd - outerStart) / (pointCount - 1);
    // Each segment is two triangles of three vertices each.
    tavsh[] vertices = new tavsh[pointCount * 6];
    // The layout runs the inner edge from start to end in slots 0 to pointCount, then the outer
    // edge from end back to start, then one slot repeating the inner start to close the polygon.
    outline = new ElvaRo.RenderingDefinitions.PointFloat[pointCount * 2 + 2];
    double outerRadius = radius;
    double innerRadius = outerRadius - thickness;
    if (innerRadius < 0.0)
    {
      innerRadius = 0.0;
    }
    int innerColorValue = innerColor.rbhbh();
    int outerColorValue = outerColor.rbhbh();
    double innerAngle = innerStart;
    double outerAngle = outerStart;
    float outerX = (float)(x + Math.Cos(outerAngle) * outerRadius);
    float outerY = (float)(y - Math.Sin(outerAngle) * outerRadius);
    float innerX = (float)(x + Math.Cos(innerAngle) * innerRadius);
    float innerY = (float)(y - Math.Sin(innerAngle) * innerRadius);
    // Walks down from the last outer slot, so the outer edge is written in reverse as the segments
    // advance.
    int backIndex = pointCount * 2;
    float nextOuterX = 0f;
    float nextOuterY = 0f;
    float nextInnerX = 0f;
    float nextInnerY = 0f;
    float minX = float.MaxValue;
    float minY = float.MaxValue;
    float maxX = float.MinValue;
    float maxY = float.MinValue;
    for (int segment = 0; segment < pointCount; segment++)
    {
      if (segment == pointCount - 1)
      {
        innerAngle = innerEnd;
        outerAngle = outerEnd;
      }
      nextOuterX = (float)(x + Math.Cos(outerAngle) * outerRadius);
      nextOuterY = (float)(y - Math.Sin(outerAngle) * outerRadius);
      nextInnerX = (float)(x + Math.Cos(innerAngle) * innerRadius);
      nextInnerY = (float)(y - Math.Sin(innerAngle) * innerRadius);
      // Triangle one is inner, next inner, outer. Triangle two is next inner, next outer, outer.
      // Both share the edge from next inner to outer.
      vertices[segment * 6].rbejo = innerX;
      vertices[segment * 6].rbejp = innerY;
      vertices[segment * 6].Color = innerColorValue;
      vertices[segment * 6 + 1].rbejo = nextInnerX;
      vertices[segment * 6 + 1].rbejp = nextInnerY;
      vertices[segment * 6 + 1].Color = innerColorValue;
      vertices[segment * 6 + 2].rbejo = outerX;
      vertices[segment * 6 + 2].rbejp = outerY;
      vertices[segment * 6 + 2].Color = outerColorValue;
      vertices[segment * 6 + 3].rbejo = nextInnerX;
      vertices[segment * 6 + 3].rbejp = nextInnerY;
      vertices[segment * 6 + 3].Color = innerColorValue;
      vertices[segment * 6 + 4].rbejo = nextOuterX;
      vertices[segment * 6 + 4].rbejp = nextOuterY;
      vertices[segment * 6 + 4].Color = outerColorValue;
      vertices[segment * 6 + 5].rbejo = outerX;
      vertices[segment * 6 + 5].rbejp = outerY;
      vertices[segment * 6 + 5].Color = outerColorValue;
      outline[segment].X = innerX;
      outline[segment].Y = innerY;
      outline[backIndex].X = nextOuterX;
      outline[backIndex].Y = nextOuterY;
      // On the first segment the slots at the end are set to the start of the outer edge and the
      // start of the inner edge, closing the outline. This overwrites the value just written to
      // the same slot through backIndex.
      if (segment == 0)
      {
        outline[pointCount * 2].X = outerX;
        outline[pointCount * 2].Y = outerY;
        outline[pointCount * 2 + 1].X = innerX;
        outline[pointCount * 2 + 1].Y = innerY;
      }
      backIndex--;
      if (outerX < minX)
        minX = outerX;
      if (outerY < minY)
        minY = outerY;
      if (nextOuterX < minX)
        minX = nextOuterX;
      if (nextOuterY < minY)
        minY = nextOuterY;
      if (innerX < minX)
        minX = innerX;
      if (innerY < minY)
        minY = innerY;
      if (nextInnerX < minX)
        minX = nextInnerX;
      if (nextInnerY < minY)
        minY = nextInnerY;
      if (maxX < outerX)
        maxX = outerX;
      if (maxY < outerY)
        maxY = outerY;
      if (maxX < nextOuterX)
        maxX = nextOuterX;
      if (maxY < nextOuterY)
        maxY = nextOuterY;
      if (maxX < innerX)
        maxX = innerX;
      if (maxY < innerY)
        maxY = innerY;
      if (maxX < nextInnerX)
        maxX = nextInnerX;
      if (maxY < nextInnerY)
        maxY = nextInnerY;
      outerX = nextOuterX;
      outerY = nextOuterY;
      innerX = nextInnerX;
      innerY = nextInnerY;
      innerAngle += innerStep;
      outerAngle += outerStep;
    }
    // After the loop, the last next-inner point is the inner end and fills the middle slot of the
    // outline.
    outline[pointCount].X = nextInnerX;
    outline[pointCount].Y = nextInnerY;
    bounds = new ElvaRo.RenderingDefinitions.RectangleRD(minX, minY, maxX - minX, maxY - minY);
    tavuf triangleBuffer = buffer as tavuf;
    if (triangleBuffer == null)
    {
      if (buffer != null)
      {
        throw new System.ArgumentException("transformBufferIn");
      }
      else
      {
        triangleBuffer = new tavuf(this);
        buffer = triangleBuffer;
      }
    }
    else
    {
      if (triangleBuffer.rbiai)
      {
        triangleBuffer = new tavuf(this);
        buffer = triangleBuffer;
      }
    }
    // These fields must all agree: a triangle list over the colored-vertex array, its full length,
    // and a stride of 8 + 4, which is the size of the two float coordinates plus the int color set
    // on each vertex.
    triangleBuffer.rbfkj = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
    triangleBuffer.rbfjr = vertices;
    triangleBuffer.rbfkk = vertices.Length;
    triangleBuffer.rbfkm = 8 + 4;
    triangleBuffer.rbfjn = tavuf.ppejf.rbfjr;
    // rbrfh runs on the filled buffer before rbery receives it.
    triangleBuffer.rbrfh();
    rbery(ref triangleBuffer, false);
  }

  /// <summary>
  /// Builds a segmented mesh centered at position: the generator spans Y from half the height below
  /// to half above, and runs rbexn for each segment in parallel.
  /// </summary>
  public override tawbn rbqzf(float radius, float height, int segments, SharpDX.Vector3 position, ColorRD color, bool option)
  {
    var generator = new daoes();
    generator.rbexf = segments;
    generator.rbexh = radius;
    generator.rbexo = option;
    generator.rbewg = color.rbhbh();
    // With height 10 and position.Y 3, the mesh runs from Y -2 to Y 8.
    generator.rbexk = position.Y - height / 2f;
    generator.rbexl = position.Y + height / 2f;
    generator.rbexg = position.X;
    generator.rbexi = position.Z;
    // This is the angle covered by each segment. With 0 segments the vertex array is empty and
    // Parallel.For runs nothing.
    generator.rbexe = (2.0 * Math.PI / generator.rbexf);
    int vertexCount = generator.rbexf * 6;
    generator.rbexj = new tavsf[vertexCount];
    // Runs rbexn once per segment index on worker threads, with tavrp.rbegm as the options. The
    // generator fields above must all be set before this call, because the workers read them.
    Parallel.For(0, generator.rbexf, tavrp.rbegm, generator.rbexn);
    tavuf buffer = new tavuf(this);
    buffer.rbfkj = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
    buffer.rbfju = generator.rbexj;
    buffer.rbfkk = vertexCount;
    // The stride is 28 bytes per mesh vertex, paired with the mesh-vertex kind set next.
    buffer.rbfkm = 16 + 4 + 4 + 4;
    buffer.rbfjn = tavuf.ppejf.rbfju;
    // Passes true as the last argument only because the topology was set to a triangle list just
    // above.
    rbgbt<tavsf>(buffer.rbfju, true, buffer.rbfkj == SharpDX.Direct3D.PrimitiveTopology.TriangleList);
    return buffer;
  }

  /// <summary>
  /// Builds the mesh around the origin, then moves each vertex through the given matrix, so
  /// placement, rotation and scale all come from the transform.
  /// </summary>
  public override tawbn rbqzf(float radius, float height, int segments, SharpDX.Matrix transform, ColorRD color)
  {
    var generator = new daoet();
    generator.rbexf = segments;
    generator.rbexh = radius;
    var origin = new SharpDX.Vector3(0f, 0f, 0f);
    generator.rbewg = color.rbhbh();
    generator.rbexk = origin.Y - height / 2f;
    generator.rbexl = origin.Y + height / 2f;
    generator.rbexg = origin.X;
    generator.rbexi = origin.Z;
    generator.rbexe = (2.0 * Math.PI / generator.rbexf);
    int vertexCount = generator.rbexf * 6;
    generator.rbexj = new tavsf[vertexCount];
    Parallel.For(0, generator.rbexf, tavrp.rbegm, generator.rbexn);
    SharpDX.Vector3 vertexPosition;
    for (int vertexIndex = 0; vertexIndex < vertexCount; vertexIndex++)
    {
      vertexPosition = new SharpDX.Vector3(generator.rbexj[vertexIndex].rbejm.X, generator.rbexj[vertexIndex].rbejm.Y, generator.rbexj[vertexIndex].rbejm.Z);
      // TransformCoordinate divides by the resulting w, so a projective matrix also applies here.
      SharpDX.Vector3.TransformCoordinate(ref vertexPosition, ref transform, out vertexPosition);
      generator.rbexj[vertexIndex].rbejm.X = vertexPosition.X;
      generator.rbexj[vertexIndex].rbejm.Y = vertexPosition.Y;
      generator.rbexj[vertexIndex].rbejm.Z = vertexPosition.Z;
    }
    tavuf buffer = new tavuf(this);
    buffer.rbfkj = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
    buffer.rbfju = generator.rbexj;
    buffer.rbfkk = vertexCount;
    buffer.rbfkm = 16 + 4 + 4 + 4;
    buffer.rbfjn = tavuf.ppejf.rbfju;
    rbgbt<tavsf>(buffer.rbfju, true, buffer.rbfkj == SharpDX.Direct3D.PrimitiveTopology.TriangleList);
    return buffer;
  }

  /// <summary>
  /// Builds a rectangle as two quads side by side, so color runs left to middle to right across the
  /// width. The rectangle is rotated about the anchor point and placed at position.
  /// </summary>
  public override void rbrai(ElvaRo.RenderingDefinitions.PointFloat anchor, ElvaRo.RenderingDefinitions.PointFloat position, float width, float height, float rotationDegrees, ElvaRo.RenderingDefinitions.ColorRD leftColor, ElvaRo.RenderingDefinitions.ColorRD middleColor, ElvaRo.RenderingDefinitions.ColorRD rightColor, ref tawbn target)
  {
    // A reused buffer is reset through rbrfh. Unlike the arc methods, a target of another type is
    // replaced, not rejected.
    tavuf buffer = target as tavuf;
    if (buffer == null)
    {
      buffer = new tavuf(this);
      target = buffer;
    }
    else
    {
      buffer.rbrfh();
    }
    SharpDX.Matrix rotation = SharpDX.Matrix.RotationZ(rotationDegrees * (float)Math.PI / 180f);
    tavsh[] vertices = new tavsh[12];
    buffer.rbfkj = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
    // The anchor is a fraction of the size. Anchor (0.5, 0.5) centers the rectangle on position.
    // Anchor (0, 0) gives x from 0 to width and y from -height to 0, which after the y flip puts
    // position at the top-left corner.
    float baseX = (0.5f - anchor.X) * width;
    float baseY = (anchor.Y - 0.5f) * height;
    float leftX = -width / 2f + baseX;
    float lowY = -height / 2f + baseY;
    float middleX = baseX;
    float rightX = width / 2f + baseX;
    float highY = height / 2f + baseY;
    // baseX and baseY are reused here to hold the screen position that the rotated offsets are
    // added to.
    baseX = position.X;
    baseY = position.Y;
    int leftColorValue = leftColor.rbhbh();
    int rightColorValue = rightColor.rbhbh();
    int middleColorValue = middleColor.rbhbh();
    SharpDX.Vector2 corner = new SharpDX.Vector2(leftX, lowY);
    // Rotation applies to the offsets before the position is added, so the shape turns about
    // position. Positive degrees turn counterclockwise on a y-down screen.
    corner = SharpDX.Vector2.TransformCoordinate(corner, rotation);
    // Vertices 0–5 form the left quad as triangles (left-low, left-high, mid-high) and (mid-high,
    // mid-low, left-low). Vertices 6–11 form the right quad the same way, from the middle edge to
    // the right edge.
    vertices[0] = new tavsh(baseX + corner.X, baseY - corner.Y, leftColorValue);
    vertices[5] = new tavsh(baseX + corner.X, baseY - corner.Y, leftColorValue);
    corner = new SharpDX.Vector2(leftX, highY);
    corner = SharpDX.Vector2.TransformCoordinate(corner, rotation);
    vertices[1] = new tavsh(baseX + corner.X, baseY - corner.Y, leftColorValue);
    corner = new SharpDX.Vector2(middleX, highY);
    corner = SharpDX.Vector2.TransformCoordinate(corner, rotation);
    vertices[2] = new tavsh(baseX + corner.X, baseY - corner.Y, middleColorValue);
    vertices[3] = new tavsh(baseX + corner.X, baseY - corner.Y, middleColorValue);
    vertices[7] = new tavsh(baseX + corner.X, baseY - corner.Y, middleColorValue);
    corner = new SharpDX.Vector2(middleX, lowY);
    corner = SharpDX.Vector2.TransformCoordinate(corner, rotation);
    vertices[4] = new tavsh(baseX + corner.X, baseY - corner.Y, middleColorValue);
    vertices[6] = new tavsh(baseX + corner.X, baseY - corner.Y, middleColorValue);
    vertices[11] = new tavsh(baseX + corner.X, baseY - corner.Y, middleColorValue);
    corner = new SharpDX.Vector2(rightX, highY);
    corner = SharpDX.Vector2.TransformCoordinate(corner, rotation);
    vertices[8] = new tavsh(baseX + corner.X, baseY - corner.Y, rightColorValue);
    vertices[9] = new tavsh(baseX + corner.X, baseY - corner.Y, rightColorValue);
    corner = new SharpDX.Vector2(rightX, lowY);
    corner = SharpDX.Vector2.TransformCoordinate(corner, rotation);
    vertices[10] = new tavsh(baseX + corner.X, baseY - corner.Y, rightColorValue);
    buffer.rbfjr = vertices;
    buffer.rbfkk = vertices.Length;
    buffer.rbfkm = 8 + 4;
    buffer.rbfjn = tavuf.ppejf.rbfjr;
  }

  /// <summary>
  /// Same setup as the positioned mesh builder, but with generator daoeu, 12 vertices per segment,
  /// and the per-segment worker rbexm.
  /// </summary>
  public override tawbn rbqze(float radius, float height, int segments, SharpDX.Vector3 position, ColorRD color)
  {
    var generator = new daoeu();
    generator.rbexf = segments;
    generator.rbexh = radius;
    generator.rbewg = color.rbhbh();
    generator.rbexk = position.Y - height / 2f;
    generator.rbexl = position.Y + height / 2f;
    generator.rbexg = position.X;
    generator.rbexi = position.Z;
    generator.rbexe = (2.0 * Math.PI / generator.rbexf);
    int vertexCount = generator.rbexf * 12;
    generator.rbexj = new tavsf[vertexCount];
    Parallel.For(0, generator.rbexf, tavrp.rbegm, generator.rbexm);
    tavuf buffer = new tavuf(this);
    buffer.rbfkj = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
    buffer.rbfju = generator.rbexj;
    buffer.rbfkk = vertexCount;
    buffer.rbfkm = 16 + 4 + 4 + 4;
    buffer.rbfjn = tavuf.ppejf.rbfju;
    rbgbt<tavsf>(buffer.rbfju, true, buffer.rbfkj == SharpDX.Direct3D.PrimitiveTopology.TriangleList);
    return buffer;
  }

  /// <summary>
  /// Fills a rotated elliptical ring between two angles as a triangle list, with the same
  /// two-triangles-per-segment layout and inner and outer colors as the circular ring.
  /// </summary>
  public override void rbral(ElvaRo.RenderingDefinitions.PointFloat center, double startAngle, double endAngle, double rotation, float width, float height, ElvaRo.RenderingDefinitions.ColorRD innerColor, ElvaRo.RenderingDefinitions.ColorRD outerColor, float thickness, ref tawbn target)
  {
    // The density radius is half the diagonal. Width 60 and height 80 give 50, so 2π·50/√100 ≈
    // 31.4, which becomes 31 segments.
    double averageRadius = Math.Sqrt(width * width + height * height) / 2.0;
    int segmentCount = (int)(2.0 * Math.PI * averageRadius / Math.Sqrt(2.0 * averageRadius));
    if (segmentCount < 1)
    {
      tawbn.rbiae(ref target);
      return;
    }
    // The segment count is based on a full turn whatever the span, so short spans get fine steps.
    // A span where end is less than start steps backward.
    double angleStep = (endAngle - startAngle) / segmentCount;
    tavsh[] vertices = new tavsh[segmentCount * 6];
    double outerRadiusX = width / 2f;
    double outerRadiusY = height / 2f;
    // Thickness is removed from the full width and height, so each inner radius shrinks by half of
    // it and is clamped at 0.
    double innerRadiusX = (width - thickness) / 2f;
    double innerRadiusY = (height - thickness) / 2f;
    if (innerRadiusX < 0.0)
    {
      innerRadiusX = 0.0;
    }
    if (innerRadiusY < 0.0)
    {
      innerRadiusY = 0.0;
    }
    int innerColorValue = innerColor.rbhbh();
    int outerColorValue = outerColor.rbhbh();
    float centerX = center.X;
    float centerY = center.Y;
    float cosAngle = (float)Math.Cos(startAngle);
    float sinAngle = (float)Math.Sin(startAngle);
    float cosRotation = (float)Math.Cos(rotation);
    float sinRotation = (float)Math.Sin(rotation);
    // This is a point on the ellipse (rx·cosθ, ry·sinθ) rotated by the rotation angle, with y
    // subtracted for the downward screen axis.
    float outerX = (float)(centerX + outerRadiusX * cosAngle * cosRotation - outerRadiusY * sinAngle * sinRotation);
    float outerY = (float)(centerY - outerRadiusX * cosAngle * sinRotation - outerRadiusY * sinAngle * cosRotation);
    float innerX = (float)(centerX + innerRadiusX * cosAngle * cosRotation - innerRadiusY * sinAngle * sinRotation);
    float innerY = (float)(centerY - innerRadiusX * cosAngle * sinRotation - innerRadiusY * sinAngle * cosRotation);
    int segment;
    for (segment = 0; segment < segmentCount; segment++)
    {
      // startAngle is advanced in place, so after the loop it no longer holds the caller's value.
      startAngle += angleStep;
      cosAngle = (float)Math.Cos(startAngle);
      sinAngle = (float)Math.Sin(startAngle);
      float nextOuterX = (float)(centerX + outerRadiusX * cosAngle * cosRotation - outerRadiusY * sinAngle * sinRotation);
      float nextOuterY = (float)(centerY - outerRadiusX * cosAngle * sinRotation - outerRadiusY * sinAngle * cosRotation);
      float nextInnerX = (float)(centerX + innerRadiusX * cosAngle * cosRotation - innerRadiusY * sinAngle * sinRotation);
      float nextInnerY = (float)(centerY - innerRadiusX * cosAngle * sinRotation - innerRadiusY * sinAngle * cosRotation);
      vertices[segment * 6].rbejo = innerX;
      vertices[segment * 6].rbejp = innerY;
      vertices[segment * 6].Color = innerColorValue;
      vertices[segment * 6 + 1].rbejo = nextInnerX;
      vertices[segment * 6 + 1].rbejp = nextInnerY;
      vertices[segment * 6 + 1].Color = innerColorValue;
      vertices[segment * 6 + 2].rbejo = outerX;
      vertices[segment * 6 + 2].rbejp = outerY;
      vertices[segment * 6 + 2].Color = outerColorValue;
      vertices[segment * 6 + 3].rbejo = nextInnerX;
      vertices[segment * 6 + 3].rbejp = nextInnerY;
      vertices[segment * 6 + 3].Color = innerColorValue;
      vertices[segment * 6 + 4].rbejo = nextOuterX;
      vertices[segment * 6 + 4].rbejp = nextOuterY;
      vertices[segment * 6 + 4].Color = outerColorValue;
      vertices[segment * 6 + 5].rbejo = outerX;
      vertices[segment * 6 + 5].rbejp = outerY;
      vertices[segment * 6 + 5].Color = outerColorValue;
      outerX = nextOuterX;
      outerY = nextOuterY;
      innerX = nextInnerX;
      innerY = nextInnerY;
    }
    // The buffer is attached only after all vertices exist. A target of another type is replaced,
    // and a reused one is reset through rbrfh.
    tavuf buffer = target as tavuf;
    if (buffer == null)
    {
      buffer = new tavuf(this);
      target = buffer;
    }
    else
    {
      buffer.rbrfh();
    }
    buffer.rbfkj = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
    buffer.rbfjr = vertices;
    buffer.rbfkk = vertices.Length;
    buffer.rbfkm = 8 + 4;
    buffer.rbfjn = tavuf.ppejf.rbfjr;
  }

  /// <summary>
  /// Makes a new buffer from a triangle-list tavuf, giving each vertex array to a parallel worker
  /// along with the packed color and the factor. Other arrays are copied element by element, and
  /// the result is submitted through rbery.
  /// </summary>
  public override tawbn rbrde(tawbn source, ColorRD color, double factor)
  {
    var copier = new daoev();
    copier.rbfaj = factor;
    copier.rbfah = source as tavuf;
    // Returns null, with nothing created, when the source is not a tavuf or is not a triangle
    // list.
    if (copier.rbfah == null)
    {
      return null;
    }
    if (copier.rbfah.rbfkj != SharpDX.Direct3D.PrimitiveTopology.TriangleList)
    {
      return null;
    }
    // The copy keeps the source's topology, count, stride and vertex kind, so it describes the
    // same layout.
    copier.rbexb = new tavuf(this);
    copier.rbexb.rbfkj = copier.rbfah.rbfkj;
    copier.rbexb.rbfkk = copier.rbfah.rbfkk;
    copier.rbexb.rbfkm = copier.rbfah.rbfkm;
    copier.rbexb.rbfjn = copier.rbfah.rbfjn;
    copier.rbfai = color.rbhbh();
    if (copier.rbfah.rbfjr != null)
    {
      int colorVertexCount = copier.rbfah.rbfjr.Length;
      copier.rbexb.rbfjr = new tavsh[colorVertexCount];
      // rbfak runs once per colored-vertex index, reading the source array and writing into the
      // new array allocated above.
      Parallel.For(0, colorVertexCount, tavrp.rbegm, copier.rbfak);
    }
    if (copier.rbfah.rbfju != null)
    {
      int meshVertexCount = copier.rbfah.rbfju.Length;
      copier.rbexb.rbfju = new tavsf[meshVertexCount];
      // rbfal does the same for the mesh-vertex array. Either array may be missing, and then it
      // stays null in the copy.
      Parallel.For(0, meshVertexCount, tavrp.rbegm, copier.rbfal);
    }
    if (copier.rbfah.rbfjy != null)
    {
      // Element-wise copies into new arrays, so later changes to these arrays in the copy do not
      // touch the source's arrays.
      copier.rbexb.rbfjy = new ElvaRo.RenderingDefinitions.PointFloat[copier.rbfah.rbfjy.Length];
      for (int pointIndex = 0; pointIndex < copier.rbfah.rbfjy.Length; pointIndex++)
      {
        copier.rbexb.rbfjy[pointIndex] = copier.rbfah.rbfjy[pointIndex];
      }
    }
    if (copier.rbfah.rbekx != null)
    {
      copier.rbexb.rbekx = new SharpDX.Vector3[copier.rbfah.rbekx.Length];
      for (int vectorIndex = 0; vectorIndex < copier.rbfah.rbekx.Length; vectorIndex++)
      {
        copier.rbexb.rbekx[vectorIndex] = copier.rbfah.rbekx[vectorIndex];
      }
    }
    // rbfkl is carried over unchanged, and rbiag is set on the copy before rbery receives it.
    copier.rbexb.rbfkl = copier.rbfah.rbfkl;
    copier.rbexb.rbiag = true;
    rbery(ref copier.rbexb, false);
    return copier.rbexb;
  }
}
