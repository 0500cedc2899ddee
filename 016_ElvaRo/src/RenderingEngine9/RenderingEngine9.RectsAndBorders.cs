/*
 * Draws simple 2D shapes on a Direct3D 9 device: a check box, a filled rectangle, a rotated border
 * ring, a rotated gradient-filled rectangle with an optional border, and a polyline. Each drawing
 * method builds an array of colored 2D vertices, then either draws it directly when
 * m_bFastVerticesSupported is set or draws the array returned by ConvertFastVerticesToVertices.
 * All drawing goes through SlicingDrawUserPrimitives. It sets the vertex declaration from the type
 * of the first vertex and splits long lists into calls that stay within
 * m_iMaxVertexBufferPrimitiveCount. The two rotated methods turn antialiasing on for angles that
 * are not multiples of 90 degrees and restore the saved setting afterwards.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Direct3D9;
using System;
using Color = System.Windows.Media.Color;
using ElvaRo.WPF.BindableCharting;
namespace ElvaRo.RenderingEngine9
{
    internal partial class RenderingEngine9 : RenderingEngineBase
    {
        #region Prime members

        /// <summary>
        /// Draws a square check box of side size at (x, y). The frame is four border strips of two
        /// triangles each. When isChecked is set, a two-stroke check mark is added inside it.
        /// Everything goes out as one triangle list.
        /// </summary>
        public override void DrawCheckBox(int x, int y, int size, int borderWidth, bool isChecked, ColorRD colorCheckBox, ColorRD colorCheckMark)
        //-------------------------------------------------------------------------------------
        {
            // Without a device nothing is drawn; each drawing method here starts with this guard.
            if (m_dxDevice == null)
                return;

            // Four border strips of six vertices (two triangles) make 24. The check mark adds four
            // triangles, or 12 vertices, only when checked. The array is therefore sized exactly
            // for the vertices written below.
            int iVertexCountCheckBox = 6 * 4;
            int iVertexCountCheckMark = 3 * 4;
            int iVertexCountSum = iVertexCountCheckBox;
            if (isChecked) iVertexCountSum += iVertexCountCheckMark;

            float fX = x;
            float fY = y;
            // size is used as both width and height, so the box is always square.
            float fWidth = size;
            float fBorderWidth = borderWidth;

            FastColored2DVertexDirectX[] vertices = new FastColored2DVertexDirectX[iVertexCountSum];
            int c = 0;
            int colorARGBBorder = colorCheckBox.ToArgb();
            int colorARGBCheckMark = colorCheckMark.ToArgb();

            // The border color is written to the whole border range first, starting at c, so the
            // position assignments below only have to advance c.
            for (int i = 0; i < iVertexCountCheckBox; i++) vertices[c + i].Color = colorARGBBorder;
            //border
            vertices[c].X = fX; vertices[c++].Y = fY;
            // Top strip: the band from y to y + borderWidth across the full width, as two
            // triangles. For size 16 and border 2 it spans y..y+2.
            vertices[c].X = fX + fWidth; vertices[c++].Y = fY + fBorderWidth;
            vertices[c].X = fX; vertices[c++].Y = fY + fBorderWidth;

            vertices[c].X = fX + fWidth; vertices[c++].Y = fY;
            vertices[c].X = fX + fWidth; vertices[c++].Y = fY + fBorderWidth;
            vertices[c].X = fX; vertices[c++].Y = fY;

            // Bottom strip: from y + size - borderWidth to y + size across the full width. With
            // size 16 and border 2 that is y+14..y+16.
            vertices[c].X = fX; vertices[c++].Y = fY + fWidth - fBorderWidth;
            vertices[c].X = fX + fWidth; vertices[c++].Y = fY + fWidth; ;
            vertices[c].X = fX; vertices[c++].Y = fY + fWidth;
            vertices[c].X = fX + fWidth; vertices[c++].Y = fY + fWidth - fBorderWidth;
            vertices[c].X = fX + fWidth; vertices[c++].Y = fY + fWidth;
            vertices[c].X = fX; vertices[c++].Y = fY + fWidth - fBorderWidth;

            // Left strip: x to x + borderWidth, only between the top and bottom strips, so the
            // corners are not covered twice.
            vertices[c].X = fX; vertices[c++].Y = fY + fBorderWidth;
            vertices[c].X = fX + fBorderWidth; vertices[c++].Y = fY + fBorderWidth;
            vertices[c].X = fX; vertices[c++].Y = fY + fWidth - fBorderWidth;
            vertices[c].X = fX + fBorderWidth; vertices[c++].Y = fY + fBorderWidth;
            vertices[c].X = fX + fBorderWidth; vertices[c++].Y = fY + fWidth - fBorderWidth;
            vertices[c].X = fX; vertices[c++].Y = fY + fWidth - fBorderWidth;

            // Right strip: x + size - borderWidth to x + size, over the same vertical span as the
            // left strip.
            vertices[c].X = fX + fWidth - fBorderWidth; vertices[c++].Y = fY + fBorderWidth;
            vertices[c].X = fX + fWidth; vertices[c++].Y = fY + fBorderWidth;
            vertices[c].X = fX + fWidth - fBorderWidth; vertices[c++].Y = fY + fWidth - fBorderWidth;
            vertices[c].X = fX + fWidth; vertices[c++].Y = fY + fBorderWidth;
            vertices[c].X = fX + fWidth; vertices[c++].Y = fY + fWidth - fBorderWidth;
            vertices[c].X = fX + fWidth - fBorderWidth; vertices[c++].Y = fY + fWidth - fBorderWidth;

            // The check mark vertices follow the border vertices in the same array, so one draw
            // call covers both colors.
            if (isChecked)
            {
                //check mark
                for (int i = 0; i < iVertexCountCheckMark; i++) vertices[c + i].Color = colorARGBCheckMark;

                // Left stroke: the quad with corners at fractions (0.15,0.25), (0.45,0.55),
                // (0.45,0.85) and (0.15,0.55) of size, split into two triangles. For size 20 its
                // first corner is at (x+3, y+5).
                vertices[c].X = fX + fWidth * 0.15f; vertices[c++].Y = fY + fWidth * 0.25f;
                vertices[c].X = fX + fWidth * 0.45f; vertices[c++].Y = fY + fWidth * 0.55f;
                vertices[c].X = fX + fWidth * 0.45f; vertices[c++].Y = fY + fWidth * 0.85f;

                vertices[c].X = fX + fWidth * 0.15f; vertices[c++].Y = fY + fWidth * 0.25f;
                vertices[c].X = fX + fWidth * 0.45f; vertices[c++].Y = fY + fWidth * 0.85f;
                vertices[c].X = fX + fWidth * 0.15f; vertices[c++].Y = fY + fWidth * 0.55f;

                // Right stroke: the quad (0.45,0.55), (0.85,0.1), (0.85,0.4), (0.45,0.85). It
                // shares the edge from (0.45,0.55) to (0.45,0.85) with the left stroke, so the two
                // strokes meet at the bottom of the mark.
                vertices[c].X = fX + fWidth * 0.45f; vertices[c++].Y = fY + fWidth * 0.55f;
                vertices[c].X = fX + fWidth * 0.85f; vertices[c++].Y = fY + fWidth * 0.1f;
                vertices[c].X = fX + fWidth * 0.45f; vertices[c++].Y = fY + fWidth * 0.85f;

                vertices[c].X = fX + fWidth * 0.45f; vertices[c++].Y = fY + fWidth * 0.85f;
                vertices[c].X = fX + fWidth * 0.85f; vertices[c++].Y = fY + fWidth * 0.1f;
                vertices[c].X = fX + fWidth * 0.85f; vertices[c++].Y = fY + fWidth * 0.4f;
            }

            // The fast vertex array is drawn as is when the device supports it; otherwise it is
            // converted first.
            if (m_bFastVerticesSupported)
            {
                SlicingDrawUserPrimitives<FastColored2DVertexDirectX>(
                    PrimitiveType.TriangleList, vertices);
            }
            else
            {
                // The converted array's element type then decides the vertex declaration inside
                // SlicingDrawUserPrimitives.
                SlicingDrawUserPrimitives(
                    PrimitiveType.TriangleList, ConvertFastVerticesToVertices(vertices));
            }
        }
        //-------------------------------------------------------------------------------------
        public override void DrawRect(RectangleRD rectangle, ColorRD color)
        //-------------------------------------------------------------------------------------
        {
            if (m_dxDevice == null)
                return;

            // Only X, Y, Right and Bottom of this copy are read below.
            RectangleRD rect = new RectangleRD(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
            int fillColor = color.ToArgb();
            // Corners in the order top-left, top-right, bottom-left, bottom-right. As a triangle
            // strip they form the triangles TL-TR-BL and TR-BL-BR, which cover the rectangle in
            // one solid color.
            FastColored2DVertexDirectX[] vertices = new FastColored2DVertexDirectX[]
            {
                new FastColored2DVertexDirectX(rect.X, rect.Y , fillColor),
                new FastColored2DVertexDirectX(rect.Right, rect.Y, fillColor),
                new FastColored2DVertexDirectX(rect.X, rect.Bottom, fillColor),
                new FastColored2DVertexDirectX(rect.Right, rect.Bottom, fillColor)
            };

            if (m_bFastVerticesSupported)
            {
                // For a strip, SlicingDrawUserPrimitives draws vertices.Length - 2 = 2 triangles
                // and never slices.
                SlicingDrawUserPrimitives<FastColored2DVertexDirectX>(
                    PrimitiveType.TriangleStrip, vertices);
            }
            else
            {
                SlicingDrawUserPrimitives(
                    PrimitiveType.TriangleStrip, ConvertFastVerticesToVertices(vertices));
            }
        }
        //-----------------------------------------------------------------------------------
        public override RectangleRD DrawRotatedBorder(RectangleRD rect, PointFloat anchor, double angle, BorderType borderStyle, float borderW, ColorRD colorBorderStart, ColorRD colorBorderStop)
        //-------------------------------------------------------------------------------------
        {
            // Draws only the border ring of rect, rotated by angle degrees around the rectangle's
            // center. newRect is never reassigned, so every path returns RectangleRD.Empty.
            RectangleRD newRect = RectangleRD.Empty;
            if (m_dxDevice == null)
                return newRect;

            float fWidth = rect.Width;
            float fHeight = rect.Height;
            // The rotation center is the middle of rect, so anchor only decides where the corners
            // sit relative to that point.
            PointFloat rotCenter = new PointFloat((rect.X + fWidth / 2), rect.Y + fHeight / 2);
            // Degrees become radians with the sign flipped before going into the rotation matrix;
            // for example, 90 gives -π/2.
            var rad = -(float)(Math.PI / 180.0 * angle);
            Vector2 mRotCenter = new Vector2(rotCenter.X, rotCenter.Y);
            const int c = 4;
            Vector2[] pts = new Vector2[c];

            // Corners are stored as offsets from the rotation center in the order 0 top-left, 1
            // top-right, 2 bottom-right, 3 bottom-left. With anchor (0,0), corner 0 is (0,0) and
            // lands on the center, and corner 2 is (w,h).
            if (anchor.X != 0.5f || anchor.Y != 0.5f || angle % 90 != 0)
            {
                pts[0].X = -anchor.X * fWidth;
                pts[0].Y = -anchor.Y * fHeight;
                pts[1].X = (1 - anchor.X) * fWidth;
                pts[1].Y = -anchor.Y * fHeight;
                pts[2].X = (1 - anchor.X) * fWidth;
                pts[2].Y = (1 - anchor.Y) * fHeight;
                pts[3].X = -anchor.X * fWidth;
                pts[3].Y = (1 - anchor.Y) * fHeight;
            }
            else
            {
                // For anchor (0.5,0.5) and a multiple of 90 degrees, the corners sit symmetrically
                // at ±w/2, ±h/2. These are the same offsets the formula above gives for that
                // anchor.
                pts[0].X = -fWidth / 2;
                pts[0].Y = -fHeight / 2;
                pts[1].X = +fWidth / 2;
                pts[1].Y = -fHeight / 2;
                pts[2].X = +fWidth / 2;
                pts[2].Y = +fHeight / 2;
                pts[3].X = -fWidth / 2;
                pts[3].Y = +fHeight / 2;
            }

            Vector2[] outerBorderPts = null;
            Vector2[] innerBorderPts = null;
            // Inner style builds a second ring shrunk by borderW on every side, so the border is
            // the band between it and the rectangle edge. A borderW of zero or less leaves both
            // rings null.
            if (borderStyle == BorderType.Inner && borderW > 0)
            {
                innerBorderPts = new Vector2[c];
                innerBorderPts[0].X = pts[0].X + borderW;
                innerBorderPts[0].Y = pts[0].Y + borderW;
                innerBorderPts[1].X = pts[1].X - borderW;
                innerBorderPts[1].Y = pts[1].Y + borderW;
                innerBorderPts[2].X = pts[2].X - borderW;
                innerBorderPts[2].Y = pts[2].Y - borderW;
                innerBorderPts[3].X = pts[3].X + borderW;
                innerBorderPts[3].Y = pts[3].Y - borderW;
            }
            else if (borderStyle == BorderType.Outer && borderW > 0)
            {
                // Outer style builds a ring grown by borderW on every side, so the border lies
                // outside the rectangle. For w=10 and borderW=2 with centered corners, the x
                // offsets move from ±5 to ±7.
                outerBorderPts = new Vector2[c];
                outerBorderPts[0].X = pts[0].X - borderW;
                outerBorderPts[0].Y = pts[0].Y - borderW;
                outerBorderPts[1].X = pts[1].X + borderW;
                outerBorderPts[1].Y = pts[1].Y - borderW;
                outerBorderPts[2].X = pts[2].X + borderW;
                outerBorderPts[2].Y = pts[2].Y + borderW;
                outerBorderPts[3].X = pts[3].X - borderW;
                outerBorderPts[3].Y = pts[3].Y + borderW;
            }

            // With SharpDX's row-vector matrices, this product rotates each offset about the
            // origin and then moves it onto the rotation center. Reversing the factors would
            // translate first and then rotate around the origin.
            Matrix matrix = Matrix.RotationZ(rad) * Matrix.Translation(mRotCenter.X, mRotCenter.Y, 0);
            // Each array is transformed in place, so from here on the points are screen positions.
            Vector2.TransformCoordinate(pts, ref matrix, pts);
            if (outerBorderPts != null) Vector2.TransformCoordinate(outerBorderPts, ref matrix, outerBorderPts);
            if (innerBorderPts != null) Vector2.TransformCoordinate(innerBorderPts, ref matrix, innerBorderPts);

            int iCount = 0;
            // Each side of a ring is a quad of two triangles, so one ring adds 8 triangles, or 24
            // vertices. With no ring the array is empty.
            if (outerBorderPts != null) iCount += 4 * 2;
            if (innerBorderPts != null) iCount += 4 * 2;
            FastColored2DVertexDirectX[] vertices = new FastColored2DVertexDirectX[iCount * 3];

            int Id = 0;
            Vector2[] pts1 = null;
            Vector2[] pts2 = null;
            // pts1 is the inner edge of the band and pts2 the outer edge. For Inner that means the
            // shrunk ring and the rectangle; for Outer, the rectangle and the grown ring. Any
            // other case leaves pts2 null.
            if (borderStyle == BorderType.Inner && borderW > 0)
            {
                pts1 = innerBorderPts;
                pts2 = pts;
            }
            else if (borderStyle == BorderType.Outer)
            {
                pts1 = pts;
                pts2 = outerBorderPts;
            }
            else
            {
                pts1 = pts;
            }
            if (pts2 != null)
            {
                // Along each side the color changes across the band's width, not along its length.
                // On sides 0–1 and 3–0 the outer edge gets the start color and the inner edge the
                // stop color. On sides 1–2 and 2–3 the two are swapped, so opposite sides shade in
                // opposite directions.
                int colorARGB1 = colorBorderStart.ToArgb();
                int colorARGB2 = colorBorderStop.ToArgb();
                vertices[Id].Color = colorARGB1; vertices[Id].X = pts2[0].X; vertices[Id++].Y = pts2[0].Y;
                vertices[Id].Color = colorARGB2; vertices[Id].X = pts1[1].X; vertices[Id++].Y = pts1[1].Y;
                vertices[Id].Color = colorARGB2; vertices[Id].X = pts1[0].X; vertices[Id++].Y = pts1[0].Y;
                vertices[Id].Color = colorARGB1; vertices[Id].X = pts2[0].X; vertices[Id++].Y = pts2[0].Y;
                vertices[Id].Color = colorARGB1; vertices[Id].X = pts2[1].X; vertices[Id++].Y = pts2[1].Y;
                vertices[Id].Color = colorARGB2; vertices[Id].X = pts1[1].X; vertices[Id++].Y = pts1[1].Y;
                vertices[Id].Color = colorARGB1; vertices[Id].X = pts1[1].X; vertices[Id++].Y = pts1[1].Y;
                vertices[Id].Color = colorARGB2; vertices[Id].X = pts2[1].X; vertices[Id++].Y = pts2[1].Y;
                vertices[Id].Color = colorARGB1; vertices[Id].X = pts1[2].X; vertices[Id++].Y = pts1[2].Y;
                vertices[Id].Color = colorARGB2; vertices[Id].X = pts2[1].X; vertices[Id++].Y = pts2[1].Y;
                vertices[Id].Color = colorARGB2; vertices[Id].X = pts2[2].X; vertices[Id++].Y = pts2[2].Y;
                vertices[Id].Color = colorARGB1; vertices[Id].X = pts1[2].X; vertices[Id++].Y = pts1[2].Y;
                vertices[Id].Color = colorARGB2; vertices[Id].X = pts2[2].X; vertices[Id++].Y = pts2[2].Y;
                vertices[Id].Color = colorARGB1; vertices[Id].X = pts1[3].X; vertices[Id++].Y = pts1[3].Y;
                vertices[Id].Color = colorARGB1; vertices[Id].X = pts1[2].X; vertices[Id++].Y = pts1[2].Y;
                vertices[Id].Color = colorARGB2; vertices[Id].X = pts2[2].X; vertices[Id++].Y = pts2[2].Y;
                vertices[Id].Color = colorARGB2; vertices[Id].X = pts2[3].X; vertices[Id++].Y = pts2[3].Y;
                vertices[Id].Color = colorARGB1; vertices[Id].X = pts1[3].X; vertices[Id++].Y = pts1[3].Y;
                vertices[Id].Color = colorARGB1; vertices[Id].X = pts2[0].X; vertices[Id++].Y = pts2[0].Y;
                vertices[Id].Color = colorARGB2; vertices[Id].X = pts1[0].X; vertices[Id++].Y = pts1[0].Y;
                vertices[Id].Color = colorARGB1; vertices[Id].X = pts2[3].X; vertices[Id++].Y = pts2[3].Y;
                vertices[Id].Color = colorARGB2; vertices[Id].X = pts1[0].X; vertices[Id++].Y = pts1[0].Y;
                vertices[Id].Color = colorARGB2; vertices[Id].X = pts1[3].X; vertices[Id++].Y = pts1[3].Y;
                vertices[Id].Color = colorARGB1; vertices[Id].X = pts2[3].X; vertices[Id++].Y = pts2[3].Y;
            }

            // This is reached when no ring was built, either because the style is neither Inner
            // nor Outer or because borderW is not positive, so the draw call is skipped.
            if (vertices.Length == 0)
                return newRect;

            // The current antialias setting is saved so it can be restored after drawing.
            // Rotations by multiples of 90 keep edges axis-aligned and are drawn with whatever
            // setting is already active.
            bool antiAlias = m_AntiAliasState == AntialiasState.Enabled;
            // For 45 the remainder is 45 and antialiasing is forced on; for 180 or -90 the
            // remainder is zero.
            if (angle % 90 != 0)
                EnableAntiAlias(true);

            if (m_bFastVerticesSupported)
            {
                SlicingDrawUserPrimitives<FastColored2DVertexDirectX>(
                    PrimitiveType.TriangleList, vertices);
            }
            else
            {
                SlicingDrawUserPrimitives(
                    PrimitiveType.TriangleList, ConvertFastVerticesToVertices(vertices));
            }

            // The saved state is restored only on the path that changed it.
            if (angle % 90 != 0)
                EnableAntiAlias(antiAlias);
            return newRect;
        }
        //-------------------------------------------------------------------------------------
        public override RectangleRD DrawRotatedRectBordered(PointFloat anchor, PointFloat location, SizeFloat size, ColorRD colorStart, ColorRD colorStop, Direction fillDirection, double angle, BorderType borderStyle, float borderW, ColorRD colorBorderStart, ColorRD colorBorderStop)
        //-------------------------------------------------------------------------------------
        {
            // Fills a rectangle of the given size with a two-color gradient and adds an optional
            // border ring. It rotates the whole shape by angle degrees about location and returns
            // the axis-aligned bounds of the filled area.
            RectangleRD newRect = RectangleRD.Empty;
            if (m_dxDevice == null)
                return newRect;
            float fWidth = size.Width;
            float fHeight = size.Height;
            // Unlike DrawRotatedBorder, the rotation center is location itself. anchor picks which
            // point of the rectangle sits there: (0,0) puts corner 0 on location, and (0.5,0.5)
            // puts the middle there.
            PointFloat rotCenter = new PointFloat(location.X, location.Y);
            float rad = -(float)(Math.PI / 180.0 * angle);
            Vector2 mRotCenter = new Vector2(rotCenter.X, rotCenter.Y);
            int c = 4;
            Vector2[] pts = new Vector2[c];
            // Corner offsets in the order 0 top-left, 1 top-right, 2 bottom-right, 3 bottom-left,
            // always computed from anchor.
            pts[0].X = -anchor.X * fWidth;
            pts[0].Y = -anchor.Y * fHeight;
            pts[1].X = (1 - anchor.X) * fWidth;
            pts[1].Y = -anchor.Y * fHeight;
            pts[2].X = (1 - anchor.X) * fWidth;
            pts[2].Y = (1 - anchor.Y) * fHeight;
            pts[3].X = -anchor.X * fWidth;
            pts[3].Y = (1 - anchor.Y) * fHeight;

            Vector2[] outerBorderPts = null;
            Vector2[] innerBorderPts = null;
            // Builds the rings as DrawRotatedBorder does: Inner shrinks by borderW, Outer grows by
            // borderW, and a non-positive width builds neither.
            if (borderStyle == BorderType.Inner && borderW > 0)
            {
                innerBorderPts = new Vector2[c];
                innerBorderPts[0].X = pts[0].X + borderW;
                innerBorderPts[0].Y = pts[0].Y + borderW;
                innerBorderPts[1].X = pts[1].X - borderW;
                innerBorderPts[1].Y = pts[1].Y + borderW;
                innerBorderPts[2].X = pts[2].X - borderW;
                innerBorderPts[2].Y = pts[2].Y - borderW;
                innerBorderPts[3].X = pts[3].X + borderW;
                innerBorderPts[3].Y = pts[3].Y - borderW;
            }
            else if (borderStyle == BorderType.Outer && borderW > 0)
            {
                outerBorderPts = new Vector2[c];

                outerBorderPts[0].X = pts[0].X - borderW;
                outerBorderPts[0].Y = pts[0].Y - borderW;
                outerBorderPts[1].X = pts[1].X + borderW;
                outerBorderPts[1].Y = pts[1].Y - borderW;
                outerBorderPts[2].X = pts[2].X + borderW;
                outerBorderPts[2].Y = pts[2].Y + borderW;
                outerBorderPts[3].X = pts[3].X - borderW;
                outerBorderPts[3].Y = pts[3].Y + borderW;
            }

            // Applies the same rotate-then-translate transform as DrawRotatedBorder, in place, to
            // each ring that exists.
            Matrix matrix = Matrix.RotationZ(rad) * Matrix.Translation(mRotCenter.X, mRotCenter.Y, 0);
            Vector2.TransformCoordinate(pts, ref matrix, pts);
            if (outerBorderPts != null) Vector2.TransformCoordinate(outerBorderPts, ref matrix, outerBorderPts);
            if (innerBorderPts != null) Vector2.TransformCoordinate(innerBorderPts, ref matrix, innerBorderPts);

            // Two triangles for the fill plus eight per ring. With an Outer border that is 10
            // triangles, or 30 vertices, and each slot is filled below.
            int iCount = 2;
            if (outerBorderPts != null) iCount += 4 * 2;
            if (innerBorderPts != null) iCount += 4 * 2;
            FastColored2DVertexDirectX[] vertices = new FastColored2DVertexDirectX[iCount * 3];

            int colorARGBStart = colorStart.ToArgb();
            int colorARGBStop = colorStop.ToArgb();
            // Direction.None makes both colors equal, which gives a solid fill whatever corner
            // mapping follows.
            if (fillDirection == Direction.None)
                colorARGBStop = colorARGBStart;
            // These defaults equal the Down/Vertical mapping, so any direction not matched below
            // gets that gradient.
            int colorUpLeft = colorARGBStart;
            int colorUpRight = colorARGBStop;
            int colorDownLeft = colorARGBStart;
            int colorDownRight = colorARGBStop;
            // The fill triangles place the four variables on corners 0, 1, 2, 3 in the order
            // colorUpLeft, colorDownLeft, colorDownRight, colorUpRight. Down or Vertical therefore
            // gives corners 0 and 1 the start color and corners 2 and 3 the stop color. The
            // gradient runs from edge 0–1 to edge 2–3.
            if (fillDirection == Direction.Down || fillDirection == Direction.Vertical)
            {
                colorUpLeft = colorARGBStart;
                colorUpRight = colorARGBStop;
                colorDownLeft = colorARGBStart;
                colorDownRight = colorARGBStop;
            }
            else if (fillDirection == Direction.Up)
            {
                // Up reverses that: edge 0–1 gets the stop color and edge 2–3 the start color.
                colorUpLeft = colorARGBStop;
                colorUpRight = colorARGBStart;
                colorDownLeft = colorARGBStop;
                colorDownRight = colorARGBStart;
            }
            else if (fillDirection == Direction.Right || fillDirection == Direction.Horizontal)
            {
                // Right or Horizontal gives corners 0 and 3 the start color and corners 1 and 2
                // the stop color. The gradient runs from edge 3–0 to edge 1–2.
                colorUpLeft = colorARGBStart;
                colorUpRight = colorARGBStart;
                colorDownLeft = colorARGBStop;
                colorDownRight = colorARGBStop;
            }
            else if (fillDirection == Direction.Left)
            {
                // Left reverses Right: corners 0 and 3 get the stop color and corners 1 and 2 the
                // start color.
                colorUpLeft = colorARGBStop;
                colorUpRight = colorARGBStop;
                colorDownLeft = colorARGBStart;
                colorDownRight = colorARGBStart;
            }

            int Id = 0;
            Vector2[] pts1 = null;
            Vector2[] pts2 = null;
            // pts1 is both the inner edge of the border and the fill area. For Inner, the fill
            // covers only the shrunk ring and the border covers the rest of the rectangle. For
            // Outer, the fill covers the whole rectangle and the border lies outside it.
            if (borderStyle == BorderType.Inner && borderW > 0)
            {
                pts1 = innerBorderPts;
                pts2 = pts;
            }
            else if (borderStyle == BorderType.Outer)
            {
                pts1 = pts;
                pts2 = outerBorderPts;
            }
            else
            {
                pts1 = pts;
            }
            // Bounds are taken over pts1 after rotation, so the returned rectangle encloses the
            // fill but not an Outer border. For size 10×4, anchor (0,0), location (100,50) and
            // angle 90, the corners land at (100,50), (100,40), (104,40) and (104,50). The result
            // is (100, 40, 4, 10).
            float minX = float.MaxValue, maxX = float.MinValue;
            float minY = float.MaxValue, maxY = float.MinValue;
            for (int n = 0; n < 4; n++)
            {
                if (pts1[n].X < minX) minX = pts1[n].X;
                if (pts1[n].X > maxX) maxX = pts1[n].X;
                if (pts1[n].Y < minY) minY = pts1[n].Y;
                if (pts1[n].Y > maxY) maxY = pts1[n].Y;
            }

            newRect = new RectangleRD(minX, minY, maxX - minX, maxY - minY);
            // The fill is two triangles, 0-1-2 and 2-3-0, with each corner carrying its gradient
            // color.
            vertices[Id].Color = colorUpLeft; vertices[Id].X = pts1[0].X; vertices[Id++].Y = pts1[0].Y;
            vertices[Id].Color = colorDownLeft; vertices[Id].X = pts1[1].X; vertices[Id++].Y = pts1[1].Y;
            vertices[Id].Color = colorDownRight; vertices[Id].X = pts1[2].X; vertices[Id++].Y = pts1[2].Y;
            vertices[Id].Color = colorDownRight; vertices[Id].X = pts1[2].X; vertices[Id++].Y = pts1[2].Y;
            vertices[Id].Color = colorUpRight; vertices[Id].X = pts1[3].X; vertices[Id++].Y = pts1[3].Y;
            vertices[Id].Color = colorUpLeft; vertices[Id].X = pts1[0].X; vertices[Id++].Y = pts1[0].Y;
            if (pts2 != null)
            {
                // The border triangles match DrawRotatedBorder. They are written after the fill,
                // so they follow it in the same triangle list and draw call.
                int colorARGBBorder1 = colorBorderStart.ToArgb();
                int colorARGBBorder2 = colorBorderStop.ToArgb();
                vertices[Id].Color = colorARGBBorder1; vertices[Id].X = pts2[0].X; vertices[Id++].Y = pts2[0].Y;
                vertices[Id].Color = colorARGBBorder2; vertices[Id].X = pts1[1].X; vertices[Id++].Y = pts1[1].Y;
                vertices[Id].Color = colorARGBBorder2; vertices[Id].X = pts1[0].X; vertices[Id++].Y = pts1[0].Y;
                vertices[Id].Color = colorARGBBorder1; vertices[Id].X = pts2[0].X; vertices[Id++].Y = pts2[0].Y;
                vertices[Id].Color = colorARGBBorder1; vertices[Id].X = pts2[1].X; vertices[Id++].Y = pts2[1].Y;
                vertices[Id].Color = colorARGBBorder2; vertices[Id].X = pts1[1].X; vertices[Id++].Y = pts1[1].Y;
                vertices[Id].Color = colorARGBBorder1; vertices[Id].X = pts1[1].X; vertices[Id++].Y = pts1[1].Y;
                vertices[Id].Color = colorARGBBorder2; vertices[Id].X = pts2[1].X; vertices[Id++].Y = pts2[1].Y;
                vertices[Id].Color = colorARGBBorder1; vertices[Id].X = pts1[2].X; vertices[Id++].Y = pts1[2].Y;
                vertices[Id].Color = colorARGBBorder2; vertices[Id].X = pts2[1].X; vertices[Id++].Y = pts2[1].Y;
                vertices[Id].Color = colorARGBBorder2; vertices[Id].X = pts2[2].X; vertices[Id++].Y = pts2[2].Y;
                vertices[Id].Color = colorARGBBorder1; vertices[Id].X = pts1[2].X; vertices[Id++].Y = pts1[2].Y;
                vertices[Id].Color = colorARGBBorder2; vertices[Id].X = pts2[2].X; vertices[Id++].Y = pts2[2].Y;
                vertices[Id].Color = colorARGBBorder1; vertices[Id].X = pts1[3].X; vertices[Id++].Y = pts1[3].Y;
                vertices[Id].Color = colorARGBBorder1; vertices[Id].X = pts1[2].X; vertices[Id++].Y = pts1[2].Y;
                vertices[Id].Color = colorARGBBorder2; vertices[Id].X = pts2[2].X; vertices[Id++].Y = pts2[2].Y;
                vertices[Id].Color = colorARGBBorder2; vertices[Id].X = pts2[3].X; vertices[Id++].Y = pts2[3].Y;
                vertices[Id].Color = colorARGBBorder1; vertices[Id].X = pts1[3].X; vertices[Id++].Y = pts1[3].Y;
                vertices[Id].Color = colorARGBBorder1; vertices[Id].X = pts2[0].X; vertices[Id++].Y = pts2[0].Y;
                vertices[Id].Color = colorARGBBorder2; vertices[Id].X = pts1[0].X; vertices[Id++].Y = pts1[0].Y;
                vertices[Id].Color = colorARGBBorder1; vertices[Id].X = pts2[3].X; vertices[Id++].Y = pts2[3].Y;
                vertices[Id].Color = colorARGBBorder2; vertices[Id].X = pts1[0].X; vertices[Id++].Y = pts1[0].Y;
                vertices[Id].Color = colorARGBBorder2; vertices[Id].X = pts1[3].X; vertices[Id++].Y = pts1[3].Y;
                vertices[Id].Color = colorARGBBorder1; vertices[Id].X = pts2[3].X; vertices[Id++].Y = pts2[3].Y;
            }

            // Antialiasing is forced on for angles that are not multiples of 90, and the saved
            // setting is put back after the draw.
            bool antiAlias = m_AntiAliasState == AntialiasState.Enabled;
            if (angle % 90 != 0)
                EnableAntiAlias(true);

            if (m_bFastVerticesSupported)
            {
                SlicingDrawUserPrimitives<FastColored2DVertexDirectX>(
                    PrimitiveType.TriangleList, vertices);
            }
            else
            {
                SlicingDrawUserPrimitives(
                    PrimitiveType.TriangleList, ConvertFastVerticesToVertices(vertices));
            }

            if (angle % 90 != 0)
                EnableAntiAlias(antiAlias);
            return newRect;
        }
        //-------------------------------------------------------------------------------------
        private void SlicingDrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertices,
                bool useVerticeTypeToUpdateVertexDeclaration = true) where T : struct
        {
            // Nothing is drawn for a null or empty array, or when the limit is zero.
            if (vertices == null || vertices.Length == 0 || m_iMaxVertexBufferPrimitiveCount == 0)
                return;
            // The vertex declaration is chosen from the runtime type of the first element. Callers
            // can pass false to keep the declaration already set on the device.
            if (useVerticeTypeToUpdateVertexDeclaration)
            {
                if (vertices[0] is Colored2DVertexDirectX)
                {
                    m_dxDevice.VertexDeclaration = m_vdColored2DVertex;
                }
                else if (vertices[0] is FastNotColored2DVertex)
                {
                    m_dxDevice.VertexDeclaration = m_vdFastNotColored2DVertexNotTransformed;
                }
                else if (vertices[0] is FastPaletted2DVertexDirectX)
                {
                    m_dxDevice.VertexDeclaration = m_vdPalettedFastColored2DVertex;
                }
                else if (vertices[0] is NotColored2DVertexDirectX)
                {
                    m_dxDevice.VertexDeclaration = m_vdNotColored2DVertexNotTransformed;
                }
                else if (vertices[0] is PositionColored)
                {
                    m_dxDevice.VertexDeclaration = m_vdPositionColored;
                }
                else if (vertices[0] is PositionValue)
                {
                    m_dxDevice.VertexDeclaration = m_vdPositionValue;
                }
                else if (vertices[0] is PositionNormalColored)
                {
                    m_dxDevice.VertexDeclaration = m_vdPositionNormalColored;
                }
                else if (vertices[0] is PositionNormalValue)
                {
                    m_dxDevice.VertexDeclaration = m_vdPositionNormalValue;
                }
                else if (vertices[0] is PositionNormalTextured)
                {
                    m_dxDevice.VertexDeclaration = m_vdPositionNormalTextured;
                }
                else if (vertices[0] is TransformedColoredTextured)
                {
                    m_dxDevice.VertexDeclaration = m_vdTransformedColoredTextured;
                }
                else
                {
                    // Any other type, FastColored2DVertexDirectX included, lands here. Without
                    // fast-vertex support a warning is emitted and the call returns without
                    // drawing.
                    if (!m_bFastVerticesSupported)
                    {
                        EmitEngineMessage(MessageSeverity.Warning, EngineMessageType.FastVertexFormatIsNotSupported,
                            SharedExtensions.ToString(EngineMessageType.FastVertexFormatIsNotSupported),
                            "Can't draw with vertices", this, this, DateTime.Now);
                        return;
                    }
                    m_dxDevice.VertexDeclaration = m_vdFastColored2DVertex;
                }
            }

            if (primitiveType == PrimitiveType.TriangleList)
            {
                // m_iMaxVertexBufferPrimitiveCount is compared against the vertex count, so each
                // sliced call gets at most that many vertices.
                int iVertexAllCount = vertices.Length;
                int iVertexesInPrimitive = 3;
                if (iVertexAllCount > m_iMaxVertexBufferPrimitiveCount)
                {
                    int iVertex = 0;
                    int vertexCount = 0;
                    while (iVertex < iVertexAllCount)
                    {
                        vertexCount = iVertexAllCount - iVertex;
                        if (vertexCount > m_iMaxVertexBufferPrimitiveCount)
                        {
                            vertexCount = m_iMaxVertexBufferPrimitiveCount;
                        }
                        // Each chunk is cut down to whole triangles. With a limit of 1000 and 2400
                        // vertices, the calls start at 0, 999 and 1998 and cover 999, 999 and 402
                        // vertices.
                        vertexCount -= vertexCount % iVertexesInPrimitive;

                        // This overload draws vertexCount / 3 triangles, starting at vertex
                        // iVertex of the same array.
                        m_dxDevice.DrawUserPrimitives<T>(primitiveType, iVertex, vertexCount / iVertexesInPrimitive, vertices);
                        iVertex = iVertex + vertexCount;
                    }
                }
                else
                {
                    m_dxDevice.DrawUserPrimitives<T>(primitiveType, iVertexAllCount / iVertexesInPrimitive, vertices);
                }
            }
            else if (primitiveType == PrimitiveType.TriangleStrip)
            {
                // Strips are never sliced: n vertices give n - 2 triangles.
                int iPrimitiveCount = vertices.Length - 2;
                m_dxDevice.DrawUserPrimitives<T>(primitiveType, iPrimitiveCount, vertices);
            }
            else if (primitiveType == PrimitiveType.LineList)
            {
                int iVertexAllCount = vertices.Length;
                int iVertexesInPrimitive = 2;
                if (iVertexAllCount > m_iMaxVertexBufferPrimitiveCount)
                {
                    int iVertex = 0;
                    int vertexCount = 0;
                    while (iVertex < iVertexAllCount)
                    {
                        vertexCount = iVertexAllCount - iVertex;
                        if (vertexCount > m_iMaxVertexBufferPrimitiveCount)
                        {
                            vertexCount = m_iMaxVertexBufferPrimitiveCount;
                        }
                        // Same slicing as the triangle list, rounded down to whole two-vertex
                        // segments. For example, 8 vertices with a limit of 5 give two calls of 4
                        // vertices each.
                        vertexCount -= vertexCount % iVertexesInPrimitive;

                        m_dxDevice.DrawUserPrimitives<T>(primitiveType, iVertex, vertexCount / iVertexesInPrimitive, vertices);
                        iVertex = iVertex + vertexCount;
                    }
                }
                else
                {
                    m_dxDevice.DrawUserPrimitives<T>(primitiveType, iVertexAllCount / iVertexesInPrimitive, vertices);
                }
            }
            else if (primitiveType == PrimitiveType.LineStrip)
            {
                int iVertexAllCount = vertices.Length;
                if (iVertexAllCount > m_iMaxVertexBufferPrimitiveCount)
                {
                    int iVertex = 0;
                    int vertexCount = 0;
                    while (iVertex < iVertexAllCount)
                    {
                        vertexCount = iVertexAllCount - iVertex;
                        if (vertexCount > m_iMaxVertexBufferPrimitiveCount)
                        {
                            vertexCount = m_iMaxVertexBufferPrimitiveCount;

                            // A capped chunk draws vertexCount - 1 segments and advances by one
                            // less than it used. The next chunk therefore starts on this chunk's
                            // last vertex, so the line stays connected. With a limit of 100 and
                            // 250 vertices, the calls start at 0, 99 and 198 and draw 99, 99 and
                            // 51 segments, 249 in all.
                            m_dxDevice.DrawUserPrimitives<T>(primitiveType, iVertex, vertexCount - 1, vertices);
                            iVertex = iVertex + vertexCount - 1;
                        }
                        else
                        {
                            // The last chunk draws its remaining segments and moves past the end,
                            // which ends the loop.
                            m_dxDevice.DrawUserPrimitives<T>(primitiveType, iVertex, vertexCount - 1, vertices);
                            iVertex = iVertex + vertexCount;
                        }
                    }
                }
                else
                {
                    // n strip vertices make n - 1 segments.
                    m_dxDevice.DrawUserPrimitives<T>(primitiveType, iVertexAllCount - 1, vertices);
                }
            }
            else if (primitiveType == PrimitiveType.PointList)
            {
                int iVertexAllCount = vertices.Length;
                if (iVertexAllCount > m_iMaxVertexBufferPrimitiveCount)
                {
                    int iVertex = 0;
                    int vertexCount = 0;
                    // Points need no rounding, so each chunk is simply up to the limit in size;
                    // both branches draw and advance the same way.
                    while (iVertex < iVertexAllCount)
                    {
                        vertexCount = iVertexAllCount - iVertex;
                        if (vertexCount > m_iMaxVertexBufferPrimitiveCount)
                        {
                            vertexCount = m_iMaxVertexBufferPrimitiveCount;

                            m_dxDevice.DrawUserPrimitives<T>(primitiveType, iVertex, vertexCount, vertices);
                            iVertex = iVertex + vertexCount;
                        }
                        else
                        {
                            m_dxDevice.DrawUserPrimitives<T>(primitiveType, iVertex, vertexCount, vertices);
                            iVertex = iVertex + vertexCount;
                        }
                    }
                }
                else
                {
                    m_dxDevice.DrawUserPrimitives<T>(primitiveType, iVertexAllCount, vertices);
                }
            }
        }
        //--------------------------------------------------------------------------
        public override void DrawPolyLine(PointFloat[] polyLinePoints, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int color, LineJointMitering jointMitering)
        //--------------------------------------------------------------------------
        {
            if (m_dxDevice == null)
                return;

            // Each point becomes one vertex with the single given color, and consecutive points
            // are joined as a line strip.
            FastColored2DVertexDirectX[] vertices = new FastColored2DVertexDirectX[polyLinePoints.Length];
            int polylinePointCount = polyLinePoints.Length;

            for (int c = 0; c < polylinePointCount; c++)
            {
                vertices[c].X = polyLinePoints[c].X;
                vertices[c].Y = polyLinePoints[c].Y;
                vertices[c].Color = color;
            }

            if (m_bFastVerticesSupported)
            {
                // Long polylines are split by SlicingDrawUserPrimitives into chunks that share
                // their end vertices, so the line has no gaps.
                SlicingDrawUserPrimitives<FastColored2DVertexDirectX>(
                    PrimitiveType.LineStrip, vertices);
            }
            else
            {
                SlicingDrawUserPrimitives(
                    PrimitiveType.LineStrip, ConvertFastVerticesToVertices(vertices));
            }
        }
        //--------------------------------------------------------------------------
        public override bool IsDrawDataTooBigForVertexBuffer(DrawData dd)
        //--------------------------------------------------------------------------
        {
            // Only DrawDataDirectX instances are checked; anything else, including null, reports
            // false.
            DrawDataDirectX ddDx = dd as DrawDataDirectX;
            if (ddDx == null)
                return false;

            // The array tested is the one the device would draw: FastPrimitiveVertices with
            // fast-vertex support, PrimitiveVertices without. A null array counts as not too big.
            // The limit is the same vertex count that SlicingDrawUserPrimitives slices by.
            if (m_bFastVerticesSupported)
            {
                if (ddDx.FastPrimitiveVertices != null &&
                    ddDx.FastPrimitiveVertices.Length > m_iMaxVertexBufferPrimitiveCount)
                    return true;
            }
            else
            {
                if (ddDx.PrimitiveVertices != null &&
                    ddDx.PrimitiveVertices.Length > m_iMaxVertexBufferPrimitiveCount)
                    return true;
            }
            return false;
        }

        #endregion
    }
}
