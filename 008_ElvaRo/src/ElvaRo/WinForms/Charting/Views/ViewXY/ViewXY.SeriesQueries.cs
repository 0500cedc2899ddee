/*
 * Gathers the view's series from its separate per-type lists into flat lists or a single
 * enumerator, and tests whether a point lies over the graph area. When z-index application is
 * enabled on the chart's XY view, each type's list is sorted by m_iZOrder before the lists are
 * joined. Otherwise the series keep their order within each list, and the types are joined in a
 * fixed sequence. Get2DDataSeries also re-sorts the joined list by z-order, while GetAll2DSeries
 * and GetAllHighLowSeries keep each type grouped together. GetHighLowSeriesOfAxisX filters the
 * result of GetAllHighLowSeries and may reassign the parent of series that have no X axis.
 * IsPositionOverGraphArea scales its DIP input by the chart's DPI coefficients before the hit
 * test.
 */
using System.Collections.Generic;
using System.Linq;

using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

using System.Windows.Forms;
using System.Windows.Forms.Design;

using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Axes;


namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    public partial class ViewXY : View2D
    {
        //----------------------------------------------------------------------------
        // Method(s)
        //----------------------------------------------------------------------------	


        [Description("Gets list of all series added into SampleDataSeries, PointLineSeries, FreeformPointLineSeries, AreaSeries and HighLowSeries.")]
        public IList<PointLineSeriesBase> Get2DDataSeries()
        {   
            // The list is built anew on each call, so adding or removing entries in it does not
            // change the view's per-type lists. Only sample data, point line, freeform, high-low
            // and area series are gathered, and all five are held as PointLineSeriesBase.
            List<PointLineSeriesBase> seriesList = new List<PointLineSeriesBase>();

            // The z-order flag is read from the chart's XY view through m_Chart. A null m_Chart
            // selects the unordered branch below.
            if ( m_Chart != null && m_Chart.m_viewXY.m_bApplyZIndex )
            {
                if ( m_listSampleDataSeries != null)
                {
                    // Each type's list is sorted on its own by m_iZOrder. OrderBy is a stable
                    // sort, so series with equal z-order keep their order within the list. A null
                    // list is skipped and adds nothing.
                    foreach ( SampleDataSeries series in m_listSampleDataSeries.OrderBy( s => s.m_iZOrder ) ) 
                    {
                        seriesList.Add(series);
                    }                    
                }
                // Point line series are appended after all sample data series. The final re-sort
                // at the end of the method can still move them ahead when their z-order is lower.
                if ( m_listPointLineSeries != null)
                {
                    foreach (PointLineSeries series in m_listPointLineSeries.OrderBy(s => s.m_iZOrder))
                    {
                        seriesList.Add(series);
                    }
                }
                if ( m_listFreeformPointLineSeries != null)
                {
                    foreach (FreeformPointLineSeries series in m_listFreeformPointLineSeries.OrderBy(s => s.m_iZOrder))
                    {
                        seriesList.Add(series);
                    }
                }
                if ( m_listHighLowSeries != null)
                {
                    foreach (HighLowSeries series in m_listHighLowSeries.OrderBy(s => s.m_iZOrder))
                    {
                        seriesList.Add(series);
                    }
                }
                // Area series are appended last. Because the final re-sort is stable, an area
                // series with the same z-order as a series of another type still ends up after it.
                if ( m_listAreaSeries != null)
                {
                    foreach (AreaSeries series in m_listAreaSeries.OrderBy(s => s.m_iZOrder))
                    {
                        seriesList.Add(series);
                    }                    
                }               
            } 
            else 
            {
                //----------------------------------------------------------------------------
                // SAMPLE DATA SERIES
                //----------------------------------------------------------------------------
                int sampleCount = m_listSampleDataSeries != null ? m_listSampleDataSeries.Count : 0;
                // Without z-ordering, series keep their list order. The types follow the sequence
                // sample data, point line, freeform, high-low, area, and a null list counts as
                // zero series.
                for (int x=0; x<sampleCount; x++)
                {                        
                    seriesList.Add(m_listSampleDataSeries[x]);
                }  			
                //----------------------------------------------------------------------------
                // POINT LINE SERIES
                //----------------------------------------------------------------------------
                int pointLineCount = m_listPointLineSeries != null ? m_listPointLineSeries.Count : 0;
                for (int x=0; x<pointLineCount; x++)
                {                        
                    seriesList.Add(m_listPointLineSeries[x]);
                }  
                //----------------------------------------------------------------------------
                // FREEFORM POINT LINE SERIES
                //----------------------------------------------------------------------------
                int freeformCount = m_listFreeformPointLineSeries != null ? m_listFreeformPointLineSeries.Count : 0;
                for (int x=0; x<freeformCount; x++)
                {                        
                    seriesList.Add(m_listFreeformPointLineSeries[x]);
                }  
                    
                //----------------------------------------------------------------------------
                // HIGH-LOW
                //----------------------------------------------------------------------------
                int highLowCount = m_listHighLowSeries != null ? m_listHighLowSeries.Count : 0;
                for (int x=0; x<highLowCount; x++)
                {                        
                    seriesList.Add(m_listHighLowSeries[x]);
                }  
				//----------------------------------------------------------------------------
                // AREA SERIES
                //----------------------------------------------------------------------------
                int areaCount = m_listAreaSeries != null ? m_listAreaSeries.Count : 0;
                for (int x=0; x<areaCount; x++)
                {                        
                    seriesList.Add(m_listAreaSeries[x]);
                }  
                
            }
            // Return as a list.
            if ( m_Chart != null && m_Chart.m_viewXY.m_bApplyZIndex ) return seriesList.OrderBy( s => s.m_iZOrder ).ToList();
            
            // This return is reached only without z-ordering. With z-ordering, the statement above
            // has already returned the joined list, re-sorted by m_iZOrder across all five types,
            // so the types interleave. For example, a sample data series with z-order 2 and a
            // point line series with z-order 1 come back as the point line series first, then the
            // sample data series.
            return seriesList;
        }



        /// <summary>
        /// High-low and area series are returned together as HighLowSeriesBase, with the high-low
        /// group first. No final re-sort merges the two groups. So with z-ordering on, an area
        /// series with z-order 0 still follows a high-low series with z-order 5.
        /// </summary>
        [Description("Get list of all highlow series.")]
        public IList<HighLowSeriesBase> GetAllHighLowSeries()
        {
             // The list is new on each call, so callers and GetHighLowSeriesOfAxisX can iterate it
             // while the view's own lists change.
             List<HighLowSeriesBase> highLowList = new List<HighLowSeriesBase>();

            // This uses the same z-order condition as Get2DDataSeries, and null lists are skipped
            // here.
            if ( m_Chart != null && m_Chart.m_viewXY.m_bApplyZIndex )
            {
                if ( m_listHighLowSeries != null)
                {
                    // The sort is stable, so high-low series with equal z-order keep their list
                    // order.
                    foreach (HighLowSeries series in m_listHighLowSeries.OrderBy(s => s.m_iZOrder))
                    {
                        highLowList.Add(series);
                    }
                }
                if ( m_listAreaSeries != null)
                {
                    foreach (AreaSeries series in m_listAreaSeries.OrderBy(s => s.m_iZOrder))
                    {
                        highLowList.Add(series);
                    }
                }
            }
            else
            {

                    // This branch reads Count on both lists directly, so it requires
                    // m_listHighLowSeries and m_listAreaSeries to be non-null.
                    int highLowCount = m_listHighLowSeries.Count;
                    for (int x=0; x<highLowCount; x++)
                    {                        
                        highLowList.Add(m_listHighLowSeries[x]);
                    }  			
 
                    // Area series are appended after every high-low series, which keeps the same
                    // grouping as the z-ordered branch.
                    int areaCount = m_listAreaSeries.Count;
                    for (int x=0; x<areaCount; x++)
                    {                        
                        highLowList.Add(m_listAreaSeries[x]);
                    }  			
                
             }
            // The result is an empty list when neither list holds any series.
            return highLowList;
        }


        /// <summary>
        /// The series from GetAllHighLowSeries are filtered by X axis and keep that method's order.
        /// The result therefore follows its z-order and grouping rules.
        /// </summary>
        [Description("Get list of highlow series belonging to given X axis")]
        public IList<HighLowSeriesBase> GetHighLowSeriesOfAxisX(AxisX axisX) 
        {
            // The result is a separate list, so a caller that changes it does not affect the
            // series' axis assignments.
            List<HighLowSeriesBase> highLowList = new List<HighLowSeriesBase>();

            // The loop runs over the copy returned by GetAllHighLowSeries, not over the view's
            // lists. Changes those lists undergo during ChangeParentChartNode therefore do not
            // disturb this enumeration.
            foreach (var hiLo in GetAllHighLowSeries())
            {
                // Null entries in the view's lists are skipped rather than matched.
                if (hiLo != null)
                {
                    // A series with no X axis is handed this view through ChangeParentChartNode
                    // before the comparison. This happens as a side effect of a query, and the
                    // check below reads m_axisX after the call, so whatever axis the call sets
                    // decides whether the series matches.
                    if (hiLo.m_axisX == null)
                    {
                        hiLo.ChangeParentChartNode(this);
                    }
                    // Series are matched against axisX with ==. If axisX is null, only series
                    // whose m_axisX is still null after the call above are returned.
                    if (hiLo.m_axisX == axisX)
                    {
                        highLowList.Add(hiLo);
                    }
                }
            }
            // The result is an empty list when no series belongs to the given axis.
            return highLowList;
        }

        /// <summary>
        /// The input is in device-independent units and is converted to the chart's scaled
        /// coordinates before the hit test.
        /// </summary>
        [Description("Finds out if the given position is over graph area (input in DIPs)")]
        public bool IsPositionOverGraphArea(int x, int y)
        {
            // When m_Chart is null, the coordinates pass through unscaled, which behaves like a
            // coefficient of 1.
            if (m_Chart != null) 
            {
                // The int cast truncates toward zero. With m_fDPIXCoeff at 1.5, x = 101 gives
                // 151.5 and becomes 151, so a fractional pixel never rounds up.
                x = (int)(x * m_Chart.m_fDPIXCoeff);
                y = (int)(y * m_Chart.m_fDPIYCoeff);
            } 

            // PositionOverGraph receives the scaled point, so its test works in the same units as
            // the chart's layout.
            return PositionOverGraph(new CoordXY(x, y));            
        }


        //----------------------------------------------------------------------------
        // Method(s)
        //----------------------------------------------------------------------------	
        public IEnumerator<SeriesBaseXY> Get2DSeriesEnumerator()
        {
            // The eighteen per-type lists are passed to ListArrayEnumerator as they are, without
            // being copied into a new list. They appear in the same type order as in
            // GetAll2DSeries. No z-order sorting is applied here, whatever the value of
            // m_bApplyZIndex.
            return new ListArrayEnumerator<SeriesBaseXY>(new System.Collections.IList[] {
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
                m_listDigitalLineSeries,
                m_listImageLayers
            }, false);
        }


        /// <summary>
        /// All eighteen series types are flattened into one new list. Unlike Get2DSeriesEnumerator,
        /// this honours z-order within each type when z-index application is on.
        /// </summary>
        [Description("Gets all series")]
        public IList<SeriesBaseXY> GetAll2DSeries(
        )
        {   
            // The list is new on each call, so callers may reorder or trim it without touching the
            // view's lists.
            List<SeriesBaseXY> seriesList = new List<SeriesBaseXY>();

            // Unlike Get2DDataSeries, this check also guards against a null m_viewXY and falls
            // back to the unordered branch. Z-order applies only within each type, and no final
            // re-sort follows. For example, an image layer with z-order 0 still comes after a
            // freeform series with z-order 9.
            if ( m_Chart != null && m_Chart.m_viewXY != null && m_Chart.m_viewXY.m_bApplyZIndex )
            {
                //----------------------------------------------------------------------------
                // FREEFORM POINT LINE SERIES
                //----------------------------------------------------------------------------
                if ( m_listFreeformPointLineSeries != null)
                {
                    // OrderBy is stable, so freeform series with equal z-order keep their list
                    // order. A null list is skipped.
                    foreach (FreeformPointLineSeries series in m_listFreeformPointLineSeries.OrderBy(s => s.m_iZOrder))
                    {
                        seriesList.Add(series);
                    }
                }
                //----------------------------------------------------------------------------
                // POINT LINE SERIES
                //----------------------------------------------------------------------------
                if ( m_listPointLineSeries != null)
                {
                    foreach (PointLineSeries series in m_listPointLineSeries.OrderBy(s => s.m_iZOrder))
                    {
                        seriesList.Add(series);
                    }
                }   
                // Sample data series come third here, whereas Get2DDataSeries places them first.
                if ( m_listSampleDataSeries != null)
                {
                    foreach (SampleDataSeries series in m_listSampleDataSeries.OrderBy(s => s.m_iZOrder))
                    {
                        seriesList.Add(series);
                    }                    
                }
                if ( m_listLineCollections != null)
                {
                    foreach ( LineCollection series in m_listLineCollections.OrderBy( s => s.m_iZOrder ) ) 
                    {
                        seriesList.Add(series);
                    }                    
                }
                if ( m_listConstantLineSeries != null)
                {
                    foreach ( ConstantLine series in m_listConstantLineSeries.OrderBy( s => s.m_iZOrder ) ) 
                    {
                        seriesList.Add(series);
                    }                    
                }
                // Bar series are grouped after constant lines, whatever their z-order values.
                if ( m_listBarSeries != null)
                {
                    foreach ( BarSeries series in m_listBarSeries.OrderBy( s => s.m_iZOrder ) ) 
                    {
                        seriesList.Add(series);
                    }                    
                }
                if ( m_listBands != null)
                {
                    foreach (Band series in m_listBands.OrderBy(s => s.m_iZOrder))
                    {
                        seriesList.Add(series);
                    }
                }
                if ( m_listStockStickSeries != null)
                {
                    foreach (StockSeries series in m_listStockStickSeries.OrderBy(s => s.m_iZOrder))
                    {
                        seriesList.Add(series);
                    }
                }				
                // High-low and area series come in the same relative order as in
                // GetAllHighLowSeries.
                if ( m_listHighLowSeries != null)
                {
                    foreach (HighLowSeries series in m_listHighLowSeries.OrderBy(s => s.m_iZOrder))
                    {
                        seriesList.Add(series);
                    }
                }  				
                if ( m_listAreaSeries != null)
                {               
                    foreach (AreaSeries series in m_listAreaSeries.OrderBy(s => s.m_iZOrder))
                    {
                        seriesList.Add(series);
                    }  
                }
                if ( m_listIntensityGridSeries != null)
                {
                    foreach (IntensityGridSeries series in m_listIntensityGridSeries.OrderBy(s => s.m_iZOrder))
                    {
                        seriesList.Add(series);
                    }
                }
                if ( m_listIntensityMeshSeries != null)
                {
                    foreach (IntensityMeshSeries series in m_listIntensityMeshSeries.OrderBy(s => s.m_iZOrder))
                    {
                        seriesList.Add(series);
                    }
                }
                if ( m_listPolygonSeries != null)
                {
                    foreach (PolygonSeries series in m_listPolygonSeries.OrderBy(s => s.m_iZOrder))
                    {
                        seriesList.Add(series);
                    }                    
                }
                
                // Sample data block series are appended after polygons in both branches, which
                // keeps the type sequence identical.
                if ( m_listSampleDataBlockSeries != null)
                {
                    foreach (SampleDataBlockSeries series in m_listSampleDataBlockSeries.OrderBy(s => s.m_iZOrder))
                    {
                        seriesList.Add(series);
                    }                    
                }

                //----------------------------------------------------------------------------
                // LITE LINE SERIES
                //----------------------------------------------------------------------------
                if ( m_listLiteLineSeries != null)
                {
                    foreach (LiteLineSeries series in m_listLiteLineSeries.OrderBy(s => s.m_iZOrder))
                    {
                        seriesList.Add(series);
                    }                    
                }


                //----------------------------------------------------------------------------
                // LITE FREEFORM LINE SERIES
                //----------------------------------------------------------------------------
                if ( m_listLiteFreeformLineSeries != null)
                {
                    foreach (LiteFreeformLineSeries series in m_listLiteFreeformLineSeries.OrderBy(s => s.m_iZOrder))
                    {
                        seriesList.Add(series);
                    }                    
                }

                //----------------------------------------------------------------------------
                // DIGITAL LINE SERIES
                //----------------------------------------------------------------------------
                if (m_listDigitalLineSeries != null)
                {
                    foreach (DigitalLineSeries series in m_listDigitalLineSeries.OrderBy(s => s.m_iZOrder))
                    {
                        seriesList.Add(series);
                    }
                }

                //----------------------------------------------------------------------------
                // IMAGE LAYERS
                //----------------------------------------------------------------------------
                if (m_listImageLayers != null)
                {
                    // Image layers are added last in this branch, so they follow every other type
                    // whatever their z-order.
                    foreach (ImageLayer series in m_listImageLayers.OrderBy(s => s.m_iZOrder))
                        seriesList.Add(series);
                }
            }
            else           
            {   
                //----------------------------------------------------------------------------
                // FREEFORM POINT LINE SERIES
                //----------------------------------------------------------------------------
                int freeformCount = m_listFreeformPointLineSeries != null ? m_listFreeformPointLineSeries.Count : 0;
                // Without z-ordering, each list is copied in its own order. The type sequence is
                // the same as in the z-ordered branch and in Get2DSeriesEnumerator, and a null
                // list counts as zero series.
                for (int x=0; x<freeformCount; x++)
                {                        
                    seriesList.Add(m_listFreeformPointLineSeries[x]);
                }  
                //----------------------------------------------------------------------------
                // POINT LINE SERIES
                //----------------------------------------------------------------------------
                int pointLineCount = m_listPointLineSeries != null ? m_listPointLineSeries.Count : 0;
                for (int x=0; x<pointLineCount; x++)
                {                        
                    seriesList.Add(m_listPointLineSeries[x]);
                }  
                //----------------------------------------------------------------------------
                // SAMPLE DATA SERIES
                //----------------------------------------------------------------------------
                int sampleCount = m_listSampleDataSeries != null ? m_listSampleDataSeries.Count : 0;
                for (int x=0; x<sampleCount; x++)
                {                        
                    seriesList.Add(m_listSampleDataSeries[x]);
                }  			
				
				//----------------------------------------------------------------------------
                // LINE COLLECTIONS
                //----------------------------------------------------------------------------
                int lineCollectionCount = m_listLineCollections != null ? m_listLineCollections.Count : 0;
                // Line collections follow sample data series here, which matches their position in
                // the z-ordered branch.
                for (int x=0; x<lineCollectionCount; x++)
                {                        
                    seriesList.Add(m_listLineCollections[x]);
                }
			  	//----------------------------------------------------------------------------
                // CONSTANT LINE SERIES
                //----------------------------------------------------------------------------
                int constantLineCount = m_listConstantLineSeries != null ? m_listConstantLineSeries.Count : 0;
                for (int x=0; x<constantLineCount; x++)
                {                        
                    seriesList.Add(m_listConstantLineSeries[x]);
                }  			
				//----------------------------------------------------------------------------
                // BAR SERIES
                //----------------------------------------------------------------------------
                int barCount = m_listBarSeries != null ? m_listBarSeries.Count : 0;
                for (int x=0; x<barCount; x++)
                {                        
                    seriesList.Add(m_listBarSeries[x]);
                }

                //----------------------------------------------------------------------------
                // BANDS
                //----------------------------------------------------------------------------
                int bandCount = m_listBands != null ? m_listBands.Count : 0;
                // Bands sit between bar series and stock series in both branches.
                for (int x = 0; x < bandCount; x++)
                {
                    seriesList.Add(m_listBands[x]);
                }

                //----------------------------------------------------------------------------
                // STOCK/CANDLESTICK SERIES
                //----------------------------------------------------------------------------
                int stockCount = m_listStockStickSeries != null ? m_listStockStickSeries.Count : 0;
                for (int x = 0; x < stockCount; x++)
                {
                    seriesList.Add(m_listStockStickSeries[x]);
                }  		

                //----------------------------------------------------------------------------
                // HIGH-LOW
                //----------------------------------------------------------------------------
                int highLowCount = m_listHighLowSeries != null ? m_listHighLowSeries.Count : 0;
                // High-low series come before area series, as in GetAllHighLowSeries.
                for (int x = 0; x < highLowCount; x++)
                {
                    seriesList.Add(m_listHighLowSeries[x]);
                }  
                //----------------------------------------------------------------------------
                // AREA SERIES
                //----------------------------------------------------------------------------
                int areaCount = m_listAreaSeries != null ? m_listAreaSeries.Count : 0;
                for (int x = 0; x < areaCount; x++)
                {
                    seriesList.Add(m_listAreaSeries[x]);
                }
                //----------------------------------------------------------------------------
                // INTENSITY GRID SERIES
                //----------------------------------------------------------------------------
                int intensityGridCount = m_listIntensityGridSeries != null ? m_listIntensityGridSeries.Count : 0;
                for (int x=0; x < intensityGridCount; x++)
                {                        
                    seriesList.Add(m_listIntensityGridSeries[x]);
                }

                //----------------------------------------------------------------------------
                // INTENSITY MESH SERIES
                //----------------------------------------------------------------------------
                int intensityMeshCount = m_listIntensityMeshSeries != null ? m_listIntensityMeshSeries.Count : 0;
                for (int x=0; x < intensityMeshCount; x++)
                {                        
                    seriesList.Add(m_listIntensityMeshSeries[x]);
                }

                //----------------------------------------------------------------------------
                // POLYGON SERIES
                //----------------------------------------------------------------------------
                int polygonCount = m_listPolygonSeries != null ? m_listPolygonSeries.Count : 0;
                for (int x = 0; x < polygonCount; x++)
                {
                    seriesList.Add(m_listPolygonSeries[x]);
                }

		        //----------------------------------------------------------------------------
                // Sample Data Block Series
                //----------------------------------------------------------------------------
                int sampleBlockCount = m_listSampleDataBlockSeries != null ? m_listSampleDataBlockSeries.Count : 0;
	            // A null sample data block list gives a count of 0, so the loop body never runs.
	            for ( int x=0; x<sampleBlockCount; x++ )
	            { 
		            seriesList.Add(m_listSampleDataBlockSeries[x]);
	            }

                //----------------------------------------------------------------------------
                // LITE LINE SERIES
                //----------------------------------------------------------------------------
                int liteLineCount = m_listLiteLineSeries != null ? m_listLiteLineSeries.Count : 0;
                for (int x=0; x<liteLineCount; x++)
                {                        
                    seriesList.Add(m_listLiteLineSeries[x]);
                }

                //----------------------------------------------------------------------------
                // LITE FREEFORM LINE SERIES
                //----------------------------------------------------------------------------
                int liteFreeformCount = m_listLiteFreeformLineSeries != null ? m_listLiteFreeformLineSeries.Count : 0;
                // Lite freeform series come after lite line series and before digital line series
                // in both branches.
                for (int x=0; x<liteFreeformCount; x++)
                {                        
                    seriesList.Add(m_listLiteFreeformLineSeries[x]);
                }

                //----------------------------------------------------------------------------
                // DIGITAL LINE SERIES
                //----------------------------------------------------------------------------
                int digitalLineCount = m_listDigitalLineSeries != null ? m_listDigitalLineSeries.Count : 0;
                for (int x = 0; x < digitalLineCount; x++)
                {
                    seriesList.Add(m_listDigitalLineSeries[x]);
                }

                //----------------------------------------------------------------------------
                // IMAGE LAYERS
                //----------------------------------------------------------------------------
                int imageLayerCount = m_listImageLayers != null ? m_listImageLayers.Count : 0;
                // Image layers are appended last, matching their place in Get2DSeriesEnumerator's
                // list order.
                for (int x = 0; x < imageLayerCount; x++)
                {
                    seriesList.Add(m_listImageLayers[x]);
                }
            }

            // Both branches collect the same set of series and differ only in the order within
            // each type.
            return seriesList;
        }  
    }
}
