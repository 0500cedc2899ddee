/*
 * Partial part of the chart control that turns WPF touch manipulation into zoom and pan on the
 * active view, hooks Win32 window messages to react to DPI and display changes, captures the
 * rendered chart to a bitmap and saves it to a file, and forwards mouse events to the base
 * control. OnManipulationDelta keeps running state between events: previous, reference and latest
 * touch points, cumulative zoom and translation, a throttling stopwatch, and the update depth
 * shared under m_syncRoot. A capture needs the renderer m_rd; without it, saving reports failure.
 * The file also holds small nested helper types: a renderer API selection, an export state record
 * and the ColorThemeChanged event arguments.
 */
namespace ElvaRo.WPF.ChartingMVVM
{
    using ElvaRo.DirectX;
    using ElvaRo.WPF.ChartingMVVM.Annotations;
    using ElvaRo.WPF.ChartingMVVM.Axes;
    using ElvaRo.WPF.ChartingMVVM.Legends;
    using ElvaRo.WPF.ChartingMVVM.Maps;
    using ElvaRo.WPF.ChartingMVVM.SeriesPolar;
    using ElvaRo.WPF.ChartingMVVM.SeriesXY;
    using ElvaRo.WPF.ChartingMVVM.Series3D;
    using ElvaRo.WPF.ChartingMVVM.Titles;
    using ElvaRo.WPF.ChartingMVVM.Views;
    using ElvaRo.WPF.ChartingMVVM.Views.View2D;
    using ElvaRo.WPF.ChartingMVVM.Views.View3D;
    using ElvaRo.WPF.ChartingMVVM.Views.ViewRound;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart: System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, ElvaRo.WPF.ChartingMVVM.IChartNode, IChartNodeInt, System.IDisposable
    {    
        /// <summary>
        /// Pairs a renderer API with a hardware flag and maps the pair to one of the four
        /// RendererDeviceType values; any API other than Direct3D9 or Direct3D11 throws
        /// NotImplementedException in both members.
        /// </summary>
        private struct RendererDeviceSelection
        {
            public ElvaRo.WPF.ChartingMVVM.LightningChart.RendererApi m_api;
            public bool m_bHardware;
            /// <summary>
            /// Direct3D9 yields 9 and Direct3D11 yields the FeatureNumberViewPie3D constant; the
            /// value depends only on m_api, not on m_bHardware.
            /// </summary>
            public int DirectXVersion
            {
                get
                {
                    if (m_api == ElvaRo.WPF.ChartingMVVM.LightningChart.RendererApi.Direct3D9)
                    {
                        return 9;
                    }
                    if (m_api == ElvaRo.WPF.ChartingMVVM.LightningChart.RendererApi.Direct3D11)
                    {
                        return FeatureNumberViewPie3D;
                    }
                    throw new System.NotImplementedException(StringTable.Get(31048));
                }
            }
            /// <summary>
            /// For example, Direct3D11 with m_bHardware false gives SoftwareOnlyD11, and Direct3D9
            /// with it true gives HardwareOnlyD9.
            /// </summary>
            public RendererDeviceType GetRendererDeviceType()
            {
                switch (m_api)
                {
                    case ElvaRo.WPF.ChartingMVVM.LightningChart.RendererApi.Direct3D9:
                        if (!m_bHardware)
                        {
                            return RendererDeviceType.SoftwareOnlyD9;
                        }
                        return RendererDeviceType.HardwareOnlyD9;
                    case ElvaRo.WPF.ChartingMVVM.LightningChart.RendererApi.Direct3D11:
                        if (!m_bHardware)
                        {
                            return RendererDeviceType.SoftwareOnlyD11;
                        }
                        return RendererDeviceType.HardwareOnlyD11;
                }
                throw new System.NotImplementedException(StringTable.Get(31167));
            }
        }

        /// <summary>
        /// Each delta is filtered step by step: incomplete arguments, single-finger gestures that
        /// aren't handled, events under 20 ms after the last applied update, an undefined touch
        /// angle, and movements below the sensitivity radius all return early. Only then is zoom
        /// and pan applied to the active view. Every path ends in base.OnManipulationDelta, so
        /// routed handling goes on whether or not the chart changed.
        /// </summary>
        protected override void OnManipulationDelta(ManipulationDeltaEventArgs e)
        {
            // Every later step reads the delta, the device or the manipulator list, so any missing
            // part ends handling here with an information message.
            if (e == null || e.DeltaManipulation == null || e.Device == null || e.Manipulators == null)
            {
                NotifyWaterMarkLimitation(MessageSeverity.Information, MessageType.InvalidPropertySetting, StringTable.Get(97631), StringTable.Get(97727), null, false, null);
                base.OnManipulationDelta(e);
                return;
            }

            Vector scale_delta_zoom = e.DeltaManipulation.Scale;
            Vector vTranslationDelta = e.DeltaManipulation.Translation;

            //Count manipulators
            int iCountManipulators = 0;
            // Manipulators is only enumerable, so it is counted by walking it.
            foreach (IManipulator manipulator in e.Manipulators)
                iCountManipulators++;
            // The gesture code keeps just two touch slots (indices 0 and 1 of the manipulator
            // vectors), so three or more fingers are treated as two after a notice.
            if (2 < iCountManipulators)
            {
                NotifyWaterMarkLimitation(MessageSeverity.Information, MessageType.InvalidPropertySetting, StringTable.Get(97283), StringTable.Get(97406), null, false, null);
                iCountManipulators = 2;
            }

            // True only for fewer than two fingers when neither multitouch handling nor one-finger
            // pan is on; such a gesture changes nothing on the chart, and a non-inertial one is
            // cancelled.
            bool bOneManipulator_InLongManipulation = iCountManipulators < 2 && !(m_bMultitouchHandlingOn || (true == m_bMultitouchHandlingOneFingerForPan));
            if (bOneManipulator_InLongManipulation)
            {
                //Check for cancel on one manipulator, long manipulation
                if (m_bMultitouchHandlingOn)
                {
                    CancelPreviousMultitouchManipulation();
                }
                else
                {
                    if (!e.IsInertial)
                        e.Cancel();                            
                }
                base.OnManipulationDelta(e);
                return;
            }

            //Multiply zoom delta.
            m_vMultiTouchZoomCumulative.X *= scale_delta_zoom.X;
            m_vMultiTouchZoomCumulative.Y *= scale_delta_zoom.Y;

            //Accumulate translation delta.
            if (FlowDirection == FlowDirection.LeftToRight)
                m_vPointMultitouchCumulTranslation.X += (float)(vTranslationDelta.X * m_fChartCoordFromWindowFactorX);
            else
                m_vPointMultitouchCumulTranslation.X -= (float)(vTranslationDelta.X * m_fChartCoordFromWindowFactorX);
            // Translation is converted from window to chart units with the per-axis factors; in
            // right-to-left layout the X delta is subtracted, because screen X runs mirrored
            // there.
            m_vPointMultitouchCumulTranslation.Y += (float)(vTranslationDelta.Y * m_fChartCoordFromWindowFactorY);

            // Throttle: until 20 ms have passed since the stopwatch was last restarted after an
            // applied update, nothing is applied, but the scale and translation above are already
            // accumulated, so skipped events are not lost.
            if (m_myStopWatch_MultiTouch.ElapsedMilliseconds < 20)
            {
                base.OnManipulationDelta(e);
                return;
            }

            //Mark multitouch handling as active.
            m_bMultitouchHandlingOn = true;

            //Initialize.
            bool bUpdate, bProcessZoomingOperation; uint uiUpdateDepth; int iStoredUpdateDepth; bool bProcessRotation = false; bool bProcessTranslation = false;
            // The current update depth is saved so that the increments made by zoom below can be
            // undone after the chart events fire.
            bUpdate = false; bProcessZoomingOperation = false; iStoredUpdateDepth = m_iUpdateDepth; 

            //Determine the valid relationship angle between the two latest touchpoints difference vector and its reference previous difference vector.
            double angle_deg = MT_GetRelationshipAngle_Deg(e);
            // An undefined angle means the two touch points can't be related; the previous points
            // are moved to the latest ones so the next delta is measured from here, and nothing is
            // applied.
            if (double.IsNaN(angle_deg))
            {
                m_manipolator_vector[0] = m_manipolator_vector_iter[0];
                m_manipolator_vector[1] = m_manipolator_vector_iter[1];
                base.OnManipulationDelta(e);
                return;
            }

            // First accepted cycle of a gesture: the latest points become both the per-cycle
            // previous points and the reference for the whole movement, and the start center is
            // stored.
            if (!m_bMultiTouchChartMoveTouchpoints_Init)
            {
                //Ok to start new pan/rotation/zoom.
                m_bMultiTouchChartMoveTouchpoints_Init = true;
                m_bMultiTouchChartMoveTouchpoints_InitPanRotate = true;
                //Store as zero time.
                m_manipolator_vector[0] = m_manipolator_vector_iter[0];
                m_manipolator_vector[1] = m_manipolator_vector_iter[1];
                //Store as reference for full-time movement.
                m_manipolator_vector_ref[0] = m_manipolator_vector_iter[0];
                m_manipolator_vector_ref[1] = m_manipolator_vector_iter[1];
                //Store centerpoint of zero time.
                MT_PermanentCenterPointStoring(m_manipolator_vector_iter);                        
            }

            // The trigger factor defaults to 2.0; ViewXY, View3D and ViewPie3D replace it with
            // their own multitouch sensitivity option.
            double dFactorToTriggerMultiTouchMove = 2.0;
            if (this.m_chartType == ActiveView.ViewXY)
            {
                dFactorToTriggerMultiTouchMove = m_viewXY.m_zoomPanOptions.m_dMultiTouchSensitivity;
            }
            else if (this.m_chartType == ActiveView.View3D)
            {
                dFactorToTriggerMultiTouchMove = m_view3D.m_zoomPanOptions.m_dMultiTouchSensitivity;
            }
            else if (this.m_chartType == ActiveView.ViewPie3D)
            {
                dFactorToTriggerMultiTouchMove = m_viewPie3D.m_zoomPanOptions.m_dMultiTouchSensitivity;
            }

            double dMovesum = MathRoutines.GetPointDistance(m_manipolator_vector_iter[0], m_manipolator_vector[0]) + MathRoutines.GetPointDistance(m_manipolator_vector_iter[1], m_manipolator_vector[1]);
            // Sum of both fingers' travel since the previous accepted cycle against radius times
            // factor; with a radius of 3 and a factor of 2 the limit is 6, so moves of 2 and 3
            // pixels (sum 5) are ignored. The previous points stay unchanged, so small moves keep
            // adding up until they pass the limit.
            if (dMovesum < m_fMultiTouch_RadiusToTreatAsZero * dFactorToTriggerMultiTouchMove)
            {
                //Ignore this zoom/pan/rotate trigger -> don't update.
                base.OnManipulationDelta(e);
                return;
            }

            //Compute pan deltas as the average movement of the touch points.
            float pan_deltaX = ((m_manipolator_vector[0].X - m_manipolator_vector_iter[0].X) + (m_manipolator_vector[1].X - m_manipolator_vector_iter[1].X)) / 2f;
            // Averages of both fingers, with opposite sign conventions: X is previous minus
            // latest, Y is latest minus previous. Both fingers moving 10 px right gives pan_deltaX
            // = -10, and moving 4 px down gives pan_deltaY = +4.
            float pan_deltaY = ((m_manipolator_vector_iter[0].Y - m_manipolator_vector[0].Y) + (m_manipolator_vector_iter[1].Y - m_manipolator_vector[1].Y)) / 2f;

            //Set new as reference for next cycle.                    
            m_manipolator_vector[0] = m_manipolator_vector_iter[0];
            // The previous points may move only after the deltas above are taken from them;
            // swapping the order would always give zero pan.
            m_manipolator_vector[1] = m_manipolator_vector_iter[1];

            //Compute zoom/pan/rotate center point = average of the two latest touch points.
            m_fGetMultitouch_PanCenterPoint_X = (m_manipolator_vector_iter[0].X + m_manipolator_vector_iter[1].X) / 2f;
            // Midpoint of the two latest touch points, used as the zoom, pan and rotate center for
            // this cycle.
            m_fGetMultitouch_PanCenterPoint_Y = (m_manipolator_vector_iter[0].Y + m_manipolator_vector_iter[1].Y) / 2f;

            //Determine the actions to undertake.
            if (!MT_DetermineProcessActions(ref bProcessZoomingOperation, ref bProcessTranslation))
            {
                // When no action is chosen, nothing is applied, but the previous points were
                // already advanced, so the next cycle measures from here.
                base.OnManipulationDelta(e);
                return;
            }

            //Start new update level.
            uiUpdateDepth = 0;

            //2. EXECUTE ZOOM
            if (bProcessZoomingOperation)
            {
                // The update depth is shared state and is raised only under m_syncRoot; it is set
                // back to the saved value after the chart events fire.
                lock (m_syncRoot)
                {
                    m_iUpdateDepth++;
                }                        

                // Product of both axis scales as an area change; below 1 the fingers pinched in,
                // so zoom goes in the -1 direction. For example, 0.9 × 0.95 = 0.855 gives -1,
                // while 1.1 × 1.0 gives +1.
                double dDeltaZoomAreaScale = m_vMultiTouchZoomCumulative.X * m_vMultiTouchZoomCumulative.Y;
                if (this.m_chartType == ActiveView.ViewXY)
                {
                    // In ViewXY, zoom and rotate run only with two fingers.
                    if (1 < iCountManipulators)
                    {
                        this.TryZoomRotateOperation(ref bUpdate, angle_deg, ref bProcessTranslation);
                    }
                }
                else if (this.m_chartType == ActiveView.View3D)
                {
                    // Zoom step is the view's zoom factor raised to 0.7; a factor of 2 gives about
                    // 1.62, which softens each pinch step.
                    double spinTowardsX_deg = Math.Pow(m_view3D.m_zoomPanOptions.m_dZoomFactor, 0.7);
                    this.m_view3D.MT_Zoom(spinTowardsX_deg, dDeltaZoomAreaScale < 1.0 ? -1 : +1);
                }
                else if (this.m_chartType == ActiveView.ViewPie3D)
                {
                    double spinTowardsX_deg = Math.Pow(m_viewPie3D.m_zoomPanOptions.m_dZoomFactor, 0.7);
                    this.m_viewPie3D.MT_Zoom(spinTowardsX_deg, dDeltaZoomAreaScale < 1.0 ? -1 : +1);
                }
                else if (this.m_chartType == ActiveView.ViewPolar || this.m_chartType == ActiveView.ViewSmith)
                {
                    ViewRoundBase viewRound = (this.m_chartType == ActiveView.ViewPolar) ? ((ViewRoundBase)this.m_viewPolar) : ((ViewRoundBase)this.m_viewSmith);
                    float f2dZoomScale_freeze_new = float.NaN;
                    PointInt f2dZoomCenterPoint_freeze = new PointInt();

                    // Polar and Smith zoom relative to the finger distance at the start of the
                    // two-finger gesture, not per cycle, so scale doesn't drift with many small
                    // steps.
                    if (1 < iCountManipulators)
                    {
                        m_manipolator_vector_ref[0] = m_manipolator_vector_iter[0];
                        m_manipolator_vector_ref[1] = m_manipolator_vector_iter[1];

                        // First two-finger cycle: start distance and current zoom scale are frozen
                        // as the baseline, and no zoom is applied yet.
                        if (m_bMultiTouch_RadiusFreezeToZero)
                        {
                            m_bMultiTouch_RadiusFreezeToZero = false;
                            m_dMultiTouch_StartMagnitude_MultiFing = (float)Math.Sqrt(PointMath.GetDistanceSquared(m_manipolator_vector_ref[0], m_manipolator_vector_ref[1]));
                            m_fMultiTouch_FreezedZoomScale = (float)viewRound.m_dZoomScale;
                        }
                        else
                        {
                            float newMagnitude = (float)Math.Sqrt(PointMath.GetDistanceSquared(m_manipolator_vector_ref[0], m_manipolator_vector_ref[1]));
                            // Later cycles zoom only when the distance differs from the start by
                            // more than 2 px. New scale = distance / start distance × frozen
                            // scale; for example, 150 / 100 × 1.2 = 1.8. The center is the
                            // midpoint of the previous points, which equal the latest ones after
                            // the earlier step.
                            if (2f < Math.Abs(newMagnitude - m_dMultiTouch_StartMagnitude_MultiFing))
                            {
                                f2dZoomCenterPoint_freeze = new PointInt((int)((m_manipolator_vector[0].X + m_manipolator_vector[1].X) / 2f), (int)((m_manipolator_vector[0].Y + m_manipolator_vector[1].Y) / 2f));
                                f2dZoomScale_freeze_new = (float)(newMagnitude / m_dMultiTouch_StartMagnitude_MultiFing * m_fMultiTouch_FreezedZoomScale);
                            }
                        }
                    }

                    // NaN means no new scale was produced this cycle, so the round view is left
                    // untouched.
                    if ((!float.IsNaN(f2dZoomScale_freeze_new)) && (null != viewRound))
                    {
                        viewRound.MT_Zoom(f2dZoomCenterPoint_freeze, f2dZoomScale_freeze_new);
                        viewRound.m_dLongTaskUpdateLevelAvoidRedundant = LCUpdateLevel.ZoomChanged;
                    }
                }

                // Any zoom branch marks the chart for update, even when the view didn't change.
                bUpdate = true;
            }

            //3. EXECUTE PAN
            if (bProcessTranslation)
            {
                // Zero average movement skips panning entirely.
                if (pan_deltaX != 0 || pan_deltaY != 0)
                {
                    // ViewXY pans by the averaged per-cycle deltas; View3D and ViewPie3D pan
                    // around the touch center; every other view uses the cumulative translation in
                    // chart units.
                    if (this.m_chartType == ActiveView.ViewXY)
                    {
                        this.TryTranslateOperation(iCountManipulators, ref bUpdate, pan_deltaX, pan_deltaY);
                    }
                    else if (this.m_chartType == ActiveView.View3D || this.m_chartType == ActiveView.ViewPie3D)
                    {
                        PointInt f2dPanCenter;
                        bool bIncludeCenterPointOperation = true;
                        // Each manipulator is cast to TouchDevice so its position relative to this
                        // control can be read.
                        IEnumerator<IManipulator> iter = e.Manipulators.GetEnumerator();
                        List<TouchDevice> premade_manipulators = new List<TouchDevice>(2);
                        iter.Reset();
                        while (iter.MoveNext())
                        {
                            premade_manipulators.Add((TouchDevice)iter.Current);
                        }

                        if (0 < premade_manipulators.Count)
                        {
                            double f2dPanCenterX = 0;
                            double f2dPanCenterY = 0;
                            double N = 0;

                            foreach (TouchDevice tdo in premade_manipulators)
                            {
                                TouchPoint tp = tdo.GetTouchPoint(this);

                                // Each touch position is clamped before averaging; the integer
                                // center is the mean of the clamped points.
                                PointDouble act = MT_ClampPoint(tp);

                                f2dPanCenterX += act.X;
                                f2dPanCenterY += act.Y;
                                N++;
                            }

                            f2dPanCenter = new PointInt((int)(f2dPanCenterX / N), (int)(f2dPanCenterY / N));
                            // With a single touch point, the center-point part of the pan
                            // operation is turned off.
                            if (N < 2.0)
                                bIncludeCenterPointOperation = false;                                    
                        }
                        else
                        {
                            // With no manipulators to read, the manipulation origin serves as the
                            // pan center.
                            f2dPanCenter = new PointInt((int)e.ManipulationOrigin.X, (int)e.ManipulationOrigin.Y);                                    
                        }

                        this.TryPanOperation(ref bUpdate, f2dPanCenter, bIncludeCenterPointOperation);
                    }
                    else
                    {
                        //Common pan operation for the rest of the chart view types.
                        this.TryTranslateOperation_Neutral(ref bUpdate, (float)m_vPointMultitouchCumulTranslation.X, (float)m_vPointMultitouchCumulTranslation.Y);
                    }
                }
            }

            //4. EXECUTE ROTATION (LATER THAN PAN)
            if (bProcessRotation)
            {
                if (e.DeltaManipulation.Rotation != 0)
                {
                    double dCompleteRotationAngle = e.DeltaManipulation.Rotation;
                    if (this.m_chartType == ActiveView.ViewXY)
                    {
                        object nodeX = this.m_viewXY.m_multitouchState.m_trackNode;
                        if (nodeX is ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationXY)
                        {
                            (nodeX as AnnotationXY).m_dAngle -= dCompleteRotationAngle;
                            if (!bUpdate)
                            {
                                lock (m_syncRoot)
                                {
                                    m_iUpdateDepth++;
                                }
                            }
                            bUpdate = true;
                        }
                        else if (nodeX is ElvaRo.WPF.ChartingMVVM.Titles.TitleBase)
                        {
                            (nodeX as TitleBase).m_dAngle -= dCompleteRotationAngle;
                            if (!bUpdate)
                            {
                                lock (m_syncRoot)
                                {
                                    m_iUpdateDepth++;
                                }
                            }
                            bUpdate = true;
                        }
                    }
                    else if (this.m_chartType == ActiveView.View3D || this.m_chartType == ActiveView.ViewPie3D)
                    {
                        if (!bUpdate)
                        {
                            lock (m_syncRoot)
                            {
                                m_iUpdateDepth++;
                            }
                        }

                        this.m_d3ddx.m_camera.RotationZ += dCompleteRotationAngle;
                        bUpdate = true;
                    }
                }
            }

            //5. updateControl
            if (bUpdate)
            {
                // Chart events are raised before the update depth is restored, so they run at the
                // depth raised by zoom.
                InvokeChartEvents(this, this, uiUpdateDepth, "");
                lock (m_syncRoot) { m_iUpdateDepth = iStoredUpdateDepth; }

                m_vMultiTouchZoomCumulative.X = 1.0;
                m_vMultiTouchZoomCumulative.Y = 1.0;
                // Cumulative scale always resets after an applied update; cumulative translation
                // resets for every view except Polar and Smith, where it keeps growing across
                // updates.
                if (this.m_chartType != ActiveView.ViewPolar && this.m_chartType != ActiveView.ViewSmith)
                {
                    m_vPointMultitouchCumulTranslation.X = 0.0f;
                    m_vPointMultitouchCumulTranslation.Y = 0.0f;
                }

                this.InvalidateVisual();
                // Restarting here makes the 20 ms throttle count from the last applied update, not
                // from the last event.
                m_myStopWatch_MultiTouch.Restart();
            }

            base.OnManipulationDelta(e);
        }

        /// <summary>
        /// Resolves the HwndSource for the control's window handle once and installs the message
        /// hook once. While the handle is still zero, it returns without a hook, so a later call
        /// can finish the work.
        /// </summary>
        private void DefineHandleToPresentationSource()
        {
            if (null == m_presentationSource)
            {
                if (this.Handle != IntPtr.Zero)
                {
                    m_presentationSource = HwndSource.FromHwnd(this.Handle);
                }
                else
                {
                    m_presentationSource = null;
                    return;
                }
            }

            // The stored hook guards against adding the same handler twice to the source.
            if (null != m_presentationSourceHook)
                return;

            m_presentationSourceHook = new HwndSourceHook(window_message);
            m_presentationSource.AddHook(m_presentationSourceHook);
        }

        /// <summary>
        /// Hook for native window messages: a DPI change is passed to CheckHandleNewDPI, and a
        /// display change re-enables DPI detection and rescales the chart. It returns zero and
        /// changes handled only through CheckHandleNewDPI, so other hooks still see the message.
        /// </summary>
        private IntPtr window_message(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_DPICHANGED)
            {
                CheckHandleNewDPI(hwnd, wParam, lParam, ref handled);
            }
            else if (msg == WM_DISPLAYCHANGE)
            {
                m_bDpiDetectionAllowed = true;
                ReScaleChart();
            }
            
            return System.IntPtr.Zero;
        }

        /// <summary>
        /// Creates a BitmapFrame from the current chart.
        /// </summary>
        public BitmapFrame CaptureToBitmap(BitmapAntialiasOptions aaOptions = null)
        {
            // Without a renderer there is nothing to capture, so null is returned; SaveChartToFile
            // treats that as failure.
            if (null != m_rd)
            {
                ChartSnapshot snap = null;
                BitmapAntialiasOptions opt2 = null;
                if (null != aaOptions)
                {
                    // The caller's options are copied field by field into a new instance, so the
                    // renderer gets its own object, not the caller's.
                    opt2 = new BitmapAntialiasOptions();
                    opt2.ActualPixelWeight = aaOptions.ActualPixelWeight;
                    opt2.BlurRadius = aaOptions.BlurRadius;
                    opt2.ResolutionDivider = aaOptions.ResolutionDivider;
                }

                // Renderer snapshot, converted to a BitmapSource and wrapped as a single frame.
                snap = m_rd.CaptureSnapshot(opt2);
                
                SnapshotConverter snap_tr = new SnapshotConverter(snap);
                return BitmapFrame.Create(snap_tr.ToBitmapSource(snap));
            }
            return null;
        }

        /// <summary>
        /// Returns false only when no frame could be captured; otherwise writes one frame with the
        /// encoder chosen by format. Formats not listed fall back to BMP. FileMode.Create
        /// overwrites an existing file, and the stream is closed by the using block.
        /// </summary>
        private bool SaveChartToFile(string path, BitmapAntialiasOptions aaOptions, TargetImageFormat format)
        {
            BitmapFrame frame = CaptureToBitmap(aaOptions);
            if (frame == null)
                return false;
            BitmapEncoder encoder = null;
            switch (format)
            {
                case TargetImageFormat.Gif:
                    encoder = new GifBitmapEncoder();
                    break;
                case TargetImageFormat.Bmp:
                    encoder = new BmpBitmapEncoder();
                    break;
                case TargetImageFormat.Jpg:
                    encoder = new JpegBitmapEncoder();
                    break;
                case TargetImageFormat.Png:
                    encoder = new PngBitmapEncoder();
                    break;
                case TargetImageFormat.Tif:
                    encoder = new TiffBitmapEncoder();
                    break;
                case TargetImageFormat.Emf:
                    encoder = new WmpBitmapEncoder();
                    break;
                default:
                    encoder = new BmpBitmapEncoder();                    
                    break;
            }

            encoder.Frames.Add(frame);
            using (var filestream = new System.IO.FileStream(path, System.IO.FileMode.Create))
                encoder.Save(filestream);

            return true;
        }

        /// <summary>
        /// Starts the chart when the control has loaded.
        /// </summary>
        private void LightningChartMain_Loaded()
        {
            this.Start();
        }

        /// <summary>
        /// Only starts the size-change detection timer when it exists; nothing is measured or
        /// rescaled here directly.
        /// </summary>
        private void LightningChart_SizeChanged()
        {
            if (null != m_desiredSizeChangeDetectionTimer)
            {
                m_desiredSizeChangeDetectionTimer.Start();
            }
        }

        /// <summary>
        /// These wrappers forward to the base mouse handlers; DebuggerHidden keeps the debugger
        /// from stepping into them.
        /// </summary>
        [System.Diagnostics.DebuggerHidden()]
        private void CallBaseOnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
        }
        [System.Diagnostics.DebuggerHidden()]
        private void CallBaseOnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
        }
        [System.Diagnostics.DebuggerHidden()]
        private void CallBaseOnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
        }
        [System.Diagnostics.DebuggerHidden()]
        private void CallBaseOnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
        }        

        /// <summary>
        /// Looks up the plot segment that holds the band's Y axis and writes its top and height. An
        /// out-of-range axis index falls back to axis 0. Stacked layout uses the axis index as the
        /// segment and Segmented uses the axis's SegmentIndex; any other layout gives -1, which
        /// leaves both outputs unchanged.
        /// </summary>
        private void GetBandRelativeHeight(ElvaRo.WPF.ChartingMVVM.SeriesXY.Band bd, ref float yTopChart_out, ref float yHeight_out)
        {
            int yAxIndex = 0;
            if (bd.m_iAssignYAxisIndex >= 0 && bd.m_iAssignYAxisIndex < this.m_viewXY.YAxes.Count)
                yAxIndex = bd.m_iAssignYAxisIndex;

            AxisY achart = this.m_viewXY.YAxes[yAxIndex];
                    
            int segmIndex = -1;
            if (this.m_viewXY.AxisLayout.YAxesLayout == YAxesLayout.Stacked)
            {
                segmIndex = yAxIndex;
            }
            else if (this.m_viewXY.AxisLayout.YAxesLayout == YAxesLayout.Segmented)
            {
                segmIndex = achart.SegmentIndex;
            }

            GraphSegmentInfo gsi = this.m_viewXY.GetGraphSegmentInfo();
            // Both arrays must exist and hold the segment index, or the outputs keep the values
            // the caller passed in.
            if (null != gsi && null != gsi.SegmentTops && segmIndex >= 0 && segmIndex < gsi.SegmentTops.Length && gsi.SegmentBottoms != null && segmIndex < gsi.SegmentBottoms.Length)
            {
                float g_y1, g_y2;                            
                g_y1 = gsi.SegmentTops[segmIndex];
                g_y2 = gsi.SegmentBottoms[segmIndex];

                yTopChart_out = g_y1;
                // Height is bottom minus top, clamped at 0; a top of 40 and a bottom of 120 give
                // 80.
                yHeight_out = g_y2 - g_y1;
                if (yHeight_out < 0)
                    yHeight_out = 0;
            }
        }

        /// <summary>
        /// Holds the settings kept for a chart export: map rendering optimization, size, margin,
        /// update type, three flags, target file name and antialias options.
        /// </summary>
        private class ChartExportState
        {
            public ElvaRo.WPF.ChartingMVVM.Maps.Map.RenderingOptimization m_mapRenderingOptimization;
            public int m_iWidth;
            public int m_iHeight;
            public Thickness m_margin;
            public ChartUpdateTypes m_updateType;
            public bool m_bFlagA;
            public bool m_bFlagB;
            public bool m_bFlagC;
            public string m_strFileName;
            public ElvaRo.WPF.ChartingMVVM.BitmapAntialiasOptions m_antialiasOptions;
        }

        /// <summary>
        /// Arguments for the ColorThemeChanged event of LightningChart.
        /// </summary>
        public class ColorThemeChangedEvent : System.EventArgs
        {
            /// <summary>
            /// Backing field for Theme, set by the constructor and by the setter.
            /// </summary>
            private ColorTheme m_theme;
            /// <summary>
            /// Constructor for ColorThemeChangedEvent.
            /// </summary>
            /// <param name="theme">A ColorTheme</param>
            public ColorThemeChangedEvent(ColorTheme theme)
            {
                Theme = theme;
            }

            /// <summary>
            /// Gets or sets the Theme. A ColorTheme.
            /// </summary>            
            public ColorTheme Theme
            {
                get
                {
                    return m_theme;
                }
                set
                {
                    m_theme = value;
                }
            }
        }
    }
}
