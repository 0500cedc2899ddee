/*
 * A polar line series that lets subscribers of CustomLinePointColoringAndShaping recolor or
 * reshape the line's screen points before drawing. The base class checks for subscribers, then
 * calls MakeCustomLinePointColorAndShaping with the device-pixel coordinates. That method scales
 * the coordinates to DPI-independent units, raises the event, scales the handler's output back and
 * keeps it in the m_..SetByUser fields. The legend properties derive their palette and fill style
 * from the color style and the line style.
 */
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.DataCursor;
using ElvaRo.WinForms.Charting.Views.ViewPolar;
using ElvaRo.RenderingDefinitions;
namespace ElvaRo.WinForms.Charting.SeriesPolar
{
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
	[Serializable]
	[Description("Point line series for polar chart.")]
	public class PointLineSeriesPolar : SeriesBasePolar, ILegendBoxItem
	{
		[Description("The delegate to use for handlers that receive the CustomLinePointColoringAndShaping event.")]
		public delegate void CustomLinePointColoringAndShapingEventHandler(object sender, CustomLinePointColoringAndShapingPolarEventArgs e);

		internal bool m_bClosedLine;
		[NonSerialized]
		private CustomLinePointColoringAndShapingEventHandler m_eventCustomLinePointColoringAndShaping;
		// The last CustomLinePointColoringAndShaping result, stored by GetCustomLinePointColorsAndShaping.
		[NonSerialized] internal PointFloat[] m_coordsAndColorSetByUser;
		/// <summary>
		/// Per-point colors returned by the same event call, parallel to m_coordsAndColorSetByUser.
		/// </summary>
		[NonSerialized] internal int[] m_colorsSetByUser;

		[Description("Custom line coloring and shaping.")]
		public event CustomLinePointColoringAndShapingEventHandler CustomLinePointColoringAndShaping
		{
			add
			{
				// Lock-free subscription: the combined delegate is swapped in only if the field
				// still holds the value that was read, and the loop retries if another thread
				// changed it in between.
				CustomLinePointColoringAndShapingEventHandler a = m_eventCustomLinePointColoringAndShaping;
				CustomLinePointColoringAndShapingEventHandler a2;
				do
				{
					a2 = a;
					CustomLinePointColoringAndShapingEventHandler value2 = (CustomLinePointColoringAndShapingEventHandler)Delegate.Combine(a2, value);
					a = Interlocked.CompareExchange(ref m_eventCustomLinePointColoringAndShaping, value2, a2);
				}
				while (a != a2);
			}
			remove
			{
				CustomLinePointColoringAndShapingEventHandler a = m_eventCustomLinePointColoringAndShaping;
				CustomLinePointColoringAndShapingEventHandler a2;
				do
				{
					a2 = a;
					CustomLinePointColoringAndShapingEventHandler value2 = (CustomLinePointColoringAndShapingEventHandler)Delegate.Remove(a2, value);
					a = Interlocked.CompareExchange(ref m_eventCustomLinePointColoringAndShaping, value2, a2);
				}
				while (a != a2);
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
			return m_eventCustomLinePointColoringAndShaping != null;
		}

		internal override int[] MakeCustomLinePointColorAndShaping(ref PointFloat[] coords, bool bAllowManipulateCoords, bool bAllowManipulateColors, ref int[] rgnDataPointIndices)
		{
			if (coords == null || coords.Length == 0)
			{
				return null;
			}
			if (m_eventCustomLinePointColoringAndShaping != null)
			{
				// Every point starts with the line style's default color, so a handler that
				// changes only coordinates still returns usable colors.
				int pointCount = coords.Length;
				int[] colors = new int[pointCount];
				ElvaRo.WinForms.Charting.PointFloat[] scaledCoords = new ElvaRo.WinForms.Charting.PointFloat[pointCount];
				float dpiFactorX = 1f;
				float dpiFactorY = 1f;
				if (m_Chart != null)
				{
					// The event sees coordinates divided by the DPI factor, and the results are
					// multiplied back. At factor 1.5, X 300 reaches the handler as 200 and returns
					// as 300. Without a chart, the factors stay 1.
					dpiFactorX = DpiHelper.DpiXFactor;
					dpiFactorY = DpiHelper.DpiYFactor;
				}
				for (int i = 0; i < pointCount; i++)
				{
					scaledCoords[i].X = coords[i].X / dpiFactorX;
					scaledCoords[i].Y = coords[i].Y / dpiFactorY;
					colors[i] = LineStyle.natjm;
				}
				CustomLinePointColoringAndShapingPolarEventArgs customLinePointColoringAndShapingPolarEventArgs = new CustomLinePointColoringAndShapingPolarEventArgs();
				customLinePointColoringAndShapingPolarEventArgs.CanModifyColors = bAllowManipulateColors;
				customLinePointColoringAndShapingPolarEventArgs.CanModifyCoords = bAllowManipulateCoords;
				customLinePointColoringAndShapingPolarEventArgs.Colors = colors;
				customLinePointColoringAndShapingPolarEventArgs.Coords = scaledCoords;
				customLinePointColoringAndShapingPolarEventArgs.Series = this;
				customLinePointColoringAndShapingPolarEventArgs.DataPointIndices = rgnDataPointIndices;
				customLinePointColoringAndShapingPolarEventArgs.HasDataPointIndices = (rgnDataPointIndices != null);
				m_eventCustomLinePointColoringAndShaping(this, customLinePointColoringAndShapingPolarEventArgs);
				scaledCoords = customLinePointColoringAndShapingPolarEventArgs.Coords;
				colors = customLinePointColoringAndShapingPolarEventArgs.Colors;
				int newPointCount = scaledCoords.Length;
				// A handler may change the point count. A new array of the new length replaces the
				// caller's array through the ref parameter; otherwise the existing array is
				// overwritten in place.
				if (pointCount != newPointCount)
				{
					coords = new PointFloat[newPointCount];
				}
				for (int j = 0; j < newPointCount; j++)
				{
					coords[j].X = scaledCoords[j].X * dpiFactorX;
					coords[j].Y = scaledCoords[j].Y * dpiFactorY;
				}
				m_coordsAndColorSetByUser = coords;
				m_colorsSetByUser = colors;
				return colors;
			}
			// A null result means no event handler is attached, or there were no points.
			return null;
		}

		internal override void ImplDispose(ChartNode chartNode)
		{
			ViewPolar viewPolar = (object)m_Parent as ViewPolar;
			// The series is removed from the parent view's line-series list only once it is marked
			// disposed.
			if (m_bIsDisposed && viewPolar != null && viewPolar.m_listPolarLineSeries != null)
			{
				viewPolar.m_listPolarLineSeries.Remove((PointLineSeriesPolar)(object)chartNode);
			}
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		double ILegendBoxItem.ContourLineWidth => m_lineStyle.m_dWidth;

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
				ExecPropertyChanged(this, this, 0u, "");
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
				ExecPropertyChanged(this, this, 0u, "");
			}
		}

		ColorRD ILegendBoxItem.ContourLineColor => m_lineStyle.natja;

		bool ILegendBoxItem.IsPaletted
		{
			get
			{
				// The legend is paletted only when a palette exists and the color style is
				// something other than the plain line style.
				if (m_palette != null)
				{
					return m_ColorStyle != PolarColorStyle.LineStyle;
				}
				return false;
			}
		}

		bool ILegendBoxItem.HasWireframeEnabled => false;

		bool ILegendBoxItem.RenderWithScale => m_ColorStyle != PolarColorStyle.LineStyle;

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
				// Closing the line changes the drawn geometry, so both series and data are
				// repainted.
				ExecPropertyChanged(this, this, Repaint.Series | Repaint.Data, "");
			}
		}

		SurfaceFillStyle ILegendBoxItem.SurfaceFillStyle
		{
			get
			{
				switch (m_ColorStyle)
				{
				// Angle-based coloring is reported to the legend as paletted by value, and
				// amplitude-based coloring as paletted by Y. Every other style reports no fill.
				default:
					return SurfaceFillStyle.None;
				case PolarColorStyle.PalettedByValue:
				case PolarColorStyle.PalettedByAngle:
					return SurfaceFillStyle.PalettedByValue;
				case PolarColorStyle.PalettedByAmplitude:
					return SurfaceFillStyle.PalettedByY;
				}
			}
		}

		ColorRD ILegendBoxItem.ToneColor => m_lineStyle.natja;

		public override string ToString()
		{
			return "";
		}
	}
}
