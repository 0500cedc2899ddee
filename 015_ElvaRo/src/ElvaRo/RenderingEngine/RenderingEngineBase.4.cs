/*
 * Static helpers for the rendering engine: 2D segment and radius geometry, flat per-face normals,
 * and conversions between byte colors, packed ARGB ints and SharpDX RawColor4. A family of marker
 * builders lays out line segments in a unit space, writing each segment through iAdd as two
 * consecutive points with a shared flag, then scales and rotates every point.
 * GenerateVerticesPosition walks a point list, either directly or through an index array, and
 * calls getVerticesPosition for each segment. It threads a running length, last vertex index and
 * availability flag through those calls by reference, and resets them between independent
 * segments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SharpDX.Mathematics.Interop;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using SharpDX.Direct3D9;
using global::ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.RenderingEngine
{
    /// <summary>
    /// Base class for all Rendering engines.
    /// </summary>
    internal abstract partial class RenderingEngineBase : IRenderingEngine, IDisposable
    {
        #region Math
        /// <summary>
        /// Solves the two segments parametrically: denominator is the 2D cross product of their
        /// directions, and ua and ub are the positions of the crossing along each segment. Example:
        /// (0,0)-(2,2) against (0,2)-(2,0) gives denominator -8, numeratorA -4 and numeratorB -4,
        /// so ua = ub = 0.5 and the result is (1,1).
        /// </summary>
        public static bool Intersects(PointFloat point11, PointFloat point12, PointFloat point21, PointFloat point22, out PointFloat intersectionPoint)
        {
            // Assigned first so that every false return still hands back a fresh PointFloat.
            intersectionPoint = new PointFloat();

            float denominator, numeratorA, numeratorB, ua, ub;

            denominator = ((point22.Y - point21.Y) * (point12.X - point11.X)) - ((point22.X - point21.X) * (point12.Y - point11.Y));

            // Exact zero means parallel or collinear directions, including a zero-length segment,
            // and avoids a division by zero. Nearly parallel segments instead give very large ua
            // or ub, which the range test rejects.
            if (denominator == 0)
            {
                return false;
            }

            numeratorA = ((point22.X - point21.X) * (point11.Y - point21.Y)) - ((point22.Y - point21.Y) * (point11.X - point21.X));
            numeratorB = ((point12.X - point11.X) * (point11.Y - point21.Y)) - ((point12.Y - point11.Y) * (point11.X - point21.X));

            ua = numeratorA / denominator;
            ub = numeratorB / denominator;

            // Both bounds are inclusive, so segments that only touch at an endpoint count as
            // intersecting.
            if (ua >= 0 && ua <= 1 && ub >= 0 && ub <= 1)
            {
                intersectionPoint = new PointFloat(point11.X + (ua * (point12.X - point11.X)), point11.Y + (ua * (point12.Y - point11.Y)));
                return true;
            }

            return false;
        }
        /// <summary>
        /// Returns the point at distance internalRadius from center along the line toward external,
        /// as the weighted mix (center*(T-r) + external*r)/T. Example: center (0,0), external
        /// (10,0), r 3 gives T 10 and the point (3,0). The radius is not clamped: r greater than T
        /// lands beyond external, and a negative r lands on the far side of center.
        /// </summary>
        public static bool Intersects(PointFloat center, PointFloat external, float internalRadius, out PointFloat internalCorner)
        {
            internalCorner = new PointFloat();

            float totalLength = (float)Math.Sqrt(((center.X - external.X) * (center.X - external.X)) + ((center.Y - external.Y) * (center.Y - external.Y)));
            // Coincident points have no direction, and the weights below would divide by zero.
            if (totalLength == 0)
                return false;

            float internalLength = totalLength - internalRadius;

            internalCorner.X = ((internalLength * center.X) + (internalRadius * external.X)) / totalLength;
            internalCorner.Y = ((internalLength * center.Y) + (internalRadius * external.Y)) / totalLength;

            return true;
        }


        /// <summary>
        /// Example: 180 degrees returns π and 90 returns π/2.
        /// </summary>
        public static double DegreeToRad(double deg)
        {
            return deg * Math.PI / 180;
        }
        /// <summary>
        /// Return XY angle in Rads
        /// </summary>
        public static double XYV3AngleRAD(Vector3 v1, Vector3 v2)
        {
            // The ratio is clamped to [-1,1] against rounding. Acos gives NaN when either vector
            // has zero length, which reports 0. Otherwise the result is in [0, π].
            double radXY = Math.Acos(Math.Max(-1.0, Math.Min(1.0, (double)(Vector3.Dot(v1, v2) / (v1.Length() * v2.Length())))));
            if (double.IsNaN(radXY))
                return 0;
            return radXY;
        }


        /// <summary>
        /// Assigns one flat normal per face: -(v1-v0)×(v2-v0), normalized, with the sign flipped
        /// again when inverted is true. Faces are three vertices apart when drawClosedSurface is
        /// true and four otherwise; only the first three vertices of a face shape its normal. The
        /// array length must be a multiple of that stride, because the loop reads i+1, i+2 (and
        /// i+3) with no bounds check. Example: v0 (0,0,0), v1 (1,0,0), v2 (0,1,0) gives cross
        /// (0,0,1) and normal (0,0,-1), or (0,0,1) when inverted.
        /// </summary>
        public static void ComputeNormals(global::ElvaRo.RenderingDefinitions.PointFloat3DNormal[] vertices, bool inverted, bool drawClosedSurface)
        {
            int i;
            int l = vertices.Length;
            Vector3 v0, v1, v2, v1m0, v2m0, cross;
            float d;
            float k;

            float inv = inverted ? -1f : 1f;
            Vector3 diff120, diff021;

            int f = 0;
            if (drawClosedSurface)
                f = 3;
            else
                f = 4;

            for (i = 0; i < l; i += f)
            {
                v0.X = vertices[i].X;
                v0.Y = vertices[i].Y;
                v0.Z = vertices[i].Z;

                v1.X = vertices[i + 1].X;
                v1.Y = vertices[i + 1].Y;
                v1.Z = vertices[i + 1].Z;

                v2.X = vertices[i + 2].X;
                v2.Y = vertices[i + 2].Y;
                v2.Z = vertices[i + 2].Z;

                diff120.X = v1.X - v0.X;
                diff120.Y = v1.Y - v0.Y;
                diff120.Z = v1.Z - v0.Z;

                diff021.X = v2.X - v0.X;
                diff021.Y = v2.Y - v0.Y;
                diff021.Z = v2.Z - v0.Z;


                v1m0.X = diff120.X;
                v1m0.Y = diff120.Y;
                v1m0.Z = diff120.Z;

                v2m0.X = diff021.X;
                v2m0.Y = diff021.Y;
                v2m0.Z = diff021.Z;



                cross.X = v1m0.Y * v2m0.Z - v1m0.Z * v2m0.Y;
                cross.Y = v1m0.Z * v2m0.X - v1m0.X * v2m0.Z;
                cross.Z = v1m0.X * v2m0.Y - v1m0.Y * v2m0.X;

                d = (float)Math.Sqrt((cross.X * cross.X) + (cross.Y * cross.Y) + (cross.Z * cross.Z));

                // A degenerate face, whose points are collinear or coincident, has a zero cross
                // product and keeps the zero vector as its normal instead of dividing by zero.
                if (d != 0)
                {
                    // k folds the normalization and the default negation into one factor: -1/d
                    // normally, +1/d when inverted.
                    k = -inv / d;
                    cross.X *= k;
                    cross.Y *= k;
                    cross.Z *= k;
                }

                // Chained assignment gives all three vertices of the face the same value, which
                // makes the shading flat.
                vertices[i + 2].NX = vertices[i + 1].NX = vertices[i].NX = cross.X;
                vertices[i + 2].NY = vertices[i + 1].NY = vertices[i].NY = cross.Y;
                vertices[i + 2].NZ = vertices[i + 1].NZ = vertices[i].NZ = cross.Z;

                // In four-vertex faces the fourth vertex contributes nothing to the normal but
                // receives the same one.
                if (!drawClosedSurface)
                {
                    vertices[i + 3].NX = cross.X;
                    vertices[i + 3].NY = cross.Y;
                    vertices[i + 3].NZ = cross.Z;
                }

            }
        }

        /// <summary>
        /// Maps 0–255 channels to 0–1 floats. Example: 128 becomes about 0.502 and 255 becomes 1.
        /// </summary>
        public static RawColor4 ToSharpDX(ColorRD color)
        {
            return new RawColor4() { A = (float)color.A / 255f, B = (float)color.B / 255f, G = (float)color.G / 255f, R = (float)color.R / 255f };
        }


        /// <summary>
        /// Writes one segment as points[index] and points[index+1], both carrying the same flag.
        /// Callers step index by 2 and must size both arrays to hold index+1.
        /// </summary>
        public static void iAdd(Vector2[] points, bool[] flags, int index, float x1, float y1, float x2, float y2, bool flag)
        {
            points[index].X = x1;
            points[index].Y = y1;
            flags[index] = flag;
            points[index + 1].X = x2;
            points[index + 1].Y = y2;
            flags[index + 1] = flag;
        }
        /// <summary>
        /// Builds 16 segments (32 points) in a unit space where x runs from -1 to 1, then applies
        /// matrix * matrix2: a scale by width/2 in x and height in y, then a rotation about Z by
        /// -angle degrees. num is chosen so that, after scaling, the body edges sit at ±width/4.
        /// Example: width 8 and height 4 give num -0.5, which scales to y = -2. The last segment
        /// runs from the bottom edge down to y = -1, that is -height after scaling.
        /// </summary>
        public static void iArrow(float width, float height, float angle, out Vector2[] points, out bool[] flags)
        {
            points = new Vector2[32];
            flags = new bool[32];
            Matrix matrix = Matrix.Scaling(width / 2f, height, 0f);
            Matrix matrix2 = Matrix.RotationZ(-angle * 3.1415927f / 180f);
            // Divides by height, so a zero height makes num infinite.
            float num = -(width / height / 4f);
            float num2 = -num;
            iAdd(points, flags, 0, -0.4f, num, 0.4f, num, true);
            iAdd(points, flags, 2, 0.4f, num, 0.4f, 0f, true);
            // The flags passed to iAdd differ by segment. Along y = 0, the runs between x 0.4 and
            // 0.7 are flagged false and the run between 0.7 and 1 is flagged true, on both sides.
            iAdd(points, flags, 4, 0.4f, 0f, 0.70000005f, 0f, false);
            iAdd(points, flags, 6, 0.70000005f, 0f, 1f, 0f, true);
            iAdd(points, flags, 8, 1f, 0f, 0.70000005f, 0f, false);
            iAdd(points, flags, 10, 0.70000005f, 0f, 0.4f, 0f, false);
            iAdd(points, flags, 12, 0.4f, 0f, 0.4f, num2, true);
            iAdd(points, flags, 14, 0.4f, num2, -0.4f, num2, true);
            iAdd(points, flags, 16, -0.4f, num2, -0.4f, 0f, true);
            iAdd(points, flags, 18, -0.4f, 0f, -0.70000005f, 0f, false);
            iAdd(points, flags, 20, -0.70000005f, 0f, -1f, 0f, true);
            iAdd(points, flags, 22, -1f, 0f, -0.70000005f, 0f, false);
            iAdd(points, flags, 24, -0.70000005f, 0f, -0.4f, 0f, false);
            iAdd(points, flags, 26, -0.4f, 0f, -0.4f, num, true);
            iAdd(points, flags, 28, -0.4f, num, 0f, num, true);
            iAdd(points, flags, 30, 0f, num, 0f, -1f, true);
            for (int i = 0; i < 32; i++)
            {
                points[i] = Vector2.TransformCoordinate(points[i], matrix * matrix2);
            }
        }

        /// <summary>
        /// Same body, scaling and rotation as iArrow, but 28 segments (56 points). From the top and
        /// bottom edges at x ±0.4, extra strokes slant outward to x ±1. num7 and num11 lie 0.15 and
        /// 0.3 below t, and num5 and num9 lie 0.15 and 0.3 above y, in unit space before scaling.
        /// </summary>
        public static void iArrow2(float width, float height, float angle, out Vector2[] points, out bool[] flags)
        {
            points = new Vector2[56];
            flags = new bool[56];
            Matrix matrix = Matrix.Scaling(width / 2f, height, 0f);
            Matrix matrix2 = Matrix.RotationZ(-angle * 3.1415927f / 180f);
            float t = -(width / height / 4f);
            float y = -t;
            // num8 is the centre line y = 0, where the horizontal outward strokes of the body lie.
            float num8 = 0f;
            float num7 = t - 0.15f;
            float num11 = t - 0.3f;
            float num5 = y + 0.15f;
            float num9 = y + 0.3f;
            iAdd(points, flags, 0, -0.4f, t, 0.4f, t, true);
            iAdd(points, flags, 2, 0.4f, t, 0.70000005f, num7, false);
            iAdd(points, flags, 4, 0.70000005f, num7, 1f, num11, true);
            iAdd(points, flags, 6, 1f, num11, 0.4f, t, false);
            iAdd(points, flags, 8, 0.4f, t, 0.4f, num8, true);
            iAdd(points, flags, 10, 0.4f, num8, 0.70000005f, num8, false);
            iAdd(points, flags, 12, 0.70000005f, num8, 1f, num8, true);
            iAdd(points, flags, 14, 1f, num8, 0.70000005f, num8, false);
            iAdd(points, flags, 16, 0.70000005f, num8, 0.4f, num8, false);
            iAdd(points, flags, 18, 0.4f, num8, 0.4f, y, true);
            iAdd(points, flags, 20, 0.4f, y, 0.70000005f, num5, false);
            iAdd(points, flags, 22, 0.70000005f, num5, 1f, num9, true);
            iAdd(points, flags, 24, 1f, num9, 0.4f, y, false);
            iAdd(points, flags, 26, 0.4f, y, -0.4f, y, true);
            iAdd(points, flags, 28, -0.4f, y, -0.70000005f, num5, false);
            iAdd(points, flags, 30, -0.70000005f, num5, -1f, num9, true);
            iAdd(points, flags, 32, -1f, num9, -0.4f, y, false);
            iAdd(points, flags, 34, -0.4f, y, -0.4f, num8, true);
            iAdd(points, flags, 36, -0.4f, num8, -0.70000005f, num8, false);
            iAdd(points, flags, 38, -0.70000005f, num8, -1f, num8, true);
            iAdd(points, flags, 40, -1f, num8, -0.70000005f, num8, false);
            iAdd(points, flags, 42, -0.70000005f, num8, -0.4f, num8, false);
            iAdd(points, flags, 44, -0.4f, num8, -0.4f, t, true);
            iAdd(points, flags, 46, -0.4f, t, -0.70000005f, num7, false);
            iAdd(points, flags, 48, -0.70000005f, num7, -1f, num11, true);
            iAdd(points, flags, 50, -1f, num11, -0.4f, t, false);
            iAdd(points, flags, 52, -0.4f, t, 0f, t, true);
            iAdd(points, flags, 54, 0f, t, 0f, -1f, true);
            for (int i = 0; i < 56; i++)
            {
                points[i] = Vector2.TransformCoordinate(points[i], matrix * matrix2);
            }
        }

        /// <summary>
        /// iArrow with the upper edge split at x = 0. It adds a stem from that edge up to y = +1
        /// (num4) and back, along with the lower stem to y = -1 (num3), for 19 segments (38
        /// points).
        /// </summary>
        public static void iArrow3(float width, float height, float angle, out Vector2[] points, out bool[] flags)
        {
            points = new Vector2[38];
            flags = new bool[38];
            Matrix matrix = Matrix.Scaling(width / 2f, height, 0f);
            Matrix matrix2 = Matrix.RotationZ(-angle * 3.1415927f / 180f);
            float num = -(width / height / 4f);
            float num2 = -num;
            float num3 = -1f;
            float num4 = 1f;
            iAdd(points, flags, 0, -0.4f, num, 0.4f, num, true);
            iAdd(points, flags, 2, 0.4f, num, 0.4f, 0f, true);
            iAdd(points, flags, 4, 0.4f, 0f, 0.70000005f, 0f, false);
            iAdd(points, flags, 6, 0.70000005f, 0f, 1f, 0f, true);
            iAdd(points, flags, 8, 1f, 0f, 0.70000005f, 0f, false);
            iAdd(points, flags, 10, 0.70000005f, 0f, 0.4f, 0f, false);
            iAdd(points, flags, 12, 0.4f, 0f, 0.4f, num2, true);
            iAdd(points, flags, 14, 0.4f, num2, 0f, num2, true);
            iAdd(points, flags, 16, 0f, num2, 0f, num4, true);
            // The return stroke of the upper stem is flagged false, like the other retraced
            // strokes.
            iAdd(points, flags, 18, 0f, num4, 0f, num2, false);
            iAdd(points, flags, 20, 0f, num2, -0.4f, num2, true);
            iAdd(points, flags, 22, -0.4f, num2, -0.4f, 0f, true);
            iAdd(points, flags, 24, -0.4f, 0f, -0.70000005f, 0f, false);
            iAdd(points, flags, 26, -0.70000005f, 0f, -1f, 0f, true);
            iAdd(points, flags, 28, -1f, 0f, -0.70000005f, 0f, false);
            iAdd(points, flags, 30, -0.70000005f, 0f, -0.4f, 0f, false);
            iAdd(points, flags, 32, -0.4f, 0f, -0.4f, num, true);
            iAdd(points, flags, 34, -0.4f, num, 0f, num, true);
            iAdd(points, flags, 36, 0f, num, 0f, num3, true);
            for (int i = 0; i < 38; i++)
            {
                points[i] = Vector2.TransformCoordinate(points[i], matrix * matrix2);
            }
        }

        /// <summary>
        /// Combines iArrow2 and iArrow3: it has the slanted strokes from iArrow2 and the upward
        /// stem at x = 0 to y = +1 from iArrow3, for 31 segments (62 points), with the same scale
        /// and rotation.
        /// </summary>
        public static void iArrow4(float width, float height, float angle, out Vector2[] points, out bool[] flags)
        {
            points = new Vector2[62];
            flags = new bool[62];
            Matrix matrix = Matrix.Scaling(width / 2f, height, 0f);
            Matrix matrix2 = Matrix.RotationZ(-angle * 3.1415927f / 180f);
            float num = -(width / height / 4f);
            float num4 = -num;
            float num5 = 0f;
            float num2 = num - 0.15f;
            float num6 = num - 0.3f;
            float num3 = num4 + 0.15f;
            float num7 = num4 + 0.3f;
            float num8 = -1f;
            float num9 = 1f;
            iAdd(points, flags, 0, -0.4f, num, 0.4f, num, true);
            iAdd(points, flags, 2, 0.4f, num, 0.70000005f, num2, false);
            iAdd(points, flags, 4, 0.70000005f, num2, 1f, num6, true);
            iAdd(points, flags, 6, 1f, num6, 0.4f, num, false);
            iAdd(points, flags, 8, 0.4f, num, 0.4f, num5, true);
            iAdd(points, flags, 10, 0.4f, num5, 0.70000005f, num5, false);
            iAdd(points, flags, 12, 0.70000005f, num5, 1f, num5, true);
            iAdd(points, flags, 14, 1f, num5, 0.70000005f, num5, false);
            iAdd(points, flags, 16, 0.70000005f, num5, 0.4f, num5, false);
            iAdd(points, flags, 18, 0.4f, num5, 0.4f, num4, true);
            iAdd(points, flags, 20, 0.4f, num4, 0.70000005f, num3, false);
            iAdd(points, flags, 22, 0.70000005f, num3, 1f, num7, true);
            iAdd(points, flags, 24, 1f, num7, 0.4f, num4, false);
            iAdd(points, flags, 26, 0.4f, num4, 0f, num4, true);
            iAdd(points, flags, 28, 0f, num4, 0f, num9, true);
            iAdd(points, flags, 30, 0f, num9, 0f, num4, false);
            iAdd(points, flags, 32, 0f, num4, -0.4f, num4, true);
            iAdd(points, flags, 34, -0.4f, num4, -0.70000005f, num3, false);
            iAdd(points, flags, 36, -0.70000005f, num3, -1f, num7, true);
            iAdd(points, flags, 38, -1f, num7, -0.4f, num4, false);
            iAdd(points, flags, 40, -0.4f, num4, -0.4f, num5, true);
            iAdd(points, flags, 42, -0.4f, num5, -0.70000005f, num5, false);
            iAdd(points, flags, 44, -0.70000005f, num5, -1f, num5, true);
            iAdd(points, flags, 46, -1f, num5, -0.70000005f, num5, false);
            iAdd(points, flags, 48, -0.70000005f, num5, -0.4f, num5, false);
            iAdd(points, flags, 50, -0.4f, num5, -0.4f, num, true);
            iAdd(points, flags, 52, -0.4f, num, -0.70000005f, num2, false);
            iAdd(points, flags, 54, -0.70000005f, num2, -1f, num6, true);
            iAdd(points, flags, 56, -1f, num6, -0.4f, num, false);
            iAdd(points, flags, 58, -0.4f, num, 0f, num, true);
            iAdd(points, flags, 60, 0f, num, 0f, num8, true);
            for (int i = 0; i < 62; i++)
            {
                points[i] = Vector2.TransformCoordinate(points[i], matrix * matrix2);
            }
        }

        /// <summary>
        /// Builds a closed polygon on a circle of radius max(width,height)/4, with 4 +
        /// 2*floor(sqrt(2*max)) vertices. Example: max 8 gives sqrt(16) = 4, so 12 vertices at
        /// radius 2. iReorder turns the polygon into segment pairs, and one more segment is
        /// appended from radius max/4 to radius max at angle -(angle+90) degrees. Every flag is
        /// true.
        /// </summary>
        public static void iTriangle(float width, float height, float angle, out Vector2[] points, out bool[] flags)
        {
            float num = Math.Max(width, height);
            float num2 = num;
            int vectors = 4 + (2 * (int)Math.Sqrt(num2 + num));
            Vector2 point2 = new Vector2(1f, 0f);
            Matrix matrix = Matrix.Scaling(num / 4f, num2 / 4f, 0f);
            Matrix matrix2 = Matrix.Identity;
            Vector2[] vectorsA = new Vector2[vectors];
            // The rotation for step i+1 is prepared only after point i is placed, so vertex i sits
            // at angle 2πi/vectors and the first vertex is the unrotated (num/4, 0).
            for (int i = 0; i < vectors; i++)
            {
                vectorsA[i] = Vector2.TransformCoordinate(point2, matrix2 * matrix);
                matrix2 = Matrix.RotationZ(((float)(i + 1) * 2f * 3.1415927f) / (float)vectors);
            }
            var vectors1 = iReorder(vectorsA);
            // The direction segment is rotated 90 degrees more than the caller's angle. Its
            // matrices are applied rotation first, which matches scale first here because the
            // scale is uniform.
            angle += 90;
            Matrix matrix3 = Matrix.RotationZ(-angle * 3.1415927f / 180f);
            Vector2 vectorRot1 = Vector2.TransformCoordinate(point2, matrix3 * matrix);
            // Moving the source point from x 1 to x 4 puts the outer end at 4 * num/4 = num, the
            // full size.
            point2.X = 4f;
            Vector2 vectorRot2 = Vector2.TransformCoordinate(point2, matrix3 * matrix);
            vectors1.Add(vectorRot1);
            vectors1.Add(vectorRot2);
            points = vectors1.ToArray();
            // To flag that these are lines
            flags = new bool[vectors1.Count];
            for (int i = 0; i < flags.Length; i++)
                flags[i] = true;
        }
        /// <summary>
        /// Draws a closed diamond of four segments, with corners at ±0.8 on each axis in unit
        /// space.
        /// </summary>
        public static void iCross(float width, float height, float angle, out Vector2[] points, out bool[] flags)
        {
            points = new Vector2[8];
            flags = new bool[8];

            // Forcing width and height to the larger value keeps the shape square. Example: width
            // 10 and height 6 give a scale of 5, so the corners sit 4 units from the origin before
            // rotation.
            width = height = Math.Max(width, height);

            Matrix matrix = Matrix.Scaling(width / 2f, height / 2f, 0f);
            Matrix matrix2 = Matrix.RotationZ(-angle * 3.1415927f / 180f);

            iAdd(points, flags, 0, 0, -0.8f, 0.8f, 0, true);
            iAdd(points, flags, 2, 0.8f, 0, 0, 0.8f, true);
            iAdd(points, flags, 4, 0, 0.8f, -0.8f, 0, true);
            iAdd(points, flags, 6, -0.8f, 0, 0, -0.8f, true);

            for (int i = 0; i < 8; i++)
            {
                points[i] = Vector2.TransformCoordinate(points[i], matrix * matrix2);
            }
        }
        /// <summary>
        /// Uses the same square scaling as iCross. The outline is a diamond with corners at ±0.8 on
        /// the axes; from each diagonal point (±0.4,±0.4) a stroke runs out to (±1,±1) and retraces
        /// back. Each out-and-back is split into three segments: 0.4 to 0.65 flagged false, 0.65 to
        /// 1 flagged true, and 1 back to 0.4 flagged false. That makes 20 segments (40 points).
        /// </summary>
        public static void iKu(float width, float height, float angle, out Vector2[] points, out bool[] flags)
        {
            points = new Vector2[40];
            flags = new bool[40];

            width = height = Math.Max(width, height);

            Matrix matrix = Matrix.Scaling(width / 2f, height / 2f, 0f);
            Matrix matrix2 = Matrix.RotationZ(-angle * 3.1415927f / 180f);

            iAdd(points, flags, 0, 0, -0.8f, 0.4f, -0.4f, true);
            iAdd(points, flags, 2, 0.4f, -0.4f, 0.65f, -0.65f, false);
            iAdd(points, flags, 4, 0.65f, -0.65f, 1f, -1f, true);
            iAdd(points, flags, 6, 1, -1, 0.4f, -0.4f, false);
            iAdd(points, flags, 8, 0.4f, -0.4f, 0.8f, 0, true);
            iAdd(points, flags, 10, 0.8f, 0, 0.4f, 0.4f, true);
            iAdd(points, flags, 12, 0.4f, 0.4f, 0.65f, 0.65f, false);
            iAdd(points, flags, 14, 0.65f, 0.65f, 1, 1, true);
            iAdd(points, flags, 16, 1, 1, 0.4f, 0.4f, false);
            iAdd(points, flags, 18, 0.4f, 0.4f, 0, 0.8f, true);
            iAdd(points, flags, 20, 0, 0.8f, -0.4f, 0.4f, true);
            iAdd(points, flags, 22, -0.4f, 0.4f, -0.65f, 0.65f, false);
            iAdd(points, flags, 24, -0.65f, 0.65f, -1, 1, true);
            iAdd(points, flags, 26, -1, 1, -0.4f, 0.4f, false);
            iAdd(points, flags, 28, -0.4f, 0.4f, -0.8f, 0, true);
            iAdd(points, flags, 30, -0.8f, 0, -0.4f, -0.4f, true);
            iAdd(points, flags, 32, -0.4f, -0.4f, -0.65f, -0.65f, false);
            iAdd(points, flags, 34, -0.65f, -0.65f, -1, -1, true);
            iAdd(points, flags, 36, -1, -1, -0.4f, -0.4f, false);
            iAdd(points, flags, 38, -0.4f, -0.4f, 0, -0.8f, true);

            for (int i = 0; i < 40; i++)
            {
                points[i] = Vector2.TransformCoordinate(points[i], matrix * matrix2);
            }
        }
        /// <summary>
        /// Expands a closed polygon into a segment list, pairing each point with the next and
        /// wrapping the last to the first. Example: [A,B,C] becomes A,B,B,C,C,A. One point yields
        /// A,A, and an empty array yields an empty list.
        /// </summary>
        public static IList<Vector2> iReorder(Vector2[] fiveShape)
        {
            List<Vector2> list = new List<Vector2>();
            for (int i = 0; i < fiveShape.Length; i++)
            {
                list.Add(fiveShape[i]);
                int j = i + 1;
                if (j == fiveShape.Length)
                    j = 0;
                list.Add(fiveShape[j]);
            }
            return list;
        }
        #endregion

        #region Vertex generation

        /// <summary>
        /// Turns a point sequence into line vertices, all with one color. With index null the
        /// points are walked in order; otherwise index decides which points are visited and in what
        /// order. In lines mode, elements 0-1, 2-3 and so on form independent segments, and an odd
        /// trailing element is ignored. Otherwise consecutive elements form a connected strip of
        /// count-1 segments, so fewer than two elements produce no vertices.
        /// </summary>
        protected VertexPosition[] GenerateVerticesPosition(Vector3[] points, uint[] index, bool linesMode, drawLinesMode drawLinesMode, int capGrade, int color)
        {
            List<VertexPosition> vertices = null;

            float length = 0;
            int lastVerticesIndex = 0;
            bool lastAvailable = true;

            if (index == null)
            {
                var count = points.Length;
                // count*capGrade*4 is only an initial capacity for the list; it does not limit the
                // output.
                vertices = new List<VertexPosition>(count * capGrade * 4);

                // Linesmode vertex pairs
                if (linesMode)
                {
                    for (int i = 0; i < count / 2; i++)
                    {
                        var p1 = points[i * 2];
                        var p2 = points[i * 2 + 1];
                        var newVertices = getVerticesPosition(p1, p2, drawLinesMode, capGrade, color, color, ref length, ref lastVerticesIndex, ref lastAvailable);
                        vertices.AddRange(newVertices);
                        // The running state is cleared after each pair so that every independent
                        // segment starts fresh, as the first one does. Strip mode instead carries
                        // it across segments.
                        length = 0f;
                        lastVerticesIndex = 0;
                        lastAvailable = true;
                    }
                }
                // Normal mode
                else
                {
                    for (int i = 0; i < count - 1; i++)
                    {
                        var p1 = points[i];
                        var p2 = points[i + 1];
                        var newVertices = getVerticesPosition(p1, p2, drawLinesMode, capGrade, color, color, ref length, ref lastVerticesIndex, ref lastAvailable);
                        vertices.AddRange(newVertices);
                    }
                }
            }
            else
            {
                var count = index.Length;
                vertices = new List<VertexPosition>(count * capGrade * 4);

                // Linesmode vertex pairs
                if (linesMode)
                {
                    for (int i = 0; i < count / 2; i++)
                    {
                        var p1 = (points[index[i * 2]]);
                        var p2 = (points[index[i * 2 + 1]]);
                        var newVertices = getVerticesPosition(p1, p2, drawLinesMode, capGrade, color, color, ref length, ref lastVerticesIndex, ref lastAvailable);
                        vertices.AddRange(newVertices);
                        length = 0f;
                        lastVerticesIndex = 0;
                        lastAvailable = true;
                    }
                }
                // Normal mode
                else
                {
                    for (int i = 0; i < count - 1; i++)
                    {
                        var p1 = (points[index[i]]);
                        var p2 = (points[index[i + 1]]);
                        var newVertices = getVerticesPosition(p1, p2, drawLinesMode, capGrade, color, color, ref length, ref lastVerticesIndex, ref lastAvailable);
                        vertices.AddRange(newVertices);
                    }
                }
            }

            return vertices.ToArray();
        }

        /// <summary>
        /// Same traversal as the single-color overload, but each segment end takes its own color.
        /// The color array is indexed by position in the walked sequence, not through index: when
        /// index is given, color[i] goes with points[index[i]]. So color needs at least as many
        /// entries as the sequence being walked.
        /// </summary>
        protected VertexPosition[] GenerateVerticesPosition(Vector3[] points, uint[] index, bool linesMode, drawLinesMode drawLinesMode, int capGrade, int[] color)
        {
            List<VertexPosition> vertices = null;

            float length = 0;
            int lastVerticesIndex = 0;
            bool lastAvailable = true;

            if (index == null)
            {
                var count = points.Length;
                vertices = new List<VertexPosition>(count * capGrade * 4);

                // Linesmode vertex pairs
                if (linesMode)
                {
                    for (int i = 0; i < count / 2; i++)
                    {
                        var p1 = points[i * 2];
                        var p2 = points[i * 2 + 1];
                        var newVertices = getVerticesPosition(p1, p2, drawLinesMode, capGrade, color[i * 2], color[i * 2 + 1], ref length, ref lastVerticesIndex, ref lastAvailable);
                        vertices.AddRange(newVertices);
                        length = 0f;
                        lastVerticesIndex = 0;
                        lastAvailable = true;
                    }
                }
                // Normal mode
                else
                {
                    for (int i = 0; i < count - 1; i++)
                    {
                        var p1 = points[i];
                        var p2 = points[i + 1];
                        var newVertices = getVerticesPosition(p1, p2, drawLinesMode, capGrade, color[i], color[i + 1], ref length, ref lastVerticesIndex, ref lastAvailable);
                        vertices.AddRange(newVertices);
                    }
                }
            }
            else
            {
                var count = index.Length;
                vertices = new List<VertexPosition>(count * capGrade * 4);

                // Linesmode vertex pairs
                if (linesMode)
                {
                    for (int i = 0; i < count / 2; i++)
                    {
                        var p1 = (points[index[i * 2]]);
                        var p2 = (points[index[i * 2 + 1]]);
                        var newVertices = getVerticesPosition(p1, p2, drawLinesMode, capGrade, color[i * 2], color[i * 2 + 1], ref length, ref lastVerticesIndex, ref lastAvailable);
                        vertices.AddRange(newVertices);
                        length = 0f;
                        lastVerticesIndex = 0;
                        lastAvailable = true;
                    }
                }
                // Normal mode
                else
                {
                    for (int i = 0; i < count - 1; i++)
                    {
                        var p1 = (points[index[i]]);
                        var p2 = (points[index[i + 1]]);
                        var newVertices = getVerticesPosition(p1, p2, drawLinesMode, capGrade, color[i], color[i + 1], ref length, ref lastVerticesIndex, ref lastAvailable);
                        vertices.AddRange(newVertices);
                    }
                }
            }

            return vertices.ToArray();
        }

        /// <summary>
        /// Unpacks 0xAARRGGBB, blue in the low byte and alpha in the high byte, into 0–1 floats.
        /// Example: 0x80FF0000 gives R 1, G 0, B 0 and A 128/255, about 0.502. Each shift is masked
        /// with 0xff, so the sign bit set by a high alpha does not leak into the channel.
        /// </summary>
        protected static RawColor4 FromArgb(int color)
        {
            return new RawColor4(){
                                 B =  (color & 0xff) / 255f,
                                 G = ((color >> 0x8) & 0xff) / 255f,
                                 R = ((color >> 0x10) & 0xff) / 255f,
                                 A = ((color >> 24) & 0xff) / 255f
                                 };
        }

        /// <summary>
        /// Packs in the same 0xAARRGGBB layout. Each channel is scaled by 255 and truncated toward
        /// zero, then masked to 8 bits, so values outside 0–1 wrap. Example: 1.2 gives 306, and 306
        /// &amp; 0xff is 50.
        /// </summary>
        internal static int ToArgb(RawColor4 color)
        {
            return ((0 |
                  ((((int)(color.B * 255)) & 0xff))) |
                  ((((int)(color.G * 255)) & 0xff) << 8) |
                  ((((int)(color.R * 255)) & 0xff) << 16) |
                  ((((int)(color.A * 255)) & 0xff) << 24));
        }

        /// <summary>
        /// Interpolates each channel separately in float space and repacks, with c 0 giving a and c
        /// 1 giving b. Example: a 0xFF000000, b 0xFFFFFFFF, c 0.5 gives 0.5 per color channel,
        /// which truncates to 127, so the result is 0xFF7F7F7F. A c outside 0–1 extrapolates, and
        /// any channel that leaves 0–1 then wraps in ToArgb.
        /// </summary>
        protected int ColorLerp(int a, int b, float c)
        {
            RawColor4 color1 = FromArgb(a);
            RawColor4 color2 = FromArgb(b);
            RawColor4 colorX;
            colorX.R = color1.R + (color2.R - color1.R) * c;
            colorX.G = color1.G + (color2.G - color1.G) * c;
            colorX.B = color1.B + (color2.B - color1.B) * c;
            colorX.A = color1.A + (color2.A - color1.A) * c;
            return ToArgb(colorX);
        }

        /// <summary>
        /// Linear interpolation that is not clamped. Example: a 10, b 20, c 0.25 gives 12.5, and c
        /// 2 gives 30.
        /// </summary>
        protected float ValueLerp(float a, float b, float c)
        {
            return a + (b - a) * c;
        }

        #endregion

    }
}
