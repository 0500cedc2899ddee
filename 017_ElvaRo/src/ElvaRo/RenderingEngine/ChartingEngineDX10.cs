/*
 * Hit testing and effect management for the DX10 charting engine. Two methods, mueay and mueam,
 * test a 2D point against an element's line or triangle vertices; mueam repeats its test once per
 * offset in mtrac. Four methods, mueaz, mueao, mttgf and muean, intersect a mouse Ray with
 * triangles built from index and vertex arrays. Most tests take the first non-null of several
 * alternative arrays on GeometryModel3DDX10, so the order of those null checks decides which data
 * is used when more than one is set. mttgf and muean turn a hit point into a distance from mttub
 * after transforming it by mtrjw, while the remaining members report texture and device state and
 * build or reuse cached effect objects, registering each new one in mtrdx.
 */
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;


namespace ElvaRo.RenderingEngine
{
    internal partial class ChartingEngineDX10 : RenderingEngineBase, IChartingEngine
    {
        /// <summary>
        /// Reports whether the 2D point (x, y) touches the element by choosing a helper from the
        /// topology: mtrrt for line lists (last argument true) and line strips (false), mtrrv for
        /// adjacency line lists, and mtrrw with a tolerance of 1 for triangle lists. Within each
        /// case only the first non-null of mtqzt, mtqzv and mtqzw is tried. Triangle strips and
        /// elements that are not GeometryModel3DDX10 always give false.
        /// </summary>
        public override bool mueay(UIElement3D uiElement, float x, float y)
        {
            // A NaN x means there is no valid point, so nothing is tested.
            if (Single.IsNaN(x))
                return false;

            GeometryModel3DDX10 ui = uiElement as GeometryModel3DDX10;
            if (ui != null)
            {
                switch (ui.mtran)
                {
                    case PrimitiveTopology.LineList:
                        if (ui.mtqzt != null)
                        {
                            return this.mtrrt(ui.mtqzt, ui.mtrac, x, y, true);
                        }
                        else if (ui.mtqzv != null)
                        {
                            return mtrrt(ui.mtqzv, ui.mtrac, x, y, true);
                        }
                        else if (ui.mtqzw != null)
                        {
                            return mtrrt(ui.mtqzw, ui.mtrac, x, y, true);
                        }
                        break;
                    case PrimitiveTopology.LineListWithAdjacency:
                        if (ui.mtqzt != null)
                        {
                            // When mtqzt is set, an adjacency line list reports no hit, and mtqzv
                            // and mtqzw are not consulted.
                            return false;
                        }
                        else if (ui.mtqzv != null)
                        {
                            // The tolerance is half of mtqaa; for example, an mtqaa of 5 gives
                            // 2.5.
                            return mtrrv(ui.mtqzv, ui.mtrac, x, y, ((float)ui.mtqaa) / 2.0f);
                        }
                        else if (ui.mtqzw != null)
                        {
                            return mtrrv(ui.mtqzw, ui.mtrac, x, y, ((float)ui.mtqaa) / 2.0f);
                        }

                        break;
                    case PrimitiveTopology.LineStrip:
                        if (ui.mtqzt != null)
                        {
                            return mtrrt(ui.mtqzt, ui.mtrac, x, y, false);
                        }
                        else if (ui.mtqzv != null)
                        {
                            return mtrrt(ui.mtqzv, ui.mtrac, x, y, false);
                        }
                        break;
                    case PrimitiveTopology.TriangleList:
                        // A triangle list needs at least three vertices. If mtqzt qualifies but
                        // mtrrw misses, the else-if chain ends and mtqzv and mtqzw are not tried.
                        if (ui.mtqzt != null && ui.mtqzt.Length >= 3)
                        {
                            if (this.mtrrw(x, y, 1.0f, ui.mtqzt, ui.mtrac))
                                return true;
                        }
                        else if (ui.mtqzv != null && ui.mtqzv.Length >= 3)
                        {
                            if (this.mtrrw(x, y, 1.0f, ui.mtqzv, ui.mtrac))
                                return true;
                        }
                        else if (ui.mtqzw != null && ui.mtqzw.Length >= 3)
                        {
                            if (this.mtrrw(x, y, 1.0f, ui.mtqzw, ui.mtrac))
                                return true;
                        }
                        break;
                    case PrimitiveTopology.TriangleStrip:
                        return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Casts a 3D ray against the element's triangles or point sprites and returns the nearest
        /// hit. On a hit, distance is the length from the ray origin and mousePosition is the hit
        /// point; with no hit, distance stays Single.MaxValue and mousePosition stays NaN. With
        /// firstHitOnly, the first intersection found is returned at once, and it need not be the
        /// nearest.
        /// </summary>
        public override bool mueaz(UIElement3D uiElement, float x, float y, Ray rayMouse, Vector3[] mousePositions, Vector3[] mouseNormals, out float distance, out Vector3 mousePosition, bool firstHitOnly)
        {
            distance = Single.MaxValue;
            GeometryModel3DDX10 ui = uiElement as GeometryModel3DDX10;
            mousePosition = new Vector3(Single.NaN, Single.NaN, Single.NaN);
            if (ui == null) return false;
            float dist = 0;
            Vector3[] posits = null;
            Vector3 mousePositionCurr = new Vector3(Single.NaN, Single.NaN, Single.NaN);
            // Caller-supplied positions take priority over the element's own vertices, and
            // mouseNormals serves as the position array only when mousePositions is null.
            if (mousePositions != null)
            {
                posits = mousePositions;
            }
            else if (mouseNormals != null)
            {
                posits = mouseNormals;
            }
            // The count is the number of indices when mtrae exists; otherwise it is the length of
            // the first available position source, checked in the same order used to read
            // positions below.
            int count = 0;
            if (ui.mtrae != null)
                count = ui.mtrae.Length;
            else if (posits != null)
                count = posits.Length;
            else if (ui.mtqzy != null)
                count = ui.mtqzy.Length;
            else if (ui.mtqzx != null)
                count = ui.mtqzx.Length;
            else if (ui.mtqzu != null)
                count = ui.mtqzu.Length;
            if (ui.mtran == PrimitiveTopology.TriangleList)
            {
                // The uint/int comparison is done in long, so a count below 3 runs no iteration. A
                // trailing partial triangle is skipped: a count of 7 tests the triangles starting
                // at 0 and 3.
                for (uint tri = 0; tri < count - 2; tri += 3)
                {
                    uint v0 = tri;
                    uint v1 = tri + 1;
                    uint v2 = tri + 2;
                    // With an index array, mtrae maps each corner to a vertex; without one, the
                    // corners are consecutive vertices.
                    if (ui.mtrae != null)
                    {
                        v0 = ui.mtrae[tri + 0];
                        v1 = ui.mtrae[tri + 1];
                        v2 = ui.mtrae[tri + 2];
                    }
                    Vector3 p0 = default(Vector3);
                    Vector3 p1 = default(Vector3);
                    Vector3 p2 = default(Vector3);
                    if (posits != null)
                    {
                        p0 = posits[v0];
                        p1 = posits[v1];
                        p2 = posits[v2];
                    }
                    else
                    {
                        if (ui.mtqzy != null)
                        {
                            p0 = ui.mtqzy[v0].mtpzl;
                            p1 = ui.mtqzy[v1].mtpzl;
                            p2 = ui.mtqzy[v2].mtpzl;
                        }
                        else
                            if (ui.mtqzx != null)
                            {
                                p0 = ui.mtqzx[v0].mtpzl;
                                p1 = ui.mtqzx[v1].mtpzl;
                                p2 = ui.mtqzx[v2].mtpzl;
                            }
                            else
                                if (ui.mtqzu != null)
                                {
                                    p0.X = ui.mtqzu[v0].mtpzl.X;
                                    p0.Y = ui.mtqzu[v0].mtpzl.Y;
                                    p0.Z = ui.mtqzu[v0].mtpzl.Z;

                                    p1.X = ui.mtqzu[v1].mtpzl.X;
                                    p1.Y = ui.mtqzu[v1].mtpzl.Y;
                                    p1.Z = ui.mtqzu[v1].mtpzl.Z;

                                    p2.X = ui.mtqzu[v2].mtpzl.X;
                                    p2.Y = ui.mtqzu[v2].mtpzl.Y;
                                    p2.Z = ui.mtqzu[v2].mtpzl.Z;
                                }

                    }

                    // Intersects assigns its out argument even on a miss, so the nearest hit is
                    // kept in mousePositionCurr and copied back at the end.
                    if (rayMouse.Intersects(ref p0, ref p1, ref p2, out mousePosition))
                    {
                        dist = Vector3.Distance(rayMouse.Position, mousePosition);
                        if (dist < distance)
                        {
                            distance = dist;
                            mousePositionCurr = mousePosition;
                        }
                        // On this early return mousePosition and distance both describe this hit,
                        // because it is the first one to lower distance from MaxValue.
                        if (firstHitOnly)
                            return true;
                    }
                }
            }
            else if (ui.mtran == PrimitiveTopology.TriangleStrip)
            {
                // Strip triangle k uses vertices k+2, k and k+1. Without indices the three
                // counters advance together, so a count of 5 gives (2,0,1), (3,1,2) and (4,2,3).
                uint v0 = 2;
                uint v1 = 0;
                uint v2 = 1;
                for (int strip = 0; strip < count - 2; strip++)
                {
                    if (ui.mtrae != null)
                    {
                        v0 = ui.mtrae[strip + 2];
                        v1 = ui.mtrae[strip + 0];
                        v2 = ui.mtrae[strip + 1];
                    }
                    Vector3 p0 = default(Vector3);
                    Vector3 p1 = default(Vector3);
                    Vector3 p2 = default(Vector3);
                    if (posits != null)
                    {
                        p0 = posits[v0];
                        p1 = posits[v1];
                        p2 = posits[v2];
                    }
                    else
                        if (ui.mtqzy != null)
                        {
                            p0 = ui.mtqzy[v0].mtpzl;
                            p1 = ui.mtqzy[v1].mtpzl;
                            p2 = ui.mtqzy[v2].mtpzl;
                        }
                        else
                            if (ui.mtqzx != null)
                            {
                                p0 = ui.mtqzx[v0].mtpzl;
                                p1 = ui.mtqzx[v1].mtpzl;
                                p2 = ui.mtqzx[v2].mtpzl;
                            }
                            else
                                if (ui.mtqzu != null)
                                {
                                    p0.X = ui.mtqzu[v0].mtpzl.X;
                                    p0.Y = ui.mtqzu[v0].mtpzl.Y;
                                    p0.Z = ui.mtqzu[v0].mtpzl.Z;

                                    p1.X = ui.mtqzu[v1].mtpzl.X;
                                    p1.Y = ui.mtqzu[v1].mtpzl.Y;
                                    p1.Z = ui.mtqzu[v1].mtpzl.Z;

                                    p2.X = ui.mtqzu[v2].mtpzl.X;
                                    p2.Y = ui.mtqzu[v2].mtpzl.Y;
                                    p2.Z = ui.mtqzu[v2].mtpzl.Z;
                                }
                    if (rayMouse.Intersects(ref p0, ref p1, ref p2, out mousePosition))
                    {
                        dist = Vector3.Distance(rayMouse.Position, mousePosition);
                        if (dist < distance)
                        {
                            distance = dist;
                            mousePositionCurr = mousePosition;
                        }
                        if (firstHitOnly)
                            return true;
                    }
                    // Indexed strips read fresh indices from mtrae on each pass, so the counters
                    // only need advancing in the unindexed case.
                    if (ui.mtrae == null)
                    {
                        v0++;
                        v1++;
                        v2++;
                    }
                }
            }
            else if (ui.mtran == PrimitiveTopology.PointList)
            {
                // Point lists are tested as billboards around each vertex of mtqzx, and mttty is
                // transposed before being applied to those points.
                Matrix wvp = mttty;
                wvp.Transpose();
                // This replaces the count chosen above, since points are read only from mtqzx.
                count = ui.mtqzx.Length;
                float width = ui.mtpyq;
                float height = ui.mtpyr;
                Matrix rotateM = Matrix.RotationZ(cfPI_Per2);
                // The sprite size is expressed as a fraction of the back buffer: a sprite 10
                // pixels wide on a 1000-pixel buffer gives w_ = 0.01.
                float w_ = 1.0f / m_iBackBufferW * width;
                float h_ = 1.0f / m_iBackBufferH * height;
                Vector3 up = mtqcl.Up;
                // dirRight is perpendicular to the reversed ray direction and to the camera up
                // vector mtqcl.Up. dirUp, dirDown and dirLeft are successive rotations of it about
                // Z by cfPI_Per2.
                Vector3 viewDir = -rayMouse.Direction;
                viewDir.Normalize();
                Vector3 dirRight = Vector3.Cross(viewDir, up);
                dirRight.Normalize();
                Vector3 dirUp = new Vector3();
                Vector3.Transform(ref dirRight, ref rotateM, out dirUp);
                Vector3 dirDown = new Vector3();
                Vector3.Transform(ref dirUp, ref rotateM, out dirDown);
                Vector3 dirLeft = new Vector3();
                Vector3.Transform(ref dirDown, ref rotateM, out dirLeft);
                for (int i = 0; i < count; i++)
                {
                    Vector3 p0;
                    p0 = default(Vector3);
                    if (ui.mtqzx != null)
                        p0 = ui.mtqzx[i].mtpzl;

                    Vector4 center = new Vector4(p0, 1);
                    Vector4 c;
                    // The offsets are multiplied by the transformed point's W. Under a perspective
                    // transform W grows with depth, so a farther point gets larger world-space
                    // offsets and keeps a similar size on screen.
                    Vector4.Transform(ref center, ref wvp, out c);
                    Vector3 right = (dirUp * w_) * c.W;
                    Vector3 left = (dirLeft * w_) * c.W;
                    Vector3 up_ = (dirRight * h_) * c.W;
                    Vector3 down = (dirDown * h_) * c.W;
                    // The three corners are sums of scaled directions around p0, and the ray is
                    // tested against the single triangle rt, lt, rb.
                    Vector3 lt = up_ + right + p0;
                    Vector3 rb = down + left + p0;
                    Vector3 rt = up_ + left + p0;
                    if (rayMouse.Intersects(ref rt, ref lt, ref rb, out mousePosition))
                    {
                        dist = Vector3.Distance(rayMouse.Position, mousePosition);
                        if (dist < distance)
                        {
                            distance = dist;
                            mousePositionCurr = mousePosition;
                        }
                        if (firstHitOnly)
                            return true;
                    }
                }
            }
            // Copies back the nearest hit, or NaN if there was none, because every Intersects call
            // overwrote mousePosition.
            mousePosition = mousePositionCurr;
            return distance < Single.MaxValue;
        }

        /// <summary>
        /// Finds the triangle and vertex under the ray by passing the element's typed vertex array
        /// to the generic mtqkl. The outputs stay NaN and -1 when the element is not a
        /// GeometryModel3DDX10 or when no branch applies.
        /// </summary>
        public override void mueao(UIElement3D uiElement, int x, int y, Ray rayMouse, int primitive, out float distance, out int triangleIndex, out int vertexIndex)
        {
            GeometryModel3DDX10 ui = uiElement as GeometryModel3DDX10;
            distance = Single.NaN;
            triangleIndex = -1;
            vertexIndex = -1;
            if (ui == null) return;

            // When mtrae is present the topology is not checked, mtraf is passed as the indices,
            // and the vertex arrays are tried in the order mtqzy, mtqzu, mtqzz.
            if (ui.mtrae != null)
            {
                //vertex * indices
                if (ui.mtqzy != null)
                {
                    PositionAndColorTextured4[] vertex_04TexArray = (PositionAndColorTextured4[])ui.mtqzy;
                    var pua_indices = ui.mtraf;
                    this.mtqkl<PositionAndColorTextured4>(vertex_04TexArray, pua_indices, rayMouse, primitive, out triangleIndex, out vertexIndex, out distance);
                }
                else if (ui.mtqzu != null)
                {
                    PositionAndColor[] vertex_P_C_array = (PositionAndColor[])ui.mtqzu;
                    var pua_indices = ui.mtraf;
                    this.mtqkl<PositionAndColor>(vertex_P_C_array, pua_indices, rayMouse, primitive, out triangleIndex, out vertexIndex, out distance);
                }
                else if (ui.mtqzz != null)
                {
                    PositionAndColorNormal[] vertex_P_C_N_array = (PositionAndColorNormal[])ui.mtqzz;
                    var pua_indices = ui.mtraf;
                    this.mtqkl<PositionAndColorNormal>(vertex_P_C_N_array, pua_indices, rayMouse, primitive, out triangleIndex, out vertexIndex, out distance);
                }
            }
            else
            {
                // Without indices, only triangle lists are searched, in the order mtqzy, mtqzz,
                // mtqzu. An element whose first set array is mtraa matches an empty branch, so its
                // outputs stay at their defaults and mtqzu is not reached.
                if (ui.mtqzy != null)
                {
                    if (ui.mtran == PrimitiveTopology.TriangleList)
                    {
                        PositionAndColorTextured4[] vertex_04TexArray = (PositionAndColorTextured4[])ui.mtqzy;
                        this.mtqkl<PositionAndColorTextured4>(vertex_04TexArray, null, rayMouse, primitive, out triangleIndex, out vertexIndex, out distance);
                    }
                }
                else if (ui.mtqzz != null)
                {
                    if (ui.mtran == PrimitiveTopology.TriangleList)
                    {
                        PositionAndColorNormal[] vertex_P_C_N_array = (PositionAndColorNormal[])ui.mtqzz;
                        this.mtqkl<PositionAndColorNormal>(vertex_P_C_N_array, null, rayMouse, primitive, out triangleIndex, out vertexIndex, out distance);
                    }
                }
                else if (ui.mtraa != null)
                {
                }
                else if (ui.mtqzu != null)
                {
                    if (ui.mtran == PrimitiveTopology.TriangleList)
                    {
                        PositionAndColor[] vertex_P_C_array = (PositionAndColor[])ui.mtqzu;
                        this.mtqkl<PositionAndColor>(vertex_P_C_array, null, rayMouse, primitive, out triangleIndex, out vertexIndex, out distance);
                    }
                }
            }
        }

        /// <summary>
        /// Tests the 2D point against each triangle of a triangle list, once per offset in mtrac,
        /// and reports the first triangle that mttve accepts within delta. Triangles come from
        /// mtqzt when it has at least three vertices, otherwise from mtqzv, and are read through
        /// mtrae when that array is non-empty. A NaN x, an element that is not a
        /// GeometryModel3DDX10, another topology, or no hit all give false with primitive -1.
        /// </summary>
        public override bool mueam(UIElement3D uiElement, float x, float y, float delta, out int primitive)
        {
            primitive = -1;
            if (Single.IsNaN(x))
                return false;
            GeometryModel3DDX10 ui = uiElement as GeometryModel3DDX10;
            if (ui == null) return false;
            // Every Z stays 0, so mttve compares flat points only.
            Vector3 p0 = new Vector3();
            p0.Z = 0;
            Vector3 p1 = new Vector3();
            p1.Z = 0;
            Vector3 p2 = new Vector3();
            p2.Z = 0;
            Vector3 mousePosition = new Vector3();
            mousePosition.X = x;
            mousePosition.Y = y;
            mousePosition.Z = 0;
            PointFloat[] poses = ui.mtrac;
            // Without offsets, a single zero offset is used so the triangles are still tested once
            // at their stored positions.
            if (poses == null || poses.Length < 1)
            {
                poses = new PointFloat[1];
                poses[0].X = 0.0f;
                poses[0].Y = -0.0f;
            }
            for (int j = 0; j < poses.Length; j++)
            {
                float deltax = poses[j].X;
                float deltay = poses[j].Y;
                if (ui.mtran == PrimitiveTopology.TriangleList)
                {
                    bool bIndices = false;
                    int num_indices = 0;
                    // An empty index array is treated as no indices, so vertices are then read
                    // three at a time in order.
                    if (ui.mtrae != null && ui.mtrae.Length > 0)
                    {
                        bIndices = true;
                        num_indices = ui.mtrae.Length;
                    }
                    if (ui.mtqzt != null && ui.mtqzt.Length >= 3)
                    {
                        var p_ = ui.mtqzt;
                        int l = p_.Length;
                        // When indexed, l counts indices rather than vertices.
                        if (bIndices)
                            l = num_indices;
                        // Stops once a triangle's first vertex passes til, which is l - 3, so only
                        // a trailing partial triangle is skipped; with l = 9 the triangles starting
                        // at 0, 3 and 6 are checked.
                        int til = l - 3;
                        for (int i = 0; i < l; i += 3)
                        {
                            int k0 = i;
                            int k1 = k0 + 1;
                            int k2 = k0 + 2;
                            if (til < k0) break;
                            if (bIndices)
                            {
                                k0 = (int)ui.mtrae[i];
                                k1 = (int)ui.mtrae[i + 1];
                                k2 = (int)ui.mtrae[i + 2];
                            }
                            // This is a cheap bounding-box rejection: the triangle is skipped when
                            // the point lies strictly on one side of all three corners in x, or in
                            // y. Only triangles that survive are passed to mttve.
                            if (x < (p_[k0].mtpzo + deltax) && x < (p_[k1].mtpzo + deltax) && x < (p_[k2].mtpzo + deltax))
                                continue;
                            if (((p_[k0].mtpzo + deltax) < x) && ((p_[k1].mtpzo + deltax) < x) && ((p_[k2].mtpzo + deltax) < x))
                                continue;
                            if (y < (p_[k0].mtpzp + deltay) && y < (p_[k1].mtpzp + deltay) && y < (p_[k2].mtpzp + deltay))
                                continue;
                            if (((p_[k0].mtpzp + deltay) < y) && ((p_[k1].mtpzp + deltay) < y) && ((p_[k2].mtpzp + deltay) < y))
                                continue;
                            p0.X = (p_[k0].mtpzo + deltax);
                            p0.Y = (p_[k0].mtpzp + deltay);
                            p1.X = (p_[k1].mtpzo + deltax);
                            p1.Y = (p_[k1].mtpzp + deltay);
                            p2.X = (p_[k2].mtpzo + deltax);
                            p2.Y = (p_[k2].mtpzp + deltay);
                            if (RenderingEngineBase.mttve(p0, p1, p2, mousePosition, delta))
                            {
                                // An indexed hit reports the triangle number i / 3, while an
                                // unindexed hit reports the first vertex i. With i = 6 these are 2
                                // and 6 respectively.
                                primitive = bIndices ? i / 3 : i;
                                return true;
                            }
                        }
                    }
                    else if (ui.mtqzv != null && ui.mtqzv.Length >= 3)
                    {
                        var p_ = ui.mtqzv;
                        int l = p_.Length;
                        if (bIndices)
                            l = num_indices;
                        for (int i = 0; i < l; i += 3)
                        {
                            int k0 = i;
                            int k1 = i + 1;
                            int k2 = i + 2;
                            if (bIndices)
                            {
                                k0 = (int)ui.mtrae[i];
                                k1 = (int)ui.mtrae[i + 1];
                                k2 = (int)ui.mtrae[i + 2];
                            }
                            p0.X = p_[k0].mtpzo + deltax;
                            p0.Y = p_[k0].mtpzp + deltay;
                            p1.X = p_[k1].mtpzo + deltax;
                            p1.Y = p_[k1].mtpzp + deltay;
                            p2.X = p_[k2].mtpzo + deltax;
                            p2.Y = p_[k2].mtpzp + deltay;
                            // The same bounding-box rejection as in the mtqzt branch, applied here
                            // after the offset corners are built.
                            if (x < p0.X && x < p1.X && x < p2.X)
                                continue;
                            if ((p0.X < x) && (p1.X < x) && (p2.X < x))
                                continue;
                            if (y < p0.Y && y < p1.Y && y < p2.Y)
                                continue;
                            if ((p0.Y < y) && (p1.Y < y) && (p2.Y < y))
                                continue;
                            if (RenderingEngineBase.mttve(p0, p1, p2, mousePosition, delta))
                            {
                                // The result is the first corner's vertex number divided by 3.
                                // Unindexed, i = 6 gives 2; indexed, it depends on the value read
                                // from mtrae.
                                primitive = k0 / 3;
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Ray-picks a mesh by testing each triangle with mttvl. A hit point is transformed by
        /// mtrjw, and if the result has no zero coordinate, distance becomes its length from mttub.
        /// With firstHitOnly false, each such hit overwrites distance, so the kept value comes from
        /// the last qualifying triangle in index order. Returns whether distance was lowered.
        /// </summary>
        public override bool mttgf(MeshModel3D model, float x, float y, Ray ray, Vector3[] mousePositions, Vector3[] mouseNormals, out float distance, bool firstHitOnly)
        {
            distance = Single.MaxValue;
            if (model == null) return false;

            float hitDistance = 0;
            Vector3[] positions = null;
            if (mousePositions != null)
            {
                positions = mousePositions;
            }
            else if (mouseNormals != null)
            {
                positions = mouseNormals;
            }
            else if (model.mtuae != null)
            {
                // Each mtuae vertex is scaled per axis: negative coordinates by mtuaj, zero or
                // positive ones by mtuai. For example, X = -2 with mtuaj.X = 3 becomes -6, and X =
                // 2 with mtuai.X = 0.5 becomes 1.
                List<Vector3> scaledPositions = new List<Vector3>();
                foreach (var vertex in model.mtuae)
                {
                    Vector3 scaled = new Vector3(vertex.mtpzl.X, vertex.mtpzl.Y, vertex.mtpzl.Z);
                    scaled.X *= vertex.mtpzl.X < 0 ? model.mtuaj.X : model.mtuai.X;
                    scaled.Y *= vertex.mtpzl.Y < 0 ? model.mtuaj.Y : model.mtuai.Y;
                    scaled.Z *= vertex.mtpzl.Z < 0 ? model.mtuaj.Z : model.mtuai.Z;
                    scaledPositions.Add(scaled);
                }
                positions = scaledPositions.ToArray();
            }

            if (positions != null)
            {
                // The count is the index count when mtuad exists, else the vertex count; as in
                // mueaz, the loop reads whole triangles only.
                int count = model.mtuad != null ? model.mtuad.Length : positions.Length;
                for (int tri = 0; tri < count - 2; tri += 3)
                {
                    uint v0 = (uint)tri;
                    uint v1 = (uint)(tri + 1);
                    uint v2 = (uint)(tri + 2);
                    if (model.mtuad != null)
                    {
                        v0 = model.mtuad[tri];
                        v1 = model.mtuad[tri + 1];
                        v2 = model.mtuad[tri + 2];
                    }
                    Vector3 hitPoint;
                    if (RenderingEngineBase.mttvl(ref ray, ref positions[v0], ref positions[v1], ref positions[v2], out hitDistance, out hitPoint))
                    {
                        Vector3 pos_;
                        // TransformCoordinate applies mtrjw and divides by the resulting W before
                        // the distance to mttub is measured.
                        Vector3.TransformCoordinate(ref hitPoint, ref mtrjw, out pos_);
                        // A hit that maps to a point with any zero coordinate leaves distance
                        // unchanged. If no other hit sets it, the method returns false, unless
                        // firstHitOnly has already returned true.
                        if (pos_.X != 0 && pos_.Y != 0 && pos_.Z != 0)
                            distance = (float)Math.Sqrt(Math.Pow(pos_.X - mttub.X, 2) + Math.Pow(pos_.Y - mttub.Y, 2) + Math.Pow(pos_.Z - mttub.Z, 2));
                        if (firstHitOnly)
                            return true;
                    }
                }
            }
            return distance < Single.MaxValue;
        }

        /// <summary>
        /// Walks the chain of ModelRelation3D nodes linked through mttsq, tests each node's
        /// triangle-list geometry in mtrzl against the ray, and keeps the smallest distance from
        /// mttub across all nodes. result is whatever mttwo assigns through its ref parameter. The
        /// casts are direct, so an mtrzl of another type throws InvalidCastException rather than
        /// being skipped, and a first node without geometry ends the method before the rest are
        /// visited.
        /// </summary>
        public override bool muean(ModelRelation3D root, float x, float y, Ray ray, out float distance, out ModelRelation3D result)
        {

            distance = Single.MaxValue;
            result = null;
            GeometryModel3DDX10 ui = (GeometryModel3DDX10)root.mtrzl;
            if (ui == null) return false;
            ModelRelation3D rootCurr = root;

            // index_base offsets each node's vertex numbers by the counts of the nodes before it,
            // so the index passed to mttwo is distinct across the chain. With nodes of 30 and 12
            // indices, the second node's v0 = 3 becomes 33.
            uint index_base = 0;
            while (rootCurr != null)
            {
                ui = (GeometryModel3DDX10)rootCurr.mtrzl;
                // A node without geometry is skipped and adds nothing to index_base.
                if (ui == null) { rootCurr = rootCurr.mttsq; continue; }
                int count = 0;
                if (ui.mtrae != null)
                    count = ui.mtrae.Length;
                else if (ui.mtqzy != null)
                    count = ui.mtqzy.Length;
                else if (ui.mtqzx != null)
                    count = ui.mtqzx.Length;
                else if (ui.mtqzu != null)
                    count = ui.mtqzu.Length;
                if (ui.mtran == PrimitiveTopology.TriangleList)
                {
                    Vector3 mousePositionCurr;
                    Vector3 mousePosition = default(Vector3);
                    // t is passed by ref to mttwo for every triangle of this node, and distCurr
                    // keeps the smallest t seen together with its hit point.
                    float t = float.MaxValue;
                    float distCurr = float.MaxValue;
                    for (uint tri = 0; tri < count - 2; tri += 3)
                    {
                        uint v0 = tri;
                        uint v1 = tri + 1;
                        uint v2 = tri + 2;
                        if (ui.mtrae != null)
                        {
                            v0 = ui.mtrae[tri + 0];
                            v1 = ui.mtrae[tri + 1];
                            v2 = ui.mtrae[tri + 2];
                        }
                        Vector3 p0;
                        Vector3 p1;
                        Vector3 p2;
                        if (ui.mtqzy != null)
                        {
                            p0 = ui.mtqzy[v0].mtpzl;
                            p1 = ui.mtqzy[v1].mtpzl;
                            p2 = ui.mtqzy[v2].mtpzl;
                        }
                        else
                            if (ui.mtqzx != null)
                            {
                                p0 = ui.mtqzx[v0].mtpzl;
                                p1 = ui.mtqzx[v1].mtpzl;
                                p2 = ui.mtqzx[v2].mtpzl;
                            }
                            else
                                if (ui.mtqzu != null)
                                {
                                    p0 = new Vector3(ui.mtqzu[v0].mtpzl.X, ui.mtqzu[v0].mtpzl.Y, ui.mtqzu[v0].mtpzl.Z);
                                    p1 = new Vector3(ui.mtqzu[v1].mtpzl.X, ui.mtqzu[v1].mtpzl.Y, ui.mtqzu[v1].mtpzl.Z);
                                    p2 = new Vector3(ui.mtqzu[v2].mtpzl.X, ui.mtqzu[v2].mtpzl.Y, ui.mtqzu[v2].mtpzl.Z);
                                }
                                else
                                {
                                    p0 = p1 = p2 = default(Vector3);
                                }
                        mousePositionCurr = RenderingEngineBase.mttwo(root, ref ray, ref t, ref result, index_base + v0, ref p0, ref p1, ref p2);
                        if (t < distCurr)
                        {
                            distCurr = t;
                            mousePosition = mousePositionCurr;
                        }
                    }
                    if (distCurr < float.MaxValue)
                    {
                        Vector3 pos_;
                        Vector3.TransformCoordinate(ref mousePosition, ref mtrjw, out pos_);
                        // Unlike mttgf, a single non-zero coordinate is enough for this node's hit
                        // to count.
                        if (pos_.X != 0 || pos_.Y != 0 || pos_.Z != 0)
                            distance = Math.Min(distance, (float)Math.Sqrt(Math.Pow(pos_.X - mttub.X, 2) + Math.Pow(pos_.Y - mttub.Y, 2) + Math.Pow(pos_.Z - mttub.Z, 2)));
                    }
                }
                // Nodes that are not triangle lists still add their count, so the numbering of
                // later nodes does not depend on which nodes were tested.
                index_base += (uint)count;
                rootCurr = rootCurr.mttsq;
            }
            return distance < Single.MaxValue;
        }

        /// <summary>
        /// Reports whether texture slot nTexture has no live texture. It returns true for a
        /// negative slot, when mttfk.mttqx yields nothing that is a TwoDCanvas2, or when that
        /// canvas's mtqro texture is null or disposed.
        /// </summary>
        public override bool mtrqc(int nTexture)
        {
            if (nTexture < 0)
                return true;
            TwoDCanvas2 texture = mttfk.mttqx(nTexture) as TwoDCanvas2;
            return IsCanvasReleased(texture);
        }
        private bool IsCanvasReleased(TwoDCanvas2 canvas)
        {
            return canvas == null || IsTextureReleased(canvas.mtqro);
        }
        private static bool IsTextureReleased(Texture2D texture)
        {
            // Casting to object makes this a plain reference comparison, bypassing any == operator
            // defined on the texture type.
            return (object)texture == null || texture.IsDisposed;
        }

        public override bool mudzl()
        {
            return this.mtrfu;
        }


        public override bool muduv()
        {

            // True only while mtrfd exists, has not been disposed, and mtqwh is false.
            return this.mtrfd != null && !this.mtrfd.IsDisposed && !this.mtqwh;
        }




        /// <summary>
        /// Returns the effect for eflags, creating it on first request, caching it in a field and
        /// adding it to mtrdx, then applying arrEffectParameters. Families are tested in a fixed
        /// order: basic, 2D intensity, multicolor line, blur, then persistent intensity. The first
        /// family whose bits are all set in eflags wins and is recorded in mtrju.
        /// </summary>
        public override Object mudvl(EffectFlags eflags, params int[] arrEffectParameters)
        {
            int[] defaultParameters = this.mtquv(eflags);

            // A parameter array of the wrong length is replaced by the defaults for eflags, while
            // a null array is passed on as null.
            if (arrEffectParameters != null && arrEffectParameters.Length != defaultParameters.Length)
                arrEffectParameters = defaultParameters;

            // Element 3 of the maximum-instance table is set to mtrkb before any basic effect is
            // constructed with it.
            int[] arrMaxInstances = BasicEffectProgrammable.mtquv;
            arrMaxInstances[3] = this.mtrkb;

            // Phong requests are served by the basic effect pair, but only an exact
            // BasicEffectPhong value is remapped.
            if (eflags == EffectFlags.BasicEffectPhong)
                eflags = EffectFlags.BasicEffect;


            if ((eflags & EffectFlags.BasicEffect) == EffectFlags.BasicEffect)
            {
                this.mtrju = EffectFlags.BasicEffect;
                // Two basic effects are kept, built with the last argument false and true; only
                // the second is named from StringTable, and the first is returned. Both are
                // refreshed with mtqub and then given the parameters on every call, whether new or
                // cached.
                if (this.mtrjm == null)
                {
                    this.mtrjm = new BasicEffectProgrammable(this, eflags, arrMaxInstances, false);
                    this.mtrdx.Add(this.mtrjm);
                }

                if (this.mtrjn == null)
                {
                    this.mtrjn = new BasicEffectProgrammable(this, eflags, arrMaxInstances, true);
                    this.mtrjn.mtqse = StringTable.mudtt(25739);
                    this.mtrdx.Add(this.mtrjn);
                }

                this.mtrjm.mtqub();
                this.mtrjn.mtqub();

                this.mtrjm.mtqtu(arrEffectParameters);
                this.mtrjn.mtqtu(arrEffectParameters);

                return this.mtrjm;
            }



            if ((eflags & EffectFlags.IntensityEffect2D) == EffectFlags.IntensityEffect2D)
            {
                this.mtrju = EffectFlags.IntensityEffect2D;
                // A cached 2D intensity effect is refreshed with mtqub and given the parameters,
                // while a new one receives them only through its constructor.
                if (this.mtrjo != null)
                {
                    this.mtrjo.mtqub();
                    this.mtrjo.mtqtu(arrEffectParameters);
                    return this.mtrjo;
                }

                this.mtrjo = new IntensityEffect2DDX10(this, eflags, arrEffectParameters);
                this.mtrdx.Add(mtrjo);
                return this.mtrjo;


            }

            if ((eflags & EffectFlags.MultiColorLineEffect) == EffectFlags.MultiColorLineEffect)
            {
                this.mtrju = EffectFlags.MultiColorLineEffect;
                // Follows the same reuse pattern as the 2D intensity effect.
                if (this.mtrjp != null)
                {
                    this.mtrjp.mtqub();
                    this.mtrjp.mtqtu(arrEffectParameters);
                    return this.mtrjp;
                }

                this.mtrjp = new MultiColorLineEffectDX10(this, eflags, arrEffectParameters);
                this.mtrdx.Add(mtrjp);
                return this.mtrjp;

            }

            if ((eflags & EffectFlags.BlurEffect) == EffectFlags.BlurEffect)
            {
                this.mtrju = EffectFlags.BlurEffect;
                // Blur keeps a pair built with true and false, and only the false variant is named
                // from StringTable. Both are refreshed on each call, and the true variant mtrjq is
                // returned.
                if (this.mtrjq == null)
                {
                    this.mtrjq = new BlurEffectDX10(this, eflags, arrEffectParameters, true);
                    this.mtrdx.Add(mtrjq);
                }

                if (this.mtrjr == null)
                {
                    this.mtrjr = new BlurEffectDX10(this, eflags, arrEffectParameters, false);
                    this.mtrjr.mtqse = StringTable.mudtt(25855);
                    this.mtrdx.Add(mtrjr);
                }

                this.mtrjq.mtqub();
                this.mtrjq.mtqtu(arrEffectParameters);
                this.mtrjr.mtqub();
                this.mtrjr.mtqtu(arrEffectParameters);

                return this.mtrjq;

            }



            if ((eflags & EffectFlags.PersistentIntensityEffect) == EffectFlags.PersistentIntensityEffect)
            {
                this.mtrju = EffectFlags.PersistentIntensityEffect;
                // Persistent intensity also keeps a pair, both named from StringTable, but here
                // the false variant mtrjt is the one returned.
                if (this.mtrjs == null)
                {
                    this.mtrjs = new PersistentIntensityEffectDX10(this, eflags, true, arrEffectParameters);
                    this.mtrjs.mtqse = StringTable.mudtt(25807);
                    this.mtrdx.Add(mtrjs);
                }

                if (this.mtrjt == null)
                {
                    this.mtrjt = new PersistentIntensityEffectDX10(this, eflags, false, arrEffectParameters);
                    this.mtrjt.mtqse = StringTable.mudtt(26410);
                    this.mtrdx.Add(mtrjt);
                }

                this.mtrjs.mtqub();
                this.mtrjs.mtqtu(arrEffectParameters);
                this.mtrjt.mtqub();
                this.mtrjt.mtqtu(arrEffectParameters);

                return this.mtrjt;

            }
            // When eflags contains none of the five families' bits, no effect is returned and
            // mtrju keeps its previous value.
            return null;
        }
    }
}
