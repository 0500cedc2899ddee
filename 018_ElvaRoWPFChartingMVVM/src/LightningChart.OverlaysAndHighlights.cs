/*
 * Releases and rebuilds rendering resources, dispatches chart events, and draws overlays and
 * annotations on top of the chart for one LightningChart instance. FreeUnmanagedResources and
 * BeginDataRecovery handle engine changes, disposal and a lost rendering device: draw data is
 * either disposed or marked dirty, the engine is switched back to the original if a second one was
 * swapped in, and recreation is queued on the dispatcher. The Render* methods place overlay labels
 * through RenderOverlayLabel, and the Paint* methods place the same labels through amyds; both
 * sets share the lazily created nag fields. DrawAnnotation draws each annotation part by part, and
 * most parts follow the same stencil pattern: ClearStencil, DrawDataAsStencil, paint,
 * DisableStencil, with antialiasing switched on and off around them. RestoreAfterExport and
 * WaitForFrameTime support image export by restoring margins and spacing frames.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.EventMarkers;
using ElvaRo.WPF.ChartingMVVM.Nags;
using ElvaRo.Common.InternalExtensions;
using BitmapAntialiasOptions = ElvaRo.WPF.BindableCharting.BitmapAntialiasOptions;

namespace ElvaRo.WPF.ChartingMVVM
{
    using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Frees unmanaged resources allocated for drawing.
        /// </summary>
        internal void FreeUnmanagedResources(ElvaRo.Common.InternalEnums.FreeDrawDataReason cleanupMode)
        {
            if (m_rd != null)
            {
                ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(this, ref m_renderTargetTextureEnhancedAA);

                // ViewXY.
                bool bDeviceLost = cleanupMode == ElvaRo.Common.InternalEnums.FreeDrawDataReason.EngineChanged || cleanupMode == ElvaRo.Common.InternalEnums.FreeDrawDataReason.Disposing;
                // bDeviceLost is true only for EngineChanged and Disposing; for any other reason,
                // draw data objects below are kept and flagged for rebuilding instead of disposed.
                if (m_viewXY != null)
                {
                    m_viewXY.anbcg();
                    // Series draw data gets only the device-lost flag, while the view's own
                    // FreeDrawData gets the full cleanup reason.
                    m_viewXY.FreeAllSeriesDrawData(bDeviceLost);
                    m_viewXY.FreeDrawData(cleanupMode);

                    // Only when the device is lost is each marker's draw data disposed and set to
                    // null; otherwise the object survives and only its vertex data is flagged
                    // dirty.
                    if (m_viewXY.m_listChartEventMarkers != null)
                    {
                        foreach (ChartEventMarker emarker in m_viewXY.m_listChartEventMarkers ?? global::tasph<ChartEventMarker>.amsyy)
                        {
                            if (bDeviceLost)
                            {
                                global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref emarker.m_dd);
                            }
                            else
                            {
                                if (emarker.m_dd != null)
                                {
                                    emarker.m_dd.MarkVertexDataDirty();
                                }
                            }
                        }
                    }
                }
                // View3D
                if (m_view3D != null)
                {
                    // Volume model draw data and axis title bitmaps are handled on every cleanup;
                    // the mesh rerender step runs only when the device is lost.
                    m_view3D.FreeDrawDataOfVolumeModels();
                    m_view3D.SetAxisTitlesToBitmaps();
                    if (bDeviceLost)
                    {
                        m_view3D.OnMeshModelRerender();
                    }
                }
                // ViewPie3D
                if (m_viewPie3D != null)
                {
                    m_viewPie3D.anbcg();
                }
                // ViewPolar.
                if (m_viewPolar != null)
                {
                    m_viewPolar.anbcg();
                    m_viewPolar.FreeAllSeriesDrawData(bDeviceLost);
                }
                // The Smith view also frees its marker draw data, with the same device-lost flag
                // as its series.
                if (m_viewSmith != null)
                {
                    m_viewSmith.anbcg();
                    m_viewSmith.FreeAllSeriesDrawData(bDeviceLost);
                    m_viewSmith.FreeMarkersDrawData(bDeviceLost);
                }
                // These two chart-level draw data objects are disposed whatever the reason, as
                // long as an engine exists.
                if (m_ddFillChartStencil != null)
                {
                    global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddFillChartStencil);
                }
                if (m_ddFillWholeArea != null)
                {
                    global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddFillWholeArea);
                }
            }

            // This cleanup and the rounded background stencil below sit outside the m_rd check, so
            // they run even when no engine is present.
            if (m_fillBackground != null)
            {
                global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_fillBackground.m_ddFill);
                global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_fillBackground.m_ddStencil);
            }

            if (m_ddBGRoundStencil != null)
            {
                global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddBGRoundStencil);
            }
        }

        /// <summary>
        /// Puts the chart into waiting-for-device mode: it undoes any engine swap, stops a drawing
        /// state, and queues StartDeviceRecreationTimer once.
        /// </summary>
        internal void BeginDataRecovery()
        {
            #region Checks.

            if (m_bDisposed)
            {
                return;
            }
            // A running recreation timer means recovery is already under way, so a second call
            // changes nothing.
            if (ChartTools.IsTimerEnabled(m_timerRenderDeviceRecreater))
            {
                return;
            }

            #endregion

            // [1*] Stop any animation.
            if (m_OrgEngine == m_rd && m_rd != null)
            {
                // When the original engine is the very object in use, clearing m_OrgEngine stops
                // the swap below from disposing the engine that must stay active.
                m_OrgEngine = null;
            }
            if (m_OrgEngine != null)
            {
                // Assets are released before the swap, and the old engine is disposed only after
                // m_rd points to the original engine and the font measurer is cleared.
                ReleaseAssets(false);
                // Switch over to the original engine if animator is used.
                IRenderingEngine dispose = m_rd;
                m_rd = m_OrgEngine;
                m_OrgEngine = null;

                // Event references to the old engine need to removed.
                setFontMeasurer(null);

                // Release the resource.
                dispose.Dispose();
            }

            // Update status. This prevents trying to use the rendering engine from main thread.
            lock (m_renderingStateLock)
            {
                // Only the Drawing state is lowered to DrawingEnabled; any other state is left as
                // it is, and the check and change form one step under m_renderingStateLock.
                if (m_renderingState == LightningChart.RenderingState.Drawing)
                {
                    m_renderingState = LightningChart.RenderingState.DrawingEnabled;
                }
            }

            // This runs before the device-state check, so a repeated call still shows the engine
            // error if one is due.
            ShowEngineErrorIfNeeded();

            // Go into data recovery mode.
            if (m_deviceState == LightningChart.DeviceState.DeviceNotAvailableWaitingCreationOnTimer)
            {
                // Once in amygi mode, no further StartDeviceRecreationTimer callback is queued. A repeated call only
                // redoes the engine and state steps above.
                return;
            }

            // BeginInvoke returns without waiting, so StartDeviceRecreationTimer runs later on the control's
            // dispatcher, not inside this call.
            base.Dispatcher.BeginInvoke(new Action(StartDeviceRecreationTimer), Array.Empty<object>());
            // The state is set after queueing, and the early return above then keeps every later
            // call from queueing another timer start.
            m_deviceState = LightningChart.DeviceState.DeviceNotAvailableWaitingCreationOnTimer;
        }

        /// <summary>
        /// Invokes the handlers of an event, or queues the event to be raised after drawing.
        /// </summary>
        /// <param name="eventDelegate">Event delegate.</param>
        /// <param name="arguments">arguments.</param>
        internal bool RaiseEvent(Delegate eventDelegate, params object[] arguments)
        {
            // False is returned only for a null delegate or no active view; queued events and
            // handler failures still return true.
            if (eventDelegate == null || m_activeView == null)
            {
                return false;
            }
            // With the raise-after-draw option on, the event is only queued, under a lock on the
            // queue itself, and no handler runs here.
            if (m_chartOptions != null && m_chartOptions.m_bRaiseEventsAfterDraw && m_qDelegateEventsAfterDraw != null)
            {
                lock (m_qDelegateEventsAfterDraw)
                {
                    m_qDelegateEventsAfterDraw.Enqueue(new ElvaRo.RenderingDefinitions.DelegateListEntry(eventDelegate, arguments));
                }
                return true;
            }

            // Handlers are called one at a time by reflection with the same argument array, so
            // each one gets its own try block.
            Delegate[] array = eventDelegate.GetInvocationList();
            int num = 0;
            if (array != null)
            {
                num = array.Length;
            }
            for (int i = 0; i < num; i++)
            {
                try
                {
                    var method = array[i].Method;
                    var target = array[i].Target;
                    // Static handlers are invoked with a null target; instance handlers need a
                    // non-null target, or a recoverable error is reported and that handler is
                    // skipped.
                    if (method != null && method.IsStatic) method.Invoke(null, arguments);
                    else
                    if (method == null || target == null)
                    {
                        HandleChartMessage(MessageSeverity.RecoverableError, MessageType.EventSystemError, "Cannot invoke event handler method for event", "t== null or eventDelegate==null", new StackTrace().ToString(), false, null);
                    }
                    else
                    {
                        method.Invoke(target, arguments);
                    }
                }
                catch (TargetInvocationException)
                {
                    // An exception thrown inside a handler arrives wrapped in
                    // TargetInvocationException; it is reported and the loop moves on to the next
                    // handler.
                    HandleChartMessage(MessageSeverity.RecoverableError, MessageType.EventSystemError, "Cannot invoke event handler method for event", "Method.Invoke failed.", new StackTrace().ToString(), false, null);
                }
            }
            return true;
        }

        /// <summary>
        /// Draws three small test dots.
        /// </summary>
        private void DrawTestDots()
        {
            // Three points (200,200), (202,200) and (202,202) form two 2-pixel segments drawn as
            // one black, solid, 1-pixel, non-antialiased polyline.
            if (m_rd == null)
            {
                return;
            }
            PointFloat[] array = new PointFloat[3];
            array[0].X = 200f;
            array[0].Y = 200f;
            array[1].X = 202f;
            array[1].Y = 200f;
            array[2].X = 202f;
            array[2].Y = 202f;
            m_rd.DrawPolyLine(array.RDConv(), 1f, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, global::ElvaRo.RenderingDefinitions.LineAntialias.None, ColorRD.Black.ToArgb(), global::ElvaRo.RenderingDefinitions.LineJointMitering.Rounded);
        }

        /// <summary>
        /// Centers text into the middle of the canvas.
        /// </summary>
        /// <param name="str">String.</param>
        private void RenderCenterText(string str)
        {
            // The label object is created once and reused; only its text and position change on
            // later calls.
            if (_licensingNag == null)
            {
                _licensingNag = new OverlayToolSlot();
            }
            _licensingNag._label.m_strText = str;
            // Location is the client centre: an 800 x 600 client gives (400, 300).
            _licensingNag._label.m_pnLocation.m_dX = m_iClientSizeW / 2.0;
            _licensingNag._label.m_pnLocation.m_dY = m_iClientSizeH / 2.0;
            RenderOverlayLabel(_licensingNag._label);
        }

        /// <summary>
        /// Shows logo on top of rendering area.
        /// </summary>
        private void RenderLogo()
        {
            if (_evaluationNag == null)
            {
                _evaluationNag = new OverLayImageGame(this);
            }
            _evaluationNag._label.m_pnLocation.m_dX = m_iClientSizeW / 2.0;
            _evaluationNag._label.m_pnLocation.m_dY = m_iClientSizeH / 2.0;
            // In design mode the stored bitmap width and height are integer-divided by two on this
            // call, e.g. 301 becomes 150; the values live on the kept nag object.
            if (DesignMode())
            {
                _evaluationNag._label.m_fill.Bitmap.m_iImageHeight /= 2;
                _evaluationNag._label.m_fill.Bitmap.m_iImageWidth /= 2;
            }
            RenderOverlayLabel(_evaluationNag._label);
        }
        /// <summary>
        /// Shows watermark.
        /// </summary>
        private void RenderWatermark(string customText, bool boldMainText)
        {
            if (_trialTimeAllmostOverNag == null)
            {
                // customText and boldMainText take effect only when the nag is first built; later
                // calls with other values leave the existing label unchanged.
                _trialTimeAllmostOverNag = new TrialTimeAllmostOverNag(this, customText, boldMainText);
            }
            // X is the client width minus the right margin, half the label width and 10 pixels,
            // converted to DIPs and scaled by the DPI factor: width 1000, margin 50, label 200
            // gives 840 before conversion. m_activeView must be set.
            _trialTimeAllmostOverNag._label.m_pnLocation.m_dX = DpiHelper.DpiXFactor * DpiHelper.PxToDip(m_iClientSizeW - m_activeView.m_iMarginRight - _trialTimeAllmostOverNag._label.m_size.m_dWidth / 2.0 - 10.0, true);
            _trialTimeAllmostOverNag._label.m_pnLocation.m_dY = DpiHelper.DpiYFactor * DpiHelper.PxToDip(m_iClientSizeH - m_activeView.m_iMarginBottom - _trialTimeAllmostOverNag._label.m_size.m_dHeight / 2.0 - 10.0, true);

            RenderOverlayLabel(_trialTimeAllmostOverNag._label);
        }

        /// <summary>
        /// Centers copyright into the middle of rendering area.
        /// </summary>
        private void RenderCopyright()
        {
            if (_academicNag == null)
            {
                _academicNag = new OverLayImageBrush(this);
            }
            _academicNag._label.m_pnLocation.m_dX = m_iClientSizeW / 2.0;
            _academicNag._label.m_pnLocation.m_dY = m_iClientSizeH / 2.0;
            RenderOverlayLabel(_academicNag._label);
        }
        /// <summary>
        /// Shows disclaimer in the bottom right corner.
        /// </summary>
        private void RenderDisclaimer()
        {
            if (_subscriptionExpiredNag == null)
            {
                _subscriptionExpiredNag = new SubscriptionEndedNag(this);
            }
            // Both coordinates subtract half the label size from the client size: a 1000 x 600
            // client and a 200 x 40 label give (900, 580).
            _subscriptionExpiredNag._label.m_pnLocation.m_dX = m_iClientSizeW - _subscriptionExpiredNag._label.m_size.m_dWidth / 2.0;
            _subscriptionExpiredNag._label.m_pnLocation.m_dY = m_iClientSizeH - _subscriptionExpiredNag._label.m_size.m_dHeight / 2.0;
            RenderOverlayLabel(_subscriptionExpiredNag._label);
        }

        private void UpdateRenderDeviceDescription()
        {
            RenderDeviceInfo displayAdapterInfo = GetRenderDeviceInfo();
            // The text reads "Description - EngineName - FeatureLevel", with a suffix added when
            // the 2D canvas lacks DirectX 11 support.
            m_strRenderType = displayAdapterInfo.Description + " - " + displayAdapterInfo.EngineName + " - " + displayAdapterInfo.RenderDeviceFeatureLevel.ToString();
            if (!displayAdapterInfo.D2Dv11Supported)
            {
                m_strRenderType += " (2D Canvas lacks DirectX 11 support).";
            }
        }

        internal void UpdateHintText()
        {
            if (m_chartOptions != null)
            {
                // The hint is reset to empty before any test, so it stays empty unless a case
                // below sets it; with no chart options, the old hint is kept.
                m_strHint = "";
                // Hints apply when the option is Always, or when it is DesignTime and the chart is
                // in design mode.
                if (m_chartOptions.m_ShowHints == HintsVisible.Always || (m_chartOptions.m_ShowHints == HintsVisible.DesignTime && DesignMode()))
                {
                    if (m_activeView is ElvaRo.WPF.ChartingMVVM.Views.ViewPolar.ViewPolar)
                    {
                        if (m_viewPolar == null)
                        {
                            m_strHint = "ViewPolar has not been created using public API.";
                        }
                        else
                        {
                            ElvaRo.WPF.ChartingMVVM.Views.ViewPolar.ViewPolar viewPolarLocal = m_activeView as ElvaRo.WPF.ChartingMVVM.Views.ViewPolar.ViewPolar;
                            // A null axis list counts as zero axes.
                            if ((viewPolarLocal.m_listAxesPolar != null ? viewPolarLocal.m_listAxesPolar.Count : 0) == 0)
                            {
                                m_strHint = "ViewPolar has been created with default initial values. \r\nYou should setup the view using public API \r\nusing Data, AxesPolar and Series Public classes.";
                            }
                        }
                    }
                    else if (m_activeView is ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ViewXY)
                    {
                        if (m_viewXY == null)
                        {
                            m_strHint = "ViewXY has not been created using public API.";
                        }
                        else
                        {
                            ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ViewXY viewXYLocal = m_activeView as ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ViewXY;
                            // A null or empty list marks that axis direction as undefined.
                            bool bXaxesUndefined = (viewXYLocal.m_listXAxes != null ? viewXYLocal.m_listXAxes.Count : 0) == 0;
                            bool bYaxesUndefined = (viewXYLocal.m_listYAxes != null ? viewXYLocal.m_listYAxes.Count : 0) == 0;
                            if (bXaxesUndefined || bYaxesUndefined)
                            {
                                if (bXaxesUndefined && bYaxesUndefined)
                                {
                                    m_strHint = "ViewXY has been created with default initial values. \r\nYou should setup the view using public API \r\nusing Data, Axes and Series Public classes.";
                                }
                                else
                                {
                                    // When just one direction is missing it is named in the text:
                                    // no X axes gives "ChartXY.ViewX.Axes.Add()".
                                    string missing = bXaxesUndefined ? "X" : "Y";
                                    m_strHint = "ViewXY has been created with default initial values. \r\nYou should setup the view using public API \r\nusing Data, Axes and Series Public classes. \r\nView has no ( " + missing + " ) Axes defined. You shoud add one using\r\nChartXY.View" + missing + ".Axes.Add() metod.";
                                }
                            }
                        }
                    }
                }
            }
        }

        private void RenderHintText()
        {
            // Nothing is drawn without a license, when its Status is 0, or when the engine is not
            // a RenderingEngineBase.
            if (m_license == null || m_license.Status == 0)
            {
                return;
            }
            if (m_rd == null || !(m_rd is RenderingEngineBase))
            {
                return;
            }
            // The hint is rebuilt on every render so it follows the current view and options.
            UpdateHintText();
            if (string.IsNullOrEmpty(m_strHint))
            {
                return;
            }
            if (m_fontHintText == null)
            {
                m_fontHintText = DefaultFonts.Create(FontUsage.ChartHint);
            }
            PointFloat location;
            // Without the evaluation label the text sits at the client centre; with it, the point
            // moves down by half the label height: label at (400,300), height 100, gives
            // (400,350).
            if (_evaluationNag == null)
            {
                location = new PointFloat(m_iClientSizeW / 2f, m_iClientSizeH / 2f);
            }
            else
            {
                location = new PointFloat((float)_evaluationNag._label.m_pnLocation.m_dX, (float)(_evaluationNag._label.m_pnLocation.m_dY + (_evaluationNag._label.Size.Height / 2.0)));
            }
            m_rd.DrawString(m_strHint, location.RDConv(), m_fontHintText, m_colorHintText, global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Far);
        }

        private void RenderDebugData()
        {
            // The debug text is drawn only with an engine and the debug-data option on.
            if (m_rd == null || !m_chartOptions.m_bShowDebugData)
            {
                return;
            }
            if (m_fontRenderType == null)
            {
                m_fontRenderType = DefaultFonts.Create(FontUsage.RenderingDebugInfo);
            }
            // The format becomes "{0,-42} {1,9}": the first value left-aligned in 42 characters,
            // the second right-aligned in 9.
            string format = "{0,-" + 42 + "} {1," + 9 + "}";
            string s = "";
            // When amxee is set, a fixed key-help text replaces the status line.
            if (amxee)
            {
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.AppendLine("Press F5 to deactivate this data view.");
                stringBuilder.AppendLine("Press F6 to enable/disable invert screen colors.");
                stringBuilder.AppendLine("");
                stringBuilder.AppendLine("Press F8 gives memory addresses to Copy/Paste.");
                stringBuilder.AppendLine("Press F9 breakpoint at end of batching.");
                stringBuilder.AppendLine("Press F10 free view including secondary");
                stringBuilder.AppendLine("Press F11 toggle drawing with vBuffers");
                stringBuilder.AppendLine("");
                stringBuilder.AppendLine("Press F12 toggle BitmapInterpolationMode.");
                stringBuilder.AppendLine("");
                stringBuilder.AppendLine("SpriteBatch.SharedUse shows handling for EngineState.");
                stringBuilder.AppendLine("");
                stringBuilder.AppendFormat(format, "BlendState.BlendOpColor", "Operation");
                stringBuilder.AppendFormat(format, "BlendState.SourceBlendColor", "Source");
                stringBuilder.AppendFormat(format, "BlendState.DestinationBlendColor", "Destination");
                stringBuilder.AppendLine("");
                stringBuilder.AppendLine("FillInterpolationMode ASTMB, ASTMF, AXFMN");
                stringBuilder.AppendLine("");
                stringBuilder.AppendLine("GPNMD - Draw arbitrary GDI polygon container");
                stringBuilder.AppendLine("");
                stringBuilder.AppendLine("SpriteBatch.IndexInBatch is the number");
                stringBuilder.AppendLine("of base shape being drawn within a batch");
                stringBuilder.AppendLine("");
                stringBuilder.AppendLine("SpriteBatch.SpriteIndex is number of API draw-call");
                stringBuilder.AppendLine("Red=IOException, White=Count dif in GroupByLayer");
                stringBuilder.AppendLine("");
                stringBuilder.AppendLine("ST=SpriteType, FM=FinalMachineCode, FP=FreePoints, FL=FreeLines, FT=FreeTriangles");
                stringBuilder.AppendLine("DG=DrawGsprite, DGA=DrawGsprite467, DA=DrawAlpha, FL=DrawField, 2SD=2PassSurfaceDraw,");
                s = stringBuilder.ToString();
            }
            else
            {
                // The status line is built from tab-separated pieces; several pieces stay empty
                // and add nothing.
                string value = m_renderOptions.m_fontsQuality.ToString();
                string arg = "";
                string text = arg + "\tFontsQuality: " + value;
                string text2 = "";
                string text3 = "";
                string str = "";
                string str2 = "";
                string arg2 = "";
                string str3 = "";
                if (m_rd != null)
                {
                    text2 = "\t";
                    str3 = "\tFrameCount: " + m_rd.FrameCount.ToString();
                }
                string text4 = "";
                string str4 = "";
                if (m_rd != null)
                {
                    // FPS is shown only when it is zero or more, formatted with one decimal, e.g.
                    // "FPS: 59.9".
                    double num = m_rd.FPS;
                    if (0.0 <= num)
                    {
                        str4 = "\tFPS: " + num.ToString("0.0");
                    }
                }
                string str5 = "";
                string str6 = "";
                string text5 = "";
                text5 += "\t";
                // The version shown is that of the executing assembly.
                System.Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                text5 = text5 + "LCUDeployment: " + version.ToString();
                if (Version.Length > 1)
                {
                    text5 += " CustomText=";
                }
                text5 += "\t";
                // The active view's debug string ends the line, so m_activeView must be set.
                s = m_strRenderType + text + str3 + str4 + str6 + text5 + text2 + str + str2 + arg2 + text2 + text3 + text4 + "\t" + str5 + text2 + m_activeView.m_DebugString;
            }
            // The text is drawn at (2,0) in light green with alpha 220.
            PointFloat location = new PointFloat(2f, 0f);
            ColorRD foreColor = ColorRD.FromArgb(220, ColorRD.LightGreen);
            m_rd.DrawString(s, location.RDConv(), m_fontRenderType, foreColor, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Far);
        }

        /// <summary>
        /// Centers text into the middle of the component canvas.
        /// </summary>
        /// <param name="str">String.</param>
        private void PaintCenterText(string str)
        {
            // The Paint* methods mirror the Render* ones but hand the label to amyds, and they
            // share the same nag fields, so a label made by one is reused by the other.
            if (_licensingNag == null)
            {
                _licensingNag = new OverlayToolSlot();
            }
            _licensingNag._label.m_strText = str;
            _licensingNag._label.m_pnLocation.m_dX = m_iClientSizeW / 2.0;
            _licensingNag._label.m_pnLocation.m_dY = m_iClientSizeH / 2.0;
            amyds(_licensingNag._label);
        }

        /// <summary>
        /// Shows logo on top of component area.
        /// </summary>
        private void PaintLogo()
        {
            if (_evaluationNag == null)
            {
                _evaluationNag = new OverLayImageGame(this);
            }
            _evaluationNag._label.m_pnLocation.m_dX = m_iClientSizeW / 2.0;
            _evaluationNag._label.m_pnLocation.m_dY = m_iClientSizeH / 2.0;
            amyds(_evaluationNag._label);
        }

        /// <summary>
        /// Centers copyright into the middle of component canvas.
        /// </summary>
        private void PaintCopyright()
        {
            if (_academicNag == null)
            {
                _academicNag = new OverLayImageBrush(this);
            }
            _academicNag._label.m_pnLocation.m_dX = m_iClientSizeW / 2.0;
            _academicNag._label.m_pnLocation.m_dY = m_iClientSizeH / 2.0;
            amyds(_academicNag._label);
        }
        /// <summary>
        /// Shows watermark in the middle of component canvas.
        /// </summary>
        private void PaintWatermark(string customText, bool boldMainText)
        {
            if (_trialTimeAllmostOverNag == null)
            {
                _trialTimeAllmostOverNag = new TrialTimeAllmostOverNag(this, customText, boldMainText);
            }
            // Unlike RenderWatermark, this centres the label with no margin, offset or DPI
            // conversion.
            _trialTimeAllmostOverNag._label.m_pnLocation.m_dX = m_iClientSizeW / 2.0;
            _trialTimeAllmostOverNag._label.m_pnLocation.m_dY = m_iClientSizeH / 2.0;
            amyds(_trialTimeAllmostOverNag._label);
        }

        /// <summary>
        /// Shows disclaimer in the bottom right corner of component canvas.
        /// </summary>
        private void PaintDisclaimer()
        {
            if (_subscriptionExpiredNag == null)
            {
                _subscriptionExpiredNag = new SubscriptionEndedNag(this);
            }
            // The same corner placement as RenderDisclaimer, without DPI conversion.
            _subscriptionExpiredNag._label.m_pnLocation.m_dX = m_iClientSizeW - _subscriptionExpiredNag._label.m_size.m_dWidth / 2.0;
            _subscriptionExpiredNag._label.m_pnLocation.m_dY = m_iClientSizeH - _subscriptionExpiredNag._label.m_size.m_dHeight / 2.0;
            amyds(_subscriptionExpiredNag._label);
        }

        /// <summary>
        /// Returns the canvas rectangle.
        /// </summary>
        internal RectangleRD CanvasRectangle
        {
            get
            {
                // A new rectangle is built on each read, with origin (0,0) and the current client
                // size.
                return new RectangleRD(0f, 0f, (float)m_iClientSizeW, (float)m_iClientSizeH);
            }
        }

        /// <summary>
        /// Draws background fill.
        /// </summary>
        private void DrawBackgroundFill()
        {
            if (m_fillBackground != null)
            {
                // The rectangle starts at -1 and grows by 1: an 800 x 600 client gives (-1, -1,
                // 801, 601), extending one pixel past the top and left edges.
                var boundsForBackgroundFill = new RectangleRD(-1f, -1f, (float)(m_iClientSizeW + 1), (float)(m_iClientSizeH + 1));

                FillRectangleClipped(boundsForBackgroundFill, m_fillBackground, false, RectangleRD.Empty);
            }
        }

        /// <summary>
        /// Draws an annotation to chart area. Notice that canvas has been resized if necessary
        /// and coordinate transformation has been performed if required.
        /// </summary>
        /// <param name="an">Annotation.</param>
        private void DrawAnnotation(AnnotationBase an, List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> grouping)
        {
            // Only the layer-0 draw data and coordinates of the annotation are used here.
            global::ElvaRo.RenderingEngine.DrawData aSeg = an.m_ddArrowBeginTip0;
            global::ElvaRo.RenderingEngine.DrawData bSeg = an.m_ddArrowEndTip0;
            global::ElvaRo.RenderingEngine.DrawData borderPath = an.m_ddBorder0;
            global::ElvaRo.RenderingEngine.DrawData roundedFillPath = an.m_ddBorderFill0;
            global::ElvaRo.RenderingEngine.DrawData fillPath = an.m_ddFillStencil0;
            global::ElvaRo.RenderingEngine.DrawData startDragPath = an.m_ddSelectedStateTargetNib0;
            global::ElvaRo.RenderingEngine.DrawData bodyDragPath = an.m_ddSelectedStateRotationNib0;
            global::ElvaRo.RenderingEngine.DrawData endDragPath = an.m_ddSelectedStateAnchorNib0;
            global::ElvaRo.RenderingEngine.DrawData[] handlePaths = an.m_aSelectedStateResizeNibsDD0;
            PointFloat lPosition = an.m_pnRenderLocationCoord0;
            SizeFloat anSize = an.m_renderFillSize0;
            PointFloat arrowStartCoord = an.m_pnTextLocation0;
            PointFloat arrowEndCoord = an.m_pnTextAnchor0;

            // Borders need border draw data, a visible border and a style other than Arrow.
            bool renderBorders = borderPath != null && an.m_bBorderVisible && an.m_style != AnnotationStyle.Arrow;

            // Fills need fill stencil data and a filled style.
            bool renderFills = fillPath != null && an.IsFilledStyle();

            // Shadow.
            var shadowA = an.m_ddShadowFillStencil0;
            // The shadow uses the body bounds shifted by the shadow offset: location (100,50),
            // size 40 x 20, offset (3,3) gives (83, 43, 40, 20).
            if (an.m_shadow.m_bVisible && shadowA != null && an.m_style != AnnotationStyle.Arrow)
            {
                var bounds = new RectangleRD(
                    lPosition.X - anSize.Width / 2f + an.m_shadow.m_offset.m_iX,
                    lPosition.Y - anSize.Height / 2f + an.m_shadow.m_offset.m_iY,
                    anSize.Width, anSize.Height);
                var f = new Fill(null);
                f.m_color = an.m_shadow.m_color;
                f.m_enumGradientFillType = GradientFill.Solid;

                // Antialiasing is enabled for the shadow only when no border will be drawn, but it
                // is switched off after the shadow in either case.
                if (!renderBorders)
                {
                    m_rd.EnableAntiAlias(true);
                }

                // The stencil is cleared, loaded with the shadow shape, and the solid shadow
                // rectangle is painted through it at the annotation's angle.
                m_rd.ClearStencil(m_colorStencilClear, 0);
                m_rd.DrawDataAsStencil(shadowA);

                m_PaintRectangle(bounds, an.m_pnRenderFillAnchor, f, false, RectangleRD.Empty, an.m_dAngle, BorderType.None, 0f, ColorRD.Transparent, ColorRD.Transparent, true);

                m_rd.DisableStencil();

                m_rd.EnableAntiAlias(false);

                // The temporary shadow fill is disposed right after use.
                f.Dispose();
            }

            global::ElvaRo.RenderingEngine.DrawData outlineA = an.m_ddArrowLineDrawData0;
            if (outlineA != null && an.IsArrowStyled())
            {
                // Antialiasing is turned on for the arrow only when its line style asks for it,
                // and turned off again at the end of this block.
                bool forceAntialias = an.m_lineStyleArrow.m_enumAntiAliasing != LineAntialias.None;
                if (forceAntialias)
                {
                    m_rd.EnableAntiAlias(true);
                }

                // For filled styles, the stencil holds the chart fill stencil with the fill path
                // cleared from it before the arrow line and both tips are drawn.
                if (renderFills)
                {
                    m_rd.ClearStencil(m_colorStencilClear, 0);
                    m_rd.DrawDataAsStencil(m_ddFillChartStencil);
                    m_rd.ClearDataFromStencil(fillPath);
                }

                m_rd.DrawWithDrawData(outlineA);

                if (aSeg != null)
                {
                    m_rd.DrawWithDrawData(aSeg);
                }

                if (bSeg != null)
                {
                    m_rd.DrawWithDrawData(bSeg);
                }

                if (renderFills)
                {
                    m_rd.DisableStencil();
                }
                if (forceAntialias)
                {
                    m_rd.EnableAntiAlias(false);
                }
            }

            if (renderFills)
            {
                // Antialiasing is on when the border is hidden, its antialiasing is not Normal, or
                // the fill has a non-zero bitmap smoothing filter.
                if (!an.m_bBorderVisible || an.m_lineStyleBorder.m_enumAntiAliasing != LineAntialias.Normal || an.m_fill.m_bitmapSmoothingFilter != 0)
                {
                    m_rd.EnableAntiAlias(true);
                }
                m_rd.ClearStencil(m_colorStencilClear, 0);
                m_rd.DrawDataAsStencil(fillPath);
                // Rounded styles add their rounded fill shape to the stencil on top of the fill
                // path.
                if (roundedFillPath != null)
                {
                    if (an.m_style == AnnotationStyle.RoundedCallout || an.m_style == AnnotationStyle.RoundedRectangle || an.m_style == AnnotationStyle.RoundedRectangleArrow)
                    {
                        m_rd.DrawDataAsStencil(roundedFillPath);
                    }
                }
                // Antialiasing is switched off before painting unless a border is drawn and the
                // smoothing filter is non-zero.
                if (!renderBorders || an.m_fill.m_bitmapSmoothingFilter == 0)
                {
                    m_rd.EnableAntiAlias(false);
                }
                // The bounds are centred on the render location: (100,50) with size 40 x 20 gives
                // (80, 40, 40, 20).
                var bounds = new RectangleRD(
                    lPosition.X - anSize.Width / 2f,
                    lPosition.Y - anSize.Height / 2f,
                    anSize.Width, anSize.Height);
                m_PaintRectangle(bounds, an.m_pnRenderFillAnchor, an.m_fill, false, RectangleRD.Empty, an.m_dAngle, BorderType.None, 0f, ColorRD.Transparent, ColorRD.Transparent, true);

                #region Draw highlight fill

                // The highlight is drawn when a non-zero interaction state is kept, or when the
                // user has set a highlight.
                if ((an.m_interactionState != 0 && an.m_bKeepCurrentState) || an.m_bUserSetHighlight)
                {
                    if (an.m_mouseHighlight == Highlight.Blink
                        || an.m_mouseHighlight == Highlight.Simple)
                    {
                        ColorRD highlightColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient);
                        if (an.m_mouseHighlight == Highlight.Blink)
                        {
                            highlightColor = m_colorBlinkGradient;
                            // m_iActiveEffectCount counts every part drawn in the blink color; each blink branch
                            // in this file increments it.
                            m_iActiveEffectCount++;
                        }
                        else if (an.m_mouseHighlight == Highlight.Simple)
                        {
                            highlightColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient);
                        }
                        Fill highlightFill = new Fill(null);
                        // The highlight colour is painted at alpha 100 over the fill, with the
                        // same bounds, anchor, angle and stencil.
                        highlightFill.m_color = ColorRD.FromArgb(100, highlightColor);
                        highlightFill.m_enumStyle = RectFillStyle.ColorOnly;
                        highlightFill.m_enumGradientFillType = GradientFill.Solid;

                        m_PaintRectangle(bounds, an.m_pnRenderFillAnchor, highlightFill, false, RectangleRD.Empty, an.m_dAngle, BorderType.None, 0f,
                             ColorRD.Transparent, ColorRD.Transparent, true);

                        highlightFill.Dispose();
                        highlightFill = null;
                    }
                }

                #endregion

                // The stencil stays active until both the fill and its highlight are painted.
                m_rd.DisableStencil();
            }

            if (renderBorders)
            {
                // Border antialiasing follows the border line style and is turned off again after
                // drawing.
                bool aaBorder = an.m_lineStyleBorder.m_enumAntiAliasing != LineAntialias.None;
                if (aaBorder)
                {
                    m_rd.EnableAntiAlias(true);
                }
                DrawAnnotationBorder(0, an, borderPath);
                if (aaBorder)
                {
                    m_rd.EnableAntiAlias(false);
                }
            }

            if (an.m_textStyle.m_bVisible)
            {
                // The batch text list is emptied before DrawAnnotationText fills it again, so
                // texts from earlier frames do not pile up.
                an.m_listBatchTexts.Clear();
                DrawAnnotationText(an, arrowStartCoord, arrowEndCoord);
                // With layer grouping, this annotation's batch texts are added to the caller's
                // grouping list.
                if (an.m_bLayerGrouping)
                {
                    grouping.AddRange(an.m_listBatchTexts);
                }
            }

            // Annotation object drag'n'drop highlight.
            if (an.m_bKeepCurrentState || an.m_eMouseOverState != 0)
            {
                // Nibs are drawn with antialiasing and a highlight transparency of 50 whenever the
                // state is kept or the mouse is over the annotation.
                m_rd.EnableAntiAlias(true);
                if (startDragPath != null)
                {
                    DrawStartDragHighlight(an, ref startDragPath, 50.0);
                }
                // This call needs no null guard because DrawHandlesDragHighlight checks both the
                // rotation data and the resize array itself.
                DrawHandlesDragHighlight(an, ref bodyDragPath, handlePaths, 50.0);
                if (endDragPath != null)
                {
                    DrawEndDragHighlight(an, ref endDragPath, 50.0);
                }
                m_rd.EnableAntiAlias(false);
            }
        }

        private void DrawAnnotationBorder(int layerNumber, AnnotationBase an, global::ElvaRo.RenderingEngine.DrawData parc, global::ElvaRo.RenderingEngine.DrawData parc2 = null)
        {
            // An opaque border (alpha 255) is drawn straight from its draw data; a translucent one
            // is painted as a rectangle through a stencil made from it.
            if (an.m_lineStyleBorder.m_color.A == 255)
            {
                if (parc2 != null)
                {
                    // When a second path is given, it is cleared from the stencil so that area is
                    // left out of the border.
                    m_rd.ClearStencil(m_colorStencilClear, 0);
                    m_rd.DrawDataAsStencil(parc);
                    m_rd.ClearDataFromStencil(parc2);
                }
                m_rd.DrawWithDrawData(parc);
                if (parc2 != null)
                {
                    m_rd.DisableStencil();
                }
            }
            else
            {
                m_rd.ClearStencil(m_colorStencilClear, 0);
                m_rd.DrawDataAsStencil(parc);

                if (parc2 != null)
                {
                    m_rd.ClearDataFromStencil(parc2);
                }
                RectangleRD rectF;
                // Layer 0 uses m_rectBorder0; any other layer number uses m_rectBorder1.
                if (layerNumber == 0)
                {
                    rectF = an.m_rectBorder0;
                }
                else
                {
                    rectF = an.m_rectBorder1;
                }
                // The annotation's border fill takes the line colour on every call, then is
                // painted unrotated with anchor (0.5, 0.5).
                an.m_fillBorder.m_color = an.m_lineStyleBorder.m_color;
                m_PaintRectangle(rectF, new PointFloat(0.5f, 0.5f), an.m_fillBorder, false, RectangleRD.Empty, 0.0, BorderType.None, 0f, ColorRD.Transparent, ColorRD.Transparent, true);
                m_rd.DisableStencil();
            }
        }

        private void DrawHandlesDragHighlight(AnnotationBase an, ref global::ElvaRo.RenderingEngine.DrawData parc, global::ElvaRo.RenderingEngine.DrawData[] paa, double highlightTransparency)
        {
            // Annotation drag highlight.
            if (parc != null)
            {
                global::ElvaRo.RenderingEngine.DrawData prarc = null;
                // The rotation nib is highlighted while rotating or while hovered; only the Simple
                // and Blink modes make a highlighted copy.
                if (an.m_eSelectedState == AnnotationBase.SelectedState.Rotating || an.m_eMouseOverState == AnnotationBase.MouseOverState.RotateNib)
                {
                    if (an.m_mouseHighlight == Highlight.Simple)
                    {
                        prarc = m_rd.MakeHighlightedTriangleDrawData(parc, ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), highlightTransparency);
                    }
                    else if (an.m_mouseHighlight == Highlight.Blink)
                    {
                        prarc = m_rd.MakeHighlightedTriangleDrawData(parc, m_colorBlinkGradient, highlightTransparency);
                        m_iActiveEffectCount++;
                    }
                }
                // A highlighted copy is drawn and disposed, leaving the original untouched;
                // without one, the original is drawn and the caller's reference is set to null
                // without disposing it.
                if (prarc != null)
                {
                    m_rd.DrawWithDrawData(prarc);
                    global::ElvaRo.RenderingEngine.DrawData.Dispose(prarc);
                }
                else
                {
                    m_rd.DrawWithDrawData(parc);
                    parc = null;
                }
            }

            if (paa != null)
            {
                int num = 0;
                foreach (global::ElvaRo.RenderingEngine.DrawData prarc2 in paa)
                {
                    global::ElvaRo.RenderingEngine.DrawData prarc3 = null;
                    // While resizing, every nib is highlighted; on hover only the nib whose index
                    // equals m_iHoveredNibIndex is, e.g. index 2 is the third array entry.
                    if (an.m_eSelectedState == AnnotationBase.SelectedState.Resizing || (an.m_iHoveredNibIndex == num && an.m_eMouseOverState == AnnotationBase.MouseOverState.ResizeNib))
                    {
                        if (an.m_mouseHighlight == Highlight.Simple)
                        {
                            prarc3 = m_rd.MakeHighlightedTriangleDrawData(prarc2, ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), highlightTransparency);
                        }
                        else if (an.m_mouseHighlight == Highlight.Blink)
                        {
                            prarc3 = m_rd.MakeHighlightedTriangleDrawData(prarc2, m_colorBlinkGradient, highlightTransparency);
                            m_iActiveEffectCount++;
                        }
                    }
                    if (prarc3 != null)
                    {
                        m_rd.DrawWithDrawData(prarc3);
                        prarc3.Dispose();
                    }
                    else
                    {
                        m_rd.DrawWithDrawData(prarc2);
                    }
                    num++;
                }
            }
        }

        /// <summary>
        /// The start nib is highlighted while adjusting the anchor or hovering the anchor nib; a
        /// highlighted copy is disposed after drawing.
        /// </summary>
        private void DrawStartDragHighlight(AnnotationBase an, ref global::ElvaRo.RenderingEngine.DrawData parc, double highlightTransparency)
        {
            // Annotation drag highlight.
            global::ElvaRo.RenderingEngine.DrawData prarc = null;
            if (an.m_eSelectedState == AnnotationBase.SelectedState.AdjustingAnchor || an.m_eMouseOverState == AnnotationBase.MouseOverState.AnchorNib)
            {
                if (an.m_mouseHighlight == Highlight.Simple)
                {
                    prarc = m_rd.MakeHighlightedTriangleDrawData(parc, ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), highlightTransparency);
                }
                else if (an.m_mouseHighlight == Highlight.Blink)
                {
                    prarc = m_rd.MakeHighlightedTriangleDrawData(parc, m_colorBlinkGradient, highlightTransparency);
                    m_iActiveEffectCount++;
                }
            }
            if (prarc != null)
            {
                m_rd.DrawWithDrawData(prarc);
                global::ElvaRo.RenderingEngine.DrawData.Dispose(prarc);
            }
            else
            {
                m_rd.DrawWithDrawData(parc);
            }
        }

        private void DrawEndDragHighlight(AnnotationBase an, ref global::ElvaRo.RenderingEngine.DrawData parc, double highlightTransparency)
        {
            // Annotation drag highlight.
            global::ElvaRo.RenderingEngine.DrawData prarc = null;
            // The end nib is highlighted while moving the target or hovering the target nib.
            if (an.m_eSelectedState == AnnotationBase.SelectedState.MovingTarget || an.m_eMouseOverState == AnnotationBase.MouseOverState.TargetNib)
            {
                if (an.m_mouseHighlight == Highlight.Simple)
                {
                    prarc = m_rd.MakeHighlightedTriangleDrawData(parc, ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), highlightTransparency);
                }
                else if (an.m_mouseHighlight == Highlight.Blink)
                {
                    prarc = m_rd.MakeHighlightedTriangleDrawData(parc, m_colorBlinkGradient, highlightTransparency);
                    m_iActiveEffectCount++;
                }
            }
            if (prarc != null)
            {
                m_rd.DrawWithDrawData(prarc);
                global::ElvaRo.RenderingEngine.DrawData.Dispose(prarc);
            }
            else
            {
                m_rd.DrawWithDrawData(parc);
            }
        }

        /// <summary>
        /// Saves the chart image to a file with the given size.
        /// </summary>
        public bool SaveToFile(string fileName, int width, int height, bool AllowScreenCoordinateChanges = true)
        {
            // Passes null as the second argument of the fuller overload.
            return SaveToFile(fileName, null, width, height, AllowScreenCoordinateChanges);
        }

        /// <summary>
        /// Saves the chart image to a file.
        /// </summary>
        public bool SaveToFile(string fileName)
        {
            // Forwards to the two-argument overload with null.
            return SaveToFile(fileName, null);
        }

        internal void RestoreAfterExport(int width, int height, Thickness margins, ChartUpdateTypes updateType, bool restartTimer)
        {
            // Clearing the captured values and turning automatic margins back on comes before the
            // update bracket, so EndUpdateChange lays out with them.
            m_changedSizeCaptureRestoreValues = null;
            m_bUpdateAutomaticMargins = true;
            InvalidateTitleLayout();
            BeginUpdateChange();
            restoreRenderOptions(updateType);
            // Each view gets its margins back; ViewXY also restores every axis title's distance
            // from its axis.
            switch (m_chartType)
            {
                case ActiveView.ViewXY:
                    m_viewXY.Margins = margins;
                    if (m_viewXY.m_listYAxes != null)
                    {
                        foreach (AxisY axisY in m_viewXY.m_listYAxes ?? global::tasph<AxisY>.amsyy)
                        {
                            // Each axis title's distance is restored from the value held in runtimeDistanceFromAxis.
                            axisY.m_title.m_iDistanceFromAxis = axisY.m_title.runtimeDistanceFromAxis;
                        }
                    }
                    if (m_viewXY.m_listXAxes != null)
                    {
                        foreach (AxisX axisX in m_viewXY.m_listXAxes ?? global::tasph<AxisX>.amsyy)
                        {
                            axisX.m_title.m_iDistanceFromAxis = axisX.m_title.runtimeDistanceFromAxis;
                        }
                    }
                    break;
                case ActiveView.View3D:
                    m_view3D.Margins = margins;
                    break;
                case ActiveView.ViewPie3D:
                    m_viewPie3D.Margins = margins;
                    break;
                case ActiveView.ViewPolar:
                    m_viewPolar.Margins = margins;
                    break;
                case ActiveView.ViewSmith:
                    m_viewSmith.Margins = margins;
                    break;
                default:
                    // An unknown chart type hits a debugger break, and no margins are restored.
                    Debugger.Break();
                    break;
            }
            // The exporting flag is cleared before the size update, so updateViewsize_internal
            // runs in normal mode.
            m_bExporting = false;
            updateViewsize_internal(width, height, false);
            EndUpdateChange(true);
            // The draw timer restarts only when asked and when it exists.
            if (restartTimer && m_tDrawTimer != null)
            {
                m_tDrawTimer.Start();
            }
        }

        private void WaitForFrameTime(long targetMilliseconds)
        {
            // The first call only creates and starts the stopwatch and returns at once, without
            // waiting.
            if (m_stopWatchSaveFrameTimeLimiter == null)
            {
                m_stopWatchSaveFrameTimeLimiter = new Stopwatch();
                m_stopWatchSaveFrameTimeLimiter.Start();
                return;
            }
            // The stopwatch is never reset here, so the wait is measured from its start: target 40
            // and elapsed 25 sleep 15 ms; elapsed 40 or more does not sleep.
            long remaining = targetMilliseconds - m_stopWatchSaveFrameTimeLimiter.ElapsedMilliseconds;
            if (0L < remaining)
            {
                ChartTools.Sleep((int)remaining);
            }
        }
    }
}
