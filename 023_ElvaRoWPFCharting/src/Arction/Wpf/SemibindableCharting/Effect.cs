/*
 * Manages a Direct3D 11 shader effect built from one HLSL file: an integer configuration is turned
 * into preprocessor macros by a subclass, and pixel and vertex shaders are compiled on demand from
 * named entry points. Compiled shaders are cached per shader state and entry name, with one
 * ShaderReflection per entry name. A typed, name-keyed parameter list holds values that can be
 * read back singly or as arrays padded to 16-byte constant-buffer rows. SetParameters discards
 * every compiled shader unless the new configuration still fits the macros of the last compile.
 * BeginPass and EndPass snapshot and restore the device's shared pipeline shader slots, while
 * PushShaderState and PopShaderState switch the active shader state in matched pairs and call the
 * UpdateShaders hook.
 */
using ElvaRo.RenderingDefinitions;
using SharpDX;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using SharpDX.Mathematics.Interop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using EffectFlags = ElvaRo.RenderingDefinitions.EffectFlags;

namespace Arction.Wpf.SemibindableCharting
{
    /// <summary>
    /// Subclasses supply the file name, default configuration, macros and define types through the
    /// abstract members; m_rPixelShaderNames and m_rVertexShaderNames must be set before
    /// UpdatePixelShader(int) or UpdateVertexShader(int) is called.
    /// </summary>
    internal abstract class Effect : IEffect, IDisposable
    {
        /// <summary>
        /// Tells CheckConfigMatch how to compare a configuration value with the macro definition at
        /// the same index: INT_EXPLICIT needs the exact same number, INT_MAXLIMIT accepts any value
        /// no larger than the compiled one.
        /// </summary>
        protected enum DefineType
        {
            INT_EXPLICIT = 0,
            INT_MAXLIMIT = 1
        }

        /// <summary>
        /// Shader stage to compile for; GetTypeString maps it to a profile prefix.
        /// </summary>
        protected enum EffectOptions
        {
            Vertex = 0,
            Pixel = 1,
            Geom = 2
        }

        // Constructor parameter.
        internal string Name = String.Empty;
        /// <summary>
        /// Effect kind; its ToString text becomes Name, which IsValid tests for emptiness.
        /// </summary>
        internal EffectFlags Flags;

        // The effect properties.
        [NonSerialized]
        protected Dictionary<string, ShaderReflection> m_dicShaderReflections;

        /// <summary>
        /// Compiled pixel shaders, keyed first by m_nShaderState and then by entry point name, so
        /// the same entry is compiled once per shader state.
        /// </summary>
        [NonSerialized]
        internal Dictionary<int, Dictionary<string, PixelShader>> m_rgPixelShader2;

        /// <summary>
        /// Vertex shaders cached the same way as m_rgPixelShader2.
        /// </summary>
        [NonSerialized]
        internal Dictionary<int, Dictionary<string, VertexShader>> m_rgVertexShader2;

        /// <summary>
        /// Active shader state, choosing which inner cache UpdatePixelShader and UpdateVertexShader
        /// use; BeginPass and EndPass reset it to 0 and the push and pop methods swap it.
        /// </summary>
        internal int m_nShaderState;

        /// <summary>
        /// Integer values that CreateShaderMacros turns into the preprocessor macros for each
        /// compile.
        /// </summary>
        internal int[] m_rnShaderConfiguration;


        /// <summary>
        /// Macros used by the most recent compile; stays null until a shader is compiled, which
        /// makes CheckConfigMatch report a mismatch.
        /// </summary>
        [NonSerialized]
        internal ShaderMacro[] m_rMacros;

        internal int macros_hashCode;

        // The rendering device wrapper class to obtain states and resources.
        internal D11Device m_device;

        // Shader parameters
        internal List<object> m_rShaderParameters = new List<object>();

        // Pushed shader states
        internal Stack<int> m_rnShaderStateData = new Stack<int>();

        // Pushed pixel shader names
        internal Stack<string> m_rPushedPixelShaderNamesData = new Stack<string>();

        // Used to check if effect is valid
        public bool IsValid
        { get { return !String.IsNullOrEmpty(this.Name); } }

        /// <summary>
        /// Snapshot of a device pipeline shader slot taken by PushRenderState at BeginPass and
        /// written back by PopRenderState at EndPass; every _pipeline field below works the same
        /// way.
        /// </summary>
        [NonSerialized]
        internal VertexShader _pipelineVS_DX10_V3_F3 = null;
        [NonSerialized]
        internal VertexShader _pipelineVS_DX10_V3_F3_C4 = null;
        [NonSerialized]
        internal VertexShader _pipelineVS_DX10_V2_F3 = null;
        [NonSerialized]
        internal VertexShader _pipelineVS_DX10_V2_F3_C4 = null;
        [NonSerialized]
        internal VertexShader _pipelineVS_DX10_ARV3_F3 = null;
        [NonSerialized]
        internal VertexShader _pipelineVS_DX10_ARV3_F3_C4 = null;

        [NonSerialized]
        internal VertexShader _pipelineVS_DX10_RecPoint = null;

        [NonSerialized]
        internal VertexShader _pipelineVS_DX10_LinearDraw = null;
        
        [NonSerialized]
        internal VertexShader _pipelineVS_DX10_AutoRecLines = null;
        [NonSerialized]
        internal VertexShader _pipelineVS_DX10_AutoRecLinesPRecal = null;
        
        [NonSerialized]
        internal VertexShader _pipelineVS_DX10_AutoRecPoints = null;
        [NonSerialized]
        internal VertexShader _pipelineVS_DX10_AutoRecAARect = null;
        [NonSerialized]
        internal VertexShader _pipelineVS_DX10_AutoRecAARectFill = null;
        [NonSerialized]
        internal VertexShader _pipelineVS_DX10_AutoRecEnvelope = null;

        [NonSerialized]
        internal VertexShader _pipelineVS_DX10_AutoRecUniformScatter = null;
        [NonSerialized]
        internal VertexShader _pipelineVS_DX10_AutoRecMarkers = null;

        [NonSerialized]
        internal PixelShader _pipelinePS_DX10_PosCrimson = null;
        [NonSerialized]
        internal PixelShader _pipelinePS_DX10_C3_Scene = null;
        [NonSerialized]
        internal PixelShader _pipelinePS_DX10_C4_Scene = null;
        [NonSerialized]
        internal PixelShader _pipelinePS_DX10_C3_AREnv = null;
        [NonSerialized]
        internal PixelShader _pipelinePS_DX10_C3_AREnv2 = null;
        [NonSerialized]
        internal PixelShader _pipelinePS_DX10_C4_AREnv = null;
        [NonSerialized]
        internal PixelShader _pipelinePS_DX10_C4_AREnv2 = null;
        [NonSerialized]
        internal PixelShader _pipelinePS_DX10_RecPoint = null;
        [NonSerialized]
        internal PixelShader _pipelinePS_DX10_C4_AutoRecLines = null;

        /// <summary>
        /// Entry name of the pixel shader last selected by UpdatePixelShader; saved and restored
        /// with the shader state by the push and pop methods.
        /// </summary>
        internal string m_sPixelShaderName;
        /// <summary>
        /// Entry name last selected by UpdateVertexShader; the push and pop methods do not save it.
        /// </summary>
        internal string m_sVertexShaderName;

        /// <summary>
        /// Indexed by GetHashKeyIndex(hashKey) in UpdatePixelShader(int).
        /// </summary>
        internal string[] m_rPixelShaderNames; // if this is not null it indicates that this effects supports more than one pixel shader
        /// <summary>
        /// Indexed directly by hashKey in UpdateVertexShader(int).
        /// </summary>
        internal string[] m_rVertexShaderNames; // if this is not null it indicates that this effects supports more than one vertex shader

        /// <summary>
        /// Caches start empty, so nothing is compiled until a shader is first requested.
        /// </summary>
        public Effect(D11Device device, EffectFlags flags, int[] configuration)
        {
            this.m_device = device;
            this.Flags = flags;
            this.Name = flags.ToString();
            this.m_rnShaderConfiguration = configuration;

            // Capacity 10 is only an initial size; the dictionary grows as more entry names are
            // compiled.
            this.m_dicShaderReflections = new Dictionary<string, ShaderReflection>(10);
            this.m_rgPixelShader2 = new Dictionary<int, Dictionary<string, PixelShader>>();
            this.m_rgVertexShader2 = new Dictionary<int, Dictionary<string, VertexShader>>();

            this.m_rnShaderStateData = new Stack<int>();
        }
        /// <summary>
        /// Passes an empty array and then replaces it with GetDefaultConfiguration. That abstract
        /// call runs during construction, before any derived constructor body, so an override must
        /// not depend on fields a derived constructor sets.
        /// </summary>
        public Effect(D11Device device, EffectFlags flags)
            : this(device, flags, new int[]{})
        {
            // Configuration is shader specific. Default init.
            this.m_rnShaderConfiguration = this.GetDefaultConfiguration();
        }

        /// <summary>
        /// Releases every cached shader and reflection through Dispose(true).
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            this.Dispose(true);
        }

        /// <summary>
        /// Only the disposing path releases the shader caches; an override should call this base
        /// method to keep that behavior.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Dispose shaders
                this.DisposeShaders();
            }
        }

        /// <summary>
        /// Disposes and clears every cached pixel shader, vertex shader and reflection across all
        /// shader states. The outer dictionaries stay usable, so the next UpdatePixelShader or
        /// UpdateVertexShader call recompiles with the current configuration.
        /// </summary>
        private void DisposeShaders()
        {
            // Dispose pixel shaders
            foreach (Dictionary<string, PixelShader> shaders in this.m_rgPixelShader2.Values)
            {
                foreach (PixelShader shader in shaders.Values)
                {
                    shader.Dispose();
                }

                shaders.Clear();
            }

            this.m_rgPixelShader2.Clear();

            // Dispose vertex shaders
            foreach (Dictionary<string, VertexShader> shaders in this.m_rgVertexShader2.Values)
            {
                foreach (VertexShader shader in shaders.Values)
                {
                    shader.Dispose();
                }

                shaders.Clear();
            }

            this.m_rgVertexShader2.Clear();

            // Dispose shader reflections
            foreach (ShaderReflection shaderReflection in this.m_dicShaderReflections.Values)
            {
                shaderReflection.Dispose();
            }

            this.m_dicShaderReflections.Clear();
        }


        /// <summary>
        /// Adds or changes shader parameter value.
        /// </summary>
        /// <typeparam name="Type">Value type.</typeparam>
        /// <param name="paramName">Parameter name to be set.</param>
        /// <param name="paramValue">Value to be set.</param>
        /// <returns>True, if name already existed, otherwise False.</returns>
        public bool AddParameter<Type>(string paramName, Type paramValue)
        {
            bool fAlreadyExist = false;

            // Check if name already exists in stored parameters:

            foreach (object param in this.m_rShaderParameters)
            {
                // The search matches on both name and generic type, so a parameter stored as
                // EffectParameter<int> named "x" is not found when setting a float named "x"; a
                // second entry is added instead.
                if (param is EffectParameter<Type>)
                {
                    // if name already exists, change the value:

                    EffectParameter<Type> p = param as EffectParameter<Type>;

                    if (p._Name == paramName)
                    {
                        p.Value = paramValue;
                        fAlreadyExist = true;
                        break; // Just assume no equal names in collection!
                    }
                }
            }

            // New parameter; add to cache

            if (fAlreadyExist == false)
            {
                // New entries are appended, so lookups cost grows linearly with the number of
                // stored parameters.
                this.m_rShaderParameters.Add(new EffectParameter<Type>(paramName, paramValue));
            }

            return fAlreadyExist;
        }

        /// <summary>
        /// Re-adds an untyped parameter under its concrete type by testing each supported
        /// EffectParameter type in turn and calling the generic overload, so typed lookups find it
        /// later. Objects of any other type, and null, are ignored without error.
        /// </summary>
        internal void AddParameter(object oParameter)
        {
            if (oParameter is EffectParameter<float>)
            {
                EffectParameter<float> p = oParameter as EffectParameter<float>;
                this.AddParameter(p._Name, p.Value);
            }
            else if (oParameter is EffectParameter<int>)
            {
                EffectParameter<int> p = oParameter as EffectParameter<int>;
                this.AddParameter(p._Name, p.Value);
            }
            else if (oParameter is EffectParameter<SharpDX.Matrix>)
            {
                EffectParameter<SharpDX.Matrix> p = oParameter as EffectParameter<SharpDX.Matrix>;
                this.AddParameter(p._Name, p.Value);
            }
            else if (oParameter is EffectParameter<RawVector2>)
            {
                EffectParameter<RawVector2> p = oParameter as EffectParameter<RawVector2>;
                this.AddParameter(p._Name, p.Value);
            }
            else if (oParameter is EffectParameter<SharpDX.Vector3>)
            {
                EffectParameter<SharpDX.Vector3> p = oParameter as EffectParameter<SharpDX.Vector3>;
                this.AddParameter(p._Name, p.Value);
            }
            else if (oParameter is EffectParameter<SharpDX.Vector4>)
            {
                EffectParameter<SharpDX.Vector4> p = oParameter as EffectParameter<SharpDX.Vector4>;
                this.AddParameter(p._Name, p.Value);
            }
            else if (oParameter is EffectParameter<RawColor4>)
            {
                EffectParameter<RawColor4> p = oParameter as EffectParameter<RawColor4>;
                this.AddParameter(p._Name, p.Value);
            }
            else if (oParameter is EffectParameter<FloatArrayWrapper>)
            {
                EffectParameter<FloatArrayWrapper> p = oParameter as EffectParameter<FloatArrayWrapper>;
                this.AddParameter(p._Name, p.Value);
            }

        }

        /// <summary>
        /// Replaces the configuration and, when the new values do not fit the shaders compiled so
        /// far, disposes all cached shaders so they are rebuilt on next use. A null argument leaves
        /// everything unchanged.
        /// </summary>
        internal void SetParameters(params int[] rnShaderConfiguration)
        {
            if (rnShaderConfiguration == null)
                return;

            bool fNeedDispose = false;

            // With no previous configuration there is nothing to compare, so the caches are
            // cleared.
            if (this.m_rnShaderConfiguration == null)
            {
                fNeedDispose = true;
            }
            else if (!this.CheckConfigMatch(rnShaderConfiguration))
            {
                fNeedDispose = true;
            }

            // Assigned only after the check, because CheckConfigMatch builds its comparison macros
            // from the old configuration.
            this.m_rnShaderConfiguration = rnShaderConfiguration;

            if (fNeedDispose)
            {
                this.DisposeShaders();
            }
        }

        /// <summary>
        /// Decides whether shaders compiled with m_rMacros can be reused for rnConfiguration,
        /// comparing each value with the macro built from the current configuration at the same
        /// index, as GetDefineType directs. Example: for an INT_MAXLIMIT define whose definition is
        /// "8", a new value of 5 matches and 9 does not.
        /// </summary>
        private bool CheckConfigMatch(int[] rnConfiguration)
        {
            ShaderMacro[] macros = this.GetShaderMacros();

            // Nothing compiled yet, or a different number of defines, counts as a mismatch.
            if (this.m_rMacros == null || rnConfiguration.Length != this.m_rMacros.Length)
            {
                return false;
            }

            try
            {
                for (int defineIndex = 0; defineIndex < m_rMacros.Length; defineIndex++)
                {
                    switch (GetDefineType(defineIndex))
                    {
                        case DefineType.INT_EXPLICIT:
                            // The value's decimal text must equal the definition exactly, so 5
                            // matches "5" but never "05".
                            if (rnConfiguration[defineIndex].ToString() != macros[defineIndex].Definition)
                                return false;
                            break;
                        case DefineType.INT_MAXLIMIT:
                            // INT_MAXLIMIT compares numerically, so the definition must parse as
                            // an int; otherwise the FormatException below turns it into a
                            // mismatch.
                            if (rnConfiguration[defineIndex] > int.Parse(macros[defineIndex].Definition))
                                return false;
                            break;
                        default:
                            return false;
                    }
                }
            }
            catch (FormatException)
            {
                // E.g "int.Parse" might throw  FormatException if shader parameters are set to invalid values.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets a shader parameter value.
        /// </summary>
        /// <typeparam name="Type">Value type.</typeparam>
        /// <param name="paramName">Parameter name to be checked.</param>
        /// <param name="paramValue">Parameter value to be set if found.</param>
        /// <returns>True, if value was found, otherwise false.</returns>
        internal bool GetShaderParameter<Type> (string paramName, ref Type paramValue)
        {
            foreach (object param in this.m_rShaderParameters)
            {
                if (param is EffectParameter<Type>)
                {
                    EffectParameter<Type> p = param as EffectParameter<Type>;

                    if (p._Name == paramName)
                    {
                        paramValue = p.Value;
                        return true; // Just assume no equal names in collection!
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Gets shader parameter by parameter name. That is, shader parameters 
        /// that are same type are considered as an array (type EffectParameter&lt;Type>).
        /// </summary>
        /// <typeparam name="Type">Value type.</typeparam>
        /// <param name="paramName">Shader parameter name.</param>
        /// <returns>Array values that were in same order as in effect parameters</returns>
        internal Type[] GetShaderParameter<Type> (string paramName)
        {
            // collect all values to temporal array
            Type[] values = new Type[this.m_rShaderParameters.Count];

            // count actual array size also, because sometimes it may happen that 
            // not all shader parameters are not same typed.
            int actualArraySize = 0;

            // Collects entries named like "paramName[i]" into slot i, then pads the count up to
            // whole 16-byte rows and trims the array to that count. The result therefore assumes
            // the indices found run from 0 without gaps. Only entries of type
            // EffectParameter<Type> are considered.
            foreach (object param in this.m_rShaderParameters)
            {
                if (param is EffectParameter<Type>)
                {
                    EffectParameter<Type> p = param as EffectParameter<Type>;
                    string fullName = p._Name;
                    // The last '[' splits the plain name from the index, and the ']' search starts
                    // two characters later, so at least one index character is required.
                    int brOpen = fullName.LastIndexOf('[');

                    if (0 <= brOpen)
                    {
                        int brClose = fullName.IndexOf(']', brOpen + 2);

                        if (0 <= brClose)
                        {
                            string strPlainParamName = fullName.Substring(0, brOpen);

                            if (strPlainParamName == paramName)
                            {
                                // Since the plain name equals paramName, paramName.Length + 1 is
                                // the position after '['. Example: "weights[3]" gives brOpen 7 and
                                // brClose 9, so the slice starts at 8 with length 1 and yields
                                // "3".
                                string strParamArraySlice = fullName.
                                    Substring(paramName.Length + 1, brClose - brOpen - 1);
                                // A non-numeric index throws FormatException from int.Parse, which
                                // is not caught here.
                                int i = int.Parse(strParamArraySlice);
                                values[i] = p.Value;
                                actualArraySize++;
                            }
                        }
                    }
                }

            }

            // Package the array (must be 16 byte alligned in cbuffers)
            int tComponentSize = Marshal.SizeOf(typeof(Type));
            // Example with float (4 bytes): 3 values make 12 bytes, so (16 - 12) / 4 = 1 padding
            // value brings the array to 16 bytes; 5 values make 20 bytes and get (16 - 4) / 4 = 3
            // padding values for 32 bytes.
            int componentsSize = tComponentSize * actualArraySize;

            // Check if "padding needed" (last component doesn't fill 16 byte alignment)
            if (0 != componentsSize % 16)
            {
                // Padding component count
                int componentCount = (16 - componentsSize % 16) / tComponentSize;

                // First padding index
                int paddingStart = actualArraySize;

                // New array size after padding
                actualArraySize += componentCount;

                // Padding needed
                if (values.Length < actualArraySize)
                {
                    // Increase capacity
                    Array.Resize(ref values, actualArraySize);
                }

                // Associate padding with default values
                for (int paddingComponent = 0; paddingComponent < componentCount; paddingComponent++)
                {
                    // Padding values are default(Type). Because the count is rounded down, a type
                    // whose size does not divide 16 may get none: one 12-byte Vector3 gives (16 -
                    // 12) / 12 = 0.
                    values[paddingStart + paddingComponent] = default(Type);
                }
            }

            // Shader didn't use whole parameter array. This happens when shader is 
            // compiled using parameter arrays with already compiled sizes.

            if (values.Length != actualArraySize)
            {
                // Trims the spare slots, since the array was first sized by the total parameter
                // count rather than by the matches.
                Array.Resize(ref values, actualArraySize);
            }

            return values;
        }

        /// <summary>
        /// Returns how CheckConfigMatch compares the configuration value at defineIndex.
        /// </summary>
        protected abstract DefineType GetDefineType(int defineIndex);

        /// <summary>
        /// Configuration used by the two-argument constructor; it is called during construction.
        /// </summary>
        public abstract int[] GetDefaultConfiguration();

        /// <summary>
        /// Builds the preprocessor macros for a configuration; every compile uses the result for
        /// the current configuration.
        /// </summary>
        protected abstract ShaderMacro[] CreateShaderMacros(int[] rnConfiguration);

        /// <summary>
        /// Shader source file handed to the device compiler for every entry point.
        /// </summary>
        protected abstract string GetFilename();

        ShaderMacro[] IEffect.GetShaderMacros(int[] rnConfiguration)
        {
            return CreateShaderMacros(rnConfiguration);
        }

        string IEffect.GetFilename()
        {
            return GetFilename();
        }

        /// <summary>
        /// Macros for the current configuration; CheckConfigMatch calls it before SetParameters
        /// replaces that configuration.
        /// </summary>
        internal virtual ShaderMacro[] GetShaderMacros()
        {
            return CreateShaderMacros(this.m_rnShaderConfiguration);
        }

        /// <summary>
        /// CompileShader passes the entry point name here; the default disables optimization for
        /// every shader, and subclasses can return other flags.
        /// </summary>
        internal virtual ShaderFlags GetShaderFlags(string strProfile)
        {
            return ShaderFlags.SkipOptimization;
        }

        /// <summary>
        /// Compiles one entry point of GetFilename() for the given stage with profile "ps_4_1" or
        /// "vs_4_1" and the macros of the current configuration; returns null when there is no
        /// device.
        /// </summary>
        private ShaderBytecode CompileShader(string strEntryPoint, EffectOptions effectOption)
        {
            if (m_device == null)
            {
                return null;
            }

            ShaderMacro[] macros = this.GetShaderMacros();
            ShaderFlags compileFlags = this.GetShaderFlags(strEntryPoint);
            string strProfile = GetTypeString(effectOption);

            ShaderBytecode bc = m_device.CompileShader(GetFilename(), strEntryPoint, strProfile, compileFlags, false, macros, SharpDX.D3DCompiler.EffectFlags.None);

            // Recorded after the compile so that CheckConfigMatch compares new configurations with
            // what the cached shaders were built from.
            m_rMacros = macros;
            return bc;
        }

        // pre: m_device != null
        internal void UpdatePixelShader(Dictionary<string, PixelShader> rPixelShaders, string strKey, out ShaderBytecode bytecode)
        {
            // The caller owns the returned bytecode and disposes it; UpdatePixelShader(int) first
            // builds a reflection from it. With no device the bytecode is null, which is why
            // m_device must be set.
            bytecode = this.CompileShader(strKey, EffectOptions.Pixel);

            // Create pixel shader
            PixelShader shader = new PixelShader(m_device.m_d3dDevice, bytecode.Data);
            // DebugName carries the entry name so the shader can be identified in graphics
            // debugging tools.
            shader.DebugName = strKey;

            // Free old shader (if there is one)
            PixelShader oldShader;

            if (rPixelShaders.ContainsKey(strKey) && rPixelShaders.TryGetValue(strKey, out oldShader))
            {
                oldShader.Dispose();
            }

            // Store pixel shader
            rPixelShaders.Add(strKey, shader);
        }

        /// <summary>
        /// Vertex counterpart of the dictionary overload of UpdatePixelShader: compiles strKey,
        /// creates the shader and stores it under that key; the caller disposes the bytecode. The
        /// parameter named rPixelShaders holds vertex shaders.
        /// </summary>
        private void UpdateVertexShader (Dictionary <string, VertexShader> rPixelShaders, string strKey, out ShaderBytecode bytecode)
        {
            bytecode = this.CompileShader(strKey, EffectOptions.Vertex);

            // Create vertex shader.
            VertexShader shader = new VertexShader(m_device.m_d3dDevice, bytecode.Data);
            shader.DebugName = strKey;

            // Free old shader (if there is one)
            VertexShader oldShader;

            if (rPixelShaders.ContainsKey(strKey) && rPixelShaders.TryGetValue(strKey, out oldShader))
            {
                oldShader.Dispose();
            }

            // Store vertex shader.
            rPixelShaders.Add(strKey, shader);
        }

        /// <summary>
        /// Selects the pixel shader for hashKey in the current shader state, compiling it only the
        /// first time. Example: with the default identity GetHashKeyIndex and names {"PS_A",
        /// "PS_B"}, hashKey 1 selects "PS_B", compiled once for each value of m_nShaderState.
        /// </summary>
        internal virtual void UpdatePixelShader(int hashKey)
        {

            Dictionary<string, PixelShader> rPixelShaders = null;

            // Each shader state gets its own cache, created on first use.
            if (m_rgPixelShader2.ContainsKey(m_nShaderState))
            {
                rPixelShaders = m_rgPixelShader2[m_nShaderState];
            }
            else
            {
                m_rgPixelShader2.Add(m_nShaderState, new Dictionary<string, PixelShader>());
                rPixelShaders = m_rgPixelShader2[m_nShaderState];
            }

            int keyIndex = GetHashKeyIndex(hashKey);

            // Already compiled for this state: only the current name changes, and the reflection
            // stays as it is.
            if (rPixelShaders.ContainsKey(m_rPixelShaderNames[keyIndex]))
            {
                this.m_sPixelShaderName = m_rPixelShaderNames[keyIndex];
                return;
            }

            ShaderBytecode bytecode;

            string strKey = m_rPixelShaderNames[keyIndex];
            UpdatePixelShader(rPixelShaders, strKey, out bytecode);

            // Store effect parameters
            if (!this.m_dicShaderReflections.ContainsKey(strKey))
            {
                // Reflections are keyed by entry name only, so compiling the same name for another
                // shader state replaces the earlier reflection with the newest one.
                this.m_dicShaderReflections.Add(strKey, new ShaderReflection(bytecode));
            }
            else
            {
                // The old reflection is disposed before its slot is overwritten.
                this.m_dicShaderReflections[strKey].Dispose();
                this.m_dicShaderReflections[strKey] = new ShaderReflection(bytecode);
            }

            // Set only after compiling succeeds, so a compile that throws leaves the previous name
            // selected.
            this.m_sPixelShaderName = strKey;

            // Free the bytecode.
            bytecode.Dispose();
        }

        /// <summary>
        /// Vertex counterpart of UpdatePixelShader(int), with one difference: hashKey indexes
        /// m_rVertexShaderNames directly, without GetHashKeyIndex.
        /// </summary>
        internal virtual void UpdateVertexShader(int hashKey)
        {
            Dictionary<string, VertexShader> rVertexShaders = null;

            if (m_rgVertexShader2.ContainsKey(m_nShaderState))
            {
                rVertexShaders = m_rgVertexShader2[m_nShaderState];
            }
            else
            {
                m_rgVertexShader2.Add(m_nShaderState, new Dictionary<string, VertexShader>());
                rVertexShaders = m_rgVertexShader2[m_nShaderState];
            }

            // hashKey must be a valid index into m_rVertexShaderNames, or the array access throws
            // IndexOutOfRangeException.
            if (rVertexShaders.ContainsKey(m_rVertexShaderNames[hashKey]))
            {
                this.m_sVertexShaderName = m_rVertexShaderNames[hashKey];
                return;
            }

            ShaderBytecode bytecode;

            string strKey = m_rVertexShaderNames[hashKey];
            UpdateVertexShader(rVertexShaders, strKey, out bytecode);

            // Store effect parameters

            if (!this.m_dicShaderReflections.ContainsKey(strKey))
            {
                // Shares the reflection dictionary with pixel shaders, so a vertex and a pixel
                // entry with the same name overwrite each other's reflection.
                this.m_dicShaderReflections.Add(strKey, new ShaderReflection(bytecode));
            }
            else
            {
                this.m_dicShaderReflections[strKey].Dispose();
                this.m_dicShaderReflections[strKey] = new ShaderReflection(bytecode);
            }

            this.m_sVertexShaderName = strKey;

            // Free the bytecode.
            bytecode.Dispose();
        }

        /// <summary>
        /// Maps a hash key to an index in m_rPixelShaderNames; the default is identity and
        /// subclasses can override it to map keys differently.
        /// </summary>
        internal virtual int GetHashKeyIndex(int hashKey)
        {
            return hashKey;
        }

        internal virtual void EnableState()
        {

        }

        /// <summary>
        /// Hook with no default behavior, run at the end of BeginPass after UpdateShaders.
        /// </summary>
        internal virtual void DisableState()
        {

        }

        /// <summary>
        /// Saves the current shader state and pixel shader name, switches to nShaderState and
        /// reselects shaders. Each call must be matched by PopShaderState; m_sVertexShaderName is
        /// not saved.
        /// </summary>
        internal virtual void PushShaderState(int nShaderState)
        {
            m_rnShaderStateData.Push(m_nShaderState);
            m_nShaderState = nShaderState;

            m_rPushedPixelShaderNamesData.Push(m_sPixelShaderName);

            UpdateShaders();
        }

        /// <summary>
        /// Restores the state and pixel shader name saved by the matching PushShaderState, last
        /// pushed first. Stack&lt;T&gt;.Pop throws InvalidOperationException when nothing was
        /// pushed.
        /// </summary>
        internal virtual void PopShaderState()
        {
            m_nShaderState = m_rnShaderStateData.Pop();
            
            m_sPixelShaderName = m_rPushedPixelShaderNamesData.Pop();
            
            UpdateShaders();
        }

        /// <summary>
        /// Snapshots the device's pipeline shaders first so that EndPass can undo changes made to
        /// those slots during the pass, then starts from shader state 0, selects shaders and calls
        /// DisableState. Must be paired with EndPass.
        /// </summary>
        internal virtual void BeginPass()
        {
            this.PushRenderState();
            m_nShaderState = 0;
            UpdateShaders();
            DisableState();
        }

        /// <summary>
        /// Writes the snapshot back to the device and returns to shader state 0. The push stacks
        /// are not cleared here, so pushes inside a pass need their own pops.
        /// </summary>
        internal virtual void EndPass()
        {
            this.PopRenderState();
            m_nShaderState = 0;
        }
        
        /// <summary>
        /// Copies references to the device's current pipeline shaders into this effect; no shader
        /// is duplicated or disposed, so the device and this effect hold the same objects.
        /// </summary>
        internal virtual void PushRenderState()
        {
            this._pipelineVS_DX10_V3_F3 = m_device.m_pipelineVS_DX10_V3_F3;
            this._pipelineVS_DX10_V3_F3_C4 = m_device.m_pipelineVS_DX10_V3_F3_C4;
            this._pipelineVS_DX10_V2_F3 = m_device.m_pipelineVS_DX10_V2_F3;
            this._pipelineVS_DX10_V2_F3_C4 = m_device.m_pipelineVS_DX10_V2_F3_C4;
            this._pipelineVS_DX10_ARV3_F3 = m_device.m_pipelineVS_DX10_ARV3_F3;
            this._pipelineVS_DX10_ARV3_F3_C4 = m_device.m_pipelineVS_DX10_ARV3_F3_C4;
            this._pipelineVS_DX10_RecPoint = m_device.m_pipelineVS_DX10_RecPoint;
            this._pipelineVS_DX10_LinearDraw = m_device.m_pipelineVS_DX10_LinearDraw;
            this._pipelineVS_DX10_AutoRecLines = m_device.m_pipelineVS_DX10_AutoRecLines;
            this._pipelineVS_DX10_AutoRecLinesPRecal = m_device.m_pipelineVS_DX10_AutoRecLinesPRecal;
            this._pipelineVS_DX10_AutoRecPoints = m_device.m_pipelineVS_DX10_AutoRecPoints;
            this._pipelineVS_DX10_AutoRecAARect = m_device.m_pipelineVS_DX10_AutoRecAARect;
            this._pipelineVS_DX10_AutoRecAARectFill = m_device.m_pipelineVS_DX10_AutoRecAARectFill;
            this._pipelineVS_DX10_AutoRecEnvelope = m_device.m_pipelineVS_DX10_AutoRecEnvelope;
            this._pipelineVS_DX10_AutoRecUniformScatter = m_device.m_pipelineVS_DX10_AutoRecUniformScatter;
            this._pipelineVS_DX10_AutoRecMarkers = m_device.m_pipelineVS_DX10_AutoRecMarkers;
            this._pipelinePS_DX10_PosCrimson = m_device.m_pipelinePS_DX10_PosCrimson;
            this._pipelinePS_DX10_C3_Scene = m_device.m_pipelinePS_DX10_C3_Scene;
            this._pipelinePS_DX10_C4_Scene = m_device.m_pipelinePS_DX10_C4_Scene;
            this._pipelinePS_DX10_C3_AREnv = m_device.m_pipelinePS_DX10_C3_AREnv;
            this._pipelinePS_DX10_C3_AREnv2 = m_device.m_pipelinePS_DX10_C3_AREnv2;
            this._pipelinePS_DX10_C4_AREnv = m_device.m_pipelinePS_DX10_C4_AREnv;
            this._pipelinePS_DX10_C4_AREnv2 = m_device.m_pipelinePS_DX10_C4_AREnv2;
            this._pipelinePS_DX10_RecPoint = m_device.m_pipelinePS_DX10_RecPoint;
            this._pipelinePS_DX10_C4_AutoRecLines = m_device.m_pipelinePS_DX10_C4_AutoRecLines;
        }

        /// <summary>
        /// Writes each snapshot back to the device only when it is non-null, so a slot that was
        /// null at BeginPass keeps whatever was set during the pass.
        /// </summary>
        internal virtual void PopRenderState()
        {
            if (this._pipelineVS_DX10_V3_F3 != null)
            {
                m_device.m_pipelineVS_DX10_V3_F3 = _pipelineVS_DX10_V3_F3;
            }


            if (this._pipelineVS_DX10_V3_F3_C4 != null)
            {
                m_device.m_pipelineVS_DX10_V3_F3_C4 = _pipelineVS_DX10_V3_F3_C4;
            }


            if (this._pipelineVS_DX10_V2_F3 != null)
            {
                m_device.m_pipelineVS_DX10_V2_F3 = _pipelineVS_DX10_V2_F3;
            }


            if (this._pipelineVS_DX10_V2_F3_C4 != null)
            {
                m_device.m_pipelineVS_DX10_V2_F3_C4 = _pipelineVS_DX10_V2_F3_C4;
            }


            if (this._pipelineVS_DX10_ARV3_F3 != null)
            {
                m_device.m_pipelineVS_DX10_ARV3_F3 = _pipelineVS_DX10_ARV3_F3;
            }


            if (this._pipelineVS_DX10_ARV3_F3_C4 != null)
            {
                m_device.m_pipelineVS_DX10_ARV3_F3_C4 = _pipelineVS_DX10_ARV3_F3_C4;
            }


            if (this._pipelineVS_DX10_RecPoint != null)
            {
                m_device.m_pipelineVS_DX10_RecPoint = _pipelineVS_DX10_RecPoint;
            }


            if (this._pipelineVS_DX10_LinearDraw != null)
            {
                m_device.m_pipelineVS_DX10_LinearDraw = _pipelineVS_DX10_LinearDraw;
            }


            if (this._pipelineVS_DX10_AutoRecLines != null)
            {
                m_device.m_pipelineVS_DX10_AutoRecLines = _pipelineVS_DX10_AutoRecLines;
            }


            if (this._pipelineVS_DX10_AutoRecLinesPRecal != null)
            {
                m_device.m_pipelineVS_DX10_AutoRecLinesPRecal = _pipelineVS_DX10_AutoRecLinesPRecal;
            }


            if (this._pipelineVS_DX10_AutoRecPoints != null)
            {
                m_device.m_pipelineVS_DX10_AutoRecPoints = _pipelineVS_DX10_AutoRecPoints;
            }


            if (this._pipelineVS_DX10_AutoRecAARect != null)
            {
                m_device.m_pipelineVS_DX10_AutoRecAARect = _pipelineVS_DX10_AutoRecAARect;
            }


            if (this._pipelineVS_DX10_AutoRecAARectFill != null)
            {
                m_device.m_pipelineVS_DX10_AutoRecAARectFill = _pipelineVS_DX10_AutoRecAARectFill;
            }


            if (this._pipelineVS_DX10_AutoRecUniformScatter != null)
            {
                m_device.m_pipelineVS_DX10_AutoRecUniformScatter = _pipelineVS_DX10_AutoRecUniformScatter;
            }


            if (this._pipelineVS_DX10_AutoRecMarkers != null)
            {
                m_device.m_pipelineVS_DX10_AutoRecMarkers = _pipelineVS_DX10_AutoRecMarkers;
            }


            if (this._pipelinePS_DX10_PosCrimson != null)
            {
                m_device.m_pipelinePS_DX10_PosCrimson = _pipelinePS_DX10_PosCrimson;
            }


            if (this._pipelinePS_DX10_C3_Scene != null)
            {
                m_device.m_pipelinePS_DX10_C3_Scene = _pipelinePS_DX10_C3_Scene;
            }


            if (this._pipelinePS_DX10_C4_Scene != null)
            {
                m_device.m_pipelinePS_DX10_C4_Scene = _pipelinePS_DX10_C4_Scene;
            }


            if (this._pipelinePS_DX10_C3_AREnv != null)
            {
                m_device.m_pipelinePS_DX10_C3_AREnv = _pipelinePS_DX10_C3_AREnv;
            }


            if (this._pipelinePS_DX10_C3_AREnv2 != null)
            {
                m_device.m_pipelinePS_DX10_C3_AREnv2 = _pipelinePS_DX10_C3_AREnv2;
            }


            if (this._pipelinePS_DX10_C4_AREnv != null)
            {
                m_device.m_pipelinePS_DX10_C4_AREnv = _pipelinePS_DX10_C4_AREnv;
            }


            if (this._pipelinePS_DX10_C4_AREnv2 != null)
            {
                m_device.m_pipelinePS_DX10_C4_AREnv2 = _pipelinePS_DX10_C4_AREnv2;
            }


            if (this._pipelinePS_DX10_C4_AutoRecLines != null)
            {
                m_device.m_pipelinePS_DX10_C4_AutoRecLines = _pipelinePS_DX10_C4_AutoRecLines;
            }

            // These two device slots are restored after a pass in the same way as the others.
            if (this._pipelineVS_DX10_AutoRecEnvelope != null)
            {
                m_device.m_pipelineVS_DX10_AutoRecEnvelope = _pipelineVS_DX10_AutoRecEnvelope;
            }


            if (this._pipelinePS_DX10_RecPoint != null)
            {
                m_device.m_pipelinePS_DX10_RecPoint = _pipelinePS_DX10_RecPoint;
            }
        }

        /// <summary>
        /// Hook run by PushShaderState, PopShaderState and BeginPass after the shader state
        /// changes; subclasses override it to select and bind their shaders.
        /// </summary>
        internal virtual void UpdateShaders()
        {

        }

        /// <summary>
        /// Removes every stored parameter; compiled shaders and the configuration are kept.
        /// </summary>
        public void ResetParameters()
        {
            if (this.m_rShaderParameters != null)
            {
                this.m_rShaderParameters.Clear();
            }
        }

        /// <summary>
        /// Builds the shader model 4.1 profile for a stage: Pixel gives "ps_4_1", Vertex "vs_4_1"
        /// and Geom "gs_4_1". Any other value throws ArgumentException.
        /// </summary>
        protected static string GetTypeString(EffectOptions eType)
        {
            StringBuilder builder = new StringBuilder();

            switch (eType)
            {
                case EffectOptions.Pixel:
                    builder.Append("ps");
                    break;
                case EffectOptions.Vertex:
                    builder.Append("vs");
                    break;
                case EffectOptions.Geom:
                    builder.Append("gs");
                    break;     
                default:
                    throw new ArgumentException("Invalid EffectOption");
            }

            builder.Append("_4_1");

            return builder.ToString();
        }


        #region class EffectParameter<Type>
        /// <summary>
        /// Name and value pair stored untyped in m_rShaderParameters; lookups match on both the
        /// name and the exact Type argument.
        /// </summary>
        internal class EffectParameter<Type>
        {
            public string _Name;
            public Type Value;

            public EffectParameter(string name, Type value)
            {
                _Name = name;
                Value = value;
            }
        }
        #endregion


    }
}
