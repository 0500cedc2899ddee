using ElvaRo.Common.InternalEnums;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.TypeConverters;
using ElvaRo.WPF.Charting.Views.ViewXY;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using SolveYCoordAtXCoordDelegate = ElvaRo.WPF.Charting.LightningChart.SolveYCoordAtXCoordDelegate;

namespace ElvaRo.WPF.Charting.EventMarkers
{
    [Serializable]
    [Description("Event marker that can be attached to a series.")]
    [TypeConverter(typeof(GeneralTypeConverter))]
    public class SeriesEventMarker : EventMarkerCommonBase<SeriesMarkerPointShapeStyle>
    {
        [NonSerialized]
        internal float m_fTrackYCoord = 0f;

        internal SeriesEventMarkerVerticalPosition m_enumVertPosition = SeriesEventMarkerVerticalPosition.AtYValue;
        internal SeriesEventMarkerHorizontalPosition m_enumHorizPosition = SeriesEventMarkerHorizontalPosition.SnapToPoints;
        
        internal double m_dXValue = 0d;
        internal double m_dYValue = 0d;

        [NonSerialized] internal int m_iDrawCenterCursorX = -1;
        [NonSerialized] internal DrawData m_ddCursorTicks = null;
        [NonSerialized] internal DrawData m_ddCursorLine = null;
        [NonSerialized] internal bool m_bAllowFreeDragging = true;

        public SeriesEventMarker(SeriesBaseXY owner) :
          base(owner)
        {
            // Axes are copied only when an owner is given. A marker without an owner has no axes
            // until it is attached.
            if (owner != null)
            {
                m_axisX = owner.m_axisX;
                m_axisY = owner.m_axisY;
            }

            Construct();
        }

        public SeriesEventMarker()
        {
            Construct();

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DrawData.Dispose(m_ddCursorTicks);
                DrawData.Dispose(m_ddCursorLine);
            }

            base.Dispose(disposing);
        }

        public SeriesEventMarker(SeriesBaseXY owner, SeriesMarkerPointShapeStyle symbol,
             SeriesEventMarkerVerticalPosition verticalPos, double xValue, double yValue,
            EventMarkerTitle label) :
            base(owner)
        {
            if (owner != null)
            {
                m_axisX = owner.m_axisX;
                m_axisY = owner.m_axisY;
            }

            // The vertical mode is set before Construct, which picks the drag cursor from it.
            m_enumVertPosition = verticalPos;

            Construct();

            m_dXValue = xValue;
            m_dYValue = yValue;

            // A label the base created by default is disposed only when replaced by a different
            // instance. Passing the same instance keeps it alive.
            if (m_label != null && m_label != label)
            {
                m_label.Dispose();
            }

            m_label = label;

            if (m_label != null)
            {
                m_label.SetNewParent(this);
            }

            // The default symbol made by CreateSymbol is disposed when a different symbol is
            // passed. A null symbol leaves m_symbol null, and SymbolData and GetBasicShape then
            // dereference it.
            if (m_symbol != null && m_symbol != symbol)
            {
                m_symbol.Dispose();
            }

            m_symbol = symbol;

            if (m_symbol != null)
            {
                m_symbol.SetNewParent(this);
            }

            // The fields are set before the properties. The change callbacks then see equal values
            // and return early, so no events or redraw are raised.
            this.SetCurrentValue(VerticalPositionProperty, m_enumVertPosition);
            this.SetCurrentValue(XValueProperty, m_dXValue);
            this.SetCurrentValue(YValueProperty, m_dYValue);

            this.SetCurrentValue(SymbolProperty, m_symbol);
        }

        private void Construct()
        {
            m_bVisible = true;

            // Only AtYValue allows free vertical dragging; every other mode restricts the cursor
            // to horizontal movement.
            if (m_enumVertPosition == SeriesEventMarkerVerticalPosition.AtYValue)
                m_cursorDragging = MouseCursors.SizeAll;
            else
                m_cursorDragging = MouseCursors.SizeWE;


        }

        /// <summary>
        /// The cached symbol data is refreshed from the symbol on every read, so style edits take
        /// effect without invalidation. m_symbol must not be null here.
        /// </summary>
        internal override MarkerSymbolData SymbolData
        {
            get
            {
                if (m_symbolData == null)
                {
                    m_symbolData = new MarkerSymbolData();
                }

                m_symbolData.m_bAntialiasing = m_symbol.m_bAntialiasing;
                m_symbolData.m_bitmapImage = m_symbol.m_renderingBitmap;
                m_symbolData.m_iBitmapAlphaLevel = m_symbol.m_iBitmapAlphaLevel;
                m_symbolData.m_bUseImageSize = m_symbol.m_bUseImageSize;
                m_symbolData.m_color1 = m_symbol.m_color1RD;
                m_symbolData.m_color1UI = m_symbol.m_color1UI;
                m_symbolData.m_color2 = m_symbol.m_color2RD;
                m_symbolData.m_color2UI = m_symbol.m_color2UI;
                m_symbolData.m_color3 = m_symbol.m_color3RD;
                m_symbolData.m_color3UI = m_symbol.m_color3UI;
                m_symbolData.m_colorBitmapImageTint = m_symbol.m_colorBitmapImageTintRD;
                m_symbolData.m_colorBitmapImageTintUI = m_symbol.m_colorBitmapImageTintUI;
                m_symbolData.m_colorBorder = m_symbol.m_colorBorderRD;
                m_symbolData.m_colorBorderUI = m_symbol.m_colorBorderUI;
                m_symbolData.m_enumGradientFill = m_symbol.m_enumGradientFill;
                m_symbolData.m_enumLinearGradientDirection = m_symbol.m_enumLinearGradientDirection;
                m_symbolData.m_dAngle = m_symbol.m_dAngle;
                m_symbolData.m_dBodyThickness = m_symbol.m_dBodyThickness;
                m_symbolData.m_dBorderWidth = m_symbol.m_dBorderWidth;
                m_symbolData.m_dHeight = m_symbol.m_dHeight;
                m_symbolData.m_dWidth = m_symbol.m_dWidth;
                m_symbolData.m_iBitmapImageWidth = m_symbol.m_iBitmapWidth;
                m_symbolData.m_iBitmapImageHeight = m_symbol.m_iBitmapHeight;
                m_symbolData.m_enumShape = GetBasicShape();

                return m_symbolData;
            }
        }

        internal override Shape GetBasicShape()
        {
            switch (m_symbol.m_enumShape)
            {
                case SeriesMarkerPointShape.Bitmap:
                    return Shape.Bitmap;
                case SeriesMarkerPointShape.Circle:
                    return Shape.Circle;
                case SeriesMarkerPointShape.Cross:
                    return Shape.Cross;
                case SeriesMarkerPointShape.CrossAim:
                    return Shape.CrossAim;
                case SeriesMarkerPointShape.Flag:
                    return Shape.Flag;
                case SeriesMarkerPointShape.FlagLightning:
                    return Shape.FlagLightning;
                case SeriesMarkerPointShape.HollowActiveSideband:
                    return Shape.HollowActiveSideband;
                case SeriesMarkerPointShape.HollowBasic:
                    return Shape.HollowBasic;
                case SeriesMarkerPointShape.HollowBasicActive:
                    return Shape.HollowBasicActive;
                case SeriesMarkerPointShape.HollowHarmonic:
                    return Shape.HollowHarmonic;
                case SeriesMarkerPointShape.HollowSideband:
                    return Shape.HollowSideband;
                case SeriesMarkerPointShape.HollowTailed:
                    return Shape.HollowTailed;
                case SeriesMarkerPointShape.HollowTailedActive:
                    return Shape.HollowTailedActive;
                // HollowYAxis symbols draw with the basic hollow shapes; their cursor line and
                // ticks are drawn separately.
                case SeriesMarkerPointShape.HollowYAxis:
                    return Shape.HollowBasic;
                case SeriesMarkerPointShape.HollowYAxisActive:
                    return Shape.HollowBasicActive;
                case SeriesMarkerPointShape.Rectangle:
                    return Shape.Rectangle;
                case SeriesMarkerPointShape.Triangle:
                    return Shape.Triangle;
            }
            // Unlisted shapes draw as a rectangle.
            return Shape.Rectangle;
        }

        internal override bool IsSymbolFlag()
        {
            if (this.m_symbol != null)
            {
                return this.m_symbol.m_enumShape == SeriesMarkerPointShape.Flag ||
                    this.m_symbol.m_enumShape == SeriesMarkerPointShape.FlagLightning;
            }
            return false;
        }

        internal bool IsCursoredMarker()
        {
            if (this.m_symbol != null)
            {
                return this.m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxis ||
                      this.m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxisActive;
            }
            return false;
        }

        internal override float SymbolWidth()
        {
            if (this.m_symbol != null)
            {
                return (float)this.m_symbol.m_dWidth;
            }
            return 0;
        }

        internal override float SymbolHeight()
        {
            if (this.m_symbol != null)
            {
                return (float)this.m_symbol.m_dHeight;
            }
            return 0;
        }

        internal override int SymbolTextureID
        {
            get
            {
                if (this.m_symbol != null)
                {
                    return m_symbol.m_iBitmapResourceIndex;
                }
                // -1 means no symbol and so no texture. Setting the texture without a symbol is
                // ignored.
                return -1;
            }
            set
            {
                if (this.m_symbol != null)
                {
                    m_symbol.m_iBitmapResourceIndex = value;
                }
            }
        }

        /// <summary>
        /// The default symbol is a red, black and yellow 10 x 10 rectangle with a gradient
        /// direction of Right. Each field is copied into its dependency property so bindings see
        /// the defaults.
        /// </summary>
        protected override void CreateSymbol()
        {
            base.CreateSymbol();

            m_symbol = new SeriesMarkerPointShapeStyle(this);
            ChartTools.SetColorAndUpdateColorRD(ref m_symbol.m_color1UI, Colors.Red, ref m_symbol.m_color1RD);
            ChartTools.SetColorAndUpdateColorRD(ref m_symbol.m_color2UI, Colors.Black, ref m_symbol.m_color2RD);
            ChartTools.SetColorAndUpdateColorRD(ref m_symbol.m_color3UI, Colors.Yellow, ref m_symbol.m_color3RD);
            m_symbol.m_enumLinearGradientDirection = Direction.Right;
            m_symbol.m_enumShape = SeriesMarkerPointShape.Rectangle;
            m_symbol.m_dHeight = 10d;
            m_symbol.m_dWidth = 10d;

            m_symbol.SetCurrentValue(PointShapeStyleBase<SeriesMarkerPointShape>.Color1Property, m_symbol.m_color1UI);
            m_symbol.SetCurrentValue(PointShapeStyleBase<SeriesMarkerPointShape>.Color2Property, m_symbol.m_color2UI);
            m_symbol.SetCurrentValue(PointShapeStyleBase<SeriesMarkerPointShape>.Color3Property, m_symbol.m_color3UI);
            m_symbol.SetCurrentValue(PointShapeStyleBase<SeriesMarkerPointShape>.LinearGradientDirectionProperty, m_symbol.m_enumLinearGradientDirection);
            m_symbol.SetCurrentValue(PointShapeStyleBase<SeriesMarkerPointShape>.ShapeProperty, m_symbol.m_enumShape);
            m_symbol.SetCurrentValue(PointShapeStyleBase<SeriesMarkerPointShape>.HeightProperty, m_symbol.m_dHeight);
            m_symbol.SetCurrentValue(PointShapeStyleBase<SeriesMarkerPointShape>.WidthProperty, m_symbol.m_dWidth);

            SetCurrentValue(SymbolProperty, m_symbol);
        }

        internal override void FreeDrawData(bool engineChanged = false)
        {
            // The cursor line and tick geometry are released only when the rendering engine
            // changes. Otherwise they are kept for reuse.
            if (engineChanged)
            {
                DrawData.DisposeAndNull(ref m_ddCursorLine);
                DrawData.DisposeAndNull(ref m_ddCursorTicks);
            }

            base.FreeDrawData(engineChanged);
        }

        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // The event type is read once so that the MouseMove checks before and after the base
            // hit test see the same value.
            UserInteractiveDeviceEventType enumEventType = m_userInteractiveDeviceEventType;

            switch (enumEventType)
            {
                case UserInteractiveDeviceEventType.Moved:
                    // On MouseMove, free dragging is re-enabled before the hit test. It stays
                    // enabled only if the base hit test (symbol or label) succeeds. Hits found
                    // only through the cursor line or ticks below leave it false.
                    m_bAllowFreeDragging = true;
                    break;
            }

            if (base.IsPositionOver(x, y, useDIP) == true)
                return true;

            if (enumEventType == UserInteractiveDeviceEventType.Moved)
                m_bAllowFreeDragging = false;

            if (m_symbol != null && (m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxis || m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxisActive))
            {
                int iTickHalfLength = 0;

                if (m_axisY != null)
                {
                    if (m_axisY.m_majorTickStyle != null)
                        iTickHalfLength = (int)(m_axisY.m_majorTickStyle.m_iLineLength / 2f);
                }

                // The hit band is at least 2 device-independent pixels on each side, scaled to
                // physical pixels. This keeps the line grabbable when the axis has no major tick
                // style or very short ticks. For example, at 150% DPI the minimum half-width is 3
                // px.
                if (iTickHalfLength < 2 * global::ElvaRo.WPF.BindableCharting.DpiHelper.DpiXFactor)
                    iTickHalfLength = (int)(2 * global::ElvaRo.WPF.BindableCharting.DpiHelper.DpiXFactor);

                // X and Y are converted from DIP to pixels here, as m_iDrawCenterCursorX is in
                // pixels.
                if (useDIP == true) x=(int)global::ElvaRo.WPF.BindableCharting.DpiHelper.DipToPx(x, true);
                if (useDIP == true) y=(int)global::ElvaRo.WPF.BindableCharting.DpiHelper.DipToPx(y, false);

                // Hit when the pointer X is within iTickHalfLength of the drawn cursor centre, and
                // its Y is inside the Y axis active area. m_iDrawCenterCursorX is -1 until a draw
                // sets it, which keeps a fresh marker from matching near X = 0 only when the
                // half-length is 1 or less.
                if (-iTickHalfLength <= m_iDrawCenterCursorX - x && m_iDrawCenterCursorX - x <= iTickHalfLength)
                {
                    RectangleRD rectAreaY = m_axisY.m_rectAxisActiveArea;

                    if (rectAreaY.Top <= y && y <= rectAreaY.Bottom)
                        return true;
                }

                // Falls back to testing the pointer against the drawn tick geometry. This needs a
                // live chart with a rendering device.
                if (m_Chart.IsValidRef() == true && m_Chart.m_rd != null)
                {
                    return m_Chart.m_rd.IsMouseOverDrawData(m_ddCursorTicks, x, y);
                }
            }

            return false;
        }

        internal override bool InteractiveDeviceStateChanged(UserInteractiveDeviceEventArgs eventArgs,
           UserInteractiveDeviceEventType eventType, PositionOverStatus overStatus, bool dontAllowCursorChange
           , bool isOutsideGraphArea, bool isCursorInsideResizingMargin)
        {
            // The position is captured before any drag handling. It is compared after
            // UpdatePositionFromDraggedPosition to decide whether PositionChanged fires.
            double dOldXValue = this.m_dXValue, dOldYValue = this.m_dYValue;

            if (m_Parent == null) return false;

            bool bCancelDraw = base.InteractiveDeviceStateChanged(eventArgs, eventType, overStatus, dontAllowCursorChange
                , isOutsideGraphArea, isCursorInsideResizingMargin);
            SeriesBaseXY owner = (m_Parent as SeriesBaseXY);
            
            // Without both owner axes no value conversion is possible, so the drag is ignored. The
            // base result is discarded and false is returned.
            if (owner.m_axisX == null || owner.m_axisY == null)
                return false;

            // The axes are re-read from the owner on every event, so a series moved to other axes
            // is followed.
            m_axisX = owner.m_axisX;
            m_axisY = owner.m_axisY;

            // A press that starts a drag on a HollowYAxis marker drops the grab offset. The marker
            // then jumps to the pointer instead of keeping the distance from where it was grabbed.
            // The X offset is cleared only in AtXValue mode; the Y offset is always cleared.
            if (m_enumPrevState == InteractionState.Selecting               //Mouse pressed
                && m_interactionState == InteractionState.Drag
                && IsCursoredMarker())
            {
                if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue)
                    m_iDraggedOffsetStartX = 0;                     //User pressed mouse onto marker and cursed marker, so marker is located correctly
                m_iDraggedOffsetStartY = 0;                     
            }

            if (m_interactionState == InteractionState.Drag)
            {
                int iMarkerX, iMarkerY;

                CalculateDraggedLocation(out iMarkerX, out iMarkerY);

                double dXValue;

                m_axisX.CoordToValuePx(iMarkerX, out dXValue, m_bClipInsideGraph);

                double dYValue;

                m_axisY.CoordToValueNonDPI(iMarkerY, out dYValue);

                m_pointMouseMoveValuePosition.m_X = dXValue;
                m_pointMouseMoveValuePosition.m_Y = dYValue;


                int iPage = 0;

                AxisRange axisRangeCurrent = null;

                // In sweeping scroll mode the pixel X can lie on either sweep page. The page index
                // selects which visible range is searched.
                if (m_axisX.m_enumScrollMode == XAxisScrollMode.Sweeping)
                {
                    iPage = m_axisX.GetRangeIndexAt(iMarkerX);
                }

                // If no range covers the pixel, the first visible range of that page is used. If
                // the page has no ranges at all, axisRangeCurrent stays null and the drag step is
                // skipped.
                if (m_axisX.FindSegmentAtCoord(iMarkerX, iPage, out axisRangeCurrent) == false)
                {
                    if (iPage == 0 && 0 < m_axisX.m_segments.ListVisibleRangePage0.Count)
                        axisRangeCurrent = m_axisX.m_segments.ListVisibleRangePage0[0];
                    else if (iPage == 1 && 0 < m_axisX.m_segments.ListVisibleRangePage1.Count)
                        axisRangeCurrent = m_axisX.m_segments.ListVisibleRangePage1[0];
                }

                if (axisRangeCurrent == null)
                {
                    // A repaint is requested only when the interaction state changed, such as
                    // entering or leaving Drag.
                    m_bCurrentStateChanged |= (m_enumPrevState != m_interactionState);
                    return bCancelDraw;
                }

                double dXAxisMin = axisRangeCurrent.Minimum;
                double dXAxisMax = axisRangeCurrent.Maximum;

                UpdatePositionFromDraggedPosition(dXAxisMin, dXAxisMax);

                // Equals is used so that NaN compares equal to NaN and does not raise
                // PositionChanged on every move.
                if (m_dXValue.Equals(dOldXValue) == false || m_dYValue.Equals(dOldYValue) == false)
                {     
                    if (m_bVisible == true)
                    {
                        uint uiRefreshDraw = 0;
                        bool bCancelDisplay = false;

                        // Handlers may set CancelRendering. The change is still kept, but no
                        // refresh is requested from this branch.
                        if (this.PositionChanged != null)
                        {
                            PositionChangedSeriesEventMarkerEventArgs args = new PositionChangedSeriesEventMarkerEventArgs();
                            args.CancelRendering = bCancelDisplay;
                            args.Marker = this;
                            args.X = m_dXValue;
                            args.Y = m_dYValue;

                            PositionChanged(this, args);

                            bCancelDisplay = args.CancelRendering;
                        }

                        if (bCancelDisplay == true) uiRefreshDraw |= 32768u;

                        m_bCurrentStateChanged |= !bCancelDisplay;

                        // While dragging, a refresh is forced even if a handler cancelled
                        // rendering, so the marker follows the pointer.
                        if (m_interactionState == InteractionState.Drag)
                        {
                            m_bCurrentStateChanged = true;
                        }
                    }
                    else
                    {
                        m_bCurrentStateChanged |= (m_enumPrevState != m_interactionState);
                    }
                }
                else
                {
                    m_bCurrentStateChanged |= (m_enumPrevState != m_interactionState);
                }
            }

            return bCancelDraw;
        }


        /// <summary>
        /// Applies the value under the pointer to the position. AtXValue and AtYValue take the
        /// pointer value directly. SnapToPoints and TrackSeries replace X and/or Y with the nearest
        /// data point of the owner. Dependency properties are updated only for coordinates that
        /// actually changed, so XValueChanged and YValueChanged are not re-entered needlessly.
        /// </summary>
        private void UpdatePositionFromDraggedPosition(double xAxisMin, double xAxisMax)
        {
            double oldx = m_dXValue;
            double oldy = m_dYValue;

            if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue)
            {
                m_dXValue = m_pointMouseMoveValuePosition.m_X;
            }

            if (m_enumVertPosition == SeriesEventMarkerVerticalPosition.AtYValue)
            {
                m_dYValue = m_pointMouseMoveValuePosition.m_Y;
            }

            // Snapping runs if either axis needs the series. A coordinate set to a free mode keeps
            // the pointer value because each assignment below checks its own mode.
            if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints ||
                m_enumVertPosition == SeriesEventMarkerVerticalPosition.TrackSeries)
            {
                if (m_Parent is FreeformPointLineSeries)
                {
                    FreeformPointLineSeries ls = m_Parent as FreeformPointLineSeries;
                    LineSeriesCoordinateSolveResult res = SolveNearestDataPointOfFreeformPointLineSeries(xAxisMin, xAxisMax,
                        ls, (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue));

                    if (res.SolveStatus == LineSeriesSolveStatus.OK)
                    {
                        // MinIndex indexes whichever point array matches m_pointsType, so the two
                        // arrays must not be mixed.
                        if (ls.m_pointsType == PointsType.Points)
                        {
                            if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints)
                                m_dXValue = ls.m_aPoints[res.MinIndex].X;
                            if (m_enumVertPosition == SeriesEventMarkerVerticalPosition.TrackSeries)
                                m_dYValue = ls.m_aPoints[res.MinIndex].Y;
                        }
                        else //POINTSWITHERRORS
                        {
                            if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints)
                                m_dXValue = ls.m_aPointsWithErrors[res.MinIndex].X;
                            if (m_enumVertPosition == SeriesEventMarkerVerticalPosition.TrackSeries)
                                m_dYValue = ls.m_aPointsWithErrors[res.MinIndex].Y;
                        }
                    }
                }
                else if (m_Parent is LiteFreeformLineSeries)
                {
                    LiteFreeformLineSeries ls = m_Parent as LiteFreeformLineSeries;
                    LineSeriesCoordinateSolveResult res = SolveNearestDataPointOfLiteFreeformLineSeries(xAxisMin, xAxisMax,
                        ls, (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue));

                    if (res.SolveStatus == LineSeriesSolveStatus.OK)
                    {
                        if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints)
                            m_dXValue = ls[res.MinIndex].m_X;
                        if (m_enumVertPosition == SeriesEventMarkerVerticalPosition.TrackSeries)
                            m_dYValue = ls[res.MinIndex].m_Y;
                    }
                }
                else if (m_Parent is IDataReader)
                {
                    int iSolveIndex = -1;

                    IDataReader readerOwner;

                    readerOwner = (m_Parent as IDataReader);

                    if (m_Parent is SampleDataSeries)
                    {
                        SampleDataSeries sampleDataSeries = (m_Parent as SampleDataSeries);

                        // GetSampleIndex is followed by a comparison with the next sample. It moves
                        // to index + 1 when that sample's X is strictly closer. For example,
                        // pointer 2.6 with samples at 2 and 3 gives 3; a tie at 2.5 keeps the
                        // lower index.
                        iSolveIndex = sampleDataSeries.GetSampleIndex(m_pointMouseMoveValuePosition.m_X);

                        // The neighbour check is skipped for the last sample, so index + 1 stays
                        // within m_iActualPointCount.
                        if (iSolveIndex + 1 < sampleDataSeries.m_iSampleCount)
                        {
                            double y1, y2;

                            y1 = readerOwner.getX(iSolveIndex + 1);
                            y2 = readerOwner.getX(iSolveIndex);
                            
                            if (Math.Abs(m_pointMouseMoveValuePosition.m_X - y1) < Math.Abs((m_pointMouseMoveValuePosition.m_X - y2)))
                                iSolveIndex++;
                        }
                    }
                    else
                    {
                        iSolveIndex = SeriesBaseXY.GetNearestIndex(readerOwner, m_pointMouseMoveValuePosition.m_X, readerOwner.getPointCount());
                    }

                    // A negative index means no point was found. The position then stays at the
                    // pointer values set above.
                    if (0 <= iSolveIndex)
                    {
                        if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints)
                            m_dXValue = readerOwner.getX(iSolveIndex);

                        if (m_enumVertPosition == SeriesEventMarkerVerticalPosition.TrackSeries)
                            m_dYValue = readerOwner.getY(iSolveIndex);
                    }
                }
            }

            if (oldx != m_dXValue)
                this.SetCurrentValue(XValueProperty, m_dXValue);

            if (oldy != m_dYValue)
                this.SetCurrentValue(YValueProperty, m_dYValue);
        }

        /// <summary>
        /// Finds the data point of a freeform series nearest to the marker in screen coordinates.
        /// While dragging, the pointer value is used; otherwise the stored X/Y is used. The result
        /// starts as NoPointsFound with MinIndex -1, so callers must check SolveStatus before using
        /// MinIndex.
        /// </summary>
        private LineSeriesCoordinateSolveResult SolveNearestDataPointOfFreeformPointLineSeries(double xAxisMin, double xAxisMax,
            FreeformPointLineSeries ls,  bool interpolateY)
        {
            LineSeriesCoordinateSolveResult res = new LineSeriesCoordinateSolveResult();

            res.CoordBottom = res.CoordTop = Single.MinValue;
            res.MinIndex = -1;
            res.NearestX = Single.MinValue;
            res.PointCount = 0;
            res.SolveStatus = LineSeriesSolveStatus.NoPointsFound;

            double nvalx = Double.MinValue, nvaly = Double.MinValue;
            int iIndex = -1;

            int ix, iy;

            if (m_bDraggedByUser)
            {
                // If the pointer value is NaN (not yet resolved), the raw pixel location
                // (mouse-down plus move offset) is used instead.
                if (!ChartTools.IsNaN(m_pointMouseMoveValuePosition.m_X) && !ChartTools.IsNaN(m_pointMouseMoveValuePosition.m_Y))
                {
                    ix = (int)ls.m_axisX.ValueToCoordPx(m_pointMouseMoveValuePosition.m_X, xAxisMin, xAxisMax);
                    // Y uses the DPI-aware conversion while X uses the non-DPI one, so the two
                    // coordinates given to the solver may differ in scale on high-DPI displays.
                    iy = (int)ls.m_axisY.ValueToCoord(m_pointMouseMoveValuePosition.m_Y);
                }
                else
                {
                    ix = m_iSelectingMouseX + m_itemDragOffsetX;
                    iy = m_iSelectingMouseY + m_itemDragOffsetY;
                }
            }
            else
            {
                ix = (int)ls.m_axisX.ValueToCoordPx(m_dXValue, xAxisMin, xAxisMax);
                iy = (int)ls.m_axisY.ValueToCoord(m_dYValue);
            }

            if (ls.SolveNearestDataPointByCoordInternal(ix, iy, out nvalx, out nvaly, out iIndex, false, interpolateY))
            {
                // CoordTop and CoordBottom are both set to the single point's Y. A freeform point
                // has no vertical extent.
                res.CoordBottom = res.CoordTop = ls.m_axisY.ValueToCoord(nvaly);
                res.MinIndex = iIndex;
                res.NearestX = ls.m_axisX.ValueToCoordPx(nvalx, xAxisMin, xAxisMax);
                // PointCount 1 marks a usable single-point result.
                res.PointCount = 1;
                res.SolveStatus = LineSeriesSolveStatus.OK;
            }

            return res;
        }

        /// <summary>
        /// The same nearest-point search as above, for the lite freeform series using its sample
        /// solver. interpolateY is accepted but not passed on.
        /// </summary>
        private LineSeriesCoordinateSolveResult SolveNearestDataPointOfLiteFreeformLineSeries(double xAxisMin, double xAxisMax,
            LiteFreeformLineSeries ls, bool interpolateY)
        {
            LineSeriesCoordinateSolveResult res = new LineSeriesCoordinateSolveResult();

            res.CoordBottom = res.CoordTop = Single.MinValue;
            res.MinIndex = -1;
            res.NearestX = Single.MinValue;
            res.PointCount = 0;
            res.SolveStatus = LineSeriesSolveStatus.NoPointsFound;

            double nvalx = Double.MinValue, nvaly = Double.MinValue;
            int iIndex = -1;

            int ix, iy;

            if (m_bDraggedByUser)
            {
                if (!ChartTools.IsNaN(m_pointMouseMoveValuePosition.m_X) && !ChartTools.IsNaN(m_pointMouseMoveValuePosition.m_Y))
                {
                    ix = (int)ls.m_axisX.ValueToCoordPx(m_pointMouseMoveValuePosition.m_X, xAxisMin, xAxisMax);
                    iy = (int)ls.m_axisY.ValueToCoord(m_pointMouseMoveValuePosition.m_Y);
                }
                else
                {
                    ix = m_iSelectingMouseX + m_itemDragOffsetX;
                    iy = m_iSelectingMouseY + m_itemDragOffsetY;
                }
            }
            else
            {
                ix = (int)ls.m_axisX.ValueToCoordPx(m_dXValue, xAxisMin, xAxisMax);
                iy = (int)ls.m_axisY.ValueToCoord(m_dYValue);
            }

            if (ls.SolveNearestSampleByCoord(ix, iy, out nvalx, out nvaly, out iIndex))
            {
                res.CoordBottom = res.CoordTop = ls.m_axisY.ValueToCoord(nvaly);
                res.MinIndex = iIndex;
                res.NearestX = ls.m_axisX.ValueToCoordPx(nvalx, xAxisMin, xAxisMax);
                res.PointCount = 1;
                res.SolveStatus = LineSeriesSolveStatus.OK;
            }

            return res;
        }

        /// <summary>
        /// While dragging, the marker pixel is the press point plus the grab offset plus the
        /// movement since the press. Otherwise it is the stored values converted to pixels.
        /// </summary>
        internal void CalculateDraggedLocation(out int iMarkerX, out int iMarkerY)
        {
            if (m_bDraggedByUser)
            {
                iMarkerX = m_iSelectingMouseX + m_iDraggedOffsetStartX + m_itemDragOffsetX;
                iMarkerY = m_iSelectingMouseY + m_iDraggedOffsetStartY + m_itemDragOffsetY;
            }
            else
            {
                iMarkerX = (int)m_axisX.ValueToCoordPx(m_dXValue);
                iMarkerY = (int)m_axisY.ValueToCoordNonDPI(m_dYValue);
            }         
        }

        /// <summary>
        /// Converts a drag pixel, shifted by the grab offset, into axis values stored as the
        /// pointer value position. X clipping is done by CoordToValueNonDPI. Y is clamped here to
        /// the view's top and bottom margins when clipping is on. For example, with a 600 px
        /// client, a 40 px bottom margin and y = 590, Y becomes 560.
        /// </summary>
        protected override void SetItemDragPosition(int x, int y, bool FinalPosition)
        {
            if (m_Chart.IsValidRef() == true && m_Chart.m_viewXY != null)
            {
                AxisX axisX = m_axisX;
                AxisY axisY = m_axisY;

                // Axes missing on the marker are taken from the owner series. Nothing happens if
                // the owner has none either.
                if (m_axisX == null || m_axisY == null)
                {
                    //check if series
                    if (m_Parent is SeriesBaseXY)
                    {
                        SeriesBaseXY serOwner = m_Parent as SeriesBaseXY;

                        axisX = m_axisX = serOwner.m_axisX;
                        axisY = m_axisY = serOwner.m_axisY;

                        if (axisX == null || axisY == null)
                            return;
                    }
                }
                
                if (axisX != null && axisY != null)
                {
                    double dXValue;

                    axisX.CoordToValuePx(x + m_iDraggedOffsetStartX, out dXValue, m_bClipInsideGraph);

                    int iCoordY = y + m_iDraggedOffsetStartY;                

                    if (m_bClipInsideGraph == true)
                    {
                        if (iCoordY < m_Chart.m_viewXY.m_iMarginTop)
                        {
                            iCoordY = m_Chart.m_viewXY.m_iMarginTop;
                        }
                        else if (m_Chart.rbixc - m_Chart.m_viewXY.m_iMarginBottom < iCoordY)
                        {
                            iCoordY = m_Chart.rbixc - m_Chart.m_viewXY.m_iMarginBottom;
                        }
                    }

                    double dYValue;

                    axisY.CoordToValueNonDPI(iCoordY, out dYValue);

                    m_pointMouseMoveValuePosition = new PointDouble2D(dXValue, dYValue);
                }
            }
        }

        public new SeriesBaseXY GetOwnerSeries()
        {
            return (SeriesBaseXY)m_Parent;
        }

        /// <summary>
        /// Computes the drawing location for this marker on series ls. It returns false when the
        /// marker should not be drawn: a different X axis, hidden, NaN position, or X outside the
        /// current range. On true, fX/yLow (and yHigh for high-low series) hold pixel coordinates
        /// including m_offset. Drawing also updates m_pointMouseMoveValuePosition so the next drag
        /// starts from the drawn place.
        /// </summary>
        internal bool CalculateLocation(SolveYCoordAtXCoordDelegate solveYCoordAtXCoord,
            ViewXY viewXY, SeriesBaseXY ls, AxisX axisX, double xAxisMin,
            double xAxisMax, int sweepPageIndex, int pageCount, int graphWidth, float leftEdge,
            float rightEdge, float segmentTop, float segmentHeight, double xFactor, double logMin, double logMax,
            bool bPointsAddedSinceCursorResolverFullUpdate, ref bool raiseErrorOnTrackingWithInvalidResolverData,
            ref bool raiseTrackSeriesNotSupportedOnThisSeries,
            out bool renderHighLowExtraMarker, out float fX, out float yLow, out float yHigh)
        {
            renderHighLowExtraMarker = false;
            fX = yLow = yHigh = Single.MinValue;

            if (ls.m_axisX != axisX)
                return false;

            if (!this.m_bVisible)
                return false;

            // A NaN Y blocks drawing only in AtYValue mode. Other modes derive Y from the series
            // or the axis area.
            if (Double.IsNaN(this.m_dXValue) || (m_enumVertPosition == SeriesEventMarkerVerticalPosition.AtYValue && Double.IsNaN(this.m_dYValue)))
                return false;

            if (AxisX.IsValueInPrimarySegment(axisX, sweepPageIndex, m_dXValue, m_bClipInsideGraph) == false)
                return false;

            m_axisX = ls.m_axisX;
            m_axisY = ls.m_axisY;

            LineSeriesCoordinateSolveResult resCoordAtXPos = new LineSeriesCoordinateSolveResult();

            resCoordAtXPos.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
            resCoordAtXPos.CoordTop = Single.MinValue;
            resCoordAtXPos.CoordBottom = Single.MinValue;
            resCoordAtXPos.NearestX = Single.MinValue;

            bool SnapToSeriesX = false;

            // Snapped X is resolved from the nearest point's pixel, so the marker sits exactly on
            // a sample.
            if (this.m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints)
            {
                double nearestPointX = 0;

                if (m_Parent is FreeformPointLineSeries)
                {
                    FreeformPointLineSeries ffls = m_Parent as FreeformPointLineSeries;

                    resCoordAtXPos = SolveNearestDataPointOfFreeformPointLineSeries(xAxisMin, xAxisMax,
                        ffls, false);
                }
                else if (m_Parent is LiteFreeformLineSeries)
                {
                    LiteFreeformLineSeries ffls = m_Parent as LiteFreeformLineSeries;

                    resCoordAtXPos = SolveNearestDataPointOfLiteFreeformLineSeries(xAxisMin, xAxisMax,
                        ffls, false);
                }
                else
                {
                    int iIndex = 0;

                    resCoordAtXPos = new LineSeriesCoordinateSolveResult();

                    if (m_Parent is IDataReader)
                    {
                        IDataReader reader = (m_Parent as IDataReader);

                        if (m_Parent is SampleDataSeries)
                        {
                            SampleDataSeries sampleDataSeries = (m_Parent as SampleDataSeries);

                            iIndex = sampleDataSeries.GetSampleIndex(m_dXValue);

                            // Picks the closer of the GetSampleIndex sample and the next one, as in
                            // the drag path. The upper bound check keeps index + 1 valid.
                            if (iIndex + 1 < sampleDataSeries.m_iSampleCount)
                            {
                                double y1, y2;

                                y1 = reader.getX(iIndex + 1);
                                y2 = reader.getX(iIndex);

                                if (Math.Abs(m_dXValue - y1) < Math.Abs((m_dXValue - y2)))
                                    iIndex++;
                            }
                        }
                        else
                        {
                            iIndex = SeriesBaseXY.GetNearestIndex(reader, m_dXValue, reader.getPointCount());
                        }

                        if (0 <= iIndex)
                        {
                            nearestPointX = reader.getX(iIndex);

                            //find corresponding Y points
                            resCoordAtXPos.CoordTop = resCoordAtXPos.CoordBottom = m_axisY.ValueToCoordNonDPI(reader.getY(iIndex));
                        }
                        else
                        {
                            resCoordAtXPos.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
                        }
                    }

                    if (0 <= iIndex)
                    {
                        resCoordAtXPos.MinIndex = iIndex;
                        resCoordAtXPos.NearestX = axisX.ValueToCoordPx(nearestPointX, xAxisMin, xAxisMax);
                        // PointCount must be non-zero for the result to count as found; its exact
                        // value is not used.
                        resCoordAtXPos.PointCount = 1; //There has to be !=0, doesn't matter what
                        resCoordAtXPos.SolveStatus = LineSeriesSolveStatus.OK;
                    }
                    else
                    {
                        return false;
                    }
                }

                // The snapped pixel is used only in a single, non-sweeping page. Otherwise X is
                // recomputed from the stored value for the given sweep page.
                if (resCoordAtXPos.SolveStatus == LineSeriesSolveStatus.OK && sweepPageIndex == 0 && pageCount == 1)
                {
                    fX = resCoordAtXPos.NearestX;

                    // With clipping, a marker is drawn when its pixel lies within the edges
                    // (non-scrolling axis), or when any part of a symbol of width w overlaps them.
                    // For example, w = 10 at fX = rightEdge + 4 is still drawn because fX - 5 <=
                    // rightEdge.
                    if (m_bClipInsideGraph == false ||
                       (axisX.m_enumScrollMode == XAxisScrollMode.None && leftEdge <= fX && fX < rightEdge) ||
                       (leftEdge <= fX + SymbolData.m_dWidth / 2.0 && fX - SymbolData.m_dWidth / 2.0 <= rightEdge))
                    {
                        if (m_bDraggedByUser == true)
                        {
                            // While dragging, the pointer X is set to the snapped sample so the
                            // next move starts from the data point.
                            if (m_Parent is FreeformPointLineSeries)
                            {
                                FreeformPointLineSeries ffls = m_Parent as FreeformPointLineSeries;

                                if (ffls.m_pointsType == PointsType.Points)
                                    m_pointMouseMoveValuePosition.m_X = ffls.m_aPoints[resCoordAtXPos.MinIndex].X;
                                else
                                    m_pointMouseMoveValuePosition.m_X = ffls.m_aPointsWithErrors[resCoordAtXPos.MinIndex].X;
                            }
                            else
                            {
                                m_pointMouseMoveValuePosition.m_X = nearestPointX;
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    fX = (float)axisX.ValueToCoordInSegment(xAxisMin, logMin, logMax, m_dXValue,
                        xFactor, graphWidth, leftEdge, rightEdge);
                }
            }
            else
            {
                fX = (float)axisX.ValueToCoordInSegment(xAxisMin, logMin, logMax, m_dXValue,
                    xFactor, graphWidth, leftEdge, rightEdge);
            }

            // Trackable series can solve Y at any X through the solveYCoordAtXCoord callback.
            // Freeform series use their own nearest-point solvers.
            bool IsTrackableMarker = ls is ITrackable;
            bool IsHighLowSeries = ls is HighLowSeriesBase;
        
            switch (this.m_enumVertPosition)
            {  
                case SeriesEventMarkerVerticalPosition.TrackSeries: //track target series
                    {
                        if (ls is FreeformPointLineSeries)
                        {
                            FreeformPointLineSeries ffls = ls as FreeformPointLineSeries;

                            // Y is interpolated only in AtXValue mode with a visible line and a
                            // HollowYAxis symbol. Otherwise the nearest sample's Y is used.
                            bool highQuality = (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue)
                                && ffls.m_bLineVisible
                                && m_symbol != null
                                && (m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxis
                                || m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxisActive);

                            // The solver runs again only if the snap step did not already produce
                            // a result.
                            if (resCoordAtXPos.SolveStatus != LineSeriesSolveStatus.OK)
                                resCoordAtXPos = SolveNearestDataPointOfFreeformPointLineSeries(xAxisMin, xAxisMax,
                                    ffls, highQuality);

                            if (resCoordAtXPos.SolveStatus == LineSeriesSolveStatus.OK)
                            {
                                if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints)
                                    fX = resCoordAtXPos.NearestX;
                                yLow = resCoordAtXPos.CoordTop;
                            }
                        }
                        else if (ls is LiteFreeformLineSeries)
                        {
                            LiteFreeformLineSeries ffls = ls as LiteFreeformLineSeries;

                            bool highQuality = (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue)
                                && ffls.m_bVisible
                                && m_symbol != null
                                && (m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxis
                                || m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxisActive);

                            if (resCoordAtXPos.SolveStatus != LineSeriesSolveStatus.OK)
                                resCoordAtXPos = SolveNearestDataPointOfLiteFreeformLineSeries(xAxisMin, xAxisMax,
                                    ffls, highQuality);

                            if (resCoordAtXPos.SolveStatus == LineSeriesSolveStatus.OK)
                            {
                                if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints)
                                    fX = resCoordAtXPos.NearestX;
                                yLow = resCoordAtXPos.CoordTop;
                            }
                        }
                        else if (IsTrackableMarker)
                        {
                            //ls is trackable
                            //calc Y points
                            if (m_bClipInsideGraph == false ||
                                (m_dXValue >= xAxisMin && m_dXValue <= xAxisMax))
                            {
                                // SnapToSeriesX is never set to true in this method, so the
                                // callback always runs here.
                                if (!SnapToSeriesX)
                                    resCoordAtXPos = solveYCoordAtXCoord(fX, sweepPageIndex, -1);

                                if (resCoordAtXPos.SolveStatus == LineSeriesSolveStatus.OK)
                                {
                                    // High-low series use the top coordinate; other trackable
                                    // series use the midpoint of the solved span.
                                    if (IsHighLowSeries)
                                        yLow = resCoordAtXPos.CoordTop;
                                    else
                                        yLow = (resCoordAtXPos.CoordTop + resCoordAtXPos.CoordBottom) / 2;

                                    // The last tracked Y is remembered so a clipped marker outside
                                    // the X range keeps its previous height.
                                    m_fTrackYCoord = yLow;
                                }
                            }
                            else
                            {
                                yLow = m_fTrackYCoord;
                            }

                            // Reported to the caller to signal that points were added after the
                            // last full resolver update, so the tracked Y may be stale.
                            if (bPointsAddedSinceCursorResolverFullUpdate)
                            {
                                raiseErrorOnTrackingWithInvalidResolverData = true;
                            }
                        }
                        else
                        {
                            // Unsupported series put the marker at pixel (0, 0) and set a flag for
                            // the caller to report.
                            yLow = yHigh = 0; //Too bad, series not supported
                            fX = 0;
                            raiseTrackSeriesNotSupportedOnThisSeries = true;
                        }


                        // A HollowYAxis marker on a point-line series is moved onto the line
                        // itself. High-low series give a separate high and low coordinate.
                        if ((ls is PointLineSeriesBase) && IsCursoredMarker()
                            )
                        {
                            if (resCoordAtXPos.SolveStatus != LineSeriesSolveStatus.OK &&
                                !(ls is FreeformPointLineSeries))
                            {
                                resCoordAtXPos = solveYCoordAtXCoord(fX, sweepPageIndex, -1);
                            }


                            if (resCoordAtXPos.SolveStatus == LineSeriesSolveStatus.OK)
                            {
                                float nearestPointX;
                                nearestPointX = m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints ? resCoordAtXPos.NearestX : fX;

                                fX = nearestPointX;
                                float fX2 = nearestPointX;

                                if (ls is HighLowSeriesBase)
                                {
                                    (ls as HighLowSeriesBase).rbnle(
                                        ref fX2,
                                        resCoordAtXPos,
                                        true,
                                        ref yLow,
                                        ref yHigh,
                                        xAxisMin,
                                        xAxisMax
                                        );
                                    // True only when the high and low coordinates differ. The
                                    // caller then draws a second marker.
                                    renderHighLowExtraMarker = (yHigh != yLow);
                                }
                                else if (ls is FreeformPointLineSeries)
                                {
                                    yLow = resCoordAtXPos.CoordBottom;
                                }
                                else
                                {
                                    yLow = ls.GetDownBelowMouseX(ref fX2, false, resCoordAtXPos,
                                        new DigitalLineSeriesCoordinateSolveResult(), m_enumVertPosition == SeriesEventMarkerVerticalPosition.TrackSeries,
                                    xAxisMin, xAxisMax);
                                }
                            }
                        }

                        break;
                    }
                case SeriesEventMarkerVerticalPosition.AtYValue:
                    {
                        // AtYValue and ZeroLevel use the marker's own Y axis. The YAxis* modes use
                        // the pixel segment given by the caller.
                        yLow = m_axisY.ValueToCoordNonDPI(m_dYValue);
                        break;
                    }

                case SeriesEventMarkerVerticalPosition.ZeroLevel:
                    {
                        yLow = m_axisY.ValueToCoordNonDPI(0);
                        break;
                    }

                case SeriesEventMarkerVerticalPosition.YAxisTop:
                    {
                        yLow = segmentTop;
                        break;
                    }

                case SeriesEventMarkerVerticalPosition.YAxisCenter:
                    {
                        yLow = segmentTop + segmentHeight / 2;
                        break;
                    }

                case SeriesEventMarkerVerticalPosition.YAxisBottom:
                    {
                        yLow = segmentTop + segmentHeight;
                        break;
                    }

                //Default case
                default:
                    {
                        yLow = segmentTop + segmentHeight / 2;
                        break;
                    }
            }

            // During a drag, Y follows the pointer unless the series itself supplies Y (trackable
            // or freeform) in a tracking mode.
            if (m_bDraggedByUser)
            {
                if (!IsTrackableMarker && !(ls is FreeformPointLineSeries)
                    || m_enumVertPosition == SeriesEventMarkerVerticalPosition.AtYValue)
                {
                    yLow = m_axisY.ValueToCoordNonDPI(m_pointMouseMoveValuePosition.m_Y);
                }
            }
            else
            {
                double dXValue;

                axisX.CoordToValuePx((int)fX, out dXValue, m_bClipInsideGraph);

                double dYValue;

                m_axisY.CoordToValueNonDPI(yLow, out dYValue);

                m_pointMouseMoveValuePosition = new PointDouble2D(dXValue, dYValue);
            }

            // The offset is applied last. The stored value positions above stay free of it.
            if (m_offset != null)
            {
                fX += m_offset.m_iX;
                yLow += m_offset.m_iY;
                yHigh += m_offset.m_iY;
            }

            // The pending refresh request is cleared once a location has been produced.
            m_bCurrentStateChanged = false;

            return true;

        }

        public override string ToString()
        {
            return "";
        }

        #region Dependency Properties
        [Description("Event marker X or Y value has been changed.")]
        public event PositionChangedEventHandler PositionChanged;

        /// <summary>The delegate to use for handlers that receive the PositionChanged event.</summary>
        [Description("The delegate to use for handlers that receive the PositionChanged event.")]
        public delegate void PositionChangedEventHandler(object sender, PositionChangedSeriesEventMarkerEventArgs e);


        internal static void VerticalPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeriesEventMarker marker = (SeriesEventMarker)d;
            SeriesEventMarkerVerticalPosition enumValue = (SeriesEventMarkerVerticalPosition)e.NewValue;

            // The callback exits when the field already matches. This avoids re-running side
            // effects when the constructor pushes its field values into the properties.
            if (marker.m_enumVertPosition == enumValue) return;

            // TrackSeries on a series that is neither trackable nor freeform is refused with a
            // chart warning. The field keeps its old mode while the dependency property still
            // holds the new value.
            if (marker.m_Parent != null && !(marker.m_Parent is ITrackable) && !(marker.m_Parent is FreeformPointLineSeries) && enumValue == SeriesEventMarkerVerticalPosition.TrackSeries)
            {
                if (marker.m_Chart.IsValidRef() == true)
                {
                    marker.m_Chart.OnChartMessage(MessageSeverity.Warning, MessageType.InvalidPropertySetting,
                        marker, "Series is not trackable", "", true);
                }
            }
            else
            {
                marker.m_enumVertPosition = enumValue;

                if (marker.m_enumVertPosition == SeriesEventMarkerVerticalPosition.AtYValue)
                {
                    // In a drag, switching to AtYValue resets the pointer position to the stored
                    // values, so Y does not jump to a stale drag value.
                    if (marker.m_bDraggedByUser)
                    {
                        marker.m_pointMouseMoveValuePosition = new PointDouble2D(marker.m_dXValue, marker.m_dYValue);
                    }

                    // Free Y dragging uses the move-all cursor; other modes allow only horizontal
                    // movement.
                    marker.m_cursorDragging = MouseCursors.SizeAll;
                }
                else
                {
                    marker.m_cursorDragging = MouseCursors.SizeWE;
                }

                marker.SetProperty(0);
            }
        }

        public static readonly DependencyProperty VerticalPositionProperty =
            DependencyProperty.Register("VerticalPosition", typeof(SeriesEventMarkerVerticalPosition), typeof(SeriesEventMarker),
            new PropertyMetadata(SeriesEventMarkerVerticalPosition.AtYValue, VerticalPositionChanged));

        internal static void HorizontalPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeriesEventMarker marker = (SeriesEventMarker)d;
            SeriesEventMarkerHorizontalPosition enumValue = (SeriesEventMarkerHorizontalPosition)e.NewValue;

            if (marker.m_enumHorizPosition == enumValue) return;

            marker.m_enumHorizPosition = enumValue;

            // In a drag, switching to AtXValue resets the pointer position to the stored values,
            // as in the vertical case.
            if (marker.m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue)
            {
                if (marker.m_bDraggedByUser)
                {
                    marker.m_pointMouseMoveValuePosition = new PointDouble2D(marker.m_dXValue, marker.m_dYValue);
                }

                marker.m_cursorDragging = MouseCursors.SizeAll;
            }
            else
            {
                marker.m_cursorDragging = MouseCursors.SizeWE;
            }

            marker.SetProperty(0);
        }

        public static readonly DependencyProperty HorizontalPositionProperty =
            DependencyProperty.Register("HorizontalPosition", typeof(SeriesEventMarkerHorizontalPosition), typeof(SeriesEventMarker),
            new PropertyMetadata(SeriesEventMarkerHorizontalPosition.SnapToPoints, HorizontalPositionChanged));

        internal static void XValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeriesEventMarker marker = (SeriesEventMarker)d;
            double value = (double)e.NewValue;

            // Even when the value is unchanged, a drag resyncs the pointer X. This covers snapping
            // that wrote the field before SetCurrentValue.
            if ((marker.m_dXValue.Equals(value)))
            {
                if (marker.m_bDraggedByUser)
                {
                    marker.m_pointMouseMoveValuePosition.m_X = marker.m_dXValue;
                }

                return;
            }

            marker.m_dXValue = value;

            if (marker.m_bDraggedByUser)
            {
                marker.m_pointMouseMoveValuePosition.m_X = marker.m_dXValue;
            }

            uint uiRefreshDraw = 0;
            bool bCancelDisplay = false;

            // PositionChanged fires only while attached to a chart, so values set during
            // construction raise no events.
            if (marker.PositionChanged != null && marker.m_Chart != null)
            {
                PositionChangedSeriesEventMarkerEventArgs args = new PositionChangedSeriesEventMarkerEventArgs();
                args.CancelRendering = bCancelDisplay;
                args.Marker = marker;
                args.X = marker.m_dXValue;
                args.Y = marker.m_dYValue;

                marker.PositionChanged(marker, args);

                bCancelDisplay = args.CancelRendering;
            }

            if (bCancelDisplay == true) uiRefreshDraw |= 32768u;

            // A handler that sets CancelRendering turns the invalidation into a DontDraw request.
            marker.SetProperty(uiRefreshDraw);
        }

        public static readonly DependencyProperty XValueProperty =
            DependencyProperty.Register("XValue", typeof(double), typeof(SeriesEventMarker),
            new PropertyMetadata(0.0, XValueChanged));

        internal static void YValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeriesEventMarker marker = (SeriesEventMarker)d;
            double value = (double)e.NewValue;

            // Unlike X, an unchanged Y does not resync the drag pointer.
            if ((marker.m_dYValue.Equals(value)))
            {
                return;
            }

            marker.m_dYValue = value;

            if (marker.m_bDraggedByUser)
            {
                marker.m_pointMouseMoveValuePosition.m_Y = marker.m_dYValue;
            }

            uint uiRefreshDraw = 0;
            bool bCancelDisplay = false;

            if (marker.PositionChanged != null && marker.m_Chart != null)
            {
                PositionChangedSeriesEventMarkerEventArgs args = new PositionChangedSeriesEventMarkerEventArgs();
                args.CancelRendering = bCancelDisplay;
                args.Marker = marker;
                args.X = marker.m_dXValue;
                args.Y = marker.m_dYValue;

                marker.PositionChanged(marker, args);

                bCancelDisplay = args.CancelRendering;
            }

            if (bCancelDisplay == true) uiRefreshDraw |= 32768u;

            marker.SetProperty(uiRefreshDraw);
        }

        public static readonly DependencyProperty YValueProperty =
            DependencyProperty.Register("YValue", typeof(double), typeof(SeriesEventMarker),
            new PropertyMetadata(0.0, YValueChanged));

        internal static void SymbolChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeriesEventMarker marker = (SeriesEventMarker)d;
            SeriesMarkerPointShapeStyle value = (SeriesMarkerPointShapeStyle)e.NewValue;

            // The callback exits on the same instance, so a symbol assigned directly to the field
            // and then pushed to the property is not set up twice.
            if (marker.m_symbol == value)
                return;

            marker.rbpid(value);

            marker.SetProperty(0);
        }

        public static readonly DependencyProperty SymbolProperty =
        DependencyProperty.Register("Symbol", typeof(SeriesMarkerPointShapeStyle), typeof(SeriesEventMarker),
        new PropertyMetadata(null, SymbolChanged));

        internal static void ClipInsideGraphChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeriesEventMarker marker = (SeriesEventMarker)d;
            bool value = (bool)e.NewValue;

            if (marker.m_bClipInsideGraph == value)
                return;

            marker.m_bClipInsideGraph = value;

            marker.SetProperty(0);
        }

        /// <summary>
        /// Gets or sets vertical position. This is a dependency property.
        /// </summary>
        [Description("Gets or sets vertical position. This is a dependency property.")]
        public SeriesEventMarkerVerticalPosition VerticalPosition
        {
            get { return (SeriesEventMarkerVerticalPosition)GetValue(VerticalPositionProperty); }
            set { SetValue(VerticalPositionProperty, value); }
        }

        /// <summary>
        /// Gets or sets horizontal position. This is a dependency property.
        /// </summary>
        [Description("Gets or sets horizontal position. This is a dependency property.")]
        public SeriesEventMarkerHorizontalPosition HorizontalPosition
        {
            get { return (SeriesEventMarkerHorizontalPosition)GetValue(HorizontalPositionProperty); }
            set { SetValue(HorizontalPositionProperty, value); }
        }

        /// <summary>
        /// Gets or sets X value of marker. This is a dependency property.
        /// </summary>
        [Description("Gets or sets X value of marker. This is a dependency property.")]
        public double XValue
        {
            get { return (double)GetValue(XValueProperty); }
            set { SetValue(XValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets Y value of marker. This is a dependency property.
        /// </summary>
        [Description("Gets or sets Y value of marker. This is a dependency property.")]
        public double YValue
        {
            get { return (double)GetValue(YValueProperty); }
            set { SetValue(YValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets marker symbol. This is a dependency property.
        /// </summary>
        [Description("Gets or sets marker symbol. This is a dependency property.")]
        public SeriesMarkerPointShapeStyle Symbol
        {
            get { return (SeriesMarkerPointShapeStyle)GetValue(SymbolProperty); }
            set { SetValue(SymbolProperty, value); }
        }
        #endregion

        /// <summary>
        /// Freezable clones are created through the parameterless constructor, so they start
        /// without an owner or axes.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new SeriesEventMarker();
        }
    }
}
