/*
 * Tracks a chart cursor across XY series and paints the tracking marker for each one, and also
 * fills the background of high-low and area series. TrackCursorOnSeries is called once per series
 * with a coordinate result that has already been solved. When snapping, it moves that result to a
 * concrete data sample, chosen according to the series type. It then paints a horizontal
 * hair-cross band or queues a tracking point, and carries the best snapped X across calls through
 * its ref parameters. The high-low methods gather visible series on one X axis and pass them on.
 * FillHighLowSeries paints limit bands and blink overlays.
 */
using System;
using System.Collections.Generic;
using ElvaRo;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// WPF LightningChart control.
    /// </summary>
    public sealed partial class LightningChart {
        #region internal methods
        /// <summary>
        /// Only one of solveResult and digitalSolveResult is read per call, picked by whether the
        /// series is a DigitalLineSeries. bNearestFound, dNearestValueX and dNearestDeltaX persist
        /// across calls for several series, so the caller must set bNearestFound to false before
        /// the first series. fCoordX is both read and written. bDrawToRenderingEngine picks
        /// m_rd.DrawRect; otherwise the band goes through m_rdGDI.FillRectangle.
        /// </summary>
        private void TrackCursorOnSeries(
            AxisX axisX, double dMinX, double dMaxX,
            LineSeriesCursor cursor, List<PointInt> listTrackPoints, ref bool bNearestFound,
            ref double dNearestValueX, double dCursorValueX, ref double dNearestDeltaX, SeriesBaseXY series,
            ColorRD seriesColor, ref float fCoordX, ref LineSeriesCoordinateSolveResult solveResult,
            ref DigitalLineSeriesCoordinateSolveResult digitalSolveResult,
            bool bDrawToRenderingEngine = true)
        {
            // Digital series have their own result type, whose MinIndex holds a long sample index.
            bool isDigitalSeries = series is DigitalLineSeries;
            // A nonzero SolveStatus on the matching result means there is nothing to track, so the
            // method returns without drawing or adding a point.
            if(isDigitalSeries && digitalSolveResult.SolveStatus != 0) {
                return;
            }
            if(!isDigitalSeries && solveResult.SolveStatus != 0) {
                return;
            }

            // Snapping replaces the solver's index with an actual sample and recomputes the pixel
            // coordinates; each series type finds that sample in its own way.
            if (cursor.m_bSnapToPoints) {
                if (series as PointLineSeries != null) {
                    PointLineSeries plSeries = series as PointLineSeries;

                    // The scan only walks forward from the solver's MinIndex and stops once the
                    // distance stops shrinking. For example, with cursor X 5.2 and points at X 4,
                    // 5 and 6 starting at X 4, the deltas are 1.2, 0.2 and 0.8, so the point at X
                    // 5 is chosen.
                    int iIndex = solveResult.MinIndex;
                    int iStartIndex = iIndex;

					// m_pointsType selects whether points live in m_points or in
					// m_pointsWithErrors; every access below follows the same choice.
					double dDelta = plSeries.m_pointsType == PointsType.Points ? 
                        Math.Abs(plSeries.m_points[iIndex].X - cursor.m_dXValue) :
                        Math.Abs(plSeries.m_pointsWithErrors[iIndex].X - cursor.m_dXValue);

                    // A delta of zero is already an exact hit, so the forward scan is skipped.
                    if(0 < dDelta) { 
                        for (int i = solveResult.MinIndex + 1; i < plSeries.m_iPointCount; i++) {
					        double dDelta1 = plSeries.m_pointsType == PointsType.Points ? 
                                Math.Abs(plSeries.m_points[i].X - cursor.m_dXValue) :
                                Math.Abs(plSeries.m_pointsWithErrors[i].X - cursor.m_dXValue);

                            if (!(dDelta1 < dDelta)) {//nearest point: First is accepted in case of duplicates
						        break;
					        }

					        dDelta = dDelta1;
                            iIndex = i;

                            // An exact hit cannot be beaten, so the scan ends early.
                            if(dDelta1 == 0) {
                                break;
                            }
                        }
                    }

					float fCoordTopAtIndex = solveResult.CoordTop;
					float fCoordBottomAtIndex = solveResult.CoordBottom;

					// NearestX is always rebuilt from the chosen point's X through the X axis,
					// even when the index did not move.
					solveResult.MinIndex = iIndex;

					if (plSeries.m_pointsType == PointsType.Points) {
						fCoordTopAtIndex = fCoordBottomAtIndex = plSeries.m_axisY.ValueToCoordNonDPI(plSeries.m_points[iIndex].Y);
						solveResult.NearestX = (int)plSeries.m_axisX.mtyav(plSeries.m_points[iIndex].X, /*bConsiderDiscontinuities=*/false, null);
					}
					else {
						fCoordTopAtIndex = fCoordBottomAtIndex = plSeries.m_axisY.ValueToCoordNonDPI(plSeries.m_pointsWithErrors[iIndex].Y);
						solveResult.NearestX = (int)plSeries.m_axisX.mtyav(plSeries.m_pointsWithErrors[iIndex].X, /*bConsiderDiscontinuities=*/false, null);
					}

					// Only when the scan moved off the solver's index does the vertical span
					// collapse to the single chosen point; otherwise the solver's CoordTop,
					// CoordBottom and PointCount are kept as they are.
					if(iStartIndex != solveResult.MinIndex) {
						solveResult.CoordTop = fCoordTopAtIndex;
						solveResult.CoordBottom = fCoordBottomAtIndex;
						solveResult.PointCount = 1;
					}

                    double dValueX;

                    if (plSeries.m_pointsType == PointsType.Points) {
						dValueX = plSeries.m_points[solveResult.MinIndex].X;
					}
					else {
						dValueX = plSeries.m_pointsWithErrors[solveResult.MinIndex].X;
					}

					double dDeltaNearestX = Math.Abs(dCursorValueX - dValueX);

					// Across series, the first series with a point is always accepted; later ones
					// win only if strictly closer, so on a tie the earlier series is kept.
					if (bNearestFound == false || dDeltaNearestX < dNearestDeltaX) {
						bNearestFound = true;
						dNearestValueX = dValueX;
						dNearestDeltaX = dDeltaNearestX;
					}
                }
                else if (series as SampleDataSeries != null) {
                    SampleDataSeries fastSampleDataSeries = series as SampleDataSeries;

                    // Adding 0.5 before truncation rounds to the nearest sample. With first
                    // timestamp 0, frequency 10 and cursor 0.26, 2.6 + 0.5 = 3.1 gives index 3.
                    // Because the cast truncates toward zero, a cursor up to half a sample before
                    // the first timestamp also gives index 0.
                    int iIndex = (int)((cursor.m_dXValue - fastSampleDataSeries.m_dFirstSampleTimeStamp) * fastSampleDataSeries.m_dSamplingFrequency + 0.5);

                    // Coordinates are replaced only when the rounded index differs from the
                    // solver's and lies inside the point count. This branch does not touch the
                    // shared nearest-X values.
                    if (solveResult.MinIndex != iIndex && 0 <= iIndex && iIndex < fastSampleDataSeries.m_iPointCount) {
                        solveResult.NearestX = (float)Math.Round(
									    axisX.mtyav(iIndex / fastSampleDataSeries.m_dSamplingFrequency +
												    fastSampleDataSeries.m_dFirstSampleTimeStamp, dMinX, dMaxX));
                        solveResult.MinIndex = iIndex;

                        // The sample format decides whether the value is read from the double or
                        // the single array.
                        if (fastSampleDataSeries.m_enumSampleFormat == SampleFormat.DoubleFloat) {
                            solveResult.CoordTop = solveResult.CoordBottom = fastSampleDataSeries.m_axisY.ValueToCoord(
                                    fastSampleDataSeries.m_aSamplesDouble[iIndex],
                                    /*bConsiderDiscontinuities=*/false);
                        }
                        else {		//SAMPLE_FORMAT_SINGLE_FLOAT:
                            solveResult.CoordTop = solveResult.CoordBottom = fastSampleDataSeries.m_axisY.ValueToCoord(
                                fastSampleDataSeries.m_aSamplesSingle[iIndex], /*bConsiderDiscontinuities=*/false);
                        }

                        solveResult.PointCount = 1;
                    }
                }
                else if (isDigitalSeries) {
                    DigitalLineSeries digiSeries = series as DigitalLineSeries;

                    // Truncating without +0.5 gives the sample at or left of the cursor; the pixel
                    // comparison below then chooses between it and its right neighbour. With
                    // frequency 1000, first timestamp 0 and cursor 0.0127, index is 12, and
                    // samples 12 and 13 are compared. Truncation toward zero maps a cursor up to
                    // one sample before the start to 0 as well.
                    long index = (long)((cursor.m_dXValue -
                        digiSeries.m_dFirstSampleTimeStamp) * digiSeries.m_dSamplingFrequency);//Not +0.5

                    if (0 <= index && index < digiSeries.m_lActualBitCount) {
                        //nearest x on left/right:
                        float leftX = (float)Math.Round(
                                axisX.mtyav(index / digiSeries.m_dSamplingFrequency +
                                            digiSeries.m_dFirstSampleTimeStamp, dMinX, dMaxX));
                        float rightX = (float)Math.Round(
                                axisX.mtyav((index + 1) / digiSeries.m_dSamplingFrequency +
                                            digiSeries.m_dFirstSampleTimeStamp, dMinX, dMaxX));
                        // Compares the pixel X of both neighbours to the solver's NearestX. Strict
                        // less-than sends a tie to the right sample, index + 1; the last sample is
                        // kept, since index + 1 would equal the count.
                        if (index + 1 >= digiSeries.m_lActualBitCount || Math.Abs(leftX - digitalSolveResult.NearestX) < Math.Abs(rightX - digitalSolveResult.NearestX)) {
                            digitalSolveResult.MinIndex = index;
                        }
                        else {
                            digitalSolveResult.MinIndex = index + 1;
                        }

                        // The X value is rebuilt from the chosen index, not from the cursor, so
                        // the nearest-X state holds the sample's own time.
                        double dValueX = digitalSolveResult.MinIndex / digiSeries.m_dSamplingFrequency + digiSeries.m_dFirstSampleTimeStamp;

                        double dValueY = digiSeries.GetSeriesDataPointFromIndex(digitalSolveResult.MinIndex).Y;
                        // The series offset is added to the raw Y before mapping, so the marker
                        // sits where the shifted trace is drawn.
                        digitalSolveResult.CoordTop = digitalSolveResult.CoordBottom = digiSeries.m_axisY.ValueToCoord(dValueY + digiSeries.m_dOffset, false);
                        digitalSolveResult.PointCount = 1;

                        double dDeltaX = Math.Abs(dCursorValueX - dValueX);
                        if (bNearestFound == false || dDeltaX < dNearestDeltaX) {
                            bNearestFound = true;
                            dNearestValueX = dValueX;
                            dNearestDeltaX = dDeltaX;
                        }
                    }
                }
                else if (series as SampleDataBlockSeries != null) {
                    // This follows the digital path, but the count is m_iActualPointCount and the
                    // Y value comes from mtzsd.
                    SampleDataBlockSeries fastSampleDataBlockSeries = series as SampleDataBlockSeries;

                    int iIndex = (int)((cursor.m_dXValue -
                        fastSampleDataBlockSeries.m_dFirstSampleTimeStamp) * fastSampleDataBlockSeries.m_dSamplingFrequency);//Not +0.5

                    if (0 <= iIndex && iIndex < fastSampleDataBlockSeries.m_iActualPointCount) {
                        //nearest x on left/right:
                        float leftX = (float)Math.Round(
                                axisX.mtyav(iIndex / fastSampleDataBlockSeries.m_dSamplingFrequency +
                                            fastSampleDataBlockSeries.m_dFirstSampleTimeStamp, dMinX, dMaxX));
                        float rightX = (float)Math.Round(
                                axisX.mtyav((iIndex + 1) / fastSampleDataBlockSeries.m_dSamplingFrequency +
                                            fastSampleDataBlockSeries.m_dFirstSampleTimeStamp, dMinX, dMaxX));
                        // This is the same left/right choice as for digital series, so a tie picks
                        // iIndex + 1, and the last sample is kept.
                        if (iIndex + 1 >= fastSampleDataBlockSeries.m_iActualPointCount || Math.Abs(leftX - solveResult.NearestX) < Math.Abs(rightX - solveResult.NearestX)) {
                            solveResult.MinIndex = iIndex;
                        }
                        else {
                            solveResult.MinIndex = iIndex + 1;
                        }

                        // As in the digital branch, dValueX is the chosen sample's time, used
                        // below for the cross-series nearest comparison.
                        double dValueX = solveResult.MinIndex / fastSampleDataBlockSeries.m_dSamplingFrequency + fastSampleDataBlockSeries.m_dFirstSampleTimeStamp;
                        double dValueY;
                        fastSampleDataBlockSeries.mtzsd(solveResult.MinIndex, out dValueY);
                        solveResult.CoordTop = solveResult.CoordBottom = fastSampleDataBlockSeries.m_axisY.ValueToCoord(dValueY + fastSampleDataBlockSeries.m_dOffset, false);
                        solveResult.PointCount = 1;

                        double dDeltaX = Math.Abs(dCursorValueX - dValueX);
                        if (bNearestFound == false || dDeltaX < dNearestDeltaX) {
                            bNearestFound = true;
                            dNearestValueX = dValueX;
                            dNearestDeltaX = dDeltaX;
                        }
                    }
                }
                else if(series as LiteLineSeries != null) {
                    // Points are reached through a block index and that block's m_aSampleIndex
                    // entry, which TryGetPoint takes by ref and may move.
                    LiteLineSeries liteLineSeries = series as LiteLineSeries;

                    int iPointIndex;
                    PointDouble2D point = new PointDouble2D(double.NaN, double.NaN);

                    int iFrameIndex, iFrameSampleCount;
                    // With status zero, the lookup starts at m_iStartBlockIndexForAllData and the
                    // solver's MinIndex.
                    if(solveResult.SolveStatus == 0) {
                        iFrameIndex = liteLineSeries.m_iStartBlockIndexForAllData;
                        iFrameSampleCount = liteLineSeries.m_aSampleIndex[iFrameIndex];
                        iPointIndex = solveResult.MinIndex;
                        liteLineSeries.TryGetPoint(iPointIndex, ref iFrameIndex, ref iFrameSampleCount, out point);
                    }
                    else {
                        int iFramePointIndex;
                        iPointIndex = liteLineSeries.FindBlockForX(cursor.m_dXValue, out iFrameIndex, out iFramePointIndex);
                    }
                    // The block entry is read again after either path, because the block index may
                    // have changed.
                    iFrameSampleCount = liteLineSeries.m_aSampleIndex[iFrameIndex];

                    // An index outside the actual point count leaves the solver's coordinates
                    // unchanged.
                    if (0 <= iPointIndex && iPointIndex < liteLineSeries.m_iActualPointCount) {
                        if(solveResult.SolveStatus != 0) {
                            liteLineSeries.TryGetPoint(iPointIndex, ref iFrameIndex, ref iFrameSampleCount, out point);
                        }

                        // Offset is added to Y before mapping, and the span collapses to one
                        // point.
                        solveResult.CoordTop = solveResult.CoordBottom = liteLineSeries.m_axisY.ValueToCoord(point.Y + liteLineSeries.m_dOffset, false);
                        solveResult.PointCount = 1;

                        double dValueX = point.X;
                        double dDeltaX = Math.Abs(dCursorValueX - dValueX);
                        if (bNearestFound == false || dDeltaX < dNearestDeltaX) {
                            bNearestFound = true;
                            dNearestValueX = dValueX;
                            dNearestDeltaX = dDeltaX; //	value's nearest distance to the mouse
                        }
                    }
                }

                // Without snapping, a solve that found exactly one point is passed as
                // bValuesAreCoordinates, and the Y computed below then positions the hair cross.
                // With snapping, fCoordX takes the snapped pixel X instead.
                bool bOverridePoints = false;

                if(cursor.m_bSnapToPoints) {
                    if(isDigitalSeries) {
                        fCoordX = digitalSolveResult.NearestX;
                    }
                    else {
                        fCoordX = solveResult.NearestX;
                    }
                }
                else {
                    if (isDigitalSeries) {
                        if (digitalSolveResult.PointCount == 1L) {
                            bOverridePoints = true;
                        }
                    }
                    else {
                        if (solveResult.PointCount == 1) {
                            bOverridePoints = true;
                        }
                    }
                }

                // Top and bottom come from whichever result matches the series kind.
                float fCoordTop;
                float fCoordBottom;

                if (isDigitalSeries) {
                    fCoordTop = digitalSolveResult.CoordTop;
                    fCoordBottom = digitalSolveResult.CoordBottom;
                }
                else {
                    fCoordTop = solveResult.CoordTop;
                    fCoordBottom = solveResult.CoordBottom;
                }

                // fCoordX is passed by ref and may change. The returned Y is always used for
                // PointTracking, and for the hair cross only when bOverridePoints is set.
                int yInnerCoord = series.CalculateYCoordinate(ref fCoordX, isDigitalSeries, solveResult,
                    digitalSolveResult, /*bValuesAreCoordinates=*/bOverridePoints, dMinX, dMaxX, null);
                
                // The hair cross is a horizontal band whose thickness is chosen in priority order:
                // tracked Y range, then thin, then the cursor's line width.
                if (cursor.m_enumStyle == CursorStyle.HairCrossTracking) {
                    float fLineInnerWidth = 1.0f;
                    // With top 100 and bottom 110 the band starts centred at 105.
                    float yInnerCoordinate = (fCoordTop + fCoordBottom) / 2; // centered vertically

                    if (bOverridePoints) {
                        yInnerCoordinate = yInnerCoord;
                    }

                    // The band covers the tracked span from top to bottom. If top equals bottom
                    // the width is 0, so it is raised to 1 pixel to stay visible.
                    if(cursor.m_bIndicateTrackYRange) {
                        fLineInnerWidth = fCoordBottom - fCoordTop;

                        if(bOverridePoints) {
                            yInnerCoordinate = yInnerCoord;
                        }
                        else {
    					    yInnerCoordinate = fCoordTop;
                        }

					    if(fLineInnerWidth < 1.0f) { 
						    fLineInnerWidth = 1f;
					    }
                    }
                    else if(cursor.m_bThinHairCross) {
                        fLineInnerWidth = 1.0f;
                    }
                    else {
                        // The line width is centred on the Y. With width 3 and Y 80, the band
                        // starts at 78.5 with height 3.
                        fLineInnerWidth = (float)cursor.m_lineStyle.m_dWidth;
                        if(bOverridePoints) {
                            yInnerCoordinate = yInnerCoord - fLineInnerWidth / 2;
                        }
                        else {
    					    yInnerCoordinate = fCoordTop - fLineInnerWidth / 2;
                        }
                    }

                    // The band runs from the left margin across the client width minus both
                    // margins, so it spans only the plot area.
                    RectangleRD rect = new RectangleRD(this.m_viewXY.m_iMarginLeft,
					                                      yInnerCoordinate,
					                                      (float)this.m_iClientSizeW - this.m_viewXY.m_iMarginLeft - this.m_viewXY.m_iMarginRight,
					                                      fLineInnerWidth);

                    ColorRD rgbColor;
                    // Colour mixing blends the cursor line colour with the series colour through
                    // CalculateGradient with 40; otherwise the plain line colour is used.
                    if (cursor.m_bHairCrossColorMixing) {
                        rgbColor = cursor.m_lineStyle.m_color.CalculateGradient(seriesColor, 40);
                    }
                    else {
                        rgbColor = cursor.m_lineStyle.m_color;
                    }
                    if (bDrawToRenderingEngine) {
                        this.m_rd.DrawRect(rect, rgbColor);
                    }
                    else {
                        this.m_rdGDI.FillRectangle(rect, rgbColor);
                    }
                }
                else if (cursor.m_enumStyle == CursorStyle.PointTracking) {
                    // PointTracking only queues the point, with X truncated to int, for the caller
                    // to draw.
                    listTrackPoints.Add(new PointInt((int)fCoordX, yInnerCoord));
                }
            }
            else {
                // Without snapping, the solver's values are always treated as coordinates.
                int yCoord = series.CalculateYCoordinate(ref fCoordX, isDigitalSeries, solveResult,
                    digitalSolveResult, /*bValuesAreCoordinates=*/true, dMinX, dMaxX, null);

                // int.MinValue means no Y was found, so nothing is drawn or queued for this
                // series.
                if (yCoord == int.MinValue) {
                    return;
                }

                if (cursor.m_enumStyle == CursorStyle.HairCrossTracking) {
                    float fLineWidth = 1.0f;
                    float yCoordinate = yCoord;

                    if(cursor.m_bIndicateTrackYRange) {
                        // The band spans the solver's top to bottom, with height at least 1 pixel;
                        // unlike the snapped path, it is not centred.
                        fLineWidth = isDigitalSeries ? digitalSolveResult.CoordBottom - digitalSolveResult.CoordTop : solveResult.CoordBottom - solveResult.CoordTop;
                        yCoordinate = isDigitalSeries ? digitalSolveResult.CoordTop : solveResult.CoordTop;

                        if(fLineWidth < 1.0f) {
                            fLineWidth = 1f;
                        }
                    }
                    else if(cursor.m_bThinHairCross) {
                        fLineWidth = 1.0f;
                    }
                    else {
                        fLineWidth = (float)cursor.m_lineStyle.m_dWidth;
                        // For example, width 2 at Y 50 places the band at 49, centred on the line.
                        yCoordinate = yCoord - fLineWidth / 2;
                    }

                    RectangleRD rect = new RectangleRD(this.m_viewXY.m_iMarginLeft,
                                                          yCoordinate,
                                                          (float)this.m_iClientSizeW - this.m_viewXY.m_iMarginLeft - this.m_viewXY.m_iMarginRight,
                                                          fLineWidth);

                    ColorRD rgbColor;
                    if (cursor.m_bHairCrossColorMixing) {
                        rgbColor = cursor.m_lineStyle.m_color.CalculateGradient(seriesColor, 40);
                    }
                    else {
                        rgbColor = cursor.m_lineStyle.m_color;
                    }
                    if (bDrawToRenderingEngine) {
                        this.m_rd.DrawRect(rect, rgbColor);
                    }
                    else {
                        this.m_rdGDI.FillRectangle(rect, rgbColor);
                    }
                }
                else if (cursor.m_enumStyle == CursorStyle.PointTracking) {
                    listTrackPoints.Add(new PointInt((int)fCoordX, yCoord));
                }
            }
        }

        /// <summary>
        /// Gathers visible high-low series and then area series bound to axisX, in that order, and
        /// hands them with the index, position and side to ProcessHighLowSeriesList. It does
        /// nothing without a renderer, for iSide other than 0 or 1, or when no series match.
        /// </summary>
        private void ComposeHighLowSeriesDrawData(AxisX axisX, double dMinX, double dMaxX, int iSide, double dPosition, int iIndex) {
            if (m_rd == null) {
                return;
            }
            if (iSide < 0 || iSide > 1) {
                return;
            }
            // A fresh list is built on every call, so the selection always reflects current
            // visibility.
            IList<HighLowSeriesBase> hlList = new System.Collections.Generic.List<HighLowSeriesBase>();

            int iSeriesCount = this.m_viewXY.m_listHighLowSeries.Count;
            for (int i = 0; i < iSeriesCount; i++) {
                HighLowSeries highLowSeries = this.m_viewXY.m_listHighLowSeries[i];
                if (highLowSeries.m_axisX == axisX && highLowSeries.m_bVisible) {   //which axis plotter does it draw to
                    hlList.Add(highLowSeries);
                }
            }

            iSeriesCount = this.m_viewXY.m_listAreaSeries.Count;
            for (int i = 0; i < iSeriesCount; i++) {
                AreaSeries areaSeries = this.m_viewXY.m_listAreaSeries[i];
                if (areaSeries.m_axisX == axisX && areaSeries.m_bVisible) {
                    hlList.Add(areaSeries);
                }
            }

            if (0 < hlList.Count) {
                this.ProcessHighLowSeriesList(hlList, iIndex, dPosition, iSide, dMinX, dMaxX);
            }
        }

        /// <summary>
        /// Like ComposeHighLowSeriesDrawData, but it takes the series list from the view and passes it to amxyg.
        /// </summary>
        private void DrawHighLowSeries(AxisX axisX, double dMinX, double dMaxX, int iSide, double dPosition, int iIndex) {
            if (m_rd == null) {
                return;
            }
            if (iSide < 0 || iSide > 1) {
                return;
            }
            // The view supplies the list for this axis; the renderer and side guards are the same
            // as in ComposeHighLowSeriesDrawData.
            IList<HighLowSeriesBase> hlList = m_viewXY.GetHighLowSeriesOfAxisX(axisX);

            if (0 < hlList.Count) {
                this.DrawHighLowSeriesList(hlList, iSide, axisX, dMinX, dMaxX, false, iIndex);
            }
        }

        /// <summary>
        /// Fills the plot background for one high-low series between its two limit pixels, fTop and
        /// fBottom. Axis reversal XOR bLess selects m_fillReverse or m_fill. For example, a
        /// reversed axis with bLess true gives false and uses m_fill. Blink highlighting adds a
        /// solid overlay.
        /// </summary>
        private void FillHighLowSeries(HighLowSeriesBase series, bool bLess) {
            float fTop = series.mtzyz;
            float fBottom = series.mtzyy;
            // The plot rectangle edges are truncated to whole pixels for the limit rectangles
            // below.
            int iLeft = (int)this.m_viewXY.m_drawRoundGraphRect.Left;
            int iTop = (int)this.m_viewXY.m_drawRoundGraphRect.Top;
            int iRight = (int)this.m_viewXY.m_drawRoundGraphRect.Right;
            int iBottom = (int)this.m_viewXY.m_drawRoundGraphRect.Bottom;

            ColorRD rgbCurrentColor = series.m_colorSimpleHighlight;

            // The highlight result is stored in m_bLastTranslation after the colour choice.
            bool bBlink = series.IsHighlighted();

            // In Blink mode each paint increments m_iActiveEffectCount and uses the stored color amwyg. Other
            // highlight modes keep the series color anceo.
            if(bBlink) { //highlight found
                if(series.m_mouseHighlight == Highlight.Blink) {
                    // Each blinking paint adds one to m_iActiveEffectCount.
                    this.m_iActiveEffectCount++; //blink count start
                    rgbCurrentColor = this.m_colorFillBlinkOnHighLowSeries;//current color saved
                }
                else {
                    rgbCurrentColor = series.m_colorSimpleHighlight;
                }
            }

            series.m_bLastTranslation = bBlink;

            // The band is built from the smaller pixel value, whatever the order. With top 120 and
            // bottom 80, it starts at 80 with height 40.
            float fTopmostPoint    = (fTop < fBottom) ? fTop : fBottom;
            float fPointsDeltaAbs = Math.Abs(fTop - fBottom);

            // With limits, only the band between the two values is filled; without them, the whole
            // plot rectangle is.
            if (series.m_bUseLimits) { 
                RectangleRD rect = new RectangleRD((float)iLeft, fTopmostPoint, (int)(iRight - iLeft), (float)fPointsDeltaAbs);

                if (series.m_axisY.m_bReversed ^ bLess) {
                    FillRectangleClipped(rect, series.m_fillReverse, false,//visRangeChanged
                          this.m_viewXY.m_drawRoundGraphRectInside);
                }
                else {
                    FillRectangleClipped(rect, series.m_fill, false,//visRangeChanged
                          this.m_viewXY.m_drawRoundGraphRectInside);
                }

                if(bBlink) {
                    // A temporary solid Fill carries the highlight colour and is disposed right
                    // after drawing.
                    Fill tmpliteFillOverride = new Fill(null);
                    tmpliteFillOverride.m_color = rgbCurrentColor;
                    tmpliteFillOverride.m_enumStyle = RectFillStyle.ColorOnly;
                    tmpliteFillOverride.m_enumGradientFillType = GradientFill.Solid;

                    FillRectangleClipped(this.m_viewXY.m_drawRoundGraphRect, tmpliteFillOverride, false,//visRangeChanged
                          RectangleRD.Empty);

                    tmpliteFillOverride.Dispose();
                }

                // Reversal swaps where the exceed and deceed colours go. For example, with plot
                // top 10, bottom 210, fTop 60 and fBottom 150 on a normal axis, exceed starts at
                // 10 with height 140, and deceed starts at 60 with height 151.
                if(series.m_axisY.m_bReversed) {//Redraw limit rectangles!
                    m_rd.DrawRect(
                        new RectangleRD(
                            iLeft,
                            (float)fBottom,
                            (float)(iRight - iLeft),
                            (float)(iBottom - fBottom) + 1),
                        series.m_colorExceed);

                    //top limit rectangle
                    m_rd.DrawRect(new RectangleRD((float)iLeft, (float)iTop, (float)(iRight - iLeft), (float)(fTop - iTop + 0.5f)), series.m_colorDeceed);
                }
                else {
                    //top limit rectangle
                    m_rd.DrawRect(
                        new RectangleRD(
                            iLeft,
                            iTop,
                            (float)(iRight - iLeft), 
                            (float)(fBottom - iTop)),
                        series.m_colorExceed); 

                    //bottom limit rectangle
                    m_rd.DrawRect(
                        new RectangleRD(
                            iLeft, 
                            (float)fTop,
                            (float)(iRight - iLeft), 
                            (float)(iBottom - fTop) + 1), 
                        series.m_colorDeceed); 
                }
            }
            else {
                // Without limits the fill covers the full plot rectangle, clipped to the inner
                // graph rectangle.
                RectangleRD rect = new RectangleRD((float)iLeft, (float)iTop, (int)(iRight - iLeft), (int)(iBottom - iTop));

                if (series.m_axisY.m_bReversed ^ bLess) {
                    FillRectangleClipped(rect, series.m_fillReverse, false,//visRangeChanged
                          this.m_viewXY.m_drawRoundGraphRectInside);
                }
                else {
                    FillRectangleClipped(rect, series.m_fill, false,//visRangeChanged
                          this.m_viewXY.m_drawRoundGraphRectInside);
                }
            }

            // After either branch a blinking series gets a solid overlay clipped to the inner
            // graph rectangle.
            if (bBlink) {
                Fill tmpliteFillOverride = new Fill(null);
                tmpliteFillOverride.m_color = rgbCurrentColor;
                tmpliteFillOverride.m_enumStyle = RectFillStyle.ColorOnly;
                tmpliteFillOverride.m_enumGradientFillType = GradientFill.Solid;

                FillRectangleClipped(this.m_viewXY.m_drawRoundGraphRect, tmpliteFillOverride, false,//visRangeChanged
                      this.m_viewXY.m_drawRoundGraphRectInside);

                tmpliteFillOverride.Dispose();
            }
        }

        /// <summary>
        /// Both ends are inclusive. For a width of 800, x = 800 counts as over and x = 801 does
        /// not; negative coordinates never do.
        /// </summary>
        public bool IsPositionOver(int x, int y) {
            return x >= 0 && x <= this.m_iClientSizeW && y >= 0 && y <= this.m_iClientSizeH;
        }
        #endregion
    }
}
