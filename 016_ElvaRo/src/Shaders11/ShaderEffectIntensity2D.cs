/*
 * Feeds the 2D intensity shaders built from the IntensityEffect2D source. The constructor lists 24
 * pixel entry points and one vertex entry point, and CreateShaderMacros turns the single macro
 * value into a CONTOUR_ENTRY_COUNT define for compiling. CommitChanges reads named effect
 * variables into an 80-byte struct and two palette arrays, then uploads them into three GPU
 * buffers that this object creates lazily and owns until Dispose. UpdateShadersFromCurrentPass
 * loads shaders on demand and installs them in the engine's 2D shader fields, and
 * UpdateConstantBuffers binds the three buffers to pixel-shader slots 12, 5 and 6. A buffer that
 * CommitChanges has not created yet is null and is skipped when binding, so CommitChanges must run
 * before UpdateConstantBuffers for values to reach the GPU.
 */
using ElvaRo.Licensing;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine11;
using Math = System.Math;
using SDXMath = SharpDX.Mathematics.Interop;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using ShaderMacro = SharpDX.Direct3D.ShaderMacro;
using D3D = SharpDX.Direct3D;
using Buffer = SharpDX.Direct3D11.Buffer;

namespace ElvaRo.Shaders11
{
    /// <summary>
    /// The pixel shader depends on m_iCurrentPass: pass 0 uses the caller's choice among the
    /// contour and pixel-map variants, and passes 1 to 3 use fixed shade-to-color variants.
    /// </summary>
    internal class ShaderEffectIntensity2D : ShaderEffectBase
    {
        /// <summary>
        /// The structure that is sent to the effect's constant buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct ConstantBufferIntensity
        {
            /// <summary>
            /// Pack = 1 lays the fields end to end: the colors take 16 bytes each at offsets 0, 16
            /// and 32, the four floats take offsets 48 to 60, and the count is at 64. The three
            /// pads bring the total to 80 bytes, a multiple of 16, which Direct3D 11 requires for
            /// constant buffer sizes. The bytes are copied as they are, so the field order must
            /// match the HLSL buffer layout.
            /// </summary>
            public SDXMath.RawColor4 ContourLineColor;
            public SDXMath.RawColor4 SolidFillColor;
            public SDXMath.RawColor4 ShadeToColor;
            public float ContourZoneHeightPer2;
            public float ShadePosition;
            public float PixelMapMinValue;
            public float PixelMapMaxValue;
            public int ContourPaletteEntryCount;
            public int pad1; // Must be devidable by 4.
            public int pad2; // Must be devidable by 4.
            public int pad3; // Must be devidable by 4.
        }

        #region Buffers used by this class.

        /// <summary>
        /// Holds one ConstantBufferIntensity. It is created once in CommitChanges with default
        /// usage and is bound to pixel slot 12.
        /// </summary>
        [NonSerialized]
        internal Buffer m_bufferCommon;
        /// <summary>
        /// Holds one 16-byte vector per contour palette end value, with only X used. It is dynamic
        /// so it can be rewritten from the CPU and replaced when the palette grows, and it is bound
        /// to pixel slot 5.
        /// </summary>
        [NonSerialized]
        internal Buffer m_bufferPaletteEntryEnd;
        /// <summary>
        /// Holds one RawColor4 per palette entry. It follows the same growth rule as the end-value
        /// buffer and is bound to pixel slot 6.
        /// </summary>
        [NonSerialized]
        internal Buffer m_bufferPaletteEntryColor;

        #endregion

        #region Construction and Disposal

        /// <summary>
        /// Constructs a new 2d intensity effect.
        /// </summary>
        /// <param name="re">Owning RenderingEngine11.</param>
        /// <param name="effect">Effects.</param>
        /// <param name="tableAllocs">Allocations of tables that correspond to macro array content.</param>
        public ShaderEffectIntensity2D(RenderingEngine11.RenderingEngine11 re, EffectFlags effect, int[] tableAllocs)
            : base(re, effect, tableAllocs)
        {
            // Positions in this list matter. GetShaderIndex returns 21, 22 and 23 for passes 1 to
            // 3, and those are the positions of PSShadeToColor, PSPixelMapShadeToColorSmooth and
            // PSPixelMapShadeToColor when counting from 0, so this list and that switch must stay
            // in step.
            m_aPixelShaderNames = new string[]{
                "PSIntensity", // Color Per Vertex.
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
                    "PSShadeToColor", // High Perf. shade to color.
                    "PSPixelMapShadeToColorSmooth", // PixelMap High Perf. shade to color.
                    "PSPixelMapShadeToColor" // PixelMap High Perf. shade to color.
            };
            // There is a single vertex entry point, and UpdateShadersFromCurrentPass only ever
            // requests vertex shader 0.
            m_aVertexShaderNames = new string[]{
                "VSIntensityVc" // Color Per Vertex.
            };
        }

        /// <summary>
        /// Disposes members.
        /// </summary>
        /// <param name="disposing">Whether to call this from Dispose or from destructor.</param>
        protected override void Dispose(bool disposing)
        {
            // The base class is disposed first. The buffers are released only on the Dispose path,
            // because the finalizer path must not touch other managed objects.
            base.Dispose(disposing);
            if(disposing)
            {
                if(m_bufferCommon!=null)
                    m_bufferCommon.Dispose();
                if(m_bufferPaletteEntryEnd!=null)
                    m_bufferPaletteEntryEnd.Dispose();
                if(m_bufferPaletteEntryColor!=null)
                    m_bufferPaletteEntryColor.Dispose();
            }
            // The fields are cleared on both paths so that the null checks elsewhere skip released
            // buffers; a later CommitChanges would create new ones.
            m_bufferCommon = null;
            m_bufferPaletteEntryEnd = null;
            m_bufferPaletteEntryColor = null;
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
            get { return "IntensityEffect2D"; }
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
            // A new array is built on each call, so a caller that edits the result cannot change
            // the default. The value 6 is also the floor that CreateShaderMacros enforces.
            get { return new int[] {6};}
        }


        protected override ShaderMacro[] CreateShaderMacrosInt(int[] macroValues)
        {
            return CreateShaderMacros(macroValues);
        }
        internal static ShaderMacro[] CreateShaderMacros(int[] macroValues)
        {
            // Only the first value is read, so an empty array throws IndexOutOfRangeException.
            // Values below 6 are raised to 6: {3} gives CONTOUR_ENTRY_COUNT "6", and {10} gives
            // "10".
            int iContourEntryCount = macroValues[0];
            if( iContourEntryCount < 6)
                iContourEntryCount = 6;
            return new ShaderMacro[] {
				new ShaderMacro("CONTOUR_ENTRY_COUNT", iContourEntryCount.ToString())
			};
        }
        
        /// <summary>
        /// Gets macro constraint, the values must be equal to and bigger etc.
        /// </summary>
        protected override ShaderEffectBase.MacroValueConstraint GetMacroValueConstraint(int macroIndex)
        {
            // Every macro index gets the same constraint, and the argument is ignored.
            return ShaderEffectBase.MacroValueConstraint.LessOrEqual;
        }
        #endregion

        #region Shader functionality
        /// <summary>
        /// Gets the index of a shader (pass)
        /// </summary>
        internal override int GetShaderIndex(int shader)
        {
            // Pass 0 returns the caller's index unchanged, and passes 1 to 3 ignore it and pick
            // fixed shade-to-color shaders. Any other pass gives -1.
            switch(m_iCurrentPass)
            {
                case 0:
                    return shader;
                case 1:
                    return 21; // Shade to color
                case 2:
                    return 22; // Shade to color
                case 3:
                    return 23; // Shade to color
            }
            return -1;
        }

        /// <summary>
        /// Commits all changes into the variables in the Effect mode.
        /// </summary>
        internal override void CommitChanges()
        {
            ConstantBufferIntensity cbShader;
            cbShader = new ConstantBufferIntensity();
            // The struct starts zeroed, so the three pad fields are always sent as zero.
            GetVariableValue("ContourLineColor", ref cbShader.ContourLineColor);
            GetVariableValue("SolidFillColor", ref cbShader.SolidFillColor);
            GetVariableValue("ShadeToColor", ref cbShader.ShadeToColor);
            GetVariableValue("ContourZoneHeightPer2", ref cbShader.ContourZoneHeightPer2);
            GetVariableValue("ShadePosition", ref cbShader.ShadePosition);
            GetVariableValue("PixelMapMinValue", ref cbShader.PixelMapMinValue);
            GetVariableValue("PixelMapMaxValue", ref cbShader.PixelMapMaxValue);
            GetVariableValue("ContourPaletteEntryCount", ref cbShader.ContourPaletteEntryCount);

            // Marshal.SizeOf gives the packed size of 80 bytes, which is used both as the buffer
            // size and as the structure stride.
            int cbDataSize = Marshal.SizeOf(typeof(ConstantBufferIntensity));

            if (0 < cbDataSize)
            {
                if (m_bufferCommon == null)
                {
                    // The size never changes, so a default-usage buffer with no CPU access is made
                    // once and refreshed with UpdateSubresource on each commit.
                    m_bufferCommon = new Buffer(m_re.m_device, cbDataSize,
                                                ResourceUsage.Default, BindFlags.ConstantBuffer, CpuAccessFlags.None,
                                                ResourceOptionFlags.None, cbDataSize);
                }
                m_re.m_context.UpdateSubresource(ref cbShader, m_bufferCommon);
            }


            var contourEntriesEnd = this.GetArrayVariable<float>("ContourPaletteEntryEndValue");
            int contourEntryCount = contourEntriesEnd.Length;

            // Each float end value takes a whole 16-byte vector with only X set, because every
            // element of an HLSL constant-buffer array starts on a 16-byte register. For example,
            // 6 entries give 96 bytes, laid out as six vectors of the form (v,0,0,0).
            cbDataSize = 16 * contourEntryCount;
            var end = new SDXMath.RawVector4[cbDataSize/16];
            for (int i=0; i < contourEntryCount;i++ )
            {
                end[i].X = contourEntriesEnd[i];
            }

            // With no entries the upload is skipped, and any earlier buffer keeps its old contents
            // and stays bound.
            if (0 < cbDataSize)
            {
                // The buffer is replaced only when it is too small and is never shrunk. Going from
                // 6 to 8 entries grows it from 96 to 128 bytes, and going back to 6 keeps the
                // 128-byte buffer. The old buffer is disposed before the field is overwritten.
                if (m_bufferPaletteEntryEnd == null || (m_bufferPaletteEntryEnd.Description.SizeInBytes < cbDataSize))
                {
                    if (m_bufferPaletteEntryEnd != null)
                        m_bufferPaletteEntryEnd.Dispose();
                    m_bufferPaletteEntryEnd = new Buffer(m_re.m_device, cbDataSize,
                                                         ResourceUsage.Dynamic, BindFlags.ConstantBuffer,
                                                         CpuAccessFlags.Write,
                                                         ResourceOptionFlags.None, cbDataSize);
                }
                m_re.UpdateCpuWritableBuffer(m_bufferPaletteEntryEnd, end);
            }


            // RawColor4 is already 16 bytes, so the colors are uploaded without repacking; 6
            // colors need 96 bytes.
            var contourEntriesColor = this.GetArrayVariable<SDXMath.RawColor4>("ContourPaletteEntryColor");

            cbDataSize = 16 * contourEntriesColor.Length;

            if (0 < cbDataSize)
            {
                if (m_bufferPaletteEntryColor == null || (m_bufferPaletteEntryColor.Description.SizeInBytes < cbDataSize))
                {
                    if (m_bufferPaletteEntryColor != null)
                        m_bufferPaletteEntryColor.Dispose();
                    m_bufferPaletteEntryColor = new Buffer(m_re.m_device, cbDataSize,
                                                           ResourceUsage.Dynamic, BindFlags.ConstantBuffer,
                                                           CpuAccessFlags.Write,
                                                           ResourceOptionFlags.None, cbDataSize);
                }
                m_re.UpdateCpuWritableBuffer(m_bufferPaletteEntryColor, contourEntriesColor);
            }
        }
        /// <summary>
        /// Updates Constant buffers to Device, only those that have changed.
        /// </summary>
        internal override void UpdateConstantBuffers()
        {
            // Pixel and Vertex shaders are taken from multipass
            Dictionary<string, PixelShader> dictPixelShaders;
            // Nothing is bound unless the current pass has a non-empty pixel shader table.
            // m_strLastPixelShader must be a key in both that table and m_dictSR, or the indexers
            // throw KeyNotFoundException.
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
                                // The slots here are fixed at 12, 5 and 6 regardless of the
                                // reflection data, so they must match the registers declared in
                                // the HLSL source.
                                int slotCommon = 12;
                                m_re.m_context.PixelShader.SetConstantBuffer(slotCommon, m_bufferCommon);
                            }
                            if (m_bufferPaletteEntryEnd != null)
                            {
                                int slotContourPaletteEntryEndValue = 5;
                                m_re.m_context.PixelShader.SetConstantBuffer(slotContourPaletteEntryEndValue, m_bufferPaletteEntryEnd);
                            }
                            if (m_bufferPaletteEntryColor != null)
                            {
                                int slotContourPaletteEntryColor = 6;
                                m_re.m_context.PixelShader.SetConstantBuffer(slotContourPaletteEntryColor, m_bufferPaletteEntryColor);
                            }
                        }
                        else
                            throw new Exception("No shader");
                    }
                }
            }
        }

        /// <summary>
        /// Updates shaders from current pass.
        /// </summary>
        internal override void UpdateShadersFromCurrentPass()
        {
            // Multipass: Initiate shaders for this pass etc.
            // Compile new shaders if necessary.
            Dictionary<string, VertexShader> dictVertexShaders;
            // The vertex shader table under index 0 is loaded once, on first use.
            if (!m_dictPassContainerVS.ContainsKey(0))
                LoadVertexShader(0);
            if (m_dictPassContainerVS.TryGetValue(m_iCurrentPass, out dictVertexShaders))
            {
                if (dictVertexShaders != null)
                {
                    if (0 < dictVertexShaders.Count)
                    {
                        // SET
                        VertexShader shader = dictVertexShaders[m_strLastVertexShader];
                        // The same vertex shader is installed in both the texture slot and the
                        // pass-through 2D slot of the engine.
                        m_re.m_vertexShaderTexture2D = shader;
                        m_re.m_vertexShaderPassThrough2D = shader;
                    }
                }
            }

            // GetShaderIndex is given the current pass, so the loaded pixel shader index follows
            // the pass: pass 0 gives 0, and passes 1 to 3 give 21 to 23.
            int iTexInd = GetShaderIndex(m_iCurrentPass);
            if (!m_dictPassContainerPS.ContainsKey(iTexInd))
                LoadPixelShader(iTexInd);
            Dictionary<string, PixelShader> dictPixelShaders;
            if (m_dictPassContainerPS.TryGetValue(m_iCurrentPass, out dictPixelShaders))
            {
                if (dictPixelShaders != null)
                {
                    if (0 < dictPixelShaders.Count)
                    {
                        // SET
                        PixelShader shader = dictPixelShaders[m_strLastPixelShader];
                        m_re.m_pixelShaderTexture2D = shader;
                        m_re.m_pixelShaderPassThrough2D = shader;
                    }
                }
            }
        }

        internal override ShaderFlags GetFlags(string strEntryPoint)
        {
            // Every entry point is compiled without optimization.
            return ShaderFlags.SkipOptimization;
        }
        #endregion
    }
}
