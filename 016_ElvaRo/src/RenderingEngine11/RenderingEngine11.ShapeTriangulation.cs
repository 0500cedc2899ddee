/*
 * Builds triangle-list vertex arrays (position plus packed int color) for 2D primitives:
 * rectangles and one-pixel lines, filled ellipses, elliptical rings, plus-shaped crosses,
 * four-wedge crosshairs, and filled or outlined triangles. Most methods first place corner or rim
 * offsets around the origin, scaling a unit shape by half the requested size and turning it by the
 * negated angle in degrees through SharpDX matrices. They then add centerPoint and write three
 * vertices per triangle with their colors. The rectangle and triangle builders split this into an
 * outer method that computes corner offsets and an Inner method that assigns gradient colors and
 * emits the triangles. Border bands are written ahead of the fill in the same array, and some
 * methods also return their inner edge offsets through an out parameter.
 */
namespace ElvaRo.RenderingEngine11
{
    using System;

    using ElvaRo.RenderingDefinitions;
    using ElvaRo.RenderingEngine;

    using SharpDX;
    using SharpDX.DXGI;

    /// <summary>
    /// A renderer using DX11 through SharpDX.
    /// </summary>
    internal partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
    {
        /// <summary>
        /// Returns a triangle list for a rectangle of width by height centred on centerPoint. An
        /// unrotated one-pixel-thick line gets its six vertices written directly; every other case
        /// builds four rotated corner offsets and passes them on with the colors and fill settings.
        /// </summary>
        private Vector2ColorInt[] TriangulateRectList(
            PointFloat centerPoint,
            TextureUVBase t,
            bool antialiasing,
            float width,
            float height,
            float borderWidth,
            float angle,
            int color1,
            int color2,
            GradientFillPoint gradientFill,
            Direction gradientDirection)
        {
            // The shortcut needs the angle to be exactly 0 and one side to be exactly 1. A
            // slightly rotated or two-pixel line takes the matrix path below.
            if (angle == 0)
            {
                // When both width and height are 1, the height == 1 branch is the one taken.
                if (height == 1 || width == 1)
                {
                    // in this case all vertices can be created easily and we won't waste time with transformations
                    Vector2ColorInt[] aVectors = new Vector2ColorInt[6];
                    if (height == 1)
                    {
                        // The horizontal strip spans x from center minus w to center plus w, but y
                        // runs from centerY to centerY + 1, so the center marks its upper edge and
                        // not its middle. For example, width 10 at (50, 20) covers x 45..55 and y
                        // 20..21.
                        float w = width / 2f;
                        // Two triangles: (0 left/top, 1 right/top, 2 left/bottom) and (3
                        // right/top, 4 right/bottom, 5 left/bottom). They share the diagonal from
                        // the right-top corner to the left-bottom corner.
                        aVectors[0].X = centerPoint.X - w;
                        aVectors[0].Y = centerPoint.Y;
                        aVectors[1].X = centerPoint.X + w;
                        aVectors[1].Y = centerPoint.Y;
                        aVectors[2].X = centerPoint.X - w;
                        aVectors[2].Y = centerPoint.Y + 1;
                        aVectors[3].X = centerPoint.X + w;
                        aVectors[3].Y = centerPoint.Y;
                        aVectors[4].X = centerPoint.X + w;
                        aVectors[4].Y = centerPoint.Y + 1;
                        aVectors[5].X = centerPoint.X - w;
                        aVectors[5].Y = centerPoint.Y + 1;
                        // Only a Linear fill produces a gradient here; any other fill mode draws
                        // the strip in color1.
                        if (gradientFill == GradientFillPoint.Linear)
                        {
                            switch (gradientDirection)
                            {
                                // Vertices 0, 2 and 5 sit at the smaller x and get color1;
                                // vertices 1, 3 and 4 at the larger x get color2, so the color
                                // runs from left to right along the line.
                                case Direction.Horizontal:
                                case Direction.Right:
                                    {
                                        aVectors[0].Color = color1;
                                        aVectors[1].Color = color2;
                                        aVectors[2].Color = color1;
                                        aVectors[3].Color = color2;
                                        aVectors[4].Color = color2;
                                        aVectors[5].Color = color1;
                                        break;
                                    }

                                // This mirrors the Right case: the larger-x end gets color1 and
                                // the smaller-x end gets color2.
                                case Direction.Left:
                                    {
                                        aVectors[0].Color = color2;
                                        aVectors[1].Color = color1;
                                        aVectors[2].Color = color2;
                                        aVectors[3].Color = color1;
                                        aVectors[4].Color = color1;
                                        aVectors[5].Color = color2;
                                        break;
                                    }

                                // Vertical directions and None leave a one-pixel-high strip in
                                // solid color1.
                                default:
                                    {
                                        for (int i = 0; i < aVectors.Length; i++)
                                        {
                                            aVectors[i].Color = color1;
                                        }
                                        break;
                                    }
                            }
                        }
                        else
                        {
                            for (int i = 0; i < aVectors.Length; i++)
                            {
                                aVectors[i].Color = color1;
                            }
                        }
                    }
                    else
                    {
                        // The vertical strip runs from centerX to centerX + 1 and from centerY - h
                        // to centerY + h. For example, height 8 at (50, 20) covers y 16..24 and x
                        // 50..51. Its vertex order matches the horizontal case turned on its side.
                        float h = height / 2f;
                        aVectors[0].X = centerPoint.X;
                        aVectors[0].Y = centerPoint.Y - h;
                        aVectors[1].X = centerPoint.X + 1;
                        aVectors[1].Y = centerPoint.Y - h;
                        aVectors[2].X = centerPoint.X;
                        aVectors[2].Y = centerPoint.Y + h;
                        aVectors[3].X = centerPoint.X + 1;
                        aVectors[3].Y = centerPoint.Y - h;
                        aVectors[4].X = centerPoint.X + 1;
                        aVectors[4].Y = centerPoint.Y + h;
                        aVectors[5].X = centerPoint.X;
                        aVectors[5].Y = centerPoint.Y + h;
                        if (gradientFill == GradientFillPoint.Linear)
                        {
                            switch (gradientDirection)
                            {
                                // Vertices 0, 1 and 3 at the smaller y get color1, and vertices 2,
                                // 4 and 5 at the larger y get color2.
                                case Direction.Down:
                                case Direction.Vertical:
                                    {
                                        aVectors[0].Color = color1;
                                        aVectors[1].Color = color1;
                                        aVectors[2].Color = color2;
                                        aVectors[3].Color = color1;
                                        aVectors[4].Color = color2;
                                        aVectors[5].Color = color2;
                                        break;
                                    }

                                // Up swaps the two ends, so the larger-y vertices get color1.
                                case Direction.Up:
                                    {
                                        aVectors[0].Color = color2;
                                        aVectors[1].Color = color2;
                                        aVectors[2].Color = color1;
                                        aVectors[3].Color = color2;
                                        aVectors[4].Color = color1;
                                        aVectors[5].Color = color1;
                                        break;
                                    }

                                // Horizontal directions and None leave a one-pixel-wide strip in
                                // solid color1.
                                default:
                                    {
                                        for (int i = 0; i < aVectors.Length; i++)
                                        {
                                            aVectors[i].Color = color1;
                                        }
                                        break;
                                    }
                            }
                        }
                        else
                        {
                            for (int i = 0; i < aVectors.Length; i++)
                            {
                                aVectors[i].Color = color1;
                            }
                        }
                    }

                    return aVectors;
                }
            }

            // The unit square corners are listed in the order (+x,-y), (+x,+y), (-x,+y), (-x,-y).
            // Code that turns these corners into triangles indexes them by this order.
            int aSectors = 4;
            Vector2 initVec = new Vector2(1, -1);
            // Scaling by half the size maps the unit square onto the requested rectangle. For
            // example, width 10 and height 4 give (5,-2), (5,2), (-5,2), (-5,-2) before rotation.
            // The Z scale of 0 does not matter because only X and Y are read back.
            Matrix TransPointMatrix = Matrix.Scaling((width / 2f), (height / 2f), 0);
            // Degrees become radians with the sign flipped, so angle 90 becomes -π/2.
            Matrix rotMatrix = Matrix.RotationZ((-angle) * (float)Math.PI / 180f);
            Vector2[] aSectorVectors = new Vector2[aSectors];
            aSectorVectors[0].X = 1;
            aSectorVectors[0].Y = -1;
            aSectorVectors[1].X = 1;
            aSectorVectors[1].Y = 1;
            aSectorVectors[2].X = -1;
            aSectorVectors[2].Y = 1;
            aSectorVectors[3].X = -1;
            aSectorVectors[3].Y = -1;
            for (int i = 0; i < aSectors; i++)
            {
                // With SharpDX row vectors, TransPointMatrix * rotMatrix scales first and then
                // rotates about the origin. The corners stay relative offsets; centerPoint is
                // added only when vertices are emitted.
                aSectorVectors[i] = Vector2.TransformCoordinate(aSectorVectors[i], TransPointMatrix * rotMatrix);
            }

            // The offsets still exclude centerPoint; the vertex builder adds it and picks colors
            // from the fill mode and direction.
            return this.TriangulateRectListInner(
                centerPoint,
                color1,
                color2,
                gradientFill,
                gradientDirection,
                aSectorVectors);
        }

        /// <summary>
        /// Builds a closed elliptical ring between two ellipses around centerPoint. The ellipse
        /// sized by pointShapeWidth/pointShapeHeight gives edgePoints; the one sized by
        /// width/height gives the other rim. Each sector becomes a quad of two triangles, all in
        /// color1.
        /// </summary>
        private Vector2ColorInt[] TriangulateSector(
            PointFloat centerPoint,
            float pointShapeWidth,
            float pointShapeHeight,
            float width,
            float height,
            float angle,
            int color1,
            out Vector2[] edgePoints)
        {
            // The sector count grows with the square root of the combined size and is always even.
            // For example, width 20 and height 12 give sqrt(32) ≈ 5.66, which truncates to 5, for
            // 4 + 10 = 14 sectors.
            int aSectors = 4 + 2 * (int)Math.Sqrt(height + width);
            Vector2ColorInt[] returnVector = null;
            // The unit vector (1,0) is turned by i·2π/aSectors before scaling, so each point lies
            // on the ellipse at that parametric angle. The first point, with the identity turn,
            // sits at (halfWidth, 0) before the final rotation.
            Vector2 initVec = new Vector2(1.0f, 0);
            Matrix previousRotMatrix = Matrix.Identity;
            Matrix rotMatrix = Matrix.RotationZ((-angle) * (float)Math.PI / 180f);
            Matrix TransPointMatrixSize = Matrix.Scaling(pointShapeWidth / 2f, pointShapeHeight / 2f, 0);
            Matrix TransPointMatrixSectorSize = Matrix.Scaling(width / 2f, height / 2f, 0);
            Vector2[] aSectorVectors = new Vector2[aSectors];
            Vector2[] aEdgeVectors = new Vector2[aSectors];
            int c = color1;
            for (int i = 0; i < aSectors; i++)
            {
                // Both rings use the same turn for index i, so matching points lie on the same
                // parametric angle. The quads between them therefore do not twist.
                aEdgeVectors[i] = Vector2.TransformCoordinate(initVec, (previousRotMatrix * TransPointMatrixSize) * rotMatrix);
                aSectorVectors[i] = Vector2.TransformCoordinate(initVec, (previousRotMatrix * TransPointMatrixSectorSize) * rotMatrix);
                // The turn is updated after use, so iteration i always works with i·2π/aSectors.
                previousRotMatrix = SharpDX.Matrix.RotationZ(((i + 1) * 2 * (float)Math.PI / aSectors));
            }

            // edgePoints holds offsets from centerPoint, not absolute positions.
            edgePoints = aEdgeVectors;
            // Each sector takes 6 vertices, so 14 sectors give 84.
            returnVector = new Vector2ColorInt[aSectors * 3 * 2];
            int v = 0;
            for (int i = 0; i < aSectors; i++)
            {
                int n = i + 1;
                // The last sector connects back to index 0 to close the ring.
                if (i == aSectors - 1)
                {
                    n = 0;
                }

                // The first triangle is (edge i, outer i, edge n) and the second is (outer i,
                // outer n, edge n). Together they cover the quad between the two rims for one
                // sector.
                returnVector[v].X = centerPoint.X + aEdgeVectors[i].X;
                returnVector[v].Y = centerPoint.Y + aEdgeVectors[i].Y;
                returnVector[v].Color = c;
                v++;

                returnVector[v].X = centerPoint.X + aSectorVectors[i].X;
                returnVector[v].Y = centerPoint.Y + aSectorVectors[i].Y;
                returnVector[v].Color = c;
                v++;

                returnVector[v].X = centerPoint.X + aEdgeVectors[n].X;
                returnVector[v].Y = centerPoint.Y + aEdgeVectors[n].Y;
                returnVector[v].Color = c;
                v++;

                returnVector[v].X = centerPoint.X + aSectorVectors[i].X;
                returnVector[v].Y = centerPoint.Y + aSectorVectors[i].Y;
                returnVector[v].Color = c;
                v++;

                returnVector[v].X = centerPoint.X + aSectorVectors[n].X;
                returnVector[v].Y = centerPoint.Y + aSectorVectors[n].Y;
                returnVector[v].Color = c;
                v++;

                returnVector[v].X = centerPoint.X + aEdgeVectors[n].X;
                returnVector[v].Y = centerPoint.Y + aEdgeVectors[n].Y;
                returnVector[v].Color = c;
                v++;
            }

            return returnVector;
        }

        /// <summary>
        /// Builds a filled ellipse of width by height as a triangle fan around centerPoint. The
        /// center vertex takes color1 and the rim takes color2; with a Point fill the rim also
        /// takes color1, so the ellipse is solid.
        /// </summary>
        private Vector2ColorInt[] TriangulateCircleList(
            PointFloat centerPoint,
            TextureUVBase t,
            bool antialiasing,
            float width,
            float height,
            float borderWidth,
            float angle,
            int color1,
            int color2,
            GradientFillPoint gradientFillPoint)
        {
            // This uses the same sector formula as TriangulateSector. For example, width = height
            // = 16 gives sqrt(32) truncated to 5, so 14 sectors and 42 vertices.
            int aSectors = 4 + 2 * (int)Math.Sqrt(height + width);
            int c11 = color1;
            int c22 = color2;
            if (gradientFillPoint == GradientFillPoint.Point)
            {
                c22 = c11;
            }

            // There is one triangle per sector: aSectors - 1 come from the loop and one closing
            // triangle is added after it, which fills the array exactly.
            Vector2ColorInt[] returnVector = new Vector2ColorInt[aSectors * 3];
            int v = 0;
            float PI = (float)Math.PI;
            // The rim starts at the leftmost point (-width/2, 0), which is parametric angle -π.
            float y = 0;
            float x = (-1 * width / 2);
            float y2 = y * height / 2;
            // Each pass writes the center, the previous rim point, and the next rim point it
            // computes.
            for (int i = 0; i < aSectors - 1; i++)
            {
                returnVector[v].X = centerPoint.X;
                returnVector[v].Y = centerPoint.Y;
                returnVector[v].Color = color1;
                v++;
                returnVector[v].X = centerPoint.X + x;
                returnVector[v].Y = centerPoint.Y + y2;
                returnVector[v].Color = c22;
                v++;
                // The angle is shifted by -π, so the loop covers -π + step up to π - step. With 14
                // sectors the step is about 0.449, so i = 0 gives about -2.69 and i = 12 gives
                // about 2.69.
                float angl = (i + 1) * 2 * PI / (aSectors) - PI; // angle, 0 -- 2PI, counterclockwise
                // This is the sine Taylor series up to the 11th power. Within [-π, π] the first
                // omitted term is at most about π^13/13! ≈ 4.7e-4, so rim points stay close to the
                // true ellipse.
                float angl2 = angl - angl * angl * angl / 6.0f + angl * angl * angl * angl * angl / 120.0f
                              - angl * angl * angl * angl * angl * angl * angl / 5040.0f
                              + angl * angl * angl * angl * angl * angl * angl * angl * angl / 362880.0f
                              - angl * angl * angl * angl * angl * angl * angl * angl * angl * angl * angl
                              / 39916800.0f;
                // This is the cosine series up to the 10th power, scaled to half the width. For
                // example, angl = -π/2 gives cos ≈ 0 and sin ≈ -1, so the point is (0, -height/2)
                // from the center.
                x = (1 - angl * angl / 2.0f + angl * angl * angl * angl / 24.0f
                                     - angl * angl * angl * angl * angl * angl / 720.0f
                                     + angl * angl * angl * angl * angl * angl * angl * angl / 40320.0f
                                     - angl * angl * angl * angl * angl * angl * angl * angl * angl * angl / 3628800.0f)
                    * width / 2;
                y2 = (float)angl2 * height / 2;
                returnVector[v].X = centerPoint.X + x;
                returnVector[v].Y = centerPoint.Y + y2;
                returnVector[v].Color = c22;
                v++;
            }

            // The closing triangle joins the last rim point computed in the loop back to the first
            // one.
            returnVector[v].X = centerPoint.X;
            returnVector[v].Y = centerPoint.Y;
            returnVector[v].Color = c11;
            v++;
            // After the center vertex is written and v is advanced, v - 2 is the last rim vertex
            // produced by the loop.
            returnVector[v].X = returnVector[v - 2].X;
            returnVector[v].Y = returnVector[v - 2].Y;
            returnVector[v].Color = c22;
            v++;
            // Index 1 holds the first rim point (-width/2, 0). v is not advanced afterwards
            // because this is the final slot of the array.
            returnVector[v].X = returnVector[1].X;
            returnVector[v].Y = returnVector[1].Y;
            returnVector[v].Color = c22;
            return returnVector;
        }

        /// <summary>
        /// Builds a plus-shaped cross centred on centerPoint. Its arms reach width horizontally and
        /// height vertically, and each bar is bodyThickness thick. An optional border band,
        /// borderWidth wide, is placed in the array before the fill fan.
        /// </summary>
        private Vector2ColorInt[] TriangulateCrossList(
            PointFloat centerPoint,
            float width,
            float height,
            float borderWidth,
            float angle,
            int color1,
            int color2,
            int colorBorder,
            GradientFillPoint gradientFillPoint,
            float bodyThickness)
        {
            // Half sizes are used because the outline is built around the origin. A full arm
            // therefore spans from -width/2 to +width/2.
            float halfUnitThickness = bodyThickness / 2f;
            float halfUnitHeight = height / 2f;
            float halfUnitWidth = width / 2f;
            int c11 = color1;
            int c22 = color2;
            // With a Point fill the outline takes color1 as well, so the cross is solid.
            if (gradientFillPoint == GradientFillPoint.Point)
            {
                c22 = c11;
            }

            bool drawBorder = borderWidth > 0;
            int c1Border = colorBorder;
            float bdw = borderWidth;
            Vector2ColorInt[] returnVector = null;
            int c = 12;
            // The 12 outline points walk the cross's contour in order, and each consecutive pair
            // forms one edge. For example, width 20, height 10 and thickness 4 give (-2,-2),
            // (-2,-5), (2,-5), (2,-2), (10,-2), (10,2), (2,2), (2,5), (-2,5), (-2,2), (-10,2),
            // (-10,-2).
            Vector2[] aSectorVectors = new Vector2[c];

            aSectorVectors[0].X = -halfUnitThickness;
            aSectorVectors[0].Y = -halfUnitThickness;
            aSectorVectors[1].X = -halfUnitThickness;
            aSectorVectors[1].Y = -halfUnitHeight;
            aSectorVectors[2].X = halfUnitThickness;
            aSectorVectors[2].Y = -halfUnitHeight;
            aSectorVectors[3].X = halfUnitThickness;
            aSectorVectors[3].Y = -halfUnitThickness;
            aSectorVectors[4].X = halfUnitWidth;
            aSectorVectors[4].Y = -halfUnitThickness;
            aSectorVectors[5].X = halfUnitWidth;
            aSectorVectors[5].Y = halfUnitThickness;
            aSectorVectors[6].X = halfUnitThickness;
            aSectorVectors[6].Y = halfUnitThickness;
            aSectorVectors[7].X = halfUnitThickness;
            aSectorVectors[7].Y = halfUnitHeight;
            aSectorVectors[8].X = -halfUnitThickness;
            aSectorVectors[8].Y = halfUnitHeight;
            aSectorVectors[9].X = -halfUnitThickness;
            aSectorVectors[9].Y = halfUnitThickness;
            aSectorVectors[10].X = -halfUnitWidth;
            aSectorVectors[10].Y = halfUnitThickness;
            aSectorVectors[11].X = -halfUnitWidth;
            aSectorVectors[11].Y = -halfUnitThickness;

            // The outline is only rotated, because its sizes are already in final units; rotation
            // happens about the cross's center.
            Matrix rotMatrix = Matrix.RotationZ((-angle) * (float)Math.PI / 180f);
            for (int i = 0; i < c; i++)
            {
                aSectorVectors[i] = Vector2.TransformCoordinate(aSectorVectors[i], rotMatrix);
            }

            Vector2[] aSectorVectors2 = null;
            int c2 = c;
            if (drawBorder)
            {
                // The outer outline pushes every edge outward by borderWidth. The arm
                // half-thickness, half-width and half-height each grow by bdw, and the point order
                // matches the inner outline index for index.
                float bdw1 = halfUnitThickness + bdw;
                float bdw2 = halfUnitWidth + bdw;
                float bdw3 = halfUnitHeight + bdw;

                aSectorVectors2 = new Vector2[c2];

                aSectorVectors2[0].X = -bdw1;
                aSectorVectors2[0].Y = -bdw1;
                aSectorVectors2[1].X = -bdw1;
                aSectorVectors2[1].Y = -bdw3;
                aSectorVectors2[2].X = bdw1;
                aSectorVectors2[2].Y = -bdw3;
                aSectorVectors2[3].X = bdw1;
                aSectorVectors2[3].Y = -bdw1;
                aSectorVectors2[4].X = bdw2;
                aSectorVectors2[4].Y = -bdw1;
                aSectorVectors2[5].X = bdw2;
                aSectorVectors2[5].Y = bdw1;
                aSectorVectors2[6].X = bdw1;
                aSectorVectors2[6].Y = bdw1;
                aSectorVectors2[7].X = bdw1;
                aSectorVectors2[7].Y = bdw3;
                aSectorVectors2[8].X = -bdw1;
                aSectorVectors2[8].Y = bdw3;
                aSectorVectors2[9].X = -bdw1;
                aSectorVectors2[9].Y = bdw1;
                aSectorVectors2[10].X = -bdw2;
                aSectorVectors2[10].Y = bdw1;
                aSectorVectors2[11].X = -bdw2;
                aSectorVectors2[11].Y = -bdw1;

                for (int i = 0; i < c2; i++)
                {
                    aSectorVectors2[i] = Vector2.TransformCoordinate(aSectorVectors2[i], rotMatrix);
                }
            }

            int numberOfSectors = c;
            int numberOfSectorsBorder = 0;
            if (drawBorder)
            {
                // Each of the 12 outline edges gets a two-triangle quad, so the border adds 24
                // triangles.
                numberOfSectorsBorder = 12 * 2;
            }

            // This is the total vertex count: (12 + 24) · 3 = 108 with a border, or 36 without
            // one.
            returnVector = new Vector2ColorInt[(numberOfSectors + numberOfSectorsBorder) * 3];

            int v = 0;

            // border
            if (drawBorder)
            {
                // Each pair of triangles fills the band between one inner edge and the matching
                // outer edge; index i in both outlines refers to the same corner. The 24 triangles
                // give 72 entries.
                Vector2[] aSimpleTriangles = new Vector2[]
                                                 {
                                                     aSectorVectors2[1],
                                                     aSectorVectors2[2],
                                                     aSectorVectors[2],

                                                     aSectorVectors2[1],
                                                     aSectorVectors[2],
                                                     aSectorVectors[1],

                                                     aSectorVectors2[2],
                                                     aSectorVectors2[3],
                                                     aSectorVectors[2],

                                                     aSectorVectors[2],
                                                     aSectorVectors2[3],
                                                     aSectorVectors[3],

                                                     aSectorVectors2[3],
                                                     aSectorVectors2[4],
                                                     aSectorVectors[4],

                                                     aSectorVectors2[3],
                                                     aSectorVectors[4],
                                                     aSectorVectors[3],

                                                     aSectorVectors2[4],
                                                     aSectorVectors2[5],
                                                     aSectorVectors[4],

                                                     aSectorVectors[4],
                                                     aSectorVectors2[5],
                                                     aSectorVectors[5],

                                                     aSectorVectors[5],
                                                     aSectorVectors2[5],
                                                     aSectorVectors2[6],

                                                     aSectorVectors[6],
                                                     aSectorVectors[5],
                                                     aSectorVectors2[6],

                                                     aSectorVectors2[6],
                                                     aSectorVectors2[7],
                                                     aSectorVectors[7],

                                                     aSectorVectors[6],
                                                     aSectorVectors2[6],
                                                     aSectorVectors[7],

                                                     aSectorVectors[8],
                                                     aSectorVectors2[7],
                                                     aSectorVectors2[8],

                                                     aSectorVectors[8],
                                                     aSectorVectors[7],
                                                     aSectorVectors2[7],

                                                     aSectorVectors2[9],
                                                     aSectorVectors[8],
                                                     aSectorVectors2[8],

                                                     aSectorVectors[9],
                                                     aSectorVectors[8],
                                                     aSectorVectors2[9],

                                                     aSectorVectors[10],
                                                     aSectorVectors2[9],
                                                     aSectorVectors2[10],

                                                     aSectorVectors[10],
                                                     aSectorVectors[9],
                                                     aSectorVectors2[9],

                                                     aSectorVectors2[11],
                                                     aSectorVectors[10],
                                                     aSectorVectors2[10],

                                                     aSectorVectors2[11],
                                                     aSectorVectors[11],
                                                     aSectorVectors[10],

                                                     aSectorVectors2[11],
                                                     aSectorVectors2[0],
                                                     aSectorVectors[11],

                                                     aSectorVectors2[0],
                                                     aSectorVectors[0],
                                                     aSectorVectors[11],

                                                     aSectorVectors2[1],
                                                     aSectorVectors[1],
                                                     aSectorVectors2[0],

                                                     aSectorVectors[1],
                                                     aSectorVectors[0],
                                                     aSectorVectors2[0]
                                                 };
                // The hard-coded 72 equals the length of aSimpleTriangles.
                for (int i = 0, c3 = 72; i < c3; i++)
                {
                    returnVector[v].X = centerPoint.X + aSimpleTriangles[i].X;
                    returnVector[v].Y = centerPoint.Y + aSimpleTriangles[i].Y;
                    // The border vertices fill the front of the buffer, so the fill triangles
                    // follow them.
                    returnVector[v].Color = c1Border;
                    v++;
                }
            }

            // The fill is a fan from the center to each outline edge. Every outline point of the
            // plus can be reached from the center in a straight line inside the shape, so each fan
            // triangle stays within the cross.
            for (int i = 0; i < numberOfSectors; i++)
            {
                returnVector[v].X = centerPoint.X;
                returnVector[v].Y = centerPoint.Y;
                returnVector[v].Color = color1;
                v++;

                returnVector[v].X = centerPoint.X + aSectorVectors[i].X;
                returnVector[v].Y = centerPoint.Y + aSectorVectors[i].Y;
                returnVector[v].Color = c22;
                v++;

                // The last edge wraps back to outline point 0.
                int ni = i + 1;
                if (i == c - 1)
                {
                    ni = 0;
                }

                returnVector[v].X = centerPoint.X + aSectorVectors[ni].X;
                returnVector[v].Y = centerPoint.Y + aSectorVectors[ni].Y;
                returnVector[v].Color = c22;
                v++;
            }

            return returnVector;
        }

        /// <summary>
        /// Builds a crosshair of four narrow wedges whose tips meet at centerPoint, one every 90
        /// degrees. When borderWidth is positive, each wedge also gets a border band beyond its
        /// wide end, written before the wedge fills.
        /// </summary>
        private Vector2ColorInt[] TriangulateCrossAimList(
            PointFloat centerPoint,
            Shape shape,
            bool antialiasing,
            float width,
            float height,
            float borderWidth,
            int colorBorder,
            float angle,
            int color1,
            int color2,
            GradientFillPoint gradientFill)
        {
            int colorCenter = color1;
            int color2AfterPoint = color2;
            // With a Point fill the wedge bases take the center color as well, giving solid
            // wedges.
            if (gradientFill == GradientFillPoint.Point)
            {
                color2AfterPoint = colorCenter;
            }

            int colorEdge = colorBorder;
            int aSectors = 4;
            int aPoints = 3;
            Vector2ColorInt[] returnVector = null;

            // This expresses the border width relative to half the height. For example, height 40
            // and borderWidth 4 give 4 / 40 · 2 = 0.2.
            float borderRelWidth = (borderWidth / height) * 2f;
            bool drawBorder = false;
            if (borderWidth > 0)
            {
                drawBorder = true;
            }

            // The unit wedge has its tip at the origin and its base at y = -1, from x = -0.35 to
            // 0.35.
            Vector2[] aSectorKeyVectors = new Vector2[aPoints];

            aSectorKeyVectors[0].X = 0;
            aSectorKeyVectors[0].Y = 0;
            aSectorKeyVectors[1].X = -0.35f;
            aSectorKeyVectors[1].Y = -1;
            aSectorKeyVectors[2].X = 0.35f;
            aSectorKeyVectors[2].Y = -1;

            // Each wedge is first turned by a multiple of 90°, then scaled, then given the overall
            // rotation. Wedges turned to lie along x are therefore stretched by width/2, and those
            // along y by height/2.
            Matrix TransPointMatrix = Matrix.Scaling((width / 2f), (height / 2f), 0);
            Matrix rotMatrix = Matrix.RotationZ(-angle * (float)Math.PI / 180f);
            Matrix previousRotMatrix = Matrix.Identity;
            Vector2[] aSectorRotVectors = new Vector2[aSectors * aPoints];
            // With four sectors, the step angle is π/2.
            float angInc = 2 * (float)Math.PI / aSectors;

            for (int i = 0; i < aSectors; i++)
            {
                // The three key points are copied into this wedge's slots and then transformed in
                // place.
                aSectorRotVectors[i * aPoints] = aSectorKeyVectors[0];
                aSectorRotVectors[i * aPoints + 1] = aSectorKeyVectors[1];
                aSectorRotVectors[i * aPoints + 2] = aSectorKeyVectors[2];
                aSectorRotVectors[i * aPoints] = Vector2.TransformCoordinate(
                    aSectorRotVectors[i * aPoints],
                    previousRotMatrix * TransPointMatrix * rotMatrix);
                aSectorRotVectors[i * aPoints + 1] = Vector2.TransformCoordinate(
                    aSectorRotVectors[i * aPoints + 1],
                    previousRotMatrix * TransPointMatrix * rotMatrix);
                aSectorRotVectors[i * aPoints + 2] = Vector2.TransformCoordinate(
                    aSectorRotVectors[i * aPoints + 2],
                    previousRotMatrix * TransPointMatrix * rotMatrix);
                // The turn is updated after use, so wedge i is turned by i · 90°.
                previousRotMatrix = SharpDX.Matrix.RotationZ(((i + 1) * angInc));
            }

            Vector2[] aSectorRotVectorsBorder = null;
            if (drawBorder)
            {
                // The base corners are scaled by (1 + borderRelWidth). With height 40 and border
                // 4, the vertical wedges' bases move from 20 to 24 from the center, exactly
                // borderWidth. The horizontal wedges use the same factor on width/2.
                Matrix TransPointMatrix2 = Matrix.Scaling(
                    (width / 2f) * (1 + borderRelWidth),
                    (height / 2f) * (1 + borderRelWidth),
                    0);
                // Only the two base corners of each wedge get outer counterparts, so pV is 2.
                int pV = aPoints - 1;
                aSectorRotVectorsBorder = new Vector2[aSectors * pV];
                previousRotMatrix = Matrix.Identity;
                for (int i = 0; i < aSectors; i++)
                {
                    aSectorRotVectorsBorder[i * pV] = aSectorKeyVectors[1];
                    aSectorRotVectorsBorder[i * pV + 1] = aSectorKeyVectors[2];
                    aSectorRotVectorsBorder[i * pV] = Vector2.TransformCoordinate(
                        aSectorRotVectorsBorder[i * pV],
                        previousRotMatrix * TransPointMatrix2 * rotMatrix);
                    aSectorRotVectorsBorder[i * pV + 1] = Vector2.TransformCoordinate(
                        aSectorRotVectorsBorder[i * pV + 1],
                        previousRotMatrix * TransPointMatrix2 * rotMatrix);
                    previousRotMatrix = SharpDX.Matrix.RotationZ(((i + 1) * angInc));
                }
            }

            // This counts vertices, not sectors: 4 · 3 = 12 for the wedges, plus 4 · 2 · 3 = 24
            // for the border.
            int numberOfSectors = aSectors * 3;
            if (drawBorder)
            {
                numberOfSectors = numberOfSectors + (aSectors * 2 * 3);
            }

            returnVector = new Vector2ColorInt[numberOfSectors];

            // BORDER
            int v = 0;
            if (drawBorder)
            {
                v = 0;
                // In aSectorRotVectors, wedge i's base corners sit at 3i+1 and 3i+2, after its tip
                // at 3i. So j starts at 1 and steps by 3, while k steps by 2 through the
                // two-per-wedge border array.
                int j = 1;
                int k = 0;
                for (int i = 0; i < aSectors; i++)
                {
                    // The two triangles (outer k, outer k+1, inner j+1) and (outer k, inner j+1,
                    // inner j) cover the quad beyond each wedge's base. The wedge sides get no
                    // border.
                    returnVector[v].X = centerPoint.X + aSectorRotVectorsBorder[k].X;
                    returnVector[v].Y = centerPoint.Y + aSectorRotVectorsBorder[k].Y;
                    returnVector[v].Color = colorEdge;
                    v++;
                    returnVector[v].X = centerPoint.X + aSectorRotVectorsBorder[k + 1].X;
                    returnVector[v].Y = centerPoint.Y + aSectorRotVectorsBorder[k + 1].Y;
                    returnVector[v].Color = colorEdge;
                    v++;
                    returnVector[v].X = centerPoint.X + aSectorRotVectors[j + 1].X;
                    returnVector[v].Y = centerPoint.Y + aSectorRotVectors[j + 1].Y;
                    returnVector[v].Color = colorEdge;
                    v++;
                    returnVector[v].X = centerPoint.X + aSectorRotVectorsBorder[k].X;
                    returnVector[v].Y = centerPoint.Y + aSectorRotVectorsBorder[k].Y;
                    returnVector[v].Color = colorEdge;
                    v++;
                    returnVector[v].X = centerPoint.X + aSectorRotVectors[j + 1].X;
                    returnVector[v].Y = centerPoint.Y + aSectorRotVectors[j + 1].Y;
                    returnVector[v].Color = colorEdge;
                    v++;
                    returnVector[v].X = centerPoint.X + aSectorRotVectors[j].X;
                    returnVector[v].Y = centerPoint.Y + aSectorRotVectors[j].Y;
                    returnVector[v].Color = colorEdge;
                    v++;
                    k = k + 2;
                    j = j + 3;
                }
            }

            // Each wedge is one triangle: the tip takes colorCenter and the two base corners take
            // color2AfterPoint.
            for (int i = 0; i < aSectors; i++)
            {
                returnVector[v].X = centerPoint.X + aSectorRotVectors[i * aPoints].X;
                returnVector[v].Y = centerPoint.Y + aSectorRotVectors[i * aPoints].Y;
                returnVector[v].Color = colorCenter;
                v++;

                returnVector[v].X = centerPoint.X + aSectorRotVectors[i * aPoints + 1].X;
                returnVector[v].Y = centerPoint.Y + aSectorRotVectors[i * aPoints + 1].Y;
                returnVector[v].Color = color2AfterPoint;
                v++;

                returnVector[v].X = centerPoint.X + aSectorRotVectors[i * aPoints + 2].X;
                returnVector[v].Y = centerPoint.Y + aSectorRotVectors[i * aPoints + 2].Y;
                returnVector[v].Color = color2AfterPoint;
                v++;
            }

            return returnVector;
        }

        /// <summary>
        /// Builds the outline of a triangle as a band between an outer triangle and an inner one
        /// shrunk by borderWidth, all in color1. The inner corner offsets are returned through
        /// edge.
        /// </summary>
        private Vector2ColorInt[] TriangulateTriangleList(
            PointFloat centerPoint,
            Shape shape,
            TextureUVBase texture,
            bool antialiasing,
            float width,
            float height,
            float borderWidth,
            float angle,
            out Vector2[] edge,
            int color1)
        {
            int aSectors = 3;
            int c = color1;
            // (0,-1) is turned by 0°, 120° and 240°, so the first corner points up.
            Vector2 initVec = new Vector2(0, -1);
            // The factor is 2/π ≈ 0.6366. For example, width = height = 30 with borderWidth 3 put
            // outer corner 0 at (0, -19.1) and inner corner 0 at (0, -24 · 0.6366) ≈ (0, -15.3)
            // before rotation.
            float sqrt3 = ((float)((1 / Math.PI) * 2));
            Matrix scaleMatrix = Matrix.Scaling(width * sqrt3, height * sqrt3, 0);
            // Both inner dimensions lose twice the border width before the same factor is applied.
            Matrix smallScale = Matrix.Scaling(
                (width - (borderWidth * 2)) * sqrt3,
                (height - (borderWidth * 2)) * sqrt3,
                0);
            Matrix rotMatrix = Matrix.RotationZ((-angle) * (float)Math.PI / 180f);
            Vector2[] aSectorVectors = new Vector2[aSectors];
            Vector2[] aSectorVectors2 = new Vector2[aSectors];
            for (int i = 0; i < aSectors; i++)
            {
                // Each corner is turned by 0°, 120° or 240° before scaling, so the inner and outer
                // corners of the same index lie on the same ray from the center.
                Matrix previousRotMatrix = SharpDX.Matrix.RotationZ((i * 2 * (float)Math.PI / aSectors));
                aSectorVectors[i] = Vector2.TransformCoordinate(initVec, previousRotMatrix);
                aSectorVectors[i] = Vector2.TransformCoordinate(aSectorVectors[i], scaleMatrix * rotMatrix);
                aSectorVectors2[i] = Vector2.TransformCoordinate(initVec, previousRotMatrix);
                aSectorVectors2[i] = Vector2.TransformCoordinate(aSectorVectors2[i], smallScale * rotMatrix);
            }

            // edge receives the inner corners as offsets from centerPoint.
            edge = aSectorVectors2;

            int vPoint = 0;
            // There are 18 vertices: six triangles, two per side of the band.
            Vector2ColorInt[] returnVector = new Vector2ColorInt[18];
            // These two triangles, (O0, I1, I0) and (O0, O1, I1), fill the band along the side
            // between corners 0 and 1.
            returnVector[vPoint].X = centerPoint.X + aSectorVectors[0].X;
            returnVector[vPoint].Y = centerPoint.Y + aSectorVectors[0].Y;
            returnVector[vPoint++].Color = c;
            returnVector[vPoint].X = centerPoint.X + aSectorVectors2[1].X;
            returnVector[vPoint].Y = centerPoint.Y + aSectorVectors2[1].Y;
            returnVector[vPoint++].Color = c;
            returnVector[vPoint].X = centerPoint.X + aSectorVectors2[0].X;
            returnVector[vPoint].Y = centerPoint.Y + aSectorVectors2[0].Y;
            returnVector[vPoint++].Color = c;
            returnVector[vPoint].X = centerPoint.X + aSectorVectors[0].X;
            returnVector[vPoint].Y = centerPoint.Y + aSectorVectors[0].Y;
            returnVector[vPoint++].Color = c;
            returnVector[vPoint].X = centerPoint.X + aSectorVectors[1].X;
            returnVector[vPoint].Y = centerPoint.Y + aSectorVectors[1].Y;
            returnVector[vPoint++].Color = c;
            returnVector[vPoint].X = centerPoint.X + aSectorVectors2[1].X;
            returnVector[vPoint].Y = centerPoint.Y + aSectorVectors2[1].Y;
            returnVector[vPoint++].Color = c;
            // These two triangles, (O0, I0, I2) and (O0, I2, O2), fill the band along the side
            // between corners 0 and 2.
            returnVector[vPoint].X = centerPoint.X + aSectorVectors[0].X;
            returnVector[vPoint].Y = centerPoint.Y + aSectorVectors[0].Y;
            returnVector[vPoint++].Color = c;
            returnVector[vPoint].X = centerPoint.X + aSectorVectors2[0].X;
            returnVector[vPoint].Y = centerPoint.Y + aSectorVectors2[0].Y;
            returnVector[vPoint++].Color = c;
            returnVector[vPoint].X = centerPoint.X + aSectorVectors2[2].X;
            returnVector[vPoint].Y = centerPoint.Y + aSectorVectors2[2].Y;
            returnVector[vPoint++].Color = c;
            returnVector[vPoint].X = centerPoint.X + aSectorVectors[0].X;
            returnVector[vPoint].Y = centerPoint.Y + aSectorVectors[0].Y;
            returnVector[vPoint++].Color = c;
            returnVector[vPoint].X = centerPoint.X + aSectorVectors2[2].X;
            returnVector[vPoint].Y = centerPoint.Y + aSectorVectors2[2].Y;
            returnVector[vPoint++].Color = c;
            returnVector[vPoint].X = centerPoint.X + aSectorVectors[2].X;
            returnVector[vPoint].Y = centerPoint.Y + aSectorVectors[2].Y;
            returnVector[vPoint++].Color = c;
            // These two triangles, (I2, I1, O1) and (I2, O1, O2), fill the band along the side
            // between corners 1 and 2.
            returnVector[vPoint].X = centerPoint.X + aSectorVectors2[2].X;
            returnVector[vPoint].Y = centerPoint.Y + aSectorVectors2[2].Y;
            returnVector[vPoint++].Color = c;
            returnVector[vPoint].X = centerPoint.X + aSectorVectors2[1].X;
            returnVector[vPoint].Y = centerPoint.Y + aSectorVectors2[1].Y;
            returnVector[vPoint++].Color = c;
            returnVector[vPoint].X = centerPoint.X + aSectorVectors[1].X;
            returnVector[vPoint].Y = centerPoint.Y + aSectorVectors[1].Y;
            returnVector[vPoint++].Color = c;
            returnVector[vPoint].X = centerPoint.X + aSectorVectors2[2].X;
            returnVector[vPoint].Y = centerPoint.Y + aSectorVectors2[2].Y;
            returnVector[vPoint++].Color = c;
            returnVector[vPoint].X = centerPoint.X + aSectorVectors[1].X;
            returnVector[vPoint].Y = centerPoint.Y + aSectorVectors[1].Y;
            returnVector[vPoint++].Color = c;
            returnVector[vPoint].X = centerPoint.X + aSectorVectors[2].X;
            returnVector[vPoint].Y = centerPoint.Y + aSectorVectors[2].Y;
            returnVector[vPoint++].Color = c;
            return returnVector;
        }

        /// <summary>
        /// Turns three corner offsets into triangle vertices around centerPoint. Linear and Point
        /// fills, or equal colors, give one triangle with per-corner colors chosen by
        /// gradientDirection; any other fill mode gives a fan of three triangles from the center.
        /// </summary>
        private Vector2ColorInt[] TriangulateTriangleListInner(
            PointFloat centerPoint,
            Shape shape,
            TextureUVBase texture,
            bool antialiasing,
            float width,
            float height,
            float borderWidth,
            float angle,
            Vector2[] aSectorVectors,
            int color1,
            int color2,
            GradientFillPoint gradientFill,
            Direction gradientDirection)
        {
            int aSectors = 3;
            Vector2ColorInt[] returnVector = null;

            int v = 0;
            // The else branch runs only when the fill mode is neither Linear nor Point and the two
            // colors differ.
            if (gradientFill == GradientFillPoint.Linear || gradientFill == GradientFillPoint.Point || color1 == color2)
            {
                // Gradient Fill...
                int c1 = color1;
                int c2 = color2;
                // Because && binds tighter than ||, this reads as (Linear with Direction.None) or
                // Point. Both collapse the gradient to color1.
                if (gradientFill == GradientFillPoint.Linear && gradientDirection == Direction.None || gradientFill == GradientFillPoint.Point)
                {
                    c2 = c1;
                }

                // Corner 0 gets c1 and corners 1 and 2 get c2. This mapping also covers Down,
                // Vertical and None, and any direction not tested below.
                int c1v0 = c1;
                int c1v1 = c2;
                int c1v2 = c2;
                // Up mirrors the default, so corner 0 gets c2 and the other two corners get c1.
                if (gradientDirection == Direction.Up)
                {
                    c1v0 = c2; // reverse direction from up to down
                    c1v1 = c1;
                    c1v2 = c1;
                }
                else if (gradientDirection == Direction.Right || gradientDirection == Direction.Horizontal)
                {
                    c1v0 = c1;
                    c1v1 = c2;
                    c1v2 = c1;
                }
                else if (gradientDirection == Direction.Left)
                {
                    c1v0 = c1;
                    c1v1 = c1;
                    c1v2 = c2;
                }

                // The gradient path emits a single triangle of three vertices.
                returnVector = new Vector2ColorInt[aSectors];
                returnVector[v].X = centerPoint.X + aSectorVectors[0].X;
                returnVector[v].Y = centerPoint.Y + aSectorVectors[0].Y;
                returnVector[v].Color = c1v0;
                v++;

                returnVector[v].X = centerPoint.X + aSectorVectors[1].X;
                returnVector[v].Y = centerPoint.Y + aSectorVectors[1].Y;
                returnVector[v].Color = c1v1;
                v++;

                returnVector[v].X = centerPoint.X + aSectorVectors[2].X;
                returnVector[v].Y = centerPoint.Y + aSectorVectors[2].Y;
                returnVector[v].Color = c1v2;
                v++;
            }
            else
            {
                // This fan has the center in color1 and every corner in color2, giving 9 vertices
                // that blend from the middle outward.
                int c = color1;
                int c2 = color2;
                returnVector = new Vector2ColorInt[aSectors * 3];
                for (int i = 0; i < aSectors; i++)
                {
                    returnVector[v].X = centerPoint.X;
                    returnVector[v].Y = centerPoint.Y;
                    returnVector[v].Color = c;
                    v++;

                    returnVector[v].X = centerPoint.X + aSectorVectors[i].X;
                    returnVector[v].Y = centerPoint.Y + aSectorVectors[i].Y;
                    returnVector[v].Color = c2;
                    v++;

                    int ni = i + 1;
                    if (i == aSectors - 1)
                    {
                        ni = 0;
                    }

                    returnVector[v].X = centerPoint.X + aSectorVectors[ni].X;
                    returnVector[v].Y = centerPoint.Y + aSectorVectors[ni].Y;
                    returnVector[v].Color = c2;
                    v++;
                }
            }

            return returnVector;
        }

        /// <summary>
        /// Builds a filled triangle with the same corner geometry as the outer triangle of the
        /// outline overload, without a border. It then lets TriangulateTriangleListInner pick
        /// colors and emit the vertices.
        /// </summary>
        private Vector2ColorInt[] TriangulateTriangleList(
            PointFloat centerPoint,
            Shape shape,
            TextureUVBase texture,
            bool antialiasing,
            float width,
            float height,
            float borderWidth,
            float angle,
            int color1,
            int color2,
            GradientFillPoint gradientFill,
            Direction gradientDirection)
        {
            int aSectors = 3;
            Vector2 initVec = new Vector2(0, -1);
            // This is the same 2/π scale factor used by the outline overload, so a filled and an
            // outlined triangle of equal size line up.
            float sqrt3 = ((float)((1 / Math.PI) * 2));
            Matrix scaleMatrix = Matrix.Scaling(width * sqrt3, height * sqrt3, 0);
            Matrix rotMatrix = Matrix.RotationZ((-angle) * (float)Math.PI / 180f);
            Vector2[] aSectorVectors = new Vector2[aSectors];
            for (int i = 0; i < aSectors; i++)
            {
                // Corner i is the unit vector (0,-1) turned by i · 120°; scaling and the overall
                // rotation follow.
                Matrix previousRotMatrix = SharpDX.Matrix.RotationZ((i * 2 * (float)Math.PI / aSectors));
                aSectorVectors[i] = Vector2.TransformCoordinate(initVec, previousRotMatrix);
                aSectorVectors[i] = Vector2.TransformCoordinate(aSectorVectors[i], scaleMatrix * rotMatrix);
            }

            // The corner offsets exclude centerPoint; the inner method adds it.
            return this.TriangulateTriangleListInner(
                centerPoint,
                shape,
                texture,
                antialiasing,
                width,
                height,
                borderWidth,
                angle,
                aSectorVectors,
                color1,
                color2,
                gradientFill,
                gradientDirection);
        }

        /// <summary>
        /// Turns four rectangle corner offsets into triangle vertices around centerPoint. The
        /// corners are expected in the order (+x,-y), (+x,+y), (-x,+y), (-x,-y). Gradient fills or
        /// equal colors give two triangles with per-corner colors; any other fill mode gives a
        /// four-triangle fan from the center.
        /// </summary>
        private Vector2ColorInt[] TriangulateRectListInner(
            PointFloat centerPoint,
            Shape shape,
            TextureUVBase texture,
            bool antialiasing,
            float width,
            float height,
            float borderWidth,
            float angle,
            Vector2[] aSectorVectors,
            int color1,
            int color2,
            GradientFillPoint newFillPoint,
            Direction gradientDirection)
        {
            int c1 = color1;
            int c2 = color2;

            int aSectors = 4;
            Vector2ColorInt[] returnVector = null;

            // gradient fill and no gradient fill ...
            if ((newFillPoint == GradientFillPoint.Linear && gradientDirection == Direction.None)
                || newFillPoint == GradientFillPoint.Point)
            {
                c2 = c1;
            }

            // The fan branch below runs only when the fill mode is neither Linear nor Point and
            // the two colors differ.
            if (newFillPoint == GradientFillPoint.Linear || newFillPoint == GradientFillPoint.Point || color1 == color2)
            {
                // c colors corner 3, csu corner 0, cu corner 2 and csubu corner 1. By default the
                // -y corners 3 and 0 get c1 and the +y corners 2 and 1 get c2.
                int c = c1;
                int cu = c2;
                int csu = c1;
                int csubu = c2;
                if (gradientDirection == Direction.Down || gradientDirection == Direction.Vertical)
                {
                    c = c1;
                    cu = c2;
                    csu = c1;
                    csubu = c2;
                }
                else if (gradientDirection == Direction.Up)
                {
                    c = c2;
                    cu = c1;
                    csu = c2;
                    csubu = c1;
                }
                else if (gradientDirection == Direction.Right || gradientDirection == Direction.Horizontal)
                {
                    c = c1;
                    cu = c1;
                    csu = c2;
                    csubu = c2;
                }
                else if (gradientDirection == Direction.Left)
                {
                    c = c2;
                    cu = c2;
                    csu = c1;
                    csubu = c1;
                }

                // The first triangle is corners 3, 0 and 2, and the second is corners 0, 1 and 2.
                // Both share the diagonal from corner 0 to corner 2 and together cover the whole
                // rectangle.
                float aX = aSectorVectors[3].X;
                float bX = aSectorVectors[0].X;
                float cX = aSectorVectors[2].X;
                float aY = aSectorVectors[3].Y;
                float bY = aSectorVectors[0].Y;
                float cY = aSectorVectors[2].Y;
                float bXx = aSectorVectors[0].X;
                float dX = aSectorVectors[1].X;
                float cXx = aSectorVectors[2].X;
                float bYy = aSectorVectors[0].Y;
                float dY = aSectorVectors[1].Y;
                float cYy = aSectorVectors[2].Y;
                int a = 2;
                int b = 3;
                // The gradient path writes six vertices, two triangles of three.
                returnVector = new Vector2ColorInt[a * b];
                int v = 0;
                returnVector[v].X = centerPoint.X + aX;
                returnVector[v].Y = centerPoint.Y + aY;
                returnVector[v].Color = c;
                v++;

                returnVector[v].X = centerPoint.X + bX;
                returnVector[v].Y = centerPoint.Y + bY;
                returnVector[v].Color = csu;
                v++;

                returnVector[v].X = centerPoint.X + cX;
                returnVector[v].Y = centerPoint.Y + cY;
                returnVector[v].Color = cu;
                v++;

                returnVector[v].X = centerPoint.X + bXx;
                returnVector[v].Y = centerPoint.Y + bYy;
                returnVector[v].Color = csu;
                v++;


                returnVector[v].X = centerPoint.X + dX;
                returnVector[v].Y = centerPoint.Y + dY;
                returnVector[v].Color = csubu;
                v++;

                returnVector[v].X = centerPoint.X + cXx;
                returnVector[v].Y = centerPoint.Y + cYy;
                returnVector[v].Color = cu;
                v++;
            }
            else
            {
                // This fan has the center in color1 and every corner in color2, giving 12
                // vertices. The last triangle wraps from corner 3 back to corner 0.
                int c = color1;
                int c2_ = color2;
                returnVector = new Vector2ColorInt[aSectors * 3];
                int v = 0;
                for (int i = 0; i < aSectors; i++)
                {
                    returnVector[v].X = centerPoint.X;
                    returnVector[v].Y = centerPoint.Y;
                    returnVector[v].Color = c;
                    v++;

                    returnVector[v].X = centerPoint.X + aSectorVectors[i].X;
                    returnVector[v].Y = centerPoint.Y + aSectorVectors[i].Y;
                    returnVector[v].Color = c2_;
                    v++;

                    int ni = i + 1;
                    if (i == aSectors - 1)
                    {
                        ni = 0;
                    }

                    returnVector[v].X = centerPoint.X + aSectorVectors[ni].X;
                    returnVector[v].Y = centerPoint.Y + aSectorVectors[ni].Y;
                    returnVector[v].Color = c2_;
                    v++;
                }
            }

            return returnVector;
        }
    }
}
