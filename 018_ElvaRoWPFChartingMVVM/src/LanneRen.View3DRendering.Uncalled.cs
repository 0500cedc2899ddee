// (also moved here verbatim, uncalled, on names declared nowhere: amxrl)
// Out of the build: first-commit method bodies of LanneRen.View3DRendering.cs replaced by 016's (method-level join), kept verbatim.
// Each is a rewrite on members declared nowhere; the built method of the same name takes 016's body.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using ElvaRo.WPF.ChartingMVVM.Views.View2D;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Mathematics.Interop;

namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LightningChart
	{
		// amxrm (first commit)
    private void amxrm()
    {
      int drawings = 0;

      // Both lists are sized to the full rectangle count so that adding never reallocates.
      var vectorRectangle = new System.Collections.Generic.List<Rectangle3D>(this.m_view3D.m_listRectangles != null
        ? this.m_view3D.m_listRectangles.Count
        : 0);
      var vectorRectangleTransparentWhite = new System.Collections.Generic.List<Rectangle3D>(this.m_view3D.m_listRectangles !=
                                                                                 null
        ? this.m_view3D.m_listRectangles.Count
        : 0);
      if (this.m_view3D.m_listRectangles != null)
      {
        var listOfRectangle = this.m_view3D.m_listRectangles;
        foreach (var rect in listOfRectangle ?? Enumerable.Empty<Rectangle3D>())
        {
          if (rect.m_bVisible)
          {
            // A diffuse alpha or image alpha below 255 sends a rectangle to vectorRectangle. Fully
            // opaque ones go to vectorRectangleTransparentWhite.
            if (rect.m_rectangleFill.m_material.DiffuseColor.A < 255 ||
                rect.m_rectangleFill.m_iImageAlpha < 255)
            {
              vectorRectangle.Add(rect);
            }
            else
            {
              vectorRectangleTransparentWhite.Add(rect);
            }

            if (rect.m_bIsDrawDataDirty)
            {
              rect?.SetSubNodeOwners(this.m_view3D);

              rect.GenerateDrawData();
            }

            drawings++;
          }
        }
      }

      // Returning here, before any state change, leaves the render state untouched when no
      // rectangle is visible.
      if (drawings == 0)
      {
        return;
      }

      var rd = this.m_rd;
      var listDynamic = amxrn(this.m_view3D);
      rd.SetLighting(listDynamic, this.m_view3D.m_camera.m_vLocation);

      rd.SetTransform(global::tashx.amvej, this.m_view3D.m_camera.m_viewMtx);
      rd.SetTransform(global::tashx.amvek, this.m_view3D.m_camera.m_projectionMtx);

      rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, true);
      rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.CullMode, global::tashu.None);

      rd.SetSamplerState(0, SamplerState.AddressU, global::tashw.amvee);
      rd.SetSamplerState(0, SamplerState.AddressV, global::tashw.amvee);
      rd.SetSamplerState(0, SamplerState.AddressW, global::tashw.amvee);
      rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.Linear);
      rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.Linear);

      rd.EnableAntiAlias(true);

      Comparison<Rectangle3D>
        sortComparison = new Comparison<Rectangle3D>(amxrq);

      // Only the vectorRectangle set is sorted with amxrq. It is then appended after the other
      // set, so that set is always drawn first.
      vectorRectangle.Sort(sortComparison);

      vectorRectangleTransparentWhite.AddRange(vectorRectangle);

      foreach (var rect in vectorRectangleTransparentWhite)
      {
        rect.UpdateOrientation(this.m_view3D);

        rd.SetTransform(global::tashx.amvet, rect.amtbu);

        var rectFill = rect.m_rectangleFill;

        int visibility = 255;

        if (rectFill.m_bUseImage)
        {
          rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.AlphaBlendEnable, true);

          rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.SourceBlendAlpha, global::tashy.amusq);
          rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.DestinationBlendAlpha, global::tashy.amusr);

          rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.BlendOperationAlpha, global::tasia.amvfe);

          rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.Linear);
          rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.Linear);

          if (rectFill.m_image != null)
          {
            // The texture is made again when there is none yet (negative id) or when amuoj reports
            // it for the current id.
            if (rectFill.m_texture < 0 || rd.IsTextureDisposed(rectFill.m_texture))
            {
              rectFill.m_texture =
                rd.CreateTexture(rectFill.m_bitmapData, rectFill.m_iImageAlpha);
            }
          }

          rd.SetTexture(0, rectFill.m_texture);

          visibility = rectFill.m_iImageAlpha;
        }
        else
        {
          rd.SetTexture(0, -1);
        }

        if (rect.IsHighlighted())
        {
          var chyData = rectFill.m_material.m_material;

          var color = chyData.m_emissiveColor;
          if (rect.m_mouseHighlight == Highlight.Blink)
          {
            // m_iActiveEffectCount counts every blinking rectangle drawn.
            this.m_iActiveEffectCount++;
            color = this.m_colorBlinkGradient;
          }
          else if (rect.m_mouseHighlight == Highlight.Simple)
          {
            color = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient);
          }

          var hiData = new RenderingEngineBase.Material();
          hiData.m_ambientColor = chyData.m_ambientColor;
          hiData.m_diffuseColor = chyData.m_diffuseColor;
          hiData.m_emissiveColor = chyData.m_emissiveColor.CalculateGradient(color, 50);
          hiData.m_fSpecularPower = chyData.m_fSpecularPower;
          hiData.m_specularColor = chyData.m_specularColor;

          // The image alpha replaces the alpha of amvok, so an image rectangle's material follows
          // the image transparency.
          if (visibility < 255)
          {
            hiData.m_diffuseColor = RenderingDefinitions.ColorRD.FromArgb(visibility,
              hiData.m_diffuseColor);
          }

          this.m_rd.SetMaterial(hiData);
        }
        else
        {
          // The shared material is changed only for this draw and restored at 754, so the image
          // alpha does not build up over frames.
          var curValue = rectFill.m_material.m_material.m_diffuseColor;

          if (visibility < 255)
          {
            rectFill.m_material.m_material.m_diffuseColor = RenderingDefinitions.ColorRD.FromArgb(visibility,
              rectFill.m_material.m_material.m_diffuseColor);
          }

          this.m_rd.SetMaterial(rectFill.m_material.m_material);

          rectFill.m_material.m_material.m_diffuseColor = curValue;
        }

        this.m_rd.DrawWith3DDrawData(rect.m_dd);

        if (rectFill.m_bUseImage)
        {
          // Filtering is turned off again after each image rectangle. The next image rectangle
          // sets Linear again at 691.
          rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.None);
          rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.None);
        }
      }

      // The texture is unbound, the world transform reset and the default material set, so later
      // drawing starts from neutral state.
      rd.SetTexture(0, -1);

      rd.SetTransform(global::tashx.amvet, this.m_mtxIdentity);
      rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, false);

      rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.Ambient, RenderingDefinitions.ColorRD.Black.ToArgb());

      this.m_rd.SetMaterial(this.m_view3D.m_materialDefault);

      rd.DisableLights();
      rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.CullMode, global::tashu.amvea);
    }

    private void amxrl(RenderingDefinitions.ColorRD color, Vector3 direction)
    {
      float length = (float)(this.m_view3D.m_dimensions.m_dWidth / 2.0);
      float lengthHead = (float)1;

      Vector3[] v = new Vector3[6];
      v[0] = new Vector3(0, 0, 0);
      v[1] = direction * length;

      v[2] = new Vector3(0, 0, 0);
      v[3] = direction * length;

      v[4] = new Vector3(0, 0, 0);
      v[5] = direction * length;

      global::ElvaRo.RenderingEngine.DrawData model = this.m_rd.MakeLineDrawData3D(v, true, lengthHead, global::tasiu.amtyv, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1,
        global::ElvaRo.RenderingDefinitions.LineAntialias.None, color, global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered);
      this.m_rd.DrawWithDrawData(model);

      global::ElvaRo.RenderingEngine.DrawData.Dispose(model);
    }
}
}
