#pragma warning disable 1591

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
    /// <summary>
    /// Main class of LightningChart.
    /// </summary>
    public sealed partial class LightningChart : ContentControl
    {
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

        /// <summary>
        /// Collects marker buffers from all axes, renders them in one call, and disposes them
        /// afterwards. Markers bound to no listed axis are never drawn.
        /// </summary>
        private void RenderPolarEventMarkers()
        {
            if (m_viewPolar.m_listAxesPolar == null)
            {
                return;
            }
            List<BatchTextDrawItem> listVertexBuffers = new List<BatchTextDrawItem>();

            for (int i = 0; i < m_viewPolar.m_listAxesPolar.Count; i++)
            {
                AxisPolar axPolar = m_viewPolar.m_listAxesPolar[i];
                foreach (PolarEventMarker marker in m_viewPolar.m_listEventMarkers)
                {
                    if (marker != null)
                    {
                        marker.SetSubNodeOwners(m_viewPolar);
                    }

                    if (marker.m_axisPolar == axPolar && marker.m_bVisible)
                    {
                        List<BatchTextDrawItem> vertexBuffers = new List<BatchTextDrawItem>();
                        RenderPolarEventMarker(marker, vertexBuffers);
                        listVertexBuffers.AddRange(vertexBuffers);
                    }
                }
            }

            if (listVertexBuffers.Count > 0)
                m_rd.DrawRotatedStringBatch(listVertexBuffers, false);

            // The buffers are disposed after rendering. An empty list renders nothing and disposes
            // nothing.
            foreach (BatchTextDrawItem x in listVertexBuffers)
                x.Dispose();
        }

        /// <summary>
        /// m_dAngle is in radians and is converted to degrees for ValueToCoord. m_offset is added
        /// after mapping, so it shifts in screen units. The graph clip tests the shifted point,
        /// while center clipping tests the amplitude only.
        /// </summary>
        private void RenderPolarEventMarker(PolarEventMarker x, List<BatchTextDrawItem> destinationAppendTo)
        {
            AxisPolar axPolar = x.m_axisPolar;

            if (axPolar != null)
            {
                //calculate marker pos
                PointFloat newbie;
                double pRadians, rgAngleRange;
                axPolar.GetAngleInterval(out pRadians, out rgAngleRange);
                float newX, newY;
                axPolar.ValueToCoord(Extensions.Extensions.RadToDeg(x.m_Angle), x.m_dAmplitude, pRadians, rgAngleRange, out newX, out newY, false);
                newbie.X = newX;
                newbie.Y = newY;
                PointFloat interim = newbie + x.m_offset.ToPointFloat();

                if (x.ClipInsideGraph)
                {
                    var p = axPolar.m_ViewBase.CoordsToUCValue(interim, false);
                    if (p.ToPointFloat_Internal().SqSum() > 1.0)
                    {
                        // Any early return leaves the hot spot from the previous draw in place.
                        return;
                    }
                }
                if (x.m_CenterClipping == CenterClipping.InnerCircle && !axPolar.m_bAmplitudeReversed && x.m_dAmplitude < axPolar.m_dMinAmplitude)
                {
                    return;
                }
                if (x.m_CenterClipping == CenterClipping.InnerCircle && axPolar.m_bAmplitudeReversed && x.m_dAmplitude > axPolar.m_dMaxAmplitude)
                {
                    return;
                }
                if (x.m_CenterClipping == CenterClipping.Center && !axPolar.m_bAmplitudeReversed && x.m_dAmplitude < (axPolar.m_dGridDiameterMax / 2.0 / -rgAngleRange + axPolar.m_dMaxAmplitude))
                {
                    return;
                }
                if (x.m_CenterClipping == CenterClipping.Center && axPolar.m_bAmplitudeReversed && x.m_dAmplitude > (axPolar.m_dGridDiameterMax / 2.0 / rgAngleRange + axPolar.m_dMinAmplitude))
                {
                    return;
                }

                RenderPointShape<PointShapeStyle>(interim.X, interim.Y, x, 0, ref destinationAppendTo, false, true, null);
                // The hot spot must be read after RenderPointShape. It is truncated toward zero to
                // whole pixels.
                x.m_screenHotSpotXCS = (int)x.m_pfScreenCSpos.X;
                x.m_screenHotSpotYCS = (int)x.m_pfScreenCSpos.Y;
            }
        }

        /// <summary>
        /// Annotations with a polar axis are gathered into one list and rendered in a single call.
        /// </summary>
        private void RenderPolarAnnotations()
        {
            if (m_viewPolar.m_listAnnotations == null)
            {
                return;
            }
            List<BatchTextDrawItem> vertexBuffers = new List<BatchTextDrawItem>();
            foreach (AnnotationBase ann in m_viewPolar.m_listAnnotations)
            {
                if (ann != null)
                {
                    ann.SetSubNodeOwners(m_viewPolar);
                }

                if (ann.Visible && ann.m_axisPolar != null)
                {
                    RenderAnnotations(ann, ref vertexBuffers);
                }
            }

            m_rd.DrawRotatedStringBatch(vertexBuffers, false);
        }

        private void RenderLegendBoxPolar(LegendBoxLayoutInfo layout)
        {
            if (m_rd == null || m_viewPolar.m_legendBox == null || !m_viewPolar.m_legendBox.m_bVisible)
            {
                return;
            }

            m_rd.EnableAntiAlias(false);

            //check if user has zoomed the chart
            LegendBoxPolar legend = m_viewPolar.m_legendBox as LegendBoxPolar;
            // The checkbox size is recomputed from its base every call and truncated. For example,
            // 14 * 1.25 = 17.5 becomes 17.
            legend.m_iLegendBoxCheckBoxSize = (int)(legend.m_iLegendBoxCheckBoxSizeBase * amxbu);

            if (legend != null)
            {
                legend.SetSubNodeOwners(this.m_viewPolar);
            }

            // The same 5 px margin feeds both box positioning and item layout, so the two stay
            // aligned.
            int margin = 5;
            List<SeriesBasePolar> listRealSeries = m_viewPolar.GetAllSeries();

            //this acts like method to situate legend box
            PositionLegendBox(legend, layout.LegendArea, layout.ContentSize, layout.TotalWidth, layout.TotalHeight, margin, false);

            // With no series and no sectors, no items are built, but the clip is still cleared at
            // the end.
            if (listRealSeries.Count > 0 || (m_viewPolar.m_listSectors != null && m_viewPolar.m_listSectors.Count > 0))
            {
                //generate the lists of items that are in order in which they are placed and then 
                List<LegendBoxItemSeries> listItems = new List<LegendBoxItemSeries>();
                // listSeriesEtc holds only the non-header entries, in the same order as the
                // non-title entries of listItems. iItemIndex reads it and must advance once per
                // consumed item slot, or colors, checkboxes and palettes attach to the wrong
                // entry.
                List<object> listSeriesEtc = new List<object>();
                // The series-type grouping lists area series, then line series, then sectors.
                // Group headers follow the layout flags, not whether any entry of the group is
                // shown.
                if (legend.m_enumCategorization == PolarLegendBoxCategorization.SeriesType)
                {
                    //add polarareaseries items
                    if (layout.HasAreaSeries)
                    {
                        listItems.Add(new LegendBoxItemSeries(legend.AreaSeriesHeader, RectangleRD.Empty, true));
                    }
                    foreach (AreaSeriesPolar x in m_viewPolar.m_listAreaSeriesPolar)
                    {
                        if (x.m_bShowInLegendBox)
                        {
                            listItems.Add(new LegendBoxItemSeries(x.m_title.m_strTitleText, RectangleRD.Empty, false));
                            listSeriesEtc.Add(x);//for ordering
                        }
                    }
                    //add polarlineseries items
                    if (layout.HasLineSeries)
                    {
                        listItems.Add(new LegendBoxItemSeries(legend.LineSeriesHeader, RectangleRD.Empty, true));
                    }
                    foreach (PointLineSeriesPolar x in m_viewPolar.m_listPolarLineSeries)
                    {
                        if (x.m_bShowInLegendBox)
                        {
                            listItems.Add(new LegendBoxItemSeries(x.m_title.m_strTitleText, RectangleRD.Empty, false));
                            listSeriesEtc.Add(x);//for ordering
                        }
                    }
                    //polarsectors
                    if (layout.HasSectors)
                    {
                        listItems.Add(new LegendBoxItemSeries(legend.SectorsHeader, RectangleRD.Empty, true));
                    }
                    if (m_viewPolar.m_listSectors != null)
                    {
                        foreach (Sector x in m_viewPolar.m_listSectors ?? Enumerable.Empty<Sector>())
                        {
                            if (x.m_bShowInLegendBox)
                            {
                                listItems.Add(new LegendBoxItemSeries(x.m_title.m_strTitleText, RectangleRD.Empty, false));
                                listSeriesEtc.Add(x);
                            }
                        }
                    }
                }
                else if (legend.m_enumCategorization == PolarLegendBoxCategorization.Axes)
                {
                    // Every axis gets a header. Series under it are filtered by
                    // m_bShowInLegendBox. Sectors are listed by axis binding alone.
                    foreach (AxisPolar ax in m_viewPolar.m_listAxesPolar)
                    {
                        listItems.Add(new LegendBoxItemSeries(ax.m_title.m_strTitleText, RectangleRD.Empty, true));

                        foreach (var y in m_viewPolar.GetSeriesOfAxis(ax))
                        {
                            if (y.m_bShowInLegendBox)
                            {
                                listItems.Add(new LegendBoxItemSeries(y.m_title.m_strTitleText, RectangleRD.Empty, false));
                                listSeriesEtc.Add(y);
                            }
                        }
                        if (m_viewPolar.m_listSectors != null)
                        {
                            foreach (Sector x in m_viewPolar.m_listSectors ?? Enumerable.Empty<Sector>())
                            {
                                if (x.m_axisPolar == ax)
                                {
                                    listItems.Add(new LegendBoxItemSeries(x.m_title.m_strTitleText, RectangleRD.Empty, false));
                                    listSeriesEtc.Add(x);//for ordering
                                }
                            }
                        }
                    }
                }
                else
                {//PolarLegendBoxItemCategorization.AllSeries
                    // Series keep GetAllSeries order, and sectors always come after them.
                    foreach (SeriesBasePolar x in listRealSeries)
                    {
                        if (x.m_bShowInLegendBox)
                        {
                            listItems.Add(new LegendBoxItemSeries(x.m_title.m_strTitleText, RectangleRD.Empty, false));
                            listSeriesEtc.Add(x);//for ordering
                        }
                    }
                    if (m_viewPolar.m_listSectors != null)
                    {
                        foreach (Sector x in m_viewPolar.m_listSectors ?? Enumerable.Empty<Sector>())
                        {
                            if (x.m_bShowInLegendBox)
                            {
                                listItems.Add(new LegendBoxItemSeries(x.m_title.m_strTitleText, RectangleRD.Empty, false));
                                listSeriesEtc.Add(x);//for ordering
                            }
                        }
                    }
                }

                // iBoxesAlreadyUsed indexes listItems, which includes header slots. iItemIndex
                // indexes listSeriesEtc, which has no headers. The two drift apart by one for
                // every header drawn.
                int iBoxesAlreadyUsed = 0;
                int iItemIndex = 0;

                //LegendBoxLayout.HorizontalRowSpan or LegendBoxLayout.VerticalColumnSpan
                if (legend.m_layout == LegendBoxLayout.Horizontal || legend.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    int hori = legend.m_horizontalScrollBar != null ? (int)legend.m_horizontalScrollBar.Value : 0;
                    int vert = legend.m_verticalScrollBar != null ? (int)legend.m_verticalScrollBar.Value : 0;
                    List<BatchTextDrawItem> header = new List<BatchTextDrawItem>();

                    // The horizontal layout fills row by row, with columns in the inner loop.
                    for (int j = 0; j < layout.RowCount; j++)
                    {
                        for (int k = 0; k < layout.ColumnCount; k++)
                        {
                            // The break leaves only the inner loop. Later outer passes break at
                            // once.
                            if (iBoxesAlreadyUsed >= listItems.Count)
                            {
                                break;
                            }
                            bool nextItem_;
                            if (listItems[iBoxesAlreadyUsed].m_bCategoryTitle)
                            {
                                // RenderLegendBoxHeader reports through nextItem_ whether this
                                // slot also advances iItemIndex, so the header/item pairing
                                // depends on that method.
                                RenderLegendBoxHeader(legend, layout.LegendArea, layout.ContentSize, k, j, layout.RowHeight, layout.ColumnWidth, hori, vert, margin, layout.HeaderHeight, legend.m_colorCategory, listItems, iBoxesAlreadyUsed, out nextItem_, header);
                            }
                            else
                            {
                                nextItem_ = true;
                                object series = listSeriesEtc[iItemIndex];
                                int interim8, interim9, interim10, interim11;
                                int squareSize, squareOffsetX, squareOffsetY, iSquareYpos;

                                ColorRD seriesTitleColor = legend.m_colorItemText;
                                if (legend.m_bUseSeriesTitlesColors)
                                {
                                    var actual = series as SeriesBasePolar;
                                    if (actual != null)
                                    {
                                        seriesTitleColor = actual.m_title.m_color;
                                    }
                                    else
                                    {
                                        var actualSector = series as Sector;
                                        if (actualSector != null)
                                        {
                                            seriesTitleColor = actualSector.m_title.m_color;
                                        }
                                    }
                                }

                                // A palette strip is used only for line series with a non-straight
                                // color style and a palette of at least one step. Everything else
                                // gets a normal item.
                                bool drawSpectrum = (series is PointLineSeriesPolar &&
                                                             ((series as PointLineSeriesPolar).m_ColorStyle != SurfaceFillStyle.StraightColorFace &&
                                                             (series as PointLineSeriesPolar).m_palette != null &&
                                                             (series as PointLineSeriesPolar).m_palette.m_listSteps.Count > 0));

                                // The scroll offsets shift the item. CurrentOffset is shared by
                                // ref and accumulates across items.
                                GetHorizontalLegendItemLayout(legend, layout.LegendArea, layout.ContentSize, margin, hori, vert, j, k, layout.ColumnWidth, layout.RowHeight, layout.ItemHeight,
                                    layout.CheckBoxOffset, false, out interim8, out interim9, out interim10, out interim11,
                                    out squareSize, out squareOffsetX, out squareOffsetY, out iSquareYpos, ref layout.CurrentOffset);

                                if (drawSpectrum)
                                {
                                    RenderPaletteLegendItemHorizontal(squareOffsetY, iSquareYpos, interim10, interim11, (PointLineSeriesPolar)series,
                                                layout.ItemTextStyle, (series as PointLineSeriesPolar).m_bVisible, (series as PointLineSeriesPolar).m_bShowInLegendBox, 0.0, ColorRD.Transparent,
                                                SurfaceFillStyle.PalettedByValue, (series as PointLineSeriesPolar).m_title,
                                                (series as PointLineSeriesPolar).m_palette,
                                                (series as PointLineSeriesPolar).m_strUnitsText, 4, layout.PaletteWidth, ref layout.CurrentOffset, ref layout.PaletteOffsetX, ref layout.PaletteOffsetY,
                                                listItems, header, legend);
                                }
                                else
                                {
                                    Impl_DrawComponents_LegendBoxRound(m_viewPolar.m_legendBox, listSeriesEtc[iItemIndex], listItems[iBoxesAlreadyUsed].m_strText, seriesTitleColor, layout.ItemTextStyle, interim10, interim11, legend.m_iLegendBoxCheckBoxSize, squareSize, squareOffsetX,
                                        legend.m_iLegendBoxCheckBoxPadding, legend.m_iLegendBoxTextIndent, interim8, interim9, legend.m_bShowCheckboxes,
                                        ref header);
                                }
                            }
                            if (nextItem_)
                            {
                                iItemIndex++;
                            }
                            iBoxesAlreadyUsed++;
                        }
                    }
                    // Headers and items are all in this list and drawn once, clipped to the legend
                    // bounds. With an empty bound nothing of them is drawn. The previous clip is
                    // restored afterwards.
                    RectangleRD boundsRestricted = GetLegendBoxContentRect(legend, false);

                    if (boundsRestricted.Height > 0 && boundsRestricted.Width > 0)
                    {
                        RectangleRD prevBox = m_rd.GetClipRect();
                        m_rd.SetClipRect(boundsRestricted);
                        m_rd.DrawRotatedStringBatch(header, false);
                        m_rd.SetClipRect(prevBox);
                    }

                }
                else if (legend.m_layout == LegendBoxLayout.Vertical || legend.m_layout == LegendBoxLayout.VerticalColumnSpan)
                {
                    int hori = legend.m_horizontalScrollBar != null ? (int)legend.m_horizontalScrollBar.Value : 0;
                    int vert = legend.m_verticalScrollBar != null ? (int)legend.m_verticalScrollBar.Value : 0;
                    List<BatchTextDrawItem> header = new List<BatchTextDrawItem>();

                    // The vertical layout fills column by column, with rows in the inner loop.
                    for (int k = 0; k < layout.ColumnCount; k++)
                    {
                        for (int j = 0; j < layout.RowCount; j++)
                        {
                            if (iBoxesAlreadyUsed >= listItems.Count)
                            {
                                break;
                            }
                            bool nextItem_ = false;
                            if (listItems[iBoxesAlreadyUsed].m_bCategoryTitle)
                            {
                                RenderLegendBoxHeader(legend, layout.LegendArea, layout.ContentSize, k, j, layout.RowHeight, layout.ColumnWidth, hori, vert, margin, layout.HeaderHeight, legend.m_colorCategory, listItems, iBoxesAlreadyUsed, out nextItem_, header);
                            }
                            else
                            {
                                nextItem_ = true;
                                var series = listSeriesEtc[iItemIndex];
                                int interim12, interim13, interim14, interim15;
                                int squareSize, squareOffsetX, squareOffsetY, iSquareYpos;

                                ColorRD seriesTitleColor = legend.m_colorItemText;
                                if (legend.m_bUseSeriesTitlesColors)
                                {
                                    var actual = series as SeriesBasePolar;
                                    if (actual != null)
                                    {
                                        seriesTitleColor = actual.m_title.m_color;
                                    }
                                    else
                                    {
                                        var actualSector = series as Sector;
                                        if (actualSector != null)
                                        {
                                            seriesTitleColor = actualSector.m_title.m_color;
                                        }
                                    }
                                }

                                bool drawSpectrum = (series is PointLineSeriesPolar &&
                                                             ((series as PointLineSeriesPolar).m_ColorStyle != SurfaceFillStyle.StraightColorFace &&
                                                             (series as PointLineSeriesPolar).m_palette != null &&
                                                             (series as PointLineSeriesPolar).m_palette.m_listSteps.Count > 0));


                                GetVerticalLegendItemLayout(legend, layout.LegendArea, layout.ContentSize, margin, hori, vert, j, k, layout.ColumnWidth, layout.RowHeight, layout.ItemHeight, layout.CheckBoxOffset, layout.ColumnSpacing,
                                    out interim12, out interim13, out interim14, out interim15, out squareSize, out squareOffsetX, out squareOffsetY, out iSquareYpos, ref layout.CurrentOffset);

                                if (drawSpectrum)
                                {
                                    RenderPaletteLegendItemVertical(squareOffsetY, iSquareYpos, (PointLineSeriesPolar)series,
                                                layout.ItemTextStyle, layout.PaletteHeight, false, interim14, interim15, (series as PointLineSeriesPolar).m_bVisible, (series as PointLineSeriesPolar).m_bShowInLegendBox, 0.0, ColorRD.Transparent,
                                                SurfaceFillStyle.PalettedByValue, (series as PointLineSeriesPolar).m_title, (series as PointLineSeriesPolar).m_palette,
                                                (series as PointLineSeriesPolar).m_strUnitsText, 4, layout.PaletteWidth, ref layout.CurrentOffset, ref layout.PaletteOffsetX, ref layout.PaletteOffsetY,
                                                listItems, header, legend);
                                }
                                else
                                {
                                    Impl_DrawComponents_LegendBoxRound(m_viewPolar.m_legendBox, listSeriesEtc[iItemIndex], listItems[iBoxesAlreadyUsed].m_strText, seriesTitleColor, layout.ItemTextStyle, interim14, interim15, legend.m_iLegendBoxCheckBoxSize,
                                        squareSize, squareOffsetX, legend.m_iLegendBoxCheckBoxPadding, legend.m_iLegendBoxTextIndent, interim12, interim13,
                                        legend.m_bShowCheckboxes, ref header);
                                }
                            }
                            if (nextItem_)
                            {
                                iItemIndex++;
                            }
                            iBoxesAlreadyUsed++;
                        }
                    }
                    RectangleRD boundsRestricted = GetLegendBoxContentRect(legend, false);

                    if (boundsRestricted.Height > 0 && boundsRestricted.Width > 0)
                    {
                        RectangleRD prevBox = m_rd.GetClipRect();
                        m_rd.SetClipRect(boundsRestricted);
                        m_rd.DrawRotatedStringBatch(header, false);
                        m_rd.SetClipRect(prevBox);
                    }
                }
            }
            // The clip is cleared on every path that reaches here.
            m_rd.SetClipRect(RectangleRD.Empty);
        }

        /// <summary>
        /// Draws the zoom rectangle only during a rectangle-zoom drag. The zoom-out box also
        /// redraws the zoom rectangle outline.
        /// </summary>
        private void RenderZoom(ViewRoundBase viewRound)
        {
            if (viewRound.m_currentMouseOperation == MouseOperation.RectangleZoom)
            {
                ZoomPanOptionsRound options = viewRound.GetZoomPanOptions();
                if (viewRound.m_zoomRect != RectangleRD.Empty)
                {
                    if (options.m_zoomRectFill.m_enumStyle != RectFillStyle.None)
                    {
                        RenderFill(viewRound.m_zoomRect, options.m_zoomRectFill, false, RectangleRD.Empty);
                    }
                    m_rd.DrawWithDrawData(viewRound.m_zoomRectGeometry);
                }
                if (options.m_rightToLeftZoomAction != RightToLeftZoomActionRound.Off && (viewRound.m_zoomOutRect != RectangleRD.Empty))
                {
                    if (options.m_zoomOutRectFill.m_enumStyle != RectFillStyle.None)
                    {
                        RenderFill(viewRound.m_zoomOutRect, options.m_zoomOutRectFill,
                                        false, RectangleRD.Empty);
                    }
                    m_rd.DrawWithDrawData(viewRound.m_zoomRectGeometry);
                    m_rd.DrawWithDrawData(viewRound.m_zoomOutGeometry);
                }
            }
        }

        private void RenderRoundGraphArea(ViewRoundBase viewBase)
        {
            if (viewBase.m_fillGraph == null || viewBase.m_fillGraph.m_enumStyle == RectFillStyle.None)
            {
                return;
            }
            PointFloat graphCenter = viewBase.PGraphCenter;
            float graphDiameter = viewBase.m_fGraphDiameter;

            // The circle clip is set up only when PtInPolygon, given the center and radius against
            // the (0,0)-(amwza,amwyz) rectangle, returns false.
            bool clipGraphCircle = !MathRoutines.PtInPolygon(new PointFloat[] { new PointFloat(0, 0), new PointFloat(m_iClientSizeW, 0), new PointFloat(m_iClientSizeW, m_iClientSizeH), new PointFloat(0, m_iClientSizeH) }, graphCenter, graphDiameter / 2.0f);

            if (clipGraphCircle)
            {
                ClipToPieArea(new PointFloat(graphCenter.X, graphCenter.Y), (float)graphDiameter / 2, 0.0, Math.PI * 2.0);
            }
            // This is the square bounding the circle. For example, center (200,150) and diameter
            // 100 give (150,100,100,100).
            RectangleRD rec = new RectangleRD((float)(graphCenter.X - graphDiameter / 2),
                                                (float)(graphCenter.Y - graphDiameter / 2),
                                                (float)graphDiameter,
                                                (float)graphDiameter);
            RenderFill(rec, viewBase.m_fillGraph, false, viewBase.m_graphClipRect);
            if (clipGraphCircle)
            {
                m_rd.DisableStencil();
            }
        }

        private BatchTextDrawItem RenderSingleAxisTitle(ViewRoundBase viewBase, AxisRoundBase axis, RoundAxisTitle title, PointFloat position, double roundDiameter, double angleRad, double centerPercent, ref List<BatchTextDrawItem> destinationAppendTo)
        {
            TextAlignment wratiotemp = TextAlignment.Center;
            TextAlignment vratiotemp = TextAlignment.Center;
            float offsetX = position.X;
            float offsetY = position.Y;

            // someBorder stays 0, so vertical alignment shifts by m_iDistanceFromAxis alone.
            // Center alignment does not shift.
            int someBorder = 0;
            int FinalPercent = 0;
            //no matter which align type vertical
            switch (title.m_enumVertAlign)
            {
                case AlignmentVertical.Top:
                    offsetY -= (someBorder + title.m_iDistanceFromAxis);

                    break;
                case AlignmentVertical.Bottom:
                    offsetY += (someBorder + title.m_iDistanceFromAxis);

                    break;
            }

            //load percentages to pixels
            int graphR = (int)(centerPercent * roundDiameter / 200);//centerradius
            // centerPercent is a percentage of the diameter halved, so it is a percentage of the
            // radius. For example, diameter 400 and centerPercent 25 give graphR = 25*400/200 = 50
            // px and radiusZeroAtCenter = 200 - 50 = 150 px.
            int radiusZeroAtCenter = (int)(roundDiameter / 2 - graphR);

            //axis x
            FinalPercent = (title.m_iRadialOffsetPercentage * radiusZeroAtCenter / 100) + title.m_iRadialOffsetPixels;

            // The radial offset percentage applies to the radius outside the center area, using
            // integer division. For example, 50 % of 150 px plus 4 px gives FinalPercent 79, so x
            // moves 50 + 79 = 129 px out from position before rotation.
            offsetX = offsetX + graphR + FinalPercent;

            double titleAngleRad = angleRad;
            PointFloat finalPoint = new PointFloat(offsetX, offsetY);
            // The point is rotated about position by the axis angle. After that, the angle is
            // converted to degrees for the text.
            AxisRoundBase.RotatePoint(position, ref finalPoint, titleAngleRad);
            titleAngleRad = MathRoutines.RadiansAsDegrees(titleAngleRad);

            // The title's own angle is subtracted on a reversed axis so it turns with the axis
            // direction.
            if (axis.m_bReversed)
            {
                titleAngleRad -= title.m_dAngle;
            }
            else
            {
                titleAngleRad += title.m_dAngle;
            }
            // Adding 1800 (five full turns) before % keeps the result non-negative, because C# %
            // keeps the sign of the dividend. For example, -30 + 1800 = 1770 and 1770 % 360 = 330.
            // This holds for inputs down to -1800 degrees.
            titleAngleRad = (titleAngleRad + 1800) % 360;

            // Angles strictly between 90 and 270 are turned by 180 so the text is not drawn upside
            // down. For example, 120 becomes 300. Exactly 90 and 270 are left as they are.
            if (titleAngleRad > 90 && titleAngleRad < 270)
            {
                titleAngleRad = (titleAngleRad + 180) % 360;
            }

            // The rotated point is truncated to whole pixels.
            offsetX = (int)finalPoint.X;
            offsetY = (int)finalPoint.Y;

            PointFloat offsetPoint = new PointFloat(offsetX, offsetY);

            // A cached position replaces the computed one entirely.
            if (title.m_bDraggedByUser)
            {
                offsetPoint = axis.GetCachedTitlePosition(title);
            }

            VertexBufferLRD vertexBuffer = new VertexBufferLRD(title, title, title.m_strTitleText, offsetPoint,
                                            title.m_font,
                                            title.m_color, vratiotemp, wratiotemp,
                                            titleAngleRad, ref title.m_rectTextMeasured);

            if ((viewBase.MouseController.ObjectUnderMouse == (object)title) && (title.m_mouseHighlight != Highlight.None))
            {
                vertexBuffer.m_color = GetHighlightColor(title);
            }
            // Shadows go before the text so the text draws on top.
            destinationAppendTo.AddRange(title.m_shadow.CreateShadowBuffers(vertexBuffer));
            destinationAppendTo.Add(vertexBuffer);

            // The returned buffer is the same one already appended to destinationAppendTo.
            return vertexBuffer;
        }
    }
}

#pragma warning restore 1591
