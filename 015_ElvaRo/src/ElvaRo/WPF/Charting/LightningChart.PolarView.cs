/*
 * Draws the contents of the polar view in the chart's render pass. DrawPolarSeries goes through
 * the polar axes in order and, for each one, draws the visible round items bound to it. For each
 * item it blends highlight colours into the series colour, sets up stencil clipping, can bind a
 * multi-colour palette effect, draws the item's draw data and title, and then restores the colour.
 * DrawPolarSectors makes a similar pass over each axis for the sectors that match the requested
 * behind or front layer. Event markers and annotations gather their text items into lists that are
 * drawn in one batch. All methods share m_viewPolar and the renderer m_rd, and each stencil or
 * effect enabled for an item is closed before the next item is drawn.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Extensions;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.SeriesPolar;
using ElvaRo.WPF.Charting.Views.ViewRound;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable
    {
        #region Private rendering

        /// <summary>
        /// Renders all the polar axes, series, instruments and annotations on the view.
        /// </summary>
        private void DrawPolarSeries()
        {
            // With no polar view or axis list there is nothing to draw, because items are drawn
            // only within the pass for the axis they are bound to.
            if (this.m_viewPolar == null || this.m_viewPolar.m_listAxesPolar == null)
                return;

            // The item list is fetched once and scanned again for every axis, so an item is drawn
            // only in the pass whose axis is the same reference as its m_axis.
            List<RoundItemBase> items = this.m_viewPolar.GetRoundItems();
            RoundItemBase mouseOverItem = null;
            // This is whatever round item is under the mouse, not necessarily the item being
            // drawn. While it is set, every drawn item is recomputed through UpdateValue below.
            if (m_viewPolar.mibMouseOn.Item is RoundItemBase)
                mouseOverItem = (RoundItemBase)m_viewPolar.mibMouseOn.Item;
            // Axis order sets draw order, so items of earlier axes end up underneath items of
            // later axes.
            for (int axisIndex = 0; axisIndex < this.m_viewPolar.m_listAxesPolar.Count; axisIndex++)
            {
                AxisPolar axis = this.m_viewPolar.m_listAxesPolar[axisIndex];

                for (int i = 0; i < items.Count; i++)
                {
                    RoundItemBase item = items[i];
                    if (item != null)
                        item.SetNewParent(this.m_viewPolar);
                    if (item.m_bVisible && item.m_axis == axis)
                    {
                        // highlighted records whether the series colour was changed, so the colour
                        // can be restored after drawing. It only becomes true for SeriesBasePolar
                        // items.
                        bool highlighted = false;

                        // savedColor is only read back in the restore step, and by then it holds
                        // the series' original line colour or area colour.
                        ColorRD savedColor = ColorRD.Violet;
                        bool isHighlighted = item.IsHighlighted();
                        ColorRD highlightColor = savedColor;
                        SeriesBasePolar series = item as SeriesBasePolar;
                        // A non-series item that reports highlighted skips this block and is
                        // marked not drawn highlighted. Its isHighlighted stays true, so its
                        // palette colours are still blended below and it is still recomputed.
                        if (isHighlighted && series != null)
                        {
                            highlighted = true;
                            savedColor = series.m_lineStyle.m_color;

                            if (item.m_mouseHighlight == Highlight.Blink)
                            {
                                // Each Blink-highlighted draw increments rbixa and uses rbiwi as
                                // the blend target.
                                this.rbixa++;

                                item.m_bIsDrawnHighlighted = true;

                                highlightColor = this.rbiwi;
                            }
                            else if (item.m_mouseHighlight == Highlight.Simple)
                            {
                                item.m_bIsDrawnHighlighted = true;
                                // Simple highlighting blends toward the default simple-highlight
                                // gradient colour, converted to a ColorRD.
                                highlightColor = MediaColorExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient);
                            }
                            else
                            {
                                // A highlight mode other than Blink or Simple draws in the normal
                                // colour and counts as not highlighted for the palette blend and
                                // the geometry rebuild below.
                                item.m_bIsDrawnHighlighted = false;

                                highlightColor = savedColor;
                                isHighlighted = false;
                            }

                            // For an area series the saved colour is rbobc rather than the line
                            // colour, so the restore step writes rbobc back.
                            if (item is AreaSeriesPolar)
                            {
                                savedColor = (item as AreaSeriesPolar).rbobc;

                                // IsHighlighted is queried again here instead of reading
                                // isHighlighted. An item in another highlight mode therefore still
                                // gets a 50 blend, toward its own line colour.
                                if (item.IsHighlighted())
                                    (item as AreaSeriesPolar).rbobc = savedColor.CalculateGradient(highlightColor, 50.0d);
                            }
                            else
                            {
                                if (item.IsHighlighted())
                                    series.m_lineStyle.m_color = savedColor.CalculateGradient(highlightColor, 50.0d);
                            }
                        }
                        else
                            item.m_bIsDrawnHighlighted = false;

                        // Non-series items count as up to date. A series counts as up to date only
                        // when rboav is set.
                        bool upToDate = series == null || series.rboav;

                        // The item is recomputed when rbmdm is set from the previous frame, when
                        // its data is stale, when any item is under the mouse, or when it is
                        // highlighted now. Dropping out of highlight therefore also forces a
                        // rebuild.
                        if (item.rbmdm || !upToDate || mouseOverItem != null || isHighlighted)
                            item.UpdateValue(0.0d);

                        // Is clipping needed
                        if (item.ClipInsideGraph || item.m_centerClipping == CenterClipping.InnerCircle)
                        {
                            // The content mask is marked dirty before each clipped item fetches
                            // the mask for its own axis and clip flags.
                            this.m_viewPolar.MarkContentMaskDirty();
                            global::ElvaRo.RenderingEngine.DrawData clipGeometry = ViewPolar.GetContentAreaMask(axis, item.ClipInsideGraph, item.m_centerClipping == CenterClipping.InnerCircle);
                            // Clearing the stencil to 0 for each clipped item keeps the previous
                            // item's mask from carrying over.
                            this.m_rd.ClearStencil(this.rbjad, 0);
                            // With ClipInsideGraph set, the mask is the content area itself, so
                            // drawing shows only inside it. Otherwise only inner-circle clipping
                            // applies: the whole area is stamped first and the centre geometry is
                            // removed from it, so drawing shows everywhere except the centre.
                            if (item.ClipInsideGraph)
                                this.m_rd.DrawDataAsStencil(clipGeometry);
                            else
                            {
                                this.m_rd.DrawDataAsStencil(this.m_ddFillWholeArea);
                                this.m_rd.ClearDataFromStencil(clipGeometry);
                            }
                        }

                        // Anti-aliasing is on for rboar. It is switched to match the series line
                        // style before the main body is drawn.
                        this.m_rd.EnableAntiAlias(true);
                        // Palette colouring needs at least one palette step. For a series it also
                        // needs a non-zero ColorStyle.
                        bool useMultiColor = item.m_palette != null && item.m_palette.Steps.Count > 0;
                        if (series != null)
                        {
                            if (series.rboar != null)
                                this.m_rd.DrawWithDrawData(series.rboar);
                            useMultiColor &= series.ColorStyle != 0;
                        }

                        // Intensity grids refresh their render parameters before the effect setup,
                        // which reads their centre, angles, minimum radius and amplitude
                        // increment.
                        IntensityGridSeriesPolar intensityGrid = item as IntensityGridSeriesPolar;
                        if (intensityGrid != null)
                        {
                            intensityGrid.UpdateRenderParameters();
                        }

                        if (useMultiColor)
                        {
                            // Vertices are paletted by value only while the effect is active. This
                            // is switched off again after the draws at the matching end block.
                            this.m_rd.SetPrimitiveVerticesPalettedByValue(true);
                            item.m_palette.rblhk();
                            this.m_rd.CurrentEffectSet(this.m_rd.LoadEffect(ElvaRo.RenderingDefinitions.EffectFlags.MultiColorLineEffect, new int[] { item.m_palette.rblhf.Count }));
                            // The polar intensity technique with colorStyle 0 or 1 is used only
                            // when GetDirectX returns 9 and the item is an intensity grid. Every
                            // other case uses the generic technique with colorStyle 6 or 7.
                            bool shaderSupported = this.m_rd.GetDirectX() == 9;
                            if (shaderSupported && intensityGrid != null)
                            {
                                this.m_rd.CurrentEffectSetTechnique("rbiwh");
                                this.m_rd.CurrentEffectSetValue("colorStyle", item.m_palette.m_type == PaletteType.Gradient ? 0 : 1);

                                // OrthoOffCenterLH takes left 0, right rbixd, bottom rbixc and top
                                // 0, so y is 0 at the top edge and grows downward.
                                this.m_rd.CurrentEffectSetValue("rbiwj", global::SharpDX.Matrix.OrthoOffCenterLH(0, this.rbixd, this.rbixc, 0, 0, 1));

                                this.m_rd.CurrentEffectSetValue("rbjsl", new global::SharpDX.Vector2(intensityGrid.m_centerPoint.X, intensityGrid.m_centerPoint.Y));
                                this.m_rd.CurrentEffectSetValue("rbixm", intensityGrid.m_fStartAngleRad);
                                this.m_rd.CurrentEffectSetValue("rbixn", intensityGrid.m_fAngleInc);
                                this.m_rd.CurrentEffectSetValue("rbixo", (float)intensityGrid.m_dMinRadius);
                                this.m_rd.CurrentEffectSetValue("rbixp", intensityGrid.m_fAmplitudeInc);
                            }
                            else
                            {
                                this.m_rd.CurrentEffectSetTechnique("rbixq");
                                this.m_rd.CurrentEffectSetValue("colorStyle", item.m_palette.m_type == PaletteType.Gradient ? 6 : 7);
                            }

                            // The step values come from the same rblhf list whose count is written
                            // next, so the loop index stays within stepValues. For example, steps
                            // with maxima 10, 20 and 30 give rbixs 3 and values 10, 20 and 30.
                            float[] stepValues = GetPaletteValues(item.m_palette);
                            this.m_rd.CurrentEffectSetValue("rbixs", item.m_palette.rblhf.Count);
                            for (int step = 0; step < item.m_palette.rblhf.Count; step++)
                            {
                                // The parameter name is built from the step index, so step 2 gives
                                // "rbixt2]". The colour parameter is named the same way.
                                this.m_rd.CurrentEffectSetValue("rbixt" + step.ToString() + "]", stepValues[step]);
                                ColorRD col = item.m_palette.rblhf[step].m_color;
                                // Only the local copy col is blended while highlighted. The
                                // palette entries themselves are not written back.
                                if (isHighlighted)
                                {
                                    col = col.CalculateGradient(highlightColor, 50.0d);
                                }
                                this.m_rd.CurrentEffectSetValue("rbixu" + step.ToString() + "]", global::ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(col));
                            }
                            // Commit, Begin and BeginPass(0) open the effect around both the body
                            // draw and the intensity grid draw. EndPass and End close it before
                            // the overlay rboat is drawn.
                            this.m_rd.CurrentEffectCommitChanges();
                            this.m_rd.CurrentEffectBegin();


                            this.m_rd.CurrentEffectBeginPass(0);
                        }

                        // From here, anti-aliasing follows the series line style. For non-series
                        // items it stays on as set above.
                        if (series != null)
                            this.m_rd.EnableAntiAlias(series.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal);
                        double dMaxAngleRad, dMinAngleRad;
                        // Passing double.MinValue and double.MaxValue as limits takes the item's
                        // whole range.
                        item.GetMinMaxFromAngleRange(out dMinAngleRad, out dMaxAngleRad, double.MinValue, double.MaxValue);
                        double dAngleStart, dAngleEnd;
                        // Only dAngleEnd is used below, as the divisor in the centre-clipping
                        // threshold.
                        axis.GetRenderedRadiusInnerInterval(out dAngleStart, out dAngleEnd);


                        // This hides the body, overlay and title when the item lies wholly in a
                        // clipped centre. For example, with Center clipping, no reversal,
                        // m_dGridDiameterMax 200, dAngleEnd -50 and m_dMaxAmplitude 10, the
                        // threshold is 100 / 50 + 10 = 12, so an item maximum of 11 is hidden.
                        bool inRange = !(item.m_centerClipping == CenterClipping.InnerCircle && !axis.m_bAmplitudeReversed && dMaxAngleRad < axis.m_dMinAmplitude) &&
                         !(item.m_centerClipping == CenterClipping.InnerCircle && axis.m_bAmplitudeReversed && dMinAngleRad > axis.m_dMaxAmplitude) &&
                         !(item.m_centerClipping == CenterClipping.Center && !axis.m_bAmplitudeReversed && dMaxAngleRad < (axis.m_dGridDiameterMax / 2.0d) / -dAngleEnd + axis.m_dMaxAmplitude) &&
                         !(item.m_centerClipping == CenterClipping.Center && axis.m_bAmplitudeReversed && dMinAngleRad > (axis.m_dGridDiameterMax / 2.0d) / dAngleEnd + axis.m_dMinAmplitude);

                        // rboas is drawn while the palette effect may be bound, whereas rboat is
                        // drawn after the effect has ended, in its own colours on top.
                        if (series != null && series.rboas != null && inRange)
                            this.m_rd.DrawWithDrawData(series.rboas);



                        if (intensityGrid != null)
                        {
                            this.m_rd.RenderIntensityPolarDrawData(ref intensityGrid.m_drawData, intensityGrid.m_centerPoint.ToRenderingType(), intensityGrid.m_fStartAngleRad, intensityGrid.m_fAngleInc, (float)intensityGrid.m_dMinRadius, intensityGrid.m_fAmplitudeInc);
                        }

                        if (useMultiColor)
                        {
                            this.m_rd.SetPrimitiveVerticesPalettedByValue(false);
                            this.m_rd.CurrentEffectEndPass();
                            this.m_rd.CurrentEffectEnd();
                        }

                        if (series != null && series.rboat != null && inRange)
                            this.m_rd.DrawWithDrawData(series.rboat);

                        // Anti-aliasing is turned off before the title is queued and is left off
                        // for the next item.
                        this.m_rd.EnableAntiAlias(false);
                        if (item.m_title.m_bVisible && inRange)
                        {

                            if (item.m_title != null)
                                item.m_title.SetNewParent(item);
                            DrawRoundItemTitle(axis, item);
                        }
                        // The changed series or area colour is put back after all draws, so the
                        // highlight blend never stays in the series' stored colour.
                        if (highlighted)
                        {
                            if (item is AreaSeriesPolar)
                                (item as AreaSeriesPolar).rbobc = savedColor;
                            else
                                series.m_lineStyle.m_color = savedColor;
                        }
                        // The stencil is disabled under the same condition that enabled it, so an
                        // unclipped item leaves the stencil state unchanged.
                        if (item.ClipInsideGraph || item.m_centerClipping == CenterClipping.InnerCircle)
                            this.m_rd.DisableStencil();

                        // rbmdm keeps whether this item was drawn with a changed colour. Next
                        // frame this forces the item to be recomputed, so its highlight colours
                        // are dropped once highlighting ends.
                        item.rbmdm = highlighted;
                    }
                }
            }
        }

        /// <summary>
        /// Returns each palette step's m_dMaxValue as a float, in step order, or an empty array for
        /// a null palette. For example, steps with maxima 0.5 and 1.5 give {0.5f, 1.5f}.
        /// </summary>
        private float[] GetPaletteValues(ValueRangePalette palette)
        {
            if (palette == null)
                return new float[0];
            float[] values = new float[palette.rblhf.Count];

            for (int i = 0; i < palette.rblhf.Count; i++)
                values[i] = (float)palette.rblhf[i].m_dMaxValue;

            return values;
        }

        /// <summary>
        /// Renders the sectors. Sectors can be rendered both behind the charts or on top of the series.
        /// </summary>
        /// <param name="behind">True to render the sectors that are behind the series.</param>
        private void DrawPolarSectors(bool behind)
        {
            // Sectors, like series, are drawn per axis, so nothing is drawn without a polar view
            // and axis list.
            if (this.m_viewPolar == null || this.m_viewPolar.m_listAxesPolar == null)
                return;

            // Each sector is matched against every axis and drawn only in the pass for its own
            // axis, so it is drawn at most once per call.
            foreach (AxisPolar axis in this.m_viewPolar.m_listAxesPolar)
            {
                if (this.m_viewPolar.m_listSectors != null)
                {
                    foreach (Sector sector in this.m_viewPolar.m_listSectors)
                    {
                        if (sector == null)
                            continue;
                        sector.SetNewParent(this.m_viewPolar);


                        // A sector with no axis is bound lazily from m_iAssignPolarAxisIndex when
                        // that index is within the axis list. With an out-of-range index it stays
                        // unbound and is never drawn.
                        if (sector.m_axisPolar == null && 0 <= sector.m_iAssignPolarAxisIndex && sector.m_iAssignPolarAxisIndex < this.m_viewPolar.m_listAxesPolar.Count)
                            sector.m_axisPolar = this.m_viewPolar.m_listAxesPolar[sector.m_iAssignPolarAxisIndex];

                        if (sector.m_axisPolar != null && sector.m_axisPolar == axis && sector.m_bVisible && sector.m_bIsBehind == behind)
                        {
                            bool highlighted = false;
                            // A sector in a non-idle interaction state takes the mouse-over slot
                            // only while the slot is empty, so the first such sector keeps it.
                            if (sector.m_interactionState != UserInteractiveObject.InteractionState.Idle && this.m_viewPolar.mibMouseOn.Item == null)
                            {
                                this.m_viewPolar.mibMouseOn.Item = sector;
                            }

                            if (sector.IsHighlighted())
                            {
                                highlighted = true;
                                // Blink blends the fill toward rbiwl, and any other highlighted
                                // mode blends it toward white. The result is stored in the shared
                                // rbiwx fill that both fill paths use for highlighting.
                                if (sector.m_mouseHighlight == Highlight.Blink)
                                {
                                    sector.m_bIsDrawnHighlighted = true;
                                    this.rbiwx.m_color = sector.Fill.m_color.CalculateGradient(this.rbiwl, 50.0d);
                                }
                                else
                                {
                                    sector.m_bIsDrawnHighlighted = true;
                                    this.rbiwx.m_color = sector.Fill.m_color.CalculateGradient(ColorRD.White, 50.0d);
                                }
                            }
                            else
                                sector.m_bIsDrawnHighlighted = false;

                            // Redraw Sector only when there is a reason
                            if (sector.rbmdm || sector.m_bCurrentStateChanged || highlighted)
                                sector.CalcRenderingData();

                            // Rendering data was recomputed just above when rbmdm, a state change
                            // or the highlight required it. The fill and border draw data are then
                            // drawn from what the sector holds.
                            if (sector.m_primitiveFill != null)
                            {
                                // The fast path applies only to a non-bitmap fill with a solid
                                // gradient type. It rewrites vertex colours on every draw, so the
                                // highlight needs no geometry rebuild.
                                bool solidFill = sector.m_fill.m_enumStyle != RectFillStyle.Bitmap &&
                                    sector.m_fill.m_enumGradientFillType == GradientFill.Solid;

                                this.m_rd.EnableAntiAlias(true);

                                // Fast render.
                                if (solidFill)
                                {
                                    if (sector.IsHighlighted())
                                        this.m_rd.ChangeVerticeColors2D(sector.m_primitiveFill, rbiwx.m_color.Color);
                                    else
                                        this.m_rd.ChangeVerticeColors2D(sector.m_primitiveFill, sector.m_fill.m_color.Color);
                                    this.m_rd.DrawWithDrawData(sector.m_primitiveFill);
                                }
                                else
                                {
                                    // For gradient or bitmap fills, the sector shape is stamped
                                    // into the stencil and its bounding box is filled through it.
                                    // The highlight fill is layered over when needed.
                                    this.m_rd.ClearStencil(rbjad, 0);
                                    this.m_rd.DrawDataAsStencil(sector.m_primitiveFill);
                                    // The bounding box is truncated to whole pixels, so 10.7
                                    // becomes 10.
                                    RectangleRD rect = new RectangleRD((float)(int)sector.m_rectBoundingBox.X, (float)(int)sector.m_rectBoundingBox.Y, (float)(int)sector.m_rectBoundingBox.Width, (float)(int)sector.m_rectBoundingBox.Height);

                                    FillShape(sector.m_rectBoundingBox, sector.m_fill, false, rect);
                                    if (sector.IsHighlighted())
                                        FillShape(sector.m_rectBoundingBox, rbiwx, false, rect);

                                    this.m_rd.DisableStencil();
                                }
                            }

                            if (sector.m_primitiveBorder != null)
                            {
                                // Only the border is clipped to the content area with
                                // ClipInsideGraph. The fill above is drawn unclipped.
                                this.m_rd.EnableAntiAlias(sector.m_lineStyleBorder.m_enumAntiAliasing == LineAntialias.Normal);
                                bool clip = sector.ClipInsideGraph;
                                if (clip)
                                {
                                    this.m_viewPolar.MarkContentMaskDirty();
                                    global::ElvaRo.RenderingEngine.DrawData clipGeometry = ViewPolar.GetContentAreaMask(axis, true, false);
                                    this.m_rd.ClearStencil(rbjad, 0);
                                    this.m_rd.DrawDataAsStencil(clipGeometry);
                                }
                                this.m_rd.DrawWithDrawData(sector.m_primitiveBorder);
                                if (clip)
                                    this.m_rd.DisableStencil();
                                this.m_rd.EnableAntiAlias(false);
                            }

                            #region Title

                            PolarSectorTitle title = sector.m_title;

                            double dAngleStart, dAngleEnd;
                            // The sector's minimum and maximum amplitudes are converted at angle
                            // 0, giving (f1, f2) and (f3, f4) for the title visibility test.
                            axis.GetRenderedRadiusInnerInterval(out dAngleStart, out dAngleEnd);
                            float f1, f2, f3, f4;
                            axis.FromPolarCoord(0.0d, sector.m_dMinAmplitude, dAngleStart, dAngleEnd, out f1, out f2, false);
                            axis.FromPolarCoord(0.0d, sector.m_dMaxAmplitude, dAngleStart, dAngleEnd, out f3, out f4, false);


                            // With ClipInsideGraph, the inner-edge point is converted to unit
                            // coordinates: the minimum amplitude normally, or the maximum when the
                            // axis is reversed. A squared length above 1 lies outside the unit
                            // circle and hides the title. For example, (0.8, 0.7) gives 0.64 +
                            // 0.49 = 1.13.
                            bool inRange = !(sector.ClipInsideGraph && !axis.m_bAmplitudeReversed && axis.m_ViewBase.CoordsToUCValue(new PointFloat(f1, f2), false).ToPointFloat_Internal().SqSum() > 1.0d) &&
                              !(sector.ClipInsideGraph && axis.m_bAmplitudeReversed && axis.m_ViewBase.CoordsToUCValue(new PointFloat(f3, f4), false).ToPointFloat_Internal().SqSum() > 1.0d) &&
                                !(sector.CenterClipping == CenterClipping.InnerCircle && !axis.m_bAmplitudeReversed && sector.m_dMaxAmplitude < axis.m_dMinAmplitude) &&
                                !(sector.CenterClipping == CenterClipping.InnerCircle && axis.m_bAmplitudeReversed && sector.m_dMinAmplitude > axis.m_dMaxAmplitude) &&
                                !(sector.CenterClipping == CenterClipping.Center && !axis.m_bAmplitudeReversed && sector.m_dMaxAmplitude < axis.m_dGridDiameterMax / 2.0d / -dAngleEnd + axis.m_dMaxAmplitude) &&
                                !(sector.CenterClipping == CenterClipping.Center && axis.m_bAmplitudeReversed && sector.m_dMinAmplitude > axis.m_dGridDiameterMax / 2.0d / dAngleEnd + axis.m_dMinAmplitude);

                            if (title.m_bVisible && inRange)
                            {
                                // The title is appended to the view's m_listRoundSeriesTitles, and
                                // that whole list, not only this title, is passed to
                                // DrawRotatedStringBatch below.
                                List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> saTextForRender = this.m_viewPolar.m_listRoundSeriesTitles;

                                global::ElvaRo.RenderingDefinitions.SharedFont font = title.m_font;


                                // The text is measured only while the cached rectangle is Empty
                                // and then reused.
                                if (title.m_rectTextMeasured == RectangleRD.Empty)
                                    title.m_rectTextMeasured = rbjbe(title.m_strTitleText, font);

                                // A title dragged by the user takes its position from the axis
                                // instead of the stored sector point.
                                if (title.m_bDraggedByUser)
                                    sector.m_pointTitle = axis.GetTitlePosition(title).ToChartType();


                                global::ElvaRo.RenderingDefinitions.BatchTextDrawItem titleText = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(sector, title, title.m_strTitleText, sector.m_pointTitle.ToRenderingType(), font, title.m_color, global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, title.m_dAngle, ref title.m_rectTextMeasured);

                                // The highlight text colour applies only when this title itself is
                                // under the mouse and its highlight mode is not None.
                                if (this.m_viewPolar.mibMouseOn.Item == title && title.m_mouseHighlight != Highlight.None)
                                    titleText.m_color = rbjwa(title);

                                // Shadow items are added before the text item, so they are drawn
                                // beneath it.
                                saTextForRender.AddRange(title.m_shadow.MakeShadowBatchTextDrawItems(titleText));
                                saTextForRender.Add(titleText);




                                // The background rectangle is centred on the resolved text
                                // position with the measured size. The stored m_rectDraw is
                                // truncated to whole pixels.
                                PointFloat position = rbjol(titleText, this.rbjbe).ToChartType();
                                RectangleRD titleRect = new RectangleRD(position.X - title.m_rectTextMeasured.Width / 2.0f, position.Y - title.m_rectTextMeasured.Height / 2.0f, title.m_rectTextMeasured.Width, title.m_rectTextMeasured.Height);
                                title.m_rectDraw = new RectangleRD((float)(int)titleRect.Left, (float)(int)titleRect.Top, (float)(int)titleRect.Width, (float)(int)titleRect.Height);
                                // The title background and border are filled before the text batch
                                // is drawn, so the text lies on top.
                                FillShape(titleRect, new PointFloat(0.5f, 0.5f), title.m_fill, false, RectangleRD.Empty, title.m_dAngle, title.m_border.m_style, (float)title.m_border.m_dWidth, title.m_border.m_color1, title.m_border.m_color2, false);

                                this.m_rd.DrawRotatedStringBatch(saTextForRender, false);
                            }
                            #endregion

                            #region Clean up
                            // As with series, rbmdm keeps this frame's highlight so the next frame
                            // recomputes the sector once highlighting ends.
                            sector.rbmdm = highlighted;
                            #endregion

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every marker of every axis adds its text items to one list. The list is drawn in one
        /// batch and each item is then disposed.
        /// </summary>
        private void DrawPolarChartAxisEventMarkers()
        {
            // Only the axis list is checked here. m_listEventMarkers is iterated directly.
            if (this.m_viewPolar.m_listAxesPolar == null)
                return;

            List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> texts = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
            for (int axisIndex = 0; axisIndex < this.m_viewPolar.m_listAxesPolar.Count; axisIndex++)
            {
                AxisPolar axis = this.m_viewPolar.m_listAxesPolar[axisIndex];

                foreach (PolarEventMarker marker in this.m_viewPolar.m_listEventMarkers)
                {
                    if (marker != null)
                        marker.SetNewParent(this.m_viewPolar);
                    if (marker.m_axisPolar == axis && marker.m_bVisible)
                    {
                        // Each marker fills its own list, which is then appended to the shared
                        // batch.
                        List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> markerTexts = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
                        this.DrawPolarChartAxisEventMarker(marker, markerTexts);
                        texts.AddRange(markerTexts);
                    }
                }
            }
            // The batch is drawn only when it holds text, but every text item is disposed in any
            // case.
            if (texts.Count > 0)
                this.m_rd.DrawRotatedStringBatch(texts, false);
            foreach (global::ElvaRo.RenderingDefinitions.BatchTextDrawItem text in texts)
                text.Dispose();
        }

        private void DrawPolarChartAxisEventMarker(ElvaRo.WPF.Charting.EventMarkers.PolarEventMarker marker, List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> texts)
        {
            // A marker without an axis draws nothing. Its angle is converted from radians to
            // degrees for FromPolarCoord, and m_offset is added after the conversion.
            AxisPolar axis = marker.m_axisPolar;
            if (axis != null)
            {
                PointFloat location;
                double dAngleStart, dAngleEnd;
                axis.GetRenderedRadiusInnerInterval(out dAngleStart, out dAngleEnd);
                float f1, f2;
                axis.FromPolarCoord(marker.m_dAngle.RadToDeg(), marker.m_dAmplitude, dAngleStart, dAngleEnd, out f1, out f2, false);
                location.X = f1;
                location.Y = f2;
                PointFloat position = location + marker.m_offset.ToPF().ToChartType();


                // The unit-circle test uses the final position including the offset, whereas the
                // centre-clipping tests use the marker's amplitude.
                bool visible = !(marker.ClipInsideGraph && axis.m_ViewBase.CoordsToUCValue(position, false).ToPointFloat_Internal().SqSum() > 1.0d) &&
                    !(marker.m_CenterClipping == CenterClipping.InnerCircle && !axis.m_bAmplitudeReversed && marker.m_dAmplitude < axis.m_dMinAmplitude) &&
                    !(marker.m_CenterClipping == CenterClipping.InnerCircle && axis.m_bAmplitudeReversed && marker.m_dAmplitude > axis.m_dMaxAmplitude) &&
                    !(marker.m_CenterClipping == CenterClipping.Center && !axis.m_bAmplitudeReversed && marker.m_dAmplitude < axis.m_dGridDiameterMax / 2.0d / -dAngleEnd + axis.m_dMaxAmplitude) &&
                    !(marker.m_CenterClipping == CenterClipping.Center && axis.m_bAmplitudeReversed && marker.m_dAmplitude > axis.m_dGridDiameterMax / 2.0d / dAngleEnd + axis.m_dMinAmplitude);

                if (visible)
                {
                    // After rendering, the page-0 symbol rectangle's X and Y are stored truncated
                    // to whole numbers in m_iX and m_iY.
                    this.RenderEventMarker<PointShapeStyle>(position.X, position.Y, marker, 0, ref texts, false, true, null);
                    marker.m_iX = (int)marker.m_rectSymbolPage0.X;
                    marker.m_iY = (int)marker.m_rectSymbolPage0.Y;
                }
            }
        }

        private void DrawAnnotationsPolar()
        {
            // Only annotations with a polar axis are drawn. Their text is gathered into one list,
            // which is drawn in one batch even when empty.
            if (this.m_viewPolar.m_listAnnotations == null)
                return;

            List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> texts = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
            foreach (AnnotationBase annotation in this.m_viewPolar.m_listAnnotations)
            {
                if (annotation != null)
                    annotation.SetNewParent(this.m_viewPolar);
                if (annotation.m_bVisible && annotation.m_axisPolar != null)
                    this.DrawAnnotation(annotation, ref texts);
            }
            this.m_rd.DrawRotatedStringBatch(texts, false);
        }

        #endregion
    }
}
