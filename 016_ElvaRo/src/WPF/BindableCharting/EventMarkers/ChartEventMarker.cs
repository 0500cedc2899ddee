using ElvaRo.RenderingDefinitions;
namespace ElvaRo.WPF.BindableCharting.EventMarkers
{
    using System;
    using ElvaRo.Common.InternalEnums;
    using ElvaRo.Common.InternalExtensions;
    using ElvaRo.WPF.BindableCharting.Axes;
    using ElvaRo.WPF.BindableCharting.SeriesXY;
    using ElvaRo.WPF.BindableCharting.Titles;
    using ElvaRo.WPF.BindableCharting.TypeConverters;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Chart event marker class.
    /// </summary>
    [Serializable]
    [Description("Chart event marker class.")]
    [TypeConverter(typeof(GeneralTypeConverter))]
    public class ChartEventMarker : EventMarkerCommonBase<PointShapeStyle>
    {
        // Private parameters.
        internal int m_iAssignXAxisIndex; // The index of the X axis this event marker is assigned to. -1 for new marker = unassigned.
        internal double m_dXValue;
        internal bool m_bBindToXAxis = true;
        internal bool m_bClipInsideXRange = true;
        internal ChartEventMarkerVerticalPosition m_enumVertPosition = ChartEventMarkerVerticalPosition.GraphCenter;

        #region Constructors

        /// <summary>
        /// Construct a chart event marker.
        /// </summary>
        /// <param name="ownerView">View XY that owns this marker.</param>
        /// <param name="symbol">Marker point symbol style.</param>
        /// <param name="verticalPos">Marker vertical position.</param>
        /// <param name="bindToXAxis">Bind this marker to X axis.</param>
        /// <param name="axisX">X axis that marker is assigned to.</param>
        /// <param name="xValue">Marker X value.</param>
        /// <param name="label">Marker label style.</param>
        /// <param name="offset">Marker offset in (x,y).</param>
        public ChartEventMarker(Views.ViewXY.ViewXY ownerView, PointShapeStyle symbol,
            ChartEventMarkerVerticalPosition verticalPos, bool bindToXAxis, AxisX axisX, double xValue, EventMarkerTitle label, PointInt offset) : base(ownerView)
        {
            Construct();

            // Fields are set before the dependency properties below. Each change callback then
            // finds its field already equal and returns without invalidating or raising
            // PositionChanged.
            m_dXValue = xValue;
            SetLabel(label);
            m_bBindToXAxis = bindToXAxis;
            if (axisX != null)
            {
                // IndexOf gives -1 when the axis is not in the owner's list. The stored index then
                // marks the marker as unassigned, while m_axisX still holds the given axis.
                int assignedAxisIndex = (ownerView.m_listXAxes != null) ? ownerView.m_listXAxes.IndexOf(axisX) : -1;
                m_iAssignXAxisIndex = assignedAxisIndex;
            }
            else
                m_iAssignXAxisIndex = -1;

            m_axisX = axisX; // Axis associates to direct pointers.
            // In this constructor, X range clipping follows the binding choice.
            m_bClipInsideXRange = bindToXAxis;

            SetSymbol(symbol);
            m_enumVertPosition = verticalPos;

            m_offset.m_iX = offset.X;
            m_offset.m_iY = offset.Y;

            // Set dependency properties.

            this.SetCurrentValue(XValueProperty, m_dXValue);
            this.SetCurrentValue(LabelProperty, m_label);
            this.SetCurrentValue(BindToXAxisProperty, m_bBindToXAxis);
            this.SetCurrentValue(AssignXAxisIndexProperty, m_iAssignXAxisIndex);
            this.SetCurrentValue(ClipInsideXRangeProperty, m_bClipInsideXRange);
            this.SetCurrentValue(SymbolProperty, m_symbol);
            this.SetCurrentValue(VerticalPositionProperty, m_enumVertPosition);

            // The offset's dependency properties are synced from its fields in the same way.
            m_offset.SetCurrentValue(PointIntXY.XProperty, m_offset.m_iX);
            m_offset.SetCurrentValue(PointIntXY.YProperty, m_offset.m_iY);
        }

        /// <summary>
        /// Construct a chart event marker.
        /// </summary>
        public ChartEventMarker()
        {
            Construct();
        }

        private void Construct()
        {
            m_bVisible = true;

            this.SetCurrentValue(VisibleProperty, m_bVisible);
        }

        #endregion

        #region Events
        /// <summary>
        /// The delegate to use for handlers that receive the PositionChanged event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the PositionChanged event.")]
        public delegate void PositionChangedEventHandler(object sender, PositionChangedChartEventMarkerEventArgs e);

        /// <summary>
        /// Event marker X or Y value has been changed.
        /// </summary>
        [Description("Event marker X or Y value has been changed.")]
        public event PositionChangedEventHandler PositionChanged;

        #endregion

        #region Dependency properties
        /// <summary>
        /// Describes bind to X axis dependency property.
        /// </summary>
        public static readonly DependencyProperty BindToXAxisProperty = DependencyProperty.Register("BindToXAxis", typeof(bool), typeof(ChartEventMarker), new PropertyMetadata(true, BindToXAxisChanged));

        internal static void BindToXAxisChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ChartEventMarker marker = (ChartEventMarker)d;

            bool newValue = (bool)e.NewValue;
            // A value that equals the field leaves the chart alone, so syncing from code does not
            // trigger a second redraw.
            if (marker.m_bBindToXAxis == newValue)
                return;

            marker.m_bBindToXAxis = newValue;
            marker.InvalidateChart(0, null);
        }

        /// <summary>
        /// Describes clip inside X axis range dependency property.
        /// </summary>
        public static readonly DependencyProperty ClipInsideXRangeProperty = DependencyProperty.Register("ClipInsideXRange", typeof(bool), typeof(ChartEventMarker), new PropertyMetadata(true, ClipInsideXRangeChanged));

        internal static void ClipInsideXRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ChartEventMarker marker = (ChartEventMarker)d;

            bool newValue = (bool)e.NewValue;
            // The same guard applies as for BindToXAxis.
            if (marker.m_bClipInsideXRange == newValue)
                return;

            marker.m_bClipInsideXRange = newValue;
            marker.InvalidateChart(0, null);
        }

        /// <summary>
        /// Describes assign X axis index dependency property.
        /// </summary>
        public static readonly DependencyProperty AssignXAxisIndexProperty = DependencyProperty.Register("AssignXAxisIndex", typeof(int), typeof(ChartEventMarker), new PropertyMetadata(0, AssignXAxisIndexChanged));

        internal static void AssignXAxisIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ChartEventMarker marker = (ChartEventMarker)d;

            int iNewValue = (int)e.NewValue;
            // Without a chart the index is only stored. The axis object is resolved later in
            // SetSubNodeOwners, once the view's axes exist.
            if (marker.m_chart.IsValidRef(false))
            {
                AxisX prevAxis = marker.m_axisX;

                // -1 means unassigned. Any other index must lie in [0, Count), so with 3 axes 0 to
                // 2 are accepted and 3 throws.
                if (iNewValue == -1)
                    marker.m_axisX = null;
                else if (iNewValue >= 0 && (iNewValue < ((marker.m_chart.m_viewXY.m_listXAxes != null) ? marker.m_chart.m_viewXY.m_listXAxes.Count : 0)))
                    marker.m_axisX = marker.m_chart.m_viewXY.m_listXAxes[iNewValue];
                else
                    throw new Exception("Invalid X axis index");

                marker.m_iAssignXAxisIndex = iNewValue;

                // A redraw happens only when the resolved axis object actually changes, not when
                // only the number is rewritten.
                if (marker.m_axisX != prevAxis)
                    marker.InvalidateChart(0, null);
            }
            else
                marker.m_iAssignXAxisIndex = iNewValue;
        }

        /// <summary>
        /// Describes vertical position dependency property.
        /// </summary>
        public static readonly DependencyProperty VerticalPositionProperty = DependencyProperty.Register("VerticalPosition", typeof(ChartEventMarkerVerticalPosition), typeof(ChartEventMarker), new PropertyMetadata(ChartEventMarkerVerticalPosition.GraphCenter, VerticalPositionChanged));

        internal static void VerticalPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ChartEventMarker marker = (ChartEventMarker)d;

            ChartEventMarkerVerticalPosition newValue = (ChartEventMarkerVerticalPosition)e.NewValue;
            // The same guard applies as for BindToXAxis.
            if (marker.m_enumVertPosition == newValue)
                return;

            marker.m_enumVertPosition = newValue;
            marker.InvalidateChart(0, null);
        }

        /// <summary>
        /// Describes X value dependency property.
        /// </summary>
        public static readonly DependencyProperty XValueProperty = DependencyProperty.Register("XValue", typeof(double), typeof(ChartEventMarker), new PropertyMetadata(0.0, XValueChanged));

        internal static void XValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ChartEventMarker marker = (ChartEventMarker)d;

            double dNewValue = (double)e.NewValue;
            // The comparison is exact, so even a tiny change is applied and reported.
            if (marker.m_dXValue != dNewValue)
            {
                marker.m_dXValue = dNewValue;

                // The event is raised only while the marker belongs to a chart. Handlers run
                // before the chart is invalidated.
                if (marker.PositionChanged != null && marker.m_chart != null)
                {
                    PositionChangedChartEventMarkerEventArgs eArg = new PositionChangedChartEventMarkerEventArgs();
                    eArg.X = marker.m_dXValue;
                    eArg.Marker = marker;

                    marker.PositionChanged(marker, eArg);
                }
                marker.InvalidateChart(0, null);
            }
        }

        /// <summary>
        ///  Describes marker symbol dependency property.
        /// </summary>
        public static readonly DependencyProperty SymbolProperty = DependencyProperty.Register("Symbol", typeof(PointShapeStyle), typeof(ChartEventMarker), new PropertyMetadata(null, SymbolChanged));

        internal static void SymbolChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ChartEventMarker marker = (ChartEventMarker)d;

            PointShapeStyle newValue = (PointShapeStyle)e.NewValue;
            // This is a reference comparison, so assigning the same style object again is ignored.
            if (marker.m_symbol == newValue)
                return;

            // SetSymbol updates the field that SymbolData and the drag code read.
            marker.SetSymbol(newValue);
            marker.InvalidateChart(0, null);
        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets if the marker is bound to X axis by XValue. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if the marker is bound to X axis by XValue. This is a dependency property.")]
        public bool BindToXAxis
        {
            set { SetValue(BindToXAxisProperty, value); }
            get { return (bool)GetValue(BindToXAxisProperty); }
        }

        /// <summary>
        /// Gets or sets if clips inside X axis range. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if clips inside X axis range. This is a dependency property.")]
        public bool ClipInsideXRange
        {
            set { SetValue(ClipInsideXRangeProperty, value); }
            get { return (bool)GetValue(ClipInsideXRangeProperty); }
        }

        /// <summary>
        /// Gets or sets index of X axis assigned to this series. Give -1 when you don't want to assign it yet to any X axis. This is a dependency property.
        /// </summary>
        [Description("Gets or sets index of X axis assigned to this series. Give -1 when you don't want to assign it yet to any X axis. This is a dependency property.")]
        public int AssignXAxisIndex
        {
            set { SetValue(AssignXAxisIndexProperty, value); }
            get { return (int)GetValue(AssignXAxisIndexProperty); }
        }

        /// <summary>
        /// Gets or sets event marker vertical position. This is a dependency property.
        /// </summary>
        [Description("Gets or sets event marker vertical position. This is a dependency property.")]
        public ChartEventMarkerVerticalPosition VerticalPosition
        {
            set { SetValue(VerticalPositionProperty, value); }
            get { return (ChartEventMarkerVerticalPosition)GetValue(VerticalPositionProperty); }
        }

        /// <summary>
        /// Gets or sets X value of marker. This is a dependency property.
        /// </summary>
        [Description("Gets or sets X value of marker. This is a dependency property.")]
        public double XValue
        {
            set { SetValue(XValueProperty, value); }
            get { return (double)GetValue(XValueProperty); }
        }

        /// <summary>
        /// Gets or sets marker symbol. This is a dependency property.
        /// </summary>
        [Description("Gets or sets marker symbol. This is a dependency property.")]
        public PointShapeStyle Symbol
        {
            set { SetValue(SymbolProperty, value); }
            get { return (PointShapeStyle)GetValue(SymbolProperty); }
        }

        internal override MarkerSymbolData SymbolData
        {
            get
            {
                // The data object is allocated once, then refilled from the current symbol on
                // every read, so it follows later style edits.
                if (m_symbolData == null)
                    m_symbolData = new MarkerSymbolData();
                if (m_symbol != null)
                    m_symbol.ToMarkerSymbolData(ref m_symbolData);
                return (m_symbolData);
            }
        }
        #endregion        

        #region Methods

        /// <summary>
        /// Create a clone of this object.
        /// </summary>
        /// <returns>Copy of this object.</returns>
        protected override Freezable CreateInstanceCore()
        {
            return (new ChartEventMarker());
        }

        internal override Shape GetBasicShape()
        {
            // Without a symbol, the marker is treated as a rectangle.
            if (m_symbol != null)
                return m_symbol.m_enumShape;
            else
                return (Shape.Rectangle);
        }

        internal override int SymbolTextureID
        {
            get
            {
                // -1 stands for no texture when no symbol exists, and setting the value then has
                // no effect.
                if (m_symbol != null)
                    return m_symbol.m_texture;
                else
                    return -1;
            }
            set
            {
                if (m_symbol != null)
                    m_symbol.m_texture = value;
            }
        }

        /// <summary>
        /// Create default symbol.
        /// </summary>
        protected override void CreateSymbol()
        {
            // The base class runs first. Any earlier symbol is then disposed before the new one
            // replaces it.
            base.CreateSymbol();

            if (m_symbol != null)
                m_symbol.Dispose();

            m_symbol = new PointShapeStyle(this);

            // The default style is red, black and yellow with a rightward gradient, as a 10 by 10
            // rectangle.
            ChartTools.SetColor(ref m_symbol.m_color1UI, Colors.Red, ref m_symbol.m_color1);
            ChartTools.SetColor(ref m_symbol.m_color2UI, Colors.Black, ref m_symbol.m_color2);
            ChartTools.SetColor(ref m_symbol.m_color3UI, Colors.Yellow, ref m_symbol.m_color3);
            m_symbol.m_enumLinearGradientDirection = Direction.Right;
            m_symbol.m_enumShape = Shape.Rectangle;
            m_symbol.m_dHeight = 10.0;
            m_symbol.m_dWidth = 10.0;

            // Set dependency properties.

            m_symbol.SetCurrentValue(PointShapeStyle.Color1Property, m_symbol.m_color1UI);
            m_symbol.SetCurrentValue(PointShapeStyle.Color2Property, m_symbol.m_color2UI);
            m_symbol.SetCurrentValue(PointShapeStyle.Color3Property, m_symbol.m_color3UI);
            m_symbol.SetCurrentValue(PointShapeStyle.LinearGradientDirectionProperty, m_symbol.m_enumLinearGradientDirection);
            m_symbol.SetCurrentValue(PointShapeStyle.ShapeProperty, m_symbol.m_enumShape);
            m_symbol.SetCurrentValue(PointShapeStyle.HeightProperty, m_symbol.m_dHeight);
            m_symbol.SetCurrentValue(PointShapeStyle.WidthProperty, m_symbol.m_dWidth);

            // The symbol is published last. The Symbol callback sees the same reference and
            // returns early.
            this.SetCurrentValue(SymbolProperty, m_symbol);
        }
        #endregion

        #region Drag and user interactions

        /// <summary>
        /// Set item drag start position (mouse down start position).
        /// </summary>
        protected override void SetItemDragStartPosition()
        {
            // The drag start is the mouse-down point.
            m_iDragStartItemPositionX = m_iMouseDownX;
            m_iDragStartItemPositionY = m_iMouseDownY;

            AxisX axisX = m_axisX;
            Views.ViewXY.ViewXY view = m_chart.m_viewXY;
            if (axisX == null && view.m_listXAxes != null)
                axisX = view.m_listXAxes[0];

            // Offset from the mouse-down point to the symbol centre, kept constant for the whole
            // drag. For example, a symbol coordinate of 100, a width of 10 and a mouse-down at 103
            // give (int)(100 + 5) - 103 = 2.
            m_iDraggedOffsetStartX = ((int)(m_iNonBindXCoordinate + m_symbol.Width / 2.0) - m_iMouseDownX);
            m_iDraggedOffsetStartY = ((int)(m_iNonBindYCoordinate + m_symbol.Height / 2.0) - m_iMouseDownY);
        }

        /// <summary>
        /// Set item drag position (mouse moving).
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="FinalPosition"></param>
        protected override void SetItemDragPosition(int x, int y, bool FinalPosition)
        {
            if (m_chart.IsValidRef(false) && m_chart.m_viewXY != null)
            {
                AxisX axisX = m_axisX;
                AxisY axisY = m_axisY;
                Views.ViewXY.ViewXY view = m_chart.m_viewXY;
                // An unbound marker, or one with no assigned axis, converts through the first X
                // axis. Without any X axis, nothing is converted.
                if (axisX == null || !m_bBindToXAxis)
                    axisX = (view.m_listXAxes != null && view.m_listXAxes.Count > 0) ? view.m_listXAxes[0] : null;
                // The Y conversion falls back to the first Y axis in the same way.
                if (axisY == null)
                    axisY = (view.m_listYAxes != null && view.m_listYAxes.Count > 0) ? view.m_listYAxes[0] : null;

                if (axisX != null && axisY != null)
                {
                    double dVal;
                    // Clipping to the axis range applies when either graph clipping or X range
                    // clipping is enabled.
                    axisX.CoordToValueNonDPI(x + m_iDraggedOffsetStartX, out dVal, (m_bClipInsideGraph || m_bClipInsideXRange));

                    double dValTemp;
                    // The vertical offset is removed so the stored Y value describes the symbol
                    // and not the shifted label position.
                    int iTemp = (y + ((int)m_iDraggedOffsetStartY) - m_offset.m_iY);

                    if (m_bClipInsideGraph)
                    {
                        // The Y pixel is clamped between the top margin and the client height
                        // minus the bottom margin. For example, a height of 500 with a bottom
                        // margin of 40 limits it to 460.
                        if (iTemp < m_chart.m_viewXY.m_iMarginTop)
                            iTemp = m_chart.m_viewXY.m_iMarginTop;
                        else if ((m_chart.m_iClientSizeH - m_chart.m_viewXY.m_iMarginBottom) < iTemp)
                            iTemp = m_chart.m_iClientSizeH - m_chart.m_viewXY.m_iMarginBottom;
                    }

                    axisY.CoordToValueNonDPI(iTemp, out dValTemp);

                    // The dragged position is kept in axis values, not pixels, so it stays valid
                    // when the axes change.
                    m_pointMouseMoveValuePosition = new PointDouble2D(dVal, dValTemp, null);
                }
            }
        }

        /// <summary>
        /// Chart event marker interaction with user.
        /// </summary>
        /// <param name="eventArgs"></param>
        /// <param name="eventType"></param>
        /// <param name="overStatus"></param>
        /// <param name="dontAllowCursorChange"></param>
        /// <param name="isOutsideGraphArea"></param>
        /// <param name="isCursorInsideResizingMargin"></param>
        /// <returns></returns>
        internal override bool InteractiveDeviceStateChanged(UserInteractiveDeviceEventArgs eventArgs, UserInteractiveDeviceEventType eventType,
            PositionOverStatus overStatus, bool dontAllowCursorChange, bool isOutsideGraphArea, bool isCursorInsideResizingMargin)
        {
            // Hidden or non-interactive markers report that no render is needed and do not change
            // state.
            if (!m_bVisible || !m_bUserInteraction)
                return false;

            // The old value is captured before base processing so that any X change made during
            // this call can be detected afterwards.
            double dValOld = m_dXValue;
            bool bRender = base.InteractiveDeviceStateChanged(eventArgs, eventType, overStatus, dontAllowCursorChange, isOutsideGraphArea, isCursorInsideResizingMargin);

            if (m_interactionState == UserInteractiveObject.InteractionState.Drag)
            {
                // An unbound marker is stored as a pixel offset from the mouse, so XValue and
                // PositionChanged are not affected by this drag.
                if (!m_bBindToXAxis)
                {
                    m_offset.m_iX = m_iMouseX;
                    m_offset.m_iY = m_iMouseY;

                    m_offset.SetCurrentValue(PointIntXY.XProperty, m_iMouseX);
                    m_offset.SetCurrentValue(PointIntXY.YProperty, m_iMouseY);
                }
                else if (m_axisX != null)
                {
                    // A bound marker moves along its X axis. The pixel is the down point plus the
                    // start offset plus the drag distance, so the symbol centre stays at the same
                    // spot under the cursor. Only graph clipping applies here, not
                    // ClipInsideXRange.
                    m_axisX.CoordToValueNonDPI(m_iMouseDownX + m_iDraggedOffsetStartX + m_iMouseMoveOffsetFromDownX, out m_dXValue, m_bClipInsideGraph);
                    // The XValue callback finds the field already equal and returns early. It
                    // therefore raises no event, and PositionChanged is raised once below instead.
                    this.SetCurrentValue(XValueProperty, m_dXValue);
                }
            }

            // Equals treats NaN as equal to NaN, so a NaN that stays NaN does not count as a move.
            // The != test in XValueChanged treats every NaN as changed.
            if (!m_dXValue.Equals(dValOld) && m_bVisible)
            {
                bRender = true;
                m_bRefreshDraw = true;

                if (PositionChanged != null)
                {
                    PositionChangedChartEventMarkerEventArgs eArg = new PositionChangedChartEventMarkerEventArgs();
                    eArg.Marker = this;
                    eArg.X = m_dXValue;

                    PositionChanged(this, eArg);
                }
            }

            // Cached draw data is released so the next render rebuilds it at the new position.
            if (m_bRefreshDraw)
                FreeDrawData(false);

            return(bRender);
        }

        #endregion

        #region Global To user

        /// <summary>
        /// Set sub node owners.
        /// </summary>
        /// <param name="ownerNode"></param>
        /// <returns></returns>
        internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
        {
            // The base call runs first so that m_chart is set before the axis lookup below.
            bool retVal = base.SetSubNodeOwners(ownerNode);

            // Try assign X axis by index (index specified in design mode and order of objects are not known by the property changed events).
            if (m_axisX == null && m_bBindToXAxis && m_chart.IsValidRef(false) && m_chart.m_viewXY != null && (m_chart.m_viewXY.m_listXAxes != null) && (m_iAssignXAxisIndex >= 0 && m_iAssignXAxisIndex < m_chart.m_viewXY.m_listXAxes.Count))
                m_axisX = m_chart.m_viewXY.m_listXAxes[m_iAssignXAxisIndex];

            return retVal;
        }

        #endregion

        #region Object ToString
        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "";
        }
        #endregion
    }

    #region Event args
    /// <summary>
    /// Custom arguments for <see cref="ChartEventMarker.PositionChanged">event</see>.
    /// </summary>
    public class PositionChangedChartEventMarkerEventArgs : ChartEventArgs
    {
        /// <summary>
        /// X value.
        /// </summary>
        public double X = double.NaN;

        /// <summary>
        /// Chart event marker object.
        /// </summary>
        public ChartEventMarker Marker;
    }

    /// <summary>
    /// Arguments for series marker position change event.
    /// </summary>
    public class PositionChangedSeriesEventMarkerEventArgs : ChartEventArgs
    {
        /// <summary>
        /// X value.
        /// </summary>
        public double X = Double.NaN;

        /// <summary>
        /// Y value.
        /// </summary>
        public double Y = Double.NaN;

        /// <summary>
        /// Event marker object that generated this event.
        /// </summary>
        public SeriesEventMarker Marker;

        /// <summary>
        /// Gets /sets if stops further chart rendering. This can be used to improve performance if no synchronization is require to other chart.
        /// </summary>
        public bool CancelRendering;
    }

    /// <summary>
    /// Arguments for round event marker position change event.
    /// </summary>
    public class RoundPositionChangedEventArgs<P, M> : ChartEventArgs
        where P : PointRound
        where M : RoundEventMarkerBase
    {
        /// <summary>
        /// Event marker object that generated this event.
        /// </summary>
        public M Marker;

        /// <summary>
        /// New position of event marker.
        /// </summary>
        private P m_NewPosition;
        /// <summary>
        /// This is virtual so derived argument types can build the position lazily. Only the
        /// library sets it.
        /// </summary>
        public virtual P NewPosition
        {
            get { return m_NewPosition; }
            internal set { m_NewPosition = value; }
        }

        /// <summary>
        /// Gets /sets if stops further chart rendering. This can be used to improve performance if no synchronization is require to other chart.
        /// </summary>
        public bool CancelRendering;
    }

    /// <summary>
    /// Polar event marker position changed event arguments.
    /// </summary>
    public class PolarPositionChangedEventArgs : RoundPositionChangedEventArgs<PointPolar, PolarEventMarker>
    {
    }

    /// <summary>
    /// Smith event marker position changed event arguments.
    /// </summary>
    public class SmithPositionChangedEventArgs : RoundPositionChangedEventArgs<PointSmith, SmithEventMarker>
    {
        /// <summary>
        /// New Smith event marker position.
        /// </summary>
        public override PointSmith NewPosition
        {
            get
            {
                // A position still in its default state is computed on first read from the
                // marker's pixel coordinates. That computation also writes the real and imaginary
                // parts back to the marker.
                if (base.NewPosition.m_bDefaultState)
                {
                    double dVal1, dVal2;
                    dVal1 = dVal2 = 0.0;

                    // Without a marker or Smith axis, the position becomes (0, 0).
                    if (Marker != null && Marker.m_axisSmith != null)
                    {
                        Marker.m_axisSmith.CoordToValue(Marker.m_pointCoords.X, Marker.m_pointCoords.Y, out dVal1, out dVal2, false);
                        Marker.m_dReal = dVal1;
                        Marker.m_dImg = dVal2;
                    }

                    // Crete position point on the fly... this is not speed way to access point.

                    base.NewPosition = new PointSmith(dVal1, dVal2, null);
                }

                return (base.NewPosition);
            }
        }
    }
    #endregion
}
