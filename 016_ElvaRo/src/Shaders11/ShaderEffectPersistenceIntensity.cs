/*
 * Runs a persistence-intensity pixel shader effect by turning effect variables into GPU constant
 * buffers and texture views and binding them to the pixel stage. CommitChanges reads the scalars,
 * the two source textures, the decode index and the palette arrays into buffers that are created
 * lazily and replaced only when too small. UpdateShadersFromCurrentPass loads the pixel shaders on
 * first use and installs the selected one on the engine. UpdateConstantBuffers binds the buffers
 * at slots found by shader reflection and builds views for the textures, and End unbinds those
 * texture slots. Dispose releases the buffers and views that these calls share.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using D3D11 = SharpDX.Direct3D11;

using SharpDX.Mathematics.Interop;
using System.Windows;

using ElvaRo.RenderingEngine11;
using ShaderReflection = SharpDX.D3DCompiler.ShaderReflection;

namespace ElvaRo.Shaders11
{
    internal class ShaderEffectPersistenceIntensity : ShaderEffectBase
    {

        /// <summary>
        /// GPU copy of ConstantBuffer, bound as the per-shader constant buffer. It is created once
        /// with a fixed size of 32 bytes.
        /// </summary>
        [NonSerialized]
        internal SharpDX.Direct3D11.Buffer m_bufferCommon;
        /// <summary>
        /// Holds the palette end values at 16 bytes per entry. It is recreated only when the
        /// required size grows.
        /// </summary>
        [NonSerialized]
        internal SharpDX.Direct3D11.Buffer m_bufferPaletteEntryEndY;
        /// <summary>
        /// Holds the palette colors at 16 bytes per RawColor4 and grows the same way as the
        /// end-value buffer.
        /// </summary>
        [NonSerialized]
        internal SharpDX.Direct3D11.Buffer m_bufferPaletteColors;
        /// <summary>
        /// Source textures read from the FirstTexture and SecondTexture variables. This class binds
        /// and unbinds them, and Dispose only clears these references.
        /// </summary>
        [NonSerialized]
        private TextureUV m_tUV1st = null;
        [NonSerialized]
        private TextureUV m_tUV2nd = null;

        /// <summary>
        /// Views over those textures. They are rebuilt on each UpdateConstantBuffers call and
        /// disposed along with the effect.
        /// </summary>
        [NonSerialized]
        private ShaderResourceView m_textureShaderView1st;
        [NonSerialized]
        private ShaderResourceView m_textureShaderView2nd;
        
        /// <summary>
        /// Pixel-shader texture slots for the first and second texture, used both when binding and
        /// when clearing in End.
        /// </summary>
        private int m_iTexture1ResourceIndex = 0;
        private int m_iTexture2ResourceIndex = 1;
        /// <summary>
        /// Index into m_aPixelShaderNames that picks the decode variant. The value -1 leaves the
        /// last chosen shader name in place.
        /// </summary>
        private int m_iDecodeShaderIndex = -1;

        /// <summary>
        /// Five 4-byte fields make 20 bytes, which are uploaded into a 32-byte buffer. The field
        /// order and types fix the uploaded byte layout, so they must stay in step with the
        /// shader's per-shader buffer.
        /// </summary>
        private struct ConstantBuffer
        {
            public float PixelMapMinValue;
            public float PixelMapMaxValue;
            public int ContourPaletteEntryCount;
            public float PersistentHistoryMagnitudeFactor;
            public float PersistentNewTraceMagnitudeScaled;
        }

        public ShaderEffectPersistenceIntensity(ElvaRo.RenderingEngine11.RenderingEngine11 re, RenderingDefinitions.EffectFlags effect, bool decode, int[] tableAllocs)
            :base (re, effect, tableAllocs)
        {
            // Decode mode uses two entry points, gradient at index 0 and uniform at index 1,
            // chosen by DecodeShaderIndex. Encode mode uses a single entry point.
            if (decode)
            {
                m_aPixelShaderNames = new string[2] { "PSPersistentIntensityDecodeGradient", "PSPersistentIntensityDecodeUniform" };
            }
            else { 
                m_aPixelShaderNames = new string[1] { "PSPersistentIntensityEncode"}; 
            }
        }

        /// <summary>
        /// GPU objects are disposed only on the disposing path, but every reference is cleared in
        /// both cases. Later calls then see null and build new buffers and views.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                if (m_bufferCommon != null) m_bufferCommon.Dispose();
                if (m_bufferPaletteEntryEndY != null) m_bufferPaletteEntryEndY.Dispose();
                if (m_bufferPaletteColors != null) m_bufferPaletteColors.Dispose();

                if (m_textureShaderView1st != null) m_textureShaderView1st.Dispose();
                if (m_textureShaderView2nd != null) m_textureShaderView2nd.Dispose();
            }
            m_bufferCommon = null;
            m_bufferPaletteEntryEndY = null;
            m_bufferPaletteColors = null;
            m_textureShaderView1st = null;
            m_textureShaderView2nd = null;
            m_tUV1st = null;
            m_tUV2nd = null;
        }

        internal override int GetShaderIndex(int shader)
        {
            return shader;
        }

        protected override string GetShaderFileName()
        {
            return ShaderFileName;
        }

        internal static string ShaderFileName
        {
            get
            {
                return "PersistentIntensityShaders";
            }
        }

        public override int[] GetDefaultMacroValues()
        {
            return DefaultMacroValues;
        }

        internal static int[] DefaultMacroValues
        {
            get
            {
                // Returns a new array on each call, so callers may change it. The single value is
                // the minimum contour palette entry count.
                return new int[] {6};
            }
        }

        protected override ShaderMacro[] CreateShaderMacrosInt(int[] macroValues)
        {
            return CreateShaderMacros(macroValues);
        }

        /// <summary>
        /// Raises macroValues[0] in place to at least the default, so the caller's array keeps the
        /// clamped value. For example, {3} becomes {6} and yields CONTOUR_ENTRY_COUNT=6, while {10}
        /// stays 10.
        /// </summary>
        internal static ShaderMacro[] CreateShaderMacros(int[] macroValues)
        {
            var defaults = ShaderEffectPersistenceIntensity.DefaultMacroValues;
            if (macroValues[0] < defaults[0]) macroValues[0] = defaults[0];

            ShaderMacro[] macros = new ShaderMacro[]
            {
                new ShaderMacro("CONTOUR_ENTRY_COUNT", macroValues[0].ToString()),
            };
            return macros;
        }

        /// <summary>
        /// Returns the same constraint for every macro index.
        /// </summary>
        protected override MacroValueConstraint GetMacroValueConstraint(int macroIndex)
        {
            return MacroValueConstraint.LessOrEqual;
        }

        /// <summary>
        /// The buffers and textures bound by UpdateConstantBuffers come from here. Until this runs
        /// they are null and are skipped there.
        /// </summary>
        internal override void CommitChanges()
        {
            ConstantBuffer cbBuffer = new ConstantBuffer();
            GetVariableValue<float>("PixelMapMinValue", ref cbBuffer.PixelMapMinValue);
            GetVariableValue<float>("PixelMapMaxValue", ref cbBuffer.PixelMapMaxValue);
            GetVariableValue<int>("ContourPaletteEntryCount", ref cbBuffer.ContourPaletteEntryCount);
            GetVariableValue<float>("PersistentHistoryMagnitudeFactor", ref cbBuffer.PersistentHistoryMagnitudeFactor);
            GetVariableValue<float>("PersistentNewTraceMagnitudeScaled", ref cbBuffer.PersistentNewTraceMagnitudeScaled);
            GetVariableValue<TextureUV>("FirstTexture", ref m_tUV1st);
            GetVariableValue<TextureUV>("SecondTexture", ref m_tUV2nd);
            GetVariableValue<int>("DecodeShaderIndex", ref m_iDecodeShaderIndex);

            // 32 bytes holds the 20-byte ConstantBuffer rounded up to a multiple of 16, the size
            // unit that constant buffers require.
            int count = 32;

            if (m_bufferCommon == null)
            {
                m_bufferCommon = new D3D11.Buffer(m_re.m_device, count, ResourceUsage.Default, BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, count);
            }
            // The buffer has Default usage and no CPU access, so it is refreshed with
            // UpdateSubresource rather than mapped.
            m_re.m_context.UpdateSubresource(ref cbBuffer, m_bufferCommon);

            float[] floats = GetArrayVariable<float>("ContourPaletteEntryEndValue");
            int floatCount = floats.Length;
            // Each end value goes in the X lane of a 16-byte vector because HLSL constant buffer
            // array elements start on 16-byte boundaries. Y, Z and W stay zero.
            RawVector4[] rawFloats = new RawVector4[floatCount];
            for (int i = 0; i < floatCount; i++ )
            {
                rawFloats[i].X = floats[i];
            }
            // Example: 6 end values give 96 bytes. An empty array gives 0, and any existing buffer
            // is then left untouched.
            count = 16*rawFloats.Length;
            if (0 < count)
            {
                // An existing buffer at least this large is reused as it is. Only a buffer that is
                // too small gets replaced.
                if (m_bufferPaletteEntryEndY == null || m_bufferPaletteEntryEndY.Description.SizeInBytes < count)
                {
                    if (m_bufferPaletteEntryEndY != null) m_bufferPaletteEntryEndY.Dispose();
                    m_bufferPaletteEntryEndY = new D3D11.Buffer(m_re.m_device, count, ResourceUsage.Dynamic, BindFlags.ConstantBuffer, CpuAccessFlags.Write, ResourceOptionFlags.None, count);
                }
                m_re.UpdateCpuWritableBuffer(m_bufferPaletteEntryEndY, rawFloats);
            }
    
            // Colors are already 16 bytes each, so they upload without repacking.
            RawColor4[] rawColors = GetArrayVariable<RawColor4>("ContourPaletteEntryColor");
            count = 16*rawColors.Length;
            if (0 < count)
            {
                if (m_bufferPaletteColors == null || m_bufferPaletteColors.Description.SizeInBytes < count) 
                {
                    if (m_bufferPaletteColors != null) m_bufferPaletteColors.Dispose();
                    m_bufferPaletteColors = new D3D11.Buffer(m_re.m_device, count, ResourceUsage.Dynamic, BindFlags.ConstantBuffer, CpuAccessFlags.Write, ResourceOptionFlags.None, count);
                }
                m_re.UpdateCpuWritableBuffer(m_bufferPaletteColors, rawColors);
            }
        }

        /// <summary>
        /// Binds resources for the last selected pixel shader of the current pass. It does nothing
        /// when the current pass has no shaders, and it throws when the selected shader entry is
        /// null.
        /// </summary>
        internal override void UpdateConstantBuffers()
        {
            Dictionary<string, PixelShader> dPixelShaders;
            if (m_dictPassContainerPS.TryGetValue(m_iCurrentPass, out dPixelShaders))
            {
                if (dPixelShaders != null && 0 < dPixelShaders.Count)
                {
                    PixelShader ps = dPixelShaders[m_strLastPixelShader];
                    ShaderReflection sr = m_dictSR[m_strLastPixelShader];

                    if (ps != null)
                    {
                        if (m_bufferCommon != null)
                        {
                            // Reflection gives the register that the compiled shader declared. If
                            // the name is absent, the lookup throws and the fixed fallback slot is
                            // used instead; the fallbacks are 12, 5 and 6 for the three buffers.
                            int slot = 12;
                            if (sr != null)
                            {
                                try
                                {
                                    slot = sr.GetResourceBindingDescription("ConstantBufferPerShader").BindPoint;
                                }
                                catch (Exception)
                                {
                                    slot = 12;
                                }
                            }
                            if (0 <= slot) m_re.m_context.PixelShader.SetConstantBuffer(slot, m_bufferCommon);
                        }

                        if (m_bufferPaletteEntryEndY != null)
                        {
                            int slot = 5;
                            if (sr != null)
                            {
                                try { slot = sr.GetResourceBindingDescription("ContourPaletteEntryEndValue_buffer").BindPoint; }
                                catch (Exception) { slot = 5; }
                            }
                            if (0 <= slot) m_re.m_context.PixelShader.SetConstantBuffer(slot, m_bufferPaletteEntryEndY);
                        }
                        if (m_bufferPaletteColors != null)
                        {
                            int slot = 6;
                            if (sr != null)
                            {
                                try { slot = sr.GetResourceBindingDescription("ContourPaletteEntryColor_buffer").BindPoint; }
                                catch (Exception) { slot = 6; }
                            }
                            if (0 <= slot) m_re.m_context.PixelShader.SetConstantBuffer(slot, m_bufferPaletteColors);
                        }

                        // Views are rebuilt on each call, so a texture that was replaced or
                        // resolved since the last call gets a current view. Null or disposed
                        // textures are skipped.
                        if (m_tUV1st != null && !m_tUV1st.IsDisposed)
                        {
                            CreateTextureView(m_tUV1st, ref m_textureShaderView1st);
                            m_re.m_context.PixelShader.SetShaderResource(m_iTexture1ResourceIndex, m_textureShaderView1st);
                        }
                        if (m_tUV2nd != null && !m_tUV2nd.IsDisposed)
                        {
                            CreateTextureView(m_tUV2nd, ref m_textureShaderView2nd);
                            m_re.m_context.PixelShader.SetShaderResource(m_iTexture2ResourceIndex, m_textureShaderView2nd);
                        }
                        return;
                    }
                    else
                    {
                        throw new Exception("No shader");
                    }
                }
            }
        }

        /// <summary>
        /// Builds a single-mip 2D view over the texture, disposing the previous view held in srv
        /// before replacing it.
        /// </summary>
        private void CreateTextureView(TextureUV texUV, ref ShaderResourceView srv)
        {
            ShaderResourceViewDescription srvDescription = new ShaderResourceViewDescription();
            srvDescription.Buffer.ElementCount = 1;
            srvDescription.Buffer.ElementOffset = 0;
            srvDescription.Buffer.ElementWidth = 4;
            srvDescription.Buffer.FirstElement = 0;

            Texture2D dxTexture = texUV.m_texture;
            // A multisampled texture cannot be read through a plain Texture2D view, so the engine
            // resolves it to a non-multisampled copy. The result is stored back on texUV, so later
            // calls skip the conversion.
            if (1 < dxTexture.Description.SampleDescription.Count)
            {
                m_re.ConvertMultiSampleToNonMS(ref dxTexture);
                srvDescription.Dimension = ShaderResourceViewDimension.Texture2D;
                texUV.m_texture = dxTexture;
            }
            else
            {
                srvDescription.Dimension = ShaderResourceViewDimension.Texture2D; 
            }

            // The format is taken from the texture after any conversion.
            srvDescription.Format = dxTexture.Description.Format;
            srvDescription.Texture2D.MipLevels = 1;
            srvDescription.Texture2D.MostDetailedMip = 0;

            if (srv != null) srv.Dispose();
            srv = new ShaderResourceView(m_re.m_device, dxTexture, srvDescription);
        }

        /// <summary>
        /// Pixel shaders are loaded on first use, when no pass has any yet. Index 0 is always
        /// loaded, and index 1 only in decode mode.
        /// </summary>
        internal override void UpdateShadersFromCurrentPass()
        {
            if (m_dictPassContainerPS.Keys.Count < 1)
            {
                LoadPixelShader(0);
                if (m_aPixelShaderNames.Length == 2) LoadPixelShader(1);
            }
            // A non-negative DecodeShaderIndex picks gradient (0) or uniform (1). The value -1
            // keeps the previously chosen name.
            if (0 <= m_iDecodeShaderIndex) m_strLastPixelShader = m_aPixelShaderNames[m_iDecodeShaderIndex];
            Dictionary<string, PixelShader> dPixelShaders;
            if (m_dictPassContainerPS.TryGetValue(m_iCurrentPass, out dPixelShaders))
            {
                if (dPixelShaders != null && 0 < dPixelShaders.Count)
                {
                    // Both engine pixel shader slots point at the same shader, so pass-through and
                    // textured 2D drawing both run this effect.
                    m_re.m_pixelShaderPassThrough2D = dPixelShaders[m_strLastPixelShader];
                    m_re.m_pixelShaderTexture2D = dPixelShaders[m_strLastPixelShader];
                }
            }
        }


        /// <summary>
        /// Clears both texture slots after the base End so the textures do not stay bound to the
        /// pixel stage. A slot whose texture is null or disposed is left as it is.
        /// </summary>
        internal override void End()
        {
            base.End();
            if (m_tUV1st != null && !m_tUV1st.IsDisposed)
            {
                m_re.m_context.PixelShader.SetShaderResource(m_iTexture1ResourceIndex, null);
            }
            if (m_tUV2nd != null && !m_tUV2nd.IsDisposed)
            {
                m_re.m_context.PixelShader.SetShaderResource(m_iTexture2ResourceIndex, null);
            }
        }
    }
}
