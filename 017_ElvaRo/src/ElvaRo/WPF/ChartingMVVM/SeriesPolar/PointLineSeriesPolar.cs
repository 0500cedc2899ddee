/*
 * Polar point-line series that adds a closed-line option, units and palette format texts, and an
 * event that lets subscribers recolour and reshape the line's points before drawing. The property
 * callbacks copy values into m_ fields and invalidate the chart.
 * MakeCustomLinePointColorAndShaping converts the screen points to DPI-independent units, raises
 * CustomLinePointColoringAndShaping, and writes the handler's coordinates and colours back. muegk
 * removes a disposed series from the polar view's line series list.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace ElvaRo.WPF.ChartingMVVM.SeriesPolar
{
	using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
	/// <summary>
	/// Point line series for polar chart.
	/// </summary>
	[Serializable]
	[Description("Point line series for polar chart.")]
	public class PointLineSeriesPolar : SeriesBasePolar
	{
		public PointLineSeriesPolar()
		{
			Construct();
		}

		public PointLineSeriesPolar(Views.ViewPolar.ViewPolar owner, Axes.AxisPolar axisPolar)
			: base(owner, axisPolar)
		{
			Construct();
		}

		/// <summary>
		/// Gets or sets whether series is drawn as closed polyline, i.e. line is drawn from last point to first.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets whether series is drawn as closed polyline, i.e. line is drawn from last point to first. This is a dependency property.")]
		public bool ClosedLine
		{
			get
			{
				return (bool)this.GetValue(ClosedLineProperty);
			}
			set
			{
				this.SetValue(ClosedLineProperty, value);
			}
		}

		/// <summary>
		/// Registered with plain DependencyProperty.Register. Its default of false matches
		/// m_bClosedLine.
		/// </summary>
		public static readonly DependencyProperty ClosedLineProperty
				= DependencyProperty.Register(global::jjkxj.mudtt(59166), typeof(bool), typeof(PointLineSeriesPolar),
				new PropertyMetadata((object)false, new PropertyChangedCallback(OnClosedLineChanged)));

		internal bool m_bClosedLine = false;

		/// <summary>
		/// Equal values are skipped. A change invalidates with flag 32, as the intensity grid's
		/// range callbacks do.
		/// </summary>
		internal static void OnClosedLineChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PointLineSeriesPolar polarLine = (PointLineSeriesPolar)d;
			bool value = (bool)e.NewValue;
			if (polarLine.m_bClosedLine == value) return;
			polarLine.m_bClosedLine = value;
			polarLine.InvalidateChart(32u, null);
		}

		#region Custom line coloring and shaping

		/// <summary>
		/// The delegate to use for handlers that receive the 
		/// CustomLinePointColoringAndShaping event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the CustomLinePointColoringAndShaping event.")]
		public delegate void CustomLinePointColoringAndShapingEventHandler(object sender, CustomLinePointColoringAndShapingPolarEventArgs e);

		/// <summary>
		/// Custom line coloring and shaping.
		/// </summary>
		[Description("Custom line coloring and shaping.")]
		[field: NonSerialized]
		public event CustomLinePointColoringAndShapingEventHandler CustomLinePointColoringAndShaping;

		/// <summary>
		/// True when at least one handler is attached to CustomLinePointColoringAndShaping.
		/// </summary>
		protected override bool IsCustomLinePointColorsAndShapingSubscribedTo()
		{
			return CustomLinePointColoringAndShaping != null;
		}

		#endregion

		#region Custom points coloring and shaping implementation

		internal override void muegk(ChartNode node)
		{
			// Each link of the owner chain is checked before the list is touched, so a detached
			// series is left alone.
			if (m_bIsDisposedByOwner && m_owner != null &&
				m_owner.Chart != null && m_owner.Chart.m_viewPolar.m_listPolarLineSeries != null)
			{
				m_owner.Chart.m_viewPolar.m_listPolarLineSeries.Remove((PointLineSeriesPolar)node);
			}
		}

		/// <summary>
		/// Returns null and leaves points untouched when there are no points or no handler.
		/// Otherwise it returns the handler's colour array and may replace the points array.
		/// </summary>
		internal override int[] MakeCustomLinePointColorAndShaping(ref ElvaRo.RenderingDefinitions.PointFloat[] points, bool canModifyCoords, bool canModifyColors, ref int[] dataPointIndices)
		{
			int[] colors = null;
			if (points != null && points.Length != 0)
			{
				if (CustomLinePointColoringAndShaping != null)
				{
					int count = points.Length;
					colors = new int[count];
					PointFloat[] coords = new PointFloat[count];
					// The factors stay 1 without a chart, so coordinates pass through unscaled.
					// Otherwise pixels are divided by the DpiHelper factors for the handler and
					// multiplied back afterwards. For example, x of 150 at factor 1.5 reaches the
					// handler as 100.
					float dpiXFactor = 1f;
					float dpiYFactor = 1f;
					if (m_chart != null)
					{
						dpiXFactor = DpiHelper.DpiXFactor;
						dpiYFactor = DpiHelper.DpiYFactor;
					}
					for (int i = 0; i < count; i++)
					{
						coords[i].X = points[i].X / dpiXFactor;
						coords[i].Y = points[i].Y / dpiYFactor;
						// Every point starts with LineStyle.m_iColor, so a handler that changes no
						// colours gets a uniform line.
						colors[i] = LineStyle.m_iColor;
					}
					CustomLinePointColoringAndShapingPolarEventArgs custLinePointCologingAndShaping
					= new CustomLinePointColoringAndShapingPolarEventArgs();
					custLinePointCologingAndShaping.CanModifyColors = canModifyColors;
					custLinePointCologingAndShaping.CanModifyCoords = canModifyCoords;
					custLinePointCologingAndShaping.Colors = colors;
					custLinePointCologingAndShaping.Coords = coords;
					custLinePointCologingAndShaping.Series = this;
					// HasDataPointIndices tells the handler whether DataPointIndices was supplied.
					custLinePointCologingAndShaping.DataPointIndices = dataPointIndices;
					custLinePointCologingAndShaping.HasDataPointIndices = dataPointIndices != null;
					CustomLinePointColoringAndShaping.Invoke(this, custLinePointCologingAndShaping);
					// The handler may replace Coords with an array of another length. In that case
					// points is reallocated to that length, so callers must use the returned
					// array's length.
					coords = custLinePointCologingAndShaping.Coords;
					colors = custLinePointCologingAndShaping.Colors;
					int newCount = coords.Length;
					if (count != newCount)
					{
						points = new ElvaRo.RenderingDefinitions.PointFloat[newCount];
					}
					for (int i = 0; i < newCount; i++)
					{
						points[i].X = coords[i].X * dpiXFactor;
						points[i].Y = coords[i].Y * dpiYFactor;
					}
					// The colours come back as the handler left them, one per point unless the
					// handler resized the array.
					return colors;
				}
			}
			return null;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		#endregion Custom points coloring and shaping implementation

		public override string ToString()
		{
			return "";
		}

		protected override Freezable CreateInstanceCore()
		{
			return new PointLineSeriesPolar();
		}

		public static readonly DependencyProperty UnitsTextProperty
			= DependencyProperty.Register(global::jjkxj.mudtt(59362), typeof(string), typeof(PointLineSeriesPolar), new PropertyMetadata((object)null, new PropertyChangedCallback(OnUnitsTextChanged)));

		/// <summary>
		/// Equal values are skipped; a change goes to m_strUnitsText and invalidates with flag 0.
		/// </summary>
		internal static void OnUnitsTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PointLineSeriesPolar polarLine = (PointLineSeriesPolar)d;
			string value = (string)e.NewValue;
			if (polarLine.m_strUnitsText == value) return;
			polarLine.m_strUnitsText = value;
			polarLine.InvalidateChart(0u, null);
		}

		/// <summary>
		/// Gets or sets Palette value units texts.
		/// </summary>
		[Description("Gets or sets Palette value units texts.")]
		public string UnitsText
		{
			get
			{
				return (string)GetValue(UnitsTextProperty);
			}
			set
			{
				SetValue(UnitsTextProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets Palette value LegendBox format string.
		/// </summary>
		[Description("Palette value LegendBox format string.")]
		public string PaletteValueFormat
		{
			get
			{
				return (string)GetValue(PaletteValueFormatProperty);
			}
			set
			{
				SetValue(PaletteValueFormatProperty, value);
			}
		}

		public static readonly DependencyProperty PaletteValueFormatProperty
			= DependencyProperty.Register(global::jjkxj.mudtt(59463), typeof(string), typeof(PointLineSeriesPolar), new PropertyMetadata((object)null, new PropertyChangedCallback(OnPaletteValueFormatChanged)));

		/// <summary>
		/// Writes m_strLegendBoxValuesFormat and invalidates with flag 0, but only when the value
		/// changes.
		/// </summary>
		internal static void OnPaletteValueFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PointLineSeriesPolar polarLine = (PointLineSeriesPolar)d;
			string value = (string)e.NewValue;
			if (polarLine.m_strLegendBoxValuesFormat == value) return;
			polarLine.m_strLegendBoxValuesFormat = value;
			polarLine.InvalidateChart(0u, null);
		}
	}
}
