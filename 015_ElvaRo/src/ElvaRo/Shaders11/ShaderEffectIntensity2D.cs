/*
 * Runs a multi-pass intensity-map pixel-shader effect compiled from IntensityEffect2D, with a
 * CONTOUR_ENTRY_COUNT macro of at least 6. CommitChanges gathers named variables into three GPU
 * buffers. The first is an 80-byte common constant buffer of colours and ranges. The second holds
 * palette end values, each float widened to a 16-byte vector. The third holds palette colours,
 * written as they are. The two palette buffers are dynamic and are only reallocated when their
 * arrays outgrow them. UpdateConstantBuffers binds the three buffers to fixed pixel-shader slots
 * 12, 5 and 6, skipping any that are still null, so CommitChanges must run first.
 * UpdateShadersFromCurrentPass loads shaders that are missing and installs them into the engine's
 * 2D vertex- and pixel-shader slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using SharpDX; using SharpDX.D3DCompiler; using SharpDX.Direct3D; using SharpDX.Direct3D11; using SharpDX.DXGI; using SharpDX.Mathematics.Interop;
using ElvaRo.RenderingDefinitions;
using D3D11 = SharpDX.Direct3D11;
using DXGI = SharpDX.DXGI;

namespace ElvaRo.Shaders11
{
    [Serializable]
    internal class ShaderEffectIntensity2D : ShaderEffectBase
    {
        /// <summary>
        /// A fixed 80 bytes, created once; its layout is ConstantBufferIntensity.
        /// </summary>
        [NonSerialized]
        internal D3D11.Buffer m_bufferCommon = null;
        /// <summary>
        /// Dynamic, and reallocated only when a longer palette arrives, so it can be larger than
        /// the data last written into it.
        /// </summary>
        [NonSerialized]
        internal D3D11.Buffer m_bufferPaletteEntryEnd = null;
        /// <summary>
        /// Same growth rule as m_bufferPaletteEntryEnd; RawColor4 items are stored directly, 16
        /// bytes each.
        /// </summary>
        [NonSerialized]
        internal D3D11.Buffer m_bufferPaletteEntryColor = null;

        public ShaderEffectIntensity2D(RenderingEngine11.RenderingEngine11 re, ElvaRo.RenderingDefinitions.EffectFlags effect, int[] tableAllocs) : base(re, effect, tableAllocs)
        {
            // Twenty-four pixel entry points share one vertex shader; GetShaderIndex maps passes 1
            // to 3 onto the fixed numbers 21 to 23.
            m_aPixelShaderNames = new string[] {
                "PSIntensity",
                "PSIntensityContourTransparentFillNoContourLine",
                "PSIntensityContourTransparentFillSolidContourLine",
                "PSIntensityContourTransparentFillPalettedContourLine",
                "PSIntensityContourNoFillNoContourLine",
                "PSIntensityContourNoFillSolidContourLine",
                "PSIntensityContourNoFillPalettedContourLine",
                "PSIntensityContourNoFillNoContourLineADiv2",
                "PSIntensityContourNoFillSolidContourLineADiv2",
                "PSIntensityContourNoFillPalettedContourLineADiv2",
                "PSIntensityContourSolidFillNoContourLine",
                "PSIntensityContourSolidFillSolidContourLine",
                "PSIntensityContourSolidFillPalettedContourLine",
                "PSIntensityContourPalettedFillNoContourLine",
                "PSIntensityContourPalettedFillSolidContourLine",
                "PSIntensityContourPalettedFillPalettedContourLine",
                "PSIntensityContourSmoothPalettedFillNoContourLine",
                "PSIntensityContourSmoothPalettedFillSolidContourLine",
                "PSIntensityContourSmoothPalettedFillPalettedContourLine",
                "PSIntensityPixelMapPaletted",
                "PSIntensityPixelMapSmoothPaletted",
                "PSShadeToColor",
                "PSPixelMapShadeToColorSmooth",
                "PSPixelMapShadeToColor"
            };
            m_aVertexShaderNames = new string[] {
                "VSIntensityVc",
                
            };
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Only an explicit dispose releases the three GPU buffers; all fields are cleared in
            // both cases, so CommitChanges rebuilds them from scratch if it is called later.
            if (disposing) {
                if(m_bufferCommon != null) m_bufferCommon.Dispose();
                if(m_bufferPaletteEntryEnd != null) m_bufferPaletteEntryEnd.Dispose();
                if(m_bufferPaletteEntryColor != null) m_bufferPaletteEntryColor.Dispose();
            }
            m_bufferCommon = null;
            m_bufferPaletteEntryEnd = null;
            m_bufferPaletteEntryColor = null;
        }

        #region defing

        protected override string GetShaderFileName()
        {
            return ShaderFileName;
        }

        internal static string ShaderFileName {
            get {
                return "IntensityEffect2D";
            }
        }

        public override int[] GetDefaultMacroValues()
        {
            return DefaultMacroValues;
        }

        internal static int[] DefaultMacroValues {
            get {
                return new int[]{6}; // WE ALWAYS DEFINE ATLEAST 6 ENTRIES
            }
        }

        protected override SharpDX.Direct3D.ShaderMacro[] CreateShaderMacrosInt(int[] macroValues)
        {
            return CreateShaderMacros(macroValues);
        }


        internal static SharpDX.Direct3D.ShaderMacro[] CreateShaderMacros(int[] macroValues)
        {
            // Expects at least one value, since an empty array throws IndexOutOfRangeException.
            // For example, {3} yields CONTOUR_ENTRY_COUNT "6", while {10} yields "10".
            int entries = macroValues[0];// WE ALWAYS DEFINE ATLEAST 6 ENTRIES
            if (entries < 6) entries = 6;
            SharpDX.Direct3D.ShaderMacro[] macros =
            {
            new SharpDX.Direct3D.ShaderMacro("CONTOUR_ENTRY_COUNT", entries.ToString()),
            };
            return macros;
        }

        protected override MacroValueConstraint GetMacroValueConstraint(int macroIndex)
        {
            return MacroValueConstraint.LessOrEqual;
        }


        internal override int GetShaderIndex(int shader)
        {
            // The shader argument matters only in pass 0, where it is returned unchanged; a pass
            // above 3 or below 0 yields -1.
            if (m_iCurrentPass == 0) // DEFAULT
                return shader;
            else if (m_iCurrentPass == 1) // Smooth
                return 21;
            else if (m_iCurrentPass == 2) // PixelMap
                return 22;
            else if (m_iCurrentPass == 3) // Shader
                return 23;
            return -1;
        }

        #endregion

        /// <summary>
        /// Three RawColor4 (48 bytes), four floats (16) and four ints (16) total 80 bytes, or five
        /// registers. Pack = 1 with this order leaves no hidden padding, and pad1 to pad3 fill out
        /// the last register.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        struct ConstantBufferIntensity
        {
            public RawColor4 ContourLineColor;
            public RawColor4 SolidFillColor;
            public RawColor4 ShadeToColor;
            public float ContourZoneHeightPer2;
            public float ShadePosition;
            public float PixelMapMinValue;
            public float PixelMapMaxValue;
            public int ContourPaletteEntryCount;
            public int pad1;
            public int pad2;
            public int pad3;
        }

        internal override void CommitChanges()
        {
            #region update buffers
            // Starts from zeros, so any field that GetVariableValue does not fill reaches the
            // shader as 0.
            ConstantBufferIntensity cb = default(ConstantBufferIntensity);

            GetVariableValue("ContourLineColor", ref cb.ContourLineColor);
            GetVariableValue("SolidFillColor", ref cb.SolidFillColor);
            GetVariableValue("ShadeToColor", ref cb.ShadeToColor);

            GetVariableValue("ContourZoneHeightPer2", ref cb.ContourZoneHeightPer2);
            GetVariableValue("ShadePosition", ref cb.ShadePosition);

            GetVariableValue("PixelMapMinValue", ref cb.PixelMapMinValue);
            GetVariableValue("PixelMapMaxValue", ref cb.PixelMapMaxValue);
            // Array element count
            GetVariableValue("ContourPaletteEntryCount", ref cb.ContourPaletteEntryCount);

            // 5 * vector4(16 bytes)
            int bufferSize = 16 * 5;
            // The size is fixed rather than taken from the struct, so changing
            // ConstantBufferIntensity also means updating the 16 * 5 above.
            System.Diagnostics.Debug.Assert(bufferSize % 16 == 0, "Invalid ConstantBuffer size, add items/check.");
            if (0 < bufferSize) {
                // Created once with default usage and refreshed through UpdateSubresource; its
                // size is never checked again after creation.
                if (m_bufferCommon == null) m_bufferCommon = new D3D11.Buffer(m_re.m_device, bufferSize, D3D11.ResourceUsage.Default, D3D11.BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, bufferSize);
                m_re.m_context.UpdateSubresource(ref cb, m_bufferCommon);
            }

            #region entry end
            // ContourPaletteEntryEndValue -> bufferPaletteEntryEnd
            float[] paletteEntryEnd = GetArrayVariable<float>("ContourPaletteEntryEndValue");
            // HLSL constant-buffer arrays place each element on its own 16-byte register, so each
            // float goes into the X of its own RawVector4; 6 entries give 96 bytes.
            int entryCount = paletteEntryEnd.Length;
            bufferSize = 16 * entryCount;
            System.Diagnostics.Debug.Assert(bufferSize % 16 == 0, "Invalid ContourPaletteEntryEndValue buffer size, add items/check.");
            // bufferSize / 16 equals entryCount, so there is one vector per palette value, with Y,
            // Z and W left at zero.
            RawVector4[] rawContourPaletteEntryEnd = new RawVector4[bufferSize / 16];
            for (int i = 0; i < entryCount; i++) rawContourPaletteEntryEnd[i].X = paletteEntryEnd[i];
            // An empty array skips the update, which leaves any earlier buffer and its old
            // contents in place for binding.
            if (0 < bufferSize) {
                // Reallocates only when the current buffer is too small. For example, 10 entries
                // followed by 6 keeps the 160-byte buffer.
                if (m_bufferPaletteEntryEnd == null || m_bufferPaletteEntryEnd.Description.SizeInBytes < bufferSize) {
                    if (m_bufferPaletteEntryEnd != null) m_bufferPaletteEntryEnd.Dispose();
                    m_bufferPaletteEntryEnd = new D3D11.Buffer(m_re.m_device, bufferSize, ResourceUsage.Dynamic, BindFlags.ConstantBuffer, D3D11.CpuAccessFlags.Write, D3D11.ResourceOptionFlags.None, bufferSize);
                }
                m_re.UpdateCpuWritableBuffer(m_bufferPaletteEntryEnd, rawContourPaletteEntryEnd);
            }
            #endregion
            #region entry color
            // ContourPaletteEntryColor -> bufferPaletteEntryColor
            RawColor4[] paletteEntryColor = GetArrayVariable<RawColor4>("ContourPaletteEntryColor");
            // RawColor4 is already four floats, 16 bytes, so colours need no widening and are
            // written straight from the array.
            bufferSize = 16 * paletteEntryColor.Length;
            System.Diagnostics.Debug.Assert(bufferSize % 16 == 0, "Invalid ContourPaletteEntryColor buffer size, add items/check.");
            if (0 < bufferSize) {
                // The same grow-only rule as the end-value buffer; a shorter colour array reuses
                // the larger buffer.
                if (m_bufferPaletteEntryColor == null || m_bufferPaletteEntryColor.Description.SizeInBytes < bufferSize) {
                    if (m_bufferPaletteEntryColor != null) m_bufferPaletteEntryColor.Dispose();
                    m_bufferPaletteEntryColor = new D3D11.Buffer(m_re.m_device, bufferSize, ResourceUsage.Dynamic, D3D11.BindFlags.ConstantBuffer, D3D11.CpuAccessFlags.Write, D3D11.ResourceOptionFlags.None, bufferSize);
                }

                m_re.UpdateCpuWritableBuffer(m_bufferPaletteEntryColor, paletteEntryColor);
            }
            #endregion
            #endregion
        }

        internal override void UpdateConstantBuffers()
        {
            // Do not bother with access violation security. The m_dictPassContainerPS should be loaded
            // already at this point.
            Dictionary<string, D3D11.PixelShader> tempPS;
            if (m_dictPassContainerPS.TryGetValue(m_iCurrentPass, out tempPS) && tempPS != null && 0 < tempPS.Count) {
                // The indexer throws if m_strLastPixelShader is missing from the pass dictionary;
                // a null entry instead reaches the "No shader" exception below.
                D3D11.PixelShader ps = tempPS[m_strLastPixelShader];
                ShaderReflection sr = m_dictSR[m_strLastPixelShader];
                if (ps != null) {

                    if (m_bufferCommon != null) { // Always in PixelShader pipeline stage
                        // Slots here are fixed rather than looked up by reflection, so the code
                        // relies on the shader reading these buffers at 12, 5 and 6.
                        int commonBindIndex = 12;
                        m_re.m_context.PixelShader.SetConstantBuffer(commonBindIndex, m_bufferCommon);
                    }
                    if (m_bufferPaletteEntryEnd != null) { // Always in PixelShader pipeline stage
                        int paletteEntryEndBindIndex = 5;
                        m_re.m_context.PixelShader.SetConstantBuffer(paletteEntryEndBindIndex, m_bufferPaletteEntryEnd);
                    }
                    if (m_bufferPaletteEntryColor != null) { // Always in PixelShader pipeline stage
                        int paletteEntryColorBindIndex = 6;
                        m_re.m_context.PixelShader.SetConstantBuffer(paletteEntryColorBindIndex, m_bufferPaletteEntryColor);
                    }
                }
                else
                    throw new System.Exception("No shader");
            }
        }

        internal override void UpdateShadersFromCurrentPass()
        {
            // The vertex-shader list has a single name, so only index 0 is loaded, and only when
            // it is missing.
            if (!m_dictPassContainerVS.ContainsKey(0))
                LoadVertexShader(0);
            // Do not bother with access violation security. The m_dictPassContainerVS should be loaded
            // already at this point.
            Dictionary<string, D3D11.VertexShader> tempVS;
            if (m_dictPassContainerVS.TryGetValue(m_iCurrentPass, out tempVS) && tempVS != null && 0 < tempVS.Count) {
                D3D11.VertexShader vs = tempVS[m_strLastVertexShader];
                // The same vertex shader goes into both 2D slots, matching the pixel-shader
                // assignment below.
                m_re.m_vertexShaderTexture2D = vs;
                m_re.m_vertexShaderPassThrough2D = vs;
            }

            // Do not bother with access violation security. The m_dictPassContainerPS should be loaded
            // already at this point.
            int shaderIndex = GetShaderIndex(m_iCurrentPass);
            // Loads only when no dictionary exists yet for that index, so repeated calls in the
            // same pass do not load again.
            if (!m_dictPassContainerPS.ContainsKey(shaderIndex)) {
                LoadPixelShader(shaderIndex);
            }
            Dictionary<string, D3D11.PixelShader> tempPS;
            if (m_dictPassContainerPS.TryGetValue(m_iCurrentPass, out tempPS) && tempPS != null && 0 < tempPS.Count) {
                D3D11.PixelShader ps = tempPS[m_strLastPixelShader];

                // The textured and pass-through 2D slots share this pixel shader.
                m_re.m_pixelShaderTexture2D = ps;
                m_re.m_pixelShaderPassThrough2D = ps;

            }
        }

        internal override SharpDX.D3DCompiler.ShaderFlags GetFlags(string strEntryPoint)
        {
            // Both branches return SkipOptimization, so the named entry point ends up compiled
            // exactly like every other one.
            if (strEntryPoint == "PSIntensityContourSmoothPalettedFillNoContourLine") {
                // PSIntensityContourSmoothPalettedFillNoContourLine failed to compile with D3DCompiler.ShaderFlags.None
                // Error
                // warning X3550: 'aiContour': array index out of bounds
                // error X4003: out of bound array access for 'aiContour'....
                // "warning X3550: 'aiContour': array index out of bounds\r\nerror X4003: out of bound array access for 'aiContour'\r\nerror X3530: cannot unroll loop with non-uniform termination condition\r\n"
                return SharpDX.D3DCompiler.ShaderFlags.SkipOptimization;
            }
            else
                return SharpDX.D3DCompiler.ShaderFlags.SkipOptimization;
        }
    };

}
