/*
 * Hit-tests rendered geometry for gtaqm and hands out cached effect instances. Screen-space tests
 * (xwzfa for lines and meshes, xwzfd for triangles with a tolerance) compare a 2D point with
 * vertex positions. Ray tests (xwzfb, xwzfc, xwzff, xwzfg) intersect a SharpDX.Ray with triangles,
 * point quads, models or chains of nodes and report the nearest distance. Several ray tests read
 * engine state held elsewhere in the class, such as fcvvr, fcwht, fcvvu and the back buffer size,
 * so that state must be current before picking. xwzfj builds each effect family only once,
 * registers it in fcwar and reconfigures it on every request.
 */
namespace ElvaRo.RenderingEngine
{
internal partial class gtaqm : ElvaRo.RenderingEngine.RenderingEngineBase, gtast
{
    /// <summary>
    /// Squared Euclidean distance with no square root, so callers compare it with a squared radius;
    /// for (1,1) and (4,5) it gives 3*3 + 4*4 = 25.
    /// </summary>
    internal static float ceict(SharpDX.Vector2 first, SharpDX.Vector2 second)
    {
        return ((second.X - first.X) * (second.X - first.X)) + ((second.Y - first.Y) * (second.Y - first.Y));
    }

    /// <summary>
    /// True when (x, y) lies within radius of a tested segment or of an interior joint; TPoint only
    /// needs Pos. A list with zero or one point runs no iterations and returns false.
    /// </summary>
    internal static bool ceicu<TPoint>(System.Collections.Generic.IList<TPoint> points, float x, float y, float radius, int step) where TPoint : ElvaRo.IPositionXYContainer
    {
        SharpDX.Vector2 start;
        SharpDX.Vector2 end;
        var point = new SharpDX.Vector2(x, y);
        // probe is a working copy of point so the original stays intact for the endpoint distance
        // checks below.
        var probe = point;
        // Squared once so it matches ceict's scale; a radius of 3 is compared against 9.
        var radiusSquared = radius * radius;
        // For a LineList (step 2) pairs (0,1), (2,3), … are tested. For a strip (step 1) each
        // consecutive pair is tested. The bound i < Count - 1 stops before i + 1 runs past the
        // list.
        for (var i = 0; i < (points.Count - 1); i += step)
        {
            start = points[i].Pos;
            end = points[i + 1].Pos;
            // probe is reset before each call because ceigu receives it by ref and may change it.
            probe = point;
            // ceigu is given the segment endpoints, the probe and the radius; its result alone
            // decides a segment hit.
            if (ceigu(1.0f, ref start, ref end, ref probe, radius))
            {
                return true;
            }

            // The start point is skipped on the first iteration, so point 0 of the list is never
            // tested as a circle.
            if (0 < i && ceict(start, point) < radiusSquared)
            {
                return true;
            }

            // For a strip of three points (step 1) the bound is 3 - 1 - 1 = 1: at i = 0 point 1 is
            // tested as end, at i = 1 it is tested again as start, and the outer points 0 and 2
            // are never tested as circles.
            if (i < (points.Count - step - 1) && ceict(end, point) < radiusSquared)
            {
                return true;
            }
        }

        return false;
    }

    private bool ceicv(ElvaRo.RenderingEngine.gtaqe lineData, float x, float y)
    {
        // LineList pairs points as independent segments (step 2); every other topology, strips
        // included, is walked one point at a time.
        var step = lineData.apflr == SharpDX.Direct3D.PrimitiveTopology.LineList ? 2 : 1;
        // The first non-null list wins, in the order apflt, apflx, apflw, apfly, apflz, apfma; the
        // radius is half of apfjx, so a width of 4 gives a radius of 2.
        if (lineData.apflt != null)
        {
            return ceicu<ElvaRo.RenderingDefinitions.PointFloat>(lineData.apflt, x, y, lineData.apfjx / 2f, step);
        }
        else if (lineData.apflx != null)
        {
            return ceicu<gtand>(lineData.apflx, x, y, lineData.apfjx / 2f, step);
        }
        else if (lineData.apflw != null)
        {
            return ceicu<gtanc>(lineData.apflw, x, y, lineData.apfjx / 2f, step);
        }
        else if (lineData.apfly != null)
        {
            return ceicu<gtane>(lineData.apfly, x, y, lineData.apfjx / 2f, step);
        }
        else if (lineData.apflz != null)
        {
            return ceicu<gtanf>(lineData.apflz, x, y, lineData.apfjx / 2f, step);
        }
        else if (lineData.apfma != null)
        {
            return ceicu<gtang>(lineData.apfma, x, y, lineData.apfjx / 2f, step);
        }

        // Line data with no point list cannot be hit.
        return false;
    }

    /// <summary>
    /// Screen-space hit test of a point against line data or a line or triangle mesh; any case the
    /// switch does not handle returns false.
    /// </summary>
    public override bool xwzfa(ElvaRo.RenderingEngine.gtanv renderData, float x, float y)
    {
        // Only x is checked for NaN; a NaN y passes through to the tests below.
        if (float.IsNaN(x))
        {
            return false;
        }

        // Line data is tested before the mesh cast, so a gtaqe is never treated as a mesh here.
        var lineData = renderData as ElvaRo.RenderingEngine.gtaqe;
        if (lineData != null)
        {
            return ceicv(lineData, x, y);
        }

        var mesh = renderData as ElvaRo.RenderingEngine.gtaqf;
        if (mesh != null)
        {
            // Dispatch on topology; within each case the first non-null vertex source among apfmk,
            // apfmm and apfmn is used, and apfmt is passed through as the offsets that xwzfd also
            // loops over.
            switch (mesh.apflr)
            {
                case SharpDX.Direct3D.PrimitiveTopology.LineList:
                    {
                        // The last argument is true for LineList and false for LineStrip; apfmm is
                        // paired with apfmg as its count.
                        if (mesh.apfmk != null)
                        {
                            return ceigr(mesh.apfmk, mesh.apfmt, x, y, true);
                        }
                        else if (mesh.apfmm != null)
                        {
                            return ceigs(mesh.apfmm, mesh.apfmg, mesh.apfmt, x, y, true);
                        }
                        else if (mesh.apfmn != null)
                        {
                            return ceigt(mesh.apfmn, mesh.apfmt, x, y, true);
                        }

                        break;
                    }

                // Lines with adjacency are never reported as hit.
                case SharpDX.Direct3D.PrimitiveTopology.LineListWithAdjacency:
                    {
                        return false;
                    }

                // LineStrip has no apfmn branch, so a strip stored only in apfmn falls through to
                // false.
                case SharpDX.Direct3D.PrimitiveTopology.LineStrip:
                    {
                        if (mesh.apfmk != null)
                        {
                            return ceigr(mesh.apfmk, mesh.apfmt, x, y, false);
                        }
                        else if (mesh.apfmm != null)
                        {
                            return ceigs(mesh.apfmm, mesh.apfmg, mesh.apfmt, x, y, false);
                        }

                        break;
                    }

                // At least three vertices are required before a triangle test is tried; apfmm's
                // count comes from apfmg rather than from the array length.
                case SharpDX.Direct3D.PrimitiveTopology.TriangleList:
                    {
                        if (mesh.apfmk != null && mesh.apfmk.Length >= 3)
                        {
                            if (ceigy(x, y, 1.0f, mesh.apfmk, mesh.apfmt))
                            {
                                return true;
                            }
                        }
                        else if (mesh.apfmm != null && mesh.apfmg >= 3)
                        {
                            if (ceigz(x, y, 1.0f, mesh.apfmm, mesh.apfmg, mesh.apfmt))
                            {
                                return true;
                            }
                        }
                        else if (mesh.apfmn != null && mesh.apfmn.Length >= 3)
                        {
                            if (ceiha(x, y, 1.0f, mesh.apfmn, mesh.apfmt))
                            {
                                return true;
                            }
                        }

                        break;
                    }

                // Strips use the generic ceigx with the element type of the chosen array, and
                // every source is checked by array length.
                case SharpDX.Direct3D.PrimitiveTopology.TriangleStrip:
                    {
                        if (mesh.apfmk != null && mesh.apfmk.Length >= 3)
                        {
                            if (ceigx<gtank>(x, y, 1.0f, mesh.apfmk, mesh.apfmt))
                            {
                                return true;
                            }
                        }
                        else if (mesh.apfmm != null && mesh.apfmm.Length >= 3)
                        {
                            if (ceigx<gtanh>(x, y, 1.0f, mesh.apfmm, mesh.apfmt))
                            {
                                return true;
                            }
                        }
                        else if (mesh.apfmn != null && mesh.apfmn.Length >= 3)
                        {
                            if (ceigx<gtani>(x, y, 1.0f, mesh.apfmn, mesh.apfmt))
                            {
                                return true;
                            }
                        }

                        // Strips return here directly; the other cases break to the final return
                        // false, which gives the same result.
                        return false;
                    }

                default:
                    {
                        break;
                    }
            }
        }

        return false;
    }

    /// <summary>
    /// Ray test against a mesh. Returns true if any triangle or point quad is hit, with distance
    /// measured from ray.Position to the nearest hit; with no hit, distance stays float.MaxValue
    /// and hitPoint stays NaN.
    /// </summary>
    public override bool xwzfb(ElvaRo.RenderingEngine.gtanv renderData, float x, float y, SharpDX.Ray ray, SharpDX.Vector3[] positions, SharpDX.Vector3[] alternatePositions, out float distance, out SharpDX.Vector3 hitPoint, bool firstHitOnly)
    {
        distance = float.MaxValue;
        var mesh = renderData as ElvaRo.RenderingEngine.gtaqf;
        // hitPoint starts as NaN so a miss is visible to the caller.
        hitPoint = new SharpDX.Vector3(float.NaN, float.NaN, float.NaN);
        if (mesh == null)
        {
            return false;
        }

        var currentDistance = 0.0f;
        SharpDX.Vector3[] vertices = null;
        var nearestHit = new SharpDX.Vector3(float.NaN, float.NaN, float.NaN);
        // Caller-supplied positions override the mesh's own vertices, and positions wins over
        // alternatePositions.
        if (positions != null)
        {
            vertices = positions;
        }
        else if (alternatePositions != null)
        {
            vertices = alternatePositions;
        }

        // An index list sets the count first, so for indexed meshes count means indices, not
        // vertices.
        var count = 0;
        if (mesh.apfmv != null)
        {
            count = mesh.apfmv.Length;
        }
        else if (vertices != null)
        {
            count = vertices.Length;
        }
        else if (mesh.apfmp != null)
        {
            count = mesh.apfmp.Length;
        }
        else if (mesh.apfmo != null)
        {
            count = mesh.apfmo.Length;
        }
        else if (mesh.apfml != null)
        {
            count = mesh.apfml.Length;
        }

        if (mesh.apflr == SharpDX.Direct3D.PrimitiveTopology.TriangleList)
        {
            // Comparing the uint counter with the int bound widens both to long, so a count below
            // 2 gives a negative bound and no iterations; a count of 7 tests starts 0 and 3 and
            // ignores the seventh entry.
            for (uint triangleStart = 0; triangleStart < (count - 2); triangleStart += 3)
            {
                var index0 = triangleStart;
                var index1 = triangleStart + 1;
                var index2 = triangleStart + 2;
                // Without an index list, consecutive vertex triples form the triangles.
                if (mesh.apfmv != null)
                {
                    index0 = mesh.apfmv[(int)triangleStart];
                    index1 = mesh.apfmv[(int)triangleStart + 1];
                    index2 = mesh.apfmv[(int)triangleStart + 2];
                }

                var vertex0 = new SharpDX.Vector3();
                var vertex1 = new SharpDX.Vector3();
                var vertex2 = new SharpDX.Vector3();
                // Vertex sources in priority order; apfml's vqtel is copied component by component
                // into a Vector3.
                if (vertices != null)
                {
                    vertex0 = vertices[index0];
                    vertex1 = vertices[index1];
                    vertex2 = vertices[index2];
                }
                else if (mesh.apfmp != null)
                {
                    vertex0 = mesh.apfmp[index0].npjhv;
                    vertex1 = mesh.apfmp[index1].npjhv;
                    vertex2 = mesh.apfmp[index2].npjhv;
                }
                else if (mesh.apfmo != null)
                {
                    vertex0 = mesh.apfmo[index0].ebhwd;
                    vertex1 = mesh.apfmo[index1].ebhwd;
                    vertex2 = mesh.apfmo[index2].ebhwd;
                }
                else if (mesh.apfml != null)
                {
                    vertex0.X = mesh.apfml[index0].vqtel.X;
                    vertex0.Y = mesh.apfml[index0].vqtel.Y;
                    vertex0.Z = mesh.apfml[index0].vqtel.Z;
                    vertex1.X = mesh.apfml[index1].vqtel.X;
                    vertex1.Y = mesh.apfml[index1].vqtel.Y;
                    vertex1.Z = mesh.apfml[index1].vqtel.Z;
                    vertex2.X = mesh.apfml[index2].vqtel.X;
                    vertex2.Y = mesh.apfml[index2].vqtel.Y;
                    vertex2.Z = mesh.apfml[index2].vqtel.Z;
                }

                // Intersects overwrites hitPoint on every call, so the nearest point is kept
                // separately in nearestHit.
                if (ray.Intersects(ref vertex0, ref vertex1, ref vertex2, out hitPoint))
                {
                    currentDistance = SharpDX.Vector3.Distance(ray.Position, hitPoint);
                    if (currentDistance < distance)
                    {
                        distance = currentDistance;
                        nearestHit = hitPoint;
                    }

                    // With firstHitOnly the first triangle hit in list order is returned, which
                    // need not be the nearest.
                    if (firstHitOnly)
                    {
                        return true;
                    }
                }
            }
        }
        else if (mesh.apflr == SharpDX.Direct3D.PrimitiveTopology.TriangleStrip)
        {
            // Non-indexed strips start at indices A = 2, B = 0, C = 1, so each triangle is passed
            // with its third vertex first.
            var stripIndexA = 2u;
            var stripIndexB = 0u;
            var stripIndexC = 1u;
            // A strip of count entries yields count - 2 triangles; 5 entries give 3.
            for (var stripPosition = 0; stripPosition < (count - 2); stripPosition++)
            {
                if (mesh.apfmv != null)
                {
                    stripIndexA = mesh.apfmv[stripPosition + 2];
                    stripIndexB = mesh.apfmv[stripPosition];
                    stripIndexC = mesh.apfmv[stripPosition + 1];
                }

                var vertexA = new SharpDX.Vector3();
                var vertexB = new SharpDX.Vector3();
                var vertexC = new SharpDX.Vector3();
                if (vertices != null)
                {
                    vertexA = vertices[stripIndexA];
                    vertexB = vertices[stripIndexB];
                    vertexC = vertices[stripIndexC];
                }
                else if (mesh.apfmp != null)
                {
                    vertexA = mesh.apfmp[stripIndexA].npjhv;
                    vertexB = mesh.apfmp[stripIndexB].npjhv;
                    vertexC = mesh.apfmp[stripIndexC].npjhv;
                }
                else if (mesh.apfmo != null)
                {
                    vertexA = mesh.apfmo[stripIndexA].ebhwd;
                    vertexB = mesh.apfmo[stripIndexB].ebhwd;
                    vertexC = mesh.apfmo[stripIndexC].ebhwd;
                }
                else if (mesh.apfml != null)
                {
                    vertexA.X = mesh.apfml[stripIndexA].vqtel.X;
                    vertexA.Y = mesh.apfml[stripIndexA].vqtel.Y;
                    vertexA.Z = mesh.apfml[stripIndexA].vqtel.Z;
                    vertexB.X = mesh.apfml[stripIndexB].vqtel.X;
                    vertexB.Y = mesh.apfml[stripIndexB].vqtel.Y;
                    vertexB.Z = mesh.apfml[stripIndexB].vqtel.Z;
                    vertexC.X = mesh.apfml[stripIndexC].vqtel.X;
                    vertexC.Y = mesh.apfml[stripIndexC].vqtel.Y;
                    vertexC.Z = mesh.apfml[stripIndexC].vqtel.Z;
                }

                if (ray.Intersects(ref vertexA, ref vertexB, ref vertexC, out hitPoint))
                {
                    currentDistance = SharpDX.Vector3.Distance(ray.Position, hitPoint);
                    if (currentDistance < distance)
                    {
                        distance = currentDistance;
                        nearestHit = hitPoint;
                    }

                    if (firstHitOnly)
                    {
                        return true;
                    }
                }

                // Non-indexed strips advance all three indices by one; indexed strips re-read them
                // from apfmv on each pass.
                if (mesh.apfmv == null)
                {
                    stripIndexA++;
                    stripIndexB++;
                    stripIndexC++;
                }
            }
        }
        else if (mesh.apflr == SharpDX.Direct3D.PrimitiveTopology.PointList)
        {
            // quads
            var viewProjection = fcvvr;
            // fcvvr is transposed on a copy before it is used with Vector4.Transform.
            viewProjection.Transpose();
            // Point lists always take their count from apfmo, replacing the count chosen above.
            count = mesh.apfmo.Length;
            var quadWidth = mesh.apflc;
            var quadHeight = mesh.apfld;

            // prepare necessary directions
            var rotation = SharpDX.Matrix.RotationZ(cfPI_Per2);
            // Quad size in pixels divided by back buffer size; a quadWidth of 8 on an
            // 800-pixel-wide buffer gives 0.01.
            var widthScale = 1.0f / m_iBackBufferW * quadWidth;
            var heightScale = 1.0f / m_iBackBufferH * quadHeight;

            // The view direction comes from the ray itself, so the quad is built to face the
            // picking ray.
            var up = fcvwh.Up;
            var toViewer = -ray.Direction;
            toViewer.Normalize();
            // direction0 is perpendicular to both the view direction and up; directions 1 to 3
            // follow by successive rotations.
            SharpDX.Vector3.Cross(ref toViewer, ref up, out var direction0);
            direction0.Normalize();
            SharpDX.Vector3.Transform(ref direction0, ref rotation, out var direction1);
            SharpDX.Vector3.Transform(ref direction1, ref rotation, out var direction2);
            SharpDX.Vector3.Transform(ref direction2, ref rotation, out var direction3);

            for (var pointIndex = 0;
                 pointIndex < count;
                 pointIndex++)
            {
                var center = new SharpDX.Vector3();
                if (mesh.apfmo != null)
                {
                    center = mesh.apfmo[pointIndex].ebhwd;
                }

                var center4 = new SharpDX.Vector4(center, 1.0f);
                // The centre is projected only to obtain its clip-space W.
                SharpDX.Vector4.Transform(ref center4, ref viewProjection, out var projected);

                // Scaling by W cancels the perspective divide, so a quad's projected size does not
                // shrink with depth.
                var offset1 = direction1 * widthScale * projected.W;
                var offset3 = direction3 * widthScale * projected.W;

                var offset0 = direction0 * heightScale * projected.W;
                var offset2 = direction2 * heightScale * projected.W;

                // Corners are named after the two direction offsets added to the centre.
                var corner01 = offset0 + offset1 + center;
                var corner23 = offset2 + offset3 + center;
                var corner03 = offset0 + offset3 + center;

                // Each point is tested as the single triangle corner03, corner01, corner23.
                if (ray.Intersects(ref corner03, ref corner01, ref corner23, out hitPoint))
                {
                    currentDistance = SharpDX.Vector3.Distance(ray.Position, hitPoint);
                    if (currentDistance < distance)
                    {
                        distance = currentDistance;
                        nearestHit = hitPoint;
                    }

                    if (firstHitOnly)
                    {
                        return true;
                    }
                }
            }
        }

        // hitPoint held the last Intersects result; it is replaced by the nearest recorded hit, or
        // NaN if none.
        hitPoint = nearestHit;
        // Any recorded hit lowers distance below MaxValue, so this is true exactly when something
        // was hit.
        return distance < float.MaxValue;
    }

    /// <summary>
    /// Finds the triangle and vertex under the ray by delegating to ceihm with pickMode; outputs
    /// stay NaN, -1 and -1 when no case applies.
    /// </summary>
    public override void xwzfc(ElvaRo.RenderingEngine.gtanv renderData, int x, int y, SharpDX.Ray ray, int pickMode, out float distance, out int triangleIndex, out int vertexIndex)
    {
        var mesh = renderData as ElvaRo.RenderingEngine.gtaqf;
        distance = float.NaN;
        triangleIndex = -1;
        vertexIndex = -1;
        if (mesh == null)
        {
            return;
        }

        // Indexed meshes pass apfmw to ceihm, whatever their topology; vertex sources are tried in
        // the order apfmp, apfml, apfmq.
        if (mesh.apfmv != null) // indexed
        {
            if (mesh.apfmp != null)
            {
                ceihm<gtamz>(mesh.apfmp, mesh.apfmw, ray, pickMode, out triangleIndex, out vertexIndex, out distance);
            }
            else if (mesh.apfml != null)
            {
                ceihm<gtanl>(mesh.apfml, mesh.apfmw, ray, pickMode, out triangleIndex, out vertexIndex, out distance);
            }
            else if (mesh.apfmq != null)
            {
                ceihm<gtana>(mesh.apfmq, mesh.apfmw, ray, pickMode, out triangleIndex, out vertexIndex, out distance);
            }
        }
        else
        {
            // non indexed
            if (mesh.apfmp != null)
            {
                // Without an index list only TriangleList meshes are passed on, with a null index
                // list; other topologies keep the defaults.
                if (mesh.apflr == SharpDX.Direct3D.PrimitiveTopology.TriangleList)
                {
                    ceihm<gtamz>(mesh.apfmp, null, ray, pickMode, out triangleIndex, out vertexIndex, out distance);
                }
            }
            else if (mesh.apfmq != null)
            {
                if (mesh.apflr == SharpDX.Direct3D.PrimitiveTopology.TriangleList)
                {
                    ceihm<gtana>(mesh.apfmq, null, ray, pickMode, out triangleIndex, out vertexIndex, out distance);
                }
            }
            else if (mesh.apfmr != null)
            {
            }
            else if (mesh.apfml != null)
            {
                if (mesh.apflr == SharpDX.Direct3D.PrimitiveTopology.TriangleList)
                {
                    ceihm<gtanl>(mesh.apfml, null, ray, pickMode, out triangleIndex, out vertexIndex, out distance);
                }
            }
        }
    }

    /// <summary>
    /// Screen-space triangle pick with a tolerance; on success triangleIndex identifies the hit
    /// triangle, otherwise it stays -1.
    /// </summary>
    public override bool xwzfd(ElvaRo.RenderingEngine.gtanv renderData, float x, float y, float tolerance, out int triangleIndex)
    {
        triangleIndex = -1;
        if (float.IsNaN(x))
        {
            return false;
        }

        var mesh = renderData as ElvaRo.RenderingEngine.gtaqf;
        if (mesh == null)
        {
            return false;
        }

        // All Z values are zero so hnqds works on the 2D projection of the triangle and point.
        var corner0 = new SharpDX.Vector3();
        corner0.Z = 0.0f;
        var corner1 = new SharpDX.Vector3();
        corner1.Z = 0.0f;
        var corner2 = new SharpDX.Vector3();
        corner2.Z = 0.0f;
        var point = new SharpDX.Vector3();
        point.X = x;
        point.Y = y;
        point.Z = 0.0f;

        // The mesh is tested once per offset, translated by that offset, and the first hit over
        // any offset wins; a missing or empty offset list is replaced by a one-element array so
        // the loop still runs once.
        var offsets = mesh.apfmt;
        if (offsets == null || offsets.Length < 1)
        {
            offsets = new ElvaRo.RenderingDefinitions.PointFloat[1];
        }

        for (var offsetIndex = 0; offsetIndex < offsets.Length; offsetIndex++)
        {
            var offsetX = offsets[offsetIndex].X;
            var offsetY = offsets[offsetIndex].Y;
            // Only TriangleList meshes are tested; any other topology falls through to false.
            if (mesh.apflr == SharpDX.Direct3D.PrimitiveTopology.TriangleList)
            {
                var indexed = false;
                var indexCount = 0;

                // An empty index list counts as non-indexed.
                if (mesh.apfmv != null && mesh.apfmv.Length != 0)
                {
                    indexed = true;
                    indexCount = mesh.apfmv.Length;
                }

                if (mesh.apfmk != null && mesh.apfmk.Length >= 3)
                {
                    var vertices = mesh.apfmk;
                    var vertexCount = vertices.Length;
                    if (indexed)
                    {
                        vertexCount = indexCount;
                    }

                    // lastStart keeps a triangle from reading past the end; with 7 entries
                    // lastStart is 4, so starts 0 and 3 run and start 6 breaks.
                    var lastStart = vertexCount - 3;
                    for (var triangleStart = 0; triangleStart < vertexCount; triangleStart += 3)
                    {
                        var index0 = triangleStart;
                        var index1 = index0 + 1;
                        var index2 = index0 + 2;

                        if (lastStart < index0)
                        {
                            // protection
                            break;
                        }

                        if (indexed)
                        {
                            index0 = (int)mesh.apfmv[triangleStart];
                            index1 = (int)mesh.apfmv[triangleStart + 1];
                            index2 = (int)mesh.apfmv[triangleStart + 2];
                        }

                        // Cheap bounding-box rejection: a triangle is skipped when the point lies
                        // entirely left, right, below or above all three vertices.
                        if (!(x < vertices[index0].iyhni + offsetX && x < vertices[index1].iyhni + offsetX &&
                            x < vertices[index2].iyhni + offsetX))
                        {
                            if (!(vertices[index0].iyhni + offsetX < x && vertices[index1].iyhni + offsetX < x &&
                                vertices[index2].iyhni + offsetX < x))
                            {
                                if (!(y < vertices[index0].iyhnj + offsetY && y < vertices[index1].iyhnj + offsetY &&
                                    y < vertices[index2].iyhnj + offsetY))
                                {
                                    if (!(vertices[index0].iyhnj + offsetY < y && vertices[index1].iyhnj + offsetY < y &&
                                        vertices[index2].iyhnj + offsetY < y))
                                    {
                                        corner0.X = vertices[index0].iyhni + offsetX;
                                        corner0.Y = vertices[index0].iyhnj + offsetY;
                                        corner1.X = vertices[index1].iyhni + offsetX;
                                        corner1.Y = vertices[index1].iyhnj + offsetY;
                                        corner2.X = vertices[index2].iyhni + offsetX;
                                        corner2.Y = vertices[index2].iyhnj + offsetY;
                                        // hnqds decides the hit for the triangle and point, given
                                        // the tolerance.
                                        if (ElvaRo.RenderingEngine.RenderingEngineBase.hnqds(corner0, corner1, corner2, point, tolerance))
                                        {
                                            // Indexed meshes report triangleStart / 3, so start 6
                                            // gives 2; non-indexed meshes report triangleStart
                                            // itself.
                                            triangleIndex = (indexed) ? (triangleStart / 3) : triangleStart;
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if (mesh.apfmm != null && mesh.apfmg >= 3)
                {
                    // Same test on apfmm, with its vertex count from apfmg and coordinates from
                    // dvaep and dvaeq; corners are built first and the bounding-box rejection is
                    // then done on them.
                    var vertices = mesh.apfmm;
                    var vertexCount = mesh.apfmg;
                    if (indexed)
                    {
                        vertexCount = indexCount;
                    }

                    for (var triangleStart = 0; triangleStart < vertexCount; triangleStart += 3)
                    {
                        var index0 = triangleStart;
                        var index1 = triangleStart + 1;
                        var index2 = triangleStart + 2;
                        if (indexed)
                        {
                            index0 = (int)mesh.apfmv[triangleStart];
                            index1 = (int)mesh.apfmv[triangleStart + 1];
                            index2 = (int)mesh.apfmv[triangleStart + 2];
                        }

                        corner0.X = vertices[index0].dvaep + offsetX;
                        corner0.Y = vertices[index0].dvaeq + offsetY;
                        corner1.X = vertices[index1].dvaep + offsetX;
                        corner1.Y = vertices[index1].dvaeq + offsetY;
                        corner2.X = vertices[index2].dvaep + offsetX;
                        corner2.Y = vertices[index2].dvaeq + offsetY;
                        if (!(x < corner0.X && x < corner1.X && x < corner2.X))
                        {
                            if (!(corner0.X < x && corner1.X < x && corner2.X < x))
                            {
                                if (!(y < corner0.Y && y < corner1.Y && y < corner2.Y))
                                {
                                    if (!(corner0.Y < y && corner1.Y < y && corner2.Y < y))
                                    {
                                        if (ElvaRo.RenderingEngine.RenderingEngineBase.hnqds(corner0, corner1, corner2, point, tolerance))
                                        {
                                            // Reports the first vertex index divided by 3; an
                                            // index0 of 9 gives 3.
                                            triangleIndex = index0 / 3;
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Ray test against a model, returning true when some triangle hit gives a distance; distance
    /// is measured from fcvvu to the hit point transformed by fcwht.
    /// </summary>
    public override bool xwzff(ElvaRo.RenderingEngine.gtaok model, float x, float y, SharpDX.Ray ray, SharpDX.Vector3[] positions, SharpDX.Vector3[] alternatePositions, out float distance, bool firstHitOnly)
    {
        distance = float.MaxValue;
        ElvaRo.RenderingEngine.gtaok currentModel = model;
        if (currentModel == null)
        {
            return false;
        }

        var hitDistance = 0.0f;
        SharpDX.Vector3[] vertices = null;
        if (positions != null)
        {
            vertices = positions;
        }
        else if (alternatePositions != null)
        {
            vertices = alternatePositions;
        }
        else if (currentModel.rfyeo != null)
        {
            // Without supplied positions, each model vertex is scaled per axis by rfyet when
            // negative and by rfyes otherwise; (-2, 3, 0) with rfyet.X = 0.5 and rfyes.Y = 2
            // becomes (-1, 6, 0).
            var scaledVertices = new System.Collections.Generic.List<SharpDX.Vector3>();
            foreach (var item in currentModel.rfyeo)
            {
                var modelVertex = item;
                var scaled = new SharpDX.Vector3(modelVertex.rpujj.X, modelVertex.rpujj.Y, modelVertex.rpujj.Z);
                if (modelVertex.rpujj.X < 0.0f)
                {
                    scaled.X *= currentModel.rfyet.X;
                }
                else
                {
                    scaled.X *= currentModel.rfyes.X;
                }

                if (modelVertex.rpujj.Y < 0.0f)
                {
                    scaled.Y *= currentModel.rfyet.Y;
                }
                else
                {
                    scaled.Y *= currentModel.rfyes.Y;
                }

                if (modelVertex.rpujj.Z < 0.0f)
                {
                    scaled.Z *= currentModel.rfyet.Z;
                }
                else
                {
                    scaled.Z *= currentModel.rfyes.Z;
                }

                scaledVertices.Add(scaled);
            }

            vertices = scaledVertices.ToArray();
        }

        if (vertices != null)
        {
            var count = 0;
            // rfyen acts as the index list when present; otherwise consecutive vertices form
            // triangles.
            if (currentModel.rfyen != null)
            {
                count = currentModel.rfyen.Length;
            }
            else
            {
                count = vertices.Length;
            }

            for (var triangleStart = 0; triangleStart < (count - 2); triangleStart += 3)
            {
                var index0 = (uint)triangleStart;
                var index1 = (uint)(triangleStart + 1);
                var index2 = (uint)(triangleStart + 2);
                if (currentModel.rfyen != null)
                {
                    index0 = currentModel.rfyen[triangleStart];
                    index1 = currentModel.rfyen[triangleStart + 1];
                    index2 = currentModel.rfyen[triangleStart + 2];
                }

                var hitPoint = new SharpDX.Vector3();
                // hnqdy supplies the hit distance and point for the ray and triangle; the point is
                // then taken to world space for the distance.
                if (ElvaRo.RenderingEngine.RenderingEngineBase.hnqdy(ref ray, ref vertices[index0], ref vertices[index1], ref vertices[index2], out hitDistance, out hitPoint))
                {
                    SharpDX.Vector3.TransformCoordinate(ref hitPoint, ref fcwht, out var worldPoint);
                    if ((worldPoint.X != 0.0f) && (worldPoint.Y != 0.0f) && (worldPoint.Z != 0.0f))
                    {
                        distance = System.Math.Min(distance, (float)System.Math.Sqrt((System.Math.Pow((worldPoint.X - fcvvu.X), 2)) +
                                                        (System.Math.Pow((worldPoint.Y - fcvvu.Y), 2)) +
                                                        (System.Math.Pow((worldPoint.Z - fcvvu.Z), 2))));
                    }

                    // With firstHitOnly the method returns true on the first hit even if distance
                    // was not updated, so the caller may then see float.MaxValue.
                    if (firstHitOnly)
                    {
                        return true;
                    }
                }
            }
        }

        return (distance < float.MaxValue);
    }

    /// <summary>
    /// Ray test over a chain of nodes linked by sclna, keeping the smallest world distance from
    /// fcvvu over all TriangleList meshes; hnqfe may set hitNode.
    /// </summary>
    public override bool xwzfg(ElvaRo.RenderingEngine.gtaoa node, float x, float y, SharpDX.Ray ray, out float distance, out ElvaRo.RenderingEngine.gtaoa hitNode)
    {
        distance = float.MaxValue;
        hitNode = null;
        // The hard cast throws if sclmz is some other non-null type; a node without a mesh returns
        // false before the chain is walked.
        var mesh = (ElvaRo.RenderingEngine.gtaqf)node.sclmz;
        if (mesh == null)
        {
            return false;
        }

        var current = node;
        uint vertexOffset = 0;
        // Nodes without a mesh are skipped and add nothing to vertexOffset.
        while (current != null)
        {
            mesh = (ElvaRo.RenderingEngine.gtaqf)current.sclmz;
            if (mesh == null)
            {
                current = current.sclna;
                continue;
            }

            // Count prefers the index list length, then the vertex array lengths.
            var count = 0;
            if (mesh.apfmv != null)
            {
                count = mesh.apfmv.Length;
            }
            else if (mesh.apfmp != null)
            {
                count = mesh.apfmp.Length;
            }
            else if (mesh.apfmo != null)
            {
                count = mesh.apfmo.Length;
            }
            else if (mesh.apfml != null)
            {
                count = mesh.apfml.Length;
            }

            if (mesh.apflr == SharpDX.Direct3D.PrimitiveTopology.TriangleList)
            {
                var hitPoint = new SharpDX.Vector3();
                var nearestPoint = new SharpDX.Vector3();
                // hitDistance is passed by ref to hnqfe for every triangle of this node, so hnqfe
                // sees the value left by the previous triangle.
                var hitDistance = float.MaxValue;

                var nearestDistance = float.MaxValue;
                for (uint triangleStart = 0; triangleStart < (count - 2); triangleStart += 3)
                {
                    var index0 = triangleStart;
                    var index1 = triangleStart + 1;
                    var index2 = triangleStart + 2;
                    if (mesh.apfmv != null)
                    {
                        index0 = mesh.apfmv[triangleStart];
                        index1 = mesh.apfmv[triangleStart + 1];
                        index2 = mesh.apfmv[triangleStart + 2];
                    }

                    var vertex0 = new SharpDX.Vector3();
                    var vertex1 = new SharpDX.Vector3();
                    var vertex2 = new SharpDX.Vector3();
                    if (mesh.apfmp != null)
                    {
                        vertex0 = mesh.apfmp[index0].npjhv;
                        vertex1 = mesh.apfmp[index1].npjhv;
                        vertex2 = mesh.apfmp[index2].npjhv;
                    }
                    else if (mesh.apfmo != null)
                    {
                        vertex0 = mesh.apfmo[index0].ebhwd;
                        vertex1 = mesh.apfmo[index1].ebhwd;
                        vertex2 = mesh.apfmo[index2].ebhwd;
                    }
                    else if (mesh.apfml != null)
                    {
                        vertex0 = new SharpDX.Vector3(mesh.apfml[index0].vqtel.X, mesh.apfml[index0].vqtel.Y,
                            mesh.apfml[index0].vqtel.Z);
                        vertex1 = new SharpDX.Vector3(mesh.apfml[index1].vqtel.X, mesh.apfml[index1].vqtel.Y,
                            mesh.apfml[index1].vqtel.Z);
                        vertex2 = new SharpDX.Vector3(mesh.apfml[index2].vqtel.X, mesh.apfml[index2].vqtel.Y,
                            mesh.apfml[index2].vqtel.Z);
                    }
                    else
                    {
                        vertex0 = vertex1 = vertex2 = new SharpDX.Vector3();
                    }

                    // vertexOffset + index0 gives hnqfe an index that is unique across the whole
                    // chain.
                    hitPoint = ElvaRo.RenderingEngine.RenderingEngineBase.hnqfe(node, ref ray,
                        ref hitDistance, ref hitNode, vertexOffset + index0, ref vertex0, ref vertex1, ref vertex2);
                    if (hitDistance < nearestDistance)
                    {
                        nearestDistance = hitDistance;
                        nearestPoint = hitPoint;
                    }
                }

                if (nearestDistance < float.MaxValue)
                {
                    SharpDX.Vector3.TransformCoordinate(ref nearestPoint, ref fcwht, out var worldPoint);
                    // A world point exactly at the origin does not update distance; the smallest
                    // distance over the chain is kept.
                    if ((worldPoint.X != 0.0f) || (worldPoint.Y != 0.0f) || (worldPoint.Z != 0.0f))
                    {
                        distance = System.Math.Min(distance, (float)System.Math.Sqrt((System.Math.Pow((worldPoint.X - fcvvu.X), 2)) +
                                                        (System.Math.Pow((worldPoint.Y - fcvvu.Y), 2)) +
                                                        (System.Math.Pow((worldPoint.Z - fcvvu.Z), 2))));
                    }
                }
            }

            // Later nodes are numbered after earlier ones; if the first node has 6 entries, the
            // next node's indices start at 6.
            vertexOffset += (uint)count;
            current = current.sclna;
        }

        return (distance < float.MaxValue);
    }

    /// <summary>
    /// True means no usable texture: a negative index, a missing or non-gtaqr entry, or a null or
    /// disposed Texture2D.
    /// </summary>
    public override bool xwzfe(int textureIndex)
    {
        if (textureIndex < 0)
        {
            // no data
            return true;
        }

        // dujux's result is cast with as, so an entry of another type becomes null and reports
        // true.
        var textureData = fcvvv.dujux(textureIndex) as ElvaRo.RenderingEngine.gtaqr;
        return ceicw(textureData);
    }

    private bool ceicw(ElvaRo.RenderingEngine.gtaqr textureData)
    {
        // A null texture record counts as unusable without looking at the texture.
        return textureData == null || ceicx(textureData.krveq);
    }

    private bool ceicx(SharpDX.Direct3D11.Texture2D texture)
    {
        // A disposed texture counts as missing, just as a null one does.
        return texture == null || texture.IsDisposed;
    }

    public override bool xwzfh()
    {
        // Reports the fcwcn flag as is.
        return fcwcn;
    }

    public override bool xwzfi()
    {
        // True only when fcwbx exists, is not disposed and fcwig is false.
        return fcwbx != null && !fcwbx.IsDisposed && !fcwig;
    }

    /// <summary>
    /// Return singleton effect instance by flags.
    /// </summary>
    /// <param name="flags">Flags (bit field) </param>
    /// <param name="parameters">Effect specific parameters.</param>
    /// <returns>Effect instance</returns>
    public override object xwzfj(ElvaRo.RenderingDefinitions.EffectFlags flags, params int[] parameters)
    {
        // Defaults come from ceicj using the flags as passed, before BasicEffectPhong is mapped
        // below.
        var defaultParameters = ceicj(flags);
        // A parameter array of the wrong length is replaced by the defaults; with 2 defaults, a
        // 3-element array is dropped, while a null array is passed through unchanged.
        if (parameters != null && parameters.Length != defaultParameters.Length)
        {
            parameters = defaultParameters;
        }

        // Element 3 of gtaps.cvldu is set to fcwhy before the basic effects are built from it.
        var basicParameters = ElvaRo.RenderingEngine.gtaps.cvldu;
        basicParameters[3] = fcwhy;

        // Phong requests are served by the basic effect family.
        if (flags == ElvaRo.RenderingDefinitions.EffectFlags.BasicEffectPhong)
        {
            flags = ElvaRo.RenderingDefinitions.EffectFlags.BasicEffect;
        }

        // Families are checked in a fixed order, so a value with several family bits set resolves
        // to the first match.
        if ((flags & ElvaRo.RenderingDefinitions.EffectFlags.BasicEffect) ==
            ElvaRo.RenderingDefinitions.EffectFlags.BasicEffect)
        {
            // fcwhr records which family was served last.
            fcwhr = ElvaRo.RenderingDefinitions.EffectFlags.BasicEffect;
            // The basic family is a pair created once: fcwhj with false and fcwhk with true, the
            // latter given a wtwyx value from gtbbp.ljpln.
            if (fcwhj == null)
            {
                fcwhj = new ElvaRo.RenderingEngine.gtaps(this, flags, basicParameters, false);
                fcwar.Add(fcwhj);
            }

            if (fcwhk == null)
            {
                fcwhk = new ElvaRo.RenderingEngine.gtaps(this, flags, basicParameters, true);
                fcwhk.wtwyx = gtbbp.ljpln(55111);
                fcwar.Add(fcwhk);
            }

            // Both instances are reset and given the parameters on every call, but only fcwhj is
            // returned.
            fcwhj.btnhl();
            fcwhk.btnhl();
            fcwhj.btnhe(parameters);
            fcwhk.btnhe(parameters);

            return fcwhj;
        }

        if ((flags & ElvaRo.RenderingDefinitions.EffectFlags.IntensityEffect2D) ==
            ElvaRo.RenderingDefinitions.EffectFlags.IntensityEffect2D)
        {
            fcwhr = ElvaRo.RenderingDefinitions.EffectFlags.IntensityEffect2D;
            // An existing instance is reset and reconfigured; a new one is built from the
            // parameters without the reset call.
            if (fcwhl != null)
            {
                fcwhl.btnhl();
                fcwhl.btnhe(parameters);
                return fcwhl;
            }

            fcwhl = new ElvaRo.RenderingEngine.gtapu(this, flags, parameters);
            fcwar.Add(fcwhl);
            return fcwhl;
        }

        if ((flags & ElvaRo.RenderingDefinitions.EffectFlags.MultiColorLineEffect) ==
            ElvaRo.RenderingDefinitions.EffectFlags.MultiColorLineEffect)
        {
            fcwhr = ElvaRo.RenderingDefinitions.EffectFlags.MultiColorLineEffect;
            if (fcwhm != null)
            {
                fcwhm.btnhl();
                fcwhm.btnhe(parameters);
                return fcwhm;
            }

            fcwhm = new ElvaRo.RenderingEngine.gtapv(this, flags, parameters);
            fcwar.Add(fcwhm);
            return fcwhm;
        }

        // Blur also keeps a pair, created with true and false, and returns the true instance
        // fcwhn.
        if ((flags & ElvaRo.RenderingDefinitions.EffectFlags.BlurEffect) ==
            ElvaRo.RenderingDefinitions.EffectFlags.BlurEffect)
        {
            fcwhr = ElvaRo.RenderingDefinitions.EffectFlags.BlurEffect;
            if (fcwhn == null)
            {
                fcwhn = new ElvaRo.RenderingEngine.gtapt(this, flags, parameters, true);
                fcwar.Add(fcwhn);
            }

            if (fcwho == null)
            {
                fcwho = new ElvaRo.RenderingEngine.gtapt(this, flags, parameters, false);
                fcwho.wtwyx = gtbbp.ljpln(55024);
                fcwar.Add(fcwho);
            }

            fcwhn.btnhl();
            fcwhn.btnhe(parameters);
            fcwho.btnhl();
            fcwho.btnhe(parameters);
            return fcwhn;
        }

        // The persistent intensity pair returns the instance created with false, fcwhq.
        if ((flags & ElvaRo.RenderingDefinitions.EffectFlags.PersistentIntensityEffect) ==
            ElvaRo.RenderingDefinitions.EffectFlags.PersistentIntensityEffect)
        {
            fcwhr = ElvaRo.RenderingDefinitions.EffectFlags.PersistentIntensityEffect;
            if (fcwhp == null)
            {
                fcwhp = new ElvaRo.RenderingEngine.gtapw(this, flags, true, parameters);
                fcwhp.wtwyx = gtbbp.ljpln(55802);
                fcwar.Add(fcwhp);
            }

            if (fcwhq == null)
            {
                fcwhq = new ElvaRo.RenderingEngine.gtapw(this, flags, false, parameters);
                fcwhq.wtwyx = gtbbp.ljpln(55749);
                fcwar.Add(fcwhq);
            }

            fcwhp.btnhl();
            fcwhp.btnhe(parameters);
            fcwhq.btnhl();
            fcwhq.btnhe(parameters);
            return fcwhq;
        }

        // Flags matching no family return null.
        return null;
    }
}
}
