// AxisXYBase: the base that AxisX and AxisY name. It sits on AxisBase and holds the members that the views
// reach through it (Reversed: the setter of m_bReversed, which AxisX, the views and the map read).
namespace ElvaRo.WPF.Charting.Axes
{
    using RectangleRD = ElvaRo.RenderingDefinitions.RectangleRD;
    /// <summary>
    /// Base class of the XY view's X and Y axes.
    /// </summary>
    public abstract class AxisXYBase : AxisBase
    {
        // Fields that this class reads and writes and that none of its files declared.
        internal bool rjvww;

        /// <summary>
        /// Drag-and-drop state of a series being dragged onto the axis.
        /// </summary>
        internal enum DragDropState
        {
            Normal,
            SeriesOver
        }

        /// <summary>
        /// Part of the axis that the mouse is over.
        /// </summary>
        internal enum MouseOverArea
        {
            None
        }

        /// <summary>
        /// What the user interactive device is doing with the axis.
        /// </summary>
        internal enum AxisAction
        {
            Idle,
            DraggingAxis,
            DraggingMinNib,
            DraggingMaxNib
        }

        /// <summary>
        /// What part of the axis the user interactive device is over.
        /// </summary>
        internal enum OverlapState
        {
            NotOver,
            RectLine,
            NibMin,
            NibMax
        }

        /// <summary>
        /// Scaling that goes on after the device button is released.
        /// </summary>
        internal enum ScalingContinuationEnum
        {
            None
        }

        internal DragDropState m_eDragDropState = DragDropState.Normal;
        internal MouseOverArea m_eMouseOverArea = MouseOverArea.None;
        internal bool m_bMouseDragSnapToDiv;
        internal bool m_bReversed;

        /// <summary>
        /// Reversed axis: the low values are at the far end. This is a dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ReversedProperty = System.Windows.DependencyProperty.Register("Reversed",
            typeof(bool), typeof(AxisXYBase), new System.Windows.PropertyMetadata(false, ReversedChanged));

        /// <summary>Gets or sets if the axis is reversed. This is a dependency property.</summary>
        [System.ComponentModel.Description("Gets or sets if the axis is reversed. Set true to have the low values at the far end. This is a dependency property.")]
        public bool Reversed
        {
            get { return (bool)GetValue(ReversedProperty); }
            set { SetValue(ReversedProperty, value); }
        }

        internal static void ReversedChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            AxisXYBase axis = (AxisXYBase)d;
            bool newValue = (bool)e.NewValue;
            if (axis.m_bReversed == newValue)
            {
                return;
            }
            axis.m_bReversed = newValue;
            axis.SetProperty(0u, null);
        }

        /// <summary>
        /// Allows axis scaling by user interactive device, dragging the scale nibs. This is a dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty AllowScalingProperty = System.Windows.DependencyProperty.Register("AllowScaling",
            typeof(bool), typeof(AxisXYBase), new System.Windows.PropertyMetadata(true, AllowScalingChanged));

        /// <summary>
        /// Allows axis scrolling by user interactive device, dragging the axis line. This is a dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty AllowScrollingProperty = System.Windows.DependencyProperty.Register("AllowScrolling",
            typeof(bool), typeof(AxisXYBase), new System.Windows.PropertyMetadata(true, AllowScrollingChanged));
        /// <summary>
        /// Axis scrolling or scaling by user interactive device snaps to divisions. This is a dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty DragSnapToDivProperty = System.Windows.DependencyProperty.Register("DragSnapToDiv",
            typeof(bool), typeof(AxisXYBase), new System.Windows.PropertyMetadata(false, DragSnapToDivChanged));

        /// <summary>Gets or sets if scrolling and scaling snap to divisions. This is a dependency property.</summary>
        [System.ComponentModel.Description("Gets or sets if axis scrolling or scaling with user interactive device snaps to divisions. This is a dependency property.")]
        public bool DragSnapToDiv
        {
            get { return (bool)GetValue(DragSnapToDivProperty); }
            set { SetValue(DragSnapToDivProperty, value); }
        }

        /// <summary>Gets or sets if the axis can be scaled with the scale nibs. This is a dependency property.</summary>
        [System.ComponentModel.Description("Gets or sets if the axis can be scaled by user interactive device, dragging the scale nibs. This is a dependency property.")]
        public bool AllowScaling
        {
            get { return (bool)GetValue(AllowScalingProperty); }
            set { SetValue(AllowScalingProperty, value); }
        }

        /// <summary>Gets or sets if the axis can be scrolled by dragging it. This is a dependency property.</summary>
        [System.ComponentModel.Description("Gets or sets if the axis can be scrolled by user interactive device, dragging the axis line. This is a dependency property.")]
        public bool AllowScrolling
        {
            get { return (bool)GetValue(AllowScrollingProperty); }
            set { SetValue(AllowScrollingProperty, value); }
        }

        /// <summary>Gets or sets if ViewXY zooming acts on the axis.</summary>
        public bool ZoomingEnabled
        {
            get { return m_bZoomingEnabled; }
            set { m_bZoomingEnabled = value; }
        }

        /// <summary>Gets or sets the value that the zoom modes About*ZoomOrigin keep in place (RectangleZoomMode names it;
        /// ViewXY's zoom reads m_dZoomOrigin, which nothing else sets).</summary>
        public double ZoomOrigin
        {
            get { return m_dZoomOrigin; }
            set { m_dZoomOrigin = value; }
        }

        /// <summary>Gets or sets if ViewXY panning acts on the axis.</summary>
        public bool PanningEnabled
        {
            get { return m_bPanningEnabled; }
            set { m_bPanningEnabled = value; }
        }

        /// <summary>Gets or sets if a zoom revert returns the axis to RangeRevertMinimum...RangeRevertMaximum.</summary>
        public bool RangeRevertEnabled
        {
            get { return m_bRevertEnabled; }
            set { m_bRevertEnabled = value; }
        }

        /// <summary>Gets or sets the minimum that a zoom revert returns to.</summary>
        public double RangeRevertMinimum
        {
            get { return m_dRangeRevertMinimum; }
            set { m_dRangeRevertMinimum = value; }
        }

        /// <summary>Gets or sets the maximum that a zoom revert returns to.</summary>
        public double RangeRevertMaximum
        {
            get { return m_dRangeRevertMaximum; }
            set { m_dRangeRevertMaximum = value; }
        }

        internal static void AllowScalingChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            AxisXYBase axis = (AxisXYBase)d;
            bool newValue = (bool)e.NewValue;
            if (axis.m_bAllowMouseScaling == newValue)
            {
                return;
            }
            axis.m_bAllowMouseScaling = newValue;
            axis.SetProperty(0u, null);
        }

        internal static void AllowScrollingChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            AxisXYBase axis = (AxisXYBase)d;
            bool newValue = (bool)e.NewValue;
            if (axis.m_bAllowMouseScrolling == newValue)
            {
                return;
            }
            axis.m_bAllowMouseScrolling = newValue;
            axis.SetProperty(0u, null);
        }
        internal static void DragSnapToDivChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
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
            axis.SetProperty(0u, null);
        }

        // Interaction state that ViewXY keeps on each axis.
        internal bool m_bAllowMouseScaling = true;
        internal bool m_bAllowMouseScrolling = true;

        /// <summary>
        /// Zooming, panning and the zoom revert of ViewXY act on the axis while these are set.
        /// </summary>
        internal bool m_bZoomingEnabled = true;
        internal bool m_bPanningEnabled = true;
        internal bool m_bRevertEnabled = true;

        /// <summary>
        /// Series can be dropped on the axis from ChartManager's drag and drop.
        /// </summary>
        internal bool m_bAllowSeriesDragDrop;

        /// <summary>
        /// Series dragged with the user interactive device can be dropped on the axis (nothing else sets
        /// m_bAllowSeriesDragDrop). This is a dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty AllowSeriesDragDropProperty = System.Windows.DependencyProperty.Register("AllowSeriesDragDrop",
            typeof(bool), typeof(AxisXYBase), new System.Windows.PropertyMetadata(false, AllowSeriesDragDropChanged));

        /// <summary>Gets or sets if dragged series can be dropped on the axis. This is a dependency property.</summary>
        public bool AllowSeriesDragDrop
        {
            get { return (bool)GetValue(AllowSeriesDragDropProperty); }
            set { SetValue(AllowSeriesDragDropProperty, value); }
        }

        internal static void AllowSeriesDragDropChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            AxisXYBase axis = (AxisXYBase)d;
            axis.m_bAllowSeriesDragDrop = (bool)e.NewValue;
        }

        /// <summary>
        /// Set for the axes that the view creates for itself, cleared when the user takes them over.
        /// </summary>
        internal bool m_bCreatedInternally;

        internal AxisAction m_enumMouseActionState = AxisAction.Idle;
        internal OverlapState m_eOverlapState = OverlapState.NotOver;
        internal ScalingContinuationEnum m_scalingContinuation = ScalingContinuationEnum.None;

        /// <summary>
        /// Value that zooming with the mouse wheel keeps in place.
        /// </summary>
        internal double m_dZoomOrigin;

        /// <summary>
        /// Range when the pan started; a pan is measured from it.
        /// </summary>
        internal double m_dPanStartMin;
        internal double m_dPanStartMax;

        /// <summary>
        /// Device position where the pan started.
        /// </summary>
        internal int m_iMouseDownX;
        internal int m_iMouseDownY;

        /// <summary>
        /// Value of the first major tick that the grid fill starts from.
        /// </summary>
        [System.NonSerialized]
        internal double m_dGridFillStartValue;

        /// <summary>
        /// Grid strip fill colour read by the chart's grid fill pass; no property sets it, so the strips draw transparent.
        /// </summary>
        [System.NonSerialized]
        internal ElvaRo.RenderingDefinitions.ColorRD m_colorGrid;

        /// <summary>
        /// Last pixel shift that gave finite values on a logarithmic pan.
        /// </summary>
        [System.NonSerialized]
        internal int m_iLastValidDiff;

        /// <summary>
        /// Set when a logarithmic pan is held at the zero clamp value.
        /// </summary>
        [System.NonSerialized]
        internal bool m_bMinOverMaxLog;

        /// <summary>
        /// Range that a zoom revert returns to.
        /// </summary>
        internal double m_dRangeRevertMinimum;
        internal double m_dRangeRevertMaximum;

        /// <summary>
        /// Range when a touch zoom started, and the values under the two touch points.
        /// </summary>
        internal double m_dStoredMin;
        internal double m_dStoredMax;
        internal double m_dTouchV1;
        internal double m_dTouchV2;
        internal bool m_bReverseTouchMinMax;

        /// <summary>
        /// The rectangle of the axis with its ticks and labels, stored when the axis is laid out.
        /// </summary>
        [System.NonSerialized]
        internal RectangleRD m_rectAxisActiveArea;

        /// <summary>
        /// The axis line rectangle, stored by the chart when the axis is drawn.
        /// </summary>
        [System.NonSerialized]
        internal RectangleRD m_rectAxisLine;

        /// <summary>
        /// Grid lines of the two sweep pages.
        /// </summary>
        [System.NonSerialized]
        internal ElvaRo.RenderingEngine.DrawData m_ddMajorGrid0, m_ddMajorGrid1, m_ddMinorGrid0, m_ddMinorGrid1;

        /// <summary>
        /// The axis range (scale-break segment) that the chart is drawing now, set by the chart.
        /// </summary>
        [System.NonSerialized]
        internal AxisRange m_activeAxisRange;

        /// <summary>
        /// Index of the visible range of sweep page 0 / 1 in m_segments.ListVisibleRangePage0/1 that the chart is drawing now.
        /// </summary>
        [System.NonSerialized]
        internal int m_iVisibleRangeIndex0;

        [System.NonSerialized]
        internal int m_iVisibleRangeIndex1;

        /// <summary>
        /// Label format and scale of the sweep page that the chart is drawing now, set by the chart.
        /// </summary>
        [System.NonSerialized]
        internal AxisPageSettings m_activePageSettings;

        protected AxisXYBase() { }

        protected AxisXYBase(IChartNode owner) : base(owner) { }

        protected AxisXYBase(IChartNode owner, bool createdInternally) : base(owner)
        {
            m_bCreatedInternally = createdInternally;
        }

        internal AxisDragNib m_scaleNib;

        protected override void Construct()
        {
            base.Construct();
            CreateScaleNib();
        }

        /// <summary>
        /// Creates the scale nib; the X and Y axes set its size after this.
        /// </summary>
        protected virtual void CreateScaleNib()
        {
            m_scaleNib = new AxisDragNib(this);
        }

        /// <summary>
        /// True when the position is on the axis with its ticks and labels.
        /// </summary>
        internal bool IsPositionOverActiveArea(double x, double y)
        {
            return m_rectAxisActiveArea.Contains((float)x, (float)y);
        }

        /// <summary>
        /// True when the position is on the axis line.
        /// </summary>
        internal bool IsCoordOverAxis(double x, double y)
        {
            return m_rectAxisLine.Contains((float)x, (float)y);
        }

        /// <summary>
        /// True when the position is on the axis line or, while mouse scaling is allowed, on a scale nib: the rectangles
        /// that the chart stores when it draws the axis. The hit test and the device handler serve the axis highlight and
        /// nib passes, ViewXY's press, move and release handlers and the series drop, in the polar axis' form
        /// (AxisPolarBase.InteractiveDeviceStateChanged).
        /// </summary>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            if (useDIP)
                ConvertIntPairToPx(ref x, ref y);
            return GetOverlapState(x, y) != OverlapState.NotOver;
        }

        private OverlapState GetOverlapState(int x, int y)
        {
            // The nibs are checked before the line, as the polar axis does, so they win where the areas overlap.
            if (m_bAllowMouseScaling && m_rectScaleNibMin.Contains(x, y))
                return OverlapState.NibMin;
            if (m_bAllowMouseScaling && m_rectScaleNibMax.Contains(x, y))
                return OverlapState.NibMax;
            return IsCoordOverAxis(x, y) ? OverlapState.RectLine : OverlapState.NotOver;
        }

        internal override bool InteractiveDeviceStateChanged(UserInteractiveDeviceEventArgs eventArgs, UserInteractiveDeviceEventType eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus overStatus, bool dontAllowCursorChange, bool isOutsideGraphArea, bool isCursorInsideResizingMargin)
        {
            if (!m_bVisible)
                return false;
            bool changed = base.InteractiveDeviceStateChanged(eventArgs, eventType, overStatus, dontAllowCursorChange, isOutsideGraphArea, isCursorInsideResizingMargin);

            m_eOverlapState = m_bMouseIsOver ? GetOverlapState(m_iMouseX, m_iMouseY) : OverlapState.NotOver;
            // A series dragged with the primary button onto the line, and released there, drops on this axis.
            m_eDragDropState = (m_eOverlapState == OverlapState.RectLine && m_enumMouseActionState == AxisAction.Idle
                && (eventType == UserInteractiveDeviceEventType.ButtonUp || eventArgs.IsButtonPressed(UserInteractiveDeviceButton.Primary)))
                ? DragDropState.SeriesOver : DragDropState.Normal;

            if (m_interactionState == InteractionState.Selecting && eventType == UserInteractiveDeviceEventType.ButtonDown)
            {
                // A press on the line scrolls the axis, a press on a nib scales that end; the range and the press
                // position are kept, and every move is measured from them.
                if (m_eOverlapState == OverlapState.RectLine && m_bAllowMouseScrolling)
                    m_enumMouseActionState = AxisAction.DraggingAxis;
                else if (m_eOverlapState == OverlapState.NibMin)
                    m_enumMouseActionState = AxisAction.DraggingMinNib;
                else if (m_eOverlapState == OverlapState.NibMax)
                    m_enumMouseActionState = AxisAction.DraggingMaxNib;
                else
                    m_enumMouseActionState = AxisAction.Idle;
                m_dPanStartMin = m_dMinimum;
                m_dPanStartMax = m_dMaximum;
                m_iMouseDownX = m_iMouseX;
                m_iMouseDownY = m_iMouseY;
                return true;
            }

            if (m_enumMouseActionState != AxisAction.Idle && eventType == UserInteractiveDeviceEventType.Moved
                && (m_interactionState == InteractionState.Selecting || m_interactionState == InteractionState.Drag))
            {
                m_interactionState = InteractionState.Drag;
                // Pixels moved towards the larger values (right on an X axis, up on a Y axis; the other way when reversed),
                // as a value shift of the range kept at the press: the value under the pointer follows it.
                bool horizontal = this is AxisX;
                double pixels = horizontal ? m_iMouseX - m_iMouseDownX : m_iMouseDownY - m_iMouseY;
                double length = horizontal ? m_rectAxisLine.Width : m_rectAxisLine.Height;
                if (length <= 0)
                    return true;
                if (m_bReversed)
                    pixels = -pixels;
                bool log = m_scaleType == ScaleType.Logarithmic && 0 < m_dPanStartMin;
                double min = log ? System.Math.Log(m_dPanStartMin, m_dLogBase) : m_dPanStartMin;
                double max = log ? System.Math.Log(m_dPanStartMax, m_dLogBase) : m_dPanStartMax;
                double delta = pixels * (max - min) / length;
                if (m_bMouseDragSnapToDiv && !log)
                    delta = ChartTools.RoundToNearestInterval(delta, m_dMajorDivMagnitude);
                if (m_enumMouseActionState != AxisAction.DraggingAxis && m_scaleNib != null && m_scaleNib.m_bReversed)
                    delta = -delta;
                double newMin = m_enumMouseActionState == AxisAction.DraggingMaxNib ? min : min - delta;
                double newMax = m_enumMouseActionState == AxisAction.DraggingMinNib ? max : max - delta;
                if (newMin < newMax)
                {
                    if (log)
                        SetRange(System.Math.Pow(m_dLogBase, newMin), System.Math.Pow(m_dLogBase, newMax));
                    else
                        SetRange(newMin, newMax);
                }
                return true;
            }

            if (eventType == UserInteractiveDeviceEventType.ButtonUp)
                m_enumMouseActionState = AxisAction.Idle;
            return changed;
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
        /// Clears the touch points of the last gesture (ViewXY.ResetKeepInsideGraph calls it).
        /// </summary>
        internal void ResetTouchState()
        {
            m_dTouchV1 = 0;
            m_dTouchV2 = 0;
            m_bReverseTouchMinMax = false;
        }

        /// <summary>
        /// Scaling by the user interactive device (the axis drag nibs) is allowed.
        /// </summary>
        internal virtual bool AllowMouseScaling(ElvaRo.WPF.Charting.Views.ViewXY.ViewXY view)
        {
            return m_bAllowMouseScaling;
        }

        /// <summary>
        /// Stores the range and the device position where a pan starts.
        /// </summary>
        internal virtual void StartPanning(ElvaRo.WPF.Charting.Views.ViewXY.ViewXY view, int x, int y)
        {
            m_dPanStartMin = m_dMinimum;
            m_dPanStartMax = m_dMaximum;
            m_dBeforePanMin = m_dMinimum;
            m_dBeforePanMax = m_dMaximum;
            m_iMouseDownX = x;
            m_iMouseDownY = y;
            m_iLastValidDiff = 0;
        }

        /// <summary>
        /// Linear pan: the pixel shift since the pan started becomes a value shift of the start
        /// range, and the span stays. The X axis adds the scale breaks to this.
        /// </summary>
        internal virtual void PanLinear(ElvaRo.WPF.Charting.Views.ViewXY.ViewXY view, int moveDelta, ref int panStartCoord, int currentCoord, int lengthPx, ref double newMinimum, ref double newMaximum, double range)
        {
            double deltaValue = view.PixelRangeToValueRange(this, moveDelta, moveDelta, -1, range);
            newMinimum = m_dPanStartMin + deltaValue;
            if (m_bMouseDragSnapToDiv)
            {
                newMinimum = ChartTools.RoundToNearestInterval(newMinimum, m_dMajorDivMagnitude);
            }
            newMaximum = newMinimum + range;
        }
    }
}
