// Out of the build: first-commit members of ViewSmith.cs, kept verbatim. Uncalled (no caller in 015-018 under this or any name found); written on members declared nowhere.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Canvas = System.Drawing.Graphics;
using System.Runtime.Serialization;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.DataCursor;
using ElvaRo.WPF.ChartingMVVM.SeriesRound;
using ElvaRo.WPF.ChartingMVVM.SeriesSmith;
using ElvaRo.WPF.ChartingMVVM.EventMarkers;
using System.ComponentModel;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.Common.InternalExtensions;
using View2D = ElvaRo.WPF.ChartingMVVM.Internal.ViewType;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewSmith
{
	public partial class ViewSmith
	{
		internal LegendBoxValues CalcLegendBoxValues(float scale, LightningChart.RenderContext context)
		{
			LegendBoxValues retVal = new LegendBoxValues(m_legendBox, context, scale);

			LightningChart inst = RootOwner as LightningChart;
			if (inst == null)
			{
				return null;
			}

			//! Get all series
			LegendBoxBase box = m_legendBox;
			List<string> titles = new List<string>();

			List<SeriesBaseRound> serList = GetRoundSeries();
			foreach (SeriesBaseRound series in serList)
			{
				if (!series.IsDisposed && series.m_bShowInLegendBox)
				{
					titles.Add(series.m_title.m_strTitleText);
				}
			}

			//! First phase
			if (box.m_layout == LegendBoxLayout.HorizontalRow || box.m_layout == LegendBoxLayout.HorizontalRowSpan)
			{
				int numSeries = 0;
				foreach (string title in titles)
				{
					++numSeries;
					ViewBase.AntiAltCalcLegendRectParams(context, box, retVal, title);
				}

				// Column width is the widest measured entry plus a 4 px gap.
				retVal.m_nColumnWidth = (int) retVal.m_nLineWidth + 4;
				retVal.m_nColumns = numSeries;
				retVal.m_nRows = 1;

				if (retVal.m_nColumnWidth * numSeries > inst.LegendBoxWidthLimit &&
					box.m_layout == LegendBoxLayout.HorizontalRowSpan)
				{
					// Rows needed so each row fits the width limit, e.g. 5 entries of 100 px with
					// a 220 px limit give ceil(500/220) = 3 rows, then 5/3 floors to 1 column.
					retVal.m_nRows = (int)Math.Ceiling(((float) retVal.m_nColumnWidth * (float) numSeries) / inst.LegendBoxWidthLimit);
					if (retVal.m_nRows > numSeries)
						retVal.m_nRows = numSeries;
					retVal.m_nColumns = (int) Math.Floor(((float) numSeries / (float) retVal.m_nRows));
					if (retVal.m_nColumns > 0)
					{
						// Rows are added until columns times rows covers every entry; with zero
						// columns the loop is skipped because it would never end.
						while (retVal.m_nColumns * retVal.m_nRows < numSeries)
							retVal.m_nRows++;
					}
				}
			}
			else if (box.m_layout == LegendBoxLayout.Vertical || box.m_layout == LegendBoxLayout.VerticalColumnSpan)
			{
				int totalRowWidth = 0;
				foreach (string title in titles)
				{
					ViewBase.AntiAltCalcLegendRectParams(context, box, retVal, title);
					totalRowWidth += retVal.m_nRowHeight;
				}

				int nRest = 0;
				int maxRows = totalRowWidth + nRest; 
				retVal.m_nColumnWidth = (int) retVal.m_nLineWidth + 4;
				retVal.m_nColumns = 1;
				// totalRowWidth holds the summed row heights, so this division gives the number of
				// entries stacked in one column.
				retVal.m_nRows = (int) ((float) maxRows / (float) retVal.m_nRowHeight);

				if (maxRows > inst.LegendBoxHeightLimit &&
					box.m_layout == LegendBoxLayout.VerticalColumnSpan)
				{
					// Columns needed to keep each column under the height limit, e.g. 500 px of
					// rows with a 200 px limit give 3 columns.
					retVal.m_nColumns = (int)Math.Ceiling((float)maxRows / (float)inst.LegendBoxHeightLimit);
					retVal.m_nRows = (int)((float)maxRows / (float)retVal.m_nColumns / retVal.m_nRowHeight);
					if (retVal.m_nRows > 0)
					{
						// Columns are added until the grid holds every row; zero rows skip the
						// loop because it would never end.
						while (retVal.m_nColumns * retVal.m_nRows < maxRows / retVal.m_nRowHeight)
							retVal.m_nColumns++;
					}
				}

			}

			//! Second phase
			LegendLayout.Calculate(inst, box, retVal.m_nColumns, retVal.m_nColumnWidth, retVal.m_nRows, retVal.m_nRowHeight, 
				out retVal.m_nBoxWidth, out retVal.m_nBoxLeft, out retVal.m_nBoxTop, out retVal.m_nBoxHeight, retVal.m_nType);

			return retVal;
		}
	
		private void NotifyIndicatorChange(bool majorChange)
		{
			if(m_dataCursor != null)
			{
				m_dataCursor.NotifyDataCursorChangeMayorChange(majorChange);
			}
		}

        internal override bool HasMultipleAxes()
        {
            return false;
        }
        internal override void xAfterDrawingBitmapFrame()
        {
			//Bitmap fills and symbols would not be freed when bitmap freed.
			if (m_listAnnotations != null)
			{
				// Bitmap fills and symbols keep their own bitmaps, so after a bitmap frame they
				// are released explicitly.
				foreach (AnnotationSmith annotation in m_listAnnotations ?? Enumerable.Empty<AnnotationSmith>())
				{
					if(annotation.m_fill != null && annotation.m_fill.m_bitmapFill != null)
					{
						annotation.m_fill.m_bitmapFill.FreeBitmap();
					}
				}
			}

			if (m_listEventMarkers != null)
			{
				foreach (SmithEventMarker eventMarker in m_listEventMarkers ?? Enumerable.Empty<SmithEventMarker>())
				{
					if(eventMarker.m_symbol != null)
					{
						eventMarker.m_symbol.DisposeTextures();
					}
				}
			}
			if(m_listSmithLineSeries != null)
			{
				foreach (PointLineSeriesSmith series in m_listSmithLineSeries ?? Enumerable.Empty<PointLineSeriesSmith>())
				{
					if (series.m_title != null && series.m_title.m_fill != null && series.m_title.m_fill.m_bitmapFill != null)
					{
						series.m_title.m_fill.m_bitmapFill.DisposeTexture();
					}
				}
			}
			base.xAfterDrawingBitmapFrame();
		}
}
}
