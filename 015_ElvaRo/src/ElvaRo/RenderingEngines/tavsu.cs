/*
 * Turns rectangles into coloured triangle lists and draws them on the Direct3D 9 device in rbeph,
 * then feeds any list of user-memory vertices to the device through rbesf, which chooses a vertex
 * declaration from the element type and splits long lists into calls of at most rbeoz vertices.
 * rbems selects between tavsw vertices and tavsz vertices produced by rbetu, and rbrbf uses the
 * same flag to decide whether an item is large enough to go into a cached vertex buffer. rbrbg
 * creates or reuses such a buffer and fills it. It records capacity and vertex count in a tavtb
 * stored in the buffer's Tag. rbesg, rbrbh, rbrbi and rbrbj later read that count to draw from the
 * buffer, with or without an index buffer, so a buffer must be filled before it is drawn.
 */
using System;
using System.Collections.Generic;
using CommonDirectX;

using Common;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting;
using SharpDX.Direct3D9;
using SharpDX;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.RenderingEngines
{
    /// <summary>
    /// This implements the DirectX9 rendering interface.
    /// </summary>
    internal partial class tavsu : ElvaRo.RenderingEngine.RenderingEngineBase
    {
        /// <summary>
        /// Draws only a border band around a rectangle, with no fill, and always returns
        /// RectangleRD.Empty. The corners are laid out around the origin fraction and then moved to
        /// the centre of rect, so the origin point of the shape lands on that centre and the
        /// rotation turns about it.
        /// </summary>
        public override RectangleRD rbhmx(RectangleRD rect, PointFloat origin, double angle, tavwe borderPosition, float borderWidth, ColorRD borderColor, ColorRD borderGradientColor)
        {
            RectangleRD result = RectangleRD.Empty;
            // With no device there is nothing to draw into, so the method stops before any
            // geometry is built.
            if (rbeph == null) { return result; }
            float width = rect.Width;
            float height = rect.Height;
            PointFloat center = new PointFloat(rect.X + width / 2, rect.Y + height / 2);
            // Degrees become radians and the sign is flipped before use as a Z rotation; for
            // example, angle 90 gives -π/2.
            float rotationY = -(float)(Math.PI / 180.0 * angle);
            Vector2 translationVector = new Vector2(center.X, center.Y);
            int cornerCount = 4;
            Vector2[] corners = new SharpDX.Vector2[cornerCount];
            // Corners are measured from the origin point given as a fraction of the size, so
            // origin (0,0) puts corner 0 at (0,0) and corner 2 at (width,height). For a custom
            // origin or a rotation that is not a multiple of 90 degrees, this general form is
            // used.
            if ((origin.X != 0.5f || origin.Y != 0.5f) || ((double)(angle % 90) != 0))
            {
                corners[0].X = -origin.X * width;
                corners[0].Y = -origin.Y * height;
                corners[1].X = (1f - origin.X) * width;
                corners[1].Y = -origin.Y * height;
                corners[2].X = (1f - origin.X) * width;
                corners[2].Y = (1f - origin.Y) * height;
                corners[3].X = -origin.X * width;
                corners[3].Y = (1f - origin.Y) * height;
            }
            else
            {
                // With a centred origin and a right-angle rotation, the corners are plain
                // half-extents around (0,0). For example, 100×40 gives (-50,-20), (50,-20),
                // (50,20) and (-50,20), in order 0 to 3 going round the rectangle.
                corners[0].X = -width / 2;
                corners[0].Y = -height / 2;
                corners[1].X = width / 2;
                corners[1].Y = -height / 2;
                corners[2].X = width / 2;
                corners[2].Y = height / 2;
                corners[3].X = -width / 2;
                corners[3].Y = height / 2;
            }
            Vector2[] grownCorners = null;
            Vector2[] shrunkCorners = null;
            // For an inner border, each corner is pulled borderWidth toward the middle on both
            // axes in the unrotated frame. For example, corner 0 at (-50,-20) with width 2 becomes
            // (-48,-18). A zero or negative width leaves both extra outlines null, so no band is
            // built.
            if (borderPosition == tavwe.rbgtv && borderWidth > 0)
            {
                shrunkCorners = new Vector2[cornerCount];
                shrunkCorners[0].X = corners[0].X + borderWidth;
                shrunkCorners[0].Y = corners[0].Y + borderWidth;
                shrunkCorners[1].X = corners[1].X - borderWidth;
                shrunkCorners[1].Y = corners[1].Y + borderWidth;
                shrunkCorners[2].X = corners[2].X - borderWidth;
                shrunkCorners[2].Y = corners[2].Y - borderWidth;
                shrunkCorners[3].X = corners[3].X + borderWidth;
                shrunkCorners[3].Y = corners[3].Y - borderWidth;
            }
            else if (borderPosition == tavwe.rbgtw && borderWidth > 0)
            {
                grownCorners = new Vector2[cornerCount];
                grownCorners[0].X = corners[0].X - borderWidth;
                grownCorners[0].Y = corners[0].Y - borderWidth;
                grownCorners[1].X = corners[1].X + borderWidth;
                grownCorners[1].Y = corners[1].Y - borderWidth;
                grownCorners[2].X = corners[2].X + borderWidth;
                grownCorners[2].Y = corners[2].Y + borderWidth;
                grownCorners[3].X = corners[3].X - borderWidth;
                grownCorners[3].Y = corners[3].Y + borderWidth;
            }
            // SharpDX multiplies row vectors left to right, so each corner is rotated about (0,0)
            // first and then translated to the centre. Each array is transformed in place, and the
            // grown or shrunk outline gets the same matrix so it stays parallel to the rectangle.
            Matrix matrix = Matrix.RotationZ(rotationY) * Matrix.Translation(translationVector.X, translationVector.Y, 0);
            Vector2.TransformCoordinate(corners, ref matrix, corners);
            if (grownCorners != null)
            {
                Vector2.TransformCoordinate(grownCorners, ref matrix, grownCorners);
            }
            if (shrunkCorners != null)
            {
                Vector2.TransformCoordinate(shrunkCorners, ref matrix, shrunkCorners);
            }
            // A border band takes two triangles per side, which is eight triangles. Because only
            // one extra outline can exist, the count is either 0 or 8, and the vertex array
            // therefore holds 0 or 24 entries.
            int polysToDraw = 0;
            if (grownCorners != null)
            {
                polysToDraw += 2 * 4;
            }
            if (shrunkCorners != null)
            {
                polysToDraw += 2 * 4;
            }
            tavsw[] vertices = new tavsw[polysToDraw * 3];
            int i = 0;
            Vector2[] innerOutline = null;
            Vector2[] outerOutline = null;

            // The band always runs between an inner and an outer outline. For an inner border, the
            // rectangle itself is the outer edge. For an outer border, it is the inner edge. The
            // outer-border branch does not test the width, but with a width of 0 or less
            // grownCorners is null, so outerOutline stays null and no band is written.
            if (borderPosition == tavwe.rbgtv && borderWidth > 0)
            {
                innerOutline = shrunkCorners;
                outerOutline = corners;
            }
            else if (borderPosition == tavwe.rbgtw)
            {
                innerOutline = corners;
                outerOutline = grownCorners;
            }
            else
            {
                innerOutline = corners;
            }
            // Each side of the band is split into two triangles that join outer and inner corners.
            // Every vertex takes either borderColor or borderGradientColor, so the band is shaded
            // between the two colours instead of being flat.
            if (outerOutline != null)
            {
                int color1 = borderColor.rbhbh();
                int color2 = borderGradientColor.rbhbh();
                vertices[i].Color = color1; vertices[i].rbejo = outerOutline[0].X; vertices[i].rbejp = outerOutline[0].Y; i++;
                vertices[i].Color = color2; vertices[i].rbejo = innerOutline[1].X; vertices[i].rbejp = innerOutline[1].Y; i++;
                vertices[i].Color = color2; vertices[i].rbejo = innerOutline[0].X; vertices[i].rbejp = innerOutline[0].Y; i++;

                vertices[i].Color = color1; vertices[i].rbejo = outerOutline[0].X; vertices[i].rbejp = outerOutline[0].Y; i++;
                vertices[i].Color = color1; vertices[i].rbejo = outerOutline[1].X; vertices[i].rbejp = outerOutline[1].Y; i++;
                vertices[i].Color = color2; vertices[i].rbejo = innerOutline[1].X; vertices[i].rbejp = innerOutline[1].Y; i++;

                vertices[i].Color = color1; vertices[i].rbejo = innerOutline[1].X; vertices[i].rbejp = innerOutline[1].Y; i++;
                vertices[i].Color = color2; vertices[i].rbejo = outerOutline[1].X; vertices[i].rbejp = outerOutline[1].Y; i++;
                vertices[i].Color = color1; vertices[i].rbejo = innerOutline[2].X; vertices[i].rbejp = innerOutline[2].Y; i++;

                vertices[i].Color = color2; vertices[i].rbejo = outerOutline[1].X; vertices[i].rbejp = outerOutline[1].Y; i++;
                vertices[i].Color = color2; vertices[i].rbejo = outerOutline[2].X; vertices[i].rbejp = outerOutline[2].Y; i++;
                vertices[i].Color = color1; vertices[i].rbejo = innerOutline[2].X; vertices[i].rbejp = innerOutline[2].Y; i++;

                vertices[i].Color = color2; vertices[i].rbejo = outerOutline[2].X; vertices[i].rbejp = outerOutline[2].Y; i++;
                vertices[i].Color = color1; vertices[i].rbejo = innerOutline[3].X; vertices[i].rbejp = innerOutline[3].Y; i++;
                vertices[i].Color = color1; vertices[i].rbejo = innerOutline[2].X; vertices[i].rbejp = innerOutline[2].Y; i++;

                vertices[i].Color = color2; vertices[i].rbejo = outerOutline[2].X; vertices[i].rbejp = outerOutline[2].Y; i++;
                vertices[i].Color = color2; vertices[i].rbejo = outerOutline[3].X; vertices[i].rbejp = outerOutline[3].Y; i++;
                vertices[i].Color = color1; vertices[i].rbejo = innerOutline[3].X; vertices[i].rbejp = innerOutline[3].Y; i++;

                vertices[i].Color = color1; vertices[i].rbejo = outerOutline[0].X; vertices[i].rbejp = outerOutline[0].Y; i++;
                vertices[i].Color = color2; vertices[i].rbejo = innerOutline[0].X; vertices[i].rbejp = innerOutline[0].Y; i++;
                vertices[i].Color = color1; vertices[i].rbejo = outerOutline[3].X; vertices[i].rbejp = outerOutline[3].Y; i++;

                vertices[i].Color = color2; vertices[i].rbejo = innerOutline[0].X; vertices[i].rbejp = innerOutline[0].Y; i++;
                vertices[i].Color = color2; vertices[i].rbejo = innerOutline[3].X; vertices[i].rbejp = innerOutline[3].Y; i++;
                vertices[i].Color = color1; vertices[i].rbejo = outerOutline[3].X; vertices[i].rbejp = outerOutline[3].Y; i++;
            }

            // Without a border band the array is empty, so nothing is submitted and Empty is
            // returned.
            if (vertices.Length == 0)
            {
                return result;
            }

            // The current anti-alias setting is captured before any change, so it can be handed
            // back to rbhnn after drawing.
            bool antiAliased = (m_AntiAliasState == ElvaRo.RenderingEngine.RenderingEngineBase.jjbmg.rbiho);

            // Only a rotation that is not a multiple of 90 degrees calls rbhnn(true). For example,
            // 45 gives a remainder of 45 and switches it on, while 180 or -90 give 0 and leave the
            // state alone.
            if ((double)(angle % 90) != 0)
            {
                rbhnn(true);
            }
            // rbems decides the vertex layout. tavsw vertices go straight to the device; otherwise
            // they are converted by rbetu into tavsz vertices first.
            if (rbems)
                this.rbesf<tavsw>(SharpDX.Direct3D9.PrimitiveType.TriangleList, vertices, true);
            else
                this.rbesf<tavsz>(SharpDX.Direct3D9.PrimitiveType.TriangleList, rbetu(vertices), true);

            // The same test is repeated after drawing, so rbhnn is called with the saved flag only
            // when it was changed above.
            if ((double)(angle % 90) != 0)
            {
                rbhnn(antiAliased);
            }

            return result;
        }

        /// <summary>
        /// Draws a filled rectangle of the given size, optionally with a border inside or outside
        /// it. The origin fraction of the size is placed at position, and the shape rotates about
        /// that point. Returns the axis-aligned bounds of the filled area after rotation; with no
        /// device, it returns RectangleRD.Empty.
        /// </summary>
        public override RectangleRD rbrbd(PointFloat origin, PointFloat position, SizeFloat size, ColorRD fillColor, ColorRD fillGradientColor, tavvs fillStyle, double angle, tavwe borderPosition, float borderWidth, ColorRD borderColor, ColorRD borderGradientColor)
        {
            RectangleRD result = RectangleRD.Empty;
            if (rbeph == null) { return result; }
            float width = size.Width;
            float height = size.Height;
            float rotationY = -(float)(Math.PI / 180.0 * angle);
            // Unlike rbhmx, the translation target is position itself, so the anchor point is not
            // re-centred on the shape.
            Vector2 translationVector = new Vector2(position.X, position.Y);
            int cornerCount = 4;
            Vector2[] corners = new SharpDX.Vector2[cornerCount];

            // Corners are always built from the origin fraction here. For example, origin (0.5,1)
            // with size 100×40 gives corner 0 at (-50,-40) and corner 2 at (50,0).
            corners[0].X = -origin.X * width;
            corners[0].Y = -origin.Y * height;
            corners[1].X = (1f - origin.X) * width;
            corners[1].Y = -origin.Y * height;
            corners[2].X = (1f - origin.X) * width;
            corners[2].Y = (1f - origin.Y) * height;
            corners[3].X = -origin.X * width;
            corners[3].Y = (1f - origin.Y) * height;

            Vector2[] grownCorners = null;
            Vector2[] shrunkCorners = null;
            if (borderPosition == tavwe.rbgtv && borderWidth > 0)
            {
                shrunkCorners = new Vector2[cornerCount];
                shrunkCorners[0].X = corners[0].X + borderWidth;
                shrunkCorners[0].Y = corners[0].Y + borderWidth;
                shrunkCorners[1].X = corners[1].X - borderWidth;
                shrunkCorners[1].Y = corners[1].Y + borderWidth;
                shrunkCorners[2].X = corners[2].X - borderWidth;
                shrunkCorners[2].Y = corners[2].Y - borderWidth;
                shrunkCorners[3].X = corners[3].X + borderWidth;
                shrunkCorners[3].Y = corners[3].Y - borderWidth;
            }
            else if (borderPosition == tavwe.rbgtw && borderWidth > 0)
            {
                grownCorners = new Vector2[cornerCount];
                grownCorners[0].X = corners[0].X - borderWidth;
                grownCorners[0].Y = corners[0].Y - borderWidth;
                grownCorners[1].X = corners[1].X + borderWidth;
                grownCorners[1].Y = corners[1].Y - borderWidth;
                grownCorners[2].X = corners[2].X + borderWidth;
                grownCorners[2].Y = corners[2].Y + borderWidth;
                grownCorners[3].X = corners[3].X - borderWidth;
                grownCorners[3].Y = corners[3].Y + borderWidth;
            }

            Matrix matrix = Matrix.RotationZ(rotationY) * Matrix.Translation(translationVector.X, translationVector.Y, 0);

            Vector2.TransformCoordinate(corners, ref matrix, corners);
            if (grownCorners != null)
            {
                Vector2.TransformCoordinate(grownCorners, ref matrix, grownCorners);
            }
            if (shrunkCorners != null)
            {
                Vector2.TransformCoordinate(shrunkCorners, ref matrix, shrunkCorners);
            }

            // Two triangles cover the fill. A border adds eight more, so the array holds 6 or 30
            // vertices.
            int polysToDraw = 2;
            if (grownCorners != null)
            {
                polysToDraw += 2 * 4;
            }
            if (shrunkCorners != null)
            {
                polysToDraw += 2 * 4;
            }

            tavsw[] vertices = new tavsw[polysToDraw * 3];

            int color0 = fillColor.rbhbh();
            int color1 = fillGradientColor.rbhbh();
            // With the default fill style, both fill colours become fillColor, and the gradient
            // assignments below produce a solid fill.
            if (fillStyle == default(tavvs))
            {
                color1 = color0;
            }
            // By default, corners 0 and 1, which share the edge at -origin.Y*height, get the first
            // colour, and corners 2 and 3 get the second. The result is a gradient across the Y
            // axis of the unrotated shape. Vertex colours are interpolated across each triangle.
            int cornerColor0 = color0;
            int cornerColor3 = color1;
            int cornerColor1 = color0;
            int cornerColor2 = color1;
            if ((fillStyle == tavvs.rbgsh) || (fillStyle == tavvs.rbgsi))
            {
                cornerColor0 = color0;
                cornerColor3 = color1;
                cornerColor1 = color0;
                cornerColor2 = color1;
            }
            else if (fillStyle == tavvs.rbgsg)
            {
                // This style swaps the two colours of the default Y-axis gradient.
                cornerColor0 = color1;
                cornerColor3 = color0;
                cornerColor1 = color1;
                cornerColor2 = color0;
            }
            else if ((fillStyle == tavvs.rbgsf) || (fillStyle == tavvs.rbgsj))
            {
                // Corners 0 and 3 share the edge at -origin.X*width, so this style runs the
                // gradient along the X axis of the unrotated shape.
                cornerColor0 = color0;
                cornerColor3 = color0;
                cornerColor1 = color1;
                cornerColor2 = color1;
            }
            else if (fillStyle == tavvs.rbgfj)
            {
                // This style is the X-axis gradient with the two colours swapped.
                cornerColor0 = color1;
                cornerColor3 = color1;
                cornerColor1 = color0;
                cornerColor2 = color0;
            }

            int index = 0;
            Vector2[] innerOutline = null;
            Vector2[] outerOutline = null;
            // The fill always uses innerOutline. An inner border therefore shrinks the filled
            // area, while an outer border leaves the fill at full size and adds the band outside
            // it.
            if (borderPosition == tavwe.rbgtv && borderWidth > 0)
            {
                innerOutline = shrunkCorners;
                outerOutline = corners;
            }
            else if (borderPosition == tavwe.rbgtw)
            {
                innerOutline = corners;
                outerOutline = grownCorners;
            }
            else
            {
                innerOutline = corners;
            }
            #region Calc used areaXY

            // The bounds are taken over the four fill corners after rotation. For example, a
            // 100×40 fill turned by 90 degrees gives a box about 40 wide and 100 high. Starting
            // from float.MaxValue and float.MinValue ensures the first corner sets all four
            // limits.
            float xMin = float.MaxValue;
            float xMax = float.MinValue;
            float yMin = float.MaxValue;
            float yMax = float.MinValue;
            for (int i = 0; i < cornerCount; i++)
            {
                if (innerOutline[i].X < xMin)
                    xMin = innerOutline[i].X;
                if (innerOutline[i].X > xMax)
                    xMax = innerOutline[i].X;
                if (innerOutline[i].Y < yMin)
                    yMin = innerOutline[i].Y;
                if (innerOutline[i].Y > yMax)
                    yMax = innerOutline[i].Y;
            }
            result = new RectangleRD(xMin, yMin, xMax - xMin, yMax - yMin);

            #endregion Calc used areaXY

            // The fill is the two triangles 0-1-2 and 2-3-0, which share the diagonal from corner
            // 0 to corner 2.
            vertices[index].Color = cornerColor0; vertices[index].rbejo = innerOutline[0].X; vertices[index].rbejp = innerOutline[0].Y; index++;
            vertices[index].Color = cornerColor1; vertices[index].rbejo = innerOutline[1].X; vertices[index].rbejp = innerOutline[1].Y; index++;
            vertices[index].Color = cornerColor2; vertices[index].rbejo = innerOutline[2].X; vertices[index].rbejp = innerOutline[2].Y; index++;
            vertices[index].Color = cornerColor2; vertices[index].rbejo = innerOutline[2].X; vertices[index].rbejp = innerOutline[2].Y; index++;
            vertices[index].Color = cornerColor3; vertices[index].rbejo = innerOutline[3].X; vertices[index].rbejp = innerOutline[3].Y; index++;
            vertices[index].Color = cornerColor0; vertices[index].rbejo = innerOutline[0].X; vertices[index].rbejp = innerOutline[0].Y; index++;
            // The border triangles follow the fill in the same array, so fill and border go to the
            // device in one call.
            if (outerOutline != null)
            {
                int borderColor1 = borderColor.rbhbh();
                int borderColor2 = borderGradientColor.rbhbh();

                vertices[index].Color = borderColor1; vertices[index].rbejo = outerOutline[0].X; vertices[index].rbejp = outerOutline[0].Y; index++;
                vertices[index].Color = borderColor2; vertices[index].rbejo = innerOutline[1].X; vertices[index].rbejp = innerOutline[1].Y; index++;
                vertices[index].Color = borderColor2; vertices[index].rbejo = innerOutline[0].X; vertices[index].rbejp = innerOutline[0].Y; index++;

                vertices[index].Color = borderColor1; vertices[index].rbejo = outerOutline[0].X; vertices[index].rbejp = outerOutline[0].Y; index++;
                vertices[index].Color = borderColor1; vertices[index].rbejo = outerOutline[1].X; vertices[index].rbejp = outerOutline[1].Y; index++;
                vertices[index].Color = borderColor2; vertices[index].rbejo = innerOutline[1].X; vertices[index].rbejp = innerOutline[1].Y; index++;

                vertices[index].Color = borderColor1; vertices[index].rbejo = innerOutline[1].X; vertices[index].rbejp = innerOutline[1].Y; index++;
                vertices[index].Color = borderColor2; vertices[index].rbejo = outerOutline[1].X; vertices[index].rbejp = outerOutline[1].Y; index++;
                vertices[index].Color = borderColor1; vertices[index].rbejo = innerOutline[2].X; vertices[index].rbejp = innerOutline[2].Y; index++;

                vertices[index].Color = borderColor2; vertices[index].rbejo = outerOutline[1].X; vertices[index].rbejp = outerOutline[1].Y; index++;
                vertices[index].Color = borderColor2; vertices[index].rbejo = outerOutline[2].X; vertices[index].rbejp = outerOutline[2].Y; index++;
                vertices[index].Color = borderColor1; vertices[index].rbejo = innerOutline[2].X; vertices[index].rbejp = innerOutline[2].Y; index++;

                vertices[index].Color = borderColor2; vertices[index].rbejo = outerOutline[2].X; vertices[index].rbejp = outerOutline[2].Y; index++;
                vertices[index].Color = borderColor1; vertices[index].rbejo = innerOutline[3].X; vertices[index].rbejp = innerOutline[3].Y; index++;
                vertices[index].Color = borderColor1; vertices[index].rbejo = innerOutline[2].X; vertices[index].rbejp = innerOutline[2].Y; index++;

                vertices[index].Color = borderColor2; vertices[index].rbejo = outerOutline[2].X; vertices[index].rbejp = outerOutline[2].Y; index++;
                vertices[index].Color = borderColor2; vertices[index].rbejo = outerOutline[3].X; vertices[index].rbejp = outerOutline[3].Y; index++;
                vertices[index].Color = borderColor1; vertices[index].rbejo = innerOutline[3].X; vertices[index].rbejp = innerOutline[3].Y; index++;

                vertices[index].Color = borderColor1; vertices[index].rbejo = outerOutline[0].X; vertices[index].rbejp = outerOutline[0].Y; index++;
                vertices[index].Color = borderColor2; vertices[index].rbejo = innerOutline[0].X; vertices[index].rbejp = innerOutline[0].Y; index++;
                vertices[index].Color = borderColor1; vertices[index].rbejo = outerOutline[3].X; vertices[index].rbejp = outerOutline[3].Y; index++;

                vertices[index].Color = borderColor2; vertices[index].rbejo = innerOutline[0].X; vertices[index].rbejp = innerOutline[0].Y; index++;
                vertices[index].Color = borderColor2; vertices[index].rbejo = innerOutline[3].X; vertices[index].rbejp = innerOutline[3].Y; index++;
                vertices[index].Color = borderColor1; vertices[index].rbejo = outerOutline[3].X; vertices[index].rbejp = outerOutline[3].Y; index++;
            }
            bool antiAliased = (m_AntiAliasState == ElvaRo.RenderingEngine.RenderingEngineBase.jjbmg.rbiho);

            // As in rbhmx, only rotations that are not multiples of 90 degrees force rbhnn(true),
            // and the saved state is restored after the draw.
            if ((double)(angle % 90) != 0)
            {
                rbhnn(true);
            }

            if (rbems)
                this.rbesf<tavsw>(SharpDX.Direct3D9.PrimitiveType.TriangleList, vertices, true);
            else
                this.rbesf<tavsz>(SharpDX.Direct3D9.PrimitiveType.TriangleList, rbetu(vertices), true);

            if ((double)(angle % 90) != 0)
            {
                rbhnn(antiAliased);
            }

            // result holds the rotated fill bounds computed above. Only the early return for a
            // missing device yields Empty.
            return result;
        }

        /// <summary>
        /// Renders primitives using DirectX
        /// </summary>
        /// <param name="primitiveType">DirectX primitive type</param>
        /// <param name="vertices">Primitive vertexes</param>
        /// <param name="setDeclaration">Whether the vertex declaration is selected by the vertex type</param>
        void rbesf<T>(PrimitiveType primitiveType, T[] vertices, bool setDeclaration = true) where T : struct
        {
            // rbeoz is the most vertices passed to one draw call. When it is 0, nothing is drawn
            // at all.
            if (vertices == null || vertices.Length == 0 || rbeoz == 0) { return; }
            // The declaration is picked from the runtime type of the first element. A caller that
            // sets setDeclaration to false must already have bound a matching declaration.
            if (setDeclaration == true)
            {
                if (vertices[0] is tavsz)
                {
                    rbeph.VertexDeclaration = rbeof;
                }
                else if (vertices[0] is tavsy)
                {
                    rbeph.VertexDeclaration = rbeoi;
                }
                else if (vertices[0] is tavsx)
                {
                    rbeph.VertexDeclaration = rbeoh;
                }
                else if (vertices[0] is tavta)
                {
                    rbeph.VertexDeclaration = rbeoj;
                }
                else if (vertices[0] is tavtd)
                {
                    rbeph.VertexDeclaration = rbeom;
                }
                else if (vertices[0] is tavte)
                {
                    rbeph.VertexDeclaration = rbeon;
                }
                else if (vertices[0] is tavth)
                {
                    rbeph.VertexDeclaration = rbeok;
                }
                else if (vertices[0] is tavti)
                {
                    rbeph.VertexDeclaration = rbeol;
                }
                else if (vertices[0] is tavtj)
                {
                    rbeph.VertexDeclaration = rbeop;
                }
                else if (vertices[0] is tavtq)
                {
                    rbeph.VertexDeclaration = rbeoo;
                }
                else
                {
                    // For a vertex type not listed, nothing is drawn when rbems is false; a
                    // warning goes to rbidh instead. When rbems is true, the fallback declaration
                    // rbeog is used.
                    if (rbems == false)
                    {
                        rbidh(MessageSeverity.Warning, EngineMessageType.FastVertexFormatIsNotSupported,
                            tawej.rbhza<EngineMessageType>(EngineMessageType.FastVertexFormatIsNotSupported), tawgm.rbqwg(32161), this, this, DateTime.Now);

                        return;
                    }
                    rbeph.VertexDeclaration = rbeog;
                }
            }

            // Long triangle lists are drawn in slices starting at offset i within the same array.
            // For example, with rbeoz at 1000 and 2400 vertices, the calls cover 999, 999 and 402
            // vertices.
            if (primitiveType == PrimitiveType.TriangleList)
            {
                int vertexCount = vertices.Length;
                int verticesPerPrimitive = 3;
                if (vertexCount > rbeoz)
                {
                    int i = 0;
                    int count = 0;
                    while (i < vertexCount)
                    {
                        count = vertexCount - i;
                        if (count > rbeoz)
                        {
                            count = rbeoz;
                        }

                        // Each slice is cut down to a multiple of three, so no triangle is split
                        // across two calls. For example, 1000 becomes 999.
                        count = count - count % verticesPerPrimitive;
                        rbeph.DrawUserPrimitives<T>(primitiveType, i, count / verticesPerPrimitive, vertices);
                        i += count;
                    }
                }
                else
                {
                    // The integer division drops any trailing vertices that do not make a whole
                    // triangle.
                    rbeph.DrawUserPrimitives<T>(primitiveType, vertexCount / verticesPerPrimitive, vertices);
                }
            }
            else if (primitiveType == PrimitiveType.TriangleStrip)
            {
                // Triangle strips are drawn in one call with no slicing. n vertices give n-2
                // triangles.
                int primitiveCount = vertices.Length - 2;
                rbeph.DrawUserPrimitives<T>(primitiveType, primitiveCount, vertices);
            }
            else if (primitiveType == PrimitiveType.LineList)
            {
                // Line lists are sliced like triangle lists but by pairs. Each slice is rounded
                // down to an even count, so no segment is split.
                int vertexCount = vertices.Length;
                int verticesPerPrimitive = 2;
                if (vertexCount > rbeoz)
                {
                    int i = 0;
                    int count = 0;
                    while (i < vertexCount)
                    {
                        count = vertexCount - i;
                        if (count > rbeoz)
                        {
                            count = rbeoz;
                        }

                        count = count - count % verticesPerPrimitive;
                        rbeph.DrawUserPrimitives<T>(primitiveType, i, count / verticesPerPrimitive, vertices);
                        i += count;
                    }
                }
                else
                {
                    rbeph.DrawUserPrimitives<T>(primitiveType, vertexCount / verticesPerPrimitive, vertices);
                }
            }
            else if (primitiveType == PrimitiveType.LineStrip)
            {
                // Slices of a line strip overlap by one vertex so the line stays joined. For
                // example, with rbeoz at 1000 and 2500 vertices, the calls start at 0, 999 and
                // 1998 and draw 999, 999 and 501 segments, which totals 2499, or n-1.
                int vertexCount = vertices.Length;
                if (vertexCount > rbeoz)
                {
                    int i = 0;
                    int count = 0;
                    while (i < vertexCount)
                    {
                        count = vertexCount - i;
                        if (count > rbeoz)
                        {
                            count = rbeoz;
                            // The slice ends one vertex early, so its last vertex is drawn again
                            // as the first vertex of the next slice.
                            rbeph.DrawUserPrimitives<T>(primitiveType, i, count - 1, vertices);
                            i += count - 1;
                        }
                        else
                        {
                            // The final slice draws all of its remaining vertices and moves i to
                            // the end, which ends the loop.
                            rbeph.DrawUserPrimitives<T>(primitiveType, i, count - 1, vertices);
                            i += count;
                        }
                    }
                }
                else
                {
                    rbeph.DrawUserPrimitives<T>(primitiveType, vertexCount - 1, vertices);
                }
            }
            else if (primitiveType == PrimitiveType.PointList)
            {
                // Points need no overlap or rounding, so each slice is simply up to rbeoz
                // vertices.
                int vertexCount = vertices.Length;

                if (vertexCount > rbeoz)
                {
                    int i = 0;
                    int count = 0;

                    while (i < vertexCount)
                    {
                        count = vertexCount - i;
                        if (count > rbeoz)
                        {
                            count = rbeoz;
                        }
                        rbeph.DrawUserPrimitives<T>(primitiveType, i, count, vertices);
                        i += count;
                    }
                }
                else
                {
                    rbeph.DrawUserPrimitives<T>(primitiveType, vertexCount, vertices);
                }
            }
        }
        /// <summary>
        /// Renders XY data as a line strip
        /// </summary>
        /// <param name="points">Points</param>
        /// <param name="pointSize">Point size</param>
        /// <param name="pointStyle">Point style</param>
        /// <param name="roundPointVertexCount">Vertex count in one round point</param>
        /// <param name="lineColorMode">Point line color mode</param>
        /// <param name="color">Vertex color</param>
        /// <param name="lineColor">Point line color</param>
        public override void rbrbe(PointFloat[] points, float pointSize, tavvz pointStyle, int roundPointVertexCount, tavwa lineColorMode, int color, tavwd lineColor)
        {
            // Each point becomes one vertex in the single colour given by color. The vertices are
            // drawn as a connected strip, so n points give n-1 segments, and a single point gives
            // none.
            if (rbeph == null) { return; }
            tavsw[] vertices = new tavsw[points.Length];
            for (int n = points.Length, i = 0; i < n; i++)
            {
                vertices[i].rbejo = points[i].X; vertices[i].rbejp = points[i].Y; vertices[i].Color = color;
            }
            if (rbems)
                this.rbesf<tavsw>(SharpDX.Direct3D9.PrimitiveType.LineStrip, vertices, true);
            else
                this.rbesf<tavsz>(SharpDX.Direct3D9.PrimitiveType.LineStrip, rbetu(vertices), true);

        }

        /// <summary>
        /// Evaluates whether the primitive can be rendered using cached vertex buffer
        /// </summary>
        /// <param name="item">Graphics item</param>
        /// <returns></returns>
        public override bool rbrbf(tawbn item)
        {
            // Only tavsr items qualify. Any other item returns false.
            tavsr info = item as tavsr;

            if (info == null)
            {
                return false;
            }

            // Only the vertex array that matches the active layout is checked: rbelf when rbems is
            // set, and rbekl otherwise. The item qualifies only when that array holds more
            // vertices than rbeoz allows in one call. For example, with rbeoz at 1000, 1500
            // vertices returns true and 800 returns false.
            if (rbems)
            {
                if (info.rbelf != null)
                {
                    if (info.rbelf.Length > rbeoz)
                    {
                        return true;
                    }
                }
            }
            else
            {
                if (info.rbekl != null)
                {
                    if (info.rbekl.Length > rbeoz)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Caches graphics primitives to vertex buffers
        /// </summary>
        /// <param name="existingBuffer">Previously created vertex buffer, if any</param>
        /// <param name="item">Graphics item</param>
        /// <param name="dynamic">Whether a dynamic buffer is created</param>
        /// <param name="stride">Size of one vertex in bytes</param>
        /// <returns>Cached vertex information</returns>
        public override object rbrbg(object existingBuffer, tawbn item, bool dynamic, out int stride)
        {
            // stride is set to 0 first, so every early null return still leaves the out parameter
            // assigned.
            stride = 0;
            if (item == null) { return null; }
            int bufferSize = 0;
            tavsr info = item as tavsr;
            tavsn buffer = existingBuffer as tavsn;
            VertexFormat vertexFormat;

            // The source arrays are tried in the order rbelf, rbekl, rbelk, and only the first one
            // that is set is copied. Here each vertex takes 12 bytes, so 100 vertices need 1200
            // bytes.
            if (info.rbelf != null)
            {
                vertexFormat = tavsw.rbfbd;
                bufferSize = info.rbelf.Length * 12;
                stride = 12;
            }
            else if (info.rbekl != null)
            {
                vertexFormat = tavsz.rbfbd;
                bufferSize = info.rbekl.Length * rbepp;
                stride = rbepp;
            }
            else if (info.rbelk != null)
            {
                vertexFormat = VertexFormat.PositionRhw | VertexFormat.Diffuse | VertexFormat.Texture1;
                bufferSize = info.rbelk.Length * tavtq.rbfbe;
                stride = tavtq.rbfbe;
            }
            else
                return null;

            // An empty source array gives a size of zero, and no buffer is created or returned.
            if (bufferSize <= 0)
            {
                return null;
            }

            bool createBuffer = false;

            // An existing buffer is reused when the capacity recorded in its Tag is at least the
            // size needed. Otherwise it goes to rbesq and is replaced. For example, a buffer with
            // capacity 1200 is reused for 600 bytes but replaced for 2400.
            if (buffer != null)
            {
                if (((tavtb)buffer.Tag).rbfbi < bufferSize)
                {
                    rbesq(buffer);
                    buffer = null;
                    createBuffer = true;
                }
            }
            else if (info.rbelf != null ||
                     info.rbekl != null ||
                     info.rbelk != null)
            {
                // One of the three arrays is always set at this point, so a missing buffer is
                // always created.
                createBuffer = true;
            }

            if (createBuffer == true)
            {
                // Dynamic buffers and buffers for a WPF control go in Pool.Default. All others go
                // in Pool.Managed, which Direct3D 9 restores on its own after a device reset.
                if (dynamic == true)
                {
                    buffer = new tavsn(this, rbeph, bufferSize, Usage.Dynamic | Usage.WriteOnly, vertexFormat, Pool.Default);
                }
                else if (m_bIsWPFControl == true)
                {
                    buffer = new tavsn(this, rbeph, bufferSize, Usage.WriteOnly, vertexFormat, Pool.Default);
                }
                else
                {
                    buffer = new tavsn(this, rbeph, bufferSize, Usage.WriteOnly, vertexFormat, Pool.Managed);
                }

                // The new buffer's capacity in bytes is stored in its Tag. Later calls compare
                // against it for reuse and use it as the lock size.
                tavtb newBufferInfo = new tavtb();
                newBufferInfo.rbfbi = bufferSize;
                buffer.Tag = newBufferInfo;

                // The new buffer is passed to rbety before anything is written into it.
                rbety(buffer);
            }

            tavtb bufferInfo = (tavtb)buffer.Tag;
            int lockSize = bufferInfo.rbfbi;
            bufferInfo.rbfbj = 0;//0 before copying to buffer(locked)

            #region Buffer copying

            // The whole recorded capacity is locked, and the array is written from offset 0. A
            // reused, larger buffer keeps stale bytes past the new data. Only the vertex count
            // stored afterwards limits what the draw methods read.
            if (info.rbelf != null)
            {
                using (DataStream stream = buffer.Lock(0, lockSize, LockFlags.None))
                {
                    stream.WriteRange(info.rbelf);
                    buffer.Unlock();
                }
                // rbfbj holds the number of vertices, not bytes. The draw methods divide it by 3
                // or 2 to get primitive counts.
                bufferInfo.rbfbj = info.rbelf.Length;
            }
            else if (info.rbekl != null)
            {
                using (DataStream stream = buffer.Lock(0, lockSize, LockFlags.None))
                {
                    stream.WriteRange(info.rbekl);
                    buffer.Unlock();
                }
                bufferInfo.rbfbj = info.rbekl.Length;
            }
            else if (info.rbelk != null)
            {
                using (DataStream stream = buffer.Lock(0, lockSize, LockFlags.None))
                {
                    stream.WriteRange(info.rbelk);
                    buffer.Unlock();
                }
                bufferInfo.rbfbj = info.rbelk.Length;
            }

            #endregion Buffer copying

            return buffer;
        }




        /// <summary>
        /// Renders primitives from cached vertex information
        /// </summary>
        /// <param name="vertexBuffer">DirectX vertex buffer</param>
        /// <param name="item">Graphics item holding the primitive type</param>
        /// <param name="stride">Vertex size</param>
        /// <returns></returns>
        public override bool rbesg(object vertexBuffer, tawbn item, int stride)
        {
            // The primitive type comes from the item, which must be a tavsr, and drawing is
            // delegated to the overload below.
            tavss bufferType = (item as tavsr).rbekj;
            return rbesg(vertexBuffer, bufferType, stride);
        }

        /// <summary>
        /// Binds the buffer to stream 0 and draws all vertices recorded in its Tag. The vertex
        /// declaration is not changed here, so whichever one was set last applies. A type not
        /// handled below draws nothing but still returns true.
        /// </summary>
        bool rbesg(object vertexBuffer, tavss bufferType, int stride)
        {
            VertexBuffer buffer = vertexBuffer as VertexBuffer; if (buffer == null) { return false; }
            rbeph.SetStreamSource(0, buffer, 0, stride);

            // The count comes from the tavtb that rbrbg stored in the Tag, so only buffers made
            // there can be drawn. For example, 300 vertices as a triangle list give 100 triangles.
            int vertexCount = ((tavtb)buffer.Tag).rbfbj;

            if (bufferType == tavss.rbelq)
            {
                rbeph.DrawPrimitives(SharpDX.Direct3D9.PrimitiveType.TriangleList, 0, vertexCount / 3);
            }
            else if (bufferType == tavss.rbelm)
            {
                rbeph.DrawPrimitives(SharpDX.Direct3D9.PrimitiveType.LineList, 0, vertexCount / 2); //primitive = (number of vertices / 2);
            }
            else if (bufferType == tavss.rbeln)
            {
                rbeph.DrawPrimitives(SharpDX.Direct3D9.PrimitiveType.LineStrip, 0, vertexCount - 1); //primitive = number of vertices - 1;
            }

            return true;
        }

        /// <summary>
        /// Renders primitives from cached vertex and index information
        /// </summary>
        /// <param name="vertexBufferObject">DirectX vertex buffer</param>
        /// <param name="indexBufferObject">DirectX index buffer</param>
        /// <param name="bufferType">Primitive type</param>
        /// <param name="stride">Vertex size</param>
        /// <returns></returns>
        public override bool rbrbh(object vertexBufferObject, object indexBufferObject, int bufferType, int stride)
        {
            // bufferType arrives as an int and is cast to tavss, so its value must match that
            // enum.
            VertexBuffer vertexBuffer = vertexBufferObject as VertexBuffer;
            IndexBuffer indexBuffer = indexBufferObject as IndexBuffer;
            tavss type = (tavss)bufferType;

            if (vertexBuffer == null)
            {
                return false;
            }

            // Without an index buffer, this falls back to the non-indexed draw of the same type
            // and stride.
            if (indexBuffer == null)
            {
                return rbesg(vertexBuffer, type, stride);
            }

            // The index count also comes from a tavtb in the index buffer's Tag. Every three
            // indices make one triangle; for example, 600 indices draw 200 triangles over
            // vertexCount vertices.
            rbeph.SetStreamSource(0, vertexBuffer, 0, stride);
            rbeph.Indices = indexBuffer;

            int vertexCount = ((tavtb)vertexBuffer.Tag).rbfbj;
            int indexCount = ((tavtb)indexBuffer.Tag).rbfbj;  //Number of indexes in index buffer

            // Each supported type sets its own vertex declaration before the indexed draw.
            if (type == tavss.rbelq)
            {
                rbeph.VertexDeclaration = rbeok;
                rbeph.DrawIndexedPrimitive(SharpDX.Direct3D9.PrimitiveType.TriangleList, 0, 0, vertexCount, 0, indexCount / 3);
                // The device's index buffer is cleared after the draw, so it is not left bound for
                // later non-indexed calls.
                rbeph.Indices = null;
            }
            else if (type == tavss.rbelt)
            {
                rbeph.VertexDeclaration = rbeoo;
                rbeph.DrawIndexedPrimitive(SharpDX.Direct3D9.PrimitiveType.TriangleList, 0, 0, vertexCount, 0, indexCount / 3);
                rbeph.Indices = null;
            }
            else
            {
                // For an unsupported type, the bound index buffer is cleared, nothing is drawn and
                // false is returned.
                rbeph.Indices = null;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Renders primitives from cached vertex and index information
        /// </summary>
        /// <param name="item">Buffer object of complete vertex information</param>
        /// <returns></returns>
        public override bool rbrbi(tawbn item)
        {
            // Both the vertex buffer and the index buffer must be present in the tavsq item. If
            // either is missing, nothing is bound and false is returned.
            tavsq info = item as tavsq;
            if (info == null || info.rbekr == null || info.rbekq == null) { return false; }
            VertexBuffer vertexBuffer = info.rbekr; IndexBuffer indexBuffer = info.rbekq; tavvy bufferType = info.rbekj;
            int stride = 0;
            // The stride comes from the buffer type rather than from a caller value: 28 bytes for
            // rbelq, tavtj.rbfbe for rbelt, and 16 bytes for anything else.
            if (bufferType == tavvy.rbelq)
            {
                stride = 28;
            }
            else if (bufferType == tavvy.rbelt)
            {
                stride = tavtj.rbfbe;
            }
            else
            {
                stride = 16;
            }
            // Stream and indices are bound before the type check. An unsupported type still
            // returns false, after clearing the indices.
            rbeph.SetStreamSource(0, vertexBuffer, 0, stride);
            rbeph.Indices = indexBuffer;

            int vertexCount = ((tavtb)vertexBuffer.Tag).rbfbj;
            int indexCount = ((tavtb)indexBuffer.Tag).rbfbj;

            // This path uses the same indexed triangle-list draw as rbrbh. For rbelt, however, the
            // declaration set here is rbeop, not rbeoo.
            if (bufferType == tavvy.rbelq)
            {
                rbeph.VertexDeclaration = rbeok;
                rbeph.DrawIndexedPrimitive(SharpDX.Direct3D9.PrimitiveType.TriangleList, 0, 0, vertexCount, 0, indexCount / 3);
                rbeph.Indices = null;
            }
            else if (bufferType == tavvy.rbelt)
            {
                rbeph.VertexDeclaration = rbeop;
                rbeph.DrawIndexedPrimitive(SharpDX.Direct3D9.PrimitiveType.TriangleList, 0, 0, vertexCount, 0, indexCount / 3);
                rbeph.Indices = null;
            }
            else
            {
                rbeph.Indices = null;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Renders primitives from cached vertex information
        /// </summary>
        /// <param name="vertexBufferObject">DirectX vertex buffer</param>
        /// <param name="bufferType">Primitive type</param>
        /// <returns></returns>
        public override bool rbrbj(object vertexBufferObject, tavvy bufferType)
        {
            // Draws the whole recorded vertex count from one buffer without indices. Only rbelq
            // gets a 28-byte stride; every other type uses 16.
            VertexBuffer vertexBuffer = vertexBufferObject as VertexBuffer; if (vertexBuffer == null) { return false; }
            int stride = 0;
            if (bufferType == tavvy.rbelq)
            {
                stride = 28;
            }
            else
            {
                stride = 16;
            }
            // The stream is bound before the type is checked, so for an unsupported type the
            // buffer stays bound even though false is returned.
            rbeph.SetStreamSource(0, vertexBuffer, 0, stride);
            int vertexCount = ((tavtb)vertexBuffer.Tag).rbfbj;

            if (bufferType == tavvy.rbelq)
            {
                rbeph.VertexDeclaration = rbeok;
                rbeph.DrawPrimitives(SharpDX.Direct3D9.PrimitiveType.TriangleList, 0, vertexCount / 3);
            }
            else if (bufferType == tavvy.rbelr)
            {
                // rbelr is drawn as a triangle list like rbelq but with the rbeol declaration.
                rbeph.VertexDeclaration = rbeol;
                rbeph.DrawPrimitives(SharpDX.Direct3D9.PrimitiveType.TriangleList, 0, vertexCount / 3); //primitive = number of vertexes/3 (Triangle List)
            }
            else if (bufferType == tavvy.rbelm)
            {
                // rbelm and LineValue both draw line lists and differ only in the declaration they
                // set.
                rbeph.VertexDeclaration = rbeom;
                rbeph.DrawPrimitives(SharpDX.Direct3D9.PrimitiveType.LineList, 0, vertexCount / 2); //primitive = (number of vertices / 2);
            }
            else if (bufferType == tavvy.LineValue)
            {
                rbeph.VertexDeclaration = rbeon;
                rbeph.DrawPrimitives(SharpDX.Direct3D9.PrimitiveType.LineList, 0, vertexCount / 2); //primitive = (number of vertices / 2);
            }
            else if (bufferType == tavvy.rbeln)
            {
                // A strip of n vertices draws n-1 segments, so a buffer holding one vertex draws
                // none.
                rbeph.VertexDeclaration = rbeom;
                rbeph.DrawPrimitives(SharpDX.Direct3D9.PrimitiveType.LineStrip, 0, vertexCount - 1); //primitive = number of vertices - 1;
            }
            else
            {
                return false;
            }

            return true;
        }
    }
}
