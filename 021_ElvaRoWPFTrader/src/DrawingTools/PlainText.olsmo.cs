/*
 * Represents a chart drawing tool that shows one free-standing text label. Three dependency
 * properties (text, colour, font size) hold the values, and their change callbacks copy each new
 * value onto the chart annotation once it exists. ConfigureForTrader picks the X and Y axes and
 * then builds the annotation. SetLocation and SetDisplayPoints need that annotation, so they only
 * work after ConfigureForTrader. ResetDrawingTool removes the annotation and disposes it.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.EventMarkers;

namespace ElvaRo.WPF.Trader.DrawingTools
{
    public class PlainText : DrawingTool
    {
	

		/// <summary>
		/// Setting TextColor here goes through the dependency property. Its callback returns early
		/// because no annotation exists yet, and CreateTextAnnotation reads the value later.
		/// </summary>
		public PlainText()
        {
            TextColor = Definitions.AppearanceSettings.AxisTitleColor;
        }

        public static readonly DependencyProperty TextContentProperty = DependencyProperty.Register("TextContent", typeof(string), typeof(PlainText),
            new PropertyMetadata("Text", new PropertyChangedCallback(OnTextContentPropertyChanged)));

        public static readonly DependencyProperty TextColorProperty = DependencyProperty.Register("TextColor", typeof(Color), typeof(PlainText),
            new PropertyMetadata(Definitions.AppearanceSettings.AxisTitleColor, new PropertyChangedCallback(OnTextColorPropertyChanged)));

        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(double), typeof(PlainText),
            new PropertyMetadata(defaultAnnotationTextFontSize, new PropertyChangedCallback(OnFontSizePropertyChanged)));

        /// <summary>
        /// Stays null until ConfigureForTrader runs and again after ResetDrawingTool. While it is
        /// null, the property callbacks ignore changes.
        /// </summary>
        internal AnnotationXY textAnnotation; //point annotation
		private const double defaultAnnotationTextFontSize = 14;

        [System.ComponentModel.Description("Gets or sets the shown text.")]
        [System.ComponentModel.DefaultValueAttribute("Text")]
        public string TextContent
        {
            get { return (string)GetValue(TextContentProperty); }
            set { SetValue(TextContentProperty, value); }
        }
        [System.ComponentModel.Description("Gets or sets the text color.")]
        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        [System.ComponentModel.Description("Gets or sets the font size of the Text.")]
        [System.ComponentModel.DefaultValueAttribute(defaultAnnotationTextFontSize)]
        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        /// <summary>
        /// Each callback follows the same pattern: cast the sender, skip if there is no annotation,
        /// then apply the new value inside PerformToolAction.
        /// </summary>
        private static void OnTextContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
			var dt = (PlainText)d;
            if (dt.textAnnotation == null)
                return;
			dt.PerformToolAction(() =>
			{
				dt.textAnnotation.Text = (string)e.NewValue;
			});
        }
        private static void OnTextColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
			var dt = (PlainText)d;
            if (dt.textAnnotation == null)
                return;
			dt.PerformToolAction(() =>
			{
				dt.textAnnotation.TextStyle.Color = (Color)e.NewValue;
			});
        }
        private static void OnFontSizePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
			var dt = (PlainText)d;
            if (dt.textAnnotation == null)
                return;
			dt.PerformToolAction(() =>
			{
				dt.textAnnotation.TextStyle.Font.Size = (double)e.NewValue;
			});
        }


        #region Internal API

		/// <summary>
		/// The label is hidden while the drawing phase is FIRST_LEFT_MOUSE and shown in any other
		/// phase. This method expects textAnnotation to be non-null.
		/// </summary>
		private void UpdateVisibility()
		{
			if (_drawinPhase == UserInputState.FIRST_LEFT_MOUSE)
			{
				textAnnotation.Visible = false;
				return;
			}
			else
            {
                textAnnotation.Visible = true;
            }
		}

		internal override void ConfigureForTrader(TradingChart chart)
		{
			base.ConfigureForTrader(chart);

			// Both axes must be assigned before CreateTextAnnotation, because the annotation
			// constructor takes them as arguments.
			_axisX = _trader.xAxisMain;
			_axisY = _trader.TraderYAxisFromDrawingTool(this);

			CreateTextAnnotation();
		}

		private void CreateTextAnnotation()
		{
			// The annotation is built as an unfilled, borderless rectangle that sizes itself to
			// the text. It is positioned in axis values, so it follows the data when the chart
			// pans or zooms. Users can interact with it, but moving the target, resizing, rotating
			// and anchor adjustment are all disabled.
			textAnnotation = new AnnotationXY(_chart, _axisX, _axisY);
			textAnnotation.Tag = this;
			textAnnotation.AllowUserInteraction = true;
			textAnnotation.AllowAnchorAdjust = false;
			textAnnotation.AllowTargetMove = false;
			textAnnotation.AllowResize = false;
			textAnnotation.AllowRotate = false;
			textAnnotation.ClipInsideGraph = true;
			textAnnotation.Style = AnnotationStyle.Rectangle;
			textAnnotation.Fill.Style = RectFillStyle.None;
			textAnnotation.BorderVisible = false;
			textAnnotation.Highlight = Highlight.None;
			textAnnotation.Shadow.Visible = false;
			textAnnotation.TextStyle.Color = TextColor;
			textAnnotation.TextStyle.Font.Size = defaultAnnotationTextFontSize;
			textAnnotation.Sizing = AnnotationXYSizing.Automatic;
			textAnnotation.AutoSizePadding = 2;
			textAnnotation.Text = TextContent;
			textAnnotation.LocationCoordinateSystem = CoordinateSystem.AxisValues;
			// The annotation starts hidden. UpdateVisibility reveals it once drawing has moved
			// past the first mouse click.
			textAnnotation.Visible = false;

			_chart.Annotations.Add(textAnnotation);
		}
		/// <summary>
		/// This tool produces no series event markers and returns null rather than an empty list.
		/// </summary>
		internal override List<SeriesEventMarker> GenerateMarkers()
		{
			return null;
		}

		internal override void ResetDrawingTool()
		{
			// The annotation is taken out of the chart's collection before it is disposed. The
			// field is then cleared so that later property changes are skipped by the callbacks.
			if (textAnnotation != null)
			{
				_chart.Annotations.Remove(textAnnotation);
				textAnnotation.Dispose();
				textAnnotation = null;
			}
			base.ResetDrawingTool();
		}

		internal override void SetDisplayPoints()
		{
			PerformToolAction(() =>
			{
				UpdateVisibility();
			});
		}
		/// <summary>
		/// The values are axis coordinates because LocationCoordinateSystem is AxisValues, for
		/// example an X-axis value paired with a price. This dereferences textAnnotation, so
		/// ConfigureForTrader must have run first.
		/// </summary>
		public void SetLocation(double xValue, double yValue)
		{
			textAnnotation.LocationAxisValues.SetValues(xValue, yValue);
		}
		#endregion
	}
}
