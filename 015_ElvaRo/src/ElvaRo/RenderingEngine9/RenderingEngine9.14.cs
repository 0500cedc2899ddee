/*
 * Builds triangle-list vertex data for the DirectX engine's filled 2D shapes: gradient rectangles,
 * three-color cylinder-shaded rectangles, solid rotated rectangles, circle and ellipse ring
 * sectors, and arc polylines. Most methods reuse the caller's DrawDataDirectX or create one and
 * write it back through the ref parameter; MakeRectangleRotatedDrawData instead returns a new one.
 * Each triangle-emitting method computes corner or rim points in floats and stores them as colored
 * fast vertices, six per quad. When m_bFastVerticesSupported is false, those vertices go through
 * the base class's ConvertFastVerticesToVertices first. The arc method hands its points to
 * MakeLineDrawData, and the two sector methods also report the bounding rectangle of their points
 * through drawArea.
 */
using System;
using System.Diagnostics;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.RenderingEngine9
{
    partial class RenderingEngine9 : RenderingEngineBase
    {
        /// <summary>
        /// fast generation of rect
        /// </summary>
        /// <param name="anchor">relative anchor point inside the rectangle (0..1)</param>
        /// <param name="center">position of anchor</param>
        /// <param name="width">final width</param>
        /// <param name="height">final height</param>
        /// <param name="angle">in clockwise direction</param>
        public override void MakeRectangle(RenderingDefinitions.PointFloat anchor, RenderingDefinitions.PointFloat center, float width, float height, float angle, RenderingDefinitions.ColorRD colorLeft, RenderingDefinitions.ColorRD colorRight, ref DrawData drawData)
        {
            // Reuses the caller's DrawDataDirectX when it is one; otherwise a new instance
            // replaces whatever was passed, including null, and is written back through the ref
            // parameter.
            DrawDataDirectX ddd = drawData as DrawDataDirectX;
            if (ddd == null)
            {
                ddd = new DrawDataDirectX(this);
                drawData = ddd;
            }
            // The angle arrives in degrees. SharpDX's RotationZ with TransformCoordinate gives x'
            // = x·cos − y·sin, y' = x·sin + y·cos, which is counter-clockwise with y up; because
            // each y is subtracted from center.Y below, the turn shows clockwise on a y-down
            // surface.
            SharpDX.Matrix rot = SharpDX.Matrix.RotationZ(angle * (float)Math.PI / 180);

            // Six vertices form two triangles: (0,1,2) = left-bottom, left-top, right-bottom and
            // (3,4,5) = left-top, right-top, right-bottom. Left corners take colorLeft and right
            // corners colorRight, giving a horizontal gradient before rotation.
            FastColored2DVertexDirectX[] vertices = new FastColored2DVertexDirectX[6];
            ddd.Type = DrawDataType.TriangleListPrimitives;

            // eg if anchor = LEFT MID , (0.5-anchor.x=0.5= right to present pos)
            float dx = (0.5f - anchor.X) * width;
            // dx and dy shift the rectangle so the anchor lands on the origin, the rotation pivot.
            // Example: anchor (0, 0.5), width 10, height 4 gives dx = 5, dy = 0, so left = 0,
            // right = 10, bottom = −2, top = 2, and the shape turns around its left-middle point.
            // After the y inversion, anchor.Y = 0 puts the anchor on the top edge on screen.
            float dy = (anchor.Y - 0.5f) * height; //sign is inverted later at 'y-' to consider drawing dir

            float left = -width / 2 + dx;
            float bottom = -height / 2 + dy;
            float right = width / 2 + dx;
            float top = height / 2 + dy;

            SharpDX.Vector2 tmp2;

            tmp2 = new SharpDX.Vector2(left, bottom);
            tmp2 = SharpDX.Vector2.TransformCoordinate(tmp2, rot);
            vertices[0] = new FastColored2DVertexDirectX(center.X + tmp2.X, center.Y - tmp2.Y, colorLeft.ToArgb());

            tmp2 = new SharpDX.Vector2(right, bottom);
            tmp2 = SharpDX.Vector2.TransformCoordinate(tmp2, rot);
            vertices[2] = new FastColored2DVertexDirectX(center.X + tmp2.X, center.Y - tmp2.Y, colorRight.ToArgb());

            tmp2 = new SharpDX.Vector2(left, top);
            tmp2 = SharpDX.Vector2.TransformCoordinate(tmp2, rot);
            vertices[1] = new FastColored2DVertexDirectX(center.X + tmp2.X, center.Y - tmp2.Y, colorLeft.ToArgb());

            // Vertex 3 reuses the left-top result still held in tmp2, and vertex 5 recomputes
            // right-bottom exactly as for vertex 2, so both triangles share that diagonal.
            vertices[3] = new FastColored2DVertexDirectX(center.X + tmp2.X, center.Y - tmp2.Y, colorLeft.ToArgb());

            tmp2 = new SharpDX.Vector2(right, bottom);
            tmp2 = SharpDX.Vector2.TransformCoordinate(tmp2, rot);
            vertices[5] = new FastColored2DVertexDirectX(center.X + tmp2.X, center.Y - tmp2.Y, colorRight.ToArgb());

            tmp2 = new SharpDX.Vector2(right, top);
            tmp2 = SharpDX.Vector2.TransformCoordinate(tmp2, rot);
            vertices[4] = new FastColored2DVertexDirectX(center.X + tmp2.X, center.Y - tmp2.Y, colorRight.ToArgb());


            // The fast array is stored as is. Otherwise the base class fills ddd.PrimitiveVertices
            // through its ref overload, while the other methods here assign the result of the
            // returning overload.
            if (this.m_bFastVerticesSupported)
                ddd.FastPrimitiveVertices = vertices;
            else
                base.ConvertFastVerticesToVertices(vertices, ref ddd.PrimitiveVertices);

        }

        /// <summary>
        /// ONLY for straight angles, use RenderingEngineBase.MakeRectangleRotatedDrawData(..) otherwise
        /// </summary>
        public override void MakeRectangle(RenderingDefinitions.RectangleRD rectF, double angle, RenderingDefinitions.ColorRD colorLeft, RenderingDefinitions.ColorRD colorRight, ref DrawData drawData)
        {
            DrawDataDirectX ddd = drawData as DrawDataDirectX;
            if (ddd == null)
            {
                ddd = new DrawDataDirectX(this);
                drawData = ddd;
            }
            // The vertex layout is the same for every angle: (0,1,2) = top-left, top-right,
            // bottom-left and (3,4,5) = bottom-left, top-right, bottom-right, with rectF.Y as the
            // top edge. Only the four corner colors and, for quarter turns, the rectangle itself
            // change with the angle.
            FastColored2DVertexDirectX[] vertices = new FastColored2DVertexDirectX[6];
            ddd.Type = DrawDataType.TriangleListPrimitives;

            // C# % keeps the sign, so 450 becomes 90 and −90 stays −90, which is why the branches
            // also test −180 and −90. Matches are exact, so any other value keeps the angle-0
            // colors and rectangle.
            angle = angle % 360;
            // cLeft and cRight color the top corners, cLeftA and cRightA the bottom ones; at angle
            // 0 the left edge gets colorLeft and the right edge colorRight.
            int cLeft = colorLeft.ToArgb();
            int cRight = colorRight.ToArgb();
            int cLeftA = colorLeft.ToArgb();
            int cRightA = colorRight.ToArgb();
            if (angle == 0)
            {   //normal case, no pre-rot needed
            }
            else if (angle == 90)
            {
                // A quarter turn puts colorRight on the top edge and colorLeft on the bottom, so
                // the horizontal gradient becomes vertical.
                cLeft = colorRight.ToArgb();
                cRight = colorRight.ToArgb();
                cLeftA = colorLeft.ToArgb();
                cRightA = colorLeft.ToArgb();
                // Width and height swap about the same center. Example: rect (0, 0, 100, 20) with
                // center (50, 10) becomes x = 0 + 50 − 10 = 40, y = 0 − 50 + 10 = −40, size 20 ×
                // 100, whose center is still (50, 10).
                float x = rectF.Left + rectF.Width / 2 - rectF.Height / 2;
                float y = rectF.Top - rectF.Width / 2 + rectF.Height / 2;
                rectF = new RenderingDefinitions.RectangleRD(x, y, rectF.Height, rectF.Width);
            }
            else if (angle == 180 || angle == -180)
            {
                // A half turn only mirrors the gradient; the rectangle is symmetric about its
                // center, so its bounds stay unchanged.
                cLeft = colorRight.ToArgb();
                cRight = colorLeft.ToArgb();
                cLeftA = colorRight.ToArgb();
                cRightA = colorLeft.ToArgb();
            }
            else if (angle == 270 || angle == -90)
            {
                // The opposite quarter turn puts colorLeft on top and colorRight on the bottom,
                // with the same width/height swap about the center as for 90.
                cLeft = colorLeft.ToArgb();
                cRight = colorLeft.ToArgb();
                cLeftA = colorRight.ToArgb();
                cRightA = colorRight.ToArgb();
                float x = rectF.Left + rectF.Width / 2 - rectF.Height / 2;
                float y = rectF.Top - rectF.Width / 2 + rectF.Height / 2;
                rectF = new RenderingDefinitions.RectangleRD(x, y, rectF.Height, rectF.Width);
            }
            else
                Debug.Assert(true, "invalid call of MakeRectangle(..): angle not straight");

            vertices[0] = new FastColored2DVertexDirectX(rectF.X, rectF.Y, cLeft);
            vertices[1] = new FastColored2DVertexDirectX(rectF.X + rectF.Width, rectF.Y, cRight);
            vertices[2] = new FastColored2DVertexDirectX(rectF.X, rectF.Y + rectF.Height, cLeftA);

            vertices[3] = new FastColored2DVertexDirectX(rectF.X, rectF.Y + rectF.Height, cLeftA);

            vertices[4] = new FastColored2DVertexDirectX(rectF.X + rectF.Width, rectF.Y, cRight);

            vertices[5] = new FastColored2DVertexDirectX(rectF.X + rectF.Width, rectF.Y + rectF.Height, cRightA);

            if (this.m_bFastVerticesSupported)
                ddd.FastPrimitiveVertices = vertices;
            else
                ddd.PrimitiveVertices = ConvertFastVerticesToVertices(vertices);
        }

        /// <summary>
        /// Always builds a fresh DrawDataDirectX holding one solid-colored rectangle turned by any
        /// angle in degrees about its own center.
        /// </summary>
        public override RenderingEngine.DrawData MakeRectangleRotatedDrawData(RenderingDefinitions.RectangleRD rectF, double angle, RenderingDefinitions.ColorRD colorRect)
        {

            //angle 0..360 clockwise
            DrawDataDirectX ddd = new DrawDataDirectX(this);
            FastColored2DVertexDirectX[] vertices = new FastColored2DVertexDirectX[6];
            ddd.Type = DrawDataType.TriangleListPrimitives;

            angle = angle % 360;
            // rad is the negated angle in radians; the standard 2D rotation below is then applied
            // directly in rectF's y-down coordinates, with no y inversion.
            double rad = -angle / 180 * Math.PI; //apparently, the point up rotates counter-clockwise
            float cos = (float)Math.Cos(rad);
            float sin = (float)Math.Sin(rad);

            // cX, cY is the rectangle center and pivot. Example: rect (0, 0, 10, 4) at 90° gives
            // cos ≈ 0, sin = −1, center (5, 2); corner (0,0) maps to (3, 7) and corner (10,4) to
            // (7, −3), so the result is 4 wide and 10 tall around (5, 2).
            float cX = rectF.X + rectF.Width / 2;
            float cY = rectF.Y + rectF.Height / 2;

            //rotated points
            float x1 = cX + (rectF.X - cX) * cos - (rectF.Y - cY) * sin;
            float y1 = cY + (rectF.X - cX) * sin + (rectF.Y - cY) * cos;

            float x2 = cX + (rectF.X + rectF.Width - cX) * cos - (rectF.Y - cY) * sin;
            float y2 = cY + (rectF.X + rectF.Width - cX) * sin + (rectF.Y - cY) * cos;

            float x3 = cX + (rectF.X - cX) * cos - (rectF.Y + rectF.Height - cY) * sin;
            float y3 = cY + (rectF.X - cX) * sin + (rectF.Y + rectF.Height - cY) * cos;

            float x4 = cX + (rectF.X + rectF.Width - cX) * cos - (rectF.Y + rectF.Height - cY) * sin;
            float y4 = cY + (rectF.X + rectF.Width - cX) * sin + (rectF.Y + rectF.Height - cY) * cos;

            // Corners 1 and 4 are diagonal opposites; the triangles (1,2,4) and (1,4,3) share that
            // diagonal.
            vertices[0] = new FastColored2DVertexDirectX(x1, y1, colorRect.ToArgb());
            vertices[1] = new FastColored2DVertexDirectX(x2, y2, colorRect.ToArgb());
            vertices[2] = new FastColored2DVertexDirectX(x4, y4, colorRect.ToArgb());

            vertices[3] = new FastColored2DVertexDirectX(x1, y1, colorRect.ToArgb());
            vertices[4] = new FastColored2DVertexDirectX(x4, y4, colorRect.ToArgb());
            vertices[5] = new FastColored2DVertexDirectX(x3, y3, colorRect.ToArgb());

            if (this.m_bFastVerticesSupported)
                ddd.FastPrimitiveVertices = vertices;
            else
                ddd.PrimitiveVertices = base.ConvertFastVerticesToVertices(vertices);

            return ddd;
        }

        /// <summary>
        /// Uses the same anchor, rotation and y-inversion scheme as the anchored MakeRectangle, but
        /// splits the rectangle at its horizontal middle into two quads so colors run colorLeft,
        /// colorCenter, colorRight across the width.
        /// </summary>
        public override void MakeCylinder(RenderingDefinitions.PointFloat anchor, RenderingDefinitions.PointFloat center, float width, float height, float angle, RenderingDefinitions.ColorRD colorLeft, RenderingDefinitions.ColorRD colorCenter, RenderingDefinitions.ColorRD colorRight, ref DrawData drawData)
        {
            DrawDataDirectX ddd = drawData as DrawDataDirectX;
            if (ddd == null)
            {
                ddd = new DrawDataDirectX(this);
                drawData = ddd;
            }
            SharpDX.Matrix rot = SharpDX.Matrix.RotationZ(angle * (float)Math.PI / 180);

            // Twelve vertices make four triangles. (0,1,2) = LB, LT, CT and (3,4,5) = CT, CB, LB
            // fill the left half; (6,7,8) = CB, CT, RT and (9,10,11) = RT, RB, CB fill the right
            // half, where C is the middle column at centerX.
            FastColored2DVertexDirectX[] vertices = new FastColored2DVertexDirectX[12];
            ddd.Type = DrawDataType.TriangleListPrimitives;

            float dx = (0.5f - anchor.X) * width; //eg if anchor = LEFT MID , (0.5-anchor.x=0.5= right to present pos)    
            float dy = (anchor.Y - 0.5f) * height; //sign is inverted later at 'y-' to consider drawing dir

            float left = -width / 2 + dx;
            float bottom = -height / 2 + dy;
            // centerX is the horizontal middle in anchor-relative coordinates, so it equals dx;
            // with anchor.X = 0.5 it is 0, on the pivot.
            float centerX = dx;
            float right = width / 2 + dx;
            float top = height / 2 + dy;

            //now move to final center position
            dx = center.X;
            // From here on, dx and dy hold the final screen position; the anchor offsets already
            // live in left, right, top, bottom and centerX.
            dy = center.Y;

            // Each rotated point is written to every slot that shares it, so each of the six
            // distinct points is transformed once.
            SharpDX.Vector2 vec = new SharpDX.Vector2(left, bottom);
            vec = SharpDX.Vector2.TransformCoordinate(vec, rot);
            vertices[0] = new FastColored2DVertexDirectX(dx + vec.X, dy - vec.Y, colorLeft.ToArgb());
            vertices[5] = new FastColored2DVertexDirectX(dx + vec.X, dy - vec.Y, colorLeft.ToArgb());

            vec = new SharpDX.Vector2(left, top);
            vec = SharpDX.Vector2.TransformCoordinate(vec, rot);
            vertices[1] = new FastColored2DVertexDirectX(dx + vec.X, dy - vec.Y, colorLeft.ToArgb());

            vec = new SharpDX.Vector2(centerX, top);
            vec = SharpDX.Vector2.TransformCoordinate(vec, rot);
            vertices[2] = new FastColored2DVertexDirectX(dx + vec.X, dy - vec.Y, colorCenter.ToArgb());
            vertices[3] = new FastColored2DVertexDirectX(dx + vec.X, dy - vec.Y, colorCenter.ToArgb());
            vertices[7] = new FastColored2DVertexDirectX(dx + vec.X, dy - vec.Y, colorCenter.ToArgb());

            vec = new SharpDX.Vector2(centerX, bottom);
            vec = SharpDX.Vector2.TransformCoordinate(vec, rot);
            vertices[4] = new FastColored2DVertexDirectX(dx + vec.X, dy - vec.Y, colorCenter.ToArgb());
            vertices[6] = new FastColored2DVertexDirectX(dx + vec.X, dy - vec.Y, colorCenter.ToArgb());
            vertices[11] = new FastColored2DVertexDirectX(dx + vec.X, dy - vec.Y, colorCenter.ToArgb());

            vec = new SharpDX.Vector2(right, top);
            vec = SharpDX.Vector2.TransformCoordinate(vec, rot);
            vertices[8] = new FastColored2DVertexDirectX(dx + vec.X, dy - vec.Y, colorRight.ToArgb());
            vertices[9] = new FastColored2DVertexDirectX(dx + vec.X, dy - vec.Y, colorRight.ToArgb());

            vec = new SharpDX.Vector2(right, bottom);
            vec = SharpDX.Vector2.TransformCoordinate(vec, rot);
            vertices[10] = new FastColored2DVertexDirectX(dx + vec.X, dy - vec.Y, colorRight.ToArgb());

            if (this.m_bFastVerticesSupported)
                ddd.FastPrimitiveVertices = vertices;
            else
                ddd.PrimitiveVertices = ConvertFastVerticesToVertices(vertices);
        }

        /// <summary>
        /// generate line for arc sector
        /// </summary>
        public override void MakeArcSectorDrawData
        (
            RenderingDefinitions.PointFloat center,
            double beginAngle,
            double endAngle,
            double angleIncInner,
            double angleIncOuter,
            double radius,
            RenderingDefinitions.ColorRD colorInner,
            RenderingDefinitions.ColorRD colorOuter,
            double thickness,
            bool   separateLines,
            LinePattern linePattern,
            int linePatternScale,
            ref PointFloat[] drawDataBorderLinePoints,
            ref RectangleRD drawArea,
            ref DrawData drawData
        )
        {
            // Radii below 1 produce nothing: drawData is passed to DrawData.DisposeAndNull and the
            // method ends.
            if (radius < 1)
            {
                DrawData.DisposeAndNull(ref drawData);
                return;
            }

            float cXf = center.X;
            float cYf = center.Y;

            double twoPi = 2 * Math.PI;
            double tBAngle = beginAngle;
            double tEAngle = endAngle;

            bool closeShape = false;
            // The span is reduced modulo 2π with its sign kept.
            double offset = (tEAngle - tBAngle) % twoPi;
            // A span within 1e-5 of 0 or 2π counts as a full circle. This includes beginAngle
            // equal to endAngle, which draws a closed ring rather than nothing.
            if (Math.Abs(offset) < 1e-5 || Math.Abs(offset - twoPi) < 1e-5)
            {
                offset = twoPi;
                closeShape = true;
            }

            // Point count = |span| · r / √(2r) = |span| · √(r/2). Example: radius 50 over a full
            // circle gives 2π · 5 ≈ 31.4, so 31 points.
            int numP = (int)Math.Abs(offset * radius / Math.Sqrt(2 * radius));

            // Fewer than one or more than 20000 points returns early, leaving drawData and
            // drawArea as they were.
            if (numP < 1)
                return;
            if (numP > 20000)
            {
                return;
            }
            
            // numP segments need numP + 1 points.
            PointFloat[] vertices = new PointFloat[numP + 1];

            double ia = tBAngle;
            float aX;
            float aY;
            double iBiA = offset / numP;

            // An open arc computes all numP + 1 points, ending at beginAngle + span. A closed one
            // computes numP points and copies point 0 into the last slot below, so the polyline
            // closes on exactly the same coordinates.
            int numPl = closeShape ? numP : numP + 1;
            for (int i = 0; i < numPl; i++)
            {
                // Math.Cos and Math.Sin take radians, and y is subtracted, so angle 0 points right
                // and π/2 lands above the center on a y-down surface.
                aX = (float)(cXf + Math.Cos(ia) * radius);
                aY = (float)(cYf - Math.Sin(ia) * radius);
                vertices[i].X = aX;
                vertices[i].Y = aY;
                ia += iBiA;
            }

            if (closeShape)
            {
                vertices[numP].X = vertices[0].X;
                vertices[numP].Y = vertices[0].Y;
            }

            // Rounds the count down to even, for example 31 to 30. This affects only the
            // bounding-box pass below; the vertices array keeps its length.
            numP &= ~1;

            // The increments trim the span at both ends, separately for the inner and outer edges;
            // here they only shape drawArea.
            double innerAngleBegin = beginAngle + angleIncInner;
            double innerAngleEnd = endAngle - angleIncInner;
            double innerStep = (innerAngleEnd - innerAngleBegin) / numP;
            double outerAngleBegin = beginAngle + angleIncOuter;
            double outerAngleEnd = endAngle - angleIncOuter;
            double outerStep = (outerAngleEnd - outerAngleBegin) / numP;

            double rad = radius;
            // The inner radius is radius − thickness, clamped at 0 so the inner edge collapses to
            // the center instead of crossing it.
            double r = rad - thickness;
            if (r < 0)
                r = 0;

            double innerAngle = innerAngleBegin;
            double outerAngle = outerAngleBegin;
            float x1 = (float)(cXf + Math.Cos(outerAngle) * rad);
            float y1 = (float)(cYf - Math.Sin(outerAngle) * rad);
            float x2 = (float)(cXf + Math.Cos(innerAngle) * r);
            float y2 = (float)(cYf - Math.Sin(innerAngle) * r);

            // Starting min at float.MaxValue and max at float.MinValue, the most negative float,
            // lets the first comparisons take real values.
            float minX = float.MaxValue; float minY = float.MaxValue;
            float maxX = float.MinValue; float maxY = float.MinValue;
            for (int i = 0; i < numP; i++)
            {
                // The last pass snaps to the exact end angles, so rounding in the accumulated
                // steps cannot leave the box short of the end.
                if (i == numP - 1)
                {
                    innerAngle = innerAngleEnd;
                    outerAngle = outerAngleEnd;
                }
                else
                {
                    innerAngle += innerStep;
                    outerAngle += outerStep;
                }

                float ix1 = (float)(cXf + Math.Cos(outerAngle) * rad);
                float iy1 = (float)(cYf - Math.Sin(outerAngle) * rad);
                float ix2 = (float)(cXf + Math.Cos(innerAngle) * r);
                float iy2 = (float)(cYf - Math.Sin(innerAngle) * r);

                #region dimension detection
                if (x1 < minX) minX = x1;
                if (y1 < minY) minY = y1;
                if (ix1 < minX) minX = ix1;
                if (iy1 < minY) minY = iy1;
                if (x2 < minX) minX = x2;
                if (y2 < minY) minY = y2;
                if (ix2 < minX) minX = ix2;
                if (iy2 < minY) minY = iy2;

                if (maxX < x1) maxX = x1;
                if (maxY < y1) maxY = y1;
                if (maxX < ix1) maxX = ix1;
                if (maxY < iy1) maxY = iy1;
                if (maxX < x2) maxX = x2;
                if (maxY < y2) maxY = y2;
                if (maxX < ix2) maxX = ix2;
                if (maxY < iy2) maxY = iy2;
                #endregion

                x1 = ix1;
                y1 = iy1;
                x2 = ix2;
                y2 = iy2;
            }

            // drawArea spans every outer and inner point visited, including both end angles.
            drawArea = new RectangleRD(minX, minY, maxX - minX, maxY - minY);

            DrawDataDirectX ddd = drawData as DrawDataDirectX;
            if (ddd == null)
            {
                ddd = new DrawDataDirectX(this);
                drawData = ddd;
            }

            float thickn = (float)thickness;
            // Either branch colors every point colorInner and passes the array to MakeLineDrawData
            // with the current DrawData by ref; the result is cast back to DrawDataDirectX and
            // stored in drawData.
            if (separateLines)
            {
                // Each pass writes slots i and i + 1, and the next pass overwrites i + 1, so slot
                // i ends as vertices[2i] and the last slot holds vertices[2·(Length/2) − 1].
                // Example: 31 points give 16 slots holding points 0, 2, …, 28 and then 29.
                var pointsPR = new RenderingDefinitions.PointFloat[(vertices.Length / 2 + 1)];
                for (int i = 0; i < (vertices.Length / 2); i++)
                {
                    PointFloat p1 = vertices[i * 2];
                    PointFloat p2 = vertices[i * 2 + 1];
                    pointsPR[i] = p1;
                    pointsPR[i + 1] = p2;
                }

                int[] colorsPR = new int[pointsPR.Length];
                for (int i = 0; i < pointsPR.Length; i++)
                {
                    colorsPR[i] = colorInner.ToArgb();
                }
                RenderingEngine.DrawData drawDataB = ddd;
                this.MakeLineDrawData(LineDrawDataType.Undefined, ref drawDataB, pointsPR, false, thickn, linePattern, linePatternScale, LineAntialias.None, colorInner.ToArgb(), LineJointMitering.Mitered, true, false, colorsPR, false);
                drawData = drawDataB as DrawDataDirectX;
            }
            else
            {
                int[] colors = new int[vertices.Length];
                for (int i = 0; i < vertices.Length; i++)
                {
                    colors[i] = colorInner.ToArgb();
                }
                RenderingEngine.DrawData drawDataB = ddd;
                this.MakeLineDrawData(LineDrawDataType.Undefined, ref drawDataB, vertices, false, thickn, linePattern, linePatternScale, LineAntialias.None, colorInner.ToArgb(), LineJointMitering.Mitered, true, false, colors, false);
                drawData = drawDataB as DrawDataDirectX;
            }

        }

        public override void MakeCircleSectorDrawData
        (
            RenderingDefinitions.PointFloat center,
            double beginAngle,
            double endAngle,
            double angleIncInner,
            double angleIncOuter,
            double radius,
            RenderingDefinitions.ColorRD colorInner,
            RenderingDefinitions.ColorRD colorOuter,
            double thickness,
            ref PointFloat[] drawDataBorderLinePoints,
            ref RectangleRD drawArea,
            ref DrawData drawData
        )
        {
            // Radii below 1 produce nothing: drawData goes to DrawData.DisposeAndNull and the
            // method ends.
            if (radius < 1)
            {
                DrawData.DisposeAndNull(ref drawData);
                return;
            }

            float cXf = center.X;
            float cYf = center.Y;

            double twoPi = 2 * Math.PI;
            double tBAngle = beginAngle;
            double tEAngle = endAngle;

            // Unlike in the arc method, the span is not reduced modulo 2π. A negative span returns
            // without touching drawData, and 2π or more is clamped to one full turn, with endAngle
            // moved to match.
            double offset = (tEAngle - tBAngle);
            if (offset < 0)
            {
                return;
            }

            if (offset >= twoPi)
            {
                offset = twoPi;
                endAngle = beginAngle + offset;
            }

            // Same count formula as the arc, but never below m_DefaultMinArcPointCount; above
            // 20000 the method returns without changes.
            int numP = Math.Max((int)Math.Abs(offset * radius / Math.Sqrt(2 * radius)), RenderingEngineBase.m_DefaultMinArcPointCount);

            if (numP > 20000)
            {
                return;
            }

            numP = Math.Min(numP, 50000);
            // The count is rounded down to even before the arrays are sized.
            numP &= ~1;

            DrawDataDirectX ddd = drawData as DrawDataDirectX;
            if (ddd == null)
            {
                ddd = new DrawDataDirectX(this);
                drawData = ddd;
            }
            ddd.Type = DrawDataType.TriangleListPrimitives;

            // ia and oa walk the inner and outer edges. Each edge starts at beginAngle plus its
            // increment and after numP − 1 steps reaches endAngle minus it, so step = (span −
            // 2·increment) / (numP − 1). Example: span π, increment 0.1, numP 30 gives (π − 0.2) /
            // 29 ≈ 0.1014.
            double ia = beginAngle + angleIncInner;
            double iBiA = ((beginAngle - angleIncInner) + offset - ia) / (numP - 1);

            double oa = beginAngle + angleIncOuter;
            double oBoA = ((beginAngle - angleIncOuter) + offset - oa) / (numP - 1);

            // Six vertices per slice: (0,1,2) = previous inner, new inner, previous outer and
            // (3,4,5) = new inner, new outer, previous outer. Inner corners take colorInner and
            // outer ones colorOuter, giving a radial gradient across the ring.
            FastColored2DVertexDirectX[] vertices = new FastColored2DVertexDirectX[numP * 6];

            // Outline layout: slots 0..numP run along the inner edge from start to end,
            // numP+1..2·numP run back along the outer edge from end to start, and the last slot
            // repeats the starting inner point to close the loop.
            drawDataBorderLinePoints = new PointFloat[numP * 2 + 2];

            double rad = radius;
            double r = rad - thickness;
            if (r < 0)
                r = 0;

            int cInner = colorInner.ToArgb();
            int cOuter = colorOuter.ToArgb();

            // x1,y1 (outer) and x2,y2 (inner) hold the previous edge points; each pass joins them
            // to the new points and then moves them forward.
            float x1 = (float)(cXf + Math.Cos(oa) * rad);
            float y1 = (float)(cYf - Math.Sin(oa) * rad);
            float x2 = (float)(cXf + Math.Cos(ia) * r);
            float y2 = (float)(cYf - Math.Sin(ia) * r);
            int idx = numP * 2;

            float ix1 = 0, iy1 = 0, ix2 = 0, iy2 = 0;
            float minX = float.MaxValue; float minY=float.MaxValue;
            float maxX = float.MinValue; float maxY=float.MinValue;
            // The angles advance at the end of each pass, so the first pass evaluates the start
            // angles again and its slice has no width. Passes 1 to numP − 1 cover the span, the
            // last one snapped to the exact end angles.
            for (int i = 0; i < numP; i++)
            {
                if (i == numP - 1)
                {
                    ia = endAngle - angleIncInner;
                    oa = endAngle - angleIncOuter;
                }

                ix1 = (float)(cXf + Math.Cos(oa) * rad);
                iy1 = (float)(cYf - Math.Sin(oa) * rad);
                ix2 = (float)(cXf + Math.Cos(ia) * r);
                iy2 = (float)(cYf - Math.Sin(ia) * r);

                vertices[i * 6 + 0] = new FastColored2DVertexDirectX(x2, y2, cInner);

                vertices[i * 6 + 1] = new FastColored2DVertexDirectX(ix2, iy2, cInner);

                vertices[i * 6 + 2].X = x1;
                vertices[i * 6 + 2].Y = y1;
                vertices[i * 6 + 2].Color = cOuter;

                vertices[i * 6 + 3].X = ix2;
                vertices[i * 6 + 3].Y = iy2;
                vertices[i * 6 + 3].Color = cInner;

                vertices[i * 6 + 4].X = ix1;
                vertices[i * 6 + 4].Y = iy1;
                vertices[i * 6 + 4].Color = cOuter;

                vertices[i * 6 + 5].X = x1;
                vertices[i * 6 + 5].Y = y1;
                vertices[i * 6 + 5].Color = cOuter;

                // Inner points fill the outline forward from slot 0; outer points fill it backward
                // from slot 2·numP as idx counts down.
                drawDataBorderLinePoints[i].X = x2;
                drawDataBorderLinePoints[i].Y = y2;
                drawDataBorderLinePoints[idx].X = ix1;
                drawDataBorderLinePoints[idx].Y = iy1;
                // On the first pass the closing slots get the starting outer and inner points. The
                // outer one equals what slot 2·numP just received, since both come from the same
                // start angle.
                if (i == 0)
                {
                    drawDataBorderLinePoints[numP * 2].X = x1;
                    drawDataBorderLinePoints[numP * 2].Y = y1;
                    drawDataBorderLinePoints[numP * 2 + 1].X = x2;
                    drawDataBorderLinePoints[numP * 2 + 1].Y = y2;
                }

                idx--;
                #region dimension detection
                if (x1 < minX) minX = x1;
                if (y1 < minY) minY = y1;
                if (ix1 < minX) minX = ix1;
                if (iy1 < minY) minY = iy1;
                if (x2 < minX) minX = x2;
                if (y2 < minY) minY = y2;
                if (ix2 < minX) minX = ix2;
                if (iy2 < minY) minY = iy2;

                if (maxX < x1) maxX = x1;
                if (maxY < y1) maxY = y1;
                if (maxX < ix1) maxX = ix1;
                if (maxY < iy1) maxY = iy1;
                if (maxX < x2) maxX = x2;
                if (maxY < y2) maxY = y2;
                if (maxX < ix2) maxX = ix2;
                if (maxY < iy2) maxY = iy2;
                #endregion

                x1 = ix1;
                y1 = iy1;
                x2 = ix2;
                y2 = iy2;

                ia += iBiA;
                oa += oBoA;
            }

            // After the loop, ix2, iy2 is the inner point at the end angle, which completes the
            // inner run in slot numP.
            drawDataBorderLinePoints[numP].X = ix2;
            drawDataBorderLinePoints[numP].Y = iy2;

            // The box covers every slice corner, inner and outer.
            drawArea = new RectangleRD(minX, minY, maxX - minX, maxY - minY);

            if (this.m_bFastVerticesSupported)
                ddd.FastPrimitiveVertices = vertices;
            else
                ddd.PrimitiveVertices = ConvertFastVerticesToVertices(vertices);
        }

        /// <summary>
        /// Fills an elliptical ring sector with the same two-triangles-per-slice layout and
        /// inner/outer coloring as the circle sector, but reports no bounds or outline.
        /// </summary>
        public override void MakeEllipseSectorDrawData(RenderingDefinitions.PointFloat center, double startAngle, double endAngle,
             double axisAngle, float width, float height, RenderingDefinitions.ColorRD colorInner, RenderingDefinitions.ColorRD colorOuter, float thickness,
             ref DrawData drawData)
        {
            // The count treats half the diagonal as a radius in the circle formula 2π·√(r/2):
            // width 60 and height 80 give r = 50 and 31 slices. It depends only on the size, not
            // on the sector's span.
            double radius = Math.Sqrt(width * width + height * height) / 2;
            int pointCnt = (int)(2 * Math.PI * radius / Math.Sqrt(2 * radius));

            // Near-zero sizes give no slices; then drawData goes to DrawData.DisposeAndNull and
            // the method ends.
            if (pointCnt < 1)
            {
                DrawData.DisposeAndNull(ref drawData);
                return;
            }

            // step is signed, so an endAngle below startAngle walks backwards; the span is neither
            // clamped nor reduced.
            double step = (endAngle - startAngle) / pointCnt;
            FastColored2DVertexDirectX[] vecs = new FastColored2DVertexDirectX[pointCnt * 6];

            double a = width / 2f;
            double b = height / 2f;
            // The inner ellipse shrinks each semi-axis by thickness / 2, clamped at 0.
            double a2 = (width - thickness) / 2f;
            double b2 = (height - thickness) / 2f;

            if (a2 < 0) a2 = 0;
            if (b2 < 0) b2 = 0;

            int cInner = colorInner.ToArgb();
            int cOuter = colorOuter.ToArgb();

            float centerX = center.X;
            float centerY = center.Y;

            float cosPhi = (float)Math.Cos(startAngle);
            float sinPhi = (float)Math.Sin(startAngle);
            float cosAlpha = (float)Math.Cos(axisAngle);
            float sinAlpha = (float)Math.Sin(axisAngle);

            // A point on the ellipse at parameter φ is (a·cosφ, b·sinφ) rotated by axisAngle, with
            // y subtracted for the y-down surface. Example: φ = 0, α = 0 gives (centerX + a,
            // centerY).
            float x1 = (float)(centerX + a * cosPhi * cosAlpha - b * sinPhi * sinAlpha);
            float y1 = (float)(centerY - a * cosPhi * sinAlpha - b * sinPhi * cosAlpha);
            float x2 = (float)(centerX + a2 * cosPhi * cosAlpha - b2 * sinPhi * sinAlpha);
            float y2 = (float)(centerY - a2 * cosPhi * sinAlpha - b2 * sinPhi * cosAlpha);

            // Here the angle advances before each evaluation, so every slice has width and the
            // last ends at startAngle + pointCnt·step, which is endAngle up to rounding.
            for (int i = 0; i < pointCnt; i++)
            {
                startAngle += step;

                cosPhi = (float)Math.Cos(startAngle);
                sinPhi = (float)Math.Sin(startAngle);
                cosAlpha = (float)Math.Cos(axisAngle);
                sinAlpha = (float)Math.Sin(axisAngle);

                float a1 = (float)(centerX + a * cosPhi * cosAlpha - b * sinPhi * sinAlpha);
                float b1 = (float)(centerY - a * cosPhi * sinAlpha - b * sinPhi * cosAlpha);
                float a3 = (float)(centerX + a2 * cosPhi * cosAlpha - b2 * sinPhi * sinAlpha);
                float b3 = (float)(centerY - a2 * cosPhi * sinAlpha - b2 * sinPhi * cosAlpha);

                // The per-slice order matches the circle sector: (prev inner, new inner, prev
                // outer) and (new inner, new outer, prev outer).
                vecs[i * 6].X = x2;
                vecs[i * 6].Y = y2;
                vecs[i * 6].Color = cInner;

                vecs[i * 6 + 1].X = a3;
                vecs[i * 6 + 1].Y = b3;
                vecs[i * 6 + 1].Color = cInner;

                vecs[i * 6 + 2].X = x1;
                vecs[i * 6 + 2].Y = y1;
                vecs[i * 6 + 2].Color = cOuter;

                vecs[i * 6 + 3].X = a3;
                vecs[i * 6 + 3].Y = b3;
                vecs[i * 6 + 3].Color = cInner;

                vecs[i * 6 + 4].X = a1;
                vecs[i * 6 + 4].Y = b1;
                vecs[i * 6 + 4].Color = cOuter;

                vecs[i * 6 + 5].X = x1;
                vecs[i * 6 + 5].Y = y1;
                vecs[i * 6 + 5].Color = cOuter;

                x1 = a1;
                y1 = b1;
                x2 = a3;
                y2 = b3;
            }

            // The DrawData is fetched or created only after the vertices are ready, and is then
            // marked as a triangle list.
            DrawDataDirectX ddd = drawData as DrawDataDirectX;
            if (ddd == null)
            {
                ddd = new DrawDataDirectX(this);
                drawData = ddd;
            }
            ddd.Type = DrawDataType.TriangleListPrimitives;

            if (this.m_bFastVerticesSupported)
                ddd.FastPrimitiveVertices = vecs;
            else
                ddd.PrimitiveVertices = ConvertFastVerticesToVertices(vecs);
        }
    }
}
