using System;
using System.Windows;
using System.ComponentModel;
using ElvaRo.WPF.BindableCharting.TypeConverters;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
	[Serializable()]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Border rendered around graph area.")]
	public class ThinBorderXY : ThinBorder
	{
		/// <summary>
		/// Dependency property for RenderBehindSeries.
		/// </summary>
		public static readonly DependencyProperty RenderBehindSeriesProperty = DependencyProperty.Register("RenderBehindSeries", typeof(bool),
			typeof(ThinBorderXY), new PropertyMetadata(false, RenderBehindSeriesChanged));

		/// <summary>
		/// Mirrors RenderBehindSeries. It starts false to match the metadata default, which the
		/// change callback relies on.
		/// </summary>
		internal bool m_RenderBehindSeries = false;

		internal override bool RenderBehindSeriesEnabled()
		{
			return m_RenderBehindSeries;
		}

		/// <summary>
		/// Initializes a new instance of ThinBorderXY.
		/// </summary>
		public ThinBorderXY() : base()
		{
		}

		/// <summary>
		/// Initializes a new instance of ThinBorderXY.
		/// </summary>
		/// <param name="Owner">Chart node owner.</param>
		public ThinBorderXY(IChartNode Owner)
			: base(Owner, true)
		{
		}

		/// <summary>
		/// The field is set before the property, so the change callback sees them equal and skips
		/// InvalidateChart. SetCurrentValue leaves any binding in place.
		/// </summary>
		internal void SetRenderBehindSeries(bool Render)
		{
			m_RenderBehindSeries = Render;
			SetCurrentValue(RenderBehindSeriesProperty, Render);
		}

		internal static void RenderBehindSeriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			bool render = (bool)e.NewValue;
			ThinBorderXY border = (ThinBorderXY)d;
			// Returns early when the field already holds the value, as after
			// SetRenderBehindSeries.
			if (border.RenderBehindSeriesEnabled() == render) return;
			border.m_RenderBehindSeries = render;
			border.InvalidateChart();
		}

		/// <summary>
		/// Gets or sets  RenderBehindSeries Values ViewXY. This is a dependency property.
		/// </summary>
		[Category("Chart")]
		[Description("Gets or sets  RenderBehindSeries Values ViewXY. This is a dependency property.")]
		public bool RenderBehindSeries
		{
			get
			{
				return (bool)GetValue(RenderBehindSeriesProperty);
			}

			set
			{
				SetValue(RenderBehindSeriesProperty, value);
			}
		}
	}
}
