/*
 * Builds vertex arrays for simple shapes: a plain and a beveled 3D box as one-color, non-indexed
 * triangle lists, a 2D triangle fan around a center point, an arc outline built through
 * MakeLineDrawData, and a filled ring sector whose color blends across its width. The 3D builders
 * fill Vector3Normal3ColorInt arrays and then pass them to CalculateNormalsForNonIndexedTriangles.
 * The 2D builders fill Vector2ColorInt arrays. The two sector methods share the same segment-count
 * formula, angle stepping and bounding-box pass, and they report the covered rectangle through
 * drawArea. They reuse the caller's DrawData11 when it is live, and they dispose and null drawData
 * when radius is below 1.
 */
using System;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Direct3D11;
using SharpDX.DXGI;

using Buffer = SharpDX.Direct3D11.Buffer;
using PrimitiveTopology = SharpDX.Direct3D.PrimitiveTopology;

namespace ElvaRo.RenderingEngine11 {
    internal partial class RenderingEngine11 : RenderingEngine.RenderingEngineBase, IDebugRE {



        #region Geometry creation methods

        /// <summary>
        /// Full turn in radians. Both sector methods compare their spans against it to detect a
        /// full circle or to clamp to one.
        /// </summary>
        const double PI2 = Math.PI * 2;

        /// <summary>
        /// Builds a box with flat bevels on its edges and corners. An inner box is inset by
        /// bevelSize on every axis, and its six faces are pushed out to the outer bounds. The gaps
        /// between the faces are closed with 12 edge quads and 8 corner triangles. Everything goes
        /// into one non-indexed triangle list of a single color, and normals are computed from the
        /// positions afterwards.
        /// </summary>
        public override DrawData MakeBeveledBoxDrawData3D(float width, float height, float depth, float bevelSize, Vector3 center, ColorRD color) {
            DrawData11 dd = new DrawData11(this);
            dd.PrimitiveTopology = PrimitiveTopology.TriangleList;
            // The color is packed once and passed by ref to every vertex constructor.
            int c = color.ToArgb();
            // A negative bevel is treated as none. That gives an ordinary box whose bevel quads
            // and triangles have zero area.
            if (bevelSize < 0f)
                bevelSize = 0f;
            // top is the smaller Y and front the smaller Z. These names only mark the minimum and
            // maximum on each axis.
            float left = center.X - width / 2f;
            float right = center.X + width / 2f;
            float top = center.Y - height / 2f;
            float bottom = center.Y + height / 2f;
            float front = center.Z - depth / 2f;
            float back = center.Z + depth / 2f;
            // The bevel is capped at half of each dimension, so the inner bounds never cross.
            // Example: width 10, height 4, depth 6 and bevel 3 give a bevel of 2. innerTop then
            // equals innerBottom, and the four side faces and vertical bevels collapse to zero
            // height.
            if ((right - left) / 2f < bevelSize)
                bevelSize = (right - left) / 2f;
            if ((bottom - top) / 2f < bevelSize)
                bevelSize = (bottom - top) / 2f;
            if ((back - front) / 2f < bevelSize)
                bevelSize = (back - front) / 2f;
            float innerLeft = left + bevelSize;
            float innerRight = right - bevelSize;
            float innerTop = top + bevelSize;
            float innerBottom = bottom - bevelSize;
            float innerFront = front + bevelSize;
            float innerBack = back - bevelSize;

            // 132 vertices: 6 faces of 6, 12 edge quads of 6 and 8 corner triangles of 3, which is
            // 36 + 72 + 24. The array is filled through m++ with no spare room, so adding a
            // triangle requires raising this count.
            int r = 132;
            int m = 0;
            var v = new Vector3Normal3ColorInt[r];

            // top face
            v[m++] = new Vector3Normal3ColorInt(innerRight, top, innerFront, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerRight, top, innerBack, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerLeft, top, innerFront, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerLeft, top, innerBack, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerLeft, top, innerFront, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerRight, top, innerBack, ref c);

            // top bevels
            v[m++] = new Vector3Normal3ColorInt(innerLeft, top, innerBack, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerLeft, innerTop, back, ref c);
            v[m++] = new Vector3Normal3ColorInt(left, innerTop, innerBack, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerRight, top, innerBack, ref c);
            v[m++] = new Vector3Normal3ColorInt(right, innerTop, innerBack, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerRight, innerTop, back, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerRight, top, innerFront, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerRight, innerTop, front, ref c);
            v[m++] = new Vector3Normal3ColorInt(right, innerTop, innerFront, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerLeft, top, innerFront, ref c);
            v[m++] = new Vector3Normal3ColorInt(left, innerTop, innerFront, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerLeft, innerTop, front, ref c);
            v[m++] = new Vector3Normal3ColorInt(left, innerTop, innerFront, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerLeft, top, innerFront, ref c);
            v[m++] = new Vector3Normal3ColorInt(left, innerTop, innerBack, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerLeft, top, innerBack, ref c);
            v[m++] = new Vector3Normal3ColorInt(left, innerTop, innerBack, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerLeft, top, innerFront, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerLeft, innerTop, back, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerLeft, top, innerBack, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerRight, innerTop, back, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerRight, top, innerBack, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerRight, innerTop, back, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerLeft, top, innerBack, ref c);
            v[m++] = new Vector3Normal3ColorInt(right, innerTop, innerBack, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerRight, top, innerBack, ref c);
            v[m++] = new Vector3Normal3ColorInt(right, innerTop, innerFront, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerRight, top, innerFront, ref c);
            v[m++] = new Vector3Normal3ColorInt(right, innerTop, innerFront, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerRight, top, innerBack, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerRight, innerTop, front, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerRight, top, innerFront, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerLeft, innerTop, front, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerLeft, top, innerFront, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerLeft, innerTop, front, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerRight, top, innerFront, ref c);

            // side faces
            v[m++] = new Vector3Normal3ColorInt(left, innerBottom, innerBack, ref c);
            v[m++] = new Vector3Normal3ColorInt(left, innerBottom, innerFront, ref c);
            v[m++] = new Vector3Normal3ColorInt(left, innerTop, innerBack, ref c);
            v[m++] = new Vector3Normal3ColorInt(left, innerTop, innerFront, ref c);
            v[m++] = new Vector3Normal3ColorInt(left, innerTop, innerBack, ref c);
            v[m++] = new Vector3Normal3ColorInt(left, innerBottom, innerFront, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerRight, innerBottom, back, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerLeft, innerBottom, back, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerRight, innerTop, back, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerLeft, innerTop, back, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerRight, innerTop, back, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerLeft, innerBottom, back, ref c);
            v[m++] = new Vector3Normal3ColorInt(right, innerBottom, innerFront, ref c);
            v[m++] = new Vector3Normal3ColorInt(right, innerBottom, innerBack, ref c);
            v[m++] = new Vector3Normal3ColorInt(right, innerTop, innerFront, ref c);
            v[m++] = new Vector3Normal3ColorInt(right, innerTop, innerBack, ref c);
            v[m++] = new Vector3Normal3ColorInt(right, innerTop, innerFront, ref c);
            v[m++] = new Vector3Normal3ColorInt(right, innerBottom, innerBack, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerLeft, innerBottom, front, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerRight, innerBottom, front, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerLeft, innerTop, front, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerRight, innerTop, front, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerLeft, innerTop, front, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerRight, innerBottom, front, ref c);

            // vertical bevels
            v[m++] = new Vector3Normal3ColorInt(left, innerBottom, innerFront, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerLeft, innerBottom, front, ref c);
            v[m++] = new Vector3Normal3ColorInt(left, innerTop, innerFront, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerLeft, innerTop, front, ref c);
            v[m++] = new Vector3Normal3ColorInt(left, innerTop, innerFront, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerLeft, innerBottom, front, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerLeft, innerBottom, back, ref c);
            v[m++] = new Vector3Normal3ColorInt(left, innerBottom, innerBack, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerLeft, innerTop, back, ref c);
            v[m++] = new Vector3Normal3ColorInt(left, innerTop, innerBack, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerLeft, innerTop, back, ref c);
            v[m++] = new Vector3Normal3ColorInt(left, innerBottom, innerBack, ref c);
            v[m++] = new Vector3Normal3ColorInt(right, innerBottom, innerBack, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerRight, innerBottom, back, ref c);
            v[m++] = new Vector3Normal3ColorInt(right, innerTop, innerBack, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerRight, innerTop, back, ref c);
            v[m++] = new Vector3Normal3ColorInt(right, innerTop, innerBack, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerRight, innerBottom, back, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerRight, innerBottom, front, ref c);
            v[m++] = new Vector3Normal3ColorInt(right, innerBottom, innerFront, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerRight, innerTop, front, ref c);
            v[m++] = new Vector3Normal3ColorInt(right, innerTop, innerFront, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerRight, innerTop, front, ref c);
            v[m++] = new Vector3Normal3ColorInt(right, innerBottom, innerFront, ref c);

            // bottom bevels
            v[m++] = new Vector3Normal3ColorInt(innerRight, bottom, innerBack, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerRight, innerBottom, back, ref c);
            v[m++] = new Vector3Normal3ColorInt(right, innerBottom, innerBack, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerRight, bottom, innerFront, ref c);
            v[m++] = new Vector3Normal3ColorInt(right, innerBottom, innerFront, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerRight, innerBottom, front, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerLeft, bottom, innerFront, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerLeft, innerBottom, front, ref c);
            v[m++] = new Vector3Normal3ColorInt(left, innerBottom, innerFront, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerLeft, bottom, innerBack, ref c);
            v[m++] = new Vector3Normal3ColorInt(left, innerBottom, innerBack, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerLeft, innerBottom, back, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerRight, bottom, innerFront, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerRight, bottom, innerBack, ref c);
            v[m++] = new Vector3Normal3ColorInt(right, innerBottom, innerFront, ref c);
            v[m++] = new Vector3Normal3ColorInt(right, innerBottom, innerBack, ref c);
            v[m++] = new Vector3Normal3ColorInt(right, innerBottom, innerFront, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerRight, bottom, innerBack, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerLeft, bottom, innerFront, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerRight, bottom, innerFront, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerLeft, innerBottom, front, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerRight, innerBottom, front, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerLeft, innerBottom, front, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerRight, bottom, innerFront, ref c);
            v[m++] = new Vector3Normal3ColorInt(left, innerBottom, innerFront, ref c);
            v[m++] = new Vector3Normal3ColorInt(left, innerBottom, innerBack, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerLeft, bottom, innerFront, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerLeft, bottom, innerBack, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerLeft, bottom, innerFront, ref c);
            v[m++] = new Vector3Normal3ColorInt(left, innerBottom, innerBack, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerLeft, innerBottom, back, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerRight, innerBottom, back, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerLeft, bottom, innerBack, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerRight, bottom, innerBack, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerLeft, bottom, innerBack, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerRight, innerBottom, back, ref c);

            // bottom face
            v[m++] = new Vector3Normal3ColorInt(innerLeft, bottom, innerBack, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerRight, bottom, innerBack, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerLeft, bottom, innerFront, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerRight, bottom, innerFront, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerLeft, bottom, innerFront, ref c);
            v[m++] = new Vector3Normal3ColorInt(innerRight, bottom, innerBack, ref c);

            dd.PrimitiveTopology = PrimitiveTopology.TriangleList;
            dd.V3NCI = v;
            dd.VertexCount = m;
            // The stride must equal the byte size of one Vector3Normal3ColorInt, because it gives
            // the distance between consecutive vertices in the buffer.
            dd.VertexStride = 28;
            dd.CurrentVectorSource = DrawData11.VectorSource.V3NCI;
            // This runs only after every position is in place. It works on the same array that dd
            // now holds, so dd sees the results without any copy.
            CalculateNormalsForNonIndexedTriangles(dd.V3NCI, true, dd.PrimitiveTopology == PrimitiveTopology.TriangleList);
            return dd;
        }

        /// <summary>
        /// Builds an axis-aligned box from its 8 corners as 12 triangles, two per face. That makes
        /// 36 non-indexed vertices in one color.
        /// </summary>
        public override DrawData MakeBoxDrawData3D(float width, float height, float depth, Vector3 center, ColorRD color) {
            DrawData11 dd = new DrawData11(this);
            dd.PrimitiveTopology = PrimitiveTopology.TriangleList;
            const int indexCount = 12*3;
            var v = new Vector3Normal3ColorInt[indexCount];
            int c = color.ToArgb();
            // Color is written first, into the zero-initialized array. The position pass below
            // sets only Position, so the two passes do not overwrite each other.
            for (int i = 0; i < indexCount; i++) {
                v[i].Color = c;
            }

            // Corners a, b, cv and d lie on the Z-minimum face at (-X,-Y), (+X,-Y), (+X,+Y) and
            // (-X,+Y). e to h repeat that pattern on the Z-maximum face. The third corner is
            // called cv because c already holds the packed color.
            Vector3 a = new Vector3(center.X - width / 2, center.Y - height / 2, center.Z - depth / 2);
            Vector3 b = new Vector3(center.X + width / 2, center.Y - height / 2, center.Z - depth / 2);
            Vector3 cv = new Vector3(center.X + width / 2, center.Y + height / 2, center.Z - depth / 2);
            Vector3 d = new Vector3(center.X - width / 2, center.Y + height / 2, center.Z - depth / 2);
            Vector3 e = new Vector3(center.X - width / 2, center.Y - height / 2, center.Z + depth / 2);
            Vector3 f = new Vector3(center.X + width / 2, center.Y - height / 2, center.Z + depth / 2);
            Vector3 g = new Vector3(center.X + width / 2, center.Y + height / 2, center.Z + depth / 2);
            Vector3 h = new Vector3(center.X - width / 2, center.Y + height / 2, center.Z + depth / 2);

            ushort m = 0;
            // The faces are written in this order: Z-minimum (a,d,b and d,cv,b), Z-maximum,
            // X-minimum, X-maximum, Y-minimum, then Y-maximum. m ends at 36 and becomes
            // VertexCount.
            v[m++].Position = a;
            v[m++].Position = d;
            v[m++].Position = b;
            v[m++].Position = d;
            v[m++].Position = cv;
            v[m++].Position = b;
            v[m++].Position = f;
            v[m++].Position = g;
            v[m++].Position = e;
            v[m++].Position = g;
            v[m++].Position = h;
            v[m++].Position = e;
            v[m++].Position = e;
            v[m++].Position = h;
            v[m++].Position = a;
            v[m++].Position = h;
            v[m++].Position = d;
            v[m++].Position = a;
            v[m++].Position = cv;
            v[m++].Position = g;
            v[m++].Position = f;
            v[m++].Position = f;
            v[m++].Position = b;
            v[m++].Position = cv;
            v[m++].Position = a;
            v[m++].Position = f;
            v[m++].Position = e;
            v[m++].Position = f;
            v[m++].Position = a;
            v[m++].Position = b;
            v[m++].Position = d;
            v[m++].Position = h;
            v[m++].Position = cv;
            v[m++].Position = h;
            v[m++].Position = g;
            v[m++].Position = cv;

            // Normals are derived from these positions before the array is stored in dd. In a
            // non-indexed list each vertex belongs to exactly one triangle.
            CalculateNormalsForNonIndexedTriangles(v, true, dd.PrimitiveTopology == PrimitiveTopology.TriangleList);

            dd.V3NCI = v;
            dd.VertexCount = m;
            dd.VertexStride = 28;
            dd.CurrentVectorSource = DrawData11.VectorSource.V3NCI;
            return dd;
        }

        #region Sector creation methods

        /// <summary>
        /// Builds a triangle fan as a plain triangle list in which each consecutive pair of pf
        /// points forms a triangle with center. Example: four points give (center,p0,p1),
        /// (center,p1,p2) and (center,p2,p3) when clockwise. Otherwise the same triangles are
        /// written with the two outer vertices swapped. The vertex buffer is updated before
        /// returning. A null pf throws at pf.Length.
        /// </summary>
        public override DrawData MakeCenteredTriangleDrawData(PointFloat center, PointFloat[] pf, ColorRD color, bool clockwise) {
            DrawData11 dd = new DrawData11(this);

            var vertexCount2 = pf.Length;
            var v2 = new Vector2ColorInt[vertexCount2 * 3];
            dd.PrimitiveTopology = PrimitiveTopology.TriangleList;
            int c = color.ToArgb();
            // The flag only swaps the order of the two outer vertices, which reverses each
            // triangle's winding. The center always comes first.
            if (clockwise) {
                for (int i = 0; i < vertexCount2 - 1; i++) {
                    v2[i * 3] = new Vector2ColorInt(center.X, center.Y, c);
                    v2[i * 3 + 1] = new Vector2ColorInt(pf[i].X, pf[i].Y, c);
                    v2[i * 3 + 2] = new Vector2ColorInt(pf[i + 1].X, pf[i + 1].Y, c);
                }
            } else {
                for (int i = 0; i < vertexCount2 - 1; i++) {
                    v2[i * 3] = new Vector2ColorInt(center.X, center.Y, c);
                    v2[i * 3 + 1] = new Vector2ColorInt(pf[i + 1].X, pf[i + 1].Y, c);
                    v2[i * 3 + 2] = new Vector2ColorInt(pf[i].X, pf[i].Y, c);
                }
            }
            dd.V2CI = v2;
            dd.VertexCount = v2.Length;
            // 12 bytes per vertex, which must match the size of Vector2ColorInt.
            dd.VertexStride = 12;
            dd.CurrentVectorSource = DrawData11.VectorSource.V2CI;
            UpdateVertexBuffer(ref dd, false);
            return dd;
        }

        /// <summary>
        /// Builds an arc outline at radius from beginAngle to endAngle and hands it to
        /// MakeLineDrawData, either as one polyline or as separate dashes. Angles are in radians. Y
        /// is subtracted from cy, so growing angles run counterclockwise on a Y-down surface.
        /// drawArea is computed from the band between radius and radius minus thickness.
        /// </summary>
        public override void MakeArcSectorDrawData(PointFloat center, double beginAngle, double endAngle, double angleIncInner, double angleIncOuter, double radius, ColorRD colorInner, ColorRD colorOuter, double thickness, bool separateLines, LinePattern linePattern, int linePatternScale, ref PointFloat[] drawDataBorderLinePoints,
            ref RectangleRD drawArea, ref DrawData drawData) {
            // A radius below 1 draws nothing: any existing drawData is disposed and the reference
            // is set to null.
            if (radius < 1) {
                DrawData.DisposeAndNull(ref drawData);
                return;
            }
            float cx = center.X;
            float cy = center.Y;

            // full circle
            double full = PI2;
            double b = beginAngle;
            double e = endAngle;

            bool isFullCircle = false;

            // The remainder keeps the sign of e - b, so a negative span steps the angles
            // backwards. A remainder near 0 or near a full turn counts as a full circle, and that
            // includes endAngle equal to beginAngle. Example: 0 to 2π leaves 0 and gives a full
            // circle, while 0 to π keeps π.
            double span = (e - b) % full;
            if (Math.Abs(span) < 0.00001 || Math.Abs(span - full) < 0.00001) {
                span = full;
                isFullCircle = true;
            }

            // The count equals |span| times sqrt(radius / 2), so point density grows with the
            // square root of the radius. Example: radius 50 gives a factor of 5, so a half circle
            // gets 15 segments and a full circle 31. Radius 200 gives 31 and 62. Fewer than 1 or
            // more than 20000 segments return early, leaving drawData and drawArea as they were.
            int segments = (int)Math.Abs(span * radius / Math.Sqrt(2 * radius));
            if (segments < 1)
                return;
            if (segments > 20000)
                return;

            // Holds one more point than there are segments, so both ends of the arc are included.
            PointFloat[] innerArc = new PointFloat[segments + 1];

            double bb = b;
            float x2 = (float)Math.Cos(bb);
            float y2 = (float)Math.Sin(bb);

            float px = (float)(cx + x2 * radius);
            float py = (float)(cy - y2 * radius);
            double ang = span / segments;
            // For a full circle the last point is not computed. It is copied from the first point
            // after the loop, so the closing point matches exactly despite rounding.
            int endIndex = isFullCircle ? segments : segments + 1;
            for (int i = 0; i < endIndex; i++) {
                px = (float)(cx + Math.Cos(bb) * radius);
                py = (float)(cy - Math.Sin(bb) * radius);
                innerArc[i].X = px;
                innerArc[i].Y = py;
                bb += ang;
            }
            if (isFullCircle) {
                innerArc[segments].X = innerArc[0].X;
                innerArc[segments].Y = innerArc[0].Y;
            }
            // Clears the low bit to make the count even, but never below 2. The arc points above
            // were already computed with the odd count; only the bounding-box pass uses the even
            // one.
            segments = Math.Max(segments & 0x7FFFFFFE, 2);

            // The inner range (ba to ea) and the outer range (b2 to e2) are each inset at both
            // ends by their own increment. Both ranges end at b + span rather than at endAngle, so
            // a full circle uses the normalized span.
            double ba = beginAngle + angleIncInner;
            double ea = b + span - angleIncInner;
            double angInc = (ea - ba) / segments;
            double b2 = beginAngle + angleIncOuter;
            double e2 = b + span - angleIncOuter;
            double angInc2 = (e2 - b2) / segments;

            // roi is the full radius and roa is the radius minus thickness, floored at 0. Outer
            // points use roi with angle a, and inner points use roa with angle a2.
            double roi = radius;
            double roa = roi - thickness;
            if (roa < 0)
                roa = 0;

            int ci = colorInner.ToArgb();
            int co = colorOuter.ToArgb();

            double a2 = ba;
            double a = b2;


            float outerX = (float)(cx + Math.Cos(a) * roi);
            float outerY = (float)(cy - Math.Sin(a) * roi);
            float innerX = (float)(cx + Math.Cos(a2) * roa);
            float innerY = (float)(cy - Math.Sin(a2) * roa);

            float ox2;
            float oy2;
            float ix2;
            float iy2;

            int n = segments * 2;

            // bounding box extremes
            float bl = float.MaxValue, bt = float.MaxValue; // TL
            // bb_ carries an underscore because bb already holds the running angle of the arc
            // points.
            float br = float.MinValue, bb_ = float.MinValue;

            // This pass only finds the bounding box of the band. Each step widens the box with the
            // previous and next points on both radii. The last step snaps to ea and e2, so
            // rounding accumulated in the increments cannot leave the end short.
            for (int i = 0; i < segments; i++) {
                if (i == segments - 1) {
                    a2 = ea;
                    a = e2;
                } else {
                    a2 += angInc;
                    a += angInc2;
                }
                ox2 = (float)(cx + Math.Cos(a) * roi); // a: outer angle
                oy2 = (float)(cy - Math.Sin(a) * roi);
                ix2 = (float)(cx + Math.Cos(a2) * roa); // a2: inner angle
                iy2 = (float)(cy - Math.Sin(a2) * roa);
                n--;
                if (outerX < bl)
                    bl = outerX;
                if (outerY < bt)
                    bt = outerY;
                if (ox2 < bl)
                    bl = ox2;
                if (oy2 < bt)
                    bt = oy2;
                if (innerX < bl)
                    bl = innerX;
                if (innerY < bt)
                    bt = innerY;
                if (ix2 < bl)
                    bl = ix2;
                if (iy2 < bt)
                    bt = iy2;
                if (br < outerX)
                    br = outerX;
                if (bb_ < outerY)
                    bb_ = outerY;
                if (br < ox2)
                    br = ox2;
                if (bb_ < oy2)
                    bb_ = oy2;
                if (br < innerX)
                    br = innerX;
                if (bb_ < innerY)
                    bb_ = innerY;
                if (br < ix2)
                    br = ix2;
                if (bb_ < iy2)
                    bb_ = iy2;

                outerX = ox2;
                outerY = oy2;
                innerX = ix2;
                innerY = iy2;
            }

            // The rectangle starts at the smallest X and Y found. Its width and height are the
            // distances to the largest ones.
            drawArea = new RectangleRD(bl, bt, br - bl, bb_ - bt);

            // A live DrawData11 is reused. A null or disposed one is replaced by a new DrawData11,
            // which is written back through the ref. A DrawData from another engine raises
            // ArgumentException.
            DrawData11 ddv = drawData as DrawData11;
            if (ddv == null) {
                if (drawData != null)
                    throw new ArgumentException("Updating DD of wrong engine!");
                ddv = new DrawData11(this);
                drawData = ddv;
            } else if (ddv.Disposed) {
                ddv = new DrawData11(this);
                drawData = ddv;
            }
            float lthi = (float)thickness;
            if (separateLines) {
                // Pairs of arc points form dashes. Each pair is written to its own two slots, so
                // the list holds one start and end point per dash.
                var pointsSeparateLines = new PointFloat[innerArc.Length / 2 * 2];
                // Halving and doubling rounds the point count down to an even number. Example: 32
                // points give 16 dashes, while 31 points give 15 dashes and the last point is
                // dropped.
                for (int i = 0; i < innerArc.Length / 2; i++) {
                    PointFloat p1 = innerArc[i * 2];
                    PointFloat p2 = innerArc[i * 2 + 1];
                    pointsSeparateLines[i * 2] = p1;
                    pointsSeparateLines[i * 2 + 1] = p2;
                }
                // One color per point, all taken from colorInner, passed along with ci as the line
                // color.
                int[] ci2 = new int[pointsSeparateLines.Length];
                for (int i = 0; i < pointsSeparateLines.Length; i++) {
                    ci2[i] = colorInner.ToArgb();
                }
                DrawData dd1 = ddv;
                // dd1 starts as the same object that drawData already references. Apart from the
                // point list, the only argument difference from the other branch is the flag after
                // the points.
                MakeLineDrawData(LineDrawDataType.Undefined, ref dd1, pointsSeparateLines, true, lthi, linePattern, linePatternScale, LineAntialias.None, ci, LineJointMitering.Mitered, true, false, ci2);
            } else {
                int[] ci2 = new int[innerArc.Length];
                for (int i = 0; i < innerArc.Length; i++) {
                    ci2[i] = colorInner.ToArgb();
                }
                DrawData dd1 = ddv;
                // The whole arc goes in as one continuous point list, including the copied closing
                // point of a full circle.
                MakeLineDrawData(LineDrawDataType.Undefined, ref dd1, innerArc, false, lthi, linePattern, linePatternScale, LineAntialias.None, ci, LineJointMitering.Mitered, true, false, ci2);
            }
        }

        /// <summary>
        /// Builds a filled ring sector as a triangle list, with colorInner on the smaller radius
        /// and colorOuter on the full radius. It also writes a closed outline into
        /// drawDataBorderLinePoints and the covered rectangle into drawArea. Unlike the arc method,
        /// a span of a full turn or more is clamped to one circle, and endAngle is moved to match.
        /// </summary>
        public override void MakeCircleSectorDrawData(PointFloat center, double beginAngle, double endAngle, double angleIncInner, double angleIncOuter, double radius, ColorRD colorInner, ColorRD colorOuter, double thickness, ref PointFloat[] drawDataBorderLinePoints,
            ref RectangleRD drawArea, ref DrawData drawData) {
            if (radius < 1) {
                DrawData.DisposeAndNull(ref drawData);
                return;
            }
            float cx = center.X;
            float cy = center.Y;

            // full circle
            double full = PI2;
            double b = beginAngle;
            double e = endAngle;

            // A negative span returns early without touching drawData, drawArea or the border
            // points.
            double span = e - b;
            if (span < 0)
                return;
            if (span >= full) {
                span = full;
                endAngle = beginAngle + span;
            }
            // Uses the same density formula as the arc method, but never fewer than
            // m_DefaultMinArcPointCount. The count is then rounded down to an even number by
            // clearing the low bit. Example: radius 50 and a quarter turn give 7.85, so 7 if the
            // minimum allows, and then 6.
            int segments = Math.Max((int)Math.Abs(span * radius / Math.Sqrt(2 * radius)), m_DefaultMinArcPointCount);
            if (segments > 20000)
                return;

            segments = segments & 0x7FFFFFFE;

            double ba = beginAngle + angleIncInner;
            double ea = endAngle - angleIncInner;
            // Dividing by segments - 1 makes the last step land exactly on ea and e2. The angles
            // advance at the end of each pass, so the first pass reuses the start angle and
            // produces a zero-width quad. The remaining segments - 1 passes then cover the whole
            // range.
            double angInc = (ea - ba) / (segments - 1);
            double b2 = beginAngle + angleIncOuter;
            double e2 = endAngle - angleIncOuter;
            double angInc2 = (e2 - b2) / (segments - 1);
            // Six vertices per segment. The border holds the inner arc forward, the outer arc
            // backward and one closing point, which is segments * 2 + 2 entries.
            Vector2ColorInt[] v2 = new Vector2ColorInt[segments * 6];
            drawDataBorderLinePoints = new PointFloat[segments * 2 + 2];

            double roi = radius;
            double roa = roi - thickness;
            if (roa < 0)
                roa = 0;

            int ci = colorInner.ToArgb();
            int co = colorOuter.ToArgb();

            double a2 = ba;
            double a = b2;

            float outerX = (float)(cx + Math.Cos(a) * roi);
            float outerY = (float)(cy - Math.Sin(a) * roi);
            float innerX = (float)(cx + Math.Cos(a2) * roa);
            float innerY = (float)(cy - Math.Sin(a2) * roa);
            float ox2;
            float oy2;
            float ix2 = 0f;
            float iy2 = 0f;

            // n counts down from segments * 2 and places the outer points in reverse order. The
            // outline therefore runs along the inner arc and returns along the outer one.
            int n = segments * 2;

            // bounding box extremes
            float bl = float.MaxValue, bt = float.MaxValue; // TL
            float br = float.MinValue, bb = float.MinValue;

            for (int i = 0; i < segments; i++) {
                if (i == segments - 1) {
                    a2 = ea;
                    a = e2;
                }
                ox2 = (float)(cx + Math.Cos(a) * roi); // a: outer angle
                oy2 = (float)(cy - Math.Sin(a) * roi);
                ix2 = (float)(cx + Math.Cos(a2) * roa); // a2: inner angle
                iy2 = (float)(cy - Math.Sin(a2) * roa);
                // Each segment is two triangles: (inner previous, inner next, outer previous) and
                // (inner next, outer next, outer previous). Inner vertices take ci and outer
                // vertices take co, so the color is interpolated across the thickness.
                v2[i * 6].X = innerX;
                v2[i * 6].Y = innerY;
                v2[i * 6].Color = ci;
                v2[i * 6 + 1].X = ix2;
                v2[i * 6 + 1].Y = iy2;
                v2[i * 6 + 1].Color = ci;
                v2[i * 6 + 2].X = outerX;
                v2[i * 6 + 2].Y = outerY;
                v2[i * 6 + 2].Color = co;
                v2[i * 6 + 3].X = ix2;
                v2[i * 6 + 3].Y = iy2;
                v2[i * 6 + 3].Color = ci;
                v2[i * 6 + 4].X = ox2;
                v2[i * 6 + 4].Y = oy2;
                v2[i * 6 + 4].Color = co;
                v2[i * 6 + 5].X = outerX;
                v2[i * 6 + 5].Y = outerY;
                v2[i * 6 + 5].Color = co;

                // Example with 4 segments: entries 0 to 4 are the inner start, the start again,
                // step 1, step 2 and the inner end. Entries 5 to 8 are the outer end, step 2, step
                // 1 and the outer start. Entry 9 repeats the inner start to close the loop.
                drawDataBorderLinePoints[i] = new PointFloat(innerX, innerY);
                drawDataBorderLinePoints[n] = new PointFloat(ox2, oy2);

                // On the first pass outerX equals ox2, so rewriting the last outer entry keeps the
                // same point. The added final entry closes the outline at the inner start.
                if (i == 0) {
                    drawDataBorderLinePoints[segments * 2] = new PointFloat(outerX, outerY);
                    drawDataBorderLinePoints[segments * 2 + 1] = new PointFloat(innerX, innerY);
                }

                n--;

                if (outerX < bl)
                    bl = outerX;
                if (outerY < bt)
                    bt = outerY;
                if (ox2 < bl)
                    bl = ox2;
                if (oy2 < bt)
                    bt = oy2;
                if (innerX < bl)
                    bl = innerX;
                if (innerY < bt)
                    bt = innerY;
                if (ix2 < bl)
                    bl = ix2;
                if (iy2 < bt)
                    bt = iy2;
                if (br < outerX)
                    br = outerX;
                if (bb < outerY)
                    bb = outerY;
                if (br < ox2)
                    br = ox2;
                if (bb < oy2)
                    bb = oy2;
                if (br < innerX)
                    br = innerX;
                if (bb < innerY)
                    bb = innerY;
                if (br < ix2)
                    br = ix2;
                if (bb < iy2)
                    bb = iy2;

                outerX = ox2;
                outerY = oy2;
                innerX = ix2;
                innerY = iy2;
                a2 += angInc;
                a += angInc2;
            }
            // The loop stores only previous inner points, so the inner end point is added here
            // after it.
            drawDataBorderLinePoints[segments] = new PointFloat(ix2, iy2);
            drawArea = new RectangleRD(bl, bt, br - bl, bb - bt);
            ////////
            // make drawData
            DrawData11 ddv = drawData as DrawData11;
            if (ddv == null) {
                if (drawData != null)
                    throw new ArgumentException("Updating DD of wrong engine!");
                ddv = new DrawData11(this);
                drawData = ddv;
            } else if (ddv.Disposed) {
                ddv = new DrawData11(this);
                drawData = ddv;
            }
            // The arrays are replaced on ddv, which may be a reused object. The vertex data is
            // marked dirty before UpdateVertexBuffer runs, so keep that order.
            ddv.PrimitiveTopology = PrimitiveTopology.TriangleList;
            ddv.V2CI = v2;
            ddv.VertexCount = v2.Length;
            ddv.VertexStride = 12;
            ddv.CurrentVectorSource = DrawData11.VectorSource.V2CI;
            ddv.MarkVertexDataDirty();
            UpdateVertexBuffer(ref ddv, false);
        }


        #endregion Sector creation methods


        #endregion Geometry creation methods
    }
}
