// Tools2D: the geometry members AnnotationBase and SeriesBasePolar call (under the scrambled
// names jjkve / AnnotationGeometry), and their helpers.
namespace ElvaRo.WPF.ChartingMVVM {
    using System;
    using LCDefinitions = ElvaRo.RenderingDefinitions;

    /// <summary>
    /// Static tools for 2D handling.
    /// </summary>
    [System.ComponentModel.Description("Static tools for 2D handling.")]
    internal class Tools2D {
        #region Global constants.

        /// <summary>
        /// PI/2 written as literal values for float and double precision.
        /// </summary>
        internal const float PI_Per2Float = 1.5707964f;   // System.Math.PI/2;
        internal const double PI_Per2Double = 1.5707963267948966; // System.Math.PI/2;

        #endregion
        #region Other things.

        /// <summary>
        /// Computes where to draw text inside a rectangle that is rotated around an anchor point.
        /// First it builds the text's offset from the anchor in the rectangle's unrotated frame
        /// according to the alignment. Then it rotates that offset by -angle degrees, translates it
        /// to location and rounds the result. textAnchor is set to 0, 0.5 or 1 on each axis to
        /// match the alignment.
        /// </summary>
        internal static void CalcLabelTextLocationForRotatedRect(
            SizeFloat size,
            PointFloat location,
            PointFloat anchor,
            AlignmentHorizontal horizAlign,
            AlignmentVertical vertAlign,
            double angle,
            int distanceToRectBorder,
            // OUTPUT:
            out PointFloat textLocation,
            out PointFloat textAnchor) {

            float rectWidth = size.Width;
            float rectHeight = size.Height;
            // The negated angle gives the counter-rotation, and MathRoutines converts degrees to
            // the radians that SharpDX expects.
            float degToRadRotationAngle = (float)MathRoutines.DegreesAsRadians(-angle);
            // Rect vertex coord.
            SharpDX.Vector2 rectLocation = new SharpDX.Vector2(location.X, location.Y);
            // Calculate horizontal coordinates.
            SharpDX.Vector2 offsetsToCenter = new SharpDX.Vector2();
            if (horizAlign == AlignmentHorizontal.Left) {
                textAnchor.X = 0f;
                // For example, width 100, anchor.X 0.5 and distance 4 give -50 + 4 = -46, which is
                // 4 units inside the rectangle's left edge measured from the anchor.
                offsetsToCenter.X = -anchor.X * rectWidth + distanceToRectBorder;
            } else if (horizAlign == AlignmentHorizontal.Center) {
                textAnchor.X = .5f;
                // The same rectangle centered gives -50 + 50 = 0, so the text sits on the anchor's
                // X position.
                offsetsToCenter.X = -anchor.X * rectWidth + rectWidth / 2f;
            } else {
                textAnchor.X = 1f;
                // Right alignment measures from the right edge: (1 - 0.5) * 100 - 4 = 46.
                offsetsToCenter.X = (1 - anchor.X) * rectWidth - distanceToRectBorder;
            }
            // Calculate vertical coordinates.
            if (vertAlign == AlignmentVertical.Top) {
                // The vertical cases repeat the horizontal ones, using height and the Top, Center
                // and other-value branches.
                textAnchor.Y = 0f;
                offsetsToCenter.Y = -anchor.Y * rectHeight + distanceToRectBorder;
            } else if (vertAlign == AlignmentVertical.Center) {
                textAnchor.Y = .5f;
                offsetsToCenter.Y = -anchor.Y * rectHeight + rectHeight / 2f;
            } else {
                textAnchor.Y = 1f;
                offsetsToCenter.Y = (1 - anchor.Y) * rectHeight - distanceToRectBorder;
            }
            // Transformation matrix.
            SharpDX.Matrix transformMat = SharpDX.Matrix.RotationZ(degToRadRotationAngle) *
                                  SharpDX.Matrix.Translation(rectLocation.X, rectLocation.Y, 0f);
            // SharpDX multiplies row vectors on the left, so RotationZ * Translation rotates the
            // offset about the anchor first and then moves it to location.
            offsetsToCenter = SharpDX.Vector2.TransformCoordinate(offsetsToCenter, transformMat);

            // Adding 0.5 before the int cast rounds non-negative values to the nearest whole
            // number, for example 12.6 becomes 13, so the text lands on whole pixels.
            textLocation = new PointFloat((int)(offsetsToCenter.X + 0.5f), (int)(offsetsToCenter.Y + 0.5f));
        }

        /// <summary>
        /// see http://msdn.microsoft.com/en-us/library/windows/desktop/ff634835(v=vs.85).aspx
        /// </summary>
        /// <param name="A">Vector projected onto B</param>
        /// <param name="B">Vector where A is projected onto</param>
        /// <returns>Projection scalar</returns>
        internal static float CalculateScalarVectorProjection(SharpDX.Vector2 A, SharpDX.Vector2 B) {
            // Returns how many lengths of B the projection of A covers. For example, A = (3,4) and
            // B = (2,0) give 6 / 4 = 1.5. A zero B gives 0 / 0, which is NaN in float arithmetic.
            float w = SharpDX.Vector2.Dot(A, B) / SharpDX.Vector2.Dot(B, B);
            return w;
        }

        /// <summary>
        /// Copies only X and Y into a new array. A null input returns null and an empty input
        /// returns an empty array.
        /// </summary>
        internal static PointFloat[] ConvertVector2ToPointFloatArray(SharpDX.Vector2[] vectors) {
            if (vectors == null)
                return null;

            int n = vectors.Length;
            var coords = new PointFloat[n];
            for (int i = 0; i < n; i++) {
                coords[i].X = vectors[i].X;
                coords[i].Y = vectors[i].Y;
            }

            return coords;
        }

        // returns true if the point p is inside the triangle defined by the vertices t1,t2,t3
        internal static bool CheckIfPointIsInsideTriangle(SharpDX.Vector3 t1, SharpDX.Vector3 t2,
                                                        SharpDX.Vector3 t3, SharpDX.Vector3 p) {
            float px = p.X;
            float py = p.Y;
            // Each d is the cross product of one edge with the vector to p; the point is inside
            // when all three have the same sign, whichever way the triangle winds. Z is ignored.
            float d1 = ((px - t1.X) * (t2.Y - t1.Y) - (py - t1.Y) * (t2.X - t1.X));
            float d2 = ((px - t2.X) * (t3.Y - t2.Y) - (py - t2.Y) * (t3.X - t2.X));
            float d3 = ((px - t3.X) * (t1.Y - t3.Y) - (py - t3.Y) * (t1.X - t3.X));

            // For the triangle (0,0), (10,0), (0,10) and p = (1,1), d1 = -10, d2 = -80 and d3 =
            // -10, which all have the same sign, so the result is true. If any d is 0, the point
            // lies on that edge line and the strict > 0 test returns false.
            return ((d1 * d2) > 0f && d1 * d3 > 0f);
        }
        // returns true if the point p is inside the triangle defined by the vertices t0,t1,t2 with the specified tolerance.
        internal static bool CheckIfPointIsInsideTriangle(SharpDX.Vector3 t0, SharpDX.Vector3 t1, SharpDX.Vector3 t2, 
            SharpDX.Vector3 p, float tolerance) {

            // A tolerance of 0 skips the expansion and tests the original triangle. The vertices
            // are value-type copies, so the caller's vectors are not changed.
            if (tolerance != 0f) {
                SharpDX.Vector3 center = new SharpDX.Vector3();
                // The centroid decides which way each coordinate moves: coordinates below it move
                // down by the tolerance, and coordinates equal to or above it move up.
                center.X = (t0.X + t1.X + t2.X) / 3f;
                center.Y = (t0.Y + t1.Y + t2.Y) / 3f;
                center.Z = (t0.Z + t1.Z + t2.Z) / 3f;
                // apply tolerance on triangle coordinates
                if (t0.X < center.X)
                    t0.X -= tolerance;
                else
                    t0.X += tolerance;
                // For the triangle (0,0), (10,0), (0,10) the centroid is about (3.33,3.33), so
                // with tolerance 1, t0 becomes (-1,-1), t1 becomes (11,-1) and t2 becomes (-1,11).
                // A negative tolerance shrinks the triangle instead.
                if (t0.Y < center.Y)
                    t0.Y -= tolerance;
                else
                    t0.Y += tolerance;
                // Z is shifted too, although the 2D test that follows reads only X and Y.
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

            // The expanded triangle goes to the strict test, so points within roughly the
            // tolerance of an edge also count as inside.
            return Tools2D.CheckIfPointIsInsideTriangle(t0, t1, t2, p);
        }
        /// <summary>
        /// Finds the triangle that contains the given point.
        /// </summary>
        /// <param name="triangles"></param>
        /// <param name="p"></param>
        /// <returns>The triangle index [0...N]. Negative value means not found.</returns>
        internal static int CheckIfPointIsInsideTriangles(Triangle2D[] triangles, SharpDX.Vector3 p) {
            // A null array counts as no hit rather than throwing.
            if (triangles == null) return -1;

            float px = p.X;
            float py = p.Y;

            // A NaN X coordinate means there is no usable point, so -1 is returned before any
            // triangle is tested.
            if (float.IsNaN(px))
                return -1;

            int n = triangles.Length;
            // Linear search that returns the lowest matching index, so where triangles overlap,
            // the earlier one wins.
            for (int i = 0; i < n; i++) {
                if (triangles[i].Contains(px, py))
                    return i;
            }

            // -1 also results from an empty array.
            return -1;
        }


        #region ChartLabel point-in-label-intersection.

        /// <summary>
        /// Tests if a point is inside a rotated rectangle.
        /// The rectangle is converted into two triangles, whose vertex coordinates are
        /// multiplied by a rotation and translation matrix. Finally, it is tested if the measured
        /// point is INSIDE any of these triangles.
        /// </summary>
        /// <param name="point">Tested point.</param>
        /// <param name="textLocation">Same as in ChartLabel class.</param>
        /// <param name="textAnchor">Same as in ChartLabel class.</param>
        /// <param name="size">Same as in ChartLabel class.</param>
        /// <param name="angle">Same as in ChartLabel class.</param>
        /// <returns>True if point is inside any of the triangles.</returns>
        internal static bool CheckIfPointIsInsideRotatedRect(
            PointFloat point,
            PointFloat textLocation,
            PointFloat textAnchor,
            SizeFloat size,
            double angle) {

            PointFloat anchor = textAnchor;

            // The rectangle is built in a frame whose origin is the anchor point. For example,
            // width 80, height 20 and anchor (0.5,0.5) give left -40, right 40, top -10 and bottom
            // 10.
            float left = (float)(-size.Width * anchor.X);
            float right = (float)(left + size.Width);
            float top = -size.Height * anchor.Y;
            float bottom = (float)(top + size.Height);

            SharpDX.Vector3[] geom = new SharpDX.Vector3[4];
            geom[0].X = left; geom[0].Y = top; geom[0].Z = 0f; // top-left
            geom[1].X = right; geom[1].Y = top; geom[1].Z = 0f; // top-right
            geom[2].X = left; geom[2].Y = bottom; geom[2].Z = 0f; // bottom-left
            geom[3].X = right; geom[3].Y = bottom; geom[3].Z = 0f; // bottom-right

            SharpDX.Matrix transformationMatrix;
            // With no rotation, a translation is enough, and the trigonometry is skipped.
            if (angle == 0) {
                // no rotation necessary
                transformationMatrix = SharpDX.Matrix.Translation(textLocation.X, textLocation.Y, 0f);
            }
            else {
                // SharpDX needs radians and our angle is degrees
                double radAngle = MathRoutines.DegreesAsRadians(angle);
                // The rotation is by +angle about the anchor and then the translation is applied,
                // matching how a label at textLocation with this angle is placed.
                transformationMatrix = SharpDX.Matrix.RotationZ((float)radAngle) *
                                      SharpDX.Matrix.Translation(textLocation.X, textLocation.Y, 0f);
            }

            // TransformCoordinate also divides by the resulting w, which stays 1 for these
            // rotation and translation matrices.
            SharpDX.Vector3.TransformCoordinate(ref geom[0], ref transformationMatrix, out geom[0]);
            SharpDX.Vector3.TransformCoordinate(ref geom[1], ref transformationMatrix, out geom[1]);
            SharpDX.Vector3.TransformCoordinate(ref geom[2], ref transformationMatrix, out geom[2]);
            SharpDX.Vector3.TransformCoordinate(ref geom[3], ref transformationMatrix, out geom[3]);

            // The rectangle is split along the diagonal from top-right to bottom-left: the first
            // triangle holds top-left, top-right and bottom-left, and the second holds
            // bottom-left, top-right and bottom-right.
            Triangle2D[] triangles = new Triangle2D[2];
            // T1
            triangles[0].X1 = geom[0].X; triangles[0].Y1 = geom[0].Y;
            triangles[0].X2 = geom[1].X; triangles[0].Y2 = geom[1].Y;
            triangles[0].X3 = geom[2].X; triangles[0].Y3 = geom[2].Y;
            // T2
            triangles[1].X1 = geom[2].X; triangles[1].Y1 = geom[2].Y;
            triangles[1].X2 = geom[1].X; triangles[1].Y2 = geom[1].Y;
            triangles[1].X3 = geom[3].X; triangles[1].Y3 = geom[3].Y;

            int idx = CheckIfPointIsInsideTriangles(triangles, new SharpDX.Vector3(point.X, point.Y, 0f));
            // Any non-negative index means the point fell inside one of the two halves.
            return (idx >= 0);
        }
        #endregion
        #endregion

        /// <summary>
        /// Turns a polyline into separate line segments by repeating each inner point. For example,
        /// [A,B,C] becomes [A,B,B,C], so n points give 2(n-1) entries.
        /// </summary>
        internal static LCDefinitions.PointFloat[] SeparatePolylineSegmentCoordinates(LCDefinitions.PointFloat[] coords) {
            if (coords == null) return null;

            int num = coords.Length;
            if (num == 0) return new LCDefinitions.PointFloat[0];
            // A single point cannot form a segment and is returned as a one-element copy, which is
            // not a start-and-end pair. An empty input returns an empty array.
            if (num == 1) return new LCDefinitions.PointFloat[] { coords[0] };

            int numSegments = num - 1;
            LCDefinitions.PointFloat[] resCoords = new LCDefinitions.PointFloat[2 * numSegments];

            for (int i = 0; i < numSegments; i++) {
                resCoords[2 * i] = coords[i];
                resCoords[2 * i + 1] = coords[i + 1];
            }

            return resCoords;
        }

        /// <summary>
        /// Expands per-point colors in the same pattern as the coordinates, so entry k of the
        /// result matches entry k of SeparatePolylineSegmentCoordinates for the same polyline.
        /// </summary>
        internal static int[] SeparatePolylineSegmentColors(int[] colors) {
            if (colors == null) return null;

            int num = colors.Length;
            if (num == 0) return new int[0];
            if (num == 1) return new int[] { colors[0] };

            int numSegments = num - 1;
            int[] resColors = new int[2 * numSegments];

            for (int i = 0; i < numSegments; i++) {
                // Array.SetValue boxes each int but writes the same slots that indexing would: 2i
                // for the segment start and 2i+1 for its end.
                resColors.SetValue(colors[i], 2 * i);
                resColors.SetValue(colors[i + 1], 2 * i + 1);
            }

            return resColors;
        }
    }
}
