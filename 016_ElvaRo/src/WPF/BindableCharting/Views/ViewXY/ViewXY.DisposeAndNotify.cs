/*
 * Tears down the XY view and reacts to change notifications raised by its child objects. Dispose
 * clears the combined series list in every case, then, only when disposing is true, disposes each
 * per-type list and helper object, and finally nulls out a set of fields before calling the base.
 * OnDeserialized rebuilds title lists and zoom state after deserialization. ChildPropertyChanged
 * inspects the source, the relayer and the flag bits of a notification, frees the matching cached
 * draw data or marks map data dirty, refreshes auto label placement and segment counts, and then
 * forwards the notification to the base with this view as relayer.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Windows.Threading;
using ElvaRo.WPF.BindableCharting;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.Axes;
using System.Runtime.Serialization;
using System.ComponentModel;
using ElvaRo.WPF.BindableCharting.Annotations;
using System.Drawing.Drawing2D;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.Maps;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common;
using System.Runtime.InteropServices;
using System.Security;
using InternalEnums = ElvaRo.Common.InternalEnums;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
    /// <summary>
    /// XY graph view. Allows super-fast data visualization in XY graph. 
    /// </summary>
    public partial class ViewXY : View2D
    {
        #region Release GDI+ Handles

        /// <summary>
        /// Performs View2D-derived class specific resource release (dispose) operation. Releases system resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Clear all items in the most important lists (list of all the graph specific series)
            // --> Needed because these items may have circular references to themself via event handlers,
            //      and thus the GC will not free them. These circular references may exist between items, too.
            if (m_listAllSeries != null)
            {
                // This runs before the disposing check, so the combined list is also emptied when
                // Dispose is called with disposing set to false.
                m_listAllSeries.Clear();
            }

            // Everything in this block runs only when disposing is true; nearly every field is
            // null-checked first, so a view whose lists were never created can still be disposed.
            if (disposing)
            {
                // The cached graph segment info is dropped, not disposed;
                // UpdateDrawRoundGraphSegmentInfo is what fills it again.
                m_drawRoundGsdi = null;
                if (m_listBands != null) m_listBands.DisposeAllAndClear();
                if (m_listAreaSeries != null) m_listAreaSeries.DisposeAllAndClear();
                if (m_listBarSeries != null) m_listBarSeries.DisposeAllAndClear();
                if (m_listConstantLineSeries != null) m_listConstantLineSeries.DisposeAllAndClear();
                if (m_listFreeformPointLineSeries != null) m_listFreeformPointLineSeries.DisposeAllAndClear();
                if (m_listHighLowSeries != null) m_listHighLowSeries.DisposeAllAndClear();
                if (m_listIntensityGridSeries != null) m_listIntensityGridSeries.DisposeAllAndClear();
                if (m_listIntensityMeshSeries != null) m_listIntensityMeshSeries.DisposeAllAndClear();
                if (m_listLineCollections != null) m_listLineCollections.DisposeAllAndClear();
                if (m_listPointLineSeries != null) m_listPointLineSeries.DisposeAllAndClear();
                if (m_listPolygonSeries != null) m_listPolygonSeries.DisposeAllAndClear();
                if (m_listSampleDataBlockSeries != null) m_listSampleDataBlockSeries.DisposeAllAndClear();
                if (m_listLiteLineSeries != null) m_listLiteLineSeries.DisposeAllAndClear();
                if (m_listLiteFreeformLineSeries != null) m_listLiteFreeformLineSeries.DisposeAllAndClear();
                if (m_listDigitalLineSeries != null) m_listDigitalLineSeries.DisposeAllAndClear();
                if (m_listSampleDataSeries != null) m_listSampleDataSeries.DisposeAllAndClear();
                if (m_listStockStickSeries != null) m_listStockStickSeries.DisposeAllAndClear();
                if (m_listImageLayers != null) m_listImageLayers.DisposeAllAndClear();
                if (m_listXAxes != null) m_listXAxes.DisposeAllAndClear();
                if (m_listYAxes != null) m_listYAxes.DisposeAllAndClear();

                if (m_listAnnotations != null) m_listAnnotations.DisposeAllAndClear();

                if (m_zoomPanOptions != null) m_zoomPanOptions.Dispose();

                // Map items recorded in m_aaDrawMapAreas are cleared from m_map before the map
                // itself is disposed, so each ClearMapItem call still reaches a live map.
                if (m_map != null)
                {
                    if (m_aaDrawMapAreas != null)
                    {
                        // The outer collection is iterated entry by entry and null inner entries
                        // are skipped, so a partly filled set of areas does not throw here.
                        foreach (var mia in m_aaDrawMapAreas)
                        {
                            if (mia != null)
                            {
                                foreach (var mi in mia)
                                {
                                    m_map.ClearMapItem(mi);
                                }
                            }
                        }
                        // This is reset only inside the map branch; when m_map is null the field
                        // keeps its value until the object is collected.
                        m_aaDrawMapAreas = null;
                    }

                    m_map.Dispose();
                }

                if (m_listPersistentRenderingLayers != null)
                {   // Ensure all unmanaged objects are disposed
                    m_listPersistentRenderingLayers.DisposeAllThroughCopyAndClearInt();
                }

                // Ensure all unmanaged objects are freed
                m_listLegendBoxes.DisposeAllAndClear();

                if (m_autoLabelLocator != null) m_autoLabelLocator.Dispose();
                if (m_axisLayout != null) m_axisLayout.Dispose();
                if (m_barViewOptions != null) m_barViewOptions.Dispose();
                if (m_listBandTitles != null) m_listBandTitles.DisposeAllAndClear();
                if (m_listChartEventMarkers != null) m_listChartEventMarkers.DisposeAllAndClear();
                if (m_listCursors != null) m_listCursors.DisposeAllAndClear();
                if (m_listMousedXAxisTitles != null) m_listMousedXAxisTitles.DisposeAllAndClear();
                if (m_listMousedYAxisTitles != null) m_listMousedYAxisTitles.DisposeAllAndClear();                
                if (m_listPolygonSeriesTitles != null) m_listPolygonSeriesTitles.DisposeAllAndClear();
                if (m_listSeriesTitles != null) m_listSeriesTitles.DisposeAllAndClear();
                // These draw data holders are single objects, so they are disposed directly rather
                // than through a list helper.
                if (m_ddMultiSeriesSampleDataBlockSeries != null) m_ddMultiSeriesSampleDataBlockSeries.Dispose();
                if (m_ddMultiSeriesLiteLineSeries != null) m_ddMultiSeriesLiteLineSeries.Dispose();
                if (m_ddMultiSeriesFreeformLiteLineSeries != null) m_ddMultiSeriesFreeformLiteLineSeries.Dispose();
                if (m_ddLiteDigitalLineSeries != null) m_ddLiteDigitalLineSeries.Dispose();
                if (m_dataCursor != null) m_dataCursor.Dispose();
                if (m_listImageLayers != null) m_listImageLayers.DisposeAllAndClear();
            }

            // Called in both the disposing and non-disposing paths, with the flag passed on, after
            // the managed block above has finished.
            DisposeDataCursorItemsDD(disposing);

            // These fields are nulled in both paths; the per-type series lists and the axis lists
            // disposed above are not in this set and keep their references.
            m_listBandTitles = null;
            m_listMousedXAxisTitles = null;
            m_listMousedYAxisTitles = null;
            m_listPolygonSeriesTitles = null;
            m_autoLabelLocator = null;
            m_axisLayout = null;
            m_barViewOptions = null;
            m_seriesDragged = null;            
            m_zoomedXAxis = null;
            m_zoomedYAxis = null;
            m_listLegendBoxes = null;
            m_map = null;
            m_zoomPanOptions = null;
            m_zoomingInfo = null;
            m_listSeriesTitles = null;
            m_ddMultiSeriesSampleDataBlockSeries = null;
            m_ddMultiSeriesLiteLineSeries = null;
            m_ddMultiSeriesFreeformLiteLineSeries = null;
            m_ddLiteDigitalLineSeries = null;
            m_dataCursor = null;
            m_listImageLayers = null;

            // Update base object
            base.Dispose(disposing);
        }

        /// <summary>
        /// Clears any IList and ignores a null argument, so callers need no null check.
        /// </summary>
        private static void ClearList(IList list)
        {
            if (list != null) list.Clear();
        }

        /// <summary>
        /// Called by the serializer once an instance is deserialized; it recreates four title lists
        /// with capacity 50, a fresh ZoomingInfo and a zoom range stack with capacity 10, and sets
        /// the flag that allows rendering after a zoom event.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            m_listPolygonSeriesTitles = new List<BatchTextDrawItem>(50);
            
            m_listMousedYAxisTitles = new List<BatchTextDrawItem>(50);
            m_listMousedXAxisTitles = new List<BatchTextDrawItem>(50);
            m_listBandTitles = new List<BatchTextDrawItem>(50);
            
            m_bAllowRenderingAfterZoomEvent = true;
            m_zoomingInfo = new ZoomingInfo();
            m_stackOfZoomAxisRanges = new Stack<List<RangeChangeInfo>>(10);
        }
        #endregion

        #region Dependancy - Children
        /// <summary>
        /// source is matched by the type of the object that changed and relayer by the child that
        /// forwarded it; flags is a bit mask tested as (flags &amp; bit) == bit, so one call can
        /// trigger several of the branches below. For example, flags 20 (4 | 16) from an X axis
        /// both turns off mouse zoom actions and requests freeing of legend box icon draw data.
        /// </summary>
        [Description("Child property has changed.")]
        internal override void ChildPropertyChanged(object relayer, object source, uint flags, string param)
        {
            //chart relayers
            if (source is ElvaRo.WPF.BindableCharting.Axes.AxisX)
            {
                // Bit 4 switches each mouse button whose action is Zoom back to None; buttons
                // mapped to other actions are left as they are.
                if ((flags & 4u) == 4u)
                {
                    //this is a listing of all attributes that generate break of zoom (Such as changing XAxis.ValueType etc)
                    if (m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom) m_zoomPanOptions.m_mouseButtonActionLeft = UserInteractiveDeviceButtonAction.None;
                    if (m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Zoom) m_zoomPanOptions.m_mouseButtonActionMiddle = UserInteractiveDeviceButtonAction.None;
                    if (m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom) m_zoomPanOptions.m_mouseButtonActionRight = UserInteractiveDeviceButtonAction.None;
                }
                // With auto-adjusted margins, draw data of every X axis is freed, not only the
                // source; a null axis list falls back to an empty list, so the loop does nothing.
                if (m_axisLayout != null && m_axisLayout.m_bAutoAdjustMargins)
                {
                    foreach (var at in m_listXAxes ?? EmptyList<AxisX>.Value) at.FreeDrawData();
                }
            }
            else if (source is ElvaRo.WPF.BindableCharting.Axes.AxisY)
            {
                // For a Y axis source under auto margins, each Y axis frees its own draw data and
                // the draw data of the series bound to it.
                if (m_axisLayout != null && m_axisLayout.m_bAutoAdjustMargins)
                {
                    foreach (var yy in m_listYAxes ?? EmptyList<AxisY>.Value)
                    {
                        yy.FreeDrawData();
                        FreeSeriesDrawDataOfAxisY(yy);
                    }
                }
            }
            else if (source is AutoYFit)
            {
                // Bit 8 on an AutoYFit source fits the Y axes at once, provided auto fit is
                // enabled and the chart reference is valid.
                if ((flags & 8u) == 8u)
                {
                    if (m_zoomPanOptions.m_autoYFit.m_bEnabled && m_chart.IsValidRef())
                    {
                        // The chart's update counter is raised under the rendering state lock
                        // before the fits and lowered under the same lock after them, so the axis
                        // fits run inside one update bracket.
                        lock (m_chart.m_renderingStateLock)
                        {
                            ++m_chart.m_iBeginEndUpdateCount;
                        }
                        foreach (var yy in m_listYAxes ?? EmptyList<AxisY>.Value)
                        {
                            // An axis is fitted when the options target all Y axes or the axis
                            // itself allows auto fit; margin percent, thoroughness and zero
                            // handling for log axes come from the zoom and pan options, and the
                            // out result is discarded.
                            if (m_zoomPanOptions.m_autoYFit.m_bTargetAllYAxes || yy.m_bAllowAutoYFit)
                            {
                                yy.DoFit(false, m_zoomPanOptions.m_autoYFit.m_dMarginPercent, 0, out _, m_zoomPanOptions.m_autoYFit.m_bThorough, m_zoomPanOptions.m_bIgnoreZerosInLogFit, false, 0, 0);
                            }
                        }
                        lock (m_chart.m_renderingStateLock)
                        {
                            --m_chart.m_iBeginEndUpdateCount;
                        }
                    }
                }
            }
            else if (source is YAxisSegment)
            {
                // Only in the segmented Y axes layout does a segment change free axes and all
                // series draw data; the title position is reset in either layout.
                if (m_axisLayout != null && m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented)
                {
                    FreeAxesDrawData();
                    FreeAllSeriesDrawData(false);
                }
                // Clears the chart's cached title position whenever a YAxisSegment is the source
                // and the chart reference is valid.
                if (m_chart.IsValidRef()) m_chart.m_titlePosition = null;
            }

            if ((flags & 16u) == 16u)
            {   // Request for freeing all legend box icon DD was specified (some font property was modified)!
                m_enumFreeDrawDataTypeTarget |= ElvaRo.Common.InternalEnums.FreeDrawDataTypeTarget.LegendBoxIcon;
            }

            if (relayer is SeriesBaseXY)
            {
                if ((flags & 64u) == 64u)
                {   // Request for freeing DD for legend box icon for the specific series was specified (series visibility or name or other font property was changed)!
                    SeriesBaseXY _series = relayer as SeriesBaseXY;
                    // The series' legend box index is used only when it is below the list count,
                    // and the icon data is freed only when that legend box exists and is visible.
                    if(m_listLegendBoxes != null &&  _series.m_iLegendBoxIndex < m_listLegendBoxes.Count) 
                    {
                        LegendBoxXY _lb = m_listLegendBoxes[_series.m_iLegendBoxIndex];
                        if (_lb != null && _lb.m_bVisible)
                        {   // The legend box is drawn - free icon data
                            _series.FreeLegendBoxIconData();
                        }
                    }
                }



                if (source is SeriesTitle)
                {
                    SeriesTitle _stitle = source as SeriesTitle;
                    // A series title that is not auto placed is removed from the auto label
                    // locator; auto placed titles stay registered.
                    if (!_stitle.m_bAutoPlacement)
                    {
                        m_autoLabelLocator.RemoveTitle(_stitle);
                    }
                } 

                // Bit 32 frees the draw data of the relaying series itself, chosen by its type; a
                // relayer matching none of these types is ignored here.
                if ((flags & 32u) == 32u)
                {
                    if (relayer is PointLineSeriesBase)
                    {
                        (relayer as PointLineSeriesBase).FreeDrawData(false);
                    }
                    else if (relayer is ConstantLine)
                    {
                        ((ConstantLine)relayer).FreeDrawData(false);
                    }
                    else if (relayer is BarSeries)
                    {
                        // For a bar series, draw data of all bar series is freed, not only the
                        // relayer's.
                        this.FreeAllBarSeriesDrawData();
                    }
                    else if (relayer is Band)
                    {
                        ((Band)relayer).FreeDrawData(false);
                    }
                    else if (relayer is IntensitySeriesBase)
                    {
                        ((IntensitySeriesBase)relayer).FreeDrawData(false);
                    }
                    else if (relayer is PolygonSeries)
                    {
                        ((PolygonSeries)relayer).FreeDrawData(false);
                    }
                    else if (relayer is StockSeries)
                    {
                        ((StockSeries)relayer).FreeDrawData(false);
                    }
                    else if (relayer is LineCollection)
                    {
                        ((LineCollection)relayer).FreeDrawData(false);
                    }
                }
            }
            else
            {
                // The relayer is not an XY series here, so these checks look at axes, bar options,
                // legend boxes and annotations instead.
                if (relayer is AxisY)
                {
                    // Bit 128 frees draw data only of the series bound to this Y axis.
                    if ((flags & 128u) == 128u)
                    {   // p.s. the view can have more than 1 YAxis !
                        FreeSeriesDrawDataOfAxisY((AxisY)relayer);
                    }

                    // Bit 131072 frees draw data of each annotation whose Y axis is this same axis
                    // instance, compared by reference.
                    if ((flags & 131072u) == 131072u)
                    {
                        foreach (var ann in m_listAnnotations ?? EmptyList<AnnotationXY>.Value)
                        {
                            if (ann.m_axisY == (AxisY)relayer)
                            {
                                ann.FreeDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason.AxisPropertyChanged);
                            }
                        }                        
                    }

                    // With auto-adjusted margins a Y axis change frees all axes and all series
                    // draw data and clears the chart's title position.
                    if (m_axisLayout != null && m_axisLayout.m_bAutoAdjustMargins)
                    {
                        // p.s. the view can have more than 1 YAxis !
                        FreeAxesDrawData();
                        FreeAllSeriesDrawData(false);
                        if (m_chart.IsValidRef()) m_chart.m_titlePosition = null;
                    }
                    
                }
                else if (relayer is AxisX)
                {
                    if ((flags & 128u) == 128u)
                    {   // p.s. the view can have more than 1 XAxis !
                        FreeSeriesDrawDataOfAxisX((AxisX)relayer, false);
                    }

                    // Bit 262144 calls the same method as bit 128 but with true; when both bits
                    // are set, both calls run, first with false and then with true.
                    if ((flags & 262144u) == 262144u)
                    {   // p.s. the view can have more than 1 XAxis ! 
                        FreeSeriesDrawDataOfAxisX((AxisX)relayer, true);
                    }

                    if ((flags & 131072u) == 131072u)
                    {
                        foreach(var ann in m_listAnnotations ?? EmptyList<AnnotationXY>.Value)
                        {
                            if( ann.m_axisX == (AxisX)relayer )
                            {
                                ann.FreeDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason.AxisPropertyChanged);
                            }
                        }
                    }

                    // Unlike the Y axis branch, auto margins here free axes draw data and the
                    // title position but leave series draw data alone.
                    if (m_axisLayout != null && m_axisLayout.m_bAutoAdjustMargins)
                    {
                        // p.s. the view can have more than 1 XAxis !
                        FreeAxesDrawData();
                        if (m_chart.IsValidRef()) m_chart.m_titlePosition = null;
                    }
                }
                else if (relayer is BarViewOptions)
                {
                    FreeAllBarSeriesDrawData();
                }
                else if (relayer is LegendBoxBase)
                {
                    FreeAllLegendBoxIconData();
                }
                else if (relayer is AnnotationXY)
                {
                    AnnotationXY _ann = (AnnotationXY)relayer;
                    // Bit 8192 reorders the annotation using param and skips freeing; without that
                    // bit the annotation's draw data is freed with the PropertyChanged reason.
                    if ((flags & 8192u) == 8192u)  
                    {   // Request for changing the order of the annotation!
                        ChangeAnnotationOrder(_ann, param, this);
                    }
                    else
                    {   // Request for updating the annotation!
                        _ann.FreeDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason.PropertyChanged);
                    }
                }
            }

            // Both comparisons are by reference: when the Y axis list itself or the layout's
            // segment list is the source, the cached segment info is rebuilt.
            if (source == m_listYAxes || (m_axisLayout != null && source == m_axisLayout.m_listYAxisSegments))
            {
                UpdateDrawRoundGraphSegmentInfo();
            }

            // This check is independent of the relayer checks above: an axis source frees draw
            // data of all axes under auto margins, otherwise only its own.
            if (source is ElvaRo.WPF.BindableCharting.Axes.AxisBase)
            {
                if (m_axisLayout != null && m_axisLayout.m_bAutoAdjustMargins)
                {
                    FreeAxesDrawData();
                    if (m_chart.IsValidRef()) m_chart.m_titlePosition = null;
                }
                else
                {
                    ((ElvaRo.WPF.BindableCharting.Axes.AxisBase)source).FreeDrawData();
                }
            }
            else if (source is AxisLayout)
            {
                // An AxisLayout source always frees axes draw data; series draw data is freed only
                // when margins are auto-adjusted.
                FreeAxesDrawData();

                if (m_axisLayout != null && m_axisLayout.m_bAutoAdjustMargins)
                {
                    FreeAllSeriesDrawData(false);
                }

                if (m_chart.IsValidRef()) m_chart.m_titlePosition = null;
            }

            // A change relayed by m_fillGraph marks the chart's map data dirty.
            if (relayer == m_fillGraph)
            {
                if (m_chart.IsValidRef()) m_chart.m_bMapDataDirty = true;
            }

            // AUTO LABELING
            if ((m_autoLabelLocator != null) && (m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement))
            {
                // The visible series count is compared with the count stored by the previous call.
                // For example, with 3 stored and 4 now, FullRecalculatePositions runs and bit
                // 65536 no longer clears items; with 3 stored, 3 now and bit 65536 set, ClearItems
                // runs at the end.
                int iVisibleSeries = GetVisible2DSeriesCount();
                bool bClearItems = false;
                if ((flags & 65536u) == 65536u)
                {
                    bClearItems = true; // very important to clear all items
                }

                if (source is SeriesTitle || m_iCountVisibleSeries != iVisibleSeries)
                {
                    if (m_iCountVisibleSeries != iVisibleSeries)
                    {//number of series changed, need to update all the positions
                        m_autoLabelLocator.FullRecalculatePositions();
                        bClearItems = false; // no need to clear all items, because already done
                    }

                    SeriesTitle _stitle = source as SeriesTitle;
                    if (_stitle != null)
                    {
                        m_autoLabelLocator.UpdateItemProperties(_stitle);
                    }
                }
                // The count is stored only while auto placement is enabled, so after a period with
                // it disabled, the next call can detect a change and recalculate all positions.
                m_iCountVisibleSeries = iVisibleSeries;

                if(bClearItems) m_autoLabelLocator.ClearItems();  // very important to clear all items   
            }
            // EO AUTO LABELING

            if (m_axisLayout != null && m_axisLayout.m_listYAxisSegments != null && m_iSegmentCount != m_axisLayout.m_listYAxisSegments.Count)
            {
                // The new segment count is stored before freeing, so all chart draw data is freed
                // once for each change in the number of Y axis segments.
                m_iSegmentCount = m_axisLayout.m_listYAxisSegments.Count;
                if (m_chart.IsValidRef())
                {
                    m_chart.FreeAllDrawData(false);
                }
            }

            // Bit 16384 marks the chart's map data dirty whatever the source or relayer.
            if ((flags & 16384u) == 16384u)
            {
                if (m_chart.IsValidRef())
                {
                    m_chart.m_bMapDataDirty = true;
                }
            }

            // The base receives this view as relayer with the same source, flags and param, so the
            // notification keeps moving up with unchanged bits.
            base.ChildPropertyChanged(this, source, flags, param);
        }

        /// <summary>
        /// Replaces the cached segment info with a freshly computed value; Dispose sets this cache
        /// to null.
        /// </summary>
        internal void UpdateDrawRoundGraphSegmentInfo()
        {
            m_drawRoundGsdi = GetGraphSegmentInfo();
        }

        /// <summary>
        /// Counts series from GetAll2DSeries whose visible flag is set; with 5 series of which 2
        /// are hidden it returns 3, and with no series it returns 0.
        /// </summary>
        internal int GetVisible2DSeriesCount()
        {
            int iCount = 0;
            foreach (var _item in GetAll2DSeries())
            {
                if (_item.m_bVisible)
                {
                    iCount++;
                }
            }
            return iCount;
        }
        #endregion
    }
}
