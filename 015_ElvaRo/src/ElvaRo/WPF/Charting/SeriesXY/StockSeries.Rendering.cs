// StockSeries, the drawing state that the chart keeps on the series (LanneRen.StockLinesBands builds and draws it
// per pass, LanneRen.LegendEntryXY the legend icon, LightningChart.SeriesGDI the GDI/vector drawing), with PagedDrawData per X-axis area.
// Pass 0 is the axis's main page, pass 1 the sweeping page.
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.Charting.SeriesXY
{
	using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
	using LinePattern = ElvaRo.RenderingDefinitions.LinePattern;
	using LineAntialias = ElvaRo.RenderingDefinitions.LineAntialias;

	public partial class StockSeries
	{
		#region draw state

		/// <summary>Stick geometry of rising items, one page per X-axis area (pass 0).</summary>
		[NonSerialized] internal List<PagedDrawData> m_aStickUpGeometries = new List<PagedDrawData>();

		/// <summary>Stick geometry of falling items, one page per X-axis area (pass 0).</summary>
		[NonSerialized] internal List<PagedDrawData> m_aStickDownGeometries = new List<PagedDrawData>();

		/// <summary>Body geometry, one page per X-axis area (pass 0).</summary>
		[NonSerialized] internal List<PagedDrawData> m_aBodyGeometries = new List<PagedDrawData>();

		/// <summary>Stick geometry of rising and falling items, and body geometry (pass 1).</summary>
		[NonSerialized] internal List<DrawData> m_aStickUpGeometriesSecondIndex = new List<DrawData>();
		[NonSerialized] internal List<DrawData> m_aStickDownGeometriesSecondIndex = new List<DrawData>();
		[NonSerialized] internal List<DrawData> m_aBodyGeometriesSecondIndex = new List<DrawData>();

		/// <summary>Item coordinates, one list per X-axis area (pass 0).</summary>
		[NonSerialized] internal List<List<StockSeriesPointCoordinates[]>> m_aCoordinates = new List<List<StockSeriesPointCoordinates[]>>();

		/// <summary>Item coordinates (pass 1).</summary>
		[NonSerialized] internal List<StockSeriesPointCoordinates[]> m_aCoordinatesSecondIndex = new List<StockSeriesPointCoordinates[]>();

		/// <summary>Body colours as built: rising (colour, gradient) and falling (colour, gradient).</summary>
		[NonSerialized] internal ColorRD m_colorBodyUp;
		[NonSerialized] internal ColorRD m_colorBodyUpGradient;
		[NonSerialized] internal ColorRD m_colorBodyDown;
		[NonSerialized] internal ColorRD m_colorBodyDownGradient;

		/// <summary>Set per pass when the geometry must be rebuilt.</summary>
		[NonSerialized] internal bool[] m_aRebuildDrawData = new bool[] { true, true };

		/// <summary>Axis maximum that the geometry was last built for.</summary>
		[NonSerialized] internal double m_dPreviousMaxX = double.MinValue;
		/// <summary>Set by a BeforeSeriesRendering handler to skip this series in the pass.</summary>
		[NonSerialized] internal bool m_bCancelRendering;

		/// <summary>X up to which the coordinates of pass 0 and pass 1 were taken.</summary>
		[NonSerialized] internal double m_dBuiltToX = double.MinValue;
		[NonSerialized] internal double m_dBuiltToXSecondIndex = double.MinValue;

		/// <summary>Index of the first item of the last coordinate pass; -1 searches from the start.</summary>
		[NonSerialized] internal int m_iFirstCoordinateIndex = -1;

		/// <summary>X from which the last rebuild started.</summary>
		[NonSerialized] internal double m_dRebuildFromX = double.MinValue;

		/// <summary>Per item of the last built coordinates: bar width, and the ARGB of the rising
		/// colour, rising gradient, falling colour and falling gradient.</summary>
		[NonSerialized] internal float[] m_afItemWidths = new float[0];
		[NonSerialized] internal int[] m_aiColorBodyUp = new int[0];
		[NonSerialized] internal int[] m_aiColorBodyUpGradient = new int[0];
		[NonSerialized] internal int[] m_aiColorBodyDown = new int[0];
		[NonSerialized] internal int[] m_aiColorBodyDownGradient = new int[0];

		/// <summary>Legend box icon fills of rising and falling bodies, made from FillUp/FillDown on first use.</summary>
		[NonSerialized] internal Fill m_fillUpIcon;
		[NonSerialized] internal Fill m_fillDownIcon;

		/// <summary>True when bodies are drawn (candle sticks); bars draw their items as rectangles.</summary>
		internal bool DrawsBodies
		{
			get { return m_style != StockStyle.Bars; }
		}

		#endregion

		#region draw state methods

		private double ItemX(int index)
		{
			return m_axisX != null ? m_axisX.DateTimeToAxisValue(m_aDataPoints[index].Date) : m_aDataPoints[index].Date.ToOADate();
		}

		/// <summary>
		/// Index of the geometry page of the X-axis area being drawn; makes sure that the pages
		/// reach it.
		/// </summary>
		internal int GetGeometryPageIndex()
		{
			int index = 0;
			AxisRange range = null;
			if (m_axisX != null && m_axisX.m_activeAxisRange != null && m_axisX.m_segments.ListVisibleRangePage0 != null)
			{
				index = Math.Max(0, m_axisX.m_segments.ListVisibleRangePage0.IndexOf(m_axisX.m_activeAxisRange));
				range = m_axisX.m_activeAxisRange;
			}
			while (m_aStickUpGeometries.Count <= index)
				m_aStickUpGeometries.Add(new PagedDrawData(range));
			while (m_aStickDownGeometries.Count <= index)
				m_aStickDownGeometries.Add(new PagedDrawData(range));
			while (m_aBodyGeometries.Count <= index)
				m_aBodyGeometries.Add(new PagedDrawData(range));
			while (m_aCoordinates.Count <= index)
				m_aCoordinates.Add(new List<StockSeriesPointCoordinates[]>());
			return index;
		}

		/// <summary>
		/// Screen coordinates of the items from rangeMin to rangeMax: the body rectangle (open to
		/// close, ItemWidth wide, or narrower when packing keeps neighbours apart), the high and low
		/// ends of the stick, and whether close is above open. The X up to which the items were
		/// taken is kept in m_dBuiltToX (pass 0) or m_dBuiltToXSecondIndex (pass 1), the first index
		/// in m_iFirstCoordinateIndex. Null when there are no items in the range or no axes.
		/// </summary>
		internal StockSeriesPointCoordinates[] GetPointCoordinates(double rangeMin, double rangeMax, int width, int marginLeft, int marginRight,
			int pass, double changeStart, int indexInChangeRange, double prevPointOffset)
		{
			if (m_axisX == null || m_axisY == null || m_iDataCount < 1)
				return null;

			int first = 0;
			if (0 <= m_iFirstCoordinateIndex && m_iFirstCoordinateIndex < m_iDataCount && ItemX(m_iFirstCoordinateIndex) <= rangeMin)
				first = m_iFirstCoordinateIndex;
			while (first < m_iDataCount && ItemX(first) < rangeMin)
				first++;
			if (m_iDataCount <= first)
				return null;

			List<StockSeriesPointCoordinates> coordinates = new List<StockSeriesPointCoordinates>();
			double lastX = double.MinValue;
			for (int i = first; i < m_iDataCount; i++)
			{
				double x = ItemX(i);
				if (rangeMax < x)
					break;
				StockSeriesData data = m_aDataPoints[i];
				float xCoord = m_axisX.ValueToCoord(x, false);
				float openCoord = m_axisY.ValueToCoord(data.Open, false);
				float closeCoord = m_axisY.ValueToCoord(data.Close, false);
				StockSeriesPointCoordinates c = new StockSeriesPointCoordinates();
				c.Index = i;
				c.LastIndex = i;
				c.CloseAboveOpen = data.Open < data.Close;
				c.High = new PointFloat(xCoord, m_axisY.ValueToCoord(data.High, false));
				c.Low = new PointFloat(xCoord, m_axisY.ValueToCoord(data.Low, false));
				c.Range = new RectangleRD(xCoord, Math.Min(openCoord, closeCoord), 0f, Math.Max(1f, Math.Abs(openCoord - closeCoord)));
				coordinates.Add(c);
				lastX = x;
			}
			if (coordinates.Count < 1)
				return null;

			// Item width: ItemWidth, and with packing on no wider than the narrowest gap between
			// neighbouring items less one pixel, but at least one pixel.
			float itemWidth = m_iItemWidth;
			if (m_packing != StockSeriesPacking.Off)
			{
				for (int i = 1; i < coordinates.Count; i++)
				{
					float gap = Math.Abs(coordinates[i].High.X - coordinates[i - 1].High.X) - 1f;
					if (gap < itemWidth)
						itemWidth = gap;
				}
				if (itemWidth < 1f)
					itemWidth = 1f;
			}
			StockSeriesPointCoordinates[] result = coordinates.ToArray();
			for (int i = 0; i < result.Length; i++)
			{
				result[i].Range.X = result[i].High.X - itemWidth / 2f;
				result[i].Range.Width = itemWidth;
			}

			m_iFirstCoordinateIndex = first;
			if (pass == 0)
				m_dBuiltToX = lastX;
			else
				m_dBuiltToXSecondIndex = lastX;
			return result;
		}

		/// <summary>
		/// Builds the geometry of a pass from its coordinates: the sticks of rising and falling
		/// items (through the engine), the body colours (highlighted when the series is), and the per-item bar widths and colours.
		/// The coordinates are kept for the bodies and bars.
		/// </summary>
		internal void AddDrawData(int pass, ref StockSeriesPointCoordinates[] coordinates)
		{
			if (coordinates == null)
				return;
			int count = coordinates.Length;
			bool highlighted = IsHighlighted();
			ColorRD highlight = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient);
			m_colorBodyUp = highlighted ? m_fillUp.m_color.CalculateGradient(highlight, 50.0) : m_fillUp.m_color;
			m_colorBodyUpGradient = highlighted ? m_fillUp.m_colorGradient.CalculateGradient(highlight, 50.0) : m_fillUp.m_colorGradient;
			m_colorBodyDown = highlighted ? m_fillDown.m_color.CalculateGradient(highlight, 50.0) : m_fillDown.m_color;
			m_colorBodyDownGradient = highlighted ? m_fillDown.m_colorGradient.CalculateGradient(highlight, 50.0) : m_fillDown.m_colorGradient;

			m_afItemWidths = new float[count];
			m_aiColorBodyUp = new int[count];
			m_aiColorBodyUpGradient = new int[count];
			m_aiColorBodyDown = new int[count];
			m_aiColorBodyDownGradient = new int[count];
			List<PointFloat> up = new List<PointFloat>();
			List<PointFloat> down = new List<PointFloat>();
			for (int i = 0; i < count; i++)
			{
				m_afItemWidths[i] = coordinates[i].Range.Width;
				m_aiColorBodyUp[i] = m_colorBodyUp.ToArgb();
				m_aiColorBodyUpGradient[i] = m_colorBodyUpGradient.ToArgb();
				m_aiColorBodyDown[i] = m_colorBodyDown.ToArgb();
				m_aiColorBodyDownGradient[i] = m_colorBodyDownGradient.ToArgb();
				List<PointFloat> sticks = coordinates[i].CloseAboveOpen ? up : down;
				sticks.Add(coordinates[i].High);
				sticks.Add(coordinates[i].Low);
			}

			IRenderingEngine rd = m_Chart != null ? m_Chart.m_rd : null;
			DrawData upSticks = null;
			DrawData downSticks = null;
			if (rd != null)
			{
				if (0 < up.Count)
					upSticks = rd.MakeLineDrawData(up.ToArray(), true, m_iStickWidth, LinePattern.Solid, 1, LineAntialias.Normal, m_colorStickUp.ToArgb(), LineJointMitering.Mitered, true, false);
				if (0 < down.Count)
					downSticks = rd.MakeLineDrawData(down.ToArray(), true, m_iStickWidth, LinePattern.Solid, 1, LineAntialias.Normal, m_colorStickDown.ToArgb(), LineJointMitering.Mitered, true, false);
			}

			if (pass == 0)
			{
				int index = GetGeometryPageIndex();
				m_aStickUpGeometries[index].DisposeAndClear();
				m_aStickDownGeometries[index].DisposeAndClear();
				if (upSticks != null)
					m_aStickUpGeometries[index].AddDrawData(upSticks);
				if (downSticks != null)
					m_aStickDownGeometries[index].AddDrawData(downSticks);
				m_aCoordinates[index].Clear();
				m_aCoordinates[index].Add(coordinates);
			}
			else
			{
				DrawData.Dispose(m_aStickUpGeometriesSecondIndex);
				DrawData.Dispose(m_aStickDownGeometriesSecondIndex);
				if (upSticks != null)
					m_aStickUpGeometriesSecondIndex.Add(upSticks);
				if (downSticks != null)
					m_aStickDownGeometriesSecondIndex.Add(downSticks);
				m_aCoordinatesSecondIndex.Clear();
				m_aCoordinatesSecondIndex.Add(coordinates);
			}
		}

		/// <summary>Moves the coordinates by the scroll offset.</summary>
		internal void ShiftCoordinates(ref StockSeriesPointCoordinates[] coordinates, float offset)
		{
			if (coordinates == null || offset == 0f)
				return;
			for (int i = 0; i < coordinates.Length; i++)
			{
				coordinates[i].Range.X += offset;
				coordinates[i].High.X += offset;
				coordinates[i].Low.X += offset;
			}
		}

		/// <summary>Joins the coordinate lists into one array, moved by the scroll offset; the list is emptied.</summary>
		internal StockSeriesPointCoordinates[] JoinCoordinates(List<StockSeriesPointCoordinates[]> lists, float offset)
		{
			if (lists == null || lists.Count < 1)
				return null;
			List<StockSeriesPointCoordinates> all = new List<StockSeriesPointCoordinates>();
			foreach (StockSeriesPointCoordinates[] part in lists)
			{
				if (part != null)
					all.AddRange(part);
			}
			lists.Clear();
			StockSeriesPointCoordinates[] result = all.ToArray();
			ShiftCoordinates(ref result, offset);
			return result;
		}

		/// <summary>Keeps the built range in step with a scroll: the change start moves to the axis minimum.</summary>
		internal void ShiftBuiltRange(float offset)
		{
			if (offset != 0f && m_axisX != null && m_dRebuildFromX != double.MinValue)
				m_dRebuildFromX = m_axisX.m_dMinimum;
		}

		/// <summary>
		/// The chart's cursor resolver (SolveYCoordAtXCoordDelegate): the item nearest to the X coordinate,
		/// with its stick's top and bottom.
		/// </summary>
		internal LineSeriesCoordinateSolveResult rbnev(float coordinate, int seriesIndex, int pointIndex = -1)
		{
			LineSeriesCoordinateSolveResult result = new LineSeriesCoordinateSolveResult();
			result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
			StockSeriesPointCoordinates[] coordinates = null;
			if (0 < m_aCoordinates.Count && 0 < m_aCoordinates[0].Count)
				coordinates = m_aCoordinates[0][0];
			if (coordinates == null || coordinates.Length < 1)
				return result;
			int nearest = 0;
			for (int i = 1; i < coordinates.Length; i++)
			{
				if (Math.Abs(coordinates[i].High.X - coordinate) < Math.Abs(coordinates[nearest].High.X - coordinate))
					nearest = i;
			}
			result.NearestX = coordinates[nearest].High.X;
			result.CoordTop = Math.Min(coordinates[nearest].High.Y, coordinates[nearest].Low.Y);
			result.CoordBottom = Math.Max(coordinates[nearest].High.Y, coordinates[nearest].Low.Y);
			result.MinIndex = coordinates[nearest].Index;
			result.PointCount = 1;
			result.SolveStatus = LineSeriesSolveStatus.OK;
			m_iClosestIndex = coordinates[nearest].Index;
			return result;
		}

		/// <summary>Frees the geometry and coordinates; every pass is rebuilt.</summary>
		internal override void FreeDrawData(bool dispose = false)
		{
			foreach (PagedDrawData page in m_aStickUpGeometries)
				page.Dispose();
			foreach (PagedDrawData page in m_aStickDownGeometries)
				page.Dispose();
			foreach (PagedDrawData page in m_aBodyGeometries)
				page.Dispose();
			m_aStickUpGeometries.Clear();
			m_aStickDownGeometries.Clear();
			m_aBodyGeometries.Clear();
			m_aCoordinates.Clear();
			DrawData.Dispose(m_aStickUpGeometriesSecondIndex);
			DrawData.Dispose(m_aStickDownGeometriesSecondIndex);
			DrawData.Dispose(m_aBodyGeometriesSecondIndex);
			m_aCoordinatesSecondIndex.Clear();
			m_aRebuildDrawData[0] = true;
			m_aRebuildDrawData[1] = true;
			m_dBuiltToX = double.MinValue;
			m_dBuiltToXSecondIndex = double.MinValue;
			m_dPreviousMaxX = double.MinValue;
			m_iFirstCoordinateIndex = -1;
			base.FreeDrawData(dispose);
		}

		internal override void OnPropertyChanged(object sender, object changedObject, uint flags, string propertyName)
		{
			// Any change of the series rebuilds its geometry on the next frame.
			m_aRebuildDrawData[0] = true;
			m_aRebuildDrawData[1] = true;
			base.OnPropertyChanged(sender, changedObject, flags, propertyName);
		}

		#endregion
	}
}
