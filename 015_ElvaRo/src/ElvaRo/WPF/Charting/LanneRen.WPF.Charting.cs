/*
 * Draws the 3D content of the chart control through the rendering device m_rd: rectangles,
 * polygons, walls, 3D annotations and a box at the camera target. Each drawing method follows the
 * same pattern. It builds a light list with CreateLightList, which also recounts the chart's
 * enabled lights. It then sets the camera view and projection transforms and render states, draws
 * its objects, and restores identity world, non-3D mode, black fog, the default material and
 * disabled lights so the next step starts from a known state. Transparent rectangles and polygons
 * are drawn after opaque ones, sorted farthest first by the camera-distance comparers.
 * SetupShaderLights writes enabled lights straight into the current effect's indexed parameters.
 */
namespace ElvaRo.WPF.Charting
{
    using System;

    using SharpDX;
    using Size = System.Windows.Size;
    using RDLight3DList = global::ElvaRo.WPF.BindableCharting.RDLight3DList;

    using ElvaRo.WPF.Charting.Annotations;
    using ElvaRo.WPF.Charting.Views;
    using ElvaRo.WPF.Charting.Views.ViewXY;
    using ElvaRo.WPF.Charting.Views.View3D;
    using ElvaRo.WPF.Charting.Axes;

    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable
    {
        //called during 3D drawing, draws 3D figures (rectangles)
        private void DrawRectangles3D()
        {
            // visibleCount covers both lists; when no rectangle is visible the method returns
            // before changing any renderer state.
            int visibleCount = 0;
            // Both lists get the full rectangle count as capacity, so adding items never
            // reallocates, whatever the split between transparent and opaque.
            var transparentRectangles = new System.Collections.Generic.List<ElvaRo.WPF.Charting.Views.View3D.Rectangle3D>(m_view3D.m_listRectangles != null ? m_view3D.m_listRectangles.Count : 0);
            var rectangles = new System.Collections.Generic.List<ElvaRo.WPF.Charting.Views.View3D.Rectangle3D>(m_view3D.m_listRectangles != null ? m_view3D.m_listRectangles.Count : 0);
            if (m_view3D.m_listRectangles != null)
            {
                foreach (ElvaRo.WPF.Charting.Views.View3D.Rectangle3D item in m_view3D.m_listRectangles)
                {
                    if (item.m_bVisible)
                    {
                        // A rectangle counts as transparent when either the material's diffuse
                        // alpha or the image alpha is below 255. For example, diffuse A = 255 with
                        // m_iImageAlpha = 128 still goes to the transparent list.
                        if (item.m_rectangleFill.m_material.DiffuseColor.A < 255 || item.m_rectangleFill.m_iImageAlpha < 255)
                        {
                            transparentRectangles.Add(item);
                        }
                        else
                        {
                            rectangles.Add(item);
                        }
                        // When rbmdm is set, the parent is set to m_view3D first and rbmkd runs
                        // afterwards, so it sees the current view as parent.
                        if (item.rbmdm)
                        {
                            if (item != null)
                            {
                                item.SetNewParent(m_view3D);
                            }
                            item.rbmkd();
                        }
                        visibleCount++;
                    }
                }
            }
            if (visibleCount == 0)
            {
                return;
            }

            // Besides building the list, this call resets and recounts
            // m_iEnabledDirectionalLightCount and m_iEnabledPointLightCount.
            RDLight3DList lights = CreateLightList(m_view3D);

            m_rd.SetLighting(lights, m_view3D.m_camera.cameraLocation);
            m_rd.SetTransform(ElvaRo.RenderingDefinitions.EffectMatrix.View, m_view3D.m_camera.viewMatrix);
            m_rd.SetTransform(ElvaRo.RenderingDefinitions.EffectMatrix.Projection, m_view3D.m_camera.projMatrix);
            m_rd.SetRenderState(ElvaRo.RenderingDefinitions.EffectParameter.IS3D, true);
            m_rd.SetRenderState(ElvaRo.RenderingDefinitions.EffectParameter.ImageType, ElvaRo.RenderingDefinitions.ImageType.Material);
            // Clamp addressing on all three texture axes and linear filtering are set once for the
            // whole rectangle pass. The image branch below sets the filters again for each image
            // item.
            m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressU, ElvaRo.RenderingDefinitions.TextureAddressType.Clamp);
            m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressV, ElvaRo.RenderingDefinitions.TextureAddressType.Clamp);
            m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressW, ElvaRo.RenderingDefinitions.TextureAddressType.Clamp);
            m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);
            m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);
            m_rd.EnableAntiAlias(true);

            // The comparer returns 1 when the first rectangle is nearer the camera. An ascending
            // sort therefore places nearer rectangles later, giving a farthest-first order.
            var compar = new System.Comparison<ElvaRo.WPF.Charting.Views.View3D.Rectangle3D>(CompareRectanglesByCameraDistance);
            transparentRectangles.Sort(compar);

            // Appending the sorted transparent rectangles after the opaque ones makes every opaque
            // rectangle draw first, with transparent ones layered back to front over them.
            rectangles.AddRange(transparentRectangles);

            foreach (ElvaRo.WPF.Charting.Views.View3D.Rectangle3D item in rectangles)
            {
                // Data is refreshed against the current view for every item before its
                // transparency check and world matrix are read.
                item.RefreshData(m_view3D);

                bool stateChanged = false;

                // CheckTransparencyPass reports through stateChanged. The FinishTransparencyPass
                // call at the end of this loop body receives the same flag, so the two calls must
                // stay paired for every item.
                CheckTransparencyPass(item, ref stateChanged, new ElvaRo.RenderingDefinitions.GraphicsObjectRD[] { item.rbfid }, true);

                m_rd.SetTransform(ElvaRo.RenderingDefinitions.EffectMatrix.World, item.rbemh);

                ElvaRo.WPF.Charting.Views.View3D.RectangleFill rectangleFill = item.m_rectangleFill;
                // imageAlpha stays 255 unless an image is used; only a value below 255 alters the
                // diffuse alpha further down.
                int imageAlpha = 255;
                if (rectangleFill.m_bUseImage)
                {
                    m_rd.SetRenderState(ElvaRo.RenderingDefinitions.EffectParameter.UseTexture, true);

                    m_rd.SetRenderState(ElvaRo.RenderingDefinitions.EffectParameter.AmbienceMaterialSource, ElvaRo.RenderingDefinitions.MaterialSource.Material);
                    m_rd.SetRenderState(ElvaRo.RenderingDefinitions.EffectParameter.DiffuseMaterialSource, ElvaRo.RenderingDefinitions.MaterialSource.Texture);
                    m_rd.SetRenderState(ElvaRo.RenderingDefinitions.EffectParameter.SpecularMaterialSource, ElvaRo.RenderingDefinitions.SpecularSource.ConstantColor0);

                    m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);
                    m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);

                    if (rectangleFill.m_image != null)
                    {
                        // The texture handle rbfbk is created lazily. When it is negative, or the
                        // renderer reports it disposed, a new texture is built from rbikd with the
                        // image alpha, and the handle is kept on the fill for later frames.
                        if (rectangleFill.rbfbk < 0 || m_rd.IsTextureDisposed(rectangleFill.rbfbk))
                        {
                            rectangleFill.rbfbk = m_rd.CreateTexture(rectangleFill.rbikd, rectangleFill.m_iImageAlpha);
                        }
                    }
                    // The handle is bound as it stands even when m_image is null.
                    m_rd.SetTexture(0, rectangleFill.rbfbk);
                    imageAlpha = rectangleFill.m_iImageAlpha;
                }
                else
                {
                    // A handle of -1 binds no texture; it matches the negative-handle test used
                    // for rbfbk above.
                    m_rd.SetTexture(0, -1);
                }

                // A highlighted item gets a new material that copies ambient, diffuse, specular
                // power and specular color from the fill's material. Its emissive term comes from
                // rbhbi with the highlight color and 50.0, so the fill's own material is not
                // modified.
                if (item.IsHighlighted())
                {
                    var material = rectangleFill.m_material.m_material;

                    var highlightColor = material.m_emissiveColor;
                    // Blink increments rbixa for every blinking item drawn and uses rbiwi as the
                    // color. Simple uses the default simple highlight gradient. Any other mode
                    // keeps the material's own emissive color.
                    if (item.m_mouseHighlight == Highlight.Blink)
                    {
                        rbixa++;
                        highlightColor = rbiwi;
                    }
                    else if (item.m_mouseHighlight == Highlight.Simple)
                    {
                        highlightColor = DefaultColors.SimpleHighlightGradient.ToColorRD();
                    }
                    var highlightMaterial = new ElvaRo.RenderingEngine.RenderingEngineBase.MaterialRD();
                    highlightMaterial.rbgzq = material.m_ambientColor;
                    highlightMaterial.rbgzr = material.m_diffuseColor;
                    highlightMaterial.rbihq = highlightMaterial.rbihq.rbhbi(highlightColor, 50.0);
                    highlightMaterial.rbihr = material.m_fSpecularPower;
                    highlightMaterial.rbgzs = material.m_specularColor;

                    // With an image alpha of 128, for example, the highlight diffuse color keeps
                    // its RGB but takes alpha 128.
                    if (imageAlpha < 255)
                    {
                        highlightMaterial.rbgzr = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(imageAlpha, highlightMaterial.rbgzr);
                    }
                    m_rd.SetMaterial(highlightMaterial);
                }
                else
                {
                    // The image alpha is written into the stored material only for the SetMaterial
                    // call and then reverted. The material therefore keeps its original diffuse
                    // color for the next frame and for the transparency test at the top.
                    var originalDiffuse = rectangleFill.m_material.m_material.m_diffuseColor;
                    if (imageAlpha < 255)
                    {
                        rectangleFill.m_material.m_material.m_diffuseColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(imageAlpha, rectangleFill.m_material.m_material.m_diffuseColor);
                    }
                    m_rd.SetMaterial(rectangleFill.m_material.m_material);
                    rectangleFill.m_material.m_material.m_diffuseColor = originalDiffuse;
                }

                m_rd.DrawWith3DDrawData(item.rbfid);
                // After an image item is drawn, its filters drop to None. The next image item sets
                // Linear again before drawing, and items without an image bind no texture.
                if (rectangleFill.m_bUseImage)
                {
                    m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.None);
                    m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.None);
                }

                FinishTransparencyPass(stateChanged);
            }

            // These resets leave the device without a texture, with an identity world, outside 3D
            // mode, with black fog, the default material, lights off and Mono image type. Later
            // drawing steps rely on this state.
            m_rd.SetTexture(0, -1);
            m_rd.SetTransform(ElvaRo.RenderingDefinitions.EffectMatrix.World, m_mtxIdentity);
            m_rd.SetRenderState(ElvaRo.RenderingDefinitions.EffectParameter.IS3D, false);

            m_rd.SetRenderState(ElvaRo.RenderingDefinitions.EffectParameter.ColorFog, ElvaRo.RenderingDefinitions.ColorRD.Black.ToArgb());

            m_rd.SetMaterial(m_view3D.m_materialDefault);
            m_rd.DisableLights();
            m_rd.SetRenderState(ElvaRo.RenderingDefinitions.EffectParameter.ImageType, ElvaRo.RenderingDefinitions.ImageType.Mono);
        }

        /// <summary>
        /// Turns the view's enabled Light3D entries into a renderer light list in list order and
        /// skips disabled ones. As a side effect it recounts view.m_Chart's enabled directional and
        /// point lights. A null m_listLights gives an empty list and both counters at zero.
        /// </summary>
        internal static RDLight3DList CreateLightList(ElvaRo.WPF.Charting.Views.View3D.View3DBase view)
        {
            RDLight3DList lights = new RDLight3DList();

            view.m_Chart.m_iEnabledDirectionalLightCount = 0;
            view.m_Chart.m_iEnabledPointLightCount = 0;

            if (view.m_listLights != null)
            {
                foreach (ElvaRo.WPF.Charting.Views.View3D.Light3D item in view.m_listLights)
                {
                    if (item.m_bEnabled)
                    {

                        lights.Add(new ElvaRo.RenderingEngine.RDLight3D(item.m_bEnabled, (ElvaRo.RenderingDefinitions.LightType)(item.m_type), item.rbgzq, item.rbgzr, item.rbgzs, new ElvaRo.RenderingDefinitions.PointDouble3D(item.m_target.X, item.m_target.Y, item.m_target.Z),
                            item.m_bLocationFromCamera, new ElvaRo.RenderingDefinitions.PointDouble3D(item.m_location.X, item.m_location.Y, item.m_location.Z), item.m_dSpotlightDistribution, item.m_dSpotlightConeAngle,
                            item.m_dAttn0, item.m_dAttn1, item.m_dAttn2));

                        // Every enabled light whose type is not DirectionalLight is counted as a
                        // point light here.
                        if (item.m_type == LightType.DirectionalLight)
                        {
                            view.m_Chart.m_iEnabledDirectionalLightCount++;
                        }
                        else
                        {
                            view.m_Chart.m_iEnabledPointLightCount++;
                        }
                    }
                }
            }

            return lights;
        }

        //called during 3D drawing, draws 3D figures (Polygons)
        private void DrawPolygons3D()
        {
            // Like rectangles, transparent polygons are sorted farthest first below, so they are
            // drawn back to front.
            var transparentPolygons = new System.Collections.Generic.List<ElvaRo.WPF.Charting.Views.View3D.Polygon3D>();
            var opaquePolygons = new System.Collections.Generic.List<ElvaRo.WPF.Charting.Views.View3D.Polygon3D>();
            if (m_view3D.m_listPolygons != null)
            {
                foreach (ElvaRo.WPF.Charting.Views.View3D.Polygon3D item in m_view3D.m_listPolygons)
                {
                    if (item.m_bVisible)
                    {
                        // Polygons are classified only by diffuse alpha; unlike rectangles, there
                        // is no image alpha to consider.
                        if (item.m_material.m_material.m_diffuseColor.A < 255)
                        {
                            transparentPolygons.Add(item);
                        }
                        else
                        {
                            opaquePolygons.Add(item);
                        }
                    }
                }
            }

            transparentPolygons.Sort(ComparePolygonsByCameraDistance);

            // When both lists are empty the method returns before changing any renderer state,
            // although the sort above has already run.
            if (transparentPolygons.Count + opaquePolygons.Count < 1)
            {
                return;
            }

            RDLight3DList lights = CreateLightList(m_view3D);

            m_rd.SetLighting(lights, m_view3D.m_camera.cameraLocation);
            m_rd.SetTransform(ElvaRo.RenderingDefinitions.EffectMatrix.View, m_view3D.m_camera.viewMatrix);
            m_rd.SetTransform(ElvaRo.RenderingDefinitions.EffectMatrix.Projection, m_view3D.m_camera.projMatrix);
            m_rd.SetRenderState(ElvaRo.RenderingDefinitions.EffectParameter.IS3D, true);

            m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressU, ElvaRo.RenderingDefinitions.TextureAddressType.Clamp);
            m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressV, ElvaRo.RenderingDefinitions.TextureAddressType.Clamp);
            m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressW, ElvaRo.RenderingDefinitions.TextureAddressType.Clamp);

            m_rd.EnableAntiAlias(true);

            // Polygons use no texture, so the texture is unbound once for both passes.
            m_rd.SetTexture(0, -1);

            // Pass 0 draws the opaque list and pass 1 the sorted transparent list, so every
            // transparent polygon is drawn after every opaque one.
            for (int i = 0; i < 2; i++)
            {
                System.Collections.Generic.List<ElvaRo.WPF.Charting.Views.View3D.Polygon3D> polygons;
                if (i == 0)
                {
                    polygons = opaquePolygons;                  //first draw the solid polygons
                }
                else
                {
                    polygons = transparentPolygons;
                }

                foreach (ElvaRo.WPF.Charting.Views.View3D.Polygon3D item in polygons)
                {
                    // After a rebuild through rbmkd, an item whose rbfid is still null is skipped
                    // completely, including the transparency pass calls.
                    if (item.rbmdm)
                    {
                        item.rbmkd();
                    }
                    if (item.rbfid != null)
                    {
                        bool stateChanged = false;

                        // Both rbfid and rbmqh go to the transparency check; rbmqh may be null at
                        // this point.
                        CheckTransparencyPass(item, ref stateChanged, new ElvaRo.RenderingDefinitions.GraphicsObjectRD[] { item.rbfid, item.rbmqh }, true);

                        // The series matrix is recalculated before rbemh is read as the world
                        // transform, so the world transform reflects the current view.
                        item.SeriesMatrix_Recalculate(m_view3D);

                        m_rd.SetTransform(ElvaRo.RenderingDefinitions.EffectMatrix.World, item.rbemh);

                        if (item.IsHighlighted())
                        {
                            var material = item.m_material.m_material;

                            var highlightColor = material.m_emissiveColor;
                            if (item.m_mouseHighlight == Highlight.Blink)
                            {
                                rbixa++;
                                highlightColor = rbiwi;
                            }
                            else if (item.m_mouseHighlight == Highlight.Simple)
                            {
                                highlightColor = DefaultColors.SimpleHighlightGradient.ToColorRD();
                            }
                            // The highlight material is built the same way as for rectangles, but
                            // with no image-alpha adjustment.
                            var highlightMaterial = new ElvaRo.RenderingEngine.RenderingEngineBase.MaterialRD();
                            highlightMaterial.rbgzq = material.m_ambientColor;
                            highlightMaterial.rbgzr = material.m_diffuseColor;
                            highlightMaterial.rbihq = highlightMaterial.rbihq.rbhbi(highlightColor, 50.0);
                            highlightMaterial.rbihr = material.m_fSpecularPower;
                            highlightMaterial.rbgzs = material.m_specularColor;

                            m_rd.SetMaterial(highlightMaterial);
                        }
                        else
                        {
                            m_rd.SetMaterial(item.m_material.m_material);
                        }

                        // rbmqh, when present, is drawn first with the HalfStencil image type;
                        // rbfid follows with Mono. Each draw sets its own image type.
                        if (item.rbmqh != null)
                        {
                            m_rd.SetRenderState(ElvaRo.RenderingDefinitions.EffectParameter.ImageType, ElvaRo.RenderingDefinitions.ImageType.HalfStencil);
                            m_rd.DrawWith3DDrawData(item.rbmqh);
                        }
                        if (item.rbfid != null)
                        {
                            m_rd.SetRenderState(ElvaRo.RenderingDefinitions.EffectParameter.ImageType, ElvaRo.RenderingDefinitions.ImageType.Mono);
                            m_rd.DrawWith3DDrawData(item.rbfid);
                        }

                        FinishTransparencyPass(stateChanged);
                    }
                }
            }

            // ImageType is not reset here. Every drawn polygon ends with the Mono draw of rbfid,
            // so it is left as Mono.
            m_rd.SetTransform(ElvaRo.RenderingDefinitions.EffectMatrix.World, m_mtxIdentity);
            m_rd.SetRenderState(ElvaRo.RenderingDefinitions.EffectParameter.IS3D, false);

            m_rd.SetRenderState(ElvaRo.RenderingDefinitions.EffectParameter.ColorFog, ElvaRo.RenderingDefinitions.ColorRD.Black.ToArgb());

            m_rd.SetMaterial(m_view3D.m_materialDefault);
            m_rd.DisableLights();
        }

        //returns 1 if polygon1 is closer to the camera than polygon2, 0 if they are at the same distance and -1 if polygon1 is further away from the camera than polygon2
        private int ComparePolygonsByCameraDistance(ElvaRo.WPF.Charting.Views.View3D.Polygon3D polygon1, ElvaRo.WPF.Charting.Views.View3D.Polygon3D polygon2)
        {
            float distance1 = 0;
            float distance2 = 0;

            // Each centre component of rbmqk is passed through rbpzv on rbmou, rbmov or rbmow with
            // the view's width, height or depth. The three results form the point whose distance
            // to the camera decides the order.
            float x1 = polygon1.rbmou.rbpzv(polygon1.rbmqk.X, m_view3D.m_dimensions.m_dWidth);
            float y1 = polygon1.rbmov.rbpzv(polygon1.rbmqk.Y, m_view3D.m_dimensions.m_dHeight);
            float z1 = polygon1.rbmow.rbpzv(polygon1.rbmqk.Z, m_view3D.m_dimensions.m_dDepth);

            float x2 = polygon2.rbmou.rbpzv(polygon2.rbmqk.X, m_view3D.m_dimensions.m_dWidth);
            float y2 = polygon2.rbmov.rbpzv(polygon2.rbmqk.Y, m_view3D.m_dimensions.m_dHeight);
            float z2 = polygon2.rbmow.rbpzv(polygon2.rbmqk.Z, m_view3D.m_dimensions.m_dDepth);

            SharpDX.Vector3 center1 = new SharpDX.Vector3(x1, y1, z1);
            SharpDX.Vector3 center2 = new SharpDX.Vector3(x2, y2, z2);

            distance1 = SharpDX.Vector3.Distance(m_view3D.m_camera.cameraLocation, center1);
            distance2 = SharpDX.Vector3.Distance(m_view3D.m_camera.cameraLocation, center2);

            // Example: distance1 = 3 and distance2 = 5 returns 1, so polygon1 sorts after polygon2
            // and is drawn later. Only exactly equal float distances return 0.
            if (distance1 < distance2)
            {
                return 1;
            }
            if (distance1 == distance2)
            {
                return 0;
            }
            return -1;
        }

        //returns 1 if rectangle1 is closer to the camera than rectangle2, 0 if they are at the same distance and -1 if rectangle1 is further away from the camera than rectangle2
        private int CompareRectanglesByCameraDistance(ElvaRo.WPF.Charting.Views.View3D.Rectangle3D rectangle1, ElvaRo.WPF.Charting.Views.View3D.Rectangle3D rectangle2)
        {
            // Same mapping as for polygons, but it starts from m_center instead of rbmqk.
            float x1 = rectangle1.rbmou.rbpzv(rectangle1.m_center.X, m_view3D.m_dimensions.m_dWidth);
            float y1 = rectangle1.rbmov.rbpzv(rectangle1.m_center.Y, m_view3D.m_dimensions.m_dHeight);
            float z1 = rectangle1.rbmow.rbpzv(rectangle1.m_center.Z, m_view3D.m_dimensions.m_dDepth);

            float x2 = rectangle2.rbmou.rbpzv(rectangle2.m_center.X, m_view3D.m_dimensions.m_dWidth);
            float y2 = rectangle2.rbmov.rbpzv(rectangle2.m_center.Y, m_view3D.m_dimensions.m_dHeight);
            float z2 = rectangle2.rbmow.rbpzv(rectangle2.m_center.Z, m_view3D.m_dimensions.m_dDepth);

            SharpDX.Vector3 vector1 = new SharpDX.Vector3(x1, y1, z1);
            SharpDX.Vector3 vector2 = new SharpDX.Vector3(x2, y2, z2);

            float distance1 = SharpDX.Vector3.Distance(m_view3D.m_camera.cameraLocation, vector1);
            float distance2 = SharpDX.Vector3.Distance(m_view3D.m_camera.cameraLocation, vector2);

            // Example: distance1 = 8 and distance2 = 2 returns -1, so rectangle1 sorts before
            // rectangle2 and is drawn earlier, behind it.
            if (distance1 < distance2)
            {
                return 1;
            }
            if (distance1 == distance2)
            {
                return 0;
            }
            return -1;
        }

        /// <summary>
        /// Writes each enabled light into the current effect's indexed parameters. A directional
        /// light gets a normalized direction from its location, or the camera, toward its target,
        /// plus diffuse and specular colors. A point light gets its location, colors and an
        /// attenuation vector from m_dAttn0..2. The counts are written last, then committed, and
        /// the chart's counters are set to the same counts.
        /// </summary>
        internal void SetupShaderLights(ElvaRo.WPF.Charting.Views.View3D.View3DBase view)
        {
            int directionalIndex = 0;
            int pointIndex = 0;
            m_iEnabledDirectionalLightCount = 0;
            m_iEnabledPointLightCount = 0;
            if (view.m_listLights != null)
            {
                foreach (ElvaRo.WPF.Charting.Views.View3D.Light3D item in view.m_listLights)
                {
                    if (item.m_bEnabled)
                    {
                        // Types are matched by two separate tests. An enabled light that is
                        // neither DirectionalLight nor PointOfLight is neither written nor counted
                        // here, unlike in CreateLightList.
                        if (item.m_type == LightType.DirectionalLight)
                        {
                            SharpDX.Vector3 location = new SharpDX.Vector3((float)(item.m_location.X), (float)(item.m_location.Y), (float)(item.m_location.Z));
                            if (item.m_bLocationFromCamera)
                            {
                                location = view.m_camera.cameraLocation;
                            }
                            // Example: location (0, 0, 10) and target (0, 0, 0) give (0, 0, -10),
                            // which normalizes to (0, 0, -1).
                            SharpDX.Vector3 direction = new SharpDX.Vector3((float)(item.m_target.X - location.X), (float)(item.m_target.Y - location.Y), (float)(item.m_target.Z - location.Z));
                            direction.Normalize();
                            // Each parameter name is prefix + index + suffix, so the first
                            // directional light uses index 0 and the next 1. The names must match
                            // the effect's indexed light parameters.
                            m_rd.CurrentEffectSetValue(ElvaRo.RenderingDefinitions.EffectVectorR3.DirectionalLightsDirection + directionalIndex.ToString() + ElvaRo.RenderingDefinitions.EffectVectorR3.DirectionalLightsDirection_End, direction);
                            m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>(ElvaRo.RenderingDefinitions.EffectRawColor4.DirectionalLightsDiffuse + directionalIndex.ToString() + ElvaRo.RenderingDefinitions.EffectRawColor4.DirectionalLightsDiffuse_End, item.rbgzr.rbhdc());
                            m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>(ElvaRo.RenderingDefinitions.EffectRawColor4.DirectionalLightsSpecular + directionalIndex.ToString() + ElvaRo.RenderingDefinitions.EffectRawColor4.DirectionalLightsSpecular_End, item.rbgzs.rbhdc());
                            directionalIndex++;
                        }
                        if (item.m_type == LightType.PointOfLight)
                        {
                            SharpDX.Vector3 pointLocation = new SharpDX.Vector3((float)(item.m_location.m_dX), (float)(item.m_location.m_dY), (float)(item.m_location.m_dZ));
                            if (item.m_bLocationFromCamera)
                            {
                                pointLocation = view.m_camera.cameraLocation;
                            }

                            // When m_bLocationFromCamera is set, the camera location replaces the
                            // configured location for this point light.
                            m_rd.CurrentEffectSetValue(ElvaRo.RenderingDefinitions.EffectVectorR3.PointLightsLocation + pointIndex.ToString() + ElvaRo.RenderingDefinitions.EffectVectorR3.PointLightsLocation_End, pointLocation);
                            m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>(ElvaRo.RenderingDefinitions.EffectRawColor4.PointLightsDiffuse + pointIndex.ToString() + ElvaRo.RenderingDefinitions.EffectRawColor4.PointLightsDiffuse_End, item.rbgzr.rbhdc());
                            m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>(ElvaRo.RenderingDefinitions.EffectRawColor4.PointLightsSpecular + pointIndex.ToString() + ElvaRo.RenderingDefinitions.EffectRawColor4.PointLightsSpecular_End, item.rbgzs.rbhdc());
                            m_rd.CurrentEffectSetValue(ElvaRo.RenderingDefinitions.EffectVectorR3.PointLightsAttenuation + pointIndex.ToString() + ElvaRo.RenderingDefinitions.EffectVectorR3.PointLightsAttenuation_End, new SharpDX.Vector3((float)(item.m_dAttn0), (float)(item.m_dAttn1), (float)(item.m_dAttn2)));
                            pointIndex++;
                        }
                    }
                }
            }
            // The final indices equal the number of lights written. All values take effect
            // together when CurrentEffectSetValue changes are committed on the next line.
            m_rd.CurrentEffectSetValue(ElvaRo.RenderingDefinitions.EffectInt.DirectionalLightsCount, directionalIndex);
            m_rd.CurrentEffectSetValue(ElvaRo.RenderingDefinitions.EffectInt.PointLightsCount, pointIndex);
            m_rd.CurrentEffectCommitChanges();

            // The counters were zeroed at the start and now hold the written counts, so the
            // chart's counts match the effect after this call.
            m_iEnabledDirectionalLightCount = directionalIndex;
            m_iEnabledPointLightCount = pointIndex;
        }

        /// <summary>
        /// Does nothing when there is no renderer or no loaded effect. Otherwise it stores the
        /// negated flag in IsUsePointLights, so passing true turns point lights off.
        /// </summary>
        internal void SetUseDirectLightOnly(bool useDirectLightOnly)
        {
            if (m_rd == null || !m_rd.CurrentEffectLoaded())
            {
                return;
            }

            m_rd.CurrentEffectSetValue(ElvaRo.RenderingDefinitions.EffectBool.IsUsePointLights, !useDirectLightOnly);
        }

        /// <summary>
        /// Returns the eight corners of a box centred on the origin with half-extents from
        /// rbiwc.m_dimensions. Corners 0–3 lie at z = -depth/2 and corners 4–7 at +depth/2, each
        /// ordered (-x,+y), (+x,+y), (+x,-y), (-x,-y). Example: width 200, height 100, depth 50
        /// gives corner0 = (-100, 50, -25) and corner6 = (100, -50, 25).
        /// </summary>
        internal SharpDX.Vector3[] GetWorldCubeBoundingBoxPoints()
        {
            var corner0 = new SharpDX.Vector3((float)(-rbiwc.m_dimensions.m_dWidth / 2d), (float)(rbiwc.m_dimensions.m_dHeight / 2d), (float)(-rbiwc.m_dimensions.m_dDepth / 2d));
            var corner1 = new SharpDX.Vector3((float)(rbiwc.m_dimensions.m_dWidth / 2d), (float)(rbiwc.m_dimensions.m_dHeight / 2d), (float)(-rbiwc.m_dimensions.m_dDepth / 2d));
            var corner2 = new SharpDX.Vector3((float)(rbiwc.m_dimensions.m_dWidth / 2d), (float)(-rbiwc.m_dimensions.m_dHeight / 2d), (float)(-rbiwc.m_dimensions.m_dDepth / 2d));
            var corner3 = new SharpDX.Vector3((float)(-rbiwc.m_dimensions.m_dWidth / 2d), (float)(-rbiwc.m_dimensions.m_dHeight / 2d), (float)(-rbiwc.m_dimensions.m_dDepth / 2d));

            var corner4 = new SharpDX.Vector3((float)(-rbiwc.m_dimensions.m_dWidth / 2d), (float)(rbiwc.m_dimensions.m_dHeight / 2d), (float)(rbiwc.m_dimensions.m_dDepth / 2d));
            var corner5 = new SharpDX.Vector3((float)(rbiwc.m_dimensions.m_dWidth / 2d), (float)(rbiwc.m_dimensions.m_dHeight / 2d), (float)(rbiwc.m_dimensions.m_dDepth / 2d));
            var corner6 = new SharpDX.Vector3((float)(rbiwc.m_dimensions.m_dWidth / 2d), (float)(-rbiwc.m_dimensions.m_dHeight / 2d), (float)(rbiwc.m_dimensions.m_dDepth / 2d));
            var corner7 = new SharpDX.Vector3((float)(-rbiwc.m_dimensions.m_dWidth / 2d), (float)(-rbiwc.m_dimensions.m_dHeight / 2d), (float)(rbiwc.m_dimensions.m_dDepth / 2d));

            return new SharpDX.Vector3[] { corner0, corner1, corner2, corner3, corner4, corner5, corner6, corner7 };
        }

        /// <summary>
        /// Calls to this method are compiled only when DRAW_DEBUG_OBJECTS is defined; the body is
        /// empty.
        /// </summary>
        [System.Diagnostics.Conditional("DRAW_DEBUG_OBJECTS")]
        private void DrawDebugAxes()
        {
        }

        private void DrawBoundingRectangle()
        {
            // A 2×2×2 red box is made at the camera target when none exists. It is drawn once and
            // then disposed and cleared at the end, so every call builds it again.
            if (rbiwc.rbmxl == null)
            {
                rbiwc.rbmxl = m_rd.MakeBoxDrawData3D(2f, 2f, 2f, new Vector3((float)rbiwc.m_camera.m_target.m_dX, (float)rbiwc.m_camera.m_target.m_dY, (float)rbiwc.m_camera.m_target.m_dZ), ElvaRo.RenderingDefinitions.ColorRD.Red);
            }

            RDLight3DList lights = CreateLightList(rbiwc);
            m_rd.SetLighting(lights, rbiwc.m_camera.cameraLocation);
            m_rd.SetTransform(ElvaRo.RenderingDefinitions.EffectMatrix.View, rbiwc.m_camera.viewMatrix);
            m_rd.SetTransform(ElvaRo.RenderingDefinitions.EffectMatrix.Projection, rbiwc.m_camera.projMatrix);
            m_rd.DrawWith3DDrawData(rbiwc.rbmxl);
            m_rd.DisableLights();

            rbiwc.rbmxl.Dispose();
            rbiwc.rbmxl = null;
        }

        /// <summary>
        /// Delegates to rbjqm on m_view3D only when that view exists.
        /// </summary>
        private void DrawTargets()
        {
            if (m_view3D != null)
            {
                m_view3D.rbjqm();
            }
        }

        //beforeSeries: draw the walls in front of the series bounding box instead of the ones behind it
        private void DrawWalls(bool beforeSeries)
        {
            // With no walls the method returns before any lighting is set.
            if (m_view3D.rbmrb == null || m_view3D.rbmrb.Count < 1)
            {
                return;
            }

            RDLight3DList lights = CreateLightList(m_view3D);
            m_rd.SetLighting(lights, m_view3D.m_camera.cameraLocation);
            m_rd.SetRenderState(ElvaRo.RenderingDefinitions.EffectParameter.IS3D, true);
            // Walls are split by comparing m_fClosestVertexDistanceSq with the series bounding
            // box's closest distance squared. The true call takes walls strictly nearer than the
            // box and the false call takes the rest, including exact ties, so each wall falls into
            // exactly one of the two calls. Fully transparent walls skip rbjre.
            foreach (ElvaRo.WPF.Charting.Views.View3D.WallBase item in m_view3D.rbmrb)
            {
                if (beforeSeries)
                {
                    if (item.m_fClosestVertexDistanceSq < m_view3D.m_fSeriesBoundingBoxClosestDistanceSq && !item.m_bFullTransparent)
                    {
                        rbjre(item);
                    }
                }
                else if (item.m_fClosestVertexDistanceSq >= m_view3D.m_fSeriesBoundingBoxClosestDistanceSq)
                {
                    if (item.m_bFullTransparent)
                    {
                        continue;
                    }
                    rbjre(item);
                }
            }
            // The second loop runs with the default material, 3D mode off and black fog. It calls
            // rbjrf for the same partition of walls, including fully transparent ones.
            m_rd.SetMaterial(m_view3D.m_materialDefault);
            m_rd.SetRenderState(ElvaRo.RenderingDefinitions.EffectParameter.IS3D, false);
            m_rd.SetRenderState(ElvaRo.RenderingDefinitions.EffectParameter.ColorFog, ElvaRo.RenderingDefinitions.ColorRD.Black.ToArgb());
            foreach (ElvaRo.WPF.Charting.Views.View3D.WallBase item in m_view3D.rbmrb)
            {
                if (beforeSeries)
                {
                    if (item.m_fClosestVertexDistanceSq < m_view3D.m_fSeriesBoundingBoxClosestDistanceSq)
                    {
                        rbjrf(item);
                    }
                }
                else if (item.m_fClosestVertexDistanceSq >= m_view3D.m_fSeriesBoundingBoxClosestDistanceSq)
                {
                    rbjrf(item);
                }
            }

            // Lights are disabled at the end, as in the other drawing methods.
            m_rd.DisableLights();
        }

        //on demand draw of 3D annotations
        private void DrawAnnotations3D(ElvaRo.RenderingDefinitions.RectangleRD viewport)
        {
            var annotations = new System.Collections.Generic.List<ElvaRo.WPF.Charting.Annotations.Annotation3DBase>();

            // Annotations come from whichever of m_view3D or m_viewPie3D rbiwc currently is. For
            // any other view, a warning is raised and nothing is drawn.
            if (rbiwc == m_view3D)
            {
                for (int count = (m_view3D.m_listAnnotations != null) ? m_view3D.m_listAnnotations.Count : 0, index = 0; index < count; index++)
                {
                    if (m_view3D.m_listAnnotations[index] != null)
                    {
                        m_view3D.m_listAnnotations[index].SetNewParent(m_view3D);
                    }
                    // SetNewParent runs for every entry, but only visible annotations are
                    // collected for drawing.
                    if (m_view3D.m_listAnnotations[index].m_bVisible)
                    {
                        annotations.Add(m_view3D.m_listAnnotations[index]);
                    }
                }
            }
            else if (rbiwc == m_viewPie3D)
            {
                for (int count = (m_viewPie3D.m_listAnnotations != null) ? m_viewPie3D.m_listAnnotations.Count : 0, index = 0; index < count; index++)
                {
                    if (m_viewPie3D.m_listAnnotations[index] != null)
                    {
                        m_viewPie3D.m_listAnnotations[index].SetNewParent(m_viewPie3D);
                    }
                    if (m_viewPie3D.m_listAnnotations[index].m_bVisible)
                    {
                        annotations.Add(m_viewPie3D.m_listAnnotations[index]);
                    }
                }
            }
            else
            {
                OnChartMessage(MessageSeverity.Warning, MessageType.DrawingOfImageFailed, viewport, "Failed to find 3D view to which annotation belongs to.", null, false, null);

                return;
            }
            ElvaRo.WPF.Charting.Views.View3D.View3DBase view;
            // The earlier branch already returned for any other view, so rbiwc here is one of the
            // two, and anything other than m_view3D means m_viewPie3D.
            if (rbiwc != m_view3D)
            {
                view = m_viewPie3D;
            }
            else
            {
                view = m_view3D;
            }

            var annotationObjects = new System.Collections.Generic.List<ElvaRo.WPF.Charting.Annotations.Annotation3DRD>();
            foreach (ElvaRo.WPF.Charting.Annotations.Annotation3DBase item in annotations)
            {
                if (item != null)
                {
                    item.SetNewParent(view);
                }

                // A Selected annotation or one with crosshair On has its projection data cleared.
                // For axis-value targets this forces rbrnm to rebuild it below.
                if (item.m_interactionState == UserInteractiveObject.InteractionState.Selected || item.m_eTargetCrosshair == TargetCrossHair.On)
                {
                    item.m_ddTargetProjection = null;
                }

                // Only the first dirty flag triggers rbmkd here.
                if (item.m_aIsDrawDataDirty[0])
                {
                    item.rbmkd();
                }

                // The clip rectangle is cleared for each annotation before anything of it is
                // drawn.
                m_rd.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);

                // A target projection is considered only when the crosshair is not Off and the
                // target is given in axis values.
                if (item.m_eTargetCrosshair != TargetCrossHair.Off && item.m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
                {
                    if (item.m_ddTargetProjection == null)
                    {
                        item.rbrnm();
                    }

                    // The projection is drawn when the crosshair is On. With Default, it is drawn
                    // when any of these hold: rbkpl while IdleOver, Drag, Selected or Release.
                    if (item.m_eTargetCrosshair == TargetCrossHair.On || (item.m_eTargetCrosshair == TargetCrossHair.Default &&
                        ((item.rbkpl && item.m_interactionState == UserInteractiveObject.InteractionState.IdleOver) || item.m_interactionState == UserInteractiveObject.InteractionState.Drag ||
                        item.m_interactionState == UserInteractiveObject.InteractionState.Selected || item.m_interactionState == UserInteractiveObject.InteractionState.Release)))
                    {
                        // The projection is drawn in the view's graphArea with a freshly computed
                        // 3D camera. Afterwards the caller's viewport, projection scaling and
                        // matrices are restored, and InitializeXYDraw returns the renderer to the
                        // 2D setup the text batch below needs.
                        ElvaRo.RenderingDefinitions.RectangleRD savedViewport = view.graphArea;

                        view.CalcCameraProjectionScaling();
                        m_rd.PrepareFor3D(false);

                        m_rd.SetViewAndProjectionMatrix(view.m_camera.rbmls);

                        m_rd.SetTransform(ElvaRo.RenderingDefinitions.EffectMatrix.World, SharpDX.Matrix.Identity);

                        // Flat color stays on for the rest of the method and is switched off after
                        // the batch.
                        m_rd.SetRenderState(ElvaRo.RenderingDefinitions.EffectParameter.UseFlatColor, true);

                        m_rd.SetViewPort(savedViewport);

                        m_rd.DrawWithDrawData(item.m_ddTargetProjection);

                        m_rd.SetViewPort(viewport);
                        view.CalcCameraProjectionScaling();

                        m_rd.SetViewAndProjectionMatrix(view.m_camera.rbmls);

                        m_rd.InitializeXYDraw();
                    }
                }

                // rbjlc adds this annotation's render objects to annotationObjects, and they are
                // all drawn in one batch below.
                rbjlc(item, annotationObjects);
            }
            m_rd.DrawRotatedStringBatch(annotationObjects, false);


            // The temporary render objects are disposed and the list cleared once the batch is
            // drawn.
            global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear<ElvaRo.WPF.Charting.Annotations.Annotation3DRD>(annotationObjects);

            // Switches flat color off again; it may have been switched on for a target projection.
            m_rd.SetRenderState(ElvaRo.RenderingDefinitions.EffectParameter.UseFlatColor, false);
        }
    }
}
