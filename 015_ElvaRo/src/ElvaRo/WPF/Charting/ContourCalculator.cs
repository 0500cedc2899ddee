/*
 * Computes contour lines of a height grid at a requested level, either as paths in grid-index
 * coordinates or as 3D points on the surface when world coordinates were supplied. A request adds
 * the stored offset to the level, then ContourCONREC splits each grid cell into four triangles
 * around its averaged centre, builds at most two short chains per cell, and records in a per-cell
 * map which stored segment indices belong to which cell. SmarterConstructionOfRoutesFromSegments
 * walks that map from cell to neighbouring cell and glues segments whose end points coincide into
 * longer routes with TryToCombineRoutes. Build3DContourLineRoutesForLevel then maps each route
 * point onto the surface by barycentric interpolation inside one of the two triangles of its cell.
 * Fields are assigned only in the constructors; each level request builds its results in locals.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// This class implements CONREC algorithm for 3D contour calculation
    /// </summary>
    internal class ContourCalculator
    {
        /// <summary>
        /// Grid of height samples indexed [first index][second index]; every row is treated as
        /// being as long as row 0, which sets the node count along the second index.
        /// </summary>
        private HeightData[][] m_heightData;
        /// <summary>
        /// Added to every level passed to the Build methods before contouring, so callers pass
        /// levels relative to this base.
        /// </summary>
        private double m_dOffsetLevel;

        /// <summary>
        /// World coordinates of each grid node, in the same shape as m_heightData; read only by
        /// Build3DContourLineRoutesForLevel and filled only by the second constructor.
        /// </summary>
        private double[,] m_2daSurfX, m_2daSurfY, m_2daSurfZ;

        /// <summary>
        /// Tolerance for IsTheSamePoint, compared against the sum of the absolute X and Y
        /// differences, so joined segment ends must be practically identical.
        /// </summary>
        private double EPSILON = 1e-15;

        /// <summary>
        /// Keeps a reference to the given grid; the world-coordinate arrays are left unset by this
        /// constructor.
        /// </summary>
        internal ContourCalculator(HeightData[][] data, double offset)
        {
            m_heightData = data;
            m_dOffsetLevel = offset;
        }

        /// <summary>
        /// This constructor is used in most cases for Contour calculation on Cartesian 3D surfaces
        /// </summary>
        internal ContourCalculator(SharpDX.Vector3[][] aGridCoordsW, double[][] Value, double offset)
        {
            m_dOffsetLevel = offset;

            // The outer length of the coordinate grid sets the first index range and row 0 sets
            // the second; Value must be at least this shape, or the indexing below throws.
            int heightLen = aGridCoordsW.Length;
            int lenRows = aGridCoordsW[0].Length;
            m_2daSurfX = new double[heightLen, lenRows];
            m_2daSurfY = new double[heightLen, lenRows];
            m_2daSurfZ = new double[heightLen, lenRows];
            m_heightData = new HeightData[heightLen][];
            for (int i = 0; i < heightLen; i++)
            {
                m_heightData[i] = new HeightData[lenRows];
                for (int j = 0; j < lenRows; j++)
                {
                    // Each node is built from its indices i and j and its value; ContourCONREC
                    // later takes each node's X and Y from HeightData as the coordinates it
                    // interpolates, and Build3DContourLineRoutesForLevel compares route
                    // coordinates against grid indices.
                    m_heightData[i][j] = new HeightData(i, j, Value[i][j]);
                    // Vector3 components go into three separate arrays so the interpolation can
                    // weight each axis with the same barycentric factors.
                    m_2daSurfX[i,j] = aGridCoordsW[i][j].X;
                    m_2daSurfY[i,j] = aGridCoordsW[i][j].Y;
                    m_2daSurfZ[i,j] = aGridCoordsW[i][j].Z;
                }
            }
        }

        /// <summary>
        /// Creates a list of ContourPointXY[] that describes paths through those points that can be found on the level "level")
        /// </summary>
        internal List<ContourPointXY[]> BuildContourLineRoutesForLevel(double level)
        {
            // Shift the requested level by the constructor offset; for example, offset 10 and
            // level 2.5 contour the data at height 12.5.
            level += m_dOffsetLevel;

            // Returns null rather than an empty list when no cell crosses the level.
            return ContourCONREC(m_heightData, level);
        }

        /// <summary>
        /// Creates a list of SeriesPoint3D[] that describes paths, consisting from 3d points, that can be found on the level "level" 
        /// </summary>
        internal List<SeriesPoint3D[]> Build3DContourLineRoutesForLevel(double level)
        {
            // Routes arrive in grid-index coordinates; each point is converted here to a world
            // position on the surface.
            List<ContourPointXY[]> contourRoutes = BuildContourLineRoutesForLevel(level);
            List<SeriesPoint3D[]> contourLines = new List<SeriesPoint3D[]>(10);

            // Null means the level misses the data entirely, and the result is then an empty list.
            if (contourRoutes != null)
            {
                int lenCols = m_heightData.Length;
                // lenCols counts nodes along the first index and lenRows along the second; the
                // last cell index is one less in each direction.
                int lenRows = m_heightData[0].Length; 

                for (int j = 0; j < contourRoutes.Count; j++)
                {
                    ContourPointXY[] contourRoute = contourRoutes[j];
                    SeriesPoint3D[] aPointsXYZ = new SeriesPoint3D[contourRoute.Length];

                    for (int i = 0; i < contourRoute.Length; i++)
                    {
                        double x_X = contourRoute[i].X;
                        double x_Y = contourRoute[i].Y;

                        // Clamp into the node range so points on the outer edge still fall inside
                        // some cell; with 5 columns, an X of 4.0000001 becomes 4.
                        if (x_X   < 0)      x_X = 0;
                        if (x_X   > lenCols - 1) x_X = lenCols - 1;
                        if (x_Y < 0)      x_Y = 0;
                        if (x_Y > lenRows - 1) x_Y = lenRows - 1;

                        double x1, y1, x2, y2;

                        // Every cell whose closed index range contains the point is visited.
                        // Ranges include both ends, so a point on a shared edge or corner matches
                        // several cells, and the last match, with the largest k and m, sets the
                        // final coordinates and tag.
                        for (int k = 0; k < lenCols - 1; k++)
                        {
                            x1 = k;
                            x2 = k + 1;
                            // Skip columns whose range [k, k+1] does not contain the point.
                            if (!((x_X >= x1) && (x_X <= x2))) continue;

                            for (int m = 0; m < lenRows - 1; m++)
                            {
                                y1 = m;
                                y2 = m + 1;
                                if (!((x_Y >= y1) && (x_Y <= y2))) continue;

                                // The cell is split along its diagonal from (x1,y1) to (x2,y2);
                                // the first try uses the triangle whose third vertex is (x2,y1).
                                double p1x = x1, p1y = y1, p2x = x2, p2y = y2, p3x = x2, p3y = y1;

                                // Barycentric weights of the point in that triangle. For the point
                                // (2.3, 4.6) in cell k=2, m=4, this gives fDet = -1, fW1 = 0.7,
                                // fW2 = 0.6 and fW3 = -0.3, so the point lies outside this
                                // triangle and the other one is tried.
                                double fDet = ((p2y - p3y) * (p1x - p3x) + (p3x - p2x) * (p1y - p3y));
                                double fW1 = ((p2y - p3y) * (x_X - p3x) + (p3x - p2x) * (x_Y - p3y)) / fDet;
                                double fW2 = ((p3y - p1y) * (x_X - p3x) + (p1x - p3x) * (x_Y - p3y)) / fDet;
                                double fW3 = (1 - fW1 - fW2);

                                // x is a small negative tolerance, so a point on a triangle edge
                                // whose weight rounds just below zero still counts as inside. The
                                // coordinates start at zero and keep that value if neither
                                // triangle accepts the point.
                                double x = -0.000001, x_x = 0.0, x_y = 0.0, x_z = 0.0;
                                if ((fW1 > x) && (fW1 <= 1) && (fW2 > x) && (fW2 <= 1) && (fW3 > x) && (fW3 <= 1))
                                {
                                    // Weights pair with nodes: fW1 with (k,m), fW2 with (k+1,m+1),
                                    // and fW3 with the third vertex (k+1,m).
                                    x_x = fW1 * m_2daSurfX[k, m] + fW2 * m_2daSurfX[k + 1, m + 1] + fW3 * m_2daSurfX[k + 1, m];
                                    x_y = fW1 * m_2daSurfY[k, m] + fW2 * m_2daSurfY[k + 1, m + 1] + fW3 * m_2daSurfY[k + 1, m];
                                    x_z = fW1 * m_2daSurfZ[k, m] + fW2 * m_2daSurfZ[k + 1, m + 1] + fW3 * m_2daSurfZ[k + 1, m];
                                }
                                else
                                {
                                    // The second triangle shares the diagonal and takes (x1,y2) as
                                    // its third vertex. Continuing the example, fDet = 1, fW1 =
                                    // 0.4, fW2 = 0.3 and fW3 = 0.3, all in range, so the world
                                    // position is 0.4 of node (2,4), 0.3 of node (3,5) and 0.3 of
                                    // node (2,5).
                                    p3x = x1;
                                    p3y = y2;
                                    fDet = ((p2y - p3y) * (p1x - p3x) + (p3x - p2x) * (p1y - p3y));
                                    fW1 = ((p2y - p3y) * (x_X - p3x) + (p3x - p2x) * (x_Y - p3y)) / fDet;
                                    fW2 = ((p3y - p1y) * (x_X - p3x) + (p1x - p3x) * (x_Y - p3y)) / fDet;
                                    fW3 = (1 - fW1 - fW2);
                                    if ((fW1 > x) && (fW1 <= 1) && (fW2 > x) && (fW2 <= 1) && (fW3 > x) && (fW3 <= 1))
                                    {
                                        x_x = fW1 * m_2daSurfX[k, m] + fW2 * m_2daSurfX[k + 1, m + 1] + fW3 * m_2daSurfX[k, m + 1];
                                        x_y = fW1 * m_2daSurfY[k, m] + fW2 * m_2daSurfY[k + 1, m + 1] + fW3 * m_2daSurfY[k, m + 1];
                                        x_z = fW1 * m_2daSurfZ[k, m] + fW2 * m_2daSurfZ[k + 1, m + 1] + fW3 * m_2daSurfZ[k, m + 1];
                                    }
                                    else
                                    {
                                        System.Diagnostics.Debug.WriteLine("Point is not in any of two triangles. Something went wrong.");
                                    }
                                }
                                aPointsXYZ[i].X = x_x;
                                aPointsXYZ[i].Y = x_y;
                                aPointsXYZ[i].Z = x_z;
                                // The tag records the cell (k, m) whose triangle produced this
                                // point.
                                var pointCellInfo = new PointCellInfo();
                                pointCellInfo.Column = k;
                                pointCellInfo.Row = m;
                                aPointsXYZ[i].Tag = pointCellInfo;

                            }
                        }
                    }
                    // One output array per route, in the same order and with the same point count
                    // as the 2D route.
                    contourLines.Add(aPointsXYZ);

                }
            }
            return contourLines;
        }

        /// <summary>
        /// CONREC algorithm implementation
        /// </summary>
        /// <param name="d">data (height) values</param>
        /// <param name="z">current level, it can be in +- heights intervals from offset level </param>
        /// <returns></returns>
        private List<ContourPointXY[]> ContourCONREC(HeightData[][] d, double z)
        {
            // Slot 0 holds the cell centre and slots 1 to 4 hold the corners. h is height minus
            // level, Cvh the Y and Rvh the X coordinate of each slot, and sign the sign of h.
            double[]   h = new double[5];
            int[] sign = new int[5];
            double[] Cvh = new double[5];
            double[] Rvh = new double[5];

            int m1 = 0, m3 = 0;
            double startY = 0, endY = 0, startX = 0, endX = 0;
            int segmentCount = 0;
                   
            int ilb = 0;

            // iub and jub are the last node indices, so cells run from 0 to iub-1 by 0 to jub-1; a
            // single row or column of nodes yields no cells and no segments.
            int iub = d.Length - 1;    // X axis points
            int jlb = 0;
            int jub = d[0].Length - 1; // Y axis points

            // Corner offsets for slots 1 to 4 are (0,0), (1,0), (1,1) and (0,1), going around the
            // cell.
            int[] im = { 0, 1, 1, 0 };
            int[] jm = { 0, 0, 1, 1 };

            // Case table indexed by the sign plus one of a triangle's start corner, centre and end
            // corner. 0 means no segment; 1 to 3 a segment between two vertices on the level; 4 to
            // 6 one vertex on the level joined to a crossing on the opposite edge; 7 to 9 a
            // segment between crossings on two edges. For signs (-1, +1, +1), entry [0,2,2] = 9
            // joins the crossing on the end-start edge to the crossing on the start-centre edge.
            int[,,] contourSegmentHeightDirections =
            {{{0  ,0  ,8},{0  ,2  ,5},{7  ,6  ,9}},
            {{0  ,3  ,4},{1  ,3  ,1},{4  ,3  ,0}},
            {{9  ,6  ,7},{5  ,2  ,0},{8  ,0  ,0}}};

            // Linear interpolation of a coordinate to where h crosses zero between slots p1 and
            // p2. For h = -1 and 3 with coordinates 0 and 1, this gives (3*0 - (-1)*1)/4 = 0.25.
            // Cases 4 to 9 call it only on edges whose ends have opposite signs, so the
            // denominator is not zero. lGetRv below does the same for X.
            Func<int, int, double> lGetCv = (p1,p2) => (h[p2] * Cvh[p1] - h[p1] * Cvh[p2]) / (h[p2] - h[p1]);
            Func<int, int, double> lGetRv = (p1, p2) =>  (h[p2] * Rvh[p1] - h[p1] * Rvh[p2]) / (h[p2] - h[p1]);

            // Per-cell entry {flag, index of first segment, index of second segment}. Flag 0 means
            // no segment, 1 one stored segment, 2 two chains that could not be joined; -1 marks an
            // unused index.
            int[,][] aSegmentsMap = new int[iub, jub][];
            List<int[]> listSegmentCell = new List<int[]>(200);
            // Stored segments, each holding at least two points; listSegmentCell holds the
            // matching cell at the same index.
            List<ContourPointXY[]> listContourSegments = new List<ContourPointXY[]>(200);

            double x, y, xmin, xmax;

            // Every cell starts empty, so the route builder can read flag 0 from any cell without
            // a null check.
            for (int x0 = 0; x0 < iub; x0++)
            {
                for (int y0 = 0; y0 < jub; y0++)
                {
                    aSegmentsMap[x0, y0] = new int[3] { 0, -1, -1 };
                }
            }
            // Cells are visited from the highest second index down, and by rising first index
            // within it. This order fixes the segment numbering, and the route builder seeds each
            // new route with the lowest-numbered unused segment.
            for (int yi = jub - 1; yi >= jlb; yi--)
            {
                for (int xi = ilb; xi <= iub - 1; xi++)
                {
                    // The four corner heights are gathered here only for the min/max test that
                    // skips cells the level cannot cross.
                    x = d[xi][yi].Height;
                    y = d[xi][yi + 1].Height;
                    double R1 = d[xi + 1][yi].Height;
                    double R2 = d[xi + 1][yi + 1].Height;
                    xmin = x; if (y < xmin) xmin = y; if (R1 < xmin) xmin = R1; if (R2 < xmin) xmin = R2;
                    xmax = x; if (y > xmax) xmax = y; if (R1 > xmax) xmax = R1; if (R2 > xmax) xmax = R2;

                    // A cell is kept when the level lies within [min, max] inclusive, so a cell
                    // with a corner exactly on the level is still processed.
                    if (! (xmax >= z && xmin <= z)) continue;

                    // Counting down fills corners 4 to 1 before slot 0, so the centre average sees
                    // all four. For example, corner values -1, 1, 2 and 2 give h[0] = 1.
                    for (m1 = 4; m1 >= 0; m1--)
                    {
                        if (m1 > 0)
                        {
                            // Slot m1 reads node (xi + im, yi + jm); for example, slot 3 is node
                            // (xi+1, yi+1).
                            var heightEl = d[xi + im[m1 - 1]][yi + jm[m1 - 1]];
                            h[m1] = heightEl.Height - z;
                            Cvh[m1] = heightEl.Y;
                            Rvh[m1] = heightEl.X;
                        }
                        else
                        {
                            h[0] = 0.25 * (h[1] + h[2] + h[3] + h[4]);
                            Cvh[0] = 0.25 * (Cvh[1] + Cvh[2] + Cvh[3] + Cvh[4]);
                            Rvh[0] = 0.25 * (Rvh[1] + Rvh[2] + Rvh[3] + Rvh[4]);
                        }
                        // A slot exactly on the level gets sign 0, which the case table treats as
                        // a vertex lying on the contour.
                        if (h[m1] > 0.0) sign[m1] = 1;
                        else if (h[m1] < 0.0) sign[m1] = -1;
                        else sign[m1] = 0;
                    }

                    // A cell's triangle pieces are gathered into at most two chains, since a cell
                    // can hold two separate stretches of contour.
                    List<ContourPointXY> lSegment1 = new List<ContourPointXY>(2);
                    List<ContourPointXY> lSegment2 = new List<ContourPointXY>(2);
                    // Counts the triangles that produced a piece, and selects the chain the next
                    // piece goes into.
                    int pointsOnSegments = 0;
                    for (int k = 1; k <= 4; k++)
                    {
                        ContourPointXY pointA = new ContourPointXY();
                        ContourPointXY pointB = new ContourPointXY();

                        // Triangle k is corner k, the centre, and the next corner around, with
                        // corner 4 wrapping back to corner 1.
                        int mStartIndex = k;                 // corner indices start from 1
                        int mMiddleIndex = 0;                           // middle index is not changing
                        int mEndIndex = k == 4 ? 1 : (k + 1);  // if k is 4, end index is 1

                        // Look up the case from the three signs, shifted from -1..1 to 0..2.
                        m3 = contourSegmentHeightDirections[sign[mStartIndex] + 1, sign[mMiddleIndex] + 1, sign[mEndIndex] + 1];

                        if (m3 != 0)
                        {
                            pointsOnSegments++;
                            switch (m3)
                            {
                                // Cases 1 to 3 take both end points straight from the vertex
                                // coordinates.
                                case 1: startY = Cvh[mStartIndex]; startX = Rvh[mStartIndex]; endY = Cvh[mMiddleIndex]; endX = Rvh[mMiddleIndex]; break;
                                case 2: startY = Cvh[mMiddleIndex]; startX = Rvh[mMiddleIndex]; endY = Cvh[mEndIndex]; endX = Rvh[mEndIndex]; break;
                                case 3: startY = Cvh[mEndIndex]; startX = Rvh[mEndIndex]; endY = Cvh[mStartIndex]; endX = Rvh[mStartIndex]; break;
                                // Cases 4 to 9 interpolate one or two end points along edges whose
                                // ends have opposite signs.
                                case 4: startY = Cvh[mStartIndex]; startX = Rvh[mStartIndex]; endY = lGetCv(mMiddleIndex, mEndIndex); endX = lGetRv(mMiddleIndex, mEndIndex); break;
                                case 5: startY = Cvh[mMiddleIndex]; startX = Rvh[mMiddleIndex]; endY = lGetCv(mEndIndex, mStartIndex); endX = lGetRv(mEndIndex, mStartIndex); break;
                                case 6: startY = Cvh[mEndIndex]; startX = Rvh[mEndIndex]; endY = lGetCv(mStartIndex, mMiddleIndex); endX = lGetRv(mStartIndex, mMiddleIndex); break;
                                case 7: startY = lGetCv(mStartIndex, mMiddleIndex); startX = lGetRv(mStartIndex, mMiddleIndex); endY = lGetCv(mMiddleIndex, mEndIndex); endX = lGetRv(mMiddleIndex, mEndIndex); break;
                                case 8: startY = lGetCv(mMiddleIndex, mEndIndex); startX = lGetRv(mMiddleIndex, mEndIndex); endY = lGetCv(mEndIndex, mStartIndex); endX = lGetRv(mEndIndex, mStartIndex); break;
                                case 9: startY = lGetCv(mEndIndex, mStartIndex); startX = lGetRv(mEndIndex, mStartIndex); endY = lGetCv(mStartIndex, mMiddleIndex); endX = lGetRv(mStartIndex, mMiddleIndex); break;
                            }

                            // Each point takes its X from Rvh and its Y from Cvh.
                            pointA.X = startX; pointA.Y = startY; pointB.X = endX; pointB.Y = endY;
                            // The first piece starts chain one and the second starts chain two;
                            // later pieces are attached to whichever chain shares an end point.
                            if (pointsOnSegments == 1)
                            {
                                lSegment1.Add(pointA); lSegment1.Add(pointB); 
                            }
                            else if (pointsOnSegments == 2)
                            {
                                lSegment2.Add(pointA); lSegment2.Add(pointB); 
                            }
                            else
                            {
                                List<ContourPointXY> lSegment3 = new List<ContourPointXY>(2);
                                lSegment3.Add(pointA); lSegment3.Add(pointB);

                                // Try chain one first, then chain two.
                                if (!TryToCombineRoutes(ref lSegment1, lSegment3))
                                {
                                    if (!TryToCombineRoutes(ref lSegment2, lSegment3))
                                    {
                                        // If neither chain touches the new piece, the two chains
                                        // are joined to each other and the new piece becomes chain
                                        // two; if that also fails, the piece is kept in neither
                                        // chain.
                                        if (TryToCombineRoutes(ref lSegment1, lSegment2))
                                        {
                                            lSegment2 = lSegment3;
                                        }
                                        else
                                        {
                                            Debug.WriteLine("Combining triangle-segments went wrong");
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Record the cell. If its two chains meet, they are stored as one segment;
                    // otherwise chain two is stored first, under slot [2] with flag 2.
                    if(pointsOnSegments > 0)
                    {
                        // Flag 1, raised to 2 below when the cell keeps two separate chains.
                        aSegmentsMap[xi, yi][0] = 1;
                        // listSegmentCell stores this cell at the same index as each segment, so
                        // the route builder can find a segment's neighbouring cells.
                        int[] cell = new int[2] { xi, yi };
                        if (pointsOnSegments > 1)
                        {
                            if (! TryToCombineRoutes(ref lSegment1, lSegment2))
                            {
                                segmentCount++;
                                listContourSegments.Add(lSegment2.ToArray());
                                listSegmentCell.Add(cell);
                                aSegmentsMap[xi, yi][2] = segmentCount - 1;
                                aSegmentsMap[xi, yi][0] = 2;
                            }

                        }
                        // Chain one is always stored and its index goes to slot [1]; segmentCount
                        // - 1 is the index just added to listContourSegments.
                        segmentCount++;
                        listContourSegments.Add(lSegment1.ToArray());
                        listSegmentCell.Add(cell);
                        aSegmentsMap[xi, yi][1] = segmentCount - 1;
                    }

                }
            }

            // Chain the per-cell segments into longer routes using the cell map.
            List<ContourPointXY[]> lContourRoutes = SmarterConstructionOfRoutesFromSegments(listContourSegments, aSegmentsMap, listSegmentCell);

            return lContourRoutes;
        }

        /// <summary>
        /// Joins lRoute2 onto either end of lRoute1 when they share an end point, dropping the
        /// duplicated point, and reports whether it did. The four cases are tried in order: end to
        /// start, end to end, start to start, start to end. For example, [A,B] with [B,C] gives
        /// [A,B,C], and [A,B] with [C,A] gives [C,A,B]. lRoute2 is reversed in place in the second
        /// and third cases, and both lists must be non-empty.
        /// </summary>
        private bool TryToCombineRoutes(ref List<ContourPointXY> lRoute1, List<ContourPointXY> lRoute2)
        {
            int lenRoute1 = lRoute1.Count;
            int lenRoute2 = lRoute2.Count;

            if (IsTheSamePoint(lRoute1[lenRoute1 - 1], lRoute2[0]))
            {
                // GetRange(1, ...) skips lRoute2's first point, which duplicates lRoute1's last.
                lRoute1.AddRange(lRoute2.GetRange(1, lenRoute2 - 1));
                return true;
            }
            else if (IsTheSamePoint(lRoute1[lenRoute1 - 1], lRoute2[lenRoute2 - 1]))
            {
                lRoute2.Reverse();
                lRoute1.AddRange(lRoute2.GetRange(1, lenRoute2 - 1));
                return true;
            }
            else if (IsTheSamePoint(lRoute1[0], lRoute2[0]))
            {
                lRoute2.Reverse();
                // After reversing, the shared point is last in lRoute2, so every element but the
                // last is prepended.
                lRoute1.InsertRange(0, lRoute2.GetRange(0, lenRoute2 - 1));
                return true;
            }
            else if (IsTheSamePoint(lRoute1[0], lRoute2[lenRoute2 - 1]))
            {
                lRoute1.InsertRange(0, lRoute2.GetRange(0, lenRoute2 - 1));
                return true;
            }

            // No shared end point: both lists are left as they were.
            return false;
        }

        /// <summary>
        /// A crossing on an edge shared by two cells is computed from the same two corner values in
        /// each cell, and swapping the argument order in lGetCv only negates both numerator and
        /// denominator. The two results therefore agree, and this near-exact test is enough to
        /// chain them.
        /// </summary>
        private bool IsTheSamePoint(ContourPointXY A, ContourPointXY B)
        {
            return (Math.Abs(A.X - B.X) + Math.Abs(A.Y - B.Y)) < EPSILON;
        }
            

        /// <summary>
        /// Builds routes greedily by walking from cell to cell. Each route is seeded with the
        /// lowest-numbered unused segment. The eight neighbours of the current tail cell are then
        /// tried in a fixed order, and the first segment sharing an end with the route is joined,
        /// after which the search restarts from that segment's cell. A route is emitted when it
        /// closes on itself or all segments are used. A dead end on the grid border sends the
        /// search back once to the seed cell to grow the route's other end.
        /// </summary>
        private List<ContourPointXY[]> SmarterConstructionOfRoutesFromSegments(List<ContourPointXY[]> lContourSegments, int[,][] aSegmentsMap, List<int[]> listSegmentCell)
        {
            int lenSegments = lContourSegments.Count;
            // With no segments the result is null, which Build3DContourLineRoutesForLevel treats
            // as no routes.
            if (lenSegments == 0) return null;
            // GetUpperBound gives the last cell index, not a length; 5 by 4 height nodes make a 4
            // by 3 map, with bounds 3 and 2.
            int lenCols = aSegmentsMap.GetUpperBound(0);
            int lenRows = aSegmentsMap.GetUpperBound(1);
            List<ContourPointXY[]> lContourRoutes = new List<ContourPointXY[]>(10);
            List<ContourPointXY> lRoute = new List<ContourPointXY>(100);
            // Marks segments already placed in a route; usedSegments counts them and ends the
            // outer loop.
            bool[] aCombinedSegments = new bool[lenSegments];
            
            int usedSegments = 0;
            // Each pass builds one route; because usedSegments is below lenSegments, the scan for
            // the first unused segment always finds one.
            while (usedSegments < lenSegments)
            {
                //find first unused segment
                int firstUnusedContourSegment = 0;
                while (aCombinedSegments[firstUnusedContourSegment] == true) firstUnusedContourSegment++;

                // Set once the search has been sent back to the seed cell, so that happens at most
                // once per route.
                bool bWasOriginalDivedeSegmentProcessed = false;
                // The seed index is kept for that return.
                int initFirstUnusedSegment = firstUnusedContourSegment;
                ContourPointXY[] pointArr = lContourSegments[firstUnusedContourSegment];
                // The seed points are copied into lRoute, which is reused and cleared after each
                // emitted route.
                lRoute.AddRange(pointArr);
                aCombinedSegments[firstUnusedContourSegment] = true;
                usedSegments++;
                bool bCombineReturn = false;
                
                // Each pass inspects the neighbours of the current tail cell once; continue after
                // a join starts a new pass from the joined segment's cell.
                while(true)
                {
                    // The tail cell is read from the segment most recently joined, or from the
                    // seed. The neighbour checks below keep using these values even after
                    // firstUnusedContourSegment is overwritten by a candidate that did not fit.
                    int Cell_X = listSegmentCell[firstUnusedContourSegment][0];
                    int Cell_Y = listSegmentCell[firstUnusedContourSegment][1];

                    // x+1,y
                    int cellX = Cell_X + 1;
                    if (cellX <= lenCols)
                    {
                        // A neighbour qualifies if it holds a segment and either its first segment
                        // is unused or it has a second one. The flag test comes first, so the -1
                        // index of an empty cell is never used.
                        if ((aSegmentsMap[cellX, Cell_Y][0] > 0) && ((!aCombinedSegments[aSegmentsMap[cellX, Cell_Y][1]]) || (aSegmentsMap[cellX, Cell_Y][0] == 2)))
                        {
                            // A fresh list is filled from the stored array, so a Reverse inside
                            // TryToCombineRoutes changes only this copy.
                            List<ContourPointXY> lSegmentCandidate = new List<ContourPointXY>(3);
                            // firstUnusedContourSegment now names the candidate, so after a join
                            // the next pass starts from this cell.
                            firstUnusedContourSegment = aSegmentsMap[cellX, Cell_Y][1];
                            lSegmentCandidate.AddRange(lContourSegments[firstUnusedContourSegment]);
                            // The unused check is repeated because the test above also lets
                            // through flag-2 cells whose first segment is already used.
                            if (!aCombinedSegments[firstUnusedContourSegment] && TryToCombineRoutes(ref lRoute, lSegmentCandidate))
                            {
                                aCombinedSegments[firstUnusedContourSegment] = true;
                                usedSegments++;
                                // Emit the route when every segment is used or its first and last
                                // points meet; otherwise continue from the new tail cell.
                                if ((usedSegments == lenSegments) || (IsTheSamePoint(lRoute[0], lRoute[lRoute.Count - 1])))
                                {
                                    lContourRoutes.Add(lRoute.ToArray());
                                    lRoute.Clear();
                                    bCombineReturn = true;
                                    break;
                                }
                                else
                                {
                                    continue;
                                }
                            }
                            else if ((aSegmentsMap[cellX, Cell_Y][0] == 2) && (!aCombinedSegments[aSegmentsMap[cellX, Cell_Y][2]]))
                            {
                                //Combine duplicate segment
                                lSegmentCandidate.Clear();

                                // The second segment of a split cell is tried when the first one
                                // is used or did not fit.
                                firstUnusedContourSegment = aSegmentsMap[cellX, Cell_Y][2];
                                lSegmentCandidate.AddRange(lContourSegments[firstUnusedContourSegment]);
                                if (TryToCombineRoutes(ref lRoute, lSegmentCandidate))
                                {
                                    aCombinedSegments[firstUnusedContourSegment] = true;
                                    usedSegments++;
                                    if ((usedSegments == lenSegments) || (IsTheSamePoint(lRoute[0], lRoute[lRoute.Count - 1])))
                                    {
                                        lContourRoutes.Add(lRoute.ToArray());
                                        lRoute.Clear();
                                        bCombineReturn = true;
                                        break;
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                    // x,y+1
                    int cellY = Cell_Y + 1;
                    // The other seven neighbours repeat the same two-step test. The order (+y, -x,
                    // -y, then the four diagonals) decides which segment wins when several fit;
                    // diagonals let a route pass through a grid node into a corner-adjacent cell.
                    if (cellY <= lenRows)
                    {
                        if ((aSegmentsMap[Cell_X, cellY][0] > 0) && ((!aCombinedSegments[aSegmentsMap[Cell_X, cellY][1]]) || (aSegmentsMap[Cell_X, cellY][0] == 2)))
                        {
                            List<ContourPointXY> lSegmentCandidate = new List<ContourPointXY>(3);
                            firstUnusedContourSegment = aSegmentsMap[Cell_X, cellY][1];
                            lSegmentCandidate.AddRange(lContourSegments[firstUnusedContourSegment]);
                            if (!aCombinedSegments[firstUnusedContourSegment] && TryToCombineRoutes(ref lRoute, lSegmentCandidate))
                            {
                                aCombinedSegments[firstUnusedContourSegment] = true;
                                usedSegments++;
                                if ((usedSegments == lenSegments) || (IsTheSamePoint(lRoute[0], lRoute[lRoute.Count - 1])))
                                {
                                    lContourRoutes.Add(lRoute.ToArray());
                                    lRoute.Clear();
                                    bCombineReturn = true;
                                    break;
                                }
                                else
                                {
                                    continue;
                                }
                            }
                            else if ((aSegmentsMap[Cell_X, cellY][0] == 2) && (!aCombinedSegments[aSegmentsMap[Cell_X, cellY][2]]))
                            {
                                //Combine duplicate segment
                                lSegmentCandidate.Clear();

                                firstUnusedContourSegment = aSegmentsMap[Cell_X, cellY][2];
                                lSegmentCandidate.AddRange(lContourSegments[firstUnusedContourSegment]);
                                if (TryToCombineRoutes(ref lRoute, lSegmentCandidate))
                                {
                                    aCombinedSegments[firstUnusedContourSegment] = true;
                                    usedSegments++;
                                    if ((usedSegments == lenSegments) || (IsTheSamePoint(lRoute[0], lRoute[lRoute.Count - 1])))
                                    {
                                        lContourRoutes.Add(lRoute.ToArray());
                                        lRoute.Clear();
                                        bCombineReturn = true;
                                        break;
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                    // x-1,y
                    int xNeighbor = Cell_X - 1;
                    int yNeighbor = Cell_Y;
                    // Lower bounds are checked against 0 and upper bounds against the last cell
                    // index, so no neighbour lookup leaves the map.
                    if (xNeighbor >= 0)
                    {
                        if ((aSegmentsMap[xNeighbor, yNeighbor][0] > 0) && ((!aCombinedSegments[aSegmentsMap[xNeighbor, yNeighbor][1]]) || (aSegmentsMap[xNeighbor, yNeighbor][0] == 2)))
                        {
                            List<ContourPointXY> lSegmentCandidate = new List<ContourPointXY>(3);
                            firstUnusedContourSegment = aSegmentsMap[xNeighbor, yNeighbor][1];
                            lSegmentCandidate.AddRange(lContourSegments[firstUnusedContourSegment]);
                            if (!aCombinedSegments[firstUnusedContourSegment] && TryToCombineRoutes(ref lRoute, lSegmentCandidate))
                            {
                                aCombinedSegments[firstUnusedContourSegment] = true;
                                usedSegments++;
                                if ((usedSegments == lenSegments) || (IsTheSamePoint(lRoute[0], lRoute[lRoute.Count - 1])))
                                {
                                    lContourRoutes.Add(lRoute.ToArray());
                                    lRoute.Clear();
                                    bCombineReturn = true;
                                    break;
                                }
                                else
                                {
                                    continue;
                                }
                            }
                            else if ((aSegmentsMap[xNeighbor, yNeighbor][0] == 2) && (!aCombinedSegments[aSegmentsMap[xNeighbor, yNeighbor][2]]))
                            {
                                //Combine duplicate segment
                                lSegmentCandidate.Clear();

                                firstUnusedContourSegment = aSegmentsMap[xNeighbor, yNeighbor][2];
                                lSegmentCandidate.AddRange(lContourSegments[firstUnusedContourSegment]);
                                if (TryToCombineRoutes(ref lRoute, lSegmentCandidate))
                                {
                                    aCombinedSegments[firstUnusedContourSegment] = true;
                                    usedSegments++;
                                    if ((usedSegments == lenSegments) || (IsTheSamePoint(lRoute[0], lRoute[lRoute.Count - 1])))
                                    {
                                        lContourRoutes.Add(lRoute.ToArray());
                                        lRoute.Clear();
                                        bCombineReturn = true;
                                        break;
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                    // x,y-1
                    xNeighbor = Cell_X;
                    yNeighbor = Cell_Y - 1;
                    if (yNeighbor >= 0)
                    {
                        if ((aSegmentsMap[xNeighbor, yNeighbor][0] > 0) && ((!aCombinedSegments[aSegmentsMap[xNeighbor, yNeighbor][1]]) || (aSegmentsMap[xNeighbor, yNeighbor][0] == 2)))
                        {
                            List<ContourPointXY> lSegmentCandidate = new List<ContourPointXY>(3);
                            firstUnusedContourSegment = aSegmentsMap[xNeighbor, yNeighbor][1];
                            lSegmentCandidate.AddRange(lContourSegments[firstUnusedContourSegment]);
                            if (!aCombinedSegments[firstUnusedContourSegment] && TryToCombineRoutes(ref lRoute, lSegmentCandidate))
                            {
                                aCombinedSegments[firstUnusedContourSegment] = true;
                                usedSegments++;
                                if ((usedSegments == lenSegments) || (IsTheSamePoint(lRoute[0], lRoute[lRoute.Count - 1])))
                                {
                                    lContourRoutes.Add(lRoute.ToArray());
                                    lRoute.Clear();
                                    bCombineReturn = true;
                                    break;
                                }
                                else
                                {
                                    continue;
                                }
                            }
                            else if ((aSegmentsMap[xNeighbor, yNeighbor][0] == 2) && (!aCombinedSegments[aSegmentsMap[xNeighbor, yNeighbor][2]]))
                            {
                                //Combine duplicate segment
                                lSegmentCandidate.Clear();

                                firstUnusedContourSegment = aSegmentsMap[xNeighbor, yNeighbor][2];
                                lSegmentCandidate.AddRange(lContourSegments[firstUnusedContourSegment]);
                                if (TryToCombineRoutes(ref lRoute, lSegmentCandidate))
                                {
                                    aCombinedSegments[firstUnusedContourSegment] = true;
                                    usedSegments++;
                                    if ((usedSegments == lenSegments) || (IsTheSamePoint(lRoute[0], lRoute[lRoute.Count - 1])))
                                    {
                                        lContourRoutes.Add(lRoute.ToArray());
                                        lRoute.Clear();
                                        bCombineReturn = true;
                                        break;
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                    // x+1,y+1
                    xNeighbor = Cell_X + 1;
                    yNeighbor = Cell_Y + 1;
                    // Diagonal neighbours need both indices in range.
                    if ((xNeighbor <= lenCols) && (yNeighbor <= lenRows))
                    {
                        if ((aSegmentsMap[xNeighbor, yNeighbor][0] > 0) && ((!aCombinedSegments[aSegmentsMap[xNeighbor, yNeighbor][1]]) || (aSegmentsMap[xNeighbor, yNeighbor][0] == 2)))
                        {
                            List<ContourPointXY> lSegmentCandidate = new List<ContourPointXY>(3);
                            firstUnusedContourSegment = aSegmentsMap[xNeighbor, yNeighbor][1];
                            lSegmentCandidate.AddRange(lContourSegments[firstUnusedContourSegment]);
                            if (!aCombinedSegments[firstUnusedContourSegment] && TryToCombineRoutes(ref lRoute, lSegmentCandidate))
                            {
                                aCombinedSegments[firstUnusedContourSegment] = true;
                                usedSegments++;
                                if ((usedSegments == lenSegments) || (IsTheSamePoint(lRoute[0], lRoute[lRoute.Count - 1])))
                                {
                                    lContourRoutes.Add(lRoute.ToArray());
                                    lRoute.Clear();
                                    bCombineReturn = true;
                                    break;
                                }
                                else
                                {
                                    continue;
                                }
                            }
                            else if ((aSegmentsMap[xNeighbor, yNeighbor][0] == 2) && (!aCombinedSegments[aSegmentsMap[xNeighbor, yNeighbor][2]]))
                            {
                                //Combine duplicate segment
                                lSegmentCandidate.Clear();

                                firstUnusedContourSegment = aSegmentsMap[xNeighbor, yNeighbor][2];
                                lSegmentCandidate.AddRange(lContourSegments[firstUnusedContourSegment]);
                                if (TryToCombineRoutes(ref lRoute, lSegmentCandidate))
                                {
                                    aCombinedSegments[firstUnusedContourSegment] = true;
                                    usedSegments++;
                                    if ((usedSegments == lenSegments) || (IsTheSamePoint(lRoute[0], lRoute[lRoute.Count - 1])))
                                    {
                                        lContourRoutes.Add(lRoute.ToArray());
                                        lRoute.Clear();
                                        bCombineReturn = true;
                                        break;
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                    // x-1,y+1
                    xNeighbor = Cell_X - 1;
                    yNeighbor = Cell_Y + 1;
                    if ((xNeighbor >= 0) && (yNeighbor <= lenRows))        
                    {
                        if ((aSegmentsMap[xNeighbor, yNeighbor][0] > 0) && ((!aCombinedSegments[aSegmentsMap[xNeighbor, yNeighbor][1]]) || (aSegmentsMap[xNeighbor, yNeighbor][0] == 2)))
                        {
                            List<ContourPointXY> lSegmentCandidate = new List<ContourPointXY>(3);
                            firstUnusedContourSegment = aSegmentsMap[xNeighbor, yNeighbor][1];
                            lSegmentCandidate.AddRange(lContourSegments[firstUnusedContourSegment]);
                            if (!aCombinedSegments[firstUnusedContourSegment] && TryToCombineRoutes(ref lRoute, lSegmentCandidate))
                            {
                                aCombinedSegments[firstUnusedContourSegment] = true;
                                usedSegments++;
                                if ((usedSegments == lenSegments) || (IsTheSamePoint(lRoute[0], lRoute[lRoute.Count - 1])))
                                {
                                    lContourRoutes.Add(lRoute.ToArray());
                                    lRoute.Clear();
                                    bCombineReturn = true;
                                    break;
                                }
                                else
                                {
                                    continue;
                                }
                            }
                            else if ((aSegmentsMap[xNeighbor, yNeighbor][0] == 2) && (!aCombinedSegments[aSegmentsMap[xNeighbor, yNeighbor][2]]))
                            {
                                //Combine duplicate segment
                                lSegmentCandidate.Clear();

                                firstUnusedContourSegment = aSegmentsMap[xNeighbor, yNeighbor][2];
                                lSegmentCandidate.AddRange(lContourSegments[firstUnusedContourSegment]);
                                if (TryToCombineRoutes(ref lRoute, lSegmentCandidate))
                                {
                                    aCombinedSegments[firstUnusedContourSegment] = true;
                                    usedSegments++;
                                    if ((usedSegments == lenSegments) || (IsTheSamePoint(lRoute[0], lRoute[lRoute.Count - 1])))
                                    {
                                        lContourRoutes.Add(lRoute.ToArray());
                                        lRoute.Clear();
                                        bCombineReturn = true;
                                        break;
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                    // x-1,y-1
                    xNeighbor = Cell_X - 1;
                    yNeighbor = Cell_Y - 1;
                    if ((xNeighbor >= 0) && (yNeighbor >= 0))
                    {
                        if ((aSegmentsMap[xNeighbor, yNeighbor][0] > 0) && ((!aCombinedSegments[aSegmentsMap[xNeighbor, yNeighbor][1]]) || (aSegmentsMap[xNeighbor, yNeighbor][0] == 2)))
                        {
                            List<ContourPointXY> lSegmentCandidate = new List<ContourPointXY>(3);
                            firstUnusedContourSegment = aSegmentsMap[xNeighbor, yNeighbor][1];
                            lSegmentCandidate.AddRange(lContourSegments[firstUnusedContourSegment]);
                            if (!aCombinedSegments[firstUnusedContourSegment] && TryToCombineRoutes(ref lRoute, lSegmentCandidate))
                            {
                                aCombinedSegments[firstUnusedContourSegment] = true;
                                usedSegments++;
                                if ((usedSegments == lenSegments) || (IsTheSamePoint(lRoute[0], lRoute[lRoute.Count - 1])))
                                {
                                    lContourRoutes.Add(lRoute.ToArray());
                                    lRoute.Clear();
                                    bCombineReturn = true;
                                    break;
                                }
                                else
                                {
                                    continue;
                                }
                            }
                            else if ((aSegmentsMap[xNeighbor, yNeighbor][0] == 2) && (!aCombinedSegments[aSegmentsMap[xNeighbor, yNeighbor][2]]))
                            {
                                //Combine duplicate segment
                                lSegmentCandidate.Clear();

                                firstUnusedContourSegment = aSegmentsMap[xNeighbor, yNeighbor][2];
                                lSegmentCandidate.AddRange(lContourSegments[firstUnusedContourSegment]);
                                if (TryToCombineRoutes(ref lRoute, lSegmentCandidate))
                                {
                                    aCombinedSegments[firstUnusedContourSegment] = true;
                                    usedSegments++;
                                    if ((usedSegments == lenSegments) || (IsTheSamePoint(lRoute[0], lRoute[lRoute.Count - 1])))
                                    {
                                        lContourRoutes.Add(lRoute.ToArray());
                                        lRoute.Clear();
                                        bCombineReturn = true;
                                        break;
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                    // x+1,y-1
                    xNeighbor = Cell_X + 1;
                    yNeighbor = Cell_Y - 1;
                    if ((xNeighbor <= lenCols) && (yNeighbor >= 0))
                    {
                        if ((aSegmentsMap[xNeighbor, yNeighbor][0] > 0) && ((!aCombinedSegments[aSegmentsMap[xNeighbor, yNeighbor][1]]) || (aSegmentsMap[xNeighbor, yNeighbor][0] == 2)))
                        {
                            List<ContourPointXY> lSegmentCandidate = new List<ContourPointXY>(3);
                            firstUnusedContourSegment = aSegmentsMap[xNeighbor, yNeighbor][1];
                            lSegmentCandidate.AddRange(lContourSegments[firstUnusedContourSegment]);
                            if (!aCombinedSegments[firstUnusedContourSegment] && TryToCombineRoutes(ref lRoute, lSegmentCandidate))
                            {
                                aCombinedSegments[firstUnusedContourSegment] = true;
                                usedSegments++;
                                if ((usedSegments == lenSegments) || (IsTheSamePoint(lRoute[0], lRoute[lRoute.Count - 1])))
                                {
                                    lContourRoutes.Add(lRoute.ToArray());
                                    lRoute.Clear();
                                    bCombineReturn = true;
                                    break;
                                }
                                else
                                {
                                    continue;
                                }
                            }
                            else if ((aSegmentsMap[xNeighbor, yNeighbor][0] == 2) && (!aCombinedSegments[aSegmentsMap[xNeighbor, yNeighbor][2]]))
                            {
                                //Combine duplicate segment
                                lSegmentCandidate.Clear();

                                firstUnusedContourSegment = aSegmentsMap[xNeighbor, yNeighbor][2];
                                lSegmentCandidate.AddRange(lContourSegments[firstUnusedContourSegment]);
                                if (TryToCombineRoutes(ref lRoute, lSegmentCandidate))
                                {
                                    aCombinedSegments[firstUnusedContourSegment] = true;
                                    usedSegments++;
                                    if ((usedSegments == lenSegments) || (IsTheSamePoint(lRoute[0], lRoute[lRoute.Count - 1])))
                                    {
                                        lContourRoutes.Add(lRoute.ToArray());
                                        lRoute.Clear();
                                        bCombineReturn = true;
                                        break;
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                            }
                        }
                    }

                    // When no neighbour fits and the tail cell is not on the grid border, the
                    // route ends here as an open path, without returning to the seed.
                    if ((Cell_X != lenCols) && (Cell_Y != lenRows) && (Cell_X != 0) && (Cell_Y != 0))
                    {
                        break;
                    }

                    // On the border, the route may still extend from its seed end. The first time,
                    // the search restarts from the seed cell, where TryToCombineRoutes can
                    // prepend; the second time, the route ends.
                    if (bWasOriginalDivedeSegmentProcessed)
                    {
                        //if we got here we are out of track, but there is other segment to be processed
                        break;
                    }
                    else
                    {
                        firstUnusedContourSegment = initFirstUnusedSegment;
                        bWasOriginalDivedeSegmentProcessed = true;
                    }
                }
                // Routes that ended without closing or using up the segments are emitted here as
                // open paths.
                if (!bCombineReturn)
                {
                    lContourRoutes.Add(lRoute.ToArray());
                    lRoute.Clear();
                }
            }
            // Routes appear in the order they were finished.
            return lContourRoutes;
        }
    }
}
