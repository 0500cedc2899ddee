/*
 * Groups bar series values and computes the screen rectangles for horizontal bars. It also finds
 * the hosting window's handle, provides multi-touch helpers, sets up the rendering engine,
 * switches headless mode, requests redraws and writes captured frames to a stream for the
 * LightningChart control. GetBarSeriesGroupsHorizontal and GetBarSeriesGroupsVertical build one
 * BarGroupData per distinct location or per value index, holding values, value indexes, series,
 * summed thicknesses and summed magnitudes. setBarGrouping then sorts location groups and sets
 * each group's m_iCenterCoord, which CalculateBarSeriesGroupDataHorizontal reads to append
 * rectangles, values and data indexes to each series' m_barRenderingData, so centers must be set
 * first. All bar code reads its grouping and stacking modes from m_viewXY.m_barViewOptions, while
 * the touch helpers share ref flags from their callers, the stored touch and zoom points, and
 * m_iBeginEndUpdateCount, which requestUpdate also checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;

using ElvaRo.RenderingEngine;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions; using ElvaRo.WPF.ChartingMVVM.SeriesXY; // RectangleRD, BarSeries in the bar bodies

namespace ElvaRo.WPF.ChartingMVVM
{
	using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
	/// <summary>
	/// User control for LightningChart's base type.
	/// </summary>
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode
	{
		/// <summary>
		/// Walks every group in stackItems and appends one RectangleRD per series value to that
		/// series' m_barRenderingData, along with the value and data index. The RectangleRD
		/// arguments are, in order, the start along X, the start along Y, the length along X and
		/// the thickness along Y. The layout follows the stacking mode: side by side, stacked from
		/// zero, or stacked and stretched to m_dStackSum. minX is the caller's starting X
		/// coordinate, and tempListRects, when given, supplies a minimum, a log range and a draw
		/// rectangle used in place of the axis' own values.
		/// </summary>
		private void CalculateBarSeriesGroupDataHorizontal(Axes.AxisX axisX, Axes.AxisY axisY, int nBarPositions, float minX, List<BarGroupData> stackItems, int nTotalItemThickness, tasqq tempListRects = null)
		{
            // Counts the groups already processed. Only the first group, with groupI at 0,
            // computes the fit-width thickness.
            int groupI = 0;
            // Declared outside the group loop, so the fit-width thickness computed for the first
            // group carries over to every later group.
            int barW = 0;

            // Running Y start of the next bar in a group. In side-by-side mode it advances by
            // thickness plus spacing after each bar.
            float barH = 0;

            float leftTop = 0;
            float marginB = 0;
            float marginT = 0;
            float pointVal = 0;

            // Reference value for keep-at-minimum base levels. It is the axis minimum unless
            // tempListRects supplies its own Minimum.
            double minimum = axisX.m_dMinimum;
            if( tempListRects != null )
                minimum = tempListRects.Minimum;

            // The incoming nBarPositions value is discarded, and the loop runs once per entry of
            // stackItems.
            nBarPositions = stackItems.Count;
            for( int iGroup = 0; iGroup < nBarPositions; iGroup++ )
            {
                BarGroupData barGroupData = stackItems[ iGroup ];
                int barSeriesCount = barGroupData.m_listBarSeries.Count;

                // In fit-width grouping, the bar thickness is computed once from the first group
                // and reused for every group. For example, with nTotalItemThickness 100, 3 series and spacing
                // 5, barW is (100 - 10) / 3 = 30 and the thickness sum is 90.
                if( ( m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth ) && ( groupI == 0 ) )
                {
                    // Integer division drops the remainder. For example, 101 pixels with 3 series
                    // and spacing 5 gives (101 - 10) / 3 = 30, leaving one pixel unused.
                    barW = ( nTotalItemThickness - ( ( barSeriesCount - 1 ) * m_viewXY.m_barViewOptions.m_iBarSpacing ) ) / barSeriesCount;
                    // Only the first group's m_iBarsThicknessSum is overwritten here. Later groups
                    // keep the sum collected while grouping.
                    barGroupData.m_iBarsThicknessSum = barW * barSeriesCount;
                }

                // No stacking: the bars of a group sit side by side along Y, each starting from
                // its own base coordinate on X.
                if(m_viewXY.m_barViewOptions.m_enumStacking == ( int )BarsStacking.None )
                {
                    //Normal
                    //-------
                    if( m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth )
                    {
                        // Reversed Y places the first bar at the far end and steps backwards. With
                        // center 200, barW 30 and spacing 5 for 3 series, the span is 100, half is
                        // 50, and barH = 200 + 50 - 30 = 220, giving bars at 220, 185 and 150.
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
                        if( axisY.m_bReversed )
                        {
                            // Without fit width, the span uses the collected thickness sum. The
                            // reversed start subtracts the average thickness (sum / count, integer
                            // division) rather than the first bar's own thickness.
                            barH = ( barGroupData.m_iCenterCoord + ( barGroupData.m_iBarsThicknessSum + ( ( barSeriesCount - 1 ) * m_viewXY.m_barViewOptions.m_iBarSpacing ) ) / 2 ) - ( barGroupData.m_iBarsThicknessSum / barGroupData.m_listBarSeries.Count );
                        }
                        else
                        {
                            barH = barGroupData.m_iCenterCoord - ( barGroupData.m_iBarsThicknessSum + ( ( barSeriesCount - 1 ) * m_viewXY.m_barViewOptions.m_iBarSpacing ) ) / 2;
                        }
                    }

                    // With keep-at-minimum, every bar of the group starts from the result of
                    // axisX.mtyav for minimum, which is either the axis minimum or
                    // tempListRects.Minimum.
                    if( m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum == true )
                    {
                        minX = axisX.mtyav( minimum );
                    }
                    // The saved zero coordinate is restored for each bar, because the loop
                    // reassigns minX.
                    float coordOfZeroSave = minX;
                    for( int barI = 0; barI < barSeriesCount; barI++ )
                    {
                        // Otherwise each bar starts from its own series' base level, so bars in
                        // one group can begin at different X positions.
                        if( m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum == false )
                        {
                            minX = axisX.mtyav( barGroupData.m_listBarSeries[ barI ].m_dBaseLevel );
                        }
                        else
                        {
                            minX = coordOfZeroSave;
                        }

                        // In fit-width mode the shared barW from the first group is kept.
                        // Otherwise each series uses its own m_iBarThickness.
                        if( m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth )
                        {
                            barW = barW;
                        }
                        else
                        {
                            barW = barGroupData.m_listBarSeries[ barI ].m_iBarThickness;
                        }

                        // Here the base level is added to the value, so the bar's end is at value
                        // plus base level.
                        double valP = ( barGroupData.m_listValues[ barI ].Value + barGroupData.m_listBarSeries[ barI ].m_dBaseLevel );
                        float pointCoord = 0;
                        // With tempListRects, the end coordinate comes from axisX.muddv using the
                        // supplied minimum, log range and draw rectangle edges. Otherwise it comes
                        // from axisX.mtyav.
                        if( tempListRects != null )
                        {
                            pointCoord = ( float )axisX.muddv( minimum, tempListRects.LogMinimum, tempListRects.LogMaximum, valP, 
                                axisX.m_activePageSettings.XFactor, tempListRects.DrawRectangle.Width, tempListRects.DrawRectangle.Left, tempListRects.DrawRectangle.Right );
                        }
                        else
                        {
                            pointCoord = axisX.mtyav( valP );
                        }

                        // The sign test is on valP, not on the raw value. A value of -2 with base
                        // level 5 gives valP 3 and takes this branch.
                        if( 0.0 <= valP )
                        {//Positive values
                            // The rectangle spans from the smaller coordinate to the larger,
                            // shifted by half a pixel and lengthened by one. With minX 100 and
                            // pointCoord 160, it starts at 99.5 with length 61; with pointCoord
                            // 40, it starts at 39.5 with length 61.5.
                            if( pointCoord > minX )
                            {
                                leftTop = minX - 0.5f;
                                marginT = ( pointCoord - minX ) + 1;
                            }
                            else
                            {
                                leftTop = pointCoord - 0.5f;
                                marginT = ( minX - pointCoord ) + 1 + 0.5f;
                            }
                            // A value of exactly zero draws a zero-length bar when each bar uses
                            // its own base level. With keep-at-minimum it keeps the computed
                            // length from the minimum to the base level.
                            if( barGroupData.m_listValues[ barI ].Value == 0.0 )
                            {
                                if( m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum == false )
                                {
                                    marginT = 0;
                                }
                            }
                            //Positive bar's rectangle                        
                            barGroupData.m_listBarSeries[ barI ].m_barRenderingData.m_rectangles.Add( new RectangleRD( leftTop, barH, marginT, barW ) );

                            // After each bar, barH moves by barW plus spacing: down when Y is
                            // reversed, up otherwise. Both reversed branches compute the same
                            // step.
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
                            // Negative valP uses the same geometry as the positive branch, stored
                            // in marginB and pointVal instead.
                            if( pointCoord > minX )
                            {
                                marginB = minX - 0.5f;
                                pointVal = ( pointCoord - minX ) + 1;
                            }
                            else
                            {
                                marginB = ( pointCoord ) - 0.5f;
                                pointVal = ( minX - pointCoord ) + 1 + 0.5f;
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
                        // The value and data index are appended right after the rectangle, one per
                        // bar, so entries line up with the rectangles of the same series.
                        barGroupData.m_listBarSeries[ barI ].m_barRenderingData.m_values.Add( valP );
                        barGroupData.m_listBarSeries[ barI ].m_barRenderingData.m_dataIndexs.Add( barGroupData.m_listValueIndexes[ barI ] );
                    }
                }
                else if( m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Stack )
                {
                    // Stack mode keeps separate running sums for positive and negative values.
                    // Positives grow away from zero on one side and negatives on the other.
                    double dPosAcc = 0;
                    double dNegAcc = 0;
                    pointVal = 0;
                    float negX = 0;
                    // Stacking always starts from the coordinate of 0, ignoring the minX passed
                    // in. negX is a second cursor used only for negative segments.
                    negX = leftTop = minX = axisX.mtyav( 0 );
                    // When 0 has no coordinate (NaN) and tempListRects is given, the start moves
                    // to whichever of Minimum and Maximum is closer to zero. With Minimum 1 and
                    // Maximum 1000, that is Minimum.
                    if( tempListRects != null && float.IsNaN( minX ) )
                    {
                        if( Math.Abs( tempListRects.Minimum ) < Math.Abs( tempListRects.Maximum ) )
                            negX = leftTop = minX = axisX.mtyav( tempListRects.Minimum );
                        else
                            negX = leftTop = minX = axisX.mtyav( tempListRects.Maximum );
                    }

                    // Fit width stacks every series into one full-thickness bar, centered using
                    // float division, so 101 pixels gives center - 50.5.
                    if( m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth )
                    {
                        barH = barGroupData.m_iCenterCoord - nTotalItemThickness / 2.0f;
                        barW = nTotalItemThickness;
                    }

                    for( int iBarSeries = 0; iBarSeries < barSeriesCount; iBarSeries++ )
                    {
                        if( m_viewXY.m_barViewOptions.m_enumGrouping != BarsGrouping.ByIndexFitWidth )
                        {
                            // Without fit width, each series is centered on its own thickness, so
                            // thinner series sit inside thicker ones.
                            barH = barGroupData.m_iCenterCoord - barGroupData.m_listBarSeries[ iBarSeries ].m_iBarThickness / 2.0f;
                            barW = barGroupData.m_listBarSeries[ iBarSeries ].m_iBarThickness;
                        }

                        // Unlike the side-by-side mode, stacking subtracts the base level, so only
                        // the amount above or below it is stacked.
                        double dVal = ( barGroupData.m_listValues[ iBarSeries ].Value - barGroupData.m_listBarSeries[ iBarSeries ].m_dBaseLevel );
                        if( 0.0 <= dVal )
                        {//Positive values
                            // Each segment spans from the cursor to the coordinate of the running
                            // sum. If mtyav gives 100 for 0, 150 for 10 and 250 for 30, values 10
                            // and 20 produce segments 100 to 150 and 150 to 250.
                            dPosAcc += dVal;
                            if( axisX.m_bReversed == false )
                            {
                                pointVal = axisX.mtyav( dPosAcc ) - minX;
                                if( tempListRects != null )
                                {
                                    // When the running sum has no coordinate, a sum at or below
                                    // Minimum gives an empty segment and moves the cursor to the
                                    // draw rectangle's left edge. A larger sum extends the segment
                                    // to the right edge.
                                    if( float.IsNaN( pointVal ) )
                                    {
                                        if( dPosAcc <= tempListRects.Minimum )
                                        {
                                            pointVal = 0;
                                            minX = ( int )tempListRects.DrawRectangle.Left;
                                        }
                                        else
                                            pointVal = tempListRects.DrawRectangle.Right - minX;
                                    }
                                }

                                // The length is truncated to whole pixels and the cursor advances
                                // by the same integer, so consecutive segments meet without gaps
                                // or overlaps.
                                pointVal = ( int )pointVal;
                                //Positive bar's rectangle
                                barGroupData.m_listBarSeries[ iBarSeries ].m_barRenderingData.m_rectangles.Add( new RectangleRD( minX, barH, ( int )pointVal, barW ) );
                                minX += ( int )pointVal;
                            }
                            else
                            {   //from right to left
                                // With reversed X, positive segments grow leftwards. The cursor
                                // first moves left by the length, and the rectangle then starts at
                                // the new cursor.
                                pointVal = minX - axisX.mtyav( dPosAcc );
                                if( tempListRects != null )
                                {
                                    if( float.IsNaN( pointVal ) )
                                    {
                                        // In the reversed case an out-of-range low sum resets the
                                        // cursor to the right edge, the mirror of the non-reversed
                                        // handling.
                                        if( dPosAcc <= tempListRects.Minimum )
                                        {
                                            pointVal = 0;
                                            minX = tempListRects.DrawRectangle.Right;
                                        }
                                        else
                                            pointVal = minX - tempListRects.DrawRectangle.Left;
                                    }
                                }

                                pointVal = ( int )pointVal;
                                minX -= ( int )pointVal;

                                //Positive bar's rectangle
                                barGroupData.m_listBarSeries[ iBarSeries ].m_barRenderingData.m_rectangles.Add( new RectangleRD( minX, barH, ( int )pointVal, barW ) );
                            }
                        }
                        else
                        {//Negative values
                            // Negative values accumulate separately, so a negative value between
                            // two positives does not shift the positive stack.
                            dNegAcc = dNegAcc + dVal;
                            if( axisX.m_bReversed == false )
                            {
                                // negX minus the coordinate of the negative sum gives the length.
                                // The cursor moves left by it, and the rectangle starts at the new
                                // cursor.
                                pointVal = negX - axisX.mtyav( dNegAcc );
                                if( tempListRects != null )
                                {
                                    if( float.IsNaN( pointVal ) )
                                    {
                                        // A negative sum at or below Minimum with no coordinate
                                        // gives an empty segment at the right edge. A running sum
                                        // at or above Maximum also gets zero length.
                                        if( dNegAcc <= tempListRects.Minimum )
                                        {
                                            pointVal = 0;
                                            negX = tempListRects.DrawRectangle.Right;
                                        }
                                        else
                                            pointVal = negX - tempListRects.DrawRectangle.Right;
                                    }
                                    else if( tempListRects.Maximum <= dNegAcc )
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
                                // With reversed X, negative segments start at the cursor and grow
                                // rightwards, and the cursor then advances past them.
                                pointVal = axisX.mtyav( dNegAcc ) - negX;
                                if( tempListRects != null )
                                {
                                    if( float.IsNaN( pointVal ) )
                                    {
                                        if( dNegAcc <= tempListRects.Minimum )
                                        {
                                            pointVal = 0;
                                            negX = ( int )tempListRects.DrawRectangle.Left;
                                        }
                                        else
                                            pointVal = tempListRects.DrawRectangle.Right - negX;
                                    }
                                    else if( tempListRects.Maximum <= dNegAcc )
                                    {
                                        pointVal = 0;
                                    }
                                }

                                pointVal = ( int )pointVal;
                                // The cursor is truncated before use, so these rectangles start on
                                // whole pixels.
                                negX = ( int )negX;
                                //Negative bar's rectangle
                                barGroupData.m_listBarSeries[ iBarSeries ].m_barRenderingData.m_rectangles.Add( new RectangleRD( negX, barH, pointVal, barW ) );
                                negX += ( int )pointVal;
                            }
                        }
                        // Stack mode stores dVal, the value minus its base level, rather than the
                        // raw value.
                        barGroupData.m_listBarSeries[ iBarSeries ].m_barRenderingData.m_dataIndexs.Add( barGroupData.m_listValueIndexes[ iBarSeries ] );
                        barGroupData.m_listBarSeries[ iBarSeries ].m_barRenderingData.m_values.Add( dVal ); 
                    }
                }
                else if( m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.StackStretchToSum )
                {
                    // Stretch-to-sum starts from minX truncated after adding one, so 99.5 becomes
                    // 100 and 100 becomes 101. One pixel is taken back when Y is reversed.
                    minX = ( int )( minX + 1.0f );
                    if( axisY.m_bReversed )
                        minX--;

                    // accMag sums magnitudes so far; accPos is that sum scaled so that the whole
                    // group ends at m_dStackSum.
                    double accPos = 0;
                    double accMag = 0;
                    if( m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth )
                    {
                        barH = barGroupData.m_iCenterCoord - nTotalItemThickness / 2.0f;
                        barW = nTotalItemThickness;
                    }
                    for( int iBarSeries = 0; iBarSeries < barSeriesCount; iBarSeries++ )
                    {
                        if( m_viewXY.m_barViewOptions.m_enumGrouping != BarsGrouping.ByIndexFitWidth )
                        {
                            barH = barGroupData.m_iCenterCoord - barGroupData.m_listBarSeries[ iBarSeries ].m_iBarThickness / 2.0f;
                            barW = barGroupData.m_listBarSeries[ iBarSeries ].m_iBarThickness;
                        }

                        // Negative values are made positive, so in this mode every segment stacks
                        // in the same direction.
                        double val = ( barGroupData.m_listValues[ iBarSeries ].Value - barGroupData.m_listBarSeries[ iBarSeries ].m_dBaseLevel );
                        if( val < 0.0 )
                            val = -val;
                        accMag = accMag + val;
                        // A group whose magnitudes sum to zero would divide by zero, so every
                        // position stays at 0 and all segments get zero length.
                        if( barGroupData.m_dAbsValuesSum <= double.Epsilon )
                        { //Only zero values
                            accPos = 0;
                        }
                        else
                        {
                            // With m_dStackSum 100 and values 1 and 3 (sum 4), accPos becomes 25
                            // and then 100, so the bar always fills the same total span.
                            accPos = accMag * m_viewXY.m_barViewOptions.m_dStackSum / barGroupData.m_dAbsValuesSum;
                        }
                        if( axisX.m_bReversed == false )
                        {
                            // Unlike Stack mode, the length here is not truncated unless the NaN
                            // fallback applies, so segment edges can fall between pixels.
                            pointVal = ( axisX.mtyav( accPos ) - minX );
                            if( tempListRects != null )
                            {
                                if( float.IsNaN( pointVal ) )
                                {
                                    if( accPos < tempListRects.Minimum )
                                    {
                                        pointVal = 0;
                                        minX = tempListRects.DrawRectangle.Left;
                                    }
                                    else
                                        pointVal = ( int )( tempListRects.DrawRectangle.Right - minX );
                                }
                            }
                            //Positive bar's rectangle
                            barGroupData.m_listBarSeries[ iBarSeries ].m_barRenderingData.m_rectangles.Add( new RectangleRD( minX, barH, pointVal, barW ) );
                            minX = minX + pointVal;
                        }
                        else
                        {   //from right to left
                            // In reversed X, the old cursor is saved, the cursor moves to the new
                            // coordinate, and the length is their difference, so the rectangle
                            // starts at the new cursor.
                            float tmpCoordXOfZero = minX;
                            minX = axisX.mtyav( accPos );
                            pointVal = ( tmpCoordXOfZero - minX );
                            if( tempListRects != null )
                            {
                                // This branch tests minX for NaN, because minX now holds the new
                                // coordinate.
                                if( float.IsNaN( minX ) )
                                {
                                    if( accPos <= tempListRects.Minimum )
                                    {
                                        minX = tempListRects.DrawRectangle.Right;
                                        pointVal = 0;
                                    }
                                    else
                                    {
                                        minX = tempListRects.DrawRectangle.Left;
                                        pointVal = ( int )( tmpCoordXOfZero - minX );
                                    }
                                }
                            }
                            //Positive bar's rectangle
                            barGroupData.m_listBarSeries[ iBarSeries ].m_barRenderingData.m_rectangles.Add( new RectangleRD( minX, barH, pointVal, barW ) );
                        }
                        // This mode stores the magnitude val, not the signed value.
                        barGroupData.m_listBarSeries[ iBarSeries ].m_barRenderingData.m_values.Add( val );
                        barGroupData.m_listBarSeries[ iBarSeries ].m_barRenderingData.m_dataIndexs.Add( barGroupData.m_listValueIndexes[ iBarSeries ] );
                    }
                }
                // Advanced after each group, so only the first group has groupI at 0.
                groupI++;
            }
        }

		// setBarGrouping sorts by this: ascending location.
		private int barDataSorterComparerByLocation(BarGroupData bgd1, BarGroupData bgd2) {
			// List.Sort is not stable, so groups with equal locations may end up in either order.
			if (bgd1.m_dLocation < bgd2.m_dLocation)
				return -1;
			else if (bgd1.m_dLocation == bgd2.m_dLocation)
				return 0;
			else
				return 1;
		}

		/// <summary>
		/// Sets m_iCenterCoord on each group along Y for the current grouping mode. Returns the
		/// per-group thickness for the index modes, or -1 for location grouping or when nItems is
		/// 0. The index modes use the client height and margins, and controlHeight is read only for
		/// reversed fit-width layout.
		/// </summary>
		private int setBarGrouping(Axes.AxisY axisY, int nItems, List<BarGroupData> barDataSorted, int controlHeight)
		{
			int thickness = -1;
			if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation)
			{
				Comparison<BarGroupData> comparison = new Comparison<BarGroupData>(this.barDataSorterComparerByLocation);
				// The sort reorders the caller's list in place, so later code sees groups in
				// ascending location order.
				barDataSorted.Sort(comparison);
				for (int i = 0; i < nItems; i++)
				{
					// Each center is the Y coordinate of the group's location, rounded to an
					// integer.
					barDataSorted[i].m_iCenterCoord = MathRoutines.RoundToInt(axisY.ValueToCoordNonDPI(barDataSorted[i].m_dLocation));
				}
			}
			else if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndex)
			{
				// nItems of 0 leaves thickness at -1 and skips the division.
				if (nItems > 0)
				{
					// Height is split evenly between groups. With height 600, margins 20 and 30
					// and 5 groups, thickness is 550 / 5 = 110, and the centers are 75, 185, 295
					// and so on.
					thickness = (m_iClientSizeH - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom) / nItems;
					for (int z = 0; z < nItems; z++)
					{
						barDataSorted[z].m_iCenterCoord = m_viewXY.m_iMarginTop + z * thickness + thickness / 2;
					}
				}
			}
			else if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
			{
				if (nItems > 0)
				{
					int currentIndexGroupingVerticalCoordinate = m_viewXY.m_iMarginTop + m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins;
					// Fit-width thickness is the height left after margins, gaps between groups
					// and both side margins, divided by the group count, minus one. With 600,
					// margins 20 and 30, gap 10, side margin 5 and 4 groups: (600 - 50 - 30 - 10)
					// / 4 - 1 = 126.
					thickness = (m_iClientSizeH - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom - (m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance * (nItems - 1)) - (m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins * 2)) / (nItems) - 1;
					if (axisY.m_bReversed)
					{
						// Reversed layout starts from controlHeight minus the side margin and
						// steps upward in coordinates, so the top and bottom margins are not
						// applied on this path.
						currentIndexGroupingVerticalCoordinate = controlHeight - m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins;
					}
					for (int z = 0; z < nItems; z++)
					{
						if (axisY.m_bReversed)
						{
							barDataSorted[z].m_iCenterCoord = currentIndexGroupingVerticalCoordinate - thickness / 2;
							// Each step adds one pixel back, matching the one taken off the
							// thickness. With 126 and gap 10, starts are 137 pixels apart.
							currentIndexGroupingVerticalCoordinate -= thickness + m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance + 1;
						}
						else
						{
							barDataSorted[z].m_iCenterCoord = currentIndexGroupingVerticalCoordinate + thickness / 2;
							currentIndexGroupingVerticalCoordinate += thickness + m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance + 1;
						}
					}
				}
			}
			return thickness;
		}

		/// <summary>
		/// Appends groups to barDataList without clearing it and returns its total count. In
		/// location mode there is one group per distinct location across all series; otherwise
		/// there is one group per value index from 0 to nGroups - 1.
		/// </summary>
		private int GetBarSeriesGroupsHorizontal(List<ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries> listAllBarSeries, int nGroups, ref List<BarGroupData> barDataList)
		{
            if( m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation )
            {
                // Distinct locations use exact double equality, so 1.0 and 1.0000001 form separate
                // groups.
                List<double> locations = new List<double>();
                foreach( BarSeries bsi in listAllBarSeries )
                {
                    if( bsi.m_aValues != null )
                    {
                        for( int iPoint = bsi.m_aValues.Length, i = 0; i < iPoint; i++ )
                        {
                            double location = bsi.m_aValues[ i ].Location;
                            if( locations.IndexOf( location ) < 0 )
                            {
                                locations.Add( location );
                            }
                        }
                    }
                }
                locations.Sort();
                int iGroupCount = locations.Count;
                for( int i = 0; i < iGroupCount; i++ )
                {
                    BarGroupData barGroupData = new BarGroupData();
                    barGroupData.m_dLocation = locations[ i ];
                    // For each series, only the first value at the group's location joins, because
                    // of the break. A series with two values at one location contributes just the
                    // first.
                    foreach( BarSeries bsi in listAllBarSeries )
                    {
                        if( bsi.m_aValues != null )
                        {
                            for( int iPoint = bsi.m_aValues.Length, j = 0; j < iPoint; j++ )
                            {
                                if( bsi.m_aValues[ j ].Location == barGroupData.m_dLocation )
                                {
                                    // val is used only to add its magnitude to m_dAbsValuesSum,
                                    // which stretch-to-sum stacking divides by.
                                    double val = ( bsi.m_aValues[ j ].Value - bsi.m_dBaseLevel );
                                    barGroupData.m_listValues.Add( bsi.m_aValues[ j ] );
                                    barGroupData.m_listValueIndexes.Add( j );
                                    barGroupData.m_listBarSeries.Add( bsi );
                                    // In location grouping, horizontal bars sum the thicknesses,
                                    // like the vertical and index paths.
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
                        }
                    }
                    barDataList.Add( barGroupData );
                }
            }
            else
            {//per index  (either normal or fit in width)
                // Index mode: a series joins the group for an index only if it has a value at that
                // index, so shorter series leave later groups with fewer bars.
                int iSeriesLen = listAllBarSeries.Count;
                for( int iBarIndex = 0; iBarIndex < nGroups; iBarIndex++ )
                {
                    bool foundGroup = false;
                    for( int j = 0; j < iSeriesLen; j++ )
                    {
                        BarSeries bsi = listAllBarSeries[ j ];
                        if( iBarIndex < bsi.m_aValues.Length )
                        {
                            // The group key is the index itself, stored as a double location.
                            double location = iBarIndex;
                            foundGroup = false;
                            int iGroupCount = barDataList.Count;
                            double val = ( bsi.m_aValues[ iBarIndex ].Value - bsi.m_dBaseLevel );
                            // Groups already in barDataList, including ones present before this
                            // call, are searched for a matching location.
                            for( int iGroup = 0; iGroup < iGroupCount; iGroup++ )
                            {
                                BarGroupData barGroupData = barDataList[ iGroup ];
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
                            // The first series with a value at this index creates the group, and
                            // later series join it.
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
                                barDataList.Add( barGroupData );
                            }
                        }
                    }
                }
            }
            // The count includes any groups the list held before the call.
            return barDataList.Count;
        }

		/// <summary>
		/// Hidden from editor browsing. Returns the mapping measurement data only when the engine
		/// is a RenderingEngine11, and an empty array otherwise.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public object[] GetAndResetMappingSpeedResults()
		{
			if (m_rd is global::ElvaRo.RenderingEngine11.RenderingEngine11 speedEngine)
			{
				return ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<object>(speedEngine.GetAndResetMappingMeasData());
			}
			return new object[0];
		}

		/// <summary>
		/// Same grouping as the horizontal version, except that location mode keeps only locations
		/// between min and max. The index path ignores min and max.
		/// </summary>
		private int GetBarSeriesGroupsVertical(List<ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries> listAllBarSeries, int nGroups, ref List<BarGroupData> barDataList, double min, double max)
		{
            if( m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation )
            {
                List<double> locations = new List<double>();
                foreach( BarSeries bsi in listAllBarSeries )
                {
                    if( bsi.m_aValues != null )
                    {
                        {
                            int iPoint = bsi.m_aValues.Length;
                            double location;
                            for( int i = 0; i < iPoint; i++ )
                            {
                                location = bsi.m_aValues[ i ].Location;
                                // Both bounds are inclusive. With min 0 and max 10, location 10
                                // joins and 10.5 is skipped.
                                if( min <= location && location <= max )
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
                    // Values at locations outside the range have no group, so they are not
                    // collected at all.
                    foreach( BarSeries bsi in listAllBarSeries )
                    {
                        if( bsi.m_aValues != null )
                        {
                            {
                                int iPoint = bsi.m_aValues.Length;
                                int iBarI = 0;
                                double barLocation;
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
                    barDataList.Add( barGroupData );
                }
            }
            else
            {//per index  (either normal or fit in width)
                // One pass per index, so groups are created in ascending index order.
                for( int pointI = 0; pointI < nGroups; pointI++ )
                {
                    bool foundGroup = false;
                    for( int j = 0, iSeriesLen = listAllBarSeries.Count; j < iSeriesLen; j++ )
                    {
                        BarSeries bsi = listAllBarSeries[ j ];
                        if( pointI < bsi.m_aValues.Length )
                        {
                            double location = pointI;
                            foundGroup = false;
                            int iGroupCount = barDataList.Count;
                            double val = ( bsi.m_aValues[ pointI ].Value - bsi.m_dBaseLevel );
                            for( int barI = 0; barI < iGroupCount; barI++ )
                            {
                                BarGroupData barGroupData = barDataList[ barI ];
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
                                barDataList.Add( barGroupData );
                            }
                        }
                    }
                }
            }
            return barDataList.Count;
        }






		/// <summary>
		/// Gets the handle value.
		/// </summary>
		public IntPtr Handle
		{
			// Returns the handle of the window hosting this control, first directly and then
			// through its chain of parents.
			get
			{
				Window w = Window.GetWindow(this);
				if (w != null)
				{
					// WindowInteropHelper.Handle is zero until the window's native handle has been
					// created.
					return new WindowInteropHelper(w).Handle;
				}
				FrameworkElement parent = (FrameworkElement)this.Parent;
				// Climbs the logical Parent chain until some ancestor resolves to a window or the
				// chain ends.
				while (w == null && parent != null)
				{
					w = Window.GetWindow(parent);
					if (w != null)
					{
						break;
					}
					parent = (FrameworkElement)parent.Parent;
				}
				if (w != null)
				{
					return new WindowInteropHelper(w).Handle;
				}

				// Zero when no hosting window was found.
				return (IntPtr)0;
			}
		}



		#region Mouse and touch event handling.

		/// <summary>
		/// Converts a touch position to scaled coordinates: X multiplied by amxbu and Y by
		/// m_fDPIYCoeff. With RightToLeft flow, X is mirrored, so width 800, X 100 and amxbu 1.25
		/// give 800 - 125 = 675.
		/// </summary>
		private PointDouble getLocationAxisDataFromMousePoint(TouchPoint p)
		{
			PointDouble normalizedLocation = new PointDouble();
			if (this.FlowDirection == FlowDirection.RightToLeft)
			{
				normalizedLocation.X = m_iClientSizeW - p.Position.X * amxbu;
			}
			else
			{
				normalizedLocation.X = p.Position.X * amxbu;
			}
			normalizedLocation.Y = p.Position.Y * m_fDPIYCoeff;
			return normalizedLocation;
		}
		/// <summary>
		/// The first call in a gesture calls BeginUpdateChange and sets the caller's flag, so later
		/// calls skip it. Panning happens only when multi-touch pan is enabled.
		/// </summary>
		private void multiTouchZoomView(int touchCount, ref bool _multiTouchZoomOngoing, float distanceScreenDiagonal1, float distanceScreenDiagonal2)
		{
			if (_multiTouchZoomOngoing == false)
			{
				BeginUpdateChange();
				_multiTouchZoomOngoing = true;
			}

			if (m_viewXY.m_zoomPanOptions.m_bMultiTouchPanEnabled)
			{
				// Both lists are passed first to StoreAxesIntervals and then to PanByTouch.
				List<Axes.AxisX> list1 = new List<Axes.AxisX>(1);
				List<Axes.AxisY> list2 = new List<Axes.AxisY>(1);
				// At the start of panning, the current touch move point is saved in amxdc and
				// amxdd, intervals are stored with the start flag, and the translation sum is
				// reset. Later calls store with false and zero offsets.
				if (m_bStartPanning)
				{
					m_bStartPanning = false;
					amxdc = m_fTouchMoveX;
					amxdd = m_fTouchMoveY;
					m_viewXY.StoreAxesIntervals(list1, list2, true, (int)amxdc, (int)amxdd);
					m_translationSum.X = 0;
					m_translationSum.Y = 0;
				}
				else
				{
					m_viewXY.StoreAxesIntervals(list1, list2, false, 0, 0);
				}
				// When both distances are zero, no pan is applied.
				if (distanceScreenDiagonal1 != 0 || distanceScreenDiagonal2 != 0)
				{
					// Offsets and distances are truncated to whole pixels.
					m_viewXY.PanByTouch((int)amxdc, (int)amxdd, (int)distanceScreenDiagonal1, (int)distanceScreenDiagonal2, false, list1, list2);
				}

			}
		}

		/// <summary>
		/// The first call in a gesture raises m_iBeginEndUpdateCount under m_renderingStateLock,
		/// which makes requestUpdate do nothing while the count is nonzero.
		/// </summary>
		private void multiTouchPanView(ref bool _multiTouchDragOngoing, PointInt currentPoint, bool isFirst)
		{
			#region The multi touch drag (pan) event handling.
			if (_multiTouchDragOngoing == false)
			{
				lock (m_renderingStateLock)
				{
					m_iBeginEndUpdateCount++;
				}
				_multiTouchDragOngoing = true;
			}

			// While the flag is set, panning starts at the current point and the flag is cleared.
			// Later calls move the pan only for the first touch point.
			if (this.isRunningRender3D_lockedState)
			{
				m_activeView3D.StartPanZoom(currentPoint.X, currentPoint.Y, UserInteractiveDeviceButtonAction3D.Pan);
				this.isRunningRender3D_lockedState = false;
			}
			else
			{
				if (isFirst)
				{
					m_activeView3D.HandlePanZoomMove(currentPoint.X, currentPoint.Y);
				}
			}
			#endregion
		}


		/// <summary>
		/// Uses the polar or Smith view; any other chart type falls back to the polar view.
		/// </summary>
		private void multiTouchZoomAtTouchPoint(ref bool _multiTouchDragOngoing, float delta, float distanceScreen)
		{
			Views.ViewRound.ViewRoundBase rd = null;
			switch (m_chartType)
			{
				case ActiveView.ViewPolar:
					{
						rd = m_viewPolar;
						break;
					}
				case ActiveView.ViewSmith:
					{
						rd = m_viewSmith;
						break;
					}
				default:
					{
						rd = m_viewPolar;
						break;
					}
			}

			#region The multi touch zoom event handling.

			// The first call in a gesture calls BeginUpdateChange and sets the caller's flag.
			if (_multiTouchDragOngoing == false)
			{
				BeginUpdateChange();
				_multiTouchDragOngoing = true;
			}

			// While the flag is set, rd.mtykb gets the touch move point once and the flag is
			// cleared. rd.mtykc then runs on every call.
			if (this.isRunningRender3D_lockedState)
			{
				rd.mtykb(m_fTouchMoveX, m_fTouchMoveY);
				this.isRunningRender3D_lockedState = false;
			}

			#endregion

			rd.mtykc(delta, distanceScreen);
		}

		/// <summary>
		/// Handles a two-finger selection on the XY view. When allowTouchPoints is false, selection
		/// happens only if the fingers moved in opposite directions in both X and Y since the last
		/// points. The current points are always saved afterwards.
		/// </summary>
		private void multiTouchSingleTouchInTwoTouches(ref bool _multiTouchDragOngoing, double deltaL, ref bool allowTouchPoints)
		{
			if (allowTouchPoints == false)
			{
				// Math.Sign gives -1, 0 or 1, so one finger moving +3 in X while the other stays
				// still (1 against 0) already counts as opposite.
				int zero1 = Math.Sign(m_aCurrentPoints[0].X - m_aLastZoomPoints[0].X);
				int one1 = Math.Sign(m_aCurrentPoints[1].X - m_aLastZoomPoints[1].X);
				int zero2 = Math.Sign(m_aCurrentPoints[0].Y - m_aLastZoomPoints[0].Y);
				int one2 = Math.Sign(m_aCurrentPoints[1].Y - m_aLastZoomPoints[1].Y);
				if (zero1 != one1 && zero2 != one2)
				{
					m_viewXY.OnPointSelected(m_aCurrentPoints[0], m_aCurrentPoints[1], deltaL);
					_multiTouchDragOngoing = m_viewXY.m_bAllowRenderingAfterZoomEvent;
				}
			}
			else
			{
				m_viewXY.OnPointSelected(m_aCurrentPoints[0], m_aCurrentPoints[1], deltaL);
				_multiTouchDragOngoing = m_viewXY.m_bAllowRenderingAfterZoomEvent;
			}
			m_aLastZoomPoints[0] = m_aCurrentPoints[0];
			m_aLastZoomPoints[1] = m_aCurrentPoints[1];
			// The & keeps allowTouchPoints false once it is false, and clears it when either axis
			// has been zoomed.
			allowTouchPoints = allowTouchPoints & (m_viewXY.m_zoomedXAxis == null && m_viewXY.m_zoomedYAxis == null);
			m_viewXY.StoreAxisRanges();
		}

		/// <summary>
		/// Reads whether multi-touch zoom and pan are enabled for the active view into the ref
		/// arguments. Returns false when the XY, 3D or 3D pie view or its options are null. Polar
		/// and Smith always enable both, and other chart types leave the arguments unchanged and
		/// return true.
		/// </summary>
		private bool evaluateMultiTouchZoomAndPanSettings(ref bool _enableMultiTouchZoom, ref bool _enableMultiTouchPanDestDependingCharView)
		{
			#region Check whether multi-touch zoom and pan are enabled.
			switch (m_chartType)
			{
				case ActiveView.ViewXY:
					{
						if (m_viewXY == null || m_viewXY.m_zoomPanOptions == null)
						{
							return false;
						}
						// The options are read through the ZoomPanOptions property after the field
						// was checked for null.
						ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ZoomPanOptions zpo = m_viewXY.ZoomPanOptions;
						_enableMultiTouchZoom = zpo.m_bMultiTouchZoomEnabled;
						_enableMultiTouchPanDestDependingCharView = zpo.m_bMultiTouchPanEnabled;
						break;
					}
				case ActiveView.View3D:
					{
						if (m_view3D == null || m_view3D.m_zoomPanOptions == null)
						{
							return false;
						}
						_enableMultiTouchZoom = m_view3D.m_zoomPanOptions.m_bMultiTouchZoomEnabled;
						_enableMultiTouchPanDestDependingCharView = m_view3D.m_zoomPanOptions.m_bMultiTouchPanEnabled;
						break;
					}
				case ActiveView.ViewPie3D:
					{
						if (m_viewPie3D == null || m_viewPie3D.m_zoomPanOptions == null)
						{
							return false;
						}
						_enableMultiTouchZoom = m_viewPie3D.m_zoomPanOptions.m_bMultiTouchZoomEnabled;
						_enableMultiTouchPanDestDependingCharView = m_viewPie3D.m_zoomPanOptions.m_bMultiTouchPanEnabled;
						break;
					}
				case ActiveView.ViewPolar:
				case ActiveView.ViewSmith:
					{
						_enableMultiTouchZoom = true;
						_enableMultiTouchPanDestDependingCharView = true;
						break;
					}
			}


			#endregion
			return true;
		}

		#endregion
		/// <summary>
		/// Zero when no rendering engine exists.
		/// </summary>
		public ulong FrameCount { get { if (m_rd == null) { return 0; } return m_rd.FrameCount; } }

		/// <summary>
		/// Indicates if chart is using hardware rendering.
		/// </summary>
		/// <returns>True if chart is using hardware rendering, false if chart is using software rendering.</returns>
		public bool IsUsingHardwareRendering()
		{
			// False when no rendering engine exists.
			return m_rd != null && m_rd.IsUsingHardwareRendering();
		}

		/// <summary>
		/// Returns true only when a new engine instance results: m_rd is non-null and differs from
		/// the one held before. If creation is skipped, because force is false and the device type
		/// check returns true, m_rd is unchanged and the result is false.
		/// </summary>
		public bool InitializeRenderingDevice(bool force = false)
		{
			if (m_renderOptions == null)
			{
				return false;
			}
			// Keeps the previous engine reference so the result can tell whether engineInit
			// replaced it.
			IRenderingEngine rdb = m_rd;
			if (force || DeviceTypeIsForcingCreation(m_renderOptions.m_deviceType, m_rendererDeviceType) == false)
			{
				this.engineInit();
			}
			return m_rd != null && !ReferenceEquals(rdb, m_rd);
		}

		/// <summary>
		/// Does nothing if the mode is unchanged. The new mode is stored even without an engine and
		/// forwarded to the engine when one exists.
		/// </summary>
		internal void onHeadlessModeChange(bool newMode)
		{
			if (this.m_bHeadlessMode == newMode)
			{
				return;
			}
			this.m_bHeadlessMode = newMode;
			if (m_rd != null)
			{
				m_rd.HeadlessMode = newMode;
			}
		}

		/// <summary>
		/// Invalidates only when no update block is open and amxeu is false. amxeu is set first, so
		/// further calls do nothing until it is false again.
		/// </summary>
		internal void requestUpdate()
		{
			if (this.m_iBeginEndUpdateCount == 0 && amxeu == false)
			{
				amxeu = true;
				base.InvalidateVisual();
			}
		}


		/// <summary>
		/// Captures the rendered frame as bytes and writes all of them to m_streamOutput when
		/// capture is allowed, an engine exists and the stream is writable.
		/// </summary>
		private void writeStreamOutput()
		{
			int imageWidth = 0, imageHeight = 0;
			ElvaRo.WPF.BindableCharting.PixelFormat imageFormat = ElvaRo.WPF.BindableCharting.PixelFormat.None;
			if (verifyCanUseScreenCaptureFeatures() && m_rd != null && m_streamOutput != null && m_streamOutput.CanWrite)
			{
				byte[] array = m_rd.CaptureToByteArray(out imageWidth, out imageHeight, out imageFormat);
				m_streamOutput.Write(array, 0, array.Length);
			}
			// The size and format are recorded even when nothing was written, in which case they
			// are 0 by 0 and None.
			m_lastOutputStreamSize = new SizeInt(imageWidth, imageHeight);
			m_lastOutputStreamFormat = imageFormat;
		}

	}
}
