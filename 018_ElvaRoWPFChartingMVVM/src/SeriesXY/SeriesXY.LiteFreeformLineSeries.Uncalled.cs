// Out of the build: first-commit members of SeriesXY.LiteFreeformLineSeries.cs, kept verbatim. Uncalled (no caller in 015-018 under this or any name found); written on members declared nowhere.
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.DataCursor;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
	public partial class LiteFreeformLineSeries
	{
		internal override void CalculateTransform(double xMin, double xMax, bool reversed, out float offset, out float scale, bool unused)
		{
			// Points are sent to rendering as raw double blocks, not screen coordinates.
			// FillRenderBuffers reads this flag.
			m_bRenderFromCoordinates = false;
			float widthRatio = m_chart.GraphWidth / m_chart.ViewportWidth;
			scale = 2f / m_chart.ViewportWidth;
			float left = m_chart.MarginLeft;
			if (reversed)
			{
				left = m_chart.ViewportWidth - m_chart.MarginRight;
				// For a reversed axis, the scale and width ratio are negated, and the origin moves
				// to the right edge minus the right margin.
				scale = 0f - scale;
				widthRatio = 0f - widthRatio;
			}
			// The offset is anchored on the X of the first point in the first block, so that block
			// must hold at least one point.
			offset = CalculateDeviceX(m_chart.ViewportWidth, widthRatio, left, m_blocks[m_iStartBlockIndexForAllData][0, 0], xMin, xMax - xMin, 0f);
			m_iRenderFirstIndex = 0;
			// All points are always rendered, starting from index 0. No visible-range culling is
			// done here.
			m_iRenderCount = m_iActualPointCount;
		}
	}
}
