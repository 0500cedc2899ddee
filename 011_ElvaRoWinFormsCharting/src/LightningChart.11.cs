/*
 * Draws the layers of the chart's 3D view through m_rd: the background, a set of orientation
 * arrows, visible Rectangle3D and Polygon3D objects, a debug sphere and the view's gears. It also
 * converts the view's lights into rendering data. Each drawing method reads the camera matrices
 * and enabled lights from m_view3D (or oapbh), pushes them to m_rd, changes render states and
 * draws mesh buffers. It then puts the states back (lighting off, background black, material
 * m_view3D.m_backgroundClear, pixel shader reset), because m_rd keeps its state from one call to
 * the next. Rectangles and polygons are drawn opaque first and transparent after, so blended items
 * land on top of what is already drawn.
 */
namespace ElvaRo.WinForms.Charting
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.RenderingEngine;
    using ElvaRo.WinForms.Charting.Views.View3D;
    using static ElvaRo.RenderingEngine.RenderingEngineBase;

    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt
    {
        #region Direct3D rendering

        /// <summary>
        /// Draws three world-axis arrows with box heads near the lower-left of the viewport, using
        /// the camera's orientation-view matrices in place of the normal ones. The arrow length is
        /// given in pixels, so the method first measures how many pixels a small world-space cross
        /// covers at the chosen spot and scales the meshes to match. The meshes are rebuilt and
        /// freed on every call because their size depends on the current camera.
        /// </summary>
        private void DrawOrientationArrows()
        {
            m_rd.SetParameter(RenderingEngineBase.CAMERA_WORLD_MATRIX, m_view3D.m_camera.m_mtxView);
            // The normal projection is kept so it can be handed back to m_rd during cleanup, after
            // the orientation projection replaces it below.
            SharpDX.Matrix mtxBackupProjection = m_view3D.m_camera.m_mtxProjectionMatrix;
            m_rd.SetParameter(RenderingEngineBase.CAMERA_PROJECTION_MATRIX, m_view3D.m_camera.m_mtxOrientationViewProjectionMatrix);
            // The camera's own matrix field is overwritten on the next line, so anything reading
            // m_mtxCameraMatrix before the restore at the end sees the orientation matrix; the
            // backup keeps later drawing in this frame correct.
            SharpDX.Matrix mtxBackupCameraMatrix = m_view3D.m_camera.m_mtxCameraMatrix;
            m_view3D.m_camera.m_mtxCameraMatrix = m_view3D.m_camera.m_mtxOrientationViewCameraMatrix;

            // face is used as the arrow length in screen pixels; it is turned into world units
            // once pixDist is known.
            float face = (float)m_view3D.m_orientationArrowsOptions.m_dArrowLength;
            // len serves twice: as extra pixel padding for the anchor point, and as the
            // world-space size of the measuring cross.
            float len = 10.0f;

            // Screen anchor measured from the left edge and up from oapch, the height later passed
            // to Unproject. Example: face 50, len 10, both margins 0, oapch 600 gives (60, 540).
            SharpDX.Vector2 screenBase = new SharpDX.Vector2(face + len + m_view3D.m_iMarginLeft, oapch - face - len - m_view3D.m_iMarginBottom);

            // ******** map base vector to 3D space ...
            SharpDX.Vector3 scrnBase = new SharpDX.Vector3(screenBase.X, screenBase.Y, 0.0f);
            // The same pixel at depth 1 instead of 0; unprojecting both points gives a ray through
            // that pixel from the near plane to the far plane.
            SharpDX.Vector3 scrnY = new SharpDX.Vector3(screenBase.X, screenBase.Y, 1.0f);
            SharpDX.Vector3 base3D = SharpDX.Vector3.Unproject(scrnBase, 0, 0, oapci, oapch, 0.0f, 1.0f, m_view3D.m_camera.m_mtxOrientationViewCameraMatrix);
            // Despite its name, xVector is the direction of the view ray through the anchor pixel,
            // not the X axis.
            SharpDX.Vector3 xVector = SharpDX.Vector3.Unproject(scrnY, 0, 0, oapci, oapch, 0.0f, 1.0f, m_view3D.m_camera.m_mtxOrientationViewCameraMatrix) - base3D;
            // Normalizing makes the step of 100 below a distance in world units, whatever the
            // depth range of the matrix.
            xVector.Normalize();
            // Moves the anchor 100 world units along the ray, so the arrows sit in front of the
            // camera yet still project onto the anchor pixel.
            base3D = base3D + xVector * 100;

            // ******** ... and the square for size detection
            List<LightInfo> lights = LightningChart.GetLightingInfo(oapbh);
            m_rd.SetLighting(lights, oapbh.m_camera.m_vector3Position);
            // The normals in the line meshes are rescaled by the device, which matters because the
            // meshes are built at varying world sizes; this is switched off again in cleanup.
            SelectPixelShader(false);
            m_rd.SetParameterRenderState(RenderState.NormalizeNormals, true);
            // Projects the six ends of a cross centred on base3D, len world units long along each
            // world axis, so the screen length of each arm can be measured.
            SharpDX.Vector2 apex = oapbh.ProjectPoint3DToScreen(new SharpDX.Vector3(base3D.X - len / 2, base3D.Y, base3D.Z), false);
            SharpDX.Vector2 end = oapbh.ProjectPoint3DToScreen(new SharpDX.Vector3(base3D.X + len / 2, base3D.Y, base3D.Z), false);
            SharpDX.Vector2 top = oapbh.ProjectPoint3DToScreen(new SharpDX.Vector3(base3D.X, base3D.Y - len / 2, base3D.Z), false);
            SharpDX.Vector2 down = oapbh.ProjectPoint3DToScreen(new SharpDX.Vector3(base3D.X, base3D.Y + len / 2, base3D.Z), false);
            SharpDX.Vector2 beg = oapbh.ProjectPoint3DToScreen(new SharpDX.Vector3(base3D.X, base3D.Y, base3D.Z - len / 2), false);
            SharpDX.Vector2 front = oapbh.ProjectPoint3DToScreen(new SharpDX.Vector3(base3D.X, base3D.Y, base3D.Z + len / 2), false);

            // return pixel offset from these vectors
            double aSub = (end.X - apex.X) * (end.X - apex.X) + (end.Y - apex.Y) * (end.Y - apex.Y);
            double yUpperSub = (down.X - top.X) * (down.X - top.X) + (down.Y - top.Y) * (down.Y - top.Y);
            double zFrontSub = (front.X - beg.X) * (front.X - beg.X) + (front.Y - beg.Y) * (front.Y - beg.Y);

            double pixDist;
            // Takes the longest projected arm, so an axis pointing almost straight at the camera,
            // which shrinks on screen, does not set the scale. Example: aSub 400, yUpperSub 100,
            // zFrontSub 900 gives pixDist 30. On ties the later comparison wins, which yields the
            // same value.
            if (aSub > yUpperSub)
            {
                if (aSub > zFrontSub) // horizontal is the longest
                    pixDist = Math.Sqrt(aSub);
                else
                    pixDist = Math.Sqrt(zFrontSub);
            }
            else if (yUpperSub > zFrontSub) // vertical is the longest
            {
                pixDist = Math.Sqrt(yUpperSub);
            }
            else pixDist = Math.Sqrt(zFrontSub);
           
            // now convert length and thickness to 3D
            float aLength3D = face * len / (float)pixDist;
            // The arrow width option goes through the same pixel-to-world conversion, so the shaft
            // keeps a constant on-screen thickness.
            float aThickness3D = (float)m_view3D.m_orientationArrowsOptions.m_dArrowWidth * len / (float)pixDist;

            // ******** now the arrows
            SharpDX.Vector3[] aXVerts = new SharpDX.Vector3[] { base3D, base3D + new SharpDX.Vector3(aLength3D, 0, 0) };
            SharpDX.Vector3[] aYVerts = new SharpDX.Vector3[] { base3D, base3D + new SharpDX.Vector3(0, aLength3D, 0) };
            SharpDX.Vector3[] aZVerts = new SharpDX.Vector3[] { base3D, base3D + new SharpDX.Vector3(0, 0, aLength3D) };

            // LineWidthUnit.World matches the world-space thickness computed above.
            MeshBuffer iAXBuffer = m_rd.AddLinesMesh(aXVerts, true, aThickness3D, AntialiasingMode.FastPreview, LinePattern3D.Solid, 1, ImagePlacement3D.Tile, m_view3D.m_orientationArrowsOptions.m_colorRD_X, LineWidthUnit.World);
            MeshBuffer iAYBuffer = m_rd.AddLinesMesh(aYVerts, true, aThickness3D, AntialiasingMode.FastPreview, LinePattern3D.Solid, 1, ImagePlacement3D.Tile, m_view3D.m_orientationArrowsOptions.m_colorRD_Y, LineWidthUnit.World);
            MeshBuffer iAZBuffer = m_rd.AddLinesMesh(aZVerts, true, aThickness3D, AntialiasingMode.FastPreview, LinePattern3D.Solid, 1, ImagePlacement3D.Tile, m_view3D.m_orientationArrowsOptions.m_colorRD_Z, LineWidthUnit.World);

            // The head mesh is turned so that its local +Y axis points along +X (a -90 degree turn
            // about Z), then moved to the tip of the X arrow; with SharpDX row vectors the
            // rotation is applied before the translation.
            SharpDX.Matrix mtrans = SharpDX.Matrix.RotationZ((float)-0.5 * (float)Math.PI) * SharpDX.Matrix.Translation(aXVerts[1]);
            MeshBuffer iACubeXBuffer = m_rd.GenerateBoxMesh(aThickness3D * 3, aLength3D / 5, 20, mtrans, m_view3D.m_orientationArrowsOptions.m_colorRD_X);
            // The Y head needs no rotation, since local +Y already points along the Y arrow.
            mtrans = SharpDX.Matrix.Translation(aYVerts[1]);
            MeshBuffer iACubeYBuffer = m_rd.GenerateBoxMesh(aThickness3D * 3, aLength3D / 5, 20, mtrans, m_view3D.m_orientationArrowsOptions.m_colorRD_Y);
            // A +90 degree turn about X maps local +Y onto +Z, the direction of the Z arrow.
            mtrans = SharpDX.Matrix.RotationX((float)0.5 * (float)Math.PI) * SharpDX.Matrix.Translation(aZVerts[1]);
            MeshBuffer iACubeZBuffer = m_rd.GenerateBoxMesh(aThickness3D * 3, aLength3D / 5, 20, mtrans, m_view3D.m_orientationArrowsOptions.m_colorRD_Z);

            // ******** render
            m_rd.DrawBuffer(iAXBuffer);
            m_rd.DrawBuffer(iAYBuffer);
            m_rd.DrawBuffer(iAZBuffer);
            m_rd.DrawBuffer(iACubeXBuffer);
            m_rd.DrawBuffer(iACubeYBuffer);
            m_rd.DrawBuffer(iACubeZBuffer);

            // Every buffer made in this call is freed here, so nothing is left behind from one
            // frame to the next.
            MeshBuffer.CleanUp(ref iAXBuffer);
            MeshBuffer.CleanUp(ref iAYBuffer);
            MeshBuffer.CleanUp(ref iAZBuffer);

            MeshBuffer.CleanUp(ref iACubeXBuffer);
            MeshBuffer.CleanUp(ref iACubeYBuffer);
            MeshBuffer.CleanUp(ref iACubeZBuffer);

            // *** Cleanup
            m_rd.ResetPixelShader();
            // Restores the projection and camera matrices saved at the start; the world matrix set
            // at the top is left as it is.
            m_rd.SetParameter(RenderingEngineBase.CAMERA_PROJECTION_MATRIX, mtxBackupProjection);
            m_view3D.m_camera.m_mtxCameraMatrix = mtxBackupCameraMatrix;
            m_rd.SetParameterRenderState(RenderState.NormalizeNormals, false);

        }

        /// <summary>
        /// Draws the view's background meshes without depth testing, so they never hide or clip
        /// scene objects drawn later. Nothing happens when there is no view, when the background
        /// mode is None, or when no background buffer exists.
        /// </summary>
        private void DrawBackground()
        {
            if (m_view3D == null || m_view3D.m_backgroundMode == BackgroundMode3D.None)
            {
                return;
            }

            if (m_view3D.m_background != null)
            {                
                List<LightInfo> lights = LightningChart.GetLightingInfo(m_view3D);
                m_rd.SetLighting(lights, m_view3D.m_camera.m_vector3Position);                
                m_rd.SetParameter(ElvaRo.RenderingEngine.RenderingEngineBase.CAMERA_WORLD_MATRIX, m_view3D.m_camera.m_mtxView);
                m_rd.SetParameter(ElvaRo.RenderingEngine.RenderingEngineBase.CAMERA_PROJECTION_MATRIX, m_view3D.m_camera.m_mtxProjectionMatrix);
                m_rd.SetParameter(ElvaRo.RenderingEngine.RenderingEngineBase.CAMERA_OBJECT_MATRIX, SharpDX.Matrix.Identity);
                m_rd.SetParameterRenderState(ElvaRo.RenderingDefinitions.RenderState.Lighting, true);
                // Z testing is turned off so the background does not take part in depth tests; it
                // is turned back on at the end of the branch.
                m_rd.SetParameterRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, RenderingDefinitions.ZBufferState.Off);
                // The material's diffuse color comes from the zoom/pan back-highlight color, so
                // that color drives the look of m_background.
                RenderingEngineBase.MaterialData material = default(RenderingEngineBase.MaterialData);
                material.Diffuse = m_view3D.m_zoomPanOptions.m_colorBackHighlight;
                m_rd.SetMaterial(material);
                // m_background is drawn only when the highlight color has an alpha above zero; the
                // gradient below is drawn whenever this branch runs.
                if (0 < m_view3D.m_zoomPanOptions.m_colorBackHighlight.A)
                {
                    m_rd.DrawBuffer(m_view3D.m_background);
                }
                m_rd.DrawBuffer(m_view3D.m_backgroundGradient);
                // Restores the shared states that later drawing expects: lighting off, black
                // background, the clear material and the default pixel shader.
                m_rd.SetParameterRenderState(ElvaRo.RenderingDefinitions.RenderState.Lighting, false);
                m_rd.SetParameterRenderState(ElvaRo.RenderingDefinitions.RenderState.Background, ElvaRo.RenderingDefinitions.ColorRD.Black.ToArgb());
                m_rd.SetMaterial(m_view3D.m_backgroundClear);
                m_rd.ResetPixelShader();
                m_rd.SetParameterRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, RenderingDefinitions.ZBufferState.On);
            }
        }

        /// <summary>
        /// Draws a single line from the origin along direction, width 1 in world units; it is half
        /// the view width long only when direction has unit length. The vertex array holds the same
        /// segment three times. The buffer is released right after drawing.
        /// </summary>
        private void DrawAxisLine(ColorRD color, SharpDX.Vector3 direction)
        {
            float halfWidth = (float)(m_view3D.m_dimensions.m_dWidth / 2.0);
            SharpDX.Vector3[] verts = new SharpDX.Vector3[]
            {
                SharpDX.Vector3.Zero, direction * halfWidth,
                SharpDX.Vector3.Zero, direction * halfWidth,
                SharpDX.Vector3.Zero, direction * halfWidth
            };
            MeshBuffer buffer = m_rd.AddLinesMesh(verts, true, 1f, AntialiasingMode.None, LinePattern3D.Solid, 1, ImagePlacement3D.Tile, color, LineWidthUnit.World);
            m_rd.DrawLineBuffer(buffer);
            MeshBuffer.Release(buffer);
        }

        /// <summary>
        /// Draws the view's visible Rectangle3D objects with depth testing off, so overlap is
        /// decided only by drawing order. Opaque rectangles go first in list order, then
        /// transparent ones from far to near.
        /// </summary>
        private void DrawLines()
        {
            #region prepare collection of those rectangles that have to be drawn
            // Counts the visible rectangles; both lists are sized to the full rectangle count so
            // they never need to grow.
            int vilElements = 0;
            List<Rectangle3D> transparentArray = new List<Rectangle3D>(m_view3D.m_listRectangles != null ? m_view3D.m_listRectangles.Count: 0);
            List<Rectangle3D> nontransparentArray = new List<Rectangle3D>(m_view3D.m_listRectangles != null ? m_view3D.m_listRectangles.Count: 0);

            if (m_view3D.m_listRectangles != null)
            {
                foreach (Rectangle3D rect in m_view3D.m_listRectangles)
                {
                    if (rect.m_bVisible)
                    {
                        // A rectangle counts as transparent when either its material's diffuse
                        // alpha or its image alpha is below 255; the image alpha is checked even
                        // when no image is used.
                        if (rect.m_rectangleFill.m_material.DiffuseColor.A < 255 || rect.m_rectangleFill.m_iImageAlpha < 255)
                            transparentArray.Add(rect);
                        else
                            nontransparentArray.Add(rect);

                        // Projection is prepared here only for rectangles flagged for it; the
                        // per-view ComputeProjection in the drawing loop runs for every rectangle.
                        if (rect.m_bComputeProjection)
                        {
                            rect?.PrepareForRendering(m_view3D);
                            rect.ComputeProjection();
                        }
                        vilElements += 1;
                    }
                }
            }

            // With no visible rectangles the method returns before any render state is touched, so
            // no cleanup is needed.
            if (vilElements == 0)
                return;
            #endregion

            #region Set global parameters
            var lightingInfos = GetLightingInfo(m_view3D);
            m_rd.SetLighting(lightingInfos, m_view3D.m_camera.m_vector3Position);
            m_rd.SetParameter(ElvaRo.RenderingEngine.RenderingEngineBase.CAMERA_WORLD_MATRIX, m_view3D.m_camera.m_mtxView);
            m_rd.SetParameter(ElvaRo.RenderingEngine.RenderingEngineBase.CAMERA_PROJECTION_MATRIX, m_view3D.m_camera.m_mtxProjectionMatrix);
            m_rd.SetParameterRenderState(ElvaRo.RenderingDefinitions.RenderState.Lighting, true);
            // Depth testing is off for all rectangles, which is why the sort below matters.
            m_rd.SetParameterRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, RenderingDefinitions.ZBufferState.Off);

            // Wrap addressing lets texture coordinates outside 0 to 1 repeat the image.
            m_rd.SetSamplerState(0, SamplerState.AddressU, RenderingDefinitions.TextureAddress.Wrap);
            m_rd.SetSamplerState(0, SamplerState.AddressV, RenderingDefinitions.TextureAddress.Wrap);
            m_rd.SetSamplerState(0, SamplerState.AddressW, RenderingDefinitions.TextureAddress.Wrap);

            m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);
            m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);
            m_rd.CullCCW(true);
            #endregion

            #region sort by distance from camera
            // The comparer returns 1 when the first rectangle is nearer the camera, so an
            // ascending sort puts the farthest rectangle first.
            Comparison<Rectangle3D> rectangleDistanceFromCameraAscComp = new Comparison<Rectangle3D>(CompareRectangle3DUsingScreenPosition);
            transparentArray.Sort(rectangleDistanceFromCameraAscComp);
            // Transparent rectangles are added after the opaque ones, so they blend over them; the
            // opaque ones keep their original list order.
            nontransparentArray.AddRange(transparentArray);
            #endregion

            #region render them
            foreach (Rectangle3D rect in nontransparentArray)
            {
                // Recomputes the projection against the current view on every frame, then uses the
                // rectangle's rotation as the object matrix.
                rect.ComputeProjection(m_view3D);
                m_rd.SetParameter(ElvaRo.RenderingEngine.RenderingEngineBase.CAMERA_OBJECT_MATRIX, rect.m_mtxRotation);

                var rectangleFill = rect.m_rectangleFill;

                // 255 means fully opaque; it is replaced by the image alpha only when the fill
                // uses an image.
                int tranparency = 255;
                if (rectangleFill.m_bUseImage)
                {
                    m_rd.SetParameterRenderState(ElvaRo.RenderingDefinitions.RenderState.BlendEnable, true);
                    m_rd.SetParameterRenderState(ElvaRo.RenderingDefinitions.RenderState.SourceBlend, ElvaRo.RenderingDefinitions.SceneBlend.SourceAlpha);
                    m_rd.SetParameterRenderState(ElvaRo.RenderingDefinitions.RenderState.DestinationBlend, ElvaRo.RenderingDefinitions.SceneBlend.InverseSourceAlpha);
                    m_rd.SetParameterRenderState(ElvaRo.RenderingDefinitions.RenderState.BlendOperation, ElvaRo.RenderingDefinitions.BlendMode.Add);
                    m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);
                    m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);

                    if (rectangleFill.m_image != null)
                    {
                        // The texture is registered on first use, or again after m_rd has dropped
                        // it; the id is cached on the fill for later frames.
                        if (rectangleFill.m_iTextureId < 0 || m_rd.IsUnregisteredBitmap(rectangleFill.m_iTextureId))
                        {
                            rectangleFill.m_iTextureId = m_rd.RegisterBitmap(rectangleFill.m_disposableBitmap, rectangleFill.m_iImageAlpha);
                        }
                    }
                    // Binds the cached texture id, whether or not an image was present to
                    // register.
                    m_rd.SetTexture(0, rectangleFill.m_iTextureId);

                    tranparency = rectangleFill.m_iImageAlpha;
                }
                else
                {
                    // -1 unbinds any texture left from an earlier image rectangle.
                    m_rd.SetTexture(0, -1);
                }

                // highlight
                if (rect.IsHighlighted())
                {
                    // The highlight material copies ambient, diffuse, specular and specular power
                    // from the rectangle's material. Emissive starts from a fresh MaterialData and
                    // is mixed at 50 with the chosen color. For highlight modes other than Blink
                    // and Simple, that color is the material's own emissive.
                    MaterialData material = rectangleFill.m_material.RenderState;

                    ColorRD color = material.Emissive;
                    if (rect.m_mouseHighlight == Highlight.Blink)
                    {
                        // Blink mode increments oapcf and takes oapbn as the mix color.
                        ++oapcf;
                        color = oapbn;
                    }
                    else if (rect.m_mouseHighlight == Highlight.Simple)
                        color = DefaultColors.SimpleHighlightGradient.GetDX9Color();

                    MaterialData highlightMaterial = new MaterialData();
                    highlightMaterial.Ambient = material.Ambient;
                    highlightMaterial.Diffuse = material.Diffuse;
                    highlightMaterial.Emissive = highlightMaterial.Emissive.MixWith(color, 50.0);
                    highlightMaterial.Specular = material.Specular;
                    highlightMaterial.SpecularPower = material.SpecularPower;

                    // With an image, its alpha replaces the diffuse alpha, so the highlighted
                    // rectangle fades like the image does.
                    if (tranparency < 255)
                    {
                        highlightMaterial.Diffuse = ColorRD.FromArgb(tranparency, highlightMaterial.Diffuse);
                    }
                    m_rd.SetMaterial(highlightMaterial);
                }
                else
                {
                    // The stored material's diffuse alpha is changed only long enough to pass it
                    // to SetMaterial, then the saved color is put back, so the change does not
                    // pile up from frame to frame.
                    ColorRD colorBackup = rectangleFill.m_material.RenderState.Diffuse;
                    if (tranparency < 255)
                    {
                        rectangleFill.m_material.RenderState.Diffuse = ColorRD.FromArgb(tranparency, rectangleFill.m_material.RenderState.Diffuse);
                    }
                    m_rd.SetMaterial(rectangleFill.m_material.RenderState);
                    rectangleFill.m_material.RenderState.Diffuse = colorBackup;
                }

                m_rd.DrawBuffer(rect.m_mBuffer);

                // After an image rectangle the filters drop to None; the next image rectangle sets
                // Linear again before it draws.
                if (rectangleFill.m_bUseImage)
                {
                    m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.None);
                    m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.None);
                }
            }
            #endregion

            #region cleanup
            // Cleanup unbinds the texture, resets the object matrix to identity and restores the
            // shared states, including depth testing.
            m_rd.SetTexture(0, -1);
            m_rd.SetParameter(ElvaRo.RenderingEngine.RenderingEngineBase.CAMERA_OBJECT_MATRIX, m_mtxIdentity);
            m_rd.SetParameterRenderState(ElvaRo.RenderingDefinitions.RenderState.Lighting, false);
            m_rd.SetParameterRenderState(ElvaRo.RenderingDefinitions.RenderState.Background, ElvaRo.RenderingDefinitions.ColorRD.Black.ToArgb());
            m_rd.SetMaterial(m_view3D.m_backgroundClear);
            m_rd.ResetPixelShader();
            m_rd.SetParameterRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, RenderingDefinitions.ZBufferState.On);
            #endregion
        }

        /// <summary>
        /// Builds a LightInfo for each enabled Light3D in the view, copying its type, colors,
        /// target, location, spotlight and attenuation values. Returns an empty list when the view
        /// has no light list or no enabled lights. The type is cast by numeric value between the
        /// two LightType enums, so their members must keep matching values.
        /// </summary>
        internal static List<LightInfo> GetLightingInfo(ElvaRo.WinForms.Charting.Views.View3D.View3DBase core)
        {
            var ret = new List<LightInfo>(core.m_listLights != null ? core.m_listLights.Count : 0);
            if (core.m_listLights != null)
            {
                foreach (Light3D light in core.m_listLights)
                {
                    if (light.m_bEnabled)
                    {
                        ret.Add(new LightInfo(
                                    light.m_bEnabled, (global::ElvaRo.RenderingDefinitions.LightType)light.m_type, light.m_colorSpecular, light.m_colorAmbient, light.m_colorDiffuse,
                                    new ElvaRo.RenderingDefinitions.PointDouble3D(light.m_target.X, light.m_target.Y, light.m_target.Z), light.m_bLocationFromCamera,
                                    new ElvaRo.RenderingDefinitions.PointDouble3D(light.m_location.X, light.m_location.Y, light.m_location.Z),
                                    light.m_dSpotlightDistribution, light.m_dSpotlightConeAngle,
                                    light.m_dAttn0, light.m_dAttn1, light.m_dAttn2));
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Draws the view's visible polygons in two passes: opaque polygons first, then transparent
        /// ones, each pass in list order. Polygons without a mesh buffer are skipped. A polygon
        /// counts as transparent when its material's diffuse alpha is below 255.
        /// </summary>
        private void DrawPolygons()
        {
            #region prepare collection of those polygons that have to be drawn
            List<Polygon3D> transparentArray = new List<Polygon3D>();
            List<Polygon3D> nonTransparentArray = new List<Polygon3D>();

            if (m_view3D.m_listPolygons != null)
            {
                foreach (Polygon3D polygon in m_view3D.m_listPolygons)
                {
                    if (polygon.m_bVisible)
                    {
                        if (polygon.m_material.RenderState.Diffuse.A < 255)
                        {
                            transparentArray.Add(polygon);
                        }
                        else
                            nonTransparentArray.Add(polygon);
                    }
                }
            }
            // Returns before any render state changes when no polygon is visible.
            if (transparentArray.Count + nonTransparentArray.Count < 1)
                return;
            #endregion
                                                        
            #region Set global parameters
            var lixghLights = GetLightingInfo(m_view3D);
            m_rd.SetLighting(lixghLights, m_view3D.m_camera.m_vector3Position);
            m_rd.SetParameter(ElvaRo.RenderingEngine.RenderingEngineBase.CAMERA_WORLD_MATRIX, m_view3D.m_camera.m_mtxView);
            m_rd.SetParameter(ElvaRo.RenderingEngine.RenderingEngineBase.CAMERA_PROJECTION_MATRIX, m_view3D.m_camera.m_mtxProjectionMatrix);
            m_rd.SetParameterRenderState(ElvaRo.RenderingDefinitions.RenderState.Lighting, true);
            m_rd.SetSamplerState(0, SamplerState.AddressU, RenderingDefinitions.TextureAddress.Wrap);
            m_rd.SetSamplerState(0, SamplerState.AddressV, RenderingDefinitions.TextureAddress.Wrap);
            m_rd.SetSamplerState(0, SamplerState.AddressW, RenderingDefinitions.TextureAddress.Wrap);
            m_rd.CullCCW(true);
            #endregion

            // Polygons are drawn untextured; the texture is cleared once before both passes.
            m_rd.SetTexture(0, -1);
            for (int pass = 0; pass < 2; pass++)
            {
                List<Polygon3D> iteratedCollection;
                // Pass 0 draws opaque polygons and pass 1 draws transparent ones, so blended
                // polygons are drawn over opaque ones.
                if (pass == 0)
                    iteratedCollection = nonTransparentArray;
                else
                    iteratedCollection = transparentArray;

                foreach (Polygon3D polygon in iteratedCollection)
                {
                    // Prepare for rendering
                    if (polygon.m_bComputeProjection)
                    {
                        polygon.ComputeProjection();
                    }

                    if (polygon.m_mBuffer != null)
                    {
                        polygon.ComputeProjection(m_view3D);

                        // set Shaders and Materials
                        m_rd.SetParameter(ElvaRo.RenderingEngine.RenderingEngineBase.CAMERA_OBJECT_MATRIX, polygon.m_mtxRotation);
                        if (polygon.IsHighlighted())
                        {
                            // The highlight material follows the same rules as for rectangles,
                            // except that no alpha is changed.
                            MaterialData material = polygon.m_material.RenderState;
                            ColorRD color = material.Emissive;
                            if (polygon.m_mouseHighlight == Highlight.Blink)
                            {
                                // Blink mode increments oapcf and takes oapbn as the mix color.
                                ++oapcf;
                                color = oapbn;
                            }
                            else if (polygon.m_mouseHighlight == Highlight.Simple)
                                color = DefaultColors.SimpleHighlightGradient.GetDX9Color();

                            MaterialData highlightMaterial = new MaterialData();
                            highlightMaterial.Ambient = material.Ambient;
                            highlightMaterial.Diffuse = material.Diffuse;
                            highlightMaterial.Emissive = highlightMaterial.Emissive.MixWith(color, 50.0);
                            highlightMaterial.Specular = material.Specular;
                            highlightMaterial.SpecularPower = material.SpecularPower;
                            m_rd.SetMaterial(highlightMaterial);
                        }
                        else
                            m_rd.SetMaterial(polygon.m_material.RenderState);

                        // The border is depth-tested but writes no depth, so the fill drawn after
                        // it with full depth is not blocked by it.
                        if (polygon.m_mBufferBorder != null)
                        {
                            m_rd.SetParameterRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, RenderingDefinitions.ZBufferState.ReadOnly);
                            m_rd.DrawBuffer(polygon.m_mBufferBorder);
                        }
                        if (polygon.m_mBuffer != null)
                        {
                            m_rd.SetParameterRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, RenderingDefinitions.ZBufferState.On);
                            m_rd.DrawBuffer(polygon.m_mBuffer);
                        }
                    }
                }
            }

            #region cleanup
            // Cleanup resets the object matrix to identity and restores lighting, background,
            // material and pixel shader.
            m_rd.SetParameter(ElvaRo.RenderingEngine.RenderingEngineBase.CAMERA_OBJECT_MATRIX, m_mtxIdentity);
            m_rd.SetParameterRenderState(ElvaRo.RenderingDefinitions.RenderState.Lighting, false);
            m_rd.SetParameterRenderState(ElvaRo.RenderingDefinitions.RenderState.Background, ElvaRo.RenderingDefinitions.ColorRD.Black.ToArgb());
            m_rd.SetMaterial(m_view3D.m_backgroundClear);
            m_rd.ResetPixelShader();
            #endregion
        }

        /// <summary>
        /// Orders two polygons by the distance from the camera to each polygon's centroid. The
        /// centroid is first mapped from data values into normalized world space through each axis
        /// dimension used by the polygon. The result is 1 when the first polygon is nearer, so an
        /// ascending sort gives far-to-near order. Example: distances 5 and 8 return 1, placing the
        /// first polygon after the second; equal distances return 0.
        /// </summary>
        int ProjectionCompareTransparency(Polygon3D rect1, Polygon3D rect2)
        {
            float dist1 = 0f;
            float dist2 = 0f;
            float x1 = rect1.m_dimensionXUsed.GetDatapointValueInNormalWorldSpace(rect1.m_centroid.X, m_view3D.m_dimensions.m_dWidth);
            float y1 = rect1.m_dimensionYUsed.GetDatapointValueInNormalWorldSpace(rect1.m_centroid.Y, m_view3D.m_dimensions.m_dHeight);
            float z1 = rect1.m_dimensionZUsed.GetDatapointValueInNormalWorldSpace(rect1.m_centroid.Z, m_view3D.m_dimensions.m_dDepth);

            float x2 = rect2.m_dimensionXUsed.GetDatapointValueInNormalWorldSpace(rect2.m_centroid.X, m_view3D.m_dimensions.m_dWidth);
            float y2 = rect2.m_dimensionYUsed.GetDatapointValueInNormalWorldSpace(rect2.m_centroid.Y, m_view3D.m_dimensions.m_dHeight);
            float z2 = rect2.m_dimensionZUsed.GetDatapointValueInNormalWorldSpace(rect2.m_centroid.Z, m_view3D.m_dimensions.m_dDepth);

            SharpDX.Vector3 rectPos1 = new SharpDX.Vector3(x1, y1, z1);
            SharpDX.Vector3 rectPos2 = new SharpDX.Vector3(x2, y2, z2);
            dist1 = SharpDX.Vector3.Distance(m_view3D.m_camera.m_vector3Position, rectPos1);
            dist2 = SharpDX.Vector3.Distance(m_view3D.m_camera.m_vector3Position, rectPos2);

            if (dist1 < dist2)
                return 1;
            else if (dist1 == dist2)
                return 0;
            else
                return -1;
        }

        /// <summary>
        /// Same distance rule as the polygon comparer, using each rectangle's m_center mapped into
        /// normalized world space. Since a nearer first rectangle returns 1, sorting with it in
        /// DrawLines draws the farthest rectangle first.
        /// </summary>
        int CompareRectangle3DUsingScreenPosition(Rectangle3D rect1, Rectangle3D rect2)
        {
            float x1 = rect1.m_dimensionXUsed.GetDatapointValueInNormalWorldSpace(rect1.m_center.X, m_view3D.m_dimensions.m_dWidth);
            float y1 = rect1.m_dimensionYUsed.GetDatapointValueInNormalWorldSpace(rect1.m_center.Y, m_view3D.m_dimensions.m_dHeight);
            float z1 = rect1.m_dimensionZUsed.GetDatapointValueInNormalWorldSpace(rect1.m_center.Z, m_view3D.m_dimensions.m_dDepth);

            float x2 = rect2.m_dimensionXUsed.GetDatapointValueInNormalWorldSpace(rect2.m_center.X, m_view3D.m_dimensions.m_dWidth);
            float y2 = rect2.m_dimensionYUsed.GetDatapointValueInNormalWorldSpace(rect2.m_center.Y, m_view3D.m_dimensions.m_dHeight);
            float z2 = rect2.m_dimensionZUsed.GetDatapointValueInNormalWorldSpace(rect2.m_center.Z, m_view3D.m_dimensions.m_dDepth);

            SharpDX.Vector3 rectPos1 = new SharpDX.Vector3(x1, y1, z1);
            SharpDX.Vector3 rectPos2 = new SharpDX.Vector3(x2, y2, z2);
            float dist1 = SharpDX.Vector3.Distance(m_view3D.m_camera.m_vector3Position, rectPos1);
            float dist2 = SharpDX.Vector3.Distance(m_view3D.m_camera.m_vector3Position, rectPos2);

            if (dist1 < dist2)
                return 1;
            else if (dist1 == dist2)
                return 0;
            else
                return -1;
        }

        /// <summary>
        /// Writes each enabled directional light and point light into the shader's
        /// DirectionalLights and PointLights arrays. Each kind has its own running index, so the
        /// two arrays fill independently. Then it sets both counts, flushes the parameters and
        /// saves the counts in the chart's fields. Enabled lights of any other type are not
        /// written.
        /// </summary>
        internal void SetLighting(ElvaRo.WinForms.Charting.Views.View3D.View3DBase core)
        {
            var directionalLights = 0;
            var pointlights = 0;
            // The fields are zeroed before the loop and receive the final counts only after
            // FlushParams.
            m_iEnabledDirectionalLightCount = 0;
            m_iEnabledPointLightCount = 0;

            if (core.m_listLights != null)
            {
                foreach (Light3D light in core.m_listLights)
                {
                    if (light.m_bEnabled)
                    {
                        if (light.m_type == LightType.Directional)
                        {
                            SharpDX.Vector3 lightPos = new SharpDX.Vector3((float)light.m_location.X, (float)light.m_location.Y, (float)light.m_location.Z);
                            // A light that takes its location from the camera starts at the camera
                            // position instead of its own location.
                            if (light.m_bLocationFromCamera)
                            {
                                lightPos = core.m_camera.m_vector3Position;
                            }
                            // The direction runs from the light toward its target and is
                            // normalized. Example: location (0, 10, 0) with target (0, 0, 0) gives
                            // (0, -1, 0).
                            SharpDX.Vector3 lightDir = new SharpDX.Vector3((float)light.m_target.X - lightPos.X, (float)light.m_target.Y - lightPos.Y, (float)light.m_target.Z - lightPos.Z);
                            lightDir.Normalize();
                            m_rd.SetParameterOnCurrentlyBuiltApp("DirectionalLights[" + directionalLights.ToString() + "].Direction", lightDir);
                            m_rd.SetParameterOnCurrentlyBuiltApp<SharpDX.Mathematics.Interop.RawColor4>("DirectionalLights[" + directionalLights.ToString() + "].Ambient", ColorConversions.ToRawColor4(light.m_colorAmbient));
                            m_rd.SetParameterOnCurrentlyBuiltApp<SharpDX.Mathematics.Interop.RawColor4>("DirectionalLights[" + directionalLights.ToString() + "].Diffuse", ColorConversions.ToRawColor4(light.m_colorDiffuse));
                            directionalLights++;
                        }
                        if (light.m_type == LightType.PointOfLight)
                        {
                            SharpDX.Vector3 lightPos = new SharpDX.Vector3((float)light.m_location.m_dX, (float)light.m_location.m_dY, (float)light.m_location.m_dZ);
                            if (light.m_bLocationFromCamera)
                            {
                                lightPos = core.m_camera.m_vector3Position;
                            }

                            // Point lights pass their position and three attenuation coefficients
                            // instead of a direction.
                            m_rd.SetParameterOnCurrentlyBuiltApp("PointLights[" + pointlights.ToString() + "].Position", lightPos);
                            m_rd.SetParameterOnCurrentlyBuiltApp<SharpDX.Mathematics.Interop.RawColor4>("PointLights[" + pointlights.ToString() + "].Ambient", ColorConversions.ToRawColor4(light.m_colorAmbient));
                            m_rd.SetParameterOnCurrentlyBuiltApp<SharpDX.Mathematics.Interop.RawColor4>("PointLights[" + pointlights.ToString() + "].Diffuse", ColorConversions.ToRawColor4(light.m_colorDiffuse));
                            m_rd.SetParameterOnCurrentlyBuiltApp("PointLights[" + pointlights.ToString() + "].Attenuation", new SharpDX.Vector3((float)light.m_dAttn0, (float)light.m_dAttn1, (float)light.m_dAttn2));
                            pointlights++;
                        }
                    }
                }
            }
            // The counts tell the shader how many entries of each array to use; entries written in
            // earlier calls past these counts stay in place.
            m_rd.SetParameterOnCurrentlyBuiltApp("NumberOfDirectionalLights", directionalLights);
            m_rd.SetParameterOnCurrentlyBuiltApp("NumberOfPointLights", pointlights);
            m_rd.FlushParams();
            m_iEnabledDirectionalLightCount = directionalLights;
            m_iEnabledPointLightCount = pointlights;
        }

        /// <summary>
        /// Does nothing until m_rd exists and is initialized. The shader flag is the inverse of the
        /// argument: true here means material colors, so vertex-color lighting is off.
        /// </summary>
        internal void SetVertexColorLighting(bool useMaterialColors)
        {
            if (m_rd == null || !m_rd.IsInitialized()) return;

            m_rd.SetParameterOnCurrentlyBuiltApp("VertexColorLighting", !useMaterialColors);
        }

        /// <summary>
        /// Returns the eight corners of a box centred at the origin with oapbh's width, height and
        /// depth. The first four corners lie at -depth/2 and the last four at +depth/2. Each set is
        /// ordered top-left, top-right, bottom-right, bottom-left in X and Y. Example: a width of
        /// 100 puts X at -50 or 50.
        /// </summary>
        internal SharpDX.Vector3[] GetCoreCubeVerts()
        {
            return new SharpDX.Vector3[] {
                new SharpDX.Vector3((float)(-oapbh.m_dimensions.m_dWidth / 2), (float)(oapbh.m_dimensions.m_dHeight / 2), (float)(-oapbh.m_dimensions.m_dDepth / 2)),
                new SharpDX.Vector3((float)(oapbh.m_dimensions.m_dWidth / 2), (float)(oapbh.m_dimensions.m_dHeight / 2), (float)(-oapbh.m_dimensions.m_dDepth / 2)),
                new SharpDX.Vector3((float)(oapbh.m_dimensions.m_dWidth / 2), (float)(-oapbh.m_dimensions.m_dHeight / 2), (float)(-oapbh.m_dimensions.m_dDepth / 2)),
                new SharpDX.Vector3((float)(-oapbh.m_dimensions.m_dWidth / 2), (float)(-oapbh.m_dimensions.m_dHeight / 2), (float)(-oapbh.m_dimensions.m_dDepth / 2)),

                new SharpDX.Vector3((float)(-oapbh.m_dimensions.m_dWidth / 2), (float)(oapbh.m_dimensions.m_dHeight / 2), (float)(oapbh.m_dimensions.m_dDepth / 2)),
                new SharpDX.Vector3((float)(oapbh.m_dimensions.m_dWidth / 2), (float)(oapbh.m_dimensions.m_dHeight / 2), (float)(oapbh.m_dimensions.m_dDepth / 2)),
                new SharpDX.Vector3((float)(oapbh.m_dimensions.m_dWidth / 2), (float)(-oapbh.m_dimensions.m_dHeight / 2), (float)(oapbh.m_dimensions.m_dDepth / 2)),
                new SharpDX.Vector3((float)(-oapbh.m_dimensions.m_dWidth / 2), (float)(-oapbh.m_dimensions.m_dHeight / 2), (float)(oapbh.m_dimensions.m_dDepth / 2))
            };
        }

        /// <summary>
        /// Calls to this method are left out of any build that does not define DRAW_DEBUG_OBJECTS;
        /// its body is empty.
        /// </summary>
        [Conditional("DRAW_DEBUG_OBJECTS")]
        private void DrawDebugAxes()
        {
        }

        /// <summary>
        /// Draws a red debug sphere at the camera target, using oapbh's lights and camera matrices.
        /// The sphere is built only while oapbh.m_debugSphere is null. It then stays cached at the
        /// target position from that first call until the field is cleared.
        /// </summary>
        private void DrawDebugObjects()
        {
            // Draw unit sphere displaying central point of the cameraposition
            if (oapbh.m_debugSphere == null)
                oapbh.m_debugSphere = m_rd.GenerateSphere(2, 2, 2, new SharpDX.Vector3((float)oapbh.m_camera.m_target.m_dX, (float)oapbh.m_camera.m_target.m_dY, (float)oapbh.m_camera.m_target.m_dZ), ElvaRo.RenderingDefinitions.ColorRD.Red);

            List<LightInfo> lights = LightningChart.GetLightingInfo(oapbh);
            m_rd.SetLighting(lights, oapbh.m_camera.m_vector3Position);
            m_rd.SetParameter(ElvaRo.RenderingEngine.RenderingEngineBase.CAMERA_WORLD_MATRIX, oapbh.m_camera.m_mtxView);
            m_rd.SetParameter(ElvaRo.RenderingEngine.RenderingEngineBase.CAMERA_PROJECTION_MATRIX, oapbh.m_camera.m_mtxProjectionMatrix);
            m_rd.DrawBuffer(oapbh.m_debugSphere);
            m_rd.ResetPixelShader();
        }

        /// <summary>
        /// Hands the drawing of the gears to m_view3D; nothing is drawn when there is no view.
        /// </summary>
        private void DrawGears()
        {
            if (m_view3D != null)
            {
                m_view3D.RenderGears();
            }
        }

        #endregion Direct3D rendering
    }
}
