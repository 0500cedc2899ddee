/*
 * Draws a horizontal line at a Y-axis value, with a title and a line style as owned child nodes.
 * Construct creates the children, and the title supplies the legend text and color. A mouse drag
 * turns the pointer's Y coordinate back into a value through the Y axis. Value changes go through
 * SetValue, which raises ValueChanged and lets its handler add a cancel flag to the
 * property-change notification. ChangeParentChartNode reattaches or recreates the children and
 * resolves the axes from stored indexes when they are missing.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.ComponentModel;

using lcAxis2D = ElvaRo.WinForms.Charting.Axes;
using lcView2DXY = ElvaRo.WinForms.Charting.Views.ViewXY;
using lcTitle = ElvaRo.WinForms.Charting.Titles;
using lcRenderingDefinitions = ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.SeriesXY
{
    [Serializable]
    [Description("Constant line is a horizontal line attached to a Y-axis value.")]
    public class ConstantLine : SeriesBaseXY
    {
        #region Construct, Dispose
        /// <summary>
        /// Without axes, the line can resolve them later in ChangeParentChartNode from the stored
        /// axis indexes.
        /// </summary>
        public ConstantLine()
        {
            Construct();
        }

        public ConstantLine(lcView2DXY.ViewXY owner, lcAxis2D.AxisX axisX, lcAxis2D.AxisY axisY)
        : base(owner)
        {
            // The axes are set before UpdateAxisIndexes and Construct, which run with them already
            // in place.
            m_axisY = axisY;
            m_axisX = axisX;
            UpdateAxisIndexes(owner);

            Construct();
        }

        /// <summary>
        /// The base runs first, then the line style and title are created; each helper disposes an
        /// existing instance before replacing it.
        /// </summary>
        protected override void Construct()
        {
            base.Construct();
            ConstructLineStyle();
            ConstructTitle();
        }

        /// <summary>
        /// Children and draw data are disposed only on an explicit dispose, but all references are
        /// cleared on both paths.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ElvaRo.RenderingEngine.DrawData.Dispose(m_lineDrawData);
                ElvaRo.RenderingEngine.DrawData.Dispose(m_statisticsDrawData);
                if (m_lineStyle != null)
                {
                    m_lineStyle.Dispose();
                }
                if (m_title != null)
                {
                    m_title.Dispose();
                }
            }
            m_lineDrawData = null;
            m_statisticsDrawData = null;
            m_lineStyle = null;
            m_title = null;
            base.Dispose(disposing);
        }

        #endregion Construct, Dispose


        #region class members


        #region "Styling"
        /// <summary>
        /// constant line title<br/>
        /// </summary>
        internal lcTitle.SeriesTitle m_title;


        /// <summary>
        /// constant line style<br/>
        /// </summary>
        internal LineStyle m_lineStyle;
        #endregion

        #region "Value"
        /// <summary>
        /// constant line Y-value<br/>
        /// </summary>
        internal double m_dValue;
        /// <summary>
        /// is the line drawn behind other series<br/>
        /// </summary>
        internal bool m_bIsBehind;
        #endregion

        #region "User Interaction"
        /// <summary>
        /// if false the user cannot move the line with mouse<br/>
        /// </summary>
        internal bool m_bMouseMove = true;
        #endregion

        #region "Run-Time Values"
        /// <summary>
        /// Set again by deserialization and FreeDrawData.
        /// </summary>
        [NonSerialized]
        internal bool m_bNeedsUpdate = true;
        [NonSerialized]
        internal ElvaRo.RenderingEngine.DrawData m_lineDrawData;
        [NonSerialized]
        internal ElvaRo.RenderingEngine.DrawData m_statisticsDrawData;
        /// <summary>
        /// The pixel rectangle used by IsPositionOver for hit testing and by
        /// SetItemDragStartPosition for the drag offset.
        /// </summary>
        [NonSerialized]
        internal lcRenderingDefinitions.RectangleRD m_lineRect;
        #endregion

        #region "Drawing data"

        /// <summary>
        /// Reset to 0 whenever FreeDrawData runs.
        /// </summary>
        [NonSerialized]
        internal float m_fDrawnPosition;
        // Draw state that the chart reads under these names (m_bFirstRender, m_fLastRenderRectEndX).
        [NonSerialized]
        internal bool nauag = true;
        [NonSerialized]
        internal float nauah;
        /// <summary>
        /// The distance from the click to the top of the line, kept so that a drag moves the line
        /// by the pointer's motion instead of snapping it to the pointer.
        /// </summary>
        [NonSerialized]
        private int m_iDragOffsetY;

        #endregion

        #region Events

#pragma warning disable
        /// <summary>
        /// The delegate to use for handlers that receive the ValueChanged event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the ValueChanged event.")]
        public delegate void ValueChangedEventHandler(object sender, ValueChangedEventArgs e);
#pragma warning restore

        /// <summary>
        /// value has been changed
        /// </summary>
        [Description("Value has been changed.")]
        [field: NonSerialized]
        public event ValueChangedEventHandler ValueChanged;

        #endregion
        #endregion class members

        #region class methods


        #region Configuration

        /// <summary>Returns true/false if series is visible in legend box.</summary>
        /// <param name="title">Series name to be placed in legendbox</param>
        internal override bool IsShownInLegendBox(out string title)
        {
            // The legend text comes from the title, not from a separate series name.
            title = m_title.m_strTitleText;
            return m_bShowInLegendBox;
        }


        #region Color
        /// <summary>
        /// Returns the single main color of the ConstantLine e.g. for LegendBox
        /// </summary>
        /// <returns></returns>
        internal override lcRenderingDefinitions.ColorRD GetMainColor()
        {
            // The legend color is the title color, not the line style color.
            return m_title.m_color;
        }
        #endregion

        internal override lcTitle.SeriesTitle GetTitle()
        {
            return m_title;
        }


        #endregion Configuration

        #region Title
        /// <summary>
        /// constant line title<br/>
        /// </summary>
        [Description("Series title.")]
        public lcTitle.SeriesTitle Title
        {
            get { return this.m_title; }
            // The setter goes through SetTitle, which disposes a replaced title and builds a
            // default one when given null.
            set
            {
                SetTitle(value);
                ExecPropertyChanged(this, this, 0u, "");
            }
        }


        /// <summary>
        /// Called at deserialization
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // The render color is rebuilt from the serialized UI color, and the line is marked for
            // redraw.
            m_bNeedsUpdate = true;
            m_title.m_color = ChartExtensions.ColorToRD(m_title.m_colorUI);
        }
        #endregion


        #region LineStyle
        /// <summary>
        /// constant line style<br/>
        /// </summary>
        [Description("Line style.")]
        public LineStyle LineStyle
        {
            get { return this.m_lineStyle; }
            // SetLineStyle disposes a replaced style and builds a default one for null; this
            // setter notifies with flag 64u, unlike the 0u the title setter uses.
            set
            {
                SetLineStyle(value);

                ExecPropertyChanged(this, this, 64u, "");
            }
        }

        #endregion



        #region Construct/Destruct
        #region ChangeParentChartNode(s)
        /// <summary>
        /// Returns true when the base or either existing child reports a change; a child that is
        /// recreated because it was null does not add to the result.
        /// </summary>
        internal override bool ChangeParentChartNode(IChartNodeInt parent)
        {
            bool bChanged = base.ChangeParentChartNode(parent);
            if (m_lineStyle == null)
            {
                ConstructLineStyle();
            }
            else
            {
                bChanged |= m_lineStyle.ChangeParentChartNode(this);
            }
            if (m_title == null)
            {
                ConstructTitle();
            }
            else
            {
                bChanged |= m_title.ChangeParentChartNode(this);
            }
            // A missing axis is looked up by its stored index only when the chart is valid and the
            // index is not negative; a null axis list leaves it null.
            if (ChartExtensions.IsValid(m_Chart, false))
            {
                if (m_axisX == null && m_iAssignXAxisIndex >= 0)
                {
                    m_axisX = (m_Chart.m_viewXY.m_listXAxes != null) ? (m_Chart.m_viewXY.m_listXAxes[m_iAssignXAxisIndex]) : null;
                }
                if (m_axisY == null && m_iAssignYAxisIndex >= 0)
                {
                    m_axisY = (m_Chart.m_viewXY.m_listYAxes != null) ? (m_Chart.m_viewXY.m_listYAxes[m_iAssignYAxisIndex]) : null;
                }
            }
            return bChanged;
        }
        /// <summary>
        /// Default title: no shadow, right and top alignment, and black set in both the render and
        /// UI color fields.
        /// </summary>
        private void ConstructTitle()
        {
            if (m_title != null)
            {
                m_title.Dispose();
            }
            m_title = new lcTitle.SeriesTitle(this);
            m_title.m_shadow.m_style = TextShadowStyle.Off;
            m_title.m_enumHorizAlign = AlignmentHorizontal.Right;
            m_title.m_enumVertAlign = AlignmentVertical.Top;
            ChartTools.AssignColor(ref m_title.m_color, lcRenderingDefinitions.ColorRD.Black, ref m_title.m_colorUI);
        }

        private void ConstructLineStyle()
        {
            if (m_lineStyle != null)
            {
                m_lineStyle.Dispose();
            }
            m_lineStyle = new LineStyle(this);
        }
        #endregion
        #region SetEx(PropertyEx)(s)
        /// <summary>
        /// The old title is disposed only when it is a different object, so assigning the current
        /// title again keeps it alive.
        /// </summary>
        private void SetTitle(lcTitle.SeriesTitle value)
        {
            if (this.m_title != null && m_title != value)
            {
                this.m_title.Dispose();
            }
            this.m_title = value;
            if (m_title != null)
            {
                m_title.ChangeParentChartNode(this);
            }
            else
            {
                ConstructTitle();
            }
        }

        private void SetLineStyle(LineStyle value)
        {
            if (m_lineStyle != null && m_lineStyle != value)
            {
                this.m_lineStyle.Dispose();
            }
            this.m_lineStyle = value;
            if (m_lineStyle != null)
            {
                m_lineStyle.ChangeParentChartNode(this);
            }
            else
            {
                ConstructLineStyle();
            }
        }
        #endregion
        #endregion



        #region FreeColorData
        /// <summary>
        /// Only line and title draw data are freed here; statistics draw data is left to
        /// DisposeDataStatistics.
        /// </summary>
        internal override void FreeDrawData(bool disposeStatistics = false)
        {
            // Dispose title data.
            if (m_title != null)
            {
                m_title.FreeDrawData();
            }

            ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_lineDrawData);

            m_fDrawnPosition = 0;
            m_bNeedsUpdate = true;

            base.FreeDrawData(disposeStatistics);
        }

        internal override void DisposeDataStatistics()
        {
            ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_statisticsDrawData);
            base.DisposeDataStatistics();
        }
        #endregion


        #region Position
        /// <summary>
        /// get/set value<br/>
        /// </summary>
        [Description("Constant line value.")]
        [DefaultValue(typeof(double), "0")]
        public double Value
        {
            get { return this.m_dValue; }

            set { SetValue(value); }
        }

        /// <summary>
        /// get/set whether the line is drawn behind other series<br/>
        /// </summary>
        [Description("Is the constant line behind lineseries or on front of it.")]
        [DefaultValue(false)]
        public bool Behind
        {
            get { return this.m_bIsBehind; }

            set
            {
                this.m_bIsBehind = value;
                ExecPropertyChanged(this, this, 0u, "");
            }
        }
        #endregion Position

        #region UserInteraction
        /// <summary>
        /// if e.g. does not allow user interaction just don't allow mouse to move it<br/>
        /// </summary>
        [Description("Allows moving the constant line by user.")]
        [DefaultValue(false)]
        public bool AllowMoveByUser
        {
            get { return this.m_bMouseMove; }
            set { m_bMouseMove = value; }
        }

        #region Eventhandlers

        #region IsPositionOver
        /// <summary>
        /// Returns true if the position <x,y> is over this object<br/>
        /// </summary>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // m_lineRect is compared in pixels, so DIP coordinates are converted first.
            if (useDIP)
                UserInteractiveObject.DipToPixels(ref x, ref y);
            return m_lineRect.Contains(x, y);
        }
        #endregion


        #region SetItemDragStartPosition
        protected override void SetItemDragStartPosition()
        {
            base.SetItemDragStartPosition();

            // For example, a line top at 200 and a click at 203 give an offset of -3.
            m_iDragOffsetY = (int)(m_lineRect.Y - m_iMouseYClick);
        }

        #endregion


        /// <summary>
        /// Returns whether the event was used. The base runs with cursorAlreadySet true so that it
        /// leaves the cursor alone, and this method sets it at the end.
        /// </summary>
        internal override bool ProcessUserInteraction(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType eventType, ElvaRo.Common.InternalEnums.PositionOverStatus route, bool cursorAlreadySet, bool isHandled, bool isPrimary)
        {
            // Check is visible.
            if (!m_bVisible || !m_bUserInteraction)
            {
                return false;
            }

            // Check base.
            bool bResult = base.ProcessUserInteraction(args, eventType, route, true, isHandled, isPrimary);


            // When both the current and previous states are idle, the event does not concern this
            // line.
            if (m_eInteraction == UserInteractiveObject.InteractionState.Idle && m_eInteractionPrev == UserInteractiveObject.InteractionState.Idle)
            {
                return false;
            }

            // A drag starts from Selecting only when moving is allowed and the pointer has moved
            // more than 5 pixels in summed X and Y distance. For example, 3 right and 3 down is 6
            // and starts a drag, while 2 and 3 is 5 and does not.
            if (m_bMouseMove && m_eInteraction == UserInteractiveObject.InteractionState.Selecting && eventType == UserInteractiveDeviceEventType.Moved && 5 < Math.Abs(m_iMouseXClick - m_iMouseX) + Math.Abs(m_iMouseYClick - m_iMouseY))
            {
                m_eInteraction = UserInteractiveObject.InteractionState.Drag;
                this.SetItemDragStartPosition();
                bResult = true;
            }
            if (m_eInteraction == UserInteractiveObject.InteractionState.Drag)
            {
                bResult = true;
                // Try to set new value.
                if (m_axisY != null)
                {
                    double dVal = 0.0;
                    float halfOfLineWidth = 0;
                    if (m_lineStyle != null)
                    {
                        halfOfLineWidth = (float)(m_lineStyle.m_dWidth / 2.0);
                    }

                    // The line top is rebuilt from the pointer, then half the line width plus 1 is
                    // added before the conversion. For example, pointer 203, offset -3 and width 2
                    // give 202. The Value setter is used so that ValueChanged fires, and only when
                    // CoordToValue succeeds.
                    if (m_axisY.CoordToValue(m_iMouseY + m_iDragOffsetY + halfOfLineWidth + 1, out dVal))
                    {
                        Value = dVal;
                    }
                }
                // Button release ends the drag in IdleOver and restores the default cursor unless
                // the caller has already set one.
                if (eventType == UserInteractiveDeviceEventType.ButtonUp)
                {
                    if (!cursorAlreadySet)
                    {
                        SetChartCursor(MouseCursors.Default);
                    }
                    m_eInteraction = UserInteractiveObject.InteractionState.IdleOver;

                    bResult = true;
                }
                else if (m_eInteractionPrev != UserInteractiveObject.InteractionState.Idle && eventType == UserInteractiveDeviceEventType.ButtonUp)
                {
                    // Released over.
                    m_eInteraction = UserInteractiveObject.InteractionState.Release;
                    bResult = true;
                }
            }
            if (!cursorAlreadySet)
            {
                SetProperCursor();
            }
            return bResult;
        }
        #endregion


        #region Cursor
        /// <summary>
        /// Sets the SystemCursor using rules -base.base for mouse over and  own logic
        /// </summary>
        public override void SetProperCursor()
        {
            // Local cursor with the least priority.
            System.Windows.Forms.Cursor cursor = MouseCursors.Default;


            // The split cursor shows in any non-idle state, including hover, when interaction and
            // moving are both allowed.
            if (m_bUserInteraction && m_bMouseMove && m_eInteraction != UserInteractiveObject.InteractionState.Idle)
            {
                cursor = MouseCursors.HSplit;
            }
            else
            {
                cursor = MouseCursors.Default;
            }

            if (ChartExtensions.IsValid(m_Chart, false) && m_Chart.m_viewXY != null)
            {
                m_Chart.m_viewXY.SetChartCursor(cursor);
            }
        }
        #endregion

        #endregion UserInteraction


        #region Clear
        /// <summary>
        /// The line holds no data points, so there is nothing to clear.
        /// </summary>
        public override void Clear()
        {
            // Intentionally left empty.
        }
        #endregion

        /// <summary>
        /// The value is always stored, but only a real change raises ValueChanged and a
        /// notification; setting the same value again is silent.
        /// </summary>
        private void SetValue(double value)
        {
            bool bChanged = false;
            if (this.m_dValue != value)
            {
                bChanged = true;
            }
            m_dValue = value;

            if (bChanged)
            {
                uint eventFlags = 32u;
                bool cancel = false;

                // Copying the event to a local keeps the null check and the call on the same
                // delegate.
                ValueChangedEventHandler handler = this.ValueChanged;
                if (handler != null)
                {
                    ValueChangedEventArgs ev = new ValueChangedEventArgs();
                    ev.NewValue = this.m_dValue;
                    ev.ConstantLine = this;
                    ev.CancelRendering = cancel;
                    handler(this, ev);
                    cancel = ev.CancelRendering;
                }

                if (cancel)
                {
                    // A handler that sets CancelRendering adds flag 32768u to the 32u
                    // notification.
                    eventFlags |= 32768u;
                }

                this.ExecPropertyChanged(this, this, eventFlags, "");
            }
        }
        #endregion class methods
    }
}
