using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.Views.ViewXY;
using RD = ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting.SeriesXY
{
    /// <summary>
    /// Constant line is a horizontal line attached to a Y-axis value.
    /// </summary>
    [DescriptionAttribute("Constant line is a horizontal line attached to a Y-axis value.")]
    [Serializable]
    public class ConstantLine : SeriesBaseXY
    {


        #region Appearances.

        /// <summary>
        /// Title of series.
        /// </summary>
        internal SeriesTitle m_title;

        /// <summary>
        /// LineStyle.
        /// </summary>
        internal LineStyle m_lineStyle;

        #endregion

        #region Series creation.

        /// <summary>
        /// ConstantLine Y-axis value.
        /// </summary>
        internal double m_dValue;

        /// <summary>
        /// ConstantLine state of draw, behind or on front of LineStyle.
        /// </summary>
        internal bool m_bIsBehind;

        /// <summary>
        /// User settable Flag to enable/disable user moving the Constant line.
        /// </summary>
        internal bool m_bMouseMove = true;

        #endregion

        #region Internal states.

        /// <summary>
        /// Precalced rect of the actual line position in device independent coordinates. Y position will be updated.
        /// </summary>
        [NonSerialized]
        internal RD.RectangleRD m_rect;

        /// <summary>
        /// Precalced half coordinate in device independent coordinates.
        /// </summary>
        [NonSerialized]
        internal float m_yHalf;

        /// <summary>
        /// Need to update position.
        /// </summary>
        [NonSerialized]
        internal bool m_bUpdateDIP = true;

        // Draw state the chart builds and reads (in order: the line, the legend icon line, the first-render flag and the
        // last render rectangle's end X).
        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData rbnfn;
        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData rbnek;
        [NonSerialized]
        internal bool rbnbs = true;
        [NonSerialized]
        internal float rbnbt;

        #endregion

        /// <summary>
        /// Offset between mouse Y position and constant line mouse position on start of drag.
        /// </summary>
        [NonSerialized]
        private int m_iOffset = 0;

        #region Event types

        /// <summary>
        /// The delegate to use for handlers that receive the ValueChanged event.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        [DescriptionAttribute("The delegate to use for handlers that receive the ValueChanged event.")]
        public delegate void ValueChangedEventHandler(object sender, ValueChangedEventArgs e);

        /// <summary>
        /// Value has been changed.
        /// </summary>
        [DescriptionAttribute("Value has been changed.")]
        [field: NonSerialized]
        public event ValueChangedEventHandler ValueChanged;

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public ConstantLine()
        {
            Construct();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner">Chart that owns this series.</param>
        /// <param name="axisX">Assigned horizontal axis.</param>
        /// <param name="axisY">Assigned vertical axis.</param>
        public ConstantLine(Views.ViewXY.ViewXY owner, AxisX axisX, AxisY axisY) : base((IChartNode)owner)
        {
            m_axisY = axisY;
            m_axisX = axisX;
            SetNewParent(owner);

            Construct();
        }

        #endregion

        /// <summary>
        /// Partial class constructor
        /// </summary>
        protected override void Construct()
        {
            base.Construct();

            CreateDefaultLineStyle();
            CreateDefaultTitle();
        }

        /// <summary>
        /// Destructor
        /// </summary>
        /// <param name="disposing">If false, called from finalizer.</param>
        protected override void Dispose(bool disposing)
        {
            // Owned draw data, style and title are disposed only on an explicit dispose.
            // References are cleared in both paths.
            if (disposing)
            {
                // free managed resources

                global::ElvaRo.RenderingEngine.DrawData.Dispose(rbnfn);
                global::ElvaRo.RenderingEngine.DrawData.Dispose(rbnek);

                m_lineStyle?.Dispose();
                m_title?.Dispose();
            }

            rbnfn = null;
            rbnek = null;
            m_lineStyle = null;
            m_title = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates default line style for the object.
        /// </summary>
        private void CreateDefaultLineStyle()
        {
            if (m_lineStyle != null)
            {
                m_lineStyle.Dispose();
            }
            m_lineStyle = new LineStyle((IChartNode)this);
            // SetCurrentValue keeps the dependency property in step without replacing a local
            // value set by the user.
            SetCurrentValue(LineStyleProperty, m_lineStyle);
        }

        /// <summary>
        /// Create default title for the object.
        /// </summary>
        private void CreateDefaultTitle()
        {
            if (m_title != null)
            {
                m_title.Dispose();
            }
            m_title = new SeriesTitle(this, FontUsage.SeriesTitle);
            // The default title has no shadow, is aligned right and top, and is black. The
            // matching dependency properties are then set so they show the same state.
            m_title.m_shadow.m_style = TextShadowStyle.Off;
            m_title.m_enumHorizAlign = AlignmentHorizontal.Right;
            m_title.m_enumVertAlign = AlignmentVertical.Top;
            ChartTools.SetColorAndUpdateColorWPF(ref m_title.m_colorRD, RD.ColorRD.Black, ref m_title.m_colorUI);
            m_title.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_title.m_shadow.m_style);
            m_title.SetCurrentValue(SeriesTitle.HorizontalAlignProperty, m_title.m_enumHorizAlign);
            m_title.SetCurrentValue(SeriesTitle.VerticalAlignProperty, m_title.m_enumVertAlign);
            m_title.SetCurrentValue(TitleBase.ColorProperty, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_title.m_colorRD));
            SetCurrentValue(TitleProperty, m_title);
        }

        /// <summary>
        /// Gets legend text and whether the series is shown in the legend.
        /// </summary>
        /// <returns></returns>
        internal override bool GetXAxisUnitScaleExtension(out string text)
        {
            text = m_title.m_strTitleText;
            return m_bShowInLegendBox;
        }

        /// <summary>
        /// Gets primary color used in legend.
        /// </summary>
        /// <returns>ColorRD</returns>
        internal override RD.ColorRD GetLegendBoxColor()
        {
            return m_title.m_colorRD;
        }

        /// <summary>
        /// Gets series title used in legend.
        /// </summary>
        /// <returns>Series title.</returns>
        internal override SeriesTitle GetLegendBoxText()
        {
            return m_title;
        }

        /// <summary>
        /// Called when binary deserialization happens.
        /// </summary>
        /// <param name="context">StreamingContext</param>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            m_bUpdateDIP = true;
            // The render color is derived again from the UI color after deserialization, and the
            // position is marked for recalculation.
            m_title.m_colorRD = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_title.m_colorUI);
        }

        /// <summary>
        /// Attaches the series to a chart.
        /// </summary>
        /// <param name="owner">To which the series is attached to.</param>
        internal override bool SetNewParent(IChartNodeInt owner)
        {
            bool bChanged = base.SetNewParent(owner);

            if (m_lineStyle == null)
            {
                CreateDefaultLineStyle();
            }
            else
            {
                bChanged |= m_lineStyle.SetNewParent(this);
            }

            if (m_title == null)
            {
                CreateDefaultTitle();
            }
            else
            {
                bChanged |= m_title.SetNewParent(this);
            }

            if (global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
            { // Attach to a chart.
                // Axes not set directly are looked up by their stored index once a valid chart is
                // available. A missing axis list leaves the axis null.
                if (m_axisX == null && m_iAssignXAxisIndex >= 0)
                {
                    m_axisX = (m_Chart.m_viewXY.m_listXAxes != null) ? m_Chart.m_viewXY.m_listXAxes[m_iAssignXAxisIndex] : null;
                }
                if (m_axisY == null && m_iAssignYAxisIndex >= 0)
                {
                    m_axisY = (m_Chart.m_viewXY.m_listYAxes != null) ? m_Chart.m_viewXY.m_listYAxes[m_iAssignYAxisIndex] : null;
                }
            }
            return bChanged;
        }

        #region Title.

        /// <summary>
        /// Sets a new series title.
        /// </summary>
        /// <param name="title">New title.</param>
        private void SetTitle(SeriesTitle title)
        {
            // The old title is disposed only when it is being replaced by another object. Passing
            // null installs a default title instead of leaving none.
            if (m_title != null && m_title != title)
            {
                m_title.Dispose();
            }
            m_title = title;
            if (m_title != null)
            {
                m_title.SetNewParent(this);
            }
            else
            {
                CreateDefaultTitle();
            }
        }

        #endregion
        #region Line style.

        /// <summary>
        /// Sets a new line style.
        /// </summary>
        /// <param name="style">LineStyle.</param>
        private void SetLineStyle(LineStyle style)
        {
            // The same ownership rule as for the title: a replaced style is disposed, and null
            // falls back to a default style.
            if (m_lineStyle != null && m_lineStyle != style)
            {
                m_lineStyle.Dispose();
            }
            m_lineStyle = style;
            if (m_lineStyle != null)
            {
                m_lineStyle.SetNewParent(this);
            }
            else
            {
                CreateDefaultLineStyle();
            }
        }

        #endregion

        #region Value.

        /// <summary>
        /// Sets Constant line Y-axis values.
        /// </summary>
        /// <param name="value"></param>
        private void SetValue(double value)
        {
            bool bNotify = false;
            // Notification and view update happen only when the value actually changes. The field
            // is still assigned in either case.
            if (m_dValue != value)
            {
                bNotify = true;
            }
            m_dValue = value;

            if (bNotify)
            {
                // View update code 32 is sent for a value change. Bit 32768 is added when a
                // handler sets CancelRendering.
                uint code = 32u;
                bool cancelRendering = false;
                // The handler is copied to a local first, so an unsubscribe between the null check
                // and the call cannot cause a null call.
                ValueChangedEventHandler handler = ValueChanged;
                if (handler != null)
                {
                    ValueChangedEventArgs e = new ValueChangedEventArgs() { NewValue = m_dValue, ConstantLine = this, CancelRendering = cancelRendering };
                    handler(this, e);
                    cancelRendering = e.CancelRendering;
                }
                if (cancelRendering)
                {
                    code |= 32768u;
                }
                SetProperty(code, null);
            }
        }
        #endregion

        /// <summary>
        /// Free cache that uses device resources.
        /// </summary>
        public override void Clear()
        {
        }

        /// <summary>
        /// Free GPU resources.
        /// </summary>
        /// <param name="assigned"></param>
        internal override void FreeDrawData(bool assigned = false)
        {
            m_title?.FreeDrawData();

            // Clearing the half coordinate and setting the update flag forces the line position to
            // be recalculated at the next draw.
            m_yHalf = 0;
            m_bUpdateDIP = true;
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref rbnfn);
            rbnbt = 0f;
            rbnbs = true;
            base.FreeDrawData(assigned);
        }

        internal override void FreeLegendBoxIconData()
        {
            base.FreeLegendBoxIconData();
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref rbnek);
        }

        /// <summary>
        /// Checks whether the position (in DIP) is inside the line rectangle.
        /// </summary>
        /// <param name="x">In DIP.</param>
        /// <param name="y">In DIP.</param>
        /// <returns>Boolean</returns>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            if (useDIP)
            {
                // Pixel coordinates are converted to DIP first, because m_rect is kept in DIP.
                UserInteractiveObject.ConvertIntPairToPx(ref x, ref y);
            }
            return m_rect.Contains(x, y);
        }

        /// <summary>
        /// Set the starting drag point on mouse down event.
        /// </summary>
        protected override void SetItemDragStartPosition()
        {
            base.SetItemDragStartPosition();
            // Stores how far the line was from the grab point, so the line keeps that offset while
            // dragging instead of jumping to the cursor.
            m_iOffset = (int)(m_rect.Y - m_iSelectingMouseY);
        }

        /// <summary>
        /// Handles an interactive device event.
        /// </summary>
        /// <param name="e">UserInteractiveDeviceEventArgs data</param>
        /// <param name="enumEvent">Interaction event type.</param>
        /// <param name="enumUpDown">Interaction event index info.</param>
        /// <param name="forcedEventProcessing">True: Constant line is dragged, so it requests mouse events forced from chart.</param>
        /// <param name="showCursorIdle"></param>
        /// <param name="ignoreThisZOrder"></param>
        /// <returns>True: If event was handled.</returns>
        internal override bool InteractiveDeviceStateChanged(UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType enumEvent, global::ElvaRo.Common.InternalEnums.PositionOverStatus enumUpDown, bool forcedEventProcessing, bool showCursorIdle, bool ignoreThisZOrder)
        {
            // Hidden lines, or lines with interaction turned off, never handle mouse events.
            if (!m_bVisible || !m_bUserInteraction)
            {
                return false;
            }
            // The base handler is always called with forced processing enabled, whatever this call
            // received.
            bool bHandled = base.InteractiveDeviceStateChanged(e, enumEvent, enumUpDown, true, showCursorIdle, ignoreThisZOrder);
            // Check if interesting...
            if (m_interactionState == UserInteractiveObject.InteractionState.Idle && m_enumPrevState == UserInteractiveObject.InteractionState.Idle)
            {
                // Not interested.
                return false;
            }

            // Mouse is being dragged when intention to drag was noticed?
            if (m_bMouseMove && m_interactionState == UserInteractiveObject.InteractionState.Selecting)
            {
                // A drag starts only after the mouse moves more than 5 units from the press point,
                // measured as the sum of the X and Y distances. Smaller moves stay as selection.
                if (enumEvent == UserInteractiveDeviceEventType.Moved && (Math.Abs(m_iSelectingMouseX - m_iMouseX) + Math.Abs(m_iSelectingMouseY - m_iMouseY) > 5))
                {   // Drag it up !!!
                    m_interactionState = UserInteractiveObject.InteractionState.Drag;
                    SetItemDragStartPosition();
                    bHandled = true;
                }
            }
            if (m_interactionState == UserInteractiveObject.InteractionState.Drag)
            {
                bHandled = true;
                if (m_axisY != null)
                {
                    double dValue = 0;
                    float lineThickness = 0;
                    if (m_lineStyle != null)
                    {
                        lineThickness = (float)(m_lineStyle.m_dWidth / 2.0);
                    }

                    // The mouse Y plus the grab offset, half the line width and one more unit is
                    // converted to an axis value. Example: width 4, mouse 200, offset -3 gives
                    // position 200.
                    if (m_axisY.CoordToValueNonDPI(m_iMouseY + m_iOffset + lineThickness + 1, out dValue))
                    {
                        Value = dValue;
                    }
                }

                if (enumEvent == UserInteractiveDeviceEventType.ButtonUp)
                {
                    // The cursor is reset only when events are not being forced from the chart.
                    if (!forcedEventProcessing)
                    {
                        SetChartCursor(MouseCursors.Default);
                    }
                    m_interactionState = UserInteractiveObject.InteractionState.IdleOver;
                    bHandled = true;
                }
                else if (m_enumPrevState != UserInteractiveObject.InteractionState.Idle && enumEvent == UserInteractiveDeviceEventType.ButtonUp)
                {
                    m_interactionState = UserInteractiveObject.InteractionState.Release;
                    bHandled = true;
                }
            }

            if (!forcedEventProcessing)
            {
                SetProperCursor();
            }

            return bHandled;
        }

        /// <summary>
        /// Sets proper cursor for user interaction visualization.
        /// </summary>
        public override void SetProperCursor()
        {
            System.Windows.Input.Cursor newcursor = MouseCursors.Default;
            // The split cursor is shown in any interaction state, but only when moving by the user
            // is allowed.
            if (m_bUserInteraction && m_bMouseMove && m_interactionState != UserInteractiveObject.InteractionState.Idle)
            {
                newcursor = MouseCursors.HSplit;
            }
            else
            {
                newcursor = MouseCursors.Default;
            }

            if (global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) && m_Chart.m_viewXY != null)
            {
                m_Chart.m_viewXY.SetChartCursor(newcursor);    // Sets cursor of chart window.                
            }
        }


        #region DependencyProperties

        /// <summary>
        /// Dependency property for ConstantLine title. 
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(SeriesTitle), typeof(ConstantLine), new PropertyMetadata(null, Title_Changed));

        /// <summary>
        /// Called when title value has changed.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="args"></param>
        internal static void Title_Changed(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            ConstantLine series = (ConstantLine)element;
            SeriesTitle value = (SeriesTitle)args.NewValue;
            // This guard stops re-entry. CreateDefaultTitle sets TitleProperty itself, and that
            // calls back here with the title that is already stored.
            if (series.m_title == value)
            {
                return;
            }
            series.SetTitle(value);
            series.SetProperty(0u, null);
        }

        /// <summary>
        /// Gets or sets series title. This is a dependency property.
        /// </summary>
        [DescriptionAttribute("Gets or sets series title. This is a dependency property.")]
        public SeriesTitle Title
        {
            get
            {
                return (SeriesTitle)GetValue(TitleProperty);
            }
            set
            {
                SetValue(TitleProperty, value);
            }
        }


        /// <summary>
        /// Dependency property for LineStyle. 
        /// </summary>
        public static readonly DependencyProperty LineStyleProperty =
            DependencyProperty.Register("LineStyle", typeof(LineStyle), typeof(ConstantLine), new PropertyMetadata(null, LineStyle_Changed));

        /// <summary>
        /// Called when line style has changed. 
        /// </summary>
        /// <param name="element"></param>
        /// <param name="args"></param>
        internal static void LineStyle_Changed(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            ConstantLine series = (ConstantLine)element;
            LineStyle value = (LineStyle)args.NewValue;
            if (series.m_lineStyle == value)
            {
                return;
            }
            series.SetLineStyle(value);
            series.SetProperty(64u, null);
        }

        /// <summary>
        /// Gets or sets line style. This is a dependency property.
        /// </summary>
        [DescriptionAttribute("Gets or sets line style. This is a dependency property.")]
        public LineStyle LineStyle
        {
            get
            {
                return (LineStyle)GetValue(LineStyleProperty);
            }
            set
            {
                SetValue(LineStyleProperty, value);
            }
        }

        /// <summary>
        /// Dependency property for Value
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(ConstantLine), new PropertyMetadata(0.0, Value_Changed));

        /// <summary>
        /// Called when value has changed.
        /// </summary>
        /// <param name="element">Object on which the value was changed.</param>
        /// <param name="args">The event data.</param>
        internal static void Value_Changed(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            ConstantLine series = (ConstantLine)element;
            double newValue = (double)args.NewValue;
            // Returning early when the value is equal avoids a second notification when the value
            // already came from SetValue.
            if (series.m_dValue == newValue)
            {
                return;
            }
            series.SetValue(newValue);
        }

        /// <summary>
        /// Gets or sets constant line value. This is a dependency property.
        /// </summary>
        [DefaultValue(0.0)]
        [DescriptionAttribute("Gets or sets constant line value. This is a dependency property.")]
        public double Value
        {
            get
            {
                return (double)GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }

        /// <summary>
        /// Dependency property for Behind
        /// </summary>
        public static readonly DependencyProperty BehindProperty =
            DependencyProperty.Register("Behind", typeof(bool), typeof(ConstantLine), new PropertyMetadata(false, Behind_Changed));

        /// <summary>
        /// Called when draw value is changed.
        /// </summary>
        /// <param name="element">Object on which the value was changed.</param>
        /// <param name="args">Event data.</param>
        internal static void Behind_Changed(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            ConstantLine series = (ConstantLine)element;
            bool newValue = (bool)args.NewValue;
            if (series.m_bIsBehind == newValue)
            {
                return;
            }
            series.m_bIsBehind = newValue;
            // View code 64 is sent for drawing order changes, the same code used for line style
            // changes.
            series.SetProperty(64u, null);
        }

        /// <summary>
        /// Gets or sets is the constant line behind lineseries or on front of it. This is a dependency property.
        /// </summary>
        [DefaultValue(false)]
        [DescriptionAttribute("Gets or sets is the constant line behind lineseries or on front of it. This is a dependency property.")]
        public bool Behind
        {
            get
            {
                return (bool)GetValue(BehindProperty);
            }
            set
            {
                SetValue(BehindProperty, value);
            }
        }

        /// <summary>
        /// Dependency property for AllowMoveByUser. 
        /// </summary>
        public static readonly DependencyProperty AllowMoveByUserProperty =
            DependencyProperty.Register("AllowMoveByUser", typeof(bool), typeof(ConstantLine), new PropertyMetadata(true, AllowMoveByUser_Changed));

        /// <summary>
        /// AllowMoveByUser value has changed.
        /// </summary>
        /// <param name="element">Object on which the value was changed.</param>
        /// <param name="args">The event data.</param>
        internal static void AllowMoveByUser_Changed(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            ConstantLine series = (ConstantLine)element;
            bool value = (bool)args.NewValue;
            // No view update is sent here. The setting only affects later drag handling and the
            // cursor.
            series.m_bMouseMove = value;
        }

        /// <summary>
        /// Gets or sets if allows user to move the band. This is a dependency property.
        /// </summary>
        [DefaultValue(false)]
        [DescriptionAttribute("Gets or sets if allows user to move the band. This is a dependency property.")]
        public bool AllowMoveByUser
        {
            get
            {
                return (bool)GetValue(AllowMoveByUserProperty);
            }
            set
            {
                SetValue(AllowMoveByUserProperty, value);
            }
        }

        /// <summary>
        /// Creates new instance of ConstantLine.
        /// </summary>
        /// <returns>ConstantLine</returns>
        protected override Freezable CreateInstanceCore()
        {
            return new ConstantLine();
        }
        #endregion
    }
}
