using System;
using System.ComponentModel;
using System.Drawing;

using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.EventMarkers
{
    #region public class ChartEventMarker : EventMarkerCommonBase<PointShapeStyle>

    /// <summary>
    /// Chart event marker class.
    /// </summary>
    [Serializable]
    [Description("Chart event marker class."), TypeConverter(typeof(ExpandableObjectConverter))]
    public class ChartEventMarker : EventMarkerCommonBase<PointShapeStyle>
    {
        #region Data

        internal int m_iAssignXAxisIndex;
        internal double m_dXValue;
        internal bool m_bBindToXAxis = true;
        internal bool m_bClipInsideXRange = true;
        internal ChartEventMarkerVerticalPosition m_enumVertPosition = ChartEventMarkerVerticalPosition.GraphCenter;
        // Set once the marker's map position is computed; the XValue setter clears it.
        [NonSerialized]
        internal bool m_bMapPositionSet;

        #endregion

        #region public ChartEventMarker(ViewXY ownerView, PointShapeStyle symbol, ChartEventMarkerVerticalPosition verticalPos, bool bindToXAxis, AxisX axisX, double xValue, EventMarkerTitle label, PointInt offset)

        /// <summary>
        /// Creates a Chart event marker.
        /// </summary>
        /// <param name="ownerView">Owner XY View.</param>
        /// <param name="symbol">Symbol.</param>
        /// <param name="verticalPos">Vertical position.</param>
        /// <param name="bindToXAxis">Defines if the marker is bound to X-axis by XValue.</param>
        /// <param name="axisX">Assign X-axis.</param>
        /// <param name="xValue">Position in X-axis coordinates.</param>
        /// <param name="label">Label title.</param>
        /// <param name="offset">Offset of marker in pixels.</param>
        public ChartEventMarker(ViewXY ownerView, PointShapeStyle symbol, ChartEventMarkerVerticalPosition verticalPos, bool bindToXAxis, AxisX axisX, double xValue, EventMarkerTitle label, PointInt offset)
            : base(ownerView)
        {
            Init();
            m_dXValue = xValue;
            SetLabel(label);
            m_bBindToXAxis = bindToXAxis;

            if (axisX != null)
            {
                // When the view has no X-axis list the index is -1, the same as passing no axis,
                // so CheckAssignedXY will not try to resolve it later.
                int iIndex = ownerView.m_listXAxes == null ? -1 : ownerView.m_listXAxes.IndexOf(axisX);
                m_iAssignXAxisIndex = iIndex;
            }
            else m_iAssignXAxisIndex = -1;

            m_axisX = axisX;
            // Clipping to the X range follows the binding, so a bound marker is kept inside the
            // axis range while dragging and a free marker is not.
            m_bClipInsideXRange = bindToXAxis;

            SetSymbol(symbol);
            m_enumVertPosition = verticalPos;
            m_offset.m_iX = offset.X;
            m_offset.m_iY = offset.Y;
        }

        #endregion

        #region internal override void DereferenceObject(ChartNode childNode)

        internal override void ImplDispose(ChartNode childNode)
        {
            ViewXY view = m_Parent as ViewXY;

            // Removes the marker from the view's list on an explicit dispose (ChartNode sets m_bDisposeCompleted
            // before ImplDispose, as the XY series' ImplDispose read it); a finalized marker is left untouched.
            if (m_bDisposeCompleted && view != null && view.m_listChartEventMarkers != null)
                view.m_listChartEventMarkers.Remove((ChartEventMarker)childNode);
        }

        #endregion

        #region public ChartEventMarker()

        /// <summary>
        /// Creates a Chart event marker.
        /// </summary>
        public ChartEventMarker()
        {
            Init();
        }

        #endregion

        #region void Init()

        void Init()
        {
            m_bVisible = true;
        }

        #endregion

        #region protected override void CreateSymbol()

        /// <summary>
        /// CreateSymbol()
        /// </summary>
        protected override void CreateSymbol()
        {
            base.CreateSymbol();
            // Clean up if existing
            if (m_symbol != null)
                m_symbol.Dispose();
            // Any previous symbol is disposed just above, so each marker owns one live symbol at a
            // time.
            m_symbol = new PointShapeStyle(this);

            // Defaults
            ChartTools.AssignColorUI(ref m_symbol.m_color1UI, Color.Red, ref m_symbol.m_color1);
            ChartTools.AssignColorUI(ref m_symbol.m_color2UI, Color.Black, ref m_symbol.m_color2);
            ChartTools.AssignColorUI(ref m_symbol.m_color3UI, Color.Yellow, ref m_symbol.m_color3);
            m_symbol.m_enumLinearGradientDirection = Direction.Right;
            m_symbol.m_enumShape = Shape.Rectangle;
            m_symbol.m_dHeight = 10.0;
            m_symbol.m_dWidth = 10.0;
        }

        #endregion

        #region internal override Shape ShapeType

        /// <summary>
        /// Returns Rectangle when there is no symbol, which matches the default shape CreateSymbol
        /// assigns.
        /// </summary>
        internal override Shape GetShapeShape()
        {
            if (m_symbol != null)
                return m_symbol.m_enumShape;
            return Shape.Rectangle;
        }

        #endregion

        // The marker's symbol data that LanneRen.CursorsAndMarkersGdi (GDI) and LightningChart.EventMarkers (D3D) draw from; EventMarkerCommonBase returns null. Created once
        // and refilled from the symbol on every read, as RoundEventMarkerBase.UniformData (same symbol type, PointShapeStyle).
        internal override ElvaRo.WinForms.Charting.MarkerSymbolData UniformData
        {
            get
            {
                if (m_uniformData == null) { m_uniformData = new ElvaRo.WinForms.Charting.MarkerSymbolData(); }
                if (m_symbol != null) { ChartExtensions.CopyTo(m_symbol, ref m_uniformData); }
                return m_uniformData;
            }
        }

        #region internal override int Index

        internal override int Index
        {
            get
            {
                // Returns -1 when there is no symbol, and the setter ignores values until a symbol
                // exists.
                if (m_symbol != null)
                    return m_symbol.m_iTextureResourceImage;
                return -1;
            }
            set
            {
                if (m_symbol != null)
                    m_symbol.m_iTextureResourceImage = value;
            }
        }

        #endregion

        #region protected override void SetItemDragStartPosition()

        /// <summary>
        /// SetItemDragStartPosition()
        /// </summary>
        protected override void SetItemDragStartPosition()
        {
            m_iStartItemPaddleXPos = m_iMouseXClick;
            m_iStartItemPaddleYPos = m_iMouseYClick;
            AxisX axisX = m_axisX;
            ViewXY view = m_Chart.m_viewXY;

            if (axisX == null && view.m_listXAxes != null)
            {
                AxisX aX = view.m_listXAxes[0];
            }

            // Stores the grab point relative to the marker's map location, measured from the
            // symbol centre. With the mouse at 105, width 10 and location 100, the result is 105 +
            // 5 - 100 = 10, and later drag positions add this back so the marker does not jump
            // under the cursor.
            m_iDraggedOffsetStartX = (int)(m_iDragOffsetX + m_symbol.Width / 2.0) - m_iMouseXClick;
            m_iDraggedOffsetStartY = (int)(m_iDragOffsetY + m_symbol.Height / 2.0) - m_iMouseYClick;
        }

        #endregion

        #region protected override void SetItemDragPosition(int x, int y, bool FinalPosition)

        /// <summary>
        /// SetItemDragPosition()
        /// </summary>
        /// <param name="x">Horisontal</param>
        /// <param name="y">Vertical</param>
        /// <param name="FinalPosition">If final position</param>
        protected override void SetItemDragPosition(int x, int y, bool FinalPosition)
        {
            // Dragging needs a valid chart and an XY view; without them the drag position is left
            // unchanged.
            if (!ChartExtensions.IsValid(m_Chart, false))
                return;

            if (m_Chart.m_viewXY == null)
                return; // XY-view needs to be set

            AxisX axisX = m_axisX;
            AxisY axisY = m_axisY;
            ViewXY view = m_Chart.m_viewXY;


            // Check if assigned X axis exists, if not take the first one.
            if (axisX == null || m_bBindToXAxis == false)
            {
                // An unbound marker always converts against the first X-axis, even when it has an
                // assigned axis.
                if (view.m_listXAxes != null && view.m_listXAxes.Count > 0)
                    axisX = view.m_listXAxes[0];
                else
                    axisX = null;
            }

            // Check if assigned Y axis exists, if not take the first one.
            if (axisY == null)
            {
                if (view.m_listYAxes != null && view.m_listYAxes.Count > 0)
                    axisY = view.m_listYAxes[0];
                else
                    axisY = null;
            }

            // Both axes exist
            if (axisX != null && axisY != null)
            {

                double dX;
                // The X value is clipped when the marker clips to the graph or to the X range; Y
                // is clamped by hand below.
                axisX.CoordToValuePx(x + m_iDraggedOffsetStartX, out dX, m_bClipInsideGraph || m_bClipInsideXRange);

                double dY;
                // The pixel offset is removed before converting, so the stored Y describes the
                // marker's base position and not the offset symbol.
                int y1 = y + m_iDraggedOffsetStartY - m_offset.m_iY;

                if (m_bClipInsideGraph == true)
                {
                    // Keeps y1 between the top margin and the chart height minus the bottom
                    // margin. With a height of 400, a bottom margin of 30 and y1 = 390, y1 becomes
                    // 370.
                    if (y1 < m_Chart.m_viewXY.m_iMarginTop)
                        y1 = m_Chart.m_viewXY.m_iMarginTop;
                    else if ((m_Chart.m_iChartHeight - m_Chart.m_viewXY.m_iMarginBottom) < y1)
                        y1 = m_Chart.m_iChartHeight - m_Chart.m_viewXY.m_iMarginBottom;
                }

                axisY.CoordToValue(y1, out dY);

                // The map position is only updated when both an X and a Y axis exist; otherwise
                // the previous position stays.
                m_dragValue = new PointDouble2D(dX, dY);
            }

        }

        #endregion

        #region internal override bool ProcessUserInteraction(UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType tpUIDevice, ElvaRo.Common.InternalEnums.PositionOverStatus hitInfo, bool bLButtonDown, bool bDraggingOutside, bool bForceToTool)

        internal override bool ProcessUserInteraction(UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType tpUIDevice, ElvaRo.Common.InternalEnums.PositionOverStatus hitInfo, bool bLButtonDown, bool bDraggingOutside, bool bForceToTool)
        {
            if (!m_bVisible)
                return false;

            if (!m_bUserInteraction)
                return false;

            // The value before the drag is kept so that a PositionChanged event is raised only
            // when the drag actually moves XValue.
            double valueOrg = m_dXValue;

            bool bRet = base.ProcessUserInteraction(e, tpUIDevice, hitInfo, bLButtonDown, bDraggingOutside, bForceToTool);

            if (m_eInteraction == UserInteractiveObject.InteractionState.Drag)
            {
                // An unbound marker moves by pixel offset, so the offset is reset to its
                // drag-start value and XValue stays as it is.
                if (!m_bBindToXAxis)
                {
                    m_offset.m_iX = m_iMouseX;
                    m_offset.m_iY = m_iMouseY;
                }
                else if (m_axisX != null)
                    m_axisX.CoordToValuePx(m_iMouseXClick + m_iDraggedOffsetStartX + m_iMouseXDiffer, out m_dXValue, m_bClipInsideGraph || m_bClipInsideXRange);
            }

            // Check if X value has been changed

            if (!m_dXValue.Equals(valueOrg))
            {
                if (m_bVisible)
                {
                    bRet = true;
                    m_bFireUserInteractiveEvent = true;

                    if (PositionChanged != null)
                    {
                        PositionChangedChartEventMarkerEventArgs cee = new PositionChangedChartEventMarkerEventArgs();
                        cee.Marker = this;
                        cee.X = m_dXValue;
                        PositionChanged(this, cee);

                    }
                }
            }

            // Drawing data is rebuilt only after a property change, and this includes changes made
            // before this call.
            if (m_bFireUserInteractiveEvent)
                FreeDrawData(false);

            return bRet;
        }

        #endregion

        #region internal override bool CheckAssignedXY(IChartNodeInt parentNode)

        internal override bool ChangeParentChartNode(IChartNodeInt parentNode)
        {
            bool bRet = base.ChangeParentChartNode(parentNode);

            // Restores the axis reference from the stored index only for a bound marker whose
            // index is inside the view's current X-axis list; an out-of-range index leaves the
            // axis null.
            if (m_axisX == null && m_bBindToXAxis
                && ChartExtensions.IsValid(m_Chart, false)
                && m_Chart.m_viewXY != null && m_Chart.m_viewXY.m_listXAxes != null
                && m_iAssignXAxisIndex >= 0 && m_iAssignXAxisIndex < m_Chart.m_viewXY.m_listXAxes.Count)
            {
                m_axisX = m_Chart.m_viewXY.m_listXAxes[m_iAssignXAxisIndex];
            }

            return bRet;
        }

        #endregion

        #region public override string ToString()

        public override string ToString()
        {
            return "";
        }

        #endregion





        #region public event PositionChanged

        [Description("Event marker X or Y value has been changed.")]
        public event PositionChangedEventHandler PositionChanged;
        /// <summary>
        /// The delegate to use for handlers that receive the PositionChanged event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the PositionChanged event.")]
        public delegate void PositionChangedEventHandler(object sender, PositionChangedChartEventMarkerEventArgs e);

        #endregion

        #region public bool BindToXAxis

        /// <summary>
        /// Defines if the marker is bound to X-axis by XValue.
        /// </summary>
        [Description("Defines if the marker is bound to X-axis by XValue.")]
        public bool BindToXAxis
        {
            get { return m_bBindToXAxis; }
            set
            {
                m_bBindToXAxis = value;
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        #endregion

        #region public bool ClipInsideXRange

        /// <summary>
        /// Clip inside X-axis range.
        /// </summary>
        [Description("Clip inside X-axis range.")]
        public bool ClipInsideXRange
        {
            get { return m_bClipInsideXRange; }
            set
            {
                m_bClipInsideXRange = value;
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        #endregion

        #region public int AssignXAxisIndex

        /// <summary>
        /// Index of X-axis assigned to this series.
        /// </summary>
        [Description("Index of X-axis assigned to this series.")]
        public int AssignXAxisIndex
        {
            // Once an axis is attached, its live position in the list wins over the stored index,
            // so reordering the axes is reflected here.
            get
            {
                // Get the index in X-axis array
                if (ChartExtensions.IsValid(m_Chart, false) && m_axisX != null)
                    return m_Chart.m_viewXY.m_listXAxes.IndexOf(m_axisX);

                // Return internal property value instead
                return m_iAssignXAxisIndex;
            }
            set
            {
                // Before the chart is valid the index is stored without range checking, and
                // CheckAssignedXY resolves it later.
                if (ChartExtensions.IsValid(m_Chart, false))
                {
                    AxisX OldAxisX = m_axisX;

                    // -1 detaches the axis, 0 up to Count - 1 selects an axis, and any other value
                    // throws.
                    if (value == -1)
                        m_axisX = null;
                    else if (value >= 0 && value < m_Chart.m_viewXY.m_listXAxes.Count)
                        m_axisX = m_Chart.m_viewXY.m_listXAxes[value];
                    else
                        throw new Exception(StringTable.Get(33329));

                    m_iAssignXAxisIndex = value;

                    // A change notification is raised only when the resolved axis actually
                    // changes, not when only the index changes.
                    if (m_axisX != OldAxisX)
                        ExecPropertyChanged(this, this, 0, "");
                }
                else
                    m_iAssignXAxisIndex = value;

            }
        }

        #endregion

        #region public ChartEventMarkerVerticalPosition VerticalPosition

        /// <summary>
        /// Event marker vertical position.
        /// </summary>
        [Description("Event marker vertical position.")]
        public ChartEventMarkerVerticalPosition VerticalPosition
        {
            get { return m_enumVertPosition; }
            set
            {
                m_enumVertPosition = value;
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        #endregion

        #region public double XValue

        /// <summary>
        /// X value of event.
        /// </summary>
        [Description("X value of event.")]
        public double XValue
        {
            get { return m_dXValue; }
            set
            {
                // Setting the same value does nothing: no event is raised and no redraw is
                // requested.
                if (m_dXValue != value)
                {
                    m_dXValue = value;

                    // PositionChanged is raised only when the marker belongs to a valid chart; the
                    // value is stored either way.
                    if (ChartExtensions.IsValid(m_Chart, false))
                        if (PositionChanged != null)
                        {
                            PositionChangedChartEventMarkerEventArgs cee = new PositionChangedChartEventMarkerEventArgs();
                            cee.X = m_dXValue;
                            cee.Marker = this;
                            PositionChanged(this, cee);
                        }

                    // Clearing this flag makes the map position be recalculated from the new
                    // XValue.
                    m_bMapPositionSet = false;
                    ExecPropertyChanged(this, this, 0, "");
                }
            }
        }

        #endregion
    }

    #endregion

    #region public class PositionChangedChartEventMarkerEventArgs : ChartEventArgs

    /// <summary>
    /// PositionChanged event arguments class.
    /// </summary>
    public class PositionChangedChartEventMarkerEventArgs : ChartEventArgs
    {
        /// <summary>
        /// The event marker of the position that was changed.
        /// </summary>
        public ChartEventMarker Marker;

        /// <summary>
        /// New position of the Marker in X-axis coordinates.
        /// </summary>
        public double X = double.NaN;
    }

    #endregion

    #region public class PositionChangedSeriesEventMarkerEventArgs : ChartEventArgs

    /// <summary>
    /// PositionChanged event arguments class.
    /// </summary>
    public class PositionChangedSeriesEventMarkerEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Cancel rendering this event marker.
        /// </summary>
        public bool CancelRendering;

        /// <summary>
        /// The event marker of the point that was changed.
        /// </summary>
        public SeriesEventMarker Marker;

        /// <summary>
        /// X-value where to place the event marker in axis coordinates.
        /// </summary>
        public double X = double.NaN;

        /// <summary>
        /// Y-value where to place the event marker in axis coordinates.
        /// </summary>
        public double Y = double.NaN;
    }

    #endregion

    #region public class RoundPositionChangedEventArgs<P, M> : ChartEventArgs where P : PointRound where M : RoundEventMarkerBase

    /// <summary>
    /// Position changed event arguments.
    /// </summary>
    public class RoundPositionChangedEventArgs<P, M> : ChartEventArgs where P : PointRound where M : RoundEventMarkerBase
    {
        /// <summary>
        /// Cancel rendering the Event Marker.
        /// </summary>
        public bool CancelRendering;

        /// <summary>
        /// The marker that was changed.
        /// </summary>
        public M Marker;

        P m_NewPosition;

        /// <summary>
        /// The new position of the Event marker.
        /// </summary>
        public virtual P NewPosition
        {
            get { return m_NewPosition; }
            internal set { m_NewPosition = value; }
        }
    }

    #endregion

    #region public class PolarPositionChangedEventArgs : RoundPositionChangedEventArgs<PointPolar, PolarEventMarker>

    /// <summary>
    /// Position changed event arguments.
    /// </summary>
    public class PolarPositionChangedEventArgs : RoundPositionChangedEventArgs<PointPolar, PolarEventMarker> { }

    #endregion

    #region public class SmithPositionChangedEventArgs : RoundPositionChangedEventArgs<PointSmith, SmithEventMarker>

    /// <summary>
    /// Position changed event arguments.
    /// </summary>
    public class SmithPositionChangedEventArgs : RoundPositionChangedEventArgs<PointSmith, SmithEventMarker>
    {
        /// <summary>
        /// The new position of the EventMarker.
        /// </summary>
        public override PointSmith NewPosition
        {
            get
            {
                // The position is calculated lazily from the marker's mouse position the first
                // time it is read while still in the default state. With no Marker or Smith view
                // it becomes (0, 0).
                if (base.NewPosition.m_bDefaultState)
                {
                    double real = 0f, imag = 0f;
                    if (Marker != null && Marker.m_axisSmith != null)
                    {
                        // Conver axis coordinates to value on the Smith chart.
                        Marker.m_axisSmith.CoordToValue(Marker.m_DrawingPosition.X, Marker.m_DrawingPosition.Y, out real, out imag, false);

                        // The computed values are also written back to the marker, so reading
                        // NewPosition changes the marker's real and imaginary values.
                        Marker.m_dReal = real;
                        Marker.m_dImg = imag;
                    }
                    base.NewPosition = new PointSmith(real, imag, null);
                }

                return base.NewPosition;

            }
        }
    }

    #endregion
}
