// Out of the build: first-commit members of View3D.8.cs, kept verbatim. Uncalled (no caller in 015-018 under this or any name found); written on members declared nowhere.
using System;
using System.Collections.Generic;
using System.Drawing;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
	public partial class View3D
	{
        /// <summary>
        /// Updates renderable manager.
        /// </summary>
        internal void UILayoutRenderableManager()
        {
            if (m_chart == null)
            {
                return;
            }

            // A missing anbms is treated as an error, unlike a missing owner or engine, which just
            // return.
            if (m_frameBoxObject == null)
            {
                throw new Exception(StringTableRes.GetString(StringIds.Id_Exception_UpdateRenderableFailed));
            }

            IRenderingEngine renderingEngine = m_chart.m_rd;

            if (renderingEngine == null)
            {
                return;
            }

            // Options and dimensions are set between BeginRenderableUpdate and the registration
            // with anbms.
            renderingEngine.BeginRenderableUpdate();
            renderingEngine.SetRenderingOptionsRD(RenderingOptionRD.QualityTarget, QualityTargetRD.None);
            renderingEngine.SetDimensions(m_dimensionsRD);
            renderingEngine.SetRenderingEnabled(true);

            // Back faces are culled for images and features. Text antialiasing is off for sprites
            // and 3D images and high for features and 2D axes. Blending is off for sprites and 3D
            // images.
            renderingEngine.SetRenderingOptionsRD(RenderingOptionRD.CullModeImage3D, CullModeRD.Back);
            renderingEngine.SetRenderingOptionsRD(RenderingOptionRD.CullModeFeature3D, CullModeRD.Back);
            renderingEngine.SetRenderingOptionsRD(RenderingOptionRD.TextAntiAliasingSprites, TextAntiAliasingRD.None);
            renderingEngine.SetRenderingOptionsRD(RenderingOptionRD.TextAntiAliasingImage3D, TextAntiAliasingRD.None);
            renderingEngine.SetRenderingOptionsRD(RenderingOptionRD.TextAntiAliasingFeature3D, TextAntiAliasingRD.High);
            renderingEngine.SetRenderingOptionsRD(RenderingOptionRD.TextAntiAliasingAxis2D, TextAntiAliasingRD.High);
            renderingEngine.SetRenderingOptionsRD(RenderingOptionRD.SpritesBlending, false);
            renderingEngine.SetRenderingOptionsRD(RenderingOptionRD.Image3DBlending, false);

            // Registration with anbms is wrapped in UploadData(true) and UploadData(false), so the
            // add happens inside that pair.
            m_chart.UploadData(true);
            m_frameBoxObject.Add(renderingEngine);
            m_chart.UploadData(false);
        }
	}
}
