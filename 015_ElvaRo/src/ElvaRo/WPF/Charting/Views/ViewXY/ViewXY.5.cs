/*
 * Flattens the view's per-type series lists into one list ordered front to back, so the first
 * entry is the top-most series and the last is the rear-most. When rbemg is present and its
 * m_viewXY.m_bApplyZIndex flag is set, each type's series are ordered by SeriesIndex, highest
 * first. Otherwise they are ordered by position in their list, last item first. The types run in a
 * fixed sequence in both branches. Polygons, bands, constant lines, line collections and stock
 * series are split by their behind flags: their front parts lead the list, their rear parts trail
 * it in mirrored order, and the types without such a flag sit between them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.ImageExport;
using ElvaRo.WPF.Charting.MouseInteraction;
using ElvaRo.WPF.Charting.SeriesXY;
using Range = ElvaRo.WPF.Charting.Axes.Range;

namespace ElvaRo.WPF.Charting.Views.ViewXY
{
	public partial class ViewXY : View2D
	{
	/// <summary>
	/// Collects all series of this view, the top-most first and the rear-most last.
	/// </summary>
	private List<ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY> GetSeriesTopmostFirst()
    {
      // A new list is built on every call, so a caller can reorder or trim the result without
      // touching the view's own series lists; the entries are the same series objects the view
      // holds.
      List<ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY> seriesBaseXylist = new List<ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY>();
      // Both conditions must hold to sort by SeriesIndex; a null rbemg alone sends control to the
      // list-order branch below.
      if (this.rbemg != null && this.rbemg.m_viewXY.m_bApplyZIndex)
      {
        // In this branch every list is checked for null before use, and a null list simply adds
        // nothing.
        if (this.m_listPolygonSeries != null)
        {
          // OrderBy sorts ascending and Reverse flips it, giving highest SeriesIndex first. For
          // example, list [A(2), B(0), C(5)] sorts to B, A, C and reverses to C, A, B. OrderBy is
          // stable, so two series with equal SeriesIndex come out with the later list item first,
          // the same order the other branch gives.
          foreach (ElvaRo.WPF.Charting.SeriesXY.PolygonSeries polygonSeries in this.m_listPolygonSeries.Where<ElvaRo.WPF.Charting.SeriesXY.PolygonSeries>((Func<ElvaRo.WPF.Charting.SeriesXY.PolygonSeries, bool>) (series => !series.m_bBehind)).OrderBy<ElvaRo.WPF.Charting.SeriesXY.PolygonSeries, int>((Func<ElvaRo.WPF.Charting.SeriesXY.PolygonSeries, int>) (series => series.SeriesIndex)).Reverse<ElvaRo.WPF.Charting.SeriesXY.PolygonSeries>())
            seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) polygonSeries);
        }
        // Bands not flagged m_bIsBehind come right after the front polygons and ahead of every
        // other type.
        if (this.m_listBands != null)
        {
          foreach (ElvaRo.WPF.Charting.SeriesXY.Band band in this.m_listBands.Where<ElvaRo.WPF.Charting.SeriesXY.Band>((Func<ElvaRo.WPF.Charting.SeriesXY.Band, bool>) (series => !series.m_bIsBehind)).OrderBy<ElvaRo.WPF.Charting.SeriesXY.Band, int>((Func<ElvaRo.WPF.Charting.SeriesXY.Band, int>) (series => series.SeriesIndex)).Reverse<ElvaRo.WPF.Charting.SeriesXY.Band>())
            seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) band);
        }
        // Only constant lines with m_bIsBehind false are taken here; the rest are added near the
        // end, at the mirrored position.
        if (this.m_listConstantLineSeries != null)
        {
          foreach (ElvaRo.WPF.Charting.SeriesXY.ConstantLine constantLine in this.m_listConstantLineSeries.Where<ElvaRo.WPF.Charting.SeriesXY.ConstantLine>((Func<ElvaRo.WPF.Charting.SeriesXY.ConstantLine, bool>) (series => !series.m_bIsBehind)).OrderBy<ElvaRo.WPF.Charting.SeriesXY.ConstantLine, int>((Func<ElvaRo.WPF.Charting.SeriesXY.ConstantLine, int>) (series => series.SeriesIndex)).Reverse<ElvaRo.WPF.Charting.SeriesXY.ConstantLine>())
            seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) constantLine);
        }
        // Line collections are split on m_bBehind; this pass takes those without it, the pass
        // further down takes the others.
        if (this.m_listLineCollections != null)
        {
          foreach (ElvaRo.WPF.Charting.SeriesXY.LineCollection lineCollection in this.m_listLineCollections.Where<ElvaRo.WPF.Charting.SeriesXY.LineCollection>((Func<ElvaRo.WPF.Charting.SeriesXY.LineCollection, bool>) (series => !series.m_bBehind)).OrderBy<ElvaRo.WPF.Charting.SeriesXY.LineCollection, int>((Func<ElvaRo.WPF.Charting.SeriesXY.LineCollection, int>) (series => series.SeriesIndex)).Reverse<ElvaRo.WPF.Charting.SeriesXY.LineCollection>())
            seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) lineCollection);
        }
        // Stock series use m_bBehindLineSeries rather than a plain behind flag. Those with it
        // false land ahead of the line-type series that follow; those with it true are added after
        // the high-low series.
        if (this.m_listStockStickSeries != null)
        {
          foreach (ElvaRo.WPF.Charting.SeriesXY.StockSeries stockSeries in this.m_listStockStickSeries.Where<ElvaRo.WPF.Charting.SeriesXY.StockSeries>((Func<ElvaRo.WPF.Charting.SeriesXY.StockSeries, bool>) (series => !series.m_bBehindLineSeries)).OrderBy<ElvaRo.WPF.Charting.SeriesXY.StockSeries, int>((Func<ElvaRo.WPF.Charting.SeriesXY.StockSeries, int>) (series => series.SeriesIndex)).Reverse<ElvaRo.WPF.Charting.SeriesXY.StockSeries>())
            seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) stockSeries);
        }
        // From here through the high-low series, each type has no behind flag, so every series of
        // that type is added, in one block, between the front and rear halves.
        if (this.m_listDigitalLineSeries != null)
        {
          foreach (ElvaRo.WPF.Charting.SeriesXY.DigitalLineSeries digitalLineSeries in this.m_listDigitalLineSeries.OrderBy<ElvaRo.WPF.Charting.SeriesXY.DigitalLineSeries, int>((Func<ElvaRo.WPF.Charting.SeriesXY.DigitalLineSeries, int>) (series => series.SeriesIndex)).Reverse<ElvaRo.WPF.Charting.SeriesXY.DigitalLineSeries>())
            seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) digitalLineSeries);
        }
        // Lite freeform line series follow the digital line series, highest SeriesIndex first.
        if (this.m_listLiteFreeformLineSeries != null)
        {
          foreach (ElvaRo.WPF.Charting.SeriesXY.LiteFreeformLineSeries freeformLineSeries in this.m_listLiteFreeformLineSeries.OrderBy<ElvaRo.WPF.Charting.SeriesXY.LiteFreeformLineSeries, int>((Func<ElvaRo.WPF.Charting.SeriesXY.LiteFreeformLineSeries, int>) (series => series.SeriesIndex)).Reverse<ElvaRo.WPF.Charting.SeriesXY.LiteFreeformLineSeries>())
            seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) freeformLineSeries);
        }
        // Lite line series come next; the position of each block sets which type is reported in
        // front of which.
        if (this.m_listLiteLineSeries != null)
        {
          foreach (ElvaRo.WPF.Charting.SeriesXY.LiteLineSeries liteLineSeries in this.m_listLiteLineSeries.OrderBy<ElvaRo.WPF.Charting.SeriesXY.LiteLineSeries, int>((Func<ElvaRo.WPF.Charting.SeriesXY.LiteLineSeries, int>) (series => series.SeriesIndex)).Reverse<ElvaRo.WPF.Charting.SeriesXY.LiteLineSeries>())
            seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) liteLineSeries);
        }
        // Sample data block series sit after the lite line series and before the freeform point
        // line series.
        if (this.m_listSampleDataBlockSeries != null)
        {
          foreach (ElvaRo.WPF.Charting.SeriesXY.SampleDataBlockSeries dataBlockSeries in this.m_listSampleDataBlockSeries.OrderBy<ElvaRo.WPF.Charting.SeriesXY.SampleDataBlockSeries, int>((Func<ElvaRo.WPF.Charting.SeriesXY.SampleDataBlockSeries, int>) (series => series.SeriesIndex)).Reverse<ElvaRo.WPF.Charting.SeriesXY.SampleDataBlockSeries>())
            seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) dataBlockSeries);
        }
        // Freeform point line series are placed ahead of the plain point line series.
        if (this.m_listFreeformPointLineSeries != null)
        {
          foreach (ElvaRo.WPF.Charting.SeriesXY.FreeformPointLineSeries pointLineSeries in this.m_listFreeformPointLineSeries.OrderBy<ElvaRo.WPF.Charting.SeriesXY.FreeformPointLineSeries, int>((Func<ElvaRo.WPF.Charting.SeriesXY.FreeformPointLineSeries, int>) (series => series.SeriesIndex)).Reverse<ElvaRo.WPF.Charting.SeriesXY.FreeformPointLineSeries>())
            seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) pointLineSeries);
        }
        // Point line series, highest SeriesIndex first, come before sample data series.
        if (this.m_listPointLineSeries != null)
        {
          foreach (ElvaRo.WPF.Charting.SeriesXY.PointLineSeries pointLineSeries in this.m_listPointLineSeries.OrderBy<ElvaRo.WPF.Charting.SeriesXY.PointLineSeries, int>((Func<ElvaRo.WPF.Charting.SeriesXY.PointLineSeries, int>) (series => series.SeriesIndex)).Reverse<ElvaRo.WPF.Charting.SeriesXY.PointLineSeries>())
            seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) pointLineSeries);
        }
        // Sample data series follow and precede the area series.
        if (this.m_listSampleDataSeries != null)
        {
          foreach (ElvaRo.WPF.Charting.SeriesXY.SampleDataSeries sampleDataSeries in this.m_listSampleDataSeries.OrderBy<ElvaRo.WPF.Charting.SeriesXY.SampleDataSeries, int>((Func<ElvaRo.WPF.Charting.SeriesXY.SampleDataSeries, int>) (series => series.SeriesIndex)).Reverse<ElvaRo.WPF.Charting.SeriesXY.SampleDataSeries>())
            seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) sampleDataSeries);
        }
        // Area series are added after all the line-type series in this flagless block.
        if (this.m_listAreaSeries != null)
        {
          foreach (ElvaRo.WPF.Charting.SeriesXY.AreaSeries areaSeries in this.m_listAreaSeries.OrderBy<ElvaRo.WPF.Charting.SeriesXY.AreaSeries, int>((Func<ElvaRo.WPF.Charting.SeriesXY.AreaSeries, int>) (series => series.SeriesIndex)).Reverse<ElvaRo.WPF.Charting.SeriesXY.AreaSeries>())
            seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) areaSeries);
        }
        // High-low series close the block of types without a behind flag.
        if (this.m_listHighLowSeries != null)
        {
          foreach (ElvaRo.WPF.Charting.SeriesXY.HighLowSeries highLowSeries in this.m_listHighLowSeries.OrderBy<ElvaRo.WPF.Charting.SeriesXY.HighLowSeries, int>((Func<ElvaRo.WPF.Charting.SeriesXY.HighLowSeries, int>) (series => series.SeriesIndex)).Reverse<ElvaRo.WPF.Charting.SeriesXY.HighLowSeries>())
            seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) highLowSeries);
        }
        // The second stock pass takes the series with m_bBehindLineSeries true, placing them
        // behind every line, area and high-low series but ahead of the intensity and bar series.
        if (this.m_listStockStickSeries != null)
        {
          foreach (ElvaRo.WPF.Charting.SeriesXY.StockSeries stockSeries in this.m_listStockStickSeries.Where<ElvaRo.WPF.Charting.SeriesXY.StockSeries>((Func<ElvaRo.WPF.Charting.SeriesXY.StockSeries, bool>) (series => series.m_bBehindLineSeries)).OrderBy<ElvaRo.WPF.Charting.SeriesXY.StockSeries, int>((Func<ElvaRo.WPF.Charting.SeriesXY.StockSeries, int>) (series => series.SeriesIndex)).Reverse<ElvaRo.WPF.Charting.SeriesXY.StockSeries>())
            seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) stockSeries);
        }
        // Intensity mesh series follow the rear stock series.
        if (this.m_listIntensityMeshSeries != null)
        {
          foreach (ElvaRo.WPF.Charting.SeriesXY.IntensityMeshSeries meshSeries in this.m_listIntensityMeshSeries.OrderBy<ElvaRo.WPF.Charting.SeriesXY.IntensityMeshSeries, int>((Func<ElvaRo.WPF.Charting.SeriesXY.IntensityMeshSeries, int>) (series => series.SeriesIndex)).Reverse<ElvaRo.WPF.Charting.SeriesXY.IntensityMeshSeries>())
            seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) meshSeries);
        }
        // Intensity grid series come after the mesh series.
        if (this.m_listIntensityGridSeries != null)
        {
          foreach (ElvaRo.WPF.Charting.SeriesXY.IntensityGridSeries intensityGridSeries in this.m_listIntensityGridSeries.OrderBy<ElvaRo.WPF.Charting.SeriesXY.IntensityGridSeries, int>((Func<ElvaRo.WPF.Charting.SeriesXY.IntensityGridSeries, int>) (series => series.SeriesIndex)).Reverse<ElvaRo.WPF.Charting.SeriesXY.IntensityGridSeries>())
            seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) intensityGridSeries);
        }
        // Bar series are the last type added without a behind flag.
        if (this.m_listBarSeries != null)
        {
          foreach (ElvaRo.WPF.Charting.SeriesXY.BarSeries barSeries in this.m_listBarSeries.OrderBy<ElvaRo.WPF.Charting.SeriesXY.BarSeries, int>((Func<ElvaRo.WPF.Charting.SeriesXY.BarSeries, int>) (series => series.SeriesIndex)).Reverse<ElvaRo.WPF.Charting.SeriesXY.BarSeries>())
            seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) barSeries);
        }
        // The rear groups run in the reverse of the front order: line collections, constant lines,
        // bands, polygons. A rear polygon is therefore the rear-most entry, while a front polygon
        // is the first.
        if (this.m_listLineCollections != null)
        {
          foreach (ElvaRo.WPF.Charting.SeriesXY.LineCollection lineCollection in this.m_listLineCollections.Where<ElvaRo.WPF.Charting.SeriesXY.LineCollection>((Func<ElvaRo.WPF.Charting.SeriesXY.LineCollection, bool>) (series => series.m_bBehind)).OrderBy<ElvaRo.WPF.Charting.SeriesXY.LineCollection, int>((Func<ElvaRo.WPF.Charting.SeriesXY.LineCollection, int>) (series => series.SeriesIndex)).Reverse<ElvaRo.WPF.Charting.SeriesXY.LineCollection>())
            seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) lineCollection);
        }
        // Constant lines with m_bIsBehind set come after the rear line collections.
        if (this.m_listConstantLineSeries != null)
        {
          foreach (ElvaRo.WPF.Charting.SeriesXY.ConstantLine constantLine in this.m_listConstantLineSeries.Where<ElvaRo.WPF.Charting.SeriesXY.ConstantLine>((Func<ElvaRo.WPF.Charting.SeriesXY.ConstantLine, bool>) (series => series.m_bIsBehind)).OrderBy<ElvaRo.WPF.Charting.SeriesXY.ConstantLine, int>((Func<ElvaRo.WPF.Charting.SeriesXY.ConstantLine, int>) (series => series.SeriesIndex)).Reverse<ElvaRo.WPF.Charting.SeriesXY.ConstantLine>())
            seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) constantLine);
        }
        // Rear bands come after the rear constant lines and before the rear polygons.
        if (this.m_listBands != null)
        {
          foreach (ElvaRo.WPF.Charting.SeriesXY.Band band in this.m_listBands.Where<ElvaRo.WPF.Charting.SeriesXY.Band>((Func<ElvaRo.WPF.Charting.SeriesXY.Band, bool>) (series => series.m_bIsBehind)).OrderBy<ElvaRo.WPF.Charting.SeriesXY.Band, int>((Func<ElvaRo.WPF.Charting.SeriesXY.Band, int>) (series => series.SeriesIndex)).Reverse<ElvaRo.WPF.Charting.SeriesXY.Band>())
            seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) band);
        }
        if (this.m_listPolygonSeries != null)
        {
          // Polygons with m_bBehind set are added last of all, so they end up at the back of the
          // returned order.
          foreach (ElvaRo.WPF.Charting.SeriesXY.PolygonSeries polygonSeries in this.m_listPolygonSeries.Where<ElvaRo.WPF.Charting.SeriesXY.PolygonSeries>((Func<ElvaRo.WPF.Charting.SeriesXY.PolygonSeries, bool>) (series => series.m_bBehind)).OrderBy<ElvaRo.WPF.Charting.SeriesXY.PolygonSeries, int>((Func<ElvaRo.WPF.Charting.SeriesXY.PolygonSeries, int>) (series => series.SeriesIndex)).Reverse<ElvaRo.WPF.Charting.SeriesXY.PolygonSeries>())
            seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) polygonSeries);
        }
      }
      else
      {
        // Without z-index sorting, list position decides the order, and the later item in a list
        // counts as nearer the front. num1 is kept so the rear-polygon pass at the end walks the
        // same range.
        int num1 = this.m_listPolygonSeries != null ? this.m_listPolygonSeries.Count : 0;
        // Walking from Count - 1 down to 0 gives the later-first order; with a count of 0 the loop
        // starts at -1 and adds nothing.
        for (int index = num1 - 1; index >= 0; --index)
        {
          if (!this.m_listPolygonSeries[index].m_bBehind)
            seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) this.m_listPolygonSeries[index]);
        }
        // num2 is reused by the rear-band pass, and a null band list counts as empty.
        int num2 = this.m_listBands != null ? this.m_listBands.Count : 0;
        for (int index = num2 - 1; index >= 0; --index)
        {
          if (!this.m_listBands[index].m_bIsBehind)
            seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) this.m_listBands[index]);
        }
        // count1 is captured once and reused by the rear constant-line pass, so both passes cover
        // the same indices.
        int count1 = this.m_listConstantLineSeries.Count;
        for (int index = count1 - 1; index >= 0; --index)
        {
          if (!this.m_listConstantLineSeries[index].m_bIsBehind)
            seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) this.m_listConstantLineSeries[index]);
        }
        // num3 serves both line-collection passes; a null list gives 0 and both loops are skipped.
        int num3 = this.m_listLineCollections != null ? this.m_listLineCollections.Count : 0;
        for (int index = num3 - 1; index >= 0; --index)
        {
          if (!this.m_listLineCollections[index].m_bBehind)
            seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) this.m_listLineCollections[index]);
        }
        // count2 feeds both stock passes; the first adds series with m_bBehindLineSeries false.
        int count2 = this.m_listStockStickSeries.Count;
        for (int index = count2 - 1; index >= 0; --index)
        {
          if (!this.m_listStockStickSeries[index].m_bBehindLineSeries)
            seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) this.m_listStockStickSeries[index]);
        }
        // Digital line series have no behind flag, so every item is added, last to first.
        for (int index = (this.m_listDigitalLineSeries != null ? this.m_listDigitalLineSeries.Count : 0) - 1; index >= 0; --index)
          seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) this.m_listDigitalLineSeries[index]);
        // Lite freeform line series are added whole, a null list adding nothing.
        for (int index = (this.m_listLiteFreeformLineSeries != null ? this.m_listLiteFreeformLineSeries.Count : 0) - 1; index >= 0; --index)
          seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) this.m_listLiteFreeformLineSeries[index]);
        // Lite line series follow in reverse list order.
        for (int index = (this.m_listLiteLineSeries != null ? this.m_listLiteLineSeries.Count : 0) - 1; index >= 0; --index)
          seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) this.m_listLiteLineSeries[index]);
        // Sample data block series, last item first.
        for (int index = (this.m_listSampleDataBlockSeries != null ? this.m_listSampleDataBlockSeries.Count : 0) - 1; index >= 0; --index)
          seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) this.m_listSampleDataBlockSeries[index]);
        // Freeform point line series, last item first, with a null list adding nothing.
        for (int index = (this.m_listFreeformPointLineSeries != null ? this.m_listFreeformPointLineSeries.Count : 0) - 1; index >= 0; --index)
          seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) this.m_listFreeformPointLineSeries[index]);
        // Point line series, last item first.
        for (int index = this.m_listPointLineSeries.Count - 1; index >= 0; --index)
          seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) this.m_listPointLineSeries[index]);
        // Sample data series follow, with a null list counting as empty.
        for (int index = (this.m_listSampleDataSeries != null ? this.m_listSampleDataSeries.Count : 0) - 1; index >= 0; --index)
          seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) this.m_listSampleDataSeries[index]);
        // Area series, walked from the last item down to the first.
        for (int index = this.m_listAreaSeries.Count - 1; 0 <= index; --index)
          seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) this.m_listAreaSeries[index]);
        // High-low series end the flagless block, mirroring the sorted branch.
        for (int index = this.m_listHighLowSeries.Count - 1; 0 <= index; --index)
          seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) this.m_listHighLowSeries[index]);
        // Second stock pass over the same count2 range, taking the series with m_bBehindLineSeries
        // true.
        for (int index = count2 - 1; index >= 0; --index)
        {
          if (this.m_listStockStickSeries[index].m_bBehindLineSeries)
            seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) this.m_listStockStickSeries[index]);
        }
        // Intensity mesh series, last item first.
        for (int index = this.m_listIntensityMeshSeries.Count - 1; index >= 0; --index)
          seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) this.m_listIntensityMeshSeries[index]);
        // Intensity grid series, with a null list adding nothing.
        for (int index = (this.m_listIntensityGridSeries != null ? this.m_listIntensityGridSeries.Count : 0) - 1; index >= 0; --index)
          seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) this.m_listIntensityGridSeries[index]);
        // Bar series, last item first, the final flagless type.
        for (int index = (this.m_listBarSeries != null ? this.m_listBarSeries.Count : 0) - 1; index >= 0; --index)
          seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) this.m_listBarSeries[index]);
        // Rear line collections, in the same mirrored position as in the sorted branch.
        for (int index = num3 - 1; index >= 0; --index)
        {
          if (this.m_listLineCollections[index].m_bBehind)
            seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) this.m_listLineCollections[index]);
        }
        // Rear constant lines reuse count1 from the front pass.
        for (int index = count1 - 1; index >= 0; --index)
        {
          if (this.m_listConstantLineSeries[index].m_bIsBehind)
            seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) this.m_listConstantLineSeries[index]);
        }
        // Rear bands reuse num2.
        for (int index = num2 - 1; index >= 0; --index)
        {
          if (this.m_listBands[index].m_bIsBehind)
            seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) this.m_listBands[index]);
        }
        // Rear polygons reuse num1 and are the last entries.
        for (int index = num1 - 1; index >= 0; --index)
        {
          if (this.m_listPolygonSeries[index].m_bBehind)
            seriesBaseXylist.Add((ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) this.m_listPolygonSeries[index]);
        }
      }
      // The list holds each series that passed its type's filters once, so its length equals the
      // number of series the view holds across these lists.
      return seriesBaseXylist;
    }
  }
}
