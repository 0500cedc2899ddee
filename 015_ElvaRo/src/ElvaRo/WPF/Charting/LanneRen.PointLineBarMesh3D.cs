/*
 * Draws the chart's 3D point-line series, bar series and mesh models through m_rd. Each method
 * sets camera transforms, lights, materials and render states before it draws and sets defaults
 * again afterwards. DrawPointLineSeries3D draws the points, then the line and its tube joints. It
 * fills the background of the series title and hands the title text back as batch items through
 * its out list, while rbjrn fills the effect constants that its DirectX 9 point path needs.
 * DrawBarSeries3D gathers bar items from every visible bar series, orders them far to near with
 * CompareBarsByDepth, and draws each with its labels. DrawMeshModels draws the models of one
 * rendering order, and the main draws sit between CheckTransparencyPass and
 * FinishTransparencyPass, which share a flag passed by ref.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Series3D;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.View3D;
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;


namespace ElvaRo.WPF.Charting {
    /// <summary>Chart control.</summary>
    public sealed partial class LightningChart : ContentControl, IChartNodeInt, IWeakEventListener, IChartNode, IDisposable {

        /// <summary>
        /// Renders a 3D point line series.
        /// </summary >
        private void DrawPointLineSeries3D(ElvaRo.WPF.Charting.Series3D.PointLineSeries3D series, out List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> titleDrawInfos, int shaderVariant, int directionalLightCount, int pointLightCount) {
            // The out list is created before the visibility check, so a hidden series hands back
            // an empty list rather than leaving it unassigned or null.
            titleDrawInfos = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
            if (series.m_bVisible) {
                // When rbmdm is set, the series is reparented to the view and its shapes are
                // prepared again. The measured title rectangle is reset to Empty, so the title
                // text is measured again further down before its background is sized.
                if (series.rbmdm) {
                    series?.SetNewParent(this.m_view3D);
                    series.PrepareShapesForDrawing();
                    series.m_title.m_rectTextMeasured = RectangleRD.Empty;
                }
                // set camera matrices
                m_rd.SetTransform(global::ElvaRo.RenderingDefinitions.TransformState.View, m_view3D.m_camera.viewMatrix);
                m_rd.SetTransform(global::ElvaRo.RenderingDefinitions.TransformState.Projection, m_view3D.m_camera.projMatrix);
                m_rd.SetMaterial(m_view3D.m_materialDefault);
                // set culling
                m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ZEnable, global::ElvaRo.RenderingDefinitions.ZBufferType.UseZBuffer);
                m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.CullMode, global::ElvaRo.RenderingDefinitions.Cull.Counterclockwise);
                SetUseDirectLightOnly(false);

                // draw points of the series
                if (series.m_bPointsVisible && series.m_pointStyle != null) {
                    // if the used effect is PointSprites the shader constants needs to set first.
                    bool isPointSprite = m_rd.GetDirectX() == 9;
                    // Under DirectX 9 the points are drawn through an effect. If none is loaded
                    // yet, a BasicEffect is loaded here with shaderVariant and the two light
                    // counts in its variant array.
                    if (isPointSprite && !m_rd.CurrentEffectLoaded()) {
                        m_rd.CurrentEffectSet(m_rd.LoadEffect(ElvaRo.RenderingDefinitions.EffectFlags.BasicEffect, new int[] { shaderVariant, directionalLightCount, pointLightCount, 0 }));
                        SetUseDirectLightOnly(false);
                    }
                    // Drawing 2D sprites needs both the Shape2D type and a non-null m_shape2D. A
                    // Shape2D type without a shape object takes the lit 3D branch instead.
                    bool sprite2DEnabled = series.m_pointStyle.m_shapeType == ShapeType.Shape2D && series.m_pointStyle.m_shape2D != null;
                    // origAmbientColor keeps the emissive colour as it was before the highlight
                    // changes below. It is written back after the draw when the points were not 2D
                    // sprites.
                    ElvaRo.RenderingEngine.RenderingEngineBase.Material material = series.m_material.m_material;
                    RenderingDefinitions.ColorRD origAmbientColor = material.m_emissiveColor;

                    // update material in case of highlighting
                    RenderingDefinitions.ColorRD highlightColor;

                    // A highlighted series has its emissive colour blended with weight 50 towards
                    // the highlight colour. Blink uses rbiwi and increments rbixa, and Simple uses
                    // the default highlight gradient. Any other mode blends the emissive colour
                    // with itself and marks the series as not drawn highlighted.
                    if (series.IsHighlighted()) {
                        if (series.m_mouseHighlight == Highlight.Blink) {
                            series.m_bIsDrawnHighlighted = true;
                            rbixa++;
                            highlightColor = rbiwi;
                        }
                        else if (series.m_mouseHighlight == Highlight.Simple) {
                            series.m_bIsDrawnHighlighted = true;
                            highlightColor = DefaultColors.SimpleHighlightGradient.ToColorRD();
                        }
                        else {
                            series.m_bIsDrawnHighlighted = false;
                            highlightColor = material.m_emissiveColor;
                        }
                        material.m_emissiveColor = material.m_emissiveColor.CalculateGradient(highlightColor, 50);

                        // apply the highlight color to the material immediately if we don't support shader info
                        // as per point sprite
                        if (!isPointSprite) {
                            m_rd.SetMaterial(material);
                        }
                    }
                    else {
                        // An unhighlighted series gets a transparent black emissive colour. With
                        // individual point colours, and a points type other than CompactPoints,
                        // the view's diffuse material is used instead of the series material,
                        // after it is given the series material's specular colour.
                        series.m_bIsDrawnHighlighted = false;
                        material.m_emissiveColor = RenderingDefinitions.ColorRD.FromArgb(0, 0, 0, 0);
                        if (!isPointSprite) {
                            if (series.m_bIndividualPointColors && series.m_pointsType != PointsType3D.CompactPoints) {
                                // set material color for drawing shapes
                                this.m_view3D.m_materialDiffuse.m_specularColor = material.m_specularColor;
                                m_rd.SetMaterial(m_view3D.m_materialDiffuse);
                            }
                            else {
                                m_rd.SetMaterial(material);
                            }
                        }
                    }

                    // set vertex shader only in case of 2D shape point
                    if (sprite2DEnabled) {
                        // 2D sprites are drawn with an identity world transform, no specular,
                        // black ambient and, further down, culling turned off, so both faces of
                        // the flat sprites are drawn.
                        m_rd.SetTransform(global::ElvaRo.RenderingDefinitions.TransformState.World, m_mtxIdentity);
                        m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, false);
                        m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.Ambient, RenderingDefinitions.ColorRD.Black.ToArgb());

                        // Unless the series is highlighted, the default material replaces any
                        // material set above for 2D sprites.
                        if (!series.IsHighlighted()) {
                            m_rd.SetMaterial(m_view3D.m_materialDefault);
                        }
                        // Bitmap sprites use linear min and mag filtering on sampler 0 when
                        // anti-aliasing is on, and no filtering when it is off.
                        if (series.m_pointStyle.m_shape2D.m_enumShape == Shape.Bitmap) {
                            if (series.m_pointStyle.m_shape2D.m_bAntialiasing) {
                                m_rd.SetSamplerState(
                                    0,
                                    ElvaRo.RenderingDefinitions.SamplerState.MinFilter,
                                    ElvaRo.RenderingDefinitions.TextureFilter.Linear);
                                m_rd.SetSamplerState(
                                    0,
                                    ElvaRo.RenderingDefinitions.SamplerState.MagFilter,
                                    ElvaRo.RenderingDefinitions.TextureFilter.Linear);
                            }
                            else {
                                m_rd.SetSamplerState(
                                    0,
                                    ElvaRo.RenderingDefinitions.SamplerState.MinFilter,
                                    ElvaRo.RenderingDefinitions.TextureFilter.None);
                                m_rd.SetSamplerState(
                                    0,
                                    ElvaRo.RenderingDefinitions.SamplerState.MagFilter,
                                    ElvaRo.RenderingDefinitions.TextureFilter.None);
                            }
                        }
                        m_rd.SetRenderState<global::ElvaRo.RenderingDefinitions.Cull>(global::ElvaRo.RenderingDefinitions.RenderState.CullMode, global::ElvaRo.RenderingDefinitions.Cull.None);
                    }
                    else {
                        // 3D point shapes are lit with the view's light list relative to the
                        // camera location. They blend alpha only when m_anyAlphas is set, and they
                        // are drawn with counterclockwise culling.
                        m_rd.SetLighting(CreateLightList(m_view3D), m_view3D.m_camera.cameraLocation);
                        m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.AlphaBlendEnable, series.m_anyAlphas);
                        // remove transformation matrix
                        m_rd.SetTransform(global::ElvaRo.RenderingDefinitions.TransformState.World, m_mtxIdentity);
                        m_rd.SetRenderState<global::ElvaRo.RenderingDefinitions.Cull>(global::ElvaRo.RenderingDefinitions.RenderState.CullMode, global::ElvaRo.RenderingDefinitions.Cull.Counterclockwise);
                    }
                    // Specular is on for 3D shapes and off for 2D sprites.
                    m_rd.SetRenderState<bool>(global::ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, !sprite2DEnabled);

                    // draw points
                    if (isPointSprite) {
                        // update shader constants
                        rbjrn(series, shaderVariant, directionalLightCount, pointLightCount, material);
                        // rbjrn fills the shader constants before the effect begins, so they are
                        // in place for pass 0. Pass 0 encloses only the point draw and ends right
                        // after it.
                        m_rd.CurrentEffectBegin();
                        m_rd.CurrentEffectBeginPass(0);
                    }
                    bool hastranspcolor = false;
                    // CheckTransparencyPass receives the point draw data and sets hastranspcolor
                    // by ref. FinishTransparencyPass takes that flag at the end of the point step,
                    // so the two calls must bracket the draw.
                    this.CheckTransparencyPass(series, ref hastranspcolor, new global::ElvaRo.RenderingEngine.DrawData[] { series.rbodf }, true);
                    m_rd.DrawWith3DDrawData(series.rbodf);
                    if (isPointSprite) {
                        m_rd.CurrentEffectEndPass();
                        m_rd.CurrentEffectEnd();
                        // After the pass and effect end, one colour constant is set to transparent
                        // black before the current effect is released.
                        m_rd.CurrentEffectSetValue(
                            global::tawgm.rbqwg(55763),
                            new SharpDX.Mathematics.Interop.RawColor4(0, 0, 0, 0));
                    }

                    // set default shading
                    if (sprite2DEnabled) {
                        // On the sprite path only culling goes back to counterclockwise. Otherwise
                        // the saved emissive colour is written back and alpha blending is turned
                        // on.
                        m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.CullMode, global::ElvaRo.RenderingDefinitions.Cull.Counterclockwise);
                    }
                    else {
                        material.m_emissiveColor = origAmbientColor;
                        m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.AlphaBlendEnable, true);
                    }

                    // With the current effect cleared here, the line and title steps that follow
                    // draw without an effect.
                    m_rd.CurrentEffectSet(null);

                    FinishTransparencyPass(hastranspcolor);
                }

                // draw line of line series
                if (series.m_bLineVisible && series.m_lineStyle != null && series.rbnfn != null) {
                    bool effectenabled = false;
                    RenderingDefinitions.ColorRD highlightColor = series.m_lineStyle.m_color;

                    // The line counts as highlighted when the mouse is on this series or
                    // IsHighlighted is true. With a mode other than Blink or Simple, effectenabled
                    // stays false and the line keeps its style colour.
                    if (series == m_view3D.mibMouseOn.Item || series.IsHighlighted()) {
                        // enable highlight style
                        if (series.m_mouseHighlight == Highlight.Blink) {
                            rbixa++;
                            highlightColor = rbiwi;
                            effectenabled = true;
                        }
                        else if (series.m_mouseHighlight == Highlight.Simple) {
                            highlightColor = highlightColor.CalculateGradient(DefaultColors.SimpleHighlightGradient.ToColorRD(), 50);
                            effectenabled = true;
                        }
                    }

                    // previousColor is the line style colour, used to recolour the vertices back
                    // once the highlighted draw is done.
                    RenderingDefinitions.ColorRD previousColor = series.m_lineStyle.m_color;
                    if (effectenabled) {
                        // The vertex colours of rbnfn are overwritten with the highlight colour
                        // only when a highlight effect applies.
                        m_rd.ChangeVerticeColors3D(series.rbnfn, highlightColor);
                    }

                    // Anti-aliasing is on only for LineAntialias.Normal. After the line and
                    // joints, it is turned back on when the style is None.
                    m_rd.EnableAntiAlias((series.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal));
                    // Of selectionMaterial, only the diffuse colour is read later, as the colour
                    // given to each multi-colour tube joint. It starts as highlightColor, which is
                    // the line style colour when no highlight applies.
                    ElvaRo.RenderingEngine.RenderingEngineBase.Material selectionMaterial = new ElvaRo.RenderingEngine.RenderingEngineBase.Material();
                    selectionMaterial.m_ambientColor = series.m_material.m_material.m_ambientColor;
                    selectionMaterial.m_diffuseColor = highlightColor;
                    selectionMaterial.m_specularColor = series.m_material.m_material.m_specularColor;
                    selectionMaterial.m_emissiveColor = series.m_material.m_material.m_emissiveColor;
                    selectionMaterial.m_fSpecularPower = series.m_material.m_material.m_fSpecularPower;

                    // set shading mode
                    bool shaded = series.m_lineStyle.m_enumLineOptimization == LineOptimization.NormalWithShading;
                    // Specular lighting is on only for the NormalWithShading optimization.
                    SetSpecularEnabled(shaded);
                    m_rd.SetMaterial(m_view3D.m_materialDefault);

                    bool hastranspcolor = false;
                    // The transparency pass opened here stays open through the joint draws and is
                    // closed after them, so the line and its joints share one pass.
                    CheckTransparencyPass(series, ref hastranspcolor, new global::ElvaRo.RenderingEngine.DrawData[] { series.rbnfn }, true);

                    m_rd.DrawWith3DDrawData(series.rbnfn);

                    // One previousColor can't give back the separate vertex colours of a
                    // multi-colour line, so the draw data is freed instead of being recoloured.
                    if (effectenabled) {
                        if (series.m_bMultiColorLine) {
                            series.FreeDrawData(); // protect: change color
                        }
                        else {
                            m_rd.ChangeVerticeColors3D(series.rbnfn, previousColor);
                        }
                    }

                    // draw line joints
                    if (series.m_lineStyle.m_enumLineOptimization != LineOptimization.Normal
                        && series.m_lineStyle.m_enumPattern == LinePattern.Solid
                        && series.m_worldMatricesForLineTubes != null && series.m_worldMatricesForLineTubes.Length > 0) {
                        // Joints are copies of one tube mesh, each placed by an entry of
                        // m_worldMatricesForLineTubes. Each joint n of a multi-colour line takes
                        // its colour from the point at m_closePointBufferForGetClosest[n].Index.
                        // For example, if entry 0 has Index 3 and the type is Points, joint 0 gets
                        // the colour of m_points[3]. For other point types without a highlight, a
                        // joint keeps the colour set for the joint before it.
                        if (series.m_bMultiColorLine) {
                            for (int n = 0; n < series.m_worldMatricesForLineTubes.Length; n++) {
                                m_rd.SetTransform(global::ElvaRo.RenderingDefinitions.TransformState.World, series.m_worldMatricesForLineTubes[n]);
                                int actualPointIndex = series.m_closePointBufferForGetClosest[n].Index;
                                if (effectenabled) {
                                    selectionMaterial.m_diffuseColor = highlightColor;
                                }
                                else if (series.m_pointsType == PointsType3D.Points) {
                                    selectionMaterial.m_diffuseColor = series.m_points[actualPointIndex].Color.ToColorRD();
                                }
                                else if (series.m_pointsType == PointsType3D.CompactPointsColor) {
                                    selectionMaterial.m_diffuseColor = RenderingDefinitions.ColorRD.FromArgb(series.m_pointsCompactColored[actualPointIndex].Color);
                                }

                                m_rd.SetMaterial(m_view3D.m_materialDefault);
                                // The one shared tube model is recoloured before each joint's
                                // draw, which is how each joint gets its own colour.
                                m_rd.ChangeVerticeColors3D(series.m_lineTubeModel, selectionMaterial.m_diffuseColor);
                                m_rd.DrawMesh(series.m_lineTubeModel);
                            }
                        }
                        else {
                            // For a single-colour line, the tube model is recoloured for the
                            // highlight once before all joints and set back to previousColor after
                            // them.
                            if (effectenabled) {
                                m_rd.ChangeVerticeColors3D(series.m_lineTubeModel, highlightColor);
                            }
                            for (int n = 0; n < series.m_worldMatricesForLineTubes.Length; n++) {
                                m_rd.SetTransform(global::ElvaRo.RenderingDefinitions.TransformState.World, series.m_worldMatricesForLineTubes[n]);
                                m_rd.DrawMesh(series.m_lineTubeModel);
                            }
                            if (effectenabled) {
                                m_rd.ChangeVerticeColors3D(series.m_lineTubeModel, previousColor);
                            }
                        }
                    }
                    if (series.m_lineStyle.m_enumAntiAliasing == LineAntialias.None) {
                        m_rd.EnableAntiAlias(true);
                    }

                    this.FinishTransparencyPass(hastranspcolor);
                }

                // restore matrix
                m_rd.SetTransform(global::ElvaRo.RenderingDefinitions.TransformState.World, m_mtxIdentity);
                // Once the points and line are done, the world transform is identity, specular is
                // off, ambient is black and the default material is set before the title is
                // handled.
                m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, false);
                m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.Ambient, RenderingDefinitions.ColorRD.Black.ToArgb());

                m_rd.SetMaterial(m_view3D.m_materialDefault);

                // draw titles
                if (series.m_title.m_bVisible && !string.IsNullOrEmpty(series.m_title.m_strTitleText)) {
                    // The title is anchored at the screen projection of m_worldOffset, truncated
                    // to whole pixels.
                    SharpDX.Vector2 v2position = m_view3D.Convert3DWorldCoordToScreenCoordVector(new SharpDX.Vector3(
                        (float)series.m_title.m_worldOffset.X,
                        (float)series.m_title.m_worldOffset.Y,
                        (float)series.m_title.m_worldOffset.Z),
                        false);
                    PointInt screenpos = new PointInt((int)v2position.X, (int)v2position.Y);
                    // The text is measured only when the cached rectangle is Empty, as it is after
                    // the reset done for rbmdm.
                    if (series.m_title.m_rectTextMeasured.IsEmpty) {
                        series.m_title.m_rectTextMeasured = this.rbjbe(series.m_title.m_strTitleText, series.m_title.m_font);
                    }

                    // m_rectTextMeasured is passed by ref, so the BatchTextDrawItem constructor
                    // can read and update the cached rectangle.
                    global::ElvaRo.RenderingDefinitions.BatchTextDrawItem drawinfo = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(series.m_title, series.m_title, series.m_title.m_strTitleText,
                        new ElvaRo.RenderingDefinitions.PointFloat(screenpos.X, screenpos.Y), series.m_title.m_font, series.m_title.m_color,
                        global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, series.m_title.m_dAngle,
                        ref series.m_title.m_rectTextMeasured);

                    // first, all drop shadow, then the actual object
                    titleDrawInfos.AddRange(series.m_title.m_shadow.MakeShadowBatchTextDrawItems(drawinfo));

                    titleDrawInfos.Add(drawinfo);

                    m_rd.SetRenderState<global::ElvaRo.RenderingDefinitions.ZBufferType>(global::ElvaRo.RenderingDefinitions.RenderState.ZEnable, global::ElvaRo.RenderingDefinitions.ZBufferType.UseZBuffer);

                    // set title area and draw
                    RectangleRD corners = new RectangleRD(
                                screenpos.X - series.m_title.m_rectTextMeasured.Width / 2,
                                screenpos.Y - series.m_title.m_rectTextMeasured.Height / 2,
                                series.m_title.m_rectTextMeasured.Width,
                                series.m_title.m_rectTextMeasured.Height);
                    // The filled background is centred on the anchor. With the anchor at (200,
                    // 100) and a measured text of 80 by 20, the rectangle starts at (160, 90) and
                    // spans 80 by 20. The fill is drawn now, while the text only goes into
                    // titleDrawInfos.
                    FillShape(corners, new PointFloat(0.5f, 0.5f),
                        series.m_title.m_fill, false,
                        RectangleRD.Empty, series.m_title.m_dAngle, series.m_title.m_border.m_style, (float)series.m_title.m_border.m_dWidth,
                        series.m_title.m_border.m_color1, series.m_title.m_border.m_color2, false);
                }

                // Lights are disabled once the series is finished; a hidden series skips all state
                // changes.
                m_rd.DisableLights();
            }
        }
        /// <summary>
        /// Fills the constants of the current effect for drawing the points of a point-line series,
        /// first loading a BasicEffect with the given variant values if none is loaded. If still no
        /// effect is loaded, nothing is set.
        /// </summary>
        internal void rbjrn(ElvaRo.WPF.Charting.Series3D.PointLineSeries3D series, int shaderVariant, int directionalLightCount, int pointLightCount, ElvaRo.RenderingEngine.RenderingEngineBase.Material material) {
            if (!m_rd.CurrentEffectLoaded()) {
                m_rd.CurrentEffectSet(m_rd.LoadEffect(ElvaRo.RenderingDefinitions.EffectFlags.BasicEffect, new int[] { shaderVariant, directionalLightCount, pointLightCount, 0 }));
            }
            if (m_rd.CurrentEffectLoaded()) {
                bool sprite2DEnabled = series.m_pointStyle.m_shapeType == ShapeType.Shape2D;
                // After the technique and camera values are set, the 2D branch picks one pair of
                // integers for bitmap shapes, binding the texture at m_iBitmapResourceIndex, and
                // another pair for other shapes. 3D shapes get zeros, a white colour and the
                // material's specular colour.
                m_rd.CurrentEffectSetTechnique(global::tawgm.rbqwg(54085));
                m_rd.CurrentEffectSetValue(global::tawgm.rbqwg(54129), m_view3D.m_camera.rbmls);
                m_rd.CurrentEffectSetValue(global::tawgm.rbqwg(54125), m_view3D.m_camera.cameraLocation);
                if (sprite2DEnabled) {
                    if (series.m_pointStyle.m_shape2D.m_enumShape == Shape.Bitmap) {
                        m_rd.CurrentEffectSetValue(global::tawgm.rbqwg(54033), 16);
                        m_rd.CurrentEffectSetValue(global::tawgm.rbqwg(54021), 7);
                        m_rd.CurrentEffectSetTexture(global::tawgm.rbqwg(54069), series.m_pointStyle.m_shape2D.m_iBitmapResourceIndex);
                    }
                    else {
                        m_rd.CurrentEffectSetValue(global::tawgm.rbqwg(54033), 0);
                        m_rd.CurrentEffectSetValue(global::tawgm.rbqwg(54021), 6);
                    }
                }
                else {
                    m_rd.CurrentEffectSetValue(global::tawgm.rbqwg(54033), 0);
                    m_rd.CurrentEffectSetValue(global::tawgm.rbqwg(54021), 0);
                    m_rd.CurrentEffectSetValue(global::tawgm.rbqwg(54058),
                        new SharpDX.Mathematics.Interop.RawColor4(1, 1, 1, 1));
                    m_rd.CurrentEffectSetValue(global::tawgm.rbqwg(53979),
                        ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(material.m_specularColor));
                }
                // Three values carry minus half of each view dimension; a view width of 200 gives
                // -100.
                m_rd.CurrentEffectSetValue(global::tawgm.rbqwg(53857), (float)-m_view3D.m_dimensions.m_dWidth / 2);
                m_rd.CurrentEffectSetValue(global::tawgm.rbqwg(53784), (float)-m_view3D.m_dimensions.m_dHeight / 2);
                m_rd.CurrentEffectSetValue(global::tawgm.rbqwg(53816), (float)-m_view3D.m_dimensions.m_dDepth / 2);
                m_rd.CurrentEffectSetValue(global::tawgm.rbqwg(53797), this.rbjdq ? 1 : 0);
                // The vector holds the reciprocals of rbixd and rbixc; rbixd of 800 gives 0.00125.
                // The float cast keeps 1 / 800 from becoming integer 0.
                m_rd.CurrentEffectSetValue(global::tawgm.rbqwg(53711), new SharpDX.Vector2(1 / (float)rbixd, 1 / (float)rbixc));
                // The emissive colour, already blended by the caller for a highlight, is sent only
                // for a highlighted series; otherwise the value is transparent black.
                if (series.IsHighlighted()) {
                    m_rd.CurrentEffectSetValue(global::tawgm.rbqwg(53748),
                        ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(material.m_emissiveColor));
                }
                else {
                    m_rd.CurrentEffectSetValue(global::tawgm.rbqwg(53748),
                        new SharpDX.Mathematics.Interop.RawColor4(0, 0, 0, 0));
                }

                // The values are committed to the effect before SetupShaderLights runs.
                m_rd.CurrentEffectCommitChanges();
                SetupShaderLights(m_view3D);
            }
        }

        /// <summary>
        /// Renders 3D bar series.
        /// </summary >
        private void DrawBarSeries3D(List<ElvaRo.WPF.Charting.Series3D.BarSeries3D> barSeriesList) {
            // Without a 3D view, a recoverable null-reference message is reported and nothing is
            // drawn or changed.
            if (m_view3D == null) {
                OnChartMessage(MessageSeverity.RecoverableError, MessageType.NullReference, m_rd, global::tawgm.rbqwg(53732), null, false, null);
                return;
            }
            // The items of every visible series are collected into one list, so bars from
            // different series are sorted and drawn together. For a series flagged rbmdm, the
            // series is reparented and Draw is called before its CreateValueBuffer items are read.
            List<BarDrawItemData3D> bars = new List<BarDrawItemData3D>();
            foreach (ElvaRo.WPF.Charting.Series3D.BarSeries3D barSeries in barSeriesList) {
                if (barSeries.m_bVisible) {
                    if (barSeries.rbmdm) {
                        barSeries?.SetNewParent(m_view3D);
                        barSeries.Draw();
                    }
                    bars.AddRange(barSeries.CreateValueBuffer);
                }
            }
            // Each bar's depth DistanceToCamera is worked out from the current camera matrix here. This has
            // to happen before the sort, or the sort would order the bars by stale depths.
            foreach (BarDrawItemData3D bar in bars) {
                bar.CalculateDistanceToCamera(m_view3D.m_camera.cameraLocation);
            }
            // Sorting far to near draws nearer bars over farther ones, keeping the blending of
            // transparent bars in depth order.
            Comparison<BarDrawItemData3D> comparison = new Comparison<BarDrawItemData3D>(this.CompareBarsByDepth);
            bars.Sort(comparison);
            // Lights, view and projection are set once for all bars. CalcCameraProjectionScaling
            // runs before graphArea is read for the viewport and clip rectangle.
            global::ElvaRo.WPF.BindableCharting.RDLight3DList rdLights = CreateLightList(this.m_view3D);
            m_rd.SetLighting(rdLights, m_view3D.m_camera.cameraLocation);
            m_rd.SetTransform(global::ElvaRo.RenderingDefinitions.TransformState.View, m_view3D.m_camera.viewMatrix);
            m_rd.SetTransform(global::ElvaRo.RenderingDefinitions.TransformState.Projection, m_view3D.m_camera.projMatrix);
            m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, true);
            m_view3D.CalcCameraProjectionScaling();
            ElvaRo.RenderingDefinitions.RectangleRD viewport = m_view3D.graphArea;
            m_rd.SetClipRect(viewport);
            foreach (BarDrawItemData3D bar in bars) {
                ElvaRo.WPF.Charting.Series3D.BarSeries3D series = bar.Series;
                // set for each bargeometry
                m_rd.SetViewPort(viewport);
                m_rd.SetTransform(global::ElvaRo.RenderingDefinitions.TransformState.World, bar.TransformMatrix);

                // render bar
                if (bar.Geometry != null) {
                    m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.rbmls);
                    ElvaRo.RenderingEngine.RenderingEngineBase.Material material = series.m_material.m_material;
                    // update material in case of highlighting
                    if (bar.Series.IsHighlighted()) {
                        RenderingDefinitions.ColorRD highlightColor;
                        if (bar.Series.m_mouseHighlight == Highlight.Blink) {
                            series.m_bIsDrawnHighlighted = true;
                            this.rbixa++;
                            highlightColor = this.rbiwi;
                        }
                        else {
                            series.m_bIsDrawnHighlighted = true;
                            highlightColor = DefaultColors.SimpleHighlightGradient.ToColorRD();
                        }

                        material.m_emissiveColor = material.m_emissiveColor.CalculateGradient(highlightColor, 50);
                    }
                    else {
                        series.m_bIsDrawnHighlighted = false;
                    }
                    // The material is set for this bar, and z-buffer and specular are turned on
                    // for its geometry. Specular goes off again once the transparency pass is
                    // closed.
                    m_rd.SetMaterial(material);
                    m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ZEnable, global::ElvaRo.RenderingDefinitions.ZBufferType.UseZBuffer);
                    m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, true);

                    bool hastranspcolor = false;
                    CheckTransparencyPass(series, ref hastranspcolor, new global::ElvaRo.RenderingEngine.DrawData[] { bar.Geometry }, true);

                    if (bar.Geometry != null) {
                        m_rd.DrawWith3DDrawData(bar.Geometry);
                    }

                    FinishTransparencyPass(hastranspcolor);
                    m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, false);
                }
                // A TitleText is copied into the series' m_valueLabelStyle and rendered with that
                // style. Every bar of a series shares the one style object and only its text
                // changes per bar.
                if (bar.TitleText != null) {
                    m_view3D.CalcCameraProjectionScaling();
                    // The label is anchored at the screen projection of Bounds.Maximum.
                    SharpDX.Vector2 vector = m_view3D.Convert3DWorldCoordToScreenCoordVector(bar.Bounds.Maximum, false);
                    series.m_valueLabelStyle.m_strTitleText = bar.TitleText;
                    // With flat shading on, labels are rendered with Gouraud shading and flat
                    // shading is set again afterwards.
                    if (m_view3D.m_bUseFlatShading) {
                        m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ShadeMode, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToEngineShadeMode(ShadeMode.Gouraud));
                    }

                    // The label is drawn in a viewport from (0, 0) spanning rbixd by rbixc.
                    // Projection scaling and the view-projection matrix are recomputed before and
                    // after it, so the next bar starts from recomputed matrices.
                    m_rd.SetViewPort(new ElvaRo.RenderingDefinitions.RectangleRD(0f, 0f, rbixd, rbixc));
                    m_view3D.CalcCameraProjectionScaling();
                    m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.rbmls);
                    RenderTitle3D(new PointFloat(vector.X, vector.Y), series.m_valueLabelStyle);
                    if (m_view3D.m_bUseFlatShading) {
                        m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ShadeMode, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToEngineShadeMode(ShadeMode.Flat));
                    }
                    m_view3D.CalcCameraProjectionScaling();
                    m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.rbmls);
                }
                // A visible Title object of the bar is drawn the same way at the same anchor,
                // after the value label.
                if (bar.Title != null && bar.Title.m_bVisible) {
                    m_view3D.CalcCameraProjectionScaling();
                    SharpDX.Vector2 vector2 = m_view3D.Convert3DWorldCoordToScreenCoordVector(bar.Bounds.Maximum, false);
                    if (m_view3D.m_bUseFlatShading) {
                        m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ShadeMode, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToEngineShadeMode(ShadeMode.Gouraud));
                    }
                    m_rd.SetViewPort(new ElvaRo.RenderingDefinitions.RectangleRD(0f, 0f, rbixd, rbixc));
                    m_view3D.CalcCameraProjectionScaling();
                    m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.rbmls);
                    RenderTitle3D(new PointFloat(vector2.X, vector2.Y), bar.Title);
                    if (m_view3D.m_bUseFlatShading) {
                        m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ShadeMode, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToEngineShadeMode(ShadeMode.Flat));
                    }
                    m_view3D.CalcCameraProjectionScaling();
                    m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.rbmls);
                }
            }
            if (m_view3D.m_bUseFlatShading) {
                m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ShadeMode, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToEngineShadeMode(ShadeMode.Gouraud));
            }
            if (m_view3D.m_bUseFlatShading) {
                m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ShadeMode, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToEngineShadeMode(ShadeMode.Flat));
            }
            // After all bars: z-buffer on, identity world, no specular, black ambient, the default
            // material and lights disabled.
            m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ZEnable, global::ElvaRo.RenderingDefinitions.ZBufferType.UseZBuffer);
            m_rd.SetTransform(global::ElvaRo.RenderingDefinitions.TransformState.World, m_mtxIdentity);
            m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, false);
            m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.Ambient, RenderingDefinitions.ColorRD.Black.ToArgb());
            m_rd.SetMaterial(m_view3D.m_materialDefault);
            m_rd.DisableLights();
        }

        /// <summary>
        /// Sorts bars so that the farthest one comes first.
        /// </summary >
        private int CompareBarsByDepth(BarDrawItemData3D first, BarDrawItemData3D second) {
            // The larger DistanceToCamera sorts first. For example, depths 5 and 2 put the bar at 5 ahead of
            // the bar at 2. Equal depths return 0, and List.Sort is not stable, so tied bars may
            // be drawn in any order.
            if (first.DistanceToCamera < second.DistanceToCamera) {
                return 1;
            }
            else if (second.DistanceToCamera < first.DistanceToCamera) {
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// Draws the visible mesh models whose rendering order equals renderingOrder, in two loops
        /// over GetAllMeshModels. The first loop rebuilds draw data that is dirty or missing and
        /// counts matching models, and the second loop draws them. With a count of 0, no render
        /// state is touched.
        /// </summary>
        private void DrawMeshModels(MeshModelRenderingOrder renderingOrder) {
            List<MeshModel> models = m_view3D.GetAllMeshModels();
            int count = 0;
            foreach (MeshModel model in models) {
                if (model == null || !model.m_bVisible || model.m_meshModelRenderingOrder != renderingOrder) {
                    continue;
                }
                if (model.m_bIsDrawDataDirty || model.m_mesh == null || model.m_mesh.DrawData == null) {
                    model.SetNewParent(m_view3D);
                    model.RebuildDrawData();
                }
                count++;
            }
            if (count > 0) {
                global::ElvaRo.WPF.BindableCharting.RDLight3DList lights = CreateLightList(m_view3D);
                // enable render effect
                bool isplotareaeffectenabled = m_rd.GetDirectX() == 9;
                if (isplotareaeffectenabled) {
                    m_rd.CurrentEffectSet(m_rd.LoadEffect(ElvaRo.RenderingDefinitions.EffectFlags.BasicEffect, new int[] { 0, m_iEnabledDirectionalLightCount, m_iEnabledPointLightCount, 0 }));
                    if (m_rd.CurrentEffectLoaded()) {
                        m_rd.CurrentEffectSetTechnique(global::tawgm.rbqwg(53404));
                        m_rd.CurrentEffectSetValue(global::tawgm.rbqwg(53389), 0x17);
                    }
                }
                else {
                    m_rd.CurrentEffectSet(null);
                }

                // Lights, view, projection and z-buffer are set once for all models of this order.
                m_rd.SetLighting(lights, m_view3D.m_camera.cameraLocation);

                m_rd.SetTransform(global::ElvaRo.RenderingDefinitions.TransformState.View, m_view3D.m_camera.viewMatrix);
                m_rd.SetTransform(global::ElvaRo.RenderingDefinitions.TransformState.Projection, m_view3D.m_camera.projMatrix);
                m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ZEnable, global::ElvaRo.RenderingDefinitions.ZBufferType.UseZBuffer);

                // border color for clamp mode
                m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.BorderColor, 0);
                // Sampler 0 uses anisotropic min and mag filtering with no mip filtering for every
                // model drawn in this call.
                m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.Anisotropic);
                m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.Anisotropic);
                m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MipFilter, ElvaRo.RenderingDefinitions.TextureFilter.None);

                foreach (MeshModel model in models) {
                    // The draw loop also skips models whose m_mesh is still null after the
                    // rebuild.
                    if (model == null || !model.m_bVisible || model.m_meshModelRenderingOrder != renderingOrder || model.m_mesh == null) {
                        continue;
                    }
                    // set material
                    RenderingDefinitions.ColorRD origcolor
                        = RenderingDefinitions.ColorRD.White,
                        origambcolor = RenderingDefinitions.ColorRD.White,
                        wireframetemp = RenderingDefinitions.ColorRD.Empty,
                        selectioncolor = RenderingDefinitions.ColorRD.Empty,
                        highlighttempcolor = RenderingDefinitions.ColorRD.Empty;

                    RenderingDefinitions.ColorRD highlightColor;

                    // Each model's m_textureWrapMode is cast straight to TextureAddress for U, V
                    // and W, so the two enums must keep matching values.
                    m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressU, (global::ElvaRo.RenderingDefinitions.TextureAddress)model.m_textureWrapMode);
                    m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressV, (global::ElvaRo.RenderingDefinitions.TextureAddress)model.m_textureWrapMode);
                    m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressW, (global::ElvaRo.RenderingDefinitions.TextureAddress)model.m_textureWrapMode);

                    // restore culling
                    m_rd.SetRenderState<Cull>(global::ElvaRo.RenderingDefinitions.RenderState.CullMode, model.m_cull);
                    // get material colors
                    if (model.m_bRenderFill && model.m_mesh != null) {
                        // With fill on, the mesh material's emissive, specular and diffuse colours
                        // are read into highlighttempcolor, origambcolor and origcolor. The
                        // emissive copy is written back after the draw.
                        highlighttempcolor = model.m_mesh.Material.material.m_emissiveColor;
                        origambcolor = model.m_mesh.Material.material.m_specularColor;
                        origcolor = model.m_mesh.Material.material.m_diffuseColor;
                    }
                    // get wireframe ambient color
                    if (model.m_bRenderWireframe) {
                        // CreateWireframeData runs before m_meshWireframe is read.
                        model.CreateWireframeData();
                        // The wireframe mesh's emissive colour is saved the same way and written
                        // back after the draw.
                        if (model.m_meshWireframe != null) {
                            wireframetemp = model.m_meshWireframe.Material.material.m_emissiveColor;
                        }
                    }

                    // A highlighted model gets selectioncolor, which is its mesh's emissive colour
                    // blended with weight 25 towards the default highlight gradient, or towards
                    // rbiwi for Blink, which also increments rbixa. An unhighlighted model passes
                    // Empty.
                    if (model.IsHighlighted()) {
                        highlightColor = DefaultColors.SimpleHighlightGradient.ToColorRD();
                        if (model.m_mouseHighlight == Highlight.Blink) {
                            rbixa++;
                            highlightColor = rbiwi;
                        }
                        if (model.m_mesh != null) {
                            selectioncolor = model.m_mesh.Material.material.m_emissiveColor.CalculateGradient(highlightColor, 25);
                        }
                    }
                    // update effect constants for textured models
                    if (isplotareaeffectenabled) {
                        // Under DirectX 9, a model with bitmap data reloads the effect if an
                        // earlier model without a bitmap cleared it. It then gets the technique, a
                        // different integer value, the saved diffuse and specular colours, camera
                        // values and minus half of each view dimension. A model without a bitmap
                        // clears the effect.
                        if (model.m_bitmapData != null) {
                            if (!m_rd.CurrentEffectLoaded()) {
                                m_rd.CurrentEffectSet(m_rd.LoadEffect(ElvaRo.RenderingDefinitions.EffectFlags.BasicEffect, new int[] { 0, m_iEnabledDirectionalLightCount, m_iEnabledPointLightCount, 0 }));
                            }
                            if (m_rd.CurrentEffectLoaded()) {
                                m_rd.CurrentEffectSetTechnique(global::tawgm.rbqwg(53404));
                                m_rd.CurrentEffectSetValue(global::tawgm.rbqwg(53389), 0x18);
                                m_rd.CurrentEffectSetValue(global::tawgm.rbqwg(53369), 9);
                                m_rd.CurrentEffectSetValue(global::tawgm.rbqwg(77788), 1f);
                                m_rd.CurrentEffectSetValue(global::tawgm.rbqwg(77786),
                                ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(origcolor));
                                m_rd.CurrentEffectSetValue(global::tawgm.rbqwg(77775),
                                    ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(origambcolor));
                                m_rd.CurrentEffectSetValue(global::tawgm.rbqwg(77821), m_view3D.m_camera.rbmls);
                                m_rd.CurrentEffectSetValue(global::tawgm.rbqwg(77801), m_view3D.m_camera.cameraLocation);
                                m_rd.CurrentEffectSetValue(global::tawgm.rbqwg(77720), (float)-m_view3D.m_dimensions.m_dWidth / 2);
                                m_rd.CurrentEffectSetValue(global::tawgm.rbqwg(77701), (float)-m_view3D.m_dimensions.m_dHeight / 2);
                                m_rd.CurrentEffectSetValue(global::tawgm.rbqwg(77698), (float)-m_view3D.m_dimensions.m_dDepth / 2);
                                m_rd.CurrentEffectSetValue(global::tawgm.rbqwg(77711), this.rbjdq ? 1 : 0);
                                m_rd.CurrentEffectCommitChanges();
                                SetupShaderLights(m_view3D);
                            }
                        }
                        else {
                            m_rd.CurrentEffectSet(null);
                        }
                    }

                    // Each model draws with its own world matrix. Its transparency check gets both
                    // fill and wireframe draw data, where a missing mesh gives a null entry.
                    m_rd.SetTransform(global::ElvaRo.RenderingDefinitions.TransformState.World, model.m_worldTransformMatrice);
                    bool hasTransparentColor = false;
                    this.CheckTransparencyPass(model, ref hasTransparentColor, new global::ElvaRo.RenderingEngine.DrawData[] { model.m_mesh != null ? model.m_mesh.DrawData : null, model.m_meshWireframe != null ? model.m_meshWireframe.DrawData : null }, true);

                    // fill
                    if (model.m_mesh != null) {
                        // DrawEngineMesh receives the fill and wireframe meshes, their render
                        // flags, the model's cull and shade mode, and selectioncolor.
                        m_rd.DrawEngineMesh(
                            model.m_mesh,
                            model.m_meshWireframe,
                            model.m_bRenderFill,
                            model.m_bRenderWireframe,
                            (global::ElvaRo.RenderingDefinitions.Cull)model.m_cull,
                            ElvaRo.Common.InternalExtensions.InternalExtensions.ToEngineShadeMode(model.m_shadeMode),
                            selectioncolor);

                        // Only saved colours that are not Empty are written back, so a model drawn
                        // without fill keeps whatever emissive colour its mesh has.
                        if (!highlighttempcolor.IsEmpty) {
                            model.m_mesh.Material.material.m_emissiveColor = highlighttempcolor;
                        }
                    }

                    if (!wireframetemp.IsEmpty && model.m_meshWireframe != null) {
                        model.m_meshWireframe.Material.material.m_emissiveColor = wireframetemp;
                    }
                    this.FinishTransparencyPass(hasTransparentColor);
                }
                // After all models, the world is identity, culling is off, shading is Gouraud, the
                // default material is set and no effect is current.
                m_rd.SetTransform(global::ElvaRo.RenderingDefinitions.TransformState.World, m_mtxIdentity);
                m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.CullMode, global::ElvaRo.RenderingDefinitions.Cull.None);
                m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ShadeMode, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToEngineShadeMode(ShadeMode.Gouraud));
                m_rd.SetMaterial(m_view3D.m_materialDefault);
                m_rd.CurrentEffectSet(null);
            }
        }
    }
}
