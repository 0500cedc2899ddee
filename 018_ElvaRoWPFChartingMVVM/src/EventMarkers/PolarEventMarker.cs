/*
 * Keeps a draggable event marker on a polar view, with its position held as an angle and an
 * amplitude measured against one polar axis of the owning view. The position is stored twice: the
 * angle in radians in m_angleRad and in degrees in m_angleUI, and the amplitude in m_dAmplitude.
 * These fields are mirrored into the AngleValue and Amplitude dependency properties.
 * Property-changed callbacks copy incoming property values into the fields and invalidate.
 * Dragging and EmitPositionChanged go the other way, updating the fields first and then pushing
 * them back into the properties. Because the fields already match by then, the callbacks see no
 * change and do not invalidate a second time. The axis is tracked both as a reference and as an
 * index, and it is re-resolved from the index whenever the owner or the index changes.
 */
using System;
using System.ComponentModel;
using System.Windows;

using ElvaRo.WPF.ChartingMVVM.Extensions;
using ElvaRo.WPF.ChartingMVVM.SeriesRound;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPolar;

using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF.ChartingMVVM.Titles;

using ElvaRo.RenderingDefinitions;

using Axis = ElvaRo.WPF.ChartingMVVM.Axes.AxisPolar;

namespace ElvaRo.WPF.ChartingMVVM.EventMarkers
{
    /// <summary>
    /// Polar axis event marker class.
    /// </summary>
    [Serializable]
    [Description("Polar axis event marker class.")]
    public class PolarEventMarker : RoundEventMarkerBase
    {
        /// <summary>
        /// Angle in radians, used for drawing; m_angleUI holds the same angle in degrees for the
        /// public property and the event.
        /// </summary>
        [NonSerialized]
        internal double m_angleRad;
        #region Dependency properties
        /// <summary>
        /// Index into the owner view's polar axis list, resolved by AssignPolarAxisIndexChanged and
        /// again by SetSubNodeOwners.
        /// </summary>
        public static readonly DependencyProperty AssignPolarAxisIndexProperty =
     DependencyProperty.Register("AssignPolarAxisIndex", typeof(int), typeof(PolarEventMarker),
         new PropertyMetadata(0, AssignPolarAxisIndexChanged));
        public static readonly DependencyProperty AngleValueProperty =
        DependencyProperty.Register("AngleValue", typeof(double), typeof(PolarEventMarker), new PropertyMetadata(0.0, AngleValueChanged));
        public static readonly DependencyProperty AmplitudeProperty =
        DependencyProperty.Register("Amplitude", typeof(double), typeof(PolarEventMarker), new PropertyMetadata(0.0, AmplitudeChanged));
        public static readonly DependencyProperty CenterClippingProperty =
        DependencyProperty.Register("CenterClipping", typeof(CenterClipping), typeof(PolarEventMarker), new PropertyMetadata(CenterClipping.Center, OnCenterClippingChanged));

        #endregion
        /// <summary>
        /// Event Marker Constructor
        /// </summary>
        public PolarEventMarker(ViewPolar owner,
            Axis axis,
            PointShapeStyle symbol,
            double angleValue,
            double amplitude,
            EventMarkerTitle label,
            PointInt offset) : base(owner)
        {
            // The axis reference is stored even without an owner; the index is only derived when
            // there is an owner to look it up in.
            m_axisPolar = axis;
            if (axis != null)
            {
                if (owner != null)
                {
                    m_iAssignPolarAxisIndex = owner.m_listAxesPolar.IndexOf(axis);
                    // With an owner present, this triggers AssignPolarAxisIndexChanged, which maps
                    // the index back to an axis of that owner.
                    SetCurrentValue(PolarEventMarker.AssignPolarAxisIndexProperty, m_iAssignPolarAxisIndex);
                }
            }
            // Makes the marker visible before the position, label and symbol are applied.
            Init();

            // The constructor takes degrees; for example, 90 becomes about 1.5708 radians here.
            m_angleRad = MathRoutines.DegreesAsRadians(angleValue);
            m_dAmplitude = amplitude;

            anekw(label);
            anekx(symbol);
            
            m_offset.m_iX = offset.X;
            m_offset.m_iY = offset.Y;

            // The AngleValue callback then sets m_angleUI to the same degrees, because that field
            // still differs from a nonzero angle.
            SetCurrentValue(PolarEventMarker.AngleValueProperty, angleValue);
            // m_dAmplitude was set above, so the Amplitude callback finds no change and does not
            // invalidate.
            SetCurrentValue(PolarEventMarker.AmplitudeProperty, m_dAmplitude);
            SetCurrentValue(PolarEventMarker.LabelProperty, m_label);
            SetCurrentValue(PolarEventMarker.SymbolProperty, m_symbol);
            // The offset is copied into its fields first, so these property writes only mirror
            // them into the offset's own properties.
            m_offset.SetCurrentValue(PointIntXY.XProperty, m_offset.m_iX);
            m_offset.SetCurrentValue(PointIntXY.YProperty, m_offset.m_iY);
        }

        /// <summary>
        /// Event Marker Constructor, newly created event markers evoke this
        /// </summary>
        public PolarEventMarker() : base(null)
        {
            Init();
        }

        private void Init()
        {
            m_bVisible = true;
            SetCurrentValue(PolarEventMarker.VisibleProperty, m_bVisible);
        }
        internal override bool SetSubNodeOwners(IChartNodeInt owner)
        {
            // Once the marker is attached to a chart that has polar axes, the axis reference is
            // rebuilt from the stored index, because the axis list may differ from the one the
            // index was taken from.
            bool bInvalidate = base.SetSubNodeOwners(owner);
            if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
            {
                if (m_chart.m_viewPolar.m_listAxesPolar.Count > 0)
                {
                    if (m_chart.m_viewPolar.m_listAxesPolar.Count <= m_iAssignPolarAxisIndex)
                    {
                        // An index past the end falls back to the first axis; for example, with 3
                        // axes a stored index of 5 becomes 0.
                        m_iAssignPolarAxisIndex = 0;
                    }
                    // A stored index of -1 leaves the marker without an axis.
                    if (m_iAssignPolarAxisIndex == -1)
                        m_axisPolar = null;
                    else
                        m_axisPolar = m_chart.m_viewPolar.m_listAxesPolar[m_iAssignPolarAxisIndex];
                }
            }

            return bInvalidate;
        }
        
        protected override void SetItemDragPosition(int x, int y, bool FinalPosition)
        {
            // A marker without an axis cannot convert screen coordinates, so dragging it does
            // nothing.
            if (m_axisPolar == null)
                return;

            try
            {
                // Adds the offset recorded at mouse-down, so the marker keeps its grab point
                // instead of jumping its centre to the cursor.
                ElvaRo.RenderingDefinitions.PointFloat manipulatedP = new ElvaRo.RenderingDefinitions.PointFloat(x + m_iMouseMoveOffsetFromDownX, y + m_iMouseMoveOffsetFromDownY);
                
                if (SnapToClosestPoint != MarkerSnapToType.None)
                {
                    if (SnapToClosestPoint == MarkerSnapToType.All)
                    {
                        // In All mode the closest point is searched across the view, and the
                        // marker adopts that point's series axis. The search is then repeated
                        // through the adopted axis's view.
                        m_axisPolar.m_ViewBase.FindClosestPoint(new ElvaRo.RenderingDefinitions.PointFloat(x, y), ref manipulatedP);
                        m_iAssignPolarAxisIndex = m_axisPolar.m_ViewBase.seriesFound.m_iAssignPolarAxisIndex;
                        m_axisPolar = m_axisPolar.m_ViewBase.seriesFound.m_axisPolar;
                        m_axisPolar.m_ViewBase.FindClosestPoint(new ElvaRo.RenderingDefinitions.PointFloat(x, y), ref manipulatedP);
                    }
                    else
                    {
                            SeriesBaseRound seriesFound = SnapSeries;
                            
                            // In Selected mode only the configured snap series is used, and only
                            // if that series allows snapping. Otherwise the unsnapped cursor
                            // position is kept.
                            if (seriesFound != null && seriesFound.AllowMarkerSnapping)
                            {
                                m_iAssignPolarAxisIndex= seriesFound.m_iAssignPolarAxisIndex;
                                m_axisPolar = seriesFound.m_axisPolar;
                                
                                manipulatedP = m_axisPolar.m_ViewBase.FindClosestPoint(new ElvaRo.RenderingDefinitions.PointFloat(x, y), seriesFound, out double dDist2);
                            }
                    }
                }
                double angleRad;
                double nuevoAmplitude;

                // Converts the screen point to polar values, using half the largest grid diameter
                // as the radius; the angle comes back in radians.
                this.m_axisPolar.CoordToValue(manipulatedP.X, manipulatedP.Y, m_axisPolar.m_dGridDiameterMax / 2.0, out angleRad, out nuevoAmplitude, false);

                // Invalidates only on a real change, so a drag that does not move the value raises
                // no PositionChanged.
                if (m_angleRad != angleRad || this.m_dAmplitude != nuevoAmplitude)
                {
                    m_angleRad = angleRad;
                    this.m_angleUI = m_angleRad.RadToDeg();
                    this.m_dAmplitude = nuevoAmplitude;
                    
                    invalidate();
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Gets string value.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        protected override bool EmitPositionChanged()
        {
            // The fields already hold these values, so the property callbacks find nothing new and
            // do not call invalidate again.
            SetCurrentValue(PolarEventMarker.AmplitudeProperty, this.m_dAmplitude);
            SetCurrentValue(PolarEventMarker.AngleValueProperty, this.m_angleUI);
            
            if (PositionChanged != null)
            {
                PolarPositionChangedEventArgs e = new PolarPositionChangedEventArgs();
                e.CancelRendering = false;
                e.Marker = this;
                
                // The event reports the angle in degrees, not the radians used internally.
                e.NewPosition = new PointPolar(this.m_angleUI, this.m_dAmplitude, null);

                PositionChanged(this, e);

                // A handler can set CancelRendering; the caller turns a true result into an extra
                // flag on the invalidation.
                return e.CancelRendering;
            }
            
            return false;
        }

        internal bool setCenterClipping(CenterClipping centerClipping)
        {
            // Reports whether the value actually changed, so the callback only redraws on a real
            // change.
            if (m_CenterClipping != centerClipping)
            {
                m_CenterClipping = centerClipping;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Delegate for event PositionChanged.
        /// </summary>
        [Description("Delegate for event OnPositionChanged.")]
        public delegate void PositionChangedEventHandler(object sender, PolarPositionChangedEventArgs e);
        /// <summary>
        /// Occurs when the X-axis position of the event marker has changed.
        /// </summary>
        [Description("Occurs when the X-axis position of the event marker has changed.")]
        [field: NonSerialized]
        public event PositionChangedEventHandler PositionChanged;
        /// <summary>
        /// Gets or sets index of polar axis assigned to this series. Give -1 when you don't want to assign it yet to any axis. This is a dependency property.
        /// </summary>
        [DefaultValue(0)]
        [Description("Gets or sets index of polar axis assigned to this series. Give -1 when you don't want to assign it yet to any axis. This is a dependency property.")]
        public int AssignPolarAxisIndex
        {
            get { return (int)GetValue(AssignPolarAxisIndexProperty); }
            set { SetValue(AssignPolarAxisIndexProperty, value); }
        }


        internal int m_iAssignPolarAxisIndex;
        /// <summary>
        /// Gets or sets angle value of event. This is a dependency property.
        /// </summary>
        [DefaultValue(typeof(double), "0")]
        [Description("Gets or sets angle value of event. This is a dependency property.")]
        public double AngleValue
        {
            get { return (double)GetValue(AngleValueProperty); }
            set { SetValue(AngleValueProperty, value); }
        }

        private double m_angleUI;


        /// <summary>
        /// Gets or sets amplitude of event. This is a dependency property.
        /// </summary>
        [DefaultValue(typeof(double), "0")]
        [Description("Gets or sets amplitude of event. This is a dependency property.")]
        public double Amplitude
        {
            get { return (double)GetValue(AmplitudeProperty); }
            set { SetValue(AmplitudeProperty, value); }
        }
        internal double m_dAmplitude;

        /// <summary>
        /// Gets or sets how the marker should be clipped at the center of the graph. This is a dependency property.
        /// </summary>
        [Description("Gets or sets how the marker should be clipped at the center of the graph. This is a dependency property.")]
        public CenterClipping CenterClipping
        {
            get { return (CenterClipping)GetValue(CenterClippingProperty); }
            set { SetValue(CenterClippingProperty, value); }
        }


        #region DP changed
        /// <summary>
        /// Redraws only when setCenterClipping reports that the value changed.
        /// </summary>
        private static void OnCenterClippingChanged(DependencyObject dobj, DependencyPropertyChangedEventArgs e)
        {
            PolarEventMarker that = (PolarEventMarker)dobj;
            if (that.setCenterClipping((CenterClipping)e.NewValue))
            {
                that.InvalidateChart(0, null);
            }
        }
        /// <summary>
        /// Maps the index to an axis in the owner's polar list; -1 clears the axis and any other
        /// out-of-range index throws. Without an owner the index is only stored.
        /// </summary>
        internal static void AssignPolarAxisIndexChanged(DependencyObject dobj, DependencyPropertyChangedEventArgs e)
        {
            PolarEventMarker that = (PolarEventMarker)dobj;

            int index = (int)e.NewValue;
            ViewPolar viewPolar = (ViewPolar)that.m_owner;
            if (viewPolar == null)
                that.m_iAssignPolarAxisIndex = index;
            if (viewPolar != null)
            {
                Axis oldAxis = that.m_axisPolar;

                if (index == -1)
                {
                    that.m_axisPolar = null;
                }
                else if (index >= 0 && index < viewPolar.m_listAxesPolar.Count)
                {
                    that.m_axisPolar = viewPolar.m_listAxesPolar[index];
                }
                else
                {
                    // An index outside both -1 and the axis range throws before the stored index
                    // is changed; for example, with 2 axes, setting 2 throws while setting 1
                    // selects the second axis.
                    throw new Exception("Axis index not found from polar axis.");
                }
                that.m_iAssignPolarAxisIndex = index;
                // Reassigning the same axis does not redraw the chart.
                if (that.m_axisPolar != oldAxis)
                {
                    that.InvalidateChart(96, null);
                }
            }
        }
        internal static void AngleValueChanged(DependencyObject dobj, DependencyPropertyChangedEventArgs e)
        {
            PolarEventMarker that = (PolarEventMarker)dobj;

            double newAngle = (double)e.NewValue;
            // Skips values equal to the current degrees, which is how pushes from
            // EmitPositionChanged avoid a second invalidation.
            if (that.m_angleUI != newAngle)
            {
                that.m_angleUI = newAngle;
                that.m_angleRad = MathRoutines.DegreesAsRadians(newAngle);
                that.invalidate();
            }
        }
        internal static void AmplitudeChanged(DependencyObject dobj, DependencyPropertyChangedEventArgs e)
        {
            PolarEventMarker that = (PolarEventMarker)dobj;

            double newAmplitude = (double)e.NewValue;
            // Skips equal values, so mirroring m_dAmplitude back into the property does not
            // invalidate again.
            if (that.m_dAmplitude != newAmplitude)
            {
                that.m_dAmplitude = newAmplitude;
                that.invalidate();
            }
        }
        #endregion
    }
}
