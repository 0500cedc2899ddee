/*
 * A single custom tick on an axis: a value, a label, a line length, visibility, a color and a
 * style, each exposed as a dependency property. Every property has a change callback that copies
 * the new value into an internal field and invalidates the chart, and returns early when the field
 * already holds that value. The constructors fill the fields first and then push them into the
 * properties with SetCurrentValue, so those callbacks find nothing new. The color is kept twice,
 * as a WPF Color and as a ColorRD, and SetColor keeps the two in step.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.Views;

namespace ElvaRo.WPF.BindableCharting.Axes
{
	[Description("Custom axis tick")]
	[Serializable]
	[TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
	public class CustomAxisTick : ChartNode
	{
		#region --- Fields ---

		internal double m_dValue;
		internal CustomTickStyle m_style;
		/// <summary>
		/// WPF form of the color. It is the source that m_color is rebuilt from.
		/// </summary>
		Color m_colorUI;

		#endregion
		#region --- Private fields ---

		internal string m_strText = "- - -";
		internal bool m_bVisible = true;
		internal int m_iLength = 10;
		/// <summary>
		/// Not serialized, so OnDeserialized rebuilds it from m_colorUI.
		/// </summary>
		[NonSerialized]
		internal ColorRD m_color = ColorRD.White;

		#endregion
		#region --- Constructors ---

		/// <summary>
		/// Chains to the owner constructor with a null owner, value 0.0 and the default label.
		/// </summary>
		public CustomAxisTick()
			: this(null)
		{
		}


		public CustomAxisTick(AxisBase owner)
			: this(owner, 0.0, "- - -")
		{
		}

		public CustomAxisTick(AxisBase owner, double axisValue, string labelText)
			: base(owner)
		{
			// The fields are set before SetCurrentValue, so each change callback sees an equal
			// field, returns early and does not invalidate the chart during construction.
			m_strText = labelText;
			m_dValue = axisValue;
			// m_color starts white, so m_colorUI also becomes white, which matches the Color
			// property default.
			SetColor(m_color.ToPlatColor());
			SetCurrentValue(LabelTextProperty, m_strText);
			SetCurrentValue(AxisValueProperty, m_dValue);
			SetCurrentValue(ColorProperty, m_colorUI);
			SetCurrentValue(LineLengthProperty, m_iLength);
		}

		/// <summary>
		/// Also pushes Visible and Style, because the caller may pass values other than the field
		/// defaults.
		/// </summary>
		public CustomAxisTick(AxisBase owner, double axisValue, string labelText, int tickLength, bool visible, Color color, CustomTickStyle style)
			: base(owner)
		{
			m_dValue = axisValue;
			m_strText = labelText;
			m_iLength = tickLength;
			m_bVisible = visible;
			SetColor(color);
			m_style = style;
			SetCurrentValue(LabelTextProperty, m_strText);
			SetCurrentValue(AxisValueProperty, m_dValue);
			SetCurrentValue(ColorProperty, m_colorUI);
			SetCurrentValue(LineLengthProperty, m_iLength);
			SetCurrentValue(VisibleProperty, m_bVisible);
			SetCurrentValue(StyleProperty, m_style);
		}

		#endregion
		#region --- Functions ---

		/// <summary>
		/// Every color change must pass through here, so the WPF and ColorRD forms never differ.
		/// </summary>
		private void SetColor(Color color)
		{
			m_colorUI = color;
			m_color = m_colorUI.ToColorRD();
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			// Restores m_color, which is not serialized, from the deserialized WPF color.
			SetColor(m_colorUI);
		}
		
		public override string ToString()
		{
			return "";
		}

		#endregion

		internal static void AxisValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			CustomAxisTick tick = (CustomAxisTick)d;
			Double newValue = (double)e.NewValue;
			// This is an exact double comparison. NaN never equals NaN, so setting NaN over NaN
			// still invalidates the chart.
			if (tick.m_dValue == newValue)
				return;

			tick.m_dValue = newValue;
			tick.InvalidateChart();
		}

		internal static void LabelTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			CustomAxisTick tick = (CustomAxisTick)d;
			string newValue = (string)e.NewValue;
			if (tick.m_strText == newValue)
				return;

			tick.m_strText = newValue;
			tick.InvalidateChart();
		}

		private static void StyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			CustomAxisTick tick = (CustomAxisTick)d;
			CustomTickStyle newValue = (CustomTickStyle)e.NewValue;
			if (tick.m_style == newValue)
				return;

			tick.m_style = newValue;
			tick.InvalidateChart();
		}

		internal static void LengthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			CustomAxisTick tick = (CustomAxisTick)d;
			int newValue = (int)e.NewValue;
			if (tick.m_iLength == newValue)
				return;

			tick.m_iLength = newValue;
			tick.InvalidateChart();
		}

		internal static void VisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			CustomAxisTick tick = (CustomAxisTick)d;
			bool newValue = (bool)e.NewValue;
			if (tick.m_bVisible == newValue)
				return;

			tick.m_bVisible = newValue;
			tick.InvalidateChart();
		}

		internal static void ColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			CustomAxisTick tick = (CustomAxisTick)d;
			// Uses SetColor rather than a plain field write, so the ColorRD copy also changes.
			Color newValue = (Color)e.NewValue;
			if (tick.m_colorUI == newValue)
				return;

			tick.SetColor(newValue);
			tick.InvalidateChart();
		}
		
		/// <summary>
		/// Accepts 0 through 20 inclusive. For example, 20 passes and 21 fails.
		/// </summary>
		private static bool ValidateLineLength(object lineLength)
		{
			int l = (int)lineLength;
			return 0 <= l && l <= 20;

		}

		/// <summary>
		/// Clamps into 0 to 20. For example, -3 becomes 0, 25 becomes 20, and 7 stays 7.
		/// </summary>
		internal static object CoerceLineLength(DependencyObject d, object value)
		{
			CustomAxisTick tick = (CustomAxisTick)d;
			int line = (int)value;
			if (line < 0)
				line = 0;

			else if (line > 20)
				line = 20;

			return line;
		}
		
		#region --- Dependency properties ---

		public static readonly DependencyProperty AxisValueProperty =
			DependencyProperty.Register("AxisValue", typeof(double), typeof(CustomAxisTick),
			new PropertyMetadata(0.0, AxisValueChanged));


		[Description("Gets or sets value at axis. This is a dependency property.")]
		public double AxisValue
		{
			get { return (double)GetValue(AxisValueProperty); }
			set { SetValue(AxisValueProperty, value); }
		}

		public static readonly DependencyProperty LabelTextProperty =
			DependencyProperty.Register("LabelText", typeof(string), typeof(CustomAxisTick),
			new PropertyMetadata("- - -", LabelTextChanged));

		[Description("Gets or sets label text. This is a dependency property.")]
		public string LabelText
		{
			get { return (string)GetValue(LabelTextProperty); }
			set { SetValue(LabelTextProperty, value); }
		}

		/// <summary>
		/// The default is 5 while m_iLength starts at 10, so the shorter constructors seed
		/// LineLength from m_iLength to keep the two in step.
		/// </summary>
		public static readonly DependencyProperty LineLengthProperty =
			RegisterDependencyProperty<int, CustomAxisTick>("LineLength",
			(int)5,
			LengthChanged,
			CoerceLineLength,
			ValidateLineLength);

		[Description("Gets or sets the line length. This is a dependency property.")]
		public int LineLength
		{
			get { return (int)GetValue(LineLengthProperty); }
			set { SetValue(LineLengthProperty, value); }
		}


		public static readonly DependencyProperty VisibleProperty =
			DependencyProperty.Register("Visible", typeof(bool), typeof(CustomAxisTick),
			new PropertyMetadata(true, VisibleChanged));

		[Description("Gets or sets the visibility. This is a dependency property.")]
		public bool Visible
		{
			get { return (bool)GetValue(VisibleProperty); }
			set { SetValue(VisibleProperty, value); }
		}

		/// <summary>
		/// The default, Colors.White, matches the initial m_color, so a tick built without a color
		/// is white in both forms.
		/// </summary>
		public static readonly DependencyProperty ColorProperty =
			DependencyProperty.Register("Color", typeof(Color), typeof(CustomAxisTick),
			new PropertyMetadata(Colors.White, ColorChanged));

		[Description("Gets or sets the color. This is a dependency property.")]
		public Color Color
		{
			get { return (Color)GetValue(ColorProperty); }
			set { SetValue(ColorProperty, value); }
		}

		/// <summary>
		/// The default, TickAndGrid, sits in the property only. The m_style field starts at its
		/// enum default until a value is set.
		/// </summary>
		public static readonly DependencyProperty StyleProperty =
			DependencyProperty.Register("Style", typeof(CustomTickStyle), typeof(CustomAxisTick),
			new PropertyMetadata(CustomTickStyle.TickAndGrid, StyleChanged));

		[Description("Gets or sets the color. This is a dependency property.")]
		public CustomTickStyle Style
		{
			get { return (CustomTickStyle)GetValue(StyleProperty); }
			set { SetValue(StyleProperty, value); }
		}

		#endregion

		protected override Freezable CreateInstanceCore()
		{
			return new CustomAxisTick();
		}
	}
}
