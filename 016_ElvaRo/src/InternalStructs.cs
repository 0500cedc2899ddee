/*
 * Declares two small accessor interfaces and a set of sequential-layout structs whose field order
 * is their memory order. Most structs use padding fields to keep their byte sizes a multiple of
 * 16, which suits GPU constant buffers.
 */
using System.Runtime.InteropServices;
using SharpDX;
using SharpDX.Mathematics.Interop;
using Matrix = SharpDX.Matrix;
using Vector2 = SharpDX.Vector2;
using Vector3 = SharpDX.Vector3;
using Vector4 = SharpDX.Vector4;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo
{
    /// <summary>
    /// If a struct implements this, calling the setter through the interface changes a boxed copy,
    /// not the original value.
    /// </summary>
    internal interface INormalContainer
    {
        Vector3 Normal { get; set; }
    }

    internal interface IXValueContainer
    {
        float valueX { get; set; }
    }

    #region - constant buffers -

    /// <summary>
    /// The sizes add up to 64 + 64 + 12 + 4 + 8 + 8 = 160 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 0)]
    internal struct ConstantBufferPerRender
    {
        public Matrix ViewProjection;
        public Matrix WVPMatrix;
        public Vector3 EyePosition;
        /// <summary>
        /// Fills the 16 bytes that start at EyePosition, so Size begins on a new 16-byte boundary.
        /// </summary>
        private float fDummy;
        public Vector2 Size;
        private RawVector2 fD2;
    }

    /// <summary>
    /// Six Vector4 fields in max/min pairs, 96 bytes in all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 0)]
    internal struct ConstantVolumeBuffer
    {
        public Vector4 ValuesMax;
        public Vector4 ValuesMin;
        public Vector4 SliceRangeMax;
        public Vector4 SliceRangeMin;
        public Vector4 TresholdsMax;
        public Vector4 TresholdsMin;
    }

    /// <summary>
    /// 8 + 4 + 4 = 16 bytes, one register.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 0)]
    internal struct ConstantVolumeBufferSettings
    {
        public RawVector2 ChartSize;
        public int SlicesPreSide;
        public int MapSize;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 0)]
    internal struct ConstantBufferPer3DObject_buffer
    {
        public Matrix WorldProjection;
        public RawColor4 ContourLineColor;
        public RawColor4 SolidFillColor;
        public RawColor4 DiffuseColor;
        public RawColor4 EmissiveColor;
        public RawColor4 SpecularColor;
        public RawColor4 ParticleColor;
        public float Alpha;
        public float TextureAlpha;
        public float XMin;
        public float YMin;
        public float ZMin;
        public float FastContourZoneHeightPer2;
        public float ColorSaturation;
        public float SpecularPower;
        public float ParticleSize;
        public float PointWidth;
        public float PointHeight;
        public float PointDepth;
        public int ClipEnable;
        public int EnableInstanceSize;
        public int EnableInstanceColor;
        public int DirectionalLightCount;
        public int PointLightCount;
        public int ContourPaletteEntryCount;
        public float OITFactor;
        private Vector2 dummy;
    }

    /// <summary>
    /// The four colours take 64 bytes, and Power plus the Vector3 padding add 16 more, making 80.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 0)]
    internal struct ShaderMaterial_buffer
    {
        public RawColor4 Ambient;
        public RawColor4 Diffuse;
        public RawColor4 Emissive;
        public RawColor4 Specular;
        public float Power;
        private Vector3 dummy;
    }

    /// <summary>
    /// Three Vector4-sized fields, 48 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 0)]
    internal struct DirectionalLights3D_buffer
    {
        public Vector4 DirectionalLightDirection;
        public RawColor4 DirectionalLightDiffuseColor;
        public RawColor4 DirectionalLightSpecularColor;
    }

    /// <summary>
    /// Four Vector4-sized fields, 64 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 0)]
    internal struct PointLights3D_buffer
    {
        public Vector4 PointLightPosition;
        public RawColor4 PointLightDiffuseColor;
        public RawColor4 PointLightSpecularColor;
        public Vector4 PointLightAttn012;
    }

    /// <summary>
    /// Two depth/alpha pairs packed into one 16-byte block.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 0)]
    internal struct Fadeaway_buffer
    {
        public float FadeawayZ1;
        public float FadeawayA1;
        public float FadeawayZ2;
        public float FadeawayA2;
    }

    /// <summary>
    /// Six Vector4 planes, 96 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 0)]
    internal struct ClipPlanes_buffer
    {
        public Vector4 CP1;
        public Vector4 CP2;
        public Vector4 CP3;
        public Vector4 CP4;
        public Vector4 CP5;
        public Vector4 CP6;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 0)]
    internal struct ConstantBufferForBlockColor
    {
        /// <summary>
        /// ByValArray applies only when the struct is marshaled: 2400 colours of 16 bytes, 38,400
        /// bytes inline. A plain field copy keeps only the array reference.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2400)]
        public RawColor4[] Color;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 0)]
    internal struct ConstantBufferForOffsetAndFactor
    {
        /// <summary>
        /// Same fixed inline size as the block colour buffer, 2400 × 16 bytes when marshaled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2400)]
        public Vector4[] OffsetAndFactor;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 0)]
    internal struct RoundedLine_buffer
    {
        /// <summary>
        /// The int and the Vector3 padding together fill the first 16 bytes ahead of the vector
        /// array.
        /// </summary>
        public int CircleSectorsCount;
        public Vector3 v3dummy;
        /// <summary>
        /// Marshaling reserves exactly 32 Vector2 entries inline, whatever CircleSectorsCount
        /// holds.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public Vector2[] CircleSectorsVectors;
    }

    #endregion
}
