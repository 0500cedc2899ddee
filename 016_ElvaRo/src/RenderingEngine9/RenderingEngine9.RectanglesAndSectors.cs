/*
 * Builds triangle-list vertex data for filled 2D shapes: plain and two-band gradient quads,
 * rotated rectangles, and ring sectors of circles and ellipses. It also builds an arc outline,
 * which it hands to MakeLineDrawData. Points are placed in screen space by subtracting the sine or
 * local Y term from the centre's Y, so positive angles turn toward smaller screen Y. Each filled
 * shape is packed as pairs of triangles in a FastColored2DVertexDirectX array and stored in a
 * DrawDataDirectX. The shared flag m_bFastVerticesSupported decides whether that array is kept as
 * is or converted by ConvertFastVerticesToVertices. Most methods reuse the DrawDataDirectX passed
 * by ref, while MakeRectangleRotatedDrawData always returns a new one; the arc and circle sectors
 * also report their covered bounds through drawArea.
 */
using System;
using System.Drawing;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using SharpDX;
using SharpDX.Direct3D9;

namespace ElvaRo.RenderingEngine9
{
    /// <summary>
    /// DirectX9 rendering engine for LanneRen.
    /// </summary>
    internal partial class RenderingEngine9 : RenderingEngineBase
    {
        /// <summary>
        /// Make a rectangle
        /// </summary>
        public override void MakeRectangle(ElvaRo.RenderingDefinitions.PointFloat anchor, ElvaRo.RenderingDefinitions.PointFloat center, float width, float height, float angle, ElvaRo.RenderingDefinitions.ColorRD colorLeft, ElvaRo.RenderingDefinitions.ColorRD colorRight, ref ElvaRo.RenderingEngine.DrawData drawData)
        {
            // The caller's object is reused only when it is already a DrawDataDirectX. Otherwise a
            // new one is created and written back through the ref parameter, so the caller holds
            // it for later calls.
            DrawDataDirectX drawDataX = drawData as DrawDataDirectX;
            if (drawDataX == null)
            {
                drawDataX = new DrawDataDirectX(this);
                drawData = drawDataX;
            }
            // The angle arrives in degrees and is turned into radians for the Z rotation. Rotation
            // happens around the local origin, which the vertex lines below place at the point
            // `center`.
            var rotationMatrixZ = Matrix.RotationZ(angle * (float)Math.PI / 180.0f);
            FastColored2DVertexDirectX[] verticesFast = new FastColored2DVertexDirectX[6];
            drawDataX.Type = DrawDataType.TriangleListPrimitives;
            // The anchor is a 0..1 fraction that chooses where `center` sits inside the rectangle.
            // For example, width 100, height 20 and anchor (0,0) give anchorX 50 and anchorY -10.
            // That yields x0 0, x1 100, y0 -20, y1 0, so `center` becomes the corner at the left
            // and smaller screen-Y edge; anchor (0.5,0.5) centres the rectangle instead.
            var anchorX = (0.5f - anchor.X) * width;
            var anchorY = (anchor.Y - 0.5f) * height;
            var x0 = -width / 2.0f + anchorX;
            var y0 = -height / 2.0f + anchorY;
            var x1 = width / 2.0f + anchorX;
            var y1 = height / 2.0f + anchorY;

            // Each corner is rotated in local space, then shifted by `center`. The local Y is
            // subtracted, which turns the local Y-up frame into the screen's Y-down frame.
            Vector2 pixel = new Vector2(x0, y0);
            pixel = Vector2.TransformCoordinate(pixel, rotationMatrixZ);
            // The two triangles are (0,1,2) = (x0,y0),(x0,y1),(x1,y0) and (3,4,5) =
            // (x0,y1),(x1,y1),(x1,y0). Corners at x0 get colorLeft and corners at x1 get
            // colorRight, giving a gradient along the width that rotates with the shape.
            verticesFast[0] = new FastColored2DVertexDirectX((center.X + pixel.X), (center.Y - pixel.Y), colorLeft.ToArgb());

            pixel = new Vector2(x1, y0);
            pixel = Vector2.TransformCoordinate(pixel, rotationMatrixZ);
            verticesFast[2] = new FastColored2DVertexDirectX((center.X + pixel.X), (center.Y - pixel.Y), colorRight.ToArgb());

            pixel = new Vector2(x0, y1);
            pixel = Vector2.TransformCoordinate(pixel, rotationMatrixZ);
            verticesFast[1] = new FastColored2DVertexDirectX((center.X + pixel.X), (center.Y - pixel.Y), colorLeft.ToArgb());
            verticesFast[3] = new FastColored2DVertexDirectX((center.X + pixel.X), (center.Y - pixel.Y), colorLeft.ToArgb());

            pixel = new Vector2(x1, y0);
            pixel = Vector2.TransformCoordinate(pixel, rotationMatrixZ);
            verticesFast[5] = new FastColored2DVertexDirectX((center.X + pixel.X), (center.Y - pixel.Y), colorRight.ToArgb());

            pixel = new Vector2(x1, y1);
            pixel = Vector2.TransformCoordinate(pixel, rotationMatrixZ);
            verticesFast[4] = new FastColored2DVertexDirectX((center.X + pixel.X), (center.Y - pixel.Y), colorRight.ToArgb());

            // With fast vertices the array is stored directly. Otherwise this overload converts it
            // into the existing PrimitiveVertices through a ref argument.
            if (m_bFastVerticesSupported == true)
            {
                drawDataX.FastPrimitiveVertices = verticesFast;
            }
            else
            {
                ConvertFastVerticesToVertices(verticesFast, ref drawDataX.PrimitiveVertices);
            }
        }



        /// <summary>
        /// Make a rectangle
        /// </summary>
        public override void MakeRectangle(ElvaRo.RenderingDefinitions.RectangleRD rectF, double angle, ElvaRo.RenderingDefinitions.ColorRD colorLeft, ElvaRo.RenderingDefinitions.ColorRD colorRight, ref ElvaRo.RenderingEngine.DrawData drawData)
        {
            // Same reuse rule as the anchored overload: a DrawDataDirectX is created and handed
            // back only when none was passed.
            DrawDataDirectX drawDataX = drawData as DrawDataDirectX;
            if (drawDataX == null)
            {
                drawDataX = new DrawDataDirectX(this);
                drawData = drawDataX;
            }
            FastColored2DVertexDirectX[] verticesFast = new FastColored2DVertexDirectX[6];
            drawDataX.Type = DrawDataType.TriangleListPrimitives;
            // The C# remainder keeps the sign, so 450 becomes 90, -90 stays -90 and -450 becomes
            // -90. The branches below compare these exact values.
            angle %= 360.0;

            // The first pair colours the two corners on the row at rectF.Y, at X and at X + Width.
            // The second pair colours the corners on the row at Y + Height.
            var leftColorInt = colorLeft.ToArgb();
            var rightColorInt = colorRight.ToArgb();
            var leftSideColorInt = colorLeft.ToArgb();
            var rightSideColorInt = colorRight.ToArgb();

            // Only an angle of exactly 90, 180, -180, 270 or -90 changes anything here. Any other
            // angle leaves the quad axis-aligned with its original colours, because this overload
            // never rotates vertices.
            if (angle != 0)
            {
                if (angle == 90.0)
                {
                    // The whole first row gets colorRight and the whole second row colorLeft, so
                    // the gradient now runs along Y instead of X, matching a quarter turn.
                    leftColorInt = colorRight.ToArgb();
                    rightColorInt = colorRight.ToArgb();

                    leftSideColorInt = colorLeft.ToArgb();
                    rightSideColorInt = colorLeft.ToArgb();

                    // The origin is shifted by half the difference of the sides and Width and
                    // Height swap, so the centre stays put. With left 0, top 0, width 100 and
                    // height 20, the new left is 40 and the new top is -40.
                    var left = rectF.Left + rectF.Width / 2 - rectF.Height / 2;
                    var top = rectF.Top - rectF.Width / 2 + rectF.Height / 2;

                    rectF = new ElvaRo.RenderingDefinitions.RectangleRD(left, top, rectF.Height, rectF.Width);
                }
                else if (angle == 180 || angle == -180)
                {
                    // A half turn keeps the rectangle where it is and only mirrors the gradient,
                    // swapping which X side gets which colour.
                    leftColorInt = colorRight.ToArgb();
                    rightColorInt = colorLeft.ToArgb();

                    leftSideColorInt = colorRight.ToArgb();
                    rightSideColorInt = colorLeft.ToArgb();

                }
                else if (angle == 270 || angle == -90)
                {
                    // This is the opposite quarter turn: the first row gets colorLeft and the
                    // second colorRight. Width and Height are swapped about the centre with the
                    // same arithmetic as the 90 branch.
                    leftColorInt = colorLeft.ToArgb();
                    rightColorInt = colorLeft.ToArgb();
                    leftSideColorInt = colorRight.ToArgb();
                    rightSideColorInt = colorRight.ToArgb();
                    var left = rectF.Left + rectF.Width / 2 - rectF.Height / 2;
                    var top = rectF.Top - rectF.Width / 2 + rectF.Height / 2;
                    rectF = new ElvaRo.RenderingDefinitions.RectangleRD(left, top, rectF.Height, rectF.Width);
                }
            }

            // The triangles are (0,1,2) = (X,Y),(X+W,Y),(X,Y+H) and (3,4,5) =
            // (X,Y+H),(X+W,Y),(X+W,Y+H). Each corner takes the colour chosen above for its row and
            // side.
            verticesFast[0] = new FastColored2DVertexDirectX(rectF.X, rectF.Y, leftColorInt);
            verticesFast[1] = new FastColored2DVertexDirectX(rectF.X + rectF.Width, rectF.Y, rightColorInt);
            verticesFast[2] = new FastColored2DVertexDirectX(rectF.X, rectF.Y + rectF.Height, leftSideColorInt);
            verticesFast[3] = new FastColored2DVertexDirectX(rectF.X, rectF.Y + rectF.Height, leftSideColorInt);
            verticesFast[4] = new FastColored2DVertexDirectX(rectF.X + rectF.Width, rectF.Y, rightColorInt);
            verticesFast[5] = new FastColored2DVertexDirectX(rectF.X + rectF.Width, rectF.Y + rectF.Height, rightSideColorInt);

            // Here the conversion uses the returning overload of ConvertFastVerticesToVertices and
            // assigns its result.
            if (m_bFastVerticesSupported == true)
            {
                drawDataX.FastPrimitiveVertices = verticesFast;
            }
            else
            {
                drawDataX.PrimitiveVertices = ConvertFastVerticesToVertices(verticesFast);
            }
        }

        /// <summary>
        /// Make draw data of a rectangle rotated around its center.
        /// </summary>
        /// <param name="rectF"></param>
        /// <param name="angle"></param>
        /// <param name="colorRect"></param>
        /// <returns></returns>
        public override ElvaRo.RenderingEngine.DrawData MakeRectangleRotatedDrawData(ElvaRo.RenderingDefinitions.RectangleRD rectF, double angle, ElvaRo.RenderingDefinitions.ColorRD colorRect)
        {

            // A new object is made on every call, and ownership passes to the caller through the
            // return value.
            DrawDataDirectX drawDataX = new DrawDataDirectX(this);

            FastColored2DVertexDirectX[] verticesFast = new FastColored2DVertexDirectX[6];
            drawDataX.Type = DrawDataType.TriangleListPrimitives;
            // The angle is in degrees here, unlike the sector methods, which take radians.
            angle %= 360.0;

            // The angle is negated before the sine and cosine are taken. With rectangle
            // (0,0,10,20) and angle 90, sin is -1 and cos about 0, so corner A at (0,0) maps to (5
            // - 10, 10 + 5) = (-5, 15).
            double angleToRadians = -angle / 180.0 * Math.PI;
            float sinv = (float)Math.Sin(angleToRadians);
            float cosv = (float)Math.Cos(angleToRadians);

            // Each corner is rotated about the rectangle centre (X + W/2, Y + H/2). The formulas
            // are x' = cx + dx·cos - dy·sin and y' = cy + dx·sin + dy·cos, where dx and dy are the
            // corner's offsets from that centre. A is (X,Y), B is (X+W,Y), C is (X,Y+H) and D is
            // (X+W,Y+H).
            float px_A = ((rectF.X + rectF.Width / 2.0f) + ((rectF.X - (rectF.X + rectF.Width / 2.0f)) * cosv)) - (((rectF.Y - (rectF.Y + rectF.Height / 2.0f)) * sinv));
            float py_A = ((rectF.Y + rectF.Height / 2.0f) + ((rectF.X - (rectF.X + rectF.Width / 2.0f)) * sinv)) + (((rectF.Y - (rectF.Y + rectF.Height / 2.0f)) * cosv));

            float px_B = ((rectF.X + rectF.Width / 2.0f) + ((rectF.X + rectF.Width - (rectF.X + rectF.Width / 2.0f)) * cosv)) - (((rectF.Y - (rectF.Y + rectF.Height / 2.0f)) * sinv));
            float py_B = ((rectF.Y + rectF.Height / 2.0f) + ((rectF.X + rectF.Width - (rectF.X + rectF.Width / 2.0f)) * sinv)) + (((rectF.Y - (rectF.Y + rectF.Height / 2.0f)) * cosv));

            float px_C = ((rectF.X + rectF.Width / 2.0f) + ((rectF.X - (rectF.X + rectF.Width / 2.0f)) * cosv)) - (((rectF.Y + rectF.Height - (rectF.Y + rectF.Height / 2.0f)) * sinv));
            float py_C = ((rectF.Y + rectF.Height / 2.0f) + ((rectF.X - (rectF.X + rectF.Width / 2.0f)) * sinv)) + (((rectF.Y + rectF.Height - (rectF.Y + rectF.Height / 2.0f)) * cosv));

            float px_D = ((rectF.X + rectF.Width / 2.0f) + ((rectF.X + rectF.Width - (rectF.X + rectF.Width / 2.0f)) * cosv)) - (((rectF.Y + rectF.Height - (rectF.Y + rectF.Height / 2.0f)) * sinv));
            float py_D = ((rectF.Y + rectF.Height / 2.0f) + ((rectF.X + rectF.Width - (rectF.X + rectF.Width / 2.0f)) * sinv)) + (((rectF.Y + rectF.Height - (rectF.Y + rectF.Height / 2.0f)) * cosv));

            // The two triangles are A,B,D and A,D,C, splitting the quad along its A–D diagonal;
            // every vertex gets the single colorRect.
            verticesFast[0] = new FastColored2DVertexDirectX(px_A, py_A, colorRect.ToArgb());
            verticesFast[1] = new FastColored2DVertexDirectX(px_B, py_B, colorRect.ToArgb());
            verticesFast[2] = new FastColored2DVertexDirectX(px_D, py_D, colorRect.ToArgb());
            verticesFast[3] = new FastColored2DVertexDirectX(px_A, py_A, colorRect.ToArgb());
            verticesFast[4] = new FastColored2DVertexDirectX(px_D, py_D, colorRect.ToArgb());
            verticesFast[5] = new FastColored2DVertexDirectX(px_C, py_C, colorRect.ToArgb());

            if (m_bFastVerticesSupported == true)
            {
                drawDataX.FastPrimitiveVertices = verticesFast;
            }
            else
            {
                drawDataX.PrimitiveVertices = ConvertFastVerticesToVertices(verticesFast);
            }

            return drawDataX;

        }

        /// <summary>
        /// Make a cylinder
        /// </summary>
        public override void MakeCylinder(ElvaRo.RenderingDefinitions.PointFloat anchor, ElvaRo.RenderingDefinitions.PointFloat center, float width, float height, float angle, ElvaRo.RenderingDefinitions.ColorRD colorLeft, ElvaRo.RenderingDefinitions.ColorRD colorCenter, ElvaRo.RenderingDefinitions.ColorRD colorRight, ref ElvaRo.RenderingEngine.DrawData drawData)
        {
            DrawDataDirectX drawDataX = drawData as DrawDataDirectX;
            if (drawDataX == null)
            {
                drawDataX = new DrawDataDirectX(this);
                drawData = drawDataX;
            }
            // As in MakeRectangle, the angle is in degrees and the rotation turns around `center`.
            var rotationMatrixZ = Matrix.RotationZ(angle * (float)Math.PI / 180.0f);
            // Twelve vertices make two quads side by side, each split into two triangles. The left
            // quad blends colorLeft into colorCenter and the right quad blends colorCenter into
            // colorRight.
            FastColored2DVertexDirectX[] verticesFast = new FastColored2DVertexDirectX[12];
            drawDataX.Type = DrawDataType.TriangleListPrimitives;
            // The anchor works exactly as in the anchored MakeRectangle. The middle column x1 lies
            // halfway between x0 and x2, whatever the anchor.
            var anchorX = (0.5f - anchor.X) * width;
            var anchorY = (anchor.Y - 0.5f) * height;
            var x0 = -width / 2.0f + anchorX;
            var y0 = -height / 2.0f + anchorY;
            var x1 = anchorX;
            var x2 = width / 2.0f + anchorX;
            var y1 = height / 2.0f + anchorY;
            var centerY = center.Y;
            var centerX = center.X;

            // The left quad is (0,1,2) = (x0,y0),(x0,y1),(x1,y1) and (3,4,5) =
            // (x1,y1),(x1,y0),(x0,y0). The right quad is (6,7,8) = (x1,y0),(x1,y1),(x2,y1) and
            // (9,10,11) = (x2,y1),(x2,y0),(x1,y0).
            Vector2 pixel = new Vector2(x0, y0);
            pixel = Vector2.TransformCoordinate(pixel, rotationMatrixZ);
            verticesFast[0] = new FastColored2DVertexDirectX((centerX + pixel.X), (centerY - pixel.Y), colorLeft.ToArgb());
            verticesFast[5] = new FastColored2DVertexDirectX((centerX + pixel.X), (centerY - pixel.Y), colorLeft.ToArgb());

            pixel = new Vector2(x0, y1);
            pixel = Vector2.TransformCoordinate(pixel, rotationMatrixZ);
            verticesFast[1] = new FastColored2DVertexDirectX((centerX + pixel.X), (centerY - pixel.Y), colorLeft.ToArgb());

            pixel = new Vector2(x1, y1);
            pixel = Vector2.TransformCoordinate(pixel, rotationMatrixZ);
            // Vertices on the middle column all carry colorCenter, so both halves meet in the same
            // colour along the shared edge.
            verticesFast[2] = new FastColored2DVertexDirectX((centerX + pixel.X), (centerY - pixel.Y), colorCenter.ToArgb());
            verticesFast[3] = new FastColored2DVertexDirectX((centerX + pixel.X), (centerY - pixel.Y), colorCenter.ToArgb());
            verticesFast[7] = new FastColored2DVertexDirectX((centerX + pixel.X), (centerY - pixel.Y), colorCenter.ToArgb());

            pixel = new Vector2(x1, y0);
            pixel = Vector2.TransformCoordinate(pixel, rotationMatrixZ);
            verticesFast[4] = new FastColored2DVertexDirectX((centerX + pixel.X), (centerY - pixel.Y), colorCenter.ToArgb());
            verticesFast[6] = new FastColored2DVertexDirectX((centerX + pixel.X), (centerY - pixel.Y), colorCenter.ToArgb());
            verticesFast[11] = new FastColored2DVertexDirectX((centerX + pixel.X), (centerY - pixel.Y), colorCenter.ToArgb());

            pixel = new Vector2(x2, y1);
            pixel = Vector2.TransformCoordinate(pixel, rotationMatrixZ);
            verticesFast[8] = new FastColored2DVertexDirectX((centerX + pixel.X), (centerY - pixel.Y), colorRight.ToArgb());
            verticesFast[9] = new FastColored2DVertexDirectX((centerX + pixel.X), (centerY - pixel.Y), colorRight.ToArgb());

            pixel = new Vector2(x2, y0);
            pixel = Vector2.TransformCoordinate(pixel, rotationMatrixZ);
            verticesFast[10] = new FastColored2DVertexDirectX((centerX + pixel.X), (centerY - pixel.Y), colorRight.ToArgb());

            if (m_bFastVerticesSupported == true)
            {
                drawDataX.FastPrimitiveVertices = verticesFast;
            }
            else
            {
                drawDataX.PrimitiveVertices = ConvertFastVerticesToVertices(verticesFast);
            }
        }

        /// <summary>
        /// Make an arc sector as line draw data
        /// </summary>
        public override void MakeArcSectorDrawData(ElvaRo.RenderingDefinitions.PointFloat center, double beginAngle, double endAngle, double angleIncInner, double angleIncOuter, double radius, ElvaRo.RenderingDefinitions.ColorRD colorInner, ElvaRo.RenderingDefinitions.ColorRD colorOuter, double thickness, bool separateLines, ElvaRo.RenderingDefinitions.LinePattern linePattern, int linePatternScale, ref ElvaRo.RenderingDefinitions.PointFloat[] drawDataBorderLinePoints, ref ElvaRo.RenderingDefinitions.RectangleRD drawArea, ref ElvaRo.RenderingEngine.DrawData drawData)
        {
            // Below one pixel of radius, any existing draw data is disposed and the ref set to
            // null, so nothing is drawn.
            if (radius < 1.0)
            {
                ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref drawData);
                return;
            }
            float centerX = center.X;
            float centerY = center.Y;
            double fullCircle = 2.0 * Math.PI;
            bool isFullCircle = false;
            // Angles are in radians. The remainder keeps the sign, so a negative range walks the
            // arc backwards from beginAngle.
            double angleRange = (endAngle - beginAngle) % fullCircle;
            // A range within 1e-05 of zero or of 2π counts as a full circle. This means equal
            // begin and end angles draw a whole ring, not nothing.
            if (Math.Abs(angleRange) < 1e-05 || Math.Abs(angleRange - fullCircle) < 1e-05)
            {
                angleRange = fullCircle;
                isFullCircle = true;
            }
            // The count is |range|·sqrt(radius/2). For example, radius 50 over a full circle gives
            // 2π·5 ≈ 31.4, so 31 points.
            int pointCount = (int)Math.Abs(angleRange * radius / Math.Sqrt(2.0 * radius));
            // On this return and the next, drawData and drawArea are left as the caller passed
            // them, unlike the small-radius case above.
            if (pointCount < 1)
            {
                return;
            }
            if (pointCount > 20000)
            {
                return;
            }

            // One extra slot holds either the end point of an open arc or, for a full circle, a
            // copy of the first point so the outline closes.
            ElvaRo.RenderingDefinitions.PointFloat[] arcPoints = new ElvaRo.RenderingDefinitions.PointFloat[pointCount + 1];
            double angle = beginAngle;
            double angleStep = angleRange / pointCount;
            // A full circle fills only pointCount points, because the point at beginAngle + 2π
            // would repeat the first; it is copied in just below.
            int arcPointCount = isFullCircle ? pointCount : pointCount + 1;
            for (int i = 0; i < arcPointCount; i++)
            {
                // X uses cos and Y subtracts sin, so angle 0 lies at +X from the centre and π/2
                // lies above it on screen.
                arcPoints[i].X = (float)(centerX + Math.Cos(angle) * radius);
                arcPoints[i].Y = (float)(centerY - Math.Sin(angle) * radius);
                angle += angleStep;
            }
            if (isFullCircle)
            {
                arcPoints[pointCount].X = arcPoints[0].X;
                arcPoints[pointCount].Y = arcPoints[0].Y;
            }

            // The count is rounded down to an even value, but never below 2, so 31 becomes 30. Only
            // the bounding-box pass below uses this count; arcPoints keeps its length.
            pointCount = Math.Max(pointCount & 0x7FFFFFFE, 2);
            // The inner and outer edges are each narrowed at both ends by their own angle
            // increment. Only the bounds computed below use these angles; the line points come
            // from arcPoints.
            double innerBeginAngle = beginAngle + angleIncInner;
            double innerEndAngle = beginAngle + angleRange - angleIncInner;
            double innerAngleStep = (innerEndAngle - innerBeginAngle) / pointCount;
            double outerBeginAngle = beginAngle + angleIncOuter;
            double outerEndAngle = beginAngle + angleRange - angleIncOuter;
            double outerAngleStep = (outerEndAngle - outerBeginAngle) / pointCount;
            double outerRadius = radius;
            // A thickness larger than the radius clamps the inner edge to the centre point instead
            // of crossing to the opposite side.
            double innerRadius = outerRadius - thickness;
            if (innerRadius < 0.0)
            {
                innerRadius = 0.0;
            }
            int colorInnerInt = colorInner.ToArgb();
            double innerAngle = innerBeginAngle;
            double outerAngle = outerBeginAngle;
            // The loop works on segment ends, so the starting ends are computed once before it,
            // and each pass moves the current end into the previous slot.
            float prevOuterX = (float)(centerX + Math.Cos(outerAngle) * outerRadius);
            float prevOuterY = (float)(centerY - Math.Sin(outerAngle) * outerRadius);
            float prevInnerX = (float)(centerX + Math.Cos(innerAngle) * innerRadius);
            float prevInnerY = (float)(centerY - Math.Sin(innerAngle) * innerRadius);
            float minX = float.MaxValue;
            float minY = float.MaxValue;
            float maxX = float.MinValue;
            float maxY = float.MinValue;

            for (int segment = 0; segment < pointCount; segment++)
            {
                // The last pass snaps to the exact end angles, so rounding in the repeated
                // additions cannot leave the bounds short of the arc's end.
                if (segment == pointCount - 1)
                {
                    innerAngle = innerEndAngle;
                    outerAngle = outerEndAngle;
                }
                else
                {
                    innerAngle += innerAngleStep;
                    outerAngle += outerAngleStep;
                }
                float outerX = (float)(centerX + Math.Cos(outerAngle) * outerRadius);
                float outerY = (float)(centerY - Math.Sin(outerAngle) * outerRadius);
                float innerX = (float)(centerX + Math.Cos(innerAngle) * innerRadius);
                float innerY = (float)(centerY - Math.Sin(innerAngle) * innerRadius);

                if (prevOuterX < minX) minX = prevOuterX;
                if (prevOuterY < minY) minY = prevOuterY;
                if (outerX < minX) minX = outerX;
                if (outerY < minY) minY = outerY;
                if (prevInnerX < minX) minX = prevInnerX;
                if (prevInnerY < minY) minY = prevInnerY;
                if (innerX < minX) minX = innerX;
                if (innerY < minY) minY = innerY;
                if (maxX < prevOuterX) maxX = prevOuterX;
                if (maxY < prevOuterY) maxY = prevOuterY;
                if (maxX < outerX) maxX = outerX;
                if (maxY < outerY) maxY = outerY;
                if (maxX < prevInnerX) maxX = prevInnerX;
                if (maxY < prevInnerY) maxY = prevInnerY;
                if (maxX < innerX) maxX = innerX;
                if (maxY < innerY) maxY = innerY;

                prevOuterX = outerX;
                prevOuterY = outerY;
                prevInnerX = innerX;
                prevInnerY = innerY;
            }
            // The bounds cover the outer and inner ends of every segment, so the reported area
            // includes the band of the given thickness, not just the radius.
            drawArea = new ElvaRo.RenderingDefinitions.RectangleRD(minX, minY, maxX - minX, maxY - minY);

            // The object is created only after every early return has passed, so failed calls
            // never allocate.
            DrawDataDirectX drawDataX = drawData as DrawDataDirectX;
            if (drawDataX == null)
            {
                drawDataX = new DrawDataDirectX(this);
                drawData = drawDataX;
            }
            float lineWidth = (float)thickness;

            if (separateLines)
            {
                // Consecutive points are taken in pairs (0,1), (2,3) and so on; an odd final point
                // of arcPoints has no partner and is dropped by the integer halving.
                ElvaRo.RenderingDefinitions.PointFloat[] linePoints = new ElvaRo.RenderingDefinitions.PointFloat[arcPoints.Length / 2 * 2];
                for (int pairIndex = 0; pairIndex < arcPoints.Length / 2; pairIndex++)
                {
                    ElvaRo.RenderingDefinitions.PointFloat firstPoint = arcPoints[pairIndex * 2];
                    ElvaRo.RenderingDefinitions.PointFloat secondPoint = arcPoints[pairIndex * 2 + 1];
                    linePoints[pairIndex * 2] = firstPoint;
                    linePoints[pairIndex * 2 + 1] = secondPoint;
                }
                // Every line point gets colorInner, and the same colour is passed as the base
                // colour argument.
                int[] lineColors = new int[linePoints.Length];
                for (int colorIndex = 0; colorIndex < linePoints.Length; colorIndex++)
                {
                    lineColors[colorIndex] = colorInner.ToArgb();
                }
                ElvaRo.RenderingEngine.DrawData separateLineDrawData = drawDataX;
                // The points go in as separate pairs, with the flag after the points set to true,
                // where the connected path below passes false. The result is written back through
                // the ref, because MakeLineDrawData may replace the object it was given.
                MakeLineDrawData(LineDrawDataType.Undefined, ref separateLineDrawData, linePoints, true, lineWidth, linePattern, linePatternScale, LineAntialias.None, colorInnerInt, LineJointMitering.Mitered, true, false, lineColors);
                drawData = separateLineDrawData as DrawDataDirectX;
                return;
            }

            // The whole arc, including the closing copy for a full circle, goes to
            // MakeLineDrawData as one connected run in colorInner.
            int[] arcColors = new int[arcPoints.Length];
            for (int colorIndex = 0; colorIndex < arcPoints.Length; colorIndex++)
            {
                arcColors[colorIndex] = colorInner.ToArgb();
            }
            ElvaRo.RenderingEngine.DrawData lineDrawData = drawDataX;
            MakeLineDrawData(LineDrawDataType.Undefined, ref lineDrawData, arcPoints, false, lineWidth, linePattern, linePatternScale, LineAntialias.None, colorInnerInt, LineJointMitering.Mitered, true, false, arcColors);
            drawData = lineDrawData as DrawDataDirectX;
        }

        /// <summary>
        /// Make a circle sector
        /// </summary>
        public override void MakeCircleSectorDrawData(ElvaRo.RenderingDefinitions.PointFloat center, double beginAngle, double endAngle, double angleIncInner, double angleIncOuter, double radius, ElvaRo.RenderingDefinitions.ColorRD colorInner, ElvaRo.RenderingDefinitions.ColorRD colorOuter, double thickness, ref ElvaRo.RenderingDefinitions.PointFloat[] drawDataBorderLinePoints, ref ElvaRo.RenderingDefinitions.RectangleRD drawArea, ref ElvaRo.RenderingEngine.DrawData drawData)
        {
            // A radius below one pixel disposes the draw data and sets the ref to null. A negative
            // range, checked next, instead returns with everything untouched.
            if (radius < 1.0)
            {
                ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref drawData);
                return;
            }
            float centerX = center.X;
            float centerY = center.Y;
            double fullCircle = 2.0 * Math.PI;
            // Unlike the arc method, there is no remainder here: a negative range draws nothing,
            // and a range of 2π or more is clamped to one full turn, with endAngle moved to match.
            double angleRange = endAngle - beginAngle;
            if (angleRange < 0.0)
            {
                return;
            }
            if (angleRange >= fullCircle)
            {
                angleRange = fullCircle;
                endAngle = beginAngle + angleRange;
            }
            // The count is |range|·sqrt(radius/2), but at least m_DefaultMinArcPointCount. For
            // example, radius 50 over a half circle gives π·5 ≈ 15.7, so 15 before rounding.
            int segmentCount = Math.Max((int)Math.Abs(angleRange * radius / Math.Sqrt(2.0 * radius)), m_DefaultMinArcPointCount);
            if (segmentCount > 20000)
            {
                return;
            }
            segmentCount = Math.Min(segmentCount, 50000);
            // Clearing the lowest bit rounds the count down to an even number, so the 15 above
            // becomes 14.
            segmentCount &= ~1;

            double innerBeginAngle = beginAngle + angleIncInner;
            double innerEndAngle = endAngle - angleIncInner;
            // The step divides by segmentCount - 1, because the first pass still sits at the begin
            // angle and the remaining passes must land on the end angle exactly on the last one.
            double innerAngleStep = (innerEndAngle - innerBeginAngle) / (segmentCount - 1);
            double outerBeginAngle = beginAngle + angleIncOuter;
            double outerEndAngle = endAngle - angleIncOuter;
            double outerAngleStep = (outerEndAngle - outerBeginAngle) / (segmentCount - 1);
            // Each segment owns six vertices, two triangles, written at segment·6.
            FastColored2DVertexDirectX[] verticesFast = new FastColored2DVertexDirectX[segmentCount * 6];
            // The outline holds 2·segmentCount + 2 points. The first segmentCount + 1 follow the
            // inner edge from begin to end; the next segmentCount follow the outer edge back from
            // end to begin. The last entry repeats the first inner point, so with 4 segments there
            // are 10 points and index 9 closes the loop.
            drawDataBorderLinePoints = new ElvaRo.RenderingDefinitions.PointFloat[segmentCount * 2 + 2];
            double outerRadius = radius;
            double innerRadius = outerRadius - thickness;
            if (innerRadius < 0.0)
            {
                innerRadius = 0.0;
            }
            int colorInnerInt = colorInner.ToArgb();
            int colorOuterInt = colorOuter.ToArgb();
            double innerAngle = innerBeginAngle;
            double outerAngle = outerBeginAngle;
            float prevOuterX = (float)(centerX + Math.Cos(outerAngle) * outerRadius);
            float prevOuterY = (float)(centerY - Math.Sin(outerAngle) * outerRadius);
            float prevInnerX = (float)(centerX + Math.Cos(innerAngle) * innerRadius);
            float prevInnerY = (float)(centerY - Math.Sin(innerAngle) * innerRadius);
            // The outer edge is written backwards, starting at the highest outer slot and moving
            // down one each pass, so index 2·segmentCount - k holds segment k's outer point.
            int outerBorderIndex = segmentCount * 2;
            float outerX = 0f;
            float outerY = 0f;
            float innerX = 0f;
            float innerY = 0f;
            float minX = float.MaxValue;
            float minY = float.MaxValue;
            float maxX = float.MinValue;
            float maxY = float.MinValue;

            // In the first pass the current angles equal the begin angles, so that pass produces a
            // zero-area quad; the angles advance only at the end of each pass.
            for (int segment = 0; segment < segmentCount; segment++)
            {
                // The final pass uses the end angles directly, so rounding in the repeated
                // additions cannot leave a gap at the sector's end.
                if (segment == segmentCount - 1)
                {
                    innerAngle = innerEndAngle;
                    outerAngle = outerEndAngle;
                }
                outerX = (float)(centerX + Math.Cos(outerAngle) * outerRadius);
                outerY = (float)(centerY - Math.Sin(outerAngle) * outerRadius);
                innerX = (float)(centerX + Math.Cos(innerAngle) * innerRadius);
                innerY = (float)(centerY - Math.Sin(innerAngle) * innerRadius);

                // The triangles are (prevInner, inner, prevOuter) and (inner, outer, prevOuter).
                // Inner points take colorInner and outer points colorOuter, which gives a radial
                // gradient across the band.
                int vertexIndex = segment * 6;
                verticesFast[vertexIndex].X = prevInnerX;
                verticesFast[vertexIndex].Y = prevInnerY;
                verticesFast[vertexIndex].Color = colorInnerInt;
                verticesFast[vertexIndex + 1].X = innerX;
                verticesFast[vertexIndex + 1].Y = innerY;
                verticesFast[vertexIndex + 1].Color = colorInnerInt;
                verticesFast[vertexIndex + 2].X = prevOuterX;
                verticesFast[vertexIndex + 2].Y = prevOuterY;
                verticesFast[vertexIndex + 2].Color = colorOuterInt;
                verticesFast[vertexIndex + 3].X = innerX;
                verticesFast[vertexIndex + 3].Y = innerY;
                verticesFast[vertexIndex + 3].Color = colorInnerInt;
                verticesFast[vertexIndex + 4].X = outerX;
                verticesFast[vertexIndex + 4].Y = outerY;
                verticesFast[vertexIndex + 4].Color = colorOuterInt;
                verticesFast[vertexIndex + 5].X = prevOuterX;
                verticesFast[vertexIndex + 5].Y = prevOuterY;
                verticesFast[vertexIndex + 5].Color = colorOuterInt;

                // The inner outline records the previous inner point, so after the loop one more
                // slot, segmentCount, still needs the last inner point.
                drawDataBorderLinePoints[segment].X = prevInnerX;
                drawDataBorderLinePoints[segment].Y = prevInnerY;
                drawDataBorderLinePoints[outerBorderIndex].X = outerX;
                drawDataBorderLinePoints[outerBorderIndex].Y = outerY;
                // On the first pass the two slots that join the outer edge back to the inner edge
                // are filled with the begin points. The outer begin point matches what the line
                // above already wrote there.
                if (segment == 0)
                {
                    drawDataBorderLinePoints[segmentCount * 2].X = prevOuterX;
                    drawDataBorderLinePoints[segmentCount * 2].Y = prevOuterY;
                    drawDataBorderLinePoints[segmentCount * 2 + 1].X = prevInnerX;
                    drawDataBorderLinePoints[segmentCount * 2 + 1].Y = prevInnerY;
                }
                outerBorderIndex--;

                // These are the same bounds rules as the arc method: both radii and both ends of
                // each segment are included.
                if (prevOuterX < minX) minX = prevOuterX;
                if (prevOuterY < minY) minY = prevOuterY;
                if (outerX < minX) minX = outerX;
                if (outerY < minY) minY = outerY;
                if (prevInnerX < minX) minX = prevInnerX;
                if (prevInnerY < minY) minY = prevInnerY;
                if (innerX < minX) minX = innerX;
                if (innerY < minY) minY = innerY;
                if (maxX < prevOuterX) maxX = prevOuterX;
                if (maxY < prevOuterY) maxY = prevOuterY;
                if (maxX < outerX) maxX = outerX;
                if (maxY < outerY) maxY = outerY;
                if (maxX < prevInnerX) maxX = prevInnerX;
                if (maxY < prevInnerY) maxY = prevInnerY;
                if (maxX < innerX) maxX = innerX;
                if (maxY < innerY) maxY = innerY;

                prevOuterX = outerX;
                prevOuterY = outerY;
                prevInnerX = innerX;
                prevInnerY = innerY;
                innerAngle += innerAngleStep;
                outerAngle += outerAngleStep;
            }
            // This stores the inner end point, which completes the inner edge before the outer
            // edge starts at segmentCount + 1.
            drawDataBorderLinePoints[segmentCount].X = innerX;
            drawDataBorderLinePoints[segmentCount].Y = innerY;
            drawArea = new ElvaRo.RenderingDefinitions.RectangleRD(minX, minY, maxX - minX, maxY - minY);

            // Reuse or creation happens only after the vertices are built;
            // drawDataBorderLinePoints and drawArea are already replaced at this point.
            DrawDataDirectX drawDataX = drawData as DrawDataDirectX;
            if (drawDataX == null)
            {
                drawDataX = new DrawDataDirectX(this);
                drawData = drawDataX;
            }
            drawDataX.Type = DrawDataType.TriangleListPrimitives;
            if (m_bFastVerticesSupported == true)
            {
                drawDataX.FastPrimitiveVertices = verticesFast;
            }
            else
            {
                drawDataX.PrimitiveVertices = ConvertFastVerticesToVertices(verticesFast);
            }
        }

        /// <summary>
        /// Make an ellipse sector
        /// </summary>
        public override void MakeEllipseSectorDrawData(ElvaRo.RenderingDefinitions.PointFloat center, double startAngle, double endAngle, double axisAngle, float width, float height, ElvaRo.RenderingDefinitions.ColorRD colorInner, ElvaRo.RenderingDefinitions.ColorRD colorOuter, float thickness, ref ElvaRo.RenderingEngine.DrawData drawData)
        {
            // The size used for the count is half the diagonal of the width by height box. For
            // example, 60 by 80 gives a diagonal of 100, so 50.
            double radius = Math.Sqrt((double)(width * width + height * height)) / 2.0;
            // The count is 2π·sqrt(radius/2) for a full turn, whatever the sector's span. With
            // radius 50 that is 31, and a half-turn sector still gets 31 narrower segments.
            int segmentCount = (int)(2.0 * Math.PI * radius / Math.Sqrt(2.0 * radius));
            // Unlike the circle sector, there is no even rounding, minimum count or upper cap
            // here; only a zero count is rejected.
            if (segmentCount < 1)
            {
                ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref drawData);
                return;
            }
            // A negative span gives a negative step, so the sector is swept backwards from
            // startAngle.
            double angleStep = (endAngle - startAngle) / segmentCount;
            FastColored2DVertexDirectX[] verticesFast = new FastColored2DVertexDirectX[segmentCount * 6];
            double outerRadiusX = width / 2f;
            double outerRadiusY = height / 2f;
            // The thickness is subtracted from the full width and height, so each side loses half
            // of it. For example, width 60 and thickness 10 give an outer X radius of 30 and an
            // inner one of 25.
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
            int colorInnerInt = colorInner.ToArgb();
            int colorOuterInt = colorOuter.ToArgb();
            float centerX = center.X;
            float centerY = center.Y;
            // Each edge point is the ellipse point (rx·cos θ, ry·sin θ), rotated by axisAngle and
            // then flipped into screen Y by subtracting the rotated Y term from the centre.
            float cosAngle = (float)Math.Cos(startAngle);
            float sinAngle = (float)Math.Sin(startAngle);
            float cosAxis = (float)Math.Cos(axisAngle);
            float sinAxis = (float)Math.Sin(axisAngle);
            float prevOuterX = (float)(centerX + outerRadiusX * cosAngle * cosAxis - outerRadiusY * sinAngle * sinAxis);
            float prevOuterY = (float)(centerY - outerRadiusX * cosAngle * sinAxis - outerRadiusY * sinAngle * cosAxis);
            float prevInnerX = (float)(centerX + innerRadiusX * cosAngle * cosAxis - innerRadiusY * sinAngle * sinAxis);
            float prevInnerY = (float)(centerY - innerRadiusX * cosAngle * sinAxis - innerRadiusY * sinAngle * cosAxis);

            for (int segment = 0; segment < segmentCount; segment++)
            {
                // startAngle is advanced in place as the running angle, so after the loop it holds
                // the final sweep angle, not the caller's value.
                startAngle += angleStep;
                cosAngle = (float)Math.Cos(startAngle);
                sinAngle = (float)Math.Sin(startAngle);
                float outerX = (float)(centerX + outerRadiusX * cosAngle * cosAxis - outerRadiusY * sinAngle * sinAxis);
                float outerY = (float)(centerY - outerRadiusX * cosAngle * sinAxis - outerRadiusY * sinAngle * cosAxis);
                float innerX = (float)(centerX + innerRadiusX * cosAngle * cosAxis - innerRadiusY * sinAngle * sinAxis);
                float innerY = (float)(centerY - innerRadiusX * cosAngle * sinAxis - innerRadiusY * sinAngle * cosAxis);

                // The triangle layout and inner and outer colouring match the circle sector, but
                // no bounds or outline points are produced here.
                int vertexIndex = segment * 6;
                verticesFast[vertexIndex].X = prevInnerX;
                verticesFast[vertexIndex].Y = prevInnerY;
                verticesFast[vertexIndex].Color = colorInnerInt;
                verticesFast[vertexIndex + 1].X = innerX;
                verticesFast[vertexIndex + 1].Y = innerY;
                verticesFast[vertexIndex + 1].Color = colorInnerInt;
                verticesFast[vertexIndex + 2].X = prevOuterX;
                verticesFast[vertexIndex + 2].Y = prevOuterY;
                verticesFast[vertexIndex + 2].Color = colorOuterInt;
                verticesFast[vertexIndex + 3].X = innerX;
                verticesFast[vertexIndex + 3].Y = innerY;
                verticesFast[vertexIndex + 3].Color = colorInnerInt;
                verticesFast[vertexIndex + 4].X = outerX;
                verticesFast[vertexIndex + 4].Y = outerY;
                verticesFast[vertexIndex + 4].Color = colorOuterInt;
                verticesFast[vertexIndex + 5].X = prevOuterX;
                verticesFast[vertexIndex + 5].Y = prevOuterY;
                verticesFast[vertexIndex + 5].Color = colorOuterInt;

                prevOuterX = outerX;
                prevOuterY = outerY;
                prevInnerX = innerX;
                prevInnerY = innerY;
            }

            // Existing draw data is reused, or a new object is created and written back to the
            // caller. Either way it is filled with the fast array or its converted copy.
            DrawDataDirectX drawDataX = drawData as DrawDataDirectX;
            if (drawDataX == null)
            {
                drawDataX = new DrawDataDirectX(this);
                drawData = drawDataX;
            }
            drawDataX.Type = DrawDataType.TriangleListPrimitives;
            if (m_bFastVerticesSupported == true)
            {
                drawDataX.FastPrimitiveVertices = verticesFast;
            }
            else
            {
                drawDataX.PrimitiveVertices = ConvertFastVerticesToVertices(verticesFast);
            }
        }
    }
}
