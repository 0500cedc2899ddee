using ElvaRo.WinForms.Charting.TypeConverters;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows;
using System;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.Axes
{
	// The WinForms tick colour is a System.Drawing.Color, as in the other styles (LineStyle, GridOptions) and their callers (the trading chart).
	using Color = System.Drawing.Color;
	/// <summary>
	/// Tick appearance for an axis. Each dependency property has a cached field that only its
	/// changed callback updates. The callbacks call amxoy only when the new value differs from that
	/// field.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Axis tick style class.")]
	public class AxisTickStyle : ChartNode
	{
		// Draw state that the chart reads under these names; the comments give the descriptive names.
		// The chart's code names the tick's engine colour both natja (LanneRen.ColorTheme, LightningChart.Axis3D/XAxisDrawing) and m_colorRD (LanneRen.ApplyTheme):
		// one field, m_colorRD, which SetColor keeps in step with m_colorUI; natja hands out a reference to it.
		internal ref ElvaRo.RenderingDefinitions.ColorRD natja => ref m_colorRD;
		/// <summary>
		/// Default constructor.
		/// </summary>
		public AxisTickStyle() : this(null)
		{
		}

		#region Public properties

		#region DP LineLength

		/// <summary>
		/// DependencyProperty for the LineLength property.
		/// </summary>
		public static readonly DependencyProperty LineLengthProperty =
			ChartNode.RegisterDependencyProperty<Int32, AxisTickStyle>("LineLength",
			5,
			new PropertyChangedCallback(OnLineLengthChanged),
			new ChartNode.CoerceValueDelegate(CoerceLineLength),
			new ValidateValueCallback(ValidateLineLength));

		/// <summary>
		/// Gets or sets line length.
		/// This is a dependency property.
		/// </summary>
		[DefaultValue(5)]
		[Description("Gets or sets line length. This is a dependency property.")]
		public Int32 LineLength
		{
			get
			{
				return (Int32)GetValue(LineLengthProperty);
			}

			set
			{
				SetValue(LineLengthProperty, value);
			}
		}
		#endregion

		#region DP Visible

		/// <summary>
		/// DependencyProperty for the Visible property.
		/// </summary>
		public static readonly DependencyProperty VisibleProperty =
			DependencyProperty.Register("Visible",
			typeof(Boolean),
			typeof(AxisTickStyle),
			new PropertyMetadata(true, new PropertyChangedCallback(OnVisibleChanged)));

		/// <summary>
		/// Gets or sets division ticks visibility.
		/// This is a dependency property.
		/// </summary>
		[DefaultValue(true)]
		[Description("Gets or sets division ticks visibility. This is a dependency property.")]
		public Boolean Visible
		{
			get
			{
				return (Boolean)GetValue(VisibleProperty);
			}

			set
			{
				SetValue(VisibleProperty, value);
			}
		}
		#endregion

		#region DP Alignment

		/// <summary>
		/// DependencyProperty for the Alignment property.
		/// </summary>
		public static readonly DependencyProperty AlignmentProperty =
			DependencyProperty.Register("Alignment",
			typeof(Alignment),
			typeof(AxisTickStyle),
			new PropertyMetadata(Alignment.Near, new PropertyChangedCallback(OnAlignmentChanged)));

		/// <summary>
		/// Gets or sets alignment.
		/// This is a dependency property.
		/// </summary>
		[DefaultValue(Alignment.Near)]
		[Description("Gets or sets alignment. This is a dependency property.")]
		public Alignment Alignment
		{
			get
			{
				return (Alignment)GetValue(AlignmentProperty);
			}

			set
			{
				SetValue(AlignmentProperty, value);
			}
		}
		#endregion

		#region DP Color

		/// <summary>
		/// DependencyProperty for the Color property.
		/// </summary>
		public static readonly DependencyProperty ColorProperty =
			DependencyProperty.Register("Color",
			typeof(Color),
			typeof(AxisTickStyle),
			new PropertyMetadata(Color.White, new PropertyChangedCallback(OnColorChanged)));

		/// <summary>
		/// Gets or sets line color.
		/// This is a dependency property.
		/// </summary>
		[DefaultValue(typeof(Color), "White")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Gets or sets line color. This is a dependency property.")]
		public Color Color
		{
			get
			{
				return (Color)GetValue(ColorProperty);
			}

			set
			{
				SetValue(ColorProperty, value);
			}
		}
		#endregion
		#endregion

		#region Protected Voids


		#endregion

		#region Constructors and Dispose

		/// <summary>
		/// Constructor.
		/// </summary>
		public AxisTickStyle(IChartNode owner) : base(owner)
		{
			Construct();
		}

		/// <summary>
		/// Implementation for IDisposable.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Drops the axis reference before the base class disposes.
			m_owningAxis = null;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Any construct code outside constructors should be done here.
		/// </summary>
		protected virtual void Construct()
		{
			// The cached fields are set before the SetCurrentValue calls. Any changed callback
			// those calls raise then finds an equal field and returns without calling amxoy.
			m_iLineLength = 5;
			m_enumAlignment = Alignment.Near;
			SetColor(ChartExtensions.ToColor(ElvaRo.RenderingDefinitions.ColorRD.White));
			SetCurrentValue(LineLengthProperty, m_iLineLength);
			SetCurrentValue(AlignmentProperty, m_enumAlignment);
			SetCurrentValue(ColorProperty, m_colorUI);
		}
		#endregion

		#region Color color

		/// <summary>
		/// Color.
		/// </summary>
		[NonSerialized]
		internal ElvaRo.RenderingDefinitions.ColorRD m_colorRD = ElvaRo.RenderingDefinitions.ColorRD.White;

		internal Color m_colorUI;
		/// <summary>
		/// Only this method writes the two colour fields, so m_colorRD is always derived from
		/// m_colorUI.
		/// </summary>
		private void SetColor(Color color)
		{
			m_colorUI = color;
			m_colorRD = ChartExtensions.ColorToRD(m_colorUI);
		}
		#endregion

		#region OnDeserialized
		/// <summary>
		/// OnDeserialized.
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized]
		protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			// m_colorRD is not serialized, so it is rebuilt here from the deserialized m_colorUI.
			SetColor(m_colorUI);
		}
		#endregion

		#region Event handlers

		internal static void OnLineLengthChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			AxisTickStyle tickStyle = (AxisTickStyle)obj;
			Int32 newValue = (Int32)args.NewValue;
			// An equal value leaves the field untouched and skips amxoy, the same rule the other
			// changed callbacks follow.
			if (tickStyle.m_iLineLength == newValue)
				return;

			tickStyle.m_iLineLength = newValue;
			tickStyle.InvalidateChart(0, null);
		}

		internal static void OnVisibleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			AxisTickStyle tickStyle = (AxisTickStyle)obj;
			Boolean newValue = (Boolean)args.NewValue;
			if (tickStyle.m_bVisible == newValue)
				return;

			tickStyle.m_bVisible = newValue;
			tickStyle.InvalidateChart(0, null);
		}

		internal static void OnAlignmentChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			AxisTickStyle tickStyle = (AxisTickStyle)obj;
			Alignment newValue = (Alignment)args.NewValue;
			if (tickStyle.m_enumAlignment == newValue)
				return;

			tickStyle.m_enumAlignment = newValue;
			tickStyle.InvalidateChart(0, null);
		}

		internal static void OnColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			AxisTickStyle tickStyle = (AxisTickStyle)obj;
			Color newValue = (Color)args.NewValue;
			if (tickStyle.m_colorUI == newValue)
				return;

			tickStyle.SetColor(newValue);
			tickStyle.InvalidateChart(0, null);
		}

		private static Boolean ValidateLineLength(Object value)
		{
			Int32 length = (Int32)value;
			// Zero is a valid length; only negative lengths fail.
			return (0 <= length);
		}

		internal static Object CoerceLineLength(DependencyObject obj, Object value)
		{
			AxisTickStyle tickStyle = (AxisTickStyle)obj;
			Int32 length = (Int32)value;
			// Clamps negatives to zero, so -3 becomes 0.
			if (length < 0)
				length = 0;
			return length;
		}
		#endregion

		#region Fields

		internal const String m_sDescription = "Axis tick style";

		/// <summary>
		/// These initial values must match the dependency property defaults of 5, true and Near, so
		/// change both together.
		/// </summary>
		internal Int32 m_iLineLength = 5;
		internal Boolean m_bVisible = true;
		internal Alignment m_enumAlignment = Alignment.Near;

		/// <summary>
		/// Reference to AxisBase.
		/// </summary>
		[NonSerialized]
		internal AxisBase m_owningAxis = null;
		#endregion

		/// <summary>
		/// ToString.
		/// </summary>
		public override string ToString()
		{
			// Returns an empty string, never null.
			return "";
		}
	}
}
