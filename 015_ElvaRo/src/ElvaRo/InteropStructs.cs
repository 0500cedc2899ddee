/*
 * Value structs group SharpDX matrices, vectors and colors with scalars into fixed-order blocks
 * named as shader constant buffers: per-object, per-render, material, lighting, clipping,
 * fade-away, volume and rounded-line data. Field order is memory order, so reordering fields or
 * dropping the private dummy fields would shift every offset after them. Two small interfaces let
 * other types expose a normal vector or an X value through a property.
 */
using System;
using SharpDX;
using SharpDX.Mathematics.Interop;

namespace ElvaRo
{
    /// <summary>
    /// WorldProjection takes 64 bytes and the six colors take 16 each, so Alpha starts at byte 160.
    /// </summary>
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
        public float XMin, YMin, ZMin, FastContourZoneHeightPer2;
        public float ColorSaturation, SpecularPower, ParticleSize, PointWidth, PointHeight, PointDepth;
        public int ClipEnable, EnableInstanceSize, EnableInstanceColor, DirectionalLightCount, PointLightCount, ContourPaletteEntryCount;
        public float OITFactor;
        /// <summary>
        /// Private and not set here; it only takes up eight bytes after OITFactor.
        /// </summary>
        Vector2 dummy;
        
    }

    

    internal struct ConstantBufferForBlockColor
    {
        public RawColor4[] Color;
    }
    internal struct ConstantBufferForOffsetAndFactor
    {
        public Vector4[] OffsetAndFactor;
    }

    /// <summary>
    /// fDummy fills the 4 bytes after the 12-byte EyePosition, and fD2 fills the 8 after Size. Each
    /// pair then spans 16 bytes, and the struct totals 160 bytes (2 × 64 + 16 + 16).
    /// </summary>
    internal struct ConstantBufferPerRender
    {
        public Matrix ViewProjection;
        public Matrix WVPMatrix;
        public Vector3 EyePosition;
        float fDummy;
        public Vector2 Size;
        RawVector2 fD2;
    }

    internal struct ConstantVolumeBuffer
    {
        public Vector4 ValuesMax;
        public Vector4 ValuesMin;
        public Vector4 SliceRangeMax;
        public Vector4 SliceRangeMin;
        public Vector4 TresholdsMax;
        public Vector4 TresholdsMin;
    }

    internal struct ConstantVolumeBufferParam
    {
        public Vector4 Brightness;
        public Vector4 Darkness;
        public Vector4 SliceRangeMax;
        public Vector4 SliceRangeMin;
        public Vector4 TresholdsMax;
        public Vector4 TresholdsMin;
        public Vector4 ClipColorMin;
        public Vector4 ClipColorMax;
        public Boolean ClipColorRange;
        public float Opacity;
        public float Smoothenss;
        public int Steps;
        public int EmptySpaceSkippingSteps;
    }

    internal struct ConstantVolumeBufferSettings
    {
        public RawVector2 ChartSize;
        public int SlicesPreSide;
        public int MapSize;
    }

    /// <summary>
    /// Four 16-byte colors plus Power and the 12-byte dummy come to 80 bytes, which is five rows of
    /// 16.
    /// </summary>
    internal struct ShaderMaterial_buffer
    {
        public RawColor4 Ambient;
        public RawColor4 Diffuse;
        public RawColor4 Emissive;
        public RawColor4 Specular;
        public float Power;
        Vector3 dummy;
    }

    internal struct ClipPlanes_buffer
    {
        public Vector4 CP1;
        public Vector4 CP2;
        public Vector4 CP3;
        public Vector4 CP4;
        public Vector4 CP5;
        public Vector4 CP6;
    }

    internal struct Fadeaway_buffer
    {
        public float FadeawayZ1;
        public float FadeawayA1;
        public float FadeawayZ2;
        public float FadeawayA2;
    }

    internal struct DirectionalLights3D_buffer
    {
        public Vector4 DirectionalLightDirection;
        public RawColor4 DirectionalLightDiffuseColor;
        public RawColor4 DirectionalLightSpecularColor;
    }

    internal interface INormalContainer
    {
        Vector3 Normal { get; set; }
    }

    internal interface IXValueContainer
    {
        float valueX { get; set; }
    }

    internal struct PointLights3D_buffer
    {
        public Vector4 PointLightPosition;
        public RawColor4 PointLightDiffuseColor;
        public RawColor4 PointLightSpecularColor;
        public Vector4 PointLightAttn012;
    }

    /// <summary>
    /// CircleSectorsCount and the 12-byte v3dummy together fill the first 16 bytes, ahead of the
    /// sector vector array.
    /// </summary>
    internal struct RoundedLine_buffer
    {
        public int CircleSectorsCount;
        public Vector3 v3dummy;
        public Vector2[] CircleSectorsVectors;
    }
}
