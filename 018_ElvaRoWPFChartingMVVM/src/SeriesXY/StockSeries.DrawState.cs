// ViewXY, the chart, DataCursorXY and the ZoomBar name StockSeries.
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
	using StockSeriesPointCoordinates = ElvaRo.RenderingDefinitions.StockSeriesPointCoordinates;
	using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
	using LinePattern = ElvaRo.RenderingDefinitions.LinePattern;
	using LineAntialias = ElvaRo.RenderingDefinitions.LineAntialias;

	/// <summary>
	/// The drawing state that the chart keeps on a stock series (LightningChart.StockAndConstantLines/StockAndErrorBars build and draw it,
	/// LanneRen.MarkersAndTicks the GDI drawing, the legend box its icons): sweep page 0 keeps one PagedDrawData per X axis
	/// range (GetAndAddActivePageIndex), sweep page 1 plain lists.
	/// </summary>
	public partial class StockSeries
	{
		[NonSerialized] internal List<PagedDrawData> m_ddLineUp0 = new List<PagedDrawData>();
		[NonSerialized] internal List<PagedDrawData> m_ddLineDown0 = new List<PagedDrawData>();
		[NonSerialized] internal List<PagedDrawData> m_ddOptimizedFill0 = new List<PagedDrawData>();
		[NonSerialized] internal List<List<StockSeriesPointCoordinates[]>> m_aCandleStickCoords0 = new List<List<StockSeriesPointCoordinates[]>>();

		[NonSerialized] internal List<DrawData> m_ddLineUp1 = new List<DrawData>();
		[NonSerialized] internal List<DrawData> m_ddLineDown1 = new List<DrawData>();
		[NonSerialized] internal List<DrawData> m_ddOptimizedFill1 = new List<DrawData>();
		[NonSerialized] internal List<StockSeriesPointCoordinates[]> m_aCandleStickCoords1 = new List<StockSeriesPointCoordinates[]>();

		/// <summary>
		/// Last X value drawn in the previous update of each sweep page; scrolling extends the drawing from there.
		/// </summary>
		[NonSerialized] internal double m_dLinePreviousUpdateLastPointX0 = double.MinValue;
		[NonSerialized] internal double m_dLinePreviousUpdateLastPointX1 = double.MinValue;
		/// <summary>
		/// X axis maximum of the previous round; the scroll shift is measured from it.
		/// </summary>
		[NonSerialized] internal double m_dLineXAxisMaxPreviousRound;
		[NonSerialized] internal double m_dFirstValueToDraw;
		[NonSerialized] internal int m_iLineLastRangeSeekEndPointIndex0 = -1;
		[NonSerialized] internal bool[] m_aHasPointsChangedSinceLastDrawdataUpdate = new bool[] { true, true };
		/// <summary>
		/// The draw data is kept and only shifted while scrolling.
		/// </summary>
		[NonSerialized] internal bool m_bFixedDrawData;
		/// <summary>
		/// Set by a BeforeRendering handler to skip this series in the pass.
		/// </summary>
		[NonSerialized] internal bool m_bCancelRendering;

		[NonSerialized] internal Fill m_fillLegendIconUp;
		[NonSerialized] internal Fill m_fillLegendIconDown;

		/// <summary>
		/// Candle stick fill colours (and their gradient colours) of the up and down items.
		/// </summary>
		[NonSerialized] internal ColorRD m_colorFillUpCS;
		[NonSerialized] internal ColorRD m_colorFillUpCSG;
		[NonSerialized] internal ColorRD m_colorFillDownCS;
		[NonSerialized] internal ColorRD m_colorFillDownCSG;
		/// <summary>
		/// Per item widths and fill colours (ARGB) for the GDI drawing.
		/// </summary>
		[NonSerialized] internal float[] m_aCustomItemWidths = new float[0];
		[NonSerialized] internal int[] m_aCustomColorFillUp = new int[0];
		[NonSerialized] internal int[] m_aCustomColorFillUpGradient = new int[0];
		[NonSerialized] internal int[] m_aCustomColorFillDown = new int[0];
		[NonSerialized] internal int[] m_aCustomColorFillDownGradient = new int[0];

		/// <summary>
		/// Returns the page whose axis range holds the active X range; if none does, a page is
		/// appended to every page-0 list, so one index is valid in each.
		/// </summary>
		internal int GetAndAddActivePageIndex()
		{
			for (int i = 0; i < m_ddLineUp0.Count; ++i)
			{
				if (m_ddLineUp0[i].Contains(m_axisX.m_activeAxisRange))
					return i;
			}
			m_ddLineUp0.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
			m_ddLineDown0.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
			m_ddOptimizedFill0.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
			m_aCandleStickCoords0.Add(new List<StockSeriesPointCoordinates[]>());
			return m_ddLineUp0.Count - 1;
		}

		/// <summary>
		/// Sub-pixel remainder of the scroll shift, carried to the next round (LightningChart.HighLowSeries).
		/// </summary>
		[NonSerialized] internal float m_fScrollModeShiftError;

		/// <summary>
		/// Screen coordinates of the items from the larger of xMin and firstValueToDraw up to xMax: the body
		/// rectangle (open to close, ItemWidth wide, or narrower when packing keeps neighbours apart), the high
		/// and low ends of the stick, and whether close is above open. The X of the last item taken is kept in
		/// m_dLinePreviousUpdateLastPointX0/1 for the sweep page, the seek index of page 0 in
		/// m_iLineLastRangeSeekEndPointIndex0. Null when there are no items in the range or no axes.
		/// </summary>
		internal StockSeriesPointCoordinates[] PointsToCoords(double xMin, double xMax, int width, int marginLeft, int marginRight,
			int sweepPageIndex, double firstValueToDraw, int index, double viewLength)
		{
			if (m_axisX == null || m_axisY == null || m_iActualDataCount < 1)
				return null;
			double xStart = Math.Max(xMin, firstValueToDraw);
			int first = index;
			if (sweepPageIndex == 0 && 0 <= m_iLineLastRangeSeekEndPointIndex0 && m_iLineLastRangeSeekEndPointIndex0 < m_iActualDataCount
				&& m_axisX.DateTimeToAxisValue(m_aDataPoints[m_iLineLastRangeSeekEndPointIndex0].Date) <= xStart)
				first = m_iLineLastRangeSeekEndPointIndex0;
			if (first < 0)
				first = 0;
			while (first < m_iActualDataCount && m_axisX.DateTimeToAxisValue(m_aDataPoints[first].Date) < xStart)
				first++;
			if (m_iActualDataCount <= first)
				return null;

			List<StockSeriesPointCoordinates> coordinates = new List<StockSeriesPointCoordinates>();
			double lastX = double.MinValue;
			int last = first;
			for (int i = first; i < m_iActualDataCount; i++)
			{
				double x = m_axisX.DateTimeToAxisValue(m_aDataPoints[i].Date);
				if (xMax < x)
					break;
				StockSeriesData data = m_aDataPoints[i];
				float xCoord = m_axisX.mtyav(x);
				float openCoord = m_axisY.ValueToCoordNonDPI(data.Open);
				float closeCoord = m_axisY.ValueToCoordNonDPI(data.Close);
				StockSeriesPointCoordinates c = new StockSeriesPointCoordinates();
				c.Index = i;
				c.LastIndex = i;
				c.CloseAboveOpen = data.Open < data.Close;
				c.High = new PointFloat(xCoord, m_axisY.ValueToCoordNonDPI(data.High));
				c.Low = new PointFloat(xCoord, m_axisY.ValueToCoordNonDPI(data.Low));
				c.Range = new RectangleRD(xCoord, Math.Min(openCoord, closeCoord), 0f, Math.Max(1f, Math.Abs(openCoord - closeCoord)));
				c.Transaction = data.Transaction;
				c.Volume = data.Volume;
				coordinates.Add(c);
				lastX = x;
				last = i;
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

			if (sweepPageIndex == 0)
			{
				m_dLinePreviousUpdateLastPointX0 = lastX;
				m_iLineLastRangeSeekEndPointIndex0 = last;
			}
			else
			{
				m_dLinePreviousUpdateLastPointX1 = lastX;
			}
			return result;
		}

		/// <summary>
		/// Adds the draw data of new coordinates to the sweep page's lists: the sticks of rising and falling
		/// items, the optimized body fill, and the coordinates themselves (the chart combines the lists after).
		/// The candle fill colours and the per-item widths and colours cover every coordinate of the page.
		/// </summary>
		internal void AddDrawData(int sweepPageIndex, ref StockSeriesPointCoordinates[] coordinates)
		{
			if (coordinates == null)
				return;
			List<PointFloat> up = new List<PointFloat>();
			List<PointFloat> down = new List<PointFloat>();
			for (int i = 0; i < coordinates.Length; i++)
			{
				List<PointFloat> sticks = coordinates[i].CloseAboveOpen ? up : down;
				sticks.Add(coordinates[i].High);
				sticks.Add(coordinates[i].Low);
			}
			m_colorFillUpCS = m_fillUp.m_color;
			m_colorFillUpCSG = m_fillUp.m_colorGradient;
			m_colorFillDownCS = m_fillDown.m_color;
			m_colorFillDownCSG = m_fillDown.m_colorGradient;

			IRenderingEngine rd = m_chart != null ? m_chart.m_rd : null;
			DrawData upSticks = null;
			DrawData downSticks = null;
			DrawData fill = null;
			if (rd != null)
			{
				if (0 < up.Count)
					upSticks = rd.MakeLineDrawData(up.ToArray(), true, m_iStickWidth, LinePattern.Solid, 1, LineAntialias.Normal, m_colorStickUp.ToArgb(), LineJointMitering.Mitered, true, false);
				if (0 < down.Count)
					downSticks = rd.MakeLineDrawData(down.ToArray(), true, m_iStickWidth, LinePattern.Solid, 1, LineAntialias.Normal, m_colorStickDown.ToArgb(), LineJointMitering.Mitered, true, false);
				if (m_style == StockStyle.OptimizedCandleStick)
					fill = rd.MakeRectangleDrawData(coordinates, m_colorFillUpCS, m_colorFillUpCSG, m_colorFillDownCS, m_colorFillDownCSG,
						(ElvaRo.RenderingDefinitions.GradientFill)(int)m_fillUp.m_enumGradientFillType, (ElvaRo.RenderingDefinitions.GradientFill)(int)m_fillDown.m_enumGradientFillType);
			}

			List<StockSeriesPointCoordinates[]> stored;
			if (sweepPageIndex == 0)
			{
				int index = GetAndAddActivePageIndex();
				if (upSticks != null)
					m_ddLineUp0[index].AddDrawData(upSticks);
				if (downSticks != null)
					m_ddLineDown0[index].AddDrawData(downSticks);
				if (fill != null)
					m_ddOptimizedFill0[index].AddDrawData(fill);
				stored = m_aCandleStickCoords0[index];
			}
			else
			{
				if (upSticks != null)
					m_ddLineUp1.Add(upSticks);
				if (downSticks != null)
					m_ddLineDown1.Add(downSticks);
				if (fill != null)
					m_ddOptimizedFill1.Add(fill);
				stored = m_aCandleStickCoords1;
			}
			stored.Add(coordinates);

			List<float> widths = new List<float>();
			foreach (StockSeriesPointCoordinates[] part in stored)
			{
				if (part == null)
					continue;
				foreach (StockSeriesPointCoordinates c in part)
					widths.Add(c.Range.Width);
			}
			int count = widths.Count;
			m_aCustomItemWidths = widths.ToArray();
			m_aCustomColorFillUp = new int[count];
			m_aCustomColorFillUpGradient = new int[count];
			m_aCustomColorFillDown = new int[count];
			m_aCustomColorFillDownGradient = new int[count];
			for (int i = 0; i < count; i++)
			{
				m_aCustomColorFillUp[i] = m_colorFillUpCS.ToArgb();
				m_aCustomColorFillUpGradient[i] = m_colorFillUpCSG.ToArgb();
				m_aCustomColorFillDown[i] = m_colorFillDownCS.ToArgb();
				m_aCustomColorFillDownGradient[i] = m_colorFillDownCSG.ToArgb();
			}
		}

		/// <summary>
		/// The stick of the item nearest to screen X among the sweep page's stored coordinates, when X falls
		/// within half an item (or stick) width of it: CoordTop is the high end, CoordBottom the low end.
		/// resolverPage picks one page-0 axis range; -1 searches them all.
		/// </summary>
		internal LineSeriesCoordinateSolveResult SolveYCoordAtXCoord(float x, int sweepPageIndex, int resolverPage = -1)
		{
			LineSeriesCoordinateSolveResult sr = new LineSeriesCoordinateSolveResult();
			sr.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
			List<StockSeriesPointCoordinates[]> parts = new List<StockSeriesPointCoordinates[]>();
			if (sweepPageIndex == 1)
				parts.AddRange(m_aCandleStickCoords1);
			else
			{
				for (int i = 0; i < m_aCandleStickCoords0.Count; i++)
				{
					if (resolverPage < 0 || resolverPage == i)
						parts.AddRange(m_aCandleStickCoords0[i]);
				}
			}
			float minDistance = float.MaxValue;
			foreach (StockSeriesPointCoordinates[] part in parts)
			{
				if (part == null)
					continue;
				foreach (StockSeriesPointCoordinates c in part)
				{
					float distance = Math.Abs(c.High.X - x);
					if (distance <= Math.Max(c.Range.Width, m_iStickWidth) / 2f && distance < minDistance)
					{
						minDistance = distance;
						sr.CoordTop = c.High.Y;
						sr.CoordBottom = c.Low.Y;
						sr.NearestX = c.High.X;
						sr.MinIndex = c.Index;
						sr.PointCount = 1;
						sr.SolveStatus = LineSeriesSolveStatus.OK;
					}
				}
			}
			return sr;
		}

		/// <summary>
		/// Moves the coordinates by the scroll offset.
		/// </summary>
		internal void ShiftXData(ref StockSeriesPointCoordinates[] coordinates, float offset)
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

		/// <summary>
		/// Joins the coordinate arrays into one, moved by the scroll offset; the list is emptied.
		/// </summary>
		internal StockSeriesPointCoordinates[] CombineCoordinates(List<StockSeriesPointCoordinates[]> lists, float offset)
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
			ShiftXData(ref result, offset);
			return result;
		}

		// Called by the scroll pass (LightningChart.BarSeries); a stock series keeps no mouse data of its own (its hit test reads the candle coordinates that CombineCoordinates already shifts), so there is nothing to move.
		internal void ShiftMouseData(float shiftX)
		{
		}
	}
}
