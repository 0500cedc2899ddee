// Uncalled members of LanneRen.4.cs, moved here verbatim (kept out of the build): nothing in any part calls them, and
// they run on names no part declares (the background-rendering thread and disposal states BGRenderingThreadState/BGDisposalState, bg_lock, StopBGRenderingThread, WaitForBackgroundRenderingInactive, DisposeChartResources, CompleteDisposal, m_backgroundResource, m_gpuDisposalState, the View3D members dgndg/dgndh/dgnew; for the
// resize helpers: BaseControl, UpdateChartArea, m_overlayRenderer, the legend-dragging snapshot type gtays and its list m_legendBoxDraggingInfos).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.ComponentModel;
using System.Reflection;
using System.Diagnostics;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Views.ViewPolar;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.Views.ViewPie3D;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.Views.ViewSmith;
using System.Collections.Concurrent;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart
    {
        /// <summary>
        /// Frees GPU-bound drawing data in every view. For the two result codes in reinitResources,
        /// event marker resources are released fully; otherwise they are only reset.
        /// </summary>
        internal void Dispose3DSeriesGpuResources(global::gtawy renderResult)
        {
            if (m_rd != null)
            {
                ChartExtensions.ReleaseRendererObject(this, ref m_gpuDisposalState);

                bool reinitResources = (renderResult == global::gtawy.jhwrh || renderResult == global::gtawy.jhwri);
                if (m_viewXY != null)
                {
                    m_viewXY.pjpjq();
                    m_viewXY.wsnvx(reinitResources);
                    m_viewXY.FreeDrawData(renderResult);
                    if (m_viewXY.m_listChartEventMarkers != null)
                    {
                        foreach (ChartEventMarker evtMark in m_viewXY.m_listChartEventMarkers)
                        {
                            if (reinitResources)
                            {
                                global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref evtMark.natpf);
                            }
                            else
                            {
                                if (evtMark.natpf != null)
                                {
                                    evtMark.natpf.MarkVertexDataDirty();
                                }
                            }
                        }
                    }
                }
                if (m_view3D != null)
                {
                    m_view3D.dgndg();
                    m_view3D.dgnew();

                    if (reinitResources)
                    {
                        m_view3D.dgndh();
                    }
                }
                if (m_viewPie3D != null)
                {
                    m_viewPie3D.wsnvs();
                }
                if (m_viewPolar != null)
                {
                    m_viewPolar.pjpjq();
                    m_viewPolar.wsnvx(reinitResources);
                }
                if (m_viewSmith != null)
                {
                    m_viewSmith.pjpjq();
                    m_viewSmith.wsnvx(reinitResources);
                    m_viewSmith.FreeMarkersDrawData(reinitResources);
                }
                if (m_cachedBrush1 != null)
                {
                    global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_cachedBrush1);
                }
                if (m_cachedBrush2 != null)
                {
                    global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_cachedBrush2);
                }
            }

            // Background fill and resource are freed even when no rendering engine exists.
            if (m_fillBackground != null)
            {
                global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_fillBackground.m_brush);
                global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_fillBackground.m_brushGradient);
            }

            if (m_backgroundResource != null)
            {
                global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_backgroundResource);
            }

        }

        /// <summary>
        /// Returns early if already disposed or disposing, or when the dispatcher check says so. A
        /// temporary engine is swapped out so chart resources are freed against the original engine
        /// before the temporary one is disposed.
        /// </summary>
        internal void DisposeAndInvokeDisposal()
        {
            if (m_bDisposed) return;
            if (m_bDisposing) return;

            if (ChartTools.IsTimerEnabled(m_Dispatcher))
            {
                return;
            }

            // When the original engine is the current one, clearing the reference keeps it from
            // being treated as a separate engine to restore.
            if (m_OrgEngine == m_rd)
            {
                m_OrgEngine = null;
            }

            if (m_OrgEngine != null)
            {
                StopBGRenderingThread(false);

                ElvaRo.RenderingEngine.IRenderingEngine rd = m_rd;
                m_rd = m_OrgEngine;
                m_OrgEngine = null;

                DisposeChartResources(null);

                if (rd != null)
                {
                    rd.Dispose();
                }
            }

            // Under the lock a background thread still in the Invoking state is marked Invoked
            // before waiting for background rendering to become inactive.
            lock (bg_lock)
            {
                if (thread_state == BGRenderingThreadState.Invoking)
                {
                    thread_state = BGRenderingThreadState.Invoked;
                }
            }

            WaitForBackgroundRenderingInactive();

            if (disposalState == BGDisposalState.None)
            {
                return;
            }

            // The rest of disposal is posted to the UI thread, and the state is reset so it is
            // posted only once.
            this.BeginInvoke(new MethodInvoker(CompleteDisposal));
            disposalState = BGDisposalState.None;
        }

            void UpdateSizes()
        {
            m_iChartWidth = (int)BaseControl.Width;
            m_iChartHeight = (int)BaseControl.Height;
            m_iChartWidthPx = m_iChartWidth;
            m_iChartHeightPx = m_iChartHeight;
            UpdateChartArea();
        }

        /// <summary>
        /// Captures one entry per XY legend box so dragged positions can be restored after the
        /// control resizes; leaves the saved list null when there is no XY view or legend list,
        /// which makes the restore a no-op.
        /// </summary>
        void SaveLegendBoxDraggingInfoBeforeOnSize()
        {
            m_legendBoxDraggingInfos = null;

            if (m_viewXY == null || m_viewXY.m_listLegendBoxes == null) return;

            m_legendBoxDraggingInfos = new global::System.Collections.Generic.List<global::gtays>(m_viewXY.m_listLegendBoxes.Count);

            for (int i = 0; i < m_viewXY.m_listLegendBoxes.Count; i++)
            {
                global::ElvaRo.WinForms.Charting.Views.ViewXY.LegendBoxXY legendBoxXY = m_viewXY.m_listLegendBoxes[i];
                m_legendBoxDraggingInfos.Add(new global::gtays(legendBoxXY));
            }
        }

        /// <summary>
        /// Must run after a matching save; with no saved list it returns immediately.
        /// </summary>
        void UpdateLegendBoxDraggingInfoAfterOnSize()
        {
            if (m_legendBoxDraggingInfos == null) return;

            if (m_viewXY != null && m_viewXY.m_listLegendBoxes != null)
            {
                // Legend boxes may have been added or removed between save and restore, so only
                // the index range present in both lists is restored, matched by position rather
                // than identity.
                int numLegendboxes = Math.Min(m_legendBoxDraggingInfos.Count, m_viewXY.m_listLegendBoxes.Count);

                for (int i = 0; i < numLegendboxes; i++)
                {
                    global::ElvaRo.WinForms.Charting.Views.ViewXY.LegendBoxXY legendBoxXY = m_viewXY.m_listLegendBoxes[i];
                    m_legendBoxDraggingInfos[i].dwixb(legendBoxXY);
                }
            }

            // The saved infos are applied once per resize; clearing them stops a later call
            // without a fresh save from reapplying stale positions.
            m_legendBoxDraggingInfos = null; //it has served its purpose so nullifying it
        }

        void SetMarginLeftTopRightBottom()
        {
            // The flag is OR-ed so a size change recorded earlier in the same cycle is not lost;
            // it only becomes true when the pixel size differs from the current chart size before
            // they are synchronised below.
            m_bChartSizeChanged |= m_iChartWidthPx != m_iChartWidth || m_iChartHeightPx != m_iChartHeight;
            m_iChartWidthPx = m_iChartWidth;
            m_iChartHeightPx = m_iChartHeight;

            // Right and Bottom store the rectangle's edge coordinates, not distances from the
            // control's edges, so these margins are not the same quantity as the ones
            // UpdateRectangle reads.
            m_viewXY.m_iMarginLeft = (int)m_rectGraph.Left;
            m_viewXY.m_iMarginTop = (int)m_rectGraph.Top;
            m_viewXY.m_iMarginRight = (int)m_rectGraph.Right;
            m_viewXY.m_iMarginBottom = (int)m_rectGraph.Bottom;
            // The overlay transform is reset and its region set to empty so nothing drawn for the
            // old layout carries over into the new margins.
            if (m_overlayRenderer != null)
            {
                if (m_overlayRenderer.hjsyz != null)
                {
                    m_overlayRenderer.hjsyz.ResetTransform();
                }
                m_overlayRenderer.dycla(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
            }
            UpdateChartArea();
        }

}
}
