/*
 * Chart-wide upkeep for the LightningChart partial class. It covers a one-shot warning for
 * high-quality fonts over a transparent background, the plot rectangle computed from view margins,
 * and a snapshot and restore of XY legend box state around a resize. It also frees per-view draw
 * data and renderer objects for a given reason code, dispatches chart events either queued until
 * after drawing or invoked one delegate at a time, and draws overlay labels, the device
 * description string and hint text for missing views or axes. The save must run before the
 * restore, and each overlay method re-positions its cached label from the current chart size
 * before drawing. The methods share chart fields such as m_viewXY, m_rd, lmtbt and m_chartOptions.
 */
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
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;


namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart
    {
        public void HighqualityFontConflictCheck()
        {
            // The warning applies only when all of these hold together: High font quality, a
            // background colour with alpha 0, and render engine value 11.
            if (m_renderOptions != null
                && m_renderOptions.m_fontsQuality == FontsRenderingQuality.High
                && m_fillBackground != null
                && m_fillBackground.m_color.A == 0
                && m_iRenderEngine == 11)
            {
                // The flag makes the warning fire once per entry into the conflicting state, not
                // on every check.
                if (!m_bHighQualityFontBackgroundAlphaInvalidPropMsgGiven)
                {
                    ReportChartMessage(MessageSeverity.Warning, MessageType.InvalidPropertySetting, this, gtbbp.ljpln(44763), string.Empty, false, null);
                    m_bHighQualityFontBackgroundAlphaInvalidPropMsgGiven = true;
                }
            }
            else
            {
                // Clearing the flag here means that if the settings leave the conflicting state
                // and later return to it, the warning is reported again.
                m_bHighQualityFontBackgroundAlphaInvalidPropMsgGiven = false;
            }
        }


        #region Methods

        void UpdateRectangle()
        {
            // The rectangle is the chart size minus the XY view margins. For example, an 800x600
            // chart with margins left 60, right 20, top 30 and bottom 50 gives a rectangle at
            // (60,30) with size 720x520.
            m_rectGraph = new ElvaRo.RenderingDefinitions.RectangleRD(((float)m_viewXY.m_iMarginLeft), ((float)m_viewXY.m_iMarginTop), ((float)(m_iChartWidth - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight)), ((float)(m_iChartHeight - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom)));
        }

        // SaveLegendBoxDraggingInfoBeforeOnSize / UpdateLegendBoxDraggingInfoAfterOnSize (LanneRen.RenderFrame calls them as ibihs/ibiht around the GDI
        // chart pass): their snapshot type gtays is LegendBoxState (Droplets.cs, global namespace like gtays; ctor(legend box) saves layout,
        // size, offset and column/row counts, dwixb = Restore(legend box) writes them back; called by no one else). m_legendBoxDraggingInfos
        // is declared here with that type.
        global::System.Collections.Generic.List<global::LegendBoxState> m_legendBoxDraggingInfos;

        void SaveLegendBoxDraggingInfoBeforeOnSize()
        {
            // Clearing first means an early return leaves no stale snapshot for the later restore
            // to apply.
            m_legendBoxDraggingInfos = null;

            if (m_viewXY == null || m_viewXY.m_listLegendBoxes == null) return;

            // Snapshots are stored by index, so the restore pairs them with legend boxes by
            // position, not by identity.
            m_legendBoxDraggingInfos = new global::System.Collections.Generic.List<global::LegendBoxState>(m_viewXY.m_listLegendBoxes.Count);

            for (int i = 0; i < m_viewXY.m_listLegendBoxes.Count; i++)
            {
                global::ElvaRo.WinForms.Charting.Views.ViewXY.LegendBoxXY legendBoxXY = m_viewXY.m_listLegendBoxes[i];
                m_legendBoxDraggingInfos.Add(new global::LegendBoxState(legendBoxXY));
            }
        }

        void UpdateLegendBoxDraggingInfoAfterOnSize()
        {
            // With no snapshot, for example because no save ran or it returned early, the restore
            // does nothing.
            if (m_legendBoxDraggingInfos == null) return;

            if (m_viewXY != null && m_viewXY.m_listLegendBoxes != null)
            {
                // The minimum guards against the legend box list changing length between save and
                // restore. With 3 snapshots and 2 boxes, only boxes 0 and 1 are restored.
                int numLegendboxes = Math.Min(m_legendBoxDraggingInfos.Count, m_viewXY.m_listLegendBoxes.Count);

                for (int i = 0; i < numLegendboxes; i++)
                {
                    global::ElvaRo.WinForms.Charting.Views.ViewXY.LegendBoxXY legendBoxXY = m_viewXY.m_listLegendBoxes[i];
                    m_legendBoxDraggingInfos[i].Restore(legendBoxXY);
                }
            }

            // Nulling the snapshot makes the restore one-shot, so a second call without a new save
            // does nothing.
            m_legendBoxDraggingInfos = null; //it has served its purpose so nullifying it
        }

        private ElvaRo.RenderingDefinitions.ColorRD GetSeriesColor(object series, ElvaRo.RenderingDefinitions.ColorRD defColor)
        {
            // Type tests run in order and the first match wins. XY series give their tone colour,
            // the 3D series give their title colour, and the intensity layer gives its title
            // item's natja value.
            if (series is SeriesBaseXY)
            {
                return (series as SeriesBaseXY).GetToneColor();
            }

            if (series is BarSeries3D)
            {
                return (series as BarSeries3D).m_title.m_color;
            }

            if (series is PointLineSeries3D)
            {
                return (series as PointLineSeries3D).m_title.m_color;
            }

            if (series is SurfaceSeries3DBase)
            {
                return (series as SurfaceSeries3DBase).m_title.m_color;
            }

            if (series is PersistentSeriesRenderingIntensityLayer)
            {
                return (series as PersistentSeriesRenderingIntensityLayer).m_titleItem.natja;
            }

            // Any other object, including null, falls back to the caller's default colour.
            return defColor;
        }

        internal void ClearMarkerData()
        {
            // Each existing view has its draw data invalidated with false, the lighter mode
            // compared with the reason-driven call in Dispose3DSeriesGpuResources. The pie view
            // frees its images instead.
            if (m_view3D != null)
                m_view3D.InvalidateDrawData(false);

            if (m_viewPie3D != null)
                m_viewPie3D.FreePieImages();

            if (m_viewXY != null)
                m_viewXY.InvalidateDrawData(false);

            if (m_viewPolar != null)
                m_viewPolar.InvalidateDrawData(false);

            if (m_viewSmith != null)
                m_viewSmith.InvalidateDrawData(false);
        }

        // ibiia = FreeDeviceRecreateDirectXObjects. Names: gtawy -> the core FreeDrawDataReason (jhwrh EngineChanged, jhwri Disposing),
        // m_gpuDisposalState -> lmtds (the enhanced-AA target), wsnvx -> InvalidateDrawData (FreeAllSeriesDrawData), ChartEventMarker.natpf ->
        // m_drawPoints, View3D dgndg/dgndh -> FreeAllVolumeModelBuffers/FreeAllMeshModelsData, pie wsnvs -> ResetAnnotationHitTest
        // (FreeAllBitmapFillTextures), m_cachedBrush1/2 -> lmtke/lmtkf (m_ddFillChartStencil/m_ddFillWholeArea), m_backgroundResource ->
        // m_ddBGRoundStencil (LanneRen.SmithView).
        /// <summary>
        /// Frees GPU-bound drawing data in every view. For the two result codes in reinitResources,
        /// event marker resources are released fully; otherwise they are only reset.
        /// </summary>
        internal void Dispose3DSeriesGpuResources(ElvaRo.Common.InternalEnums.FreeDrawDataReason renderResult)
        {
            // Everything inside this block needs the renderer m_rd. The background brushes and the
            // round stencil further down are disposed even when m_rd is null.
            if (m_rd != null)
            {
                ChartExtensions.ReleaseRendererObject(this, ref lmtds);

                // Only EngineChanged and Disposing count as a full reinit. Any other reason keeps
                // the heavier resources and only marks data to be rebuilt.
                bool reinitResources = (renderResult == ElvaRo.Common.InternalEnums.FreeDrawDataReason.EngineChanged || renderResult == ElvaRo.Common.InternalEnums.FreeDrawDataReason.Disposing);
                if (m_viewXY != null)
                {
                    m_viewXY.pjpjq();
                    m_viewXY.InvalidateDrawData(reinitResources);
                    // The XY view also receives the raw reason code, so it can make its own
                    // decisions beyond the true/false reinit flag.
                    m_viewXY.FreeDrawData(renderResult);
                    if (m_viewXY.m_listChartEventMarkers != null)
                    {
                        foreach (ChartEventMarker evtMark in m_viewXY.m_listChartEventMarkers)
                        {
                            if (reinitResources)
                            {
                                global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref evtMark.m_drawPoints);
                            }
                            else
                            {
                                if (evtMark.m_drawPoints != null)
                                {
                                    evtMark.m_drawPoints.MarkVertexDataDirty();
                                }
                            }
                        }
                    }
                }
                if (m_view3D != null)
                {
                    // Volume model buffers are freed for every reason, but mesh model data is
                    // freed only on a full reinit.
                    m_view3D.FreeAllVolumeModelBuffers();
                    m_view3D.dgnew();

                    if (reinitResources)
                    {
                        m_view3D.FreeAllMeshModelsData();
                    }
                }
                if (m_viewPie3D != null)
                {
                    m_viewPie3D.ResetAnnotationHitTest();
                }
                if (m_viewPolar != null)
                {
                    m_viewPolar.pjpjq();
                    m_viewPolar.InvalidateDrawData(reinitResources);
                }
                if (m_viewSmith != null)
                {
                    m_viewSmith.pjpjq();
                    m_viewSmith.InvalidateDrawData(reinitResources);
                    // The Smith view frees marker draw data with the same reinit flag as its other
                    // draw data.
                    m_viewSmith.FreeMarkersDrawData(reinitResources);
                }
                if (lmtke != null)
                {
                    global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref lmtke);
                }
                if (lmtkf != null)
                {
                    global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref lmtkf);
                }
            }

            if (m_fillBackground != null)
            {
                // Both background brushes are disposed and set to null, so later drawing has to
                // create them again.
                global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_fillBackground.m_brush);
                global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_fillBackground.m_brushGradient);
            }

            if (m_ddBGRoundStencil != null)
            {
                global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddBGRoundStencil);
            }

        }

        internal bool RaiseChartEvent(Delegate dels, object[] par)
        {
            // A false result means nothing was queued or invoked, either because there are no
            // handlers or because lmtbt is null.
            if (dels == null) return false;
            if (lmtbt == null) return false;

            // When events are set to be raised after drawing and the queue exists, the delegate
            // and its arguments are stored for later instead of being called now.
            if (m_chartOptions != null
                 && m_chartOptions.m_bRaiseEventsAfterDraw && m_qDelegateEventsAfterDraw != null)
            {
                // The lock serialises this enqueue with any other code that locks the same queue
                // object.
                lock (m_qDelegateEventsAfterDraw)
                {
                    m_qDelegateEventsAfterDraw.Enqueue(new DelegateListEntry(dels, par));
                }
            }
            else
            {
                // Each handler in the multicast list is called separately by reflection. A handler
                // that throws is wrapped in a TargetInvocationException, reported, and the
                // remaining handlers still run.
                Delegate[] arr = dels.GetInvocationList();
                int num_dels = 0;
                if (arr != null)
                    num_dels = arr.Length;
                for (int i = 0; i < num_dels; i++)
                {
                    try
                    {
                        MethodInfo method = arr[i].Method;
                        object target = arr[i].Target;
                        // Static handlers are invoked with a null target. An instance method
                        // without a target is reported as an event system error and is not
                        // invoked.
                        if (method != null && method.IsStatic)
                        {
                            method.Invoke(null, par);
                        }
                        else if (method == null || target == null)
                        {
                            ReportChartMessage(MessageSeverity.RecoverableError, MessageType.EventSystemError, gtbbp.ljpln(44641), gtbbp.ljpln(44611), new StackTrace().ToString(), false, null);
                        }
                        else
                        {
                            method.Invoke(target, par);
                        }
                    }
                    catch (TargetInvocationException)
                    {
                        // Only TargetInvocationException is caught. Reflection errors such as a
                        // parameter count or type mismatch with par propagate to the caller.
                        ReportChartMessage(MessageSeverity.RecoverableError, MessageType.EventSystemError, gtbbp.ljpln(45537), gtbbp.ljpln(45365), new StackTrace().ToString(), false, null);
                    }
                }

            }
            // True is returned both when the event was queued and when it was invoked, whatever
            // the handlers did.
            return true;
        }

        void CreateInitialScene()
        {
            if (m_rd == null) return;
            // The polyline is a small black L shape: from (200,200) to (202,200) to (202,202), 1
            // pixel wide, solid and without antialiasing. It is drawn only when a renderer exists.
            ElvaRo.RenderingDefinitions.PointFloat[] points = new ElvaRo.RenderingDefinitions.PointFloat[3];
            points[0].X = 200;
            points[0].Y = 200f;
            points[1].X = 202;
            points[1].Y = 200f;
            points[2].X = 202;
            points[2].Y = 202;
            m_rd.DrawPolyLine(points, 1f, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None, global::ElvaRo.RenderingDefinitions.ColorRD.Black.ToArgb(), ElvaRo.RenderingDefinitions.LineJointMitering.Rounded);
        }

        void AddPointValueTipToCollection(string strText)
        {
            // The overlay object is created once and reused, but its text and position are set
            // again on every call, so chart resizes are followed.
            if (_licensingNag == null)
            {
                _licensingNag = new Nags.LicensingNag();
            }
            _licensingNag._label.m_strText = strText;
            _licensingNag._label.m_pnLocation.m_dX = m_iChartWidth / 2d;
            _licensingNag._label.m_pnLocation.m_dY = m_iChartHeight / 2d;
            DrawOverlayLabel(_licensingNag._label);
        }

        void AddMemoryUsageNoticeToCollection()
        {
            if (_evaluationNag == null)
            {
                _evaluationNag = new Nags.EvaluationNag(this);
            }

            // The label is centred on the chart. An 800x600 chart gives a location of (400, 300).
            _evaluationNag._label.m_pnLocation.m_dX = m_iChartWidth / 2d;
            _evaluationNag._label.m_pnLocation.m_dY = m_iChartHeight / 2d;

            if (IsDesignMode())
            {
                // The halving changes the cached label's bitmap size in place. For example,
                // 200x100 becomes 100x50.
                _evaluationNag._label.m_fill.Bitmap.m_iImageHeight = _evaluationNag._label.m_fill.Bitmap.m_iImageHeight / 2;
                _evaluationNag._label.m_fill.Bitmap.m_iImageWidth = _evaluationNag._label.m_fill.Bitmap.m_iImageWidth / 2;
            }

            DrawOverlayLabel(_evaluationNag._label);
        }

        void AddStatisticsOverlayToCollection(string strTextStatisticsHeader, bool bUsePerfChart)
        {
            if (_trialTimeAllmostOverNag == null)
            {
                _trialTimeAllmostOverNag = new Nags.TrialTimeAllmostOverNag(this, strTextStatisticsHeader, bUsePerfChart);
            }

            // The location is the bottom-right corner minus lmtbt's margin, half the label size
            // and 10 pixels. With width 800, right margin 20 and label width 200, that is
            // 800-20-100-10 = 670. The result then goes through DpiHelper.PxToDip and is
            // multiplied by DpiXFactor, and the Y value is computed the same way.
            _trialTimeAllmostOverNag._label.m_pnLocation.m_dX = DpiHelper.DpiXFactor * DpiHelper.PxToDip((m_iChartWidth - lmtbt.m_iMarginRight - _trialTimeAllmostOverNag._label.m_size.m_dWidth / 2.0 - 10.0), true);
            _trialTimeAllmostOverNag._label.m_pnLocation.m_dY = DpiHelper.DpiYFactor * DpiHelper.PxToDip((m_iChartHeight - lmtbt.m_iMarginBottom - _trialTimeAllmostOverNag._label.m_size.m_dHeight / 2.0 - 10.0), true);

            DrawOverlayLabel(_trialTimeAllmostOverNag._label);
        }

        void AddPrerelease3DSupportNoticeToCollection()
        {
            if (_academicNag == null)
            {
                _academicNag = new Nags.AcademicNag(this);
            }
            _academicNag._label.m_pnLocation.m_dX = m_iChartWidth / 2d;
            _academicNag._label.m_pnLocation.m_dY = m_iChartHeight / 2d;
            DrawOverlayLabel(_academicNag._label);
        }

        private void AddLicenseNoticeToCollection()
        {
            if (_subscriptionExpiredNag == null)
            {
                _subscriptionExpiredNag = new Nags.SubscriptionEndedNag(this);
            }
            // The location is inset by half the label size from the bottom-right corner. An
            // 800x600 chart with a 200x40 label gives (700, 580).
            _subscriptionExpiredNag._label.m_pnLocation.m_dX = m_iChartWidth - _subscriptionExpiredNag._label.m_size.m_dWidth / 2d;
            _subscriptionExpiredNag._label.m_pnLocation.m_dY = m_iChartHeight - _subscriptionExpiredNag._label.m_size.m_dHeight / 2d;
            DrawOverlayLabel(_subscriptionExpiredNag._label);
        }

        private void GetD2DDriverDescription()
        {
            RenderDeviceInfo deviceInfo = GetRenderDeviceInfo();
            // The text joins the device description, engine name and feature level, with separator
            // strings from gtbbp.ljpln between them. An extra suffix is appended when D2D v11 is
            // not supported.
            m_szRenderDeviceAndD2D10DriverAndDeviceInfo = deviceInfo.Description + gtbbp.ljpln(45423) + deviceInfo.EngineName + gtbbp.ljpln(45399) + deviceInfo.RenderDeviceFeatureLevel.ToString();
            if (!deviceInfo.D2Dv11Supported)
            {
                m_szRenderDeviceAndD2D10DriverAndDeviceInfo += gtbbp.ljpln(45380);
            }
        }
        internal void UpdateHintAndStatisticsCollection()
        {
            #region Statistics

            if (m_chartOptions != null)
            {
                // The hint is cleared only when chart options exist, and then it is refilled only
                // when hints are enabled for the current mode.
                m_strHint = "";
                if (m_chartOptions.m_ShowHints == HintsVisible.Always || (m_chartOptions.m_ShowHints == HintsVisible.DesignTime && IsDesignMode()))
                {
                    // The active view lmtbt decides which checks run. A polar chart needs both
                    // m_viewPolar and at least one polar axis.
                    if ((object)lmtbt is ElvaRo.WinForms.Charting.Views.ViewPolar.ViewPolar)
                    {
                        if (m_viewPolar == null)
                        {
                            m_strHint = gtbbp.ljpln(45244);
                            return;
                        }
                        var viewPolar = (object)lmtbt as ElvaRo.WinForms.Charting.Views.ViewPolar.ViewPolar;
                        var numPolarAxes = viewPolar.m_listAxesPolar != null ? viewPolar.m_listAxesPolar.Count : 0;
                        if (numPolarAxes == 0)
                        {
                            m_strHint = gtbbp.ljpln(45231);
                            return;
                        }
                    }
                    else if ((object)lmtbt is ElvaRo.WinForms.Charting.Views.ViewXY.ViewXY)
                    {
                        if (m_viewXY == null)
                        {
                            m_strHint = gtbbp.ljpln(45310);
                            return;
                        }

                        var viewXY = (object)lmtbt as ElvaRo.WinForms.Charting.Views.ViewXY.ViewXY;
                        var noXAxes = viewXY.m_listXAxes != null ? viewXY.m_listXAxes.Count : 0;
                        var noYAxes = viewXY.m_listYAxes != null ? viewXY.m_listYAxes.Count : 0;

                        // For an XY chart, having neither axis kind gives one fixed message.
                        // Missing only one kind builds a message with that kind's name inserted
                        // twice; for example, 0 X axes and 2 Y axes picks the string for key
                        // 45093.
                        if (noXAxes == 0 || noYAxes == 0)
                        {
                            if (noXAxes == 0 && noYAxes == 0)
                            {
                                m_strHint = gtbbp.ljpln(45290);
                                return;
                            }

                            string axType = noXAxes == 0 ? gtbbp.ljpln(45093) : gtbbp.ljpln(45095);
                            m_strHint = gtbbp.ljpln(45099) + axType + gtbbp.ljpln(45100) + axType + gtbbp.ljpln(45079);
                        }
                    }
                }
            }

            #endregion Statistics
        }
        #endregion Methods
    }
}
