// BarSeriesDrawHelper: the screen geometry of a bar series' last drawing, read in BarSeries.cs: the
// bar rectangles (for hit tests, the rectangles handed out and the nearest-bar search), the value
// of each bar, the data index of each drawn bar (the bars are reduced and sorted for drawing) and
// the per-bar pixel draw data that scrolling drops from the front, and the fill of each bar.
// ClearData empties them (disposing the fills); Dispose frees the draw data too. The chart fills
// the same lists through BarSeries.nauan under the names fbhix (rectangles), fbhiy (values), fbhiz
// (fills) and fbhja (data indices) (XYBarRenderingData: m_rectangles, m_values, m_fills,
// m_dataIndexs).
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WinForms.Charting.SeriesXY
{
	internal class BarSeriesDrawHelper : IDisposable
	{
		private BarSeries m_series;

		/// <summary>Screen rectangle of each drawn bar.</summary>
		internal List<RectangleRD> m_listBarRectangles = new List<RectangleRD>();

		/// <summary>Value of each drawn bar.</summary>
		internal List<double> m_listBarValues = new List<double>();

		/// <summary>Data index of each drawn bar.</summary>
		internal List<int> m_listReductedAndSortedBarsToValues = new List<int>();

		/// <summary>Pixel draw data of each drawn bar.</summary>
		internal List<DrawData> m_listBarPixelRectangles = new List<DrawData>();

		/// <summary>Fill of each drawn bar.</summary>
		internal List<Fill> m_listBarFills = new List<Fill>();

		internal List<RectangleRD> fbhix { get { return m_listBarRectangles; } }
		internal List<double> fbhiy { get { return m_listBarValues; } }
		internal List<Fill> fbhiz { get { return m_listBarFills; } }
		internal List<int> fbhja { get { return m_listReductedAndSortedBarsToValues; } }

		internal BarSeriesDrawHelper(BarSeries series)
		{
			m_series = series;
		}

		/// <summary>Frees the pixel draw data and empties the lists.</summary>
		internal void ClearData()
		{
			m_listBarPixelRectangles.DisposeAllAndClear();
			m_listBarRectangles.Clear();
			m_listBarValues.Clear();
			m_listReductedAndSortedBarsToValues.Clear();
			foreach (Fill fill in m_listBarFills)
			{
				if (fill != null)
					fill.Dispose();
			}
			m_listBarFills.Clear();
		}

		public void Dispose()
		{
			ClearData();
			m_series = null;
		}
	}
}
