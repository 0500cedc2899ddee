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
    /// A one pass blur or edge detection effect.
    /// This class is not thread safe. It should be compiled
    /// after the constructor is finished.
    /// </summary>
    internal class ShaderEffectBlur: ShaderEffectBase
    {
        /// <summary>
        /// The structure that is sent to the effect's constant buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct ConstantBuffer
        {
            /// <summary>
            /// Four 4-byte floats give 16 bytes with Pack = 1, and Direct3D 11 constant buffers
            /// must be a multiple of 16 bytes, so the field order must match the shader's cbuffer
            /// layout.
            /// </summary>
            public float AlphaFactor;
            public float PixelSizeX;
            public float PixelSizeY;
            /// <summary>
            /// Padding only; it keeps the struct at 16 bytes and is never written, so it stays
            /// zero.
            /// </summary>
            public float pad1; // Must be devidable by 4.
        }

        #region Buffers used by this class.

        [NonSerialized]
        internal Buffer m_bufferCommon;

        #endregion

        #region Constructor and Disposal

        /// <summary>
        /// Constructs a new one pass blur or edge detection effect.
        /// </summary>
        /// <param name="re">Owning RenderingEngine11.</param>
        /// <param name="effect">Effect</param>
        /// <param name="tableAllocs">Allocations of tables that correspond to macro array content.</param>
        /// <param name="edgeDetect">Whether to use edge detection instead of alpha multiplying.</param>
        public ShaderEffectBlur(RenderingEngine11.RenderingEngine11 re, EffectFlags effect, int[] tableAllocs, bool edgeDetect)
            : base(re, effect, tableAllocs)
        {
            // Only one pixel shader name is ever registered, so the effect always has exactly one
            // pass and the flag is fixed for the object's lifetime.
            if (edgeDetect)
            {
                m_aPixelShaderNames = new string[]{
                    "PSEdgeDetect"
                };
            }
            else
            {
                m_aPixelShaderNames = new string[]{
                    "PSMultiplyAlpha"
                };
            }
        }

        /// <summary>
        /// Disposes members.
        /// </summary>
        /// <param name="disposing">Whether to call this from Dispose or from destructor.</param>
        protected override void Dispose(bool disposing)
        {
            // The base class is disposed first; the buffer is then released only on an explicit
            // Dispose, because a finalizer must not touch other managed objects.
            base.Dispose(disposing);
            if(disposing)
            {
                if(m_bufferCommon!=null)
                    m_bufferCommon.Dispose();
            }
            // Cleared in both paths so a later CommitChanges creates a new buffer instead of using
            // a disposed one.
            m_bufferCommon = null;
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
            get { return "Blur"; }
        }

        /// <summary>
        /// Gets the index of a shader (pass)
        /// </summary>
        internal override int GetShaderIndex(int shader)
        {
            // Passes map one to one onto shader names here, since there is only one.
            return shader;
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
        /// This can NOT be overridden and is empty!
        /// </summary>
        internal static int[] DefaultMacroValues
        {
            // A new empty array is returned on each call, so callers can't change a shared
            // instance; no macros are used for this shader.
            get { return new int[] {};}
        }
        /// <summary>
        /// Gets macro constraint, the values must be equal to ...
        /// </summary>
        protected override ShaderEffectBase.MacroValueConstraint GetMacroValueConstraint(int macroIndex)
        {
            // With no macros this constraint is never applied, but the base class still asks for
            // one.
            return ShaderEffectBase.MacroValueConstraint.Equal;
        }

        protected override ShaderMacro[] CreateShaderMacrosInt(int[] macroValues)
        {
            return CreateShaderMacros(macroValues);
        }
        internal static ShaderMacro[] CreateShaderMacros(int[] macroValues)
        {
            return new ShaderMacro[] { };
        }
        #endregion

        #region Shader functionality
        /// <summary>
        /// Commits all changes into the variables in the Effect mode.
        /// </summary>
        internal override void CommitChanges()
        {
            ConstantBuffer cbShader;
            cbShader = new ConstantBuffer();
            // Variables not set by the caller keep the zero from the fresh struct, assuming
            // GetVariableValue leaves the ref untouched when a name is missing.
            GetVariableValue("AlphaFactor", ref cbShader.AlphaFactor);
            GetVariableValue("PixelSizeX", ref cbShader.PixelSizeX);
            GetVariableValue("PixelSizeY", ref cbShader.PixelSizeY);
            
            // 16 bytes for this struct; that size is used both for the buffer's byte width and for
            // its structure stride.
            int cbDataSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(ConstantBuffer));
            
            // The buffer is created lazily on the first commit and then reused, since its size
            // never changes.
            if(m_bufferCommon==null)
            {
                m_bufferCommon = new Buffer(m_re.m_device, cbDataSize,
                    ResourceUsage.Default, BindFlags.ConstantBuffer, CpuAccessFlags.None,
                    ResourceOptionFlags.None, cbDataSize);
            }
            // A Default-usage buffer with no CPU access is filled through UpdateSubresource, not
            // Map.
            m_re.m_context.UpdateSubresource(ref cbShader, m_bufferCommon);
        }
        /// <summary>
        /// Updates Constant buffers to Device, only those that have changed.
        /// </summary>
        internal override void UpdateConstantBuffers()
        {
            // Pixel and Vertex shaders are taken from multipass
            Dictionary<string, PixelShader> dictPixelShaders;
            if (m_dictPassContainerPS.TryGetValue(m_iCurrentPass, out dictPixelShaders))
            {
                if (dictPixelShaders != null)
                {
                    if (0 < dictPixelShaders.Count)
                    {
                        // This throws KeyNotFoundException if m_strLastPixelShader is not a key of
                        // this pass's dictionary.
                        PixelShader shader = dictPixelShaders[m_strLastPixelShader];
                        ShaderReflection sr = m_dictSR[m_strLastPixelShader];
                        if (shader != null)
                        {
                            if (m_bufferCommon != null)
                            {
                                // Slot 12 is used only when no reflection data exists; with
                                // reflection the slot comes from the compiled shader.
                                int slotCommon = 12;
                                if(sr!=null)
                                {
                                    try
                                    {
                                        slotCommon = sr.GetResourceBindingDescription("ConstantBufferPerShader").BindPoint;
                                    }
                                    catch
                                    {
                                        // A missing "ConstantBufferPerShader" binding makes the
                                        // reflection call throw; -1 then skips binding so the
                                        // shader runs without it.
                                        slotCommon = -1;
                                    }
                                }
                                if(0<=slotCommon)
                                    m_re.m_context.PixelShader.SetConstantBuffer(slotCommon, m_bufferCommon);
                            }
                        }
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
            if (m_dictPassContainerPS.Keys.Count < 1)
                LoadPixelShader(0);
            Dictionary<string, PixelShader> dictPixelShaders;
            if (m_dictPassContainerPS.TryGetValue(m_iCurrentPass, out dictPixelShaders))
            {
                if (dictPixelShaders != null)
                {
                    if (0 < dictPixelShaders.Count)
                    {
                        // SET
                        PixelShader shader = dictPixelShaders[m_strLastPixelShader];
                        // The same shader is set as both the textured and pass-through 2D pixel
                        // shader, so either draw path uses the effect.
                        m_re.m_pixelShaderTexture2D = shader;
                        m_re.m_pixelShaderPassThrough2D = shader;
                    }
                }
            }
        }
        #endregion
    }
}
