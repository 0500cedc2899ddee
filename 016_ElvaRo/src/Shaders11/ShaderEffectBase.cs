#region Namespaces

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using SharpDX;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.Mathematics.Interop;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine11;
using EffectFlags = ElvaRo.RenderingDefinitions.EffectFlags;

#endregion

namespace ElvaRo.Shaders11
{
	/// <summary>
	/// Base class for shader effects
	/// </summary>
	///
	abstract class ShaderEffectBase : IShaderEffect, IDisposable
	{
		#region Fields
		/// <summary>
		/// Name of the shader collection
		/// </summary>
		internal string m_name;

		/// <summary>
		/// Effect that this shader corresponds to
		/// </summary>
		internal EffectFlags m_effect;


		[NonSerialized]
		protected Dictionary<string, ShaderReflection> m_dictSR;

		/// <summary>
		/// Container for the pixel shaders, implemented as container of containers for each pass.
		/// </summary>
		[NonSerialized]
		internal Dictionary<int, Dictionary<string, PixelShader>> m_dictPassContainerPS;

		/// <summary>
		/// Container for the vertex shaders, implemented as container of containers for each pass.
		/// </summary>
		[NonSerialized]
		internal Dictionary<int, Dictionary<string, VertexShader>> m_dictPassContainerVS;

		/// <summary>
		/// Helper value to track which pass is currently in progress and thus which container is to be used.
		/// </summary>
		internal int m_iCurrentPass;

		/// <summary>
		/// Macro values for "generic" shader preprocessor macros which control texture array sizes,
		/// constant buffer allocations and similar.
		/// </summary>
		internal int[] m_tableAllocCounts;

		/// <summary>
		/// Current, "compiled" shader preprocessor macro definitions for "generic" shader preprocessor macros which control texture array sizes,
		/// constant buffer allocations and similar. Set to the values that directly correspond tothe table "m_tableAllocCounts", 
		/// or the default values.</summary>
		[NonSerialized]
		internal ShaderMacro[] m_compiledMacros;

		/// <summary>
		/// Current macro definition to control effect table allocations</summary>
		internal int m_iEffectTableAllocCount;

		internal RenderingEngine11.RenderingEngine11 m_re;
		#region Shader backups

		[NonSerialized]
		internal VertexShader m_vertexShaderBasicSolidColorWithNormals;

		[NonSerialized]
		internal VertexShader m_vertexShaderGSLine;

		[NonSerialized]
		internal VertexShader m_vertexShaderHairline;

		[NonSerialized]
		internal VertexShader m_vertexShaderMaterial3D;

		[NonSerialized]
		internal VertexShader m_vertexShaderMaterial3DTex;

		[NonSerialized]
		internal VertexShader m_vertexShaderPassThrough2D;

		[NonSerialized]
		internal VertexShader m_vertexShaderPassThrough2DValue;

		[NonSerialized]
		internal VertexShader m_vertexShaderPassThrough2DInstanced;

		[NonSerialized]
		internal VertexShader m_vertexShaderPassThrough3DHairline;

		[NonSerialized]
		internal VertexShader m_vertexShaderPassThrough3DInstanced;

		[NonSerialized]
		internal VertexShader m_vertexShaderPassThrough3DPosColor;

		[NonSerialized]
		internal VertexShader m_vertexShaderTexture2D;

		[NonSerialized]
		internal VertexShader m_vertexShaderTexture2DInstanced;

		[NonSerialized]
		internal VertexShader m_vertexShaderLast;

		[NonSerialized]
		internal VertexShader m_vertexShader3DRectsInstanced;

		[NonSerialized]
		internal VertexShader m_vertexShaderVSPosColor3DPasstrough;


		[NonSerialized]
		internal PixelShader m_pixelShaderMaterial3D;

		[NonSerialized]
		internal PixelShader m_pixelShaderMaterial3DTex;

		[NonSerialized]
		internal PixelShader m_pixelShaderPassThrough2D;

		[NonSerialized]
		internal PixelShader m_pixelShaderPassThrough2DValue;

		[NonSerialized]
		internal PixelShader m_pixelShaderPassThrough3D;

		[NonSerialized]
		internal PixelShader m_pixelShaderTexture2D;

		[NonSerialized]
		internal PixelShader m_pixelShaderTexture3D;

		[NonSerialized]
		internal PixelShader m_pixelShaderLast;

		[NonSerialized]
		internal PixelShader m_pixelShaderClipAndColor3D;

		#endregion
		#endregion

		#region Constructors

		/// <summary>
		/// Constructor for ShaderEffect
		/// </summary>
		/// <param name="effect">Shader effect.</param>
		public ShaderEffectBase(RenderingEngine11.RenderingEngine11 renderingEngine, EffectFlags effect, int[] macroValues)
		{

			m_re = renderingEngine;
			m_effect = effect;
			m_name = effect.ToString();

			m_tableAllocCounts = macroValues; // Init with default values
			m_dictSR = new Dictionary<string, ShaderReflection>(10);
			m_dictPassContainerPS =  new Dictionary<int, Dictionary<string, PixelShader>>();  
			m_dictPassContainerVS = new Dictionary<int, Dictionary<string, VertexShader>>();
			m_stackShaderPass = new Stack<int>();
		}

		public ShaderEffectBase(RenderingEngine11.RenderingEngine11 renderingEngine, EffectFlags effect) : this(renderingEngine, effect, new int[] { })
		{
			// Runs after the chained constructor, replacing its empty table with the subclass
			// defaults.
			m_tableAllocCounts = GetDefaultMacroValues();
		}

		#endregion Constructor

		#region Properties

		/// <summary>
		/// Specified whether the effect is "valid" or not. If not, this effect should not be used.
		/// </summary>
		public bool IsValid
		{
			get
			{
				// An effect whose flag name converts to an empty string is reported invalid.
				return !string.IsNullOrEmpty(m_name);
			}
		}

		#endregion

		#region Public Methods

		public void Dispose()
		{
			// Suppressing finalization first is harmless here because no finalizer is declared in
			// this class.
			GC.SuppressFinalize(this);
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				DisposeAndClear();
			}
		}

		private void DisposeAndClear()
		{
			// Every cached shader in every pass is disposed before the containers are emptied;
			// reflections are shared across passes by entry point name and disposed once.
			foreach (Dictionary<string, PixelShader> dictShaders in m_dictPassContainerPS.Values) {
				foreach (PixelShader ps in dictShaders.Values) {
					ps.Dispose();
				}
				dictShaders.Clear();

			}

			m_dictPassContainerPS.Clear();

			foreach (Dictionary<string, VertexShader> dictShaders in m_dictPassContainerVS.Values) {
				foreach (VertexShader vs in dictShaders.Values) {
					vs.Dispose();
				}
				dictShaders.Clear();
			}
			m_dictPassContainerVS.Clear();

			foreach (ShaderReflection sr in m_dictSR.Values) 
			{
				sr.Dispose();
			}
			m_dictSR.Clear();

		}

		// Variables

		public bool UpdateVariable<T>(string name, T value)
		{
			bool bUpdated = false;

			// Loop until we find the variable
			foreach (object variable in m_listShaderVariables)
			{
				// Matching is by exact generic type and name, so a variable of the same name but
				// another type is a separate entry and a new one is added.
				if (variable is ShaderVariable<T>)
				{
					// Found the variable, update value and stop iteration
					ShaderVariable<T> shaderVariable = variable as ShaderVariable<T>;
					if (shaderVariable.Name == name)
					{
						shaderVariable.Value = value;
						bUpdated = true;
						break;
					}
				}
			}

			// Variable not found, create new & add to list
			if (!bUpdated)
			{
				m_listShaderVariables.Add(new ShaderVariable<T>(name, value));
			}

			// Returns false when the variable was newly created rather than updated.
			return bUpdated;
		}

		/// <summary>
		/// Update a variable from a shader variable object of a supported type
		/// </summary>
		/// <param name="variable">Shader variable</param>
		internal void UpdateVariable(object variable)
		{
			// Only these value types are dispatched; a variable of any other type is ignored
			// without error.
			if (variable is ShaderVariable<float>)
			{
				ShaderVariable<float> v = variable as ShaderVariable<float>;
				UpdateVariable(v.Name, v.Value);
			}
			else if (variable is ShaderVariable<int>)
			{
				ShaderVariable<int> v = variable as ShaderVariable<int>;
				UpdateVariable(v.Name, v.Value);
			}
			else if (variable is ShaderVariable<Matrix>)
			{
				ShaderVariable<Matrix> v = variable as ShaderVariable<Matrix>;
				UpdateVariable(v.Name, v.Value);
			}
			else if (variable is ShaderVariable<RawVector2>)
			{
				ShaderVariable<RawVector2> v = variable as ShaderVariable<RawVector2>;
				UpdateVariable(v.Name, v.Value);
			}
			else if (variable is ShaderVariable<Vector3>)
			{
				ShaderVariable<Vector3> v = variable as ShaderVariable<Vector3>;
				UpdateVariable(v.Name, v.Value);
			}
			else if (variable is ShaderVariable<Vector4>)
			{
				ShaderVariable<Vector4> v = variable as ShaderVariable<Vector4>;
				UpdateVariable(v.Name, v.Value);
			}
			else if (variable is ShaderVariable<RawColor4>)
			{
				ShaderVariable<RawColor4> v = variable as ShaderVariable<RawColor4>;
				UpdateVariable(v.Name, v.Value);
			}
			else if (variable is ShaderVariable<TextureUV>)
			{
				var v = variable as ShaderVariable<TextureUV>;
				UpdateVariable(v.Name, v.Value);
			}
		}

		/// <summary>
		/// Get the value of the specified variable, if it exists
		/// </summary>
		/// <typeparam name="T">Variable type</typeparam>
		/// <param name="name">Variable name</param>
		/// <param name="value">Variable value</param>
		/// <returns>true if the variable was found</returns>
		internal bool GetVariableValue<T>(string name, ref T value)
		{
			foreach (object variable in m_listShaderVariables)
			{
				if (variable is ShaderVariable<T>)
				{
					ShaderVariable<T> shaderVariable = variable as ShaderVariable<T>;
					if (shaderVariable.Name == name)
					{
						// The value is left unchanged when no variable of this type and name
						// exists.
						value = shaderVariable.Value;
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Collect the elements of an array variable stored as "name[index]" variables.
		/// The result is padded with default values to a multiple of 16 bytes.
		/// </summary>
		/// <typeparam name="T">Element type</typeparam>
		/// <param name="name">Array variable name</param>
		/// <returns>Array elements</returns>
		internal T[] GetArrayVariable<T>(string name)
		{
			// Sized by the count of all variables, not just matches, so any in-range index fits
			// before the final trim.
			T[] values = new T[m_listShaderVariables.Count];
			int iCount = 0;

			foreach (object variable in m_listShaderVariables)
			{
				if (variable is ShaderVariable<T>)
				{
					ShaderVariable<T> shaderVariable = variable as ShaderVariable<T>;
					string strName = shaderVariable.Name;
					int iOpen = strName.LastIndexOf('[');
					if (0 <= iOpen)
					{
						// The search starts two past '[' so an empty "name[]" is never matched;
						// the index text runs from just after '[' up to ']'.
						int iClose = strName.IndexOf(']', iOpen + 2);
						if (0 <= iClose && strName.Substring(0, iOpen) == name)
						{
							// The index is cut at name.Length + 1, which equals iOpen + 1 because
							// the prefix before '[' was just checked to equal name.
							string strIndex = strName.Substring(name.Length + 1, iClose - iOpen - 1);
							// The parsed index is used as-is, so it must be below the total number
							// of stored variables of every type, or the write throws.
							values[int.Parse(strIndex)] = shaderVariable.Value;
							iCount++;
						}
					}
				}
			}

			// Pad to a multiple of 16 bytes
			int iElementSize = Marshal.SizeOf<T>(default(T));
			int iByteCount = iElementSize * iCount;
			if (iByteCount % 16 != 0)
			{
				// Example: four 12-byte Vector3 elements give 48 bytes, already aligned; three
				// give 36 bytes, so (16 - 4) / 12 = 1 pad element and 48 bytes in all. If the
				// element size does not divide the gap, integer division rounds the pad count
				// down.
				int iPadCount = (16 - iByteCount % 16) / iElementSize;
				int iFirstPad = iCount;
				iCount += iPadCount;
				if (values.Length < iCount)
				{
					Array.Resize(ref values, iCount);
				}
				for (int i = 0; i < iPadCount; i++)
				{
					values[iFirstPad + i] = default(T);
				}
			}

			// Trims the unused tail so the result holds exactly the matched elements plus padding.
			if (values.Length != iCount)
			{
				Array.Resize(ref values, iCount);
			}

			return values;
		}

		#endregion

		#region GenericShaderMacros

		/// <summary>
		/// Sets allocation counts for all items. Use default value for each item if undefined through GetDefaultMacroValues implementation.
		/// </summary>
		/// <param name="tableAllocCounts"></param>
		/// 


		internal void SetAllocationCounts(params int[] tableAllocCounts)
		{
			// A null table is ignored and the current values stay in effect.
			if (tableAllocCounts == null)
			{ return; }

			bool requireReset = false;

			if (m_tableAllocCounts == null)
			{
				// No previous table to compare against, so cached shaders cannot be trusted to
				// match.
				requireReset = true;;
			}
			else if (!AreMacroValuesValid(tableAllocCounts))
			{
				requireReset = true;
			}

			// Assigment makes sure there is always a valid link to effects
			m_tableAllocCounts = tableAllocCounts;
			if (requireReset)
			{
				DisposeAndClear();
			}
		}


		/// <summary>
		/// Is the allocation integer given valid for this effect with regards to the values in the current effect macros?
		/// </summary>
		/// <param name="aMacroValues"></param>
		/// <returns></returns>
		private bool AreMacroValuesValid(int[] aMacroValues)
		{
			var newMacroValues = CreateShaderMacros();

			// Before any shader has been compiled there are no compiled macros, so any new values
			// count as invalid and force a reset.
			if (m_compiledMacros == null || aMacroValues.Length !=  m_compiledMacros.Length)
			{
				return false;
			}

			try
			{
				for (int i = 0; i < m_compiledMacros.Length; i++)
				{
					switch (GetMacroValueConstraint(i))
					{
						case MacroValueConstraint.Equal:
							// Values are compared as text against the macro definition built from
							// the current table, so definitions must be plain decimal integers.
							if (aMacroValues[i].ToString() != newMacroValues[i].Definition)
							{
								return false;
							}
							break;

						case MacroValueConstraint.LessOrEqual:
							// A definition that is not an integer raises FormatException, which is
							// caught below and treated as invalid.
							if (aMacroValues[i] > int.Parse(newMacroValues[i].Definition))
							{
								return false;
							}
							break;

						// Any constraint other than the two known ones makes the values invalid.
						default:
							return false;
					}
				}

			}
			catch (FormatException)
			{
				return false;
			}


			return true;
		}

		/// <summary>
		/// Get constaint the new macro value is subjected to in AreMacroValuesValid comparison to the the original macro it's supposed to replace.
		/// </summary>
		/// <param name="macroIndex"></param>
		/// <returns></returns>
		protected abstract MacroValueConstraint GetMacroValueConstraint(int macroIndex);

		/// <summary>
		/// Comparison types
		/// </summary>
		protected enum MacroValueConstraint
		{
			/// <summary>
			/// Only accept identical values.
			/// </summary>
			Equal,
			/// <summary>
			/// Accept a value less or equal than what the original value was for the corresponding series item.
			/// </summary>
			LessOrEqual
		}


		/// <summary>
		/// Get the default macro values
		/// </summary>
		/// <returns></returns>
		public abstract int[] GetDefaultMacroValues();

		#endregion

		#region Virtual Methods

		protected abstract string GetShaderFileName();

		protected abstract ShaderMacro[] CreateShaderMacrosInt(int[] macroValues);

		SharpDX.Direct3D.ShaderMacro[] IShaderEffect.CreateShaderMacros(int[] macroValues)
		{
			return CreateShaderMacrosInt(macroValues);
		}

		string IShaderEffect.GetShaderFileName()
		{
			return GetShaderFileName();
		}

		/// <summary>
		/// Create shader macros. Used only in LoadPixelShader, LoadVertexShader, LoadPixelShader11, LoadVertexShader11
		/// </summary>
		/// <returns></returns>
		internal virtual SharpDX.Direct3D.ShaderMacro[] CreateShaderMacros()
		{
			return CreateShaderMacrosInt(m_tableAllocCounts);
		}

		/// <summary>
		/// Geth flags to when loading the shader code. 
		/// </summary>
		/// <param name="strEntryPoint"></param>
		/// <returns></returns>
		internal virtual SharpDX.D3DCompiler.ShaderFlags GetFlags(string strEntryPoint)
		{
			// Default skips optimization
			return SharpDX.D3DCompiler.ShaderFlags.SkipOptimization;
		}

		protected enum ShaderType { Vertex, Pixel, Geometry };

		/// <summary>Get shader code from library.</summary>
		/// <param name="strEntryPoint">Shader entry point function name. Must be defined in source.</param>
		/// <param name="type">Type of shader to compile.</param>
		private ShaderBytecode GetShaderBytecode(string strEntryPoint, ShaderType type)
		{
			if (m_re == null)
			{
				// Without an engine there is no compiler; the caller then fails when reading the
				// bytecode data.
				return null;
			}

			// Create shader macros and compilation flags
			var macros = CreateShaderMacros();

			var flags = GetFlags(strEntryPoint);

			string strShaderTypeProfile = ShaderTypeToProfileName(type);

			// Compile.
			var shaderByteCode = m_re.GetShaderFromResource(GetShaderFileName(), strEntryPoint, strShaderTypeProfile, flags, false, macros)
											as ShaderBytecode;


			//save last used shader macros for the effect
			m_compiledMacros = macros;

			return shaderByteCode; 
		}

		internal void LoadPixelShader(Dictionary<string, PixelShader> dictShaders, string strEntryPoint, out ShaderBytecode shaderByteCode)
		{
			shaderByteCode = GetShaderBytecode(strEntryPoint, ShaderType.Pixel);
			// The device and bytecode must be present; a null bytecode from the engine causes an
			// exception here.
			var newShader = new PixelShader(m_re.m_device, shaderByteCode.Data);
			newShader.DebugName = strEntryPoint;

			PixelShader oldShader = null; bool bHaveOne;
			// The old shader is disposed but its key is still present, so the Add below throws on
			// a duplicate entry point; callers reach this only after checking the key is absent.
			bHaveOne = dictShaders.ContainsKey(strEntryPoint) && dictShaders.TryGetValue(strEntryPoint, out oldShader);
			if(bHaveOne) oldShader.Dispose();

			dictShaders.Add(strEntryPoint, newShader);
		}


		private void LoadVertexShader(Dictionary<string, VertexShader> dictShaders, string strEntryPoint, out ShaderBytecode shaderByteCode)
		{
			shaderByteCode = GetShaderBytecode(strEntryPoint, ShaderType.Vertex);
			var newShader = new VertexShader(m_re.m_device, shaderByteCode.Data);
			newShader.DebugName = strEntryPoint;

			VertexShader oldShader = null; bool bHaveOne;
			bHaveOne = dictShaders.ContainsKey(strEntryPoint) && dictShaders.TryGetValue(strEntryPoint, out oldShader);
			if(bHaveOne) oldShader.Dispose();

			dictShaders.Add(strEntryPoint, newShader);
		}

		internal virtual void LoadPixelShader(int shader)
		{
			Dictionary<string, PixelShader> dictShaders = null;
			if (m_dictPassContainerPS.ContainsKey(m_iCurrentPass))
			{
				dictShaders = m_dictPassContainerPS[m_iCurrentPass];
			}
			else
			{
				m_dictPassContainerPS.Add(m_iCurrentPass, new Dictionary<string, PixelShader>());
				dictShaders = m_dictPassContainerPS[m_iCurrentPass];
			}

			int iShaderIndex = GetShaderIndex(shader);
			// Pixel shader names are looked up through GetShaderIndex, letting subclasses remap
			// indexes; vertex shaders use the index directly.
			if (dictShaders.ContainsKey(m_aPixelShaderNames[iShaderIndex]))
			{
				m_strLastPixelShader = m_aPixelShaderNames[iShaderIndex];
				return;
			}

			ShaderBytecode shaderByteCode;
			string strPixelShader = m_aPixelShaderNames[iShaderIndex];
			LoadPixelShader(dictShaders, strPixelShader, out shaderByteCode);

			// Reflection entries are keyed by entry point name only, so recompiling in another
			// pass replaces the previous reflection.
			if (!m_dictSR.ContainsKey(strPixelShader))
			{
				m_dictSR.Add(strPixelShader, new ShaderReflection(shaderByteCode.Data));
			}
			else
			{
				// make sure ShaderReflection is disposed and replace the entry
				m_dictSR[strPixelShader].Dispose();
				m_dictSR[strPixelShader] = new ShaderReflection(shaderByteCode.Data);
			}
			m_strLastPixelShader = strPixelShader;

			// The bytecode is disposed only after the reflection has been created from it.
			shaderByteCode.Dispose();

		}

		internal virtual void LoadVertexShader(int shader)
		{
			Dictionary<string, VertexShader> dictShaders = null;
			if (m_dictPassContainerVS.ContainsKey(m_iCurrentPass))
			{
				dictShaders = m_dictPassContainerVS[m_iCurrentPass];
			}
			else
			{
				m_dictPassContainerVS.Add(m_iCurrentPass, new Dictionary<string, VertexShader>());
				dictShaders = m_dictPassContainerVS[m_iCurrentPass];
			}

			if (dictShaders.ContainsKey(m_aVertexShaderNames[shader]))
			{
				m_strLastVertexShader = m_aVertexShaderNames[shader];
				return;
			}

			ShaderBytecode shaderByteCode;
			string strVertexShader = m_aVertexShaderNames[shader];
			LoadVertexShader(dictShaders, strVertexShader, out shaderByteCode);

			if (!m_dictSR.ContainsKey(strVertexShader))
			{
				m_dictSR.Add(strVertexShader, new ShaderReflection(shaderByteCode.Data));
			}
			else
			{
				// make sure ShaderReflection is disposed and replace the entry
				m_dictSR[strVertexShader].Dispose();
				m_dictSR[strVertexShader] = new ShaderReflection(shaderByteCode.Data);
			}
			m_strLastVertexShader = strVertexShader;

			shaderByteCode.Dispose();
		}

		internal virtual int GetShaderIndex(int shader)
		{
			return shader;
		}

		internal virtual void CommitChanges()
		{
		}

		internal virtual void UpdateConstantBuffers()
		{
		}

		internal virtual void BeginPass(int pass)
		{
			// The previous pass and pixel shader name are pushed so nested passes can be unwound
			// by EndPass in reverse order.
			m_stackShaderPass.Push(m_iCurrentPass);
			m_iCurrentPass = pass;
			m_listPixelShaderNames.Push(m_strLastPixelShader);
			UpdateShadersFromCurrentPass();
		}

		internal virtual void EndPass()
		{
			// Must pair with a BeginPass; an extra call pops an empty stack and throws.
			m_iCurrentPass = m_stackShaderPass.Pop();
			m_strLastPixelShader = m_listPixelShaderNames.Pop();
			UpdateShadersFromCurrentPass();
		}

		internal virtual void Begin()
		{
			// Engine shaders are saved before the effect changes them so End can put them back.
			StoreShaders();
			m_iCurrentPass = 0;
			UpdateShadersFromCurrentPass();
			UpdateConstantBuffers();
		}

		internal virtual void StoreShaders()
		{
			m_vertexShaderBasicSolidColorWithNormals = m_re.m_vertexShaderBasicSolidColorWithNormals; //shader11
			m_vertexShaderGSLine = m_re.m_vertexShaderGSLine; //shader11
			m_vertexShaderHairline = m_re.m_vertexShaderHairline; //shader11
			m_vertexShaderMaterial3D = m_re.m_vertexShaderMaterial3D; //shader11
			m_vertexShaderMaterial3DTex = m_re.m_vertexShaderMaterial3DTex; //shader11
			m_vertexShaderPassThrough2D = m_re.m_vertexShaderPassThrough2D; //shader11
			m_vertexShaderPassThrough2DValue = m_re.m_vertexShaderPassThrough2DValue; //shader11
			m_vertexShaderPassThrough2DInstanced = m_re.m_vertexShaderPassThrough2DInstanced; //shader11
			m_vertexShaderPassThrough3DHairline = m_re.m_vertexShaderPassThrough3DHairline; // shader11
			m_vertexShaderPassThrough3DInstanced = m_re.m_vertexShader3DInstancedPosNormalInsColorPosSize; //shader11
			m_vertexShaderPassThrough3DPosColor = m_re.m_vertexShaderPassThrough3DPosColor; //shader11
			m_vertexShaderTexture2D = m_re.m_vertexShaderTexture2D; //shader11
			m_vertexShaderTexture2DInstanced = m_re.m_vertexShaderTexture2DInstanced; //shader11
			m_vertexShaderLast = m_re.m_lastVertexShader; //shader11
			m_vertexShader3DRectsInstanced = m_re.m_vertexShader3DFor2DShapesInstanced; //shader11
			m_vertexShaderVSPosColor3DPasstrough = m_re.m_vertexShaderVSPosColor3DPasstrough; //shader11

			m_pixelShaderMaterial3D = m_re.m_pixelShaderMaterial3D; //shader11
			m_pixelShaderMaterial3DTex = m_re.m_pixelShaderMaterial3DTex; //shader11
			m_pixelShaderPassThrough2D = m_re.m_pixelShaderPassThrough2D; //shader11
			m_pixelShaderPassThrough2DValue = m_re.m_pixelShaderPassThrough2DValue; //shader11
			m_pixelShaderPassThrough3D = m_re.m_pixelShaderPassThrough3D; //shader11
			m_pixelShaderTexture2D = m_re.m_pixelShaderTexture2D; //shader11
			m_pixelShaderTexture3D = m_re.m_pixelShaderTexture3D; //shader11
			m_pixelShaderLast = m_re.m_lastPixelShader; //shader11
			m_pixelShaderClipAndColor3D = m_re.m_pixelShaderClipAndColor3D; //shader11
		}

		internal virtual void RestoreShaders()
		{
			// Null backups are skipped, so an engine shader that was null at Begin keeps whatever
			// value it has now.
			if (m_vertexShaderBasicSolidColorWithNormals != null) //shader11
			{
				m_re.m_vertexShaderBasicSolidColorWithNormals = m_vertexShaderBasicSolidColorWithNormals;
			}


			if (m_vertexShaderGSLine != null) //shader11
			{
				m_re.m_vertexShaderGSLine = m_vertexShaderGSLine;
			}


			if (m_vertexShaderHairline != null) //shader11
			{
				m_re.m_vertexShaderHairline = m_vertexShaderHairline;
			}


			if (m_vertexShaderMaterial3D != null) //shader11
			{
				m_re.m_vertexShaderMaterial3D = m_vertexShaderMaterial3D;
			}


			if (m_vertexShaderMaterial3DTex != null) //shader11
			{
				m_re.m_vertexShaderMaterial3DTex = m_vertexShaderMaterial3DTex;
			}


			if (m_vertexShaderPassThrough2D != null) //shader11
			{
				m_re.m_vertexShaderPassThrough2D = m_vertexShaderPassThrough2D;
			}


			if (m_vertexShaderPassThrough2DValue != null) //shader11
			{
				m_re.m_vertexShaderPassThrough2DValue = m_vertexShaderPassThrough2DValue;
			}

			if (m_vertexShaderPassThrough2DInstanced != null) //shader11
			{
				m_re.m_vertexShaderPassThrough2DInstanced = m_vertexShaderPassThrough2DInstanced;
			}

			if (m_vertexShaderPassThrough3DHairline != null) //shader11
			{
				m_re.m_vertexShaderPassThrough3DHairline = m_vertexShaderPassThrough3DHairline;
			}
			
				if(m_vertexShaderPassThrough3DInstanced !=null) //shader11
			{ 
			m_re.m_vertexShader3DInstancedPosNormalInsColorPosSize =  m_vertexShaderPassThrough3DInstanced;
			}
			
			if(m_vertexShaderPassThrough3DPosColor != null) //shader11
			{ 
			m_re.m_vertexShaderPassThrough3DPosColor = m_vertexShaderPassThrough3DPosColor;
			}


			if (m_vertexShaderTexture2D != null) //shader11
			{
				m_re.m_vertexShaderTexture2D = m_vertexShaderTexture2D;
			}

			if (m_vertexShaderTexture2DInstanced != null) //shader11
			{
				m_re.m_vertexShaderTexture2DInstanced = m_vertexShaderTexture2DInstanced;
			}


			if (m_vertexShader3DRectsInstanced != null) //shader11
			{
				m_re.m_vertexShader3DFor2DShapesInstanced = m_vertexShader3DRectsInstanced;
			}


			if (m_vertexShaderVSPosColor3DPasstrough != null) //shader11
			{
				m_re.m_vertexShaderVSPosColor3DPasstrough = m_vertexShaderVSPosColor3DPasstrough;
			}

			if (m_pixelShaderMaterial3D != null) //shader11
			{
				m_re.m_pixelShaderMaterial3D = m_pixelShaderMaterial3D;
			}

			if (m_pixelShaderMaterial3DTex != null) //shader11
			{
				m_re.m_pixelShaderMaterial3DTex = m_pixelShaderMaterial3DTex;
			}

			if (m_pixelShaderPassThrough2D != null) //shader11
			{
				m_re.m_pixelShaderPassThrough2D = m_pixelShaderPassThrough2D;
			}


			if (m_pixelShaderPassThrough2DValue != null) //shader11
			{
				m_re.m_pixelShaderPassThrough2DValue = m_pixelShaderPassThrough2DValue;
			}


			if (m_pixelShaderPassThrough3D != null) //shader11
			{
				m_re.m_pixelShaderPassThrough3D = m_pixelShaderPassThrough3D;
			}

			if (m_pixelShaderTexture2D != null) //shader11
			{
				m_re.m_pixelShaderTexture2D = m_pixelShaderTexture2D;
			}


			if (m_pixelShaderTexture3D != null) //shader11
			{
				m_re.m_pixelShaderTexture3D = m_pixelShaderTexture3D;
			}


			if (m_pixelShaderClipAndColor3D != null) //shader11
			{
				m_re.m_pixelShaderClipAndColor3D = m_pixelShaderClipAndColor3D;
			}

			// The last-used shaders are cleared so the engine does not assume an effect shader is
			// still bound.
			m_re.m_lastVertexShader = null;
			m_re.m_lastPixelShader = null;
		}

		internal virtual void End()
		{
			RestoreShaders();
			m_iCurrentPass = 0;
		}

		internal virtual void UpdateShadersFromCurrentPass()
		{
		}

		#endregion

		#region Protected Helpers

		public void ClearVariables()
		{
			// Only the variable list is emptied; cached shaders stay compiled.
			if (m_listShaderVariables != null)
			{
				m_listShaderVariables.Clear();
			}
		}

		protected static string ShaderTypeToProfileName(ShaderType type)
		{
			StringBuilder profileNameBuilder = new StringBuilder();
			switch (type)
			{
				case ShaderType.Geometry:
					profileNameBuilder.Append("gs_");
					break;
				case ShaderType.Pixel:
					profileNameBuilder.Append("ps_");
					break;
				case ShaderType.Vertex:
					profileNameBuilder.Append("vs_");
					break;

				default:
				{
					throw new ArgumentException("Unrecognized shader type");
				}
			}

			// Every shader is compiled against the 4_0 profile of its stage, such as "ps_4_0".
			profileNameBuilder.Append("4_0");

			return profileNameBuilder.ToString();
		}

		#endregion

		/// <summary>List of variables to update in next shader use</summary>
		internal List<object> m_listShaderVariables = new List<object>(); //ShaderVariable

		internal class ShaderVariable<T>
		{
			public string Name;
			public T Value;

			public ShaderVariable(string name, T value)
			{
				Name = name;
				Value = value;
			}
		}

		/// <summary>
		/// Stack of current shader pass indexes. make possible updating of shaders for multipass iterating sub items of a parent item that also has multipass execution
		/// </summary>
		internal Stack<int> m_stackShaderPass = new Stack<int>();

		/// <summary>
		/// Keep Track of the pixel shader names that are used at each shader pass
		/// </summary>
		internal Stack<string> m_listPixelShaderNames = new Stack<string>();

		internal string m_strLastPixelShader;
		internal string m_strLastVertexShader;		

		internal string[] m_aPixelShaderNames;
		internal string[] m_aVertexShaderNames;

	}
}
