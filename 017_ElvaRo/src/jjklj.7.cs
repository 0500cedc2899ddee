/*
 * Builds vertex data for 2D arcs, arc bands, a three-color rectangle and an elliptical ring, plus
 * 3D cylinders, and makes recolored copies of existing geometry, all held in jjklc objects. The 2D
 * methods sample points at x = center + cos·r and y = center - sin·r. They either fill a jjklc
 * with TriangleList jjkje vertices or hand a polyline to mudwd. Methods that take ref jjksk reuse
 * the jjklc passed in or create one. Cylinders and recolored copies are filled in parallel through
 * small structs whose per-index workers write into one shared array.
 */
using System;
using System.Threading.Tasks;
using SharpDX;
using SharpDX.Direct3D;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;

internal partial class jjklj : RenderingEngineBase, jjknq
{
    /// <summary>
    /// Strokes a circular arc as a polyline. It samples the arc into arcPoints and computes bounds
    /// from a second walk over inset inner and outer edge points. It then makes sure renderData
    /// holds a usable jjklc and passes the points to mudwd, with every point colored innerColor and
    /// thickness as the line width.
    /// </summary>
    public override void mudxw(PointFloat center, double startAngle, double endAngle, double innerInset, double outerInset, double radius, ColorRD innerColor, ColorRD outerColor, double thickness, bool alternatePoints, jjkmw lineStyle, int lineOption, ref PointFloat[] outline, ref RectangleRD bounds, ref jjksk renderData)
    {

        // A radius below 1 clears renderData through jjksk.mttrk and draws nothing; the later
        // early returns leave renderData and bounds untouched.
        if (radius < 1)
        {
            jjksk.mttrk(ref renderData);
            return;
        }

        float centerX = center.X;
        float centerY = center.Y;

        double fullCircle = Math.PI * 2;

        double arcStart = startAngle;
        double arcEnd = endAngle;

        bool closed = false;
        // C# % keeps the sign of the dividend, so start 1 and end -1 give sweep -2 and the points
        // run in decreasing angle; the magnitude always stays below 2π here.
        double sweep = (arcEnd - arcStart) % fullCircle;

        // A sweep within 1e-5 of 0 or of 2π counts as a full circle, so equal start and end angles
        // draw a whole ring rather than nothing.
        if (Math.Abs(sweep) < 0.00001 || Math.Abs(sweep - fullCircle) < 0.00001)
        {
            sweep = fullCircle;
            closed = true;
        }


        // The count equals |sweep|·sqrt(radius/2), so it grows with the square root of the radius.
        // Example: radius 50 and a full turn give 2π·5 ≈ 31.4, truncated to 31.
        int pointCount = (int)Math.Abs(sweep * radius / Math.Sqrt(2 * radius));

        // Counts below 1 or above 20000 return before bounds or renderData are written.
        if (pointCount < 1)
        {
            return;
        }
        if (pointCount > 20000)
        {
            return;
        }

        // One slot more than pointCount so an open arc holds both end points; for a closed arc the
        // extra slot repeats the first point.
        PointFloat[] arcPoints = new PointFloat[pointCount + 1];


        double angle = arcStart;
        float cos = (float)Math.Cos(angle);
        float sin = (float)Math.Sin(angle);

        float pointX = (float)(centerX + cos * radius);
        float pointY = (float)(centerY - sin * radius);

        // With a full turn and 31 points, each step is 2π/31 ≈ 0.2027 radians, negative when sweep
        // is negative.
        double angleStep = sweep / pointCount;

        int loopCount = 0;

        // A closed circle samples pointCount points and copies the first into the last slot, so
        // the end meets the start exactly despite rounding. An open arc samples pointCount + 1
        // points, the last at start + sweep.
        if (closed)
        {
            loopCount = pointCount;
        }
        else
        {
            loopCount = pointCount + 1;
        }


        for (int index = 0; index < loopCount; index++)
        {
            pointX = (float)(centerX + Math.Cos(angle) * radius);
            // Subtracting the sine makes larger angles map to smaller Y.
            pointY = (float)(centerY - Math.Sin(angle) * radius);

            arcPoints[index].X = pointX;
            arcPoints[index].Y = pointY;

            angle += angleStep;

        }

        if (closed)
        {
            arcPoints[pointCount].X = arcPoints[0].X;
            arcPoints[pointCount].Y = arcPoints[0].Y;
        }



        // Clearing the lowest bit rounds the count down to even, so 31 becomes 30, but never below
        // 2. arcPoints keeps its earlier length.
        pointCount = Math.Max(pointCount & 0x7FFFFFFE, 2);

        // The inset edges pull each end of the arc in by innerInset or outerInset radians. These
        // points feed only the bounding box below, not the polyline passed to mudwd.
        double innerStart = startAngle + innerInset;
        double innerEnd = arcStart + sweep - innerInset;
        // Dividing by the even pointCount gives each edge's step; with 30 segments and no inset a
        // full turn steps 2π/30.
        double innerStep = (innerEnd - innerStart) / pointCount;


        double outerStart = startAngle + outerInset;
        double outerEnd = arcStart + sweep - outerInset;
        double outerStep = (outerEnd - outerStart) / pointCount;

        double outerRadius = radius;
        // The inner edge sits thickness inside the radius and is clamped at the center, so
        // thickness 80 on radius 50 gives inner radius 0.
        double innerRadius = outerRadius - thickness;

        if (innerRadius < 0) { innerRadius = 0; }

        // The converted inner color is passed to mudwd both as a single value and repeated in the
        // per-point color array.
        int innerColorValue = innerColor.mtssf();
        outerColor.mtssf();

        double innerAngle = innerStart;


        double outerAngle = outerStart;

        // Start points of both edges. Each loop pass adds the next inner and outer points, so the
        // box covers both edges from end to end.
        float prevOuterX = (float)(centerX + Math.Cos(outerAngle) * outerRadius);
        float prevOuterY = (float)(centerY - Math.Sin(outerAngle) * outerRadius);

        float prevInnerX = (float)(centerX + Math.Cos(innerAngle) * innerRadius);
        float prevInnerY = (float)(centerY - Math.Sin(innerAngle) * innerRadius);

        float outerX = 0;
        float outerY = 0;
        float innerX = 0;
        float innerY = 0;

        float minX = float.MaxValue;
        float minY = float.MaxValue;
        float maxX = float.MinValue;
        float maxY = float.MinValue;


        for (int segment = 0; segment < pointCount; segment++)
        {
            // The final pass uses the exact end angles rather than the accumulated sum, so step
            // rounding cannot leave the box short of the arc's end.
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

            outerX = (float)(centerX + Math.Cos(outerAngle) * outerRadius);
            outerY = (float)(centerY - Math.Sin(outerAngle) * outerRadius);

            innerX = (float)(centerX + Math.Cos(innerAngle) * innerRadius);
            innerY = (float)(centerY - Math.Sin(innerAngle) * innerRadius);

            // Both the previous and the current point of each edge are tested on every pass.
            if (prevOuterX < minX) { minX = prevOuterX; }
            if (prevOuterY < minY) { minY = prevOuterY; }

            if (outerX < minX) { minX = outerX; }
            if (outerY < minY) { minY = outerY; }

            if (prevInnerX < minX) { minX = prevInnerX; }
            if (prevInnerY < minY) { minY = prevInnerY; }

            if (innerX < minX) { minX = innerX; }
            if (innerY < minY) { minY = innerY; }

            if (maxX < prevOuterX) { maxX = prevOuterX; }

            if (maxY < prevOuterY) { maxY = prevOuterY; }

            if (maxX < outerX) { maxX = outerX; }
            if (maxY < outerY) { maxY = outerY; }

            if (maxX < prevInnerX) { maxX = prevInnerX; }
            if (maxY < prevInnerY) { maxY = prevInnerY; }

            if (maxX < innerX) { maxX = innerX; }
            if (maxY < innerY) { maxY = innerY; }



            prevOuterX = outerX;
            prevOuterY = outerY;

            prevInnerX = innerX;
            prevInnerY = innerY;
        }


        bounds = new RectangleRD(minX, minY, maxX - minX, maxY - minY);

        // A null renderData gets a new jjklc. Any other jjksk type throws ArgumentException. A
        // jjklc with mttro set is replaced by a new one, and any other jjklc is reused as is.
        var arcData = renderData as jjklc;

        if (arcData == null)
        {
            if (renderData != null)
            {
                throw new ArgumentException(jjkxj.mudtt(26526));
            }
            arcData = new jjklc(this);
            renderData = arcData;
        }
        else
        {
            if (arcData.mttro)
            {
                arcData = new jjklc(this);
                renderData = arcData;
            }
        }

        float lineWidth = (float)thickness;

        // In this mode, points are copied in pairs into an even-length array, so an odd-length
        // arcPoints loses its last point. That array goes to mudwd with the fourth argument true
        // instead of false.
        if (alternatePoints)
        {

            PointFloat[] halfPoints = new PointFloat[arcPoints.Length / 2 * 2];
            for (int pair = 0; pair < arcPoints.Length / 2; pair++)
            {
                PointFloat first = arcPoints[(pair * 2)];
                PointFloat second = arcPoints[(pair * 2) + 1];
                halfPoints[pair * 2] = first;
                halfPoints[pair * 2 + 1] = second;
            }
            int[] halfColors = new int[halfPoints.Length];
            for (int colorIndex = 0; colorIndex < halfPoints.Length; colorIndex++)
            {
                halfColors[colorIndex] = innerColor.mtssf();
            }

            // halfPolyline is a local copy of the reference. If mudwd assigns a different object
            // through ref, only the local sees it, and renderData keeps arcData.
            jjksk halfPolyline = arcData;

            mudwd(jjknk.mtsld, ref halfPolyline, halfPoints, true, lineWidth, lineStyle, lineOption, jjkmx.mtrbe, innerColorValue, jjkna.mtskj, true, false, halfColors, false);

        }
        else
        {
            int[] colors = new int[arcPoints.Length];
            for (int colorIndex = 0; colorIndex < arcPoints.Length; colorIndex++)
            {
                colors[colorIndex] = innerColor.mtssf();

            }

            jjksk polyline = arcData;
            mudwd(jjknk.mtsld, ref polyline, arcPoints, false, lineWidth, lineStyle, lineOption, jjkmx.mtrbe, innerColorValue, jjkna.mtskj, true, false, colors, false);

        }
    }


    /// <summary>
    /// Fills the band between radius - thickness and radius as a TriangleList, with innerColor on
    /// the inner edge and outerColor on the outer edge. It writes the band's closed outline and
    /// bounding box to the ref parameters, then stores the vertices in a jjklc passed to mtqib.
    /// </summary>
    public override void mudxx(PointFloat center, double startAngle, double endAngle, double innerInset, double outerInset, double radius, ColorRD innerColor, ColorRD outerColor, double thickness, ref PointFloat[] outline, ref RectangleRD bounds, ref jjksk renderData)
    {

        // A radius below 1 clears renderData through jjksk.mttrk and returns.
        if (radius < 1)
        {
            jjksk.mttrk(ref renderData);
            return;
        }

        float centerX = center.X;
        float centerY = center.Y;

        double fullCircle = Math.PI * 2;

        double arcStart = startAngle;
        double sweep = endAngle - arcStart;
        // A negative sweep returns with outline, bounds and renderData untouched. A sweep of 2π or
        // more is cut to one turn and endAngle moved to match, so the inset ends below use the
        // clipped end.
        if (sweep < 0)
        {
            return;
        }
        if (sweep >= fullCircle)
        {
            sweep = fullCircle;
            endAngle = startAngle + sweep;
        }


        // Uses the same count rule as mudxw, but never goes below m_DefaultMinArcPointCount.
        // Radius 50 and a half turn give π·5 ≈ 15.7, so 15 unless the minimum is higher.
        int pointCount = Math.Max((int)Math.Abs(sweep * radius / Math.Sqrt(2 * radius)), RenderingEngineBase.m_DefaultMinArcPointCount);

        if (pointCount > 20000)
        {
            return;
        }

        // Clearing bit 0 rounds down to even, so 15 becomes 14.
        pointCount = pointCount & 0x7FFFFFFE;

        double innerStart = startAngle + innerInset;
        double innerEnd = endAngle - innerInset;
        // Steps divide by pointCount - 1 so sample k sits at start + k·step and sample pointCount
        // - 1 at the end; with 14 points over a half turn each step is π/13.
        double innerStep = (innerEnd - innerStart) / (pointCount - 1);

        double outerStart = startAngle + outerInset;
        double outerEnd = endAngle - outerInset;
        double outerStep = (outerEnd - outerStart) / (pointCount - 1);

        // Each segment gets six vertices, forming two triangles between the previous and current
        // inner and outer points. outline holds pointCount inner points forward, pointCount outer
        // points backward and one closing point, hence 2·pointCount + 2.
        jjkje[] vertices = new jjkje[pointCount * 6];
        outline = new PointFloat[pointCount * 2 + 2];

        double outerRadius = radius;
        double innerRadius = outerRadius - thickness;
        if (innerRadius < 0) { innerRadius = 0; }

        int innerColorValue = innerColor.mtssf();
        int outerColorValue = outerColor.mtssf();

        double innerAngle = innerStart;
        double outerAngle = outerStart;

        float prevOuterX = (float)(centerX + Math.Cos(outerAngle) * outerRadius);
        float prevOuterY = (float)(centerY - Math.Sin(outerAngle) * outerRadius);

        float prevInnerX = (float)(centerX + Math.Cos(innerAngle) * innerRadius);
        float prevInnerY = (float)(centerY - Math.Sin(innerAngle) * innerRadius);
        // reverseIndex walks outline backward from slot 2·pointCount so outer points follow the
        // inner ones in reverse angle order.
        int reverseIndex = pointCount * 2;

        float outerX = 0;
        float outerY = 0;
        float innerX = 0;
        float innerY = 0;

        float minX = float.MaxValue;
        float minY = float.MaxValue;
        float maxX = float.MinValue;
        float maxY = float.MinValue;




        // Angles advance at the end of each pass, so segment 0 samples the start angles a second
        // time and its two triangles have zero area; each later segment spans one step.
        for (int segment = 0; segment < pointCount; segment++)
        {
            // The last pass takes the exact end angles rather than the accumulated sum.
            if (segment == pointCount - 1)
            {
                innerAngle = innerEnd;
                outerAngle = outerEnd;
            }


            outerX = (float)(centerX + Math.Cos(outerAngle) * outerRadius);
            outerY = (float)(centerY - Math.Sin(outerAngle) * outerRadius);

            innerX = (float)(centerX + Math.Cos(innerAngle) * innerRadius);
            innerY = (float)(centerY - Math.Sin(innerAngle) * innerRadius);

            // The first triangle is previous inner, current inner, previous outer; the second is
            // current inner, current outer, previous outer. Inner vertices carry innerColor and
            // outer ones outerColor, so the fill blends across the band.
            vertices[segment * 6].mtpzo = prevInnerX;
            vertices[segment * 6].mtpzp = prevInnerY;
            vertices[segment * 6].mtpzj = innerColorValue;

            vertices[segment * 6 + 1].mtpzo = innerX;
            vertices[segment * 6 + 1].mtpzp = innerY;
            vertices[segment * 6 + 1].mtpzj = innerColorValue;

            vertices[segment * 6 + 2].mtpzo = prevOuterX;
            vertices[segment * 6 + 2].mtpzp = prevOuterY;
            vertices[segment * 6 + 2].mtpzj = outerColorValue;


            vertices[segment * 6 + 3].mtpzo = innerX;
            vertices[segment * 6 + 3].mtpzp = innerY;
            vertices[segment * 6 + 3].mtpzj = innerColorValue;

            vertices[segment * 6 + 4].mtpzo = outerX;
            vertices[segment * 6 + 4].mtpzp = outerY;
            vertices[segment * 6 + 4].mtpzj = outerColorValue;

            vertices[segment * 6 + 5].mtpzo = prevOuterX;
            vertices[segment * 6 + 5].mtpzp = prevOuterY;
            vertices[segment * 6 + 5].mtpzj = outerColorValue;



            // Slots 0 to pointCount - 1 get each pass's previous inner point, which lists the
            // start point twice; slot pointCount gets the last inner point after the loop.
            outline[segment].X = prevInnerX;
            outline[segment].Y = prevInnerY;


            // Outer points fill slots 2·pointCount down to pointCount + 1. With pointCount 4,
            // slots 8, 7, 6 and 5 hold the outer points from start to end.
            outline[reverseIndex].X = outerX;
            outline[reverseIndex].Y = outerY;



            // On the first pass the start outer point goes to slot 2·pointCount and the start
            // inner point to the final slot, so the outline ends where it began.
            if (segment == 0)
            {
                outline[pointCount * 2].X = prevOuterX;
                outline[pointCount * 2].Y = prevOuterY;

                outline[pointCount * 2 + 1].X = prevInnerX;
                outline[pointCount * 2 + 1].Y = prevInnerY;

            }

            reverseIndex--;


            if (prevOuterX < minX) { minX = prevOuterX; }
            if (prevOuterY < minY) { minY = prevOuterY; }

            if (outerX < minX) { minX = outerX; }
            if (outerY < minY) { minY = outerY; }

            if (prevInnerX < minX) { minX = prevInnerX; }
            if (prevInnerY < minY) { minY = prevInnerY; }

            if (innerX < minX) { minX = innerX; }
            if (innerY < minY) { minY = innerY; }

            if (maxX < prevOuterX) { maxX = prevOuterX; }

            if (maxY < prevOuterY) { maxY = prevOuterY; }

            if (maxX < outerX) { maxX = outerX; }
            if (maxY < outerY) { maxY = outerY; }

            if (maxX < prevInnerX) { maxX = prevInnerX; }
            if (maxY < prevInnerY) { maxY = prevInnerY; }

            if (maxX < innerX) { maxX = innerX; }
            if (maxY < innerY) { maxY = innerY; }

            prevOuterX = outerX;
            prevOuterY = outerY;

            prevInnerX = innerX;
            prevInnerY = innerY;
            innerAngle += innerStep;
            outerAngle += outerStep;
        }

        outline[pointCount].X = innerX;
        outline[pointCount].Y = innerY;


        bounds = new RectangleRD(minX, minY, maxX - minX, maxY - minY);


        // Same renderData rules as in mudxw: create on null, throw on another jjksk type, replace
        // when mttro is set.
        var arcData = renderData as jjklc;

        if (arcData == null)
        {
            if (renderData != null)
            {
                throw new ArgumentException(jjkxj.mudtt(26199));
            }
            arcData = new jjklc(this);
            renderData = arcData;
        }
        else
        {
            if (arcData.mttro)
            {
                arcData = new jjklc(this);
                renderData = arcData;
            }
        }

        // Throughout this file mtraq is 12 with jjkje arrays and 28 with jjkjc arrays, and mtqzr
        // names the array field that holds the vertices. Here muect runs after the fields are set,
        // and mtqib then receives the jjklc.
        arcData.mtran = PrimitiveTopology.TriangleList;
        arcData.mtqzv = vertices;
        arcData.mtrao = vertices.Length;
        arcData.mtraq = 12;
        arcData.mtqzr = jjklc.qmcfl.mtqzv;
        arcData.muect();

        mtqib(ref arcData, false);
    }


    /// <summary>
    /// Builds an upright open cylinder centered at position, six vertices per segment, filled in
    /// parallel by jjkjd workers. Each call returns a new jjklc that is registered through mtrry
    /// but not passed to mtqib.
    /// </summary>
    public override jjksk mudws(float radius,
        float height,
        int segmentCount,
        Vector3 position,
        ColorRD color,
        bool flag)
    {

        CylinderBuilder builder = new CylinderBuilder();

        builder.SegmentCount = segmentCount;

        builder.Radius = radius;

        builder.Flag = flag;

        builder.Color = color.mtssf();
        // Height is split evenly, so the cylinder spans position.Y ± height/2.
        builder.BottomY = position.Y - height / 2;
        builder.TopY = position.Y + height / 2;

        builder.CenterX = position.X;
        builder.CenterZ = position.Z;

        // Equals 2π/SegmentCount, so 8 segments give π/4 each.
        builder.AngleStep = Math.PI / builder.SegmentCount * 2;

        int vertexCount = builder.SegmentCount * 6;

        builder.Vertices = new jjkjc[vertexCount];
        // builder is a struct, so turning BuildSegment into a delegate boxes a copy of it here,
        // and every field must be set before this line. Vertices is a reference shared by all
        // iterations.
        Parallel.For(0, builder.SegmentCount, jjkim.mtpwk, builder.BuildSegment);

        jjklc meshData = new jjklc(this);
        meshData.mtran = PrimitiveTopology.TriangleList;
        meshData.mtqzy = builder.Vertices;
        meshData.mtrao = vertexCount;
        meshData.mtraq = 28;
        meshData.mtqzr = jjklc.qmcfl.mtqzy;

        // The third argument is true because the topology was just set to TriangleList.
        mtrry<jjkjc>(meshData.mtqzy, true, meshData.mtran == PrimitiveTopology.TriangleList);

        return meshData;

    }

    /// <summary>
    /// Builds the same open cylinder around the origin, then moves every vertex through transform,
    /// so placement, rotation and scale all come from the matrix. This overload has no flag to pass
    /// on and uses jjkji workers.
    /// </summary>
    public override jjksk mudws(float radius,
        float height,
        int segmentCount,
        Matrix transform,
        ColorRD color)
    {
        TransformedCylinderBuilder builder = new TransformedCylinderBuilder();

        builder.SegmentCount = segmentCount;

        builder.Radius = radius;

        Vector3 origin = new Vector3(0, 0, 0);

        builder.Color = color.mtssf();
        builder.BottomY = origin.Y - height / 2;
        builder.TopY = origin.Y + height / 2;

        builder.CenterX = origin.X;
        builder.CenterZ = origin.Z;

        builder.AngleStep = Math.PI / builder.SegmentCount * 2;

        int vertexCount = builder.SegmentCount * 6;

        builder.Vertices = new jjkjc[vertexCount];

        Parallel.For(0, builder.SegmentCount, jjkim.mtpwk, builder.BuildSegment);


        // Runs after Parallel.For has returned, so every vertex exists. TransformCoordinate
        // applies the matrix and divides by the resulting w.
        for (int index = 0; index < vertexCount; index++)
        {
            var vertex = new SharpDX.Vector3(builder.Vertices[index].mtpzl.X, builder.Vertices[index].mtpzl.Y, builder.Vertices[index].mtpzl.Z);
            SharpDX.Vector3.TransformCoordinate(ref vertex, ref transform, out vertex);
            builder.Vertices[index].mtpzl.X = vertex.X;
            builder.Vertices[index].mtpzl.Y = vertex.Y;
            builder.Vertices[index].mtpzl.Z = vertex.Z;
        }

        jjklc meshData = new jjklc(this);
        meshData.mtran = PrimitiveTopology.TriangleList;
        meshData.mtqzy = builder.Vertices;
        meshData.mtrao = vertexCount;
        meshData.mtraq = 28;
        meshData.mtqzr = jjklc.qmcfl.mtqzy;

        mtrry<jjkjc>(meshData.mtqzy, true, meshData.mtran == PrimitiveTopology.TriangleList);

        return meshData;

    }

    /// <summary>
    /// Fills a width-by-height rectangle as two halves of two triangles each. leftColor sits on the
    /// left edge, middleColor on the center line and rightColor on the right edge, so colors blend
    /// left to middle and middle to right. The rectangle is rotated by angleDegrees about the
    /// anchor and placed at position.
    /// </summary>
    public override void mudxv(PointFloat anchor,
        PointFloat position,
        float width,
        float height,
        float angleDegrees,
        ColorRD leftColor,
        ColorRD middleColor,
        ColorRD rightColor,
        ref jjksk renderData)
    {
        // Any renderData that is not a jjklc, null included, is replaced by a new one without
        // error; a reused jjklc gets muect first.
        var rectData = renderData as jjklc;
        if (rectData == null)
        {
            rectData = new jjklc(this);
            renderData = rectData;
        }
        else
        {
            rectData.muect();
        }

        SharpDX.Matrix rotation = SharpDX.Matrix.RotationZ(angleDegrees * 3.1415927f / 180);

        jjkje[] vertices = new jjkje[12];

        rectData.mtran = SharpDX.Direct3D.PrimitiveTopology.TriangleList;

        // These offsets put the anchor at the local origin, with anchor given as a fraction of the
        // size. Anchor (0, 0) with width 10 and height 4 gives baseX 5, baseY -2, left 0, right
        // 10, bottom -4 and top 0.
        float baseX = (0.5f - anchor.X) * width;
        float baseY = (anchor.Y - 0.5f) * height;

        float left = -width / 2 + baseX;
        float bottom = -height / 2 + baseY;
        float middle = baseX;
        float right = width / 2 + baseX;
        float top = height / 2 + baseY;

        // From here baseX and baseY hold the position. Corners are rotated about the anchor, then
        // translated with local Y subtracted. In the example, top lands on position.Y and bottom
        // on position.Y + 4, so anchor (0, 0) marks the corner at smallest X and Y.
        baseX = position.X;
        baseY = position.Y;

        int leftColorValue = leftColor.mtssf();
        int rightColorValue = rightColor.mtssf();
        int middleColorValue = middleColor.mtssf();

        SharpDX.Vector2 corner = new SharpDX.Vector2(left, bottom);
        corner = SharpDX.Vector2.TransformCoordinate(corner, rotation);

        // Left half: triangles 0-1-2 and 3-4-5 over left-bottom, left-top, middle-top and
        // middle-bottom.
        vertices[0] = new jjkje(baseX + corner.X, baseY - corner.Y, leftColorValue);
        vertices[5] = new jjkje(baseX + corner.X, baseY - corner.Y, leftColorValue);

        corner = new SharpDX.Vector2(left, top);
        corner = SharpDX.Vector2.TransformCoordinate(corner, rotation);

        vertices[1] = new jjkje(baseX + corner.X, baseY - corner.Y, leftColorValue);

        corner = new SharpDX.Vector2(middle, top);
        corner = SharpDX.Vector2.TransformCoordinate(corner, rotation);

        vertices[2] = new jjkje(baseX + corner.X, baseY - corner.Y, middleColorValue);
        vertices[3] = new jjkje(baseX + corner.X, baseY - corner.Y, middleColorValue);
        vertices[7] = new jjkje(baseX + corner.X, baseY - corner.Y, middleColorValue);

        corner = new SharpDX.Vector2(middle, bottom);
        corner = SharpDX.Vector2.TransformCoordinate(corner, rotation);

        vertices[4] = new jjkje(baseX + corner.X, baseY - corner.Y, middleColorValue);
        vertices[6] = new jjkje(baseX + corner.X, baseY - corner.Y, middleColorValue);
        vertices[11] = new jjkje(baseX + corner.X, baseY - corner.Y, middleColorValue);

        corner = new SharpDX.Vector2(right, top);
        corner = SharpDX.Vector2.TransformCoordinate(corner, rotation);
        // Right half: triangles 6-7-8 and 9-10-11 over middle-bottom, middle-top, right-top and
        // right-bottom.
        vertices[8] = new jjkje(baseX + corner.X, baseY - corner.Y, rightColorValue);
        vertices[9] = new jjkje(baseX + corner.X, baseY - corner.Y, rightColorValue);

        corner = new SharpDX.Vector2(right, bottom);
        corner = SharpDX.Vector2.TransformCoordinate(corner, rotation);
        vertices[10] = new jjkje(baseX + corner.X, baseY - corner.Y, rightColorValue);

        // The jjklc is filled here but not passed to mtqib.
        rectData.mtqzv = vertices;
        rectData.mtrao = vertices.Length;
        rectData.mtraq = 12;
        rectData.mtqzr = jjklc.qmcfl.mtqzv;

    }

    /// <summary>
    /// Builds a cylinder like the position overload of mudws, but with twelve vertices per segment
    /// written by jjkjj workers and no flag.
    /// </summary>
    public override jjksk mudwr(float radius, float height, int segmentCount, Vector3 position, ColorRD color)
    {
        ClosedCylinderBuilder builder = new ClosedCylinderBuilder();



        builder.SegmentCount = segmentCount;

        builder.Radius = radius;



        builder.Color = color.mtssf();
        builder.BottomY = position.Y - height / 2;
        builder.TopY = position.Y + height / 2;

        builder.CenterX = position.X;
        builder.CenterZ = position.Z;

        builder.AngleStep = Math.PI / builder.SegmentCount * 2;

        // This count is twelve per segment, double the open cylinder's six, and sizes the shared
        // Vertices array.
        int vertexCount = builder.SegmentCount * 12;

        builder.Vertices = new jjkjc[vertexCount];
        Parallel.For(0, builder.SegmentCount, jjkim.mtpwk, builder.BuildSegment);

        jjklc meshData = new jjklc(this);
        meshData.mtran = PrimitiveTopology.TriangleList;
        meshData.mtqzy = builder.Vertices;
        meshData.mtrao = vertexCount;
        meshData.mtraq = 28;
        meshData.mtqzr = jjklc.qmcfl.mtqzy;

        mtrry<jjkjc>(meshData.mtqzy, true, meshData.mtran == PrimitiveTopology.TriangleList);

        return meshData;
    }




    /// <summary>
    /// Fills an elliptical ring of width by height as a TriangleList, rotated by rotation radians
    /// about center, from startAngle to endAngle. innerColor sits inside and outerColor outside.
    /// Unlike mudxx it writes no outline or bounds and does not call mtqib.
    /// </summary>
    public override void mudxy(PointFloat center, double startAngle, double endAngle, double rotation, float width, float height, ColorRD innerColor, ColorRD outerColor, float thickness, ref jjksk renderData)
    {

        // The segment count treats half the diagonal as the radius: 2π·sqrt(hd/2). Width 60 and
        // height 80 give hd 50 and 2π·5 ≈ 31.4, so 31 segments whatever the sweep.
        double halfDiagonal = Math.Sqrt(width * width + height * height) / 2;


        int segmentCount = (int)(Math.PI * 2 * halfDiagonal / Math.Sqrt(2 * halfDiagonal));

        // Fewer than one segment clears renderData through jjksk.mttrk.
        if (segmentCount < 1)
        {
            jjksk.mttrk(ref renderData);
            return;
        }

        // A negative span gives a negative step, so the ring is then traced in decreasing angle.
        double angleStep = (endAngle - startAngle) / segmentCount;

        jjkje[] vertices = new jjkje[segmentCount * 6];

        double outerRadiusX = width / 2;
        double outerRadiusY = height / 2;
        // thickness comes off the full width and height, so each side of the band is thickness/2
        // wide: width 60 and thickness 10 give radii 30 and 25. Inner radii are clamped at 0.
        double innerRadiusX = (width - thickness) / 2;
        double innerRadiusY = (height - thickness) / 2;

        if (innerRadiusX < 0) { innerRadiusX = 0; }
        if (innerRadiusY < 0) { innerRadiusY = 0; }

        int innerColorValue = innerColor.mtssf();
        int outerColorValue = outerColor.mtssf();
        float centerX = center.X;
        float centerY = center.Y;

        float cosAngle = (float)Math.Cos(startAngle);
        float sinAngle = (float)Math.Sin(startAngle);
        float cosRotation = (float)Math.Cos(rotation);
        float sinRotation = (float)Math.Sin(rotation);

        // This is the ellipse point (rx·cos t, ry·sin t) rotated by rotation, with the rotated Y
        // subtracted from centerY.
        float prevOuterX = (float)(centerX + outerRadiusX * cosAngle * cosRotation - outerRadiusY * sinAngle * sinRotation);
        float prevOuterY = (float)(centerY - outerRadiusX * cosAngle * sinRotation - outerRadiusY * sinAngle * cosRotation);

        float prevInnerX = (float)(centerX + innerRadiusX * cosAngle * cosRotation - innerRadiusY * sinAngle * sinRotation);
        float prevInnerY = (float)(centerY - innerRadiusX * cosAngle * sinRotation - innerRadiusY * sinAngle * cosRotation);


        for (int segment = 0; segment < segmentCount; segment++)
        {
            // The angle advances before sampling, so segment k spans start + k·step to start +
            // (k+1)·step and the last ends on endAngle up to rounding.
            startAngle += angleStep;

            cosAngle = (float)Math.Cos(startAngle);
            sinAngle = (float)Math.Sin(startAngle);

            float outerX = (float)(centerX + outerRadiusX * cosAngle * cosRotation - outerRadiusY * sinAngle * sinRotation);
            float outerY = (float)(centerY - outerRadiusX * cosAngle * sinRotation - outerRadiusY * sinAngle * cosRotation);

            float innerX = (float)(centerX + innerRadiusX * cosAngle * cosRotation - innerRadiusY * sinAngle * sinRotation);
            float innerY = (float)(centerY - innerRadiusX * cosAngle * sinRotation - innerRadiusY * sinAngle * cosRotation);

            // Same two-triangle layout and color split as in mudxx.
            vertices[segment * 6].mtpzo = prevInnerX;
            vertices[segment * 6].mtpzp = prevInnerY;
            vertices[segment * 6].mtpzj = innerColorValue;

            vertices[segment * 6 + 1].mtpzo = innerX;
            vertices[segment * 6 + 1].mtpzp = innerY;
            vertices[segment * 6 + 1].mtpzj = innerColorValue;

            vertices[segment * 6 + 2].mtpzo = prevOuterX;
            vertices[segment * 6 + 2].mtpzp = prevOuterY;
            vertices[segment * 6 + 2].mtpzj = outerColorValue;


            vertices[segment * 6 + 3].mtpzo = innerX;
            vertices[segment * 6 + 3].mtpzp = innerY;
            vertices[segment * 6 + 3].mtpzj = innerColorValue;

            vertices[segment * 6 + 4].mtpzo = outerX;
            vertices[segment * 6 + 4].mtpzp = outerY;
            vertices[segment * 6 + 4].mtpzj = outerColorValue;

            vertices[segment * 6 + 5].mtpzo = prevOuterX;
            vertices[segment * 6 + 5].mtpzp = prevOuterY;
            vertices[segment * 6 + 5].mtpzj = outerColorValue;

            prevOuterX = outerX;
            prevOuterY = outerY;

            prevInnerX = innerX;
            prevInnerY = innerY;

        }

        // Same renderData rules as mudxv: any non-jjklc is replaced, and a reused jjklc gets muect
        // first.
        var ringData = renderData as jjklc;
        if (ringData == null)
        {
            ringData = new jjklc(this);
            renderData = ringData;
        }
        else
        {
            ringData.muect();
        }

        ringData.mtran = PrimitiveTopology.TriangleList;
        ringData.mtqzv = vertices;
        ringData.mtrao = vertices.Length;
        ringData.mtraq = 12;
        ringData.mtqzr = jjklc.qmcfl.mtqzv;
    }



    /// <summary>
    /// Makes a new jjklc from a TriangleList jjklc. Each vertex array is rebuilt in parallel by
    /// jjkjf or jjkjg workers from color and factor, and the mtrac and mtqba arrays are copied
    /// element by element. It returns null when the source is not a jjklc or not a TriangleList.
    /// Otherwise the copy gets mttrm set and is passed to mtqib before it is returned.
    /// </summary>
    public override jjksk muear(jjksk source,
        ColorRD color,
        double factor)
    {
        RecolorState state = new RecolorState();

        state.Factor = factor;
        // Factor, Source, Target and Color live in the RecolorState struct. All must be set before
        // each Parallel.For, because creating the delegate boxes a copy of state.
        state.Source = source as jjklc;

        if (state.Source == null) { return null; }
        if (state.Source.mtran != PrimitiveTopology.TriangleList) { return null; }


        state.Target = new jjklc(this);
        state.Target.mtran = state.Source.mtran;
        state.Target.mtrao = state.Source.mtrao;
        state.Target.mtraq = state.Source.mtraq;
        state.Target.mtqzr = state.Source.mtqzr;

        state.Color = color.mtssf();

        if (state.Source.mtqzv != null)
        {
            int triangleVertexCount = state.Source.mtqzv.Length;
            // The target array is assigned before the delegate exists; either way the boxed copy
            // reaches it, since Target is a reference.
            state.Target.mtqzv = new jjkje[triangleVertexCount];
            Parallel.For(0, triangleVertexCount, jjkim.mtpwk, state.CopyTriangleVertex);
        }

        if (state.Source.mtqzy != null)
        {
            int meshVertexCount = state.Source.mtqzy.Length;
            state.Target.mtqzy = new jjkjc[meshVertexCount];
            Parallel.For(0, meshVertexCount, jjkim.mtpwk, state.CopyMeshVertex);
        }

        if (state.Source.mtrac != null)
        {
            // PointFloat and Vector3 are structs, so this element copy leaves the target arrays
            // independent of the source's.
            state.Target.mtrac = new PointFloat[state.Source.mtrac.Length];
            for (int index = 0; index < state.Source.mtrac.Length; index++)
            {
                state.Target.mtrac[index] = state.Source.mtrac[index];
            }
        }

        if (state.Source.mtqba != null)
        {
            state.Target.mtqba = new Vector3[state.Source.mtqba.Length];
            for (int index = 0; index < state.Source.mtqba.Length; index++)
            {
                state.Target.mtqba[index] = state.Source.mtqba[index];
            }
        }

        state.Target.mtrap = state.Source.mtrap;
        state.Target.mttrm = true;

        // state.Target is passed by ref, so if mtqib swaps the object, the struct field, and with
        // it the return value, follows.
        mtqib(ref state.Target,
            false);

        return state.Target;
    }

    /// <summary>
    /// Carries the cylinder parameters into Parallel.For. Each BuildSegment call makes a fresh
    /// jjkjd from the fields and lets it handle one segment, so iterations share only the Vertices
    /// array.
    /// </summary>
    struct CylinderBuilder
    {
        public int SegmentCount;
        public float Radius;

        public float BottomY;
        public float TopY;

        public float CenterX;
        public float CenterZ;

        public bool Flag;
        public int Color;

        public double AngleStep;

        public jjkjc[] Vertices;

        public void BuildSegment(int segment)
        {
            jjkjd worker = new jjkjd(SegmentCount, Radius, BottomY, TopY, CenterX, CenterZ, Flag, Color, AngleStep, Vertices);

            worker.mtqoa(segment);
        }
    }

    /// <summary>
    /// Same role as CylinderBuilder without Flag, handing each segment to a fresh jjkji worker.
    /// </summary>
    struct TransformedCylinderBuilder
    {
        public int SegmentCount;
        public float Radius;

        public float BottomY;
        public float TopY;

        public float CenterX;
        public float CenterZ;

        public int Color;

        public double AngleStep;

        public jjkjc[] Vertices;

        public void BuildSegment(int segment)
        {

            jjkji worker = new jjkji(SegmentCount, Radius, BottomY, TopY, CenterX, CenterZ, Color, AngleStep, Vertices);

            worker.mtqop(segment);
        }
    }



    /// <summary>
    /// Same role again, handing each segment to a fresh jjkjj worker; mudwr sizes Vertices at
    /// twelve per segment.
    /// </summary>
    struct ClosedCylinderBuilder
    {
        public int SegmentCount;
        public float Radius;

        public float BottomY;
        public float TopY;

        public float CenterX;
        public float CenterZ;

        public int Color;

        public double AngleStep;

        public jjkjc[] Vertices;

        public void BuildSegment(int segment)
        {
            jjkjj worker = new jjkjj(SegmentCount,
                Radius,
                BottomY,
                TopY,
                CenterX,
                CenterZ,
                Color,
                AngleStep,
                Vertices);

            worker.mtqoc(segment);
        }
    }
    /// <summary>
    /// Carries muear's inputs into its parallel loops. Each call builds a worker for one index from
    /// Color, Source, Factor and Target.
    /// </summary>
    struct RecolorState
    {
        public double Factor;
        public jjklc Source;
        public int Color;

        public jjklc Target;

        public void CopyTriangleVertex(int index)
        {
            jjkjf worker = new jjkjf(Color, Source, Factor, Target);

            worker.mtqou(index);
        }

        public void CopyMeshVertex(int index)
        {
            jjkjg worker = new jjkjg(Color, Source, Factor, Target);

            worker.mtqow(index);
        }
    }
}
