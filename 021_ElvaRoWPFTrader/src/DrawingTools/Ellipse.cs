namespace ElvaRo.WPF.Trader.DrawingTools
{
    using ElvaRo.WPF.Charting;
    using ElvaRo.WPF.Charting.Annotations;
    using ElvaRo.WPF.Charting.EventMarkers;
    using ElvaRo.WPF.Charting.Views.ViewXY;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Represents Ellipse shape.
    /// </summary>
    public class Ellipse : DrawingTool
    {
        /// <summary>
        /// The fill color property.
        /// </summary>
        public static readonly DependencyProperty FillColorProperty = DependencyProperty.Register(
            "FillColor",
            typeof(Color),
            typeof(Ellipse),
            new PropertyMetadata(Definitions.AppearanceSettings.DrawingToolFillColor, FillColorPropertyChanged));

        /// <summary>
        /// The fill enabled property.
        /// </summary>
        public static readonly DependencyProperty FillEnabledProperty = DependencyProperty.Register(
            "FillEnabled",
            typeof(bool),
            typeof(Ellipse),
            new PropertyMetadata(true, FillEnabledPropertyChanged));

        /// <summary>
        /// The line color property.
        /// </summary>
        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register(
            "LineColor",
            typeof(Color),
            typeof(Ellipse),
            new PropertyMetadata(Definitions.AppearanceSettings.LineSeriesColor, LineColorPropertyChanged));

        /// <summary>
        /// The line width property.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register(
            "LineWidth",
            typeof(double),
            typeof(Ellipse),
            new PropertyMetadata(2.0, LineWidthPropertyChanged));

        /// <summary>
        /// The default line width.
        /// </summary>
        private const double DefaultLineWidth = 2.0;

        /// <summary>
        /// The ellipse shape.
        /// </summary>
        internal AnnotationXY ellipse;

        /// <summary>
        /// The start x value.
        /// </summary>
        internal double drawingStartX;

        /// <summary>
        /// The start y value.
        /// </summary>
        internal double drawingStartY;

        /// <summary>
        /// The stop x value.
        /// </summary>
        internal double drawingStopX;

        /// <summary>
        /// The stop y value.
        /// </summary>
        internal double drawingStopY;

        /// <summary>
        /// Determines correct layer in chart engine.
        /// </summary>
        private int drawingLayer;

        /// <summary>
        /// Initializes a new instance of the <see cref="Ellipse"/> class.
        /// </summary>
        public Ellipse()
        {
            // Assigning explicitly makes these values local values on the instance, on top of the
            // registered defaults.
            FillColor = Definitions.AppearanceSettings.DrawingToolFillColor;
            LineColor = Definitions.AppearanceSettings.LineSeriesColor;
        }

        /// <summary>
        /// <para>Gets or sets the fill color of the Ellipse.</para>
        /// </summary>
        /// <value><para>The fill color of the Ellipse.</para></value>
        [Description("Gets or sets the fill color of the Ellipse.")]
        public Color FillColor
        {
            get { return (Color)this.GetValue(FillColorProperty); }
            set { this.SetValue(FillColorProperty, value); }
        }
        
        /// <summary>
        /// <para>When enabled, the Ellipse is filled with color (set via FillColor property). When disabled, just the border line is shown.</para>
        /// </summary>
        /// <value><para>When enabled, the Ellipse is filled with color (set via FillColor property). When disabled, just the border line is shown.</para></value>
        [Description("When enabled, the Ellipse is filled with color (set via FillColor property). When disabled, just the border line is shown.")]
        [DefaultValue(true)]
        public bool FillEnabled
        {
            get { return (bool)this.GetValue(FillEnabledProperty); }
            set { this.SetValue(FillEnabledProperty, value); }
        }
        
        /// <summary>
        /// <para>Gets or sets the color of the Ellipse's border line.</para>
        /// </summary>
        /// <value><para>The color of the Ellipse's border line.</para></value>
        [Description("Gets or sets the color of the Ellipse's border line.")]
        public Color LineColor
        {
            get { return (Color)this.GetValue(LineColorProperty); }
            set { this.SetValue(LineColorProperty, value); }
        }

        /// <summary>
        /// <para>Gets or sets the width of the Ellipse's border line.</para>
        /// </summary>
        /// <value><para>The width of the Ellipse's border line.</para></value>
        [Description("Gets or sets the width of the Ellipse's border line.")]
        [DefaultValue(DefaultLineWidth)]
        public double LineWidth
        {
            get { return (double)this.GetValue(LineWidthProperty); }
            set { this.SetValue(LineWidthProperty, value); }
        }

        /// <summary>
        /// Handles FillColor property change
        /// </summary>
        /// <param name="d">The drawing tool.</param>
        /// <param name="e">The event argument.</param>
        private static void FillColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tool = (Ellipse)d;
            if (tool.ellipse == null)
            {
                return;
            }

            // Every property handler returns early while no annotation exists yet; CreateEllipse
            // reads the current property values, so changes made before drawing are not lost.
            tool.PerformToolAction(delegate
            {
                tool.ellipse.Fill.Color = (System.Windows.Media.Color)e.NewValue;
            });
        }

        /// <summary>
        /// Handles FillEnabled property change
        /// </summary>
        /// <param name="d">The drawing tool.</param>
        /// <param name="e">The event argument.</param>
        private static void FillEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tool = (Ellipse)d;
            if (tool.ellipse == null)
            {
                return;
            }

            tool.PerformToolAction(delegate
            {
                // Fill on and off is expressed by switching the fill style, keeping FillColor
                // intact for when fill is turned back on.
                tool.ellipse.Fill.Style = (bool)e.NewValue ? RectFillStyle.Color : RectFillStyle.NoFill;
            });
        }

        /// <summary>
        /// Handles the LineColor property change.
        /// </summary>
        /// <param name="d">The drawing tool.</param>
        /// <param name="e">The event argument.</param>
        private static void LineColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tool = (Ellipse)d;
            if (tool.ellipse == null)
            {
                return;
            }

            tool.PerformToolAction(delegate
            {
                tool.ellipse.BorderLineStyle.Color = (System.Windows.Media.Color)e.NewValue;
            });
        }

        /// <summary>
        /// Handles the LineWidth property changed.
        /// </summary>
        /// <param name="d">The drawing tool.</param>
        /// <param name="e">The event argument.</param>
        private static void LineWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tool = (Ellipse)d;
            if (tool.ellipse == null)
            {
                return;
            }

            tool.PerformToolAction(delegate
            {
                tool.ellipse.BorderLineStyle.Width = (double)e.NewValue;
            });
        }

        /// <summary>
        /// Creates drawing tool annotation
        /// </summary>
        private void CreateEllipse()
        {
            // Requires series, _axisX and _axisY to be set first; DrawTool sets the
            // positions just before calling this.
            this.ellipse = new AnnotationXY(this._chart, this._axisX, this._axisY);
            // Tag links the annotation back to this tool.
            this.ellipse.Tag = this;
            this.ellipse.AllowUserInteraction = true;
            
            // Anchor and target movement are turned off so the user can only resize by the corners
            // set below.
            this.ellipse.AllowAnchorAdjust = false;
            this.ellipse.AllowTargetMove = false;
            this.ellipse.ClipInsideGraph = true;

            this.ellipse.Style = AnnotationStyle.Ellipse;
            this.ellipse.Fill.Color = this.FillColor;
            this.ellipse.Fill.GradientFill = GradientFill.Solid;
            this.ellipse.Fill.Style = this.FillEnabled ? RectFillStyle.Color : RectFillStyle.NoFill;

            this.ellipse.BorderLineStyle.Color = this.LineColor;
            this.ellipse.BorderLineStyle.Width = this.LineWidth;
            this.ellipse.Highlight = Highlight.Off;
            this.ellipse.Shadow.Visible = false;
            this.ellipse.TextStyle.Visible = false;
            this.ellipse.Sizing = AnnotationXYSizing.AxisValuesBoundaries;

            // Starts hidden; SetVisibility makes it visible once the tool state is not None.
            this.ellipse.Visible = false;
            // Unsubscribed in DestroyTool before disposal so the disposed annotation keeps no
            // reference to this tool.
            this.ellipse.ResizedByUser += this.OnEllipseResizedByUser;
            
            // The annotation is added to the series only after it is fully configured.
            this._chart.Annotations.Add(this.ellipse);
        }

        /// <summary>
        /// Draws the ellipse.
        /// </summary>
        /// <param name="engine">The indicator engine.</param>
        internal override void ConfigureForTrader(TradingChart chart)
        {
            base.ConfigureForTrader(chart);

            // Start X comes from the engine's drawing start and Y from the engine's event marker
            // conversion; both must be set before CreateEllipse builds the annotation.
            this._axisX = _trader.xAxisMain;
            this._axisY = _trader.TraderYAxisFromDrawingTool(this);
            this.CreateEllipse();
        }

        /// <summary>
        /// Set event markers for the indicator series
        /// <note type="caution blockquote">
        /// <para><b>Caution:</b> internal API intended for WelveLio.Net4 trading design support.</para>
        /// <para></para>
        /// <para>This API is not intended to be called directly from application code.</para>
        /// <para>Usage or dependency on this API can lead to unwanted results.</para>
        /// </note>
        /// </summary>
        /// <returns>List of series event markers.</returns>
        internal override List<SeriesEventMarker> GenerateMarkers()
        {
            // This tool uses an annotation rather than event markers, so it supplies none.
            return null;
        }
        
        /// <summary>
        /// Removes the annotation from the chart and releases allocated resources.
        /// </summary>
        internal override void ResetDrawingTool()
        {
            // Guarded so repeated destroy calls, or a destroy before drawing, do nothing here;
            // base cleanup still runs.
            if (this.ellipse != null)
            {
                this.ellipse.ResizedByUser -= this.OnEllipseResizedByUser;
                // Removed from the series before Dispose so the chart never holds a disposed
                // annotation.
                this._chart.Annotations.Remove(this.ellipse);
                this.ellipse.Dispose();
                // Cleared so property handlers see null and skip updates afterwards.
                this.ellipse = null;
            }

            base.ResetDrawingTool();
        }

        /// <summary>
        /// Applies the visibility.
        /// </summary>
        internal override void SetDisplayPoints()
        {
            // Visibility is changed through RunUiCommand, the same way the property handlers apply
            // their changes.
            this.PerformToolAction(this.SetVisibility);
        }

        /// <summary>
        /// Handles ResizedByUser event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event argument.</param>
        private void OnEllipseResizedByUser(object sender, AnnotationResizedByUserXYEventArgs e)
        {
            // Reads the bounds the user left after resizing and feeds them back through
            // SetLocation so the horizontal order rule and stored start and stop are applied.
            var x = ellipse.AxisValuesBoundaries.XMin;
            var y = ellipse.AxisValuesBoundaries.YMin;
            var x1 = ellipse.AxisValuesBoundaries.XMax;
            var y1 = ellipse.AxisValuesBoundaries.YMax;


            this.SetLocation(x, y, x1, y1);
        }
        
        /// <summary>
        /// Sets the ellipse location.
        /// </summary>
        /// <param name="startX">The x value of start position.</param>
        /// <param name="startY">The y value of start position.</param>
        /// <param name="endX">The x value of end position.</param>
        /// <param name="endY">The y value of end position.</param>
        public void SetLocation(double startX, double startY, double endX, double endY)
        {
            // Keeps start X at or below end X before the bounds are pushed to the annotation, so a
            // drag that crosses one edge past the other never leaves an inverted span. The stored
            // drawingStartX and drawingStopX are updated only on this path; when the input is
            // already ordered they stay as they were.
            if (startX > endX)
            {
                // The left edge arrived unchanged, so the right edge was dragged past it. Example:
                // stored start 10, call (10, y, 4, y1) becomes start 4, end 10.
                if (startX == this.drawingStartX)
                {
                    var tempX = this.drawingStartX;
                    startX = endX;
                    endX = tempX;
                    this.drawingStartX = startX;
                    this.drawingStopX = tempX;
                }
                else if (endX == this.drawingStopX)
                {
                    var tempSX = this.drawingStopX;
                    endX = startX;
                    startX = tempSX;
                    this.drawingStartX = tempSX;
                    this.drawingStopX = endX;
                }
                else
                {
                    var tempX = startX;
                    startX = endX;
                    endX = tempX;
                    this.drawingStartX = startX;
                    this.drawingStopX = tempX;
                }
            }

            // Y values are passed through unordered; only the horizontal order is enforced here.
            this.ellipse.AxisValuesBoundaries.SetValues(startX, endX, startY, endY);
        }

        /// <summary>
        /// Sets the drawing tool resized location.
        /// </summary>
        /// <param name="x">The X point to match while having the initial y point.</param>
        /// <param name="y">The Y point to match while having the initial x point.</param>
        internal void ResizedElement(double x, double y)
        {
            // The current minimum corner is kept as the fixed anchor, so only the opposite corner
            // follows the given point.
            var x0 = ellipse.AxisValuesBoundaries.XMin;
            var y0 = ellipse.AxisValuesBoundaries.YMin;

            this.SetLocation(x0, y0, x, y);
        }

        /// <summary>
        /// Handles visibility changes.
        /// </summary>
        private void SetVisibility()
        {
            // A tool in state None is hidden; any other state shows it. This assumes the
            // annotation already exists.
            if (this._drawinPhase == UserInputState.FIRST_LEFT_MOUSE)
            {
                this.ellipse.Visible = false;
                return;
            }

            this.ellipse.Visible = true;
        }
    }
}
