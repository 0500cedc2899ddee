/*
 * Turns 2D polylines and 3D coordinate lists into DrawData11 vertex data for the Direct3D 11
 * renderer, as part of the RenderingEngine11 class. 2D lines become either raw line-list or
 * line-strip vertices for width-1 solid lines, or geometry from the Triangulate* helpers, stored
 * in V2CI or V2V with a 12-byte stride and selected through CurrentVectorSource. 3D lines become
 * either hairlines (Hairline, V3CI or patterned vertices from MakePatternedHairLine3D) or one
 * oriented cylinder per segment or dash; the cylinders are merged by CombineDrawData into an
 * object that replaces the disposed previous draw data. Several methods take the draw data by ref
 * so they can refill an existing DrawData11 or swap in a new one, and the first MakeLineDrawData
 * and the single-colour MakeLineDrawData3D forward to ref-based counterparts. A private overload
 * reuses the colour path to carry per-vertex float values by encoding each coordinate's index as
 * its colour.
 */
using SharpDX.Direct3D11;
using System;
using System.Drawing;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Mathematics.Interop;
using System.Collections.Generic;
using System.Threading.Tasks;
using Device1 = SharpDX.Direct3D11.Device1;
using Query = SharpDX.Direct3D11.Query;
using SharpDX.D3DCompiler;
using System.Runtime.CompilerServices;
using Buffer = SharpDX.Direct3D11.Buffer;

namespace ElvaRo.RenderingEngine11 {
    internal partial class RenderingEngine11 : RenderingEngineBase, IDebugRE {

        /// <summary>
        /// Set to true by ChangeGeometryShader; this file never reads or clears it.
        /// </summary>
        bool m_bForceLineBeginJoint;

        #region MakeLineDrawData
        /// <summary>
        /// Returns null for a null or empty point array; a single point passes this check.
        /// Otherwise the work goes to the ref-based overload taking a LineDrawDataType, starting
        /// from a null DrawData, so the result is whatever that call assigns and may itself still
        /// be null.
        /// </summary>
        public override ElvaRo.RenderingEngine.DrawData MakeLineDrawData(PointFloat[] points,
            bool separateLines, float width, LinePattern linePattern, int patternScale,
            LineAntialias aa, int lineColor, LineJointMitering lineJointMetering, bool allowEndJoint,
            bool forceBeginJoint) {

            if(points == null || points.Length < 1) {return null;}

            DrawData dd = null;
            MakeLineDrawData(LineDrawDataType.Undefined, ref dd, points, separateLines, width, linePattern, patternScale,
                aa,
                lineColor, lineJointMetering, allowEndJoint, forceBeginJoint);
            return dd;
        }

        /// <summary>
        /// Builds geometry for independent segments, where points come in start/end pairs. Solid
        /// lines are written into the existing DrawData11 when ddRef is set, reusing its V2CI array
        /// where possible; a new DrawData11 is made only when ddRef is null. Patterned lines go
        /// through the general MakeLineDrawData path instead, which ignores angles and replaces
        /// ddRef with a newly built object.
        /// </summary>
        public override void MakeLineSegmentsDrawData(ref ElvaRo.RenderingEngine.DrawData ddRef, PointFloat[] points, float[] angles, float width, LinePattern linePattern,
            int patternScale, LineAntialias aa, int lineColor) {

            // When there are no points, the existing draw data is disposed and ddRef is cleared.
            if(points == null ||
                points.Length < 1) {
                RE11_Extensions.DisposeNullSafe(ddRef);
                ddRef = null;
                return;
            }

            DrawData11 dd = null;
            if (ddRef != null)
                dd = ddRef as DrawData11;
            else dd = new DrawData11(this);

            // Solid segments stay in the V2CI layout (2D position plus packed colour). A width of
            // exactly 1 uses GPU line primitives directly; any other width, including fractional
            // ones, is expanded into triangles, with angles handed to the triangulator alongside
            // the points.
            if (linePattern == LinePattern.Solid)
            {
                if (width == 1)
                {
                    dd.PrimitiveTopology = PrimitiveTopology.LineList;
                    MakeVerticesOfThinSeparatedLines(ref dd.V2CI, points, lineColor);
                }
                else {
                    dd.PrimitiveTopology = PrimitiveTopology.TriangleList;
                    TriangulateSeparatedLinesNoJoints(ref dd.V2CI, points, angles, width, linePattern,patternScale, aa, lineColor, null);
                }

                // A null V2CI, for example from a single point on the width-1 path, which
                // MakeVerticesOfThinSeparatedLines rejects, gives a VertexCount of 0 instead of an
                // exception.
                if (dd.V2CI != null)
                    dd.VertexCount = dd.V2CI.Length;
                else dd.VertexCount = 0;
                // 12 bytes per vertex: two floats for X and Y plus the int colour of
                // Vector2ColorInt.
                dd.VertexStride = 12;

                dd.CurrentVectorSource = DrawData11.VectorSource.V2CI;
                // V2CI may have been rewritten in place in an array the draw data already held, so
                // it is flagged as changed explicitly.
                dd.MarkVertexDataDirty();

                ddRef = dd;
            }
            else
            {
                // Patterns need the dash splitting of the general polyline builder: it is called
                // with separateLines true, the Rounded joint mode and both end and begin joints
                // allowed, starting from null so a fresh object is produced.
                DrawData dd2 = null;
                MakeLineDrawData(LineDrawDataType.Undefined, ref dd2, points, true, width, linePattern, patternScale,
                aa, lineColor, LineJointMitering.Rounded, true, true);

                // The old draw data is disposed only after the replacement is built, and ddRef
                // then takes the new object, which is null if the builder produced none.
                RE11_Extensions.DisposeNullSafe(ddRef);
                ddRef = dd2;
                return;
            }
        }

        /// <summary>
        /// Fills a LineList vertex array in which points 0-1, 2-3 and so on form segments, all in
        /// one colour. With fewer than two points the array is set to null. An existing array is
        /// kept when its length already equals the point count, so repeated calls with the same
        /// count allocate nothing.
        /// </summary>
        void MakeVerticesOfThinSeparatedLines(ref Vector2ColorInt[] verts, PointFloat[] points, int lineColor) {
            if(points == null ||
                points.Length < 2) {
                verts = null;
                return;
            }

            int count = points.Length;
            if (verts == null || verts.Length != count)
                verts = new Vector2ColorInt[count];

            // The first point has no predecessor to compare with and is copied as is.
            verts[0].X = points[0].X;
            verts[0].Y = points[0].Y;
            verts[0].Color = lineColor;

            for(int i = 1; i < count; i++) {
                //if adjacent points are the same, divert one of them a bit
                //This create a dash
                if(points[i] == points[i - 1] && i % 2 != 0) {
                    // Only odd indices are shifted, that is the end point of a pair; an even index
                    // equal to its predecessor starts the next segment and stays put. Example: the
                    // pair (5,5),(5,5) becomes (5,5),(6,5), a one-unit horizontal stroke instead
                    // of a zero-length segment.
                    verts[i].X = points[i].X + 1.0f;
                    verts[i].Y = points[i].Y;
                }
                else {
                    verts[i].X = points[i].X;
                    verts[i].Y = points[i].Y;
                }

                verts[i].Color = lineColor;
            }
        }

        /// <summary>
        /// Builds 2D line geometry that carries a float per vertex (Vector2Value) instead of a
        /// colour; values is indexed in step with points for hairlines and passed to each
        /// triangulator. With fewer than two points it returns early and leaves ddRef exactly as it
        /// was, neither cleared nor disposed. An existing DrawData11 is reused; otherwise a new one
        /// is created and stored in ddRef before any geometry is made.
        /// </summary>
        public override void MakeLineDrawData(ref ElvaRo.RenderingEngine.DrawData ddRef,
            PointFloat[] points,
            bool separateLines, float width, LinePattern linePattern, int patternScale,
            LineAntialias aa, int lineColor, LineJointMitering lineJointMetering, bool allowEndJoint,
            bool forceBeginJoint, float[] values) {

            Vector2Value[] verts;

            if(points == null ||
                points.Length < 2) {
                return;
            }

            DrawData11 dd = ddRef as DrawData11;
            if(dd == null) {
                dd = new DrawData11(this);
                ddRef = dd;
            }
            else {
                // Reused draw data is pointed back at this engine and flagged dirty, because its
                // V2V array is about to be replaced.
                dd.m_re = this;
                dd.MarkVertexDataDirty();
            }

            // Solid lines of width exactly 1 need no triangulation: the points themselves become
            // line vertices.
            if(width == 1.0f && linePattern == LinePattern.Solid) { //Hairline
                int count = points.Length;
                verts = new Vector2Value[count];

                // Each iteration writes only its own index, so the loop runs in parallel without
                // locking; values needs at least as many entries as points or an index falls
                // outside it.
                Parallel.For(0, count, SM.DefaultParallelOptions, (i) => {
                    verts[i].Position.X = points[i].X;
                    verts[i].Position.Y = points[i].Y;
                    verts[i].Value = values[i];
                });

                dd.V2V = verts;
                // separateLines picks LineList, pairing points 0-1, 2-3; otherwise LineStrip joins
                // every consecutive point.
                dd.PrimitiveTopology = separateLines ? PrimitiveTopology.LineList : PrimitiveTopology.LineStrip;
            }
            else {
                Vector2Value[] triangVertices = null;

                // Reached with width below 1, or with width exactly 1 and a pattern. These thin
                // cases are emitted as LineList whatever the pattern or joint setting.
                if(width <= 1) {
                    if(linePattern == LinePattern.Solid)
                        triangVertices = TriangulatePolyLineThin(points, width, linePattern, patternScale, aa, lineJointMetering, values);
                    else triangVertices = TriangulatePolyLinePatterned(points, separateLines, width, linePattern, patternScale, aa, values);

                    dd.PrimitiveTopology = PrimitiveTopology.LineList;
                }
                else {
                    // Wide lines become triangles. The default (zero) joint value and Mitered each
                    // choose a solid triangulator, and patterned lines use the patterned
                    // triangulator under both. Any other joint value leaves triangVertices null,
                    // which ends as a VertexCount of 0.
                    dd.PrimitiveTopology = PrimitiveTopology.TriangleList;
                    if(lineJointMetering == default(LineJointMitering)) {
                        if(linePattern == LinePattern.Solid)
                            triangVertices = TriangulatePolyLineRounded(points, separateLines, width, linePattern, patternScale, aa, lineJointMetering, allowEndJoint, forceBeginJoint, values);
                        else triangVertices = TriangulatePolyLinePatterned(points, separateLines, width, linePattern, patternScale, aa, values);
                    }
                    else if(lineJointMetering == LineJointMitering.Mitered) {
                        if(linePattern == LinePattern.Solid)
                            triangVertices = TriangulatePolyLineMitered(points, separateLines, width, values);
                        else triangVertices = TriangulatePolyLinePatterned(points, separateLines, width, linePattern, patternScale, aa, values);
                    }
                }

                dd.V2V = triangVertices;
            }

            if(dd.V2V != null)
                dd.VertexCount = dd.V2V.Length;
            else dd.VertexCount = 0;
            // 12 bytes per vertex: a 2D position plus one float value.
            dd.VertexStride = 12;

            // Tells the draw data to read its vertices from V2V rather than from V2CI or another
            // array it may hold.
            dd.CurrentVectorSource = DrawData11.VectorSource.V2V;
        }
        #endregion //MakeLineDrawData

        /// <summary>
        /// Only raises m_bForceLineBeginJoint; no geometry is rebuilt here.
        /// </summary>
        public override void ChangeGeometryShader() {
            m_bForceLineBeginJoint = true;
        }

        #region MakeLineDrawData3D

        /// <summary>
        /// Single-colour 3D line: a new DrawData11 is made and filled by UpdateLineDrawData3D. A
        /// null or empty coordinate array makes that call return before touching the object, so the
        /// caller gets an empty DrawData11 rather than null, unlike the per-vertex-colour overload.
        /// </summary>
        public override ElvaRo.RenderingEngine.DrawData MakeLineDrawData3D(
            SharpDX.Vector3[] coordsW, bool separateLines, float width, LineOptimization lineOptimization,
            LinePattern linePattern, int patternScale, LineAntialias aa,
            ElvaRo.RenderingDefinitions.ColorRD color, LineJointMitering lineJointMitering) {

            ElvaRo.RenderingEngine.DrawData dd = new DrawData11(this);

            UpdateLineDrawData3D(ref dd, coordsW, separateLines, width, lineOptimization, linePattern, patternScale,
                aa, color, lineJointMitering);

            return dd;
        }

        /// <summary>
        /// Rebuilds a single-colour 3D line into ddRef. separateLines and lineOptimization pick one
        /// of four modes: the default optimization draws hairlines and any other value draws each
        /// segment as a cylinder. Solid hairlines keep a reference to the given array and the
        /// colour in the draw data; patterned hairlines and all cylinder modes generate new
        /// vertices, and cylinder modes dispose the current draw data and store a merged
        /// replacement in ddRef.
        /// </summary>
        public override void UpdateLineDrawData3D(ref ElvaRo.RenderingEngine.DrawData ddRef,
            SharpDX.Vector3[] coordsW,
            bool separateLines, float width, LineOptimization lineOptimization, LinePattern linePattern,
            int patternScale, LineAntialias aa, ElvaRo.RenderingDefinitions.ColorRD color,
            LineJointMitering lineJointMitering) {

            // A new DrawData11 is made when ddRef is null or not a DrawData11, but it reaches
            // ddRef only at the end of the method, so the early return below leaves ddRef
            // unchanged.
            DrawData11 dd = ddRef as DrawData11;
            if(dd == null) {
                dd = new DrawData11(this);
            }

            DrawDataType3D drawDataType3D = DrawDataType3D.LineStripPrimitives;

            if(coordsW == null || coordsW.Length < 1) {return;}

            if(separateLines) {
                if(lineOptimization == default(LineOptimization))
                    drawDataType3D = DrawDataType3D.LinesDxLine;
                else drawDataType3D = DrawDataType3D.LineListPrimitives;
            }
            else {
                if(lineOptimization == default(LineOptimization))
                    drawDataType3D = DrawDataType3D.LineStripDxLine;
                else drawDataType3D = DrawDataType3D.LineStripPrimitives;
            }

            // ToArgb packs the colour into the int form the vertex and cylinder builders take.
            int iColor = color.ToArgb();
            int len = coordsW.Length;

                //Hairline
                if(drawDataType3D == DrawDataType3D.LinesDxLine ||
                    drawDataType3D == DrawDataType3D.LineStripDxLine) {
                    // Patterned hairlines are emitted as separate dash pairs, so they need
                    // LineList even when the line itself is a strip.
                    dd.PrimitiveTopology = (separateLines || linePattern != LinePattern.Solid) ? PrimitiveTopology.LineList : PrimitiveTopology.LineStrip;

                    if (linePattern == LinePattern.Solid) {
                        // 12 bytes per vertex: a bare Vector3 position, with the single colour
                        // held once in HairlineColor.
                        dd.VertexStride = 12;
                        dd.CurrentVectorSource = DrawData11.VectorSource.Hairline;
                        dd.Hairline = coordsW;
                        dd.VertexCount = len;
                        dd.HairlineColor = iColor;
                        dd.MarkVertexDataDirty();
                    }
                    else {
                        // dd and coordsW are passed by ref, so the dash builder may fill or
                        // replace both.
                        MakePatternedHairLine3D(ref dd, ref coordsW, color.ToArgb(), linePattern, patternScale, separateLines);
                    }
                }
                else if(drawDataType3D == DrawDataType3D.LineStripPrimitives) {
                    dd.PrimitiveTopology = PrimitiveTopology.TriangleList;
                    // Cylinder tessellation grows with width: 20 slices per unit, truncated, never
                    // fewer than 3. Example: width 0.5 gives 10 slices, width 0.1 gives 2, raised
                    // to 3.
                    int iSlices = (int)(20.0f * width);
                    if(iSlices < 3)
                        iSlices = 3;

                    if (linePattern == LinePattern.Solid) {
                        // Strip mode makes one cylinder per consecutive pair, so 4 points give 3
                        // cylinders. Each iteration fills only its own slot of aDD, so the
                        // parallel loop needs no locking.
                        DrawData[] aDD = new DrawData[len - 1];

                        Parallel.For(0, len - 1, SM.DefaultParallelOptions, i => {
                            //3D
                            SharpDX.Vector3 coord = coordsW[i];
                            SharpDX.Vector3 vert = coordsW[i + 1] - coordsW[i];
                            DrawData11 ddSegment = (DrawData11) CreateCylinder(width, width, vert.Length(), iSlices, 1, iColor,
                                iColor);
                            // Each cylinder is built with the segment's length, then rotated and
                            // moved so its centre sits at the segment midpoint. Example: from
                            // (0,0,0) to (0,0,2) the length is 2 and the translation is (0,0,1).
                            SharpDX.Matrix matT = SharpDX.Matrix.Translation(coord + vert / 2);
                            SharpDX.Vector3 vNormVert = new SharpDX.Vector3(vert.X, vert.Y, vert.Z);
                            vNormVert.Normalize();
                            // The rotation comes from the unit direction: yaw is atan2 of its X
                            // and Z, pitch is the arc cosine of its Y plus PI_Per2Double, and roll
                            // stays 0. For direction (0,0,1), yaw is atan2(0,1) = 0 and the arc
                            // cosine part is acos(0) = π/2.
                            var planeRotY = (float) System.Math.Atan2(vNormVert.X, vNormVert.Z);
                            var planeRotX = (float) (System.Math.Acos(vNormVert.Y) + PI_Per2Double);
                            SharpDX.Matrix matR = SharpDX.Matrix.RotationYawPitchRoll(planeRotY, planeRotX, 0.0f);
                            SharpDX.Matrix m = matR * matT;
                            ApplyTransform(ref ddSegment, ref matR, ref matT);

                            aDD[i] = ddSegment;
                        });

                        // The previous draw data is disposed and dd becomes the single object
                        // CombineDrawData builds from the cylinders, so settings made on the old
                        // object above do not carry over.
                        ElvaRo.RenderingEngine.DrawData.Dispose(dd);
                        dd = (DrawData11) CombineDrawData(new List<ElvaRo.RenderingEngine.DrawData>(aDD), false, true);
                    }
                    else {
                        Vector3ColorInt[] vecCoords = CreatePatterned3DHairLine(coordsW, null, separateLines,
                            linePattern, patternScale, iColor);
                        // len now counts the dash vertices returned above, not the input
                        // coordinates.
                        len = vecCoords.Length;

                        // With one or zero dash vertices nothing is rebuilt and dd keeps its
                        // previous vertex data.
                        if(1 < len) {
                        DrawData[] aDD = new DrawData[len - 1];

                        // Dash vertices are read as start/end pairs: pair i uses vertices 2i and
                        // 2i+1, so 6 dash vertices give 3 cylinders and a trailing odd vertex is
                        // not drawn.
                        Parallel.For(0, len / 2, SM.DefaultParallelOptions, i => {
                            //3D
                            SharpDX.Vector3 coord = vecCoords[i * 2].Position;
                            SharpDX.Vector3 vert = vecCoords[(i * 2) + 1].Position - vecCoords[i * 2].Position;
                            DrawData11 ddSegment = (DrawData11) CreateCylinder(width, width, vert.Length(), iSlices, 1, iColor,
                                iColor);
                            SharpDX.Matrix matT = SharpDX.Matrix.Translation(coord + vert / 2);
                            SharpDX.Vector3 vNormVert = new SharpDX.Vector3(vert.X, vert.Y, vert.Z);
                            vNormVert.Normalize();
                            var planeRotY = (float) System.Math.Atan2(vNormVert.X, vNormVert.Z);
                            var planeRotX = (float) (System.Math.Acos(vNormVert.Y) + PI_Per2Double);
                            SharpDX.Matrix matR = SharpDX.Matrix.RotationYawPitchRoll(planeRotY, planeRotX, 0.0f);
                            SharpDX.Matrix m = matR * matT;
                            ApplyTransform(ref ddSegment, ref matR, ref matT);

                            aDD[i] = ddSegment;
                        });

                        ElvaRo.RenderingEngine.DrawData.Dispose(dd);
                        dd = (DrawData11) CombineDrawData(new List<ElvaRo.RenderingEngine.DrawData>(aDD), false, true);
                        }
                    }
                }
                else if(drawDataType3D == DrawDataType3D.LineListPrimitives) {
                    dd.PrimitiveTopology = PrimitiveTopology.TriangleList;
                    int iSlices = (int)(20.0f * width);
                    if(iSlices < 3)
                        iSlices = 3;

                    if(linePattern == LinePattern.Solid) {
                        // List mode pairs coordinates 0-1, 2-3 and so on, so len/2 cylinders are
                        // made; with 5 points, 0-1 and 2-3 are drawn and point 4 is ignored.
                        DrawData[] aDD = new DrawData[len / 2];

                        Parallel.For(0, len / 2, SM.DefaultParallelOptions, (iRound) => {
                            int i = iRound * 2;

                            //3D
                            SharpDX.Vector3 coord = coordsW[i];
                            SharpDX.Vector3 vert = coordsW[i + 1] - coordsW[i];
                            DrawData11 ddSegment = (DrawData11) CreateCylinder(width, width, vert.Length(), iSlices, 1, iColor,
                                iColor);
                            // The translation is taken before vert is normalised in place on the
                            // next line; swapping the two would centre the cylinder on the
                            // midpoint of a unit-length vector instead of the segment.
                            SharpDX.Matrix matT = SharpDX.Matrix.Translation(coord + vert / 2);
                            vert.Normalize();
                            var planeRotY = (float) System.Math.Atan2(vert.X, vert.Z);
                            var planeRotX = (float) (System.Math.Acos(vert.Y) + PI_Per2Double);
                            SharpDX.Matrix matR = SharpDX.Matrix.RotationYawPitchRoll(planeRotY, planeRotX, 0.0f);
                            ApplyTransform(ref ddSegment, ref matR, ref matT);

                            aDD[iRound] = ddSegment;
                        });

                        ElvaRo.RenderingEngine.DrawData.Dispose(dd);
                        dd = (DrawData11) CombineDrawData(new List<ElvaRo.RenderingEngine.DrawData>(aDD), false, true);
                    }
                    else {
                        //Simulate it

                        Vector3ColorInt[] vecCoords = CreatePatterned3DHairLine(coordsW, null, separateLines,
                            linePattern, patternScale, iColor);
                        // As in strip mode, len now counts dash vertices, and each start/end pair
                        // becomes one cylinder.
                        len = vecCoords.Length;

                        if(1 < len) {
                            DrawData[] aDD = new DrawData[len - 1];

                            Parallel.For(0, len / 2, SM.DefaultParallelOptions, (i) => {
                                //3D
                                SharpDX.Vector3 coord = vecCoords[i * 2].Position;
                                SharpDX.Vector3 vert = vecCoords[(i * 2) + 1].Position - vecCoords[i * 2].Position;
                                DrawData11 ddSegment = (DrawData11) CreateCylinder(width, width, vert.Length(), iSlices, 1, iColor,
                                    iColor);
                                SharpDX.Matrix matT = SharpDX.Matrix.Translation(coord + vert / 2);
                                SharpDX.Vector3 vNormVert = new SharpDX.Vector3(vert.X, vert.Y, vert.Z);
                                vNormVert.Normalize();
                                var planeRotY = (float) System.Math.Atan2(vNormVert.X, vNormVert.Z);
                                var planeRotX = (float) (System.Math.Acos(vNormVert.Y) + PI_Per2Double);
                                SharpDX.Matrix matR = SharpDX.Matrix.RotationYawPitchRoll(planeRotY, planeRotX, 0.0f);
                                SharpDX.Matrix m = matR * matT;
                                ApplyTransform(ref ddSegment, ref matR, ref matT);

                                aDD[i] = ddSegment;
                            });

                        ElvaRo.RenderingEngine.DrawData.Dispose(dd);
                        dd = (DrawData11) CombineDrawData(new List<ElvaRo.RenderingEngine.DrawData>(aDD), false, true);
                    }
                    }
                }

            ddRef = dd;
        }

        /// <summary>
        /// Per-vertex-colour 3D line: aColors is indexed in step with coordsW, so it needs at least
        /// as many entries. Returns null for a null or empty array. The enum names pair the other
        /// way round from UpdateLineDrawData3D, but in both methods the default optimization yields
        /// hairlines and any other value yields cylinders.
        /// </summary>
        public override ElvaRo.RenderingEngine.DrawData MakeLineDrawData3D(
            SharpDX.Vector3[] coordsW, bool separateLines, float width, LineOptimization lineOptimization,
            LinePattern linePattern, int patternScale, LineAntialias aa,
            ElvaRo.RenderingDefinitions.ColorRD[] aColors, LineJointMitering lineJointMitering) {

            if(coordsW == null || coordsW.Length < 1) {return null;}

            DrawDataType3D type = DrawDataType3D.LineListPrimitives;
            if(separateLines) {
                if(lineOptimization == default(LineOptimization))
                    type = DrawDataType3D.LineListPrimitives;
                else type = DrawDataType3D.LinesDxLine;
            }
            else {
                if(lineOptimization == default(LineOptimization))
                    type = DrawDataType3D.LineStripPrimitives;
                else type = DrawDataType3D.LineStripDxLine;
            }

            // Created up front: the hairline branches fill it, the cylinder branches dispose it
            // and return the merged result.
            DrawData11 dd = new DrawData11(this);
            int len = coordsW.Length;

            if(type == DrawDataType3D.LineListPrimitives ||
                type == DrawDataType3D.LineStripPrimitives) {

                if(linePattern == LinePattern.Solid) {
                    // Solid hairlines copy each coordinate with its own colour into V3CI;
                    // separateLines picks LineList or LineStrip as in the 2D hairline.
                    dd.PrimitiveTopology = separateLines ? PrimitiveTopology.LineList : PrimitiveTopology.LineStrip;

                    var verts = new Vector3ColorInt[len];
                    Parallel.For(0, len, SM.DefaultParallelOptions, (i) => {
                        verts[i].Position = coordsW[i];
                        verts[i].Color = aColors[i].ToArgb();
                    });

                    dd.V3CI = verts;
                    dd.VertexCount = len;
                    // 16 bytes per vertex: a Vector3 position plus the int colour.
                    dd.VertexStride = 16;

                    dd.CurrentVectorSource = DrawData11.VectorSource.V3CI;
                }
                else {
                    dd.PrimitiveTopology = PrimitiveTopology.LineList;
                    // The colour count, not the coordinate count, sizes the int array handed to
                    // the dash builder.
                    len = aColors.Length;
                    int[] iaColors = new int[len];
                    for(int i = 0; i < len; ++i) {
                        iaColors[i] = aColors[i].ToArgb();
                    }

                    MakePatternedHairLine3D(ref dd, ref coordsW, iaColors, linePattern, patternScale,
                        separateLines);
                }
            }
            else if(type == DrawDataType3D.LineStripDxLine) {
                dd.PrimitiveTopology = PrimitiveTopology.TriangleList;

                List<ElvaRo.RenderingEngine.DrawData> lstDD = new List<ElvaRo.RenderingEngine.DrawData>(len);
                int iSlices = (int)(20.0f * width);
                if(iSlices < 3)
                    iSlices = 3;

                if(linePattern == LinePattern.Solid) {
                    DrawData[] aDD = new DrawData[len - 1];

                    // The solid strip loop runs sequentially and builds len-1 cylinders, one per
                    // consecutive pair.
                    for(int i = 0; i < len - 1; i++) {
                        SharpDX.Vector3 coord = coordsW[i];
                        SharpDX.Vector3 vert = coordsW[i + 1] - coordsW[i];
                        // Each cylinder's two ends are given the colours of the two coordinates it
                        // joins.
                        int iColor0 = aColors[i].ToArgb();
                        int iColor1 = aColors[i + 1].ToArgb();

                        DrawData11 ddSegment = (DrawData11) CreateCylinder(width, width, vert.Length(), iSlices, 1, iColor0,
                            iColor1);
                        SharpDX.Matrix matT = SharpDX.Matrix.Translation(coord + vert / 2);
                        SharpDX.Vector3 vNormVert = new SharpDX.Vector3(vert.X, vert.Y, vert.Z);
                        vNormVert.Normalize();
                        var planeRotY = (float) System.Math.Atan2(vNormVert.X, vNormVert.Z);
                        var planeRotX = (float) (System.Math.Acos(vNormVert.Y) + PI_Per2Double);
                        SharpDX.Matrix matR = SharpDX.Matrix.RotationYawPitchRoll(planeRotY, planeRotX, 0.0f);
                        SharpDX.Matrix m = matR * matT;
                        ApplyTransform(ref ddSegment, ref matR, ref matT);

                        aDD[i] = ddSegment;
                    }

                    // As in the single-colour version, the empty draw data made above is disposed
                    // and replaced by the merged cylinders.
                    ElvaRo.RenderingEngine.DrawData.Dispose(dd);
                    dd = (DrawData11) CombineDrawData(new List<ElvaRo.RenderingEngine.DrawData>(aDD), false, true);
                }
                else {
                    len = aColors.Length;
                    int[] iaColors = new int[len];
                    for(int i = 0; i < len; ++i) {
                        iaColors[i] = aColors[i].ToArgb();
                    }
                    Vector3ColorInt[] vecCoords = CreatePatterned3DHairLine(coordsW, null, separateLines,
                        linePattern, patternScale, iaColors);
                    len = vecCoords.Length;

                    if(1 < len) {
                    DrawData[] aDD = new DrawData[len - 1];

                    Parallel.For(0, len / 2, SM.DefaultParallelOptions, (i) => {
                        SharpDX.Vector3 coord = vecCoords[i * 2].Position;
                        SharpDX.Vector3 vert = vecCoords[(i * 2) + 1].Position - vecCoords[i * 2].Position;
                        // Dash colours come from the dash vertices themselves, so each dash end
                        // keeps the colour the dash builder assigned to it.
                        int iColor0 = vecCoords[i * 2].Color;
                        int iColor1 = vecCoords[(i * 2) + 1].Color;

                        DrawData11 ddSegment = (DrawData11) CreateCylinder(width, width, vert.Length(), iSlices, 1, iColor0,
                            iColor1);
                        SharpDX.Matrix matT = SharpDX.Matrix.Translation(coord + vert / 2);
                        SharpDX.Vector3 vNormVert = new SharpDX.Vector3(vert.X, vert.Y, vert.Z);
                        vNormVert.Normalize();
                        var planeRotY = (float) System.Math.Atan2(vNormVert.X, vNormVert.Z);
                        var planeRotX = (float) (System.Math.Acos(vNormVert.Y) + PI_Per2Double);
                        SharpDX.Matrix matR = SharpDX.Matrix.RotationYawPitchRoll(planeRotY, planeRotX, 0.0f);
                        SharpDX.Matrix m = matR * matT;
                        ApplyTransform(ref ddSegment, ref matR, ref matT);

                        aDD[i] = ddSegment;
                    });

                    ElvaRo.RenderingEngine.DrawData.Dispose(dd);
                    dd = (DrawData11) CombineDrawData(new List<ElvaRo.RenderingEngine.DrawData>(aDD), false, true);
                    }
                }
            }
            else if(type == DrawDataType3D.LinesDxLine) {
                dd.PrimitiveTopology = PrimitiveTopology.TriangleList;

                int iSlices = (int)(20.0f * width);
                if(iSlices < 3)
                    iSlices = 3;

                List<ElvaRo.RenderingEngine.DrawData> lstDD = new List<ElvaRo.RenderingEngine.DrawData>(len);
                // Separate lines collect their cylinders in lstDD. Patterned input is first cut
                // into dashes, then each start/end pair of dash vertices becomes one cylinder.
                if(linePattern != LinePattern.Solid) {
                    len = aColors.Length;
                    int[] iaColors = new int[len];
                    for(int i = 0; i < len; ++i) {
                        iaColors[i] = aColors[i].ToArgb();
                    }
                    Vector3ColorInt[] vecCoords = CreatePatterned3DHairLine(coordsW, null, separateLines,
                        linePattern, patternScale, iaColors);
                    for(int i = 0; i < vecCoords.Length - 1; i += 2) {
                        SharpDX.Vector3 coord = vecCoords[i].Position;
                        SharpDX.Vector3 vert = vecCoords[i + 1].Position - vecCoords[i].Position;

                        DrawData11 ddSegment = (DrawData11) CreateCylinder(width, width, vert.Length(), iSlices, 1,
                            vecCoords[i].Color, vecCoords[i + 1].Color);
                        SharpDX.Matrix matT = SharpDX.Matrix.Translation(coord + vert / 2);
                        coord += vert;
                        vert.Normalize();
                        var planeRotY = (float) System.Math.Atan2(vert.X, vert.Z);
                        var planeRotX = (float) (System.Math.Acos(vert.Y) + PI_Per2Double);
                        SharpDX.Matrix matR = SharpDX.Matrix.RotationYawPitchRoll(planeRotY, planeRotX, 0.0f);
                        ApplyTransform(ref ddSegment, ref matR, ref matT);

                        lstDD.Add(ddSegment);
                    }
                }
                else {
                    // Solid separate lines step by two, so 5 coordinates give the pairs 0-1 and
                    // 2-3 and the last point is skipped; each cylinder end takes the colour of its
                    // coordinate.
                    for(int i = 0; i < len - 1; i+=2) {
                        SharpDX.Vector3 coord = coordsW[i];
                        SharpDX.Vector3 vert = coordsW[i + 1] - coordsW[i];

                        DrawData11 ddSegment = (DrawData11) CreateCylinder(width, width, vert.Length(), iSlices, 1, aColors[i].ToArgb(),
                            aColors[i+1].ToArgb());
                        SharpDX.Matrix matT = SharpDX.Matrix.Translation(coord + vert / 2);
                        coord += vert;
                        vert.Normalize();
                        var planeRotY = (float) System.Math.Atan2(vert.X, vert.Z);
                        var planeRotX = (float) (System.Math.Acos(vert.Y) + PI_Per2Double);
                        SharpDX.Matrix matR = SharpDX.Matrix.RotationYawPitchRoll(planeRotY, planeRotX, 0.0f);
                        ApplyTransform(ref ddSegment, ref matR, ref matT);

                        lstDD.Add(ddSegment);
                    }
                }

                // All cylinders are merged into one replacement, and the placeholder made at the
                // top is disposed.
                ElvaRo.RenderingEngine.DrawData.Dispose(dd);
                dd = (DrawData11) CombineDrawData(lstDD, false, true);
            }

            return dd;
        }

        /// <summary>
        /// Carries per-vertex float values through the colour-based builder. Each coordinate gets
        /// ColorRD.FromArgb(i), its own index, and after the geometry is built every vertex colour
        /// is read back as an index into aValues; this relies on ToArgb returning the int FromArgb
        /// received. Example: a vertex from coordinate 3 carries colour 3 and receives aValues[3].
        /// aValues must cover every coordinate, since it sizes the colour array the overload
        /// indexes by coordinate.
        /// </summary>
        ElvaRo.RenderingEngine.DrawData MakeLineDrawData3D(SharpDX.Vector3[] aCoordsW,
            bool separateLines,
            float lineWidth,
            LineOptimization lineOptimization,
            LinePattern linePattern,
            int patternScale,
            LineAntialias normal, float[] aValues) {
            ColorRD[] aColors = new ColorRD[aValues.Length];
            for(int i = 0; i < aColors.Length; ++i) {
                aColors[i] = ColorRD.FromArgb(i);
            }

            // The returned object holds either hairline vertices in V3CI or cylinder geometry,
            // which the lines below read from V3NCI.
            DrawData11 dd = (DrawData11) MakeLineDrawData3D(aCoordsW, separateLines, lineWidth, lineOptimization, linePattern,
                patternScale, normal, aColors, LineJointMitering.Mitered);

            // Hairlines come back as V3CI (position and colour only). Their values go into V3V,
            // the 16-byte position-and-value layout the wireframe builders use for hairlines.
            if(dd.V3NCI == null && dd.V3CI != null) {
                // Each hairline vertex keeps its position and swaps its colour index for the
                // matching value.
                dd.V3V = new Vector3Value[dd.V3CI.Length];
                for(int i = 0; i < dd.V3CI.Length; ++i) {
                    dd.V3V[i].Position = dd.V3CI[i].Position;
                    dd.V3V[i].Value = aValues[dd.V3CI[i].Color];
                }
                // The colour array is released and CurrentVectorSource switched, so the draw data
                // reads only the new value layout.
                dd.V3CI = null;
                dd.VertexStride = 16;
                dd.CurrentVectorSource = DrawData11.VectorSource.V3V;
                dd.MarkVertexDataDirty();
                return dd;
            }

            // Otherwise the call above produced V3NCI vertices; every vertex gets one value.
            dd.V3NV = new Vector3Normal3Value[dd.V3NCI.Length];
            for(int i = 0; i < dd.V3NCI.Length; ++i) {
                dd.V3NV[i].Position = dd.V3NCI[i].Position;
                dd.V3NV[i].Normal = dd.V3NCI[i].Normal;
                // The normal is kept, and each cylinder vertex gets the value of whichever
                // coordinate index its colour carries.
                dd.V3NV[i].Value = aValues[dd.V3NCI[i].Color];
            }
            dd.V3NCI = null;
            // 28 bytes per vertex: 12 for the position, 12 for the normal and 4 for the value.
            dd.VertexStride = 28;
            // Flagged dirty because the vertex arrays were swapped after the geometry was built.
            dd.MarkVertexDataDirty();
            return dd;
        }
        #endregion
    }
}
