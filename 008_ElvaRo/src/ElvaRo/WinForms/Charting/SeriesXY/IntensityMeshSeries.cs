using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.DataCursor;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows;
using System;

namespace ElvaRo.WinForms.Charting.SeriesXY
{
    public class IntensityMeshSeries
        : IntensitySeriesBase
        , IDataCursor<PointDouble2D>
    {
        #region Public constructors
        /// <summary>
        /// Parameterless constructor for XAML and serialization; the axes and owner are left unset
        /// until the series is attached.
        /// </summary>
        public IntensityMeshSeries()
        {
            Construct();
        }

        public IntensityMeshSeries(ViewXY owner, AxisX axisX, AxisY axisY)
            : base( owner)
        {
            // Axes must be assigned before UpdateAxisIndexes, which resolves them against the
            // owner view.
            m_axisY = axisY;
            m_axisX = axisX;
            UpdateAxisIndexes(owner);
            Construct();
        }
        #endregion

        #region Public methods..
        protected override void Dispose(bool disposing)
        {

            base.Dispose( disposing);
        }
        /// <summary>
        /// Sets the default title text and pushes it into the dependency property with
        /// SetCurrentValue, so a binding or local value set later still takes precedence.
        /// </summary>
        protected override void Construct()
        {
            base.Construct();

            m_title.m_strTitleText = "Intensity mesh";

        }



        /// <summary>
        /// Scans every grid point once for the X, Y and Value extremes. Returns false with all
        /// outputs zero when there is no data.
        /// </summary>
        public override bool GetMinimumsAndMaximums(
            out double minX, out double maxX,
            out double minY, out double maxY,
            out double minValue, out double maxValue)
        {
            minX = 0 ;
            maxX = 0 ;
            minY = 0 ;
            maxY = 0 ;
            minValue = 0 ;
            maxValue = 0 ;

            if (m_data == null)
            {
                return false;
            }

            int iSizeX = m_data.GetLength(0);
            int iSizeY = m_data.GetLength(1);

            // Seeds each range inverted so the first point sets both ends. For a grid with zero
            // columns or rows the loop never runs, true is still returned and the outputs stay
            // MaxValue/MinValue.
            minValue = double.MaxValue;
            maxValue = double.MinValue;
            minX = double.MaxValue;
            maxX = double.MinValue;
            minY = double.MaxValue;
            maxY = double.MinValue;

            IntensityPoint p ;
            for (int iRow = 0 ; iRow < iSizeX; iRow++)
                for (int iCol = 0; iCol < iSizeY; iCol++)
                {
                    p = m_data[iRow, iCol] ;
                    if (p.Value > maxValue)
                        maxValue = p.Value;
                    if (p.Value < minValue)
                        minValue = p.Value;
                    if (p.X > maxX)
                        maxX = p.X;
                    if (p.X < minX)
                        minX = p.X;
                    if (p.Y > maxY)
                        maxY = p.Y;
                    if (p.Y < minY)
                        minY = p.Y;
                }


            return true;
        }
        #endregion

        #region Internal methods
        /// <summary>
        /// Maps the public intensity fill style to the renderer's surface fill style. Paletted
        /// becomes PalettedByY, and None or any unlisted value yields None.
        /// </summary>
        internal static ElvaRo.RenderingEngine.RenderingEngineBase.SurfaceFillStyle GetSurfaceMeshFillStyle(IntensitySeriesBase surfaceSeries)
        {
            ElvaRo.RenderingEngine.RenderingEngineBase.SurfaceFillStyle eStyle =
                ElvaRo.RenderingEngine.RenderingEngineBase.SurfaceFillStyle.None;
            switch (surfaceSeries.m_fillStyle)
            {
                case IntensityFillStyle.FromSurfacePoints:
                    eStyle = ElvaRo.RenderingEngine.RenderingEngineBase.SurfaceFillStyle.FromSurfacePoints;
                    break;
                case IntensityFillStyle.Paletted:
                    eStyle = ElvaRo.RenderingEngine.RenderingEngineBase.SurfaceFillStyle.PalettedByY;
                    break;
                case IntensityFillStyle.Toned:
                    eStyle = ElvaRo.RenderingEngine.RenderingEngineBase.SurfaceFillStyle.Toned;
                    break;
                case IntensityFillStyle.None:
                    break;
            }
            return eStyle;
        }

        #endregion

        #region IDataCursor<PointDouble2D> Members
        /// <summary>
        /// Finds the cursor value in one of two modes. Snap mode picks the nearest grid vertex on
        /// screen. Otherwise the value is interpolated inside the triangle under the cursor, or
        /// projected onto the grid's outer edge when the cursor is outside the mesh. Every early
        /// exit returns NaN coordinates and float.MaxValue distance.
        /// </summary>
        PointDouble2D IDataCursor<PointDouble2D>.ycqvk(
            ElvaRo.WinForms.Charting.PointFloat pos, DataCursor.DataCursor cursor, out ElvaRo.WinForms.Charting.PointFloat screenCoordinates, out float closestDistance)
        {
            // The cursor interface takes the public point; the search works in the engine's.
            PointDouble2D value = GetNearestDataPointRD(pos.PointToPointRD(), cursor, out RenderingDefinitions.PointFloat coord, out closestDistance);
            screenCoordinates = coord.PointRDToPoint();
            return value;
        }

        /// <summary>
        /// Barycentric weights of point p in the triangle (x1,y1), (x2,y2), (x3,y3): p = w0*P1 + w1*P2 + w2*P3,
        /// all three non-negative when p lies inside or on the triangle.
        /// </summary>
        private static void CalculateBarycentricWeights(RenderingDefinitions.PointFloat p,
            double x1, double y1, double x2, double y2, double x3, double y3,
            out double w0, out double w1, out double w2)
        {
            double det = (y2 - y3) * (x1 - x3) + (x3 - x2) * (y1 - y3);
            w0 = ((y2 - y3) * (p.X - x3) + (x3 - x2) * (p.Y - y3)) / det;
            w1 = ((y3 - y1) * (p.X - x3) + (x1 - x3) * (p.Y - y3)) / det;
            w2 = 1 - w0 - w1;
        }

        private PointDouble2D GetNearestDataPointRD(
            RenderingDefinitions.PointFloat refPos, DataCursor.DataCursor cursor, out RenderingDefinitions.PointFloat screenCoordinates, out float closestDistance)
        {
            closestDistance = float.MaxValue;
            RenderingDefinitions.PointFloat pointfScreenCoordinates = new RenderingDefinitions.PointFloat(float.NaN, float.NaN);
            PointDouble2D closestValue = new PointDouble2D(double.NaN, double.NaN);

            screenCoordinates = pointfScreenCoordinates;
            if (m_renderingPoints == null || !m_bVisible)
            {
                return closestValue;
            }

            ClipArea iClipArea;
            if (IsPointInClipArea(refPos, out iClipArea))
            {
                return closestValue;
            }

            // A negative sweep page index means the X coordinate lies on no page of the X axis.
            int iOfPage = m_axisX.GetAreaIndexOfCoordF(refPos.X);
            if (iOfPage < 0)
            {
                return closestValue;
            }

            Lcal pgAxisRange;
            if (!TryGetScaleBreakPartInfo(refPos.X, iOfPage, out pgAxisRange))
            {
                return closestValue;
            }

            GetGrapAreaAndLimitPosOnYStackSegmentIfNecessary(pgAxisRange, ref refPos);


            int iCols = m_iSizeX;
            int iRows = m_iSizeY;

            bool bAxisXInverted = m_axisX.m_bReversed;
            bool bAxisYInverted = m_axisY.m_bReversed;

            // Interpolated colour is reported only when not snapping. The cursored indices are
            // reset so that -1 signals that nothing was hit.
            m_bColorInterpolation = ! cursor.m_bSnapToNearestDataPoint ;
            m_iCursoredCol = -1;
            m_iCursoredRow = -1;


            float fClosestDistance = float.MaxValue;
            object objLock = new object();
            if (cursor.m_bSnapToNearestDataPoint)
            {
                // Each worker keeps its own closest (distance, col, row) across the columns it
                // handles. The final step merges them under the lock, so shared fields are written
                // only there.
                Parallel.For(0, iCols, () => new Tuple<float/*fClosestDistance*/, int/*m_iCursoredCol*/, int/*m_iCursoredRow*/>(float.MaxValue, -1, -1),
                (int iCol, System.Threading.Tasks.ParallelLoopState state, Tuple<float, int, int> tupleClosest) =>
                {
                    for (int iRow = 0; iRow < iRows; iRow++)
                    {
                        RenderingDefinitions.PointFloat screenPosition ;
                        screenPosition.X = m_renderingPoints[iCol][iRow].X;
                        screenPosition.Y = m_renderingPoints[iCol][iRow].Y;
                        float fDist = MathRoutines.RelativeDistanceOfPoints(screenPosition, refPos);
                        if (fDist < tupleClosest.Item1)
                        {
                            tupleClosest = new Tuple<float, int, int>(fDist, iCol, iRow);
                        }
                    }
                    return tupleClosest;
                },
                (Tuple<float, int, int> tupleClosest) =>
                {
                    lock (objLock)
                    {
                        // A strict less-than keeps whichever equally close point is merged first.
                        // The merge order across threads is not fixed, so ties are not
                        // deterministic.
                        if (tupleClosest.Item1 < fClosestDistance)
                        {
                            fClosestDistance = tupleClosest.Item1;
                            m_iCursoredCol = tupleClosest.Item2;
                            m_iCursoredRow = tupleClosest.Item3;
                        }
                    }
                }
                );

                // A column of -1 means no point was compared, for example when the grid has no
                // columns.
                if(0 <= m_iCursoredCol)
                {
                    screenCoordinates.X = m_renderingPoints[m_iCursoredCol][m_iCursoredRow].X;
                    screenCoordinates.Y = m_renderingPoints[m_iCursoredCol][m_iCursoredRow].Y;
                    IntensityPoint point = m_data[m_iCursoredCol, m_iCursoredRow];
                    closestValue.m_X = point.X;
                    closestValue.m_Y = point.Y;
                    m_dCursoredValue = point.Value;
                    m_colorCursored = point.Color.ToColorRD();
                }

            }
            else
            {
                RenderingDefinitions.PointFloat scCoord = new RenderingDefinitions.PointFloat(float.NaN, float.NaN);

                Parallel.For(0, iCols, () => new Tuple<int/*m_iCursoredCol*/, int/*m_iCursoredRow*/, RenderingDefinitions.PointFloat/*scCoord*/>(-1, -1, new RenderingDefinitions.PointFloat(float.NaN, float.NaN)),
                (int iCol, System.Threading.Tasks.ParallelLoopState state, Tuple<int, int, RenderingDefinitions.PointFloat> tupleClosest) =>
                {
                    // Row 0, the last row, column 0 and the last column are skipped by these
                    // bounds and the test below. Cells touching the outer edge are therefore only
                    // reached through the edge projection further down.
                    for (int iRow = 1; iRow < iRows - 1; iRow++)
                    {
                        int iCol1p = iCol - 1;
                        int iCol2p = iCol + 1;
                        int iRow1p = iRow + 1;
                        int iRow1n = iRow - 1;
                        if (iCol2p < iCols && iRow1p < iRows && 0 <= iCol1p && 0 <= iRow1n)
                        {
                            double w0, w1, w2;
                            // Each group of six holds three (col,row) pairs, one triangle. The
                            // eight triangles cover the four quads around vertex (iCol,iRow).
                            int[] iArr =
                             {
                                    iCol,iRow, iCol,iRow1p, iCol2p, iRow,       // 1
                                    iCol,iRow1p, iCol2p, iRow1p, iCol2p, iRow,  // 2
                                    iCol1p,iRow, iCol1p, iRow1p, iCol,   iRow,  // 3
                                    iCol1p,iRow1p, iCol, iRow1p, iCol,   iRow,  // 4
                                    iCol1p,iRow, iCol,   iRow,   iCol,   iRow1n,  // 5
                                    iCol1p,iRow1n, iCol1p, iRow, iCol,   iRow1n,  //  6
                                    iCol,iRow, iCol2p, iRow,   iCol2p, iRow1n,  //  7
                                    iCol,iRow, iCol2p, iRow1n, iCol,   iRow1n,  //  8
                             };

                            int iPos1 = 0;
                            int iPos2 = 1;

                            for (int i = 0; i < iArr.Length / 6; i++)
                            {
                                int posA = i * 6;
                                double p1X = m_renderingPoints[iArr[posA + iPos1]][iArr[posA + iPos2]].X;
                                double p1Y = m_renderingPoints[iArr[posA + iPos1]][iArr[posA + iPos2]].Y;
                                double p2X = m_renderingPoints[iArr[posA + 2 + iPos1]][iArr[posA + 2 + iPos2]].X;
                                double p2Y = m_renderingPoints[iArr[posA + 2 + iPos1]][iArr[posA + 2 + iPos2]].Y;
                                double p3X = m_renderingPoints[iArr[posA + 4 + iPos1]][iArr[posA + 4 + iPos2]].X;
                                double p3Y = m_renderingPoints[iArr[posA + 4 + iPos1]][iArr[posA + 4 + iPos2]].Y;

                                CalculateBarycentricWeights(refPos,
                                    p1X, p1Y,
                                    p2X, p2Y,
                                    p3X, p3Y,
                                    out w0, out w1, out w2);
                                // All three barycentric weights are non-negative only when the
                                // cursor lies inside or on the triangle.
                                if (0 <= w0 && 0 <= w1 && 0 <= w2)
                                {
                                    // The value, colour, data X/Y, cursored indices and screen
                                    // position are written together under the lock. If several
                                    // triangles contain the cursor, the first one written wins.
                                    lock (objLock)
                                    {
                                        if (m_iCursoredCol < 0)
                                        {
                                            m_iCursoredCol = iArr[posA + iPos1];
                                            m_iCursoredRow = iArr[posA + iPos2];
                                            scCoord = new RenderingDefinitions.PointFloat((float)(p1X * w0 + p2X * w1 + p3X * w2), (float)(p1Y * w0 + p2Y * w1 + p3Y * w2));

                                            m_dCursoredValue =
                                                m_data[iArr[posA + iPos1], iArr[posA + iPos2]].Value * w0
                                            + m_data[iArr[posA + 2 + iPos1], iArr[posA + 2 + iPos2]].Value * w1
                                            + m_data[iArr[posA + 4 + iPos1], iArr[posA + 4 + iPos2]].Value * w2;

                                            m_colorCursored =
                                                m_data[iArr[posA + iPos1], iArr[posA + iPos2]].Color.ToColorRD() * w0
                                            + m_data[iArr[posA + 2 + iPos1], iArr[posA + 2 + iPos2]].Color.ToColorRD() * w1
                                            + m_data[iArr[posA + 4 + iPos1], iArr[posA + 4 + iPos2]].Color.ToColorRD() * w2;

                                            closestValue.m_X =
                                                m_data[iArr[posA + iPos1], iArr[posA + iPos2]].X * w0
                                            + m_data[iArr[posA + 2 + iPos1], iArr[posA + 2 + iPos2]].X * w1
                                            + m_data[iArr[posA + 4 + iPos1], iArr[posA + 4 + iPos2]].X * w2;

                                            closestValue.m_Y =
                                                m_data[iArr[posA + iPos1], iArr[posA + iPos2]].Y * w0
                                            + m_data[iArr[posA + 2 + iPos1], iArr[posA + 2 + iPos2]].Y * w1
                                            + m_data[iArr[posA + 4 + iPos1], iArr[posA + 4 + iPos2]].Y * w2;
                                        }
                                    }

                                    tupleClosest = new Tuple<int, int, RenderingDefinitions.PointFloat>(
                                        iArr[posA + iPos1], iArr[posA + iPos2],
                                        new RenderingDefinitions.PointFloat((float)(p1X * w0 + p2X * w1 + p3X * w2), (float)(p1Y * w0 + p2Y * w1 + p3Y * w2)));
                                    // Break only stops columns above this one from starting. This
                                    // inner break ends the triangle scan for this row, but later
                                    // rows of the column are still tested.
                                    state.Break();
                                    break;
                                }
                            }
                        }

                    }
                    return tupleClosest;
                },
                (Tuple<int, int, RenderingDefinitions.PointFloat> tupleClosest) =>
                {
                    lock (objLock)
                    {
                        if (0 <= tupleClosest.Item1 && m_iCursoredCol < 0)
                        {
                            m_iCursoredCol = tupleClosest.Item1;
                            m_iCursoredRow = tupleClosest.Item2;
                            scCoord = tupleClosest.Item3;
                        }
                    }
                });


                if (0 <= m_iCursoredCol)
                {
                    screenCoordinates = scCoord;
                }
                else
                {

                    int iClosestCol = 0;
                    int iClosestRow = 0;
                    int iClosestCol2 = 0;
                    int iClosestRow2 = 0;

                    RenderingDefinitions.PointFloat closestScreenCoord = new RenderingDefinitions.PointFloat();
                    bool bClosestIsPoint = false;

                    // Keeps the closest cursor-to-boundary-segment distance seen so far. A NaN
                    // from the line-distance routine is handled as a fallback to the two endpoint
                    // distances.
                    void SubFunc(RenderingDefinitions.PointFloat p1_,
                        RenderingDefinitions.PointFloat p2_,
                        int col,
                        int row,
                        int col2,
                        int row2)
                    {
                        float fDist = MathRoutines.RDPointDistanceFromLineSquared(p1_, p2_, refPos,
                            out RenderingDefinitions.PointFloat closestOnLine, out float verticalDistance);

                        if (float.IsNaN(fDist))
                        {
                            fDist = MathRoutines.RelativeDistanceOfPoints(p1_, refPos);
                            if (fDist < fClosestDistance)
                            {
                                fClosestDistance = fDist;
                                closestScreenCoord = p1_;
                                iClosestCol = col;
                                iClosestRow = row;
                                bClosestIsPoint = true;
                            }

                            fDist = MathRoutines.RelativeDistanceOfPoints(p2_, refPos);
                            if (fDist < fClosestDistance)
                            {
                                fClosestDistance = fDist;
                                closestScreenCoord = p2_;
                                iClosestCol = col2;
                                iClosestRow = row2;
                                bClosestIsPoint = true;
                            }
                        }
                        else
                        {
                            if (fDist < fClosestDistance)
                            {
                                fClosestDistance = fDist;
                                closestScreenCoord = closestOnLine;
                                iClosestCol = col;
                                iClosestRow = row;
                                iClosestCol2 = col2;
                                iClosestRow2 = row2;
                                bClosestIsPoint = false;
                            }
                        }
                    }

                    // Walks the first and last rows of the grid along the columns, one segment per
                    // neighbouring pair.
                    ElvaRo.RenderingDefinitions.PointFloat pOld;
                    pOld.X = m_renderingPoints[0][0].X;
                    pOld.Y = m_renderingPoints[0][0].Y;

                    ElvaRo.RenderingDefinitions.PointFloat pTmpNew;
                    pTmpNew.X = m_renderingPoints[0][iRows - 1].X;
                    pTmpNew.Y = m_renderingPoints[0][iRows - 1].Y;
                    ElvaRo.RenderingDefinitions.PointFloat p1_, p2_;
                    for (int iCol = 1; iCol < iCols; iCol++)
                    {
                        p1_.X = m_renderingPoints[iCol][0].X;
                        p1_.Y = m_renderingPoints[iCol][0].Y;

                        SubFunc(pOld, p1_,
                            iCol - 1, 0, iCol, 0);
                        p2_.X = m_renderingPoints[iCol][iRows - 1].X;
                        p2_.Y = m_renderingPoints[iCol][iRows - 1].Y;
                        SubFunc(pTmpNew, p2_,
                            iCol - 1, iRows - 1, iCol, iRows - 1);

                        pOld = p1_;
                        pTmpNew = p2_;
                    }

                    // Walks the first and last columns along the rows, so all four outer edges of
                    // the mesh are tested.
                    pOld.X = m_renderingPoints[0][0].X;
                    pOld.Y = m_renderingPoints[0][0].Y;

                    pTmpNew.X = m_renderingPoints[iCols - 1][0].X;
                    pTmpNew.Y = m_renderingPoints[iCols - 1][0].Y;
                    for (int iRow = 1; iRow < iRows; iRow++)
                    {
                        p1_.X = m_renderingPoints[0][iRow].X;
                        p1_.Y = m_renderingPoints[0][iRow].Y;
                        SubFunc(pOld, p1_,
                            0, iRow - 1, 0, iRow);
                        p2_.X = m_renderingPoints[iCols - 1][iRow].X;
                        p2_.Y = m_renderingPoints[iCols - 1][iRow].Y;
                        SubFunc(pTmpNew, p2_,
                            iCols - 1, iRow - 1, iCols - 1, iRow);

                        pOld = p1_;
                        pTmpNew = p2_;

                    }


                    if (fClosestDistance < float.MaxValue)
                    {
                        double x;
                        // X is cast to int before conversion, so the reported X is snapped to a
                        // whole pixel while Y keeps its fraction.
                        m_axisX.CoordToValuePx((int)closestScreenCoord.X, out x, false);
                        closestValue.m_X = x;
                        double y;
                        m_axisY.CoordToValue(closestScreenCoord.Y, out y);
                        closestValue.m_Y = y;
                        screenCoordinates = closestScreenCoord;

                        m_iCursoredCol = iClosestCol;
                        m_iCursoredRow = iClosestRow;

                        if (bClosestIsPoint)
                        {
                            m_dCursoredValue = m_data[iClosestCol, iClosestRow].Value;
                        }
                        else
                        {
                            double dVal = m_data[iClosestCol, iClosestRow].Value;
                            double dVal2 = m_data[iClosestCol2, iClosestRow2].Value;
                            ElvaRo.RenderingDefinitions.PointFloat p1;
                            p1.X = m_renderingPoints[iClosestCol][iClosestRow].X;
                            p1.Y = m_renderingPoints[iClosestCol][iClosestRow].Y;
                            ElvaRo.RenderingDefinitions.PointFloat p2;
                            p2.X = m_renderingPoints[iClosestCol2][iClosestRow2].X;
                            p2.Y = m_renderingPoints[iClosestCol2][iClosestRow2].Y;

                            // The fraction of the way along the edge from p1 gives a linear blend.
                            // For example, 3 px along a 12 px edge gives 0.25, so the value is
                            // 0.75*dVal + 0.25*dVal2.
                            double dDist = MathRoutines.DistanceOfPoints(p1, closestScreenCoord) / MathRoutines.DistanceOfPoints(p1, p2);
                            m_dCursoredValue = (1.0 - dDist) * dVal + dDist * dVal2;
                        }
                    }
                }
            }




            return closestValue;
        }

        #endregion
    }
}
