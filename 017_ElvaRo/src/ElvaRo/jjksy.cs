/*
 * Builds flat triangle-vertex arrays that draw a marker shape at each of many points: elliptical
 * rings and their fan fill, plus-shaped crosses, four-wedge stars and flags on poles. It also has
 * small helpers for swapping two values, counting a circular index range and intersecting two
 * segments. Each shape method first builds its outline offsets once around the origin. It scales
 * them, applies a rotation given in degrees, and then adds the same offsets to every input point,
 * writing three consecutive vertices per triangle. The ring builder returns its inner outline
 * through an out parameter, and passing that array to mtqhk as shapePoints fills the ring's
 * interior with a fan whose rim uses exactly the same offsets as the ring's inner edge.
 */
using System;
using ElvaRo.RenderingDefinitions;
using SharpDX;

namespace ElvaRo
{
    /// <summary>
    /// Holds no state. Each method depends only on its arguments and returns a newly allocated
    /// array or a value.
    /// </summary>
    class jjksy
    {
        /// <summary>
        /// Returns array of triangles (3 last tridims of tridims) which form a filled hexagon image
        /// </summary>
        public static jjknu[] mtqhj(
            jjknu[] points, 
            float width, float height, float rotation, 
            int color, float thickness, out Vector2[] innerPoints)
        {
            // Builds, for every point, a band between two concentric ellipses, split into
            // segmentCount quads of two triangles each. The segment count grows with the square
            // root of the size, so larger rings get more corners: width 10 and height 6 give 4 + 2
            // * 4 = 12 segments, and any size gets at least 4.
            int segmentCount = 4 + (2 * (int)Math.Sqrt(height + width));
            int colorValue = color;

            jjknu[] res = null;

            // The unit vector (1, 0), turned by rotation0, gives the point on the unit circle at
            // the current segment's angle.
            Vector2 origVector = new Vector2(1, 0);
            // The outer edge has semi-axes width/2 and height/2. scale2 pulls each semi-axis in by
            // thickness for the inner edge, so width 10 and thickness 1 give an outer x radius of
            // 5 and an inner one of 4.
            Matrix scale = Matrix.Scaling(width / 2f, height / 2f, 0);
            Matrix scale2 = Matrix.Scaling(
                (width - thickness * 2f) / 2f, 
                (height - thickness * 2f) / 2f, 0);
            Matrix rotation0 = Matrix.Identity;
            // Degrees are converted to radians and negated, so a positive rotation turns the shape
            // against RotationZ's positive direction.
            Matrix rotation1 = Matrix.RotationZ((-rotation) * (float)Math.PI / 180);
            Vector2[] dot = new Vector2[segmentCount];
            Vector2[] dot2 = new Vector2[segmentCount];

            for (int segment = 0; segment < segmentCount; segment++)
            {
                // SharpDX transforms row vectors, so this product applies the segment angle first,
                // then the elliptical scaling, then the overall rotation. Scaling before the angle
                // would put every point on the x axis, and rotating before scaling would tilt the
                // ellipse in the wrong frame.
                dot2[segment] = Vector2.TransformCoordinate(
                    origVector, rotation0 * scale2 * rotation1);
                dot[segment] = Vector2.TransformCoordinate(
                    origVector, rotation0 * scale * rotation1);
                // The angle is updated after use, so segment 0 sits at angle 0 and segment k at k
                // * 2π / segmentCount; with 12 segments that is every 30 degrees.
                rotation0 = Matrix.RotationZ((segment + 1) * 2 * (float)Math.PI / segmentCount);
            }

            // The inner outline is returned as offsets from the center, not moved to any point,
            // which lets one array serve every point in mtqhk.
            innerPoints = dot2;

            int pointCount = points.Length;
            // Six vertices per segment per point: two triangles covering the quad between the
            // inner and outer edges.
            res = new jjknu[pointCount * segmentCount * 3 * 2];
            int index = 0;
            for (int pointIndex = 0; pointIndex < pointCount; pointIndex++)
            {
                for (int segment = 0; segment < segmentCount; segment++)
                {
                    jjknu point = points[pointIndex];
                    int nextSegment = segment + 1;
                    // The last segment pairs with segment 0, which closes the ring without a gap.
                    if (segment == segmentCount - 1)
                    {
                        nextSegment = 0;
                    }

                    // First triangle: inner corner k, outer corner k, inner corner k+1. Every
                    // vertex gets the same color.
                    res[index].mtpzo = point.mtpzo + dot2[segment].X;
                    res[index].mtpzp = point.mtpzp + dot2[segment].Y;
                    res[index].mtpzj = colorValue;
                    index++;
                    res[index].mtpzo = point.mtpzo + dot[segment].X;
                    res[index].mtpzp = point.mtpzp + dot[segment].Y;
                    res[index].mtpzj = colorValue;
                    index++;
                    res[index].mtpzo = point.mtpzo + dot2[nextSegment].X;
                    res[index].mtpzp = point.mtpzp + dot2[nextSegment].Y;
                    res[index].mtpzj = colorValue;
                    index++;

                    // Second triangle: outer corner k, outer corner k+1, inner corner k+1.
                    // Together with the first, it covers the quad between edges k and k+1.
                    res[index].mtpzo = point.mtpzo + dot[segment].X;
                    res[index].mtpzp = point.mtpzp + dot[segment].Y;
                    res[index].mtpzj = colorValue;
                    index++;
                    res[index].mtpzo = point.mtpzo + dot[nextSegment].X;
                    res[index].mtpzp = point.mtpzp + dot[nextSegment].Y;
                    res[index].mtpzj = colorValue;
                    index++;
                    res[index].mtpzo = point.mtpzo + dot2[nextSegment].X;
                    res[index].mtpzp = point.mtpzp + dot2[nextSegment].Y;
                    res[index].mtpzj = colorValue;
                    index++;
                }
            }

            return res;
        }

        /// <summary>
        /// Same ring construction as the overload above, for position-only points. It writes only X
        /// and Y, so the output carries no color, but the layout of six vertices per segment per
        /// point is identical.
        /// </summary>
        public static ElvaRo.RenderingDefinitions.PointFloat[] mtqhj(
            ElvaRo.RenderingDefinitions.PointFloat[] points,
            float width, float height, float rotation,
            int color, float thickness, out Vector2[] innerPoints)
        {
            int segmentCount = 4 + (2 * (int)Math.Sqrt(height + width));

            ElvaRo.RenderingDefinitions.PointFloat[] res = null;

            Vector2 origVector = new Vector2(1, 0);
            Matrix scale = Matrix.Scaling(width / 2f, height / 2f, 0);
            Matrix scale2 = Matrix.Scaling(
                (width - thickness * 2f) / 2f,
                (height - thickness * 2f) / 2f, 0);
            Matrix rotation0 = Matrix.Identity;
            Matrix rotation1 = Matrix.RotationZ((-rotation) * (float)Math.PI / 180);
            Vector2[] dot = new Vector2[segmentCount];
            Vector2[] dot2 = new Vector2[segmentCount];

            for (int segment = 0; segment < segmentCount; segment++)
            {
                dot2[segment] = Vector2.TransformCoordinate(
                    origVector, rotation0 * scale2 * rotation1);
                dot[segment] = Vector2.TransformCoordinate(
                    origVector, rotation0 * scale * rotation1);
                rotation0 = Matrix.RotationZ((segment + 1) * 2 * (float)Math.PI / segmentCount);
            }

            innerPoints = dot2;

            int pointCount = points.Length;
            res = new ElvaRo.RenderingDefinitions.PointFloat[pointCount * segmentCount * 3 * 2];
            int index = 0;
            for (int pointIndex = 0; pointIndex < pointCount; pointIndex++)
            {
                for (int segment = 0; segment < segmentCount; segment++)
                {
                    ElvaRo.RenderingDefinitions.PointFloat point = points[pointIndex];
                    int nextSegment = segment + 1;
                    if (segment == segmentCount - 1)
                    {
                        nextSegment = 0;
                    }
                    res[index].X = point.X + dot2[segment].X;
                    res[index].Y = point.Y + dot2[segment].Y;
                    index++;
                    res[index].X = point.X + dot[segment].X;
                    res[index].Y = point.Y + dot[segment].Y;
                    index++;
                    res[index].X = point.X + dot2[nextSegment].X;
                    res[index].Y = point.Y + dot2[nextSegment].Y;
                    index++;

                    res[index].X = point.X + dot[segment].X;
                    res[index].Y = point.Y + dot[segment].Y;
                    index++;
                    res[index].X = point.X + dot[nextSegment].X;
                    res[index].Y = point.Y + dot[nextSegment].Y;
                    index++;
                    res[index].X = point.X + dot2[nextSegment].X;
                    res[index].Y = point.Y + dot2[nextSegment].Y;
                    index++;
                }
            }

            return res;
        }

        /// <summary>
        /// Fills a shape around each point with a triangle fan. There is one triangle per
        /// consecutive pair of shapePoints, with the center vertex in colorA and both rim vertices
        /// in colorB. The output depends only on points, colorA, colorB, fillStyle and shapePoints.
        /// Passing mtqhj's innerPoints fills the inside of the ring it built.
        /// </summary>
        public static jjknv[] mtqhk(ElvaRo.RenderingDefinitions.PointFloat[] points,
            float width, float height, float rotation, int colorA, int colorB, float thickness,
            jjkms fillStyle, Vector2[] shapePoints
            )
        {
            int pointCount = points.Length;   // Points count to plot
            int shapeCount = shapePoints.Length;   // Hexagon quads per each point

            // With 12 shape points and 5 points, this is 12 * 5 * 3 = 180 vertices.
            jjknv[] res = new jjknv[pointCount * shapeCount * 3];   // needed to colorize each traingle in hexagon

            int colA = colorA;
            int colB = colorB;
            // With fillStyle mtsjp, the rim takes the center color, so each fan is a single solid
            // color.
            if (fillStyle == jjkms.mtsjp)
            {
                colB = colA;
            }

            int resIndex = 0;
            for (int i = 0; i < pointCount; i++)
            {
                for (int trIndex = 0; trIndex < shapeCount; trIndex++)
                {
                    RenderingDefinitions.PointFloat currPoint = points[i];

                    res[resIndex].mtpzo = currPoint.X;
                    res[resIndex].mtpzp = currPoint.Y;
                    res[resIndex].mtpzj = colA;
                    resIndex++;

                    res[resIndex].mtpzo = currPoint.X + shapePoints[trIndex].X;    // most right pt
                    res[resIndex].mtpzp = currPoint.Y + shapePoints[trIndex].Y;
                    res[resIndex].mtpzj = colB;
                    resIndex++;

                    // The last rim point pairs with the first, closing the fan.
                    int ind4 = trIndex + 1;
                    if (trIndex == shapeCount - 1)
                    {
                        ind4 = 0;
                    }
                    res[resIndex].mtpzo = currPoint.X + shapePoints[ind4].X;
                    res[resIndex].mtpzp = currPoint.Y + shapePoints[ind4].Y;
                    res[resIndex].mtpzj = colB;
                    resIndex++;
                }
            }

            return res;
        }
        /// <summary>
        /// Returns array of triangles (3 last tridims of tridims) which form a filled flag image
        /// </summary>
        public static jjknv[] mtqhl(
            ElvaRo.RenderingDefinitions.PointFloat[] points,
            float width, float height, float rotation,
            jjkls colorsA, jjkls colorsB, jjkls borderColors, float borderWidth, jjkms fillStyle)
        {
            // Builds a twelve-corner plus-shaped outline. Its arms are 2 * sizeFactor thick and
            // reach height/2 vertically and width/2 horizontally. It fills the outline with a
            // 12-triangle fan from the center and can add a border band borderWidth thick around
            // it. The fan is valid because every corner can be seen from the center. Colors are
            // read from the jjkls arguments at each point's index.
            float sizeFactor = 1.5f;
            float yOff = height / 2f;    // Y offset to avoid crossing with bar
            float xOff = width / 2f;    // X offset to shift flag to the side

            jjkls colorsDefaultA = colorsA;
            jjkls colorsDefaultB = colorsB;
            if (fillStyle == jjkms.mtsjp)
            {
                colorsDefaultB = colorsDefaultA;
            }
            // Any borderWidth of zero or below turns the border band off, and the output then
            // holds only the fan.
            bool isBorder = borderWidth > 0;
            jjkls colorsBorder = borderColors;
            float borderSize = borderWidth;

            int iCount = points.Length;

            jjknv[] res = null;

            int pointsInQuad = 12;
            // Corners are listed in order around the outline. With width 20 and height 10 they are
            // (-1.5,-1.5), (-1.5,-5), (1.5,-5), (1.5,-1.5), (10,-1.5), (10,1.5), (1.5,1.5),
            // (1.5,5), (-1.5,5), (-1.5,1.5), (-10,1.5), (-10,-1.5).
            Vector2[] whitePoints = new Vector2[pointsInQuad];
            whitePoints[0].X = -sizeFactor; whitePoints[0].Y = -sizeFactor;
            whitePoints[1].X = -sizeFactor; whitePoints[1].Y = -yOff;
            whitePoints[2].X = sizeFactor; whitePoints[2].Y = -yOff;
            whitePoints[3].X = sizeFactor; whitePoints[3].Y = -sizeFactor;
            whitePoints[4].X = xOff; whitePoints[4].Y = -sizeFactor;
            whitePoints[5].X = xOff; whitePoints[5].Y = sizeFactor;
            whitePoints[6].X = sizeFactor; whitePoints[6].Y = sizeFactor;
            whitePoints[7].X = sizeFactor; whitePoints[7].Y = yOff;
            whitePoints[8].X = -sizeFactor; whitePoints[8].Y = yOff;
            whitePoints[9].X = -sizeFactor; whitePoints[9].Y = sizeFactor;
            whitePoints[10].X = -xOff; whitePoints[10].Y = sizeFactor;
            whitePoints[11].X = -xOff; whitePoints[11].Y = -sizeFactor;

            // Rotate each point by rotation angle
            Matrix rotationMatrix = Matrix.RotationZ((-rotation) * (float)Math.PI / 180);
            // The rotation is applied once to the shared offsets, not per point.
            for (int i = 0; i < pointsInQuad; i++)
            {
                whitePoints[i] = Vector2.TransformCoordinate(
                    whitePoints[i], rotationMatrix);
            }

            // get white points with border and then rotate them
            Vector2[] borderPoints = null;
            int pointsInQuadBorder = pointsInQuad;
            if (isBorder)
            {
                // The border outline keeps the same corner order, with every extent pushed out by
                // borderWidth. Corner k of both outlines therefore face each other, which the
                // border triangle table relies on.
                float borderSizeSF = sizeFactor + borderSize;
                float xOffBorder = xOff + borderSize;
                float yOffBorder = yOff + borderSize;

                borderPoints = new Vector2[pointsInQuadBorder];
                borderPoints[0].X = -borderSizeSF; borderPoints[0].Y = -borderSizeSF;
                borderPoints[1].X = -borderSizeSF; borderPoints[1].Y = -yOffBorder;
                borderPoints[2].X = borderSizeSF; borderPoints[2].Y = -yOffBorder;
                borderPoints[3].X = borderSizeSF; borderPoints[3].Y = -borderSizeSF;
                borderPoints[4].X = xOffBorder; borderPoints[4].Y = -borderSizeSF;
                borderPoints[5].X = xOffBorder; borderPoints[5].Y = borderSizeSF;
                borderPoints[6].X = borderSizeSF; borderPoints[6].Y = borderSizeSF;
                borderPoints[7].X = borderSizeSF; borderPoints[7].Y = yOffBorder;
                borderPoints[8].X = -borderSizeSF; borderPoints[8].Y = yOffBorder;
                borderPoints[9].X = -borderSizeSF; borderPoints[9].Y = borderSizeSF;
                borderPoints[10].X = -xOffBorder; borderPoints[10].Y = borderSizeSF;
                borderPoints[11].X = -xOffBorder; borderPoints[11].Y = -borderSizeSF;

                for (int i = 0; i < pointsInQuadBorder; i++)
                {
                    borderPoints[i] = Vector2.TransformCoordinate(
                        borderPoints[i], rotationMatrix);
                }
            }

            // write final points
            int trianglesForWhite = pointsInQuad;
            int trianglesForBorder = 0;
            if (isBorder) {
                // 24 border triangles are two for each of the 12 edges, covering the quad between
                // the border edge and the plain edge.
                trianglesForBorder = 24;
            }

            // Per point: 12 fan triangles plus, with a border, 24 band triangles, at three
            // vertices each. Two points with a border give 2 * 36 * 3 = 216 vertices.
            res = new jjknv[iCount * (trianglesForWhite + trianglesForBorder) * 3];
            int jInd = 0;
            for (int i = 0; i < iCount; i++)
            {
                if (isBorder)
                {
                    // 72 vertices listed as 24 triangles. Each pair covers the quad between border
                    // edge k to k+1 and plain edge k to k+1; for example, the first two triangles
                    // span border corners 1 and 2 and plain corners 2 and 1.
                    Vector2[] borderTriangles = new[]
                    {
                        borderPoints[1], borderPoints[2], whitePoints[2],
                        borderPoints[1], whitePoints[2], whitePoints[1],
                        borderPoints[2], borderPoints[3], whitePoints[2],
                        whitePoints[2], borderPoints[3], whitePoints[3],
                        borderPoints[3], borderPoints[4], whitePoints[4],
                        borderPoints[3], whitePoints[4], whitePoints[3],
                        borderPoints[4], borderPoints[5], whitePoints[4],
                        whitePoints[4], borderPoints[5], whitePoints[5],
                        whitePoints[5], borderPoints[5], borderPoints[6], 
                        whitePoints[6], whitePoints[5], borderPoints[6],
                        borderPoints[6], borderPoints[7], whitePoints[7],
                        whitePoints[6], borderPoints[6], whitePoints[7],
                        whitePoints[8], borderPoints[7], borderPoints[8],
                        whitePoints[8], whitePoints[7], borderPoints[7],
                        borderPoints[9], whitePoints[8], borderPoints[8],
                        whitePoints[9], whitePoints[8], borderPoints[9],
                        whitePoints[10], borderPoints[9], borderPoints[10],
                        whitePoints[10], whitePoints[9], borderPoints[9],
                        borderPoints[11], whitePoints[10], borderPoints[10],
                        borderPoints[11], whitePoints[11], whitePoints[10],
                        borderPoints[11], borderPoints[0], whitePoints[11],
                        borderPoints[0], whitePoints[0], whitePoints[11],
                        borderPoints[1], whitePoints[1], borderPoints[0],
                        whitePoints[1], whitePoints[0], borderPoints[0],
                    };

                    int itrCount = borderTriangles.Length;
                    for (int k = 0; k < itrCount; k++)
                    {
                        res[jInd].mtpzo = points[i].X + borderTriangles[k].X;
                        res[jInd].mtpzp = points[i].Y + borderTriangles[k].Y;
                        // Every border vertex takes this point's border color.
                        res[jInd].mtpzj = (int)colorsBorder[i];
                        jInd++;
                    }
                }
                // Fan triangles use the center in colorA and the two rim corners in colorB. After
                // fillStyle mtsjp, both are colorA.
                for (int trIndex = 0; trIndex < pointsInQuad; trIndex++)
                {
                    res[jInd].mtpzo = points[i].X;
                    res[jInd].mtpzp = points[i].Y;
                    res[jInd].mtpzj = (int)colorsDefaultA[i];
                    jInd++;

                    res[jInd].mtpzo = points[i].X + whitePoints[trIndex].X;    // most right pt
                    res[jInd].mtpzp = points[i].Y + whitePoints[trIndex].Y;
                    res[jInd].mtpzj = (int)colorsDefaultB[i];
                    jInd++;

                    int ind4 = trIndex + 1;
                    // Corner 11 pairs with corner 0, closing the fan.
                    if (trIndex == pointsInQuad - 1)
                    {
                        ind4 = 0;
                    }
                    res[jInd].mtpzo = points[i].X + whitePoints[ind4].X;
                    res[jInd].mtpzp = points[i].Y + whitePoints[ind4].Y;
                    res[jInd].mtpzj = (int)colorsDefaultB[i];
                    jInd++;
                }
            }

            return res;
        }

        /// <summary>
        /// Returns array of triangles (3 last tridims of tridims) which form a filled arrow image
        /// </summary>
        public static jjknv[] mtqhi(ElvaRo.RenderingDefinitions.PointFloat[] points,
            float width, float height, float rotation, 
            jjkls colorsA, jjkls colorsB, jjkls borderColors, float borderWidth, jjkms fillStyle
            )
        {
            // Builds four triangular wedges whose tips meet at the point, turned 0, 90, 180 and
            // 270 degrees from each other before the overall rotation. An optional border strip
            // lies just beyond each wedge's outer base edge. The border strip is present only when
            // borderWidth is positive. With width and height 20, the first wedge has its tip at
            // (0,0) and its base corners at (-3.5,-10) and (3.5,-10).
            jjkls colorsDefaultA = colorsA;
            jjkls colorsDefaultB = colorsB;
            if (fillStyle == jjkms.mtsjp)
            {
                colorsDefaultB = colorsDefaultA;
            }
            jjkls colorsBorder = borderColors;
            int iCountCopy = points.Length;
            int edgesCount = 4;
            int pointsPerArrow = 3;

            jjknv[] res = null;

            // The border ratio is taken from height alone and applied to both axes. With height 20
            // and borderWidth 2, the ratio is 0.2, so border base corners sit 1.2 times as far
            // out, at (-4.2,-12) and (4.2,-12) for the first wedge.
            float borderRatio = (borderWidth / height) * 2f;
            bool isBorder = false;
            if (borderWidth > 0)
            {
                isBorder = true;
            }

            // Template wedge in unit space: the tip at the origin and a base 0.7 wide at y = -1.
            Vector2[] whitePointsAcc = new Vector2[pointsPerArrow];
            whitePointsAcc[0].X = 0; whitePointsAcc[0].Y = 0;
            whitePointsAcc[1].X = -0.35f; whitePointsAcc[1].Y = -1;
            whitePointsAcc[2].X = 0.35f; whitePointsAcc[2].Y = -1;

            // scale all points
            Matrix scale = Matrix.Scaling(width / 2f, height / 2f, 0);
            Matrix translate = Matrix.Identity;
            Matrix rotationMatrix = Matrix.RotationZ((-rotation) * (float)Math.PI / 180);
            Vector2[] whitePoints = new Vector2[edgesCount * pointsPerArrow];

            // A quarter turn, since there are four wedges.
            float rotAngle = 2 * (float)Math.PI / (edgesCount);
            for (int arrInd = 0; arrInd < edgesCount; arrInd++)
            {
                whitePoints[arrInd * pointsPerArrow + 0] = whitePointsAcc[0];
                whitePoints[arrInd * pointsPerArrow + 1] = whitePointsAcc[1];
                whitePoints[arrInd * pointsPerArrow + 2] = whitePointsAcc[2];

                // translate holds the wedge's quarter-turn. It is applied first, then the
                // elliptical scale, then the overall rotation, the same order as in the ring
                // builder.
                whitePoints[arrInd * pointsPerArrow + 0] = Vector2.TransformCoordinate(
                    whitePoints[arrInd * pointsPerArrow + 0], translate * scale * rotationMatrix);
                whitePoints[arrInd * pointsPerArrow + 1] = Vector2.TransformCoordinate(
                    whitePoints[arrInd * pointsPerArrow + 1], translate * scale * rotationMatrix);
                whitePoints[arrInd * pointsPerArrow + 2] = Vector2.TransformCoordinate(
                    whitePoints[arrInd * pointsPerArrow + 2], translate * scale * rotationMatrix);

                // Updated after use, so wedge 0 is unturned and wedge k is turned k quarter-turns.
                translate = Matrix.RotationZ((arrInd + 1) * rotAngle);
            }

            // get borders & then rotate them
            Vector2[] borderPoints = null;
            // The border needs only the two base corners of each wedge, so it stores two slots per
            // wedge where the wedges store three.
            int pointsPerArrowBorders = pointsPerArrow - 1;
            if (isBorder)
            {
                Matrix scaleBorder = Matrix.Scaling(width / 2f * (1f + borderRatio), 
                    height / 2f * (1f + borderRatio), 0);

                borderPoints = new Vector2[edgesCount * pointsPerArrowBorders];
                // Reset so the border corners get the same quarter-turn sequence as the plain
                // wedges. This keeps border pair k aligned with wedge k.
                translate = Matrix.Identity;

                for (int arrInd = 0; arrInd < edgesCount; arrInd++)
                {
                    borderPoints[arrInd * pointsPerArrowBorders + 0] = whitePointsAcc[1];
                    borderPoints[arrInd * pointsPerArrowBorders + 1] = whitePointsAcc[2];

                    borderPoints[arrInd * pointsPerArrowBorders + 0] = Vector2.TransformCoordinate(
                        borderPoints[arrInd * pointsPerArrowBorders + 0], 
                        translate * scaleBorder * rotationMatrix);

                    borderPoints[arrInd * pointsPerArrowBorders + 1] = Vector2.TransformCoordinate(
                        borderPoints[arrInd * pointsPerArrowBorders + 1], 
                        translate * scaleBorder * rotationMatrix);
                    
                    
                    translate = Matrix.RotationZ((arrInd + 1) * rotAngle);
                }
            }


            // write final points
            int triCount = iCountCopy * edgesCount * 3;
            if (isBorder)
            {
                // The border adds two triangles per wedge. Three points with a border give 3 * 4 *
                // 3 + 3 * 4 * 6 = 108 vertices.
                triCount += iCountCopy * edgesCount * 2 * 3;
            }

            res = new jjknv[triCount];
            int jInd = 0;
            for (int i = 0; i < iCountCopy; i++)
            {
                if (isBorder)
                {
                    // borderPointsInd starts at 1, so the +0 and +1 offsets reach each wedge's two
                    // base corners (whitePoints 1 and 2, then 4 and 5, and so on) and skip the
                    // tip. borderPointsIndXY walks the border pairs two at a time.
                    int borderPointsInd = 1;
                    int borderPointsIndXY = 0;
                    for (int trIndex = 0; trIndex < edgesCount; trIndex++)
                    {
                        // First triangle: border corners 0 and 1 and the plain base corner 2. The
                        // second triangle, further down, uses border corner 0 and plain corners 2
                        // and 1, completing the quad beyond the base edge.
                        res[jInd].mtpzo = points[i].X + borderPoints[borderPointsIndXY + 0].X;
                        res[jInd].mtpzp = points[i].Y + borderPoints[borderPointsIndXY + 0].Y;
                        res[jInd].mtpzj = (int)colorsBorder[i];
                        jInd++;

                        res[jInd].mtpzo = points[i].X + borderPoints[borderPointsIndXY + 1].X;
                        res[jInd].mtpzp = points[i].Y + borderPoints[borderPointsIndXY + 1].Y;
                        res[jInd].mtpzj = (int)colorsBorder[i];
                        jInd++;

                        res[jInd].mtpzo = points[i].X + whitePoints[borderPointsInd + 1].X;
                        res[jInd].mtpzp = points[i].Y + whitePoints[borderPointsInd + 1].Y;
                        res[jInd].mtpzj = (int)colorsBorder[i];
                        jInd++;



                        res[jInd].mtpzo = points[i].X + borderPoints[borderPointsIndXY + 0].X;
                        res[jInd].mtpzp = points[i].Y + borderPoints[borderPointsIndXY + 0].Y;
                        res[jInd].mtpzj = (int)colorsBorder[i];
                        jInd++;

                        res[jInd].mtpzo = points[i].X + whitePoints[borderPointsInd + 1].X;
                        res[jInd].mtpzp = points[i].Y + whitePoints[borderPointsInd + 1].Y;
                        res[jInd].mtpzj = (int)colorsBorder[i];
                        jInd++;

                        res[jInd].mtpzo = points[i].X + whitePoints[borderPointsInd + 0].X;
                        res[jInd].mtpzp = points[i].Y + whitePoints[borderPointsInd + 0].Y;
                        res[jInd].mtpzj = (int)colorsBorder[i];
                        jInd++;

                        borderPointsIndXY += 2;
                        borderPointsInd += 3;
                    }
                }
                // Wedge fill: the tip takes colorsDefaultA and both base corners take
                // colorsDefaultB.
                for (int trIndex = 0; trIndex < edgesCount; trIndex++)
                {
                    res[jInd].mtpzo = points[i].X + whitePoints[trIndex * pointsPerArrow + 0].X;
                    res[jInd].mtpzp = points[i].Y + whitePoints[trIndex * pointsPerArrow + 0].Y;
                    res[jInd].mtpzj = (int)colorsDefaultA[i];
                    jInd++;

                    res[jInd].mtpzo = points[i].X + whitePoints[trIndex * pointsPerArrow + 1].X;
                    res[jInd].mtpzp = points[i].Y + whitePoints[trIndex * pointsPerArrow + 1].Y;
                    res[jInd].mtpzj = (int)colorsDefaultB[i];
                    jInd++;

                    res[jInd].mtpzo = points[i].X + whitePoints[trIndex * pointsPerArrow + 2].X;
                    res[jInd].mtpzp = points[i].Y + whitePoints[trIndex * pointsPerArrow + 2].Y;
                    res[jInd].mtpzj = (int)colorsDefaultB[i];
                    jInd++;
                }
            }
            return res;
        }
        /// <summary>
        /// Builds, for each point, a pole rectangle poleWidth wide centered on x = 0 and running
        /// from the point to y = -height. A flag rectangle width - poleWidth wide is attached to
        /// the pole's right edge and spans from y = -height to y = -height/2. Two optional parts
        /// can be added: a border band of borderWidth around both rectangles, and a two-triangle
        /// mark centered on the flag. cCount counts the triangles emitted per point.
        /// </summary>
        public static jjknv[] mttuv(
            ElvaRo.RenderingDefinitions.PointFloat[] points,
            float width, float height, float rotation,
            jjkls flagColors, jjkls poleColors,
            jjkls crossColors, jjkls borderColors,
            float borderWidth, float poleWidth, jjkmt closeMode,
            jjkms fillStyle)
        {
            float xOff = poleWidth;
            // Four base triangles: two for the flag and two for the pole.
            int cCount = 4;
            bool hasBorder = false;
            bool hasClose = false;

            // Every offset starts at zero. The border and cross offsets are only read when their
            // feature is enabled.
            Vector2 pt2 = new Vector2(0f, 0f);
            Vector2 pt3 = new Vector2(0f, 0f);
            Vector2 pt4 = new Vector2(0f, 0f);
            Vector2 pt5 = new Vector2(0f, 0f);

            Vector2 pt7 = new Vector2(0f, 0f);
            Vector2 pt8 = new Vector2(0f, 0f);
            Vector2 pt9 = new Vector2(0f, 0f);

            Vector2 pt10 = new Vector2(0f, 0f);
            Vector2 pt11 = new Vector2(0f, 0f);
            Vector2 pt12 = new Vector2(0f, 0f);
            Vector2 pt13 = new Vector2(0f, 0f);

            Vector2 pt14 = new Vector2(0f, 0f);
            Vector2 pt15 = new Vector2(0f, 0f);
            Vector2 pt16 = new Vector2(0f, 0f);

            Vector2 pt21 = new Vector2(0f, 0f);
            Vector2 pt22 = new Vector2(0f, 0f);
            Vector2 pt23 = new Vector2(0f, 0f);
            Vector2 pt24 = new Vector2(0f, 0f);
            Vector2 pt25 = new Vector2(0f, 0f);
            Vector2 pt26 = new Vector2(0f, 0f);
            Vector2 pt27 = new Vector2(0f, 0f);
            Vector2 pt28 = new Vector2(0f, 0f);
            Vector2 pt29 = new Vector2(0f, 0f);

            Vector2 pt31 = new Vector2(0f, 0f);
            
            Vector2 pt32 = new Vector2(0f, 0f);
            
            Vector2 pt33 = new Vector2(0f, 0f);
            

            Matrix rotation1 = Matrix.RotationZ((-rotation) * (float)Math.PI / 180);
            // Example: width 30 and poleWidth 4 give wCut 26, a pole spanning x from -2 to 2, and
            // a flag spanning x from 2 to 28.
            float wCut = width - xOff;
            float hHalf = height / 2f;
            pt2 = new Vector2(-xOff / 2f, -height);
            pt3 = new Vector2(xOff / 2f, -height);
            pt4 = new Vector2(xOff / 2f, 0);
            pt5 = new Vector2(-xOff / 2f, 0);

            // Vector2 is a struct, so pt7 is a separate copy. Shifting pt7 later leaves the pole
            // corner pt3 in place.
            pt7 = pt3;
            pt8 = new Vector2(pt7.X + wCut, pt7.Y);
            pt9 = new Vector2(pt8.X, pt7.Y + hHalf);
            pt10 = new Vector2(pt7.X, pt7.Y + hHalf);
            
            if (borderWidth > 0) {
                // Fourteen border triangles, matching the 42 vertices of vcrossBdr2.
                cCount += 14;
                hasBorder = true;
                float bdrAdd = borderWidth;
                // The pole's border corners are its own corners pushed outward by borderWidth on
                // both axes.
                pt21 = new Vector2(pt2.X - bdrAdd, pt2.Y - bdrAdd);
                pt22 = new Vector2(pt3.X + bdrAdd, pt3.Y - bdrAdd);
                pt23 = new Vector2(pt4.X + bdrAdd, pt4.Y + bdrAdd);
                pt24 = new Vector2(pt5.X - bdrAdd, pt5.Y + bdrAdd);

                // The flag's border outline shares its top-left corner with the pole's border,
                // extends borderWidth past the flag's right edge, and extends borderWidth below
                // the flag's lower edge.
                pt25 = pt22;
                pt26 = new Vector2(pt8.X + bdrAdd, pt8.Y - bdrAdd);
                pt27 = new Vector2(pt26.X, pt9.Y + bdrAdd);
                pt28 = new Vector2(pt25.X, pt27.Y);

                // The flag's left edge moves right by borderWidth. This leaves a strip between the
                // pole and the flag that the last two border triangles (pt31, pt7, pt10, pt29)
                // fill in the border color.
                pt7.X += bdrAdd;
                pt10.X += bdrAdd;

                // pt31 keeps the unshifted pole corner, while pt32 and pt33 take the already
                // shifted flag corners.
                pt31.X = pt3.X;
                pt31.Y = pt3.Y;
                pt32.X = pt7.X;
                pt32.Y = pt7.Y;
                pt33.X = pt10.X;
                pt33.Y = pt10.Y;

                // pt29 lies on the pole's right edge at the height of the flag's lower edge.
                pt29.X = pt4.X;
                pt29.Y = pt10.Y;
            }

            // The mark is added only for closeMode mtsjo and only when the flag has positive width
            // and half-height.
            if (closeMode == jjkmt.mtsjo && wCut > 0 && hHalf > 0) {
                cCount += 2;
                hasClose = true;
                float lAdd = 18f; // constant value
                float hClose = 28f; // constant value
                // The ratio 18/28 sets the mark's extent relative to the flag's half-height.
                float hRatio = lAdd / hClose;

                // Example: height 56 gives hHalf 28 and yCrossOff 18, so xStep is 1 and the
                // template units are used as is. With wCut 10, the extent is clamped to 10 and
                // xStep becomes about 0.556.
                float yCrossOff = hHalf * hRatio;
                if (yCrossOff > wCut)
                {
                    yCrossOff = wCut;
                }

                // Center of the flag rectangle, computed after any border shift of its left edge.
                Vector2 crsCenter = new Vector2((pt7.X + pt8.X) / 2, 
                    (pt7.Y + pt10.Y) / 2);
                // The two triangles are fixed templates in xStep units. The second is the first
                // reflected through the center: pt14, pt15 and pt16 are pt11, pt12 and pt13
                // negated.
                float xStep = yCrossOff / lAdd;
                // hard-code points that form cross
                pt11 = new Vector2(-0.25f * xStep, 1f * xStep) + crsCenter;
                pt12 = new Vector2(-8f * xStep, 3f * xStep) + crsCenter;
                pt13 = new Vector2(2f * xStep, -11f * xStep) + crsCenter;

                pt14 = new Vector2(0.25f * xStep, -1f * xStep) + crsCenter;
                pt15 = new Vector2(8f * xStep, -3f * xStep) + crsCenter;
                pt16 = new Vector2(-2f * xStep, 11f * xStep) + crsCenter;
            }

            int pointCount = points.Length;
            // Three vertices per counted triangle. With a border and no mark, that is (4 + 14) * 3
            // = 54 per point.
            jjknv[] res = new jjknv[pointCount * cCount * 3];

            Vector2 origin = new Vector2();

            // Every offset is rotated about the point itself, the pole's base. With a rotation of
            // 0, the offsets are used unchanged.
            if (rotation != 0)
            {
                pt2 = Vector2.TransformCoordinate(pt2, rotation1);
                pt3 = Vector2.TransformCoordinate(pt3, rotation1);
                pt4 = Vector2.TransformCoordinate(pt4, rotation1);
                pt5 = Vector2.TransformCoordinate(pt5, rotation1);

                pt7 = Vector2.TransformCoordinate(pt7, rotation1);
                pt8 = Vector2.TransformCoordinate(pt8, rotation1);
                pt9 = Vector2.TransformCoordinate(pt9, rotation1);
                pt10 = Vector2.TransformCoordinate(pt10, rotation1);

                if (hasBorder)
                {
                    pt21 = Vector2.TransformCoordinate(pt21, rotation1);
                    pt22 = Vector2.TransformCoordinate(pt22, rotation1);
                    pt23 = Vector2.TransformCoordinate(pt23, rotation1);
                    pt24 = Vector2.TransformCoordinate(pt24, rotation1);

                    pt25 = Vector2.TransformCoordinate(pt25, rotation1);
                    pt26 = Vector2.TransformCoordinate(pt26, rotation1);
                    pt27 = Vector2.TransformCoordinate(pt27, rotation1);
                    pt28 = Vector2.TransformCoordinate(pt28, rotation1);

                    pt31 = Vector2.TransformCoordinate(pt31, rotation1);
                    pt32 = Vector2.TransformCoordinate(pt32, rotation1);
                    pt33 = Vector2.TransformCoordinate(pt33, rotation1);

                    pt29 = Vector2.TransformCoordinate(pt29, rotation1);
                }

                if (hasClose)
                {
                    pt11 = Vector2.TransformCoordinate(pt11, rotation1);
                    pt12 = Vector2.TransformCoordinate(pt12, rotation1);
                    pt13 = Vector2.TransformCoordinate(pt13, rotation1);
                    pt14 = Vector2.TransformCoordinate(pt14, rotation1);
                    pt15 = Vector2.TransformCoordinate(pt15, rotation1);
                    pt16 = Vector2.TransformCoordinate(pt16, rotation1);
                }

            }

            Vector2[] vcrossBdr2 = null;
            if (hasBorder)
            {
                // Built after rotation from the already rotated corners: 14 triangles around the
                // pole and flag, plus the strip between them.
                vcrossBdr2 = new[]
                {
                    pt21, pt26, pt8, pt21, pt8, pt2,
                    pt26, pt27, pt8, pt8, pt27, pt9,
                    pt9, pt27, pt28, pt29, pt9, pt28,
                    pt28, pt23, pt4, pt29, pt28, pt4,

                    pt4, pt23, pt24, pt5, pt4, pt24,
                    pt21, pt5, pt24, pt21, pt2, pt5,
                    pt31, pt7, pt10, pt31, pt10, pt29
                };
            }
            int borderVertexCount = vcrossBdr2 != null ? vcrossBdr2.Length : 0;

            int index = 0;
            for (int pointIndex = 0; pointIndex < pointCount; pointIndex++)
            {
                origin.X = points[pointIndex].X;
                origin.Y = points[pointIndex].Y;

                // For each point, vertices are written in a fixed order: border, then flag, then
                // pole, then mark. This order matches the cCount sizing.
                if (hasBorder)
                {
                    for (int k = 0; k < borderVertexCount; k++)
                    {
                        res[index].mtpzj = (int)borderColors[pointIndex];
                        res[index].mtpzo = origin.X + vcrossBdr2[k].X;
                        res[index].mtpzp = origin.Y + vcrossBdr2[k].Y;
                        index++;
                    }
                }

                // The next six slots get their color first. The position writes below then advance
                // index through those same slots.
                for (int k = 0; k < 6; k++)
                {
                    res[index + k].mtpzj = (int)flagColors[pointIndex];
                }
                // Flag triangles: pt7, pt8, pt9 and pt9, pt10, pt7.
                res[index].mtpzo = origin.X + pt7.X;
                res[index].mtpzp = origin.Y + pt7.Y;
                index++;

                res[index].mtpzo = origin.X + pt8.X;
                res[index].mtpzp = origin.Y + pt8.Y;
                index++;

                res[index].mtpzo = origin.X + pt9.X;
                res[index].mtpzp = origin.Y + pt9.Y;
                index++;

                res[index].mtpzo = origin.X + pt9.X;
                res[index].mtpzp = origin.Y + pt9.Y;
                index++;

                res[index].mtpzo = origin.X + pt10.X;
                res[index].mtpzp = origin.Y + pt10.Y;
                index++;

                res[index].mtpzo = origin.X + pt7.X;
                res[index].mtpzp = origin.Y + pt7.Y;
                index++;



                for (int k = 0; k < 6; k++)
                {
                    res[index + k].mtpzj = (int)poleColors[pointIndex];
                }
                // Pole triangles: pt2, pt3, pt4 and pt4, pt5, pt2.
                res[index].mtpzo = origin.X + pt2.X;
                res[index].mtpzp = origin.Y + pt2.Y;
                index++;

                res[index].mtpzo = origin.X + pt3.X;
                res[index].mtpzp = origin.Y + pt3.Y;
                index++;

                res[index].mtpzo = origin.X + pt4.X;
                res[index].mtpzp = origin.Y + pt4.Y;
                index++;

                res[index].mtpzo = origin.X + pt4.X;
                res[index].mtpzp = origin.Y + pt4.Y;
                index++;

                res[index].mtpzo = origin.X + pt5.X;
                res[index].mtpzp = origin.Y + pt5.Y;
                index++;

                res[index].mtpzo = origin.X + pt2.X;
                res[index].mtpzp = origin.Y + pt2.Y;
                index++;

                if (hasClose)
                {
                    for (int k = 0; k < 6; k++)
                    {
                        res[index + k].mtpzj = (int)crossColors[pointIndex];
                    }
                    // Mark triangles: pt11, pt12, pt13 and their reflection pt14, pt15, pt16.
                    res[index].mtpzo = origin.X + pt11.X;
                    res[index].mtpzp = origin.Y + pt11.Y;
                    index++;

                    res[index].mtpzo = origin.X + pt12.X;
                    res[index].mtpzp = origin.Y + pt12.Y;
                    index++;

                    res[index].mtpzo = origin.X + pt13.X;
                    res[index].mtpzp = origin.Y + pt13.Y;
                    index++;

                    res[index].mtpzo = origin.X + pt14.X;
                    res[index].mtpzp = origin.Y + pt14.Y;
                    index++;

                    res[index].mtpzo = origin.X + pt15.X;
                    res[index].mtpzp = origin.Y + pt15.Y;
                    index++;

                    res[index].mtpzo = origin.X + pt16.X;
                    res[index].mtpzp = origin.Y + pt16.Y;
                    index++;
                }
            }
            return res;
        }
        /// <summary>
        /// Exchanges the two referenced values through a temporary.
        /// </summary>
        public static void mttzy<T>(ref T first, ref T second)
        {
            T inter = first;
            first = second;
            second = inter;
        }
        /// <summary>
        /// Counts the indices from start to end inclusive, wrapping past the end of a circular
        /// range. For example, start 2 and end 5 give 4. Start 8, end 1 and length 10 give 10 - 8 +
        /// 1 + 1 = 4, covering 8, 9, 0 and 1. Equal start and end give 1.
        /// </summary>
        public static int mttzz(int start, int end, int length)
        {
            if (start <= end)
            {
                return end - start + 1;
            }
            return length - start + end + 1;
        }
        /// <summary>
        /// Tests whether two bounded segments cross and returns the crossing point. Both ends of
        /// each segment count as part of it. On false, intersection is a default-constructed
        /// PointFloat.
        /// </summary>
        internal static bool mttvo(
            ElvaRo.RenderingDefinitions.PointFloat segmentStart, 
            ElvaRo.RenderingDefinitions.PointFloat segmentEnd, 
            ElvaRo.RenderingDefinitions.PointFloat lineStart, 
            ElvaRo.RenderingDefinitions.PointFloat lineEnd, 
            out ElvaRo.RenderingDefinitions.PointFloat intersection)
        {
            intersection = new ElvaRo.RenderingDefinitions.PointFloat();
            // The denominator is the cross product of the two directions. Zero means parallel,
            // collinear or zero-length, which returns false even when collinear segments overlap.
            float yy = (lineEnd.Y - lineStart.Y) * (segmentEnd.X - segmentStart.X) - (lineEnd.X - lineStart.X) * (segmentEnd.Y - segmentStart.Y);
            if (yy == 0)
            {
                return false;
            }

            // xx1 / yy is the parameter along the first segment, and yy1 / yy is the parameter
            // along the second.
            float xx1 = (lineEnd.X - lineStart.X) * (segmentStart.Y - lineStart.Y) - (lineEnd.Y - lineStart.Y) * (segmentStart.X - lineStart.X);
            float yy1 = (segmentEnd.X - segmentStart.X) * (segmentStart.Y - lineStart.Y) - (segmentEnd.Y - segmentStart.Y) * (segmentStart.X - lineStart.X);
            // A numerator strictly opposite in sign to the denominator means a negative parameter,
            // so the case is rejected before dividing.
            if ((yy < 0 && 0 < xx1) || (xx1 < 0 && 0 < yy) || (yy < 0 && 0 < yy1) || (yy1 < 0 && 0 < yy))
            {
                return false;
            }
            
            float portA = xx1 / yy;
            float portB = yy1 / yy;
            // Example: segment (0,0)-(2,0) and line (1,-1)-(1,1) give yy = 4, xx1 = 2 and yy1 = 2.
            // Both parameters are 0.5, and the crossing is at (1,0).
            if (0 <= portA && portA <= 1 && 0 <= portB && portB <= 1)
            {
                intersection = new ElvaRo.RenderingDefinitions.PointFloat(
                    segmentStart.X + portA * (segmentEnd.X - segmentStart.X),
                    segmentStart.Y + portA * (segmentEnd.Y - segmentStart.Y));
                return true;
            }
            return false;
        }
    }
}
