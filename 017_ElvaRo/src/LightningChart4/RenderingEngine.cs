/*
 * Turns one Primitive into Direct3D 11 pipeline state and a draw call, and fills the constant
 * buffers that hold per-primitive color arrays. RenderPrimitive resolves the primitive and the
 * axis properties that apply to it. It then picks geometry, vertex and pixel shaders from the
 * topology, the arrow shape and whichever per-vertex arrays are present, uploads graphics
 * constants, and either returns early or hands the primitive to PrimitiveRenderingHasBeenDrawn.
 * Each shader, layout and sampler bind is checked against a _Current* cache field, so the device
 * is called only when the binding actually changes. UpdateDataFloat and UpdateDataInt pack arrays
 * into float4 constant buffers and bind them to the same slots on the vertex and pixel stages.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.Mathematics.Interop;
using System;
using Buffer = SharpDX.Direct3D11.Buffer;
using Color4 = SharpDX.Color4;

namespace LightningChart4
{
    /// <summary>
    /// The main rendering module in which the drawing functions are performed
    /// </summary>
    internal partial class RenderingEngine : RenderingEngineBase, IRenderingEngine
    {

        /// <summary>
        /// Applies given states and issues actual rendering function.
        /// </summary>
        /// <param name="primitive">Class instance containing all required information about a graphics to render.</param>
        public override void RenderPrimitive(Primitive primitive)
        {
            // Resolves the primitive to its rendering-side state. A null result means there is
            // nothing to draw, so the method returns before any device state or constant field has
            // been touched.
            PrimitiveRendering prim = GetPrimitiveRendering(primitive);
            if (prim == null)
                return;

            // Both early returns happen before the try block, so the finally cleanup and the
            // closing color reset do not run for them.
            if (!PrimitiveRenderingIsValid(prim))
                return;

            // Axis properties come from one of two sources. A non-negative Axis2DId asks the chart
            // for that axis; otherwise the instance-wide _AxisProps is used. usingLocalAxisProps
            // stays false only when Axis2DId is negative and _AxisProps is already null, so
            // _AxisProps is null after every call that enters the try block.
            XYAxisProps axisProps = null;
            bool usingLocalAxisProps = false;
            if (0 <= prim.Axis2DId)
            {
                // The as cast yields null when the chart's props are not XYAxisProps.
                // usingLocalAxisProps is still set, so the finally block still clears _AxisProps,
                // and the texture path below is skipped because axisProps is null.
                axisProps = _ChartRendering.GetAxisProps(prim.Axis2DId) as XYAxisProps;
                usingLocalAxisProps = true;
            }
            else if (_AxisProps != null)
            {
                axisProps = _AxisProps;
                usingLocalAxisProps = true;
            }

            // Set only when the texture path binds a sampler and shader resources. The finally
            // block reads it to know whether those bindings must be released.
            bool psSetLocal = false;
            try
            {
                #region Shader setup
                // geometryShader records whether a geometry shader should stay bound for this
                // draw; the check after the shader selection unbinds any geometry shader when it
                // is false. geometryPixelShader records that the arrow branch already chose a
                // vertex shader, so the default branch further down leaves it in place.
                bool geometryShader = false;
                bool  geometryPixelShader = false;
                if (_TextureManager != null)
                {
                    // Point markers get the points geometry shader only when the texture manager
                    // reports a marker size above zero and the current surface-colors vertex
                    // shader carries one of the two circle debug names. If GetValue returns false,
                    // or the size is 0, the flag stays false.
                    float markerSizePx = 0f;
                    if (_TextureManager.GetValue<float>("DataPointMarkerSize", ref markerSizePx))
                        geometryShader = 0f < markerSizePx && _VertexShaderSurfaceColors != null && (_VertexShaderSurfaceColors.DebugName == "Circles" || _VertexShaderSurfaceColors.DebugName == "Outline Circles");
                }

                // The bool flags are stored as 1 or 0 ints. These per-primitive offsets go into
                // the CPU-side constant struct; both branches below later call
                // UpdateGraphicsConstants with this struct already filled.
                _CB_TransformsAndColors.InvertX = prim.InvertX ? 1 : 0;
                _CB_TransformsAndColors.InvertY = prim.InvertY ? 1 : 0;
                _CB_TransformsAndColors.OffsetX = prim.OffsetX;
                _CB_TransformsAndColors.OffsetY = prim.OffsetY;
                _CB_TransformsAndColors.OffsetZ = prim.OffsetZ;

                // The two top-level branches handle point lists the same way and differ only for
                // thick lines with adjacency. With point sizes present,
                // SetUpArrayOfPointSizesScenario chooses the shaders and reports its choice
                // through the two ref flags. Without point sizes, ArrowShape decides.
                if (prim.ArrayOfPointSizes != null)
                {
                    // Point lists are handled only when a texture manager exists, because
                    // geometryShader was derived from its marker size. The cache field is updated
                    // together with each Set call; if one changed without the other, later
                    // comparisons would skip a needed bind.
                    if (prim.PrimitiveTopology == PrimitiveTopology.PointList && _TextureManager != null)
                    {
                        if (geometryShader)
                        {
                            if (_CurrentGeometryShader != _GeometryShaderPoints)
                            {
                                _D3DDeviceContext.GeometryShader.Set(_GeometryShaderPoints);
                                _CurrentGeometryShader = _GeometryShaderPoints;
                            }
                        }
                        else
                        {
                            if (_CurrentGeometryShader != null)
                            {
                                _D3DDeviceContext.GeometryShader.Set(null);
                                _CurrentGeometryShader = null;
                            }
                        }
                    }
                    else if (prim.PrimitiveTopology == PrimitiveTopology.LineListWithAdjacency && 1f < prim.LineWidth && prim.ArrayOfPointSizes != null && prim.ArrayOfPointSizes.Length != 0)
                        SetUpArrayOfPointSizesScenario(prim, ref geometryShader, ref geometryPixelShader);
                }
                else
                {
                    if (prim.PrimitiveTopology == PrimitiveTopology.PointList && _TextureManager != null)
                    {
                        if (geometryShader)
                        {
                            if (_CurrentGeometryShader != _GeometryShaderPoints)
                            {
                                _D3DDeviceContext.GeometryShader.Set(_GeometryShaderPoints);
                                _CurrentGeometryShader = _GeometryShaderPoints;
                            }
                        }
                        else
                        {
                            if (_CurrentGeometryShader != null)
                            {
                                _D3DDeviceContext.GeometryShader.Set(null);
                                _CurrentGeometryShader = null;
                            }
                        }
                    }
                    else if (prim.PrimitiveTopology == PrimitiveTopology.LineListWithAdjacency && 1f < prim.LineWidth && prim.VerticesFloat3Array != null && prim.VerticesFloat3Array.Length != 0)
                    {
                        // The Line shape uses the thick-lines geometry shader with the arrow-lines
                        // vertex shader. Setting geometryPixelShader keeps the default branch from
                        // replacing that vertex shader.
                        if (prim.ArrowShape == ArrowShape.Line)
                        {
                            geometryShader = true;
                            geometryPixelShader = true;

                            if (_CurrentGeometryShader != _GeometryShaderThickLines)
                            {
                                _D3DDeviceContext.GeometryShader.Set(_GeometryShaderThickLines);
                                _CurrentGeometryShader = _GeometryShaderThickLines;
                            }

                            if (_CurrentVertexShader != _VertexShaderArrowLines)
                            {
                                _D3DDeviceContext.VertexShader.Set(_VertexShaderArrowLines);
                                _CurrentVertexShader = _VertexShaderArrowLines;
                            }
                        }
                        else if (prim.ArrowShape == ArrowShape.AI)
                        {
                            // AI arrows rebuild the arrow-shape constants through
                            // Update_CB_ArrowShape only when LineWidth differs from the cached
                            // _ArrowShapeLineWidth. Otherwise the existing buffer is rebound at
                            // geometry slot 12. A width of 0 or below skips both steps.
                            geometryShader = true;
                            geometryPixelShader = true;

                            if (0f < prim.LineWidth)
                            {
                                if (_ArrowShapeLineWidth != prim.LineWidth)
                                    Update_CB_ArrowShape(prim.LineWidth, false);
                                else
                                    _D3DDeviceContext.GeometryShader.SetConstantBuffer(12, _Buffer_CB_GeometryShaderArrowShape);
                            }
                            // With multisampling on, the MS variant of the arrow geometry shader
                            // is chosen; otherwise the point-based variant is used.
                            if (_MultiSampling)
                            {
                                if (_CurrentGeometryShader != _GeometryShaderArrowMS)
                                {
                                    _D3DDeviceContext.GeometryShader.Set(_GeometryShaderArrowMS);
                                    _CurrentGeometryShader = _GeometryShaderArrowMS;
                                }
                            }
                            else
                            {
                                if (_CurrentGeometryShader != _GeometryShaderArrowPoints)
                                {
                                    _D3DDeviceContext.GeometryShader.Set(_GeometryShaderArrowPoints);
                                    _CurrentGeometryShader = _GeometryShaderArrowPoints;
                                }
                            }

                            if (_CurrentVertexShader != _VertexShaderArrowLines)
                            {
                                _D3DDeviceContext.VertexShader.Set(_VertexShaderArrowLines);
                                _CurrentVertexShader = _VertexShaderArrowLines;
                            }
                        }
                    }
                }

                #endregion

                // The texture path runs only when axis properties exist and
                // checkAndHandleClippingRect returns false. Every other case takes the else
                // branch, which chooses shaders from the primitive's own arrays.
                if (axisProps != null && !checkAndHandleClippingRect(axisProps))
                {
                    psSetLocal = true;

                    #region Necessary (local) pixel shader switch

                    // preciseInterpolation later selects an anisotropic sampler instead of
                    // MinMagMipLinear. colorArray selects pixel texture slot 7 instead of 0, and
                    // the pixel shader that reads the color array.
                    bool preciseInterpolation = false;
                    bool colorArray = axisProps.ArrayOfColorValues != null;

                    // Point grids always use precise interpolation and the point-grid texture
                    // pixel shader. The vertex shader depends on instancing and depth offset.
                    if (prim.PrimitiveType == PrimitiveRendering.PrimitiveTypeEnum.PointGrid)
                    {
                        preciseInterpolation = true;
                        // An instanced grid with zero depth offset uses the bar vertex layout and
                        // the antialiased indexed-colors vertex shader. Any other grid uses the
                        // point-grid vertex shader with whatever input layout is current.
                        if (0 < prim.InstanceCount && prim.OffsetZ == 0f)
                        {
                            if (_CurrentInputLayout != _InputLayoutBarVertices)
                            {
                                _D3DDeviceContext.InputAssembler.InputLayout = _InputLayoutBarVertices;
                                _CurrentInputLayout = _InputLayoutBarVertices;
                            }
                            _CB_TransformsAndColors.Color = new RawColor4(1f, 1f, 1f, 1f);
                            SetPointPixelSize(geometryShader);
                            if (_CurrentVertexShader != _VertexShaderIndexedColorsMultiAntiAliased)
                            {
                                _D3DDeviceContext.VertexShader.Set(_VertexShaderIndexedColorsMultiAntiAliased);
                                _CurrentVertexShader = _VertexShaderIndexedColorsMultiAntiAliased;
                            }
                        }
                        else
                        {
                            if (_CurrentVertexShader != _VertexShaderPointGrid)
                            {
                                _D3DDeviceContext.VertexShader.Set(_VertexShaderPointGrid);
                                _CurrentVertexShader = _VertexShaderPointGrid;
                            }
                        }

                        if (_CurrentPixelShader != _PixelShaderPointGridByTexture)
                        {
                            _D3DDeviceContext.PixelShader.Set(_PixelShaderPointGridByTexture);
                            _CurrentPixelShader = _PixelShaderPointGridByTexture;
                        }

                        // The count is 0 when the axis has no color values, so the shader sees an
                        // empty array.
                        _CB_TransformsAndColors.ArrayOfIndividualIntegralColorsCount = axisProps.ArrayOfColorValues != null ? axisProps.ArrayOfColorValues.Length : 0;
                        _CB_TransformsAndColors.ColorIntensity = axisProps.ColorIntensity;
                        _CB_TransformsAndColors.Color = new RawColor4(1f, 1f, 1f, 1f);
                        SetPointPixelSize(geometryShader);

                        // With circular reduction on, its equation buffer is bound at slot 10 on
                        // both stages, because the grid shaders may read it in either stage.
                        if (_CircularReduction)
                        {
                            _D3DDeviceContext.VertexShader.SetConstantBuffer(10, _Buffer_CB_CircularEquationHolder);
                            _D3DDeviceContext.PixelShader.SetConstantBuffer(10, _Buffer_CB_CircularEquationHolder);
                        }
                    }
                    else
                    {
                        // A non-grid texture draw uses the instanced texture vertex shader when
                        // InstanceCount is positive. Otherwise it uses the plain texture vertex
                        // shader.
                        if (0 < prim.InstanceCount)
                        {
                            if (_CurrentVertexShader != _VertexShaderTextureInstanced)
                            {
                                _D3DDeviceContext.VertexShader.Set(_VertexShaderTextureInstanced);
                                _CurrentVertexShader = _VertexShaderTextureInstanced;
                            }
                        }
                        else if (_CurrentVertexShader != _VertexShaderTexture)
                        {
                            _D3DDeviceContext.VertexShader.Set(_VertexShaderTexture);
                            _CurrentVertexShader = _VertexShaderTexture;

                            // The texture input layout is set only inside this branch, when the
                            // plain texture shader was just switched in. If that shader was
                            // already current, the existing layout is kept as is.
                            if (_CurrentInputLayout != _InputLayoutTexture)
                            {
                                _D3DDeviceContext.InputAssembler.InputLayout = _InputLayoutTexture;
                                _CurrentInputLayout = _InputLayoutTexture;
                            }
                        }

                        // The pixel shader that reads the color array is used only when the axis
                        // supplies color values; otherwise the plain texture pixel shader is used.
                        if (colorArray)
                        {
                            if (_CurrentPixelShader != _PixelShaderTextureWithColors)
                            {
                                _D3DDeviceContext.PixelShader.Set(_PixelShaderTextureWithColors);
                                _CurrentPixelShader = _PixelShaderTextureWithColors;
                            }
                        }
                        else
                        {
                            if (_CurrentPixelShader != _PixelShaderTexture)
                            {
                                _D3DDeviceContext.PixelShader.Set(_PixelShaderTexture);
                                _CurrentPixelShader = _PixelShaderTexture;
                            }
                        }
                    }

                    // process image source
                    ElvaRo.RenderingEngine.RenderingEngineBase.SafeDispose(ref _TextureColorView);
                    _D3DDevice.CheckFormatSupport(axisProps.SourceTexture.Description.Format);
                    // The view is described as a single-mip 2D view over the source texture's own
                    // format. Dimension, Format and the Texture2D fields are filled in below, once
                    // the final source texture is known.
                    ShaderResourceViewDescription sourceViewDesc = new ShaderResourceViewDescription() { Buffer = { ElementCount = 1, ElementOffset = 0, ElementWidth = colorArray ? 1 : 4, FirstElement = 0 } };
                    Texture2D d3dsource = axisProps.SourceTexture;
                    // A source with more than one sample per pixel is replaced through
                    // ResolveMSAATexture, which works on d3dsource by ref. The result is stored
                    // back in axisProps.SourceTexture, so the axis keeps the texture that was
                    // actually viewed.
                    if (1 < d3dsource.Description.SampleDescription.Count)
                    {
                        ResolveMSAATexture(ref d3dsource);
                        sourceViewDesc.Dimension = ShaderResourceViewDimension.Texture2D;
                        axisProps.SourceTexture = d3dsource;
                    }
                    else
                        sourceViewDesc.Dimension = ShaderResourceViewDimension.Texture2D;
                    sourceViewDesc.Format = d3dsource.Description.Format;
                    sourceViewDesc.Texture2D.MipLevels = 1;
                    sourceViewDesc.Texture2D.MostDetailedMip = 0;
                    // The new view is owned by _TextureColorView and is disposed at the start of
                    // the next texture draw, just before a replacement is created.
                    _TextureColorView = new ShaderResourceView(_D3DDevice, d3dsource, sourceViewDesc);

                    // set suitable sampler
                    int set = colorArray ? 7 : 0;
                    // The view goes to pixel slot 7 for color-array shaders and slot 0 otherwise.
                    // The finally block clears both slots, whichever one was used.
                    this._D3DDeviceContext.PixelShader.SetShaderResource(set, _TextureColorView);
                    // The sampler is rebuilt when it is missing, disposed, or filters differently
                    // from what is needed now. For example, a point-grid draw that follows a plain
                    // texture draw finds MinMagMipLinear where Anisotropic is wanted, and calls
                    // UpdateSampler(true).
                    if (this._sampler == null || this._sampler.IsDisposed || this._sampler.Description.Filter != (preciseInterpolation ? Filter.Anisotropic : Filter.MinMagMipLinear))
                        UpdateSampler(preciseInterpolation);
                    // _CurrentSampler is nulled in the finally block, so every texture draw
                    // rebinds sampler slot 0 even when the sampler object itself was reused.
                    if (_CurrentSampler != _sampler)
                    {
                        _D3DDeviceContext.PixelShader.SetSampler(0, _sampler);
                        _CurrentSampler = _sampler;
                    }

                    // update color buffer data
                    if (axisProps.ArrayOfColorValues != null)
                    {
                        // UpdateDataInt uploads the colors as float4 entries at slot 6. The offset
                        // and count that tell the pixel shader which part of that array to read go
                        // into the holder buffer at pixel slot 1.
                        UpdateDataInt(axisProps.ArrayOfColorValues);

                        _CB_ArrayOfColorsHolder.ArrayOfIntegralColorsOffset = axisProps.ArrayOfIntegralColorsOffset;
                        _CB_ArrayOfColorsHolder.ArrayOfIntegralColorsCount = axisProps.ArrayOfIntegralColorsCount;
                        this._D3DDeviceContext.UpdateSubresource(ref _CB_ArrayOfColorsHolder, _Buffer_CB_ArrayOfColorsHolder);
                        _D3DDeviceContext.PixelShader.SetConstantBuffer(1, _Buffer_CB_ArrayOfColorsHolder);
                    }
                    else
                    {
                        // Without color values, the holder is still written and bound with a zero
                        // offset and zero count. This keeps the pixel shader from reading the
                        // range left by a previous primitive.
                        _CB_ArrayOfColorsHolder.ArrayOfIntegralColorsOffset = 0;
                        _CB_ArrayOfColorsHolder.ArrayOfIntegralColorsCount = 0;
                        this._D3DDeviceContext.UpdateSubresource(ref _CB_ArrayOfColorsHolder, _Buffer_CB_ArrayOfColorsHolder);
                        _D3DDeviceContext.PixelShader.SetConstantBuffer(1, _Buffer_CB_ArrayOfColorsHolder);
                    }

                    // Texture draws use the axis color intensity, a zero edge reduction and a line
                    // width of 1, whatever the primitive's LineWidth is.
                    UpdateGraphicsConstants(axisProps.ColorIntensity, new PointFloat(), geometryShader, prim.PointSize, 1f, _CircularClipping, 0);

                    #endregion
                }
                else
                {
                    // The chain below is ordered, and the first condition that matches decides the
                    // shaders: pixel sizes, virtual surface indices, integral colors, brush
                    // indices without color indices, color indices, instanced point grid, other
                    // instanced types, float3 vertices, a non-zero VirtualSurfaceIndex, and
                    // finally the default. A primitive carrying several arrays is handled by the
                    // earliest one.
                    if (prim.ArrayOfPointPixelSizes != null && prim.ArrayOfPointPixelSizes.Length != 0)
                    {
                        // Instanced point groups reset Color to opaque white and ColorTarget to
                        // all zeros before binding the point-groups vertex shader.
                        if (0 < prim.InstanceCount)
                        {
                            _CB_TransformsAndColors.Color = new RawColor4(1f, 1f, 1f, 1f);
                            _CB_TransformsAndColors.ColorTarget = new RawColor4(0f, 0f, 0f, 0f);

                            SetPointPixelSize(geometryShader);

                            if (_CurrentVertexShader != _VertexShaderArrayOfPointGroups)
                            {
                                _D3DDeviceContext.VertexShader.Set(_VertexShaderArrayOfPointGroups);
                                _CurrentVertexShader = _VertexShaderArrayOfPointGroups;
                            }

                            // With circular reduction, the circular pixel variant is used and the
                            // equation buffer is bound at slot 10 on both stages.
                            if (_CircularReduction)
                            {
                                if (_CurrentPixelShader != _PixelShaderImageWithInputPixelColorCircular)
                                {
                                    _D3DDeviceContext.PixelShader.Set(_PixelShaderImageWithInputPixelColorCircular);
                                    _CurrentPixelShader = _PixelShaderImageWithInputPixelColorCircular;
                                }
                                _D3DDeviceContext.VertexShader.SetConstantBuffer(10, _Buffer_CB_CircularEquationHolder);
                                _D3DDeviceContext.PixelShader.SetConstantBuffer(10, _Buffer_CB_CircularEquationHolder);
                            }
                            else
                            {
                                if (_CurrentPixelShader != _PixelShaderImageWithInputPixelColor)
                                {
                                    _D3DDeviceContext.PixelShader.Set(_PixelShaderImageWithInputPixelColor);
                                    _CurrentPixelShader = _PixelShaderImageWithInputPixelColor;
                                }
                            }
                        }
                        else
                        {
                            SetPointPixelSize(geometryShader);

                            // For non-instanced point sizes, circular clipping picks the circular
                            // vertex and pixel variants. Circular reduction without clipping keeps
                            // the plain shaders but still binds the equation buffer at slot 10.
                            if (_CircularReduction)
                            {
                                if (!_CircularClipping)
                                {
                                    if (_CurrentVertexShader != _VertexShaderSurfaceColors)
                                    {
                                        _D3DDeviceContext.VertexShader.Set(_VertexShaderSurfaceColors);
                                        _CurrentVertexShader = _VertexShaderSurfaceColors;
                                    }

                                    if (_CurrentPixelShader != _PixelShaderImageWithInputPixelColor)
                                    {
                                        _D3DDeviceContext.PixelShader.Set(_PixelShaderImageWithInputPixelColor);
                                        _CurrentPixelShader = _PixelShaderImageWithInputPixelColor;
                                    }
                                }
                                else
                                {
                                    if (_CurrentVertexShader != _VertexShaderSurfaceColorsCircular)
                                    {
                                        _D3DDeviceContext.VertexShader.Set(_VertexShaderSurfaceColorsCircular);
                                        _CurrentVertexShader = _VertexShaderSurfaceColorsCircular;
                                    }

                                    if (_CurrentPixelShader != _PixelShaderImageWithInputPixelColorCircular)
                                    {
                                        _D3DDeviceContext.PixelShader.Set(_PixelShaderImageWithInputPixelColorCircular);
                                        _CurrentPixelShader = _PixelShaderImageWithInputPixelColorCircular;
                                    }
                                }
                                _D3DDeviceContext.VertexShader.SetConstantBuffer(10, _Buffer_CB_CircularEquationHolder);
                                _D3DDeviceContext.PixelShader.SetConstantBuffer(10, _Buffer_CB_CircularEquationHolder);
                            }
                            else
                            {
                                if (_CurrentVertexShader != _VertexShaderSurfaceColors)
                                {
                                    _D3DDeviceContext.VertexShader.Set(_VertexShaderSurfaceColors);
                                    _CurrentVertexShader = _VertexShaderSurfaceColors;
                                }

                                if (_CurrentPixelShader != _PixelShaderImageWithInputPixelColor)
                                {
                                    _D3DDeviceContext.PixelShader.Set(_PixelShaderImageWithInputPixelColor);
                                    _CurrentPixelShader = _PixelShaderImageWithInputPixelColor;
                                }
                            }
                        }
                    }
                    else if (prim.VirtualSurfaceIndices != null && prim.VirtualSurfaceIndices.Length != 0)
                    {
                        // set suitable vertex shader for point size mode
                        SetPointPixelSize(geometryShader);

                        // The circular vertex and pixel pair is chosen by _CircularReduction alone
                        // in this branch, unlike the pixel-size branch above, which also checks
                        // _CircularClipping.
                        if (_CircularReduction)
                        {
                            if (_CurrentVertexShader != _VertexShaderSurfaceColorsCircular)
                            {
                                _D3DDeviceContext.VertexShader.Set(_VertexShaderSurfaceColorsCircular);
                                _CurrentVertexShader = _VertexShaderSurfaceColorsCircular;
                            }

                            if (_CurrentPixelShader != _PixelShaderImageWithInputPixelColorCircular)
                            {
                                _D3DDeviceContext.PixelShader.Set(_PixelShaderImageWithInputPixelColorCircular);
                                _CurrentPixelShader = _PixelShaderImageWithInputPixelColorCircular;
                            }
                            _D3DDeviceContext.VertexShader.SetConstantBuffer(10, _Buffer_CB_CircularEquationHolder);
                            _D3DDeviceContext.PixelShader.SetConstantBuffer(10, _Buffer_CB_CircularEquationHolder);
                        }
                        else
                        {
                            if (_CurrentVertexShader != _VertexShaderSurfaceColors)
                            {
                                _D3DDeviceContext.VertexShader.Set(_VertexShaderSurfaceColors);
                                _CurrentVertexShader = _VertexShaderSurfaceColors;
                            }

                            if (_CurrentPixelShader != _PixelShaderImageWithInputPixelColor)
                            {
                                _D3DDeviceContext.PixelShader.Set(_PixelShaderImageWithInputPixelColor);
                                _CurrentPixelShader = _PixelShaderImageWithInputPixelColor;
                            }
                        }
                    }
                    else if (prim.ArrayOfIntegralColors != null && prim.ArrayOfIntegralColors.Length != 0)
                    {
                        // For integral colors, the geometryShader flag from the marker-size check
                        // picks the thick-lines geometry shader or unbinds any geometry shader.
                        // Surface-colors and input-pixel-color shaders follow.
                        SetPointPixelSize(geometryShader);

                        if (geometryShader)
                        {
                            if (_CurrentGeometryShader != _GeometryShaderThickLines)
                            {
                                _D3DDeviceContext.GeometryShader.Set(_GeometryShaderThickLines);
                                _CurrentGeometryShader = _GeometryShaderThickLines;
                            }
                        }
                        else
                        {
                            if (_CurrentGeometryShader != null)
                            {
                                _D3DDeviceContext.GeometryShader.Set(null);
                                _CurrentGeometryShader = null;
                            }
                        }

                        if (_CurrentVertexShader != _VertexShaderSurfaceColors)
                        {
                            _D3DDeviceContext.VertexShader.Set(_VertexShaderSurfaceColors);
                            _CurrentVertexShader = _VertexShaderSurfaceColors;
                        }

                        if (_CurrentPixelShader != _PixelShaderImageWithInputPixelColor)
                        {
                            _D3DDeviceContext.PixelShader.Set(_PixelShaderImageWithInputPixelColor);
                            _CurrentPixelShader = _PixelShaderImageWithInputPixelColor;
                        }
                    }
                    else if (prim.VirtualSurfaceBrushIndices != null && prim.VirtualSurfaceBrushIndices.Length != 0 && prim.VirtualSurfaceColorIndices == null)
                    {
                        // With UseOffsetMultiplier, brush-indexed data is drawn by the rectangles
                        // pipeline: a geometry shader, a matching vertex shader and the offset
                        // pixel shader.
                        if (prim.UseOffsetMultiplier)
                        {
                            if (_CurrentGeometryShader != _GeometryShaderRectangles)
                            {
                                _D3DDeviceContext.GeometryShader.Set(_GeometryShaderRectangles);
                                _CurrentGeometryShader = _GeometryShaderRectangles;
                            }

                            if (_CurrentVertexShader != _VertexShaderRectangles)
                            {
                                _D3DDeviceContext.VertexShader.Set(_VertexShaderRectangles);
                                _CurrentVertexShader = _VertexShaderRectangles;
                            }

                            if (_CurrentPixelShader != _PixelShaderRectanglesOffset)
                            {
                                _D3DDeviceContext.PixelShader.Set(_PixelShaderRectanglesOffset);
                                _CurrentPixelShader = _PixelShaderRectanglesOffset;
                            }

                            // The outside color bytes are scaled to the 0–1 range; for example, an
                            // R of 128 becomes 128/255 ≈ 0.502. Without circular reduction,
                            // ColorTarget is all zeros.
                            if (_CircularReduction)
                                _CB_TransformsAndColors.ColorTarget = new RawColor4(_CircularReductionSettings.OutsideColor.R / 255f, _CircularReductionSettings.OutsideColor.G / 255f, _CircularReductionSettings.OutsideColor.B / 255f, _CircularReductionSettings.OutsideColor.A / 255f);
                            else
                                _CB_TransformsAndColors.ColorTarget = default(RawColor4);

                            // The flag is forced to true so the check after the selection does not
                            // unbind the rectangles geometry shader. SetPointPixelSize then
                            // receives the geometry-shader mode.
                            geometryShader = true;
                            SetPointPixelSize(geometryShader);

                            // The anti-aliasing helper buffer is bound at geometry slot 4 only
                            // while a geometry shader is current.
                            if (_CurrentGeometryShader != null)
                                _D3DDeviceContext.GeometryShader.SetConstantBuffer(4, _Buffer_GeometryShaderHelperAA);
                        }
                        else
                        {
                            // Without the offset multiplier, an instanced, flat draw uses the bar
                            // layout with the antialiased indexed shader, and an instanced draw
                            // with depth offset uses point groups. A non-instanced draw uses
                            // surface colors when a geometry shader is active, and the
                            // indexed-colors-multi shader otherwise.
                            SetPointPixelSize(geometryShader);
                            if (0 < prim.InstanceCount)
                            {
                                if (prim.OffsetZ == 0f)
                                {
                                    if (_CurrentInputLayout != _InputLayoutBarVertices)
                                    {
                                        _D3DDeviceContext.InputAssembler.InputLayout = _InputLayoutBarVertices;
                                        _CurrentInputLayout = _InputLayoutBarVertices;
                                    }
                                    if (_CurrentVertexShader != _VertexShaderIndexedColorsMultiAntiAliased)
                                    {
                                        _D3DDeviceContext.VertexShader.Set(_VertexShaderIndexedColorsMultiAntiAliased);
                                        _CurrentVertexShader = _VertexShaderIndexedColorsMultiAntiAliased;
                                    }
                                }
                                else
                                {
                                    if (_CurrentVertexShader != _VertexShaderArrayOfPointGroups)
                                    {
                                        _D3DDeviceContext.VertexShader.Set(_VertexShaderArrayOfPointGroups);
                                        _CurrentVertexShader = _VertexShaderArrayOfPointGroups;
                                    }
                                }
                            }
                            else if (geometryShader)
                            {
                                if (_CurrentVertexShader != _VertexShaderSurfaceColors)
                                {
                                    _D3DDeviceContext.VertexShader.Set(_VertexShaderSurfaceColors);
                                    _CurrentVertexShader = _VertexShaderSurfaceColors;
                                }
                            }
                            else
                            {
                                if (_CurrentVertexShader != _VertexShaderIndexedColorsMulti)
                                {
                                    _D3DDeviceContext.VertexShader.Set(_VertexShaderIndexedColorsMulti);
                                    _CurrentVertexShader = _VertexShaderIndexedColorsMulti;
                                }
                            }

                            if (_CurrentPixelShader != _PixelShaderImageWithInputPixelColor)
                            {
                                _D3DDeviceContext.PixelShader.Set(_PixelShaderImageWithInputPixelColor);
                                _CurrentPixelShader = _PixelShaderImageWithInputPixelColor;
                            }
                        }
                    }
                    else if (prim.VirtualSurfaceColorIndices != null && prim.VirtualSurfaceColorIndices.Length != 0)
                    {
                        // The active color is converted into Color here, then overwritten with
                        // white at the end of this branch, before UpdateGraphicsConstants runs.
                        // Blending and the depth buffer are switched on, and this method does not
                        // switch them back off.
                        _CB_TransformsAndColors.Color = ElvaRo.RenderingEngine.RenderingEngineBase.ForeColorRGBA(prim.ActiveColorsRGBA);
                        SetRenderOption(RenderOption.Blending, true);
                        SetRenderOption(RenderOption.DepthBuffer, true);
                        SetPointPixelSize(geometryShader);

                        if (_CurrentVertexShader != _VertexShaderSingleColor)
                        {
                            _D3DDeviceContext.VertexShader.Set(_VertexShaderSingleColor);
                            _CurrentVertexShader = _VertexShaderSingleColor;
                        }

                        if (_CurrentPixelShader != _PixelShaderImageWithInputPixelColor)
                        {
                            _D3DDeviceContext.PixelShader.Set(_PixelShaderImageWithInputPixelColor);
                            _CurrentPixelShader = _PixelShaderImageWithInputPixelColor;
                        }

                        _CB_TransformsAndColors.Color = new RawColor4(1f, 1f, 1f, 1f);
                    }
                    else if (0 < prim.InstanceCount && prim.PrimitiveType == PrimitiveRendering.PrimitiveTypeEnum.PointGrid)
                    {
                        // Instanced point grids without a texture use the bar vertex layout and
                        // the rectangle-offset pixel shader.
                        SetPointPixelSize(geometryShader);

                        if (_CurrentInputLayout != _InputLayoutBarVertices)
                        {
                            _D3DDeviceContext.InputAssembler.InputLayout = _InputLayoutBarVertices;
                            _CurrentInputLayout = _InputLayoutBarVertices;
                        }

                        if (_CurrentVertexShader != _VertexShaderIndexedColorsMultiAntiAliased)
                        {
                            _D3DDeviceContext.VertexShader.Set(_VertexShaderIndexedColorsMultiAntiAliased);
                            _CurrentVertexShader = _VertexShaderIndexedColorsMultiAntiAliased;
                        }

                        if (_CurrentPixelShader != _PixelShaderRectanglesOffset)
                        {
                            _D3DDeviceContext.PixelShader.Set(_PixelShaderRectanglesOffset);
                            _CurrentPixelShader = _PixelShaderRectanglesOffset;
                        }
                    }
                    else if (0 < prim.InstanceCount && prim.PrimitiveType != PrimitiveRendering.PrimitiveTypeEnum.Points && prim.PrimitiveType != PrimitiveRendering.PrimitiveTypeEnum.Lines && prim.PrimitiveType != PrimitiveRendering.PrimitiveTypeEnum.Triangles)
                    {
                        // Any other instanced primitive type apart from Points, Lines and
                        // Triangles is drawn as point groups with the rectangle-offset pixel
                        // shader.
                        SetPointPixelSize(geometryShader);

                        if (_CurrentVertexShader != _VertexShaderArrayOfPointGroups)
                        {
                            _D3DDeviceContext.VertexShader.Set(_VertexShaderArrayOfPointGroups);
                            _CurrentVertexShader = _VertexShaderArrayOfPointGroups;
                        }

                        if (_CurrentPixelShader != _PixelShaderRectanglesOffset)
                        {
                            _D3DDeviceContext.PixelShader.Set(_PixelShaderRectanglesOffset);
                            _CurrentPixelShader = _PixelShaderRectanglesOffset;
                        }
                    }
                    else if (prim.VerticesFloat3Array != null)
                    {
                        // Plain float3 vertex arrays use no geometry shader here unless the arrow
                        // path above bound one.
                        if (!geometryShader && _CurrentGeometryShader != null)
                        {
                            _D3DDeviceContext.GeometryShader.Set(null);
                            _CurrentGeometryShader = null;
                        }

                        // Float3 vertex arrays always pair the arrow-lines vertex shader with the
                        // vertex-color pixel shader, whatever the arrow shape is.
                        if (_CurrentVertexShader != _VertexShaderArrowLines)
                        {
                            _D3DDeviceContext.VertexShader.Set(_VertexShaderArrowLines);
                            _CurrentVertexShader = _VertexShaderArrowLines;
                        }

                        if (_CurrentPixelShader != _PixelShaderVertexColor)
                        {
                            _D3DDeviceContext.PixelShader.Set(_PixelShaderVertexColor);
                            _CurrentPixelShader = _PixelShaderVertexColor;
                        }

                        SetPointPixelSize(geometryShader);
                    }
                    else if (prim.VirtualSurfaceIndex != 0)
                    {
                        // A non-zero VirtualSurfaceIndex selects the virtual-surface shader pair.
                        // The same index is later passed to UpdateGraphicsConstants.
                        if (_CurrentVertexShader != _VertexShaderVirtualSurface)
                        {
                            _D3DDeviceContext.VertexShader.Set(_VertexShaderVirtualSurface);
                            _CurrentVertexShader = _VertexShaderVirtualSurface;
                        }

                        if (_CurrentPixelShader != _PixelShaderVirtualSurface)
                        {
                            _D3DDeviceContext.PixelShader.Set(_PixelShaderVirtualSurface);
                            _CurrentPixelShader = _PixelShaderVirtualSurface;
                        }
                    }
                    else
                    {
                        // When the arrow branch has already set a vertex shader, only the pixel
                        // shader is chosen here. Otherwise the instanced or plain image vertex
                        // shader is picked by InstanceCount.
                        if (!geometryPixelShader)
                        {
                            if (0 < prim.InstanceCount)
                            {
                                if (_CurrentVertexShader != _VertexShaderInstanced)
                                {
                                    _D3DDeviceContext.VertexShader.Set(_VertexShaderInstanced);
                                    _CurrentVertexShader = _VertexShaderInstanced;
                                }
                            }
                            else
                            {
                                if (_CurrentVertexShader != _VertexShaderImage)
                                {
                                    _D3DDeviceContext.VertexShader.Set(_VertexShaderImage);
                                    _CurrentVertexShader = _VertexShaderImage;
                                }
                            }
                        }

                        if (_CurrentPixelShader != _PixelShaderVertexColor)
                        {
                            _D3DDeviceContext.PixelShader.Set(_PixelShaderVertexColor);
                            _CurrentPixelShader = _PixelShaderVertexColor;
                        }
                    }

                    PointFloat imageEdgeReduction;
                    // Only line lists and line strips use the instance-wide _EdgeReduction; every
                    // other topology gets a zero reduction.
                    if (prim.PrimitiveTopology == PrimitiveTopology.LineList || prim.PrimitiveTopology == PrimitiveTopology.LineStrip)
                        imageEdgeReduction = _EdgeReduction;
                    else
                        imageEdgeReduction = new PointFloat();

                    // When point antialiasing is not disabled and the rasterizer has antialiased
                    // lines on, the reduction is zeroed even for lines.
                    if (!_PointAntialiasingDisabled && _RasterizerState.Description.IsAntialiasedLineEnabled)
                    {
                        imageEdgeReduction.X = 0;
                        imageEdgeReduction.Y = 0;
                    }

                    // Non-texture draws pass intensity 1 together with the primitive's own point
                    // size, line width and VirtualSurfaceIndex.
                    UpdateGraphicsConstants(1f, imageEdgeReduction, geometryShader, prim.PointSize, prim.LineWidth, _CircularClipping, prim.VirtualSurfaceIndex);
                }

                // This drops any geometry shader left from an earlier primitive when this draw
                // does not use one, so it cannot expand this primitive's vertices.
                if (!geometryShader && _CurrentGeometryShader != null)
                {
                    _D3DDeviceContext.GeometryShader.Set(null);
                    _CurrentGeometryShader = null;
                }

                #region Return

                // A zero point size or zero vertex count skips the draw whenever any per-vertex
                // array is present. Returning inside try still runs finally, but skips the color
                // reset that follows it.
                if (prim.PointSize == 0 || prim.VertexCount == 0)
                {
                    if (prim.ArrayOfPointSizes != null ||
                        prim.ArrayOfLineWidths != null ||
                        prim.ArrayOfPointPixelSizes != null ||
                        prim.VirtualSurfaceBrushIndices != null ||
                        prim.VirtualSurfaceColorIndices != null ||
                        prim.VirtualSurfaceIndices != null ||
                        prim.ArrayOfIntegralColors != null)
                    {
                        if (usingLocalAxisProps)
                            axisProps = null;
                        _AxisProps = null;
                        return;
                    }
                }
                // Texture draws that carry these arrays are not drawn either. The CPU-side color
                // offset and count are zeroed, but the GPU holder buffer keeps its last upload
                // until the next write.
                if (psSetLocal)
                {
                    if ((prim.InstanceCount == 0 && prim.ArrayOfPointSizes != null) ||
                        prim.ArrayOfPointPixelSizes != null ||
                        prim.VirtualSurfaceColorIndices != null ||
                        prim.VirtualSurfaceIndices != null ||
                        prim.ArrayOfIntegralColors != null)
                    {
                        if (usingLocalAxisProps)
                            axisProps = null;
                        _AxisProps = null;
                        _CB_ArrayOfColorsHolder.ArrayOfIntegralColorsOffset = 0;
                        _CB_ArrayOfColorsHolder.ArrayOfIntegralColorsCount = 0;
                        return;
                    }
                }
                // A primitive that is not ready returns without drawing. The complex flag is
                // passed through so that PrimitiveRenderingHasBeenDrawn receives it.
                if (!PrimitiveRenderingIsReady(prim, out bool complex))
                    return;

                PrimitiveRenderingHasBeenDrawn(prim, complex);

                #endregion
            }
            catch (Exception)
            {
                #region Bad data handling

                // Any exception is reported to the primitive and then swallowed, so the caller
                // continues with later primitives. prim is non-null here because a null result
                // returned before the try block.
                primitive.HandleOnGraphicsFailure();

                // The face normals are released and dropped, so they are not reused after a
                // failure.
                DisposeHelper.SafeDispose(prim.FaceNormals);
                prim.FaceNormals = null;

                #endregion
            }
            finally
            {
                #region Resetting and cleaning

                // Only the texture path bound a sampler and texture slots, so only it releases
                // them: vertex slot 0, pixel sampler 0, and pixel slots 0 and 7. Nulling
                // _CurrentSampler makes the next texture draw rebind the sampler.
                if (psSetLocal)
                {
                    #region Default pixel shader switch

                    // restore drawing defaults
                    _D3DDeviceContext.VertexShader.SetShaderResource(0, null);
                    _D3DDeviceContext.PixelShader.SetSampler(0, null);
                    _CurrentSampler = null;
                    _D3DDeviceContext.PixelShader.SetShaderResource(0, null);
                    _D3DDeviceContext.PixelShader.SetShaderResource(7, null);

                    // Only the CPU-side copy is zeroed here; the next write, at either upload site
                    // in the texture path, pushes the new values to the GPU.
                    _CB_ArrayOfColorsHolder.ArrayOfIntegralColorsOffset = 0;
                    _CB_ArrayOfColorsHolder.ArrayOfIntegralColorsCount = 0;

                    #endregion
                }

                // Clearing _AxisProps in finally means externally supplied axis props apply to
                // exactly one RenderPrimitive call, even when drawing fails.
                if (usingLocalAxisProps)
                {
                    axisProps = null;
                    _AxisProps = null;
                }
                #endregion
            }
            // Reached only when the try block runs to its end or the catch handles an exception;
            // the early returns inside try skip it. It leaves full intensity and opaque white for
            // the next primitive.
            _CB_TransformsAndColors.ColorIntensity = 1f;
            _CB_TransformsAndColors.Color = new RawColor4(1f, 1f, 1f, 1f);
        }

        /// <summary>
        /// Each float goes into the X of one float4, because every element of a constant-buffer
        /// array takes 16 bytes. For example, 10 floats need 160 bytes, a size that
        /// MakeSuitableForCPUAccess may then adjust by ref. The indices are uploaded through
        /// UpdateDataInt to slot 6, and the floats to slot 5.
        /// </summary>
        public override void UpdateDataFloat(float[] data, int[] indices)
        {
            SharpDX.Mathematics.Interop.RawVector4[] bufferData = new SharpDX.Mathematics.Interop.RawVector4[data.Length];
            for (int i = 0; i < data.Length; i++)
                bufferData[i].X = data[i];

            int bufferSize = 16 * data.Length;
            this.MakeSuitableForCPUAccess(ref bufferSize);
            
            // The buffer is recreated only when it is missing or too small and is never shrunk. A
            // later call with fewer values reuses the larger buffer, which keeps stale entries
            // beyond the new data.
            if (_Buffer_CB_IndividualIntegralColorsHolder == null || _Buffer_CB_IndividualIntegralColorsHolder.Description.SizeInBytes < bufferSize)
            {
                 ElvaRo.RenderingEngine.RenderingEngineBase.SafeDispose(ref _Buffer_CB_IndividualIntegralColorsHolder);
                _Buffer_CB_IndividualIntegralColorsHolder = new Buffer(_D3DDevice, bufferSize, ResourceUsage.Dynamic, BindFlags.ConstantBuffer, CpuAccessFlags.Write, ResourceOptionFlags.None, bufferSize);
            }

            this.UpdateDataInt(indices);

            // The count is a high-water mark. After calls with 10 and then 4 values it stays 10,
            // and that is the count written into the transforms constants.
            if (data.Length > _CB_IndividualIntegralColorCount)
                _CB_IndividualIntegralColorCount = data.Length;
            _CB_TransformsAndColors.ArrayOfIndividualIntegralColorsCount = _CB_IndividualIntegralColorCount;

            // The upload and both binds happen under a lock on the device context, so they are
            // serialized with other code that locks the same context.
            lock (_D3DDeviceContext)
            {
                UpdateCpuWritableBuffer(_Buffer_CB_IndividualIntegralColorsHolder, bufferData);
                _D3DDeviceContext.VertexShader.SetConstantBuffer(5, _Buffer_CB_IndividualIntegralColorsHolder);
                _D3DDeviceContext.PixelShader.SetConstantBuffer(5, _Buffer_CB_IndividualIntegralColorsHolder);
            }
        }

        /// <summary>
        /// Each int color becomes one float4 entry of 16 bytes. The buffer grows when too small and
        /// is never shrunk, and it is bound at slot 6 on both the vertex and pixel stages.
        /// </summary>
        private void UpdateDataInt(int[] primitiveArrayOfIntegralColors)
        {
            int bufferSize = 16 * primitiveArrayOfIntegralColors.Length;
            if (_Buffer_CB_ArrayOfIntegralColors == null || _Buffer_CB_ArrayOfIntegralColors.Description.SizeInBytes < bufferSize)
            {
                ElvaRo.RenderingEngine.RenderingEngineBase.SafeDispose(ref _Buffer_CB_ArrayOfIntegralColors);
                _Buffer_CB_ArrayOfIntegralColors = new Buffer(_D3DDevice, bufferSize, ResourceUsage.Dynamic, BindFlags.ConstantBuffer, CpuAccessFlags.Write, ResourceOptionFlags.None, bufferSize);
            }
            RawVector4[] bufferData = new RawVector4[primitiveArrayOfIntegralColors.Length];
            for (int i = 0; i < primitiveArrayOfIntegralColors.Length; i++)
            {
                // Color4(int) reads the low byte as R, then G, B and A. Swapping the first and
                // third components places bits 16–23 in x. For example, 0xFF102030 gives x =
                // 16/255 ≈ 0.063, y = 32/255 ≈ 0.125, z = 48/255 ≈ 0.188, w = 1.
                float[] primitiveColor = new Color4(primitiveArrayOfIntegralColors[i]).ToArray();
                bufferData[i] = new RawVector4(primitiveColor[2], primitiveColor[1], primitiveColor[0], primitiveColor[3]);
            }
            // The write and binds are done under the same device-context lock used by
            // UpdateDataFloat.
            lock (_D3DDeviceContext)
            {
                UpdateCpuWritableBuffer(_Buffer_CB_ArrayOfIntegralColors, bufferData);
                _D3DDeviceContext.VertexShader.SetConstantBuffer(6, _Buffer_CB_ArrayOfIntegralColors);
                _D3DDeviceContext.PixelShader.SetConstantBuffer(6, _Buffer_CB_ArrayOfIntegralColors);
            }
        }
    }
}
