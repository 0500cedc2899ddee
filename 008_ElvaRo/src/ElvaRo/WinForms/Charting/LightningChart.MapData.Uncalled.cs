// Uncalled members of LightningChart.MapData.cs, moved here verbatim (kept out of the build): nothing in any part calls
// RenderLineCollections or UpdateMapStencils under any name, and both run on names no part declares (LineCollection.m_chartPackAxisX,
// ViewXY.rectDef_ChartPackArea/m_aAllMapItems, Map.m_mapLayers, ...).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Maps;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using PointColoringTarget = ElvaRo.WPF.BindableCharting.PointColoringTarget;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart : UserControl, IChartNode
    {
        /// <summary>
        /// Draws the line collections bound to axisX whose behind flag matches. Pass 0 draws from
        /// base data and pass 1 from marker data; other passes draw nothing.
        /// </summary>
        void RenderLineCollections( AxisX axisX, double xMin, double xMax, int renderPass, RectangleRD area, bool behind, bool matchAxisType )
        {
            if ( ( m_viewXY.m_listLineCollections != null ? m_viewXY.m_listLineCollections.Count : 0 ) < 1 )
            { return; }
#region GeneralVariables
            bool bDisplaceenGraphData = false;
            var rectDef_OriginalArea = new RectangleRD( area.X, area.Y, area.Width, area.Height );
            YAxesLayout enum_yAxisLayout = YAxesLayout.Layered;
            if ( m_viewXY.m_axisLayout != null )
            {
                enum_yAxisLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }
#endregion

#region Process all series
            // With z-ordering on, a sorted copy is iterated. OrderBy is stable, so collections
            // with equal zIndex keep their list order.
            foreach ( LineCollection lineCollection in m_viewXY.m_bApplyZIndex ? m_viewXY.m_listLineCollections.OrderBy(p => p.zIndex).ToList() : m_viewXY.m_listLineCollections )
            {
                // Calling once with behind false and once with behind true draws each visible
                // series once.
                if ( lineCollection != null && lineCollection.m_bBehind == behind &&
                    lineCollection.m_bVisible )
                {
                    lineCollection.PrepareYAxisCalcParams( m_viewXY );
                    #region ***** LineCollection assigned to valid AxisX, AxisY *****

                    // A negative axis index skips the series silently; a non-negative index out of
                    // range throws.
                    if ( lineCollection.m_iAssignXAxisIndex >= 0 &&
                        lineCollection.m_iAssignYAxisIndex >= 0 )
                    {
                        if ( m_viewXY.IsValidAssignXAxisIndex( lineCollection ) == false )
                        {
                            throw new ChartException( this, MessageType.InvalidAxisIndexForSeries,
                                                      "INVALID AxisX INDEX FOR SERIES [" +
                                                      lineCollection.m_iAssignXAxisIndex + "]", false );
                        }
                        if ( m_viewXY.IsValidAssignYAxisIndex( lineCollection ) == false )
                        {
                            throw new ChartException( this, MessageType.InvalidAxisIndexForSeries,
                                                      "INVALID AxisY INDEX FOR SERIES [" +
                                                      lineCollection.m_iAssignYAxisIndex + "]", false );
                        }

                        // just make sure the target axes have been validated
                        if ( lineCollection.m_chartPackAxisX == null ||
                            lineCollection.m_chartPackAxisY == null )
                        {
                            lineCollection.PrepareYAxisCalcParams( m_viewXY );
                        }

                        // Once SetDisplacementGraphDataParams sets the flag, no later series in
                        // this call is drawn.
                        if ( lineCollection.m_chartPackAxisX == axisX &&
                            !bDisplaceenGraphData ) // render for only those series that are listed under the chart pack of specified AxisX
                        {
                            #region Chart package valid for this series
                            var lAxisY = lineCollection.m_chartPackAxisY;
                            if ( lAxisY != null )
                            {
                                lineCollection.SetDisplacementGraphDataParams( ref bDisplaceenGraphData );

                                RectangleRD rectDef = rectDef_OriginalArea;
                                float fTop;
                                float fHeight;
                                lAxisY.GetGraphSegmentTopAndHeight( out fTop, out fHeight );
                                // Only the Stacked and Segmented layouts confine the viewport to
                                // the axis segment; Layered uses the whole area.
                                if ( lineCollection.m_bLimitYToStackSegment )
                                {
                                    if ( enum_yAxisLayout == YAxesLayout.Stacked ||
                                        enum_yAxisLayout == YAxesLayout.Segmented )
                                    {
                                        rectDef = new RectangleRD( rectDef_OriginalArea.Left, fTop,
                                                                    rectDef_OriginalArea.Width, fHeight );
                                        rectDef.Intersect( rectDef_OriginalArea );
                                    }
                                }

                                m_rd.SetViewPort( rectDef );

                                #region Mouse Highlight
                                if ( lineCollection.IsHighlighted() )
                                {
                                    if ( lineCollection.m_mouseHighlight == Highlight.Blink )
                                    {
                                        lineCollection.Highlight( renderPass, false );
                                        lmtcq++;
                                    }
                                    lineCollection.m_bHighlighted = true;
                                }
                                else
                                {  // Dim processing needs separate cycle
                                    lineCollection.m_bHighlighted = false;
                                }
                                #endregion

                                ///////////////////////////////////////////////////////////////////
                                /// #1 - Call methods that perform any pre-series-render RenderData() / do DataManager data processing.
                                ///////////////////////////////////////////////////////////////////

                                bool preRenderForAxisType = false;
                                // On pass 0, with axis-type matching on and a non-negative axis
                                // type index, data is prepared regardless of
                                // m_bPreRenderDataOn1st.
                                if ( matchAxisType && renderPass == 0 && 0 <= axisX.m_iAxisTypeIndex )
                                {
                                    preRenderForAxisType = true;
                                }

                                if ( ( renderPass == 0 &&
                                    lineCollection.m_bPreRenderDataOn1st ) || preRenderForAxisType )
                                {
                                    lineCollection.PreRenderData(xMin, xMax, renderPass);
                                }
                                else if ( renderPass == 1 &&
                                    lineCollection.m_bPreRenderDataOn2nd )
                                {
                                    lineCollection.PreRenderData(xMin, xMax, renderPass);
                                }

                                #region Do Windowing
                                // Despite its name, this flag is true when the series' visible
                                // data lies wholly outside [xMin, xMax] or, for a segment-limited
                                // series, wholly outside the Y axis range. A true value skips
                                // drawing. Without valid statistics the series is always drawn.
                                bool isSeriesInVisibleRange = false;
                                if ( lineCollection.m_stat.StatDataValid )
                                {
                                    if ( lineCollection.m_stat.VisibleXMax < xMin || lineCollection.m_stat.VisibleXMin > xMax || ( lineCollection.m_bLimitYToStackSegment && ( lineCollection.m_stat.VisibleYMax < lAxisY.m_dMinimum || lineCollection.m_stat.VisibleYMin > lAxisY.m_dMaximum ) ) )
                                    {
                                        isSeriesInVisibleRange = true;
                                    }
                                }
                                #endregion

                                if ( !isSeriesInVisibleRange )
                                {
                                    global::ElvaRo.RenderingEngine.DrawData dataGraphic = null;

                                    // Pass 0 uses the first base-data entry whose axis-type test
                                    // passes, or the first entry when matching is off.
                                    if ( renderPass == 0 && lineCollection.m_bsBAseData != null )
                                    {
                                        foreach ( gtayy ccc in lineCollection.m_bsBAseData )
                                        {
                                            if ( !matchAxisType || ccc.jdtso( lineCollection.m_chartPackAxisX.m_mode_lastSetAxisType ) )
                                            {
                                                dataGraphic = ccc.paodn[ 0 ];
                                                break;
                                            }
                                        }
                                    }
                                    else if ( renderPass == 1 && lineCollection.m_bsMarkerData != null )
                                    {
                                        dataGraphic = lineCollection.m_bsMarkerData;
                                    }

                                    if ( dataGraphic != null )
                                    {
                                        m_rd.SetEdgeAntialiasingMode( lineCollection.m_lineStyle.m_enumAntiAliasing != SeriesAntialiasing.None );

                                        // Handle CLIP AREA Rendering here
                                        if ( lineCollection.m_aClipAreas != null )
                                        {
                                            m_rd.RenderSurroundingAreaByStencil( lmtfs, 0 );
                                            m_rd.RenderStencilStamp( lmtke );
                                            var sClips = HandleClip(lineCollection, xMin, xMax, fTop, fHeight);
                                            m_rd.RenderStencilStrips( sClips );
                                            global::ElvaRo.RenderingEngine.DrawData.Dispose( sClips );
                                        }
                                        else
                                        {
                                            // Drops any stencil kept from an earlier draw when the
                                            // series has no clip areas.
                                            lineCollection.m_clipStencil = null;
                                        }

                                        m_rd.SourceDataRenderFast( dataGraphic );

                                        // Clear clip stencil if it was rendered
                                        if ( lineCollection.m_aClipAreas != null )
                                        {
                                            m_rd.DisableClipping( );
                                        }
                                    }
                                }
                            }
                            #endregion
                        }
                    }
                    #endregion
                }
            } //Process all series

            #endregion
        }

        /// <summary>
        /// Redraws the map background stencils only when requested and then clears the request, so
        /// repeated calls do the work once.
        /// </summary>
        void UpdateMapStencils( )
        {
            if ( m_viewXY == null )
            {
                lmtjv = true;
                return;
            }

            Map map = m_viewXY.m_map;
            if ( map != null && map.updateStencils_Required )
            {
                map.UpdateStencils_DrawMapBGGraphics( );
                map.updateStencils_Required = false;
            }
        }
    }
}
