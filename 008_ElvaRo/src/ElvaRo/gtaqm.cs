/*
 * Builds gtaqf meshes for 3D polylines, for polylines that carry a float per point, for flat 2D
 * strips with a running dash coordinate, for outlines and for a flat quad. The public line methods
 * first pick a line kind from separateSegments and lineStyle. Line kinds either fill a vertex
 * array for line primitives directly, or build one tube piece per segment, which ceihg moves to
 * the segment's midpoint and turns along it. The pieces are then merged by xwzax into a mesh that
 * replaces the old one, after the old one has been passed to gtanv.cfduk. Most tube loops run
 * through Parallel.For with the shared gtami.bsasj options. The fcwkm field sets the distance at
 * which the 2D builders hand a segment to ceida or ceidb.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo
{
    internal partial class gtaqm : ElvaRo.RenderingEngine.RenderingEngineBase, gtast
    {
        /// <summary>
        /// Only raises the fcwjb flag; the flag is read elsewhere.
        /// </summary>
        public override void xwzgh()
        {
            fcwjb = true;
        }

        /// <summary>
        /// Single-colour entry point. It always starts from a fresh gtaqf, so with null or empty
        /// points the caller gets that empty mesh back rather than null, because xwzgi returns
        /// before touching target.
        /// </summary>
        public override gtanv xwzgk(SharpDX.Vector3[] points, bool separateSegments, float width, gtasb lineStyle, gtarz pattern, int patternScale, gtasa lineOptions, ElvaRo.RenderingDefinitions.ColorRD color, gtasd renderOptions)
        {
            gtanv result = new gtaqf(this);
            xwzgi(ref result, points, separateSegments, width, lineStyle, pattern, patternScale, lineOptions, color, renderOptions);
            return result;
        }

        /// <summary>
        /// Fills target in place and reuses it when it already is a gtaqf. The line kind follows
        /// from two flags: separateSegments with a default lineStyle gives epdrb, separateSegments
        /// with a set lineStyle gives epdqy, a default lineStyle without separateSegments gives
        /// epdrc, and a set lineStyle without it gives epdqz. epdrb and epdrc become line
        /// primitives, while epdqz and epdqy become merged tubes of the given width.
        /// </summary>
        public override void xwzgi(ref gtanv target, SharpDX.Vector3[] points, bool separateSegments, float width, gtasb lineStyle, gtarz pattern, int patternScale, gtasa lineOptions, ElvaRo.RenderingDefinitions.ColorRD color, gtasd renderOptions)
        {
            // A target of another mesh type is not converted; a new gtaqf is made and stored in
            // target at the end instead.
            gtaqf mesh = target as gtaqf;
            gtary lineKind;
            if (mesh == null)
            {
                mesh = new gtaqf(this);
            }
            // Returning here leaves target exactly as the caller passed it, and any gtaqf created
            // just above is dropped.
            if (points == null || points.Length < 1)
            {
                return;
            }
            if (separateSegments)
            {
                lineKind = (lineStyle == default(gtasb)) ? gtary.epdrb : gtary.epdqy;
            }
            else
            {
                lineKind = (lineStyle == default(gtasb)) ? gtary.epdrc : gtary.epdqz;
            }
            // The colour is converted to its int form once, so every parallel iteration below can
            // reuse it.
            int colorValue = color.ivhfw();
            int count = points.Length;
            // Line-primitive path. Dashes and separate segments need LineList because each pair of
            // vertices is its own line, while a plain connected line can share vertices in a
            // LineStrip.
            if (lineKind == gtary.epdrb || lineKind == gtary.epdrc)
            {
                mesh.apflr = (separateSegments || pattern != gtarz.wsovu) ? SharpDX.Direct3D.PrimitiveTopology.LineList : SharpDX.Direct3D.PrimitiveTopology.LineStrip;
                // With pattern wsovu the caller's point array is stored as it is, with one shared
                // colour, and nsotu is then called on the mesh.
                if (pattern == gtarz.wsovu)
                {
                    mesh.apflp = 12;
                    mesh.apfmj = gtaqf.okowx.yffdu;
                    mesh.apfms = points;
                    mesh.apflo = count;
                    mesh.apfmx = colorValue;
                    mesh.nsotu();
                }
                else
                {
                    // Patterned lines go to ceiho, which receives the mesh and points by ref and
                    // fills in the dash vertices itself.
                    ceiho(ref mesh, ref points, color.ivhfw(), pattern, patternScale, separateSegments);
                }
            }
            else
            {
                if (lineKind == gtary.epdqz)
                {
                    // Tube path for a connected line: each consecutive pair of points becomes its
                    // own closed piece, so the pieces are drawn as a TriangleList.
                    mesh.apflr = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
                    // The number of sides around a tube grows with the width, but never drops
                    // below 3. Width 0.1 gives (int)2.0 = 2, which is raised to 3; width 0.5 gives
                    // 10.
                    int segmentCount = (int)(20f * width);
                    segmentCount = (segmentCount < 3) ? 3 : segmentCount;
                    if (pattern == gtarz.wsovu)
                    {
                        // A connected line of n points has n-1 segments, so there is one piece per
                        // gap between neighbours.
                        gtanv[] pieces = new gtanv[count - 1];
                        // Each iteration writes only its own slot in pieces, so the iterations can
                        // run in parallel without locks.
                        System.Threading.Tasks.Parallel.For(0, count - 1, gtami.bsasj, delegate (int index)
                        {
                            SharpDX.Vector3 start = points[index];
                            SharpDX.Vector3 direction = points[index + 1] - points[index];
                            // The piece is built with its length equal to the segment length, so
                            // only rotation and translation are needed to place it.
                            gtaqf piece = (gtaqf)xwzgk(width, width, direction.Length(), segmentCount, 1, colorValue);
                            // The piece is translated to the segment midpoint, which means the
                            // piece is assumed to be built centred on its own origin.
                            SharpDX.Matrix translation = SharpDX.Matrix.Translation(start + (direction / 2f));
                            SharpDX.Vector3 normal = new SharpDX.Vector3(direction.X, direction.Y, direction.Z);
                            normal.Normalize();
                            // Yaw is the heading of the segment in the X-Z plane, taken from
                            // atan2(X, Z); for a direction along +X it is atan2(1, 0) = π/2.
                            float yaw = (float)System.Math.Atan2(normal.X, normal.Z);
                            // Pitch is the angle between the unit direction and +Y, taken from
                            // acos of its Y component, with PI_Per2Double added so that the
                            // piece's own axis lines up with the segment.
                            float pitch = (float)(System.Math.Acos(normal.Y) + PI_Per2Double);
                            SharpDX.Matrix rotation = SharpDX.Matrix.RotationYawPitchRoll(yaw, pitch, 0f);
                            // ceihg takes both matrices by ref and applies them to the piece's
                            // vertices.
                            ceihg(ref piece, ref rotation, ref translation);
                            pieces[index] = piece;
                        });
                        // The mesh being replaced is passed to cfduk before the merged mesh takes
                        // its place in the local variable.
                        gtanv.cfduk(mesh);
                        // xwzax joins all the pieces into one new gtaqf, which becomes the result.
                        mesh = (gtaqf)xwzax(new List<gtanv>(pieces), false, true, true);
                    }
                    else
                    {
                        // hnqer turns the polyline into dash points. Entries 2i and 2i+1 are the
                        // start and end of one dash, each with a position (cwyhb) and a colour
                        // (eavpo).
                        gtaro[] patternPoints = hnqer(points, null, separateSegments, pattern, patternScale, colorValue);
                        count = patternPoints.Length;
                        gtanv[] pieces = new gtanv[count - 1];
                        // The loop runs once per dash pair. With 7 dash points it runs 3 times and
                        // the seventh point is not used.
                        System.Threading.Tasks.Parallel.For(0, count / 2, gtami.bsasj, delegate (int index)
                        {
                            SharpDX.Vector3 start = patternPoints[index * 2].cwyhb;
                            SharpDX.Vector3 direction = patternPoints[index * 2 + 1].cwyhb - start;
                            // This overload gets the colours of both dash ends, so each dash piece
                            // carries the two colours hnqer gave it.
                            gtaqf piece = (gtaqf)xwzgk(width, width, direction.Length(), segmentCount, 1, patternPoints[index * 2].eavpo, patternPoints[index * 2 + 1].eavpo);
                            SharpDX.Matrix translation = SharpDX.Matrix.Translation(start + (direction / 2f));
                            direction.Normalize();
                            float yaw = (float)System.Math.Atan2(direction.X, direction.Z);
                            float pitch = (float)(System.Math.Acos(direction.Y) + PI_Per2Double);
                            SharpDX.Matrix rotation = SharpDX.Matrix.RotationYawPitchRoll(yaw, pitch, 0f);
                            ceihg(ref piece, ref rotation, ref translation);
                            pieces[index] = piece;
                        });
                        gtanv.cfduk(mesh);
                        mesh = (gtaqf)xwzax(new List<gtanv>(pieces), false, true, true);
                    }
                }
                else if (lineKind == gtary.epdqy)
                {
                    // Tube path for separate segments: points are read in pairs (0,1), (2,3) and
                    // so on, and never joined across pairs.
                    mesh.apflr = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
                    int segmentCount = (int)(20f * width);
                    segmentCount = (segmentCount < 3) ? 3 : segmentCount;
                    if (pattern == gtarz.wsovu)
                    {
                        // There is one piece per point pair; with an odd number of points the last
                        // point has no partner and is ignored.
                        gtanv[] pieces = new gtanv[count / 2];
                        System.Threading.Tasks.Parallel.For(0, count / 2, gtami.bsasj, delegate (int index)
                        {
                            SharpDX.Vector3 start = points[index * 2];
                            SharpDX.Vector3 direction = points[index * 2 + 1] - start;
                            gtaqf piece = (gtaqf)xwzgk(width, width, direction.Length(), segmentCount, 1, colorValue);
                            SharpDX.Matrix translation = SharpDX.Matrix.Translation(start + (direction / 2f));
                            direction.Normalize();
                            float yaw = (float)System.Math.Atan2(direction.X, direction.Z);
                            float pitch = (float)(System.Math.Acos(direction.Y) + PI_Per2Double);
                            SharpDX.Matrix rotation = SharpDX.Matrix.RotationYawPitchRoll(yaw, pitch, 0f);
                            ceihg(ref piece, ref rotation, ref translation);
                            pieces[index] = piece;
                        });
                        gtanv.cfduk(mesh);
                        mesh = (gtaqf)xwzax(new List<gtanv>(pieces), false, true, true);
                    }
                    else
                    {
                        // The same dash splitting as in the connected tube case, except that this
                        // branch checks that there is at least one dash.
                        gtaro[] patternPoints = hnqer(points, null, separateSegments, pattern, patternScale, colorValue);
                        count = patternPoints.Length;
                        // With fewer than two dash points nothing is built, and the mesh keeps
                        // only the TriangleList topology set above.
                        if (1 < count)
                        {
                            gtanv[] pieces = new gtanv[count - 1];
                            System.Threading.Tasks.Parallel.For(0, count / 2, gtami.bsasj, delegate (int index)
                            {
                                SharpDX.Vector3 start = patternPoints[index * 2].cwyhb;
                                SharpDX.Vector3 direction = patternPoints[index * 2 + 1].cwyhb - start;
                                gtaqf piece = (gtaqf)xwzgk(width, width, direction.Length(), segmentCount, 1, patternPoints[index * 2].eavpo, patternPoints[index * 2 + 1].eavpo);
                                SharpDX.Matrix translation = SharpDX.Matrix.Translation(start + (direction / 2f));
                                direction.Normalize();
                                float yaw = (float)System.Math.Atan2(direction.X, direction.Z);
                                float pitch = (float)(System.Math.Acos(direction.Y) + PI_Per2Double);
                                SharpDX.Matrix rotation = SharpDX.Matrix.RotationYawPitchRoll(yaw, pitch, 0f);
                                ceihg(ref piece, ref rotation, ref translation);
                                pieces[index] = piece;
                            });
                            gtanv.cfduk(mesh);
                            mesh = (gtaqf)xwzax(new List<gtanv>(pieces), false, true, true);
                        }
                    }
                }
            }
            // Each path ends here, so the caller's reference always ends up pointing to the mesh
            // that was built, which may be a different object from the one passed in.
            target = mesh;
        }

        /// <summary>
        /// Per-vertex colour entry point. Unlike the single-colour overload, it returns null when
        /// there are no points. colors is read by point index, so it needs at least as many entries
        /// as points. The mapping from lineStyle to line kind is the reverse of xwzgi's: a default
        /// lineStyle gives epdqy or epdqz, which this method draws as line primitives.
        /// </summary>
        public override gtanv xwzgk(SharpDX.Vector3[] points, bool separateSegments, float width, gtasb lineStyle, gtarz pattern, int patternScale, gtasa lineOptions, ElvaRo.RenderingDefinitions.ColorRD[] colors, gtasd renderOptions)
        {
            if (points == null || points.Length < 1)
            {
                return null;
            }
            // The initial value is always overwritten by the branch below; it only gives lineKind
            // a definite value.
            gtary lineKind = gtary.epdqz;
            if (separateSegments)
            {
                lineKind = (lineStyle == default(gtasb)) ? gtary.epdqy : gtary.epdrb;
            }
            else
            {
                lineKind = (lineStyle == default(gtasb)) ? gtary.epdqz : gtary.epdrc;
            }
            gtaqf mesh = new gtaqf(this);
            int count = points.Length;
            // Line-primitive path with one colour per vertex.
            if (lineKind == gtary.epdqy || lineKind == gtary.epdqz)
            {
                if (pattern == gtarz.wsovu)
                {
                    // Separate segments use LineList, so points (0,1), (2,3) and so on each form a
                    // line; otherwise LineStrip links every neighbour.
                    mesh.apflr = (separateSegments ? SharpDX.Direct3D.PrimitiveTopology.LineList : SharpDX.Direct3D.PrimitiveTopology.LineStrip);
                    gtant[] vertices = new gtant[count];
                    // Builds the vertex array in parallel, with each index writing only its own
                    // entry. Every vertex gets position ebhwd and colour ebhwe from the point at
                    // the same index.
                    System.Threading.Tasks.Parallel.For(0, count, gtami.bsasj, delegate (int index)
                    {
                        vertices[index].ebhwd = points[index];
                        vertices[index].ebhwe = colors[index].ivhfw();
                    });
                    // The vertex array, its length, the value 16 in apflp and the format yffdq are
                    // stored together; these differ from the single-colour path, which uses 12 and
                    // yffdu.
                    mesh.apfmo = vertices;
                    mesh.apflo = count;
                    mesh.apflp = 16;
                    mesh.apfmj = gtaqf.okowx.yffdq;
                }
                else
                {
                    // Dashes are always independent pairs, so the topology is LineList even for a
                    // connected line.
                    mesh.apflr = SharpDX.Direct3D.PrimitiveTopology.LineList;
                    count = colors.Length;
                    int[] colorValues = new int[count];
                    for (int index = 0; index < count; index++)
                    {
                        colorValues[index] = colors[index].ivhfw();
                    }
                    // ceihp gets one colour per entry of colors, not per point; that count is
                    // taken from colors.Length.
                    ceihp(ref mesh, ref points, colorValues, pattern, patternScale, separateSegments);
                }
                return mesh;
            }
            else
            {
                // Tube path for a connected line with colours along it. This branch uses ceiav,
                // which takes a start colour and an end colour.
                if (lineKind == gtary.epdrc)
                {
                    mesh.apflr = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
                    // Same side count rule as in xwzgi: (int)(20 × width), with a floor of 3.
                    int segmentCount = (int)(20f * width);
                    segmentCount = (segmentCount < 3) ? 3 : segmentCount;
                    if (pattern == gtarz.wsovu)
                    {
                        gtanv[] pieces = new gtanv[count - 1];
                        // This loop is sequential, unlike the other tube loops, and writes piece i
                        // for points i and i+1.
                        for (int index = 0; index < count - 1; index++)
                        {
                            SharpDX.Vector3 start = points[index];
                            SharpDX.Vector3 direction = points[index + 1] - points[index];
                            int startColor = colors[index].ivhfw();
                            int endColor = colors[index + 1].ivhfw();
                            // The segment's start colour and end colour become the piece's two end
                            // colours, so colour blends along each tube.
                            gtaqf piece = (gtaqf)ceiav(width, width, direction.Length(), segmentCount, 1, startColor, endColor);
                            SharpDX.Matrix translation = SharpDX.Matrix.Translation(start + (direction / 2f));
                            SharpDX.Vector3 normal = new SharpDX.Vector3(direction.X, direction.Y, direction.Z);
                            normal.Normalize();
                            float yaw = (float)System.Math.Atan2(normal.X, normal.Z);
                            float pitch = (float)(System.Math.Acos(normal.Y) + PI_Per2Double);
                            SharpDX.Matrix rotation = SharpDX.Matrix.RotationYawPitchRoll(yaw, pitch, 0f);
                            ceihg(ref piece, ref rotation, ref translation);
                            pieces[index] = piece;
                        }
                        gtanv.cfduk(mesh);
                        mesh = (gtaqf)xwzax(new List<gtanv>(pieces), false, true, true);
                        return mesh;
                    }
                    // Patterned tubes: hnqes splits the line into dash vertex pairs and takes the
                    // colours along as ints.
                    count = colors.Length;
                    int[] colorValues = new int[count];
                    for (int index = 0; index < count; index++)
                    {
                        colorValues[index] = colors[index].ivhfw();
                    }
                    gtant[] patternVertices = hnqes(points, null, separateSegments, pattern, patternScale, colorValues);
                    count = patternVertices.Length;
                    gtanv[] patternPieces = new gtanv[count - 1];
                    // One iteration per dash pair; entries 2i and 2i+1 give the position (ebhwd)
                    // and colour (ebhwe) of each dash end.
                    System.Threading.Tasks.Parallel.For(0, count / 2, gtami.bsasj, delegate (int index)
                    {
                        SharpDX.Vector3 start = patternVertices[index * 2].ebhwd;
                        SharpDX.Vector3 direction = patternVertices[index * 2 + 1].ebhwd - start;
                        gtaqf piece = (gtaqf)ceiav(width, width, direction.Length(), segmentCount, 1, patternVertices[index * 2].ebhwe, patternVertices[index * 2 + 1].ebhwe);
                        SharpDX.Matrix translation = SharpDX.Matrix.Translation(start + (direction / 2f));
                        direction.Normalize();
                        float yaw = (float)System.Math.Atan2(direction.X, direction.Z);
                        float pitch = (float)(System.Math.Acos(direction.Y) + PI_Per2Double);
                        SharpDX.Matrix rotation = SharpDX.Matrix.RotationYawPitchRoll(yaw, pitch, 0f);
                        ceihg(ref piece, ref rotation, ref translation);
                        patternPieces[index] = piece;
                    });
                    gtanv.cfduk(mesh);
                    mesh = (gtaqf)xwzax(new List<gtanv>(patternPieces), false, true, true);
                    return mesh;
                }
                else if (lineKind == gtary.epdrb)
                {
                    // Tube path for separate segments with colours; pieces are gathered in a List,
                    // so its size follows the number of pairs actually built.
                    mesh.apflr = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
                    int segmentCount = (int)(20f * width);
                    segmentCount = (segmentCount < 3) ? 3 : segmentCount;
                    List<gtanv> pieces = new List<gtanv>(count);
                    if (pattern != gtarz.wsovu)
                    {
                        count = colors.Length;
                        int[] colorValues = new int[count];
                        for (int index = 0; index < count; index++)
                        {
                            colorValues[index] = colors[index].ivhfw();
                        }
                        gtant[] patternVertices = hnqes(points, null, separateSegments, pattern, patternScale, colorValues);
                        // Steps two at a time and stops before the last index, so an odd trailing
                        // dash vertex is skipped.
                        for (int index = 0; index < patternVertices.Length - 1; index += 2)
                        {
                            SharpDX.Vector3 start = patternVertices[index].ebhwd;
                            SharpDX.Vector3 direction = patternVertices[index + 1].ebhwd - start;
                            gtaqf piece = (gtaqf)ceiav(width, width, direction.Length(), segmentCount, 1, patternVertices[index].ebhwe, patternVertices[index + 1].ebhwe);
                            SharpDX.Matrix translation = SharpDX.Matrix.Translation(start + (direction / 2f));
                            direction.Normalize();
                            float yaw = (float)System.Math.Atan2(direction.X, direction.Z);
                            float pitch = (float)(System.Math.Acos(direction.Y) + PI_Per2Double);
                            SharpDX.Matrix rotation = SharpDX.Matrix.RotationYawPitchRoll(yaw, pitch, 0f);
                            ceihg(ref piece, ref rotation, ref translation);
                            pieces.Add(piece);
                        }
                    }
                    else
                    {
                        // Raw point pairs (0,1), (2,3) and so on; each uses the colours of its own
                        // two points.
                        for (int index = 0; index < count - 1; index += 2)
                        {
                            SharpDX.Vector3 start = points[index];
                            SharpDX.Vector3 direction = points[index + 1] - start;
                            gtaqf piece = (gtaqf)ceiav(width, width, direction.Length(), segmentCount, 1, colors[index].ivhfw(), colors[index + 1].ivhfw());
                            SharpDX.Matrix translation = SharpDX.Matrix.Translation(start + (direction / 2f));
                            direction.Normalize();
                            float yaw = (float)System.Math.Atan2(direction.X, direction.Z);
                            float pitch = (float)(System.Math.Acos(direction.Y) + PI_Per2Double);
                            SharpDX.Matrix rotation = SharpDX.Matrix.RotationYawPitchRoll(yaw, pitch, 0f);
                            ceihg(ref piece, ref rotation, ref translation);
                            pieces.Add(piece);
                        }
                    }
                    gtanv.cfduk(mesh);
                    mesh = (gtaqf)xwzax(pieces, false, true, true);
                    return mesh;
                }
            }
            // Only reached if none of the four line kinds matched.
            return mesh;
        }

        /// <summary>
        /// Builds a line whose vertices carry a float from values instead of a colour. It does this
        /// through the per-vertex colour overload: the colour given to point i is FromArgb(i), and
        /// each vertex's int colour (npjhx) is then used as an index back into values.
        /// </summary>
        private gtanv ceidg(SharpDX.Vector3[] points, bool separateSegments, float width, gtasb lineStyle, gtarz pattern, int patternScale, gtasa lineOptions, float[] values)
        {
            // values decides the length, so there is one fake colour per value; this means values
            // must be at least as long as points.
            ElvaRo.RenderingDefinitions.ColorRD[] colorIndices = new ElvaRo.RenderingDefinitions.ColorRD[values.Length];
            for (int index = 0; index < colorIndices.Length; index++)
            {
                // The colour holds the point index, so the index survives whatever splitting or
                // merging the mesh builder does.
                colorIndices[index] = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(index);
            }
            // gtasd.nkutr is always used here, whatever render options the caller would pass
            // elsewhere.
            gtaqf mesh = (gtaqf)xwzgk(points, separateSegments, width, lineStyle, pattern, patternScale, lineOptions, colorIndices, gtasd.nkutr);
            // Copies each gtamz vertex into a gtana vertex: position (npjhv) and npjhw are kept,
            // and the colour is replaced by the looked-up value.
            mesh.apfmq = new gtana[mesh.apfmp.Length];
            for (int index = 0; index < mesh.apfmp.Length; index++)
            {
                mesh.apfmq[index].tynub = mesh.apfmp[index].npjhv;
                mesh.apfmq[index].tynuc = mesh.apfmp[index].npjhw;
                // Example: a vertex made from point 3 has npjhx == 3, so it gets values[3].
                mesh.apfmq[index].tynud = values[mesh.apfmp[index].npjhx];
            }
            // Clearing apfmp leaves apfmq as the only vertex array, and apflp is changed to 28
            // before nsotu is called.
            mesh.apfmp = null;
            mesh.apflp = 28;
            mesh.nsotu();
            return mesh;
        }

        /// <summary>
        /// Fills vertices with 2D positions and a coordinate vlwbe, which is distance along the
        /// line divided by patternLength, plus optional per-point data from dataSelector. A point
        /// with a NaN coordinate breaks the line; the walk resumes at the next valid point.
        /// Stretches where the running distance would pass fcwkm are handed to ceida.
        /// </summary>
        private void ceidc<TVertex, TData>(List<TVertex> vertices, ElvaRo.RenderingDefinitions.PointFloat[] points, float width, gtarz pattern, int patternLength, int color, bool separateSegments, Func<int, TData> dataSelector) where TVertex : gtamy<TData>, ElvaRo.IPositionXYContainer
        {
            // distance is the length of line walked so far; it drives vlwbe and is reset to 0 at
            // each separate segment.
            float distance = 0f;
            int startIndex = 0;
            int endIndex = startIndex + 1;
            while (endIndex < points.Length)
            {
                ElvaRo.RenderingDefinitions.PointFloat start = points[startIndex];
                ElvaRo.RenderingDefinitions.PointFloat end = points[endIndex];
                // Only the end point is tested for NaN; the inner loop moves past a whole run of
                // NaN points, and the first valid point after them becomes the new start.
                if (float.IsNaN(end.X) || float.IsNaN(end.Y))
                {
                    while ((float.IsNaN(end.X) || float.IsNaN(end.Y)) && ++endIndex < points.Length)
                    {
                        end = points[endIndex];
                    }
                    // After a NaN break no closing vertex is added for the part before it. If the
                    // run reaches the end, startIndex equals points.Length and the outer loop
                    // ends.
                    startIndex = endIndex++;
                    continue;
                }
                // Euclidean length of the segment. Example: from (0,0) to (3,4) it is 5.
                float length = (float)System.Math.Sqrt(((points[endIndex].X - points[startIndex].X) * (points[endIndex].X - points[startIndex].X)) + ((points[endIndex].Y - points[startIndex].Y) * (points[endIndex].Y - points[startIndex].Y)));
                // When the line would grow past fcwkm, ceida emits this segment instead and
                // updates distance through the ref.
                if (fcwkm < distance + length)
                {
                    ceida<TVertex, TData>(vertices, startIndex, start, end, length, patternLength, ref distance, dataSelector);
                }
                else
                {
                    // The start vertex of the segment. For a connected line its vlwbe is the
                    // distance walked before this segment, so the dash phase continues across
                    // corners.
                    TVertex vertex = default(TVertex);
                    vertex.Pos = new SharpDX.Vector2(start.X, start.Y);
                    // Example with patternLength 10 and points (0,0), (3,4), (3,10): the vertices
                    // get vlwbe 0, then 0.5 after the first segment of length 5, and the final end
                    // vertex gets 1.1.
                    vertex.vlwbe = separateSegments ? 0f : (distance / patternLength);
                    if (dataSelector != null)
                    {
                        vertex.vlwbf = dataSelector(startIndex);
                    }
                    vertices.Add(vertex);
                    distance += length;
                }
                // Separate segments close each pair with its own end vertex and then jump two
                // points ahead, so pairs (0,1), (2,3) and so on are drawn independently.
                if (separateSegments)
                {
                    TVertex vertex = default(TVertex);
                    vertex.Pos = new SharpDX.Vector2(end.X, end.Y);
                    // The end coordinate of a separate segment is its own length over
                    // patternLength, because each pair starts again at 0.
                    vertex.vlwbe = length / patternLength;
                    if (dataSelector != null)
                    {
                        vertex.vlwbf = dataSelector(startIndex);
                    }
                    vertices.Add(vertex);
                    // Moves start to the point after this pair's end and end to the one after
                    // that; distance is reset so the next pair's dashes start fresh.
                    startIndex = endIndex = endIndex + 1;
                    endIndex = startIndex + 1;
                    distance = 0f;
                }
                else
                {
                    // Connected lines move one point along; the last point gets a closing vertex,
                    // since no later segment would add it as a start.
                    startIndex = endIndex++;
                    if (endIndex == points.Length)
                    {
                        TVertex vertex = default(TVertex);
                        vertex.Pos = new SharpDX.Vector2(end.X, end.Y);
                        vertex.vlwbe = distance / patternLength;
                        if (dataSelector != null)
                        {
                            vertex.vlwbf = dataSelector(startIndex);
                        }
                        vertices.Add(vertex);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a flat 2D ribbon of the given width as a single TriangleStrip, with an upper and
        /// a lower vertex offset half the width on each side of every point. The X of iyhnl is a
        /// running dash coordinate. NaN points and separate segments split the ribbon into pieces
        /// that are joined by repeated vertices, so one strip can hold them all. colors, if given,
        /// is read at each segment's start index.
        /// </summary>
        private void ceidd(ref gtaqf mesh, ElvaRo.RenderingDefinitions.PointFloat[] points, float width, gtarz pattern, int patternLength, int color, bool separateSegments, int[] colors = null)
        {
            // Example: width 2 gives halfWidth 1, so each vertex sits 1 unit from the centre line.
            float halfWidth = width / 2f;
            bool hasColors = colors != null;
            List<gtank> vertices = new List<gtank>(points.Length * 2);
            // gap marks that the next emitted vertex starts a new piece of the strip; lowerVertex
            // keeps the last vertex written so it can be repeated.
            bool gap = false;
            gtank lowerVertex = default(gtank);
            float distance = 0f;
            int startIndex = 0;
            int endIndex = startIndex + 1;
            while (endIndex < points.Length)
            {
                ElvaRo.RenderingDefinitions.PointFloat start = points[startIndex];
                ElvaRo.RenderingDefinitions.PointFloat end = points[endIndex];
                // Repeated points are skipped, because a zero-length segment has no direction from
                // which to build the side offset.
                if (end.X == start.X && end.Y == start.Y)
                {
                    startIndex = endIndex++;
                }
                else if (float.IsNaN(end.X) || float.IsNaN(end.Y))
                {
                    // Moving past NaN points sets gap, so the next segment is joined by repeated
                    // vertices rather than linked to the previous one.
                    gap = true;
                    while ((float.IsNaN(end.X) || float.IsNaN(end.Y)) && ++endIndex < points.Length)
                    {
                        end = points[endIndex];
                    }
                    startIndex = endIndex++;
                }
                else
                {
                    // A separate segment always starts a new piece; and if no vertices exist yet
                    // there is nothing to join, so gap is cleared.
                    gap |= separateSegments;
                    gap &= 0 < vertices.Count;
                    // Repeating the last vertex, and then below the first vertex of the new piece,
                    // creates zero-area triangles. These link the two pieces in one strip without
                    // drawing anything between them.
                    if (gap)
                    {
                        vertices.Add(lowerVertex);
                    }
                    float length = (float)System.Math.Sqrt(((points[endIndex].X - points[startIndex].X) * (points[endIndex].X - points[startIndex].X)) + ((points[endIndex].Y - points[startIndex].Y) * (points[endIndex].Y - points[startIndex].Y)));
                    // (start.Y - end.Y, end.X - start.X) is the direction turned a quarter turn.
                    // Example: from (0,0) to (4,0) it is (0,4), which normalises to (0,1), giving
                    // an upper vertex at (0,1) and a lower one at (0,-1).
                    SharpDX.Vector2 normal = new SharpDX.Vector2(start.Y - end.Y, end.X - start.X);
                    normal.Normalize();
                    // With a colour array the whole segment takes the colour of its start point;
                    // otherwise every vertex uses the single color.
                    int vertexColor = hasColors ? colors[startIndex] : color;
                    float offsetX = halfWidth * normal.X;
                    float offsetY = halfWidth * normal.Y;
                    // Past the fcwkm threshold, ceidb emits the segment's vertices itself and
                    // updates distance through the ref.
                    if (fcwkm < distance + length)
                    {
                        ceidb(vertices, start, end, length, normal, halfWidth, patternLength, vertexColor, ref distance);
                    }
                    else
                    {
                        // Both sides of the start point; the lower vertex is kept in the field so
                        // later pieces can repeat it.
                        gtank upperVertex = new gtank(start.X + offsetX, start.Y + offsetY, vertexColor, 0f, 0f, 0f);
                        lowerVertex = new gtank(start.X - offsetX, start.Y - offsetY, vertexColor, 0f, 0f, 0f);
                        if (separateSegments)
                        {
                            upperVertex.iyhnl.X = 0f;
                            if (gap)
                            {
                                vertices.Add(upperVertex);
                            }
                        }
                        else
                        {
                            upperVertex.iyhnl.X = distance / patternLength;
                            if (gap)
                            {
                                vertices.Add(upperVertex);
                            }
                        }
                        // Upper and lower vertices share the dash coordinate, so the pattern runs
                        // straight across the ribbon.
                        lowerVertex.iyhnl.X = upperVertex.iyhnl.X;
                        vertices.Add(upperVertex);
                        vertices.Add(lowerVertex);
                        distance += length;
                    }
                    // Once the first pair of a piece is written, the next segment continues this
                    // piece unless a new break sets gap again.
                    gap = false;
                    if (separateSegments)
                    {
                        gtank upperVertex = new gtank(end.X + offsetX, end.Y + offsetY, vertexColor, 0f, 0f, 0f);
                        // The end vertices of a separate segment get the segment length itself as
                        // their coordinate, not length divided by patternLength.
                        upperVertex.iyhnl.X = length;
                        lowerVertex = new gtank(end.X - offsetX, end.Y - offsetY, vertexColor, 0f, 0f, 0f);
                        lowerVertex.iyhnl.X = length;
                        vertices.Add(upperVertex);
                        vertices.Add(lowerVertex);
                        // Jumps to the next point pair and resets the distance, as in ceidc.
                        startIndex = endIndex = endIndex + 1;
                        endIndex = startIndex + 1;
                        distance = 0f;
                    }
                    else
                    {
                        // On a connected line only the final point adds end vertices; inner points
                        // are covered as the start of the next segment.
                        startIndex = endIndex++;
                        if (endIndex == points.Length)
                        {
                            gtank upperVertex = new gtank(end.X + offsetX, end.Y + offsetY, vertexColor, 0f, 0f, 0f);
                            upperVertex.iyhnl.X = distance / patternLength;
                            lowerVertex = new gtank(end.X - offsetX, end.Y - offsetY, vertexColor, 0f, 0f, 0f);
                            lowerVertex.iyhnl.X = distance / patternLength;
                            vertices.Add(upperVertex);
                            vertices.Add(lowerVertex);
                        }
                    }
                }
            }
            // The mesh's fields are replaced between the calls to nuofo and nuofq, and apfjv keeps
            // patternLength next to the vertices.
            mesh.nuofo();
            mesh.apfmk = vertices.ToArray();
            mesh.apfjv = patternLength;
            mesh.apflv = true;
            mesh.apflr = SharpDX.Direct3D.PrimitiveTopology.TriangleStrip;
            // The vertex count mirrors apfmk, which is always set from the list here, even when
            // the list is empty.
            mesh.apflo = ((mesh.apfmk != null) ? mesh.apfmk.Length : 0);
            mesh.apflp = 24;
            mesh.nuofq();
        }

        /// <summary>
        /// Outline builder: hnqfn turns the points into gtanh strip vertices of the given width and
        /// colour, with closed passed through, and the result replaces the mesh's vertex arrays.
        /// </summary>
        private void ceide(ref gtaqf mesh, ElvaRo.RenderingDefinitions.PointFloat[] points, float width, int color, bool closed)
        {
            // With fewer than two points no outline can be made; nuofo is called on an existing
            // mesh, and a null mesh stays null.
            if (points.Length < 2)
            {
                mesh?.nuofo();
                return;
            }
            // The vertices are built before a mesh is created, so the mesh is only allocated once
            // there is something to put in it.
            gtanh[] vertices = ElvaRo.RenderingEngine.RenderingEngineBase.hnqfn<gtanh>(points, width, color, closed);
            if (mesh == null)
            {
                mesh = new gtaqf(this);
            }
            // apfmk is cleared so that only apfmm holds vertices for this mesh.
            mesh.apfmk = null;
            mesh.apfmm = vertices;
            mesh.apflr = SharpDX.Direct3D.PrimitiveTopology.TriangleStrip;
            mesh.nuofp();
        }

        /// <summary>
        /// Mirrors the 32 bits of value around the bit at pivot: bit pivot+k moves to bit pivot-k,
        /// both taken mod 32, and the pivot bit stays where it is. Example with pivot 0: value 2
        /// (bit 1) becomes 1 &lt;&lt; 31. With pivot 4, bit 5 becomes bit 3, so 32 becomes 8.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private static int ceidf(int value, int pivot)
        {
            // C#'s % keeps the sign, so a negative pivot needs +32: -1 % 32 is -1, which becomes
            // 31, and 33 becomes 1.
            pivot %= 32;
            if (pivot < 0)
            {
                pivot += 32;
            }
            // The source bit walks up from just above the pivot and the target walks down from
            // just below it.
            int sourceBit = pivot + 1;
            int targetBit = pivot - 1;
            int result = 0;
            // 31 steps cover every bit except the pivot; each index wraps between 31 and 0 as
            // needed.
            for (int step = 0; step < 31; step++)
            {
                if (31 < sourceBit)
                {
                    sourceBit = 0;
                }
                if (targetBit < 0)
                {
                    targetBit = 31;
                }
                if ((value & 1 << sourceBit) != 0)
                {
                    result |= 1 << targetBit;
                }
                sourceBit++;
                targetBit--;
            }
            // The pivot bit maps to itself, so it is copied across unchanged.
            if ((value & 1 << pivot) != 0)
            {
                result |= 1 << pivot;
            }
            return result;
        }

        /// <summary>
        /// Builds or rebuilds a flat quad in the Y = 0 plane, centred on the origin, spanning width
        /// along X and depth along Z. It is textured with gtanl vertices or coloured with gtamz
        /// vertices. After the vertices are built, the quad is compared with viewPoint and may be
        /// passed to ceihf or ceihe.
        /// </summary>
        public override void xwzgl(double width, double depth, int textureId, bool textured, gtasc textureMode, int offsetX, int offsetY, gtass textureSource, int repeatX, int repeatY, ElvaRo.RenderingEngine.RenderingEngineBase.pogrb fill, SharpDX.Vector3 viewPoint, ref int textureIndex, ref gtanv mesh)
        {
            gtaqf quad = null;
            // Reusing an existing gtaqf keeps its texture index; only a new quad looks up
            // textureIndex and registers it.
            if (mesh is gtaqf)
            {
                quad = (gtaqf)mesh;
                quad.nsotu();
            }
            else
            {
                // A negative textureIndex means it has not been resolved yet; xwzbp resolves it,
                // and the result goes back to the caller through the ref.
                if (textureIndex < 0)
                {
                    textureIndex = xwzbp(textureSource, textureId);
                }
                quad = new gtaqf(this)
                {
                    apflr = SharpDX.Direct3D.PrimitiveTopology.TriangleStrip,
                    apfkh = textureIndex
                };
                // Only a non-negative texture index is passed to fcvvv.dujuw together with 1.
                if (0 <= quad.apfkh)
                {
                    fcvvv.dujuw(quad.apfkh, 1);
                }
                mesh = quad;
            }
            // Example: width 4 and depth 2 give X from -2 to 2 and Z from -1 to 1.
            float halfDepth = (float)(depth / 2.0);
            float halfWidth = (float)(width / 2.0);
            float left = -halfWidth;
            float far = halfDepth;
            float right = halfWidth;
            float near = -halfDepth;
            // The corner order left-near, left-far, right-near, right-far lets a TriangleStrip
            // cover the quad with two triangles.
            SharpDX.Vector3[] corners = new SharpDX.Vector3[]
            {
            new SharpDX.Vector3(left, 0f, near),
            new SharpDX.Vector3(left, 0f, far),
            new SharpDX.Vector3(right, 0f, near),
            new SharpDX.Vector3(right, 0f, far)
            };
            // The fill colour is converted once and used by all four vertices on either path.
            int colorValue = fill.cwyhl.ivhfw();
            if (textured)
            {
                float textureRight = 1f;
                float textureTop = 1f;
                // In mode eachp the texture coordinates run up to repeatX and repeatY instead of
                // 1, so the texture is tiled that many times across the quad.
                if (textureMode == gtasc.eachp)
                {
                    textureRight = repeatX;
                    textureTop = repeatY;
                }
                // The near edge gets texture V = textureTop and the far edge V = 0, in the same
                // order as corners.
                ElvaRo.RenderingDefinitions.PointFloat[] textureCoordinates = new ElvaRo.RenderingDefinitions.PointFloat[]
                {
                new ElvaRo.RenderingDefinitions.PointFloat(0f, textureTop),
                new ElvaRo.RenderingDefinitions.PointFloat(0f, 0f),
                new ElvaRo.RenderingDefinitions.PointFloat(textureRight, textureTop),
                new ElvaRo.RenderingDefinitions.PointFloat(textureRight, 0f)
                };
                // Each of the four textured vertices gets its position, its texture coordinate
                // (vqteo) and the fill colour (vqten).
                quad.apfml = new gtanl[4];
                for (int index = 0; index < 4; index++)
                {
                    quad.apfml[index].vqtel.X = corners[index].X;
                    quad.apfml[index].vqtel.Y = corners[index].Y;
                    quad.apfml[index].vqtel.Z = corners[index].Z;
                    quad.apfml[index].vqteo.X = textureCoordinates[index].X;
                    quad.apfml[index].vqteo.Y = textureCoordinates[index].Y;
                    quad.apfml[index].vqten = colorValue;
                }
                quad.apflr = SharpDX.Direct3D.PrimitiveTopology.TriangleStrip;
                // ceihh is called on the new vertices before vqtem is read below.
                ceihh(quad.apfml, true, false);
                SharpDX.Vector3 texturedOrigin = new SharpDX.Vector3(quad.apfml[0].vqtel.X, quad.apfml[0].vqtel.Y, quad.apfml[0].vqtel.Z);
                // If hnqef of the first vertex's vqtem and the vector from viewPoint to that
                // vertex is below PI_Per2Double, ceihf changes the vertex array through the ref.
                if (ElvaRo.RenderingEngine.RenderingEngineBase.hnqef(quad.apfml[0].vqtem, texturedOrigin - viewPoint) < PI_Per2Double)
                {
                    ceihf(ref quad.apfml);
                }
                quad.apflo = quad.apfml.Length;
                quad.apflp = 36;
                // The textured path returns here, so ceieh is only called for the untextured quad.
                quad.apfmj = gtaqf.okowx.yffdn;
                return;
            }
            // Untextured path: gtamz vertices with position (npjhv) and colour (npjhx), without
            // texture coordinates.
            quad.apflr = SharpDX.Direct3D.PrimitiveTopology.TriangleStrip;
            quad.apfmp = new gtamz[4];
            for (int index = 0; index < 4; index++)
            {
                quad.apfmp[index].npjhv.X = corners[index].X;
                quad.apfmp[index].npjhv.Y = corners[index].Y;
                quad.apfmp[index].npjhv.Z = corners[index].Z;
                quad.apfmp[index].npjhx = colorValue;
            }
            // The last argument is false here, because the topology was just set to TriangleStrip.
            ceihd(quad.apfmp, true, quad.apflr == SharpDX.Direct3D.PrimitiveTopology.TriangleList);
            SharpDX.Vector3 origin = new SharpDX.Vector3(quad.apfmp[0].npjhv.X, quad.apfmp[0].npjhv.Y, quad.apfmp[0].npjhv.Z);
            // Same test as in the textured path, this time on npjhw of the first vertex; ceihe is
            // applied when the value is below PI_Per2Double.
            if (ElvaRo.RenderingEngine.RenderingEngineBase.hnqef(quad.apfmp[0].npjhw, origin - viewPoint) < PI_Per2Double)
            {
                ceihe(ref quad.apfmp);
            }
            quad.apflo = quad.apfmp.Length;
            quad.apflp = 28;
            quad.apfmj = gtaqf.okowx.yffdr;
            // ceieh is the final step of the untextured quad, called after the vertex count, apflp
            // and format are set.
            ceieh(quad, false);
        }
    }
}
