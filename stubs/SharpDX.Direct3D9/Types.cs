// Stand-in for SharpDX.Direct3D9 (not served here): the types and members ElvaRo.Core's
// Direct3D 9 engine calls. No device is driven: resources keep their description and, where the
// engine locks them, a block of memory of their size; draws and state changes do nothing.
using System;
using SharpDX.Mathematics.Interop;

namespace SharpDX.Direct3D9
{
    public enum PrimitiveType { PointList = 1, LineList, LineStrip, TriangleList, TriangleStrip }
    public enum DeclarationUsage : byte { Position, Normal, PointSize, TextureCoordinate, PositionTransformed, Color }
    public enum DeclarationType : byte { Float1, Float2, Float3, Float4, Color, Unused = 17 }
    public enum DeclarationMethod : byte { Default }
    public enum Format
    {
        Unknown, A8R8G8B8, X8R8G8B8, A8, L8, A2B10G10R10, G16R16, A16B16G16R16, R16F, G16R16F, A16B16G16R16F,
        R32F, G32R32F, A32B32G32R32F, Dxt1, Dxt3, Dxt5, D16, D24S8, Index16, Index32
    }
    [Flags] public enum Usage { None = 0, RenderTarget = 1, WriteOnly = 8, Dynamic = 512 }
    public enum Pool { Default, Managed, SystemMemory }
    [Flags] public enum CreateFlags { None = 0, FpuPreserve = 2, Multithreaded = 4, PureDevice = 16, SoftwareVertexProcessing = 32, HardwareVertexProcessing = 64 }
    public enum StencilOperation { Keep = 1, Zero, Replace }
    public enum ShadeMode { Flat = 1, Gouraud }
    public enum SwapEffect { Discard = 1 }
    [Flags] public enum LockFlags { None = 0, ReadOnly = 16, Discard = 8192, NoOverwrite = 4096 }
    public enum LightType { Point = 1, Directional = 3 }
    public enum FillMode { Wireframe = 2, Solid = 3 }
    public enum Cull { None = 1, Clockwise, Counterclockwise }
    public enum PresentInterval { Default = 0, One = 1, Immediate = int.MinValue }
    public enum DeviceType { Hardware = 1, Reference, Software }
    public enum Compare { Equal = 3, Always = 8 }
    [Flags] public enum ClearFlags { Target = 1, ZBuffer = 2, Stencil = 4 }
    [Flags] public enum FontDrawFlags { Top = 0, Center = 1, Right = 2, VerticalCenter = 4, Bottom = 8, NoClip = 256, Left = 0 }
    public enum Blend { SourceAlpha = 5, InverseSourceAlpha, InverseDestinationAlpha = 8, SourceAlphaSaturated = 11 }
    public enum BlendOperation { Add = 1, Maximum = 5 }
    [Flags] public enum SpriteFlags { None = 0, AlphaBlend = 16 }
    public enum StreamSource { IndexedData = 0x40000000, InstanceData = unchecked((int)0x80000000) }
    public enum FontQuality { NonAntialiased = 3, ClearType = 5 }
    public enum FontPrecision { Default }
    public enum FontPitchAndFamily { Default }
    public enum FontCharacterSet { Default = 1 }
    public enum FontWeight { Normal = 400, Bold = 700 }
    public enum DeviceState { Ok, DeviceLost }
    public enum MultisampleType { None, NonMaskable, TwoSamples, FourSamples = 4, EightSamples = 8 }
    [Flags] public enum PresentFlags { None = 0, DiscardDepthStencil = 2 }
    [Flags] public enum DeviceCaps { None = 0, HWTransformAndLight = 0x10000, PureDevice = 0x100000 }
    [Flags] public enum TextureCaps { None = 0, NonPow2Conditional = 256 }
    [Flags] public enum VertexFormatCaps { None = 0, DoNotStripElements = 0x80000 }
    [Flags] public enum PrimitiveMiscCaps { None = 0, SeparateAlphaBlend = 0x20000 }
    public enum TextureFilter { None, Point, Linear, Anisotropic }
    public enum TextureAddress { Wrap = 1, Clamp = 3, Border = 4 }
    [Flags]
    public enum VertexFormat { None = 0, Position = 2, PositionRhw = 4, Normal = 16, PointSize = 32, Diffuse = 64, Texture1 = 256 }
    public enum ImageFileFormat { Bmp = 0, Jpg = 1, Png = 3 }

    /// <summary>
    /// The render states, with the names and order of ElvaRo.RenderingDefinitions.RenderState,
    /// which the engine casts to this type.
    /// </summary>
    public enum RenderState
    {
        ZEnable, FillMode, ShadeMode, ZWriteEnable, SourceBlend, DestinationBlend, CullMode, AlphaBlendEnable,
        SpecularEnable, StencilEnable, StencilFail, StencilZFail, StencilPass, StencilFunc, StencilRef,
        StencilMask, StencilWriteMask, ClipPlaneEnable, Lighting, NormalizeNormals, MultisampleAntialias,
        ScissorTestEnable, AntialiasedLineEnable, SeparateAlphaBlendEnable, SourceBlendAlpha,
        DestinationBlendAlpha, BlendOperation, BlendOperationAlpha, Clipping
    }

    /// <summary>
    /// The sampler states, with the names and order of ElvaRo.RenderingDefinitions.SamplerState.
    /// </summary>
    public enum SamplerState { AddressU, AddressV, AddressW, MagFilter, MinFilter, MipFilter }

    /// <summary>
    /// The transforms, with the names and order of ElvaRo.RenderingDefinitions.TransformState.
    /// </summary>
    public enum TransformState { World, View, Projection, Texture, Texture1 }

    public static class ResultCode
    {
        public static readonly ResultDescriptor Success = new ResultDescriptor(0, "D3D9", "D3D_OK", "Success");
        public static readonly ResultDescriptor DeviceLost = new ResultDescriptor(unchecked((int)0x88760868), "D3D9", "D3DERR_DEVICELOST", "Device lost");
        public static readonly ResultDescriptor DeviceNotReset = new ResultDescriptor(unchecked((int)0x88760869), "D3D9", "D3DERR_DEVICENOTRESET", "Device not reset");
        public static readonly ResultDescriptor DeviceHung = new ResultDescriptor(unchecked((int)0x88760874), "D3D9", "D3DERR_DEVICEHUNG", "Device hung");
        public static readonly ResultDescriptor DeviceRemoved = new ResultDescriptor(unchecked((int)0x88760870), "D3D9", "D3DERR_DEVICEREMOVED", "Device removed");
        public static readonly ResultDescriptor InvalidCall = new ResultDescriptor(unchecked((int)0x8876086C), "D3D9", "D3DERR_INVALIDCALL", "Invalid call");
        public static readonly ResultDescriptor PresentModeChanged = new ResultDescriptor(0x08760877, "D3D9", "S_PRESENT_MODE_CHANGED", "Present mode changed");
        public static readonly ResultDescriptor PresentOccluded = new ResultDescriptor(0x08760878, "D3D9", "S_PRESENT_OCCLUDED", "Present occluded");
    }

    public struct VertexElement
    {
        public short Stream;
        public short Offset;
        public DeclarationType Type;
        public DeclarationMethod Method;
        public DeclarationUsage Usage;
        public byte UsageIndex;

        public static readonly VertexElement VertexDeclarationEnd = new VertexElement(255, 0, DeclarationType.Unused, DeclarationMethod.Default, DeclarationUsage.Position, 0);

        public VertexElement(short stream, short offset, DeclarationType type, DeclarationMethod method, DeclarationUsage usage, byte usageIndex)
        {
            Stream = stream;
            Offset = offset;
            Type = type;
            Method = method;
            Usage = usage;
            UsageIndex = usageIndex;
        }
    }

    public struct Macro
    {
        public string Name;
        public string Definition;

        public Macro(string name, string definition)
        {
            Name = name;
            Definition = definition;
        }
    }

    public struct Light
    {
        public LightType Type;
        public RawColor4 Diffuse;
        public RawColor4 Specular;
        public RawColor4 Ambient;
        public RawVector3 Position;
        public RawVector3 Direction;
        public float Range;
        public float Falloff;
        public float Attenuation0;
        public float Attenuation1;
        public float Attenuation2;
        public float Theta;
        public float Phi;
    }

    public struct Material
    {
        public RawColor4 Diffuse;
        public RawColor4 Ambient;
        public RawColor4 Specular;
        public RawColor4 Emissive;
        public float Power;
    }

    public struct Viewport
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;
        public float MinDepth;
        public float MaxDepth;

        public static implicit operator Viewport(RawViewport viewport)
        {
            return new Viewport { X = viewport.X, Y = viewport.Y, Width = viewport.Width, Height = viewport.Height, MinDepth = viewport.MinDepth, MaxDepth = viewport.MaxDepth };
        }

        public static implicit operator RawViewport(Viewport viewport)
        {
            return new RawViewport { X = viewport.X, Y = viewport.Y, Width = viewport.Width, Height = viewport.Height, MinDepth = viewport.MinDepth, MaxDepth = viewport.MaxDepth };
        }
    }

    public struct DisplayMode
    {
        public int Width;
        public int Height;
        public int RefreshRate;
        public Format Format;
    }

    public struct SurfaceDescription
    {
        public Format Format;
        public Usage Usage;
        public Pool Pool;
        public MultisampleType MultiSampleType;
        public int MultiSampleQuality;
        public int Width;
        public int Height;
    }

    public struct VertexBufferDescription
    {
        public int SizeInBytes;
        public Usage Usage;
        public Pool Pool;
        public VertexFormat Format;
    }

    public struct IndexBufferDescription
    {
        public int SizeInBytes;
        public Usage Usage;
        public Pool Pool;
        public Format Format;
    }

    public class AdapterDetails
    {
        public string Description = "";
        public int VendorId;
        public int DeviceId;
    }

    public class AdapterInformation
    {
        public int Adapter;
        public IntPtr Monitor;
        public AdapterDetails Details = new AdapterDetails();
    }

    public class AdapterCollection : System.Collections.Generic.List<AdapterInformation>
    {
    }

    public class Capabilities
    {
        public DeviceCaps DeviceCaps;
        public TextureCaps TextureCaps;
        public VertexFormatCaps FVFCaps;
        public PrimitiveMiscCaps PrimitiveMiscCaps;
        public int MaxPrimitiveCount;
        public int MaxVertexIndex;
        public int MaxTextureWidth;
        public int MaxTextureHeight;
        public int MaxActiveLights;
        public int MaxSimultaneousTextures;
        public int MaxStreams;
        public int MaxUserClipPlanes;
        public Version VertexShaderVersion = new Version(0, 0);
        public Version PixelShaderVersion = new Version(0, 0);
    }

    public class PresentParameters
    {
        public int BackBufferWidth;
        public int BackBufferHeight;
        public Format BackBufferFormat;
        public int BackBufferCount;
        public MultisampleType MultiSampleType;
        public int MultiSampleQuality;
        public SwapEffect SwapEffect;
        public IntPtr DeviceWindowHandle;
        public bool Windowed;
        public bool EnableAutoDepthStencil;
        public Format AutoDepthStencilFormat;
        public PresentFlags PresentFlags;
        public int FullScreenRefreshRateInHz;
        public PresentInterval PresentationInterval;

        public PresentParameters()
        {
        }

        public PresentParameters(int backBufferWidth, int backBufferHeight)
        {
            BackBufferWidth = backBufferWidth;
            BackBufferHeight = backBufferHeight;
            Windowed = true;
        }
    }

    public class EffectHandle
    {
        public EffectHandle(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public static implicit operator EffectHandle(string name)
        {
            return new EffectHandle(name);
        }
    }
}
