/*
 * Builds Direct3D 11 triangle lists for a rectangle rotated about an anchor point, with an
 * optional gradient border band and, in the second method, a gradient fill. Both methods place the
 * four corners in a local frame whose origin is the anchor. They derive an inset or outset corner
 * ring from the border width, then rotate and translate every ring with one world matrix. The
 * vertices, each carrying a packed ARGB color, are uploaded as a TriangleList through
 * UpdateVertexBuffer and drawn by DrawWithDrawData. Anti-aliasing is turned on just for angles
 * that are not multiples of 90 degrees and is put back to its prior state after drawing.
 */
using ElvaRo.RenderingEngine;
using System;
using ElvaRo.RenderingDefinitions;
using SharpDX;
using SharpDX.Direct3D11;
using SharpDX.Direct3D;
using System.Windows.Media;
using System.Runtime.CompilerServices;
using System.Windows.Interop;
using SD = System.Drawing;
using SM = ElvaRo.RenderingDefinitions;

namespace ElvaRo.RenderingEngine11
{
    internal partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
    {
        /// <summary>
        /// Draws only the border band, with no fill, for rect rotated by angle degrees, placing the
        /// rectangle's anchor point at the middle of rect. It returns RectangleRD.Empty on every
        /// path, including the early exits for no device and no border band.
        /// </summary>
        public override RectangleRD DrawRotatedBorder(RectangleRD rect, PointFloat anchor, double angle, BorderType borderStyle, float borderW, ColorRD colorBorderStart, ColorRD colorBorderStop)
        {
            RectangleRD rectBounding = RectangleRD.Empty;
            if (m_device == null)
            {
                return rectBounding;
            }

            var w = rect.Width;
            var h = rect.Height;

            // The translation target is the middle of rect, so with anchor (0.5, 0.5) the rotated
            // shape stays centered where rect was; for rect (10, 20, 100, 40) this point is (60,
            // 40).
            var center = new PointFloat(rect.X + w / 2, rect.Y + h / 2);
            // Degrees become radians and the sign is flipped before RotationZ; angle 90 gives
            // about -1.5708.
            var ang = -(float)((Math.PI / 180d) * angle);

            var v_certer = new Vector2(center.X, center.Y);
            var n = 4;

            var v0 = new SharpDX.Vector2[n];

            // noRotation holds only for a centered anchor and a multiple of 90; 45 % 90 is 45, so
            // 45 degrees takes the anchor branch, while 180 % 90 is 0.
            bool noRotation = anchor.X == 0.5f && anchor.Y == 0.5f && angle % 90d == 0;

            // Corner order is top-left, top-right, bottom-right, bottom-left in local y-down
            // terms, each offset so the anchor sits at the origin; with anchor (0, 0), w = 100 and
            // h = 40 the corners are (0,0), (100,0), (100,40), (0,40).
            if (!noRotation)
            {
                v0[0].X = -anchor.X * w;
                v0[0].Y = -anchor.Y * h;
                v0[1].X = (1 - anchor.X) * w;
                v0[1].Y = -anchor.Y * h;
                v0[2].X = (1 - anchor.X) * w;
                v0[2].Y = (1 - anchor.Y) * h;
                v0[3].X = -anchor.X * w;
                v0[3].Y = (1 - anchor.Y) * h;
            }
            else
            {
                // These are the values the anchor formula yields for anchor (0.5, 0.5): corners at
                // plus or minus half the width and height. The world matrix below still applies
                // the rotation to them.
                v0[0].X = -w / 2;
                v0[0].Y = -h / 2;
                v0[1].X = (1 - 0.5f) * w;
                v0[1].Y = -0.5f * h;
                v0[2].X = (1 - 0.5f) * w;
                v0[2].Y = (1 - 0.5f) * h;
                v0[3].X = -0.5f * w;
                v0[3].Y = (1 - 0.5f) * h;
            }

            Vector2[] drawPathOuter = null;
            Vector2[] drawPathinner = null;

            // At most one extra ring is built: Inner pulls each corner in by borderW on both axes,
            // Outer pushes it out. Any other style, or a borderW of zero or less, leaves both
            // rings null.
            if (borderStyle == BorderType.Inner && borderW > 0)
            {
                drawPathinner = new Vector2[n];

                // The inset is applied in the unrotated local frame, so after rotation the band
                // keeps a width of exactly borderW along every side.
                drawPathinner[0].X = v0[0].X + borderW;
                drawPathinner[0].Y = v0[0].Y + borderW;
                drawPathinner[1].X = v0[1].X - borderW;
                drawPathinner[1].Y = v0[1].Y + borderW;
                drawPathinner[2].X = v0[2].X - borderW;
                drawPathinner[2].Y = v0[2].Y - borderW;
                drawPathinner[3].X = v0[3].X + borderW;
                drawPathinner[3].Y = v0[3].Y - borderW;
            }
            else if (borderStyle == BorderType.Outer && borderW > 0)
            {
                drawPathOuter = new Vector2[n];

                drawPathOuter[0].X = v0[0].X - borderW;
                drawPathOuter[0].Y = v0[0].Y - borderW;
                drawPathOuter[1].X = v0[1].X + borderW;
                drawPathOuter[1].Y = v0[1].Y - borderW;
                drawPathOuter[2].X = v0[2].X + borderW;
                drawPathOuter[2].Y = v0[2].Y + borderW;
                drawPathOuter[3].X = v0[3].X - borderW;
                drawPathOuter[3].Y = v0[3].Y + borderW;
            }

            // With SharpDX row vectors this product rotates about the local origin first and then
            // moves the result to v_certer. Swapping the factors would swing the shape around the
            // world origin instead.
            var world = SharpDX.Matrix.RotationZ(ang) * SharpDX.Matrix.Translation(v_certer.X, v_certer.Y, 0);

            // The transform runs in place, overwriting local corners with world positions. Every
            // ring uses the same matrix so the rings stay aligned.
            Vector2.TransformCoordinate(v0, ref world, v0);
            if (drawPathOuter != null)
            {
                Vector2.TransformCoordinate(drawPathOuter, ref world, drawPathOuter);
            }

            if (drawPathinner != null)
            {
                Vector2.TransformCoordinate(drawPathinner, ref world, drawPathinner);
            }

            // Each side of the band is two triangles, so one ring adds 8 triangles at 3 vertices
            // each. That gives 24 vertices with a border and 0 without.
            int cnt = 0;
            if (drawPathOuter != null)
            {
                cnt += 8;
            }

            if (drawPathinner != null)
            {
                cnt += 8;
            }

            var v2tc = new Vector2ColorInt[cnt * 3];

            int k = 0;
            Vector2[] drawPathInside = null;
            Vector2[] drawPathOutside = null;

            // Pairs the rings so the band lies between drawPathInside and drawPathOutside: for
            // Inner the original corners form the outside edge, for Outer the inside edge. Outer
            // with borderW of zero or less, or any other style, leaves drawPathOutside null and
            // skips the band.
            if (borderStyle == BorderType.Inner && borderW > 0)
            {
                drawPathInside = drawPathinner;
                drawPathOutside = v0;
            }
            else if (borderStyle == BorderType.Outer)
            {
                drawPathInside = v0;
                drawPathOutside = drawPathOuter;
            }
            else
            {
                drawPathInside = v0;
            }

            // Vertices are not shared between triangles, so one corner can take a different color
            // on each side it touches. On the top and left sides colorBorderStart is on the
            // outside edge and colorBorderStop on the inside; on the right and bottom sides these
            // are swapped.
            if (drawPathOutside != null)
            {
                var colBorderStart = colorBorderStart.ToArgb();
                var colBorderStop = colorBorderStop.ToArgb();

                // Top side: two triangles spanning outside corners 0–1 and inside corners 0–1.
                v2tc[k].Color = colBorderStart; v2tc[k].X = drawPathOutside[0].X; v2tc[k++].Y = drawPathOutside[0].Y;
                v2tc[k].Color = colBorderStop; v2tc[k].X = drawPathInside[1].X; v2tc[k++].Y = drawPathInside[1].Y;
                v2tc[k].Color = colBorderStop; v2tc[k].X = drawPathInside[0].X; v2tc[k++].Y = drawPathInside[0].Y;
                v2tc[k].Color = colBorderStart; v2tc[k].X = drawPathOutside[0].X; v2tc[k++].Y = drawPathOutside[0].Y;
                v2tc[k].Color = colBorderStart; v2tc[k].X = drawPathOutside[1].X; v2tc[k++].Y = drawPathOutside[1].Y;
                v2tc[k].Color = colBorderStop; v2tc[k].X = drawPathInside[1].X; v2tc[k++].Y = drawPathInside[1].Y;

                // Right side, between corners 1 and 2, with colorBorderStart on the inside edge.
                v2tc[k].Color = colBorderStart; v2tc[k].X = drawPathInside[1].X; v2tc[k++].Y = drawPathInside[1].Y;
                v2tc[k].Color = colBorderStop; v2tc[k].X = drawPathOutside[1].X; v2tc[k++].Y = drawPathOutside[1].Y;
                v2tc[k].Color = colBorderStart; v2tc[k].X = drawPathInside[2].X; v2tc[k++].Y = drawPathInside[2].Y;
                v2tc[k].Color = colBorderStop; v2tc[k].X = drawPathOutside[1].X; v2tc[k++].Y = drawPathOutside[1].Y;
                v2tc[k].Color = colBorderStop; v2tc[k].X = drawPathOutside[2].X; v2tc[k++].Y = drawPathOutside[2].Y;
                v2tc[k].Color = colBorderStart; v2tc[k].X = drawPathInside[2].X; v2tc[k++].Y = drawPathInside[2].Y;

                // Bottom side, between corners 2 and 3, colored like the right side.
                v2tc[k].Color = colBorderStop; v2tc[k].X = drawPathOutside[2].X; v2tc[k++].Y = drawPathOutside[2].Y;
                v2tc[k].Color = colBorderStart; v2tc[k].X = drawPathInside[3].X; v2tc[k++].Y = drawPathInside[3].Y;
                v2tc[k].Color = colBorderStart; v2tc[k].X = drawPathInside[2].X; v2tc[k++].Y = drawPathInside[2].Y;
                v2tc[k].Color = colBorderStop; v2tc[k].X = drawPathOutside[2].X; v2tc[k++].Y = drawPathOutside[2].Y;
                v2tc[k].Color = colBorderStop; v2tc[k].X = drawPathOutside[3].X; v2tc[k++].Y = drawPathOutside[3].Y;
                v2tc[k].Color = colBorderStart; v2tc[k].X = drawPathInside[3].X; v2tc[k++].Y = drawPathInside[3].Y;

                // Left side, between corners 3 and 0, colored like the top side.
                v2tc[k].Color = colBorderStart; v2tc[k].X = drawPathOutside[0].X; v2tc[k++].Y = drawPathOutside[0].Y;
                v2tc[k].Color = colBorderStop; v2tc[k].X = drawPathInside[0].X; v2tc[k++].Y = drawPathInside[0].Y;
                v2tc[k].Color = colBorderStart; v2tc[k].X = drawPathOutside[3].X; v2tc[k++].Y = drawPathOutside[3].Y;
                v2tc[k].Color = colBorderStop; v2tc[k].X = drawPathInside[0].X; v2tc[k++].Y = drawPathInside[0].Y;
                v2tc[k].Color = colBorderStop; v2tc[k].X = drawPathInside[3].X; v2tc[k++].Y = drawPathInside[3].Y;
                v2tc[k].Color = colBorderStart; v2tc[k].X = drawPathOutside[3].X; v2tc[k++].Y = drawPathOutside[3].Y;
            }

            // With no band there is nothing to upload, so the method returns before touching
            // anti-aliasing or the cached draw data.
            if (v2tc.Length == 0)
            {
                return rectBounding;
            }

            // The current anti-alias setting is captured first so it can be restored once the draw
            // is done.
            var antialiasEnabled = m_AntiAliasState == RenderingEngineBase.AntialiasState.Enabled;

            // Only a non-right-angle rotation gives slanted edges; for 0, 90, 180 or -90 the
            // remainder is zero and the setting is left alone.
            if (angle % 90d != 0)
            {
                EnableAntiAlias(true);
            }

            // The draw data lives in a field and is reused across calls. Only the first call sets
            // topology, stride and vector source.
            if (m_drawDataDrawRotatedBorder == null)
            {
                m_drawDataDrawRotatedBorder = new DrawData11(this);
                m_drawDataDrawRotatedBorder.PrimitiveTopology = global::SharpDX.Direct3D.PrimitiveTopology.TriangleList;
                m_drawDataDrawRotatedBorder.V2CI = v2tc;
                m_drawDataDrawRotatedBorder.VertexCount = v2tc.Length;
                // Stride 12 covers one vertex of two float coordinates and a packed color,
                // assuming four bytes each.
                m_drawDataDrawRotatedBorder.VertexStride = 12;
                m_drawDataDrawRotatedBorder.CurrentVectorSource = DrawData11.VectorSource.V2CI;
                UpdateVertexBuffer(ref m_drawDataDrawRotatedBorder, false);
            }
            else
            {
                // Later calls swap in this call's vertex array and count and mark the data dirty
                // before UpdateVertexBuffer, so the buffer is rebuilt from the new vertices.
                m_drawDataDrawRotatedBorder.V2CI = v2tc;
                m_drawDataDrawRotatedBorder.VertexCount = v2tc.Length;
                m_drawDataDrawRotatedBorder.MarkVertexDataDirty();
                UpdateVertexBuffer(ref m_drawDataDrawRotatedBorder, false);
            }

            DrawWithDrawData(m_drawDataDrawRotatedBorder);

            // Restores the captured state, guarded by the same test so right-angle calls never
            // change it.
            if (angle % 90d != 0)
            {
                EnableAntiAlias(antialiasEnabled);
            }

            return rectBounding;
        }

        /// <summary>
        /// Draws a rotated rectangle whose anchor point lands on location, filled with a two-color
        /// gradient, plus an optional border band built as in DrawRotatedBorder. It returns the
        /// axis-aligned bounds of the rotated fill quad.
        /// </summary>
        public override RectangleRD DrawRotatedRectBordered(PointFloat anchor, PointFloat location, SizeFloat size, ColorRD colorStart, ColorRD colorStop, Direction fillDirection, double angle, BorderType borderStyle, float borderW, ColorRD colorBorderStart, ColorRD colorBorderStop)
        {
            RectangleRD rectBounding = RectangleRD.Empty;
            if (m_device == null)
            {
                return rectBounding;
            }

            var w = size.Width;
            var h = size.Height;

            var ang = -(float)((Math.PI / 180d) * angle);

            // Here location is the pivot itself: anchor (0, 0) turns the shape about its top-left
            // corner, and (0.5, 0.5) about its middle.
            var v_certer = new Vector2(location.X, location.Y);
            var n = 4;

            var v0 = new SharpDX.Vector2[n];
            v0[0].X = -anchor.X * w;
            v0[0].Y = -anchor.Y * h;
            v0[1].X = (1- anchor.X) * w;
            v0[1].Y = -anchor.Y * h;
            v0[2].X = (1- anchor.X) * w;
            v0[2].Y = (1- anchor.Y) * h;
            v0[3].X = -anchor.X * w;
            v0[3].Y = (1- anchor.Y) * h;

            Vector2[] drawPathOuter = null;
            Vector2[] drawPathinner = null;

            if (borderStyle == BorderType.Inner && borderW>0)
            {
                drawPathinner = new Vector2[n];

                drawPathinner[0].X = v0[0].X + borderW;
                drawPathinner[0].Y = v0[0].Y + borderW;
                drawPathinner[1].X = v0[1].X - borderW;
                drawPathinner[1].Y = v0[1].Y + borderW;
                drawPathinner[2].X = v0[2].X - borderW;
                drawPathinner[2].Y = v0[2].Y - borderW;
                drawPathinner[3].X = v0[3].X + borderW;
                drawPathinner[3].Y = v0[3].Y - borderW;
            }
            else if (borderStyle == BorderType.Outer && borderW > 0)
            {
                drawPathOuter = new Vector2[n];

                drawPathOuter[0].X = v0[0].X - borderW;
                drawPathOuter[0].Y = v0[0].Y - borderW;
                drawPathOuter[1].X = v0[1].X + borderW;
                drawPathOuter[1].Y = v0[1].Y - borderW;
                drawPathOuter[2].X = v0[2].X + borderW;
                drawPathOuter[2].Y = v0[2].Y + borderW;
                drawPathOuter[3].X = v0[3].X - borderW;
                drawPathOuter[3].Y = v0[3].Y + borderW;
            }

            var world = SharpDX.Matrix.RotationZ(ang) * SharpDX.Matrix.Translation(v_certer.X, v_certer.Y, 0);

            Vector2.TransformCoordinate(v0, ref world, v0);
            if (drawPathOuter != null)
            {
                Vector2.TransformCoordinate(drawPathOuter, ref world, drawPathOuter);
            }

            if (drawPathinner != null)
            {
                Vector2.TransformCoordinate(drawPathinner, ref world, drawPathinner);
            }

            // Starts at 2 for the fill quad's two triangles, so the array holds 6 vertices without
            // a border and 30 with one.
            int cnt = 2;
            if (drawPathOuter != null)
            {
                cnt += 8;
            }

            if (drawPathinner != null)
            {
                cnt += 8;
            }

            var v2tc = new Vector2ColorInt[cnt * 3];

            var colStart = colorStart.ToArgb();
            var colEnd = colorStop.ToArgb();
            // Direction.None makes both colors equal, which gives a solid fill.
            if (fillDirection == Direction.None)
            {
                colEnd = colStart;
            }

            // These four values color fill corners 0, 1, 2 and 3 as down_start, up_start, up_end
            // and down_end. Any direction not tested below keeps these defaults, which match Down.
            var down_start = colStart;
            var down_end = colEnd;
            var up_start = colStart;
            var up_end = colEnd;
            // Down and Vertical give the top edge (corners 0 and 1) colorStart and corners 2 and 3
            // colorStop, a top-to-bottom gradient in the unrotated frame.
            if (fillDirection == Direction.Down || fillDirection == Direction.Vertical)
            {
                down_start = colStart;
                down_end = colEnd;
                up_start = colStart;
                up_end = colEnd;
            }
            else if (fillDirection == Direction.Up)
            {
                // Up reverses that, putting colorStop on the top edge.
                down_start = colEnd;
                down_end = colStart;
                up_start = colEnd;
                up_end = colStart;
            }
            else if (fillDirection == Direction.Right || fillDirection == Direction.Horizontal)
            {
                // Right and Horizontal give the left edge (corners 0 and 3) colorStart and corners
                // 1 and 2 colorStop.
                down_start = colStart;
                down_end = colStart;
                up_start = colEnd;
                up_end = colEnd;
            }
            else if (fillDirection == Direction.Left)
            {
                // Left reverses the horizontal case.
                down_start = colEnd;
                down_end = colEnd;
                up_start = colStart;
                up_end = colStart;
            }

                int k = 0;
            Vector2[] drawPathInside = null;
            Vector2[] drawPathOutside = null;
            
            // The fill always uses drawPathInside, so an Inner border shrinks the fill to inside
            // the band, while an Outer border leaves the fill at full size with the band around
            // it.
            if (borderStyle == BorderType.Inner && borderW>0)
            {
                drawPathInside = drawPathinner;
                drawPathOutside = v0;
            }
            else if (borderStyle == BorderType.Outer)
            {
                drawPathInside = v0;
                drawPathOutside = drawPathOuter;
            }
            else
            {
                drawPathInside = v0;
            }

            // Bounds cover only the four transformed fill corners, not the band. For w = 100, h =
            // 50, anchor (0, 0), location (10, 20) and angle 0 they are (10, 20, 100, 50). With
            // Inner and borderW 5 the corners move in to (15, 25)–(105, 65), giving (15, 25, 90,
            // 40).
            float minX = float.MaxValue;
            float maxX = float.MinValue;
            float minY = float.MaxValue;
            float maxY = float.MinValue;
            for (int i = 0; i < n; i++)
            {
                if (drawPathInside[i].X < minX)
                {
                    minX = drawPathInside[i].X;
                }

                if (drawPathInside[i].X > maxX)
                {
                    maxX = drawPathInside[i].X;
                }
                if (drawPathInside[i].Y < minY)
                {
                    minY = drawPathInside[i].Y;
                }

                if (drawPathInside[i].Y > maxY)
                {
                    maxY = drawPathInside[i].Y;
                }
            }

            rectBounding = new RectangleRD(minX, minY, maxX - minX, maxY - minY);

            // Fill quad as triangles 0-1-2 and 2-3-0, written first so the band's triangles start
            // at index 6.
            v2tc[k].Color = down_start; v2tc[k].X = drawPathInside[0].X; v2tc[k++].Y = drawPathInside[0].Y;
            v2tc[k].Color = up_start; v2tc[k].X = drawPathInside[1].X; v2tc[k++].Y = drawPathInside[1].Y;
            v2tc[k].Color = up_end; v2tc[k].X = drawPathInside[2].X; v2tc[k++].Y = drawPathInside[2].Y;

            v2tc[k].Color = up_end; v2tc[k].X = drawPathInside[2].X; v2tc[k++].Y = drawPathInside[2].Y;
            v2tc[k].Color = down_end; v2tc[k].X = drawPathInside[3].X; v2tc[k++].Y = drawPathInside[3].Y;
            v2tc[k].Color = down_start; v2tc[k].X = drawPathInside[0].X; v2tc[k++].Y = drawPathInside[0].Y;

            // Band triangles and colors follow the same layout as in DrawRotatedBorder.
            if (drawPathOutside != null)
            {
                var colBorderStart = colorBorderStart.ToArgb();
                var colBorderStop = colorBorderStop.ToArgb();

                v2tc[k].Color = colBorderStart; v2tc[k].X = drawPathOutside[0].X; v2tc[k++].Y = drawPathOutside[0].Y;
                v2tc[k].Color = colBorderStop; v2tc[k].X = drawPathInside[1].X; v2tc[k++].Y = drawPathInside[1].Y;
                v2tc[k].Color = colBorderStop; v2tc[k].X = drawPathInside[0].X; v2tc[k++].Y = drawPathInside[0].Y;
                v2tc[k].Color = colBorderStart; v2tc[k].X = drawPathOutside[0].X; v2tc[k++].Y = drawPathOutside[0].Y;
                v2tc[k].Color = colBorderStart; v2tc[k].X = drawPathOutside[1].X; v2tc[k++].Y = drawPathOutside[1].Y;
                v2tc[k].Color = colBorderStop; v2tc[k].X = drawPathInside[1].X; v2tc[k++].Y = drawPathInside[1].Y;

                v2tc[k].Color = colBorderStart; v2tc[k].X = drawPathInside[1].X; v2tc[k++].Y = drawPathInside[1].Y;
                v2tc[k].Color = colBorderStop; v2tc[k].X = drawPathOutside[1].X; v2tc[k++].Y = drawPathOutside[1].Y;
                v2tc[k].Color = colBorderStart; v2tc[k].X = drawPathInside[2].X; v2tc[k++].Y = drawPathInside[2].Y;
                v2tc[k].Color = colBorderStop; v2tc[k].X = drawPathOutside[1].X; v2tc[k++].Y = drawPathOutside[1].Y;
                v2tc[k].Color = colBorderStop; v2tc[k].X = drawPathOutside[2].X; v2tc[k++].Y = drawPathOutside[2].Y;
                v2tc[k].Color = colBorderStart; v2tc[k].X = drawPathInside[2].X; v2tc[k++].Y = drawPathInside[2].Y;

                v2tc[k].Color = colBorderStop; v2tc[k].X = drawPathOutside[2].X; v2tc[k++].Y = drawPathOutside[2].Y;
                v2tc[k].Color = colBorderStart; v2tc[k].X = drawPathInside[3].X; v2tc[k++].Y = drawPathInside[3].Y;
                v2tc[k].Color = colBorderStart; v2tc[k].X = drawPathInside[2].X; v2tc[k++].Y = drawPathInside[2].Y;
                v2tc[k].Color = colBorderStop; v2tc[k].X = drawPathOutside[2].X; v2tc[k++].Y = drawPathOutside[2].Y;
                v2tc[k].Color = colBorderStop; v2tc[k].X = drawPathOutside[3].X; v2tc[k++].Y = drawPathOutside[3].Y;
                v2tc[k].Color = colBorderStart; v2tc[k].X = drawPathInside[3].X; v2tc[k++].Y = drawPathInside[3].Y;

                v2tc[k].Color = colBorderStart; v2tc[k].X = drawPathOutside[0].X; v2tc[k++].Y = drawPathOutside[0].Y;
                v2tc[k].Color = colBorderStop; v2tc[k].X = drawPathInside[0].X; v2tc[k++].Y = drawPathInside[0].Y;
                v2tc[k].Color = colBorderStart; v2tc[k].X = drawPathOutside[3].X; v2tc[k++].Y = drawPathOutside[3].Y;
                v2tc[k].Color = colBorderStop; v2tc[k].X = drawPathInside[0].X; v2tc[k++].Y = drawPathInside[0].Y;
                v2tc[k].Color = colBorderStop; v2tc[k].X = drawPathInside[3].X; v2tc[k++].Y = drawPathInside[3].Y;
                v2tc[k].Color = colBorderStart; v2tc[k].X = drawPathOutside[3].X; v2tc[k++].Y = drawPathOutside[3].Y;
            }

            var antialiasEnabled = m_AntiAliasState == RenderingEngineBase.AntialiasState.Enabled;

            if (angle % 90d != 0)
            {
                EnableAntiAlias(true);
            }

            // A fresh DrawData11 is built for each call, unlike the cached one in
            // DrawRotatedBorder, and is disposed right after drawing.
            var drawData11 = new DrawData11(this);
            drawData11.PrimitiveTopology = global::SharpDX.Direct3D.PrimitiveTopology.TriangleList;
            drawData11.V2CI = v2tc;
            drawData11.VertexCount = v2tc.Length;
            drawData11.VertexStride = 12;
            drawData11.CurrentVectorSource = DrawData11.VectorSource.V2CI;
            UpdateVertexBuffer(ref drawData11, false);

            DrawWithDrawData(drawData11);
            DrawData.Dispose(drawData11);

            // Restores the anti-alias state captured before the draw, only when it was changed.
            if (angle % 90d != 0)
            {
                EnableAntiAlias(antialiasEnabled);
            }

            // Returns the fill bounds computed earlier, in the same coordinate space as location.
            return rectBounding;
        }
    }
}
