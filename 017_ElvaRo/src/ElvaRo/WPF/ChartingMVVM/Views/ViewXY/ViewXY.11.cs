/*
 * Builds one flat, ordered list of references to the XY view's series, bands, constant lines, line
 * collections and polygons, reading every series-type list the view holds. RefZIndexSeries chooses
 * between two orderings: by each item's ZIndex when the chart's XY view has m_bApplyZIndex set, or
 * otherwise by each item's behind flag. In both orderings, polygons, bands, constant lines, line
 * collections and stock series are split into two complementary groups: one added before the
 * unsplit types and one added after them. As a result, every item of each list read appears
 * exactly once.
 */
using System.Collections.Generic;
using System.Linq;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
    {
    /// <summary>
    /// XY graph view. Allows super-fast data visualization in XY graph.
    /// </summary>
    public partial class ViewXY:View2D
        {
		/// <summary>
		/// List of series that have Z index
		/// </summary>
		private List<SeriesBaseXY> RefZIndexSeries()
			{
			// The result holds references only; the source lists are not reordered, because
			// OrderBy and Reverse produce new sequences and the flag branch only reads by index.
			List<SeriesBaseXY> refs = new List<SeriesBaseXY>();

			// A null ChartPrivate falls through to the flag-based branch. In this branch, OrderBy
			// followed by Reverse gives descending ZIndex; because OrderBy is stable, items with
			// equal ZIndex come out in reverse list order, like the index-descending loops of the
			// other branch.
			if (ChartPrivate != null && ChartPrivate.m_viewXY.m_bApplyZIndex)
				{

				if (m_listPolygonSeries!=null)
					{
					// Only polygons with a nonzero ZIndex, negative ones included, join the front
					// group; polygons with ZIndex 0 are added at the very end. Example: ZIndex
					// values 2, 0, 5, -1 yield 5, 2, -1 here and the 0 last.
					foreach (PolygonSeries ps in
						m_listPolygonSeries.Where(o => o.ZIndex != 0).OrderBy(o => o.ZIndex).Reverse())
						{
						refs.Add(ps);
						}
					}

				if (m_listBands != null)
					{
					foreach (Band bi in
						m_listBands.Where(o => o.ZIndex != 0).OrderBy(o => o.ZIndex).Reverse())
						{
						refs.Add(bi);
						}
					}
				if (m_listConstantLineSeries != null)
					{
					foreach (ConstantLine cl in
						m_listConstantLineSeries.Where(o => o.ZIndex != 0).OrderBy(o => o.ZIndex).Reverse())
						{
							refs.Add(cl);
						}
					}

				if (m_listLineCollections != null)
					{
					foreach (LineCollection lci in
						m_listLineCollections.Where(o => o.ZIndex != 0).OrderBy(o => o.ZIndex).Reverse())
						{
							refs.Add(lci);
						}
					}

				// Nonzero-ZIndex stock series join the front group; those with ZIndex 0 are added
				// later, right after the high-low series.
				if (m_listStockStickSeries != null)
					{
					foreach (StockSeries ssi in
						m_listStockStickSeries.Where(o => o.ZIndex != 0).OrderBy(o => o.ZIndex).Reverse())
						{
							refs.Add(ssi);
						}
					}

				// From here each type is added whole, sorted by descending ZIndex within its own
				// list only, so ZIndex never interleaves items of different types.
				if (m_listDigitalLineSeries != null)
					{
					foreach (DigitalLineSeries dl in
						m_listDigitalLineSeries.OrderBy(o => o.ZIndex).Reverse())
						{
							refs.Add(dl);
						}
					}
				if (m_listLiteFreeformLineSeries != null)
					{
					foreach (LiteFreeformLineSeries ll in
						m_listLiteFreeformLineSeries.OrderBy(o => o.ZIndex).Reverse())
						{
							refs.Add(ll);
						}
					}
				if (m_listLiteLineSeries != null)
					{
					foreach (LiteLineSeries ll in
						m_listLiteLineSeries.OrderBy(o => o.ZIndex).Reverse())
						{
							refs.Add(ll);
						}
					}

				if (m_listSampleDataBlockSeries != null)
					{
					foreach (SampleDataBlockSeries sd in
						m_listSampleDataBlockSeries.OrderBy(o => o.ZIndex).Reverse())
						{
							refs.Add(sd);
						}
					}

				if (m_listFreeformPointLineSeries != null)
					{
					foreach (FreeformPointLineSeries fl in
						m_listFreeformPointLineSeries.OrderBy(o => o.ZIndex).Reverse())
						{
							refs.Add(fl);
						}
					}
				if (m_listPointLineSeries != null)
					{
					foreach (PointLineSeries pl in
						m_listPointLineSeries.OrderBy(o => o.ZIndex).Reverse())
						{
							refs.Add(pl);
						}
					}
				if (m_listSampleDataSeries!=null)
					{
					foreach (SampleDataSeries sd in
						m_listSampleDataSeries.OrderBy(o => o.ZIndex).Reverse())
						{
						refs.Add(sd);
						}
					}
				if (m_listAreaSeries != null)
					{
					foreach (AreaSeries asi in
						m_listAreaSeries.OrderBy(o => o.ZIndex).Reverse())
						{
							refs.Add(asi);
						}
					}
				if (m_listHighLowSeries != null)
					{
					foreach (HighLowSeries hl in
						m_listHighLowSeries.OrderBy(o => o.ZIndex).Reverse())
						{
							refs.Add(hl);
						}
					}
				// This is the complement of the earlier stock pass, so each stock series appears
				// once; all keys here are 0, so OrderBy keeps list order and Reverse simply
				// reverses it.
				if (m_listStockStickSeries!=null)
					{
					foreach (StockSeries ssi in
						m_listStockStickSeries.Where(o => o.ZIndex == 0).OrderBy(o => o.ZIndex).Reverse())
						{
						refs.Add(ssi);
						}
					}
				if (m_listIntensityMeshSeries != null)
					{
					foreach (IntensityMeshSeries im in
						m_listIntensityMeshSeries.OrderBy(o => o.ZIndex).Reverse())
						{
							refs.Add(im);
						}
					}
				if (m_listIntensityGridSeries != null)
					{
					foreach (IntensityGridSeries ig in
						m_listIntensityGridSeries.OrderBy(o => o.ZIndex).Reverse())
						{
							refs.Add(ig);
						}
					}
				if (m_listBarSeries != null)
					{
					foreach (BarSeries bs in
						m_listBarSeries.OrderBy(o => o.ZIndex).Reverse())
						{
							refs.Add(bs);
						}
					}

				// The zero-ZIndex items of the remaining split types close the list in the reverse
				// of their front-group type order: line collections, constant lines, bands, then
				// polygons.
				if (m_listLineCollections != null)
					{
					foreach (LineCollection lci in
						m_listLineCollections.Where(o => o.ZIndex == 0).OrderBy(o => o.ZIndex).Reverse())
						{
						refs.Add(lci);
						}
					}

				if (m_listConstantLineSeries != null)
					{
					foreach (ConstantLine cl in
						m_listConstantLineSeries.Where(o => o.ZIndex == 0).OrderBy(o => o.ZIndex).Reverse())
						{
						refs.Add(cl);
						}
					}

				if (m_listBands != null)
					{
					foreach (Band bi in
						m_listBands.Where(o => o.ZIndex == 0).OrderBy(o => o.ZIndex).Reverse())
						{
						refs.Add(bi);
						}
					}

				if (m_listPolygonSeries != null)
					{
					foreach (PolygonSeries ps in
						m_listPolygonSeries.Where(o => o.ZIndex == 0).OrderBy(o => o.ZIndex).Reverse())
						{
						refs.Add(ps);
						}
					}
				}
			else
				{
				// Each list is walked from last index to first. Polygons with m_bBehind false open
				// the list, and those with it true are appended at the very end, mirroring the
				// ZIndex branch.
				int c = m_listPolygonSeries != null ? m_listPolygonSeries.Count : 0;
				for (int i = c - 1; i >= 0; i--)
					{
					if (m_listPolygonSeries[i].m_bBehind == false)
						{
						refs.Add(m_listPolygonSeries[i]);
						}
					}
				int sC = m_listBands != null ? m_listBands.Count : 0;
				for (int i = sC - 1; i >= 0; i--)
					{
					if (m_listBands[i].m_bIsBehind == false)
						{
						refs.Add(m_listBands[i]);
						}
					}
				// Unlike the polygon and band counts, this reads Count directly, so the list must
				// be non-null when this branch runs.
				int lC = m_listConstantLineSeries.Count;
				for (int i = lC - 1; i >= 0; i--)
					{
					if (m_listConstantLineSeries[i].m_bIsBehind == false)
						{
						refs.Add(m_listConstantLineSeries[i]);
						}
					}

				int lcC = m_listLineCollections != null ? m_listLineCollections.Count : 0;
				for (int i = lcC - 1; i >= 0; i--)
					{
					if (m_listLineCollections[i].m_bBehind == false)
						{
						refs.Add(m_listLineCollections[i]);
						}
					}

				// ssC is kept for the second stock pass after the high-low series, which picks the
				// stock series whose m_bBehindLineSeries is true.
				int ssC = m_listStockStickSeries.Count;
				for (int i = ssC - 1; i >= 0; i--)
					{
					if (m_listStockStickSeries[i].m_bBehindLineSeries == false)
						{
						refs.Add(m_listStockStickSeries[i]);
						}
					}

				// The types from here to the second stock pass have no behind flag and are added
				// in full.
				int c2 = m_listDigitalLineSeries != null ? m_listDigitalLineSeries.Count : 0;
				for (int i = c2 - 1; i >= 0; i--)
					{
					refs.Add(m_listDigitalLineSeries[i]);
					}

				int ll1C = m_listLiteFreeformLineSeries != null ? m_listLiteFreeformLineSeries.Count : 0;
				for (int i = ll1C - 1; i >= 0; i--)
					{
					refs.Add(m_listLiteFreeformLineSeries[i]);
					}

				int ll2C = m_listLiteLineSeries != null ? m_listLiteLineSeries.Count : 0;
				for (int i = ll2C - 1; i >= 0; i--)
					{
					refs.Add(m_listLiteLineSeries[i]);
					}

				int ssbC = m_listSampleDataBlockSeries != null ? m_listSampleDataBlockSeries.Count : 0;
				for (int i = ssbC - 1; i >= 0; i--)
					{
					refs.Add(m_listSampleDataBlockSeries[i]);
					}

				int flC = m_listFreeformPointLineSeries != null ? m_listFreeformPointLineSeries.Count : 0;
				for (int i = flC - 1; i >= 0; i--)
					{
					refs.Add(m_listFreeformPointLineSeries[i]);
					}

				for (int i = m_listPointLineSeries.Count - 1; i >= 0; i--)
					{
					refs.Add(m_listPointLineSeries[i]);
					}

				int ssdC = m_listSampleDataSeries != null ? m_listSampleDataSeries.Count : 0;
				for (int i = ssdC - 1; i >= 0; i--)
					{
					refs.Add(m_listSampleDataSeries[i]);
					}

				for (int i = m_listAreaSeries.Count - 1; 0 <= i; i--)
					{
					refs.Add(m_listAreaSeries[i]);
					}

				for (int i = m_listHighLowSeries.Count - 1; 0 <= i; i--)
					{
					refs.Add(m_listHighLowSeries[i]);
					}

				// This pass uses the complementary flag test to the first stock pass, so each
				// stock series is added exactly once.
				for (int i = ssC - 1; i >= 0; i--)
					{
					if (m_listStockStickSeries[i].m_bBehindLineSeries)
						{
						refs.Add(m_listStockStickSeries[i]);
						}
					}

				for (int i = m_listIntensityMeshSeries.Count - 1; i >= 0; i--)
					{
					refs.Add(m_listIntensityMeshSeries[i]);
					}

				int igC = m_listIntensityGridSeries != null ? m_listIntensityGridSeries.Count : 0;
				for (int i = igC - 1; i >= 0; i--)
					{
					refs.Add(m_listIntensityGridSeries[i]);
					}

				int bsC = m_listBarSeries != null ? m_listBarSeries.Count : 0;
				for (int i = bsC - 1; i >= 0; i--)
					{
					refs.Add(m_listBarSeries[i]);
					}

				// The back-group passes reuse the counts lcC, lC, sC and c taken earlier and pick
				// the items whose flag is true, in the reverse of the front-group type order.
				for (int i = lcC - 1; i >= 0; i--)
					{
					if (m_listLineCollections[i].m_bBehind)
						{
						refs.Add(m_listLineCollections[i]);
						}
					}
				for (int i = lC - 1; i >= 0; i--)
					{
					if (m_listConstantLineSeries[i].m_bIsBehind)
						{
						refs.Add(m_listConstantLineSeries[i]);
						}
					}

				for (int i = sC - 1; i >= 0; i--)
					{
					if (m_listBands[i].m_bIsBehind)
						{
						refs.Add(m_listBands[i]);
						}
					}

				for (int i = c - 1; i >= 0; i--)
					{
					if (m_listPolygonSeries[i].m_bBehind)
						{
						refs.Add(m_listPolygonSeries[i]);
						}
					}
				}

			// A new list is returned on each call; it is empty when every list read is empty or is
			// null and guarded.
			return refs;
			}
		}
    }
