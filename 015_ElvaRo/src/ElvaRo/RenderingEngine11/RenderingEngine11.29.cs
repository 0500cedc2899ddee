/*
 * Turns basic 2D shapes (rectangles and one-pixel lines, elliptical rings, filled ellipses,
 * plus-shaped crosses, four-wedge aim marks and triangles) into flat triangle lists of
 * Vector2ColorInt, three vertices per triangle, in absolute coordinates around centerPoint. Most
 * methods first build corner offsets around the origin, scale them by half the requested size (or
 * by 2/π for triangles) and rotate them by -angle degrees with SharpDX matrices; then they add
 * centerPoint while writing each vertex and its color. The rectangle path and the triangle
 * overload without an out parameter only compute corners and hand them to TriangulateRectListInner
 * and TriangulateTriangleListInner, which write the vertices. The out-parameter methods also
 * return their edge offsets, still relative to the center, so callers can build further geometry
 * on them. Every call allocates and returns a new array, and no state is kept between calls.
 */
using System;

using SharpDX.Direct3D11;
using SharpDX.D3DCompiler;
using SharpDX.DXGI;
using Buffer = SharpDX.Direct3D11.Buffer;
using SharpDX.Direct3D;
using System.Windows.Media;

namespace ElvaRo.RenderingEngine11
{
    partial class RenderingEngine11 : ElvaRo.RenderingEngine.RenderingEngineBase, ElvaRo.RenderingDefinitions.IDebugRE
    {
        

        #region TriangulateShapes

        /// <summary>
        /// Returns the triangles of a filled rectangle. An unrotated rectangle that is one unit
        /// high or wide is built right here as two triangles. Any other rectangle is reduced to
        /// four rotated corner offsets, and TriangulateRectListInner builds its vertices and
        /// colors.
        /// </summary>
        private Vector2ColorInt[] TriangulateRectList(ElvaRo.RenderingDefinitions.PointFloat centerPoint, ElvaRo.RenderingEngine.TextureUVBase t, bool antialiasing, float width, float height, float borderWidth, float angle, int color1, int color2, ElvaRo.RenderingDefinitions.GradientFillPoint gradientFill, ElvaRo.RenderingDefinitions.Direction gradientDirection)
        {
          

            // The fast path needs an exact float match, so a height of 1.0001 or any nonzero angle
            // takes the general matrix path.
            if (angle == 0 && (height == 1f || width == 1f))
            {
                Vector2ColorInt[] v0 = new Vector2ColorInt[6];

                // When both sides are 1, this horizontal branch wins and the vertical one is never
                // reached.
                if (height == 1f)
                {
                    // The strip spans centerPoint.X ± width/2 but runs from centerPoint.Y to Y+1
                    // rather than being centered on Y. For example, width 10 at (50, 20) covers x
                    // 45..55 and y 20..21. The two triangles are (left-top, right-top,
                    // left-bottom) and (right-top, right-bottom, left-bottom).
                    float halfwidth = width / 2f;
                    v0[0].X = centerPoint.X - halfwidth;
                    v0[0].Y = centerPoint.Y;
                    v0[1].X = centerPoint.X + halfwidth;
                    v0[1].Y = centerPoint.Y;
                    v0[2].X = centerPoint.X - halfwidth;
                    v0[2].Y = centerPoint.Y + 1f;
                    v0[3].X = centerPoint.X + halfwidth;
                    v0[3].Y = centerPoint.Y;

                    v0[4].X = centerPoint.X + halfwidth;
                    v0[4].Y = centerPoint.Y + 1f;
                    v0[5].X = centerPoint.X - halfwidth;
                    v0[5].Y = centerPoint.Y + 1f;

                    // Only a linear gradient along the strip's long axis gets two colors; indices
                    // 0, 2 and 5 are the left end and 1, 3 and 4 the right end.
                    if(gradientFill == ElvaRo.RenderingDefinitions.GradientFillPoint.Linear)
                    {
                        switch (gradientDirection)
                        {
                            // Left puts color2 on the left end and color1 on the right, so the
                            // blend runs from right to left.
                            case ElvaRo.RenderingDefinitions.Direction.Left:
                                {
                                    v0[0].Color = color2;
                                    v0[1].Color = color1;
                                    v0[2].Color = color2;
                                    v0[3].Color = color1;
                                    v0[4].Color = color1;
                                    v0[5].Color = color2;
                                    break;
                                }
                            // Right and Horizontal give the mirror image of Left: color1 on the
                            // left end and color2 on the right.
                            case ElvaRo.RenderingDefinitions.Direction.Right:
                            case ElvaRo.RenderingDefinitions.Direction.Horizontal:
                                {
                                    v0[0].Color = color1;
                                    v0[1].Color = color2;
                                    v0[2].Color = color1;
                                    v0[3].Color = color2;
                                    v0[4].Color = color2;
                                    v0[5].Color = color1;
                                    break;
                                }
                            // Any other direction, such as Up, Down or Vertical, fills a
                            // horizontal strip solid with color1.
                            default:
                                {
                                    for (int i = 0; i < v0.Length; i++) v0[i].Color = color1;
                                    break;
                                }
                        }
                    }
                    else
                    {
                        // Any non-linear fill draws the strip solid in color1, even when color2
                        // differs.
                        for (int i = 0; i < v0.Length; i++) v0[i].Color = color1;
                    }
                }
                else
                {
                    // The vertical strip runs from centerPoint.X to X+1 and spans centerPoint.Y ±
                    // height/2. Indices 0, 1 and 3 are the top end and 2, 4 and 5 the bottom end.
                    float halfHeight = height / 2f;
                    v0[0].X = centerPoint.X;
                    v0[0].Y = centerPoint.Y - halfHeight;
                    v0[1].X = centerPoint.X + 1f;
                    v0[1].Y = centerPoint.Y - halfHeight;
                    v0[2].X = centerPoint.X;
                    v0[2].Y = centerPoint.Y + halfHeight;
                    v0[3].X = centerPoint.X + 1f;
                    v0[3].Y = centerPoint.Y - halfHeight;

                    v0[4].X = centerPoint.X + 1f;
                    v0[4].Y = centerPoint.Y + halfHeight;
                    v0[5].X = centerPoint.X;
                    v0[5].Y = centerPoint.Y + halfHeight;

                    if(gradientFill == ElvaRo.RenderingDefinitions.GradientFillPoint.Linear)
                    {
                        // Up puts color2 on top and color1 on the bottom; Down and Vertical swap
                        // them; any other direction falls back to solid color1.
                        switch (gradientDirection)
                        {
                            case ElvaRo.RenderingDefinitions.Direction.Up:
                                {
                                    v0[0].Color = color2;
                                    v0[1].Color = color2;
                                    v0[2].Color = color1;
                                    v0[3].Color = color2;
                                    v0[4].Color = color1;
                                    v0[5].Color = color1;
                                    break;
                                }
                            case ElvaRo.RenderingDefinitions.Direction.Down:
                            case ElvaRo.RenderingDefinitions.Direction.Vertical:
                                {
                                    v0[0].Color = color1;
                                    v0[1].Color = color1;
                                    v0[2].Color = color2;
                                    v0[3].Color = color1;
                                    v0[4].Color = color2;
                                    v0[5].Color = color2;
                                    break;
                                }
                            default:
                                {
                                    for (int i = 0; i < v0.Length; i++) v0[i].Color = color1;
                                    break;
                                }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < v0.Length; i++) v0[i].Color = color1;
                    }
                }

                return v0;
            }

            // In the general case the corners of the square from -1 to 1 are mapped to the
            // rectangle's half-extents and then turned about the center.
            int pointsInRect = 4;
            SharpDX.Vector2 vector = new SharpDX.Vector2(1f, -1f);
            SharpDX.Matrix scaleMatrix = SharpDX.Matrix.Scaling(width / 2f, height / 2f, 0f);
            // The angle is negated and converted from degrees to radians. The same conversion is
            // used for every rotated shape in this region.
            SharpDX.Matrix rotateMatrix = SharpDX.Matrix.RotationZ((float)(-(double)angle) * (float)Math.PI / 180f);
            SharpDX.Vector2[] vectors = new SharpDX.Vector2[pointsInRect];
            // The corners are listed in the order (1,-1), (1,1), (-1,1), (-1,-1), and
            // TriangulateRectListInner receives them in this order.
            vectors[0].X = 1f; vectors[0].Y = -1f;
            vectors[1].X = 1f; vectors[1].Y = 1f;
            vectors[2].X = -1f; vectors[2].Y = 1f;
            vectors[3].X = -1f; vectors[3].Y = -1f;

            for (int i = 0; i < pointsInRect; i++)
            {
                // SharpDX multiplies row vectors, so scaleMatrix * rotateMatrix scales first and
                // then rotates. For example, width 10, height 4 and angle 0 give corners (5,-2),
                // (5,2), (-5,2), (-5,-2).
                vectors[i] = SharpDX.Vector2.TransformCoordinate(vectors[i], scaleMatrix * rotateMatrix);
            }

            // The corners are still offsets from the center; centerPoint and the colors are
            // applied by the inner method.
            return TriangulateRectListInner(centerPoint, color1, color2, gradientFill, gradientDirection, vectors);
        }

        /// <summary>
        /// Builds a closed band between two ellipses, one of pointShapeWidth × pointShapeHeight and
        /// one of width × height, both turned by -angle. The whole band is one color. The first
        /// ellipse's offsets are returned through edgePoints.
        /// </summary>
        private Vector2ColorInt[] TriangulateSector(
            ElvaRo.RenderingDefinitions.PointFloat centerPoint, 
            float pointShapeWidth, float pointShapeHeight, 
            float width, float height, 
            float angle, int color1, out SharpDX.Vector2[] edgePoints)
        {
            // The point count grows with the square root of the size. For example, width 50 and
            // height 50 give sqrt(100) = 10, so 4 + 20 = 24 points around each ellipse.
            int pointsInSector = 4 + 2 * (int)Math.Sqrt(height + width);

            int color = color1;
            Vector2ColorInt[] _sectorShape = null;

            SharpDX.Vector2 _startVector = new SharpDX.Vector2(1f, 0f);
            SharpDX.Matrix _outerScaleMatrix = SharpDX.Matrix.Scaling(pointShapeWidth / 2f, pointShapeHeight / 2f, 0f);
            SharpDX.Matrix _innerScaleMatrix = SharpDX.Matrix.Scaling(width / 2f, height / 2f, 0f);
            // This starts as identity, so point 0 lies on the +X axis of each ellipse before the
            // -angle rotation.
            SharpDX.Matrix _rotateMatrix = SharpDX.Matrix.Identity;
            SharpDX.Matrix _rotateMatrix2 = SharpDX.Matrix.RotationZ((float)(-(double)angle) * (float)Math.PI / 180f);
            SharpDX.Vector2[] _innerSectorVectors = new SharpDX.Vector2[pointsInSector];
            SharpDX.Vector2[] _outerSectorVectors = new SharpDX.Vector2[pointsInSector];

            for (int i = 0; i < pointsInSector; i++)
            {
                // The order rotate, scale, rotate2 steps the unit vector around the circle first,
                // then stretches it into an ellipse, then turns the whole ellipse. Scaling after
                // the per-point rotation keeps the ellipse axes on the shape's own axes.
                _outerSectorVectors[i] = SharpDX.Vector2.TransformCoordinate(_startVector, _rotateMatrix * _outerScaleMatrix * _rotateMatrix2);
                _innerSectorVectors[i] = SharpDX.Vector2.TransformCoordinate(_startVector, _rotateMatrix * _innerScaleMatrix * _rotateMatrix2);
                // This matrix is set for the next iteration, so point i sits at
                // i·360/pointsInSector degrees. With 24 points the step is 15°.
                _rotateMatrix = SharpDX.Matrix.RotationZ((float)(i + 1) * 2f * (float)Math.PI / (float)pointsInSector);
            }

            // edgePoints refers to this same array, and its offsets are not shifted by
            // centerPoint.
            edgePoints = _outerSectorVectors;

            //creates triangles that build into circle
            int numSectorTriangles = pointsInSector * 3 * 2;
            // The name says triangles, but it holds the vertex count: two triangles of three
            // vertices per step, so 24 points give 144 vertices.
            Vector2ColorInt[] _rect2 = new Vector2ColorInt[numSectorTriangles];

            int rectLength = numSectorTriangles;
            int n = 0;
            for (int i = 0; i < pointsInSector; i++)
            {
                // The last step pairs point pointsInSector-1 with point 0 so that the band closes.
                int x = i + 1;

                if (i == pointsInSector - 1)
                    x = 0;

                // The first triangle of the quad between steps i and x is outer i, inner i, outer
                // x.
                _rect2[n].X = centerPoint.X + _outerSectorVectors[i].X;
                _rect2[n].Y = centerPoint.Y + _outerSectorVectors[i].Y;
                _rect2[n].Color = color;
                n++;
                _rect2[n].X = centerPoint.X + _innerSectorVectors[i].X;
                _rect2[n].Y = centerPoint.Y + _innerSectorVectors[i].Y;
                _rect2[n].Color = color;
                n++;
                _rect2[n].X = centerPoint.X + _outerSectorVectors[x].X;
                _rect2[n].Y = centerPoint.Y + _outerSectorVectors[x].Y;
                _rect2[n].Color = color;
                n++;
                // The second triangle is inner i, inner x, outer x. Together the two triangles
                // cover the quad with no gap.
                _rect2[n].X = centerPoint.X + _innerSectorVectors[i].X;
                _rect2[n].Y = centerPoint.Y + _innerSectorVectors[i].Y;
                _rect2[n].Color = color;
                n++;
                _rect2[n].X = centerPoint.X + _innerSectorVectors[x].X;
                _rect2[n].Y = centerPoint.Y + _innerSectorVectors[x].Y;
                _rect2[n].Color = color;
                n++;
                _rect2[n].X = centerPoint.X + _outerSectorVectors[x].X;
                _rect2[n].Y = centerPoint.Y + _outerSectorVectors[x].Y;
                _rect2[n].Color = color;
                n++;
            }

            return _rect2;
        }

        /// <summary>
        /// Builds a filled ellipse as a triangle fan around centerPoint, with width and height as
        /// the full axis lengths. Sine and cosine come from truncated Taylor series instead of
        /// Math.Sin and Math.Cos. The ellipse is drawn unrotated.
        /// </summary>
        private Vector2ColorInt[] TriangulateCircleList(ElvaRo.RenderingDefinitions.PointFloat centerPoint, ElvaRo.RenderingEngine.TextureUVBase t, bool antialiasing, float width, float height, float borderWidth, float angle, int color1, int color2, ElvaRo.RenderingDefinitions.GradientFillPoint gradientFillPoint)
        {
            // This counts triangles, not vertices. For example, width 32 and height 32 give
            // sqrt(64) = 8, so 4 + 16 = 20 triangles, 60 vertices, and an 18° step.
            int numCircleTriangles = 4 + 2*(int)Math.Sqrt(height+width);

            int color = color1;
            int colorGradient = color2;

            // With a solid fill the rim takes the center color, so every vertex ends up the same
            // color.
            if (gradientFillPoint == ElvaRo.RenderingDefinitions.GradientFillPoint.Solid)
                colorGradient = color;

            int numShapePoints = numCircleTriangles * 3;
            Vector2ColorInt[] _rect2 = new Vector2ColorInt[numShapePoints];

            int n = 0;
            // The fan starts at angle π, where cos = -1 and sin = 0, which is the leftmost point
            // (centerPoint.X - width/2, centerPoint.Y).
            float num8 = (float)Math.PI;
            float num9 = 0.0f;
            float num10 = -1f;
            float num11 = num10 * width / 2f;
            float num12 = num9 * height / 2f;

            // The loop writes numCircleTriangles - 1 triangles. Each one reuses the previous rim
            // point in num11/num12 as its second vertex. The last triangle is closed after the
            // loop.
            for (int i = 0; i < numCircleTriangles - 1; i++)
            {
                _rect2[n].X = centerPoint.X;
                _rect2[n].Y = centerPoint.Y;
                _rect2[n].Color = color;
                n++;
                _rect2[n].X = centerPoint.X + num11;
                _rect2[n].Y = centerPoint.Y + num12;
                _rect2[n].Color = colorGradient;
                n++;

                // θ = (i+1)·2π/N - π runs from -π + 2π/N up to π - 2π/N. This keeps every argument
                // inside (-π, π), where the truncated series below stay close to the true values.
                // The error is smallest near 0 and largest near ±π.
                float num13 = (float)(i + 1) * 2f * num8 / numCircleTriangles - num8;
                // This is the sine series through the x^11 term. Its denominators are the odd
                // factorials 3! to 11!.
                num9 = (float)num13 - (float)num13 * (float)num13 * (float)num13 / 6f + (float)num13 * (float)num13 * (float)num13 * (float)num13 * (float)num13 / 120f - (float)num13 * (float)num13 * (float)num13 * (float)num13 * (float)num13 * (float)num13 * (float)num13 / 5040f + (float)num13 * (float)num13 * (float)num13 * (float)num13 * (float)num13 * (float)num13 * (float)num13 * (float)num13 * (float)num13 / 362880f - (float)num13 * (float)num13 * (float)num13 * (float)num13 * (float)num13 * (float)num13 * (float)num13 * (float)num13 * (float)num13 * (float)num13 * (float)num13 / 39916800f;
                // This is the cosine series through the x^10 term. Its denominators are the even
                // factorials 2! to 10!.
                num10 = 1f - (float)num13 * (float)num13 * 0.5f + (float)num13 * (float)num13 * (float)num13 * (float)num13 / 24f - (float)num13 * (float)num13 * (float)num13 * (float)num13 * (float)num13 * (float)num13 / 720f + (float)num13 * (float)num13 * (float)num13 * (float)num13 * (float)num13 * (float)num13 * (float)num13 * (float)num13 / 40320f - (float)num13 * (float)num13 * (float)num13 * (float)num13 * (float)num13 * (float)num13 * (float)num13 * (float)num13 * (float)num13 * (float)num13 / 3628800f;

                // Cosine is scaled by the half width and sine by the half height, so the rim
                // follows an axis-aligned ellipse.
                num11 = num10 * width / 2f;
                num12 = num9 * height / 2f;

                _rect2[n].X = centerPoint.X + num11;
                _rect2[n].Y = centerPoint.Y + num12;
                _rect2[n].Color = colorGradient;
                n++;
            }

            // The closing triangle joins the last computed rim point back to the starting leftmost
            // point.
            _rect2[n].X = centerPoint.X;
            _rect2[n].Y = centerPoint.Y;
            _rect2[n].Color = color;
            n++;
            // At this point n = 3N-2, so n-2 = 3N-4, the third vertex of the loop's last triangle.
            // That is the last rim point.
            _rect2[n].X = _rect2[n - 2].X;
            _rect2[n].Y = _rect2[n - 2].Y;
            _rect2[n].Color = colorGradient;
            n++;
            // Index 1 holds the very first rim point. Writing it fills slot 3N-1, the final slot,
            // so n is not advanced.
            _rect2[n].X = _rect2[1].X;
            _rect2[n].Y = _rect2[1].Y;
            _rect2[n].Color = colorGradient;

            return _rect2;
        }

        /// <summary>
        /// Builds a plus-shaped cross turned by -angle. Its arms are bodyThickness wide and reach
        /// ±width/2 horizontally and ±height/2 vertically. The fill is a fan from the center. A
        /// positive borderWidth adds a band of colorBorder around the whole outline.
        /// </summary>
        private Vector2ColorInt[] TriangulateCrossList(ElvaRo.RenderingDefinitions.PointFloat centerPoint, float width, float height, float borderWidth, float angle, int color1, int color2, int colorBorder, ElvaRo.RenderingDefinitions.GradientFillPoint gradientFillPoint, float bodyThickness)
        {
            float thicknessX = bodyThickness;
            // Every arm edge sits half the body thickness from the center line. For example,
            // bodyThickness 8 puts the edges at ±4.
            float thicknessYUnit = thicknessX / 2f;
            float height2 = height / 2f;
            float width2 = width / 2f;

            int color = color1;
            int colorGradient = color2;
            if (gradientFillPoint == ElvaRo.RenderingDefinitions.GradientFillPoint.Solid)
                colorGradient = color;

            // Border
            bool isBorderEnabled = borderWidth > 0;
            int colorB = colorBorder;
            float borderW = borderWidth;

            Vector2ColorInt[] _rect2 = null;
            // The outline has 12 corners: four where the arms meet, and two at the tip of each
            // arm.
            int pointsInShape = 12;
            SharpDX.Vector2[] _vectors = new SharpDX.Vector2[pointsInShape];
            // The corners go around the cross in one direction: inner corner 0, the top arm tip
            // (1, 2), inner corner 3, the right tip (4, 5), inner corner 6, the bottom tip (7, 8),
            // inner corner 9 and the left tip (10, 11). For example, width 40, height 40 and
            // thickness 8 give (-4,-4), (-4,-20), (4,-20), (4,-4), (20,-4) and so on.
            _vectors[0].X = -thicknessYUnit;
            _vectors[0].Y = -thicknessYUnit;
            _vectors[1].X = -thicknessYUnit;
            _vectors[1].Y = -height2;
            _vectors[2].X = thicknessYUnit;
            _vectors[2].Y = -height2;
            _vectors[3].X = thicknessYUnit;
            _vectors[3].Y = -thicknessYUnit;

            _vectors[4].X = width2;
            _vectors[4].Y = -thicknessYUnit;
            _vectors[5].X = width2;
            _vectors[5].Y = thicknessYUnit;
            _vectors[6].X = thicknessYUnit;
            _vectors[6].Y = thicknessYUnit;
            _vectors[7].X = thicknessYUnit;
            _vectors[7].Y = height2;

            _vectors[8].X = -thicknessYUnit;
            _vectors[8].Y = height2;
            _vectors[9].X = -thicknessYUnit;
            _vectors[9].Y = thicknessYUnit;
            _vectors[10].X = -width2;
            _vectors[10].Y = thicknessYUnit;
            _vectors[11].X = -width2;
            _vectors[11].Y = -thicknessYUnit;

            SharpDX.Matrix _rotate = SharpDX.Matrix.RotationZ((float)(-(double)angle) * (float)Math.PI / 180f);

            for (int i = 0; i < pointsInShape; i++)
            {
                _vectors[i] = SharpDX.Vector2.TransformCoordinate(_vectors[i], _rotate);
            }

            SharpDX.Vector2[] _vB = null;
            int pointsInBShape = pointsInShape;

            // The border outline has the same 12 corners, with borderWidth added to every
            // half-extent.
            if (isBorderEnabled)
            {
                // Growing the arm half-thickness as well as the tips moves every edge, including
                // those at the inner corners, outward by exactly borderWidth. With border 2 the
                // example becomes (-6,-6), (-6,-22), (6,-22) and so on.
                float _thicknessYB = thicknessYUnit + borderW;
                float _width2B = width2 + borderW;
                float _height2B = height2 + borderW;

                _vB = new SharpDX.Vector2[pointsInBShape];
                _vB[0].X = -_thicknessYB;
                _vB[0].Y = -_thicknessYB;
                _vB[1].X = -_thicknessYB;
                _vB[1].Y = -_height2B;
                _vB[2].X = _thicknessYB;
                _vB[2].Y = -_height2B;
                _vB[3].X = _thicknessYB;
                _vB[3].Y = -_thicknessYB;

                _vB[4].X = _width2B;
                _vB[4].Y = -_thicknessYB;
                _vB[5].X = _width2B;
                _vB[5].Y = _thicknessYB;
                _vB[6].X = _thicknessYB;
                _vB[6].Y = _thicknessYB;
                _vB[7].X = _thicknessYB;
                _vB[7].Y = _height2B;

                _vB[8].X = -_thicknessYB;
                _vB[8].Y = _height2B;
                _vB[9].X = -_thicknessYB;
                _vB[9].Y = _thicknessYB;
                _vB[10].X = -_width2B;
                _vB[10].Y = _thicknessYB;
                _vB[11].X = -_width2B;
                _vB[11].Y = -_thicknessYB;

                for (int i = 0; i < pointsInBShape; i++)
                {
                    _vB[i] = SharpDX.Vector2.TransformCoordinate(_vB[i], _rotate);
                }
            }

            int pointsInRect = pointsInShape;
            int c = 0;
            if (isBorderEnabled) c = 24; // outer 12 + inner 12

            // Without a border there are 12 fan triangles, or 36 vertices. With a border, 24 band
            // triangles are added, giving 108 vertices, and the band comes first in the array.
            _rect2 = new Vector2ColorInt[(pointsInRect + c) * 3];

            int n = 0;
            if (isBorderEnabled)
            {
                // Each pair of rows covers the quad between outline edge k→k+1 and the matching
                // border edge. The rows run from edge 1→2 through edge 0→1, so all 12 edges are
                // covered.
                SharpDX.Vector2[] _v = new SharpDX.Vector2[] {
                    _vB[1], _vB[2], _vectors[2],
                    _vB[1], _vectors[2], _vectors[1],

                    _vB[2], _vB[3], _vectors[2],
                    _vectors[2], _vB[3], _vectors[3],

                    _vB[3], _vB[4], _vectors[4],
                    _vB[3], _vectors[4], _vectors[3],

                    _vB[4], _vB[5], _vectors[4],
                    _vectors[4], _vB[5], _vectors[5],

                    _vectors[5], _vB[5], _vB[6],
                    _vectors[6], _vectors[5], _vB[6],

                    _vB[6], _vB[7], _vectors[7],
                    _vectors[6], _vB[6], _vectors[7],

                    _vectors[8], _vB[7], _vB[8],
                    _vectors[8], _vectors[7], _vB[7],

                    _vB[9], _vectors[8], _vB[8],
                    _vectors[9], _vectors[8], _vB[9],

                    _vectors[10], _vB[9], _vB[10],
                    _vectors[10], _vectors[9], _vB[9],

                    _vB[11], _vectors[10], _vB[10],
                    _vB[11], _vectors[11], _vectors[10],

                    _vB[11], _vB[0], _vectors[11],
                    _vB[0], _vectors[0], _vectors[11],

                    _vB[1], _vectors[1], _vB[0],
                    _vectors[1], _vectors[0], _vB[0]
                };

                // c counts triangles, so this is 24 × 3 = 72 band vertices.
                int numShapePoints = c * 3;

                for (int i = 0; i < numShapePoints; i++)
                {
                    _rect2[n].X = centerPoint.X + _v[i].X;
                    _rect2[n].Y = centerPoint.Y + _v[i].Y;
                    _rect2[n].Color = colorB;
                    n++;
                }
            }

            // The plus shape is star-shaped as seen from its center, so a fan of 12 triangles
            // through consecutive outline corners covers it without overlap. The center gets color
            // and the rim gets colorGradient.
            for (int i = 0; i < pointsInRect; i++)
            {
                _rect2[n].X = centerPoint.X;
                _rect2[n].Y = centerPoint.Y;
                _rect2[n].Color = color;
                n++;
                _rect2[n].X = centerPoint.X + _vectors[i].X;
                _rect2[n].Y = centerPoint.Y + _vectors[i].Y;
                _rect2[n].Color = colorGradient;
                n++;

                // Corner 11 is paired with corner 0 to close the fan.
                int x = i + 1;

                if (i == pointsInShape - 1)
                    x = 0;

                _rect2[n].X = centerPoint.X + _vectors[x].X;
                _rect2[n].Y = centerPoint.Y + _vectors[x].Y;
                _rect2[n].Color = colorGradient;
                n++;
            }

            return _rect2;
        }

        /// <summary>
        /// Builds an aim mark of four wedges. Each wedge has its tip at centerPoint and its base
        /// pointing outward along one axis, and the whole mark is turned by -angle. A positive
        /// borderWidth adds a colorBorder band just beyond each wedge's base, not along its sides.
        /// </summary>
        private Vector2ColorInt[] TriangulateCrossAimList(ElvaRo.RenderingDefinitions.PointFloat centerPoint, ElvaRo.RenderingDefinitions.Shape shape, bool antialiasing, float width, float height, float borderWidth, int colorBorder, float angle, int color1, int color2, ElvaRo.RenderingDefinitions.GradientFillPoint gradientFill)
        {
            
            int color = color1;
            int colorGradient = color2;
            if (gradientFill == ElvaRo.RenderingDefinitions.GradientFillPoint.Solid)
                colorGradient = color;

            // Border
            int colorB = colorBorder;
            // This is the number of wedges, placed 90° apart.
            int pointsInShape = 4; // number of vertices in star 
            int pointsInTriangle = 3; // vertices in a triangle 3 

            Vector2ColorInt[] _rect2 = null;

            // Border
            float borderZoom = borderWidth / height * 2;
            bool isBorderEnabled = false;
            if (borderWidth > 0)
            {
                isBorderEnabled = true;
            }

            // Actual triangle 
            SharpDX.Vector2[] vector = new SharpDX.Vector2[pointsInTriangle];
            // The unit wedge has its tip at the origin and its base on y = -1, from x -0.35 to
            // 0.35.
            vector[0].X = 0.0f;
            vector[0].Y = 0.0f;
            vector[1].X = -(float)(0.35 / 1); // width
            vector[1].Y = -(float)(1.0 / 1);
            vector[2].X = (float)(0.35 / 1); // width
            vector[2].Y = -(float)(1.0 / 1);

            SharpDX.Matrix scaleMatrix = SharpDX.Matrix.Scaling(width / 2f, height / 2f, 0f);
            SharpDX.Matrix rotateMatrix = SharpDX.Matrix.Identity;
            SharpDX.Matrix rotateMatrix2 = SharpDX.Matrix.RotationZ((float)(-(double)angle) * (float)Math.PI / 180f);
            SharpDX.Vector2[] _vectors = new SharpDX.Vector2[pointsInShape * pointsInTriangle];
            float unitAngle = (float)(2.0 * Math.PI / (float)pointsInShape);

            for (int i = 0; i < pointsInShape; i++)
            {
                // Wedge i takes three consecutive slots: its tip at 3i and its base ends at 3i+1
                // and 3i+2.
                _vectors[i * pointsInTriangle] = vector[0];
                _vectors[i * pointsInTriangle + 1] = vector[1];
                _vectors[i * pointsInTriangle + 2] = vector[2];

                // Each point is turned by i·90°, scaled, then turned by -angle. For example, width
                // 40, height 40 and angle 0 put wedge 0's base at y = -20 with its ends at x = ±7.
                _vectors[i * pointsInTriangle] = SharpDX.Vector2.TransformCoordinate(_vectors[i * pointsInTriangle], rotateMatrix * scaleMatrix * rotateMatrix2);
                _vectors[i * pointsInTriangle + 1] = SharpDX.Vector2.TransformCoordinate(_vectors[i * pointsInTriangle + 1], rotateMatrix * scaleMatrix * rotateMatrix2);
                _vectors[i * pointsInTriangle + 2] = SharpDX.Vector2.TransformCoordinate(_vectors[i * pointsInTriangle + 2], rotateMatrix * scaleMatrix * rotateMatrix2);

                // This matrix is set for the next wedge, so wedge 0 uses no extra turn.
                rotateMatrix = SharpDX.Matrix.RotationZ((float)(i + 1) * unitAngle);
            }

            SharpDX.Vector2[] _vB = null;

            // Content of the border
            if (isBorderEnabled)
            {
                // borderZoom is 2·borderWidth/height, so in the vertical direction the base moves
                // out by exactly borderWidth. For example, height 40 and border 2 give zoom 0.1,
                // which moves the base from y = -20 to y = -22. Horizontally it moves by
                // borderWidth·width/height. A height of 0 makes this scale non-finite.
                SharpDX.Matrix scaleMatrixB = SharpDX.Matrix.Scaling((width / 2f) * (1 + borderZoom), (height / 2f) * (1 + borderZoom), 0f);
                // Only the two base points are enlarged, because the border band never touches the
                // tip.
                int pointsInTriangle2 = pointsInTriangle - 1;
                _vB = new SharpDX.Vector2[pointsInShape * pointsInTriangle2];

                // The per-wedge turn is reset so the enlarged bases line up with the wedges built
                // above.
                rotateMatrix = SharpDX.Matrix.Identity;

                for (int i = 0; i < pointsInShape; i++)
                {
                    _vB[i * pointsInTriangle2] = vector[1];
                    _vB[i * pointsInTriangle2 + 1] = vector[2];

                    _vB[i * pointsInTriangle2] = SharpDX.Vector2.TransformCoordinate(_vB[i * pointsInTriangle2], rotateMatrix * scaleMatrixB * rotateMatrix2);
                    _vB[i * pointsInTriangle2 + 1] = SharpDX.Vector2.TransformCoordinate(_vB[i * pointsInTriangle2 + 1], rotateMatrix * scaleMatrixB * rotateMatrix2);

                    rotateMatrix = SharpDX.Matrix.RotationZ((float)(i + 1) * unitAngle);
                }
            }

            // The fill takes 12 vertices. With a border, 24 more are added for two triangles per
            // wedge, 36 in all, and the border vertices come first.
            int pointsInRect = pointsInShape * pointsInTriangle;

            if (isBorderEnabled)
            {
                pointsInRect += (pointsInShape * 2 * 3); // There are 2 border trinagles per outer-inner pair
            }

            _rect2 = new Vector2ColorInt[pointsInRect];

            int n = 0;

            // Triangles for border
            if (isBorderEnabled)
            {
                n = 0;
                int indexOuter = 1; // Only the outer part is used to put rotation angle to the border
                int indexInner = 0; // index for the inner part of the border

                // indexInner steps through _vB two at a time, and indexOuter steps through each
                // wedge's base ends in _vectors, starting at slot 1 and moving three slots per
                // wedge.
                for (int i = 0; i < pointsInShape; i++)
                {
                    // These two triangles, (enlarged end 0, enlarged end 1, base end 2) and
                    // (enlarged end 0, base end 2, base end 1), fill the quad between the wedge
                    // base and its enlarged copy.
                    _rect2[n].X = centerPoint.X + _vB[indexInner].X;
                    _rect2[n].Y = centerPoint.Y + _vB[indexInner].Y;
                    _rect2[n].Color = colorB;
                    n++;
                    _rect2[n].X = centerPoint.X + _vB[indexInner + 1].X;
                    _rect2[n].Y = centerPoint.Y + _vB[indexInner + 1].Y;
                    _rect2[n].Color = colorB;
                    n++;
                    _rect2[n].X = centerPoint.X + _vectors[indexOuter + 1].X;
                    _rect2[n].Y = centerPoint.Y + _vectors[indexOuter + 1].Y;
                    _rect2[n].Color = colorB;
                    n++;
                    _rect2[n].X = centerPoint.X + _vB[indexInner].X;
                    _rect2[n].Y = centerPoint.Y + _vB[indexInner].Y;
                    _rect2[n].Color = colorB;
                    n++;
                    _rect2[n].X = centerPoint.X + _vectors[indexOuter + 1].X;
                    _rect2[n].Y = centerPoint.Y + _vectors[indexOuter + 1].Y;
                    _rect2[n].Color = colorB;
                    n++;
                    _rect2[n].X = centerPoint.X + _vectors[indexOuter].X;
                    _rect2[n].Y = centerPoint.Y + _vectors[indexOuter].Y;
                    _rect2[n].Color = colorB;
                    n++;

                    indexInner = indexInner + 2;
                    indexOuter = indexOuter + pointsInTriangle;
                }
            }

            // Content of the shape
            for (int i = 0; i < pointsInShape; i++)
            {
                // Each wedge is drawn with color at its tip and colorGradient at both base ends,
                // so any gradient runs outward from the center.
                _rect2[n].X = centerPoint.X + _vectors[i * pointsInTriangle].X;
                _rect2[n].Y = centerPoint.Y + _vectors[i * pointsInTriangle].Y;
                _rect2[n].Color = color;
                n++;
                _rect2[n].X = centerPoint.X + _vectors[i * pointsInTriangle + 1].X;
                _rect2[n].Y = centerPoint.Y + _vectors[i * pointsInTriangle + 1].Y;
                _rect2[n].Color = colorGradient;
                n++;
                _rect2[n].X = centerPoint.X + _vectors[i * pointsInTriangle + 2].X;
                _rect2[n].Y = centerPoint.Y + _vectors[i * pointsInTriangle + 2].Y;
                _rect2[n].Color = colorGradient;
                n++;
            }

            return _rect2;
        }

        /// <summary>
        /// Builds only the border band of a triangle: three quads between an outer triangle and an
        /// inner triangle made 2·borderWidth smaller, all in color1. The inner corners are returned
        /// through edge, relative to the center, so a caller can fill the inside separately.
        /// </summary>
        private Vector2ColorInt[] TriangulateTriangleList(
            ElvaRo.RenderingDefinitions.PointFloat centerPoint, 
            ElvaRo.RenderingDefinitions.Shape shape, 
            ElvaRo.RenderingEngine.TextureUVBase texture, 
            bool antialiasing, float width, float height, float borderWidth, 
            float angle, out SharpDX.Vector2[] edge, int color1)
        {
            int pointsInTriangle = 3;

            int color = color1;
            Vector2ColorInt[] _rect2 = null;

            SharpDX.Vector2 vector = new SharpDX.Vector2(0f, -1f);
            // Both axes are scaled by size·2/π. For example, width 100 puts the corners 63.66
            // units from the center before the angle rotation.
            float unitCorrection = (float)(2.0 / Math.PI);
            SharpDX.Matrix scaleMatrix = SharpDX.Matrix.Scaling(width * unitCorrection, height * unitCorrection, 0f);
            // If 2·borderWidth exceeds the width or height, the inner scale turns negative and the
            // inner corners flip across the center.
            SharpDX.Matrix scaleMatrix2 = SharpDX.Matrix.Scaling((width - borderWidth * 2) * unitCorrection, (height - borderWidth * 2) * unitCorrection, 0f);
            SharpDX.Matrix rotateMatrix = SharpDX.Matrix.RotationZ((float)(-(double)angle) * (float)Math.PI / 180f);

            SharpDX.Vector2[] _outer = new SharpDX.Vector2[pointsInTriangle];
            SharpDX.Vector2[] _inner = new SharpDX.Vector2[pointsInTriangle];

            // Loop triangle
            for (int i = 0; i < pointsInTriangle; i++)
            {
                // Turns the starting point (0, -1) by i * 120 degrees, so corner 0 lies on the
                // starting direction.
                SharpDX.Matrix triangleRotation = SharpDX.Matrix.RotationZ((float)i * 2f * (float)Math.PI / pointsInTriangle);

                _outer[i] = SharpDX.Vector2.TransformCoordinate(vector, triangleRotation);
                // The corner is turned first, then scaled and turned by -angle, so its distance
                // from the center depends on width and height.
                _outer[i] = SharpDX.Vector2.TransformCoordinate(_outer[i], scaleMatrix * rotateMatrix);

                _inner[i] = SharpDX.Vector2.TransformCoordinate(vector, triangleRotation);
                _inner[i] = SharpDX.Vector2.TransformCoordinate(_inner[i], scaleMatrix2 * rotateMatrix);
            }

            // edge refers to this same array of inner offsets, with no centerPoint added.
            edge = _inner;

            // Three sides, two triangles per side, and three vertices per triangle make 18
            // vertices.
            const int numShapePoints = 18; // 6 * 3
            _rect2 = new Vector2ColorInt[numShapePoints];
            int n = 0;

            // The first two triangles, (o0, i1, i0) and (o0, o1, i1), cover the quad along the
            // side from corner 0 to corner 1.
            _rect2[n].X = centerPoint.X + _outer[0].X;
            _rect2[n].Y = centerPoint.Y + _outer[0].Y;
            _rect2[n++].Color = color;
            _rect2[n].X = centerPoint.X + _inner[1].X;
            _rect2[n].Y = centerPoint.Y + _inner[1].Y;
            _rect2[n++].Color = color;
            _rect2[n].X = centerPoint.X + _inner[0].X;
            _rect2[n].Y = centerPoint.Y + _inner[0].Y;
            _rect2[n++].Color = color;

            _rect2[n].X = centerPoint.X + _outer[0].X;
            _rect2[n].Y = centerPoint.Y + _outer[0].Y;
            _rect2[n++].Color = color;
            _rect2[n].X = centerPoint.X + _outer[1].X;
            _rect2[n].Y = centerPoint.Y + _outer[1].Y;
            _rect2[n++].Color = color;
            _rect2[n].X = centerPoint.X + _inner[1].X;
            _rect2[n].Y = centerPoint.Y + _inner[1].Y;
            _rect2[n++].Color = color;

            // The next two triangles, (o0, i0, i2) and (o0, i2, o2), cover the quad along the side
            // from corner 0 to corner 2.
            _rect2[n].X = centerPoint.X + _outer[0].X;
            _rect2[n].Y = centerPoint.Y + _outer[0].Y;
            _rect2[n++].Color = color;
            _rect2[n].X = centerPoint.X + _inner[0].X;
            _rect2[n].Y = centerPoint.Y + _inner[0].Y;
            _rect2[n++].Color = color;
            _rect2[n].X = centerPoint.X + _inner[2].X;
            _rect2[n].Y = centerPoint.Y + _inner[2].Y;
            _rect2[n++].Color = color;

            _rect2[n].X = centerPoint.X + _outer[0].X;
            _rect2[n].Y = centerPoint.Y + _outer[0].Y;
            _rect2[n++].Color = color;
            _rect2[n].X = centerPoint.X + _inner[2].X;
            _rect2[n].Y = centerPoint.Y + _inner[2].Y;
            _rect2[n++].Color = color;
            _rect2[n].X = centerPoint.X + _outer[2].X;
            _rect2[n].Y = centerPoint.Y + _outer[2].Y;
            _rect2[n++].Color = color;

            // The last two triangles, (i2, i1, o1) and (i2, o1, o2), cover the quad along the side
            // from corner 1 to corner 2.
            _rect2[n].X = centerPoint.X + _inner[2].X;
            _rect2[n].Y = centerPoint.Y + _inner[2].Y;
            _rect2[n++].Color = color;
            _rect2[n].X = centerPoint.X + _inner[1].X;
            _rect2[n].Y = centerPoint.Y + _inner[1].Y;
            _rect2[n++].Color = color;
            _rect2[n].X = centerPoint.X + _outer[1].X;
            _rect2[n].Y = centerPoint.Y + _outer[1].Y;
            _rect2[n++].Color = color;

            _rect2[n].X = centerPoint.X + _inner[2].X;
            _rect2[n].Y = centerPoint.Y + _inner[2].Y;
            _rect2[n++].Color = color;
            _rect2[n].X = centerPoint.X + _outer[1].X;
            _rect2[n].Y = centerPoint.Y + _outer[1].Y;
            _rect2[n++].Color = color;
            _rect2[n].X = centerPoint.X + _outer[2].X;
            _rect2[n].Y = centerPoint.Y + _outer[2].Y;
            _rect2[n++].Color = color;

            return _rect2;
        }

        /// <summary>
        /// Writes a filled triangle from the three corner offsets in aSectorVectors. A linear or
        /// solid fill, or two equal colors, gives one triangle with per-corner colors. Any other
        /// fill with two different colors gives a three-triangle fan blending from the center to
        /// the corners. Only centerPoint, the corner offsets, the colors and the fill settings are
        /// read.
        /// </summary>
        private Vector2ColorInt[] TriangulateTriangleListInner(
            ElvaRo.RenderingDefinitions.PointFloat centerPoint, 
            ElvaRo.RenderingDefinitions.Shape shape, 
            ElvaRo.RenderingEngine.TextureUVBase texture, 
            bool antialiasing, float width, float height, float borderWidth, 
            float angle, SharpDX.Vector2[] aSectorVectors, int color1, int color2, 
            ElvaRo.RenderingDefinitions.GradientFillPoint gradientFill, 
            ElvaRo.RenderingDefinitions.Direction gradientDirection)
        {
            int pointsInTriangle = 3;

            Vector2ColorInt[] _rect2 = null;
            int n = 0;

            // The else branch is reached only when color1 and color2 differ and the fill is
            // neither Linear nor Solid.
            if (color1 == color2 || gradientFill == ElvaRo.RenderingDefinitions.GradientFillPoint.Linear || gradientFill == ElvaRo.RenderingDefinitions.GradientFillPoint.Solid)
            {
                int c1 = color1;
                int c2 = color2;

                // A linear fill with Direction.None, or any solid fill, collapses to one color, so
                // the direction choices below only swap equal values.
                if (gradientFill == ElvaRo.RenderingDefinitions.GradientFillPoint.Linear && gradientDirection == ElvaRo.RenderingDefinitions.Direction.None)
                {
                    c2 = c1;
                }
                else if (gradientFill == ElvaRo.RenderingDefinitions.GradientFillPoint.Solid)
                {
                    c2 = c1;
                }

                // By default, which covers Down, Vertical and any direction not checked below,
                // corner 0 gets c1 and corners 1 and 2 get c2.
                int color00 = c1;
                int color11 = c2;
                int color22 = c2;

                if (gradientDirection == ElvaRo.RenderingDefinitions.Direction.Up)
                {
                    // Up reverses the default: corner 0 gets c2 and the other two corners get c1.
                    color00 = c2;
                    color11 = c1;
                    color22 = c1;
                }
                else if (gradientDirection == ElvaRo.RenderingDefinitions.Direction.Right || gradientDirection == ElvaRo.RenderingDefinitions.Direction.Horizontal)
                {
                    // Right and Horizontal set corner 1 apart (c2) from corners 0 and 2 (c1).
                    color00 = c1;
                    color11 = c2;
                    color22 = c1;
                }
                else if (gradientDirection == ElvaRo.RenderingDefinitions.Direction.Left)
                {
                    // Left sets corner 2 apart (c2) from corners 0 and 1 (c1).
                    color00 = c1;
                    color11 = c1;
                    color22 = c2;
                }

                const int numShapePoints2 = 3;
                _rect2 = new Vector2ColorInt[numShapePoints2];
                n = 0;
                _rect2[n].X = centerPoint.X + aSectorVectors[0].X;
                _rect2[n].Y = centerPoint.Y + aSectorVectors[0].Y;
                _rect2[n].Color = color00;
                n++;
                _rect2[n].X = centerPoint.X + aSectorVectors[1].X;
                _rect2[n].Y = centerPoint.Y + aSectorVectors[1].Y;
                _rect2[n].Color = color11;
                n++;
                _rect2[n].X = centerPoint.X + aSectorVectors[2].X;
                _rect2[n].Y = centerPoint.Y + aSectorVectors[2].Y;
                _rect2[n].Color = color22;
                n++;
            }
            else
            {
                // Gradient
                int c00 = color1;
                int c11 = color2;

                // Three fan triangles of three vertices each make 9 vertices. Each triangle runs
                // from the center in color1 to two neighboring corners in color2.
                const int numShapePoints2 = 3 * 3;
                _rect2 = new Vector2ColorInt[numShapePoints2];
                n = 0;
                for (int i = 0; i < pointsInTriangle; i++)
                {
                    _rect2[n].X = centerPoint.X;
                    _rect2[n].Y = centerPoint.Y;
                    _rect2[n].Color = c00;
                    n++;
                    _rect2[n].X = centerPoint.X + aSectorVectors[i].X;
                    _rect2[n].Y = centerPoint.Y + aSectorVectors[i].Y;
                    _rect2[n].Color = c11;
                    n++;

                    int x = i + 1;

                    // The last corner is paired with corner 0 so the fan closes.
                    if (i == pointsInTriangle - 1)
                        x = 0;

                    _rect2[n].X = centerPoint.X + aSectorVectors[x].X;
                    _rect2[n].Y = centerPoint.Y + aSectorVectors[x].Y;
                    _rect2[n].Color = c11;
                    n++;
                }
            }

            return _rect2;
        }

        /// <summary>
        /// Builds a filled triangle of the same size, shape and turn as the bordered overload's
        /// outer triangle. This overload only computes the three corner offsets;
        /// TriangulateTriangleListInner picks the colors and writes the vertices.
        /// </summary>
        private Vector2ColorInt[] TriangulateTriangleList(ElvaRo.RenderingDefinitions.PointFloat centerPoint, ElvaRo.RenderingDefinitions.Shape shape, ElvaRo.RenderingEngine.TextureUVBase texture, bool antialiasing, float width, float height, float borderWidth, float angle, int color1, int color2, ElvaRo.RenderingDefinitions.GradientFillPoint gradientFill, ElvaRo.RenderingDefinitions.Direction gradientDirection)
        {
            int pointsInTriangle = 3;

            SharpDX.Vector2 vector = new SharpDX.Vector2(0f, -1f);
            float unitCorrection = (float)(2.0 / Math.PI);
            // The same 2/π scale as the bordered overload makes this fill's corners line up with
            // that overload's outer corners when the width, height and angle match.
            SharpDX.Matrix scaleMatrix = SharpDX.Matrix.Scaling(width * unitCorrection, height * unitCorrection, 0f);
            SharpDX.Matrix rotateMatrix = SharpDX.Matrix.RotationZ((float)(-(double)angle) * (float)Math.PI / 180f);

            SharpDX.Vector2[] _outer = new SharpDX.Vector2[pointsInTriangle];

            // Loop triangle
            for (int i = 0; i < pointsInTriangle; i++)
            {
                SharpDX.Matrix triangleRotation = SharpDX.Matrix.RotationZ((float)i * 2f * (float)Math.PI / pointsInTriangle);

                _outer[i] = SharpDX.Vector2.TransformCoordinate(vector, triangleRotation);
                _outer[i] = SharpDX.Vector2.TransformCoordinate(_outer[i], scaleMatrix * rotateMatrix);
            }

            // The corners go in as offsets; the inner method adds centerPoint.
            return TriangulateTriangleListInner(centerPoint, shape, texture, antialiasing, width, height, borderWidth, angle, _outer, color1, color2, gradientFill, gradientDirection);

        }
        #endregion

    }
}
