// UpdateManipulationPoints / UpdateManipulationStartPoint (OnManipulationDelta in LanneRen.ManipulationAndCapture calls them): the
// touch-point/rotation-angle helper (its result goes to ZoomViewXY as the angle of the touch points) and the
// gesture-centre helper (its two fields are the touch pan anchor that ViewXY.StartPanning(.., touch) sets,
// m_fTouchDownX/Y). The three point arrays are allocated nowhere else (Dispose nulls them); they are created here
// before the first use.
using System.Collections.Generic;
using System.Windows.Input;

namespace ElvaRo.WPF.BindableCharting
{
    public sealed partial class LightningChart
    {
        /// <summary>
        /// Writes the first two touch points of the event into m_aCurrentPoints and returns the
        /// angle in degrees of the line from the first to the second. NaN unless at least two
        /// manipulators exist.
        /// </summary>
        private double UpdateManipulationPoints(ManipulationDeltaEventArgs e)
        {
            if (m_aCurrentPoints == null || m_aLastPoints == null || m_aLastZoomPoints == null)
            {
                m_aCurrentPoints = new PointFloat[2];
                m_aLastPoints = new PointFloat[2];
                m_aLastZoomPoints = new PointFloat[2];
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
                    PointDouble point = GetActualPoint(((TouchDevice)manipulators[i]).GetTouchPoint(this));
                    m_aCurrentPoints[i].X = (float)point.X;
                    m_aCurrentPoints[i].Y = (float)point.Y;
                }
                if (2 == count)
                {
                    angle = MathRoutines.RadiansAsDegrees(MathRoutines.CalcAngleOfLineVectorDouble(m_aCurrentPoints[0], m_aCurrentPoints[1]));
                }
            }
            return angle;
        }

        /// <summary>
        /// Sets the touch pan anchor to the centre of the given points, truncated to whole pixels.
        /// The array must hold at least one point.
        /// </summary>
        private void UpdateManipulationStartPoint(PointFloat[] touch)
        {
            float xsum = 0f;
            float ysum = 0f;
            for (int i = 0; i < touch.Length; i++)
            {
                xsum += touch[i].X;
                ysum += touch[i].Y;
            }
            m_fTouchDownX = (int)(xsum / touch.Length);
            m_fTouchDownY = (int)(ysum / touch.Length);
        }

        // The gesture start: the chart is the manipulation container, and each gesture starts with the state
        // OnManipulationDelta (LanneRen.ManipulationAndCapture) reads reset: first pan/round-zoom flags set, the round-zoom start distance 0 and
        // scale 1, handled/inertia cleared, the 20 ms update stopwatch restarted (created stopped, so the delta gate never opened),
        // scale product 1, translation sum 0, and the gesture not yet running (its start points are taken on the first update).
        protected override void OnManipulationStarting(ManipulationStartingEventArgs e)
        {
            e.ManipulationContainer = this;
            base.OnManipulationStarting(e);
        }

        protected override void OnManipulationStarted(ManipulationStartedEventArgs e)
        {
            base.OnManipulationStarted(e);
            m_bFirstPanOnManipulation = true;
            m_bFirstZoomOnManipulationViewRound = true;
            m_fFirstZoomOnManipulationViewRoundDistance = 0f;
            m_fFirstZoomOnManipulationViewRoundScale = 1f;
            m_bManipulationHandled = false;
            m_bManipulationInertia = false;
            m_stopWatchUpdateManipulationDeltaInterval.Restart();
            m_scaleProduct.X = 1;
            m_scaleProduct.Y = 1;
            m_translationSum.X = 0;
            m_translationSum.Y = 0;
            m_bManipulationRunning = false;
            // The XY pinch zoom picks its axes and anchors on the first step of a gesture until ResetTouchState clears them;
            // it is called here for the active XY view.
            if (m_chartType == ActiveView.ViewXY)
                m_viewXY.ResetTouchState();
        }
    }
}
