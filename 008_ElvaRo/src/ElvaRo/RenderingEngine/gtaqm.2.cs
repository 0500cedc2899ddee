/*
 * Builds Direct3D11-ready geometry for a gridded surface, polylines with optional arrow, circle or
 * symbol caps, and dash-textured line segments. xwzfx fills a shared eavep state with one parallel
 * pass per row, then creates or updates dynamic index buffers for the mesh and an optional
 * wireframe, and can hand those resources to the caller's ref slots. The xwzge overloads share
 * layout setup through ceicz or nsotu. They either store points as they are or build vertex lists
 * with ceidc, depending on whether the pattern is gtarz.wsovu. xwzfz moves the polyline's end
 * points back by any arrowhead's length before it passes the points to xwzge.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml.Serialization;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.Utils;
using ElvaRo.WinForms.Charting;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;

namespace ElvaRo.RenderingEngine {
    internal partial class gtaqm : RenderingEngineBase, gtast {
        /// <summary>
        /// Outputs are set to null at the start, so when no geometry is built (fillMode 0, no
        /// asxii/asxij contours and no forceBuild) mesh, wireframe and markers come back null. If
        /// buffer creation fails, bufferFailed is set and mesh stays null, but wireframe may
        /// already have been assigned. vertexStride defaults to 24 and can be overwritten by xwzjc
        /// when resources are stored.
        /// </summary>
        public override void xwzfx(double rangeMin, double rangeMax, bool reverseOrder, int layerIndex, float factorA, float factorB, int rowCount, int columnCount, out gtanv mesh,
                                   out gtanv wireframe, out gtanv markers, int vertexCount, int triangleCount,
                                   out int vertexStride, bool forceBuild, gtasg shadingMode, gtarp fillMode, gtarl contourMode, gtarn paletteMode, bool extraOption, bool buildWireframe, bool showMarkers, int stepCount,
                                   gtati[][] cells,
                                   ref object firstResource, ref object firstView, ref object secondResource, ref object secondView, ref object firstWireView, ref object secondWireView, ref int resourceCount,
                                   ref bool bufferFailed) {
            // The state object carries every input and output array to the per-row worker bifqb,
            // so the parallel row pass reads and writes only through it.
            var state = new eavep();
            state.sflxb = cells;
            state.sflxc = rowCount;
            state.sflxd = fillMode;
            state.sflxe = stepCount;
            state.sflxf = showMarkers;
            state.sflxi = buildWireframe;
            state.sflxj = columnCount;
            markers = null;
            wireframe = null;
            mesh = null;
            vertexStride = 24;
            // Each value is one less than its count; for example 10 rows and 8 columns give 9 and
            // 7.
            state.sflxg = state.sflxc - 1;
            state.sflxh = state.sflxj - 1;
            var directLayout = true;
            // Resources go to the caller's ref slots only for the yvxwz and yvxwy shading modes,
            // and forceBuild always turns this off.
            var storeResources = (shadingMode == gtasg.yvxwz || shadingMode == gtasg.yvxwy) && directLayout;
            if (forceBuild) storeResources = false;
            var hasContours = contourMode == gtarl.asxii || contourMode == gtarl.asxij;
            // Geometry is built only if fillMode is nonzero, contours are requested, or forceBuild
            // is set.
            if ((int) state.sflxd != 0 || hasContours || forceBuild) {
                var layout = new gtaqf(this);
                // The vertex array is sized from the caller's vertexCount, not from the grid
                // dimensions, so the caller must pass a count that matches what bifqb writes.
                layout.apfmk = new gtank[vertexCount];
                layout.apflr = PrimitiveTopology.TriangleList;
                layout.apflo = vertexCount;
                layout.apflp = 24;
                layout.apfmj = gtaqf.okowx.yffdm;
                // Marker point and index arrays exist only when showMarkers is set; otherwise they
                // are null, and the worker must not touch them.
                state.sflxl = state.sflxf ? new PointFloat[vertexCount] : null;
                state.sflxm = state.sflxf ? new int[vertexCount] : null;
                state.sflxk = layout.apfmk;
                // There are three indices per triangle, so 200 triangles need 600 uint indices,
                // which makes a 2400-byte index buffer below.
                var indexCount = triangleCount * 3;
                state.sflxn = new uint[indexCount];
                state.sflxo = reverseOrder;
                // The second index array is allocated only for a wireframe, and it has the same
                // length as the mesh index array.
                state.sflxp = state.sflxi ? new uint[indexCount] : null;
                // Parallel.For blocks until every row index from 0 to rowCount-1 has been
                // processed, so the arrays are complete before markers and buffers read them.
                Parallel.For(0, state.sflxc, state.bifqb);
                // Markers are built from the positions the row pass collected, together with the
                // matching int array.
                if (state.sflxf)
                    markers = xwzgm(state.sflxl, 5f, 5f, 0f, 45f, gtarw.grtam, gtarv.dskvw, gtars.bouhn, ColorRD.White, ColorRD.Black, ColorRD.Gray, ColorRD.Black,
                                    state.sflxm);
                try {
                    // Creates a dynamic, CPU-writable index buffer of 4 bytes per index if the
                    // layout has none; otherwise ceiel writes the new indices into the existing
                    // buffer.
                    if (layout.apfna == null)
                        layout.apfna = SharpDX.Direct3D11.Buffer.Create(fcwbx, BindFlags.IndexBuffer, state.sflxn, state.sflxn.Length * 4, ResourceUsage.Dynamic,
                                                                        CpuAccessFlags.Write, ResourceOptionFlags.None, 0);
                    else
                        ceiel(layout.apfna, state.sflxn);
                    // The CPU copy of the indices and their count are kept on the layout next to
                    // the GPU buffer.
                    layout.apfmv = state.sflxn;
                    layout.apfnf = state.sflxn.Length;
                    var vertices = layout.apfmk;
                    if (!directLayout) {
                        layout = xwzba(layout, false) as gtaqf;
                        layout.wscah = true;
                    }

                    // The wireframe layout shares the mesh's vertex array and differs only in its
                    // own index buffer built from sflxp.
                    if (state.sflxi) {
                        var wireLayout = new gtaqf(this);
                        wireLayout.apfmk = vertices;
                        wireLayout.apflr = PrimitiveTopology.TriangleList;
                        if (wireLayout.apfna == null)
                            wireLayout.apfna =
                                SharpDX.Direct3D11.Buffer.Create(fcwbx, BindFlags.IndexBuffer, state.sflxp, state.sflxp.Length * 4, ResourceUsage.Dynamic, CpuAccessFlags.Write,
                                                                 ResourceOptionFlags.None, 0);
                        else
                            ceiel(wireLayout.apfna, state.sflxp);
                        if (!directLayout) {
                            wireLayout = xwzba(wireLayout, false) as gtaqf;
                            wireLayout.wscah = true;
                        }

                        wireLayout.apfnf = state.sflxp.Length;
                        wireLayout.apflp = 24;
                        wireLayout.apfmj = gtaqf.okowx.yffdm;
                        wireframe = wireLayout;
                    }

                    if (storeResources) {
                        // layerIndex 0 uses the first set of ref slots, and any other value uses
                        // the second set.
                        if (layerIndex == 0) {
                            // The previous objects in the slot are disposed before new ones are
                            // made from this layout, so repeated calls do not pile up undisposed
                            // objects.
                            if (firstResource is IDisposable) (firstResource as IDisposable).Dispose();
                            if (firstView is IDisposable) (firstView as IDisposable).Dispose();
                            firstResource = xwzjc(firstResource, layout, false, out vertexStride);
                            firstResource = null;
                            firstView = xwzja(firstView, layout, false);
                            firstView = null;
                            if (state.sflxi) firstWireView = xwzja(firstWireView, wireframe, false);
                        }
                        else {
                            if (secondResource is IDisposable) (secondResource as IDisposable).Dispose();
                            if (secondView is IDisposable) (secondView as IDisposable).Dispose();
                            secondResource = xwzjc(secondResource, layout, false, out vertexStride);
                            secondResource = null;
                            secondView = xwzja(secondView, layout, false);
                            secondView = null;
                            if (state.sflxi) secondWireView = xwzja(secondWireView, wireframe, false);
                        }

                        // resourceCount and apfnj record whether this layout's resources were
                        // handed to the caller's slots.
                        resourceCount = 4;
                        layout.apfnj = true;
                    }
                    else
                        layout.apfnj = false;

                    // ceieh runs on the finished layout, and mesh is assigned only after it
                    // returns, so an exception here leaves mesh null.
                    ceieh(layout, false);
                    mesh = layout;
                }
                catch (OutOfMemoryException ex) {
                    bufferFailed = true;
                    hnqcr(MessageSeverity.Warning, EngineMessageType.SharpDXBufferCreationError,
                          gtazj.ekhtl<EngineMessageType>(EngineMessageType.SharpDXBufferCreationError), "SharpDX buffer creation failed!\n" + ex.ToString(),
                          this, null, DateTime.Now);
                }
                catch (SharpDXException ex2) {
                    bufferFailed = true;
                    hnqcr(MessageSeverity.Warning, EngineMessageType.SharpDXBufferCreationError,
                          gtazj.ekhtl<EngineMessageType>(EngineMessageType.SharpDXBufferCreationError), "SharpDX buffer creation failed!\n" + ex2.ToString(),
                          this, null, DateTime.Now);
                }
            }
        }

        /// <summary>
        /// Ignores all of its inputs and always returns null, with secondary also null.
        /// </summary>
        public override gtaoi xwzfy(int columns, int rows, int count, gtarp fillMode, bool option, int index, ref int[][] indices, ref int[,] grid, ref float minimum,
                                    ref float maximum, out gtaoi secondary) {
            secondary = null;
            return null;
        }

        /// <summary>
        /// Draws a polyline with optional start and end caps, reusing existing cap layouts when
        /// they are gtaqf. A null array or one with fewer than 2 points leaves line and both caps
        /// unchanged.
        /// </summary>
        public override void xwzfz(PointFloat[] points, float lineWidth, gtarz pattern, int patternScale, gtasa smoothing, gtasd joinStyle, int color, gtark startStyle, float startScale,
                                   gtark endStyle, float endScale, float endAspect, ref gtanv line, ref gtanv startCap, ref gtanv endCap) {
            if (points == null || points.Length < 2) return;
            var count = points.Length;
            var start = points[0];
            var end = points[count - 1];
            var vertexColor = color;
            
            PointFloat[] linePoints;
            // Arrow width is lineWidth*3*startScale, and arrow length is sqrt(w² − w²/4) = w·√3/2,
            // the height of an equilateral triangle. For example, lineWidth 2 and scale 1 give w 6
            // and length ≈ 5.196.
            if (startStyle == gtark.yelll || startStyle == gtark.yelln) {
                var arrowWidth = lineWidth * 3f * startScale;
                var arrowLength = (float) Math.Sqrt(arrowWidth * arrowWidth - arrowWidth / 2f * arrowWidth / 2f);

                // The arrow is built only when hnqed succeeds. The returned point then replaces
                // the line's first point, so the line starts at the arrow's base.
                if (RenderingEngineBase.hnqed(points[0], points[1], arrowLength, out var trimmedStart)) {
                    start = trimmedStart;
                    gtaqf startArrow = null;
                    if (startCap is gtaqf) {
                        startArrow = startCap as gtaqf;
                        // A reused cap with more than three vertices is cut back to a bare
                        // triangle unless a circle will follow. A pooled array (apfmi true) goes
                        // back to ArrayPool before it is replaced.
                        if (startStyle != gtark.yelln && 3 < startArrow.apfmm.Length) {
                            if (startArrow.apfmm != null && startArrow.apfmi) ArrayPool<gtanh>.Shared.Return(startArrow.apfmm, false);
                            startArrow.apfmm = new gtanh[3];
                            startArrow.apfmg = 3;
                            startArrow.apfmi = false;
                            startArrow.apflo = 3;
                        }

                        // nsotu runs on the reused layout before its vertices are rewritten below.
                        startArrow.nsotu();
                    }
                    else {
                        // A cap of another layout type is disposed and a recoverable error is
                        // logged, then a new three-vertex triangle list with stride 12 replaces
                        // it.
                        if (startCap != null) {
                            ((IDisposable) startCap).Dispose();
                            hnqcr(MessageSeverity.RecoverableError, EngineMessageType.Unknown, "Primitive layout recreation",
                                  "Reusing old renderableLayout to recreate arrow", this, fcwbb, DateTime.Now);
                        }

                        startArrow = new gtaqf(this);
                        startArrow.apfmm = new gtanh[3];
                        startArrow.apfmi = false;
                        startArrow.apfmg = 3;
                        startArrow.apflr = PrimitiveTopology.TriangleList;
                        startArrow.apflo = startArrow.apfmg;
                        startArrow.apflp = 12;
                        startArrow.apfmj = gtaqf.okowx.yffdo;
                        startCap = startArrow;
                    }

                    // Vertex 0 is the arrow tip, placed on the original first point rather than
                    // the trimmed one.
                    startArrow.apfmm[0].dvaep = points[0].X;
                    startArrow.apfmm[0].dvaeq = points[0].Y;
                    startArrow.apfmm[0].dvaer = vertexColor;
                    var angle = RenderingEngineBase.hnqdm(points[0].X, points[0].Y, points[1].X, points[1].Y);

                    // The local base corners (±w/2, length) are rotated by angle minus cfPI_Per2
                    // and then moved to the tip. For example, when angle equals cfPI_Per2 there is
                    // no rotation, and the corners land at tip ± w/2 in X and tip + length in Y.
                    var matrix = Matrix.RotationZ(angle - cfPI_Per2) * Matrix.Translation(startArrow.apfmm[0].dvaep, startArrow.apfmm[0].dvaeq, 0f);
                    var left = new SharpDX.Vector2 {
                        X = arrowWidth / 2f, Y = arrowLength
                    };
                    left = SharpDX.Vector2.TransformCoordinate(left, matrix);
                    startArrow.apfmm[1].dvaep = left.X;
                    startArrow.apfmm[1].dvaeq = left.Y;
                    startArrow.apfmm[1].dvaer = vertexColor;

                    var right = new SharpDX.Vector2 {
                        X = -arrowWidth / 2f, Y = arrowLength
                    };
                    right = SharpDX.Vector2.TransformCoordinate(right, matrix);
                    startArrow.apfmm[2].dvaep = right.X;
                    startArrow.apfmm[2].dvaeq = right.Y;
                    startArrow.apfmm[2].dvaer = vertexColor;

                    // For the circle style, a circle of diameter arrowWidth is built at the first
                    // point. If the cap array has exactly enough spare slots after the triangle,
                    // the circle's vertices are copied in; otherwise xwzax merges both layouts
                    // into a new startCap.
                    if (startStyle == gtark.yelln) {
                        gtanv circle = null;
                        xwzgw(new PointFloat(0.5f, 0.5f), points[0], 1f, arrowWidth, (float) RenderingEngineBase.hnqee(-angle), ColorRD.FromArgb(color),
                              ColorRD.FromArgb(color), ref circle);
                        var circleLayout = circle as gtaqf;
                        if (circleLayout != null && startArrow.apfmm != null) {
                            if (startArrow.apfmg - 3 == circleLayout.apfmg)
                                Array.Copy(circleLayout.apfmm, 0, startArrow.apfmm, 3, circleLayout.apfmg);
                            else
                                startCap = xwzax(new List<gtanv> {startArrow, circle}, false, true, false);
                        }

                        // The temporary circle is released after its vertices have been copied or
                        // merged.
                        gtanv.cfduk(circle);
                    }

                    ceieh(startArrow, false);
                }
            }
            else if (startStyle == gtark.yellm) {
                var size = lineWidth * 3f;
                var symbol = new gtatn(gtarw.grtao, size, size, color, color, color, color, 0f, 0f, 1f);
                symbol.wrnxa = gtarv.dskvu;
                symbol.wrnxb = gtars.bouhj;
                xwzhc(ref startCap, new PointFloat[] {
                    points[0]
                }, symbol, true, false, null, PointColoringTarget.Off);
            }
            else if (startStyle == gtark.yellk) {
                var size2 = lineWidth * 3f;
                var symbol2 = new gtatn(gtarw.grtam, size2, size2, color, color, color, color, 0f, 0f, 1f);
                symbol2.wrnxa = gtarv.dskvu;
                symbol2.wrnxb = gtars.bouhj;
                xwzhc(ref startCap, new PointFloat[] {
                    points[0]
                }, symbol2, true, false, null, PointColoringTarget.Off);
            }

            // End arrows also scale by endAspect, which lengthens the arrow and narrows it by the
            // same factor. For example, w 6 with aspect 2 gives length ≈ 10.39 and width 3.
            if (endStyle == gtark.yelll || endStyle == gtark.yelln) {
                var arrowWidth2 = lineWidth * 3f * endScale;
                var arrowLength2 = (float) Math.Sqrt(arrowWidth2 * arrowWidth2 - arrowWidth2 / 2f * arrowWidth2 / 2f);
                arrowLength2 *= endAspect;
                arrowWidth2 /= endAspect;
                // The direction runs from the last point toward the second-to-last, so the end
                // arrow points outward along the final segment.
                if (RenderingEngineBase.hnqed(points[count - 1], points[count - 2], arrowLength2, out var trimmedEnd)) {
                    end = trimmedEnd;
                    gtaqf endArrow = null;
                    if (endCap is gtaqf) {
                        endArrow = endCap as gtaqf;
                        if (endStyle != gtark.yelln && 3 < endArrow.apfmm.Length) {
                            if (endArrow.apfmm != null && endArrow.apfmi) ArrayPool<gtanh>.Shared.Return(endArrow.apfmm, false);
                            endArrow.apfmm = new gtanh[3];
                            endArrow.apfmi = false;
                            endArrow.apfmg = 3;
                            endArrow.apflo = 3;
                        }

                        endArrow.nsotu();
                    }
                    else {
                        endArrow = new gtaqf(this);
                        endArrow.apfmm = new gtanh[3];
                        endArrow.apfmi = false;
                        endArrow.apfmg = 3;
                        endCap = endArrow;
                        endArrow.apflo = 3;
                        endArrow.apflp = 12;
                        endArrow.apflr = PrimitiveTopology.TriangleList;
                        endArrow.apfmj = gtaqf.okowx.yffdo;
                    }

                    endArrow.apfmm[0].dvaep = points[count - 1].X;
                    endArrow.apfmm[0].dvaeq = points[count - 1].Y;
                    endArrow.apfmm[0].dvaer = vertexColor;
                    var angle2 = RenderingEngineBase.hnqdm(points[count - 1].X, points[count - 1].Y, points[count - 2].X, points[count - 2].Y);
                    var matrix2 = Matrix.RotationZ(angle2 - cfPI_Per2) *
                                  Matrix.Translation(endArrow.apfmm[0].dvaep, endArrow.apfmm[0].dvaeq, 0f);
                    var left2 = new SharpDX.Vector2 {
                        X = arrowWidth2 / 2f, Y = arrowLength2
                    };
                    left2 = SharpDX.Vector2.TransformCoordinate(left2, matrix2);
                    endArrow.apfmm[1].dvaep = left2.X;
                    endArrow.apfmm[1].dvaeq = left2.Y;
                    endArrow.apfmm[1].dvaer = vertexColor;

                    var right2 = new SharpDX.Vector2 {
                        X = -arrowWidth2 / 2f, Y = arrowLength2
                    };
                    right2 = SharpDX.Vector2.TransformCoordinate(right2, matrix2);
                    endArrow.apfmm[2].dvaep = right2.X;
                    endArrow.apfmm[2].dvaeq = right2.Y;
                    endArrow.apfmm[2].dvaer = vertexColor;

                    // Same circle merge as at the start: copy the vertices into spare slots of the
                    // right size, or otherwise merge with xwzax into a new endCap.
                    if (endStyle == gtark.yelln) {
                        gtanv circle2 = null;
                        xwzgw(new PointFloat(0.5f, 0.5f), points[count - 1], 1f, arrowWidth2, (float) RenderingEngineBase.hnqee(-angle2), ColorRD.FromArgb(color),
                              ColorRD.FromArgb(color), ref circle2);
                        var circleLayout2 = circle2 as gtaqf;
                        if (circleLayout2 != null && endArrow.apfmm != null) {
                            if (endArrow.apfmg - 3 == circleLayout2.apfmg)
                                Array.Copy(circleLayout2.apfmm, 0, endArrow.apfmm, 3, circleLayout2.apfmg);
                            else
                                endCap = xwzax(new List<gtanv> {endArrow, circle2}, false, true, false);
                        }

                        gtanv.cfduk(circle2);
                    }

                    ceieh(endArrow, false);
                }
            }
            else if (endStyle == gtark.yellm) {
                // End symbols scale with endAspect, unlike the start symbols.
                var size3 = lineWidth * 3f * endAspect;
                var symbol3 = new gtatn(gtarw.grtao, size3, size3, color, color, color, color, 0f, 0f, 1f);
                symbol3.wrnxa = gtarv.dskvu;
                symbol3.wrnxb = gtars.bouhj;
                xwzhc(ref endCap, new PointFloat[] {
                    points[count - 1]
                }, symbol3, true, false, null, PointColoringTarget.Off);
            }
            else if (endStyle == gtark.yellk) {
                var size4 = lineWidth * 3f * endAspect;
                var symbol4 = new gtatn(gtarw.grtam, size4, size4) {
                    wrnwx = color,
                    wrnwy = color,
                    wrnwz = color,
                    wrnxd = color,
                    wrnxa = gtarv.dskvu,
                    wrnxb = gtars.bouhj,
                    wrnxg = 1f
                };
                xwzhc(ref endCap, new PointFloat[] {
                    points[count - 1]
                }, symbol4, true, false, null, PointColoringTarget.Off);
            }

            // The caller's array is copied, and only its two end points are replaced. Without
            // arrows, start and end keep their original values.
            linePoints = new PointFloat[count];
            Array.Copy(points, 0, linePoints, 0, count);
            linePoints[0] = start;
            linePoints[count - 1] = end;
            // Passes segments false, so the line is drawn as a LineStrip through the other xwzge
            // overload, with singleColor false.
            xwzge(ref line, linePoints, false, lineWidth, pattern, patternScale, smoothing, color, joinStyle, false, false, false);
        }

        /// <summary>
        /// This overload takes a colour per point. A null colour array falls through to the
        /// single-colour overload. A null point array, or one whose length differs from the colour
        /// array, releases the layout through gtaql.dhdbg and sets it to null.
        /// </summary>
        public override void xwzge(ref gtanv layout, PointFloat[] points, bool segments, float width, gtarz pattern, int patternScale, gtasa smoothing, int color, gtasd joinStyle,
                                   bool firstOption, bool secondOption, int[] colors, bool singleColor) {
            var pointState = new eaveq();
            pointState.vppcu = points;
            pointState.vppcv = colors;
            if (pointState.vppcv == null) {
                xwzge(ref layout, pointState.vppcu, segments, width, pattern, patternScale, smoothing, color, joinStyle, firstOption, secondOption, singleColor);
                return;
            }

            if (pointState.vppcu == null || pointState.vppcu.Length != pointState.vppcv.Length) {
                gtaql.dhdbg(layout);
                layout = null;
            }
            else {
                var lineLayout = layout as gtaqe;
                ceicz(ref layout, segments, width, pattern, patternScale, firstOption, ref lineLayout);
                var count = pointState.vppcu.Length;
                // For the wsovu pattern, worker.mehkg fills one gtanc per point in parallel. The
                // layout's existing apflw array is reused when its length already matches.
                if (pattern == gtarz.wsovu) {
                    var worker = new eaver();
                    worker.vwsug = pointState;
                    worker.vwsuf = lineLayout.apflw != null && lineLayout.apflw.Length == count ? lineLayout.apflw : new gtanc[count];

                    Parallel.For(0, count, gtami.bsasj, worker.mehkg);
                    // All the other vertex storage fields are cleared, so that only the array this
                    // branch fills is set, with stride 16.
                    lineLayout.apflt = null;
                    lineLayout.apflx = null;
                    lineLayout.apflw = worker.vwsuf;
                    lineLayout.apflz = null;
                    lineLayout.apfly = null;
                    lineLayout.apfma = null;
                    lineLayout.apflp = 16;
                }
                else {
                    // Other patterns build gtanf vertices through ceidc, passing pointState.bagxz,
                    // and store them in apflz with stride 20.
                    var vertices = new List<gtanf>(count);
                    ceidc<gtanf, int>(vertices, pointState.vppcu, width, pattern, patternScale, color, segments, pointState.bagxz);
                    lineLayout.apflt = null;
                    lineLayout.apflx = null;
                    lineLayout.apflw = null;
                    lineLayout.apfly = null;
                    lineLayout.apfma = null;
                    lineLayout.apflz = vertices.ToArray();
                    lineLayout.apflp = 20;
                }

                // apfmc is 1 for any nonzero smoothing mode and 0 otherwise. nuofp runs last,
                // after the arrays and stride are set.
                lineLayout.apfmc = (int) smoothing != 0 ? 1 : 0;
                lineLayout.nuofp();
            }
        }

        /// <summary>
        /// Returns a new layout, or null for an empty or null array. A single point also yields
        /// null, because the overload it calls needs at least two points.
        /// </summary>
        public override gtanv xwzge(PointFloat[] points, bool segments, float width, gtarz pattern, int patternScale, gtasa smoothing, int color, gtasd joinStyle, bool firstOption,
                                    bool secondOption, bool singleColor) {
            if (points == null || points.Length < 1) return null;
            gtanv result = null;
            xwzge(ref result, points, segments, width, pattern, patternScale, smoothing, color, joinStyle, firstOption, secondOption, singleColor);
            return result;
        }

        /// <summary>
        /// xwzgg draws one float value per point as separate segments (LineList) with join style
        /// nkutr.
        /// </summary>
        public override void xwzgg(ref gtanv layout, PointFloat[] points, float[] values, float width, gtarz pattern, int patternScale, gtasa smoothing, int color) {
            xwzge(ref layout, points, true, width, pattern, patternScale, smoothing, color, gtasd.nkutr, false, false, values);
        }

        /// <summary>
        /// Writes the points into the layout's vertex array and returns how many it wrote. The
        /// array grows through ceihz when missing or too small, and the point array must not be
        /// empty. When an odd-indexed point equals the point before it, its X is moved by 1, so
        /// (5,5),(5,5) becomes (5,5),(6,5) and the pair is never zero-length.
        /// </summary>
        private int ceicy(gtaqf layout, PointFloat[] points, int color) {
            var count = points.Length;
            var vertices = layout.apfmm;
            if (vertices == null || layout.apfmg < count) {
                var resized = false;
                vertices = ceihz(layout, count, out resized);
            }

            var first = points[0];
            vertices[0].dvaep = first.X;
            vertices[0].dvaeq = first.Y;
            vertices[0].dvaer = color;
            for (var i = 1; i < count; i++) {
                var point = points[i];
                if (points[i] == points[i - 1] && i % 2 != 0) {
                    vertices[i].dvaep = point.X + 1f;
                    vertices[i].dvaeq = point.Y;
                }
                else {
                    vertices[i].dvaep = point.X;
                    vertices[i].dvaeq = point.Y;
                }

                vertices[i].dvaer = color;
            }

            return count;
        }

        /// <summary>
        /// For wsovu, valueWorker.lghkt fills a gtand per point in parallel, reusing apflx when its
        /// length matches. Other patterns build gtang vertices through ceidc with valueState.pthgs.
        /// Both cases use stride 20.
        /// </summary>
        public override void xwzge(ref gtanv layout, PointFloat[] points, bool segments, float width, gtarz pattern, int patternScale, gtasa smoothing, int color, gtasd joinStyle,
                                   bool firstOption, bool secondOption, float[] values) {
            var valueState = new eaves();
            valueState.hqqeq = points;
            valueState.hqqer = values;
            if (valueState.hqqeq == null || valueState.hqqeq.Length < 1) return;
            var lineLayout = layout as gtaqe;
            ceicz(ref layout, segments, width, pattern, patternScale, firstOption, ref lineLayout);
            var count = valueState.hqqeq.Length;
            if (pattern == gtarz.wsovu) {
                var valueWorker = new eavet();
                valueWorker.trefv = valueState;
                valueWorker.trefu = lineLayout.apflx != null && lineLayout.apflx.Length == count ? lineLayout.apflx : new gtand[count];

                Parallel.For(0, count, gtami.bsasj, valueWorker.lghkt);
                lineLayout.apflx = valueWorker.trefu;
                lineLayout.apflp = 20;
            }
            else {
                var vertices = new List<gtang>(count);
                ceidc<gtang, float>(vertices, valueState.hqqeq, width, pattern, patternScale, color, segments, valueState.pthgs);
                lineLayout.apfma = vertices.ToArray();
                lineLayout.apflp = 20;
            }

            lineLayout.nuofp();
        }

        /// <summary>
        /// With no line layout, a new gtaqe is created and written back through layout. An existing
        /// one gets this engine as owner and is reset with nsotu. segments selects LineList, where
        /// each pair of points is a segment; otherwise the points form a LineStrip.
        /// </summary>
        private void ceicz(ref gtanv layout, bool segments, float width, gtarz pattern, int patternScale, bool option, ref gtaqe lineLayout) {
            if (lineLayout == null) {
                lineLayout = new gtaqe(this);
                layout = lineLayout;
            }
            else {
                lineLayout.apfki = this;
                lineLayout.nsotu();
            }

            lineLayout.apfjw = (int) pattern;
            lineLayout.apfjx = width;
            lineLayout.apfjv = patternScale;
            lineLayout.apflr = segments ? PrimitiveTopology.LineList : PrimitiveTopology.LineStrip;
            lineLayout.apfme = option;
        }

        /// <summary>
        /// Fewer than two points leaves layout unchanged. For wsovu the caller's point array itself
        /// is stored in apflt, so later changes to that array reach the layout. Other patterns
        /// build gtane vertices with ceidc into apfly, and every unused vertex field is set to
        /// null.
        /// </summary>
        public override void xwzge(ref gtanv layout, PointFloat[] points, bool segments, float width, gtarz pattern, int patternScale, gtasa smoothing, int color, gtasd joinStyle,
                                   bool firstOption, bool secondOption, bool singleColor) {
            if (points == null || points.Length < 2) return;
            var lineLayout = layout as gtaqe;
            if (lineLayout == null) {
                lineLayout = new gtaqe(this);
                layout = lineLayout;
            }
            else {
                lineLayout.apfki = this;
            }

            lineLayout.nsotu();
            lineLayout.apfjw = (int) pattern;
            lineLayout.apfjx = width;
            lineLayout.apfjv = patternScale;
            lineLayout.apfls = color;
            lineLayout.apflr = segments ? PrimitiveTopology.LineList : PrimitiveTopology.LineStrip;
            lineLayout.apfmb = joinStyle;
            lineLayout.apfmd = secondOption;
            lineLayout.apfme = firstOption;
            var count = points.Length;
            if (pattern == gtarz.wsovu) {
                lineLayout.apfma = null;
                lineLayout.apflz = null;
                lineLayout.apfly = null;
                lineLayout.apflx = null;
                lineLayout.apflw = null;
                lineLayout.apflt = points;
            }
            else {
                var vertices = new List<gtane>(count);
                ceidc<gtane, int>(vertices, points, width, pattern, patternScale, color, segments, null);
                lineLayout.apfma = null;
                lineLayout.apflz = null;
                lineLayout.apfly = vertices.ToArray();
                lineLayout.apflx = null;
                lineLayout.apflw = null;
                lineLayout.apflt = null;
            }

            lineLayout.apfmc = (int) smoothing != 0 ? 1 : 0;
            lineLayout.nuofp();
        }

        /// <summary>
        /// Appends eight vertices for one segment, as a strip of paired points on either side of
        /// the line, offset by halfWidth along normal. The texture coordinate restarts at each
        /// 32-unit dash boundary. offset carries the leftover distance into the next call.
        /// </summary>
        private void ceidb(List<gtank> vertices, PointFloat from, PointFloat to, float length, SharpDX.Vector2 normal, float halfWidth, int textureScale, int color,
                           ref float offset) {
            // gap is the distance to the next multiple of 32, which equals 32 − offset%32. For
            // example, offset 40 gives 24, and offset 64 gives a full 32.
            var gap = offset - offset % 32f + 32f - offset;
            var remaining = length - gap;
            var dx = halfWidth * normal.X;
            var dy = halfWidth * normal.Y;

            // The first pair sits at from with u = offset/textureScale. For example, offset 40 and
            // scale 32 give 1.25.
            var upper = new gtank(from.X + dx, from.Y + dy, color, 0f, 0f, 0f);
            upper.iyhnl.X = offset / textureScale;
            var lower = new gtank(from.X - dx, from.Y - dy, color, 0f, 0f, 0f);
            lower.iyhnl.X = upper.iyhnl.X;
            vertices.Add(upper);
            vertices.Add(lower);
            var direction = gtaql.dhdaj(to - from);
            direction.Normalize();
            // The second pair sits at the dash boundary, with u = (offset+gap)/scale, which is 2.0
            // in the example.
            upper.iyhni += direction.X * gap;
            upper.iyhnj += direction.Y * gap;
            upper.iyhnl.X = (offset + gap) / textureScale;
            lower.iyhni += direction.X * gap;
            lower.iyhnj += direction.Y * gap;
            lower.iyhnl.X = upper.iyhnl.X;
            vertices.Add(upper);
            vertices.Add(lower);
            // A pair 0.1 units further on, with u reset to 0, starts a new texture period without
            // blending across the boundary.
            var step = 0.1f;
            upper.iyhni += direction.X * step;
            upper.iyhnj += direction.Y * step;
            upper.iyhnl.X = 0f;
            vertices.Add(upper);
            lower.iyhni += direction.X * step;
            lower.iyhnj += direction.Y * step;
            lower.iyhnl.X = 0f;
            vertices.Add(lower);
            // The last pair sits at to with u = remaining/scale. With length 50 in the example,
            // remaining is 26, so u is 0.8125 and offset becomes 26.
            upper = new gtank(to.X + dx, to.Y + dy, color, 0f, 0f, 0f);
            upper.iyhnl.X = remaining / textureScale;
            vertices.Add(upper);
            lower = new gtank(to.X - dx, to.Y - dy, color, 0f, 0f, 0f);
            lower.iyhnl.X = upper.iyhnl.X;
            vertices.Add(lower);
            offset = remaining;
        }
    }
}
