/*
 * Holds the line style of a 3D chart's zoom box: pattern, pattern scale, antialiasing and color.
 * Each is a WPF dependency property whose change callback mirrors the new value into an internal
 * field, so the style can be read without going through the dependency-property system. The color
 * is kept in three forms: the WPF Color, its ColorRD conversion and that conversion's integer
 * value, all refreshed together by SetColor. The two render-side color fields are not serialized
 * and are rebuilt from the WPF color after deserialization. Freezable cloning copies the mirrored
 * fields alongside the dependency-property values.
 */
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;


namespace ElvaRo.WPF.BindableCharting
{
	[Serializable]
	[TypeConverter(typeof(global::ElvaRo.WPF.BindableCharting.TypeConverters.GeneralTypeConverter))]
	[Description("Line drawing parameters.")]
	public class LineStyle3DZoomBox : ChartNode
	{
		#region DependencyProperties

		/// <summary>Dependency property descriptor for Pattern property.</summary>
		public static readonly DependencyProperty PatternProperty = DependencyProperty.Register(nameof(Pattern), typeof(LinePattern), typeof(LineStyle3DZoomBox),
			new PropertyMetadata(LinePattern.Solid, PatternChanged));

		/// <summary>Dependency property descriptor for PatternScale property.</summary>
		public static readonly DependencyProperty PatternScaleProperty = RegisterDependencyProperty<int, LineStyle3DZoomBox>(nameof(PatternScale), 1, PatternScaleChanged,
			CoercePatternScale, ValidatePatternScale);

		/// <summary>Dependency property descriptor for AntiAliasing property.</summary>
		public static readonly DependencyProperty AntiAliasingProperty = DependencyProperty.Register(nameof(AntiAliasing), typeof(LineAntialias), typeof(LineStyle3DZoomBox),
			new PropertyMetadata(LineAntialias.None, AntiAliasingChanged));

		/// <summary>Dependency property descriptor for Color property.</summary>
		public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(nameof(Color), typeof(Color), typeof(LineStyle3DZoomBox),
			new PropertyMetadata(DefaultColors.SeriesForBlackBackground[0], ColorChanged));

		#endregion DependencyProperties

		#region Fields

		#region Properties

		/// <summary>
		/// The pattern and scale fields start at the same values as their dependency-property
		/// defaults (Solid and 1).
		/// </summary>
		internal LinePattern m_enumPattern = LinePattern.Solid;
		internal int m_iPatternScale = 1;
		internal LineAntialias m_enumAntiAliasing;
		/// <summary>
		/// Serialized WPF color; it is the only color form that survives serialization and is the
		/// source for rebuilding the other two.
		/// </summary>
		internal Color m_colorUI;
		/// <summary>
		/// Derived from m_colorUI by SetColor; its initializer supplies the zoom-rectangle color
		/// that the constructor reads.
		/// </summary>
		[NonSerialized]
		internal ColorRD m_color = DefaultColors.ZoomRectangle.ToColorRD();
		[NonSerialized]
		internal int m_colorInt = DefaultColors.ZoomRectangle.ToArgb();

		#endregion Properties

		#endregion Fields


		#region Constructors (2)

		public LineStyle3DZoomBox() : this(null) { }
		/// <summary>
		/// The constructor pushes the zoom-rectangle color through SetColor, then into
		/// ColorProperty, replacing that property's registered default of the first series color.
		/// </summary>
		public LineStyle3DZoomBox(IChartNode owner) : base(owner)
		{
			// Have to produce useful default values here because actual usage could be also outside of dependency property.
			this.SetColor(m_color.ToPlatColor());
			// This raises ColorChanged, but m_colorUI already equals the value, so the callback
			// returns without converting again.
			this.SetCurrentValue(ColorProperty, this.m_colorUI);
		}

		#endregion Constructors

		#region Other

		#region Methods (8)

		/// <summary>
		/// Sets all three color forms in one step so they never disagree.
		/// </summary>
		private void SetColor(Color color)
		{
			this.m_colorUI = color;
			this.m_color = m_colorUI.ToColorRD();
			this.m_colorInt = this.m_color.Color;
		}


		#region Overrides

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			// Restores m_color and m_colorInt, which were skipped during serialization, from the
			// deserialized m_colorUI.
			SetColor(m_colorUI);
		}

		public override string ToString()
		{
			return "";
		}

		#endregion Overrides

		/// <summary>
		/// Each change callback copies the new value into its field and skips the write when the
		/// field already holds that value.
		/// </summary>
		internal static void PatternChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var line = (LineStyle3DZoomBox)d;
			var value = (LinePattern)e.NewValue;

			if (line.m_enumPattern == value)
				return;

			line.m_enumPattern = value;
		}

		internal static void PatternScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var line = (LineStyle3DZoomBox)d;
			var value = (int)e.NewValue;

			if (line.m_iPatternScale == value)
				return;

			line.m_iPatternScale = value;
		}

		internal static void AntiAliasingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var line = (LineStyle3DZoomBox)d;
			var value = (LineAntialias)e.NewValue;

			if (line.m_enumAntiAliasing == value)
				return;

			line.m_enumAntiAliasing = value;
		}

		/// <summary>
		/// Compares against the WPF color, so a color equal to the current one does not repeat the
		/// conversion.
		/// </summary>
		internal static void ColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var line = (LineStyle3DZoomBox)d;

			var value = (Color)e.NewValue;

			if (line.m_colorUI == value)
				return;

			line.SetColor(value);
		}

		#endregion Methods

		#region Private

		/// <summary>
		/// Accepts only an int of at least 1. For example, 0 or a boxed long both return false.
		/// </summary>
		private static bool ValidatePatternScale(object scaleValue)
		{
			if (scaleValue is int)
			{
				var scale = (int)scaleValue;
				return scale >= 1;
			}
			else
				return false;
		}

		/// <summary>
		/// Raises any value below 1 to 1, so -3 becomes 1.
		/// </summary>
		internal static object CoercePatternScale(DependencyObject d, object value)
		{
			var newValue = (int)value;
			if (newValue < 1)
				newValue = 1;

			return newValue;
		}

		#endregion Private

		#endregion Other


		#region Properties (4)

		[Description("Gets and sets pattern of line. This is a dependency property.")]
		public LinePattern Pattern
		{
			get { return (LinePattern)GetValue(PatternProperty); }
			set { this.SetValue(PatternProperty, value); }
		}

		[Description("Gets and sets pattern scale. This is a dependency property.")]
		public int PatternScale
		{
			get { return (int)GetValue(PatternScaleProperty); }
			set { SetValue(PatternScaleProperty, value); }
		}

		[Description("Gets and sets anti-aliased line. This is a dependency property.")]
		public LineAntialias AntiAliasing
		{
			get { return (LineAntialias)GetValue(AntiAliasingProperty); }
			set { this.SetValue(AntiAliasingProperty, value); }
		}

		[Description("Gets and sets line color. This is a dependency property.")]
		public Color Color
		{
			get { return (Color)GetValue(ColorProperty); }
			set { this.SetValue(ColorProperty, value); }
		}

		#endregion Properties

		#region Overrides

		protected override Freezable CreateInstanceCore()
		{
			return new LineStyle3DZoomBox();
		}

		/// <summary>
		/// Copies only the private fields that the base class does not clone. The source is cast
		/// with as and assumed to be a LineStyle3DZoomBox.
		/// </summary>
		protected override void ClonePrivates(Freezable sourceFreezable)
		{
			base.ClonePrivates(sourceFreezable);

			var line = sourceFreezable as LineStyle3DZoomBox;

			this.m_color = line.m_color;
			this.m_enumAntiAliasing = line.m_enumAntiAliasing;
			this.m_enumPattern = line.m_enumPattern;
			this.m_iPatternScale = line.m_iPatternScale;
		}

		#endregion Overrides
	}
}
