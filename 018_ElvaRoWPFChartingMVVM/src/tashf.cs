/*
 * Draws through Direct3D 11 via SharpDX for the chart rendering engine: it copies a rectangle of a
 * stored texture to the screen as a quad, ray-casts volume models in two passes, reports a maximum
 * texture size for the device feature level, and stores per-volume settings on the model. Pipeline
 * bindings are cached in fields (amujx, amujy, amujz, amujt, amuju, amuka) and compared before
 * each set call so unchanged state is not rebound. The volume draw angcl fills constant buffers in
 * amuno, binds geometry, optionally renders back faces off screen in amunm, then draws front
 * faces. The amuex flag defers rebuilding the rasterizer state until amunq runs just before a
 * draw.
 */
using System;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM;
using SharpDX;
using SharpDX.Direct3D11;
using d = SharpDX.Direct3D;
using dg = SharpDX.DXGI;

using System.Runtime.CompilerServices;
internal partial class tashf : RenderingEngineBase, tasjm
{
    public override bool angcm(int textureId, int x, int y, int textureWidth, int textureHeight, ref RectangleRD rect)
    {
        // Returns false without drawing when amuoj rejects the texture found for textureId.
        tashk texture = amwre.amwoa(textureId) as tashk;
        if (amuoj(texture))
        {
            return false;
        }
        // Texture coordinates are the rectangle edges as fractions of the given texture size, e.g.
        // Left 64 in a 256-wide texture gives u0 = 0.25. A zero width or height makes these float
        // divisions infinite or NaN rather than throwing.
        float u0 = (float)rect.Left / textureWidth;
        float v0 = (float)rect.Top / textureHeight;
        float u1 = (float)rect.Right / textureWidth;
        float v1 = (float)rect.Bottom / textureHeight;
        // Corners go top-left, top-right, bottom-left, bottom-right, the order a triangle strip
        // needs so its two triangles cover the rectangle; every vertex gets the white colour
        // value.
        tasfd[] vertices = new tasfd[4];
        int color = ColorRD.White.amvqd();
        vertices[0].amsyz = rect.Left;
        vertices[0].amsza = rect.Top;
        vertices[0].amszd.X = u0;
        vertices[0].amszd.Y = v0;
        vertices[0].amsyu = color;
        vertices[1].amsyz = rect.Right;
        vertices[1].amsza = rect.Top;
        vertices[1].amszd.X = u1;
        vertices[1].amszd.Y = v0;
        vertices[1].amsyu = color;
        vertices[2].amsyz = rect.Left;
        vertices[2].amsza = rect.Bottom;
        vertices[2].amszd.X = u0;
        vertices[2].amszd.Y = v1;
        vertices[2].amsyu = color;
        vertices[3].amsyz = rect.Right;
        vertices[3].amsza = rect.Bottom;
        vertices[3].amszd.X = u1;
        vertices[3].amszd.Y = v1;
        vertices[3].amsyu = color;
        // The quad object amuje is reused across calls and only rebuilt when absent or flagged
        // amwor. The old buffer is detached from the field before disposal so nothing keeps a
        // disposed reference.
        if (amuje == null || amuje.amwor)
        {
            if (amuje != null && amuje.amtwm != null)
            {
                tasgw oldBuffer = amuje.amtwm;
                amuje.amtwm = null;
                ((IDisposable)oldBuffer).Dispose();
            }
            amuje = new tasgy(this);
            amuje.amtzh = d.PrimitiveTopology.TriangleStrip;
            amuje.amtzk = 20;
            amuje.amtyl = tasgy.lnstc.amtyn;
            amuje.amtzi = 4;
        }
        // A multisampled texture is resolved into a single-sample copy of the same size and
        // format, and the copy replaces amtqi, so later calls with this texture find a sample
        // count of 1 and skip this step.
        if (1 < texture.amtqi.Description.SampleDescription.Count)
        {
            Texture2DDescription sourceDescription = texture.amtqi.Description;
            Texture2DDescription resolvedDescription = default(Texture2DDescription);
            resolvedDescription.ArraySize = 1;
            resolvedDescription.BindFlags = sourceDescription.BindFlags;
            resolvedDescription.CpuAccessFlags = sourceDescription.CpuAccessFlags;
            resolvedDescription.Format = sourceDescription.Format;
            resolvedDescription.Height = sourceDescription.Height;
            resolvedDescription.MipLevels = sourceDescription.MipLevels;
            resolvedDescription.OptionFlags = sourceDescription.OptionFlags;
            resolvedDescription.SampleDescription.Count = 1;
            resolvedDescription.SampleDescription.Quality = 0;
            resolvedDescription.Usage = sourceDescription.Usage;
            resolvedDescription.Width = sourceDescription.Width;
            Texture2D resolved = new Texture2D(amudw, resolvedDescription);
            amucw.ResolveSubresource(texture.amtqi, 0, resolved, 0, sourceDescription.Format);
            RenderingEngineBase.amwoc(ref texture.amtqi);
            texture.amtqi = resolved;
        }
        // Only when the id changes is the previous id passed to amwre.amwoc and the new one to
        // amwnz, so repeated draws of one texture make no extra calls.
        if (amuje.amszs != textureId)
        {
            amwre.amwoc(amuje.amszs);
            amwre.amwnz(textureId, 1);
            amuje.amszs = textureId;
        }
        // Fresh vertices are assigned on every call, since the rectangle may differ between calls
        // even for the same texture.
        amuje.amtyn = vertices;
        amuje.anghq();
        amtgy(ref amuje, false);
        amwbf(amuje);
        return true;
    }

    /// <summary>
    /// Back-face pass: with front faces culled, the volume's back faces are drawn into its
    /// off-screen target amubm, which angcl later reads through amubk.
    /// </summary>
    private void amunm(tashd volume)
    {
        // The current cull mode is saved so it can be restored after the pass; other draws rely on
        // it.
        CullMode previousCullMode = amudm.CullMode;
        amwcq(tashs.amvah, CullMode.Front);
        // The off-screen texture must match the back buffer, so it is rebuilt when missing or
        // after a resize, e.g. from 800x600 to 1024x768.
        if (volume.amubl == null || volume.amubm == null)
        {
            amunn(volume);
        }
        else if (volume.amubl.Description.Width != m_iBackBufferW || volume.amubl.Description.Height != m_iBackBufferH)
        {
            volume.amubl.Dispose();
            volume.amubl = null;
            volume.amubm.Dispose();
            volume.amubm = null;
            amunn(volume);
        }
        amucw.OutputMerger.SetRenderTargets(volume.amubm);
        if (amujy != amufd)
        {
            amucw.PixelShader.Set(amufd);
            amujy = amufd;
        }
        if (amujz != null)
        {
            amucw.GeometryShader.Set(null);
            amujz = null;
        }
        if (amujt != d.PrimitiveTopology.TriangleList)
        {
            amucw.InputAssembler.PrimitiveTopology = d.PrimitiveTopology.TriangleList;
            amujt = d.PrimitiveTopology.TriangleList;
        }
        // amunq turns the description in amudm into a new rasterizer state, so the cull mode set
        // above applies to this draw.
        if (amuex)
        {
            amunq();
        }
        // All indices of the volume mesh are drawn in one call.
        amucw.DrawIndexed(volume.amwxa.Length, 0, 0);
        // Output goes back to the main render target amucx before returning, so later draws are
        // not sent to the off-screen texture.
        amucw.OutputMerger.SetRenderTargets(amucx);
        amwcq(tashs.amvah, previousCullMode);
    }

    private void amunn(tashd volume)
    {
        // The shared description amuco is resized to the back buffer before use, so each volume's
        // texture matches the screen.
        amuco.Width = m_iBackBufferW;
        amuco.Height = m_iBackBufferH;
        if (volume.amubl != null)
        {
            volume.amubl.Dispose();
        }
        // The texture is created before the two views because both are built over it; each earlier
        // object is disposed before being replaced.
        volume.amubl = new Texture2D(amudw, amuco);
        if (volume.amubk != null)
        {
            volume.amubk.Dispose();
        }
        volume.amubk = new ShaderResourceView(amudw, volume.amubl, amucn);
        if (volume.amubm != null)
        {
            volume.amubm.Dispose();
        }
        volume.amubm = new RenderTargetView(amudw, volume.amubl);
    }

    public override void angcl(tasov model, bool refreshBackFaces)
    {
        // Any failure is swallowed, and the catch only resets the render target to amucx so the
        // frame can continue on the main target.
        try
        {
            tashd volume = model as tashd;
            amung();
            amuno(volume);
            amunr(false);
            if (amujx != amuff)
            {
                amucw.VertexShader.Set(amuff);
                amujx = amuff;
            }
            if (amuju != amuhr)
            {
                amucw.InputAssembler.InputLayout = amuhr;
                amuju = amuhr;
            }
            if (amujt != d.PrimitiveTopology.TriangleList)
            {
                amucw.InputAssembler.PrimitiveTopology = d.PrimitiveTopology.TriangleList;
                amujt = d.PrimitiveTopology.TriangleList;
            }
            // Vertex and index buffers are created once per volume and rebuilt only when missing
            // or disposed. Vertex buffer size is amwwy times the stride amwwx; index buffer size
            // is 4 bytes per uint, e.g. 36 indices give 144 bytes.
            if (volume.amubd == null || volume.amubd.IsDisposed || volume.amubf == null || volume.amubf.IsDisposed)
            {
                RenderingEngineBase.amwoc(ref volume.amubd);
                RenderingEngineBase.amwoc(ref volume.amubf);
                volume.amubd = SharpDX.Direct3D11.Buffer.Create<tasov.hasbx>(amudw, BindFlags.VertexBuffer, volume.amwxb, volume.amwwy * volume.amwwx, ResourceUsage.Dynamic, CpuAccessFlags.Write, ResourceOptionFlags.None, 0);
                volume.amubf = SharpDX.Direct3D11.Buffer.Create<uint>(amudw, BindFlags.IndexBuffer, volume.amwxa, volume.amwxa.Length * 4, ResourceUsage.Dynamic, CpuAccessFlags.Write, ResourceOptionFlags.None, 0);
                volume.amubg = new VertexBufferBinding(volume.amubd, volume.amwwx, 0);
            }
            amucw.InputAssembler.SetVertexBuffers(0, volume.amubg);
            // R32_UInt matches the uint element type used to create the index buffer.
            amucw.InputAssembler.SetIndexBuffer(volume.amubf, dg.Format.R32_UInt, 0);
            // The back-face pass runs on request or when it has never produced a texture for this
            // volume.
            if (refreshBackFaces || volume.amubl == null)
            {
                amunm(volume);
            }
            amwcq(tashs.amuzz, true);
            if (amuka != amucp)
            {
                amucw.PixelShader.SetSampler(0, amucp);
                amuka = amucp;
            }
            if (amuex)
            {
                amunq();
            }
            // Slot 0 holds the volume data view from angex and slot 1 the back-face texture
            // written by amunm.
            amucw.PixelShader.SetShaderResources(0, new ShaderResourceView[] { volume.amubh });
            amucw.PixelShader.SetShaderResource(1, volume.amubk);
            // The pixel shader is picked from amufe by the volume's ray function, set through
            // angfg.
            if (amujy != amufe[(int)volume.amwxo])
            {
                amucw.PixelShader.Set(amufe[(int)volume.amwxo]);
                amujy = amufe[(int)volume.amwxo];
            }
            if (amujz != null)
            {
                amucw.GeometryShader.Set(null);
                amujz = null;
            }
            amucw.DrawIndexed(volume.amwxa.Length, 0, 0);
            amunr(false);
        }
        catch (Exception)
        {
            amucw.OutputMerger.SetRenderTargets(amucx);
        }
    }

    public override int angev()
    {
        char[] separators = new char[] { '_' };
        // A feature level name such as Level_9_3 splits on underscores into three parts; the
        // second and third decide the size.
        string[] levelParts = amudw.FeatureLevel.ToString().Split(separators);
        if (levelParts[1].Contains('9'))
        {
            if (levelParts[2].Contains('2'))
            {
                // Level 9.2 maps to 2048 and 9.3 to 4096; 9.1 falls through to the default amucu.
                return 2048;
            }
            if (levelParts[2].Contains('3'))
            {
                return 4096;
            }
        }
        else if (levelParts[1].Contains(tastd.anfys(88240)))
        {
            return 8192;
        }
        // Any level not matched above returns amucu.
        return amucu;
    }

    public override void angex(tasov model, byte[] data, int width, int height, int depth)
    {
        tashd volume = model as tashd;
        if (volume != null)
        {
            // A previous texture id (non-negative) is passed to amwhv before a new texture is made
            // from the data.
            if (0 <= volume.amwxc)
            {
                amwhv(volume.amwxc);
            }
            if (volume.amubh != null)
            {
                volume.amubh.Dispose();
            }
            ShaderResourceViewDescription viewDescription = default(ShaderResourceViewDescription);
            viewDescription.Buffer.ElementCount = 1;
            viewDescription.Dimension = d.ShaderResourceViewDimension.Texture2D;
            // amune returns a texture id, which is looked up again to get the Texture2D the view
            // wraps.
            volume.amwxc = amune(data, width, height, 255);
            Texture2D texture = (amwre.amwoa(volume.amwxc) as tashk).amtqi;
            volume.amubh = new ShaderResourceView(amudw, texture, viewDescription);
            // The depth is kept for amuno, which derives the slice layout from it.
            volume.amwxs = depth;
        }
    }

    public override void angey(tasov model, float value)
    {
        if (model != null)
        {
            model.amwxq = value;
        }
    }

    public override void angez(tasov model, int value)
    {
        if (model != null)
        {
            model.amwxn = value;
        }
    }

    public override void angfa(tasov model, float x, float y, float z)
    {
        if (model != null)
        {
            // W is 1 here and 0 in angfb, the homogeneous forms of a point and a direction.
            model.amwxd = new Vector4(x, y, z, 1f);
        }
    }

    public override void angfb(tasov model, float x, float y, float z)
    {
        if (model != null)
        {
            model.amwxe = new Vector4(x, y, z, 0f);
        }
    }

    public override void angfc(tasov model, float minX, float minY, float minZ, float maxX, float maxY, float maxZ)
    {
        if (model != null)
        {
            // Bounds in 0..1 are mapped to -1..1: the minimum is stored as 1 - 2*min and the
            // maximum as 2*max - 1, e.g. min 0.25 gives 0.5 and max 0.75 gives 0.5.
            model.amwxg = new Vector4(1f - minX * 2f, 1f - minY * 2f, 1f - minZ * 2f, 1f);
            model.amwxf = new Vector4(maxX * 2f - 1f, maxY * 2f - 1f, maxZ * 2f - 1f, 1f);
        }
    }

    public override void angfd(tasov model, float minX, float minY, float minZ, float maxX, float maxY, float maxZ)
    {
        if (model != null)
        {
            model.amwxi = new Vector4(minX, minY, minZ, 1f);
            model.amwxh = new Vector4(maxX, maxY, maxZ, 1f);
        }
    }

    public override void angfe(tasov model, float minX, float minY, float minZ, float maxX, float maxY, float maxZ, bool enabled)
    {
        if (model != null)
        {
            model.amwxl = enabled;
            model.amwxj = new Vector4(minX, minY, minZ, 1f);
            model.amwxk = new Vector4(maxX, maxY, maxZ, 1f);
        }
    }

    public override void angff(tasov model, bool enabled, int value1, int value2, int value3, int value4, int value5)
    {
        if (model != null)
        {
            model.amwxm.amvrl = enabled;
            model.amwxm.amvrm = value1;
            model.amwxm.amvrn = value2;
            model.amwxm.amvrp = value3;
            model.amwxm.amvro = value4;
            model.amwxm.amvrq = value5;
            // amvru runs after all five values and the flag are set, so it sees the complete set.
            model.amwxm.amvru();
        }
    }

    public override void angfg(tasov model, RayFunction rayFunction)
    {
        if (model != null)
        {
            model.amwxo = rayFunction;
        }
    }

    public override void angfh(tasov model, float value)
    {
        if (model != null)
        {
            model.amwxp = value;
        }
    }

    private void amuno(tashd volume)
    {
        // amuon may change the size by reference before the buffer is created, and that size is
        // used both for the buffer and its stride.
        int volumeBufferSize = Utilities.SizeOf<tasel>();
        amuon(ref volumeBufferSize);
        // The constant buffer is created once per volume; later draws only overwrite its contents.
        if (volume.amubi == null)
        {
            volume.amubi = new SharpDX.Direct3D11.Buffer(amudw, volumeBufferSize, ResourceUsage.Default, BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, volumeBufferSize);
        }
        tasel volumeConstants = default(tasel);
        volumeConstants.amswe = volume.amwxd;
        volumeConstants.amswf = volume.amwxe;
        volumeConstants.amswg = volume.amwxf;
        volumeConstants.amswh = volume.amwxg;
        volumeConstants.amswi = volume.amwxh;
        volumeConstants.amswj = volume.amwxi;
        volumeConstants.amswk = volume.amwxj;
        volumeConstants.amswl = volume.amwxk;
        volumeConstants.amswm = volume.amwxl;
        volumeConstants.amswn = volume.amwxp;
        // When amwxm's flag is on, the value comes from amvrt with amuey.amwff; otherwise the
        // stored amvrm is used directly.
        volumeConstants.amswp = volume.amwxm.amvrl ? volume.amwxm.amvrt(amuey.amwff) : volume.amwxm.amvrm;
        volumeConstants.amswo = volume.amwxq;
        volumeConstants.amswq = volume.amwxn;
        amucw.UpdateSubresource(ref volumeConstants, volume.amubi, 0, 0, 0, null);
        // Slot 1 is bound to both vertex and pixel shaders so both read the same volume constants.
        amucw.VertexShader.SetConstantBuffer(1, volume.amubi);
        amucw.PixelShader.SetConstantBuffer(1, volume.amubi);
        int viewBufferSize = Utilities.SizeOf<tasem>();
        amuon(ref viewBufferSize);
        if (volume.amubj == null)
        {
            volume.amubj = new SharpDX.Direct3D11.Buffer(amudw, viewBufferSize, ResourceUsage.Default, BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, viewBufferSize);
        }
        tasem viewConstants = default(tasem);
        // The square root of the depth, rounded up, e.g. depth 100 gives 10 and depth 50 gives 8;
        // the last slice index is depth - 1, here 49.
        viewConstants.amsws = (int)Math.Ceiling(Math.Sqrt(volume.amwxs));
        viewConstants.amswt = volume.amwxs - 1;
        // The back-buffer size goes in too, matching the off-screen texture built by amunn.
        viewConstants.amswr.X = m_iBackBufferW;
        viewConstants.amswr.Y = m_iBackBufferH;
        amucw.UpdateSubresource(ref viewConstants, volume.amubj, 0, 0, 0, null);
        amucw.VertexShader.SetConstantBuffer(2, volume.amubj);
        amucw.PixelShader.SetConstantBuffer(2, volume.amubj);
    }

    public override void angdc(tasog item)
    {
        amwbf(item);
    }

    private bool amunp(object item, bool unused = true)
    {
        tasgy quad = item as tasgy;
        // True only for a tasgy quad whose amwor flag is clear.
        return quad != null && !quad.amwor;
    }

    private void amunq()
    {
        // Without the flag the current rasterizer state is left in place.
        if (!amuex)
        {
            return;
        }
        // The old state is released before the replacement is made from amudm and bound; clearing
        // amuex stops it being rebuilt on every draw.
        RenderingEngineBase.amwoc(ref amudl);
        amudl = new RasterizerState(amudw, amudm);
        amucw.Rasterizer.State = amudl;
        amuex = false;
    }
}
