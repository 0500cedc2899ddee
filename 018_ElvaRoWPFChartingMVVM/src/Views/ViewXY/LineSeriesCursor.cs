/*
 * Implements a draggable vertical cursor on an XY view that holds a position on one X axis and
 * exposes its settings as WPF dependency properties. Each property setter leads to a static change
 * callback that compares the value with an m_ backing field, stores it or calls a proxy method,
 * and invalidates the chart. Those equality checks stop the re-entrant SetCurrentValue calls made
 * by the proxies from repeating work. The position ValueAtXAxis can come from code or from a mouse
 * drag, and both paths meet in SetValueAtXAxisProxy, which raises PositionChanged synchronously
 * when an owner is defined; AddPositionChangedCallback queues the same event for a later UI pass
 * instead. The X axis binding is kept both as an index and as an axis reference, and
 * SetSubNodeOwners reconciles the two once the cursor is attached to a view.
 */
using ElvaRo.RenderingDefinitions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;

using ec = ElvaRo.ErrorCheck.ErrorChecking;
using gi = ElvaRo.Debugging;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    /// <summary>
    /// Line series cursor allows tracking and evaluating line series values.
    /// </summary>
    [Serializable]
    [DescriptionAttribute("Line series cursor allows tracking and evaluating line series values.")]
    public class LineSeriesCursor : DraggableObject, IDisposable
    {
        /// <summary>
        /// True while the current position came from a mouse drag. SetItemDragPosition sets it, and
        /// it is cleared when ValueAtXAxis receives a different value from elsewhere or when
        /// SnapToPoints changes.
        /// </summary>
        internal bool m_bPositionSetByDrag;
        internal List<RectangleRD> m_listTrackPointRectangles = new List<RectangleRD>();
        internal ElvaRo.RenderingEngine.DrawData m_dd;
        #region fields

        /// <summary>
        /// Index into the view's X axis list, where -1 means no axis. It is kept beside the m_axisX
        /// reference so the axis can be resolved by SetSubNodeOwners once an owner exists.
        /// </summary>
        internal int m_iAssignXAxisIndex = 0;
        internal LineStyle m_lineStyle;
        /// <summary>
        /// The initial values of these flags match the defaults in the dependency property metadata
        /// below, so each field and its property agree before any change callback runs.
        /// </summary>
        internal bool m_bThinHairCross = false;
        internal bool m_bHairCrossColorMixing = false;
        internal CursorStyle m_enumStyle = CursorStyle.PointTracking;
        internal PointShapeStyle m_pointStyle;
        internal bool m_bFullHeight = false;
        internal bool m_bSnapToPoints = false;
        internal bool m_bIndicateTrackYRange = false;
        internal bool m_bBehind = false;

        [NonSerialized]
        internal int m_iRectIndex;
        [NonSerialized]
        internal int m_iLastMouseX;

        [NonSerialized]
        internal IDisposable m_tooltip; // only disposed and cleared here, never set

        /// <summary>
        /// Mirror of the ValueAtXAxis dependency property, written only through DMXValue. The
        /// change callbacks compare against it to tell whether a value is really new.
        /// </summary>
        internal double m_dXValue;

        /// <summary>
        /// Horizontal widening, in pixels, on each side of the main hit rectangle. It follows
        /// GrabPadding, whose coerce callback limits it to 0..50.
        /// </summary>
        internal double m_dMouseGrabPadding = 1;

        /// <summary>
        /// Main hit area read by IsPositionOver; the code here reads it but does not fill it.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_rectArea;
        /// <summary>
        /// Being NonSerialized, this list is null after deserialization until OnDeserialized
        /// recreates it, and IsPositionOver enumerates it.
        /// </summary>
        [NonSerialized]
        internal List<RectangleRD> m_surroudingRectsArea = new List<RectangleRD>();

        /// <summary>
        /// The delegate to use for handlers that receive the PositionChanged event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [DescriptionAttribute("The delegate to use for handlers that receive the PositionChanged event.")]
        public delegate void PositionChangedEventHandler(object sender, PositionChangedEventArgs e);

        /// <summary>
        /// Combined multicast delegate of the PositionChanged subscribers, updated lock-free by the
        /// event accessors. It is NonSerialized, so subscriptions are not carried through
        /// serialization.
        /// </summary>
        [NonSerialized]
        private PositionChangedEventHandler m_aPositionChangedListeners;

        #endregion fields

        #region public methods

        /// <summary>
        /// Constructor.
        /// </summary>
        [DescriptionAttribute("Constructor.")]
        public LineSeriesCursor(ViewXY owner, ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX)
            : base(owner)
        {
            // The axis reference is stored first. The index is derived only when the owning view
            // itself has an owner; otherwise the field keeps its default of 0.
            this.m_axisX = axisX;
            if (owner.m_owner != null)
            {
                // IndexOf yields -1 when the axis is not in the view's list, and a null list also
                // gives -1, which AssignXAxisIndexProxy treats as no axis.
                m_iAssignXAxisIndex = owner.m_listXAxes != null ? owner.m_listXAxes.IndexOf(axisX) : -1;
            }
            Construction();
        }

        /// <summary>
        /// Parameterless constructor, also used by CreateInstanceCore; it sets no owner or axis and
        /// only builds the default styles.
        /// </summary>
        public LineSeriesCursor()
            : base()
        {
            Construction();
        }

        /// <summary>
        /// Builds the default line and track-point styles; both helpers push their result into the
        /// matching dependency property with SetCurrentValue.
        /// </summary>
        void Construction()
        {
            ConstructionForLineStyle();
            ConstructionForPointShapeStyle();
        }

        /// <summary>
        /// Default cursor line uses the library's cursor color and a width of 5. The style's fields
        /// and its dependency properties are both set so they agree.
        /// </summary>
        void ConstructionForLineStyle()
        {
            this.m_lineStyle = new LineStyle(this);
            ChartTools.SetColorAndUpdateColorWPF(ref this.m_lineStyle.m_color, ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.LineSeriesCursor), ref this.m_lineStyle.m_colorUI);
            this.m_lineStyle.m_dWidth = 5;
            this.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, this.m_lineStyle.m_colorUI);
            this.m_lineStyle.SetCurrentValue(LineStyle.WidthProperty, this.m_lineStyle.m_dWidth);
            // This reaches OnLineStyleChanged, which finds the same instance already in
            // m_lineStyle and returns without invalidating the chart.
            SetCurrentValue(LineStyleProperty, this.m_lineStyle);
        }

        void ConstructionForPointShapeStyle()
        {
            // The default track point is a cross rotated 45 degrees, 16 by 16, with no border and
            // black and white fills at alpha 150 of 255.
            this.m_pointStyle = new PointShapeStyle(this);
            this.m_pointStyle.m_enumShape = Shape.Cross;
            this.m_pointStyle.m_dAngle = 45;
            this.m_pointStyle.m_dBorderWidth = 0;
            this.m_pointStyle.m_dHeight = 16;
            this.m_pointStyle.m_dWidth = 16;
            // Each color is stored twice, as a rendering color and as a WPF color, and
            // SetColorAndUpdateColorWPF fills both together.
            ChartTools.SetColorAndUpdateColorWPF(ref this.m_pointStyle.m_color1RD, ColorRD.FromArgb(150, ColorRD.Black), ref this.m_pointStyle.m_color1UI);
            ChartTools.SetColorAndUpdateColorWPF(ref this.m_pointStyle.m_color2RD, ColorRD.FromArgb(150, ColorRD.White), ref this.m_pointStyle.m_color2UI);
            this.m_pointStyle.SetCurrentValue(PointShapeStyleBase<Shape>.ShapeProperty, this.m_pointStyle.m_enumShape);
            this.m_pointStyle.SetCurrentValue(PointShapeStyleBase<Shape>.AngleProperty, this.m_pointStyle.m_dAngle);
            this.m_pointStyle.SetCurrentValue(PointShapeStyleBase<Shape>.BorderWidthProperty, this.m_pointStyle.m_dBorderWidth);
            this.m_pointStyle.SetCurrentValue(PointShapeStyleBase<Shape>.HeightProperty, this.m_pointStyle.m_dHeight);
            this.m_pointStyle.SetCurrentValue(PointShapeStyleBase<Shape>.WidthProperty, this.m_pointStyle.m_dWidth);
            this.m_pointStyle.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, this.m_pointStyle.m_color1UI);
            this.m_pointStyle.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, this.m_pointStyle.m_color2UI);
            // As with the line style, this re-enters OnTrackPointChanged, which returns early
            // because m_pointStyle already holds this instance.
            SetCurrentValue(TrackPointProperty, this.m_pointStyle);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        [DescriptionAttribute("Clean up any resources being used.")]
        protected override void Dispose(bool disposing)
        {
            // The owned styles, the hit-area list and the tooltip are released only on an explicit
            // dispose. The references are dropped in both cases, and the base class is disposed
            // last.
            if (disposing)
            {
                if (this.m_pointStyle != null)
                    this.m_pointStyle.Dispose();
                if (this.m_lineStyle != null)
                    this.m_lineStyle.Dispose();
                if (m_surroudingRectsArea != null)
                    m_surroudingRectsArea.Clear();
                if (m_tooltip != null)
                    m_tooltip.Dispose();
            }
            m_pointStyle = null;
            m_lineStyle = null;
            m_surroudingRectsArea = null;
            m_tooltip = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs after binary deserialization, because the NonSerialized hit-area list would
        /// otherwise be null when IsPositionOver enumerates it.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized()]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            m_surroudingRectsArea = new List<RectangleRD>();
        }

        #endregion public methods

        #region proxy methods

        /// <summary>
        /// Rebinds the cursor to the X axis at value, where -1 detaches it. Example with three X
        /// axes: 2 selects the third axis, -1 sets no axis, and 3 or -2 throws. Without a defined
        /// owner nothing is checked and only the index is stored, to be resolved later in
        /// SetSubNodeOwners.
        /// </summary>
        void AssignXAxisIndexProxy(int value)
        {
            if (ec.OwnerIsDefined(m_owner, false))
            {
                ElvaRo.WPF.ChartingMVVM.Axes.AxisX oldReferenceXAxis = this.m_axisX;
                if (value == -1)
                {
                    this.m_axisX = null;
                }
                else if (0 <= value && value < (m_chart.m_viewXY.m_listXAxes != null ? m_chart.m_viewXY.m_listXAxes.Count : 0))
                {
                    this.m_axisX = m_chart.m_viewXY.m_listXAxes[value];
                }
                else
                {
                    // The message is looked up by a text key. Both the index and the axis stay
                    // unchanged, because the throw comes before either is written.
                    throw new Exception(gi.DEXRT.Lit("ViewXY.XAxes.Error.SetCursorAxisIndex"));
                }
                this.m_iAssignXAxisIndex = value;
                // Listeners hear of the change only when the axis reference actually differs, so
                // assigning the same index again is silent.
                if (this.m_axisX != oldReferenceXAxis)
                {
                    ChildPropertyChanged(this, this, 0, "");
                }
            }
            // The index is stored in every case, including when no owner is defined.
            m_iAssignXAxisIndex = value;
        }

        /// <summary>
        /// Takes the style from the LineStyle property. A null value is not kept: a fresh default
        /// style is built, and its SetCurrentValue call re-enters OnLineStyleChanged, which returns
        /// because the instance already matches.
        /// </summary>
        void SetLineStyleProxy(LineStyle style)
        {
            this.m_lineStyle = style;
            if (this.m_lineStyle != null)
            {
                // Registers this cursor as the owner of the supplied style and its sub nodes.
                this.m_lineStyle.SetSubNodeOwners(this);
            }
            else
            {
                ConstructionForLineStyle();
            }
        }

        /// <summary>
        /// This is where a new X position takes effect, both from the property callback and from
        /// dragging. The comparison with m_dXValue makes repeated or re-entrant calls with the same
        /// value do nothing.
        /// </summary>
        void SetValueAtXAxisProxy(double value)
        {
            if (this.m_dXValue != value)
            {
                // DMXValue writes the field before SetCurrentValue. When the drag path makes
                // OnValueAtXAxisChanged run again, the nested call here sees an equal value and
                // returns.
                DMXValue(value);

                uint flags = 0;
                bool proxyCancelRendering = false;
                if (ec.OwnerIsDefined(m_owner, false))
                {
                    // Subscribers run synchronously within this call and may set CancelRendering
                    // in the shared event args.
                    if (this.m_aPositionChangedListeners != null) // If event has subscribers
                    {
                        PositionChangedEventArgs ev = new PositionChangedEventArgs();
                        ev.CancelRendering = proxyCancelRendering;
                        ev.NewValue = this.m_dXValue;
                        ev.Cursor = this;
                        this.m_aPositionChangedListeners(this, ev);
                        proxyCancelRendering = ev.CancelRendering;
                    }
                }
                // A cancel request from any handler adds a bit to the flags passed on with
                // ChildPropertyChanged. Without subscribers or an owner, the flags stay 0.
                if (proxyCancelRendering)
                {
                    flags |= 32768u;
                }
                ChildPropertyChanged(this, this, flags, "");
            }
        }

        /// <summary>
        /// Writes the field first and the dependency property second, and does not raise
        /// PositionChanged itself. The change callback that SetCurrentValue triggers finds the
        /// value equal and returns early. SetCurrentValue keeps any binding on ValueAtXAxis in
        /// place.
        /// </summary>
        internal void DMXValue(double value)
        {
            this.m_dXValue = value;
            SetCurrentValue(ValueAtXAxisProperty, value);
        }

        /// <summary>
        /// Follows the same pattern as SetLineStyleProxy: a null track point is replaced with a
        /// newly built default.
        /// </summary>
        void SetTrackPointProxy(PointShapeStyle style)
        {
            this.m_pointStyle = style;
            if (this.m_pointStyle != null)
            {
                this.m_pointStyle.SetSubNodeOwners(this);
            }
            else
            {
                ConstructionForPointShapeStyle();
            }
        }

        #endregion proxy methods

        #region public properties
        /// <summary>
        /// TrackLineSeries and SolveYValue are plain CLR properties rather than dependency
        /// properties, so setting them raises no change callback and does not invalidate the chart.
        /// </summary>
        public System.Predicate<ElvaRo.WPF.ChartingMVVM.SeriesXY.ITrackable> TrackLineSeries
        {
            get;
            set;
        }

        /// <summary>
        /// The solver returns a nullable result, so callers must handle null.
        /// </summary>
        public System.Func<ElvaRo.WPF.ChartingMVVM.SeriesXY.ITrackable, LineSeriesCoordinateSolveResult?> SolveYValue
        {
            get;
            set;
        }

        /// <summary>
        /// Owner view.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [DescriptionAttribute("Owner view.")]
        public ViewXY OwnerView
        {
            // Null when the owner is missing or is not a ViewXY.
            get { return this.m_owner as ViewXY; }
        }

        #endregion public properties

        #region private methods

        /// <summary>
        /// Set subnode owners.
        /// </summary>
        [DescriptionAttribute("Set subnode owners.")]
        internal override bool SetSubNodeOwners(IChartNodeInt superiorParentOwner)
        {
            // The result is the OR of the base result and both styles' results, so it is true if
            // any of them returned true.
            bool flag = base.SetSubNodeOwners(superiorParentOwner);

            if (m_pointStyle != null)
            {
                flag |= m_pointStyle.SetSubNodeOwners(this);
            }

            if (m_lineStyle != null)
            {
                flag |= m_lineStyle.SetSubNodeOwners(this);
            }

            // Check that the point is on the view and that the axis of this cursor exists in the view.
            if (ec.OwnerIsDefined(m_owner, false) && this.m_chart.m_viewXY != null)
            {
                // Reconciles the axis reference with the index. With no axis yet, a non-negative
                // index within the list is resolved to its axis, and an out-of-range index is left
                // as is. With an axis that the view no longer lists, the cursor is detached.
                ViewXY viewXY = this.m_chart.m_viewXY;
                if (this.m_axisX == null)
                {
                    if (this.m_axisX == null && this.m_iAssignXAxisIndex >= 0)
                    {
                        // fix index
                        if (this.m_iAssignXAxisIndex < (viewXY.m_listXAxes != null ? viewXY.m_listXAxes.Count : 0))
                        {
                            this.m_axisX = viewXY.m_listXAxes[this.m_iAssignXAxisIndex];
                        }
                    }
                }
                else
                {
                    if ((viewXY.m_listXAxes != null ? viewXY.m_listXAxes.IndexOf(this.m_axisX) : -1) < 0) // Not on view
                    {
                        // Goes through the dependency property, so OnAssignXAxisIndexChanged runs
                        // the proxy, which clears m_axisX, and then invalidates the chart.
                        AssignXAxisIndex = -1;
                    }
                }
            }

            return flag;
        }

        /// <summary>
        /// Hit test in pixels; with useDIP the coordinates are first converted from
        /// device-independent units. Only the main rectangle is widened, and only horizontally, by
        /// the grab padding. For example, with X 100, Right 104 and padding 1, any x from 99 to 105
        /// hits, while y must lie between Y and Bottom exactly.
        /// </summary>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            if (useDIP)
            {
                ConvertDIPsToPixels(ref x, ref y);
            }
            bool isOver = false;
            if (x >= m_rectArea.X - m_dMouseGrabPadding && x <= m_rectArea.Right + m_dMouseGrabPadding && y >= m_rectArea.Y && y <= m_rectArea.Bottom)
            {
                isOver = true;
            }
            else
            {
                isOver = false;
                // The surrounding rectangles are tested without padding, and any one of them
                // containing the point is enough. An empty list leaves the result false when the
                // main rectangle missed.
                foreach (RectangleRD rect in m_surroudingRectsArea)
                {
                    if (x >= rect.X && x <= rect.Right && y >= rect.Y && y <= rect.Bottom)
                    {
                        isOver = true;
                    }
                }
            }
            return isOver;
        }

        // The drag step that DraggableObject calls while the cursor is dragged: the pointer's X on the cursor's X axis
        // becomes ValueAtXAxis.
        protected override void SetItemDragPosition(int x, int y, bool FinalPosition)
        {
            // Drag updates are ignored without an owner or an XY view, when user interaction is
            // off, or when the cursor is hidden. Only x is used; y and FinalPosition do not affect
            // the result.
            if ((m_owner == null) || (m_chart.m_viewXY == null) || (!m_bUserInteraction) || (!m_bVisible))
            {
                return;
            }
            m_bDraggedByUser = true;
            double mouseXinUnits;
            // Converts the pointer's pixel x to an X axis value through the cursor's own axis.
            m_axisX.CoordToValue(x, out mouseXinUnits, false, false);
            // Set before the proxy call so that the nested OnValueAtXAxisChanged, which sees an
            // unchanged value, keeps the flag true.
            m_bPositionSetByDrag = true;
            SetValueAtXAxisProxy(mouseXinUnits);
        }

        public override void SetProperCursor()
        {
            // The split pointer appears only when dragging is allowed and the interaction state is
            // hovering, dragging, selecting, selected or releasing. Every other case gets the
            // default pointer.
            if (this.m_bAllowDragging)
            {
                if (
                    this.m_interactionState == InteractionState.IdleOver ||
                    this.m_interactionState == InteractionState.Drag ||
                    this.m_interactionState == InteractionState.Selecting ||
                    this.m_interactionState == InteractionState.Selected ||
                    this.m_interactionState == InteractionState.Release
                    )
                {
                    SetChartCursor(MouseCursors.VSplit);
                    return;
                }
            }
            SetChartCursor(MouseCursors.Default);
        }


        // The chart's D3D cursor pass calls this as SetGpuDrawOperation (LightningChart.CursorLines). The UI task is the chart's
        // after-draw queue entry DelegateListEntry (listeners + argument array), the queue m_qDelegateEventsAfterDraw holds.
        /// <summary>
        /// Instead of calling listeners now, this queues one UI task that carries the delegate list
        /// as it is at this moment. Delegates are immutable, so handlers added later are not
        /// included. CancelRendering is not read back here.
        /// </summary>
        internal void AddPositionChangedCallback(System.Collections.Generic.Queue<DelegateListEntry> uiTaskQueue, double newValue)
        {
            // Nothing is queued without subscribers. The argument array matches the handler's
            // (sender, e) parameters, and each queued event carries its own args instance.
            if (this.m_aPositionChangedListeners != null) // If event has subscribers
            {
                PositionChangedEventArgs ev = new PositionChangedEventArgs();
                ev.CancelRendering = false;
                ev.NewValue = newValue;
                ev.Cursor = this;
                DelegateListEntry t = new DelegateListEntry(this.m_aPositionChangedListeners, new object[] { this, ev });
                uiTaskQueue.Enqueue(t);
            }
        }

        /// <summary>
        /// Returns empty text, so anything that shows the cursor through ToString displays nothing.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
       
        #endregion private methods

        #region property proxies

        [DescriptionAttribute("Cursor position on X-axis has changed.")]
        public event PositionChangedEventHandler PositionChanged
        {
            // Lock-free subscribe: the new handler is combined with a snapshot, and the result is
            // published only if the field still holds that snapshot. If another thread changed the
            // field meanwhile, CompareExchange returns the newer value and the loop retries with
            // it.
            add
            {
                PositionChangedEventHandler handlerOld;
                PositionChangedEventHandler handler = this.m_aPositionChangedListeners;
                do
                {
                    handlerOld = handler;
                    PositionChangedEventHandler handlerNew = (PositionChangedEventHandler)System.Delegate.Combine(handlerOld, value);
                    handler = Interlocked.CompareExchange(ref this.m_aPositionChangedListeners, handlerNew, handlerOld);
                } while (handler != handlerOld);
            }
            // Same retry loop for unsubscribing. Delegate.Remove returns null when the last
            // handler is removed, which leaves the event without subscribers.
            remove
            {
                PositionChangedEventHandler handlerOld;
                PositionChangedEventHandler handler = this.m_aPositionChangedListeners;
                do
                {
                    handlerOld = handler;
                    PositionChangedEventHandler handlerNew = (PositionChangedEventHandler)System.Delegate.Remove(handlerOld, value);
                    handler = Interlocked.CompareExchange(ref this.m_aPositionChangedListeners, handlerNew, handlerOld);
                } while (handler != handlerOld);
            }
        }

        /// <summary>
        /// The change callbacks below share one pattern: compare the new value with the m_ backing
        /// field, return if equal, and otherwise store or apply it and invalidate the chart. The
        /// equality check stops re-entrant SetCurrentValue calls from construction and the proxies
        /// from invalidating a second time.
        /// </summary>
        internal static void OnAssignXAxisIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LineSeriesCursor cursor = (LineSeriesCursor)d;
            int value = (int)e.NewValue;
            if (cursor.m_iAssignXAxisIndex == value)
                return;
            cursor.AssignXAxisIndexProxy(value);
            cursor.InvalidateChart(0, null);
        }

        internal static void OnLineStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LineSeriesCursor cursor = (LineSeriesCursor)d;
            LineStyle value = (LineStyle)e.NewValue;
            // This is a reference comparison, so assigning the same style instance again does
            // nothing, while a different instance with equal settings is still applied.
            if (cursor.m_lineStyle == value)
                return;
            cursor.SetLineStyleProxy(value);
            cursor.InvalidateChart(0, null);
        }

        internal static void OnThinHairCrossChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var component = (LineSeriesCursor)d;
            bool value = (bool)e.NewValue;
            if (component.m_bThinHairCross == value)
                return;
            component.m_bThinHairCross = value;
            component.InvalidateChart(0, null);
        }

        internal static void OnHairCrossColorMixingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var component = (LineSeriesCursor)d;
            bool value = (bool)e.NewValue;
            if (component.m_bHairCrossColorMixing == value)
                return;
            component.m_bHairCrossColorMixing = value;
            component.InvalidateChart(0, null);
        }

        /// <summary>
        /// Only a new value clears the drag flag; the drag's re-entry through DMXValue arrives
        /// with the value already stored and keeps it. SetValueAtXAxisProxy does its own
        /// comparison and also handles the re-entrant call.
        /// </summary>
        internal static void OnValueAtXAxisChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LineSeriesCursor cursor = (LineSeriesCursor)d;
            // Example: a drag to 5.0 writes m_dXValue = 5.0 before the property changes, so this
            // callback sees 5.0 == 5.0 and the flag stays set. A binding that sets 7.0 sees 5.0 !=
            // 7.0 and clears it.
            if (cursor.m_dXValue != (double)e.NewValue)
                cursor.m_bPositionSetByDrag = false;
            // This callback does not call InvalidateChart itself; the proxy reports the change
            // through ChildPropertyChanged instead.
            cursor.SetValueAtXAxisProxy((double)e.NewValue);
        }

        internal static void OnStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LineSeriesCursor cursor = (LineSeriesCursor)d;
            CursorStyle value = (CursorStyle)e.NewValue;
            if (cursor.m_enumStyle == value)
                return;
            cursor.m_enumStyle = value;
            cursor.InvalidateChart(0, null);
        }

        internal static void OnTrackPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LineSeriesCursor cursor = (LineSeriesCursor)d;
            PointShapeStyle value = (PointShapeStyle)e.NewValue;
            if (cursor.m_pointStyle == value)
                return;
            cursor.SetTrackPointProxy(value);
            cursor.InvalidateChart(0, null);
        }

        internal static void OnFullHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LineSeriesCursor cursor = (LineSeriesCursor)d;
            bool value = (bool)e.NewValue;
            if (cursor.m_bFullHeight == value)
                return;
            cursor.m_bFullHeight = value;
            cursor.InvalidateChart(0, null);
        }

        internal static void OnSnapToPointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LineSeriesCursor cursor = (LineSeriesCursor)d;
            bool value = (bool)e.NewValue;
            if (cursor.m_bSnapToPoints == value)
                return;
            cursor.m_bSnapToPoints = value;
            // Changing the snap setting also ends the drag state, so the current position is no
            // longer treated as set by dragging.
            cursor.m_bPositionSetByDrag = false;
            cursor.InvalidateChart(0, null);
        }

        internal static void OnIndicateTrackingYRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LineSeriesCursor cursor = (LineSeriesCursor)d;
            bool value = (bool)e.NewValue;
            if (cursor.m_bIndicateTrackYRange == value)
                return;
            cursor.m_bIndicateTrackYRange = value;
            cursor.InvalidateChart(0, null);
        }

        internal static void OnVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LineSeriesCursor cursor = (LineSeriesCursor)d;
            bool value = (bool)e.NewValue;
            if (cursor.m_bVisible == value)
                return;
            // SetItemDragPosition also reads m_bVisible, so hiding the cursor stops drag updates.
            cursor.m_bVisible = value;
            cursor.InvalidateChart(0, null);
        }

        internal static void OnBehindChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LineSeriesCursor cursor = (LineSeriesCursor)d;
            bool value = (bool)e.NewValue;
            if (cursor.m_bBehind == value)
                return;
            cursor.m_bBehind = value;
            cursor.InvalidateChart(0, null);
        }

        internal static void OnGrabPaddingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LineSeriesCursor cursor = (LineSeriesCursor)d;
            double value = (double)e.NewValue;
            if (cursor.m_dMouseGrabPadding == value)
                return;
            // The value arriving here has already passed OnGrabPaddingCoerce, so the hit test
            // receives a padding within 0..50.
            cursor.m_dMouseGrabPadding = value;
            cursor.InvalidateChart(0, null);
        }

        /// <summary>
        /// Clamps the padding before it is stored: -3 becomes 0, 80 becomes 50 and 12 stays 12. NaN
        /// fails both comparisons and passes through unchanged.
        /// </summary>
        internal static object OnGrabPaddingCoerce(DependencyObject d, object baseValue)
        {
            double value = (double)baseValue;
            if (value < 0)
                value = 0;
            else if (50 < value)
                value = 50;
            return value;
        }

        /// <summary>
        /// Gets or sets index of X axis assigned to this cursor.
        /// This is a dependency property.
        /// </summary>
        [DescriptionAttribute("Gets or sets index of X axis assigned to this cursor. This is a dependency property.")]
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int AssignXAxisIndex
        {
            // The getters here read the dependency property value, while the methods in this class
            // read the m_ fields that the change callbacks keep updated.
            get
            {
                return (int)this.GetValue(AssignXAxisIndexProperty);
            }
            set
            {
                // SetValue writes a local value, which replaces a binding on the property, unlike
                // the SetCurrentValue calls used internally.
                this.SetValue(AssignXAxisIndexProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets line style.
        /// This is a dependency property.
        /// </summary>
        [DescriptionAttribute("Gets or sets line style. This is a dependency property.")]
        public LineStyle LineStyle
        {
            get
            {
                return (LineStyle)this.GetValue(LineStyleProperty);
            }
            set
            {
                this.SetValue(LineStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets if draw haircross horizontal line as 1px width, otherwise as wide as vertical.
        /// This is a dependency property.
        /// </summary>
        [DescriptionAttribute("Gets or sets if draw haircross horizontal line as 1px width, otherwise as wide as vertical. This is a dependency property.")]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool ThinHairCross
        {
            get
            {
                return (bool)this.GetValue(ThinHairCrossProperty);
            }
            set
            {
                this.SetValue(ThinHairCrossProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets if use cursor and dataseries colors or just cursor color for haircross.
        /// This is a dependency property.
        /// </summary>
        [DescriptionAttribute("Gets or sets if use cursor and dataseries colors or just cursor color for haircross. This is a dependency property.")]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool HairCrossColorMixing
        {
            get
            {
                return (bool)this.GetValue(HairCrossColorMixingProperty);
            }
            set
            {
                this.SetValue(HairCrossColorMixingProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets X value.
        /// This is a dependency property.
        /// </summary>
        [DescriptionAttribute("Gets or sets X value. This is a dependency property.")]
        [System.ComponentModel.DefaultValueAttribute(0.0)]
        public double ValueAtXAxis
        {
            get
            {
                return (double)this.GetValue(ValueAtXAxisProperty);
            }
            set
            {

                // Setting this runs OnValueAtXAxisChanged. It clears the drag flag when the value
                // differs and raises PositionChanged synchronously when an owner is defined.
                SetValue(ValueAtXAxisProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets cursor style.
        /// This is a dependency property.
        /// </summary>
        [DescriptionAttribute("Gets or sets cursor style. This is a dependency property.")]
        [System.ComponentModel.DefaultValueAttribute(CursorStyle.PointTracking)]
        public CursorStyle Style
        {
            get
            {
                return (CursorStyle)this.GetValue(StyleProperty);
            }
            set
            {
                this.SetValue(StyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets tracking point style.
        /// This is a dependency property.
        /// </summary>
        [DescriptionAttribute("Gets or sets tracking point style. This is a dependency property.")]
        public PointShapeStyle TrackPoint
        {
            get
            {
                return (PointShapeStyle)this.GetValue(TrackPointProperty);
            }
            set
            {
                this.SetValue(TrackPointProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets is use full cursor height.
        /// This is a dependency property.
        /// </summary>
        [DescriptionAttribute("Gets or sets is use full cursor height. This is a dependency property.")]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool FullHeight
        {
            get
            {
                return (bool)this.GetValue(FullHeightProperty);
            }
            set
            {
                this.SetValue(FullHeightProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets if moving the cursor, jumps the cursor to neareast series point.
        /// This is a dependency property.
        /// </summary>
        [DescriptionAttribute("Gets or sets if moving the cursor, jumps the cursor to neareast series point. This is a dependency property.")]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool SnapToPoints
        {
            get
            {
                return (bool)this.GetValue(SnapToPointsProperty);
            }
            set
            {
                // Its change callback also clears the drag flag.
                this.SetValue(SnapToPointsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets if cursor style is set to 'TrackSeries', and multiple series values hit on same cursor X position, adjusts series tracking horizontal line
        /// height to match the minimum and maximum value on current cursor position.
        /// This is a dependency property.
        /// </summary>
        [DescriptionAttribute("Gets or sets if cursor style is set to 'TrackSeries', and multiple series values hit on same cursor X position, adjusts series tracking horizontal line height to match the minimum and maximum value on current cursor position. This is a dependency property.")]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool IndicateTrackingYRange
        {
            get
            {
                return (bool)this.GetValue(IndicateTrackingYRangeProperty);
            }
            set
            {
                this.SetValue(IndicateTrackingYRangeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets if cursor is visible or not.
        /// This is a dependency property.
        /// </summary>
        [DescriptionAttribute("Gets or sets if cursor is visible or not. This is a dependency property.")]
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool Visible
        {
            get
            {
                return (bool)this.GetValue(VisibleProperty);
            }
            set
            {
                // Visible defaults to true in its metadata, unlike the other boolean properties
                // here.
                this.SetValue(VisibleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets if cursor is behind series or front.
        /// This is a dependency property.
        /// </summary>
        [DescriptionAttribute("Gets or sets if cursor is behind series or front. This is a dependency property.")]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool Behind
        {
            get
            {
                return (bool)this.GetValue(BehindProperty);
            }
            set
            {
                this.SetValue(BehindProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets grab padding, which is used to widen the active area. The area is widened on both sides the specified amount.
        /// This is a dependency property.
        /// </summary>
        [DescriptionAttribute("Gets or sets grab padding, which is used to widen the active area. The area is widened on both sides the specified amount. This is a dependency property.")]
        [System.ComponentModel.DefaultValueAttribute(1.0)]
        public double GrabPadding
        {
            get
            {
                return (double)this.GetValue(GrabPaddingProperty);
            }
            set
            {
                // Values outside 0..50 are clamped by the coerce callback before the change
                // callback sees them.
                this.SetValue(GrabPaddingProperty, value);
            }
        }

        #endregion property proxies
        #region property dependency backers
        /// <summary>
        /// Freezable cloning calls this factory and then copies property values onto the result.
        /// The new instance comes from the parameterless constructor, so it starts with default
        /// styles and no owner or axis.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new LineSeriesCursor();
        }
        /// <summary>
        /// Identifies the AssignXAxisIndex dependency property
        /// </summary>
        public static readonly DependencyProperty AssignXAxisIndexProperty =
            DependencyProperty.Register("AssignXAxisIndex", typeof(int), typeof(LineSeriesCursor), new PropertyMetadata(0, OnAssignXAxisIndexChanged));

        /// <summary>
        /// Identifies the LineStyle dependency property 
        /// </summary>
        public static readonly DependencyProperty LineStyleProperty =
            DependencyProperty.Register("LineStyle", typeof(LineStyle), typeof(LineSeriesCursor), new PropertyMetadata(null, OnLineStyleChanged));

        /// <summary>
        /// Identifies the ThinHairCross dependency property
        /// </summary>
        public static readonly DependencyProperty ThinHairCrossProperty =
            DependencyProperty.Register("ThinHairCross", typeof(bool), typeof(LineSeriesCursor), new PropertyMetadata(false, OnThinHairCrossChanged));

        /// <summary>
        /// Identifies the HairCrossColorMixing dependency property
        /// </summary>
        public static readonly DependencyProperty HairCrossColorMixingProperty =
            DependencyProperty.Register("HairCrossColorMixing", typeof(bool), typeof(LineSeriesCursor), new PropertyMetadata(false, OnHairCrossColorMixingChanged));

        /// <summary>
        /// Identifies the ValueAtXAxis dependency property
        /// </summary>
        public static readonly DependencyProperty ValueAtXAxisProperty =
            DependencyProperty.Register("ValueAtXAxis", typeof(double), typeof(LineSeriesCursor), new PropertyMetadata(0.0, OnValueAtXAxisChanged));

        /// <summary>
        /// Identifies the Style dependency property
        /// </summary>
        public static readonly DependencyProperty StyleProperty =
            DependencyProperty.Register("Style", typeof(CursorStyle), typeof(LineSeriesCursor), new PropertyMetadata(CursorStyle.PointTracking, OnStyleChanged));

        /// <summary>
        /// Identifies the TrackPoint dependency property
        /// </summary>
        public static readonly DependencyProperty TrackPointProperty =
            DependencyProperty.Register("TrackPoint", typeof(PointShapeStyle), typeof(LineSeriesCursor), new PropertyMetadata(null, OnTrackPointChanged));

        /// <summary>
        /// Identifies the FullHeight dependency property
        /// </summary>
        public static readonly DependencyProperty FullHeightProperty =
            DependencyProperty.Register("FullHeight", typeof(bool), typeof(LineSeriesCursor), new PropertyMetadata(false, OnFullHeightChanged));

        /// <summary>
        /// Identifies the SnapToPoints dependency property
        /// </summary>
        public static readonly DependencyProperty SnapToPointsProperty =
            DependencyProperty.Register("SnapToPoints", typeof(bool), typeof(LineSeriesCursor), new PropertyMetadata(false, OnSnapToPointsChanged));

        /// <summary>
        /// Identifies the IndicateTrackingYRange dependency property
        /// </summary>
        public static readonly DependencyProperty IndicateTrackingYRangeProperty =
            DependencyProperty.Register("IndicateTrackingYRange", typeof(bool), typeof(LineSeriesCursor), new PropertyMetadata(false, OnIndicateTrackingYRangeChanged));

        /// <summary>
        /// Identifies the Visible dependency property
        /// </summary>
        public static readonly DependencyProperty VisibleProperty =
            DependencyProperty.Register("Visible", typeof(bool), typeof(LineSeriesCursor), new PropertyMetadata(true, OnVisibleChanged));

        /// <summary>
        /// Identifies the Behind dependency property
        /// </summary>
        public static readonly DependencyProperty BehindProperty =
            DependencyProperty.Register("Behind", typeof(bool), typeof(LineSeriesCursor), new PropertyMetadata(false, OnBehindChanged));

        /// <summary>
        /// Identifies the GrabPadding dependency property
        /// </summary>
        public static readonly DependencyProperty GrabPaddingProperty =
            ChartNode.RegisterDependencyProperty<double, LineSeriesCursor>("GrabPadding", 1.0, OnGrabPaddingChanged, OnGrabPaddingCoerce, null);

        #endregion property dependency backers
    }
}
