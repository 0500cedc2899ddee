/*
 * Shows text on a trading chart as a borderless, unfilled AnnotationXY positioned in axis values.
 * The annotation is built in _addTo on the owner's X axis and the Y axis chosen for the tool. It
 * stays hidden until UpdateVisibility, queued through _beginConstruct on each layout request,
 * finds the tool past its Start state. Property setters store to fields and push the change to the
 * annotation in a deferred step once it exists.
 */
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Annotations;
using System.ComponentModel;
using System.Drawing;


namespace ElvaRo.WinForms.Trader.DrawingTools
{
    /// <summary>
    /// A tool that can be created with TradingChart's user interface or programmatically.
    /// </summary>
    public class PlainText : DrawingTool
    {
        /// <summary>
        /// Null before _addTo and after _dispose; the setters and _dispose check for that.
        /// </summary>
        internal AnnotationXY _annotationText;

        #region DEFINITIONS
        //DEFINITIONS
        const double _defFontSize = 14;
        internal string _textContent = "Text";
        internal Color _colorText = Definitions.AppearanceSettings.AxisTitleColor;
        /// <summary>
        /// Passed as the em size of a Tahoma font, which System.Drawing measures in points by
        /// default.
        /// </summary>
        internal double _fontText = _defFontSize;

        //CONSTRUCTOR
        public PlainText()
        {
            // The annotation does not exist yet, so this only replaces the field initializer.
            TextColor = Definitions.AppearanceSettings.AxisTitleColor;
        }
        private void InitText()
        {
            //General init
            _annotationText = new AnnotationXY(_view, _xAxis, _yAxis);
            _annotationText.Tag = this;
            // User interaction stays on while anchor adjust, target move, resize and rotate are
            // turned off.
            _annotationText.AllowUserInteraction = true;
            _annotationText.AllowAnchorAdjust = false;
            _annotationText.AllowTargetMove = false;
            _annotationText.AllowResize = false;
            _annotationText.AllowRotate = false;
            _annotationText.ClipInsideGraph = true;
            _annotationText.Style = AnnotationStyle.Rectangle;
            _annotationText.Fill.Style = RectFillStyle.None;
            _annotationText.BorderVisible = false;
            _annotationText.Highlight = Highlight.None;
            _annotationText.Shadow.Visible = false;
            _annotationText.TextStyle.Color = TextColor;
            _annotationText.TextStyle.Font = new Font("Tahoma", (float)FontSize);
            // The box is sized from the text, with a padding of 2 around it.
            _annotationText.Sizing = AnnotationXYSizing.Automatic;
            _annotationText.AutoSizePadding = 2;
            _annotationText.Text = TextContent;
            // The location is read as axis values, which SetLocation writes.
            _annotationText.LocationCoordinateSystem = CoordinateSystem.AxisValues;
            // Hidden until UpdateVisibility runs with the tool past its Start state.
            _annotationText.Visible = false;
            _view.Annotations.Add(_annotationText);
        }
        #endregion

        #region OVERRIDES
        //OVERRIDES
        internal override void _addTo(TradingChart chart)
        {
            base._addTo(chart);
            _xAxis = _owner._xAxis;
            _yAxis = _owner.GetIndicatorOwner(this);
            InitText();
        }
        internal override System.Collections.Generic.List<ElvaRo.WinForms.Charting.EventMarkers.SeriesEventMarker> GetEventMarkers()
        {
            // This tool has no event markers, so callers get null.
            return null;
        }
        internal override void _dispose()
        {
            //Dispose
            if (_annotationText != null)
            {
                _view.Annotations.Remove(_annotationText);
                _annotationText.Dispose();
                _annotationText = null;
            }
            base._dispose();
        }
        internal override void _updateLayout()
        {
            _beginConstruct(UpdateVisibility);
        }
        #endregion

        #region PUBLIC FUNCTIONS
        //PUBLIC FUNCTIONS
        public void SetLocation(double xValue, double yValue)
        {
            // Must be called after the tool is added to a chart, since the annotation field is
            // null before then.
            _annotationText.LocationAxisValues.SetValues(xValue, yValue);
        }
        #endregion

        #region PROPERTIES
        //PROPERTIES
        /// <summary>
        /// Gets or sets the shown text.
        /// </summary>
        [Description("Gets or sets the shown text.")]
        [DefaultValue("Text")]
        public string TextContent
        {
            get { return _textContent; }
            set
            {
                _textContent = value;
                if (_annotationText != null)
                {
                    _beginConstruct(() =>
                    {
                        _annotationText.Text = value;
                    });
                }
            }
        }
        /// <summary>
        /// Gets or sets the text color.
        /// </summary>
        [Description("Gets or sets the text color.")]
        public Color TextColor
        {
            get { return _colorText; }
            set
            {
                _colorText = value;
                if (_annotationText != null)
                {
                    _beginConstruct(() =>
                    {
                        _annotationText.TextStyle.Color = value;
                    });
                }
            }
        }
        /// <summary>
        /// Gets or sets the font size of the Text.
        /// </summary>
        [Description("Gets or sets the font size of the Text.")]
        [DefaultValue(_defFontSize)]
        public double FontSize
        {
            get { return _fontText; }
            set
            {
                _fontText = value;
                if (_annotationText != null)
                {
                    _beginConstruct(() =>
                    {
                        // Each size change builds a new Tahoma font at the new size.
                        _annotationText.TextStyle.Font = new Font("Tahoma", (float)value);
                    });
                }
            }
        }
        #endregion

        #region FUNCTIONS
        //FUNCTIONS
        private void UpdateVisibility()
        {
            // Only the Start state hides the text; every other state shows it.
            if (_state == DrawingToolState.Start)
            {
                _annotationText.Visible = false;
            }
            else
            {
                _annotationText.Visible = true;
            }
        }
        #endregion
    };
};
