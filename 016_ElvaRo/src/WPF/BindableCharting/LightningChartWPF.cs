/*
 * Turns bar series into per-group screen rectangles, resolves the native window handle, and
 * handles touch panning and zooming for the XY, 3D, polar and Smith views.
 * GetBarSeriesGroupsHorizontal or GetBarSeriesGroupsVertical first fills a list of BarGroupData
 * with each group's values, value indexes, owning series, summed thickness and summed absolute
 * value. CalculateBarSeriesGroupWidthHorizontal then sets each group's m_iCenterCoord along Y and
 * returns the group width. CalculateBarSeriesGroupDataHorizontal reads those centres and appends
 * rectangles, values and data indexes to each series' rendering data, so it must run after the
 * other two. The touch helpers share instance fields such as m_fTouchMoveX/Y,
 * m_bFirstPanOnManipulation, m_bStartPanning and the current and last zoom points: the first call
 * of a gesture sets an anchor, and later calls apply deltas.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Xml.Serialization;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.Annotations;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using Point = System.Windows.Point;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Handle of LightningChart-control.
        /// </summary>
        public IntPtr Handle
        {
            // Looks first for the window that hosts the control itself. If there is none, it walks
            // up the logical Parent chain until some ancestor has a window. It returns IntPtr.Zero
            // when no ancestor has one.
            get
            {
                Window window = Window.GetWindow( this );
                if ( window != null )
                {
                    // WindowInteropHelper.Handle gives the Win32 HWND of the window, which is
                    // IntPtr.Zero until that window's native handle exists.
                    WindowInteropHelper ih = new WindowInteropHelper( window );
                    return ih.Handle;
                }
                else
                {
                    FrameworkElement parentElement = ( FrameworkElement )Parent;
                    // Climbs one logical parent per iteration and stops at the first ancestor that
                    // resolves to a window, or when the chain ends at a null parent.
                    while ( window == null && parentElement != null )
                    {
                        window = Window.GetWindow( parentElement );
                        if ( window != null )
                        {
                            break;
                        }
                        else
                        {
                            parentElement = ( FrameworkElement )parentElement.Parent;
                        }
                    }
                    if ( window != null )
                    {
                        WindowInteropHelper ih = new WindowInteropHelper( window );
                        return ih.Handle;
                    }
                    else
                    {
                        return IntPtr.Zero;
                    }
                }
            }
        }

        #region Bar charting private functions.

        /// <summary>
        /// Lays out horizontal bars, with values running along axisX and groups placed along Y at
        /// the centres set earlier, for the active stacking mode: Normal (side by side), Stack, or
        /// StackStretchToSum. Each rectangle is passed as X start, Y start, X length and thickness.
        /// When axisRange is given, its Minimum, log limits and draw rectangle replace the axis's
        /// own state in the conversions and clamp NaN coordinates.
        /// </summary>
        private void CalculateBarSeriesGroupDataHorizontal( AxisX axisX, AxisY axisY, int groupCount, float coordXOfZero, List<BarGroupData> listGroups, int groupW, AxisRange axisRange = null )
        {
            // groupI counts the groups already processed, so the fit-width bar width is computed
            // once, from the first group's series count, and then reused for every later group.
            int groupI = 0;
            int barW = 0;

            float barH = 0;

            float leftTop = 0;
            float marginB = 0;
            float marginT = 0;
            float pointVal = 0;

            // Base minimum for keep-axis-at-minimum; a supplied axisRange overrides the axis
            // minimum.
            double minimum = axisX.m_dMinimum;
            if( axisRange != null )
                minimum = axisRange.Minimum;

            // The groupCount argument is replaced by the real list size, so every group in
            // listGroups is processed.
            groupCount = listGroups.Count;
            for( int iGroup = 0; iGroup < groupCount; iGroup++ )
            {
                BarGroupData barGroupData = listGroups[ iGroup ];
                int barSeriesCount = barGroupData.m_listBarSeries.Count;

                if( ( m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth ) && ( groupI == 0 ) )
                {
                    // Splits the group width among its bars after removing the gaps between them,
                    // with integer truncation. Example: groupW 100, 3 series, spacing 5 gives (100
                    // - 10) / 3 = 30, and a thickness sum of 90.
                    barW = ( groupW - ( ( barSeriesCount - 1 ) * m_viewXY.m_barViewOptions.m_iBarSpacing ) ) / barSeriesCount;
                    barGroupData.m_iBarsThicknessSum = barW * barSeriesCount;
                }

                if(m_viewXY.m_barViewOptions.m_enumStacking == ( int )BarsStacking.Normal )
                {
                    //Normal
                    //-------
                    if( m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth )
                    {
                        if( axisY.m_bReversed )
                        {
                            barH = ( barGroupData.m_iCenterCoord + ( ( barSeriesCount * barW ) + ( ( barSeriesCount - 1 ) * m_viewXY.m_barViewOptions.m_iBarSpacing ) ) / 2 ) - barW;
                        }
                        else
                        {
                            //normal - else fit width
                            barH = barGroupData.m_iCenterCoord - ( ( barSeriesCount * barW ) + ( ( barSeriesCount - 1 ) * m_viewXY.m_barViewOptions.m_iBarSpacing ) ) / 2;
                        }
                    }
                    else
                    {//not fit width
                        // Without fit width the span uses the summed series thicknesses. The
                        // reversed start subtracts the average thickness (sum / count) to reach
                        // the first bar's edge.
                        if( axisY.m_bReversed )
                        {
                            barH = ( barGroupData.m_iCenterCoord + ( barGroupData.m_iBarsThicknessSum + ( ( barSeriesCount - 1 ) * m_viewXY.m_barViewOptions.m_iBarSpacing ) ) / 2 ) - ( barGroupData.m_iBarsThicknessSum / barGroupData.m_listBarSeries.Count );
                        }
                        else
                        {
                            barH = barGroupData.m_iCenterCoord - ( barGroupData.m_iBarsThicknessSum + ( ( barSeriesCount - 1 ) * m_viewXY.m_barViewOptions.m_iBarSpacing ) ) / 2;
                        }
                    }

                    // With keep-axis-at-minimum, every bar starts at the coordinate of the axis
                    // (or range) minimum; otherwise each series' own base level is converted per
                    // bar.
                    if( m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum == true )
                    {
                        coordXOfZero = axisX.ValueToCoordNonDPI( minimum );
                    }
                    // Saved so that each iteration of the bar loop can restore the same start
                    // coordinate.
                    float coordOfZeroSave = coordXOfZero;
                    for( int barI = 0; barI < barSeriesCount; barI++ )
                    {
                        if( m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum == false )
                        {
                            coordXOfZero = axisX.ValueToCoordNonDPI( barGroupData.m_listBarSeries[ barI ].m_dBaseLevel );
                        }
                        else
                        {
                            coordXOfZero = coordOfZeroSave;
                        }

                        // In fit-width mode all bars share the width computed from the first
                        // group; otherwise each series uses its own thickness.
                        if( m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth )
                        {
                            barW = barW;
                        }
                        else
                        {
                            barW = barGroupData.m_listBarSeries[ barI ].m_iBarThickness;
                        }

                        // The plotted value is the data value plus the series base level.
                        double valP = ( barGroupData.m_listValues[ barI ].Value + barGroupData.m_listBarSeries[ barI ].m_dBaseLevel );
                        float pointCoord = 0;
                        if( axisRange != null )
                        {
                            // Converts with the range's own minimum, log limits, X factor and draw
                            // rectangle bounds instead of the axis's stored range.
                            pointCoord = ( float )axisX.ValueToCoordNonDPId( minimum, axisRange.LogMinimum, axisRange.LogMaximum, valP, 
                                axisX.m_activePageSettings.XFactor, axisRange.DrawRectangle.Width, axisRange.DrawRectangle.Left, axisRange.DrawRectangle.Right );
                        }
                        else
                        {
                            pointCoord = axisX.ValueToCoordNonDPI( valP );
                        }

                        // The rectangle spans from whichever of the base and value coordinates is
                        // smaller, shifted half a pixel back, with 1 added to the length. Example:
                        // base at 100 and value at 160 give start 99.5 and length 61; a value at
                        // 60 gives start 59.5 and length 41.5.
                        if( 0.0 <= valP )
                        {//Positive values
                            if( pointCoord > coordXOfZero )
                            {
                                leftTop = coordXOfZero - 0.5f;
                                marginT = ( pointCoord - coordXOfZero ) + 1;
                            }
                            else
                            {
                                leftTop = pointCoord - 0.5f;
                                marginT = ( coordXOfZero - pointCoord ) + 1 + 0.5f;
                            }
                            // A zero data value gets zero length unless the axis is kept at the
                            // minimum. In that case the bar still reaches from the minimum to the
                            // base level.
                            if( barGroupData.m_listValues[ barI ].Value == 0.0 )
                            {
                                if( m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum == false )
                                {
                                    marginT = 0;
                                }
                            }
                            //Positive bar's rectangle                        
                            barGroupData.m_listBarSeries[ barI ].m_barRenderingData.m_rectangles.Add( new RectangleRD( leftTop, barH, marginT, barW ) );

                            // Moves barH to the next bar slot by one thickness plus spacing: down
                            // the coordinate when Y is reversed, up it otherwise.
                            if( axisY.m_bReversed == true )
                            {
                                if( m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth )
                                {
                                    barH = barH - ( ( barW ) + m_viewXY.m_barViewOptions.m_iBarSpacing );
                                }
                                else
                                {
                                    barH = barH - ( ( barW ) + m_viewXY.m_barViewOptions.m_iBarSpacing );
                                }
                            }
                            else
                            {
                                barH = barH + ( ( barW ) + m_viewXY.m_barViewOptions.m_iBarSpacing );
                            }
                        }
                        else
                        {//Negative values
                            // Negative values mirror the positive branch, with marginB as the
                            // start coordinate and pointVal as the length.
                            if( pointCoord > coordXOfZero )
                            {
                                marginB = coordXOfZero - 0.5f;
                                pointVal = ( pointCoord - coordXOfZero ) + 1;
                            }
                            else
                            {
                                marginB = ( pointCoord ) - 0.5f;
                                pointVal = ( coordXOfZero - pointCoord ) + 1 + 0.5f;
                            }
                            if( barGroupData.m_listValues[ barI ].Value == 0.0 )
                            {
                                if( m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum == false )
                                {
                                    pointVal = 0;
                                }
                            }
                            //Negative bar's rectangle                        
                            barGroupData.m_listBarSeries[ barI ].m_barRenderingData.m_rectangles.Add( new RectangleRD( marginB, barH, pointVal, barW ) );

                            // Advances barH to the next slot exactly as in the positive branch.
                            if( axisY.m_bReversed == true )
                            {
                                if( m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth )
                                {
                                    barH = barH - ( barW + m_viewXY.m_barViewOptions.m_iBarSpacing );
                                }
                                else
                                {
                                    barH = barH - ( barW + m_viewXY.m_barViewOptions.m_iBarSpacing );
                                }
                            }
                            else
                            {
                                barH = barH + ( barW + m_viewXY.m_barViewOptions.m_iBarSpacing );
                            }
                        }
                        // Values and data indexes are appended in the same iteration as the
                        // rectangle, so the same position in each list describes the same bar.
                        barGroupData.m_listBarSeries[ barI ].m_barRenderingData.m_values.Add( valP );
                        barGroupData.m_listBarSeries[ barI ].m_barRenderingData.m_dataIndexs.Add( barGroupData.m_listValueIndexes[ barI ] );
                    }
                }
                else if( m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Stack )
                {
                    // Stacking keeps two running totals: positive parts build from the zero
                    // coordinate through coordXOfZero, and negative parts build the other way
                    // through negX. Both start at the coordinate of value 0.
                    double dPosAcc = 0;
                    double dNegAcc = 0;
                    pointVal = 0;
                    float negX = 0;
                    negX = leftTop = coordXOfZero = axisX.ValueToCoordNonDPI( 0 );
                    // If zero has no valid coordinate in the supplied range, both stacks start at
                    // whichever range limit has the smaller magnitude. Example: for a range of 10
                    // to 1000 they start at the coordinate of 10.
                    if( axisRange != null && float.IsNaN( coordXOfZero ) )
                    {
                        if( Math.Abs( axisRange.Minimum ) < Math.Abs( axisRange.Maximum ) )
                            negX = leftTop = coordXOfZero = axisX.ValueToCoordNonDPI( axisRange.Minimum );
                        else
                            negX = leftTop = coordXOfZero = axisX.ValueToCoordNonDPI( axisRange.Maximum );
                    }

                    // In fit-width mode every stacked segment fills the whole group width and is
                    // centred on the group. Otherwise each series' own thickness is centred on the
                    // group centre in the loop below.
                    if( m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth )
                    {
                        barH = barGroupData.m_iCenterCoord - groupW / 2.0f;
                        barW = groupW;
                    }

                    for( int iBarSeries = 0; iBarSeries < barSeriesCount; iBarSeries++ )
                    {
                        if( m_viewXY.m_barViewOptions.m_enumGrouping != BarsGrouping.ByIndexFitWidth )
                        {
                            barH = barGroupData.m_iCenterCoord - barGroupData.m_listBarSeries[ iBarSeries ].m_iBarThickness / 2.0f;
                            barW = barGroupData.m_listBarSeries[ iBarSeries ].m_iBarThickness;
                        }

                        // The part is measured from the series base level, and its sign chooses
                        // the stack it joins.
                        double dVal = ( barGroupData.m_listValues[ iBarSeries ].Value - barGroupData.m_listBarSeries[ iBarSeries ].m_dBaseLevel );
                        if( 0.0 <= dVal )
                        {//Positive values
                            dPosAcc += dVal;
                            // Each segment's length is the coordinate of the new running total
                            // minus the current stack end. Example: zero at 100, a first part of
                            // 10 mapping to 150 gives a rectangle from 100 of length 50. A second
                            // part of 5, total 15, mapping to 175 gives length 25 starting at 150.
                            if( axisX.m_bReversed == false )
                            {
                                pointVal = axisX.ValueToCoordNonDPI( dPosAcc ) - coordXOfZero;
                                if( axisRange != null )
                                {
                                    // A NaN length means the total has no coordinate. At or below
                                    // the range minimum the segment is empty and the stack
                                    // restarts at the draw rectangle's left edge; otherwise it
                                    // runs to the right edge.
                                    if( float.IsNaN( pointVal ) )
                                    {
                                        if( dPosAcc <= axisRange.Minimum )
                                        {
                                            pointVal = 0;
                                            coordXOfZero = ( int )axisRange.DrawRectangle.Left;
                                        }
                                        else
                                            pointVal = axisRange.DrawRectangle.Right - coordXOfZero;
                                    }
                                }

                                // The length is truncated to whole pixels, and the end advances by
                                // the same truncated amount, so adjacent segments meet without
                                // gaps or overlap.
                                pointVal = ( int )pointVal;
                                //Positive bar's rectangle
                                barGroupData.m_listBarSeries[ iBarSeries ].m_barRenderingData.m_rectangles.Add( new RectangleRD( coordXOfZero, barH, ( int )pointVal, barW ) );
                                coordXOfZero += ( int )pointVal;
                            }
                            else
                            {   //from right to left
                                // With X reversed the stack grows right to left. The end moves
                                // left before the rectangle is added, so the rectangle starts at
                                // its left edge.
                                pointVal = coordXOfZero - axisX.ValueToCoordNonDPI( dPosAcc );
                                if( axisRange != null )
                                {
                                    if( float.IsNaN( pointVal ) )
                                    {
                                        if( dPosAcc <= axisRange.Minimum )
                                        {
                                            pointVal = 0;
                                            coordXOfZero = axisRange.DrawRectangle.Right;
                                        }
                                        else
                                            pointVal = coordXOfZero - axisRange.DrawRectangle.Left;
                                    }
                                }

                                // Truncated as in the unreversed case, so segments stay
                                // contiguous.
                                pointVal = ( int )pointVal;
                                coordXOfZero -= ( int )pointVal;

                                //Positive bar's rectangle
                                barGroupData.m_listBarSeries[ iBarSeries ].m_barRenderingData.m_rectangles.Add( new RectangleRD( coordXOfZero, barH, ( int )pointVal, barW ) );
                            }
                        }
                        else
                        {//Negative values
                            // Negative parts accumulate separately so they stack away from zero
                            // independently of the positive parts.
                            dNegAcc = dNegAcc + dVal;
                            if( axisX.m_bReversed == false )
                            {
                                // Length is the current negative end minus the coordinate of the
                                // accumulated negative total. negX then moves left by it, and the
                                // rectangle starts at the new negX.
                                pointVal = negX - axisX.ValueToCoordNonDPI( dNegAcc );
                                if( axisRange != null )
                                {
                                    // For NaN or out-of-range totals the length is clamped using
                                    // the draw rectangle edges, and a total at or above the range
                                    // maximum yields an empty segment.
                                    if( float.IsNaN( pointVal ) )
                                    {
                                        if( dNegAcc <= axisRange.Minimum )
                                        {
                                            pointVal = 0;
                                            negX = axisRange.DrawRectangle.Right;
                                        }
                                        else
                                            pointVal = negX - axisRange.DrawRectangle.Right;
                                    }
                                    else if( axisRange.Maximum <= dNegAcc )
                                    {
                                        pointVal = 0;
                                    }
                                }

                                pointVal = ( int )pointVal;
                                negX -= ( int )pointVal;
                                //Negative bar's rectangle
                                if( barGroupData.m_listBarSeries[ iBarSeries ].m_barRenderingData == null )
                                    return;
                                barGroupData.m_listBarSeries[ iBarSeries ].m_barRenderingData.m_rectangles.Add( new RectangleRD( negX, barH, pointVal, barW ) );
                            }
                            else
                            {   //from right to left
                                // With X reversed, negative segments grow rightwards. The
                                // rectangle starts at the current negX, and negX advances after it
                                // is added.
                                pointVal = axisX.ValueToCoordNonDPI( dNegAcc ) - negX;
                                if( axisRange != null )
                                {
                                    if( float.IsNaN( pointVal ) )
                                    {
                                        if( dNegAcc <= axisRange.Minimum )
                                        {
                                            pointVal = 0;
                                            negX = ( int )axisRange.DrawRectangle.Left;
                                        }
                                        else
                                            pointVal = axisRange.DrawRectangle.Right - negX;
                                    }
                                    else if( axisRange.Maximum <= dNegAcc )
                                    {
                                        pointVal = 0;
                                    }
                                }

                                pointVal = ( int )pointVal;
                                negX = ( int )negX;
                                //Negative bar's rectangle
                                barGroupData.m_listBarSeries[ iBarSeries ].m_barRenderingData.m_rectangles.Add( new RectangleRD( negX, barH, pointVal, barW ) );
                                negX += ( int )pointVal;
                            }
                        }
                        // Stacked bars store the value relative to the base level, not the raw
                        // value.
                        barGroupData.m_listBarSeries[ iBarSeries ].m_barRenderingData.m_dataIndexs.Add( barGroupData.m_listValueIndexes[ iBarSeries ] );
                        barGroupData.m_listBarSeries[ iBarSeries ].m_barRenderingData.m_values.Add( dVal ); 
                    }
                }
                else if( m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.StackStretchToSum )
                {
                    // Moves the start one pixel and truncates it to an integer; a reversed Y axis
                    // takes that pixel back.
                    coordXOfZero = ( int )( coordXOfZero + 1.0f );
                    if( axisY.m_bReversed )
                        coordXOfZero--;

                    // accMag sums the magnitudes seen so far in the group; accPos is that sum
                    // scaled so the whole group reaches m_dStackSum.
                    double accPos = 0;
                    double accMag = 0;
                    if( m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth )
                    {
                        barH = barGroupData.m_iCenterCoord - groupW / 2.0f;
                        barW = groupW;
                    }
                    for( int iBarSeries = 0; iBarSeries < barSeriesCount; iBarSeries++ )
                    {
                        if( m_viewXY.m_barViewOptions.m_enumGrouping != BarsGrouping.ByIndexFitWidth )
                        {
                            barH = barGroupData.m_iCenterCoord - barGroupData.m_listBarSeries[ iBarSeries ].m_iBarThickness / 2.0f;
                            barW = barGroupData.m_listBarSeries[ iBarSeries ].m_iBarThickness;
                        }

                        double val = ( barGroupData.m_listValues[ iBarSeries ].Value - barGroupData.m_listBarSeries[ iBarSeries ].m_dBaseLevel );
                        if( val < 0.0 )
                            val = -val;
                        accMag = accMag + val;
                        // When every part equals its base level, the absolute sum is zero.
                        // Positions stay at 0 instead of dividing by zero, so all segments get
                        // zero length.
                        if( barGroupData.m_dAbsValuesSum <= double.Epsilon )
                        { //Only zero values
                            accPos = 0;
                        }
                        else
                        {
                            // Example: magnitudes 2, 3 and 5 with a stack sum of 100 give
                            // cumulative positions 20, 50 and 100.
                            accPos = accMag * m_viewXY.m_barViewOptions.m_dStackSum / barGroupData.m_dAbsValuesSum;
                        }
                        if( axisX.m_bReversed == false )
                        {
                            // Length runs from the current end to the scaled position. Unlike
                            // Stack mode it is not truncated, and the end advances by the
                            // fractional length.
                            pointVal = ( axisX.ValueToCoordNonDPI( accPos ) - coordXOfZero );
                            if( axisRange != null )
                            {
                                // A NaN length below the range minimum gives an empty segment
                                // starting at the draw rectangle's left edge; otherwise the length
                                // runs to the right edge.
                                if( float.IsNaN( pointVal ) )
                                {
                                    if( accPos < axisRange.Minimum )
                                    {
                                        pointVal = 0;
                                        coordXOfZero = axisRange.DrawRectangle.Left;
                                    }
                                    else
                                        pointVal = ( int )( axisRange.DrawRectangle.Right - coordXOfZero );
                                }
                            }
                            //Positive bar's rectangle
                            barGroupData.m_listBarSeries[ iBarSeries ].m_barRenderingData.m_rectangles.Add( new RectangleRD( coordXOfZero, barH, pointVal, barW ) );
                            coordXOfZero = coordXOfZero + pointVal;
                        }
                        else
                        {   //from right to left
                            // With X reversed, the previous end is kept. The new end becomes the
                            // scaled position's coordinate, and the rectangle starts there with
                            // the difference as its length.
                            float tmpCoordXOfZero = coordXOfZero;
                            coordXOfZero = axisX.ValueToCoordNonDPI( accPos );
                            pointVal = ( tmpCoordXOfZero - coordXOfZero );
                            if( axisRange != null )
                            {
                                // Here the NaN test is on the new end coordinate. Below the
                                // minimum it snaps to the right edge with zero length; otherwise
                                // it snaps to the left edge.
                                if( float.IsNaN( coordXOfZero ) )
                                {
                                    if( accPos <= axisRange.Minimum )
                                    {
                                        coordXOfZero = axisRange.DrawRectangle.Right;
                                        pointVal = 0;
                                    }
                                    else
                                    {
                                        coordXOfZero = axisRange.DrawRectangle.Left;
                                        pointVal = ( int )( tmpCoordXOfZero - coordXOfZero );
                                    }
                                }
                            }
                            //Positive bar's rectangle
                            barGroupData.m_listBarSeries[ iBarSeries ].m_barRenderingData.m_rectangles.Add( new RectangleRD( coordXOfZero, barH, pointVal, barW ) );
                        }
                        // Stretched stacks store the magnitude (absolute value relative to the
                        // base level), not the signed value.
                        barGroupData.m_listBarSeries[ iBarSeries ].m_barRenderingData.m_values.Add( val );
                        barGroupData.m_listBarSeries[ iBarSeries ].m_barRenderingData.m_dataIndexs.Add( barGroupData.m_listValueIndexes[ iBarSeries ] );
                    }
                }
                groupI++;
            }
        }

        /// <summary>
        /// Places each group's centre on the Y axis and returns the group width, or -1 in location
        /// mode or when there are no groups. Location mode also re-sorts listGroups, and the order
        /// it leaves is the order the layout step walks.
        /// </summary>
        private int CalculateBarSeriesGroupWidthHorizontal( AxisY axisY, int iGroupCount, List<BarGroupData> listGroups, int iBottom )
        {
            int iGroupW = -1;

            if( m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation )
            {
                // Location groups are sorted with CompareBarGroupData, then centred on the rounded
                // coordinate of their location.
                Comparison<BarGroupData> compare = new Comparison<BarGroupData>( CompareBarGroupData );
                listGroups.Sort( compare );
                for( int iGroup = 0; iGroup < iGroupCount; iGroup++ )
                {
                    listGroups[ iGroup ].m_iCenterCoord = MathRoutines.RoundToInt( axisY.ValueToCoordNonDPI( listGroups[ iGroup ].m_dLocation ) );
                }
            }
            else if( m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndex )
            {
                if( iGroupCount > 0 )
                {
                    // Index mode splits the plot height (client height minus top and bottom
                    // margins) evenly. Example: client height 500, margins 50 and 50, 4 groups:
                    // width 100, centres at 100, 200, 300 and 400.
                    iGroupW = ( int )( ( m_iClientSizeH - ( m_viewXY.m_iMarginTop + m_viewXY.m_iMarginBottom ) ) / ( float )iGroupCount );
                    for( int i = 0; i < iGroupCount; i++ )
                    {
                        listGroups[ i ].m_iCenterCoord = m_viewXY.m_iMarginTop + ( i * iGroupW ) + ( ( int )( iGroupW / 2.0f ) );
                    }
                }
            }
            else if( m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth )
            {
                if( iGroupCount > 0 )
                {
                    int centerCoordTemp = ( m_viewXY.m_iMarginTop + m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins );
                    // Fit-width mode first removes the gaps between groups and both side margins.
                    // Example: plot height 400, distance 10, side margin 20, 4 groups: (400 - 30 -
                    // 40) / 4 = 82.5, so the width is 81.
                    float dGroup = ( ( m_iClientSizeH - ( m_viewXY.m_iMarginTop + m_viewXY.m_iMarginBottom ) ) - ( m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance * ( iGroupCount - 1 ) ) - ( m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins * 2 ) ) / ( float )iGroupCount;
                    iGroupW = ( int )dGroup - 1;
                    if( axisY.m_bReversed )
                        centerCoordTemp = iBottom - m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins;
                    // Centres step by width plus distance plus one pixel. In the example the first
                    // centre is 70 + 40 = 110, then 202, 294 and 386. With Y reversed they step
                    // down from iBottom minus the side margin.
                    for( int i = 0; i < iGroupCount; i++ )
                    {
                        if( axisY.m_bReversed )
                        {
                            listGroups[ i ].m_iCenterCoord = centerCoordTemp - ( iGroupW / 2 );
                            centerCoordTemp -= ( iGroupW + m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance ) + 1;
                        }
                        else
                        {
                            listGroups[ i ].m_iCenterCoord = centerCoordTemp + ( iGroupW / 2 );
                            centerCoordTemp += ( iGroupW + m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance ) + 1;
                        }
                    }
                }
            }
            return iGroupW;
        }

        /// <summary>
        /// Fills listGroups, which is appended to and not replaced, and returns its total count.
        /// Location mode makes one group per distinct location across all series, in ascending
        /// order. Index mode makes one group per index below iMaxSeriesLen. Each group records its
        /// values, their indexes, their series, the summed thickness and the summed absolute value
        /// relative to base level.
        /// </summary>
        private int GetBarSeriesGroupsHorizontal( List<BarSeries> listBarSeriesForThisAxisY, int iMaxSeriesLen, ref List<BarGroupData> listGroups )
        {
            if( m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation )
            {
                List<double> locations = new List<double>();
                foreach( BarSeries bsi in listBarSeriesForThisAxisY )
                {
                    if( bsi.m_aValues != null )
                    {
                        for( int iPoint = bsi.m_aValues.Count, i = 0; i < iPoint; i++ )
                        {
                            double location = bsi.m_aValues[ i ].Location;
                            // Locations are matched by exact double equality, so values differing
                            // in the last bit form separate groups.
                            if( locations.IndexOf( location ) < 0 )
                            {
                                locations.Add( location );
                            }
                        }
                    }
                }
                // Sorting gives groups in ascending location order before centres are assigned.
                locations.Sort();
                int iGroupCount = locations.Count;
                for( int i = 0; i < iGroupCount; i++ )
                {
                    BarGroupData barGroupData = new BarGroupData();
                    barGroupData.m_dLocation = locations[ i ];
                    foreach( BarSeries bsi in listBarSeriesForThisAxisY )
                    {
                        if( bsi.m_aValues != null )
                        {
                            for( int iPoint = bsi.m_aValues.Count, j = 0; j < iPoint; j++ )
                            {
                                // Within a series only the first value at this location is taken;
                                // the break skips any later duplicates.
                                if( bsi.m_aValues[ j ].Location == barGroupData.m_dLocation )
                                {
                                    double val = ( bsi.m_aValues[ j ].Value - bsi.m_dBaseLevel );
                                    barGroupData.m_listValues.Add( bsi.m_aValues[ j ] );
                                    barGroupData.m_listValueIndexes.Add( j );
                                    barGroupData.m_listBarSeries.Add( bsi );
                                    // In location grouping, horizontal bars sum the thicknesses,
                                    // like the vertical and index paths.
                                    barGroupData.m_iBarsThicknessSum += bsi.m_iBarThickness;
                                    // The absolute sum feeds StackStretchToSum scaling; negative
                                    // parts count by magnitude.
                                    if( val < 0 )
                                    {
                                        barGroupData.m_dAbsValuesSum += -val;
                                    }
                                    else
                                    {
                                        barGroupData.m_dAbsValuesSum += val;
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    listGroups.Add( barGroupData );
                }
            }
            else
            {//per index  (either normal or fit in width)
                // Index mode groups the i-th value of every series together; a series shorter than
                // the index adds nothing to that group.
                int iSeriesLen = listBarSeriesForThisAxisY.Count;
                for( int iBarIndex = 0; iBarIndex < iMaxSeriesLen; iBarIndex++ )
                {
                    bool foundGroup = false;
                    for( int j = 0; j < iSeriesLen; j++ )
                    {
                        BarSeries bsi = listBarSeriesForThisAxisY[ j ];
                        if( iBarIndex < bsi.m_aValues.Count )
                        {
                            double location = iBarIndex;
                            foundGroup = false;
                            int iGroupCount = listGroups.Count;
                            double val = ( bsi.m_aValues[ iBarIndex ].Value - bsi.m_dBaseLevel );
                            // Looks for an existing group whose location equals the index. The
                            // first series to reach an index creates the group, and later series
                            // join it.
                            for( int iGroup = 0; iGroup < iGroupCount; iGroup++ )
                            {
                                BarGroupData barGroupData = listGroups[ iGroup ];
                                if( barGroupData.m_dLocation == location )
                                {
                                    foundGroup = true;
                                    barGroupData.m_listValues.Add( bsi.m_aValues[ iBarIndex ] );
                                    barGroupData.m_listValueIndexes.Add( iBarIndex );
                                    barGroupData.m_listBarSeries.Add( bsi );
                                    barGroupData.m_iBarsThicknessSum += bsi.m_iBarThickness;
                                    if( val < 0 )
                                    {
                                        barGroupData.m_dAbsValuesSum += -val;
                                    }
                                    else
                                    {
                                        barGroupData.m_dAbsValuesSum += val;
                                    }
                                    break;
                                }
                            }
                            if( foundGroup == false )
                            {
                                BarGroupData barGroupData = new BarGroupData();
                                barGroupData.m_dLocation = location;
                                barGroupData.m_listValues.Add( bsi.m_aValues[ iBarIndex ] );
                                barGroupData.m_listValueIndexes.Add( iBarIndex );
                                barGroupData.m_listBarSeries.Add( bsi );
                                barGroupData.m_iBarsThicknessSum += bsi.m_iBarThickness;
                                if( val < 0 )
                                {
                                    barGroupData.m_dAbsValuesSum += -val;
                                }
                                else
                                {
                                    barGroupData.m_dAbsValuesSum += val;
                                }
                                listGroups.Add( barGroupData );
                            }
                        }
                    }
                }
            }
            // The count includes any groups the list already held on entry.
            return listGroups.Count;
        }
        #endregion

        /// <summary>
        /// Gets the mapping speed measurement results and resets them.
        /// </summary>
        [EditorBrowsable( EditorBrowsableState.Never )]
        public object[] GetAndResetMappingSpeedResults()
        {
            // When m_rd is a RenderingEngine11, its mapping measurement data is returned as
            // objects, and that call also resets it. Otherwise an empty array is returned.
            if( m_rd is RenderingEngine11.RenderingEngine11 )
            {
                return ( m_rd as RenderingEngine11.RenderingEngine11 ).GetAndResetMappingMeasData().Cast<object>().ToArray();
            }
            return new object[ 0 ];
        }

        /// <summary>
        /// Vertical counterpart of GetBarSeriesGroupsHorizontal. In location mode only locations
        /// between xAxisMin and xAxisMax, inclusive, create groups. Values outside the X range
        /// therefore produce no groups or rectangles.
        /// </summary>
        private int GetBarSeriesGroupsVertical( List<BarSeries> listBarSeriesForThisAxisY, int iMaxSeriesLen, ref List<BarGroupData> listGroups, double xAxisMin, double xAxisMax )
        {
            if( m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation )
            {
                List<double> locations = new List<double>();
                foreach( BarSeries bsi in listBarSeriesForThisAxisY )
                {
                    if( bsi.m_aValues != null )
                    {
                        {
                            int iPoint = bsi.m_aValues.Count;
                            double location;
                            for( int i = 0; i < iPoint; i++ )
                            {
                                location = bsi.m_aValues[ i ].Location;
                                // Inclusive range filter; a location exactly on either axis limit
                                // still forms a group.
                                if( xAxisMin <= location && location <= xAxisMax )
                                {
                                    if( locations.IndexOf( location ) < 0 )
                                    {
                                        locations.Add( location );
                                    }
                                }
                            }
                        }
                    }
                }
                locations.Sort();

                int iGroupCount = locations.Count;
                for( int iBarGroup = 0; iBarGroup < iGroupCount; iBarGroup++ )
                {
                    BarGroupData barGroupData = new BarGroupData();
                    barGroupData.m_dLocation = locations[ iBarGroup ];
                    foreach( BarSeries bsi in listBarSeriesForThisAxisY )
                    {
                        if( bsi.m_aValues != null )
                        {
                            {
                                int iPoint = bsi.m_aValues.Count;
                                int iBarI = 0;
                                double barLocation;
                                // Takes only the first value of each series at this location, with
                                // exact double comparison, as in the horizontal version.
                                for( ; iBarI < iPoint; iBarI++ )
                                {
                                    barLocation = bsi.m_aValues[ iBarI ].Location;
                                    // As in the horizontal version, only the first match per
                                    // series is taken, and the thicknesses are summed.
                                    if( barLocation == barGroupData.m_dLocation )
                                    {
                                        barGroupData.m_listValues.Add( bsi.m_aValues[ iBarI ] );
                                        barGroupData.m_listValueIndexes.Add( iBarI );
                                        barGroupData.m_listBarSeries.Add( bsi );
                                        barGroupData.m_iBarsThicknessSum += bsi.m_iBarThickness;
                                        double val = ( bsi.m_aValues[ iBarI ].Value - bsi.m_dBaseLevel );
                                        if( val < 0 )
                                        {
                                            barGroupData.m_dAbsValuesSum += -val;
                                        }
                                        else
                                        {
                                            barGroupData.m_dAbsValuesSum += val;
                                        }
                                        break;
                                    }

                                }
                            }
                        }
                    }
                    listGroups.Add( barGroupData );
                }
            }
            else
            {//per index  (either normal or fit in width)
                // Index mode ignores the X limits and builds one group per index, as in the
                // horizontal version.
                for( int pointI = 0; pointI < iMaxSeriesLen; pointI++ )
                {
                    bool foundGroup = false;
                    for( int j = 0, iSeriesLen = listBarSeriesForThisAxisY.Count; j < iSeriesLen; j++ )
                    {
                        BarSeries bsi = listBarSeriesForThisAxisY[ j ];
                        if( pointI < bsi.m_aValues.Count )
                        {
                            double location = pointI;
                            foundGroup = false;
                            int iGroupCount = listGroups.Count;
                            double val = ( bsi.m_aValues[ pointI ].Value - bsi.m_dBaseLevel );
                            for( int barI = 0; barI < iGroupCount; barI++ )
                            {
                                BarGroupData barGroupData = listGroups[ barI ];
                                if( barGroupData.m_dLocation == location )
                                {
                                    foundGroup = true;
                                    barGroupData.m_listValues.Add( bsi.m_aValues[ pointI ] );
                                    barGroupData.m_listValueIndexes.Add( pointI );
                                    barGroupData.m_listBarSeries.Add( bsi );
                                    barGroupData.m_iBarsThicknessSum += bsi.m_iBarThickness;
                                    if( val < 0 )
                                    {
                                        barGroupData.m_dAbsValuesSum += -val;
                                    }
                                    else
                                    {
                                        barGroupData.m_dAbsValuesSum += val;
                                    }
                                    break;
                                }
                            }
                            if( foundGroup == false )
                            {
                                BarGroupData barGroupData = new BarGroupData();
                                barGroupData.m_dLocation = location;
                                barGroupData.m_listValues.Add( bsi.m_aValues[ pointI ] );
                                barGroupData.m_listValueIndexes.Add( pointI );
                                barGroupData.m_listBarSeries.Add( bsi );
                                barGroupData.m_iBarsThicknessSum += bsi.m_iBarThickness;
                                if( val < 0 )
                                {
                                    barGroupData.m_dAbsValuesSum += -val;
                                }
                                else
                                {
                                    barGroupData.m_dAbsValuesSum += val;
                                }
                                listGroups.Add( barGroupData );
                            }
                        }
                    }
                }
            }
            return listGroups.Count;
        }

        #region Zooming, panning and touch functions

        /// <summary>
        /// Get device-coordinate points from touch points.
        /// </summary>
        /// <param name="tp"></param>
        /// <returns></returns>
        private PointDouble GetActualPoint( TouchPoint tp )
        {
            // Converts a touch position to device pixels using the DPI coefficients. With
            // right-to-left flow, X is mirrored against the client width. Example: width 800,
            // touch X 100, coefficient 1.5 gives 800 - 150 = 650.
            PointDouble point = new PointDouble();
            if( FlowDirection == FlowDirection.RightToLeft )
            {
                point.X = m_iClientSizeW - ( tp.Position.X * m_fDPIXCoeff );
            }
            else
            {
                point.X = tp.Position.X * m_fDPIXCoeff;
            }
            point.Y = tp.Position.Y * m_fDPIYCoeff;
            return point;
        }

        /// <summary>
        /// Pan on ViewXY
        /// </summary>
        /// <param name="count"></param>
        /// <param name="updateChart"></param>
        /// <param name="diffX"></param>
        /// <param name="diffY"></param>
        private void PanOnViewXY( int count, ref bool updateChart, float diffX, float diffY )
        {
            // Opens a single begin-update the first time in a manipulation and sets updateChart,
            // so the caller knows an end-update is owed.
            if( !updateChart )
            {
                BeginUpdateInternal();
                updateChart = true;
            }
            if( m_viewXY.m_zoomPanOptions.m_bMultiTouchPanEnabled )
            {
                List<AxisX> axesXZoomAxes;
                List<AxisY> axesYZoomAxes;
                axesXZoomAxes = new List<AxisX>( 1 );
                axesYZoomAxes = new List<AxisY>( 1 );
                // On the first pan step the current touch position becomes the anchor, the
                // accumulated translation is cleared, and PreparePan is told a pan is starting.
                // Later steps call PreparePan without a start point.
                if( m_bStartPanning )
                {
                    m_bStartPanning = false;
                    m_fTouchDownX = m_fTouchMoveX;
                    m_fTouchDownY = m_fTouchMoveY;
                    m_viewXY.PreparePan( axesXZoomAxes, axesYZoomAxes, true, ( int )m_fTouchDownX, ( int )m_fTouchDownY );
                    m_translationSum.X = 0;
                    m_translationSum.Y = 0;
                }
                else
                {
                    m_viewXY.PreparePan( axesXZoomAxes, axesYZoomAxes, false, 0, 0 );
                }
                // Deltas are truncated to whole pixels and applied relative to the anchor; no pan
                // call is made when both deltas are zero.
                if( diffX != 0.0f || diffY != 0.0f )
                {
                    m_viewXY.PanTouch( ( int )m_fTouchDownX, ( int )m_fTouchDownY, ( int )diffX, ( int )diffY, false,
                        axesXZoomAxes, axesYZoomAxes );
                }
            }
        }

        /// <summary>
        /// Pan on View3D
        /// </summary>
        /// <param name="bUpdateChart"></param>
        /// <param name="pointLocation"></param>
        /// <param name="bApplyPan"></param>
        private void PanOnView3D( ref bool bUpdateChart, PointInt pointLocation, bool bApplyPan )
        {
            // Increments the begin/end update counter directly under m_renderingStateLock, once
            // per manipulation, and sets bUpdateChart so the caller ends it.
            if( !bUpdateChart )
            {
                lock( m_renderingStateLock )
                {
                    m_iBeginEndUpdateCount++;
                }
                bUpdateChart = true;
            }
            // The first call only starts the pan at the given point without moving. Later calls
            // move the view only when bApplyPan is set.
            if( m_bFirstPanOnManipulation )
            {
                m_activeView3D.StartPanningOrZooming( pointLocation.X, pointLocation.Y, UserInteractiveDeviceButtonAction3D.Pan );
                m_bFirstPanOnManipulation = false;
            }
            else if( bApplyPan )
                m_activeView3D.PanOrZoomOnMouseCoordinates( pointLocation.X, pointLocation.Y );
        }

        /// <summary>
        /// Pan on view polar or SmithView
        /// </summary>
        /// <param name="bUpdateChart"></param>
        /// <param name="fTranslationX"></param>
        /// <param name="fTranslationY"></param>
        private void PanViewRoundBase( ref bool bUpdateChart, float fTranslationX, float fTranslationY )
        {
            // Polar and Smith views share the ViewRoundBase pan logic. Any other chart type falls
            // back to the polar view.
            Views.ViewRound.ViewRoundBase viewRoundBase = null;
            switch( m_chartType )
            {
                case ActiveView.ViewPolar:
                    {
                        viewRoundBase = m_viewPolar;
                        break;
                    }
                case ActiveView.ViewSmith:
                    {
                        viewRoundBase = m_viewSmith;
                        break;
                    }
                default:
                    {
                        viewRoundBase = m_viewPolar;
                        break;
                    }
            }
            if( !bUpdateChart )
            {
                BeginUpdateInternal();
                bUpdateChart = true;
            }
            // The first call anchors the pan at the last touch move position. The translation is
            // then applied on every call, including that first one.
            if( m_bFirstPanOnManipulation )
            {
                viewRoundBase.StartPan( m_fTouchMoveX, m_fTouchMoveY );
                m_bFirstPanOnManipulation = false;
            }
            viewRoundBase.Pan( fTranslationX, fTranslationY );
        }

        /// <summary>
        /// Pinch zoom for the XY view using the two current touch points. While panning is
        /// disabled, it zooms only when the fingers moved in opposite directions on both axes.
        /// Example: one finger moves right and down while the other moves left and up.
        /// </summary>
        private void ZoomViewXY( ref bool bUpdateChart, double dAngleOfTouchPoints, ref bool bPanEnabled )
        {
            if( !bPanEnabled )
            {
                int dx0 = Math.Sign( m_aCurrentPoints[ 0 ].X - m_aLastZoomPoints[ 0 ].X );
                int dx1 = Math.Sign( m_aCurrentPoints[ 1 ].X - m_aLastZoomPoints[ 1 ].X );
                int dy0 = Math.Sign( m_aCurrentPoints[ 0 ].Y - m_aLastZoomPoints[ 0 ].Y );
                int dy1 = Math.Sign( m_aCurrentPoints[ 1 ].Y - m_aLastZoomPoints[ 1 ].Y );
                // Both signs must differ; two fingers moving the same way on either axis skip the
                // zoom for this step.
                if( dx0 != dx1 && dy0 != dy1 )
                {
                    m_viewXY.TouchZoom( m_aCurrentPoints[ 0 ].ToRenderingType(), m_aCurrentPoints[ 1 ].ToRenderingType(), dAngleOfTouchPoints );
                    // Rendering after the zoom follows the view's flag, which the zoom call can
                    // change.
                    bUpdateChart = m_viewXY.m_bAllowRenderingAfterZoomEvent;
                }
            }
            else
            {
                m_viewXY.TouchZoom( m_aCurrentPoints[ 0 ].ToRenderingType(), m_aCurrentPoints[ 1 ].ToRenderingType(), dAngleOfTouchPoints );
                bUpdateChart = m_viewXY.m_bAllowRenderingAfterZoomEvent;
            }

            // Last points are updated on every call, even without zooming, so the next direction
            // test compares against this step.
            m_aLastZoomPoints[ 0 ] = m_aCurrentPoints[ 0 ];
            m_aLastZoomPoints[ 1 ] = m_aCurrentPoints[ 1 ];

            // Because of &=, once false the pan flag stays false for the caller; it also turns
            // false while a zoomed X or Y axis is set.
            bPanEnabled &= m_viewXY.m_zoomedXAxis == null && m_viewXY.m_zoomedYAxis == null;
            // Refreshes the stored pan start ranges from the axes after the zoom, whether or not
            // the zoom was applied.
            m_viewXY.UpdatePanStartAxisMinMax();
        }

        #endregion end of Zooming, panning and touch functions
    }
}
