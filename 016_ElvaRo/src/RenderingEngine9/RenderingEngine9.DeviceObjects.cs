/*
 * Tears down and rebuilds the Direct3D 9 objects a chart renderer owns: tracked vertex and index
 * buffers, vertex declarations, line and sprite helpers, font buffers, compiled effects, textures,
 * auxiliary and save render targets, the device and the Direct3D object. DestroyObjects releases
 * the device-dependent objects. FreeResources calls it and then releases the effect source
 * streams, the effects, the device and the Direct3D object, in that order. RecreateObjects
 * rebuilds the declarations, helpers and effects on the current device, re-reading each effect
 * from its retained stream. CreateGraphicsDevice picks hardware or software creation,
 * GetCompatibleAntiAliasFactor and IsDeviceMultiSampleOK lower a requested sample count to one
 * adapter 0 accepts, and UpdateRenderStates with SetAlphaBlend applies the multisampling and
 * blending states.
 */
using SharpDX.Direct3D9;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting;
using ShaderFlags = SharpDX.D3DCompiler.ShaderFlags;



namespace ElvaRo.RenderingEngine9
{
    partial class RenderingEngine9 : ElvaRo.RenderingEngine.RenderingEngineBase
    {
        /// <summary>
        /// Frees up index and vertex buffers.<br/>
        /// Sets also graphics device objects to null.<br/>Frees up also texture & palette texture objects.
        /// </summary>
        private void DestroyObjects()
        {
            // Each tracked buffer list is emptied under its own lock, the same lock
            // DisposeIndexBuffer and DisposeVertexBuffer take, so the list cannot change while it
            // is walked. A null list is skipped.
            if (m_listDeviceIndexBuffers != null)
            {
                lock (m_lockListDeviceIndexBuffers)
                {
                    // The count is captured once into i. Null or already disposed entries are
                    // passed over, and the list is cleared only after every entry has been
                    // visited.
                    for (int i = m_listDeviceIndexBuffers.Count, ind = 0; ind < i; ind++)
                    {
                        IndexBufferExt ib = m_listDeviceIndexBuffers[ind];
                        if (ib != null && ib.IsDisposed == false)
                        {
                            ib.DisposeSkipList();
                        }
                    }
                    m_listDeviceIndexBuffers.Clear();
                }
            }

            // Same pattern as the index buffers: each live vertex buffer is disposed, then the
            // list is cleared once.
            if (m_listDeviceVertexBuffers != null)
            {
                lock (m_lockListDeviceVertexBuffers)
                {
                    for (int i = m_listDeviceVertexBuffers.Count, ind = 0; ind < i; ind++)
                    {
                        VertexBufferExt vb = m_listDeviceVertexBuffers[ind];
                        if (vb != null && vb.IsDisposed == false)
                        {
                            vb.DisposeSkipList();
                        }
                    }

                    m_listDeviceVertexBuffers.Clear();
                }
            }

            if (m_dxLine != null)
            {
                DisposeItem( ref m_dxLine);
            }            

            if (m_textRenderingTextureCollection != null)
            {
                // The field is nulled after Dispose, so a repeated DestroyObjects call finds
                // nothing here to release.
                m_textRenderingTextureCollection.Dispose();
                m_textRenderingTextureCollection = null;
            }

            // Font stuff
            if (m_spriteText != null)
            {
                DisposeItem(ref m_spriteText);

            }

            if (m_spriteTextBatch != null)
            {
                DisposeItem(ref m_spriteTextBatch);
            }

            if (m_fontBuffers != null)
            {
                // The font buffers are disposed, their collection is emptied and the field is
                // nulled. Only RecreateObjects creates a new DirectXFontBuffers.
                m_fontBuffers.DisposeAll();
                m_fontBuffers.FontBuffers.Clear();
                m_fontBuffers = null;
            }

            // D9 vertex stuff
            DisposeItem( ref m_vdColored2DVertex);
            // Each vertex declaration is released by reference. These are the fields
            // RecreateObjects rebuilds, so a declaration added there needs a matching release
            // here.
            DisposeItem( ref m_vdFastColored2DVertex);
            DisposeItem( ref m_vdPalettedFastColored2DVertex);
            DisposeItem( ref m_vdFastNotColored2DVertexNotTransformed);
            DisposeItem( ref m_vdNotColored2DVertexNotTransformed);
            DisposeItem( ref m_vdPositionColored);
            DisposeItem( ref m_vdPositionValue);
            DisposeItem( ref m_vdPositionNormalColored);
            DisposeItem( ref m_vdPositionNormalValue);
            DisposeItem( ref m_vdTransformedColoredTextured);
            DisposeItem( ref m_vdPositionNormalTextured);
            DisposeItem( ref m_vdInstanced3DRect);
            DisposeItem( ref m_vdPositionPosInsColor);
            DisposeItem( ref m_vdPositionPosInsColorTex);

            // D9 effect stuff
            DisposeItem( ref m_basicEffect);
            // Only the effects are released here. Their Fxo streams are kept, which is what lets
            // RecreateObjects build them again.
            DisposeItem( ref m_basicEffectPhong);
            DisposeItem( ref m_blurEffect);
            DisposeItem( ref m_intensityEffect2D);
            DisposeItem( ref m_persistentIntensityEffect);
            DisposeItem( ref m_multiColorLineEffect);

            // Releases the render targets and back buffer tied to the current control size, before
            // the textures and palette.
            DestroyResizeRelatedObjects();

            FreeTextures();

            // The list lock is taken only when the list already has entries; that count is read
            // before locking.
            if (m_listDevicesTextures != null && 0 < m_listDevicesTextures.Count)
            {
                lock (m_lockListDeviceTextures)
                {
                    // Each texture is removed from the list before it is disposed, and Count is
                    // re-read on every pass, so the loop ends once the list is empty.
                    while (0 < m_listDevicesTextures.Count)
                    {
                        TextureUVBase tex = m_listDevicesTextures[0];
                        m_listDevicesTextures.RemoveAt(0);
                        if (tex != null && !tex.IsDisposed)
                        {
                            tex.SetEngine(this); // Need to set engine because some texture objects may have destroying engine reference
                            tex.Dispose();
                        }
                    }
                    m_listDevicesTextures.Clear();
                }
            }

            DisposeItem(ref m_paletteTexture);
        }

        /// <summary>
        /// Free backbuffer (WPF) or auxiliary surface (non-WPF), and the save surface.
        /// </summary>
        private void  DestroyResizeRelatedObjects()
        {
            // For WPF, passing true detaches the D3DImage before the back buffer is released.
            // WinForms engines release their auxiliary targets and back buffer without touching
            // any image.
            if (m_bIsWPFControl)
            {
                ReleaseBackBuffer(true);

                // If new d3d9 surface created for last render start back buffer, destroy.
                if (m_lastRenderStartSurface != null && !m_lastRenderStartSurface.IsDisposed)
                {
                    // DisposeItem takes the field by reference. The following check disposes the
                    // surface directly if the field still holds it afterwards.
                    DisposeItem<Surface>(ref m_lastRenderStartSurface);
                    if (m_lastRenderStartSurface != null)
                    {
                        m_lastRenderStartSurface.Dispose();
                    }
                }
            }
            else
            {
                ReleaseAuxSurface();
                // ReleaseBackBuffer calls ReleaseAuxSurface again, which then finds both fields
                // null and does nothing.
                ReleaseBackBuffer(false);
            }
            // The save surface is released for WPF and WinForms engines alike.
            ReleaseSaveSurface();
        }

 

        /// <summary>
        /// Create rendertarget surface for non-WPF charts.
        /// </summary>
        private void CreateResizeRelatedObjects()
        {
            // The auxiliary surface takes precedence: when m_bUseAuxSurface is set, no save
            // surface is created here. When neither flag is set, nothing is created.
            if (m_bUseAuxSurface)
            {
                CreateAuxliaryRenderTargetSurface();
            }
            else if (m_bUseSaveSurface)
            {
                CreateSaveRenderTargetSurface();
            }
        }

        /// <summary>
        /// Free all DirectX 9 resources.
        /// </summary>
        private void FreeResources()
        {
            // Unbind m_imageNew
            if (m_bIsWPFControl && m_imageNew != null)
            {
                // The WPF image is unbound before anything is disposed, so it no longer refers to
                // a surface that is about to be released.
                m_imageNew.Source = null;
            }

            // Device-dependent objects go first. The device and the Direct3D object that created
            // them are disposed further down.
            DestroyObjects();

            // Once these streams are disposed, RecreateObjects (which builds an effect only from a
            // non-null stream) creates no effect until the streams are loaded again.
            if (m_basicEffectFxoStream != null)
            {
                m_basicEffectFxoStream.Dispose();
                m_basicEffectFxoStream = null;
            }
            if (m_blurEffectFxoStream != null)
            {
                m_blurEffectFxoStream.Dispose();
                m_blurEffectFxoStream = null;
            }
            if (m_basicEffectPhongFxoStream != null)
            {
                m_basicEffectPhongFxoStream.Dispose();
                m_basicEffectPhongFxoStream = null;
            }
            if (m_intensityEffect2DFxoStream != null)
            {
                m_intensityEffect2DFxoStream.Dispose();
                m_intensityEffect2DFxoStream = null;
            }
            if (m_persistentIntensityEffectFxoStream != null)
            {
                m_persistentIntensityEffectFxoStream.Dispose();
                m_persistentIntensityEffectFxoStream = null;
            }
            if (m_multiColorLineFxoStream != null)
            {
                m_multiColorLineFxoStream.Dispose();
                m_multiColorLineFxoStream = null;
            }

            // Every effect field is null-checked, so this block does nothing for fields that are
            // already null.
            if (m_basicEffect != null)
            {
                m_basicEffect.Dispose();
                m_basicEffect = null;
            }
            if (m_blurEffect != null)
            {
                m_blurEffect.Dispose();
                m_blurEffect = null;
            }
            if (m_basicEffectPhong != null)
            {
                m_basicEffectPhong.Dispose();
                m_basicEffectPhong = null;
            }
            if (m_intensityEffect2D != null)
            {
                m_intensityEffect2D.Dispose();
                m_intensityEffect2D = null;
            }
            if (m_persistentIntensityEffect != null)
            {
                m_persistentIntensityEffect.Dispose();
                m_persistentIntensityEffect = null;
            }
            if (m_multiColorLineEffect != null)
            {
                m_multiColorLineEffect.Dispose();
                m_multiColorLineEffect = null;
            }
            if (m_currentEffect != null)
            {
                // m_currentEffect is disposed only while IsDisposed is false, and is nulled either
                // way.
                if (!m_currentEffect.IsDisposed)
                {
                    m_currentEffect.Dispose();
                }
                m_currentEffect = null;
            }


            DisposeItem<VertexShader>(ref m_vsIntensityPolar);

            if (m_dxDevice != null)
            {
                // The device is disposed after everything created on it. Only WPF engines are then
                // notified through OnDeviceDestroyed.
                m_dxDevice.Dispose();
                m_dxDevice = null;
                if (m_bIsWPFControl)
                {
                    OnDeviceDestroyed(EventArgs.Empty);
                }
            }

            if (m_bIsWPFControl)
            {
                // WPF engines also zero the stored window handle and dispose m_hWindowWPF, after
                // the device that used it is gone.
                m_iPtrWnd = IntPtr.Zero;
                if (m_hWindowWPF != null)
                {
                    m_hWindowWPF.Dispose();
                    m_hWindowWPF = null;
                }
            }

            if (m_D3D != null)
            {
                // The Direct3D object is released last, after the device it created.
                m_D3D.Dispose();
                m_D3D = null;
            }
        }

        /// <summary>
        /// Create DirectX 9 graphics device.
        /// </summary>
        private void CreateGraphicsDevice(bool cloneEffects)
        {
            // Cleared at the start. Nothing in this method sets it back, so it stays false after
            // the early return for a zero-size WPF control.
            m_bDirectXDLLsInitialized = false;
            // The parent the device was created on: a WinForms control, else the WPF control.
            object controlParent = m_parentControlWinForms ?? m_parentControlWPF;

            if (m_bIsWPFControl)
            {
                // A WPF control narrower or shorter than one unit gets no device. For example, an
                // ActualWidth of 0.5 returns here.
                if (m_parentControlWPF.ActualWidth < 1.0 || m_parentControlWPF.ActualHeight < 1.0)
                {
                    return;
                }
            }

            // Only SoftwareOnlyD9 selects software creation; every other renderer type tries
            // hardware.
            bool useSoftware = m_rendererDeviceType == RenderingDefinitions.RendererDeviceType.SoftwareOnlyD9;

            // The settings copy the current engine fields. The deviceType copied here is
            // overwritten in whichever branch runs below.
            RenderingDefinitions.EngineInitSettings settings = new RenderingDefinitions.EngineInitSettings();
            settings.antiAliasFactor = m_uiAntiAliasFactor;
            settings.waitForVSync = m_bVSync;
            settings.forceDeviceCreateOnResize = m_bForceRecreateDeviceOnResize;
            settings.deviceType = m_deviceTypeRE;
            settings.designMode = m_bDesignMode;
            settings.wpfControl = m_bIsWPFControl;
            


            if (!useSoftware)
            {
                // Any exception from hardware creation is reported as a recoverable engine message
                // carrying the full exception text, and the method returns normally. This method
                // makes no retry with a software device.
                try
                {
                    settings.deviceType = RenderingDefinitions.DeviceType.Hardware;
                    m_deviceTypeRE = RenderingDefinitions.DeviceType.Hardware;
                    CreateGraphicsDeviceCommon(controlParent, settings, cloneEffects);
                }
                catch (Exception ex)
                {
                    EmitEngineMessage(MessageSeverity.RecoverableError, EngineMessageType.RenderDeviceCreateFailed, "Failed to create Hardware device DX9", ex.ToString(), this, this, DateTime.Now);
                }
            }
            else
            {
                // Only EngineException is caught on the software path. Its message type becomes
                // the dialog text and its error description the caption. Any other exception
                // propagates to the caller.
                try
                {
                    settings.deviceType = RenderingDefinitions.DeviceType.Software;
                    m_deviceTypeRE = RenderingDefinitions.DeviceType.Software;
                    CreateGraphicsDeviceCommon(controlParent, settings, cloneEffects);
                }
                catch (ElvaRo.RenderingEngine.EngineException ex)
                {
                    System.Windows.Forms.MessageBox.Show(SharedExtensions.ToString<EngineMessageType>(ex.MessageType), ex.ErrorDescription);
                }
            }

        }

        
        
        /// <summary>
        /// Find the highest anti-alias factor supported by the device, not exceeding the given factor.
        /// </summary>
        /// <param name="d3d"></param>
        /// <param name="factor">Initial anti-alias factor</param>
        /// <returns>Supported anti-alias factor (samples). 0 means no anti-aliasing</returns>
        private uint GetCompatibleAntiAliasFactor(Direct3D d3d, uint factor, out int iAntiAliasLevelCount)
        {
            // Stays 1 when no multisample check is made: factor 0 or 1, or d3d null.
            iAntiAliasLevelCount = 1;
            bool valueSet = false;
            uint value = 0;

            if (d3d != null)
            {
                Format depthFormat = Format.D16;
                Format backBufferFormat = Format.A8R8G8B8;

                // Factors 0 and 1 both mean no anti-aliasing and map to 0. This matches
                // UpdateRenderStates, which enables multisampling only above 1.
                if (factor <= 1)
                {
                    value = 0;
                    valueSet = true;
                }
                else
                {
                    // Counts down from the requested factor to 2. The cast works because
                    // MultisampleType values equal their sample counts. Example: factor 8 on a
                    // device accepting at most 4 samples tries 8, 7, 6 and 5, each fails, and 4 is
                    // returned.
                    for (uint i = factor; 2 <= i; i--)
                    {
                        if (IsDeviceMultiSampleOK(depthFormat, backBufferFormat, (MultisampleType)i, out iAntiAliasLevelCount, d3d))
                        {
                            value = i;
                            valueSet = true;
                            // The quality-level message is emitted only when the accepted sample
                            // count offers more than one level.
                            if (1 < iAntiAliasLevelCount)
                            {
                                EmitEngineMessage(MessageSeverity.Information, EngineMessageType.MultisamplingQualityLevels, SharedExtensions.ToString<EngineMessageType>(EngineMessageType.MultisamplingQualityLevels), string.Format("Multisampling quality levels available: {0}", iAntiAliasLevelCount), this, null, DateTime.Now);
                            }
                            break;
                        }

                    }
                }

                // If no count from factor down to 2 passes, valueSet stays false and 0 is
                // returned. iAntiAliasLevelCount then holds whatever the last check wrote.
                if (valueSet)
                {
                    return value;
                }

                return 0;
            }
           
            // With no Direct3D object nothing can be checked, so the requested factor comes back
            // unchanged.
            return factor;
        }
        public override void DisposeVertexBuffer(ref object buffer)
        {
            // Anything that is not a VertexBufferExt, null included, is ignored and the caller's
            // reference is left as it is.
            VertexBufferExt vb = buffer as VertexBufferExt;
            if (vb != null)
            {
                // List removal and disposal both happen under the list lock. A buffer that is not
                // in the list is still disposed.
                lock (m_lockListDeviceVertexBuffers)
                {
                    int index = m_listDeviceVertexBuffers.IndexOf(vb);
                    if (0 <= index)
                    {
                        m_listDeviceVertexBuffers.RemoveAt(index);
                    }

                    if (!vb.IsDisposed)
                    {
                        vb.DisposeSkipList();
                    }
                }

                // Nulls the caller's variable through the ref parameter.
                buffer = null;
            }
        }

        public override void DisposeIndexBuffer(ref object buffer)
        {
            IndexBufferExt i = buffer as IndexBufferExt;
            if (i != null)
            {
                // Unlike DisposeVertexBuffer, only the list removal holds the lock; disposal
                // happens after the lock is released.
                lock (m_lockListDeviceIndexBuffers)
                {
                    int index = m_listDeviceIndexBuffers.IndexOf(i);
                    if (0 <= index)
                    {
                        m_listDeviceIndexBuffers.RemoveAt(index);
                    }
                }

                if (!i.IsDisposed)
                {
                    i.DisposeSkipList();
                }

                buffer = null;
            }
        }

        public override void DisposeSurface(Object surface)
        {
            // A plain Surface is disposed directly. A TextureUV has its texture and surface
            // disposed and nulled, but its m_surfaceFromTexture is left alone. Any other type is
            // ignored.
            Surface s = surface as Surface;
            if (s != null)
            {
                s.Dispose();
            }
            else
            {
                TextureUV texUV = surface as TextureUV;
                if (texUV != null)
                {
                    if (texUV.m_texture != null && !texUV.m_texture.IsDisposed)
                    {
                        texUV.m_texture.Dispose();
                        texUV.m_texture = null;
                    }

                    if (texUV.m_surface != null && !texUV.m_surface.IsDisposed)
                    {
                        texUV.m_surface.Dispose();
                        texUV.m_surface = null;
                    }
                }
            }
        }

        public override RenderingDefinitions.PointInt GetSurfaceSize(object surface = null)
        {
            // A null or unrecognised argument returns this default-constructed point.
            RenderingDefinitions.PointInt result = new RenderingDefinitions.PointInt();

            if (surface != null)
            {
                // A boxed int is used as a key into m_TextureUVContainer, and the size comes from
                // the stored texture's Width and Height.
                if (surface is int)
                {
                    TextureUVBase tUV = m_TextureUVContainer.GetItem((int)surface);                    
                    result.X = tUV.Width;
                    result.Y = tUV.Height;
                }
                else if (surface is Surface)
                {
                    Surface s = surface as Surface;
                    result.X = s.Description.Width;
                    result.Y = s.Description.Height;
                }
                else if (surface is TextureUV)
                {
                    TextureUV texUV = surface as TextureUV;
                    // For a TextureUV the explicit surface wins. m_surfaceFromTexture is used only
                    // when m_surface is null, and with neither set the default point is returned.
                    if (texUV.m_surface != null)
                    {
                        result.X = texUV.m_surface.Description.Width;
                        result.Y = texUV.m_surface.Description.Height;
                    }
                    else if (texUV.m_surfaceFromTexture != null)
                    {
                        result.X = texUV.m_surfaceFromTexture.Description.Width;
                        result.Y = texUV.m_surfaceFromTexture.Description.Height;
                    }
                }
            }

            return result;
        }

        public override void SetPrimitiveVerticesPalettedByValue(bool v)
        {
            m_IsPrimitiveVerticesPalettedByValue = v;
        }

        /// <summary>
        /// Setup render states.
        /// MultisampleAntialias to true if user used anti-aliasing.
        /// </summary>
        private void UpdateRenderStates()
        {
            // A factor of 0 or 1 turns multisampling off and any larger value turns it on.
            // m_AntiAliasState records the same result.
            m_dxDevice.SetRenderState(RenderState.MultisampleAntialias, m_uiAntiAliasFactor > 1);
            m_AntiAliasState = m_uiAntiAliasFactor > 1 ? RenderingEngineBase.AntialiasState.AntialiasOn: RenderingEngineBase.AntialiasState.AntialiasOff;

            // Set alpha blending op
            SetAlphaBlend((int)BlendOperation.Add, (int)Blend.SourceAlpha, (int)Blend.InverseSourceAlpha);
            
        }

        private void SetAlphaBlend(int op, int sourceBlend, int destBlend)
        {
            // Blending is enabled on every call, and the caller picks the colour equation.
            // Example: Add with SourceAlpha and InverseSourceAlpha gives source × As + destination
            // × (1 − As), so As 0.25 keeps 75% of what was drawn before.
            m_dxDevice.SetRenderState(RenderState.AlphaBlendEnable, true);
            // Set alpha blending op
            m_dxDevice.SetRenderState(RenderState.BlendOperation, op);
            // Set src & dest blending op
            m_dxDevice.SetRenderState(RenderState.SourceBlend, sourceBlend);
            m_dxDevice.SetRenderState(RenderState.DestinationBlend, destBlend);

            // Set separate alpha blend
            if (m_bSeparateAlphaBlendSupported)
            {
                // With separate alpha blending, the alpha channel ignores the caller's factors.
                // SourceAlphaSaturated has an alpha factor of 1, so the result is As × (1 − Ad) +
                // Ad. For example, As 0.5 over Ad 0.5 gives 0.75, and alpha never drops as layers
                // are drawn.
                m_dxDevice.SetRenderState(RenderState.SeparateAlphaBlendEnable, true);

                m_dxDevice.SetRenderState(RenderState.BlendOperationAlpha, BlendOperation.Add);

                m_dxDevice.SetRenderState(RenderState.SourceBlendAlpha, (int)Blend.InverseDestinationAlpha);
                m_dxDevice.SetRenderState(RenderState.DestinationBlendAlpha, (int)Blend.SourceAlphaSaturated);
            }
            else
            {
                // Without support, the alpha channel uses the same factors as colour.
                m_dxDevice.SetRenderState(RenderState.SeparateAlphaBlendEnable, false);
            }
            // Only the colour factors are stored; the operation and the fixed alpha factors are
            // not.
            m_iSourceBlend = sourceBlend;
            m_iDestBlend = destBlend;
        }

        /// <summary>
        /// Destroys old device dependant objects and creates new.
        /// This is done simultaneously with Resetting device.
        /// </summary>
        private void RecreateObjects()
        {
            // Vertex declaration objects
            if (m_vdColored2DVertex != null)
            {
                // Each declaration is disposed before its field is overwritten with one built on
                // the current m_dxDevice.
                m_vdColored2DVertex.Dispose();
                m_vdColored2DVertex = null;
            }

            m_vdColored2DVertex = new VertexDeclaration(m_dxDevice, Colored2DVertexDirectX.VertexElements);

            if (m_vdFastColored2DVertex != null)
            {
                m_vdFastColored2DVertex.Dispose();
                m_vdFastColored2DVertex = null;
            }

            m_vdFastColored2DVertex = new VertexDeclaration(m_dxDevice, FastColored2DVertexDirectX.VertexElements);

            if (m_vdPalettedFastColored2DVertex != null)
            {
                m_vdPalettedFastColored2DVertex.Dispose();
                m_vdPalettedFastColored2DVertex = null;
            }

            m_vdPalettedFastColored2DVertex = new VertexDeclaration(m_dxDevice, FastPaletted2DVertexDirectX.VertexElements);


            if (m_vdFastNotColored2DVertexNotTransformed != null)
            {
                m_vdFastNotColored2DVertexNotTransformed.Dispose();
                m_vdFastNotColored2DVertexNotTransformed = null;
            }

            m_vdFastNotColored2DVertexNotTransformed = new VertexDeclaration(m_dxDevice, FastNotColored2DVertex.VertexElements);

            if (m_vdNotColored2DVertexNotTransformed != null)
            {
                m_vdNotColored2DVertexNotTransformed.Dispose();
                m_vdNotColored2DVertexNotTransformed = null;
            }

            m_vdNotColored2DVertexNotTransformed = new VertexDeclaration(m_dxDevice, NotColored2DVertexDirectX.VertexElements);

            //Normal
            if (m_vdPositionNormalColored != null)
            {
                m_vdPositionNormalColored.Dispose();
                m_vdPositionNormalColored = null;
            }

            m_vdPositionNormalColored = new VertexDeclaration(m_dxDevice, PositionNormalColored.VertexElements);

            if (m_vdPositionNormalValue != null)
            {
                m_vdPositionNormalValue.Dispose();
                m_vdPositionNormalValue = null;
            }

            m_vdPositionNormalValue = new VertexDeclaration(m_dxDevice, PositionNormalValue.VertexElements);

            //Non-normal
            if (m_vdPositionColored != null)
            {
                m_vdPositionColored.Dispose();
                m_vdPositionColored = null;
            }

            m_vdPositionColored = new VertexDeclaration(m_dxDevice, PositionColored.VertexElements);

            if (m_vdPositionValue != null)
            {
                m_vdPositionValue.Dispose();
                m_vdPositionValue = null;
            }

            m_vdPositionValue = new VertexDeclaration(m_dxDevice, PositionValue.VertexElements);

            if (m_vdTransformedColoredTextured != null)
            {
                m_vdTransformedColoredTextured.Dispose();
                m_vdTransformedColoredTextured = null;
            }

            m_vdTransformedColoredTextured = new VertexDeclaration(m_dxDevice, TransformedColoredTextured.VertexElements);

            if (m_vdPositionNormalTextured != null)
            {
                m_vdPositionNormalTextured.Dispose();
                m_vdPositionNormalTextured = null;
            }

            m_vdPositionNormalTextured = new VertexDeclaration(m_dxDevice, PositionNormalTextured.VertexElements);

            if (m_vdInstanced3DRect != null)
            {
                // This field and the two instanced ones below are disposed without being nulled,
                // because the following line overwrites them at once.
                m_vdInstanced3DRect.Dispose();
            }

            m_vdInstanced3DRect = new VertexDeclaration(m_dxDevice, PositionColored.InstancedVertexElements);

            // All three elements read from stream 0: a Float3 position at byte 0, a Float3
            // instance position as texture coordinate 1 at byte 12, and a packed colour at byte
            // 24. Each vertex therefore spans 28 bytes.
            VertexElement[] VertexElements3 = new VertexElement[]
                {
                    // position
                    new VertexElement(0, 0, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Position, 0),

                    // instanced vertex position
                    new VertexElement(0, 12, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.TextureCoordinate, 1),

                    // instanced color
                    new VertexElement(0, 24, DeclarationType.Color, DeclarationMethod.Default, DeclarationUsage.Color, 0),

                    VertexElement.VertexDeclarationEnd
                };

            if (m_vdPositionPosInsColor != null)
            {
                m_vdPositionPosInsColor.Dispose();
            }

            m_vdPositionPosInsColor = new VertexDeclaration(m_dxDevice, VertexElements3);

            // Instanced with color + textured point
            if (m_vdPositionPosInsColorTex != null)
            {
                m_vdPositionPosInsColorTex.Dispose();
            }

            m_vdPositionPosInsColorTex = new VertexDeclaration(m_dxDevice, PositionInstancedTexturedColored.VertexElements);

 
            // Default vertex declaration
            m_dxDevice.VertexDeclaration = m_vdColored2DVertex;
            
            // Line primitive
            if (m_dxLine != null)
            {
                m_dxLine.Dispose();
            }
            
            // The line helper starts aliased, solid and one pixel wide. Pattern -1 sets all 32
            // pattern bits, so every pixel along the line is drawn.
            m_dxLine = new Line(m_dxDevice);
            m_dxLine.Antialias = false;
            m_dxLine.Pattern = -1;
            m_dxLine.PatternScale = 1f;
            m_dxLine.Width = 1f;

            // Font stuff

            if (m_fontBuffers != null)
            {
                // Free old
                m_fontBuffers.DisposeAll();
                m_fontBuffers.FontBuffers.Clear();
            }

            // A fresh DirectXFontBuffers replaces the old one, whose buffers were released just
            // above.
            m_fontBuffers = new DirectXFontBuffers();

            if (m_spriteText != null)
            {
                m_spriteText.Dispose();
            }

            // Only m_spriteText is rebuilt here; m_spriteTextBatch and the text-rendering texture
            // collection that DestroyObjects releases are not.
            m_spriteText = new Sprite(m_dxDevice);

            // Create needed render target surface & depth stencil surface for non-WPF Charts
            CreateResizeRelatedObjects();

            // Pixel and vertex shader effects

            ShaderFlags shaderFlags = 0;

            // Every effect below is compiled with this one flag set.
            shaderFlags |= ShaderFlags.EnableBackwardsCompatibility;

            if (m_basicEffectFxoStream != null)
            {
                // Each stream is rewound before Effect.FromStream, because the same stream is read
                // again on every recreate and would otherwise start where the last read stopped. A
                // null stream leaves its effect field untouched.
                m_basicEffectFxoStream.Position = 0;
                m_basicEffect = Effect.FromStream(m_dxDevice, m_basicEffectFxoStream, shaderFlags);
            }

            if (m_basicEffectPhongFxoStream != null)
            {
                m_basicEffectPhongFxoStream.Position = 0;
                m_basicEffectPhong = Effect.FromStream(m_dxDevice, m_basicEffectPhongFxoStream, shaderFlags);
            }

            if (m_blurEffectFxoStream != null)
            {
                m_blurEffectFxoStream.Position = 0;
                m_blurEffect = Effect.FromStream(m_dxDevice, m_blurEffectFxoStream, shaderFlags);
            }

            if (m_intensityEffect2DFxoStream != null)
            {
                m_intensityEffect2DFxoStream.Position = 0;
                m_intensityEffect2D = Effect.FromStream(m_dxDevice, m_intensityEffect2DFxoStream, shaderFlags);
            }

            if (m_persistentIntensityEffectFxoStream != null)
            {
                m_persistentIntensityEffectFxoStream.Position = 0;
                m_persistentIntensityEffect = Effect.FromStream(m_dxDevice, m_persistentIntensityEffectFxoStream, shaderFlags);
            }

            if (m_multiColorLineFxoStream != null)
            {
                m_multiColorLineFxoStream.Position = 0;
                m_multiColorLineEffect = Effect.FromStream(m_dxDevice, m_multiColorLineFxoStream, shaderFlags);
            }

        }

        /// <summary>
        /// Release back buffer and auxiliary render target (== surfaceAuxRenderTarget).
        /// Used when resetting devices.
        /// </summary>
        private void ReleaseBackBuffer(bool zeroImage)
        {
            // Zero the image source for our D3D image - must be done on WPF D3D image before resetting d3d device!
            if (zeroImage && m_d3dImageWPF != null)
            {
                // Skipped when zeroImage is false or no WPF image exists, which is always the case
                // for WinForms engines.
                ZeroWpfImageBackBuffer();
            }

            // Destroy back buffer surface
            if (m_backBufferSurface != null)
            {
                // Nulled after Dispose, so a second release finds nothing to do.
                m_backBufferSurface.Dispose();
                m_backBufferSurface = null;
            }
            
            // Releasing the back buffer also frees the auxiliary render target and depth stencil.
            ReleaseAuxSurface();
        }

        /// <summary>
        /// ReleaseBackBuffer's WPF image step, in a method of its own: it names a WPF type
        /// (D3DResourceType), which Mono (no PresentationCore) cannot compile, and a WinForms
        /// engine, which holds no image, never calls it.
        /// </summary>
        private void ZeroWpfImageBackBuffer()
        {
            // A D3DImage accepts SetBackBuffer only between Lock and Unlock. Passing IntPtr.Zero
            // detaches the surface the image was presenting.
            m_d3dImageWPF.Lock();
            m_d3dImageWPF.SetBackBuffer(D3DResourceType.IDirect3DSurface9, IntPtr.Zero);
            m_d3dImageWPF.Unlock();
        }

        private void ReleaseAuxSurface()
        {
            // Render target and depth stencil are released as a pair and each field is nulled, so
            // repeated calls do nothing.
            if (m_surfaceAuxRenderTarget != null)
            {
                m_surfaceAuxRenderTarget.Dispose();
                m_surfaceAuxRenderTarget = null;
            }

            if (m_surfaceAuxDepthStencil != null)
            {
                m_surfaceAuxDepthStencil.Dispose();
                m_surfaceAuxDepthStencil = null;
            }
        }
        private void ReleaseSaveSurface()
        {
            // Same pairing for the save render target and its depth stencil.
            if (m_surfaceSaveRenderTarget != null)
            {
                m_surfaceSaveRenderTarget.Dispose();
                m_surfaceSaveRenderTarget = null;
            }

            if (m_surfaceSaveDepthStencil != null)
            {
                m_surfaceSaveDepthStencil.Dispose();
                m_surfaceSaveDepthStencil = null;
            }
        }
        
        private bool IsDeviceMultiSampleOK(Format depthFmt, Format backBufferFmt, MultisampleType multisampleType, out int qualityLevels, Direct3D d3d)
        {
            AdapterInformation adapterInformation = null;

            // Only adapter ordinal 0 is used, and the loop stops at the first match.
            foreach (var m in d3d.Adapters)
            {
                if (m.Adapter == 0)
                {
                    adapterInformation = m;
                    break;
                }
            }

            SharpDX.Result result;
            // Both checks use windowed mode and the m_deviceType field. qualityLevels ends with
            // the value written by the last check that ran.
            qualityLevels = 1;
            // The sample type must be accepted first for the back-buffer format, then for the
            // depth format. Failing either returns false.
            if (d3d.CheckDeviceMultisampleType(adapterInformation.Adapter, m_deviceType, backBufferFmt, true, multisampleType, out qualityLevels, out result))
            {
                if (d3d.CheckDeviceMultisampleType(adapterInformation.Adapter, m_deviceType, depthFmt, true, multisampleType, out qualityLevels, out result))
                {
                    return true;
                }
            }
            return false;
        }
    } // endof class RenderingEngine9
}
