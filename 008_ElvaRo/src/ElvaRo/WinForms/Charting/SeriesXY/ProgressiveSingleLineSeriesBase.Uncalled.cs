// ProgressiveSingleLineSeriesBase: the first-commit bodies of SolveYCoordAtXCoord, SolveFromMappingBlock, CheckIfSolvedPointsAreDuringShadowing,
// SolveFromCoordBlock and SkipToValidPointForSolveResult, moved verbatim from ProgressiveSingleLineSeriesBase.cs (they read MappingBlock, m_coords,
// m_axisCoords, m_arrayListAccess, AxisX.SolveSegment/IsReversed and others declared nowhere); the class runs 016's same methods in their place.
// Kept out of the build; the README lists this file.
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
namespace ElvaRo.WinForms.Charting.SeriesXY
{
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.WinForms.Charting.Axes;
    using ElvaRo.WinForms.Charting.DataCursor;
    using ElvaRo.WinForms.Charting.Views.ViewXY;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    public abstract partial class ProgressiveSingleLineSeriesBase
    {
        public LineSeriesCoordinateSolveResult SolveYCoordAtXCoord(float x, bool useDIP = false)
        {
            int axisIndex = -1;
            if (m_axisX == null)
            {
                return new LineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
            }
            if (useDIP)
                x = DpiHelper.DipToPx(x, true);

            bool isXAxisReversed = this.m_axisX.m_bReversed;

            int minIndexForXBottom = -1;
            // The lock keeps the cached blocks from being rebuilt by a paint while they are read.
            lock (m_arrayListAccess)
            {
                /// find the axis which contains the value of pixel x
                int iSegmentAxisNum = m_axisX.SolveSegment(x);
                if (iSegmentAxisNum < 0)
                {
                    LineSeriesCoordinateSolveResult result = new LineSeriesCoordinateSolveResult();
                    result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
                    return result;
                }

                // Segment 1 only marks that a newer block spans x. The block index stays -1, so
                // SolveFromMappingBlock searches every block in m_axisCoords.
                if (iSegmentAxisNum == 1)/// Solve from newer source data points list...
                {
                    foreach (MappingBlock<MappingPoint> sb in this.m_axisCoords)
                    {
                        if (sb != null && (sb.m_dBeginPixel <= x) && (x <= sb.m_dEndPixel))
                        {
                            axisIndex = 1;
                            break;
                        }
                    }
                }

                // This runs only for segment 0. A segment-1 x with no spanning block leaves
                // axisIndex at -1 and returns NoPointsFound.
                if ((axisIndex == -1) && iSegmentAxisNum == 0)/// Solve from older source data points list...
                {
                    bool isAxisReversed = this.m_axisX.IsReversed(0);
                    float closestDistance = float.MaxValue;

                    for (int yAxisNum = 0; yAxisNum < m_coords.Count; yAxisNum++)
                    {
                        MappingBlock<MappingPoint> block = m_coords[yAxisNum];
                        if (block == null || block.pointCoords.Length == 0)
                        {
                            continue;
                        }

                        float XTop = block.pointCoords[0].X;
                        float XBottom = block.pointCoords[block.pointCoords.Length - 1].X;

                        if (isAxisReversed)
                        {
                            XTop = block.m_dBeginPixel;
                            XBottom = block.m_dEndPixel;
                            if ((block.m_dBeginPixel <= x) && (x <= block.m_dEndPixel))
                            {
                                axisIndex = 0;
                                minIndexForXBottom = yAxisNum;
                                break;
                            }
                        }
                        else
                        {
                            int ind = 0;
                            XTop = block.pointCoords[ind].X;
                            // Leading and trailing points with an invalid X are skipped to find
                            // the real pixel extent. If every point but the last is invalid,
                            // XBottom becomes NaN and the range test fails.
                            while (ChartTools.IsNaN(XTop) && ind < block.pointCoords.Length - 1)
                            {
                                ind++;
                                XTop = block.pointCoords[ind].X;
                            }
                            if (ind < block.pointCoords.Length - 1)
                            {
                                ind = block.pointCoords.Length - 1;
                                XBottom = block.pointCoords[ind].X;
                                while (ChartTools.IsNaN(XBottom) && 0 < ind)
                                {
                                    ind--;
                                    XBottom = block.pointCoords[ind].X;
                                }
                            }
                            else
                                XBottom = float.NaN;

                            // On a reversed axis the range test is widened by half a pixel each
                            // way, so an x that rounds just outside the block's end pixels still
                            // matches.
                            float offs = isXAxisReversed ? 0.5f : 0.0f;
                            if (Math.Min(XTop, XBottom) <= x + offs && x - offs <= Math.Max(XTop, XBottom))
                            {
                                axisIndex = 0;
                                minIndexForXBottom = yAxisNum;
                                break;// closest to my x
                            }
                        }

                        // A block that does not contain x is still a candidate. The one whose
                        // nearest end is closest to x is remembered, so x in a gap between blocks
                        // still resolves. If either end is NaN the distance is NaN, the comparison
                        // is false, and the block is never chosen.
                        float distance = Math.Abs(XTop - x);
                        float distance2 = Math.Abs(XBottom - x);

                        if (distance2 < distance)
                            distance = distance2;

                        //  means that this mapping block is closer to given x than any other found before, so we assign it to solved mapping block var:
                        if (distance < closestDistance)
                        {
                            closestDistance = distance;
                            axisIndex = 0;
                            minIndexForXBottom = yAxisNum;
                        }
                    }
                }
            }

            if (axisIndex == -1)/// If at this point we do not have an axis yet we probably don't mapping block...
            {
                LineSeriesCoordinateSolveResult result = new LineSeriesCoordinateSolveResult();
                result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
                return result;
            }
            /// Solve from mapping block...
            LineSeriesCoordinateSolveResult res2 = this.SolveFromMappingBlock(x, axisIndex, minIndexForXBottom);
            return res2;
        }

        internal LineSeriesCoordinateSolveResult SolveFromMappingBlock(float xCoord, int axisIndex, int blockIndex = -1)
        {
            PointLineSeriesBase pointlineSeriesBase = this;
            LineSeriesCoordinateSolveResult coordReturn = new LineSeriesCoordinateSolveResult();

            coordReturn.CoordTop = 0f;
            coordReturn.CoordBottom = 0f;
            coordReturn.NearestX = 0f;
            coordReturn.SolveStatus = LineSeriesSolveStatus.NoPointsFound;

            // An empty series has no drawn blocks, so NoPointsFound is returned before the lock is
            // taken.
            if (this.m_nSeriesPointCount < 1)
            {
                return coordReturn;
            }
            lock (m_arrayListAccess)
            {
                List<MappingBlock<MappingPoint>> blocks = null;
                if (axisIndex == 1)
                    blocks = m_axisCoords; ///get coords from result of last paint
                else
                    blocks = m_coords; ///get coords from result of last paint

                if (blocks != null)
                {
                    LineSeriesCoordinateSolveResult resultVar = new LineSeriesCoordinateSolveResult();

                    float closestDistance = (float)Int32.MaxValue;

                    // With no block index given, every block whose pixel span holds xCoord is
                    // solved, and the nearest result across them is kept.
                    if (blockIndex < 0)
                    {
                        PointLineSeries pointLineSeries = pointlineSeriesBase as PointLineSeries;

                        SampleDataSeries sampleDataSeries = null;
                        if (pointLineSeries == null)
                            sampleDataSeries = pointlineSeriesBase as SampleDataSeries;

                        foreach (MappingBlock<MappingPoint> wholeBlocks in blocks)
                        {
                            if (xCoord < wholeBlocks.m_dBeginPixel || wholeBlocks.m_dEndPixel < xCoord)
                                continue;

                            LineSeriesCoordinateSolveResult resultInBlock = SolveFromCoordBlock(xCoord, wholeBlocks.pointCoords);
                            if (resultInBlock.SolveStatus == LineSeriesSolveStatus.OK && Math.Abs(xCoord - resultInBlock.NearestX) < closestDistance)
                            {
                                /*
                                 *  continue means that scaleBreak is not visible in this x coord
                                 */
                                if (m_axisX.IsReversed(axisIndex))
                                {
                                    double XPower = double.MinValue;

                                    if (pointLineSeries != null)
                                    {
                                        if (pointLineSeries.m_pointsType == PointsType.XY)
                                            XPower = pointLineSeries.m_points[resultInBlock.MinIndex].X;
                                        else
                                            XPower = pointLineSeries.m_pointsWithErrors[resultInBlock.MinIndex].X;
                                    }
                                    else if (sampleDataSeries != null)
                                    {
                                        XPower = sampleDataSeries.m_dFirstSampleTimeStamp +
                                            resultInBlock.MinIndex / sampleDataSeries.m_dSamplingFrequency;
                                    }

                                    bool inBreak = false;
                                    if (pointLineSeries != null || sampleDataSeries != null)
                                    {
                                        foreach (ScaleBreak sb in m_axisX.m_aScaleBreaks)
                                        {
                                            if (sb.m_dBegin < XPower && XPower < sb.m_dEnd)
                                            {
                                                inBreak = true;
                                                break;
                                            }
                                        }
                                    }
                                    if (inBreak)
                                        continue;
                                }

                                resultVar = resultInBlock;
                                closestDistance = Math.Abs(xCoord - resultInBlock.NearestX);
                            }
                        }
                    }
                    else
                    {
                        bool isAxisReversed = m_axisX.m_bReversed;
                        // On a reversed axis the block's first and last points swap roles, so XTop
                        // <= XBottom holds for the range test.
                        float XTop = isAxisReversed ? blocks[blockIndex].pointCoords[blocks[blockIndex].pointCoords.Length - 1].X :
                            blocks[blockIndex].pointCoords[0].X;
                        float XBottom = isAxisReversed ? blocks[blockIndex].pointCoords[0].X :
                            blocks[blockIndex].pointCoords[blocks[blockIndex].pointCoords.Length - 1].X;

                        float offs = isAxisReversed ? 0.5f : 0;
                        if (XTop <= xCoord + offs && xCoord - offs <= XBottom)/// If my X is inside the range of this block  
                        {
                            LineSeriesCoordinateSolveResult resultInBlock =
                                SolveFromCoordBlock((float)xCoord, blocks[blockIndex].pointCoords);

                            if (resultInBlock.SolveStatus == LineSeriesSolveStatus.OK && Math.Abs(xCoord - resultInBlock.NearestX) < closestDistance)
                            {
                                resultVar = CheckIfSolvedPointsAreDuringShadowing(xCoord, resultInBlock);
                                closestDistance = Math.Abs(xCoord - resultInBlock.NearestX);
                            }
                        }
                    }
                    // The distance stays at Int32.MaxValue only when nothing was accepted; then
                    // the NoPointsFound default is returned.
                    if (closestDistance < Int32.MaxValue)
                        return resultVar;
                }
            }

            return coordReturn;
        }

        private LineSeriesCoordinateSolveResult CheckIfSolvedPointsAreDuringShadowing(float xCoord, LineSeriesCoordinateSolveResult resultIn)
        {
            // PointCount above 1 means the entry stands for several source points drawn in one
            // pixel column. It is reduced to a single point: the group's first or last point,
            // whichever is nearer to xCoord.
            if (resultIn.PointCount == 1)//no shadowing
                return resultIn;

            PointDouble2D top = GetPointOrderedXY(resultIn.MinIndex);
            PointDouble2D bottom = GetPointOrderedXY(resultIn.MinIndex + resultIn.PointCount - 1);

            float xTop = m_axisX.ValueToCoordNonDPI(top.X);
            float xBottom = m_axisX.ValueToCoordNonDPI(bottom.X);

            resultIn.PointCount = 1;/// disable shadowing

            float yCoord = 0;
            // The two end points share a data X, so the pixel distance cannot choose between them.
            // The side of xCoord relative to xTop does, with the test flipped on a reversed axis.
            if (top.X != bottom.X)
            {
                if (Math.Abs(xTop - xCoord) <= Math.Abs(xBottom - xCoord))
                {
                    resultIn.NearestX = xTop;
                    resultIn.CoordBottom = yCoord = m_axisY.ValueToCoordNonDPI(top.Y);
                    resultIn.CoordTop = yCoord;
                }
                else
                {
                    resultIn.NearestX = xBottom;
                    resultIn.CoordBottom = yCoord = m_axisY.ValueToCoordNonDPI(bottom.Y);
                    resultIn.CoordTop = yCoord;
                }
            }
            else
            {
                if (m_axisX.m_bReversed)
                {
                    if (xTop <= xCoord)
                    { resultIn.CoordBottom = yCoord = m_axisY.ValueToCoordNonDPI(top.Y); resultIn.CoordTop = yCoord; }
                    else
                    { resultIn.CoordBottom = yCoord = m_axisY.ValueToCoordNonDPI(bottom.Y); resultIn.CoordTop = yCoord; }
                }
                else
                {
                    if (xCoord <= xTop)
                    { resultIn.CoordBottom = yCoord = m_axisY.ValueToCoordNonDPI(top.Y); resultIn.CoordTop = yCoord; }
                    else
                    { resultIn.CoordBottom = yCoord = m_axisY.ValueToCoordNonDPI(bottom.Y); resultIn.CoordTop = yCoord; }
                }
            }
            return resultIn;
        }

        private LineSeriesCoordinateSolveResult SolveFromCoordBlock(float xCoord, MappingPoint[] blockVar)
        {
            LineSeriesCoordinateSolveResult coordReturn = new LineSeriesCoordinateSolveResult();

            coordReturn.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
            if (blockVar == null || blockVar.Length < 1 || m_axisX == null)
            {
                return coordReturn;
            }
            // With one or two points there is nothing to search, so the nearer point is taken
            // directly. On a tie the first point wins.
            if (blockVar.Length == 1)
            {
                MappingPoint pP = blockVar[0];

                coordReturn.NearestX = pP.X;
                coordReturn.CoordTop = pP.Y;
                coordReturn.CoordBottom = blockVar[0].YTop;
                coordReturn.MinIndex = blockVar[0].segmentIndex;
                coordReturn.PointCount = (int)blockVar[0].PointCount;
                coordReturn.SolveStatus = LineSeriesSolveStatus.OK;
                return coordReturn;
            }
            if (blockVar.Length == 2)
            {
                MappingPoint pp1 = blockVar[0];
                MappingPoint pp2 = blockVar[1];

                if (Math.Abs(pp1.X - xCoord) <= Math.Abs(pp2.X - xCoord))
                {
                    coordReturn.NearestX = pp1.X;
                    coordReturn.CoordTop = pp1.Y;
                    coordReturn.CoordBottom = blockVar[0].YTop;
                    coordReturn.MinIndex = blockVar[0].segmentIndex;
                    coordReturn.PointCount = (int)blockVar[0].PointCount;
                    coordReturn.SolveStatus = LineSeriesSolveStatus.OK;
                }
                else
                {
                    coordReturn.NearestX = pp2.X;
                    coordReturn.CoordTop = pp2.Y;
                    coordReturn.CoordBottom = blockVar[1].YTop;
                    coordReturn.MinIndex = blockVar[1].segmentIndex;
                    coordReturn.PointCount = (int)blockVar[1].PointCount;
                    coordReturn.SolveStatus = LineSeriesSolveStatus.OK;
                }
                return coordReturn;
            }

            // Int32.MaxValue acts as "no distance yet"; any real pixel distance is smaller.
            double nextXAxisClosestDistance = Int32.MaxValue;

            int start = 0;
            int blocksForMyXMaxIndex = blockVar.Length - 1;

            /// Binary search of coords
            while (true)
            {
                /// find the mid index
                int indexMid = (start + blocksForMyXMaxIndex) / 2;

                /// current pixel value
                MappingPoint pointPixel = blockVar[indexMid];
                if (ChartTools.IsNaN(pointPixel.X))
                {
                    if (SkipToValidPointForSolveResult(xCoord, blockVar, ref start, ref blocksForMyXMaxIndex, m_axisX.m_bReversed))
                        continue;
                    else
                    {
                        if (indexMid != start)
                        {
                            indexMid = start;
                            pointPixel = blockVar[indexMid];
                        }
                    }
                }

                /// first point has the closest value
                if (indexMid == start)
                {
                    if (Math.Abs(pointPixel.X - xCoord) < Math.Abs(coordReturn.NearestX - xCoord))
                    {
                        coordReturn.NearestX = pointPixel.X;
                        coordReturn.CoordTop = pointPixel.Y;
                        coordReturn.CoordBottom = pointPixel.YTop;
                        coordReturn.MinIndex = pointPixel.segmentIndex;
                        coordReturn.PointCount = (int)pointPixel.PointCount;
                    }

                    if (Math.Abs(blockVar[blocksForMyXMaxIndex].X - xCoord) < Math.Abs(coordReturn.NearestX - xCoord))
                    {
                        pointPixel = blockVar[blocksForMyXMaxIndex];
                        coordReturn.NearestX = pointPixel.X;
                        coordReturn.CoordTop = pointPixel.Y;
                        coordReturn.CoordBottom = pointPixel.YTop;
                        coordReturn.MinIndex = pointPixel.segmentIndex;
                        coordReturn.PointCount = (int)pointPixel.PointCount;
                    }
                    coordReturn.SolveStatus = LineSeriesSolveStatus.OK;
                    return coordReturn;
                }

                // Only entries that carry points narrow the range. Empty entries go to
                // SkipToValidPointForSolveResult, and the loop ends when that can move neither
                // bound.
                if (pointPixel.PointCount > 0)
                {
                    //This is a whole mapping block - Solve based on minimum distance
                    double distance;
                    if (pointPixel.X < xCoord)
                    {
                        distance = xCoord - pointPixel.X;
                        // On a reversed axis pixel X falls as the index rises, so the half kept
                        // for a point left of xCoord is the lower-index half.
                        if (m_axisX.m_bReversed)
                            blocksForMyXMaxIndex = indexMid;
                        else
                            start = indexMid;
                    }
                    else if (xCoord < pointPixel.X)
                    {
                        distance = pointPixel.X - xCoord;
                        if (m_axisX.m_bReversed)
                            start = indexMid;
                        else
                            blocksForMyXMaxIndex = indexMid;
                    }
                    else
                    {
                        coordReturn.NearestX = pointPixel.X;
                        coordReturn.CoordTop = pointPixel.Y;
                        coordReturn.CoordBottom = pointPixel.YTop;
                        coordReturn.MinIndex = pointPixel.segmentIndex;
                        coordReturn.PointCount = (int)pointPixel.PointCount;
                        coordReturn.SolveStatus = LineSeriesSolveStatus.OK;
                        return coordReturn;
                    }
                    if (distance < nextXAxisClosestDistance)
                    {
                        nextXAxisClosestDistance = distance;
                        coordReturn.NearestX = pointPixel.X;
                        coordReturn.CoordTop = pointPixel.Y;
                        coordReturn.CoordBottom = pointPixel.YTop;
                        coordReturn.MinIndex = pointPixel.segmentIndex;
                        coordReturn.PointCount = (int)pointPixel.PointCount;
                    }

                }
                else
                {
                    if (!SkipToValidPointForSolveResult(xCoord, blockVar, ref start, ref blocksForMyXMaxIndex, m_axisX.m_bReversed))
                        break;
                }
            }

            return coordReturn;

        }

        private static bool SkipToValidPointForSolveResult(float xCoord, MappingPoint[] blockVar,
            ref int start, ref int max, bool reversed)
        {
            /* Look if there is a multi pointblock half */
            int noCheckStart = start;
            // Advance start past entries with no points or an invalid X. The first valid entry is
            // stepped over once so that the scan reaches the next valid point beyond it.
            while (start < max)
            {
                if (blockVar[start].PointCount == 0 || ChartTools.IsNaN(blockVar[start].X))
                    start++;
                else
                {
                    if (start != noCheckStart)
                        break;

                    start++;
                }
            }

            // Reset start unless it landed on a valid point that does not lie past xCoord in the
            // axis direction, so the search never skips over the target.
            if (ChartTools.IsNaN(blockVar[start].X) || (blockVar[start].X < xCoord && reversed) || (xCoord < blockVar[start].X && !reversed))
                start = noCheckStart;

            if (start != noCheckStart)
                return true;

            int noCheckMax = max;
            // This runs only when start did not move: max is moved inward by the same rule, from
            // the other end.
            while (start < max)
            {
                if (blockVar[max].PointCount == 0 || ChartTools.IsNaN(blockVar[max].X))
                    max--;
                else
                {
                    if (max != noCheckMax)
                        break;
                    max--;
                }
            }

            // Reset max unless it landed on a valid point that does not lie before xCoord in the
            // axis direction; the mirror of the check made on start.
            if (ChartTools.IsNaN(blockVar[max].X) || (xCoord < blockVar[max].X && reversed) || (blockVar[max].X < xCoord && !reversed))
                max = noCheckMax;
           
            // True means a bound moved and the binary search can retry; false tells the caller no
            // valid point remains to narrow on.
            return start != noCheckStart || max != noCheckMax;
        }

    }
}
