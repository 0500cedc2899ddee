/*
 * Sets up and issues the Direct3D 11 draw for one render item. xwzdk picks a texture and then
 * selects the vertex, pixel and geometry shaders, input layout, sampler and constant buffers that
 * match the item's data. It hands the prepared item to ceibs and ceibt and resets per-draw state
 * in its finally block. Fields fcwjj, fcwjk, fcwjl, fcwjg and fcwjm mirror the shaders, input
 * layout and sampler currently bound on context fcwax, so each Set call is issued only when the
 * wanted object differs. xwzdl and ceibv upload float values and packed colors into dynamic
 * constant buffers bound at slots 5 and 6 of both the vertex and pixel stages.
 */
using SharpDX.Direct3D11;
using SharpDX.Direct3D;
using SharpDX.DXGI;
using SharpDX;
using System;
using System.Drawing;
using System.Linq;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX.Mathematics.Interop;
using BlendStateDescription = SharpDX.Direct3D11.BlendStateDescription;
using SamplerStateDescription = SharpDX.Direct3D11.SamplerStateDescription;
using Device = SharpDX.Direct3D11.Device;
using DeviceContext = SharpDX.Direct3D11.DeviceContext;
using PointF = System.Drawing.PointF;
using Resource = SharpDX.Direct3D11.Resource;
using Buffer = SharpDX.Direct3D11.Buffer;

internal partial class gtaqm : ElvaRo.RenderingEngine.RenderingEngineBase, gtast
{
    /// <summary>
    /// Group items go to ceibu. Other items are filtered by ceibr and ceibq, then either take the
    /// textured path or one of several untextured branches. Both paths end in a ceibe call, then
    /// ceibs and ceibt draw. Returns at the three early checks leave fcwio and the fcwbv resets at
    /// the end untouched. Later returns inside the try still run the finally block but skip the
    /// resets after it.
    /// </summary>
    public override void xwzdk(gtanv item)
    {
        var groupItem = item as gtaqe;
        if (groupItem != null)
        {
            this.ceibu(groupItem);
            return;
        }
        // A null result from ceibr means there is nothing to draw. The method leaves before any
        // device state or fcwio is touched.
        var drawData = this.ceibr(item);
        if (drawData == null)
        {
            return;
        }
        if (!this.ceibq(drawData))
        {
            return;
        }
        // A non-negative apfkh selects a texture through fcvvv.dujux. If that object is not a
        // gtaqr, texture stays null even though releaseTexture is true. A negative index falls
        // back to the pending texture in fcwio.
        var texture = default(gtaqr);
        var releaseTexture = false;
        if (0 <= drawData.apfkh)
        {
            texture = this.fcvvv.dujux(drawData.apfkh) as gtaqr;
            releaseTexture = true;
        }
        else if (this.fcwio != null)
        {
            texture = this.fcwio;
            releaseTexture = true;
        }
        // textureBound is set only on the textured path. The finally block uses it to clear shader
        // resource slots 0, 1 and 7 and sampler 0, even when an exception or early return
        // interrupts the draw.
        var textureBound = false;
        try
        {
            var useGeometryShader = false;
            var skipVertexShader = false;
            if (this.fcvxz != null)
            {
                // useGeometryShader needs three things: the lookup in fcvxz succeeds, the returned
                // value is above zero, and vertex shader fcwcz has one of the two debug names. If
                // the lookup fails, settingValue is not used and the flag stays false.
                var settingValue = 0.0f;
                if (this.fcvxz.btnhg(gtbbp.ljpln(25988), ref settingValue))
                {
                    useGeometryShader = 0.0f < settingValue && this.fcwcz != null && (this.fcwcz.DebugName == gtbbp.ljpln(26513) || this.fcwcz.DebugName == gtbbp.ljpln(26506));
                }
            }
            // Per-item values are copied into the shared constant data fcwbv, with booleans stored
            // as 1 or 0. Later branches add fields to the same block.
            this.fcwbv.havlo = drawData.fsnpo ? 1 : 0;
            this.fcwbv.havlp = drawData.fsnpp ? 1 : 0;
            this.fcwbv.havlj = drawData.apflc;
            this.fcwbv.havlk = drawData.apfld;
            this.fcwbv.havll = drawData.apfle;
            // Only point lists switch between geometry shader fcweo and none here. For other
            // topologies the geometry stage is left as it is until a later branch or the check
            // after the branches clears it.
            if (drawData.apflr == PrimitiveTopology.PointList && this.fcvxz != null)
            {
                if (useGeometryShader)
                {
                    // fcwjl must always match what was last set on the geometry stage. Code that
                    // binds a shader without updating the mirror field would make later
                    // comparisons skip a needed Set.
                    if (this.fcwjl != this.fcweo)
                    {
                        this.fcwax.GeometryShader.Set(this.fcweo);
                        this.fcwjl = this.fcweo;
                    }
                }
                else
                {
                    if (this.fcwjl != null)
                    {
                        this.fcwax.GeometryShader.Set(null);
                        this.fcwjl = null;
                    }
                }
            }
            // The textured path is taken only for a non-null texture for which ceicw returns
            // false. Otherwise drawing continues down the untextured branches with no texture
            // bound.
            if (texture != null && !this.ceicw(texture))
            {
                textureBound = true;

                var anisotropic = false;
                // A palette array on the texture picks palette pixel shader fcweh. It also moves
                // the view to slot 7 and sets the element width to 1 instead of 4.
                var hasPalette = texture.krven != null;

                // Mode yffdn is the only case that asks for an anisotropic sampler. Every other
                // mode gets MinMagMipLinear.
                if (drawData.apfmj == gtaqf.okowx.yffdn)
                {
                    anisotropic = true;
                    // Both tests must hold: apfng is positive and apfle is exactly 0.0. Then input
                    // layout fcwgs and vertex shader fcwdn are used, with white color in havkz.
                    // Any nonzero apfle falls through to vertex shader fcwdh instead.
                    if (0 < drawData.apfng && drawData.apfle == 0.0f)
                    {
                        if (this.fcwjg != this.fcwgs)
                        {
                            this.fcwax.InputAssembler.InputLayout = this.fcwgs;
                            this.fcwjg = this.fcwgs;
                        }
                        this.fcwbv.havkz = new RawColor4(1.0f, 1.0f, 1.0f, 1.0f);
                        this.ceibw(useGeometryShader);
                        if (this.fcwjj != this.fcwdn)
                        {
                            this.fcwax.VertexShader.Set(this.fcwdn);
                            this.fcwjj = this.fcwdn;
                        }
                    }
                    else if (this.fcwjj != this.fcwdh)
                    {
                        this.fcwax.VertexShader.Set(this.fcwdh);
                        this.fcwjj = this.fcwdh;
                    }
                    // fcwii decides between the two pixel shaders and also gates the second
                    // texture below.
                    var pixelShader = this.fcwii ? this.fcwdy : this.fcwdx;
                    if (this.fcwjk != pixelShader)
                    {
                        this.fcwax.PixelShader.Set(pixelShader);
                        this.fcwjk = pixelShader;
                    }
                    // A second texture is looked up only when fcwii is set and apfmz is
                    // non-negative. The object is kept only if it is a gtaqr.
                    var secondTexture = this.fcwii && 0 <= drawData.apfmz ? this.fcvvv.dujux(drawData.apfmz) as gtaqr : null;
                    var hasSecondTexture = secondTexture != null;
                    // The previous view in fcwcm is passed to hnqcv on every call before any new
                    // view is made. If no new view is created, slot 1 is bound to null and havln
                    // becomes 0.
                    ElvaRo.RenderingEngine.RenderingEngineBase.hnqcv(ref this.fcwcm);
                    if (hasSecondTexture)
                    {
                        if (!ceicw(secondTexture))
                        {
                            this.fcwcm = this.ceidu(secondTexture);
                        }
                    }

                    this.fcwax.PixelShader.SetShaderResource(1, this.fcwcm);
                    this.fcwbv.havln = this.fcwcm != null ? 1 : 0;

                    // havls carries the palette length, or 0 without a palette. havle scales krvev
                    // by fcwij, so for example krvev 2 and fcwij 0.5 give 1.0.
                    this.fcwbv.havls = texture.krven != null ? texture.krven.Length : 0;
                    this.fcwbv.havle = texture.krvev * this.fcwij;
                    this.fcwbv.havkz = new RawColor4(1.0f, 1.0f, 1.0f, 1.0f);

                    this.ceibw(useGeometryShader);

                    // When fcwih is set, buffer fcwbl is bound at slot 10 of both the vertex and
                    // pixel stages.
                    if (this.fcwih)
                    {
                        this.fcwax.VertexShader.SetConstantBuffer(10, this.fcwbl);
                        this.fcwax.PixelShader.SetConstantBuffer(10, this.fcwbl);
                    }
                }
                else
                {
                    // For modes other than yffdn, a positive apfng selects fcwdq, and otherwise
                    // fcwdp is used. Input layout fcwgm is applied only inside the branch where
                    // the vertex shader actually changes to fcwdp. So if fcwdp is already bound,
                    // the input layout is not touched.
                    if (0 < drawData.apfng)
                    {
                        if (this.fcwjj != this.fcwdq)
                        {
                            this.fcwax.VertexShader.Set(this.fcwdq);
                            this.fcwjj = this.fcwdq;
                        }
                    }
                    else
                    {
                        if (this.fcwjj != this.fcwdp)
                        {
                            this.fcwax.VertexShader.Set(this.fcwdp);
                            this.fcwjj = this.fcwdp;
                            if (this.fcwjg != this.fcwgm)
                            {
                                this.fcwax.InputAssembler.InputLayout = this.fcwgm;
                                this.fcwjg = this.fcwgm;
                            }
                        }
                    }
                    if (hasPalette)
                    {
                        if (this.fcwjk != this.fcweh)
                        {
                            this.fcwax.PixelShader.Set(this.fcweh);
                            this.fcwjk = this.fcweh;
                        }
                    }
                    else
                    {
                        if (this.fcwjk != this.fcweg)
                        {
                            this.fcwax.PixelShader.Set(this.fcweg);
                            this.fcwjk = this.fcweg;
                        }
                    }
                }
                // The shader resource view from the previous draw, held in fcwcl, goes through
                // hnqcv before fcwcl is replaced below.
                ElvaRo.RenderingEngine.RenderingEngineBase.hnqcv(ref this.fcwcl);

                this.fcwbx.CheckFormatSupport(texture.krveq.Description.Format);

                var viewDescription = new ShaderResourceViewDescription();
                // The Buffer fields of the view description are filled first. Dimension is then
                // set to Texture2D, and the Texture2D fields written afterwards define the view.
                viewDescription.Buffer.ElementCount = 1;
                viewDescription.Buffer.ElementOffset = 0;
                viewDescription.Buffer.ElementWidth = hasPalette ? 1 : 4;
                viewDescription.Buffer.FirstElement = 0;

                var textureResource = texture.krveq;
                // A resource with more than one sample is passed by reference to ceicd. The result
                // is written back into texture.krveq, so later draws of the same texture start
                // from the returned resource.
                if (1 < textureResource.Description.SampleDescription.Count)
                {
                    this.ceicd(ref textureResource);
                    viewDescription.Dimension = ShaderResourceViewDimension.Texture2D;
                    texture.krveq = textureResource;
                }
                else
                {
                    viewDescription.Dimension = ShaderResourceViewDimension.Texture2D;
                }
                viewDescription.Format = textureResource.Description.Format;
                // The view exposes exactly one mip level, starting at the most detailed level 0.
                viewDescription.Texture2D.MipLevels = 1;
                viewDescription.Texture2D.MostDetailedMip = 0;

                this.fcwcl = new ShaderResourceView(this.fcwbx, textureResource, viewDescription);

                var slot = hasPalette ? 7 : 0;
                this.fcwax.PixelShader.SetShaderResource(slot, this.fcwcl);
                // The sampler is rebuilt by ceibx when it is missing, disposed or has the wrong
                // filter. For example, a linear sampler left by the previous item is rebuilt when
                // this item is mode yffdn.
                if ((this.fcwbh == null) || this.fcwbh.IsDisposed || this.fcwbh.Description.Filter != (anisotropic ? Filter.Anisotropic : Filter.MinMagMipLinear))
                {
                    this.ceibx(anisotropic);
                }
                // Sampler slot 0 is rebound only when fcwbh differs from the mirror fcwjm. The
                // finally block nulls fcwjm after each textured draw, so the next textured draw
                // rebinds.
                if (this.fcwjm != this.fcwbh)
                {
                    this.fcwax.PixelShader.SetSampler(0, this.fcwbh);
                    this.fcwjm = this.fcwbh;
                }
                // With a palette, ceibv uploads the colors to slot 6 and fcwji carries mshiy and
                // mshiz. Without one, both fields are zeroed. Either way fcwbo is refreshed and
                // bound at pixel slot 1, so the shader never reads values from a previous texture.
                if (texture.krven != null)
                {
                    this.ceibv(texture.krven);
                    this.fcwji.rjesm = texture.mshiy;
                    this.fcwji.rjesn = texture.mshiz;
                    this.fcwax.UpdateSubresource(ref this.fcwji, this.fcwbo);
                    this.fcwax.PixelShader.SetConstantBuffer(1, this.fcwbo);
                }
                else
                {
                    this.fcwji.rjesm = 0;
                    this.fcwji.rjesn = 0;
                    this.fcwax.UpdateSubresource(ref this.fcwji, this.fcwbo);
                    this.fcwax.PixelShader.SetConstantBuffer(1, this.fcwbo);
                }
                // The textured draw passes krvev as the first argument and a zero offset. The
                // untextured path passes 1.0 and a topology-dependent offset.
                this.ceibe(texture.krvev, new PointFloat(), useGeometryShader, drawData.apflo, -1, 0, 1, false, false, false, 1.0f, this.fcwik, 0, default(ColorRD));
            }
            else
            {
                // The untextured branches are tested in a fixed order: apfmp, apfmq, apfmr, apfmo
                // (only while apfms is null), then apfms. After those come the apfng and apfmj
                // checks, then apfmn, then the fallback. The first matching branch alone sets up
                // the shaders, so reordering changes which shaders an item gets.
                if (drawData.apfmp != null && drawData.apfmp.Length != 0)
                {
                    // With apfng positive, havkz is set to white and havla is zeroed before ceibw.
                    // Vertex shader fcwdm is then paired with fcwdw plus slot 10 when fcwih is
                    // set, or with fcwef otherwise.
                    if (0 < drawData.apfng)
                    {
                        this.fcwbv.havkz = new RawColor4(1.0f, 1.0f, 1.0f, 1.0f);
                        this.fcwbv.havla = new RawColor4(0, 0, 0, 0);
                        this.ceibw(useGeometryShader);
                        if (this.fcwjj != this.fcwdm)
                        {
                            this.fcwax.VertexShader.Set(this.fcwdm);
                            this.fcwjj = this.fcwdm;
                        }
                        if (this.fcwih)
                        {
                            if (this.fcwjk != this.fcwdw)
                            {
                                this.fcwax.PixelShader.Set(this.fcwdw);
                                this.fcwjk = this.fcwdw;
                            }
                            this.fcwax.VertexShader.SetConstantBuffer(10, this.fcwbl);
                            this.fcwax.PixelShader.SetConstantBuffer(10, this.fcwbl);
                        }
                        else
                        {
                            if (this.fcwjk != this.fcwef)
                            {
                                this.fcwax.PixelShader.Set(this.fcwef);
                                this.fcwjk = this.fcwef;
                            }
                        }
                    }
                    else
                    {
                        this.ceibw(useGeometryShader);
                        if (this.fcwih)
                        {
                            // Under fcwih, fcwik picks between the pairs fcwcz/fcwef and
                            // fcwdg/fcwdw. Both pairs then bind fcwbl at slot 10.
                            if (this.fcwik == false)
                            {
                                if (this.fcwjj != this.fcwcz)
                                {
                                    this.fcwax.VertexShader.Set(this.fcwcz);
                                    this.fcwjj = this.fcwcz;
                                }
                                if (this.fcwjk != this.fcwef)
                                {
                                    this.fcwax.PixelShader.Set(this.fcwef);
                                    this.fcwjk = this.fcwef;
                                }
                            }
                            else
                            {
                                if (this.fcwjj != this.fcwdg)
                                {
                                    this.fcwax.VertexShader.Set(this.fcwdg);
                                    this.fcwjj = this.fcwdg;
                                }
                                if (this.fcwjk != this.fcwdw)
                                {
                                    this.fcwax.PixelShader.Set(this.fcwdw);
                                    this.fcwjk = this.fcwdw;
                                }
                            }
                            this.fcwax.VertexShader.SetConstantBuffer(10, this.fcwbl);
                            this.fcwax.PixelShader.SetConstantBuffer(10, this.fcwbl);
                        }
                        else
                        {
                            if (this.fcwjj != this.fcwcz)
                            {
                                this.fcwax.VertexShader.Set(this.fcwcz);
                                this.fcwjj = this.fcwcz;
                            }
                            if (this.fcwjk != this.fcwef)
                            {
                                this.fcwax.PixelShader.Set(this.fcwef);
                                this.fcwjk = this.fcwef;
                            }
                        }
                    }
                }
                else if (drawData.apfmq != null && drawData.apfmq.Length != 0)
                {
                    this.ceibw(useGeometryShader);
                    if (this.fcwih)
                    {
                        if (this.fcwjj != this.fcwdg)
                        {
                            this.fcwax.VertexShader.Set(this.fcwdg);
                            this.fcwjj = this.fcwdg;
                        }
                        if (this.fcwjk != this.fcwdw)
                        {
                            this.fcwax.PixelShader.Set(this.fcwdw);
                            this.fcwjk = this.fcwdw;
                        }
                        this.fcwax.VertexShader.SetConstantBuffer(10, this.fcwbl);
                        this.fcwax.PixelShader.SetConstantBuffer(10, this.fcwbl);
                    }
                    else
                    {
                        if (this.fcwjj != this.fcwcz)
                        {
                            this.fcwax.VertexShader.Set(this.fcwcz);
                            this.fcwjj = this.fcwcz;
                        }
                        if (this.fcwjk != this.fcwef)
                        {
                            this.fcwax.PixelShader.Set(this.fcwef);
                            this.fcwjk = this.fcwef;
                        }
                    }
                }
                else if (drawData.apfmr != null && drawData.apfmr.Length != 0)
                {
                    // Only the apfmr branch swaps in geometry shader fcwep, and only when
                    // useGeometryShader is true. Otherwise it unbinds the geometry stage before
                    // setting fcwcz and fcwef.
                    this.ceibw(useGeometryShader);
                    if (useGeometryShader)
                    {
                        if (this.fcwjl != this.fcwep)
                        {
                            this.fcwax.GeometryShader.Set(this.fcwep);
                            this.fcwjl = this.fcwep;
                        }
                    }
                    else
                    {
                        if (this.fcwjl != null)
                        {
                            this.fcwax.GeometryShader.Set(null);
                            this.fcwjl = null;
                        }
                    }
                    if (this.fcwjj != this.fcwcz)
                    {
                        this.fcwax.VertexShader.Set(this.fcwcz);
                        this.fcwjj = this.fcwcz;
                    }
                    if (this.fcwjk != this.fcwef)
                    {
                        this.fcwax.PixelShader.Set(this.fcwef);
                        this.fcwjk = this.fcwef;
                    }
                }
                else if (drawData.apfmo != null && drawData.apfmo.Length != 0 && drawData.apfms == null)
                {
                    // With apfmu set, geometry shader fcwev, vertex shader fcwdr and pixel shader
                    // fcwej are bound unconditionally. useGeometryShader is then forced true, so
                    // the ceibw call, the ceibe call and the cleanup check after the branches all
                    // treat the geometry stage as in use.
                    if (drawData.apfmu)
                    {
                        if (this.fcwjl != this.fcwev)
                        {
                            this.fcwax.GeometryShader.Set(this.fcwev);
                            this.fcwjl = this.fcwev;
                        }
                        if (this.fcwjj != this.fcwdr)
                        {
                            this.fcwax.VertexShader.Set(this.fcwdr);
                            this.fcwjj = this.fcwdr;
                        }
                        if (this.fcwjk != this.fcwej)
                        {
                            this.fcwax.PixelShader.Set(this.fcwej);
                            this.fcwjk = this.fcwej;
                        }
                        if (this.fcwih)
                        {
                            // Each byte channel of fcwim.cwyhm becomes a float in 0..1. For
                            // example R 255 gives 1.0 and R 51 gives 0.2. Without fcwih, havla is
                            // all zeros.
                            this.fcwbv.havla = new RawColor4(this.fcwim.cwyhm.R / 255.0f, this.fcwim.cwyhm.G / 255.0f, this.fcwim.cwyhm.B / 255.0f, this.fcwim.cwyhm.A / 255.0f);
                        }
                        else
                        {
                            this.fcwbv.havla = new RawColor4();
                        }
                        useGeometryShader = true;
                        this.ceibw(useGeometryShader);
                        if ((this.fcwjl != null))
                        {
                            // Slot 4 of the geometry stage receives fcwbp only while a geometry
                            // shader is recorded as bound.
                            this.fcwax.GeometryShader.SetConstantBuffer(4, this.fcwbp);
                        }
                    }
                    else
                    {
                        this.ceibw(useGeometryShader);
                        // For apfmo without apfmu, a positive apfng repeats the apfle == 0.0 test
                        // from the textured path: layout fcwgs with fcwdn, otherwise fcwdm. A zero
                        // apfng picks fcwcz when the geometry stage is in use and fcwdo when it is
                        // not.
                        if (0 < drawData.apfng)
                        {
                            if (drawData.apfle == 0.0f)
                            {
                                if (this.fcwjg != this.fcwgs)
                                {
                                    this.fcwax.InputAssembler.InputLayout = this.fcwgs;
                                    this.fcwjg = this.fcwgs;
                                }
                                if (this.fcwjj != this.fcwdn)
                                {
                                    this.fcwax.VertexShader.Set(this.fcwdn);
                                    this.fcwjj = this.fcwdn;
                                }
                            }
                            else
                            {
                                if (this.fcwjj != this.fcwdm)
                                {
                                    this.fcwax.VertexShader.Set(this.fcwdm);
                                    this.fcwjj = this.fcwdm;
                                }
                            }
                        }
                        else
                        {
                            if (useGeometryShader)
                            {
                                if (this.fcwjj != this.fcwcz)
                                {
                                    this.fcwax.VertexShader.Set(this.fcwcz);
                                    this.fcwjj = this.fcwcz;
                                }
                            }
                            else
                            {
                                if (this.fcwjj != this.fcwdo)
                                {
                                    this.fcwax.VertexShader.Set(this.fcwdo);
                                    this.fcwjj = this.fcwdo;
                                }
                            }
                        }
                        if (this.fcwjk != this.fcwef)
                        {
                            this.fcwax.PixelShader.Set(this.fcwef);
                            this.fcwjk = this.fcwef;
                        }
                    }
                }
                else if (drawData.apfms != null && drawData.apfms.Length != 0)
                {
                    // havkz holds the apfmx color only while the two xwzim calls and ceibw run. It
                    // is reset to white before ceibe and the draw calls.
                    this.fcwbv.havkz = hnqet(drawData.apfmx);
                    this.xwzim(gtaqz.kexwb, true);
                    this.xwzim(gtaqz.kexzj, true);
                    this.ceibw(useGeometryShader);
                    if (this.fcwjj != this.fcwdl)
                    {
                        this.fcwax.VertexShader.Set(this.fcwdl);
                        this.fcwjj = this.fcwdl;
                    }
                    if (this.fcwjk != this.fcwef)
                    {
                        this.fcwax.PixelShader.Set(this.fcwef);
                        this.fcwjk = this.fcwef;
                    }
                    this.fcwbv.havkz = new RawColor4(1.0f, 1.0f, 1.0f, 1.0f);
                }
                else if (0 < drawData.apfng && drawData.apfmj == gtaqf.okowx.yffdn)
                {
                    this.ceibw(useGeometryShader);
                    if (this.fcwjg != this.fcwgs)
                    {
                        this.fcwax.InputAssembler.InputLayout = this.fcwgs;
                        this.fcwjg = this.fcwgs;
                    }
                    if (this.fcwjj != this.fcwdn)
                    {
                        this.fcwax.VertexShader.Set(this.fcwdn);
                        this.fcwjj = this.fcwdn;
                    }
                    if (this.fcwjk != this.fcwej)
                    {
                        this.fcwax.PixelShader.Set(this.fcwej);
                        this.fcwjk = this.fcwej;
                    }
                }
                else if (0 < drawData.apfng && drawData.apfmj != gtaqf.okowx.yffdm && drawData.apfmj != gtaqf.okowx.yffdo && drawData.apfmj != gtaqf.okowx.yffdp)
                {
                    this.ceibw(useGeometryShader);
                    if (this.fcwjj != this.fcwdm)
                    {
                        this.fcwax.VertexShader.Set(this.fcwdm);
                        this.fcwjj = this.fcwdm;
                    }
                    if (this.fcwjk != this.fcwej)
                    {
                        this.fcwax.PixelShader.Set(this.fcwej);
                        this.fcwjk = this.fcwej;
                    }
                }
                else if (drawData.apfmn != null)
                {
                    // The apfmn branch always unbinds the geometry stage. Unlike the other
                    // branches, it calls ceibw after the shaders are set.
                    if (this.fcwjl != null)
                    {
                        this.fcwax.GeometryShader.Set(null);
                        this.fcwjl = null;
                    }
                    if (this.fcwjj != this.fcwdj)
                    {
                        this.fcwax.VertexShader.Set(this.fcwdj);
                        this.fcwjj = this.fcwdj;
                    }
                    if (this.fcwjk != this.fcwed)
                    {
                        this.fcwax.PixelShader.Set(this.fcwed);
                        this.fcwjk = this.fcwed;
                    }
                    this.ceibw(useGeometryShader);
                }
                else
                {
                    // skipVertexShader is only ever false here, so the fallback always chooses a
                    // vertex shader: fcwdk for a positive apfng, fcwdi otherwise.
                    if (skipVertexShader == false)
                    {
                        if (0 < drawData.apfng)
                        {
                            if (this.fcwjj != this.fcwdk)
                            {
                                this.fcwax.VertexShader.Set(this.fcwdk);
                                this.fcwjj = this.fcwdk;
                            }
                        }
                        else
                        {
                            if (this.fcwjj != this.fcwdi)
                            {
                                this.fcwax.VertexShader.Set(this.fcwdi);
                                this.fcwjj = this.fcwdi;
                            }
                        }
                    }
                    if (this.fcwjk != this.fcwed)
                    {
                        this.fcwax.PixelShader.Set(this.fcwed);
                        this.fcwjk = this.fcwed;
                    }
                }

                // Only line lists and line strips take the fcwat offset; other topologies use
                // zero. Even line topologies get zero when fcwcn is false and rasterizer fcwbm has
                // antialiased lines enabled. For example, a LineList under those conditions draws
                // with offset (0,0).
                var offsetBase = (drawData.apflr != PrimitiveTopology.LineList && drawData.apflr != PrimitiveTopology.LineStrip) ? new PointFloat() : this.fcwat;
                var offset = offsetBase;
                if ((!this.fcwcn) && ((bool)this.fcwbm.Description.IsAntialiasedLineEnabled))
                {
                    offset.X = 0;
                    offset.Y = 0;
                }

                this.ceibe(1.0f, offset, useGeometryShader, drawData.apflo, -1, 0, 1, false, false, false, 1.0f, this.fcwik, drawData.apfjv, default(ColorRD));
            }

            // A geometry shader left bound by a previous item is released here whenever this item
            // does not use one. Otherwise a point-list shader could apply to later triangle draws.
            if ((!useGeometryShader) && (this.fcwjl != null))
            {
                this.fcwax.GeometryShader.Set(null);
                this.fcwjl = null;
            }

            // If apflo or apflp is 0 and any of the seven arrays is non-null, the item is not
            // drawn. The method returns before ceibs and ceibt, and only the finally cleanup runs.
            if (0 == drawData.apflo || 0 == drawData.apflp)
            {
                if ((drawData.apfmm != null) || (drawData.apfmk != null) || (drawData.apfmp != null) || (drawData.apfmo != null) || (drawData.apfms != null) || (drawData.apfmq != null) || (drawData.apfmr != null))
                {
                    if (releaseTexture)
                    {
                        texture = null;
                    }
                    this.fcwio = null;
                    return;
                }
            }

            // After a textured setup, items carrying apfmp, apfms, apfmq or apfmr, or apfmm with a
            // zero apfng, also return without drawing. fcwji's two fields are cleared here as
            // well.
            if (textureBound)
            {
                if (((drawData.apfng == 0) && (drawData.apfmm != null)) || ((drawData.apfmp != null) || (drawData.apfms != null) || (drawData.apfmq != null) || (drawData.apfmr != null)))
                {
                    if (releaseTexture)
                    {
                        texture = null;
                    }
                    this.fcwio = null;
                    this.fcwji.rjesm = 0;
                    this.fcwji.rjesn = 0;
                    return;
                }
            }

            var drawFlag = false;
            // ceibs can veto the draw and supplies the flag that ceibt receives.
            if (!this.ceibs(drawData, out drawFlag))
            {
                return;
            }

            this.ceibt(drawData, drawFlag);
        }
        catch (System.Exception)
        {
            item.nsotu();
            gtaql.dhdbg(drawData.apfln);
            drawData.apfln = null;
        }
        finally
        {
            if (textureBound)
            {
                // These unbinds undo the textured bindings at vertex slot 0, pixel slots 0, 1 and
                // 7 and sampler 0. fcwjm is nulled so the next sampler comparison rebinds.
                this.fcwax.VertexShader.SetShaderResource(0, null);
                this.fcwax.PixelShader.SetSampler(0, null);
                this.fcwjm = null;
                this.fcwax.PixelShader.SetShaderResource(0, null);
                this.fcwax.PixelShader.SetShaderResource(1, null);
                this.fcwax.PixelShader.SetShaderResource(7, null);
                ElvaRo.RenderingEngine.RenderingEngineBase.hnqcv(ref this.fcwcm);
                this.fcwji.rjesm = 0;
                this.fcwji.rjesn = 0;
            }
            // fcwio is cleared whenever a texture was selected. A pending fallback texture
            // therefore serves only the first item that reaches texture selection.
            if (releaseTexture)
            {
                texture = null;
                this.fcwio = null;
            }
        }
        // fcwbv's scale, flags and color go back to defaults for the next item. This happens only
        // when the try completes without returning, or after the catch.
        this.fcwbv.havle = 1.0f;
        this.fcwbv.havln = 0;
        this.fcwbv.havlv = 0;
        this.fcwbv.havkz = new RawColor4(1.0f, 1.0f, 1.0f, 1.0f);
    }

    /// <summary>
    /// Each value becomes the X component of a 16-byte vector, so 10 values need 160 bytes before
    /// ceidm adjusts the size. The buffer in fcwbs is recreated only when it is missing or too
    /// small and is never shrunk.
    /// </summary>
    public override void xwzdl(float[] values, int[] colors)
    {
        var vectors = new RawVector4[values.Length];
        for (int i = 0; i < values.Length; i++)
        {
            vectors[i].X = values[i];
        }
        var size = 16 * values.Length;
        this.ceidm(ref size);
        if (this.fcwbs == null || this.fcwbs.Description.SizeInBytes < size)
        {
            ElvaRo.RenderingEngine.RenderingEngineBase.hnqcv(ref this.fcwbs);
            this.fcwbs = new Buffer(this.fcwbx, size, ResourceUsage.Dynamic, BindFlags.ConstantBuffer, CpuAccessFlags.Write, ResourceOptionFlags.None, size);
        }
        // ceibv uploads the colors to slot 6 before the values reach slot 5.
        this.ceibv(colors);
        // The reported count is the length of the current value list.
        if (values.Length != this.fcwbu)
        {
            this.fcwbu = values.Length;
        }
        this.fcwbv.havls = this.fcwbu;
        // The upload through ceiel and the binding at slot 5 happen inside one lock on the context
        // fcwax, so other code that locks fcwax cannot interleave context calls.
        lock (this.fcwax)
        {
            this.ceiel(this.fcwbs, vectors);
            this.fcwax.VertexShader.SetConstantBuffer(5, this.fcwbs);
            this.fcwax.PixelShader.SetConstantBuffer(5, this.fcwbs);
        }
    }

    /// <summary>
    /// The colors are uploaded as one 16-byte vector each into fcwbt. The buffer is reused while it
    /// is large enough and recreated otherwise. An empty array gives a zero-size request, so an
    /// existing buffer is kept.
    /// </summary>
    private void ceibv(int[] colors)
    {
        var size = 16 * colors.Length;
        if (this.fcwbt == null || this.fcwbt.Description.SizeInBytes < size)
        {
            ElvaRo.RenderingEngine.RenderingEngineBase.hnqcv(ref this.fcwbt);
            this.fcwbt = new Buffer(this.fcwbx, size, ResourceUsage.Dynamic, BindFlags.ConstantBuffer, CpuAccessFlags.Write, ResourceOptionFlags.None, size);
        }
        var vectors = new RawVector4[colors.Length];
        for (int i = 0; i < colors.Length; i++)
        {
            // Components 0 and 2 of each packed color are swapped and component 3 stays last. For
            // example, a ToArray result of [1, 0, 0, 1] is stored as (0, 0, 1, 1).
            var components = new Color4(colors[i]).ToArray();
            vectors[i] = new RawVector4(components[2], components[1], components[0], components[3]);
        }
        // As in xwzdl, the upload and the slot 6 bindings for both stages happen under the fcwax
        // lock.
        lock (this.fcwax)
        {
            this.ceiel(this.fcwbt, vectors);
            this.fcwax.VertexShader.SetConstantBuffer(6, this.fcwbt);
            this.fcwax.PixelShader.SetConstantBuffer(6, this.fcwbt);
        }
    }
}
