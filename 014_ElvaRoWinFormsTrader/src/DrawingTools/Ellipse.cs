/*
 * Draws an ellipse on a trading chart as an XY annotation, with the ellipse box set by the
 * annotation's axis-value boundaries. _addTo takes the axes from the owning chart and creates the
 * annotation hidden, and _updateVisuals shows it once the tool's state is past Start. Placement
 * always goes through SetLocation, which puts the X pair in order before writing the boundaries;
 * both the drag code (via _setEndPoint) and the annotation's ResizedByUser event call it.
 * Appearance properties keep their values in fields and, once the annotation exists, pass changes
 * to _beginConstruct.
 */
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.EventMarkers;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace ElvaRo.WinForms.Trader.DrawingTools
{
    public class Ellipse : DrawingTool
    {
        /// <summary>
        /// Created by _prepareAnnotation and set back to null by _dispose, so it is null before
        /// _addTo and after disposal; the property setters check for that.
        /// </summary>
        internal AnnotationXY _annotation;
        //	[state variables]
        internal double _startX;
        internal double _startY;
        internal double _endX;
        internal double _endY;
        // The X of the first point; SetLocation reorders _startX, so the drag keeps this one.
        internal double _anchorX;
        //  [appearance variables]
        internal Color _fillColor = Definitions.AppearanceSettings.DrawingToolFillColor;
        internal bool _fillEnabled = true;
        internal Color _lineColor = Definitions.AppearanceSettings.LineSeriesColor;
        internal double _lineWidth = 2.0;
        //	[private variables]
        const double _widthChangeStep = 2.0;
        private int _dynamicSizingAnchorIndex;

        public Ellipse() : base()
        {
            // _annotation is still null here, so these setters only store the fields, and
            // _prepareAnnotation reads them later.
            this.FillColor = Definitions.AppearanceSettings.DrawingToolFillColor;
            this.LineColor = Definitions.AppearanceSettings.LineSeriesColor;
        }

        /// <summary>
        /// Creates / prepares Annotation.
        /// </summary>
        private void _prepareAnnotation()
        {
            _annotation = new AnnotationXY(_view, _xAxis, _yAxis);
            // Links the annotation back to the tool that owns it.
            _annotation.Tag = this;
            _annotation.AllowUserInteraction = true;
            _annotation.AllowAnchorAdjust = false;  // handled manually
            _annotation.AllowTargetMove = false;    // handled manually
            _annotation.ClipInsideGraph = true;
            _annotation.Style = AnnotationStyle.Ellipse;
            _annotation.Fill.Color = _fillColor;
            _annotation.Fill.GradientFill = GradientFill.Solid;
            _annotation.Fill.Style = _fillEnabled ? RectFillStyle.ColorOnly : RectFillStyle.None;
            _annotation.BorderLineStyle.Color = _lineColor;
            _annotation.BorderLineStyle.Width = _lineWidth;
            _annotation.Highlight = Charting.Highlight.Off;
            _annotation.Shadow.Visible = false;
            _annotation.TextStyle.Visible = false;
            _annotation.Sizing = AnnotationXYSizing.AxisValuesBoundaries;
            // Starts hidden; _updateVisuals makes it visible once the tool leaves the Start state.
            _annotation.Visible = false;

            // Handlers
            _annotation.ResizedByUser += _annotation_ResizedByUser;

            _view.Annotations.Add(_annotation);
        }

        internal override void _addTo(TradingChart owner)
        {
            base._addTo(owner);

            // The axes must be set before _prepareAnnotation, because it passes them to the
            // AnnotationXY constructor.
            _xAxis = _owner._xAxis;
            _yAxis = _owner.GetIndicatorOwner(this);

            _prepareAnnotation();
        }

        internal override List<SeriesEventMarker> GetEventMarkers()
        {
            // This tool has no event markers to contribute.
            return null;
        }

        internal override void _dispose()
        {
            // The null check lets a repeated _dispose do nothing. The handler is detached before
            // removal so the disposed annotation no longer calls back into this tool.
            if (_annotation != null)
            {
                // Handlers
                _annotation.ResizedByUser -= _annotation_ResizedByUser;

                _view.Annotations.Remove(_annotation);
                _annotation.Dispose();
                _annotation = null;
            }
            base._dispose();
        }

        internal override void _updateLayout()
        {
            // Deferred through _beginConstruct, in the same way the property setters apply their
            // changes.
            _beginConstruct(_updateVisuals);
        }

        private void _annotation_ResizedByUser(object sender, AnnotationResizedByUserXYEventArgs e)
        {
            // Reads the boundaries the user dragged to and passes XMin as the start, so
            // SetLocation swaps the pair only if the boundaries arrive inverted.
            double minX = _annotation.AxisValuesBoundaries.XMin;
            double minY = _annotation.AxisValuesBoundaries.YMin;
            double maxX = _annotation.AxisValuesBoundaries.XMax;
            double maxY = _annotation.AxisValuesBoundaries.YMax;
            this.SetLocation(minX, minY, maxX, maxY);
        }

        /// <summary>
        /// Sets drawing tool location.
        /// </summary>
        public void SetLocation(double startX, double startY, double endX, double endY)
        {
            // When the X pair is reversed, each of the three branches ends up swapping it and
            // storing the smaller value in _startX and the larger in _endX. For example,
            // SetLocation(5, 1, 3, 4) sets _startX = 3 and _endX = 5 and writes X 3 to 5. When the
            // pair is already in order, these fields are left unchanged.
            if (startX > endX)
            {
                if (startX == _startX)
                {
                    double temp4 = _startX;
                    startX = endX;
                    endX = temp4;
                    _startX = startX;
                    _endX = temp4;
                }
                else if (endX == _endX)
                {
                    double temp3 = _endX;
                    endX = startX;
                    startX = temp3;
                    _startX = temp3;
                    _endX = endX;
                }
                else
                {
                    double temp2 = startX;
                    startX = endX;
                    endX = temp2;
                    _startX = startX;
                    _endX = temp2;
                }
            }
            // Only X is reordered; Y is passed through as given.
            _annotation.AxisValuesBoundaries.SetValues(startX, endX, startY, endY);
        }

        internal void _setEndPoint(double x, double y)
        {
            // The first point stays fixed as the anchor while the opposite corner follows the
            // pointer during the drag, on either side of it. Y is stored as given, so its anchor
            // stays in YMin.
            double minY = _annotation.AxisValuesBoundaries.YMin;
            // Example: with _anchorX = 10 and the pointer at x = 4, SetLocation receives 10 and 4
            // and swaps them, so the box spans X 4 to 10 while the anchor is still used for the
            // next move.
            this.SetLocation(_anchorX, minY, x, y);
        }

        /// <summary>
        /// Gets or sets the fill color of the Ellipse.
        /// </summary>
        [Description("Gets or sets the fill color of the Ellipse.")]
        public Color FillColor 
        {
            get { return _fillColor; }
            set
            {
                _fillColor = value;
                if (_annotation != null)
                {
                    // The new color is applied to the annotation only through _beginConstruct; the
                    // field changes at once.
                    this._beginConstruct(delegate { _annotation.Fill.Color = _fillColor; });
                }
            }
        }

        /// <summary>
        /// When enabled, the Ellipse is filled with color (set via FillColor property). When disabled, just the border line is shown.
        /// </summary>
        [DefaultValue(true)]
        [Description("When enabled, the Ellipse is filled with color (set via FillColor property). When disabled, just the border line is shown.")]
        public bool FillEnabled 
        {
            get { return _fillEnabled; }
            set
            {
                _fillEnabled = value;
                if (_annotation != null)
                {
                    // Turning fill off sets the style to None; FillColor is kept, so turning fill
                    // back on restores the same color.
                    this._beginConstruct(delegate { _annotation.Fill.Style = _fillEnabled ? RectFillStyle.ColorOnly : RectFillStyle.None; });
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of the Ellipse's border line.
        /// </summary>
        [Description("Gets or sets the color of the Ellipse's border line.")]
        public Color LineColor 
        {
            get { return _lineColor; }
            set
            {
                _lineColor = value;
                if (_annotation != null)
                {
                    this._beginConstruct(delegate { _annotation.BorderLineStyle.Color = _lineColor; });
                }
            }
        }

        /// <summary>
        /// Gets or sets the width of the Ellipse's border line.
        /// </summary>
        [DefaultValue(2.0)]
        [Description("Gets or sets the width of the Ellipse's border line.")]
        public double LineWidth 
        {
            get { return _lineWidth; }
            set 
            {
                _lineWidth = value;
                if (_annotation != null)
                {
                    // The width is passed to the border line style without any range check.
                    this._beginConstruct(delegate { _annotation.BorderLineStyle.Width = _lineWidth; });
                }
            }
        }

        private void _updateVisuals()
        {
            // Start is the state before the first point is placed, so nothing is drawn until the
            // tool moves past it.
            if (_state == DrawingToolState.Start)
            {
                _annotation.Visible = false;
            }
            else
            {
                _annotation.Visible = true;
            }
        }
    }
}
