using System;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Runtime.Serialization;
using ElvaRo.RenderingDefinitions;


namespace ElvaRo.WPF.BindableCharting.EventMarkers
{

	/// <summary>
	/// Keeps each colour twice: a WPF Color for the properties and a ColorRD for rendering, kept in
	/// step by SetColor, SetGradientColor and OnDeserialized.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(ElvaRo.WPF.BindableCharting.TypeConverters.GeneralTypeConverter))]
	[Description("Fill class that can be applied to a rectangle.")]
	public class EventMarkerFill : ChartNode
	{
		// *** DEPENDENCY PROPERTIES ***

		#region Style
		[Description("Gets or sets fill style. This is a dependency property.")]
		[DefaultValue(RectFillStyle.ColorOnly)]
		public RectFillStyle Style
		{
			get
			{
				return (RectFillStyle)GetValue(StyleProperty);
			}
			set
			{
				SetValue(StyleProperty, value);
			}
		}

		public static readonly System.Windows.DependencyProperty StyleProperty = System.Windows.DependencyProperty.Register("Style", typeof(RectFillStyle), typeof(EventMarkerFill), new System.Windows.PropertyMetadata(RectFillStyle.ColorOnly, new System.Windows.PropertyChangedCallback(OnStyleChanged)));

		internal static void OnStyleChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			EventMarkerFill obj = (EventMarkerFill)d;
			RectFillStyle val = (RectFillStyle)e.NewValue;
			if (obj.m_enumStyle == val)
				return;
			obj.m_enumStyle = val;
			obj.InvalidateChart();
		}
		#endregion

		#region Color
		[Description("Gets or sets fill color. This is a dependency property.")]
		[DefaultValue(typeof(System.Windows.Media.Color), "White")]
		public System.Windows.Media.Color Color
		{
			get
			{
				return (System.Windows.Media.Color)GetValue(ColorProperty);
			}
			set
			{
				SetValue(ColorProperty, value);
			}
		}

		public static readonly System.Windows.DependencyProperty ColorProperty = System.Windows.DependencyProperty.Register("Color", typeof(System.Windows.Media.Color), typeof(EventMarkerFill), new System.Windows.PropertyMetadata(System.Windows.Media.Colors.White, new System.Windows.PropertyChangedCallback(OnColorChanged)));

		internal static void OnColorChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			EventMarkerFill obj = (EventMarkerFill)d;
			System.Windows.Media.Color val = (System.Windows.Media.Color)e.NewValue;
			// Only the UI colour is compared; the render colour is derived from it inside
			// SetColor.
			if (obj.m_colorUI == val)
				return;
			obj.SetColor(val);
			obj.InvalidateChart();
		}
		#endregion

		#region GradientColor
		[Description("Gets or sets gradient color. This is a dependency property.")]
		public System.Windows.Media.Color GradientColor
		{
			get
			{
				return (System.Windows.Media.Color)GetValue(GradientColorProperty);
			}
			set
			{
				SetValue(GradientColorProperty, value);
			}
		}

		public static readonly System.Windows.DependencyProperty GradientColorProperty = System.Windows.DependencyProperty.Register("GradientColor", typeof(System.Windows.Media.Color), typeof(EventMarkerFill), new System.Windows.PropertyMetadata(System.Windows.Media.Color.FromArgb(255, 140, 140, 140), new System.Windows.PropertyChangedCallback(OnGradientColorChanged)));

		internal static void OnGradientColorChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			EventMarkerFill obj = (EventMarkerFill)d;
			System.Windows.Media.Color val = (System.Windows.Media.Color)e.NewValue;
			if (obj.m_colorGradientUI == val)
				return;
			obj.SetGradientColor(val);
			obj.InvalidateChart();
		}
		#endregion

		#region GradientDirection
		[Description("Gets or sets gradient direction. This is a dependency property.")]
		[DefaultValue(Direction.None)]
		public Direction GradientDirection
		{
			get
			{
				return (Direction)GetValue(GradientDirectionProperty);
			}
			set
			{
				SetValue(GradientDirectionProperty, value);
			}
		}

		public static readonly System.Windows.DependencyProperty GradientDirectionProperty = System.Windows.DependencyProperty.Register("GradientDirection", typeof(Direction), typeof(EventMarkerFill), new System.Windows.PropertyMetadata(Direction.None, new System.Windows.PropertyChangedCallback(OnGradientDirectionChanged)));

		internal static void OnGradientDirectionChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			EventMarkerFill obj = (EventMarkerFill)d;
			Direction val = (Direction)e.NewValue;
			if (obj.m_enumGradientDirection == val)
				return;
			obj.m_enumGradientDirection = val;
			obj.InvalidateChart();
		}
		#endregion

		#region GradientFill
		[Description("Gets or sets gradient type. This is a dependency property.")]
		[DefaultValue(ElvaRo.WPF.BindableCharting.GradientFill.Linear)]
		public GradientFill GradientFill
		{
			get
			{
				return (GradientFill)GetValue(GradientFillProperty);
			}
			set
			{
				SetValue(GradientFillProperty, value);
			}
		}

		public static readonly System.Windows.DependencyProperty GradientFillProperty = System.Windows.DependencyProperty.Register("GradientFill", typeof(GradientFill), typeof(EventMarkerFill), new System.Windows.PropertyMetadata(ElvaRo.WPF.BindableCharting.GradientFill.Linear, new System.Windows.PropertyChangedCallback(OnGradientFillChanged)));

		internal static void OnGradientFillChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			EventMarkerFill obj = (EventMarkerFill)d;
			GradientFill val = (GradientFill)e.NewValue;
			if (obj.m_enumGradientFillType == val)
				return;
			obj.m_enumGradientFillType = val;
			obj.InvalidateChart();
		}
		#endregion

		#region Bitmap
		[Description("Gets or sets bitmap fill options. This is a dependency property.")]
		public BitmapFill Bitmap
		{
			get
			{
				return (BitmapFill)GetValue(BitmapProperty);
			}
			set
			{
				SetValue(BitmapProperty, value);
			}
		}

		public static readonly DependencyProperty BitmapProperty = DependencyProperty.Register("Bitmap",
			typeof(BitmapFill), typeof(EventMarkerFill),
			new PropertyMetadata(null, new PropertyChangedCallback(OnBitmapChanged)));

		internal static void OnBitmapChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			EventMarkerFill line = (EventMarkerFill)d;
			BitmapFill val = (BitmapFill)e.NewValue;
			// Comparison is by reference; the same BitmapFill instance causes no redraw.
			if (line.m_bitmapFill == val)
			{
				return;
			}
			line.SetBitmapFill(val);
			line.InvalidateChart();
		}
		#endregion
		// *** END OF DEPENDENCY PROPERTIES ***

		internal RectFillStyle m_enumStyle =	RectFillStyle.ColorOnly;
		/// <summary>
		/// The render colours are not serialized and are rebuilt from the UI colours after loading.
		/// </summary>
		[NonSerialized]
		internal ColorRD m_color = ColorRD.White;
		internal Direction m_enumGradientDirection;
		[NonSerialized]
		internal ColorRD m_colorGradient = ColorRD.FromArgb(255, 140, 140, 140);
		internal GradientFill m_enumGradientFillType =	ElvaRo.WPF.BindableCharting.GradientFill.Linear;
		internal BitmapFill m_bitmapFill;
		private System.Windows.Media.Color m_colorUI;
		private System.Windows.Media.Color m_colorGradientUI;

		public EventMarkerFill()
			: this(null)
		{
		}

		public EventMarkerFill(IChartNode owner)
			: base(owner)
		{
			Construct();
		}

		protected virtual void Construct()
		{
			CreateBitmapFill();
			// The UI colours are derived from the render defaults so both forms start equal.
			ChartTools.SetColorRD(ref m_color, m_color, ref m_colorUI);
			ChartTools.SetColorRD(ref m_colorGradient, m_colorGradient, ref m_colorGradientUI);
			SetCurrentValue(BitmapProperty, m_bitmapFill);
			SetCurrentValue(ColorProperty, m_colorUI);
			SetCurrentValue(GradientColorProperty, m_colorGradientUI);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && m_bitmapFill != null)
			{
				m_bitmapFill.Dispose();
			}
			m_bitmapFill = null;
			base.Dispose(disposing);
		}

		protected virtual void CreateBitmapFill()
		{
			if (m_bitmapFill != null)
			{
				m_bitmapFill.Dispose();
			}
			m_bitmapFill = new BitmapFill(this);
			SetCurrentValue(BitmapProperty, m_bitmapFill);
		}

		/// <summary>
		/// Returns null for a null source. The copy takes colours, style, fill type, gradient
		/// direction and bitmap.
		/// </summary>
		internal static EventMarkerFill Clone(EventMarkerFill source, bool copyFlag)
		{
			if (source == null)
			{
				return null;
			}
			// The new fill shares the source's owner, so it is attached to the same parent.
			EventMarkerFill evdFill = new EventMarkerFill(source.m_owner as IChartNode);
			if (source.m_bitmapFill != null)
			{
				evdFill.m_bitmapFill = BitmapFill.Clone(source.m_bitmapFill, copyFlag);
			}
			ChartTools.SetColorRD(ref evdFill.m_color, source.m_color, ref evdFill.m_colorUI);
			// The gradient render colour is rebuilt from the source's UI colour rather than
			// copied.
			ChartTools.SetColorRD(ref evdFill.m_colorGradient, ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(source.m_colorGradientUI), ref evdFill.m_colorGradientUI);
			evdFill.m_enumGradientFillType = source.m_enumGradientFillType;
			evdFill.m_enumGradientDirection = source.m_enumGradientDirection;
			evdFill.m_enumStyle = source.m_enumStyle;
			evdFill.SetCurrentValue(BitmapProperty, evdFill.m_bitmapFill);
			evdFill.SetCurrentValue(ColorProperty, evdFill.m_colorUI);
			evdFill.SetCurrentValue(GradientColorProperty, evdFill.m_colorGradientUI);
			evdFill.SetCurrentValue(GradientDirectionProperty, evdFill.m_enumGradientDirection);
			evdFill.SetCurrentValue(GradientFillProperty, evdFill.m_enumGradientFillType);
			evdFill.SetCurrentValue(StyleProperty, evdFill.m_enumStyle);
			return evdFill;
		}

		/// <summary>
		/// Replacing disposes the old bitmap fill unless it is the same instance; assigning null
		/// creates a fresh default.
		/// </summary>
		private void SetBitmapFill(BitmapFill bitmapFill)
		{
			if (m_bitmapFill != null && m_bitmapFill != bitmapFill)
			{
				m_bitmapFill.Dispose();
			}
			m_bitmapFill = bitmapFill;
			if (m_bitmapFill != null)
			{
				m_bitmapFill.SetSubNodeOwners(this);
				return;
			}
			CreateBitmapFill();
		}

		private void SetColor(System.Windows.Media.Color color)
		{
			m_colorUI = color;
			m_color = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorUI);
		}

		private void SetGradientColor(System.Windows.Media.Color color)
		{
			m_colorGradientUI = color;
			m_colorGradient = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorGradientUI);
		}

		internal override bool SetSubNodeOwners(IChartNodeInt owner)
		{
			bool changed = base.SetSubNodeOwners(owner);
			if (m_bitmapFill != null)
			{
				changed |= m_bitmapFill.SetSubNodeOwners(this);
			}
			return changed;
		}

		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			m_color = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorUI);
			m_colorGradient = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorGradientUI);
		}

		/// <summary>
		/// Needed by Freezable so clones and frozen copies are built as EventMarkerFill.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new EventMarkerFill();
		}
	}
}
