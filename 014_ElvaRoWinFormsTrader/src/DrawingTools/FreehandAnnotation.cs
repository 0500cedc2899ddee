/*
 * Provides a freehand chart annotation: while the user drags, points are gathered into a line
 * series, and once drawing ends they are copied into a filled polygon with a text title. _addTo
 * fixes the axes and calls Initialize, which builds both series on the owner's view and adds two
 * control points. Each layout pass goes through _updateLayout to OnUpdateBounds, which acts on the
 * tool's state. Property setters always store their field, but push the value to the polygon (or,
 * for LimitYToStackSegment, to both series) only once both series exist.
 */
namespace ElvaRo.WinForms.Trader.DrawingTools
{
    /// <summary>
    /// Annotation to draw freehand shapes.
    /// </summary>
    public class FreehandAnnotation : DrawingTool
    {
        /// <summary>
        /// Holds the path as it is drawn, one point per layout update while resizing. It is hidden
        /// once drawing ends, and its points become the polygon's vertices.
        /// </summary>
        internal ElvaRo.WinForms.Charting.SeriesXY.FreeformPointLineSeries _lineSeries;
        /// <summary>
        /// The finished closed shape. Its fill, border and title are driven by the properties
        /// below.
        /// </summary>
        internal ElvaRo.WinForms.Charting.SeriesXY.PolygonSeries _polygonSeries;
        private const double DefaultBorderWidth = 2;
        /// <summary>
        /// Backing field for LimitYToStackSegment. Initialize copies it into both series, and the
        /// setter updates both series later.
        /// </summary>
        internal bool limitYToStackSegment;
        /// <summary>
        /// These fields keep every setting until the series exist. Initialize reads them through
        /// the properties, so values set before _addTo are not lost.
        /// </summary>
        internal System.Drawing.Color _fillColor = Definitions.DeepYellow;
        internal System.Drawing.Color _borderColor = Definitions.DeepYellow;
        internal double _borderWidth = DefaultBorderWidth;
        internal bool _areaEnabled = true;
        internal bool _showText = true;
        internal string _text = "Annotation";
        internal System.Drawing.Color _textColor = System.Drawing.Color.White;
        internal double _fontSize = 12;

        /// <summary>
        /// Creates a new instance of FreehandAnnotation.
        /// </summary>
        public FreehandAnnotation()
        {
            // The constructor runs before _addTo, so both series are still null and these setters
            // only store fields. Alpha 100 of 255 keeps the area fill's RGB but makes the fill
            // partly transparent.
            this.FillColor = System.Drawing.Color.FromArgb(100, Definitions.AppearanceSettings.AreaFillColor.R, Definitions.AppearanceSettings.AreaFillColor.G, Definitions.AppearanceSettings.AreaFillColor.B);
            this.BorderColor = Definitions.AppearanceSettings.LineSeriesColor;
            this.TextColor = Definitions.AppearanceSettings.AxisTitleColor;
        }

        /// <summary>
        /// Needs _view, _xAxis and _yAxis set beforehand, so it is called only from _addTo, after
        /// the axes are assigned.
        /// </summary>
        void Initialize()
        {
            this._lineSeries = new ElvaRo.WinForms.Charting.SeriesXY.FreeformPointLineSeries(this._view, this._xAxis, this._yAxis);
            this._lineSeries.Tag = this;
            this._lineSeries.AllowUserInteraction = true;
            this._lineSeries.Highlight = ElvaRo.WinForms.Charting.Highlight.Simple;
            this._lineSeries.ShowInLegendBox = false;
            this._lineSeries.IncludeInAutoFit = false;
            this._lineSeries.LineStyle.Color = this.BorderColor;
            this._lineSeries.LimitYToStackSegment = this.LimitYToStackSegment;
            this._view.FreeformPointLineSeries.Add(_lineSeries);
            this._polygonSeries = new ElvaRo.WinForms.Charting.SeriesXY.PolygonSeries(this._view, this._xAxis, this._yAxis);
            this._polygonSeries.Tag = this;
            this._polygonSeries.AllowUserInteraction = true;
            this._polygonSeries.Highlight = ElvaRo.WinForms.Charting.Highlight.Simple;
            this._polygonSeries.ShowInLegendBox = false;
            this._polygonSeries.IncludeInAutoFit = false;
            // Allows a self-crossing outline, which a freehand stroke can easily produce.
            this._polygonSeries.IntersectionsAllowed = true;
            this._polygonSeries.Title.HorizontalAlign = ElvaRo.WinForms.Charting.PolygonTitleAlignmentHorizontal.Gravitation;
            this._polygonSeries.Title.VerticalAlign = ElvaRo.WinForms.Charting.PolygonTitleAlignmentVertical.Gravitation;
            this._polygonSeries.Fill.GradientFill = ElvaRo.WinForms.Charting.GradientFill.Solid;
            this._polygonSeries.Fill.Color = this.FillColor;
            this._polygonSeries.Border.Color = this.BorderColor;
            // Applies the stored title and fill settings, because setters that ran before this
            // point did not reach the polygon.
            this._polygonSeries.Title.Visible                                                                = this.ShowText;
            this._polygonSeries.Fill.Style                                                                  = this.FillEnabled ? ElvaRo.WinForms.Charting.RectFillStyle.ColorOnly : ElvaRo.WinForms.Charting.RectFillStyle.None;
            this._polygonSeries.Title.Text                                                                  = this.AnnotationText;
            this._polygonSeries.Title.Color                                                                 = this.TextColor;
            // Builds a new font from the title's current font name with FontSize cast to float, so
            // only the size changes.
            this._polygonSeries.Title.Font                                                                  = new System.Drawing.Font((this._polygonSeries.Title.Font).Name, (float)this.FontSize);
            this._polygonSeries.LimitYToStackSegment = this.LimitYToStackSegment;
            this._view.PolygonSeries.Add(this._polygonSeries);

            // Both control points are bound to the line series. OnUpdateBounds reads them by
            // index, 0 then 1, so the order they are added matters.
            ControlPoint controlPoint1 = new ControlPoint();
            controlPoint1.Init(this, this._lineSeries);
            ControlPoint controlPoint2 = new ControlPoint();
            controlPoint2.Init(this, this._lineSeries);
            this._controlPoints.Add(controlPoint1);
            this._controlPoints.Add(controlPoint2);
        }

        internal override void _addTo(TradingChart owner)
        {
            // The base call comes first because the next lines read this._owner.
            base._addTo(owner);
            this._xAxis = this._owner._xAxis;
            // The y axis is whatever the owner's GetIndicatorOwner returns for this tool, not a
            // fixed axis.
            this._yAxis = this._owner.GetIndicatorOwner(this);
            // Runs last because both series are created on the axes assigned just above.
            this.Initialize();
        }

        internal override System.Collections.Generic.List<ElvaRo.WinForms.Charting.EventMarkers.SeriesEventMarker> GetEventMarkers()
        {
            // Markers live on the line series, so Initialize must have run first and _dispose must
            // not have run.
            return this._lineSeries.SeriesEventMarkers;
        }

        internal override void _dispose()
        {
            // Each series is null-checked and then set to null. A repeated call, or one before
            // _addTo, skips it, and the property setters stop pushing updates.
            if (this._lineSeries != null)
            {
                // Markers are cleared before the series leaves the view and is disposed.
                this._lineSeries.SeriesEventMarkers.Clear();
                this._view.FreeformPointLineSeries.Remove(this._lineSeries);
                this._lineSeries.Dispose();
                this._lineSeries = null;
            }

            if (this._polygonSeries != null)
            {
                this._view.PolygonSeries.Remove(this._polygonSeries);
                this._polygonSeries.Dispose();
                this._polygonSeries = null;
            }
        }

        internal override void _updateLayout()
        {
            // Passes OnUpdateBounds to _beginConstruct as the work for this layout pass.
            this._beginConstruct(this.OnUpdateBounds);
        }

        /// <summary>
        /// Chooses what to show from _state: nothing at Start, the growing line while resizing, and
        /// the polygon in any other state.
        /// </summary>
        void OnUpdateBounds()
        {
            ControlPoint cp1 = this._controlPoints[0];
            ControlPoint cp2 = this._controlPoints[1];

            // Nothing has been drawn yet, so the control points and the path are all hidden.
            if (this._state == DrawingToolState.Start)
            {
                cp1.Visible = false;
                cp2.Visible = false;
                this._lineSeries.Visible = false;
            }
            else if (this._state == DrawingToolState.Resizing)
            {
                // While resizing, cp1 stays visible and each pass appends cp2's current position
                // as one new line point. For example, passes with cp2 at (1,5), (2,6) and (3,4)
                // add those three points in that order.
                cp1.Visible = true;
                cp2.Visible = false;
                this._lineSeries.Visible = true;
                this._lineSeries.AddPoints(new ElvaRo.WinForms.Charting.SeriesPoint[] { new ElvaRo.WinForms.Charting.SeriesPoint(cp2.X, cp2.Y) }, true);
            }
            else
            {
                // Any state other than Start or Resizing hides the path and control points, and
                // rebuilds the polygon from the collected points.
                cp1.Visible = false;
                cp2.Visible = false;
                this._lineSeries.Visible = false;
                this.UpdatePolygonSeries();
            }
        }

        internal void UpdatePolygonSeries()
        {
            // A polygon needs at least three vertices. With two or fewer points, the polygon's
            // Points are left as they were. Five drawn points give a five-vertex polygon.
            if (this._lineSeries.PointCount > 2)
            {
                ElvaRo.WinForms.Charting.PointDouble2D[] newData = new ElvaRo.WinForms.Charting.PointDouble2D[this._lineSeries.PointCount];

                // Copies X and Y of each line point in order, so the vertex order follows the
                // drawing order.
                for (int i = 0; i < this._lineSeries.PointCount; i++)
                {
                    newData[i].X = this._lineSeries.Points[i].X;
                    newData[i].Y = this._lineSeries.Points[i].Y;
                }
                // A fresh array replaces the polygon's vertices in one assignment.
                this._polygonSeries.Points = newData;
            }
        }

        /// <summary>
        /// Gets or sets the color of the annotation.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the color of the annotation.")]
        public System.Drawing.Color FillColor
        {
            get { return this._fillColor; }
            set
            {
                // The field is stored even while the series are null, so Initialize can pick up
                // the value later.
                this._fillColor = value;
                if (this._lineSeries != null && this._polygonSeries != null)
                {
                    // The lambda uses the captured value, not the field, so it applies the value
                    // passed to this call.
                    this._beginConstruct(() =>
                    {
                        this._polygonSeries.Fill.Color = value;
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets the border color of the annotation.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the border color of the annotation.")]
        public System.Drawing.Color BorderColor
        {
            get { return this._borderColor; }
            set
            {
                this._borderColor = value;
                if (this._lineSeries != null && this._polygonSeries != null)
                {
                    this._beginConstruct(() =>
                    {
                        // Only the polygon border is updated here. The line series keeps the color
                        // Initialize gave it.
                        this._polygonSeries.Border.Color = value;
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets the border width
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the border width")]
        [System.ComponentModel.DefaultValue(2d)]
        public double BorderWidth
        {
            get { return this._borderWidth; }
            set
            {
                this._borderWidth = value;
                if (this._lineSeries != null && this._polygonSeries != null)
                {
                    this._beginConstruct(() =>
                    {
                        // Border.Width takes a float, so the double is cast.
                        this._polygonSeries.Border.Width = (float)value;
                    });
                }
            }
        }

        /// <summary>
        /// Show colored fill. If disabled, only the border line will be visible.
        /// </summary>
        [System.ComponentModel.Description("Show colored fill. If disabled, only the border line will be visible.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool FillEnabled
        {
            get { return this._areaEnabled; }
            set
            {
                this._areaEnabled = value;
                if (this._lineSeries != null && this._polygonSeries != null)
                {
                    this._beginConstruct(() =>
                    {
                        // false maps to None, which leaves only the border, and true maps to
                        // ColorOnly, which shows the solid fill set in Initialize.
                        if (!value)
                            this._polygonSeries.Fill.Style = ElvaRo.WinForms.Charting.RectFillStyle.None;
                        else
                            this._polygonSeries.Fill.Style = ElvaRo.WinForms.Charting.RectFillStyle.ColorOnly;
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets the visibility of the text.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the visibility of the text.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool ShowText
        {
            get { return this._showText; }
            set
            {
                this._showText = value;
                if (this._lineSeries != null && this._polygonSeries != null)
                {
                    this._beginConstruct(() =>
                    {
                        // Toggles only the title's visibility, so the text is kept for when it is
                        // shown again.
                        this._polygonSeries.Title.Visible = value;
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets the text of the annotation.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the text of the annotation.")]
        [System.ComponentModel.DefaultValue("Annotation")]
        public string AnnotationText
        {
            get { return this._text; }
            set
            {
                this._text = value;
                if (this._lineSeries != null && this._polygonSeries != null)
                {
                    this._beginConstruct(() =>
                    {
                        // The stored text becomes the polygon title, which Initialize aligns with
                        // Gravitation on both axes.
                        this._polygonSeries.Title.Text = value;
                    });
                }
            }
        }

        /// <summary>
        /// The color of the annotation text
        /// </summary>
        [System.ComponentModel.Description("The color of the annotation text")]
        public System.Drawing.Color TextColor
        {
            get { return this._textColor; }
            set
            {
                this._textColor = value;
                if (this._lineSeries != null && this._polygonSeries != null)
                {
                    this._beginConstruct(() =>
                    {
                        // Colors only the polygon title; the border and fill are not touched.
                        this._polygonSeries.Title.Color = value;
                    });
                }
            }
        }

        /// <summary>
        /// Font size of the annotation text
        /// </summary>
        [System.ComponentModel.Description("Font size of the annotation text")]
        [System.ComponentModel.DefaultValue(typeof(double), "12")]
        public double FontSize
        {
            get { return this._fontSize; }
            set
            {
                this._fontSize = value;
                if (this._lineSeries != null && this._polygonSeries != null)
                {
                    this._beginConstruct(() =>
                    {
                        // Keeps the current font family and replaces only the size, cast to float.
                        this._polygonSeries.Title.Font = new System.Drawing.Font(this._polygonSeries.Title.Font.Name, (float)value);
                    });
                }
            }
        }

        /// <summary>
        /// The annotation is clipped outside the main segment, and not shown on segment indicators.
        /// </summary>
        [System.ComponentModel.Description("The annotation is clipped outside the main segment, and not shown on segment indicators.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool LimitYToStackSegment
        {
            get { return this.limitYToStackSegment; }
            set
            {
                // Applied to both series, so the path during drawing and the finished polygon are
                // limited the same way.
                this.limitYToStackSegment = value;
                if (_lineSeries != null && this._polygonSeries != null)
                {
                    this._beginConstruct(() =>
                    {
                        this._lineSeries.LimitYToStackSegment = value;
                        this._polygonSeries.LimitYToStackSegment = value;
                    });
                }
            }
        }
    }
}
