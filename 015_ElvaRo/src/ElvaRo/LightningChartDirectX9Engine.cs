/*
 * Turns one styled point into drawable geometry stored on a DxShape render operation. Render has
 * two early exits: a pickable shape only gets its offset updated, and a bitmap shape gets a
 * textured quad. Every other kind goes through a switch over shape kinds to builders that are
 * given (_x, _y) as the position. For bordered rectangles and triangles, the ring builder returns
 * the inner corners that the fill builder then uses, and the ring vertices come before the fill in
 * the combined array. The result is stored raw or converted depending on rbems, with a draw mode
 * chosen per shape. The incoming operation is reused in the general path and replaced in the
 * bitmap path.
 */
using System;
using SharpDX;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo
{
    internal partial class LightningChartDirectX9Engine : RenderingEngineBase
    {
        /// <summary>
        /// Rebuilds renderOperation in place for one point at (_x, _y). When no vertices come out,
        /// the caller's operation is left exactly as it was passed in. The bitmap path with a
        /// negative brush key instead hands the operation to RenderOperation.StopRendering.
        /// </summary>
        public override void Render(ref RenderOperation renderOperation, int _x, int _y, RenderStyleBasic style)
        {
            // A pickable series keeps its existing geometry and reads nothing else from the style.
            // Only the offset from style.location is passed on, so _x = 105 with location.X = 100
            // gives 5.
            if (renderOperation is DxShape && style.isPickableSeries)
            {
                PositionPickableShapeApi11(renderOperation as DxShape, _x - style.location.X, _y - style.location.Y);
                return;
            }

            var shape = style.shape;
            var brushKey = style.brushKey;
            var isFlat = style.isFlat;
            var sizeX = style.sizeX;
            var sizeY = style.sizeY;
            var col1 = style.color1;
            var col2 = style.color2;
            var col3 = style.color3;
            var fillStyle = style.fillStyle;
            var gradientDirection = style.gradientDirection;
            var borderWidth = style.borderWidth;
            var borderColor = style.borderColor;
            var angle = style.angle;
            var bitmapMode = style.bitmapMode;
            var shapeParameter = style.shapeParameter;

            // The brush is looked up once and shared by the bitmap path and the shape builders.
            // The as-cast yields null when the key's brush is not a DxBrush.
            var brush = Brushes.GetBrushFromKey(brushKey) as DxBrush;

            TexturedVertex[] corners;
            int lenCorners, i;

            if (shape == Shape3DBasic.Bitmap)
            {
                // With a negative brush key no quad is built: the operation goes to StopRendering
                // and Render returns.
                if (brushKey < 0)
                {
                    RenderOperation.StopRendering(ref renderOperation);
                    return;
                }

                corners = CreateBitmapVertices(new PointFloat[] { new PointFloat(_x, _y) }, sizeX, sizeY, borderWidth, angle, bitmapMode);
                lenCorners = corners.Length;
                // Snaps each corner to a half-pixel position: X is truncated then raised by 0.5,
                // and Y is truncated then lowered by 0.5, so (10.7, 20.3) becomes (10.5, 19.5).
                // The cast truncates toward zero, so an X of -3.7 becomes -2.5, not -3.5.
                for (i = 0; i < lenCorners; i++)
                {
                    corners[i].X = (int)corners[i].X + 0.5f;
                    corners[i].Y = (int)corners[i].Y - 0.5f;
                }

                // An incoming DxShape is not reused here. Brushes.Requested is called for the key,
                // the old shape is disposed, and a fresh DxShape carrying the brush key takes its
                // place.
                var oldShape = renderOperation as DxShape;
                if (oldShape != null)
                {
                    Brushes.Requested(brushKey, 1); oldShape.Dispose(); oldShape = null;
                }

                if (oldShape == null)
                {
                    oldShape = new DxShape(this);
                    oldShape._brushKey = brushKey;
                }

                // Bitmap shapes draw from the textured outline corners alone, so the flat point
                // buffer is cleared and the draw mode set to Bitmap.
                oldShape._brush = brush;
                oldShape._binaryPointsFullFlat = null;
                oldShape._binaryVectorsOutline = corners;
                oldShape._drawMode = DrawMode.Bitmap;

                renderOperation = oldShape;
                return;
            }

            Vertex[] vertices = null;
            Vertex[] border = null;
            Vertex[] all = null;
            // Border builders take the outer extent, the fill size plus the border on both sides.
            // sizeX 10 with borderWidth 2 gives 14, and the builders subtract 2 * borderWidth
            // again, which lands the inner edge back on 10.
            float outerSizeX = sizeX + 2f * borderWidth;
            float outerSizeY = sizeY + 2f * borderWidth;
            // tmp is the incoming DxShape, or null when the operation is of another type; it is
            // reused below instead of allocating a new shape.
            var tmp = renderOperation as DxShape;
            uint[] indices = null;

            switch (shape)
            {
                case Shape3DBasic.Circle:
                    if (borderWidth > 0f)
                    {
                        Vector2[] innerCorners;
                        // The border ring is built first because it supplies innerCorners, and the
                        // fill size depends on their count. fillCount reserves three vertices per
                        // inner corner, so 32 inner corners reserve 96 slots ahead of the border
                        // vertices.
                        BasicVertex[] borderVertices = RenderingEngineBase.CreateCircleBorder(new PointFloat(_x, _y), brush, isFlat, outerSizeX, outerSizeY, borderWidth, angle, out innerCorners, borderColor);
                        int fillCount = innerCorners.Length * 3;
                        // The previous shape's vertex array is reused only when its length matches
                        // exactly. Any other length, or a shape whose _vertices was left null by
                        // the converted form, gets a new array.
                        if (tmp != null && tmp._vertices != null && tmp._vertices.Length == fillCount + borderVertices.Length)
                        {
                            vertices = tmp._vertices;
                        }
                        else
                        {
                            vertices = new Vertex[fillCount + borderVertices.Length];
                        }
                        RenderingEngineBase.CreateCircle<Vertex>(new PointFloat(_x, _y), brush, isFlat, sizeX, sizeY, borderWidth, angle, innerCorners, ref vertices, col1, col2, fillStyle);
                        // Border vertices are appended after the fill slots, copying only position
                        // and color from BasicVertex into Vertex.
                        for (int j = 0; j < borderVertices.Length; j++)
                        {
                            vertices[j + fillCount].X = borderVertices[j].X;
                            vertices[j + fillCount].Y = borderVertices[j].Y;
                            vertices[j + fillCount].Color = borderVertices[j].Color;
                        }
                    }
                    else
                    {
                        // Without a border the whole circle comes from the point-list builder, and
                        // no buffer from the previous shape is reused.
                        vertices = CreateCircle(new PointFloat[] { new PointFloat(_x, _y) }, shape, brush, isFlat, sizeX, sizeY, borderWidth, angle, (PointColors)col1, (PointColors)col2, fillStyle);
                    }
                    break;

                case Shape3DBasic.Rectangle:
                    // With a border, ring and fill come from separate builders.
                    // CreateRectangleBorder returns the ring triangles plus innerCorners, and
                    // CreateRectangle fills exactly those corners, so the two share their edge.
                    if (borderWidth > 0f)
                    {
                        Vector2[] innerCorners;
                        border = CreateRectangleBorder(new PointFloat[] { new PointFloat(_x, _y) }, shape, brush, isFlat, outerSizeX, outerSizeY, borderWidth, angle, out innerCorners, (PointColors)borderColor);
                        vertices = CreateRectangle(new PointFloat(_x, _y), shape, brush, isFlat, sizeX, sizeY, borderWidth, angle, innerCorners, col1, col2, fillStyle, gradientDirection);
                    }
                    else
                    {
                        vertices = CreateRectangleWithoutBorder(new PointFloat[] { new PointFloat(_x, _y) }, shape, brush, isFlat, sizeX, sizeY, borderWidth, angle, (PointColors)col1, (PointColors)col2, fillStyle, gradientDirection);
                    }
                    break;

                case Shape3DBasic.Triangle:
                    // Triangles use the same split: the ring builder's inner corners go to
                    // FillTriangle, which uses them unchanged as the fill's corners.
                    if (borderWidth > 0f)
                    {
                        Vector2[] innerCorners;
                        border = CreateTriangle(new PointFloat[] { new PointFloat(_x, _y) }, shape, brush, isFlat, outerSizeX, outerSizeY, borderWidth, angle, out innerCorners, (PointColors)borderColor);
                        vertices = FillTriangle(new PointFloat[] { new PointFloat(_x, _y) }, shape, brush, isFlat, sizeX, sizeY, borderWidth, angle, innerCorners, (PointColors)col1, (PointColors)col2, fillStyle, gradientDirection);
                    }
                    else
                    {
                        vertices = CreateTriangle(new PointFloat[] { new PointFloat(_x, _y) }, shape, brush, isFlat, sizeX, sizeY, borderWidth, angle, (PointColors)col1, (PointColors)col2, fillStyle, gradientDirection);
                    }
                    break;

                case Shape3DBasic.Star:
                    {
                        // Star and arrow builders return BasicVertex arrays. These are copied
                        // field by field into a fresh Vertex array, so no previous buffer is
                        // reused for these shapes.
                        BasicVertex[] starVertices = RenderingEngineBase.CreateStar(new PointFloat(_x, _y), sizeX, sizeY, angle, borderWidth, shape, fillStyle, col1, col2, col3, borderColor, shapeParameter);
                        int count = starVertices.Length;
                        vertices = new Vertex[count];
                        for (int j = 0; j < count; j++)
                        {
                            vertices[j].X = starVertices[j].X;
                            vertices[j].Y = starVertices[j].Y;
                            vertices[j].Color = starVertices[j].Color;
                        }
                        break;
                    }

                case Shape3DBasic.Diamond:
                    // The diamond builder takes the border width and color itself, so no separate
                    // ring is built and the result is drawn as plain triangles.
                    vertices = CreateDiamond(new PointFloat[] { new PointFloat(_x, _y) }, shape, brush, isFlat, sizeX, sizeY, borderWidth, (PointColors)borderColor, angle, (PointColors)col1, (PointColors)col2, fillStyle);
                    break;

                case Shape3DBasic.Arrow:
                case Shape3DBasic.DoubleArrow:
                    {
                        // Arrow and DoubleArrow share one builder, which receives the shape to
                        // tell them apart; its output is copied the same way as the star's.
                        BasicVertex[] arrowVertices = RenderingEngineBase.CreateArrow(new PointFloat(_x, _y), shape, sizeX, sizeY, borderWidth, angle, (PointColors)col1, (PointColors)col2, (PointColors)col3, (PointColors)borderColor, shapeParameter);
                        int count = arrowVertices.Length;
                        vertices = new Vertex[count];
                        for (int j = 0; j < count; j++)
                        {
                            vertices[j].X = arrowVertices[j].X;
                            vertices[j].Y = arrowVertices[j].Y;
                            vertices[j].Color = arrowVertices[j].Color;
                        }
                        break;
                    }

                case Shape3DBasic.Cross:
                    // The line-style shapes take only col1 for color and are later given the Lines
                    // draw mode instead of triangles.
                    vertices = CreateCross(new PointFloat[] { new PointFloat(_x, _y) }, shape, sizeX, sizeY, angle, col1);
                    break;

                case Shape3DBasic.CrossDiagonal:
                    vertices = CreateCrossDiagonal(new PointFloat[] { new PointFloat(_x, _y) }, shape, sizeX, sizeY, angle, col1);
                    break;

                case Shape3DBasic.ForwardSlash:
                    vertices = CreateForwardSlash(new PointFloat[] { new PointFloat(_x, _y) }, shape, sizeX, sizeY, angle, col1);
                    break;

                case Shape3DBasic.BackSlash:
                    vertices = CreateBackSlash(new PointFloat[] { new PointFloat(_x, _y) }, shape, sizeX, sizeY, angle, col1);
                    break;

                case Shape3DBasic.VerticalLine:
                    vertices = CreateVerticalLine(new PointFloat[] { new PointFloat(_x, _y) }, shape, sizeX, sizeY, angle, col1);
                    break;

                case Shape3DBasic.HorizontalLine:
                    vertices = CreateHorizontalLine(new PointFloat[] { new PointFloat(_x, _y) }, shape, sizeX, sizeY, angle, col1);
                    break;

                case Shape3DBasic.Asterisk:
                    vertices = CreateAsterisk(new PointFloat[] { new PointFloat(_x, _y) }, shape, sizeX, sizeY, angle, col1);
                    break;

                case Shape3DBasic.Hexagon:
                    // The hexagon is the only shape here that also yields an index list; it is
                    // stored below together with the IndexedTriangles draw mode.
                    vertices = CreateHexagon(new PointFloat(_x, _y), sizeX, sizeY, angle, col1, col2, borderWidth, borderColor, fillStyle, gradientDirection, out indices);
                    break;
            }

            // When a separate ring was built, the result is the ring first and the fill after it.
            // A bordered rectangle gives 24 ring vertices plus 6 fill vertices, 30 in all.
            // Otherwise the fill array is used as is.
            if (border != null)
            {
                all = new Vertex[border.Length + vertices.Length];
                border.CopyTo(all, 0);
                vertices.CopyTo(all, border.Length);
            }
            else
            {
                all = vertices;
            }

            // An empty or null result leaves renderOperation as it was. This happens for a hexagon
            // with neither fill nor border, and for any shape kind the switch does not handle.
            if (all != null && all.Length != 0)
            {
                if (tmp == null)
                {
                    tmp = new DxShape(this);
                }
                // Clears the textured outline so a shape that earlier came from the bitmap path
                // does not keep its corners.
                tmp._binaryVectorsOutline = null;

                // Only one vertex form is kept, chosen by rbems: the raw Vertex array, or the
                // buffer filled by ConvertVertices. The other is set to null.
                if (rbems)
                {
                    tmp._binaryPointsFullFlat = null;
                    tmp._vertices = all;
                }
                else
                {
                    ConvertVertices(all, ref tmp._binaryPointsFullFlat);
                    tmp._vertices = null;
                }

                // The seven line-style shapes draw as Lines and the hexagon as IndexedTriangles.
                // Everything else, including bordered shapes whose ring and fill share one array,
                // draws as Triangles.
                switch (shape)
                {
                    case Shape3DBasic.Cross:
                    case Shape3DBasic.CrossDiagonal:
                    case Shape3DBasic.VerticalLine:
                    case Shape3DBasic.HorizontalLine:
                    case Shape3DBasic.Asterisk:
                    case Shape3DBasic.ForwardSlash:
                    case Shape3DBasic.BackSlash:
                        tmp._drawMode = DrawMode.Lines;
                        break;
                    case Shape3DBasic.Hexagon:
                        // Only the index field matching rbeqg is written: converted through
                        // ConvertIndices when it is 0, raw otherwise.
                        if (rbeqg == 0)
                        {
                            tmp._binaryIndices = ConvertIndices(indices);
                        }
                        else
                        {
                            tmp._indices = indices;
                        }
                        tmp._drawMode = DrawMode.IndexedTriangles;
                        break;
                    default:
                        tmp._drawMode = DrawMode.Triangles;
                        break;
                }

                renderOperation = tmp;
            }
        }

        /// <summary>
        /// Builds the hexagon around the origin, then moves and rotates every vertex at once with
        /// TransformVertices. Corners lie at (±sizeX/2, 0) and (±sizeX/4, ±sizeY/2), giving flat
        /// top and bottom edges. For example, sizeX 40 and sizeY 20 give (20, 0), (10, -10), (-10,
        /// -10), (-20, 0), (-10, 10) and (10, 10).
        /// </summary>
        private Vertex[] CreateHexagon(PointFloat position, float sizeX, float sizeY, float angle, int color1, int color2, float borderWidth, int borderColor, Shape3DFillStyle fillStyle, Shape3DGradientDirection gradientDirection, out uint[] indices)
        {
            float halfWidth = sizeX / 2f;
            float quarterWidth = sizeX / 4f;
            float halfHeight = sizeY / 2f;

            // All six corner colors start as color2 and the center as color1, while left, right
            // and both shade colors start at 0. ComputeHexagonColors receives them all by ref and
            // may overwrite them for the fill style and gradient direction.
            int centerColor = color1;
            int secondColor = color2;
            int bottomLeftColor = color2;
            int bottomRightColor = bottomLeftColor;
            int topRightColor = bottomLeftColor;
            int topLeftColor = bottomLeftColor;
            int leftColor = 0;
            int shadeColor1 = 0;
            int rightColor = 0;
            int shadeColor2 = 0;
            RenderingEngineBase.ComputeHexagonColors(fillStyle, gradientDirection, centerColor, secondColor, ref centerColor, ref leftColor, ref shadeColor1, ref rightColor, ref shadeColor2, ref bottomLeftColor, ref bottomRightColor, ref topRightColor, ref topLeftColor);

            // A fill exists unless both colors are 0. A hexagon with no fill and no border yields
            // no vertices, null indices and a null result.
            bool hasFill = color1 != 0 || color2 != 0;

            // There are seven fill vertices (center plus six corners) and twelve border vertices.
            // A filled, bordered hexagon therefore has 19, and its border starts at index 7.
            Vertex[] vertices = new Vertex[(hasFill ? 7 : 0) + (0f < borderWidth ? 12 : 0)];
            if (vertices == null || vertices.Length == 0)
            {
                indices = null;
                return null;
            }

            // The index count is 13 for the fill and 14 for the border, plus 2 more only when both
            // are present. A filled, bordered hexagon uses 29 indices.
            indices = new uint[(hasFill ? 13 : 0) + (hasFill && 0f < borderWidth ? 2 : 0) + (0f < borderWidth ? 14 : 0)];

            uint start = 0;
            int indexCount = 0;
            if (hasFill)
            {
                // Center and the six corners
                vertices[0] = new Vertex(0f, 0f, centerColor);
                vertices[1] = new Vertex(halfWidth, 0f, rightColor);
                vertices[2] = new Vertex(quarterWidth, -halfHeight, bottomRightColor);
                vertices[3] = new Vertex(-quarterWidth, -halfHeight, bottomLeftColor);
                vertices[4] = new Vertex(-halfWidth, 0f, leftColor);
                vertices[5] = new Vertex(-quarterWidth, halfHeight, topLeftColor);
                vertices[6] = new Vertex(quarterWidth, halfHeight, topRightColor);
                start = 7;

                // After opening with 0, 1, 2, the list alternates the center 0 with corners 3 to 6
                // and ends back on corner 1, closing the loop around the center.
                uint[] fillIndices = { 0, 1, 2, 0, 3, 0, 4, 0, 5, 0, 6, 0, 1 };
                foreach (uint index in fillIndices)
                {
                    indices[indexCount++] = index;
                }
            }

            if (0f < borderWidth)
            {
                // ComputeHexagonBorderPoints returns one inner corner point and one inner side
                // point. The other inner points are mirrored from them by flipping signs, so each
                // of the six outer corners gets a matching inner vertex.
                float quarterHeight = sizeY / 4f;
                PointFloat innerCorner, innerSide;
                RenderingEngineBase.ComputeHexagonBorderPoints(sizeX, sizeY, borderWidth, halfWidth, quarterWidth, halfHeight, quarterHeight, out innerCorner, out innerSide);

                // The twelve vertices pair every outer corner with its inner point. They go around
                // the same corners the fill colors name right, bottom-right, bottom-left, left,
                // top-left and top-right.
                vertices[start] = new Vertex(innerSide.X, 0f, borderColor);
                vertices[start + 1] = new Vertex(halfWidth, 0f, borderColor);
                vertices[start + 2] = new Vertex(quarterWidth, -halfHeight, borderColor);
                vertices[start + 3] = new Vertex(innerCorner.X, innerCorner.Y, borderColor);
                vertices[start + 4] = new Vertex(-quarterWidth, -halfHeight, borderColor);
                vertices[start + 5] = new Vertex(-innerCorner.X, innerCorner.Y, borderColor);
                vertices[start + 6] = new Vertex(-halfWidth, 0f, borderColor);
                vertices[start + 7] = new Vertex(-innerSide.X, 0f, borderColor);
                vertices[start + 8] = new Vertex(-quarterWidth, halfHeight, borderColor);
                vertices[start + 9] = new Vertex(-innerCorner.X, -innerCorner.Y, borderColor);
                vertices[start + 10] = new Vertex(quarterWidth, halfHeight, borderColor);
                vertices[start + 11] = new Vertex(innerCorner.X, -innerCorner.Y, borderColor);

                // AddHexagonBorderIndices gets the first border vertex, start, and the next free
                // index slot, indexCount. indexCount is 13 when the hexagon is filled and 0
                // otherwise.
                RenderingEngineBase.AddHexagonBorderIndices(indices, start, indexCount);
            }

            // Rotation and translation run only after all local coordinates are set, so fill and
            // border share one transform.
            RenderingEngineBase.TransformVertices<Vertex>(vertices, position, angle);
            return vertices;
        }

        /// <summary>
        /// Builds the border ring as eight triangles, two per side, between outer corners at
        /// ±sizeX/2, ±sizeY/2 and inner corners inset by borderWidth, and returns the inner corners
        /// for the fill. Corner 0 is (+x, -y), followed by (+x, +y), (-x, +y) and (-x, -y).
        /// </summary>
        private Vertex[] CreateRectangleBorder(PointFloat[] points, Shape3DBasic shape, BrushBase brush, bool isFlat, float sizeX, float sizeY, float borderWidth, float angle, out Vector2[] innerCorners, PointColors color)
        {
            int pointCount = points.Length;
            const int cornerCount = 4;

            float innerSizeX = sizeX - borderWidth * 2f;
            float innerSizeY = sizeY - borderWidth * 2f;

            Vector2[] outerCorners = new Vector2[cornerCount];
            outerCorners[0] = new Vector2(sizeX / 2f, -sizeY / 2f);
            outerCorners[1] = new Vector2(sizeX / 2f, sizeY / 2f);
            outerCorners[2] = new Vector2(-sizeX / 2f, sizeY / 2f);
            outerCorners[3] = new Vector2(-sizeX / 2f, -sizeY / 2f);

            innerCorners = new Vector2[cornerCount];
            innerCorners[0] = new Vector2(innerSizeX / 2f, -innerSizeY / 2f);
            innerCorners[1] = new Vector2(innerSizeX / 2f, innerSizeY / 2f);
            innerCorners[2] = new Vector2(-innerSizeX / 2f, innerSizeY / 2f);
            innerCorners[3] = new Vector2(-innerSizeX / 2f, -innerSizeY / 2f);

            // Rotation by -angle degrees is skipped for whole turns. At angle 90 a corner (x, y)
            // maps to (y, -x), so (5, -3) becomes (-3, -5).
            if (angle % 360f != 0f)
            {
                float cos = (float)Math.Cos(-angle * (float)Math.PI / 180f);
                float sin = (float)Math.Sin(-angle * (float)Math.PI / 180f);
                for (int k = 0; k < cornerCount; k++)
                {
                    outerCorners[k] = new Vector2(outerCorners[k].X * cos - outerCorners[k].Y * sin, outerCorners[k].X * sin + outerCorners[k].Y * cos);
                    innerCorners[k] = new Vector2(innerCorners[k].X * cos - innerCorners[k].Y * sin, innerCorners[k].X * sin + innerCorners[k].Y * cos);
                }
            }

            // Outer corners first, then inner corners
            Vector2[] ring = new Vector2[cornerCount * 2];
            for (int k = 0; k < cornerCount; k++)
            {
                ring[k] = outerCorners[k];
                ring[k + cornerCount] = innerCorners[k];
            }

            // Three ring indices per triangle. 4,1,5 and 4,0,1 cover the side between corners 0
            // and 1. 3,4,7 and 3,0,4 cover 3 to 0; 3,7,6 and 3,6,2 cover 3 to 2; 6,5,1 and 6,1,2
            // cover 2 to 1.
            int[] order = { 4, 1, 5, 4, 0, 1, 3, 4, 7, 3, 0, 4, 3, 7, 6, 3, 6, 2, 6, 5, 1, 6, 1, 2 };

            // Each point gets 24 vertices, matching the 24 entries of order, and all of them take
            // that point's border color.
            Vertex[] vertices = new Vertex[pointCount * 8 * 3];
            int n = 0;
            for (int p = 0; p < pointCount; p++)
            {
                for (int k = 0; k < order.Length; k++)
                {
                    vertices[n].X = points[p].X + ring[order[k]].X;
                    vertices[n].Y = points[p].Y + ring[order[k]].Y;
                    vertices[n].Color = color[p];
                    n++;
                }
            }
            return vertices;
        }

        /// <summary>
        /// Scales the unit square by half the sizes, then rotates it by -angle; under SharpDX's
        /// row-vector convention, scale * rotation applies the scale first. sizeX 10, sizeY 6 and
        /// angle 0 give corners (5, -3), (5, 3), (-5, 3) and (-5, -3).
        /// </summary>
        private Vertex[] CreateRectangleWithoutBorder(PointFloat[] points, Shape3DBasic shape, BrushBase brush, bool isFlat, float sizeX, float sizeY, float borderWidth, float angle, PointColors color1, PointColors color2, Shape3DFillStyle fillStyle, Shape3DGradientDirection gradientDirection)
        {
            Matrix scale = Matrix.Scaling(sizeX / 2f, sizeY / 2f, 0f);
            Matrix rotation = Matrix.RotationZ(-angle * (float)Math.PI / 180f);

            Vector2[] corners = new Vector2[]
            {
                new Vector2(1f, -1f),
                new Vector2(1f, 1f),
                new Vector2(-1f, 1f),
                new Vector2(-1f, -1f)
            };
            for (int k = 0; k < corners.Length; k++)
            {
                corners[k] = Vector2.TransformCoordinate(corners[k], scale * rotation);
            }
            return CreateRectangle(points, color1, color2, fillStyle, gradientDirection, corners);
        }

        /// <summary>
        /// Builds a triangular border ring and returns its inner corners for FillTriangle. Corners
        /// start from (0, -1) rotated by 120, 240 and 360 degrees, giving about (0.87, 0.5),
        /// (-0.87, 0.5) and (0, -1) before scaling. The inner scale takes 2 * borderWidth from each
        /// size, and because Render passes the outer size, the inner triangle matches the
        /// borderless one for the plain size.
        /// </summary>
        private Vertex[] CreateTriangle(PointFloat[] points, Shape3DBasic shape, BrushBase brush, bool isFlat, float sizeX, float sizeY, float borderWidth, float angle, out Vector2[] innerCorners, PointColors color)
        {
            const int cornerCount = 3;
            Vector2 up = new Vector2(0f, -1f);
            float factor = 0.63661975f;
            Matrix outerScale = Matrix.Scaling(sizeX * factor, sizeY * factor, 0f);
            Matrix innerScale = Matrix.Scaling((sizeX - borderWidth * 2f) * factor, (sizeY - borderWidth * 2f) * factor, 0f);
            Matrix rotation = Matrix.RotationZ(-angle * (float)Math.PI / 180f);

            Vector2[] outerCorners = new Vector2[cornerCount];
            Vector2[] inner = new Vector2[cornerCount];
            for (int k = 0; k < cornerCount; k++)
            {
                Matrix step = Matrix.RotationZ((k + 1) * 2f * (float)Math.PI / cornerCount);
                outerCorners[k] = Vector2.TransformCoordinate(Vector2.TransformCoordinate(up, step), outerScale * rotation);
                inner[k] = Vector2.TransformCoordinate(Vector2.TransformCoordinate(up, step), innerScale * rotation);
            }
            innerCorners = inner;

            // Outer corners 0..2, inner corners 3..5
            Vector2[] ring = { outerCorners[0], outerCorners[1], outerCorners[2], inner[0], inner[1], inner[2] };
            // Three indices per triangle into ring (outer 0 to 2, inner 3 to 5). Each side gets
            // two triangles, so each point has 18 vertices.
            int[] order = { 0, 4, 3, 0, 1, 4, 0, 3, 5, 0, 5, 2, 5, 4, 1, 5, 1, 2 };

            int pointCount = points.Length;
            int n = 0;
            Vertex[] vertices = new Vertex[pointCount * 6 * 3];
            for (int p = 0; p < pointCount; p++)
            {
                for (int k = 0; k < order.Length; k++)
                {
                    vertices[n].X = points[p].X + ring[order[k]].X;
                    vertices[n].Y = points[p].Y + ring[order[k]].Y;
                    vertices[n++].Color = color[p];
                }
            }
            return vertices;
        }

        /// <summary>
        /// Fills the given corners around each point. Solid, gradient or single-color input gives
        /// one triangle per point with a color per corner. Any other fill style with two colors
        /// gives a fan of three triangles, with color1 at the center and color2 at the edge.
        /// </summary>
        private Vertex[] FillTriangle(PointFloat[] points, Shape3DBasic shape, BrushBase brush, bool isFlat, float sizeX, float sizeY, float borderWidth, float angle, Vector2[] corners, PointColors color1, PointColors color2, Shape3DFillStyle fillStyle, Shape3DGradientDirection gradientDirection)
        {
            const int cornerCount = 3;
            int pointCount = points.Length;
            Vertex[] vertices = null;
            int n = 0;

            if (fillStyle == Shape3DFillStyle.Gradient || fillStyle == Shape3DFillStyle.Solid || (int)color1 == (int)color2)
            {
                PointColors first = color1;
                PointColors second = color2;
                // A solid fill, or a gradient with no direction, collapses to one color by making
                // second equal first.
                if (fillStyle == Shape3DFillStyle.Gradient && gradientDirection == Shape3DGradientDirection.None || fillStyle == Shape3DFillStyle.Solid)
                {
                    second = first;
                }

                // By default corner 0 gets first and corners 1 and 2 get second. Up swaps this,
                // Right or Horizontal put second on corner 1 only, and Left puts it on corner 2
                // only. Down and any other direction keep the default.
                PointColors colorA = first;
                PointColors colorB = second;
                PointColors colorC = second;
                if (gradientDirection == Shape3DGradientDirection.Up)
                {
                    colorA = second;
                    colorB = first;
                    colorC = first;
                }
                else if (gradientDirection == Shape3DGradientDirection.Right || gradientDirection == Shape3DGradientDirection.Horizontal)
                {
                    colorA = first;
                    colorB = second;
                    colorC = first;
                }
                else if (gradientDirection == Shape3DGradientDirection.Left)
                {
                    colorA = first;
                    colorB = first;
                    colorC = second;
                }

                PointColors[] cornerColors = { colorA, colorB, colorC };
                vertices = new Vertex[pointCount * 3];
                for (int p = 0; p < pointCount; p++)
                {
                    for (int k = 0; k < cornerCount; k++)
                    {
                        vertices[n].X = points[p].X + corners[k].X;
                        vertices[n].Y = points[p].Y + corners[k].Y;
                        // Colors are chosen per point: cornerColors[k][p] takes point p's entry
                        // from the PointColors assigned to corner k.
                        vertices[n].Color = cornerColors[k][p];
                        n++;
                    }
                }
            }
            else
            {
                // The center fan has nine vertices per point: the center, corner k, then corner k
                // + 1, with the last corner wrapping back to 0.
                PointColors centerColor = color1;
                PointColors edgeColor = color2;
                vertices = new Vertex[pointCount * cornerCount * 3];
                for (int p = 0; p < pointCount; p++)
                {
                    for (int k = 0; k < cornerCount; k++)
                    {
                        vertices[n].X = points[p].X;
                        vertices[n].Y = points[p].Y;
                        vertices[n].Color = centerColor[p];
                        n++;

                        vertices[n].X = points[p].X + corners[k].X;
                        vertices[n].Y = points[p].Y + corners[k].Y;
                        vertices[n].Color = edgeColor[p];
                        n++;

                        int next = k + 1;
                        if (k == cornerCount - 1)
                        {
                            next = 0;
                        }
                        vertices[n].X = points[p].X + corners[next].X;
                        vertices[n].Y = points[p].Y + corners[next].Y;
                        vertices[n].Color = edgeColor[p];
                        n++;
                    }
                }
            }
            return vertices;
        }

        /// <summary>
        /// A borderless triangle uses the same corner construction as the bordered version with no
        /// inset, rotated by -angle and passed straight to FillTriangle.
        /// </summary>
        private Vertex[] CreateTriangle(PointFloat[] points, Shape3DBasic shape, BrushBase brush, bool isFlat, float sizeX, float sizeY, float borderWidth, float angle, PointColors color1, PointColors color2, Shape3DFillStyle fillStyle, Shape3DGradientDirection gradientDirection)
        {
            const int cornerCount = 3;
            Vector2 up = new Vector2(0f, -1f);
            float factor = 0.63661975f;
            Matrix scale = Matrix.Scaling(sizeX * factor, sizeY * factor, 0f);
            Matrix rotation = Matrix.RotationZ(-angle * (float)Math.PI / 180f);

            Vector2[] corners = new Vector2[cornerCount];
            for (int k = 0; k < cornerCount; k++)
            {
                corners[k] = Vector2.TransformCoordinate(up, Matrix.RotationZ((k + 1) * 2f * (float)Math.PI / cornerCount));
                corners[k] = Vector2.TransformCoordinate(corners[k], scale * rotation);
            }
            return FillTriangle(points, shape, brush, isFlat, sizeX, sizeY, borderWidth, angle, corners, color1, color2, fillStyle, gradientDirection);
        }

        /// <summary>
        /// Fills one rectangle at position from four corners that may already be rotated or inset.
        /// Solid fills and gradients give two triangles with a color per corner. Other styles with
        /// two differing colors give a fan of four triangles, with color1 at the center and color2
        /// at the edges.
        /// </summary>
        private Vertex[] CreateRectangle(PointFloat position, Shape3DBasic shape, BrushBase brush, bool isFlat, float sizeX, float sizeY, float borderWidth, float angle, Vector2[] corners, int color1, int color2, Shape3DFillStyle fillStyle, Shape3DGradientDirection gradientDirection)
        {
            int first = color1;
            int second = color2;
            const int cornerCount = 4;
            Vertex[] vertices = null;

            // The collapse happens before the branch, so Solid and undirected gradients paint
            // every corner with color1.
            if (fillStyle == Shape3DFillStyle.Gradient && gradientDirection == Shape3DGradientDirection.None || fillStyle == Shape3DFillStyle.Solid)
            {
                second = first;
            }

            // Relative to the unrotated layout, A sits on corner 3 (-x, -y), C on corner 0 (+x,
            // -y), B on corner 2 (-x, +y) and D on corner 1 (+x, +y). Down, Vertical and the
            // default color the -y side first and the +y side second, and Up reverses that. Right
            // and Horizontal color the -x side first and the +x side second, and Left reverses
            // that.
            if (fillStyle == Shape3DFillStyle.Gradient || fillStyle == Shape3DFillStyle.Solid || color1 == color2)
            {
                int colorA = first;
                int colorB = second;
                int colorC = first;
                int colorD = second;
                if (gradientDirection == Shape3DGradientDirection.Down || gradientDirection == Shape3DGradientDirection.Vertical)
                {
                    colorA = first;
                    colorB = second;
                    colorC = first;
                    colorD = second;
                }
                else if (gradientDirection == Shape3DGradientDirection.Up)
                {
                    colorA = second;
                    colorB = first;
                    colorC = second;
                    colorD = first;
                }
                else if (gradientDirection == Shape3DGradientDirection.Right || gradientDirection == Shape3DGradientDirection.Horizontal)
                {
                    colorA = first;
                    colorB = first;
                    colorC = second;
                    colorD = second;
                }
                else if (gradientDirection == Shape3DGradientDirection.Left)
                {
                    colorA = second;
                    colorB = second;
                    colorC = first;
                    colorD = first;
                }

                // Two triangles: (3, 0, 2) and (0, 1, 2)
                vertices = new Vertex[2 * 3];
                int n = 0;
                vertices[n].X = position.X + corners[3].X;
                vertices[n].Y = position.Y + corners[3].Y;
                vertices[n].Color = colorA;
                n++;
                vertices[n].X = position.X + corners[0].X;
                vertices[n].Y = position.Y + corners[0].Y;
                vertices[n].Color = colorC;
                n++;
                vertices[n].X = position.X + corners[2].X;
                vertices[n].Y = position.Y + corners[2].Y;
                vertices[n].Color = colorB;
                n++;
                vertices[n].X = position.X + corners[0].X;
                vertices[n].Y = position.Y + corners[0].Y;
                vertices[n].Color = colorC;
                n++;
                vertices[n].X = position.X + corners[1].X;
                vertices[n].Y = position.Y + corners[1].Y;
                vertices[n].Color = colorD;
                n++;
                vertices[n].X = position.X + corners[2].X;
                vertices[n].Y = position.Y + corners[2].Y;
                vertices[n].Color = colorB;
                n++;
            }
            else
            {
                // The fan has four triangles and twelve vertices: center, corner k, then corner k
                // + 1, with corner 3 wrapping back to 0.
                int centerColor = color1;
                int edgeColor = color2;
                vertices = new Vertex[1 * cornerCount * 3];
                int n = 0;
                for (int k = 0; k < cornerCount; k++)
                {
                    vertices[n].X = position.X;
                    vertices[n].Y = position.Y;
                    vertices[n].Color = centerColor;
                    n++;

                    vertices[n].X = position.X + corners[k].X;
                    vertices[n].Y = position.Y + corners[k].Y;
                    vertices[n].Color = edgeColor;
                    n++;

                    int next = k + 1;
                    if (k == cornerCount - 1)
                    {
                        next = 0;
                    }
                    vertices[n].X = position.X + corners[next].X;
                    vertices[n].Y = position.Y + corners[next].Y;
                    vertices[n].Color = edgeColor;
                    n++;
                }
            }
            return vertices;
        }
    }
}
