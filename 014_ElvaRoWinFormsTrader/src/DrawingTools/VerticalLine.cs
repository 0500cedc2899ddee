/*
 * A chart drawing tool that marks one X value with a vertical line built from two chart objects: a
 * freeform point-line series that draws the line, and a transparent line-series cursor that the
 * user drags. Adding it to a TradingChart takes the chart's X axis and the Y axis given by
 * GetIndicatorOwner, then creates both objects hidden. _updateLayout later shows both once the
 * tool's state is no longer Start. SetLocation and the cursor's drag handler both rewrite the
 * series' two points at the new X, so the drawn line follows the cursor. Property setters store
 * the value and, once both objects exist, pass the change on through _beginConstruct.
 */
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ElvaRo.WinForms.Trader.DrawingTools
{
    public class VerticalLine : DrawingTool
    {
        public VerticalLine()
        {
            // Here the series and cursor do not exist yet, so the setter only stores the color for
            // Create to use.
            this.LineColor = Definitions.AppearanceSettings.LineSeriesColor;
        }
        #region Private fields
        FreeformPointLineSeries _pointLineSeries;
        internal LineSeriesCursor _lineSeriesCursor;

        /// <summary>
        /// (double). Value.
        /// </summary>
        private const double _def_LineWidth = 2;
        /// <summary>
        /// (Color). Value.
        /// </summary>
        Color _def_LineColor = Definitions.AppearanceSettings.LineSeriesColor;
        /// <summary>
        /// (double). Value.
        /// </summary>
        double _lineWidth = _def_LineWidth;

        /// <summary>
        /// Backing field for LimitYToStackSegment; it starts as true and Create copies it into the
        /// series.
        /// </summary>
        bool _def_LimitYToStackSegment = true;
        #endregion

        #region Methods (private)
        /// <summary>
        /// Needs _view, _xAxis and _yAxis set first, so it is only called from _addTo. The series
        /// is kept out of auto-fit and the legend, and both objects stay hidden until
        /// _updateLayout.
        /// </summary>
        void Create()
        {
            _pointLineSeries = new FreeformPointLineSeries(_view, _xAxis, _yAxis);
            _pointLineSeries.Tag = this;
            _pointLineSeries.IncludeInAutoFit = false;
            _pointLineSeries.ShowInLegendBox = false;
            _pointLineSeries.PointsVisible = false;
            _pointLineSeries.LineStyle.Width = this.LineWidth;
            _pointLineSeries.LineStyle.Color = this.LineColor;
            _pointLineSeries.LimitYToStackSegment = this.LimitYToStackSegment;
            _pointLineSeries.Visible = false;
            _view.FreeformPointLineSeries.Add(_pointLineSeries);

            _lineSeriesCursor = new LineSeriesCursor(_view, _xAxis);
            _lineSeriesCursor.Tag = this;
            _lineSeriesCursor.Visible = false;
            _lineSeriesCursor.LineStyle.Width = this.LineWidth;
            // Alpha 0 makes the cursor's own line invisible, so only the series line is seen while
            // the cursor still takes the drags.
            _lineSeriesCursor.LineStyle.Color = Color.FromArgb(0, 0, 0, 0);
            _lineSeriesCursor.Style = CursorStyle.SnapToPoints;
            // Dragging moves only the cursor; this handler moves the series line to match.
            _lineSeriesCursor.DraggedByUser += Cursor_Dragged;
            _view.LineSeriesCursors.Add(_lineSeriesCursor);
        }
        #endregion


        #region DrawingTool overrides
        /// <summary>
        /// Base runs first so _owner is set before its X axis is read; Create runs last because it
        /// needs both axes.
        /// </summary>
        internal override void _addTo(TradingChart owner)
        {
            base._addTo(owner);
            _xAxis = _owner._xAxis;
            _yAxis = _owner.GetIndicatorOwner(this);
            Create();
        }
        /// <summary>
        /// A vertical line has no event markers, and it returns null rather than an empty list.
        /// </summary>
        internal override List<SeriesEventMarker> GetEventMarkers()
        {
            return null;
        }
        /// <summary>
        /// Each object is removed from the view before disposal. The fields are then nulled, so the
        /// property setters skip updates and a second call does nothing.
        /// </summary>
        internal override void _dispose()
        {
            if (_pointLineSeries != null)
            {
                _view.FreeformPointLineSeries.Remove(_pointLineSeries);
                _pointLineSeries.Dispose();
                _pointLineSeries = null;
            }
            if(_lineSeriesCursor != null)
            {
                _view.LineSeriesCursors.Remove(_lineSeriesCursor);
                _lineSeriesCursor.Dispose();
                _lineSeriesCursor = null;
            }
            base._dispose();
        }

        internal override void _updateLayout()
        {
            _beginConstruct(UpdateVisibilityInternal);
        }
        #endregion
        #region Methods (public)
        /// <summary>
        /// Works only after _addTo has created the series and cursor. For example, SetLocation(42)
        /// gives the points (42, -100000) and (42, 100000) and puts the cursor at 42.
        /// </summary>
        public void SetLocation(double xValue)
        {
            _pointLineSeries.Points = new SeriesPoint[]
            {
                new SeriesPoint(xValue,-100000),
                new SeriesPoint(xValue,100000),
            };
            _lineSeriesCursor.ValueAtXAxis = xValue;
        }
        #endregion

        #region Event handling
        void Cursor_Dragged(object sender, MouseEventArgs e)
        {
            // Reads the X the cursor was dragged to; the cast expects the sender to be a
            // LineSeriesCursor.
            double t = (sender as LineSeriesCursor).ValueAtXAxis;
            _pointLineSeries.Points = new SeriesPoint[]
            {
                new SeriesPoint(t,-100000),
                new SeriesPoint(t,100000),
            };
        }
        #endregion
        #region Properties (public)
        [Description("Gets or sets the color of the Vertical Line.")]
        public Color LineColor
        {
            get { return _def_LineColor; }
            // Only the series color changes; the cursor keeps its transparent color.
            set
            {
                _def_LineColor = value;
                if (_pointLineSeries != null && _lineSeriesCursor != null)
                {
                    _beginConstruct(delegate
                    {
                        _pointLineSeries.LineStyle.Color = value;
                    });
                }
            }
        }
        [Description("Gets or sets the width of the Vertical Line.")]
        [DefaultValue(_def_LineWidth)]
        public double LineWidth
        {
            get { return _lineWidth; }
            set
            {
                // Width goes to both objects, unlike color.
                _lineWidth = value;
                if (_pointLineSeries != null && _lineSeriesCursor != null)
                {
                    _beginConstruct(delegate
                    {
                        _pointLineSeries.LineStyle.Width = value;
                        _lineSeriesCursor.LineStyle.Width = value;
                    });
                }
            }
        }
        [Description("Vertical Line is clipped outside the main segment, and not shown on segment indicators.")]
        [DefaultValue(false)]
        public bool LimitYToStackSegment
        {
            get
            {
                return _def_LimitYToStackSegment;
            }
            set
            {
                _def_LimitYToStackSegment = value;
                if(_pointLineSeries != null && _lineSeriesCursor != null)
                {
                    _beginConstruct(delegate
                    {
                        _pointLineSeries.LimitYToStackSegment = value;
                    });
                }
            }
        }
        #endregion

        /// <summary>
        /// The Start state hides both objects; any other state shows them.
        /// </summary>
        void UpdateVisibilityInternal()
        {
            if (_state == DrawingToolState.Start)
            {
                _pointLineSeries.Visible = false;
                _lineSeriesCursor.Visible = false;
                return;
            }
            _pointLineSeries.Visible = true;
            _lineSeriesCursor.Visible = true;
        }
    }
}
