using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Direct3D9;

namespace ElvaRo.RenderingEngine9
{
    internal partial class LanneRenDirectX9Engine : RenderingEngineBase
    {
        private void createDevice(bool inDX9Decive2)
        {
            // Graphics is being redrawn
            m_VertexBufferIsRebuilt = false;

            if (m_bIsWPFControl)
            {
                //02.03.07
                //Even though 0 w & h are legal values,
                //without this creation of device raises exception.
                //Also, setting 1 as min w & h has no effect in exception.
                if (m_controlD3d.ActualWidth < 1 || m_controlD3d.ActualHeight < 1)
                {
                    return;
                }
            }

            bool isHardware = (m_rendererDeviceType == RendererDeviceType.Hardware);


            CreationParameters cParams = new CreationParameters()
            {
                AntialiasingLevel = m_uiAntiAliasFactor,
                VSync = m_bVSync,
                VSyncNotDiscard = m_bVSyncNotDiscard,
                DeviceTypeRE = this.m_deviceTypeRE,
                DesignMode = m_bDesignMode,
                IsWPFControl = m_bIsWPFControl
            };

            if (!isHardware)
            {
                try
                {
                    this.m_deviceTypeRE = DirectXDeviceType.Software;
                    cParams.DeviceTypeRE = DirectXDeviceType.Software;
                    createDevice(m_controlD3d, cParams, inDX9Decive2);
                }
                catch (Exception e)
                {
                    commonMessage(MessageSeverity.RecoverableError, EngineMessageType.RenderDeviceCreateFailed, EngineMessages.Mnmsia.ToString(), e.ToString(), this, this, DateTime.Now);
                }

                return;
            }

            

                try
                {
                    
                    m_deviceTypeRE = DirectXDeviceType.Hardware;
                    createDevice(m_controlD3d, cParams, inDX9Decive2);
                }
                catch (EngineMessageBoxException excpt)
                {
                    System.Windows.Forms.MessageBox.Show(EngineMessage.getLocalizedMessage<EngineMessageType>(excpt.engineMsg), excpt.MbTitle);
                }
        }

        /// <summary>
        /// Selects multisample type to D3DPRESENT_PARAMETERS
        /// Appendix: http://msdn.microsoft.com/en-us/library/windows/desktop/bb174471.aspx
        /// </summary>
        private uint getMultisampleType(Direct3D direct3D, uint multisampleQuality, out int qualityLevels)
        {
            qualityLevels = 1; // zero would not be an optimal default value
            uint selectedMultisampleType = 0;

            if (direct3D != null)
            {
                Format dsFormat = Format.D16; // depth stencil format
                Format rtFormat = Format.A8R8G8B8; // back buffer format

                bool found = false;
                if (multisampleQuality <= 1)
                {
                    selectedMultisampleType = 0; // MultisampleType.None
                    found = true;
                }
                else
                {
                    for (uint mt = multisampleQuality; mt >= 2; mt--)
                    {
                        if (checkMultisample(dsFormat, rtFormat, (MultisampleType)mt, out qualityLevels, direct3D))
                        {
                            selectedMultisampleType = mt;
                            found = true;
                            if (qualityLevels > 1)
                            {
                                commonMessage(MessageSeverity.Information, EngineMessageType.MultisamplingQualityLevels, EngineMessage.getLocalizedMessage<EngineMessageType>(EngineMessageType.MultisamplingQualityLevels), String.Format(EngineMessages.Mnmsib, qualityLevels), this, null, DateTime.Now);
                            }
                            break;
                        }
                    }
                }

                if (found)
                {
                    return selectedMultisampleType;
                }
                else
                {
                    return 0;
                }
            }

            return multisampleQuality;
        }

        /// <summary>
        /// Free resources fr painter.
        /// </summary>
        /// <param name="outObject"></param>
        public override void unregisterPainter(ref object outObject)
        {
            LanneRenDirectX9Painter l_painter = outObject as LanneRenDirectX9Painter;
            if (l_painter != null)
            {
                lock (lockPainters)
                {
                    int nInd = m_registeredPainters.IndexOf(l_painter);
                    if (0 <= nInd)
                    {
                        m_registeredPainters.RemoveAt(nInd);
                    }

                    if (!l_painter.IsDisposed)
                    {
                        l_painter.internalClearResources();
                    }
                }

                outObject = null;
            }
        }
        /// <summary>
        /// Releases COM interface assigned 'Painter'
        /// </summary>
        /// <param name="outObject"></param>
        public override void unregisterBasePainter(ref object outObject)
        {
            LanneRenDXBasePainter l_painter = outObject as LanneRenDXBasePainter;
            if (l_painter != null)
            {
                lock (lockBasePainters)
                {
                    int nInd = m_registeredBasePainters.IndexOf(l_painter);
                    if (0 <= nInd)
                    {
                        m_registeredBasePainters.RemoveAt(nInd);
                    }
                }

                if (!l_painter.IsDisposed)
                {
                    l_painter.internalClearResources();
                }
                outObject = null;
            }
        }

        public override void releaseExternalImage(object externalImage)
        {
            Surface surface = externalImage as Surface;
            if (surface != null)
            {

                surface.Dispose();
            }
            else
            {
                CachedSurface cachedSurface = externalImage as CachedSurface;
                if (cachedSurface != null)
                {
                    if (cachedSurface.surface != null && !cachedSurface.surface.IsDisposed)
                    {
                        cachedSurface.surface.Dispose();
                        cachedSurface.surface = null;
                    }

                    if (cachedSurface.renderTarget != null &&
                        !cachedSurface.renderTarget.IsDisposed)
                    {
                        cachedSurface.renderTarget.Dispose();
                        cachedSurface.renderTarget = null;
                    }
                }
            }
        }

        public override PointInt getExternalImageSize(object externalImage = null)
        {
            PointInt imgSize= new PointInt();

            if (externalImage != null)
            {
                if (externalImage is int)
                {
                    var tex = m_registeredTextures.findTextureById((int)externalImage);
                    imgSize.X = tex.width;
                    imgSize.Y = tex.height;
                }
                else if (externalImage is Surface)
                {
                    Surface surface = externalImage as Surface;
                    imgSize.X = surface.Description.Width;
                    imgSize.Y = surface.Description.Height;
                }
                else if (externalImage is CachedSurface)
                {
                    CachedSurface cachedSurface = externalImage as CachedSurface;
                    if(cachedSurface.renderTarget != null)
                    {
                        imgSize.X = cachedSurface.renderTarget.Description.Width;
                        imgSize.Y = cachedSurface.renderTarget.Description.Height;
                    }
                    else if (cachedSurface.offscreenSurface != null)
                    {
                        imgSize.X = cachedSurface.offscreenSurface.Description.Width;
                        imgSize.Y = cachedSurface.offscreenSurface.Description.Height;
                    }
                }
            }

            return imgSize;
        }

        public override void setPaletteEnabledState(bool isPaletteEnabled)
        {
            m_IsPrimitiveVerticesPalettedByValue = isPaletteEnabled;
        }
        #region Render function support methods
        //04.09.2008
        private void ChangePaintMode()
        {
            // Render smoothly or not...
            m_activeDevice.SetRenderState(RenderState.MultisampleAntialias, m_uiAntiAliasFactor > 1);
            m_AntiAliasState = (m_uiAntiAliasFactor > 1) ? AntiAliasMode.on : AntiAliasMode.off;

            // Enable or not transparency.
            SetupTransperencyState((int)BlendOperation.Add, (int)Blend.SourceAlpha, (int)Blend.InverseSourceAlpha);
        }

        //04.09.2008
        private void SetupTransperencyState(int blendOperation, int srcBlend, int destBlend)
        {
            // Enable transparency.
            m_activeDevice.SetRenderState(RenderState.AlphaBlendEnable, true);

            // These states are always ok, as it's the same for both transparency methods is on.
            m_activeDevice.SetRenderState(RenderState.BlendOperation, blendOperation);
            m_activeDevice.SetRenderState(RenderState.SourceBlend, srcBlend);
            m_activeDevice.SetRenderState((RenderState)m_destinationBlendState, destBlend);

            if (kUseAlphaForTransparency)
            {
                m_activeDevice.SetRenderState(RenderState.SeparateAlphaBlendEnable, true);
                m_activeDevice.SetRenderState(RenderState.BlendOperationAlpha, BlendOperation.Add);

                m_activeDevice.SetRenderState(RenderState.SourceBlendAlpha, (int)Blend.InverseDestinationAlpha);
                m_activeDevice.SetRenderState(RenderState.DestinationBlendAlpha, (int)Blend.SourceAlphaSaturated);
            }
            else
            {
                m_activeDevice.SetRenderState(RenderState.SeparateAlphaBlendEnable, false);
            }

            // Update transparency states, just for the record.
            lastALPHAblend = srcBlend;
            lastALPHAdest = destBlend;
        }

        /// <summary>
        /// Setup 'style' of the device (mostly Vertex Declarations used).
        /// </summary>
        private void SetupDeviceStyle()
        {
            if (m_vertexDeclFVF != null)
            {
                m_vertexDeclFVF.Dispose();
                m_vertexDeclFVF = null;
            }
            m_vertexDeclFVF = new VertexDeclaration(m_activeDevice, FVFVertex.VertexElements);

            if (m_vertexDeclFXColor != null)
            {
                m_vertexDeclFXColor.Dispose();
                m_vertexDeclFXColor = null;
            }
            m_vertexDeclFXColor = new VertexDeclaration(m_activeDevice, FXColor0FVFVertex.VertexElements);

            if (m_vertexDeclFXColor1 != null)
            {
                m_vertexDeclFXColor1.Dispose();
                m_vertexDeclFXColor1 = null;
            }
            m_vertexDeclFXColor1 = new VertexDeclaration(m_activeDevice, FXColor1FVFVertex.VertexElements);

            if (m_vertexDeclFXColorFullBlend != null)
            {
                m_vertexDeclFXColorFullBlend.Dispose();
                m_vertexDeclFXColorFullBlend = null;
            }
            m_vertexDeclFXColorFullBlend = new VertexDeclaration(m_activeDevice, FXColorFullBlendFVFVertex.VertexElements);

            if (m_vertexColor0SpotFBDecl != null)
            {
                m_vertexColor0SpotFBDecl.Dispose();
                m_vertexColor0SpotFBDecl = null;
            }
            m_vertexColor0SpotFBDecl = new VertexDeclaration(m_activeDevice, FXColor0SpotFBVertex.VertexElements);

            if (m_vertexColor1SpotFBDecl != null)
            {
                m_vertexColor1SpotFBDecl.Dispose();
                m_vertexColor1SpotFBDecl = null;
            }
            m_vertexColor1SpotFBDecl = new VertexDeclaration(m_activeDevice, FXColor1SpotFBVertex.VertexElements);

            if (m_vertexColorFullBlendSpotFBDecl != null)
            {
                m_vertexColorFullBlendSpotFBDecl.Dispose();
                m_vertexColorFullBlendSpotFBDecl = null;
            }
            m_vertexColorFullBlendSpotFBDecl = new VertexDeclaration(m_activeDevice, FXColorFullBlendSpotFBVertex.VertexElements);


            if (m_vertexFXGradientDecl != null)
            {
                m_vertexFXGradientDecl.Dispose();
                m_vertexFXGradientDecl = null;
            }
            m_vertexFXGradientDecl = new VertexDeclaration(m_activeDevice, FXColorGradientFVFVertex.VertexElements);


            if (m_vertexFXGradient3X3Decl != null)
            {
                m_vertexFXGradient3X3Decl.Dispose();
                m_vertexFXGradient3X3Decl = null;
            }
            m_vertexFXGradient3X3Decl = new VertexDeclaration(m_activeDevice, FXColorGradient3X3FVFVertex.VertexElements);

            if (m_vertexFXImageDecl != null)
            {
                m_vertexFXImageDecl.Dispose();
                m_vertexFXImageDecl = null;
            }
            m_vertexFXImageDecl = new VertexDeclaration(m_activeDevice, FXImageFVFVertex.VertexElements);

            if (m_vertexFXGradientRotatedDecl != null)
            {
                m_vertexFXGradientRotatedDecl.Dispose();
                m_vertexFXGradientRotatedDecl = null;
            }
            m_vertexFXGradientRotatedDecl = new VertexDeclaration(m_activeDevice, FXColorGradientRotatedFVFVertex.VertexElements);

            if (m_vertexFXGradientSecondaryDecl != null)
            {
                m_vertexFXGradientSecondaryDecl.Dispose();
            }
            m_vertexFXGradientSecondaryDecl = new VertexDeclaration(m_activeDevice, FXColorGradientFVFVertex.SecondaryVertexElements);

            //Declaration for Bitmaptexture
            VertexElement[] dd = {new VertexElement(0, 0, DeclarationType.Float3, DeclarationMethod.Default,DeclarationUsage.Position, 0),
   new VertexElement(0, sizeof(float) * 3, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.TextureCoordinate, 1),
   new VertexElement(0, sizeof(float) * 6, DeclarationType.Color, DeclarationMethod.Default, DeclarationUsage.Color, 0),
   VertexElement.VertexDeclarationEnd};
            if (m_vertexFillBitmapTexture != null)
            {
                m_vertexFillBitmapTexture.Dispose();
            }
            m_vertexFillBitmapTexture = new VertexDeclaration(m_activeDevice, dd);

            if (m_vertexFXGradientRotated3X3Decl != null)
            {
                m_vertexFXGradientRotated3X3Decl.Dispose();
            }
            m_vertexFXGradientRotated3X3Decl = new VertexDeclaration(m_activeDevice, FXColorGradientRotated3x3FVFVertex.VertexElements);

            // Set the default vertex declaration.
            m_activeDevice.VertexDeclaration = m_vertexDeclFVF;

            if (m_directXline != null)
            {
                m_directXline.Dispose();
            }
            m_directXline = new Line(m_activeDevice);
            m_directXline.Antialias = false;
            m_directXline.Pattern = unchecked((-1));
            m_directXline.PatternScale = 1.0f;
            m_directXline.Width = 1.0f;

            //Cleaning previous font data
            if (m_fontSrings != null)
            {
                m_fontSrings.ClearTextBuffers();
                m_fontSrings.m_dxFonts.Clear();
            }

            m_fontSrings = new DirectXFontBuffers();
            
            if (m_directXSprite != null)
            {
                m_directXSprite.Dispose();
            }
            m_directXSprite = new Sprite(m_activeDevice);

            setupDirectXTextures();

            // Compile shaders...
            ShaderFlags flags = 0;
#if DEBUG
            flags = flags | ShaderFlags.Debug;
#endif
            flags |= ShaderFlags.EnableBackwardsCompatibility;

            //'essential' shaders

            //Create effect from stream
            if (m_gradientFXStream != null)
            {
                m_gradientFXStream.Position = 0;
                m_gradientFX = Effect.FromStream(m_activeDevice, m_gradientFXStream, flags);
            }
            //Create effect from stream
            if (m_gradientFXRotatedStream != null)
            {
                m_gradientFXRotatedStream.Position = 0;
                m_gradientFXRotated = Effect.FromStream(m_activeDevice, m_gradientFXRotatedStream, flags);
            }

            //For 'full-color' polygons, individual surface area colors may overwrite all palette effects (not seach&replace based 'color' declarations).
            if (m_Color1FXStream != null)
            {
                m_Color1FXStream.Position = 0;
                m_Color1FX = Effect.FromStream(m_activeDevice, m_Color1FXStream, flags);
            }
            //Declarationed palette and effects wirk based, with 'color' declarations to be replaced based from 'search and replace' -mechanism
            if (m_Color0FXEffectStream != null)
            {
                m_Color0FXEffectStream.Position = 0;
                m_Color0FXEffect = Effect.FromStream(m_activeDevice, m_Color0FXEffectStream, flags);
            }
            if (m_ColorFullBlendFXStream != null)
            {
                m_ColorFullBlendFXStream.Position = 0;
                m_ColorFullBlendFX = Effect.FromStream(m_activeDevice, m_ColorFullBlendFXStream, flags);
            }

            if (m_Color0SpotFBFXStream != null)
            {
                m_Color0SpotFBFXStream.Position = 0;
                m_Color0SpotFBFX = Effect.FromStream(m_activeDevice, m_Color0SpotFBFXStream, flags);
            }
        }


        /// <summary>
        /// Releases the image render target and the rendering surfaces.
        /// </summary>
        private void releaseDirectXTextures(bool resetSurface9)
        {
            if (resetSurface9 && m_directXImageD3D != null)//In case auto-downscale was set on (in DX9 only).
            {
                m_directXImageD3D.Lock();
                m_directXImageD3D.SetBackBuffer(System.Windows.Interop.D3DResourceType.IDirect3DSurface9, IntPtr.Zero);
                m_directXImageD3D.Unlock();
            }

            if (m_directXImageRenderTarget != null)
            {
                m_directXImageRenderTarget.Dispose();
                m_directXImageRenderTarget = null;
            }

            clearRendereringSurfaces();
        }


        private void clearRendereringSurfaces()
        {
            //Release rendering targets
            if (m_scissoringTTT != null)
            {
                m_scissoringTTT.Dispose();
                m_scissoringTTT = null;
            }
            if (m_dynamGPUtexelStrechTTT_iA != null)
            {
                m_dynamGPUtexelStrechTTT_iA.Dispose();
                m_dynamGPUtexelStrechTTT_iA = null;
            }
        }

        private void clearAuxiliarySurfaces()
        {
            if (m_auxRenderTarget != null)
            {
                m_auxRenderTarget.Dispose();
                m_auxRenderTarget = null;
            }
            if (m_auxDepthStencil != null)
            {
                m_auxDepthStencil.Dispose();
                m_auxDepthStencil = null;
            }
        }




        //01.07.2016
        private bool checkMultisample(Format dsFormat, Format rtFormat, MultisampleType multisampleType, out int qualityLevel, Direct3D direct3D)
        {

            AdapterInformation adapterInfo = null;

            foreach (var ai in direct3D.Adapters)
            {
                if (ai.Adapter == 0)// if it's already the default adapter, we don't need to look any further.
                {
                    adapterInfo = ai;
                    break;
                }
            }


            Result result;
            qualityLevel = 1;
            if (direct3D.CheckDeviceMultisampleType(adapterInfo.Adapter, this.m_deviceTypeForCaps, rtFormat, true, multisampleType, out qualityLevel, out result))
            {
                if (direct3D.CheckDeviceMultisampleType(adapterInfo.Adapter, this.m_deviceTypeForCaps, dsFormat, true, multisampleType, out qualityLevel, out result))
                {
                    return true;
                }
            }
            return false;
        }

        public override void clearPrimitive(ref DXPolygon outPrimitive, PointFloat[] pointsIn, PrimitiveStyle primitiveStyle, bool isPointModeAllowed, bool isPalettePointMode, int[] coloringtIn = null, PointColoringTarget coloringTarget = PointColoringTarget.Off)
        {
            if (pointsIn == null || pointsIn.Length < 1)
            {
                DXPolygon.releasePrimitive(ref outPrimitive);
                return;
            }

            PrimitiveImageStyle imageStyle = primitiveStyle.imageStyle;
            int imageId = primitiveStyle.imageId;

            bool imageScalingInGPU = primitiveStyle.imageScalingInGPU;
            float figureSpacingFraction = primitiveStyle.figureSpacingFraction;
            float figWidthFraction = primitiveStyle.figWidthFraction;
            float bevelTopFraction = primitiveStyle.bevelTopFraction;
            float borderWidth = primitiveStyle.borderWidth;
            int color1In = primitiveStyle.color1;
            int color2In = primitiveStyle.color2;
            int color3In = primitiveStyle.color3;
            int thickLineWidth = primitiveStyle.thickLineWidth;
            int borderColorIn = primitiveStyle.borderColor;
            PrimitiveImageOffset imageOffset = primitiveStyle.imageOffset;
            PrimitiveImageEdgeMode imageEdgeMode = primitiveStyle.imageEdgeMode;
            float imageRotateDegrees = primitiveStyle.imageRotateDegrees;
            bool isBasicShape = false;
            PointColors color1 = (PointColors)color1In;
            PointColors color2 = (PointColors)color2In;
            PointColors color3 = (PointColors)color3In;
            PointColors borderColor = (PointColors)borderColorIn;

            switch (coloringTarget)
            {
                case PointColoringTarget.Color1:
                    if (coloringtIn != null && coloringtIn.Length != 0)
                    {
                        color1 = (PointColors)coloringtIn;
                    }
                    break;
                case PointColoringTarget.Color2:
                    if (coloringtIn != null && coloringtIn.Length != 0)
                    {
                        color2 = (PointColors)coloringtIn;
                    }
                    break;
                case PointColoringTarget.Color3:
                    if (coloringtIn != null && coloringtIn.Length != 0)
                    {
                        color3 = (PointColors)coloringtIn;
                    }
                    break;
                case PointColoringTarget.BorderColor:
                    if (coloringtIn != null && coloringtIn.Length != 0)
                    {
                        borderColor = (PointColors)coloringtIn;
                    }
                    break;
            }


            CustomVertexBuffer dxp;
            if (outPrimitive is CustomVertexBuffer)
            {
                dxp = outPrimitive as CustomVertexBuffer;
            }
            else
            {
                dxp = new CustomVertexBuffer(this);
                outPrimitive = dxp;
            }

            CachedSurface cachedSurface = m_registeredTextures.findTextureById(imageId) as CachedSurface;

            if (imageStyle == PrimitiveImageStyle.PrimitiveEdgeVertexImage)
            {
                //Special case, simply create one quad per point with the image.
                dxp.displayList_type = display_list_type.image_quads;
                dxp.displayList_imageQuads = buildImageQuads(pointsIn, figureSpacingFraction, figWidthFraction, borderWidth, bevelTopFraction, thickLineWidth);

                if (cachedSurface != null && cachedSurface.surface != null)
                {
                    if (dxp.textureId != imageId)
                    {
                        m_registeredTextures.releaseTextureReference(dxp.textureId);
                        dxp.textureId = imageId;
                        cachedSurface.textureId = imageId;
                        m_registeredTextures.addTextureReference(imageId, 1);
                    }
                    dxp.cachedSurface = cachedSurface;
                }
            }
            else
            {
                int pointCount = pointsIn.Length;

                if (((borderWidth <= 0) && (figureSpacingFraction <= 1.0f) && (figWidthFraction <= 1.0f) && isPointModeAllowed) || isPalettePointMode)
                {
                    //Every point is drawn as a single colored vertex.
                    dxp.displayList_type = display_list_type.points;
                    FXColor0FVFVertex[] pointVertices = new FXColor0FVFVertex[pointCount];

                    for (int i = 0; i < pointCount; i++)
                    {
                        pointVertices[i].Color = color1[i];
                        pointVertices[i].X = pointsIn[i].X;
                        pointVertices[i].Y = pointsIn[i].Y;
                    }

                    if (m_useVertexArrays)
                    {
                        dxp.displayList_points = pointVertices;
                    }
                    else
                    {
                        dxp.vertexBuffer = createVertexBuffer(pointVertices);
                    }
                }
                else
                {
                    display_list_type displayListType = display_list_type.vertices;
                    FXColor0FVFVertex[] displayListPoints = null;

                    float borderDisplacementStep = borderWidth + borderWidth;
                    float figHeightFractionBordered = figureSpacingFraction + borderDisplacementStep;
                    float figWidthFractionBordered = figWidthFraction + borderDisplacementStep;

                    dxp.displayList_type = displayListType;

                    switch (imageStyle)
                    {
                        case PrimitiveImageStyle.PrimitiveEdgeVertexPolygon:
                            if (borderWidth > 0)
                            {
                                PointFloat[] l_p = new PointFloat[1];
                                Vector2[] scaledLinePoints;
                                FXColor0FVFVertex[] borderElement = buildPolygonBorderElement(l_p, imageStyle, cachedSurface, imageScalingInGPU, figHeightFractionBordered, figWidthFractionBordered, borderWidth, bevelTopFraction, out scaledLinePoints, (PointColors)0);
                                FXColor0FVFVertex[] shapeElement = buildPolygonShapeElement(l_p, (PointColors)1, (PointColors)2, imageOffset, imageEdgeMode, scaledLinePoints);
                                displayListPoints = generatePrimitiveFromElements(pointsIn, color1, color2, borderColor, borderElement, shapeElement);
                            }
                            else
                            {
                                displayListPoints = buildDXImagePolygonColored(pointsIn, imageStyle, cachedSurface, imageScalingInGPU, figureSpacingFraction, figWidthFraction, borderWidth, bevelTopFraction, color1, color2, imageOffset, imageEdgeMode);
                            }
                            break;
                        case PrimitiveImageStyle.PrimitiveEdgeVertexDiamond:
                            if (borderWidth > 0)
                            {
                                PointFloat[] l_p = new PointFloat[1];
                                Vector2[] scaledLinePoints;
                                FXColor0FVFVertex[] borderElement = buildDiamondBorderElement(l_p, figureSpacingFraction, figWidthFraction, figHeightFractionBordered, figWidthFractionBordered, bevelTopFraction, (PointColors)0, out scaledLinePoints);
                                FXColor0FVFVertex[] shapeElement = buildDXImageDiamondColored(l_p, imageStyle, cachedSurface, imageScalingInGPU, figureSpacingFraction, figWidthFraction, borderWidth, bevelTopFraction, (PointColors)1, (PointColors)2, imageOffset);

                                displayListPoints = generatePrimitiveFromElements(pointsIn, color1, color2, borderColor, borderElement, shapeElement);
                            }
                            else
                            {
                                displayListPoints = buildDXImageDiamondColored(pointsIn, imageStyle, cachedSurface, imageScalingInGPU, figureSpacingFraction, figWidthFraction, borderWidth, bevelTopFraction, color1, color2, imageOffset);
                            }
                            break;
                        case PrimitiveImageStyle.PrimitiveEdgeVertexOHLC:
                            displayListPoints = buildDXImageOHLCColored(pointsIn, figureSpacingFraction, figWidthFraction, borderWidth, bevelTopFraction, color1, color2, borderColor, imageOffset);
                            break;
                        case PrimitiveImageStyle.PrimitiveEdgeVertexCandlestickVolume:
                            displayListPoints = buildDXImageOHLCVCandlestickColored(pointsIn, imageStyle, cachedSurface, imageScalingInGPU, figureSpacingFraction, figWidthFraction, borderWidth, borderColor, bevelTopFraction, color1, color2, imageOffset);
                            break;
                        case PrimitiveImageStyle.PrimitiveEdgeVertexNoImage:
                            if (borderWidth > 0)
                            {
                                PointFloat[] l_p = new PointFloat[1];
                                Vector2[] scaledLinePoints;
                                FXColor0FVFVertex[] borderElement = buildDXImageRectangleColored(l_p, imageStyle, cachedSurface, imageScalingInGPU, figHeightFractionBordered, figWidthFractionBordered, borderWidth, bevelTopFraction, out scaledLinePoints, (PointColors)0);
                                FXColor0FVFVertex[] shapeElement = buildRectangleShapeElement(l_p, imageStyle, cachedSurface, imageScalingInGPU, figureSpacingFraction, figWidthFraction, borderWidth, bevelTopFraction, scaledLinePoints, (PointColors)1, (PointColors)2, imageOffset, imageEdgeMode);

                                displayListPoints = generatePrimitiveFromElements(pointsIn, color1, color2, borderColor, borderElement, shapeElement);
                            }
                            else
                            {
                                displayListPoints = buildDXImageRectangleColored(pointsIn, imageStyle, cachedSurface, imageScalingInGPU, figureSpacingFraction, figWidthFraction, borderWidth, bevelTopFraction, color1, color2, imageOffset, imageEdgeMode);
                            }
                            break;
                        //Wind arrow 
                        case PrimitiveImageStyle.PrimitiveEdgeWindArrow:
                            {
                                System.Collections.Generic.List<ColorPoint> displayPoints = new System.Collections.Generic.List<ColorPoint>();

                                for (int i1 = 0; i1 < pointsIn.Length; i1++)
                                {
                                    ColorPoint[] WindArrow_DisplayList = RenderingEngineBase.buildWindArrow(pointsIn[i1], imageStyle, figureSpacingFraction, figWidthFraction, borderWidth, bevelTopFraction, color1, color2, color3, borderColor, imageRotateDegrees);

                                    displayPoints.AddRange(WindArrow_DisplayList);
                                }
                                ColorPoint[] l_pA = displayPoints.ToArray();

                                int lenA = l_pA.Length;
                                displayListPoints = new FXColor0FVFVertex[lenA];

                                for (int i = 0; i < lenA; i++)
                                {
                                    displayListPoints[i].X = l_pA[i].X;
                                    displayListPoints[i].Y = l_pA[i].Y;
                                    displayListPoints[i].Color = l_pA[i].Color;
                                }
                            }
                            break;
                        case PrimitiveImageStyle.PrimitiveEdgeVertexWindArrow:
                            {
                                System.Collections.Generic.List<ColorPoint> displayPoints = new System.Collections.Generic.List<ColorPoint>();

                                for (int i1 = 0; i1 < pointsIn.Length; i1++)
                                {
                                    ColorPoint[] WindArrow_DisplayList = RenderingEngineBase.buildWindArrow(pointsIn[i1], imageStyle, figureSpacingFraction, figWidthFraction, borderWidth, bevelTopFraction, color1, color2, color3, borderColor, imageRotateDegrees);

                                    displayPoints.AddRange(WindArrow_DisplayList);
                                }
                                ColorPoint[] l_pA = displayPoints.ToArray();

                                int lenA = l_pA.Length;
                                displayListPoints = new FXColor0FVFVertex[lenA];

                                for (int i = 0; i < lenA; i++)
                                {
                                    displayListPoints[i].X = l_pA[i].X;
                                    displayListPoints[i].Y = l_pA[i].Y;
                                    displayListPoints[i].Color = l_pA[i].Color;
                                }
                            }
                            break;
                        case PrimitiveImageStyle.PrimitiveEdgeVertexCircle:
                            displayListPoints = buildCircleVertices(pointsIn, imageStyle, figureSpacingFraction, figWidthFraction, bevelTopFraction, color1In);
                            isBasicShape = true;
                            break;
                        case PrimitiveImageStyle.PrimitiveEdgeVertexRectangle:
                            displayListPoints = buildRectangleVertices(pointsIn, imageStyle, figureSpacingFraction, figWidthFraction, bevelTopFraction, color1In);
                            isBasicShape = true;
                            break;
                        case PrimitiveImageStyle.PrimitiveEdgeVertexEllipse:
                            displayListPoints = buildEllipseVertices(pointsIn, imageStyle, figureSpacingFraction, figWidthFraction, bevelTopFraction, color1In);
                            isBasicShape = true;
                            break;
                        case PrimitiveImageStyle.PrimitiveEdgeVertexSquare:
                            displayListPoints = buildSquareVertices(pointsIn, imageStyle, figureSpacingFraction, figWidthFraction, bevelTopFraction, color1In);
                            isBasicShape = true;
                            break;
                        case PrimitiveImageStyle.PrimitiveEdgeVertexTriangle:
                            displayListPoints = buildTriangleVertices(pointsIn, imageStyle, figureSpacingFraction, figWidthFraction, bevelTopFraction, color1In);
                            isBasicShape = true;
                            break;
                        case PrimitiveImageStyle.PrimitiveEdgeVertexCross:
                            displayListPoints = buildCrossVertices(pointsIn, imageStyle, figureSpacingFraction, figWidthFraction, bevelTopFraction, color1In);
                            isBasicShape = true;
                            break;
                        case PrimitiveImageStyle.PrimitiveEdgeVertexStar:
                            displayListPoints = buildStarVertices(pointsIn, imageStyle, figureSpacingFraction, figWidthFraction, bevelTopFraction, color1In);
                            isBasicShape = true;
                            break;
                        case PrimitiveImageStyle.PrimitiveEdgeVertexRightAngled:
                            displayListPoints = buildDXImageRightAngledColored(pointsIn, figureSpacingFraction, figWidthFraction, bevelTopFraction, color1, color2, borderWidth, borderColor, imageOffset, imageEdgeMode);
                            break;
                        default:
                            break;
                    }

                    if (displayListPoints != null && isBasicShape && coloringTarget == PointColoringTarget.Color1 && color1.Count > 0)
                    {
                        applyPointColors(ref displayListPoints, pointCount, color1);
                    }

                    if (m_useVertexArrays)
                    {
                        dxp.displayList_points = displayListPoints;
                    }
                    else
                    {
                        dxp.vertexBuffer = createVertexBuffer(displayListPoints);
                    }

                    // The basic shape styles come first in the style enumeration.
                    if ((uint)imageStyle <= 6u)
                    {
                        dxp.displayList_type = display_list_type.shapes;
                    }
                    else
                    {
                        dxp.displayList_type = display_list_type.vertices;
                    }
                }
            }

            outPrimitive = dxp;
        }

        private FXColor0FVFVertex[] buildDXImageRightAngledColored(PointFloat[] referencePoints, float spacing, float scaling, float bevelTop, PointColors color1, PointColors color2, float borderThickness, PointColors borderColor, PrimitiveImageOffset imageOffset, PrimitiveImageEdgeMode imageEdgeMode)
        {
            uint[] scatterIndex = null;

            //Build just one scatter image and copy that to all the points in the main loop 
            FXColor0FVFVertex[] l_a = buildScatterStrip(new PointFloat(0, 0), spacing, scaling, bevelTop, 1, 2, borderThickness, 0, imageOffset, imageEdgeMode, out scatterIndex);

            FXColor0FVFVertex[] scaledRightAngledPoints = convertStripToTriangles(l_a, scatterIndex);

            return generatePrimitiveFromElements(referencePoints, color1, color2, borderColor, null, scaledRightAngledPoints);
        }

        private FXColor0FVFVertex[] convertStripToTriangles(FXColor0FVFVertex[] stripVertices, uint[] index)
        {
            List<FXColor0FVFVertex> triangles = new List<FXColor0FVFVertex>((index.Length - 2) * 3);

            for (int i = 2; i < index.Length; i++)
            {
                uint i0 = index[i - 2];
                uint i1 = index[i - 1];
                uint i2 = index[i];

                //Skip degenerate triangles
                if (i0 != i1 && i0 != i2 && i1 != i2)
                {
                    //Keep the winding order of the strip
                    if (i % 2 == 0)
                    {
                        triangles.Add(new FXColor0FVFVertex(stripVertices[i0].X, stripVertices[i0].Y, stripVertices[i0].Color));
                        triangles.Add(new FXColor0FVFVertex(stripVertices[i1].X, stripVertices[i1].Y, stripVertices[i1].Color));
                    }
                    else
                    {
                        triangles.Add(new FXColor0FVFVertex(stripVertices[i1].X, stripVertices[i1].Y, stripVertices[i1].Color));
                        triangles.Add(new FXColor0FVFVertex(stripVertices[i0].X, stripVertices[i0].Y, stripVertices[i0].Color));
                    }
                    triangles.Add(new FXColor0FVFVertex(stripVertices[i2].X, stripVertices[i2].Y, stripVertices[i2].Color));
                }
            }

            return triangles.ToArray();
        }

        private FXColor0FVFVertex[] generatePrimitiveFromElements(PointFloat[] referencePoints, PointColors color1, PointColors color2, PointColors borderColor, FXColor0FVFVertex[] borderElement, FXColor0FVFVertex[] scatterElement)
        {
            FXColor0FVFVertex[] primitiveElements = new FXColor0FVFVertex[referencePoints.Length * ((borderElement != null ? borderElement.Length : 0) + scatterElement.Length)];
            int smaller = 0;

            for (int i = 0; i < referencePoints.Length; i++)
            {
                if (borderElement != null)
                {
                    borderElement.CopyTo(primitiveElements, smaller);
                    //Place border to its point
                    for (int k = smaller; k < smaller + borderElement.Length; k++)
                    {
                        primitiveElements[k].X += referencePoints[i].X;
                        primitiveElements[k].Y += referencePoints[i].Y;
                        primitiveElements[k].Color = borderColor[i];
                    }

                    smaller += borderElement.Length;
                }

                scatterElement.CopyTo(primitiveElements, smaller);
                //Place scatter to its point
                for (int k1 = smaller; k1 < smaller + scatterElement.Length; k1++)
                {
                    primitiveElements[k1].X += referencePoints[i].X;
                    primitiveElements[k1].Y += referencePoints[i].Y;

                    //Marker colors of the element are replaced with the point's colors
                    switch (primitiveElements[k1].Color)
                    {
                        case 0:
                            primitiveElements[k1].Color = borderColor[i];
                            break;
                        case 1:
                            primitiveElements[k1].Color = color1[i];
                            break;
                        case 2:
                            primitiveElements[k1].Color = color2[i];
                            break;
                        default:
                            break;
                    }
                }

                smaller += scatterElement.Length;
            }

            return primitiveElements;
        }
        private void applyPointColors(ref FXColor0FVFVertex[] displayListPoints, int displayListPointCount, PointColors color1)
        {
            //Every point has a certain amount of 'display list points', so we must get that
            int perPointIndices = displayListPoints.Length;
            int perBarIndices = perPointIndices / color1.Count;

            for (int i = 0; i < perPointIndices; i++)
            {
                if (displayListPoints[i].Color != RENDERING_ENGINE_VERTEX_DONT_COLOR)
                {
                    displayListPoints[i].Color = color1[i / perBarIndices];
                }
            }
        }


        private Effect loadEffect(string effectId, out string effectContent, Macro[] defs, out Stream streamUsed, bool stringIdIsStream, string inputStreamId)
        {
            effectContent = String.Empty;
            streamUsed = null;

            ShaderFlags flags = 0;
    #if DEBUG
            flags = flags | ShaderFlags.Debug;
    #endif
            flags |= ShaderFlags.EnableBackwardsCompatibility;

            string id_persthN = m_shaderResourceOwner.GetType().Namespace;

            string idpath;
            Stream memStream;
            if (stringIdIsStream)
            {
                idpath = id_persthN + ".ShadersHLSL." + inputStreamId;

                memStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(idpath);

                Effect ef1 = Effect.FromStream(m_activeDevice, memStream, null, null, null, flags);
                streamUsed = memStream;//We need to remember this (D3DXGetShaderSamplers() call succeeds only if the stream is alive).
                return ef1;
            }

            idpath = id_persthN + ".ShadersHLSL." + effectId;

            using (Stream resHLSL = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(idpath))
            {
                if (resHLSL != null)
                {
                    using (EffectCompiler ec = EffectCompiler.FromStream(resHLSL, defs, null, flags))
                    {
                        streamUsed = ec.CompileEffect(flags);
                    }

                    if (streamUsed != null)
                    {
                        Effect ef2 = Effect.FromStream(m_activeDevice, streamUsed, null, null, null, flags);
                        return ef2;
                    }
                }
            }

            return null;//Effect
        }


        private bool avoidCompilation(int[] fullBlendCount, int[] effectSets)
        {
            if (fullBlendCount == null || effectSets == null)
            {
                return false;
            }

            int coloringSetCount_A = effectSets.Length;
            for (int i = 0; i < coloringSetCount_A; i++)
            {
                if (effectSets[i] > fullBlendCount[i])
                {
                    return false;
                }
            }
            return true;
        }

        private Macro[] getShaderDefinitions(int[] colorCounts)
        {
            Macro[] shaderMacros = new Macro[12];
            int regIx = 34;

            int hlsl_param_color0_reg_cap = colorCounts[0];
            if (hlsl_param_color0_reg_cap < 1)
            {
                hlsl_param_color0_reg_cap = 1;
            }
            shaderMacros[0].Name = "hlsl_param_color0_reg_cap";
            shaderMacros[0].Definition = hlsl_param_color0_reg_cap.ToString();

            shaderMacros[1].Name = "hlsl_color0_reg_0_user_color_loc";
            shaderMacros[1].Definition = ("c" + regIx.ToString());
            regIx += hlsl_param_color0_reg_cap;

            shaderMacros[2].Name = "hlsl_color0_reg_1_user_color_loc";
            shaderMacros[2].Definition = ("c" + regIx.ToString());
            regIx += hlsl_param_color0_reg_cap;



            int hlsl_param_color1_reg_cap = colorCounts[1];
            if (hlsl_param_color1_reg_cap < 1)
            {
                hlsl_param_color1_reg_cap = 1;
            }
            shaderMacros[3].Name = "hlsl_param_color1_reg_cap";
            shaderMacros[3].Definition = hlsl_param_color1_reg_cap.ToString();

            shaderMacros[4].Name = "hlsl_color1_reg_0_user_color_loc";
            shaderMacros[4].Definition = ("c" + regIx.ToString());
            regIx += hlsl_param_color1_reg_cap;

            shaderMacros[5].Name = "hlsl_color1_reg_1_user_color_loc";
            shaderMacros[5].Definition = ("c" + regIx.ToString());
            regIx += hlsl_param_color1_reg_cap;

            shaderMacros[6].Name = "hlsl_color1_reg_2_user_color_loc";
            shaderMacros[6].Definition = ("c" + regIx.ToString());
            regIx += hlsl_param_color1_reg_cap;



            int hlsl_param_color2_reg_cap = colorCounts[2];
            if (hlsl_param_color2_reg_cap < 1)
            {
                hlsl_param_color2_reg_cap = 1;
            }
            shaderMacros[7].Name = "hlsl_param_color2_reg_cap";
            shaderMacros[7].Definition = hlsl_param_color2_reg_cap.ToString();

            shaderMacros[8].Name = "hlsl_color2_user_0_color_loc";
            shaderMacros[8].Definition = "c" + regIx.ToString();
            regIx += hlsl_param_color2_reg_cap;

            shaderMacros[9].Name = "hlsl_color2_user_1_color_loc";
            shaderMacros[9].Definition = "c" + regIx.ToString();
            regIx += hlsl_param_color2_reg_cap;

            shaderMacros[10].Name = "hlsl_color2_user_2_color_loc";
            shaderMacros[10].Definition = "c" + regIx.ToString();
            regIx += hlsl_param_color2_reg_cap;

            shaderMacros[11].Name = "hlsl_color2_user_3_color_loc";
            shaderMacros[11].Definition = "c" + regIx.ToString();
            regIx += hlsl_param_color2_reg_cap;

            return shaderMacros;
        }


        #endregion
    }
}
