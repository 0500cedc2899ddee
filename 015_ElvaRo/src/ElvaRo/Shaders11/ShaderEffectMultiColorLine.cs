/*
 * Runs a palette-coloured line effect from the MultiColorLineEffect shader file, compiled with a
 * PALETTE_ENTRY_COUNT macro of at least 21. CommitChanges packs the palette's Y range and entry
 * count into a 16-byte constant buffer. It also writes two dynamic palette buffers: end Y
 * coordinates, each widened to one vector, and colours, written as they are. Both are reallocated
 * only when an array gets longer. UpdateConstantBuffers binds the three buffers to the
 * pixel-shader slots that reflection reports, falling back to 12, 5 and 6 when there is no
 * reflection data. UpdateShadersFromCurrentPass loads nothing and puts the current pass's pixel
 * shader into the engine's pass-through 2D slot only.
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
    internal class ShaderEffectMultiColorLine : ShaderEffectBase
    {
        /// <summary>
        /// A fixed 16 bytes, created once by CommitChanges.
        /// </summary>
        [NonSerialized]
        internal D3D11.Buffer m_bufferCommon = null;
        /// <summary>
        /// One 16-byte vector per palette end value; reallocated only when it is too small.
        /// </summary>
        [NonSerialized]
        internal D3D11.Buffer m_bufferPaletteEntryEndY = null;
        /// <summary>
        /// Holds RawColor4 items, 16 bytes each, under the same grow-only rule.
        /// </summary>
        [NonSerialized]
        internal D3D11.Buffer m_bufferPaletteColors = null;

        public ShaderEffectMultiColorLine(RenderingEngine11.RenderingEngine11 re, ElvaRo.RenderingDefinitions.EffectFlags effect, int[] tableAllocs) : base(re, effect, tableAllocs)
        {
            m_aPixelShaderNames = new string[] { "LinearPalettedShaderYAxisNonReversed", "LinearPalettedShaderYAxisReversed", "LinearPalettedShaderYAxisNonReversedLog", "LinearPalettedShaderYAxisReversedLog", "StepPalettedShaderYAxisNonReversed", "StepPalettedShaderYAxisReversed", "LinearPalettedValueShader", "LinearPalettedValueShaderUniform" };
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Only an explicit dispose releases the GPU buffers; the fields are cleared in both
            // cases, so CommitChanges recreates them if it is called again.
            if (disposing) {
                if(m_bufferCommon != null) m_bufferCommon.Dispose();

				if(m_bufferPaletteEntryEndY != null) m_bufferPaletteEntryEndY.Dispose();

				if(m_bufferPaletteColors != null) m_bufferPaletteColors.Dispose();
            }
            m_bufferCommon = null;
			m_bufferPaletteEntryEndY = null;
			m_bufferPaletteColors = null;
        }

        #region defing

        protected override string GetShaderFileName()
        {
            return ShaderFileName;
        }

        internal static string ShaderFileName {
            get {
                return "MultiColorLineEffect";
            }
        }

        public override int[] GetDefaultMacroValues()
        {
            return DefaultMacroValues;
        }

        internal static int[] DefaultMacroValues {
            get {
                return new int[]{21}; // WE ALWAYS DEFINE ATLEAST 21 ENTRIES
            }
        }

        protected override SharpDX.Direct3D.ShaderMacro[] CreateShaderMacrosInt(int[] macroValues)
        {
            return CreateShaderMacros(macroValues);
        }


        internal static SharpDX.Direct3D.ShaderMacro[] CreateShaderMacros(int[] macroValues)
        {
            // Expects at least one value. For example, {12} becomes "21" and {40} stays "40", so
            // the macro never drops below 21.
            int entries = macroValues[0];// WE ALWAYS DEFINE ATLEAST 21 ENTRIES
            if (entries < 21) entries = 21;
            SharpDX.Direct3D.ShaderMacro[] macros =
            {
            new SharpDX.Direct3D.ShaderMacro("PALETTE_ENTRY_COUNT", entries.ToString()),
            };
            return macros;
        }

        protected override MacroValueConstraint GetMacroValueConstraint(int macroIndex)
        {
            return MacroValueConstraint.LessOrEqual;
        }
        #endregion

        /// <summary>
        /// Two floats and two ints fill exactly one 16-byte register; pad1 is never set and stays
        /// 0.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        struct ConstantBuffer
        {
            public float PaletteMinYCoordinate;
            public float PaletteMaxYCoordinate;
            public int MultiColorLinePaletteEntryCount;
            public int pad1;
        }

        internal override void CommitChanges()
        {
            #region update buffers
            // Starts from zeros, so any field that GetVariableValue does not fill reaches the
            // shader as 0.
            ConstantBuffer cb = default(ConstantBuffer);

			GetVariableValue("PaletteMinYCoordinate", ref cb.PaletteMinYCoordinate);
			GetVariableValue("PaletteMaxYCoordinate", ref cb.PaletteMaxYCoordinate);
            // Array element count
            GetVariableValue("MultiColorLinePaletteEntryCount", ref cb.MultiColorLinePaletteEntryCount);

            // Fixed to the struct's 16 bytes; unlike the palette buffers, it is never resized.
            int bufferSize = 16;
            if (m_bufferCommon == null) m_bufferCommon = new D3D11.Buffer(m_re.m_device, bufferSize, D3D11.ResourceUsage.Default, D3D11.BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, bufferSize);
            // Default usage, so the struct is copied in with UpdateSubresource rather than through
            // a CPU-writable buffer.
            m_re.m_context.UpdateSubresource(ref cb, m_bufferCommon);
            #region
            // PaletteEntryEndYCoordinate -> bufferPaletteEntryEndY
            float[] paletteEntryEndY = GetArrayVariable<float>("PaletteEntryEndYCoordinate");
            int entryCount = paletteEntryEndY.Length;
            // HLSL constant-buffer array elements each take a 16-byte register, so each value is
            // widened; 4 end values become 4 vectors, 64 bytes, with only X used.
            RawVector4[] rawPaletteEntryEndY = new RawVector4[entryCount];
            for (int i = 0; i < entryCount; i++) rawPaletteEntryEndY[i].X = paletteEntryEndY[i];

            bufferSize = 16 * rawPaletteEntryEndY.Length;
            // With no entries nothing is written, and any previous buffer stays in place with its
            // old data.
            if (0 < bufferSize) {
                // Reallocates only when the current buffer is too small. For example, 30 entries
                // followed by 21 keeps the 480-byte buffer.
                if (m_bufferPaletteEntryEndY == null || m_bufferPaletteEntryEndY.Description.SizeInBytes < bufferSize) {
                    if(m_bufferPaletteEntryEndY != null) m_bufferPaletteEntryEndY.Dispose();
                    m_bufferPaletteEntryEndY = new D3D11.Buffer(m_re.m_device, bufferSize, D3D11.ResourceUsage.Dynamic, D3D11.BindFlags.ConstantBuffer, D3D11.CpuAccessFlags.Write, D3D11.ResourceOptionFlags.None, bufferSize);
                }

                m_re.UpdateCpuWritableBuffer(m_bufferPaletteEntryEndY, rawPaletteEntryEndY);
            }
            #endregion
			#region PaletteColors
            // PaletteEntryColor -> bufferPaletteColors
            RawColor4[] paletteEntryColor = GetArrayVariable<RawColor4>("PaletteEntryColor");
            // RawColor4 is already 16 bytes, so colours go into the buffer without widening.
            bufferSize = 16 * paletteEntryColor.Length;
            if (0 < bufferSize) {
                if (m_bufferPaletteColors == null || m_bufferPaletteColors.Description.SizeInBytes < bufferSize) {
                    if(m_bufferPaletteColors != null) m_bufferPaletteColors.Dispose();
                    m_bufferPaletteColors = new D3D11.Buffer(m_re.m_device, bufferSize, D3D11.ResourceUsage.Dynamic, D3D11.BindFlags.ConstantBuffer, D3D11.CpuAccessFlags.Write, D3D11.ResourceOptionFlags.None, bufferSize);
                }

                m_re.UpdateCpuWritableBuffer(m_bufferPaletteColors, paletteEntryColor);
            }
            #endregion
            #endregion
        }

        internal override void UpdateShadersFromCurrentPass()
        {
            // Do not bother with access violation security. The m_dictPassContainerPS should be loaded
            // already at this point.
            Dictionary<string, D3D11.PixelShader> tempPS;
            if (m_dictPassContainerPS.TryGetValue(m_iCurrentPass, out tempPS) && tempPS != null && 0 < tempPS.Count) {
                // Only the pass-through slot is set, so the textured 2D slot keeps whatever shader
                // it held before; if the pass has no shaders loaded, nothing changes.
                m_re.m_pixelShaderPassThrough2D = tempPS[m_strLastPixelShader];
            }
        }

        internal override void UpdateConstantBuffers()
        {
            // Do not bother with access violation security. The m_dictPassContainerPS should be loaded
            // already at this point.
            Dictionary<string, D3D11.PixelShader> tempPS;
            if (m_dictPassContainerPS.TryGetValue(m_iCurrentPass, out tempPS) && tempPS != null && 0 < tempPS.Count) {
                D3D11.PixelShader ps = tempPS[m_strLastPixelShader];
                ShaderReflection sr = m_dictSR[m_strLastPixelShader];
                if (ps != null) {
                    if (m_bufferCommon != null) {// Always in PixelShader pipeline stage
                        // 12 applies only without reflection; with reflection, the slot comes from
                        // the shader's "Common" buffer declaration.
                        int bindIndex = 12;
                        if (sr != null) {
                            try {
                                bindIndex = sr.GetResourceBindingDescription("Common").BindPoint;
                            }
                            catch {
                                // A throwing lookup sets -1, which skips binding this buffer.
                                bindIndex = -1;
                            }
                        }
                        if (0 <= bindIndex) m_re.m_context.PixelShader.SetConstantBuffer(bindIndex, m_bufferCommon);
                    }

					if(m_bufferPaletteEntryEndY != null) { // Always in PixelShader pipeline stage
                        // The reflection name queried is ContourPaletteEntryEndYValue, not the
                        // PaletteEntryEndYCoordinate variable it was filled from; 5 is used
                        // without reflection.
                        int bindIndex = 5;
                        if (sr != null) {
                            try {
                                bindIndex = sr.GetResourceBindingDescription("ContourPaletteEntryEndYValue").BindPoint;
                            }
                            catch {
                                bindIndex = -1;
                            }
                        }
                        if (0 <= bindIndex) m_re.m_context.PixelShader.SetConstantBuffer(bindIndex, m_bufferPaletteEntryEndY);
                    }
					if(m_bufferPaletteColors != null) { // Always in PixelShader pipeline stage
                        // Queried under ContourPaletteEntryColor; 6 is used without reflection,
                        // and -1 on a throwing lookup skips the binding.
                        int bindIndex = 6;
                        if (sr != null) {
                            try {
                                bindIndex = sr.GetResourceBindingDescription("ContourPaletteEntryColor").BindPoint;
                            }
                            catch {
                                bindIndex = -1;
                            }
                        }
                        if (0 <= bindIndex) m_re.m_context.PixelShader.SetConstantBuffer(bindIndex, m_bufferPaletteColors);
                    }
                }
                else
                    throw new System.Exception("No shader");
            }
        }
        internal override SharpDX.D3DCompiler.ShaderFlags GetFlags(string strEntryPoint)
        {
                // The two non-reversed Y-axis entry points compile without optimisation; every
                // other entry point gets optimisation level 3.
                switch (strEntryPoint) {
                    case "StepPalettedShaderYAxisNonReversed":
                    case "LinearPalettedShaderYAxisNonReversed":
                        return SharpDX.D3DCompiler.ShaderFlags.SkipOptimization;
                    default:
                        return SharpDX.D3DCompiler.ShaderFlags.OptimizationLevel3;
                }
        }
    };
}
