/*
 * Draws the 3D rectangles, polygons, walls and annotations of a view, and loads light parameters
 * into the renderer's shaders. The rectangle and polygon passes share one pattern. Visible items
 * are split by alpha into opaque and transparent lists. The transparent list is sorted so items
 * farther from the camera position (mtysd) come first. Lights, projection and view matrices and
 * the light effect are set before drawing, and afterwards the normals matrix, lighting, ambient
 * colour and material are reset. Each item's draw is bracketed by mtvjv and mtvjw sharing a
 * bTransformsSet flag. Wall drawing runs a lit pass and then an unlit pass, both split by distance
 * against m_fSeriesBoundingBoxClosestDistanceSq, and annotation drawing gathers disposables that
 * are released in one batch at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Diagnostics;
using System.Drawing;
using SharpDX;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Series3DStyles;
using ElvaRo.WPF.ChartingMVVM.Series3DStyles.Local3DData;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using ElvaRo.WPF.ChartingMVVM.Series3DStyles.Local3DData.Waterfall;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Rendering helper methods specific to 3D.
    /// </summary>
    partial class LanneRen
    {
        /// <summary>
        /// Draw rectangles plotted in 3D.
        /// </summary>
        private void mtvka()
        {
            // Counts visible rectangles from either list; if it stays zero the method returns
            // before any render state has changed, so nothing needs restoring.
            int iDrawn = 0;

            // Both lists are sized to the source count (0 when the source list is null), so adding
            // items never needs to grow them.
            List<Rectangle3D> listTransparentRectangles = new List<Rectangle3D>(m_view3D.m_listRectangles != null ? m_view3D.m_listRectangles.Count : 0);
            List<Rectangle3D> listOpaqueRectangles = new List<Rectangle3D>(m_view3D.m_listRectangles != null ? m_view3D.m_listRectangles.Count : 0);
            if (m_view3D.m_listRectangles != null)
            {
                foreach (Rectangle3D rect in m_view3D.m_listRectangles)
                {
                    if (rect.m_bVisible)
                    {
                        // A rectangle counts as transparent if either its material's diffuse alpha
                        // or its image alpha is below 255; either one means it must be blended
                        // after the opaque geometry.
                        if (rect.m_rectangleFill.m_material.DiffuseColor.A < 255 || rect.m_rectangleFill.m_iImageAlpha < 255)
                            listTransparentRectangles.Add(rect);
                        else
                            listOpaqueRectangles.Add(rect);

                        // When mtyin is set, the rectangle is first refreshed against this view
                        // through muegn and then mtyqa, before any drawing.
                        if (rect.mtyin)
                        {
                            rect?.muegn(m_view3D);
                            rect.mtyqa();
                        }

                        iDrawn++;
                    }
                }
            }

            // Nothing visible: leave without touching shader, sampler or fill-mode state.
            if (iDrawn == 0)
                return;

            // Pass all enabled lights to shaders.
            RDLight3DList listLights3D = mtvkb(m_view3D); // pass all enabled lights to shaders
            // mtvkb also resets and recounts the enabled directional and point lights on
            // m_view3D.mtqcj, so those counts match the list passed here.
            m_rd.mudze(listLights3D, m_view3D.m_camera.mtysd);

            // Set projection and view.
            m_rd.mudvt(PropVs3D.PROJECTION, m_view3D.m_camera.mtysb);
            m_rd.mudvt(PropVs3D.VIEW, m_view3D.m_camera.mtyse);

            // Enable light effect.
            m_rd.mtter(State3D.TXE_LIGHT_EFFECT, true);


            // SolidTextured lets image fills show; the end of this method sets Solid again.
            m_rd.mtter<ElvaRo.RenderingDefinitions.FillMode>(State3D.FILLMODE, ElvaRo.RenderingDefinitions.FillMode.SolidTextured);

            // Texture sampler
            m_rd.mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.AddressU, WrapMode.Wrap);
            // Wrap addressing on U, V and W tiles texture coordinates outside 0..1 rather than
            // clamping them.
            m_rd.mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.AddressV, WrapMode.Wrap);
            m_rd.mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.AddressW, WrapMode.Wrap);
            // Linear filtering is the starting state, but each image-filled rectangle turns it off
            // after drawing, which is why it is set again per rectangle further down.
            m_rd.mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);
            m_rd.mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);

            m_rd.mtten(true);

            // mtvke orders by distance from the camera, farthest first. Only the transparent list
            // is sorted; opaque rectangles keep their source order.
            Comparison<Rectangle3D> oComparison = mtvke;
            listTransparentRectangles.Sort(oComparison);

            // Opaque rectangles come first, then transparent ones far to near, so blended surfaces
            // are drawn over what lies behind them.
            List<Rectangle3D> listSortedRectangles = new List<Rectangle3D>();
            listSortedRectangles.AddRange(listOpaqueRectangles);
            listSortedRectangles.AddRange(listTransparentRectangles);

            foreach (Rectangle3D rectangle3D in listSortedRectangles)
            {
                rectangle3D.mtyzx(m_view3D);

                // mtvjv may set this flag through ref; the same value must reach mtvjw at the end
                // of the iteration so the transform setup is undone for the next rectangle.
                bool bTransformsSet = false;
                // Calculate rectangle3D local transform matrix;
                mtvjv(rectangle3D, ref bTransformsSet, new KeyAssignableActor3D[] { rectangle3D.mtqyh }, true);
                // Pass normals matrix to shaders.
                m_rd.mudvt(PropVs3D.WORLDINVERSETRANSPOSE, rectangle3D.mtqck);

                // Setup the texturing
                RectangleFill oRectangleFill = rectangle3D.m_rectangleFill;
                // Stays 255 for plain fills; only an image fill replaces it with the fill's own
                // image alpha, which later drives the diffuse alpha.
                int iImageAlpha = 255; // default -> no transparency
                if (oRectangleFill.m_bUseImage)
                {
                    // Image fills turn on texturing and standard alpha blending (source alpha,
                    // inverse source alpha), and set the alpha test to Greater.
                    m_rd.mtter(State3D.TEX_ENABLED, true);
                    m_rd.mtter<Blend>(State3D.SRCBLEND, Blend.SourceAlpha);
                    m_rd.mtter<Blend>(State3D.DESTINATIONBLEND, Blend.InverseSourceAlpha);
                    m_rd.mtter<CompareFunction>(State3D.ALPHAFUNC, CompareFunction.Greater);

                    // Reset to Linear because the previous image rectangle left both filters at
                    // None.
                    m_rd.mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);
                    m_rd.mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);


                    if (oRectangleFill.m_image != null)
                    {
                        // The texture handle mtqro is cached on the fill. It is rebuilt from mtubm
                        // and the image alpha only when it is negative or when mtrqc returns true
                        // for it; otherwise the earlier texture is reused.
                        if ((oRectangleFill.mtqro < 0) || m_rd.mtrqc(oRectangleFill.mtqro))
                            oRectangleFill.mtqro = m_rd.mtqig(oRectangleFill.mtubm, oRectangleFill.m_iImageAlpha);
                    }

                    // Binds the fill's handle to stage 0 even when m_image is null, in which case
                    // whatever handle the fill already holds is used.
                    m_rd.mudvy(0, oRectangleFill.mtqro);
                    iImageAlpha = oRectangleFill.m_iImageAlpha;
                }
                else
                {
                    // Plain fills pass -1 for stage 0, the same value used after the loop to clear
                    // the stage.
                    m_rd.mudvy(0, -1);
                }

                // Draw the rectangle

                if (rectangle3D.IsHighlighted())
                {
                    // Highlighting builds a new material object, so the fill's shared material is
                    // not changed by the highlight colour.
                    RenderingEngineBase.xwbyz oMaterial = oRectangleFill.m_material.mtyoy;

                    // Colour to blend toward. Blink uses mtuqh and increments the mtuqz counter
                    // once per highlighted rectangle drawn. Simple uses DefaultColors.mtujj. Any
                    // other highlight mode keeps the material's own mttyy.
                    ElvaRo.RenderingDefinitions.ColorRD oOldColor = oMaterial.mttyy;
                    if (rectangle3D.m_mouseHighlight == Highlight.Blink)
                    {
                        mtuqz++;
                        oOldColor = mtuqh;
                    }
                    else if (rectangle3D.m_mouseHighlight == Highlight.Simple)
                        oOldColor = ColorConversion.ConvertFromWindowsMediaToRD(DefaultColors.mtujj);

                   // Copies every field except mttyy, which becomes mtssg of the chosen colour
                   // with 50.
                   RenderingEngineBase.xwbyz oMaterialHighlighted = new RenderingEngineBase.xwbyz()
                    {
                        mtsqk = oMaterial.mtsqk,
                        mtsql = oMaterial.mtsql,
                        mttyy = default(ElvaRo.RenderingDefinitions.ColorRD).mtssg(oOldColor, 50),
                        mttyz = oMaterial.mttyz,
                        mtsqm = oMaterial.mtsqm
                    };

                    // Restore alpha for transparency
                    if (iImageAlpha < 255)
                        oMaterialHighlighted.mtsql = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(iImageAlpha, oMaterialHighlighted.mtsql);

                    // The image alpha has already been put into mtsql just above, so a highlighted
                    // image fill stays as transparent as an unhighlighted one.
                    m_rd.mtyqq(oMaterialHighlighted);
                }
                else
                {
                    // The diffuse colour is saved, given the image alpha for this draw only, and
                    // written back right after mtyqq, so the shared material does not keep the
                    // image alpha between frames.
                    ElvaRo.RenderingDefinitions.ColorRD oldDiffuseColor = oRectangleFill.m_material.mtyoy.mtsql;
                    if (iImageAlpha < 255)
                        oRectangleFill.m_material.mtyoy.mtsql = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(iImageAlpha, oRectangleFill.m_material.mtyoy.mtsql);
                    m_rd.mtyqq(oRectangleFill.m_material.mtyoy);
                    oRectangleFill.m_material.mtyoy.mtsql = oldDiffuseColor;
                }
                // Draws the rectangle's primitive mtqyh with the material and texture set above.
                m_rd.mudyc(rectangle3D.mtqyh);
                
                if (oRectangleFill.m_bUseImage)
                {
                    // Image rectangles leave filtering at None; the next image rectangle sets
                    // Linear again before it draws.
                    m_rd.mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.None);
                    m_rd.mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.None);
                }

                // Undoes the transform setup that mtvjv reported through bTransformsSet.
                mtvjw(bTransformsSet);
            }

            // Restore: clear texture stage 0, go back to the identity normals matrix, turn
            // lighting off, set ambient to black, apply the view's default material mtzid, call
            // mudzf, and return the fill mode to Solid.
            m_rd.mudvy(0, -1);
            // Restore
            m_rd.mudvt(PropVs3D.WORLDINVERSETRANSPOSE, m_mtxIdentity);
            m_rd.mtter(State3D.TXE_LIGHT_EFFECT, false);
            m_rd.mtter(State3D.PSE_AMBIENT_LIGHT_COLOR, ElvaRo.RenderingDefinitions.ColorRD.Black.mtssf());
            m_rd.mtyqq(m_view3D.mtzid);
            m_rd.mudzf();
            m_rd.mtter<ElvaRo.RenderingDefinitions.FillMode>(State3D.FILLMODE, ElvaRo.RenderingDefinitions.FillMode.Solid);
        }

        /// <summary>
        /// Return all the enabled lights for 3D.
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        internal static RDLight3DList mtvkb(View3DBase view)
        {
            // Returns an empty list when the view has no lights. Both enabled-light counters on
            // view.mtqcj are reset first, so they always describe only this call's result.
            RDLight3DList list = new RDLight3DList();
            view.mtqcj.m_iEnabledDirectionalLightCount = 0;
            view.mtqcj.m_iEnabledPointLightCount = 0;
            if (view.m_listLights != null)
            {
                foreach (Light3D light in view.m_listLights)
                {
                    if (light.m_bEnabled)
                    {
                        // Only enabled lights are copied. The light type is cast straight into the
                        // renderer's LightType, and target and location are copied component by
                        // component into PointDouble3D.
                        list.Add(new RDLight3D(
                          light.m_bEnabled,
                          (ElvaRo.RenderingDefinitions.LightType)light.m_type,
                          light.mtsqk,
                          light.mtsql,
                          light.mtsqm,
                          new ElvaRo.RenderingDefinitions.PointDouble3D(light.m_target.X, light.m_target.Y, light.m_target.Z),
                          light.m_bLocationFromCamera,
                          new ElvaRo.RenderingDefinitions.PointDouble3D(light.m_location.X, light.m_location.Y, light.m_location.Z),
                          light.m_dSpotlightDistribution,
                          light.m_dSpotlightConeAngle,
                          light.m_dAttn0, light.m_dAttn1, light.m_dAttn2
                          ));

                        // Any light type other than DirectionalLight is counted as a point light
                        // here.
                        if (light.m_type == LightType.DirectionalLight)
                            view.mtqcj.m_iEnabledDirectionalLightCount++;
                        else
                            view.mtqcj.m_iEnabledPointLightCount++;
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Draw polygons plotted in 3D.
        /// </summary>
        private void mtvkc()
        {
            // Polygons are classified only by the alpha of the material's mtsql colour; polygons
            // carry no image alpha.
            List<Polygon3D> listTransparentPolygons = new List<Polygon3D>();
            List<Polygon3D> listOpaquePolygons = new List<Polygon3D>();
            if (m_view3D.m_listPolygons != null)
            {
                foreach (Polygon3D poly in m_view3D.m_listPolygons)
                {
                    if (poly.m_bVisible)
                    {
                        if (poly.m_material.mtyoy.mtsql.A < 255)
                            listTransparentPolygons.Add(poly);
                        else
                            listOpaquePolygons.Add(poly);
                    }
                }
            }
            // Returns before any render state is set when no polygon is visible.
            if (listTransparentPolygons.Count + listOpaquePolygons.Count < 1)
                return;

            // Pass all enabled lights to shaders.
            RDLight3DList listLights3D = mtvkb(m_view3D); // pass all enabled lights to shaders
            // Same light, matrix and light-effect setup as the rectangle pass; mtvkb refreshes the
            // view's enabled-light counts.
            m_rd.mudze(listLights3D, m_view3D.m_camera.mtysd);

            // Set projection and view.
            m_rd.mudvt(PropVs3D.PROJECTION, m_view3D.m_camera.mtysb);
            m_rd.mudvt(PropVs3D.VIEW, m_view3D.m_camera.mtyse);

            // Enable light effect.
            m_rd.mtter(State3D.TXE_LIGHT_EFFECT, true);

            // Texture sampler
            m_rd.mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.AddressU, WrapMode.Wrap);
            m_rd.mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.AddressV, WrapMode.Wrap);
            m_rd.mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.AddressW, WrapMode.Wrap);
            m_rd.mtten(true);

            // Texture stage 0 is cleared once for the whole pass, so polygons draw untextured.
            m_rd.mudvy(0, -1);

            // mtvkd sorts transparent polygons farthest first; opaque polygons keep their source
            // order.
            Comparison<Polygon3D> oPolygonComparison = mtvkd;
            listTransparentPolygons.Sort(oPolygonComparison);

            // Draw only visible polygons
            for (int i = 0; i < 2; i++)
            {
                // Pass 0 draws the opaque list and pass 1 draws the sorted transparent list, so
                // blended polygons go on top.
                List<Polygon3D> list;
                if (i == 0)
                    list = listOpaquePolygons;
                else
                    list = listTransparentPolygons;

                foreach (Polygon3D polygon in list)
                {
                    // When mtyin is set, mtyqa is called before the polygon is used for drawing.
                    if (polygon.mtyin)
                        polygon.mtyqa();

                    // Polygons without a mtqyh primitive are skipped entirely, including their
                    // side edges.
                    if (polygon.mtqyh != null)
                    {
                        bool bTransformsSet = false;
                        // Both the body mtqyh and the side-edge primitive mtyzm are handed to
                        // mtvjv, so one transform setup covers both draws.
                        mtvjv(polygon, ref bTransformsSet, new KeyAssignableActor3D[] { polygon.mtqyh, polygon.mtyzm }, true);

                        // Explicit call before the first rendering of a new primitive.
                        polygon.mtyzx(m_view3D);

                        // Pass normals matrix to shaders.
                        m_rd.mudvt(PropVs3D.WORLDINVERSETRANSPOSE, polygon.mtqck);


                        // Same highlight colour choice as for rectangles (Blink uses mtuqh and
                        // increments mtuqz, Simple uses DefaultColors.mtujj), but no alpha
                        // adjustment follows, since polygons have no image alpha.
                        if (polygon.IsHighlighted())
                        {
                            RenderingEngineBase.xwbyz oMaterial = polygon.m_material.mtyoy;

                            ElvaRo.RenderingDefinitions.ColorRD oOldColor = oMaterial.mttyy;
                            if (polygon.m_mouseHighlight == Highlight.Blink)
                            {
                                mtuqz++;
                                oOldColor = mtuqh;
                            }
                            else if (polygon.m_mouseHighlight == Highlight.Simple)
                                oOldColor = ColorConversion.ConvertFromWindowsMediaToRD(DefaultColors.mtujj);

                            RenderingEngineBase.xwbyz oMaterialHighlighted = new RenderingEngineBase.xwbyz()
                            {
                                mtsqk = oMaterial.mtsqk,
                                mtsql = oMaterial.mtsql,
                                mttyy = default(ElvaRo.RenderingDefinitions.ColorRD).mtssg(oOldColor, 50),
                                mttyz = oMaterial.mttyz,
                                mtsqm = oMaterial.mtsqm
                            };

                            m_rd.mtyqq(oMaterialHighlighted);
                        }
                        else
                            m_rd.mtyqq(polygon.m_material.mtyoy);

                        // Render the polygon side edges
                        if (polygon.mtyzm != null)
                        {
                            // Side edges are drawn in Wireframe, so the fill mode must go back to
                            // Solid before the body is drawn.
                            m_rd.mtter<ElvaRo.RenderingDefinitions.FillMode>(State3D.FILLMODE, ElvaRo.RenderingDefinitions.FillMode.Wireframe);
                            m_rd.mudyc(polygon.mtyzm);
                        }

                        // Render the polygon
                        if (polygon.mtqyh != null)
                        {
                            // Solid is set again for each polygon because the previous polygon's
                            // edges may have left Wireframe in effect.
                            m_rd.mtter<ElvaRo.RenderingDefinitions.FillMode>(State3D.FILLMODE, ElvaRo.RenderingDefinitions.FillMode.Solid);
                            m_rd.mudyc(polygon.mtqyh);
                        }

                        // Undoes the per-polygon transform setup before the next polygon.
                        mtvjw(bTransformsSet);
                    }
                }
            }

            // Restore
            m_rd.mudvt(PropVs3D.WORLDINVERSETRANSPOSE, m_mtxIdentity);
            // Restores lighting, ambient colour and default material as in the rectangle pass; the
            // fill mode is already Solid because each drawn polygon ends with its body.
            m_rd.mtter(State3D.TXE_LIGHT_EFFECT, false);
            m_rd.mtter(State3D.PSE_AMBIENT_LIGHT_COLOR, ElvaRo.RenderingDefinitions.ColorRD.Black.mtssf());
            m_rd.mtyqq(m_view3D.mtzid);
            m_rd.mudzf();
        }

        /// <summary>
        /// Sort comparison for polygons, based on the distance from the camera position mtysd to
        /// each polygon's mtyzp point.
        /// </summary>
        private int mtvkd(ElvaRo.WPF.ChartingMVVM.Views.View3D.Polygon3D first, ElvaRo.WPF.ChartingMVVM.Views.View3D.Polygon3D second)
        {
            float distance1 = 0, distance2 = 0;

            float x1, y1, z1;
            // Each component of mtyzp is passed through that axis's mucqf together with the view's
            // width, height or depth to get the position used for the distance.
            x1 = first.mtywy.mucqf(first.mtyzp.X, m_view3D.m_dimensions.m_dWidth);
            y1 = first.mtywz.mucqf(first.mtyzp.Y, m_view3D.m_dimensions.m_dHeight);
            z1 = first.mtyxa.mucqf(first.mtyzp.Z, m_view3D.m_dimensions.m_dDepth);


            float x2, y2, z2;
            x2 = second.mtywy.mucqf(second.mtyzp.X, m_view3D.m_dimensions.m_dWidth);
            y2 = second.mtywz.mucqf(second.mtyzp.Y, m_view3D.m_dimensions.m_dHeight);
            z2 = second.mtyxa.mucqf(second.mtyzp.Z, m_view3D.m_dimensions.m_dDepth);

            SharpDX.Vector3 position1;
            SharpDX.Vector3 position2;

            position1 = new SharpDX.Vector3(x1, y1, z1);
            position2 = new SharpDX.Vector3(x2, y2, z2);

            distance1 = SharpDX.Vector3.Distance(m_view3D.m_camera.mtysd, position1);
            distance2 = SharpDX.Vector3.Distance(m_view3D.m_camera.mtysd, position2);

            // Returning 1 when the first polygon is closer puts it later in the list, so the sort
            // runs far to near. For example, distances 5 and 10 return 1, giving the order 10 then
            // 5. Equal distances return 0, and List.Sort is not stable, so ties may swap.
            if (distance1 < distance2) return 1;
            else if (distance1 == distance2) return 0;
            return -1;
        }

        /// <summary>
        /// Rectangle version of the same far-to-near comparison, using each rectangle's m_center
        /// instead of mtyzp.
        /// </summary>
        private int mtvke(ElvaRo.WPF.ChartingMVVM.Views.View3D.Rectangle3D first, ElvaRo.WPF.ChartingMVVM.Views.View3D.Rectangle3D second)
        {

            // Retrieve distance
            float x1, y1, z1;


            // The centre is passed through the same per-axis mucqf with the view dimensions that
            // mtvkd applies to polygons.
            x1 = first.mtywy.mucqf(first.m_center.X, m_view3D.m_dimensions.m_dWidth);
            y1 = first.mtywz.mucqf(first.m_center.Y, m_view3D.m_dimensions.m_dHeight);
            z1 = first.mtyxa.mucqf(first.m_center.Z, m_view3D.m_dimensions.m_dDepth);


            float x2, y2, z2;
            x2 = second.mtywy.mucqf(second.m_center.X, m_view3D.m_dimensions.m_dWidth);
            y2 = second.mtywz.mucqf(second.m_center.Y, m_view3D.m_dimensions.m_dHeight);
            z2 = second.mtyxa.mucqf(second.m_center.Z, m_view3D.m_dimensions.m_dDepth);


        
            SharpDX.Vector3 position1;
            SharpDX.Vector3 position2;

            position1 = new SharpDX.Vector3(x1, y1, z1);
            position2 = new SharpDX.Vector3(x2, y2, z2);

            float distance1, distance2;

            distance1 = SharpDX.Vector3.Distance(m_view3D.m_camera.mtysd, position1);
            distance2 = SharpDX.Vector3.Distance(m_view3D.m_camera.mtysd, position2);


            // Closer rectangles sort later, so blending proceeds from back to front.
            if (distance1 < distance2) return 1;
            else if (distance1 == distance2) return 0;
            return -1;
        }

        /// <summary>
        /// Set lighting parameters for 3D scenes.
        /// Updates HLSL variables. Call after change in values.
        /// </summary>
        internal void mtvkf(ElvaRo.WPF.ChartingMVVM.Views.View3D.View3DBase view)
        {
            // Directional and point lights get separate indices. Each index is joined between a
            // shader variable prefix and the FILTER_L_DIRECTION_2 suffix, so the second enabled
            // directional light writes names built from "1".
            int iDirectionalLights = 0;
            int iPointLights = 0;
            // The class counters are zeroed while the shader variables are written and only set to
            // the final counts at the end.
            m_iEnabledDirectionalLightCount = 0;
            m_iEnabledPointLightCount = 0;
            if (view.m_listLights != null)
            {
                foreach (Light3D light in view.m_listLights)
                {
                    if (light.m_bEnabled)
                    {
                        if (light.m_type == LightType.DirectionalLight)
                        {
                            // The light's location, or the camera position when
                            // m_bLocationFromCamera is set, is the starting point of the
                            // direction.
                            Vector3 vDirection = new Vector3((float)light.m_location.X, (float)light.m_location.Y, (float)light.m_location.Z);
                            if (light.m_bLocationFromCamera)
                                vDirection = view.m_camera.mtysd;
                            // Direction is target minus start, then normalized. For example, start
                            // (0,0,10) and target (0,0,0) give (0,0,-10), normalized to (0,0,-1).
                            Vector3 vDirectionTarget = new Vector3((float)light.m_target.X - vDirection.X, (float)light.m_target.Y - vDirection.Y, (float)light.m_target.Z - vDirection.Z);
                            vDirectionTarget.Normalize();

                            // Writes the direction, followed by the diffuse (mtsql) and ambient
                            // (mtsqm) colours, converted to DirectX colours, under this light's
                            // indexed names.
                            m_rd.mudvr(PropPs3D.FILTER_L_DIRECTION + iDirectionalLights.ToString() + PropPs3D.FILTER_L_DIRECTION_2 , vDirectionTarget);

                            m_rd.mudvr<SharpDX.Mathematics.Interop.RawColor4>(PropPs3D.FILTER_L_DIFFUSE + iDirectionalLights.ToString() + PropPs3D.FILTER_L_DIRECTION_2, ColorConversion.ConvertRDColortoDX(light.mtsql));

                            m_rd.mudvr<SharpDX.Mathematics.Interop.RawColor4>(PropPs3D.FILTER_L_AMB + iDirectionalLights.ToString() + PropPs3D.FILTER_L_DIRECTION_2, ColorConversion.ConvertRDColortoDX(light.mtsqm));
                            iDirectionalLights++;
                        }
                        // A separate if rather than else: lights of any type other than these two
                        // write nothing and use no index.
                        if (light.m_type == LightType.PointOfLight)
                        {
                            // The position comes from the location, or from the camera position
                            // when m_bLocationFromCamera is set.
                            Vector3 position = new Vector3((float)light.m_location.m_dX, (float)light.m_location.m_dY, (float)light.m_location.m_dZ);
                            if (light.m_bLocationFromCamera)
                                position = view.m_camera.mtysd;

                            m_rd.mudvr(PropPs3D.FILTER_P_POSITION + iPointLights.ToString() + PropPs3D.FILTER_L_DIRECTION_2, position);

                            m_rd.mudvr<SharpDX.Mathematics.Interop.RawColor4>(PropPs3D.FILTER_P_DIFFUSE + iPointLights.ToString() + PropPs3D.FILTER_L_DIRECTION_2, ColorConversion.ConvertRDColortoDX(light.mtsql));
                            m_rd.mudvr<SharpDX.Mathematics.Interop.RawColor4>(PropPs3D.FILTER_P_AMB + iPointLights.ToString() + PropPs3D.FILTER_L_DIRECTION_2, ColorConversion.ConvertRDColortoDX(light.mtsqm));

                            // The three attenuation factors are packed into one vector in the
                            // order m_dAttn0, m_dAttn1, m_dAttn2.
                            m_rd.mudvr(PropPs3D.FILTER_P_ATTNVN + iPointLights.ToString() + PropPs3D.FILTER_L_DIRECTION_2, new SharpDX.Vector3((float)light.m_dAttn0, (float)light.m_dAttn1, (float)light.m_dAttn2));

                            iPointLights++;
                        }
                    }
                }
            }
            //directional light count
            m_rd.mudvr(PropPs3D.L_COUNT, iDirectionalLights);

            //point light count
            m_rd.mudvr(PropPs3D.P_COUNT, iPointLights);

            //updating buffers
            m_rd.mudvs();
            m_iEnabledDirectionalLightCount = iDirectionalLights;
            m_iEnabledPointLightCount = iPointLights;
        }

        /// <summary>
        /// Update light mode from ambient/simple light to bump lighting.
        /// </summary>
        /// <param name="imageToBump"></param>
        internal void mtvkg(bool imageToBump)
        {
            // Does nothing when there is no renderer or when muebe returns false.
            if (m_rd == null || !m_rd.muebe()) return;

            // Color
            m_rd.mudvr(PropPs3D.RADICAL_MODE, !imageToBump);
        }

        /// <summary>
        /// Return the visible 3D Bounding box vertices.
        /// </summary>
        internal SharpDX.Vector3[] mtvkh()
        {
            // Eight corners of a box centred on the origin, using half of mtuqb's width, height
            // and depth. The first four have z at minus half depth and the last four at plus half
            // depth, each group ordered (-x,+y), (+x,+y), (+x,-y), (-x,-y). For example, a width
            // of 200 gives x = ±100.
            return new SharpDX.Vector3[]{
            new SharpDX.Vector3((float)(- mtuqb.m_dimensions.m_dWidth/2),  (float)(+ mtuqb.m_dimensions.m_dHeight/2),  (float)(- mtuqb.m_dimensions.m_dDepth/2)), 
            new SharpDX.Vector3((float)(+ mtuqb.m_dimensions.m_dWidth/2),  (float)(+ mtuqb.m_dimensions.m_dHeight/2),  (float)(- mtuqb.m_dimensions.m_dDepth/2)),
            new SharpDX.Vector3((float)(+ mtuqb.m_dimensions.m_dWidth/2),  (float)(- mtuqb.m_dimensions.m_dHeight/2),  (float)(- mtuqb.m_dimensions.m_dDepth/2)),
            new SharpDX.Vector3((float)(- mtuqb.m_dimensions.m_dWidth/2),  (float)(- mtuqb.m_dimensions.m_dHeight/2),  (float)(- mtuqb.m_dimensions.m_dDepth/2)),
            new SharpDX.Vector3((float)(- mtuqb.m_dimensions.m_dWidth/2),  (float)(+ mtuqb.m_dimensions.m_dHeight/2),  (float)(+ mtuqb.m_dimensions.m_dDepth/2)),
            new SharpDX.Vector3((float)(+ mtuqb.m_dimensions.m_dWidth/2),  (float)(+ mtuqb.m_dimensions.m_dHeight/2),  (float)(+ mtuqb.m_dimensions.m_dDepth/2)),
            new SharpDX.Vector3((float)(+ mtuqb.m_dimensions.m_dWidth/2),  (float)(- mtuqb.m_dimensions.m_dHeight/2),  (float)(+ mtuqb.m_dimensions.m_dDepth/2)),
            new SharpDX.Vector3((float)(- mtuqb.m_dimensions.m_dWidth/2),  (float)(- mtuqb.m_dimensions.m_dHeight/2),  (float)(+ mtuqb.m_dimensions.m_dDepth/2))};
        }

        /// <summary>
        /// Calls to this method are removed at compile time unless DRAW_DEBUG_OBJECTS is defined,
        /// and its body is empty.
        /// </summary>
        [Conditional("DRAW_DEBUG_OBJECTS")]
        private void mtvki()
        {
        }

        /// <summary>
        /// Draws the object mtzhw, built by mudwp at the camera target with sizes 2, 2, 2 and
        /// colour red, using mtuqb's lights and camera matrices.
        /// </summary>
        private void mtvkj()
        {
            // Created only when null. It is disposed and set to null at the end of this method, so
            // in practice it is rebuilt on every call.
            if (mtuqb.mtzhw == null)
                mtuqb.mtzhw = m_rd.mudwp(2f, 2f, 2f, new SharpDX.Vector3((float)mtuqb.m_camera.m_target.m_dX, (float)mtuqb.m_camera.m_target.m_dY, (float)mtuqb.m_camera.m_target.m_dZ), ElvaRo.RenderingDefinitions.ColorRD.Red);

            // Uses mtuqb's lights and camera here, not m_view3D's.
            RDLight3DList listLightSources = mtvkb(mtuqb);

            m_rd.mudze(listLightSources, mtuqb.m_camera.mtysd);
            m_rd.mudvt(PropVs3D.PROJECTION, mtuqb.m_camera.mtysb);
            m_rd.mudvt(PropVs3D.VIEW, mtuqb.m_camera.mtyse);


            m_rd.mudyc(mtuqb.mtzhw);
            m_rd.mudzf();
            // Disposed after drawing so the renderer resource is not kept between calls.
            mtuqb.mtzhw.Dispose();
            mtuqb.mtzhw = null;
        }

        /// <summary>
        /// Render 2D surfaces on top of 3D rendering.
        /// </summary>
        private void mtvkk()
        {
            // Hands the work to m_view3D's own mtvkk; does nothing when m_view3D is null.
            m_view3D?.mtvkk();
        }

        /// <summary>
        /// Render 3D surfaces (walls) on top of the 3D rendering.
        /// </summary>
        /// <param name="internalWalls">True for internal walls, false for front walls.</param>
        private void mtvkl(bool internalWalls)
        {
            // Safety checks
            if (m_view3D.mtzam == null || m_view3D.mtzam.Count < 1)
                return;

            // Pass all enabled lights to shaders.
            RDLight3DList listLights3D = mtvkb(m_view3D); // pass all enabled lights to shaders
            // The lit pass uses the enabled lights of m_view3D and its camera position.
            m_rd.mudze(listLights3D, m_view3D.m_camera.mtysd);

            // Enable light effect.
            m_rd.mtter(State3D.TXE_LIGHT_EFFECT, true);

            // find wanted walls
            foreach (WallBase wall3d in m_view3D.mtzam)
            {
                // Each wall's mtzkc is compared with m_fSeriesBoundingBoxClosestDistanceSq. Walls
                // below it belong to the internal call and the rest to the front call. The test is
                // strict below versus greater-or-equal, so each wall is drawn in exactly one of
                // the two calls. For example, with a threshold of 400, a wall at 400 is drawn as a
                // front wall.
                if (internalWalls)
                {
                    // draw internal walls
                    if (wall3d.mtzkc < m_view3D.m_fSeriesBoundingBoxClosestDistanceSq && !wall3d.m_bFullTransparent)
                    {
                        // The lit pass through mtvlc skips walls with m_bFullTransparent set.
                        mtvlc(wall3d);
                    }
                }
                else
                {
                    // draw frontal walls.
                    if (wall3d.mtzkc >= m_view3D.m_fSeriesBoundingBoxClosestDistanceSq && !wall3d.m_bFullTransparent)
                    {
                        // Front walls use the same rule: lit drawing only for walls that are not
                        // fully transparent.
                        mtvlc(wall3d);
                    }
                }
            }

            // Restore
            m_rd.mtyqq(m_view3D.mtzid);
            // Lighting is off and ambient is black for the second pass.
            m_rd.mtter(State3D.TXE_LIGHT_EFFECT, false);

            m_rd.mtter(State3D.PSE_AMBIENT_LIGHT_COLOR, ElvaRo.RenderingDefinitions.ColorRD.Black.mtssf());

            // find wanted walls
            foreach (WallBase wall3d in m_view3D.mtzam)
            {
                // The second pass calls mtvld with the same split but without the
                // m_bFullTransparent check, so fully transparent walls reach mtvld as well.
                if (internalWalls)
                {
                    // draw internal walls
                    if (wall3d.mtzkc < m_view3D.m_fSeriesBoundingBoxClosestDistanceSq)
                        mtvld(wall3d);
                }
                else
                {
                    // draw frontal walls.
                    if (wall3d.mtzkc >= m_view3D.m_fSeriesBoundingBoxClosestDistanceSq)
                        mtvld(wall3d);
                }
            }

            // mudzf closes the wall drawing, as it does at the end of the other 3D passes.
            m_rd.mudzf();
        }

        /// <summary>
        /// Draws the 3D annotations and their target crosshairs.
        /// </summary>
        /// <param name="viewport">Viewport rectangle restored after drawing a crosshair.</param>
        private void mtvkm(ElvaRo.RenderingDefinitions.RectangleRD viewport)
        {
            // Draw 3D2dAnnotations.
            List<Annotation3DBase> annotations;
            // The annotation source is chosen by which view mtuqb refers to. If it is neither
            // m_view3D nor m_viewPie3D, a warning is reported through mtucv and nothing is drawn.
            if (mtuqb == m_view3D)
                annotations = new List<Annotation3DBase>(m_view3D.m_listAnnotations != null ? m_view3D.m_listAnnotations.Count : 0);
            else if (mtuqb == m_viewPie3D)
                annotations = new List<Annotation3DBase>(m_viewPie3D.m_listAnnotations != null ? m_viewPie3D.m_listAnnotations.Count : 0);
            else
            {
                mtucv(
                    MessageSeverity.Warning,
                    MessageType.DrawingOfImageFailed,
                    viewport,
                    "View3D is not specified",
                    null, false, null);
                return;
            }   // nothing to do

            if (mtuqb == m_view3D)
            {
                // Each non-null annotation is refreshed against its view through muegn. Only
                // non-null, visible annotations are kept for drawing.
                int count = m_view3D.m_listAnnotations != null ? m_view3D.m_listAnnotations.Count : 0;
                for (int i = 0; i < count; i++)
                {
                    m_view3D.m_listAnnotations[i]?.muegn(m_view3D);

                    if (m_view3D.m_listAnnotations[i] != null && m_view3D.m_listAnnotations[i].m_bVisible)
                        annotations.Add(m_view3D.m_listAnnotations[i]);
                }
            }
            else if (mtuqb == m_viewPie3D)
            {
                int count = m_viewPie3D.m_listAnnotations != null ? m_viewPie3D.m_listAnnotations.Count : 0;
                for (int i = 0; i < count; i++)
                {
                    m_viewPie3D.m_listAnnotations[i]?.muegn(m_viewPie3D);

                    if (m_viewPie3D.m_listAnnotations[i] != null && m_viewPie3D.m_listAnnotations[i].m_bVisible)
                        annotations.Add(m_viewPie3D.m_listAnnotations[i]);
                }
            }

            // Any mtuqb other than m_view3D means the pie view; the method has already returned if
            // mtuqb was neither.
            View3DBase oView3DAnnotation;
            if (mtuqb != m_view3D)
                oView3DAnnotation = m_viewPie3D;
            else
                oView3DAnnotation = m_view3D;
            List<IDisposable> disposables = new List<IDisposable>();
            foreach (Annotation3DBase annotation in annotations)
            {
                annotation?.muegn(oView3DAnnotation);

                // Selected annotations, and annotations whose crosshair is always on, have mudku
                // cleared, so their crosshair is rebuilt through muelg below.
                if (annotation.mtwlw == UserInteractiveObject.InteractionState.Selected || 
                    annotation.m_eTargetCrosshair == TargetCrossHair.On)
                    annotation.mudku = null;

                // When the first flag in mudmg is set, mtyqa is called before drawing.
                if (annotation.mudmg[0])
                    annotation.mtyqa();

                // Draws the crosshair if necessary
                m_rd.mttdv(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
                // Crosshairs apply only when the annotation targets axis values and the crosshair
                // mode is not Off. A missing mudku is rebuilt first.
                if (annotation.m_eTargetCrosshair != TargetCrossHair.Off && annotation.m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
                {
                    if (annotation.mudku == null)
                        annotation.muelg();

                    // Automatic mode draws the crosshair while the pointer is over a hoverable
                    // annotation (mtwlz and IdleOver), or while it is dragged, selected or
                    // released; On always draws it.
                    if (annotation.m_eTargetCrosshair == TargetCrossHair.On ||
                        ((annotation.m_eTargetCrosshair == TargetCrossHair.Automatic) && (
                        ((annotation.mtwlz && annotation.mtwlw == UserInteractiveObject.InteractionState.IdleOver) ||
                        annotation.mtwlw == UserInteractiveObject.InteractionState.Drag || annotation.mtwlw == UserInteractiveObject.InteractionState.Selected ||
                        annotation.mtwlw == UserInteractiveObject.InteractionState.Release))))
                    {
                        // Draw crosshair
                        ElvaRo.RenderingDefinitions.RectangleRD rectView = oView3DAnnotation.mtxnc;
                        // Saves the view rectangle mtxnc before calling mtxpi. muebi applies it
                        // for the crosshair and then the viewport passed in is applied again right
                        // after the draw.
                        oView3DAnnotation.mtxpi(); // Restore
                        m_rd.mudvu(false);

                        m_rd.muecv(oView3DAnnotation.m_camera.mtysl);
                        
                        // Identity normals matrix and depth testing for the crosshair. Depth
                        // testing stays on for later annotations until the end of the method.
                        m_rd.mudvt(PropVs3D.WORLDINVERSETRANSPOSE, SharpDX.Matrix.Identity);

                        m_rd.mtter(State3D.TECHNIQUE_DEPTH_TEST, true);

                        m_rd.muebi(rectView);

                        m_rd.mttde(annotation.mudku);
                        m_rd.muebi(viewport);

                        // mtxpi and the camera matrix mtysl are applied a second time after the
                        // crosshair is drawn, and then mudzp is called.
                        oView3DAnnotation.mtxpi(); // Restore
                        m_rd.muecv(oView3DAnnotation.m_camera.mtysl);

                        m_rd.mudzp();
                    }
                }

                // mtvfa draws the annotation and may add resources to disposables. They are kept
                // until all annotations are drawn.
                mtvfa(annotation, disposables);
            }

            // mttdr receives all collected disposables at once. They are then disposed and the
            // list cleared, and depth testing is turned off.
            m_rd.mttdr(disposables, false);
            // Release resources..

            disposables.DisposeAllAndClear();
            m_rd.mtter(State3D.TECHNIQUE_DEPTH_TEST, false);
        }
    }
}
