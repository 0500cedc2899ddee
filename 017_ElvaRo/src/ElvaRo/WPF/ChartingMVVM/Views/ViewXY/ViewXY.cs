/*
 * Gathers the view's XY series from its typed lists into combined lists or an enumerator, and maps
 * a DIP position to scaled pixels to test it against the graph area. The series getters share one
 * switch, viewXY.m_viewXY.m_bApplyZIndex, which is checked only when viewXY is not null. When it
 * is set, each typed list is ordered by ZIndex. When it is not, series keep list order, grouped by
 * type. GetHighLowSeriesOfAxisX builds on GetAllHighLowSeries and can initialise axes as a side
 * effect.
 */
namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using ElvaRo.WPF.ChartingMVVM.Axes;
    using global::System.ComponentModel;
    using ElvaRo.WPF.ChartingMVVM.Views;
    using ElvaRo.WPF.ChartingMVVM.SeriesXY;

    /// <summary>
    /// Part for 2D perspective of View
    /// </summary>
    public partial class ViewXY : View2D
    {
        /// <summary>
        /// Gets list of all series added into SampleDataSeries, PointLineSeries, FreeformPointLineSeries, AreaSeries and HighLowSeries.
        /// </summary>
        [Description("Gets list of all series added into SampleDataSeries, PointLineSeries, FreeformPointLineSeries, AreaSeries and HighLowSeries.")]
        public IList<PointLineSeriesBase> Get2DDataSeries()
        {
            // The type groups are always appended in the same order: sample data, point line,
            // freeform, high-low, area. A null list adds nothing.
            List<PointLineSeriesBase> listResult = new List<PointLineSeriesBase>();

            //Get all series
            if (viewXY != null && viewXY.m_viewXY.m_bApplyZIndex)
            {
                //Sort series based on ZIndex

                //Data type 1
                if (m_listSampleDataSeries != null)
                {
                    // OrderBy is stable, so series with equal ZIndex keep their list order within
                    // this group.
                    foreach (SampleDataSeries series in m_listSampleDataSeries.OrderBy(x => x.ZIndex))
                    {
                        listResult.Add(series);
                    }
                }

                //Data type 2
                if (m_listPointLineSeries != null)
                {
                    foreach (PointLineSeries series in m_listPointLineSeries.OrderBy(x => x.ZIndex))
                    {
                        listResult.Add(series);
                    }
                }

                //Data type 3
                if (m_listFreeformPointLineSeries != null)
                {
                    foreach (FreeformPointLineSeries series in m_listFreeformPointLineSeries.OrderBy(x => x.ZIndex))
                    {
                        listResult.Add(series);
                    }
                }

                //Data type 4
                if (m_listHighLowSeries != null)
                {
                    foreach (HighLowSeries series in m_listHighLowSeries.OrderBy(x => x.ZIndex))
                    {
                        listResult.Add(series);
                    }
                }

                //Data type 5
                if (m_listAreaSeries != null)
                {
                    foreach (AreaSeries series in m_listAreaSeries.OrderBy(x => x.ZIndex))
                    {
                        listResult.Add(series);
                    }
                }

            }
            else
            {
                //Data type 1
                int iCount1 = m_listSampleDataSeries != null ? m_listSampleDataSeries.Count : 0;
                // Without ZIndex ordering, the result is plain concatenation in list order. For
                // example, two sample series and one area series give [S0, S1, A0].
                for (int i = 0; i < iCount1; i++)
                {
                    listResult.Add(m_listSampleDataSeries[i]);
                }

                //Data type 2
                int iCount2 = m_listPointLineSeries != null ? m_listPointLineSeries.Count : 0;
                for (int i = 0; i < iCount2; i++)
                {
                    listResult.Add(m_listPointLineSeries[i]);
                }

                //Data type 3
                int iCount3 = m_listFreeformPointLineSeries != null ? m_listFreeformPointLineSeries.Count : 0;
                for (int i = 0; i < iCount3; i++)
                {
                    listResult.Add(m_listFreeformPointLineSeries[i]);
                }

                //Data type 4
                int iCount4 = m_listHighLowSeries != null ? m_listHighLowSeries.Count : 0;
                for (int i = 0; i < iCount4; i++)
                {
                    listResult.Add(m_listHighLowSeries[i]);
                }

                //Data type 5
                int iCount5 = m_listAreaSeries != null ? m_listAreaSeries.Count : 0;
                for (int i = 0; i < iCount5; i++)
                {
                    listResult.Add(m_listAreaSeries[i]);
                }
            }

            //ZIndex sort again (since the mixture of different series can disturb the order)
            if (viewXY != null && viewXY.m_viewXY.m_bApplyZIndex)
            {
                // The per-type sorts alone would leave groups back to back, so the whole list is
                // sorted again. Because the sort is stable, ties across types keep the group
                // order. For example, a point line series with ZIndex 1 and a sample series with
                // ZIndex 1 still come out sample first.
                return listResult.OrderBy(x => x.ZIndex).ToList();
            }
            else
            {
                // This returns the list just built, so callers may change it without affecting the
                // view's own lists.
                return listResult;
            }
        }

        /// <summary>
        /// Get list of all highlow series.
        /// </summary>
        [Description("Get list of all highlow series.")]
        public IList<HighLowSeriesBase> GetAllHighLowSeries()
        {
            // Only high-low and area series are collected, high-low first.
            List<HighLowSeriesBase> listResult = new List<HighLowSeriesBase>();

            //Get all series
            if (viewXY != null && viewXY.m_viewXY.m_bApplyZIndex)
            {
                //Sort series based on ZIndex

                //Data 1
                if (m_listHighLowSeries != null)
                {
                    foreach (HighLowSeries series in m_listHighLowSeries.OrderBy(x => x.ZIndex))
                    {
                        listResult.Add(series);
                    }
                }

                //Data 2
                if (m_listAreaSeries != null)
                {
                    // There is no final combined sort here, so area series always follow all
                    // high-low series, even when their ZIndex is lower.
                    foreach (AreaSeries series in m_listAreaSeries.OrderBy(x => x.ZIndex))
                    {
                        listResult.Add(series);
                    }
                }
            }
            else
            {
                //Data 1
                int iCount1 = m_listHighLowSeries != null ? m_listHighLowSeries.Count : 0;
                for (int i = 0; i < iCount1; i++)
                {
                    listResult.Add(m_listHighLowSeries[i]);
                }

                //Data 2
                int iCount2 = m_listAreaSeries != null ? m_listAreaSeries.Count : 0;
                for (int i = 0; i < iCount2; i++)
                {
                    listResult.Add(m_listAreaSeries[i]);
                }
            }

            // A null list contributes nothing, so with no lists at all the result is an empty
            // list, not null.
            return listResult;
        }

        /// <summary>
        /// Get list of highlow series belonging to given X axis
        /// </summary>
        [Description("Get list of highlow series belonging to given X axis")]
        public IList<HighLowSeriesBase> GetHighLowSeriesOfAxisX(AxisX axisX)
        {
            List<HighLowSeriesBase> listResult = new List<HighLowSeriesBase>();

            // Every call rebuilds the combined list through GetAllHighLowSeries, so it follows the
            // current ZIndex setting.
            foreach (HighLowSeriesBase series in this.GetAllHighLowSeries())
            {
                if (series != null)
                {
                    //Initialize axis if it does not exist
                    if (series.axisX == null)
                    {
                        // A series whose axisX is still null gets its axes initialised against
                        // this view before the comparison, so calling this method can change
                        // series state.
                        series.InitAxes(this);
                    }

                    //Add series if axis match
                    if (series.axisX == axisX)
                    {
                        // The match is by reference. A series whose axisX is still null after
                        // InitAxes would match only when axisX is passed as null.
                        listResult.Add(series);
                    }
                }
            }

            return listResult;
        }

        /// <summary>
        /// Finds out if the given position is over graph area (input in DIPs)
        /// </summary>
        [Description("Finds out if the given position is over graph area (input in DIPs)")]
        public bool IsPositionOverGraphArea(int x, int y)
        {         
            //Convert position in DIPs to real coordinates
            if (this.viewXY != null)
            {
                // The cast truncates toward zero. For example, x = 101 at scale 1.25 gives 126.25,
                // which becomes 126. When viewXY is null, the coordinates are passed through
                // unscaled.
                x = (int)(x * this.viewXY.m_fDpiScaleX);
                y = (int)(y * this.viewXY.m_fDpiScaleY);
            }

            // PositionOverGraph takes the scaled coordinates, not DIPs, so callers that already
            // have real coordinates should call it directly rather than this method.
            return PositionOverGraph(new CoordXY(x, y));
        }

        /// <summary>
        /// Makes an IEnumerator of IList of all series
        /// </summary>
        public IEnumerator<SeriesBaseXY> Get2DSeriesEnumerator()
        {
            // Seventeen lists are walked in this fixed order. Freeform series come first here,
            // unlike in Get2DDataSeries, and ZIndex is not applied. Enumeration order therefore
            // follows this array, not draw order.
            return new Iterator<SeriesBaseXY>(new IList[] { m_listFreeformPointLineSeries, m_listPointLineSeries, m_listSampleDataSeries, m_listLineCollections, m_listConstantLineSeries,  m_listBarSeries, m_listBands, m_listStockStickSeries, m_listHighLowSeries, m_listAreaSeries, m_listIntensityGridSeries, m_listIntensityMeshSeries, m_listPolygonSeries, m_listSampleDataBlockSeries, m_listLiteLineSeries, m_listLiteFreeformLineSeries, m_listImageLayers }, false);
        }
    }
}
