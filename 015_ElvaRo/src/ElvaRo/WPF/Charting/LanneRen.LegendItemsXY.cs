/*
 * Builds the legend text entries for an XY view and provides geometry helpers that trim rectangles
 * to a legend box's inner content area. AddViewXYLegendItems walks the series categories in a
 * fixed order. For each category it appends an optional header line, then the titles of the series
 * assigned to one legend box index, filling a text list and a list of the matching series objects.
 * ClipToLegendContent asks GetLegendContentRectangle for the area inside the border, minus the
 * scroll bars unless told to ignore them, and trims a caller's rectangle to that area. Both
 * members read state held by the chart control, chiefly m_viewXY.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using RectangleD = ElvaRo.RenderingDefinitions.RectangleRD;

namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
	    /// <summary>
	    /// Appends to the caller's lists rather than creating new ones, so entries pile up after
	    /// whatever the lists already hold. Headers go only into items, with the third constructor
	    /// argument true, while each series entry goes into both lists with false. The two lists
	    /// therefore line up by position only when no header was added; a caller must skip header
	    /// items when pairing text with objects. Category order here is the order entries appear in
	    /// the legend.
	    /// </summary>
	    private void AddViewXYLegendItems(global::LegendBoxXYLayout headers, List<ElvaRo.RenderingDefinitions.TextWithDimensions> items, List<object> objects, int index)
	    {
	        // Each header depends only on its flag in headers, not on whether any series below
	        // actually matches index, so a header can appear with no entries under it.
	        if (headers.HasFreeformPointLineSeries)
	        {
	            items.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(tawgm.rbqwg(78674), RectangleRD.Empty, true));
	        }
	        // This list is checked for null first; when it is null, nothing is added for the
	        // category, but the header above may already be in items.
	        if(m_viewXY.m_listFreeformPointLineSeries!=null)
	            foreach (FreeformPointLineSeries entry in m_viewXY.m_listFreeformPointLineSeries.Where(x => x.m_iLegendBoxIndex == index).OrderBy(x=>x.m_iLegendBoxIndex))
	            {
	                // Every series passing the Where filter has the same m_iLegendBoxIndex, and
	                // LINQ OrderBy is stable, so entries keep their order from the view's list.
	                items.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(entry.m_title.m_strTitleText, RectangleD.Empty, false));
	                objects.Add(entry);
	            }
	        if (headers.HasPointLineSeries)
	        {
	            items.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(tawgm.rbqwg(78657), RectangleRD.Empty, true));
	        }
	        // Unlike the freeform list above, this list and several later ones are enumerated
	        // without a null check, so they must be non-null when this method runs.
	        foreach (PointLineSeries entry in m_viewXY.m_listPointLineSeries.Where(x => x.m_iLegendBoxIndex == index).OrderBy(x=>x.m_iLegendBoxIndex))
	        {
	            items.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(entry.m_title.m_strTitleText, RectangleD.Empty, false));
	            objects.Add(entry);
	        }
	        if (headers.HasSampleDataSeries)
	        {
	            items.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(tawgm.rbqwg(78709), RectangleRD.Empty, true));
	        }
            if (m_viewXY.m_listSampleDataSeries != null)
                foreach (SampleDataSeries entry in m_viewXY.m_listSampleDataSeries.Where(x => x.m_iLegendBoxIndex == index).OrderBy(x => x.m_iLegendBoxIndex))
			    {
			        items.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(entry.m_title.m_strTitleText, RectangleD.Empty, false));
			        objects.Add(entry);
			    }
	        if (headers.HasSampleDataBlockSeries)
	        {
	            items.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(tawgm.rbqwg(78713), RectangleRD.Empty, true));
	        }
            if (m_viewXY.m_listSampleDataBlockSeries != null)
                foreach (SampleDataBlockSeries entry in m_viewXY.m_listSampleDataBlockSeries.Where(x => x.m_iLegendBoxIndex == index).OrderBy(x => x.m_iLegendBoxIndex))
                {
                    items.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(entry.m_title.m_strTitleText, RectangleD.Empty, false));
                    objects.Add(entry);
                }
	        if (headers.HasConstantLines)
	        {
	            items.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(tawgm.rbqwg(78699), RectangleRD.Empty, true));
	        }
	        foreach (ConstantLine entry in m_viewXY.m_listConstantLineSeries.Where(x => x.m_iLegendBoxIndex == index).OrderBy(x=>x.m_iLegendBoxIndex))
	        {
	            items.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(entry.m_title.m_strTitleText, RectangleD.Empty, false));
	            objects.Add(entry);
	        }
	        if (headers.HasBarSeries)
	        {
	            items.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(tawgm.rbqwg(78618), RectangleRD.Empty, true));
	        }
            if (m_viewXY.m_listBarSeries != null)
                foreach (BarSeries entry in m_viewXY.m_listBarSeries.Where(x => x.m_iLegendBoxIndex == index).OrderBy(x=>x.m_iLegendBoxIndex))
			    {
			        items.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(entry.m_title.m_strTitleText, RectangleD.Empty, false));
			        objects.Add(entry);
			    }
	        if (headers.HasBands)
	        {
	            items.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(tawgm.rbqwg(78599), RectangleRD.Empty, true));
	        }
            if (m_viewXY.m_listBands != null)
                foreach (Band entry in m_viewXY.m_listBands.Where(x => x.m_iLegendBoxIndex == index).OrderBy(x => x.m_iLegendBoxIndex))
                {
                    items.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(entry.m_title.m_strTitleText, RectangleD.Empty, false));
                    objects.Add(entry);
                }
	        if (headers.HasAreaSeries)
	        {
	            items.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(tawgm.rbqwg(78605), RectangleRD.Empty, true));
	        }
	        foreach (AreaSeries entry in m_viewXY.m_listAreaSeries.Where(x => x.m_iLegendBoxIndex == index).OrderBy(x=>x.m_iLegendBoxIndex))
	        {
	            items.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(entry.m_title.m_strTitleText, RectangleD.Empty, false));
	            objects.Add(entry);
	        }
	        if (headers.HasHighLowSeries)
	        {
	            items.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(tawgm.rbqwg(78603), RectangleRD.Empty, true));
	        }
	        foreach (HighLowSeries entry in m_viewXY.m_listHighLowSeries.Where(x => x.m_iLegendBoxIndex == index).OrderBy(x=>x.m_iLegendBoxIndex))
	        {
	            items.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(entry.m_title.m_strTitleText, RectangleD.Empty, false));
	            objects.Add(entry);
	        }
	        if (headers.HasIntensityGridSeries)
	        {
	            items.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(tawgm.rbqwg(78654), RectangleRD.Empty, true));
	        }
            if (m_viewXY.m_listIntensityGridSeries != null)
                foreach (IntensityGridSeries entry in m_viewXY.m_listIntensityGridSeries.Where(x => x.m_iLegendBoxIndex == index).OrderBy(x => x.m_iLegendBoxIndex))
                {
                    items.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(entry.m_title.m_strTitleText, RectangleD.Empty, false));
                    objects.Add(entry);
                }
	        if (headers.HasIntensityMeshSeries)
	        {
	            items.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(tawgm.rbqwg(78638), RectangleRD.Empty, true));
	        }
	        foreach (IntensityMeshSeries entry in m_viewXY.m_listIntensityMeshSeries.Where(x => x.m_iLegendBoxIndex == index).OrderBy(x=>x.m_iLegendBoxIndex))
	        {
	            items.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(entry.m_title.m_strTitleText, RectangleD.Empty, false));
	            objects.Add(entry);
	        }
	        if (headers.HasPolygonSeries)
	        {
	            items.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(tawgm.rbqwg(78559), RectangleRD.Empty, true));
	        }
            if (m_viewXY.m_listPolygonSeries != null)
                foreach (PolygonSeries entry in m_viewXY.m_listPolygonSeries.Where(x => x.m_iLegendBoxIndex == index).OrderBy(x => x.m_iLegendBoxIndex))
                {
                    items.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(entry.m_title.m_strTitleText, RectangleD.Empty, false));
                    objects.Add(entry);
                }
	        if (headers.HasStockSeries)
	        {
	            items.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(tawgm.rbqwg(78528), RectangleRD.Empty, true));
	        }
            if (m_viewXY.m_listStockStickSeries != null)
                foreach (StockSeries entry in m_viewXY.m_listStockStickSeries.Where(x => x.m_iLegendBoxIndex == index).OrderBy(x => x.m_iLegendBoxIndex))
                {
                    items.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(entry.m_title.m_strTitleText, RectangleD.Empty, false));
                    objects.Add(entry);
                }
	        if (headers.HasLineCollections)
	        {
	            items.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(tawgm.rbqwg(78699), RectangleRD.Empty, true));
	        }
            if (m_viewXY.m_listLineCollections != null)
                foreach (LineCollection entry in m_viewXY.m_listLineCollections.Where(x => x.m_iLegendBoxIndex == index).OrderBy(x => x.m_iLegendBoxIndex))
                {
                    items.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(entry.m_title.m_strTitleText, RectangleD.Empty, false));
                    objects.Add(entry);
                }
	        if (headers.HasHeatMaps)
	        {
	            items.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(tawgm.rbqwg(78542), RectangleRD.Empty, true));
	        }
	        // These layers are not filtered by index, so every intensity layer that opts in is
	        // added to whichever legend box this call is filling.
	        foreach (PersistentSeriesRenderingLayerBase entry in m_viewXY.m_listPersistentRenderingLayers)
	        {
	            // Only intensity layers contribute; other persistent layer types in the list are
	            // passed over without adding anything.
	            if (entry is PersistentSeriesRenderingIntensityLayer)
	            {
	                PersistentSeriesRenderingIntensityLayer layer = entry as PersistentSeriesRenderingIntensityLayer;
	                // The title comes from m_titleItem rather than m_title, and the whole layer
	                // object is stored in objects.
	                if (layer.m_bShowTextInLegendBox)
	                {
	                    items.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(layer.m_titleItem.m_strTitleText, RectangleD.Empty, false));
	                    objects.Add(entry);
	                }
	            }
	        }
	        if (headers.HasImageLayers)
	        {
	            items.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(tawgm.rbqwg(78585), RectangleRD.Empty, true));
	        }
	        foreach (ElvaRo.WPF.Charting.SeriesXY.ImageLayer entry in m_viewXY.m_listImageLayers.Where(x => x.m_iLegendBoxIndex == index).OrderBy(x => x.m_iLegendBoxIndex))
	        {
	            // Image layers supply their text through GetTitleText instead of a title field.
	            items.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(entry.GetTitleText(), RectangleRD.Empty, false));
	            objects.Add(entry);
	        }
	        if (headers.HasLiteLineSeries)
	        {
	            items.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(tawgm.rbqwg(78572), RectangleRD.Empty, true));
	        }
	        foreach (LiteLineSeries entry in m_viewXY.m_listLiteLineSeries.Where(x => x.m_iLegendBoxIndex == index).OrderBy(x=>x.m_iLegendBoxIndex))
	        {
	            // The lite series here and below pass GetTitleTextParameters to the text
	            // constructor instead of a plain title string.
	            items.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(entry.GetTitleTextParameters(), RectangleRD.Empty, false));
	            objects.Add(entry);
	        }
	        if (headers.HasLiteFreeformLineSeries)
	        {
	            items.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(tawgm.rbqwg(78493), RectangleRD.Empty, true));
	        }
	        foreach (LiteFreeformLineSeries entry in m_viewXY.m_listLiteFreeformLineSeries.Where(x => x.m_iLegendBoxIndex == index).OrderBy(x=>x.m_iLegendBoxIndex))
	        {
	            items.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(entry.GetTitleTextParameters(), RectangleRD.Empty, false));
	            objects.Add(entry);
	        }
	        if (headers.HasDigitalLineSeries)
	        {
	            items.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(tawgm.rbqwg(78519), RectangleRD.Empty, true));
	        }
	        foreach (DigitalLineSeries entry in m_viewXY.m_listDigitalLineSeries.Where(x => x.m_iLegendBoxIndex == index).OrderBy(x=>x.m_iLegendBoxIndex))
	        {
	            items.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(entry.GetTitleTextParameters(), RectangleRD.Empty, false));
	            objects.Add(entry);
	        }
	    }

	    /// <summary>
	    /// Trims rectangle in place to the legend's content area and returns true only if a part
	    /// with positive width and height remains. Edges use inclusive pixel coordinates, so the
	    /// last pixel is X + Width - 1. When false is returned, rectangle may already have been
	    /// partly trimmed, for example clipped on X before being found outside on Y, so callers
	    /// should not reuse it.
	    /// </summary>
	    private static bool ClipToLegendContent(LegendBoxBase legendBox, ref RectangleD rectangle, bool ignoreScrollBars = false)
	    {
            RectangleD rect = GetLegendContentRectangle(legendBox, ignoreScrollBars);
            // Left edge: content X=10, rectangle X=5, Width=20 spans 5..24. Its last pixel 24 is
            // past 10, so Width becomes 20-5=15 and X becomes 10, giving 10..24.
            if (rectangle.X < rect.X)
            {
                // Touching only at the content's first column counts as outside. With X=5 and
                // Width=6, the last pixel is 10, 10 <= 10, so it returns false.
                if (rectangle.X + rectangle.Width - 1 <= rect.X)
                    return false;
                else
                {
                    rectangle.Width -= rect.X - rectangle.X;
                    rectangle.X = rect.X;
                }
            }
            // Right edge: content X=10, Width=100 ends at 109. Rectangle X=100, Width=20 ends at
            // 119, so Width becomes 10+100-100=10, giving 100..109.
            if (rectangle.X + rectangle.Width - 1 > rect.X + rect.Width - 1)
            {
                // A rectangle starting on or beyond the content's last column is rejected rather
                // than shrunk to a sliver.
                if (rectangle.X >= rect.X + rect.Width - 1)
                    return false;
                else
                    rectangle.Width = rect.X + rect.Width - rectangle.X;
            }
            // The vertical checks mirror the horizontal ones, using Y and Height.
            if (rectangle.Y < rect.Y)
            {
                if (rectangle.Y + rectangle.Height - 1 <= rect.Y)
                    return false;
                else
                {
                    rectangle.Height -= rect.Y - rectangle.Y;
                    rectangle.Y = rect.Y;
                }
            }
            if (rectangle.Y + rectangle.Height - 1 > rect.Y + rect.Height - 1)
            {
                if (rectangle.Y >= rect.Y + rect.Height - 1)
                    return false;
                else
                {
                    rectangle.Height = rect.Y + rect.Height - rectangle.Y;
                }
            }
            // Catches degenerate results, such as a rectangle that came in with zero or negative
            // size and passed the edge tests untouched.
            if (rectangle.Height > 0 && rectangle.Width > 0)
                return true;
            else
                return false;
	    }

	    /// <summary>
	    /// Computes the drawable area of a legend box: the box rectangle inset by the border on
	    /// every side, minus the space the visible scroll bars take when the box is not auto-sized,
	    /// then clamped so the origin is not negative.
	    /// </summary>
	    private static RectangleD GetLegendContentRectangle(LegendBoxBase legendBox, bool ignoreScrollBars = false)
	    {
            RectangleD rect = legendBox.m_rectLegendBox;
            // Border inset: box X=0, Y=0, Width=200, Height=100 with border 2 gives X=2, Y=2,
            // Width=200-4=196, Height=100-4=96.
            rect.X = rect.X + legendBox.m_iBorderWidth;
            rect.Y = rect.Y + legendBox.m_iBorderWidth;
            rect.Width -= legendBox.m_iBorderWidth*2;
            rect.Height -= legendBox.m_iBorderWidth*2;
            // An auto-sized box reserves no scroll bar space here, and ignoreScrollBars lets a
            // caller measure the full inner area even when bars are shown.
            if (!legendBox.m_bAutoSize && !ignoreScrollBars)
            {
                // A horizontal bar takes height: its own height plus a border on both sides. The
                // result is cast to float before being subtracted.
                if (legendBox.m_scrollBarVisibility == LegendBoxBase.LegendBoxScrollBarVisibility.Both || legendBox.m_scrollBarVisibility == LegendBoxBase.LegendBoxScrollBarVisibility.Horizontal)
                    rect.Height -= (float)(legendBox.m_horizontalScrollBar.m_size.Height + 2 * legendBox.m_horizontalScrollBar.m_border.m_dWidth);
                // A vertical bar likewise takes its width plus two border widths from the content
                // width.
                if (legendBox.m_scrollBarVisibility == LegendBoxBase.LegendBoxScrollBarVisibility.Both || legendBox.m_scrollBarVisibility == LegendBoxBase.LegendBoxScrollBarVisibility.Vertical)
                    rect.Width -= (float)(legendBox.m_verticalScrollBar.m_size.Width + 2 * legendBox.m_verticalScrollBar.m_border.m_dWidth);
            }
            // A box pushed past the left edge loses the off-screen part. X=-30 with Width=100
            // gives Width=70 and X=0.
            if (rect.X < 0)
            {
                rect.Width -= -rect.X;
                // If the box lies entirely off-screen on that side, for example X=-30 with
                // Width=20, the width is held at 0 instead of going negative. Widths made negative
                // by borders or scroll bars are not clamped on this path.
                if (rect.Width < 0)
                    rect.Width = 0;
                rect.X = 0;
            }
            // The same clamp applies to a negative Y, trimming Height and holding it at 0.
            if (rect.Y < 0)
            {
                rect.Height -= -rect.Y;
                if (rect.Height < 0)
                    rect.Height = 0;
                rect.Y = 0;
            }
            return rect;
	    }
	}
}
