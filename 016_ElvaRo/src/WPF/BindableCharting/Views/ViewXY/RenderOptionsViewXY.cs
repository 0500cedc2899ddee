using System;
using System.Windows;
using System.ComponentModel;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using ElvaRo.WPF.BindableCharting.SeriesXY;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
	/// <summary>
	/// Rendering settings for the XY view. Each setting is a dependency property mirrored in an
	/// internal field.
	/// </summary>
	[Serializable()]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("View rendering options.")]
	public class RenderOptionsViewXY : ChartNode
	{
		/// <summary>
		/// Dependency property for GDILineSeriesCompression.
		/// </summary>
		public static readonly DependencyProperty GDILineSeriesCompressionProperty = DependencyProperty.Register("GDILineSeriesCompression", typeof(bool),
			typeof(RenderOptionsViewXY), new PropertyMetadata(true, GDILineSeriesCompressionChanged));

		/// <summary>
		/// Dependency property for LineSeriesEnhancedAntiAliasing.
		/// </summary>
		public static readonly DependencyProperty LineSeriesEnhancedAntiAliasingProperty = DependencyProperty.Register("LineSeriesEnhancedAntiAliasing", typeof(EnhancedAntiAliasing),
			typeof(RenderOptionsViewXY), new PropertyMetadata(EnhancedAntiAliasing.Off, LineSeriesEnhancedAntiAliasingChanged));

		internal bool m_bGDIRendering = false;
		/// <summary>
		/// These mirrors start at the property metadata defaults. The change callbacks fire only
		/// when the value changes, so a mismatch would persist until then.
		/// </summary>
		internal bool m_bGDILineSeriesCompression = true;
		internal EnhancedAntiAliasing m_enhancedAA = EnhancedAntiAliasing.Off;

		/// <summary>
		/// Creates new instance of <see cref="RenderOptionsViewXY" />.
		/// </summary>
		public RenderOptionsViewXY()
		{
		}

		/// <summary>
		/// Creates new instance of <see cref="RenderOptionsViewXY" />.
		/// </summary>
		/// <param name="owner">Chart owner.</param>
		public RenderOptionsViewXY(IChartNode owner)
			: base(owner)
		{
		}

		/// <summary>
		/// Releases the managed and unmanaged resources associated with the ChartNode object.
		/// </summary>
		/// <param name="disposing">True to release managed resources too.</param>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		/// <summary>
		/// Returns an empty string.
		/// </summary>
		/// <returns>Empty string.</returns>
		public override string ToString()
		{
			return "";
		}

		internal static void GDILineSeriesCompressionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			RenderOptionsViewXY renderOptions = (RenderOptionsViewXY)d;
			bool gdilineSeriesCompression = (bool)e.NewValue;
			// An equal value is ignored, so re-setting the same compression causes no redraw.
			if (renderOptions.m_bGDILineSeriesCompression == gdilineSeriesCompression) return;
			renderOptions.m_bGDILineSeriesCompression = gdilineSeriesCompression;
			// A real change redraws the chart so the new compression setting is applied.
			renderOptions.InvalidateChart();
		}

		internal static void LineSeriesEnhancedAntiAliasingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			RenderOptionsViewXY renderOptions = (RenderOptionsViewXY)d;
			EnhancedAntiAliasing enhancedAA = (EnhancedAntiAliasing)e.NewValue;
			// Same guard as for compression: only a different anti-aliasing mode updates the field
			// and redraws.
			if (renderOptions.m_enhancedAA == enhancedAA) return;
			renderOptions.m_enhancedAA = enhancedAA;
			renderOptions.InvalidateChart();
		}

		/// <summary>
		/// Gets or sets if compress GDI line series data. This is a dependency property.
		/// </summary>
		[Description("Gets or sets if compress GDI line series data. This is a dependency property.")]
		public bool GDILineSeriesCompression
		{
			get
			{
				return (bool)GetValue(GDILineSeriesCompressionProperty);
			}

			set
			{
				SetValue(GDILineSeriesCompressionProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets line series enhanced anti-aliasing. This is a dependency property.
		/// </summary>
		[Description("Gets or sets line series enhanced anti-aliasing. This is a dependency property.")]
		public EnhancedAntiAliasing LineSeriesEnhancedAntiAliasing
		{
			get
			{
				return (EnhancedAntiAliasing)GetValue(LineSeriesEnhancedAntiAliasingProperty);
			}

			set
			{
				SetValue(LineSeriesEnhancedAntiAliasingProperty, value);
			}
		}

		/// <summary>
		/// Freezable requires this for cloning. The new instance starts with the field defaults
		/// above.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new RenderOptionsViewXY();
		}
	}
}
