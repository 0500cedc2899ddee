/*
 * Runs a one-pass pixel-shader effect from the Blur shader file. The constructor picks one entry
 * point, so every pass maps to shader index 0. CommitChanges reads three named float variables
 * into a 16-byte struct and copies it into a constant buffer that is created on first use.
 * UpdateConstantBuffers then binds that buffer at the slot that reflection reports for the
 * compiled shader. UpdateShadersFromCurrentPass loads pass 0 on first use and puts the same pixel
 * shader into both of the engine's 2D pixel-shader slots. The buffer belongs to the device, so it
 * is left out of serialization.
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
    internal class ShaderEffectBlur : ShaderEffectBase
    {
        /// <summary>
        /// Created by the first CommitChanges and reused after that; its fixed 16-byte size matches
        /// ConstantBuffer.
        /// </summary>
        [NonSerialized]
        internal D3D11.Buffer m_bufferCommon = null;

        public ShaderEffectBlur(RenderingEngine11.RenderingEngine11 re, ElvaRo.RenderingDefinitions.EffectFlags effect, int[] tableAllocs, bool edgeDetect) : base(re, effect, tableAllocs)
        {
            // Only one name is ever stored, so the choice made here stays fixed for the life of
            // the object.
            if (edgeDetect)
                m_aPixelShaderNames = new string[] { "PSEdgeDetect" };
            else
                m_aPixelShaderNames = new string[] { "PSMultiplyAlpha" };
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Only an explicit dispose releases the GPU buffer, but the field is cleared in both
            // cases, so a later CommitChanges would allocate a new one.
            if (disposing) {
                if(m_bufferCommon != null) {
                    m_bufferCommon.Dispose();
                }
            }
            m_bufferCommon = null;
        }

        #region defs

        protected override string GetShaderFileName()
        {
            return ShaderFileName;
        }

        internal static string ShaderFileName {
            get {
                return "Blur";
            }
        }

        /// <summary>
        /// With a single entry point every pass number maps to shader index 0.
        /// </summary>
        internal override int GetShaderIndex(int shader)
        {
            return 0;
        }

        public override int[] GetDefaultMacroValues()
        {
            return DefaultMacroValues;
        }

        internal static int[] DefaultMacroValues {
            get {
                return new int[] {};
            }
        }

        protected override MacroValueConstraint GetMacroValueConstraint(int macroIndex)
        {
            return MacroValueConstraint.Equal;
        }

        protected override SharpDX.Direct3D.ShaderMacro[] CreateShaderMacrosInt(int[] macroValues)
        {
            return CreateShaderMacros(macroValues);
        }

        /// <summary>
        /// Ignores macroValues and returns an empty array, which matches the empty
        /// DefaultMacroValues.
        /// </summary>
        internal static SharpDX.Direct3D.ShaderMacro[] CreateShaderMacros(int[] macroValues)
        {
            SharpDX.Direct3D.ShaderMacro[] macros = {
            };
            return macros;
        }

        /// <summary>
        /// Four 4-byte floats with Pack = 1 make exactly 16 bytes, one shader register; pad1 only
        /// fills the register and is never assigned.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        struct ConstantBuffer
        {
            public float AlphaFactor;
            public float PixelSizeX;
            public float PixelSizeY;
            public float pad1;
        };

        #endregion

        internal override void CommitChanges()
        {
            #region update buffers
            // Starts from zeros, so any field that GetVariableValue does not fill reaches the
            // shader as 0.
            ConstantBuffer cb = default(ConstantBuffer);

            GetVariableValue("AlphaFactor", ref cb.AlphaFactor);
            GetVariableValue("PixelSizeX", ref cb.PixelSizeX);
            GetVariableValue("PixelSizeY", ref cb.PixelSizeY);


            // Hard-coded to the struct's 16 bytes, so adding fields means changing both this value
            // and the struct; the assert only checks that the size is a multiple of 16.
            int bufferSize = 16;
            System.Diagnostics.Debug.Assert(bufferSize % 16 == 0, "Invalid ConstantBuffer size, add items/check.");

            // Default usage with no CPU access, so the data is written through UpdateSubresource,
            // which copies the whole struct on each call.
            if (m_bufferCommon == null) m_bufferCommon = new D3D11.Buffer(m_re.m_device, bufferSize, D3D11.ResourceUsage.Default, D3D11.BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, bufferSize);
            m_re.m_context.UpdateSubresource(ref cb, m_bufferCommon);
        #endregion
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

                    if (m_bufferCommon != null) {
                        // 12 is used only when no reflection data exists; with reflection, the
                        // slot comes from the shader's ConstantBufferPerShader declaration.
                        int bindIndex = 12;
                        if (sr != null) {
                            try {
                                bindIndex = sr.GetResourceBindingDescription("ConstantBufferPerShader").BindPoint;
                            } catch {
                                // If the reflection lookup throws, -1 makes the check below skip
                                // binding altogether.
                                bindIndex = -1;
                            }
                        }
                        if (0 <= bindIndex) m_re.m_context.PixelShader.SetConstantBuffer(bindIndex, m_bufferCommon);
                    }
                }

            }
        }

        internal override void UpdateShadersFromCurrentPass()
        {
            // Loads pass 0 only when no pass has been loaded at all; other passes are never loaded
            // here.
            if (m_dictPassContainerPS.Keys.Count < 1)
                LoadPixelShader(0);
            // Do not bother with access violation security. The m_dictPassContainerPS should be loaded
            // already at this point.
            Dictionary<string, D3D11.PixelShader> tempPS;
            if (m_dictPassContainerPS.TryGetValue(m_iCurrentPass, out tempPS) && tempPS != null && 0 < tempPS.Count) {
                // The indexer throws if m_strLastPixelShader is not a key in this pass's
                // dictionary.
                D3D11.PixelShader ps = tempPS[m_strLastPixelShader];

                // The textured and pass-through 2D slots both get the same shader, so both draw
                // paths render with this effect.
                m_re.m_pixelShaderTexture2D = ps;
                m_re.m_pixelShaderPassThrough2D = ps;
            }
        }
    };

}
