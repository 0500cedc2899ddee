/*
 * Computes draw-time data for the 3D chart view and its legend boxes, and issues the matching
 * renderer calls. LayoutBarSeries3D resets the shared bar totals in m_view3D.m_barViewOptions and
 * calls ibiqg to put visible bar values into groups keyed by value index or by X. It then writes
 * stacking and grouping offsets back onto each BarSeriesValue3D. Legend boxes must pass through
 * LayoutLegendBox before DrawLegendBoxEntries, because the drawing step reads the natnk layout
 * object and the scaled spacing fields that the layout step fills in. Title and legend drawing
 * change m_rd state such as the clip rectangle and depth settings, and they restore or re-prepare
 * that state before returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.WinForms.Charting.Series3D;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        #region Private 3D-Engine functions

        /// <summary>
        /// Returns a material for a mesh model. When the model is the view's highlighted item and
        /// its highlight mode is not None, the result is a new Material instance, so the caller's
        /// material is never modified. Otherwise the very same instance is returned.
        /// </summary>
        private RenderingEngine.RenderingEngineBase.Material GetHighlightedMaterial(RenderingEngine.RenderingEngineBase.Material material,
            MeshModel model)
        {
            // Both conditions must hold: the model must be the item recorded as highlighted by the
            // mouse, and its own highlight setting must be something other than None. Any other
            // mode keeps the material's own emissive colour as the blend target.
            if (m_view3D.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem == model && model.m_mouseHighlight != Highlight.None)
            {
                var highlightColor = material.m_emissiveColor;
                if (model.m_mouseHighlight == Highlight.Blink)
                {
                    // In Blink mode the target colour is taken from lmtby, and lmtcq is
                    // incremented on every call that reaches this branch. If a highlighted model
                    // requests its material several times in one frame, the counter advances
                    // several times.
                    lmtcq++;
                    highlightColor = lmtby;
                }
                else if (model.m_mouseHighlight == Highlight.Simple)
                {
                    highlightColor = ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient);
                }

                // Only the emissive colour changes. It is blended from the original emissive
                // colour toward the chosen highlight colour using a factor of 50. The ambient
                // colour, diffuse colour, specular colour and specular power are copied unchanged.
                var highlighted = new RenderingEngine.RenderingEngineBase.Material();
                highlighted.m_ambientColor = material.m_ambientColor;
                highlighted.m_diffuseColor = material.m_diffuseColor;
                highlighted.m_emissiveColor = material.m_emissiveColor.CalculateGradient(highlightColor, 50d);
                highlighted.m_fSpecularPower = material.m_fSpecularPower;
                highlighted.m_specularColor = material.m_specularColor;
                return highlighted;
            }

            return material;
        }

        /// <summary>
        /// Draws a 3D series title as a filled, bordered box with rotated, shadowed text, centred
        /// on the given screen position. It also records the box's pixel bounds in m_rectDraw,
        /// where other code that reads that field can find them. Afterwards it puts the renderer
        /// back into 3D mode.
        /// </summary>
        private void DrawSeriesTitle3D(PointFloat position, SeriesTitle3DBase title)
        {
            // The text size is measured with lmtgt only while m_rectText is still Empty. Once
            // measured, the size is cached on the title and reused by every later call until
            // something resets the field to Empty.
            if (title.m_rectText == RectangleRD.Empty)
            {
                title.m_rectText =
                    lmtgt.Invoke(title.m_strTitleText, title.m_font);
            }

            var texts = new List<BatchTextDrawItem>();

            RenderingDefinitions.PointFloat textPosition = new RenderingDefinitions.PointFloat(position.X, position.Y);
            // m_rectText is passed by reference, so the draw item and the title share one size
            // field.
            BatchTextDrawItem text = new BatchTextDrawItem(title, title,
                title.m_strTitleText, textPosition,
                title.m_font,
                title.m_color, ElvaRo.RenderingDefinitions.Alignment.Center, ElvaRo.RenderingDefinitions.Alignment.Center,
                title.m_dAngle, ref title.m_rectText);

            // The highlight colour from ibivs replaces the text colour only when this title is the
            // highlighted item recorded on lmtbs and its highlight mode is not None.
            if (title == lmtbs.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem &&
                title.m_mouseHighlight != Highlight.None)
            {
                text.m_color = ibivs(title);
            }

            // The shadow items are added before the main text item, so the batch draws them first.
            texts.AddRange(title.m_shadow.CreateShadowStackItems(text));
            texts.Add(text);

            // The box is centred on the point that ibimb returns for the text item. For example, a
            // centre of (200, 100) with an 80 by 20 text size gives bounds of X=160, Y=90, W=80,
            // H=20.
            ElvaRo.RenderingDefinitions.PointFloat center = ibimb(text, lmtgt);

            RectangleRD bounds = new RectangleRD(
                center.X - title.m_rectText.Width / 2f,
                center.Y - title.m_rectText.Height / 2f, title.m_rectText.Width,
                title.m_rectText.Height);

            // Each bounds value is cast to an integer, which truncates the fraction. For example,
            // 159.7 is stored as 159.
            title.m_rectDraw.X = (int) bounds.Location.X;
            title.m_rectDraw.Y = (int) bounds.Location.Y;
            title.m_rectDraw.Width = (int) bounds.Size.Width;
            title.m_rectDraw.Height = (int) bounds.Size.Height;

            // The XY drawing setup is initialised only when GetDirectX reports 11. Any other value
            // skips this step.
            if (m_rd.GetDirectX() == 11)
            {
                m_rd.InitializeXYDraw();
            }

            // The background rectangle is drawn before the text batch, so the text lands on top of
            // the fill and border. The 0.5, 0.5 origin argument makes the box rotate around its
            // middle by the title angle.
            m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ZBufferType.UseZBuffer);

            DrawRect(bounds, new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f),
                title.m_fill, false, RectangleRD.Empty,
                title.m_dAngle, title.m_border.m_style,
                (float) title.m_border.m_dWidth,
                title.m_border.m_color1, title.m_border.m_color2, false, false);

            m_rd.DrawRotatedStringBatch(texts, false);

            // Depth writing is switched back on, and PrepareFor3D restores the 3D pipeline with
            // the view's flat-shading setting. Mesh drawing that follows this call relies on that
            // restored state.
            m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZWriteEnable, true);

            m_rd.PrepareFor3D(m_view3D.m_bUseFlatShading);
        }

        /// <summary>
        /// Pushes depth-fade parameters into the currently loaded effect. The span passed runs from
        /// minus half the view depth to plus half the view depth. The gradient start is 1 -
        /// m_dFadeAway/100, clamped to the range 0 to 1. For example, m_dFadeAway = 30 gives 0.7,
        /// and 150 gives -0.5, which is clamped to 0. A fade-away value of zero or below leaves the
        /// effect disabled, and the gradient start is then sent as 1.
        /// </summary>
        private void SetSurfaceDepthFade(SurfaceSeries3DBase series)
        {
            bool IsFadeAwayEffectEnabled = false;
            float FadeAwayGradientStart = 0;
            
            if (series.m_dFadeAway > 0)
            {
                IsFadeAwayEffectEnabled = true;
                FadeAwayGradientStart = 1 - (float)series.m_dFadeAway / 100;
                if (FadeAwayGradientStart > 1)
                    FadeAwayGradientStart = 1;
                if (FadeAwayGradientStart < 0)
                    FadeAwayGradientStart = 0;
            }

            // Nothing is set when no effect is loaded. Both branches write the same four
            // parameters and then commit. They differ only in the last value: the computed
            // gradient start, or a fixed 1.
            if (m_rd.CurrentEffectLoaded())
            {
                if (IsFadeAwayEffectEnabled)
                {
                    m_rd.CurrentEffectSetValue(gtbbp.ljpln(84889),
                        (float) (-m_view3D.m_dimensions.m_dDepth / 2.0d));
                    m_rd.CurrentEffectSetValue(gtbbp.ljpln(84868), 1f);
                    m_rd.CurrentEffectSetValue(gtbbp.ljpln(84979),
                        (float) (m_view3D.m_dimensions.m_dDepth / 2.0d));
                    m_rd.CurrentEffectSetValue(gtbbp.ljpln(84990),
                        FadeAwayGradientStart);
                    m_rd.CurrentEffectCommitChanges();
                }
                else
                {
                    m_rd.CurrentEffectSetValue(gtbbp.ljpln(84889),
                        (float) (-m_view3D.m_dimensions.m_dDepth / 2.0d));
                    m_rd.CurrentEffectSetValue(gtbbp.ljpln(84868), 1f);
                    m_rd.CurrentEffectSetValue(gtbbp.ljpln(84979),
                        (float) (m_view3D.m_dimensions.m_dDepth / 2.0d));
                    m_rd.CurrentEffectSetValue(gtbbp.ljpln(84990), 1f);
                    m_rd.CurrentEffectCommitChanges();
                }
            }
        }

        /// <summary>
        /// Rebuilds the shared bar layout totals from the visible series. It then assigns per-value
        /// drawing data according to the view's grouping mode. For an empty list it returns at
        /// once, and the totals keep whatever values the previous layout left.
        /// </summary>
        private void LayoutBarSeries3D(
            List<BarSeries3D> barSeries)
        {
            if (barSeries.Count < 1)
            {
                return;
            }

            List<gtayi> groups = null;
            // The five totals are cleared before accumulating, so repeated layouts do not add to
            // stale sums.
            m_view3D.m_barViewOptions.m_iBarSeriesVisibleCount = 0;
            m_view3D.m_barViewOptions.m_iBarSeriesMaxValueCount = 0;
            m_view3D.m_barViewOptions.m_dBarSeriesTotalWidth = 0.0d;
            m_view3D.m_barViewOptions.m_dBarSeriesTotalBarCount = 0.0d;
            m_view3D.m_barViewOptions.m_dBarSeriesTotalBarGapCount = 0.0d;

            foreach (BarSeries3D series3DT in barSeries)
            {
                if (series3DT.m_bVisible)
                {
                    series3DT?.ChangeParentChartNode(m_view3D);

                    m_view3D.m_barViewOptions.m_iBarSeriesVisibleCount++;
                    // The width of one series is its bars plus the gaps between them. For example,
                    // a bar width of 10, 5 points and a spacing of 2 give 10*5 + 4*2 = 58. These
                    // widths are summed over all visible series.
                    m_view3D.m_barViewOptions.m_dBarSeriesTotalWidth += series3DT.m_dBarWidth *
                                                                        series3DT.m_iActualPointCount +
                                                                        (series3DT.m_iActualPointCount - 1f) *
                                                                        m_view3D.m_barViewOptions.m_dBarSpacing;
                    m_view3D.m_barViewOptions.m_dBarSeriesTotalBarCount += series3DT.m_iActualPointCount;
                    if (m_view3D.m_barViewOptions.m_iBarSeriesMaxValueCount < series3DT.m_iActualPointCount)
                    {
                        m_view3D.m_barViewOptions.m_iBarSeriesMaxValueCount = series3DT.m_iActualPointCount;
                    }
                }
            }

            
            switch (m_view3D.m_barViewOptions.m_enumViewGrouping)
            {
                case BarViewGrouping3D.GroupedIndexedFitWidth:
                case BarViewGrouping3D.GroupedIndexed:
                case BarViewGrouping3D.GroupedByXValue:
                {
                    // In the grouped modes, bars of different series that share a group sit side
                    // by side. Each value's m_dDrawGroupIndex becomes its position inside its
                    // group, and its draw start Y is reset to 0. Each group adds members minus one
                    // to the total gap count.
                    groups = ibiqg(barSeries);
                    int count = groups.Count;

                    for (int i = 0; i < count; i++)
                    {
                        double xSum = 0.0d;

                        m_view3D.m_barViewOptions.m_dBarSeriesTotalBarGapCount += groups[i].vxcvl.Count - 1;
                        int iDataCount = groups[i].vxcvl.Count;
                        for (int valueIndex = 0; valueIndex < iDataCount; valueIndex++)
                        {
                            xSum += groups[i].vxcvk;
                            BarSeriesValue3D barValue = groups[i].vxcvl[valueIndex];

                            barValue.m_dDrawGroupIndex = valueIndex;
                            barValue.m_dDrawStartY = 0.0d;
                        }

                        // ibiqg never returns an empty group: the indexed modes drop empty groups,
                        // and the X-value modes create each group with one member. So iDataCount
                        // is at least 1 here. The group key is replaced by the mean of the key,
                        // which is summed once per member.
                        groups[i].vxcvk = xSum / iDataCount;
                    }
                }
                    break;

                // In the stacked modes, each value starts where the previous member of its group
                // ended. For example, Y values 3, 5 and 2 get start Ys of 0, 3 and 8. Negative
                // values reduce the running sum. All members share group index 0.
                case BarViewGrouping3D.StackedIndexed:
                case BarViewGrouping3D.StackedByXValue:
                {
                    groups = ibiqg(barSeries);
                    int count = groups.Count;

                    for (int i = 0; i < count; i++)
                    {
                        double dval = 0.0d;
                        int iDataCount = groups[i].vxcvl.Count;
                        for (int valueIndex = 0; valueIndex < iDataCount; valueIndex++)
                        {
                            BarSeriesValue3D barValue = groups[i].vxcvl[valueIndex];

                            barValue.m_dDrawStartY = dval;
                            barValue.m_dDrawGroupIndex = 0.0d;

                            dval += barValue.Y;
                        }
                    }

                    break;
                }

                // This mode computes the same running start Y as the stacked modes. Unlike them,
                // it leaves m_dDrawGroupIndex as it was.
                case BarViewGrouping3D.StackedStretchedToSum:
                {
                    groups = ibiqg(barSeries);
                    int count = groups.Count;

                    for (int i = 0; i < count; i++)
                    {
                        double dval = 0.0d;

                        int iDataCount = groups[i].vxcvl.Count;
                        for (int valueIndex = 0; valueIndex < iDataCount; valueIndex++)
                        {
                            BarSeriesValue3D barValue = groups[i].vxcvl[valueIndex];

                            barValue.m_dDrawStartY = dval;

                            dval += barValue.Y;
                        }
                    }

                    break;
                }

                // Manhattan mode builds no groups. Each visible series gets a consecutive nauna
                // index in list order, and hidden series are skipped. For example, visible,
                // hidden, visible gives 0 and 1.
                case BarViewGrouping3D.Manhattan:
                {
                    int mancount = 0;
                    int count = barSeries.Count;

                    for (int i = 0; i < count; i++)
                    {
                        if (barSeries[i].m_bVisible)
                        {
                            barSeries[i].nauna = mancount++;
                        }
                    }

                    break;
                }
            }
        }
        /// <summary>
        /// Builds the bar groups for the current grouping mode. As it goes, it writes
        /// back-references (m_status), cumulative in-group widths, the sums of absolute Y values
        /// and the total widths. Only visible series contribute values.
        /// </summary>
        internal List<gtayi> ibiqg(List<BarSeries3D> barSeries)
        {
            List<gtayi> groups = new List<gtayi>();

            // The group count is bounded by the longest m_aValues array among visible series. The
            // per-series loops below stop at m_iActualPointCount instead.
            int maxValuesCount = 0;
            int i;
            foreach (BarSeries3D series3DT in barSeries)
            {
                if (series3DT.m_bVisible && series3DT.m_aValues != null)
                {
                    maxValuesCount = maxValuesCount < series3DT.m_aValues.Length
                        ? series3DT.m_aValues.Length
                        : maxValuesCount;
                }
            }

            int j;
            double barOffset;
            switch (m_view3D.m_barViewOptions.m_enumViewGrouping)
            {
                case BarViewGrouping3D.StackedIndexed:
                case BarViewGrouping3D.StackedStretchedToSum:
                case BarViewGrouping3D.GroupedIndexedFitWidth:
                case BarViewGrouping3D.GroupedIndexed:
                {
                    // Indexed modes create one candidate group per value index j, holding the j-th
                    // value of every visible series that has that many points. i counts only the
                    // groups actually kept, so the group keys stay dense: 0, 1, 2 and so on.
                    i = 0;

                    for (j = 0, barOffset = 0.0d; j < maxValuesCount; j++)
                    {
                        gtayi group = new gtayi();
                        double offset = 0.0d;

                        int seriesCount = barSeries.Count;
                        for (int seriesIndex = 0; seriesIndex < seriesCount; seriesIndex++)
                        {
                            if (!barSeries[seriesIndex].m_bVisible || j >= barSeries[seriesIndex].m_iActualPointCount)
                            {
                                continue;
                            }

                            group.vxcvk = i;

                            offset += barSeries[seriesIndex].m_dBarWidth / 2.0d;
                            // A value's m_dDrawCumulativeGroupWidth is the sum of the bar widths
                            // of the members added before it. For example, widths of 4, 6 and 5
                            // give 0, 4 and 10. barOffset is reset after each kept group, and it
                            // stays 0 when a group is empty.
                            barSeries[seriesIndex].m_aValues[j].m_dDrawCumulativeGroupWidth = barOffset;
                            group.vxcvm +=
                                Math.Abs(barSeries[seriesIndex].m_aValues[j].Y);
                            group.vxcvl.Add(barSeries[seriesIndex].m_aValues[j]);
                            group.vxcvn += barSeries[seriesIndex].m_dBarWidth;
                            barSeries[seriesIndex].m_aValues[j].m_status = group;
                            offset += barSeries[seriesIndex].m_dBarWidth / 2.0d +
                                      m_view3D.m_barViewOptions.m_dBarSpacing;

                            barOffset += barSeries[seriesIndex].m_dBarWidth;
                        }

                        // A value index where no visible series has a point yields no group, and i
                        // is not advanced.
                        if (0 >= group.vxcvl.Count)
                        {
                            continue;
                        }

                        groups.Add(group);
                        i++;
                        barOffset = 0.0d;
                    }

                    break;
                }

                case BarViewGrouping3D.StackedByXValue:
                case BarViewGrouping3D.GroupedByXValue:
                {
                    // X-value modes group values whose X matches an existing group key exactly,
                    // and only the first matching group is used. Members appear in series order,
                    // then point order. Each lookup scans every group created so far, so the cost
                    // grows with points times groups.
                    for (i = 0; i < barSeries.Count; i++)
                    {
                        if (barSeries[i].m_bVisible)
                        {
                            double offset = 0.0d;

                            for (j = 0; j < barSeries[i].m_iActualPointCount; j++)
                            {
                                bool found = false;
                                foreach (gtayi group in groups.Where(candidate => candidate.vxcvk == barSeries[i].m_aValues[j].X))
                                {
                                    found = true;
                                    offset += barSeries[i].m_dBarWidth / 2.0d;

                                    group.vxcvm +=
                                        Math.Abs(barSeries[i].m_aValues[j].Y);

                                    // The group index is the member's position at the moment it
                                    // joins, starting at 0 for the value that created the group.
                                    barSeries[i].m_aValues[j].m_dDrawGroupIndex = group.vxcvl.Count;
                                    barSeries[i].m_aValues[j].m_series = barSeries[i];
                                    group.vxcvl.Add(barSeries[i].m_aValues[j]);
                                    group.vxcvn += barSeries[i].m_dBarWidth;
                                    barSeries[i].m_aValues[j].m_status = group;
                                    offset += barSeries[i].m_dBarWidth / 2.0d +
                                              m_view3D.m_barViewOptions.m_dBarSpacing;
                                    break;
                                }

                                if (found)
                                {
                                    continue;
                                }

                                // When no group matches, a new group is created with this value as
                                // its first member, keyed by the value's X.
                                gtayi newGroup = new gtayi();
                                barSeries[i].m_aValues[j].m_dDrawGroupIndex = 0;
                                barSeries[i].m_aValues[j].m_series = barSeries[i];
                                newGroup.vxcvk = barSeries[i].m_aValues[j].X;
                                newGroup.vxcvm =
                                    Math.Abs(barSeries[i].m_aValues[j].Y);
                                newGroup.vxcvl.Add(barSeries[i].m_aValues[j]);
                                newGroup.vxcvn = barSeries[i].m_dBarWidth;

                                barSeries[i].m_aValues[j].m_status = newGroup;
                                groups.Add(newGroup);
                            }
                        }
                    }

                    // Cumulative widths are computed in a second pass, once every group holds all
                    // of its members. Members from different series join groups in interleaved
                    // order, so the offsets cannot be known during the first pass. j is reused
                    // here as the group count.
                    j = groups.Count;
                    for (i = 0; i < j; i++)
                    {
                        var current = groups[i];
                        barOffset = 0.0d;

                        var count2 = current.vxcvl.Count;
                        for (int seriesIndex = 0; seriesIndex < count2; seriesIndex++)
                        {
                            current.vxcvl[seriesIndex].m_dDrawCumulativeGroupWidth = barOffset;
                            barOffset += current.vxcvl[seriesIndex].m_series.m_dBarWidth;
                        }
                    }

                    break;
                }
            }

            return groups;
        }

        /// <summary>
        /// True for grid and mesh surfaces set to Wireframe or Dots, and for waterfalls set to
        /// Wireframe. Any other series type returns false.
        /// </summary>
        private bool IsPlainWireframeMode(SurfaceSeries3DBase series)
        {
            if (series is SurfaceGridSeries3D)
            {
                SurfaceWireframeType3D m_wireframeType =
                    (series as SurfaceGridSeries3D).m_wireframeType;
                if (m_wireframeType == SurfaceWireframeType3D.Wireframe ||
                    m_wireframeType == SurfaceWireframeType3D.Dots)
                {
                    return true;
                }
            }
            else if (series is SurfaceMeshSeries3D)
            {
                SurfaceWireframeType3D m_wireframeType2 =
                    (series as SurfaceMeshSeries3D).m_wireframeType;
                if (m_wireframeType2 == SurfaceWireframeType3D.Wireframe ||
                    m_wireframeType2 == SurfaceWireframeType3D.Dots)
                {
                    return true;
                }
            }
            else if (series is WaterfallSeries3D &&
                     (series as WaterfallSeries3D).m_wireframeStyle ==
                     WaterfallWireframeType.Wireframe)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True for grid and mesh surfaces set to the source-point-coloured wireframe or dots type,
        /// and for waterfalls set to the source-point-coloured wireframe style.
        /// </summary>
        private bool IsSourcePointColoredWireframeMode(SurfaceSeries3DBase series)
        {
            if (series is SurfaceGridSeries3D)
            {
                SurfaceWireframeType3D m_wireframeType =
                    (series as SurfaceGridSeries3D).m_wireframeType;
                if (m_wireframeType ==
                    SurfaceWireframeType3D.WireframeSourcePointColored ||
                    m_wireframeType ==
                    SurfaceWireframeType3D.DotsSourcePointColored)
                {
                    return true;
                }
            }
            else if (series is SurfaceMeshSeries3D)
            {
                SurfaceWireframeType3D m_wireframeType2 =
                    (series as SurfaceMeshSeries3D).m_wireframeType;
                if (m_wireframeType2 == SurfaceWireframeType3D.WireframeSourcePointColored ||
                    m_wireframeType2 == SurfaceWireframeType3D.DotsSourcePointColored)
                {
                    return true;
                }
            }
            else if (series is WaterfallSeries3D &&
                     (series as WaterfallSeries3D).m_wireframeStyle ==
                     WaterfallWireframeType.WireframeSourcePointColored)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True for grid and mesh surfaces set to the by-Y paletted wireframe or dots type, and for
        /// waterfalls set to the by-Y paletted wireframe style.
        /// </summary>
        private bool IsPalettedByYWireframeMode(SurfaceSeries3DBase series)
        {
            if (series is SurfaceGridSeries3D)
            {
                SurfaceWireframeType3D m_wireframeType =
                    (series as SurfaceGridSeries3D).m_wireframeType;
                if (m_wireframeType == SurfaceWireframeType3D.WireframePalettedByY ||
                    m_wireframeType == SurfaceWireframeType3D.DotsPalettedByY)
                {
                    return true;
                }
            }
            else if (series is SurfaceMeshSeries3D)
            {
                SurfaceWireframeType3D m_wireframeType2 =
                    (series as SurfaceMeshSeries3D).m_wireframeType;
                if (m_wireframeType2 == SurfaceWireframeType3D.WireframePalettedByY ||
                    m_wireframeType2 == SurfaceWireframeType3D.DotsPalettedByY)
                {
                    return true;
                }
            }
            else if (series is WaterfallSeries3D &&
                     (series as WaterfallSeries3D).m_wireframeStyle ==
                     WaterfallWireframeType.WireframePalettedByY)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True for grid and mesh surfaces set to the by-value paletted wireframe or dots type, and
        /// for waterfalls set to the by-value paletted wireframe style.
        /// </summary>
        private bool IsPalettedByValueWireframeMode(SurfaceSeries3DBase series)
        {
            if (series is SurfaceGridSeries3D)
            {
                SurfaceWireframeType3D m_wireframeType =
                    (series as SurfaceGridSeries3D).m_wireframeType;
                if (m_wireframeType == SurfaceWireframeType3D.WireframePalettedByValue ||
                    m_wireframeType == SurfaceWireframeType3D.DotsPalettedByValue)
                {
                    return true;
                }
            }
            else if (series is SurfaceMeshSeries3D)
            {
                SurfaceWireframeType3D m_wireframeType2 =
                    (series as SurfaceMeshSeries3D).m_wireframeType;
                if (m_wireframeType2 == SurfaceWireframeType3D.WireframePalettedByValue ||
                    m_wireframeType2 == SurfaceWireframeType3D.DotsPalettedByValue)
                {
                    return true;
                }
            }
            else if (series is WaterfallSeries3D &&
                     (series as WaterfallSeries3D).m_wireframeStyle ==
                     WaterfallWireframeType.WireframePalettedByValue)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True only for grid or mesh surfaces whose wireframe type is one of the four Dots
        /// variants. Waterfall series never return true here.
        /// </summary>
        private bool IsDotsMode(SurfaceSeries3DBase series)
        {
            if (series is SurfaceGridSeries3D)
            {
                SurfaceWireframeType3D m_wireframeType =
                    (series as SurfaceGridSeries3D).m_wireframeType;
                if (m_wireframeType == SurfaceWireframeType3D.Dots ||
                    m_wireframeType == SurfaceWireframeType3D.DotsPalettedByY ||
                    m_wireframeType == SurfaceWireframeType3D.DotsPalettedByValue ||
                    m_wireframeType == SurfaceWireframeType3D.DotsSourcePointColored)
                {
                    return true;
                }
            }
            else if (series is SurfaceMeshSeries3D)
            {
                SurfaceWireframeType3D m_wireframeType2 =
                    (series as SurfaceMeshSeries3D).m_wireframeType;
                if (m_wireframeType2 == SurfaceWireframeType3D.Dots ||
                    m_wireframeType2 == SurfaceWireframeType3D.DotsPalettedByY ||
                    m_wireframeType2 == SurfaceWireframeType3D.DotsPalettedByValue ||
                    m_wireframeType2 == SurfaceWireframeType3D.DotsSourcePointColored)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The specular and lighting render states always switch together, and the shader switch is
        /// given the opposite value.
        /// </summary>
        private void SetLightingEnabled(bool enable)
        {
            m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, enable);
            m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.Lighting, enable);
            SetShaderSwitch(!enable);
        }

        /// <summary>
        /// Recomputes the legend box's pixel spacing values and creates its natnk layout object if
        /// it does not yet exist. It then asks m_legendBoxLayoutCalculator to measure the box.
        /// DrawLegendBoxEntries reads the values set here. Hidden boxes are skipped entirely.
        /// </summary>
        private void LayoutLegendBox(
            LegendBoxBase legendBox,
            ViewBase view, int index, int offset,
            bool useSecondaryRenderer)
        {
            if (!legendBox.m_bVisible)
            {
                return;
            }

            legendBox.ChangeParentChartNode(view);

            // When the chart is master-slave, the divisor equals lmtfy, so the gap and checkbox
            // size keep their base values. In that case the nvjhu, nvjhv and nvjht values are
            // divided by lmtfy. For example, a gap of 4 with lmtfy 1.5 gives 6 normally and 4 for
            // master-slave.
            float scaleDivisor = legendBox.IsChartMasterSlave() ? lmtfy : 1f;

            legendBox.natmf =
                MathRoutines.RoundToInt(legendBox.m_dVerticalTitlesGapUI * lmtfy / scaleDivisor);
            // The title gap may be negative but not below -8.
            if (legendBox.natmf < -8)
            {
                legendBox.natmf = -8;
            }

            legendBox.nvjij =
                MathRoutines.RoundToInt(legendBox.m_iLegendBoxCheckBoxSizeBase * lmtfy / scaleDivisor);
            legendBox.natms = MathRoutines.RoundToInt(legendBox.nvjhu / scaleDivisor);

            // natmt is one less than its scaled source value.
            legendBox.natmt =
                MathRoutines.RoundToInt(legendBox.nvjhv / scaleDivisor) - 1;

            legendBox.natmp =
                MathRoutines.RoundToInt(legendBox.nvjht / scaleDivisor);

            
            // A negative checkbox size is clamped to 0.
            if (legendBox.nvjij < 0)
            {
                legendBox.nvjij = 0;
            }

            // With the secondary renderer, four of the box's members are passed to lmtlq.dycmk
            // before any measuring takes place.
            if (useSecondaryRenderer)
            {
                lmtlq.dycmk(legendBox.natmm);
                lmtlq.dycmk(legendBox.nvjip);
                lmtlq.dycmk(legendBox.nvjir);
                lmtlq.dycmk(legendBox.nvjiq);
            }

            // The layout object is created only when natnk is null. Later calls reuse it, along
            // with the text height measured at that first creation.
            if (legendBox.natnk == null)
            {
                var width = global::LegendBoxLayout.MeasureTextHeight(legendBox.nvjip, lmtgu);
                legendBox.natnk =
                    new global::LegendBoxLayout(legendBox, index, lmtgu, width);
            }

            m_legendBoxLayoutCalculator.MeasureLegendBox(lmtgu, lmtct, lmtcs, index, view, legendBox, offset);
        }

        /// <summary>
        /// Draws the legend box entries and clips them to the legend area. natnk must already
        /// exist, which LayoutLegendBox ensures.
        /// </summary>
        private void DrawLegendBoxEntries(
            LegendBoxBase legendBox, ViewBase view,
            int index = 0,
            bool useSecondaryRenderer = false)
        {
            if (!legendBox.m_bVisible)
            {
                return;
            }

            // The current scissor rectangle is saved so it can be restored after the entries are
            // drawn with the legend's own clip rectangle.
            RectangleRD rctStateScissor;
            if (useSecondaryRenderer)
            {
                rctStateScissor = lmtlq.dyckz();
            }
            else
            {
                rctStateScissor = m_rd.GetClipRect();
            }

            legendBox.ChangeParentChartNode(view);

            int left = legendBox.natnk.MarginLeft;
            int top = legendBox.natnk.MarginTop;
            List<LegendItemGroup> groups =
                view.wsnvz(index);
            // When there are no groups, the method returns before the legend background is drawn.
            if (groups == null || groups.Count == 0)
            {
                return;
            }

            List<gtayc> titleEntries = new List<gtayc>();
            List<ILegendBoxItem> items = new List<ILegendBoxItem>();
            bool renderWithScale = false;
            int groupTitleCount = 0;
            foreach (LegendItemGroup current in groups)
            {
                if (current.Items.Count < 1)
                {
                    continue;
                }

                // titleEntries holds group titles and item texts in display order, while items
                // holds only the items. For example, a group with Kind 1, title T and items a and
                // b gives entries [T, a, b] and items [a, b]. Groups with Kind 0 add no title
                // entry, and empty groups add nothing.
                if (current.Kind != 0)
                {
                    titleEntries.Add(new gtayc(current.Title,
                        RectangleRD.Empty, true));
                    groupTitleCount++;
                }

                for (int i = 0; i < current.Items.Count; i++)
                {
                    ILegendBoxItem legendItem = current.Items[i];
                    // Scale mode is turned on for the whole box if any item renders with a scale
                    // and the box's intensity scales are visible.
                    renderWithScale |= legendItem.RenderWithScale && legendBox.GetLegendBoxIntensityScales().m_bVisible;
                    titleEntries.Add(new gtayc(
                        legendItem.Title.m_strTitleText,
                        RectangleRD.Empty, false));
                    items.Add(legendItem);
                }
            }

            // fontHeight comes from GetScaledPadding and serves as the padding unit for the
            // offsets below.
            int fontHeight = GetScaledPadding();

            DrawLegendBox(legendBox, left, top, legendBox.natnk.MarginRight, legendBox.natnk.MarginBottom,
                fontHeight, useSecondaryRenderer);

            if (titleEntries.Count < 1 &&
                items.Count < 1)
            {
                return;
            }

            // An outer border moves the content origin inward by the border width on the left and
            // top.
            if (legendBox.m_borderType == BorderType.Outer)
            {
                left += legendBox.m_iBorderWidth;
                top += legendBox.m_iBorderWidth;
            }

            bool spanLayout = legendBox.m_layout == LegendBoxLayout.VerticalColumnSpan ||
                              legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan;

            // Entries are indented by half the padding, plus another half when there are no group
            // titles. For example, a padding of 10 gives an indent of 5 with titles and 10
            // without.
            left += fontHeight / 2 + (groupTitleCount == 0 ? fontHeight / 2 : 0);

            int entryIndex = 0;
            int itemIndex = 0;
            int scrollX = (legendBox.m_horizontalScrollBar != null)
                ? ((int) legendBox.m_horizontalScrollBar.Value)
                : 0;

            int scrollY = (legendBox.m_verticalScrollBar != null) ? ((int) legendBox.m_verticalScrollBar.Value) : 0;
            List<BatchTextDrawItem> vertexStorage = new List<BatchTextDrawItem>();
            // The row gap is added only when natnk.ItemSpacing is above 1, because the loop below
            // uses that value as the row count. Each row step is the layout row height plus that
            // gap.
            int rowGap = (legendBox.natnk.ItemSpacing > 1) ? legendBox.natmf : 0;
            int rowHeight = legendBox.natnk.RowHeight + rowGap;

            top += fontHeight;
            // Without scale mode, the first row is raised by half the row gap.
            if (!renderWithScale)
            {
                top -= rowGap / 2;
            }

            // Entries fill the box row by row, left to right, over natnk.ColumnSpacing columns.
            // The break leaves the current row as soon as either the entry list or the item list
            // runs out, and each later row then stops at once.
            for (int row = 0; row < legendBox.natnk.ItemSpacing; row++)
            {
                for (int column = 0; column < legendBox.natnk.ColumnSpacing; column++)
                {
                    if (entryIndex >= titleEntries.Count || itemIndex >= items.Count)
                    {
                        break;
                    }

                    bool itemConsumed;

                    // itemIndex advances only when itemConsumed is true. A title entry that
                    // reports false therefore leaves items lined up with the next non-title entry,
                    // while entryIndex always advances.
                    if (titleEntries[entryIndex].vfljk)
                    {
                        AddLegendItemTitle(legendBox, left, top, fontHeight,
                            scrollX,
                            scrollY, column, row,
                            legendBox.natnk.TitleSpacing, rowHeight,
                            legendBox.natnk.TextHeight,
                            (int) lmtgu.Invoke(titleEntries[entryIndex].vflji, legendBox.nvjip).Height,
                            renderWithScale, titleEntries[entryIndex].vflji, out itemConsumed, vertexStorage);
                    }
                    else
                    {
                        itemConsumed = true;

                        ILegendBoxItem item = items[itemIndex];
                        // The text uses the series title colour when m_bUseSeriesTitlesColors is
                        // set, and nvjhp otherwise.
                        ColorRD m_titleFontColor = legendBox.m_bUseSeriesTitlesColors
                            ? item.Title.m_color
                            : legendBox.nvjhp;
                        CalculateItemLayout(legendBox, legendBox.nvjip, left, top, fontHeight, scrollX,
                            scrollY, column, row,
                            legendBox.natnk.TitleSpacing, rowHeight,
                            legendBox.natnk.TextHeight,
                            renderWithScale, titleEntries[entryIndex].vflji, out var textLeft,
                            out var textTop, out var itemLeft,
                            out var itemTop, out var itemWidth, out var itemHeight, out var scaleLeft, out var scaleTop);
                        // An item is drawn as a palette scale only when scale mode is on for the
                        // box and the item itself renders with a scale. Every other item goes
                        // through LayoutLegendEntry, which adds its text to vertexStorage.
                        if (renderWithScale && item.RenderWithScale)
                        {
                            DrawPaletteLegendItem(spanLayout, legendBox, column, row, scaleLeft,
                                scaleTop, itemLeft, itemTop, item,
                                fontHeight, titleEntries, vertexStorage, useSecondaryRenderer);
                        }
                        else
                        {
                            LayoutLegendEntry(legendBox, item, titleEntries[entryIndex].vflji,
                                m_titleFontColor, fontHeight,
                                itemLeft, itemTop, itemWidth,
                                itemHeight, textLeft, textTop,
                                ref vertexStorage, useSecondaryRenderer);
                        }
                    }

                    if (itemConsumed)
                    {
                        itemIndex++;
                    }

                    entryIndex++;
                }
            }

            // Text is drawn only when the clip rectangle has a positive width and height. The
            // batch is disposed either way.
            RectangleRD clipRect = ibiqr(legendBox, useSecondaryRenderer);
            if (clipRect.Height > 0f && clipRect.Width > 0f)
            {
                // With the secondary renderer, or when m_rd is a gtawh, every text item is moved
                // down by 4 pixels before drawing.
                if (useSecondaryRenderer || m_rd is gtawh)
                {
                    foreach (var vertexTextured in vertexStorage)
                    {
                        vertexTextured.m_pnLocation =
                            new ElvaRo.RenderingDefinitions.PointFloat(vertexTextured.m_pnLocation.X,
                                vertexTextured.m_pnLocation.Y + 4f);
                    }
                }

                // On either renderer the order is the same: set the legend clip, draw the batch,
                // then restore the saved scissor. Without that last step, later drawing would stay
                // clipped to the legend.
                if (useSecondaryRenderer)
                {
                    lmtlq.dycla(clipRect);
                    lmtlq.dyckv(vertexStorage);
                    lmtlq.dycla(rctStateScissor);
                }
                else
                {
                    m_rd.SetClipRect(clipRect);
                    m_rd.DrawRotatedStringBatch(vertexStorage, false);
                    m_rd.SetClipRect(rctStateScissor);
                }
            }

            ExtensionsClass.DisposeAllAndClear(vertexStorage);
        }

        /// <summary>
        /// Clips rect in place to the legend's clip rectangle, treating the far edges as inclusive
        /// (X + Width - 1). It returns false when rect lies fully outside or ends up with no area.
        /// For example, a clip rect with X=10 and W=100 turns a rect with X=0 and W=30 into X=10,
        /// W=20. A rect with X=100 and W=30 becomes W=10.
        /// </summary>
        internal static bool ibiqq(LegendBoxBase legendBox,
            ref RectangleRD rect,
            bool useSecondaryRenderer = false)
        {
            RectangleRD clipRect = ibiqr(legendBox, useSecondaryRenderer);
            if (rect.X < clipRect.X)
            {
                if (rect.X + rect.Width - 1f <= clipRect.X)
                {
                    return false;
                }

                rect.Width -= clipRect.X - rect.X;
                rect.X = clipRect.X;
            }

            if (rect.X + rect.Width - 1f > clipRect.X + clipRect.Width - 1f)
            {
                if (rect.X >= clipRect.X + clipRect.Width - 1f)
                {
                    return false;
                }

                rect.Width = clipRect.X + clipRect.Width - rect.X;
            }

            // The vertical edges are clipped the same way as the horizontal edges above. rect may
            // already have been modified when a later test returns false.
            if (rect.Y < clipRect.Y)
            {
                if (rect.Y + rect.Height - 1f <= clipRect.Y)
                {
                    return false;
                }

                rect.Height -= clipRect.Y - rect.Y;
                rect.Y = clipRect.Y;
            }

            if (rect.Y + rect.Height - 1f > clipRect.Y + clipRect.Height - 1f)
            {
                if (rect.Y >= clipRect.Y + clipRect.Height - 1f)
                {
                    return false;
                }

                rect.Height = clipRect.Y + clipRect.Height - rect.Y;
            }

            return rect.Height > 0f && rect.Width > 0f;
        }

        #endregion
    }
}
