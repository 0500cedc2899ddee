/*
 * Puts a horizontal line at one Y value across the chart, drawn by a ConstantLine from the
 * charting library. _addTo takes the X axis from the owning chart and the Y axis from
 * GetIndicatorOwner, then builds the ConstantLine hidden and adds it to the view. Each style
 * setter stores its value in a field and, once the line exists, passes the change to
 * _beginConstruct. _updateLayout shows the line in every state except Start, and _dispose takes
 * the line out of the view before the base cleanup.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.DrawingTools
{
    /// <summary>
    /// Horizontal line that stretches throught the chart area.
    /// </summary>
    public class HorizontalLine : DrawingTool
    {
        #region Internal fields

        /// <summary>
        /// Null before _addTo and again after _dispose. Its Tag points back to this tool.
        /// </summary>
        internal ConstantLine _ConstantLine;

        #endregion

        #region Fields

        private const double lineWidthDefault = 2.0;

        /// <summary>
        /// These backing fields hold values set before the chart element exists, and _Create copies
        /// them onto it.
        /// </summary>
        internal bool limitYToStackSegment = false;
        internal Color lineColor_ = Definitions.AppearanceSettings.LineSeriesColor;
        internal double lineWidth_ = lineWidthDefault;

        #endregion

        #region Constructors

        /// <summary>
        /// Create a new HorizontalLine object.
        /// </summary>
        public HorizontalLine()
        {
            // _ConstantLine is still null here, so only lineColor_ changes and nothing is passed
            // to _beginConstruct.
            this.LineColor = Definitions.AppearanceSettings.LineSeriesColor;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Builds the line from the current property values. _addTo must assign both axes first,
        /// because they go into the constructor.
        /// </summary>
        private void _Create()
        {
            _ConstantLine = new ConstantLine(base._view, base._xAxis, base._yAxis);
            _ConstantLine.Tag = this;
            _ConstantLine.AllowUserInteraction = true;
            _ConstantLine.Highlight = ElvaRo.WinForms.Charting.Highlight.Simple;
            _ConstantLine.LineStyle.Width = (float)this.LineWidth;
            _ConstantLine.LineStyle.Color = this.LineColor;
            _ConstantLine.LimitYToStackSegment = this.LimitYToStackSegment;
            _ConstantLine.ShowInLegendBox = false;
            _ConstantLine.IncludeInAutoFit = false;
            // Starts hidden; _UpdateState shows it once the tool's state leaves Start.
            _ConstantLine.Visible = false;
            base._view.ConstantLines.Add(this._ConstantLine);
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// The axes are read from _owner after the base call, and they must be set before _Create
        /// uses them.
        /// </summary>
        internal override void _addTo(TradingChart parentChart)
        {
            base._addTo(parentChart);
            base._xAxis = _owner._xAxis;
            base._yAxis = _owner.GetIndicatorOwner(this);
            _Create();
        }

        internal override System.Collections.Generic.List<ElvaRo.WinForms.Charting.EventMarkers.SeriesEventMarker> GetEventMarkers()
        {
            // Callers get null here, not an empty list.
            return null;
        }

        internal override void _dispose()
        {
            // The guard skips view cleanup when _addTo never ran or _dispose is called a second
            // time.
            if (this._ConstantLine != null)
            {
                base._view.ConstantLines.Remove(this._ConstantLine);
                this._ConstantLine.Dispose();
                this._ConstantLine = null;
            }
            base._dispose();
        }

        internal override void _updateLayout()
        {
            _beginConstruct(_UpdateState);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Sets the Y-value of the Horizontal Line.
        /// </summary>
        /// <param name="yValue">y-value of the line</param>
        public void SetLocation(double yValue)
        {
            // Needs _addTo first; before that, or after _dispose, _ConstantLine is null and this
            // throws NullReferenceException.
            this._ConstantLine.Value = yValue;
        }

        #endregion

        #region Properties

        [Description("Gets or sets the color of the Horizontal Line.")]
        public Color LineColor
        {
            get
            {
                return lineColor_;
            }
            set
            {
                this.lineColor_ = value;
                if (_ConstantLine != null)
                {
                    // The lambda captures value, so the element gets the colour from this call
                    // even if it runs later.
                    _beginConstruct(() => { this._ConstantLine.LineStyle.Color = value; });
                }
            }
        }

        [Description("Gets or sets the width of the Horizontal Line.")]
        [System.ComponentModel.DefaultValue(lineWidthDefault)]
        public double LineWidth
        {
            get
            {
                return lineWidth_;
            }
            set
            {
                this.lineWidth_ = value;
                if (_ConstantLine != null)
                {
                    _beginConstruct(() => { this._ConstantLine.LineStyle.Width = value; });
                }
            }
        }

        [Description("Horizontal Line is clipped outside the main segment, and not shown on segment indicators.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool LimitYToStackSegment
        {
            get
            {
                return this.limitYToStackSegment;
            }
            set
            {
                this.limitYToStackSegment = value;
                if (_ConstantLine != null)
                {
                    _beginConstruct(() => { this._ConstantLine.LimitYToStackSegment = value; });
                }
            }
        }

        #endregion

        #region Delegate method implementations

        private void _UpdateState()
        {
            // Start hides the line, and every other state shows it.
            if (base._state == DrawingToolState.Start)
            {
                this._ConstantLine.Visible = false;
            }
            else
            {
                this._ConstantLine.Visible = true;
            }
        }

        #endregion

    }

}
