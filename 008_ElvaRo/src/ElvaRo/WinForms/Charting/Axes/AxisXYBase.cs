using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using System;
using System.ComponentModel;
using System.Windows;

namespace ElvaRo.WinForms.Charting.Axes
{
    /// <summary>
    /// Base class of the X and Y axes of ViewXY: reversal, scale nibs, mouse scaling and scrolling,
    /// and the pan, zoom and touch state that ViewXY keeps on each axis.
    /// </summary>
    [Serializable]
    [Description("Base class of the X and Y axes of ViewXY.")]
    public class AxisXYBase : AxisBase
    {
        #region Enums

        /// <summary>
        /// What the user interactive device is doing with the axis.
        /// </summary>
        internal enum AxisAction
        {
            /// <summary>No action.</summary>
            Idle,
            /// <summary>The axis is dragged (scrolled).</summary>
            DraggingAxis,
            /// <summary>The minimum end scale nib is dragged.</summary>
            DraggingMinNib,
            /// <summary>The maximum end scale nib is dragged.</summary>
            DraggingMaxNib,
            /// <summary>No action; the same state as Idle.</summary>
            None = Idle
        }

        /// <summary>
        /// What part of the axis the user interactive device is over.
        /// </summary>
        internal enum OverlapState
        {
            /// <summary>Not over the axis.</summary>
            NotOver,
            /// <summary>Over the axis line rectangle.</summary>
            RectLine,
            /// <summary>Over the minimum end scale nib.</summary>
            NibMin,
            /// <summary>Over the maximum end scale nib.</summary>
            NibMax
        }

        /// <summary>
        /// Scaling that goes on after the device button is released.
        /// </summary>
        internal enum ScalingContinuation
        {
            /// <summary>No scaling goes on.</summary>
            None,
            /// <summary>The axis is fitted to the data.</summary>
            Fit
        }

        /// <summary>
        /// Automatic scaling of the axis.
        /// </summary>
        internal enum AutoScaleState
        {
            /// <summary>No automatic scaling.</summary>
            None,
            /// <summary>The axis is fitted to the data.</summary>
            Fit
        }

        /// <summary>
        /// What the device gesture on the axis does.
        /// </summary>
        internal enum EMouseGesture
        {
            /// <summary>No gesture.</summary>
            None,
            /// <summary>A series is dragged onto the axis.</summary>
            SeriesDragDrop
        }

        /// <summary>
        /// The action started by a click on the axis.
        /// </summary>
        internal enum EnumAxisAction
        {
            /// <summary>No action.</summary>
            None,
            /// <summary>A click on the labels.</summary>
            ClickOnLabels,
            /// <summary>The axis is panned by the user's own handling.</summary>
            CustomAxisPan,
            /// <summary>The axis is scrolled by the user's own handling.</summary>
            CustomAxisScroll
        }

        /// <summary>
        /// Highlight shown when the device is near the axis.
        /// </summary>
        internal enum EProximatedHighlight
        {
            /// <summary>No highlight.</summary>
            None
        }

        /// <summary>
        /// The area that a drag scales.
        /// </summary>
        internal enum DragScaleArea
        {
            /// <summary>The axis itself.</summary>
            None,
            /// <summary>The map under the axis.</summary>
            MapControl
        }

        /// <summary>
        /// Whether the axis is an X or a Y axis.
        /// </summary>
        internal enum AxisTypeXY
        {
            /// <summary>X axis.</summary>
            XAxis,
            /// <summary>Y axis.</summary>
            YAxis
        }

        #endregion

        #region Dependency properties

        /// <summary>
        /// Reversed axis: the low values are at the far end. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty ReversedProperty = DependencyProperty.Register("Reversed",
            typeof(bool), typeof(AxisXYBase), new PropertyMetadata(false, ReversedChanged));

        /// <summary>
        /// Scale nibs at the ends of the axis. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty ScaleNibsProperty = DependencyProperty.Register("ScaleNibs",
            typeof(AxisDragNib), typeof(AxisXYBase), new PropertyMetadata(null, ScaleNibsChanged));

        /// <summary>
        /// Allows axis scaling by user interactive device, dragging the scale nibs. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty AllowScalingProperty = DependencyProperty.Register("AllowScaling",
            typeof(bool), typeof(AxisXYBase), new PropertyMetadata(true, AllowScalingChanged));

        /// <summary>
        /// Allows axis scrolling by user interactive device, dragging the axis line. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty AllowScrollingProperty = DependencyProperty.Register("AllowScrolling",
            typeof(bool), typeof(AxisXYBase), new PropertyMetadata(true, AllowScrollingChanged));

        /// <summary>
        /// Axis scrolling or scaling by user interactive device snaps to divisions. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty DragSnapToDivProperty = DependencyProperty.Register("DragSnapToDiv",
            typeof(bool), typeof(AxisXYBase), new PropertyMetadata(false, DragSnapToDivChanged));

        #endregion

        #region Members

        [NonSerialized]
        internal ElvaRo.RenderingEngine.DrawData m_ddMajorGrid0, m_ddMajorGrid1, m_ddMinorGrid0, m_ddMinorGrid1;
        // The X-axis pass (LightningChart.XAxisDrawing) builds and draws the grid draw data under these names (minor/major grid, sweep page 0/1).
        internal ref ElvaRo.RenderingEngine.DrawData navbf => ref m_ddMinorGrid0;
        internal ref ElvaRo.RenderingEngine.DrawData navbh => ref m_ddMinorGrid1;
        internal ref ElvaRo.RenderingEngine.DrawData navbg => ref m_ddMajorGrid0;
        internal ref ElvaRo.RenderingEngine.DrawData navbi => ref m_ddMajorGrid1;

        [NonSerialized]
        internal bool m_bReversed;

        [NonSerialized]
        internal AxisDragNib m_scaleNib;

        [NonSerialized]
        internal bool m_bAllowMouseScaling = true;

        [NonSerialized]
        internal bool m_bAllowMouseScrolling = true;

        [NonSerialized]
        internal bool m_bMouseDragSnapToDiv;

        /// <summary>
        /// Zooming, panning and the zoom revert of ViewXY act on the axis while these are set.
        /// </summary>
        [NonSerialized]
        internal bool m_bZoomingEnabled = true;

        [NonSerialized]
        internal bool m_bPanningEnabled = true;

        [NonSerialized]
        internal bool m_bRevertEnabled = true;

        /// <summary>
        /// Series can be dropped on the axis from ChartManager's drag and drop.
        /// </summary>
        [NonSerialized]
        internal bool m_bAllowSeriesDragDrop;

        /// <summary>
        /// Set for the axes that the view creates for itself, cleared when the user takes them over.
        /// </summary>
        [NonSerialized]
        internal bool m_bCreatedInternally;

        [NonSerialized]
        internal AxisAction m_enumMouseActionState = AxisAction.Idle;
        internal AxisAction nauxu { get { return m_enumMouseActionState; } set { m_enumMouseActionState = value; } }

        [NonSerialized]
        internal OverlapState m_eOverlapState = OverlapState.NotOver;

        [NonSerialized]
        internal ScalingContinuation m_scalingContinuation = ScalingContinuation.None;

        /// <summary>
        /// Value that zooming with the mouse wheel keeps in place.
        /// </summary>
        [NonSerialized]
        internal double m_dZoomOrigin;

        /// <summary>
        /// Range when the pan started; a pan is measured from it.
        /// </summary>
        [NonSerialized]
        internal double m_dPanStartMin;

        [NonSerialized]
        internal double m_dPanStartMax;

        /// <summary>
        /// Last pixel shift that gave finite values on a logarithmic pan.
        /// </summary>
        [NonSerialized]
        internal int m_iLastValidDiff;

        /// <summary>
        /// Set when a logarithmic pan is held at the zero clamp value.
        /// </summary>
        [NonSerialized]
        internal bool m_bDontUpdateOnPan;

        [NonSerialized]
        internal bool m_bScrollingNow;
        internal bool navbp { get { return m_bScrollingNow; } set { m_bScrollingNow = value; } }

        // The tick text and time formats last created for the labels (AxisX and AxisY read them under these names).
        [NonSerialized] internal string navcq; // m_strCreatedTickTextFormat
        [NonSerialized] internal string navcr; // m_strCreatedTimeFormat

        // First and last bar group of the chart's last bar layout on this axis (null when it made none).
        [NonSerialized]
        internal BarGroup navbj;
        [NonSerialized]
        internal BarGroup navbk;

        /// <summary>
        /// Range that a zoom revert returns to.
        /// </summary>
        [NonSerialized]
        internal double m_dRangeRevertMinimum;

        [NonSerialized]
        internal double m_dRangeRevertMaximum;

        /// <summary>
        /// Range when a touch zoom started, and the values under the two touch points.
        /// </summary>
        [NonSerialized]
        internal double m_dStoredMin;

        [NonSerialized]
        internal double m_dStoredMax;

        [NonSerialized]
        internal double m_dTouchV1;

        [NonSerialized]
        internal double m_dTouchV2;

        [NonSerialized]
        internal bool m_bReverseTouchMinMax;
        internal bool navcy { get { return m_bReverseTouchMinMax; } set { m_bReverseTouchMinMax = value; } }

        /// <summary>
        /// Largest label extent across the axis, measured with the labels; -1 (or 0) asks for a new
        /// measure (read and reset by AxisX and the view's layout).
        /// </summary>
        [NonSerialized]
        internal float m_fCachedExtent = -1f;

        /// <summary>
        /// Screen areas of the axis, stored when the axis is drawn, for the mouse.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_rectAxisActiveArea;
        internal RectangleRD nvkur { get { return m_rectAxisActiveArea; } set { m_rectAxisActiveArea = value; } }
        internal RectangleRD navch { get { return m_rectAxisActiveArea; } set { m_rectAxisActiveArea = value; } }

        [NonSerialized]
        internal RectangleRD m_rectAxisLine;
        internal RectangleRD navah { get { return m_rectAxisLine; } set { m_rectAxisLine = value; } }

        [NonSerialized]
        internal RectangleRD m_rectScaleNibMin;
        internal RectangleRD navai { get { return m_rectScaleNibMin; } set { m_rectScaleNibMin = value; } }

        [NonSerialized]
        internal RectangleRD m_rectScaleNibMax;
        internal RectangleRD navaj { get { return m_rectScaleNibMax; } set { m_rectScaleNibMax = value; } }

        [NonSerialized]
        internal float m_fAxisHeight = -1;

        [NonSerialized]
        internal float m_fTitleHeight;
        internal float navbx { get { return m_fTitleHeight; } set { m_fTitleHeight = value; } }

        [NonSerialized]
        internal float m_fUnitsHeight;

        #endregion

        #region Construct

        /// <summary>
        /// Default constructor for the XAML serialization.
        /// </summary>
        public AxisXYBase()
        {
        }

        protected AxisXYBase(ViewXY owner) : base(owner)
        {
        }

        protected AxisXYBase(ViewXY owner, bool createdInternally) : base(owner)
        {
            m_bCreatedInternally = createdInternally;
        }

        /// <summary>
        /// Called when the node is removed from its owner; the Y axis leaves the view's list.
        /// </summary>
        internal virtual void ywnjt(ChartNode node)
        {
        }

        protected override void Construct()
        {
            base.Construct();
            CreateScaleNib();
        }

        /// <summary>
        /// The X and Y axes set the nib size after this.
        /// </summary>
        protected virtual void CreateScaleNib()
        {
            m_scaleNib = new AxisDragNib(this);
            SetCurrentValue(ScaleNibsProperty, m_scaleNib);
        }

        #endregion

        #region Properties

        /// <summary>Gets or sets if the axis is reversed. This is a dependency property.</summary>
        [Description("Gets or sets if the axis is reversed. Set true to have the low values at the far end. This is a dependency property.")]
        public bool Reversed
        {
            get { return (bool)GetValue(ReversedProperty); }
            set { SetValue(ReversedProperty, value); }
        }

        /// <summary>Gets or sets the scale nibs. This is a dependency property.</summary>
        [Description("Gets or sets the scale nibs at the ends of the axis. This is a dependency property.")]
        public AxisDragNib ScaleNibs
        {
            get { return (AxisDragNib)GetValue(ScaleNibsProperty); }
            set { SetValue(ScaleNibsProperty, value); }
        }

        /// <summary>Gets or sets if the axis can be scaled with the scale nibs. This is a dependency property.</summary>
        [Description("Gets or sets if the axis can be scaled by user interactive device, dragging the scale nibs. This is a dependency property.")]
        public bool AllowScaling
        {
            get { return (bool)GetValue(AllowScalingProperty); }
            set { SetValue(AllowScalingProperty, value); }
        }

        /// <summary>Gets or sets if the axis can be scrolled by dragging it. This is a dependency property.</summary>
        [Description("Gets or sets if the axis can be scrolled by user interactive device, dragging the axis line. This is a dependency property.")]
        public bool AllowScrolling
        {
            get { return (bool)GetValue(AllowScrollingProperty); }
            set { SetValue(AllowScrollingProperty, value); }
        }

        /// <summary>Gets or sets if scrolling and scaling snap to divisions. This is a dependency property.</summary>
        [Description("Gets or sets if axis scrolling or scaling with user interactive device snaps to divisions. This is a dependency property.")]
        public bool DragSnapToDiv
        {
            get { return (bool)GetValue(DragSnapToDivProperty); }
            set { SetValue(DragSnapToDivProperty, value); }
        }

        // The trading chart sets these; ViewXY's zoom and pan read the fields.
        /// <summary>Gets or sets if ViewXY zooming acts on the axis.</summary>
        public bool ZoomingEnabled
        {
            get { return m_bZoomingEnabled; }
            set { m_bZoomingEnabled = value; }
        }

        /// <summary>Gets or sets if ViewXY panning acts on the axis.</summary>
        public bool PanningEnabled
        {
            get { return m_bPanningEnabled; }
            set { m_bPanningEnabled = value; }
        }

        #endregion

        #region Property changed

        internal static void ReversedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisXYBase axis = (AxisXYBase)d;
            bool newValue = (bool)e.NewValue;
            if (axis.m_bReversed == newValue)
            {
                return;
            }
            axis.m_bReversed = newValue;
            axis.InvalidateChart(0u, null);
        }

        internal static void ScaleNibsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisXYBase axis = (AxisXYBase)d;
            AxisDragNib nib = (AxisDragNib)e.NewValue;
            if (axis.m_scaleNib == nib)
            {
                return;
            }
            axis.m_scaleNib = nib;
            if (nib != null)
            {
                nib.ChangeParentChartNode(axis);
            }
            axis.InvalidateChart(0u, null);
        }

        internal static void AllowScalingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisXYBase axis = (AxisXYBase)d;
            bool newValue = (bool)e.NewValue;
            if (axis.m_bAllowMouseScaling == newValue)
            {
                return;
            }
            axis.m_bAllowMouseScaling = newValue;
            axis.InvalidateChart(0u, null);
        }

        internal static void AllowScrollingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisXYBase axis = (AxisXYBase)d;
            bool newValue = (bool)e.NewValue;
            if (axis.m_bAllowMouseScrolling == newValue)
            {
                return;
            }
            axis.m_bAllowMouseScrolling = newValue;
            axis.InvalidateChart(0u, null);
        }

        internal static void DragSnapToDivChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisXYBase axis = (AxisXYBase)d;
            bool newValue = (bool)e.NewValue;
            if (axis.m_bMouseDragSnapToDiv == newValue)
            {
                return;
            }
            axis.m_bMouseDragSnapToDiv = newValue;
            // Snapping and KeepDivCountOnRangeChange exclude each other, as AxisBase turns
            // snapping off when the division count is kept.
            if (axis.m_bMouseDragSnapToDiv)
            {
                axis.m_bKeepDivCount = false;
                axis.SetCurrentValue(KeepDivCountOnRangeChangeProperty, false);
            }
            axis.InvalidateChart(0u, null);
        }

        #endregion

        #region User interaction

        /// <summary>
        /// The rectangle of the axis with its ticks and labels, stored when the axis is laid out.
        /// </summary>
        internal bool IsPositionOverActiveArea(double x, double y)
        {
            return m_rectAxisActiveArea.Contains((float)x, (float)y);
        }

        /// <summary>
        /// The axis line rectangle, stored when the axis is drawn.
        /// </summary>
        internal bool IsCoordOverAxis(double x, double y)
        {
            return m_rectAxisLine.Contains((float)x, (float)y);
        }

        internal virtual bool AllowMouseScaling(ViewXY view)
        {
            return m_bAllowMouseScaling;
        }

        /// <summary>
        /// Stores the range and the device position where a pan starts.
        /// </summary>
        internal virtual void svngg(ViewXY view, int x, int y)
        {
            m_dPanStartMin = m_dMinimum;
            m_dPanStartMax = m_dMaximum;
            m_dBeforePanMin = m_dMinimum;
            m_dBeforePanMax = m_dMaximum;
            m_iMouseXClick = x;
            m_iMouseYClick = y;
            m_iLastValidDiff = 0;
        }

        /// <summary>
        /// Linear pan: the pixel shift since the pan started becomes a value shift of the start
        /// range, and the span stays. The X axis adds the scale breaks to this.
        /// </summary>
        internal virtual void svngh(ViewXY view, int moveDelta, ref int panStartCoord, int currentCoord, int lengthPx, ref double newMinimum, ref double newMaximum, double range)
        {
            double deltaValue = view.ValueCoordTransformationByLength(this, moveDelta, moveDelta, -1, range);
            newMinimum = m_dPanStartMin + deltaValue;
            if (m_bMouseDragSnapToDiv)
            {
                newMinimum = ChartTools.RoundToNearestInterval(newMinimum, m_dMajorDivMagnitude);
            }
            newMaximum = newMinimum + range;
        }

        /// <summary>
        /// Stores the range when a touch zoom starts; the zoom is measured from it.
        /// </summary>
        internal void TouchZoomStart()
        {
            m_dStoredMin = m_dMinimum;
            m_dStoredMax = m_dMaximum;
        }

        /// <summary>
        /// Clears the touch points of the last gesture.
        /// </summary>
        internal void ResetTouchState()
        {
            m_dTouchV1 = 0;
            m_dTouchV2 = 0;
            m_bReverseTouchMinMax = false;
        }

        /// <summary>
        /// Ends the scaling that goes on after the button is released.
        /// </summary>
        internal virtual void ScaleContinuation()
        {
            m_scalingContinuation = ScalingContinuation.None;
            m_enumMouseActionState = AxisAction.Idle;
        }

        #endregion
    }
}
