// Out of the build: first-commit members of ViewXYMethods.cs, kept verbatim. Uncalled (no caller in 015-018 under this or any name found); written on members declared nowhere.
using System;
using ElvaRo.Common.InternalExtensions;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.EventMarkers;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
	public partial class ViewXY
	{
        internal bool CalculateAxesXYBounds()
        {
            // The render context may be created lazily by the template hook. At design time it can
            // still be missing after that call, so both checks are needed.
            if (m_chart == null)
            {
                viewXY_onApplyTemplate(this);
            }
            // It may not exist at design-time
            if (m_chart == null)
            {
                return false;
            }
            YAxesLayout oYAxesLayout = YAxesLayout.Layered;
            int iGap = 0;
            if (m_axisLayout != null)
            {
                oYAxesLayout = m_axisLayout.m_YAxesLayout;
                iGap = m_axisLayout.m_iSegmentsGap;
                // Segmented layout delegates entirely to the axis layout object, so the Layered
                // and Stacked code below never sees that mode.
                if (oYAxesLayout == YAxesLayout.Segmented)
                {
                    return m_axisLayout.internal_CalculateAxesXYBounds(this);
                }
            }
            // i is the index of the last Y axis, which gets special handling in the stacked
            // layout. A negative value means there are no Y axes and there is nothing to lay out.
            int i = this.m_listYAxes.Count - 1;
            // With automatic legend spacing, the per-axis spacing arrays must already exist,
            // because they are indexed below. Until they do, the layout is skipped and no change
            // is reported.
            if (i < 0 || (m_bAutoSpaceLegendBoxes &&
                m_chart.m_spaceAround.m_spaceBefore == null))
            {
                return false;
            }
            // Two pixels are reserved, matching the one-pixel offset from the top margin added to
            // iPos and the one pixel kept above the bottom margin in the last-chunk calculation.
            // The height is kept at least 1 so the layout never works with zero or negative space.
            float fAvailableHeight = m_chart.m_iHeight -
                m_iMarginTop - m_iMarginBottom - 2;
            if (fAvailableHeight < 1.0)
            {
                fAvailableHeight = 1;
            }
            float fHeightTotal = fAvailableHeight;
            int iPos = m_iMarginTop + 1;
            bool bChanges = false;
            switch (oYAxesLayout)
            {
                case YAxesLayout.Layered:
                    {
                        // space around note
                        if (m_bAutoSpaceLegendBoxes)
                        {
                            // In the layered layout every axis shares the same area, so only the
                            // first entry of the spacing arrays applies.
                            fAvailableHeight -= m_chart.m_spaceAround.m_spaceBefore[0];
                            fAvailableHeight -= m_chart.m_spaceAround.m_spaceAfter[0];
                            iPos += (int)m_chart.m_spaceAround.m_spaceBefore[0];
                        }
                        for (int index = 0; index < m_listYAxes.Count; index++)
                        {
                            if (m_listYAxes[index] != null)
                            {
                                bChanges |= m_listYAxes[index].m_bottomInternal != iPos;
                                bChanges |= m_listYAxes[index].m_heightInternal != fAvailableHeight;
                                m_listYAxes[index].m_bottomInternal = iPos;
                                m_listYAxes[index].m_heightInternal = fAvailableHeight;
                                m_listYAxes[index].m_internalHeightUpdated = true;
                            }
                        }
                    }
                    break;

                case YAxesLayout.Stacked:
                    {
                        // A stacked layout of i+1 axes has i gaps between them. For example, 4
                        // axes with a gap of 10 remove 30 pixels before the rest is divided.
                        fAvailableHeight -= i * iGap;
                        if (m_bAutoSpaceLegendBoxes)
                        {
                            for (int ut = 0; ut <= i; ut++)
                            {
                                fAvailableHeight -= m_chart.m_spaceAround.m_spaceBefore[ut];
                                fAvailableHeight -= m_chart.m_spaceAround.m_spaceAfter[ut];
                            }
                        }
                        fAvailableHeight = fAvailableHeight / m_listYAxes.Count;
                        // correction: whole logic halts if the available height is in the negative; 
                        // thus, the height could remain at the last value and no updates are made - 
                        // likely causing a crash, if too many axes fill the view. Here,we force the 
                        // layout down to remain all axes visible and eliminate all in-between gaps
                        // (stacked axes are otherwise not possible). Moreover, we emit an event so 
                        // that the user may edit axis title font (or specifically any setting that 
                        // could make each axis rect smaller).
                        if (fAvailableHeight < 1.0)
                        {
                            // fHeightTotal was captured before any gap or spacing deductions, so
                            // this division ignores both of them.
                            fAvailableHeight = fHeightTotal / m_listYAxes.Count;
                            iGap = 0;
                            // emit an event that one should use to correct the font of the view...
                            if (AxisYGapReduced != null)
                            {
                                YAxisGapChangedEventArgs reduced_args = new YAxisGapChangedEventArgs();
                                reduced_args.AveragedHeight = fAvailableHeight;
                                AxisYGapReduced(this, reduced_args);
                            }
                        }
                        // Each non-last axis gets its height truncated to whole pixels;
                        // fChunkExactly keeps the unrounded step (height plus gap) so the drift
                        // between the exact and the truncated running total can be measured on
                        // each pass.
                        float fChunkExactly = (float)(fAvailableHeight + iGap);
                        fAvailableHeight = (int)(fAvailableHeight);
                        float fUnchangedChunk = fAvailableHeight;
                        float fTotal = 0.0f;
                        for (int index = 0; index < i; index++)
                        {
                            if (m_bAutoSpaceLegendBoxes)
                            {
                                iPos += (int)m_chart.m_spaceAround.m_spaceBefore[index];
                            }
                            // When the exact position has run more than one pixel ahead of the
                            // truncated running total, this axis gets one extra pixel. For
                            // example, with an exact chunk of 100.6 and truncated height 100,
                            // index 2 has an exact position of 201.2 against a total of 200, so it
                            // gets 101.
                            if (1.0 < (fChunkExactly * index - fTotal))
                            {
                                fAvailableHeight = fUnchangedChunk + 1;
                            }
                            else
                            {
                                fAvailableHeight = fUnchangedChunk;
                            }
                            bChanges |= m_listYAxes[index].m_bottomInternal != iPos;
                            bChanges |= m_listYAxes[index].m_heightInternal != fAvailableHeight;
                            // bChanges accumulates across the loop, so once any earlier axis has
                            // changed, every later axis is rewritten as well, even if its own
                            // values are unchanged.
                            if (bChanges)
                            {
                                m_listYAxes[index].m_bottomInternal = iPos;
                                m_listYAxes[index].m_heightInternal = fAvailableHeight;
                            }
                            iPos += (int)fAvailableHeight + iGap;
                            fTotal += (fAvailableHeight + iGap);
                            if (m_bAutoSpaceLegendBoxes)
                            {
                                iPos += (int)m_chart.m_spaceAround.m_spaceAfter[index];
                            }
                        }
                        // last
                        if (m_bAutoSpaceLegendBoxes)
                        {
                            iPos += (int)m_chart.m_spaceAround.m_spaceBefore[i];
                        }
                        // The last axis takes whatever remains down to the bottom margin rather
                        // than a computed chunk, which absorbs any rounding remainder from the
                        // truncated heights above. It is clamped to zero if the earlier axes have
                        // already overrun the view.
                        float fLastChunk = m_chart.m_iHeight - m_iMarginBottom - iPos - 1;
                        if (fLastChunk < 0.0)
                        {
                            fLastChunk = 0;
                        }

                        bChanges |= m_listYAxes[i].m_bottomInternal != iPos;
                        bChanges |= m_listYAxes[i].m_heightInternal != fLastChunk;

                        if (bChanges)
                        {
                            m_listYAxes[i].m_bottomInternal = iPos;
                            m_listYAxes[i].m_heightInternal = fLastChunk;
                            m_listYAxes[i].m_internalHeightUpdated = true;
                        }
                        if (m_bAutoSpaceLegendBoxes)
                        {
                            // Space after the last axis is subtracted only after its height has
                            // been set. The result can go negative, and the clamp after the switch
                            // catches that.
                            m_listYAxes[i].m_heightInternal -= (int)m_chart.m_spaceAround.m_spaceAfter[i];
                        }
                    }
                    break;
            }
            // This applies to both layouts. The last axis never keeps a negative height and is
            // always marked as updated, even when bChanges is false.
            if (m_listYAxes[i].m_heightInternal < 0.0)
            {
                m_listYAxes[i].m_heightInternal = 0;
            }
            m_listYAxes[i].m_internalHeightUpdated = true;
            return bChanges;
        }
	
        /// <summary>
        /// Update the current <see cref="ViewXY.m_listAnnotations"/>'s <see cref="AxisY"/> instances based on 
        /// current <see cref="ViewXY.m_listYAxes"/>.
        /// This ensures that annotation instance's assigned Y axis index in
        /// <see cref="AnnotationXY"/> instances corresponds the same marked axis within 
        /// <see cref="ViewXY.m_listYAxes"/>. This functionality comes in handy when some Axis 
        /// instances are added or removed from <see cref="ViewXY.m_listYAxes"/>. 
        /// </summary>
        internal void UpdateAnnotationsAxisYValues()
        {
            IList<AxisY> listY = this.m_listYAxes;
            if (listY != null)
            {
                if (listY.Count > 0)
                {
                    // An annotation axis is resolved purely by its stored index, so adding or
                    // removing Y axes moves the annotation onto whichever axis now holds that
                    // position.
                    foreach (AnnotationXY annotation in m_listAnnotations ?? Array.Empty<AnnotationXY>())
                    {
                        int iIndex = annotation.m_iAssignYAxisIndex;
                        if (0 <= iIndex && iIndex < listY.Count)
                            annotation.m_axisY = listY[iIndex];
                        else
                            annotation.m_axisY = null; // force require re-acquire
                    }
                }
                // otherwise: view has been modified 
                // to not to have _any_ axes
                else

                    foreach (AnnotationXY annotation in m_listAnnotations ?? Array.Empty<AnnotationXY>())
                        annotation.m_axisY = null; // force require re-acquire
            }
            else
                foreach (AnnotationXY annotation in m_listAnnotations ?? Array.Empty<AnnotationXY>())
                    annotation.m_axisY = null; // force require re-acquire
        }
        internal void CalculateXAxesWidths(int iWidth, LightningChart.RenderDevice comp)
        {
            m_fTotalXAxisHeight = 0;
            if (m_listXAxes != null && 0 < m_listXAxes.Count)
            {
                for (int index = 0; index < m_listXAxes.Count; index++)
                {
                    AxisX axis = m_listXAxes[index];
                    if (axis.m_bVisible)
                    {
                        // Both values are reset before the computation. Hidden axes add nothing to
                        // m_fAllXAxesHeight, and their previous values are left unchanged.
                        axis.m_internalWidthCalculated = -1;
                        axis.m_fValueLabelMaxSize = -1;
                        axis.m_internalWidthCalculated = axis.ComputeXAxisTotalHeight(
                            m_axisLayout, index, axis.m_dMinimum, axis.m_dMaximum,
                            comp, iWidth, false);
                        m_fTotalXAxisHeight += axis.m_internalWidthCalculated;
                    }
                }
            }
        }
        internal void CalculateYAxesWidths(int iWidth, LightningChart.RenderDevice comp)
        {
            if (m_listYAxes != null && 0 < m_listYAxes.Count)
            {
                for (int index = 0; index < m_listYAxes.Count; index++)
                {
                    AxisY axis = m_listYAxes[index];
                    if (axis.m_bVisible)
                    {
                        double dMaxPixelWidth = 0;
                        axis.m_fAxisWidth = axis.ComputeYAxisTotalWidth(
                            m_axisLayout, comp, out dMaxPixelWidth);
                    }
                }
            }
        }
}
}
