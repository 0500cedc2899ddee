/*
 * Sets up and feeds a Direct3D 11 rendering backend through SharpDX. It compiles or loads shaders,
 * creates input layouts and sampler state, fills vertex buffers for grids, quads and lines, and
 * picks triangles with a ray. Shader loading goes through mtrpw. That method first looks for
 * precompiled bytecode among the assembly's embedded resources, keyed by shader name, entry point
 * and a defines key from mtrpz, and otherwise decodes and compiles embedded source. The buffer
 * methods work on jjklc instances passed as jjksk and return quietly for any other type; the grid
 * updates edit vertex arrays in place before an optional upload, and mttge walks the same arrays
 * to find the nearest hit.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM;
using SharpDX;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using SharpDX.Mathematics.Interop;
using EffectFlags = ElvaRo.RenderingDefinitions.EffectFlags;

internal partial class jjklj : RenderingEngineBase, jjknq
{
    /// <summary>
    /// Creates the input layout only if the slot is empty or its layout was disposed, so repeated
    /// calls reuse the existing object. The layout is built on device mtrfd against the compiled
    /// bytecode's input signature.
    /// </summary>
    private void mtrpt(ref InputLayout layout, CompilationResult compilationResult, InputElement[] elements, string name)
    {
        if (layout == null || layout.IsDisposed)
        {
            layout = new InputLayout(this.mtrfd, compilationResult.Bytecode.Data, elements);
        }
        return;
    }

    /// <summary>
    /// Comparison for sorting adapters by dedicated video memory in ascending order. It returns -1,
    /// 0 or 1 after converting both sizes through jjkli.mtrdq, so a list sorted with it ends with
    /// the adapter that has the most memory.
    /// </summary>
    private int mtrpu(Adapter first, Adapter second)
    {
        if (jjkli.mtrdq(first.Description.DedicatedVideoMemory) < jjkli.mtrdq(second.Description.DedicatedVideoMemory))
        {
            return -1;
        }
        else
        {
            if (jjkli.mtrdq(first.Description.DedicatedVideoMemory) == jjkli.mtrdq(second.Description.DedicatedVideoMemory))
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }
    }

    /// <summary>
    /// Resets the values in mtrfb to fixed defaults and prepares the descriptions for an off-screen
    /// texture and its view, plus one sampler.
    /// </summary>
    private void mtrpv()
    {
        this.mtrfb.mtpyh = 1.0F;
        this.mtrfb.mtpyi = 1.0F;
        this.mtrfb.mtpyn = 0.5F;
        this.mtrfb.mtpyd = new RawColor4(1.0F, 1.0F, 1.0F, 1.0F);
        this.mtrfb.mtpyf = new RawColor4(1.0F, 1.0F, 1.0F, 1.0F);
        this.mtrfb.mtpyo = 16.0F;
        this.mtrfb.mtpyp = 0.0F;
        this.mtrfb.mtpyg = new RawColor4(0.0F, 0.0F, 0.0F, 1.0F);
        this.mtrfb.mtpym = 0.5F;
        this.mtrfb.mtpyq = 1.0F;
        this.mtrfb.mtpyr = 1.0F;
        this.mtrfb.mtpys = 1.0F;
        this.mtrfb.mtpyu = 0;
        this.mtrfb.mtpyv = 0;
        // The texture description is rebuilt only when its size no longer matches the back buffer;
        // an unchanged size keeps the previous description. For example, a 1920x1080 back buffer
        // gives a 1920x1080 texture with one mip level and no multisampling, four 32-bit float
        // channels, bindable both as render target and as shader input.
        if (this.mtrdv.Width != this.m_iBackBufferW || this.mtrdv.Height != this.m_iBackBufferH)
        {
            this.mtrdv = default(Texture2DDescription);
            this.mtrdv.ArraySize = 1;
            this.mtrdv.BindFlags = BindFlags.ShaderResource | BindFlags.RenderTarget;
            this.mtrdv.CpuAccessFlags = CpuAccessFlags.None;
            this.mtrdv.MipLevels = 1;
            this.mtrdv.OptionFlags = ResourceOptionFlags.None;
            this.mtrdv.SampleDescription.Count = 1;
            this.mtrdv.SampleDescription.Quality = 0;
            this.mtrdv.Usage = ResourceUsage.Default;
            this.mtrdv.Width = this.m_iBackBufferW;
            this.mtrdv.Height = this.m_iBackBufferH;
            this.mtrdv.Format = Format.R32G32B32A32_Float;
        }
        // The view description is reset on every call, unlike the texture description above.
        this.mtrdu = default(ShaderResourceViewDescription);
        this.mtrdu.Buffer.ElementCount = 1;
        this.mtrdu.Dimension = ShaderResourceViewDimension.Texture2D;
        // The sampler is created once and kept. Border addressing with an opaque black border
        // means samples outside the texture read black instead of wrapping or clamping.
        if (this.mtrdw == null)
        {
            SamplerStateDescription ssd = default(SamplerStateDescription);
            ssd.AddressU = TextureAddressMode.Border;
            ssd.AddressV = TextureAddressMode.Border;
            ssd.AddressW = TextureAddressMode.Border;
            ssd.Filter = Filter.Anisotropic;
            ssd.BorderColor = new RawColor4(0.0F, 0.0F, 0.0F, 1.0F);
            this.mtrdw = new SamplerState(this.mtrfd, ssd);
        }
        return;
    }

    /// <summary>
    /// Runs the base handling first, then mtrsq, so mtrsq sees the state the base class has just
    /// updated.
    /// </summary>
    public override void mudva(float first, float second, bool flag)
    {
        base.mudva(first, second, flag);
        this.mtrsq();
        return;
    }

    /// <summary>
    /// Shorthand compile with no flags that looks up the shader's default preprocessor defines by
    /// name through mtrpx. Because of this, mtrpz produces the default defines key for it when
    /// building the compiled resource name.
    /// </summary>
    internal CompilationResult mtrpw(string shaderName, string entryPoint, string profile)
    {
        ShaderFlags flags = ShaderFlags.None;
        ShaderMacro[] defines = mtrpx(shaderName);
        return this.mtrpw(shaderName, entryPoint, profile, flags, false, defines, SharpDX.D3DCompiler.EffectFlags.None);
    }

    /// <summary>
    /// Maps an effect to its integer table. Both basic variants share the jjkkr table, and any
    /// other effect gets an empty array rather than null.
    /// </summary>
    private static int[] mtquv(EffectFlags effect)
    {
        switch (effect)
        {
            case EffectFlags.BasicEffect:
            case EffectFlags.BasicEffectPhong:
                return jjkkr.mtquv;
            case EffectFlags.IntensityEffect2D:
                return jjkkt.mtquv;
            case EffectFlags.MultiColorLineEffect:
                return jjkku.mtquv;
            case EffectFlags.PersistentIntensityEffect:
                return jjkkv.mtquv;
            case EffectFlags.BlurEffect:
                return jjkks.mtquv;
            case EffectFlags.VolumeEffect:
                return jjkkw.mtquv;
            default:
                return new int[0];
        }
    }

    /// <summary>
    /// Builds the preprocessor defines for an effect. The basic variants use jjkkr's own builder,
    /// while the others pass their integer table to their mtqut; effects not listed yield an empty
    /// array.
    /// </summary>
    private static ShaderMacro[] mtrpx(EffectFlags effect)
    {
        ShaderMacro[] macros = new ShaderMacro[0];
        switch (effect)
        {
            case EffectFlags.BasicEffect:
            case EffectFlags.BasicEffectPhong:
                macros = jjkkr.mtqus();
                break;
            case EffectFlags.IntensityEffect2D:
                macros = jjkkt.mtqut(jjkkt.mtquv);
                break;
            case EffectFlags.MultiColorLineEffect:
                macros = jjkku.mtqut(jjkku.mtquv);
                break;
            case EffectFlags.PersistentIntensityEffect:
                macros = jjkkv.mtqut(jjkkv.mtquv);
                break;
            case EffectFlags.BlurEffect:
                macros = jjkks.mtqut(jjkks.mtquv);
                break;
            case EffectFlags.VolumeEffect:
                macros = jjkkw.mtqut(jjkkw.mtquv);
                break;
        }
        return macros;
    }

    private static ShaderMacro[] mtrpx(string shaderName)
    {
        return mtrpx(mtrpy(shaderName));
    }

    /// <summary>
    /// Resolves a shader name to its effect by comparing it against fixed names in order. An
    /// unmatched name returns default(EffectFlags), and the defines then chosen in mtrpx follow
    /// from that value.
    /// </summary>
    private static EffectFlags mtrpy(string shaderName)
    {
        if (shaderName == jjkxj.mudtt(22472))
        {
            return EffectFlags.BasicEffect;
        }
        if (shaderName == jjkxj.mudtt(22492))
        {
            return EffectFlags.IntensityEffect2D;
        }
        if (shaderName == jjkxj.mudtt(22062))
        {
            return EffectFlags.MultiColorLineEffect;
        }
        if (shaderName == jjkxj.mudtt(22067))
        {
            return EffectFlags.PersistentIntensityEffect;
        }
        if (shaderName == jjkxj.mudtt(22046))
        {
            return EffectFlags.BlurEffect;
        }
        if (shaderName == jjkxj.mudtt(22035))
        {
            return EffectFlags.VolumeEffect;
        }
        return default(EffectFlags);
    }

    /// <summary>
    /// Overload with no shader flags. Unlike the three-argument form it does not add default
    /// defines, so a null defines argument compiles with none.
    /// </summary>
    internal CompilationResult mtrpw(string shaderName, string entryPoint, string profile, [Optional] ShaderMacro[] defines, [Optional] bool compileFromSource)
    {
        ShaderFlags flags = ShaderFlags.None;
        return this.mtrpw(shaderName, entryPoint, profile, flags, compileFromSource, defines, SharpDX.D3DCompiler.EffectFlags.None);
    }

    /// <summary>
    /// Builds the text that identifies a set of defines inside a compiled resource name. When
    /// jjkli.mtrcu reports a match with the shader's default defines, a fixed key is used, and null
    /// or empty defines get another fixed key. Otherwise each macro contributes its name followed
    /// directly by its definition, joined by a separator; for example {A,1} and {B,2} give "A1",
    /// separator, "B2".
    /// </summary>
    private static string mtrpz(ShaderMacro[] defines, string shaderName)
    {
        if (jjkli.mtrcu(mtrpx(shaderName), defines))
        {
            return jjkxj.mudtt(22122);
        }
        else
        {
            if (defines == null || defines.Length == 0)
            {
                return jjkxj.mudtt(22114);
            }
            else
            {
                string result = "";
                for (int i = 0; i < defines.Length; i++)
                {
                    ShaderMacro macro = defines[i];
                    if (i != 0)
                    {
                        result = result + jjkxj.mudtt(22119);
                    }
                    result = result + macro.Name + macro.Definition;
                }

                return result;
            }
        }
    }

    /// <summary>
    /// Loads or compiles one shader entry point and returns its compilation result. It throws jjksl
    /// when neither path yields usable bytecode.
    /// </summary>
    internal CompilationResult mtrpw(string shaderName, string entryPoint, string profile, ShaderFlags flags, [Optional] bool compileFromSource, [Optional] ShaderMacro[] defines, SharpDX.D3DCompiler.EffectFlags effectFlags = SharpDX.D3DCompiler.EffectFlags.None)
    {
        string sourceResourceName = "";
        bool decodeSource = true;
        // The source resource name depends only on the shader name, while the compiled name also
        // includes the entry point and the defines key. Each entry point and define set therefore
        // needs its own precompiled resource.
        sourceResourceName = jjkxj.mudtt(22138) + shaderName + jjkxj.mudtt(22190);
        string definesKey = mtrpz(defines, shaderName);
        string compiledResourceName = jjkxj.mudtt(22204) + shaderName + jjkxj.mudtt(22244) + entryPoint + jjkxj.mudtt(22244) + definesKey + jjkxj.mudtt(22246);

        CompilationResult result = null;
        bool loaded = false;
        // Precompiled bytecode is tried first unless the caller asks for compilation from source.
        // Any exception from the lookup just counts as not loaded, so the source path below takes
        // over.
        if (!compileFromSource)
        {
            ShaderBytecode bytecode = null;
            try
            {
                loaded = this.mtrqb(compiledResourceName, out bytecode);
                if (loaded)
                {
                    result = new CompilationResult(bytecode, Result.Ok, jjkxj.mudtt(22267));
                }
            }
            catch
            {
                loaded = false;
            }
            finally
            {
                if (bytecode != null)
                {
                    bytecode.Dispose();
                }
            }
        }

        // Falling back to source is reported as a warning naming the missing compiled resource,
        // and then the embedded source text is read.
        if (!loaded)
        {
            this.mttun(MessageSeverity.Warning, EngineMessageType.ShaderLoadingFailed, jjkxj.mudtt(22214), string.Format(jjkxj.mudtt(22840), compiledResourceName), this, this, DateTime.Now);

            string source;
            try
            {
                loaded = this.mtrqb(sourceResourceName, out source);
            }
            catch (Exception ex)
            {
                // A failure while reading the source resource is wrapped in jjksl with the
                // original exception as inner exception; a resource that is simply not found
                // throws without one.
                throw new jjksl(EngineMessageType.ShaderLoadingFailed, jjkxj.mudtt(22636) + shaderName + jjkxj.mudtt(22601), DateTime.Now, ex);
            }

            if (!loaded)
            {
                throw new jjksl(EngineMessageType.ShaderLoadingFailed, jjkxj.mudtt(22636) + shaderName + jjkxj.mudtt(22715), DateTime.Now, null);
            }

            // The embedded source text is passed through jjkot.mtsul before compiling.
            // decodeSource is set to true above, so this step runs on each source load.
            if (decodeSource)
            {
                jjkot decoder = new jjkot();
                source = decoder.mtsul(source);
                decoder.Dispose();
            }

            Exception firstException;

            // The first compile uses the requested flags. If it throws, the error details go into
            // message and a second compile is tried with optimization skipped.
            try
            {
                result = ShaderBytecode.Compile(source, entryPoint, profile, flags, SharpDX.D3DCompiler.EffectFlags.None, defines, null, shaderName, SecondaryDataFlags.None, null);
            }
            catch (Exception compileException)
            {
                firstException = compileException;
                string message = jjkxj.mudtt(22718);
                this.mtrqa(firstException, ref message);

                try
                {
                    result = ShaderBytecode.Compile(source, entryPoint, profile, ShaderFlags.SkipOptimization, SharpDX.D3DCompiler.EffectFlags.None, defines, null, shaderName, SecondaryDataFlags.None, null);
                }
                catch (Exception retryException)
                {
                    message = message + jjkxj.mudtt(22676);
                    this.mtrqa(retryException, ref message);
                    loaded = false;
                    firstException = retryException;
                }

                // loaded is still true from the source read unless the retry threw. A successful
                // retry therefore logs a warning carrying the first exception, while a failed
                // retry logs a recoverable error carrying the retry's exception.
                if (loaded && result != null && !result.HasErrors)
                {
                    this.mttun(MessageSeverity.Warning, EngineMessageType.ShaderLoadingFailed, message, string.Format(jjkxj.mudtt(22733), profile, entryPoint, flags, firstException), this, this, DateTime.Now);
                }
                else
                {
                    this.mttun(MessageSeverity.RecoverableError, EngineMessageType.ShaderLoadingFailed, message, string.Format(jjkxj.mudtt(23545), profile, entryPoint, ShaderFlags.SkipOptimization, firstException), this, this, DateTime.Now);
                }

            }

            // A null result, or one reporting errors, ends in jjksl, so the source path never
            // returns a result with errors. The error case includes the compiler message in the
            // exception text.
            if (result == null)
            {
                throw new jjksl(EngineMessageType.ShaderLoadingFailed, jjkxj.mudtt(23220) + shaderName + jjkxj.mudtt(23277), DateTime.Now, null);
            }

            if (result.HasErrors)
            {
                throw new jjksl(EngineMessageType.ShaderLoadingFailed, jjkxj.mudtt(23220) + shaderName + jjkxj.mudtt(23258) + result.Message + jjkxj.mudtt(22715), DateTime.Now, null);
            }
        }

        return result;
    }

    /// <summary>
    /// Appends a formatted description of the exception to message. The checks run in order and the
    /// first match wins, so ArgumentException subclasses such as ArgumentNullException take the
    /// argument branch with their parameter name. SharpDX exceptions add their result descriptor
    /// fields and are labelled differently when the exception is a CompilationException.
    /// </summary>
    private void mtrqa(Exception exception, ref string message)
    {
        if (exception is NullReferenceException)
        {
            message = message + string.Format(jjkxj.mudtt(23882), exception.ToString());
        }
        else
        {
            if (exception is OutOfMemoryException)
            {
                message = message + string.Format(jjkxj.mudtt(23983), exception.ToString());
            }
            else
            {
                if (exception is NotImplementedException)
                {
                    message = message + string.Format(jjkxj.mudtt(26018), exception.ToString());
                }
                else
                {
                    if (exception is ArgumentException)
                    {
                        ArgumentException argumentException = exception as ArgumentException;
                        message = message + string.Format(jjkxj.mudtt(25985), argumentException.ParamName, exception.ToString());
                    }
                    else
                    {
                        if (exception is SharpDXException)
                        {
                            SharpDXException sharpDxException = exception as SharpDXException;
                            message = message + string.Format(jjkxj.mudtt(26087), exception is CompilationException ? jjkxj.mudtt(25720) : jjkxj.mudtt(25623), sharpDxException.Descriptor.ApiCode, sharpDxException.Descriptor.Code, sharpDxException.Descriptor.Description, sharpDxException.Descriptor.Module, sharpDxException.Descriptor.NativeApiCode, sharpDxException.Descriptor.Result.ToString(), exception.ToString());
                        }
                        else
                        {
                            message = message + string.Format(jjkxj.mudtt(25677), exception.ToString());
                        }
                    }
                }
            }
        }

        return;
    }

    /// <summary>
    /// Finds the first embedded resource whose name passes lhkmg.mtrwf for the given name and loads
    /// it as shader bytecode. It returns false with null bytecode when no resource matches or no
    /// stream opens. Errors from loading propagate after mttqz releases the stream in the finally
    /// block.
    /// </summary>
    private bool mtrqb(string resourceName, out ShaderBytecode bytecode)
    {
        Stream stream = null;
        bytecode = null;
        try
        {
            Assembly assembly = typeof(jjklj).Assembly;
            string fullName = assembly.GetManifestResourceNames().FirstOrDefault<string>(new Func<string, bool>(new lhkmg() { mtrwe = resourceName }.mtrwf));
            if (fullName != null)
            {
                stream = assembly.GetManifestResourceStream(fullName);
            }

            if (stream == null)
            {
                return false;
            }

            bytecode = ShaderBytecode.Load(stream);
        }
        finally
        {
            ElvaRo.RenderingEngine.RenderingEngineBase.mttqz(ref stream);
        }

        return true;
    }

    /// <summary>
    /// Same lookup as the bytecode overload but through lhkmh, reading the whole resource as text.
    /// On a miss, text stays empty and the result is false; the reader is released before the
    /// stream it wraps.
    /// </summary>
    private bool mtrqb(string resourceName, out string text)
    {
        Stream stream = null;
        StreamReader reader = null;
        text = "";
        try
        {
            Assembly assembly = typeof(jjklj).Assembly;
            string fullName = assembly.GetManifestResourceNames().FirstOrDefault<string>(new Func<string, bool>(new lhkmh() { mtrwe = resourceName }.mtrwf));
            if (fullName != null)
            {
                stream = assembly.GetManifestResourceStream(fullName);
            }

            if (stream == null)
            {
                return false;
            }

            reader = new StreamReader(stream);
            text = reader.ReadToEnd();
        }
        finally
        {
            ElvaRo.RenderingEngine.RenderingEngineBase.mttqz(ref reader);
            ElvaRo.RenderingEngine.RenderingEngineBase.mttqz(ref stream);
        }

        return true;
    }

    /// <summary>
    /// Creates three triangle-list buffers of vertexCount vertices each and sets the mtpzj field of
    /// every vertex. The first buffer gets firstValue, and the other two get secondValue and
    /// thirdValue, or the reverse when swapValues is set. Each buffer uses stride 16 and the mtqzx
    /// array; positions stay at their defaults here, and mudwh and mudwi write mtpzl into this same
    /// array.
    /// </summary>
    public override void mudwf(int firstValue, int secondValue, int thirdValue, int vertexCount, bool swapValues, out jjksk firstBuffer, out jjksk secondBuffer, out jjksk thirdBuffer)
    {
        jjklc first = new jjklc(this);
        jjklc second = new jjklc(this);
        jjklc third = new jjklc(this);
        first.mtran = PrimitiveTopology.TriangleList;
        second.mtran = PrimitiveTopology.TriangleList;
        third.mtran = PrimitiveTopology.TriangleList;
        first.mtqzx = new jjksi[vertexCount];
        second.mtqzx = new jjksi[vertexCount];
        third.mtqzx = new jjksi[vertexCount];
        for (int i = 0; i < vertexCount; i++)
        {
            first.mtqzx[i].mtpzj = firstValue;
            if (swapValues)
            {
                second.mtqzx[i].mtpzj = thirdValue;
                third.mtqzx[i].mtpzj = secondValue;
            }
            else
            {
                second.mtqzx[i].mtpzj = secondValue;
                third.mtqzx[i].mtpzj = thirdValue;
            }
        }

        first.mtrao = vertexCount;
        second.mtrao = vertexCount;
        third.mtrao = vertexCount;
        first.mtraq = 16;
        first.mtqzr = jjklc.qmcfl.mtqzx;
        second.mtraq = 16;
        second.mtqzr = jjklc.qmcfl.mtqzx;
        third.mtraq = 16;
        third.mtqzr = jjklc.qmcfl.mtqzx;
        firstBuffer = first;
        secondBuffer = second;
        thirdBuffer = third;
        return;
    }

    /// <summary>
    /// Prepares a position-only buffer for pointCount points. When the given buffer is a jjklc it
    /// is reused, after its old resource mtqxs is detached and released through jjkli.mtrdm. The
    /// stride is 12 bytes, three 32-bit floats per Vector3.
    /// </summary>
    public override void mudwg(int pointCount, jjkmv kind, ref jjksk buffer)
    {
        jjklc data = buffer as jjklc;
        if (data == null)
        {
            data = new jjklc(this);
        }
        else
        {
            jjkla oldResource = data.mtqxs;
            data.mtqxs = null;
            jjkli.mtrdm(oldResource);
        }

        data.mtrab = new SharpDX.Vector3[pointCount];
        data.mtrao = pointCount;
        data.mtraq = 12;
        data.mtqzr = jjklc.qmcfl.mtrab;
        // Pairs of kinds select the topology: mtqbp and mtqbr give line lists, mtqbq and mtqbs
        // line strips, mtqbt and mtqbw triangle lists, and every other kind a triangle strip.
        if (kind == jjkmv.mtqbp || kind == jjkmv.mtqbr)
        {
            data.mtran = PrimitiveTopology.LineList;
        }
        else if (kind == jjkmv.mtqbq || kind == jjkmv.mtqbs)
        {
            data.mtran = PrimitiveTopology.LineStrip;
        }
        else if (kind == jjkmv.mtqbt || kind == jjkmv.mtqbw)
        {
            data.mtran = PrimitiveTopology.TriangleList;
        }
        else
        {
            data.mtran = PrimitiveTopology.TriangleStrip;
        }

        buffer = data;
        return;
    }

    /// <summary>
    /// Writes one quad as two triangles, p0-p1-p3 and p3-p2-p0, into mtqzx starting at index. It
    /// advances index by six, so successive calls fill consecutive quads; the array must have room
    /// for six more vertices or the write throws.
    /// </summary>
    public override void mudwh(ref jjksk buffer, ref int index, ref Vector3 p0, ref Vector3 p1, ref Vector3 p2, ref Vector3 p3, ref Vector3 p4, bool flag)
    {
        jjklc data = buffer as jjklc;
        if (data == null)
        {
            return;
        }
        else
        {
            data.mtqzx[index++].mtpzl = p0;
            data.mtqzx[index++].mtpzl = p1;
            data.mtqzx[index++].mtpzl = p3;
            data.mtqzx[index++].mtpzl = p3;
            data.mtqzx[index++].mtpzl = p2;
            data.mtqzx[index++].mtpzl = p0;
        }

        return;
    }

    /// <summary>
    /// Same six-vertex quad write as mudwh, but split along the other diagonal as p0-p3-p1 and
    /// p1-p3-p2. The shared edge runs from p1 to p3 instead of from p0 to p3.
    /// </summary>
    public override void mudwi(ref jjksk buffer, ref int index, ref Vector3 p0, ref Vector3 p1, ref Vector3 p2, ref Vector3 p3, ref Vector3 p4, bool flag)
    {
        jjklc data = buffer as jjklc;
        if (data == null)
        {
            return;
        }
        else
        {
            data.mtqzx[index++].mtpzl = p0;
            data.mtqzx[index++].mtpzl = p3;
            data.mtqzx[index++].mtpzl = p1;
            data.mtqzx[index++].mtpzl = p1;
            data.mtqzx[index++].mtpzl = p3;
            data.mtqzx[index++].mtpzl = p2;
        }

        return;
    }

    /// <summary>
    /// Stores one point at index and advances it. mtrag is overwritten on each call, so after a run
    /// of calls it holds the value from the last one.
    /// </summary>
    public override void mudwj(ref jjksk buffer, ref int index, ref Vector3 point, int value)
    {
        jjklc data = buffer as jjklc;
        if (data == null)
        {
            return;
        }
        else
        {
            data.mtrab[index++] = point;
            data.mtrag = value;
        }

        return;
    }

    /// <summary>
    /// Runs lhkmi.mtrwk in parallel for each index from 0 to count, with the buffer, width, height
    /// and values captured in that object. Buffers with neither vertex array are ignored. Unless
    /// skipUpload is set, the vertices are then uploaded together with mtrae, preferring mtqzy when
    /// present and otherwise using mtqzu.
    /// </summary>
    public override void mueaw(jjksk buffer, int count, int width, int height, bool skipUpload, bool flag, ref float[] values)
    {
        jjklc data = buffer as jjklc;
        if (data == null)
        {
            return;
        }

        if (data.mtqzu == null && data.mtqzy == null)
        {
            return;
        }
        else
        {
            lhkmi state = new lhkmi();
            state.mtqnf = data;
            state.mtrwg = count;
            state.mtrwh = width;
            state.mtrwi = height;
            state.mtrwj = values;
            Parallel.For(0, state.mtrwg, new Action<int>(state.mtrwk));
            if (!skipUpload)
            {
                if (state.mtqnf.mtqzy != null)
                {
                    this.mtqkh<jjkjc>(state.mtqnf.mtqzy, state.mtqnf.mtrae, flag);
                }
                else
                {
                    this.mtqkh<jjkji>(state.mtqnf.mtqzu, state.mtqnf.mtrae, flag);
                }
            }
        }

        return;
    }

    /// <summary>
    /// Scrolls a grid of cells by one row and writes a new row, changing only Y values. Each cell
    /// holds six vertices, so with columnCount - 1 cells per row, cell (row, column) starts at
    /// ((row * (columnCount - 1)) + column) * 6.
    /// </summary>
    public override void mueax(jjksk buffer, int columnCount, int rowCount, int value, bool skipUpload, bool flag, int rowIndex, float[] previousRow, ref float[] newRow)
    {
        jjklc data = buffer as jjklc;
        if (data == null)
        {
            return;
        }
        else
        {
            int sourceOffset = 0;
            int targetOffset = 0;
            int row = 1;
            // Each cell in rows 1 to rowCount - 2 copies its Y values into the same cell one row
            // lower. For example, with columnCount 4, row 2 column 1 copies vertices 42 to 47 into
            // 24 to 29. Rows go in ascending order, so each row is read before the next pass
            // overwrites it.
            while (row < rowCount - 1)
            {
                int column = 0;
                while (column < columnCount - 1)
                {
                    sourceOffset = ((row * (columnCount - 1)) + column) * 6;
                    targetOffset = (((row - 1) * (columnCount - 1)) + column) * 6;
                    int vertex = 0;
                    while (vertex < 6)
                    {
                        if (data.mtqzy != null)
                        {
                            data.mtqzy[targetOffset + vertex].mtpzl.Y = data.mtqzy[sourceOffset + vertex].mtpzl.Y;
                        }
                        else
                        {
                            data.mtqzu[targetOffset + vertex].mtpzl.Y = data.mtqzu[sourceOffset + vertex].mtpzl.Y;
                        }

                        vertex++;
                    }

                    column++;
                }

                row++;
            }

            // The row at rowIndex is rebuilt from two height lines, giving two triangles per cell.
            // Vertices 0 and 1 take previousRow[i] and previousRow[i + 1], vertices 2, 3 and 5
            // take newRow[i], newRow[i] and newRow[i + 1], and vertex 4 repeats vertex 1. Both
            // arrays need columnCount entries.
            int i = 0;
            while (i < columnCount - 1)
            {
                targetOffset = ((rowIndex * (columnCount - 1)) + i) * 6;
                if (data.mtqzy != null)
                {
                    data.mtqzy[targetOffset].mtpzl.Y = previousRow[i];
                    data.mtqzy[targetOffset + 1].mtpzl.Y = previousRow[i + 1];
                    data.mtqzy[targetOffset + 2].mtpzl.Y = newRow[i];
                    data.mtqzy[targetOffset + 3].mtpzl.Y = newRow[i];
                    data.mtqzy[targetOffset + 4].mtpzl.Y = data.mtqzy[targetOffset + 1].mtpzl.Y;
                    data.mtqzy[targetOffset + 5].mtpzl.Y = newRow[i + 1];
                }
                else
                {
                    data.mtqzu[targetOffset].mtpzl.Y = previousRow[i];
                    data.mtqzu[targetOffset + 1].mtpzl.Y = previousRow[i + 1];
                    data.mtqzu[targetOffset + 2].mtpzl.Y = newRow[i];
                    data.mtqzu[targetOffset + 3].mtpzl.Y = newRow[i];
                    data.mtqzu[targetOffset + 4].mtpzl.Y = data.mtqzu[targetOffset + 1].mtpzl.Y;
                    data.mtqzu[targetOffset + 5].mtpzl.Y = newRow[i + 1];
                }

                i++;
            }

            // The upload's last argument is true only for triangle-list buffers. As in mueaw, the
            // mtqzy array takes precedence over mtqzu.
            if (!skipUpload)
            {
                if (data.mtqzy != null)
                {
                    this.mtrry<jjkjc>(data.mtqzy, flag, data.mtran == PrimitiveTopology.TriangleList);
                }
                else
                {
                    this.mtrry<jjkji>(data.mtqzu, flag, data.mtran == PrimitiveTopology.TriangleList);
                }
            }
        }

        return;
    }

    public override bool mudux()
    {
        return this.mtrga;
    }

    /// <summary>
    /// True only when the buffer is a jjklc that has its mtrae array.
    /// </summary>
    public override bool muebb(jjksk buffer)
    {
        jjklc data = buffer as jjklc;
        return data != null && data.mtrae != null;
    }

    public override bool mudys(jjksk buffer)
    {
        return false;
    }

    public override bool mudzm()
    {
        return false;
    }

    /// <summary>
    /// Returns the distance to the nearest triangle hit by the ray, or float.MaxValue when nothing
    /// is hit; in that case hitResult is the zero vector and hitValue is -1. Each time a hit is
    /// closer than the best so far, mtqjy fills hitResult and hitValue, so nearer hits replace
    /// earlier ones.
    /// </summary>
    public override float mttge(bool translate, Vector3 offset, jjksk buffer, ref Ray ray, Vector3 viewDirection, out Vector3 hitResult, out float hitValue)
    {
        float closest = float.MaxValue;
        float distance = -1.0F;
        hitValue = -1.0F;
        hitResult = default(Vector3);
        Vector3 hitPoint;
        jjklc data = buffer as jjklc;
        if (data != null)
        {
            int count = 0;
            Vector3 normal;
            // With an index array, each three entries of mtrae name one triangle in mtqzy. A
            // triangle is skipped when the dot product of the view direction and its first
            // vertex's normal is negative. For example, view (0,0,1) and normal (0,0,-1) give -1,
            // so that triangle is skipped.
            if (data.mtrae != null)
            {
                count = data.mtrae.Length;
                for (int i = 0; i < count; i += 3)
                {
                    normal = data.mtqzy[data.mtrae[i]].mtpzm;
                    if (viewDirection.X * normal.X + viewDirection.Y * normal.Y + viewDirection.Z * normal.Z < 0.0F)
                    {
                        continue;
                    }

                    Vector3 position = data.mtqzy[data.mtrae[i]].mtpzl;
                    Vector3 v0 = new Vector3(position.X, position.Y, position.Z);
                    position = data.mtqzy[data.mtrae[i + 1]].mtpzl;
                    Vector3 v1 = new Vector3(position.X, position.Y, position.Z);
                    position = data.mtqzy[data.mtrae[i + 2]].mtpzl;
                    Vector3 v2 = new Vector3(position.X, position.Y, position.Z);
                    // With translate set, the ray origin is shifted by -offset so it can be tested
                    // against untranslated vertices. The distance is measured from the shifted
                    // origin, the frame the hit was found in.
                    if (translate)
                    {
                        Matrix translation = Matrix.Translation(new Vector3(-offset.X, -offset.Y, -offset.Z));
                        Vector3 origin;
                        Vector3.TransformCoordinate(ref ray.Position, ref translation, out origin);
                        Ray localRay = new Ray(origin, ray.Direction);
                        if (localRay.Intersects(ref v0, ref v1, ref v2, out hitPoint))
                        {
                            distance = Vector3.Distance(localRay.Position, hitPoint);
                            if (distance < closest)
                            {
                                Vector3 c0 = v0;
                                Vector3 c1 = v1;
                                Vector3 c2 = v2;
                                this.mtqjy(ref localRay, ref c0, ref c1, ref c2, ref viewDirection, out hitResult, out hitValue);
                                closest = distance;
                            }
                        }
                    }
                    else
                    {
                        if (ray.Intersects(ref v0, ref v1, ref v2, out hitPoint))
                        {
                            distance = Vector3.Distance(ray.Position, hitPoint);
                            if (distance < closest)
                            {
                                Vector3 c0 = v0;
                                Vector3 c1 = v1;
                                Vector3 c2 = v2;
                                this.mtqjy(ref ray, ref c0, ref c1, ref c2, ref viewDirection, out hitResult, out hitValue);
                                closest = distance;
                            }
                        }
                    }
                }
            }
            else
            {
                // Without indices, only triangle-list buffers with mtqzy are tested, taking
                // consecutive triples of vertices. Other buffers return float.MaxValue.
                if (data.mtqzy != null && data.mtran == PrimitiveTopology.TriangleList)
                {
                    int vertexCount = data.mtqzy.Length;
                    for (int i = 0; i < vertexCount; i += 3)
                    {
                        normal = data.mtqzy[i].mtpzm;
                        if (viewDirection.X * normal.X + viewDirection.Y * normal.Y + viewDirection.Z * normal.Z < 0.0F)
                        {
                            continue;
                        }

                        Vector3 position = data.mtqzy[i].mtpzl;
                        Vector3 v0 = new Vector3(position.X, position.Y, position.Z);
                        position = data.mtqzy[i + 1].mtpzl;
                        Vector3 v1 = new Vector3(position.X, position.Y, position.Z);
                        position = data.mtqzy[i + 2].mtpzl;
                        Vector3 v2 = new Vector3(position.X, position.Y, position.Z);
                        if (translate)
                        {
                            Matrix translation = Matrix.Translation(new Vector3(-offset.X, -offset.Y, -offset.Z));
                            Vector3 origin;
                            Vector3.TransformCoordinate(ref ray.Position, ref translation, out origin);
                            Ray localRay = new Ray(origin, ray.Direction);
                            if (localRay.Intersects(ref v0, ref v1, ref v2, out hitPoint))
                            {
                                distance = Vector3.Distance(localRay.Position, hitPoint);
                                if (distance < closest)
                                {
                                    Vector3 c0 = v0;
                                    Vector3 c1 = v1;
                                    Vector3 c2 = v2;
                                    this.mtqjy(ref localRay, ref c0, ref c1, ref c2, ref viewDirection, out hitResult, out hitValue);
                                    closest = distance;
                                }
                            }
                        }
                        else if (ray.Intersects(ref v0, ref v1, ref v2, out hitPoint))
                        {
                            distance = Vector3.Distance(ray.Position, hitPoint);
                            if (distance < closest)
                            {
                                Vector3 c0 = v0;
                                Vector3 c1 = v1;
                                Vector3 c2 = v2;
                                this.mtqjy(ref ray, ref c0, ref c1, ref c2, ref viewDirection, out hitResult, out hitValue);
                                closest = distance;
                            }
                        }
                    }
                }
            }
        }

        return closest;
    }
}
