// Stand-in for SharpDX.Direct3D9 (not served here): the types and members ElvaRo.Core's
// Direct3D 9 engine calls. No device is driven: resources hold their description only.
namespace SharpDX.Direct3D9
{
    public class Direct3D : DisposeBase
    {
        protected override void Dispose(bool disposing) { }
    }

    public class Device : DisposeBase
    {
        protected override void Dispose(bool disposing) { }
    }

    public class DeviceEx : Device { }
    public class Direct3DEx : Direct3D { }
    public class VertexDeclaration : Resource { }
    public class VertexShader : Resource { }
    public class PixelShader : Resource { }
    public class PresentParameters { }
    public struct Light { }

    public class Resource : DisposeBase
    {
        protected override void Dispose(bool disposing) { }
    }

    public class BaseTexture : Resource { }
    public class Texture : BaseTexture { }
    public class Surface : Resource { }
    public class VertexBuffer : Resource { }
    public class IndexBuffer : Resource { }
    public class Effect : Resource { }
    public class Line : Resource { }
    public class Font : Resource { }
    public class Sprite : Resource { }

    public struct VertexElement { }
    public struct Macro { }

    public enum Format { Unknown = 0 }
    public enum Usage { None = 0 }
    public enum Pool { Default = 0 }
    public enum PrimitiveType { PointList = 1 }
    public enum TransformState { View = 2 }
    public enum RenderState { ZEnable = 7 }
    public enum SamplerState { AddressU = 1 }
    public enum TextureFilter { None = 0 }
    public enum MultisampleType { None = 0 }
    [System.Flags]
    public enum VertexFormat { None = 0, Position = 1, PositionRhw = 2, Normal = 4, Diffuse = 8, Texture1 = 16 }
    [System.Flags]
    public enum LockFlags { None = 0, ReadOnly = 16, Discard = 8192, NoOverwrite = 4096 }
    public enum ImageFileFormat { Bmp = 0, Jpg = 1, Png = 2 }
}
