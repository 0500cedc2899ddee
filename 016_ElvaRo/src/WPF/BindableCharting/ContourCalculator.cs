/*
 * Traces contour lines of a height grid at a requested level using a CONREC-style triangle scheme,
 * then chains the per-cell line pieces into longer routes. Data comes in either as ready
 * HeightData columns or as a 3D grid of world positions plus values. In the second case each
 * sample's X and Y become its column and row index. BuildContourLineRoutesForLevel shifts the
 * level by the stored offset. ContourCONREC then cuts every crossing cell into segments and
 * records them in a per-cell map, and SmarterConstructionOfRoutesFromSegments walks that map to
 * join segments whose endpoints coincide. Build3DContourLineRoutesForLevel maps the resulting
 * index-space points onto the world-space surface by barycentric interpolation.
 */
using System;
using System.Collections.Generic;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.Series3D;
using SharpDX;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.BindableCharting
{
	/// <summary>
	/// A grid sample: its position in the plane where contours are traced, and the value compared
	/// against the contour level.
	/// </summary>
	internal class HeightData
	{
		internal double X;
		internal double Y;
		internal double Height;

		/// <summary>
		/// The Series3D constructor uses this overload, passing column and row indices as X and Y.
		/// </summary>
		internal HeightData(double x, double y, double height)
		{
			X = x;
			Y = y;
			Height = height;
		}

		/// <summary>
		/// Copies the point's X, Y and Value, so contours come out in that point's own coordinates;
		/// the IntensityRenderingPoint overload below maps the same way.
		/// </summary>
		internal HeightData(IntensityPoint point)
		{
			X = point.X;
			Y = point.Y;
			Height = point.Value;

		}

		internal HeightData(IntensityRenderingPoint point)
		{
			X = point.X;
			Y = point.Y;
			Height = point.Value;

		}
	}

	internal class ContourSection
	{
		internal ContourPointXY Position; //Mouse - aproximate 3D position subjectivly guessed based on positon and value of its 4 enclosing GHD points

		//recent section allows for faster localization of mouse position ( no need to go throught whole list of regular sections)
		internal int VertexColIndex; //index of top left regular vertex of quad containing section ( indexes in GroundData array)
		internal int VertexRowIndex;// no surface list count exists to make all indexes consistent

		internal HeightData Point1; // first section point = entering from top or bottom
		internal HeightData Point2; // second section point
		internal bool Vertical; // ( "!Top" as Top is marked as true) orientation of surface - is it up-down or left-right, specifies how to interpolate aprxomiate (X,Y,Z) for mouse position
	}

	/// <summary>
	/// Plain 2D point used for every contour vertex; in the Series3D path its coordinates are
	/// fractional column and row indices.
	/// </summary>
	internal class ContourPointXY
	{
		internal double X;
		internal double Y;
	}

	/// <summary>
	/// Column and row of the grid cell a 3D contour point was interpolated in, attached to that
	/// point as its Tag.
	/// </summary>
	internal class PointCellInfo
	{
		internal int Column;
		internal int Row;
	}

	/// <summary>
	/// Holds one grid and one offset; each Build call recomputes contours from scratch and keeps no
	/// results between calls.
	/// </summary>
	internal class ContourCalculator
	{
		#region //--------  provide access to private members (SeriesXY internally use it as encapsulated class)

		/// <summary>
		/// Indexed [column][row]. Row counts are always read from column 0, so every column must be
		/// as long as the first.
		/// </summary>
		private HeightData[][] m_heightData;
		/// <summary>
		/// Added to each level passed to the Build methods before tracing.
		/// </summary>
		private double m_dOffsetLevel;

		/// <summary>
		/// World coordinates of each grid vertex, indexed [column, row]; only the Series3D
		/// constructor fills them, and Build3DContourLineRoutesForLevel reads them.
		/// </summary>
		private double[,] m_2daSurfX;
		private double[,] m_2daSurfY;
		private double[,] m_2daSurfZ;

		/// <summary>
		/// Manhattan-distance tolerance for endpoint equality. It can be this small because shared
		/// endpoints are computed from the same corner data in each cell and come out bit-identical
		/// (see the interpolation helpers in ContourCONREC).
		/// </summary>
		private double EPSILON = 1e-15;



		#endregion

		#region//-----  constructors   ---

		//constructor for SeriesXY
		internal ContourCalculator(HeightData[][] data, double offset)
		{
			// The array is kept by reference, not copied, so later changes to its elements show up
			// in later contour runs.
			m_heightData = data;
			m_dOffsetLevel = offset;
		}

		//constructor for Series3D
		internal ContourCalculator(Vector3[][] aGridCoordsW, double[][] Value, double offset)
		{
			m_dOffsetLevel = offset;
			int iNumCol = aGridCoordsW.Length;
			// Row count comes from column 0; the grid must be non-empty and rectangular.
			int iNumRow = aGridCoordsW[0].Length;

			m_2daSurfX = new double[iNumCol, iNumRow];
			m_2daSurfY = new double[iNumCol, iNumRow];
			m_2daSurfZ = new double[iNumCol, iNumRow];

			m_heightData = new HeightData[iNumCol][];
			for (int i = 0; i < iNumCol; i++)
			{
				m_heightData[i] = new HeightData[iNumRow];
				for (int j = 0; j < iNumRow; j++)
				{

					// X and Y of each sample are its column and row index, so contours are traced
					// in index space; the Vector3 positions only go into the three surface arrays
					// for the later 3D mapping.
					m_heightData[i][j] = new HeightData(i, j, Value[i][j]);

					m_2daSurfX[i, j] = aGridCoordsW[i][j].X;
					m_2daSurfY[i, j] = aGridCoordsW[i][j].Y;
					m_2daSurfZ[i, j] = aGridCoordsW[i][j].Z;
				}
			}
		}
		//------------------------------------------------------------------------------
		internal List<ContourPointXY[]> BuildContourLineRoutesForLevel(double level)
		{
			// The offset shifts the requested level; for example, level 5 with an offset of 2
			// traces height 7.
			level += m_dOffsetLevel;

			// Returns null when no cell crosses the level, otherwise one point array per joined
			// route.
			return ContourCONREC(m_heightData, level);

		}//End

		//-----------------------------------------------------------------------------
		internal List<SeriesPoint3D[]> Build3DContourLineRoutesForLevel(double level)
		{
			// Reuses the 2D tracing, whose points are fractional column and row indices when the
			// Series3D constructor built the grid.
			List<ContourPointXY[]> aInOutRoutes = BuildContourLineRoutesForLevel(level);

			// Stays empty, not null, when no contour exists.
			List<SeriesPoint3D[]> aRouts3D = new List<SeriesPoint3D[]>(10);

			if (aInOutRoutes != null)
			{
				int iNumCol = m_heightData.Length;
				int iNumRow = m_heightData[0].Length;

				for (int k = 0; k < aInOutRoutes.Count; k++)
				{
					ContourPointXY[] aRoute2D = aInOutRoutes[k];
					SeriesPoint3D[] aRout3D = new SeriesPoint3D[aRoute2D.Length];

					for (int i = 0; i < aRoute2D.Length; i++)
					{
						double X1, X2, Y1, Y2;

						double x = aRoute2D[i].X;
						double y = aRoute2D[i].Y;

						// Clamping keeps points that lie just past the grid edge inside the cell
						// loop's range.
						if (x < 0)
							x = 0;

						if (x > iNumCol - 1)
							x = iNumCol - 1;

						if (y < 0)
							y = 0;

						if (y > iNumRow - 1)
							y = iNumRow - 1;

						// Cell bounds are inclusive, so a point on a shared cell edge matches
						// several cells. The last match (highest column, then highest row) writes
						// the result and the Tag.
						for (int col = 0; col < iNumCol - 1; col++)
						{
							X1 = col;
							X2 = col + 1;
							if (x >= X1 && x <= X2)
							{
								for (int row = 0; row < iNumRow - 1; row++)
								{
									Y1 = row;
									Y2 = row + 1;
									if (y >= Y1 && y <= Y2)
									{
										// barycentric weights of (x, y) in the triangle (X1, Y1), (X2, Y2), (X2, Y1)
										double Ax = X1, Bx = X2, Cx = X2, Ay = Y1, By = Y2, Cy = Y1;

										// For this triangle the divisor is always -1, giving V =
										// X2 - x and W = y - Y1. For x = col + 0.75 and y = row +
										// 0.25 this gives V = 0.25, W = 0.25 and U = 0.5, all in
										// range, so the point lies in the half holding vertex (X2,
										// Y1).
										double Denom = ((By - Cy) * (Ax - Cx)) + ((Cx - Bx) * (Ay - Cy));

										double retV = (((By - Cy) * (x - Cx)) + ((Cx - Bx) * (y - Cy))) / Denom;
										double retW = (((Cy - Ay) * (x - Cx)) + ((Ax - Cx) * (y - Cy))) / Denom;
										double retU = 1 - retV - retW;

										// The small negative slack lets points lying exactly on
										// the diagonal pass despite rounding.
										double limMin = -0.000001, limMax = 1.0;

										// If neither triangle accepts the point, its 3D position
										// stays at the origin.
										double outX = 0;
										double outY = 0;
										double outZ = 0;
										if (retV > limMin && retV <= limMax && retW > limMin && retW <= limMax && retU > limMin && retU <= limMax)
										{
											// V, W and U weight the world vertices (col, row),
											// (col+1, row+1) and (col+1, row), matching the index
											// vertices A, B and C.
											outX = (retV * m_2daSurfX[col, row]) + (retW * m_2daSurfX[col + 1, row + 1]) + (retU * m_2daSurfX[col + 1, row]);
											outY = (retV * m_2daSurfY[col, row]) + (retW * m_2daSurfY[col + 1, row + 1]) + (retU * m_2daSurfY[col + 1, row]);
											outZ = (retV * m_2daSurfZ[col, row]) + (retW * m_2daSurfZ[col + 1, row + 1]) + (retU * m_2daSurfZ[col + 1, row]);
										}
										else
										{
											// the other triangle (X1, Y1), (X2, Y2), (X1, Y2)
											Cx = X1;
											Cy = Y2;

											// Here the divisor is 1, giving V = Y2 - y and W = x -
											// X1. For x = col + 0.25 and y = row + 0.75 the first
											// test failed (U = -0.5); this one gives V = 0.25, W =
											// 0.25, U = 0.5.
											Denom = ((By - Cy) * (Ax - Cx)) + ((Cx - Bx) * (Ay - Cy));

											retV = (((By - Cy) * (x - Cx)) + ((Cx - Bx) * (y - Cy))) / Denom;
											retW = (((Cy - Ay) * (x - Cx)) + ((Ax - Cx) * (y - Cy))) / Denom;
											retU = 1 - retV - retW;

											if (retV > limMin && retV <= limMax && retW > limMin && retW <= limMax && retU > limMin && retU <= limMax)
											{
												// U now weights vertex (col, row+1), the C of the
												// second triangle.
												outX = (retV * m_2daSurfX[col, row]) + (retW * m_2daSurfX[col + 1, row + 1]) + (retU * m_2daSurfX[col, row + 1]);
												outY = (retV * m_2daSurfY[col, row]) + (retW * m_2daSurfY[col + 1, row + 1]) + (retU * m_2daSurfY[col, row + 1]);
												outZ = (retV * m_2daSurfZ[col, row]) + (retW * m_2daSurfZ[col + 1, row + 1]) + (retU * m_2daSurfZ[col, row + 1]);
											}
										}
										aRout3D[i] = new SeriesPoint3D();
										aRout3D[i].X = outX;
										aRout3D[i].Y = outY;
										aRout3D[i].Z = outZ;

										PointCellInfo pci = new PointCellInfo();
										pci.Column = col;
										pci.Row = row;
										// Tag records the cell the point was interpolated in.
										aRout3D[i].Tag = pci;
									}
								}
							}
						}


					}
					aRouts3D.Add(aRout3D);
				}
			}

			return aRouts3D;
		}


		#endregion

		#region//----------------------        Contour CONREC

		//adapted from the CONREC contouring algorithm
		private List<ContourPointXY[]> ContourCONREC(HeightData[][] d, double z)
		{
			// Parallel to lContourSegments: entry n holds the {column, row} of the cell that
			// produced segment n.
			List<int[]> listSegmentCell = new List<int[]>(200);
			List<ContourPointXY[]> lContourSegments = new List<ContourPointXY[]>(200);

			//i stands for col j stands for row, ( nIndex is actual counter)
			int nIndex = 0;

			// End points of the current segment: (lastxs, lastys) is its start and (lastX, lastY)
			// its end.
			double lastX = 0.0, lastY = 0.0;
			double lastxs = 0.0, lastys = 0.0;

			/*
			*  h[] array in cont() function stores the above, with h[m-1] corresponding to
			*  data point (i,j), h[(m+1)%5] = (i+1,j), h[(m+2)%5] = (i+1,j+1)
			*  and h[(m+3)%5] = (i,j+1).
			*  original name :h[5]
			*/
			double[] valuesH = new double[5];
			/*
			*  sh[] is another indicator of relative height of unit
			*  square, according to sh[i] = SIGN(h[i])
			*  the sign function, +/- 1 for pos/neg h[], 0 for h[i]=0.
			*  original name :sh[5]
			*  
			*/
			int[] signSH = new int[5];
			/*
			* Coordinates of grid points where data was taken
			*/
			double[] Cvh = new double[5];
			// Cvh holds the Y and Rvh the X of each of the five triangle vertices, indexed like
			// valuesH.
			double[] Rvh = new double[5];

			// original xh[5]
			/***************************************/
			int ilb, iub, jlb, jub;
			// i runs over columns 0..iub and j over rows 0..jub. Cells are named by their
			// lower-index corner, so there are iub by jub cells.
			ilb = jlb = 0;

			iub = d.Length - 1;
			jub = d[0].Length - 1;
			/***************************************/

			int[] ip = new int[] { 0, 1, 1, 0 };
			// Offsets for vertices 1..4: (i,j), (i+1,j), (i+1,j+1), (i,j+1), going round the cell;
			// vertex 0 is the centre.
			int[] jp = new int[] { 0, 0, 1, 1 };
			/*
			* iNumOfRoutes : 0=no line, 1..3=line between two vertices,
			* 4..6=line between a vertex and the opposite side,
			* 7..9=line between two sides
			* 
			* original  name   iacoss  (case)
			*/
			int[, ,] iNumRout_A = new int[,,] {{{0, 0,8}, {0,2,5}, {7,6,9}},
											   {{0,3,4},{1,3,1},{4,3,0}},
											   {{9,6,7}, {5,2,0}, {8,0,0}}};

			// function declarations within function
			Func<int, int, double> vintp_v1_v2 = (int p1, int p2) => (valuesH[p2] * Cvh[p1] - valuesH[p1] * Cvh[p2]) / (valuesH[p2] - valuesH[p1]);

			// Both helpers return where the linear interpolation of valuesH between vertices p1
			// and p2 reaches zero; values -1 and 3 at coordinates 0 and 1 give (3*0 - (-1)*1) / 4
			// = 0.25. The table only picks edges whose ends have opposite signs, so the divisor is
			// never zero. Swapping p1 and p2 negates numerator and divisor exactly, so
			// neighbouring triangles get identical points on a shared edge.
			Func<int, int, double> rintp_r1_r2 = (int p1, int p2) => (valuesH[p2] * Rvh[p1] - valuesH[p1] * Rvh[p2]) / (valuesH[p2] - valuesH[p1]);

			// segments map collecting the contour segments already constructed
			int[,][] iSegmentsMap = new int[iub, jub][];
			for (int i = 0; i < iub; i++)
				for (int j = 0; j < jub; j++)
					// not yet constructed segments
					iSegmentsMap[i, j] = new int[] { 0, -1, -1 };

			double hmin, hmax;

			// Rows are walked from the last down to 0 and columns upward; this order fixes the
			// segment indices stored in the map.
			for (int j = jub - 1; j >= jlb; j--)
			{
				for (int i = ilb; i <= iub - 1; i++)
				{
					double h0 = d[i][j].Height;        //top left
					double h1 = d[i][j + 1].Height;    //bottom left
					double h2 = d[i + 1][j].Height;    //top right
					double h3 = d[i + 1][j + 1].Height;//bottom right

					// (hmin, hmax) =  (minimum, maximum height) among the four data grid points surrounding height 'z'
					hmin = h0; if (h1 < hmin) hmin = h1; if (h2 < hmin) hmin = h2; if (h3 < hmin) hmin = h3;
					// The bounds test is inclusive, so a cell touching the level only at a corner
					// still reaches the triangle tests, where the table may yield no segment.
					hmax = h0; if (h1 > hmax) hmax = h1; if (h2 > hmax) hmax = h2; if (h3 > hmax) hmax = h3;

					// indicator of the occurrence of height 'z' in the current grid
					if ((hmax >= z) && (hmin <= z))
					{
						// Counts down so that the four corners are filled before index 0, the
						// centre, averages them.
						for (int k = 4; k >= 0; k--)
						{
							if (k > 0)
							{
								// ip and jp are read at k-1 because index 0 of the vertex arrays
								// is reserved for the centre.
								HeightData p = d[i + ip[k - 1]][j + jp[k - 1]];
								// Stored relative to the level, so its sign tells whether the
								// vertex is above, on or below it.
								valuesH[k] = p.Height - z;
								Cvh[k] = p.Y;
								Rvh[k] = p.X;
							}
							else
							{
								// The centre takes the mean of the four corners and splits the
								// cell into four triangles that share it.
								valuesH[0] = 0.25f * (valuesH[1] + valuesH[2] + valuesH[3] + valuesH[4]);
								Cvh[0] = 0.25f * (Cvh[1] + Cvh[2] + Cvh[3] + Cvh[4]);
								Rvh[0] = 0.25f * (Rvh[1] + Rvh[2] + Rvh[3] + Rvh[4]);
							}

							// sign indicator of the relative height of the height value 'z'
							if (valuesH[k] > 0)
								signSH[k] = 1;
							else if (valuesH[k] < 0)
								signSH[k] = -1;
							else
								signSH[k] = 0;
						}
						// Pieces from the four triangles are merged into at most two routes per
						// cell: segmentRoute and the buffer.
						List<ContourPointXY> segmentRoute = new List<ContourPointXY>(2);
						List<ContourPointXY> segmentRouteBufor = new List<ContourPointXY>(2);
						int segmentCounter = 0;
						// Triangle m uses corner m, the centre, and the next corner round the cell
						// (4 wraps to 1).
						for (int m = 1; m <= 4; m++)
						{
							ContourPointXY p1 = new ContourPointXY();
							ContourPointXY p2 = new ContourPointXY();

							int k = m;
							int k1 = 0;
							int k2;
							if (m == 4)
								k2 = 1;
							else
								k2 = m + 1;

							// Each vertex's sign plus 1 indexes the table. For example, corner k
							// below (-1), centre above (+1) and corner k2 below (-1) pick [0,2,0]
							// = 7, a segment from edge k-centre to edge centre-k2.
							switch (iNumRout_A[signSH[k] + 1, signSH[k1] + 1, signSH[k2] + 1])
							{
								case 0:
									// continue skips the counter, so a triangle without a crossing
									// adds nothing.
									continue;
								case 1:
									lastys = Cvh[k];
									lastxs = Rvh[k];

									lastY = Cvh[k1];
									lastX = Rvh[k1];
									break;
								case 2:
									lastys = Cvh[k1];
									lastxs = Rvh[k1];

									lastY = Cvh[k2];
									lastX = Rvh[k2];
									break;
								case 3:
									lastys = Cvh[k2];
									lastxs = Rvh[k2];

									lastY = Cvh[k];
									lastX = Rvh[k];
									break;

								case 4:
									lastys = Cvh[k];
									lastxs = Rvh[k];

									lastY = vintp_v1_v2(k1, k2);
									lastX = rintp_r1_r2(k1, k2);
									break;

								case 5:
									lastys = Cvh[k1];
									lastxs = Rvh[k1];

									lastY = vintp_v1_v2(k2, k);
									lastX = rintp_r1_r2(k2, k);
									break;
								case 6:
									lastys = Cvh[k2];
									lastxs = Rvh[k2];

									lastY = vintp_v1_v2(k, k1);
									lastX = rintp_r1_r2(k, k1);
									break;
								case 7:
									lastys = vintp_v1_v2(k, k1);
									lastxs = rintp_r1_r2(k, k1);

									lastY = vintp_v1_v2(k1, k2);
									lastX = rintp_r1_r2(k1, k2);
									break;
								case 8:
									lastys = vintp_v1_v2(k1, k2);
									lastxs = rintp_r1_r2(k1, k2);

									lastY = vintp_v1_v2(k2, k);
									lastX = rintp_r1_r2(k2, k);
									break;
								case 9:
									lastys = vintp_v1_v2(k2, k);
									lastxs = rintp_r1_r2(k2, k);

									lastY = vintp_v1_v2(k, k1);
									lastX = rintp_r1_r2(k, k1);
									break;
							}

							//current segment
							segmentCounter++;

							p1.X = lastxs; p1.Y = lastys;
							p2.X = lastX; p2.Y = lastY;

							// The first two segments are kept apart because they need not share an
							// endpoint; joining them is tried later.
							if (segmentCounter == 1)
							{
								segmentRoute.Add(p1);
								segmentRoute.Add(p2);
							}
							else if (segmentCounter == 2)
							{
								segmentRouteBufor.Add(p1);
								segmentRouteBufor.Add(p2);
							}
							else
							{
								// From the third segment on, each is joined to the route or to the
								// buffer. If it touches neither, route and buffer are tried
								// against each other, and on success the new segment takes the
								// buffer's place.
								List<ContourPointXY> segmentRoute_LastSegm = new List<ContourPointXY>(2);
								segmentRoute_LastSegm.Add(p1);
								segmentRoute_LastSegm.Add(p2);

								if (!TryToCombineRoutes(ref segmentRoute, segmentRoute_LastSegm))
									if (!TryToCombineRoutes(ref segmentRouteBufor, segmentRoute_LastSegm))
										if (TryToCombineRoutes(ref segmentRoute, segmentRouteBufor))
											segmentRouteBufor = segmentRoute_LastSegm;
							}
						}

						if (segmentCounter > 0)
						{
							// Marks the cell as holding contour data for the route-building step.
							iSegmentsMap[i, j][0] = 1;
							int[] cell = new int[] { i, j };
							// With two pieces, the buffer is joined to the route if they share an
							// end. Otherwise the buffer is stored first as its own segment, its
							// index goes to slot 2, and the cell gets state 2.
							if (segmentCounter > 1)
								if (!TryToCombineRoutes(ref segmentRoute, segmentRouteBufor))
								{
									nIndex = nIndex + 1;
									lContourSegments.Add(segmentRouteBufor.ToArray());
									listSegmentCell.Add(cell);
									iSegmentsMap[i, j][2] = nIndex - 1;

									// twe had to build two segments, unsure about routing
									iSegmentsMap[i, j][0] = 2;
								}

							// nIndex equals lContourSegments.Count after each Add, so nIndex - 1
							// is the index just added.
							nIndex = nIndex + 1;
							lContourSegments.Add(segmentRoute.ToArray());
							listSegmentCell.Add(cell);
							iSegmentsMap[i, j][1] = nIndex - 1;
						}
					}
				}
			}

			// Joins the per-cell segments into routes; yields null when no cell crossed the level.
			return SmarterConstructionOfRoutesFromSegments(lContourSegments, iSegmentsMap, listSegmentCell);
		}

		//-----------------------------------------------------------------------------
		//Problem: c'mon? It is pain in the ass to determine what and where should be combined to get a route


		//routes may combine in two ways 
		//route 1        A--------B
		//                        |
		//route 2       C---------D
		private bool TryToCombineRoutes(ref List<ContourPointXY> lRoute1, List<ContourPointXY> lRoute2)
		{
			// Both lists must be non-empty, since their last elements are read. lRoute1 is
			// extended in place, and lRoute2 may be reversed in place, which the caller sees. For
			// example, lRoute1 [A,B] and lRoute2 [C,B] match end to end: lRoute2 becomes [B,C] and
			// lRoute1 becomes [A,B,C].
			int iRouteLength1 = lRoute1.Count;
			int iRouteLength2 = lRoute2.Count;

			// The end of lRoute1 meets the start of lRoute2, so lRoute2 is appended without its
			// shared first point.
			if (IsTheSamePoint(lRoute1[iRouteLength1 - 1], (lRoute2[0])))
			{
				lRoute1.AddRange(lRoute2.GetRange(1, iRouteLength2 - 1));
				return true;
			}

			if (IsTheSamePoint(lRoute1[iRouteLength1 - 1], (lRoute2[iRouteLength2 - 1])))
			{
				lRoute2.Reverse();
				lRoute1.AddRange(lRoute2.GetRange(1, iRouteLength2 - 1));
				return true;
			}

			// Both lists start at the shared point, so lRoute2 is reversed and all but its last
			// point (now the shared one) is prepended.
			if (IsTheSamePoint(lRoute1[0], (lRoute2[0])))
			{
				lRoute2.Reverse();
				lRoute1.InsertRange(0, lRoute2.GetRange(0, iRouteLength2 - 1));

				return true;
			}

			// lRoute2 ends where lRoute1 starts, so lRoute2 is prepended without that last point.
			if (IsTheSamePoint(lRoute1[0], (lRoute2[iRouteLength2 - 1])))
			{
				lRoute1.InsertRange(0, lRoute2.GetRange(0, iRouteLength2 - 1));

				return true;
			}


			//or
			//route 1        A        C
			//                |        |
			//route 2       B        D

			return false;
		}

		private bool IsTheSamePoint(ContourPointXY A, ContourPointXY B)
		{
			double distance = Math.Abs(A.X - B.X) + Math.Abs(A.Y - B.Y);

			return distance < EPSILON;
		}

		/// <summary>
		/// Chains segments greedily. Starting from the lowest-index unused segment, it searches the
		/// eight cells around the last-joined segment's cell for a segment sharing an endpoint,
		/// appends or prepends it, and continues from that segment's cell. A route ends when it
		/// closes, when all segments are used, or when no neighbour fits; remaining segments then
		/// start new routes, so each segment lands in exactly one output array.
		/// </summary>
		private List<ContourPointXY[]> SmarterConstructionOfRoutesFromSegments(List<ContourPointXY[]> lContourSegments,
																				int[,][] aSegmentsMap, List<int[]> listSegmentCell)
		{
			int routesCount = lContourSegments.Count;
			// Returns null, not an empty list, when no segment exists.
			if (routesCount == 0)
				return null;

			// Upper bounds are the last valid cell indices, so the neighbour tests below compare
			// with <=.
			int maxGridCol = aSegmentsMap.GetUpperBound(0);
			int maxGridRow = aSegmentsMap.GetUpperBound(1);

			List<ContourPointXY[]> lCombinedSegments = new List<ContourPointXY[]>(10);
			List<ContourPointXY> lSingleCombined = new List<ContourPointXY>(100);

			//a bitmap describing which segments were already combined
			bool[] aSegmentsCombined = new bool[routesCount];


			//strart with segment 0
			int numberOfsegments = 0;

			// numberOfsegments counts the segments already placed; the loop ends once each has
			// joined some route.
			while (numberOfsegments < routesCount)
			{
				int nSegmenInd = 0;
				// Finds the first unused segment; one must exist while fewer than routesCount are
				// placed.
				for (; aSegmentsCombined[nSegmenInd]; nSegmenInd++)
					;

				bool swichedDirection = false;//"false" for going over the grid column by column, started from column0, "true" otherwise, started from greates column index 
				// Remembered so the search can restart from the first segment's cell and extend
				// the route at its other end.
				int beginLabel = nSegmenInd;
				ContourPointXY[] lSegment = lContourSegments[nSegmenInd];
				lSingleCombined.AddRange(lSegment);
				aSegmentsCombined[nSegmenInd] = true;

				numberOfsegments++;

				while (true)
				{
					// scanning through 8 neighbour cells for fitted segments
					int col = listSegmentCell[nSegmenInd][0];
					// The cell of the most recently joined segment. Its neighbours are tried in
					// the order col+1, row+1, col-1, row-1, then the four diagonals.
					int row = listSegmentCell[nSegmenInd][1];

					int next_col = col + 1;
					// Every neighbour block follows one pattern: try the cell's first segment if
					// it is unused, then its second when the cell holds two. After a join the
					// search moves to the new segment's cell, unless the route has closed on
					// itself or no segments remain.
					if (next_col <= maxGridCol && aSegmentsMap[next_col, row][0] > 0)
					{
						// A cell in state 2 is entered even when its first segment is used, to
						// reach the second.
						if (!aSegmentsCombined[aSegmentsMap[next_col, row][1]] || aSegmentsMap[next_col, row][0] == 2)
						{
							List<ContourPointXY> lTryToFitSegment = new List<ContourPointXY>(3);

							// nSegmenInd is overwritten even if the join fails; it is read again
							// only after a successful join or after it is reset to beginLabel.
							nSegmenInd = aSegmentsMap[next_col, row][1];
							lTryToFitSegment.AddRange(lContourSegments[nSegmenInd]);
							if (!aSegmentsCombined[nSegmenInd] && TryToCombineRoutes(ref lSingleCombined, lTryToFitSegment))
							{
								aSegmentsCombined[nSegmenInd] = true;
								numberOfsegments++;
								// Closed means the first and last points coincide, as for a ring
								// around a peak; such a route cannot grow further.
								if (numberOfsegments != routesCount && !IsTheSamePoint(lSingleCombined[0], lSingleCombined[lSingleCombined.Count - 1]))
									continue;
								else
									break;
							}
							// we have two separate segments in a grid cell, may be connected by segment at other end of it
							if (aSegmentsMap[next_col, row][0] == 2 && !aSegmentsCombined[aSegmentsMap[next_col, row][2]])
							{
								lTryToFitSegment.Clear();
								nSegmenInd = aSegmentsMap[next_col, row][2];
								lTryToFitSegment.AddRange(lContourSegments[nSegmenInd]);
								if (TryToCombineRoutes(ref lSingleCombined, lTryToFitSegment))
								{
									aSegmentsCombined[nSegmenInd] = true;
									numberOfsegments++;
									if (numberOfsegments != routesCount && !IsTheSamePoint(lSingleCombined[0], lSingleCombined[lSingleCombined.Count - 1]))
										continue;
									else
										break;
								}
							}
						}
					}
					int next_row = row + 1;
					if (next_row <= maxGridRow && aSegmentsMap[col, next_row][0] > 0)
					{
						if (!aSegmentsCombined[aSegmentsMap[col, next_row][1]] || aSegmentsMap[col, next_row][0] == 2)
						{
							List<ContourPointXY> lTryToFitSegment = new List<ContourPointXY>(3);

							nSegmenInd = aSegmentsMap[col, next_row][1];
							lTryToFitSegment.AddRange(lContourSegments[nSegmenInd]);
							if (!aSegmentsCombined[nSegmenInd] && TryToCombineRoutes(ref lSingleCombined, lTryToFitSegment))
							{
								aSegmentsCombined[nSegmenInd] = true;
								numberOfsegments++;
								if (numberOfsegments != routesCount && !IsTheSamePoint(lSingleCombined[0], lSingleCombined[lSingleCombined.Count - 1]))
									continue;
								else
									break;
							}
							if (aSegmentsMap[col, next_row][0] == 2 && !aSegmentsCombined[aSegmentsMap[col, next_row][2]])
							{
								lTryToFitSegment.Clear();
								nSegmenInd = aSegmentsMap[col, next_row][2];
								lTryToFitSegment.AddRange(lContourSegments[nSegmenInd]);
								if (TryToCombineRoutes(ref lSingleCombined, lTryToFitSegment))
								{
									aSegmentsCombined[nSegmenInd] = true;
									numberOfsegments++;
									if (numberOfsegments != routesCount && !IsTheSamePoint(lSingleCombined[0], lSingleCombined[lSingleCombined.Count - 1]))
										continue;
									else
										break;
								}
							}
						}
					}
					int prev_col = col - 1;
					if (prev_col >= 0 && aSegmentsMap[prev_col, row][0] > 0)
					{
						if (!aSegmentsCombined[aSegmentsMap[prev_col, row][1]] || aSegmentsMap[prev_col, row][0] == 2)
						{
							List<ContourPointXY> lTryToFitSegment = new List<ContourPointXY>(3);

							nSegmenInd = aSegmentsMap[prev_col, row][1];
							lTryToFitSegment.AddRange(lContourSegments[nSegmenInd]);
							if (!aSegmentsCombined[nSegmenInd] && TryToCombineRoutes(ref lSingleCombined, lTryToFitSegment))
							{
								aSegmentsCombined[nSegmenInd] = true;
								numberOfsegments++;
								if (numberOfsegments != routesCount && !IsTheSamePoint(lSingleCombined[0], lSingleCombined[lSingleCombined.Count - 1]))
									continue;
								else
									break;
							}
							if (aSegmentsMap[prev_col, row][0] == 2 && !aSegmentsCombined[aSegmentsMap[prev_col, row][2]])
							{
								lTryToFitSegment.Clear();
								nSegmenInd = aSegmentsMap[prev_col, row][2];
								lTryToFitSegment.AddRange(lContourSegments[nSegmenInd]);
								if (TryToCombineRoutes(ref lSingleCombined, lTryToFitSegment))
								{
									aSegmentsCombined[nSegmenInd] = true;
									numberOfsegments++;
									if (numberOfsegments != routesCount && !IsTheSamePoint(lSingleCombined[0], lSingleCombined[lSingleCombined.Count - 1]))
										continue;
									else
										break;
								}
							}
						}
					}
					int prev_row = row - 1;
					if (prev_row >= 0 && aSegmentsMap[col, prev_row][0] > 0)
					{
						if (!aSegmentsCombined[aSegmentsMap[col, prev_row][1]] || aSegmentsMap[col, prev_row][0] == 2)
						{
							List<ContourPointXY> lTryToFitSegment = new List<ContourPointXY>(3);

							nSegmenInd = aSegmentsMap[col, prev_row][1];
							lTryToFitSegment.AddRange(lContourSegments[nSegmenInd]);
							if (!aSegmentsCombined[nSegmenInd] && TryToCombineRoutes(ref lSingleCombined, lTryToFitSegment))
							{
								aSegmentsCombined[nSegmenInd] = true;
								numberOfsegments++;
								if (numberOfsegments != routesCount && !IsTheSamePoint(lSingleCombined[0], lSingleCombined[lSingleCombined.Count - 1]))
									continue;
								else
									break;
							}
							if (aSegmentsMap[col, prev_row][0] == 2 && !aSegmentsCombined[aSegmentsMap[col, prev_row][2]])
							{
								lTryToFitSegment.Clear();
								nSegmenInd = aSegmentsMap[col, prev_row][2];
								lTryToFitSegment.AddRange(lContourSegments[nSegmenInd]);
								if (TryToCombineRoutes(ref lSingleCombined, lTryToFitSegment))
								{
									aSegmentsCombined[nSegmenInd] = true;
									numberOfsegments++;
									if (numberOfsegments != routesCount && !IsTheSamePoint(lSingleCombined[0], lSingleCombined[lSingleCombined.Count - 1]))
										continue;
									else
										break;
								}
							}
						}
					}

					// The diagonal neighbours come after the four edge neighbours, so a segment in
					// an edge-sharing cell is tried first.
					next_col = col + 1;
					next_row = row + 1;
					if (next_col <= maxGridCol && next_row <= maxGridRow && aSegmentsMap[next_col, next_row][0] > 0)
					{
						if (!aSegmentsCombined[aSegmentsMap[next_col, next_row][1]] || aSegmentsMap[next_col, next_row][0] == 2)
						{
							List<ContourPointXY> lTryToFitSegment = new List<ContourPointXY>(3);

							nSegmenInd = aSegmentsMap[next_col, next_row][1];
							lTryToFitSegment.AddRange(lContourSegments[nSegmenInd]);
							if (!aSegmentsCombined[nSegmenInd] && TryToCombineRoutes(ref lSingleCombined, lTryToFitSegment))
							{
								aSegmentsCombined[nSegmenInd] = true;
								numberOfsegments++;
								if (numberOfsegments != routesCount && !IsTheSamePoint(lSingleCombined[0], lSingleCombined[lSingleCombined.Count - 1]))
									continue;
								else
									break;
							}
							if (aSegmentsMap[next_col, next_row][0] == 2 && !aSegmentsCombined[aSegmentsMap[next_col, next_row][2]])
							{
								lTryToFitSegment.Clear();
								nSegmenInd = aSegmentsMap[next_col, next_row][2];
								lTryToFitSegment.AddRange(lContourSegments[nSegmenInd]);
								if (TryToCombineRoutes(ref lSingleCombined, lTryToFitSegment))
								{
									aSegmentsCombined[nSegmenInd] = true;
									numberOfsegments++;
									if (numberOfsegments != routesCount && !IsTheSamePoint(lSingleCombined[0], lSingleCombined[lSingleCombined.Count - 1]))
										continue;
									else
										break;
								}
							}
						}
					}

					prev_col = col - 1;
					next_row = row + 1;
					if (prev_col >= 0 && next_row <= maxGridRow && aSegmentsMap[prev_col, next_row][0] > 0)
					{
						if (!aSegmentsCombined[aSegmentsMap[prev_col, next_row][1]] || aSegmentsMap[prev_col, next_row][0] == 2)
						{
							List<ContourPointXY> lTryToFitSegment = new List<ContourPointXY>(3);

							nSegmenInd = aSegmentsMap[prev_col, next_row][1];
							lTryToFitSegment.AddRange(lContourSegments[nSegmenInd]);
							if (!aSegmentsCombined[nSegmenInd] && TryToCombineRoutes(ref lSingleCombined, lTryToFitSegment))
							{
								aSegmentsCombined[nSegmenInd] = true;
								numberOfsegments++;
								if (numberOfsegments != routesCount && !IsTheSamePoint(lSingleCombined[0], lSingleCombined[lSingleCombined.Count - 1]))
									continue;
								else
									break;
							}
							if (aSegmentsMap[prev_col, next_row][0] == 2 && !aSegmentsCombined[aSegmentsMap[prev_col, next_row][2]])
							{
								lTryToFitSegment.Clear();
								nSegmenInd = aSegmentsMap[prev_col, next_row][2];
								lTryToFitSegment.AddRange(lContourSegments[nSegmenInd]);
								if (TryToCombineRoutes(ref lSingleCombined, lTryToFitSegment))
								{
									aSegmentsCombined[nSegmenInd] = true;
									numberOfsegments++;
									if (numberOfsegments != routesCount && !IsTheSamePoint(lSingleCombined[0], lSingleCombined[lSingleCombined.Count - 1]))
										continue;
									else
										break;
								}
							}
						}
					}

					prev_col = col - 1;
					prev_row = row - 1;
					if (prev_col >= 0 && prev_row >= 0 && aSegmentsMap[prev_col, prev_row][0] > 0)
					{
						if (!aSegmentsCombined[aSegmentsMap[prev_col, prev_row][1]] || aSegmentsMap[prev_col, prev_row][0] == 2)
						{
							List<ContourPointXY> lTryToFitSegment = new List<ContourPointXY>(3);

							nSegmenInd = aSegmentsMap[prev_col, prev_row][1];
							lTryToFitSegment.AddRange(lContourSegments[nSegmenInd]);
							if (!aSegmentsCombined[nSegmenInd] && TryToCombineRoutes(ref lSingleCombined, lTryToFitSegment))
							{
								aSegmentsCombined[nSegmenInd] = true;
								numberOfsegments++;
								if (numberOfsegments != routesCount && !IsTheSamePoint(lSingleCombined[0], lSingleCombined[lSingleCombined.Count - 1]))
									continue;
								else
									break;
							}
							if (aSegmentsMap[prev_col, prev_row][0] == 2 && !aSegmentsCombined[aSegmentsMap[prev_col, prev_row][2]])
							{
								lTryToFitSegment.Clear();
								nSegmenInd = aSegmentsMap[prev_col, prev_row][2];
								lTryToFitSegment.AddRange(lContourSegments[nSegmenInd]);
								if (TryToCombineRoutes(ref lSingleCombined, lTryToFitSegment))
								{
									aSegmentsCombined[nSegmenInd] = true;
									numberOfsegments++;
									if (numberOfsegments != routesCount && !IsTheSamePoint(lSingleCombined[0], lSingleCombined[lSingleCombined.Count - 1]))
										continue;
									else
										break;
								}
							}
						}
					}

					next_col = col + 1;
					prev_row = row - 1;
					if (next_col <= maxGridCol && prev_row >= 0 && aSegmentsMap[next_col, prev_row][0] > 0)
					{
						if (!aSegmentsCombined[aSegmentsMap[next_col, prev_row][1]] || aSegmentsMap[next_col, prev_row][0] == 2)
						{
							List<ContourPointXY> lTryToFitSegment = new List<ContourPointXY>(3);

							nSegmenInd = aSegmentsMap[next_col, prev_row][1];
							lTryToFitSegment.AddRange(lContourSegments[nSegmenInd]);
							if (!aSegmentsCombined[nSegmenInd] && TryToCombineRoutes(ref lSingleCombined, lTryToFitSegment))
							{
								aSegmentsCombined[nSegmenInd] = true;
								numberOfsegments++;
								if (numberOfsegments != routesCount && !IsTheSamePoint(lSingleCombined[0], lSingleCombined[lSingleCombined.Count - 1]))
									continue;
								else
									break;
							}
							if (aSegmentsMap[next_col, prev_row][0] == 2 && !aSegmentsCombined[aSegmentsMap[next_col, prev_row][2]])
							{
								lTryToFitSegment.Clear();
								nSegmenInd = aSegmentsMap[next_col, prev_row][2];
								lTryToFitSegment.AddRange(lContourSegments[nSegmenInd]);
								if (TryToCombineRoutes(ref lSingleCombined, lTryToFitSegment))
								{
									aSegmentsCombined[nSegmenInd] = true;
									numberOfsegments++;
									if (numberOfsegments != routesCount && !IsTheSamePoint(lSingleCombined[0], lSingleCombined[lSingleCombined.Count - 1]))
										continue;
									else
										break;
								}
							}
						}
					}

					// In an interior cell with no fitting neighbour, the route ends. In a border
					// cell the contour may have run off the grid, so once per route the search
					// restarts from the first segment's cell and grows the route from its other
					// end through the prepend cases of TryToCombineRoutes.
					if ((col != maxGridCol && row != maxGridRow && col != 0 && row != 0) || swichedDirection)
						break;
					else
					{
						nSegmenInd = beginLabel;
						swichedDirection = true;
						continue;
					}
				}

				// the route is complete, or the segment had not enough cells around to try connecting, or we fail with current
				// segments ordering and try to complete the contour taking another segment as the beginning.
				lCombinedSegments.Add(lSingleCombined.ToArray());
				// ToArray copied the points, so the shared list can be cleared and reused for the
				// next route.
				lSingleCombined.Clear();
			}

			// Routes appear in the order of their starting segments' indices.
			return lCombinedSegments;
		}
	}
	#endregion
}
