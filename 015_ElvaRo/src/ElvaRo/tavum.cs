/*
 * Supplies the Direct3D 11 side of a RenderingEngineBase through SharpDX: it obtains shader
 * bytecode, fills tavuf vertex meshes and hit-tests rays against them. Shader requests go from the
 * shorter rbfzr overloads into the full rbfzr. That method first looks for precompiled bytecode
 * among the assembly's embedded resources, under a key built from file name, entry point and
 * macros. Failing that, it reads embedded source text, passes it through tavxw.rbhdn and compiles
 * it, retrying once without optimization. Mesh builders allocate a tavuf, the quad and point
 * writers then fill it through a running index passed by ref, and the update methods change vertex
 * data in place before handing arrays to base-class upload helpers.
 */
namespace ElvaRo
{
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.RenderingEngine;
    using ElvaRo.WPF.Charting;
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Threading.Tasks;

    internal class tavum : RenderingEngineBase, tavwt
    {
        /// <summary>
        /// Shader-resource view description, recreated as a plain Texture2D view on every rbfzq
        /// call.
        /// </summary>
        [NonSerialized]
        private SharpDX.Direct3D11.ShaderResourceViewDescription rbfnq;
        /// <summary>
        /// Description of the back-buffer-sized float texture; rbfzq compares its Width and Height
        /// with the back buffer to decide whether to rebuild it.
        /// </summary>
        [NonSerialized]
        private SharpDX.Direct3D11.Texture2DDescription rbfnr;
        /// <summary>
        /// Sampler created once by rbfzq and then kept; later calls, including after a resize,
        /// reuse it.
        /// </summary>
        [NonSerialized]
        private SharpDX.Direct3D11.SamplerState rbfns;

        /// <summary>
        /// Settings object that rbfzq resets to start values, so it must be assigned before rbfzq
        /// runs.
        /// </summary>
        [NonSerialized]
        internal tavry rbfox;
        /// <summary>
        /// Device on which input layouts and the sampler are created; it must be set before rbfzo
        /// or rbfzq is called.
        /// </summary>
        [NonSerialized]
        internal SharpDX.Direct3D11.Device rbfoz;
        /// <summary>
        /// Flag reported by rbqxk.
        /// </summary>
        [NonSerialized]
        internal bool rbfpw;


        /// <summary>
        /// Creates the input layout in place only when the caller's reference is null or already
        /// disposed, so repeated calls keep one live layout. The layout is checked against the
        /// shader bytecode in avwyi, so avwyj must match that shader's input signature or creation
        /// fails.
        /// </summary>
        private void rbfzo(ref SharpDX.Direct3D11.InputLayout avwyh, SharpDX.D3DCompiler.CompilationResult avwyi, SharpDX.Direct3D11.InputElement[] avwyj, string avwyk)
        {
            if ((avwyh == null) || avwyh.IsDisposed)
            {
                avwyh = new SharpDX.Direct3D11.InputLayout(this.rbfoz, avwyi.Bytecode.Data, avwyj);
            }
        }

        /// <summary>
        /// Comparison that orders adapters by dedicated video memory, each size first passed
        /// through tavul.rbfnm. It returns -1 when the first is smaller, 0 when equal and 1
        /// otherwise, which sorts ascending when used as a Comparison delegate.
        /// </summary>
        private int rbfzp(SharpDX.DXGI.Adapter avwyh, SharpDX.DXGI.Adapter avwyi)
        {
            if (tavul.rbfnm(avwyh.Description.DedicatedVideoMemory) < tavul.rbfnm(avwyi.Description.DedicatedVideoMemory))
            {
                return -1;
            }
            if (tavul.rbfnm(avwyh.Description.DedicatedVideoMemory) == tavul.rbfnm(avwyi.Description.DedicatedVideoMemory))
            {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Resets the shared settings in rbfox to their start values and prepares descriptions for
        /// an off-screen target the size of the back buffer. It writes into rbfox and may create
        /// the sampler on rbfoz, so both must already be assigned.
        /// </summary>
        private void rbfzq()
        {
            this.rbfox.rbeij = 1f;
            this.rbfox.rbeik = 1f;
            this.rbfox.rbeip = 0.5f;
            this.rbfox.rbeif = new SharpDX.Mathematics.Interop.RawColor4(1f, 1f, 1f, 1f);
            this.rbfox.rbeih = new SharpDX.Mathematics.Interop.RawColor4(1f, 1f, 1f, 1f);
            this.rbfox.rbeiq = 16f;
            this.rbfox.rbeir = 0f;
            this.rbfox.rbeii = new SharpDX.Mathematics.Interop.RawColor4(0f, 0f, 0f, 1f);
            this.rbfox.rbeio = 0.5f;
            this.rbfox.rbeis = 1f;
            this.rbfox.rbeit = 1f;
            this.rbfox.rbeiu = 1f;
            this.rbfox.rbeiw = 0;
            this.rbfox.rbeix = 0;
            // A fresh description has Width and Height 0, so the first call with a non-empty back
            // buffer always builds it.
            if ((this.rbfnr.Width != this.m_iBackBufferW) || (this.rbfnr.Height != this.m_iBackBufferH))
            {
                this.rbfnr = new SharpDX.Direct3D11.Texture2DDescription();
                this.rbfnr.ArraySize = 1;
                this.rbfnr.BindFlags = SharpDX.Direct3D11.BindFlags.RenderTarget | SharpDX.Direct3D11.BindFlags.ShaderResource;
                this.rbfnr.CpuAccessFlags = SharpDX.Direct3D11.CpuAccessFlags.None;
                this.rbfnr.MipLevels = 1;
                this.rbfnr.OptionFlags = SharpDX.Direct3D11.ResourceOptionFlags.None;
                this.rbfnr.SampleDescription.Count = 1;
                this.rbfnr.SampleDescription.Quality = 0;
                this.rbfnr.Usage = SharpDX.Direct3D11.ResourceUsage.Default;
                this.rbfnr.Width = this.m_iBackBufferW;
                this.rbfnr.Height = this.m_iBackBufferH;
                // Four 32-bit float channels, one mip level and one sample, bound both as render
                // target and as shader input, so one pass can draw into it and a later pass can
                // sample it.
                this.rbfnr.Format = SharpDX.DXGI.Format.R32G32B32A32_Float;
            }
            this.rbfnq = new SharpDX.Direct3D11.ShaderResourceViewDescription();
            this.rbfnq.Buffer.ElementCount = 1;
            this.rbfnq.Dimension = SharpDX.Direct3D.ShaderResourceViewDimension.Texture2D;
            // Border addressing with an opaque black border colour makes lookups outside the 0 to
            // 1 range return black instead of repeating the edge texel.
            if (this.rbfns == null)
            {
                SharpDX.Direct3D11.SamplerStateDescription description = new SharpDX.Direct3D11.SamplerStateDescription();
                description.AddressU = SharpDX.Direct3D11.TextureAddressMode.Border;
                description.AddressV = SharpDX.Direct3D11.TextureAddressMode.Border;
                description.AddressW = SharpDX.Direct3D11.TextureAddressMode.Border;
                description.Filter = SharpDX.Direct3D11.Filter.Anisotropic;
                description.BorderColor = new SharpDX.Mathematics.Interop.RawColor4(0f, 0f, 0f, 1f);
                this.rbfns = new SharpDX.Direct3D11.SamplerState(this.rbfoz, description);
            }
        }

        /// <summary>
        /// Lets the base class handle the change first, then calls rbgcl so this engine reacts to
        /// the new values.
        /// </summary>
        public override void rbqxn(float avwyh, float avwyi, bool avwyj)
        {
            base.rbqxn(avwyh, avwyi, avwyj);
            this.rbgcl();
        }

        /// <summary>
        /// Shortest entry point: the file name alone picks the default macro set through
        /// rbfzs(string). No compile flags are used, and cached bytecode may be used because the
        /// force flag is false.
        /// </summary>
        internal SharpDX.D3DCompiler.CompilationResult rbfzr(string avwyh, string avwyi, string avwyj)
        {
            SharpDX.D3DCompiler.ShaderFlags flags = SharpDX.D3DCompiler.ShaderFlags.None;
            SharpDX.Direct3D.ShaderMacro[] avwyk = rbfzs(avwyh);
            return this.rbfzr(avwyh, avwyi, avwyj, flags, false, avwyk);
        }

        /// <summary>
        /// Maps each effect to the int array published by its tavt* type, with BasicEffect and
        /// BasicEffectPhong sharing tavtu's; any other value gives a new empty array.
        /// </summary>
        private static int[] rbfer(ElvaRo.RenderingDefinitions.EffectFlags avwyh)
        {
            switch (avwyh)
            {
                case ElvaRo.RenderingDefinitions.EffectFlags.BasicEffect:
                case ElvaRo.RenderingDefinitions.EffectFlags.BasicEffectPhong:
                    return tavtu.rbfer;

                case ElvaRo.RenderingDefinitions.EffectFlags.IntensityEffect2D:
                    return tavtw.rbfer;

                case ElvaRo.RenderingDefinitions.EffectFlags.MultiColorLineEffect:
                    return tavtx.rbfer;

                case ElvaRo.RenderingDefinitions.EffectFlags.PersistentIntensityEffect:
                    return tavty.rbfer;

                case ElvaRo.RenderingDefinitions.EffectFlags.BlurEffect:
                    return tavtv.rbfer;

                case ElvaRo.RenderingDefinitions.EffectFlags.VolumeEffect:
                    return tavtz.rbfer;
            }
            return new int[0];
        }

        /// <summary>
        /// Picks the default macro set for an effect. BasicEffect and BasicEffectPhong take
        /// tavtu.rbfeo() without arguments, and each other listed effect passes its own rbfer array
        /// to its rbfep. An unlisted effect keeps the empty array, so it compiles with no macros.
        /// </summary>
        private static SharpDX.Direct3D.ShaderMacro[] rbfzs(ElvaRo.RenderingDefinitions.EffectFlags avwyh)
        {
            SharpDX.Direct3D.ShaderMacro[] macroArray = new SharpDX.Direct3D.ShaderMacro[0];
            switch (avwyh)
            {
                case ElvaRo.RenderingDefinitions.EffectFlags.BasicEffect:
                case ElvaRo.RenderingDefinitions.EffectFlags.BasicEffectPhong:
                    macroArray = tavtu.rbfeo();
                    break;

                case ElvaRo.RenderingDefinitions.EffectFlags.IntensityEffect2D:
                    macroArray = tavtw.rbfep(tavtw.rbfer);
                    break;

                case ElvaRo.RenderingDefinitions.EffectFlags.MultiColorLineEffect:
                    macroArray = tavtx.rbfep(tavtx.rbfer);
                    break;

                case ElvaRo.RenderingDefinitions.EffectFlags.PersistentIntensityEffect:
                    macroArray = tavty.rbfep(tavty.rbfer);
                    break;

                case ElvaRo.RenderingDefinitions.EffectFlags.BlurEffect:
                    macroArray = tavtv.rbfep(tavtv.rbfer);
                    break;

                case ElvaRo.RenderingDefinitions.EffectFlags.VolumeEffect:
                    macroArray = tavtz.rbfep(tavtz.rbfer);
                    break;
            }
            return macroArray;
        }

        private static SharpDX.Direct3D.ShaderMacro[] rbfzs(string avwyh)
        {
            return rbfzs(rbfzt(avwyh));
        }

        /// <summary>
        /// Matches exact, case-sensitive file names. BasicEffectPhong has no file name of its own,
        /// and any other name, such as basiceffect.fx in lower case, falls through to 0, for which
        /// rbfzs returns no macros.
        /// </summary>
        private static ElvaRo.RenderingDefinitions.EffectFlags rbfzt(string avwyh)
        {
            if (avwyh == "BasicEffect.fx")
            {
                return ElvaRo.RenderingDefinitions.EffectFlags.BasicEffect;
            }
            if (avwyh == "IntensityEffect2D.fx")
            {
                return ElvaRo.RenderingDefinitions.EffectFlags.IntensityEffect2D;
            }
            if (avwyh == "MultiColorLineEffect.fx")
            {
                return ElvaRo.RenderingDefinitions.EffectFlags.MultiColorLineEffect;
            }
            if (avwyh == "PersistentIntensityEffect.fx")
            {
                return ElvaRo.RenderingDefinitions.EffectFlags.PersistentIntensityEffect;
            }
            if (avwyh == "BlurEffect.fx")
            {
                return ElvaRo.RenderingDefinitions.EffectFlags.BlurEffect;
            }
            if (avwyh == "VolumeEffect.fx")
            {
                return ElvaRo.RenderingDefinitions.EffectFlags.VolumeEffect;
            }
            return 0;
        }

        /// <summary>
        /// Same as the short overload but with explicit macros and force flag, still with no
        /// compile flags; null macros reach rbfzu as the no-macro case.
        /// </summary>
        internal SharpDX.D3DCompiler.CompilationResult rbfzr(string avwyh, string avwyi, string avwyj, [Optional] SharpDX.Direct3D.ShaderMacro[] avwyk, [Optional] bool avwyl)
        {
            SharpDX.D3DCompiler.ShaderFlags flags = SharpDX.D3DCompiler.ShaderFlags.None;
            return this.rbfzr(avwyh, avwyi, avwyj, flags, avwyl, avwyk);
        }

        /// <summary>
        /// Builds the macro part of the bytecode cache key. When tavul.rbfmq holds for the file's
        /// default macros and the given ones, the part is empty.
        /// </summary>
        private static string rbfzu(SharpDX.Direct3D.ShaderMacro[] avwyh, string avwyi)
        {
            if (tavul.rbfmq<SharpDX.Direct3D.ShaderMacro>(rbfzs(avwyi), avwyh))
            {
                return "";
            }
            // Otherwise a null or empty set becomes the literal marker <no-macro>, which keeps it
            // apart from the empty defaults key.
            if ((avwyh == null) || (avwyh.Length == 0))
            {
                return "<no-macro>";
            }
            string str = "";
            // Each macro contributes its name directly followed by its definition, joined with " ~
            // "; for example, macros (A, 1) and (B, 2) give A1 ~ B2.
            for (int i = 0; i < avwyh.Length; i++)
            {
                SharpDX.Direct3D.ShaderMacro macro = avwyh[i];
                if (i != 0)
                {
                    str = str + " ~ ";
                }
                str = str + macro.Name + macro.Definition;
            }
            return str;
        }

        /// <summary>
        /// Returns compiled bytecode for one shader entry point. Unless avwyl forces compilation,
        /// it first tries a precompiled resource. Failing that, it reads the source resource,
        /// compiles it with avwyk and, on an exception, retries once with SkipOptimization. On the
        /// source path, a missing resource, a null result or a result with errors ends in a tawbo
        /// exception instead of a return.
        /// </summary>
        internal SharpDX.D3DCompiler.CompilationResult rbfzr(string avwyh, string avwyi, string avwyj, SharpDX.D3DCompiler.ShaderFlags avwyk, [Optional] bool avwyl, [Optional] SharpDX.Direct3D.ShaderMacro[] avwym, SharpDX.D3DCompiler.EffectFlags avwyn = 0)
        {
            string str = "";
            bool flag = true;
            // Resource-name fragment for the shader source text, matched later by substring.
            str = "shaders\\" + avwyh + ".json";
            string b = rbfzu(avwym, avwyh);
            // Cache key for precompiled bytecode, such as [BasicEffect.fx|VS|A1 ~ B2]. Entry point
            // and macros are part of the key, so each variant needs its own resource.
            string str3 = "[" + avwyh + "|" + avwyi + "|" + b + "]";
            string avwyi2 = "";
            SharpDX.D3DCompiler.CompilationResult result = null;
            bool flag2 = false;
            // Cached bytecode is looked up only when compilation is not forced, and any exception
            // while loading it counts as a miss rather than an error.
            if (!avwyl)
            {
                SharpDX.D3DCompiler.ShaderBytecode avwyi3 = null;
                try
                {
                    flag2 = this.rbfzw(str3, out avwyi3);
                    if (flag2)
                    {
                        result = new SharpDX.D3DCompiler.CompilationResult(avwyi3, SharpDX.Result.Ok, "Ok");
                    }
                }
                catch (Exception)
                {
                    flag2 = false;
                }
                finally
                {
                    if (avwyi3 != null)
                    {
                        avwyi3.Dispose();
                    }
                }
            }
            // Reached on a cache miss and also when compilation was forced, so the warning below
            // is posted in both cases before falling back to the source text.
            if (!flag2)
            {
                this.rbidh(MessageSeverity.Warning, EngineMessageType.ShaderLoadingFailed, "Shader Loading from File Caused an Error", string.Format("ShaderFileLoading '{0}' Failed", str3), this, this, DateTime.Now);
                try
                {
                    // A read exception and a missing resource are both rethrown as tawbo; only the
                    // first keeps the original exception as inner exception.
                    flag2 = this.rbfzw(str, out avwyi2);
                }
                catch (Exception exception)
                {
                    throw new tawbo(EngineMessageType.ShaderLoadingFailed, "ShaderFileLoading '" + avwyh + "' Failed", DateTime.Now, exception);
                }
                if (!flag2)
                {
                    throw new tawbo(EngineMessageType.ShaderLoadingFailed, "ShaderFileLoading '" + avwyh + "' Failed", DateTime.Now, null);
                }
                // flag is set to true above and never changed, so the source always passes through
                // tavxw.rbhdn before compiling, and the helper is disposed right after.
                if (flag)
                {
                    tavxw avwyh4 = new tavxw();
                    string avwyi5 = avwyi2;
                    avwyi2 = avwyh4.rbhdn(avwyi5);
                    avwyh4.Dispose();
                }
                try
                {
                    // Compiles from text with the caller's flags and macros and no include
                    // handler, giving the file name as source name so compiler messages refer to
                    // it.
                    result = SharpDX.D3DCompiler.ShaderBytecode.Compile(avwyi2, avwyi, avwyj, avwyk, 0, avwym, null, avwyh, SharpDX.D3DCompiler.SecondaryDataFlags.None, null);
                }
                catch (Exception exception2)
                {
                    // The message text collects each failure's details through rbfzv, so the final
                    // log entry describes both attempts.
                    string avwyj6 = "Shader Compilation Failed";
                    this.rbfzv(exception2, ref avwyj6);
                    try
                    {
                        // Single retry, using SkipOptimization in place of the caller's flags.
                        result = SharpDX.D3DCompiler.ShaderBytecode.Compile(avwyi2, avwyi, avwyj, SharpDX.D3DCompiler.ShaderFlags.SkipOptimization, 0, avwym, null, avwyh, SharpDX.D3DCompiler.SecondaryDataFlags.None, null);
                    }
                    catch (Exception exception3)
                    {
                        // When the retry also throws, flag2 is cleared and exception2 takes the
                        // retry's exception, so the log below reports the later failure.
                        avwyj6 = avwyj6 + " (And Subsequent Fallback Failed)";
                        this.rbfzv(exception3, ref avwyj6);
                        flag2 = false;
                        exception2 = exception3;
                    }
                    // flag2 is still true from the successful source read unless the retry threw,
                    // so this branch means the retry produced usable bytecode and only a warning
                    // is logged.
                    if ((flag2 && (result != null)) && !result.HasErrors)
                    {
                        this.rbidh(MessageSeverity.Warning, EngineMessageType.ShaderLoadingFailed, avwyj6, string.Format("ShaderProfile '{0}', Entrypoint '{1}', with flags '{2}' failed. Using fallback flags, with error '{3}'.", new object[] { avwyj, avwyi, avwyk, exception2 }), this, this, DateTime.Now);
                    }
                    else
                    {
                        this.rbidh(MessageSeverity.RecoverableError, EngineMessageType.ShaderLoadingFailed, avwyj6, string.Format("ShaderProfile '{0}', Entrypoint '{1}', with flags '{2}' failed. Fallback failed as well.", new object[] { avwyj, avwyi, SharpDX.D3DCompiler.ShaderFlags.SkipOptimization, exception2 }), this, this, DateTime.Now);
                    }
                }
                // Final guards: whichever attempt ran, a missing or errored result throws rather
                // than being returned.
                if (result == null)
                {
                    throw new tawbo(EngineMessageType.ShaderLoadingFailed, "ShaderCompilation '" + avwyh + "' Failed", DateTime.Now, null);
                }
                if (result.HasErrors)
                {
                    throw new tawbo(EngineMessageType.ShaderLoadingFailed, "ShaderCompilation '" + avwyh + "' Failed: " + result.Message + "", DateTime.Now, null);
                }
            }
            return result;
        }

        /// <summary>
        /// Appends exception details to the message passed by ref. ArgumentException adds
        /// ParamName, and SharpDXException adds the fields of its result descriptor, tagged C for a
        /// CompilationException and S otherwise. Every other type adds its ToString text.
        /// </summary>
        private void rbfzv(Exception avwyh, ref string avwyi)
        {
            if (avwyh is NullReferenceException)
            {
                avwyi = avwyi + string.Format("; Exception:{0}", avwyh.ToString());
            }
            else if (avwyh is OutOfMemoryException)
            {
                avwyi = avwyi + string.Format("; Exception:{0}", avwyh.ToString());
            }
            else if (avwyh is NotImplementedException)
            {
                avwyi = avwyi + string.Format("; Exception:{0}", avwyh.ToString());
            }
            else if (avwyh is ArgumentException)
            {
                ArgumentException exception = avwyh as ArgumentException;
                avwyi = avwyi + string.Format("; Exception (arg:{0}):{1}", exception.ParamName, avwyh.ToString());
            }
            else if (avwyh is SharpDX.SharpDXException)
            {
                SharpDX.SharpDXException exception2 = avwyh as SharpDX.SharpDXException;
                avwyi = avwyi + string.Format("; Exception ({0}). ApiCode:{1}, Code:{2}, Description:{3}, Module:{4}, NatApiCode:{5}, Result:{6}. Exception:{7}", new object[] { (avwyh is SharpDX.CompilationException) ? "C" : "S", exception2.Descriptor.ApiCode, exception2.Descriptor.Code, exception2.Descriptor.Description, exception2.Descriptor.Module, exception2.Descriptor.NativeApiCode, exception2.Descriptor.Result.ToString(), avwyh.ToString() });
            }
            else
            {
                avwyi = avwyi + string.Format("; Exception:{0}", avwyh.ToString());
            }
        }

        /// <summary>
        /// Loads precompiled bytecode from the first embedded resource whose name contains the key,
        /// using String.Contains, an ordinal case-sensitive substring match. When several names
        /// contain it, the first one listed by GetManifestResourceNames wins. Returns false only
        /// when no stream is found; a failing Load throws to the caller.
        /// </summary>
        private bool rbfzw(string avwyh, out SharpDX.D3DCompiler.ShaderBytecode avwyi)
        {
            Stream stream = null;
            avwyi = null;
            try
            {
                Assembly assembly = typeof(tavum).Assembly;
                string resourceName = assembly.GetManifestResourceNames().FirstOrDefault<string>(avwyl => avwyl.Contains(avwyh));
                if (resourceName != null)
                {
                    stream = assembly.GetManifestResourceStream(resourceName);
                }
                if (stream == null)
                {
                    return false;
                }
                avwyi = SharpDX.D3DCompiler.ShaderBytecode.Load(stream);
            }
            finally
            {
                // Runs on every exit, including the early false return and a throwing Load, so the
                // stream reaches rbhzt in all cases.
                RenderingEngineBase.rbhzt<Stream>(ref stream);
            }
            return true;
        }

        /// <summary>
        /// Same lookup as the bytecode overload but reads the resource as text; avwyi stays an
        /// empty string when no resource matches.
        /// </summary>
        private bool rbfzw(string avwyh, out string avwyi)
        {
            Stream stream = null;
            StreamReader reader = null;
            avwyi = "";
            try
            {
                Assembly assembly = typeof(tavum).Assembly;
                string resourceName = assembly.GetManifestResourceNames().FirstOrDefault<string>(avwyl => avwyl.Contains(avwyh));
                if (resourceName != null)
                {
                    stream = assembly.GetManifestResourceStream(resourceName);
                }
                if (stream == null)
                {
                    return false;
                }
                reader = new StreamReader(stream);
                avwyi = reader.ReadToEnd();
            }
            finally
            {
                // The reader is released before the stream it wraps.
                RenderingEngineBase.rbhzt<StreamReader>(ref reader);
                RenderingEngineBase.rbhzt<Stream>(ref stream);
            }
            return true;
        }

        /// <summary>
        /// Builds three triangle-list meshes of avwyk vertices each, with every vertex of the first
        /// coloured avwyh; avwyl swaps which of avwyi and avwyj goes to the second and third mesh.
        /// Only colours, counts and topology are set here; positions keep their default values
        /// until written.
        /// </summary>
        public override void rbqys(int avwyh, int avwyi, int avwyj, int avwyk, bool avwyl, out tawbn avwym, out tawbn avwyn, out tawbn avwyo)
        {
            tavuf avwyp = new tavuf(this);
            tavuf avwyq = new tavuf(this);
            tavuf avwyr = new tavuf(this);
            avwyp.rbfkj = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
            avwyq.rbfkj = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
            avwyr.rbfkj = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
            avwyp.rbfjt = new tawbl[avwyk];
            avwyq.rbfjt = new tawbl[avwyk];
            avwyr.rbfjt = new tawbl[avwyk];
            for (int i = 0; i < avwyk; i++)
            {
                avwyp.rbfjt[i].Color = avwyh;
                if (avwyl)
                {
                    avwyq.rbfjt[i].Color = avwyj;
                    avwyr.rbfjt[i].Color = avwyi;
                }
                else
                {
                    avwyq.rbfjt[i].Color = avwyi;
                    avwyr.rbfjt[i].Color = avwyj;
                }
            }
            avwyp.rbfkk = avwyk;
            avwyq.rbfkk = avwyk;
            avwyr.rbfkk = avwyk;
            // rbfkm is 16 for these meshes and 12 for the Vector3 meshes built by rbqyt; rbfjn is
            // set to the ppejf member named like the array holding the vertices, here rbfjt.
            avwyp.rbfkm = 0x10;
            avwyp.rbfjn = tavuf.ppejf.rbfjt;
            avwyq.rbfkm = 0x10;
            avwyq.rbfjn = tavuf.ppejf.rbfjt;
            avwyr.rbfkm = 0x10;
            avwyr.rbfjn = tavuf.ppejf.rbfjt;
            avwym = avwyp;
            avwyn = avwyq;
            avwyo = avwyr;
        }

        /// <summary>
        /// Prepares a point or line mesh of avwyh Vector3 positions, with topology chosen by avwyi.
        /// It reuses avwyj when that is a tavuf and otherwise creates a new one. A reused mesh has
        /// rbfho cleared before the old value goes to tavul.rbfni, so the mesh no longer refers to
        /// it.
        /// </summary>
        public override void rbqyt(int avwyh, tavvy avwyi, ref tawbn avwyj)
        {
            tavuf avwyk = avwyj as tavuf;
            if (avwyk == null)
            {
                avwyk = new tavuf(this);
            }
            else
            {
                tavud rbfoz = avwyk.rbfho;
                avwyk.rbfho = null;
                tavul.rbfni(rbfoz);
            }
            // The position array is always replaced, so earlier positions are lost even when the
            // count is unchanged.
            avwyk.rbfjx = new SharpDX.Vector3[avwyh];
            avwyk.rbfkk = avwyh;
            avwyk.rbfkm = 12;
            avwyk.rbfjn = tavuf.ppejf.rbfjx;
            if ((avwyi == tavvy.rbelm) || (avwyi == tavvy.rbelo))
            {
                avwyk.rbfkj = SharpDX.Direct3D.PrimitiveTopology.LineList;
            }
            else if ((avwyi == tavvy.rbeln) || (avwyi == tavvy.rbelp))
            {
                avwyk.rbfkj = SharpDX.Direct3D.PrimitiveTopology.LineStrip;
            }
            else if ((avwyi == tavvy.rbelq) || (avwyi == tavvy.rbelt))
            {
                avwyk.rbfkj = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
            }
            else
            {
                // Any tavvy value not listed above becomes a triangle strip.
                avwyk.rbfkj = SharpDX.Direct3D.PrimitiveTopology.TriangleStrip;
            }
            avwyj = avwyk;
        }

        /// <summary>
        /// Writes one quad as two triangles, corners avwyj, avwyk, avwym and then avwym, avwyl,
        /// avwyj, split along the avwyj to avwym diagonal. The shared index advances by exactly 6,
        /// so consecutive calls pack quads back to back. When avwyh is not a tavuf, nothing is
        /// written and the index is unchanged.
        /// </summary>
        public override void rbqyu(ref tawbn avwyh, ref int avwyi, ref SharpDX.Vector3 avwyj, ref SharpDX.Vector3 avwyk, ref SharpDX.Vector3 avwyl, ref SharpDX.Vector3 avwym, ref SharpDX.Vector3 avwyn, bool avwyo)
        {
            tavuf avwyp = avwyh as tavuf;
            if (avwyp != null)
            {
                avwyp.rbfjt[avwyi++].rbejm = avwyj;
                avwyp.rbfjt[avwyi++].rbejm = avwyk;
                avwyp.rbfjt[avwyi++].rbejm = avwym;
                avwyp.rbfjt[avwyi++].rbejm = avwym;
                avwyp.rbfjt[avwyi++].rbejm = avwyl;
                avwyp.rbfjt[avwyi++].rbejm = avwyj;
            }
        }

        /// <summary>
        /// Same six-vertex quad as rbqyu but ordered avwyj, avwym, avwyk and then avwyk, avwym,
        /// avwyl, so the two triangles share the avwyk to avwym edge. rbrdk's height rewrite, which
        /// repeats vertex 1 at 4 and vertex 2 at 3, matches this order.
        /// </summary>
        public override void rbqyv(ref tawbn avwyh, ref int avwyi, ref SharpDX.Vector3 avwyj, ref SharpDX.Vector3 avwyk, ref SharpDX.Vector3 avwyl, ref SharpDX.Vector3 avwym, ref SharpDX.Vector3 avwyn, bool avwyo)
        {
            tavuf avwyp = avwyh as tavuf;
            if (avwyp != null)
            {
                avwyp.rbfjt[avwyi++].rbejm = avwyj;
                avwyp.rbfjt[avwyi++].rbejm = avwym;
                avwyp.rbfjt[avwyi++].rbejm = avwyk;
                avwyp.rbfjt[avwyi++].rbejm = avwyk;
                avwyp.rbfjt[avwyi++].rbejm = avwym;
                avwyp.rbfjt[avwyi++].rbejm = avwyl;
            }
        }

        /// <summary>
        /// Stores one position at the running index and advances it. The colour is one value for
        /// the whole mesh, so each call overwrites it and the last call's colour is kept.
        /// </summary>
        public override void rbqyw(ref tawbn avwyh, ref int avwyi, ref SharpDX.Vector3 avwyj, int color)
        {
            tavuf avwyk = avwyh as tavuf;
            if (avwyk != null)
            {
                avwyk.rbfjx[avwyi++] = avwyj;
                avwyk.rbfkc = color;
            }
        }

        /// <summary>
        /// Clamps exact zeros among the first avwyi values of avwyn to 0.000001 in the caller's own
        /// array, then uploads the mesh unless avwyl is set. A mesh with neither rbfju nor rbfjq
        /// returns before the array is touched.
        /// </summary>
        public override void rbrdj(tawbn avwyh, int avwyi, int avwyj, int avwyk, bool avwyl, bool avwym, ref float[] avwyn)
        {
            tavuf avwyp = avwyh as tavuf;
            if (avwyp != null)
            {
                if ((avwyp.rbfjq == null) && (avwyp.rbfju == null))
                {
                    return;
                }
                float[] rbexb = avwyn;
                // Each index is read and written only by its own iteration, so the parallel loop
                // needs no locking.
                Parallel.For(0, avwyi, delegate (int avwyec) {
                    if (rbexb[avwyec] == 0f)
                    {
                        rbexb[avwyec] = 0.000001f;
                    }
                });
                // rbfju takes precedence: when both arrays exist, only rbfju is passed to rbeue,
                // together with the index array rbfka.
                if (!avwyl)
                {
                    if (avwyp.rbfju != null)
                    {
                        this.rbeue<tavsf>(avwyp.rbfju, avwyp.rbfka, avwym);
                    }
                    else
                    {
                        this.rbeue<tavsl>(avwyp.rbfjq, avwyp.rbfka, avwym);
                    }
                }
            }
        }

        /// <summary>
        /// Scrolls a grid mesh of avwyj rows by avwyi columns by one row and writes new heights
        /// into row avwyn. Each row holds (avwyi - 1) cells of 6 vertices. Only Y values change, so
        /// the surface moves while X and Z keep the grid in place.
        /// </summary>
        public override void rbrdk(tawbn avwyh, int avwyi, int avwyj, int avwyk, bool avwyl, bool avwym, int avwyn, float[] avwyo, ref float[] avwyp)
        {
            tavuf avwys = avwyh as tavuf;
            if (avwys != null)
            {
                int num = 0;
                int num2 = 0;
                // Rows are copied in ascending order, row i into row i - 1, so each source row is
                // read before it is overwritten; descending order would copy one row into all of
                // them. Row avwyj - 1 is never a source. Example: avwyi = 4 gives 3 cells and 18
                // vertices per row, so row 2, starting at vertex 36, is copied to row 1, starting
                // at vertex 18.
                for (int i = 1; i < (avwyj - 1); i++)
                {
                    for (int j = 0; j < (avwyi - 1); j++)
                    {
                        num = ((i * (avwyi - 1)) + j) * 6;
                        num2 = (((i - 1) * (avwyi - 1)) + j) * 6;
                        for (int k = 0; k < 6; k++)
                        {
                            if (avwys.rbfju != null)
                            {
                                avwys.rbfju[num2 + k].rbejm.Y = avwys.rbfju[num + k].rbejm.Y;
                            }
                            else
                            {
                                avwys.rbfjq[num2 + k].rbejm.Y = avwys.rbfjq[num + k].rbejm.Y;
                            }
                        }
                    }
                }
                // Row avwyn takes vertices 0 and 1 from avwyo at columns n and n + 1, vertices 2
                // and 3 from avwyp[n] and vertex 5 from avwyp[n + 1], while vertex 4 repeats
                // vertex 1. Both arrays are read up to index avwyi - 1, so each needs at least
                // avwyi entries.
                for (int n = 0; n < (avwyi - 1); n++)
                {
                    num2 = ((avwyn * (avwyi - 1)) + n) * 6;
                    if (avwys.rbfju != null)
                    {
                        avwys.rbfju[num2].rbejm.Y = avwyo[n];
                        avwys.rbfju[num2 + 1].rbejm.Y = avwyo[n + 1];
                        avwys.rbfju[num2 + 2].rbejm.Y = avwyp[n];
                        avwys.rbfju[num2 + 3].rbejm.Y = avwyp[n];
                        avwys.rbfju[num2 + 4].rbejm.Y = avwys.rbfju[num2 + 1].rbejm.Y;
                        avwys.rbfju[num2 + 5].rbejm.Y = avwyp[n + 1];
                    }
                    else
                    {
                        avwys.rbfjq[num2].rbejm.Y = avwyo[n];
                        avwys.rbfjq[num2 + 1].rbejm.Y = avwyo[n + 1];
                        avwys.rbfjq[num2 + 2].rbejm.Y = avwyp[n];
                        avwys.rbfjq[num2 + 3].rbejm.Y = avwyp[n];
                        avwys.rbfjq[num2 + 4].rbejm.Y = avwys.rbfjq[num2 + 1].rbejm.Y;
                        avwys.rbfjq[num2 + 5].rbejm.Y = avwyp[n + 1];
                    }
                }
                // Upload is skipped when avwyl is set; the last argument tells rbgbt whether the
                // mesh is a triangle list.
                if (!avwyl)
                {
                    if (avwys.rbfju != null)
                    {
                        this.rbgbt<tavsf>(avwys.rbfju, avwym, avwys.rbfkj == SharpDX.Direct3D.PrimitiveTopology.TriangleList);
                    }
                    else
                    {
                        this.rbgbt<tavsl>(avwys.rbfjq, avwym, avwys.rbfkj == SharpDX.Direct3D.PrimitiveTopology.TriangleList);
                    }
                }
            }
        }

        public override bool rbqxk()
        {
            return this.rbfpw;
        }

        /// <summary>
        /// True only for a tavuf that carries an index array.
        /// </summary>
        public override bool rbrdo(tawbn avwyh)
        {
            tavuf avwyi = avwyh as tavuf;
            return ((avwyi != null) && (avwyi.rbfka != null));
        }

        /// <summary>
        /// Always false in this engine, whatever mesh is passed.
        /// </summary>
        public override bool rbrbf(tawbn avwyh)
        {
            return false;
        }

        /// <summary>
        /// Always false in this engine.
        /// </summary>
        public override bool rbrbz()
        {
            return false;
        }

        /// <summary>
        /// Hit-tests a ray against a tavuf and returns the distance from the ray origin to the
        /// nearest hit. It returns float.MaxValue when nothing is hit, or when the mesh is not a
        /// tavuf or has no index array and no triangle-list rbfju. For the nearest hit, rbetv fills
        /// avwym and avwyn; with no hit they stay the zero vector and -1.
        /// </summary>
        public override float rbhpd(bool avwyh, SharpDX.Vector3 avwyi, tawbn avwyj, ref SharpDX.Ray avwyk, SharpDX.Vector3 avwyl, out SharpDX.Vector3 avwym, out float avwyn)
        {
            float num = float.MaxValue;
            float rbejf = -1f;
            SharpDX.Vector3 rbejg;
            avwym = new SharpDX.Vector3();
            avwyn = -1f;
            tavuf avwyo = avwyj as tavuf;
            if (avwyo != null)
            {
                int length = 0;
                // Indexed path: each three entries of rbfka name one triangle's vertices in rbfju.
                // This path returns on its own, so the non-indexed path below is not tried.
                if (avwyo.rbfka != null)
                {
                    length = avwyo.rbfka.Length;
                    for (int i = 0; i < length; i += 3)
                    {
                        SharpDX.Vector3 rbejn = avwyo.rbfju[(int) avwyo.rbfka[i]].rbejn;
                        // A triangle is skipped when avwyl points against its first vertex's
                        // normal. For example, avwyl (0, 0, 1) and normal (0, 0, -1) give a dot
                        // product of -1, so that triangle is ignored, while a product of exactly 0
                        // is still tested.
                        if ((((avwyl.X * rbejn.X) + (avwyl.Y * rbejn.Y)) + (avwyl.Z * rbejn.Z)) >= 0f)
                        {
                            SharpDX.Vector3 rbejm = avwyo.rbfju[(int) avwyo.rbfka[i]].rbejm;
                            SharpDX.Vector3 vector4 = new SharpDX.Vector3(rbejm.X, rbejm.Y, rbejm.Z);
                            rbejm = avwyo.rbfju[(int) avwyo.rbfka[i + 1]].rbejm;
                            SharpDX.Vector3 a = new SharpDX.Vector3(rbejm.X, rbejm.Y, rbejm.Z);
                            rbejm = avwyo.rbfju[(int) avwyo.rbfka[i + 2]].rbejm;
                            SharpDX.Vector3 c = new SharpDX.Vector3(rbejm.X, rbejm.Y, rbejm.Z);
                            if (avwyh)
                            {
                                // With avwyh set, the ray origin is shifted by minus avwyi while
                                // the direction is kept, and distances are measured from the
                                // shifted origin.
                                SharpDX.Matrix translationMatrix = SharpDX.Matrix.Translation(new SharpDX.Vector3(-avwyi.X, -avwyi.Y, -avwyi.Z));
                                SharpDX.Vector3 vector9;
                                SharpDX.Vector3.TransformCoordinate(ref avwyk.Position, ref translationMatrix, out vector9);
                                SharpDX.Ray ray = new SharpDX.Ray(vector9, avwyk.Direction);
                                if (ray.Intersects(ref vector4, ref a, ref c, out rbejg))
                                {
                                    rbejf = SharpDX.Vector3.Distance(ray.Position, rbejg);
                                    // Only a strictly nearer hit replaces the outputs, so among
                                    // equal distances the first triangle found wins.
                                    if (rbejf < num)
                                    {
                                        SharpDX.Vector3 vector12 = vector4;
                                        SharpDX.Vector3 vector13 = a;
                                        SharpDX.Vector3 vector14 = c;
                                        this.rbetv(ref ray, ref vector12, ref vector13, ref vector14, ref avwyl, out avwym, out avwyn);
                                        num = rbejf;
                                    }
                                }
                            }
                            else if (avwyk.Intersects(ref vector4, ref a, ref c, out rbejg))
                            {
                                rbejf = SharpDX.Vector3.Distance(avwyk.Position, rbejg);
                                if (rbejf < num)
                                {
                                    SharpDX.Vector3 vector15 = vector4;
                                    SharpDX.Vector3 vector16 = a;
                                    SharpDX.Vector3 vector17 = c;
                                    this.rbetv(ref avwyk, ref vector15, ref vector16, ref vector17, ref avwyl, out avwym, out avwyn);
                                    num = rbejf;
                                }
                            }
                        }
                    }
                    return num;
                }
                // Without indices, only a triangle-list rbfju mesh is tested, with consecutive
                // vertex triples taken as triangles; strips and rbfjq meshes fall through to
                // float.MaxValue.
                if ((avwyo.rbfju != null) && (avwyo.rbfkj == SharpDX.Direct3D.PrimitiveTopology.TriangleList))
                {
                    tavsf[] rbfju = avwyo.rbfju;
                    length = rbfju.Length;
                    for (int j = 0; j < length; j += 3)
                    {
                        SharpDX.Vector3 rbejn = rbfju[j].rbejn;
                        if ((((avwyl.X * rbejn.X) + (avwyl.Y * rbejn.Y)) + (avwyl.Z * rbejn.Z)) >= 0f)
                        {
                            SharpDX.Vector3 rbejm = rbfju[j].rbejm;
                            SharpDX.Vector3 vector24 = new SharpDX.Vector3(rbejm.X, rbejm.Y, rbejm.Z);
                            rbejm = rbfju[j + 1].rbejm;
                            SharpDX.Vector3 a = new SharpDX.Vector3(rbejm.X, rbejm.Y, rbejm.Z);
                            rbejm = rbfju[j + 2].rbejm;
                            SharpDX.Vector3 c = new SharpDX.Vector3(rbejm.X, rbejm.Y, rbejm.Z);
                            if (avwyh)
                            {
                                SharpDX.Matrix translationMatrix = SharpDX.Matrix.Translation(new SharpDX.Vector3(-avwyi.X, -avwyi.Y, -avwyi.Z));
                                SharpDX.Vector3 vector29;
                                SharpDX.Vector3.TransformCoordinate(ref avwyk.Position, ref translationMatrix, out vector29);
                                SharpDX.Ray ray = new SharpDX.Ray(vector29, avwyk.Direction);
                                if (ray.Intersects(ref vector24, ref a, ref c, out rbejg))
                                {
                                    rbejf = SharpDX.Vector3.Distance(ray.Position, rbejg);
                                    if (rbejf < num)
                                    {
                                        SharpDX.Vector3 vector32 = vector24;
                                        SharpDX.Vector3 vector33 = a;
                                        SharpDX.Vector3 vector34 = c;
                                        this.rbetv(ref ray, ref vector32, ref vector33, ref vector34, ref avwyl, out avwym, out avwyn);
                                        num = rbejf;
                                    }
                                }
                            }
                            else if (avwyk.Intersects(ref vector24, ref a, ref c, out rbejg))
                            {
                                rbejf = SharpDX.Vector3.Distance(avwyk.Position, rbejg);
                                if (rbejf < num)
                                {
                                    SharpDX.Vector3 vector35 = vector24;
                                    SharpDX.Vector3 vector36 = a;
                                    SharpDX.Vector3 vector37 = c;
                                    this.rbetv(ref avwyk, ref vector35, ref vector36, ref vector37, ref avwyl, out avwym, out avwyn);
                                    num = rbejf;
                                }
                            }
                        }
                    }
                }
            }
            return num;
        }
    }
}
