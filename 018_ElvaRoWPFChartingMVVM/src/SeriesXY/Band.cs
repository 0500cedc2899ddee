using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using ElvaRo.Common.InternalEnums;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
    /// <summary>
    /// Band series is X or Y axis bound vertical or horizontal rectangular area.
    /// </summary>
    [Serializable]
    [Description("Band series is X or Y axis bound vertical or horizontal rectangular area.")]
    public class Band : SeriesBaseXY
    {
        internal const AlignmentHorizontal DefaultTitleHorizontalAlignment = AlignmentHorizontal.Right;
        internal const AlignmentVertical DefaultTitleVerticalAlignment = AlignmentVertical.Top;

        #region Private fields

        internal Titles.SeriesTitle m_title;
        internal AxisBinding m_enumBinding;
        internal bool m_bUseLimits;
        /// <summary>
        /// The limit defaults match the MinLimit and MaxLimit property defaults, so the equality
        /// checks in the change callbacks agree from the start.
        /// </summary>
        internal double m_dMinLimit = double.MinValue;
        internal double m_dMaxLimit = double.MaxValue;
        internal Fill m_fill;
        internal double m_dBorderWidth = 1.0;
        [NonSerialized]
        internal ColorRD m_colorBorder = ColorRD.FromArgb(128, ColorRD.Black);
        internal Color m_colorBorderUI;
        /// <summary>
        /// These defaults match the ValueBegin and ValueEnd property defaults of 0 and 1.
        /// </summary>
        internal double m_dValueBegin = 0.0;
        internal double m_dValueEnd = 1.0;
        internal bool m_bAllowMoveByUser = true;
        internal bool m_bAllowResizeByUser = true;
        [NonSerialized]
        internal System.Collections.Generic.List<RectangleRD> m_rectBorderPage0 = new System.Collections.Generic.List<RectangleRD>();
        [NonSerialized]
        internal System.Collections.Generic.List<RectangleRD> m_rectBorderPage1 = new System.Collections.Generic.List<RectangleRD>();
        internal int m_iResizeBorderWidth = 6; // Border in pixels inside which mouse resizing is accepted
        [NonSerialized]
        internal RectangleRD m_rectDrawWhenBindToYAxis = RectangleRD.Empty;
        internal bool m_bIsBehind;
        [NonSerialized]
        internal DrawData m_ddLegendIcon;
        internal Fill m_fillLegendIcon;
        [NonSerialized]
        internal bool m_bFirstRender = true;
        [NonSerialized]
        internal float m_fLastRenderRectEndX = -1f;
        [NonSerialized]
        internal bool m_bMouseOverResizeEdge;

        [NonSerialized]
        private double m_dValueBeginMousePressDown = 0.0;
        [NonSerialized]
        private double m_dValueEndMousePressDown = 0.0;
        [NonSerialized]
        private bool m_bNowResizingBeginEdge;
        [NonSerialized]
        private bool m_bNowResizingEndEdge;

        [NonSerialized]
        private double m_dLastRaisedEventValueBegin = double.NaN;
        [NonSerialized]
        private double m_dLastRaisedEventValueEnd = double.NaN;

        protected const int m_iMouseDragDistanceTolerance = 5;

        #endregion Private fields


        #region Constructors

        public Band()
        {
            Construct();
        }

        public Band(Views.ViewXY.ViewXY owner, Axes.AxisX axisX, Axes.AxisY axisY)
            : base(owner)
        {
            // Axes must be set before UpdateAxisIndexes and Construct, which run with them in
            // place.
            m_axisX = axisX;
            m_axisY = axisY;
            muans(owner);
            Construct();
        }

        #endregion Constructors


        #region Construct

        protected override void Construct()
        {
            base.Construct();
            CreateFill();
            CreateTitle();

            // The field is set before the property, so BorderColorChanged sees an equal color and
            // returns without invalidating.
            SetColorBorder(m_colorBorder.ToPlatColor());
            SetCurrentValue(BorderColorProperty, m_colorBorderUI);
        }

        private void CreateFill()
        {
            // The previous fill is disposed before being replaced, because CreateFill is also
            // reached when a null Fill is assigned.
            if (m_fill != null)
            {
                m_fill.Dispose();
            }

            m_fill = new Fill(this);

            ChartTools.SetColorAndUpdateColorWPF(ref m_fill.m_color,
                ColorRD.FromArgb(150, ColorRD.Silver),
                ref m_fill.m_colorUI);

            ChartTools.SetColorAndUpdateColorWPF(ref m_fill.m_colorGradient,
                ColorRD.FromArgb(150, ColorRD.Gray),
                ref m_fill.m_colorGradientUI);

            m_fill.SetCurrentValue(Fill.ColorProperty, m_fill.m_colorUI);
            m_fill.SetCurrentValue(Fill.GradientColorProperty, m_fill.m_colorGradientUI);

            // m_fill already holds the new instance, so FillChanged returns early instead of
            // disposing it again through SetFill.
            SetCurrentValue(FillProperty, m_fill);
        }

        protected override void CreateTitle()
        {
            base.CreateTitle();

            if (m_title != null)
            {
                m_title.Dispose();
            }

            m_title = new Titles.SeriesTitle(this, FontUsage.BandTitle);
            m_title.m_shadow.m_style = TextShadowStyle.Off;
            m_title.m_strTitleText = "Band";
            m_title.m_enumHorizAlign = DefaultTitleHorizontalAlignment;
            m_title.m_enumVertAlign = DefaultTitleVerticalAlignment;

            ChartTools.SetColorAndUpdateColorWPF(ref m_title.m_color,
                ColorRD.Black,
                ref m_title.m_colorUI);
            m_title.m_bAllowDragging = false;

            m_title.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_title.m_shadow.m_style);
            m_title.SetCurrentValue(Titles.TitleBase.TextProperty, m_title.m_strTitleText);
            m_title.SetCurrentValue(Titles.SeriesTitle.HorizontalAlignProperty, m_title.m_enumHorizAlign);
            m_title.SetCurrentValue(Titles.SeriesTitle.VerticalAlignProperty, m_title.m_enumVertAlign);
            m_title.SetCurrentValue(Titles.TitleBase.ColorProperty, m_title.m_color.ToPlatColor());
            m_title.SetCurrentValue(DraggableObject.AllowDraggingProperty, m_title.m_bAllowDragging);

            // m_title is already the new title, so TitleChanged returns early.
            SetCurrentValue(TitleProperty, m_title);
        }

        internal override bool IsTitleShownInLegendBox(out string titleText)
        {
            if (m_title != null)
            {
                titleText = m_title.m_strTitleText;
                // Without a title nothing is shown in the legend, regardless of
                // m_bShowInLegendBox.
                return m_bShowInLegendBox;
            }
            titleText = null;
            return false;
        }

        internal override ColorRD GetTitleTextColor()
        {
            if (m_title != null)
            {
                return m_title.m_color;
            }
            return default(ColorRD);
        }

        internal override Titles.SeriesTitle GetTitle()
        {
            return m_title;
        }

        #endregion Construct


        #region Dispose

        protected override void Dispose(bool disposing)
        {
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

            // References are cleared on both paths, but the owned objects are disposed only when
            // disposing is true.
            m_fill = null;
            m_fillLegendIcon = null;
            m_aClipAreas = null;
            m_ddLegendIcon = null;
            m_title = null;

            base.Dispose(disposing);
        }

        #endregion Dispose


        #region Public methods

        #region Setters

        private void SetTitle(Titles.SeriesTitle value)
        {
            mtvbr(ref m_title, value);
        }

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

            // Assigning null does not leave the band without a fill. A default fill is created and
            // pushed back into FillProperty.
            if (m_fill != null)
            {
                m_fill.SetSubNodeOwners(this);
            }
            else
            {
                CreateFill();
            }
        }

        private void SetColorBorder(Color color)
        {
            m_colorBorderUI = color;
            m_colorBorder = ChartTools.CalcColor(m_colorBorderUI);
        }

        /// <summary>
        /// Each value is clamped on its own, so the band can collapse. For example, begin 2, end 5
        /// with MaxLimit 3 gives end 3. If MinLimit &gt; MaxLimit, the max test runs last and both
        /// values end at MaxLimit.
        /// </summary>
        private void ValidateLimits()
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

            // The fields are already updated, so the change callbacks reached through
            // SetCurrentValue find equal values and return without recursion. SetCurrentValue also
            // leaves an existing binding in place.
            SetCurrentValue(ValueBeginProperty, m_dValueBegin);
            SetCurrentValue(ValueEndProperty, m_dValueEnd);
        }

        #endregion Setters


        /// <summary>
        /// Formatter deserialization runs no constructor or field initializers, so every
        /// NonSerialized field is rebuilt here. The NaN pair makes the next resize event fire.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            m_rectBorderPage0 = new System.Collections.Generic.List<RectangleRD>();
            m_rectBorderPage1 = new System.Collections.Generic.List<RectangleRD>();
            m_rectDrawWhenBindToYAxis = RectangleRD.Empty;
            m_dLastRaisedEventValueBegin = double.NaN;
            m_dLastRaisedEventValueEnd = double.NaN;
            m_bFirstRender = true;
            m_fLastRenderRectEndX = -1;

            // The rendering colors are not stored in the stream and are rebuilt from the
            // serialized UI colors. This assumes m_title and m_fill were serialized non-null.
            SetColorBorder(m_colorBorderUI);
            m_title.m_color = ChartTools.CalcColor(m_title.m_colorUI);
            m_fill.m_color = ChartTools.CalcColor(m_fill.m_colorUI);
            m_fill.m_colorGradient = ChartTools.CalcColor(m_fill.m_colorGradientUI);
        }

        /// <summary>
        /// Missing title or fill is recreated here instead of having its owner set. Any other owner
        /// change is reported through the returned flag.
        /// </summary>
        internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
        {
            bool changed = base.SetSubNodeOwners(ownerNode);

            if (m_title == null)
            {
                CreateTitle();
            }
            else
            {
                changed |= m_title.SetSubNodeOwners(this);
            }

            if (m_fill == null)
            {
                CreateFill();
            }
            else
            {
                changed |= m_fill.SetSubNodeOwners(this);
            }

            return changed;
        }


        public override void Clear()
        {
        }

        /// <summary>
        /// Both fields are set before any property write, so ValuesChanged fires once with the
        /// final pair rather than once per value.
        /// </summary>
        public void SetValues(double begin, double end)
        {
            double oldBegin = m_dValueBegin;
            double oldEnd = m_dValueEnd;

            m_dValueBegin = begin;
            m_dValueEnd = end;

            //Use limit property to validate limits
            if (m_bUseLimits)
            {
                ValidateLimits();
            }
            else
            {
                SetCurrentValue(ValueBeginProperty, m_dValueBegin);
                SetCurrentValue(ValueEndProperty, m_dValueEnd);
            }

            RefreshIfBeginOrEndChanged(oldBegin, oldEnd);
        }

        private void RefreshIfBeginOrEndChanged(double dOldBegin, double dOldEnd)
        {
            // Comparison is exact, so any bit-level change refreshes. A NaN value always counts as
            // changed, since NaN is unequal to itself.
            if (dOldBegin != m_dValueBegin ||
                dOldEnd != m_dValueEnd)
            {
                // Property has been changed -> make the chart view invalidate
                uint mask = InvalidateFlags.RefreshView;
                bool shouldCancelRendering = false;

                // ValuesChanged is raised before the invalidate, so a handler can set
                // CancelRendering and have it added to the invalidate mask.
                if (ValuesChanged != null)
                {
                    var valuesChangedArgs = new ValuesChangedEventArgs();
                    valuesChangedArgs.CancelRendering = shouldCancelRendering;
                    valuesChangedArgs.NewBeginValue = m_dValueBegin;
                    valuesChangedArgs.NewEndValue = m_dValueEnd;
                    valuesChangedArgs.Band = this;
                    ValuesChanged(this, valuesChangedArgs);
                    shouldCancelRendering = valuesChangedArgs.CancelRendering;
                }

                if (shouldCancelRendering)
                {
                    mask |= InvalidateFlags.CancelRendering;
                }

                InvalidateChart(mask);
            }
        }


        internal override void FreeDrawData(bool engineChanged = false)
        {
            base.FreeDrawData(engineChanged);

            if (m_title != null)
            {
                m_title.FreeDrawData();
            }

            if (m_fill != null)
            {
                m_fill.FreeDrawData();
            }

            // The next render is treated as the first one after draw data has been freed.
            m_bFirstRender = true;
        }

        internal override void FreeLegendBoxIconData()
        {
            base.FreeLegendBoxIconData();

            DrawData.DisposeAndNull(ref m_ddLegendIcon);

            if (m_fillLegendIcon != null)
            {
                m_fillLegendIcon.Dispose();
                m_fillLegendIcon = null;
            }
        }

        public override string ToString()
        {
            return "";
        }

        #endregion Public methods


        #region User interaction related

        public override void SetProperCursor()
        {
            // Non-interactive bands and bands that can neither move nor resize leave the cursor as
            // it is.
            if (!m_bUserInteraction || (!m_bAllowResizeByUser && !m_bAllowMoveByUser))
            {
                return;
            }

            // Move cursors point along the bound axis and split cursors mark a resize. X binding
            // gives horizontal arrows and Y binding gives vertical ones.
            if (m_bAllowMoveByUser && m_interactionState == InteractionState.Drag)
            {
                if (m_enumBinding == AxisBinding.XAxis)
                {
                    SetChartCursor(MouseCursors.SizeWE);
                }
                else
                {
                    SetChartCursor(MouseCursors.SizeNS);
                }
            }
            else if (m_bAllowResizeByUser && m_interactionState == InteractionState.Resize)
            {
                if (m_enumBinding == AxisBinding.XAxis)
                {
                    SetChartCursor(MouseCursors.VSplit);
                }
                else
                {
                    SetChartCursor(MouseCursors.HSplit);
                }
            }

            else if (m_interactionState == InteractionState.Selecting || m_interactionState == InteractionState.Selected)
            {
                if (m_bAllowResizeByUser && m_bMouseOverResizeEdge)
                {
                    if (m_enumBinding == AxisBinding.XAxis)
                    {
                        SetChartCursor(MouseCursors.VSplit);
                    }
                    else
                    {
                        SetChartCursor(MouseCursors.HSplit);
                    }
                }
                else if (m_bAllowMoveByUser)
                {
                    if (m_enumBinding == AxisBinding.XAxis)
                    {
                        SetChartCursor(MouseCursors.SizeWE);
                    }
                    else
                    {
                        SetChartCursor(MouseCursors.SizeNS);
                    }
                }
                else
                {
                    SetChartCursor(MouseCursors.Default);
                }
            }

            else if (m_interactionState == InteractionState.IdleOver)
            {
                // Without event arguments there is no current mouse position, so a negative point
                // is tested. The call also refreshes m_bMouseOverResizeEdge.
                bool bPositionOverBeginEdge = false;
                bool bPositionOverEndEdge = false;
                if (m_userInteractiveDeviceEventArgs != null)
                {
                    CheckPositionOverEdge(m_iMouseX, m_iMouseY, ref bPositionOverBeginEdge, ref bPositionOverEndEdge);
                }
                else
                {
                    CheckPositionOverEdge(-10, -10, ref bPositionOverBeginEdge, ref bPositionOverEndEdge);
                }

                if (m_bAllowResizeByUser && (bPositionOverBeginEdge || bPositionOverEndEdge))
                {
                    if (m_enumBinding == AxisBinding.XAxis)
                    {
                        SetChartCursor(MouseCursors.VSplit);
                    }
                    else
                    {
                        SetChartCursor(MouseCursors.HSplit);
                    }
                }
                else if (m_bAllowMoveByUser)
                {
                    if (m_enumBinding == AxisBinding.XAxis)
                    {
                        SetChartCursor(MouseCursors.SizeWE);
                    }
                    else
                    {
                        SetChartCursor(MouseCursors.SizeNS);
                    }
                }
                else
                {
                    SetChartCursor(MouseCursors.Default);
                }
            }
        }

        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            if (!m_bVisible)
            {
                return false; // Not visible
            }

            if (useDIP)
            {
                UserInteractiveObject.ConvertDIPsToPixels(ref x, ref y);
            }

            // The edge test comes first, so an edge hit counts even when the band rectangles would
            // not cover the point. Bounds below are inclusive on all sides.
            if (IsOverBorder(x, y) != OverBorderStatus.None)
            {
                return true;  // On the edge of a band -> use this item
            }

            // An X-bound band may be drawn as several rectangles across two page lists. A Y-bound
            // band uses one rectangle.
            if (m_enumBinding == AxisBinding.XAxis)
            {
                // Test band drawing area(s)
                foreach (var rectBorder in m_rectBorderPage0)
                {
                    if (x >= rectBorder.X && x <= rectBorder.Right && y >= rectBorder.Y && y <= rectBorder.Bottom)
                    {
                        return true; // Is over band in a chart view
                    }
                }
                foreach (var rectBorder in m_rectBorderPage1)
                {
                    if (x >= rectBorder.X && x <= rectBorder.Right && y >= rectBorder.Y && y <= rectBorder.Bottom)
                    {
                        return true; // Is over band in a chart view
                    }
                }
                return false;
            }
            else
            {
                if (m_rectDrawWhenBindToYAxis.Left <= x && x <= m_rectDrawWhenBindToYAxis.Right &&
                    m_rectDrawWhenBindToYAxis.Top <= y && y <= m_rectDrawWhenBindToYAxis.Bottom)
                {
                    return true;
                }
                return false;
            }
        }

        // Returns true if current mouse position is over one of the edges of the rectangle drawn
        public virtual OverBorderStatus IsOverBorder(int x, int y)
        {
            if (!m_bVisible)
            {
                return OverBorderStatus.None; // Not visible
            }

            bool bPositionOverBeginEdge = false;
            bool bPositionOverEndEdge = false;
            CheckPositionOverEdge(x, y, ref bPositionOverBeginEdge, ref bPositionOverEndEdge);
            if (bPositionOverBeginEdge)
            {
                return OverBorderStatus.Left;
            }
            else if (bPositionOverEndEdge)
            {
                return OverBorderStatus.Right;
            }
            return OverBorderStatus.None;
        }

        internal override bool InteractiveDeviceStateChanged(UserInteractiveDeviceEventArgs eventArgs,
            UserInteractiveDeviceEventType eventType, PositionOverStatus positionOverStatus,
            bool dontAllowCursorChange, bool isOutsideGraphArea, bool isCursorInsideResizingMargin)
        {
            // Hidden or non-interactive bands drop every interaction flag, so re-enabling them
            // cannot resume a stale drag or resize.
            if (!m_bVisible || !m_bUserInteraction)
            {
                m_interactionState = InteractionState.Idle;
                m_bMouseIsOver = false;
                m_bMouseOverResizeEdge = false;
                m_bNowResizingBeginEdge = false;
                m_bNowResizingEndEdge = false;
                return false;
            }

            bool bStateChanged = base.InteractiveDeviceStateChanged(eventArgs, eventType, positionOverStatus,
                dontAllowCursorChange, isOutsideGraphArea, isCursorInsideResizingMargin);

            // The band keeps the event when the state falls back to Idle, so no other object
            // reacts to the same mouse event.
            if (bStateChanged && m_interactionState == InteractionState.Idle)
            {
                return false; //Do not allow other objects to react -> same node must handle everything
            }

            bool bPositionOverBeginEdge = false;
            bool bPositionOverEndEdge = false;

            // Check if drag operation can be recognized if the item is selected
            if (m_bAllowMoveByUser && m_interactionState == InteractionState.Selecting &&
                eventType == UserInteractiveDeviceEventType.Moved &&
                m_iMouseDragDistanceTolerance <
                (Math.Abs(m_iMouseDownX - m_iMouseX) + Math.Abs(m_iMouseDownY - m_iMouseY)))
            {
                // A drag starts only once the Manhattan distance from the press point exceeds
                // m_iMouseDragDistanceTolerance. For example, 3 px right plus 3 px down gives 6 >
                // 5. This is set before the resize test below, so when moving is allowed that test
                // no longer sees Selecting. The switch to Resize then happens further down from
                // m_bMouseOverResizeEdge.
                m_interactionState = InteractionState.Drag;
                SetItemDragStartPosition();
            }

            // Check if Resize operation can be recognized if the mouse was really over the band when mouse button went down
            if (m_bAllowResizeByUser && IsOverBorder(m_iMouseDownX, m_iMouseDownY) != OverBorderStatus.None &&
                m_interactionState == InteractionState.Selecting &&
                m_iMouseDragDistanceTolerance <
                (Math.Abs(m_iMouseDownX - m_iMouseX) + Math.Abs(m_iMouseDownY - m_iMouseY)))
            {
                // The border test uses the press point, not the current cursor, so a resize starts
                // only if the button went down on an edge.
                SetItemDragStartPosition();
                m_interactionState = InteractionState.Resize;
            }

            if (m_interactionState == InteractionState.Resize)
            {
                // Edge flags come from the press point, so the edge chosen at the start stays the
                // one being resized even after the cursor leaves its zone.
                CheckPositionOverEdge(m_iMouseDownX, m_iMouseDownY,
                    ref bPositionOverBeginEdge, ref bPositionOverEndEdge);

                m_bMouseOverResizeEdge = bPositionOverBeginEdge || bPositionOverEndEdge;
                if (m_bMouseOverResizeEdge)
                {
                    m_bNowResizingBeginEdge = bPositionOverBeginEdge;
                    m_bNowResizingEndEdge = bPositionOverEndEdge;
                }
            }
            else if (m_interactionState != InteractionState.Idle &&
                m_interactionState != InteractionState.Selecting &&
                m_interactionState != InteractionState.Drag)
            {
                CheckPositionOverEdge(m_iMouseX, m_iMouseY, ref bPositionOverBeginEdge, ref bPositionOverEndEdge);
            }

            if (m_interactionState == InteractionState.Resize || m_interactionState == InteractionState.Drag)
            {
                if (m_enumPrevState != m_interactionState)
                {
                    bStateChanged = true;
                    // Values are captured once, when the state first becomes Drag or Resize. Every
                    // later mouse event computes the offset from these and from the press point,
                    // so per-event rounding does not accumulate.
                    m_dValueBeginMousePressDown = m_dValueBegin;
                    m_dValueEndMousePressDown = m_dValueEnd;
                    if (m_bMouseOverResizeEdge && m_bAllowResizeByUser)
                    {
                        m_bNowResizingBeginEdge = bPositionOverBeginEdge;
                        m_bNowResizingEndEdge = bPositionOverEndEdge;
                        m_interactionState = InteractionState.Resize;
                    }
                    else if (m_bAllowMoveByUser)
                    {
                        m_interactionState = InteractionState.Drag;
                    }
                }
            }
            else if (m_interactionState == InteractionState.Release)
            {
                // On release the edge flags are cleared so the next press decides the edge afresh.
                bStateChanged = true;
                if (!dontAllowCursorChange)
                {
                    SetChartCursor(MouseCursors.Default);
                }
                m_bNowResizingBeginEdge = false;
                m_bNowResizingEndEdge = false;
            }

            if (m_interactionState == InteractionState.Drag)
            {
                bStateChanged = true;
                // Both keep the current values when the axis is null or a conversion fails.
                double dBegin = m_dValueBegin;
                double dEnd = m_dValueEnd;
                if (m_enumBinding == AxisBinding.YAxis)
                {
                    if (m_axisY != null)
                    {
                        if (m_axisY.m_scaleType == ScaleType.Linear)
                        {
                            // Screen Y grows downward, so the value offset is subtracted here
                            // while the X branch adds it.
                            int dDiffPixels = Convert.ToInt32(m_iMouseY - m_iMouseDownY);
                            double dDiffValue = m_chart.m_viewXY.anapi(m_axisY, 0, dDiffPixels);
                            // The current span is preserved while clamping, so a drag against a
                            // limit stops the band instead of shrinking it.
                            double dBandHeightValue = m_dValueEnd - m_dValueBegin;

                            if (m_bUseLimits)
                            {
                                if (m_dValueBegin < m_dValueEnd)
                                {
                                    if (m_dValueBeginMousePressDown - dDiffValue < m_dMinLimit)
                                    {
                                        // Example: begin 2, end 5, limits 0..10, value offset 3.
                                        // The begin would be -1, so it becomes 0 and the end
                                        // becomes 3.
                                        dBegin = m_dMinLimit;
                                    }
                                    else if (m_dValueEndMousePressDown - dDiffValue > m_dMaxLimit)
                                    {
                                        dBegin = m_dMaxLimit - dBandHeightValue;
                                    }
                                    else
                                    {
                                        dBegin = m_dValueBeginMousePressDown - dDiffValue;
                                    }
                                    dEnd = dBegin + dBandHeightValue;
                                }
                                else
                                {
                                    // With begin > end the begin is the upper value, so it is
                                    // tested against MaxLimit. For example, begin 5, end 2 dragged
                                    // past 10 gives begin 10 and end 7.
                                    if (m_dValueBeginMousePressDown - dDiffValue > m_dMaxLimit)
                                    {
                                        dBegin = m_dMaxLimit;
                                    }
                                    else if (m_dValueEndMousePressDown - dDiffValue < m_dMinLimit)
                                    {
                                        dBegin = m_dMinLimit - dBandHeightValue;
                                    }
                                    else
                                    {
                                        dBegin = m_dValueBeginMousePressDown - dDiffValue;
                                    }
                                    dEnd = dBegin + dBandHeightValue;
                                }
                            }
                            else
                            {
                                // Without limits both edges move by the same value offset from
                                // their press-time values.
                                dBegin = m_dValueBeginMousePressDown - dDiffValue;
                                dEnd = m_dValueEndMousePressDown - dDiffValue;
                            }
                        }
                        else
                        {
                            // Logarithmic scale in use -> must scale value positions with easure
                            float fTop, fHeight;
                            // On a logarithmic axis an equal value shift does not give an equal
                            // pixel shift. The edges are therefore moved in pixels and converted
                            // back, keeping the drawn height rather than the value span.
                            m_axisY.GetGraphSegmentTopAndHeight(out fTop, out fHeight);

                            // Band begin & end in pixels before mouse drag
                            float fBandBeginDrawOriginalY = m_chart.m_viewXY.ValueToCoordNonDPI(0.0, m_dValueBeginMousePressDown,
                                fTop, fHeight, m_axisX, m_axisY).Y;
                            float fBandEndDrawOriginalY = m_chart.m_viewXY.ValueToCoordNonDPI(0.0, m_dValueEndMousePressDown,
                                fTop, fHeight, m_axisX, m_axisY).Y;

                            int dDiffPixels = Convert.ToInt32(m_iMouseY - m_iMouseDownY);

                            if (m_bUseLimits)
                            {
                                // Band height in pixels
                                float fBandHeighDrawPixels = fBandEndDrawOriginalY - fBandBeginDrawOriginalY;

                                // Band begin and end pixels after mouse drag
                                double dCalcBeginValue = m_axisY.CoordToValueInternal(fBandBeginDrawOriginalY + dDiffPixels, fTop, fHeight);
                                double dCalcEndValue = m_axisY.CoordToValueInternal(fBandEndDrawOriginalY + dDiffPixels, fTop, fHeight);

                                // When clamped, one edge is pinned at the limit and the other is
                                // placed the original pixel height away from it, then converted
                                // back to a value.
                                if (m_dValueBegin < m_dValueEnd)
                                {
                                    if (dCalcBeginValue < m_dMinLimit)
                                    {
                                        dBegin = m_dMinLimit;
                                        float fFlippedBeginValueCoordPixels = m_chart.m_viewXY.ValueToCoordNonDPI(0.0, m_dMinLimit,
                                            fTop, fHeight, m_axisX, m_axisY).Y + fBandHeighDrawPixels;
                                        dEnd = m_axisY.CoordToValueInternal(fFlippedBeginValueCoordPixels, fTop, fHeight);
                                    }
                                    else if (dCalcEndValue > m_dMaxLimit)
                                    {
                                        dEnd = m_dMaxLimit;
                                        float fFlippedEndValueCoordPixels = m_chart.m_viewXY.ValueToCoordNonDPI(0.0, m_dMaxLimit,
                                            fTop, fHeight, m_axisX, m_axisY).Y - fBandHeighDrawPixels;
                                        dBegin = m_axisY.CoordToValueInternal(fFlippedEndValueCoordPixels, fTop, fHeight);
                                    }
                                    else
                                    {
                                        dBegin = dCalcBeginValue;
                                        dEnd = dCalcEndValue;
                                    }
                                }
                                else
                                {
                                    if (dCalcBeginValue > m_dMaxLimit)
                                    {
                                        dBegin = m_dMaxLimit;
                                        float dFlippedBeginValueCoordPixels = m_chart.m_viewXY.ValueToCoordNonDPI(0.0, m_dMaxLimit,
                                            fTop, fHeight, m_axisX, m_axisY).Y + fBandHeighDrawPixels;
                                        dEnd = m_axisY.CoordToValueInternal(dFlippedBeginValueCoordPixels, fTop, fHeight);
                                    }
                                    else if (dCalcEndValue < m_dMinLimit)
                                    {
                                        dEnd = m_dMinLimit;
                                        float fFlippedBeginValueCoordPixels = m_chart.m_viewXY.ValueToCoordNonDPI(0.0, m_dMinLimit,
                                            fTop, fHeight, m_axisX, m_axisY).Y - fBandHeighDrawPixels;
                                        dBegin = m_axisY.CoordToValueInternal(fFlippedBeginValueCoordPixels, fTop, fHeight);
                                    }
                                    else
                                    {
                                        dBegin = dCalcBeginValue;
                                        dEnd = dCalcEndValue;
                                    }
                                }
                            }
                            else
                            {
                                dBegin = m_axisY.CoordToValueInternal(fBandBeginDrawOriginalY + dDiffPixels, fTop, fHeight);
                                dEnd = m_axisY.CoordToValueInternal(fBandEndDrawOriginalY + dDiffPixels, fTop, fHeight);
                            }
                        }
                    }
                }
                else if (m_axisX != null)
                {
                    if (m_axisX.m_scaleType == ScaleType.Linear)
                    {
                        double dDiffValue = 0.0;
                        if (m_axisX.muddg != null && 0 < m_axisX.muddg.Count)
                        {
                            // With scale breaks, values are read at the press point and the
                            // current point and then subtracted, instead of converting a pixel
                            // span.
                            double dBeginValueX; m_axisX.muddw(m_iMouseX, out dBeginValueX);
                            double dOrigValueX = 0.0;
                            m_axisX.muddw(m_iMouseDownX, out dOrigValueX);
                            dDiffValue = dBeginValueX - dOrigValueX;
                        }
                        else
                        {
                            dDiffValue = m_chart.m_viewXY.anapi(m_axisX, m_iMouseX - m_iMouseDownX, 0);
                        }
                        // Same span-preserving clamp as the Y linear branch, with the offset added
                        // because screen X grows in the value direction.
                        double dBandWidthValue = m_dValueEnd - m_dValueBegin;

                        if (m_bUseLimits)
                        {
                            if (m_dValueBegin < m_dValueEnd)
                            {
                                if (m_dValueBeginMousePressDown + dDiffValue < m_dMinLimit)
                                {
                                    dBegin = m_dMinLimit;
                                }
                                else if (m_dValueEndMousePressDown + dDiffValue > m_dMaxLimit)
                                {
                                    dBegin = m_dMaxLimit - dBandWidthValue;
                                }
                                else
                                {
                                    dBegin = m_dValueBeginMousePressDown + dDiffValue;
                                }
                                dEnd = dBegin + dBandWidthValue;
                            }
                            else
                            {
                                if (m_dValueBeginMousePressDown + dDiffValue > m_dMaxLimit)
                                {
                                    dBegin = m_dMaxLimit;
                                }
                                else if (m_dValueEndMousePressDown + dDiffValue < m_dMinLimit)
                                {
                                    dBegin = m_dMinLimit - dBandWidthValue;
                                }
                                else
                                {
                                    dBegin = m_dValueBeginMousePressDown + dDiffValue;
                                }
                                dEnd = dBegin + dBandWidthValue;
                            }
                        }
                        else
                        {
                            dBegin = m_dValueBeginMousePressDown + dDiffValue;
                            dEnd = m_dValueEndMousePressDown + dDiffValue;
                        }
                    }
                    else
                    {
                        // Logarithmic scale in use -> must scale value positions with easure
                        int dDiffPixels = Convert.ToInt32(m_iMouseX - m_iMouseDownX);

                        // Band begin & end in pixels before mouse drag
                        float fBandBeginDrawOriginalX = m_axisX.ValueToCoord(m_dValueBeginMousePressDown);
                        float fBandEndDrawOriginalX = m_axisX.ValueToCoord(m_dValueEndMousePressDown);

                        // Band begin and end pixels after mouse drag
                        double dRangeBegin = 0.0;
                        double dRangeEnd = 0.0;
                        // Each conversion reports whether its coordinate maps onto the axis. The
                        // new values are used only when both edges do.
                        bool bCoordInRange1 = m_axisX.CoordToValue
                            ((int)fBandBeginDrawOriginalX + dDiffPixels, out dRangeBegin, false);
                        bool bCoordInRange2 = m_axisX.CoordToValue
                            ((int)fBandEndDrawOriginalX + dDiffPixels, out dRangeEnd, false);
                        if (bCoordInRange1 && bCoordInRange2)
                        {
                            if (m_bUseLimits)
                            {
                                // Band width in pixels
                                float fBandWidthDrawPixels = fBandEndDrawOriginalX - fBandBeginDrawOriginalX;

                                // Clamping pins one edge at the limit and places the other the
                                // original pixel width away. That edge is set only if its pixel
                                // position also maps onto the axis.
                                if (m_dValueBegin < m_dValueEnd)
                                {
                                    if (dRangeBegin < m_dMinLimit)
                                    {
                                        dBegin = m_dMinLimit;
                                        float fFlippedBeginValueCoordPixels = m_axisX.ValueToCoord(m_dMinLimit) + fBandWidthDrawPixels;
                                        double dCoordInRange;
                                        bool bCoordInRange = m_axisX.CoordToValue((int)fFlippedBeginValueCoordPixels, out dCoordInRange, false);
                                        if (bCoordInRange)
                                        {
                                            dEnd = dCoordInRange;
                                        }
                                    }
                                    else if (dRangeEnd > m_dMaxLimit)
                                    {
                                        dEnd = m_dMaxLimit;
                                        float fFlippedEndValueCoordPixels = m_axisX.ValueToCoord(m_dMaxLimit) - fBandWidthDrawPixels;
                                        double dCoordInRange;
                                        bool bCoordInRange = m_axisX.CoordToValue((int)fFlippedEndValueCoordPixels, out dCoordInRange, false);
                                        if (bCoordInRange)
                                        {
                                            dBegin = dCoordInRange;
                                        }
                                    }
                                    else
                                    {
                                        dBegin = dRangeBegin;
                                        dEnd = dRangeEnd;
                                    }
                                }
                                else
                                {
                                    if (dRangeBegin > m_dMaxLimit)
                                    {
                                        dBegin = m_dMaxLimit;
                                        float dFlippedBeginValueCoordPixels = m_axisX.ValueToCoord(m_dMaxLimit) + fBandWidthDrawPixels;
                                        double dCoordInRange;
                                        bool bCoordInRange = m_axisX.CoordToValue((int)dFlippedBeginValueCoordPixels, out dCoordInRange, false);
                                        if (bCoordInRange)
                                        {
                                            dEnd = dCoordInRange;
                                        }
                                    }
                                    else if (dRangeEnd < m_dMinLimit)
                                    {
                                        dEnd = m_dMinLimit;
                                        float fFlippedBeginValueCoordPixels = m_axisX.ValueToCoord(m_dMinLimit) - fBandWidthDrawPixels;
                                        double dCoordInRange;
                                        bool bCoordInRange = m_axisX.CoordToValue((int)fFlippedBeginValueCoordPixels, out dCoordInRange, false);
                                        if (bCoordInRange)
                                        {
                                            dBegin = dCoordInRange;
                                        }
                                    }
                                    else
                                    {
                                        dBegin = dRangeBegin;
                                        dEnd = dRangeEnd;
                                    }
                                }
                            }
                            else
                            {
                                dBegin = dRangeBegin;
                                dEnd = dRangeEnd;
                            }
                        }
                    }
                }
                // Both values are applied in one call, so limits are checked once and
                // ValuesChanged is raised at most once per mouse event.
                SetValues(dBegin, dEnd);
            }

            else if (m_interactionState == InteractionState.Resize)
            {
                bStateChanged = true;

                if (m_enumBinding == AxisBinding.YAxis)
                {
                    if (m_axisY != null)
                    {
                        if (m_axisY.m_scaleType == ScaleType.Linear)
                        {
                            int dDiffPixels = Convert.ToInt32(m_iMouseY - m_iMouseDownY);
                            double dDiffValue = m_chart.m_viewXY.anapi(m_axisY, 0, dDiffPixels);
                            if (m_bNowResizingBeginEdge)
                            {
                                // Resize goes through the property, so ValueBeginChanged applies
                                // the limits and raises ValuesChanged for this edge alone.
                                ValueBegin = m_dValueBeginMousePressDown - dDiffValue;
                            }
                            else if (m_bNowResizingEndEdge)
                            {
                                ValueEnd = m_dValueEndMousePressDown - dDiffValue;
                            }
                        }
                        else
                        {
                            // Logarithmic scale in use -> must scale value positions with easure
                            double dCoordToValue = 0.0;
                            // On a logarithmic axis the resized edge is placed at the value under
                            // the cursor, not offset from its press-time value.
                            m_axisY.CoordToValue(m_iMouseY, out dCoordToValue, false);
                            if (m_bNowResizingBeginEdge)
                            {
                                ValueBegin = dCoordToValue;
                            }
                            else if (m_bNowResizingEndEdge)
                            {
                                ValueEnd = dCoordToValue;
                            }
                        }
                    }
                }
                else if (m_axisX != null)
                {
                    if (m_axisX.m_scaleType == ScaleType.Linear)
                    {
                        double dBeginValueX = 0.0;
                        if (m_axisX.muddg != null && 0 < m_axisX.muddg.Count)
                        {
                            // With scale breaks the edge follows the value under the cursor. A NaN
                            // result leaves the band unchanged.
                            m_axisX.muddw(m_iMouseX, out dBeginValueX);
                            if (!double.IsNaN(dBeginValueX))
                            {
                                if (m_bNowResizingBeginEdge)
                                {
                                    ValueBegin = dBeginValueX;
                                }
                                else if (m_bNowResizingEndEdge)
                                {
                                    ValueEnd = dBeginValueX;
                                }
                            }
                        }
                        else
                        {
                            // The press-minus-current pixel difference is subtracted, so the net
                            // effect is the current-minus-press offset added to the press-time
                            // value.
                            int dDiffPixels = Convert.ToInt32(m_iMouseDownX - m_iMouseX);
                            double dDiffValue = m_chart.m_viewXY.anapi(m_axisX, dDiffPixels, 0);
                            if (m_bNowResizingBeginEdge)
                            {
                                ValueBegin = m_dValueBeginMousePressDown - dDiffValue;
                            }
                            else if (m_bNowResizingEndEdge)
                            {
                                ValueEnd = m_dValueEndMousePressDown - dDiffValue;
                            }
                        }
                    }
                    else
                    {
                        // Logarithmic scale in use -> must scale value positions with easure
                        double dCoordToValue = 0.0;
                        // A NaN result leaves the band unchanged.
                        m_axisX.CoordToValue(m_iMouseX, out dCoordToValue, false, false);
                        if (!double.IsNaN(dCoordToValue))
                        {
                            if (m_bNowResizingBeginEdge)
                            {
                                ValueBegin = dCoordToValue;
                            }
                            else if (m_bNowResizingEndEdge)
                            {
                                ValueEnd = dCoordToValue;
                            }
                        }
                    }
                }
            }

            if (!dontAllowCursorChange)
            {
                SetProperCursor();
            }

            // A state change forces a redraw even when the values did not change.
            if (m_enumPrevState != m_interactionState)
            {
                m_bRefreshDraw = true;
            }

            return bStateChanged;
        }

        /// <summary>
        /// Decides whether (x, y) lies in the resize zone of the begin or end edge. It only ever
        /// sets the flags to true, so callers must pass them in as false. It also updates
        /// m_bMouseOverResizeEdge as a side effect. When resizing is not allowed, neither the flags
        /// nor that field is touched.
        /// </summary>
        private void CheckPositionOverEdge(int x, int y, ref bool positionOverBeginEdge, ref bool positionOverEndEdge)
        {
            // Outside the series area reported by the base class, no edge is hit. This check
            // applies only when both axes are assigned.
            if (m_axisX != null && m_axisY != null && !base.IsPositionOver(x, y, false))
            {
                positionOverBeginEdge = false;
                positionOverEndEdge = false;
                return;
            }

            // Define max difference when drag mouse is allowed to start
            if (m_bAllowResizeByUser)
            {
                float fMaxDifference = m_iResizeBorderWidth;
                bool bInvert = false;

                if (m_enumBinding == AxisBinding.XAxis)
                {
                    if (m_axisX != null)
                    {
                        bInvert = m_axisX.m_bReversed;
                    }

                    // XAxis is in use
                    System.Collections.Generic.List<RectangleRD> rectList = new System.Collections.Generic.List<RectangleRD>();
                    // Both page lists are merged, so the leftmost and rightmost rectangles come
                    // from either page.
                    rectList.AddRange(m_rectBorderPage0);
                    rectList.AddRange(m_rectBorderPage1);

                    if (0 < rectList.Count)
                    {
                        var rectLeft = rectList[0];
                        var rectRight = rectList[0]; // x goes to the right
                        for (int i = 1; i < rectList.Count; i++)
                        {
                            var r = rectList[i];
                            // Left
                            if (r.X < rectLeft.X)
                            {
                                rectLeft = r;
                            }
                            // Right
                            if (rectRight.Right < r.Right)
                            {
                                rectRight = r;
                            }
                        }

                        // The edge zones lie inside the drawn rectangle and are ResizeBorderWidth
                        // pixels wide. With X = 100, Width = 50 and width 6, x in 100..106 hits
                        // the begin edge and x in 144..150 hits the end edge. If the band is
                        // narrower than twice the width, the zones overlap and begin wins.
                        // Zero-width rectangles are never hit.
                        if (rectLeft.Width > 0f && x >= rectLeft.X && x <= rectLeft.X + fMaxDifference)
                        {
                            positionOverBeginEdge = true; // On resize area over left edge
                        }
                        else if (rectRight.Width > 0f && x >= rectRight.Right - fMaxDifference && x <= rectRight.Right)
                        {
                            positionOverEndEdge = true; // On resize area over right edge
                        }
                    }
                }
                else // Y axis is in use
                {
                    // With Y binding the top edge is taken as the end and the bottom edge as the
                    // begin, because begin < end puts the end higher on a non-reversed Y axis.
                    if (m_rectDrawWhenBindToYAxis.Left <= x && x <= m_rectDrawWhenBindToYAxis.Right)
                    {
                        if (y >= m_rectDrawWhenBindToYAxis.Y && y <= m_rectDrawWhenBindToYAxis.Y + fMaxDifference)
                        {
                            positionOverEndEdge = true; // On resize area over top edge
                        }
                        else if (y >= m_rectDrawWhenBindToYAxis.Bottom - fMaxDifference && y <= m_rectDrawWhenBindToYAxis.Bottom)
                        {
                            positionOverBeginEdge = true; // On resize area over bottom edge
                        }

                        if (m_axisY != null)
                        {
                            bInvert = m_axisY.m_bReversed;
                        }
                    }
                }

                if (positionOverBeginEdge || positionOverEndEdge)
                {
                    m_bMouseOverResizeEdge = true;

                    // If begin value is larger than end value
                    if (positionOverBeginEdge && m_dValueBegin > m_dValueEnd)
                    {
                        positionOverBeginEdge = false;
                        positionOverEndEdge = true;
                    }
                    else if (positionOverEndEdge && m_dValueBegin > m_dValueEnd)
                    {
                        positionOverEndEdge = false;
                        positionOverBeginEdge = true;
                    }

                    // If axis direction is inverted
                    if (bInvert)
                    {
                        // Exactly one flag is true at this point, so negating both swaps begin and
                        // end for a reversed axis. This runs after the begin > end swap; both
                        // together cancel out.
                        positionOverBeginEdge = !positionOverBeginEdge;
                        positionOverEndEdge = !positionOverEndEdge;
                    }
                }
                else
                {
                    m_bMouseOverResizeEdge = false;
                }
            }
        }

        internal override bool RaiseUserInteractiveDeviceEvent()
        {
            bool bNonContinuableEvent = base.RaiseUserInteractiveDeviceEvent();

            if (!bNonContinuableEvent)
            {
                if (m_interactionState == InteractionState.Drag)
                {
                    bNonContinuableEvent = InvokeDraggedByUserEvent();
                }
                else if (m_interactionState == InteractionState.Selecting)
                {
                    // ButtonDown is raised only on the press that leaves IdleOver. Later events in
                    // the same Resize state report the resize instead.
                    if (m_enumPrevState == InteractionState.IdleOver &&
                        m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDown)
                    {
                        bNonContinuableEvent = InvokeButtonDownEvent();
                    }
                }
                else if (m_interactionState == InteractionState.Resize)
                {
                    if (m_enumPrevState == InteractionState.IdleOver &&
                        m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDown)
                    {
                        bNonContinuableEvent = InvokeButtonDownEvent();
                    }
                    else
                    {
                        bNonContinuableEvent = InvokeResizedByUserEvent();
                    }
                }
            }
            return bNonContinuableEvent;
        }

        /// Receiver function for inner events.
        protected virtual bool InvokeDraggedByUserEvent()
        {
            if (m_chart.IsValidRef())
            {
                return m_chart.RaiseEvent(DraggedByUser, this,
                    m_userInteractiveDeviceEventArgs.mouseEventArgs);
            }
            return false;
        }

        /// Receiver function for inner events.
        protected virtual bool InvokeResizedByUserEvent()
        {
            // Suppresses repeats when the values equal the last pair raised and returns true
            // without raising. The NaN starting values make the first comparison unequal, so the
            // first resize is always reported.
            if (m_dLastRaisedEventValueBegin != m_dValueBegin || m_dLastRaisedEventValueEnd != m_dValueEnd)
            {
                if (m_chart.IsValidRef())
                {
                    // The last raised pair is updated only when the chart reference is valid, so a
                    // skipped raise is retried on the next resize.
                    m_dLastRaisedEventValueBegin = m_dValueBegin;
                    m_dLastRaisedEventValueEnd = m_dValueEnd;
                    BandResizedByUserEventArgs args = new BandResizedByUserEventArgs();
                    args.Band = this;
                    args.ValueBegin = m_dValueBegin;
                    args.ValueEnd = m_dValueEnd;
                    args.CancelRendering = false;
                    return m_chart.RaiseEvent(ResizedByUser, this, args);
                }
                return false;
            }
            return true;
        }

        #endregion User interaction related


        #region Events & delegates

        /// <summary>
        /// User interactive device over border status.
        /// </summary>
        [Description("User interactive device over border status.")]
        public enum OverBorderStatus
        {
            /// <summary>
            /// None.
            /// </summary>
            [Description("None.")]
            None = 0,
            /// <summary>
            /// Right.
            /// </summary>
            [Description("Right.")]
            Right = 1,
            /// <summary>
            /// Top.
            /// </summary>
            [Description("Top.")]
            Top = 2,
            /// <summary>
            /// Left.
            /// </summary>
            [Description("Left.")]
            Left = 3,
            /// <summary>
            /// Bottom.
            /// </summary>
            [Description("Bottom.")]
            Bottom = 4,
        }

        /// <summary>
        /// The delegate to use for handlers that receive the ResizedByUser event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the ResizedByUser event.")]
        public delegate void ResizedByUserEventHandler(object sender, BandResizedByUserEventArgs e);

        /// <summary>
        /// Moved by user.
        /// </summary>
        [Description("Moved by user.")]
        public virtual event EventHandler<EventArgs> DraggedByUser;

        /// <summary>
        /// Band has been resized by user.
        /// </summary>
        [Description("Band has been resized by user.")]
        [field: NonSerialized]
        public virtual event ResizedByUserEventHandler ResizedByUser;

        /// <summary>
        /// The delegate to use for handlers that receive the ValuesChanged event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the ValuesChanged event.")]
        public delegate void ValuesChangedEventHandler(object sender, ValuesChangedEventArgs e);

        /// <summary>
        /// Band begin and/or end value have been changed.
        /// </summary>
        [Description("Band begin and/or end value have been changed.")]
        [field: NonSerialized]
        public event ValuesChangedEventHandler ValuesChanged;

        #endregion Events & delegates


        #region DependencyProperties

        /// <summary>
        /// Identifies the ElvaRo.WPF.ChartingMVVM.SeriesXY.Band.Title DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title",
                typeof(Titles.SeriesTitle),
                typeof(Band),
                new PropertyMetadata(null, TitleChanged));

        /// <summary>
        /// Gets or sets series title. This is a dependency property.
        /// </summary>
        [Description("Gets or sets series title. This is a dependency property.")]
        public Titles.SeriesTitle Title
        {
            get { return (Titles.SeriesTitle)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        internal static void TitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Band ins = (Band)d;
            Titles.SeriesTitle newValue = (Titles.SeriesTitle)e.NewValue;
            if (ins.m_title == newValue)
            {
                return;
            }

            ins.SetTitle(newValue);
            ins.InvalidateChart(InvalidateFlags.RefreshView);
        }

        /// <summary>
        /// Identifies the ElvaRo.WPF.ChartingMVVM.SeriesXY.Band.Binding DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty BindingProperty = DependencyProperty.Register("Binding",
                typeof(AxisBinding),
                typeof(Band),
                new PropertyMetadata(AxisBinding.XAxis, BindingChanged));

        /// <summary>
        /// Gets or sets if the band is bound to X or Y axis. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if the band is bound to X or Y axis. This is a dependency property.")]
        public AxisBinding Binding
        {
            get { return (AxisBinding)GetValue(BindingProperty); }
            set { SetValue(BindingProperty, value); }
        }

        internal static void BindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Band ins = (Band)d;
            AxisBinding newValue = (AxisBinding)e.NewValue;
            if (ins.m_enumBinding == newValue)
            {
                return;
            }

            ins.m_enumBinding = newValue;
            ins.InvalidateChart(InvalidateFlags.RefreshView);
        }


        /// <summary>
        /// Identifies the ElvaRo.WPF.ChartingMVVM.SeriesXY.Band.UseLimits DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty UseLimitsProperty = DependencyProperty.Register("UseLimits",
                typeof(bool),
                typeof(Band),
                new PropertyMetadata(false, UseLimitsChanged));

        /// <summary>
        /// Gets or sets if limit the ValueBegin and ValueEnd inside the MinLimit...MaxLimit range. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if limit the ValueBegin and ValueEnd inside the MinLimit...MaxLimit range. This is a dependency property.")]
        public bool UseLimits
        {
            get { return (bool)GetValue(UseLimitsProperty); }
            set { SetValue(UseLimitsProperty, value); }
        }

        internal static void UseLimitsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Band ins = (Band)d;
            bool newValue = (bool)e.NewValue;
            if (ins.m_bUseLimits == newValue)
            {
                return;
            }

            ins.m_bUseLimits = newValue;
            // Values are validated only when limits are switched on. Switching them off leaves
            // already clamped values as they are.
            if (ins.m_bUseLimits)
            {
                double dOldBegin = ins.m_dValueBegin;
                double dOldEnd = ins.m_dValueEnd;
                ins.ValidateLimits();
                ins.RefreshIfBeginOrEndChanged(dOldBegin, dOldEnd);
            }
        }


        /// <summary>
        /// Identifies the ElvaRo.WPF.ChartingMVVM.SeriesXY.Band.MinLimit DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty MinLimitProperty = DependencyProperty.Register("MinLimit",
                typeof(double),
                typeof(Band),
                new PropertyMetadata(double.MinValue, MinLimitChanged));

        /// <summary>
        /// Gets or sets minimum value for ValueBegin or ValueEnd. This is a dependency property.
        /// </summary>
        [Description("Gets or sets minimum value for ValueBegin or ValueEnd. This is a dependency property.")]
        public double MinLimit
        {
            get { return (double)GetValue(MinLimitProperty); }
            set { SetValue(MinLimitProperty, value); }
        }

        internal static void MinLimitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Band ins = (Band)d;
            double newValue = (double)e.NewValue;
            if (ins.m_dMinLimit == newValue)
            {
                return;
            }

            double dOldBegin = ins.m_dValueBegin;
            double dOldEnd = ins.m_dValueEnd;
            // The limit is stored even while limits are off, so enabling UseLimits later applies
            // it.
            ins.m_dMinLimit = newValue;
            if (ins.m_bUseLimits)
            {
                ins.ValidateLimits();
                ins.RefreshIfBeginOrEndChanged(dOldBegin, dOldEnd);
            }
        }


        /// <summary>
        /// Identifies the ElvaRo.WPF.ChartingMVVM.SeriesXY.Band.MaxLimit DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty MaxLimitProperty = DependencyProperty.Register("MaxLimit",
                typeof(double),
                typeof(Band),
                new PropertyMetadata(double.MaxValue, MaxLimitChanged));

        /// <summary>
        /// Gets or sets maximum value for ValueBegin or ValueEnd. This is a dependency property.
        /// </summary>
        [Description("Gets or sets maximum value for ValueBegin or ValueEnd. This is a dependency property.")]
        public double MaxLimit
        {
            get { return (double)GetValue(MaxLimitProperty); }
            set { SetValue(MaxLimitProperty, value); }
        }

        internal static void MaxLimitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Band ins = (Band)d;
            double newValue = (double)e.NewValue;
            if (ins.m_dMaxLimit == newValue)
            {
                return;
            }

            double dOldBegin = ins.m_dValueBegin;
            double dOldEnd = ins.m_dValueEnd;
            ins.m_dMaxLimit = newValue;
            if (ins.m_bUseLimits)
            {
                ins.ValidateLimits();
                ins.RefreshIfBeginOrEndChanged(dOldBegin, dOldEnd);
            }
        }


        /// <summary>
        /// Identifies the ElvaRo.WPF.ChartingMVVM.SeriesXY.Band.Fill DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register("Fill",
                typeof(Fill),
                typeof(Band),
                new PropertyMetadata(null, FillChanged));

        /// <summary>
        /// Gets or sets fill. This is a dependency property.
        /// </summary>
        [Description("Gets or sets fill. This is a dependency property.")]
        public Fill Fill
        {
            get { return (Fill)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        internal static void FillChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Band ins = (Band)d;
            Fill newValue = (Fill)e.NewValue;
            if (ins.m_fill == newValue)
            {
                return;
            }

            ins.SetFill(newValue);
            ins.InvalidateChart(InvalidateFlags.Data | InvalidateFlags.RefreshView);
        }


        public static readonly DependencyProperty BorderWidthProperty = RegisterDependencyProperty
                <double, Band>("BorderWidth", 1, BorderWidthChanged, CoerceBorderWidth);

        /// <summary>
        /// Gets or sets border width. This is a dependency property.
        /// </summary>
        [Description("Gets or sets border width. This is a dependency property.")]
        public double BorderWidth
        {
            get { return (double)GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }

        internal static void BorderWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Band ins = (Band)d;
            double newValue = (double)e.NewValue;
            if (ins.m_dBorderWidth == newValue)
            {
                return;
            }

            ins.m_dBorderWidth = newValue;
            ins.InvalidateChart(InvalidateFlags.Data | InvalidateFlags.RefreshView);
        }

        internal static object CoerceBorderWidth(DependencyObject d, object value)
        {
            Band sh = (Band)d;
            double v = (double)value;
            // Widths below 1 are raised to 1, for example 0.5 becomes 1. This keeps the border
            // visible.
            if (v < 1)
            {
                v = 1;
            }
            return v;
        }

        public static readonly DependencyProperty BorderColorProperty = DependencyProperty.Register("BorderColor",
                typeof(Color),
                typeof(Band),
                new PropertyMetadata(Color.FromArgb(128, Colors.Black.R, Colors.Black.G, Colors.Black.B),
                    BorderColorChanged));

        /// <summary>
        /// Gets or sets border color. This is a dependency property.
        /// </summary>
        [Description("Gets or sets border color. This is a dependency property.")]
        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        internal static void BorderColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Band ins = (Band)d;
            Color newValue = (Color)e.NewValue;
            if (ins.m_colorBorderUI == newValue)
            {
                return;
            }

            ins.SetColorBorder(newValue);
            ins.InvalidateChart(InvalidateFlags.Data | InvalidateFlags.RefreshView);
        }


        /// <summary>
        /// Identifies the ElvaRo.WPF.ChartingMVVM.SeriesXY.Band.ValueBegin DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty ValueBeginProperty = DependencyProperty.Register("ValueBegin",
                typeof(double),
                typeof(Band),
                new PropertyMetadata(0.0, ValueBeginChanged));

        /// <summary>
        /// Gets or sets band begin value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets band begin value. This is a dependency property.")]
        public double ValueBegin
        {
            get { return (double)GetValue(ValueBeginProperty); }
            set { SetValue(ValueBeginProperty, value); }
        }

        internal static void ValueBeginChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Band ins = (Band)d;
            double newValue = (double)e.NewValue;
            if (ins.m_dValueBegin == newValue)
            {
                return;
            }

            // After clamping, the begin can come back to its old value. For example, with limits
            // 0..10 and begin 0, setting -5 yields 0, and then no event is raised.
            double oldValue = ins.m_dValueBegin;
            ins.m_dValueBegin = newValue;
            if (ins.m_bUseLimits)
            {
                ins.ValidateLimits();
            }

            ins.RefreshIfBeginOrEndChanged(oldValue, ins.m_dValueEnd);
        }


        /// <summary>
        /// Identifies the ElvaRo.WPF.ChartingMVVM.SeriesXY.Band.ValueEnd DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty ValueEndProperty = DependencyProperty.Register("ValueEnd",
                typeof(double),
                typeof(Band),
                new PropertyMetadata(1.0, ValueEndChanged));

        /// <summary>
        /// Gets or sets band end value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets band end value. This is a dependency property.")]
        public double ValueEnd
        {
            get { return (double)GetValue(ValueEndProperty); }
            set { SetValue(ValueEndProperty, value); }
        }

        internal static void ValueEndChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Band ins = (Band)d;
            double newValue = (double)e.NewValue;
            if (ins.m_dValueEnd == newValue)
            {
                return;
            }

            double oldValue = ins.m_dValueEnd;
            ins.m_dValueEnd = newValue;
            if (ins.m_bUseLimits)
            {
                ins.ValidateLimits();
            }

            ins.RefreshIfBeginOrEndChanged(ins.m_dValueBegin, oldValue);
        }


        /// <summary>
        /// Identifies the ElvaRo.WPF.ChartingMVVM.SeriesXY.Band.AllowMoveByUser DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty AllowMoveByUserProperty = DependencyProperty.Register
            ("AllowMoveByUser", typeof(bool), typeof(Band), new PropertyMetadata(true, MoveByMouseChanged));

        /// <summary>
        /// Allows user to move the band.
        /// </summary>
        [Description("Allows user to move the band.")]
        public bool AllowMoveByUser
        {
            get { return (bool)GetValue(AllowMoveByUserProperty); }
            set { SetValue(AllowMoveByUserProperty, value); }
        }

        internal static void MoveByMouseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Band ins = (Band)d;
            bool newValue = (bool)e.NewValue;
            // No equality check or invalidate is done, because the flag only affects interaction
            // and cursor choice.
            ins.m_bAllowMoveByUser = newValue;
        }


        /// <summary>
        /// Identifies the ElvaRo.WPF.ChartingMVVM.SeriesXY.Band.AllowResizeByUser DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty AllowResizeByUserProperty = DependencyProperty.Register
            ("AllowResizeByUser", typeof(bool), typeof(Band), new PropertyMetadata(true, MouseResizeChanged));

        /// <summary>
        /// Allows user to resize the band.
        /// </summary>
        [Description("Allows user to resize the band.")]
        public bool AllowResizeByUser
        {
            get { return (bool)GetValue(AllowResizeByUserProperty); }
            set { SetValue(AllowResizeByUserProperty, value); }
        }

        internal static void MouseResizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Band ins = (Band)d;
            bool newValue = (bool)e.NewValue;
            ins.m_bAllowResizeByUser = newValue;
        }


        /// <summary>
        /// Identifies the ElvaRo.WPF.ChartingMVVM.SeriesXY.Band.Behind DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty BehindProperty = DependencyProperty.Register
            ("Behind", typeof(bool), typeof(Band), new PropertyMetadata(false, BehindChanged));

        /// <summary>
        /// Gets or sets if the band is behind line series or on front of it. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if the band is behind line series or on front of it. This is a dependency property.")]
        public bool Behind
        {
            get { return (bool)GetValue(BehindProperty); }
            set { SetValue(BehindProperty, value); }
        }

        internal static void BehindChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Band ins = (Band)d;
            bool newValue = (bool)e.NewValue;
            if (ins.m_bIsBehind == newValue)
            {
                return;
            }

            ins.m_bIsBehind = newValue;
            ins.InvalidateChart(InvalidateFlags.RefreshView);
        }


        /// <summary>
        /// Identifies the ElvaRo.WPF.ChartingMVVM.SeriesXY.Band.ResizeBorderWidth DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty ResizeBorderWidthProperty = DependencyProperty.Register
            ("ResizeBorderWidth", typeof(int), typeof(Band), new PropertyMetadata(6, ResizeBorderWidthChanged));

        /// <summary>
        /// Gets or sets band resize border width. This is a dependency property.
        /// </summary>
        [Description("Gets or sets band resize border width. This is a dependency property.")]
        public int ResizeBorderWidth
        {
            get { return (int)GetValue(ResizeBorderWidthProperty); }
            set { SetValue(ResizeBorderWidthProperty, value); }
        }

        internal static void ResizeBorderWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Band ins = (Band)d;
            int newValue = (int)e.NewValue;
            if (ins.m_iResizeBorderWidth == newValue)
            {
                return;
            }

            ins.m_iResizeBorderWidth = newValue;
            // The value is only read by edge hit tests, so nothing needs redrawing.
            ins.InvalidateChart(InvalidateFlags.None);
        }

        #endregion DependencyProperties


        #region Freezable

        protected override Freezable CreateInstanceCore()
        {
            // The Freezable clone starts from a default band, and WPF then copies the dependency
            // property values onto it.
            return new Band();
        }

        #endregion Freezable

    }
}
