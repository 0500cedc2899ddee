/*
 * Drives the persistent-intensity pixel shaders on a Direct3D 11 engine, using one encode shader
 * or two decode variants. CommitChanges reads effect variables into a 32-byte constant buffer and
 * two palette buffers, and captures up to two input textures. UpdateShadersFromCurrentPass loads
 * the shaders on first use and installs the selected one in the engine. UpdateConstantBuffers
 * binds the buffers and texture views to the pixel stage, and End clears the texture slots.
 * CommitChanges must run before UpdateConstantBuffers, because binding only happens for the fields
 * it fills.
 */
using System;
using System.Collections.Generic;
using SharpDX;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using SharpDX.Mathematics.Interop;
using System.Runtime.InteropServices;
using ElvaRo.Charting;
using ElvaRo.ChartComponents;
using ElvaRo.Diagnostics;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine11;
using ElvaRo.RenderingEngine;
using DictToTextureDict3 = System.Collections.Generic.Dictionary<int, System.Collections.Generic.KeyValuePair<int, ElvaRo.RenderingEngine11.TextureUV>>;
using DictToTextureDict = System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, ElvaRo.RenderingEngine11.TextureUV>>;
using EffectFlags = ElvaRo.RenderingDefinitions.EffectFlags;

namespace ElvaRo.Shaders11
{
internal class ShaderEffectPersistenceIntensity : ShaderEffectBase
{
    /// <summary>
    /// These GPU buffers are created on demand in CommitChanges, released in Dispose and excluded
    /// from serialization.
    /// </summary>
    [NonSerialized]
    internal SharpDX.Direct3D11.Buffer m_bufferCommon = null;
    [NonSerialized]
    internal SharpDX.Direct3D11.Buffer m_bufferPaletteEntryEndY = null;
    [NonSerialized]
    internal SharpDX.Direct3D11.Buffer m_bufferPaletteColors = null;

    /// <summary>
    /// Texture wrappers come from the FirstTexture and SecondTexture variables; their views are
    /// rebuilt on every UpdateConstantBuffers call.
    /// </summary>
    [NonSerialized]
    private TextureUV m_tUV1st = null;
    [NonSerialized]
    private TextureUV m_tUV2nd = null;
    [NonSerialized]
    private ShaderResourceView m_textureShaderView1st = null;
    [NonSerialized]
    private ShaderResourceView m_textureShaderView2nd = null;

    /// <summary>
    /// Pixel-shader resource slots for the two textures, t0 and t1.
    /// </summary>
    private int m_iTexture1ResourceIndex = 0;
    private int m_iTexture2ResourceIndex = 1;

    /// <summary>
    /// Index into m_aPixelShaderNames, taken from the DecodeShaderIndex variable; -1 leaves the
    /// last pixel shader name unchanged.
    /// </summary>
    private int m_iDecodeShaderIndex = -1;
    
    public ShaderEffectPersistenceIntensity(RenderingEngine11.RenderingEngine11 re, EffectFlags effect, bool decode, int[] tableAllocs) : base(re, effect, tableAllocs)
    {
        // Decode mode has two variants, later picked by m_iDecodeShaderIndex (0 gradient, 1
        // uniform); encode mode has only one.
        if (decode)
        {
            m_aPixelShaderNames = new string[] { "PSPersistentIntensityDecodeGradient", "PSPersistentIntensityDecodeUniform" };
        }
        else
        {
            m_aPixelShaderNames = new string[] { "PSPersistentIntensityEncode" };
        }
    }
    protected override void Dispose(bool disposing)
    {    
        base.Dispose(disposing);
        // Device objects are disposed only when disposing is true, but every reference is cleared
        // in both cases; the texture wrappers come from effect variables and are dropped without
        // disposal.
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

    /// <summary>
    /// Shader numbers map straight to indices.
    /// </summary>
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
            return new int[]{ 6 };
        }
    }
    protected override ShaderMacro[] CreateShaderMacrosInt(int[] macroValues)
    {
        return CreateShaderMacros(macroValues);
    }  
          
    /// <summary>
    /// Raises the contour entry count to at least the default 6 and writes that value back into the
    /// caller's array, so 4 becomes 6 while 10 stays 10. The result defines CONTOUR_ENTRY_COUNT for
    /// compilation.
    /// </summary>
    internal static ShaderMacro[] CreateShaderMacros(int[] macroValues)
    {
        int[] allocDefaults = DefaultMacroValues;

        if (macroValues[0] < allocDefaults[0])
        {
            macroValues[0] = allocDefaults[0];
        }

        return new ShaderMacro[]
            {
                new ShaderMacro("CONTOUR_ENTRY_COUNT", macroValues[0].ToString())
            };
    }            
    /// <summary>
    /// Every macro index shares one constraint.
    /// </summary>
    protected override MacroValueConstraint GetMacroValueConstraint(int macroIndex)
    {
        return MacroValueConstraint.LessOrEqual;
    }   

    /// <summary>
    /// Uploaded as raw bytes, so field order and types set the layout the shader reads; the five
    /// 4-byte fields take 20 bytes.
    /// </summary>
    private struct ConstantBuffer
    {
        public float PixelMapMinValue;
        public float PixelMapMaxValue; 	                
        public Int32 ContourPaletteEntryCount;        
        public float PersistentHistoryMagnitudeFactor;
        public float PersistentNewTraceMagnitudeScaled;
    };

    internal override void CommitChanges()
    {
        ConstantBuffer cb = new ConstantBuffer();
               
        // Scalars are read into the struct by ref; the textures and decode index go into fields
        // read later by UpdateConstantBuffers and UpdateShadersFromCurrentPass.
        GetVariableValue<float>("PixelMapMinValue", ref cb.PixelMapMinValue);
        GetVariableValue<float>("PixelMapMaxValue", ref cb.PixelMapMaxValue);        
        GetVariableValue<Int32>("ContourPaletteEntryCount", ref cb.ContourPaletteEntryCount);
        GetVariableValue<float>("PersistentHistoryMagnitudeFactor", ref cb.PersistentHistoryMagnitudeFactor);
        GetVariableValue<float>("PersistentNewTraceMagnitudeScaled", ref cb.PersistentNewTraceMagnitudeScaled);        
        GetVariableValue<TextureUV>("FirstTexture", ref m_tUV1st);
        GetVariableValue<TextureUV>("SecondTexture", ref m_tUV2nd);        
        GetVariableValue<int>("DecodeShaderIndex", ref m_iDecodeShaderIndex);
        
         // Direct3D 11 constant buffer sizes must be multiples of 16, so the 20-byte struct gets a
         // 32-byte buffer; it is created once and refreshed by UpdateSubresource on each call.
         int lenBytes = 32;
         if (m_bufferCommon == null) m_bufferCommon = new SharpDX.Direct3D11.Buffer(m_re.m_device, lenBytes, ResourceUsage.Default, BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, lenBytes);                   
         m_re.m_context.UpdateSubresource(ref cb, m_bufferCommon);          

        // Each end value goes into the X component of its own 16-byte vector, matching
        // constant-buffer array packing where every element starts a new register; for example, 6
        // values need 96 bytes.
        float[] aValue = GetArrayVariable<float>("ContourPaletteEntryEndValue");
        int colCount = aValue.Length;
        RawVector4[] rvEndY = new RawVector4[colCount];
        for (int i = 0; i < colCount; i++)
        {
            rvEndY[i].X = aValue[i];
        }
        
        lenBytes = Marshal.SizeOf(new RawVector4()) * rvEndY.Length;

        // An empty array skips the update, so any earlier buffer keeps its old contents and is
        // still bound later.
        if (0 < lenBytes)
        {
            // The buffer is reallocated only when it is too small, so it may be larger than the
            // current data; it is dynamic and CPU-writable for UpdateCpuWritableBuffer.
            if (m_bufferPaletteEntryEndY == null || m_bufferPaletteEntryEndY.Description.SizeInBytes < lenBytes)
            {
                if (m_bufferPaletteEntryEndY != null) m_bufferPaletteEntryEndY.Dispose();
                m_bufferPaletteEntryEndY = new SharpDX.Direct3D11.Buffer(m_re.m_device, lenBytes, ResourceUsage.Dynamic, BindFlags.ConstantBuffer, CpuAccessFlags.Write, ResourceOptionFlags.None, lenBytes);               
            }
            m_re.UpdateCpuWritableBuffer<RawVector4>(m_bufferPaletteEntryEndY, rvEndY);
        }

        RawColor4[] aValues = GetArrayVariable<RawColor4>("ContourPaletteEntryColor"); 
        // Colors are already 16 bytes each, so they are uploaded without repacking, under the same
        // reuse rule as the end values.
        lenBytes = Marshal.SizeOf(new RawColor4()) * aValues.Length;
        
        if ( 0 < lenBytes)
        {            
            if (m_bufferPaletteColors == null || m_bufferPaletteColors.Description.SizeInBytes < lenBytes)
            {
                if (m_bufferPaletteColors != null) m_bufferPaletteColors.Dispose();
                m_bufferPaletteColors = new SharpDX.Direct3D11.Buffer(m_re.m_device, lenBytes, ResourceUsage.Dynamic, BindFlags.ConstantBuffer, CpuAccessFlags.Write, ResourceOptionFlags.None, lenBytes);                
            }           
            m_re.UpdateCpuWritableBuffer<RawColor4>(m_bufferPaletteColors, aValues);
        }        
    }
    /// <summary>
    /// Looks up each buffer's register through reflection of the last selected pixel shader, and
    /// falls back to b12, b5 and b6 when there is no reflection or the lookup throws.
    /// </summary>
    internal override void UpdateConstantBuffers()
    {
        Dictionary<string, PixelShader> dictShader;        

        m_dictPassContainerPS.TryGetValue(m_iCurrentPass, out dictShader);
        // Nothing is bound when the current pass has no loaded shaders.
        if (dictShader != null && 0 < dictShader.Count)
        {
            PixelShader ps = dictShader[m_strLastPixelShader];
            SharpDX.D3DCompiler.ShaderReflection sr = m_dictSR[m_strLastPixelShader];

            if (ps != null)   
            {                 
                if (m_bufferCommon != null)
                {
                    int bindPoint = 12; //B12 is default, else try get info from reflected variable
                    if (sr != null)                    
                    {
                        try
                        {
                            bindPoint = sr.GetResourceBindingDescription("ConstantBufferPerShader").BindPoint;
                        }
                        catch
                        {
                            bindPoint = 12;
                        }
                    }
                    // A negative reflected bind point skips binding.
                    if (0 <= bindPoint)
                    {
                        m_re.m_context.PixelShader.SetConstantBuffer(bindPoint, m_bufferCommon);
                    }
                }
                if (m_bufferPaletteEntryEndY != null)
                {
                    int bindPoint = 5;
                    if (sr != null)
                    {
                        try
                        {
                            bindPoint = sr.GetResourceBindingDescription("ContourPaletteEntryEndValue_buffer").BindPoint;
                        }
                        catch
                        {
                            bindPoint = 5;
                        }
                    }
                    if (0 <= bindPoint)
                    {
                        m_re.m_context.PixelShader.SetConstantBuffer(bindPoint, m_bufferPaletteEntryEndY);
                    }
                }
                if (m_bufferPaletteColors != null)
                {
                    int bindPoint = 6;
                    if (sr != null)
                    {
                        try
                        {
                            bindPoint = sr.GetResourceBindingDescription("ContourPaletteEntryColor_buffer").BindPoint;
                        }
                        catch
                        {
                            bindPoint = 6;
                        }
                    }
                    if (0 <= bindPoint)
                    {
                        m_re.m_context.PixelShader.SetConstantBuffer(bindPoint, m_bufferPaletteColors);
                    }
                }
                
                // Views are rebuilt on every call so they follow the current texture, including
                // one swapped in by a multisample conversion.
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
            }            
            else
            {
                // A shader stored as null under the selected name is treated as an error.
                throw new Exception("No shader");
            }
        }
    }  

    /// <summary>
    /// Builds a single-mip 2D view in the texture's own format and disposes the previous view
    /// passed by ref. A multisampled texture is first converted by the engine and written back into
    /// texUV, so later calls see the single-sample texture and skip the conversion.
    /// </summary>
    private void CreateTextureView(TextureUV texUV, ref ShaderResourceView srv)
    {
        ShaderResourceViewDescription descr;

        descr = new ShaderResourceViewDescription();
        descr.Buffer.ElementCount = 1;
        descr.Buffer.ElementOffset = 0;
        descr.Buffer.ElementWidth = 4;
        descr.Buffer.FirstElement = 0;
        
        ShaderResourceView textureSRV = srv;
        Texture2D tex = texUV.m_texture;

        if (1 < tex.Description.SampleDescription.Count)
        {
            m_re.ConvertMultiSampleToNonMS(ref tex);
            descr.Dimension = ShaderResourceViewDimension.Texture2D;
            texUV.m_texture = tex;
        }
        else
        {
            descr.Dimension = ShaderResourceViewDimension.Texture2D;
        }
        descr.Format = tex.Description.Format;
        descr.Texture2D.MipLevels = 1;
        descr.Texture2D.MostDetailedMip = 0;

        if (textureSRV != null) textureSRV.Dispose();
        textureSRV = new ShaderResourceView(m_re.m_device, tex, descr);
        
        srv = textureSRV;
    }

    internal override void UpdateShadersFromCurrentPass()
    {                
        // Shaders load once, on first use: index 0 always, and index 1 only in decode mode, where
        // two names exist.
        if (m_dictPassContainerPS.Keys.Count < 1)
        {
            LoadPixelShader(0); 
            if (m_aPixelShaderNames.Length == 2) LoadPixelShader(1);
        }

        // In decode mode, 0 selects the gradient shader and 1 the uniform one.
        if (0<=m_iDecodeShaderIndex) m_strLastPixelShader = m_aPixelShaderNames[m_iDecodeShaderIndex];

       Dictionary<string, PixelShader> dictShader;
       m_dictPassContainerPS.TryGetValue(m_iCurrentPass, out dictShader);
       if (dictShader != null && 0 < dictShader.Count)
       {           
           // The same shader goes into both engine slots, so either 2D draw path runs this effect.
           m_re.m_pixelShaderPassThrough2D = dictShader[m_strLastPixelShader]; 
           m_re.m_pixelShaderTexture2D = dictShader[m_strLastPixelShader];                      
        }  
    }  
    /// <summary>
    /// After the base cleanup, clears t0 and t1 so the textures are no longer bound as pixel-shader
    /// inputs; only slots whose wrapper is present and not disposed are cleared.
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
