/*
 * Implements a chart series that shades the area between a begin value and an end value on either
 * the X or the Y axis, and lets the user move or resize that area with the mouse. Values come in
 * through SetValues, ValueBegin and ValueEnd. They are clamped to MinLimit and MaxLimit when
 * UseLimits is on, and each real change raises ValuesChanged and then a property-change
 * notification, which can carry a pause-draw flag. The hit tests measure against the clip
 * rectangle lists and m_rectBand, which this class only reads or resets. ProcessUserInteraction
 * turns mouse movement into new values for each axis scale type, and InvokeInteractionEvents
 * reports drags, resizes and button presses. The band owns its title and fill, recreates them when
 * they are missing and disposes them with itself.
 */
using ElvaRo.RenderingDefinitions;
using RenderObject = ElvaRo.RenderingEngine.DrawData;
namespace ElvaRo.WinForms.Charting.SeriesXY
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.Serialization;
    using System.Windows.Forms;
    using ElvaRo.WinForms.Charting.Titles;
    using RenderingDefinitions;
    using BorderType = ElvaRo.WinForms.Charting.BorderType;
    using RenderingEngine;
    
    /// <summary>
    /// Binary-serializable. Fields marked NonSerialized come back at their type defaults after
    /// deserialization, without their initializers, which is why OnDeserialized rebuilds the clip
    /// lists, the band rectangle, the previous-value markers and the render colors.
    /// </summary>
    [Serializable]
    [DescriptionAttribute("Band series is X or Y axis bound vertical or horizontal rectangular area.")]
    public class Band
        : SeriesBaseXY
        , ILegendBoxItem
    {
        // Draw state that the chart reads under these names; the comments give the descriptive names.
        [NonSerialized] internal bool nauag; // m_bFirstRender
        [NonSerialized] internal float nauah = -1f; // m_fLastRenderRectEndX
        [NonSerialized] internal System.Collections.Generic.List<ElvaRo.RenderingDefinitions.RectangleRD> natzy = new System.Collections.Generic.List<ElvaRo.RenderingDefinitions.RectangleRD>(); // m_rectBorderPage0 (created with the band)
        [NonSerialized] internal System.Collections.Generic.List<ElvaRo.RenderingDefinitions.RectangleRD> natzz = new System.Collections.Generic.List<ElvaRo.RenderingDefinitions.RectangleRD>(); // m_rectBorderPage1 (created with the band)
        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public Band()
        {
            // With no owner and no axes, the band still gets its default fill, title and border
            // color; the axes stay unset until assigned elsewhere.
            this.Construct();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="axisX"></param>
        /// <param name="axisY"></param>
        public Band(Views.ViewXY.ViewXY owner, Axes.AxisX axisX, Axes.AxisY axisY)
            : base(owner)
        {
            // The axes and their indexes in owner are set before Construct, which then lays the
            // default fill, title and border color over the base initialization.
            m_axisX = axisX;
            m_axisY = axisY;
            UpdateAxisIndexes(owner);
            this.Construct();
        }
        #endregion

        #region inherited
        /// <summary>
        /// Unlinks the band from its parent view's band list, but only once disposal has completed
        /// and the parent really is a ViewXY with a list to remove from.
        /// </summary>
        internal override void ImplDispose(ChartNode node)
        {
            if (m_bDisposeCompleted && m_Parent is Views.ViewXY.ViewXY viewxy && viewxy.m_listBands != null)
            {
                // node is cast to Band unchecked, so this path expects to be called with the band
                // itself.
                viewxy.m_listBands.Remove((Band)node);
            }
        }

        /// <summary>
        /// Object initialization.
        /// </summary>
        protected override void Construct()
        {
            // Base initialization runs first, so the fill and title created next replace any that
            // the base set up, rather than being overwritten by it.
            base.Construct();
            
            this.CreateDefaultFill();
            this.CreateTitle();

            // m_colorBorderUI has no initializer, so the default render color (black at alpha 128)
            // is pushed through SetBorderColor to give both color fields matching values.
            this.SetBorderColor(ChartExtensions.ToColor(m_colorBorder));
        }
        /// <summary>
        /// Fixed top-right placement, the same alignment CreateTitle gives the title.
        /// </summary>
        internal const AlignmentHorizontal m_enumBorderColorTitleAlignmentHorizontal = AlignmentHorizontal.Right;
        internal const AlignmentVertical m_enumBorderColorTitleAlignmentVertical = AlignmentVertical.Top;
        internal SeriesTitle m_title;

        /// <summary>
        /// Replaces any existing fill, disposing the old one first, so repeated calls from SetFill
        /// or ChangeParentChartNode leave only one fill alive.
        /// </summary>
        private void CreateDefaultFill()
        {
            if (m_fill != null)
            {
                m_fill.Dispose();
            }
            m_fill = new Fill(this);

            // AssignColor sets the render color and its UI twin together; the default is a
            // semi-transparent gradient from silver to gray, both at alpha 150.
            ChartTools.AssignColor(ref m_fill.m_color, ColorRD.FromArgb(150, ColorRD.Silver), ref m_fill.m_colorUI);
            ChartTools.AssignColor(ref m_fill.m_colorGradient, ColorRD.FromArgb(150, ColorRD.Gray), ref m_fill.m_colorGradientUI);
        }

        /// <summary>
        /// Create title.
        /// </summary>
        protected override void CreateTitle()
        {
            // The base title is created first and any title already held here is disposed before
            // the band-specific one replaces it.
            base.CreateTitle();
            if (m_title != null)
            {
                m_title.Dispose();
            }
            // The default title has no shadow, black text aligned top-right and cannot be dragged;
            // its text comes from gtbbp.ljpln.
            m_title = new SeriesTitle(this);
            m_title.m_shadow.m_style = TextShadowStyle.Off;
            m_title.m_strTitleText = global::gtbbp.ljpln(9410);
            m_title.m_enumHorizAlign = AlignmentHorizontal.Right;
            m_title.m_enumVertAlign = AlignmentVertical.Top;
            ChartTools.AssignColor(ref m_title.m_color, ColorRD.Black, ref m_title.m_colorUI);
            m_title.m_bAllowDragging = false;
        }

        /// <summary>
        /// Returns the title text and whether the band is shown in the legend; without a title
        /// there is no name, so the result is null and false.
        /// </summary>
        internal override bool GetSeriesName(out string strText)
        {
            if (m_title != null)
            {
                strText = m_title.m_strTitleText;
                return m_bShowInLegendBox;
            }
            else
            {
                strText = null;
                return false;
            }
        }

        /// <summary>
        /// The legend uses the title color; without a title a default ColorRD is returned.
        /// </summary>
        internal override ElvaRo.RenderingDefinitions.ColorRD GetLegendBoxColor()
        {
            if (m_title != null)
            {
                return m_title.m_color;
            }
            else
            {
                return new ColorRD();
            }
        }

        /// <inheritdoc />
        internal override SeriesTitle GetSeriesTitle()
        {
            return m_title;
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // Owned objects are disposed only on an explicit dispose; the references below are
            // dropped in both cases.
            if (disposing)
            {
                if (m_fill != null)
                {
                    m_fill.Dispose();
                }
                if (m_fillLegendIcon != null)
                {
                    m_fillLegendIcon.Dispose();
                }
                if (m_title != null)
                {
                    m_title.Dispose();
                }
            }

            // Nulling the fields lets later code see a disposed band through its null fill and
            // title, which ChangeParentChartNode would then rebuild.
            m_fill = null;
            m_fillLegendIcon = null;
            m_aClipAreas = null;
            m_borderRenderObject = null;
            m_title = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Hands the field to the base helper by reference so the helper can replace m_title in
        /// place.
        /// </summary>
        private void SetTitle(SeriesTitle value)
        {
            SetTitle(ref m_title, value);
        }
        /// <summary>
        /// Assigning the current fill again is a no-op. Otherwise the old fill is disposed even
        /// though the caller may still hold it, and a new one is reparented to this band.
        /// </summary>
        private void SetFill(Fill value)
        {
            if (m_fill == value)
            {
                return;
            }
            if (m_fill != null)
            {
                m_fill.Dispose();
            }
            m_fill = value;
            if (m_fill != null)
            {
                m_fill.ChangeParentChartNode(this);
            }
            else if (m_bReferenceValidOpenForUse)
            {
                this.CreateDefaultFill();
            }
        }
        /// <summary>
        /// The UI color is the serialized source; the render color is derived from it, so the two
        /// must always be set together through here.
        /// </summary>
        private void SetBorderColor(Color c)
        {
            m_colorBorderUI = c;
            m_colorBorder = ChartExtensions.ColorToRD(m_colorBorderUI);
        }
            
        /// <summary>
        /// Clamps each value independently into [m_dMinLimit, m_dMaxLimit]. For example, with
        /// limits 0 and 10, a begin of -3 becomes 0 and an end of 12 becomes 10, while the
        /// begin/end order is left as it was.
        /// </summary>
        private void ApplyLimits()
        {
            if (m_dValueBegin < m_dMinLimit)
            {
                m_dValueBegin = m_dMinLimit;
            }
            if (m_dValueEnd < m_dMinLimit)
            {
                m_dValueEnd = m_dMinLimit;
            }
            if (m_dValueEnd > m_dMaxLimit)
            {
                m_dValueEnd = m_dMaxLimit;
            }
            if (m_dValueBegin > m_dMaxLimit)
            {
                m_dValueBegin = m_dMaxLimit;
            }
        }

        /// <inheritdoc/>
        [OnDeserialized()]
        protected void OnDeserialized(StreamingContext context)
        {
            // NonSerialized lists would be null after deserialization, and the hit tests iterate
            // them, so they are recreated empty here.
            m_aClipAreas = new List<RectangleRD>();
            m_aExtraClipAreas = new List<RectangleRD>();
            m_rectBand = RectangleRD.Empty;
            // NaN makes the first later comparison in InvokeResizedByUserEvent count as a change,
            // because NaN never equals any value.
            m_prevValueBegin = Double.NaN;
            m_prevValueEnd = Double.NaN;

            // FreeDrawData also resets m_bWasScrolled to true, and m_lastDPIResetVirtualSurface
            // returns to its -1 start value.
            m_bWasScrolled = true;
            m_lastDPIResetVirtualSurface = -1;
            // Only the UI border color is serialized; the render color is rebuilt from it.
            this.SetBorderColor(m_colorBorderUI);
            // The title and fill render colors are rebuilt from their UI colors, so both forms
            // agree after loading.
            m_title.m_color = ChartExtensions.ColorToRD(m_title.m_colorUI);

            // fill
            m_fill.m_color = ChartExtensions.ColorToRD(m_fill.m_colorUI);
            m_fill.m_colorGradient = ChartExtensions.ColorToRD(m_fill.m_colorGradientUI);
            
        }

        /// <inheritdoc/>
        internal override bool ChangeParentChartNode(IChartNodeInt node)
        {
            // After the base reparenting, a missing title or fill is recreated; existing ones are
            // reparented and their results ORed into the return value.
            bool ret = base.ChangeParentChartNode(node);

            if (m_title == null)
            {
                this.CreateTitle();
            }
            else
            {
                ret |= m_title.ChangeParentChartNode(this);
            }

            if (m_fill == null)
            {
                this.CreateDefaultFill();
            }
            else
            {
                ret |= m_fill.ChangeParentChartNode(this);
            }
            return ret;
        }
            
        /// <inheritdoc />
        public override void Clear()
        {
        }

        /// <summary>
        /// Sets band begin and end values.
        /// </summary>
        public void SetValues(double begin, double end)
        {
            // The old values are kept so that NotifyValuesChanged can tell whether anything really
            // changed after limits were applied.
            double oldValBegin = m_dValueBegin;
            double oldValEnd = m_dValueEnd;
            m_dValueBegin = begin;
            m_dValueEnd = end;

            if (m_bUseLimits)
            {
                this.ApplyLimits();
            }

            NotifyValuesChanged(oldValBegin, oldValEnd);
        }

        /// <summary>
        /// Fires only when begin or end differs from the given old value. A NaN old or new value
        /// always counts as different, because NaN compares unequal to everything.
        /// </summary>
        private void NotifyValuesChanged(double oldValBegin, double oldValEnd)
        {
            if (oldValBegin != m_dValueBegin || oldValEnd != m_dValueEnd)
            {
                // Starts from the data-changed flag; the pause-draw flag is added only if a
                // handler asks for it.
                UInt32 changedComponents = ChangedData;

                // events
                bool fFlagCancelRendering = false;
                if (ValuesChanged != null)
                {
                    ValuesChangedEventArgs ev = new ValuesChangedEventArgs();
                    ev.CancelRendering = fFlagCancelRendering;
                    ev.NewBeginValue = m_dValueBegin;
                    ev.NewEndValue = m_dValueEnd;
                    ev.Band = this;

                    // Handlers run synchronously, see the already-stored new values through the
                    // event args and may set CancelRendering, which is read back afterwards.
                    ValuesChanged(this, ev);
                    fFlagCancelRendering = ev.CancelRendering;
                }


                if (fFlagCancelRendering)
                {
                    // Adds the pause-draw bit to the notification when a handler cancelled
                    // rendering, rather than dropping the notification.
                    changedComponents |= ChangedPauseDraw;
                }

                // set changed components, only data is changed (values)
                this.ExecPropertyChanged(this, this, changedComponents, "");
            }
        }

        /// <inheritdoc/>
        internal override void FreeDrawData(bool purgeAll = false)
        {
            // Besides the base draw data, the title's draw data and the fill's brushes are
            // released so they are rebuilt on the next draw.
            base.FreeDrawData(purgeAll);
            if (m_title != null)
            {
                m_title.FreeDrawData();
            }
            if (m_fill != null)
            {
                m_fill.DisposeBrushes();
            }
            // Set back to true, as after deserialization.
            m_bWasScrolled = true;
        }

        /// <inheritdoc/>
        internal override void FreeRenderResources()
        {
            // Drops the border render object and the legend icon fill; the legend icon is disposed
            // and nulled so it can be recreated later.
            base.FreeRenderResources();
            RenderObject.DisposeAndNull(ref m_borderRenderObject);

            // this frees memory pressure
            if (m_fillLegendIcon != null)
            {
                m_fillLegendIcon.Dispose();
                m_fillLegendIcon = null;
            }
        }

        /// <inheritdoc/>
        public override void SetProperCursor()
        {
            // Picks the cursor from the current interaction state. When interaction is off, or
            // neither moving nor resizing is allowed, the cursor is left as it is.
            if (m_bUserInteraction == false || (m_bAllowResizeByUser == false && m_bAllowMoveByUser == false))
            {
                return;
            }

            // Dragging an X-bound band moves it sideways, so it gets the west-east arrow; a
            // Y-bound band gets the north-south arrow.
            if (m_bAllowMoveByUser && m_eInteraction == UserInteractiveObject.InteractionState.Drag)
            {
                #region dragging
                if (m_enumBinding == AxisBinding.XAxis)
                {
                    this.SetChartCursor(MouseCursors.SizeWE);
                }
                else
                {
                    this.SetChartCursor(MouseCursors.SizeNS);
                }
                #endregion
            }
            else if (m_bAllowResizeByUser && m_eInteraction == UserInteractiveObject.InteractionState.Resize)
            {
                #region resizing
                // Resizing uses split cursors: vertical split for an X-bound band, whose edges are
                // vertical lines, and horizontal split for a Y-bound band.
                if (m_enumBinding == AxisBinding.XAxis)
                {
                    this.SetChartCursor(MouseCursors.VSplit);
                }
                else
                {
                    this.SetChartCursor(MouseCursors.HSplit);
                }
                #endregion
            }
            else if (m_eInteraction == UserInteractiveObject.InteractionState.Selecting || m_eInteraction == UserInteractiveObject.InteractionState.Selected)
            {
                #region Selected
                // While selected, the border flag left by the last hit test decides between a
                // resize cursor and a move cursor; with neither option it falls back to the
                // default.
                if (m_bAllowResizeByUser && m_bIsOverBorder)
                {
                    if (m_enumBinding == AxisBinding.XAxis)
                    {
                        this.SetChartCursor(MouseCursors.VSplit);
                    }
                    else
                    {
                        this.SetChartCursor(MouseCursors.HSplit);
                    }
                }
                else if (m_bAllowMoveByUser)
                {
                    if (m_enumBinding == AxisBinding.XAxis)
                    {
                        this.SetChartCursor(MouseCursors.SizeWE);
                    }
                    else
                    {
                        this.SetChartCursor(MouseCursors.SizeNS);
                    }
                }
                else
                {
                    this.SetChartCursor(MouseCursors.Default);
                }
                #endregion
            }
            else if (m_eInteraction == UserInteractiveObject.InteractionState.IdleOver)
            {
                bool bResult, bResult2;
                bResult = false;
                bResult2 = false;

                #region idle_over
                // Without a current input event there is no mouse position to test, so the hit
                // test runs on a fixed negative point instead.
                if (m_tievent != null)
                {
                    CheckBorderHit(m_iMouseX, m_iMouseY, ref bResult, ref bResult2);
                }
                else
                {
                    CheckBorderHit(-10, -10, ref bResult, ref bResult2);
                }

                // Either edge hit gives the resize cursor; otherwise the move cursor is shown if
                // moving is allowed, else the default.
                if (m_bAllowResizeByUser && (bResult | bResult2))
                {
                    if (m_enumBinding == AxisBinding.XAxis)
                    {
                        this.SetChartCursor(MouseCursors.VSplit);
                    }
                    else
                    {
                        this.SetChartCursor(MouseCursors.HSplit);
                    }
                }
                else if (m_bAllowMoveByUser)
                {
                    if (m_enumBinding == AxisBinding.XAxis)
                    {
                        this.SetChartCursor(MouseCursors.SizeWE);
                    }
                    else
                    {
                        this.SetChartCursor(MouseCursors.SizeNS);
                    }
                }
                else
                {
                    this.SetChartCursor(MouseCursors.Default);
                }
                #endregion
            }
        }

        /// <inheritdoc/>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // A hidden band is never hit.
            if (m_bVisible == false)
            {
                return false;
            }

            if (useDIP)
            {
                // Converts device-independent coordinates to pixels in place, so the tests below
                // always work in pixels.
                UserInteractiveObject.DipToPixels(ref x, ref y);
            }

            // The border strips are tested first, so a position on a resize strip counts as over
            // the band.
            if (this.IsOverBorder(x, y) != OverBorderStatus.None)
            {
                return true;
            }
            if (m_enumBinding == AxisBinding.XAxis)
            {
                // An X-bound band may be drawn as several rectangles, so the point is tested
                // against every clip area and extra clip area, edges included. If both lists are
                // empty, the band is never hit.
                foreach (RectangleRD rcItem in m_aClipAreas)
                {
                    if (x >= rcItem.X && x <= rcItem.Right && y >= rcItem.Y && y <= rcItem.Bottom)
                    {
                        return true;
                    }
                }
                foreach (RectangleRD rcItem in m_aExtraClipAreas)
                {
                    if (x >= rcItem.X && x <= rcItem.Right && y >= rcItem.Y && y <= rcItem.Bottom)
                    {
                        return true;
                    }
                }
                return false;
            }
            else
            {
                // A Y-bound band is tested against its single rectangle, edges included.
                if (m_rectBand.X <= x && x <= m_rectBand.Right && m_rectBand.Top <= y && y <= m_rectBand.Bottom)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Gets the border the given position is over.
        /// </summary>
        public virtual OverBorderStatus IsOverBorder(int x, int y)
        {
            // Turns the two hit flags into one status; Begin wins if both flags were set.
            if (m_bVisible == false)
            {
                return OverBorderStatus.None;
            }

            bool bResult, bResult2;

            bResult = false;
            bResult2 = false;

            this.CheckBorderHit(x, y, ref bResult, ref bResult2);
            if (bResult)
            {
                return OverBorderStatus.Begin;
            }
            if (bResult2)
            {
                return OverBorderStatus.End;
            }
            return OverBorderStatus.None;
        }

        /// <inheritdoc/>
        internal override bool ProcessUserInteraction(UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType EventType, ElvaRo.Common.InternalEnums.PositionOverStatus e2D, bool bCallFromParentObj, bool bIsPick, bool bLess)
        {
            // When the band is hidden or interaction is off, all hover and border state is reset,
            // so a later re-enable starts from Idle.
            if (m_bVisible == false || m_bUserInteraction == false)
            {
                m_eInteraction = UserInteractiveObject.InteractionState.Idle;
                m_bMouseOverItem = false;
                m_bIsOverBorder = false;
                m_bIsOverEnd = false;
                m_bIsOverBegin = false;
                return false;
            }

            // The base advances the interaction state. If it reports handling but leaves the band
            // Idle, nothing band-specific applies.
            bool ret = base.ProcessUserInteraction(e, EventType, e2D, bCallFromParentObj, bIsPick, bLess);
            if (ret && m_eInteraction == UserInteractiveObject.InteractionState.Idle)
            {
                return false;
            }

            bool bResult, bResult2;
            bResult = false;
            bResult2 = false;

            // The drag threshold is the border width, floored at 5 pixels. With width 1 it is 5,
            // so moving 3 px in x and 3 px in y (sum 6) starts a drag, while 2 and 2 (sum 4) does
            // not.
            int iMinDist = m_dBorderWidth > 5.0 ? (int)m_dBorderWidth : 5;
            // Distance is measured from the click point as the sum of the x and y distances, not
            // as a straight-line distance.
            if (m_bAllowMoveByUser && m_eInteraction == UserInteractiveObject.InteractionState.Selecting && EventType == UserInteractiveDeviceEventType.Moved && iMinDist < Math.Abs(m_iMouseXClick - m_iMouseX) + Math.Abs(m_iMouseYClick - m_iMouseY))
            {
                m_eInteraction = UserInteractiveObject.InteractionState.Drag;
                SetItemDragStartPosition();
            }

            // When moving is allowed, the check above has already changed Selecting to Drag, so
            // this check only takes effect when moving is disallowed; border presses then become
            // Resize in the transition block below.
            if (m_bAllowResizeByUser && this.IsOverBorder(m_iMouseXClick, m_iMouseYClick) != OverBorderStatus.None && m_eInteraction == UserInteractiveObject.InteractionState.Selecting && iMinDist < Math.Abs(m_iMouseXClick - m_iMouseX) + Math.Abs(m_iMouseYClick - m_iMouseY))
            {
                SetItemDragStartPosition();
                m_eInteraction = UserInteractiveObject.InteractionState.Resize;
            }

            #region border touch check
            // During a resize the edge is chosen from the click point, not the current mouse
            // position, so the same edge stays grabbed as the mouse leaves the strip.
            if (m_eInteraction == UserInteractiveObject.InteractionState.Resize)
            {
                this.CheckBorderHit(m_iMouseXClick, m_iMouseYClick, ref bResult, ref bResult2);
                m_bIsOverBorder = bResult | bResult2;
                if (m_bIsOverBorder)
                {
                    m_bIsOverBegin = bResult;
                    m_bIsOverEnd = bResult2;
                }
            }
            #endregion

            #region idle over check
            // Hover-style states re-test the borders at the current mouse position; the active
            // states use the click-time result.
            if (m_eInteraction != UserInteractiveObject.InteractionState.Idle && m_eInteraction != UserInteractiveObject.InteractionState.Selecting && m_eInteraction != UserInteractiveObject.InteractionState.Drag && m_eInteraction != UserInteractiveObject.InteractionState.Resize)
            {
                this.CheckBorderHit(m_iMouseX, m_iMouseY, ref bResult, ref bResult2);
            }
            #endregion

            // Resizing and dragging operations
            if (m_eInteraction == UserInteractiveObject.InteractionState.Resize || m_eInteraction == UserInteractiveObject.InteractionState.Drag)
            {
                // On entering Drag or Resize, the current values are saved. Every later offset is
                // applied to these saved values using the total mouse movement since the click, so
                // errors do not add up from step to step.
                if (m_eInteractionPrev != m_eInteraction)
                {
                    ret = true;

                    m_dValueBeginClickTemp = m_dValueBegin;
                    m_dValueEndClickTemp = m_dValueEnd;

                    // When the last hit test found a border and resizing is allowed, the new state
                    // is forced to Resize, even if it arrived as Drag.
                    if (m_bIsOverBorder && m_bAllowResizeByUser)
                    {
                        m_bIsOverBegin = bResult;
                        m_bIsOverEnd = bResult2;
                        m_eInteraction = UserInteractiveObject.InteractionState.Resize;
                    }
                    else if (m_bAllowMoveByUser)
                    {
                        m_eInteraction = UserInteractiveObject.InteractionState.Drag;
                    }
                }
            }

            // On release, the edge flags are cleared so the next press tests the borders again;
            // the cursor is reset only when the call does not come from a parent object.
            if (m_eInteraction == UserInteractiveObject.InteractionState.Release)
            {
                ret = true;
                #region release
                // Set cursor back
                if (bCallFromParentObj == false)
                {
                    this.SetChartCursor(MouseCursors.Default);
                }

                m_bIsOverBegin = false;
                m_bIsOverEnd = false;
                #endregion
            }

            if (m_eInteraction == UserInteractiveObject.InteractionState.Drag)
            {
                #region drag
                ret = true;

                // The current values stay in place when no axis branch assigns a value, so the
                // band stays put.
                double valueB = m_dValueBegin;
                double valueE = m_dValueEnd;

                if (m_enumBinding == AxisBinding.YAxis)
                {
                    if (m_axisY != null)
                    {
                        if (m_axisY.m_scaleType == ScaleType.Linear)
                        {
                            // On a linear axis, the vertical mouse movement since the click is
                            // converted to a value length. In this branch it is subtracted from
                            // the saved values, while the X branch adds its offset.
                            double dOffset = m_Chart.m_viewXY.ValueCoordTransformationByLength(m_axisY, 0, m_iMouseY - m_iMouseYClick, -1, -1.0);

                            // Uses the signed span of the current values, so a band with begin
                            // above end keeps its negative span while it moves.
                            double valueR = m_dValueEnd - m_dValueBegin;

                            if (m_bUseLimits)
                            {

                                // Ascending band with limits: the band is pushed against a limit
                                // instead of shrinking. For example, with limits 0 to 10, a saved
                                // begin of 2 and end of 5, and an offset of 4, the begin would be
                                // -2, so it is pinned to 0 and the end becomes 3.
                                if (m_dValueBegin < m_dValueEnd)
                                {
                                    if (m_dValueBeginClickTemp - dOffset < m_dMinLimit)
                                    {
                                        valueB = m_dMinLimit;
                                    }
                                    else if (m_dValueEndClickTemp - dOffset > m_dMaxLimit)
                                    {
                                        valueB = m_dMaxLimit - valueR;
                                    }
                                    else
                                    {
                                        valueB = m_dValueBeginClickTemp - dOffset;
                                    }
                                    valueE = valueB + valueR;
                                }
                                else
                                {
                                    // Descending band (begin above end): the begin edge is checked
                                    // against the maximum and the end edge against the minimum.
                                    // For example, begin 8, end 3, offset -4: the begin would be
                                    // 12, so it becomes 10 and the end becomes 5.
                                    if (m_dValueBeginClickTemp - dOffset > m_dMaxLimit)
                                    {
                                        valueB = m_dMaxLimit;
                                    }
                                    else if (m_dValueEndClickTemp - dOffset < m_dMinLimit)
                                    {
                                        valueB = m_dMinLimit - valueR;
                                    }
                                    else
                                    {
                                        valueB = m_dValueBeginClickTemp - dOffset;
                                    }
                                    valueE = valueB + valueR;
                                }
                            }
                            else
                            {
                                // Without limits, both saved values are shifted by the same
                                // offset.
                                valueB = m_dValueBeginClickTemp - dOffset;
                                valueE = m_dValueEndClickTemp - dOffset;
                            }
                        }
                        else
                        {
                            // On a non-linear Y axis a value length is not constant, so the saved
                            // values are turned into pixel positions, shifted by the mouse
                            // movement and converted back. The band keeps its pixel height, not
                            // its value span.
                            m_axisY.GetGraphSegmentTopAndHeight(out var top, out var height);
                            float dOffset = m_Chart.m_viewXY.LocationToValueCoord(0, m_dValueBeginClickTemp, top, height, m_axisX, m_axisY).Y;

                            float dOffset2 = m_Chart.m_viewXY.LocationToValueCoord(0, m_dValueEndClickTemp, top, height, m_axisX, m_axisY).Y;

                            int diff = m_iMouseY - m_iMouseYClick;

                            if (m_bUseLimits)
                            {
                                // With limits, the span is kept in pixels. Each candidate edge is
                                // converted back to a value and then checked against the limits.
                                float valueR = dOffset2 - dOffset;
                                double valueB2 = m_axisY.GetCoordinatesToValueConversionResult(dOffset + diff, top, height);
                                double valueE2 = m_axisY.GetCoordinatesToValueConversionResult(dOffset2 + diff, top, height);
                                if (m_dValueBegin < m_dValueEnd)
                                {
                                    if (valueB2 < m_dMinLimit)
                                    {
                                        valueB = m_dMinLimit;
                                        // The begin edge is pinned to the minimum limit. The end
                                        // edge is placed the same pixel distance from the limit's
                                        // position and converted back to a value.
                                        float fpos = m_Chart.m_viewXY.LocationToValueCoord(0, m_dMinLimit, top, height, m_axisX, m_axisY).Y + valueR;
                                        valueE = m_axisY.GetCoordinatesToValueConversionResult(fpos, top, height);
                                    }
                                    else if (valueE2 > m_dMaxLimit)
                                    {
                                        valueE = m_dMaxLimit;
                                        float fpos = m_Chart.m_viewXY.LocationToValueCoord(0, m_dMaxLimit, top, height, m_axisX, m_axisY).Y - valueR;
                                        valueB = m_axisY.GetCoordinatesToValueConversionResult(fpos, top, height);
                                    }
                                    else
                                    {
                                        valueB = valueB2;
                                        valueE = valueE2;
                                    }
                                }
                                else
                                {
                                    if (valueB2 > m_dMaxLimit)
                                    {
                                        valueB = m_dMaxLimit;
                                        float fpos = m_Chart.m_viewXY.LocationToValueCoord(0, m_dMaxLimit, top, height, m_axisX, m_axisY).Y + valueR;
                                        valueE = m_axisY.GetCoordinatesToValueConversionResult(fpos, top, height);
                                    }
                                    else if (valueE2 < m_dMinLimit)
                                    {
                                        valueE = m_dMinLimit;
                                        float fpos = m_Chart.m_viewXY.LocationToValueCoord(0, m_dMinLimit, top, height, m_axisX, m_axisY).Y - valueR;
                                        valueB = m_axisY.GetCoordinatesToValueConversionResult(fpos, top, height);
                                    }
                                    else
                                    {
                                        valueB = valueB2;
                                        valueE = valueE2;
                                    }
                                }
                            }
                            else
                            {
                                // Without limits, both shifted pixel positions are converted
                                // straight back to values.
                                valueB = m_axisY.GetCoordinatesToValueConversionResult(dOffset + diff, top, height);
                                valueE = m_axisY.GetCoordinatesToValueConversionResult(dOffset2 + diff, top, height);
                            }
                        }
                    }
                }
                else if (m_axisX != null)
                {
                    if (m_axisX.m_scaleType == ScaleType.Linear)
                    {
                        double dOffset;
                        // When the X axis has scale breaks, positions map through
                        // the axis's scale-break CoordToValue instead of a continuous pixel-to-value distance.
                        if (m_axisX.m_listScaleBreaks != null && m_axisX.m_listScaleBreaks.Count > 0)
                        {
                            // With scale breaks, the mouse position and the click position are
                            // each converted to a value, and their difference is the offset;
                            // pixels covering a break have no constant value length.
                            m_axisX.CoordToValue(m_iMouseX, out double coordEnd, false, false);
                            double coordStart = 0;
                            {
                                m_axisX.CoordToValue(m_iMouseXClick, out coordStart, false, false);
                            }
                            dOffset = coordEnd - coordStart;
                        }
                        else
                        {
                            // Without breaks, the horizontal movement since the click is converted
                            // to a value length and added to the saved values.
                            dOffset = m_Chart.m_viewXY.ValueCoordTransformationByLength(m_axisX, m_iMouseX - m_iMouseXClick, 0, -1, -1.0);
                        }

                        // Signed span from the current values, as in the Y branch.
                        double valueR = m_dValueEnd - m_dValueBegin;
                        if (m_bUseLimits)
                        {
                            if (m_dValueBegin < m_dValueEnd)
                            {
                                // Ascending X band with limits. For example, with limits 0 to 10,
                                // a saved begin of 2 and end of 5, and an offset of 7, the end
                                // would be 12, so the begin becomes 10 - 3 = 7 and the end 10.
                                if (m_dValueBeginClickTemp + dOffset < m_dMinLimit)
                                {
                                    valueB = m_dMinLimit;
                                }
                                else if (m_dValueEndClickTemp + dOffset > m_dMaxLimit)
                                {
                                    valueB = m_dMaxLimit - valueR;
                                }
                                else
                                {
                                    valueB = m_dValueBeginClickTemp + dOffset;
                                }
                                valueE = valueB + valueR;
                            }
                            else
                            {
                                if (m_dValueBeginClickTemp + dOffset > m_dMaxLimit)
                                {
                                    valueB = m_dMaxLimit;
                                }
                                else if (m_dValueEndClickTemp + dOffset < m_dMinLimit)
                                {
                                    // Descending band whose end would pass the minimum: the begin
                                    // is placed one span away from the limit. With begin 8, end 3
                                    // (span -5) this gives begin 5 and end 0.
                                    valueB = m_dMinLimit - valueR;
                                }
                                else
                                {
                                    valueB = m_dValueBeginClickTemp + dOffset;
                                }
                                valueE = valueB + valueR;
                            }
                        }
                        else
                        {
                            valueB = m_dValueBeginClickTemp + dOffset;
                            valueE = m_dValueEndClickTemp + dOffset;
                        }
                    }
                    else
                    {
                        // On a non-linear X axis the saved values are moved in pixel space by the
                        // mouse movement since the click, so the band keeps its on-screen width.
                        int diff = m_iMouseX - m_iMouseXClick;

                        float fposStart = m_axisX.ValueToCoord(m_dValueBeginClickTemp, false);
                        float fposEnd = m_axisX.ValueToCoord(m_dValueEndClickTemp, false);
                        double valueB2 = 0;
                        double valueE2 = 0;
                        // Both edges move only if both shifted pixel positions convert to values.
                        // Otherwise the values stay at the current ones.
                        if (m_axisX.CoordToValue((int)fposStart + diff, out valueB2, false, false) && m_axisX.CoordToValue((int)fposEnd + diff, out valueE2, false, false))
                        {
                            if (m_bUseLimits)
                            {
                                // With limits, the span is measured in pixels between the saved
                                // edges.
                                float valueR = fposEnd - fposStart;

                                if (m_dValueBegin < m_dValueEnd)
                                {
                                    if (valueB2 < m_dMinLimit)
                                    {
                                        valueB = m_dMinLimit;
                                        // The begin edge is pinned to the minimum limit and the
                                        // end edge is placed one pixel span to its right. If that
                                        // pixel does not convert to a value, the end keeps its
                                        // current value.
                                        float fpos = m_axisX.ValueToCoord(m_dMinLimit, false) + valueR;
                                        if (m_axisX.CoordToValue((int)fpos, out double value, false, false))
                                        {
                                            valueE = value;
                                        }
                                    }
                                    else if (valueE2 > m_dMaxLimit)
                                    {
                                        valueE = m_dMaxLimit;
                                        float fpos = m_axisX.ValueToCoord(m_dMaxLimit, false) - valueR;
                                        if (m_axisX.CoordToValue((int)fpos, out double value, false, false))
                                        {
                                            valueB = value;
                                        }
                                    }
                                    else
                                    {
                                        valueB = valueB2;
                                        valueE = valueE2;
                                    }
                                }
                                else
                                {
                                    if (valueB2 > m_dMaxLimit)
                                    {
                                        valueB = m_dMaxLimit;
                                        float fpos = m_axisX.ValueToCoord(m_dMaxLimit, false) + valueR;
                                        if (m_axisX.CoordToValue((int)fpos, out double value, false, false))
                                        {
                                            valueE = value;
                                        }
                                    }
                                    else if (valueE2 < m_dMinLimit)
                                    {
                                        valueE = m_dMinLimit;
                                        float fpos = m_axisX.ValueToCoord(m_dMinLimit, false) - valueR;
                                        if (m_axisX.CoordToValue((int)fpos, out double value, false, false))
                                        {
                                            valueB = value;
                                        }
                                    }
                                    else
                                    {
                                        valueB = valueB2;
                                        valueE = valueE2;
                                    }
                                }
                            }
                            else
                            {
                                valueB = valueB2;
                                valueE = valueE2;
                            }
                        }
                    }
                }
                // SetValues applies the limits again and raises ValuesChanged only if the result
                // differs from the current values. A drag that leaves the values unchanged
                // therefore raises no change event.
                this.SetValues(valueB, valueE);
                #endregion
            }
            else if (m_eInteraction == UserInteractiveObject.InteractionState.Resize)
            {
                #region resize
                ret = true;

                // Resize moves only the grabbed edge, through the ValueBegin or ValueEnd setter,
                // so limits and ValuesChanged apply to each single edge.
                if (m_enumBinding == AxisBinding.YAxis)
                {
                    if (m_axisY != null)
                    {
                        if (m_axisY.m_scaleType == ScaleType.Linear)
                        {
                            // On a linear Y axis, the grabbed edge is the saved value minus the
                            // value length of the vertical movement since the click.
                            double dOffset = m_Chart.m_viewXY.ValueCoordTransformationByLength(m_axisY, 0, m_iMouseY - m_iMouseYClick, -1, -1.0);

                            if (m_bIsOverBegin)
                            {
                                ValueBegin = m_dValueBeginClickTemp - dOffset;
                            }
                            else if (m_bIsOverEnd)
                            {
                                ValueEnd = m_dValueEndClickTemp - dOffset;
                            }
                        }
                        else
                        {
                            // On a non-linear Y axis, the grabbed edge jumps to the value under
                            // the mouse instead of being offset from its saved value.
                            m_axisY.CoordToValue(m_iMouseY, out double newCoordValue, false);

                            if (m_bIsOverBegin)
                            {
                                ValueBegin = newCoordValue;
                            }
                            else if (m_bIsOverEnd)
                            {
                                ValueEnd = newCoordValue;
                            }
                        }
                    }
                }
                else if (m_axisX != null)
                {
                    if (m_axisX.m_scaleType == ScaleType.Linear)
                    {
                        if (m_axisX.m_listScaleBreaks != null && m_axisX.m_listScaleBreaks.Count > 0)
                        {
                            // With scale breaks, the edge takes the value under the mouse; a NaN
                            // result leaves the band unchanged.
                            m_axisX.CoordToValue(m_iMouseX, out double newCoordValue, false, false);
                            if (!double.IsNaN(newCoordValue))
                            {
                                if (m_bIsOverBegin)
                                {
                                    ValueBegin = newCoordValue;
                                }
                                else if (m_bIsOverEnd)
                                {
                                    ValueEnd = newCoordValue;
                                }
                            }
                        }
                        else
                        {
                            // The pixel difference is taken as click minus mouse and then
                            // subtracted, the mirror image of the drag branch, which adds a
                            // mouse-minus-click offset.
                            double dOffset = m_Chart.m_viewXY.ValueCoordTransformationByLength(m_axisX, m_iMouseXClick - m_iMouseX, 0, -1, -1.0);

                            if (m_bIsOverBegin)
                            {
                                ValueBegin = m_dValueBeginClickTemp - dOffset;
                            }
                            else if (m_bIsOverEnd)
                            {
                                ValueEnd = m_dValueEndClickTemp - dOffset;
                            }
                        }
                    }
                    else
                    {
                        // On a non-linear X axis, the edge takes the value under the mouse unless
                        // the conversion gives NaN.
                        m_axisX.CoordToValue(m_iMouseX, out double newCoordValue, false, false);

                        if (!double.IsNaN(newCoordValue))
                        {
                            if (m_bIsOverBegin)
                            {
                                ValueBegin = newCoordValue;
                            }
                            else if (m_bIsOverEnd)
                            {
                                ValueEnd = newCoordValue;
                            }
                        }
                    }
                }
                #endregion
            }

            // The cursor is updated here only for direct calls; a parent object handles the cursor
            // for calls it makes.
            if (bCallFromParentObj == false)
            {
                SetProperCursor();
            }

            // A state change forces a redraw even when the values did not change
            // (m_bFireUserInteractiveEvent).
            if (m_eInteractionPrev != m_eInteraction)
            {
                m_bFireUserInteractiveEvent = true;
            }

            return ret;
        }

        /// <summary>
        /// Sets the ref flags for the begin and end resize strips, and updates m_bIsOverBorder as a
        /// side effect. The flags are only ever set to true in the resize test, so callers must
        /// pass them in as false, as every caller here does.
        /// </summary>
        private void CheckBorderHit(int x, int y, ref bool bIsOverBegin, ref bool bIsOverEnd)
        {
            // hit test
            if (m_axisX != null && m_axisY != null)
            {
                // The quick out-of-band exit needs both axes; without them, the strip tests below
                // run on their own.
                if (base.IsPositionOver(x, y, false) == false)
                {
                    bIsOverBegin = false;
                    bIsOverEnd = false;
                    return;
                }
            }

            #region border check
            // When resizing is disallowed, the flags and m_bIsOverBorder stay as they were.
            if (m_bAllowResizeByUser)
            {
                // The strip width is the resize border width, unless the drawn border is wider.
                // With a resize width of 6 and a border of 10.7, the strip is 10 pixels.
                float iResizeAreaWidth = m_iResizeBorderWidth < m_dBorderWidth ? (int)m_dBorderWidth : m_iResizeBorderWidth;
                bool bReversed = false;

                if (m_enumBinding == AxisBinding.XAxis)
                {
                    // Find leftmost and rightmost pixel

                    if (m_axisX != null)
                        bReversed = m_axisX.m_bReversed;

                    // The edges are taken from both clip lists together, because a band may be
                    // drawn as several rectangles; the outermost left and right rectangles carry
                    // its edges.
                    List<RectangleRD> list = new List<RectangleRD>();
                    list.AddRange(m_aClipAreas);
                    list.AddRange(m_aExtraClipAreas);

                    if (list.Count > 0)
                    {
                        // The leftmost rectangle is the one with the smallest X and the rightmost
                        // the one with the largest Right. If both strips match a narrow band,
                        // begin wins.
                        RectangleRD itmLeft = list[0], itmRight = list[0];
                        for (int i = 1; i < list.Count; i++)
                        {
                            RectangleRD item = list[i];
                            if (item.X < itmLeft.X)
                                itmLeft = item;
                            if (itmRight.Right < item.Right)
                                itmRight = item;
                        }
                        // A zero-width rectangle never counts, so a band collapsed to nothing
                        // cannot be grabbed by an edge.
                        if (itmLeft.Width > 0 && x >= itmLeft.X && x <= itmLeft.X + iResizeAreaWidth)
                        {
                            bIsOverBegin = true;
                        }
                        else if (itmRight.Width > 0 && x >= itmRight.Right - iResizeAreaWidth && x <= itmRight.Right)
                        {
                            bIsOverEnd = true;
                        }
                        // Points within half the border width of a rectangle's center (at least 5
                        // pixels) are not treated as edges, so a narrow band can still be moved.
                        // For example, a rectangle at X 100 with width 8 has its center at 104; x
                        // 102 is in the begin strip but only 2 pixels from the center, so it is
                        // cleared.
                        int minDist = (m_dBorderWidth / 2.0) > 5.0 ? (int)m_dBorderWidth / 2 : 5;
                        if (bIsOverBegin)
                        {
                            if (Math.Abs((itmLeft.X + itmLeft.Width / 2.0f) - x) <= minDist)
                            {
                                bIsOverBegin = false;
                            }
                        }
                        else if (bIsOverEnd)
                        {
                            if (Math.Abs((itmRight.X + itmRight.Width / 2.0f) - x) <= minDist)
                            {
                                bIsOverEnd = false;
                            }
                        }
                    }
                }
                else
                {
                    // For a Y-bound band, the top strip is treated as the end and the bottom strip
                    // as the begin, before the order and reversal corrections below.
                    if (m_rectBand.Left <= x && x <= m_rectBand.Right)
                    {
                        if (m_rectBand.Y <= y && y <= m_rectBand.Y + iResizeAreaWidth)
                        {
                            bIsOverEnd = true;
                        }
                        else if (m_rectBand.Bottom - iResizeAreaWidth <= y && y <= m_rectBand.Bottom)
                        {
                            bIsOverBegin = true;
                        }
                        if (m_axisY != null)
                            bReversed = m_axisY.m_bReversed;
                    }
                    if (bIsOverBegin | bIsOverEnd)
                    {
                        // The same center exclusion applies as for X, measured vertically from the
                        // middle of m_rectBand.
                        int minDist = (m_dBorderWidth / 2.0) > 5.0 ? (int)m_dBorderWidth / 2 : 5;
                        if (Math.Abs((m_rectBand.Top + m_rectBand.Height / 2.0f) - y) <= minDist)
                        {
                            bIsOverBegin = bIsOverEnd = false;
                        }
                    }
                }
                if (bIsOverBegin | bIsOverEnd)
                {
                    m_bIsOverBorder = true;
                    // When begin is above end, the screen sides swap roles, so the flags are
                    // exchanged to keep naming the value edge that was hit.
                    if (bIsOverBegin && m_dValueBegin > m_dValueEnd)
                    {
                        bIsOverBegin = false;
                        bIsOverEnd = true;

                    }
                    else if (bIsOverEnd && m_dValueBegin > m_dValueEnd)
                    {
                        bIsOverEnd = false;
                        bIsOverBegin = true;
                    }
                    // A reversed axis mirrors the screen, so both flags are inverted; one hit flag
                    // becomes the other.
                    if (bReversed)
                    {
                        bIsOverBegin = !bIsOverBegin;
                        bIsOverEnd = !bIsOverEnd;
                    }
                }
                else
                    m_bIsOverBorder = false;
            }
            #endregion
        }

        /// <inheritdoc/>
        internal override bool InvokeInteractionEvents()
        {
            // Band events are raised only when the base has not already raised one for this
            // interaction.
            bool retVal = base.InvokeInteractionEvents();
            if (retVal == false)
            {
                if (m_eInteraction == UserInteractiveObject.InteractionState.Drag)
                {
                    // A drag reports DraggedByUser on every processed step, whether or not the
                    // values moved.
                    retVal = this.InvokeDraggedByUserEvent();
                }
                else if (m_eInteraction == UserInteractiveObject.InteractionState.Selecting)
                {
                    #region begin check
                    // A press that enters Selecting or Resize straight from hover, on a
                    // button-down event, is reported as a button-down. Later Resize events are reported
                    // as resizes.
                    if (m_eInteractionPrev == UserInteractiveObject.InteractionState.IdleOver && m_enumInputWhat == UserInteractiveDeviceEventType.ButtonDown)
                    {
                        retVal = this.InvokeButtonDownEvent();
                    }
                    #endregion
                }
                else if (m_eInteraction == UserInteractiveObject.InteractionState.Resize)
                {
                    #region begin check
                    // In Resize, only the first step straight from hover on a button-down is
                    // reported as a press; later steps go to InvokeResizedByUserEvent.
                    if (m_eInteractionPrev == UserInteractiveObject.InteractionState.IdleOver && m_enumInputWhat == UserInteractiveDeviceEventType.ButtonDown)
                    {
                        retVal = this.InvokeButtonDownEvent();
                    }
                    else
                    {
                        retVal = this.InvokeResizedByUserEvent();
                    }
                    #endregion
                }
            }

            return retVal;
        }

        /// <summary>
        /// Invokes DraggedByUser event.
        /// </summary>
        /// <returns>Event invocation result.</returns>
        protected virtual bool InvokeDraggedByUserEvent()
        {
            // Raised through the chart only when the chart is valid; the current input event's
            // argument is passed along with the band.
            if (ChartExtensions.IsValid(m_Chart, false))
            {
                return m_Chart.RaiseChartEvent(DraggedByUser, new object[] { this, m_tievent.Arg });
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Invokes ResizedByUser event.
        /// </summary>
        /// <returns>Event invocation result.</returns>
        protected virtual bool InvokeResizedByUserEvent()
        {
            // Reports true with no event when the values equal those last reported, so a resize
            // that does not move the edge raises nothing.
            bool ret = true;

            // The previous values start as NaN, which never compare equal, so the first resize
            // always reports.
            if (m_prevValueBegin != m_dValueBegin || m_prevValueEnd != m_dValueEnd)
            {
                if (ChartExtensions.IsValid(m_Chart, false))
                {
                    // The reported values are stored only when the event can be raised, so an
                    // invalid chart does not hide the change from the next attempt.
                    m_prevValueBegin = m_dValueBegin;
                    m_prevValueEnd = m_dValueEnd;
                    BandResizedByUserEventArgs ev = new BandResizedByUserEventArgs();
                    ev.Band = this;
                    ev.ValueBegin = m_dValueBegin;
                    ev.ValueEnd = m_dValueEnd;
                    ev.CancelRendering = false;
                    ret = m_Chart.RaiseChartEvent(ResizedByUser, new object[] { this, ev });
                }
                else
                {
                    ret = false;
                }
            }
            return ret;
        }
        #endregion 

        #region legend box
        /// <summary>
        /// The legend box reads the band's series title as its entry title.
        /// </summary>
        ElvaRo.WinForms.Charting.Titles.BorderedFilledTitle ILegendBoxItem.Title
        {
            get
            {
                return m_title;
            }
        }

        /// <summary>
        /// Draws the band's fill as the legend sample, passing the draw flag and rendering engine
        /// through unchanged.
        /// </summary>
        void ILegendBoxItem.whdex(int x, int y, int width, int height, bool draw, ElvaRo.RenderingEngine.IRenderingEngine gs, ElvaRo.WinForms.Charting.Views.LegendBoxBase legendBox)
        {
            LightningChart.DrawLegendFillSample(m_Chart, x, y, width, height, this.m_fill, draw, gs, legendBox, false);
        }

        /// <summary>
        /// Same sample drawing with draw forced on, no rendering engine and the final flag set to
        /// true.
        /// </summary>
        void ILegendBoxItem.whdey(int x, int y, int width, int height, gtawf gs, ElvaRo.WinForms.Charting.Views.LegendBoxBase legendBox)
        {
            LightningChart.DrawLegendFillSample(m_Chart, x, y, width, height, this.m_fill, true, null, legendBox, true);
        }
        #endregion

        /// <inheritdoc/>
        public override string ToString()
        {
            // The band has no text form; an empty string is returned.
            return "";
        }

        #region events

        /// <summary>
        /// Moved by user.
        /// </summary>
        [DescriptionAttribute("Moved by user.")]
        [field: NonSerializedAttribute()]
        public virtual event EventHandler<EventArgs> DraggedByUser;

        /// <summary>
        /// Represents the method that will handle the <see cref="ResizedByUser"/> event of the <see cref="Band"/>.
        /// </summary>
        [DescriptionAttribute("The delegate to use for handlers that receive the ResizedByUser event.")]
        public delegate void ResizedByUserEventHandler(object sender, BandResizedByUserEventArgs e);

        /// <summary>
        /// Band has been resized by user.
        /// </summary>
        [DescriptionAttribute("Band has been resized by user.")]
        [field: NonSerializedAttribute()]
        public virtual event ResizedByUserEventHandler ResizedByUser;
        /// <summary>
        /// Represents the method that will handle the <see cref="ValuesChanged"/> event of the <see cref="Band"/>.
        /// </summary>
        [DescriptionAttribute("The delegate to use for handlers that receive the ValuesChanged event.")]
        public delegate void ValuesChangedEventHandler(object sender, ValuesChangedEventArgs e);
        /// <summary>
        /// Band begin and/or end value have been changed.
        /// </summary>
        [DescriptionAttribute("Band begin and/or end value have been changed.")]
        [field: NonSerializedAttribute()]
        public event ValuesChangedEventHandler ValuesChanged;
        #endregion

        #region public properties
        /// <summary>
        /// Series title.
        /// </summary>
        [DescriptionAttribute("Series title.")]
        public SeriesTitle Title
        {
            get
            {
                return m_title;
            }
            set
            {
                // Replaces the title through the base helper and then raises a data-change
                // notification.
                this.SetTitle(value);
                ExecPropertyChanged(this, this, ChangedData, "");
            }
        }
        internal AxisBinding m_enumBinding;
        /// <summary>
        /// Is the band bound to X or Y axis.
        /// </summary>
        [DescriptionAttribute("Is the band bound to X or Y axis.")]
        public AxisBinding Binding
        {
            get
            {
                return m_enumBinding;
            }
            set
            {
                // Changing the binding switches which geometry the hit tests use: the clip lists
                // for X, m_rectBand for Y.
                m_enumBinding = value;
                ExecPropertyChanged(this, this, ChangedData, "");
            }
        }

        internal bool m_bUseLimits;
        /// <summary>
        /// Maximum value for ValueBegin or ValueEnd.
        /// </summary>
        [DescriptionAttribute("Maximum value for ValueBegin or ValueEnd.")]
        public bool UseLimits
        {
            get
            {
                return m_bUseLimits;
            }
            // Turning limits on clamps the current values at once and notifies if they changed;
            // turning them off leaves the values as they are.
            set
            {
                m_bUseLimits = value;
                if (m_bUseLimits)
                {
                    double oldValBegin = m_dValueBegin;
                    double oldValEnd = m_dValueEnd;
                    this.ApplyLimits();
                    NotifyValuesChanged(oldValBegin, oldValEnd);
                }
            }
        }

        /// <summary>
        /// Default limits span the whole finite double range, so enabling limits alone changes no
        /// finite value.
        /// </summary>
        internal double m_dMinLimit = -Double.MaxValue;
        /// <summary>
        /// Minimum value for ValueBegin or ValueEnd.
        /// </summary>
        [DescriptionAttribute("Minimum value for ValueBegin or ValueEnd.")]
        public double MinLimit
        {
            get
            {
                return m_dMinLimit;
            }
            set
            {
                // Old values are captured before the limit changes, so a clamp caused by the new
                // limit is reported as a value change.
                double oldValBegin = m_dValueBegin;
                double oldValEnd = m_dValueEnd;
                m_dMinLimit = value;
                if (m_bUseLimits)
                {
                    this.ApplyLimits();
                    NotifyValuesChanged(oldValBegin, oldValEnd);
                }

            }
        }

        internal double m_dMaxLimit = Double.MaxValue;
        /// <summary>
        /// Maximum value for ValueBegin or ValueEnd.
        /// </summary>
        [DescriptionAttribute("Maximum value for ValueBegin or ValueEnd.")]
        public double MaxLimit
        {
            get
            {
                return m_dMaxLimit;
            }
            set
            {
                double oldValBegin = m_dValueBegin;
                double oldValEnd = m_dValueEnd;
                m_dMaxLimit = value;
                if (m_bUseLimits)
                {
                    this.ApplyLimits();
                    NotifyValuesChanged(oldValBegin, oldValEnd);
                }
                ExecPropertyChanged(this, this, 0, "");
            }
        }
        internal Fill m_fill;
        /// <summary>
        /// Fill.
        /// </summary>
        [DescriptionAttribute("Fill.")]
        public Fill Fill
        {
            get
            {
                return m_fill;
            }
            set
            {
                // SetFill disposes the replaced fill before the change notification is raised.
                this.SetFill(value);
                ExecPropertyChanged(this, this, ChangedDataAndAppearance, "");
            }
        }

        internal double m_dBorderWidth = 1;
        /// <summary>
        /// Border width.
        /// </summary>
        [DescriptionAttribute("Border width.")]
        public double BorderWidth
        {
            get
            {
                return m_dBorderWidth;
            }
            set
            {
                // Negative widths are stored as 0. The width also sets the drag threshold, the
                // minimum strip width and the center exclusion zone used in hit testing.
                if (value < 0.0)
                {
                    value = 0.0;
                }
                m_dBorderWidth = value;
                ExecPropertyChanged(this, this, ChangedDataAndAppearance, "");
            }
        }

        /// <summary>
        /// Border color.
        /// </summary>
        [DescriptionAttribute("Border color.")]
        public Color BorderColor
        {
            get
            {
                return m_colorBorderUI;
            }
            set
            {
                // Sets both the UI color and its render-color twin before notifying.
                this.SetBorderColor(value);
                ExecPropertyChanged(this, this, ChangedDataAndAppearance, "");
            }
        }

        internal BorderType m_borderType = BorderType.Outer;
        [DefaultValue(BorderType.Outer)]
        public BorderType BorderType
        {
            get
            {
                return m_borderType;
            }
            set
            {
                // Notifies only on a real change.
                if (value != m_borderType)
                {
                    m_borderType = value;
                    ExecPropertyChanged(this, this, 0, "");
                }
            }
        }

        internal double m_dValueBegin;
        /// <summary>
        /// Band begin value.
        /// </summary>
        [DescriptionAttribute("Band begin value.")]
        public double ValueBegin
        {
            get
            {
                return m_dValueBegin;
            }
            set
            {
                // Limits may clamp the new begin; the notification compares against the old begin
                // and the current end.
                double dOldValueBegin = m_dValueBegin;
                m_dValueBegin = value;
                if (m_bUseLimits)
                {
                    this.ApplyLimits();
                }
                NotifyValuesChanged(dOldValueBegin, m_dValueEnd);
            }
        }

        /// <summary>
        /// With a begin of 0 by default, a new band spans 0 to 1.
        /// </summary>
        internal double m_dValueEnd = 1;
        /// <summary>
        /// Band end value.
        /// </summary>
        [DescriptionAttribute("Band end value.")]
        public double ValueEnd
        {
            get
            {
                return m_dValueEnd;
            }
            set
            {
                // Same as ValueBegin, for the end edge.
                double dOldValueEnd = m_dValueEnd;
                m_dValueEnd = value;
                if (m_bUseLimits)
                {
                    this.ApplyLimits();
                }
                NotifyValuesChanged(m_dValueBegin, dOldValueEnd);
            }
        }

        internal bool m_bAllowMoveByUser = true;
        /// <summary>
        /// Allows moving the band by user.
        /// </summary>
        [DescriptionAttribute("Allows moving the band by user.")]
        public bool AllowMoveByUser
        {
            get
            {
                return m_bAllowMoveByUser;
            }
            set
            {
                // Takes effect on the next interaction; no change notification is raised.
                m_bAllowMoveByUser = value;
            }
        }

        internal bool m_bAllowResizeByUser = true;
        /// <summary>
        /// Allows resizing the band by user.
        /// </summary>
        [DescriptionAttribute("Allows resizing the band by user.")]
        public bool AllowResizeByUser
        {
            get
            {
                return m_bAllowResizeByUser;
            }
            set
            {
                m_bAllowResizeByUser = value;
            }
        }

        internal bool m_bIsBehind;
        /// <summary>
        /// Is the band behind line series or on front of it.
        /// </summary>
        [DescriptionAttribute("Is the band behind line series or on front of it.")]
        public bool Behind
        {
            get
            {
                return m_bIsBehind;
            }
            set
            {
                // Triggers a data-change notification so the new layering is picked up.
                m_bIsBehind = value;
                ExecPropertyChanged(this, this, ChangedData, "");
            }
        }

        internal int m_iResizeBorderWidth = 6;
        /// <summary>
        /// Band resize border width.
        /// </summary>
        [DescriptionAttribute("Band resize border width.")]
        public int ResizeBorderWidth
        {
            get
            {
                return m_iResizeBorderWidth;
            }
            set
            {
                // Used as the minimum strip width in CheckBorderHit; no clamping is done here.
                m_iResizeBorderWidth = value;
                ExecPropertyChanged(this, this, 0, "");
            }
        }
        #endregion

        #region enums
        /// <summary>
        /// Over border status.
        /// </summary>
        [DescriptionAttribute("User interactive device over border status.")]
        public enum OverBorderStatus
        {
            /// <summary>
            /// Not over border.
            /// </summary>
            [Description("Not over border.")]
            None,
            /// <summary>
            /// Over begin.
            /// </summary>
            [Description("Over begin.")]
            Begin,
            /// <summary>
            /// Over end.
            /// </summary>
            [Description("Over end.")]
            End
        }
        #endregion

        #region private data
        /// <summary>
        /// Change flags passed to ExecPropertyChanged; 96 includes the ChangedData bit plus one
        /// more bit.
        /// </summary>
        private const UInt32 ChangedData = 32;
        private const UInt32 ChangedDataAndAppearance = 96;
        /// <summary>
        /// ORed into the change flags when a ValuesChanged handler sets CancelRendering.
        /// </summary>
        private const UInt32 ChangedPauseDraw = 32768;

        /// <summary>
        /// Serialized source of the border color; m_colorBorder is derived from it.
        /// </summary>
        internal Color m_colorBorderUI;  
        internal const int m_iMouseDragDistanceTolerance = 5;
        [NonSerializedAttribute()]
        internal RenderObject m_borderRenderObject;
        [NonSerializedAttribute()]
        internal ColorRD m_colorBorder = ColorRD.FromArgb(128, ColorRD.Black);
        /// <summary>
        /// Pixel rectangles of the drawn band used by the X-axis hit tests; OnDeserialized
        /// recreates both lists empty.
        /// </summary>
        [NonSerializedAttribute()]
        internal List<RectangleRD> m_aClipAreas = new List<RectangleRD>();
        [NonSerializedAttribute()]
        internal List<RectangleRD> m_aExtraClipAreas = new List<RectangleRD>();
        /// <summary>
        /// Pixel rectangle used for Y-axis hit tests; it is reset to empty after deserialization.
        /// </summary>
        [NonSerializedAttribute()]
        internal RectangleRD m_rectBand = RectangleRD.Empty;
        [NonSerializedAttribute()]
        internal bool m_bIsOverBorder;
        [NonSerializedAttribute()]
        internal bool m_bWasScrolled = true;
        [NonSerializedAttribute()]
        internal float m_lastDPIResetVirtualSurface = -1;
        /// <summary>
        /// Values last reported through ResizedByUser; they start as NaN so the first resize always
        /// counts as a change.
        /// </summary>
        [NonSerializedAttribute()]
        private double m_prevValueBegin = Double.NaN;
        [NonSerializedAttribute()]
        private double m_prevValueEnd = Double.NaN;
        /// <summary>
        /// Begin and end saved when a drag or resize starts; all mouse offsets are applied to these
        /// values.
        /// </summary>
        [NonSerializedAttribute()]
        private double m_dValueBeginClickTemp;
        [NonSerializedAttribute()]
        private double m_dValueEndClickTemp;
        /// <summary>
        /// Which edge a resize has grabbed; release clears both flags.
        /// </summary>
        [NonSerializedAttribute()]
        private bool m_bIsOverBegin = false;
        [NonSerializedAttribute()]
        private bool m_bIsOverEnd = false;
        /// <summary>
        /// Created outside this class; FreeRenderResources and Dispose release it.
        /// </summary>
        internal Fill m_fillLegendIcon;
        #endregion
    }
}
