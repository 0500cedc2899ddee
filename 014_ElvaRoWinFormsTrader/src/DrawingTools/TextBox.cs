/*
 * Places an editable text label on a trading chart as a single rectangle-styled annotation
 * positioned in axis values. The constructor and setters keep the style values in fields. Once
 * _addTo has picked the axes and CreateTextBox has built the annotation, each setter also pushes
 * its value into the annotation through _beginConstruct. The annotation stays hidden until
 * _updateLayout sees the drawing state leave Start, and SetLocation moves it. The tool owns no
 * series, so it returns no event markers, and _dispose removes and releases the annotation.
 */
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.EventMarkers;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace ElvaRo.WinForms.Trader.DrawingTools
{
    /// <summary> Drawing tool for text boxes and text drawings in general. </summary>
    public class TextBox : DrawingTool
    {
        /// <summary>
        /// Serves both as the initial font size and as the designer DefaultValue of FontSize.
        /// </summary>
        private const double default_fontSize = 14;
        /// <summary>
        /// Passed as the family name each time a Font is created, in CreateTextBox and in the
        /// FontSize setter.
        /// </summary>
        private const string fontFamilyName = "FONT_FAMILY";
        private const string initialAnnotationText = "TEXT";
        /// <summary>
        /// Null before _addTo and after _dispose; setters check it, while SetLocation does not.
        /// </summary>
        internal AnnotationXY annotation;

        internal string _textContent = "Text";
        internal Color _textColor = Definitions.AppearanceSettings.AxisTitleColor;
        internal Color _fillColor = Definitions.AppearanceSettings.DrawingToolFillColor;
        internal Color _borderColor = Definitions.AppearanceSettings.AxisTitleColor;
        internal double _fontSize = default_fontSize;
        /// <summary>
        /// Also controls the auto-size padding; see CreateTextBox and the BorderWidth setter.
        /// </summary>
        internal double _borderWidth = 1;

        /// <summary>
        /// Constructor.
        /// </summary>
        public TextBox()
        {
            // Configure text color.
            TextColor = Definitions.AppearanceSettings.AxisTitleColor;

            // Annotation background color.
            FillColor = Definitions.AppearanceSettings.DrawingToolFillColor;

            // Configure border color.
            BorderColor = Definitions.AppearanceSettings.AxisTitleColor;
        }

        #region initialization

        /// <summary>
        /// Create text box object.
        /// </summary>
        private void CreateTextBox()
        {
            // Create annotation object.
            annotation = new AnnotationXY(_view, _xAxis, _yAxis);
            // Tag points back to this tool, so code that holds only the annotation can find its
            // drawing tool.
            annotation.Tag = this;
            annotation.AllowUserInteraction = true;
            // The user may interact with the box, but anchor adjusting, target moving, resizing
            // and rotating are all switched off, and Sizing is Automatic, so the box size follows
            // its text.
            annotation.AllowAnchorAdjust = false;
            annotation.AllowTargetMove = false;
            annotation.AllowResize = false;
            annotation.AllowRotate = false;
            // Clipped to the graph area, so a box placed near an edge is cut off rather than drawn
            // over the margins.
            annotation.ClipInsideGraph = true;
            annotation.Style = AnnotationStyle.Rectangle;
            annotation.Fill.GradientFill = GradientFill.Solid;
            annotation.Fill.Color = FillColor;
            annotation.BorderLineStyle.Color = BorderColor;
            annotation.BorderLineStyle.Width = BorderWidth;
            annotation.Highlight = Highlight.None;
            annotation.Shadow.Visible = false;
            annotation.TextStyle.Color = TextColor;
            // A new Font is built from the current FontSize, narrowed from double to float.
            annotation.TextStyle.Font = new Font(fontFamilyName, (float)FontSize);
            annotation.Sizing = AnnotationXYSizing.Automatic;
            // Padding grows with the border width so the border does not overlap the text; (int)
            // truncates, so width 1 gives 2.5 and then 2, while width 3 gives 3.5 and then 3.
            annotation.AutoSizePadding = (int)(BorderWidth / 2 + 2);
            // The annotation starts with this constant text; TextContent is written into it only
            // through its setter.
            annotation.Text = initialAnnotationText;
            // The location is read as axis values, which is what SetLocation passes.
            annotation.LocationCoordinateSystem = CoordinateSystem.AxisValues;
            // Hidden until SetVisibility sees a state other than Start.
            annotation.Visible = false;

            // Added to the view's annotation collection here and removed from the same collection
            // in _dispose.
            _view.Annotations.Add(annotation);
        }


        /// <summary>
        /// Order matters: the axes must be set before CreateTextBox, because the annotation is
        /// built with _xAxis and _yAxis.
        /// </summary>
        internal override void _addTo(TradingChart owner)
        {
            base._addTo(owner);
            _xAxis = _owner._xAxis;
            _yAxis = _owner.GetIndicatorOwner(this);
            CreateTextBox();
        }
        #endregion initialization

        #region base class implementation

        internal override List<SeriesEventMarker> GetEventMarkers()
        {
            // A text box has no series and so no markers, so callers must accept null here.
            return null;
        }


        internal override void _dispose()
        {
            // Dispose annotation object.
            if (annotation != null)
            {
                // Removed from the view before disposal and then set to null, so a repeated call
                // skips this block and the setters stop touching the chart.
                _view.Annotations.Remove(annotation);
                annotation.Dispose();
                annotation = null;
            }

            base._dispose();
        }

        internal override void _updateLayout()
        {
            // Visibility is the only thing refreshed; position changes come through SetLocation.
            _beginConstruct(delegate ()
            {
                // Update annotation visibility.
                SetVisibility();
            });
        }
        #endregion base class implementation

        #region properties

        /// <summary> Content string of the text. </summary>
        /// <seealso cref="TextBox.TextContent"/>
        [Description("Gets or sets the shown text.")]
        [System.ComponentModel.DefaultValue("Text")]
        public string TextContent
        {
            get { return _textContent; }
            set
            {
                // Null or empty strings are stored as given and passed straight to the annotation.
                _textContent = value;
                if (annotation != null)
                {
                    _beginConstruct(delegate ()
                    {
                        annotation.Text = _textContent;
                    });
                }
            }
        }

        /// <summary> Color of text. </summary>
        /// <seealso cref="TextBox.TextColor"/>
        [Description("Gets or sets the text color.")]
        public Color TextColor
        {
            get { return _textColor; }
            set
            {
                // The constructor sets this while annotation is null, so only the field changes
                // and CreateTextBox applies it later.
                _textColor = value;
                if (annotation != null)
                {
                    _beginConstruct(delegate ()
                    {
                        annotation.TextStyle.Color = _textColor;
                    });
                }
            }
        }

        /// <summary> Color of text box background fill. </summary>
        /// <seealso cref="TextBox.FillColor"/>
        [Description("Gets or sets the fill color of the Text Box.")]
        public Color FillColor
        {
            get { return _fillColor; }
            set
            {
                _fillColor = value;
                if (annotation != null)
                {
                    _beginConstruct(delegate ()
                    {
                        annotation.Fill.Color = _fillColor;
                    });
                }
            }
        }

        /// <summary> Color of text box's boundaries. </summary>
        /// <seealso cref="TextBox.BorderColor"/>
        [Description("Gets or sets the border color of the Text Box.")]
        public Color BorderColor
        {
            get { return _borderColor; }
            set
            {
                _borderColor = value;
                if (annotation != null)
                {
                    _beginConstruct(delegate ()
                    {
                        annotation.BorderLineStyle.Color = _borderColor;
                    });
                }
            }
        }

        /// <summary> Font size of the text. </summary>
        /// <seealso cref="TextBox.FontSize"/>
        [Description("Gets or sets the font size of the text.")]
        [System.ComponentModel.DefaultValue(default_fontSize)]
        public double FontSize
        {
            get { return _fontSize; }
            set
            {
                // No range check; the value is narrowed to float when the new Font is built.
                _fontSize = value;
                if (annotation != null)
                {
                    _beginConstruct(delegate ()
                    {
                        // Each change replaces the annotation's font with a newly created one.
                        annotation.TextStyle.Font = new System.Drawing.Font(fontFamilyName, (float)_fontSize);
                    });
                }
            }
        }

        /// <summary> Boundary line width for text box. </summary>
        /// <seealso cref="TextBox.BorderWidth"/>
        [Description("Gets or sets the border width of the Text Box."), System.ComponentModel.DefaultValue(typeof(double), "1")]
        public double BorderWidth
        {
            get { return _borderWidth; }
            set
            {
                // Stored as is; the width and the derived padding are updated together so that
                // automatic sizing stays in step with the border.
                _borderWidth = value;
                if (annotation != null)
                {
                    _beginConstruct(delegate ()
                    {
                        annotation.BorderLineStyle.Width = _borderWidth;
                        // Same formula as in CreateTextBox: padding is half the border width plus
                        // 2, truncated to an int.
                        annotation.AutoSizePadding = (int)(_borderWidth / 2 + 2);
                    });
                }
            }
        }

        #endregion properties


        #region private methods

        /// <summary>
        /// Method for setting TextBox visibility according to its drawing state.
        /// </summary>
        private void SetVisibility()
        {
            // Control visibility.
            // DrawingToolState.Idle = tool is not visible
            if (_state != DrawingToolState.Start)
            {
                // Every state other than Start shows the box, so it appears once placement begins.
                annotation.Visible = true;
            }
            else
            {
                annotation.Visible = false;
            }
        }

        #endregion private methods


        /// <summary> Set text box location. </summary>
        /// <param name="xValue"> X (axis) data </param>
        /// <param name="yValue"> Y (axis) data </param>
        public void SetLocation(double xValue, double yValue)
        {
            // Needs the annotation created by _addTo; called before that or after _dispose,
            // annotation is null and this throws a NullReferenceException. Unlike the setters, it
            // writes directly, without _beginConstruct.
            annotation.LocationAxisValues.SetValues(xValue, yValue);
        }
    }
}
