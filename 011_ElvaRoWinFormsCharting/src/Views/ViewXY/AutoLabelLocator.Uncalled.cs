// Uncalled piece of AutoLabelLocator (011), kept out of the build: nothing calls DrawLocationCandidates, and it rests on
// renderer types declared nowhere (ParametrizedDXChart, ParametrizedGDIChart, LightningChart.m_dxRenderer). Lines verbatim.
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Xml.Serialization;
using System.Linq;

using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.TypeConverters;
using RenderProperty = ElvaRo.RenderingDefinitions.BatchTextDrawItem;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
	public partial class AutoLabelLocator
	{
		/// <summary>
		/// Draws the location candidates of a title as rectangles.
		/// </summary>
		private void DrawLocationCandidates(SeriesTitleLocation stl, ColorRD color)
		{
			lock (stl)
			{
				for (int i = 0; i < stl.m_pfLocationCandidates.Length; i++)
				{
					float width = stl.m_titleBorderedFilled.m_rectFTextMeasured.Width;
					float height = stl.m_titleBorderedFilled.m_rectFTextMeasured.Height;
					RectangleRD rect = new RectangleRD(stl.m_pfLocationCandidates[i].X - width / 2f, stl.m_pfLocationCandidates[i].Y - height / 2f, width, height);

					if (m_Chart.m_dxRenderer != null)
					{
						ParametrizedDXChart chart = m_Chart.m_dxRenderer.CreateRectangle(rect, 0d, color, color, 0d);
						m_Chart.m_dxRenderer.Draw(chart, true);
						ParametrizedGDIChart.DisposeObject(chart);
					}
					else
					{
						ParametrizedGDIChart parametrizedGDIChart = null;
						m_Chart.m_rd.CreateGDIRectangle(rect, 0d, color, color, ref parametrizedGDIChart);
						m_Chart.m_rd.DrawGDI(parametrizedGDIChart);
						ParametrizedGDIChart.DisposeObject(parametrizedGDIChart);
					}
				}
			}
		}
	}
}
