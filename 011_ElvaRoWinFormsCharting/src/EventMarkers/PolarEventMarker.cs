/*
 * Places an event marker on a polar view by angle and amplitude, tied to one polar axis held in
 * natkr and also recorded as an index into the view's axis list. The constructor takes the angle
 * in degrees and stores it in radians. ChangeParentChartNode and the AssignPolarAxisIndex property
 * keep the axis object and the index in step. A drag converts the cursor, plus the offset measured
 * at drag start and optionally snapped to a series point, back to angle and radius through the
 * axis. Each change goes through Dirty, which can raise PositionChanged with the new position in
 * degrees.
 */
using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Linq;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesRound;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views.ViewPolar;

namespace ElvaRo.WinForms.Charting.EventMarkers
{
    /// <summary>Polar axis event marker class.</summary>
    [Serializable]
    [Description("Polar axis event marker class.")]
    public class PolarEventMarker : RoundEventMarkerBase
    {
        /// <summary>The polar axis the marker is assigned to (m_axisPolar).</summary>
        [NonSerialized] internal ElvaRo.WinForms.Charting.Axes.AxisPolar natkr;
        #region --Fields
        /// <summary>
        /// Angle in radians, used for drawing and hit conversion; not serialized, unlike the degree
        /// value m_dAngleUI.
        /// </summary>
        [NonSerialized]
        internal double m_dAngleRad;

        /// <summary>
        /// Index into the view's polar axis list. It is serialized and used to find natkr again
        /// when the marker gets a parent; -1 means no axis.
        /// </summary>
        internal int m_iAssignPolarAxisIndex = 0;
        private double m_dAngleUI;
        internal double m_dAmplitude;

        #region --Events
        /// <summary>Occurs when the X-axis position of the event marker has changed.</summary>
        [field: NonSerialized]
        [Description("Occurs when the X-axis position of the event marker has changed.")]
        public event PositionChangedEventHandler PositionChanged;
        /// <summary>Delegate for event OnPositionChanged.</summary>
        [Description("Delegate for event OnPositionChanged.")]
        public delegate void PositionChangedEventHandler(object sender, PolarPositionChangedEventArgs e);

        #endregion
        #endregion

        #region --Constructors.
        /// <summary>Initializes a new instance of this class.</summary>
        /// <param name="owner">Owner chart.</param>
        /// <param name="axis">Axis that the event marker belongs to.</param>
        /// <param name="symbol">Symbol shape.</param>
        /// <param name="angleValue">X-axis value.</param>
        /// <param name="amplitude">Y-axis value.</param>
        /// <param name="label">Title label of this marker.</param>
        /// <param name="offset">Offset of this instance.</param>
        public PolarEventMarker(ViewPolar owner, AxisPolar axis, PointShapeStyle symbol, double angleValue, double amplitude, EventMarkerTitle label, PointInt offset) : base(owner)
        {
            // Set data.
            natkr = axis;
            // IndexOf gives -1 when the axis is not in the view's list, which leaves the marker
            // without an axis on the next re-parent.
            if (axis != null && owner != null)
            {
                this.m_iAssignPolarAxisIndex = owner.m_listAxesPolar.IndexOf(axis);
            }

            PolarEventMarkerDefaults();

            // The angle is taken in degrees, e.g. 90 becomes about 1.5708 rad.
            m_dAngleRad = MathRoutines.DegreesAsRadians(angleValue);
            m_dAmplitude = amplitude;
            // Override default Label.
            SetLabel(label);
            // Override Symbol.
            SetSymbol(symbol);
            // Set Offset.
            m_offset.m_iX = offset.X;
            // Copies the offset into the existing offset node component by component, so that node
            // keeps its parent.
            m_offset.m_iY = offset.Y;
        }

        /// <summary>Default constructor.</summary>
        public PolarEventMarker() : base(null)
        {
            PolarEventMarkerDefaults();
        }

        private void PolarEventMarkerDefaults()
        {
            this.m_bVisible = true;
        }
        #endregion

        #region --Methods

        /// <summary>
        /// After the base re-parents, the axis is looked up again by index. An index past the end
        /// falls back to 0: with 2 axes, an index of 3 becomes 0 and the first axis. With an empty
        /// axis list both the index and natkr stay as they were.
        /// </summary>
        internal override bool ChangeParentChartNode(IChartNodeInt parent)
        {
            bool result = base.ChangeParentChartNode(parent);

            if (ChartExtensions.IsValid(m_Chart, false))
            {
                // Update axis reference if needed
                if (m_Chart.m_viewPolar.m_listAxesPolar.Count > 0)
                {
                    if (m_Chart.m_viewPolar.m_listAxesPolar.Count <= this.m_iAssignPolarAxisIndex)
                        this.m_iAssignPolarAxisIndex = 0;
                    if (m_iAssignPolarAxisIndex == -1)
                        natkr = null;
                    else
                        natkr = m_Chart.m_viewPolar.m_listAxesPolar[m_iAssignPolarAxisIndex];
                }
            }

            return result;
        }

        /// <summary>item DragStart position is relative to Value (shape) now, not reflective of item's [top-left] corner.</summary>
        protected override void SetItemDragPosition(int x, int y, bool FinalPosition)
        {
            // Without an axis the cursor cannot be converted, so the drag step is ignored.
            if (natkr == null) { return; }

            // Any exception while snapping or converting is caught, and the marker keeps its
            // previous position.
            try
            {
                // Starts from the cursor shifted by the drag-start offset; snapping below may
                // replace it with a series point.
                ElvaRo.RenderingDefinitions.PointFloat xy = new ElvaRo.RenderingDefinitions.PointFloat(x + m_iDragOffsetX, y + m_iDragOffsetY);

                double outAngle, outRadius;
                if (SnapToClosestPoint != MarkerSnapToType.None)
                {
                    // In All mode the nearest point over all series is searched, the marker
                    // switches to that series' axis, and the search is repeated on the new axis's
                    // view.
                    if (SnapToClosestPoint == MarkerSnapToType.All)
                    {
                        natkr.m_ViewBase.FindNearestMarker(new ElvaRo.RenderingDefinitions.PointFloat(x, y), ref xy);

                        // update axis from the series found
                        this.m_iAssignPolarAxisIndex = natkr.m_ViewBase.seriesFound.m_iAssignPolarAxisIndex;
                        natkr = natkr.m_ViewBase.seriesFound.m_axisPolar;

                        natkr.m_ViewBase.FindNearestMarker(new ElvaRo.RenderingDefinitions.PointFloat(x, y), ref xy);
                    }
                    else
                    {
                        // In Selected mode snapping happens only while the weakly referenced snap
                        // series is alive and allows it. The marker also adopts that series' axis.
                        SeriesBaseRound series = SnapSeries;
                        if (series != null && series.AllowMarkerSnapping)
                        {
                            // reset AxisPolar
                            this.m_iAssignPolarAxisIndex = series.m_iAssignPolarAxisIndex;
                            natkr = series.m_axisPolar;

                            double outPhase;
                            xy = natkr.m_ViewBase.GetNearestMarker(new ElvaRo.RenderingDefinitions.PointFloat(x, y), series, out outPhase);
                        }
                    }
                }

                // use cartesian to polar to calc new position
                natkr.CoordToValue(xy.X, xy.Y, natkr.m_dGridDiameterMax/2d, out outAngle, out outRadius);

                // check if value has changed
                if (m_dAngleRad != outAngle || m_dAmplitude != outRadius)
                {
                    // Only a real change of angle or radius updates the fields and dirties the
                    // marker. The radius comes from the axis with half the maximum grid diameter
                    // as the scale.
                    m_dAngleRad = outAngle;
                    //Calc angle Value
                    m_dAngleUI = m_dAngleRad.RadToDeg();
                    m_dAmplitude = outRadius;
                    // Dirty(true) may raise PositionChanged, so each drag step that moves the
                    // marker notifies listeners.
                    Dirty(true);
                }
            }
            catch { }
        }

        /// <summary>Returns a string that represents the current object.</summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
			return "ToStringMethodNotImplemented";
        }

        #region --EmitPositionChanged
        /// <summary>
        /// The handler is copied to a local before the null check so it is never read as null
        /// between check and call. The subscriber's CancelRendering answer is returned for Dirty to
        /// turn into an extra dirty flag.
        /// </summary>
        protected override bool EmitPositionChanged()
        {
            PositionChangedEventHandler handler = PositionChanged;
            if (handler != null)
            {
                PolarPositionChangedEventArgs e = new PolarPositionChangedEventArgs() { CancelRendering = false, Marker = this, NewPosition = new PointPolar(m_dAngleUI, m_dAmplitude) };
                handler(this, e);
                return e.CancelRendering;
            }
            return false;
        }
        #endregion
        #endregion

        /// <summary>Sets how the marker is clipped at the center of the graph.</summary>
        internal bool SetCenterClipping(CenterClipping centerClipping)
        {
            // Returns true only on an actual change, so CenterClipping raises a property change
            // only then.
            if (this.m_CenterClipping != centerClipping)
            {
                this.m_CenterClipping = centerClipping;
                return true;
            }
            else
            {
                return false;
            }
        }

        #region --Public properties.
        /// <summary>Index of polar axis assigned to this series.</summary>
        [DefaultValue(0)]
        [Description("Index of polar axis assigned to this series.")]
        public int AssignPolarAxisIndex
        {
            get
            {
                // A parent that is not a ViewPolar makes this cast throw. With a parent and an
                // axis, the index is recomputed with IndexOf, so it follows reordering of the axis
                // list.
                ViewPolar view = (ViewPolar)nvjep;
                if (view != null && natkr != null) { return view.m_listAxesPolar.IndexOf(natkr); }
                return m_iAssignPolarAxisIndex;
            }
            set
            {
                ViewPolar view = (ViewPolar)nvjep;
                if (view != null)
                {
                    AxisPolar a = natkr;
                    // -1 detaches the axis, an index inside the list selects that axis, and any
                    // other value throws. A property change is raised only when the axis object
                    // actually changes.
                    if (value == -1) { natkr = null; }
                    else if (value >= 0 && value < view.m_listAxesPolar.Count)
                    {
                        natkr = view.m_listAxesPolar[value];
                    }
                    else { throw new System.Exception(tcxcn.pwimw(53516)); }
                    if (natkr != a) { ExecPropertyChanged(this, this, 96); }
                }
                // The index is stored even without a parent view, so ChangeParentChartNode can
                // resolve the axis later.
                m_iAssignPolarAxisIndex = value;
            }
        }
        /// <summary>Angle value of event.</summary>
        [DefaultValue(typeof(double), "0")]
        [Description("Angle value of event.")]
        public double AngleValue
        {
            get
            {
                return m_dAngleUI;
            }
            set
            {
                // Assigning the same degree value does nothing. Otherwise both the degree and
                // radian values are updated before Dirty.
                if (m_dAngleUI != value)
                {
                    m_dAngleUI = value;
                    m_dAngleRad = MathRoutines.DegreesAsRadians(value);
                    Dirty(true);
                }
            }
        }
        /// <summary>Amplitude of event.</summary>
        [DefaultValue(typeof(double), "0")]
        [Description("Amplitude of event.")]
        public double Amplitude
        {
            get
            {
                return m_dAmplitude;
            }
            set
            {
                // Assigning the same amplitude skips the dirtying and the PositionChanged
                // notification.
                if (m_dAmplitude != value)
                {
                    m_dAmplitude = value;
                    Dirty(true);
                }
            }
        }

        /// <summary>Defines how the marker should be clipped at the center of the graph.</summary>
        [DefaultValue(CenterClipping.Center)]
        [Description("Defines how the marker should be clipped at the center of the graph.")]
        public CenterClipping CenterClipping
        {
            get { return m_CenterClipping; }
            set { if (SetCenterClipping(value)) { ExecPropertyChanged(this, this, 0); } }
        }
        #endregion
    }
}
