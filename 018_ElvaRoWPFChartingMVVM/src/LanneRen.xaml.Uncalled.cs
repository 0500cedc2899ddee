// Out of the build: first-commit method bodies of LanneRen.xaml.cs replaced by 016's (method-level join), kept verbatim.
// Each is a rewrite on members declared nowhere; the built method of the same name takes 016's body.
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX.Mathematics.Interop;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LightningChart
	{
			// amxsw (first commit)
        /// <summary>
        /// Draws points, then the line, then the title box. Title texts are only collected in
        /// titleTexts, not drawn here. The effect arguments are passed on to amxsx.
        /// </summary>
        private void amxsw(ElvaRo.WPF.ChartingMVVM.Series3D.PointLineSeries3D series, out List<BatchTextDrawItem> titleTexts, int effectArg1, int effectArg2, int effectArg3)
        {
            // Assigned before the visibility check, so the caller always receives a list. It is
            // empty when the series is hidden or its title is not drawn.
            titleTexts = new List<BatchTextDrawItem>();
            if (series.m_bVisible)
            {
                if (series.m_bIsDrawDataDirty)
                {
                    if (series != null)
                    {
                        series.SetSubNodeOwners(this.m_view3D);
                    }
                    series.PrepareForRender();
                    series.m_title.m_rectTextMeasured = RectangleRD.Empty;
                }
                this.m_rd.SetTransform(RenderingEngineBase.dmagn.amvej, this.m_view3D.m_camera.m_viewMtx);
                this.m_rd.SetTransform(RenderingEngineBase.dmagn.amvek, this.m_view3D.m_camera.m_projectionMtx);
                this.m_rd.SetMaterial(this.m_view3D.m_materialDefault);
                this.m_rd.SetRenderState<ElvaRo.RenderingEngine.RenderingEngineBase.rsmpz>(ElvaRo.RenderingEngine.RenderingEngineBase.DrawingSettings.amuzz, RenderingEngineBase.rsmpz.amvfq);
                this.m_rd.SetRenderState<RenderingEngineBase.Cull>(ElvaRo.RenderingEngine.RenderingEngineBase.DrawingSettings.amvah, RenderingEngineBase.Cull.amvea);
                this.amxrs(false);
                if (series.m_bPointsVisible && series.m_pointStyle != null)
                {
                    bool isShape2D = series.m_pointStyle.m_shapeType == ShapeType.Shape2D && series.m_pointStyle.m_shape2D != null;
                    ElvaRo.RenderingEngine.RenderingEngineBase.Material material = series.m_material.m_material;
                    ColorRD savedColor = material.m_emissiveColor;
                    // A feature number of 9 selects the shader path. Material is then passed as
                    // shader variables by amxsx instead of through anbca.
                    bool useEffect = this.m_rd.GetDirectX() == 9;
                    if (series.IsHighlighted())
                    {
                        ColorRD rhs;
                        // Each Blink draw increments m_iActiveEffectCount and uses m_colorBlinkGradient as the highlight colour.
                        if (series.m_mouseHighlight == Highlight.Blink)
                        {
                            series.amyys = true;
                            this.m_iActiveEffectCount++;
                            rhs = this.m_colorBlinkGradient;
                        }
                        else if (series.m_mouseHighlight == Highlight.Simple)
                        {
                            series.amyys = true;
                            rhs = Extensions.ToColorRD(DefaultColors.SimpleHighlightGradient);
                        }
                        else
                        {
                            series.amyys = false;
                            rhs = material.m_emissiveColor;
                        }
                        // In the fallback branch rhs equals amwvw, so the blend combines the
                        // colour with itself.
                        material.m_emissiveColor = material.m_emissiveColor.CalculateGradient(rhs, 50.0);
                        if (!useEffect)
                        {
                            this.m_rd.SetMaterial(material);
                        }
                    }
                    else
                    {
                        series.amyys = false;
                        // Non-highlighted points get an all-zero amwvw. On the shader path this
                        // value reaches amvaf through amxsx.
                        material.m_emissiveColor = ColorRD.FromArgb(0, 0, 0, 0);
                        if (!useEffect)
                        {
                            // Individual point colours, except for CompactPoints, use the view's
                            // anbto material with only amvol taken from the series.
                            if (series.m_bIndividualPointColors && series.m_pointsType != PointsType3D.CompactPoints)
                            {
                                this.m_view3D.anbto.amvol = material.m_specularColor;
                                this.m_rd.SetMaterial(this.m_view3D.anbto);
                            }
                            else
                            {
                                this.m_rd.SetMaterial(material);
                            }
                        }
                    }
                    // 2D shapes draw with the identity world matrix, amvao off and amtzx culling.
                    // Culling is set back to amvea at 148.
                    if (isShape2D)
                    {
                        this.m_rd.SetTransform(RenderingEngineBase.dmagn.amvet, this.m_mtxIdentity);
                        this.m_rd.SetRenderState(RenderingEngineBase.DrawingSettings.amvao, false);
                        this.m_rd.SetRenderState(RenderingEngineBase.DrawingSettings.amsxb, ColorRD.Black.ToArgb());
                        // 2D shapes that are not highlighted switch to the view's default
                        // material. This replaces whatever was set above. Highlighted ones keep
                        // the blended material.
                        if (!series.IsHighlighted())
                        {
                            this.m_rd.SetMaterial(this.m_view3D.m_materialDefault);
                        }
                        if (series.m_pointStyle.m_shape2D.m_enumShape == Shape.Bitmap)
                        {
                            if (series.m_pointStyle.m_shape2D.m_bAntialiasing)
                            {
                                this.m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);
                                this.m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);
                            }
                            else
                            {
                                this.m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.None);
                                this.m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.None);
                            }
                        }
                        this.m_rd.SetRenderState<RenderingEngineBase.Cull>(ElvaRo.RenderingEngine.RenderingEngineBase.DrawingSettings.amvah, RenderingEngineBase.Cull.None);
                    }
                    else
                    {
                        // 3D shapes clip against the view's planes. amvam follows series.anddh and
                        // is set back to true at 153.
                        this.m_rd.SetLighting(this.amxrn(this.m_view3D), this.m_view3D.m_camera.m_vLocation);
                        this.m_rd.SetRenderState(ElvaRo.RenderingEngine.RenderingEngineBase.DrawingSettings.amvam, series.anddh);
                        this.m_rd.SetTransform(RenderingEngineBase.dmagn.amvet, this.m_mtxIdentity);
                        this.m_rd.SetRenderState<RenderingEngineBase.Cull>(ElvaRo.RenderingEngine.RenderingEngineBase.DrawingSettings.amvah, RenderingEngineBase.Cull.amvea);
                    }
                    // Enables amvao for 3D shapes and disables it for 2D shapes, overriding the
                    // value set at 90.
                    this.m_rd.SetRenderState(ElvaRo.RenderingEngine.RenderingEngineBase.DrawingSettings.amvao, !isShape2D);
                    // angal and angan(0) before the draw are matched by angao and angam after it.
                    // amuym is then reset to transparent.
                    if (useEffect)
                    {
                        this.amxsx(series, effectArg1, effectArg2, effectArg3, material);
                        this.m_rd.CurrentEffectBegin();
                        this.m_rd.CurrentEffectBeginPass(0);
                    }
                    bool approximateTransparency = false;
                    // ShaderApproximation only defers an anggu call until after the draw.
                    // OrderingTriangles calls anggo with the camera's anbdn, and only while andfj
                    // is set.
                    switch (series.m_transparencyRenderMode)
                    {
                        case TransparencyRenderMode.ShaderApproximation:
                            approximateTransparency = true;
                            break;
                        case TransparencyRenderMode.OrderingTriangles:
                            if (series.andfj)
                            {
                                this.m_rd.Order3DTriangles(series.anddr, this.m_view3D.m_camera.m_vLocation);
                            }
                            break;
                    }
                    this.amxsu(series);
                    this.m_rd.DrawWith3DDrawData(series.anddr);
                    if (useEffect)
                    {
                        this.m_rd.CurrentEffectEndPass();
                        this.m_rd.CurrentEffectEnd();
                        this.m_rd.CurrentEffectSetValue<RawColor4>(RenderingEngineBase.ShaderVariables.amuym, new RawColor4(0f, 0f, 0f, 0f));
                    }
                    if (isShape2D)
                    {
                        this.m_rd.SetRenderState<RenderingEngineBase.Cull>(ElvaRo.RenderingEngine.RenderingEngineBase.DrawingSettings.amvah, RenderingEngineBase.Cull.amvea);
                    }
                    else
                    {
                        // The saved colour is put back only in the 3D branch.
                        material.m_emissiveColor = savedColor;
                        this.m_rd.SetRenderState(ElvaRo.RenderingEngine.RenderingEngineBase.DrawingSettings.amvam, true);
                    }
                    // Clears the effect that amxsx may have installed with angai.
                    this.m_rd.CurrentEffectSet(null);
                    if (approximateTransparency)
                    {
                        this.m_rd.anggu();
                    }
                }
                if (series.m_bLineVisible && series.m_lineStyle != null && series.ancek != null)
                {
                    bool highlighted = false;
                    ColorRD lineColor = series.m_lineStyle.m_color;
                    // Unlike points, a line also counts as highlighted when it is the view's
                    // anaby.amuyx object. With Highlight.Off the colour is left unchanged.
                    if (series == this.m_view3D.m_mousedObject.Item || series.IsHighlighted())
                    {
                        if (series.m_mouseHighlight == Highlight.Blink)
                        {
                            this.m_iActiveEffectCount++;
                            lineColor = this.m_colorBlinkGradient;
                            highlighted = true;
                        }
                        else if (series.m_mouseHighlight == Highlight.Simple)
                        {
                            lineColor = lineColor.CalculateGradient(Extensions.ToColorRD(DefaultColors.SimpleHighlightGradient), 50.0);
                            highlighted = true;
                        }
                    }
                    // Captured so the buffer colour can be restored after drawing. Multi-colour
                    // lines instead call FreeDrawData.
                    ColorRD originalLineColor = series.m_lineStyle.m_color;
                    if (highlighted)
                    {
                        this.m_rd.ChangeVerticeColors3D(series.ancek, lineColor);
                    }
                    // Only Normal antialiasing turns amwcm on here. The None case sets it back to
                    // true at 255.
                    this.m_rd.EnableAntiAlias(series.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal);
                    // Built field by field so that only amvok carries the line colour. The other
                    // fields come from the series material.
                    ElvaRo.RenderingEngine.RenderingEngineBase.Material lineMaterial = default(ElvaRo.RenderingEngine.RenderingEngineBase.Material);
                    lineMaterial.m_ambientColor = series.m_material.m_material.amvoj;
                    lineMaterial.m_diffuseColor = lineColor;
                    lineMaterial.m_specularColor = series.m_material.m_material.amvol;
                    lineMaterial.m_emissiveColor = series.m_material.m_material.amwvw;
                    lineMaterial.m_fSpecularPower = series.m_material.m_material.amwvx;
                    bool withShading = series.m_lineStyle.m_enumLineOptimization == LineOptimization.NormalWithShading;
                    this.amxtm(withShading);
                    this.m_rd.SetMaterial(this.m_view3D.m_materialDefault);
                    bool approximateLineTransparency = false;
                    switch (series.m_transparencyRenderMode)
                    {
                        case TransparencyRenderMode.ShaderApproximation:
                            approximateLineTransparency = true;
                            break;
                        case TransparencyRenderMode.OrderingTriangles:
                            if (series.andfj)
                            {
                                this.m_rd.Order3DTriangles(series.ancek, this.m_view3D.m_camera.m_vLocation);
                            }
                            break;
                    }
                    // andfj is cleared only here, after both the point buffer (134) and the line
                    // buffer (203) have had their chance at anggo. If the line is not drawn, the
                    // flag stays set.
                    series.andfj = false;
                    this.amxsu(series);
                    this.m_rd.DrawWith3DDrawData(series.ancek);
                    if (highlighted)
                    {
                        if (series.m_bMultiColorLine)
                        {
                            series.FreeDrawData();
                        }
                        else
                        {
                            this.m_rd.ChangeVerticeColors3D(series.ancek, originalLineColor);
                        }
                    }
                    // Per-point shapes (anddo) are drawn once at each anddq transform. This
                    // happens only for non-Normal optimisation with a Solid pattern. anddt must be
                    // at least as long as anddq, and its Index values must lie within the point
                    // array for the point type.
                    if (series.m_lineStyle.m_enumLineOptimization != LineOptimization.Normal && series.m_lineStyle.m_enumPattern == LinePattern.Solid && series.anddq != null && series.anddq.Length > 0)
                    {
                        if (series.m_bMultiColorLine)
                        {
                            for (int index = 0; index < series.anddq.Length; ++index)
                            {
                                this.m_rd.SetTransform(RenderingEngineBase.dmagn.amvet, series.anddq[index]);
                                int pointIndex = series.anddt[index].Index;
                                // A highlighted line ignores per-point colours. Other point types
                                // keep the previous amvok.
                                if (highlighted)
                                    lineMaterial.m_diffuseColor = lineColor;
                                else if (series.m_pointsType == PointsType3D.XYZ)
                                    lineMaterial.m_diffuseColor = Extensions.ToColorRD(series.m_points[pointIndex].Color);
                                else if (series.m_pointsType == PointsType3D.CompactPointsColor)
                                    lineMaterial.m_diffuseColor = ColorRD.FromArgb(series.m_pointsCompactColored[pointIndex].Color);
                                this.m_rd.SetMaterial(this.m_view3D.m_materialDefault);
                                this.m_rd.ChangeVerticeColors3D(series.anddo, lineMaterial.m_diffuseColor);
                                this.m_rd.DrawMesh(series.anddo);
                            }
                        }
                        else
                        {
                            // Recolours anddo once for all copies and restores it afterwards, so
                            // the stored colour is unchanged after the loop.
                            if (highlighted)
                                this.m_rd.ChangeVerticeColors3D(series.anddo, lineColor);
                            for (int index = 0; index < series.anddq.Length; ++index)
                            {
                                this.m_rd.SetTransform(RenderingEngineBase.dmagn.amvet, series.anddq[index]);
                                this.m_rd.DrawMesh(series.anddo);
                            }
                            if (highlighted)
                                this.m_rd.ChangeVerticeColors3D(series.anddo, originalLineColor);
                        }
                    }
                    if (series.m_lineStyle.m_enumAntiAliasing == LineAntialias.None)
                    {
                        this.m_rd.EnableAntiAlias(true);
                    }
                    if (approximateLineTransparency)
                    {
                        this.m_rd.anggu();
                    }
                }
                // Resets the world matrix, amvao, amsxb and material before the title box is drawn
                // in screen space.
                this.m_rd.SetTransform(RenderingEngineBase.dmagn.amvet, this.m_mtxIdentity);
                this.m_rd.SetRenderState(RenderingEngineBase.DrawingSettings.amvao, false);
                this.m_rd.SetRenderState(RenderingEngineBase.DrawingSettings.amsxb, ColorRD.Black.ToArgb());
                this.m_rd.SetMaterial(this.m_view3D.m_materialDefault);
                if (series.m_title.m_bVisible && !string.IsNullOrEmpty(series.m_title.m_strTitleText))
                {
                    // Projects the title's world offset to screen coordinates and truncates it to
                    // whole pixels.
                    SharpDX.Vector2 vector2 = this.m_view3D.Convert3DWorldCoordToScreenCoord(new SharpDX.Vector3((float)series.m_title.m_worldOffset.X, (float)series.m_title.m_worldOffset.Y, (float)series.m_title.m_worldOffset.Z), false);
                    PointInt pointInt = new PointInt((int)vector2.X, (int)vector2.Y);
                    if (series.m_title.m_rectTextMeasured.IsEmpty)
                    {
                        series.m_title.m_rectTextMeasured = this.amxcp(series.m_title.m_strTitleText, series.m_title.m_font);
                    }
                    BatchTextDrawItem textCreationParams = new BatchTextDrawItem(series.m_title, series.m_title, series.m_title.m_strTitleText, new ElvaRo.RenderingDefinitions.PointFloat((float)pointInt.X, (float)pointInt.Y), series.m_title.m_font, series.m_title.m_color, 0.0f, 0.0f, series.m_title.m_dAngle, ref series.m_title.m_rectTextMeasured);
                    // Shadow copies are added before the main text so they precede it in the list.
                    titleTexts.AddRange((IEnumerable<BatchTextDrawItem>)series.m_title.m_shadow.CreateShadowTexts(textCreationParams));
                    titleTexts.Add(textCreationParams);
                    this.m_rd.SetRenderState<ElvaRo.RenderingEngine.RenderingEngineBase.rsmpz>(ElvaRo.RenderingEngine.RenderingEngineBase.DrawingSettings.amuzz, RenderingEngineBase.rsmpz.amvfq);
                    // Centres the box on the projected point. For example, an 80 × 20 title at
                    // (200, 100) gives the rectangle (160, 90, 80, 20).
                    RectangleRD rectangleRd = new RectangleRD((float)pointInt.X - series.m_title.m_rectTextMeasured.Width / 2f, (float)pointInt.Y - series.m_title.m_rectTextMeasured.Height / 2f, series.m_title.m_rectTextMeasured.Width, series.m_title.m_rectTextMeasured.Height);
                    ElvaRo.RenderingDefinitions.PointFloat mixPoint = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);
                    this.m_PaintRectangle(rectangleRd, mixPoint, series.m_title.m_fill, false, RectangleRD.Empty, series.m_title.m_dAngle, series.m_title.m_border.m_style, (float)series.m_title.m_border.m_dWidth, series.m_title.m_border.m_color1, series.m_title.m_border.m_color2, false);
                }
                this.m_rd.DisableLights();
            }
        }
		// amxsx (first commit)
        internal void amxsx(ElvaRo.WPF.ChartingMVVM.Series3D.PointLineSeries3D series, int effectArg1, int effectArg2, int effectArg3, ElvaRo.RenderingEngine.RenderingEngineBase.Material material)
        {
            // Creates and installs an effect only when angge is false. The fourth flag argument is
            // always 0. Angge is checked again after this, because if it is still false no shader
            // variable is set.
            if (!this.m_rd.CurrentEffectLoaded())
            {
                this.m_rd.CurrentEffectSet(this.m_rd.LoadEffect(EffectFlags.BasicEffect, new int[4] { effectArg1, effectArg2, effectArg3, 0 }));
            }
            if (this.m_rd.CurrentEffectLoaded())
            {
                bool isShape2D = series.m_pointStyle.m_shapeType == ShapeType.Shape2D;
                this.m_rd.CurrentEffectSetTechnique(RenderingEngineBase.ShaderPassVariables.amuzh);
                this.m_rd.CurrentEffectSetValue(RenderingEngineBase.ShaderVariables.amuzl, this.m_view3D.m_camera.m_viewAndProjMtx);
                this.m_rd.CurrentEffectSetValue(RenderingEngineBase.ShaderVariables.amvaa, this.m_view3D.m_camera.m_vLocation);
                if (isShape2D)
                {
                    // The amvad/amvab pairs select the shading mode: 16/7 with the amtqi texture
                    // for bitmaps, 0/6 for other 2D shapes, and 0/0 with the amuu colour for 3D
                    // shapes. m_pointStyle, and m_shape2D for 2D shapes, must be non-null.
                    if (series.m_pointStyle.m_shape2D.m_enumShape == Shape.Bitmap)
                    {
                        this.m_rd.CurrentEffectSetValue(RenderingEngineBase.ShaderVariables.amvad, 16);
                        this.m_rd.CurrentEffectSetValue(RenderingEngineBase.ShaderVariables.amvab, 7);
                        this.m_rd.CurrentEffectSetTexture(RenderingEngineBase.ShaderVariables.amoa, series.m_pointStyle.m_shape2D.m_iBitmapResourceIndex);
                    }
                    else
                    {
                        this.m_rd.CurrentEffectSetValue(RenderingEngineBase.ShaderVariables.amvad, 0);
                        this.m_rd.CurrentEffectSetValue(RenderingEngineBase.ShaderVariables.amvab, 6);
                    }
                }
                else
                {
                    this.m_rd.CurrentEffectSetValue(RenderingEngineBase.ShaderVariables.amvad, 0);
                    this.m_rd.CurrentEffectSetValue(RenderingEngineBase.ShaderVariables.amvab, 0);
                    this.m_rd.CurrentEffectSetValue(RenderingEngineBase.ShaderVariables.amuu, Extensions.amvry(material.m_specularColor));
                }
                // Negative half-extents of the view box. For example, a width of 200 sends -100.
                this.m_rd.CurrentEffectSetValue(RenderingEngineBase.ShaderVariables.amvq, (float)(-this.m_view3D.m_dimensions.m_dWidth / 2.0));
                this.m_rd.CurrentEffectSetValue(RenderingEngineBase.ShaderVariables.anb, (float)(-this.m_view3D.m_dimensions.m_dHeight / 2.0));
                this.m_rd.CurrentEffectSetValue(RenderingEngineBase.ShaderVariables.amy, (float)(-this.m_view3D.m_dimensions.m_dDepth / 2.0));
                this.m_rd.CurrentEffectSetValue(RenderingEngineBase.ShaderVariables.amss, this.m_bClipDrawingOnAxesRange ? 1 : 0);
                // Reciprocal of the control size in pixels. For example, 800 × 600 gives (0.00125,
                // 0.001667). Because the ints are cast to float first, a zero size gives Infinity
                // instead of throwing.
                this.m_rd.CurrentEffectSetValue(RenderingEngineBase.ShaderVariables.amst, new SharpDX.Vector2(1f / (float)this.m_iClientSizeW, 1f / (float)this.m_iClientSizeH));
                // A non-highlighted series sends a fully transparent amvaf. The caller has already
                // set material.amwvw to all-zero in that case.
                if (series.IsHighlighted())
                {
                    this.m_rd.CurrentEffectSetValue(RenderingEngineBase.ShaderVariables.amvaf, Extensions.amvry(material.m_emissiveColor));
                }
                else
                {
                    this.m_rd.CurrentEffectSetValue(RenderingEngineBase.ShaderVariables.amvaf, new RawColor4(0f, 0f, 0f, 0f));
                }
                this.m_rd.CurrentEffectCommitChanges();
                this.amxrr(this.m_view3D);
            }
        }
		// amxsy (first commit)
        /// <summary>
        /// Collects the items of all visible bar series, gives each a depth key from the camera's
        /// anbdn, sorts them, and draws bars and labels in that order.
        /// </summary>
        private void amxsy(List<ElvaRo.WPF.ChartingMVVM.Series3D.BarSeries3D> barSeriesList)
        {
            // With no view, reports a recoverable NullReference message and draws nothing.
            if (this.m_view3D == null)
            {
                this.HandleChartMessage(MessageSeverity.RecoverableError, MessageType.NullReference, this.m_rd, RenderingEngineBase.EffectPassNames.amvaj, null, false, null);
            }
            else
            {
                List<BarDrawItemData3D> any_new = new List<BarDrawItemData3D>();
                foreach (ElvaRo.WPF.ChartingMVVM.Series3D.BarSeries3D barSeries3d in barSeriesList)
                {
                    if (barSeries3d.m_bVisible)
                    {
                        if (barSeries3d.m_bIsDrawDataDirty)
                        {
                            if (barSeries3d != null)
                            {
                                barSeries3d.SetSubNodeOwners(this.m_view3D);
                            }
                            barSeries3d.RebuildDrawData();
                        }
                        any_new.AddRange((IEnumerable<BarDrawItemData3D>)barSeries3d.m_listBarItemDrawData);
                    }
                }
                foreach (BarDrawItemData3D item in any_new)
                {
                    item.CalculateDistanceToCamera(this.m_view3D.m_camera.m_vLocation);
                }
                Comparison<BarDrawItemData3D> comparison = new Comparison<BarDrawItemData3D>(this.amxsz);
                any_new.Sort(comparison);
                List<ElvaRo.WPF.ChartingMVVM.Helpers.eq> clipPlanes = this.amxrn(this.m_view3D);
                this.m_rd.SetLighting(clipPlanes, this.m_view3D.m_camera.m_vLocation);
                this.m_rd.SetTransform(ElvaRo.RenderingEngine.RenderingEngineBase.dmagn.amvej, this.m_view3D.m_camera.m_viewMtx);
                this.m_rd.SetTransform(ElvaRo.RenderingEngine.RenderingEngineBase.dmagn.amvek, this.m_view3D.m_camera.m_projectionMtx);
                this.m_rd.SetRenderState(ElvaRo.RenderingEngine.RenderingEngineBase.DrawingSettings.amvao, true);
                this.m_view3D.CalcCameraProjectionScaling();
                RectangleRD viewport = this.m_view3D.m_rectfMarginArea;
                this.m_rd.SetClipRect(viewport);
                foreach (BarDrawItemData3D item in any_new)
                {
                    ElvaRo.WPF.ChartingMVVM.Series3D.BarSeries3D barSeries = item.Series;
                    // The viewport is set again for every item because drawing a value label or
                    // title (421, 440) switches it to the whole control area, 0,0 to amwza ×
                    // amwyz.
                    this.m_rd.SetViewPort(viewport);
                    this.m_rd.SetTransform(ElvaRo.RenderingEngine.RenderingEngineBase.dmagn.amvet, item.WorldTransform);
                    if (item.DrawData != null)
                    {
                        this.m_rd.SetViewAndProjectionMatrix(this.m_view3D.m_camera.m_viewAndProjMtx);
                        ElvaRo.RenderingEngine.RenderingEngineBase.Material material = barSeries.m_material.m_material;
                        // Any highlight mode other than Blink uses the default highlight colour.
                        if (item.Series.IsHighlighted())
                        {
                            ColorRD rhs;
                            if (item.Series.m_mouseHighlight == Highlight.Blink)
                            {
                                barSeries.amyys = true;
                                this.m_iActiveEffectCount++;
                                rhs = this.m_colorBlinkGradient;
                            }
                            else
                            {
                                barSeries.amyys = true;
                                rhs = Extensions.ToColorRD(DefaultColors.SimpleHighlightGradient);
                            }
                            material.m_emissiveColor = material.m_emissiveColor.CalculateGradient(rhs, 50.0);
                        }
                        else
                        {
                            barSeries.amyys = false;
                        }
                        this.m_rd.SetMaterial(material);
                        // amvao is on only while the bar mesh itself is drawn.
                        this.m_rd.SetRenderState<ElvaRo.RenderingEngine.RenderingEngineBase.rsmpz>(ElvaRo.RenderingEngine.RenderingEngineBase.DrawingSettings.amuzz, RenderingEngineBase.rsmpz.amvfq);
                        this.m_rd.SetRenderState(ElvaRo.RenderingEngine.RenderingEngineBase.DrawingSettings.amvao, true);
                        if (item.DrawData != null)
                        {
                            this.m_rd.DrawWith3DDrawData(item.DrawData);
                        }
                        this.m_rd.SetRenderState(ElvaRo.RenderingEngine.RenderingEngineBase.DrawingSettings.amvao, false);
                    }
                    if (item.Text != null)
                    {
                        this.m_view3D.CalcCameraProjectionScaling();
                        // Labels are anchored at the projected Maximum corner of the item's anbcx
                        // box.
                        SharpDX.Vector2 vector2 = this.m_view3D.Convert3DWorldCoordToScreenCoord(item.Bounds.Maximum, false);
                        // The value label style belongs to the series and is shared by its items,
                        // so its text is overwritten just before each item's label is drawn.
                        barSeries.m_valueLabelStyle.m_strTitleText = item.Text;
                        // With flat shading, amvab is switched to Gouraud for the label and then
                        // back to Flat. The camera's anbdv is applied again after each viewport
                        // change.
                        if (this.m_view3D.m_bUseFlatShading)
                        {
                            this.m_rd.SetRenderState(ElvaRo.RenderingEngine.RenderingEngineBase.DrawingSettings.amvab, Extensions.amwih(ShadeMode.Gouraud));
                        }
                        this.m_rd.SetViewPort(new RectangleRD(0.0f, 0.0f, (float)this.m_iClientSizeW, (float)this.m_iClientSizeH));
                        this.m_view3D.CalcCameraProjectionScaling();
                        this.m_rd.SetViewAndProjectionMatrix(this.m_view3D.m_camera.m_viewAndProjMtx);
                        this.amxtc(new PointFloat(vector2.X, vector2.Y), barSeries.m_valueLabelStyle);
                        if (this.m_view3D.m_bUseFlatShading)
                        {
                            this.m_rd.SetRenderState(ElvaRo.RenderingEngine.RenderingEngineBase.DrawingSettings.amvab, Extensions.amwih(ShadeMode.Flat));
                        }
                        this.m_view3D.CalcCameraProjectionScaling();
                        this.m_rd.SetViewAndProjectionMatrix(this.m_view3D.m_camera.m_viewAndProjMtx);
                    }
                    if (item.m_title != null && item.m_title.m_bVisible)
                    {
                        this.m_view3D.CalcCameraProjectionScaling();
                        SharpDX.Vector2 vector2 = this.m_view3D.Convert3DWorldCoordToScreenCoord(item.Bounds.Maximum, false);
                        if (this.m_view3D.m_bUseFlatShading)
                        {
                            this.m_rd.SetRenderState(ElvaRo.RenderingEngine.RenderingEngineBase.DrawingSettings.amvab, Extensions.amwih(ShadeMode.Gouraud));
                        }
                        this.m_rd.SetViewPort(new RectangleRD(0.0f, 0.0f, (float)this.m_iClientSizeW, (float)this.m_iClientSizeH));
                        this.m_view3D.CalcCameraProjectionScaling();
                        this.m_rd.SetViewAndProjectionMatrix(this.m_view3D.m_camera.m_viewAndProjMtx);
                        this.amxtc(new PointFloat(vector2.X, vector2.Y), item.m_title);
                        if (this.m_view3D.m_bUseFlatShading)
                        {
                            this.m_rd.SetRenderState(ElvaRo.RenderingEngine.RenderingEngineBase.DrawingSettings.amvab, Extensions.amwih(ShadeMode.Flat));
                        }
                        this.m_view3D.CalcCameraProjectionScaling();
                        this.m_rd.SetViewAndProjectionMatrix(this.m_view3D.m_camera.m_viewAndProjMtx);
                    }
                }
                if (this.m_view3D.m_bUseFlatShading)
                {
                    this.m_rd.SetRenderState(ElvaRo.RenderingEngine.RenderingEngineBase.DrawingSettings.amvab, Extensions.amwih(ShadeMode.Gouraud));
                }
                if (this.m_view3D.m_bUseFlatShading)
                {
                    this.m_rd.SetRenderState(ElvaRo.RenderingEngine.RenderingEngineBase.DrawingSettings.amvab, Extensions.amwih(ShadeMode.Flat));
                }
                this.m_rd.SetRenderState<ElvaRo.RenderingEngine.RenderingEngineBase.rsmpz>(ElvaRo.RenderingEngine.RenderingEngineBase.DrawingSettings.amuzz, RenderingEngineBase.rsmpz.amvfq);
                this.m_rd.SetTransform(ElvaRo.RenderingEngine.RenderingEngineBase.dmagn.amvet, this.m_mtxIdentity);
                this.m_rd.SetRenderState(ElvaRo.RenderingEngine.RenderingEngineBase.DrawingSettings.amvao, false);
                this.m_rd.SetRenderState(ElvaRo.RenderingEngine.RenderingEngineBase.DrawingSettings.amsxb, ColorRD.Black.ToArgb());
                this.m_rd.SetMaterial(this.m_view3D.m_materialDefault);
                this.m_rd.DisableLights();
            }
        }
		// amxta (first commit)
        /// <summary>
        /// Draws the mesh models for one rendering order. When none is visible, it returns before
        /// any render state is changed.
        /// </summary>
        private void amxta(MeshModelRenderingOrder renderingOrder)
        {
            List<ElvaRo.WPF.ChartingMVVM.Views.View3D.MeshModel> meshmodels = this.m_view3D.anbod();
            int visibleCount = 0;
            foreach (ElvaRo.WPF.ChartingMVVM.Views.View3D.MeshModel meshModel in meshmodels)
            {
                if (meshModel != null && meshModel.m_bVisible && meshModel.m_meshModelRenderingOrder == renderingOrder)
                {
                    // Rebuilds a model when anbiq is set or when its anbil or amuxh data is
                    // missing.
                    if (meshModel.m_bIsDrawDataDirty || meshModel.m_mesh == null || meshModel.m_mesh.amuxh == null)
                    {
                        meshModel.SetSubNodeOwners(this.m_view3D);
                        meshModel.RebuildDrawData();
                    }
                    ++visibleCount;
                }
            }
            if (visibleCount <= 0)
                return;
            List<Helpers.eq> list = this.amxrn(this.m_view3D);
            this.m_rd.SetLighting(list, this.m_view3D.m_camera.m_vLocation);
            this.m_rd.SetTransform(ElvaRo.RenderingEngine.RenderingEngineBase.dmagn.amvej, this.m_view3D.m_camera.m_viewMtx);
            this.m_rd.SetTransform(ElvaRo.RenderingEngine.RenderingEngineBase.dmagn.amvek, this.m_view3D.m_camera.m_projectionMtx);
            this.m_rd.SetRenderState<ElvaRo.RenderingEngine.RenderingEngineBase.rsmpz>(ElvaRo.RenderingEngine.RenderingEngineBase.DrawingSettings.amuzz, RenderingEngineBase.rsmpz.amvfq);
            // The sampler uses anisotropic min and mag filtering with no mip filter. These
            // settings are shared by all models in this pass.
            this.m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.BorderColor, 0);
            this.m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.Anisotropic);
            this.m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.Anisotropic);
            this.m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MipFilter, ElvaRo.RenderingDefinitions.TextureFilter.None);
            foreach (ElvaRo.WPF.ChartingMVVM.Views.View3D.MeshModel meshModel in meshmodels)
            {
                if (meshModel.m_bVisible && meshModel.m_meshModelRenderingOrder == renderingOrder && meshModel.m_mesh != null)
                {
                    ColorRD colorRd_CurrentFill = ColorRD.Empty;
                    ColorRD wireframeColor = ColorRD.Empty;
                    ColorRD highlightFillColor = ColorRD.Empty;
                    ColorRD emmlDColor = ColorRD.Empty;
                    // Addressing for U, V and W comes from the model's anbif value cast to the
                    // engine's mode.
                    this.m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressU, (RenderingEngineBase.TextureAddressMode)meshModel.anbif);
                    this.m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressV, (RenderingEngineBase.TextureAddressMode)meshModel.anbif);
                    this.m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressW, (RenderingEngineBase.TextureAddressMode)meshModel.anbif);
                    this.m_rd.SetRenderState<Cull>(ElvaRo.RenderingEngine.RenderingEngineBase.DrawingSettings.amvah, meshModel.m_cull);
                    this.m_rd.SetTransform(ElvaRo.RenderingEngine.RenderingEngineBase.dmagn.amvet, meshModel.amtbu);
                    if (meshModel.m_bRenderFill && meshModel.m_mesh != null)
                        colorRd_CurrentFill = meshModel.m_mesh.amwpn.amwph.amwvw;
                    if (meshModel.m_bRenderWireframe)
                    {
                        meshModel.anbjd();
                        if (meshModel.anbim != null)
                            wireframeColor = meshModel.anbim.amwpn.amwph.amwvw;
                    }
                    if (meshModel.IsHighlighted())
                    {
                        if (meshModel.m_mouseHighlight == Highlight.Blink)
                        {
                            this.m_iActiveEffectCount++;
                            emmlDColor = this.m_colorBlinkGradient;
                        }
                        else
                            emmlDColor = Extensions.ToColorRD(DefaultColors.SimpleHighlightGradient);
                        // Meshes blend the highlight at weight 25.0, while point, bar and line
                        // highlights use 50.0. highlightFillColor stays Empty when the mesh is not
                        // highlighted.
                        if (meshModel.m_mesh != null)
                            highlightFillColor = meshModel.m_mesh.amwpn.amwph.amwvw.CalculateGradient(emmlDColor, 25.0);
                    }
                    // The fill and wireframe colours captured above are written back after angck.
                    // This keeps the stored amwph.amwvw values as they were before the call. Each
                    // is restored only if it was captured, so a non-Empty value is required.
                    if (meshModel.m_mesh != null)
                    {
                        this.m_rd.DrawEngineMesh(meshModel.m_mesh, meshModel.anbim, meshModel.m_bRenderFill, meshModel.m_bRenderWireframe, (RenderingEngineBase.Cull)meshModel.m_cull, Extensions.amwih(meshModel.m_shadeMode), highlightFillColor);
                        if (!colorRd_CurrentFill.IsEmpty)
                            meshModel.m_mesh.amwpn.amwph.amwvw = colorRd_CurrentFill;
                    }
                    if (!wireframeColor.IsEmpty && meshModel.anbim != null)
                        meshModel.anbim.amwpn.amwph.amwvw = wireframeColor;
                }
            }
            // Restores the identity matrix, Gouraud shading, amtzx culling and the default
            // material for later drawing.
            this.m_rd.SetTransform(ElvaRo.RenderingEngine.RenderingEngineBase.dmagn.amvet, this.m_mtxIdentity);
            this.m_rd.SetRenderState(ElvaRo.RenderingEngine.RenderingEngineBase.DrawingSettings.amvab, Extensions.amwih(ShadeMode.Gouraud));
            this.m_rd.SetRenderState<RenderingEngineBase.Cull>(ElvaRo.RenderingEngine.RenderingEngineBase.DrawingSettings.amvah, RenderingEngineBase.Cull.None);
            this.m_rd.SetMaterial(this.m_view3D.m_materialDefault);
        }
}
}
