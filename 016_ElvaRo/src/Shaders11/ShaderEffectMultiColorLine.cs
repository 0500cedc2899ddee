/*
 * Drives palette-colored line shaders compiled from the MultiColorLineEffect source. The
 * constructor lists eight pixel entry points, and CreateShaderMacros sets PALETTE_ENTRY_COUNT from
 * the single macro value. CommitChanges packs the Y range and entry count into a 16-byte struct,
 * and the per-entry end Y values and colors into two arrays, uploading each into a GPU buffer that
 * this object creates lazily and owns until Dispose. UpdateShadersFromCurrentPass installs the
 * current pass's pixel shader as the engine's 2D pass-through pixel shader. UpdateConstantBuffers
 * binds the three buffers at slots read by reflection from that shader, and skips any buffer
 * CommitChanges has not created yet.
 */
using ElvaRo.Licensing;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine11;
using Math = System.Math;
using SDXToolkit = SharpDX.Mathematics;
using SDXMath = SharpDX.Mathematics.Interop;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using Buffer = SharpDX.Direct3D11.Buffer;

namespace ElvaRo.Shaders11
{
    /// <summary>
    /// The constructor sets no vertex shader names, and UpdateShadersFromCurrentPass touches only
    /// the pixel shader.
    /// </summary>
    internal class ShaderEffectMultiColorLine : ShaderEffectBase
    {
        #region Structs
        /// <summary>
        /// The structure that is sent to the effect's constant buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct ConstantBuffer
        {
            /// <summary>
            /// Pack = 1 gives two floats, an int and a pad, 16 bytes in all. That is one constant
            /// register and a valid constant buffer size. The bytes are copied as they are, so the
            /// field order must match the HLSL buffer that reflection finds under the name Common.
            /// </summary>
            public float PaletteMinYCoordinate;
            public float PaletteMaxYCoordinate;

            public int MultiColorLinePaletteEntryCount;
            public int pad1; // Must be devidable by 4.
        }

        #endregion

        #region Buffers

        /// <summary>
        /// Holds the 16-byte ConstantBuffer. It is created once and refreshed with
        /// UpdateSubresource on every commit.
        /// </summary>
        [NonSerialized]
        internal Buffer m_bufferCommon;
        /// <summary>
        /// Holds the end Y values, one per 16-byte vector with only X used. It is replaced with a
        /// larger buffer when the palette grows.
        /// </summary>
        [NonSerialized]
        internal Buffer m_bufferPaletteEntryEndY;
        /// <summary>
        /// Holds the palette colors, one RawColor4 each, with the same growth rule as the end Y
        /// buffer.
        /// </summary>
        [NonSerialized]
        internal Buffer m_bufferPaletteColors;

        #endregion

        #region Construction and Disposal
        /// <summary>
        /// Constructs a new multicolor line (sequential coordinates)
        /// </summary>
        /// <param name="re">Owning RenderingEngine11.</param>
        /// <param name="effect">Effects.</param>
        /// <param name="tableAllocs">Allocations of tables that correspond to macro array content.</param>
        public ShaderEffectMultiColorLine(RenderingEngine11.RenderingEngine11 re, EffectFlags effect, int[] tableAllocs)
            : base (re, effect, tableAllocs)
        {
            // GetFlags singles out StepPalettedShaderYAxisNonReversed and
            // LinearPalettedShaderYAxisNonReversed by their exact names, so renaming either one
            // changes its compile flags.
            m_aPixelShaderNames = new string[]{
                    "LinearPalettedShaderYAxisNonReversed",
                    "LinearPalettedShaderYAxisReversed",
                    "LinearPalettedShaderYAxisNonReversedLog",
                    "LinearPalettedShaderYAxisReversedLog",
                    "StepPalettedShaderYAxisNonReversed",
                    "StepPalettedShaderYAxisReversed",
                    "LinearPalettedValueShader",
                    "LinearPalettedValueShaderUniform",
                };
        }
        /// <summary>
        /// Disposes members.
        /// </summary>
        /// <param name="disposing">Whether to call this from Dispose or from destructor.</param>
        protected override void Dispose(bool disposing)
        {
            // The base class is disposed first. The buffers are released only on the Dispose path,
            // and the fields are cleared on both paths so the null checks skip them afterwards.
            base.Dispose(disposing);
            if(disposing)
            {
                if(m_bufferCommon!=null)
                    m_bufferCommon.Dispose();
                if(m_bufferPaletteEntryEndY!=null)
                    m_bufferPaletteEntryEndY.Dispose();
                if(m_bufferPaletteColors != null)
                    m_bufferPaletteColors.Dispose();
            }
            m_bufferCommon = null;
            m_bufferPaletteEntryEndY = null;
            m_bufferPaletteColors = null;
        }

        #endregion

        #region Information

        /// <summary>
        /// Gets the shader file NAME.
        /// </summary>
        protected override string GetShaderFileName()
        {
            return ShaderFileName;
        }

        /// <summary>
        /// Gets the file that contains the source code.
        /// </summary>
        internal static string ShaderFileName
        {
            get { return@"MultiColorLineEffect"; }
        }
        
        /// <summary>
        /// Gets default values for macros (they affect the shader compiling)
        /// </summary>
        /// <returns>Array containing values for macros.</returns>
        public override int[] GetDefaultMacroValues()
        {
            return DefaultMacroValues;
        }

        /// <summary>
        /// Gets the default macro values (they affect the shader compiling.
        /// This can NOT be overridden!
        /// </summary>
        internal static int[] DefaultMacroValues
        {
            // A new array is built on each call, so a caller cannot change the default through it.
            // The value 21 is also the floor that CreateShaderMacros enforces.
            get { return new int[] {21};}
        }

        protected override SharpDX.Direct3D.ShaderMacro[] CreateShaderMacrosInt(int[] macroValues)
        {
            return CreateShaderMacros(macroValues);
        }
        internal static SharpDX.Direct3D.ShaderMacro[] CreateShaderMacros(int[] macroValues)
        {
            // Only the first value is read, so an empty array throws IndexOutOfRangeException.
            // Values below 21 become 21: {8} yields PALETTE_ENTRY_COUNT "21", and {32} yields
            // "32".
            int iContourEntryCount = macroValues[0];
            if( iContourEntryCount < 21)
                iContourEntryCount = 21;
            return new SharpDX.Direct3D.ShaderMacro[] {
				new SharpDX.Direct3D.ShaderMacro("PALETTE_ENTRY_COUNT", iContourEntryCount.ToString())
			};
        }
        
        /// <summary>
        /// Gets macro constraint, the values must be equal to and bigger etc.
        /// </summary>
        protected override ShaderEffectBase.MacroValueConstraint GetMacroValueConstraint(int macroIndex)
        {
            // Every macro index gets the same constraint, whatever the argument.
            return ShaderEffectBase.MacroValueConstraint.LessOrEqual;
        }
        #endregion
        
        #region Shader functionality
        /// <summary>
        /// Commits all changes into the variables in the Effect mode.
        /// </summary>
        internal override void CommitChanges()
        {
            // Constant buffer.
            ConstantBuffer cbData = new ConstantBuffer();
            // The values are read by effect variable name into a zeroed struct, so pad1 is always
            // sent as zero.
            GetVariableValue("PaletteMinYCoordinate", ref cbData.PaletteMinYCoordinate);
            GetVariableValue("PaletteMaxYCoordinate", ref cbData.PaletteMaxYCoordinate);
            GetVariableValue("MultiColorLinePaletteEntryCount", ref cbData.MultiColorLinePaletteEntryCount);

            int cbDataSize = Marshal.SizeOf(typeof(ConstantBuffer));

            // The size is fixed, so the buffer is created once with default usage and no CPU
            // access and is overwritten through UpdateSubresource afterwards.
            if (m_bufferCommon == null)
            {
                m_bufferCommon = new Buffer(m_re.m_device, cbDataSize,
                    ResourceUsage.Default, BindFlags.ConstantBuffer, CpuAccessFlags.None,
                    ResourceOptionFlags.None, cbDataSize);
            }
            m_re.m_context.UpdateSubresource(ref cbData, m_bufferCommon);

            // Each end Y value is widened to a RawVector4 with only X set, because elements of a
            // constant-buffer array are aligned to 16 bytes. For example, 4 values give 64 bytes,
            // laid out as (y0,0,0,0) through (y3,0,0,0).
            var endy = this.GetArrayVariable<float>("PaletteEntryEndYCoordinate");
            
            int contourEntryCount = endy.Length;
            var contourEntriesEnd = new SDXMath.RawVector4[contourEntryCount];
            for (int i = 0; i < contourEntryCount; i++)
            {
                contourEntriesEnd[i].X = endy[i];
            }

            cbDataSize = 16 * contourEntriesEnd.Length;
            // An empty array skips the upload, leaving any earlier buffer and its contents in
            // place and still bound.
            if(0<cbDataSize)
            {
                // The buffer only grows. One at least as large is reused, and a smaller one is
                // disposed and replaced by one sized to the new data; a fifth entry, for example,
                // grows it from 64 to 80 bytes.
                if (m_bufferPaletteEntryEndY == null || (m_bufferPaletteEntryEndY.Description.SizeInBytes < cbDataSize))
                {
                    if (m_bufferPaletteEntryEndY != null)
                        m_bufferPaletteEntryEndY.Dispose();
                    m_bufferPaletteEntryEndY = new Buffer(m_re.m_device, cbDataSize,
                        ResourceUsage.Dynamic, BindFlags.ConstantBuffer, CpuAccessFlags.Write,
                        ResourceOptionFlags.None, cbDataSize);
                }
                m_re.UpdateCpuWritableBuffer(m_bufferPaletteEntryEndY, contourEntriesEnd);

            }

            var col = this.GetArrayVariable<SDXMath.RawColor4>("PaletteEntryColor");

            // Colors are already 16 bytes each, so they are uploaded without repacking, with the
            // same skip-on-empty and grow-only rules as the end values.
            cbDataSize = 16*col.Length;

            if (0 < cbDataSize)
            {
                if (m_bufferPaletteColors == null || (m_bufferPaletteColors.Description.SizeInBytes < cbDataSize))
                {
                    if (m_bufferPaletteColors != null)
                        m_bufferPaletteColors.Dispose();
                    m_bufferPaletteColors = new Buffer(m_re.m_device, cbDataSize,
                        ResourceUsage.Dynamic, BindFlags.ConstantBuffer, CpuAccessFlags.Write,
                        ResourceOptionFlags.None, cbDataSize);
                }
                m_re.UpdateCpuWritableBuffer(m_bufferPaletteColors, col);

            }
        }
        /// <summary>
        /// Updates shaders from current pass.
        /// </summary>
        internal override void UpdateShadersFromCurrentPass()
        {
            Dictionary<string, PixelShader> dictShaderPixels;
            // Nothing is loaded here, so the table for the current pass must already exist and
            // hold m_strLastPixelShader as a key; a missing key throws KeyNotFoundException.
            if (m_dictPassContainerPS.TryGetValue(m_iCurrentPass, out dictShaderPixels))
            {
                if (dictShaderPixels != null)
                {
                    if (0 < dictShaderPixels.Count)
                    {
                        PixelShader shaderPixel = dictShaderPixels[m_strLastPixelShader];
                        // Only the pass-through 2D slot is set; the engine's texture pixel shader
                        // slot is left as it was.
                        m_re.m_pixelShaderPassThrough2D = shaderPixel;
                    }
                }
            }
        }

        /// <summary>
        /// Updates Constant buffers to Device, only those that have changed.
        /// </summary>
        internal override void UpdateConstantBuffers()
        {
            // Pixel and Vertex shaders are taken from multipass
            Dictionary<string, PixelShader> dictPixelShaders;
            // Binding is skipped unless the current pass has a non-empty pixel shader table.
            // m_strLastPixelShader must be a key of both that table and m_dictSR.
            if (m_dictPassContainerPS.TryGetValue(m_iCurrentPass, out dictPixelShaders))
            {
                if (dictPixelShaders != null)
                {
                    if (0 < dictPixelShaders.Count)
                    {
                        PixelShader shader = dictPixelShaders[m_strLastPixelShader];
                        ShaderReflection sr = m_dictSR[m_strLastPixelShader];
                        // A null table entry counts as a missing shader and raises an exception
                        // instead of binding.
                        if (shader != null)
                        {
                            if (m_bufferCommon != null)
                            {
                                // 12 is only a fallback for when no reflection data exists.
                                // Otherwise the bind point comes from the compiled shader's buffer
                                // named Common. If that lookup throws, the slot becomes -1 and the
                                // buffer is left unbound.
                                int slotCommon = 12;
                                if(sr!=null)
                                {
                                    try
                                    {
                                        slotCommon = sr.GetResourceBindingDescription("Common").BindPoint;
                                    }
                                    catch
                                    {
                                        slotCommon = -1;
                                    }
                                }
                                if(0<=slotCommon)
                                    m_re.m_context.PixelShader.SetConstantBuffer(slotCommon, m_bufferCommon);
                            }
                            if (m_bufferPaletteEntryEndY != null)
                            {
                                // The same lookup-then-fallback pattern applies here, with 5 as
                                // the fallback and ContourPaletteEntryEndYValue as the HLSL name.
                                int slotContourPaletteEntryEndYValue = 5;
                                if(sr!=null)
                                {
                                    try
                                    {
                                        slotContourPaletteEntryEndYValue = sr.GetResourceBindingDescription("ContourPaletteEntryEndYValue").BindPoint;
                                    }
                                    catch
                                    {
                                        slotContourPaletteEntryEndYValue = -1;
                                    }
                                }
                                if(0<=slotContourPaletteEntryEndYValue)
                                    m_re.m_context.PixelShader.SetConstantBuffer(slotContourPaletteEntryEndYValue, m_bufferPaletteEntryEndY);
                            }
                            if (m_bufferPaletteColors != null)
                            {
                                // The colors use fallback slot 6 and the HLSL name
                                // ContourPaletteEntryColor, under the same rules as the other
                                // buffers.
                                int slotContourPaletteEntryColor = 6;
                                if(sr!=null)
                                {
                                    try
                                    {
                                        slotContourPaletteEntryColor = sr.GetResourceBindingDescription("ContourPaletteEntryColor").BindPoint;
                                    }
                                    catch
                                    {
                                        slotContourPaletteEntryColor = -1;
                                    }
                                }
                                if(0<=slotContourPaletteEntryColor)
                                    m_re.m_context.PixelShader.SetConstantBuffer(slotContourPaletteEntryColor, m_bufferPaletteColors);
                            }
                        }
                        else
                            throw new Exception("No shader");
                    }
                }
            }
        }

        internal override ShaderFlags GetFlags(string strEntryPoint)
        {
            // Names are compared exactly. These two entry points skip optimization, and every
            // other one is compiled at optimization level 3.
            if (strEntryPoint == "StepPalettedShaderYAxisNonReversed" || strEntryPoint == "LinearPalettedShaderYAxisNonReversed")
                return ShaderFlags.SkipOptimization;
            return ShaderFlags.OptimizationLevel3;
        }
            #endregion
    }
}
