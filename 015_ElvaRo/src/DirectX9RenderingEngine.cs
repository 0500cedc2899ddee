/*
 * Turns chart shapes into Direct3D 9 vertex arrays held on a geometry bundle: point series become
 * line lists, and rotated rectangles, split markers, ring sectors and ellipse rings become
 * triangle lists. Most methods take the bundle by ref, reuse it when it already has the matching
 * DX9 bundle type, and otherwise create one and write it back, so callers must keep the reference
 * they get back. For 2D output the rbems flag picks the target: plain colored vertices go to
 * vertices_radial, otherwise textured vertices go to vertices, either filled directly or converted
 * by a BreakGeometryTexture overload. Some empty or too small inputs dispose the caller's bundle,
 * while other early exits leave it as it was.
 */
using System;
using System.Linq;
using SharpDX;
using ElvaRo.RenderingDefinitions;
using System.Threading.Tasks;


/// <summary>
/// DirectX9 Rendering engine for LightningChart.
/// </summary>
internal partial class DirectX9RenderingEngine : global::ElvaRo.RenderingEngine.RenderingEngineBase
{
    /// <summary>
    /// Rebuilds the line-list vertices of a 2D point series on the caller's bundle, giving every
    /// vertex the same packed color. Null or empty input disposes the bundle through the ref and
    /// returns. With rbems set, a fresh MeshDefinitions array goes to vertices_radial and vertices
    /// is cleared; otherwise vertices is filled and vertices_radial is cleared, so after the call
    /// exactly one of the two arrays is set.
    /// </summary>
    public override void BreakGeometry(ref GeometryBundle geometry_bundle, PointFloat[] points, int color)
    {
        if (points == null || points.Length < 1)
        {
            GeometryBundle.DisposeGeometryBundle(ref geometry_bundle);
            return;
        }

        // A bundle of another type is replaced by a new one and written back through the ref;
        // LINE_LIST is assigned only to a new bundle, so a reused bundle keeps the mesh type it
        // already had.
        DX9GeometryBundle dx9_gb = geometry_bundle as DX9GeometryBundle;
        if (dx9_gb == null)
        {
            dx9_gb = new DX9GeometryBundle(this);
            dx9_gb.mesh_type = MeshType.LINE_LIST;
            geometry_bundle = dx9_gb;
        }

        int pointCount = points.Length;
        if (rbems)
        {
            MeshDefinitions[] vertices = new MeshDefinitions[pointCount];
            // Up to 999 points are copied in a plain loop, and from 1000 on the copy is spread
            // over threads with Parallel.For. Each index writes only its own slot, so the
            // iterations need no locking.
            if (pointCount < 1000)
            {
                for (int i = 0; i < pointCount; i++)
                {
                    vertices[i].X = points[i].X;
                    vertices[i].Y = points[i].Y;
                    vertices[i].Color = color;
                }
            }
            else
            {
                Parallel.For(0, pointCount, ParallelSettings.opts_1, i  => 
                {
                    vertices[i].X = points[i].X;
                    vertices[i].Y = points[i].Y;
                    vertices[i].Color = color;
                }
                );
            }
            dx9_gb.vertices_radial = vertices;
            dx9_gb.vertices = null;
        }
        else
        {
            // The existing textured array is kept when its length matches the new point count, so
            // breaking the same count again allocates nothing; a different count, such as 500
            // after 400, allocates a new array.
            if (dx9_gb.vertices == null || dx9_gb.vertices.Length != pointCount)
            {
                dx9_gb.vertices = new TexturedMeshDefinitions[pointCount];
            }

            if (pointCount < 1000)
            {
                // Every field, including the constant Texture value 1, is written on each pass,
                // because a reused array still holds the previous call's values.
                for (int i = 0; i < pointCount; i++)
                {
                    dx9_gb.vertices[i].X = points[i].X;
                    dx9_gb.vertices[i].Y = points[i].Y;
                    dx9_gb.vertices[i].Color = color;
                    dx9_gb.vertices[i].Texture = 1;
                }
            }
            else
            {
                Parallel.For(0, pointCount, ParallelSettings.opts_1, i =>
                {
                    dx9_gb.vertices[i].X = points[i].X;
                    dx9_gb.vertices[i].Y = points[i].Y;
                    dx9_gb.vertices[i].Color = color;
                    dx9_gb.vertices[i].Texture = 1;
                }
                );
            }

            dx9_gb.vertices_radial = null;
        }
    }

    /// <summary>
    /// Same pattern as the 2D overload for 3D points on a DX9GeometryBundle3D. It always allocates
    /// a new array, switches to Parallel.For only at 100000 points, and has no rbems branch, so the
    /// result always goes to vertices.
    /// </summary>
    public override void BreakGeometry(ref GeometryBundle geometry_bundle, PointFloat3D[] points, int color)
    {
        if (points == null || points.Length < 1)
        {
            GeometryBundle.DisposeGeometryBundle(ref geometry_bundle);
            return;
        }

        DX9GeometryBundle3D dx9_gb = geometry_bundle as DX9GeometryBundle3D;
        if (dx9_gb == null)
        {
            dx9_gb = new DX9GeometryBundle3D(this);
            dx9_gb.mesh_type = MeshType3D.LINE_LIST;
            geometry_bundle = dx9_gb;
        }

        int pointCount = points.Length;
        MeshDefinitions3D[] vertices = new MeshDefinitions3D[pointCount];

        if (pointCount < 100000)
        {
            for (int i = 0; i < pointCount; i++)
            {
                vertices[i].X = points[i].X;
                vertices[i].Y = points[i].Y;
                vertices[i].Z = points[i].Z;
                vertices[i].Color = color;
            }
        }
        else
        {
            Parallel.For(0, pointCount, ParallelSettings.opts_1, i  =>
            {
                vertices[i].X = points[i].X;
                vertices[i].Y = points[i].Y;
                vertices[i].Z = points[i].Z;
                vertices[i].Color = color;
            }
            );
        }

        dx9_gb.vertices = vertices;
    }

    /// <summary>
    /// Builds a two-triangle rectangle of the given size, rotated about a pivot and placed at
    /// renderingRectangleCenter. Corners on the rectangle's left side take color_bottomLeft and
    /// those on its right side take color_topRight, giving a gradient along the rectangle's own X
    /// axis.
    /// </summary>
    public override void BreakGeometryTexture(PointFloat middlePoint, PointFloat renderingRectangleCenter, float renderingRectangleWidth, float renderingRectangleHeight, float radianAngle, ColorRD color_bottomLeft, ColorRD color_topRight, ref GeometryBundle geometry_bundle)
    {
        DX9GeometryBundle dx9_gb = geometry_bundle as DX9GeometryBundle; ;
        if (dx9_gb == null)
        {
            dx9_gb = new DX9GeometryBundle(this);
            geometry_bundle = dx9_gb;
        }

        // The angle is multiplied by PI/180, so it is taken as degrees: a value of 90 gives a
        // quarter turn.
        Matrix m = SharpDX.Matrix.RotationZ(radianAngle * (float)Math.PI / 180);

        MeshDefinitions[] vertices = new MeshDefinitions[6];
        dx9_gb.mesh_type = MeshType.TRIANGLE_LIST;

        // middlePoint is a fraction of the rectangle, and (0.5, 0.5) pivots about the rectangle's
        // own centre. The offsets shift the rectangle so the pivot lies at the origin before
        // rotating. For width 200 and middlePoint.X 0.25, pixelDistX = 50, so the corners run from
        // x = -50 to 150. The Y term has its sign reversed because Y is later subtracted.
        float pixelDistX = (0.5f - middlePoint.X) * (renderingRectangleWidth);
        float pixelDistY = (middlePoint.Y - 0.5f) * (renderingRectangleHeight);

        float bottomLeftX = -renderingRectangleWidth / 2 + pixelDistX;
        float bottomLeftY = -renderingRectangleHeight / 2 + pixelDistY;
        float topRightX = renderingRectangleWidth / 2 + pixelDistX;
        float topRightY = renderingRectangleHeight / 2 + pixelDistY;


        SharpDX.Vector2 out_point = new SharpDX.Vector2(bottomLeftX, bottomLeftY);
        out_point = Vector2.TransformCoordinate(out_point, m);
        // Rotated offsets are added to the centre in X but subtracted in Y, so the rotation's
        // local Y runs opposite to output Y.
        vertices[0] = new MeshDefinitions(renderingRectangleCenter.X + out_point.X, renderingRectangleCenter.Y - out_point.Y, color_bottomLeft.IntColorRGBA);

        out_point = new SharpDX.Vector2(topRightX, bottomLeftY);
        out_point = Vector2.TransformCoordinate(out_point, m);
        // Indices 0-2 and 3-5 form the two triangles. The corners (bottomLeftX, topRightY) and
        // (topRightX, bottomLeftY) appear in both, so the triangles share that diagonal.
        vertices[2] = new MeshDefinitions(renderingRectangleCenter.X + out_point.X, renderingRectangleCenter.Y - out_point.Y, color_topRight.IntColorRGBA);

        out_point = new SharpDX.Vector2(bottomLeftX, topRightY);
        out_point = Vector2.TransformCoordinate(out_point, m);
        vertices[1] = new MeshDefinitions(renderingRectangleCenter.X + out_point.X, renderingRectangleCenter.Y - out_point.Y, color_bottomLeft.IntColorRGBA);
        vertices[3] = new MeshDefinitions(renderingRectangleCenter.X + out_point.X, renderingRectangleCenter.Y - out_point.Y, color_bottomLeft.IntColorRGBA);

        out_point = new SharpDX.Vector2(topRightX, bottomLeftY);
        out_point = Vector2.TransformCoordinate(out_point, m);
        vertices[5] = new MeshDefinitions(renderingRectangleCenter.X + out_point.X, renderingRectangleCenter.Y - out_point.Y, color_topRight.IntColorRGBA);

        out_point = new SharpDX.Vector2(topRightX, topRightY);
        out_point = Vector2.TransformCoordinate(out_point, m);
        vertices[4] = new MeshDefinitions(renderingRectangleCenter.X + out_point.X, renderingRectangleCenter.Y - out_point.Y, color_topRight.IntColorRGBA);

        if (rbems)
        {
            dx9_gb.vertices_radial = vertices;
        }
        else
        {
            // Without rbems, the plain vertices go through the BreakGeometryTexture overload that
            // fills dx9_gb.vertices by ref.
            BreakGeometryTexture(vertices, ref dx9_gb.vertices);
        }
    }
    /// <summary>
    /// Builds an axis-aligned two-triangle rectangle with a two-color gradient. Rotation is honored
    /// only for exact multiples of 90: the corner colors are swapped, and for quarter turns the box
    /// size is swapped as well. No other angle moves any vertex.
    /// </summary>
    public override void BreakGeometryTexture(RectangleRD rectangle, double rotationAngle, ColorRD color_top, ColorRD color_bottom, ref GeometryBundle geometry_bundle)
    {
        DX9GeometryBundle dx9_gb = geometry_bundle as DX9GeometryBundle;
        if (dx9_gb == null)
        {
            dx9_gb = new DX9GeometryBundle(this);
            geometry_bundle = dx9_gb;
        }
        MeshDefinitions[] vertices = new MeshDefinitions[6];
        dx9_gb.mesh_type = MeshType.TRIANGLE_LIST;

        // C# % keeps the sign of the dividend, so 450 becomes 90 and -90 stays -90. Only 90, ±180,
        // 270 and -90 are matched below; any other non-zero remainder, such as 45 or -270, keeps
        // the unrotated layout.
        rotationAngle = rotationAngle % 360;

        // With no rotation, the left corners take color_top and the right corners take
        // color_bottom, so the gradient runs from left to right.
        int lt = color_top.IntColorRGBA;
        int rt = color_bottom.IntColorRGBA;

        int lb = color_top.IntColorRGBA;
        int rb = color_bottom.IntColorRGBA;
        if (rotationAngle != 0)
        {
            if (rotationAngle == 90)
            {
                lt = color_bottom.IntColorRGBA;
                rt = color_bottom.IntColorRGBA;

                lb = color_top.IntColorRGBA;
                rb = color_top.IntColorRGBA;
                // For a quarter turn the box is moved so its centre stays put while width and
                // height swap their values. For a 100x20 rectangle at (0,0), left = 50-10 = 40 and
                // top = -50+10 = -40.
                float left = (rectangle.Left + (rectangle.Width / 2)) - (rectangle.Height / 2);
                float top = (rectangle.Top - (rectangle.Width / 2)) + (rectangle.Height / 2);
                rectangle = new RectangleRD(left, top, rectangle.Height, rectangle.Width);
            }
            else if (rotationAngle == 180 || rotationAngle == -180)
            {
                lt = color_bottom.IntColorRGBA;
                rt = color_top.IntColorRGBA;

                lb = color_bottom.IntColorRGBA;
                rb = color_top.IntColorRGBA;
            }
            else if (rotationAngle == 270 || rotationAngle == -90)
            {
                lt = color_top.IntColorRGBA;
                rt = color_top.IntColorRGBA;

                lb = color_bottom.IntColorRGBA;
                rb = color_bottom.IntColorRGBA;

                // Same centre-keeping swap of width and height as in the 90 case.
                float left = (rectangle.Left + (rectangle.Width / 2)) - (rectangle.Height / 2);
                float top = (rectangle.Top - (rectangle.Width / 2)) + (rectangle.Height / 2);
                rectangle = new RectangleRD(left, top, rectangle.Height, rectangle.Width);
            }
        }


        // Vertices 0-2 and 3-5 are two triangles that share the diagonal from (X, Y+H) to (X+W,
        // Y). Each corner uses the color chosen above for its position.
        vertices[0] = new MeshDefinitions(rectangle.X, rectangle.Y, lt);
        vertices[1] = new MeshDefinitions(rectangle.X + rectangle.Width, rectangle.Y, rt);
        vertices[2] = new MeshDefinitions(rectangle.X, rectangle.Y + rectangle.Height, lb);
        vertices[3] = new MeshDefinitions(rectangle.X, rectangle.Y + rectangle.Height, lb);
        vertices[4] = new MeshDefinitions(rectangle.X + rectangle.Width, rectangle.Y, rt);
        vertices[5] = new MeshDefinitions(rectangle.X + rectangle.Width, rectangle.Y + rectangle.Height, rb);


        if (rbems)
        {
            dx9_gb.vertices_radial = vertices;
        }
        else
        {
            // This overload of BreakGeometryTexture returns the converted array, which replaces
            // vertices.
            dx9_gb.vertices = BreakGeometryTexture(vertices);
        }
    }
    /// <summary>
    /// Always creates and returns a new bundle. The rectangle is rotated by any angle about its own
    /// centre and filled with one color.
    /// </summary>
    public override GeometryBundle BreakGeometryTextureNewBundle(RectangleRD rectangle, double rotationAngle, ColorRD color)
    {
        DX9GeometryBundle dx9_gb = new DX9GeometryBundle(this);
        MeshDefinitions[] vertices = new MeshDefinitions[6];
        dx9_gb.mesh_type = MeshType.TRIANGLE_LIST;

        rotationAngle = rotationAngle % 360;
        // Worked example: 90 gives a radian angle of -π/2, so cos is about 0 and sin about -1. For
        // a 100x20 rectangle at (0,0) the centre is (50,10), and corner p1 lands at about (50 -
        // 10, 10 + 50) = (40, 60).
        double radianAngle = ((-rotationAngle) / 180) * Math.PI; //Clockwise rotation

        float cos = (float)Math.Cos(radianAngle);
        float sin = (float)Math.Sin(radianAngle);

        float rectangleCenterX = rectangle.X + rectangle.Width / 2;
        float rectangleCenterY = rectangle.Y + rectangle.Height / 2;

        float p1X = rectangleCenterX + (rectangle.X - rectangleCenterX) * cos - (rectangle.Y - rectangleCenterY) * sin;
        float p1Y = rectangleCenterY + (rectangle.X - rectangleCenterX) * sin + (rectangle.Y - rectangleCenterY) * cos;
        float p2X = rectangleCenterX + (rectangle.X + rectangle.Width - rectangleCenterX) * cos - (rectangle.Y - rectangleCenterY) * sin;
        float p2Y = rectangleCenterY + (rectangle.X + rectangle.Width - rectangleCenterX) * sin + (rectangle.Y - rectangleCenterY) * cos;
        float p3X = rectangleCenterX + (rectangle.X - rectangleCenterX) * cos - (rectangle.Y + rectangle.Height - rectangleCenterY) * sin;
        float p3Y = rectangleCenterY + (rectangle.X - rectangleCenterX) * sin + (rectangle.Y + rectangle.Height - rectangleCenterY) * cos;
        float p4X = rectangleCenterX + (rectangle.X + rectangle.Width - rectangleCenterX) * cos -
            (rectangle.Y + rectangle.Height - rectangleCenterY) * sin;
        float p4Y = rectangleCenterY + (rectangle.X + rectangle.Width - rectangleCenterX) * sin +
            (rectangle.Y + rectangle.Height - rectangleCenterY) * cos;

        // The triangles are p1-p2-p4 and p1-p4-p3, which share the p1-p4 diagonal from the (X,Y)
        // corner to the opposite corner.
        vertices[0] = new MeshDefinitions(p1X, p1Y, color.IntColorRGBA);
        vertices[1] = new MeshDefinitions(p2X, p2Y, color.IntColorRGBA);
        vertices[2] = new MeshDefinitions(p4X, p4Y, color.IntColorRGBA);
        vertices[3] = new MeshDefinitions(p1X, p1Y, color.IntColorRGBA);
        vertices[4] = new MeshDefinitions(p4X, p4Y, color.IntColorRGBA);
        vertices[5] = new MeshDefinitions(p3X, p3Y, color.IntColorRGBA);
        if (rbems)
        {
            dx9_gb.vertices_radial = vertices;
        }
        else
        {
            dx9_gb.vertices = BreakGeometryTexture(vertices);
        }
        return dx9_gb;
    }

    /// <summary>
    /// Builds a rotated marker as four triangles. The rectangle is split at its vertical middle:
    /// the left half blends color_markerFill into color_markerOutline, and the right half blends
    /// color_markerOutline into color_markerFillEnd.
    /// </summary>
    public override void BreakGeometryMarker(PointFloat markerLeftCorner, PointFloat middlePoint, float renderingRectangleWidth, float renderingRectangleHeight, float radianAngle, ColorRD color_markerFill, ColorRD color_markerOutline, ColorRD color_markerFillEnd, ref GeometryBundle geometry_bundle)
    {
        DX9GeometryBundle dx9_gb = geometry_bundle as DX9GeometryBundle;
        if (dx9_gb == null)
        {
            dx9_gb = new DX9GeometryBundle(this);
            geometry_bundle = dx9_gb;
        }

        // As in BreakGeometryTexture, the angle is converted as degrees by PI/180.
        Matrix m = SharpDX.Matrix.RotationZ(radianAngle * (float)Math.PI / 180);

        MeshDefinitions[] vertices = new MeshDefinitions[12];
        dx9_gb.mesh_type = MeshType.TRIANGLE_LIST;

        // markerLeftCorner acts as the fractional pivot in the same way middlePoint does in
        // BreakGeometryTexture; (0.5, 0.5) rotates about the marker's centre.
        float pixelDistX = ((0.5f - markerLeftCorner.X) * renderingRectangleWidth);
        float pixelDistY = ((markerLeftCorner.Y - 0.5f) * renderingRectangleHeight);

        float bottomLeftX = -renderingRectangleWidth / 2 + pixelDistX;
        float bottomLeftY = -renderingRectangleHeight / 2 + pixelDistY;
        // middleX is the midpoint of bottomLeftX and topRightX, because both are offset by
        // pixelDistX around zero.
        float middleX = pixelDistX;
        float topRightX = renderingRectangleWidth / 2 + pixelDistX;
        float topRightY = renderingRectangleHeight / 2 + pixelDistY;

        // From here on, pixelDistX and pixelDistY hold the absolute position middlePoint, to which
        // the rotated corners are added, with Y subtracted.
        pixelDistX = middlePoint.X;
        pixelDistY = middlePoint.Y;

        SharpDX.Vector2 out_point = new SharpDX.Vector2(bottomLeftX, bottomLeftY);
        out_point = Vector2.TransformCoordinate(out_point, m);
        // Left half: (bottom-left, top-left, top-middle) and (top-middle, bottom-middle,
        // bottom-left). Right half, in slots 6-11: (bottom-middle, top-middle, top-right) and
        // (top-right, bottom-right, bottom-middle).
        vertices[0] = new MeshDefinitions(pixelDistX + out_point.X, pixelDistY - out_point.Y, color_markerFill.IntColorRGBA);
        vertices[5] = new MeshDefinitions(pixelDistX + out_point.X, pixelDistY - out_point.Y, color_markerFill.IntColorRGBA);

        out_point = new SharpDX.Vector2(bottomLeftX, topRightY);
        out_point = Vector2.TransformCoordinate(out_point, m);
        vertices[1] = new MeshDefinitions(pixelDistX + out_point.X, pixelDistY - out_point.Y, color_markerFill.IntColorRGBA);

        out_point = new SharpDX.Vector2(middleX, topRightY);
        out_point = Vector2.TransformCoordinate(out_point, m);
        vertices[2] = new MeshDefinitions(pixelDistX + out_point.X, pixelDistY - out_point.Y, color_markerOutline.IntColorRGBA);
        vertices[3] = new MeshDefinitions(pixelDistX + out_point.X, pixelDistY - out_point.Y, color_markerOutline.IntColorRGBA);
        vertices[7] = new MeshDefinitions(pixelDistX + out_point.X, pixelDistY - out_point.Y, color_markerOutline.IntColorRGBA);

        out_point = new SharpDX.Vector2(middleX, bottomLeftY);
        out_point = Vector2.TransformCoordinate(out_point, m);
        vertices[4] = new MeshDefinitions(pixelDistX + out_point.X, pixelDistY - out_point.Y, color_markerOutline.IntColorRGBA);
        vertices[6] = new MeshDefinitions(pixelDistX + out_point.X, pixelDistY - out_point.Y, color_markerOutline.IntColorRGBA);
        vertices[11] = new MeshDefinitions(pixelDistX + out_point.X, pixelDistY - out_point.Y, color_markerOutline.IntColorRGBA);

        out_point = new SharpDX.Vector2(topRightX, topRightY);
        out_point = Vector2.TransformCoordinate(out_point, m);
        vertices[8] = new MeshDefinitions(pixelDistX + out_point.X, pixelDistY - out_point.Y, color_markerFillEnd.IntColorRGBA);
        vertices[9] = new MeshDefinitions(pixelDistX + out_point.X, pixelDistY - out_point.Y, color_markerFillEnd.IntColorRGBA);

        out_point = new SharpDX.Vector2(topRightX, bottomLeftY);
        out_point = Vector2.TransformCoordinate(out_point, m);
        vertices[10] = new MeshDefinitions(pixelDistX + out_point.X, pixelDistY - out_point.Y, color_markerFillEnd.IntColorRGBA);

        if (rbems)
        {
            dx9_gb.vertices_radial = vertices;
        }
        else
        {
            dx9_gb.vertices = BreakGeometryTexture(vertices);
        }
    }

    /// <summary>
    /// Samples the outer arc of a ring sector and hands it to BreakGeometryLine as a line strip,
    /// using cornerRadius as the line width. No triangles are built here. The bounding box of the
    /// inner and outer arcs is returned in renderingRect. An outerRadius below 1 disposes the
    /// bundle, but the segment-count exits return and leave it unchanged.
    /// </summary>
    public override void BreakGeometryRingSector(PointFloat renderingRectCenter, double startAngleRad, double endAngleRad, double innerSliceMargin, double outerSliceMargin, double outerRadius, ColorRD color_outerStart, ColorRD color_outerEnd, double cornerRadius, bool border, LineDashStyle lineDashStyle, int dashSpace, ref PointFloat[] borderPoints, ref RectangleRD renderingRect, ref GeometryBundle geometry_bundle)
    {
        if (outerRadius < 1)
        {
            GeometryBundle.DisposeGeometryBundle(ref geometry_bundle);
            return;
        }
        float middlePointX = renderingRectCenter.X;
        float middlePointY = renderingRectCenter.Y;

        double circumference = Math.PI * 2;
        double angle1 = startAngleRad;
        double angle3 = endAngleRad;

        bool drawFullCircle = false;
        // The span is reduced modulo a full turn. A result within 0.00001 of 0 or of 2π is treated
        // as a full circle, so equal start and end angles draw the whole ring. A negative span
        // stays negative, and the arc then runs in the other direction.
        double angleDif_global = (angle3 - angle1) % circumference;
        if (Math.Abs(angleDif_global) < 0.00001 || Math.Abs(angleDif_global - circumference) < 0.00001)
        {
            angleDif_global = circumference;
            drawFullCircle = true;
        }

        // The count equals |span| * sqrt(r/2). For a full circle with r = 100: 6.283 * 100 / 14.14
        // ≈ 44.4, which becomes 44. Below 1 or above 20000 segments, the method returns without
        // touching the bundle or renderingRect.
        int globalSegmentCount = (int)Math.Abs((angleDif_global * outerRadius) / Math.Sqrt(2 * outerRadius));
        if (globalSegmentCount < 1)
        {
            return;
        }
        //Far too points big.
        if (globalSegmentCount > 20000)
            return;

        PointFloat[] globalPoints = new PointFloat[globalSegmentCount + 1];
        double angle = angle1;
        float cos = (float)Math.Cos(angle);
        float sin = (float)Math.Sin(angle);
        float x = (float)(middlePointX + cos * (outerRadius));
        // Y subtracts the sine, so positive angles turn the opposite way on the Y axis to the
        // usual math convention.
        float y = (float)(middlePointY - sin * (outerRadius));
        double globalAngleStep = angleDif_global / globalSegmentCount;


        // A partial arc fills all segmentCount + 1 slots, from the start angle to the end angle
        // inclusive. A full circle stops one short and leaves the last slot for the copy below.
        int globalCount = drawFullCircle ? globalSegmentCount : globalSegmentCount + 1;
        for (int i = 0; i < globalCount; i++)
        {
            x = (float)(middlePointX + Math.Cos(angle) * (outerRadius));
            y = (float)(middlePointY - Math.Sin(angle) * (outerRadius));
            globalPoints[i].X = x;
            globalPoints[i].Y = y;

            angle = angle + globalAngleStep;
        }

        //To make global sure that first and last points are exactly same, if drawing full circle.
        if (drawFullCircle)
        {
            globalPoints[globalSegmentCount].X = globalPoints[0].X;
            globalPoints[globalSegmentCount].Y = globalPoints[0].Y;
        }

        // The count is rounded down to an even number, never below 2, for the inner and outer
        // stepping; globalPoints keeps its odd count. For example 31 becomes 30.
        globalSegmentCount = Math.Max(globalSegmentCount & ~1, 2);


        // The inner and outer edges are each narrowed by their own margin at both ends and then
        // split into the even step count. For example, a span of π/2 with innerSliceMargin 0.05
        // walks the inner angles from start+0.05 to start+π/2-0.05.
        double angle1Temp = angle1 + innerSliceMargin;
        double angle3Temp = angle1 + angleDif_global - innerSliceMargin;
        double innerStep = (angle3Temp - angle1Temp) / globalSegmentCount;

        double startTemp = angle1 + outerSliceMargin;
        double endTemp = angle1 + angleDif_global - outerSliceMargin;
        double outerStep = (endTemp - startTemp) / globalSegmentCount;

        double outerRadiusTemp = outerRadius;
        // The inner edge lies cornerRadius inside the outer radius. It is clamped at 0, so a
        // cornerRadius larger than the radius reaches the centre.
        double smallerRadiusTemp = outerRadiusTemp - cornerRadius;
        if (smallerRadiusTemp < 0)
        {
            smallerRadiusTemp = 0;
        }
        int colorTempStart = color_outerStart.IntColorRGBA;
        int colorTempEnd = color_outerEnd.IntColorRGBA;

        double innerAngle = angle1Temp;
        double outerAngle = startTemp;

        float outerX_start = (float)(middlePointX + Math.Cos(outerAngle) * outerRadiusTemp);
        float outerY_start = (float)(middlePointY - Math.Sin(outerAngle) * outerRadiusTemp);

        float innerX_start = (float)(middlePointX + Math.Cos(innerAngle) * smallerRadiusTemp);
        float innerY_start = (float)(middlePointY - Math.Sin(innerAngle) * smallerRadiusTemp);

        int arrayCount = globalSegmentCount * 2;

        float left1 = 0;
        float top1 = 0;
        float right1 = 0;
        float bottom1 = 0;

        float leftOverAll = Single.MaxValue;
        float topOverAll = Single.MaxValue;
        float bottomOverAll = Single.MinValue;
        float rightOverAll = Single.MinValue;
        // This loop only computes the bounding box of consecutive inner and outer arc points. On
        // the last pass the angles are set directly to their end values, so accumulated rounding
        // in the steps cannot leave the box short of the sector's end.
        for (int i = 0; i < globalSegmentCount; i++)
        {
            if (i == globalSegmentCount - 1)
            {
                innerAngle = angle3Temp;
                outerAngle = endTemp;
            }
            else
            {
                innerAngle += innerStep;
                outerAngle += outerStep;
            }
            left1 = (float)(middlePointX + Math.Cos(outerAngle) * (outerRadiusTemp));
            top1 = (float)(middlePointY - Math.Sin(outerAngle) * (outerRadiusTemp));
            right1 = (float)(middlePointX + Math.Cos(innerAngle) * (smallerRadiusTemp));
            bottom1 = (float)(middlePointY - Math.Sin(innerAngle) * (smallerRadiusTemp));

            arrayCount--;
            if (outerX_start < leftOverAll)
            {
                leftOverAll = outerX_start;
            }

            if (outerY_start < topOverAll)
            {
                topOverAll = outerY_start;
            }

            if (left1 < leftOverAll)
            {
                leftOverAll = left1;
            }

            if (top1 < topOverAll)
            {
                topOverAll = top1;
            }

            if (innerX_start < leftOverAll)
            {
                leftOverAll = innerX_start;
            }

            if (innerY_start < topOverAll)
            {
                topOverAll = innerY_start;
            }

            if (right1 < leftOverAll)
            {
                leftOverAll = right1;
            }

            if (bottom1 < topOverAll)
            {
                topOverAll = bottom1;
            }

            if (rightOverAll < outerX_start)
            {
                rightOverAll = outerX_start;
            }

            if (bottomOverAll < outerY_start)
            {
                bottomOverAll = outerY_start;
            }

            if (rightOverAll < left1)
            {
                rightOverAll = left1;
            }

            if (bottomOverAll < top1)
            {
                bottomOverAll = top1;
            }

            if (rightOverAll < innerX_start)
            {
                rightOverAll = innerX_start;
            }

            if (bottomOverAll < innerY_start)
            {
                bottomOverAll = innerY_start;
            }

            if (rightOverAll < right1)
            {
                rightOverAll = right1;
            }

            if (bottomOverAll < bottom1)
            {
                bottomOverAll = bottom1;
            }
            // Each pass's end points become the next pass's start points, so every sampled point
            // is checked against the box.
            outerX_start = left1;
            outerY_start = top1;
            innerX_start = right1;
            innerY_start = bottom1;
        }

        // The box's width and height are the maximum minus the minimum in each axis, so it covers
        // every sample of both arcs.
        renderingRect = new RectangleRD(leftOverAll, topOverAll, rightOverAll - leftOverAll, bottomOverAll - topOverAll);


        DX9GeometryBundle dx9_gb = geometry_bundle as DX9GeometryBundle;
        if (dx9_gb == null)
        {
            dx9_gb = new DX9GeometryBundle(this);
            geometry_bundle = dx9_gb;
        }

        // cornerRadius sets the inner radius above and also serves here as the stroke width of the
        // arc line.
        float lineWidth = (float)cornerRadius;
        if (border)
        {
            // Takes every point pair in order into its own two slots, so each pair is one dash.
            PointFloat[] borderLinePoints = new PointFloat[globalPoints.Length / 2 * 2];
            // Only an even number of points is taken. With an odd count the last sample is
            // dropped, so 45 points yield 44.
            for (int i = 0; i < globalPoints.Length / 2; i++)
            {
                PointFloat point1 = globalPoints[i * 2];
                PointFloat point2 = globalPoints[i * 2 + 1];
                borderLinePoints[i * 2] = point1;
                borderLinePoints[i * 2 + 1] = point2;
            }
            int[] borderColors = new int[borderLinePoints.Length];
            for (int i = 0; i < borderLinePoints.Length; i++)
            {
                borderColors[i] = color_outerStart.IntColorRGBA;
            }
            // The bundle passes through a GeometryBundle local because a C# ref argument must
            // match the parameter type exactly; the result is cast back afterwards.
            GeometryBundle border_bundle = dx9_gb;
            BreakGeometryLine(LineRenderType.LineStrip, ref border_bundle, borderLinePoints, true, lineWidth, lineDashStyle, dashSpace, LineCapType.Flat, colorTempStart, LineJoinType.Miter, true, false, borderColors, false);
            geometry_bundle = border_bundle as DX9GeometryBundle;
            return;
        }

        // Without a border, the whole sampled arc, including the closing copy for a full circle,
        // is passed as one strip with every point in color_outerStart.
        int[] pointColors = new int[globalPoints.Length];
        for (int i = 0; i < globalPoints.Length; i++)
        {
            pointColors[i] = color_outerStart.IntColorRGBA;
        }
        GeometryBundle line_bundle = dx9_gb;
        BreakGeometryLine(LineRenderType.LineStrip, ref line_bundle, globalPoints, false, lineWidth, lineDashStyle, dashSpace, LineCapType.Flat, colorTempStart, LineJoinType.Miter, true, false, pointColors, false);
        geometry_bundle = line_bundle as DX9GeometryBundle;
    }

    /// <summary>
    /// Triangulates a filled ring sector between the outer radius and a radius cornerRadius
    /// smaller, with a color gradient across the ring's thickness. It also writes a closed outline
    /// of the band to borderPoints and its bounding box to renderingRect. An outerRadius below 1
    /// disposes the bundle; the later early exits leave it unchanged.
    /// </summary>
    public override void BreakGeometryRingSector(PointFloat renderingRectCenter, double startAngleRad, double endAngleRad, double innerSliceMargin, double outerSliceMargin, double outerRadius, ColorRD color_outerStart, ColorRD color_outerEnd, double cornerRadius, ref PointFloat[] borderPoints, ref RectangleRD renderingRect, ref GeometryBundle geometry_bundle)
    {
        if (outerRadius < 1)
        {
            GeometryBundle.DisposeGeometryBundle(ref geometry_bundle);
            return;
        }
        float middlePointX = renderingRectCenter.X;
        float middlePointY = renderingRectCenter.Y;

        double circumference = Math.PI * 2;
        double angle1 = startAngleRad;

        // A negative span returns with no output. A span of a full turn or more is clamped to
        // exactly 2π, and endAngleRad is moved to match, so the end-angle maths below uses the
        // clamped span.
        double angleDif_global = endAngleRad - angle1;
        if (angleDif_global < 0)
            return;

        if (angleDif_global >= circumference)
        {
            angleDif_global = circumference;
            endAngleRad = startAngleRad + angleDif_global;
        }
        // The count follows the same |span| * sqrt(r/2) rule as the bordered overload but is
        // raised to at least m_DefaultMinArcPointCount. Above 20000 the method returns.
        int segmentCount_unadjusted = Math.Max((int)Math.Abs((angleDif_global * outerRadius) / Math.Sqrt(2 * outerRadius)), m_DefaultMinArcPointCount);
        if (segmentCount_unadjusted > 20000)
            return;

        int segmentCount = Math.Min(segmentCount_unadjusted, 50000);


        // Clearing bit 0 rounds the count down, so 45 becomes 44.
        segmentCount &= ~1; //Round to even count.


        // Each segment takes six vertices, for two triangles. The outline holds segmentCount + 1
        // inner points, segmentCount outer points and one closing point.
        MeshDefinitions[] vertices = new MeshDefinitions[segmentCount * 6];
        borderPoints = new PointFloat[segmentCount * 2 + 2];


        double angleDif_inner = angle1 + innerSliceMargin;
        double angleDif_outer = angle1 + outerSliceMargin;

        double angleDif_inner_To = endAngleRad - innerSliceMargin;
        double angleDif_outer_To = endAngleRad - outerSliceMargin;

        // Dividing by segmentCount - 1 places segmentCount sample angles from the narrowed start
        // to the narrowed end inclusive; for example, 44 samples take 43 steps.
        double angleDif_inner_Step = (angleDif_inner_To - angleDif_inner) / (segmentCount - 1);
        double angleDif_outer_Step = (angleDif_outer_To - angleDif_outer) / (segmentCount - 1);

        double outerRadiusTemp = outerRadius;
        double smallerRadiusTemp = outerRadiusTemp - cornerRadius;

        if (smallerRadiusTemp < 0)
        {
            smallerRadiusTemp = 0;
        }

        int colorTempStart = color_outerStart.IntColorRGBA;
        int colorTempEnd = color_outerEnd.IntColorRGBA;


        double last_angle = angleDif_outer;
        double current_angle = angleDif_inner;


        float outerX_start = (float)(middlePointX + Math.Cos(last_angle) * outerRadiusTemp);
        float outerY_start = (float)(middlePointY - Math.Sin(last_angle) * outerRadiusTemp);
        float innerX_start = (float)(middlePointX + Math.Cos(current_angle) * smallerRadiusTemp);
        float innerY_start = (float)(middlePointY - Math.Sin(current_angle) * smallerRadiusTemp);
        int arrayCount = segmentCount * 2;
        float left1 = 0;
        float top1 = 0;
        float right1 = 0;
        float bottom1 = 0;


        float leftOverAll = Single.MaxValue;
        float topOverAll = Single.MaxValue;
        float bottomOverAll = Single.MinValue;
        float rightOverAll = Single.MinValue;


        for (int i = 0; i < segmentCount; i++)
        {
            // The last pass uses the exact end angles instead of the stepped ones, which removes
            // accumulated rounding at the sector's end.
            if (i == segmentCount - 1)
            {
                last_angle = angleDif_outer_To;
                current_angle = angleDif_inner_To;
            }

            left1 = (float)(middlePointX + Math.Cos(last_angle) * (outerRadiusTemp));
            top1 = (float)(middlePointY - Math.Sin(last_angle) * (outerRadiusTemp));
            right1 = (float)(middlePointX + Math.Cos(current_angle) * (smallerRadiusTemp));
            bottom1 = (float)(middlePointY - Math.Sin(current_angle) * (smallerRadiusTemp));
            // Each segment's quad is split into (inner start, inner end, outer start) and (inner
            // end, outer end, outer start). Inner vertices take color_outerStart and outer
            // vertices take color_outerEnd, so the color blends from the inner edge to the outer
            // edge.
            vertices[i * 6].X = innerX_start;
            vertices[i * 6].Y = innerY_start;
            vertices[i * 6].Color = colorTempStart;
            vertices[i * 6 + 1].X = right1;
            vertices[i * 6 + 1].Y = bottom1;
            vertices[i * 6 + 1].Color = colorTempStart;
            vertices[i * 6 + 2].X = outerX_start;
            vertices[i * 6 + 2].Y = outerY_start;
            vertices[i * 6 + 2].Color = colorTempEnd;
            vertices[i * 6 + 3].X = right1;
            vertices[i * 6 + 3].Y = bottom1;
            vertices[i * 6 + 3].Color = colorTempStart;
            vertices[i * 6 + 4].X = left1;
            vertices[i * 6 + 4].Y = top1;
            vertices[i * 6 + 4].Color = colorTempEnd;
            vertices[i * 6 + 5].X = outerX_start;
            vertices[i * 6 + 5].Y = outerY_start;
            vertices[i * 6 + 5].Color = colorTempEnd;

            // The outline first runs forward along the inner arc in slots 0..segmentCount, then
            // back along the outer arc: pass i writes its outer end point to slot 2*segmentCount -
            // i. For segmentCount 4, slots 0-4 hold inner points, slots 5-8 hold outer points from
            // the end back to the start, and slot 9 returns to the inner start.
            borderPoints[i].X = innerX_start;
            borderPoints[i].Y = innerY_start;
            borderPoints[arrayCount].X = left1;
            borderPoints[arrayCount].Y = top1;

            // On the first pass, the top outer slot gets the outer start point and the final slot
            // gets the inner start point, which closes the outline.
            if (i == 0)
            {
                borderPoints[segmentCount * 2].X = outerX_start;
                borderPoints[segmentCount * 2].Y = outerY_start;
                borderPoints[segmentCount * 2 + 1].X = innerX_start;
                borderPoints[segmentCount * 2 + 1].Y = innerY_start;
            }

            arrayCount--;
            if (outerX_start < leftOverAll)
            {
                leftOverAll = outerX_start;
            }
            if (outerY_start < topOverAll)
            {
                topOverAll = outerY_start;
            }
            if (left1 < leftOverAll)
            {
                leftOverAll = left1;
            }
            if (top1 < topOverAll)
            {
                topOverAll = top1;
            }
            if (innerX_start < leftOverAll)
            {
                leftOverAll = innerX_start;
            }
            if (innerY_start < topOverAll)
            {
                topOverAll = innerY_start;
            }
            if (right1 < leftOverAll)
            {
                leftOverAll = right1;
            }
            if (bottom1 < topOverAll)
            {
                topOverAll = bottom1;
            }
            if (rightOverAll < outerX_start)
            {
                rightOverAll = outerX_start;
            }
            if (bottomOverAll < outerY_start)
            {
                bottomOverAll = outerY_start;
            }
            if (rightOverAll < left1)
            {
                rightOverAll = left1;
            }
            if (bottomOverAll < top1)
            {
                bottomOverAll = top1;
            }
            if (rightOverAll < innerX_start)
            {
                rightOverAll = innerX_start;
            }
            if (bottomOverAll < innerY_start)
            {
                bottomOverAll = innerY_start;
            }
            if (rightOverAll < right1)
            {
                rightOverAll = right1;
            }
            if (bottomOverAll < bottom1)
            {
                bottomOverAll = bottom1;
            }
            outerX_start = left1;
            outerY_start = top1;
            innerX_start = right1;
            innerY_start = bottom1;
            // The angles advance through running accumulators, which then seed last_angle and
            // current_angle for the next pass.
            angleDif_outer = angleDif_outer + angleDif_outer_Step;
            angleDif_inner = angleDif_inner + angleDif_inner_Step;
            last_angle = angleDif_outer;
            current_angle = angleDif_inner;
        }
        // No pass inside the loop writes slot segmentCount, so the final inner end point is stored
        // there to join the inner and outer runs.
        borderPoints[segmentCount].X = right1;
        borderPoints[segmentCount].Y = bottom1;
        renderingRect = new RectangleRD(leftOverAll, topOverAll, rightOverAll - leftOverAll, bottomOverAll - topOverAll);

        DX9GeometryBundle dx9_gb = geometry_bundle as DX9GeometryBundle;
        if (dx9_gb == null)
        {
            dx9_gb = new DX9GeometryBundle(this);
            geometry_bundle = dx9_gb;
        }
        dx9_gb.mesh_type = MeshType.TRIANGLE_LIST;

        if (rbems)
        {
            dx9_gb.vertices_radial = vertices;
        }
        else
        {
            dx9_gb.vertices = BreakGeometryTexture(vertices);
        }
    }

    /// <summary>
    /// Triangulates an elliptical band swept from startAngle to endAngle. The band lies between an
    /// outer ellipse of the given width and height and an inner ellipse that is thickness smaller,
    /// rotated by rotationAngle about center. All angles go straight to Math.Cos and Math.Sin, so
    /// they are radians. A segment count below 1 disposes the bundle.
    /// </summary>
    public override void BreakGeometryEllipseRing(PointFloat center, double startAngle, double endAngle, double rotationAngle, float width, float height, ColorRD color_inner, ColorRD color_outer, float thickness, ref GeometryBundle geometry_bundle)
    {
        // The count uses half the diagonal as the radius and depends only on the size, not on the
        // swept span. Width and height of 100 give r ≈ 70.7 and 2π * sqrt(35.35) ≈ 37 segments.
        double radius = Math.Sqrt(width * width + height * height) / 2;
        int segmentCount = (int)(Math.PI * 2 * radius / Math.Sqrt(2 * radius));
        if (segmentCount < 1)
        {
            GeometryBundle.DisposeGeometryBundle(ref geometry_bundle);
            return;
        }

        double angleStep = (endAngle - startAngle) / segmentCount;
        MeshDefinitions[] vertices = new MeshDefinitions[segmentCount * 6];

        double outerRadiusX = width / 2f;
        double outerRadiusY = height / 2f;
        // thickness is subtracted from the full size before halving, so the band is thickness/2
        // wide. Width 100 with thickness 20 gives radii of 50 and 40. Negative radii are clamped
        // to 0, so the band then reaches the centre.
        double innerRadiusX = (width - thickness) / 2f;
        double innerRadiusY = (height - thickness) / 2f;
        if (innerRadiusX < 0)
        {
            innerRadiusX = 0;
        }
        if (innerRadiusY < 0)
        {
            innerRadiusY = 0;
        }

        int colorInner = color_inner.IntColorRGBA;
        int colorOuter = color_outer.IntColorRGBA;
        float centerX = center.X;
        float centerY = center.Y;

        double angle = startAngle;
        float cos = (float)Math.Cos(angle);
        float sin = (float)Math.Sin(angle);
        float rotationCos = (float)Math.Cos(rotationAngle);
        float rotationSin = (float)Math.Sin(rotationAngle);

        // Each point is the ellipse point (rx·cos, ry·sin) rotated by rotationAngle. The rotated Y
        // is subtracted from centerY, as in the other builders.
        float outerX_start = (float)(centerX + outerRadiusX * cos * rotationCos - outerRadiusY * sin * rotationSin);
        float outerY_start = (float)(centerY - outerRadiusX * cos * rotationSin - outerRadiusY * sin * rotationCos);
        float innerX_start = (float)(centerX + innerRadiusX * cos * rotationCos - innerRadiusY * sin * rotationSin);
        float innerY_start = (float)(centerY - innerRadiusX * cos * rotationSin - innerRadiusY * sin * rotationCos);

        for (int i = 0; i < segmentCount; i++)
        {
            angle += angleStep;
            cos = (float)Math.Cos(angle);
            sin = (float)Math.Sin(angle);

            float outerX = (float)(centerX + outerRadiusX * cos * rotationCos - outerRadiusY * sin * rotationSin);
            float outerY = (float)(centerY - outerRadiusX * cos * rotationSin - outerRadiusY * sin * rotationCos);
            float innerX = (float)(centerX + innerRadiusX * cos * rotationCos - innerRadiusY * sin * rotationSin);
            float innerY = (float)(centerY - innerRadiusX * cos * rotationSin - innerRadiusY * sin * rotationCos);

            // Each segment uses the same two-triangle layout as the filled ring sector: inner
            // vertices take color_inner and outer vertices take color_outer.
            vertices[i * 6].X = innerX_start;
            vertices[i * 6].Y = innerY_start;
            vertices[i * 6].Color = colorInner;

            vertices[i * 6 + 1].X = innerX;
            vertices[i * 6 + 1].Y = innerY;
            vertices[i * 6 + 1].Color = colorInner;

            vertices[i * 6 + 2].X = outerX_start;
            vertices[i * 6 + 2].Y = outerY_start;
            vertices[i * 6 + 2].Color = colorOuter;

            vertices[i * 6 + 3].X = innerX;
            vertices[i * 6 + 3].Y = innerY;
            vertices[i * 6 + 3].Color = colorInner;

            vertices[i * 6 + 4].X = outerX;
            vertices[i * 6 + 4].Y = outerY;
            vertices[i * 6 + 4].Color = colorOuter;

            vertices[i * 6 + 5].X = outerX_start;
            vertices[i * 6 + 5].Y = outerY_start;
            vertices[i * 6 + 5].Color = colorOuter;

            outerX_start = outerX;
            outerY_start = outerY;
            innerX_start = innerX;
            innerY_start = innerY;
        }

        // The bundle is reused or created only after the vertices are built, and its mesh type is
        // always reset to TRIANGLE_LIST. rbems then decides whether the plain array is stored in
        // vertices_radial or converted into vertices.
        DX9GeometryBundle dx9_gb = geometry_bundle as DX9GeometryBundle;
        if (dx9_gb == null)
        {
            dx9_gb = new DX9GeometryBundle(this);
            geometry_bundle = dx9_gb;
        }
        dx9_gb.mesh_type = MeshType.TRIANGLE_LIST;

        if (rbems)
        {
            dx9_gb.vertices_radial = vertices;
        }
        else
        {
            dx9_gb.vertices = BreakGeometryTexture(vertices);
        }
    }
}
