/*
 * Collects the legend box entries for an XY view and works out the inner area of a legend box,
 * against which item rectangles are clipped. GetLegendBoxXYTextItemsForSeriesTypeCategorization
 * walks each series collection of m_viewXY in a fixed category order. It appends optional category
 * headers and the titles of the series assigned to one legend box into two lists supplied by the
 * caller. CheckRectangleAgainstLegendBoxClientArea gets the area inside the border and scroll bars
 * from CalculateLegendBoxClientAreaRectangle, trims a rectangle in place to fit it, and reports
 * whether anything of the rectangle is left.
 */
using ElvaRo.Common;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.Views;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

#pragma warning disable CS0169
#pragma warning disable CS0067
#pragma warning disable CS0649

namespace ElvaRo.WPF.BindableCharting
{
	public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, ElvaRo.WPF.BindableCharting.IChartNode, ElvaRo.WPF.BindableCharting.IChartNodeInt, System.IDisposable
	{
		#region Rendering support methods

		/// <summary>
		/// Appends to the given lists without clearing them, so callers pass fresh or emptied
		/// lists. A series qualifies when m_bShowInLegendBox is set and m_iLegendBoxIndex equals
		/// index. Category headers go only into listItemTexts, so once any header is shown the two
		/// lists no longer line up by index. The order of the blocks below sets the order of the
		/// entries.
		/// </summary>
		private void GetLegendBoxXYTextItemsForSeriesTypeCategorization(ref LegendBoxXYRenderingSpecs renderingSpecs, System.Collections.Generic.List<TextWithDimensions> listItemTexts, System.Collections.Generic.List<object> listItemSeries, int index)
		{
			// Freeform line series
			if (renderingSpecs.bShowFreeformPointLineSeriesCategory)
				listItemTexts.Add(new TextWithDimensions("Freeform lines", RectangleRD.Empty, true));
			// The header above depends only on the flag in renderingSpecs, so it is added even
			// when this collection is null or no series matches.
			if(m_viewXY.m_listFreeformPointLineSeries != null)
            foreach (var series in m_viewXY.m_listFreeformPointLineSeries)
				if(series.m_bShowInLegendBox && series.m_iLegendBoxIndex == index)
                {
					// Title entries pass false as the last argument, while headers pass true. Each
					// title is pushed together with its series, so listItemSeries stays in the
					// same order as the title entries.
					listItemTexts.Add(new TextWithDimensions(series.m_title.m_strTitleText, RectangleRD.Empty, false));
					listItemSeries.Add(series);
				}

			// Point line series
			if (renderingSpecs.bShowPointLineSeriesCategory)
				listItemTexts.Add(new TextWithDimensions("Point lines", RectangleRD.Empty, true));
			// This collection is iterated without a null check, so it must exist by the time this
			// method runs.
			foreach (var series in m_viewXY.m_listPointLineSeries)
				if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == index)
                {
					listItemTexts.Add(new TextWithDimensions(series.m_title.m_strTitleText, RectangleRD.Empty, false));
					listItemSeries.Add(series);
				}
			// Sample data series
			if (renderingSpecs.bShowSampleDataSeriesCategory)
				listItemTexts.Add(new TextWithDimensions("Sample data", RectangleRD.Empty, true));
			// Sample data series follow the same pattern: headed by a flag, null-tolerant, and
			// filtered by visibility and legend box index.
			if (m_viewXY.m_listSampleDataSeries != null)
				foreach (var series in m_viewXY.m_listSampleDataSeries)
					if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == index)
					{
						listItemTexts.Add(new TextWithDimensions(series.m_title.m_strTitleText, RectangleRD.Empty, false));
						listItemSeries.Add(series);
					}

			// Sample data block series
			if (renderingSpecs.bShowSampleDataBlockSeriesCategory)
				listItemTexts.Add(new TextWithDimensions("Sample data block", RectangleRD.Empty, true));
			if (m_viewXY.m_listSampleDataBlockSeries != null)
				foreach (var series in m_viewXY.m_listSampleDataBlockSeries)
					if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == index)
					{
						listItemTexts.Add(new TextWithDimensions(series.m_title.m_strTitleText, RectangleRD.Empty, false));
						listItemSeries.Add(series);
					}

			// ConstantLine series
			if (renderingSpecs.bShowConstantLinesCategory)
				listItemTexts.Add(new TextWithDimensions("Constant lines", RectangleRD.Empty, true));
			// Constant line series are enumerated directly, so this list must not be null either.
			foreach (var series in m_viewXY.m_listConstantLineSeries)
				if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == index)
				{
					listItemTexts.Add(new TextWithDimensions(series.m_title.m_strTitleText, RectangleRD.Empty, false));
					listItemSeries.Add(series);
				}

			// Bar series
			if (renderingSpecs.bShowBarSeriesCategory)
				listItemTexts.Add(new TextWithDimensions("Bars", RectangleRD.Empty, true));
			if (m_viewXY.m_listBarSeries != null )
				foreach (var series in m_viewXY.m_listBarSeries)
					if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == index)
					{
						listItemTexts.Add(new TextWithDimensions(series.m_title.m_strTitleText, RectangleRD.Empty, false));
						listItemSeries.Add(series);
					}

			// Band series
			if (renderingSpecs.bShowBandsCategory)
				listItemTexts.Add(new TextWithDimensions("Bands", RectangleRD.Empty, true));
			// Bands use the same m_bShowInLegendBox and m_iLegendBoxIndex filter as the series
			// above.
			if (m_viewXY.m_listBands != null)
				foreach (var series in m_viewXY.m_listBands)
					if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == index)
					{
						listItemTexts.Add(new TextWithDimensions(series.m_title.m_strTitleText, RectangleRD.Empty, false));
						listItemSeries.Add(series);
					}

			// Area series
			if (renderingSpecs.bShowAreasCategory)
				listItemTexts.Add(new TextWithDimensions("Areas", RectangleRD.Empty, true));
			foreach (var series in m_viewXY.m_listAreaSeries)
				if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == index)
				{
					listItemTexts.Add(new TextWithDimensions(series.m_title.m_strTitleText, RectangleRD.Empty, false));
					listItemSeries.Add(series);
				}

			// HighLow series
			if (renderingSpecs.bShowHighLowsCategory)
				listItemTexts.Add(new TextWithDimensions("High/Low's", RectangleRD.Empty, true));
			foreach (var series in m_viewXY.m_listHighLowSeries)
				if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == index)
				{
					listItemTexts.Add(new TextWithDimensions(series.m_title.m_strTitleText, RectangleRD.Empty, false));
					listItemSeries.Add(series);
				}

			// Intensity grid series
			if (renderingSpecs.bShowIntensityGridSeriesCategory)
				listItemTexts.Add(new TextWithDimensions("Intensity grids", RectangleRD.Empty, true));
			if (m_viewXY.m_listIntensityGridSeries != null)
				foreach (var series in m_viewXY.m_listIntensityGridSeries)
					if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == index)
					{
						listItemTexts.Add(new TextWithDimensions(series.m_title.m_strTitleText, RectangleRD.Empty, false));
						listItemSeries.Add(series);
					}

			// Intensity mesh series
			if (renderingSpecs.bShowIntensityMeshSeriesCategory)
				listItemTexts.Add(new TextWithDimensions("Intensity meshes", RectangleRD.Empty, true));
			foreach (var series in m_viewXY.m_listIntensityMeshSeries)
				if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == index)
                {
					listItemTexts.Add(new TextWithDimensions(series.m_title.m_strTitleText, RectangleRD.Empty, false));
					listItemSeries.Add(series);
				}

			// Polygon series
			if (renderingSpecs.bShowPolygonSeriesCategory)
				listItemTexts.Add(new TextWithDimensions("Polygons", RectangleRD.Empty, true));
			if (m_viewXY.m_listPolygonSeries != null)
				foreach (var series in m_viewXY.m_listPolygonSeries)
					if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == index)
                    {
						listItemTexts.Add(new TextWithDimensions(series.m_title.m_strTitleText, RectangleRD.Empty, false));
						listItemSeries.Add(series);
					}

			// Stock series
			if (renderingSpecs.bShowStockSeriesCategory)
				listItemTexts.Add(new TextWithDimensions("Stock", RectangleRD.Empty, true));
			if (m_viewXY.m_listStockStickSeries != null)
				foreach (var series in m_viewXY.m_listStockStickSeries)
					if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == index)
                    {
						listItemTexts.Add(new TextWithDimensions(series.m_title.m_strTitleText, RectangleRD.Empty, false));
						listItemSeries.Add(series);
					}

			// LineCollection series
			if (renderingSpecs.bShowLineCollectionCategory)
				listItemTexts.Add(new TextWithDimensions("Constant lines", RectangleRD.Empty, true));
			if (m_viewXY.m_listLineCollections != null)
				foreach (var series in m_viewXY.m_listLineCollections)
					if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == index)
					{
						listItemTexts.Add(new TextWithDimensions(series.m_title.m_strTitleText, RectangleRD.Empty, false));
						listItemSeries.Add(series);
					}

			// Persistence layers differ from series: only intensity layers are listed, other layer
			// subclasses are skipped silently, and the filter is m_bShowTextInLegendBox alone,
			// with no legend box index check.
			if (renderingSpecs.bShowPersistenceLayerCategory)
				listItemTexts.Add(new TextWithDimensions("Persistence layers", RectangleRD.Empty, true));
			foreach (ElvaRo.WPF.BindableCharting.Views.ViewXY.PersistentSeriesRenderingLayerBase layer in m_viewXY.m_listPersistentRenderingLayers)
			{
				if (layer is ElvaRo.WPF.BindableCharting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer)
				{
					// The preceding is check guarantees that this as cast yields a non-null layer.
					ElvaRo.WPF.BindableCharting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer l = layer as ElvaRo.WPF.BindableCharting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer;
					if (l.m_bShowTextInLegendBox)
					{
						// The title comes from m_titleItem instead of m_title, and the layer
						// object itself is stored as the matching entry.
						listItemTexts.Add(new TextWithDimensions(l.m_titleItem.m_strTitleText, RectangleRD.Empty, false));
						listItemSeries.Add(layer);
					}
				}
			}

			if (renderingSpecs.bShowImageLayerCategory)
				listItemTexts.Add(new TextWithDimensions("ImageLayer", RectangleRD.Empty, true));
			// Image layers are also not filtered by legend box index, so a visible image layer
			// lands in the list for every index passed in. Its text comes from GetTitleText().
			foreach (ElvaRo.WPF.BindableCharting.SeriesXY.ImageLayer imageSeries in m_viewXY.m_listImageLayers)
				if (imageSeries.m_bShowInLegendBox)
				{
					listItemTexts.Add(new TextWithDimensions(imageSeries.GetTitleText(), RectangleRD.Empty, false));
					listItemSeries.Add(imageSeries);
				}
		}
		#endregion

        #region static methods
        /// <summary>
        /// Clips rectangle in place to the client area of the legend box and returns true only if a
        /// part with positive width and height remains. When it returns false, the rectangle may
        /// already be partly modified. The flag is forwarded as the second argument of
        /// CalculateLegendBoxClientAreaRectangle, where true skips the scroll bar deductions.
        /// </summary>
        private bool CheckRectangleAgainstLegendBoxClientArea(ElvaRo.WPF.BindableCharting.Views.LegendBoxBase legendBoxBase, ref ElvaRo.RenderingDefinitions.RectangleRD rectangle, bool relativeToLegendBoxStart = false)
		{
			RectangleRD legendBoxClientRectangle = CalculateLegendBoxClientAreaRectangle(legendBoxBase, relativeToLegendBoxStart);
			// Edges are compared as last pixels (X + Width - 1). Example: client X=10, rectangle
			// X=5, Width=20 gives a last pixel of 24 > 10, so Width becomes 15 and X becomes 10. A
			// rectangle whose last pixel is exactly 10 is rejected.
			if (rectangle.X < legendBoxClientRectangle.X)
			{
				if (rectangle.X + rectangle.Width - 1f <= legendBoxClientRectangle.X)
					return false;
				rectangle.Width -= legendBoxClientRectangle.X - rectangle.X;
				rectangle.X = legendBoxClientRectangle.X;
			}
			// Right edge example: client X=10, Width=100 (last pixel 109), rectangle X=100,
			// Width=20 (last pixel 119). Since X is below 109, Width becomes 10+100-100 = 10.
			if (rectangle.X + rectangle.Width - 1f > legendBoxClientRectangle.X + legendBoxClientRectangle.Width - 1f)
			{
				if (rectangle.X >= legendBoxClientRectangle.X + legendBoxClientRectangle.Width - 1f)
					return false;
				rectangle.Width = legendBoxClientRectangle.X + legendBoxClientRectangle.Width - rectangle.X;
			}
			// The vertical checks repeat the horizontal logic with Y and Height, applied after the
			// horizontal trim.
			if (rectangle.Y < legendBoxClientRectangle.Y)
			{
				if (rectangle.Y + rectangle.Height - 1f <= legendBoxClientRectangle.Y)
					return false;
				rectangle.Height -= legendBoxClientRectangle.Y - rectangle.Y;
				rectangle.Y = legendBoxClientRectangle.Y;
			}
			if (rectangle.Y + rectangle.Height - 1f > legendBoxClientRectangle.Y + legendBoxClientRectangle.Height - 1f)
			{
				if (rectangle.Y >= legendBoxClientRectangle.Y + legendBoxClientRectangle.Height - 1f)
					return false;
				rectangle.Height = legendBoxClientRectangle.Y + legendBoxClientRectangle.Height - rectangle.Y;
			}
			// This catches rectangles that pass the edge tests but still have no size, for example
			// when the client area has a width or height of zero.
			if (rectangle.Height > 0f && rectangle.Width > 0f)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Starts from m_borderRect, insets it by the border width on every side, optionally
		/// reserves room for visible scroll bars, and then clamps a negative origin to zero. Being
		/// static, it reads only the legend box passed in.
		/// </summary>
		private static ElvaRo.RenderingDefinitions.RectangleRD CalculateLegendBoxClientAreaRectangle(ElvaRo.WPF.BindableCharting.Views.LegendBoxBase legendBoxBase, bool isGdi = false)
		{
			ElvaRo.RenderingDefinitions.RectangleRD legendBoxClientRectangle = legendBoxBase.m_borderRect;
			legendBoxClientRectangle.X += legendBoxBase.m_iBorderWidth;
			legendBoxClientRectangle.Y += legendBoxBase.m_iBorderWidth;
			legendBoxClientRectangle.Width -= (float)legendBoxBase.m_iBorderWidth * 2;
			legendBoxClientRectangle.Height -= (float)legendBoxBase.m_iBorderWidth * 2;

			// Scroll bar space is reserved only for a box that is not auto-sized and only when
			// isGdi is false. Otherwise the full area inside the border is kept.
			if (!legendBoxBase.m_bAutoSize && !isGdi)
			{
				if (legendBoxBase.m_scrollBarVisibility == ElvaRo.WPF.BindableCharting.Views.LegendBoxBase.LegendBoxScrollBarVisibility.Both ||
					legendBoxBase.m_scrollBarVisibility ==ElvaRo.WPF.BindableCharting.Views.LegendBoxBase.LegendBoxScrollBarVisibility.Horizontal)
				{
					// The horizontal bar takes its height plus its border on both sides. Example:
					// a height of 16 with a border width of 1 removes 18 from Height.
					legendBoxClientRectangle.Height -= (float)((double)legendBoxBase.m_horizontalScrollBar.m_size.Height + 2.0 * legendBoxBase.m_horizontalScrollBar.m_border.m_dWidth);
				}
				if (legendBoxBase.m_scrollBarVisibility == ElvaRo.WPF.BindableCharting.Views.LegendBoxBase.LegendBoxScrollBarVisibility.Both ||
					legendBoxBase.m_scrollBarVisibility == ElvaRo.WPF.BindableCharting.Views.LegendBoxBase.LegendBoxScrollBarVisibility.Vertical)
				{
					// The vertical bar likewise takes its width plus twice its border width from
					// Width. Under Both, both reductions apply.
					legendBoxClientRectangle.Width -= (float)((double)legendBoxBase.m_verticalScrollBar.m_size.Width + 2.0 * legendBoxBase.m_verticalScrollBar.m_border.m_dWidth);
				}
			}
			// Clamping to the origin shrinks the size by the overhang. Example: X=-3, Width=46
			// becomes X=0, Width=43, and an overhang larger than the width floors Width at 0.
			if (legendBoxClientRectangle.X < 0f)
			{
				legendBoxClientRectangle.Width -= -legendBoxClientRectangle.X;
				if (legendBoxClientRectangle.Width < 0f)
					legendBoxClientRectangle.Width = 0f;
				legendBoxClientRectangle.X = 0f;
			}
			// The same clamp applies on the vertical axis, with Height floored at 0.
			if (legendBoxClientRectangle.Y < 0f)
			{
				legendBoxClientRectangle.Height -= -legendBoxClientRectangle.Y;
				if (legendBoxClientRectangle.Height < 0f)
					legendBoxClientRectangle.Height = 0f;
				legendBoxClientRectangle.Y = 0f;
			}
			return legendBoxClientRectangle;
		}
        #endregion
	}
}
#pragma warning restore CS0169
#pragma warning restore CS0067
#pragma warning restore CS0649
