// The chart's touch manipulation handlers: OnManipulationInertiaStarting (subscribed with IsManipulationEnabled), the
// OnManipulationDelta override, UpdateManipulationPoints / UpdateManipulationStartPoint and the gesture start below.
// They use LanneRen.BarGroupsAndTouch's touch helpers HandleTouchPanXY/HandleTouchPan3D/HandleTouchPanRound/HandleTouchPinchXY/
// GetTouchPosition/GetMultiTouchOptions. Names: rjpkt/rjpks the inertia and handled flags (OnMouseMove consumes them),
// m_touchPanOffset the translation sum, m_currentTouchPoints/m_previousTouchPoints, m_bTouchPanStartPending,
// m_fTouchCenterX/Y, m_fTouchPanStartX/Y, rbjaj/rbjak the DPI coefficients, m_iUpdateCount/m_updateLock.
// The gesture start restarts the update-interval stopwatch, which is otherwise restarted only after an applied update.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.ViewRound;

namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart
    {
        // sqrt(2), the scale of the manipulation-delta threshold.
        private static readonly double Sqrt2 = System.Math.Sqrt(2d);
        internal System.Windows.Vector m_scaleProduct = new System.Windows.Vector(1, 1);
        internal System.Diagnostics.Stopwatch m_stopWatchUpdateManipulationDeltaInterval = new System.Diagnostics.Stopwatch();
        internal ElvaRo.WPF.Charting.PointFloat[] m_aLastPoints;
        internal bool m_bManipulationRunning;
        internal bool m_bFirstZoomOnManipulationViewRound;
        internal float m_fFirstZoomOnManipulationViewRoundDistance;
        internal float m_fFirstZoomOnManipulationViewRoundScale;

        // The constructor's part: the manipulation handler subscriptions.
        private void SubscribeManipulationHandlers()
        {
            IsManipulationEnabled = true;
            ManipulationInertiaStarting += new System.EventHandler<System.Windows.Input.ManipulationInertiaStartingEventArgs>(OnManipulationInertiaStarting);
        }

        // OnManipulationStarting / OnManipulationStarted: the manipulation container is the chart; a gesture starts with the
        // first-pan flag set (LanneRen.BarGroupsAndTouch's m_bTouchPanBegin), the handled/inertia flags rjpks/rjpkt cleared, the update
        // stopwatch restarted, the scale product at (1,1) and the translation sum m_touchPanOffset at 0.
        protected override void OnManipulationStarting(ManipulationStartingEventArgs e)
        {
            // Manipulation positions are reported relative to this control. This is set before the
            // base call.
            e.ManipulationContainer = this;

            base.OnManipulationStarting(e);
        }

        protected override void OnManipulationStarted(ManipulationStartedEventArgs e)
        {
            // Make sure the base class event handler is called.
            base.OnManipulationStarted(e);

            m_bTouchPanBegin = true;
            rjpks = false;
            rjpkt = false;
            m_stopWatchUpdateManipulationDeltaInterval.Restart();
            m_scaleProduct.X = 1.0d; m_scaleProduct.Y = 1.0d;
            m_touchPanOffset.X = 0.0f; m_touchPanOffset.Y = 0.0f;
        }

        // OnManipulationCompleted: a gesture that was not handled (rjpks) is cancelled, a handled one goes to the base
        // handler; the chart is then marked changed (IChartNodeInt.OnPropertyChanged).
        protected override void OnManipulationCompleted(ManipulationCompletedEventArgs e)
        {
            if (!rjpks)
            {
                e.Cancel();
            }
            else
            {
                base.OnManipulationCompleted(e);
            }
            ((IChartNodeInt)this).OnPropertyChanged(this, this, 0u, "");
        }

        /// <summary>
        /// Handler of ManipulationInertiaStarting: marks the inertia phase.
        /// </summary>
        private void OnManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
        {
            rjpkt = true;
        }

        /// <summary>
        /// Gets notified of a finger manipulation.
        /// </summary>
        /// <param name="e">ManipulationDeltaEventArgs</param>
        protected override void OnManipulationDelta(ManipulationDeltaEventArgs e)
        {
            if (e == null || e.DeltaManipulation == null || e.Device == null || e.Manipulators == null)
            {
                OnChartMessage(MessageSeverity.Information, MessageType.InvalidPropertySetting, "Skipping finger event handling.", "Some elements are not valid on delivered information, and thus the event handling has been skipped. This might affect usability of the application");
                base.OnManipulationDelta(e);
                return;
            }

            int iCountOfManipulators = 0;
            foreach (IManipulator manipulator in e.Manipulators)
            {
                iCountOfManipulators++;
            }

            // Gestures with more than two contact points are still processed, but the count is
            // clamped so later branches treat them as two-finger gestures.
            if (2 < iCountOfManipulators)
            {
                OnChartMessage(MessageSeverity.Information, MessageType.InvalidPropertySetting, "Too many control points on finger gesture.", "Lanneren currently supports only 2 finger gestures. Only first two of the points used in processing the finger gesture.");
                iCountOfManipulators = 2;
            }

            // A single-finger, non-inertial delta is cancelled unless a two-finger manipulation is
            // already in progress, so one finger alone never starts zooming or panning.
            if (iCountOfManipulators < 2 && rjpkt == false && rjpks == false)
            {
                if (e.IsInertial == false)
                    e.Cancel();
                base.OnManipulationDelta(e);
                return;
            }

            // Scale is multiplied and translation summed across skipped events, so nothing is lost
            // while updates are throttled; both are reset only after an update is applied.
            m_scaleProduct.X *= e.DeltaManipulation.Scale.X;
            m_scaleProduct.Y *= e.DeltaManipulation.Scale.Y;
            if (FlowDirection == System.Windows.FlowDirection.LeftToRight)
                m_touchPanOffset.X += (float)(e.DeltaManipulation.Translation.X * rbjaj);
            else
                m_touchPanOffset.X -= (float)(e.DeltaManipulation.Translation.X * rbjaj);
            m_touchPanOffset.Y += (float)(e.DeltaManipulation.Translation.Y * rbjak);
            // Updates are throttled to at most one every 20 ms.
            if (20 > m_stopWatchUpdateManipulationDeltaInterval.ElapsedMilliseconds)
            {
                base.OnManipulationDelta(e);
                return;
            }

            rjpks = true;

            bool bUpdatingViewOrViewRectangleInThisMethod = false;
            int iEntryBeginEndUpdateCount = m_iUpdateCount;

            bool bZoomEnable = false, bPanEnable = false;
            double dDistanceBetweenFingersThisEvent =
                UpdateManipulationPoints(e);

            // A NaN finger distance means usable points could not be taken from this event; the
            // last points are still moved to the current ones so the next event measures from
            // here.
            if (double.IsNaN(dDistanceBetweenFingersThisEvent))
            {
                m_aLastPoints[0] = m_currentTouchPoints[0];
                m_aLastPoints[1] = m_currentTouchPoints[1];
                base.OnManipulationDelta(e);
                return;
            }

            // On the first handled delta both the pan and zoom reference points start at the
            // current points, so the first movement does not jump from stale positions.
            if (!m_bManipulationRunning)
            {
                m_bManipulationRunning = true;

                m_bTouchPanStartPending = true;
                m_aLastPoints[0] = m_currentTouchPoints[0];
                m_aLastPoints[1] = m_currentTouchPoints[1];

                //Set both last zoom and last points variables to current points at manipulation start.
                m_previousTouchPoints[0] = m_currentTouchPoints[0];
                m_previousTouchPoints[1] = m_currentTouchPoints[1];

                UpdateManipulationStartPoint(m_currentTouchPoints);
            }

            // Defaults to 2 for views without their own multi-touch sensitivity.
            double dManipulationSensRange = 2;
            if (m_chartType == ActiveView.ViewXY)
                dManipulationSensRange = m_viewXY.m_zoomPanOptions.m_dMultiTouchSensitivity;
            else if (m_chartType == ActiveView.View3D)
                dManipulationSensRange = m_view3D.m_zoomPanOptions.m_dMultiTouchSensitivity;
            else if (m_chartType == ActiveView.ViewPie3D)
                dManipulationSensRange = m_viewPie3D.m_zoomPanOptions.m_dMultiTouchSensitivity;

            double dMovedDistance = m_currentTouchPoints[0].DistanceTo(m_aLastPoints[0])
                + m_currentTouchPoints[1].DistanceTo(m_aLastPoints[1]);
            // Below the threshold the last points are not updated, so small movements add up until
            // they cross it.
            if (dMovedDistance < Sqrt2 * dManipulationSensRange)
            {
                base.OnManipulationDelta(e);
                return;
            }

            //Calculate translation value on X-axis.
            float fTransX = (m_aLastPoints[0].X - m_currentTouchPoints[0].X + m_aLastPoints[1].X - m_currentTouchPoints[1].X) / 2;
            //Calculate translation value on Y-axis.
            float fTransY = (m_currentTouchPoints[0].Y - m_aLastPoints[0].Y + m_currentTouchPoints[1].Y - m_aLastPoints[1].Y) / 2;
            m_aLastPoints[0] = m_currentTouchPoints[0];
            m_aLastPoints[1] = m_currentTouchPoints[1];

            //Calculate current touch move x and y positions.
            m_fTouchCenterX = (m_aLastPoints[0].X + m_aLastPoints[1].X) / 2;
            m_fTouchCenterY = (m_aLastPoints[0].Y + m_aLastPoints[1].Y) / 2;

            if (!GetMultiTouchOptions(ref bZoomEnable, ref bPanEnable))
            {
                base.OnManipulationDelta(e);
                return;
            }

            uint iEventId = 0;

            double dScaleFactor;
            if (bZoomEnable)
            {
                lock (m_updateLock)
                {
                    m_iUpdateCount++;
                }

                dScaleFactor = m_scaleProduct.X * m_scaleProduct.Y;

                if (m_chartType == ActiveView.ViewXY)
                {
                    if (1 < iCountOfManipulators)
                    {
                        HandleTouchPinchXY(ref bUpdatingViewOrViewRectangleInThisMethod,
                            dDistanceBetweenFingersThisEvent, ref bPanEnable);
                    }
                }
                else if (m_chartType == ActiveView.View3D)
                {
                    m_view3D.ZoomCameraDistance(Math.Pow(m_view3D.m_zoomPanOptions.m_dZoomFactor, 0.7), (dScaleFactor < 1) ? -1 : 1);
                }
                else if (m_chartType == ActiveView.ViewPie3D)
                {
                    m_viewPie3D.ZoomCameraDistance(Math.Pow(m_viewPie3D.m_zoomPanOptions.m_dZoomFactor, 0.7), (dScaleFactor < 1) ? -1 : 1);
                }
                else if (m_chartType == ActiveView.ViewPolar || m_chartType == ActiveView.ViewSmith)
                {
                    ViewRoundBase viewRound = (m_chartType == ActiveView.ViewPolar) ? (ViewRoundBase)this.m_viewPolar : m_viewSmith;
                    float fZoomValue = float.NaN;
                    PointInt pnZoomCenter = new PointInt(0, 0);

                    if (1 < iCountOfManipulators)
                    {
                        m_previousTouchPoints[0] = m_currentTouchPoints[0];
                        m_previousTouchPoints[1] = m_currentTouchPoints[1];

                        if (m_bFirstZoomOnManipulationViewRound)
                        {
                            m_bFirstZoomOnManipulationViewRound = false;

                            m_fFirstZoomOnManipulationViewRoundDistance = m_previousTouchPoints[0].DistanceTo(m_previousTouchPoints[1]);
                            m_fFirstZoomOnManipulationViewRoundScale = (float)viewRound.m_dZoomScale;
                        }
                        else
                        {
                            float fDistanceOfManipulators = m_previousTouchPoints[0].DistanceTo(m_previousTouchPoints[1]);
                            if (2 < Math.Abs(fDistanceOfManipulators - m_fFirstZoomOnManipulationViewRoundDistance))
                            {
                                pnZoomCenter = new PointInt((int)((m_currentTouchPoints[0].X + m_currentTouchPoints[1].X) / 2),
                                    (int)((m_currentTouchPoints[0].Y + m_currentTouchPoints[1].Y) / 2));
                                fZoomValue = (float)((float)fDistanceOfManipulators / m_fFirstZoomOnManipulationViewRoundDistance * m_fFirstZoomOnManipulationViewRoundScale);
                            }
                        }
                    }
                    if (!float.IsNaN(fZoomValue) && viewRound != null)
                    {
                        viewRound.UpdateZoomFactor(pnZoomCenter, fZoomValue);
                        viewRound.ZoomPanStateInternal = View2D.ZoomPanState.None;
                    }
                }

                bUpdatingViewOrViewRectangleInThisMethod = true;
            }

            if (bPanEnable)
            {
                if (fTransX != 0 || fTransY != 0)
                {
                    if (m_chartType == ActiveView.ViewXY)
                    {
                        HandleTouchPanXY(iCountOfManipulators, ref bUpdatingViewOrViewRectangleInThisMethod, fTransX, fTransY);
                    }
                    else if (m_chartType == ActiveView.View3D || m_chartType == ActiveView.ViewPie3D)
                    {
                        PointInt pnPanCenter;
                        bool bPan = true;
                        IEnumerator<IManipulator> manipulatorEnumerator = e.Manipulators.GetEnumerator();
                        List<IManipulator> listOfManipulators = new List<IManipulator>(2);
                        manipulatorEnumerator.Reset();
                        while (manipulatorEnumerator.MoveNext())
                        {
                            listOfManipulators.Add(manipulatorEnumerator.Current);
                        }
                        if (0 < listOfManipulators.Count)
                        {
                            double dPointSumX = 0, dPointSumY = 0, dNumberOfPoints = 0;
                            foreach (TouchDevice manipulator in listOfManipulators)
                            {
                                TouchPoint manipPoint = manipulator.GetTouchPoint(this);
                                PointDouble apoint = GetTouchPosition(manipPoint);
                                dPointSumX += apoint.X;
                                dPointSumY += apoint.Y;
                                dNumberOfPoints++;
                            }

                            pnPanCenter = new PointInt((int)(dPointSumX / dNumberOfPoints), (int)(dPointSumY / dNumberOfPoints));
                            if (dNumberOfPoints < 2)
                                bPan = false;
                        }
                        else
                        {
                            pnPanCenter = new PointInt((int)e.ManipulationOrigin.X, (int)e.ManipulationOrigin.Y);
                        }
                        HandleTouchPan3D(ref bUpdatingViewOrViewRectangleInThisMethod, pnPanCenter, bPan);
                    }
                    else
                    {
                        HandleTouchPanRound(ref bUpdatingViewOrViewRectangleInThisMethod, (float)m_touchPanOffset.X,
                            (float)m_touchPanOffset.Y);
                    }
                }
            }

            if (bUpdatingViewOrViewRectangleInThisMethod)
            {
                ((IChartNodeInt)this).OnPropertyChanged(this, this, iEventId, "");

                lock (m_updateLock)
                {
                    m_iUpdateCount = iEntryBeginEndUpdateCount;
                }

                m_scaleProduct.X = 1;
                m_scaleProduct.Y = 1;

                if (m_chartType != ActiveView.ViewPolar && m_chartType != ActiveView.ViewSmith)
                {
                    m_touchPanOffset.X = 0;
                    m_touchPanOffset.Y = 0;
                }

                InvalidateVisual();

                m_stopWatchUpdateManipulationDeltaInterval.Restart();
            }

            base.OnManipulationDelta(e);
        }

        /// <summary>
        /// Writes the first two touch points of the event into m_currentTouchPoints and returns the
        /// angle in degrees of the line from the first to the second. NaN unless at least two
        /// manipulators exist.
        /// </summary>
        private double UpdateManipulationPoints(ManipulationDeltaEventArgs e)
        {
            if (m_currentTouchPoints == null || m_aLastPoints == null || m_previousTouchPoints == null)
            {
                m_currentTouchPoints = new ElvaRo.WPF.Charting.PointFloat[2];
                m_aLastPoints = new ElvaRo.WPF.Charting.PointFloat[2];
                m_previousTouchPoints = new ElvaRo.WPF.Charting.PointFloat[2];
            }
            IEnumerator<IManipulator> enumerator = e.Manipulators.GetEnumerator();
            List<IManipulator> manipulators = new List<IManipulator>(2);
            enumerator.Reset();
            while (enumerator.MoveNext())
            {
                manipulators.Add(enumerator.Current);
            }
            double angle = double.NaN;
            int count = manipulators.Count;
            if (0 < count)
            {
                if (2 <= count)
                {
                    count = 2;
                }
                for (int i = 0; i < count; i++)
                {
                    // Every manipulator must be a TouchDevice, or the cast throws.
                    PointDouble point = GetTouchPosition(((TouchDevice)manipulators[i]).GetTouchPoint(this));
                    m_currentTouchPoints[i].X = (float)point.X;
                    m_currentTouchPoints[i].Y = (float)point.Y;
                }
                if (2 == count)
                {
                    angle = MathRoutines.RadiansAsDegrees(MathRoutines.CalcAngleOfLineVectorDouble(m_currentTouchPoints[0], m_currentTouchPoints[1]));
                }
            }
            return angle;
        }

        /// <summary>
        /// Sets the touch pan anchor to the centre of the given points, truncated to whole pixels.
        /// The array must hold at least one point.
        /// </summary>
        private void UpdateManipulationStartPoint(ElvaRo.WPF.Charting.PointFloat[] touch)
        {
            float xsum = 0f;
            float ysum = 0f;
            for (int i = 0; i < touch.Length; i++)
            {
                xsum += touch[i].X;
                ysum += touch[i].Y;
            }
            m_fTouchPanStartX = (int)(xsum / touch.Length);
            m_fTouchPanStartY = (int)(ysum / touch.Length);
        }
    }
}
