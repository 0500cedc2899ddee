/*
 * Places an event marker at an angle and an amplitude on one polar axis of a polar view, and lets
 * the user drag it. The angle is kept twice: m_dAngleUI in degrees, which AngleValue and the event
 * arguments use, and m_dAngle, which holds the DegreesAsRadians form. The axis is tracked both as
 * a reference and as an index into the view's axis list, and SetNewParent re-resolves the
 * reference from the index. Every position change goes through rbpif, which raises PositionChanged
 * and then a property change. Dragging converts pixel positions back to polar values, optionally
 * snapped to a data point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Views.ViewPolar;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.SeriesRound;
using ElvaRo.WPF.Charting.Extensions;

using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting.EventMarkers
{
    /// <summary>
    /// Polar axis event marker class.
    /// </summary>
    [Serializable]
    [System.ComponentModel.Description("Polar axis event marker class.")]
    public class PolarEventMarker : RoundEventMarkerBase
    {
        /// <summary>
        /// Delegate for event OnPositionChanged.
        /// </summary>
        /// <param name="sender">Object that rised the event.</param>
        /// <param name="e">Event arguments.</param>
        [System.ComponentModel.Description("Delegate for event OnPositionChanged.")]
        public delegate void PositionChangedEventHandler(object sender, PolarPositionChangedEventArgs e);

        /// <summary>
        /// Not serialized, unlike the degree value in m_dAngleUI.
        /// </summary>
        [NonSerialized]
        internal double m_dAngle;
        /// <summary>
        /// Index of the assigned axis in the view's polar axis list. SetNewParent and the
        /// AssignPolarAxisIndex setter treat -1 as no axis.
        /// </summary>
        internal int m_iAssignPolarAxisIndex;
        internal AxisPolar m_axisPolar;
        private double m_dAngleUI;
        internal double m_dAmplitude;

        /// <summary>
        /// Initializes the event marker.
        /// </summary>
        /// <param name="owner">Owner of this instance.</param>
        /// <param name="axis">Axis to assign this <b>PolarEventMarker</b> with.</param>
        /// <param name="symbol">Symbol of marker.</param>
        /// <param name="angleValue">Angle of event.</param>
        /// <param name="amplitude">Amplitude of event.</param>
        /// <param name="label">Title of marker.</param>
        /// <param name="offset">Marker offset from it's designated position.</param>
        public PolarEventMarker(ViewPolar owner, AxisPolar axis, PointShapeStyle symbol, double angleValue, double amplitude, EventMarkerTitle label, PointInt offset)
            : base(owner)
        {
            m_axisPolar = axis;
            // IndexOf yields -1 when the axis is not in the owner's list, and SetNewParent then
            // clears the axis.
            if (axis != null && owner != null)
                m_iAssignPolarAxisIndex = owner.m_listAxesPolar.IndexOf(axis);
            Initialize();
            m_dAngle = MathRoutines.DegreesAsRadians(angleValue);
            m_dAngleUI = angleValue;
            m_dAmplitude = amplitude;
            // The base constructor has already created a default label, symbol and offset. rbpic
            // and rbpid swap in the given label and symbol, or create fresh defaults for null. The
            // offset values are copied into the existing offset object.
            rbpic(label);
            rbpid(symbol);
            m_offset.m_iX = offset.X;
            m_offset.m_iY = offset.Y;
        }

        /// <summary>
        /// Initializes a new instance of the polar event marker.
        /// </summary>
        public PolarEventMarker() : base(null)
        {
            Initialize();
        }

        private void Initialize()
        {
            m_bVisible = true;
        }

        internal override void rbriy(ChartNode node)
        {
            // When the owner has flagged this marker as disposed, this removes it from the chart's
            // polar event marker list.
            if (m_bIsDisposedByOwner && m_Parent != null && m_Parent.Chart != null && m_Parent.Chart.m_viewPolar.m_listEventMarkers != null)
                m_Parent.Chart.m_viewPolar.m_listEventMarkers.Remove((PolarEventMarker)node);
        }

        internal override bool SetNewParent(IChartNodeInt owner)
        {
            bool changed = base.SetNewParent(owner);
            // Runs only with a valid chart that has at least one polar axis. Otherwise the stored
            // index and axis stay as they were.
            if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) && 0<m_Chart.m_viewPolar.m_listAxesPolar.Count)
            {
                // An index that is out of range falls back to the first axis; -1 leaves the
                // marker without an axis.
                if (m_Chart.m_viewPolar.m_listAxesPolar.Count <= m_iAssignPolarAxisIndex)
                    m_iAssignPolarAxisIndex = 0;
                if (m_iAssignPolarAxisIndex == -1)
                    m_axisPolar = null;
                else
                    m_axisPolar = m_Chart.m_viewPolar.m_listAxesPolar[m_iAssignPolarAxisIndex];
            }
            return changed;
        }

        /// <summary>
        /// Recalculates polar position channel.
        /// </summary>
        protected override void SetItemDragPosition(int x, int y, bool FinalPosition)
        {
            // Without an axis there is no polar system to convert into, so dragging has no effect.
            if (m_axisPolar == null)
                return;

            // An exception anywhere in the update ends it at that point and is not passed to the
            // caller.
            try
            {
                // Adds back the offset stored at drag start. For a 10×10 non-flag symbol at graph
                // x 100 grabbed with the mouse at x 96, the offset is 100 − 96 + 5 = 9, so a mouse
                // at x 120 gives position x 129.
                PointFloat position = new PointFloat(x + m_iDraggedOffsetStartX, y + m_iDraggedOffsetStartY);
                double dAngle;
                double dAmplitude;
                switch (SnapToClosestPoint)
                {
                    case MarkerSnapToType.None:
                        break;
                    // The first search fills the view's seriesFound, and the marker adopts that
                    // series' axis and index. The second search repeats the lookup through the
                    // adopted axis's view to get the snapped position. Both searches use the raw
                    // mouse position, not the offset one.
                    case MarkerSnapToType.All:
                        var snapPosition = position.ToRenderingType();
                        m_axisPolar.m_ViewBase.GetNearestDataPointCoord(new PointFloat(x, y).ToRenderingType(), ref snapPosition);
                        m_iAssignPolarAxisIndex = m_axisPolar.m_ViewBase.seriesFound.m_iAssignPolarAxisIndex;
                        m_axisPolar = m_axisPolar.m_ViewBase.seriesFound.m_axis;
                        m_axisPolar.m_ViewBase.GetNearestDataPointCoord(new PointFloat(x, y).ToRenderingType(), ref snapPosition);
                        position = snapPosition.ToChartType();
                        break;
                    default:
                        // Snaps only when a snap series is set and allows snapping. In that case
                        // the marker also moves to that series' axis. Otherwise the offset
                        // position is used unchanged.
                        SeriesBaseRound series = SnapSeries;
                        if (series != null && series.AllowMarkerSnapping)
                        {
                            m_iAssignPolarAxisIndex = series.m_iAssignPolarAxisIndex;
                            m_axisPolar = series.m_axis;
                            double minDist;
                            position = m_axisPolar.m_ViewBase.GetNearestDataPointCoord(new PointFloat(x, y).ToRenderingType(), series, out minDist).ToChartType();
                        }
                        break;
                }
                // Converts pixels to angle and amplitude on the assigned axis, using half of the
                // grid's maximum diameter as the radius.
                m_axisPolar.ToPolarCoord(position.X, position.Y, m_axisPolar.m_dGridDiameterMax / 2, out dAngle, out dAmplitude, false);
                // Only a real change updates the fields and raises events, so dragging without
                // moving causes no redraw.
                if (m_dAngle != dAngle || m_dAmplitude != dAmplitude)
                {
                    m_dAngle = dAngle;
                    m_dAngleUI = ElvaRo.WPF.Charting.Extensions.Extensions.RadToDeg(m_dAngle);
                    m_dAmplitude = dAmplitude;
                    rbpif();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        ///   </returns>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Occurs when the X-axis position of the event marker has changed.
        /// </summary>
        [field: NonSerialized]
        [System.ComponentModel.Description("Occurs when the X-axis position of the event marker has changed.")]
        public event PositionChangedEventHandler PositionChanged;

        protected override bool EmitPositionChanged()
        {
            // Runs only when there are subscribers. The returned CancelRendering value decides
            // whether rbpif adds its extra flag, and NewPosition carries the angle in degrees.
            if (PositionChanged != null)
            {
                PolarPositionChangedEventArgs args = new PolarPositionChangedEventArgs()
                { CancelRendering = false, Marker = this, NewPosition = new PointPolar(m_dAngleUI, m_dAmplitude) };
                PositionChanged(this, args);
                return args.CancelRendering;
            }
            return false;
        }

        /// <summary>
        /// Returns whether the clipping mode changed, so CenterClipping raises a property change
        /// only then.
        /// </summary>
        internal bool rboby(CenterClipping centerClipping)
        {
            if (m_CenterClipping != centerClipping)
            {
                m_CenterClipping = centerClipping;
                return true;
            }
            return false;
        }

        
        /// <summary>
        /// Index of polar axis assigned to this series.
        /// </summary>
        [System.ComponentModel.Description("Index of polar axis assigned to this series.")]
        public int AssignPolarAxisIndex
        {
            get
            {
                // With a parent and an axis, this reports the axis's current position in the
                // view's list, which can differ from the stored index. Otherwise it returns the
                // stored index.
                if (m_Parent != null)
                {
                    ViewPolar myViewPolar = (ViewPolar)m_Parent;
                    if (m_axisPolar != null && myViewPolar != null)
                        return myViewPolar.m_listAxesPolar.IndexOf(m_axisPolar);
                }
                return m_iAssignPolarAxisIndex;
            }
            set
            {
                // Without a parent, the value is stored unchecked and resolved later by
                // SetNewParent. With a parent, -1 clears the axis, an index inside the list
                // selects that axis, and any other value throws before the index is stored.
                ViewPolar viewPolar = (ViewPolar)m_Parent;
                if (viewPolar != null)
                {
                    AxisPolar axisOld = m_axisPolar;
                    if (value == -1)
                        m_axisPolar = null;
                    else if (value >= 0 && value < viewPolar.m_listAxesPolar.Count)
                        m_axisPolar = viewPolar.m_listAxesPolar[value];
                    else
                        throw new Exception(tawgm.rbqwg(55213));
                    if (m_axisPolar != axisOld)
                        OnPropertyChanged(this, this, 0x60, "");
                }
                m_iAssignPolarAxisIndex = value;
            }
        }

        /// <summary>
        /// Angle value of event.
        /// </summary>
        [System.ComponentModel.Description("Angle value of event.")]
        public double AngleValue
        {
            get { return m_dAngleUI; }
            set
            {
                // Example: setting 90 stores 90 in m_dAngleUI and about 1.5708 in m_dAngle. An
                // equal value changes nothing and raises nothing.
                if (m_dAngleUI != value)
                {
                    m_dAngleUI = value;
                    m_dAngle = MathRoutines.DegreesAsRadians(value);
                    rbpif();
                }
            }
        }

        /// <summary>
        /// Amplitude of event.
        /// </summary>
        [System.ComponentModel.Description("Amplitude of event.")]
        public double Amplitude
        {
            get { return m_dAmplitude; }
            set
            {
                if (m_dAmplitude != value)
                {
                    m_dAmplitude = value;
                    rbpif();
                }
            }
        }

        [System.ComponentModel.Description("Defines how the marker should be clipped at the center of the graph.")]
        public CenterClipping CenterClipping
        {
            get { return m_CenterClipping; }
            set { if (rboby(value)) OnPropertyChanged(this, this, 0u, ""); }
        }
    }
}
