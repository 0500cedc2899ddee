// Out of the build: first-commit members of View3D.CameraAndLayout.cs, kept verbatim. Uncalled (no caller in 015-018 under this or any name found); written on members declared nowhere.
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
        internal IRenderableObject AddMultiLine3DRD(ArrangeData3D arrangeData, int argb)
        {
            ElvaRo.RenderingDefinitions.ColorRD fogColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(argb);
            ElvaRo.RenderingDefinitions.PointFloat3D[] pointArray = arrangeData.PositionsArray3D;
            SharpDX.Vector3[] vectors = new SharpDX.Vector3[8];
            // Only as many points as the array holds are copied, and the slots past its length
            // stay at the origin. A longer array throws, because only eight slots exist.
            for (int i = 0; i < pointArray.Length; i++)
            {
                ElvaRo.RenderingDefinitions.PointFloat3D point = pointArray[i];
                vectors[i] = new SharpDX.Vector3(point.X, point.Y, point.Z);
            }

            // Twelve edges given as pairs of endpoints. Points 0-3 form one face ring, 4-7 the
            // opposite ring, and the last four pairs join matching corners, so corner i links to
            // corner i+4.
            SharpDX.Vector3[] points2 = { vectors[0], vectors[1],
            vectors[1],vectors[2],
            vectors[2],vectors[3],
            vectors[3],vectors[0],

            vectors[4],vectors[5],
            vectors[5],vectors[6],
            vectors[6],vectors[7],
            vectors[7],vectors[4],

            vectors[0],vectors[4],
            vectors[1],vectors[5],
            vectors[2],vectors[6],
            vectors[3],vectors[7]};

            return m_chart.m_rd.AddLine3DRD(points2, true, 1f, ElvaRo.RenderingDefinitions.EffectRD.Flat, ElvaRo.RenderingDefinitions.PatternType.Solid, 1, ElvaRo.RenderingDefinitions.AntiAliasing.Multisampling, fogColor, ElvaRo.RenderingDefinitions.TextureRD.TextureOff);
        }
}
}
