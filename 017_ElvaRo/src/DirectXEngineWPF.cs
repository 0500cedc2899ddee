/*
 * Holds the state of a WPF-hosted rendering engine built on SharpDX: a Direct3D 11 device, its
 * context and swap chain, many shader, buffer, texture, input-layout and pipeline-state objects,
 * Direct3D 9Ex objects, Direct2D and DirectWrite objects for text, and the WPF elements and
 * dispatcher it works with. Many of the device-bound fields are marked [NonSerialized], so in
 * field-based serialization only the unmarked values, such as flags, counters, option objects and
 * a few resources, would be written. The behaviour in this part is small. QLAA stores its flag
 * and, on a real change, passes mtten a flag derived from the inherited anti-alias state. Five
 * protected overrides each raise one of the overridden events, and two properties expose a point
 * and a spin lock.
 */
using System;

internal partial class DirectXEngineWPF : ElvaRo.RenderingEngine.RenderingEngineBase, jjknq
{
    //DirectX properties 
    [NonSerialized] private SharpDX.Direct3D11.ShaderResourceViewDescription m_shaderResourceViewDesc;
    /// <summary>
    /// Direct3D 11 textures cannot change size or format after creation, so the description is kept
    /// beside the live objects: a new size means building a new texture from an edited copy of it.
    /// </summary>
    [NonSerialized] private SharpDX.Direct3D11.Texture2DDescription m_textureDesc;
    [NonSerialized] private SharpDX.Direct3D11.SamplerState m_samplerState;
    /// <summary>
    /// A List keeps insertion order and accepts duplicate and null entries, so the same jjkkq
    /// instance can appear in it more than once.
    /// </summary>
    [NonSerialized] private System.Collections.Generic.List<jjkkq> m_textures;
    /// <summary>
    /// Backing value for QLAA; the setter below writes it and reacts only when the stored value
    /// actually changes.
    /// </summary>
    private bool m_qlaa;
    [NonSerialized] private ElvaRo.RenderingDefinitions.PointFloat m_pointValue;
    /// <summary>
    /// With Clamp addressing, texture coordinates outside 0 to 1 take the edge texel, so for
    /// example u = 1.3 samples the same column as u = 1.0 and u = -0.2 the same as u = 0.
    /// </summary>
    [NonSerialized] private const SharpDX.Direct3D11.TextureAddressMode TextureAddressing = SharpDX.Direct3D11.TextureAddressMode.Clamp;
    [NonSerialized] private const int Constant16384 = 16384;
    /// <summary>
    /// Weak references do not keep their targets alive, so any entry's Target can return null once
    /// the object has been collected, and entries must be checked before use.
    /// </summary>
    internal System.Collections.Generic.LinkedList<System.WeakReference> m_weakReferences;
    /// <summary>
    /// Direct3D 11 device contexts are not free-threaded, so calls on this context from more than
    /// one thread need outside synchronization.
    /// </summary>
    [NonSerialized] internal SharpDX.Direct3D11.DeviceContext m_deviceContext;
    [NonSerialized] internal SharpDX.Direct3D11.RenderTargetView m_renderTargetView1;
    [NonSerialized] internal SharpDX.Direct3D11.RenderTargetView m_renderTargetView2;
    [NonSerialized] internal SharpDX.Direct3D11.RenderTargetView m_renderTargetView3;
    [NonSerialized] private jjklo m_reserver1;
    private int m_intValue1;
    [NonSerialized] private int m_intValue2;
    private int m_intValue3;
    /// <summary>
    /// DXGI's ResizeBuffers fails while any reference or view to a back buffer is still held, so
    /// render target views taken from this swap chain must be released before it is resized.
    /// </summary>
    [NonSerialized] private SharpDX.DXGI.SwapChain m_swapChain;
    [NonSerialized] internal SharpDX.Direct3D11.DepthStencilState m_depthStencilState;
    [NonSerialized] internal SharpDX.Direct3D11.SamplerState m_samplerState2;
    [NonSerialized] private SharpDX.Direct3D11.Buffer m_buffer1;
    [NonSerialized] private SharpDX.Direct3D11.Buffer m_buffer2;
    [NonSerialized] private SharpDX.Direct3D11.Buffer m_buffer3;
    [NonSerialized] private SharpDX.Direct3D11.Buffer m_buffer4;
    /// <summary>
    /// Direct3D 11 state objects are immutable; changing one setting means creating a new
    /// rasterizer state from an edited copy of the description below and releasing the old one.
    /// </summary>
    [NonSerialized] private SharpDX.Direct3D11.RasterizerState m_rasterizerState;
    [NonSerialized] private SharpDX.Direct3D11.RasterizerStateDescription m_rasterizerStateDesc;
    [NonSerialized] private SharpDX.Direct3D11.Buffer m_buffer5;
    [NonSerialized] private SharpDX.Direct3D11.Buffer m_buffer6;
    [NonSerialized] private SharpDX.Direct3D11.Buffer m_buffer7;
    [NonSerialized] private SharpDX.Direct3D11.Buffer m_buffer8;
    [NonSerialized] private SharpDX.Direct3D11.Buffer m_buffer9;
    [NonSerialized] private SharpDX.Direct3D11.Buffer m_buffer10;
    private int m_intValue4;
    //DirectX management
    [NonSerialized] internal jjkiv m_deviceSelector;
    [NonSerialized] private jjkiw m_deviceRef;
    /// <summary>
    /// A resource created by one Direct3D 11 device cannot be bound through another device's
    /// context, so every device-bound field here has to be recreated if this device is replaced.
    /// </summary>
    [NonSerialized] internal SharpDX.Direct3D11.Device m_device;
    /// <summary>
    /// Sample count and quality for multisampled surfaces; a count of 1 with quality 0 means no
    /// multisampling, and all surfaces bound together must use the same pair.
    /// </summary>
    [NonSerialized] private SharpDX.DXGI.SampleDescription m_sampleDescription;
    [NonSerialized] private SharpDX.DXGI.Format m_format;
    /// <summary>
    /// AllowModeSwitch lets the swap chain change the display mode when switching to full screen,
    /// instead of keeping the desktop mode.
    /// </summary>
    [NonSerialized] private const SharpDX.DXGI.SwapChainFlags SwapChainOptions = SharpDX.DXGI.SwapChainFlags.AllowModeSwitch;
    [NonSerialized] private SharpDX.Direct3D11.Texture2D m_texture1;
    [NonSerialized] internal SharpDX.Direct3D11.Texture2D m_texture2;
    [NonSerialized] internal SharpDX.Direct3D11.Texture2D m_texture3;
    [NonSerialized] private SharpDX.Mathematics.Interop.RawPoint m_rawPoint;
    [NonSerialized] private SharpDX.Direct3D11.Texture2D m_texture4;
    [NonSerialized] private SharpDX.Direct3D11.Texture2D m_texture5;
    /// <summary>
    /// A Surface belongs to the DeviceEx that created it, and that DeviceEx to the Direct3DEx it
    /// came from, so these three form one chain.
    /// </summary>
    [NonSerialized] private SharpDX.Direct3D9.Surface m_d3d9Surface;
    [NonSerialized] private SharpDX.Direct3D9.DeviceEx m_d3d9Device;
    [NonSerialized] private SharpDX.Direct3D9.Direct3DEx m_d3d9;
    private System.Windows.Int32Rect m_int32Rect;
    [NonSerialized] internal System.Windows.Interop.HwndSource m_hwndSource;
    [NonSerialized] internal System.IntPtr m_handle;
    /// <summary>
    /// Like every WPF element, this Image and the ContentControl below can only be touched from the
    /// dispatcher thread that created them.
    /// </summary>
    [NonSerialized] private System.Windows.Controls.Image m_image;
    private bool m_flag1;
    /// <summary>
    /// A DXGI factory is the object that enumerates adapters such as m_adapter and creates swap
    /// chains such as m_swapChain.
    /// </summary>
    [NonSerialized] internal SharpDX.DXGI.Factory m_dxgiFactory;
    [NonSerialized] internal SharpDX.Direct3D11.ShaderResourceView m_shaderResourceView1;
    internal bool m_flag2;
    [NonSerialized] internal ElvaRo.WPF.ChartingMVVM.GPUPreference m_gpuPreference;
    internal long m_longValue;
    [NonSerialized] private System.Windows.Controls.ContentControl m_contentControl;
    [NonSerialized] internal SharpDX.Direct3D.FeatureLevel m_featureLevel;
    internal string m_stringValue1;
    [NonSerialized] internal bool m_flag3;
    internal bool m_flag4;
    // Blending
    [NonSerialized] private SharpDX.Direct3D11.BlendStateDescription m_blendStateDesc1;
    /// <summary>
    /// Like the rasterizer pair above, a blend state cannot be edited; a change means a new
    /// BlendState built from an edited description.
    /// </summary>
    [NonSerialized] private SharpDX.Direct3D11.BlendState m_blendState1;
    private bool m_flag5;
    private bool m_flag6;
    [NonSerialized] private jjkrg m_drawingMode;
    [NonSerialized] internal SharpDX.Direct3D11.VertexShader m_vertexShader1;
    [NonSerialized] internal SharpDX.Direct3D11.VertexShader m_vertexShader2;
    [NonSerialized] internal SharpDX.Direct3D11.VertexShader m_vertexShader3;
    [NonSerialized] internal SharpDX.Direct3D11.VertexShader m_vertexShader4;
    [NonSerialized] internal SharpDX.Direct3D11.VertexShader m_vertexShader5;
    [NonSerialized] internal SharpDX.Direct3D11.VertexShader m_vertexShader6;
    [NonSerialized] internal SharpDX.Direct3D11.VertexShader m_vertexShader7;
    [NonSerialized] internal SharpDX.Direct3D11.VertexShader m_vertexShader8;
    [NonSerialized] internal SharpDX.Direct3D11.VertexShader m_vertexShader9;
    [NonSerialized] internal SharpDX.Direct3D11.VertexShader m_vertexShader10;
    [NonSerialized] internal SharpDX.Direct3D11.VertexShader m_vertexShader11;
    [NonSerialized] internal SharpDX.Direct3D11.VertexShader m_vertexShader12;
    [NonSerialized] internal SharpDX.Direct3D11.VertexShader m_vertexShader13;
    [NonSerialized] internal SharpDX.Direct3D11.VertexShader m_vertexShader14;
    [NonSerialized] internal SharpDX.Direct3D11.VertexShader m_vertexShader15;
    [NonSerialized] internal SharpDX.Direct3D11.VertexShader m_vertexShader16;
    [NonSerialized] internal SharpDX.Direct3D11.VertexShader m_vertexShader17;
    [NonSerialized] internal SharpDX.Direct3D11.VertexShader m_vertexShader18;
    [NonSerialized] internal SharpDX.Direct3D11.VertexShader m_vertexShader19;
    internal SharpDX.Direct3D11.PixelShader m_pixelShader1;
    [NonSerialized] internal SharpDX.Direct3D11.PixelShader m_pixelShader2;
    [NonSerialized] internal SharpDX.Direct3D11.PixelShader m_pixelShader3;
    /// <summary>
    /// Declared beside the numbered pixel shader fields; its length is not fixed here, and it stays
    /// null until something assigns an array.
    /// </summary>
    [NonSerialized] internal SharpDX.Direct3D11.PixelShader[] m_pixelShaders;
    [NonSerialized] internal SharpDX.Direct3D11.VertexShader m_vertexShader20;
    [NonSerialized] internal SharpDX.Direct3D11.PixelShader m_pixelShader4;
    [NonSerialized] internal SharpDX.Direct3D11.PixelShader m_pixelShader5;
    [NonSerialized] internal SharpDX.Direct3D11.PixelShader m_pixelShader6;
    [NonSerialized] internal SharpDX.Direct3D11.PixelShader m_pixelShader7;
    [NonSerialized] internal SharpDX.Direct3D11.PixelShader m_pixelShader8;
    [NonSerialized] internal SharpDX.Direct3D11.PixelShader m_pixelShader9;
    [NonSerialized] internal SharpDX.Direct3D11.PixelShader m_pixelShader10;
    [NonSerialized] internal SharpDX.Direct3D11.PixelShader m_pixelShader11;
    [NonSerialized] internal SharpDX.Direct3D11.PixelShader m_pixelShader12;
    [NonSerialized] internal SharpDX.Direct3D11.PixelShader m_pixelShader13;
    [NonSerialized] internal SharpDX.Direct3D11.PixelShader m_pixelShader14;
    [NonSerialized] internal SharpDX.Direct3D11.GeometryShader m_geometryShader1;
    [NonSerialized] internal SharpDX.Direct3D11.GeometryShader m_geometryShader2;
    [NonSerialized] internal SharpDX.Direct3D11.GeometryShader m_geometryShader3;
    [NonSerialized] internal SharpDX.Direct3D11.GeometryShader m_geometryShader4;
    [NonSerialized] internal SharpDX.Direct3D11.GeometryShader m_geometryShader5;
    [NonSerialized] internal SharpDX.Direct3D11.GeometryShader m_geometryShader6;
    [NonSerialized] internal SharpDX.Direct3D11.GeometryShader m_geometryShader7;
    [NonSerialized] internal SharpDX.Direct3D11.GeometryShader m_geometryShader8;
    [NonSerialized] internal SharpDX.Direct3D11.GeometryShader m_geometryShader9;
    [NonSerialized] internal SharpDX.Direct3D11.GeometryShader m_geometryShader10;
    /// <summary>
    /// Forty compilation results are declared here; the vertex shader bytecode in one of them is
    /// what an InputLayout is checked against when it is created.
    /// </summary>
    [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_compilation1;
    [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_compilation2;
    [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_compilation3;
    [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_compilation4;
    [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_compilation5;
    [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_compilation6;
    [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_compilation7;
    [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_compilation8;
    [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_compilation9;
    [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_compilation10;
    [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_compilation11;
    [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_compilation12;
    [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_compilation13;
    [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_compilation14;
    [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_compilation15;
    [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_compilation16;
    [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_compilation17;
    [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_compilation18;
    [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_compilation19;
    [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_compilation20;
    [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_compilation21;
    [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_compilation22;
    [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_compilation23;
    [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_compilation24;
    [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_compilation25;
    [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_compilation26;
    [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_compilation27;
    [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_compilation28;
    [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_compilation29;
    [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_compilation30;
    [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_compilation31;
    [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_compilation32;
    [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_compilation33;
    [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_compilation34;
    [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_compilation35;
    [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_compilation36;
    [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_compilation37;
    [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_compilation38;
    [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_compilation39;
    [NonSerialized] private SharpDX.D3DCompiler.CompilationResult m_compilation40;
    //Input Layouts for specific Shader
    [NonSerialized] private SharpDX.Direct3D11.InputLayout m_inputLayout1;
    [NonSerialized] private SharpDX.Direct3D11.InputLayout m_inputLayout2;
    [NonSerialized] private SharpDX.Direct3D11.InputLayout m_inputLayout3;
    [NonSerialized] private SharpDX.Direct3D11.InputLayout m_inputLayout4;
    [NonSerialized] private SharpDX.Direct3D11.InputLayout m_inputLayout5;
    [NonSerialized] private SharpDX.Direct3D11.InputLayout m_inputLayout6;
    [NonSerialized] private SharpDX.Direct3D11.InputLayout m_inputLayout7;
    [NonSerialized] private SharpDX.Direct3D11.InputLayout m_inputLayout8;
    [NonSerialized] private SharpDX.Direct3D11.InputLayout m_inputLayout9;
    [NonSerialized] private SharpDX.Direct3D11.InputLayout m_inputLayout10;
    [NonSerialized] private SharpDX.Direct3D11.InputLayout m_inputLayout11;
    [NonSerialized] private SharpDX.Direct3D11.InputLayout m_inputLayout12;
    [NonSerialized] private SharpDX.Direct3D11.InputLayout m_inputLayout13;
    [NonSerialized] private SharpDX.Direct3D11.InputLayout m_inputLayout14;
    [NonSerialized] private SharpDX.Direct3D11.InputLayout m_inputLayout15;
    [NonSerialized] private SharpDX.Direct3D11.InputLayout m_inputLayout16;
    [NonSerialized] private SharpDX.Direct3D11.InputLayout m_inputLayout17;
    [NonSerialized] private SharpDX.Direct3D11.InputLayout m_inputLayout18;
    //Depth stencil
    [NonSerialized] private SharpDX.Direct3D11.Texture2D m_depthStencilTexture;
    [NonSerialized] private SharpDX.Direct3D11.DepthStencilView m_depthStencilView;
    [NonSerialized] private jjkkq m_dxTexture1;
    [NonSerialized] private jjkkq m_dxTexture2;
    [NonSerialized] private jjkkq m_dxTexture3;
    [NonSerialized] private jjkkq m_dxTexture4;
    [NonSerialized] private jjkkq m_dxTexture5;
    [NonSerialized] private jjkkq m_dxTexture6;
    [NonSerialized] private jjkkq m_dxTexture7;
    [NonSerialized] private jjkkq m_dxTexture8;
    [NonSerialized] private jjkkq m_dxTexture9;
    [NonSerialized] private ElvaRo.RenderingDefinitions.EffectFlags m_effectFlags;
    private int m_intValue5;
    /// <summary>
    /// SharpDX.Matrix is a 4x4 float struct, so these fields hold values; assigning one copies all
    /// 16 floats, and changing the copy leaves the field untouched.
    /// </summary>
    [NonSerialized] private SharpDX.Matrix m_matrix1;
    [NonSerialized] private SharpDX.Matrix m_matrix2;
    [NonSerialized] private SharpDX.Matrix m_matrix3;
    private bool m_flag7;
    private bool m_flag8;
    /// <summary>
    /// Shared by all instances; readonly fixes only the array reference, so its elements can still
    /// be changed.
    /// </summary>
    private static readonly SharpDX.Direct3D.FeatureLevel[] s_featureLevels;
    private int m_intValue6;
    private int m_intValue7;
    private int m_intValue8;
    private int m_intValue9;
    private int m_intValue10;
    private int m_intValue11;
    private int m_intValue12;
    private bool m_flag9;
    [NonSerialized] private ElvaRo.WPF.ChartingMVVM.RDLight3DList m_lights;
    private static bool s_flag1;
    /// <summary>
    /// Static fields such as this one and the next are shared by every engine instance rather than
    /// held per engine.
    /// </summary>
    internal static int s_intValue1;
    internal static int s_intValue2;
    internal int m_intValue13;
    private bool m_flag10;
    private bool m_flag11;
    private bool m_flag12;
    private bool m_flag13;
    private int m_intValue14;
    [NonSerialized] private xwbyz m_stateValue;
    private bool m_flag14;
    [NonSerialized] internal jjklo m_reserver2;
    private jjklc m_resource1;
    private jjklc m_resource2;
    private jjklc m_resource3;
    private jjklc m_resource4;
    private jjklc m_resource5;
    /// <summary>
    /// A SpinLock is a mutable struct: Enter and Exit must be called on this field itself, and the
    /// field must stay non-readonly, or each call would act on a separate copy.
    /// </summary>
    private System.Threading.SpinLock m_spinLock1;
    [NonSerialized] private jjkrf m_component;
    private jjkky m_tracker;
    /// <summary>
    /// A Direct3D 11 query's result is read through the device context's GetData, which reports
    /// not-ready until the GPU has reached the query.
    /// </summary>
    [NonSerialized] private SharpDX.Direct3D11.Query m_query;
    private lhkly m_info;
    private bool m_flag15;
    private bool m_flag16;
    private bool m_flag17;
    private System.Threading.SpinLock m_spinLock2;
    /// <summary>
    /// Invoke and BeginInvoke on this Dispatcher run work on its own thread, the only thread
    /// allowed to touch the WPF objects it owns.
    /// </summary>
    [NonSerialized] private System.Windows.Threading.Dispatcher m_dispatcher;
    private float m_floatValue;
    /// <summary>
    /// Tells the input assembler how to group vertices; for example TriangleList makes 6 vertices
    /// into 2 triangles, while LineList makes the same 6 vertices into 3 lines.
    /// </summary>
    [NonSerialized] private SharpDX.Direct3D.PrimitiveTopology m_primitiveTopology;
    [NonSerialized] private SharpDX.Direct3D11.InputLayout m_inputLayout19;
    [NonSerialized] private ElvaRo.RenderingDefinitions.RectangleRD m_rectangle1;
    private lhklx m_options;
    [NonSerialized] internal SharpDX.Direct3D11.VertexShader m_vertexShader21;
    [NonSerialized] internal SharpDX.Direct3D11.PixelShader m_pixelShader15;
    [NonSerialized] private SharpDX.Direct3D11.GeometryShader m_geometryShader11;
    [NonSerialized] private SharpDX.Direct3D11.SamplerState m_samplerState3;
    [NonSerialized] private SharpDX.Direct3D11.BlendState m_blendState2;
    [NonSerialized] private SharpDX.Direct3D11.Texture2D m_texture6;
    [NonSerialized] private SharpDX.Direct3D11.ShaderResourceView m_shaderResourceView2;
    [NonSerialized] private SharpDX.Direct3D11.Texture2D m_texture7;
    [NonSerialized] private SharpDX.Direct3D11.Texture2D m_texture8;
    [NonSerialized] private SharpDX.Direct3D11.Texture2D m_texture9;
    [NonSerialized] private SharpDX.Direct3D11.RenderTargetView m_renderTargetView4;
    [NonSerialized] private SharpDX.Direct3D11.RenderTargetView m_renderTargetView5;
    [NonSerialized] private SharpDX.Direct3D11.RenderTargetView m_renderTargetView6;
    [NonSerialized] private SharpDX.Direct3D11.ShaderResourceView m_shaderResourceView3;
    [NonSerialized] private SharpDX.Direct3D11.ShaderResourceView m_shaderResourceView4;
    [NonSerialized] private SharpDX.Direct3D11.ShaderResourceView m_shaderResourceView5;
    [NonSerialized] private bool m_flag18;
    [NonSerialized] private SharpDX.Direct3D11.BlendStateDescription m_blendStateDesc2;
    private static int s_intValue3;
    public static int mtrmc;
    private string m_stringValue2;
    private bool m_flag19;
    [NonSerialized] private SharpDX.Direct3D11.Buffer m_buffer11;
    [NonSerialized] private SharpDX.Direct3D11.Buffer m_buffer12;
    private jjklc m_resource6;
    private jjklc m_resource7;
    /// <summary>
    /// Writes to a WriteableBitmap's back buffer belong between Lock and Unlock on its owning
    /// thread, and only regions passed to AddDirtyRect are redrawn.
    /// </summary>
    private System.Windows.Media.Imaging.WriteableBitmap m_bitmap;
    /// <summary>
    /// A Stopwatch's Elapsed keeps growing across Stop and Start pairs until Reset or Restart sets
    /// it back to zero.
    /// </summary>
    private System.Diagnostics.Stopwatch m_stopwatch;
    private int m_intValue15;
    private SharpDX.DXGI.Adapter m_adapter;
    private int m_intValue16;
    private System.IntPtr m_pointer;
    private const int Constant8 = 8;
    private const int Constant32000 = 32000;
    private ElvaRo.RenderingDefinitions.RectangleRD m_rectangle2;
    private lhklz[] m_items1;
    private lhklz[] m_items2;
    /// <summary>
    /// A list of lists, so each inner list can be empty or null independently of the outer list and
    /// of the others.
    /// </summary>
    private System.Collections.Generic.List<System.Collections.Generic.List<lhklz>> m_itemLists;
    private int m_intValue17;
    //Text handling
    /// <summary>
    /// Transparent Color A=0, R=255, G=255, B=255.
    /// </summary>
    [System.ComponentModel.Description("Transparent Color A=0, R=255, G=255, B=255.")]
    private const int TransparentColor = 0x00FFFFFF;
    /// <summary>
    /// The Direct2D factory creates render targets such as m_d2dRenderTarget, and the DirectWrite
    /// factory creates text formats such as the values stored in m_textFormats.
    /// </summary>
    private SharpDX.Direct2D1.Factory m_d2dFactory;
    private SharpDX.DirectWrite.Factory m_writeFactory;
    private SharpDX.Direct2D1.RenderTargetProperties m_renderTargetProperties;
    /// <summary>
    /// Direct2D drawing on this target happens between BeginDraw and EndDraw, and errors such as a
    /// lost target are reported by EndDraw.
    /// </summary>
    private SharpDX.Direct2D1.RenderTarget m_d2dRenderTarget;
    private bool m_flag20;
    private static bool s_flag2;
    private bool m_flag21;
    private bool m_flag22;
    private bool m_flag23;
    /// <summary>
    /// Protected, so derived types read and write this size and the point below directly.
    /// </summary>
    protected SharpDX.Size2F m_size;
    protected ElvaRo.RenderingDefinitions.PointFloat m_point;
    private int m_intValue18;
    private bool m_flag24;
    private bool m_flag25;
    #region Shader constants
    /// <summary>
    /// Shader constants
    /// </summary>
    private const int ShaderConstant = 1; 
    #endregion
    /// <summary>
    /// Constant to convert Degree to Radians = PI/180 = 3.l415/180
    /// </summary>
    internal const double DegreesToRadians = 0.01745329251994329550316779616885; 
    /// <summary>
    /// Agrees with DegreesToRadians to about 17 significant digits; for example 90 degrees times
    /// this factor gives about 1.5708 radians, that is π/2.
    /// </summary>
    internal const double AngleFactor = 0.017453292519943295;
    /// <summary>
    /// Windows aspect ration = 4.0/3.0
    /// </summary>
    public const float mtrnn = 4.0F/3.0F;
    /// <summary>
    /// Static, so this one colour value is shared by every engine instance.
    /// </summary>
    [NonSerialized] private static SharpDX.Mathematics.Interop.RawColor4 s_color;
    [NonSerialized] private SharpDX.Direct2D1.SolidColorBrush m_brush1;
    [NonSerialized] private SharpDX.Direct3D11.PixelShader m_pixelShader16;
    [NonSerialized] private SharpDX.Direct3D11.SamplerState m_samplerState4;
    [NonSerialized] private SharpDX.Direct3D11.Buffer m_buffer13;
    [NonSerialized] private ElvaRo.RenderingDefinitions.ColorRD m_color;
    private const int Constant3000 = 3000;
    [NonSerialized] private jjkjh[] m_entries;
    [NonSerialized] private SharpDX.Direct3D11.ShaderResourceViewDescription m_shaderResourceViewDesc2;
    [NonSerialized] private SharpDX.Direct3D11.BlendStateDescription m_blendStateDesc3;
    [NonSerialized] private SharpDX.Direct3D11.BlendState m_blendState3;
    private static SharpDX.Direct3D11.Texture2DDescription s_textureDesc;
    //Texts
    [NonSerialized] private System.Collections.Generic.Dictionary<jjkol, SharpDX.DirectWrite.TextFormat> m_textFormats;
    /// <summary>
    /// Dictionary keys are unique: Add throws on a repeated jjkln key, while the indexer overwrites
    /// the stored jjkll.
    /// </summary>
    [NonSerialized] private System.Collections.Generic.Dictionary<jjkln, jjkll> m_lookup;
    [NonSerialized] private System.Threading.SpinLock m_spinLock3;
    private uint m_uintValue;
    /// <summary>
    /// A DispatcherTimer raises Tick on its dispatcher's thread, and only between Start and Stop,
    /// while IsEnabled is true.
    /// </summary>
    [NonSerialized] private System.Windows.Threading.DispatcherTimer m_timer;
    [NonSerialized] private SharpDX.Direct2D1.SolidColorBrush m_brush2;
    [NonSerialized] private lhkme m_stateData;
    private int m_intValue19;
    private int m_intValue20;
    private int m_intValue21;
    private bool m_flag26;
    /// <summary>
    /// Always reports true for this engine, so callers that check support before using QLAA always
    /// take the supported path.
    /// </summary>
    public override bool IsQLAASupported
    {
        get
        {
            return true;
        }
    }
    /// <summary>
    /// Indicates whether DirectX Anti-Aliasing mode is used. You can adjust AA further with AntiAliasingQuality.
    /// </summary>
    public override bool QLAA
    {
        get
        {
            return m_qlaa;
        }
        set
        {
            // Assigning the value already held does nothing, so a repeated set never reaches
            // mtten.
            if (m_qlaa != value)
            {
                m_qlaa = value;
                // The argument is true whenever the inherited m_AntiAliasState holds any value
                // other than mttyx and false when it equals mttyx, whatever the new QLAA value;
                // m_qlaa is assigned first, so anything mtten reads from QLAA already sees the new
                // value.
                mtten(!(m_AntiAliasState == ElvaRo.RenderingEngine.RenderingEngineBase.xwbyy.mttyx));
            }
        }
    }
    /// <summary>
    /// Plain read and write of m_pointValue with no checks and no change event.
    /// </summary>
    public ElvaRo.RenderingDefinitions.PointFloat mtrub
    {
        get
        {
            return m_pointValue;
        }
        set
        {
            m_pointValue = value;
        }
    }
    /// <summary>
    /// Each of the five events is paired with one protected method below, though not in declaration
    /// order: mudup raises rvhfb, muduq rvhfc, mudur rvhfd, mudus rvhfe and mudut rvhff.
    /// </summary>
    public override event System.EventHandler rvhfc;
    public override event System.EventHandler rvhfd;
    public override event System.EventHandler rvhfe;
    public override event System.EventHandler rvhff;
    public override event System.EventHandler rvhfb;
    /// <summary>
    /// Raises rvhfb with this engine as sender and e passed on unchanged; with no subscriber
    /// attached the call does nothing, and as an override it is reached through the base class's
    /// virtual method.
    /// </summary>
    protected override  void mudup(System.EventArgs e)
    {
        if (rvhfb != null)
            rvhfb(this, e);
    }
    /// <summary>
    /// Raises rvhfc with this engine as sender; does nothing when no handler is attached.
    /// </summary>
    protected override  void muduq(System.EventArgs e)
    {
        if (rvhfc != null)
            rvhfc(this, e);
    }
    /// <summary>
    /// Raises rvhfd with this engine as sender; does nothing when no handler is attached.
    /// </summary>
    protected override  void mudur(System.EventArgs e)
    {
        if (rvhfd != null)
            rvhfd(this, e);
    }
    /// <summary>
    /// Raises rvhfe with this engine as sender; does nothing when no handler is attached.
    /// </summary>
    protected override  void mudus(System.EventArgs e)
    {
        if (rvhfe != null)
            rvhfe(this, e);
    }
    /// <summary>
    /// Raises rvhff with this engine as sender; does nothing when no handler is attached.
    /// </summary>
    protected override  void mudut(System.EventArgs e)
    {
        if (rvhff != null)
            rvhff(this, e);
    }
    /// <summary>
    /// Gives other code in the assembly the value of m_spinLock2; the getter itself takes no lock.
    /// </summary>
    internal System.Threading.SpinLock SpinLock2
    {
        get
        {
            return m_spinLock2;
        }
    }
}
