// Uncalled members of ViewSmith.cs, moved here verbatim (kept out of the build): nothing in any part calls them, and
// it runs on names no part declares (LegendBoxPlacement, ViewBase.MeasureLegendEntry, GetSeriesBaseRoundsForLegendBox, SeriesBaseRound.m_bHidden).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.DataCursor;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.SeriesRound;
using ElvaRo.WinForms.Charting.SeriesSmith;
using ElvaRo.WinForms.Charting.TypeConverters;

namespace ElvaRo.WinForms.Charting.Views.ViewSmith
{
	public partial class ViewSmith : ViewSmithBase
    {
		internal GlyphCreation ArangeLegendBox(float fScaleFactor, LightningChart.IChartDevice ot)
		{
			GlyphCreation glyphCreation = new GlyphCreation((LegendBoxBase) m_legendBox, ot, fScaleFactor);
			LightningChart chart = m_Parent as LightningChart;
			// Returns null when the owner is not a LanneRen, even though a GlyphCreation has
			// already been built.
			if (chart == null)
				return (GlyphCreation) null;
			List<string> stringList = new List<string>();
			List<SeriesBaseRound> baseRoundsForLegendBox = this.GetSeriesBaseRoundsForLegendBox();
			LegendBoxBase merlin = this.m_legendBox;
			foreach (SeriesBaseRound seriesBaseRound in baseRoundsForLegendBox)
			{
				if (!seriesBaseRound.m_bHidden && seriesBaseRound.m_bShowInLegendBox)
					stringList.Add(seriesBaseRound.m_title.m_strTitleText);
			}

			if (merlin.m_layout == LegendBoxLayout.Horizontal || merlin.m_layout == LegendBoxLayout.HorizontalRowSpan)
			{
				int num = 0;
				foreach (string text in stringList)
				{
					++num;
					ViewBase.MeasureLegendEntry(ot, merlin, glyphCreation, text);
				}

				// Each column is the widest measured text plus 4 px.
				glyphCreation.ColumnWidth = (int) glyphCreation.MaxTextWidth + 4;
				glyphCreation.ColumnCount = num;
				glyphCreation.RowCount = 1;
				if (glyphCreation.ColumnWidth * num > chart.lmtct && merlin.m_layout == LegendBoxLayout.HorizontalRowSpan)
				{
					// With HorizontalRowSpan, rows are added when the single row is too wide.
					// Example: 5 entries of 100 px in a 220 px area give ceil(500/220)=3 rows,
					// floor(5/3)=1 column, then 5 rows until 1×5 covers every entry.
					glyphCreation.RowCount = (int) global::System.Math.Ceiling((double) ((float) glyphCreation.ColumnWidth * (float) num /
					                                                        chart.lmtct));
					if (glyphCreation.RowCount > num)
						glyphCreation.RowCount = num;
					glyphCreation.ColumnCount = (int) global::System.Math.Floor((double) ((float) num / (float) glyphCreation.RowCount));
					if (0 < glyphCreation.ColumnCount)
					{
						while (glyphCreation.ColumnCount * glyphCreation.RowCount < num)
							++glyphCreation.RowCount;
					}
				}
			}
			else if (merlin.m_layout == LegendBoxLayout.Vertical || merlin.m_layout == LegendBoxLayout.VerticalColumnSpan)
			{
				int num1 = 0;
				foreach (string text in stringList)
				{
					ViewBase.MeasureLegendEntry(ot, merlin, glyphCreation, text);
					num1 += glyphCreation.RowHeight;
				}

				{
					int num2 = 0;
					{
						int num1_ = num1 + num2;
						glyphCreation.ColumnWidth = (int) glyphCreation.MaxTextWidth + 4;
						glyphCreation.ColumnCount = 1;
						// Assumes MeasureLegendEntry leaves RowHeight the same for every entry, so
						// total height divided by RowHeight gives the entry count.
						glyphCreation.RowCount = (int) ((float) num1_ / (float) glyphCreation.RowHeight);
						if (num1_ > chart.lmtcs && merlin.m_layout == LegendBoxLayout.VerticalColumnSpan)
						{
							// With VerticalColumnSpan, an overflowing list is split into columns.
							// Example: 300 px of rows in a 120 px area gives ceil(2.5)=3 columns;
							// columns are then added until columns × rows cover all entries.
							glyphCreation.ColumnCount = (int) global::System.Math.Ceiling((double) ((float) num1_ /
							                                                        (float) chart.lmtcs));
							glyphCreation.RowCount = (int) ((float) num1_ / (float) glyphCreation.ColumnCount /
							                             glyphCreation.RowHeight);
							if (0 < glyphCreation.RowCount)
							{
								while (glyphCreation.ColumnCount * glyphCreation.RowCount < num1_ /
								       glyphCreation.RowHeight)
									++glyphCreation.ColumnCount;
							}
						}
					}
				}
			}

			LegendBoxPlacement.CalculateBounds(chart, merlin, glyphCreation.ColumnCount, glyphCreation.ColumnWidth, glyphCreation.RowCount,
				glyphCreation.RowHeight, out glyphCreation.BoxLeft, out glyphCreation.BoxTop, out glyphCreation.BoxWidth,
				out glyphCreation.BoxHeight, glyphCreation.Margin);
			return glyphCreation;
		}

    }
}
