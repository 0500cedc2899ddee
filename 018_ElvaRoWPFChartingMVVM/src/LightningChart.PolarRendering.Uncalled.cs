// Out of the build: first-commit method bodies of LightningChart.PolarRendering.cs replaced by 016's (method-level join), kept verbatim.
// Each is a rewrite on members declared nowhere; the built method of the same name takes 016's body.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesPolar;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.EventMarkers;
using ElvaRo.WPF.ChartingMVVM.Views.View2D;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPolar;
using ElvaRo.WPF.ChartingMVVM.Views.ViewRound;
using LegendBoxItemSeries = ElvaRo.RenderingDefinitions.TextWithDimensions;

namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LightningChart
	{
			// RenderChartPolar (first commit)
        /// <summary>
        /// Draws the sectors whose m_bIsBehind equals behind, axis by axis in m_listAxesPolar
        /// order, each followed by its border and title.
        /// </summary>
        private void RenderChartPolar(bool behind)
        {
            if (m_viewPolar == null || m_viewPolar.m_listAxesPolar == null)
            {
                return;
            }
            foreach (var axPolar in m_viewPolar.m_listAxesPolar)
            {
                //sectors
                if (m_viewPolar.m_listSectors != null)
                {
                    foreach (Sector sector in m_viewPolar.m_listSectors ?? Enumerable.Empty<Sector>())
                    {
                        if (sector != null)
                        {
                            sector.SetSubNodeOwners(m_viewPolar);
                        }

                        // The sector is bound lazily to the axis at m_iAssignPolarAxisIndex, and
                        // only while unbound. An index outside the list leaves it unbound, so it
                        // is never drawn. Once bound, later index changes are not read here.
                        if (sector.m_axisPolar == null && 0 <= sector.m_iAssignPolarAxisIndex &&
                            sector.m_iAssignPolarAxisIndex < m_viewPolar.m_listAxesPolar.Count)
                        {
                            sector.m_axisPolar = m_viewPolar.m_listAxesPolar[sector.m_iAssignPolarAxisIndex];
                        }

                        // Only sectors bound to the axis of this iteration, visible, and on the
                        // requested side (behind flag) are drawn. A skipped sector also skips its
                        // title and highlight bookkeeping.
                        if (sector.m_axisPolar != null && (sector.m_axisPolar == axPolar) && sector.m_bVisible
                            && sector.m_bIsBehind == behind)
                        {
                            // bHighLightedNow is stored into m_bWasHighlighted at the end so the
                            // next frame knows to regenerate. Also, when nothing is under the
                            // mouse yet, the first drawn sector with highlighting enabled claims
                            // ObjectUnderMouse. Later sectors see a non-null value and leave it.
                            bool bHighLightedNow = false;
                            //assign hilight

                            if (sector.m_interactionState != UserInteractiveObject.NoSurfaceHighlight &&
                                m_viewPolar.MouseController.ObjectUnderMouse == null)
                            {
                                //set up cursor over this sector
                                m_viewPolar.MouseController.ObjectUnderMouse = sector;
                            }
                            if (sector.IsHighlighted())
                            {
                                bHighLightedNow = true;
                                if (sector.m_mouseHighlight == Highlight.Blink)
                                {
                                    sector.m_bHighlighted = true;
                                    m_fillBlinkOnPolarSector.m_color = sector.Fill.m_color.CalculateGradient(
                                        amwyi, 50.0);
                                }
                                else
                                {
                                    sector.m_bHighlighted = true;
                                    m_fillBlinkOnPolarSector.m_color = sector.Fill.m_color.CalculateGradient(ColorRD.White,
                                        50.0);
                                }
                            }
                            else
                            {
                                sector.m_bHighlighted = false;
                            }

                            //generate geomety if some edit has been made to 
                            if (sector.m_bWasHighlighted || sector.m_bCurrentStateChanged || bHighLightedNow)
                            {
                                // Geometry is rebuilt when it is dirty, while the sector is
                                // highlighted, and once more in the first frame after the
                                // highlight ends (m_bWasHighlighted). That last rebuild is what
                                // restores the unhighlighted geometry.
                                sector.AuxGeometryGeneration();
                            }

                            //draw the sector
                            if (sector.m_fillGeometry != null)
                            {
                                // A solid, non-bitmap fill is drawn by coloring the geometry
                                // directly. Bitmap and gradient fills are rendered as a rectangle
                                // clipped to the sector shape instead.
                                bool fillEllipseWithColor = sector.m_fill.m_enumStyle != RectFillStyle.Bitmap &&
                                                            sector.m_fill.m_enumGradientFillType ==
                                                            GradientFill.Solid;
                                m_rd.EnableAntiAlias(true);
                                if (fillEllipseWithColor)
                                {
                                    if (sector.IsHighlighted())
                                    {
                                        m_rd.ChangeVerticeColors2D(sector.m_fillGeometry, m_fillBlinkOnPolarSector.m_color.Color);
                                    }
                                    else
                                    {
                                        m_rd.ChangeVerticeColors2D(sector.m_fillGeometry, sector.m_fill.m_color.Color);
                                    }
                                    m_rd.DrawWithDrawData(sector.m_fillGeometry);
                                }
                                else
                                {
                                    m_rd.ClearStencil(m_colorStencilClear, 0);
                                    m_rd.DrawDataAsStencil(sector.m_fillGeometry);

                                    // The int casts truncate the bounds to whole pixels toward
                                    // zero. For example, X 10.7 becomes 10 and width 99.6 becomes
                                    // 99.
                                    RectangleRD rect = new RectangleRD(
                                        (float)(int)sector.m_boundsRect.X,
                                        (float)(int)sector.m_boundsRect.Y, (float)(int)sector.m_boundsRect.Width,
                                        (float)(int)sector.m_boundsRect.Height);
                                    RenderFill(sector.m_boundsRect, sector.m_fill, false, rect);
                                    // The highlight fill is laid over the normal fill inside the
                                    // same sector clip.
                                    if (sector.IsHighlighted())
                                    {
                                        RenderFill(sector.m_boundsRect, m_fillBlinkOnPolarSector, false, rect);
                                    }
                                    // The clip is reset before the border so the border is not cut
                                    // to the fill shape.
                                    m_rd.DisableStencil();
                                }
                            }
                            if (sector.m_borderGeometry != null)
                            {
                                m_rd.EnableAntiAlias(sector.m_lineStyleBorder.m_enumAntiAliasing == LineAntialias.Normal);

                                bool useClip = sector.ClipInsideGraph;
                                if (useClip)
                                {
                                    // The clip region is refreshed before reading it, so the
                                    // border is cut to the current graph area.
                                    m_viewPolar.UpdateClipRegion();
                                    RegionD clipRegion = ViewPolar.GetAxisClipRegion(axPolar, true, false);
                                    m_rd.ClearStencil(m_colorStencilClear, 0);
                                    m_rd.DrawDataAsStencil(clipRegion);
                                }

                                m_rd.DrawWithDrawData(sector.m_borderGeometry);

                                if (useClip)
                                {
                                    m_rd.DisableStencil();
                                }
                                // Antialiasing is always switched off after the border, whatever
                                // the line style chose.
                                m_rd.EnableAntiAlias(false);
                            }

                            PolarSectorTitle title = sector.m_title;
                            double pRadians, rgAngleRange;
                            axPolar.GetAngleInterval(out pRadians, out rgAngleRange);

                            float xp, yp, xp2, yp2;
                            // Both edges are mapped at value 0.0. Which one the clip test uses
                            // depends on m_bAmplitudeReversed.
                            axPolar.ValueToCoord(0.0, sector.m_dMinAmplitude, pRadians, rgAngleRange, out xp, out yp, false);
                            axPolar.ValueToCoord(0.0, sector.m_dMaxAmplitude, pRadians, rgAngleRange, out xp2, out yp2, false);

                            if (title.m_bVisible)
                            {
                                // The title is hidden when any test holds. The first applies with
                                // ClipInsideGraph: the inner edge point (min amplitude, or max
                                // when reversed) lies outside the unit circle in normalized
                                // coordinates, e.g. (0.8, 0.7) has length about 1.063 > 1. The
                                // second is the sector lying wholly inside the axis's inner
                                // circle. The third is the sector lying beyond the center
                                // threshold. For example, center offset 10, range 5 and max 100
                                // give a threshold of 10/2/-5 + 100 = 99.
                                bool titleClipped =
                                    (sector.ClipInsideGraph && !axPolar.m_bAmplitudeReversed &&
                                     axPolar.m_ViewBase.CoordsToUCValue(new PointFloat(xp, yp), false).ToPointFloat_Internal().SqSum() > 1.0)
                                    || (sector.ClipInsideGraph && axPolar.m_bAmplitudeReversed &&
                                     axPolar.m_ViewBase.CoordsToUCValue(new PointFloat(xp2, yp2), false).ToPointFloat_Internal().SqSum() > 1.0)
                                    || (sector.CenterClipping == CenterClipping.InnerCircle && !axPolar.m_bAmplitudeReversed && sector.m_dMaxAmplitude < axPolar.m_dMinAmplitude)
                                    || (sector.CenterClipping == CenterClipping.InnerCircle && axPolar.m_bAmplitudeReversed && sector.m_dMinAmplitude > axPolar.m_dMaxAmplitude)
                                    || (sector.CenterClipping == CenterClipping.Center && !axPolar.m_bAmplitudeReversed && sector.m_dMaxAmplitude < (axPolar.m_dGridDiameterMax / 2.0 / -rgAngleRange + axPolar.m_dMaxAmplitude))
                                    || (sector.CenterClipping == CenterClipping.Center && axPolar.m_bAmplitudeReversed && sector.m_dMinAmplitude > (axPolar.m_dGridDiameterMax / 2.0 / rgAngleRange + axPolar.m_dMinAmplitude));

                                if (!titleClipped)
                                {
                                    //Ascending header list in order of drawing order priority.
                                    List<BatchTextDrawItem> listVertexBuffers = m_viewPolar.m_listLrd_VertexBuffersForSingleDraw;
                                    TextStyle titleTextStyle = title.m_font;
                                    // The text size is measured only while the rect is Empty.
                                    // After that the stored size is reused.
                                    if (title.m_rectTextMeasured == RectangleRD.Empty)
                                    {
                                        title.m_rectTextMeasured = amxcp(title.m_strTitleText, titleTextStyle);
                                    }

                                    // Only with m_bPlaceToCache does the axis-cached position
                                    // replace the stored one. Otherwise the last stored position
                                    // is used unchanged.
                                    if (title.m_bDraggedByUser)
                                    {
                                        sector.m_ptAutomaticTitleCacheInitial =
                                            axPolar.GetTitlePosition(title);
                                    }

                                    // m_textRect is passed by ref, so the buffer constructor can
                                    // write the size back to the title.
                                    BatchTextDrawItem vertexBuffer = new BatchTextDrawItem(sector, title, title.m_strTitleText,
                                                                    sector.m_ptAutomaticTitleCacheInitial,
                                                                    titleTextStyle,
                                                                    title.m_color, TextAlignment.Center,
                                                                    TextAlignment.Center,
                                                                    title.m_dAngle, ref title.m_rectTextMeasured);

                                    if ((m_viewPolar.MouseController.ObjectUnderMouse == (object)title) && (title.m_mouseHighlight != Highlight.None))
                                    {
                                        vertexBuffer.m_color = GetHighlightColor(title);
                                    }
                                    // Shadow buffers are added before the text buffer so the text
                                    // is drawn over its shadow.
                                    listVertexBuffers.AddRange(title.m_shadow.CreateShadowBuffers(vertexBuffer));
                                    listVertexBuffers.Add(vertexBuffer);

                                    PointFloat tPos = GetTextPosition(vertexBuffer, amxcp);
                                    // The background rect is centered on the text position. Its
                                    // copy in m_hrtBoundingRect is truncated to whole pixels.
                                    RectangleRD rec = new RectangleRD(tPos.X - (title.m_rectTextMeasured.Width / 2),
                                        tPos.Y - (title.m_rectTextMeasured.Height / 2),
                                        title.m_rectTextMeasured.Width,
                                        title.m_rectTextMeasured.Height);
                                    title.m_rectDraw =
                                        new RectangleRD(
                                        (float)(int)rec.Left,
                                        (float)(int)rec.Top,
                                        (float)(int)rec.Width,
                                        (float)(int)rec.Height);

                                    // The background is rotated about its own center (0.5, 0.5) by
                                    // the title angle.
                                    RenderRotatedFill(rec, new PointFloat(0.5f, 0.5f), title.m_fill, false, RectangleRD.Empty, title.m_dAngle, title.m_border.m_style, (float)title.m_border.m_dWidth, title.m_border.m_color1, title.m_border.m_color2, false);

                                    // The whole shared list is rendered here, not only this
                                    // title's buffers.
                                    m_rd.DrawRotatedStringBatch(listVertexBuffers, false);
                                }
                            }

                            // This is reached only for sectors drawn in this pass, so highlight
                            // history changes only for them.
                            sector.m_bWasHighlighted = bHighLightedNow;
                        }
                    }
                }
            }
        }
}
}
