/*
 * Tears down the Direct3D 11 rendering engine's device-level objects and reads back sampler
 * settings. ReleaseDeviceResources works through shader programs, compiled shader code, shader
 * objects, buffers, input layouts, views and textures, Direct3D 9 interop objects, pipeline
 * states, DXGI objects and the swap chain. Most of these are passed by reference to the shared
 * helper hnqcv on RenderingEngineBase. Near the end the device context is cleared and flushed, and
 * the device itself is released last, after everything created on it. CopySamplerDescription fills
 * a caller's description from the current sampler state and does nothing when there is none.
 */
namespace ElvaRo.RenderingEngineD3D11
{
    using ElvaRo.RenderingEngine;
    using System;
    using D3D11 = SharpDX.Direct3D11;
    using D3D9 = SharpDX.Direct3D9;
    using DXGI = SharpDX.DXGI;
    using ShaderCompiler = SharpDX.D3DCompiler;

    /// <summary>
    /// Render engine with Direct3D11 API
    /// </summary>
    internal partial class RenderingEngineD3D11 : RenderingEngineBase, gtast
    {
        #region Methods

        /// <summary>
        /// Releases all shaders, buffers, layouts, textures, views, states, the swap chain,
        /// the device context and the device.
        /// </summary>
        private void ReleaseDeviceResources()
        {
            // Called first, before any field below is touched.
            ceiio();
            // Each hnqcv call receives the field by reference, so the helper works on the field
            // itself rather than on a copy of the reference held in a local.
            RenderingEngineBase.hnqcv<D3D11.BlendState>(ref fcwlx);
            // The list may be null or empty. In either case no program is disposed and the eight
            // fields below keep their current values.
            if (fcwar != null && 0 < fcwar.Count)
            {
                // Every program in the list is disposed, but the list itself stays assigned; only
                // the fields below are cleared.
                foreach (gtapr shaderProgram in fcwar)
                {
                    shaderProgram.Dispose();
                }
                // These fields are set to null only on this branch, that is, only when at least
                // one shader program existed.
                fcwhj = null;
                fcwhk = null;
                fcwhn = null;
                fcwho = null;
                fcwhl = null;
                fcwhm = null;
                fcwhp = null;
                fcwhq = null;
            }
            // Only a non-negative value is handed to dujuz on fcvvv. The field is passed by
            // reference, so dujuz can change it.
            if (fcwbc >= 0)
            {
                fcvvv.dujuz(ref fcwbc);
            }
            fcwbb = null;
            fcwjn = null;
            RenderingEngineBase.hnqcv<D3D11.BlendState>(ref fcwcv);

            //release render target sets
            gtaql.dhdbh(fcwki);
            // Each render target set goes to dhdbh first and only then is its field set to null,
            // so dhdbh still receives the set rather than null.
            fcwki = null;
            gtaql.dhdbh(fcwip);
            fcwip = null;
            gtaql.dhdbh(fcwiq);
            fcwiq = null;
            gtaql.dhdbh(fcwir);
            fcwir = null;
            gtaql.dhdbh(fcwis);
            fcwis = null;
            gtaql.dhdbh(fcwit);
            fcwit = null;

            RenderingEngineBase.hnqcv<D3D11.Buffer>(ref fcwkg);
            RenderingEngineBase.hnqcv<D3D11.Buffer>(ref fcwkh);
            // Reset to default(gtamr) instead of going through hnqcv like the buffers around it.
            fcwbv = default(gtamr);
            RenderingEngineBase.hnqcv<gtaqf>(ref fcwkj);

            //release compiled shader code
            RenderingEngineBase.hnqcv<ShaderCompiler.CompilationResult>(ref fcwgc);
            RenderingEngineBase.hnqcv<ShaderCompiler.CompilationResult>(ref fcwge);
            RenderingEngineBase.hnqcv<ShaderCompiler.CompilationResult>(ref fcwgf);
            RenderingEngineBase.hnqcv<ShaderCompiler.CompilationResult>(ref fcwgg);
            RenderingEngineBase.hnqcv<ShaderCompiler.CompilationResult>(ref fcwgh);
            RenderingEngineBase.hnqcv<ShaderCompiler.CompilationResult>(ref fcwgi);
            RenderingEngineBase.hnqcv<ShaderCompiler.CompilationResult>(ref fcwgj);
            RenderingEngineBase.hnqcv<ShaderCompiler.CompilationResult>(ref fcwgd);
            RenderingEngineBase.hnqcv<ShaderCompiler.CompilationResult>(ref fcwfn);
            RenderingEngineBase.hnqcv<ShaderCompiler.CompilationResult>(ref fcwfz);
            RenderingEngineBase.hnqcv<ShaderCompiler.CompilationResult>(ref fcwga);
            RenderingEngineBase.hnqcv<ShaderCompiler.CompilationResult>(ref fcwfo);
            RenderingEngineBase.hnqcv<ShaderCompiler.CompilationResult>(ref fcwfp);
            RenderingEngineBase.hnqcv<ShaderCompiler.CompilationResult>(ref fcwfq);
            RenderingEngineBase.hnqcv<ShaderCompiler.CompilationResult>(ref fcwfr);
            RenderingEngineBase.hnqcv<ShaderCompiler.CompilationResult>(ref fcwfs);
            RenderingEngineBase.hnqcv<ShaderCompiler.CompilationResult>(ref fcwgb);
            RenderingEngineBase.hnqcv<ShaderCompiler.CompilationResult>(ref fcwey);
            RenderingEngineBase.hnqcv<ShaderCompiler.CompilationResult>(ref fcwez);
            RenderingEngineBase.hnqcv<ShaderCompiler.CompilationResult>(ref fcwfb);
            RenderingEngineBase.hnqcv<ShaderCompiler.CompilationResult>(ref fcwfc);
            RenderingEngineBase.hnqcv<ShaderCompiler.CompilationResult>(ref fcwfd);
            RenderingEngineBase.hnqcv<ShaderCompiler.CompilationResult>(ref fcwfk);
            RenderingEngineBase.hnqcv<ShaderCompiler.CompilationResult>(ref fcwfl);
            RenderingEngineBase.hnqcv<ShaderCompiler.CompilationResult>(ref fcwfm);
            RenderingEngineBase.hnqcv<ShaderCompiler.CompilationResult>(ref fcwfe);
            RenderingEngineBase.hnqcv<ShaderCompiler.CompilationResult>(ref fcwfh);
            RenderingEngineBase.hnqcv<ShaderCompiler.CompilationResult>(ref fcwfi);
            RenderingEngineBase.hnqcv<ShaderCompiler.CompilationResult>(ref fcwfj);
            RenderingEngineBase.hnqcv<ShaderCompiler.CompilationResult>(ref fcwfg);
            RenderingEngineBase.hnqcv<ShaderCompiler.CompilationResult>(ref fcwff);
            RenderingEngineBase.hnqcv<ShaderCompiler.CompilationResult>(ref fcwfa);
            RenderingEngineBase.hnqcv<D3D11.VertexShader>(ref fcwdt);
            RenderingEngineBase.hnqcv<ShaderCompiler.CompilationResult>(ref fcwft);
            RenderingEngineBase.hnqcv<ShaderCompiler.CompilationResult>(ref fcwfu);
            RenderingEngineBase.hnqcv<D3D11.VertexShader>(ref fcwds);
            RenderingEngineBase.hnqcv<D3D11.PixelShader>(ref fcwek);
            RenderingEngineBase.hnqcv<ShaderCompiler.CompilationResult>(ref fcwfx);
            RenderingEngineBase.hnqcv<ShaderCompiler.CompilationResult>(ref fcwfy);
            RenderingEngineBase.hnqcv<D3D11.PixelShader>(ref fcwel);
            RenderingEngineBase.hnqcv<D3D11.PixelShader>(ref fcwem);
            RenderingEngineBase.hnqcv<ShaderCompiler.CompilationResult>(ref fcwfw);

            //release shaders
            RenderingEngineBase.hnqcv<D3D11.VertexShader>(ref fcwdu);
            RenderingEngineBase.hnqcv<D3D11.VertexShader>(ref fcwdv);
            RenderingEngineBase.hnqcv<D3D11.PixelShader>(ref fcwen);
            RenderingEngineBase.hnqcv<D3D11.VertexShader>(ref fcwda);
            RenderingEngineBase.hnqcv<D3D11.VertexShader>(ref fcwdb);
            RenderingEngineBase.hnqcv<D3D11.VertexShader>(ref fcwdc);
            RenderingEngineBase.hnqcv<D3D11.VertexShader>(ref fcwde);
            RenderingEngineBase.hnqcv<D3D11.VertexShader>(ref fcwdd);
            RenderingEngineBase.hnqcv<D3D11.VertexShader>(ref fcwdg);
            RenderingEngineBase.hnqcv<D3D11.VertexShader>(ref fcweb);
            RenderingEngineBase.hnqcv<D3D11.VertexShader>(ref fcwdh);
            RenderingEngineBase.hnqcv<D3D11.PixelShader>(ref fcwdw);
            RenderingEngineBase.hnqcv<D3D11.PixelShader>(ref fcwdx);
            RenderingEngineBase.hnqcv<D3D11.PixelShader>(ref fcwdy);
            RenderingEngineBase.hnqcv<D3D11.PixelShader>(ref fcwdz);
            // fcwea must be non-null and hold at least three entries here, or the indexing throws.
            // Each slot is passed by reference on its own.
            RenderingEngineBase.hnqcv<D3D11.PixelShader>(ref fcwea[0]);
            RenderingEngineBase.hnqcv<D3D11.PixelShader>(ref fcwea[1]);
            RenderingEngineBase.hnqcv<D3D11.PixelShader>(ref fcwea[2]);
            RenderingEngineBase.hnqcv<D3D11.PixelShader>(ref fcwec);
            RenderingEngineBase.hnqcv<D3D11.PixelShader>(ref fcwed);
            RenderingEngineBase.hnqcv<D3D11.PixelShader>(ref fcwee);
            RenderingEngineBase.hnqcv<D3D11.PixelShader>(ref fcwef);
            RenderingEngineBase.hnqcv<D3D11.PixelShader>(ref fcweg);
            RenderingEngineBase.hnqcv<D3D11.PixelShader>(ref fcweh);
            RenderingEngineBase.hnqcv<D3D11.PixelShader>(ref fcwei);
            RenderingEngineBase.hnqcv<D3D11.PixelShader>(ref fcwej);
            RenderingEngineBase.hnqcv<D3D11.GeometryShader>(ref fcweo);
            RenderingEngineBase.hnqcv<D3D11.GeometryShader>(ref fcweq);
            RenderingEngineBase.hnqcv<D3D11.GeometryShader>(ref fcwer);
            RenderingEngineBase.hnqcv<D3D11.GeometryShader>(ref fcwes);
            RenderingEngineBase.hnqcv<D3D11.GeometryShader>(ref fcwet);
            RenderingEngineBase.hnqcv<D3D11.GeometryShader>(ref fcweu);
            RenderingEngineBase.hnqcv<D3D11.GeometryShader>(ref fcwep);
            RenderingEngineBase.hnqcv<D3D11.GeometryShader>(ref fcwev);
            RenderingEngineBase.hnqcv<D3D11.GeometryShader>(ref fcwew);
            RenderingEngineBase.hnqcv<ShaderCompiler.CompilationResult>(ref fcwgk);
            RenderingEngineBase.hnqcv<D3D11.GeometryShader>(ref fcwex);
            RenderingEngineBase.hnqcv<D3D11.VertexShader>(ref fcwdf);
            RenderingEngineBase.hnqcv<D3D11.VertexShader>(ref fcwdg);
            RenderingEngineBase.hnqcv<D3D11.VertexShader>(ref fcwdh);
            RenderingEngineBase.hnqcv<D3D11.VertexShader>(ref fcwdi);
            RenderingEngineBase.hnqcv<D3D11.VertexShader>(ref fcwdk);
            RenderingEngineBase.hnqcv<D3D11.VertexShader>(ref fcwdj);
            RenderingEngineBase.hnqcv<D3D11.VertexShader>(ref fcwcz);
            RenderingEngineBase.hnqcv<D3D11.VertexShader>(ref fcwdl);
            RenderingEngineBase.hnqcv<D3D11.VertexShader>(ref fcwdm);
            RenderingEngineBase.hnqcv<D3D11.VertexShader>(ref fcwdn);
            RenderingEngineBase.hnqcv<D3D11.VertexShader>(ref fcwdo);
            RenderingEngineBase.hnqcv<D3D11.VertexShader>(ref fcwdp);
            RenderingEngineBase.hnqcv<D3D11.VertexShader>(ref fcwdq);
            RenderingEngineBase.hnqcv<D3D11.VertexShader>(ref fcwdr);

            //release buffers
            RenderingEngineBase.hnqcv<D3D11.Buffer>(ref fcwbi);
            RenderingEngineBase.hnqcv<D3D11.Buffer>(ref fcwbj);
            RenderingEngineBase.hnqcv<D3D11.Buffer>(ref fcwbk);
            RenderingEngineBase.hnqcv<D3D11.Buffer>(ref fcwbl);
            RenderingEngineBase.hnqcv<D3D11.Buffer>(ref fcwbo);
            RenderingEngineBase.hnqcv<D3D11.Buffer>(ref fcwbp);
            RenderingEngineBase.hnqcv<D3D11.Buffer>(ref fcwbq);
            RenderingEngineBase.hnqcv<D3D11.Buffer>(ref fcwbr);

            //release input layouts
            RenderingEngineBase.hnqcv<D3D11.InputLayout>(ref fcwgl);
            RenderingEngineBase.hnqcv<D3D11.InputLayout>(ref fcwgy);
            RenderingEngineBase.hnqcv<D3D11.InputLayout>(ref fcwgw);
            RenderingEngineBase.hnqcv<D3D11.InputLayout>(ref fcwgx);
            RenderingEngineBase.hnqcv<D3D11.InputLayout>(ref fcwgt);
            RenderingEngineBase.hnqcv<D3D11.InputLayout>(ref fcwgu);
            RenderingEngineBase.hnqcv<D3D11.InputLayout>(ref fcwgv);
            RenderingEngineBase.hnqcv<D3D11.InputLayout>(ref fcwgp);
            RenderingEngineBase.hnqcv<D3D11.InputLayout>(ref fcwgq);
            RenderingEngineBase.hnqcv<D3D11.InputLayout>(ref fcwgr);
            RenderingEngineBase.hnqcv<D3D11.InputLayout>(ref fcwgs);
            RenderingEngineBase.hnqcv<D3D11.InputLayout>(ref fcwgo);
            RenderingEngineBase.hnqcv<D3D11.InputLayout>(ref fcwgm);
            RenderingEngineBase.hnqcv<D3D11.InputLayout>(ref fcwgn);
            RenderingEngineBase.hnqcv<D3D11.InputLayout>(ref fcwgz);
            RenderingEngineBase.hnqcv<D3D11.InputLayout>(ref fcwha);
            RenderingEngineBase.hnqcv<D3D11.InputLayout>(ref fcwhb);
            RenderingEngineBase.hnqcv<D3D11.InputLayout>(ref fcwhc);
            RenderingEngineBase.hnqcv<D3D11.InputLayout>(ref fcwhd);
            RenderingEngineBase.hnqcv<D3D11.InputLayout>(ref fcwhe);
            RenderingEngineBase.hnqcv<D3D11.InputLayout>(ref fcwhf);
            RenderingEngineBase.hnqcv<D3D11.InputLayout>(ref fcwhg);

            //clear main targets before releasing views
            if (fcwax != null)
            {
                fcwax.OutputMerger.SetRenderTargets((D3D11.DepthStencilView)null, (D3D11.RenderTargetView)null);
            }
            // With the targets unbound, the main render target view, the sampler, the shader
            // resource views and the textures and their views are released.
            RenderingEngineBase.hnqcv<D3D11.RenderTargetView>(ref fcway);
            RenderingEngineBase.hnqcv<D3D11.SamplerState>(ref fcwbh);
            RenderingEngineBase.hnqcv<D3D11.ShaderResourceView>(ref fcwcl);
            RenderingEngineBase.hnqcv<D3D11.ShaderResourceView>(ref fcwcm);
            RenderingEngineBase.hnqcv<D3D11.Texture2D>(ref fcwcb);
            RenderingEngineBase.hnqcv<D3D11.Texture2D>(ref fcwcd);
            RenderingEngineBase.hnqcv<D3D11.Texture2D>(ref fcwcc);
            RenderingEngineBase.hnqcv<D3D11.Texture2D>(ref fcwjq);
            RenderingEngineBase.hnqcv<D3D11.RenderTargetView>(ref fcwjt);
            RenderingEngineBase.hnqcv<D3D11.ShaderResourceView>(ref fcwjw);
            RenderingEngineBase.hnqcv<D3D11.Texture2D>(ref fcwjr);
            RenderingEngineBase.hnqcv<D3D11.RenderTargetView>(ref fcwju);
            RenderingEngineBase.hnqcv<D3D11.ShaderResourceView>(ref fcwjx);
            RenderingEngineBase.hnqcv<D3D11.Texture2D>(ref fcwjs);
            RenderingEngineBase.hnqcv<D3D11.RenderTargetView>(ref fcwjv);
            RenderingEngineBase.hnqcv<D3D11.ShaderResourceView>(ref fcwjy);
            RenderingEngineBase.hnqcv<D3D11.RenderTargetView>(ref fcwaz);
            RenderingEngineBase.hnqcv<D3D11.RenderTargetView>(ref fcwba);
            // Called after the texture and view fields above are released and before the Direct3D
            // 9 interop objects.
            ceibz();

            //release Direct3D9 interop resources
            RenderingEngineBase.hnqcv<D3D9.Surface>(ref fcwch);
            RenderingEngineBase.hnqcv<D3D11.Texture2D>(ref fcwcf);
            RenderingEngineBase.hnqcv<D3D11.Texture2D>(ref fcwcg);
            RenderingEngineBase.hnqcv<D3D11.Query>(ref fcwix);
            RenderingEngineBase.hnqcv<D3D9.DeviceEx>(ref fcwci);
            RenderingEngineBase.hnqcv<D3D9.Direct3DEx>(ref fcwcj);
            hnqqy();
            fcwjg = null;
            fcwjn = null;
            fcwjl = null;
            fcwjk = null;
            fcwjj = null;
            RenderingEngineBase.hnqcv<D3D11.Texture2D>(ref fcwjo);
            RenderingEngineBase.hnqcv<D3D11.ShaderResourceView>(ref fcwjp);
            // The parent window handle is reset to IntPtr.Zero together with the interop objects.
            m_parentHandle = IntPtr.Zero;

            //release states
            RenderingEngineBase.hnqcv<D3D11.RasterizerState>(ref fcwbm);
            RenderingEngineBase.hnqcv<D3D11.Texture2D>(ref fcwhh);
            RenderingEngineBase.hnqcv<D3D11.DepthStencilState>(ref fcwbg);
            RenderingEngineBase.hnqcv<D3D11.DepthStencilView>(ref fcwhi);
            RenderingEngineBase.hnqcv<D3D11.SamplerState>(ref fcwaq);
            // The DXGI adapter is released ahead of the DXGI factory.
            RenderingEngineBase.hnqcv<DXGI.Adapter>(ref fcwkk);
            RenderingEngineBase.hnqcv<DXGI.Factory>(ref fcwck);
            RenderingEngineBase.hnqcv<gtapz>(ref fcwiw);
            RenderingEngineBase.hnqcv<D3D11.Buffer>(ref fcwbs);
            RenderingEngineBase.hnqcv<D3D11.Buffer>(ref fcwbt);
            RenderingEngineBase.hnqcv<gtanv>(ref fcwkf);
            // The swap chain is released before the device context and the device.
            RenderingEngineBase.hnqcv<DXGI.SwapChain>(ref fcwbf);

            //release the device context and the device
            if (fcwax != null && !fcwax.IsDisposed)
            {
                fcwax.ClearState();
                fcwax.Flush();
                RenderingEngineBase.hnqcv<D3D11.DeviceContext>(ref fcwax);
            }
            // The device is released last, after everything made from it. If the first attempt
            // throws, the release is tried once more and a second exception is swallowed.
            try
            {
                RenderingEngineBase.hnqcv<D3D11.Device>(ref fcwbx);
            }
            catch (Exception)
            {
                try
                {
                    RenderingEngineBase.hnqcv<D3D11.Device>(ref fcwbx);
                }
                catch
                {
                }
            }
            // Set to null whether or not either release attempt succeeded, so later code sees no
            // device.
            fcwbx = null;
        }

        /// <summary>
        /// Copies the settings of the current sampler state into the given description.
        /// </summary>
        /// <param name="description"></param>
        private void CopySamplerDescription(ref D3D11.SamplerStateDescription description)
        {
            // With no current sampler state, the description is left exactly as the caller passed
            // it.
            if (fcwbh != null)
            {
                // The values are copied field by field into the caller's struct. Because it is
                // passed by reference, the caller's own variable is changed.
                D3D11.SamplerStateDescription current = fcwbh.Description;
                description.AddressU = current.AddressU;
                description.AddressV = current.AddressV;
                description.AddressW = current.AddressW;
                description.BorderColor = current.BorderColor;
                description.ComparisonFunction = current.ComparisonFunction;
                description.Filter = current.Filter;
                description.MaximumAnisotropy = current.MaximumAnisotropy;
                description.MaximumLod = current.MaximumLod;
                description.MinimumLod = current.MinimumLod;
                description.MipLodBias = current.MipLodBias;
            }
        }

        #endregion Methods
    }
}
