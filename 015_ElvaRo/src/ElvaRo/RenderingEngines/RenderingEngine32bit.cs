/*
 * Prepares and issues one draw for the object that rbfzb extracts from op, and uploads float and
 * color arrays into constant buffers. rbhme checks the object and picks an optional texture,
 * either from the rbhoj store by index or from the pending rbfuk. It then chooses vertex, pixel
 * and geometry shaders from the object's topology and from which of its arrays are filled, sets
 * shared constants in rbfox, and hands off to rbfzc and rbfzd. The fields rbfvf, rbfvg, rbfvh,
 * rbfvc and rbfvi record what is currently bound on rbfnz, so Set is called only on a change, and
 * every path must update them together with the call. rbqym packs floats into slot 5 and calls
 * rbfze, which converts packed int colors into slot 6; both grow their buffers only when they are
 * too small.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using SharpDX.Mathematics.Interop;
using System;
using System.Diagnostics;
using Device3 = SharpDX.Direct3D11.Device3;
using Buffer = SharpDX.Direct3D11.Buffer;
using Device = SharpDX.Direct3D11.Device;
using DeviceContext = SharpDX.Direct3D11.DeviceContext;
using Texture2D = SharpDX.Direct3D11.Texture2D;

namespace ElvaRo.RenderingEngines
{
    internal partial class RenderingEngine32bit : RenderingEngineBase, tavwt
    {
        /// <summary>
        /// Runs the whole per-object pipeline. Shader and state selection happen inside try,
        /// followed by either an early return or drawing through rbfzc and rbfzd. Any exception is
        /// swallowed after op.rbrfh runs and ro.rbfho is released, and finally unbinds texture
        /// resources and clears rbfuk.
        /// </summary>
        public override void rbhme(tawbn op)
        {
            // A null result from rbfzb or a false result from rbfza ends the call before any
            // device state changes and before the resets at the bottom of the method.
            tavuf ro = rbfzb(op);
            if (ro == null)
                return;

            if (!rbfza(ro))
                return;

            tavur tx = null;
            bool disposeOutsideTx = false;
            // A non-negative rbeke selects a texture by index from rbhoj, and a negative one falls
            // back to rbfuk. Either way disposeOutsideTx is set, which makes finally clear rbfuk,
            // so a texture left in rbfuk serves one call only. A stored object of another type
            // becomes null through the as cast, and the draw then goes untextured.
            if (0 <= ro.rbeke)
            {
                tx = rbhoj.rbhzr(ro.rbeke) as tavur;
                disposeOutsideTx = true;
            }
            else if (rbfuk != null)
            {
                tx = rbfuk;
                disposeOutsideTx = true;
            }
            // Declared outside try so that finally knows whether the texture slots and the sampler
            // were bound and must be unbound.
            bool texturingEnabled = false;
            try
            {
                bool geomShaderEnabled = false;
                bool arraySpecialCase = false;
                // geomShaderEnabled starts true only when rbeoc supplies a positive float under
                // the rbqwg(2790) key and rbfcl's DebugName matches one of two rbqwg strings. A
                // failed lookup leaves lineMult at 0 and therefore false. Branches below may still
                // force it true.
                if (rbeoc != null)
                {
                    float lineMult = 0f;
                    if (rbeoc.rbfds<float>(tawgm.rbqwg(2790), ref lineMult))
                        geomShaderEnabled = 0 < lineMult && rbfcl != null && (rbfcl.DebugName == tawgm.rbqwg(2795) || rbfcl.DebugName == tawgm.rbqwg(2692));
                }

                // The two flags are stored in rbfox as 1 or 0, and rbeis, rbeit and rbeiu are
                // copied unchanged.
                rbfox.rbeiw = ro.rbfky ? 1 : 0;
                rbfox.rbeix = ro.rbfkz ? 1 : 0;

                rbfox.rbeis = ro.rbeis;
                rbfox.rbeit = ro.rbeit;
                rbfox.rbeiu = ro.rbeiu;

                // When rbfjr is present, a PointList binds or unbinds the rbfqq geometry shader
                // according to geomShaderEnabled. A LineListWithAdjacency with rbejy above 1 is
                // handed to rbfyo, which may set both flags through ref.
                if (ro.rbfjr != null)
                {
                    if (ro.rbfkj == PrimitiveTopology.PointList && rbeoc != null)
                    {
                        if (geomShaderEnabled)
                        {
                            // This cache pattern is used throughout: Set is called only when the
                            // cached field differs, and the new shader is then recorded so the
                            // next draw can skip the call.
                            if (rbfvh != rbfqq)
                                rbfnz.GeometryShader.Set(rbfqq);
                            rbfvh = rbfqq;
                        }
                        else if (rbfvh != null)
                        {
                            rbfnz.GeometryShader.Set(null);
                            rbfvh = null;
                        }
                    }
                    else if (ro.rbfkj == PrimitiveTopology.LineListWithAdjacency && 1f < ro.rbejy && ro.rbfjr != null && 0 < ro.rbfjr.Length)
                        rbfyo(ro, ref geomShaderEnabled, ref arraySpecialCase);

                }
                else if (ro.rbfkj == PrimitiveTopology.PointList && rbeoc != null)
                {
                    if (geomShaderEnabled)
                    {
                        if (rbfvh != rbfqq)
                            rbfnz.GeometryShader.Set(rbfqq);
                        rbfvh = rbfqq;
                    }
                    else if (rbfvh != null)
                    {
                        rbfnz.GeometryShader.Set(null);
                        rbfvh = null;
                    }
                }
                else if (ro.rbfkj == PrimitiveTopology.LineListWithAdjacency && 1f < ro.rbejy && ro.rbfjs != null && 0 < ro.rbfjs.Length)
                {
                    // Pixel size line
                    if (ro.rbfko == tavwd.rbgtu)
                    {
                        geomShaderEnabled = true;
                        arraySpecialCase = true;

                        if (rbfvh != rbfqr)
                        {
                            rbfnz.GeometryShader.Set(rbfqr);
                        }
                        rbfvh = rbfqr;

                        if (rbfvf != rbfcr)
                        {
                            rbfnz.VertexShader.Set(rbfcr);
                        }
                        rbfvf = rbfcr;

                    }
                    else if (ro.rbfko == default(tavwd))
                    {
                        geomShaderEnabled = true;
                        arraySpecialCase = true;

                        if (0f < ro.rbejy)
                        {
                            // rbfva holds the value last passed to rbfyr. When rbejy matches it,
                            // the constant buffer rbfot already built for that value is rebound at
                            // slot 12 instead of being rebuilt.
                            if (rbfva != ro.rbejy)
                                rbfyr(ro.rbejy, false);
                            else
                                rbfnz.GeometryShader.SetConstantBuffer(12, rbfot); // Using cached value
                        }

                        // rbfux chooses between the geometry shaders rbfqu and rbfqt.
                        if (rbfux)
                        {
                            if (rbfvh != rbfqu)
                                rbfnz.GeometryShader.Set(rbfqu);
                            rbfvh = rbfqu;
                        }
                        else
                        {
                            if (rbfvh != rbfqt)
                                rbfnz.GeometryShader.Set(rbfqt);
                            rbfvh = rbfqt;
                        }

                        if (rbfvf != rbfcr)
                        {
                            rbfnz.VertexShader.Set(rbfcr);
                        }
                        rbfvf = rbfcr;
                    }

                }

                // Texturing happens only when a texture was found and rbfzx returns false for it.
                // Setting texturingEnabled here makes finally clear slots 0 and 7 and the sampler,
                // even if a later step throws.
                if (tx != null && !rbfzx(tx))
                {
                    texturingEnabled = true;
                    bool pallete = false;
                    bool hasTextureArray = tx.rbiin != null;

                    // The rbfjq kind takes the palette path. It uses rbfdc as the pixel shader and
                    // an anisotropic sampler, and it passes the element count of tx.rbiin in
                    // rbeja, or 0 when rbiin is null.
                    if (ro.rbfjn == tavuf.ppejf.rbfjq)
                    {
                        pallete = true;
                        // With rbfkl positive and rbeiu exactly 0, the shared input layout rbfsv
                        // and the vertex shader rbfqd are used. Otherwise rbfcp is bound and the
                        // input layout is left as it was.
                        if (0 < ro.rbfkl && ro.rbeiu == 0f)
                        {
                            // Shared vertex buffer
                            if (rbfvc != rbfsv)
                                rbfnz.InputAssembler.InputLayout = rbfsv;
                            rbfvc = rbfsv;

                            rbfox.rbeif = new RawColor4(1f, 1f, 1f, 1f);
                            rbfzf(geomShaderEnabled);

                            if (rbfvf != rbfqd)
                                rbfnz.VertexShader.Set(rbfqd);
                            rbfvf = rbfqd;

                        }
                        else
                        {
                            if (rbfvf != rbfcp)
                                rbfnz.VertexShader.Set(rbfcp);
                            rbfvf = rbfcp;
                        }

                        if (rbfvg != rbfdc)
                            rbfnz.PixelShader.Set(rbfdc);
                        rbfvg = rbfdc;

                        rbfox.rbeja = tx.rbiin != null ? (int)tx.rbiin.Length : 0;
                        rbfox.rbeik = tx.rbgkg;
                        rbfox.rbeif = new RawColor4(1f, 1f, 1f, 1f);

                        rbfzf(geomShaderEnabled);

                        // When rbfuf is set, the same buffer rbfon goes to slot 10 of both stages,
                        // as in the untextured branches.
                        if (rbfuf)
                        {
                            rbfnz.VertexShader.SetConstantBuffer(10, rbfon);
                            rbfnz.PixelShader.SetConstantBuffer(10, rbfon);
                        }
                    }
                    else
                    {
                        // For non-palette textures, rbfkl selects rbfcx or rbfcw, and only the
                        // rbfcw case sets the input layout rbfsp. A texture array in rbiin selects
                        // the pixel shader rbfql over rbfdg.
                        if (0 < ro.rbfkl)
                        {
                            if (rbfvf != rbfcx)
                                rbfnz.VertexShader.Set(rbfcx);
                            rbfvf = rbfcx;
                        }
                        else
                        {
                            if (rbfvf != rbfcw)
                                rbfnz.VertexShader.Set(rbfcw);
                            rbfvf = rbfcw;

                            if (rbfvc != rbfsp)
                                rbfnz.InputAssembler.InputLayout = rbfsp;
                            rbfvc = rbfsp;
                        }

                        if (hasTextureArray)
                        {
                            if (rbfvg != rbfql)
                                rbfnz.PixelShader.Set(rbfql);
                            rbfvg = rbfql;
                        }
                        else
                        {
                            if (rbfvg != rbfdg)
                                rbfnz.PixelShader.Set(rbfdg);
                            rbfvg = rbfdg;
                        }
                    }

                    // The view left in rbfem by the previous textured draw is handed to rbhzt and
                    // then replaced by a view made for this texture.
                    RenderingEngineBase.rbhzt(ref rbfem);

                    rbfoz.CheckFormatSupport(tx.rbfbk.Description.Format);
                    SharpDX.Direct3D11.ShaderResourceViewDescription ddd = new ShaderResourceViewDescription();

                    ddd.Buffer.ElementCount = 1;
                    ddd.Buffer.ElementOffset = 0;
                    ddd.Buffer.ElementWidth = hasTextureArray ? 1 : (int)4;
                    ddd.Buffer.FirstElement = 0;

                    Texture2D tex = tx.rbfbk;

                    // A multisampled texture cannot be read through a plain Texture2D view, so
                    // rbfzl resolves it into a texture passed back by ref. Writing that texture
                    // into tx.rbfbk keeps the replacement with tx.
                    if (1 < tex.Description.SampleDescription.Count)
                    {
                        // Resolve MSAA 2D texture.

                        rbfzl(ref tex);

                        ddd.Dimension = SharpDX.Direct3D.ShaderResourceViewDimension.Texture2D;

                        tx.rbfbk = tex; // Replaced
                    }
                    else
                    {
                        ddd.Dimension = SharpDX.Direct3D.ShaderResourceViewDimension.Texture2D;
                    }

                    // The view uses the format of the possibly resolved texture and exposes only
                    // its top mip, level 0.
                    ddd.Format = tex.Description.Format;
                    ddd.Texture2D.MipLevels = 1;
                    ddd.Texture2D.MostDetailedMip = 0;

                    rbfem = new SharpDX.Direct3D11.ShaderResourceView(rbfoz, tex, ddd);


                    // With a texture array the view goes to slot 7 and slot 0 is left alone, while
                    // finally clears both slots regardless.
                    const int TEXTURE_SLOT_TEXTURE = 0;
                    const int TEXTURE_SLOT_TABLE = 7;
                    rbfnz.PixelShader.SetShaderResource(hasTextureArray ? TEXTURE_SLOT_TABLE : TEXTURE_SLOT_TEXTURE, rbfem);

                    // rbfzg rebuilds the sampler when it is missing, disposed or built with the
                    // other filter: anisotropic for palette textures and MinMagMipLinear
                    // otherwise. Alternating palette and plain draws therefore rebuild it every
                    // time.
                    if (rbfoj == null || rbfoj.IsDisposed || rbfoj.Description.Filter != (pallete ? SharpDX.Direct3D11.Filter.Anisotropic : SharpDX.Direct3D11.Filter.MinMagMipLinear))
                        rbfzg(pallete);

                    // rbfvi caches the bound sampler. finally sets it back to null after
                    // unbinding, so the next textured draw always rebinds.
                    if (rbfvi != rbfoj)
                        rbfnz.PixelShader.SetSampler(0, rbfoj);
                    rbfvi = rbfoj;

                    // rbfze uploads the rbiin colors to slot 6, and rbfve records tx.rbgfl and
                    // tx.rbgfm; without an array both are 0. rbfve is then copied into rbfoq,
                    // which is bound as pixel constant buffer 1.
                    if (tx.rbiin != null)
                    {
                        rbfze(tx.rbiin);

                        rbfve.rbgey = tx.rbgfl;
                        rbfve.rbgez = tx.rbgfm;
                    }
                    else
                    {
                        rbfve.rbgey = 0;
                        rbfve.rbgez = 0;
                    }

                    rbfnz.UpdateSubresource(ref rbfve, rbfoq);
                    rbfnz.PixelShader.SetConstantBuffer(1, rbfoq);

                    // Textured draws pass tx.rbgkg as the first value and a zero PointFloat. The
                    // untextured call below passes 1 and the streaming offset instead.
                    rbfyq(tx.rbgkg, new PointFloat(), geomShaderEnabled, ro.rbfkk, 1f, rbfug, 0);
                }
                else
                {
                    // In the untextured shader choice, the first filled array wins, in the order
                    // rbfju, rbfjv, rbfjw, rbfjt, rbfjx. The rbfkl and rbfjn cases come next, then
                    // rbfjs, then a nonzero rbgfc, and then the default.
                    if (ro.rbfju != null && 0 < ro.rbfju.Length)
                    {
                        // With rbfkl positive, a white rbeif and a transparent black rbeig are set
                        // before rbfzf, and rbfqc becomes the vertex shader. rbfuf then selects
                        // pixel shader rbfdb with slot 10 bound, or rbfdf without it.
                        if (0 < ro.rbfkl)
                        {
                            rbfox.rbeif = new RawColor4(1f, 1f, 1f, 1f);
                            rbfox.rbeig = new RawColor4(0f, 0f, 0f, 0f);

                            rbfzf(geomShaderEnabled);

                            if (rbfvf != rbfqc)
                                rbfnz.VertexShader.Set(rbfqc);
                            rbfvf = rbfqc;

                            if (rbfuf)
                            {
                                if (rbfvg != rbfdb)
                                    rbfnz.PixelShader.Set(rbfdb);
                                rbfvg = rbfdb;

                                rbfnz.VertexShader.SetConstantBuffer(10, rbfon);
                                rbfnz.PixelShader.SetConstantBuffer(10, rbfon);
                            }
                            else
                            {
                                if (rbfvg != rbfdf)
                                    rbfnz.PixelShader.Set(rbfdf);
                                rbfvg = rbfdf;
                            }
                        }
                        else
                        {
                            rbfzf(geomShaderEnabled);

                            // With rbfuf set, rbfug chooses rbfco and rbfdb over rbfcl and rbfdf,
                            // and slot 10 is bound in both cases. Without rbfuf the pair is always
                            // rbfcl and rbfdf.
                            if (rbfuf)
                            {
                                if (!rbfug)
                                {
                                    if (rbfvf != rbfcl)
                                        rbfnz.VertexShader.Set(rbfcl);
                                    rbfvf = rbfcl;

                                    if (rbfvg != rbfdf)
                                        rbfnz.PixelShader.Set(rbfdf);
                                    rbfvg = rbfdf;
                                }
                                else
                                {
                                    if (rbfvf != rbfco)
                                        rbfnz.VertexShader.Set(rbfco);
                                    rbfvf = rbfco;

                                    if (rbfvg != rbfdb)
                                        rbfnz.PixelShader.Set(rbfdb);
                                    rbfvg = rbfdb;
                                }
                                rbfnz.VertexShader.SetConstantBuffer(10, rbfon);
                                rbfnz.PixelShader.SetConstantBuffer(10, rbfon);
                            }
                            else
                            {

                                if (rbfvf != rbfcl)
                                    rbfnz.VertexShader.Set(rbfcl);
                                rbfvf = rbfcl;

                                if (rbfvg != rbfdf)
                                    rbfnz.PixelShader.Set(rbfdf);
                                rbfvg = rbfdf;
                            }
                        }
                    }
                    else if (ro.rbfjv != null && 0 < ro.rbfjv.Length)
                    {
                        rbfzf(geomShaderEnabled);

                        if (rbfuf)
                        {
                            if (rbfvf != rbfco)
                                rbfnz.VertexShader.Set(rbfco);
                            rbfvf = rbfco;

                            if (rbfvg != rbfdb)
                                rbfnz.PixelShader.Set(rbfdb);
                            rbfvg = rbfdb;

                            rbfnz.VertexShader.SetConstantBuffer(10, rbfon);
                            rbfnz.PixelShader.SetConstantBuffer(10, rbfon);
                        }
                        else
                        {
                            if (rbfvf != rbfcl)
                                rbfnz.VertexShader.Set(rbfcl);
                            rbfvf = rbfcl;

                            if (rbfvg != rbfdf)
                                rbfnz.PixelShader.Set(rbfdf);
                            rbfvg = rbfdf;
                        }
                    }
                    else if (ro.rbfjw != null && 0 < ro.rbfjw.Length)
                    {
                        // rbfjw draws bind the geometry shader rbfqr only when geomShaderEnabled
                        // is true. Otherwise they unbind any geometry shader left from an earlier
                        // draw.
                        rbfzf(geomShaderEnabled);
                        if (geomShaderEnabled)
                        {
                            if (rbfvh != rbfqr)
                                rbfnz.GeometryShader.Set(rbfqr);
                            rbfvh = rbfqr;
                        }
                        else if (rbfvh != null)
                        {
                            rbfnz.GeometryShader.Set(null);
                            rbfvh = null;
                        }

                        if (rbfvf != rbfcl)
                            rbfnz.VertexShader.Set(rbfcl);
                        rbfvf = rbfcl;

                        if (rbfvg != rbfdf)
                            rbfnz.PixelShader.Set(rbfdf);
                        rbfvg = rbfdf;

                    }//Conditional Strip line
                    else if (ro.rbfjt != null && 0 < ro.rbfjt.Length && ro.rbfjx == null)
                    {
                        // When rbfjz is set, rbfqx, rbfda and rbfdj are bound and rbfor goes to
                        // geometry slot 4. geomShaderEnabled is forced true, so the unbinding
                        // after this chain leaves rbfqx bound.
                        if (ro.rbfjz)
                        {
                            if (rbfvh != rbfqx)
                                rbfnz.GeometryShader.Set(rbfqx);
                            rbfvh = rbfqx;

                            if (rbfvf != rbfda)
                                rbfnz.VertexShader.Set(rbfda);
                            rbfvf = rbfda;

                            if (rbfvg != rbfdj)
                                rbfnz.PixelShader.Set(rbfdj);
                            rbfvg = rbfdj;

                            if (rbfuf)
                            {
                                // rbeig takes rbfui.rbihq scaled from bytes to 0..1, so a channel
                                // of 255 becomes 1.0 and one of 51 becomes 0.2. Without rbfuf it
                                // is all zeros.
                                rbfox.rbeig = new RawColor4((float)rbfui.rbihq.R / 255f, (float)rbfui.rbihq.G / 255f, (float)rbfui.rbihq.B / 255f, (float)rbfui.rbihq.A / 255f);
                            }
                            else
                            {
                                rbfox.rbeig = new RawColor4();
                            }

                            geomShaderEnabled = true;
                            rbfzf(geomShaderEnabled);

                            if (rbfvh != null)
                                rbfnz.GeometryShader.SetConstantBuffer(4, rbfor);
                        }
                        else
                        {
                            rbfzf(geomShaderEnabled);

                            // When rbfkl is positive, an rbeiu of 0 uses the shared rbfsv layout
                            // with rbfqd, and a nonzero rbeiu uses rbfqc with the current layout.
                            // Without rbfkl, geomShaderEnabled chooses between rbfcl and rbfcv.
                            if (0 < ro.rbfkl)
                            {
                                if (ro.rbeiu == 0f)
                                {
                                    // Shared vertex buffer
                                    if (rbfvc != rbfsv)
                                        rbfnz.InputAssembler.InputLayout = rbfsv;
                                    rbfvc = rbfsv;

                                    if (rbfvf != rbfqd)
                                        rbfnz.VertexShader.Set(rbfqd);
                                    rbfvf = rbfqd;
                                }
                                else
                                {
                                    if (rbfvf != rbfqc)
                                        rbfnz.VertexShader.Set(rbfqc);
                                    rbfvf = rbfqc;
                                }
                            }
                            else if (geomShaderEnabled)
                            {
                                if (rbfvf != rbfcl)
                                    rbfnz.VertexShader.Set(rbfcl);
                                rbfvf = rbfcl;
                            }
                            else
                            {
                                if (rbfvf != rbfcv)
                                    rbfnz.VertexShader.Set(rbfcv);
                                rbfvf = rbfcv;
                            }

                            if (rbfvg != rbfdf)
                                rbfnz.PixelShader.Set(rbfdf);
                            rbfvg = rbfdf;
                        }
                    }
                    else if (ro.rbfjx != null && 0 < ro.rbfjx.Length)
                    {
                        // rbeif is set from rbiey(ro.rbfkc) only for the span through rbfzf and
                        // the shader binds. It is then restored to white so later draws do not
                        // inherit it.
                        rbfox.rbeif = rbiey(ro.rbfkc);

                        rbhnr(tavuz.rbglu, true);
                        rbhnr(tavuz.rbgoz, true);

                        rbfzf(geomShaderEnabled);

                        if (rbfvf != rbfct)
                            rbfnz.VertexShader.Set(rbfct);
                        rbfvf = rbfct;

                        if (rbfvg != rbfdf)
                            rbfnz.PixelShader.Set(rbfdf);
                        rbfvg = rbfdf;

                        rbfox.rbeif = new RawColor4(1f, 1f, 1f, 1f);
                    }
                    else if (0 < ro.rbfkl && ro.rbfjn == tavuf.ppejf.rbfjq)
                    {
                        // When no array matched, the rbfjq kind with rbfkl positive reuses the
                        // shared layout rbfsv and rbfqd, with rbfdj as the pixel shader.
                        rbfzf(geomShaderEnabled);

                        if (rbfvc != rbfsv)// Shared vertex buffer
                            rbfnz.InputAssembler.InputLayout = rbfsv;
                        rbfvc = rbfsv;

                        if (rbfvf != rbfqd)
                            rbfnz.VertexShader.Set(rbfqd);
                        rbfvf = rbfqd;

                        if (rbfvg != rbfdj)
                            rbfnz.PixelShader.Set(rbfdj);
                        rbfvg = rbfdj;
                    }
                    else if (0 < ro.rbfkl && ro.rbfjn != tavuf.ppejf.rbfjp && ro.rbfjn != tavuf.ppejf.rbfjr && ro.rbfjn != tavuf.ppejf.rbfjs)
                    {
                        // Any other rbfjn with rbfkl positive, apart from rbfjp, rbfjr and rbfjs,
                        // takes rbfqc with rbfdj.
                        rbfzf(geomShaderEnabled);

                        if (rbfvf != rbfqc)
                            rbfnz.VertexShader.Set(rbfqc);
                        rbfvf = rbfqc;

                        if (rbfvg != rbfdj)
                            rbfnz.PixelShader.Set(rbfdj);
                        rbfvg = rbfdj;
                    }
                    else if (ro.rbfjs != null)
                    {
                        // rbfjs, reached only when no earlier case matched, is drawn without a
                        // geometry shader, so any bound one is removed. The shaders are rbfcr and
                        // rbfdd.
                        if (rbfvh != null)
                        {
                            rbfnz.GeometryShader.Set(null);
                            rbfvh = null;
                        }

                        if (rbfvf != rbfcr)
                            rbfnz.VertexShader.Set(rbfcr);
                        rbfvf = rbfcr;

                        if (rbfvg != rbfdd)
                            rbfnz.PixelShader.Set(rbfdd);
                        rbfvg = rbfdd;

                        rbfzf(geomShaderEnabled);
                    }
                    else if (ro.rbgfc != 0)
                    {
                        // A nonzero rbgfc selects rbfqh and rbfqp, and this branch does not call
                        // rbfzf.
                        if (rbfvf != rbfqh)
                            rbfnz.VertexShader.Set(rbfqh);
                        rbfvf = rbfqh;

                        if (rbfvg != rbfqp)
                            rbfnz.PixelShader.Set(rbfqp);
                        rbfvg = rbfqp;
                    }
                    else
                    {
                        // In the default case, arraySpecialCase keeps the vertex shader chosen
                        // earlier. Otherwise rbfkl picks rbfcs or rbfcq.
                        if (!arraySpecialCase)
                        {
                            if (0 < ro.rbfkl)
                            {
                                if (rbfvf != rbfcs)
                                    rbfnz.VertexShader.Set(rbfcs);
                                rbfvf = rbfcs;
                            }
                            else
                            {
                                if (rbfvf != rbfcq)
                                    rbfnz.VertexShader.Set(rbfcq);
                                rbfvf = rbfcq;
                            }
                        }

                        if (rbfvg != rbfdd)
                            rbfnz.PixelShader.Set(rbfdd);
                        rbfvg = rbfdd;
                    }

                    PointFloat nspace_for_streaming;
                    // Only LineList and LineStrip get the rbfnv offset, and every other topology
                    // uses (0,0).
                    if (ro.rbfkj == PrimitiveTopology.LineList || ro.rbfkj == PrimitiveTopology.LineStrip)
                    {
                        nspace_for_streaming = rbfnv;
                    }
                    else
                    {
                        nspace_for_streaming = new PointFloat();
                    }

                    PointFloat fff = nspace_for_streaming;
                    // When rbfpq is false and the rasterizer state rbfoo has antialiased lines
                    // enabled, the offset is zeroed even for lines. Such a LineStrip therefore
                    // passes (0,0) whatever rbfnv holds.
                    if (!rbfpq && rbfoo.Description.IsAntialiasedLineEnabled)
                    {
                        fff.X = 0f;
                        fff.Y = 0f;
                    }

                    // Untextured draws pass 1, the offset, the object's rbejy and its rbgfc.
                    rbfyq(1f, fff, geomShaderEnabled, ro.rbfkk, ro.rbejy, rbfug, ro.rbgfc);
                }

                // Any geometry shader left bound from a previous draw is removed when this draw
                // does not use one. Branches that forced geomShaderEnabled true skip this step.
                if (!geomShaderEnabled)
                {
                    if (rbfvh != null)
                    {
                        rbfnz.GeometryShader.Set(null);
                        rbfvh = null;
                    }
                }

                // With rbfkk or rbfkm at zero, an object that has any of the listed arrays is not
                // drawn: rbfuk is cleared and the call returns, while finally still unbinds
                // textures. Returning here also skips the rbeik and rbeif resets at the end.
                if (ro.rbfkk == 0 || ro.rbfkm == 0)
                {
                    if (ro.rbfjr != null || ro.rbfjp != null || ro.rbfju != null || ro.rbfjt != null || ro.rbfjx != null || ro.rbfjv != null || ro.rbfjw != null)
                    {

                        if (disposeOutsideTx)
                            tx = null;

                        rbfuk = null;
                        return;
                    }
                }

                if (texturingEnabled)
                {
                    // Because && binds tighter than ||, the skip applies to textured objects that
                    // either have rbfjr with rbfkl equal to 0, or have any of rbfju, rbfjx, rbfjv
                    // or rbfjw whatever rbfkl is.
                    if (ro.rbfkl == 0 && ro.rbfjr != null || (ro.rbfju != null || ro.rbfjx != null || ro.rbfjv != null || ro.rbfjw != null))
                    {
                        if (disposeOutsideTx)
                            tx = null;

                        rbfuk = null;
                        rbfve.rbgey = 0;
                        rbfve.rbgez = 0;

                        return;
                    }
                }


                bool num;
                // rbfzc decides whether the draw goes ahead and outputs the flag that rbfzd needs.
                // A false result returns without drawing.
                if (!rbfzc(ro, out num))
                {
                    return;
                }
                rbfzd(ro, num);
            }
            catch (System.Exception)
            {
                // Any exception during setup or drawing is swallowed. op.rbrfh is called, ro.rbfho
                // is given to tavul.rbfni and then set to null, and the resets after finally still
                // run because nothing is rethrown.
                op.rbrfh();


                tavul.rbfni(ro.rbfho);
                ro.rbfho = null;
            }
            finally
            {
                // This unbinding runs on every exit once texturing began, including early returns
                // and exceptions, so no texture view stays in slot 0 or 7 for the next draw. rbfvi
                // is nulled to match the unbound sampler.
                if (texturingEnabled)
                {
                    rbfnz.VertexShader.SetShaderResource(0, null);

                    rbfnz.PixelShader.SetSampler(0, null);
                    rbfvi = null;
                    rbfnz.PixelShader.SetShaderResource(0, null);
                    rbfnz.PixelShader.SetShaderResource(7, null);

                    // rbfve is only zeroed in memory. The zeros reach the GPU at the next
                    // UpdateSubresource.
                    rbfve.rbgey = 0;
                    rbfve.rbgez = 0;
                }

                if (disposeOutsideTx)
                {
                    tx = null;
                    rbfuk = null;
                }

            }

            // These lines are reached after a full draw or a caught exception, but not after the
            // early returns. rbeik goes back to 1 and rbeif to opaque white.
            rbfox.rbeik = 1f;
            rbfox.rbeif = new RawColor4(1f, 1f, 1f, 1f);
        }





        /// <summary>
        /// Uploads p_vertex as the X components of RawVector4 entries to constant slot 5, with Y, Z
        /// and W left at 0, and sends color through rbfze to slot 6. rbeja in rbfox receives the
        /// largest p_vertex length seen so far, not the current one.
        /// </summary>
        public override void rbqym(float[] p_vertex, int[] color)
        {
            RawVector4[] p = new RawVector4[p_vertex.Length];
            int num2; // Local buffer size

            for (int i = 0; i < p_vertex.Length; i++)
            {
                p[i].X = p_vertex[i];
            }

            // Each RawVector4 takes 16 bytes, so 10 floats need 160 bytes. rbgad may adjust that
            // size through ref before it is compared with the existing buffer.
            num2 = 16 * p_vertex.Length;

            rbgad(ref num2);

            // The buffer is recreated only when it is missing or smaller than needed, so it never
            // shrinks and a larger earlier buffer is reused.
            if (rbfou == null || rbfou.Description.SizeInBytes < num2)
            {
                RenderingEngineBase.rbhzt(ref rbfou);
                rbfou = new SharpDX.Direct3D11.Buffer(rbfoz, num2, ResourceUsage.Dynamic, BindFlags.ConstantBuffer, CpuAccessFlags.Write, ResourceOptionFlags.None, num2);
            }

            rbfze(color);

            // rbfow only grows: after calls with 20 values and then 8, rbeja stays 20.
            if (p_vertex.Length > rbfow)
                rbfow = p_vertex.Length;

            rbfox.rbeja = rbfow;

            // Locking on rbfnz serializes this upload and binding with any other code that locks
            // the same context.
            lock (rbfnz)
            {
                this.UpdateCpuWritableBuffer(rbfou, p);
                rbfnz.VertexShader.SetConstantBuffer(5, rbfou);
                rbfnz.PixelShader.SetConstantBuffer(5, rbfou);
            }
        }


        /// <summary>
        /// Converts packed int colors into 16-byte RawVector4 entries in rbfov and binds that
        /// buffer to slot 6 of the vertex and pixel stages. rbfov is recreated only when it is
        /// missing or smaller than 16 times the color count.
        /// </summary>
        private void rbfze(int[] color)
        {
            // Buffer initialization
            int num = 16 * color.Length;
            if (rbfov == null || rbfov.Description.SizeInBytes < num)
            {
                RenderingEngineBase.rbhzt(ref rbfov);
                rbfov = new SharpDX.Direct3D11.Buffer(rbfoz, num, ResourceUsage.Dynamic, BindFlags.ConstantBuffer, CpuAccessFlags.Write, ResourceOptionFlags.None, num);
            }

            RawVector4[] data = new RawVector4[color.Length];
            for (int num2 = 0; num2 < color.Length; num2++)
            {
                // Color4(int) splits the packed value into four channels in the 0..1 range, and
                // ToArray lists them R, G, B, A. Taking indexes 2, 1, 0, 3 swaps the first and
                // third, so a value whose low byte and high byte are 255 and whose middle bytes
                // are 0 gives (0, 0, 1, 1).
                float[] array2 = new Color4(color[num2]).ToArray();
                data[num2] = new RawVector4(array2[2], array2[1], array2[0], array2[3]);
            }

            lock (rbfnz)
            {
                this.UpdateCpuWritableBuffer(rbfov, data);
                rbfnz.VertexShader.SetConstantBuffer(6, rbfov);
                rbfnz.PixelShader.SetConstantBuffer(6, rbfov);
            }
        }

    }
}
