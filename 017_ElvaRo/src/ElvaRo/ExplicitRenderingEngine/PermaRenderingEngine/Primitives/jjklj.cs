/*
 * Fills the vertex and index arrays of a jjklc render data object from three kinds of primitive
 * input and hands the results to the engine's buffer helpers. mudzr turns a column-by-row grid of
 * points into a surface mesh. It either keeps the previous index array or rebuilds the strip and
 * list indices, and it can also create the GPU vertex and index buffers. mudzs links the points of
 * a similar grid to their right and lower neighbours and draws the result as points, solid or
 * dashed lines, or thick triangle lines, using per-vertex colours or scalar values. mudzt turns a
 * list of polylines into a line list, or into triangle pieces merged into one object when the
 * width is above one. Each method takes the existing data object by reference and replaces it with
 * a new jjklc when it is not one.
 */
using System;
using SharpDX;
using SharpDX.Direct3D;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using System.Collections.Generic;
using System.Threading.Tasks;


namespace ElvaRo.ExplicitRenderingEngine.PermaRenderingEngine.Primitives
{
    partial class jjklj : RenderingEngineBase, jjknq
    {
        /// <summary>
        /// Builds a surface mesh into the jjklc held by xhamp from the grid xhana, which is indexed
        /// [column][row] and has xhamy columns and xhamz rows. The vertex format follows xhamr:
        /// mtsjr gives textured jjkji vertices, mttyo gives jjkjd vertices filled in parallel, and
        /// the remaining kinds handled here give coloured jjkjc vertices. On return xhamq refers to
        /// the same object as xhamp. xhanf and xhang then hold the values compared on the next call
        /// to decide whether the index arrays can be kept.
        /// </summary>
        public override void mudzr(ref jjksk xhamp, ref jjksk xhamq, xwbyv xhamr, int xhams, ColorRD xhamt, jjknp xhamu, int xhamv, bool xhamw, bool xhamx, int xhamy, int xhamz, ref Vector3[][] xhana, ref int[] xhanb, Vector2[][] xhanc, int xhand, bool xhane, ref int xhanf, ref int xhang, ref int xhanh, ref int xhani, bool xhanj, bool xhank, bool xhanl, bool xhanm, bool xhann, bool xhano, ref object xhanp, ref object xhanq, ref jjkmv xhanr, float[,] xhans)
        {
            // Per-call state is kept in an lhknm so that the per-cell helper mtrxr and the row
            // workers run by Parallel.For share the grid sizes, flags and target data object.
            lhknm context = new lhknm();

            context.mtrxl = xhamy;
            context.mtrxm = xhano;

            context.mtrxb = xhans;

            context.mtqmi = this;

            context.mtqnf = null;
            // An existing jjklc is updated in place. Anything else is replaced by a new one whose
            // topology follows xhano (strip when set, list otherwise), and the caller's reference
            // is pointed at it.
            if (xhamp is jjklc)
                context.mtqnf = xhamp as jjklc;
            else
            {
                context.mtqnf = new jjklc(this);
                context.mtqnf.mtran = context.mtrxm ? PrimitiveTopology.TriangleStrip : PrimitiveTopology.TriangleList;

                xhamp = context.mtqnf;
            }

            // These are the last valid row and column indices handed to mtrqp; a grid of 4 columns
            // and 3 rows gives 2 and 3.
            context.mtrwr = xhamz - 1;
            context.mtrwq = context.mtrxl - 1;

            bool isTextured = false;

            // mtrxq is true only for mtsid, which sends that kind to the coloured jjkjc format
            // below.
            context.mtrxq = xhamr == xwbyv.mtsid;

            // The previous index array comes from xhamq when that is a jjklc, otherwise from the
            // current data. It is reattached at the end when the indices are reused.
            uint[] previousIndices = null;
            jjklc previousData = null;
            if (xhamq is jjklc) {
                previousData = xhamq as jjklc;
            } else {
                previousData = context.mtqnf;
            }
            if (previousData != null)
                previousIndices = previousData.mtrae;


            // mtrao is the vertex count. Each branch below clears the other vertex array and
            // reallocates its own only when the length differs from this count.
            context.mtqnf.mtrao = xhams;

            if (xhamr == xwbyv.mtsjr)
            {
                context.mtqnf.mtqzy = null;
                if (context.mtqnf.mtqzu == null || context.mtqnf.mtqzu.Length != xhams)
                    context.mtqnf.mtqzu = new jjkji[xhams];

                // 36 is the byte stride of one jjkji vertex, and mtqzr tells the consumer which
                // array of the jjklc holds the vertices.
                context.mtqnf.mtraq = 36; //////sizeof(jjkji);
                context.mtqnf.mtqzr = jjklc.qmcfl.mtqzu;
                context.mtqnf.mtraf = null; //to be updated by the consumer

                isTextured = true;
            }
            else if ((xhamr == xwbyv.mttyn || xhamr == xwbyv.mttyp || xhamr == xwbyv.mtsie) | context.mtrxq)
            {
                context.mtqnf.mtqzu = null;
                if (context.mtqnf.mtqzy == null || context.mtqnf.mtqzy.Length != xhams)
                    context.mtqnf.mtqzy = new jjkjc[xhams];

                // 28 is the byte stride of one jjkjc vertex.
                context.mtqnf.mtraq = 28; //////sizeof(jjkjc);
                context.mtqnf.mtqzr = jjklc.qmcfl.mtqzy;
                context.mtqnf.mtraf = null; //to be updated by the consumer

                // isTextured is still false on this path, so every vertex gets the single colour
                // from xhamt, which mtssf packs once before the loop.
                if (!isTextured)
                {
                    int color = xhamt.mtssf();
                    for (int vertexIndex = 0; vertexIndex < xhams; vertexIndex++)
                        context.mtqnf.mtqzy[vertexIndex].mtpzj = color;
                }
            }

            //begin checking whether we can just reuse the index buffer so that we only need to update the vertices
            SharpDX.Direct3D11.Buffer indexBuffer = xhanq as SharpDX.Direct3D11.Buffer;

            // The indices are kept only when all of these hold: there is previous data, xhanf
            // equals xhanh, xhang equals xhani, the index buffer object exists and is not
            // disposed, and xhanm is set. Any mismatch rebuilds both index arrays.
            context.mtrxp = (previousData != null && xhanf == xhanh && xhang == xhani && (indexBuffer != null && (!indexBuffer.IsDisposed)) && xhanm);

            // Both index arrays start null, so nothing is allocated when the previous indices are
            // reused.
            context.mtrwx = null;
            context.mtrxk = null;
            if (!context.mtrxp)
            {
                // For 3 rows and 4 columns the stitched strip needs (1 × 5) + 12 + 3 − 2 = 18
                // entries. The triangle list array allocated below always holds xhand × 3 entries,
                // three per triangle.
                int indexCount = ((xhamz - 2) * (context.mtrxl + 1)) + (xhamz * context.mtrxl) + xhamz - 2;

                //index buffer for stichted ribbon inside
                if (context.mtrxm)
                    context.mtrwx = new uint[indexCount];


                //font and back on the outside ribbon
                context.mtrxk = new uint[xhand * 3];
            }
            //end checking whether we can just reuse the index buffer so that we only need to update the vertices

            bool invert;
            {//fill the array of the vertices

                // The fill loops call mtrqp for each vertex only when xhanl is false. With xhanl
                // set, mtqld or mtrry run over the finished arrays after mudxb instead, and only
                // when xhanm is false.
                context.mtrxo = !xhanl;

                // invert ends up true when xhanj and xhank are equal and false when they differ.
                // mtqqr turns it into the sign −1 or +1 that is passed to mtrqp.
                invert = !xhanj;
                if (xhank)
                    invert = !invert;

                context.mtqqr = invert ? -1.0f : 1.0f;

                context.mtrxn = xhana;

                if (isTextured)
                {
                    // Generated texture coordinates run from 0 to 1 in steps of 1/(columns − 1)
                    // and 1/(rows − 1). With 5 columns stepU is 0.25, so the columns map to 0,
                    // 0.25, 0.5, 0.75 and 1. At least two columns and two rows are needed for the
                    // steps to be finite.
                    float maxU = 1f;
                    float maxV = 1f;

                    float stepU = maxU / ((float)(context.mtrxl - 1));
                    float stepV = maxV / ((float)(xhamz - 1));

                    bool flipU = xhamw;
                    bool flipV = xhamx;

                    // The four branches differ mainly in which texture axes are reversed. With
                    // both flags only U is reversed; with xhamw alone U and V are both reversed;
                    // with xhamx alone neither is reversed; with no flags only V is reversed.
                    // Supplied coordinates from xhanc are mirrored the same way, as 1 − value.
                    if (flipU && flipV)
                    {
                        for (int row = 0; row < xhamz; row++)
                        {
                            for (int column = 0; column < context.mtrxl; column++)
                            {
                                // Vertices are stored row-major as column + row × columns, so in a
                                // 4-column grid the cell at column 2, row 1 is vertex 6.
                                int index = column + row * context.mtrxl;

                                context.mtqnf.mtqzu[index].mtpzl = xhana[column][row];

                                if (xhanc != null)
                                {
                                    context.mtqnf.mtqzu[index].mtpzv.X = 1.0f - xhanc[column][row].X;
                                    context.mtqnf.mtqzu[index].mtpzv.Y = xhanc[column][row].Y;
                                }
                                else
                                {
                                    context.mtqnf.mtqzu[index].mtpzv.X = maxU - (column * stepU);
                                    context.mtqnf.mtqzu[index].mtpzv.Y = row * stepV;
                                }

                                if (context.mtrxo)
                                    context.mtqnf.mtqzu[index].mtpzm = mtrqp(column, row, context.mtrxn, context.mtrwq, context.mtrwr,context.mtqqr);

                                // mtrxr is called once per cell, and only while the index arrays
                                // are being rebuilt.
                                if(!context.mtrxp)
                                    context.mtrxr(column, row);
                            }
                        }
                    }
                    else if (flipU && !flipV)
                    {
                        for (int row = 0; row < xhamz; row++)
                        {
                            for (int column = 0; column < context.mtrxl; column++)
                            {
                                int index = column + row * context.mtrxl;

                                context.mtqnf.mtqzu[index].mtpzl = xhana[column][row];

                                if (xhanc != null)
                                {
                                    context.mtqnf.mtqzu[index].mtpzv.X = 1.0f - xhanc[column][row].X;
                                    context.mtqnf.mtqzu[index].mtpzv.Y = 1.0f - xhanc[column][row].Y;
                                }
                                else
                                {
                                    context.mtqnf.mtqzu[index].mtpzv.X = maxU - (column * stepU);
                                    context.mtqnf.mtqzu[index].mtpzv.Y = maxV - (row * stepV);
                                }

                                if (context.mtrxo)
                                    context.mtqnf.mtqzu[index].mtpzm = mtrqp(column, row, context.mtrxn, context.mtrwq, context.mtrwr,context.mtqqr);

                                if(!context.mtrxp)
                                    context.mtrxr(column, row);
                            }
                        }
                    }
                    else if (!flipU && flipV)
                    {
                        for (int row = 0; row < xhamz; row++)
                        {
                            for (int column = 0; column < context.mtrxl; column++)
                            {
                                int index = column + row * context.mtrxl;

                                context.mtqnf.mtqzu[index].mtpzl = xhana[column][row];

                                if (xhanc != null)
                                {
                                    context.mtqnf.mtqzu[index].mtpzv.X = xhanc[column][row].X;
                                    context.mtqnf.mtqzu[index].mtpzv.Y = xhanc[column][row].Y;
                                }
                                else
                                {
                                    context.mtqnf.mtqzu[index].mtpzv.X = column * stepU;
                                    context.mtqnf.mtqzu[index].mtpzv.Y = row * stepV;
                                }

                                if (context.mtrxo)
                                    context.mtqnf.mtqzu[index].mtpzm = mtrqp(column, row, context.mtrxn, context.mtrwq, context.mtrwr,context.mtqqr);

                                if(!context.mtrxp)
                                    context.mtrxr(column, row);
                            }
                        }
                    }
                    else
                    {
                        for (int row = 0; row < xhamz; row++)
                        {
                            for (int column = 0; column < context.mtrxl; column++)
                            {
                                int index = column + row * context.mtrxl;

                                context.mtqnf.mtqzu[index].mtpzl = xhana[column][row];

                                if (xhanc != null)
                                {
                                    context.mtqnf.mtqzu[index].mtpzv.X = xhanc[column][row].X;
                                    context.mtqnf.mtqzu[index].mtpzv.Y = 1.0f - xhanc[column][row].Y;
                                }
                                else
                                {
                                    context.mtqnf.mtqzu[index].mtpzv.X = column * stepU;
                                    context.mtqnf.mtqzu[index].mtpzv.Y = maxV - (row * stepV);
                                }

                                if (context.mtrxo)
                                    context.mtqnf.mtqzu[index].mtpzm = mtrqp(column, row, context.mtrxn, context.mtrwq, context.mtrwr, context.mtqqr);

                                // Unlike the other three branches, this one also writes the packed
                                // colour of xhamt into each textured vertex.
                                context.mtqnf.mtqzu[index].mtpzj = xhamt.mtssf();

                                if (!context.mtrxp)
                                    context.mtrxr(column, row);
                            }
                        }
                    }

                }
                else
                {
                    // mttyo drops every other vertex array so that only the jjkjd array remains
                    // for the consumer. It then runs mtrxs once for each row index from 0 to rows
                    // − 1 in parallel.
                    if (xhamr == xwbyv.mttyo)
                    {
                        context.mtqnf.mtqzv = null;
                        context.mtqnf.mtqzw = null;
                        context.mtqnf.mtqzx = null;
                        context.mtqnf.mtqzy = null;
                        context.mtqnf.mtqzt = null;
                        context.mtqnf.mtqzu = null;

                        context.mtqnf.mtraf = null;

                        if (context.mtqnf.mtqzz == null || context.mtqnf.mtqzz.Length != xhams)
                            context.mtqnf.mtqzz = new jjkjd[xhams];

                        context.mtqnf.mtraq = 28; //////sizeof(jjkjd);
                        context.mtqnf.mtqzr = jjklc.qmcfl.mtqzz;

                        //Parallelization
                        Parallel.For(0, xhamz, context.mtrxs);
                        //Parallelization
                    }
                    else
                    {
                        // The other formats use an lhknn worker that shares this context and gets
                        // the per-vertex colours xhanb. Its mtrxu is run in parallel once per row.
                        lhknn worker = new lhknn();
                        worker.mtqmm = context;

                        worker.mtqmm.mtqnf.mtqzr = jjklc.qmcfl.mtqzy;

                        worker.mtrxt = xhanb;

                        //Parallelization
                        Parallel.For(0, xhamz, worker.mtrxu);
                        //Parallelization
                    }
                }

            }//end filling the array of the vertices

            if (!context.mtrxp)
            {//fill the index buffers
                // For a strip, mtrae gets the stitched strip indices and mtraf gets the triangle
                // list. For a list, mtrae gets the triangle list and mtraf gets the array
                // jjkli.mtrdr derives from it.
                if (context.mtrxm)
                {
                    context.mtqnf.mtrae = context.mtrwx;
                    context.mtqnf.mtraf = context.mtrxk;
                }
                else
                {
                    //make a normal triangle list for the outside ribbon
                    context.mtqnf.mtrae = context.mtrxk;

                    context.mtqnf.mtraf = jjkli.mtrdr(context.mtrxk);
                }

                // Storing the current counters lets a later call with unchanged xhanh and xhani
                // pass the reuse check.
                xhanf = xhanh;
                xhang = xhani;
            }//end fill the index buffers
            else
                context.mtqnf.mtrae = previousIndices;


            // When xhanm is false, the data object is replaced by the one mudxb builds from it,
            // and the old object is passed to jjkli.mtrdm. If xhanl is set, the per-vertex values
            // are then computed over the whole vertex array with the same invert flag. mtrry is
            // also told whether the topology is a triangle list.
            if (!xhanm)
            {
                jjksk created = (jjklc)mudxb(context.mtqnf);

                jjkli.mtrdm(context.mtqnf);
                context.mtqnf = (jjklc)created;

                xhamp = context.mtqnf;

                if (xhanl)
                {
                    if (isTextured)
                        mtqld(context.mtqnf.mtqzu, invert, true);
                    else
                        mtrry(context.mtqnf.mtqzy, invert, context.mtqnf.mtran == PrimitiveTopology.TriangleList);
                }
            }

            // The previous object goes to jjksk.mtsbk only when it is a different object from the
            // result, so an object updated in place is not handed over while it is still
            // referenced.
            if (!object.ReferenceEquals(xhamq, xhamp))
                jjksk.mtsbk(xhamq);

            xhamq = xhamp;




            context.mtqnf.mttrn = true;
            // With xhane set, mudyx is given the vertex data on every call. mudyy runs only when
            // the indices were rebuilt or the old index buffer is disposed, and its result is
            // stored in both xhanq and mtrai. xhanr then reports the variant: mtqbw for textured,
            // mtqbv for a strip with fresh indices, and mtqbt otherwise, including a strip whose
            // indices were reused.
            if (xhane)
            {
                mudyx(xhanp, xhamp, false);

                if (!context.mtrxp || ((indexBuffer != null && indexBuffer.IsDisposed)))
                    context.mtqnf.mtrai = (xhanq = mudyy(indexBuffer, xhamp, false)) as SharpDX.Direct3D11.Buffer;

                if (isTextured)
                    xhanr = jjkmv.mtqbw;
                else
                {
                    if (!context.mtrxp && context.mtrxm)
                        xhanr = jjkmv.mtqbv;
                    else
                        xhanr = jjkmv.mtqbt;
                }
            }
        }

        /// <summary>
        /// Builds a wireframe for a grid of xhamp columns and xhamq rows of points xhams, each
        /// shifted by xhamz, linking every point to its right and lower neighbours. When xhamu is
        /// mtpzm the segments become points or lines stored directly in data; otherwise they are
        /// expanded into triangles of width xhamw. xhanb switches from colours to the scalar values
        /// in xhanc. Colours come from xhamt per vertex when xhana is set, and from the single
        /// colour xhamv otherwise.
        /// </summary>
        public override void mudzs(int xhamp, int xhamq, ref jjksk xhamr, ref Vector3[][] xhams, ref int[] xhamt, jjkmy xhamu, int xhamv, float xhamw, jjkmw xhamx, int xhamy, Vector3 xhamz, bool xhana, bool xhanb, float[,] xhanc)
        {
            jjklc data = null;

            if (xhamr is jjklc)
                data = xhamr as jjklc;
            else
            {
                data = new jjklc(this);
                xhamr = data;
            }


            if (xhamu == jjkmy.mtpzm)
            {//calculate as Lines
                int vertexIndex = 0;

                // mtskd selects a point list, and every other style draws a line list.
                if (xhamx == jjkmw.mtskd)
                    data.mtran = PrimitiveTopology.PointList;
                else
                    data.mtran = PrimitiveTopology.LineList;


                List<jjksi> colorVertices = null;
                List<jjksj> valueVertices = null;

                // The solid style mtsiy knows the segment count in advance and writes into
                // preallocated arrays. The other styles go through mttwi, whose output size is not
                // fixed here, so they collect vertices in lists.
                if (xhamx == jjkmw.mtsiy)
                {
                    //Count the number needed of vertices
                    int lineCount = (xhamq * (xhamp - 1)) + (xhamp * (xhamq - 1));

                    if (xhanb)
                    {
                        data.mtraa = new jjksj[lineCount * 2];
                        data.mtraq = 16; //////sizeof(jjksj);
                        // The value format jjksj and the colour format jjksi both use a 16-byte
                        // stride.
                        data.mtqzr = jjklc.qmcfl.mtraa;
                    }
                    else
                    {
                        data.mtqzx = new jjksi[lineCount * 2];
                        data.mtraq = 16; //////sizeof(jjksi);
                        data.mtqzr = jjklc.qmcfl.mtqzx;
                    }
                }
                else
                {
                    colorVertices = new List<jjksi>(500);
                    valueVertices = new List<jjksj>(500);
                }


                vertexIndex = 0;
                for (int row = 0; row < xhamq; row++)
                {
                    // The dash state is reset at the start of each row. It is then carried by
                    // reference through every horizontal and vertical segment emitted for that
                    // row.
                    float dashPosition = 0;
                    int dashIndex = 0;
                    bool dashVisible = true;

                    for (int column = 0; column < xhamp; column++)
                    {
                        if (xhamx == jjkmw.mtsiy)
                        {
                            if (xhanb)
                            {
                                // The horizontal segment is skipped in the last column and the
                                // vertical one in the last row, which matches the count computed
                                // above.
                                if (column < (xhamp - 1))
                                {
                                    data.mtraa[vertexIndex].mtpzl = xhams[column][row] + xhamz;
                                    data.mtraa[vertexIndex++].mtpzn = xhanc[column, row];

                                    data.mtraa[vertexIndex].mtpzl = xhams[column + 1][row] + xhamz;
                                    data.mtraa[vertexIndex++].mtpzn = xhanc[column + 1, row];

                                }
                                if (row < (xhamq - 1))
                                {
                                    data.mtraa[vertexIndex].mtpzl = xhams[column][row] + xhamz;
                                    data.mtraa[vertexIndex++].mtpzn = xhanc[column, row];

                                    data.mtraa[vertexIndex].mtpzl = xhams[column][row + 1] + xhamz;
                                    data.mtraa[vertexIndex++].mtpzn = xhanc[column, row + 1];
                                }
                            }
                            else
                            {
                                if (column < (xhamp - 1))
                                {
                                    data.mtqzx[vertexIndex].mtpzl = xhams[column][row] + xhamz;
                                    // Per-vertex colours in xhamt are row-major (row × columns +
                                    // column), while positions are indexed [column][row].
                                    if (xhana)
                                        data.mtqzx[vertexIndex].mtpzj = xhamt[row * xhamp + column];
                                    else
                                        data.mtqzx[vertexIndex].mtpzj = xhamv;
                                    vertexIndex++;

                                    data.mtqzx[vertexIndex].mtpzl = xhams[column + 1][row] + xhamz;
                                    if (xhana)
                                        data.mtqzx[vertexIndex].mtpzj = xhamt[row * xhamp + column + 1];
                                    else
                                        data.mtqzx[vertexIndex].mtpzj = xhamv;
                                    vertexIndex++;
                                }

                                if (row < (xhamq - 1))
                                {
                                    data.mtqzx[vertexIndex].mtpzl = xhams[column][row] + xhamz;
                                    if (xhana)
                                        data.mtqzx[vertexIndex].mtpzj = xhamt[row * xhamp + column];
                                    else
                                        data.mtqzx[vertexIndex].mtpzj = xhamv;
                                    vertexIndex++;

                                    data.mtqzx[vertexIndex].mtpzl = xhams[column][row + 1] + xhamz;
                                    if (xhana)
                                        data.mtqzx[vertexIndex].mtpzj = xhamt[(row + 1) * xhamp + column];
                                    else
                                        data.mtqzx[vertexIndex].mtpzj = xhamv;
                                    vertexIndex++;
                                }

                            }
                        }
                        else
                        {
                            if (xhanb)
                            {
                                if (column < (xhamp - 1))
                                {
                                    Vector3 from = xhams[column][row] + xhamz;
                                    float fromValue = xhanc[column, row];
                                    Vector3 to = xhams[column + 1][row] + xhamz;
                                    float toValue = xhanc[column + 1, row];


                                    // mttwi receives both endpoints, the style xhamx, the
                                    // parameter xhamy, both end values and the running dash state,
                                    // and returns the vertices for this segment.
                                    valueVertices.AddRange(mttwi(from, to, xhamx, xhamy, fromValue, toValue, ref dashPosition, ref dashIndex, ref dashVisible));
                                }
                                if (row < (xhamq - 1))
                                {
                                    Vector3 from = xhams[column][row] + xhamz;
                                    float fromValue = xhanc[column, row];
                                    Vector3 to = xhams[column][row + 1] + xhamz;
                                    float toValue = xhanc[column, row + 1];


                                    valueVertices.AddRange(mttwi(from, to, xhamx, xhamy, fromValue, toValue, ref dashPosition, ref dashIndex, ref dashVisible));
                                }
                            }
                            else
                            {
                                if (column < (xhamp - 1))
                                {
                                    Vector3 from = xhams[column][row];
                                    from += xhamz;


                                    int fromColor = 0;
                                    if (xhana)
                                        fromColor = xhamt[row * xhamp + column];
                                    else
                                        fromColor = xhamv;


                                    Vector3 to = xhams[column + 1][row];
                                    to += xhamz;

                                    int toColor = 0;
                                    if (xhana)
                                        toColor = xhamt[row * xhamp + column + 1];
                                    else
                                        toColor = xhamv;




                                    colorVertices.AddRange(mttwi(from, to, xhamx, xhamy, fromColor, toColor, ref dashPosition, ref dashIndex, ref dashVisible));


                                }

                                if (row < (xhamq - 1))
                                {
                                    Vector3 from = xhams[column][row];
                                    from += xhamz;

                                    int fromColor = 0;
                                    if (xhana)
                                        fromColor = xhamt[row * xhamp + column];
                                    else
                                        fromColor = xhamv;


                                    Vector3 to = xhams[column][row + 1];
                                    to += xhamz;

                                    int toColor = 0;
                                    if (xhana)
                                        toColor = xhamt[(row + 1) * xhamp + column];
                                    else
                                        toColor = xhamv;



                                    colorVertices.AddRange(mttwi(from, to, xhamx, xhamy, fromColor, toColor, ref dashPosition, ref dashIndex, ref dashVisible));
                                }

                            }
                        }
                    }
                }


                // The collected lists become the vertex arrays only after every row has been
                // processed.
                if (xhamx != jjkmw.mtsiy)
                {
                    if (xhanb)
                    {
                        data.mtraa = valueVertices.ToArray();
                        data.mtraq = 16; //////sizeof(jjksj);
                    }
                    else
                    {
                        data.mtqzx = colorVertices.ToArray();
                        data.mtraq = 16; //////sizeof(jjksi);
                    }
                } 

            }
            else
            {//make triangles
                // This uses the same segment count as the line path. Each segment adds two points
                // at positions pointIndex and pointIndex + 1, with values or colours filled at the
                // same positions.
                int segmentCount = (xhamq * (xhamp - 1)) + (xhamp * (xhamq - 1));

                Vector3[] points = new Vector3[segmentCount * 2];

                ColorRD[] colors = null;
                float[] values = null;

                if (xhanb)
                    values = new float[segmentCount * 2];
                else
                    colors = new ColorRD[segmentCount * 2];

                // This single colour is used only when neither xhanb nor xhana is set.
                ColorRD color = (ColorRD)xhamv;


                int pointIndex = 0;
                for (int row = 0; row < xhamq; row++)
                {
                    for (int column = 0; column < xhamp; column++)
                    {
                        if (column < (xhamp - 1))
                        {
                            points[pointIndex] = xhams[column][row] + xhamz;
                            if (xhanb)
                                values[pointIndex] = xhanc[column, row];
                            else if (xhana)
                                colors[pointIndex] = ColorRD.FromArgb(xhamt[row * xhamp + column]);
                            else
                                colors[pointIndex] = color;


                            points[pointIndex + 1] = xhams[column + 1][row] + xhamz;
                            if (xhanb)
                                values[pointIndex + 1] = xhanc[column + 1, row];
                            else if (xhana)
                                colors[pointIndex + 1] = ColorRD.FromArgb(xhamt[row * xhamp + column + 1]);
                            else
                                colors[pointIndex + 1] = color;


                            pointIndex += 2;
                        }
                        if (row < (xhamq - 1))
                        {
                            points[pointIndex] = xhams[column][row] + xhamz;
                            if (xhanb)
                                values[pointIndex] = xhanc[column, row];
                            else if (xhana)
                                colors[pointIndex] = ColorRD.FromArgb(xhamt[row * xhamp + column]);
                            else
                                colors[pointIndex] = color;


                            points[pointIndex + 1] = xhams[column][row + 1] + xhamz;
                            if (xhanb)
                                values[pointIndex + 1] = xhanc[column, row + 1];
                            else if (xhana)
                                colors[pointIndex + 1] = ColorRD.FromArgb(xhamt[(row + 1) * xhamp + column]);
                            else
                                colors[pointIndex + 1] = color;


                            pointIndex += 2;
                        }

                    }
                }

                // The old object is passed to jjksk.mttrk by reference before xhamr is
                // overwritten. The new triangle object comes from mtqip when values are used and
                // from mudwk when colours are used.
                jjksk.mttrk(ref xhamr);

                if (xhanb)
                    xhamr = mtqip(points, true, xhamw, xhamu, xhamx, xhamy, jjkmx.mtpzm, values);
                else
                {
                    xhamr = mudwk(points, true, xhamw, xhamu, xhamx, xhamy, jjkmx.mtpzm, colors, jjkna.mtskj);
                }

                // The cast requires the builder to return a jjklc; any other type throws
                // InvalidCastException.
                data = (jjklc)xhamr;
            }

            // The vertex count and stride come from the first non-null array in the order mtraa,
            // mtqzx, mtqzy, mtqzz. muect is then called on the finished data.
            if (data.mtraa != null)
            {
                data.mtrao = data.mtraa.Length;
                data.mtraq = 16; //////sizeof(jjksj);
            }
            else if (data.mtqzx != null)
            {
                data.mtrao = data.mtqzx.Length;
                data.mtraq = 16; //////sizeof(jjksi);
            }
            else if (data.mtqzy != null)
            {
                data.mtrao = data.mtqzy.Length;
                data.mtraq = 28; //////sizeof(jjkjc);
            }
            else if (data.mtqzz != null)
            {
                data.mtrao = data.mtqzz.Length;
                data.mtraq = 28;//////sizeof(jjkjd);
            }

            data.muect();
        }

        /// <summary>
        /// Renders the polylines in xhamr. A width xhamt of 1 or less gives a plain line list
        /// shifted by xhamu and coloured by xhams. A larger width builds one triangle piece per
        /// polyline with mudwk and merges the pieces into one object with mtqhv.
        /// </summary>
        public override void mudzt(ref jjksk xhamp, int xhamq, List<Vector3[]> xhamr, int xhams, double xhamt, Vector3 xhamu, double xhamv = 0)
        {
            if (xhamt <= 1)
            {//Line-rendering

                jjklc lineData = null;

                if (xhamp is jjklc)
                    lineData = xhamp as jjklc;
                else
                {
                    lineData = new jjklc(this);
                    xhamp = lineData;
                }

                lineData.mtran = PrimitiveTopology.LineList;
                // The array is sized to two vertices per segment, so xhamq must equal the total
                // segment count over all paths, where a path of n points has n − 1 segments.
                lineData.mtrao = xhamq * 2;

                // 12 is the size of a Vector3, and mtrag holds the single colour xhams for the
                // whole list.
                lineData.mtraq = 12; //////sizeof(Vector3);

                lineData.mtqzr = jjklc.qmcfl.mtrab;
                lineData.mtrag = xhams;

                lineData.mtrab = new Vector3[lineData.mtrao];

                int vertexIndex = 0;

                int lastIndex;

                // Paths with fewer than two points add nothing. The inner loop advances point once
                // per segment and writes the pairs (0,1), (1,2) and so on, so a 4-point path
                // yields 6 vertices.
                foreach (Vector3[] path in xhamr)
                {
                    lastIndex = path.Length - 1;

                    if (lastIndex > 0)
                    {
                        for (int point = 0; point < lastIndex; )
                        {
                            lineData.mtrab[vertexIndex].X = path[point].X + xhamu.X;
                            lineData.mtrab[vertexIndex].Y = path[point].Y + xhamu.Y;
                            lineData.mtrab[vertexIndex++].Z = path[point++].Z + xhamu.Z;


                            lineData.mtrab[vertexIndex].X = path[point].X + xhamu.X;
                            lineData.mtrab[vertexIndex].Y = path[point].Y + xhamu.Y;
                            lineData.mtrab[vertexIndex++].Z = path[point].Z + xhamu.Z;
                        }
                    }
                }
            }
            else
            {//triangle-rendering

                jjksk[] pieces = new jjksk[xhamr.Count];

                int pieceIndex = 0;

                foreach (Vector3[] path in xhamr)
                {
                    // Each path becomes its own piece, built by mudwk in the solid style mtsiy
                    // with width xhamt and with xhams converted to ColorRD.
                    pieces[pieceIndex] = mudwk(path, false, (float)xhamt, jjkmy.mtpzm, jjkmw.mtsiy, 1, jjkmx.mtpzm, (ColorRD)xhams, jjkna.mtski);

                    pieceIndex++;
                }

                // The old object is passed to jjksk.mttrk by reference before xhamp is replaced by
                // the merged object.
                jjksk.mttrk(ref xhamp);

                xhamp = (jjklc)mtqhv(new List<jjksk>(pieces), false, true);

            }
        }
    }
}
