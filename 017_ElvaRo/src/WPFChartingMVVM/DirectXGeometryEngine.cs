/*
 * Builds Direct3D 9 vertex arrays for chart decorations and hands them to DrawPrimitives. The
 * decorations are checkbox frames with a tick or cross, plain quads, rotated rectangles with a
 * bordered ring or a gradient fill, and line strips. Each Render method returns without drawing
 * while mtqfk is null, writes screen coordinates into XYZColor vertices, and then draws those
 * vertices directly when mtqcv is true or converts them with ConvertXYZColorToXYZ when it is
 * false. DrawPrimitives sets the vertex declaration from the first vertex's type and splits long
 * arrays into batches of at most mtqfc vertices. CheckBufferData tests a geometry against that
 * same mtqfc limit.
 */
using ElvaRo;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX.Direct3D9;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows;
using SDXVector2 = SharpDX.Vector2;
using SDXVector3 = SharpDX.Vector3;
using SDXVector4 = SharpDX.Vector4;

namespace WPFChartingMVVM
{
    /// <summary>
    /// DirectX9 Rendering engine for LightningChart.
    /// </summary>
    [DescriptionAttribute("DirectX9 Rendering engine for LightningChart.")]
    internal partial class DirectXGeometryEngine : RenderingEngineBase
    {
        #region Public

        /// <summary>
        /// Implementation of RenderCheckmark function.
        /// </summary>
        /// <param name="xPos">The X-coordinate of the checkbox.</param>
        /// <param name="yPos">The Y-coordinate of the checkbox.</param>
        /// <param name="width">Width and height of the checkbox.</param>
        /// <param name="height">Thickness of the checkbox frame.</param>
        /// <param name="isChecked">Is checkbox checked?</param>
        /// <param name="backgroundColor">Background color.</param>
        /// <param name="borderColor">Border color.</param>
        /// <param name="checkmarkStyle">CheckmarkStyle.</param>
        public override void RenderCheckmark(int xPos, int yPos, int width, int height, bool isChecked, ColorRD backgroundColor, ColorRD borderColor, CheckmarkStyle checkmarkStyle)
        {
            // Without mtqfk nothing can be drawn, so the call is silently ignored.
            if (mtqfk == null)
                return;

            // The first 24 vertices (eight triangles) form the square frame, and the extra 12
            // (four triangles) form the mark, which is only added when the box is checked.
            // Unchecked boxes therefore send 24 vertices and checked ones send 36.
            int checkMarkVertexCount = 24;
            int borderVertexCount = 12;
            int vertexTotalCount = checkMarkVertexCount;
            if (isChecked)
                vertexTotalCount += borderVertexCount;
            // width is the side of the square box and height is the frame thickness. With width 16
            // and height 2, the top band spans y..y+2, the bottom band y+14..y+16, the left band
            // x..x+2 and the right band x+14..x+16. The side bands run between y+2 and y+14 so
            // they do not overlap the top and bottom bands.
            float x = (float)xPos;
            float y = (float)yPos;
            float w = (float)width;
            float h = (float)height;
            // i is the running write position and advances with every vertex set below. By the end
            // of the frame it is 24, which is where the mark's vertices begin.
            XYZColor[] vertices = new XYZColor[vertexTotalCount];
            int i = 0;

            // The frame is colored with backgroundColor and the mark with borderColor. Colors are
            // filled first, per range, because the coordinate writes below only touch X and Y.
            int backColorVal = backgroundColor.ToInt();
            int borderColorVal = borderColor.ToInt();
            for (int j = 0; j < checkMarkVertexCount; j++)
            {
                vertices[i + j].Color = backColorVal;
            }
            // Frame: top edge
            vertices[i].X = x; vertices[i++].Y = y;
            vertices[i].X = x + w; vertices[i++].Y = y + h;
            vertices[i].X = x; vertices[i++].Y = y + h;

            // Second triangle of the top band, which completes the w by h rectangle together with
            // the first triangle.
            vertices[i].X = x + w; vertices[i++].Y = y;
            vertices[i].X = x + w; vertices[i++].Y = y + h;
            vertices[i].X = x; vertices[i++].Y = y;

            // Bottom edge
            vertices[i].X = x; vertices[i++].Y = y + w - h;
            vertices[i].X = x + w; vertices[i++].Y = y + w;
            vertices[i].X = x; vertices[i++].Y = y + w;
            // As with the top band, two triangles cover the rectangle from y+w-h to y+w. The
            // bottom band is positioned with w, not with any vertical size, so the box is always
            // square.
            vertices[i].X = x + w; vertices[i++].Y = y + w - h;
            vertices[i].X = x + w; vertices[i++].Y = y + w;
            vertices[i].X = x; vertices[i++].Y = y + w - h;

            // Left edge
            vertices[i].X = x; vertices[i++].Y = y + h;
            vertices[i].X = x + h; vertices[i++].Y = y + h;
            vertices[i].X = x; vertices[i++].Y = y + w - h;
            vertices[i].X = x + h; vertices[i++].Y = y + h;
            vertices[i].X = x + h; vertices[i++].Y = y + w - h;
            vertices[i].X = x; vertices[i++].Y = y + w - h;

            // Right edge
            vertices[i].X = x + w - h; vertices[i++].Y = y + h;
            vertices[i].X = x + w; vertices[i++].Y = y + h;
            vertices[i].X = x + w - h; vertices[i++].Y = y + w - h;
            vertices[i].X = x + w; vertices[i++].Y = y + h;
            vertices[i].X = x + w; vertices[i++].Y = y + w - h;
            vertices[i].X = x + w - h; vertices[i++].Y = y + w - h;

            // At this point i is 24, so the mark's 12 vertices fill the rest of the array. If
            // checkmarkStyle matches none of the three styles, those 12 slots keep only their
            // color and zero coordinates.
            if (isChecked)
            {
                // Coloring all 12 slots up front lets each style branch below set coordinates
                // only.
                for (int j = 0; j < borderVertexCount; j++)
                {
                    vertices[i + j].Color = borderColorVal;
                }
                // Every mark coordinate is a fraction of w, including Y, so the mark scales with
                // the box side. With w = 20 and x = y = 0, the first Thin triangle is (3,7),
                // (9,13), (9,17).
                if (checkmarkStyle == CheckmarkStyle.Thin)
                {
                    // Then the check                
                    // Lower left --> Middle, Lower left --> Mid height
                    vertices[i].X = x + w * 0.15f; vertices[i++].Y = y + w * 0.35f;
                    vertices[i].X = x + w * 0.45f; vertices[i++].Y = y + w * 0.65f;
                    vertices[i].X = x + w * 0.45f; vertices[i++].Y = y + w * 0.85f;

                    vertices[i].X = x + w * 0.15f; vertices[i++].Y = y + w * 0.35f;
                    vertices[i].X = x + w * 0.45f; vertices[i++].Y = y + w * 0.85f;
                    vertices[i].X = x + w * 0.15f; vertices[i++].Y = y + w * 0.55f;


                    // Middle -> center top
                    vertices[i].X = x + w * 0.45f; vertices[i++].Y = y + w * 0.65f;
                    vertices[i].X = x + w * 0.85f; vertices[i++].Y = y + w * 0.2f;
                    vertices[i].X = x + w * 0.45f; vertices[i++].Y = y + w * 0.85f;

                    vertices[i].X = x + w * 0.45f; vertices[i++].Y = y + w * 0.85f;
                    vertices[i].X = x + w * 0.85f; vertices[i++].Y = y + w * 0.2f;
                    vertices[i].X = x + w * 0.85f; vertices[i++].Y = y + w * 0.4f;
                }
                else if (checkmarkStyle == CheckmarkStyle.Thick)
                {
                    // Then the check                
                    // Lower left --> Middle, Lower left --> Mid height
                    vertices[i].X = x + w * 0.15f; vertices[i++].Y = y + w * 0.25f;
                    vertices[i].X = x + w * 0.45f; vertices[i++].Y = y + w * 0.55f;
                    vertices[i].X = x + w * 0.45f; vertices[i++].Y = y + w * 0.85f;

                    vertices[i].X = x + w * 0.15f; vertices[i++].Y = y + w * 0.25f;
                    vertices[i].X = x + w * 0.45f; vertices[i++].Y = y + w * 0.85f;
                    vertices[i].X = x + w * 0.15f; vertices[i++].Y = y + w * 0.55f;


                    // Middle -> center top
                    vertices[i].X = x + w * 0.45f; vertices[i++].Y = y + w * 0.55f;
                    // Thick differs from Thin only in the Y fractions of the upper points. Those
                    // are raised by 0.1w, which widens both bars of the tick.
                    vertices[i].X = x + w * 0.85f; vertices[i++].Y = y + w * 0.1f;
                    vertices[i].X = x + w * 0.45f; vertices[i++].Y = y + w * 0.85f;

                    vertices[i].X = x + w * 0.45f; vertices[i++].Y = y + w * 0.85f;
                    vertices[i].X = x + w * 0.85f; vertices[i++].Y = y + w * 0.1f;
                    vertices[i].X = x + w * 0.85f; vertices[i++].Y = y + w * 0.4f;
                }
                else if (checkmarkStyle == CheckmarkStyle.XMark)
                {
                    // Two Bars making up X
                    vertices[i].X = x + w * 0.093f; vertices[i++].Y = y + w * 0.207f;
                    // The two bars are quads along the diagonals, each built from two triangles.
                    // Both are symmetric about the box center at 0.5w.
                    vertices[i].X = x + w * 0.207f; vertices[i++].Y = y + w * 0.093f;
                    vertices[i].X = x + w * 0.907f; vertices[i++].Y = y + w * 0.793f;

                    vertices[i].X = x + w * 0.093f; vertices[i++].Y = y + w * 0.207f;
                    vertices[i].X = x + w * 0.907f; vertices[i++].Y = y + w * 0.793f;
                    vertices[i].X = x + w * 0.793f; vertices[i++].Y = y + w * 0.907f;

                    vertices[i].X = x + w * 0.207f; vertices[i++].Y = y + w * 0.907f;
                    vertices[i].X = x + w * 0.093f; vertices[i++].Y = y + w * 0.793f;
                    vertices[i].X = x + w * 0.793f; vertices[i++].Y = y + w * 0.093f;

                    vertices[i].X = x + w * 0.207f; vertices[i++].Y = y + w * 0.907f;
                    vertices[i].X = x + w * 0.793f; vertices[i++].Y = y + w * 0.093f;
                    vertices[i].X = x + w * 0.907f; vertices[i++].Y = y + w * 0.207f;
                }
            }
            // XYZColor keeps per-vertex colors. The XYZ path drops them through
            // ConvertXYZColorToXYZ, so the colors set above only reach the device when mtqcv is
            // true.
            if (mtqcv)
                this.DrawPrimitives<XYZColor>(PrimitiveType.TriangleList, vertices);
            else
                this.DrawPrimitives<XYZ>(PrimitiveType.TriangleList, ConvertXYZColorToXYZ(vertices));
        }
        /// <summary>
        /// Implementation of RenderColorPropertyGridRectangle method.
        /// </summary>
        /// <param name="rectangle">Rectangle needed for rendering.</param>
        /// <param name="color">Color for the rectangle.</param>
        public override void RenderColorPropertyGridRectangle(RectangleRD rectangle, ColorRD color)
        {
            // Draws nothing while mtqfk is null.
            if (mtqfk == null)
                return;
            // The rectangle is copied before its X, Y, Right and Bottom are read for the corners.
            RectangleRD rectF = new RectangleRD(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
            var theColor = color.ToInt();
            XYZColor[] quad = new XYZColor[4];
            // The corners are stored in zigzag order TL, TR, BL, BR (indices 0, 1, 2, 3), which a
            // triangle strip needs. Four strip vertices give 4 - 2 = 2 triangles, (0,1,2) and
            // (1,2,3), covering the whole rectangle.
            quad[0] = new XYZColor(rectF.X, rectF.Y, theColor);
            quad[2] = new XYZColor(rectF.X, rectF.Bottom, theColor);
            quad[1] = new XYZColor(rectF.Right, rectF.Y, theColor);
            quad[3] = new XYZColor(rectF.Right, rectF.Bottom, theColor);

            // Drawn as a TriangleStrip, so DrawPrimitives draws it in one call without batching.
            if (mtqcv)
                this.DrawPrimitives<XYZColor>(PrimitiveType.TriangleStrip, quad);
            else
                this.DrawPrimitives<XYZ>(PrimitiveType.TriangleStrip, ConvertXYZColorToXYZ(quad));
        }
        /// <summary>
        /// Implementation of RenderColoredRectangle method.
        /// </summary>
        /// <param name="rectangle">Rectangle needed for rendering.</param>
        /// <param name="rotationAngle">Rotation of the rectangle.</param>
        /// <param name="borderSize"></param>
        /// <param name="rotationCenter">Rotation center in percents.</param>
        /// <param name="borderStyle">Border style for rect.</param>
        /// <param name="backgroundColor">Background color.</param>
        /// <param name="borderColor">Border color.</param>
        public override RectangleRD RenderColoredRectangle(RectangleRD rectangle, PointFloat rotationCenter, double rotationAngle, BorderStyle borderStyle, float borderSize, ColorRD backgroundColor, ColorRD borderColor)
        {
            // boundingRectangle is not reassigned anywhere in this method, so every return path
            // gives RectangleRD.Empty.
            RectangleRD boundingRectangle = RectangleRD.Empty;
            if (mtqfk == null)
            {
                return boundingRectangle;
            }

            // Width and height are taken as floats because the corner math and the SharpDX vectors
            // work in float.
            float w = (float)rectangle.Width;
            float h = (float)rectangle.Height;

            // The rectangle's own midpoint is where the built corners are moved to, whatever
            // rotationCenter is.
            PointFloat center = new PointFloat((float)rectangle.X + (float)w / 2, (float)rectangle.Y + (float)h / 2);

            // All possible rotations are now in the same direction //
            float angleRads = -(float)((Math.PI / 180) * rotationAngle);

            // The translation below uses this point after the rotation, so the corners are first
            // built around the origin.
            SDXVector2 SDXCenter = new SDXVector2(center.X, center.Y);

            int vertexCount = 4;
            // The four corners go in order top-left, top-right, bottom-right, bottom-left,
            // relative to the origin that becomes the rotation pivot.
            SDXVector2[] vertices = new SDXVector2[vertexCount];

            // The center of the rotation can be at the center of the rectangle or in some corner
            if (rotationCenter.X != 0.5f || rotationCenter.Y != 0.5f || (rotationAngle % 90) != 0)
            {
                // In this case we do not have rectangle rotation around it's center
                vertices[0].X = -rotationCenter.X * w;
                // rotationCenter is a fraction of the size. With rotationCenter (0,0), w = 10 and
                // h = 4, the corners are (0,0), (10,0), (10,4), (0,4), so the pivot is the
                // top-left corner and that corner lands on the rectangle's midpoint after
                // translation.
                vertices[0].Y = -rotationCenter.Y * h;

                vertices[1].X = (1f - rotationCenter.X) * w;
                vertices[1].Y = -rotationCenter.Y * h;

                vertices[2].X = (1f - rotationCenter.X) * w;
                vertices[2].Y = (1f - rotationCenter.Y) * h;

                vertices[3].X = -rotationCenter.X * w;
                vertices[3].Y = (1f - rotationCenter.Y) * h;
            }
            else
            {
                // This branch is reached only for rotationCenter (0.5,0.5) at a multiple of 90
                // degrees. Its corners equal the other branch's result for (0.5,0.5): w = 10 and h
                // = 4 give (-5,-2), (5,-2), (5,2), (-5,2).
                vertices[0].X = -w / 2;
                vertices[0].Y = -h / 2;

                vertices[1].X = w / 2;
                vertices[1].Y = -h / 2;

                vertices[2].X = w / 2;
                vertices[2].Y = h / 2;

                vertices[3].X = -w / 2;
                vertices[3].Y = h / 2;
            }

            // Only one of these arrays is created, depending on borderStyle. Both stay null when
            // borderSize is not positive or the style is neither Inset nor Outset.
            SDXVector2[] borderRectVertices = null;
            SDXVector2[] backgroundRectVertices = null;

            // Inset builds a copy shrunk by borderSize on every side, still relative to the pivot.
            // With corner (-5,-2) and borderSize 1, the first corner becomes (-4,-1).
            if (borderStyle == BorderStyle.Inset && borderSize > 0)
            {
                backgroundRectVertices = new SDXVector2[vertexCount];
                backgroundRectVertices[0].X = vertices[0].X + borderSize;
                backgroundRectVertices[0].Y = vertices[0].Y + borderSize;

                backgroundRectVertices[1].X = vertices[1].X - borderSize;
                backgroundRectVertices[1].Y = vertices[1].Y + borderSize;

                backgroundRectVertices[2].X = vertices[2].X - borderSize;
                backgroundRectVertices[2].Y = vertices[2].Y - borderSize;

                backgroundRectVertices[3].X = vertices[3].X + borderSize;
                backgroundRectVertices[3].Y = vertices[3].Y - borderSize;
                // Total vertices 24
            }

            else if (borderStyle == BorderStyle.Outset && borderSize > 0)
            {
                // Outset builds a copy grown by borderSize on every side, so the ring lies outside
                // the rectangle.
                borderRectVertices = new SDXVector2[vertexCount];
                borderRectVertices[0].X = vertices[0].X - borderSize;
                borderRectVertices[0].Y = vertices[0].Y - borderSize;

                borderRectVertices[1].X = vertices[1].X + borderSize;
                borderRectVertices[1].Y = vertices[1].Y - borderSize;

                borderRectVertices[2].X = vertices[2].X + borderSize;
                borderRectVertices[2].Y = vertices[2].Y + borderSize;

                borderRectVertices[3].X = vertices[3].X - borderSize;
                borderRectVertices[3].Y = vertices[3].Y + borderSize;
                // Total vertices 24
            }
            // Set the final location (by moving the rotation center, which now is at mid point of rectangle)
            SharpDX.Matrix transMatrix = SharpDX.Matrix.RotationZ(angleRads) * SharpDX.Matrix.Translation(SDXCenter.X, SDXCenter.Y, 0);

            // All point sets use the same matrix, so the ring corners stay aligned with the
            // rectangle after rotation. Each array is transformed in place.
            SDXVector2.TransformCoordinate(vertices, ref transMatrix, vertices);
            if (borderRectVertices != null) SDXVector2.TransformCoordinate(borderRectVertices, ref transMatrix, borderRectVertices);
            if (backgroundRectVertices != null) SDXVector2.TransformCoordinate(backgroundRectVertices, ref transMatrix, backgroundRectVertices);

            // Only border triangles are counted, eight per ring (two per side). Nothing is
            // reserved for a fill, so without a ring the vertex array is empty.
            int trianglesPointCount = 0;
            if (borderRectVertices != null) trianglesPointCount += 8;
            if (backgroundRectVertices != null) trianglesPointCount += 8;

            // Eight triangles of three vertices give 24 entries. At most one ring exists, so the
            // array holds either 0 or 24 vertices.
            XYZColor[] trianglesPoints = new XYZColor[trianglesPointCount * 3];
            int i1 = 0;
            SDXVector2[] outerRect = null;
            SDXVector2[] innerRect = null;

            // Inset places the shrunk copy in outerRect and the rectangle itself in innerRect. The
            // ring is the band between the two.
            if (borderStyle == BorderStyle.Inset && borderSize > 0)
            {
                outerRect = backgroundRectVertices;
                innerRect = vertices;
            }
            else if (borderStyle == BorderStyle.Outset)
            {
                outerRect = vertices;
                innerRect = borderRectVertices;
            }
            else
            {
                // Neither Inset nor Outset leaves innerRect null, so the border block below is
                // skipped.
                outerRect = vertices;
            }

            // Draw these with borders
            if (innerRect != null)
            {
                // Each ring vertex takes one of these two colors, set per vertex inside the
                // triangles below.
                int backgroundRectColor = backgroundColor.ToInt();
                int borderRectColor = borderColor.ToInt();
                // Triangle 1                        
                trianglesPoints[i1].Color = backgroundRectColor; trianglesPoints[i1].X = innerRect[0].X; trianglesPoints[i1++].Y = innerRect[0].Y;
                // The eight triangles cover the band between innerRect and outerRect two per side,
                // starting with the side between corners 0 and 1.
                trianglesPoints[i1].Color = borderRectColor; trianglesPoints[i1].X = outerRect[1].X; trianglesPoints[i1++].Y = outerRect[1].Y;
                trianglesPoints[i1].Color = borderRectColor; trianglesPoints[i1].X = outerRect[0].X; trianglesPoints[i1++].Y = outerRect[0].Y;

                // Tiangle 2               
                trianglesPoints[i1].Color = backgroundRectColor; trianglesPoints[i1].X = innerRect[0].X; trianglesPoints[i1++].Y = innerRect[0].Y;
                trianglesPoints[i1].Color = backgroundRectColor; trianglesPoints[i1].X = innerRect[1].X; trianglesPoints[i1++].Y = innerRect[1].Y;
                trianglesPoints[i1].Color = borderRectColor; trianglesPoints[i1].X = outerRect[1].X; trianglesPoints[i1++].Y = outerRect[1].Y;

                // Triangle 3                
                trianglesPoints[i1].Color = backgroundRectColor; trianglesPoints[i1].X = outerRect[1].X; trianglesPoints[i1++].Y = outerRect[1].Y;
                trianglesPoints[i1].Color = borderRectColor; trianglesPoints[i1].X = innerRect[1].X; trianglesPoints[i1++].Y = innerRect[1].Y;
                trianglesPoints[i1].Color = backgroundRectColor; trianglesPoints[i1].X = outerRect[2].X; trianglesPoints[i1++].Y = outerRect[2].Y;

                // Triangle 4                
                trianglesPoints[i1].Color = borderRectColor; trianglesPoints[i1].X = innerRect[1].X; trianglesPoints[i1++].Y = innerRect[1].Y;
                trianglesPoints[i1].Color = borderRectColor; trianglesPoints[i1].X = innerRect[2].X; trianglesPoints[i1++].Y = innerRect[2].Y;
                trianglesPoints[i1].Color = backgroundRectColor; trianglesPoints[i1].X = outerRect[2].X; trianglesPoints[i1++].Y = outerRect[2].Y;

                // Triangle 5  
                trianglesPoints[i1].Color = borderRectColor; trianglesPoints[i1].X = innerRect[2].X; trianglesPoints[i1++].Y = innerRect[2].Y;
                trianglesPoints[i1].Color = backgroundRectColor; trianglesPoints[i1].X = outerRect[3].X; trianglesPoints[i1++].Y = outerRect[3].Y;
                trianglesPoints[i1].Color = backgroundRectColor; trianglesPoints[i1].X = outerRect[2].X; trianglesPoints[i1++].Y = outerRect[2].Y;

                // Triangle 6 
                trianglesPoints[i1].Color = borderRectColor; trianglesPoints[i1].X = innerRect[2].X; trianglesPoints[i1++].Y = innerRect[2].Y;
                trianglesPoints[i1].Color = borderRectColor; trianglesPoints[i1].X = innerRect[3].X; trianglesPoints[i1++].Y = innerRect[3].Y;
                trianglesPoints[i1].Color = backgroundRectColor; trianglesPoints[i1].X = outerRect[3].X; trianglesPoints[i1++].Y = outerRect[3].Y;

                // Triangle 7 
                trianglesPoints[i1].Color = backgroundRectColor; trianglesPoints[i1].X = innerRect[0].X; trianglesPoints[i1++].Y = innerRect[0].Y;
                trianglesPoints[i1].Color = borderRectColor; trianglesPoints[i1].X = outerRect[0].X; trianglesPoints[i1++].Y = outerRect[0].Y;
                trianglesPoints[i1].Color = backgroundRectColor; trianglesPoints[i1].X = innerRect[3].X; trianglesPoints[i1++].Y = innerRect[3].Y;

                // Triangle 8 
                trianglesPoints[i1].Color = borderRectColor; trianglesPoints[i1].X = outerRect[0].X; trianglesPoints[i1++].Y = outerRect[0].Y;
                trianglesPoints[i1].Color = borderRectColor; trianglesPoints[i1].X = outerRect[3].X; trianglesPoints[i1++].Y = outerRect[3].Y;
                trianglesPoints[i1].Color = backgroundRectColor; trianglesPoints[i1].X = innerRect[3].X; trianglesPoints[i1++].Y = innerRect[3].Y;
            }

            // With no ring, nothing is drawn and Empty is returned. This covers every style other
            // than Inset or Outset, and every borderSize that is not positive.
            if (trianglesPoints.Length == 0)
            {
                return boundingRectangle;
            }
            // This records whether antialiasing is at Default, so setAntialias can be given the
            // same value back after drawing.
            bool currentAntiAliasState = (m_AntiAliasState == RenderingEngineBase.AntiAliasingState.Default);
            // Angles that are not multiples of 90 give slanted edges, so antialiasing is forced on
            // only for them. 45 % 90 is 45 and switches it on, while 180 % 90 and -90 % 90 are
            // both zero and leave it alone.
            if (rotationAngle % 90 != 0)
            {
                setAntialias(true);
            }
            // All ring triangles go in one TriangleList call, which DrawPrimitives splits into
            // batches if the count exceeds mtqfc.
            if (mtqcv)
                this.DrawPrimitives<XYZColor>(PrimitiveType.TriangleList, trianglesPoints);
            else
                this.DrawPrimitives<XYZ>(PrimitiveType.TriangleList, ConvertXYZColorToXYZ(trianglesPoints));
            if (rotationAngle % 90 != 0)
            {
                // Restores antialiasing only when it was changed above, using the same angle test.
                setAntialias(currentAntiAliasState);
            }
            // Always RectangleRD.Empty, as no bounding box is computed in this method.
            return boundingRectangle;
        }

        /// <summary>
        /// Renders a rotated rectangle filled with a solid color or a two-color gradient, with an optional inset or outset border.
        /// </summary>
        /// <param name="rotationCenter">Rotation center relative to the rectangle size.</param>
        /// <param name="rotationPoint">Location of the rotation center on screen.</param>
        /// <param name="size">Size of the rectangle.</param>
        /// <param name="color">Fill start color.</param>
        /// <param name="gradientColor">Fill end color.</param>
        /// <param name="fillStyle">Gradient fill style.</param>
        /// <param name="rotationAngle">Rotation of the rectangle.</param>
        /// <param name="borderStyle">Border style for rect.</param>
        /// <param name="borderSize">Border size.</param>
        /// <param name="backgroundColor">Border background color.</param>
        /// <param name="borderColor">Border color.</param>
        /// <returns>Bounding rectangle of the rendered rectangle.</returns>
        public override RectangleRD RenderGradientRectangle(PointFloat rotationCenter, PointFloat rotationPoint, SizeFloat size, ColorRD color, ColorRD gradientColor, GradientFillStyle fillStyle, double rotationAngle, BorderStyle borderStyle, float borderSize, ColorRD backgroundColor, ColorRD borderColor)
        {
            // Returned unchanged when there is no mtqfk. Otherwise it is replaced by the
            // axis-aligned box computed further down.
            RectangleRD boundingRectangle = RectangleRD.Empty;
            if (mtqfk == null)
            {
                return boundingRectangle;
            }

            // Unlike RenderColoredRectangle, the size and the on-screen pivot come in separately,
            // so the shape is not placed at a rectangle's midpoint.
            float w = (float)size.Width;
            float h = (float)size.Height;

            float angleRads = -(float)((Math.PI / 180) * rotationAngle);

            // rotationPoint is where the pivot ends up on screen after the translation.
            SDXVector2 SDXCenter = new SDXVector2(rotationPoint.X, rotationPoint.Y);

            int vertexCount = 4;
            SDXVector2[] vertices = new SDXVector2[vertexCount];

            // Corners are always placed relative to rotationCenter here, with no centered
            // shortcut. With rotationCenter (0.5,1), w = 10 and h = 4, the corners are (-5,-4),
            // (5,-4), (5,0), (-5,0), so the bottom-middle sits on rotationPoint.
            vertices[0].X = -rotationCenter.X * w;
            vertices[0].Y = -rotationCenter.Y * h;

            vertices[1].X = (1f - rotationCenter.X) * w;
            vertices[1].Y = -rotationCenter.Y * h;

            vertices[2].X = (1f - rotationCenter.X) * w;
            vertices[2].Y = (1f - rotationCenter.Y) * h;

            vertices[3].X = -rotationCenter.X * w;
            vertices[3].Y = (1f - rotationCenter.Y) * h;

            SDXVector2[] borderRectVertices = null;
            SDXVector2[] backgroundRectVertices = null;

            // Same shrink as in RenderColoredRectangle. Each corner moves borderSize toward the
            // inside on both axes.
            if (borderStyle == BorderStyle.Inset && borderSize > 0)
            {
                backgroundRectVertices = new SDXVector2[vertexCount];
                backgroundRectVertices[0].X = vertices[0].X + borderSize;
                backgroundRectVertices[0].Y = vertices[0].Y + borderSize;

                backgroundRectVertices[1].X = vertices[1].X - borderSize;
                backgroundRectVertices[1].Y = vertices[1].Y + borderSize;

                backgroundRectVertices[2].X = vertices[2].X - borderSize;
                backgroundRectVertices[2].Y = vertices[2].Y - borderSize;

                backgroundRectVertices[3].X = vertices[3].X + borderSize;
                backgroundRectVertices[3].Y = vertices[3].Y - borderSize;
            }
            else if (borderStyle == BorderStyle.Outset && borderSize > 0)
            {
                // Same grow as in RenderColoredRectangle. Each corner moves borderSize outward on
                // both axes.
                borderRectVertices = new SDXVector2[vertexCount];
                borderRectVertices[0].X = vertices[0].X - borderSize;
                borderRectVertices[0].Y = vertices[0].Y - borderSize;

                borderRectVertices[1].X = vertices[1].X + borderSize;
                borderRectVertices[1].Y = vertices[1].Y - borderSize;

                borderRectVertices[2].X = vertices[2].X + borderSize;
                borderRectVertices[2].Y = vertices[2].Y + borderSize;

                borderRectVertices[3].X = vertices[3].X - borderSize;
                borderRectVertices[3].Y = vertices[3].Y + borderSize;
            }
            // Rotate around the rotation center and move it to its location
            SharpDX.Matrix transMatrix = SharpDX.Matrix.RotationZ(angleRads) * SharpDX.Matrix.Translation(SDXCenter.X, SDXCenter.Y, 0);

            // Rotation is applied before translation, so the shape turns about the pivot and then
            // moves to rotationPoint.
            SDXVector2.TransformCoordinate(vertices, ref transMatrix, vertices);
            if (borderRectVertices != null) SDXVector2.TransformCoordinate(borderRectVertices, ref transMatrix, borderRectVertices);
            if (backgroundRectVertices != null) SDXVector2.TransformCoordinate(backgroundRectVertices, ref transMatrix, backgroundRectVertices);

            // Two triangles for the fill
            int trianglesPointCount = 2;
            // The two fill triangles are always present, so the array holds 6 vertices without a
            // ring and 30 with one.
            if (borderRectVertices != null) trianglesPointCount += 8;
            if (backgroundRectVertices != null) trianglesPointCount += 8;

            // Three vertices per triangle, written in order through i1 below.
            XYZColor[] trianglesPoints = new XYZColor[trianglesPointCount * 3];

            int startColor = color.ToInt();
            int endColor = gradientColor.ToInt();
            // Solid sets the end color to the start color, so every corner gets the same value.
            if (fillStyle == GradientFillStyle.Solid)
                endColor = startColor;

            // By default the gradient goes from top to bottom
            int topLeftColor = startColor;
            // Styles not handled below, including Solid, keep start on the top corners and end on
            // the bottom corners.
            int bottomLeftColor = endColor;
            int topRightColor = startColor;
            int bottomRightColor = endColor;

            // BottomToTop swaps the vertical pairs, putting startColor on the bottom corners.
            if (fillStyle == GradientFillStyle.BottomToTop)
            {
                topLeftColor = endColor;
                bottomLeftColor = startColor;
                topRightColor = endColor;
                bottomRightColor = startColor;
            }
            else if (fillStyle == GradientFillStyle.LeftToRight || fillStyle == GradientFillStyle.Horizontal)
            {
                // LeftToRight and Horizontal place startColor on the left corners and endColor on
                // the right ones.
                topLeftColor = startColor;
                bottomLeftColor = startColor;
                topRightColor = endColor;
                bottomRightColor = endColor;
            }
            else if (fillStyle == GradientFillStyle.RightToLeft)
            {
                // RightToLeft mirrors LeftToRight, putting startColor on the right.
                topLeftColor = endColor;
                bottomLeftColor = endColor;
                topRightColor = startColor;
                bottomRightColor = startColor;
            }

            int i1 = 0;
            SDXVector2[] outerRect = null;
            SDXVector2[] innerRect = null;

            // The fill below is drawn over outerRect. For Inset that is the shrunk copy, and for
            // Outset and no border it is the rectangle itself.
            if (borderStyle == BorderStyle.Inset && borderSize > 0)
            {
                outerRect = backgroundRectVertices;
                innerRect = vertices;
            }
            else if (borderStyle == BorderStyle.Outset)
            {
                outerRect = vertices;
                innerRect = borderRectVertices;
            }
            else
            {
                outerRect = vertices;
            }

            // The bounds start at the float extremes, so the first corner always replaces them.
            float minX = float.MaxValue;
            float maxX = float.MinValue;
            float minY = float.MaxValue;
            float maxY = float.MinValue;
            for (int corner = 0; corner < vertexCount; corner++)
            {
                if (outerRect[corner].X < minX) minX = outerRect[corner].X;
                if (outerRect[corner].X > maxX) maxX = outerRect[corner].X;
                if (outerRect[corner].Y < minY) minY = outerRect[corner].Y;
                if (outerRect[corner].Y > maxY) maxY = outerRect[corner].Y;
            }
            // This is the axis-aligned box of the four transformed fill corners. A 10 by 4
            // rectangle turned 90 degrees about its center at (50,50) gives (48,45,4,10). With no
            // rotation, corners (0,0), (10,0), (10,4), (0,4) give (0,0,10,4).
            boundingRectangle = new RectangleRD(minX, minY, maxX - minX, maxY - minY);

            // Fill
            trianglesPoints[i1].Color = topLeftColor; trianglesPoints[i1].X = outerRect[0].X; trianglesPoints[i1++].Y = outerRect[0].Y;
            // The fill uses triangles (0,1,2) and (2,3,0) of outerRect, each corner with its
            // gradient color. These six vertices come first, so any ring triangles written
            // afterwards are drawn over the fill.
            trianglesPoints[i1].Color = topRightColor; trianglesPoints[i1].X = outerRect[1].X; trianglesPoints[i1++].Y = outerRect[1].Y;
            trianglesPoints[i1].Color = bottomRightColor; trianglesPoints[i1].X = outerRect[2].X; trianglesPoints[i1++].Y = outerRect[2].Y;

            trianglesPoints[i1].Color = bottomRightColor; trianglesPoints[i1].X = outerRect[2].X; trianglesPoints[i1++].Y = outerRect[2].Y;
            trianglesPoints[i1].Color = bottomLeftColor; trianglesPoints[i1].X = outerRect[3].X; trianglesPoints[i1++].Y = outerRect[3].Y;
            trianglesPoints[i1].Color = topLeftColor; trianglesPoints[i1].X = outerRect[0].X; trianglesPoints[i1++].Y = outerRect[0].Y;

            // Border
            if (innerRect != null)
            {
                // The ring follows the same eight-triangle layout as in RenderColoredRectangle,
                // continuing from i1 = 6.
                int backgroundRectColor = backgroundColor.ToInt();
                int borderRectColor = borderColor.ToInt();
                // Triangle 1
                trianglesPoints[i1].Color = backgroundRectColor; trianglesPoints[i1].X = innerRect[0].X; trianglesPoints[i1++].Y = innerRect[0].Y;
                trianglesPoints[i1].Color = borderRectColor; trianglesPoints[i1].X = outerRect[1].X; trianglesPoints[i1++].Y = outerRect[1].Y;
                trianglesPoints[i1].Color = borderRectColor; trianglesPoints[i1].X = outerRect[0].X; trianglesPoints[i1++].Y = outerRect[0].Y;

                // Triangle 2
                trianglesPoints[i1].Color = backgroundRectColor; trianglesPoints[i1].X = innerRect[0].X; trianglesPoints[i1++].Y = innerRect[0].Y;
                trianglesPoints[i1].Color = backgroundRectColor; trianglesPoints[i1].X = innerRect[1].X; trianglesPoints[i1++].Y = innerRect[1].Y;
                trianglesPoints[i1].Color = borderRectColor; trianglesPoints[i1].X = outerRect[1].X; trianglesPoints[i1++].Y = outerRect[1].Y;

                // Triangle 3
                trianglesPoints[i1].Color = backgroundRectColor; trianglesPoints[i1].X = outerRect[1].X; trianglesPoints[i1++].Y = outerRect[1].Y;
                trianglesPoints[i1].Color = borderRectColor; trianglesPoints[i1].X = innerRect[1].X; trianglesPoints[i1++].Y = innerRect[1].Y;
                trianglesPoints[i1].Color = backgroundRectColor; trianglesPoints[i1].X = outerRect[2].X; trianglesPoints[i1++].Y = outerRect[2].Y;

                // Triangle 4
                trianglesPoints[i1].Color = borderRectColor; trianglesPoints[i1].X = innerRect[1].X; trianglesPoints[i1++].Y = innerRect[1].Y;
                trianglesPoints[i1].Color = borderRectColor; trianglesPoints[i1].X = innerRect[2].X; trianglesPoints[i1++].Y = innerRect[2].Y;
                trianglesPoints[i1].Color = backgroundRectColor; trianglesPoints[i1].X = outerRect[2].X; trianglesPoints[i1++].Y = outerRect[2].Y;

                // Triangle 5
                trianglesPoints[i1].Color = borderRectColor; trianglesPoints[i1].X = innerRect[2].X; trianglesPoints[i1++].Y = innerRect[2].Y;
                trianglesPoints[i1].Color = backgroundRectColor; trianglesPoints[i1].X = outerRect[3].X; trianglesPoints[i1++].Y = outerRect[3].Y;
                trianglesPoints[i1].Color = backgroundRectColor; trianglesPoints[i1].X = outerRect[2].X; trianglesPoints[i1++].Y = outerRect[2].Y;

                // Triangle 6
                trianglesPoints[i1].Color = borderRectColor; trianglesPoints[i1].X = innerRect[2].X; trianglesPoints[i1++].Y = innerRect[2].Y;
                trianglesPoints[i1].Color = borderRectColor; trianglesPoints[i1].X = innerRect[3].X; trianglesPoints[i1++].Y = innerRect[3].Y;
                trianglesPoints[i1].Color = backgroundRectColor; trianglesPoints[i1].X = outerRect[3].X; trianglesPoints[i1++].Y = outerRect[3].Y;

                // Triangle 7
                trianglesPoints[i1].Color = backgroundRectColor; trianglesPoints[i1].X = innerRect[0].X; trianglesPoints[i1++].Y = innerRect[0].Y;
                trianglesPoints[i1].Color = borderRectColor; trianglesPoints[i1].X = outerRect[0].X; trianglesPoints[i1++].Y = outerRect[0].Y;
                trianglesPoints[i1].Color = backgroundRectColor; trianglesPoints[i1].X = innerRect[3].X; trianglesPoints[i1++].Y = innerRect[3].Y;

                // Triangle 8
                trianglesPoints[i1].Color = borderRectColor; trianglesPoints[i1].X = outerRect[0].X; trianglesPoints[i1++].Y = outerRect[0].Y;
                trianglesPoints[i1].Color = borderRectColor; trianglesPoints[i1].X = outerRect[3].X; trianglesPoints[i1++].Y = outerRect[3].Y;
                trianglesPoints[i1].Color = backgroundRectColor; trianglesPoints[i1].X = innerRect[3].X; trianglesPoints[i1++].Y = innerRect[3].Y;
            }

            // Records whether antialiasing was at Default before it may be switched on below.
            bool currentAntiAliasState = (m_AntiAliasState == RenderingEngineBase.AntiAliasingState.Default);
            if (rotationAngle % 90 != 0)
            {
                setAntialias(true);
            }
            // Fill and ring go to the device in one TriangleList call.
            if (mtqcv)
                this.DrawPrimitives<XYZColor>(PrimitiveType.TriangleList, trianglesPoints);
            else
                this.DrawPrimitives<XYZ>(PrimitiveType.TriangleList, ConvertXYZColorToXYZ(trianglesPoints));
            if (rotationAngle % 90 != 0)
            {
                setAntialias(currentAntiAliasState);
            }
            // Holds the fill's axis-aligned box whenever mtqfk was present.
            return boundingRectangle;
        }

        /// <summary>
        /// Implementation of RenderLines function (draw all points as lines from first to last) of rendering engine.
        /// </summary>
        /// <param name="points">Points to draw.</param>
        /// <param name="lineWidth">Width of the line.</param>
        /// <param name="hintLineStyle">Line style.</param>
        /// <param name="dashSize">Style if style is custom.</param>
        /// <param name="lineColor">Color.</param>
        public override void RenderLines(PointFloat[] points, float lineWidth, LineStyle hintLineStyle, int dashSize, LinePattern seriesLineStyle, int lineColor, LineColorStyle colorStyle)
        {
            // Returns before touching points when there is no mtqfk. Otherwise a null points array
            // throws on points.Length.
            if (mtqfk == null) return;
            // Each point becomes one vertex with the single lineColor. lineWidth and the style
            // arguments do not affect the vertices built here.
            XYZColor[] linePoints = new XYZColor[points.Length];
            int length = points.Length;
            for (int i = 0; i < length; i++)
            {
                linePoints[i].X = (float)points[i].X;
                linePoints[i].Y = (float)points[i].Y;
                linePoints[i].Color = lineColor;
            }
            // LineStrip joins consecutive points, so n points give n - 1 segments. An empty array
            // reaches DrawPrimitives and returns there.
            if (mtqcv)
                this.DrawPrimitives<XYZColor>(PrimitiveType.LineStrip, linePoints);
            else
                this.DrawPrimitives<XYZ>(PrimitiveType.LineStrip, ConvertXYZColorToXYZ(linePoints));
        }

        /// <summary>
        /// Determines if the amount of specified vertices needs to be partitioned depending the support of the Vertex Shader used.
        /// </summary>
        /// <param name="objectBuffer"></param>
        /// <returns></returns>
        public override bool CheckBufferData(RenderingEngineGeometryBase objectBuffer)
        {
            // Anything that is not a DirectXGeometry reports false.
            DirectXGeometry geometry = objectBuffer as DirectXGeometry;
            if (geometry == null) return false;
            // mtqcv decides which vertex array is checked, m_VerticesFast or m_Vertices, matching
            // the format the draw calls use.
            if (mtqcv)
            {
                if (geometry.m_VerticesFast != null)
                {
                    // True means the array is longer than mtqfc and would need to be drawn in more
                    // than one batch. A null array counts as not needing it.
                    if (geometry.m_VerticesFast.Length > this.mtqfc) return true;
                }
            }
            else
            {
                if (geometry.m_Vertices != null)
                {
                    if (geometry.m_Vertices.Length > this.mtqfc) return true;
                }
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Sets the vertex declaration matching the vertex type and draws the vertices,
        /// split into batches that fit into the vertex shader buffer.
        /// </summary>
        /// <param name="primitiveType">Primitive type.</param>
        /// <param name="vertices">Vertices to draw.</param>
        /// <param name="setVertexDeclaration">Whether to set the vertex declaration before drawing.</param>
        private void DrawPrimitives<T>(PrimitiveType primitiveType, T[] vertices, bool setVertexDeclaration = true) where T : struct
        {
            // mtqfc is the batch size in the loops below. At 0 no batch could advance, so drawing
            // stops here, as it does for null or empty input.
            if (vertices == null || vertices.Length == 0 || mtqfc == 0)
                return;

            if (setVertexDeclaration)
            {
                // Boxing the first element lets one generic method test the vertex struct type.
                // Structs cannot be subclassed, so each is test matches only that exact type and
                // the order of the tests does not matter.
                object firstVertex = vertices[0];
                // Each known vertex struct gets its matching declaration field. Any other type,
                // such as XYZColor from the Render methods, falls to the last branch.
                if (firstVertex is XYZ)
                    mtqfk.VertexDeclaration = mtqei;
                else if (firstVertex is XYZNormalTexture)
                    mtqfk.VertexDeclaration = mtqel;
                else if (firstVertex is XYZNormalColor)
                    mtqfk.VertexDeclaration = mtqek;
                else if (firstVertex is XYZNormalTextureColor)
                    mtqfk.VertexDeclaration = mtqem;
                else if (firstVertex is XYZTangentTexture)
                    mtqfk.VertexDeclaration = mtqep;
                else if (firstVertex is XYZTangentTextureColor)
                    mtqfk.VertexDeclaration = mtqeq;
                else if (firstVertex is XYZTangent)
                    mtqfk.VertexDeclaration = mtqen;
                else if (firstVertex is XYZTangentColor)
                    mtqfk.VertexDeclaration = mtqeo;
                else if (firstVertex is XYZRHWColor)
                    mtqfk.VertexDeclaration = mtqes;
                else if (firstVertex is XYZRHW)
                    mtqfk.VertexDeclaration = mtqer;
                else
                {
                    // Colored vertices need the fast vertex format
                    if (!mtqcv)
                    {
                        // Without mtqcv the colored format cannot be used, so a warning is raised
                        // through ReportEngineMessage and nothing is drawn.
                        ReportEngineMessage(ElvaRo.WPF.ChartingMVVM.MessageSeverity.Warning,
                            ElvaRo.WPF.ChartingMVVM.EngineMessageType.FastVertexFormatIsNotSupported,
                            EnumHelper.GetDescription<ElvaRo.WPF.ChartingMVVM.EngineMessageType>(ElvaRo.WPF.ChartingMVVM.EngineMessageType.FastVertexFormatIsNotSupported),
                            StringResources.GetString(2018), this, this, DateTime.Now);
                        return;
                    }
                    // Reached only when mtqcv is true. The other vertex types never depend on
                    // mtqcv.
                    mtqfk.VertexDeclaration = mtqej;
                }
            }

            // Below, each primitive type turns the vertex count into a primitive count. Four of
            // them batch by mtqfc, and TriangleStrip is drawn in a single call.
            int vertexCount = vertices.Length;
            if (primitiveType == PrimitiveType.TriangleList)
            {
                int verticesPerTriangle = 3;
                // Only arrays longer than mtqfc are split, and the single-call branch below
                // handles the rest.
                if (vertexCount > mtqfc)
                {
                    int start = 0;
                    while (start < vertexCount)
                    {
                        // Each batch is cut to the remaining vertices or mtqfc, whichever is
                        // smaller.
                        int batchSize = Math.Min(vertexCount - start, mtqfc);
                        // The batch is rounded down to whole triangles so none is split. With 12
                        // vertices and mtqfc 5, each batch becomes 3, giving four calls of one
                        // triangle each.
                        batchSize -= batchSize % verticesPerTriangle;
                        // The start offset indexes into the same vertices array, so no sub-array
                        // is copied.
                        mtqfk.DrawUserPrimitives<T>(primitiveType, start, batchSize / verticesPerTriangle, vertices);
                        start += batchSize;
                    }
                }
                else
                {
                    // Any leftover vertices beyond a multiple of three are ignored by the integer
                    // division.
                    mtqfk.DrawUserPrimitives<T>(primitiveType, vertexCount / verticesPerTriangle, vertices);
                }
            }
            else if (primitiveType == PrimitiveType.TriangleStrip)
            {
                // A strip of n vertices yields n - 2 triangles and is never split into batches.
                mtqfk.DrawUserPrimitives<T>(primitiveType, vertexCount - 2, vertices);
            }
            else if (primitiveType == PrimitiveType.LineList)
            {
                // Two vertices per line. Batches are rounded down to an even count so each line
                // keeps both of its ends.
                int verticesPerLine = 2;
                if (vertexCount > mtqfc)
                {
                    int start = 0;
                    while (start < vertexCount)
                    {
                        int batchSize = Math.Min(vertexCount - start, mtqfc);
                        // With 10 vertices and mtqfc 4, the batches are 4, 4 and 2, drawing 2, 2
                        // and 1 lines from starts 0, 4 and 8.
                        batchSize -= batchSize % verticesPerLine;
                        mtqfk.DrawUserPrimitives<T>(primitiveType, start, batchSize / verticesPerLine, vertices);
                        start += batchSize;
                    }
                }
                else
                {
                    mtqfk.DrawUserPrimitives<T>(primitiveType, vertexCount / verticesPerLine, vertices);
                }
            }
            else if (primitiveType == PrimitiveType.LineStrip)
            {
                // Strips longer than mtqfc are split into batches that share their boundary
                // vertex.
                if (vertexCount > mtqfc)
                {
                    int start = 0;
                    while (start < vertexCount)
                    {
                        // This is what is left from start. If it fits in mtqfc, it becomes the
                        // final batch.
                        int batchSize = vertexCount - start;
                        if (batchSize > mtqfc)
                        {
                            // Next batch starts from the last vertex of this one to keep the strip continuous
                            batchSize = mtqfc;
                            // A full batch of mtqfc vertices draws mtqfc - 1 segments.
                            mtqfk.DrawUserPrimitives<T>(primitiveType, start, batchSize - 1, vertices);
                            // Stepping back by one makes the next batch begin at this batch's last
                            // vertex, so no segment is lost. With 10 vertices and mtqfc 4, the
                            // starts are 0, 3 and 6, each drawing 3 segments, for 9 in total.
                            start += batchSize - 1;
                        }
                        else
                        {
                            mtqfk.DrawUserPrimitives<T>(primitiveType, start, batchSize - 1, vertices);
                            // The final batch moves start past the end, which ends the loop.
                            start += batchSize;
                        }
                    }
                }
                else
                {
                    // Without splitting, n strip vertices give n - 1 segments.
                    mtqfk.DrawUserPrimitives<T>(primitiveType, vertexCount - 1, vertices);
                }
            }
            else if (primitiveType == PrimitiveType.PointList)
            {
                if (vertexCount > mtqfc)
                {
                    int start = 0;
                    while (start < vertexCount)
                    {
                        // Points need no rounding, so each batch is simply up to mtqfc vertices.
                        int batchSize = Math.Min(vertexCount - start, mtqfc);
                        mtqfk.DrawUserPrimitives<T>(primitiveType, start, batchSize, vertices);
                        start += batchSize;
                    }
                }
                else
                {
                    // Every vertex is one point primitive.
                    mtqfk.DrawUserPrimitives<T>(primitiveType, vertexCount, vertices);
                }
            }
        }
    }
}
