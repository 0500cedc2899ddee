using System;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;
using SharpDX;

namespace ElvaRo.WPF.Charting
{
    [Description("Static tools for 2D handling.")]
    internal partial class Tools2D
    {
        internal const float PI_Per2Float =  (float)Math.PI / 2;
        internal const double PI_Per2Double = Math.PI / 2;

        /// <summary>
        /// Used to rotate an overlay rectangle over the rotated text.
        /// </summary>
        internal static void CalcLabelTextLocationForRotatedRect(ElvaRo.RenderingDefinitions.SizeFloat size,
                                                        ElvaRo.RenderingDefinitions.PointFloat location,
                                                        ElvaRo.RenderingDefinitions.PointFloat anchor,
                                                        AlignmentHorizontal horizAlign,
                                                        AlignmentVertical vertAlign,
                                                        double angle,
                                                        int distanceToRectBorder,
                                                        out ElvaRo.RenderingDefinitions.PointFloat textLocation,
                                                        out ElvaRo.RenderingDefinitions.PointFloat textAnchor)
        {
            // The text offset is built in the unrotated rectangle frame and then rotated about
            // location. Example: Left alignment, anchor.X 0.5, width 100 and distance 4 give X =
            // -50 + 4 = -46.
            float width = size.Width;
            float height = size.Height;
            
            // Angle: we need counter-rotation, and SharpDX matrix is running rotation backwards (left-handed coordinates).
            // Use radians (degrees*2*PI/360)
            float rad = (float)(((double)angle) * (Math.PI / 180.0));
            float angleCounter = -rad;
            
            // Set location
            SharpDX.Vector2 loc = new SharpDX.Vector2(location.X, location.Y);

            SharpDX.Vector2 tempSVect = new SharpDX.Vector2();

            if (horizAlign == AlignmentHorizontal.Left)
            {
                // Adjust anchor
                textAnchor.X = 0.0f;
                // Compute the location of the text so that it resides close to the rectangle
                tempSVect.X = (-anchor.X) * width + distanceToRectBorder;
            }
            else if (horizAlign == AlignmentHorizontal.Center)
            {
                // Adjust anchor
                textAnchor.X = 0.5f;
                // Compute the location of the text so that it resides close to the rectangle
                tempSVect.X = (-anchor.X) * width + width / 2;
            }
            else
            {
                // Adjust anchor
                textAnchor.X = 1;
                // Compute the location of the text so that it resides close to the rectangle
                tempSVect.X = (1.00f - anchor.X) * width - distanceToRectBorder;
            }

            if (vertAlign == AlignmentVertical.Top)
            {
                // Adjust anchor
                textAnchor.Y = 0;
                // Compute the location of the text so that it resides close to the rectangle
                tempSVect.Y = (-anchor.Y) * height + distanceToRectBorder;
            }
            else if (vertAlign == AlignmentVertical.Center)
            {
                // Adjust anchor
                textAnchor.Y = 0.5f;
                // Compute the location of the text so that it resides close to the rectangle
                tempSVect.Y = (-anchor.Y) * height + height / 2;
            }
            else
            {
                // Adjust anchor
                textAnchor.Y = 1;
                // Compute the location of the text so that it resides close to the rectangle
                tempSVect.Y = (1.0f - anchor.Y) * height - distanceToRectBorder;
            }

            // Move the location according to the rotation angle
            SharpDX.Matrix matTranslBackRot = SharpDX.Matrix.RotationZ(angleCounter) * SharpDX.Matrix.Translation(loc.X, loc.Y, 0);
            // Rotation is applied before translation, so the offset turns about the origin and is
            // then moved to location.
            tempSVect = SharpDX.Vector2.TransformCoordinate(tempSVect, matTranslBackRot);
            textLocation = new ElvaRo.RenderingDefinitions.PointFloat((int)(tempSVect.X + .5f), (int)(tempSVect.Y + .5f)); // +.5f is needed for the rounding
        }

        internal static float CalculateScalarVectorProjection(Vector2 A, Vector2 B)
        {
            // Returns the length of A along B as a fraction of B. Example: A(2,2) and B(4,0) give
            // 8/16 = 0.5. A zero B divides by zero.
            return Vector2.Dot(A, B) / Vector2.Dot(B, B);
        }

        internal static ElvaRo.RenderingDefinitions.PointFloat[] ConvertVector2ToPointFloatArray(Vector2[] vectors)
        {
            // A null input gives null, and an empty input gives an empty array.
            if (vectors == null) return null;

            int count = vectors.Length;
            ElvaRo.RenderingDefinitions.PointFloat[] result = new ElvaRo.RenderingDefinitions.PointFloat[count];
            for (int i = 0; i < count; i++)
            {
                result[i].X = vectors[i].X;
                result[i].Y = vectors[i].Y;
            }
            return result;
        }

        /// <summary>
        /// Determines whether a given point is inside a triangle.
        /// Does not work if the point is on the edge.
        /// </summary>
        internal static bool CheckIfPointIsInsideTriangle(Vector3 t1, Vector3 t2, Vector3 t3, Vector3 p)
        {
            // Each value is the cross product sign of the point against one edge. Same signs on
            // all three means inside, for either winding. A zero result, meaning on an edge, fails
            // the strict > 0 test.
            float x = p.X;
            float y = p.Y;
            float _x = (x - t1.X) * (t2.Y - t1.Y) - (y - t1.Y) * (t2.X - t1.X);
            float _t = (x - t2.X) * (t3.Y - t2.Y) - (y - t2.Y) * (t3.X - t2.X);
            float __x = (x - t3.X) * (t1.Y - t3.Y) - (y - t3.Y) * (t1.X - t3.X);
            return (_x * _t > 0 && _x * __x > 0);
        }

        /// <summary>
        /// Determines whether a given point is inside a triangle.
        /// Takes extra tolerance parameter into account.
        /// </summary>
        internal static bool CheckIfPointIsInsideTriangle(Vector3 t0, Vector3 t1, Vector3 t2, Vector3 p, float tolerance)
        {
            // Each vertex coordinate is pushed by tolerance away from the centroid on its own
            // axis. Example: with tolerance 2 and centroid (3,3), vertex (0,0) becomes (-2,-2). A
            // tolerance of 0 skips the expansion.
            if (tolerance != 0)
            {
                // Expand points to get true triangle
                Vector3 center;
                center.X = (t0.X + t1.X + t2.X) / 3;
                center.Y = (t0.Y + t1.Y + t2.Y) / 3;
                center.Z = (t0.Z + t1.Z + t2.Z) / 3;
                // Move each point out from center
                if (t0.X < center.X)
                    t0.X -= tolerance;
                else
                    t0.X += tolerance;
                if (t0.Y < center.Y)
                    t0.Y -= tolerance;
                else
                    t0.Y += tolerance;
                if (t0.Z < center.Z)
                    t0.Z -= tolerance;
                else
                    t0.Z += tolerance;

                if (t1.X < center.X)
                    t1.X -= tolerance;
                else
                    t1.X += tolerance;
                if (t1.Y < center.Y)
                    t1.Y -= tolerance;
                else
                    t1.Y += tolerance;
                if (t1.Z < center.Z)
                    t1.Z -= tolerance;
                else
                    t1.Z += tolerance;

                if (t2.X < center.X)
                    t2.X -= tolerance;
                else
                    t2.X += tolerance;
                if (t2.Y < center.Y)
                    t2.Y -= tolerance;
                else
                    t2.Y += tolerance;
                if (t2.Z < center.Z)
                    t2.Z -= tolerance;
                else
                    t2.Z += tolerance;

            }

            return CheckIfPointIsInsideTriangle(t0, t1, t2, p);
            
        }


        /// <summary>
        /// Assumes the triangles are given in the order in which a shape using them was drawn i.e. clockwise or counter-clockwise.
        /// </summary>
        /// <param name="triangles"></param>
        /// <param name="p"></param>
        /// <returns>The index of the triangle in which the point resides, if not in any, returns -1;</returns>
        internal static int CheckIfPointIsInsideTriangles(Triangle2D[] triangles, Vector3 p)
        {
            if (triangles == null)
                return -1;

            float x = p.X;
            float y = p.Y;
            // A NaN X coordinate returns -1. Otherwise the index of the first triangle hit is
            // returned, so overlapping triangles resolve to the lower index.
            if (float.IsNaN(x))
                return -1;

            int count = triangles.Length;

            for (int i = 0; i < count; i++)
            {
                if (triangles[i].Contains(x, y))
                   return i;
            }
            return -1;
        }

        internal static bool CheckIfPointIsInsideRotatedRect(PointFloat point, PointFloat textLocation, PointFloat textAnchor, SizeFloat size, double angle)
        {
            // Corners are relative to the anchor. Example: anchor.X 0.5 and width 100 give X from
            // -50 to 50 before rotation and translation.
            float xMin = -size.Width * textAnchor.X;
            float xMax = xMin + size.Width;
            float yMin = -size.Height * textAnchor.Y;
            float yMax = yMin + size.Height;
            Vector3 tlLoc;
            tlLoc.X = xMin; tlLoc.Y = yMin; tlLoc.Z = 0;
            Vector3 trLoc;
            trLoc.X = xMax; trLoc.Y = yMin; trLoc.Z = 0;
            Vector3 blLoc;
            blLoc.X = xMin; blLoc.Y = yMax; blLoc.Z = 0;
            Vector3 brLoc;
            brLoc.X = xMax; brLoc.Y = yMax; brLoc.Z = 0;
            Matrix matTransform;
            // A zero angle skips the rotation matrix.
            if (angle == 0)
                matTransform = Matrix.Translation(textLocation.X, textLocation.Y, 0);
            else
                matTransform = Matrix.RotationZ((float)MathRoutines.DegreesAsRadians(angle)) * Matrix.Translation(textLocation.X, textLocation.Y, 0);
            Vector3.TransformCoordinate(ref tlLoc, ref matTransform, out tlLoc);
            Vector3.TransformCoordinate(ref trLoc, ref matTransform, out trLoc);
            Vector3.TransformCoordinate(ref blLoc, ref matTransform, out blLoc);
            Vector3.TransformCoordinate(ref brLoc, ref matTransform, out brLoc);

            // Loc coords in order (-,-), (+,-), (-,+), (+,+),then
            // create 2 Triangle2D's...
            Triangle2D[] triangles = new Triangle2D[2];
            triangles[0].X1 = tlLoc.X;
            triangles[0].Y1 = tlLoc.Y;
            triangles[0].X2 = trLoc.X;
            triangles[0].Y2 = trLoc.Y;
            triangles[0].X3 = blLoc.X;
            triangles[0].Y3 = blLoc.Y;

            triangles[1].X1 = blLoc.X;
            triangles[1].Y1 = blLoc.Y;
            triangles[1].X2 = trLoc.X;
            triangles[1].Y2 = trLoc.Y;
            triangles[1].X3 = brLoc.X;
            triangles[1].Y3 = brLoc.Y;

            // ...then call method once to check for both...
            int triangleHitIndex = Tools2D.CheckIfPointIsInsideTriangles(triangles, new Vector3(point.X, point.Y, 0));
            bool checkIfPointIsInsideRotatedRect = triangleHitIndex >= 0;
            return checkIfPointIsInsideRotatedRect;
        }

        /// <summary>
        /// Separate coordinates f(i), f(i-1), f(i-2), ..., f(i-j) so that segments are separated
        /// </summary>
        /// <returns>f(i-1), f(i), f(i-2), f(i-1), f(i-3), f(i-2), ..., f(i-j), f(i-j+1)</returns>
        internal static ElvaRo.RenderingDefinitions.PointFloat[] SeparatePolylineSegmentCoordinates(ElvaRo.RenderingDefinitions.PointFloat[] coords)
        {
            if (coords == null)
                return null;

            int count = coords.Length;
            if (count == 0)
                return new ElvaRo.RenderingDefinitions.PointFloat[0];
            else if (count == 1)
                return new ElvaRo.RenderingDefinitions.PointFloat[1] { coords[0] };

            // Each segment gets its own start and end pair. Example: p0..p3 gives 3 segments and 6
            // coords: p0,p1,p1,p2,p2,p3. A single point is returned as is.
            int n = count - 1; // amount of line segments
            int m = n * 2; // amount of separated coordinates needed
            ElvaRo.RenderingDefinitions.PointFloat[] sepCoords = new ElvaRo.RenderingDefinitions.PointFloat[m];
            for (int i = 0; i < n; i++)
            {
                sepCoords[i * 2] = coords[i];
                sepCoords[i * 2 + 1] = coords[i + 1];
            }
            return sepCoords;
        }

        /// <summary>
        /// Separate colors(i), colors(i-1), colors(i-2), ..., colors(i-j) so that segments are separated
        /// </summary>
        /// <returns>colors(i-1), colors(i), colors(i-2), colors(i-1), colors(i-3), colors(i-2), ..., colors(i-j), colors(i-j+1)</returns>
        internal static int[] SeparatePolylineSegmentColors(int[] colors)
        {
            if (colors == null)
                return null;

            int count = colors.Length;
            if (count == 0)
                return new int[0];
            else if (count == 1)
                return new int[1] { colors[0] };

            // The colors use the same pairing as the coordinates, so color index i matches
            // separated coordinate i. Example: colors c0..c2 give c0,c1,c1,c2.
            int n = count - 1; // amount of line segments
            int m = n * 2; // amount of separated coordinates needed
            int[] sepColors = new int[m];
            for (int i = 0; i < n; i++)
            {
                sepColors[i * 2] = colors[i];
                sepColors[i * 2 + 1] = colors[i + 1];
            }
            return sepColors;
        }
    }
}
