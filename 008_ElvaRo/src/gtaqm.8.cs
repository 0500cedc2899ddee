/*
 * Builds the vertex geometry for a rendering engine: arc outlines, gradient arc bands, three-point
 * gradient rectangles, elliptical gradient bands, slice-based 3D meshes, recoloured copies of
 * shapes, and two-colour bands between two sample series. Most methods work out points with cosine
 * and sine around a centre, subtracting the sine term from y. They fill 2D coloured vertices
 * (gtanh) or 3D vertices (gtamz) six per segment as triangle lists, and store them in a gtaqf or
 * gtaqe shape. A shape passed by ref is reused when it has the expected type and its wscai flag is
 * false; otherwise a new one is created. Vertex arrays from ceihz may come from ArrayPool, and
 * apfmi records this so a replaced array can go back to the shared pool.
 */
using System;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using System.Buffers;

internal partial class gtaqm : RenderingEngineBase, gtast
{
    /// <summary>
    /// Samples points along a circular arc of the given radius into an outline, and computes a
    /// bounding rectangle for the band between radius and radius minus thickness, with each end
    /// pulled in by its inset angle. It then passes the outline to xwzge together with the stroke
    /// settings and the fill colour. xwzge receives a gtaqe, either reused from shape or newly
    /// created, and its result is written back to shape.
    /// </summary>
    public override void xwzfl(PointFloat center, double startAngle, double endAngle, double innerAngleInset, double outerAngleInset, double radius, ColorRD fillColor, 
                                    ColorRD secondaryColor, double thickness, bool strokeFlag, gtarz strokePattern, int strokePatternParameter, ref PointFloat[] arcPoints, ref RectangleRD bounds, ref gtanv shape) 
    {
        // A radius below one pixel clears shape through cfdum and returns; arcPoints and bounds
        // keep their old values.
        if (radius < 1) {
            gtanv.cfdum(ref shape);
            return;
        }

        float centerX = center.X;
        float centerY = center.Y;

        double fullCircle = 2 * Math.PI;

        bool isFullCircle = false;
        // C# % keeps the sign of the dividend, so a negative sweep stays negative. A sweep within
        // 1e-05 of 0 or of 2π counts as a full circle. For example, start 0 and end 2π gives 0
        // after the modulo, and equal start and end angles also draw a whole circle.
        double sweep = (endAngle - startAngle) % fullCircle;
        if (Math.Abs(sweep) < 1e-05 || Math.Abs(sweep - fullCircle) < 1e-05)
        {
            sweep = fullCircle;
            isFullCircle = true;
        }

        // The count is |sweep| * sqrt(radius / 2). For example, radius 50 and sweep π/2 give
        // 1.5708 * 5 = 7.85, which truncates to 7 segments; a full circle at radius 50 gives 31.
        int segmentCount = (int)Math.Abs(sweep * radius / Math.Sqrt(2 * radius));
        // Both early exits leave shape, bounds and arcPoints unchanged, with no cfdum call.
        if (segmentCount < 1)
        {
            return;
        }

        if (segmentCount > 20000)
        {
            return;
        }

        // The outline holds one more point than there are segments. For 7 segments it holds 8
        // points, from the start angle to the end angle inclusive.
        PointFloat[] outline = new PointFloat[segmentCount + 1];
        double angle = startAngle;

        double angleStep = sweep / segmentCount;
        // For a full circle only segmentCount points are computed. The final slot is then copied
        // from the first point, so the outline closes exactly instead of depending on
        // floating-point drift.
        int pointCount = isFullCircle ? segmentCount : segmentCount + 1;
        for (int index = 0; index < pointCount; index++)
        {
            float x = (float)(centerX + Math.Cos(angle) * radius);
            float y = (float)(centerY - Math.Sin(angle) * radius);
            outline[index].X = x;
            outline[index].Y = y;
            angle += angleStep;
        }

        if (isFullCircle)
        {
            outline[segmentCount].X = outline[0].X;
            outline[segmentCount].Y = outline[0].Y;
        }

        // Rounds the segment count down to an even number, but never below 2, by clearing the
        // lowest bit, e.g. 7 becomes 6. The outline array above was already sized from the
        // unrounded count, so it keeps one point per original segment.
        segmentCount = Math.Max((int)(((uint)segmentCount) & 0xFFFFFFFE), 2);

        // Both the inner and outer edges use the rounded, even segment count. The insets move each
        // start angle forward and each end angle back, so the inner and outer edges can cover
        // different angular spans.
        double innerStart = startAngle + innerAngleInset;
        double innerEnd = startAngle + sweep - innerAngleInset;
        double innerStep = (innerEnd - innerStart) / segmentCount;

        double outerStart = startAngle + outerAngleInset;
        double outerEnd = startAngle + sweep - outerAngleInset;
        double outerStep = (outerEnd - outerStart) / segmentCount;

        double outerRadius = radius;
        // A thickness at or above the radius clamps the inner radius to 0, which collapses the
        // inner edge onto the centre.
        double innerRadius = outerRadius - thickness;
        if (innerRadius < 0)
        {
            innerRadius = 0;
        }

        int fillColorValue = fillColor.ivhfw();

        double innerAngle = innerStart;
        double outerAngle = outerStart;

        // These hold the previous sample on each edge. Every loop pass measures both the previous
        // and the current point, so each step adds both ends of its segment to the bounds.
        float prevOuterX = (float)(centerX + Math.Cos(outerAngle) * outerRadius);
        float prevOuterY = (float)(centerY - Math.Sin(outerAngle) * outerRadius);
        float prevInnerX = (float)(centerX + Math.Cos(innerAngle) * innerRadius);
        float prevInnerY = (float)(centerY - Math.Sin(innerAngle) * innerRadius);

        float minX = float.MaxValue;
        float minY = float.MaxValue;
        float maxX = float.MinValue;
        float maxY = float.MinValue;

        for (int index = 0; index < segmentCount; index++)
        {
            // On the last pass the angles are set to the exact end values rather than advanced by
            // the step, which removes any error built up by repeated addition.
            if (index == segmentCount - 1)
            {
                innerAngle = innerEnd;
                outerAngle = outerEnd;
            }
            else
            {
                innerAngle += innerStep;
                outerAngle += outerStep;
            }

            float outerX = (float)(centerX + Math.Cos(outerAngle) * outerRadius);
            float outerY = (float)(centerY - Math.Sin(outerAngle) * outerRadius);
            float innerX = (float)(centerX + Math.Cos(innerAngle) * innerRadius);
            float innerY = (float)(centerY - Math.Sin(innerAngle) * innerRadius);

            // The min/max checks cover inner and outer edge points only. The outline points
            // computed earlier do not enter the bounds.
            if (prevOuterX < minX)
            {
                minX = prevOuterX;
            }

            if (prevOuterY < minY)
            {
                minY = prevOuterY;
            }

            if (outerX < minX)
            {
                minX = outerX;
            }

            if (outerY < minY)
            {
                minY = outerY;
            }

            if (prevInnerX < minX)
            {
                minX = prevInnerX;
            }

            if (prevInnerY < minY)
            {
                minY = prevInnerY;
            }

            if (innerX < minX)
            {
                minX = innerX;
            }

            if (innerY < minY)
            {
                minY = innerY;
            }

            if (maxX < prevOuterX)
            {
                maxX = prevOuterX;
            }

            if (maxY < prevOuterY)
            {
                maxY = prevOuterY;
            }

            if (maxX < outerX)
            {
                maxX = outerX;
            }

            if (maxY < outerY)
            {
                maxY = outerY;
            }

            if (maxX < prevInnerX)
            {
                maxX = prevInnerX;
            }

            if (maxY < prevInnerY)
            {
                maxY = prevInnerY;
            }

            if (maxX < innerX)
            {
                maxX = innerX;
            }

            if (maxY < innerY)
            {
                maxY = innerY;
            }

            prevOuterX = outerX;
            prevOuterY = outerY;
            prevInnerX = innerX;
            prevInnerY = innerY;
        }

        // The bounds rectangle is stored as position plus size. With maxX - minX as the width, a
        // band spanning x from 10 to 90 gets width 80.
        bounds = new RectangleRD(minX, minY, maxX - minX, maxY - minY);

        // A null shape gets a new gtaqe. A non-null shape of any other type throws
        // ArgumentException, so a caller cannot pass a shape built by another method here.
        gtaqe builder = shape as gtaqe;

        if (builder == null)
        {
            if (shape != null)
            {
                throw new ArgumentException(gtbbp.ljpln(55316));
            }

            builder = new gtaqe(this);
            shape = builder;
        }
        else
        {
            // When wscai is set on the existing builder, a fresh gtaqe replaces it instead of
            // being overwritten.
            if (builder.wscai)
            {
                builder = new gtaqe(this);
                shape = builder;
            }
        }

        float lineWidth = (float)thickness;

        gtanv result = builder;
        // The builder is passed through a local because xwzge takes it by ref and may swap it. The
        // value it leaves in result is what shape finally holds.
        xwzge(ref result, outline, strokeFlag, lineWidth, strokePattern, strokePatternParameter, gtasa.bvras, fillColorValue, gtasd.nkutr, true, false, null, false);

        shape = result;
    }

    /// <summary>
    /// Builds a triangle-list band between an inner and an outer arc. Inner-edge vertices take
    /// innerColor and outer-edge vertices take outerColor, so the colour blends across the band's
    /// thickness. It also returns a closed outline of the band and its bounds, and stores the
    /// vertices in a gtaqf that is then passed to ceieh.
    /// </summary>
    public override void xwzfp(PointFloat center, double startAngle, double endAngle, double innerAngleInset, double outerAngleInset, double radius, ColorRD innerColor, 
                                ColorRD outerColor, double thickness, ref PointFloat[] outline, ref RectangleRD bounds, ref gtanv shape) {
        if (radius < 1) {
            gtanv.cfdum(ref shape);
            return;
        }

        float centerX = center.X;
        float centerY = center.Y;

        double fullCircle = 6.283185307179586;
        double angleStart = startAngle;
        double angleEnd = endAngle;

        double sweep = angleEnd - angleStart;
        // A negative sweep returns without touching shape, outline or bounds. Unlike xwzfl, there
        // is no modulo, so the end angle must not be below the start angle.
        if (sweep < 0)
        {
            return;
        }

        // Sweeps of 2π or more are capped at one full turn, and the end angle is recomputed so the
        // inner and outer end angles match the cap.
        if (sweep >= fullCircle)
        {
            sweep = fullCircle;
            angleEnd = startAngle + sweep;
        }

        // The count uses the same |sweep| * sqrt(radius / 2) rule as xwzfl, but is raised to at
        // least m_DefaultMinArcPointCount. Counts above 20000 return with nothing changed.
        int segmentCount = Math.Max((int)Math.Abs(sweep * radius / Math.Sqrt(2 * radius)), RenderingEngineBase.m_DefaultMinArcPointCount);

        if (segmentCount > 20000)
        {
            return;
        }

        // The lowest bit is cleared, so the count becomes even. For example, radius 50 and sweep π
        // give 15.7 → 15 → 14, assuming the minimum is smaller. There is no floor at 2 here.
        segmentCount = (int)(((uint)segmentCount) & 0xFFFFFFFE);

        double innerStart = angleStart + innerAngleInset;
        double innerEnd = angleEnd - innerAngleInset;
        // The step divides by segmentCount - 1 because the angles advance only at the end of each
        // pass. The first pass samples the start angles again, so only segmentCount - 1 advances
        // happen before the last pass snaps to the end angles.
        double innerStep = (innerEnd - innerStart) / (segmentCount - 1);
        double outerStart = startAngle + outerAngleInset;
        double outerEnd = angleEnd - outerAngleInset;
        double outerStep = (outerEnd - outerStart) / (segmentCount - 1);

        // Six vertices per segment make two triangles. Passing null to ceihz asks for an array
        // that is not tied to an existing shape. pooled records whether that array must later go
        // back to ArrayPool.
        int vertexCount = segmentCount * 6;
        gtanh[] vertices = ceihz(null, vertexCount, out bool pooled);
        
        // The outline layout runs as follows. Slots 0..n hold the inner edge from start to end.
        // Slots n+1..2n hold the outer edge from end back to start. Slot 2n+1 repeats the first
        // inner point to close the loop. For n = 4 this gives 10 points.
        outline = new PointFloat[(segmentCount * 2) + 2];

        double outerRadius = radius;
        double innerRadius = outerRadius - thickness;
        if (innerRadius < 0)
        {
            innerRadius = 0;
        }

        int innerColorValue = innerColor.ivhfw();
        int outerColorValue = outerColor.ivhfw();

        double innerAngle = innerStart;
        double outerAngle = outerStart;

        float prevOuterX = (float)(centerX + Math.Cos(outerAngle) * outerRadius); 
        float prevOuterY = (float)(centerY - Math.Sin(outerAngle) * outerRadius); 
        float prevInnerX = (float)(centerX + Math.Cos(innerAngle) * innerRadius); 
        float prevInnerY = (float)(centerY - Math.Sin(innerAngle) * innerRadius); 

        // reverseIndex starts at 2n and counts down, so outer points are written from the back of
        // the outline toward slot n+1.
        int reverseIndex = segmentCount * 2;

        float outerX = 0; 
        float outerY = 0; 
        float innerX = 0; 
        float innerY = 0; 

        float minX = float.MaxValue;
        float minY = float.MaxValue;
        float maxX = float.MinValue; 
        float maxY = float.MinValue;

        for (int index = 0; index < segmentCount; index++)
        {
            if (index == segmentCount - 1)
            {
                innerAngle = innerEnd;
                outerAngle = outerEnd;
            }

            outerX = (float)(centerX + Math.Cos(outerAngle) * outerRadius); 
            outerY = (float)(centerY - Math.Sin(outerAngle) * outerRadius); 
            innerX = (float)(centerX + Math.Cos(innerAngle) * innerRadius); 
            innerY = (float)(centerY - Math.Sin(innerAngle) * innerRadius); 

            // Each segment forms the quad between the previous and current samples, split into two
            // triangles: (prevInner, inner, prevOuter) and (inner, outer, prevOuter). Colour
            // follows the edge each vertex lies on.
            vertices[index * 6].dvaep = prevInnerX;
            vertices[index * 6].dvaeq = prevInnerY;
            vertices[index * 6].dvaer = innerColorValue;

            vertices[index * 6 + 1].dvaep = innerX;
            vertices[index * 6 + 1].dvaeq = innerY;
            vertices[index * 6 + 1].dvaer = innerColorValue;

            vertices[index * 6 + 2].dvaep = prevOuterX;
            vertices[index * 6 + 2].dvaeq = prevOuterY;
            vertices[index * 6 + 2].dvaer = outerColorValue;

            vertices[index * 6 + 3].dvaep = innerX;
            vertices[index * 6 + 3].dvaeq = innerY;
            vertices[index * 6 + 3].dvaer = innerColorValue;

            vertices[index * 6 + 4].dvaep = outerX;
            vertices[index * 6 + 4].dvaeq = outerY;
            vertices[index * 6 + 4].dvaer = outerColorValue;

            vertices[index * 6 + 5].dvaep = prevOuterX;
            vertices[index * 6 + 5].dvaeq = prevOuterY;
            vertices[index * 6 + 5].dvaer = outerColorValue;

            // Each pass stores the previous inner point going forward, so slot i holds the inner
            // sample from before this pass. The final inner point is written after the loop.
            outline[index].X = prevInnerX;
            outline[index].Y = prevInnerY;

            outline[reverseIndex].X = outerX;
            outline[reverseIndex].Y = outerY;

            // On the first pass, slot 2n is overwritten with the starting outer point, and slot
            // 2n+1 gets the starting inner point. This closes the outline back at its beginning.
            if (index == 0)
            {
                outline[segmentCount * 2].X = prevOuterX;
                outline[segmentCount * 2].Y = prevOuterY;
                outline[segmentCount * 2 + 1].X = prevInnerX;
                outline[segmentCount * 2 + 1].Y = prevInnerY;
            }

            reverseIndex--;

            if (prevOuterX < minX)
            {
                minX = prevOuterX;
            }

            if (prevOuterY < minY)
            {
                minY = prevOuterY;
            }

            if (outerX < minX)
            {
                minX = outerX;
            }

            if (outerY < minY)
            {
                minY = outerY;
            }

            if (prevInnerX < minX)
            {
                minX = prevInnerX;
            }

            if (prevInnerY < minY)
            {
                minY = prevInnerY;
            }

            if (innerX < minX)
            {
                minX = innerX;
            }

            if (innerY < minY)
            {
                minY = innerY;
            }

            if (maxX < prevOuterX)
            {
               maxX = prevOuterX;
            }

            if (maxY < prevOuterY)
            {
                maxY = prevOuterY;
            }

            if (maxX < outerX)
            {
                maxX = outerX;
            }

            if (maxY < outerY)
            {
                maxY = outerY;
            }

            if (maxX < prevInnerX)
            {
                maxX = prevInnerX;
            }

            if (maxY < prevInnerY)
            {
                maxY = prevInnerY;
            }

            if (maxX < innerX)
            {
                maxX = innerX;
            }

            if (maxY < innerY)
            {
                maxY = innerY;
            }

            // The angles advance after the current point has been used. The next pass therefore
            // starts from this pass's end point, and the last pass replaces the advanced angle
            // with the exact end value.
            prevOuterX = outerX;
            prevOuterY = outerY;
            prevInnerX = innerX;
            prevInnerY = innerY;
            innerAngle = innerAngle + innerStep;
            outerAngle = outerAngle + outerStep;
        }

        // Slot n is the last inner sample, the turning point where the outline switches from the
        // inner edge to the outer edge.
        outline[segmentCount].X = innerX;
        outline[segmentCount].Y = innerY;

        bounds = new RectangleRD(minX, minY, maxX - minX, maxY - minY);

        // The reuse rules match xwzfl but with gtaqf. A null shape gets a new one, another shape
        // type throws, and wscai forces a replacement.
        gtaqf polyStroker = shape as gtaqf;
        if (polyStroker == null)
        {
            if (shape != null)
            {
                throw new ArgumentException(gtbbp.ljpln(56271));
            }

            polyStroker = new gtaqf(this);
            shape = polyStroker;
        }
        else
        {
            if (polyStroker.wscai)
            {
                polyStroker = new gtaqf(this);
                shape = polyStroker;
            }
            else
            {
                // When the reused shape still holds a pooled vertex array, that array goes back to
                // ArrayPool before the new array takes its place. The new array came from
                // ceihz(null, ...), so the two cannot be the same array.
                if (polyStroker.apfmm != null && polyStroker.apfmi)
                {
                    ArrayPool<gtanh>.Shared.Return(polyStroker.apfmm, false);
                }
            }
        }

        // apfmg and apflo are both set to the full vertex count. nsotu runs only after all fields
        // are assigned, and ceieh receives the completed shape.
        polyStroker.apflr = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
        polyStroker.apfmm = vertices;
        polyStroker.apfmi = pooled;
        polyStroker.apfmg = vertexCount;
        polyStroker.apflo = vertexCount;
        polyStroker.apflp = 12;
        polyStroker.apfmj = gtaqf.okowx.yffdo;
        polyStroker.nsotu();

        ceieh(polyStroker, false);
    }

    /// <summary>
    /// Fills a 3D vertex array of sliceCount slices, six vertices each, around a vertical axis
    /// through origin. The shape spans height centred on origin.Y. The per-slice work runs in
    /// parallel through the viakl callback on a generator object that carries the settings into it.
    /// </summary>
    public override gtanv xwzfr(float radius, float height, int sliceCount, Vector3 origin, ColorRD color, bool gradient) 
    {
        gtaqm.eavel generator = new gtaqm.eavel(); 
        generator.lrqtn = sliceCount;
        generator.lrqtp = radius;
        generator.lrqtr = gradient;
        generator.lrqtu = color.ivhfw();
        // The bottom and top y values are origin.Y ∓ height / 2. For example, origin.Y 0 and
        // height 10 give -5 and 5.
        generator.lrqtv = origin.Y - height / 2.0f;
        generator.lrqtt = origin.Y + height / 2.0f;
        generator.lrqto = origin.X;
        generator.lrqtq = origin.Z;

        // The angle per slice is 2π / sliceCount. For example, 36 slices give 10 degrees each and
        // 216 vertices.
        generator.lrqtm = 3.1415926535897931 / generator.lrqtn * 2;
        int vertexCount = generator.lrqtn * 6;
        generator.lrqts = new gtamz[vertexCount];

        // Parallel.For calls the generator's callback once per slice index from 0 to sliceCount -
        // 1. Every call shares the one vertex array allocated just above.
        System.Threading.Tasks.Parallel.For(0, generator.lrqtn, gtami.bsasj, generator.viakl);

        gtaqf builder = new gtaqf(this);
        builder.apflr = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
        builder.apfmp = generator.lrqts;
        builder.apflo = vertexCount;
        builder.apflp = 28;
        builder.apfmj = gtaqf.okowx.yffdr;

        // The 3D array goes into apfmp rather than the 2D apfmm, and ceihd receives it with a flag
        // saying whether the topology is a triangle list.
        ceihd(builder.apfmp, true, builder.apflr == SharpDX.Direct3D.PrimitiveTopology.TriangleList);

        return builder;
    }

    /// <summary>
    /// Builds the same kind of slice mesh, but always centred on the local origin and without a
    /// gradient setting. Every vertex is then moved by transform, so the matrix alone decides where
    /// the mesh ends up.
    /// </summary>
    public override gtanv xwzfr(float radius, float height, int sliceCount, Matrix transform, ColorRD color) 
    {
        gtaqm.eavem generator = new gtaqm.eavem(); 
        generator.fcxoj = sliceCount;
        generator.fcxol = radius;

        Vector3 origin = new Vector3(0f, 0f, 0f);

        generator.fcxop = color.ivhfw();
        generator.fcxoo = origin.Y - height / 2.0f;
        generator.fcxoq = origin.Y + height / 2.0f;
        generator.fcxok = origin.X;
        generator.fcxom = origin.Z;

        generator.fcxoi = 3.1415926535897931 / generator.fcxoj * 2;
        int vertexCount = generator.fcxoj * 6;
        generator.fcxon = new gtamz[vertexCount];

        System.Threading.Tasks.Parallel.For(0, generator.fcxoj, gtami.bsasj, generator.etdeg);

        Vector3 position;
        // The transform runs on one thread, after Parallel.For has returned, so every slice is
        // complete before it is moved. Vector3.TransformCoordinate applies the full matrix,
        // including the divide by w.
        for (int index = 0; index < vertexCount; index++)
        {
            position = new Vector3(generator.fcxon[index].npjhv.X, generator.fcxon[index].npjhv.Y, 
                                                                generator.fcxon[index].npjhv.Z);
            Vector3.TransformCoordinate(ref position, ref transform, out position);
            generator.fcxon[index].npjhv.X = position.X;
            generator.fcxon[index].npjhv.Y = position.Y;
            generator.fcxon[index].npjhv.Z = position.Z;   
        }

        gtaqf builder = new gtaqf(this);
        builder.apflr = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
        builder.apfmp = generator.fcxon;
        builder.apflo = vertexCount;
        builder.apflp = 28;
        builder.apfmj = gtaqf.okowx.yffdr;

        ceihd(builder.apfmp, true, builder.apflr == SharpDX.Direct3D.PrimitiveTopology.TriangleList);

        return builder;
    }

    /// <summary>
    /// Builds a rectangle of width by height from four triangles, with a three-stop horizontal
    /// gradient: startColor on the left edge, middleColor down the centre line and endColor on the
    /// right edge. The rectangle is rotated about the anchor point, and the anchor point is placed
    /// at position.
    /// </summary>
    public override void xwzfs(PointFloat anchor, PointFloat position, float width, float height, float rotationDegrees, 
                                    ColorRD startColor, ColorRD middleColor, ColorRD endColor, ref gtanv shape) {
        // Any shape that is not a gtaqf is replaced without an exception. A reused gtaqf returns
        // its pooled vertex array and is reset through nsotu before new data is written.
        gtaqf builder = shape as gtaqf;
        if (builder == null) {
            builder = new gtaqf(this);
            shape = builder;
        }
        else {
            if (builder.apfmm != null && builder.apfmi)
            {
                ArrayPool<gtanh>.Shared.Return(builder.apfmm, false);
                builder.apfmm = null;
            }

            builder.nsotu();
        }
        
        // rotationDegrees is converted to radians for Matrix.RotationZ.
        Matrix rotation = Matrix.RotationZ(rotationDegrees * (float)Math.PI / 180.0f);

        int vertexCount = 2 * 6;
        gtanh[] vertices = new gtanh[vertexCount];
        
        builder.apflr = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
        
        // The shift places the anchor at the local origin. With width 100 and anchor.X 0.25,
        // shiftX is 25, so left is -25, middle 25 and right 75. Anchor (0.5, 0.5) centres the
        // rectangle on position.
        float shiftX = (0.5f - anchor.X) * width;
        float shiftY = (anchor.Y - 0.5f) * height;

        float left = -width / 2 + shiftX;
        float lower = -height / 2 + shiftY;
        float middle = shiftX;
        float right = width / 2 + shiftX;
        float upper = height / 2 + shiftY;

        // From here the shift variables hold the final translation, position. The rotation is
        // applied first, so it turns about the anchor.
        shiftX = position.X;
        shiftY = position.Y;

        int startColorValue = startColor.ivhfw();
        int endColorValue = endColor.ivhfw();
        int middleColorValue = middleColor.ivhfw();
        Vector2 corner = new Vector2(left, lower);

        corner = Vector2.TransformCoordinate(corner, rotation);

        // Local y is subtracted from position.Y, so local "upper" ends up at smaller y. The vertex
        // order is: 0–5 form the left half (two triangles, start colour to middle colour), and
        // 6–11 form the right half (middle colour to end colour).
        vertices[0] = new gtanh(shiftX + corner.X, shiftY - corner.Y, startColorValue);
        vertices[5] = new gtanh(shiftX + corner.X, shiftY - corner.Y, startColorValue);

        corner = new Vector2(left, upper);
        corner = Vector2.TransformCoordinate(corner, rotation);
        vertices[1] = new gtanh(shiftX + corner.X, shiftY - corner.Y, startColorValue);

        corner = new Vector2(middle, upper);
        corner = Vector2.TransformCoordinate(corner, rotation);

        vertices[2] = new gtanh(shiftX + corner.X, shiftY - corner.Y, middleColorValue);
        vertices[3] = new gtanh(shiftX + corner.X, shiftY - corner.Y, middleColorValue);
        vertices[7] = new gtanh(shiftX + corner.X, shiftY - corner.Y, middleColorValue);

        corner = new Vector2(middle, lower);
        corner = Vector2.TransformCoordinate(corner, rotation);
        vertices[4] = new gtanh(shiftX + corner.X, shiftY - corner.Y, middleColorValue);
        vertices[6] = new gtanh(shiftX + corner.X, shiftY - corner.Y, middleColorValue);
        vertices[11] = new gtanh(shiftX + corner.X, shiftY - corner.Y, middleColorValue);

        corner = new Vector2(right, upper);
        corner = Vector2.TransformCoordinate(corner, rotation);
        vertices[8] = new gtanh(shiftX + corner.X, shiftY - corner.Y, endColorValue);
        vertices[9] = new gtanh(shiftX + corner.X, shiftY - corner.Y, endColorValue);

        corner = new Vector2(right, lower);
        corner = Vector2.TransformCoordinate(corner, rotation);
        vertices[10] = new gtanh(shiftX + corner.X, shiftY - corner.Y, endColorValue);

        // The array was allocated with new rather than taken from the pool, so apfmi is false and
        // it is never handed to ArrayPool.
        builder.apfmm = vertices;
        builder.apfmi = false;
        builder.apfmg = vertexCount;
        builder.apflo = vertexCount;
        builder.apflp = 12;
        builder.apfmj = gtaqf.okowx.yffdo;
    }

    /// <summary>
    /// Fills a 3D vertex array with twelve vertices per segment around a vertical axis through
    /// origin, spanning height centred on origin.Y. The per-segment callback runs in parallel, and
    /// the result becomes a new triangle-list gtaqf.
    /// </summary>
    public override gtanv xwzft(float radius, float height, int segmentCount, Vector3 origin, ColorRD color) {
        gtaqm.eaven generator = new gtaqm.eaven(); 
        generator.oixrc = segmentCount;
        generator.oixre = radius;
        generator.oixri = color.ivhfw(); 
        generator.oixrh = origin.Y - height / 2.0f;
        generator.oixrj = origin.Y + height / 2.0f;
        generator.oixrd = origin.X;
        generator.oixrf = origin.Z;
        generator.oixrb = 3.1415926535897931 / generator.oixrc * 2;
        // Twelve vertices per segment make four triangles. For example, 24 segments give 288
        // vertices and an angle of 15 degrees per segment.
        int vertexCount = generator.oixrc * 12;

        generator.oixrg = new gtamz[vertexCount];
        System.Threading.Tasks.Parallel.For(0, generator.oixrc, gtami.bsasj, generator.uxlgj);

        gtaqf builder = new gtaqf(this);
        builder.apflr = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
        builder.apfmp = generator.oixrg;
        builder.apflo = vertexCount;
        builder.apflp = 28;
        builder.apfmj = gtaqf.okowx.yffdr;

        ceihd(builder.apfmp, true, builder.apflr == SharpDX.Direct3D.PrimitiveTopology.TriangleList);

        return builder;
    }

    /// <summary>
    /// Builds a triangle band between two rotated ellipses, blending from innerColor on the inner
    /// edge to outerColor on the outer edge. The outer semi-axes are width / 2 and height / 2, and
    /// the inner ones are each reduced by thickness / 2. The band runs from startAngle to endAngle.
    /// </summary>
    public override void xwzfu(PointFloat center, double startAngle, double endAngle, double rotation, float width, float height, 
                                    ColorRD innerColor, ColorRD outerColor, float thickness, ref gtanv shape) {
        
        // The segment count uses half the diagonal as the radius and a full 2π. For width 80 and
        // height 60 the diagonal is 100, the radius 50, and the count 2π * 5 ≈ 31.4 → 31, which
        // gives 186 vertices. A count below one clears shape and returns.
        double radius = Math.Sqrt(width * width + height * height) / 2;
        int segmentCount = (int)(2 * 3.1415926535897931 * radius / Math.Sqrt(2 * radius));
        if (segmentCount < 1)
        {
            gtanv.cfdum(ref shape);
            return;
        }

        // The count always assumes a full turn, while the step spreads those segments over the
        // requested span. A half arc therefore still gets the segment count of a full ellipse.
        double angleStep = (endAngle - startAngle) / segmentCount;

        int vertexCount = segmentCount * 6;

        gtanh[] vertices = null; 

        // The existing shape, if it is a gtaqf, is given to ceihz along with the size, and pooled
        // records where the returned array came from.
        vertices = ceihz(shape as gtaqf, vertexCount, out bool pooled);

        double halfWidth = width / 2.0f;
        double halfHeight = height / 2.0f;
        // Inner semi-axes below 0 are clamped, so a thickness larger than width or height
        // collapses that inner axis onto the centre.
        double innerHalfWidth = (width - thickness) / 2.0f;
        double innerHalfHeight = (height - thickness) / 2.0f;

        if (innerHalfWidth < 0)
        {
            innerHalfWidth = 0;
        }

        if (innerHalfHeight < 0)
        {
            innerHalfHeight = 0;
        }

        int innerColorValue = innerColor.ivhfw();
        int outerColorValue = outerColor.ivhfw();

        float centerX = center.X;
        float centerY = center.Y;

        float cosAngle = (float)(Math.Cos(((double)startAngle)));
        float sinAngle = (float)(Math.Sin(((double)startAngle)));
        float cosRotation = (float)(Math.Cos(((double)rotation)));
        float sinRotation = (float)(Math.Sin(((double)rotation)));

        // Each point is the ellipse point (a·cosθ, b·sinθ) rotated by rotation. Its y is
        // subtracted from centerY, as the circular methods do with the sine.
        float prevOuterX = (float)(centerX + halfWidth * cosAngle * cosRotation - halfHeight * sinAngle * sinRotation);
        float prevOuterY = (float)(centerY - halfWidth * cosAngle * sinRotation - halfHeight * sinAngle * cosRotation);
        float prevInnerX = (float)(centerX + innerHalfWidth * cosAngle * cosRotation - innerHalfHeight * sinAngle * sinRotation);
        float prevInnerY = (float)(centerY - innerHalfWidth * cosAngle * sinRotation - innerHalfHeight * sinAngle * cosRotation);

        for (int index = 0; index < segmentCount; index++)
        {
            // startAngle itself is used as the running angle and is advanced before each sample.
            // Each pass therefore ends one step further on, and after the last pass it equals
            // startAngle plus the full span.
            startAngle += angleStep;
            cosAngle = (float)(Math.Cos(((double)startAngle)));
            sinAngle = (float)(Math.Sin(((double)startAngle)));

            float outerX = (float)(centerX + halfWidth * cosAngle * cosRotation - halfHeight * sinAngle * sinRotation);
            float outerY = (float)(centerY - halfWidth * cosAngle * sinRotation - halfHeight * sinAngle * cosRotation);
            float innerX = (float)(centerX + innerHalfWidth * cosAngle * cosRotation - innerHalfHeight * sinAngle * sinRotation);
            float innerY = (float)(centerY - innerHalfWidth * cosAngle * sinRotation - innerHalfHeight * sinAngle * cosRotation);

            // The six-vertex layout and colour rule are the same as in xwzfp: two triangles per
            // segment, inner colour on inner points and outer colour on outer points.
            vertices[index * 6].dvaep = prevInnerX;
            vertices[index * 6].dvaeq = prevInnerY;
            vertices[index * 6].dvaer = innerColorValue;

            vertices[index * 6 + 1].dvaep = innerX;
            vertices[index * 6 + 1].dvaeq = innerY;
            vertices[index * 6 + 1].dvaer = innerColorValue;

            vertices[index * 6 + 2].dvaep = prevOuterX;
            vertices[index * 6 + 2].dvaeq = prevOuterY;
            vertices[index * 6 + 2].dvaer = outerColorValue;

            vertices[index * 6 + 3].dvaep = innerX;
            vertices[index * 6 + 3].dvaeq = innerY;
            vertices[index * 6 + 3].dvaer = innerColorValue;

            vertices[index * 6 + 4].dvaep = outerX;
            vertices[index * 6 + 4].dvaeq = outerY;
            vertices[index * 6 + 4].dvaer = outerColorValue;

            vertices[index * 6 + 5].dvaep = prevOuterX;
            vertices[index * 6 + 5].dvaeq = prevOuterY;
            vertices[index * 6 + 5].dvaer = outerColorValue;

            prevOuterX = outerX;
            prevOuterY = outerY;
            prevInnerX = innerX;
            prevInnerY = innerY;
        }
          
        // Any non-gtaqf shape is replaced with a new one without an exception. A reused gtaqf is
        // reset with nsotu before its fields are overwritten.
        gtaqf polyStroker = shape as gtaqf;
        if (polyStroker == null) {
            polyStroker = new gtaqf(this);
            shape = polyStroker;
        }
        else {
            polyStroker.nsotu();
        }

        polyStroker.apflr = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
        polyStroker.apfmm = vertices;
        polyStroker.apfmi = pooled;
        polyStroker.apfmg = vertexCount;
        polyStroker.apflo = vertexCount;
        polyStroker.apflp = 12;
        polyStroker.apfmj = gtaqf.okowx.yffdo;
    }

    /// <summary>
    /// Makes a new triangle-list gtaqf that copies the source's settings and arrays, with colours
    /// rewritten from newColor and factor by parallel callbacks. It returns null when the source is
    /// not a gtaqf or is not a triangle list. The new shape is passed to ceieh before it is
    /// returned.
    /// </summary>
    public override gtanv xwzfv(gtanv source, ColorRD newColor, double factor) {
        gtaqm.eaveo recolor = new gtaqm.eaveo();
        recolor.bstyj = factor;
        recolor.bstyh = source as gtaqf;

        // If input shape is null then output shape is null.
        if (recolor.bstyh == null)
        {
            return null;
        }

        // Only triangle-list sources are handled. For any other topology the method returns null.
        if (recolor.bstyh.apflr != SharpDX.Direct3D.PrimitiveTopology.TriangleList)
        {
            return null;
        }

        // The topology, vertex count, apflp and apfmj settings are copied so the copy is drawn the
        // same way. The new colour is stored on the helper object, where the callbacks read it.
        recolor.bstyg = new gtaqf(this);
        recolor.bstyg.apflr = recolor.bstyh.apflr;
        recolor.bstyg.apflo = recolor.bstyh.apflo;
        recolor.bstyg.apflp = recolor.bstyh.apflp;
        recolor.bstyg.apfmj = recolor.bstyh.apfmj;
        recolor.bstyi = newColor.ivhfw();

        // For 2D vertices, ceihz is asked for apfmg entries on the new shape. The callback then
        // runs once per vertex index up to that count, not over the full array length.
        if (recolor.bstyh.apfmm != null)
        {
            int vertexCount = recolor.bstyh.apfmg;
            ceihz(recolor.bstyg, vertexCount, out bool pooled);
            System.Threading.Tasks.Parallel.For(0, vertexCount, gtami.bsasj, recolor.ateuu);

            recolor.bstyg.apfmg = vertexCount;
        }

        // 3D vertices get a new array of the same length, and the second callback processes each
        // index in parallel.
        if (recolor.bstyh.apfmp != null)
        {
            int length = recolor.bstyh.apfmp.Length;
            recolor.bstyg.apfmp = new gtamz[length];

            System.Threading.Tasks.Parallel.For(0, length, gtami.bsasj, recolor.ateuv);
        }

        // PointFloat and Vector3 are structs, so the element-by-element copies give the new shape
        // arrays of its own. Later changes to the source's arrays do not affect it.
        if (recolor.bstyh.apfmt != null)
        {
            recolor.bstyg.apfmt = new PointFloat[recolor.bstyh.apfmt.Length];

            for (int index = 0; index < recolor.bstyh.apfmt.Length; index++)
            {
                recolor.bstyg.apfmt[index] = recolor.bstyh.apfmt[index];
            }
        }

        if (recolor.bstyh.apfkz != null)
        {
            recolor.bstyg.apfkz = new Vector3[recolor.bstyh.apfkz.Length];

            for (int index = 0; index < recolor.bstyh.apfkz.Length; index++)
            {
                recolor.bstyg.apfkz[index] = recolor.bstyh.apfkz[index];
            }
        }

        // apfng is carried over as-is, and wscag is set on the copy before ceieh receives it.
        recolor.bstyg.apfng = recolor.bstyh.apfng;
        recolor.bstyg.wscag = true;

        ceieh(recolor.bstyg, false);
        return recolor.bstyg;
    }

    /// <summary>
    /// Splits the space between two series into coloured triangles. Each sample carries four values
    /// and an x position in fshwb. Where fshwe (first) is at or below fshwg (third), the region
    /// goes to upperShape; where it is above, the region goes to lowerShape. Where the two series
    /// cross within a segment, the segment is split at the crossing. A shape that receives no
    /// vertices is released and its ref set to null.
    /// </summary>
    public override void xwzfw(ref gtanv upperShape, gtate[] samples, float extentA, float extentB, bool reversed, bool monochrome, 
                                        ColorRD upperColor, ColorRD lowerColor, ref gtanv lowerShape) {
        // An empty sample array returns with both shapes untouched. A single sample gets through,
        // builds nothing, and ends with both shapes released.
        if (samples.Length < 1)
        {
            return;
        }

        // Each segment adds at most six vertices to either builder: one full quad, or one triangle
        // to each side. So six per segment is enough room for both.
        int verticesPerSegment = 6;
        int vertexCount = verticesPerSegment * (samples.Length - 1);

        gtaqf upperBuilder = upperShape as gtaqf;
        if (upperBuilder == null) {
            upperBuilder = new gtaqf(this);
            upperShape = upperBuilder;
        }
        else {
            upperBuilder.nsotu();
        }

        // apfmg is reset to zero before the loop, so the count checked after the loop only
        // reflects what this call added through ceidi.
        ceihz(upperBuilder, vertexCount, out bool pooled);
        upperBuilder.apfmg = 0;
        upperBuilder.apflr = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
        upperBuilder.apflp = 12;
        upperBuilder.apfmj = gtaqf.okowx.yffdo;

        gtaqf lowerBuilder = lowerShape as gtaqf;
        if (lowerBuilder == null) {
            lowerBuilder = new gtaqf(this);
            lowerShape = lowerBuilder;
        }
        else {
            lowerShape.nsotu();
        }
        
        ceihz(lowerBuilder, vertexCount, out pooled);
        lowerBuilder.apfmg = 0;

        lowerBuilder.apflr = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
        lowerBuilder.apflp = 12;
        lowerBuilder.apfmj = gtaqf.okowx.yffdo;

        PointFloat[] quad = new PointFloat[6];
        PointFloat[] triangle = new PointFloat[3];

        int segmentCount = samples.Length - 1;

        // In monochrome mode both sides are drawn white, whatever colours were passed in.
        if (monochrome) {
            upperColor = lowerColor = (ColorRD)ColorRD.White.ivhfw();
        }

        for (int index = 0; index < segmentCount; index++)
        {
            float first0 = samples[index].fshwe;
            float second0 = samples[index].fshwd;
            float third0 = samples[index].fshwg;
            float fourth0 = samples[index].fshwf;
            float first1 = samples[index + 1].fshwe;
            float second1 = samples[index + 1].fshwd;
            float third1 = samples[index + 1].fshwg;
            float fourth1 = samples[index + 1].fshwf;

            // In reverse order, the four values of the two ends are swapped, so the segment is
            // built from the later sample toward the earlier one.
            if (reversed)
            {
                float swap = first0;
                first0 = first1;
                first1 = swap;

                swap = second0;
                second0 = second1;
                second1 = swap;

                swap = third0;
                third0 = third1;
                third1 = swap;

                swap = fourth0;
                fourth0 = fourth1;
                fourth1 = swap;
            }

            // low and high are the minimum and maximum of all four values at each end. They set
            // the vertical extent of the shapes, while the first/third comparisons decide which
            // side the shapes go to.
            float low0 = third0;
            float high0 = fourth0;
            float low1 = first1;
            float high1 = second1;

            if (fourth0 < low0)
            {
                low0 = fourth0;
            }

            if (first0 < low0)
            {
                low0 = first0;
            }

            if (second0 < low0)
            {
                low0 = second0;
            }

            if (high0 < third0)
            {
                high0 = third0;
            }

            if (high0 < first0)
            {
                high0 = first0;
            }

            if (high0 < second0)
            {
                high0 = second0;
            }

            if (fourth1 < low1)
            {
                low1 = fourth1;
            }

            if (third1 < low1)
            {
                low1 = third1;
            }

            if (second1 < low1)
            {
                low1 = second1;
            }

            if (high1 < fourth1)
            {
                high1 = fourth1;
            }

            if (high1 < third1)
            {
                high1 = third1;
            }

            if (high1 < first1)
            {
                high1 = first1;
            }

            float position0 = samples[index].fshwb;
            float position1 = samples[index + 1].fshwb;

            // When reversed, the two x positions are swapped and pulled half a unit toward each
            // other. For example, positions 10 and 12 become 11.5 and 10.5.
            if (reversed)
            {
                float swapPosition = position0;
                position0 = position1 - 0.5f;
                position1 = swapPosition + 0.5f;
            }

            // If both positions are equal, the end is moved by 0.5 so the segment has some width.
            // For example, positions 10 and 11 reversed give 10.5 and 10.5, which then become 10.5
            // and 11.
            if (position1 == position0)
            {
                position1 = position1 + 0.5f;
            }

            // Only first and third are truncated to int, and only for the comparisons below. For
            // example, 3.7 and 3.2 both become 3, which counts as equal. The low/high extents were
            // taken before this truncation.
            first0 = (int)first0;
            third0 = (int)third0;
            third1 = (int)third1;
            first1 = (int)first1;

            // When first is at or below third at both ends, the whole segment is one quad of two
            // triangles on the upper shape.
            if (first0 <= third0 && first1 <= third1)
            {
                quad[0].X = position0;
                quad[0].Y = low0;

                quad[1].X = position0;
                quad[1].Y = high0;

                quad[2].X = position1;
                quad[2].Y = high1;

                quad[3].X = position0;
                quad[3].Y = low0;

                quad[4].X = position1;
                quad[4].Y = high1;

                quad[5].X = position1;
                quad[5].Y = low1;

                ceidi(upperBuilder, quad, upperColor, false);
            }
            else if (third0 < first0 && third1 < first1)
            {
                // This is the mirror case: third is below first at both ends, so the same quad
                // goes to the lower shape.
                quad[0].X = position0;
                quad[0].Y = low0;

                quad[1].X = position0;
                quad[1].Y = high0;

                quad[2].X = position1;
                quad[2].Y = high1;

                quad[3].X = position0;
                quad[3].Y = low0;

                quad[4].X = position1;
                quad[4].Y = high1;

                quad[5].X = position1;
                quad[5].Y = low1;

                ceidi(lowerBuilder, quad, lowerColor, false);
            }
            else if (first0 < third0 && third1 < first1)
            {
                // Here the series cross inside the segment, going from first-below-third to
                // first-above-third. The part before the crossing goes to upper and the part after
                // it goes to lower.
                PointFloat lowStart;
                lowStart.X = position0;
                lowStart.Y = low0;

                PointFloat highStart;
                highStart.X = position0;
                highStart.Y = high0;

                PointFloat lowEnd;
                lowEnd.X = position1;
                lowEnd.Y = low1;

                PointFloat highEnd;
                highEnd.X = position1;
                highEnd.Y = high1;

                PointFloat crossing;
                // The two diagonals of the segment's quad are given to hnqeb. If it reports no
                // crossing, the split point is placed at the start x, at the average of the four
                // extremes.
                if (!RenderingEngineBase.hnqeb(lowStart, highEnd, highStart, lowEnd, out crossing))
                {
                    float averageY = (low0 + high0 + low1 + high1) / 4;
                    crossing = new PointFloat(position0, averageY);
                }

                triangle[0] = lowStart;
                triangle[1] = highStart;
                triangle[2] = crossing;

                ceidi(upperBuilder, triangle, upperColor, false);

                triangle[0] = crossing;
                triangle[1] = highEnd;
                triangle[2] = lowEnd;

                ceidi(lowerBuilder, triangle, lowerColor, false);
            }
            else if (first0 == third0)
            {
                // The values are equal at the start, so a single triangle covers the segment.
                // Which side gets it depends on how first and third compare at the end.
                PointFloat lowStart;
                lowStart.X = position0;
                lowStart.Y = low0;

                PointFloat lowEnd;
                lowEnd.X = position1;
                lowEnd.Y = low1;

                PointFloat highEnd;
                highEnd.X = position1;
                highEnd.Y = high1;

                triangle[0] = lowStart;
                triangle[1] = highEnd;
                triangle[2] = lowEnd;

                if (third1 < first1)
                {
                    ceidi(lowerBuilder, triangle, lowerColor, false);
                }
                else
                {
                    ceidi(upperBuilder, triangle, upperColor, false);
                }
            }
            else if (third1 == first1)
            {
                // The values are equal at the end, so a single triangle covers the segment. Which
                // side gets it depends on how first and third compare at the start.
                PointFloat lowStart;
                lowStart.X = position0;
                lowStart.Y = low0;

                PointFloat highStart;
                highStart.X = position0;
                highStart.Y = high0;

                PointFloat lowEnd;
                lowEnd.X = position1;
                lowEnd.Y = low1;

                triangle[0] = lowStart;
                triangle[1] = highStart;
                triangle[2] = lowEnd;

                if (first0 < third0)
                {
                    ceidi(upperBuilder, triangle, upperColor, false);
                }
                else
                {
                    ceidi(lowerBuilder, triangle, lowerColor, false);
                }
            }
            else
            {
                // This is the remaining case: first above third at the start and below it at the
                // end. The part before the crossing goes to lower and the part after it goes to
                // upper. If hnqeb finds no crossing, one triangle goes to lower.
                PointFloat lowStart;
                lowStart.X = position0;
                lowStart.Y = low0;

                PointFloat highStart;
                highStart.X = position0;
                highStart.Y = high0;

                PointFloat lowEnd;
                lowEnd.X = position1;
                lowEnd.Y = low1;

                PointFloat highEnd;
                highEnd.X = position1;
                highEnd.Y = high1;

                PointFloat crossing;

                if (RenderingEngineBase.hnqeb(lowStart, highEnd, highStart, lowEnd, out crossing)) {
                    triangle[0] = lowStart;
                    triangle[1] = highStart;
                    triangle[2] = crossing;
                    ceidi(lowerBuilder, triangle, lowerColor, false);

                    triangle[0] = crossing;
                    triangle[1] = highEnd;
                    triangle[2] = lowEnd;
                    ceidi(upperBuilder, triangle, upperColor, false);
                }
                else {
                    triangle[0] = lowStart;
                    triangle[1] = highStart;
                    triangle[2] = lowEnd;
                    ceidi(lowerBuilder, triangle, lowerColor, false);
                }
            }
        }

        // The draw count is set only for a shape that received vertices. A shape left with zero is
        // passed to dhdbg and its ref set to null, so callers see null rather than an empty shape.
        if (0 < upperBuilder.apfmg)
        {
            upperBuilder.apflo = upperBuilder.apfmg;
        }
        else
        {
            gtaql.dhdbg(upperShape); 
            upperShape = null;
        }

        if (0 < lowerBuilder.apfmg)
        {
            lowerBuilder.apflo = lowerBuilder.apfmg;
        }
        else
        {
            gtaql.dhdbg(lowerShape);
            lowerShape = null;
        }
    }
}
