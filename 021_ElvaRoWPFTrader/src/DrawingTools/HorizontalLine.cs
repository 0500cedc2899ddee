using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.SeriesXY;

namespace ElvaRo.WPF.Trader.DrawingTools
{
    /// <summary>
    /// Represents a Horizontal Line for the TradingChart.
    /// It will be drawn at the specified Y value (can be changed in Y and X direction).
    /// Operations supported: 
    ///  1. move tool in Y direction;
    ///  2. clipping by the chart segment.
    /// </summary>
    public class HorizontalLine : DrawingTool
    {
        #region Fields (1)

        internal ConstantLine _constantLine;
        /// <summary>
        /// Created by CreateLine and null after ResetDrawingTool; the property-changed callbacks skip their
        /// work while it is null.
        /// </summary>
        private const double DefaultLineWidth = 2.0;

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Create a new HorizontalLine object.
        /// </summary>
        public HorizontalLine()
        {
            // Assigned in code as well as by the metadata default so every instance starts with
            // the appearance colour.
            this.LineColor = Definitions.AppearanceSettings.LineSeriesColor;
        }

        #endregion Constructors

        #region Properties (2)

        /// <summary>
        /// Gets or sets the color of the Horizontal Line.
        /// </summary>
        [Description("Gets or sets the color of the Horizontal Line.")]
        public Color LineColor
        {
            get { return (Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }
        /// <summary>
        /// Gets or sets the width of the Horizontal Line.
        /// </summary>
        [Description("Gets or sets the width of the Horizontal Line.")]
        [System.ComponentModel.DefaultValue(2.0)]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }

        /// <summary>
        /// Horizontal Line is clipped outside the main segment, and not shown on segment indicators.
        /// </summary>
        [Description("Horizontal Line is clipped outside the main segment, and not shown on segment indicators.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }

        #endregion Properties

        #region Methods (5)

        // Private Methods (4) 

        private void CreateLine()
        {
            // The axis fields passed here must be assigned before this call; ConfigureForTrader sets them just
            // before it.
            this._constantLine = new ConstantLine(this._chart, _axisX, _axisY);
            // Tag points back to this tool so chart events on the line can be mapped to the owning
            // tool.
            this._constantLine.Tag = this;
            this._constantLine.AllowUserInteraction = true;
            this._constantLine.Highlight = Charting.Highlight.None;
            // The property is a double but LineStyle.Width is set as a float here; very large or
            // very precise widths lose precision.
            this._constantLine.LineStyle.Width = (float)LineWidth;
            this._constantLine.LineStyle.Color = LineColor;
            this._constantLine.LimitYToStackSegment = LimitYToStackSegment;
            this._constantLine.ShowInLegendBox = false;
            // Kept out of auto-fit so an extreme price level does not rescale the Y axis.
            this._constantLine.IncludeInAutoFit = false;
            // Starts hidden; SetDisplayPoints sets the real visibility once the tool state is known.
            this._constantLine.Visible = false;
            this._chart.ConstantLines.Add(this._constantLine);
        }


        internal override void ConfigureForTrader(TradingChart chart)
        {
            base.ConfigureForTrader(chart);
            // The order matters: base setup first, then the axis fields, then the line that uses
            // them.
            this._axisX = _trader.xAxisMain;
            this._axisY = _trader.TraderYAxisFromDrawingTool(this);

            this.CreateLine();
        }

        internal override System.Collections.Generic.List<Charting.EventMarkers.SeriesEventMarker> GenerateMarkers()
        {
            // A horizontal line has no event markers, so callers receive null rather than an empty
            // list.
            return null;
        }

        internal override void ResetDrawingTool()
        {
            // The null check makes a second call harmless; the line is removed from the chart
            // before it is disposed so the chart never holds a disposed object.
            if (this._constantLine != null)
            {
                this._chart.ConstantLines.Remove(this._constantLine);
                this._constantLine.Dispose();
                this._constantLine = null;
            }
            // Base cleanup runs last, after the line no longer references the chart.
            base.ResetDrawingTool();
        }
        internal override void SetDisplayPoints()
        {
            PerformToolAction(() =>
            {
                if (_drawinPhase == UserInputState.DONE)
                {
                    this._constantLine.Visible = true;
                }
                else
                {
                    this._constantLine.Visible = false;
                }
            });
        }

        /// <summary>
        /// Update this ConstantLine to a new location.
        /// </summary>
        /// <param name="yValue">Y value of the horizontal line.</param>
        public void SetLocation(double yValue)
        {
            // The line must exist: calling this before ConfigureForTrader or after ResetDrawingTool throws
            // NullReferenceException.
            this._constantLine.Value = yValue;
        }

        // DependencyProperty methods

        private static void OnLineColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HorizontalLine instance = (HorizontalLine)d;
            // Before the line exists there is nothing to update; CreateLine reads the current
            // property values when it runs.
            if (instance._constantLine == null)
                return;

            instance.PerformToolAction(() =>
            {
                instance._constantLine.LineStyle.Color = (Color)e.NewValue;
            });
        }

        private static void OnLineWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HorizontalLine instance = (HorizontalLine)d;
            if (instance._constantLine == null)
                return;

            instance.PerformToolAction(() =>
            {
                instance._constantLine.LineStyle.Width = (double)e.NewValue;
            });
        }

        private static void OnLimitYToStackSegmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HorizontalLine instance = (HorizontalLine)d;
            if (instance._constantLine == null)
                return;

            instance.PerformToolAction(() =>
            {
                instance._constantLine.LimitYToStackSegment = (bool)e.NewValue;
            });
        }
        #endregion Methods

        #region DependencyProperties (3)

        // Using a DependencyProperty as the backing store for LineColor.  This enables styling and binding, etc.
        public static readonly DependencyProperty LineColorProperty =
DependencyProperty.Register("LineColor", typeof(Color), typeof(HorizontalLine), new PropertyMetadata(Definitions.AppearanceSettings.LineSeriesColor, new PropertyChangedCallback(OnLineColorChanged)));

        // Using a DependencyProperty as the backing store for LineWidth.  This enables styling and binding, etc.
        public static readonly DependencyProperty LineWidthProperty =
DependencyProperty.Register("LineWidth", typeof(double), typeof(HorizontalLine), new PropertyMetadata(2.0, new PropertyChangedCallback(OnLineWidthChanged)));

        // Using a DependencyProperty as the backing store for LimitYToStackSegment.  This enables styling and binding, etc.
        public static readonly DependencyProperty LimitYToStackSegmentProperty =
DependencyProperty.Register("LimitYToStackSegment", typeof(bool), typeof(HorizontalLine), new PropertyMetadata(false, new PropertyChangedCallback(OnLimitYToStackSegmentChanged)));

        #endregion DependencyProperties
    }
}
