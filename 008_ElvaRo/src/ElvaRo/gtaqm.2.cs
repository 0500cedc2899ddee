/*
 * Builds vertex data for filled triangles, triangle strips, normal-carrying meshes and grid lines
 * or grid points, and handles resizing, device reset, anti-aliasing, scissor and clip-plane
 * settings for a Direct3D 11 renderer. The builders take a caller-held gtanv by ref and create a
 * gtaqf when it is not one. They copy point coordinates and a packed colour into the matching
 * vertex array, set the vertex count apflo, and call nsotu. ceidi is the shared triangle writer:
 * it appends at the current count apfmg, grows a pooled array when needed, and can swap the last
 * two vertices of each triangle. Size changes go through xwzht, xwzdv and xwzhx, which set fcvzd
 * and pass size-dependent views and textures to hnqcv.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Media;
using System.Runtime.InteropServices;
using System.Resources;
using System.Windows;
using System.Windows.Threading;
using System.Threading.Tasks;
using SharpDX.Direct3D9;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using SharpDX.Mathematics.Interop;
using System.Runtime.CompilerServices;

namespace ElvaRo
{
    partial class gtaqm : ElvaRo.RenderingEngine.RenderingEngineBase, gtast
    {
        /// <summary>
        /// Appends the triangles in points to target's 2D vertex array, starting at target.apfmg,
        /// and advances apfmg to the new end. The array grows when too small. When keepOrder is
        /// false, each triangle is written as points 0, 2, 1, which reverses its winding. Only
        /// whole groups of three points are copied.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void ceidi(gtaqf target, ElvaRo.RenderingDefinitions.PointFloat[] points, ElvaRo.RenderingDefinitions.ColorRD color, bool keepOrder)
        {
            // Example: apfmg 6 with 9 new points gives start 6 and total 15, so the new vertices
            // go in slots 6 to 14.
            int count = points.Length;
            int start = target.apfmg;
            int total = start + count;
            gtanh[] vertices = target.apfmm;
            // Grow path: the existing array cannot hold total vertices. A new array is obtained
            // from ceihz without a target, the first start vertices are kept, and the old array
            // goes back to the shared ArrayPool only if apfmi says it was rented from there.
            if (vertices != null && vertices.Length < total)
            {
                gtanh[] grown;
                bool rented;
                grown = ceihz(null, total, out rented);
                if (start > 0)
                    Array.Copy(vertices, 0, grown, 0, start);
                if (target.apfmi) { System.Buffers.ArrayPool<gtanh>.Shared.Return(target.apfmm); }
                target.apfmm = grown;
                vertices = target.apfmm;
                // apfmi records whether the array now held came from the pool, so the next grow or
                // release knows whether to return it.
                target.apfmi = rented;
            }
            else if (vertices == null)
            {
                // With no array there is nothing to append to, so any stale apfmg is dropped and
                // writing starts at slot 0. With start 6 and 9 points, total becomes 9, not 15.
                if (start > 0)
                {
                    start = 0;
                    count = points.Length;
                    total = count;
                }
                vertices = ceihz(target, total, out _);
            }
            // The count is published before the vertices are filled. Later returns inside this
            // method therefore leave apfmg at total.
            target.apfmg = total;

            // The colour is packed once with ivhfw and stored in every vertex, so all triangles
            // from one call share a single colour.
            int colorValue = color.ivhfw();
            if (keepOrder)
            {
                // Below 1000 points a plain loop is used; at 1000 or more, the work is split with
                // Parallel.For using the options in gtami.bsasj. Each iteration writes only its
                // own three slots, so iterations do not overlap.
                if (count < 1000)
                {
                    for (int i = 0; i < (count / 3); i++)
                    {
                        vertices[start + i * 3].dvaep = points[i * 3].X;
                        vertices[start + i * 3].dvaeq = points[i * 3].Y;
                        vertices[start + i * 3].dvaer = colorValue;

                        vertices[start + i * 3 + 1].dvaep = points[i * 3 + 1].X;
                        vertices[start + i * 3 + 1].dvaeq = points[i * 3 + 1].Y;
                        vertices[start + i * 3 + 1].dvaer = colorValue;

                        vertices[start + i * 3 + 2].dvaep = points[i * 3 + 2].X;
                        vertices[start + i * 3 + 2].dvaeq = points[i * 3 + 2].Y;
                        vertices[start + i * 3 + 2].dvaer = colorValue;
                    }
                    return;
                }
                // Parallel form of the loop above. Iteration i fills slots start+3i to start+3i+2
                // from points 3i to 3i+2 in the same order.
                Parallel.For(0, count / 3, gtami.bsasj, delegate (int i) {
                    vertices[start + i * 3].dvaep = points[i * 3].X;
                    vertices[start + i * 3].dvaeq = points[i * 3].Y;
                    vertices[start + i * 3].dvaer = colorValue;

                    vertices[start + i * 3 + 1].dvaep = points[i * 3 + 1].X;
                    vertices[start + i * 3 + 1].dvaeq = points[i * 3 + 1].Y;
                    vertices[start + i * 3 + 1].dvaer = colorValue;

                    vertices[start + i * 3 + 2].dvaep = points[i * 3 + 2].X;
                    vertices[start + i * 3 + 2].dvaeq = points[i * 3 + 2].Y;
                    vertices[start + i * 3 + 2].dvaer = colorValue;
                });
                return;
            }
            // Winding-reversing path: the second and third points of each triangle change places
            // in the output.
            if (count < 1000)
            {
                // The j+2 < count test stops before a trailing group of one or two points. With 7
                // points, j takes the values 0 and 3 only.
                for (int j = 0; j + 2 < count; j+=3 )
                {
                    vertices[start + j].dvaep = points[j].X;
                    vertices[start + j].dvaeq = points[j].Y;
                    vertices[start + j].dvaer = colorValue;

                    // The output's second vertex takes the triangle's third point. With points A,
                    // B, C the written order is A, C, B.
                    vertices[start + j + 1].dvaep = points[j+2].X;
                    vertices[start + j + 1].dvaeq = points[j+2].Y;
                    vertices[start + j + 1].dvaer = colorValue;

                    vertices[start + j + 2].dvaep = points[j+1].X;
                    vertices[start + j + 2].dvaeq = points[j+1].Y;
                    vertices[start + j + 2].dvaer = colorValue;
                }
                return;
            }
            // Parallel form of the swapped loop. Triangle t starts at j = 3t in both input and
            // output.
            Parallel.For(0, count / 3, gtami.bsasj, delegate (int t) {
                int j = t * 3;
                vertices[start + j].dvaep = points[j].X;
                vertices[start + j].dvaeq = points[j].Y;
                vertices[start + j].dvaer = colorValue;

                vertices[start + j + 1].dvaep = points[j + 2].X;
                vertices[start + j + 1].dvaeq = points[j + 2].Y;
                vertices[start + j + 1].dvaer = colorValue;

                vertices[start + j + 2].dvaep = points[j + 1].X;
                vertices[start + j + 2].dvaeq = points[j + 1].Y;
                vertices[start + j + 2].dvaer = colorValue;
            });
        }

        /// <summary>
        /// Rebuilds primitive as a colour-filled triangle list from points, replacing earlier
        /// content. A new gtaqf is created when the caller passes null or another gtanv type.
        /// </summary>
        public override void xwzhj(ref gtanv primitive, ElvaRo.RenderingDefinitions.PointFloat[] points, int color, bool keepOrder)
        {
            gtaqf gtaqfVar = primitive as gtaqf;
            if (gtaqfVar == null)
            {
                gtaqfVar = new gtaqf(this);
                gtaqfVar.apflr = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
                gtaqfVar.apflp = 12;
                primitive = gtaqfVar;
            }

            // Resetting apfmg to zero makes ceidi overwrite from slot 0 instead of appending after
            // the previous triangles.
            gtaqfVar.apfmg = 0;
            ceidi(gtaqfVar, points, (ElvaRo.RenderingDefinitions.ColorRD)color, keepOrder);
            // ceidi has advanced apfmg to the number of points written into, and that number
            // becomes the primitive's vertex count.
            gtaqfVar.apflo = gtaqfVar.apfmg;
            gtaqfVar.apfmj = gtaqf.okowx.yffdo;
            gtaqfVar.nsotu();
        }


        /// <summary>
        /// Fills primitive with one vertex per point as a triangle list. Unlike xwzhj, the points
        /// are not regrouped or reordered. Null or empty input returns without touching primitive.
        /// </summary>
        public override void xwzhk(ref gtanv primitive, ElvaRo.RenderingDefinitions.PointFloat[] points, int color)
        {
            if (points == null || points.Length < 1)
                return;
            gtaqf gtaqfVar = primitive as gtaqf;
            if (gtaqfVar == null)
            {
                gtaqfVar = new gtaqf(this);
                gtaqfVar.apflr = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
                gtaqfVar.apflp = 12;
                // The apfmj kind is set only when the gtaqf is first made. A reused primitive
                // keeps whatever kind it already had.
                gtaqfVar.apfmj = gtaqf.okowx.yffdo;
                primitive = gtaqfVar;
            }

            int count = points.Length;
            // ceihz gets the primitive and the point count before apfmm is written. The loops
            // below then index apfmm up to count - 1.
            ceihz(gtaqfVar, count, out _);
            // Sequential below 100000 points and parallel above. Each index writes a distinct
            // vertex, so the parallel form gives the same result.
            if (count < 100000)
            {
                for (int i = 0; i < count; i++)
                {
                    gtaqfVar.apfmm[i].dvaep = points[i].X;
                    gtaqfVar.apfmm[i].dvaeq = points[i].Y;
                    gtaqfVar.apfmm[i].dvaer = color;
                }
            }
            else
            {
                Parallel.For(0, count, gtami.bsasj, delegate (int i) {
                    gtaqfVar.apfmm[i].dvaep = points[i].X;
                    gtaqfVar.apfmm[i].dvaeq = points[i].Y;
                    gtaqfVar.apfmm[i].dvaer = color;
                });
            }
            // Both the used-vertex count apfmg and the draw count apflo equal the point count,
            // because every point became one vertex.
            gtaqfVar.apfmg = count;
            gtaqfVar.apflo = count;
            gtaqfVar.nsotu();
        }

        /// <summary>
        /// Same as xwzhk, except that the primitive is created with TriangleStrip topology. Each
        /// point after the first two therefore adds a triangle with the two before it.
        /// </summary>
        public override void xwzhm(ref gtanv primitive, ElvaRo.RenderingDefinitions.PointFloat[] points, int color)
        {
            if (points == null || points.Length < 1)
                return;
            gtaqf gtaqfVar = primitive as gtaqf;
            if (gtaqfVar == null)
            {
                gtaqfVar = new gtaqf(this);
                gtaqfVar.apflr = SharpDX.Direct3D.PrimitiveTopology.TriangleStrip;
                gtaqfVar.apflp = 12;
                gtaqfVar.apfmj = gtaqf.okowx.yffdo;
                primitive = gtaqfVar;
            }

            int count = points.Length;
            ceihz(gtaqfVar, count, out _);
            if (count < 100000)
            {
                for (int i = 0; i < count; i++)
                {
                    gtaqfVar.apfmm[i].dvaep = points[i].X;
                    gtaqfVar.apfmm[i].dvaeq = points[i].Y;
                    gtaqfVar.apfmm[i].dvaer = color;
                }
            }
            else
            {
                Parallel.For(0, count, gtami.bsasj, delegate (int i) {
                    gtaqfVar.apfmm[i].dvaep = points[i].X;
                    gtaqfVar.apfmm[i].dvaeq = points[i].Y;
                    gtaqfVar.apfmm[i].dvaer = color;
                });
            }
            gtaqfVar.apfmg = count;
            gtaqfVar.apflo = count;
            gtaqfVar.nsotu();
        }
        /// <summary>
        /// 3D variant of the strip builder. It writes X, Y, Z and colour into the apfmo array
        /// instead of the 2D apfmm array, and uses apfmj kind yffdq.
        /// </summary>
        public override void xwzhm(ref gtanv primitive, ElvaRo.RenderingDefinitions.PointFloat3D[] points, int color)
        {
            if (points == null || points.Length < 1)
                return;
            gtaqf gtaqfVar = primitive as gtaqf;
            if (gtaqfVar == null)
            {
                gtaqfVar = new gtaqf(this);
                gtaqfVar.apflr = SharpDX.Direct3D.PrimitiveTopology.TriangleStrip;
                gtaqfVar.apflp = 12;
                gtaqfVar.apfmj = gtaqf.okowx.yffdq;
                primitive = gtaqfVar;
            }

            int count = points.Length;
            // The 3D array is replaced only when its length differs from the point count. A
            // same-size array is reused and fully overwritten.
            if(gtaqfVar.apfmo == null || gtaqfVar.apfmo.Length != count)
                gtaqfVar.apfmo = new gtant[count];

            if (count < 100000)
            {
                for (int i = 0; i < count; i++)
                {
                    gtaqfVar.apfmo[i].ebhwd.X = points[i].X;
                    gtaqfVar.apfmo[i].ebhwd.Y = points[i].Y;
                    gtaqfVar.apfmo[i].ebhwd.Z = points[i].Z;
                    gtaqfVar.apfmo[i].ebhwe = color;
                }
            }
            else
            {
                Parallel.For(0, count, gtami.bsasj, delegate (int i) {
                    gtaqfVar.apfmo[i].ebhwd.X = points[i].X;
                    gtaqfVar.apfmo[i].ebhwd.Y = points[i].Y;
                    gtaqfVar.apfmo[i].ebhwd.Z = points[i].Z;
                    gtaqfVar.apfmo[i].ebhwe = color;
                });
            }

            // Only apflo is updated here. The 2D counter apfmg is left as it was.
            gtaqfVar.apflo = count;
            gtaqfVar.nsotu();
        }

        /// <summary>
        /// Builds a new triangle-list primitive from one or two arrays of points with normals.
        /// firstPoints occupy the start of apfmp and secondPoints follow them. secondPoints may be
        /// null, and then only firstPoints are used.
        /// </summary>
        public override gtanv xwzhn(ElvaRo.RenderingDefinitions.PointFloat3DNormal[] firstPoints, ElvaRo.RenderingDefinitions.PointFloat3DNormal[] secondPoints)
        {
            // hnqeg is run on firstPoints before they are converted. secondPoints do not go
            // through it.
            hnqeg(firstPoints, true, true);
            gtaqf gtaqfVar = new gtaqf(this);
            gtaqfVar.apflr = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
            int firstCount = firstPoints.Length;
            int secondCount = 0;
            if (secondPoints != null)
                secondCount = secondPoints.Length;

            // Example: 30 first points and 12 second points give 42 entries, with the second set
            // at indexes 30 to 41.
            gtaqfVar.apfmp = new gtamz[firstCount + secondCount];
            Parallel.For(0, firstCount, gtami.bsasj, delegate (int i) {
                gtaqfVar.apfmp[i] = gtamz.seokz(firstPoints[i]);
            });
            int offset = firstCount;
            // With secondCount zero, Parallel.For runs no iterations.
            Parallel.For(0, secondCount, gtami.bsasj, delegate (int i) {
                gtaqfVar.apfmp[offset + i] = gtamz.seokz(secondPoints[i]);
            });
            gtaqfVar.apflo = firstCount + secondCount;
            gtaqfVar.apflp = 28;
            gtaqfVar.apfmj = gtaqf.okowx.yffdr;
            return gtaqfVar;
        }

        /// <summary>
        /// Moves every vertex of a 2D primitive by offsetX and offsetY. Other gtanv types are
        /// ignored.
        /// </summary>
        public override void xwzhr(gtanv primitive, float offsetX, float offsetY)
        {
            gtaqf gtaqfVar = primitive as gtaqf;
            if (gtaqfVar == null)
                return;
            // nsotu is called before the coordinates change.
            gtaqfVar.nsotu();

            // The apfmk array takes precedence. When present, all its entries are shifted and
            // apfmm is not touched.
            if (gtaqfVar.apfmk != null)
            {
                int count = gtaqfVar.apfmk.Length;
                gtank[] vertices = gtaqfVar.apfmk;
                for (int i = 0; i < count; i++)
                {
                    vertices[i].iyhni += offsetX;
                    vertices[i].iyhnj += offsetY;
                }
                return;
            }
            if (gtaqfVar.apfmm != null)
            {
                // For apfmm only the first apfmg entries are shifted, because the array can be
                // longer than the used count when it is pooled or grown.
                int count = gtaqfVar.apfmg;
                gtanh[] vertices = gtaqfVar.apfmm;
                for (int i = 0; i < count; i++)
                {
                    vertices[i].dvaep += offsetX;
                    vertices[i].dvaeq += offsetY;
                }
                return;
            }
            // Reached when the primitive has neither vertex array.
            throw new Exception(gtbbp.ljpln(59265));
        }

        /// <summary>
        /// Resets the view to a default state: it calls xwzim, clears the fcvwk, fcvwj and fcwih
        /// flags, sets fcwht to the identity matrix and fcwil to zero, and then calls ceich.
        /// </summary>
        public override void xwzhs(bool value)
        {
            xwzim(gtaqz.kexvw, gtarb.dlhno);
            fcvwk = false;
            fcvwj = false;
            fcwht = SharpDX.Matrix.Identity;
            fcwih = false;
            fcwil = 0;
            ceich();
        }

        /// <summary>
        /// Records a new back-buffer size without rebuilding the swap chain. fcvzd becomes true
        /// only when the width or the height differs from the stored size.
        /// </summary>
        public override void xwzht(int width, int height)
        {
            fcvzd = (m_iBackBufferW != width || !(m_iBackBufferH == height));
            m_iBackBufferW = width;
            m_iBackBufferH = height;
            if (m_bIsWPFControl)
            {
                // For a WPF host this turns on m_bUseSaveSurface; xwzdv turns it off again.
                m_bUseSaveSurface = true;
            }
            // Only on an actual size change are the render target view, depth-stencil view and
            // depth texture passed to hnqcv, so repeated calls with the same size keep them.
            if (fcvzd)
            {
                hnqcv<RenderTargetView>(ref fcway);
                hnqcv<DepthStencilView>(ref fcwhi);
                hnqcv<Texture2D>(ref fcwhh);
            }
        }

        /// <summary>
        /// Same size bookkeeping as xwzht. For a WPF host it also switches the handle kept in fcwbd
        /// into fcwbc and looks up fcwbb from it.
        /// </summary>
        public override void xwzdv(int width, int height)
        {
            fcvzd = (m_iBackBufferW != width || !(m_iBackBufferH == height));
            m_iBackBufferW = width;
            m_iBackBufferH = height;
            if (m_bIsWPFControl)
            {
                m_bUseSaveSurface = false;
                // fcwbe is handed to fcvvv.dujuz by ref and fcwcc to hnqcv before the handle swap.
                fcvvv.dujuz(ref fcwbe);
                hnqcv<Texture2D>(ref fcwcc);
                fcwbc = fcwbd;
                fcwbb = (gtaqr)fcvvv.dujux(fcwbc);
                // -1 marks fcwbd as empty. xwzhx tests fcwbc and fcwbe against zero in the same
                // way.
                fcwbd = -1;
            }
            if (fcvzd)
            {
                hnqcv<RenderTargetView>(ref fcway);
                hnqcv<DepthStencilView>(ref fcwhi);
                hnqcv<Texture2D>(ref fcwhh);
            }
        }

        /// <summary>
        /// Draws a grid of nodes indexed as grid[column][row], either as lines between neighbours
        /// or as points. Modes arpsz, arpta and arptb give lines; arptc, arptd and arpte give
        /// points. Other modes return null. For lines, row-wise segments come first and column-wise
        /// segments follow. Example with 3 columns and 2 rows: 2*2 + 3*1 = 7 segments, so 14
        /// endpoints.
        /// </summary>
        public override gtanv xwzhu(gtati[][] grid, int columns, int rows, gtarn mode, ElvaRo.RenderingDefinitions.ColorRD color, float lineWidth, gtarz pattern, int patternFactor, gtasa lineOptions)
        {
            // Node colours dkplu are used only for arptb and arpte. Every other mode uses the
            // single colour argument.
            bool useNodeColors = mode == gtarn.arptb || mode == gtarn.arpte;
            gtanv result = null;
            int colorValue = color.ivhfw();
            if (mode == gtarn.arpsz || mode == gtarn.arpta || mode == gtarn.arptb)
            {
                // Widths above 1 or any pattern other than wsovu go through the styled line
                // builder xwzge with one colour. This check happens before the arpta and arptb
                // cases, so it applies to them too.
                if (lineWidth > 1f || pattern != gtarz.wsovu)
                {
                    ElvaRo.RenderingDefinitions.PointFloat[] linePoints = new ElvaRo.RenderingDefinitions.PointFloat[(rows * (columns - 1) + columns * (rows - 1)) * 2];
                    int index = 0;
                    for (int row = 0; row < rows; row++)
                    {
                        // Horizontal neighbours: each row yields columns - 1 segments from column
                        // col-1 to column col.
                        for (int col = 1; col < columns; col++)
                        {
                            linePoints[index].X = grid[col - 1][row].dkplr;
                            linePoints[index].Y = grid[col - 1][row].dkpls;
                            linePoints[index + 1].X = grid[col][row].dkplr;
                            linePoints[index + 1].Y = grid[col][row].dkpls;
                            index += 2;
                        }
                    }
                    for (int col = 0; col < columns; col++)
                    {
                        // Vertical neighbours: each column yields rows - 1 segments from row row-1
                        // to row row.
                        for (int row = 1; row < rows; row++)
                        {
                            linePoints[index].X = grid[col][row - 1].dkplr;
                            linePoints[index].Y = grid[col][row - 1].dkpls;
                            linePoints[index + 1].X = grid[col][row].dkplr;
                            linePoints[index + 1].Y = grid[col][row].dkpls;
                            index += 2;
                        }
                    }
                    result = xwzge(linePoints, true, lineWidth, pattern, patternFactor, lineOptions, colorValue, gtasd.nkutr, false, false, true);
                }
                else if (mode == gtarn.arpta)
                {
                    // Plain thin lines for arpta. Vertices go straight into a LineList gtank
                    // array, and each node's dkplt is stored in iyhnl.Y. No per-vertex colour is
                    // set here.
                    gtaqf gtaqfVar = new gtaqf(this);
                    gtaqfVar.apflr = SharpDX.Direct3D.PrimitiveTopology.LineList;
                    gtank[] vertices = new gtank[(rows * (columns - 1) + columns * (rows - 1)) * 2];
                    int index = 0;
                    for (int row = 0; row < rows; row++)
                    {
                        for (int col = 1; col < columns; col++)
                        {
                            vertices[index].iyhni = grid[col - 1][row].dkplr;
                            vertices[index].iyhnj = grid[col - 1][row].dkpls;
                            vertices[index].iyhnl.Y = grid[col - 1][row].dkplt;
                            vertices[index + 1].iyhni = grid[col][row].dkplr;
                            vertices[index + 1].iyhnj = grid[col][row].dkpls;
                            vertices[index + 1].iyhnl.Y = grid[col][row].dkplt;
                            index += 2;
                        }
                    }
                    for (int col = 0; col < columns; col++)
                    {
                        for (int row = 1; row < rows; row++)
                        {
                            vertices[index].iyhni = grid[col][row - 1].dkplr;
                            vertices[index].iyhnj = grid[col][row - 1].dkpls;
                            vertices[index].iyhnl.Y = grid[col][row - 1].dkplt;
                            vertices[index + 1].iyhni = grid[col][row].dkplr;
                            vertices[index + 1].iyhnj = grid[col][row].dkpls;
                            vertices[index + 1].iyhnl.Y = grid[col][row].dkplt;
                            index += 2;
                        }
                    }
                    gtaqfVar.apfmk = vertices;
                    gtaqfVar.apflo = vertices.Length;
                    gtaqfVar.apflp = 24;
                    gtaqfVar.apfmj = gtaqf.okowx.yffdm;
                    result = gtaqfVar;
                }
                else
                {
                    // Thin lines for arpsz or arptb. The same segments as above are built,
                    // together with a parallel array of per-endpoint colours passed to the ref
                    // overload of xwzge.
                    int segmentCount = rows * (columns - 1) + columns * (rows - 1);
                    ElvaRo.RenderingDefinitions.PointFloat[] linePoints = new ElvaRo.RenderingDefinitions.PointFloat[segmentCount * 2];
                    int[] pointColors = new int[segmentCount * 2];
                    int index = 0;
                    for (int row = 0; row < rows; row++)
                    {
                        for (int col = 1; col < columns; col++)
                        {
                            linePoints[index].X = grid[col - 1][row].dkplr;
                            linePoints[index].Y = grid[col - 1][row].dkpls;
                            if (useNodeColors)
                            {
                                pointColors[index] = grid[col - 1][row].dkplu;
                            }
                            else
                            {
                                pointColors[index] = colorValue;
                            }
                            linePoints[index + 1].X = grid[col][row].dkplr;
                            linePoints[index + 1].Y = grid[col][row].dkpls;
                            if (useNodeColors)
                            {
                                pointColors[index + 1] = grid[col][row].dkplu;
                            }
                            else
                            {
                                pointColors[index + 1] = colorValue;
                            }
                            index += 2;
                        }
                    }
                    for (int col = 0; col < columns; col++)
                    {
                        for (int row = 1; row < rows; row++)
                        {
                            linePoints[index].X = grid[col][row - 1].dkplr;
                            linePoints[index].Y = grid[col][row - 1].dkpls;
                            if (useNodeColors)
                            {
                                pointColors[index] = grid[col][row - 1].dkplu;
                            }
                            else
                            {
                                pointColors[index] = colorValue;
                            }
                            linePoints[index + 1].X = grid[col][row].dkplr;
                            linePoints[index + 1].Y = grid[col][row].dkpls;
                            if (useNodeColors)
                            {
                                pointColors[index + 1] = grid[col][row].dkplu;
                            }
                            else
                            {
                                pointColors[index + 1] = colorValue;
                            }
                            index += 2;
                        }
                    }
                    // Width 1 and pattern wsovu are passed explicitly, because this branch is
                    // reached only when lineWidth is at most 1 and the pattern is wsovu.
                    xwzge(ref result, linePoints, true, 1f, gtarz.wsovu, 1, gtasa.bvras, colorValue, gtasd.nkutr, true, false, pointColors, true);
                }
            }
            if (mode == gtarn.arptc || mode == gtarn.arptd || mode == gtarn.arpte)
            {
                // arptd returns at once with a PointList that carries dkplt in iyhnl.Y, the same
                // layout as the arpta lines.
                if (mode == gtarn.arptd)
                {
                    gtaqf gtaqfVar2 = new gtaqf(this);
                    gtaqfVar2.apflr = SharpDX.Direct3D.PrimitiveTopology.PointList;
                    gtank[] vertices = new gtank[rows * columns];
                    int index = 0;
                    for (int row = 0; row < rows; row++)
                    {
                        for (int col = 0; col < columns; col++)
                        {
                            vertices[index].iyhni = grid[col][row].dkplr;
                            vertices[index].iyhnj = grid[col][row].dkpls;
                            vertices[index].iyhnl.Y = grid[col][row].dkplt;
                            index++;
                        }
                    }
                    gtaqfVar2.apfmk = vertices;
                    gtaqfVar2.apflo = vertices.Length;
                    gtaqfVar2.apflp = 24;
                    gtaqfVar2.apfmj = gtaqf.okowx.yffdm;
                    result = gtaqfVar2;
                    return result;
                }
                // arptc and arpte: one coloured point per node, in row-major order, so node (col,
                // row) lands at index row * columns + col.
                int pointColor = colorValue;
                gtaqf gtaqfVar3 = new gtaqf(this);
                gtaqfVar3.apflr = SharpDX.Direct3D.PrimitiveTopology.PointList;
                gtank[] points = new gtank[rows * columns];
                int pointIndex = 0;
                for (int row = 0; row < rows; row++)
                {
                    for (int col = 0; col < columns; col++)
                    {
                        points[pointIndex].iyhni = grid[col][row].dkplr;
                        points[pointIndex].iyhnj = grid[col][row].dkpls;
                        if (useNodeColors)
                        {
                            points[pointIndex].iyhnk = grid[col][row].dkplu;
                        }
                        else
                        {
                            points[pointIndex].iyhnk = pointColor;
                        }
                        pointIndex++;
                    }
                }
                gtaqfVar3.apfmk = points;
                gtaqfVar3.apflo = points.Length;
                gtaqfVar3.apflp = 24;
                gtaqfVar3.apfmj = gtaqf.okowx.yffdm;
                // Only this coloured-point primitive is passed to ceieh, with false.
                ceieh(gtaqfVar3, false);
                result = gtaqfVar3;
            }
            return result;
        }
        /// <summary>
        /// Accepts the call and does nothing.
        /// </summary>
        public override void xwzhv(int first, int second, bool value)
        {
        }
        /// <summary>
        /// Passes straight through to hnqdj with the same arguments.
        /// </summary>
        public override ElvaRo.RenderingDefinitions.PointFloat[] xwzhw(ElvaRo.RenderingDefinitions.PointFloat[] points, bool option = false)
        {
            return hnqdj(points, option);
        }


        /// <summary>
        /// Rebuilds size-dependent device resources for a new back-buffer size. It returns false
        /// when there is no device or the device has been removed, and throws gtaof if the removal
        /// shows up after the swap chain is resized. The flush and all resource hand-offs happen
        /// before ResizeBuffers, because DXGI does not resize while references to the swap chain's
        /// buffers are outstanding.
        /// </summary>
        public override bool xwzhx(int width, int height, bool value)
        {
            if (fcwbx == null)
                return false;
            if (fcwbx.DeviceRemovedReason.Failure)
            {
                return false;
            }
            // fcvzd stays true while the rebuild runs and is cleared only after ceidq succeeds.
            fcvzd = true;
            fcwax.Flush();
            m_iBackBufferW = width;
            m_iBackBufferH = height;

            ceibz();

            hnqcv<SharpDX.Direct3D9.Surface>(ref fcwch);
            hnqcv<Texture2D>(ref fcwcf);
            hnqcv<Texture2D>(ref fcwcg);
            ceiik();
            hnqcv<Texture2D>(ref fcwcd);

            hnqcv<Texture2D>(ref fcwcc);
            hnqcv<RenderTargetView>(ref fcway);
            hnqcv<DepthStencilView>(ref fcwhi);
            hnqcv<Texture2D>(ref fcwhh);

            // Handles at -1 are skipped. Only valid handles go to dujuz.
            if (fcwbc >= 0)
                fcvvv.dujuz(ref fcwbc);
            if (0 <= fcwbe)
                fcvvv.dujuz(ref fcwbe);

            if(fcwbb != null)
            {
                // If fcwbb's handle still resolves and qegby is not set, the leftover resource is
                // reported as a recoverable resource-handling error before its handle is freed.
                if(fcvvv.dujux(fcwbb.krved)!=null && (!fcwbb.qegby))
                {
                    this.hnqcr(ElvaRo.WinForms.Charting.MessageSeverity.RecoverableError, ElvaRo.WinForms.Charting.EngineMessageType.ResourceHandlingError, gtbbp.ljpln(59132), gtbbp.ljpln(59627), this, fcwbb, DateTime.Now);
                    fcvvv.dujuz(ref fcwbb.krved);
                }
                hnqcv<gtaqr>(ref fcwbb);
            }
            // The handle is cleared even when it was already negative, so later code sees it as
            // unset.
            fcwbc = -1;

            if (fcwcb != null)
            {
                // fcwcb goes through hnqcv only when it is not disposed and gtaql.dhdbi reports a
                // positive value. Otherwise the reference is just dropped.
                if (!(fcwcb).IsDisposed && 0 < gtaql.dhdbi(fcwcb))
                {
                    hnqcv<Texture2D>(ref fcwcb);
                }
                else
                {
                    fcwcb = null;
                }
            }

            // Headless rendering has no swap chain to resize. Buffer count 0 and Format.Unknown
            // tell DXGI to keep the existing buffer count and format.
            if (!m_bHeadless)
            {
                fcwbf.ResizeBuffers(0, m_iBackBufferW, m_iBackBufferH
                    , SharpDX.DXGI.Format.Unknown, SwapChainFlags.AllowModeSwitch);
            }
            // ceieb is computed for the new width and height, and the result is passed to ceidq.
            ceidq(ceieb(m_iBackBufferW, m_iBackBufferH));
            fcvzd = false;
            if (fcwbx.DeviceRemovedReason.Failure)
            {
                throw new gtaof(gtbbp.ljpln(60324), fcwbx.DeviceRemovedReason.Code, null);
            }

            // check that the depth buffer exists and matches the back buffer size
            if ((fcwhh == null) || (m_iBackBufferW != fcwhh.Description.Width) || (m_iBackBufferH != fcwhh.Description.Height))
                ceifj();
            // ceifj can also lose the device, so the removal state is checked once more before
            // reporting success.
            if (fcwbx.DeviceRemovedReason.Failure)
                return false;
            return true;
        }


        // Reusable anti aliasing texture as rendering target 
        public override bool xwzhy()
        {
            // Returns the stored support flag without checking the device.
            return m_bReusingAATextureAsRenderTargetSupported;
        }

        /// <summary>
        /// Accepts the call and does nothing.
        /// </summary>
        public override void xwzia(bool value)
        {
            
        }

        /// <summary>
        /// Applies a new anti-alias factor by rebuilding settings through xwzem. An unchanged
        /// factor returns at once without any rebuild.
        /// </summary>
        public override void xwzhz(ref uint antiAliasFactor)
        {
            if (m_uiAntiAliasFactor == antiAliasFactor)
                return;
            m_uiAntiAliasFactor = antiAliasFactor;
            xwzem(fcwcq, ceidj());
            // The field is written back to the ref argument, so the caller gets the value the
            // field holds after xwzem rather than only the value it passed in.
            antiAliasFactor = m_uiAntiAliasFactor;
            return;
        }
        /// <summary>
        /// Packs the current anti-alias, DPI, font-quality, headless, VSync and WPF settings into a
        /// new gtasu. ijweq is chosen from fcwcn.
        /// </summary>
        gtasu ceidj()
        {
            return new gtasu
            {
                ijwen = m_uiAntiAliasFactor,
                ijwex = fcwlc,
                ijwer = m_bDesignMode,
                ijweq = (fcwcn ? gtarg.ijwtb : gtarg.ijwtc),
                ijweu = m_bDpiAware,
                ijwev = m_fontsQuality,
                ijwep = fcvvq,
                ijwew = fcwco,
                ijwey = m_bInHeadlessMode,
                ijwet = m_sizeDpiFactor,
                ijweo = m_bVSync,
                ijwes = m_bIsWPFControl,
            };
        }

        /// <summary>
        /// Stores a clip plane at index. An index outside fcwbw is ignored without any error.
        /// </summary>
        public override void xwzib(int index, SharpDX.Mathematics.Interop.RawVector4 value)
        {
            if (0 <= index && index < this.fcwbw.Length)
            {
                this.fcwbw[index] = value;
            }
        }


        /// <summary>
        /// Narrows an axis-aligned box so that it lies inside the half-space X*x + Y*y + Z*z + W
        /// &gt;= 0, checking one axis at a time. A negative coefficient lowers the upper bound and
        /// a positive one raises the lower bound; a zero coefficient leaves that axis alone.
        /// Example: plane (-1, 0, 0, 5) gives upper.X = min(upper.X, 5), and plane (2, 0, 0, 4)
        /// gives lower.X = max(lower.X, -2).
        /// </summary>
        private static void ceidk(SharpDX.Mathematics.Interop.RawVector4 plane, ref SharpDX.Vector4 lower, ref SharpDX.Vector4 upper)
        {
            if (plane.X < 0f) {
                upper.X = Math.Min(upper.X, plane.W / -plane.X);
            } else if (0f < plane.X) {
                lower.X = Math.Max(lower.X, -plane.W / plane.X);
            }
            if (plane.Y < 0f) {
                upper.Y = Math.Min(upper.Y, plane.W / -plane.Y);
            } else if (0f < plane.Y) {
                lower.Y = Math.Max(lower.Y, -plane.W / plane.Y);
            }
            if (plane.Z < 0f) {
                upper.Z = Math.Min(upper.Z, plane.W / -plane.Z);
                // The early return is equivalent to the else branch below. With a negative Z, the
                // positive-Z test could not succeed anyway.
                return;
            }
            if (0f < plane.Z) {
                lower.Z = Math.Max(lower.Z, -plane.W / plane.Z);
            }
        }


        /// <summary>
        /// Sets the scissor rectangle. An empty rectangle turns scissoring off. A rectangle equal
        /// to the current one returns at once.
        /// </summary>
        public override void xwzic(ElvaRo.RenderingDefinitions.RectangleRD rectangle)
        {
            if (fcwjh == rectangle)
                return;
            fcwjh = rectangle;
            bool needsRenew = true;
            // The rasterizer description fcwbn is changed, and fcwcx set, only when the enabled
            // state actually flips. Moving a non-empty rectangle keeps the flag untouched.
            if (fcwbn.IsScissorEnabled == !rectangle.IsEmpty)
                needsRenew = false;
            if (needsRenew)
            {
                fcwbn.IsScissorEnabled = !rectangle.IsEmpty;
                fcwcx = true;
            }
            // Coordinates are cast to int, which truncates toward zero, so a left edge of 10.7
            // becomes 10.
            fcwax.Rasterizer.SetScissorRectangle((int)rectangle.Left, (int)rectangle.Top, (int)rectangle.Right, (int)rectangle.Bottom);
        }

        public override void xwzid(object texture)
        {
            // The cast throws InvalidCastException for anything other than a Texture2D. A null
            // value is accepted and clears fcwhh.
            fcwhh = (Texture2D)texture;
        }

        public override void xwzie(gtarc quality)
        {
            // The new quality is stored before ceije runs, so ceije sees it.
            m_fontsQuality = quality;
            ceije();
        }

        public override void xwzif(bool value)
        {
            fcvvq = value;
        }
    }
}
