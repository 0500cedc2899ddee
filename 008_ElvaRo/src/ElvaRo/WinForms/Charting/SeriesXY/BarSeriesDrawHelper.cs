// BarSeriesDrawHelper: the screen geometry of a bar series' last drawing, declared in no part.
// Written from its readers in BarSeries.cs: the bar rectangles (for hit tests, the rectangles
// handed out and the nearest-bar search), the value of each bar, the data index of each drawn bar
// (the bars are reduced and sorted for drawing) and the per-bar pixel draw data that scrolling
// drops from the front. ClearData empties them; Dispose frees the draw data too.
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
		}

		public void Dispose()
		{
			ClearData();
			m_series = null;
		}
	}
}
