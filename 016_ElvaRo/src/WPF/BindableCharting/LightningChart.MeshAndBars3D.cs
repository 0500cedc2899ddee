/*
 * Draws 3D mesh models and series titles, sets fade-away shader values for surface series, lays
 * out bar series, and sorts surface wireframe types into categories. Mesh drawing runs in two
 * passes over the view's models: the first rebuilds stale draw data and counts matching models,
 * and the second sets per-model render state and draws. Bar layout runs in two steps:
 * PrepareBarSeriesForDrawing resets and recomputes the totals in m_view3D.m_barViewOptions, then
 * for most grouping modes calls GetGroupedBarSeries3D. That method builds BarGroupData3D groups
 * and links each value back to its group, and PrepareBarSeriesForDrawing then sets each value's
 * draw index and start height. The render device m_rd, the view m_view3D and the counter
 * m_iActiveEffectCount are shared by these methods, and blink highlighting increments that
 * counter.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions.InternalExtensions;
using ElvaRo.WPF.BindableCharting.Series3D;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.Views.View3D;
using System;
namespace ElvaRo.WPF.BindableCharting {

    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable {
        //-------------------- for MESH MODELS ---------------------(START)
        private void DrawMeshModels(MeshModelRenderingOrder renderingOrder) {
            // Only models whose m_meshModelRenderingOrder equals the given order are drawn, so
            // each call handles one ordering bucket. The first loop rebuilds draw data where
            // needed and counts the matching models, so a call with no matching visible models
            // changes no render state at all.
            System.Collections.Generic.List<MeshModel> modelList = m_view3D.GetAllMeshModels();
            int countInRenderingOrder = 0;
            foreach (MeshModel model in modelList) {
                if (model != null && model.m_bVisible && model.m_meshModelRenderingOrder == renderingOrder) {
                    // A rebuild is triggered by the dirty flag, or by a mesh or draw data that is
                    // still null, so a model that was never built gets built the first time it is
                    // drawn.
                    if (model.m_bIsDrawDataDirty || model.m_mesh == null || model.m_mesh.DrawData == null) {
                        // The model's sub-node owners are set to this view before RebuildDrawData
                        // runs.
                        model.SetSubNodeOwners(m_view3D);
                        model.RebuildDrawData();
                    }
                    countInRenderingOrder++;
                }
            }

            // The lights, effect, view and projection transforms, z-buffer and sampler filters set
            // in this block are shared by every model in the pass; only per-model state is set
            // inside the second loop.
            if (countInRenderingOrder > 0) {
                RDLight3DList relightList = CreateRELightsList(m_view3D);

                // On the DirectX 9 path the basic effect is loaded with an array that carries the
                // enabled directional and point light counts, and shader index 23 is selected. On
                // any other path the current effect is cleared to null.
                if (m_rd.GetDirectX() == 9) {
                    m_rd.CurrentEffectSet(m_rd.LoadEffect(ElvaRo.RenderingDefinitions.EffectFlags.BasicEffect, new int[] { 0, this.m_iEnabledDirectionalLightCount, this.m_iEnabledPointLightCount, 0 }));
                    if (m_rd.CurrentEffectLoaded()) {
                        m_rd.CurrentEffectSetTechnique("BasicEffect");
                        m_rd.CurrentEffectSetValue("ShaderIndex", 23);
                    }
                }
                else {
                    m_rd.CurrentEffectSet(null);
                }
                m_rd.SetLighting(relightList, m_view3D.m_camera.m_vLocation);

                m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.View, m_view3D.m_camera.m_viewMtx);
                m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.Projection, m_view3D.m_camera.m_projectionMtx);

                m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ElvaRo.RenderingDefinitions.ZBufferType.UseZBuffer);
                // Sampler 0 uses anisotropic magnification and minification with no mip filtering,
                // and its border color is 0.
                m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.BorderColor, 0);
                m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.Anisotropic);
                m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.Anisotropic);
                m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MipFilter, ElvaRo.RenderingDefinitions.TextureFilter.None);

                foreach (MeshModel model in modelList) {
                    // Like the first pass this skips null entries, and it also skips models whose
                    // mesh is still null after the rebuild.
                    if (model != null && model.m_bVisible && model.m_meshModelRenderingOrder == renderingOrder && model.m_mesh != null) {
                        // The three emissive values start as Empty, and later steps use IsEmpty as
                        // a "not captured" marker. White ambient and specular are only the
                        // defaults for models whose fill is not rendered.
                        ElvaRo.RenderingDefinitions.ColorRD new_ambient = ElvaRo.RenderingDefinitions.ColorRD.White;
                        ElvaRo.RenderingDefinitions.ColorRD new_specular = ElvaRo.RenderingDefinitions.ColorRD.White;

                        ElvaRo.RenderingDefinitions.ColorRD old_emissive = ElvaRo.RenderingDefinitions.ColorRD.Empty;
                        ElvaRo.RenderingDefinitions.ColorRD new_emissive_wireframe = ElvaRo.RenderingDefinitions.ColorRD.Empty;
                        ElvaRo.RenderingDefinitions.ColorRD new_emissive = ElvaRo.RenderingDefinitions.ColorRD.Empty;
                        ElvaRo.RenderingDefinitions.ColorRD new_highlight_emissive = ElvaRo.RenderingDefinitions.ColorRD.Empty;

                        // The texture addressing mode is set for U, V and W on every model,
                        // because each model carries its own m_textureWrapMode.
                        m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressU, (ElvaRo.RenderingDefinitions.TextureAddress)model.m_textureWrapMode);
                        m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressV, (ElvaRo.RenderingDefinitions.TextureAddress)model.m_textureWrapMode);
                        m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressW, (ElvaRo.RenderingDefinitions.TextureAddress)model.m_textureWrapMode);

                        m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.CullMode, model.m_cull);

                        // When the fill is rendered, the mesh's current emissive color is saved so
                        // it can be written back after DrawEngineMesh. The material's diffuse
                        // color goes into new_ambient, which is later passed to the effect as
                        // DiffuseColor.
                        if (model.m_bRenderFill && model.m_mesh != null) {
                            // Save changed colors for restore
                            old_emissive = model.m_mesh.Material.material.m_emissiveColor;

                            new_specular = model.m_mesh.Material.material.m_specularColor;
                            new_ambient = model.m_mesh.Material.material.m_diffuseColor;
                        }

                        // Wireframe data is created only for models that render a wireframe, and
                        // its emissive color is saved so it can be written back after drawing.
                        if (model.m_bRenderWireframe) {
                            // Create wireframe for mesh model drawing if needed
                            model.CreateWireframeData();
                            // Save changed colors for restore
                            if (model.m_meshWireframe != null) {
                                new_emissive_wireframe = model.m_meshWireframe.Material.material.m_emissiveColor;
                            }
                        }
                        // Add highlighting effect to rendering material if needed
                        if (model.IsHighlighted()) {
                            if (model.m_mouseHighlight == Highlight.Blink) {
                                m_iActiveEffectCount++;
                                new_highlight_emissive = this.m_colorBlinkGradient;
                            }
                            else {
                                new_highlight_emissive = DefaultColors.SimpleHighlightGradient.ToColorRD();
                            }
                            if (model.m_mesh != null) {
                                new_emissive = model.m_mesh.Material.material.m_emissiveColor.CalculateGradient(new_highlight_emissive, 25d);
                            }
                        }

                        // Only textured models (m_bitmapData set) use the effect on DirectX 9. The
                        // effect is reloaded if an earlier untextured model in this loop set it to
                        // null, and untextured models draw with no effect.
                        if (m_rd.GetDirectX() == 9) {
                            if (model.m_bitmapData != null) {
                                if (!m_rd.CurrentEffectLoaded())
                                    m_rd.CurrentEffectSet(m_rd.LoadEffect(ElvaRo.RenderingDefinitions.EffectFlags.BasicEffect, new int[] { 0, this.m_iEnabledDirectionalLightCount, this.m_iEnabledPointLightCount, 0 }));

                                if (m_rd.CurrentEffectLoaded()) {
                                    m_rd.CurrentEffectSetTechnique("BasicEffect");
                                    m_rd.CurrentEffectSetValue("ShaderIndex", 24);
                                    m_rd.CurrentEffectSetValue("VSShaderIndex", 9);
                                    m_rd.CurrentEffectSetValue("Alpha", 1.0f);

                                    m_rd.CurrentEffectSetValue("DiffuseColor", new_ambient.ToRawColor4());
                                    m_rd.CurrentEffectSetValue("SpecularColor", new_specular.ToRawColor4());
                                    m_rd.CurrentEffectSetValue("WorldViewProjection", m_view3D.m_camera.m_viewAndProjMtx);
                                    m_rd.CurrentEffectSetValue("EyePosition", m_view3D.m_camera.m_vLocation);

                                    // The minimum corner is half the view size on the negative
                                    // side of each axis; for example, a width of 200 gives XMin
                                    // -100. ClipEnable is 1 only when m_bClipDrawingOnAxesRange is
                                    // true.
                                    m_rd.CurrentEffectSetValue("XMin", (float)(-m_view3D.m_dimensions.m_dWidth / 2));
                                    m_rd.CurrentEffectSetValue("YMin", (float)(-m_view3D.m_dimensions.m_dHeight / 2));
                                    m_rd.CurrentEffectSetValue("ZMin", (float)(-m_view3D.m_dimensions.m_dDepth / 2));

                                    m_rd.CurrentEffectSetValue("ClipEnable", (this.m_bClipDrawingOnAxesRange == true ? 1 : 0));
                                    // The effect values are committed before
                                    // SetLightingToBasicEffect applies the view's lights to the
                                    // same effect.
                                    m_rd.CurrentEffectCommitChanges();

                                    SetLightingToBasicEffect(m_view3D);
                                }
                            }
                            else {
                                m_rd.CurrentEffectSet(null);
                            }
                        }

                        // PrepareItemRenderingMode receives the fill and wireframe draw data,
                        // either of which may be null, and reports through
                        // dirtyBit_oldBlendingEnabled the blending state that RestoreOITBlending
                        // puts back after this model.
                        m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.World, model.m_worldTransformMatrice);
                        bool dirtyBit_oldBlendingEnabled = false;
                        PrepareItemRenderingMode(model, ref dirtyBit_oldBlendingEnabled, new ElvaRo.RenderingEngine.DrawData[] { model.m_mesh != null ? model.m_mesh.DrawData : null, model.m_meshWireframe != null ? model.m_meshWireframe.DrawData : null }, true);

                        if (model.m_mesh != null) {
                            // The model's cull value is cast to the engine Cull type, and its
                            // shade mode is converted for the engine. Fill and wireframe are drawn
                            // in one call, controlled by the two render flags.
                            m_rd.DrawEngineMesh(model.m_mesh, model.m_meshWireframe, model.m_bRenderFill, model.m_bRenderWireframe, (ElvaRo.RenderingDefinitions.Cull)model.m_cull, model.m_shadeMode.ToEngineShadeMode(), new_emissive);

                            // Restore things that are changed
                            if (!old_emissive.IsEmpty) {
                                // old_emissive is Empty only when the fill was not rendered, so
                                // the mesh's emissive color is written back only when it was saved
                                // before the draw.
                                model.m_mesh.Material.material.m_emissiveColor = old_emissive;
                            }
                        }
                        if (!new_emissive_wireframe.IsEmpty
                            && model.m_meshWireframe != null) {
                            model.m_meshWireframe.Material.material.m_emissiveColor = new_emissive_wireframe;
                        }
                        this.RestoreOITBlending(dirtyBit_oldBlendingEnabled);
                    }
                }

                // After the pass, the world transform goes back to identity, shading to Gouraud,
                // culling off, the material to the view's none material and the effect to null, so
                // later drawing does not inherit the last model's state.
                m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.World, m_mtxIdentity);
                m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ShadeMode, ShadeMode.Gouraud.ToEngineShadeMode());
                m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.None);
                m_rd.SetMaterial(m_view3D.m_materialNone);

                m_rd.CurrentEffectSet(null);

            }
        }
        /// <summary>
        /// The given material is returned unchanged unless the model is the view's moused object
        /// and has a highlight mode other than None. Otherwise a new material is built from the
        /// given one with its emissive color blended toward the highlight color, and Blink also
        /// increments m_iActiveEffectCount. For a mode that is neither Blink nor Simple, the end
        /// color stays the material's own emissive color.
        /// </summary>
        private ElvaRo.RenderingEngine.RenderingEngineBase.Material AddHighlightingToMaterial(ElvaRo.RenderingEngine.RenderingEngineBase.Material defMat, MeshModel model) {
            if (m_view3D.m_mousedObject.Item == model && model.m_mouseHighlight != Highlight.None) {
                ElvaRo.RenderingDefinitions.ColorRD endColor = defMat.m_emissiveColor;

                if (model.m_mouseHighlight == Highlight.Blink) {
                    m_iActiveEffectCount++;
                    endColor = this.m_colorBlinkGradient;
                }
                else if (model.m_mouseHighlight == Highlight.Simple) {
                    endColor = DefaultColors.SimpleHighlightGradient.ToColorRD();
                }

                ElvaRo.RenderingEngine.RenderingEngineBase.Material newMat = new ElvaRo.RenderingEngine.RenderingEngineBase.Material();
                newMat.m_ambientColor = defMat.m_ambientColor;
                newMat.m_diffuseColor = defMat.m_diffuseColor;
                // The gradient starts from the given material's emissive color and goes halfway
                // toward the end color.
                newMat.m_emissiveColor = defMat.m_emissiveColor.CalculateGradient(endColor, 50d);
                // Only ambient, diffuse, emissive, specular power and specular are copied; any
                // other Material field keeps the value a new Material() gives it.
                newMat.m_fSpecularPower = defMat.m_fSpecularPower;
                newMat.m_specularColor = defMat.m_specularColor;

                return newMat;
            }
            else {
                return defMat;
            }
        }
        private void DrawSeriesTitle3D(PointFloat location, SeriesTitle3DBase title) {
            // The text size is measured only while m_rectTextMeasured is Empty and is then reused
            // from the title. It is also passed by ref into the batch item.
            if (title.m_rectTextMeasured == ElvaRo.RenderingDefinitions.RectangleRD.Empty) {
                title.m_rectTextMeasured = this.m_measureString(title.m_strTitleText, title.m_font);
            }

            System.Collections.Generic.List<ElvaRo.RenderingDefinitions.BatchTextDrawItem> textBatch = new System.Collections.Generic.List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
            ElvaRo.RenderingDefinitions.PointFloat textPoint = new ElvaRo.RenderingDefinitions.PointFloat(location.X, location.Y);
            ElvaRo.RenderingDefinitions.BatchTextDrawItem textBatchItem = new ElvaRo.RenderingDefinitions.BatchTextDrawItem(title, title, title.m_strTitleText, textPoint, title.m_font,
                title.m_color, ElvaRo.RenderingDefinitions.Alignment.Center, ElvaRo.RenderingDefinitions.Alignment.Center, title.m_dAngle, ref title.m_rectTextMeasured);

            // The highlight test uses the moused object of m_activeView3D, while the rest of the
            // drawing uses m_view3D.
            if (title == m_activeView3D.m_mousedObject.Item && title.m_mouseHighlight != Highlight.None) {
                textBatchItem.m_color = this.MouseTitleHighlightColor(title);
            }

            // The shadow items go into the batch ahead of the title's own text item.
            textBatch.AddRange(title.m_shadow.MakeShadowBatchTextDrawItems(textBatchItem));
            textBatch.Add(textBatchItem);

            ElvaRo.RenderingDefinitions.PointFloat pCenterPointOfText = CalcCenterPointOfBatchTextDrawItem(textBatchItem, m_measureString);
            // The background rectangle is centered on the text's center point. For example, a
            // center of (100, 50) and a measured size of 40x10 give a rectangle at (80, 45) that
            // is 40 wide and 10 high.
            ElvaRo.RenderingDefinitions.RectangleRD textRect = new ElvaRo.RenderingDefinitions.RectangleRD(pCenterPointOfText.X - title.m_rectTextMeasured.Width / 2, pCenterPointOfText.Y - title.m_rectTextMeasured.Height / 2, title.m_rectTextMeasured.Width, title.m_rectTextMeasured.Height);

            // The draw rectangle stores the background rectangle with each value truncated to int
            // by the cast, and UpdateDrawRectWPF is called afterwards.
            title.m_rectDraw.X = (int)textRect.Location.X;
            title.m_rectDraw.Y = (int)textRect.Location.Y;
            title.m_rectDraw.Width = (int)textRect.Size.Width;
            title.m_rectDraw.Height = (int)textRect.Size.Height;
            title.UpdateDrawRectWPF();

            if (m_rd.GetDirectX() == FeatureNumberViewPie3D) {
                m_rd.InitializeXYDraw();
            }

            // Z testing is turned off before the rotated background and the text are drawn. The
            // background rotates about its center (0.5, 0.5) by the title's angle. Afterwards,
            // z-writing is switched back on and PrepareFor3D resets the device for 3D drawing.
            m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ElvaRo.RenderingDefinitions.ZBufferType.DontUseZBuffer);
            this.DrawRectFillRotatedBordered(textRect, new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), title.m_fill, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty, title.m_dAngle, title.m_border.m_style, (float)title.m_border.m_dWidth, title.m_border.m_color1, title.m_border.m_color2, false);

            m_rd.DrawRotatedStringBatch(textBatch, false);
            m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZWriteEnable, true);
            m_rd.PrepareFor3D(m_view3D.m_bUseFlatShading);
        }
        /// <summary>
        /// The effect receives a linear alpha ramp across the view depth, with alpha 1 at -depth/2
        /// and alpha A2 at +depth/2. A2 is 1 - m_dFadeAway/100, clamped to 0..1: a fade-away of 30
        /// gives 0.7, and 150 gives -0.5, which is clamped to 0. A fade-away of 0 or less sets A2
        /// to 1, so there is no fading. Nothing is set when no effect is loaded.
        /// </summary>
        private void SetFadeaway(SurfaceSeries3DBase series) {
            bool fadeAwayEffect = false;
            float fadeAwayA1 = 0.0f;

            if (series.m_dFadeAway > 0) {
                fadeAwayEffect = true;
                fadeAwayA1 = 1f - (float)(series.m_dFadeAway / 100);

                if (fadeAwayA1 > 1f)
                    fadeAwayA1 = 1f;
                if (fadeAwayA1 < 0f)
                    fadeAwayA1 = 0f;
            }

            if (m_rd.CurrentEffectLoaded()) {
                if (fadeAwayEffect) {
                    m_rd.CurrentEffectSetValue("FadeawayZ1", (float)(-m_view3D.m_dimensions.m_dDepth / 2));
                    m_rd.CurrentEffectSetValue("FadeawayA1", 1.0f);

                    m_rd.CurrentEffectSetValue("FadeawayZ2", (float)(m_view3D.m_dimensions.m_dDepth / 2));
                    m_rd.CurrentEffectSetValue("FadeawayA2", fadeAwayA1);
                    m_rd.CurrentEffectCommitChanges();
                }
                else {
                    m_rd.CurrentEffectSetValue("FadeawayZ1", (float)(-m_view3D.m_dimensions.m_dDepth / 2));
                    m_rd.CurrentEffectSetValue("FadeawayA1", 1.0f);

                    m_rd.CurrentEffectSetValue("FadeawayZ2", (float)(m_view3D.m_dimensions.m_dDepth / 2));
                    m_rd.CurrentEffectSetValue("FadeawayA2", 1.0f);
                    m_rd.CurrentEffectCommitChanges();
                }
            }
        }

        //DRAW BAR SERIES

        private void PrepareBarSeriesForDrawing(System.Collections.Generic.List<BarSeries3D> barSeriesList) {
            // An empty list returns before the totals are reset, so the values in m_barViewOptions
            // from the previous call stay in place.
            if (barSeriesList.Count < 1)
                return;

            System.Collections.Generic.List<BarGroupData3D> barGroups = null;//list of grouped points in bar chart
            // The totals are reset here and then rebuilt from the visible series on each call.
            m_view3D.m_barViewOptions.m_iBarSeriesVisibleCount = 0;
            m_view3D.m_barViewOptions.m_iBarSeriesMaxValueCount = 0;
            m_view3D.m_barViewOptions.m_dBarSeriesTotalWidth = 0;
            m_view3D.m_barViewOptions.m_dBarSeriesTotalBarCount = 0;
            m_view3D.m_barViewOptions.m_dBarSeriesTotalBarGapCount = 0;

            //Count all visible series, get maximum
            //amount of values in series and sum all bar widths of series and bar spaces between them
            foreach (BarSeries3D series in barSeriesList) {
                if (!series.m_bVisible) {
                    continue;
                }
                if (series != null) {
                    series.SetSubNodeOwners(m_view3D);
                }
                m_view3D.m_barViewOptions.m_iBarSeriesVisibleCount++;
                // A series adds its bar widths plus the spacing between its bars. For example, a
                // bar width of 2, 5 points and a spacing of 0.5 add 2*5 + 4*0.5 = 12.
                m_view3D.m_barViewOptions.m_dBarSeriesTotalWidth += series.m_dBarWidth * series.m_iActualPointCount + (series.m_iActualPointCount - 1) * m_view3D.m_barViewOptions.m_dBarSpacing;
                m_view3D.m_barViewOptions.m_dBarSeriesTotalBarCount += series.m_iActualPointCount;
                if (m_view3D.m_barViewOptions.m_iBarSeriesMaxValueCount < series.m_iActualPointCount) {
                    m_view3D.m_barViewOptions.m_iBarSeriesMaxValueCount = series.m_iActualPointCount;
                }
            }
            //Setting drawing location and order based on 3D view mode setting
            switch (m_view3D.m_barViewOptions.m_enumViewGrouping) {
                case BarViewGrouping3D.GroupedIndexedFitWidth://the same as GroupedByIndex but all groups are fit width in view
                case BarViewGrouping3D.GroupedIndexed:
                case BarViewGrouping3D.GroupedByXValue:
                    // Each group adds its value count minus one to the gap total. Each value gets
                    // its position in the group as its draw index and starts at height 0.
                    barGroups = GetGroupedBarSeries3D(barSeriesList);
                    Int32 iGroupCount = barGroups.Count;
                    for (int i = 0; i < iGroupCount; i++) {
                        double dGroupPointXSum = 0d;
                        m_view3D.m_barViewOptions.m_dBarSeriesTotalBarGapCount += barGroups[i].m_listSeriesValues.Count - 1;
                        int iGroupValueCount = barGroups[i].m_listSeriesValues.Count;
                        for (int j = 0; j < iGroupValueCount; j++) {
                            dGroupPointXSum += barGroups[i].m_dX;
                            //shift group to its index position on axis scale
                            //correct group x value to its average
                            BarSeriesValue3D t = barGroups[i].m_listSeriesValues[j];
                            t.m_dDrawGroupIndex = j;
                            t.m_dDrawStartY = 0;
                        }
                        // Every term of the sum is the same group X, so dividing by the count
                        // gives back that X; for example, X 3 with 2 values gives 6 / 2 = 3.
                        // Groups always hold at least one value, because GetGroupedBarSeries3D
                        // only returns groups that have values.
                        barGroups[i].m_dX = dGroupPointXSum / iGroupValueCount;
                    }
                    break;
                case BarViewGrouping3D.StackedIndexed:
                case BarViewGrouping3D.StackedByXValue:
                    // Each value starts where the previous values in its group end, and every
                    // value shares draw index 0. For example, Y values 2, 3 and 4 start at 0, 2
                    // and 5.
                    barGroups = GetGroupedBarSeries3D(barSeriesList);
                    Int32 iBarGroupCount = barGroups.Count;
                    for (int i = 0; i < iBarGroupCount; i++) {
                        double dStartY = 0;
                        int barGroupValueCount = barGroups[i].m_listSeriesValues.Count;
                        for (int j = 0; j < barGroupValueCount; j++) {
                            BarSeriesValue3D t = barGroups[i].m_listSeriesValues[j];
                            t.m_dDrawStartY = dStartY;
                            t.m_dDrawGroupIndex = 0;
                            dStartY += t.Y;
                        }
                    }
                    break;
                case BarViewGrouping3D.StackedStretchedToSum:
                    // Start heights are stacked the same way as in the other stacked modes, but
                    // m_dDrawGroupIndex is not assigned in this case.
                    barGroups = GetGroupedBarSeries3D(barSeriesList);
                    Int32 iBarGroupCount0 = barGroups.Count;
                    for (int i = 0; i < iBarGroupCount0; i++) {
                        double dStartY = 0;
                        int barGroupValueCount = barGroups[i].m_listSeriesValues.Count;
                        for (int j = 0; j < barGroupValueCount; j++) {
                            BarSeriesValue3D t = barGroups[i].m_listSeriesValues[j];
                            t.m_dDrawStartY = dStartY;
                            dStartY += t.Y;
                        }
                    }
                    break;
                case BarViewGrouping3D.Manhattan:
                    // Manhattan does not group values; each visible series gets the next draw
                    // index in list order. For example, visible, hidden and visible series get 0
                    // and 1, and the hidden one is skipped.
                    int iCountVisibleSeries = 0;
                    int barSerCount = barSeriesList.Count;
                    for (int i = 0; i < barSerCount; i++) {
                        if (barSeriesList[i].m_bVisible == false)
                            continue;

                        barSeriesList[i].m_iDrawIndex = iCountVisibleSeries;
                        iCountVisibleSeries++;
                    }
                    break;
            }
        }
        /// <summary>
        /// Builds the bar groups for the current grouping mode. Indexed modes group values by their
        /// position in each series, and X-value modes group values whose X is exactly equal. Each
        /// grouped value gets a link to its group and a cumulative width offset, and the groups are
        /// returned in the order they were built.
        /// </summary>
        internal System.Collections.Generic.List<BarGroupData3D> GetGroupedBarSeries3D(System.Collections.Generic.List<BarSeries3D> barSeriesList) {
            System.Collections.Generic.List<BarGroupData3D> barGroups = new System.Collections.Generic.List<BarGroupData3D>();
            // count maximum amount of columns in bar charty type (X positions); get max point count from all visible bar series
            Int32 iMaxPointCount = 0;
            // The upper bound comes from m_aValues.Count of the visible series, while the loops
            // below stop at each series' m_iActualPointCount.
            foreach (BarSeries3D serie in barSeriesList) {
                if (serie.m_bVisible && serie.m_aValues != null)
                    iMaxPointCount = iMaxPointCount < serie.m_aValues.Count ? serie.m_aValues.Count : iMaxPointCount;
            }
            // format so that there is enough column that every serie is represented
            int xIncide = 0;
            double dGroupWidth = 0;
            switch (m_view3D.m_barViewOptions.m_enumViewGrouping) {
                case BarViewGrouping3D.StackedIndexed:
                case BarViewGrouping3D.StackedStretchedToSum:
                case BarViewGrouping3D.GroupedIndexedFitWidth:
                case BarViewGrouping3D.GroupedIndexed:
                    int iGroupCout = 0;
                    // Indexed modes try one group per value index. An index that no visible series
                    // reaches within its actual point count yields an empty group, which is
                    // dropped. The group's m_dX is the count of groups kept so far, not the index,
                    // so dropped indices leave no gaps.
                    while (xIncide < iMaxPointCount) {
                        BarGroupData3D group = new BarGroupData3D();
                        double groupPointsSumX = 0;
                        int barSeriesCount = barSeriesList.Count;
                        for (int j = 0; j < barSeriesCount; j++) {
                            if (barSeriesList[j].m_bVisible && xIncide < barSeriesList[j].m_iActualPointCount) {//its neccessary cause not all series are forced to have the same point count
                                group.m_dX = iGroupCout;
                                groupPointsSumX += barSeriesList[j].m_dBarWidth / 2;
                                // Each value's offset is the total bar width of the earlier series
                                // in the same group. For example, widths 1, 2 and 3 give offsets
                                // 0, 1 and 3.
                                barSeriesList[j].m_aValues[xIncide].m_dDrawCumulativeGroupWidth = dGroupWidth;
                                group.m_dYAbsValuesSum += System.Math.Abs(barSeriesList[j].m_aValues[xIncide].Y);
                                group.m_listSeriesValues.Add(barSeriesList[j].m_aValues[xIncide]);
                                group.m_dBarWidthSum += barSeriesList[j].m_dBarWidth;
                                // In indexed modes each value gets a link to its group here, but
                                // its m_series and m_dDrawGroupIndex are not assigned.
                                barSeriesList[j].m_aValues[xIncide].m_barGroupData = group;
                                groupPointsSumX += barSeriesList[j].m_dBarWidth / 2 + m_view3D.m_barViewOptions.m_dBarSpacing;
                                dGroupWidth += barSeriesList[j].m_dBarWidth;
                            }
                        }
                        if (0 < group.m_listSeriesValues.Count) {
                            barGroups.Add(group);
                            iGroupCout++;
                            dGroupWidth = 0;
                        }
                        xIncide++;
                    }
                    break;
                // X-value modes compare X values with exact double equality, and each value joins
                // the first group with a matching X. The groups keep the order in which each X
                // first appears across the series.
                case BarViewGrouping3D.StackedByXValue:
                case BarViewGrouping3D.GroupedByXValue:
                    {
                        int iBarSeriesCount = barSeriesList.Count;
                        for (int j = 0; j < iBarSeriesCount; j++) {
                            if (barSeriesList[j].m_bVisible) {
                                double groupPointsSumX = 0;
                                xIncide = 0;
                                int pointCount = barSeriesList[j].m_iActualPointCount;
                                while (xIncide < pointCount) {
                                    bool exists = false;
                                    foreach (BarGroupData3D gr in barGroups) {
                                        if (gr.m_dX == barSeriesList[j].m_aValues[xIncide].X) {
                                            exists = true;
                                            groupPointsSumX += barSeriesList[j].m_dBarWidth / 2;
                                            gr.m_dYAbsValuesSum += System.Math.Abs(barSeriesList[j].m_aValues[xIncide].Y);
                                            // The value's draw index is its position in the group,
                                            // counted before it is added.
                                            barSeriesList[j].m_aValues[xIncide].m_dDrawGroupIndex = gr.m_listSeriesValues.Count; ;
                                            barSeriesList[j].m_aValues[xIncide].m_series = barSeriesList[j];
                                            gr.m_listSeriesValues.Add(barSeriesList[j].m_aValues[xIncide]);
                                            gr.m_dBarWidthSum += barSeriesList[j].m_dBarWidth;
                                            barSeriesList[j].m_aValues[xIncide].m_barGroupData = gr;
                                            groupPointsSumX += barSeriesList[j].m_dBarWidth / 2 + m_view3D.m_barViewOptions.m_dBarSpacing;
                                            break;
                                        }
                                    }
                                    //if group with x value was not found
                                    if (!exists) {
                                        //creat new group
                                        BarGroupData3D group = new BarGroupData3D();
                                        barSeriesList[j].m_aValues[xIncide].m_dDrawGroupIndex = 0;
                                        barSeriesList[j].m_aValues[xIncide].m_series = barSeriesList[j];
                                        group.m_dX = barSeriesList[j].m_aValues[xIncide].X;
                                        group.m_dYAbsValuesSum = System.Math.Abs(barSeriesList[j].m_aValues[xIncide].Y);
                                        group.m_listSeriesValues.Add(barSeriesList[j].m_aValues[xIncide]);
                                        group.m_dBarWidthSum = barSeriesList[j].m_dBarWidth;
                                        barSeriesList[j].m_aValues[xIncide].m_barGroupData = group;
                                        barGroups.Add(group);
                                    }
                                    xIncide++;
                                }
                            }
                        }
                        // Offsets are computed after all series have been placed, because one
                        // group can hold values from several series. Each value's width is read
                        // through the m_series link set above.
                        int iBarGroupCount = barGroups.Count;
                        for (int j = 0; j < iBarGroupCount; j++) {
                            BarGroupData3D gr = barGroups[j];
                            dGroupWidth = 0;
                            int iGroupValueCount = gr.m_listSeriesValues.Count;
                            for (int k = 0; k < iGroupValueCount; k++) {
                                gr.m_listSeriesValues[k].m_dDrawCumulativeGroupWidth = dGroupWidth;
                                dGroupWidth += gr.m_listSeriesValues[k].m_series.m_dBarWidth;
                            }
                        }
                        break;
                    }
            }
            return barGroups;
        }

        //SURFACE GRID SERIES
        private bool IsSolidColorWireframe(SurfaceSeries3DBase series) {
            // Returns true for the Wireframe and Dots types of grid and mesh series, and for the
            // Wireframe style of waterfall series. Every other series type returns false. The next
            // three methods follow the same pattern for their own pair of types.
            if (series is SurfaceGridSeries3D) {
                SurfaceWireframeType3D t = (series as SurfaceGridSeries3D).m_wireframeType;
                if (t == SurfaceWireframeType3D.Wireframe || t == SurfaceWireframeType3D.Dots)
                    return true;
            }
            else if (series is SurfaceMeshSeries3D) {
                SurfaceWireframeType3D t = (series as SurfaceMeshSeries3D).m_wireframeType;
                if (t == SurfaceWireframeType3D.Wireframe || t == SurfaceWireframeType3D.Dots)
                    return true;
            }
            else if (series is WaterfallSeries3D && (series as WaterfallSeries3D).m_wireframeStyle == WaterfallWireframeType.Wireframe)
                return true;

            return false;
        }
        private bool IsSourcePointColoredWireframe(SurfaceSeries3DBase series) {
            // Returns true for wireframe or dots that are colored by source point.
            if (series is SurfaceGridSeries3D) {
                SurfaceWireframeType3D t = (series as SurfaceGridSeries3D).m_wireframeType;
                if (t == SurfaceWireframeType3D.WireframeSourcePointColored || t == SurfaceWireframeType3D.DotsSourcePointColored)
                    return true;
            }
            else if (series is SurfaceMeshSeries3D) {
                SurfaceWireframeType3D t = (series as SurfaceMeshSeries3D).m_wireframeType;
                if (t == SurfaceWireframeType3D.WireframeSourcePointColored || t == SurfaceWireframeType3D.DotsSourcePointColored)
                    return true;
            }
            else if (series is WaterfallSeries3D && (series as WaterfallSeries3D).m_wireframeStyle == WaterfallWireframeType.WireframeSourcePointColored)
                return true;

            return false;
        }
        private bool IsPalettedWireframeByY(SurfaceSeries3DBase series) {
            // Returns true for wireframe or dots that are paletted by Y.
            if (series is SurfaceGridSeries3D) {
                SurfaceWireframeType3D t = (series as SurfaceGridSeries3D).m_wireframeType;
                if (t == SurfaceWireframeType3D.WireframePalettedByY || t == SurfaceWireframeType3D.DotsPalettedByY)
                    return true;
            }
            else if (series is SurfaceMeshSeries3D) {
                SurfaceWireframeType3D t = (series as SurfaceMeshSeries3D).m_wireframeType;
                if (t == SurfaceWireframeType3D.WireframePalettedByY || t == SurfaceWireframeType3D.DotsPalettedByY)
                    return true;
            }
            else if (series is WaterfallSeries3D && (series as WaterfallSeries3D).m_wireframeStyle == WaterfallWireframeType.WireframePalettedByY)
                return true;

            return false;
        }
        private bool IsPalettedWireframeByValue(SurfaceSeries3DBase series) {
            // Returns true for wireframe or dots that are paletted by value.
            if (series is SurfaceGridSeries3D) {
                SurfaceWireframeType3D t = (series as SurfaceGridSeries3D).m_wireframeType;
                if (t == SurfaceWireframeType3D.WireframePalettedByValue || t == SurfaceWireframeType3D.DotsPalettedByValue)
                    return true;
            }
            else if (series is SurfaceMeshSeries3D) {
                SurfaceWireframeType3D t = (series as SurfaceMeshSeries3D).m_wireframeType;
                if (t == SurfaceWireframeType3D.WireframePalettedByValue || t == SurfaceWireframeType3D.DotsPalettedByValue)
                    return true;
            }
            else if (series is WaterfallSeries3D && (series as WaterfallSeries3D).m_wireframeStyle == WaterfallWireframeType.WireframePalettedByValue)
                return true;

            return false;
        }
        private bool IsDottedWireframe(SurfaceSeries3DBase series) {
            // Returns true for any of the four Dots types, but only for grid and mesh series;
            // waterfall series always return false here.
            if (series is SurfaceGridSeries3D) {
                SurfaceWireframeType3D t = (series as SurfaceGridSeries3D).m_wireframeType;
                if (t == SurfaceWireframeType3D.Dots || t == SurfaceWireframeType3D.DotsPalettedByY || t == SurfaceWireframeType3D.DotsPalettedByValue || t == SurfaceWireframeType3D.DotsSourcePointColored)
                    return true;
            }
            else if (series is SurfaceMeshSeries3D) {
                SurfaceWireframeType3D t = (series as SurfaceMeshSeries3D).m_wireframeType;
                if (t == SurfaceWireframeType3D.Dots || t == SurfaceWireframeType3D.DotsPalettedByY || t == SurfaceWireframeType3D.DotsPalettedByValue || t == SurfaceWireframeType3D.DotsSourcePointColored)
                    return true;
            }
            return false;
        }
    }
}
