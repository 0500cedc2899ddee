/*
 * Implements a chart event marker bound to one XY series. It keeps its position both in WPF
 * dependency properties and in mirrored m_-prefixed fields, and the drag and render code reads
 * those fields directly. Each property-changed callback copies the new value into its field,
 * adjusts the drag cursor or drag point, may raise PositionChanged, and then calls NotifyChanged.
 * During a mouse drag, UpdateInteraction turns the current pixel position into axis values.
 * SetValuesAndScrollPosition then applies them according to the horizontal and vertical position
 * modes, snapping to or tracking the nearest data point of the series. At render time, Update
 * resolves the marker's screen X and Y from the same modes and the cached axes m_viewXYDataOwner
 * and m_owner, returning false whenever the marker should not be drawn.
 */
using System;
using System.Windows;
using System.Windows.Media;
using LanneRen;
using System.ComponentModel;
using System.Windows.Markup;
using ElvaRo.DirectX;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM.EventMarkers
{
    /// <summary>
    /// Event marker that can be attached to a series.
    /// </summary>
    [Serializable]
    [Description("Event marker that can be attached to a series.")]
    public class SeriesEventMarker : EventMarkerCommonBase<SeriesMarkerPointShapeStyle>
    {
        /// <summary>
        /// The delegate to use for handlers that receive the PositionChanged event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the PositionChanged event.")]
        public delegate void PositionChangedEventHandler(object sender, PositionChangedSeriesEventMarkerEventArgs e);

        /// <summary>
        /// Event marker X or Y value has been changed.
        /// </summary>
        [Description("Event marker X or Y value has been changed.")]
        public event PositionChangedEventHandler PositionChanged;

        #region internal variables

        /// <summary>
        /// Last screen Y found by tracking an ITrackable series in Update. It is reused when
        /// clipping is on and XValue lies outside the visible x range, so the marker keeps its
        /// previous height instead of jumping.
        /// </summary>
        [NonSerialized]
        internal float m_fLastTrackedCoordY;

        /// <summary>
        /// Mirror of the VerticalPosition property, read by the drag and render paths. It starts at
        /// AtYValue, which matches the registered default of the property.
        /// </summary>
        internal SeriesEventMarkerVerticalPosition m_enumVertPosition = SeriesEventMarkerVerticalPosition.AtYValue;
        /// <summary>
        /// Mirror of the HorizontalPosition property. It is written only by
        /// OnHorizontalPositionPropertyChanged.
        /// </summary>
        internal SeriesEventMarkerHorizontalPosition m_enumHorizPosition;
        /// <summary>
        /// Mirrors of XValue and YValue. The callbacks compare incoming values against these
        /// fields, not against the old property value, so a change counts only when it differs from
        /// the field.
        /// </summary>
        internal double m_dXValue;
        internal double m_dYValue;

        /// <summary>
        /// Point buffer that IsPositionOver hands to the chart's hit test for hollow Y-axis
        /// symbols. It is released in Dispose and freed by FreeDrawData when called with clean set.
        /// </summary>
        [NonSerialized]
        internal PointsMemory m_memPoints;

        /// <summary>
        /// Second point buffer, with the same lifetime as m_memPoints: released on Dispose and
        /// freed together with it in FreeDrawData(true).
        /// </summary>
        [NonSerialized]
        internal PointsMemory m_memPointsShadow;

        /// <summary>
        /// Pixel X that IsPositionOver compares against the pointer for hollow Y-axis symbols. It
        /// starts at -1.
        /// </summary>
        [NonSerialized]
        internal int m_iShadowedHollowXAxisEventMarkerStartXOffsetMatrix = -1;

        /// <summary>
        /// Set to true on mouse down before the base bounds test. It is cleared when that test
        /// misses, so afterwards it tells whether the press landed on the marker bounds or only on
        /// the hollow Y-axis line check.
        /// </summary>
        [NonSerialized]
        internal bool m_bUseMarkerBoundsOnly = true;

        #endregion

        #region dependency properties

        /// <summary>
        /// Gets or sets vertical position. This is a dependency property.
        /// </summary>
        [Description("Gets or sets vertical position. This is a dependency property.")]
        public SeriesEventMarkerVerticalPosition VerticalPosition
        {
            get
            {
                return (SeriesEventMarkerVerticalPosition)GetValue(VerticalPositionProperty);
            }
            set
            {
                // Goes through the dependency property system, so
                // OnVerticalPositionPropertyChanged decides whether the field actually changes.
                // Setting TrackSeries can be rejected there.
                SetValue(VerticalPositionProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets horizontal position. This is a dependency property.
        /// </summary>
        [Description("Gets or sets horizontal position. This is a dependency property.")]
        public SeriesEventMarkerHorizontalPosition HorizontalPosition
        {
            get
            {
                return (SeriesEventMarkerHorizontalPosition)GetValue(HorizontalPositionProperty);
            }
            set
            {
                // Setting this triggers OnHorizontalPositionPropertyChanged, which updates
                // m_enumHorizPosition and the drag cursor.
                SetValue(HorizontalPositionProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets X value of marker. This is a dependency property.
        /// </summary>
        [Description("Gets or sets X value of marker. This is a dependency property.")]
        public double XValue
        {
            get
            {
                return (double)GetValue(XValueProperty);
            }
            set
            {
                // Setting a value different from m_dXValue raises PositionChanged (when a handler
                // and chart exist) through OnXValuePropertyChanged before the chart is notified.
                SetValue(XValueProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets Y value of marker. This is a dependency property.
        /// </summary>
        [Description("Gets or sets Y value of marker. This is a dependency property.")]
        public double YValue
        {
            get
            {
                return (double)GetValue(YValueProperty);
            }
            set
            {
                // Handled by OnYValuePropertyChanged, which works like the XValue callback except
                // that it does nothing when the value is unchanged.
                SetValue(YValueProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets marker symbol. This is a dependency property.
        /// </summary>
        [Description("Gets or sets marker symbol. This is a dependency property.")]
        public SeriesMarkerPointShapeStyle Symbol
        {
            get
            {
                return (SeriesMarkerPointShapeStyle)GetValue(SymbolProperty);
            }
            set
            {
                // Setting a different instance calls SetSymbol through OnSymbolPropertyChanged.
                // Setting the instance the marker already holds is ignored.
                SetValue(SymbolProperty, value);
            }
        }

        /// <summary>
        /// Identifies the VerticalPosition dependency property.
        /// </summary>
        public static readonly DependencyProperty VerticalPositionProperty = DependencyProperty.Register("VerticalPosition", typeof(SeriesEventMarkerVerticalPosition), typeof(SeriesEventMarker), new PropertyMetadata(SeriesEventMarkerVerticalPosition.AtYValue, OnVerticalPositionPropertyChanged));
        /// <summary>
        /// Validates and applies a new vertical mode. TrackSeries needs an owner series that is
        /// ITrackable or a FreeformPointLineSeries. For any other attached series the field keeps
        /// its previous value: with a live chart a warning is reported, and either way the else
        /// branch is skipped.
        /// </summary>
        internal static void OnVerticalPositionPropertyChanged(DependencyObject marker, DependencyPropertyChangedEventArgs e)
        {
            SeriesEventMarker eventMarker = (SeriesEventMarker)marker;
            SeriesEventMarkerVerticalPosition newValue = (SeriesEventMarkerVerticalPosition)e.NewValue;

            // Comparing with the field makes a repeated set of the current mode a no-op, with no
            // cursor change and no notification.
            if (eventMarker.m_enumVertPosition != newValue)
            {
                if (eventMarker.m_chartSeriesOwner != null && !(eventMarker.m_chartSeriesOwner is ITrackable) && !(eventMarker.m_chartSeriesOwner is FreeformPointLineSeries) && newValue == SeriesEventMarkerVerticalPosition.TrackSeries)
                {
                    if (ChartInstance.IsAlive(eventMarker.m_chartOwner, false))
                    {
                        eventMarker.m_chartOwner.ReportMessage(MessageSeverity.Warning, MessageType.InvalidPropertySetting, eventMarker, StringTable.GetString(79942), "", true, null);
                        return;
                    }
                }
                else
                {
                    eventMarker.m_enumVertPosition = newValue;
                    // AtYValue lets the marker move freely in both directions, so the drag cursor
                    // is SizeAll. Every other vertical mode derives Y from the series or the
                    // graph, so only horizontal movement is offered with SizeWE.
                    if (eventMarker.m_enumVertPosition == SeriesEventMarkerVerticalPosition.AtYValue)
                    {
                        // While a drag is in progress, the pending drag point is re-seeded from
                        // the stored values so the free Y movement starts from the marker's
                        // current position.
                        if (eventMarker.m_bDragged)
                            eventMarker.m_ptDragValue = new PointDouble2D(eventMarker.m_dXValue, eventMarker.m_dYValue);
                        eventMarker.m_cursorDragging = MouseCursors.SizeAll;
                    }
                    else
                    {
                        eventMarker.m_cursorDragging = MouseCursors.SizeWE;
                    }
                    // Zero flags mean a plain change notification with no rendering request
                    // attached.
                    eventMarker.NotifyChanged(0u, null);
                }
            }
        }

        /// <summary>
        /// Identifies the HorizontalPosition dependency property.
        /// </summary>
        public static readonly DependencyProperty HorizontalPositionProperty = DependencyProperty.Register("HorizontalPosition", typeof(SeriesEventMarkerHorizontalPosition), typeof(SeriesEventMarker), new PropertyMetadata(SeriesEventMarkerHorizontalPosition.SnapToPoints, OnHorizontalPositionPropertyChanged));
        /// <summary>
        /// Horizontal counterpart of the vertical callback, with no owner validation. AtXValue
        /// gives a SizeAll drag cursor and SnapToPoints gives SizeWE.
        /// </summary>
        internal static void OnHorizontalPositionPropertyChanged(DependencyObject marker, DependencyPropertyChangedEventArgs e)
        {
            SeriesEventMarker eventMarker = (SeriesEventMarker)marker;
            SeriesEventMarkerHorizontalPosition newValue = (SeriesEventMarkerHorizontalPosition)e.NewValue;

            if (eventMarker.m_enumHorizPosition != newValue)
            {
                eventMarker.m_enumHorizPosition = newValue;
                if (eventMarker.m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue)
                {
                    // Keeps the in-progress drag point in line with the stored position when
                    // switching to free X placement mid-drag.
                    if (eventMarker.m_bDragged)
                        eventMarker.m_ptDragValue = new PointDouble2D(eventMarker.m_dXValue, eventMarker.m_dYValue);
                    eventMarker.m_cursorDragging = MouseCursors.SizeAll;
                }
                else
                {
                    eventMarker.m_cursorDragging = MouseCursors.SizeWE;
                }
                eventMarker.NotifyChanged(0u, null);
            }
        }

        /// <summary>
        /// Identifies the XValue dependency property.
        /// </summary>
        public static readonly DependencyProperty XValueProperty = DependencyProperty.Register("XValue", typeof(double), typeof(SeriesEventMarker), new PropertyMetadata((double)0, OnXValuePropertyChanged));
        /// <summary>
        /// Applies a new XValue, raises PositionChanged, and notifies the chart. Double.Equals
        /// treats NaN as equal to NaN, so setting NaN twice counts as no change.
        /// </summary>
        internal static void OnXValuePropertyChanged(DependencyObject marker, DependencyPropertyChangedEventArgs e)
        {
            SeriesEventMarker eventMarker = (SeriesEventMarker)marker;
            double newValue = (double)e.NewValue;

            if (!eventMarker.m_dXValue.Equals(newValue))
            {
                eventMarker.m_dXValue = newValue;
                // Keeps the drag point's X equal to the new value so an ongoing drag does not snap
                // back to an older X.
                if (eventMarker.m_bDragged)
                    eventMarker.m_ptDragValue.m_X = eventMarker.m_dXValue;
                uint flags = 0x0u;
                bool flag = false;
                // The event is raised only when a handler is attached and the marker belongs to a
                // chart. A handler may set CancelRendering, which is carried into the notification
                // flags.
                if (eventMarker.PositionChanged != null && eventMarker.m_chartOwner != null)
                {
                    PositionChangedSeriesEventMarkerEventArgs ea = new PositionChangedSeriesEventMarkerEventArgs();
                    ea.CancelRendering = flag;
                    ea.Marker = eventMarker;
                    ea.X = eventMarker.m_dXValue;
                    ea.Y = eventMarker.m_dYValue;
                    eventMarker.PositionChanged(eventMarker, ea);
                    flag = ea.CancelRendering;
                }
                // When a handler cancelled rendering, 0x8000 is added to the flags passed to
                // NotifyChanged. Otherwise the flags stay zero.
                if (flag)
                    flags |= 0x8000u;
                eventMarker.NotifyChanged(flags, null);
            }
            else
            {
                // Even when the value did not change, the drag X is re-synced.
                // SetValuesAndScrollPosition relies on this path because it writes the field
                // before calling SetCurrentValue.
                if (eventMarker.m_bDragged)
                    eventMarker.m_ptDragValue.m_X = eventMarker.m_dXValue;
            }
        }

        /// <summary>
        /// Identifies the YValue dependency property.
        /// </summary>
        public static readonly DependencyProperty YValueProperty = DependencyProperty.Register("YValue", typeof(double), typeof(SeriesEventMarker), new PropertyMetadata((double)0, OnYValuePropertyChanged));
        /// <summary>
        /// Same sequence as OnXValuePropertyChanged, applied to m_dYValue and the drag point's Y,
        /// with the event arguments carrying both current coordinates.
        /// </summary>
        internal static void OnYValuePropertyChanged(DependencyObject marker, DependencyPropertyChangedEventArgs e)
        {
            SeriesEventMarker eventMarker = (SeriesEventMarker)marker;
            double newValue = (double)e.NewValue;

            if (!eventMarker.m_dYValue.Equals(newValue))
            {
                eventMarker.m_dYValue = newValue;
                if (eventMarker.m_bDragged)
                    eventMarker.m_ptDragValue.m_Y = eventMarker.m_dYValue;
                uint flags = 0x0u;
                bool flag = false;
                if (eventMarker.PositionChanged != null && eventMarker.m_chartOwner != null)
                {
                    PositionChangedSeriesEventMarkerEventArgs ea = new PositionChangedSeriesEventMarkerEventArgs();
                    ea.CancelRendering = flag;
                    ea.Marker = eventMarker;
                    ea.X = eventMarker.m_dXValue;
                    ea.Y = eventMarker.m_dYValue;
                    eventMarker.PositionChanged(eventMarker, ea);
                    flag = ea.CancelRendering;
                }
                if (flag)
                    flags |= 0x8000u;
                eventMarker.NotifyChanged(flags, null);
            }
        }

        /// <summary>
        /// Identifies the Symbol dependency property.
        /// </summary>
        public static readonly DependencyProperty SymbolProperty = DependencyProperty.Register("Symbol", typeof(SeriesMarkerPointShapeStyle), typeof(SeriesEventMarker), new PropertyMetadata(null, OnSymbolPropertyChanged));
        /// <summary>
        /// A reference comparison means that replacing the symbol with an equal but distinct
        /// instance still counts as a change and goes through SetSymbol.
        /// </summary>
        internal static void OnSymbolPropertyChanged(DependencyObject marker, DependencyPropertyChangedEventArgs e)
        {
            SeriesEventMarker eventMarker = (SeriesEventMarker)marker;
            SeriesMarkerPointShapeStyle newValue = (SeriesMarkerPointShapeStyle)e.NewValue;

            if (!ReferenceEquals(eventMarker.m_symbol, newValue))
            {
                eventMarker.SetSymbol(newValue);
                eventMarker.NotifyChanged(0u, null);
            }
        }
        /// <summary>
        /// Copies the new clip setting into m_bClipInsideGraph, which decides whether drag and
        /// render positions are confined to the graph area. It notifies only on a real change.
        /// </summary>
        internal static void OnClipInsideGraphPropertyChanged(DependencyObject marker, DependencyPropertyChangedEventArgs e)
        {
            SeriesEventMarker eventMarker = (SeriesEventMarker)marker;
            bool newvalue = (bool)e.NewValue;
            if (eventMarker.m_bClipInsideGraph == newvalue)
                return;
            eventMarker.m_bClipInsideGraph = newvalue;
            eventMarker.NotifyChanged(0u, null);
        }
        #endregion

        #region public methods

        /// <summary>
        /// This constructor is needed for the XAML serialization.
        /// </summary>
        public SeriesEventMarker()
            : base()
        {
            // Sets visibility and the drag cursor from the default vertical mode. No owner or axes
            // are assigned until the marker is attached.
            InitializeMarker();
        }

        /// <summary>
        /// Creates a marker that can be attached to a series.
        /// </summary>
        public SeriesEventMarker(SeriesBaseXY owner)
            : base((IChartNode)owner)
        {
            // Caches the series' x axis (m_viewXYDataOwner) and y axis (m_owner) so coordinate
            // conversions work before the first interaction or render. A null owner leaves them
            // unset.
            if (owner != null)
            {
                m_viewXYDataOwner = owner.m_viewXYDataOwner;
                m_owner = owner.m_owner;
            }
            InitializeMarker();
        }

        /// <summary>
        /// The point buffers are released only on an explicit dispose, before the base class cleans
        /// up its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                PointsMemory.Release(m_memPoints);
                PointsMemory.Release(m_memPointsShadow);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates a marker that can be attached to a series.
        /// </summary>
        public SeriesEventMarker(SeriesBaseXY owner, SeriesMarkerPointShapeStyle symbol, SeriesEventMarkerVerticalPosition verticalPos, double xValue, double yValue, EventMarkerTitle label)
            : base((IChartNode)owner)
        {
            if (owner != null)
            {
                m_viewXYDataOwner = owner.m_viewXYDataOwner;
                m_owner = owner.m_owner;
            }
            // The vertical mode must be in the field before InitializeMarker runs, because that
            // method picks the drag cursor from it.
            m_enumVertPosition = verticalPos;
            InitializeMarker();

            m_dXValue = xValue;
            m_dYValue = yValue;
            // Any label already present is disposed unless it is the very instance being passed
            // in, and the new label is attached to this marker.
            if (m_label != null && m_label != label)
                m_label.Dispose();
            m_label = label;
            if (m_label != null)
                m_label.SetOwner(this);
            // The same replacement rule applies to the symbol: the previous instance is disposed
            // unless it is being reused, and the new one takes this marker as owner.
            if (m_symbol != null && m_symbol != symbol)
                m_symbol.Dispose();
            m_symbol = symbol;
            if (m_symbol != null)
                m_symbol.SetOwner(this);

            // The fields are already set, so each property callback finds no difference and raises
            // no PositionChanged. SetCurrentValue writes the values without replacing any binding
            // that may exist on these properties.
            SetCurrentValue(VerticalPositionProperty, m_enumVertPosition);
            SetCurrentValue(XValueProperty, m_dXValue);
            SetCurrentValue(YValueProperty, m_dYValue);
            SetCurrentValue(LabelProperty, m_label);
            SetCurrentValue(SymbolProperty, m_symbol);
        }

        /// <summary>
        /// Makes the marker visible and chooses the drag cursor from the vertical mode alone. The
        /// horizontal mode is not considered here.
        /// </summary>
        private void InitializeMarker()
        {
            m_bVisible = true;
            if (m_enumVertPosition == SeriesEventMarkerVerticalPosition.AtYValue)
            {
                m_cursorDragging = MouseCursors.SizeAll;
            }
            else
            {
                m_cursorDragging = MouseCursors.SizeWE;
            }
            SetCurrentValue(VisibleProperty, m_bVisible);
        }
        /// <summary>
        /// Removes the marker from its series' marker list only while it is pending disposal and
        /// the series is attached to a chart. Point-line and block series each keep their own list.
        /// </summary>
        internal override void RemoveFromOwnerList(ChartNode obj)
        {
            if (m_bPendingDisposing && m_chartSeriesOwner != null && m_chartSeriesOwner.Chart != null)
            {
                if (m_chartSeriesOwner is PointLineSeriesBase && ((PointLineSeriesBase)m_chartSeriesOwner).m_listSeriesEventMarkers != null)
                {
                    ((PointLineSeriesBase)m_chartSeriesOwner).m_listSeriesEventMarkers.Remove((SeriesEventMarker)obj);
                }
                else if (m_chartSeriesOwner is BlockSeriesBase && ((BlockSeriesBase)m_chartSeriesOwner).m_listSeriesEventMarkers != null)
                {
                    ((BlockSeriesBase)m_chartSeriesOwner).m_listSeriesEventMarkers.Remove((SeriesEventMarker)obj);
                }
            }
        }
        /// <summary>
        /// Builds the draw style lazily and re-copies every symbol attribute on each read, so
        /// symbol edits show without extra syncing. m_symbol must be non-null when this is read.
        /// </summary>
        internal override DrawStyleData DrawStyle
        {
            get
            {
                if (m_styleDraw == null)
                {
                    m_styleDraw = new DrawStyleData();
                }
                m_styleDraw.m_bAntialiasing = m_symbol.m_bAntialiasing;
                m_styleDraw.m_bitmapImage = m_symbol.m_bitmapImage;
                m_styleDraw.m_iBitmapAlphaLevel = m_symbol.m_iBitmapAlphaLevel;
                m_styleDraw.m_bUseImageSize = m_symbol.m_bUseImageSize;
                m_styleDraw.m_colorArgbValue1 = m_symbol.m_colorArgbValue1;
                m_styleDraw.m_color1UI = m_symbol.m_color1UI;
                m_styleDraw.m_colorArgbValue2 = m_symbol.m_colorArgbValue2;
                m_styleDraw.m_color2UI = m_symbol.m_color2UI;
                m_styleDraw.m_colorArgbValue3 = m_symbol.m_colorArgbValue3;
                m_styleDraw.m_color3UI = m_symbol.m_color3UI;
                m_styleDraw.m_colorArgbValueBitmapTint = m_symbol.m_colorArgbValueBitmapTint;
                m_styleDraw.m_colorBitmapImageTintUI = m_symbol.m_colorBitmapImageTintUI;
                m_styleDraw.m_colorArgbValueBorder = m_symbol.m_colorArgbValueBorder;
                m_styleDraw.m_colorBorderUI = m_symbol.m_colorBorderUI;
                m_styleDraw.m_enumGradientFill = m_symbol.m_enumGradientFill;
                m_styleDraw.m_enumLinearGradientDirection = m_symbol.m_enumLinearGradientDirection;
                m_styleDraw.m_dAngle = m_symbol.m_dAngle;
                m_styleDraw.m_dBodyThickness = m_symbol.m_dBodyThickness;
                m_styleDraw.m_dBorderWidth = m_symbol.m_dBorderWidth;
                m_styleDraw.m_dHeight = m_symbol.m_dHeight;
                m_styleDraw.m_dWidth = m_symbol.m_dWidth;
                m_styleDraw.m_preparedBitmap = m_symbol.m_preparedBitmap;
                m_styleDraw.m_preparedBitmapKey = m_symbol.m_preparedBitmapKey;
                // The shape comes from GetShape, which maps the symbol's shape to a drawable shape
                // instead of copying it.
                m_styleDraw.m_shape = GetShape();
                return m_styleDraw;
            }
        }
        /// <summary>
        /// Translates the symbol shape into a render shape. Unknown values fall back to Rectangle.
        /// The hollow Y-axis variants reuse the hollow basic shapes, and their vertical line is
        /// handled by IsPositionOver and Update instead. m_symbol must be non-null.
        /// </summary>
        internal override Shape GetShape()
        {
            switch (m_symbol.m_enumShape)
            {
                default:
                case SeriesMarkerPointShape.Rectangle:
                    return Shape.Rectangle;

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

                case SeriesMarkerPointShape.HollowYAxis:
                    return Shape.HollowBasic;

                case SeriesMarkerPointShape.HollowYAxisActive:
                    return Shape.HollowBasicActive;
                case SeriesMarkerPointShape.Triangle:
                    return Shape.Triangle;
                case SeriesMarkerPointShape.Hexagon:
                    return Shape.Hexagon;
            }
        }
        /// <summary>
        /// Returns true only for Flag and FlagLightning symbols, and false when no symbol is set.
        /// </summary>
        internal override bool IsFlagShape()
        {
            return m_symbol != null && (m_symbol.m_enumShape == SeriesMarkerPointShape.Flag || m_symbol.m_enumShape == SeriesMarkerPointShape.FlagLightning);
        }
        /// <summary>
        /// Identifies hollow Y-axis symbols. UpdateInteraction and Update treat these specially,
        /// resetting pixel offsets and resolving Y on the series line.
        /// </summary>
        internal bool IsHollowYAxisShape()
        {
            return m_symbol != null && (m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxis || m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxisActive);
        }
        /// <summary>
        /// Symbol size narrowed to float, or 0 when there is no symbol, so callers can size the
        /// marker without a null check.
        /// </summary>
        internal override float GetSymbolWidth()
        {
            if (m_symbol != null)
            {
                return (float)(m_symbol.m_dWidth);
            }
            else
            {
                return 0f;
            }
        }
        internal override float GetSymbolHeight()
        {
            if (m_symbol != null)
            {
                return (float)(m_symbol.m_dHeight);
            }
            else
            {
                return 0f;
            }
        }
        /// <summary>
        /// The bitmap id lives on the symbol. Without a symbol the getter returns -1 and the setter
        /// does nothing.
        /// </summary>
        internal override int BitmapId
        {
            get
            {
                if (m_symbol != null)
                {
                    return m_symbol.m_bitmapId;
                }
                return -1;
            }
            set
            {
                if (m_symbol != null)
                {
                    m_symbol.m_bitmapId = value;
                }
            }
        }
        /// <summary>
        /// Installs the default symbol: a 10 by 10 rectangle with red, black and yellow colours and
        /// a rightward gradient. The fields are written first and then pushed into the symbol's
        /// dependency properties so both views agree.
        /// </summary>
        protected override void CreateSymbol()
        {
            base.CreateSymbol();
            m_symbol = new SeriesMarkerPointShapeStyle((IChartNode)this);
            ChartTools.SetColor(ref m_symbol.m_color1UI, System.Windows.Media.Colors.Red, ref m_symbol.m_colorArgbValue1);
            ChartTools.SetColor(ref m_symbol.m_color2UI, System.Windows.Media.Colors.Black, ref m_symbol.m_colorArgbValue2);
            ChartTools.SetColor(ref m_symbol.m_color3UI, System.Windows.Media.Colors.Yellow, ref m_symbol.m_colorArgbValue3);
            m_symbol.m_enumLinearGradientDirection = Direction.Right;
            m_symbol.m_enumShape = SeriesMarkerPointShape.Rectangle;
            m_symbol.m_dHeight = 10;
            m_symbol.m_dWidth = 10;

            m_symbol.SetCurrentValue(PointShapeStyleBase<SeriesMarkerPointShape>.Color1Property, m_symbol.m_color1UI);
            m_symbol.SetCurrentValue(PointShapeStyleBase<SeriesMarkerPointShape>.Color2Property, m_symbol.m_color2UI);
            m_symbol.SetCurrentValue(PointShapeStyleBase<SeriesMarkerPointShape>.Color3Property, m_symbol.m_color3UI);
            m_symbol.SetCurrentValue(PointShapeStyleBase<SeriesMarkerPointShape>.LinearGradientDirectionProperty, m_symbol.m_enumLinearGradientDirection);
            m_symbol.SetCurrentValue(PointShapeStyleBase<SeriesMarkerPointShape>.ShapeProperty, m_symbol.m_enumShape);
            m_symbol.SetCurrentValue(PointShapeStyleBase<SeriesMarkerPointShape>.HeightProperty, m_symbol.m_dHeight);
            m_symbol.SetCurrentValue(PointShapeStyleBase<SeriesMarkerPointShape>.WidthProperty, m_symbol.m_dWidth);
            // The marker already holds this instance, so OnSymbolPropertyChanged sees the same
            // reference and skips SetSymbol and the notification.
            SetCurrentValue(SymbolProperty, m_symbol);
        }
        /// <summary>
        /// Frees the two point buffers only on a clean free, then defers to the base class for the
        /// rest of the draw data.
        /// </summary>
        internal override void FreeDrawData(bool clean = false)
        {
            if (clean)
            {
                PointsMemory.Free(ref m_memPointsShadow);
                PointsMemory.Free(ref m_memPoints);
            }
            base.FreeDrawData(clean);
        }
        /// <summary>
        /// Checks, if the given coordinate is within the object's coordinate box.
        /// </summary>
        /// <param name="x">X-coordinate</param>
        /// <param name="y">Y-coordinate</param>
        /// <param name="useDIP">If true, input coordinates are in DIP units i.e. auto-DPI scaling coords transformation is already made. </param>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // On mouse down, the press is first assumed to be on the marker body. The flag is
            // cleared below if the base bounds test misses.
            if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.MouseDown)
            {
                m_bUseMarkerBoundsOnly = true;
            }
            if (base.IsPositionOver(x, y, useDIP) == true)
            {
                return true;
            }
            if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.MouseDown)
            {
                m_bUseMarkerBoundsOnly = false;
            }

            //for hollow y-axis symbols check also the line
            if (m_symbol != null && (m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxis || m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxisActive))
            {
                int iWidth = 0;
                if (m_owner != null && m_owner.m_majorTickStyle != null)
                {
                    iWidth = m_owner.m_majorTickStyle.m_iLineLength / 2;
                }
                if (iWidth < (2f * DpiHelper.DpiXFactor))
                {
                    iWidth = (int)(2f * DpiHelper.DpiXFactor);
                }

                // The stored line X is in device pixels, so DIP input is converted before
                // comparing.
                if (useDIP)
                {
                    x = (int)DpiHelper.DipToPx((float)x, true);
                    y = (int)DpiHelper.DipToPx((float)y, false);
                }
                // Passes when the pointer's X lies within iWidth pixels of the line on either
                // side. For example, a line at 200 with width 3 accepts x from 197 to 203,
                // provided y is inside the graph's vertical bounds.
                if (-iWidth <= m_iShadowedHollowXAxisEventMarkerStartXOffsetMatrix - x && m_iShadowedHollowXAxisEventMarkerStartXOffsetMatrix - x <= iWidth)
                {
                    RectangleRD bounds = m_owner.GraphBounds;
                    if (bounds.Top <= y && y <= bounds.Bottom)
                    {
                        return true;
                    }
                }

                // If the line band missed, the test falls back to the chart's hit test against the
                // stored m_memPoints. Without a live chart the result is false.
                if (ChartInstance.IsAlive(m_chartOwner, false) && m_chartOwner.m_rd != null)
                    return m_chartOwner.m_rd.IsHitTestResultSuccess(m_memPoints, x, y);
            }
            return false;
        }

        /// <summary>
        /// Updates the position of the marker, if the marker is being dragged.
        /// </summary>
        internal override bool UpdateInteraction(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType userInteractiveDeviceEventType, InteractionQueryData queryData, bool flagIfOwnerIsSelected, bool flag2, bool flag3)
        {
            // The old values are kept so that, after SetValuesAndScrollPosition, a real move can
            // be detected and PositionChanged raised only then.
            double dOldXPosition = m_dXValue,
                   dOldYPosition = m_dYValue;
            //cannot do updates due to no data series specific axes
            if (m_chartSeriesOwner == null)
            {
                // Without an owner series there are no axes to convert pixels to values, so no
                // drag update is possible.
                return false;
            }

            bool ret = base.UpdateInteraction(args, userInteractiveDeviceEventType, queryData, flagIfOwnerIsSelected, flag2, flag3);
            SeriesBaseXY owner = (SeriesBaseXY)m_chartSeriesOwner;
            //no updates possible, if there are no data organizing axes for the series;
            if (owner.m_viewXYDataOwner == null || owner.m_owner == null)
            {
                // A series without both axes cannot map positions. The method reports no
                // interaction even if the base class handled the event.
                return false;
            }
            m_viewXYDataOwner = owner.m_viewXYDataOwner;
            m_owner = owner.m_owner;

            // When a hollow Y-axis marker goes from selecting to dragging, the Y pixel offset is
            // reset, and the X offset too in AtXValue mode, so the marker follows the pointer
            // directly.
            if (m_previousState == InteractionState.Selecting && m_state == InteractionState.Drag && IsHollowYAxisShape())
            {
                if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue)
                    m_iPixelOffsetX = 0;
                m_iPixelOffsetY = 0;
            }

            if (m_state == InteractionState.Drag)
            {
                int iX;
                int iY;
                // While dragged, the position is the screen position plus pixel and grab offsets.
                // Otherwise it is computed from the stored values.
                GetCurrentPositionPx(out iX, out iY);
                double xValue;
                m_viewXYDataOwner.CoordToValue(iX, out xValue, m_bClipInsideGraph);
                double yValue;
                m_owner.CoordToValue((float)iY, out yValue);
                m_ptDragValue.m_X = xValue;
                m_ptDragValue.m_Y = yValue;
                // In sweeping scroll mode the data x-axis index depends on the pointer's X. In all
                // other modes index 0 is used.
                int iDataXAxisIndex = m_viewXYDataOwner.m_enumScrollMode == XAxisScrollMode.Sweeping ? m_viewXYDataOwner.GetDataXAxisPriority(iX) : 0;
                XAxisPriorityLeftRight priorityAxis;
                // If the axis does not claim that index at this X, the first left-list axis is
                // used for index 0 and the first right-list axis for index 1, when such entries
                // exist.
                if (!m_viewXYDataOwner.OwnsDataXAxisWithIndex(iX, iDataXAxisIndex, out priorityAxis))
                {
                    if (iDataXAxisIndex == 0 && m_viewXYDataOwner.m_priorityLeftRight.m_listLeft.Count > 0)
                        priorityAxis = m_viewXYDataOwner.m_priorityLeftRight.m_listLeft[0];
                    else if (iDataXAxisIndex == 1 && m_viewXYDataOwner.m_priorityLeftRight.m_listRight.Count > 0)
                        priorityAxis = m_viewXYDataOwner.m_priorityLeftRight.m_listRight[0];
                }

                // With no axis range to work in, the values stay untouched. A redraw is requested
                // only if the interaction state changed.
                if (priorityAxis == null)
                {
                    m_bForceRedraw |= m_previousState != m_state;
                    return ret;
                }
                // The chosen axis' minimum and maximum bound the pixel conversions used when
                // snapping to the series.
                SetValuesAndScrollPosition(priorityAxis.m_dMinimum, priorityAxis.m_dMaximum);

                // Hidden markers never raise PositionChanged, even when their values move.
                if ((!m_dXValue.Equals(dOldXPosition) || !m_dYValue.Equals(dOldYPosition)) && m_bVisible)
                {
                    bool cancelRendering = false;
                    if (PositionChanged != null)
                    {
                        PositionChangedSeriesEventMarkerEventArgs ea = new PositionChangedSeriesEventMarkerEventArgs();
                        ea.CancelRendering = cancelRendering;
                        ea.Marker = this;
                        ea.X = m_dXValue;
                        ea.Y = m_dYValue;
                        PositionChanged(this, ea);
                        cancelRendering = ea.CancelRendering;
                    }
                    // Unless the handler changed m_state, the marker is still in Drag here. That
                    // means a redraw is forced even when a handler set CancelRendering.
                    m_bForceRedraw |= !cancelRendering;
                    if (m_state == InteractionState.Drag)
                    {
                        m_bForceRedraw = true;
                    }
                }
                else
                {
                    m_bForceRedraw |= m_previousState != m_state;
                }
            }

            return ret;
        }
        /// <summary>
        /// Applies the drag point to the stored position. Free modes copy the dragged X or Y.
        /// SnapToPoints and TrackSeries replace them with the nearest data point's coordinates.
        /// Changed results are then written back to the dependency properties.
        /// </summary>
        private void SetValuesAndScrollPosition(double xMinimum, double xMaximum)
        {
            double dOldXPosition = m_dXValue,
                   dOldYPosition = m_dYValue;
            if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue)
            {
                m_dXValue = m_ptDragValue.m_X;
            }
            if (m_enumVertPosition == SeriesEventMarkerVerticalPosition.AtYValue)
            {
                m_dYValue = m_ptDragValue.m_Y;
            }
            //if marker position needs to be snapped to the series data points
            if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints || m_enumVertPosition == SeriesEventMarkerVerticalPosition.TrackSeries)
            {
                // For freeform series the nearest point is found in pixel space. X-axis solving is
                // disabled in AtXValue mode, so only the free X stays where it was dragged.
                if (m_chartSeriesOwner is FreeformPointLineSeries)
                {
                    FreeformPointLineSeries series = (m_chartSeriesOwner as FreeformPointLineSeries);
                    LineSeriesCoordinateSolveResult solveResult = SolveLineSeriesCoordinate(xMinimum, xMaximum, series, m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue);
                    if (solveResult.SolveStatus == LineSeriesSolveStatus.OK)
                    {
                        // Normal series keep points in m_aPoints and the other point types in
                        // m_aPointsWithErrors. The solved index is used against whichever array is
                        // active.
                        if (series.m_pointsType == PointsType.Normal)
                        {
                            if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints)
                            {
                                m_dXValue = series.m_aPoints[solveResult.MinIndex].X;
                            }
                            if (m_enumVertPosition == SeriesEventMarkerVerticalPosition.TrackSeries)
                            {
                                m_dYValue = series.m_aPoints[solveResult.MinIndex].Y;
                            }
                        }
                        else
                        {
                            if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints)
                            {
                                m_dXValue = series.m_aPointsWithErrors[solveResult.MinIndex].X;
                            }
                            if (m_enumVertPosition == SeriesEventMarkerVerticalPosition.TrackSeries)
                            {
                                m_dYValue = series.m_aPointsWithErrors[solveResult.MinIndex].Y;
                            }
                        }
                    }
                }
                else if (m_chartSeriesOwner is LiteFreeformLineSeries)
                {
                    LiteFreeformLineSeries series = (m_chartSeriesOwner as LiteFreeformLineSeries);
                    LineSeriesCoordinateSolveResult solveResult = SolveLineSeriesCoordinate(xMinimum, xMaximum, series, m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue);
                    if (solveResult.SolveStatus == LineSeriesSolveStatus.OK)
                    {
                        if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints)
                        {
                            m_dXValue = series[solveResult.MinIndex].m_X;
                        }
                        if (m_enumVertPosition == SeriesEventMarkerVerticalPosition.TrackSeries)
                        {
                            m_dYValue = series[solveResult.MinIndex].m_Y;
                        }
                    }
                }
                else if (m_chartSeriesOwner is IDataReader)
                {
                    int iIndexMinDistance = -1;
                    IDataReader reader = (m_chartSeriesOwner as IDataReader);
                    // For sample series the sample index found for the drag X is moved to the next
                    // sample if that one is strictly closer. For example, with neighbours at X 1.0
                    // and 2.0 and a drag X of 1.7, 0.3 is less than 0.7, so the next index wins. A
                    // tie keeps the first.
                    if (m_chartSeriesOwner is SampleDataSeries)
                    {
                        SampleDataSeries series = (m_chartSeriesOwner as SampleDataSeries);
                        iIndexMinDistance = series.GetSampleIndex(m_ptDragValue.m_X);
                        if (iIndexMinDistance + 1 < series.m_iSingleChannelPointsCount)
                        {
                            if (Math.Abs(m_ptDragValue.m_X - reader.GetX(iIndexMinDistance + 1)) < Math.Abs(m_ptDragValue.m_X - reader.GetX(iIndexMinDistance)))
                            {
                                iIndexMinDistance++;
                            }
                        }
                    }
                    else
                    {
                        // Other data readers locate the index through GetStartMatrix over all
                        // channel points.
                        iIndexMinDistance = SeriesBaseXY.GetStartMatrix(reader, m_ptDragValue.m_X, reader.GetChannelPointsCount());
                    }
                    // A negative index means no point was found, so the dragged values are left as
                    // they are.
                    if (0 <= iIndexMinDistance)
                    {
                        if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints)
                        {
                            m_dXValue = reader.GetX(iIndexMinDistance);
                        }
                        if (m_enumVertPosition == SeriesEventMarkerVerticalPosition.TrackSeries)
                        {
                            m_dYValue = reader.GetY(iIndexMinDistance);
                        }
                    }
                }
            }
            // m_dXValue is already updated, so the property callback sees no change and only
            // re-syncs the drag X. PositionChanged is raised by UpdateInteraction instead.
            if (dOldXPosition != m_dXValue)
            {
                SetCurrentValue(XValueProperty, m_dXValue);
            }
            if (dOldYPosition != m_dYValue)
            {
                SetCurrentValue(YValueProperty, m_dYValue);
            }
        }
        /// <summary>
        /// Finds the freeform series point nearest to a test pixel. While dragging, the test pixel
        /// comes from the drag values converted within the given x range, or from the raw screen
        /// position plus grab offset when those values are undefined. Otherwise it comes from the
        /// stored values. The result defaults to NoPointsFound with float.MinValue coordinates.
        /// </summary>
        private LineSeriesCoordinateSolveResult SolveLineSeriesCoordinate(double xMinimum, double xMaximum, FreeformPointLineSeries series, bool bDisableSolvingForXAxisEventMarkerForCleanVerticalLineRendering)
        {
            LineSeriesCoordinateSolveResult solveResult = new LineSeriesCoordinateSolveResult();
            solveResult.CoordBottom = solveResult.CoordTop = float.MinValue;
            solveResult.MinIndex = -1;
            solveResult.NearestX = float.MinValue;
            solveResult.PointCount = 0;
            solveResult.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
            double solvedXCoord = double.MinValue,
                solvedYCoord = double.MinValue;
            int minDistIndex = -1;
            int iTestX, iTestY;
            if (m_bDragged)
            {
                if (!ChartTools.IsddValueUndefined(m_ptDragValue.m_X) && !ChartTools.IsddValueUndefined(m_ptDragValue.m_Y))
                {
                    iTestX = (int)series.m_viewXYDataOwner.ValueToCoordNonDPI(m_ptDragValue.m_X, xMinimum, xMaximum);
                    iTestY = (int)series.m_owner.ValueToCoord(m_ptDragValue.m_Y, false);
                }
                else
                {
                    iTestX = m_iScreenPositionX + m_iGrabOffsetX;
                    iTestY = m_iScreenPositionY + m_iGrabOffsetY;
                }
            }
            else
            {
                iTestX = (int)series.m_viewXYDataOwner.ValueToCoordNonDPI(m_dXValue, xMinimum, xMaximum);
                iTestY = (int)series.m_owner.ValueToCoord(m_dYValue, false);
            }
            if (series.SolveDataPointCoordFromPositionSafe(iTestX, iTestY, out solvedXCoord, out solvedYCoord, out minDistIndex, false, bDisableSolvingForXAxisEventMarkerForCleanVerticalLineRendering))
            {
                // A single solved point gives equal top and bottom coordinates, and PointCount is
                // 1.
                solveResult.CoordBottom = solveResult.CoordTop = series.m_owner.ValueToCoord(solvedYCoord, false);
                solveResult.MinIndex = minDistIndex;
                solveResult.NearestX = series.m_viewXYDataOwner.ValueToCoordNonDPI(solvedXCoord, xMinimum, xMaximum);
                solveResult.PointCount = 1;
                solveResult.SolveStatus = LineSeriesSolveStatus.OK;
            }
            return solveResult;
        }
        /// <summary>
        /// Same test-point selection as the freeform overload, but the lite series' nearest-sample
        /// search supplies the solved point and index.
        /// </summary>
        private LineSeriesCoordinateSolveResult SolveLineSeriesCoordinate(double xMinimum, double xMaximum, LiteFreeformLineSeries series, bool bDisableSolvingForXAxisEventMarkerForCleanVerticalLineRendering)
        {
            LineSeriesCoordinateSolveResult solveResult = new LineSeriesCoordinateSolveResult();
            solveResult.CoordBottom = solveResult.CoordTop = float.MinValue;
            solveResult.MinIndex = -1;
            solveResult.NearestX = float.MinValue;
            solveResult.PointCount = 0;
            solveResult.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
            double solvedXCoord = double.MinValue,
                solvedYCoord = double.MinValue;
            int minDistIndex = -1;
            int iTestX, iTestY;
            if (m_bDragged)
            {
                if (!ChartTools.IsddValueUndefined(m_ptDragValue.m_X) && !ChartTools.IsddValueUndefined(m_ptDragValue.m_Y))
                {
                    iTestX = (int)series.m_viewXYDataOwner.ValueToCoordNonDPI(m_ptDragValue.m_X, xMinimum, xMaximum);
                    iTestY = (int)series.m_owner.ValueToCoord(m_ptDragValue.m_Y, false);
                }
                else
                {
                    iTestX = m_iScreenPositionX + m_iGrabOffsetX;
                    iTestY = m_iScreenPositionY + m_iGrabOffsetY;
                }
            }
            else
            {
                iTestX = (int)series.m_viewXYDataOwner.ValueToCoordNonDPI(m_dXValue, xMinimum, xMaximum);
                iTestY = (int)series.m_owner.ValueToCoord(m_dYValue, false);
            }
            if (series.SolveNearestSampleByCoord(iTestX, iTestY, out solvedXCoord, out solvedYCoord, out minDistIndex))
            {
                solveResult.CoordBottom = solveResult.CoordTop = series.m_owner.ValueToCoord(solvedYCoord, false);
                solveResult.MinIndex = minDistIndex;
                solveResult.NearestX = series.m_viewXYDataOwner.ValueToCoordNonDPI(solvedXCoord, xMinimum, xMaximum);
                solveResult.PointCount = 1;
                solveResult.SolveStatus = LineSeriesSolveStatus.OK;
            }
            return solveResult;
        }

        /// <summary>
        /// Dragged markers report screen position plus pixel and grab offsets. Otherwise the stored
        /// values are converted through both cached axes, which must be set.
        /// </summary>
        internal void GetCurrentPositionPx(out int pointX, out int pointY)
        {
            if (m_bDragged)
            {
                pointX = m_iScreenPositionX + m_iPixelOffsetX + m_iGrabOffsetX;
                pointY = m_iScreenPositionY + m_iPixelOffsetY + m_iGrabOffsetY;
            }
            else
            {
                pointX = (int)m_viewXYDataOwner.ValueToCoordNonDPI(m_dXValue, false, null);
                pointY = (int)m_owner.ValueToCoordNonDPI(m_dYValue);
            }
        }

        /// <summary>
        /// Positions the draggable object to given coordinates in screen pixels.
        /// </summary>
        /// <param name="x">X screen position in pixels.</param>
        /// <param name="y">Y screen position in pixels.</param>
        /// <param name="FinalPosition">True if called as a result of mouse up event; false if
        /// called a result of dragging.</param>
        protected override void SetItemDragPosition(int x, int y, bool FinalPosition)
        {
            if (ChartInstance.IsAlive(m_chartOwner, false) && m_chartOwner.m_viewXY != null)
            {
                AxisX xAxis = m_viewXYDataOwner;
                AxisY yAxis = m_owner;
                ViewXY view = m_chartOwner.m_viewXY;
                // Axes missing from the cache are fetched from the owner series. If either one is
                // still null, the call ends without recording anything.
                if (m_viewXYDataOwner == null || m_owner == null)
                {
                    if (m_chartSeriesOwner is SeriesBaseXY)
                    {
                        SeriesBaseXY seriesObject = (m_chartSeriesOwner as SeriesBaseXY);
                        xAxis = m_viewXYDataOwner = seriesObject.m_viewXYDataOwner;
                        yAxis = m_owner = seriesObject.m_owner;
                        if (xAxis == null)
                        {
                            return;
                        }
                        if (yAxis == null)
                        {
                            return;
                        }
                    }
                }
                if (xAxis != null && yAxis != null)
                {
                    double xValue;
                    xAxis.CoordToValue(x + m_iPixelOffsetX, out xValue, m_bClipInsideGraph);
                    double yValue;
                    int iYPos = y + m_iPixelOffsetY;
                    // With clipping on, the Y pixel is clamped between the top margin and the
                    // chart height minus the bottom margin. For example, with a top margin of 20,
                    // a height of 400 and a bottom margin of 30, a y of 410 becomes 370.
                    if (m_bClipInsideGraph)
                    {
                        if (iYPos < view.m_iMarginTop)
                        {
                            iYPos = view.m_iMarginTop;
                        }
                        else if (m_chartOwner.m_iChartHeight - view.m_iMarginBottom < iYPos)
                        {
                            iYPos = m_chartOwner.m_iChartHeight - view.m_iMarginBottom;
                        }
                    }
                    yAxis.CoordToValue((float)iYPos, out yValue);
                    m_ptDragValue = new PointDouble2D(xValue, yValue);
                }
            }
        }
        /// <summary>
        /// Gets the series object the event marker is attached to.
        /// </summary>
        public SeriesBaseXY GetOwnerSeries()
        {
            // Explicit cast of the attached owner. A marker with no owner returns null.
            return (SeriesBaseXY)m_chartSeriesOwner;
        }
        /// <summary>
        /// Computes this marker's screen X and Y for one render pass. It returns false when the
        /// marker should be skipped: hidden, on another x axis, with undefined values, or outside
        /// the visible range. Out coordinates start at float.MinValue. When TrackSeries cannot be
        /// resolved, detachedMarker is set and the coordinates are zeroed.
        /// </summary>
        internal bool Update(CoordinateSolveHandler trackSolver, ViewXY view, SeriesBaseXY series, AxisX xAxis, double xMinimum, double xMaximum,
            int iDataXAxisIndex, int iMode, int iSegment, float fGraphLeft, float fGraphRight, float fGraphTop, float fGraphHeight,
            double dAxisRange, double dAxisStart, double dAxisEnd, bool bHighlightTracked, ref bool highlighted, ref bool detachedMarker, out bool singularPosition,
            out float selectedCoordinateX, out float normalPasteCoordinateY, out float eventMarkerCoordinateY)
        {
            singularPosition = false;
            selectedCoordinateX = normalPasteCoordinateY = eventMarkerCoordinateY = float.MinValue;
            if (!m_bVisible)
            {
                return false;
            }
            if (series.m_viewXYDataOwner != xAxis)
            {
                return false;
            }
            // An undefined Y matters only in AtYValue mode. The other modes take Y from the series
            // or the graph geometry.
            if (ChartTools.IsddValueUndefined(m_dXValue) || (m_enumVertPosition == SeriesEventMarkerVerticalPosition.AtYValue && ChartTools.IsddValueUndefined(m_dYValue)))
            {
                return false;
            }

            if (!AxisX.IsValueVisible(xAxis, iDataXAxisIndex, m_dXValue, m_bClipInsideGraph))
            {
                return false;
            }
            // Refreshes the cached axes from the series being rendered, so later conversions use
            // the current axes.
            m_viewXYDataOwner = series.m_viewXYDataOwner;
            m_owner = series.m_owner;

            LineSeriesCoordinateSolveResult tempResult = new LineSeriesCoordinateSolveResult();
            tempResult.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
            tempResult.CoordTop = tempResult.CoordBottom = tempResult.NearestX = float.MinValue;
            // SnapToPoints first finds the data point nearest the stored X. The resulting
            // tempResult is reused by TrackSeries below instead of being solved again.
            if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints)
            {
                double minDataPointX = 0;
                //seek the closest point to place the event marker
                if (m_chartSeriesOwner is FreeformPointLineSeries)
                {
                    tempResult = SolveLineSeriesCoordinate(xMinimum, xMaximum, m_chartSeriesOwner as FreeformPointLineSeries, false);
                }
                else if (m_chartSeriesOwner is LiteFreeformLineSeries)
                {
                    tempResult = SolveLineSeriesCoordinate(xMinimum, xMaximum, m_chartSeriesOwner as LiteFreeformLineSeries, false);
                }
                else
                {
                    int iIndexMinDistance = 0;
                    tempResult = new LineSeriesCoordinateSolveResult();
                    if (m_chartSeriesOwner is IDataReader)
                    {
                        IDataReader reader = (m_chartSeriesOwner as IDataReader);
                        if (m_chartSeriesOwner is SampleDataSeries)
                        {
                            SampleDataSeries sampleSeries = (m_chartSeriesOwner as SampleDataSeries);
                            iIndexMinDistance = sampleSeries.GetSampleIndex(m_dXValue);
                            if (iIndexMinDistance + 1 < sampleSeries.m_iSingleChannelPointsCount)
                            {
                                double xNext = reader.GetX(iIndexMinDistance + 1);
                                if (Math.Abs(m_dXValue - xNext) < Math.Abs(m_dXValue - reader.GetX(iIndexMinDistance)))
                                {
                                    iIndexMinDistance++;
                                }
                            }
                        }
                        else
                        {
                            iIndexMinDistance = SeriesBaseXY.GetStartMatrix(reader, m_dXValue, reader.GetChannelPointsCount());
                        }
                        // The nearest reader point supplies both the snapped X value and its Y
                        // pixel. When no point is found the method returns false below.
                        if (0 <= iIndexMinDistance)
                        {
                            minDataPointX = reader.GetX(iIndexMinDistance);
                            tempResult.CoordBottom = tempResult.CoordTop = m_owner.ValueToCoordNonDPI(reader.GetY(iIndexMinDistance));
                        }
                        else
                        {
                            tempResult.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
                        }
                    }
                    if (0 <= iIndexMinDistance)
                    {
                        tempResult.MinIndex = iIndexMinDistance;
                        tempResult.NearestX = xAxis.ValueToCoordNonDPI(minDataPointX, xMinimum, xMaximum);
                        tempResult.PointCount = 1;
                        tempResult.SolveStatus = LineSeriesSolveStatus.OK;
                    }
                    else
                    {
                        return false;
                    }
                }
                // The snapped X is used only for data axis index 0 and iMode 1. Other cases
                // convert the stored X within the current segment instead.
                if (tempResult.SolveStatus == LineSeriesSolveStatus.OK && iDataXAxisIndex == 0 && iMode == 1)
                {
                    selectedCoordinateX = tempResult.NearestX;
                    // Without clipping the marker is always shown. With clipping it must either
                    // sit inside [left, right) on a non-scrolling axis, or have its half-width
                    // overlap the graph. For example, with left 50 and width 10, a marker at 47
                    // still qualifies because 52 is at least 50.
                    if (!m_bClipInsideGraph ||
                        (xAxis.m_enumScrollMode == XAxisScrollMode.None &&
                        fGraphLeft <= selectedCoordinateX &&
                        selectedCoordinateX < fGraphRight
                    ||
                        fGraphLeft <= selectedCoordinateX + DrawStyle.m_dWidth / 2d &&
                        selectedCoordinateX - DrawStyle.m_dWidth / 2d <= fGraphRight))
                    {
                        // While dragging, the drag X is pinned to the snapped point's X so the
                        // marker lands on the data point when released.
                        if (m_bDragged)
                        {
                            if (m_chartSeriesOwner is FreeformPointLineSeries)
                            {
                                FreeformPointLineSeries freeformSeries = (m_chartSeriesOwner as FreeformPointLineSeries);
                                if (freeformSeries.m_pointsType == PointsType.Normal)
                                {
                                    m_ptDragValue.m_X = freeformSeries.m_aPoints[tempResult.MinIndex].X;
                                }
                                else
                                {
                                    m_ptDragValue.m_X = freeformSeries.m_aPointsWithErrors[tempResult.MinIndex].X;
                                }
                            }
                            else
                            {
                                m_ptDragValue.m_X = minDataPointX;
                            }
                        }
                    }
                    else
                    {
                        //not in current view - hide event marker
                        return false;
                    }
                }
                else
                {
                    selectedCoordinateX = (float)xAxis.ValueToCoordInSegment(xMinimum, dAxisStart, dAxisEnd, m_dXValue, dAxisRange, iSegment, fGraphLeft, fGraphRight);
                }
            }
            else
            {
                selectedCoordinateX = (float)xAxis.ValueToCoordInSegment(xMinimum, dAxisStart, dAxisEnd, m_dXValue, dAxisRange, iSegment, fGraphLeft, fGraphRight);
            }

            bool objectImplementsTrackable = series is ITrackable;
            bool objectIsHighLowSeriesBase = series is HighLowSeriesBase;
            // Resolves the Y pixel from the vertical mode. TrackSeries depends on the series type,
            // and the other modes use the stored value, zero, or the graph top and height.
            switch (m_enumVertPosition)
            {
                case SeriesEventMarkerVerticalPosition.TrackSeries:
                    if (series is FreeformPointLineSeries)
                    {
                        FreeformPointLineSeries freeformSeries = (series as FreeformPointLineSeries);
                        // X-axis solving is switched off when an AtXValue marker with a hollow
                        // Y-axis symbol sits on a visible line, so the marker keeps its own X and
                        // only Y follows the series.
                        bool bDisableSolvingForXAxisEventMarkerForCleanVerticalLineRendering = m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue && freeformSeries.m_bLineVisible
                            && m_symbol != null && (m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxis || m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxisActive);
                        if (tempResult.SolveStatus != LineSeriesSolveStatus.OK)
                        {
                            tempResult = SolveLineSeriesCoordinate(xMinimum, xMaximum, freeformSeries, bDisableSolvingForXAxisEventMarkerForCleanVerticalLineRendering);
                        }

                        if (tempResult.SolveStatus == LineSeriesSolveStatus.OK)
                        {
                            if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints)
                            {
                                selectedCoordinateX = tempResult.NearestX;
                            }
                            normalPasteCoordinateY = tempResult.CoordTop;
                        }
                    }
                    else if (series is LiteFreeformLineSeries)
                    {
                        LiteFreeformLineSeries liteSeries = (series as LiteFreeformLineSeries);
                        bool bDisableSolvingForXAxisEventMarkerForCleanVerticalLineRendering = m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue && liteSeries.m_bVisible && m_symbol != null && (m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxis || m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxisActive);
                        if (tempResult.SolveStatus != LineSeriesSolveStatus.OK)
                        {
                            tempResult = SolveLineSeriesCoordinate(xMinimum, xMaximum, liteSeries, bDisableSolvingForXAxisEventMarkerForCleanVerticalLineRendering);
                        }
                        if (tempResult.SolveStatus == LineSeriesSolveStatus.OK)
                        {
                            if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints)
                            {
                                selectedCoordinateX = tempResult.NearestX;
                            }
                            normalPasteCoordinateY = tempResult.CoordTop;
                        }
                    }
                    else if (objectImplementsTrackable)
                    {
                        // The trackable series is queried only when clipping is off or XValue lies
                        // within the axis range. High-low series use the top coordinate, and
                        // others use the midpoint of top and bottom. For example, 100 and 140 give
                        // 120.
                        if (!m_bClipInsideGraph || (m_dXValue >= xMinimum && m_dXValue <= xMaximum))
                        {
                            tempResult = trackSolver(selectedCoordinateX, iDataXAxisIndex, -1);
                            if (tempResult.SolveStatus == LineSeriesSolveStatus.OK)
                            {
                                if (objectIsHighLowSeriesBase)
                                {
                                    normalPasteCoordinateY = tempResult.CoordTop;
                                }
                                else
                                {
                                    normalPasteCoordinateY = (tempResult.CoordTop + tempResult.CoordBottom) / 2f;
                                }
                                m_fLastTrackedCoordY = normalPasteCoordinateY;
                            }
                        }
                        else
                        {
                            //outside current x-axis view range - use latest available y-value
                            normalPasteCoordinateY = m_fLastTrackedCoordY;
                        }
                        // Tracking an ITrackable series can request highlighting through the
                        // caller's flag.
                        if (bHighlightTracked)
                        {
                            highlighted = true;
                        }
                    }
                    else
                    {
                        // A series that cannot be tracked leaves the marker detached at zero
                        // coordinates and sets detachedMarker for the caller.
                        normalPasteCoordinateY = eventMarkerCoordinateY = 0f;
                        selectedCoordinateX = 0f;
                        detachedMarker = true;
                    }
                    // Hollow Y-axis markers on point-line series take Y from the series' own
                    // event-marker coordinate logic. The track solver is consulted first unless a
                    // solution already exists or the series is freeform.
                    if (series is PointLineSeriesBase && IsHollowYAxisShape())
                    {
                        if (tempResult.SolveStatus != LineSeriesSolveStatus.OK && !(series is FreeformPointLineSeries))
                        {
                            tempResult = trackSolver(selectedCoordinateX, iDataXAxisIndex, -1);
                        }
                        if (tempResult.SolveStatus == LineSeriesSolveStatus.OK)
                        {
                            // Snapping modes use the solved X. Otherwise the previously computed X
                            // is kept.
                            float coordX = (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints) ? tempResult.NearestX : selectedCoordinateX;
                            selectedCoordinateX = coordX;
                            if (series is HighLowSeriesBase)
                            {
                                (series as HighLowSeriesBase).UpdateEventMarkerCoordinateY(ref coordX, tempResult, true, ref normalPasteCoordinateY, ref eventMarkerCoordinateY, xMinimum, xMaximum);
                                // This records whether the series produced two distinct Y
                                // positions.
                                singularPosition = eventMarkerCoordinateY != normalPasteCoordinateY;
                            }
                            else if (series is FreeformPointLineSeries)
                            {
                                // Freeform series place the hollow Y-axis marker at the solved
                                // bottom coordinate.
                                normalPasteCoordinateY = tempResult.CoordBottom;
                            }
                            else
                            {
                                normalPasteCoordinateY = series.UpdateEventMarkerCoordinateY(ref coordX, false, tempResult,
                                    new DigitalLineSeriesCoordinateSolveResult(), m_enumVertPosition == SeriesEventMarkerVerticalPosition.TrackSeries, xMinimum, xMaximum, null);
                            }
                        }
                    }
                    break;
                case SeriesEventMarkerVerticalPosition.AtYValue:
                    normalPasteCoordinateY = m_owner.ValueToCoordNonDPI(m_dYValue);
                    break;
                case SeriesEventMarkerVerticalPosition.ZeroLevel:
                    normalPasteCoordinateY = m_owner.ValueToCoordNonDPI(0d);
                    break;
                case SeriesEventMarkerVerticalPosition.YAxisTop:
                    normalPasteCoordinateY = fGraphTop;
                    break;
                case SeriesEventMarkerVerticalPosition.YAxisCenter:
                    // YAxisCenter and the default both use the graph's vertical middle. For
                    // example, top 40 and height 300 give 190, while YAxisBottom gives 340.
                    normalPasteCoordinateY = fGraphTop + fGraphHeight / 2f;
                    break;
                case SeriesEventMarkerVerticalPosition.YAxisBottom:
                    normalPasteCoordinateY = fGraphTop + fGraphHeight;
                    break;
                default:
                    normalPasteCoordinateY = fGraphTop + fGraphHeight / 2f;
                    break;
            }
            if (m_bDragged)
            {
                // While dragging, Y follows the drag point in AtYValue mode, or when the series is
                // neither trackable nor freeform. Otherwise the tracked Y is kept.
                if (!objectImplementsTrackable && !(series is FreeformPointLineSeries) || m_enumVertPosition == SeriesEventMarkerVerticalPosition.AtYValue)
                {
                    normalPasteCoordinateY = m_owner.ValueToCoordNonDPI(m_ptDragValue.m_Y);
                }
            }
            else
            {
                // When not dragging, the drag point is rebuilt from the final pixels so the next
                // drag starts exactly where the marker is drawn.
                double xValue;
                xAxis.CoordToValue((int)selectedCoordinateX, out xValue, m_bClipInsideGraph);
                double yValue;
                m_owner.CoordToValue(normalPasteCoordinateY, out yValue);
                m_ptDragValue = new PointDouble2D(xValue, yValue);
            }
            // The pixel offset is added only to the output coordinates, after the drag point was
            // computed, so it never feeds back into the stored values.
            if (m_offset != null)
            {
                selectedCoordinateX = selectedCoordinateX + m_offset.m_iX;
                normalPasteCoordinateY = normalPasteCoordinateY + m_offset.m_iY;
                eventMarkerCoordinateY = eventMarkerCoordinateY + m_offset.m_iY;
            }
            m_bForceRedraw = false;

            return true;
        }

        /// <summary>
        /// Returns an empty string for every marker.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
        /// <summary>
        /// Freezable requires this factory for cloning, and it returns a marker built with the
        /// parameterless constructor.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new SeriesEventMarker();
        }

        #endregion
    }
}
