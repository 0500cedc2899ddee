/*
 * Polar point-line series that lets subscribers recolour and move line points before drawing.
 * MakeCustomLinePointColorAndShaping turns pixel coordinates into device-independent units and
 * fills each colour with the line style's cached colour. It then raises the event and writes the
 * coordinates back in pixels, returning the colours. The event's add and remove use a
 * compare-exchange loop, so concurrent subscriptions are not lost. ClosedLine joins the last point
 * back to the first.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Views.ViewPolar;
using System;
using System.ComponentModel;
using System.Threading;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
namespace ElvaRo.WPF.Charting.SeriesPolar
{
	[Serializable]
	[Description("Point line series for polar chart.")]
	public class PointLineSeriesPolar : SeriesBasePolar
	{
		[Description("The delegate to use for handlers that receive the CustomLinePointColoringAndShaping event.")]
		public delegate void CustomLinePointColoringAndShapingEventHandler(object sender, CustomLinePointColoringAndShapingPolarEventArgs e);
		internal bool m_bClosedLine;
		[NonSerialized]
		private CustomLinePointColoringAndShapingEventHandler m_customLinePointColoringAndShaping;
		[Description("Custom line coloring and shaping.")]
		public event CustomLinePointColoringAndShapingEventHandler CustomLinePointColoringAndShaping
		{
			add
			{
				// Retries Combine until no other thread replaced the delegate between the read and
				// the exchange.
				CustomLinePointColoringAndShapingEventHandler customLinePointColoringAndShapingEventHandler = this.m_customLinePointColoringAndShaping;
				CustomLinePointColoringAndShapingEventHandler customLinePointColoringAndShapingEventHandler2;
				do
				{
					customLinePointColoringAndShapingEventHandler2 = customLinePointColoringAndShapingEventHandler;
					CustomLinePointColoringAndShapingEventHandler value2 = (CustomLinePointColoringAndShapingEventHandler)Delegate.Combine(customLinePointColoringAndShapingEventHandler2, value);
					customLinePointColoringAndShapingEventHandler = Interlocked.CompareExchange<CustomLinePointColoringAndShapingEventHandler>(ref this.m_customLinePointColoringAndShaping, value2, customLinePointColoringAndShapingEventHandler2);
				}
				while (customLinePointColoringAndShapingEventHandler != customLinePointColoringAndShapingEventHandler2);
			}
			remove
			{
				// Same retry loop as add, using Delegate.Remove.
				CustomLinePointColoringAndShapingEventHandler customLinePointColoringAndShapingEventHandler = this.m_customLinePointColoringAndShaping;
				CustomLinePointColoringAndShapingEventHandler customLinePointColoringAndShapingEventHandler2;
				do
				{
					customLinePointColoringAndShapingEventHandler2 = customLinePointColoringAndShapingEventHandler;
					CustomLinePointColoringAndShapingEventHandler value2 = (CustomLinePointColoringAndShapingEventHandler)Delegate.Remove(customLinePointColoringAndShapingEventHandler2, value);
					customLinePointColoringAndShapingEventHandler = Interlocked.CompareExchange<CustomLinePointColoringAndShapingEventHandler>(ref this.m_customLinePointColoringAndShaping, value2, customLinePointColoringAndShapingEventHandler2);
				}
				while (customLinePointColoringAndShapingEventHandler != customLinePointColoringAndShapingEventHandler2);
			}
		}
		public PointLineSeriesPolar()
		{
			Construct();
		}
		public PointLineSeriesPolar(ViewPolar owner, AxisPolar axisPolar)
			: base(owner, axisPolar)
		{
			Construct();
		}
		protected override bool IsCustomLinePointColorsAndShapingSubscribedTo()
		{
			return m_customLinePointColoringAndShaping != null;
		}
		/// <summary>
		/// Returns null for null or empty points or when there are no handlers, and otherwise the
		/// colour array left by the handlers. Handlers see coordinates divided by the DPI factors.
		/// With a factor of 1.5, pixel X 150 reaches them as 100, and a returned 100 is written
		/// back as 150.
		/// </summary>
		internal override int[] MakeCustomLinePointColorAndShaping(ref RenderingDefinitions.PointFloat[] points, bool canModifyCoords, bool canModifyColors, ref int[] dataPointIndices)
		{
			if (points == null || points.Length == 0)
			{
				return null;
			}
			if (m_customLinePointColoringAndShaping != null)
			{
				int pointCount = points.Length;
				int[] colors = new int[pointCount];
				PointFloat[] dipCoords = new PointFloat[pointCount];
				float dpiXFactor = 1f;
				float dpiYFactor = 1f;
				// Without a chart both factors stay 1, so coordinates pass through unchanged.
				if (m_Chart != null)
				{
					dpiXFactor = DpiHelper.DpiXFactor;
					dpiYFactor = DpiHelper.DpiYFactor;
				}
				for (int i = 0; i < pointCount; i++)
				{
					dipCoords[i].X = points[i].X / dpiXFactor;
					dipCoords[i].Y = points[i].Y / dpiYFactor;
					// Every point starts with the line's single cached colour, so handlers only
					// need to change the ones they care about.
					colors[i] = this.LineStyle.m_iColorCached;
				}
				CustomLinePointColoringAndShapingPolarEventArgs eventArgs = new CustomLinePointColoringAndShapingPolarEventArgs();
				eventArgs.CanModifyColors = canModifyColors;
				eventArgs.CanModifyCoords = canModifyCoords;
				eventArgs.Colors = colors;
				eventArgs.Coords = dipCoords;
				eventArgs.Series = this;
				eventArgs.DataPointIndices = dataPointIndices;
				eventArgs.HasDataPointIndices = (dataPointIndices != null);
				m_customLinePointColoringAndShaping(this, eventArgs);
				// Handlers may replace the arrays on the arguments, so both are read back from
				// there.
				dipCoords = eventArgs.Coords;
				colors = eventArgs.Colors;
				int newPointCount = dipCoords.Length;
				// When handlers changed the point count, the caller's colors is replaced by one of
				// the new length.
				if (pointCount != newPointCount)
				{
					// Because points is passed by ref, the caller gets a new array of the
					// handler's length. When the count is unchanged, the caller's array is
					// overwritten in place.
					points = new RenderingDefinitions.PointFloat[newPointCount];
				}
				for (int j = 0; j < newPointCount; j++)
				{
					points[j].X = dipCoords[j].X * dpiXFactor;
					points[j].Y = dipCoords[j].Y * dpiYFactor;
				}
				return colors;
			}
			return null;
		}
		internal override void rbriy(ChartNode node)
		{
			// Once disposed, the node is removed from the polar view's list of line series.
			if (IsDisposed && m_Parent != null && m_Parent.Chart != null && m_Parent.Chart.m_viewPolar.m_listPolarLineSeries != null)
			{
				m_Parent.Chart.m_viewPolar.m_listPolarLineSeries.Remove((PointLineSeriesPolar)node);
			}
		}
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		public override string ToString()
		{
			return "";
		}
		[Description("Determines whether series is drawn as closed polyline, i.e. line is drawn from last point to first.")]
		public bool ClosedLine
		{
			get
			{
				return m_bClosedLine;
			}
			set
			{
				m_bClosedLine = value;
				OnPropertyChanged(this, this, 32u, "");
			}
		}
		[Description("Palette value units texts.")]
		public string UnitsText
		{
			get
			{
				return m_strUnitsText;
			}
			set
			{
				m_strUnitsText = value;
				OnPropertyChanged(this, this, 0u, "");
			}
		}
		[Description("Palette value LegendBox format string.")]
		public string PaletteValueFormat
		{
			get
			{
				return m_strLegendBoxValuesFormat;
			}
			set
			{
				// PaletteValueFormat is stored in the legend box values format field.
				m_strLegendBoxValuesFormat = value;
				OnPropertyChanged(this, this, 0u, "");
			}
		}
	}
}
