/*
 * Part of the Direct3D 9 rendering engine that exposes the device's depth-stencil surface, routes
 * rotated text batches to a GDI or DirectX path, and draws 2D shapes such as a checkbox, a filled
 * rectangle and rotated rectangles with optional borders. Each shape method builds an array of
 * colored 2D vertices in screen coordinates and passes it to SlicingDrawUserPrimitives. That
 * method picks the vertex declaration from the element type and splits large arrays into draw
 * calls no larger than m_iMaxVertexBufferPrimitiveCount. m_bFastVerticesSupported decides whether
 * the fast vertex array is drawn as is or converted to Colored2DVertexDirectX first. The rotated
 * shapes turn antialiasing on for angles that are not multiples of 90 and put the earlier
 * m_AntiAliasState back afterwards.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Diagnostics;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting;
using ElvaRo.RenderingDefinitions;
using SharpDX;
using SharpDX.Direct3D9;

namespace ElvaRo.RenderingEngine9
{
    partial class RenderingEngine9 : RenderingEngineBase
    {
        /// <summary>
        /// Returns the device's current depth-stencil surface as a plain object, or null while no
        /// device exists, so callers can save it and later hand it back to SetDepthStencilSurface.
        /// </summary>
        public override object GetDepthStencilSurface()
        {
            // The device can be null before creation or after release, so it is checked before its
            // property is read.
            if (m_dxDevice != null)
                return m_dxDevice.DepthStencilSurface;
            return null;
        }

        /// <summary>
        /// Sets the device's depth-stencil surface; the argument is expected to be a SharpDX
        /// Direct3D9 Surface, for example one returned earlier by GetDepthStencilSurface.
        /// </summary>
        public override void SetDepthStencilSurface(object surface)
        {
            // The "as" cast gives null for any object that is not a Surface, so such an argument
            // sets a null depth-stencil surface rather than throwing.
            Surface surf = surface as Surface;
            // Without a device the call does nothing.
            if (m_dxDevice != null)
                m_dxDevice.DepthStencilSurface = surf;
        }

        /// <summary>
        /// Draws a batch of rotated text items, choosing the renderer from the engine's font
        /// quality setting; an empty or null list draws nothing.
        /// </summary>
        public override void DrawRotatedStringBatch(List<BatchTextDrawItem> listItems, bool bRecreateStencilState = false)
        {
            if (listItems == null || listItems.Count < 1)
                return;

            // High quality goes through GDI, which takes no stencil flag, so bRecreateStencilState
            // only matters on the DirectX path.
            if (m_fontsQuality == FontsRenderingQuality.High)
            {
                DrawRotatedStringBatchGDI(listItems);
            }
            else
            {
                try
                {
                    // Any exception from the DirectX text path is caught and written to the debug
                    // output with a timestamp, so a failed batch is skipped and the frame goes on
                    // being drawn.
                    DrawRotatedStringBatchDirectX(listItems, bRecreateStencilState);
                }
                catch (Exception e)
                {
                    Debug.Print("{0} DrawRotatedStringBatch() failed: {1}", DateTime.Now.ToString(), e.Message);
                }
            }
        }

        /// <summary>
        /// Contour variant of DrawRotatedStringBatch, with the same empty-list guard and the same
        /// error handling around the DirectX call.
        /// </summary>
        public override void DrawRotatedContourStringBatch(List<BatchTextDrawItem> listItems, bool bRecreateStencilState = false)
        {
            if (listItems == null || listItems.Count < 1)
                return;

            // At high font quality this calls the same DrawRotatedStringBatchGDI as the plain
            // variant, so plain and contour batches take one GDI path there.
            if (m_fontsQuality == FontsRenderingQuality.High)
            {
                DrawRotatedStringBatchGDI(listItems);
            }
            else
            {
                try
                {
                    DrawRotatedContourStringBatchDirectX(listItems, bRecreateStencilState);
                }
                catch (Exception e)
                {
                    Debug.Print("{0} DrawRotatedContourStringBatch() failed: {1}", DateTime.Now.ToString(), e.Message);
                }
            }
        }

        /// <summary>
        /// Draws a square checkbox frame of the given size and border width, plus a check mark when
        /// isChecked is true, as one triangle list. The inside of the frame gets no vertices, so
        /// whatever was drawn there before stays visible.
        /// </summary>
        public override void DrawCheckBox(int x, int y, int size, int borderWidth, bool isChecked, ColorRD colorCheckBox, ColorRD colorCheckMark)
        {
            if (m_dxDevice == null)
                return;

            // 24 vertices make 8 triangles, two for each of the four frame bars; the mark adds 12
            // vertices, which is 4 triangles.
            int BoxLinesCount = 24;
            int MarkLinesCount = 12;
            int vertexCount = BoxLinesCount;
            if (isChecked)
                vertexCount += MarkLinesCount;

            // Converting to float once lets all the corner arithmetic below run in the vertex's
            // coordinate type.
            float fx = (float)x;
            float fy = (float)y;
            float fs = (float)size;
            float fw = (float)borderWidth;

            FastColored2DVertexDirectX[] vertices = new FastColored2DVertexDirectX[vertexCount];
            int vert = 0;
            int colorBox = colorCheckBox.ToArgb();
            int colorMark = colorCheckMark.ToArgb();

            // Colors are filled in before positions; vert is still 0 here, so this colors exactly
            // the 24 frame vertices.
            for (int i = 0; i < BoxLinesCount; i++)
            {
                vertices[vert + i].Color = colorBox;
            }

            //BoxLines:
            vertices[vert].X = fx; vertices[vert++].Y = fy;
            // Top bar, two triangles spanning the full width from fy to fy + fw; for x=10, y=10,
            // size=20, border=2 this is the strip x 10..30, y 10..12.
            vertices[vert].X = fx + fs; vertices[vert++].Y = fy + fw;
            vertices[vert].X = fx; vertices[vert++].Y = fy + fw;
            vertices[vert].X = fx + fs; vertices[vert++].Y = fy;
            vertices[vert].X = fx + fs; vertices[vert++].Y = fy + fw;
            vertices[vert].X = fx; vertices[vert++].Y = fy;

            // Bottom bar, full width from fy + fs - fw to fy + fs; in the same example y 28..30.
            vertices[vert].X = fx; vertices[vert++].Y = fy + fs - fw;
            vertices[vert].X = fx + fs; vertices[vert++].Y = fy + fs;
            vertices[vert].X = fx; vertices[vert++].Y = fy + fs;
            vertices[vert].X = fx + fs; vertices[vert++].Y = fy + fs - fw;
            vertices[vert].X = fx + fs; vertices[vert++].Y = fy + fs;
            vertices[vert].X = fx; vertices[vert++].Y = fy + fs - fw;

            // Left bar, fw wide, covering only the height between the top and bottom bars (fy + fw
            // to fy + fs - fw) so the corners are not drawn twice; in the example x 10..12, y
            // 12..28.
            vertices[vert].X = fx; vertices[vert++].Y = fy + fw;
            vertices[vert].X = fx + fw; vertices[vert++].Y = fy + fw;
            vertices[vert].X = fx; vertices[vert++].Y = fy + fs - fw;
            vertices[vert].X = fx + fw; vertices[vert++].Y = fy + fw;
            vertices[vert].X = fx + fw; vertices[vert++].Y = fy + fs - fw;
            vertices[vert].X = fx; vertices[vert++].Y = fy + fs - fw;

            // Right bar, mirrored from the left one at fx + fs - fw; in the example x 28..30, y
            // 12..28.
            vertices[vert].X = fx + fs - fw; vertices[vert++].Y = fy + fw;
            vertices[vert].X = fx + fs; vertices[vert++].Y = fy + fw;
            vertices[vert].X = fx + fs - fw; vertices[vert++].Y = fy + fs - fw;
            vertices[vert].X = fx + fs; vertices[vert++].Y = fy + fw;
            vertices[vert].X = fx + fs; vertices[vert++].Y = fy + fs - fw;
            vertices[vert].X = fx + fs - fw; vertices[vert++].Y = fy + fs - fw;

            if (isChecked)
            {
                // vert is 24 at this point, so the loop colors vertices 24..35 with the mark
                // color.
                for (int i = 0; i < MarkLinesCount; i++)
                {
                    vertices[vert + i].Color = colorMark;
                }
                // The mark is placed at fixed fractions of size, independent of the border width;
                // with x=10, y=10, size=20 this first vertex is (13, 15).
                vertices[vert].X = fx + fs * 0.15f; vertices[vert++].Y = fy + fs * 0.25f;
                vertices[vert].X = fx + fs * 0.45f; vertices[vert++].Y = fy + fs * 0.55f;
                vertices[vert].X = fx + fs * 0.45f; vertices[vert++].Y = fy + fs * 0.85f;

                vertices[vert].X = fx + fs * 0.15f; vertices[vert++].Y = fy + fs * 0.25f;
                vertices[vert].X = fx + fs * 0.45f; vertices[vert++].Y = fy + fs * 0.85f;
                vertices[vert].X = fx + fs * 0.15f; vertices[vert++].Y = fy + fs * 0.55f;

                // The second stroke runs from the bend at (0.45, 0.55) of the size up to the right
                // at (0.85, 0.10), again as two triangles.
                vertices[vert].X = fx + fs * 0.45f; vertices[vert++].Y = fy + fs * 0.55f;
                vertices[vert].X = fx + fs * 0.85f; vertices[vert++].Y = fy + fs * 0.10f;
                vertices[vert].X = fx + fs * 0.45f; vertices[vert++].Y = fy + fs * 0.85f;

                vertices[vert].X = fx + fs * 0.45f; vertices[vert++].Y = fy + fs * 0.85f;
                vertices[vert].X = fx + fs * 0.85f; vertices[vert++].Y = fy + fs * 0.10f;
                vertices[vert].X = fx + fs * 0.85f; vertices[vert++].Y = fy + fs * 0.40f;

            }

            // When the device cannot use the fast vertex format, the same vertices are converted
            // to Colored2DVertexDirectX before drawing; the third argument makes the slicer set
            // the matching vertex declaration.
            if (m_bFastVerticesSupported)
                SlicingDrawUserPrimitives<FastColored2DVertexDirectX>(PrimitiveType.TriangleList, vertices, true);
            else
                SlicingDrawUserPrimitives<Colored2DVertexDirectX>(PrimitiveType.TriangleList, ConvertFastVerticesToVertices(vertices), true);
        }

        /// <summary>
        /// Fills an axis-aligned rectangle with a single color, drawn as a triangle strip of four
        /// vertices.
        /// </summary>
        public override void DrawRect(RectangleRD rectangle, ColorRD color)
        {
            if (m_dxDevice == null)
                return;

            // A copy of the rectangle is taken; its Right and Bottom give the far corners.
            RectangleRD viewportRect = new RectangleRD(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
            int colorArgb = color.ToArgb();

            FastColored2DVertexDirectX[] rectVertices = new FastColored2DVertexDirectX[4];
            // Strip order is top-left, top-right, bottom-left, bottom-right (indices 0, 1, 2, 3),
            // which makes the two triangles 0-1-2 and 1-2-3 cover the rectangle; the assignments
            // are not written in index order, but indices 1 and 2 must keep these corners.
            rectVertices[0] = new FastColored2DVertexDirectX(viewportRect.X, viewportRect.Y, colorArgb);
            rectVertices[2] = new FastColored2DVertexDirectX(viewportRect.X, viewportRect.Bottom, colorArgb);
            rectVertices[1] = new FastColored2DVertexDirectX(viewportRect.Right, viewportRect.Y, colorArgb);
            rectVertices[3] = new FastColored2DVertexDirectX(viewportRect.Right, viewportRect.Bottom, colorArgb);

            // The slicer draws a strip as Length - 2 primitives, so these four vertices give 2
            // triangles.
            if (m_bFastVerticesSupported)
                SlicingDrawUserPrimitives<FastColored2DVertexDirectX>(PrimitiveType.TriangleStrip, rectVertices, true);
            else
                SlicingDrawUserPrimitives<Colored2DVertexDirectX>(PrimitiveType.TriangleStrip, ConvertFastVerticesToVertices(rectVertices), true);
        }

        /// <summary>
        /// Draws only the border ring of a rectangle rotated by angle degrees about the rectangle's
        /// centre, with no fill. Returns RectangleRD.Empty on every path, including when nothing is
        /// drawn.
        /// </summary>
        public override RectangleRD DrawRotatedBorder(RectangleRD rect, PointFloat anchor, double angle, BorderType borderStyle, float borderW, ColorRD colorBorderStart, ColorRD colorBorderStop)
        {
            RectangleRD renderedBorderRectangle = RectangleRD.Empty;
            if (m_dxDevice == null)
                return renderedBorderRectangle;

            float dx = rect.Width;
            float dy = rect.Height;
            // The rotation and translation below are applied about the centre of rect, not its
            // top-left corner.
            PointFloat rectLocation = new PointFloat(rect.X + dx / 2f, rect.Y + dy / 2f);

            // Degrees to radians, with the sign flipped; for angle = 90 this gives -π/2.
            float radianAngle = -(float)((2d * Math.PI / 360d) * angle);

            Vector2 location = new Vector2(rectLocation.X, rectLocation.Y);

            int VertexCount = 4;
            // border rect
            SharpDX.Vector2[] vertCoordBorders = new SharpDX.Vector2[VertexCount];
            // Corners are placed relative to the anchor, given as fractions of width and height,
            // and then moved to the rectangle's centre. With anchor (0,0) the local corners run
            // from (0,0) to (dx,dy), so the top-left corner lands on that centre point.
            if (anchor.X != 0.5f || anchor.Y != 0.5f || angle % 90 != 0)
            {
                vertCoordBorders[0].X = -anchor.X * dx;
                vertCoordBorders[0].Y = -anchor.Y * dy;
                vertCoordBorders[1].X = (1.0f - anchor.X) * dx;
                vertCoordBorders[1].Y = -anchor.Y * dy;
                vertCoordBorders[2].X = (1.0f - anchor.X) * dx;
                vertCoordBorders[2].Y = (1.0f - anchor.Y) * dy;
                vertCoordBorders[3].X = -anchor.X * dx;
                vertCoordBorders[3].Y = (1.0f - anchor.Y) * dy;
            }
            else
            {
                // With a centred anchor and a right-angle rotation the corners are simply ±half
                // the size; for a 100x40 rect that is (-50,-20) to (50,20).
                vertCoordBorders[0].X = -dx / 2f;
                vertCoordBorders[0].Y = -dy / 2f;
                vertCoordBorders[1].X = dx / 2f;
                vertCoordBorders[1].Y = -dy / 2f;
                vertCoordBorders[2].X = dx / 2f;
                vertCoordBorders[2].Y = dy / 2f;
                vertCoordBorders[3].X = -dx / 2f;
                vertCoordBorders[3].Y = dy / 2f;
            }

            // Inner or outer border, if any.
            SharpDX.Vector2[] vertCoordOuterBorder = null;
            SharpDX.Vector2[] vertCoordInnerBorder = null;

            // Inner border corners are moved inward by borderW in the unrotated local frame, so
            // the width is kept along each edge after rotation; for the 100x40 example with
            // borderW=5 they become (-45,-15) to (45,15).
            if ((borderStyle == BorderType.Inner) && (borderW > 0))
            {
                vertCoordInnerBorder = new SharpDX.Vector2[VertexCount];
                vertCoordInnerBorder[0].X = vertCoordBorders[0].X + borderW;
                vertCoordInnerBorder[0].Y = vertCoordBorders[0].Y + borderW;
                vertCoordInnerBorder[1].X = vertCoordBorders[1].X - borderW;
                vertCoordInnerBorder[1].Y = vertCoordBorders[1].Y + borderW;
                vertCoordInnerBorder[2].X = vertCoordBorders[2].X - borderW;
                vertCoordInnerBorder[2].Y = vertCoordBorders[2].Y - borderW;
                vertCoordInnerBorder[3].X = vertCoordBorders[3].X + borderW;
                vertCoordInnerBorder[3].Y = vertCoordBorders[3].Y - borderW;
            }
            else if ((borderStyle == BorderType.Outer) && (borderW > 0))
            {
                vertCoordOuterBorder = new SharpDX.Vector2[VertexCount];
                vertCoordOuterBorder[0].X = vertCoordBorders[0].X - borderW;
                vertCoordOuterBorder[0].Y = vertCoordBorders[0].Y - borderW;
                vertCoordOuterBorder[1].X = vertCoordBorders[1].X + borderW;
                vertCoordOuterBorder[1].Y = vertCoordBorders[1].Y - borderW;
                vertCoordOuterBorder[2].X = vertCoordBorders[2].X + borderW;
                vertCoordOuterBorder[2].Y = vertCoordBorders[2].Y + borderW;
                vertCoordOuterBorder[3].X = vertCoordBorders[3].X - borderW;
                vertCoordOuterBorder[3].Y = vertCoordBorders[3].Y + borderW;
            }

            // SharpDX multiplies row vectors, so rotation about the local origin is applied first
            // and the translation to the centre second.
            Matrix transformMatrix = Matrix.RotationZ(radianAngle) * Matrix.Translation(location.X, location.Y, 0);

            // The transform is written back into the same arrays, so from here on all corners are
            // in screen coordinates.
            Vector2.TransformCoordinate(vertCoordBorders, ref transformMatrix, vertCoordBorders);
            if (vertCoordOuterBorder != null)
                Vector2.TransformCoordinate(vertCoordOuterBorder, ref transformMatrix, vertCoordOuterBorder);
            if (vertCoordInnerBorder != null)
                Vector2.TransformCoordinate(vertCoordInnerBorder, ref transformMatrix, vertCoordInnerBorder);


            // Only a border ring adds geometry here: 8 triangles, 24 vertices. With no ring the
            // vertex array stays empty and the method returns before drawing.
            int triangleCount = 0;
            if (vertCoordOuterBorder != null) triangleCount += 8;
            if (vertCoordInnerBorder != null) triangleCount += 8;

            int lineCount = triangleCount * 3;
            FastColored2DVertexDirectX[] vertices = new FastColored2DVertexDirectX[lineCount];
            int v = 0;

            SharpDX.Vector2[] drawBorder = null;
            SharpDX.Vector2[] drawRect = null;
            // For an inner border the ring lies between the rectangle edge (drawRect) and the
            // inset corners (drawBorder). For an outer border it lies between the rectangle edge
            // (drawBorder) and the enlarged corners (drawRect).
            if (borderStyle == BorderType.Inner && borderW > 0)
            {
                drawBorder = vertCoordInnerBorder;
                drawRect = vertCoordBorders;
            }
            else if (borderStyle == BorderType.Outer)
            {
                drawBorder = vertCoordBorders;
                drawRect = vertCoordOuterBorder;
            }
            else
            {
                drawBorder = vertCoordBorders;
            }

            // The ring is four trapezoids, one per side, each split into two triangles. Every
            // triangle takes vertices from both corner sets and colors each one with the start or
            // the stop border color.
            if (drawRect != null)
            {
                int colorBorder1 = colorBorderStart.ToArgb();
                int colorBorder2 = colorBorderStop.ToArgb();

                vertices[v].Color = colorBorder1; vertices[v].X = drawRect[0].X; vertices[v++].Y = drawRect[0].Y;
                vertices[v].Color = colorBorder2; vertices[v].X = drawBorder[1].X; vertices[v++].Y = drawBorder[1].Y;
                vertices[v].Color = colorBorder2; vertices[v].X = drawBorder[0].X; vertices[v++].Y = drawBorder[0].Y;

                vertices[v].Color = colorBorder1; vertices[v].X = drawRect[0].X; vertices[v++].Y = drawRect[0].Y;
                vertices[v].Color = colorBorder1; vertices[v].X = drawRect[1].X; vertices[v++].Y = drawRect[1].Y;
                vertices[v].Color = colorBorder2; vertices[v].X = drawBorder[1].X; vertices[v++].Y = drawBorder[1].Y;

                vertices[v].Color = colorBorder1; vertices[v].X = drawBorder[1].X; vertices[v++].Y = drawBorder[1].Y;
                vertices[v].Color = colorBorder2; vertices[v].X = drawRect[1].X; vertices[v++].Y = drawRect[1].Y;
                vertices[v].Color = colorBorder1; vertices[v].X = drawBorder[2].X; vertices[v++].Y = drawBorder[2].Y;

                vertices[v].Color = colorBorder2; vertices[v].X = drawRect[1].X; vertices[v++].Y = drawRect[1].Y;
                vertices[v].Color = colorBorder2; vertices[v].X = drawRect[2].X; vertices[v++].Y = drawRect[2].Y;
                vertices[v].Color = colorBorder1; vertices[v].X = drawBorder[2].X; vertices[v++].Y = drawBorder[2].Y;

                vertices[v].Color = colorBorder2; vertices[v].X = drawRect[2].X; vertices[v++].Y = drawRect[2].Y;
                vertices[v].Color = colorBorder1; vertices[v].X = drawBorder[3].X; vertices[v++].Y = drawBorder[3].Y;
                vertices[v].Color = colorBorder1; vertices[v].X = drawBorder[2].X; vertices[v++].Y = drawBorder[2].Y;

                vertices[v].Color = colorBorder2; vertices[v].X = drawRect[2].X; vertices[v++].Y = drawRect[2].Y;
                vertices[v].Color = colorBorder2; vertices[v].X = drawRect[3].X; vertices[v++].Y = drawRect[3].Y;
                vertices[v].Color = colorBorder1; vertices[v].X = drawBorder[3].X; vertices[v++].Y = drawBorder[3].Y;

                vertices[v].Color = colorBorder1; vertices[v].X = drawRect[0].X; vertices[v++].Y = drawRect[0].Y;
                vertices[v].Color = colorBorder2; vertices[v].X = drawBorder[0].X; vertices[v++].Y = drawBorder[0].Y;
                vertices[v].Color = colorBorder1; vertices[v].X = drawRect[3].X; vertices[v++].Y = drawRect[3].Y;

                vertices[v].Color = colorBorder2; vertices[v].X = drawBorder[0].X; vertices[v++].Y = drawBorder[0].Y;
                vertices[v].Color = colorBorder2; vertices[v].X = drawBorder[3].X; vertices[v++].Y = drawBorder[3].Y;
                vertices[v].Color = colorBorder1; vertices[v].X = drawRect[3].X; vertices[v++].Y = drawRect[3].Y;
            }

            if (vertices.Length == 0)
                return renderedBorderRectangle;

            // The current antialias state is saved so it can be put back after a temporary change.
            bool antiAliasEnabled = (m_AntiAliasState == RenderingEngineBase.AntialiasState.Enabled);

            // Axis-aligned edges need no smoothing, so antialiasing is forced on only for angles
            // that are not a multiple of 90; 45 turns it on, while 180 or -90 leave it as it is.
            if (angle % 90 != 0)
                EnableAntiAlias(true);

            if (m_bFastVerticesSupported)
                this.SlicingDrawUserPrimitives<FastColored2DVertexDirectX>(PrimitiveType.TriangleList, vertices, true);
            else
                this.SlicingDrawUserPrimitives<Colored2DVertexDirectX>(PrimitiveType.TriangleList, ConvertFastVerticesToVertices(vertices), true);

            if (angle % 90 != 0)
                EnableAntiAlias(antiAliasEnabled);


            return renderedBorderRectangle;
        }

        /// <summary>
        /// Draws a filled rectangle of the given size, rotated by angle degrees about location,
        /// with an optional inner or outer border ring. The anchor, as fractions of the size, picks
        /// the point of the rectangle that sits on location. Returns the axis-aligned bounds of the
        /// filled part after rotation, or RectangleRD.Empty when there is no device.
        /// </summary>
        public override RectangleRD DrawRotatedRectBordered(PointFloat anchor, PointFloat location, SizeFloat size, ColorRD colorStart, ColorRD colorStop, Direction fillDirection, double angle, BorderType borderStyle, float borderW, ColorRD colorBorderStart, ColorRD colorBorderStop)
        {
            RectangleRD renderedBorderRectangle = RectangleRD.Empty;
            if (m_dxDevice == null)
                return renderedBorderRectangle;

            float dx = size.Width;
            float dy = size.Height;

            // Degrees to radians with the sign flipped, the same conversion as in
            // DrawRotatedBorder.
            float radianAngle = -(float)((2d * Math.PI / 360d) * angle);

            Vector2 rectLocation = new Vector2(location.X, location.Y);

            int VertexCount = 4;
            // border rect
            SharpDX.Vector2[] vertCoordBorders = new SharpDX.Vector2[VertexCount];

            {
                // Corners are relative to the anchor point, in order top-left, top-right,
                // bottom-right, bottom-left; with anchor (0.5, 0.5) and size 100x40 they run from
                // (-50,-20) to (50,20).
                vertCoordBorders[0].X = -anchor.X * dx;
                vertCoordBorders[0].Y = -anchor.Y * dy;
                vertCoordBorders[1].X = (1.0f - anchor.X) * dx;
                vertCoordBorders[1].Y = -anchor.Y * dy;
                vertCoordBorders[2].X = (1.0f - anchor.X) * dx;
                vertCoordBorders[2].Y = (1.0f - anchor.Y) * dy;
                vertCoordBorders[3].X = -anchor.X * dx;
                vertCoordBorders[3].Y = (1.0f - anchor.Y) * dy;
            }

            // Inner or outer border, if any.
            SharpDX.Vector2[] vertCoordOuterBorder = null;
            SharpDX.Vector2[] vertCoordInnerBorder = null;

            // The inset or outset is applied before rotation, so borderW stays perpendicular to
            // each edge whatever the angle; for anchor (0,0), size 100x40 and an inner borderW of
            // 5 the inner corners are (5,5), (95,5), (95,35) and (5,35).
            if ((borderStyle == BorderType.Inner) && (borderW > 0))
            {
                vertCoordInnerBorder = new SharpDX.Vector2[VertexCount];
                vertCoordInnerBorder[0].X = vertCoordBorders[0].X + borderW;
                vertCoordInnerBorder[0].Y = vertCoordBorders[0].Y + borderW;
                vertCoordInnerBorder[1].X = vertCoordBorders[1].X - borderW;
                vertCoordInnerBorder[1].Y = vertCoordBorders[1].Y + borderW;
                vertCoordInnerBorder[2].X = vertCoordBorders[2].X - borderW;
                vertCoordInnerBorder[2].Y = vertCoordBorders[2].Y - borderW;
                vertCoordInnerBorder[3].X = vertCoordBorders[3].X + borderW;
                vertCoordInnerBorder[3].Y = vertCoordBorders[3].Y - borderW;
            }
            else if ((borderStyle == BorderType.Outer) && (borderW > 0))
            {
                vertCoordOuterBorder = new SharpDX.Vector2[VertexCount];
                vertCoordOuterBorder[0].X = vertCoordBorders[0].X - borderW;
                vertCoordOuterBorder[0].Y = vertCoordBorders[0].Y - borderW;
                vertCoordOuterBorder[1].X = vertCoordBorders[1].X + borderW;
                vertCoordOuterBorder[1].Y = vertCoordBorders[1].Y - borderW;
                vertCoordOuterBorder[2].X = vertCoordBorders[2].X + borderW;
                vertCoordOuterBorder[2].Y = vertCoordBorders[2].Y + borderW;
                vertCoordOuterBorder[3].X = vertCoordBorders[3].X - borderW;
                vertCoordOuterBorder[3].Y = vertCoordBorders[3].Y + borderW;
            }

            // Rotate first, then translate, so the rectangle turns about the anchor point, which
            // ends up exactly at location.
            Matrix transformMatrix = Matrix.RotationZ(radianAngle) * Matrix.Translation(rectLocation.X, rectLocation.Y, 0);

            Vector2.TransformCoordinate(vertCoordBorders, ref transformMatrix, vertCoordBorders);
            if (vertCoordOuterBorder != null)
                Vector2.TransformCoordinate(vertCoordOuterBorder, ref transformMatrix, vertCoordOuterBorder);
            if (vertCoordInnerBorder != null)
                Vector2.TransformCoordinate(vertCoordInnerBorder, ref transformMatrix, vertCoordInnerBorder);

            // The fill always takes 2 triangles; a border ring adds 8 more, so the array holds 6
            // or 30 vertices.
            int triangleCount = 2;
            if (vertCoordOuterBorder != null) triangleCount += 8;
            if (vertCoordInnerBorder != null) triangleCount += 8;

            int lineCount = triangleCount * 3;
            FastColored2DVertexDirectX[] vertices = new FastColored2DVertexDirectX[lineCount];

            int colorMain1 = colorStart.ToArgb();
            int colorMain2 = colorStop.ToArgb();
            // With no fill direction both fill colors equal the start color, which gives a solid
            // fill.
            if (fillDirection == Direction.None)
                colorMain2 = colorMain1;
            // rect1 colors belong to the left corners (0 and 3) and rect2 colors to the right
            // corners (1 and 2); Col1 is the top edge and Col2 the bottom edge. The defaults give
            // a top-to-bottom gradient, which any direction not handled below keeps.
            int rect1Col1 = colorMain1;
            int rect1Col2 = colorMain2;
            int rect2Col1 = colorMain1;
            int rect2Col2 = colorMain2;

            // Down and Vertical: start color on the top corners and stop color on the bottom
            // corners.
            if (fillDirection == Direction.Down || fillDirection == Direction.Vertical)
            {
                rect1Col1 = colorMain1;
                rect1Col2 = colorMain2;
                rect2Col1 = colorMain1;
                rect2Col2 = colorMain2;
            }
            else if (fillDirection == Direction.Up)
            {
                rect1Col1 = colorMain2;
                rect1Col2 = colorMain1;
                rect2Col1 = colorMain2;
                rect2Col2 = colorMain1;
            }
            else if (fillDirection == Direction.Right || fillDirection == Direction.Horizontal)
            {
                rect1Col1 = colorMain1;
                rect1Col2 = colorMain1;
                rect2Col1 = colorMain2;
                rect2Col2 = colorMain2;
            }
            else if (fillDirection == Direction.Left)
            {
                rect1Col1 = colorMain2;
                rect1Col2 = colorMain2;
                rect2Col1 = colorMain1;
                rect2Col2 = colorMain1;
            }

            int v = 0;

            SharpDX.Vector2[] drawBorder = null;
            SharpDX.Vector2[] drawRect = null;
            // For an inner border the fill is the inset quad and the ring runs from it out to the
            // rectangle edge. For an outer border the fill is the full rectangle and the ring runs
            // from its edge to the enlarged corners.
            if (borderStyle == BorderType.Inner && borderW > 0)
            {
                drawBorder = vertCoordInnerBorder;
                drawRect = vertCoordBorders;
            }
            else if (borderStyle == BorderType.Outer)
            {
                drawBorder = vertCoordBorders;
                drawRect = vertCoordOuterBorder;
            }
            else
            {
                drawBorder = vertCoordBorders;
            }

            // The returned bounds are the min and max over the four corners of the filled quad
            // after rotation; the border ring is not included. A 100x40 rect rotated 90 degrees
            // about its centre gives a 40x100 box.
            float minDrawBorderX = float.MaxValue;
            float maxDrawBorderX = float.MinValue;
            float minDrawBorderY = float.MaxValue;
            float maxDrawBorderY = float.MinValue;
            for (int i = 0; i < 4; i++)
            {
                if (drawBorder[i].X < minDrawBorderX)
                    minDrawBorderX = drawBorder[i].X;
                if (drawBorder[i].X > maxDrawBorderX)
                    maxDrawBorderX = drawBorder[i].X;
                if (drawBorder[i].Y < minDrawBorderY)
                    minDrawBorderY = drawBorder[i].Y;
                if (drawBorder[i].Y > maxDrawBorderY)
                    maxDrawBorderY = drawBorder[i].Y;
            }
            renderedBorderRectangle = new RectangleRD(minDrawBorderX, minDrawBorderY, maxDrawBorderX - minDrawBorderX, maxDrawBorderY - minDrawBorderY);

            // main rect triangle 1
            vertices[v].Color = rect1Col1; vertices[v].X = drawBorder[0].X; vertices[v++].Y = drawBorder[0].Y;
            // Corners 0, 1 and 2 form the first fill triangle, and 2, 3 and 0 the second, so the
            // quad is covered along the 0-2 diagonal.
            vertices[v].Color = rect2Col1; vertices[v].X = drawBorder[1].X; vertices[v++].Y = drawBorder[1].Y;
            vertices[v].Color = rect2Col2; vertices[v].X = drawBorder[2].X; vertices[v++].Y = drawBorder[2].Y;
            // main rect triangle 2
            vertices[v].Color = rect2Col2; vertices[v].X = drawBorder[2].X; vertices[v++].Y = drawBorder[2].Y;
            vertices[v].Color = rect1Col2; vertices[v].X = drawBorder[3].X; vertices[v++].Y = drawBorder[3].Y;
            vertices[v].Color = rect1Col1; vertices[v].X = drawBorder[0].X; vertices[v++].Y = drawBorder[0].Y;

            // Same ring layout as in DrawRotatedBorder: four trapezoids of two triangles each,
            // written after the fill so they take vertices 6..29.
            if (drawRect != null)
            {
                int colorBorder1 = colorBorderStart.ToArgb();
                int colorBorder2 = colorBorderStop.ToArgb();

                vertices[v].Color = colorBorder1; vertices[v].X = drawRect[0].X; vertices[v++].Y = drawRect[0].Y;
                vertices[v].Color = colorBorder2; vertices[v].X = drawBorder[1].X; vertices[v++].Y = drawBorder[1].Y;
                vertices[v].Color = colorBorder2; vertices[v].X = drawBorder[0].X; vertices[v++].Y = drawBorder[0].Y;

                vertices[v].Color = colorBorder1; vertices[v].X = drawRect[0].X; vertices[v++].Y = drawRect[0].Y;
                vertices[v].Color = colorBorder1; vertices[v].X = drawRect[1].X; vertices[v++].Y = drawRect[1].Y;
                vertices[v].Color = colorBorder2; vertices[v].X = drawBorder[1].X; vertices[v++].Y = drawBorder[1].Y;

                vertices[v].Color = colorBorder1; vertices[v].X = drawBorder[1].X; vertices[v++].Y = drawBorder[1].Y;
                vertices[v].Color = colorBorder2; vertices[v].X = drawRect[1].X; vertices[v++].Y = drawRect[1].Y;
                vertices[v].Color = colorBorder1; vertices[v].X = drawBorder[2].X; vertices[v++].Y = drawBorder[2].Y;

                vertices[v].Color = colorBorder2; vertices[v].X = drawRect[1].X; vertices[v++].Y = drawRect[1].Y;
                vertices[v].Color = colorBorder2; vertices[v].X = drawRect[2].X; vertices[v++].Y = drawRect[2].Y;
                vertices[v].Color = colorBorder1; vertices[v].X = drawBorder[2].X; vertices[v++].Y = drawBorder[2].Y;

                vertices[v].Color = colorBorder2; vertices[v].X = drawRect[2].X; vertices[v++].Y = drawRect[2].Y;
                vertices[v].Color = colorBorder1; vertices[v].X = drawBorder[3].X; vertices[v++].Y = drawBorder[3].Y;
                vertices[v].Color = colorBorder1; vertices[v].X = drawBorder[2].X; vertices[v++].Y = drawBorder[2].Y;

                vertices[v].Color = colorBorder2; vertices[v].X = drawRect[2].X; vertices[v++].Y = drawRect[2].Y;
                vertices[v].Color = colorBorder2; vertices[v].X = drawRect[3].X; vertices[v++].Y = drawRect[3].Y;
                vertices[v].Color = colorBorder1; vertices[v].X = drawBorder[3].X; vertices[v++].Y = drawBorder[3].Y;

                vertices[v].Color = colorBorder1; vertices[v].X = drawRect[0].X; vertices[v++].Y = drawRect[0].Y;
                vertices[v].Color = colorBorder2; vertices[v].X = drawBorder[0].X; vertices[v++].Y = drawBorder[0].Y;
                vertices[v].Color = colorBorder1; vertices[v].X = drawRect[3].X; vertices[v++].Y = drawRect[3].Y;

                vertices[v].Color = colorBorder2; vertices[v].X = drawBorder[0].X; vertices[v++].Y = drawBorder[0].Y;
                vertices[v].Color = colorBorder2; vertices[v].X = drawBorder[3].X; vertices[v++].Y = drawBorder[3].Y;
                vertices[v].Color = colorBorder1; vertices[v].X = drawRect[3].X; vertices[v++].Y = drawRect[3].Y;
            }

            // The state is saved so the forced antialias below can be undone after the draw.
            bool antiAliasEnabled = (m_AntiAliasState == RenderingEngineBase.AntialiasState.Enabled);

            // Antialiasing is forced on only for angles that are not a multiple of 90, so
            // right-angle rotations keep the caller's setting.
            if (angle % 90 != 0)
                EnableAntiAlias(true);

            if (m_bFastVerticesSupported)
                this.SlicingDrawUserPrimitives<FastColored2DVertexDirectX>(PrimitiveType.TriangleList, vertices, true);
            else
                this.SlicingDrawUserPrimitives<Colored2DVertexDirectX>(PrimitiveType.TriangleList, ConvertFastVerticesToVertices(vertices), true);

            if (angle % 90 != 0)
                EnableAntiAlias(antiAliasEnabled);

            return renderedBorderRectangle;
        }

        /// <summary> Combines on SlicingDrawUserPrimitives, whole DrawUserPrimitives code in one </summary>
        private void SlicingDrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertices, bool useVerticeTypeToUpdateVertexDeclaration = true) where T : struct
        {
            // Sets the vertex declaration that matches T and issues DrawUserPrimitives, splitting
            // lists that hold more than m_iMaxVertexBufferPrimitiveCount vertices into several
            // calls. The cap is compared against vertex counts, not primitive counts. Null or
            // empty arrays, or a cap of zero, draw nothing.
            if (vertices == null || vertices.Length == 0 || m_iMaxVertexBufferPrimitiveCount == 0)
                return;

            // The declaration is chosen by testing the boxed first element against each known
            // vertex struct, so all vertices are assumed to share that one type.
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
                else // vertices[0] is FastColored2DVertexDirectX
                {
                    if (!m_bFastVerticesSupported)
                    {
                        EmitEngineMessage(MessageSeverity.Warning, EngineMessageType.FastVertexFormatIsNotSupported, SharedExtensions.ToString<EngineMessageType>(EngineMessageType.FastVertexFormatIsNotSupported),
                            "Can't draw with vertices", this, this, DateTime.Now);
                        return;
                    }
                    m_dxDevice.VertexDeclaration = m_vdFastColored2DVertex;
                }
            }

            #region TriangleList

            // A triangle list uses three vertices per primitive.
            if (primitiveType == PrimitiveType.TriangleList)
            {
                int vertCount = vertices.Length;
                int vertInPrim = 3;
                // Arrays within the cap go out in one call; larger ones are drawn in chunks that
                // start at vertex offset alreadyDrawn.
                if (vertCount > m_iMaxVertexBufferPrimitiveCount)
                {
                    int alreadyDrawn = 0;
                    int remainingToDraw = 0;
                    while (alreadyDrawn < vertCount)
                    {
                        // limit to max
                        remainingToDraw = vertCount - alreadyDrawn;
                        // Each chunk is first capped to the vertex limit.
                        if (remainingToDraw > m_iMaxVertexBufferPrimitiveCount)
                            remainingToDraw = m_iMaxVertexBufferPrimitiveCount;

                        // TriangleList is total amount of vertices divided with 3. Remaining must be
                        // cut, if there is remainder after division with 3.
                        remainingToDraw -= remainingToDraw % vertInPrim;
                        // Trimming the chunk to a multiple of three keeps triangles whole across
                        // chunks. With a cap of 1000 and 2400 vertices the chunks are 999, 999 and
                        // 402 vertices, that is 333, 333 and 134 triangles.
                        m_dxDevice.DrawUserPrimitives<T>(primitiveType, alreadyDrawn, remainingToDraw / vertInPrim, vertices); // We already know there is remainder, so division always work.
                        alreadyDrawn += remainingToDraw;
                    }
                }
                else
                    m_dxDevice.DrawUserPrimitives<T>(primitiveType, vertCount / vertInPrim, vertices); // we don't need to divide primitives, if there is not too many vertices.
            }

            #endregion TriangleList

            #region TriangleStrip

            else if (primitiveType == PrimitiveType.TriangleStrip)
            {
                // A strip of n vertices forms n - 2 triangles and is drawn in one call with no
                // chunking, so a 4-vertex strip gives 2 triangles.
                int primitiveCount = vertices.Length - 2;
                m_dxDevice.DrawUserPrimitives<T>(primitiveType, primitiveCount, vertices);
            }

            #endregion TriangleStrip

            #region TriangleFan

            else if (primitiveType == PrimitiveType.TriangleFan)
            {
                // Not supported. Shouldn't be used in Draw2D.
                return;
            }

            #endregion TriangleFan

            #region LineList

            else if (primitiveType == PrimitiveType.LineList)
            {
                // A line list uses two vertices per segment and is chunked like the triangle list,
                // with chunks trimmed to an even count.
                int vertCount = vertices.Length;
                int vertInPrim = 2;
                if (vertCount > m_iMaxVertexBufferPrimitiveCount)
                {
                    int alreadyDrawn = 0;
                    int remainingToDraw = 0;
                    while (alreadyDrawn < vertCount)
                    {
                        // limit to max
                        remainingToDraw = vertCount - alreadyDrawn;
                        if (remainingToDraw > m_iMaxVertexBufferPrimitiveCount)
                            remainingToDraw = m_iMaxVertexBufferPrimitiveCount;

                        // Each line has two vertices.
                        remainingToDraw -= remainingToDraw % vertInPrim;
                        // With a cap of 1000 and 2500 vertices this draws 500, 500 and 250
                        // segments, starting at vertices 0, 1000 and 2000.
                        m_dxDevice.DrawUserPrimitives<T>(primitiveType, alreadyDrawn, remainingToDraw / vertInPrim, vertices); // We already know there is remainder, so division always work.
                        alreadyDrawn += remainingToDraw;
                    }
                }
                else
                    m_dxDevice.DrawUserPrimitives<T>(primitiveType, vertCount / vertInPrim, vertices); // we don't need to divide primitives, if there is not too many vertices.
            }

            #endregion LineList

            #region LineStrip

            else if (primitiveType == PrimitiveType.LineStrip)
            {
                // A strip of n vertices has n - 1 segments; large strips are split so that each
                // chunk starts on the last vertex of the one before, and the line stays connected.
                int vertCount = vertices.Length;
                if (vertCount > m_iMaxVertexBufferPrimitiveCount)
                {
                    int alreadyDrawn = 0;
                    int remainingToDraw = 0;
                    while (alreadyDrawn < vertCount)
                    {
                        remainingToDraw = vertCount - alreadyDrawn;
                        if (remainingToDraw > m_iMaxVertexBufferPrimitiveCount)
                        {
                            remainingToDraw = m_iMaxVertexBufferPrimitiveCount;
                            // Stepping forward by only remainingToDraw - 1 makes consecutive
                            // chunks share a vertex. With a cap of 1000 and 2500 vertices the
                            // chunks start at 0, 999 and 1998 and draw 999, 999 and 501 segments,
                            // 2499 in all.
                            m_dxDevice.DrawUserPrimitives<T>(primitiveType, alreadyDrawn, remainingToDraw - 1, vertices);
                            alreadyDrawn += remainingToDraw - 1;
                        }
                        else
                        {
                            // The last chunk draws its remaining segments and moves alreadyDrawn
                            // past the end, which ends the loop.
                            m_dxDevice.DrawUserPrimitives<T>(primitiveType, alreadyDrawn, remainingToDraw - 1, vertices);
                            alreadyDrawn += remainingToDraw;
                        }
                    }
                }
                else
                    m_dxDevice.DrawUserPrimitives<T>(primitiveType, vertCount - 1, vertices);
            }

            #endregion LineStrip

            #region PointList

            else if (primitiveType == PrimitiveType.PointList)
            {
                // Each point is one primitive, so chunks are simply capped at the limit with no
                // trimming.
                int vertCount = vertices.Length;
                if (vertCount > m_iMaxVertexBufferPrimitiveCount)
                {
                    int alreadyDrawn = 0;
                    int remainingToDraw = 0;
                    while (alreadyDrawn < vertCount)
                    {
                        remainingToDraw = vertCount - alreadyDrawn;
                        if (remainingToDraw > m_iMaxVertexBufferPrimitiveCount)
                            remainingToDraw = m_iMaxVertexBufferPrimitiveCount;

                        m_dxDevice.DrawUserPrimitives<T>(primitiveType, alreadyDrawn, remainingToDraw, vertices);
                        alreadyDrawn += remainingToDraw;
                    }
                }
                else
                    m_dxDevice.DrawUserPrimitives<T>(primitiveType, vertCount, vertices); // we don't need to divide primitives, if there is not too many vertices.
            }

            #endregion PointList
        }

        /// <summary>
        /// Draws the points as one connected line strip, one vertex per point, all in the given
        /// ARGB color.
        /// </summary>
        public override void DrawPolyLine(PointFloat[] polyLinePoints, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int color, LineJointMitering jointMitering)
        {
            if (m_dxDevice == null)
                return;

            // Each point is copied into a fast vertex; when the device cannot use that format the
            // array is converted as a whole before drawing.
            FastColored2DVertexDirectX[] lineVertices = new FastColored2DVertexDirectX[polyLinePoints.Length];
            int vertCount = polyLinePoints.Length;
            for (int i = 0; i < vertCount; i++)
            {
                lineVertices[i].X = polyLinePoints[i].X;
                lineVertices[i].Y = polyLinePoints[i].Y;
                lineVertices[i].Color = color;
            }

            // The slicer splits long strips so that consecutive chunks share their joining vertex.
            if (m_bFastVerticesSupported)
                SlicingDrawUserPrimitives(PrimitiveType.LineStrip, lineVertices, true);
            else
                SlicingDrawUserPrimitives(PrimitiveType.LineStrip, ConvertFastVerticesToVertices(lineVertices), true);
        }

        /// <summary>
        /// Reports whether draw data holds more vertices than a single draw call may take. Only
        /// DirectX draw data is checked, and any other kind reports false.
        /// </summary>
        public override bool IsDrawDataTooBigForVertexBuffer(DrawData dd)
        {
            DrawDataDirectX dxdd = dd as DrawDataDirectX;
            if (dxdd == null)
                return false;

            // Only the array for the vertex format in use is compared with the cap; a null array
            // counts as not too big.
            if (m_bFastVerticesSupported)
            {
                if (dxdd.FastPrimitiveVertices != null &&
                    dxdd.FastPrimitiveVertices.Length > m_iMaxVertexBufferPrimitiveCount)
                    return true;
            }
            else
            {
                if (dxdd.PrimitiveVertices != null &&
                    dxdd.PrimitiveVertices.Length > m_iMaxVertexBufferPrimitiveCount)
                    return true;
            }

            return false;
        }
    }
}
