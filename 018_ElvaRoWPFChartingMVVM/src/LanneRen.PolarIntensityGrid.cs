// The intensity grid part of the polar series pass. DrawPolarSeries (LanneRen.PieAndPolar) draws only SeriesBasePolar; the view
// holds the grids in m_listIntensityGridSeries (the IntensityGridSeries property), so DrawPolarSeries calls this at the
// top of each amplitude axis, before that axis' series. The effect parameter names are tastd.anfys tokens (technique,
// ShaderIndex, entry count, entry value and colour names). The series title is not drawn: RoundItemBase.m_titleLocation
// is never written for an intensity grid, and the round title drawer takes a SeriesBaseRound.
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesPolar;
using ElvaRo.WPF.ChartingMVVM.Views.ViewRound;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart
    {
        /// <summary>
        /// Draws the polar intensity grid series that belong to the amplitude axis ap.
        /// </summary>
        private void DrawPolarIntensityGridSeries(AxisPolar ap)
        {
            if (m_viewPolar.m_listIntensityGridSeries == null)
            {
                return;
            }

            // A non-null moused item forces a rebuild this frame.
            RoundItemBase mousedRoundItem = m_viewPolar.m_mousedObject.Item as RoundItemBase;

            foreach (IntensityGridSeriesPolar ri in m_viewPolar.m_listIntensityGridSeries)
            {
                // Fix axis pointers
                if (ri != null)
                    ri.SetSubNodeOwners(m_viewPolar);

                if (ri.m_bVisible == false || ri.m_axisPolar != ap)
                    continue;

                bool dirtyMemo = false;
                ColorRD previousAxisColor = ColorRD.Violet;
                bool mouseOver = ri.IsHighlighted(),
                    axisHighlight = mouseOver;
                ColorRD endColor = previousAxisColor;

                // An intensity grid is no SeriesBasePolar, so it is marked not drawn highlighted.
                ri.m_bLastTranslation = false;

                if (ri.mtyin || mousedRoundItem != null || axisHighlight)
                {
                    ri.SetPieSampledRadiusStart(0);
                }

                if (ri.ClipInsideGraph || ri.m_centerClipping == CenterClipping.InnerCircle)
                {
                    m_viewPolar.mtyjw();
                    DrawData ddStencil = m_viewPolar.mtyjy(ap, ri.ClipInsideGraph, ri.m_centerClipping == CenterClipping.InnerCircle);

                    m_rd.ClearStencil(m_colorStencilClear, 0);
                    if (ri.ClipInsideGraph)
                    {
                        m_rd.DrawDataAsStencil(ddStencil);
                    }
                    else
                    {
                        m_rd.DrawDataAsStencil(m_ddFillWholeArea);
                        m_rd.ClearDataFromStencil(ddStencil);
                    }
                }

                m_rd.EnableAntiAlias(true);
                bool executePalette = ri.m_palette != null && ri.m_palette.Steps.Count > 0;

                // Update calc
                ri.UpdateGeometry();

                if (executePalette)
                {
                    m_rd.SetPrimitiveVerticesPalettedByValue(true);
                    ri.m_palette.rblhk();
                    m_rd.CurrentEffectSet(m_rd.LoadEffect(EffectFlags.MultiColorLineEffect, new int[] { ri.m_palette.rblhf.Count }));

                    // The intensity technique and its geometry parameters are used only on the DirectX 9 path.
                    if (m_rd.GetDirectX() == 9)
                    {
                        m_rd.CurrentEffectSetTechnique("Intensity");
                        m_rd.CurrentEffectSetValue(tastd.anfys(83922), ri.m_palette.m_type == PaletteType.Gradient ? 0 : 1);
                        m_rd.CurrentEffectSetValue("WorldViewProjection", SharpDX.Matrix.OrthoOffCenterLH(0, (float)m_iClientSizeW, (float)m_iClientSizeH, 0, 0, 1));
                        m_rd.CurrentEffectSetValue("Offset", new SharpDX.Vector2((float)ri.m_center.X, (float)ri.m_center.Y));
                        m_rd.CurrentEffectSetValue("MinAngle", ri.m_fRenderBeginAngle);
                        m_rd.CurrentEffectSetValue("AngleInc", ri.m_fAngleStep);
                        m_rd.CurrentEffectSetValue("MinAmplitude", (float)ri.m_dMinAmplitudeRadius);
                        m_rd.CurrentEffectSetValue("AmplitudeInc", ri.m_fAmplitudeStep);
                    }
                    else
                    {
                        m_rd.CurrentEffectSetTechnique(tastd.anfys(83878));
                        m_rd.CurrentEffectSetValue(tastd.anfys(83922), ri.m_palette.m_type == PaletteType.Gradient ? 6 : 7);
                    }

                    float[] paletteValues = GetPaletteStepValues(ri.m_palette);

                    m_rd.CurrentEffectSetValue(tastd.anfys(83910), ri.m_palette.rblhf.Count);
                    for (int iPaletteEntry = 0; iPaletteEntry < ri.m_palette.rblhf.Count; iPaletteEntry++)
                    {
                        m_rd.CurrentEffectSetValue(tastd.anfys(83942) + iPaletteEntry + tastd.anfys(83738), paletteValues[iPaletteEntry]);

                        ColorRD color = ri.m_palette.rblhf[iPaletteEntry].m_color;
                        if (axisHighlight)
                            color = color.CalculateGradient(endColor, (double)50);

                        m_rd.CurrentEffectSetValue(tastd.anfys(83716) + iPaletteEntry + tastd.anfys(83738), ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(color));
                    }

                    m_rd.CurrentEffectCommitChanges();
                    m_rd.CurrentEffectBegin();
                    m_rd.CurrentEffectBeginPass(0);
                }

                // Intensity data is drawn while the palette effect is still active.
                m_rd.RenderIntensityPolarDrawData(ref ri.m_renderData, ri.m_center, ri.m_fRenderBeginAngle, ri.m_fAngleStep, (float)ri.m_dMinAmplitudeRadius, ri.m_fAmplitudeStep);

                if (executePalette)
                {
                    m_rd.SetPrimitiveVerticesPalettedByValue(false);
                    m_rd.CurrentEffectEndPass();
                    m_rd.CurrentEffectEnd();
                }
                m_rd.EnableAntiAlias(false);

                if (ri.ClipInsideGraph || ri.m_centerClipping == CenterClipping.InnerCircle)
                {
                    m_rd.DisableStencil();
                }

                ri.mtyin = dirtyMemo;
            }
        }
    }
}
