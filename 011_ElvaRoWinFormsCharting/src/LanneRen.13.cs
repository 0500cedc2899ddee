/*
 * Draws one 3D surface series for a frame through the rendering device m_rd, and returns the
 * series title and its drop shadows as text payloads for the caller to draw later. When the series
 * is visible, it first rebuilds cached geometry if options changed or data is missing, then sets
 * the highlight ambient, material and lights. It then draws the filled surface in a branch picked
 * by the fill style, the wireframe in a branch picked by topology, the contour lines and their
 * markers, and finally the title box. Under modern OpenGL each branch writes shader values keyed
 * by tcxcn.pwimw, uploads them, applies the program and draws, then releases the texture slot and
 * program state; the integer written under key 24086 is chosen from the fill style, palette type
 * and contour flags. Whether or not the series is visible, the method ends by turning depth
 * testing and front-face culling on.
 */
using System;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;

namespace ElvaRo.WinForms.Charting
{
#pragma warning disable 1591 // Disable warnings of missing XML documentation.

  /// <summary>Chart control.</summary>
  public sealed partial class LanneRen : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt
  {
    /// <summary>
    /// The series argument and m_rd are used without a prior null check, so both must be set on
    /// entry. shadowsText receives entries only when both the series and its title are visible.
    /// </summary>
    private void SurfaceSeries3D_DrawList(ElvaRo.WinForms.Charting.Series3D.SurfaceSeries3DBase series, out System.Collections.Generic.List<DrawTextPayload> shadowsText)
    {
      // Assigned before anything else, so the out parameter holds an empty list even when the
      // series is hidden and nothing is drawn.
      shadowsText = new System.Collections.Generic.List<DrawTextPayload>();

      // Read once and reused by every branch below, so the choice between the shader-value path
      // and the plain draw path stays fixed for the whole call.
      bool modernOGL = m_rd.UseModernOpenGL();

      if (series.m_bVisible)
      {
        // If point data, Y limits or the palette mapper is missing, the rebuild step just below is
        // forced, so the series is refreshed before any drawing.
        if (series.m_seriesPointData == null || series.m_dataLimitsY == null || series.m_paletteMapper == null)
        {
          series.OptsHaveBeenUpdated = true;
        }

        // Geometry is rebuilt when options changed, or when the solid cube list is absent while a
        // fill style needs it. With fill style None, a missing cube list alone does not trigger a
        // rebuild.
        if (series.OptsHaveBeenUpdated || (series.m_listOfSolidCubes == null && series.m_fillStyle != SurfaceFillStyle.None))
        {
          if (series != null)
          {
            series.UpdateListOfSolidCubes(m_view3D);
          }
          series.UpdateItemsPerBaseSurfacePointCountLogarithm();
          // Clearing the cached title rectangle makes the title block at the end measure the text
          // again with oapfv, so any rebuild also refreshes the title size.
          series.m_title.m_cachedScreenRectangle = RectangleRD.Empty;
        }

        // The light list is taken once. It is passed to SetEnabledLights in the lighting step and
        // again in the thin-wireframe path of the Is3DTopology branch.
        System.Collections.Generic.List<Lighting3D> enabledLightsInOrder = Get_EnabledLights(m_view3D);
        // These material colors feed the shader values below and are applied directly in the
        // bitmap fill branch.
        ElvaRo.RenderingEngine.RenderingEngineBase.ColorsRD mtrl = series.m_material.Colors;

        bool bHighlighted = series.IsHighlighted();
        if (bHighlighted)
        {
          ColorRD newAmbient;
          // Blink mode uses the oapbn color and steps oapcf on every call while the series is
          // highlighted. The other highlight modes take the middle color of the default simple
          // highlight gradient.
          if (series.m_mouseHighlight == Highlight.Blink)
          {
            series.wrapPrepareHighlightBlinking = true;
            oapcf++;
            newAmbient = oapbn;
          }
          else
          {
            series.wrapPrepareHighlightBlinking = true;
            newAmbient = DefaultColors.SimpleHighlightGradient.GetMiddleColor();
          }
          // The ambient color is combined with the chosen highlight color through Multiply with a
          // factor of 50. A series that is not highlighted keeps the material's ambient as it is.
          mtrl.Ambient = mtrl.Ambient.Multiply(newAmbient, 50);
        }
        else
        {
          // The blinking flag is cleared only on this path, when the series is not highlighted.
          series.wrapPrepareHighlightBlinking = false;
        }

        // The view's material colors are applied as the baseline. The bitmap fill branch swaps in
        // the series material and then restores this baseline.
        m_rd.ApplyColorMaterials(m_view3D.MaterialColors);

        if (modernOGL)
        {
          // Diffuse, ambient, specular and power go into shader values, so the highlighted ambient
          // computed above reaches the shader.
          m_rd.SetUniformBufferData(global::tcxcn.pwimw(23980), mtrl.Diffuse.ToRawColor4());
          m_rd.SetUniformBufferData(global::tcxcn.pwimw(23961), mtrl.Ambient.ToRawColor4());
          m_rd.SetUniformBufferData(global::tcxcn.pwimw(23947), mtrl.Specular.ToRawColor4());
          m_rd.SetUniformBufferData(global::tcxcn.pwimw(23941), mtrl.Power);

          // Each offset is minus half of the matching view dimension. For example, a width of 200
          // gives -100, and a height of 80 gives -40.
          m_rd.SetUniformBufferData(global::tcxcn.pwimw(24055), (float)(-m_view3D.m_dimensions.m_dWidth / 2));
          m_rd.SetUniformBufferData(global::tcxcn.pwimw(24040), (float)(-m_view3D.m_dimensions.m_dHeight / 2));
          m_rd.SetUniformBufferData(global::tcxcn.pwimw(24045), (float)(-m_view3D.m_dimensions.m_dDepth / 2));
          // The oapig flag is passed as the integer 1 or 0.
          m_rd.SetUniformBufferData(global::tcxcn.pwimw(24038), this.oapig ? 1 : 0);
          // Key 24029 starts at 0 here. The fill and wireframe branches overwrite it, and the end
          // of the method sets it back to 0.
          m_rd.SetUniformBufferData(global::tcxcn.pwimw(24029), 0);
          // None of the values set above reach the shader until this upload.
          m_rd.UploadAllChangedUniformBufferData();
        }

        // These three contour flags choose the mode numbers in every branch and decide whether the
        // contour lines and markers are drawn.
        bool plotContourMode = series.IsContourLinesVisibleAndSeriesHasInterpolationMode();
        bool fastContourMode = series.IsFastContourModeStarted();
        bool drawingContourMode = series.IsPaletteContourModeStarted();

        // y converts the fast contour zone range from data units into view height. For example,
        // height 100, zone range 5 and Y limits 0 to 50 give 100*5/50 = 10, and the fill branches
        // pass y/2 = 5. m_dataLimitsY must be non-null by this point.
        double y = m_view3D.m_dimensions.m_dHeight * series.m_dFastContourZoneRange / (series.m_dataLimitsY.m_dMaximum - series.m_dataLimitsY.m_dMinimum);

        // Series uniforms are set before the lights, so both are in place before any fill branch
        // uploads.
        this.UpdateSeriesUniformsForRenderState(series);
        // When lighting is suppressed, null is passed instead of the light list, and no lights
        // apply to the surface.
        if (!series.m_bSuppressLighting)
        {
          m_rd.SetEnabledLights(enabledLightsInOrder, m_view3D.m_camera.EyePosition);
        }
        else
        {
          m_rd.SetEnabledLights(null, m_view3D.m_camera.EyePosition);
        }
        // Blending is switched on before any surface pass and set again after the fill block.
        m_rd.SetRenderState(PipelineState.Blending, true);
        bool geometryShaderLines = false;
        switch (series.m_transparencyRenderMode)
        {
          case TransparencyRenderMode.ShaderApproximation:
            // Only this mode sets geometryShaderLines. That flag makes EndSortPerPixelCubeColor
            // run after the fill, after the wireframe and after the contour passes.
            geometryShaderLines = true;
            break;
          case TransparencyRenderMode.OrderingTriangles:
            // Sorting against the eye position runs only while the flag is set, and the flag is
            // then cleared. The cube list is therefore sorted once per request rather than on
            // every frame.
            if (series.wrapSortSortShape1Shader)
            {
              m_rd.SortPerPixelDataForConstantZ(series.m_listOfSolidCubes, m_view3D.m_camera.EyePosition);
              series.wrapSortSortShape1Shader = false;
            }
            break;
          case TransparencyRenderMode.Unordered:
            break;
        }
        // Fill style None enters this block only when contour lines are visible with
        // interpolation. So the None branch below serves just that case.
        if (plotContourMode || series.m_fillStyle != SurfaceFillStyle.None)
        {
          #region Bitmap Fill
          if (series.m_fillStyle == SurfaceFillStyle.Bitmap)
          {
            // A bitmap fill is drawn only when an image exists and modern OpenGL is in use.
            // Otherwise no filled surface is drawn for this series in this frame.
            if (series.m_bitmapFill != null && series.m_bitmapFill.m_image != null && modernOGL)
            {
              #region Bitmap Fill Text OGL Setups
              // Key 24015 selects the program. Every modern OpenGL fill and wireframe branch
              // enables it before setting its own values.
              m_rd.EnableProgram(global::tcxcn.pwimw(24015));
              this.UpdatePaletteRangesAndDefaultsInUniforms(series.m_palette);
              m_rd.SetUniformBufferData(global::tcxcn.pwimw(24123), series.wrapPaletteStart1.ToRawColor4());
              m_rd.SetUniformBufferData(global::tcxcn.pwimw(24104), (float)(y / 2));
              // Mode 16 is chosen without contour lines, 17 with contour lines but no drawing
              // contour mode, and 18 when both are active.
              if (!plotContourMode)
              {
                m_rd.SetUniformBufferData(global::tcxcn.pwimw(24086), 16);
              }
              else if (plotContourMode && !drawingContourMode)
              {
                m_rd.SetUniformBufferData(global::tcxcn.pwimw(24086), 17);
              }
              else
              {
                m_rd.SetUniformBufferData(global::tcxcn.pwimw(24086), 18);
              }
              // Key 24029 is set to 1 only in the bitmap branch.
              m_rd.SetUniformBufferData(global::tcxcn.pwimw(24029), 1);
              // Saturation is stored as a percentage and passed as a fraction. For example, 75
              // becomes 0.75.
              m_rd.SetUniformBufferData(global::tcxcn.pwimw(24066), (float)(series.m_dColorSaturation / 100));

              ElvaRo.WinForms.Charting.Views.View3D.BitmapFill3D bm = series.m_bitmapFill;
              // A negative handle means no texture exists yet. The new handle is stored on the
              // BitmapFill3D object, so later frames reuse it until the device reports it invalid.
              if (bm.m_textureHandle < 0 || m_rd.IsTexturedImageHandleInvalid(bm.m_textureHandle))
              // Discoveringly the image is the property of BitmapFill and may be updated in between frames, thus requiring the handle updating.
              {
                bm.m_textureHandle = m_rd.GetTexturedImageFromImage(bm.ImageForTexture, bm.m_iImageAlpha);
              }
              // The texture is bound under key 24178 and uploaded together with the other values.
              // It is cleared to -1 after drawing.
              m_rd.SetUniformTexture(global::tcxcn.pwimw(24178), bm.m_textureHandle);
              m_rd.UploadAllChangedUniformBufferData();

              // The series material is applied only for the bitmap fill, and the view's material
              // colors are restored after the draw.
              m_rd.ApplyColorMaterials(mtrl);

              // All three texture axes clamp, so coordinates outside 0 to 1 reuse the edge texels
              // instead of wrapping around.
              m_rd.SetSamplerValue(0, SamplerState.AddressU, TextureAddressMode.Clamp);
              m_rd.SetSamplerValue(0, SamplerState.AddressV, TextureAddressMode.Clamp);
              m_rd.SetSamplerValue(0, SamplerState.AddressW, TextureAddressMode.Clamp);
              // Antialiasing selects linear filtering for both shrinking and enlarging. Without
              // it, no filtering is applied.
              if (bm.m_bAntialias)
              {
                m_rd.SetSamplerValue(0, SamplerState.MinFilter, TextureFilter.Linear);
                m_rd.SetSamplerValue(0, SamplerState.MagFilter, TextureFilter.Linear);
              }
              else
              {
                m_rd.SetSamplerValue(0, SamplerState.MinFilter, TextureFilter.None);
                m_rd.SetSamplerValue(0, SamplerState.MagFilter, TextureFilter.None);
              }
              #endregion

              // The program is applied only after its values are uploaded. The per-series
              // transform data is set just before the draw.
              m_rd.ApplyProgram();
              m_rd.ActivateTextureSlot(0);
              this.SetupTriangleShaderTransformDataByType(series);
              // Geometry is drawn only when IsVTOnSurface returns false. Every fill branch uses
              // this same guard.
              if (!m_rd.IsVTOnSurface(series.m_listOfSolidCubes))
              {
                m_rd.DrawBufferedGeometry(series.m_listOfSolidCubes);
              }
              // The teardown order matters. The texture slot is disabled, the program is reset to
              // the current state, and the texture key and slot 0 are cleared to -1, so later
              // passes do not sample the bitmap.
              m_rd.DisableTextureAtSlot();
              m_rd.EnableProgramAtCurrentState();
              m_rd.SetUniformTexture(global::tcxcn.pwimw(24178), -1);
              m_rd.BindTextureToSlot(0, -1);
              m_rd.ApplyColorMaterials(m_view3D.MaterialColors);
            }
          }
          #endregion
          #region Toned
          else if (series.m_fillStyle == SurfaceFillStyle.Toned)
          {
            // Without modern OpenGL the toned surface is drawn as buffered geometry, and no shader
            // values are set.
            if (modernOGL)
            {
              #region Toned OGL Setups
              m_rd.EnableProgram(global::tcxcn.pwimw(24015));
              // Only the toned branch writes key 24175, using the series' toned start color.
              m_rd.SetUniformBufferData(global::tcxcn.pwimw(24175), series.wrapTonedStart.ToRawColor4());
              m_rd.SetUniformBufferData(global::tcxcn.pwimw(24123), series.wrapPaletteStart1.ToRawColor4());
              m_rd.SetUniformBufferData(global::tcxcn.pwimw(24104), (float)(y / 2));
              this.UpdatePaletteRangesAndDefaultsInUniforms(series.m_palette);
              m_rd.SetUniformBufferData(global::tcxcn.pwimw(24066), (float)(series.m_dColorSaturation / 100));
              // Modes 8 and 9 need both contour lines and at least one palette step. With an empty
              // palette, mode 7 is used even when contour lines are on.
              if (plotContourMode && 0 < series.m_palette.SortedSteps.Count)
              {
                if (!drawingContourMode)
                {
                  m_rd.SetUniformBufferData(global::tcxcn.pwimw(24086), 8);
                }
                else
                {
                  m_rd.SetUniformBufferData(global::tcxcn.pwimw(24086), 9);
                }
              }
              else
              {
                m_rd.SetUniformBufferData(global::tcxcn.pwimw(24086), 7);
              }
              m_rd.UploadAllChangedUniformBufferData();
              #endregion

              m_rd.ApplyProgram();
              m_rd.ActivateTextureSlot(0);
              this.SetupTriangleShaderTransformDataByType(series);
              if (!m_rd.IsVTOnSurface(series.m_listOfSolidCubes))
              {
                m_rd.DrawBufferedGeometry(series.m_listOfSolidCubes);
              }
              m_rd.DisableTextureAtSlot();
              m_rd.EnableProgramAtCurrentState();
            }
            else if (!m_rd.IsVTOnSurface(series.m_listOfSolidCubes))
            {
              m_rd.DrawBufferedGeometry(series.m_listOfSolidCubes);
            }
          }
          #endregion
          #region Palette from SurfacePoints
          else if (series.m_fillStyle == SurfaceFillStyle.FromSurfacePoints)
          {
            if (modernOGL)
            {
              #region FromSurfacePoints OGL Setups
              m_rd.EnableProgram(global::tcxcn.pwimw(24015));
              this.UpdatePaletteRangesAndDefaultsInUniforms(series.m_palette);
              m_rd.SetUniformBufferData(global::tcxcn.pwimw(24123), series.wrapPaletteStart1.ToRawColor4());
              m_rd.SetUniformBufferData(global::tcxcn.pwimw(24104), (float)(y / 2));
              // The surface-points fill uses mode 4 without contour lines, 5 with contour lines
              // only, and 6 when drawing contour mode is also active.
              if (plotContourMode)
              {
                if (!drawingContourMode)
                {
                  m_rd.SetUniformBufferData(global::tcxcn.pwimw(24086), 5);
                }
                else
                {
                  m_rd.SetUniformBufferData(global::tcxcn.pwimw(24086), 6);
                }
              }
              else
              {
                m_rd.SetUniformBufferData(global::tcxcn.pwimw(24086), 4);
              }
              m_rd.SetUniformBufferData(global::tcxcn.pwimw(24066), (float)(series.m_dColorSaturation / 100));
              m_rd.UploadAllChangedUniformBufferData();
              #endregion

              m_rd.ApplyProgram();
              m_rd.ActivateTextureSlot(0);
              this.SetupTriangleShaderTransformDataByType(series);
              if (!m_rd.IsVTOnSurface(series.m_listOfSolidCubes))
              {
                m_rd.DrawBufferedGeometry(series.m_listOfSolidCubes);
              }
              m_rd.DisableTextureAtSlot();
              m_rd.EnableProgramAtCurrentState();
            }
            else if (!m_rd.IsVTOnSurface(series.m_listOfSolidCubes))
            {
              m_rd.DrawBufferedGeometry(series.m_listOfSolidCubes);
            }
          }
          #endregion
          #region Palette by Y
          else if (series.m_fillStyle == SurfaceFillStyle.PalettedByY)
          {
            if (modernOGL)
            {
              #region PalettedByY OGL Setups
              m_rd.EnableProgram(global::tcxcn.pwimw(24015));
              this.UpdatePaletteRangesAndDefaultsInUniforms(series.m_palette);
              m_rd.SetUniformBufferData(global::tcxcn.pwimw(24123), series.wrapPaletteStart1.ToRawColor4());
              m_rd.SetUniformBufferData(global::tcxcn.pwimw(24104), (float)(y / 2));
              // An empty palette selects mode 1 whatever the contour flags. Otherwise linear
              // palettes pick 10 to 12, and other scale types pick 13 to 15 by the same contour
              // rules. For example, a non-linear palette with contour lines but no drawing contour
              // mode gives 14.
              if (series.m_palette.SortedSteps.Count <= 0)
              {
                m_rd.SetUniformBufferData(global::tcxcn.pwimw(24086), 1);
              }
              else if (series.m_palette.m_type == AxisScaleType.Linear)
              {
                if (!plotContourMode)
                {
                  m_rd.SetUniformBufferData(global::tcxcn.pwimw(24086), 10);
                }
                else if (plotContourMode && !drawingContourMode)
                {
                  m_rd.SetUniformBufferData(global::tcxcn.pwimw(24086), 11);
                }
                else
                {
                  m_rd.SetUniformBufferData(global::tcxcn.pwimw(24086), 12);
                }
              }
              else
              {
                if (!plotContourMode)
                {
                  m_rd.SetUniformBufferData(global::tcxcn.pwimw(24086), 13);
                }
                else if (plotContourMode && !drawingContourMode)
                {
                  m_rd.SetUniformBufferData(global::tcxcn.pwimw(24086), 14);
                }
                else
                {
                  m_rd.SetUniformBufferData(global::tcxcn.pwimw(24086), 15);
                }
              }
              m_rd.SetUniformBufferData(global::tcxcn.pwimw(24066), (float)(series.m_dColorSaturation / 100));
              m_rd.UploadAllChangedUniformBufferData();
              #endregion

              m_rd.ApplyProgram();
              m_rd.ActivateTextureSlot(0);
              this.SetupTriangleShaderTransformDataByType(series);
              if (!m_rd.IsVTOnSurface(series.m_listOfSolidCubes))
              {
                m_rd.DrawBufferedGeometry(series.m_listOfSolidCubes);
              }
              m_rd.DisableTextureAtSlot();
              m_rd.EnableProgramAtCurrentState();
            }
            else if (!m_rd.IsVTOnSurface(series.m_listOfSolidCubes))
            {
              m_rd.DrawBufferedGeometry(series.m_listOfSolidCubes);
            }
          }
          #endregion
          #region Palette By Value
          else if (series.m_fillStyle == SurfaceFillStyle.PalettedByValue)
          {
            if (modernOGL)
            {
              #region PalettedByValue OGL Setups
              m_rd.EnableProgram(global::tcxcn.pwimw(24015));
              this.UpdatePaletteRangesAndDefaultsInUniforms(series.m_palette);
              m_rd.SetUniformBufferData(global::tcxcn.pwimw(24123), series.wrapPaletteStart1.ToRawColor4());
              m_rd.SetUniformBufferData(global::tcxcn.pwimw(24104), (float)(y / 2));
              // Paletting by value chooses modes exactly as paletting by Y does. The only
              // difference is that key 24029 is set to 3.
              m_rd.SetUniformBufferData(global::tcxcn.pwimw(24029), 3);
              if (series.m_palette.SortedSteps.Count <= 0)
              {
                m_rd.SetUniformBufferData(global::tcxcn.pwimw(24086), 1);
              }
              else if (series.m_palette.m_type == AxisScaleType.Linear)
              {
                if (!plotContourMode)
                {
                  m_rd.SetUniformBufferData(global::tcxcn.pwimw(24086), 10);
                }
                else if (plotContourMode && !drawingContourMode)
                {
                  m_rd.SetUniformBufferData(global::tcxcn.pwimw(24086), 11);
                }
                else
                {
                  m_rd.SetUniformBufferData(global::tcxcn.pwimw(24086), 12);
                }
              }
              else
              {
                if (!plotContourMode)
                {
                  m_rd.SetUniformBufferData(global::tcxcn.pwimw(24086), 13);
                }
                else if (plotContourMode && !drawingContourMode)
                {
                  m_rd.SetUniformBufferData(global::tcxcn.pwimw(24086), 14);
                }
                else
                {
                  m_rd.SetUniformBufferData(global::tcxcn.pwimw(24086), 15);
                }
              }
              m_rd.SetUniformBufferData(global::tcxcn.pwimw(24066), (float)(series.m_dColorSaturation / 100));
              m_rd.UploadAllChangedUniformBufferData();
              #endregion

              m_rd.ApplyProgram();
              m_rd.ActivateTextureSlot(0);
              this.SetupTriangleShaderTransformDataByType(series);
              if (!m_rd.IsVTOnSurface(series.m_listOfSolidCubes))
              {
                m_rd.DrawBufferedGeometry(series.m_listOfSolidCubes);
              }
              m_rd.DisableTextureAtSlot();
              m_rd.EnableProgramAtCurrentState();
            }
            else if (!m_rd.IsVTOnSurface(series.m_listOfSolidCubes))
            {
              m_rd.DrawBufferedGeometry(series.m_listOfSolidCubes);
            }
          }
          #endregion
          #region Default
          else if (series.m_fillStyle == SurfaceFillStyle.None)
          {
            if (modernOGL)
            {
              #region Default OGL Setups
              m_rd.EnableProgram(global::tcxcn.pwimw(24015));
              this.UpdatePaletteRangesAndDefaultsInUniforms(series.m_palette);
              m_rd.SetUniformBufferData(global::tcxcn.pwimw(24123), series.wrapPaletteStart1.ToRawColor4());
              m_rd.SetUniformBufferData(global::tcxcn.pwimw(24104), (float)(y / 2));
              // Modes 1 to 3 follow the contour flags in the same pattern as the bitmap branch's
              // 16 to 18.
              if (!plotContourMode)
              {
                m_rd.SetUniformBufferData(global::tcxcn.pwimw(24086), 1);
              }
              else if (plotContourMode && !drawingContourMode)
              {
                m_rd.SetUniformBufferData(global::tcxcn.pwimw(24086), 2);
              }
              else
              {
                m_rd.SetUniformBufferData(global::tcxcn.pwimw(24086), 3);
              }
              m_rd.SetUniformBufferData(global::tcxcn.pwimw(24066), (float)(series.m_dColorSaturation / 100));
              m_rd.UploadAllChangedUniformBufferData();
              #endregion

              m_rd.ApplyProgram();
              m_rd.ActivateTextureSlot(0);
              this.SetupTriangleShaderTransformDataByType(series);
              if (!m_rd.IsVTOnSurface(series.m_listOfSolidCubes))
              {
                m_rd.DrawBufferedGeometry(series.m_listOfSolidCubes);
              }
              m_rd.DisableTextureAtSlot();
              m_rd.EnableProgramAtCurrentState();
            }
            else if (!m_rd.IsVTOnSurface(series.m_listOfSolidCubes))
            {
              m_rd.DrawBufferedGeometry(series.m_listOfSolidCubes);
            }
          }
          #endregion
        }
        // This is the first of up to three EndSortPerPixelCubeColor calls, and it closes the fill
        // pass.
        if (geometryShaderLines)
        {
          m_rd.EndSortPerPixelCubeColor();
        }
        m_rd.SetRenderState(PipelineState.Blending, true);

        // Topology checks run in order and the first match wins. A series matching none of the
        // four draws no wireframe in this section.
        if (Is3DNTopology(series))
        {
          // Only lines wider than 1 with a visible wireframe take the shader path. Without modern
          // OpenGL, such wide lines are not drawn in this branch.
          if (series.m_lineStyleWireframe.m_dWidth > 1 && series.IsWireFrameVisible())
          {
            if (modernOGL)
            {
              m_rd.EnableProgram(global::tcxcn.pwimw(24015));
              // Mode 19 with key 24029 set to 2, together with the line width and color,
              // configures the wide-line wireframe.
              m_rd.SetUniformBufferData(global::tcxcn.pwimw(24086), 19);
              m_rd.SetUniformBufferData(global::tcxcn.pwimw(24029), 2);
              m_rd.SetUniformBufferData(global::tcxcn.pwimw(24158), (float)series.m_lineStyleWireframe.m_dWidth);
              m_rd.SetUniformBufferData(global::tcxcn.pwimw(24139), series.m_lineStyleWireframe.m_color.ToRawColor4());
              // View and projection are set before the upload, so the camera used matches the
              // current frame.
              m_rd.SetTransform(TransformType.View, m_view3D.m_camera.ViewMatrix);
              m_rd.SetTransform(TransformType.Projection, m_view3D.m_camera.ProjectionMatrix);
              m_rd.UploadAllChangedUniformBufferData();
              // With a custom z bias the depth test is turned off, so the lines are not hidden by
              // the surface. It is turned back on right after the draw.
              if (series.m_useCustomZBiasForContourLines)
              {
                m_rd.SetRenderState(PipelineState.DepthTest, DepthBufferMode.Disabled);
              }
              // UpdateShader receives true only when the line optimization is NormalWithShading.
              this.UpdateShader(series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
              m_rd.ApplyProgram();
              m_rd.ActivateTextureSlot(0);
              this.SetupTriangleShaderTransformDataByType(series);
              // A non-null index buffer selects indexed drawing through indexBufferLineHandle.
              // Otherwise the line vertices are drawn as a plain buffer.
              if (series.indexBufferLine != null)
              {
                m_rd.DrawIndexedGeometry(series.verticesPointFloatLine, series.indexBufferLineHandle);
              }
              else
              {
                m_rd.DrawBufferedGeometry(series.verticesPointFloatLine);
              }
              m_rd.DisableTextureAtSlot();
              m_rd.EnableProgramAtCurrentState();
              if (series.m_useCustomZBiasForContourLines)
              {
                m_rd.SetRenderState(PipelineState.DepthTest, DepthBufferMode.Enabled);//Restore original value
              }
            }
          }
          else
          {
            // The thin-line path enables no program. It sets the camera transforms and shader
            // choice, then draws the same line vertices.
            m_rd.SetTransform(TransformType.View, m_view3D.m_camera.ViewMatrix);
            m_rd.SetTransform(TransformType.Projection, m_view3D.m_camera.ProjectionMatrix);

            if (series.m_useCustomZBiasForContourLines)
            {
              m_rd.SetRenderState(PipelineState.DepthTest, DepthBufferMode.Disabled);
            }
            this.UpdateShader(series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);

            this.SetupTriangleShaderTransformDataByType(series);
            if (series.indexBufferLine != null)
            {
              m_rd.DrawIndexedGeometry(series.verticesPointFloatLine, series.indexBufferLineHandle);
            }
            else
            {
              m_rd.DrawBufferedGeometry(series.verticesPointFloatLine);
            }

            if (series.m_useCustomZBiasForContourLines)
            {
              m_rd.SetRenderState(PipelineState.DepthTest, DepthBufferMode.Enabled);//Restore original value
            }
          }
        }
        else if (Is3DTopology(series))
        {
          if (series.m_lineStyleWireframe.m_dWidth > 1 && series.IsWireFrameVisible())
          {
            if (modernOGL)
            {
              m_rd.EnableProgram(global::tcxcn.pwimw(24015));
              // Mode 20 with key 24029 set to 2 and the line width configures this wide-line case.
              // This path writes no value under key 24139.
              m_rd.SetUniformBufferData(global::tcxcn.pwimw(24086), 20);
              m_rd.SetUniformBufferData(global::tcxcn.pwimw(24029), 2);
              m_rd.SetUniformBufferData(global::tcxcn.pwimw(24158), (float)series.m_lineStyleWireframe.m_dWidth);
              m_rd.SetTransform(TransformType.View, m_view3D.m_camera.ViewMatrix);
              m_rd.SetTransform(TransformType.Projection, m_view3D.m_camera.ProjectionMatrix);
              m_rd.UploadAllChangedUniformBufferData();
              if (series.m_useCustomZBiasForContourLines)
              {
                m_rd.SetRenderState(PipelineState.DepthTest, DepthBufferMode.Disabled);
              }
              this.UpdateShader(series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
              m_rd.ApplyProgram();
              m_rd.ActivateTextureSlot(0);
              this.SetupTriangleShaderTransformDataByType(series);
              if (series.indexBufferLine != null)
              {
                m_rd.DrawIndexedGeometry(series.verticesPointFloatLine, series.indexBufferLineHandle);
              }
              else
              {
                m_rd.DrawBufferedGeometry(series.verticesPointFloatLine);
              }
              m_rd.DisableTextureAtSlot();
              m_rd.EnableProgramAtCurrentState();
              if (series.m_useCustomZBiasForContourLines)
              {
                m_rd.SetRenderState(PipelineState.DepthTest, DepthBufferMode.Enabled);//Restore original value
              }
            }
          }
          else
          {
            // Lights are applied again only when lighting is not suppressed. Otherwise the null
            // light set from earlier stays in effect.
            if (!series.m_bSuppressLighting)
            {
              m_rd.SetEnabledLights(enabledLightsInOrder, m_view3D.m_camera.EyePosition);
            }
            m_rd.SetTransform(TransformType.View, m_view3D.m_camera.ViewMatrix);
            m_rd.SetTransform(TransformType.Projection, m_view3D.m_camera.ProjectionMatrix);

            if (series.m_useCustomZBiasForContourLines)
            {
              m_rd.SetRenderState(PipelineState.DepthTest, DepthBufferMode.Disabled);
            }
            this.UpdateShader(series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);

            this.SetupTriangleShaderTransformDataByType(series);
            if (series.indexBufferLine != null)
            {
              m_rd.DrawIndexedGeometry(series.verticesPointFloatLine, series.indexBufferLineHandle);
            }
            else
            {
              m_rd.DrawBufferedGeometry(series.verticesPointFloatLine);
            }

            if (series.m_useCustomZBiasForContourLines)
            {
              m_rd.SetRenderState(PipelineState.DepthTest, DepthBufferMode.Enabled);//Restore original value
            }
          }
        }
        else if (Is3DStriangleWithIndexing(series))
        {
          // With modern OpenGL this branch always takes the shader path. Line width and visibility
          // only change which values are written.
          if (modernOGL)
          {
            m_rd.EnableProgram(global::tcxcn.pwimw(24015));
            if (series.m_lineStyleWireframe.m_dWidth > 1 && series.IsWireFrameVisible())
            {
              if (series.m_palette.m_type == AxisScaleType.Linear)
              {
                // A wide visible wireframe uses mode 21 for a linear palette and 22 otherwise. It
                // also sets key 24029 to 2 and passes the line width and color.
                m_rd.SetUniformBufferData(global::tcxcn.pwimw(24086), 21);
              }
              else
              {
                m_rd.SetUniformBufferData(global::tcxcn.pwimw(24086), 22);
              }
              m_rd.SetUniformBufferData(global::tcxcn.pwimw(24029), 2);
              m_rd.SetUniformBufferData(global::tcxcn.pwimw(24158), (float)series.m_lineStyleWireframe.m_dWidth);
              m_rd.SetUniformBufferData(global::tcxcn.pwimw(24139), series.m_lineStyleWireframe.m_color.ToRawColor4());
            }
            else
            {
              // Otherwise saturation is passed, key 24029 is set to 0, and the mode is 10 for a
              // linear palette or 13 otherwise.
              m_rd.SetUniformBufferData(global::tcxcn.pwimw(24066), (float)(series.m_dColorSaturation / 100));
              m_rd.SetUniformBufferData(global::tcxcn.pwimw(24029), 0);
              if (series.m_palette.m_type == AxisScaleType.Linear)
              {
                m_rd.SetUniformBufferData(global::tcxcn.pwimw(24086), 10);
              }
              else
              {
                m_rd.SetUniformBufferData(global::tcxcn.pwimw(24086), 13);
              }
            }
            // Indexing values are written before the transforms and the single upload, so all of
            // them reach the shader together.
            this.UpdateIndexingDataUniformsStrianglePerAxisPoints(series);
            m_rd.SetTransform(TransformType.View, m_view3D.m_camera.ViewMatrix);
            m_rd.SetTransform(TransformType.Projection, m_view3D.m_camera.ProjectionMatrix);

            if (series.m_useCustomZBiasForContourLines)
            {
              m_rd.SetRenderState(PipelineState.DepthTest, DepthBufferMode.Disabled);
            }
            this.UpdateShader(series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
            m_rd.UploadAllChangedUniformBufferData();

            m_rd.ApplyProgram();
            m_rd.ActivateTextureSlot(0);
            this.SetupTriangleShaderTransformDataByType(series);
            if (series.indexBufferLine != null)
            {
              m_rd.DrawIndexedGeometry(series.verticesPointFloatLine, series.indexBufferLineHandle);
            }
            else
            {
              m_rd.DrawBufferedGeometry(series.verticesPointFloatLine);
            }
            m_rd.DisableTextureAtSlot();
            m_rd.EnableProgramAtCurrentState();
            if (series.m_useCustomZBiasForContourLines)
            {
              m_rd.SetRenderState(PipelineState.DepthTest, DepthBufferMode.Enabled);//Restore original value
            }
          }
          else
          {
            // Without modern OpenGL only the transform data is set before drawing. UpdateShader is
            // not called in this path.
            this.SetupTriangleShaderTransformDataByType(series);
            if (series.indexBufferLine != null)
            {
              m_rd.DrawIndexedGeometry(series.verticesPointFloatLine, series.indexBufferLineHandle);
            }
            else
            {
              m_rd.DrawBufferedGeometry(series.verticesPointFloatLine);
            }
          }
        }
        else if (Is3DStriangleWithNormals(series))
        {
          if (modernOGL)
          {
            m_rd.EnableProgram(global::tcxcn.pwimw(24015));
            if (series.m_lineStyleWireframe.m_dWidth > 1 && series.IsWireFrameVisible())
            {
              if (series.m_palette.m_type == AxisScaleType.Linear)
              {
                m_rd.SetUniformBufferData(global::tcxcn.pwimw(24086), 21);
              }
              else
              {
                m_rd.SetUniformBufferData(global::tcxcn.pwimw(24086), 22);
              }
              // With normals, a wide visible wireframe sets key 24029 to 4. The mode is still 21
              // or 22, chosen by palette type.
              m_rd.SetUniformBufferData(global::tcxcn.pwimw(24029), 4);
              m_rd.SetUniformBufferData(global::tcxcn.pwimw(24158), (float)series.m_lineStyleWireframe.m_dWidth);
              m_rd.SetUniformBufferData(global::tcxcn.pwimw(24139), series.m_lineStyleWireframe.m_color.ToRawColor4());
            }
            else
            {
              m_rd.SetUniformBufferData(global::tcxcn.pwimw(24066), (float)(series.m_dColorSaturation / 100));
              // Otherwise key 24029 is 5 for the Normal line optimization and 3 for any other
              // optimization.
              if (series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.Normal)
              {
                m_rd.SetUniformBufferData(global::tcxcn.pwimw(24029), 5);
              }
              else
              {
                m_rd.SetUniformBufferData(global::tcxcn.pwimw(24029), 3);
              }
              if (series.m_palette.m_type == AxisScaleType.Linear)
              {
                m_rd.SetUniformBufferData(global::tcxcn.pwimw(24086), 10);
              }
              else
              {
                m_rd.SetUniformBufferData(global::tcxcn.pwimw(24086), 13);
              }
            }

            this.UpdateIndexingDataUniformsStrianglePerAxisPoints(series);
            m_rd.SetTransform(TransformType.View, m_view3D.m_camera.ViewMatrix);
            m_rd.SetTransform(TransformType.Projection, m_view3D.m_camera.ProjectionMatrix);

            if (series.m_useCustomZBiasForContourLines)
            {
              m_rd.SetRenderState(PipelineState.DepthTest, DepthBufferMode.Disabled);
            }
            this.UpdateShader(series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
            m_rd.UploadAllChangedUniformBufferData();

            m_rd.ApplyProgram();
            m_rd.ActivateTextureSlot(0);
            this.SetupTriangleShaderTransformDataByType(series);
            if (series.indexBufferLine != null)
            {
              m_rd.DrawIndexedGeometry(series.verticesPointFloatLine, series.indexBufferLineHandle);
            }
            else
            {
              m_rd.DrawBufferedGeometry(series.verticesPointFloatLine);
            }
            m_rd.DisableTextureAtSlot();
            m_rd.EnableProgramAtCurrentState();
            if (series.m_useCustomZBiasForContourLines)
            {
              m_rd.SetRenderState(PipelineState.DepthTest, DepthBufferMode.Enabled);//Restore original value
            }
          }
          else
          {
            // Unlike the indexing branch, the non-modern path here calls UpdateShader before
            // drawing.
            this.UpdateShader(series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
            this.SetupTriangleShaderTransformDataByType(series);
            if (series.indexBufferLine != null)
            {
              m_rd.DrawIndexedGeometry(series.verticesPointFloatLine, series.indexBufferLineHandle);
            }
            else
            {
              m_rd.DrawBufferedGeometry(series.verticesPointFloatLine);
            }
          }
        }
        // UpdateShader(true) runs after every wireframe branch, including when no branch matched.
        this.UpdateShader(true);
        // This second call closes the wireframe pass.
        if (geometryShaderLines)
        {
          m_rd.EndSortPerPixelCubeColor();
        }

        // Contour lines and markers are drawn only when a contour line array exists and at least
        // one of the three contour modes is on. UpdateShader(false) is used for these lines.
        if (series.contourLineStyleArray != null && (plotContourMode || drawingContourMode || fastContourMode))
        {
          m_rd.SetTransform(TransformType.View, m_view3D.m_camera.ViewMatrix);
          m_rd.SetTransform(TransformType.Projection, m_view3D.m_camera.ProjectionMatrix);
          this.UpdateShader(false);
          this.SetupTriangleShaderTransformDataByType(series);
          // Each contour line is drawn as its own buffered geometry, in array order.
          for (int i = 0; i < series.contourLineStyleArray.Length; i++)
          {
            ILineRD ls = series.contourLineStyleArray[i];
            m_rd.DrawBufferedGeometry(ls);
          }
          object convert = series.contourMarkerObject;
          // Unless drawing and fast contour modes are both on, every marker gets the palette start
          // color once here. When both are on, each line's markers are colored per palette step
          // below.
          if (!(drawingContourMode & fastContourMode))
          {
            m_rd.SetObjectColor(convert, series.wrapPaletteStart1);
          }

          for (int i = 0; i < series.contourLineStyleArray.Length; i++)
          {
            // posMatrix holds one matrix array per contour line. The marker object is drawn once
            // for every matrix, placed by that world transform.
            if (series.posMatrix != null)
            {
              SharpDX.Matrix[] mats = series.posMatrix[i];
              if (mats != null && mats.Length > 0)
              {
                if (drawingContourMode & fastContourMode)
                {
                  // The palette step is indexed by the contour line index, so m_listSteps needs an
                  // entry for every contour line that has markers.
                  PaletteStep palStep = series.m_palette.m_listSteps[i];
                  m_rd.SetObjectColor(convert, palStep.m_color);
                }
                for (int k = 0; k < mats.Length; k++)
                {
                  m_rd.SetTransform(TransformType.World, mats[k]);
                  m_rd.DrawObject3D(convert);
                }
                // The world transform is reset to identity so that later draws are not offset by
                // the last marker's matrix.
                m_rd.SetTransform(TransformType.World, SharpDX.Matrix.Identity);//Restore
              }
            }
          }
        }

        // This third call closes the contour pass.
        if (geometryShaderLines)
        {
          m_rd.EndSortPerPixelCubeColor();
        }

        // Line color materials are applied only for the two topology kinds that took the thin-line
        // path, meaning width at most 1 or a hidden wireframe.
        if ((Is3DNTopology(series) || Is3DTopology(series)) && (series.m_lineStyleWireframe.m_dWidth <= 1 || !series.IsWireFrameVisible()))
        {
          m_rd.ApplyLineColorMaterials();
        }

        if (series.m_title.m_bVisible)
        {
          // The title's world offset is projected to screen coordinates, and the fractions are
          // dropped when it is turned into integers.
          SharpDX.Vector2 vD = m_view3D.HandleConvertScreenCoordinate(new SharpDX.Vector3((float)series.m_title.m_worldOffset.X, (float)series.m_title.m_worldOffset.Y, (float)series.m_title.m_worldOffset.Z), false);

          PointInt pos = new PointInt((int)vD.X, (int)vD.Y);

          // The text is measured only when the cache is empty. The rebuild step clears the cache,
          // so a rebuild forces a fresh measurement.
          if (series.m_title.m_cachedScreenRectangle.IsEmpty)
          {
            series.m_title.m_cachedScreenRectangle = oapfv(series.m_title.m_strTitleText, series.m_title.m_titleFont);
          }

          // The cached rectangle is passed by reference, so the payload shares the rectangle
          // stored on the title.
          DrawTextPayload title = new DrawTextPayload(
              series.m_title,
              series.m_title,
              series.m_title.m_strTitleText,
              new PointFloat(pos.X, pos.Y),
              series.m_title.m_titleFont,
              series.m_title.m_titleColor,
              TextAlignment.MiddleCenter,
              TextAlignment.MiddleCenter,
              series.m_title.m_dAngle,
              ref series.m_title.m_cachedScreenRectangle);

          // Shadows are added before the title itself, so they come before it in the returned
          // list.
          shadowsText.AddRange(series.m_title.m_shadow.UpdateSeriesTitleDropShadows(title));
          shadowsText.Add(title);

          // The box is centered on the projected point. For example, a position of (300, 200) with
          // an 80 by 20 text gives a box starting at 260, 190.
          RectangleRD rectText = new RectangleRD(pos.X - series.m_title.m_cachedScreenRectangle.Width / 2f, pos.Y - series.m_title.m_cachedScreenRectangle.Height / 2f, series.m_title.m_cachedScreenRectangle.Width, series.m_title.m_cachedScreenRectangle.Height);
          // The box uses the same angle as the text together with the point (0.5, 0.5), and is
          // drawn with the title's fill and border style.
          this.FillRectangle3D(
            rectText,
            new PointFloat(0.5f, 0.5f),
            series.m_title.m_fill,
            false,
            RectangleRD.Empty,
            series.m_title.m_dAngle,
            series.m_title.m_border.m_style,
            (float)series.m_title.m_border.m_dWidth,
            series.m_title.m_border.m_color,
            series.m_title.m_border.m_shadingStyle,
            false);
        }
      }

      // Key 24029 is returned to 0 after every call under modern OpenGL, including for hidden
      // series.
      if (m_rd != null && modernOGL)
      {
        m_rd.SetUniformBufferData(global::tcxcn.pwimw(24029), 0);
        m_rd.UploadAllChangedUniformBufferData();
      }
      // Depth testing and front-face culling are switched on for the drawing that follows,
      // whatever path this call took.
      m_rd.SetRenderState(PipelineState.DepthTest, true);
      m_rd.SetRenderState(PipelineState.CullFrontFacing, true);
    }
  }
}
