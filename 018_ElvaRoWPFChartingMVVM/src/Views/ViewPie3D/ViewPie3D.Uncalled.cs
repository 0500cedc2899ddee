// Out of the build: first-commit members of ViewPie3D.cs, kept verbatim. Uncalled (no caller in 015-018 under this or any name found); written on members declared nowhere.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common.InternalEnums;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D
{
	public partial class ViewPie3D
	{
        internal LegendBoxWFH3DLegendItemProcessingArgs _Process3DPieLegendItems(float barsAutoLeftLabelEstimate, LightningChart.PieLegendShowMode ePieLegendShowMode)
        {
            LegendBoxWFH3DLegendItemProcessingArgs legendBoxWFH3DLegendItemProcessingArgs = new LegendBoxWFH3DLegendItemProcessingArgs(m_legendBox3DPie, ePieLegendShowMode, barsAutoLeftLabelEstimate);
            LightningChart lanneRen = m_owner as LightningChart;
            if (lanneRen == null)
            {
                // Without a LightningChart owner there are no legend limits to lay out against, so null
                // is returned and the caller must handle it.
                return null;
            }
            LegendBoxBase legendBox = m_legendBox3DPie;
            // Only the layout variants listed below are measured. Any other layout goes straight
            // to the layout calculation with the default argument values.
            if (legendBox.m_layout == LegendBoxLayout.Horizontal || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
            {
                int num = 0;
                if (m_listPieItems != null)
                {
                    foreach (PieSlice item in (IList<PieSlice>)m_listPieItems ?? new PieSlice[ 0 ])
                    {
                        ElvaRo.WPF.ChartingMVVM.Titles.SeriesTitle3DBase title = item.m_title;
                        if (item.m_bShowInLegendBox)
                        {
                            num++;
                            ViewBase.Calculate2DLegendTextSize(ePieLegendShowMode, legendBox, legendBoxWFH3DLegendItemProcessingArgs, title.m_strTitleText);
                        }
                    }
                }
                legendBoxWFH3DLegendItemProcessingArgs.m_iRow_Width = (int)legendBoxWFH3DLegendItemProcessingArgs.m_dRow_Width;
                legendBoxWFH3DLegendItemProcessingArgs.m_iRow_AmountOfItemsInRow = num;
                legendBoxWFH3DLegendItemProcessingArgs.m_iRow_AmountOfRows = 1;
                // Rows are split only in HorizontalRowSpan mode, and only when one row would
                // exceed the chart's maximum legend width. Plain Horizontal always keeps a single
                // row.
                if (legendBoxWFH3DLegendItemProcessingArgs.m_iRow_Width * num > lanneRen.m_iLegendBoxMaxWidth && legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    // Example: item width 100, 7 items, max width 300. 700 > 300 gives
                    // ceil(700/300) = 3 rows.
                    legendBoxWFH3DLegendItemProcessingArgs.m_iRow_AmountOfRows = (int)Math.Ceiling((float)legendBoxWFH3DLegendItemProcessingArgs.m_iRow_Width * (float)num / lanneRen.m_iLegendBoxMaxWidth);
                    // There can never be more rows than items, so each row holds at least one
                    // item.
                    if (legendBoxWFH3DLegendItemProcessingArgs.m_iRow_AmountOfRows > num)
                    {
                        legendBoxWFH3DLegendItemProcessingArgs.m_iRow_AmountOfRows = num;
                    }
                    // Continuing the example: floor(7/3) = 2 items per row.
                    legendBoxWFH3DLegendItemProcessingArgs.m_iRow_AmountOfItemsInRow = (int)Math.Floor((float)num / (float)legendBoxWFH3DLegendItemProcessingArgs.m_iRow_AmountOfRows);
                    if (0 < legendBoxWFH3DLegendItemProcessingArgs.m_iRow_AmountOfItemsInRow)
                    {
                        // Rows are added until rows x items per row covers every item. With 2 per
                        // row, 3 rows hold only 6 of 7 items, so the row count grows to 4.
                        while (legendBoxWFH3DLegendItemProcessingArgs.m_iRow_AmountOfItemsInRow * legendBoxWFH3DLegendItemProcessingArgs.m_iRow_AmountOfRows < num)
                        {
                            legendBoxWFH3DLegendItemProcessingArgs.m_iRow_AmountOfRows++;
                        }
                    }
                }
            }
            else if (legendBox.m_layout == LegendBoxLayout.Vertical || legendBox.m_layout == LegendBoxLayout.VerticalColumnSpan)
            {
                int num2 = 0;
                if (m_listPieItems != null)
                {
                    foreach (PieSlice item2 in (IList<PieSlice>)m_listPieItems ?? new PieSlice[ 0 ])
                    {
                        ElvaRo.WPF.ChartingMVVM.Titles.SeriesTitle3DBase title2 = item2.m_title;
                        if (item2.m_bShowInLegendBox)
                        {
                            ViewBase.Calculate2DLegendTextSize(ePieLegendShowMode, legendBox, legendBoxWFH3DLegendItemProcessingArgs, title2.m_strTitleText);
                            num2 += legendBoxWFH3DLegendItemProcessingArgs.m_Col_ItemHeight;
                        }
                    }
                }
                if (legendBox.m_bShowCheckboxes)
                {
                    // Checkboxes widen every legend row by the marker width plus the text offset
                    // on both sides.
                    legendBoxWFH3DLegendItemProcessingArgs.m_dRow_Width += legendBox.m_iCheckBoxMarkerWFH + (legendBox.m_iItemTextOffset * 2);
                }
                int num3 = num2;
                // The row width is at least the widest title, so the legend title is never clipped
                // by narrower items.
                legendBoxWFH3DLegendItemProcessingArgs.m_iRow_Width = Math.Max((int)legendBoxWFH3DLegendItemProcessingArgs.m_dRow_Width, legendBoxWFH3DLegendItemProcessingArgs.m_Col_TitleMaxWidth);
                // The row count is the summed item height divided by the item height. For 10 items
                // of height 20 the total is 200 and the result is 10 rows.
                legendBoxWFH3DLegendItemProcessingArgs.m_iRow_AmountOfRows = (int)((float)num3 / (float)legendBoxWFH3DLegendItemProcessingArgs.m_Col_ItemHeight);
                // Columns are split only in VerticalColumnSpan mode, and only when the stacked
                // height exceeds the chart's maximum legend height.
                if (num3 > lanneRen.m_iLegendBoxMaxHeight && legendBox.m_layout == LegendBoxLayout.VerticalColumnSpan)
                {
                    // Example: total height 200, max 120, giving ceil(200/120) = 2 columns.
                    legendBoxWFH3DLegendItemProcessingArgs.m_iRow_AmountOfItemsInRow = (int)Math.Ceiling((float)num3 / (float)lanneRen.m_iLegendBoxMaxHeight);
                    // Rows per column is total / columns / item height: 200 / 2 / 20 = 5.
                    legendBoxWFH3DLegendItemProcessingArgs.m_iRow_AmountOfRows = (int)((float)num3 / (float)legendBoxWFH3DLegendItemProcessingArgs.m_iRow_AmountOfItemsInRow / legendBoxWFH3DLegendItemProcessingArgs.m_Col_ItemHeight);
                    if (0 < legendBoxWFH3DLegendItemProcessingArgs.m_iRow_AmountOfRows)
                    {
                        // Columns are added until columns x rows covers all items. In the example,
                        // 2 x 5 = 10 already does.
                        while (legendBoxWFH3DLegendItemProcessingArgs.m_iRow_AmountOfItemsInRow * legendBoxWFH3DLegendItemProcessingArgs.m_iRow_AmountOfRows < num3 / legendBoxWFH3DLegendItemProcessingArgs.m_Col_ItemHeight)
                        {
                            legendBoxWFH3DLegendItemProcessingArgs.m_iRow_AmountOfItemsInRow++;
                        }
                    }
                }
            }
            LegendLayoutRoutines.Calculate2DLegendLayoutMeasures(lanneRen, m_legendBox3DPie, legendBoxWFH3DLegendItemProcessingArgs.m_iRow_AmountOfItemsInRow, legendBoxWFH3DLegendItemProcessingArgs.m_iRow_Width, legendBoxWFH3DLegendItemProcessingArgs.m_iRow_AmountOfRows, legendBoxWFH3DLegendItemProcessingArgs.m_Col_ItemHeight, out legendBoxWFH3DLegendItemProcessingArgs.m_sizePointRectangle, out legendBoxWFH3DLegendItemProcessingArgs.m_ptTextPos, out legendBoxWFH3DLegendItemProcessingArgs.m_iRowItemHeightReal, out legendBoxWFH3DLegendItemProcessingArgs.m_iRowsAndColsAmount, legendBoxWFH3DLegendItemProcessingArgs.m_iLegendItemWidth);
            return legendBoxWFH3DLegendItemProcessingArgs;
        }
	
        internal void ValidatePieAnnotationBitmaps()
        {
            if (m_listAnnotations != null)
            {
                foreach (ElvaRo.WPF.ChartingMVVM.Annotations.Annotation3DPie item in (IList<ElvaRo.WPF.ChartingMVVM.Annotations.Annotation3DPie>)m_listAnnotations ?? new ElvaRo.WPF.ChartingMVVM.Annotations.Annotation3DPie[ 0 ])
                {
                    if (item.m_drawData != null && item.m_drawData.m_bitmapFill != null)
                    {
                        item.m_drawData.m_bitmapFill.HandleResourceItemList();
                    }
                }
            }
        }
}
}
