using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.BindableCharting.SeriesXY
{
	using StockSeriesPointCoordinates = ElvaRo.RenderingDefinitions.StockSeriesPointCoordinates;

	/// <summary>
	/// The drawing state that the chart keeps on a stock series (LightningChart.23/.24/.25 build and draw it,
	/// LanneRen.27 the GDI drawing, the legend box its icons). Written from those callers: sweep page 0 keeps
	/// one PagedDrawData per X axis range (GetAndAddActivePageIndex), sweep page 1 plain lists.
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
	}
}
