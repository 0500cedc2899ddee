/*
 * Builds Direct3D 11 geometry and sets engine state through SharpDX. It turns point arrays,
 * normals and a 2D grid of nodes into jjklc geometries. Each builder fills one typed vertex array
 * and records its topology, vertex count (mtrao), byte stride (mtraq) and a jjklc.qmcfl tag for
 * the array it filled. The resize methods release textures through mttqz and record the new back
 * buffer size; mudvv also rebuilds the swap chain and dependent buffers, and it needs a live
 * device. Lights are split into directional and point arrays, and those arrays are written to
 * constant buffer slots 7 and 8 of both the vertex and pixel shaders.
 */
using System;
using System.Linq;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.ChartingMVVM
{
    internal partial class jjklj : RenderingEngineBase, jjknq
    {
        #region Drawing functions
        /// <summary>
        /// Fills a triangle-strip geometry with one vertex per point, all with the same color. The
        /// ref argument is replaced only when it is not already a jjklc. A geometry passed in is
        /// reused, and its vertex array is reallocated only when the point count changes, so a
        /// same-size update overwrites the existing array in place.
        /// </summary>
        public override void mudxt(ref jjksk geometry, PointFloat3D[] points, int color)
        {
            // With null or empty points the method returns before touching geometry, so a null
            // geometry stays null for the caller.
            if (points == null || points.Length < 1) { return; }

            jjklc vertexGeometry = geometry as jjklc;
            if (vertexGeometry == null)
            {
                vertexGeometry = new jjklc(this);
                vertexGeometry.mtran = SharpDX.Direct3D.PrimitiveTopology.TriangleStrip;
                // Stride of 16 matches the jjksi vertex; it is set only when the geometry is created
                // here, so a reused geometry keeps whatever stride and layout it already had.
                vertexGeometry.mtraq = 16;
                // The tag marks mtqzx as the vertex array this geometry uses.
                vertexGeometry.mtqzr = jjklc.qmcfl.mtqzx;
                geometry = vertexGeometry;
            }
            int iVertexCount = points.Length;
            // Example: two calls with 500 points each share one array; a later call with 501
            // points allocates a new one.
            if (vertexGeometry.mtqzx == null || vertexGeometry.mtqzx.Length != iVertexCount)
            {
                vertexGeometry.mtqzx = new jjksi[iVertexCount];
            }
            // Below 100000 points a plain loop is used. From 100000 up, Parallel.For runs with the
            // options in jjkim.mtpwk. Each iteration writes only its own index, so iterations
            // share no element.
            if (iVertexCount < 100000)
            {
                for (int iPointIndex = 0; iPointIndex < iVertexCount; iPointIndex++)
                {
                    vertexGeometry.mtqzx[iPointIndex].mtpzl.X = points[iPointIndex].X;
                    vertexGeometry.mtqzx[iPointIndex].mtpzl.Y = points[iPointIndex].Y;
                    vertexGeometry.mtqzx[iPointIndex].mtpzl.Z = points[iPointIndex].Z;
                    vertexGeometry.mtqzx[iPointIndex].mtpzj = color;
                }
            }
            else
            {
                System.Threading.Tasks.Parallel.For(0, iVertexCount, jjkim.mtpwk, (int iPointIndex) =>
                {
                    vertexGeometry.mtqzx[iPointIndex].mtpzl.X = points[iPointIndex].X;
                    vertexGeometry.mtqzx[iPointIndex].mtpzl.Y = points[iPointIndex].Y;
                    vertexGeometry.mtqzx[iPointIndex].mtpzl.Z = points[iPointIndex].Z;
                    vertexGeometry.mtqzx[iPointIndex].mtpzj = color;
                });
            }
            // The vertex count is set only after every element has been written, and muect is
            // called after that.
            vertexGeometry.mtrao = iVertexCount;
            vertexGeometry.muect();
        }
        /// <summary>
        /// Builds a new triangle-list geometry of jjkjc vertices, with the normals first and the
        /// additional normals after them. normals must not be null because its Length is read; a
        /// null additionalNormals adds nothing. Example: 6 normals and 3 additional normals give 9
        /// vertices, and additionalNormals[0] lands in slot 6.
        /// </summary>
        public override jjksk mudwy(PointFloat3DNormal[] normals, PointFloat3DNormal[] additionalNormals)
        {
            // mttvs is given the normals array before any of it is copied into the geometry.
            mttvs(normals, true, true);
            jjklc normalGeometry = new jjklc(this);
            normalGeometry.mtran = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
            int iNormalsLen = normals.Length;
            int iAdditionalNormalsLen = 0;
            if (additionalNormals != null)
            {
                iAdditionalNormalsLen = additionalNormals.Length;
            }
            // One array holds both inputs, so the second loop writes at an offset equal to the
            // first array's length.
            normalGeometry.mtqzy = new jjkjc[iNormalsLen + iAdditionalNormalsLen];
            System.Threading.Tasks.Parallel.For(0, iNormalsLen, jjkim.mtpwk, (int iPointIndex) =>
            {
                normalGeometry.mtqzy[iPointIndex].mtpzo = normals[iPointIndex].X;
                normalGeometry.mtqzy[iPointIndex].mtpzp = normals[iPointIndex].Y;
                normalGeometry.mtqzy[iPointIndex].mtpzs.X = normals[iPointIndex].NX;
                normalGeometry.mtqzy[iPointIndex].mtpzs.Y = normals[iPointIndex].NY;
                normalGeometry.mtqzy[iPointIndex].mtpzs.Z = normals[iPointIndex].NZ;
                normalGeometry.mtqzy[iPointIndex].mtpzj = normals[iPointIndex].ColorIndex;
            });
            // The offset is copied into a local so the lambda captures a fixed value.
            int iNormalsCount = iNormalsLen;
            // When additionalNormals is null the range is 0..0, so the lambda never runs and never
            // dereferences it.
            System.Threading.Tasks.Parallel.For(0, iAdditionalNormalsLen, jjkim.mtpwk, (int iPointIndex) =>
            {
                normalGeometry.mtqzy[iNormalsCount + iPointIndex].mtpzo = additionalNormals[iPointIndex].X;
                normalGeometry.mtqzy[iNormalsCount + iPointIndex].mtpzp = additionalNormals[iPointIndex].Y;
                normalGeometry.mtqzy[iNormalsCount + iPointIndex].mtpzs.X = additionalNormals[iPointIndex].NX;
                normalGeometry.mtqzy[iNormalsCount + iPointIndex].mtpzs.Y = additionalNormals[iPointIndex].NY;
                normalGeometry.mtqzy[iNormalsCount + iPointIndex].mtpzs.Z = additionalNormals[iPointIndex].NZ;
                normalGeometry.mtqzy[iNormalsCount + iPointIndex].mtpzj = additionalNormals[iPointIndex].ColorIndex;
            });
            normalGeometry.mtrao = iNormalsLen + iAdditionalNormalsLen;
            // Stride 28 and the mtqzy tag are set after filling. The returned geometry is never
            // reused by this method.
            normalGeometry.mtraq = 28;
            normalGeometry.mtqzr = jjklc.qmcfl.mtqzy;
            return normalGeometry;
        }
        /// <summary>
        /// Moves the X/Y positions of an existing geometry by the given offsets. The shifted values
        /// go into a new array that replaces the old one, so anything still holding the old array
        /// keeps the unshifted values. A geometry that is not a jjklc is ignored, and muect runs
        /// before the copy.
        /// </summary>
        public override void mtvpe(jjksk geometry, float offsetX, float offsetY)
        {
            jjklc vertexGeometry = geometry as jjklc;
            if (vertexGeometry == null) { return; }
            vertexGeometry.muect();

            // mtqzt is checked first, so a geometry that has both arrays shifts only mtqzt.
            if (vertexGeometry.mtqzt != null)
            {
                int NLen = vertexGeometry.mtqzt.Length;
                jjkjh[] source = vertexGeometry.mtqzt;
                jjkjh[] clone = new jjkjh[NLen];
                for (int i = 0; i < NLen; i++)
                {
                    // The whole element is copied into the new array, then its position is shifted.
                    clone[i] = source[i];
                    clone[i].mtpzo = source[i].mtpzo + offsetX;
                    clone[i].mtpzp = source[i].mtpzp + offsetY;
                }
                vertexGeometry.mtqzt = clone;

            }
            else if (vertexGeometry.mtqzv != null)
            {
                int NLen = vertexGeometry.mtqzv.Length;
                jjkje[] source = vertexGeometry.mtqzv;
                jjkje[] clone = new jjkje[NLen];
                // Only mtpzo, mtpzp and mtpzj are set on each new jjkje element; any other field
                // of that struct keeps its default value in the clone.
                for (int i = 0; i < NLen; i++)
                {
                    clone[i].mtpzo = source[i].mtpzo + offsetX;
                    clone[i].mtpzp = source[i].mtpzp + offsetY;
                    // The mtpzj field is carried over here as well.
                    clone[i].mtpzj = source[i].mtpzj;
                }
                vertexGeometry.mtqzv = clone;
            }
            else
            {
                // Reached when the geometry has neither vertex array; the message text comes from
                // jjkxj.mudtt.
                throw new Exception(jjkxj.mudtt(36879));
            }

        }

        /// <summary>
        /// Resets render state on every call. It calls mtter with jjklw.mtsca and jjkly.mtsft,
        /// clears three flags, sets mtrjw to the identity matrix and mtrkl to 0, and then calls
        /// mtrpv.
        /// </summary>
        public override void mudvu(bool enabled)
        {
            mtter<jjkly>(jjklw.mtsca, jjkly.mtsft);
            mtqco = false;
            mtqcn = false;
            mtrjw = SharpDX.Matrix.Identity;
            mtrkj = false;
            mtrkl = 0;
            mtrpv();
        }
        /// <summary>
        /// Records the new back buffer size and sets mtqfj only when width or height changed.
        /// Example: 800x600 followed by 800x600 leaves mtqfj false and releases nothing. A WPF
        /// control turns on m_bUseSaveSurface.
        /// </summary>
        public override void mudzj(int width, int height)
        {
            mtqfj = (m_iBackBufferW != width || (m_iBackBufferH != height));
            m_iBackBufferW = width;
            m_iBackBufferH = height;
            if (m_bIsWPFControl)
            {
                m_bUseSaveSurface = true;
            }
            // A size change releases mtree, mtrjl and mtrjk so they can be created again at the
            // new size.
            if (mtqfj)
            {
                mttqz(ref mtree);
                mttqz(ref mtrjl);
                mttqz(ref mtrjk);
            }
        }
        /// <summary>
        /// Same size tracking as mudzj, but a WPF control turns m_bUseSaveSurface off and swaps its
        /// surface indices.
        /// </summary>
        public override void mudzk(int width, int height)
        {
            mtqfj = (m_iBackBufferW != width || (m_iBackBufferH != height));
            m_iBackBufferW = width;
            m_iBackBufferH = height;
            if (m_bIsWPFControl)
            {
                m_bUseSaveSurface = false;
                // mtrek is released in mttfk and mtrfi locally before the pending index in mtrej
                // becomes current.
                mttfk.mttqz(ref mtrek);
                mttqz(ref mtrfi);
                // The order matters. mtrei must hold the new index before mttfk.mttqx looks it up,
                // and mtrej is set to -1 only after its value has been copied.
                mtrei = mtrej;
                mtreh = (jjklo)mttfk.mttqx(mtrei);
                mtrej = -1;
            }
            if (mtqfj)
            {
                mttqz(ref mtree);
                mttqz(ref mtrjl);
                mttqz(ref mtrjk);
            }
        }
        /// <summary>
        /// Builds a geometry for a grid of jjkof nodes indexed grid[row][column]. Each segment
        /// joins two neighbouring nodes, so there are columns*(rows-1) vertical and
        /// rows*(columns-1) horizontal segments with two endpoints each. Example: rows=3 and
        /// columns=4 give 8+9=17 segments and 34 endpoints, while rows=1 and columns=1 give none. A
        /// style in neither the line group nor the point group returns null.
        /// </summary>
        public override jjksk mueas(jjkof[][] grid, int rows, int columns, jjkmk style, ColorRD color, float lineWidth, jjkmw linePattern, int patternFactor, jjkmx lineCaps)
        {
            // mtshz and mtsib take each node's own mtpzj as its color; the other styles use the
            // single color.
            bool bMultiColored = (style == jjkmk.mtshz || style == jjkmk.mtsib);
            jjksk jjkskResult = null;
            int iColor = color.mtssf();
            if (style == jjkmk.mtshx || style == jjkmk.mtshy || style == jjkmk.mtshz)
            {
                // A width above 1 or a pattern other than mtsiy sends every line style through
                // mudwd with one color, so in this branch mtshz does not use per-node colors.
                if (lineWidth > 1.0f || linePattern != jjkmw.mtsiy)
                {
                    PointFloat[] sides = new PointFloat[((columns) * (rows - 1) + (rows) * (columns - 1)) * 2];
                    int iSideIndex = 0;
                    // First pass: column by column, it links row r-1 to row r, which gives the
                    // vertical segments.
                    for (int iWhereIndex = 0; iWhereIndex < columns; iWhereIndex++)
                    {
                        for (int iModifiableColorIndex = 1; iModifiableColorIndex < rows; iModifiableColorIndex++)
                        {
                            sides[iSideIndex].X = grid[(iModifiableColorIndex - 1)][iWhereIndex].mtpzo;
                            sides[iSideIndex].Y = grid[(iModifiableColorIndex - 1)][iWhereIndex].mtpzp;
                            sides[iSideIndex + 1].X = grid[iModifiableColorIndex][iWhereIndex].mtpzo;
                            sides[iSideIndex + 1].Y = grid[iModifiableColorIndex][iWhereIndex].mtpzp;
                            iSideIndex += 2;
                        }
                    }
                    // Second pass: row by row, it links column c-1 to column c, which gives the
                    // horizontal segments. The pass order sets where each segment sits in the
                    // array.
                    for (int iModifiableColorIndex = 0; iModifiableColorIndex < rows; iModifiableColorIndex++)
                    {
                        for (int iWhereIndex = 1; iWhereIndex < columns; iWhereIndex++)
                        {
                            sides[iSideIndex].X = grid[iModifiableColorIndex][(iWhereIndex - 1)].mtpzo;
                            sides[iSideIndex].Y = grid[iModifiableColorIndex][(iWhereIndex - 1)].mtpzp;
                            sides[iSideIndex + 1].X = grid[iModifiableColorIndex][iWhereIndex].mtpzo;
                            sides[iSideIndex + 1].Y = grid[iModifiableColorIndex][iWhereIndex].mtpzp;
                            iSideIndex += 2;
                        }
                    }
                    jjkskResult = mudwd(sides, true, lineWidth, linePattern, patternFactor, lineCaps, iColor, jjkna.mtskj, false, false, true);
                }
                else if (style == jjkmk.mtshy)
                {
                    jjklc direct3dXLine = new jjklc(this);
                    direct3dXLine.mtran = SharpDX.Direct3D.PrimitiveTopology.LineList;
                    jjkjh[] lineVertices = new jjkjh[((columns) * (rows - 1) + (rows) * (columns - 1)) * 2];
                    int iVertexIndex = 0;
                    for (int iWhereIndex = 0; iWhereIndex < columns; iWhereIndex++)
                    {
                        for (int iModifiableColorIndex = 1; iModifiableColorIndex < rows; iModifiableColorIndex++)
                        {
                            lineVertices[iVertexIndex].mtpzo = grid[(iModifiableColorIndex - 1)][iWhereIndex].mtpzo;
                            lineVertices[iVertexIndex].mtpzp = grid[(iModifiableColorIndex - 1)][iWhereIndex].mtpzp;
                            lineVertices[iVertexIndex].mtpzs.Y = grid[(iModifiableColorIndex - 1)][iWhereIndex].mtpzn;
                            lineVertices[iVertexIndex + 1].mtpzo = grid[iModifiableColorIndex][iWhereIndex].mtpzo;
                            lineVertices[iVertexIndex + 1].mtpzp = grid[iModifiableColorIndex][iWhereIndex].mtpzp;
                            lineVertices[iVertexIndex + 1].mtpzs.Y = grid[iModifiableColorIndex][iWhereIndex].mtpzn;
                            iVertexIndex += 2;
                        }
                    }
                    for (int iModifiableColorIndex = 0; iModifiableColorIndex < rows; iModifiableColorIndex++)
                    {
                        for (int iWhereIndex = 1; iWhereIndex < columns; iWhereIndex++)
                        {
                            lineVertices[iVertexIndex].mtpzo = grid[iModifiableColorIndex][(iWhereIndex - 1)].mtpzo;
                            lineVertices[iVertexIndex].mtpzp = grid[iModifiableColorIndex][(iWhereIndex - 1)].mtpzp;
                            lineVertices[iVertexIndex].mtpzs.Y = grid[iModifiableColorIndex][(iWhereIndex - 1)].mtpzn;
                            lineVertices[iVertexIndex + 1].mtpzo = grid[iModifiableColorIndex][iWhereIndex].mtpzo;
                            lineVertices[iVertexIndex + 1].mtpzp = grid[iModifiableColorIndex][iWhereIndex].mtpzp;
                            lineVertices[iVertexIndex + 1].mtpzs.Y = grid[iModifiableColorIndex][iWhereIndex].mtpzn;
                            iVertexIndex += 2;
                        }
                    }
                    direct3dXLine.mtqzt = lineVertices;
                    direct3dXLine.mtrao = lineVertices.Length;
                    direct3dXLine.mtraq = 24;
                    direct3dXLine.mtqzr = jjklc.qmcfl.mtqzt;
                    jjkskResult = direct3dXLine;
                }
                else
                {
                    // Thin solid mtshx or mtshz lines pass one color per endpoint to the mudwd
                    // overload with jjknk.mtsld, and the result comes back through the ref
                    // argument. For mtshx every entry of colors is iColor.
                    int S = ((columns) * (rows - 1) + (rows) * (columns - 1));

                    PointFloat[] lines = new PointFloat[S * 2];
                    int[] colors = new int[S * 2];
                    int iStep = 0;
                    for (int iWhereIndex = 0; iWhereIndex < columns; iWhereIndex++)
                    {
                        for (int iModifiableColorIndex = 1; iModifiableColorIndex < rows; iModifiableColorIndex++)
                        {
                            lines[iStep].X = grid[(iModifiableColorIndex - 1)][iWhereIndex].mtpzo;
                            lines[iStep].Y = grid[(iModifiableColorIndex - 1)][iWhereIndex].mtpzp;
                            if (bMultiColored)
                            {
                                colors[iStep] = grid[(iModifiableColorIndex - 1)][iWhereIndex].mtpzj;
                            }
                            else
                            {
                                colors[iStep] = iColor;
                            }

                            lines[iStep + 1].X = grid[iModifiableColorIndex][iWhereIndex].mtpzo;
                            lines[iStep + 1].Y = grid[iModifiableColorIndex][iWhereIndex].mtpzp;
                            if (bMultiColored)
                            {
                                colors[iStep + 1] = grid[iModifiableColorIndex][iWhereIndex].mtpzj;
                            }
                            else
                            {
                                colors[iStep + 1] = iColor;
                            }
                            iStep += 2;
                        }
                    }
                    for (int iModifiableColorIndex = 0; iModifiableColorIndex < rows; iModifiableColorIndex++)
                    {
                        for (int iWhereIndex = 1; iWhereIndex < columns; iWhereIndex++)
                        {
                            lines[iStep].X = grid[iModifiableColorIndex][(iWhereIndex - 1)].mtpzo;
                            lines[iStep].Y = grid[iModifiableColorIndex][(iWhereIndex - 1)].mtpzp;
                            if (bMultiColored)
                            {
                                colors[iStep] = grid[iModifiableColorIndex][(iWhereIndex - 1)].mtpzj;
                            }
                            else
                            {
                                colors[iStep] = iColor;
                            }

                            lines[iStep + 1].X = grid[iModifiableColorIndex][iWhereIndex].mtpzo;
                            lines[iStep + 1].Y = grid[iModifiableColorIndex][iWhereIndex].mtpzp;
                            if (bMultiColored)
                            {
                                colors[iStep + 1] = grid[iModifiableColorIndex][iWhereIndex].mtpzj;
                            }
                            else
                            {
                                colors[iStep + 1] = iColor;
                            }

                            iStep += 2;
                        }
                    }
                    mudwd(jjknk.mtsld, ref jjkskResult, lines, true, 1.0f, jjkmw.mtsiy, 1, jjkmx.mtrbe, iColor, jjkna.mtskj, true, false, colors, true);
                }
            }
            // This check is separate from the line check, so a point style skips the line branch
            // and a line style skips this one.
            if (style == jjkmk.mtqbx || style == jjkmk.mtsia || style == jjkmk.mtsib)
            {
                // mtsia builds a PointList like mtshy: mtpzn goes into mtpzs.Y, no color is
                // written and mtqib is not called.
                if (style == jjkmk.mtsia)
                {
                    jjklc direct3dXLine = new jjklc(this);
                    direct3dXLine.mtran = SharpDX.Direct3D.PrimitiveTopology.PointList;
                    // Points are stored column-major, with index = column*rows + row. Example:
                    // rows=3 puts node [2][1] at index 5.
                    jjkjh[] points = new jjkjh[(columns) * (rows)];
                    int iStep = 0;
                    for (int iWhereIndex = 0; iWhereIndex < columns; iWhereIndex++)
                    {
                        for (int iModifiableColorIndex = 0; iModifiableColorIndex < rows; iModifiableColorIndex++)
                        {
                            points[iStep].mtpzo = grid[iModifiableColorIndex][iWhereIndex].mtpzo;
                            points[iStep].mtpzp = grid[iModifiableColorIndex][iWhereIndex].mtpzp;
                            points[iStep].mtpzs.Y = grid[iModifiableColorIndex][iWhereIndex].mtpzn;
                            iStep++;
                        }
                    }
                    direct3dXLine.mtqzt = points;
                    direct3dXLine.mtrao = points.Length;
                    direct3dXLine.mtraq = 24;
                    direct3dXLine.mtqzr = jjklc.qmcfl.mtqzt;
                    jjkskResult = direct3dXLine;
                }
                else
                {
                    // mtqbx and mtsib write a color per point, the node's own mtpzj for mtsib,
                    // then pass the geometry through mtqib before returning it.
                    int tempColor;
                    tempColor = iColor;

                    jjklc direct3dXLine = new jjklc(this);
                    direct3dXLine.mtran = SharpDX.Direct3D.PrimitiveTopology.PointList;
                    jjkjh[] points = new jjkjh[(columns) * (rows)];
                    int iStep = 0;
                    for (int iWhereIndex = 0; iWhereIndex < columns; iWhereIndex++)
                    {
                        for (int iModifiableColorIndex = 0; iModifiableColorIndex < rows; iModifiableColorIndex++)
                        {
                            points[iStep].mtpzo = grid[iModifiableColorIndex][iWhereIndex].mtpzo;
                            points[iStep].mtpzp = grid[iModifiableColorIndex][iWhereIndex].mtpzp;
                            if (bMultiColored)
                            {
                                points[iStep].mtpzj = grid[iModifiableColorIndex][iWhereIndex].mtpzj;
                            }
                            else
                            {
                                points[iStep].mtpzj = tempColor;
                            }
                            iStep++;
                        }
                    }
                    direct3dXLine.mtqzt = points;
                    direct3dXLine.mtrao = points.Length;
                    direct3dXLine.mtraq = 24;
                    direct3dXLine.mtqzr = jjklc.qmcfl.mtqzt;
                    mtqib(ref direct3dXLine, false);
                    jjkskResult = direct3dXLine;
                }
            }
            return jjkskResult;
        }
        public override void mudyd(int width, int height, bool flag)
        {
        }




        /// <summary>
        /// Hands the points to mttuz and returns its result unchanged.
        /// </summary>
        public override PointFloat[] muebg(PointFloat[] points)
        {
            return mttuz(points);
        }
        /// <summary>
        /// Rebuilds the back buffer at a new size. It returns false when there is no device or the
        /// device already reports a removal failure, and true when the rebuild ends with a healthy
        /// device. mtqfj stays true while resources are released and recreated.
        /// </summary>
        public override bool mudvv(int width, int height, bool flag)
        {
            if (mtrfd == null)
            {
                return false;
            }
            if (mtrfd.DeviceRemovedReason.Failure) { return false; }
            mtqfj = true;
            // Flush submits queued commands before the resources they reference are released
            // below.
            mtred.Flush();
            m_iBackBufferW = width;
            m_iBackBufferH = height;
            #region release non platform
            mttqz(ref mtrfn);
            mttqz(ref mtrfl);
            mttqz(ref mtrfm);
            mtrsl();
            #endregion
            #region release platform corresponding
            mttqz(ref mtrfj);
            mttqz(ref mtrfi);
            mttqz(ref mtree);
            mttqz(ref mtrjl);
            mttqz(ref mtrjk);
            // Surface indices held in mttfk use -1 for none, so only non-negative indices are
            // released; mtrei is set back to -1 afterwards.
            if (mtrei >= 0)
            {
                mttfk.mttqz(ref mtrei);
            }
            if (0 <= mtrek)
            {
                mttfk.mttqz(ref mtrek);
            }
            if (mtreh != null)
            {
                // When mtreh's texture id still resolves in mttfk and mtqxf is false, a
                // recoverable ResourceHandlingError message is raised through mttun before that
                // texture is released.
                if (mttfk.mttqx(mtreh.mttqh) != null && !mtreh.mtqxf)
                {
                    mttun(MessageSeverity.RecoverableError, EngineMessageType.ResourceHandlingError, jjkxj.mudtt(36982), jjkxj.mudtt(37097), this, mtreh, DateTime.Now);
                    mttfk.mttqz(ref mtreh.mttqh);
                }
                mttqz(ref mtreh);
            }
            mtrei = -1;
            if (mtrfh != null)
            {
                // mtrfh is released through mttqz only when it is not disposed and jjkli.mtrdn
                // returns a positive value; otherwise the field is just set to null.
                if (mtrfh.IsDisposed == false && 0 < jjkli.mtrdn(mtrfh))
                {
                    mttqz(ref mtrfh);
                }
                else
                {
                    mtrfh = null;
                }
            }
            #endregion

            if (m_bHeadless == false)
            {
                // Passing a buffer count of 0 and Format.Unknown to DXGI ResizeBuffers keeps the
                // existing count and format and changes only the size. Headless mode has no swap
                // chain to resize.
                mtrel.ResizeBuffers(0, m_iBackBufferW, m_iBackBufferH, SharpDX.DXGI.Format.Unknown, SharpDX.DXGI.SwapChainFlags.AllowModeSwitch);
            }
            mtrqk(mtrqr(m_iBackBufferW, m_iBackBufferH));

            mtqfj = false;

            // A device failure right after the rebuild throws jjksu with the removal code. A
            // failure that appears after mtrrl makes the method return false instead.
            if (mtrfd.DeviceRemovedReason.Failure)
            {
                throw new jjksu(jjkxj.mudtt(37780), mtrfd.DeviceRemovedReason.Code, null);
            }
            // mtrjk is the texture stored by mudyo. It is rebuilt when it is missing or its size
            // differs from the new back buffer, for example 1024x768 against a new 1280x720.
            if (mtrjk == null || m_iBackBufferW != mtrjk.Description.Width || m_iBackBufferH != mtrjk.Description.Height)
            {
                mtrrl();
            }

            if (mtrfd.DeviceRemovedReason.Failure)
            {
                return false;
            }
            return true;
        }
        public override bool muduy()
        {
            return m_bReusingAATextureAsRenderTargetSupported;
        }
        public override void mueal(bool enabled)
        {
        }

        /// <summary>
        /// Does nothing when the factor is unchanged. Otherwise it stores the factor, applies mttdc
        /// with settings from mtrqg, and writes m_uiAntiAliasFactor back to the caller as it stands
        /// after mttdc returns.
        /// </summary>
        public override void mudvw(ref uint antiAliasFactor)
        {
            if (m_uiAntiAliasFactor == antiAliasFactor) { return; }
            m_uiAntiAliasFactor = antiAliasFactor;
            mttdc(mtrfx, mtrqg());
            antiAliasFactor = m_uiAntiAliasFactor;
        }
        /// <summary>
        /// Copies the current settings into a new jjknr on each call, so later field changes do not
        /// affect a copy already handed out. mtslz becomes mtsjt when mtrfu is true and mtsju
        /// otherwise.
        /// </summary>
        private jjknr mtrqg()
        {
            return new jjknr
            {
                mtslw = m_uiAntiAliasFactor,
                mtsmg = mtrnd,
                mtsma = m_bDesignMode,
                mtslz = mtrfu ? jjkmd.mtsjt : jjkmd.mtsju,
                mtsmd = m_bDpiAware,
                mtsme = m_fontsQuality,
                mtsly = mtttx,
                mtsmf = mtrfv,
                mtsmh = m_bInHeadlessMode,
                mtsmc = m_sizeDpiFactor,
                mtslx = m_bVSync,
                mtsmb = m_bIsWPFControl,
            };
        }

        /// <summary>
        /// Indices 0 to 5 each pick one field of mtrfc; any other index changes nothing.
        /// </summary>
        public override void mudzg(int index, SharpDX.Mathematics.Interop.RawVector4 value)
        {
            if (index == 0) { mtrfc.mtpza = value; return; }
            if (index == 1) { mtrfc.mtpzb = value; return; }
            if (index == 2) { mtrfc.mtpzc = value; return; }
            if (index == 3) { mtrfc.mtpzd = value; return; }
            if (index == 4) { mtrfc.mtpze = value; return; }
            if (index == 5) { mtrfc.mtpzf = value; return; }
        }
        /// <summary>
        /// Returns early when the rectangle equals the stored one. Otherwise scissoring is enabled
        /// only for a non-empty rectangle, and the scissor rectangle is set again even when it is
        /// empty.
        /// </summary>
        public override void mttdv(RectangleRD clipRect)
        {
            if (mtrlh == clipRect) { return; }
            mtrlh = clipRect;
            bool doRasterizerStateChange = true;
            // Example: scissoring is already on and the new rectangle is non-empty, so only the
            // rectangle is updated and mtrge is left as it was. mtrge is set only when the enabled
            // state flips.
            if (mtret.IsScissorEnabled == (SharpDX.Mathematics.Interop.RawBool)!clipRect.IsEmpty)
            { doRasterizerStateChange = false; }
            if (doRasterizerStateChange)
            {
                mtret.IsScissorEnabled = !clipRect.IsEmpty;
                mtrge = true;
            }
            mtred.Rasterizer.SetScissorRectangle((int)clipRect.Left, (int)clipRect.Top, (int)clipRect.Right, (int)clipRect.Bottom);
        }
        public override void mudyo(object depthTexture)
        {
            // A non-null object of any type other than Texture2D throws InvalidCastException; null
            // is stored as is.
            mtrjk = (SharpDX.Direct3D11.Texture2D)depthTexture;
        }
        public override void mtxli(jjklz fontsQuality)
        {
            // The new quality is stored before mtrte runs, so mtrte sees the new value.
            m_fontsQuality = fontsQuality;
            mtrte();
        }
        public override void muebd(bool value)
        {
            mtttx = value;
        }

        /// <summary>
        /// Turns the light list into directional and point light arrays and uploads them. Only
        /// lights with mtsqi true are used, and each of those is added to mtqdi. A null or empty
        /// list clears mtqdi, zeroes the counts in mtrfb and returns without touching the viewer
        /// position or the buffers.
        /// </summary>
        public override void mudze(RDLight3DList lights, SharpDX.Vector3 viewerPosition)
        {

            if (lights == null || lights.Count < 1)
            {
                mtqdi.Clear();
                mtrfb.mtpyw = 0;
                mtrfb.mtpyx = 0;
                return;
            }
            mttub = viewerPosition;
            mtrou();
            mtqdi.Clear();
            int listCount = lights.Count;
            // Both arrays are sized for the full list and trimmed later to the number actually
            // filled.
            jjkir[] directionLights = new jjkir[listCount];
            jjkis[] pointLights = new jjkis[listCount];
            int dirLightIndex = 0, pointLightindex = 0;
            foreach (jjkoh lightie in lights)
            {
                if (lightie.mtsqi)
                {
                    SharpDX.Mathematics.Interop.RawColor4 ambientColor = mttvt(lightie.mtsql);
                    SharpDX.Mathematics.Interop.RawColor4 diffuseColor = mttvt(lightie.mtsqm);

                    // A directional light points from the viewer to mtsqn when mtsqo is set, and
                    // from mtsqp to mtsqn otherwise. W is 0 before normalizing. Example: mtsqn
                    // (0,0,10) and mtsqp (0,0,0) give (0,0,1).
                    if (lightie.mtsqj == eu3DLightType.mtsoq)
                    {
                        SharpDX.Vector4 lightDir = new SharpDX.Vector4(0, 0, 0, 0);
                        if (lightie.mtsqo)
                        {
                            lightDir = new SharpDX.Vector4((float)(lightie.mtsqn.X - viewerPosition.X), (float)(lightie.mtsqn.Y - viewerPosition.Y), (float)(lightie.mtsqn.Z - viewerPosition.Z), 0.0f);
                        }
                        else
                        {
                            lightDir = new SharpDX.Vector4((float)(lightie.mtsqn.X - lightie.mtsqp.X), (float)(lightie.mtsqn.Y - lightie.mtsqp.Y), (float)(lightie.mtsqn.Z - lightie.mtsqp.Z), 0.0f);
                        }
                        lightDir.Normalize();
                        directionLights[dirLightIndex] = new jjkir { mtpxj = lightDir, mtpxk = ambientColor, mtpxl = diffuseColor };
                        dirLightIndex++;
                    }
                    else
                    {
                        pointLights[pointLightindex] = new jjkis();
                        // When mtsqs, mtsqt and mtsqu are all 0, mtpxp becomes (1,0,0) rather than
                        // all zeros; any other triple is copied as given.
                        if (lightie.mtsqs == 0 && lightie.mtsqt == 0 && lightie.mtsqu == 0)
                        {
                            pointLights[pointLightindex].mtpxp.X = 1.0f;
                        }
                        else
                        {
                            pointLights[pointLightindex].mtpxp.X = (float)lightie.mtsqs;
                        }
                        pointLights[pointLightindex].mtpxp.Y = (float)lightie.mtsqt;
                        pointLights[pointLightindex].mtpxp.Z = (float)lightie.mtsqu;
                        pointLights[pointLightindex].mtpxn = ambientColor;
                        // With mtsqo set, the point light sits at the viewer position; otherwise
                        // it sits at mtsqp.
                        if (lightie.mtsqo)
                        {
                            pointLights[pointLightindex].mtpxm.X = viewerPosition.X;
                            pointLights[pointLightindex].mtpxm.Y = viewerPosition.Y;
                            pointLights[pointLightindex].mtpxm.Z = viewerPosition.Z;
                        }
                        else
                        {
                            pointLights[pointLightindex].mtpxm.X = (float)lightie.mtsqp.X;
                            pointLights[pointLightindex].mtpxm.Y = (float)lightie.mtsqp.Y;
                            pointLights[pointLightindex].mtpxm.Z = (float)lightie.mtsqp.Z;
                        }
                        pointLights[pointLightindex].mtpxo = diffuseColor;
                        pointLightindex++;
                    }

                    mtqdi.Add(lightie);
                }
            }
            // The counts are stored both in mtrfb and in mtrjz/mtrka before mtrqh runs.
            mtrfb.mtpyw = dirLightIndex;
            mtrfb.mtpyx = pointLightindex;
            mtrjz = dirLightIndex;
            mtrka = pointLightindex;
            mtrqh();
            #region constant buffers
            {
                // With no directional lights nothing is uploaded and slot 7 keeps whatever buffer
                // it had; the count in mtrfb is 0 in that case.
                if (0 < dirLightIndex)
                {
                    Array.Resize(ref directionLights, dirLightIndex);
                    // 48 bytes per directional light, so 3 lights ask for 144. mtrqi can change
                    // the size through ref, and the buffer is recreated only when its size
                    // differs.
                    int iLightBufferSize = 48 * dirLightIndex;
                    mtrqi(ref iLightBufferSize);
                    if (mtrep == null || mtrep.Description.SizeInBytes != iLightBufferSize)
                    {
                        mttqz(ref mtrep);
                        mtrep = new SharpDX.Direct3D11.Buffer(mtrfd, iLightBufferSize, SharpDX.Direct3D11.ResourceUsage.Dynamic, SharpDX.Direct3D11.BindFlags.ConstantBuffer, SharpDX.Direct3D11.CpuAccessFlags.Write, 0, iLightBufferSize);
                    }

                    SharpDX.DataStream streamLights;
                    // The context is locked across map, write and unmap. WriteDiscard replaces the
                    // whole buffer content.
                    lock (mtred)
                    {
                        mtred.MapSubresource(mtrep, 0, SharpDX.Direct3D11.MapMode.WriteDiscard, SharpDX.Direct3D11.MapFlags.None, out streamLights);
                        streamLights.WriteRange(directionLights);
                        mtred.UnmapSubresource(mtrep, 0);
                    }
                    streamLights.Dispose();

                    // The same buffer goes to slot 7 of both the vertex and pixel shaders; point
                    // lights use slot 8.
                    mtred.VertexShader.SetConstantBuffer(7, mtrep);
                    mtred.PixelShader.SetConstantBuffer(7, mtrep);
                }
                if (0 < pointLightindex)
                {
                    Array.Resize(ref pointLights, pointLightindex);
                    // 64 bytes per point light, so 2 lights ask for 128 before mtrqi adjusts the
                    // size.
                    int iLightBufferSize = 64 * pointLightindex;
                    mtrqi(ref iLightBufferSize);
                    if (mtreq == null || mtreq.Description.SizeInBytes != iLightBufferSize)
                    {
                        mttqz(ref mtreq);
                        mtreq = new SharpDX.Direct3D11.Buffer(mtrfd, iLightBufferSize, SharpDX.Direct3D11.ResourceUsage.Dynamic, SharpDX.Direct3D11.BindFlags.ConstantBuffer, SharpDX.Direct3D11.CpuAccessFlags.Write, 0, iLightBufferSize);
                    }

                    SharpDX.DataStream streamLights;
                    lock (mtred)
                    {
                        mtred.MapSubresource(mtreq, 0, SharpDX.Direct3D11.MapMode.WriteDiscard, SharpDX.Direct3D11.MapFlags.None, out streamLights);
                        streamLights.WriteRange(pointLights);
                        mtred.UnmapSubresource(mtreq, 0);
                    }
                    streamLights.Dispose();

                    mtred.VertexShader.SetConstantBuffer(8, mtreq);
                    mtred.PixelShader.SetConstantBuffer(8, mtreq);
                }
            }
            #endregion
        }
        #endregion
    }
}
