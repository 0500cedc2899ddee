/*
 * Supplies the engine's Direct2D solid brushes, draws a colored, textured rectangle through
 * Direct3D 11 limited by the current clip rectangle, finds the largest supported multisample
 * count, and adds up a triangle's scaled cross product. mtrtj fills a four-vertex triangle-strip
 * quad and hands it to mtrty. mtrty binds only the pipeline state that differs from the engine's
 * cached copies, draws, then unbinds the sampler and texture. The nested classes hold the state
 * for per-index work: circle-segment and grid geometry, index lists, copies into vertex arrays,
 * and one oriented shape placed between each pair of points.
 */
using ElvaRo.RenderingDefinitions;
using SharpDX;
using SharpDX.Direct3D11;
using System;
using System.Runtime;
using DirectWriteFactory = SharpDX.DirectWrite.Factory;

namespace ElvaRo.RenderingEngine
{
    internal partial class jjklj : RenderingEngineBase, jjknq
    {
        #region class members

        /// <summary>
        /// Returns the single cached brush in mtrof, creating it on first use and recoloring it on
        /// later calls. Every caller therefore shares one brush, and a color set here changes the
        /// brush that earlier callers still hold. If no brush is created, mtrof stays null, null is
        /// returned, and the next call tries again.
        /// </summary>
        [TargetedPatchingOptOut("Testing")]
        private SharpDX.Direct2D1.SolidColorBrush mtrtv(ColorRD color)
        {
            SharpDX.Direct2D1.SolidColorBrush brush;
            if (mtrof == null)
            {
                // The bool result of mtrtw is not checked. The out brush, which is null when mtrne
                // is false, is cached as it is.
                mtrtw(mtrmx, color, out brush);
                mtrof = brush;
            }
            else
            {
                brush = mtrof;
                // jjkop.mtsua converts ColorRD into the Direct2D color type, the same conversion
                // mtrtw applies when it creates the brush.
                brush.Color = jjkop.mtsua(color);
            }
            return brush;
        }

        /// <summary>
        /// Allocate a new solid brush with the given color.
        /// </summary>
        /// <param name="red"></param>
        /// <param name="green"></param>
        /// <param name="blue"></param>
        /// <param name="alpha"></param>
        /// <returns></returns>
        private SharpDX.Direct2D1.SolidColorBrush mtrtw(int red, int green, int blue, int alpha)
            => mtrne
               ? new SharpDX.Direct2D1.SolidColorBrush(mtrmz, new SharpDX.Mathematics.Interop.RawColor4(red, green, blue, alpha))
               : null;

        /// <summary>
        /// Allocate a new solid brush with the given color.
        /// </summary>
        /// <param name="factory"></param>
        /// <param name="color"></param>
        /// <param name="brush"></param>
        /// <returns></returns>
        private bool mtrtw(DirectWriteFactory factory, ColorRD color, out SharpDX.Direct2D1.SolidColorBrush brush)
        {
            // When mtrne is false no brush is made: the out value is null and the result is false.
            if (!mtrne)
            {
                brush = null;
                return false;
            }

            brush = new SharpDX.Direct2D1.SolidColorBrush(mtrmz, jjkop.mtsua(color));
            // True only for a live brush; a disposed brush still comes back through the out
            // parameter.
            return (brush != null) && !brush.IsDisposed;
        }

        /// <summary>
        /// Render a textured quadrilateral with the given color
        /// </summary>
        /// <param name="image"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="quad"></param>
        /// <param name="color"></param>
        /// <param name="restoreClip"></param>
        private void mtrtj(jjksx image, int x, int y, int width, int height, ref jjklc quad, ColorRD color, bool restoreClip = true)
        {
            // Check and manage our GPU state.
            if (mtrny == null && mtrfd != null)
            {
                // The blend state is created once, on the first call with a device, and is shared
                // by every later draw.
                mtrny = new BlendState(mtrfd, mtrnx);
            }

            // mtssf packs the color into the int that is stored in each of the four vertices
            // below.
            int source = color.mtssf();

            jjklo texture = image as jjklo;
            // Nothing is drawn for an image that isn't a jjklo, for a texture without its mtqro
            // resource, or when there is no device. The blend state above may already have been
            // created by the time this returns.
            if ((texture == null) || (texture.mtqro == null) || (mtrfd == null))
            {
                return;
            }

            // mtrnw is the shared view description that mtrty uses when it first creates a quad's
            // shader resource view. Its format must match this texture before that happens.
            mtrnw.Format = texture.mtsas;

            // A triangle strip of four vertices gives two triangles that cover the rectangle.
            int vertexCount = 4;

            // A passed-in quad is reused; a null one is created here and handed back through the
            // ref parameter so the caller can keep it. Topology, input layout (mtrit), mtraq of 24
            // and the vertex count are set only at creation.
            if (quad == null)
            {
                quad = new jjklc(this);
                quad.mtran = SharpDX.Direct3D.PrimitiveTopology.TriangleStrip;
                quad.mtqzs = mtrit;
                quad.mtraq = 24;
                quad.mtrao = vertexCount;
                quad.mtqzt = new jjkjh[vertexCount];
            }
            else if ((quad.mtqzt == null) || (quad.mtqzt.Length != vertexCount))
            {
                quad.mtqzt = new jjkjh[vertexCount];
            }

            // mttzr and mttzs give the largest U and V. The smallest stay 0 unless that maximum
            // differs from 1.
            float maxU = texture.mttzr;
            float maxV = texture.mttzs;
            float minU = 0.0f;
            float minV = 0.0f;

            // When maxU isn't 1, minU becomes maxU divided by width plus one. For example, maxU
            // 0.5 and width 99 give minU 0.005, so the left edge no longer samples at exactly 0. V
            // is handled the same way with height.
            if (maxU != 1.0f)
            {
                minU = maxU / (width + 1);
            }

            if (maxV != 1.0f)
            {
                minV = maxV / (height + 1);
            }

            // Create the quadrilateral from two triangles in a triangle strip.
            quad.mtqzt[0] = new jjkjh(x, y, 0.0f, 1.0f, source, minU, minV);
            // The vertices sit in strip order: 0 at (x, y), 1 at (x+width, y), 2 at (x, y+height),
            // 3 at (x+width, y+height). This makes triangles 0-1-2 and 1-2-3, which share the
            // diagonal. Writing slot 2 before slot 1 does not change that order.
            quad.mtqzt[2] = new jjkjh(x, y + height, 0.0f, 1.0f, source, minU, maxV);
            quad.mtqzt[1] = new jjkjh(x + width, y, 0.0f, 1.0f, source, maxU, minV);
            quad.mtqzt[3] = new jjkjh(x + width, y + height, 0.0f, 1.0f, source, maxU, maxV);

            // The texture is attached through mtqag, which mtrty reads when it creates the quad's
            // shader resource view. mtqib is then called with false; mtrty calls it again with
            // true.
            quad.mttrl = true;
            quad.mtqag = texture;
            mtqib(ref quad, false);

            // mttdu returns the current clip rectangle. An empty one leaves the area as the full
            // rectangle; otherwise RectangleRD.mtsnm combines the clip and the area.
            RectangleRD clip = mttdu();
            RectangleRD area = new RectangleRD(x, y, width, height);

            if (!clip.IsEmpty)
            {
                area = RectangleRD.mtsnm(clip, area);
            }

            // Drawing is skipped when the resulting area is empty; otherwise mttdv installs the
            // area before mtrty draws. Afterwards the earlier rectangle is put back when
            // restoreClip is true, even if it was empty. A caller that passes false keeps the
            // drawn area installed.
            if (!area.IsEmpty)
            {
                mttdv(area);
                mtrty(quad);
            }

            // Restore the original scissors rectangle.
            if (restoreClip)
                mttdv(clip);
        }

        private void mtrtx(ColorRD color)
        {
        }

        /// <summary>
        /// Render a textured shape. This is responsible for making an invoking the DirectX API calls to transform and render the shape.
        /// </summary>
        /// <param name="shape"></param>
        private void mtrty(jjksk shape)
        {
            // Only jjklc shapes are drawn; any other shape returns without touching the device
            // context.
            jjklc quad = shape as jjklc;
            if (quad == null)
            {
                return;
            }

            // Check and manage our GPU state.
            if (mtrlf != quad.mtran)
            {
                // Each pipeline setting is compared with the engine's cached last-bound value
                // (mtrlf, mtrlg, mtrlj, mtrlk, mtrlm, mtrln) and set on mtred only when it
                // differs. Repeated draws of the same kind therefore skip redundant calls. The
                // cache must stay in step with what is really bound, or a needed binding will be
                // skipped.
                mtred.InputAssembler.PrimitiveTopology = quad.mtran;
                mtrlf = quad.mtran;
            }
            if (mtrlg != quad.mtqzs)
            {
                mtred.InputAssembler.InputLayout = quad.mtqzs;
                mtrlg = quad.mtqzs;
            }
            mtrov(0.0f, new PointFloat(), false, quad.mtrao, 1.0f, true, 0);
            if (mtrlj != mtqta)
            {
                mtred.VertexShader.Set(mtqta);
                mtrlj = mtqta;
            }

            if (mtrlk != mtrnq)
            {
                mtred.PixelShader.Set(mtrnq);
                mtrlk = mtrnq;
            }

            if (mtrlm != mtrnr)
            {
                mtred.PixelShader.SetSampler(0, mtrnr);
                mtrlm = mtrnr;
            }

            if (mtrln != mtrny)
            {
                mtred.OutputMerger.SetBlendState(mtrny);
                mtrln = mtrny;
            }

            DepthStencilStateDescription depthDesc = jjkli.mtrdo(mtrem);

            mtrqj(ref depthDesc, jjkmg.mtshi);
            // Ensures that our quad has a shader resource view available.

            mtqib(ref quad, true);
            mtron(quad, true);
            // The shader resource view is created once per quad, from the attached texture's mtqro
            // and the shared mtrnw description, and is kept on the quad for later draws. A later
            // format change in mtrnw does not affect a quad that already has a view.
            if (quad.mtrat == null)
            {
                quad.mtrat = new ShaderResourceView(mtrfd, quad.mtqag.mtqro, mtrnw);
            }

            // The texture goes to pixel-shader slot 1 and the constant buffer mtrns to slot 2; the
            // sampler was bound at slot 0 above.
            mtred.PixelShader.SetShaderResource(1, quad.mtrat);

            mtred.PixelShader.SetConstantBuffer(2, mtrns);

            // A geometry shader recorded as bound is cleared, because this path draws with only
            // vertex and pixel shaders.
            if (mtrll != null)
            {
                mtred.GeometryShader.Set(null);
                mtrll = null;
            }
            // Draws mtrao vertices, starting at vertex 0.
            mtred.Draw(quad.mtrao, 0);

            // After drawing, the sampler and texture slots are cleared so the view does not stay
            // bound. mtrlm is reset so the next call sees a mismatch and binds the sampler again.
            // Otherwise mtrlm would still equal mtrnr, and the next draw would run with no sampler
            // bound.
            mtred.PixelShader.SetSampler(0, null);
            mtred.PixelShader.SetShaderResource(1, null);
            mtrlm = null;
        }

        /// <summary>
        /// Starts from m_uiAntiAliasFactor and keeps doubling the sample count while the device
        /// reports at least one quality level for format mtrff at the doubled count. The assignment
        /// inside the call doubles count before it is tested, so the final halving returns the last
        /// count that passed. Trace: factor 2, 4 supported, 8 not: count reaches 8, the loop
        /// breaks, and 4 is returned. If 4 already fails, 2 comes back.
        /// </summary>
        private uint mtrtz()
        {
            int count = (int)m_uiAntiAliasFactor;

            while (mtrfd is SharpDX.Direct3D11.Device device)
            {
                SharpDX.DXGI.Format format = mtrff;

                int quality = count * 2;
                if (device.CheckMultisampleQualityLevels(format, count = quality) <= 0)
                    break;
            }

            return (uint)(count / 2);
        }

        #endregion

        #region class methods

        /// <summary>
        /// Adds to the running normal sums the cross product of the triangle's two edges taken from
        /// the first vertex, scaled by -1 over its squared length. Example: vertices (0,0,0),
        /// (1,0,0), (0,1,0) give edges (1,0,0) and (0,1,0), cross (0,0,1), squared length 1, so
        /// (0,0,-1) is added. A degenerate triangle adds zeros. The triangle is skipped entirely
        /// when either edge's Y is negative infinity.
        /// </summary>
        private static void mtrua<TVertex>(int firstIndex, int secondIndex, int thirdIndex, ref float normalX, ref float normalY, ref float normalZ, ref lhknx<TVertex> vertices) where TVertex : jjksh, jjkjb
        {
            Vector3 origin = vertices.mtqqq[firstIndex].muelu;
            Vector3 second = vertices.mtqqq[secondIndex].muelu;
            float edge1X = second.X - origin.X;
            float edge1Y = second.Y - origin.Y;
            float edge1Z = second.Z - origin.Z;
            Vector3 third = vertices.mtqqq[thirdIndex].muelu;
            float edge2X = third.X - origin.X;
            float edge2Y = third.Y - origin.Y;
            float edge2Z = third.Z - origin.Z;

            if (edge1Y != float.NegativeInfinity && edge2Y != float.NegativeInfinity)
            {
                float crossX = edge1Y * edge2Z - edge1Z * edge2Y;
                float crossY = edge1Z * edge2X - edge1X * edge2Z;
                float crossZ = edge1X * edge2Y - edge1Y * edge2X;
                float lengthSquared = crossX * crossX + crossY * crossY + crossZ * crossZ;
                if (lengthSquared != 0f)
                {
                    float scale = -1f / lengthSquared;
                    crossX *= scale;
                    crossY *= scale;
                    crossZ *= scale;
                }
                normalX = normalX + crossX;
                normalY = normalY + crossY;
                normalZ = normalZ + crossZ;
            }
        }

        #endregion

        #region class structs

        /// <summary>
        /// Pairs a float key (mtrvn) with an int index (mtrae) and sorts by key in descending
        /// order. An item with key 5 compared to one with 3 returns -1, so it sorts first. The
        /// other object must be an lhklz, or the cast throws.
        /// </summary>
        internal class lhklz : System.IComparable
        {
            #region class members

            public float mtrvn;
            public int mtrae;

            #endregion

            #region class methods

            public lhklz(float value, int index)
            {
                mtrvn = value;
                mtrae = index;
            }

            int System.IComparable.CompareTo(object other)
            {
                lhklz otherItem = (lhklz)other;

                if (otherItem.mtrvn < mtrvn)
                {
                    return -1;
                }
                if (otherItem.mtrvn == mtrvn)
                {
                    return 0;
                }
                return 1;
            }

            #endregion
        }

        /// <summary>
        /// A plain holder of an int, a float and a flag that starts true.
        /// </summary>
        private class lhkmb
        {
            #region class members

            public int mtqlq;
            public float mtqls;
            public bool mtqlr = true;

            #endregion
        }

        /// <summary>
        /// Holds one shared instance, ai, whose two methods cast an object to jjklc and throw
        /// InvalidCastException for any other type. The static aj and ak fields hold converters of
        /// the same shape.
        /// </summary>
        [Serializable]
        private sealed class p
        {
            #region class members

            public static Converter<object, jjklc> aj;
            public static Converter<object, jjklc> ak;
            public static readonly p ai = new p();

            #endregion class members

            #region class methods

            internal jjklc mtrwa(object item)
            {
                return (jjklc)item;
            }

            internal jjklc mtrwb(object item)
            {
                return (jjklc)item;
            }

            #endregion class methods
        }

        private sealed class lhkmf
        {
            #region class members

            public jjklj mtqmi;
            public System.Threading.ManualResetEvent mtrwc;

            #endregion

            #region class methods

            /// <summary>
            /// Run on a thread, this stores that thread's dispatcher on the engine's mtrld, signals
            /// mtrwc, then runs the dispatcher loop, which blocks until the dispatcher is shut
            /// down. The store must come before Set so that a thread waiting on the event finds
            /// mtrld assigned. Set must come before Run because Run does not return while the loop
            /// is active.
            /// </summary>
            internal void mtrwd()
            {
                mtqmi.mtrld = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                mtrwc.Set();
                System.Windows.Threading.Dispatcher.Run();
            }

            #endregion
        }

        private sealed class lhkmg
        {
            #region class members

            public string mtrwe;

            #endregion

            #region class methods

            /// <summary>
            /// True when text contains mtrwe, using string.Contains's ordinal, case-sensitive
            /// match. A null text throws NullReferenceException and a null mtrwe throws
            /// ArgumentNullException.
            /// </summary>
            internal bool mtrwf(string text)
            {
                return text.Contains(mtrwe);
            }

            #endregion
        }

        private sealed class lhkmh
        {
            #region class members

            public string mtrwe;
            #endregion class members

            #region class methods

            /// <summary>
            /// Same substring test as lhkmg, against this object's own mtrwe.
            /// </summary>
            internal bool mtrwf(string text)
            {
                return text.Contains(mtrwe);
            }

            #endregion class methods
        }

        /// <summary>
        /// mtrwg is the row stride and mtrwh the row count of the vertex grid in mtqnf. Columns
        /// below mtrwi take a new value from mtrwj.
        /// </summary>
        private sealed class lhkmi
        {
            #region class members

            public int mtrwg;
            public jjklc mtqnf;
            public int mtrwh;
            public int mtrwi;
            public float[] mtrwj;
            #endregion class members

            #region class methods

            /// <summary>
            /// Moves one column's Y values up by one row: row i's Y is written into row i-1,
            /// ascending, so each row is read before it is overwritten, and row 0's old value drops
            /// off. The last row then gets mtrwj[column] when column &lt; mtrwi; otherwise it keeps
            /// its value. Trace with mtrwg 3, mtrwh 4, column 1: indices 4→1, 7→4, 10→7, then
            /// mtrwj[1] goes into 10. mtqzy is used when present, otherwise mtqzu.
            /// </summary>
            internal void mtrwk(int column)
            {
                for (int i = 1; i < mtrwh; i++)
                {
                    int sourceIndex = i * mtrwg + column;
                    int targetIndex = (i - 1) * mtrwg + column;
                    if (mtqnf.mtqzy != null)
                    {
                        mtqnf.mtqzy[targetIndex].mtpzl.Y = mtqnf.mtqzy[sourceIndex].mtpzl.Y;
                    }
                    else
                    {
                        mtqnf.mtqzu[targetIndex].mtpzl.Y = mtqnf.mtqzu[sourceIndex].mtpzl.Y;
                    }
                }
                if (column < mtrwi)
                {
                    int sourceIndex = (mtrwh - 1) * mtrwg + column;
                    if (mtqnf.mtqzy != null)
                    {
                        mtqnf.mtqzy[sourceIndex].mtpzl.Y = mtrwj[column];
                    }
                    else
                    {
                        mtqnf.mtqzu[sourceIndex].mtpzl.Y = mtrwj[column];
                    }
                }
            }

            #endregion class methods
        }

        /// <summary>
        /// mtqni is the angle step, mtqnj the segment count, (mtqnk, mtqnm) the centre, mtqnl the
        /// radius, and mtqnp and mtqno the two heights. mtqnn receives six vertices per segment,
        /// and mtqmk is passed by ref to every vertex constructor.
        /// </summary>
        private sealed class lhkmj
        {
            #region class members

            public double mtqni;
            public int mtqnj;
            public float mtqnk;
            public float mtqnl;
            public float mtqnm;
            public bool mtqns;
            public jjkjc[] mtqnn;
            public float mtqnp;
            public int mtqmk;
            public float mtqno;
            #endregion class members

            #region class methods
            /// <summary>
            /// Segment s runs from angle s*mtqni to (s+1)*mtqni. The last segment's end angle is
            /// forced to 0, so its final rim point is exactly the start point of segment 0. With
            /// mtqnj 4, segment 3 runs from -mtqni to 0. Slots 6s to 6s+5 receive a flat triangle
            /// of the centre and two rim points, and a triangle joining the centre at the other
            /// height to the same rim points.
            /// </summary>
            internal void mtqnr(int segment)
            {
                double angle = (segment + 1) * mtqni;
                if (segment == mtqnj - 1)
                {
                    angle = 0;
                }
                float previousX = mtqnk + (float)(Math.Cos(angle - mtqni) * mtqnl);
                float previousZ = mtqnm + (float)(Math.Sin(angle - mtqni) * mtqnl);
                float currentX = mtqnk + (float)(Math.Cos(angle) * mtqnl);
                float currentZ = mtqnm + (float)(Math.Sin(angle) * mtqnl);
                int i = segment * 6;
                // mtqns chooses the heights. True puts the flat triangle and rim at mtqnp and the
                // second centre at mtqno; false does the reverse. The vertex order flips with it
                // (centre, current, previous versus centre, previous, current).
                if (mtqns)
                {
                    mtqnn[i++] = new jjkjc(mtqnk, mtqnp, mtqnm, ref mtqmk);
                    mtqnn[i++] = new jjkjc(currentX, mtqnp, currentZ, ref mtqmk);
                    mtqnn[i++] = new jjkjc(previousX, mtqnp, previousZ, ref mtqmk);
                    mtqnn[i++] = new jjkjc(mtqnk, mtqno, mtqnm, ref mtqmk);
                    mtqnn[i++] = new jjkjc(previousX, mtqnp, previousZ, ref mtqmk);
                    mtqnn[i++] = new jjkjc(currentX, mtqnp, currentZ, ref mtqmk);
                }
                else
                {
                    mtqnn[i++] = new jjkjc(mtqnk, mtqno, mtqnm, ref mtqmk);
                    mtqnn[i++] = new jjkjc(previousX, mtqno, previousZ, ref mtqmk);
                    mtqnn[i++] = new jjkjc(currentX, mtqno, currentZ, ref mtqmk);
                    mtqnn[i++] = new jjkjc(mtqnk, mtqnp, mtqnm, ref mtqmk);
                    mtqnn[i++] = new jjkjc(currentX, mtqno, currentZ, ref mtqmk);
                    mtqnn[i++] = new jjkjc(previousX, mtqno, previousZ, ref mtqmk);
                }
            }

            #endregion class methods
        }

        private sealed class lhkmk
        {
            #region class members

            public double mtqni;
            public int mtqnj;
            public float mtqnk;
            public float mtqnl;
            public float mtqnm;
            public jjkjc[] mtqnn;
            public float mtqno;
            public int mtqmk;
            public float mtqnp;
            #endregion class members

            #region class methods
            /// <summary>
            /// Same construction as lhkmj with mtqns false: a flat triangle at mtqno, then the
            /// centre at mtqnp joined to the same rim points, using the same closing-angle rule.
            /// </summary>
            internal void mtqnr(int segment)
            {
                double angle = (segment + 1) * mtqni;
                if (segment == mtqnj - 1)
                {
                    angle = 0;
                }
                float previousX = mtqnk + (float)(Math.Cos(angle - mtqni) * mtqnl);
                float previousZ = mtqnm + (float)(Math.Sin(angle - mtqni) * mtqnl);
                float currentX = mtqnk + (float)(Math.Cos(angle) * mtqnl);
                float currentZ = mtqnm + (float)(Math.Sin(angle) * mtqnl);
                int i = segment * 6;
                mtqnn[i++] = new jjkjc(mtqnk, mtqno, mtqnm, ref mtqmk);
                mtqnn[i++] = new jjkjc(previousX, mtqno, previousZ, ref mtqmk);
                mtqnn[i++] = new jjkjc(currentX, mtqno, currentZ, ref mtqmk);
                mtqnn[i++] = new jjkjc(mtqnk, mtqnp, mtqnm, ref mtqmk);
                mtqnn[i++] = new jjkjc(currentX, mtqno, currentZ, ref mtqmk);
                mtqnn[i++] = new jjkjc(previousX, mtqno, previousZ, ref mtqmk);
            }

            #endregion class methods
        }

        private sealed class lhkml
        {
            #region class members

            public double mtqni;
            public int mtqnj;
            public float mtqnk;
            public float mtqnl;
            public float mtqnm;
            public jjkjc[] mtqnn;
            public float mtqno;
            public int mtqmk;
            public float mtqnp;
            #endregion class members

            #region class methods
            /// <summary>
            /// Writes twelve vertices to slots 12s to 12s+11: a wedge at mtqno, two triangles
            /// forming the side quad between the rim points at mtqno and mtqnp, and a wedge at
            /// mtqnp. The two wedges use opposite vertex orders (centre, previous, current versus
            /// centre, current, previous). The last segment again ends at angle 0.
            /// </summary>
            internal void mtqnq(int segment)
            {
                double angle = (segment + 1) * mtqni;
                if (segment == mtqnj - 1)
                {
                    angle = 0;
                }
                float previousX = mtqnk + (float)(Math.Cos(angle - mtqni) * mtqnl);
                float previousZ = mtqnm + (float)(Math.Sin(angle - mtqni) * mtqnl);
                float currentX = mtqnk + (float)(Math.Cos(angle) * mtqnl);
                float currentZ = mtqnm + (float)(Math.Sin(angle) * mtqnl);
                int i = segment * 12;
                mtqnn[i++] = new jjkjc(mtqnk, mtqno, mtqnm, ref mtqmk);
                mtqnn[i++] = new jjkjc(previousX, mtqno, previousZ, ref mtqmk);
                mtqnn[i++] = new jjkjc(currentX, mtqno, currentZ, ref mtqmk);
                mtqnn[i++] = new jjkjc(previousX, mtqno, previousZ, ref mtqmk);
                mtqnn[i++] = new jjkjc(previousX, mtqnp, previousZ, ref mtqmk);
                mtqnn[i++] = new jjkjc(currentX, mtqnp, currentZ, ref mtqmk);
                mtqnn[i++] = new jjkjc(currentX, mtqno, currentZ, ref mtqmk);
                mtqnn[i++] = new jjkjc(previousX, mtqno, previousZ, ref mtqmk);
                mtqnn[i++] = new jjkjc(currentX, mtqnp, currentZ, ref mtqmk);
                mtqnn[i++] = new jjkjc(mtqnk, mtqnp, mtqnm, ref mtqmk);
                mtqnn[i++] = new jjkjc(currentX, mtqnp, currentZ, ref mtqmk);
                mtqnn[i++] = new jjkjc(previousX, mtqnp, previousZ, ref mtqmk);
            }

            #endregion class methods
        }

        private sealed class lhkmm
        {
            #region class members

            public jjklc mtqnf;
            public jjklc mtqql;
            public int mtqqm;
            public double mtqqn;
            #endregion class members

            #region class methods
            /// <summary>
            /// Copies X and Y (mtpzo, mtpzp) at index from mtqql's mtqzv into mtqnf's, and stores
            /// mttvd of the source's mtpzj with mtqqm and mtqqn. Both arrays need the index in
            /// range.
            /// </summary>
            internal void mtqqo(int index)
            {
                mtqnf.mtqzv[index].mtpzo = mtqql.mtqzv[index].mtpzo;
                mtqnf.mtqzv[index].mtpzp = mtqql.mtqzv[index].mtpzp;
                mtqnf.mtqzv[index].mtpzj = mttvd(mtqql.mtqzv[index].mtpzj, mtqqm, mtqqn);
            }

            /// <summary>
            /// The same copy for mtqzy, taking all three position components.
            /// </summary>
            internal void mtqqp(int index)
            {
                mtqnf.mtqzy[index].mtpzl.X = mtqql.mtqzy[index].mtpzl.X;
                mtqnf.mtqzy[index].mtpzl.Y = mtqql.mtqzy[index].mtpzl.Y;
                mtqnf.mtqzy[index].mtpzl.Z = mtqql.mtqzy[index].mtpzl.Z;
                mtqnf.mtqzy[index].mtpzj = mttvd(mtqql.mtqzy[index].mtpzj, mtqqm, mtqqn);
            }

            #endregion class methods
        }

        /// <summary>
        /// mtrwl holds one cell array per column, mtrwm is the vertex row stride and mtrwt the
        /// number of rows read. mtrwq and mtrwr bound the quads that get indices. mtrwn selects
        /// where mtpzj comes from and mtrwo is the shared value. mtrwp asks for copies in mtrwv and
        /// mtrww, mtrwy flips the winding, and mtrws requests the second index list mtrwz.
        /// </summary>
        private sealed class lhkmn
        {
            #region class members

            public jjkof[][] mtrwl;
            public int mtrwm;
            public jjkmm mtrwn;
            public int mtrwo;
            public bool mtrwp;
            public int mtrwq;
            public int mtrwr;
            public bool mtrws;
            public int mtrwt;
            public jjkjh[] mtrwu;
            public PointFloat[] mtrwv;
            public int[] mtrww;
            public uint[] mtrwx;
            public bool mtrwy;
            public uint[] mtrwz;
            #endregion class members

            #region class methods
            /// <summary>
            /// Pins the column's cell array and walks it with a pointer, one cell per row for mtrwt
            /// rows. That array must hold at least mtrwt cells, because the pointer is not
            /// range-checked. Row i writes vertex column + i*mtrwm. Each call touches only its own
            /// column's vertices and index slots.
            /// </summary>
            internal unsafe void mtrxa(int column)
            {
                fixed (jjkof* start = mtrwl[column])
                {
                    jjkof* cell = start;
                    for (int i = 0; i < mtrwt; i++)
                    {
                        int vertexIndex = column + (i * mtrwm);
                        float x = cell->mtpzo;
                        float y = cell->mtpzp;
                        mtrwu[vertexIndex].mtpzo = x;
                        mtrwu[vertexIndex].mtpzp = y;
                        mtrwu[vertexIndex].mtpzs.Y = (float)cell->mtpzn;
                        // mtrbe and mtsie give every vertex mtrwo, and mtsid copies the cell's own
                        // value; any other mode leaves mtpzj as it was.
                        switch (mtrwn)
                        {
                            case jjkmm.mtrbe:
                            case jjkmm.mtsie:
                                mtrwu[vertexIndex].mtpzj = mtrwo;
                                break;
                            case jjkmm.mtsid:
                                mtrwu[vertexIndex].mtpzj = cell->mtpzj;
                                break;
                        }
                        if (mtrwp)
                        {
                            mtrwv[vertexIndex].X = x;
                            mtrwv[vertexIndex].Y = y;
                            mtrww[vertexIndex] = cell->mtpzj;
                        }
                        // Let a = i*mtrwm+column, b = a+1, c = a+mtrwm and d = c+1. Six indices go
                        // from slot (column + i*mtrwq)*6. The unflipped order is (a,b,c),(c,b,d);
                        // mtrwy gives (a,c,b),(c,d,b), the opposite winding. Example: mtrwm 4,
                        // mtrwq 3, column 1, row 2 gives a 9, b 10, c 13, d 14, written from slot
                        // 42.
                        if (column < mtrwq && i < mtrwr)
                        {
                            int indexBase = ((column + (i * mtrwq)) * 6);
                            mtrwx[indexBase] = (uint)((i * mtrwm) + column);
                            mtrwx[indexBase + 3] = (uint)(((i + 1) * mtrwm) + column);
                            if (mtrwy)
                            {
                                mtrwx[indexBase + 2] = (uint)((i * mtrwm) + column + 1);
                                mtrwx[indexBase + 1] = (uint)(((i + 1) * mtrwm) + column);
                                mtrwx[indexBase + 5] = (uint)((i * mtrwm) + column + 1);
                                mtrwx[indexBase + 4] = (uint)(((i + 1) * mtrwm) + column + 1);
                            }
                            else
                            {
                                mtrwx[indexBase + 1] = (uint)((i * mtrwm) + column + 1);
                                mtrwx[indexBase + 2] = (uint)(((i + 1) * mtrwm) + column);
                                mtrwx[indexBase + 4] = (uint)((i * mtrwm) + column + 1);
                                mtrwx[indexBase + 5] = (uint)(((i + 1) * mtrwm) + column + 1);
                            }
                            // mtrwz splits the same quad along the a-to-d diagonal:
                            // (a,b,d),(a,d,c) unflipped, and (a,d,b),(a,c,d) with mtrwy.
                            if (mtrws)
                            {
                                mtrwz[indexBase] = (uint)((i * mtrwm) + column);
                                mtrwz[indexBase + 3] = (uint)((i * mtrwm) + column);
                                if (mtrwy)
                                {
                                    mtrwz[indexBase + 2] = (uint)((i * mtrwm) + column + 1);
                                    mtrwz[indexBase + 1] = (uint)(((i + 1) * mtrwm) + column + 1);
                                    mtrwz[indexBase + 5] = (uint)(((i + 1) * mtrwm) + column + 1);
                                    mtrwz[indexBase + 4] = (uint)(((i + 1) * mtrwm) + column);
                                }
                                else
                                {
                                    mtrwz[indexBase + 1] = (uint)((i * mtrwm) + column + 1);
                                    mtrwz[indexBase + 2] = (uint)(((i + 1) * mtrwm) + column + 1);
                                    mtrwz[indexBase + 4] = (uint)(((i + 1) * mtrwm) + column + 1);
                                    mtrwz[indexBase + 5] = (uint)(((i + 1) * mtrwm) + column);
                                }
                            }
                        }
                        ++cell;

                    }
                }
            }

            #endregion class methods
        }

        private sealed class lhkmo
        {
            #region class members

            public PointFloat[] mtqmb;
            public int[] mtqng;
            public jjkje[] mtqmd;

            #endregion class members

            #region class methods

            /// <summary>
            /// Copies the point's X and Y and its int into mtqmd[index]; all three arrays need the
            /// index in range.
            /// </summary>
            internal void mtqmg(int index)
            {
                mtqmd[index].mtpzo = mtqmb[index].X;
                mtqmd[index].mtpzp = mtqmb[index].Y;
                mtqmd[index].mtpzj = mtqng[index];
            }

            #endregion class methods
        }

        private sealed class lhkmp
        {
            #region class members

            public PointFloat[] mtqmb;
            public float[] mtrxb;
            public jjkjf[] mtqmd;

            #endregion class members

            #region class methods

            /// <summary>
            /// Writes the point into mtpzl's X and Y, leaving Z as it was, and the float into
            /// mtpzn.
            /// </summary>
            internal void mtqmg(int index)
            {
                mtqmd[index].mtpzl.X = mtqmb[index].X;
                mtqmd[index].mtpzl.Y = mtqmb[index].Y;
                mtqmd[index].mtpzn = mtrxb[index];
            }

            #endregion class methods
        }

        /// <summary>
        /// State shared by the segment builders: the points mtqmh, the engine, mtqmj (passed twice
        /// as mtqhp's first two arguments) and mtqmk (passed twice as its last two).
        /// </summary>
        private sealed class lhkmq
        {
            #region class members

            public Vector3[] mtqmh;
            public jjklj mtqmi;
            public float mtqmj;
            public int mtqmk;
            #endregion class members
        }

        /// <summary>
        /// Pairs the value passed as mtqhp's fourth argument with the shared lhkmq.
        /// </summary>
        private sealed class lhkmr
        {
            #region class members

            public int mtqml;
            public lhkmq mtqmm;
            #endregion class members
        }

        private sealed class lhkms
        {
            #region class members

            public jjksk[] mtqmn;
            public lhkmr mtqmo;
            #endregion class members

            #region class methods

            /// <summary>
            /// Places one shape between points index and index+1, so index runs up to the point
            /// count minus two. mtqhp builds the shape with the segment's length, and the result is
            /// cast to jjklc. The translation moves the shape to the midpoint. Yaw atan2(x,z) and
            /// pitch acos(y)+π/2 turn it toward the direction; straight up (0,1,0) gives yaw 0 and
            /// pitch π/2. Both matrices go to mtqke, and the result fills slot index.
            /// </summary>
            internal void mtqmp(int index)
            {
                Vector3 start = mtqmo.mtqmm.mtqmh[index];
                Vector3 direction = mtqmo.mtqmm.mtqmh[index + 1] - mtqmo.mtqmm.mtqmh[index];
                jjklc segment = (jjklc)mtqmo.mtqmm.mtqmi.mtqhp(mtqmo.mtqmm.mtqmj, mtqmo.mtqmm.mtqmj, direction.Length(), mtqmo.mtqml, 1, mtqmo.mtqmm.mtqmk, mtqmo.mtqmm.mtqmk);
                Matrix translation = Matrix.Translation(start + direction / 2);
                Vector3 axis = new Vector3(direction.X, direction.Y, direction.Z);
                axis.Normalize();
                float yaw = (float)Math.Atan2(axis.X, axis.Z);
                float pitch = (float)(Math.Acos(axis.Y) + 0.5 * Math.PI);
                Matrix rotation = Matrix.RotationYawPitchRoll(yaw, pitch, 0);
                mtqmo.mtqmm.mtqmi.mtqke(ref segment, ref rotation, ref translation);
                mtqmn[index] = segment;
            }

            #endregion class methods
        }

        private sealed class lhkmt
        {
            #region class members

            public jjksi[] mtqmq;
            public jjksk[] mtqmn;
            public lhkmr mtqmr;
            #endregion class members

            #region class methods

            /// <summary>
            /// The same placement for separate pairs: shape index joins mtqmq elements 2*index and
            /// 2*index+1, so n shapes need 2n points.
            /// </summary>
            internal void mtqms(int index)
            {
                Vector3 start = mtqmq[index * 2].mtpzl;
                Vector3 direction = mtqmq[index * 2 + 1].mtpzl - mtqmq[index * 2].mtpzl;
                jjklc segment = (jjklc)mtqmr.mtqmm.mtqmi.mtqhp(mtqmr.mtqmm.mtqmj, mtqmr.mtqmm.mtqmj, direction.Length(), mtqmr.mtqml, 1, mtqmr.mtqmm.mtqmk, mtqmr.mtqmm.mtqmk);
                Matrix translation = Matrix.Translation(start + direction / 2);
                Vector3 axis = new Vector3(direction.X, direction.Y, direction.Z);
                axis.Normalize();
                float yaw = (float)Math.Atan2(axis.X, axis.Z);
                float pitch = (float)(Math.Acos(axis.Y) + 0.5 * Math.PI);
                Matrix rotation = Matrix.RotationYawPitchRoll(yaw, pitch, 0);
                mtqmr.mtqmm.mtqmi.mtqke(ref segment, ref rotation, ref translation);
                mtqmn[index] = segment;
            }

            #endregion class methods
        }

        /// <summary>
        /// Same role as lhkmr: the fourth mtqhp argument plus the shared lhkmq.
        /// </summary>
        private sealed class lhkmu
        {
            #region class members

            public int mtqml;
            public lhkmq mtqmt;

            #endregion class members
        }

        private sealed class lhkmv
        {
            #region class members

            public jjksk[] mtqmn;
            public lhkmu mtqmu;

            #endregion class members

            #region class methods

            /// <summary>
            /// Pairs come from mtqmh at 2*index and 2*index+1. The translation is taken before
            /// direction is normalized in place. Reversing those steps would place the shape at
            /// start plus half a unit vector rather than at the midpoint.
            /// </summary>
            internal void mtqmv(int index)
            {
                int i = index * 2;
                Vector3 start = mtqmu.mtqmt.mtqmh[i];
                Vector3 direction = mtqmu.mtqmt.mtqmh[i + 1] - start;
                jjklc segment = (jjklc)mtqmu.mtqmt.mtqmi.mtqhp(mtqmu.mtqmt.mtqmj, mtqmu.mtqmt.mtqmj, direction.Length(), mtqmu.mtqml, 1, mtqmu.mtqmt.mtqmk, mtqmu.mtqmt.mtqmk);
                Matrix translation = Matrix.Translation(start + direction / 2);
                direction.Normalize();
                float yaw = (float)Math.Atan2(direction.X, direction.Z);
                float pitch = (float)(Math.Acos(direction.Y) + 0.5 * Math.PI);
                Matrix rotation = Matrix.RotationYawPitchRoll(yaw, pitch, 0);
                mtqmu.mtqmt.mtqmi.mtqke(ref segment, ref rotation, ref translation);
                mtqmn[index] = segment;
            }

            #endregion class methods
        }

        private sealed class lhkmw
        {
            #region class members

            public jjksi[] mtqmq;
            public jjksk[] mtqmn;
            public lhkmu mtqmw;

            #endregion class members

            #region class methods

            /// <summary>
            /// Same as lhkmt, reading the shared state through lhkmu.
            /// </summary>
            internal void mtqmx(int index)
            {
                Vector3 start = mtqmq[index * 2].mtpzl;
                Vector3 direction = mtqmq[index * 2 + 1].mtpzl - mtqmq[index * 2].mtpzl;
                jjklc segment = (jjklc)mtqmw.mtqmt.mtqmi.mtqhp(mtqmw.mtqmt.mtqmj, mtqmw.mtqmt.mtqmj, direction.Length(), mtqmw.mtqml, 1, mtqmw.mtqmt.mtqmk, mtqmw.mtqmt.mtqmk);
                Matrix translation = Matrix.Translation(start + direction / 2);
                Vector3 axis = new Vector3(direction.X, direction.Y, direction.Z);
                axis.Normalize();
                float yaw = (float)Math.Atan2(axis.X, axis.Z);
                float pitch = (float)(Math.Acos(axis.Y) + 0.5 * Math.PI);
                Matrix rotation = Matrix.RotationYawPitchRoll(yaw, pitch, 0);
                mtqmw.mtqmt.mtqmi.mtqke(ref segment, ref rotation, ref translation);
                mtqmn[index] = segment;
            }

            #endregion class methods
        }

        /// <summary>
        /// Points with one ColorRD each, the engine and a float, shared by the per-point writers.
        /// </summary>
        private sealed class lhkmx
        {
            #region class members

            public Vector3[] mtqmh;
            public ColorRD[] mtqmy;
            public jjklj mtqmi;
            public float mtqmj;
            #endregion class members
        }

        private sealed class lhkmy
        {
            #region class members

            public jjksi[] mtqmd;
            public lhkmx mtqmm;
            #endregion class members

            #region class methods

            /// <summary>
            /// Writes point index's position and packed color into mtqmd; mtqmy needs an entry for
            /// every index used.
            /// </summary>
            internal void mtqmz(int index)
            {
                mtqmd[index].mtpzl = mtqmm.mtqmh[index];
                mtqmd[index].mtpzj = mtqmm.mtqmy[index].mtssf();
            }

            #endregion class methods
        }

        private sealed partial class lhkmz
        {
            #region class members

            /// <summary>
            /// mtqml, the pairs in mtqmq and the output array mtqmn mirror the segment builders
            /// above, with mtqmo as the shared lhkmx.
            /// </summary>
            public int mtqml;
            public jjksi[] mtqmq;
            public jjksk[] mtqmn;
            public lhkmx mtqmo;
            #endregion class members
        }
        #endregion
    }
}
