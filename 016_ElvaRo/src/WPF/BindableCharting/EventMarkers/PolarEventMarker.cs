/*
 * Places an event marker at an angle and amplitude on a polar view and keeps its position in step
 * between internal fields and bindable dependency properties. Writes to AngleValue, Amplitude,
 * AssignPolarAxisIndex and CenterClipping run through static change callbacks, which update the
 * fields and then request a redraw or a position update. Dragging runs the other way: it converts
 * pointer coordinates to angle and amplitude on the assigned axis, optionally snapped to a series
 * point. EmitPositionChanged then writes the fields back to the properties, and the callbacks'
 * equality checks keep that write from triggering them again. The axis reference is looked up by
 * index in the view's polar axis list whenever an owner is known.
 */
using System;
using System.ComponentModel;
using System.Windows;

using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.EventMarkers;
using ElvaRo.WPF.BindableCharting.Extensions;
using ElvaRo.WPF.BindableCharting.SeriesRound;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.Views.ViewPolar;

using Extensions = ElvaRo.WPF.BindableCharting.Extensions.Extensions;
using Colors = System.Windows.Media.Colors;

namespace ElvaRo.WPF.BindableCharting.EventMarkers
{
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    /// <summary>
	/// Polar axis event marker class.
	/// </summary>
    [Description("Polar axis event marker class.")]
    [Serializable]
    public class PolarEventMarker : RoundEventMarkerBase
    {
        /// <summary>
        /// Delegate for event OnPositionChanged.
        /// </summary>
        [Description("Delegate for event OnPositionChanged.")]
        public delegate void PositionChangedEventHandler(Object sender, PolarPositionChangedEventArgs e);
        /// <summary>
        /// Occurs when the X-axis position of the event marker has changed.
        /// </summary>
        [field: NonSerialized]
        [Description("Occurs when the X-axis position of the event marker has changed.")]
        public event PositionChangedEventHandler PositionChanged;

        #region Dependency properties
        /// <summary>
        /// This is a dependency property for <see cref="AssignPolarAxisIndex"/>
        /// </summary>
        public static readonly DependencyProperty AssignPolarAxisIndexProperty = DependencyProperty.Register(
            "AssignPolarAxisIndex",
            typeof(Int32),
            typeof(PolarEventMarker),
            new PropertyMetadata(0, AssignPolarAxisIndexChanged));

        /// <summary>
        /// Gets or sets index of polar axis assigned to this series. Give -1 when you don't want to assign it yet to any axis.
		/// This is a dependency property.
        /// </summary>
        [Description("Gets or sets index of polar axis assigned to this series. Give -1 when you don't want to assign it yet to any axis. This is a dependency property.")]
        public Int32 AssignPolarAxisIndex
        {
            // Reads the property store, which can differ from m_iAssignPolarAxisIndex after
            // SetSubNodeOwners or a snapping drag, because those change only the field.
            get { return (Int32)GetValue(AssignPolarAxisIndexProperty); }
            set
            {
                SetValue(AssignPolarAxisIndexProperty, value);
            }
        }

        /// <summary>
        /// This is a dependency property for <see cref="AngleValue"/>
        /// </summary>
        public static readonly DependencyProperty AngleValueProperty = DependencyProperty.Register(
            "AngleValue",
            typeof(Double),
            typeof(PolarEventMarker),
            new PropertyMetadata((Double)0, AngleValueChanged));

        /// <summary>
        /// Gets or sets angle value of event.
        /// </summary>
        [Description("Gets or sets angle value of event. This is a dependency property.")]
        public Double AngleValue
        {
            // Dragging refreshes this value through EmitPositionChanged, which writes m_dAngleUI
            // back into the property.
            get { return (Double)GetValue(AngleValueProperty); }
            set
            {
                SetValue(AngleValueProperty, value);
            }
        }

        /// <summary>
        /// This is a dependency property for <see cref="Amplitude"/>
        /// </summary>
        public static readonly DependencyProperty AmplitudeProperty = DependencyProperty.Register(
            "Amplitude",
            typeof(Double),
            typeof(PolarEventMarker),
            new PropertyMetadata((Double)0, AmplitudeChanged));

        /// <summary>
        /// Gets or sets amplitude of event.
        /// </summary>
        [Description("Gets or sets amplitude of event. This is a dependency property.")]
        public Double Amplitude
        {
            get { return (Double)GetValue(AmplitudeProperty); }
            set
            {
                SetValue(AmplitudeProperty, value);
            }
        }

        /// <summary>
        /// This is a dependency property for <see cref="CenterClipping"/>
        /// </summary>
        public static readonly DependencyProperty CenterClippingProperty = DependencyProperty.Register(
            "CenterClipping",
            typeof(CenterClipping),
            typeof(PolarEventMarker),
            new PropertyMetadata(CenterClipping.Center, CenterClippingChanged));

        /// <summary>
        /// Gets or sets how the marker should be clipped at the center of the graph.
        /// </summary>
        [Description("Gets or sets how the marker should be clipped at the center of the graph. This is a dependency property.")]
        public CenterClipping CenterClipping
        {
            get { return (CenterClipping)GetValue(CenterClippingProperty); }
            set
            {
                SetValue(CenterClippingProperty, value);
            }
        }
        #endregion

        #region Internal values
        /// <summary>
        /// Only m_dAngle is excluded from serialization. m_dAngle holds the angle after
        /// DegreesAsRadians conversion, while m_dAngleUI holds the value exchanged with AngleValue;
        /// AngleValueChanged and dragging always update both together.
        /// </summary>
        [NonSerialized]
        internal Double m_dAngle;
        internal Int32 m_iAssignPolarAxisIndex;
        private Double m_dAngleUI;
        internal Double m_dAmplitude;
        #endregion

        /// <summary>
        /// Fields are set first and pushed to the properties afterwards. Pushing Amplitude finds
        /// m_dAmplitude already equal, so AmplitudeChanged returns early. Pushing an angle such as
        /// 30 does run AngleValueChanged, because m_dAngleUI is still 0; that sets m_dAngleUI and
        /// m_dAngle and calls EmitPosChanged. An angle of 0 equals the default, so no callback
        /// runs.
        /// </summary>
        public PolarEventMarker(ViewPolar owner, AxisPolar axis, PointShapeStyle symbol, Double angleValue, Double amplitude, EventMarkerTitle label, PointInt offset) : base(owner)
        {
            m_axisPolar = axis;
            if (axis != null && owner != null)
            {
                m_iAssignPolarAxisIndex = owner.m_listAxesPolar.IndexOf(axis);
                // Pushing the index runs AssignPolarAxisIndexChanged, which looks the axis up
                // again in the owner's list.
                SetCurrentValue(AssignPolarAxisIndexProperty, m_iAssignPolarAxisIndex);
            }
            Construct();
            m_dAngle = MathRoutines.DegreesAsRadians(angleValue);
            m_dAmplitude = amplitude;

            SetLabel(label);
            SetSymbol(symbol);
            // The offset is copied into the m_offset fields here and mirrored into its X and Y
            // properties at the end of the constructor.
            m_offset.m_iX = offset.X;
            m_offset.m_iY = offset.Y;

            SetCurrentValue(AngleValueProperty, angleValue);
            SetCurrentValue(AmplitudeProperty, m_dAmplitude);
            SetCurrentValue(LabelProperty, m_label);
            SetCurrentValue(SymbolProperty, m_symbol);
            m_offset.SetCurrentValue(PointIntXY.XProperty, m_offset.m_iX);
            m_offset.SetCurrentValue(PointIntXY.YProperty, m_offset.m_iY);
        }
        /// <summary>
        /// With no owner, the axis stays unresolved until SetSubNodeOwners looks it up from the
        /// stored index.
        /// </summary>
        public PolarEventMarker() : base(null)
        {
            Construct();
        }
        private void Construct()
        {
            m_bVisible = true;
            SetCurrentValue(VisibleProperty, m_bVisible);
        }
        internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
        {
            bool b = base.SetSubNodeOwners(ownerNode);
            // Resolves the axis only once a chart is attached and has polar axes; otherwise the
            // previous reference is kept. An index past the end falls back to the first axis (with
            // 2 axes, index 5 becomes 0), and -1 leaves the marker without an axis.
            if (m_chart.IsValidRef() && m_chart.m_viewPolar.m_listAxesPolar.Count > 0)
            {
                if (m_chart.m_viewPolar.m_listAxesPolar.Count <= m_iAssignPolarAxisIndex)
                    m_iAssignPolarAxisIndex = 0; // Set default assigning to first axis.
                if (m_iAssignPolarAxisIndex == -1)
                    m_axisPolar = null;
                else
                    m_axisPolar = m_chart.m_viewPolar.m_listAxesPolar[m_iAssignPolarAxisIndex];
            }
            return b;
        }
        protected override void SetItemDragPosition(Int32 x, Int32 y, Boolean FinalPosition)
        {
            // Without an assigned axis there is nothing to convert coordinates against, so the
            // drag is ignored.
            if (m_axisPolar == null) return;
            try
            {
                // Start from the pointer plus the offset recorded at drag start; this value is
                // used as is when snapping is None or finds nothing.
                PointFloat posf = new PointFloat(x + m_iDraggedOffsetStartX, y + m_iDraggedOffsetStartY);
                if (SnapToClosestPoint != MarkerSnapToType.None)
                {
                    if (MarkerSnapToType.All == SnapToClosestPoint)
                    {
                        // All mode searches the current view, adopts the axis and index of the
                        // series it found, then searches again through the newly adopted axis's
                        // view.
                        m_axisPolar.m_ViewBase.FindClosestPoint(new PointFloat(x, y), ref posf);
                        m_iAssignPolarAxisIndex = m_axisPolar.m_ViewBase.seriesFound.m_iAssignPolarAxisIndex;
                        m_axisPolar = m_axisPolar.m_ViewBase.seriesFound.m_axisPolar;
                        m_axisPolar.m_ViewBase.FindClosestPoint(new PointFloat(x, y), ref posf);
                    }
                    else
                    {
                        // Any other mode snaps only to the series held in SnapSeries, and only if
                        // it is still alive and allows snapping; otherwise posf keeps its
                        // unsnapped value.
                        SeriesBaseRound series = SnapSeries;
                        if (series != null && series.AllowMarkerSnapping)
                        {
                            m_iAssignPolarAxisIndex = series.m_iAssignPolarAxisIndex;
                            m_axisPolar = series.m_axisPolar;
                            Double dAmplitudeNearest;
                            posf = m_axisPolar.m_ViewBase.FindClosestPoint(new PointFloat(x, y), series, out dAmplitudeNearest);
                        }
                    }
                }
                Double dAngle, dAmplitude;
                // Converts screen coordinates to angle and amplitude, using half the maximum grid
                // diameter as the radius.
                m_axisPolar.CoordToValue(posf.X, posf.Y, m_axisPolar.m_dGridDiameterMax / 2, out dAngle, out dAmplitude);
                // Only a real change updates the fields and emits, so a drag without movement
                // sends nothing. m_dAngleUI is derived from the new m_dAngle so that AngleValue
                // receives the converted angle.
                if (m_dAngle != dAngle || m_dAmplitude != dAmplitude)
                {
                    m_dAngle = dAngle;
                    m_dAngleUI = m_dAngle.RadToDeg();
                    m_dAmplitude = dAmplitude;
                    EmitPosChanged();
                }
            }
            catch { }
        }

        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Redraws only when SetCenterClipping reports an actual change.
        /// </summary>
        private static void CenterClippingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PolarEventMarker mark = (PolarEventMarker)d;
            CenterClipping val = (CenterClipping)e.NewValue;
            if (mark.SetCenterClipping(val))
            {
                mark.InvalidateChart(0);
            }
        }
        /// <summary>
        /// Without an owner the index is only stored, for SetSubNodeOwners to resolve later. With
        /// an owner it must be -1 or a valid list position: with 3 axes, 2 selects the last axis, 3
        /// throws, and -1 clears the axis.
        /// </summary>
        internal static void AssignPolarAxisIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PolarEventMarker mark = (PolarEventMarker)d;
            Int32 val = (Int32)e.NewValue;
            ViewPolar view = (ViewPolar)mark.m_owner;
            if (view == null)
                mark.m_iAssignPolarAxisIndex = val;
            if (view != null)
            {
                AxisPolar oldAxis = mark.m_axisPolar;
                if (val == -1)
                    mark.m_axisPolar = null;
                else if (val >= 0 && val < view.m_listAxesPolar.Count)
                    mark.m_axisPolar = view.m_listAxesPolar[val];
                else
                    throw new Exception("Invalid polar axis index");
                // Stored only after validation, so a rejected index leaves the previous index and
                // axis in place.
                mark.m_iAssignPolarAxisIndex = val;
                // Requests a redraw only when the axis object really changes, not when the same
                // axis is chosen again.
                if (mark.m_axisPolar != oldAxis)
                {
                    mark.InvalidateChart(96);
                }
            }
        }
        internal static void AngleValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PolarEventMarker mark = (PolarEventMarker)d;
            Double val = (Double)e.NewValue;
            // This guard turns the write-back from EmitPositionChanged into a no-op, which keeps
            // the property and the position event from looping.
            if (mark.m_dAngleUI == val) return;
            mark.m_dAngleUI = val;
            mark.m_dAngle = MathRoutines.DegreesAsRadians(val);
            mark.EmitPosChanged();
        }
        internal static void AmplitudeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PolarEventMarker mark = (PolarEventMarker)d;
            Double val = (Double)e.NewValue;
            // Same loop guard as for the angle; here m_dAmplitude itself is compared.
            if (mark.m_dAmplitude == val) return;
            mark.m_dAmplitude = val;
            mark.EmitPosChanged();
        }

        protected override bool EmitPositionChanged()
        {
            // Copies the fields into the properties first, so bindings see the new position before
            // PositionChanged handlers run.
            SetCurrentValue(AmplitudeProperty, m_dAmplitude);
            SetCurrentValue(AngleValueProperty, m_dAngleUI);

            if (PositionChanged != null)
            {
                PolarPositionChangedEventArgs args = new PolarPositionChangedEventArgs()
                {
                    CancelRendering = false,
                    Marker = this,
                    NewPosition = new PointPolar(m_dAngleUI, m_dAmplitude),
                };
                PositionChanged(this, args);
                // A handler may set CancelRendering; returning it lets EmitPosChanged add its
                // extra flag.
                return args.CancelRendering;
            }
            return false;
        }

        internal bool SetCenterClipping(CenterClipping value)
        {
            // Returns true only on a real change, so the caller can skip redundant redraws.
            if (m_CenterClipping != value)
            {
                m_CenterClipping = value;
                return true;
            }
            return false;
        }
    }
}
