// ViewXY.ParentAndMargins: members that nothing in any part calls, on names declared nowhere, moved verbatim from ViewXY.ParentAndMargins.cs
// (nothing calls them by their names or by the nih** names that 008's callers use for ViewXY's methods in declaration order; they read members declared nowhere). Kept out of the build; the README lists this file.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.SeriesXY;
namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
public partial class ViewXY : View2D
{
// PreUpdatedEvent and InvalidateAllGpuData override View2D's empty virtuals, which nothing calls (bodies on names declared
// nowhere); the two StartBuildingRectAnglesYOffsetsScaleFactors bodies below are the first commit's, replaced in ViewXY.ParentAndMargins.cs by 016
// ViewXY.PropertyChanged's CalculateXAxisHeights / CalculateYAxisWidths (method-level join; the chart calls them as nihrv/nihrw).
        internal override void PreUpdatedEvent()
        {
            base.PreUpdatedEvent();

            if (m_autoLabelLocator != null) 
            {
                m_autoLabelLocator.DoBeforeUpdate();
            }
            if (m_zoomPanOptions != null && m_zoomPanOptions.m_aspectRatio != null)
            {
                m_zoomPanOptions.m_aspectRatio.DoBeforeUpdate();
            }

            // The cached segment info and data area are refreshed before the axis steps, which may
            // depend on them. The axis steps follow a fixed order: clear extent caches, find axes,
            // relate content areas, set margins, apply ranges, then update parameters.
            natqy = GetGraphSegmentInfo();

            natrb = anabg();

            SetCallbackListening();
            ResetCachedAxisExtents();
            FindAxes();
            SetGraphContentAreaRelations();
            PreUpdateMargins(false);
            ApplyAxisRanges(AxisRangeUpdateMode.Normal);
            UpdateAxesParameters();
            natqo = true;
            
        }

        internal override void InvalidateAllGpuData()
        {
            base.InvalidateAllGpuData();

            // A negative recreate counter means there is no map GPU data to refresh.
            if ( m_Chart != null && m_map != null && 0 <= m_map.m_iMapDataRecreateCounter)
            {
                GpuHelpers.RefreshAsCounterAndCheckIfNeedsRelease(  m_Chart, ref m_map.m_iMapDataRecreateCounter);
            }

            if (m_listIntensityGridSeries != null && 0 < m_listIntensityGridSeries.Count)
            {
                foreach (IntensityGridSeries IGS in m_listIntensityGridSeries)
                {
                    if (IGS != null)
                    {
                        // The intensity grid textures are released, and the counter is set to -1
                        // so the data gets recreated before it is drawn again.
                        MathUtils.DisposeAndZeroize(ref IGS.m_texturePixels);
                        MathUtils.DisposeAndZeroize(ref IGS.m_texturePixelsUnderMouse);
                        IGS.m_dataRecreateCounter = -1;
                    }
                }
            }

            if (m_listAnnotations != null)
            {
                foreach (AnnotationXY anno in m_listAnnotations)
                {
                    // Bitmap fills are only told that their resources were disposed. They rebuild
                    // them on their own when next needed.
                    if (anno.m_fill != null && anno.m_fill.m_bitmapFill != null)
                    {
                        anno.m_fill.m_bitmapFill.ReleaseImage();
                    }
                }
            }
            if (m_listXAxes != null)
            {
                foreach (var axis in m_listXAxes)
                {
                    if (axis.m_title != null && 
                        axis.m_title.m_fill != null && axis.m_title.m_fill.m_bitmapFill != null)
                    {
                        axis.m_title.m_fill.m_bitmapFill.ReleaseImage();
                    }
                }
            }
            if (m_listYAxes != null)
            {
                foreach (var axis in m_listYAxes)
                {
                    if (axis.m_title != null &&
                        axis.m_title.m_fill != null && axis.m_title.m_fill.m_bitmapFill != null)
                    {
                        axis.m_title.m_fill.m_bitmapFill.ReleaseImage();
                    }
                }
            }
            if (m_listBands != null)
            {
                foreach (Band B in m_listBands)
                {
                    if (B.m_fill != null && B.m_fill.m_bitmapFill != null)
                    {
                        B.m_fill.m_bitmapFill.ReleaseImage();
                    }
                    if (B.m_title != null &&
                        B.m_title.m_fill != null && B.m_title.m_fill.m_bitmapFill != null)
                    {
                        B.m_title.m_fill.m_bitmapFill.ReleaseImage();
                    }
                }
            }
            if (m_listChartEventMarkers != null)
            {
                foreach (ChartEventMarker CEM in m_listChartEventMarkers)
                {
                    if (CEM.m_symbol != null)
                    {
                        CEM.m_symbol.FreeGpuHandles();
                    }
                }
            }
            if (m_listAreaSeries != null)
            {
                foreach (AreaSeries series in m_listAreaSeries)
                {
                    if (series.m_title != null &&
                        series.m_title.m_fill != null && series.m_title.m_fill.m_bitmapFill != null)
                    {
                        series.m_title.m_fill.m_bitmapFill.ReleaseImage();
                    }
                }
            }
            if (m_listBarSeries != null)
            {
                foreach (BarSeries B in m_listBarSeries)
                {
                    if (B.m_fill != null && B.m_fill.m_bitmapFill != null)
                    {
                        B.m_fill.m_bitmapFill.ReleaseImage();
                    }
                    if (B.m_title != null &&
                        B.m_title.m_fill != null && B.m_title.m_fill.m_bitmapFill != null)
                    {
                        B.m_title.m_fill.m_bitmapFill.ReleaseImage();
                    }
                }
            }
            if (m_listConstantLineSeries != null)
            {
                foreach (ConstantLine CL in m_listConstantLineSeries)
                {
                    if (CL.m_title != null &&
                        CL.m_title.m_fill != null && CL.m_title.m_fill.m_bitmapFill != null)
                    {
                        CL.m_title.m_fill.m_bitmapFill.ReleaseImage();
                    }
                }
            }
            if (m_listFreeformPointLineSeries != null)
            {
                foreach (FreeformPointLineSeries FPLS in m_listFreeformPointLineSeries)
                {
                    if (FPLS.m_title != null &&
                        FPLS.m_title.m_fill != null && FPLS.m_title.m_fill.m_bitmapFill != null)
                    {
                        FPLS.m_title.m_fill.m_bitmapFill.ReleaseImage();
                    }
                }
            }
            if (m_listHighLowSeries != null)
            {
                foreach (HighLowSeries HLS in m_listHighLowSeries)
                {
                    if (HLS.m_title != null &&
                        HLS.m_title.m_fill != null && HLS.m_title.m_fill.m_bitmapFill != null)
                    {
                        HLS.m_title.m_fill.m_bitmapFill.ReleaseImage();
                    }
                }
            }
            if (m_listIntensityGridSeries != null)
            {
                foreach (IntensityGridSeries IGS in m_listIntensityGridSeries)
                {
                    if (IGS.m_title != null &&
                        IGS.m_title.m_fill != null && IGS.m_title.m_fill.m_bitmapFill != null)
                    {
                        IGS.m_title.m_fill.m_bitmapFill.ReleaseImage();
                    }
                }
            }
            if (m_listIntensityMeshSeries != null)
            {
                foreach (IntensityMeshSeries IMS in m_listIntensityMeshSeries)
                {
                    if (IMS.m_title != null &&
                        IMS.m_title.m_fill != null && IMS.m_title.m_fill.m_bitmapFill != null)
                    {
                        IMS.m_title.m_fill.m_bitmapFill.ReleaseImage();
                    }
                }
            }
            if (m_listLineCollections != null)
            {
                foreach (LineCollection LC in m_listLineCollections)
                {
                    if (LC.m_title != null &&
                        LC.m_title.m_fill != null && LC.m_title.m_fill.m_bitmapFill != null)
                    {
                        LC.m_title.m_fill.m_bitmapFill.ReleaseImage();
                    }
                }
            }
            if (m_listPointLineSeries != null)
            {
                foreach (PointLineSeries PLS in m_listPointLineSeries)
                {
                    if (PLS.m_title != null &&
                        PLS.m_title.m_fill != null && PLS.m_title.m_fill.m_bitmapFill != null)
                    {
                        PLS.m_title.m_fill.m_bitmapFill.ReleaseImage();
                    }
                }
            }
            if (m_listPolygonSeries != null)
            {
                foreach (PolygonSeries PLS in m_listPolygonSeries)
                {
                    if (PLS.m_fill != null && PLS.m_fill.m_bitmapFill != null)
                    {
                        PLS.m_fill.m_bitmapFill.ReleaseImage();
                    }
                    if (PLS.m_title != null &&
                        PLS.m_title.m_fill != null && PLS.m_title.m_fill.m_bitmapFill != null)
                    {
                        PLS.m_title.m_fill.m_bitmapFill.ReleaseImage();
                    }
                }
            }
            if (m_listSampleDataSeries != null)
            {
                foreach (SampleDataSeries SDS in m_listSampleDataSeries)
                {
                    if (SDS.m_title != null &&
                        SDS.m_title.m_fill != null && SDS.m_title.m_fill.m_bitmapFill != null)
                    {
                        SDS.m_title.m_fill.m_bitmapFill.ReleaseImage();
                    }
                }
            }
            if (m_listStockStickSeries != null)
            {
                foreach (StockSeries SKSKS in m_listStockStickSeries)
                {
                    if (SKSKS.m_title != null &&
                        SKSKS.m_title.m_fill != null && SKSKS.m_title.m_fill.m_bitmapFill != null)
                    {
                        SKSKS.m_title.m_fill.m_bitmapFill.ReleaseImage();
                    }
                }
            }

        }

        internal void StartBuildingRectAnglesYOffsetsScaleFactors(int clientZCount, GraphWidthHeightSum graphWidthHeightSum, bool full_reset_request = false)
        {
            natra = 0;
            if (m_listXAxes != null && 0 < m_listXAxes.Count)
            {
                for (int i = 0; i < m_listXAxes.Count; i++)
                {
                    AxisX axisX = m_listXAxes[i];
                    if (axisX.m_bVisible)
                    {
                        // A full reset clears the cached ratio, extent and label positions before
                        // PreUpdate runs, so nothing stale feeds the new ratio.
                        if (full_reset_request)
                        {
                            axisX.m_fHeightRatio = -1;
                            axisX.m_fCachedExtent = 0;
                            axisX.m_updateAxisX = true;
                            axisX.m_labelingPositions = null;
                        }
                        axisX.m_fHeightRatio = axisX.PreUpdate(m_axisLayout, i, axisX.m_dMinimum, axisX.m_dMaximum, graphWidthHeightSum, clientZCount);
                        // The sum collects only visible X axes. Hidden axes add nothing to the
                        // total height ratio.
                        natra += axisX.m_fHeightRatio;
                    }
                }

            }
        }

        internal void StartBuildingRectAnglesYOffsetsScaleFactorsY(GraphWidthHeightSum graphWidthHeightSum)
        {
            if (m_listYAxes != null && 0 < m_listYAxes.Count)
            {
                for (int i = 0; i < m_listYAxes.Count; i++)
                {
                    AxisY axisY = m_listYAxes[i];
                    if (axisY.m_bVisible)
                    {
                        double dDepth = 0;
                        axisY.m_fRelativeDepth = axisY.GetRelativeDepth(m_axisLayout, graphWidthHeightSum, out dDepth);
                        // Label positions are built only when none are cached. Clearing them
                        // forces a rebuild.
                        if (axisY.m_labelingPositions == null)
                        {
                            string str;
                            float fGraphSegmentTop;
                            float fGraphSegmentHeight;
                            axisY.GetGraphSegmentTopAndHeight(out fGraphSegmentTop, out fGraphSegmentHeight);
                            axisY.m_labelingPositions = axisY.GetListOfVerticalPositions(fGraphSegmentHeight, out str, graphWidthHeightSum);
                        }
                    }
                }
            }
        }

// --- moved members end ---
}
}
