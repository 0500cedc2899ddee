/*
 * Represents an event marker in an XY chart view: a point-shaped symbol placed at an X value on an
 * X axis, at a chosen vertical position, with a pixel offset and a title. Most property setters
 * report changes through OnPropertyChanged. XValue and mouse dragging also raise PositionChanged
 * when the X value really changes. The marker keeps both an X axis object and an X axis index. An
 * index stored while no chart is attached is turned into an axis in SetNewParent. For dragging,
 * SetItemDragStartPosition records the pointer-to-symbol-centre offset, and SetItemDragPosition
 * and InteractiveDeviceStateChanged add it back when turning pixels into values.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting.EventMarkers
{
    /// <summary>
    /// Chart event marker class.
    /// </summary>
    [Serializable]
    [Description("Chart event marker class.")]
    public class ChartEventMarker : EventMarkerCommonBase<PointShapeStyle>
    {
        /// <summary>
        /// Stored X axis index; -1 means no axis. The constructor and the AssignXAxisIndex setter
        /// write it, and SetNewParent uses it to find an axis when m_axisX is still null. Its int
        /// default of 0 applies after the parameterless constructor.
        /// </summary>
        internal int m_iAssignXAxisIndex;
        /// <summary>
        /// Marker position in X axis units. Dragging writes it directly, so that path skips the
        /// XValue setter's OnPropertyChanged call.
        /// </summary>
        internal double m_dXValue;
        /// <summary>
        /// When false, dragging moves the pixel offset instead of the X value, and
        /// SetItemDragPosition always converts through the view's first X axis.
        /// </summary>
        internal bool m_bBindToXAxis = true;
        /// <summary>
        /// Combined with m_bClipInsideGraph (either one is enough) when SetItemDragPosition
        /// converts the pointer X to a value.
        /// </summary>
        internal bool m_bClipInsideXRange = true;
        internal ChartEventMarkerVerticalPosition m_enumVertPosition = ChartEventMarkerVerticalPosition.GraphCenter;

        public ChartEventMarker(ViewXY ownerView, PointShapeStyle symbol, ChartEventMarkerVerticalPosition verticalPos, bool bindToXAxis, AxisX axisX, double xValue, EventMarkerTitle label, PointInt offset)
            : base(ownerView)
        {
            // SetDefaults runs first, so the arguments below overwrite any default it sets.
            this.SetDefaults();
            this.m_dXValue = xValue;
            this.rbpic(label);
            this.m_bBindToXAxis = bindToXAxis;
            if (axisX != null)
            {
                // IndexOf gives -1 for an axis that is not in the view's list, and a null list
                // also gives -1. In both cases m_axisX still keeps the passed axis.
                int iX = (ownerView.m_listXAxes != null) ? ownerView.m_listXAxes.IndexOf(axisX) : (-1);
                this.m_iAssignXAxisIndex = iX;
            }
            else
            {
                this.m_iAssignXAxisIndex = -1;
            }
            this.m_axisX = axisX;
            // Clipping to the X range starts on exactly when the marker is bound to the X axis.
            this.m_bClipInsideXRange = bindToXAxis;
            this.rbpid(symbol);
            this.m_enumVertPosition = verticalPos;
            // The offset is copied member by member into the existing m_offset.
            this.m_offset.m_iX = offset.X;
            this.m_offset.m_iY = offset.Y;
        }

        /// <summary>
        /// Event marker X or Y value has been changed.
        /// </summary>
        [Description("Event marker X or Y value has been changed.")]
        public event PositionChangedEventHandler PositionChanged;
        
        /// <summary>
        /// The delegate to use for handlers that receive the PositionChanged event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the PositionChanged event.")]
        public delegate void PositionChangedEventHandler(Object sender, PositionChangedChartEventMarkerEventArgs e);

        /// <summary>
        /// Defines if the marker is bound to X-axis by XValue.
        /// </summary>
        [Description("Defines if the marker is bound to X-axis by XValue.")]
        public bool BindToXAxis
        {
            get
            {
                return this.m_bBindToXAxis;
            }

            set
            {
                this.m_bBindToXAxis = value;
                // Notifies with zero dirty flags and an empty name, even when the new value equals
                // the old one.
                this.OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Clip inside X-axis range.
        /// </summary>
        [Description("Clip inside X-axis range.")]
        public bool ClipInsideXRange
        {
            get
            {
                return this.m_bClipInsideXRange;
            }

            set
            {
                this.m_bClipInsideXRange = value;
                // Notifies even when the value is unchanged, like BindToXAxis.
                this.OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Index of X-axis assigned to this series.
        /// </summary>
        [Description("Index of X-axis assigned to this series.")]
        public int AssignXAxisIndex
        {
            get
            {
                // With a valid chart and an axis object, the index is recomputed from the view's
                // current axis list. This means it follows axes being inserted or removed, and it
                // gives -1 if the axis is no longer listed. Otherwise the stored index is
                // returned.
                if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(this.m_Chart, false))
                {
                    if (this.m_axisX != null)
                    {
                        return this.m_Chart.m_viewXY.m_listXAxes.IndexOf(this.m_axisX);
                    }
                }
                return this.m_iAssignXAxisIndex;
            }

            set
            {
                if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(this.m_Chart, false))
                {
                    AxisX axisX = this.m_axisX;
                    // -1 clears the axis, and other values outside 0..Count-1 throw. OnPropertyChanged is only
                    // called when the axis object actually changes.
                    if (value == -1)
                    {
                        this.m_axisX = null;
                    }
                    else if (value >= 0 && value < this.m_Chart.m_viewXY.m_listXAxes.Count)
                    {
                        this.m_axisX = this.m_Chart.m_viewXY.m_listXAxes[value];
                    }
                    else
                    {
                        throw new Exception(tawgm.rbqwg(55809));
                    }
                    // The stored index is updated before the change check. Setting the same index
                    // again therefore stores it but sends no notification.
                    this.m_iAssignXAxisIndex = value;
                    if (this.m_axisX != axisX)
                    {
                        this.OnPropertyChanged(this, this, 0u, "");
                    }
                    return;
                }
                // With no valid chart, any value is stored without checks. SetNewParent later uses
                // it only if it falls in 0..Count-1 and the marker is bound.
                this.m_iAssignXAxisIndex = value;
            }
        }
        /// <summary>
        /// Event marker vertical position.
        /// </summary>
        [Description("Event marker vertical position.")]
        public ChartEventMarkerVerticalPosition VerticalPosition
        {
            get
            {
                return this.m_enumVertPosition;
            }

            set
            {
                this.m_enumVertPosition = value;
                // Notifies even when the position is unchanged.
                this.OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// X value of event.
        /// </summary>
        [Description("X value of event.")]
        public double XValue
        {
            get
            {
                return this.m_dXValue;
            }

            set
            {
                // Assigning the same value does nothing: no event and no OnPropertyChanged call.
                if (m_dXValue != value)
                {
                    m_dXValue = value;
                    // PositionChanged fires before OnPropertyChanged, and only when rbhtb passes.
                    if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) && PositionChanged != null)
                    {
                        // The arguments carry the new X value and this marker.
                        PositionChangedChartEventMarkerEventArgs positionChangedChartEventMarkerEventArgs = new PositionChangedChartEventMarkerEventArgs();
                        positionChangedChartEventMarkerEventArgs.X = m_dXValue;
                        positionChangedChartEventMarkerEventArgs.Marker = this;
                        PositionChanged.Invoke(this, positionChangedChartEventMarkerEventArgs);
                    }
                    // Zero dirty flags. m_bDraggedByUser is cleared before the notification is
                    // sent.
                    uint iDataDirtyFlags = 0u;
                    m_bDraggedByUser = false;
                    OnPropertyChanged(this, this, iDataDirtyFlags, "");
                }
            }
        }

        /// <summary>
        /// Leaves m_axisX unset and the stored index at 0. If the marker is bound, SetNewParent
        /// then picks the view's first X axis, if one exists.
        /// </summary>
        public ChartEventMarker()
        {
            SetDefaults();
        }

        private void SetDefaults()
        {
            // Visibility is the only default set here.
            m_bVisible = true;
        }

        protected override void CreateSymbol()
        {
            // The base runs first. Any symbol that exists afterwards is disposed and replaced, so
            // the default symbol below always wins.
            base.CreateSymbol();
            if (m_symbol != null)
            {
                m_symbol.Dispose();
            }
            m_symbol = new PointShapeStyle(this);
            // Each colour goes through ChartTools.SetColorAndUpdateColorRD, which sets both its UI
            // field and its RD field.
            ChartTools.SetColorAndUpdateColorRD(ref m_symbol.m_color1UI, Colors.Red, ref m_symbol.m_color1RD);
            ChartTools.SetColorAndUpdateColorRD(ref m_symbol.m_color2UI, Colors.Black, ref m_symbol.m_color2RD);
            ChartTools.SetColorAndUpdateColorRD(ref m_symbol.m_color3UI, Colors.Yellow, ref m_symbol.m_color3RD);
            m_symbol.m_enumLinearGradientDirection = Direction.Right;
            m_symbol.m_enumShape = Shape.Rectangle;
            // Default symbol: 10 by 10 rectangle, colours red, black and yellow, gradient
            // direction right.
            m_symbol.m_dHeight = 10.0;
            m_symbol.m_dWidth = 10.0;
        }

        /// <summary>
        /// m_symbolData is created on first read and refreshed from the symbol on every read.
        /// </summary>
        internal override MarkerSymbolData SymbolData
        {
            get
            {
                if (this.m_symbolData == null)
                {
                    this.m_symbolData = new MarkerSymbolData();
                }
                // With no symbol, the last converted data, or a new empty one, is returned
                // unchanged.
                if (this.m_symbol != null)
                {
                    ElvaRo.Common.InternalExtensions.InternalExtensions.ToMarkerSymbolData(this.m_symbol, ref this.m_symbolData);
                }
                return this.m_symbolData;
            }
        }
        internal override Shape GetBasicShape()
        {
            if (this.m_symbol != null)
            {
                return this.m_symbol.m_enumShape;
            }
            // The fallback matches the rectangle shape that CreateSymbol gives by default.
            return Shape.Rectangle;
        }
        internal override int SymbolTextureID
        {
            get
            {
                if (this.m_symbol != null)
                {
                    return this.m_symbol.m_iBitmapResourceIndex;
                }
                // -1 means no symbol. With no symbol the setter also does nothing.
                return -1;
            }

            set
            {
                if (this.m_symbol != null)
                {
                    this.m_symbol.m_iBitmapResourceIndex = value;
                }
            }
        }

        internal override void rbriy(ChartNode avwyh)
        {
            // Removes the node only when the owner disposed it and the parent chart has a marker
            // list. The cast throws InvalidCastException for a node that is not a
            // ChartEventMarker.
            if (this.m_bIsDisposedByOwner && this.m_Parent != null && this.m_Parent.Chart != null && this.m_Parent.Chart.m_viewXY.m_listChartEventMarkers != null)
            {
                this.m_Parent.Chart.ViewXY.m_listChartEventMarkers.Remove((ChartEventMarker)avwyh);
            }
        }

        protected override void SetItemDragStartPosition()
        {
            // The drag start is the current pointer position in pixels.
            this.m_itemDragStartX = this.m_iMouseX;
            this.m_itemDragStartY = this.m_iMouseY;
            AxisX axisX = this.m_axisX;
            ViewXY viewXY = this.m_Chart.m_viewXY;
            if (axisX == null && viewXY.m_listXAxes != null)
            {
                AxisX axisX2 = viewXY.m_listXAxes[0];
            }
            // Offset from rbkpn to the symbol center, truncated to int. Example: m_iX 100.7,
            // width 10, rbkpn 103 gives (int)105.7 - 103 = 2.
            this.m_iDraggedOffsetStartX = (int)(this.m_iX + this.m_symbol.Width / 2.0) - this.m_iMouseX;
            this.m_iDraggedOffsetStartY = (int)(this.m_iY + this.m_symbol.Height / 2.0) - this.m_iMouseY;
        }

        /// <summary>
        /// Converts a pointer pixel position during a drag into a value-space point stored in
        /// m_pointMouseMoveValuePosition. It does not change m_dXValue.
        /// </summary>
        protected override void SetItemDragPosition(int x, int y, bool FinalPosition)
        {
            if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(this.m_Chart, false) && this.m_Chart.m_viewXY != null)
            {
                AxisX axisX = this.m_axisX;
                AxisY axisY = this.m_axisY;
                ViewXY viewXY = this.m_Chart.m_viewXY;
                // An unbound marker, or one without an axis object, converts X through the view's
                // first X axis. With no X axes, axisX becomes null.
                if (axisX == null || !this.m_bBindToXAxis)
                {
                    axisX = (viewXY.m_listXAxes != null && viewXY.m_listXAxes.Count > 0) ? viewXY.m_listXAxes[0] : null;
                }
                if (axisY == null)
                {
                    axisY = (viewXY.m_listYAxes != null && viewXY.m_listYAxes.Count > 0) ? viewXY.m_listYAxes[0] : null;
                }
                // If either axis is missing, no value position is stored.
                if (axisX != null && axisY != null)
                {
                    axisX.CoordToValuePx(x + this.m_iDraggedOffsetStartX, out double x2, this.m_bClipInsideGraph || this.m_bClipInsideXRange);
                    // Y pixel is the pointer plus the start offset minus the vertical offset.
                    // Example: y 200, start offset 3, m_offset.m_iY 10 gives 193.
                    int num = y + this.m_iDraggedOffsetStartY - this.m_offset.m_iY;
                    // Clamped to the graph area, from the top margin down to rbixc minus the
                    // bottom margin. Example: top margin 30 and num 20 gives 30.
                    if (this.m_bClipInsideGraph)
                    {
                        if (num < this.m_Chart.m_viewXY.m_iMarginTop)
                        {
                            num = this.m_Chart.m_viewXY.m_iMarginTop;
                        }
                        else if (this.m_Chart.rbixc - this.m_Chart.m_viewXY.m_iMarginBottom < num)
                        {
                            num = this.m_Chart.rbixc - this.m_Chart.m_viewXY.m_iMarginBottom;
                        }
                    }
                    // Y uses the non-DPI conversion, while X above uses CoordToValuePx.
                    axisY.CoordToValueNonDPI(num, out double y2);
                    this.m_pointMouseMoveValuePosition = new PointDouble2D(x2, y2);
                }
            }
        }

        internal override bool InteractiveDeviceStateChanged(UserInteractiveDeviceEventArgs avwyh, UserInteractiveDeviceEventType avwyi, global::ElvaRo.Common.InternalEnums.PositionOverStatus avwyj, bool avwyk, bool avwyl, bool avwym)
        {
            // A hidden or non-interactive marker returns false without calling the base, so it
            // takes no part in pointer handling.
            if (!this.m_bVisible || !this.m_bUserInteraction)
            {
                return false;
            }
            // The old X value is kept so a change can be detected after the base call and the drag
            // update.
            double xValue = this.m_dXValue;
            bool result = base.InteractiveDeviceStateChanged(avwyh, avwyi, avwyj, avwyk, avwyl, avwym);
            if (this.m_interactionState == UserInteractiveObject.InteractionState.Drag)
            {
                if (!this.m_bBindToXAxis)
                {
                    // An unbound marker follows the pointer by setting its offset to the raw
                    // pointer position. Its X value stays the same.
                    this.m_offset.m_iX = this.m_iMouseX;
                    this.m_offset.m_iY = this.m_iMouseY;
                }
                else if (this.m_axisX != null)
                {
                    // The axis pixel is pointer plus start offset plus m_itemDragOffsetX. Only
                    // m_bClipInsideGraph controls clipping here, not m_bClipInsideXRange.
                    this.m_axisX.CoordToValuePx(this.m_iMouseX + this.m_iDraggedOffsetStartX + this.m_itemDragOffsetX, out this.m_dXValue, this.m_bClipInsideGraph);
                }
            }
            // Equals counts NaN as equal to NaN, so NaN to NaN is no change. A change forces a
            // true result, marks the state changed and raises PositionChanged directly, with no
            // chart check.
            if (!this.m_dXValue.Equals(xValue) && this.m_bVisible)
            {
                result = true;
                this.m_bCurrentStateChanged = true;
                if (this.PositionChanged != null)
                {
                    PositionChangedChartEventMarkerEventArgs positionChangedChartEventMarkerEventArgs = new PositionChangedChartEventMarkerEventArgs();
                    positionChangedChartEventMarkerEventArgs.Marker = this;
                    positionChangedChartEventMarkerEventArgs.X = this.m_dXValue;
                    this.PositionChanged(this, positionChangedChartEventMarkerEventArgs);
                }
            }
            // Draw data is freed whenever m_bCurrentStateChanged is set, whether the change above
            // set it or it was already set.
            if (this.m_bCurrentStateChanged)
            {
                this.FreeDrawData(false);
            }
            return result;
        }
        internal override bool SetNewParent(IChartNodeInt avwyh)
        {
            bool result = base.SetNewParent(avwyh);
            // After reparenting, a bound marker with no axis object takes the X axis at the stored
            // index. Example: index 1 with two X axes gives the second axis. An index of -1 or one
            // out of range leaves it unassigned.
            if (this.m_axisX == null && this.m_bBindToXAxis && ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(this.m_Chart, false) && this.m_Chart.m_viewXY != null && this.m_Chart.m_viewXY.m_listXAxes != null && this.m_iAssignXAxisIndex >= 0 && this.m_iAssignXAxisIndex < this.m_Chart.m_viewXY.m_listXAxes.Count)
            {
                this.m_axisX = this.m_Chart.m_viewXY.m_listXAxes[this.m_iAssignXAxisIndex];
            }
            return result;
        }
        public override string ToString()
        {
            // Always returns an empty string.
            return "";
        }
    }
}
