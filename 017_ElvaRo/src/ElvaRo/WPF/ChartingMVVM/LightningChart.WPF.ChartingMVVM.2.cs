/*
 * Builds the ordered list of legend box entries for an XY view and clips rectangles to the usable
 * inside of a legend box. _fillInRenderList walks the view's series and layer collections in a
 * fixed category order. Before each category it can add a group entry, but only when the matching
 * legendState flag is set. It then adds one text entry for each member marked for the legend.
 * _getRemainingArea works out the legend box interior, removing the border and any scroll bars and
 * keeping the origin non-negative. _adjustInRemainingChartArea uses that interior to clip a
 * rectangle in place and reports whether any of it is still visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart : global::System.Windows.Controls.ContentControl, global::System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Appends entries to items and the matching series objects to itemObjects, in a fixed
        /// category order. Group entries go only into items, so after any group entry is added the
        /// two lists no longer share indexes. Each category's members are filtered by
        /// m_bShowInLegendBox and sorted by m_iLegendBoxOrderNumber. OrderBy is a stable sort, so
        /// members with equal order numbers keep their list order.
        /// </summary>
        void _fillInRenderList(ref jjkum legendState, List<jjktx> items, List<object> itemObjects, int legendBoxIndex)
        {
            // A group entry is text from jjkxj.mudtt with an empty rectangle and a trailing true,
            // which sets it apart from the per-series entries below it. Each flag on legendState
            // controls one such entry.
            if (legendState.mtwwp)
            {
                items.Add(new jjktx(jjkxj.mudtt(95131), RectangleRD.Empty, true));
            }
            if (m_viewXY.m_listFreeformPointLineSeries != null)
            {
                foreach (FreeformPointLineSeries freeformSeries in m_viewXY.m_listFreeformPointLineSeries.Where(a => a.m_bShowInLegendBox).OrderBy(a => a.m_iLegendBoxOrderNumber))
                {
                    // Series entries use the series title text and leave the rectangle empty.
                    // Items and itemObjects receive one element each here, in the same order.
                    items.Add(new jjktx(freeformSeries.m_title.m_strTitleText, RectangleRD.Empty));
                    itemObjects.Add(freeformSeries);
                }
            }
            if (legendState.mtwwq)
            {
                items.Add(new jjktx(jjkxj.mudtt(95210), RectangleRD.Empty, true));
            }
            // This collection and several later ones are enumerated without a null check, unlike
            // the guarded collections around them.
            foreach (PointLineSeries pointLineSeries in m_viewXY.m_listPointLineSeries.Where(a => a.m_bShowInLegendBox).OrderBy(a => a.m_iLegendBoxOrderNumber))
            {
                items.Add(new jjktx(pointLineSeries.m_title.m_strTitleText, RectangleRD.Empty));
                itemObjects.Add(pointLineSeries);
            }
            if (legendState.mtwwr)
            {
                items.Add(new jjktx(jjkxj.mudtt(95206), RectangleRD.Empty, true));
            }
            if (m_viewXY.m_listSampleDataSeries != null)
            {
                foreach (SampleDataSeries sampleDataSeries in m_viewXY.m_listSampleDataSeries.Where(a => a.m_bShowInLegendBox).OrderBy(a => a.m_iLegendBoxOrderNumber))
                {
                    items.Add(new jjktx(sampleDataSeries.m_title.m_strTitleText, RectangleRD.Empty));
                    itemObjects.Add(sampleDataSeries);
                }
            }
            if (legendState.mtwws)
            {
                items.Add(new jjktx(jjkxj.mudtt(95218), RectangleRD.Empty, true));
            }
            if (m_viewXY.m_listSampleDataBlockSeries != null)
            {
                foreach (SampleDataBlockSeries blockSeries in m_viewXY.m_listSampleDataBlockSeries.Where(a => a.m_bShowInLegendBox).OrderBy(a => a.m_iLegendBoxOrderNumber))
                {
                    items.Add(new jjktx(blockSeries.m_title.m_strTitleText, RectangleRD.Empty));
                    itemObjects.Add(blockSeries);
                }
            }
            if (legendState.mtwwt)
            {
                items.Add(new jjktx(jjkxj.mudtt(95172), RectangleRD.Empty, true));
            }
            foreach (ConstantLine constantLine in m_viewXY.m_listConstantLineSeries.Where(a => a.m_bShowInLegendBox).OrderBy(a => a.m_iLegendBoxOrderNumber))
            {
                items.Add(new jjktx(constantLine.m_title.m_strTitleText, RectangleRD.Empty));
                itemObjects.Add(constantLine);
            }
            if (legendState.mtwwu)
            {
                items.Add(new jjktx(jjkxj.mudtt(95187), RectangleRD.Empty, true));
            }
            if (m_viewXY.m_listBarSeries != null)
            {
                foreach (BarSeries barSeries in m_viewXY.m_listBarSeries.Where(a => a.m_bShowInLegendBox).OrderBy(a => a.m_iLegendBoxOrderNumber))
                {
                    items.Add(new jjktx(barSeries.m_title.m_strTitleText, RectangleRD.Empty));
                    itemObjects.Add(barSeries);
                }
            }
            if (legendState.mtwwv)
            {
                items.Add(new jjktx(jjkxj.mudtt(94760), RectangleRD.Empty, true));
            }
            if (m_viewXY.m_listBands != null)
            {
                foreach (Band band in m_viewXY.m_listBands.Where(a => a.m_bShowInLegendBox).OrderBy(a => a.m_iLegendBoxOrderNumber))
                {
                    items.Add(new jjktx(band.m_title.m_strTitleText, RectangleRD.Empty));
                    itemObjects.Add(band);
                }
            }
            if (legendState.mtwww)
            {
                items.Add(new jjktx(jjkxj.mudtt(94766), RectangleRD.Empty, true));
            }
            // Area series follow bands and come before high-low series; the whole legend order is
            // set by the sequence of these blocks.
            foreach (AreaSeries areaSeries in m_viewXY.m_listAreaSeries.Where(a => a.m_bShowInLegendBox).OrderBy(a => a.m_iLegendBoxOrderNumber))
            {
                items.Add(new jjktx(areaSeries.m_title.m_strTitleText, RectangleRD.Empty));
                itemObjects.Add(areaSeries);
            }
            if (legendState.mtwwx)
            {
                items.Add(new jjktx(jjkxj.mudtt(94756), RectangleRD.Empty, true));
            }
            foreach (HighLowSeries highLowSeries in m_viewXY.m_listHighLowSeries.Where(a => a.m_bShowInLegendBox).OrderBy(a => a.m_iLegendBoxOrderNumber))
            {
                items.Add(new jjktx(highLowSeries.m_title.m_strTitleText, RectangleRD.Empty));
                itemObjects.Add(highLowSeries);
            }
            if (legendState.mtwwy)
            {
                items.Add(new jjktx(jjkxj.mudtt(94783), RectangleRD.Empty, true));
            }
            if (m_viewXY.m_listIntensityGridSeries != null)
            {
                foreach (IntensityGridSeries gridSeries in m_viewXY.m_listIntensityGridSeries.Where(a => a.m_bShowInLegendBox).OrderBy(a => a.m_iLegendBoxOrderNumber))
                {
                    items.Add(new jjktx(gridSeries.m_title.m_strTitleText, RectangleRD.Empty));
                    itemObjects.Add(gridSeries);
                }
            }
            if (legendState.mtwwz)
            {
                items.Add(new jjktx(jjkxj.mudtt(94735), RectangleRD.Empty, true));
            }
            foreach (IntensityMeshSeries meshSeries in m_viewXY.m_listIntensityMeshSeries.Where(a => a.m_bShowInLegendBox).OrderBy(a => a.m_iLegendBoxOrderNumber))
            {
                items.Add(new jjktx(meshSeries.m_title.m_strTitleText, RectangleRD.Empty));
                itemObjects.Add(meshSeries);
            }
            if (legendState.mtwxa)
            {
                items.Add(new jjktx(jjkxj.mudtt(94736), RectangleRD.Empty, true));
            }
            if (m_viewXY.m_listPolygonSeries != null)
            {
                foreach (PolygonSeries polygonSeries in m_viewXY.m_listPolygonSeries.Where(a => a.m_bShowInLegendBox).OrderBy(a => a.m_iLegendBoxOrderNumber))
                {
                    items.Add(new jjktx(polygonSeries.m_title.m_strTitleText, RectangleRD.Empty));
                    itemObjects.Add(polygonSeries);
                }
            }
            if (legendState.mtwxb)
            {
                items.Add(new jjktx(jjkxj.mudtt(94825), RectangleRD.Empty, true));
            }
            if (m_viewXY.m_listStockStickSeries != null)
            {
                foreach (StockSeries stockSeries in m_viewXY.m_listStockStickSeries.Where(a => a.m_bShowInLegendBox).OrderBy(a => a.m_iLegendBoxOrderNumber))
                {
                    items.Add(new jjktx(stockSeries.m_title.m_strTitleText, RectangleRD.Empty));
                    itemObjects.Add(stockSeries);
                }
            }
            if (legendState.mtwxe)
            {
                items.Add(new jjktx(jjkxj.mudtt(95172), RectangleRD.Empty, true));
            }
            if (m_viewXY.m_listLineCollections != null)
            {
                foreach (LineCollection lineCollection in m_viewXY.m_listLineCollections.Where(a => a.m_bShowInLegendBox).OrderBy(a => a.m_iLegendBoxOrderNumber))
                {
                    items.Add(new jjktx(lineCollection.m_title.m_strTitleText, RectangleRD.Empty));
                    itemObjects.Add(lineCollection);
                }
            }
            if (legendState.mtwxc)
            {
                items.Add(new jjktx(jjkxj.mudtt(94831), RectangleRD.Empty, true));
            }
            // Persistent layers are neither filtered by m_bShowInLegendBox nor sorted. Only
            // intensity layers whose m_bShowTextInLegendBox is set produce an entry, and they
            // appear in the enumeration order of mtxxp.
            foreach (PersistentSeriesRenderingLayerBase layer in m_viewXY.mtxxp)
            {
                if (layer is PersistentSeriesRenderingIntensityLayer)
                {
                    PersistentSeriesRenderingIntensityLayer intensityLayer = layer as PersistentSeriesRenderingIntensityLayer;
                    if (intensityLayer.m_bShowTextInLegendBox)
                    {
                        // The text here comes from the layer's m_titleItem rather than m_title,
                        // and the layer itself is stored as the matching object.
                        items.Add(new jjktx(intensityLayer.m_titleItem.m_strTitleText, RectangleRD.Empty));
                        itemObjects.Add(layer);
                    }
                }
            }
            if (legendState.mtwxf)
            {
                items.Add(new jjktx(jjkxj.mudtt(94834), RectangleRD.Empty, true));
            }
            foreach (ImageLayer imageLayer in m_viewXY.m_listImageLayers.Where(a => a.m_bShowInLegendBox).OrderBy(a => a.m_iLegendBoxOrderNumber))
            {
                // Image layers and the lite and digital series below take their entry text from
                // mueig() instead of a title field.
                items.Add(new jjktx(imageLayer.mueig(), RectangleRD.Empty));
                itemObjects.Add(imageLayer);
            }
            if (legendState.mtwxg)
            {
                items.Add(new jjktx(jjkxj.mudtt(94797), RectangleRD.Empty, true));
            }
            foreach (LiteLineSeries liteLineSeries in m_viewXY.m_listLiteLineSeries.Where(a => a.m_bShowInLegendBox).OrderBy(a => a.m_iLegendBoxOrderNumber))
            {
                items.Add(new jjktx(liteLineSeries.mueig(), RectangleRD.Empty));
                itemObjects.Add(liteLineSeries);
            }
            if (legendState.mtwxh)
            {
                items.Add(new jjktx(jjkxj.mudtt(94814), RectangleRD.Empty, true));
            }
            foreach (LiteFreeformLineSeries liteFreeformSeries in m_viewXY.m_listLiteFreeformLineSeries.Where(a => a.m_bShowInLegendBox).OrderBy(a => a.m_iLegendBoxOrderNumber))
            {
                items.Add(new jjktx(liteFreeformSeries.mueig(), RectangleRD.Empty));
                itemObjects.Add(liteFreeformSeries);
            }
            if (legendState.mtwxi)
            {
                items.Add(new jjktx(jjkxj.mudtt(94904), RectangleRD.Empty, true));
            }
            foreach (DigitalLineSeries digitalLineSeries in m_viewXY.m_listDigitalLineSeries.Where(a => a.m_bShowInLegendBox).OrderBy(a => a.m_iLegendBoxOrderNumber))
            {
                items.Add(new jjktx(digitalLineSeries.mueig(), RectangleRD.Empty));
                itemObjects.Add(digitalLineSeries);
            }
        }
        
        /// <summary>
        /// Clips rect in place against the interior from _getRemainingArea, one side at a time,
        /// treating right and bottom edges as inclusive (X + Width - 1). It returns false as soon
        /// as rect lies entirely outside on any side, in which case rect may already be partly
        /// modified. For example, with an interior of X=10, Width=100 (pixels 10..109), rect X=5,
        /// Width=20 becomes X=10, Width=15.
        /// </summary>
        static bool _adjustInRemainingChartArea(LegendBoxBase legendBox, ref RectangleRD rect, bool ignoreScrollBars = false)
        {
            // Get the legend box's inner area:
            RectangleRD tmpRect = _getRemainingArea(legendBox, ignoreScrollBars);
            // Check X coordinate "rect over left boundary?"
            if (rect.X < tmpRect.X)
            {
                // A rect whose last pixel is at or left of the interior's first pixel is rejected.
                // For example, X=0, Width=11 ends at 10, which equals the interior X of 10, so the
                // result is false.
                if (rect.X + rect.Width - 1 <= tmpRect.X)
                {
                    return false;
                }
                // The width shrinks by the overhang before X moves, so the right edge stays where
                // it was.
                rect.Width -= tmpRect.X - rect.X;
                rect.X = tmpRect.X;
            }
            // Check X coordinate "rect over right boundary?"
            if (rect.X + rect.Width - 1 > tmpRect.X + tmpRect.Width - 1)
            {
                // A rect that starts on or past the last interior pixel is rejected. With the
                // interior ending at 109, X=109 returns false.
                if (rect.X >= tmpRect.X + tmpRect.Width - 1)
                {
                    return false;
                }
                // The width is cut so the right edge lands on the interior's last pixel. With the
                // interior at 10..109, rect X=100, Width=20 becomes Width=10 and covers 100..109.
                rect.Width = tmpRect.X + tmpRect.Width - rect.X;
            }
            // Check Y coordinate "rect over top boundary?"
            if (rect.Y < tmpRect.Y)
            {
                // The vertical checks mirror the horizontal ones, using Y and Height.
                if (rect.Y + rect.Height - 1 <= tmpRect.Y)
                {
                    return false;
                }
                rect.Height -= tmpRect.Y - rect.Y;
                rect.Y = tmpRect.Y;
            }
            // Check Y coordinate "rect over bottom boundary?"
            if (rect.Y + rect.Height - 1 > tmpRect.Y + tmpRect.Height - 1)
            {
                if (rect.Y >= tmpRect.Y + tmpRect.Height - 1)
                {
                    return false;
                }
                rect.Height = tmpRect.Y + tmpRect.Height - rect.Y;
            }
            // This catches input that was zero or negative in size to begin with, and an interior
            // with no area, which the side checks alone can let through.
            if (rect.Height > 0 && rect.Width > 0)
                return true;
            return false;
        }
        
        /// <summary>
        /// Starts from the legend box rectangle mtxfx and removes the border width from all four
        /// sides. For example, with a border of 2, the rectangle 0,0,200,100 becomes 2,2,196,96.
        /// </summary>
        static RectangleRD _getRemainingArea(LegendBoxBase legendBox, bool ignoreScrollBars = false)
        {
            RectangleRD tmpRect = legendBox.mtxfx;
            tmpRect.X += legendBox.m_iBorderWidth;
            tmpRect.Y += legendBox.m_iBorderWidth;
            tmpRect.Width -= legendBox.m_iBorderWidth * 2;
            tmpRect.Height -= legendBox.m_iBorderWidth * 2;
            
            // Scroll bar space is taken off only when the box is not auto-sized and the caller has
            // not asked to ignore scroll bars. Each bar removes its thickness plus its border on
            // both sides.
            if (!legendBox.m_bAutoSize && !ignoreScrollBars)
            {
                // Subtract scroll bars from area?
                if (legendBox.m_scrollBarVisibility == LegendBoxBase.LegendBoxScrollBarVisibility.Both || legendBox.m_scrollBarVisibility == LegendBoxBase.LegendBoxScrollBarVisibility.Horizontal)
                {
                    // A horizontal scroll bar takes space from the bottom, so it reduces Height.
                    // It is counted for both Both and Horizontal visibility.
                    tmpRect.Height -= (float)(legendBox.m_horizontalScrollBar.m_size.Height + 2 * legendBox.m_horizontalScrollBar.m_border.m_dWidth);
                }
                if (legendBox.m_scrollBarVisibility == LegendBoxBase.LegendBoxScrollBarVisibility.Both || legendBox.m_scrollBarVisibility == LegendBoxBase.LegendBoxScrollBarVisibility.Vertical)
                {
                    // A vertical scroll bar reduces Width, for both Both and Vertical visibility.
                    tmpRect.Width -= (float)(legendBox.m_verticalScrollBar.m_size.Width + 2 * legendBox.m_verticalScrollBar.m_border.m_dWidth);
                }
            }
            // A negative origin is moved to 0, and the part that was off-screen is removed from
            // the size, which is clamped at 0. For example, X=-5, Width=30 becomes X=0, Width=25.
            if (tmpRect.X < 0)
            {
                tmpRect.Width -= -tmpRect.X;
                if (tmpRect.Width < 0) tmpRect.Width = 0;
                tmpRect.X = 0;
            }
            // The same clamping applies vertically. This runs after the scroll bar subtraction, so
            // the removed amounts are measured from the border-adjusted edges.
            if (tmpRect.Y < 0)
            {
                tmpRect.Height -= -tmpRect.Y;
                if (tmpRect.Height < 0) tmpRect.Height = 0;
                tmpRect.Y = 0;
            }
            return tmpRect;
        }
    }
}
