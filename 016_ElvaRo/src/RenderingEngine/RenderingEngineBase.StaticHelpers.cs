/*
 * Stateless static helpers shared by the rendering engine: a ray–triangle hit test, rounding,
 * down-sampling with blur for bitmaps, 2D segment intersection and interpolation, angle
 * conversion, flat per-face normals, color conversion, and builders of cursor glyph outlines. None
 * of the methods touch instance state, so they can be called in any order and from any instance.
 * The cursor builders all fill two parallel arrays through SetCoordinatesAndVisibility, one
 * segment per pair of points with a visibility flag per point. Each builder first lays the shape
 * out in a unit space and then scales and rotates every point with one matrix.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.Mathematics.Interop;
using RectangleF=System.Drawing.RectangleF;

namespace ElvaRo.RenderingEngine
{
    /// <summary>
    /// Rendering engine for LightningChart.
    /// </summary>
    /// <exclude />
    internal abstract partial class RenderingEngineBase : IRenderingEngine
    {
        /// <summary>
        /// Checks if ray intersects a triangle.
        /// </summary>
        /// <param name="ray">Ray to inspect.</param>
        /// <param name="vertex0">First vertex of the target triangle.</param>
        /// <param name="vertex1">Second vertex of the target triangle.</param>
        /// <param name="vertex2">Third vertex of the target triangle.</param>
        /// <param name="distance">The distance from the ray origin to the triangle, if an intersection occurs.</param>
        /// <param name="determinantAndUV">Contains the determinant and the triangle's u and v barycentric coordinates.</param>
        /// <returns> True if ray intersects triangle.</returns>
        public static bool RayIntersectsTriangle(ref Ray ray, ref Vector3 vertex0, ref Vector3 vertex1, ref Vector3 vertex2, out float distance, out Vector3 determinantAndUV)
        {
            // Zeroed first so every early false return leaves it at (0,0,0); only a hit fills it
            // with the determinant and the u and v barycentric coordinates.
            determinantAndUV = new Vector3();
            // Find vectors for two edges sharing V1
            Vector3 edge1;
            // Edges from vertex0 span the triangle's plane; together with the ray direction they
            // set up the Möller–Trumbore system that is solved by Cramer's rule below.
            edge1.X = vertex1.X - vertex0.X;
            edge1.Y = vertex1.Y - vertex0.Y;
            edge1.Z = vertex1.Z - vertex0.Z;

            Vector3 edge2;
            edge2.X = vertex2.X - vertex0.X;
            edge2.Y = vertex2.Y - vertex0.Y;
            edge2.Z = vertex2.Z - vertex0.Z;

            // Begin calculating determinant - also used to calculate U parameter
            Vector3 normRayDirection = ray.Direction;
            // The direction is normalized on a local copy, so the ray passed by ref keeps its own
            // direction and the returned distance is in the same units as the vertex coordinates
            // rather than in multiples of the original direction length.
            normRayDirection.Normalize();

            Vector3 directionCrossEdge2;
            directionCrossEdge2.X = normRayDirection.Y * edge2.Z - normRayDirection.Z * edge2.Y;
            directionCrossEdge2.Y = normRayDirection.Z * edge2.X - normRayDirection.X * edge2.Z;
            directionCrossEdge2.Z = normRayDirection.X * edge2.Y - normRayDirection.Y * edge2.X;

            float determinant;
            const float epsilon = 0.000001f;

            // The determinant is the scalar triple product of edge1, direction and edge2; its sign
            // follows the winding and both signs are accepted, so triangles are hit from either
            // side. Only a magnitude under 1e-6, a ray parallel to the plane, is rejected.
            determinant = edge1.X * directionCrossEdge2.X + edge1.Y * directionCrossEdge2.Y + edge1.Z * directionCrossEdge2.Z;
            // If the determinant is near zero, ray lies in plane of triangle
            if (determinant > -epsilon && determinant < epsilon)
            {
                distance = 0.0f;
                return false;
            }

            // One division here lets u, v and the distance be scaled by multiplication afterwards.
            float inverseDeterminant = 1.0f / determinant;

            // Calculate distance from vertex0 to ray origin
            Vector3 fromRayPositionToVertex0;
            fromRayPositionToVertex0.X = ray.Position.X - vertex0.X;
            fromRayPositionToVertex0.Y = ray.Position.Y - vertex0.Y;
            fromRayPositionToVertex0.Z = ray.Position.Z - vertex0.Z;

            // Calculate U parameter and test bound
            float uParameter = fromRayPositionToVertex0.X * directionCrossEdge2.X + fromRayPositionToVertex0.Y * directionCrossEdge2.Y + fromRayPositionToVertex0.Z * directionCrossEdge2.Z;
            uParameter *= inverseDeterminant;

            //	The intersection lies outside of the triangle
            if (uParameter < 0.0f || uParameter > 1.0f)
            {
                distance = 0.0f;
                return false;
            }

            Vector3 parameterCrossEdge1;
            parameterCrossEdge1.X = fromRayPositionToVertex0.Y * edge1.Z - fromRayPositionToVertex0.Z * edge1.Y;
            parameterCrossEdge1.Y = fromRayPositionToVertex0.Z * edge1.X - fromRayPositionToVertex0.X * edge1.Z;
            parameterCrossEdge1.Z = fromRayPositionToVertex0.X * edge1.Y - fromRayPositionToVertex0.Y * edge1.X;

            // Calculate V parameter and test bound
            float vParameter = normRayDirection.X * parameterCrossEdge1.X + normRayDirection.Y * parameterCrossEdge1.Y + normRayDirection.Z * parameterCrossEdge1.Z;
            // u and v are the barycentric weights of vertex1 and vertex2; the point is inside only
            // when u ≥ 0, v ≥ 0 and u + v ≤ 1, so points on edges and corners count as hits.
            vParameter *= inverseDeterminant;

            //	The intersection lies outside of the triangle
            if (vParameter < 0.0f || (uParameter + vParameter) > 1.0f)
            {
                distance = 0.0f;
                return false;
            }

            // Calculate distance, ray intersection occurs beyond this point.
            float wParameter = (edge2.X * parameterCrossEdge1.X + edge2.Y * parameterCrossEdge1.Y + edge2.Z * parameterCrossEdge1.Z) * inverseDeterminant;

            // Calculate distance, ray intersection occurs beyond this point.
            if (wParameter < 0.0f)
            {
                // Reached when the triangle lies behind the ray origin; a distance of exactly
                // zero, an origin lying on the triangle, still counts as a hit.
                distance = 0.0f;
                return false;
            }

            // The hit point can be rebuilt as ray.Position plus distance times the normalized
            // direction, or as (1-u-v)·vertex0 + u·vertex1 + v·vertex2.
            determinantAndUV = new Vector3(determinant, uParameter, vParameter);
            distance = wParameter;
            return true;
        }

        /// <summary>
        /// Convert float value to nearest integer. The fast way.
        /// </summary>
        [Description("Convert float value to nearest integer. The fast way.")]
        public static int RoundToInt(float x)
        {
            // Values beyond the int range are clamped first, because casting an out-of-range float
            // to int in an unchecked context gives an unspecified value instead of saturating.
            if (x > Int32.MaxValue)
                return Int32.MaxValue;
            if (x < Int32.MinValue)
                return Int32.MinValue;

            // Halves round away from zero: 2.5 gives (int)3.0 = 3 and -2.5 gives (int)-3.0 = -3,
            // while 2.4 gives 2. The cast truncates toward zero, so the ±0.5 shift turns it into
            // rounding; the addition is done in double.
            return (x >= 0.0f) ? (int)(x + 0.5) : (int)(x - 0.5);
        }

        /// <summary>
        /// Anti-alias bitmap data by down-sampling and blurring it.
        /// </summary>
        /// <param name="bitmapIn">Input bitmap</param>
        /// <param name="options">Anti aliasing options</param>
        /// <returns> Anti aliasing BitmapData</returns>
        public static unsafe IBitmapData AntiAliasBitmapData(IBitmapData bitmapIn, BitmapAntialiasOptions options)
        {
            // A null bitmap gives null, but null options return the input itself, so passing no
            // options skips antialiasing.
            if (bitmapIn == null) return null;
            if (options == null) return bitmapIn;

            int pixelWeight = options.ActualPixelWeight;
            int resolutionDivider = options.ResolutionDivider;
            int blurRagdius = options.BlurRadius;

            int a = 0, r = 0, g = 0, b = 0;
            int divider = 0;

            // A divider of zero or below, a bitmap with zero width or height, or a non-positive
            // center weight all give null rather than a bitmap.
            if (resolutionDivider <= 0) return null;

            var size = bitmapIn.GetSize();
            int width = (int)size.Width;
            int height = (int)size.Height;
            if (width == 0 || height == 0) return null;
            if (pixelWeight <= 0) return null;
            int newPixelWeight, newPixelWeightDivider;


            int newX = 0, newY = 0, canvasX = 0, canvasY = 0;

            // Output size is integer division of the source size: a 10×7 source with divider 3
            // gives a 3×2 canvas.
            int bitmapHeightNew = height / resolutionDivider;
            int bitmapWidthNew = width / resolutionDivider;

            // The source is read as 4 bytes per pixel in B, G, R, A order with rows stride bytes
            // apart, while the canvas rows are packed exactly bitmapWidthNew * 4 bytes long.
            byte[] srcBuffer = bitmapIn.GetData(false);
            byte[] canvasBuffer = new byte[bitmapWidthNew * 4 * bitmapHeightNew];

            canvasY = 0;

            int canvasBitmapWidth = bitmapWidthNew * 4;

            try
            {
                // Taking &buffer[0] of a zero-length array throws; when the output would be less
                // than one pixel wide or high, that exception is caught below and null is
                // returned.
                fixed (byte* srcPtr = &srcBuffer[0])
                fixed (byte* canvaPtr = &canvasBuffer[0])
                {
                    int stride = bitmapIn.GetStride();
                    int canvasFixedAddr, srcFixedAddr;
                    int canvasTotalBufferLength = canvasBitmapWidth * bitmapHeightNew;
                    int srcTotalBufferLength = width * height * 4;

                    // Every source pixel is visited, but only those whose X and Y are both
                    // multiples of resolutionDivider produce an output pixel; canvasX and canvasY
                    // count the sampled columns and rows.
                    for (newY = 0; newY < height; newY++)
                    {
                        canvasX = 0;
                        for (newX = 0; newX < width; newX++)
                        {
                            a = 0; r = 0; g = 0; b = 0; divider = 0;


                            //doing this only for relevant pixels, canvasPixel pixels
                            if (newX % resolutionDivider == 0 && newY % resolutionDivider == 0)
                            {
                                // Box blur over a (2 * BlurRadius + 1) square window clipped to
                                // the bitmap: neighbors weigh 1 and the center weighs pixelWeight.
                                // With radius 1 and weight 4 an interior pixel averages 8
                                // neighbors plus 4 × itself, divider 12; at a corner only 3
                                // neighbors fall inside, divider 7.
                                for (int Y = newY - blurRagdius; Y <= newY + blurRagdius; Y++)
                                {
                                    for (int X = newX - blurRagdius; X <= newX + blurRagdius; X++)
                                    {
                                        if (X >= 0 && X <= width - 1 && Y >= 0 && Y <= height - 1)
                                        {
                                            newPixelWeight = 1;
                                            newPixelWeightDivider = 1;

                                            if (X == newX && Y == newY)
                                            {
                                                newPixelWeight = pixelWeight;
                                            }

                                            b += newPixelWeight * srcPtr[Y * stride + X * 4 + 0];
                                            g += newPixelWeight * srcPtr[Y * stride + X * 4 + 1];
                                            r += newPixelWeight * srcPtr[Y * stride + X * 4 + 2];
                                            a += newPixelWeight * srcPtr[Y * stride + X * 4 + 3];
                                            divider += newPixelWeightDivider * newPixelWeight;
                                        }
                                    }
                                }
                                // divider stays zero only if no window pixel lies inside the
                                // bitmap; then the center pixel's four bytes are copied as one
                                // int, provided both offsets are in range.
                                if (divider == 0)
                                {
                                    canvasFixedAddr = canvasY * canvasBitmapWidth + canvasX * 4;
                                    srcFixedAddr = newY * stride + newX * 4;
                                    if (canvasFixedAddr < canvasTotalBufferLength - 4 && srcFixedAddr < srcTotalBufferLength)
                                        *(int*)(canvaPtr + canvasFixedAddr) = *(int*)(srcPtr + srcFixedAddr);
                                }
                                else
                                {
                                    canvasFixedAddr = canvasY * canvasBitmapWidth + canvasX * 4;
                                    try
                                    {
                                        // canvasX and canvasY can run past the canvas: with width
                                        // 10 and divider 3, columns 0, 3, 6 and 9 are sampled but
                                        // the canvas holds 3 columns, so this check drops the
                                        // fourth.
                                        if (canvasFixedAddr < canvasTotalBufferLength - 3 && canvasY < bitmapHeightNew && canvasX < bitmapWidthNew)
                                        {
                                            // Integer division truncates the weighted average;
                                            // each channel sum is at most 255 × divider, so the
                                            // quotient fits in a byte.
                                            canvaPtr[canvasFixedAddr + 0] = (byte)(b / divider);
                                            canvaPtr[canvasFixedAddr + 1] = (byte)(g / divider);
                                            canvaPtr[canvasFixedAddr + 2] = (byte)(r / divider);
                                            canvaPtr[canvasFixedAddr + 3] = (byte)(a / divider);
                                        }
                                    }
                                    catch (System.Exception)
                                    {
                                    }
                                }
                                // canvasX advances once per sampled column, after that column's
                                // pixel has been written.
                                if (newX % resolutionDivider == 0)
                                {
                                    canvasX += 1;
                                }
                            }
                        }
                        // canvasY advances after each sampled row, so the next sampled row writes
                        // into the next canvas row.
                        if (newY % resolutionDivider == 0)
                        {
                            canvasY += 1;
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // Any failure in the loop, including the pinning failure above, yields null
                // instead of a partly filled bitmap.
                var z = e.Message;
                return null;
            }

            // The result wraps the newly allocated canvas with a stride equal to its packed row
            // length.
            return new BitmapDataBase(canvasBuffer, new SizeFloat(bitmapWidthNew, bitmapHeightNew), canvasBitmapWidth);
        }

        #region Intersection test methods

        /// <summary>
        /// Tests the closed segments a1–a2 and b1–b2 through their parametric forms; ua and ub are
        /// the fractions along each segment at which the two infinite lines meet.
        /// </summary>
        public static bool LineIntersection(PointFloat a1, PointFloat a2, PointFloat b1, PointFloat b2, out PointFloat intersection)
        {
            intersection = new PointFloat();

            float denominator = ((b2.Y - b1.Y) * (a2.X - a1.X) - (b2.X - b1.X) * (a2.Y - a1.Y));
            // A zero denominator means parallel or collinear lines; both return false, even when
            // collinear segments overlap.
            if (denominator == 0)
            {
                return false;
            }

            float ua = ((b2.X - b1.X) * (a1.Y - b1.Y) - (b2.Y - b1.Y) * (a1.X - b1.X)) / denominator;
            float ub = ((a2.X - a1.X) * (a1.Y - b1.Y) - (a2.Y - a1.Y) * (a1.X - b1.X)) / denominator;

            // Example: a from (0,0) to (2,2) and b from (0,2) to (2,0) give denominator -8 and ua
            // = ub = 0.5, so the intersection is (1,1). Bounds are inclusive, so touching
            // endpoints count.
            if (0 <= ua && ua <= 1 && 0 <= ub && ub <= 1)
            {
                intersection = new PointFloat(a1.X + ua * (a2.X - a1.X), a1.Y + ua * (a2.Y - a1.Y));
                return true;
            }

            return false;
        }

        public static bool SolvePointBetweenPoints(PointFloat point1, PointFloat point2, float distanceFromP1, out PointFloat result)
        {
            result = new PointFloat();

            // The point is found by weighting point1 and point2 by the remaining and covered
            // distance; (0,0), (10,0) and 3 give dTotal 10, dSub 7 and result (3,0).
            float dTotal = (float)Math.Sqrt((point1.X - point2.X) * (point1.X - point2.X) + (point1.Y - point2.Y) * (point1.Y - point2.Y));
            // Coincident points give no direction, so false is returned with result left at the
            // default point.
            if (dTotal == 0)
            {
                return false;
            }
            // The distance is not clamped: values above dTotal extrapolate past point2 and
            // negative values go back beyond point1.
            float dSub = dTotal - distanceFromP1;
            result.X = (dSub * point1.X + distanceFromP1 * point2.X) / dTotal;
            result.Y = (dSub * point1.Y + distanceFromP1 * point2.Y) / dTotal;

            return true;
        }

        #endregion

        /// <summary>
        /// This method calculates radians as a degrees for angle values.
        /// </summary>
        /// <exclude />
        public static double RadiansAsDegrees(double value)
        {
            // For example π/2 gives 90 and π gives 180; the result is not wrapped into any range.
            return 180 * value / Math.PI;
        }

        /// <summary>
        /// This method calculates the angle between 2 vectors
        /// </summary>
        /// <exclude />
        public static double CalcAngleBetweenVectors(Vector3 v1, Vector3 v2)
        {
            // The result is in radians, from 0 to π. The cosine is clamped to [-1, 1] against
            // rounding; a zero-length vector gives NaN, which returns 0.
            var angle = Math.Acos(Math.Max(-1.0, Math.Min(1.0, (double)(Vector3.Dot(v1, v2) / (v1.Length() * v2.Length())))));

            if (double.IsNaN(angle))
                return 0; //division by 0

            return angle;
        }

        /// <summary>
        /// Calculate normal vectors for non-indexed triangles with hard section edges. 
        /// Note that vertices are provided in a constant order and the vertices' memory locations must be re-ordered after calling this method!
        /// </summary>
        /// <param name="vertices">3D filled surface vertices array.</param>
        /// <param name="oppositeDirection">Computes normal vectors to the opposite direction.</param>
        /// <param name="triangleList">If primitive type is triangle list. Otherwise it is assumed that primitive type is triangle strip.</param>
        /// <exclude />
        public static void CalculateNormalsForNonIndexedTrianglesForPointFloat3D(PointFloat3DNormal[] vertices, bool oppositeDirection, bool triangleList)
        {
            int vertexCount = vertices.Length;
            Vector3 p1, p2, p3, normal;
            float length;

            float dirMult = oppositeDirection ? -1.0f : 1.0f;
            Vector3 v1, v2;

            // In a triangle list every 3 vertices form a separate triangle; otherwise groups of 4
            // are read, the normal comes from the first three and is copied to the fourth. The
            // vertex count must be a multiple of the step, or indexing past the end throws.
            int step = 0;
            if (triangleList)
            {
                step = 3;
            }
            else
            {
                step = 4;
            }

            for (int i = 0; i < vertexCount; i += step)
            {
                //Vertices 1-3 of triangle 1
                p1.X = vertices[i].X;
                p1.Y = vertices[i].Y;
                p1.Z = vertices[i].Z;

                p2.X = vertices[i + 1].X;
                p2.Y = vertices[i + 1].Y;
                p2.Z = vertices[i + 1].Z;

                p3.X = vertices[i + 2].X;
                p3.Y = vertices[i + 2].Y;
                p3.Z = vertices[i + 2].Z;

                // Edges from p1 to p2 and from p1 to p3; their cross product is perpendicular to
                // the face, with a direction set by the vertex winding.
                v1.X = p2.X - p1.X;
                v1.Y = p2.Y - p1.Y;
                v1.Z = p2.Z - p1.Z;

                v2.X = p3.X - p1.X;
                v2.Y = p3.Y - p1.Y;
                v2.Z = p3.Z - p1.Z;

                //Normal calculation
                normal.X = v1.Y * v2.Z - v1.Z * v2.Y;
                normal.Y = v1.Z * v2.X - v1.X * v2.Z;
                normal.Z = v1.X * v2.Y - v1.Y * v2.X;

                //Normalize
                length = (float)Math.Sqrt(normal.X * normal.X + normal.Y * normal.Y + normal.Z * normal.Z);
                // The scale factor is -dirMult / length, so by default the normal points opposite
                // to v1 × v2, and oppositeDirection gives the cross product's own direction. A
                // degenerate triangle keeps the zero vector.
                if (length != 0)
                {
                    float invLength = -dirMult / length;
                    normal.X *= invLength;
                    normal.Y *= invLength;
                    normal.Z *= invLength;
                }

                // Every vertex of the face gets the same normal, so shading is flat across each
                // face and no normals are shared between faces.
                vertices[i + 2].NX = vertices[i + 1].NX = vertices[i].NX = normal.X;
                vertices[i + 2].NY = vertices[i + 1].NY = vertices[i].NY = normal.Y;
                vertices[i + 2].NZ = vertices[i + 1].NZ = vertices[i].NZ = normal.Z;

                if (!triangleList)
                {
                    vertices[i + 3].NX = normal.X;
                    vertices[i + 3].NY = normal.Y;
                    vertices[i + 3].NZ = normal.Z;
                }
            }
        }

        /// <summary>
        /// Create a new RawColor4 structure from a ChartingColor.
        /// </summary>
        /// <exclude />
        /// <returns>RawColor4 structure.</returns>
        public static RawColor4 RawColor4FromColor(ColorRD color)
        {
            // Channels map from 0–255 to 0–1, e.g. 255 becomes 1.0 and 128 about 0.502; the order
            // of assignment has no effect.
            return new RawColor4
            {
                A = color.A / 255f,
                B = color.B / 255f,
                G = color.G / 255f,
                R = color.R / 255f
            };
        }


        #region Cursors

        /// <exclude />
        public static void SetCoordinatesAndVisibility(Vector2[] aSectorVectors, bool[] isVisible, int index, float x1, float y1, float x2, float y2, bool visible)
        {
            // Writes one segment as two consecutive points at index and index + 1, both with the
            // same flag; callers pass even indexes so segments never overlap, and both arrays must
            // hold at least index + 2 entries.
            aSectorVectors[index].X = x1;
            aSectorVectors[index].Y = y1;
            isVisible[index] = visible;


            aSectorVectors[index + 1].X = x2;
            aSectorVectors[index + 1].Y = y2;
            isVisible[index + 1] = visible;
        }

        /// <exclude />
        public static void CreateBasicCursorCommon(float width, float height, float angle, out Vector2[] aSectorVectors, out bool[] isVisible)
        {
            // The shape is laid out in a unit space where X spans -1 to 1, then M scales X by
            // width/2 and Y by height and flattens Z, and Rz rotates about the origin; angle is in
            // degrees and is negated before conversion to radians.
            aSectorVectors = new Vector2[32];
            isVisible = new bool[32];
            Matrix M = Matrix.Scaling(width / 2, height, 0);
            Matrix Rz = Matrix.RotationZ(-angle * (float)Math.PI / 180);

            // y1 makes the box height follow width: once M multiplies Y by height, y1 becomes
            // -width/4. With width 20 and height 10, y1 = -0.5 gives ±5 units, while the box X
            // edges at ±0.4 become ±4.
            float y1 = -(width / height / 4);
            float y2 = -y1;

            // Sixteen segments, 32 points: a rectangle, side ticks from ±0.7 to ±1 on the
            // centerline, and a stem from the center of the y1 edge out to Y = -1. Segments
            // flagged false link these pieces into one chain but are marked not visible.
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 0, -0.4f, y1, 0.4f, y1, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 2, 0.4f, y1, 0.4f, 0, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 4, 0.4f, 0, 0.70000005f, 0, false);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 6, 0.70000005f, 0, 1, 0, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 8, 1, 0, 0.70000005f, 0, false);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 10, 0.70000005f, 0, 0.4f, 0, false);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 12, 0.4f, 0, 0.4f, y2, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 14, 0.4f, y2, -0.4f, y2, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 16, -0.4f, y2, -0.4f, 0, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 18, -0.4f, 0, -0.70000005f, 0, false);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 20, -0.70000005f, 0, -1, 0, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 22, -1, 0, -0.70000005f, 0, false);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 24, -0.70000005f, 0, -0.4f, 0, false);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 26, -0.4f, 0, -0.4f, y1, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 28, -0.4f, y1, 0, y1, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 30, 0, y1, 0, -1, true);

            for (int i = 0; i < 32; i++)
            {
                // M * Rz applies the scaling before the rotation, so the shape is stretched along
                // its own axes and then turned as a whole.
                aSectorVectors[i] = Vector2.TransformCoordinate(aSectorVectors[i], M * Rz);
            }
        }

        /// <exclude />
        public static void CreateBasicActiveCursorCommon(float width, float height, float angle, out Vector2[] aSectorVectors, out bool[] isVisible)
        {

            Matrix M = Matrix.Scaling(width / 2f, height, 0);
            Matrix Rz = Matrix.RotationZ(-angle * (float)Math.PI / 180f);

            // The active variant keeps the rectangle, ticks and stem and adds a diagonal stroke
            // out from each of the four corners: 28 segments, 56 points.
            aSectorVectors = new Vector2[56];
            isVisible = new bool[56];

            float y1 = -(width / height / 4);
            float y2 = -y1;
            float y5 = 0;
            // ya, yb and yc, yd place the diagonal strokes 0.15 and 0.3 unit-Y beyond the y1 and
            // y2 edges; since Y is scaled by height, the final offsets are 0.15 × height and 0.3 ×
            // height.
            float ya = y1 - 0.15f;
            float yb = y1 - 0.3f;
            float yc = y2 + 0.15f;
            float yd = y2 + 0.3f;

            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 0, -0.4f, y1, 0.4f, y1, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 2, 0.4f, y1, 0.70000005f, ya, false);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 4, 0.70000005f, ya, 1f, yb, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 6, 1f, yb, 0.4f, y1, false);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 8, 0.4f, y1, 0.4f, y5, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 10, 0.4f, y5, 0.70000005f, y5, false);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 12, 0.70000005f, y5, 1f, y5, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 14, 1f, y5, 0.70000005f, y5, false);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 16, 0.70000005f, y5, 0.4f, y5, false);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 18, 0.4f, y5, 0.4f, y2, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 20, 0.4f, y2, 0.70000005f, yc, false);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 22, 0.70000005f, yc, 1f, yd, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 24, 1f, yd, 0.4f, y2, false);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 26, 0.4f, y2, -0.4f, y2, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 28, -0.4f, y2, -0.70000005f, yc, false);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 30, -0.70000005f, yc, -1f, yd, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 32, -1f, yd, -0.4f, y2, false);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 34, -0.4f, y2, -0.4f, y5, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 36, -0.4f, y5, -0.70000005f, y5, false);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 38, -0.70000005f, y5, -1f, y5, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 40, -1f, y5, -0.70000005f, y5, false);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 42, -0.70000005f, y5, -0.4f, y5, false);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 44, -0.4f, y5, -0.4f, y1, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 46, -0.4f, y1, -0.70000005f, ya, false);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 48, -0.70000005f, ya, -1f, yb, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 50, -1f, yb, -0.4f, y1, false);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 52, -0.4f, y1, 0, y1, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 54, 0, y1, 0, -1, true);

            for (int i = 0; i < 56; i++)
            {
                aSectorVectors[i] = Vector2.TransformCoordinate(aSectorVectors[i], M * Rz);
            }

        }


        /// <exclude />
        public static void CreateTailedCursorCommon(float width, float height, float angle, out Vector2[] aSectorVectors, out bool[] isVisible)
        {
            // Like the basic cursor, but the y2 edge is split at X 0 and a second stem runs from
            // its center to Y = +1 (y6), with a hidden segment returning along it: 19 segments, 38
            // points.
            aSectorVectors = new Vector2[38];
            isVisible = new bool[38];
            Matrix M = Matrix.Scaling(width / 2, height, 0);
            Matrix Rz = Matrix.RotationZ(-angle * (float)Math.PI / 180);

            float y1 = -(width / height / 4);
            float y2 = -y1;
            float y5 = -1;
            float y6 = 1;

            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 0, -0.4f, y1, 0.4f, y1, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 2, 0.4f, y1, 0.4f, 0, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 4, 0.4f, 0, 0.70000005f, 0, false);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 6, 0.70000005f, 0, 1, 0, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 8, 1, 0, 0.70000005f, 0, false);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 10, 0.70000005f, 0, 0.4f, 0, false);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 12, 0.4f, 0, 0.4f, y2, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 14, 0.4f, y2, 0, y2, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 16, 0, y2, 0, y6, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 18, 0, y6, 0, y2, false);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 20, 0, y2, -0.4f, y2, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 22, -0.4f, y2, -0.4f, 0, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 24, -0.4f, 0, -0.70000005f, 0, false);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 26, -0.70000005f, 0, -1, 0, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 28, -1, 0, -0.70000005f, 0, false);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 30, -0.70000005f, 0, -0.4f, 0, false);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 32, -0.4f, 0, -0.4f, y1, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 34, -0.4f, y1, 0, y1, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 36, 0, y1, 0, y5, true);

            for (int i = 0; i < 38; i++)
            {
                aSectorVectors[i] = Vector2.TransformCoordinate(aSectorVectors[i], M * Rz);
            }
        }

        /// <exclude />
        public static void CreateTailedActiveCursorCommon(float width, float height, float angle, out Vector2[] aSectorVectors, out bool[] isVisible)
        {

            Matrix M = Matrix.Scaling(width / 2, height, 0);
            Matrix Rz = Matrix.RotationZ(-angle * (float)Math.PI / 180);

            // Combines the active cursor's diagonal corner strokes with the tailed cursor's two
            // stems: 31 segments, 62 points.
            aSectorVectors = new Vector2[62];
            isVisible = new bool[62];

            float y1 = -(width / height / 4);
            float y2 = -y1;
            float y3 = 0;
            float ya = y1 - 0.15f;
            float yb = y1 - 0.3f;
            float yc = y2 + 0.15f;
            float yd = y2 + 0.3f;
            float y5 = -1;
            float y6 = 1;

            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 0, -0.4f, y1, 0.4f, y1, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 2, 0.4f, y1, 0.70000005f, ya, false);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 4, 0.70000005f, ya, 1f, yb, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 6, 1f, yb, 0.4f, y1, false);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 8, 0.4f, y1, 0.4f, y3, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 10, 0.4f, y3, 0.70000005f, y3, false);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 12, 0.70000005f, y3, 1f, y3, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 14, 1f, y3, 0.70000005f, y3, false);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 16, 0.70000005f, y3, 0.4f, y3, false);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 18, 0.4f, y3, 0.4f, y2, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 20, 0.4f, y2, 0.70000005f, yc, false);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 22, 0.70000005f, yc, 1f, yd, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 24, 1f, yd, 0.4f, y2, false);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 26, 0.4f, y2, 0, y2, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 28, 0, y2, 0, y6, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 30, 0, y6, 0, y2, false);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 32, 0, y2, -0.4f, y2, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 34, -0.4f, y2, -0.70000005f, yc, false);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 36, -0.70000005f, yc, -1f, yd, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 38, -1f, yd, -0.4f, y2, false);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 40, -0.4f, y2, -0.4f, y3, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 42, -0.4f, y3, -0.70000005f, y3, false);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 44, -0.70000005f, y3, -1f, y3, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 46, -1f, y3, -0.70000005f, y3, false);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 48, -0.70000005f, y3, -0.4f, y3, false);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 50, -0.4f, y3, -0.4f, y1, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 52, -0.4f, y1, -0.70000005f, ya, false);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 54, -0.70000005f, ya, -1f, yb, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 56, -1f, yb, -0.4f, y1, false);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 58, -0.4f, y1, 0, y1, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 60, 0, y1, 0, y5, true);

            for (int i = 0; i < 62; i++)
            {
                aSectorVectors[i] = Vector2.TransformCoordinate(aSectorVectors[i], M * Rz);
            }
        }

        /// <exclude />
        public static void CreateHarmonicCursorCommon(float width, float height, float angle, out Vector2[] lineSectors, out bool[] isVisible)
        {
            // The larger side is used for both axes so the ring stays circular; the ring's point
            // count N grows with the square root of the size, e.g. width 8 and height 2 give
            // relWidth 8 and N = 4 + 2 × (int)√16 = 12.
            float relWidth = Math.Max(width, height);
            float relHeight = relWidth;
            int N = 4 + 2 * (int)Math.Sqrt(relHeight + relWidth);

            Vector2 baseVector = new Vector2(1, 0);
            Matrix M = Matrix.Scaling(relWidth / 4, relHeight / 4, 0);
            Matrix Rz = Matrix.Identity;

            var rSectors = new Vector2[N];
            // Rz lags one step behind i: point 0 uses the identity, and point i lies at angle
            // 2πi/N on a circle of radius relWidth/4, since Rz * M rotates before scaling.
            for (int i = 0; i < N; i++)
            {
                rSectors[i] = Vector2.TransformCoordinate(baseVector, Rz * M);
                Rz = Matrix.RotationZ((i + 1) * 2f * (float)Math.PI / N);
            }

            // The ring points go to ConvertSectorInformationForLine, and the list it returns
            // receives the two extra points added below.
            var sectorVectors = ConvertSectorInformationForLine(rSectors);

            // The extra segment is a radial line at angle + 90 degrees, from radius relWidth/4 out
            // to relWidth, because the base vector's X changes from 1 to 4 between the two
            // transforms.
            angle = angle + 90;
            var RzX = Matrix.RotationZ(-angle * (float)Math.PI / 180);
            var position = Vector2.TransformCoordinate(baseVector, RzX * M);
            baseVector.X = 4;
            var position2 = Vector2.TransformCoordinate(baseVector, RzX * M);
            sectorVectors.Add(position);
            sectorVectors.Add(position2);

            lineSectors = sectorVectors.ToArray();
            // Every point, the ring and the radial line alike, is flagged visible.
            isVisible = new bool[sectorVectors.Count];
            for (int i = 0; i < isVisible.Length; i++)
            {
                isVisible[i] = true;
            }
        }

        /// <exclude />
        public static void CreateSidebandCursorCommon(float width, float height, float angle, out Vector2[] aSectorVectors, out bool[] isVisible)
        {
            aSectorVectors = new Vector2[8];
            isVisible = new bool[8];
            // Both sides are set to the larger one so the diamond stays square; corners at ±0.8
            // scale by max/2 to 0.4 × max, e.g. 4 units for width 10.
            width = height = Math.Max(width, height);
            Matrix M = Matrix.Scaling(width / 2, height / 2, 0);
            Matrix Rz = Matrix.RotationZ(-angle * (float)Math.PI / 180);
            
            // Four visible segments, 8 points, form a closed diamond; unlike the other cursors it
            // has no hidden segments.
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 0, 0, -0.8f, 0.8f, 0, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 2, 0.8f, 0, 0, 0.8f, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 4, 0, 0.8f, -0.8f, 0, true);
            SetCoordinatesAndVisibility(aSectorVectors, isVisible, 6, -0.8f, 0, 0, -0.8f, true);

            for (int i = 0; i < 8; i++)
            {
                // Each point is scaled and then rotated about the origin by the single combined
                // matrix, as in the other builders.
                aSectorVectors[i] = Vector2.TransformCoordinate(aSectorVectors[i], M * Rz);
            }
        }

        #endregion
    }
}
