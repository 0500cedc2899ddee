using System;
using System.Collections.Generic;
using System.ComponentModel;
using ElvaRo;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.WPF.Trader;
using System.Windows;
using System.Windows.Media;

namespace ElvaRo.WPF.Trader.DrawingTools
{
    /// <summary>
	/// The class is an anchored text field. It's text content supports formatting coding in the same way
	/// as LC WPF Charts Text field.
	/// </summary>
	public class TextBox : DrawingTool
    {
        /// <summary>
        /// Text field in the chart
        /// </summary>
        internal AnnotationXY textField;

        /// <summary>
        /// Keep this equal to the DefaultValue(14.0) on FontSize. That attribute only informs
        /// designers and serializers and does not set the value.
        /// </summary>
        private const double DefaultFontSize = 14.00;

        #region properties

        /// <summary>
        /// Gets or sets the shown text.
        /// </summary>
        [Description("Gets or sets the shown text.")]
        [DefaultValue("Text")]
        public string TextContent
        {
            get { return (string)GetValue(TextContentProperty); }
            set { SetValue(TextContentProperty, value); }
        }
        /// <summary>
        /// The metadata default "Text" is the real starting value. DefaultValue("Text") only
        /// describes it.
        /// </summary>
        public static readonly DependencyProperty TextContentProperty = DependencyProperty.Register("TextContent", typeof(string), typeof(TextBox), new PropertyMetadata("Text", new PropertyChangedCallback(TextContentPropertyChanged)));

        /// <summary>
        /// Gets or sets the text color.
        /// </summary>
        [Description("Gets or sets the text color.")]
        public System.Windows.Media.Color TextColor
        {
            get { return (System.Windows.Media.Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }
        public static readonly DependencyProperty TextColorProperty = DependencyProperty.Register("TextColor", typeof(System.Windows.Media.Color), typeof(TextBox), new PropertyMetadata(Definitions.AppearanceSettings.AxisTitleColor, new PropertyChangedCallback(TextColorPropertyChanged)));

        /// <summary>
        /// Gets or sets the fill color of the Text Box.
        /// </summary>
        [Description("Gets or sets the fill color of the Text Box.")]
        public System.Windows.Media.Color FillColor
        {
            get { return (System.Windows.Media.Color)GetValue(FillColorProperty); }
            set { SetValue(FillColorProperty, value); }
        }
        public static readonly DependencyProperty FillColorProperty = DependencyProperty.Register("FillColor", typeof(System.Windows.Media.Color), typeof(TextBox), new PropertyMetadata(Definitions.AppearanceSettings.DrawingToolFillColor, new PropertyChangedCallback(FillColorPropertyChanged)));

        /// <summary>
        /// Gets or sets the border color of the Text Box.
        /// </summary>
        [Description("Gets or sets the border color of the Text Box.")]
        public System.Windows.Media.Color BorderColor
        {
            get { return (System.Windows.Media.Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }
        public static readonly DependencyProperty BorderColorProperty = DependencyProperty.Register("BorderColor", typeof(System.Windows.Media.Color), typeof(TextBox), new PropertyMetadata(Definitions.AppearanceSettings.AxisTitleColor, new PropertyChangedCallback(BorderColorPropertyChanged)));

        /// <summary>
        /// Gets or sets the font size of the text.
        /// </summary>
        [Description("Gets or sets the font size of the text.")]
        [DefaultValue(14.0)]
        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(double), typeof(TextBox), new PropertyMetadata(DefaultFontSize, new PropertyChangedCallback(FontSizePropertyChanged)));

        /// <summary>
        /// Gets or sets the border width of the Text Box.
        /// </summary>
        [Description("Gets or sets the border width of the Text Box.")]
        [DefaultValue(1.0)]
        public double BorderWidth
        {
            get { return (double)GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }
        public static readonly DependencyProperty BorderWidthProperty = DependencyProperty.Register("BorderWidth", typeof(double), typeof(TextBox), new PropertyMetadata(1.0, new PropertyChangedCallback(BorderWidthPropertyChanged)));
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor. Sets default values.
        /// </summary>
        public TextBox()
        {
            // textField is still null here, so the change callbacks return early.
            // InitializeAnnotation later copies these colours to the annotation.
            this.TextColor = Definitions.AppearanceSettings.AxisTitleColor;
            this.FillColor = Definitions.AppearanceSettings.DrawingToolFillColor;
            this.BorderColor = Definitions.AppearanceSettings.AxisTitleColor;
        }
        #endregion

        /// <summary>
        /// Initializes the annotation.
        /// </summary>
        private void InitializeAnnotation()
        {
            #region Initialize annotation


            textField = new AnnotationXY(this._chart, this._axisX, this._axisY);
            // Tag links the annotation back to this tool.
            textField.Tag = this;
            textField.AllowUserInteraction = true;
            // The user can interact with the box, but its anchor, target, size and rotation are
            // fixed.
            textField.AllowAnchorAdjust = false;
            textField.AllowTargetMove = false;
            textField.AllowResize = false;
            textField.AllowRotate = false;
            textField.ClipInsideGraph = true;
            textField.Style = AnnotationStyle.Rectangle;
            textField.Fill.GradientFill = GradientFill.Solid;
            textField.Fill.Color = this.FillColor;
            textField.BorderLineStyle.Color = this.BorderColor;
            textField.BorderLineStyle.Width = this.BorderWidth;
            textField.Highlight = Highlight.None;
            textField.Shadow.Visible = false;
            textField.TextStyle.Color = this.TextColor;
            textField.TextStyle.Font.Size = this.FontSize;
            // With automatic sizing the box grows and shrinks with the text and font size.
            textField.Sizing = AnnotationXYSizing.Automatic;
            // Padding is half the border width plus 2, truncated to int so the text clears the
            // border. For example, width 1.0 gives 2.5, so 2; width 3.0 gives 3.5, so 3. This must
            // stay the same as the formula in BorderWidthPropertyChanged.
            textField.AutoSizePadding = (int)(BorderWidth / 2.0 + 2);
            textField.Text = this.TextContent;
            textField.LocationCoordinateSystem = CoordinateSystem.AxisValues;
            // The annotation starts hidden and is only shown by UpdateVisibility when _drawinPhase is
            // true.
            textField.Visible = false;
            this._chart.Annotations.Add(this.textField);
            #endregion
        }

        /// <summary>
        /// Connects drawing tool to chart. Calls base implementation.
        /// </summary>
        /// <param name="chart"></param>
        internal override void ConfigureForTrader(TradingChart chart)
        {
            base.ConfigureForTrader(chart);

            // These are assigned before InitializeAnnotation because the AnnotationXY constructor
            // takes them.
            _axisX = _trader.xAxisMain;
            _axisY = _trader.TraderYAxisFromDrawingTool(this);

            InitializeAnnotation();
        }

        /// <summary>
        /// Creates a list of event markers that are the graphical representation 
        /// of this drawing tool on the time axis.
        /// </summary>
        /// <returns>Returns null.</returns>
        internal override List<SeriesEventMarker> GenerateMarkers()
        {
            // This tool has no marker on the time axis, so callers get null, not an empty list.
            return null;
        }

        /// <summary>
        /// Destroys all graph objects. Calls the base class implementation.
        /// </summary>
        internal override void ResetDrawingTool()
        {
            // The null check makes a repeated call harmless. The annotation is removed from the
            // collection before it is disposed. Nulling the field also stops later property
            // callbacks from touching it.
            if (this.textField != null)
            {
                this._chart.Annotations.Remove(this.textField);
                this.textField.Dispose();
                this.textField = null;
            }
            // The base cleanup runs only after this tool's own annotation is gone.
            base.ResetDrawingTool();
        }

        internal override void SetDisplayPoints()
        {
            // Visibility changes go through PerformToolAction, the same way as the property callbacks.
            PerformToolAction(new Action(UpdateVisibility));
        }

        /// <summary>
        /// Sets the location of the Text Field.
        /// </summary>
        /// <param name="xValue">The X value of the label.</param>
        /// <param name="yValue">The Y value of the label.</param>
        public void SetLocation(double xValue, double yValue)
        {
            // This needs textField to exist, so call it only between ConfigureForTrader and ResetDrawingTool. Otherwise it
            // throws a NullReferenceException.
            this.textField.LocationAxisValues.SetValues(xValue, yValue);
        }

        #region Callbacks

        private static void TextContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextBox textBox = (TextBox)d;
            // Before ConfigureForTrader or after ResetDrawingTool there is no annotation, so only the dependency property
            // changes. InitializeAnnotation reads the current property values when it runs, so
            // those changes still take effect.
            if (textBox.textField == null) return;
            textBox.PerformToolAction(
                delegate
                {
                    textBox.textField.Text = (string)e.NewValue;
                }
            );
        }
        private static void TextColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextBox textBox = (TextBox)d;
            if (textBox.textField == null) return;
            textBox.PerformToolAction(
                delegate
                {
                    textBox.textField.TextStyle.Color = (System.Windows.Media.Color)e.NewValue;
                }
            );
        }
        private static void FillColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextBox textBox = (TextBox)d;
            if (textBox.textField == null) return;
            textBox.PerformToolAction(
                delegate
                {
                    textBox.textField.Fill.Color = (System.Windows.Media.Color)e.NewValue;
                }
            );
        }
        private static void BorderColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextBox textBox = (TextBox)d;
            if (textBox.textField == null) return;
            textBox.PerformToolAction(
                delegate
                {
                    textBox.textField.BorderLineStyle.Color = (System.Windows.Media.Color)e.NewValue;
                }
            );
        }
        private static void FontSizePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextBox textBox = (TextBox)d;
            if (textBox.textField == null) return;
            textBox.PerformToolAction(
                delegate
                {
                    textBox.textField.TextStyle.Font.Size = (double)e.NewValue;
                }
            );
        }
        private static void BorderWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextBox textBox = (TextBox)d;
            if (textBox.textField == null) return;
            textBox.PerformToolAction(
                delegate
                {
                    textBox.textField.BorderLineStyle.Width = (double)e.NewValue;
                    // Same padding formula as InitializeAnnotation, so the padding keeps up with
                    // the new border width.
                    textBox.textField.AutoSizePadding = (int)((double)e.NewValue / 2.0 + 2);
                }
            );
        }
        #endregion
        /// <summary>
        /// This also needs textField to exist.
        /// </summary>
        private void UpdateVisibility()
        {
            if (this._drawinPhase == UserInputState.FIRST_LEFT_MOUSE)
            {
                this.textField.Visible = false;
                return;
            }

            this.textField.Visible = true;
        }
    }
}
