/*
 * Gathers the series held by this XY view into flat lists and an enumerator, and tests whether a
 * device-independent point lies over the graph area. Each collector reads the view's per-type
 * series lists, treats a null list as empty, and appends the types in a fixed group order. When
 * the owning control has z-index ordering switched on, each group is first sorted by ZIndex. Only
 * Get2DDataSeries then sorts the joined list again, so the methods do not agree on order across
 * groups. GetHighLowSeriesOfAxisX builds on GetAllHighLowSeries and may bind unbound series to an
 * axis while it filters.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;

namespace ElvaRo.WPF.Charting.Views.ViewXY
{
    ///<summary>
    ///XY graph view. Allows super-fast data visualization in XY graph.
    ///</summary>
    public partial class ViewXY : View2D
    {
        #region --- Public interface ---

        ///<summary>
        ///Gets list of all series added into SampleDataSeries, PointLineSeries, FreeformPointLineSeries, AreaSeries and HighLowSeries.
        ///</summary>
        [Description("Gets list of all series added into SampleDataSeries, PointLineSeries, FreeformPointLineSeries, AreaSeries and HighLowSeries.")]
        public IList<PointLineSeriesBase> Get2DDataSeries()
        {
            // The result is a new list, so callers can reorder or trim it without touching the
            // view's own series lists. The series objects in it are the same instances the view
            // holds.
            var listSeries = new List<PointLineSeriesBase>();

            // Z-index mode needs a control; with m_control null the method falls back to plain
            // insertion order. The flag is read through m_control.m_viewXY, not through this
            // instance's own field.
            if( m_control != null && m_control.m_viewXY.m_bApplyZIndex)
            {
                //SampleDataSeries= PointLineSeriesBase
                if( m_listSampleDataSeries != null )
                {
                    // OrderBy is a stable sort and returns a new sequence, so series with equal
                    // ZIndex keep their list order and the stored list itself stays unsorted.
                    foreach(SampleDataSeries series in m_listSampleDataSeries.OrderBy(series => series.ZIndex))
                    {
                        listSeries.Add(series);
                    }
                }

                //PointLineSeries= PointLineSeriesBase
                if( m_listPointLineSeries != null )
                {
                    foreach(PointLineSeries series in m_listPointLineSeries.OrderBy(series => series.ZIndex))
                    {
                        listSeries.Add(series);
                    }
                }

                //FreeformPointLineSeries= PointLineSeriesBase
                if( m_listFreeformPointLineSeries != null )
                {
                    foreach(FreeformPointLineSeries series in m_listFreeformPointLineSeries.OrderBy(series => series.ZIndex))
                    {
                        listSeries.Add(series);
                    }
                }

                //HighLowSeries= HighLowSeriesBase
                if( m_listHighLowSeries != null )
                {
                    // High-low and area series go into the same result as the three point-line
                    // groups and are appended after all of them.
                    foreach(HighLowSeries series in m_listHighLowSeries.OrderBy(series => series.ZIndex))
                    {
                        listSeries.Add(series);
                    }
                }

                //AreaSeries= HighLowSeriesBase
                if( m_listAreaSeries != null )
                {
                    foreach(AreaSeries series in m_listAreaSeries.OrderBy(series => series.ZIndex))
                    {
                        listSeries.Add(series);
                    }
                }
            }
            else
            {
                //SampleDataSeries= PointLineSeriesBase
                int nCount= m_listSampleDataSeries != null ? m_listSampleDataSeries.Count : 0;
                // Without z-index mode every series is taken in its list's index order. The groups
                // follow each other as SampleData, PointLine, FreeformPointLine, HighLow, Area. A
                // null list gives a count of zero and adds nothing.
                for( int i= 0; i < nCount; i++ )
                {
                    listSeries.Add(m_listSampleDataSeries[i]);
                }

                //PointLineSeries= PointLineSeriesBase
                nCount= m_listPointLineSeries != null ? m_listPointLineSeries.Count : 0;
                for( int i= 0; i < nCount; i++ )
                {
                    listSeries.Add(m_listPointLineSeries[i]);
                }

                //FreeformPointLineSeries= PointLineSeriesBase
                nCount= m_listFreeformPointLineSeries != null ? m_listFreeformPointLineSeries.Count : 0;
                for( int i= 0; i < nCount; i++ )
                {
                    listSeries.Add(m_listFreeformPointLineSeries[i]);
                }


                //HighLowSeries= HighLowSeriesBase
                nCount= m_listHighLowSeries != null ? m_listHighLowSeries.Count : 0;
                for( int i= 0; i < nCount; i++ )
                {
                    listSeries.Add(m_listHighLowSeries[i]);
                }

                //AreaSeries= HighLowSeriesBase
                nCount= m_listAreaSeries != null ? m_listAreaSeries.Count : 0;
                for( int i= 0; i < nCount; i++ )
                {
                    listSeries.Add(m_listAreaSeries[i]);
                }
            }

            // This is the same condition as at the top, so the final sort runs only on a list
            // built in z-index mode.
            if( m_control != null && m_control.m_viewXY.m_bApplyZIndex)
            {
                // The global sort lets ZIndex win across groups: a PointLineSeries with ZIndex 1
                // moves ahead of a SampleDataSeries with ZIndex 5, although sample data series
                // were appended first. Because the sort is stable, ties keep group order, so with
                // both at ZIndex 2 the SampleDataSeries stays first. ToList copies the sorted
                // result into a fresh list.
                return listSeries.OrderBy(series => series.ZIndex).ToList();
            }

            // In plain mode the list comes back exactly as built, in group order and then index
            // order.
            return listSeries;
        }

        ///<summary>
        ///Get list of all highlow series.
        ///</summary>
        [Description("Get list of all highlow series.")]
        public IList<HighLowSeriesBase> GetAllHighLowSeries()
        {
            // Only the HighLowSeries and AreaSeries lists feed this result, in that group order.
            var listSeries= new List<HighLowSeriesBase>();

            // Unlike Get2DDataSeries, there is no final sort across the two groups. In z-index
            // mode every HighLowSeries therefore comes before every AreaSeries, so a HighLowSeries
            // at ZIndex 3 still precedes an AreaSeries at ZIndex 1.
            if( m_control != null && m_control.m_viewXY.m_bApplyZIndex)
            {
                //HighLowSeries= HighLowSeriesBase
                if( m_listHighLowSeries != null)
                {
                    foreach(HighLowSeries series in m_listHighLowSeries.OrderBy(series => series.ZIndex))
                    {
                        listSeries.Add(series);
                    }
                }

                //AreaSeries= HighLowSeriesBase
                if( m_listAreaSeries != null )
                {
                    foreach(AreaSeries series in m_listAreaSeries.OrderBy(series => series.ZIndex))
                    {
                        listSeries.Add(series);
                    }
                }
            }
            else
            {
                //HighLowSeries= HighLowSeriesBase
                int nCount= m_listHighLowSeries != null ? m_listHighLowSeries.Count : 0;
                for( int i= 0; i < nCount; i++ )
                {
                    listSeries.Add(m_listHighLowSeries[i]);
                }

                //AreaSeries= HighLowSeriesBase
                nCount= m_listAreaSeries != null ? m_listAreaSeries.Count : 0;
                for( int i= 0; i < nCount; i++ )
                {
                    listSeries.Add(m_listAreaSeries[i]);
                }
            }

            // The order returned here also becomes the order of GetHighLowSeriesOfAxisX's result,
            // since that method filters this list.
            return listSeries;
        }

        ///<summary>
        ///Get list of highlow series belonging to given X axis
        ///</summary>
        [Description("Get list of highlow series belonging to given X axis")]
        public IList<HighLowSeriesBase> GetHighLowSeriesOfAxisX(AxisX axisX)
        {
            // Series are matched to the given axis by reference equality, and the order of
            // GetAllHighLowSeries is kept.
            var listSeries = new List<HighLowSeriesBase>();

            foreach (var item in GetAllHighLowSeries())
            {
                // Null entries are skipped, so they are never bound and never returned.
                if (item != null)
                {
                    // A series with no X axis yet is bound through BindSeriesToAxis with this view
                    // before the comparison, so calling this query can change series state. If a
                    // series still has no axis afterwards, it matches only when axisX itself is
                    // null.
                    if (item.m_seriesXYCommonProperties.m_axisX == null)
                        item.BindSeriesToAxis(this);

                    if (item.m_seriesXYCommonProperties.m_axisX == axisX)
                        listSeries.Add(item);
                }
            }

            // The list is empty when no series matches or when the view holds no high-low or area
            // series.
            return listSeries;
        }

        ///<summary>
        ///Finds out if the given position is over graph area (input in DIPs)
        ///</summary>
        [Description("Finds out if the given position is over graph area (input in DIPs)")]
        public bool IsPositionOverGraphArea(int x, int y)
        {
            // Without a control the coordinates pass through unscaled, and PositionOverGraph
            // receives the DIP values as they are.
            if (m_control != null)
            {
                // DIPs are scaled to device units by the control's separate horizontal and
                // vertical DPI factors, and the int cast truncates toward zero. For example, x =
                // 101 at factor 1.25 gives 126.25 and then 126.
                x = (int)(x * m_control.m_fDpiScalingHorizontal);
                y = (int)(y * m_control.m_fDpiScalingVertical);
            }
            // The hit test itself lives in PositionOverGraph, which receives the scaled
            // coordinates wrapped in a CoordXY.
            return PositionOverGraph(new CoordXY(x, y));
        }
        #endregion

        #region --- XY Iterartor ---

        ///<summary>
        ///Gets list of all series added into ViewXY:
        /// - FreeformPointLineSeries
        /// - PointLineSeries
        /// - SampleDataSeries
        /// - LineCollection
        /// - ConstantLine
        /// - BarSeries
        /// - Band
        /// - StockSeries
        /// - HighLowSeries
        /// - AreaSeries
        /// - IntensityGridSeries
        /// - IntensityMeshSeries
        /// - PolygonSeries
        /// - SampleDataBlockSeries
        /// - LiteLineSeries
        /// - LiteFreeformLineSeries
        /// - ImageLayers
        ///for iteration purpose.
        ///</summary>
        public IEnumerator<SeriesBaseXY> Get2DSeriesEnumerator()
        {
            // The lists are handed over in this array order, which fixes the iteration order, and
            // no ZIndex sorting is applied here. m_listDigitalLineSeries is not in the array, so
            // digital line series reach callers through GetAll2DSeries but not through this
            // enumerator. The false argument is interpreted by MultiListEnumerator.
            return new MultiListEnumerator<SeriesBaseXY>(new IList[]
            {
                m_listFreeformPointLineSeries,
                m_listPointLineSeries,
                m_listSampleDataSeries,
                m_listLineCollections,
                m_listConstantLineSeries,
                m_listBarSeries,
                m_listBands,
                m_listStockStickSeries,
                m_listHighLowSeries,
                m_listAreaSeries,
                m_listIntensityGridSeries,
                m_listIntensityMeshSeries,
                m_listPolygonSeries,
                m_listSampleDataBlockSeries,
                m_listLiteLineSeries,
                m_listLiteFreeformLineSeries,
                m_listImageLayers
            }, false);
        }

        ///<summary>
        ///Gets all series
        ///</summary>
        [Description("Gets all series")]
        public IList<SeriesBaseXY> GetAll2DSeries()
        {
            // A fresh list is built on each call from eighteen series lists, including digital
            // line series.
            var listseries = new List<SeriesBaseXY>();

            // This condition also checks that m_control.m_viewXY is not null. If it is null, the
            // plain branch is used.
            if (m_control != null && m_control.m_viewXY != null && m_control.m_viewXY.m_bApplyZIndex)
            {
                #region Null-checks
                // In z-index mode each list is sorted by ZIndex on its own, and the groups are
                // appended in fixed order with no final sort. So a FreeformPointLineSeries with
                // ZIndex 10 still comes before a PointLineSeries with ZIndex 0. Within a group,
                // the stable sort keeps list order for equal ZIndex.
                if( m_listFreeformPointLineSeries != null )
                {
                    foreach(FreeformPointLineSeries series in m_listFreeformPointLineSeries.OrderBy(series => series.ZIndex))
                    {
                        listseries.Add(series);
                    }
                }

                if( m_listPointLineSeries != null )
                {
                    foreach(PointLineSeries series in m_listPointLineSeries.OrderBy(series => series.ZIndex))
                    {
                        listseries.Add(series);
                    }
                }

                if( m_listSampleDataSeries != null )
                {
                    foreach(SampleDataSeries series in m_listSampleDataSeries.OrderBy(series => series.ZIndex))
                    {
                        listseries.Add(series);
                    }
                }

                if( m_listLineCollections != null )
                {
                    foreach(LineCollection series in m_listLineCollections.OrderBy(series => series.ZIndex))
                    {
                        listseries.Add(series);
                    }
                }

                if( m_listConstantLineSeries != null )
                {
                    foreach(ConstantLine series in m_listConstantLineSeries.OrderBy(series => series.ZIndex))
                    {
                        listseries.Add(series);
                    }
                }

                if( m_listBarSeries != null )
                {
                    foreach(BarSeries series in m_listBarSeries.OrderBy(series => series.ZIndex))
                    {
                        listseries.Add(series);
                    }
                }

                if( m_listBands != null )
                {
                    foreach(Band series in m_listBands.OrderBy(series => series.ZIndex))
                    {
                        listseries.Add(series);
                    }
                }

                if( m_listStockStickSeries != null )
                {
                    foreach(StockSeries series in m_listStockStickSeries.OrderBy(series => series.ZIndex))
                    {
                        listseries.Add(series);
                    }
                }

                if( m_listHighLowSeries != null )
                {
                    foreach(HighLowSeries series in m_listHighLowSeries.OrderBy(series => series.ZIndex))
                    {
                        listseries.Add(series);
                    }
                }

                if( m_listAreaSeries != null )
                {
                    foreach(AreaSeries series in m_listAreaSeries.OrderBy(series => series.ZIndex))
                    {
                        listseries.Add(series);
                    }
                }

                if( m_listIntensityGridSeries != null )
                {
                    foreach(IntensityGridSeries series in m_listIntensityGridSeries.OrderBy(series => series.ZIndex))
                    {
                        listseries.Add(series);
                    }
                }

                if( m_listIntensityMeshSeries != null )
                {
                    foreach(IntensityMeshSeries series in m_listIntensityMeshSeries.OrderBy(series => series.ZIndex))
                    {
                        listseries.Add(series);
                    }
                }

                if( m_listPolygonSeries != null )
                {
                    foreach(PolygonSeries series in m_listPolygonSeries.OrderBy(series => series.ZIndex))
                    {
                        listseries.Add(series);
                    }
                }

                if( m_listSampleDataBlockSeries != null )
                {
                    foreach(SampleDataBlockSeries series in m_listSampleDataBlockSeries.OrderBy(series => series.ZIndex))
                    {
                        listseries.Add(series);
                    }
                }
                
                if( m_listLiteLineSeries != null )
                {
                    foreach(LiteLineSeries series in m_listLiteLineSeries.OrderBy(series => series.ZIndex))
                    {
                        listseries.Add(series);
                    }
                }
                
                if( m_listLiteFreeformLineSeries != null )
                {
                    foreach(LiteFreeformLineSeries series in m_listLiteFreeformLineSeries.OrderBy(series => series.ZIndex))
                    {
                        listseries.Add(series);
                    }
                }
                
                // Digital line series are appended after the lite freeform line series and before
                // the image layers. This is the one group this method has that the enumerator
                // above lacks.
                if( m_listDigitalLineSeries != null )
                {
                    foreach(DigitalLineSeries series in m_listDigitalLineSeries.OrderBy(series => series.ZIndex))
                    {
                        listseries.Add(series);
                    }
                }
                
                // Image layers come last in both branches, so they end the returned list whatever
                // their ZIndex.
                if( m_listImageLayers != null )
                {
                    foreach(ImageLayer series in m_listImageLayers.OrderBy(series => series.ZIndex))
                    {
                        listseries.Add(series);
                    }
                }
                #endregion
            }
            else
            {
                #region Null-checks

                //FreeformPointLineSeries
                int nCount= m_listFreeformPointLineSeries != null ? m_listFreeformPointLineSeries.Count : 0;
                // Plain mode takes the groups in the same order as the z-index branch, each in
                // index order. A null list gives a count of zero and contributes nothing.
                for( int i= 0; i < nCount; i++ )
                {
                    listseries.Add(m_listFreeformPointLineSeries[i]);
                }

                //PointLineSeries
                nCount= m_listPointLineSeries != null ? m_listPointLineSeries.Count : 0;
                for( int i= 0; i < nCount; i++ )
                {
                    listseries.Add(m_listPointLineSeries[i]);
                }

                //SampleDataSeries
                nCount= m_listSampleDataSeries != null ? m_listSampleDataSeries.Count : 0;
                for( int i= 0; i < nCount; i++ )
                {
                    listseries.Add(m_listSampleDataSeries[i]);
                }

                //LineCollection
                nCount= m_listLineCollections != null ? m_listLineCollections.Count : 0;
                for( int i= 0; i < nCount; i++ )
                {
                    listseries.Add(m_listLineCollections[i]);
                }

                //ConstantLine
                nCount= m_listConstantLineSeries != null ? m_listConstantLineSeries.Count : 0;
                for( int i= 0; i < nCount; i++ )
                {
                    listseries.Add(m_listConstantLineSeries[i]);
                }

                //BarSeries
                nCount= m_listBarSeries != null ? m_listBarSeries.Count : 0;
                for( int i= 0; i < nCount; i++ )
                {
                    listseries.Add(m_listBarSeries[i]);
                }

                //Band
                nCount= m_listBands != null ? m_listBands.Count : 0;
                for( int i= 0; i < nCount; i++ )
                {
                    listseries.Add(m_listBands[i]);
                }

                //StockSeries
                nCount= m_listStockStickSeries != null ? m_listStockStickSeries.Count : 0;
                for( int i= 0; i < nCount; i++ )
                {
                    listseries.Add(m_listStockStickSeries[i]);
                }

                //HighLowSeries
                nCount= m_listHighLowSeries != null ? m_listHighLowSeries.Count : 0;
                for( int i= 0; i < nCount; i++ )
                {
                    listseries.Add(m_listHighLowSeries[i]);
                }

                //AreaSeries
                nCount= m_listAreaSeries != null ? m_listAreaSeries.Count : 0;
                for( int i= 0; i < nCount; i++ )
                {
                    listseries.Add(m_listAreaSeries[i]);
                }

                //IntensityGridSeries
                nCount= m_listIntensityGridSeries != null ? m_listIntensityGridSeries.Count : 0;
                for( int i= 0; i < nCount; i++ )
                {
                    listseries.Add(m_listIntensityGridSeries[i]);
                }

                //IntensityMeshSeries
                nCount= m_listIntensityMeshSeries != null ? m_listIntensityMeshSeries.Count : 0;
                for( int i= 0; i < nCount; i++ )
                {
                    listseries.Add(m_listIntensityMeshSeries[i]);
                }

                //PolygonSeries
                nCount= m_listPolygonSeries != null ? m_listPolygonSeries.Count : 0;
                for( int i= 0; i < nCount; i++ )
                {
                    listseries.Add(m_listPolygonSeries[i]);
                }

                //SampleDataBlockSeries
                nCount= m_listSampleDataBlockSeries != null ? m_listSampleDataBlockSeries.Count : 0;
                for( int i= 0; i < nCount; i++ )
                {
                    listseries.Add(m_listSampleDataBlockSeries[i]);
                }
                
                //LiteLineSeries
                nCount= m_listLiteLineSeries != null ? m_listLiteLineSeries.Count : 0;
                for( int i= 0; i < nCount; i++ )
                {
                    listseries.Add(m_listLiteLineSeries[i]);
                }
                
                //LiteFreeformLineSeries
                nCount= m_listLiteFreeformLineSeries != null ? m_listLiteFreeformLineSeries.Count : 0;
                for( int i= 0; i < nCount; i++ )
                {
                    listseries.Add(m_listLiteFreeformLineSeries[i]);
                }
                
                //DigitalLineSeries
                nCount= m_listDigitalLineSeries != null ? m_listDigitalLineSeries.Count : 0;
                for( int i= 0; i < nCount; i++ )
                {
                    listseries.Add(m_listDigitalLineSeries[i]);
                }
                
                //ImageLayers
                nCount= m_listImageLayers != null ? m_listImageLayers.Count : 0;
                for( int i= 0; i < nCount; i++ )
                {
                    listseries.Add(m_listImageLayers[i]);
                }
                #endregion
            }

            // Group order always comes first in the result; ZIndex, when applied, only orders
            // series within their own group.
            return listseries;
        }
        #endregion
    }
}
