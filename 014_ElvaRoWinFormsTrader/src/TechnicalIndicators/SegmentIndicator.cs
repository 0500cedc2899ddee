/*
 * Gives an indicator its own stacked Y-axis segment in the owner's view, with a dedicated Y axis,
 * a small button that removes the indicator, and a thick constant line that resizes the segment
 * against the one above it. AttachToChart runs the base attach and then builds these objects,
 * which live in internal fields until RemoveIndicator unsubscribes their handlers, removes them
 * from the view and disposes them. A left press on the size line arms resizing; its ValueChanged
 * then splits the combined height of this segment and the one above. It writes the heights to
 * every segment and copies each one into the SegmentHeight of every segment indicator. The
 * _sizeLineRebuilding flag stops that handler from acting again while its own update is still
 * running.
 */
using System;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
using System.Collections.Generic;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// Parent indicator class for indicators which are drawn to separate segment
    /// </summary>
    public abstract class SegmentIndicator : Indicator
    {
        #region CONSTANTS

        /// <summary>
        /// Starting segment height, and the value SegmentHeight falls back to when given a negative
        /// number.
        /// </summary>
        private const double DefaultSegmentHeight = 1.0;

        #endregion

        #region MEMBERS

        /// <summary>
        /// Y axis of the indicator
        /// </summary>
        internal AxisY _segmentYAxis = null;

        /// <summary>
        /// Y axis segment of the indicator
        /// </summary>
        internal YAxisSegment _segment = null;

        /// <summary>
        /// Annotation button on the indicator axis which removes the indicator
        /// </summary>
        internal AnnotationXY _removeButton = null;

        /// <summary>
        /// Constant line on the segment which is used to change segment height
        /// </summary>
        internal ConstantLine _sizeLine = null;

        /// <summary>
        /// Flag for constant line rebuilding in process
        /// </summary>
        internal bool _sizeLineRebuilding = false;

        /// <summary>
        /// Set by a left press on the size line; SizeLine_ValueChanged resizes only once this is
        /// true.
        /// </summary>
        private bool _sizeLinePressed = false;

        /// <summary>
        /// Value which defines segment height
        /// </summary>
        internal double _segmentHeight = DefaultSegmentHeight;

        #endregion

        #region CONSTRUCTION

        /// <summary>
        /// SegmentIndicator constructor
        /// </summary>
        /// <param name="ownerChart">TradingChart which contains this indicator</param>
        /// <param name="ownerView">View in which this indicator is drawn</param>
        public SegmentIndicator(TradingChart ownerChart, ViewXY ownerView)
            : base(ownerChart, ownerView)
        {
        }

        /// <summary>
        /// The base attach runs first, then the segment objects are built from _view and _owner.
        /// </summary>
        internal override void AttachToChart(TradingChart chart)
        {
            base.AttachToChart(chart);
            CreateSegmentObjects();
        }

        private void CreateSegmentObjects()
        {
            // Without a view nothing is built, so every segment field stays null and the
            // SegmentHeight setter applies nothing.
            if (_view == null)
            {
                return;
            }

            // The new segment is appended, so its index is Count - 1; with only the main segment
            // present (Count 1 after the add is 2), the new index is 1.
            _view.AxisLayout.Segments.Add(new YAxisSegment(_view.AxisLayout));
            int segmentIndex = _view.AxisLayout.Segments.Count - 1;
            _segment = _view.AxisLayout.Segments[segmentIndex];

            _segmentYAxis = new AxisY(_view);
            _segmentYAxis.SegmentIndex = segmentIndex;
            _segmentYAxis.MouseDoubleClick += SegmentYAxis_MouseDoubleClick;
            _segmentYAxis.RangeChanged += SegmentYAxis_RangeChanged;
            _segmentYAxis.Title.VerticalAlign = YAxisTitleAlignmentVertical.Bottom;
            _segmentYAxis.Title.Angle = 0;
            _segmentYAxis.Title.AllowUserInteraction = false;
            _segmentYAxis.MajorDivTickStyle.LineLength = 8;
            _segmentYAxis.AllowUserInteraction = true;
            _segmentYAxis.MajorGrid.Pattern = LinePattern.Solid;
            // Colours come from the owner's appearance entry selected by its current appearance
            // value.
            _segmentYAxis.AxisColor = _owner._appearanceSettings[(int)_owner._appearance].AxisColor;
            _segmentYAxis.Title.Color = _owner._appearanceSettings[(int)_owner._appearance].AxisTitleColor;

            // The button is positioned in screen coordinates at the X-axis minimum and this axis's
            // maximum, the top-left corner of the segment, then nudged 10 px down;
            // UpdateRemoveButtonPosition later recomputes this with DPI conversion and other
            // offsets.
            _removeButton = new AnnotationXY(_view, _view.XAxes[0], _segmentYAxis);
            _removeButton.KeepVisible = true;
            _removeButton.LocationCoordinateSystem = CoordinateSystem.ScreenCoordinates;
            _removeButton.LocationScreenCoords = new PointDoubleXY(_view.XAxes[0].ValueToCoord(_view.XAxes[0].Minimum, true), _segmentYAxis.ValueToCoord(_segmentYAxis.Maximum, true));
            _removeButton.LocationScreenCoords.Y += 10;
            _removeButton.AllowAnchorAdjust = false;
            _removeButton.AllowDragging = false;
            _removeButton.AllowResize = false;
            _removeButton.AllowRotate = false;
            _removeButton.AllowTargetMove = false;
            _removeButton.MouseClick += RemoveButton_MouseClick;
            _removeButton.Style = AnnotationStyle.Rectangle;
            _removeButton.CornerRoundRadius = 2;
            _removeButton.Text = Definitions.Plus;
            _removeButton.Fill.GradientFill = GradientFill.Solid;
            _removeButton.Fill.Color = _owner._appearanceSettings[(int)_owner._appearance].UIButtonColor;
            _removeButton.BorderLineStyle.Width = 1;
            _removeButton.BorderLineStyle.Color = _owner._appearanceSettings[(int)_owner._appearance].GraphBorderColor;
            _removeButton.Shadow.Visible = false;
            _removeButton.TextStyle.Color = _owner._appearanceSettings[(int)_owner._appearance].UITextColor;
            _removeButton.SizeScreenCoords = new SizeDoubleXY(20, 20);
            _removeButton.Sizing = AnnotationXYSizing.ScreenCoordinates;
            _view.Annotations.Add(_removeButton);

            // The axis is added to the view only after the button that references it has been
            // created.
            _view.YAxes.Add(_segmentYAxis);

            // A size line is made only when there is a segment before this one, because resizing
            // trades height with the segment at index - 1.
            if (_segmentYAxis.SegmentIndex != 0)
            {
                _sizeLine = new ConstantLine(_view, _view.XAxes[0], _segmentYAxis);
                _sizeLine.Title.Text = Definitions.SizeChangeLine;
                _sizeLine.LineStyle.Width = 5;
                _sizeLine.LineStyle.Color = _owner._appearanceSettings[(int)_owner._appearance].AxisColor;
                _sizeLine.ShowInLegendBox = false;
                // The line stays out of auto-fit, so its value does not widen the axis range. It
                // is not clipped to its own segment, which lets it be dragged up into the
                // neighbouring segment.
                _sizeLine.IncludeInAutoFit = false;
                _sizeLine.LimitYToStackSegment = false;
                _sizeLine.ValueChanged += SizeLine_ValueChanged;
                _sizeLine.MouseDown += SizeLine_MouseDown;
                _view.ConstantLines.Add(_sizeLine);
            }

            UpdateAxisTitlePosition();
        }

        private void RemoveButton_MouseClick(object sender, MouseEventArgs e)
        {
            RemoveIndicator();
        }

        private void SizeLine_MouseDown(object sender, MouseEventArgs e)
        {
            // Other mouse buttons leave resizing unarmed.
            if (e.Button == MouseButtons.Left)
            {
                // Only a left press arms resizing; the title is set to the change text, so the
                // next ValueChanged treats the move as a resize.
                _sizeLinePressed = true;
                (sender as ConstantLine).Title.Text = Definitions.SizeChangeLine;
            }
        }

        /// <summary>
        /// Resizes only when armed by a press, when the line carries the change title, and when no
        /// rebuild is already running.
        /// </summary>
        private void SizeLine_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            if (!_sizeLineRebuilding && _sizeLinePressed && (sender as ConstantLine).Title.Text == Definitions.SizeChangeLine)
            {
                _sizeLineRebuilding = true;
                _owner.BeginUpdate();
                ConstantLine line = sender as ConstantLine;
                int selfIndex = 0;
                // Copies every current height and finds this segment's position, so only two
                // entries change and the rest are written back unchanged.
                double[] heights = new double[_view.AxisLayout.Segments.Count];
                for (int si = 0; si < _view.AxisLayout.Segments.Count; si++)
                {
                    heights[si] = _view.AxisLayout.Segments[si].Height;
                    if (_view.AxisLayout.Segments[si] == _segment)
                    {
                        selfIndex = si;
                    }
                }
                // The previous segment lies directly above: the span measured below runs from its
                // top to this segment's bottom.
                int prevIndex = selfIndex - 1;
                double prevHeight = _view.AxisLayout.Segments[prevIndex].Height;
                double selfHeight = _view.AxisLayout.Segments[selfIndex].Height;
                // Converts the dragged value to a pixel Y within the view.
                float newLineY = _segmentYAxis.ValueToCoord(e.NewValue, false);
                GraphSegmentInfo info = _view.GetGraphSegmentInfo();
                // Worked example: prev height 2, self 1 (sum 3), prev top 100 px, self bottom 400
                // px give a total of 300; a line at 250 is 150 px down, so newPrev = 150/300 × 3 =
                // 1.5 and newSelf = 1.5. The sum is always preserved.
                float totalSegmentsHeight = info.SegmentBottoms[selfIndex] - info.SegmentTops[prevIndex];
                float movedLineRelativeY = newLineY - info.SegmentTops[prevIndex];
                double newPrevHeight = 0;
                double newSelfHeight = 0;
                newPrevHeight = (movedLineRelativeY / totalSegmentsHeight) * (prevHeight + selfHeight);
                newSelfHeight = (prevHeight + selfHeight) - newPrevHeight;
                // Each of the two segments keeps at least 0.1; e.g. a line at the very top gives
                // newPrev 0, so prev becomes 0.1 and self becomes 2.9.
                if (newPrevHeight < 0.1)
                {
                    heights[prevIndex] = 0.1;
                    heights[selfIndex] = (prevHeight + selfHeight) - 0.1;
                }
                else if (newSelfHeight < 0.1)
                {
                    heights[selfIndex] = 0.1;
                    heights[prevIndex] = (prevHeight + selfHeight) - 0.1;
                }
                else
                {
                    heights[prevIndex] = newPrevHeight;
                    heights[selfIndex] = newSelfHeight;
                }
                for (int si = 0; si < _view.AxisLayout.Segments.Count; si++)
                {
                    _view.AxisLayout.Segments[si].Height = heights[si];
                }
                // Goes through the SegmentHeight setter, so each indicator's stored height matches
                // its segment and the owner's refresh steps run.
                foreach (Indicator i in _owner._indicators)
                {
                    if (i is SegmentIndicator)
                    {
                        (i as SegmentIndicator).SegmentHeight = heights[_view.AxisLayout.Segments.IndexOf((i as SegmentIndicator)._segment)];
                    }
                }
                // Ends the first batch with the new heights, then starts a second batch in which
                // lines and the button are repositioned from the resulting layout.
                _owner.EndUpdate();
                _owner.BeginUpdate();
                foreach (ConstantLine cl in _view.ConstantLines)
                {
                    // Refreshes visible value lines titled SegmentValueLine on the Y axis just
                    // before this line's axis, then this size line itself.
                    if (cl.AssignYAxisIndex + 1 == line.AssignYAxisIndex &&
                        cl.Title.Text == Definitions.SegmentValueLine &&
                        cl.Visible)
                    {
                        _owner.UpdateConstantLineYValue(cl);
                    }
                }
                _owner.UpdateConstantLineYValue(line);
                UpdateRemoveButtonPosition();
                _owner.EndUpdate();
                _sizeLineRebuilding = false;
            }
        }

        /// <summary>
        /// Keeps the size line's value in step with the axis whenever its range changes.
        /// </summary>
        private void SegmentYAxis_RangeChanged(object sender, RangeChangedEventArgs e)
        {
            if (_sizeLine != null)
            {
                _owner.UpdateConstantLineYValue(_sizeLine);
            }
        }
        /// <summary>
        /// Converts the segment's top-left corner from device-independent units to pixels, then
        /// places the button 15 px right and 32 px down from it.
        /// </summary>
        internal void UpdateRemoveButtonPosition()
        {
            _removeButton.LocationScreenCoords = new PointDoubleXY(DpiHelper.DipToPx(_view.XAxes[0].ValueToCoord(_view.XAxes[0].Minimum, true), true), DpiHelper.DipToPx(_segmentYAxis.ValueToCoord(_segmentYAxis.Maximum, true), true));
            _removeButton.LocationScreenCoords.Y += 32;
            _removeButton.LocationScreenCoords.X += 15;
            UpdateAxisTitlePosition();
        }

        /// <summary>
        /// With the axis on the right, the title is left-aligned and pushed across the margin: a
        /// margin 60 px wide and a title 40 px wide give a distance of 60 - 40 - 5 = 15. Otherwise
        /// a fixed distance is used.
        /// </summary>
        internal void UpdateAxisTitlePosition()
        {
            if (_owner.AxisOnRight)
            {
                _segmentYAxis.Title.HorizontalAlign = YAxisTitleAlignmentHorizontal.Left;

                int titleWidth = _owner.GetInternalChart().MeasureText(_segmentYAxis.Title.Text, _segmentYAxis.Title.Font).X;

                int yAxisWidth = _view.GetMarginsRect(false).Width;
                _segmentYAxis.Title.DistanceToAxis = yAxisWidth - titleWidth - 5;
            }
            else
            {
                _segmentYAxis.Title.HorizontalAlign = YAxisTitleAlignmentHorizontal.Right;
                _segmentYAxis.Title.DistanceToAxis = Definitions.YAxisTitleDistanceToAxis;
            }
        }

        /// <summary>
        /// Position of this indicator's own axis in the view's Y-axis list, matched by reference.
        /// </summary>
        internal override int GetYAxisIndex()
        {
            return _view.YAxes.FindIndex(IsSegmentYAxis);
        }

        internal override void RemoveIndicator()
        {
            // All removals happen inside one update batch, which ends after the base removal.
            _owner.BeginUpdate();

            // The data cursor's Y line is moved down one axis index when it was on the axis being
            // removed.
            if (_owner.DataCursor._yLine.AssignYAxisIndex == _sizeLine.AssignYAxisIndex)
            {
                _owner.DataCursor._yLine.AssignYAxisIndex--;
            }
            // Handlers are detached before each object is removed and disposed.
            _sizeLine.ValueChanged -= SizeLine_ValueChanged;
            _sizeLine.MouseDown -= SizeLine_MouseDown;
            _view.ConstantLines.Remove(_sizeLine);
            _sizeLine.Dispose();

            _segmentYAxis.MouseDoubleClick -= SegmentYAxis_MouseDoubleClick;
            _segmentYAxis.RangeChanged -= SegmentYAxis_RangeChanged;
            _view.YAxes.Remove(_segmentYAxis);
            _segmentYAxis.Dispose();

            _view.AxisLayout.Segments.Remove(_segment);
            _segment.Dispose();

            _view.Annotations.Remove(_removeButton);
            _removeButton.MouseClick -= RemoveButton_MouseClick;
            _removeButton.Dispose();
            base.RemoveIndicator();

            _owner.EndUpdate();
        }

        private void SegmentYAxis_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            FitSegmentYAxis();
        }

        /// <summary>
        /// Virtual so derived indicators can fit differently; the changesMade result is ignored.
        /// </summary>
        internal virtual void FitSegmentYAxis()
        {
            bool changesMade;
            _segmentYAxis.Fit(0, out changesMade, true, false);
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Gets or sets height of this indicator segment.
        /// Segment values are relative, to other segments - using this property you can make indicator this much bigger/smaller than segments below
        /// </summary>
        [System.ComponentModel.Description("Segment height, relative to other segment values")]
        [System.ComponentModel.DefaultValue(1.0)]
        public double SegmentHeight
        {
            get { return _segmentHeight; }
            set
            {
                // Nothing is applied until the segment exists, and the change is passed through
                // ApplyIfConstructed.
                if (_segment != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        // A negative value resets to 1.0 (e.g. -2 gives 1.0); zero and positive
                        // values are stored as given, in both the field and the segment.
                        if (value < 0) { _segment.Height = _segmentHeight = DefaultSegmentHeight; } else { _segment.Height = _segmentHeight = value; }
                        _owner.ToggleStatusTimeRange();
                        _owner.MarkDataCursorUpdatedForIndicators();
                        _owner.SetChartLabelWidth();
                    });
                }
            }
        }

        #endregion

        /// <summary>
        /// Predicate for GetYAxisIndex, comparing by reference.
        /// </summary>
        private bool IsSegmentYAxis(AxisY y)
        {
            return y == _segmentYAxis;
        }
    }
}
