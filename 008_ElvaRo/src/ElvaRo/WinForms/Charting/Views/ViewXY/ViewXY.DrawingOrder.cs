/*
 * Builds one flat list of every XY series in the view, in the order the drawing step is meant to
 * take them. There are two modes. If the owning chart has z-index ordering switched on, the list
 * is sorted by each series' z index. Otherwise, each series' "behind" flag and its position in its
 * own list decide the order. Polygons, bands, constant lines, line collections and stock sticks
 * are split into two groups placed at different points in the result. The other series types are
 * added whole, between those two groups.
 */
using ElvaRo.WinForms.Charting.Collections;
using ElvaRo.WinForms.Charting.SeriesXY;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    /// <summary>
    /// XY graph view. Allows super-fast data visualization in XY graph.
    /// </summary>
    public partial class ViewXY : View2D
    {
        /// <summary>
        /// Returns each series from the lists read here exactly once, because each split type is
        /// filtered by a condition and then by its exact complement. Both modes visit the types in
        /// the same fixed sequence. Within one list, later-added items come first.
        /// </summary>
        private List<SeriesBaseXY> GetSeriesInDrawingOrder()
        {
            // A new list is made on every call, so the caller owns the result and later changes to
            // the view's lists do not change it.
            List<SeriesBaseXY> xo_cache = new List<SeriesBaseXY>();

            // Z-index ordering is used only when a chart is attached and the view's apply flag is
            // set. With no chart, the flag-based branch runs even if z indexes are set.
            if (m_Chart != null && m_Chart.m_viewXY.m_bApplyZIndex)
            {
                // The five split types first add their items with negative z index. OrderBy is
                // stable and Reverse then flips it, giving descending z, with ties in reverse list
                // order. For example, bands at indexes 0, 1, 2 with z values 2, -1, 2 add band 1
                // here. They add band 2 and then band 0 near the end.
                if (m_listPolygonSeries != null) foreach (var p in m_listPolygonSeries.Where(x => x.m_zIndex < 0).OrderBy(x => x.m_zIndex).Reverse()) xo_cache.Add(p);
                if (m_listBands != null) foreach (var p in m_listBands.Where(x => x.m_zIndex < 0).OrderBy(x => x.m_zIndex).Reverse()) xo_cache.Add(p);
                if (m_listConstantLineSeries != null) foreach (var p in m_listConstantLineSeries.Where(x => x.m_zIndex < 0).OrderBy(x => x.m_zIndex).Reverse()) xo_cache.Add(p);
                if (m_listLineCollections != null) foreach (var p in m_listLineCollections.Where(x => x.m_zIndex < 0).OrderBy(x => x.m_zIndex).Reverse()) xo_cache.Add(p);
                if (m_listStockStickSeries != null) foreach (var p in m_listStockStickSeries.Where(x => x.m_zIndex < 0).OrderBy(x => x.m_zIndex).Reverse()) xo_cache.Add(p);
                // These types are not split, so all their items go in here, sorted by descending z
                // index, whatever the sign.
                if (m_listDigitalLineSeries != null) foreach (var p in m_listDigitalLineSeries.OrderBy(x => x.m_zIndex).Reverse()) xo_cache.Add(p);
                if (m_listLiteFreeformLineSeries != null) foreach (var p in m_listLiteFreeformLineSeries.OrderBy(x => x.m_zIndex).Reverse()) xo_cache.Add(p);
                if (m_listLiteLineSeries != null) foreach (var p in m_listLiteLineSeries.OrderBy(x => x.m_zIndex).Reverse()) xo_cache.Add(p);
                if (m_listSampleDataBlockSeries != null) foreach (var p in m_listSampleDataBlockSeries.OrderBy(x => x.m_zIndex).Reverse()) xo_cache.Add(p);
                if (m_listFreeformPointLineSeries != null) foreach (var p in m_listFreeformPointLineSeries.OrderBy(x => x.m_zIndex).Reverse()) xo_cache.Add(p);
                if (m_listPointLineSeries != null) foreach (var p in m_listPointLineSeries.OrderBy(x => x.m_zIndex).Reverse()) xo_cache.Add(p);
                if (m_listSampleDataSeries != null) foreach (var p in m_listSampleDataSeries.OrderBy(x => x.m_zIndex).Reverse()) xo_cache.Add(p);
                if (m_listAreaSeries != null) foreach (var p in m_listAreaSeries.OrderBy(x => x.m_zIndex).Reverse()) xo_cache.Add(p);
                if (m_listHighLowSeries != null) foreach (var p in m_listHighLowSeries.OrderBy(x => x.m_zIndex).Reverse()) xo_cache.Add(p);
                // Stock sticks with z index zero or above go after high-low series and before
                // intensity meshes. They do not go at the very end with the other split types.
                if (m_listStockStickSeries != null) foreach (var p in m_listStockStickSeries.Where(x => x.m_zIndex >= 0).OrderBy(x => x.m_zIndex).Reverse()) xo_cache.Add(p);
                if (m_listIntensityMeshSeries != null) foreach (var p in m_listIntensityMeshSeries.OrderBy(x => x.m_zIndex).Reverse()) xo_cache.Add(p);
                if (m_listIntensityGridSeries != null) foreach (var p in m_listIntensityGridSeries.OrderBy(x => x.m_zIndex).Reverse()) xo_cache.Add(p);
                if (m_listBarSeries != null) foreach (var p in m_listBarSeries.OrderBy(x => x.m_zIndex).Reverse()) xo_cache.Add(p);
                // The remaining non-negative halves follow in reverse type order, so polygons with
                // z index zero or above are the last items in the list.
                if (m_listLineCollections != null) foreach (var p in m_listLineCollections.Where(x => x.m_zIndex >= 0).OrderBy(x => x.m_zIndex).Reverse()) xo_cache.Add(p);
                if (m_listConstantLineSeries != null) foreach (var p in m_listConstantLineSeries.Where(x => x.m_zIndex >= 0).OrderBy(x => x.m_zIndex).Reverse()) xo_cache.Add(p);
                if (m_listBands != null) foreach (var p in m_listBands.Where(x => x.m_zIndex >= 0).OrderBy(x => x.m_zIndex).Reverse()) xo_cache.Add(p);
                if (m_listPolygonSeries != null) foreach (var p in m_listPolygonSeries.Where(x => x.m_zIndex >= 0).OrderBy(x => x.m_zIndex).Reverse()) xo_cache.Add(p);
            }
            else
            {
                // A null list counts as zero. The count is reused by the second polygon loop, so
                // that loop also skips without touching the null list.
                int listPolygonSeriesCount = m_listPolygonSeries != null ? m_listPolygonSeries.Count : 0;
                for (int i = listPolygonSeriesCount - 1; i >= 0; i--)
                {
                    // Polygons not flagged as behind take the first slots, walked from the last
                    // index down.
                    if (!m_listPolygonSeries[i].m_bBehind)
                    {
                        xo_cache.Add(m_listPolygonSeries[i]);
                    }
                }
                int listBandsCount = m_listBands != null ? m_listBands.Count : 0;
                for (int i = listBandsCount - 1; i >= 0; i--)
                {
                    if (!m_listBands[i].m_bIsBehind)
                    {
                        xo_cache.Add(m_listBands[i]);
                    }
                }
                // Constant lines, stock sticks, point lines, area, high-low and intensity mesh
                // lists are read with no null check. In this branch those lists must exist, even
                // when empty.
                int listConstantLineSeriesCount = m_listConstantLineSeries.Count;
                for (int i = listConstantLineSeriesCount - 1; i >= 0; i--)
                {
                    if (!m_listConstantLineSeries[i].m_bIsBehind)
                    {
                        xo_cache.Add(m_listConstantLineSeries[i]);
                    }
                }
                int listLinePointSeriesCount = m_listLineCollections != null ? m_listLineCollections.Count : 0;
                for (int i = listLinePointSeriesCount - 1; i >= 0; i--)
                {
                    if (!m_listLineCollections[i].m_bBehind)
                    {
                        xo_cache.Add(m_listLineCollections[i]);
                    }
                }
                // This count is kept and used again by the later loop that adds stock sticks
                // flagged as behind line series.
                int listStockStickSeriesCount = m_listStockStickSeries.Count;
                for (int i = listStockStickSeriesCount - 1; i >= 0; i--)
                {
                    if (!m_listStockStickSeries[i].m_bBehindLineSeries)
                    {
                        xo_cache.Add(m_listStockStickSeries[i]);
                    }
                }
                // From here to the bar series, every item of each unsplit type is added in reverse
                // index order, with no flag test.
                int listDigitalLineSeriesCount = m_listDigitalLineSeries != null ? m_listDigitalLineSeries.Count : 0;
                for (int i = listDigitalLineSeriesCount - 1; i >= 0; i--)
                {
                    xo_cache.Add(m_listDigitalLineSeries[i]);
                }
                int listLiteFreeformLineSeriesCount = m_listLiteFreeformLineSeries != null ? m_listLiteFreeformLineSeries.Count : 0;
                for (int i = listLiteFreeformLineSeriesCount - 1; i >= 0; i--)
                {
                    xo_cache.Add(m_listLiteFreeformLineSeries[i]);
                }
                int listLiteLineSeriesCount = m_listLiteLineSeries != null ? m_listLiteLineSeries.Count : 0;
                for (int i = listLiteLineSeriesCount - 1; i >= 0; i--)
                {
                    xo_cache.Add(m_listLiteLineSeries[i]);
                }
                int listSampleDataBlockSeriesCount = m_listSampleDataBlockSeries != null ? m_listSampleDataBlockSeries.Count : 0;
                for (int i = listSampleDataBlockSeriesCount - 1; i >= 0; i--)
                {
                    xo_cache.Add(m_listSampleDataBlockSeries[i]);
                }
                int listFreeformPointLineSeriesCount = m_listFreeformPointLineSeries != null ? m_listFreeformPointLineSeries.Count : 0;
                for (int i = listFreeformPointLineSeriesCount - 1; i >= 0; i--)
                {
                    xo_cache.Add(m_listFreeformPointLineSeries[i]);
                }
                int listPointLineSeriesCount = m_listPointLineSeries.Count;
                for (int i = listPointLineSeriesCount - 1; i >= 0; i--)
                {
                    xo_cache.Add(m_listPointLineSeries[i]);
                }
                int listSampleDataSeriesCount = m_listSampleDataSeries != null ? m_listSampleDataSeries.Count : 0;
                for (int i = listSampleDataSeriesCount - 1; i >= 0; i--)
                {
                    xo_cache.Add(m_listSampleDataSeries[i]);
                }
                int listAreaSeriesCount = m_listAreaSeries.Count;
                for (int i = listAreaSeriesCount - 1; 0 <= i; i--)
                {
                    xo_cache.Add(m_listAreaSeries[i]);
                }
                int listHighLowSeriesCount = m_listHighLowSeries.Count;
                for (int i = listHighLowSeriesCount - 1; 0 <= i; i--)
                {
                    xo_cache.Add(m_listHighLowSeries[i]);
                }
                // Stock sticks flagged as behind line series come right after high-low series,
                // matching where the z-index branch places its non-negative stock sticks.
                for (int i = listStockStickSeriesCount - 1; i >= 0; i--)
                {
                    if (m_listStockStickSeries[i].m_bBehindLineSeries)
                    {
                        xo_cache.Add(m_listStockStickSeries[i]);
                    }
                }
                int listIntensityMeshSeriesCount = m_listIntensityMeshSeries.Count;
                for (int i = listIntensityMeshSeriesCount - 1; i >= 0; i--)
                {
                    xo_cache.Add(m_listIntensityMeshSeries[i]);
                }
                int listIntensityGridSeriesCount = m_listIntensityGridSeries != null ? m_listIntensityGridSeries.Count : 0;
                for (int i = listIntensityGridSeriesCount - 1; i >= 0; i--)
                {
                    xo_cache.Add(m_listIntensityGridSeries[i]);
                }
                int listBarSeriesCount = m_listBarSeries != null ? m_listBarSeries.Count : 0;
                for (int i = listBarSeriesCount - 1; i >= 0; i--)
                {
                    xo_cache.Add(m_listBarSeries[i]);
                }
                // The behind halves of line collections, constant lines, bands and polygons
                // follow, in the reverse of their first-pass order. Together with each first loop,
                // this covers every item once.
                for (int i = listLinePointSeriesCount - 1; i >= 0; i--)
                {
                    if (m_listLineCollections[i].m_bBehind)
                    {
                        xo_cache.Add(m_listLineCollections[i]);
                    }
                }
                for (int i = listConstantLineSeriesCount - 1; i >= 0; i--)
                {
                    if (m_listConstantLineSeries[i].m_bIsBehind)
                    {
                        xo_cache.Add(m_listConstantLineSeries[i]);
                    }
                }
                for (int i = listBandsCount - 1; i >= 0; i--)
                {
                    if (m_listBands[i].m_bIsBehind)
                    {
                        xo_cache.Add(m_listBands[i]);
                    }
                }
                for (int i = listPolygonSeriesCount - 1; i >= 0; i--)
                {
                    if (m_listPolygonSeries[i].m_bBehind)
                    {
                        xo_cache.Add(m_listPolygonSeries[i]);
                    }
                }
            }
            // If every list is empty or null (where null is allowed), the result is an empty list,
            // not null.
            return xo_cache;
        }
    }
}
