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
		/// <summary>
		/// Handlers may replace the Coords and Colors arrays. A different Coords length changes the
		/// number of points drawn.
		/// </summary>
		[Description("The delegate to use for handlers that receive the CustomLinePointColoringAndShaping event.")]
		public delegate void CustomLinePointColoringAndShapingEventHandler(object sender, CustomLinePointColoringAndShapingPolarEventArgs e);
		internal bool m_bClosedLine;
		[NonSerialized]
		private CustomLinePointColoringAndShapingEventHandler m_customLinePointColoringAndShaping;
		[Description("Custom line coloring and shaping.")]
		public event CustomLinePointColoringAndShapingEventHandler CustomLinePointColoringAndShaping
		{
			// Lock-free subscribe. The compare-exchange retries until no other thread has changed
			// the handler list between the read and the write.
			add
			{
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
			// Lock-free unsubscribe, using the same retry loop as add.
			remove
			{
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
		/// Returns null when there are no points or no subscriber, meaning no per-point colors.
		/// Otherwise it returns the color array as left by the handlers.
		/// </summary>
		internal override int[] MakeCustomLinePointColorAndShaping(ref RenderingDefinitions.PointFloat[] points, bool canModifyCoords, bool canModifyColors, ref int[] dataPointIndices)
		{
			if (points == null || points.Length == 0)
			{
				return null;
			}
			if (m_customLinePointColoringAndShaping != null)
			{
				int num = points.Length;
				int[] array = new int[num];
				PointFloat[] array2 = new PointFloat[num];
				float num2 = 1f;
				float num3 = 1f;
				if (m_Chart != null)
				{
					// Handlers see coordinates divided by the DPI factors, in device-independent
					// units. They are multiplied back afterwards. For example, at a factor of 1.5,
					// a device X of 300 is shown as 200.
					num2 = DpiHelper.DpiXFactor;
					num3 = DpiHelper.DpiYFactor;
				}
				for (int i = 0; i < num; i++)
				{
					array2[i].X = points[i].X / num2;
					array2[i].Y = points[i].Y / num3;
					// Every point starts with the line style color, so handlers only need to
					// change the points they care about.
					array[i] = this.LineStyle.m_iColorCached;
				}
				CustomLinePointColoringAndShapingPolarEventArgs customLinePointColoringAndShapingPolarEventArgs = new CustomLinePointColoringAndShapingPolarEventArgs();
				customLinePointColoringAndShapingPolarEventArgs.CanModifyColors = canModifyColors;
				customLinePointColoringAndShapingPolarEventArgs.CanModifyCoords = canModifyCoords;
				customLinePointColoringAndShapingPolarEventArgs.Colors = array;
				customLinePointColoringAndShapingPolarEventArgs.Coords = array2;
				customLinePointColoringAndShapingPolarEventArgs.Series = this;
				customLinePointColoringAndShapingPolarEventArgs.DataPointIndices = dataPointIndices;
				customLinePointColoringAndShapingPolarEventArgs.HasDataPointIndices = (dataPointIndices != null);
				m_customLinePointColoringAndShaping(this, customLinePointColoringAndShapingPolarEventArgs);
				array2 = customLinePointColoringAndShapingPolarEventArgs.Coords;
				array = customLinePointColoringAndShapingPolarEventArgs.Colors;
				int num4 = array2.Length;
				// When handlers changed the point count, the caller's array is replaced by one of
				// the new length.
				if (num != num4)
				{
					points = new RenderingDefinitions.PointFloat[num4];
				}
				for (int j = 0; j < num4; j++)
				{
					points[j].X = array2[j].X * num2;
					points[j].Y = array2[j].Y * num3;
				}
				return array;
			}
			return null;
		}
		internal override void rbriy(ChartNode node)
		{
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
				// Closing the line changes geometry, so this uses the same change code as a data
				// change.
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
				m_strLegendBoxValuesFormat = value;
				OnPropertyChanged(this, this, 0u, "");
			}
		}
	}
}
