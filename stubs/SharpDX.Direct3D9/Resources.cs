// Stand-in for SharpDX.Direct3D9 (not served here): the device, resources and helpers that
// ElvaRo.Core's Direct3D 9 engine calls. Nothing reaches a GPU: Direct3D answers as one plain
// adapter, the device records the state it is given and draws nothing; buffers, textures and
// surfaces (the back buffer too) hold memory of their size, so a lock hands back a stream the
// engine can write.
using System;
using System.Collections.Generic;
using SharpDX.Mathematics.Interop;

namespace SharpDX.Direct3D9
{
    public class Direct3D : DisposeBase
    {
        /// <summary>
        /// One plain adapter: adapter 0, on no particular monitor, of no known vendor.
        /// </summary>
        public Direct3D()
        {
            Adapters = new AdapterCollection { new AdapterInformation { Adapter = 0 } };
            Adapters[0].Details.Description = "Direct3D 9 stand-in adapter";
        }

        public AdapterCollection Adapters { get; private set; }

        public int AdapterCount
        {
            get { return Adapters.Count; }
        }

        public DisplayMode GetAdapterDisplayMode(int adapter)
        {
            return new DisplayMode { Format = Format.X8R8G8B8 };
        }

        /// <summary>
        /// The limits of a plain Direct3D 9 adapter without shaders or hardware vertex processing.
        /// </summary>
        public Capabilities GetDeviceCaps(int adapter, DeviceType deviceType)
        {
            return new Capabilities
            {
                MaxPrimitiveCount = 0xFFFFF,
                MaxVertexIndex = 0xFFFFFF,
                MaxTextureWidth = 8192,
                MaxTextureHeight = 8192,
                MaxActiveLights = 8,
                MaxSimultaneousTextures = 8,
                MaxStreams = 16,
                MaxUserClipPlanes = 6
            };
        }

        /// <summary>
        /// The adapter takes every windowed back buffer format.
        /// </summary>
        public bool CheckDeviceType(int adapter, DeviceType deviceType, Format adapterFormat, Format backBufferFormat, bool windowed)
        {
            return true;
        }

        public bool CheckDeviceMultisampleType(int adapter, DeviceType deviceType, Format surfaceFormat, bool windowed, MultisampleType multisampleType, out int qualityLevels, out Result result)
        {
            qualityLevels = 0;
            result = ResultCode.InvalidCall.Result;
            return false;
        }

        protected override void Dispose(bool disposing)
        {
        }
    }

    public class Direct3DEx : Direct3D
    {
    }

    public class Device : DisposeBase
    {
        private readonly Dictionary<RenderState, int> renderStates = new Dictionary<RenderState, int>();
        private readonly Dictionary<long, int> samplerStates = new Dictionary<long, int>();

        private readonly Dictionary<int, Surface> renderTargets = new Dictionary<int, Surface>();
        private PresentParameters present;
        private readonly IntPtr window;

        public Device(Direct3D direct3D, int adapter, DeviceType deviceType, IntPtr controlHandle, CreateFlags createFlags, params PresentParameters[] presentParameters)
        {
            Direct3D = direct3D;
            window = controlHandle;
            Reset(presentParameters);
        }

        public Direct3D Direct3D { get; private set; }
        public Surface DepthStencilSurface { get; set; }
        public IndexBuffer Indices { get; set; }
        public Material Material { get; set; }
        public RawRectangle ScissorRect { get; set; }
        public VertexDeclaration VertexDeclaration { get; set; }
        public VertexFormat VertexFormat { get; set; }
        public Viewport Viewport { get; set; }

        public void BeginScene() { }
        public void EndScene() { }
        public void Present() { }
        /// <summary>
        /// Takes the back buffer size; a zero width or height is the window's client size, as in
        /// Direct3D. The viewport covers the back buffer.
        /// </summary>
        public void Reset(params PresentParameters[] presentParameters)
        {
            present = presentParameters[0];
            System.Windows.Forms.Control control = System.Windows.Forms.Control.FromHandle(window);
            int width = present.BackBufferWidth != 0 || control == null ? present.BackBufferWidth : control.ClientSize.Width;
            int height = present.BackBufferHeight != 0 || control == null ? present.BackBufferHeight : control.ClientSize.Height;
            Viewport = new Viewport { Width = width, Height = height, MaxDepth = 1 };
            renderTargets.Clear();
        }
        public void Clear(ClearFlags flags, RawColorBGRA color, float z, int stencil) { }
        public void Clear(ClearFlags flags, RawColor4 color, float z, int stencil) { }
        public Result TestCooperativeLevel() { return ResultCode.Success.Result; }

        public void SetRenderState(RenderState state, int value) { renderStates[state] = value; }
        public void SetRenderState(RenderState state, bool value) { renderStates[state] = value ? 1 : 0; }
        public void SetRenderState(RenderState state, float value) { renderStates[state] = BitConverter.ToInt32(BitConverter.GetBytes(value), 0); }
        public void SetRenderState<T>(RenderState state, T value) where T : struct, IConvertible { renderStates[state] = value.ToInt32(null); }

        public void SetSamplerState(int sampler, SamplerState state, int value) { samplerStates[((long)sampler << 32) | (uint)state] = value; }
        public void SetSamplerState(int sampler, SamplerState state, TextureFilter value) { SetSamplerState(sampler, state, (int)value); }
        public void SetSamplerState(int sampler, SamplerState state, TextureAddress value) { SetSamplerState(sampler, state, (int)value); }

        public int GetSamplerState(int sampler, SamplerState state)
        {
            int value;
            return samplerStates.TryGetValue(((long)sampler << 32) | (uint)state, out value) ? value : 0;
        }

        public void SetTransform(TransformState state, RawMatrix matrix) { }
        public void SetTransform(TransformState state, ref RawMatrix matrix) { }
        public void SetTexture(int sampler, BaseTexture texture) { }
        public void SetLight(int index, ref Light light) { }
        public void EnableLight(int index, bool enable) { }
        public void SetClipPlane(int index, RawVector4 plane) { }
        public void SetRenderTarget(int index, Surface target) { renderTargets[index] = target; }

        /// <summary>
        /// The surface last set at the index; at index 0 the back buffer until one is set.
        /// </summary>
        public Surface GetRenderTarget(int index)
        {
            Surface target;
            return renderTargets.TryGetValue(index, out target) && target != null ? target : index == 0 ? GetBackBuffer(0, 0) : null;
        }

        public Surface GetBackBuffer(int swapChain, int backBuffer)
        {
            return new Surface(this, new SurfaceDescription { Width = Viewport.Width, Height = Viewport.Height, Format = present.BackBufferFormat, MultiSampleType = present.MultiSampleType, Usage = Usage.RenderTarget });
        }
        public void GetRenderTargetData(Surface renderTarget, Surface destination) { }
        public void StretchRectangle(Surface source, Surface destination, TextureFilter filter) { }
        public void StretchRectangle(Surface source, RawRectangle? sourceRectangle, Surface destination, RawRectangle? destinationRectangle, TextureFilter filter) { }
        public void SetStreamSource(int stream, VertexBuffer buffer, int offset, int stride) { }
        public void SetStreamSourceFrequency(int stream, int frequency, StreamSource source) { }
        public void ResetStreamSourceFrequency(int stream) { }
        public void DrawPrimitives(PrimitiveType type, int startVertex, int primitiveCount) { }
        public void DrawIndexedPrimitive(PrimitiveType type, int baseVertexIndex, int minVertexIndex, int numVertices, int startIndex, int primCount) { }
        public void DrawUserPrimitives<T>(PrimitiveType type, int primitiveCount, T[] data) where T : struct { }
        public void DrawUserPrimitives<T>(PrimitiveType type, int startIndex, int primitiveCount, T[] data) where T : struct { }
        public void DrawIndexedUserPrimitives<S, T>(PrimitiveType type, int minimumVertexIndex, int vertexCount, int primitiveCount, S[] indexData, Format indexDataFormat, T[] vertexData) where S : struct where T : struct { }
        public void DrawIndexedUserPrimitives<S, T>(PrimitiveType type, int startIndex, int startVertex, int minimumVertexIndex, int vertexCount, int primitiveCount, S[] indexData, Format indexDataFormat, T[] vertexData) where S : struct where T : struct { }

        protected override void Dispose(bool disposing)
        {
        }
    }

    public class DeviceEx : Device
    {
        public DeviceEx(Direct3DEx direct3D, int adapter, DeviceType deviceType, IntPtr controlHandle, CreateFlags createFlags, params PresentParameters[] presentParameters)
            : base(direct3D, adapter, deviceType, controlHandle, createFlags, presentParameters)
        {
        }

        public DeviceState CheckDeviceState(IntPtr windowHandle)
        {
            return DeviceState.Ok;
        }
    }

    public abstract class Resource : DisposeBase
    {
        protected Resource(Device device)
        {
            Device = device;
        }

        public Device Device { get; private set; }
        public object Tag { get; set; }
        public IntPtr NativePointer { get; protected set; }

        protected override void Dispose(bool disposing)
        {
        }
    }

    /// <summary>
    /// Memory that a lock hands out as a stream.
    /// </summary>
    public abstract class MemoryResource : Resource
    {
        private readonly int size;
        private DataStream locked;

        protected MemoryResource(Device device, int size) : base(device)
        {
            this.size = Math.Max(size, 0);
        }

        protected DataStream LockMemory()
        {
            locked = new DataStream(Math.Max(size, 1), true, true);
            return locked;
        }

        protected void UnlockMemory()
        {
            locked = null;
        }
    }

    public class VertexBuffer : MemoryResource
    {
        public VertexBuffer(Device device, int sizeInBytes, Usage usage, VertexFormat format, Pool pool) : base(device, sizeInBytes)
        {
            Description = new VertexBufferDescription { SizeInBytes = sizeInBytes, Usage = usage, Format = format, Pool = pool };
        }

        public VertexBufferDescription Description { get; private set; }

        public DataStream Lock(int offset, int size, LockFlags flags) { return LockMemory(); }
        public void Unlock() { UnlockMemory(); }
    }

    public class IndexBuffer : MemoryResource
    {
        public IndexBuffer(Device device, int sizeInBytes, Usage usage, Pool pool, bool sixteenBit) : base(device, sizeInBytes)
        {
            Description = new IndexBufferDescription { SizeInBytes = sizeInBytes, Usage = usage, Pool = pool, Format = sixteenBit ? Format.Index16 : Format.Index32 };
        }

        public IndexBufferDescription Description { get; private set; }

        public DataStream Lock(int offset, int size, LockFlags flags) { return LockMemory(); }
        public void Unlock() { UnlockMemory(); }
    }

    public class BaseTexture : MemoryResource
    {
        protected BaseTexture(Device device, int size) : base(device, size)
        {
        }
    }

    public class Texture : BaseTexture
    {
        private readonly SurfaceDescription description;

        public Texture(Device device, int width, int height, int levelCount, Usage usage, Format format, Pool pool) : base(device, width * height * 4)
        {
            description = new SurfaceDescription { Width = width, Height = height, Format = format, Usage = usage, Pool = pool };
        }

        public Texture(Device device, int width, int height, int levelCount, Usage usage, Format format, Pool pool, ref IntPtr sharedHandle) : this(device, width, height, levelCount, usage, format, pool)
        {
        }

        public static Texture FromStream(Device device, System.IO.Stream stream)
        {
            using (var bitmap = new System.Drawing.Bitmap(stream))
            {
                return new Texture(device, bitmap.Width, bitmap.Height, 1, Usage.None, Format.A8R8G8B8, Pool.Managed);
            }
        }

        public SurfaceDescription GetLevelDescription(int level) { return description; }

        public Surface GetSurfaceLevel(int level)
        {
            return new Surface(Device, description);
        }

        public DataRectangle LockRectangle(int level, LockFlags flags, out DataStream stream)
        {
            stream = LockMemory();
            return new DataRectangle(stream.DataPointer, description.Width * 4);
        }

        public void UnlockRectangle(int level) { UnlockMemory(); }
    }

    public class Surface : MemoryResource
    {
        internal Surface(Device device, SurfaceDescription description) : base(device, description.Width * description.Height * 4)
        {
            Description = description;
        }

        public SurfaceDescription Description { get; private set; }

        public static Surface CreateRenderTarget(Device device, int width, int height, Format format, MultisampleType multisampleType, int multisampleQuality, bool lockable)
        {
            return new Surface(device, new SurfaceDescription { Width = width, Height = height, Format = format, MultiSampleType = multisampleType, MultiSampleQuality = multisampleQuality, Usage = Usage.RenderTarget });
        }

        public static Surface CreateDepthStencil(Device device, int width, int height, Format format, MultisampleType multisampleType, int multisampleQuality, bool discard)
        {
            return new Surface(device, new SurfaceDescription { Width = width, Height = height, Format = format, MultiSampleType = multisampleType, MultiSampleQuality = multisampleQuality });
        }

        public static Surface CreateOffscreenPlain(Device device, int width, int height, Format format, Pool pool)
        {
            return new Surface(device, new SurfaceDescription { Width = width, Height = height, Format = format, Pool = pool });
        }

        public DataRectangle LockRectangle(LockFlags flags, out DataStream stream)
        {
            stream = LockMemory();
            return new DataRectangle(stream.DataPointer, Description.Width * 4);
        }

        public void UnlockRectangle() { UnlockMemory(); }
    }

    public class VertexDeclaration : Resource
    {
        public VertexDeclaration(Device device, VertexElement[] elements) : base(device)
        {
            Elements = elements;
        }

        public VertexElement[] Elements { get; private set; }
    }

    public class VertexShader : Resource
    {
        public VertexShader(Device device) : base(device) { }
    }

    public class PixelShader : Resource
    {
        public PixelShader(Device device) : base(device) { }
    }

    public class Effect : Resource
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        private Effect(Device device) : base(device) { }

        /// <summary>
        /// No effect compiler is at hand: loading an effect fails.
        /// </summary>
        public static Effect FromStream(Device device, System.IO.Stream stream, SharpDX.D3DCompiler.ShaderFlags flags)
        {
            throw new SharpDXException(ResultCode.InvalidCall, "Direct3D 9 effects are not available.");
        }

        public static Effect FromStream(Device device, System.IO.Stream stream, Macro[] macros, object includeFile, string skipConstants, SharpDX.D3DCompiler.ShaderFlags flags)
        {
            return FromStream(device, stream, flags);
        }

        public EffectHandle Technique { get; set; }

        public EffectHandle GetTechnique(string name) { return new EffectHandle(name); }
        public int Begin() { return 1; }
        public void End() { }
        public void BeginPass(int pass) { }
        public void EndPass() { }
        public void CommitChanges() { }
        public void SetTexture(EffectHandle parameter, BaseTexture texture) { values[parameter.Name] = texture; }
        public void SetValue<T>(EffectHandle parameter, T value) where T : struct { values[parameter.Name] = value; }
        public void SetValue<T>(EffectHandle parameter, T[] value) where T : struct { values[parameter.Name] = value; }
    }

    /// <summary>
    /// No effect compiler is at hand: creating one fails.
    /// </summary>
    public class EffectCompiler : DisposeBase
    {
        public static EffectCompiler FromStream(System.IO.Stream stream, Macro[] macros, object includeFile, SharpDX.D3DCompiler.ShaderFlags flags)
        {
            throw new SharpDXException(ResultCode.InvalidCall, "Direct3D 9 effects cannot be compiled here.");
        }

        public DataStream CompileEffect(SharpDX.D3DCompiler.ShaderFlags flags)
        {
            throw new SharpDXException(ResultCode.InvalidCall, "Direct3D 9 effects cannot be compiled here.");
        }

        protected override void Dispose(bool disposing)
        {
        }
    }

    public class Line : Resource
    {
        public Line(Device device) : base(device) { }

        public bool Antialias { get; set; }
        public int Pattern { get; set; }
        public float PatternScale { get; set; }
        public float Width { get; set; }

        public void Begin() { }
        public void End() { }
        public void Draw<T>(T[] vertices, RawColorBGRA color) where T : struct { }
        public void DrawTransform<T>(T[] vertices, RawMatrix transform, RawColorBGRA color) where T : struct { }
    }

    public class Sprite : Resource
    {
        public Sprite(Device device) : base(device) { }

        public RawMatrix Transform { get; set; }

        public void Begin(SpriteFlags flags) { }
        public void End() { }
        public void Flush() { }
    }

    public class Font : Resource
    {
        private readonly System.Drawing.Font measureFont;

        public Font(Device device, int height, int width, FontWeight weight, int mipLevels, bool isItalic, FontCharacterSet characterSet, FontPrecision precision, FontQuality quality, FontPitchAndFamily pitchAndFamily, string faceName) : base(device)
        {
            Height = height;
            System.Drawing.FontStyle style = (weight >= FontWeight.Bold ? System.Drawing.FontStyle.Bold : 0) | (isItalic ? System.Drawing.FontStyle.Italic : 0);
            measureFont = new System.Drawing.Font(string.IsNullOrEmpty(faceName) ? System.Drawing.FontFamily.GenericSansSerif.Name : faceName, Math.Max(Math.Abs(height), 1), style, System.Drawing.GraphicsUnit.Pixel);
        }

        public int Height { get; private set; }

        public int DrawText(Sprite sprite, string text, RawRectangle rect, FontDrawFlags flags, RawColorBGRA color) { return 0; }

        /// <summary>
        /// The text's extent in the font's face and pixel height, as GDI measures it (nothing is drawn).
        /// </summary>
        public RawRectangle MeasureText(Sprite sprite, string text, FontDrawFlags flags)
        {
            System.Drawing.Size size = System.Windows.Forms.TextRenderer.MeasureText(text ?? "", measureFont);
            return new RawRectangle(0, 0, size.Width, size.Height);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                measureFont.Dispose();
        }
    }
}

namespace SharpDX.Direct3D9
{
    public class Mesh : Resource
    {
        public Mesh(Device device) : base(device)
        {
        }
    }
}
