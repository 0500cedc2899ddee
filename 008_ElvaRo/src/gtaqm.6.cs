/*
 * Draws chart geometry with Direct3D 11 through SharpDX. xwzdm draws one ray renderer as an
 * indexed triangle list: it creates that renderer's dynamic vertex and index buffers when they are
 * missing, packs the renderer's stored parameters into two constant buffers through ceibl, and
 * issues one DrawIndexed call. The xwzj* setters only store values on the renderer, and ceibl
 * reads them back on the next draw. ceibu draws a line primitive: ceibq applies pending blend and
 * rasterizer state along with topology and input layout, ceibp may enable a stencil pass for thick
 * lines, shaders are chosen from the primitive's data, and the vertices are drawn in one or more
 * runs. Fields such as fcwjf, fcwjg, fcwjj, fcwjk, fcwjl, fcwjm and fcwjn mirror what is bound on
 * the context so redundant Set calls are skipped, and the flags fcwcw and fcwcx mark the blend and
 * rasterizer states for rebuilding.
 */
#define QA_CHECKS

internal partial class gtaqm : ElvaRo.RenderingEngine.RenderingEngineBase, gtast {

    #region xwzdm


    /// <summary>Draw</summary>
    public override void xwzdm(gtaok renderer, bool refresh) {
        // Any exception in the draw is swallowed, and the catch block rebinds a render target.
        try {
            // If renderer is not a gtaqk, rayRenderer is null, the first member access below
            // throws, and control passes to the catch block.
            gtaqk rayRenderer = renderer as gtaqk;
            // The same rfyfg flag later selects the masked path, so fcwbv.havlt receives 1 when
            // masking is on and 0 otherwise.
            fcwbv.havlt = renderer.rfyfg ? 1 : 0;
            // The call is skipped when the cached layout already matches; the cache field must be
            // updated alongside the context, or later comparisons go stale.
            if (fcwjg != fcwgz) {
                fcwax.InputAssembler.InputLayout = fcwgz;
                fcwjg = fcwgz;
            }
            if (fcwjj != fcweb) {
                fcwax.VertexShader.Set(fcweb);
                fcwjj = fcweb;
            }
            // The two buffers are recreated together so the vertex binding and the index buffer
            // always describe the same geometry. Both are released first, so a live buffer whose
            // partner was lost is not leaked.
            if (rayRenderer.rfyfh == null || rayRenderer.rfyfh.IsDisposed || rayRenderer.rfyfi == null || rayRenderer.rfyfi.IsDisposed) {
                ElvaRo.RenderingEngine.RenderingEngineBase.hnqcv(ref rayRenderer.rfyfh);
                ElvaRo.RenderingEngine.RenderingEngineBase.hnqcv( ref rayRenderer.rfyfi);
                // The size in bytes is rfyel * rfyek, where rfyek is also the stride passed to the
                // binding below; for example, 100 vertices at a 32-byte stride give 3200 bytes.
                rayRenderer.rfyfh = SharpDX.Direct3D11.Buffer.Create(fcwbx, SharpDX.Direct3D11.BindFlags.VertexBuffer, rayRenderer.rfyeo, rayRenderer.rfyel * rayRenderer.rfyek, SharpDX.Direct3D11.ResourceUsage.Dynamic, SharpDX.Direct3D11.CpuAccessFlags.Write, SharpDX.Direct3D11.ResourceOptionFlags.None, 0);
                // Each index takes 4 bytes, which matches the R32_UInt format used when the index
                // buffer is bound.
                rayRenderer.rfyfi = SharpDX.Direct3D11.Buffer.Create(fcwbx, SharpDX.Direct3D11.BindFlags.IndexBuffer, rayRenderer.rfyen, rayRenderer.rfyen.Length * 4, SharpDX.Direct3D11.ResourceUsage.Dynamic, SharpDX.Direct3D11.CpuAccessFlags.Write, SharpDX.Direct3D11.ResourceOptionFlags.None, 0);
                rayRenderer.rfyfj = new SharpDX.Direct3D11.VertexBufferBinding(rayRenderer.rfyfh, rayRenderer.rfyek, 0);
            }
            // The buffers are bound on every draw because other primitives drawn between frames
            // replace these slots.
            fcwax.InputAssembler.SetVertexBuffers(0, rayRenderer.rfyfj);
            fcwax.InputAssembler.SetIndexBuffer(rayRenderer.rfyfi, SharpDX.DXGI.Format.R32_UInt, 0);
            bool masked = renderer.rfyfg;
            //parameter buffer
            if (refresh || rayRenderer.rfyfo == null) {
                ceibd();
                ceibl(rayRenderer);
                ceibw(false);
                ElvaRo.RenderingEngine.RenderingEngineBase.hnqcv<SharpDX.Direct3D11.Texture2D>(ref rayRenderer.rfyfo);
                ceibj(rayRenderer);
            }
            //set primitive topology
            if (fcwjf != SharpDX.Direct3D.PrimitiveTopology.TriangleList) {
                fcwax.InputAssembler.PrimitiveTopology = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
                fcwjf = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
            }
            //pixel shader
            if (fcwjk != fcwea[(int)rayRenderer.rfyfb]) {
                fcwax.PixelShader.Set(fcwea[(int)rayRenderer.rfyfb]);
                fcwjk = fcwea[(int)rayRenderer.rfyfb];
            }
            xwzim(ElvaRo.RenderingEngine.gtaqz.kexvo, true);
            // Back-face culling is requested here; ceibq uses the same kexvw key to switch culling
            // to None.
            xwzim(ElvaRo.RenderingEngine.gtaqz.kexvw, SharpDX.Direct3D11.CullMode.Back);
            // The sampler goes to pixel-shader slot 1 and is compared against its cached value
            // like the other bindings.
            if (fcwjm != fcwaq) {
                fcwax.PixelShader.SetSampler(1, fcwaq);
                fcwjm = fcwaq;
            }
            // ceibn rebuilds the rasterizer state only while the fcwcx dirty flag is set.
            if (fcwcx)
                ceibn();

            // When a new blend description is pending, the old state object is disposed and
            // replaced, and both the cache field fcwjn and the dirty flag are updated so the
            // rebuild happens once.
            if (fcwcw) {
                if (fcwcv != null)
                    fcwcv.Dispose();
                fcwcv = new SharpDX.Direct3D11.BlendState(fcwbx, fcwcu);
                gtaql.dhdbn(fcwcv, fcwax);
                fcwax.OutputMerger.SetBlendState(fcwcv);
                fcwjn = fcwcv;
                fcwcw = false;
            }
                        
            // Slot 0 receives the image view created by xwzjl, and slot 1 receives rfyfn.
            fcwax.PixelShader.SetShaderResources(0, rayRenderer.rfyfk);
            fcwax.PixelShader.SetShaderResource(1, rayRenderer.rfyfn);
            // A geometry shader left bound by ceibu for thick lines would otherwise process these
            // triangles, so it is cleared.
            if (fcwjl != null) {
                fcwax.GeometryShader.Set(null);
                fcwjl = null;
            }
            if (masked) {
                // The blend rebuild is repeated after xwzkb so that a blend description marked
                // dirty by then is applied before the draw.
                xwzkb(fcwkq, true);
                if (fcwcw) {
                    if (fcwcv != null)
                        fcwcv.Dispose();
                    fcwcv = new SharpDX.Direct3D11.BlendState(fcwbx, fcwcu);
                    gtaql.dhdbn(fcwcv, fcwax);
                    fcwax.OutputMerger.SetBlendState(fcwcv);
                    fcwjn = fcwcv;
                    fcwcw = false;
                }
            }
            else {
                // Without masking, the render target fcway is bound together with the
                // depth-stencil view fcwhi.
                xwzkb(fcwkq, false);
                fcwax.OutputMerger.SetRenderTargets(fcwhi, fcway);
            }
            
            //GPU render
            ceibd();
            ceibl(rayRenderer);
            ceibw(false);
            fcwax.InputAssembler.SetVertexBuffers(0, rayRenderer.rfyfj);
            fcwax.InputAssembler.SetIndexBuffer(rayRenderer.rfyfi, SharpDX.DXGI.Format.R32_UInt, 0);
            // All indices in rfyen are drawn in a single call, starting at index 0 with no
            // base-vertex offset.
            fcwax.DrawIndexed(rayRenderer.rfyen.Length, 0, 0);
            // xwzkd pairs with the xwzkb(fcwkq, true) call made on the masked path.
            if (masked)
                xwzkd();
            ceibw(false);
        }
        catch (System.Exception) {
            // The render target is rebound without a depth view so that later drawing still has a
            // target after a failure.
            fcwax.OutputMerger.SetRenderTargets(fcway);
            return;
        }
    }

    #endregion

    #region xwzhq

    /// <summary>Maximum limit is dependent on the devices. Mobile devices has lower limits.</summary>
    public override int xwzhq() {
        // SharpDX FeatureLevel names have the form Level_major_minor, so splitting on '_' gives
        // the major version in parts[1] and the minor version in parts[2].
        char[] separators = new char[1] { '_' };
        string[] parts = fcwbx.FeatureLevel.ToString().Split(separators);
        // Example: Level_9_2 returns 2048 and Level_9_3 returns 4096. Level_9_1 matches neither
        // minor check and reaches the final return of fcwav.
        if (System.Linq.Enumerable.Contains(parts[1], '9')) {
            if (System.Linq.Enumerable.Contains(parts[2], '2'))
                return 2048;
            else if (System.Linq.Enumerable.Contains(parts[2], '3'))
                return 4096;
        }
        else if (parts[1].Contains(gtbbp.ljpln(26001)))
            return 8192;
        else
            return fcwav;
        // This return is reached only by a 9.x level whose minor part contains neither '2' nor
        // '3'.
        return fcwav;
    }

    #endregion

    #region xwzjl


    /// <summary>AddImage</summary>
    public override void xwzjl(gtaok renderer, byte[] imageData, int width, int height, int imageCount) {
        // A renderer that is not a gtaqk is ignored without error.
        gtaqk rayRenderer = renderer as gtaqk;
        if (rayRenderer != null) {
            // A non-negative rfyep identifies the previously created image, which xwzco frees
            // before the replacement is made.
            if (0 <= rayRenderer.rfyep)
                xwzco(rayRenderer.rfyep);
            if (rayRenderer.rfyfk != null)
                rayRenderer.rfyfk.Dispose();                      
            SharpDX.Direct3D11.ShaderResourceViewDescription viewDescription = new SharpDX.Direct3D11.ShaderResourceViewDescription();
            viewDescription.Buffer.ElementCount = 1;
            viewDescription.Dimension = SharpDX.Direct3D.ShaderResourceViewDimension.Texture2D;
            // ceibb returns an id for the new texture, and fcvvv.dujux resolves that id back to
            // the gtaqr holding the Texture2D.
            rayRenderer.rfyep = ceibb(imageData, width, height, 255, null);            
            SharpDX.Direct3D11.Texture2D glyphTexture = (fcvvv.dujux(rayRenderer.rfyep) as gtaqr).krveq;
            rayRenderer.rfyfk = new SharpDX.Direct3D11.ShaderResourceView(fcwbx, glyphTexture, viewDescription);
            // The image count is used later by ceibl to fill gtamm.artxw and gtamm.artxx.
            rayRenderer.rfyff = imageCount;                      
        }
    }

    #endregion

    #region xwzjk

    /// <summary>
    /// This and the following setters only store values on a non-null renderer. Because xwzdm calls
    /// ceibl on every draw, a change takes effect on the next draw.
    /// </summary>
    public override void xwzjk(gtaok renderer, float value) {
        if (renderer != null)
            renderer.rfyfd = value;
    }

    #endregion

    #region xwzjm

    public override void xwzjm(gtaok renderer, int value) {
        if (renderer != null) 
            renderer.rfyfa = value;
    }

    #endregion

    #region xwzjn

    /// <summary>
    /// The value is stored with w = 1, whereas xwzjo stores w = 0.
    /// </summary>
    public override void xwzjn(gtaok renderer, float x, float y, float z) {
        if (renderer != null) 
            renderer.rfyeq = new SharpDX.Vector4(x, y, z, 1.0f);        
    }

    #endregion

    #region xwzjo

    public override void xwzjo(gtaok renderer, float x, float y, float z) {
        if (renderer != null) 
            renderer.rfyer = new SharpDX.Vector4(x, y, z, 0);        
    }

    #endregion

    #region xwzjp

    public override void xwzjp(gtaok renderer, float x1, float y1, float z1, float x2, float y2, float z2) {
        if (renderer != null) {
            // Values are remapped from 0..1 to 1..-1 for the first corner and to -1..1 for the
            // second. For example, x1 = 0.25 gives 0.5 and x2 = 0.75 gives 0.5.
            renderer.rfyet = new SharpDX.Vector4(1.0f - x1 * 2.0f, 1.0f - y1 * 2.0f, 1.0f - z1 * 2.0f, 1.0f);            
            renderer.rfyes = new SharpDX.Vector4(x2 * 2.0f - 1.0f, y2 * 2.0f - 1.0f, z2 * 2.0f - 1.0f, 1.0f);
        }                
    }

    #endregion

    #region xwzjq

    public override void xwzjq(gtaok renderer, float x1, float y1, float z1, float x2, float y2, float z2) {
        if (renderer != null) {
            renderer.rfyev = new SharpDX.Vector4(x1, y1, z1, 1.0f);
            renderer.rfyeu = new SharpDX.Vector4(x2, y2, z2, 1.0f);
        }            
    }

    #endregion

    #region xwzjr

    public override void xwzjr(gtaok renderer, float x1, float y1, float z1, float x2, float y2, float z2, bool enabled) {
        if (renderer != null) {
            renderer.rfyey = enabled;
            renderer.rfyew = new SharpDX.Vector4(x1, y1, z1, 1.0f);    
            renderer.rfyex = new SharpDX.Vector4(x2, y2, z2, 1.0f);    
        }
    }

    #endregion    

    #region xwzjs

    /// <summary>
    /// value3 is written to lqkxe and value4 to lqkxd. xedli runs after all fields are set, and
    /// ceibl then uses lqkxa to choose between xedlh's result and lqkxb.
    /// </summary>
    public override void xwzjs(gtaok renderer, bool enabled, int value1, int value2, int value3, int value4, int value5) {
        if (renderer != null) {
            renderer.rfyez.lqkxa = enabled;
            renderer.rfyez.lqkxb = value1;
            renderer.rfyez.lqkxc = value2;
            renderer.rfyez.lqkxe = value3;
            renderer.rfyez.lqkxd = value4;
            renderer.rfyez.lqkxf = value5;
            renderer.rfyez.xedli();
        }
    }

    #endregion

    #region xwzjt

    public override void xwzjt(gtaok renderer, ElvaRo.WinForms.Charting.RayFunction function) {
        if (renderer != null) 
            renderer.rfyfb = function;            
    }

    #endregion    

    #region xwzju

    public override void xwzju(gtaok renderer, float value) {
        if (renderer != null) 
            renderer.rfyfc = value;            
    }

    #endregion    

    #region ceibl

    //refresh shader parameter buffer 
    private void ceibl(gtaqk renderer) {
        // The size comes from the managed struct layout and is passed through ceidm before use.
        // The same adjusted value is used as the buffer size and as the structure stride.
        int constantsSize = SharpDX.Utilities.SizeOf<gtaml>();
        ceidm(ref constantsSize);
        
        // Each renderer creates its constant buffers once and reuses them. Default usage means the
        // contents change only through UpdateSubresource, not through CPU mapping.
        if (renderer.rfyfl == null)
            renderer.rfyfl = new SharpDX.Direct3D11.Buffer(fcwbx, constantsSize, SharpDX.Direct3D11.ResourceUsage.Default, SharpDX.Direct3D11.BindFlags.ConstantBuffer, SharpDX.Direct3D11.CpuAccessFlags.None, SharpDX.Direct3D11.ResourceOptionFlags.None, constantsSize);

        gtaml constants = default(gtaml);
        constants.hxwtt = renderer.rfyeq;
        constants.hxwtu = renderer.rfyer;
        constants.hxwtv = renderer.rfyes;
        constants.hxwtw = renderer.rfyet;
        constants.hxwtx = renderer.rfyeu;
        constants.hxwty = renderer.rfyev;
        constants.hxwtz = renderer.rfyew;
        constants.hxwua = renderer.rfyex;
        constants.hxwub = renderer.rfyey;
        constants.hxwuc = renderer.rfyfc;
        // While rfyez.lqkxa is true, the value is computed by xedlh from fcwcy.cyyjt; otherwise
        // the fixed lqkxb is used.
        constants.hxwue = renderer.rfyez.lqkxa ? renderer.rfyez.xedlh(fcwcy.cyyjt) : renderer.rfyez.lqkxb;
        constants.hxwud = renderer.rfyfd;
        constants.hxwuf = renderer.rfyfa;        
        fcwax.UpdateSubresource<ElvaRo.RenderingEngine.gtaml>(ref constants, renderer.rfyfl);
        // The gtaml constants go to slot 1 of both the vertex and pixel stages, and the gtamm
        // settings below go to slot 2, so shaders must read them from those registers.
        fcwax.VertexShader.SetConstantBuffer(1, renderer.rfyfl);
        fcwax.PixelShader.SetConstantBuffer(1, renderer.rfyfl);        

        int settingsSize = SharpDX.Utilities.SizeOf<gtamm>();
        ceidm(ref settingsSize);
        if (renderer.rfyfm == null)
            renderer.rfyfm = new SharpDX.Direct3D11.Buffer(fcwbx, settingsSize, SharpDX.Direct3D11.ResourceUsage.Default, SharpDX.Direct3D11.BindFlags.ConstantBuffer, SharpDX.Direct3D11.CpuAccessFlags.None, SharpDX.Direct3D11.ResourceOptionFlags.None, settingsSize);

        gtamm settings = default(gtamm);
        // For example, an rfyff of 10 gives artxw = ceil(sqrt(10)) = 4 and artxx = 9.
        settings.artxw = (int)System.Math.Ceiling(System.Math.Sqrt(renderer.rfyff));
        settings.artxx = renderer.rfyff - 1;

        // The back-buffer size is passed as floats in artxv.
        settings.artxv.X = (float)m_iBackBufferW;
        settings.artxv.Y = (float)m_iBackBufferH;

        fcwax.UpdateSubresource<ElvaRo.RenderingEngine.gtamm>(ref settings, renderer.rfyfm);
        fcwax.VertexShader.SetConstantBuffer(2, renderer.rfyfm);
        fcwax.PixelShader.SetConstantBuffer(2, renderer.rfyfm);
    }

    #endregion

    #region xwzdj


    public override void xwzdj(gtanv mesh) {
        xwzdk(mesh);        
    }

    #endregion

    #region ceibm


    private bool ceibm(object primitive, bool check = true) {
        if (primitive is gtaqe)
            return true;
        // A gtaqe always qualifies, a gtaqf qualifies only while wscai is false, and any other
        // object does not.
        if (primitive is gtaqf mesh)
            return !mesh.wscai;
        return false;
    }

    #endregion
    
    #region ceibn

    //set rasterizer states
    private void ceibn() {
        // An early exit when the state is not dirty keeps the rasterizer state object from being
        // recreated on every draw.
        if (!fcwcx)
            return;

        ElvaRo.RenderingEngine.RenderingEngineBase.hnqcv(ref fcwbm);
        fcwbm = new SharpDX.Direct3D11.RasterizerState(fcwbx, fcwbn);
        fcwax.Rasterizer.State = fcwbm;
        fcwcx = false;
    }

    #endregion

    #region ceibo
    private void ceibo() {
        // Starting from the current state's description keeps any stencil settings it already
        // holds.
        SharpDX.Direct3D11.DepthStencilStateDescription description = new SharpDX.Direct3D11.DepthStencilStateDescription();
        if (fcwbg != null)
            description = fcwbg.Description;

        // The state is rebuilt only when it differs from the wanted setup, which is a LessEqual
        // depth test with depth writes off. Stencil reference 1 is used with the new state.
        if (description.DepthComparison != SharpDX.Direct3D11.Comparison.LessEqual || description.DepthWriteMask != SharpDX.Direct3D11.DepthWriteMask.Zero || description.IsDepthEnabled != true) {
            description.DepthComparison = SharpDX.Direct3D11.Comparison.LessEqual;
            description.DepthWriteMask = SharpDX.Direct3D11.DepthWriteMask.Zero;
            description.IsDepthEnabled = true;
            ElvaRo.RenderingEngine.RenderingEngineBase.hnqcv(ref fcwbg);
            fcwbg = new SharpDX.Direct3D11.DepthStencilState(fcwbx, description);
            fcwax.OutputMerger.SetDepthStencilState(fcwbg, 1);
        }
        // The depth view is recreated by ceifj before binding if it was never created or has been
        // disposed.
        if (fcwhi == null || fcwhi.IsDisposed)
            ceifj();
        fcwax.OutputMerger.SetRenderTargets(fcwhi, fcway);        
    }

    #endregion

    #region ceibp


    private bool ceibp(bool enable) {
        bool stencilEnabled = fcwbg != null && fcwbg.Description.IsStencilEnabled;        
        // The stencil pass starts only when requested, when fcvvl is set and when no stencil state
        // is already active, so nested calls do not reset it.
        if (enable && fcvvl && !stencilEnabled) {
            // The depth-stencil resource is rebuilt when it does not exist or when its size no
            // longer matches fcwcb.
            if (fcwhh == null || fcwcb.Description.Width != fcwhh.Description.Width || fcwcb.Description.Height != fcwhh.Description.Height)
                ceifj();            
            SharpDX.Direct3D11.DepthStencilStateDescription description = new SharpDX.Direct3D11.DepthStencilStateDescription();
            description.IsDepthEnabled = false;
            description.IsStencilEnabled = true;
            // With reference 0 and an Equal test, the first fragment at a pixel passes and raises
            // the stencil value to 1, and later fragments there fail and are kept. Each pixel is
            // therefore drawn at most once, so overlapping thick-line geometry does not blend
            // twice.
            description.FrontFace.Comparison = SharpDX.Direct3D11.Comparison.Equal;
            description.FrontFace.PassOperation = SharpDX.Direct3D11.StencilOperation.Increment;
            description.FrontFace.FailOperation = SharpDX.Direct3D11.StencilOperation.Keep;
            description.FrontFace.DepthFailOperation = SharpDX.Direct3D11.StencilOperation.Keep;
            description.BackFace.Comparison = SharpDX.Direct3D11.Comparison.Equal;
            description.BackFace.PassOperation = SharpDX.Direct3D11.StencilOperation.Increment;
            description.BackFace.FailOperation = SharpDX.Direct3D11.StencilOperation.Keep;
            description.BackFace.DepthFailOperation = SharpDX.Direct3D11.StencilOperation.Keep;
            description.StencilReadMask = 0xff;
            description.StencilWriteMask = 0xff;

            ElvaRo.RenderingEngine.RenderingEngineBase.hnqcv(ref fcwbg);            
            fcwbg = new SharpDX.Direct3D11.DepthStencilState(fcwbx, description);
            fcwax.OutputMerger.SetRenderTargets(fcwhi, fcway);
            fcwax.OutputMerger.SetDepthStencilState(fcwbg, 0);
            // The stencil is cleared to 0 to match the reference value, and depth testing is off
            // for this pass.
            fcwax.ClearDepthStencilView(fcwhi, SharpDX.Direct3D11.DepthStencilClearFlags.Stencil, 1.0f, 0);
            // A true result tells ceibu to call xwzck after drawing.
            return true;
        }
        return false;
    }

    #endregion    

    #region ceibq


    private bool ceibq(gtaqd primitive) {
        try {
            // If no rasterizer state exists yet, None is the culling mode restored afterwards.
            SharpDX.Direct3D11.CullMode previousCullMode = SharpDX.Direct3D11.CullMode.None;            
            bool overrideCulling = primitive.apflv;            
            if (overrideCulling) {
                if (fcwbm != null) 
                    previousCullMode = fcwbm.Description.CullMode;                
                // Culling is switched off before ceibn builds the rasterizer state, and the
                // earlier mode is requested again afterwards.
                xwzim(ElvaRo.RenderingEngine.gtaqz.kexvw, SharpDX.Direct3D11.CullMode.None);
            }
            // The blend state is rebound either when it is dirty or when the cached binding
            // differs, for example after another code path set a different blend state.
            if (fcwcw || fcwjn != fcwcv) {
                if (fcwcw) {
                    if (fcwcv != null) 
                        fcwcv.Dispose();                    
                    fcwcv = new SharpDX.Direct3D11.BlendState(fcwbx, fcwcu);
                }
                gtaql.dhdbn(fcwcv, fcwax);
                fcwax.OutputMerger.SetBlendState(fcwcv);
                fcwjn = fcwcv;
                fcwcw = false;
            }                  
            if (fcwcx)
                ceibn();

            if (overrideCulling)
                xwzim(ElvaRo.RenderingEngine.gtaqz.kexvw, previousCullMode);
            
            if (primitive.apfki == null)
                primitive.apfki = this;

            // nuofq is called when the input layout is missing or disposed; if the layout is still
            // null afterwards, the primitive cannot be drawn.
            if (primitive.apflq == null || primitive.apflq.IsDisposed)            
                primitive.nuofq();

            if (primitive.apflq == null)
                return false;           
            
            //set primitive topology
            if (fcwjf != primitive.apflr) {
                fcwax.InputAssembler.PrimitiveTopology = primitive.apflr;
                fcwjf = primitive.apflr;
            }
            //set input layout
            if (fcwjg != primitive.apflq) {
                fcwax.InputAssembler.InputLayout = primitive.apflq;
                fcwjg = primitive.apflq;                
            }
            return true;
        }
        catch (System.Exception) {
            return false;
        }
    }

    #endregion


    #region ceibr


    private gtaqf ceibr(gtanv primitive) {
        if (primitive == null)
            return null;
        // Returns null both for a null input and for a primitive of another type.
        return primitive as gtaqf;
    }

    #endregion
    
    #region ceibs


    private bool ceibs(gtaqf mesh, out bool indexed) {
        // The mesh is rebuilt through ceieh when it is flagged with wscaf or has no apfln. If
        // apfln is still null, the method fails and indexed is reported as false.
        if (mesh.wscaf || mesh.apfln == null)
            ceieh(mesh, true);

        if (mesh.apfln == null) {
            indexed = false;
            return false;
        }
            

        // ceiei runs only for a positive instance count while wscag is set.
        if (0 < mesh.apfng && mesh.wscag)
            ceiei(mesh);

        indexed = mesh.apfnb != null;
        ceiar(mesh, true);
        
        if (mesh.apfmv != null && mesh.apfmv.Length > 0 && mesh.wscah)
            ceifi(ref mesh);
        return true;                     
    }

    #endregion    
    
    #region ceibt


    private void ceibt(gtaqf mesh, bool instanced) {
        // The index buffer uses 32-bit indices. apfnf is the index count, apfng the instance
        // count, and apflo the vertex count for non-indexed draws.
        if (mesh.apfna != null) {
            gtaql.dhdbn(fcwax, mesh.apfna);
            fcwax.InputAssembler.SetIndexBuffer(mesh.apfna, SharpDX.DXGI.Format.R32_UInt, 0);
            if (instanced) 
                fcwax.DrawIndexedInstanced(mesh.apfnf, mesh.apfng, 0, 0, 0);
            else 
                fcwax.DrawIndexed(mesh.apfnf, 0, 0);                    
        }
        else if (instanced)
            fcwax.DrawInstanced(mesh.apflo, mesh.apfng, 0, 0);
        else
            fcwax.Draw(mesh.apflo, 0);        
    }


    #endregion
    

    #region ceibu


    private void ceibu(gtaqe lines) {        
        // Unlike ceibq, which checks the layout first, this calls nuofq for every line primitive.
        xwzim(ElvaRo.RenderingEngine.gtaqz.kexvw, ElvaRo.RenderingEngine.gtarb.dlhnm);
        lines.nuofq();        
        if (!ceibq(lines))
            return;
        // Lines wider than 1 are drawn through a geometry shader, and the stencil pass in ceibp
        // keeps their overlaps from blending twice.
        bool thickLines = 1.0f < lines.apfjx;
        bool stencilSet = ceibp(thickLines);
        ceieh(lines, false);
        ceiaq(lines, true);                    
        ceibe(1.0f, new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), thickLines, lines.apflo, lines.apfjw, (int)lines.apfmb, lines.apfmc, lines.apfmd, lines.apfme, lines.apflr == SharpDX.Direct3D.PrimitiveTopology.LineList, lines.apfjx, fcwik, lines.apfjv, lines.apfls);
        // Thin lines need no geometry shader, so one left bound from an earlier thick-line draw is
        // cleared.
        if (lines.apfjx <= 1.0f && fcwjl != null) {
            fcwax.GeometryShader.Set(null);
            fcwjl = null;
        }
         
        // When wkabq is set, the vertex shader is chosen by the first non-null source among apflt,
        // apflw and apflx, and for thick lines a matching geometry shader is bound. When fcwhs is
        // positive, the fcwet and fcwed variants are used for apflt lines.
        if (lines.wkabq) {
            if (lines.apflt != null) {
                if (fcwjj != fcwda){
                    fcwax.VertexShader.Set(fcwda);
                    fcwjj = fcwda;
                }
                if (thickLines) {
                    if (0 < fcwhs) {
                        if (fcwjl != fcwet) {
                            fcwax.GeometryShader.Set(fcwet);
                            fcwjl = fcwet;
                        }
                    }                        
                    else {
                        if (fcwjl != fcweq) {
                            fcwax.GeometryShader.Set(fcweq);
                            fcwjl = fcweq;
                        }
                    }
                }
            }                
            else if (lines.apflw != null) {
                if (fcwjj != fcwdb) {
                    fcwax.VertexShader.Set(fcwdb);
                    fcwjj = fcwdb;
                }
                if (thickLines) {
                    if (fcwjl != fcweq) {
                        fcwax.GeometryShader.Set(fcweq);
                        fcwjl = fcweq;
                    }
                }                    
            } else if (lines.apflx != null) {
                if (fcwjj != fcwdc) {
                    fcwax.VertexShader.Set(fcwdc);
                    fcwjj = fcwdc;
                }
                if (thickLines) {
                    if (fcwjl != fcwet) {
                        fcwax.GeometryShader.Set(fcwet);
                        fcwjl = fcwet;
                    }
                }                                            
            }
            //set pixel shader
            if (0 < fcwhs) {
                if (fcwjk != fcwed) {
                    fcwax.PixelShader.Set(fcwed);
                    fcwjk = fcwed;
                }
            }
            else {
                if (fcwjk != fcwec) {
                    fcwax.PixelShader.Set(fcwec);
                    fcwjk = fcwec;
                }
            }
        }
        else {
            // Otherwise the vertex shader depends on whether apflz is set, and fcwen is always the
            // pixel shader.
            var vertexShader = lines.apflz != null ? fcwde : fcwdd;
            if (fcwjj != vertexShader) {
                fcwax.VertexShader.Set(vertexShader);
                fcwjj = vertexShader;
            }                                
            if (thickLines) {
                if (fcwjl != fcweq) {
                    fcwax.GeometryShader.Set(fcweq);
                    fcwjl = fcweq;
                }
            }
            if (fcwjk != fcwen) {
                fcwax.PixelShader.Set(fcwen);
                fcwjk = fcwen;
            }
        }
        
        //multiple draw call
        if (0 < lines.apfmf.Count) {
            // apfmf holds break indices, and the vertex at each break is skipped. For example,
            // apfmf = [4, 9] with 15 vertices draws vertices 0–3, then 5–8, then 10–14.
            int start = 0;
            int end = 0;
            for (int i = 0; i < lines.apfmf.Count; i++) {
                end = lines.apfmf[i];
                fcwax.Draw(end - start, start);
                start = end + 1;
            }
            fcwax.Draw(lines.apflo - start, start);
        }
        //single draw call
        else
            fcwax.Draw(lines.apflo, 0);            

        // The stencil state set up by ceibp is undone only when that call actually enabled it.
        if (stencilSet)
            xwzck();
    }

    #endregion
}
