/*
 * Holds a regular grid surface whose X and Z coordinates are spaced evenly between stored ranges,
 * so callers supply only Y values. fixExtensionsOfXandZ writes those spaced X and Z into m_data
 * whenever the ranges or the array change. The two scroll-insert methods instead shift m_data by
 * one column or row and set modifiedXZextensions. Until ApplyXZ rewrites the stored coordinates,
 * findSurfacePointCoordinates computes X and Z from the ranges. The inserts also update the
 * renderer's draw data in place through m_Chart.m_rd, preferring rbofg over rbofn, and then redraw
 * at once; the rest are style predicates over m_wireframeType and m_contourLineType and setters
 * that raise change notifications.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

using System.Diagnostics;
using System.ComponentModel;

using System.Threading.Tasks;

using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.View3D;

using ElvaRo.WPF.Charting.Axes;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting.Series3D
{
	/// <summary>
	/// Surface grid series.
	/// </summary>
	[Serializable()]
	[Description("Surface grid series.")]
	public class SurfaceGridSeries3D : SurfaceSeries3DBase
	{
		#region Constructors

		/// <summary>
		/// Creates a series with no owner and all three axes bound to the primary axes.
		/// </summary>
		public SurfaceGridSeries3D() : base(null, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary)
		{
			initSurface();
		}

		public SurfaceGridSeries3D(View3D owner,
									Axis3DBinding xAxis,
									Axis3DBinding yAxis,
									Axis3DBinding zAxis)
			: base(owner, xAxis, yAxis, zAxis)
		{
			initSurface();
		}

		#endregion
		#region Dispose

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		#endregion
		#region Fields, properties

		/// <summary>
		/// True when the X and Z stored in m_data may no longer match the ranges. The scroll
		/// inserts set it after shifting, findSurfacePointCoordinates then derives X and Z from the
		/// ranges, and ApplyXZ rewrites the points and clears it.
		/// </summary>
		[NonSerialized]
		internal bool modifiedXZextensions = false;
		/// <summary>
		/// Lower ends of the X and Z ranges over which fixExtensionsOfXandZ spaces the grid; with
		/// m_dXMax and m_dZMax the defaults give 0 to 100 on both axes.
		/// </summary>
		internal double m_dXMin = 0;
		internal double m_dZMin = 0;

		/// <summary>
		/// The default is a fast zone type, so isContourLinesOn is true and isContourLinesOnNonFast
		/// is false, which lets both scroll inserts run.
		/// </summary>
		internal ContourLineType3D m_contourLineType = ContourLineType3D.FastColorZones;


		internal double m_dXMax = 100;
		internal double m_dZMax = 100;

		/// <summary>
		/// Returned by needDataAdjustOnAxisChange; when false the scroll inserts request no
		/// smoothing and doInsertNormals is false.
		/// </summary>
		internal bool m_bSmoothShading = true;

		/// <summary>
		/// Scaled Y coordinates of the newly inserted column or row, filled by ValuesToCoordinates
		/// and passed by ref to the renderer calls.
		/// </summary>
		[NonSerialized]
		private float[] m_fYData_scaled;

		/// <summary>
		/// Scaled Y coordinates of the whole grid, filled in InsertColumnBackAndScroll and passed
		/// by ref to UpdateSurfaceGridSeries3DDrawData.
		/// </summary>
		[NonSerialized]
		private float[,] m_fZData_scaled;
		#endregion



		#region Methods
		#region Internal

		/// <summary>
		/// Acts only when the owner has disposed this series and the parent chain reaches a chart;
		/// it then removes nodeWhoCalls from that chart's 3D view list of grid series, and the cast
		/// requires nodeWhoCalls to be a SurfaceGridSeries3D.
		/// </summary>
		internal override void rbriy(ChartNode nodeWhoCalls)
		{
			// Find chart we belong to
			if (m_bIsDisposedByOwner && m_Parent != null && m_Parent.Chart != null)
			{
				View3D view = m_Parent.Chart.m_view3D;

				if (view.m_listSurfaceGridSeries3D != null)
				{
					view.m_listSurfaceGridSeries3D.Remove((SurfaceGridSeries3D)nodeWhoCalls);
				}
			}
		}

		#endregion
		#region Public

		#region Initialization

		/// <summary>
		/// Initializes class fields
		/// </summary>
		private void initSurface()
		{
			m_title.m_strTitleText = "Surface grid series";
		}

		#endregion

		/// <summary>
		/// Stores the fill and makes this series its parent; a null fill is stored without any
		/// parent call.
		/// </summary>
		private void setBitmapFill(BitmapFill3D bf)
		{
			m_bitmapFill = bf;
			if (m_bitmapFill != null)
			{
				m_bitmapFill.SetNewParent(this);
			}
		}

		/// <summary>
		/// Sets both ranges, swapping each pair given in reverse, so minX 50 with maxX 10 stores 10
		/// to 50. It then respaces the stored X and Z, which writes nothing when m_data is null
		/// because both sizes stay zero, sets rbmdm and requests data processing.
		/// </summary>
		public void SetRangesXZ(double minX, double maxX, double minZ, double maxZ)
		{
			if (minX > maxX)
			{
				double temp = maxX;
				maxX = minX;
				minX = temp;
			}
			m_dXMin = minX;
			m_dXMax = maxX;
			if (minZ > maxZ)
			{
				double temp = maxZ;
				maxZ = minZ;
				minZ = temp;
			}
			m_dZMin = minZ;
			m_dZMax = maxZ;

			fixExtensionsOfXandZ();

			rbmdm = true;
			OnPropertyChanged(this, this, (uint)DataChangedEvent.RequiresDataProcess, "");
		}


		/// <summary>
		/// Outcome of the scroll inserts. The InUse values, and NoData for a null array, return
		/// before anything changes; NoData is also returned after the shift when the parent is not
		/// a View3D or there is no chart.
		/// </summary>
		public enum SurfaceGridInsertResult
		{
			OK,
			NoData,
			ContourLinesInUse,
			WireframeInUse
		};

		/// <summary>
		/// Drops the oldest column, appends columnValuesY as the new last column, and moves the X
		/// axis and the series X range to the given values. It then updates the existing draw data
		/// instead of rebuilding it. The style checks come before any change, but the axis, range
		/// and data changes all come before the View3D check.
		/// </summary>
		public SurfaceGridInsertResult InsertColumnBackAndScroll(Double[] columnValuesY,
																	double newSeriesXMin,
																	double newSeriesXMax,
																	double newXAxisMin,
																	double newXAxisMax)
		{
			// Smoothing is requested only with smooth shading on and a grid size that
			// CheckSurfaceSizeForGPU accepts.
			bool insertSmoothed = needDataAdjustOnAxisChange() && CheckSurfaceSizeForGPU(m_iSizeX, m_iSizeZ);
			bool recalculateSmoothing = insertSmoothed;

			// The static index buffer (rbofm) is reused only if it and the cached surface (rbofn) exist
			// and were built for the current grid size.
			bool doInsertNormals = (rbofn != null
				&& m_iCacheSurfaceSizeX == m_iSizeX
				&& m_iCacheSurfaceSizeZ == m_iSizeZ
				&& rbofm != null) && insertSmoothed;

			if (m_data == null)
			{
				return SurfaceGridInsertResult.NoData;
			}


			// First check not to break other series!


			if (m_wireframeType != SurfaceWireframeType3D.None)
			{
				return SurfaceGridInsertResult.WireframeInUse;
			}


			if (isContourLinesOnNonFast())
			{
				return SurfaceGridInsertResult.ContourLinesInUse;
			}

			// References are refreshed only when one is missing; every later line assumes all
			// three axes are set.
			if (m_axisX == null || m_axisY == null || m_axisZ == null)
			{
				UpdateAxisReferences();
			}

			m_axisX.m_dMinimum = newXAxisMin;
			m_axisX.m_dMaximum = newXAxisMax;

			m_dXMin = newSeriesXMin;
			m_dXMax = newSeriesXMax;

			// The X axis draw data is dropped so that it follows the new minimum and maximum.
			m_axisX.FreeDrawData();

			int dataSizeX = m_iSizeX;
			int dataSizeZ = m_iSizeZ;


			// Caps the count at the row count. With 50 rows, an 80-value column writes 50 rows. A
			// 30-value column writes rows 0 to 29, and rows 30 to 49 keep the last column's
			// previous Y.
			int nValuesToActuallyInsert = columnValuesY.Length;
			if (dataSizeZ < nValuesToActuallyInsert)
			{
				nValuesToActuallyInsert = dataSizeZ;
			}

			if (m_data != null)
			{
				// Each iteration touches one row only, so rows can run in parallel. Within a row,
				// entries move one place toward index 0, and only Y of the last entry is replaced,
				// leaving its X and Z as they were.
				Parallel.For(0, dataSizeZ, row =>
				{
					for (int i = 0; i < dataSizeX - 1; i++)
					{
						m_data[i, row] = m_data[i + 1, row];
					}
					if (row < nValuesToActuallyInsert)
					{
						m_data[dataSizeX - 1, row].Y = columnValuesY[row];
					}
				});
				// After the shift each point holds the X of the column it came from, so the
				// range-based coordinates are used until ApplyXZ.
				modifiedXZextensions = true;
			}





			View3D view = m_Parent as View3D;
			// By this point the data and ranges have already changed; only the draw data update
			// and the redraw are skipped.
			if (view == null || m_Chart == null)
			{
				System.Diagnostics.Debug.Assert(false);
				return SurfaceGridInsertResult.NoData;

			}


			ElvaRo.RenderingEngine.DrawData th = null;

			// The surface draw data (rbofg) takes priority over its cache (rbofn). The same field
			// is written back after the renderer call, because it may replace the draw data.
			if (rbofg != null)
			{
				th = rbofg;
			}
			else if (rbofn != null)
			{
				th = rbofn;
			}


			// With no draw data in either field the renderer is not called, and only rbmdm and the
			// redraw follow.
			if (th != null)
			{
				m_axisY.ValuesToCoordinates(columnValuesY, view.m_dimensions.m_dHeight, ref m_fYData_scaled);
				// Scales the Y of every grid point, the new column included, through the Y axis
				// into m_fZData_scaled.
				m_axisY.ValuesToCoordinates(m_data, view.m_dimensions.m_dHeight, ref m_fZData_scaled);

				// The light flips when lit from below and flips again when Z is reversed: lit from
				// top with Z reversed gives true, while lit from below with Z reversed gives
				// false.
				bool lightFlip = !m_bSurfaceLightedFromTop;

				if (m_axisZ.m_bReversed)
				{
					lightFlip = !lightFlip;
				}

				// rbofq goes to the renderer by ref with this type set first.
				rbofq = DrawDataType3D.TriangleListPrimitives;

				m_Chart.m_rd.UpdateSurfaceGridSeries3DDrawData(
					ref th,
					ref rbofg,
					ref rbofn,
					ref rbofl,
					ref rbofm,
					ref m_fYData_scaled,
					ref rbofq,
					ref m_fZData_scaled,
					dataSizeX,
					dataSizeZ,
					nValuesToActuallyInsert,
					m_bSuppressLighting,
					lightFlip,
					recalculateSmoothing,
					doInsertNormals);


				if (rbofg != null)
				{
					rbofg = th;
				}
				else
				{
					rbofn = th;
				}
			}

			// Set false here, whereas SetRangesXZ and the range setters set it true.
			rbmdm = false;


			m_Chart.UpdateChartNow();


			return SurfaceGridInsertResult.OK;
		}


		/// <summary>
		/// Does the same as InsertColumnBackAndScroll along Z: it drops the oldest row, appends
		/// rowValuesY as the new last row, and moves the Z axis and the series Z range. It also
		/// marks the extremes stale. For the draw data it picks either an indexed in-place shift or
		/// a triangle update.
		/// </summary>
		public SurfaceGridInsertResult InsertRowBackAndScroll(Double[] rowValuesY,
															double newSeriesZMin,
															double newSeriesZMax,
															double newZAxisMin,
															double newZAxisMax)
		{
			bool insertSmoothed = needDataAdjustOnAxisChange() && CheckSurfaceSizeForGPU(m_iSizeX, m_iSizeZ);
			bool recalculateSmoothing = insertSmoothed;

			bool doInsertNormals = (rbofn != null
				&& m_iCacheSurfaceSizeX == m_iSizeX
				&& m_iCacheSurfaceSizeZ == m_iSizeZ
				&& rbofm != null) && insertSmoothed;

			if (m_data == null)
			{
				return SurfaceGridInsertResult.NoData;
			}


			// First check not to break other series!

			if (m_wireframeType != SurfaceWireframeType3D.None)
			{
				return SurfaceGridInsertResult.WireframeInUse;
			}

			if (isContourLinesOnNonFast())
			{
				return SurfaceGridInsertResult.ContourLinesInUse;
			}

			if (m_axisX == null || m_axisY == null || m_axisZ == null)
			{
				UpdateAxisReferences();
			}


			m_axisZ.m_dMinimum = newZAxisMin;
			m_axisZ.m_dMaximum = newZAxisMax;



			m_dZMin = newSeriesZMin;
			m_dZMax = newSeriesZMax;


			m_axisZ.FreeDrawData();




			int dataSizeX = m_iSizeX;
			int dataSizeZ = m_iSizeZ;

			// Caps the count at the column count, so 200 values into a 128-column grid write 128;
			// columns past the count keep the previous last row's Y.
			int nValuesToActuallyInsert = rowValuesY.Length;
			if (dataSizeX < nValuesToActuallyInsert)
			{
				nValuesToActuallyInsert = dataSizeX;
			}



			if (m_data != null)
			{
				// One iteration per column moves its Z entries toward index 0 and writes Y of the
				// last entry only.
				Parallel.For(0, dataSizeX, column =>
				{
					for (int i = 0; i < dataSizeZ - 1; i++)
					{
						m_data[column, i] = m_data[column, i + 1];
					}
					if (column < nValuesToActuallyInsert)
					{
						m_data[column, dataSizeZ - 1].Y = rowValuesY[column];
					}
				});
				modifiedXZextensions = true;
				// Unlike the column insert, this one marks the Y extremes stale.
				m_bMinMaxCalculated = false;
			}

			///////////////////////////
			///			OpenGL modif.
			///////////////////////////

			View3D view = m_Parent as View3D;
			// This check also requires the renderer m_Chart.m_rd.
			if (view == null || m_Chart == null || m_Chart.m_rd == null)
			{
				System.Diagnostics.Debug.Assert(false);
				return SurfaceGridInsertResult.NoData;
			}




			ElvaRo.RenderingEngine.IRenderingEngine re = m_Chart.m_rd;

			ElvaRo.RenderingEngine.DrawData th = null;

			if (rbofg != null)
			{
				th = rbofg;
			}
			else if (rbofn != null)
			{
				th = rbofn;
			}


			if (th != null)
			{
				// Uses the same light flip rule as the column insert.
				bool lightFlip = !m_bSurfaceLightedFromTop;
				if (m_axisZ.m_bReversed)
				{
					lightFlip = !lightFlip;
				}

				// The draw data is updated only when it holds vertices with normals.
				// Otherwise only the data has shifted.
				if (re.DrawData3DContainsPrimitiveVerticesWithNormals(th))
				{
					m_axisY.ValuesToCoordinates(rowValuesY, view.m_dimensions.m_dHeight, ref m_fYData_scaled);

					// Indexed draw data is shifted in place. Triangle draw data is rebuilt from the
					// row before last, which the loop below rescales from the data.
					if (re.IsDrawData3DIndexed(th))
					{
						re.InsertRowBackAndScrollToSurfaceGrid3DIndexedDrawData(th,
																		dataSizeX,
																		dataSizeZ,
																		nValuesToActuallyInsert,
																		recalculateSmoothing || m_bSuppressLighting,
																		lightFlip,
																		ref m_fYData_scaled);
						
						

						if (rbofg != null)
						{
							rbofg = th;
						}
						else if (rbofn != null)
						{
							rbofn = th;
						}

						// After a smoothed insert, the static vertex and index buffers are stored from
						// th. The surface slot is dropped, so the code below stores th as the
						// cached surface.
						if (recalculateSmoothing)
						{
							rbofl = re.StoreVertexBufferDataFrom3DVertices(
								rbofl, th, false);

							if (!doInsertNormals)
							{
								rbofm = re.StoreIndexBufferDataFromIndices(
									rbofm, th, false);
							}

							// The static draw data type follows th: textured is kept and anything
							// else becomes a plain triangle list.
							if (re.Get3DDDType(th) == DrawDataType3D.TexturedTriangleListPrimitives)
							{
								rbofq = DrawDataType3D.TexturedTriangleListPrimitives;
							}
							else
							{
								rbofq = DrawDataType3D.TriangleListPrimitives;
							}
							rbofg = null;
						}
					}
					else
					{
						// With 10 rows lastRow is 8, the row just before the new one; after the
						// shift it holds the Y values that were last before the insert.
						int lastRow = dataSizeZ - 2;

						float[] yValues = new float[dataSizeX];

						for (int i = 0; i < dataSizeX; i++)
						{
							yValues[i] = m_axisY.ValueToCoordinate(m_data[i, lastRow].Y, view.m_dimensions.m_dHeight);
						}


						// Triangle draw data insert.
						re.InsertRowBackAndScrollToSurfaceGrid3DTriangleDrawData(th,
																		dataSizeX,
																		dataSizeZ,
																		nValuesToActuallyInsert,
																		m_bSuppressLighting,
																		lightFlip,
																		lastRow,
																		yValues,
																		ref m_fYData_scaled);
					}
				}

				// This runs for both draw data paths. If the surface slot was cleared above, th
				// goes into the cache slot.
				if (rbofg != null)
				{
					rbofg = th;
				}
				else
				{
					rbofn = th;
				}
			}

			rbmdm = false;

			m_Chart.UpdateChartNow();

			return SurfaceGridInsertResult.OK;
		}

		#endregion
		#region Internal

		/// <summary>
		/// Smooth shading is the only condition, so turning it off disables the smoothed insert
		/// path of both scroll inserts.
		/// </summary>
		internal override bool needDataAdjustOnAxisChange()
		{
			return m_bSmoothShading;
		}

		/// <summary>
		/// True for the four wireframe line types; None and the dot types give false.
		/// </summary>
		internal override bool surfaceHasWireframe()
		{
			if (m_wireframeType == SurfaceWireframeType3D.Wireframe
				|| m_wireframeType == SurfaceWireframeType3D.WireframePalettedByY
				|| m_wireframeType == SurfaceWireframeType3D.WireframeSourcePointColored
				|| m_wireframeType == SurfaceWireframeType3D.WireframePalettedByValue
				)
			{
				return true;
			}

			return false;
		}
		/// <summary>
		/// True only for the two source point colored types, one wireframe and one dots.
		/// </summary>
		internal override bool surepeHasWireframeDotSourcePointColored()
		{
			if (m_wireframeType == SurfaceWireframeType3D.WireframeSourcePointColored
				|| m_wireframeType == SurfaceWireframeType3D.DotsSourcePointColored)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// True for the four dot types.
		/// </summary>
		internal override bool surfaceHasWireframeDots()
		{
			if (m_wireframeType == SurfaceWireframeType3D.Dots
				|| m_wireframeType == SurfaceWireframeType3D.DotsPalettedByY
				|| m_wireframeType == SurfaceWireframeType3D.DotsSourcePointColored
				|| m_wireframeType == SurfaceWireframeType3D.DotsPalettedByValue)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// True only for the two fast zone types, which the scroll inserts allow.
		/// </summary>
		internal override bool isContourLinesOn()
		{
			return
				(
					m_contourLineType == ContourLineType3D.FastColorZones
					|| m_contourLineType == ContourLineType3D.FastPalettedZones
				)
				? true
				: false;
		}

		/// <summary>
		/// True for the four line types; any of these makes both scroll inserts return
		/// ContourLinesInUse.
		/// </summary>
		internal override bool isContourLinesOnNonFast()
		{
			return
				(
					m_contourLineType == ContourLineType3D.ColorLineByY
					|| m_contourLineType == ContourLineType3D.PalettedLineByY
					|| m_contourLineType == ContourLineType3D.ColorLineByValue
					|| m_contourLineType == ContourLineType3D.PalettedLineByValue
				)
				? true
				: false;
		}

		/// <summary>
		/// True for the by-Y subset of the non-fast line types.
		/// </summary>
		internal override bool isContourLinesNonFastColoredByY()
		{
			return
				(
					m_contourLineType == ContourLineType3D.ColorLineByY
					|| m_contourLineType == ContourLineType3D.PalettedLineByY
				)
				? true
				: false;
		}

		/// <summary>
		/// True for the three paletted types, fast paletted zones included.
		/// </summary>
		internal override bool usesPaletteForContourLinesNonFast()
		{
			return
				(
					m_contourLineType == ContourLineType3D.FastPalettedZones
					|| m_contourLineType == ContourLineType3D.PalettedLineByY
					|| m_contourLineType == ContourLineType3D.PalettedLineByValue
				)
				? true
				: false;
		}


		/// <summary>
		/// Respaces X and Z only after a scroll insert has shifted the data, then clears the flag
		/// before running the base step.
		/// </summary>
		internal override void ApplyXZ()
		{
			if (modifiedXZextensions)
			{
				fixExtensionsOfXandZ();
			}

			modifiedXZextensions = false;

			base.ApplyXZ();
		}

		/// <summary>
		/// Writes evenly spaced X and Z into every point from the ranges; with X from 0 to 100 over
		/// 5 columns, X is 0, 25, 50, 75 and 100. A size of 1 puts every point at the minimum, and
		/// a null array leaves both sizes zero so nothing is written. It marks the extremes stale
		/// either way.
		/// </summary>
		internal void fixExtensionsOfXandZ()
		{
			int dataSizeX = 0;
			int dataSizeZ = 0;
			if (m_data != null)
			{
				dataSizeX = m_data.GetLength(0);
				dataSizeZ = m_data.GetLength(1);
			}

			m_bMinMaxCalculated = false;

			for (int z = 0; z < dataSizeZ; z++)
			{
				for (int x = 0; x < dataSizeX; x++)
				{
					if (dataSizeX > 1)
					{
						m_data[x, z].X = m_dXMin + x * (m_dXMax - m_dXMin) / (dataSizeX - 1);
					}
					else
					{
						m_data[x, z].X = m_dXMin;
					}
					if (dataSizeZ > 1)
					{
						m_data[x, z].Z = m_dZMin + z * (m_dZMax - m_dZMin) / (dataSizeZ - 1);
					}
					else
					{
						m_data[x, z].Z = m_dZMin;
					}

				} //x
			} //z
		}

		#endregion
		#region Overridden


		/// <summary>
		/// Creates a new data array of the specified size.
		/// </summary>
		/// <param name="sizeX">Size for X dimension.</param>
		/// <param name="sizeZ">Size for Z dimension.</param>
		public override void CreateNewDataArray(int sizeX, int sizeZ)
		{
			base.CreateNewDataArray(sizeX, sizeZ);

			// New points get their X and Z from the current ranges as soon as the base creates the
			// array.
			fixExtensionsOfXandZ();
		}

		/// <summary>
		/// Gets the minimum and maximum values of cursor-enabled point series.
		/// </summary>
		/// <param name="pMin">Minimum values.</param>
		/// <param name="pMax">Maximum values.</param>
		public override bool GetMinMaxValues(out PointDouble3D pMin, out PointDouble3D pMax)
		{
			// X and Z come from the ranges rather than the points, and Y is scanned over the
			// m_iSizeX by m_iSizeZ grid. An empty grid leaves the Y minimum at Double.MaxValue and
			// the maximum at Double.MinValue, and a null array returns false with freshly created
			// points.
			pMin = new PointDouble3D();
			pMax = new PointDouble3D();

			if (m_data != null)
			{
				pMin.X = m_dXMin;
				pMin.Z = m_dZMin;
				pMax.X = m_dXMax;
				pMax.Z = m_dZMax;

				double min = Double.MaxValue;
				double max = Double.MinValue;

				double yValue = 0;
				for (int x = 0; x < m_iSizeX; x++)
				{
					for (int z = 0; z < m_iSizeZ; z++)
					{
						yValue = m_data[x, z].Y;
						if (yValue < min)
						{
							min = yValue;
						}
						if (max < yValue)
						{
							max = yValue;
						}
					}
				}

				pMin.Y = min;
				pMax.Y = max;

				return true;
			}
			return false;
		}

		#endregion
		#region Obsolete


		#endregion
		/// <summary>
		/// Returns an empty string when there is no title.
		/// </summary>
		internal override string GetDescriptionText()
		{
			if (m_title == null)
				return "";

			return m_title.m_strTitleText;
		}

		/// <summary>
		/// Returns the corners of the cell whose top left is (column, row): down is row + 1, right
		/// is column + 1, and diagonal is both. So column must be below m_iSizeX - 1 and row below
		/// m_iSizeZ - 1. The value outputs always come from the points.
		/// </summary>
		internal override void findSurfacePointCoordinates(int column,
													int row,

													out double x, out double y, out double z,
													out double xDown, out double yDown, out double zDown,
													out double xRight, out double yRight, out double zRight,
													out double xDiagonal, out double yDiagonal, out double zDiagonal,

													out double valueLeft, out double valueDown, out double valueDiagonal, out double valueRight)
		{

			SurfacePoint surfPoint = m_data[column, row];
			SurfacePoint surfPointDown = m_data[column, row + 1];
			SurfacePoint surfPointDiag = m_data[column + 1, row + 1];
			SurfacePoint surfPointRight = m_data[column + 1, row];

			valueLeft = surfPoint.Value;
			valueDown = surfPointDown.Value;
			valueRight = surfPointRight.Value;
			valueDiagonal = surfPointDiag.Value;

			// Stored X and Z are used only while they match the ranges.
			if (modifiedXZextensions == false)
			{
				x = surfPoint.X;
				y = surfPoint.Y;
				z = surfPoint.Z;

				xDown = surfPointDown.X;
				yDown = surfPointDown.Y;
				zDown = surfPointDown.Z;

				xRight = surfPointRight.X;
				yRight = surfPointRight.Y;
				zRight = surfPointRight.Z;

				xDiagonal = surfPointDiag.X;
				yDiagonal = surfPointDiag.Y;
				zDiagonal = surfPointDiag.Z;
			}
			else
			{
				//distances between grid points for getting their extent right.
				double xDif = (m_dXMax - m_dXMin) / (m_iSizeX - 1);
				double zDif = (m_dZMax - m_dZMin) / (m_iSizeZ - 1);

				// With X from 0 to 100 over 11 columns xDif is 10, so column 3 gives x 30 and
				// xRight 40; Y still comes from the points.
				x = m_dXMin + column * xDif;
				y = surfPoint.Y;
				z = m_dZMin + row * zDif;


				xDown = x;
				yDown = surfPointDown.Y;
				zDown = m_dZMin + (row + 1) * zDif;


				xRight = m_dXMin + (column + 1) * xDif;
				yRight = surfPointRight.Y;
				zRight = z;

				xDiagonal = xRight;
				yDiagonal = surfPointDiag.Y;
				zDiagonal = zDown;
			}

		}

		/// <summary>
		/// Returns an empty string rather than the title.
		/// </summary>
		override public string ToString()
		{
			return "";
		}


		#endregion
		#region Public properties
		#region Serialized in GraphicsProperties

		/// <summary>
		/// Surface side which is being lit.
		/// </summary>
		[Description("Surface side which is being lit.")]
		public LightedSurfaceSide LightedSurface
		{
			get
			{
				if (!m_bSurfaceLightedFromTop)
				{
					return LightedSurfaceSide.Bottom;
				}
				return LightedSurfaceSide.Top;
			}
			set
			{
				// Any value other than Top stores lit from below, and the change requests data
				// processing.
				m_bSurfaceLightedFromTop = ((value == LightedSurfaceSide.Top) ? true : false);
				OnPropertyChanged(this, this, (uint)DataChangedEvent.RequiresDataProcess, "");
			}
		}

		/// <summary>
		/// Contour line width.
		/// </summary>
		[Description("Contour line width.")]
		public double ContourLineWidth
		{
			get
			{
				return m_dContourLineWidth;
			}
			set
			{
				m_dContourLineWidth = value;
				// contourLineSetting_changed runs before the appearance notification in both
				// contour setters.
				contourLineSetting_changed();
				OnPropertyChanged(this, this, (uint)DataChangedEvent.Appearance, "");
			}
		}

		/// <summary>
		/// Contour line type.
		/// </summary>
		[Description("Contour line type.")]
		public ContourLineType3D ContourLineType
		{
			get
			{
				return m_contourLineType;
			}
			set
			{
				m_contourLineType = value;
				contourLineSetting_changed();
				OnPropertyChanged(this, this, (uint)DataChangedEvent.Appearance, "");
			}
		}

		[Description("If set, draws wireframe through the filled surface.")]
		public bool DrawWireframeThrough
		{
			get
			{
				return m_bDrawWireframeThrough;
			}
			set
			{
				m_bDrawWireframeThrough = value;
				OnPropertyChanged(this, this, (uint)DataChangedEvent.RequiresDataProcess, "");
			}
		}

		/// <summary>
		/// Surface fill.
		/// </summary>
		[Description("Surface fill.")]
		public SurfaceFillStyle Fill
		{
			get
			{
				return m_fillStyle;
			}
			set
			{
				m_fillStyle = value;
				// Raises a change with no event flags set, as the BitmapFill setter does.
				OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Surface Bitmap fill style fill.
		/// </summary>
		[Description("Surface Bitmap fill style fill.")]
		public BitmapFill3D BitmapFill
		{
			get
			{
				return m_bitmapFill;
			}
			set
			{
				setBitmapFill(value);
				OnPropertyChanged(this, this, 0, "");
			}
		}
		/// <summary>
		/// Maximum X range value.
		/// </summary>
		[Description("Maximum X range value.")]
		public double RangeMaxX
		{
			get
			{
				return m_dXMax;
			}
			set
			{
				// The range setters store the value as given, without the min and max swap of
				// SetRangesXZ.
				m_dXMax = value;
				fixExtensionsOfXZAndInvalidate();
			}
		}
		/// <summary>
		/// Minimum X range value.
		/// </summary>
		[Description("Minimum X range value.")]
		public double RangeMinX
		{
			get
			{
				return m_dXMin;
			}
			set
			{
				m_dXMin = value;
				fixExtensionsOfXZAndInvalidate();
			}
		}
		/// <summary>
		/// Maximum Z range value.
		/// </summary>
		[Description("Maximum Z range value.")]
		public double RangeMaxZ
		{
			get
			{
				return m_dZMax;
			}
			set
			{
				m_dZMax = value;
				fixExtensionsOfXZAndInvalidate();
			}
		}
		/// <summary>
		/// Minimum Z range value.
		/// </summary>
		[Description("Minimum Z range value.")]
		public double RangeMinZ
		{
			get
			{
				return m_dZMin;
			}
			set
			{
				m_dZMin = value;
				fixExtensionsOfXZAndInvalidate();
			}
		}
		/// <summary>
		/// Wireframe type.
		/// </summary>
		[Description("Wireframe type.")]
		public SurfaceWireframeType3D WireframeType
		{
			get
			{
				return m_wireframeType;
			}
			set
			{
				m_wireframeType = value;
				OnPropertyChanged(this, this, (uint)DataChangedEvent.Appearance, "");
			}
		}

		public bool SmoothShading
		{
			get
			{
				return m_bSmoothShading;
			}
			set
			{
				m_bSmoothShading = value;
				// Raises appearance and data processing together, since this value also gates the
				// smoothed insert path.
				OnPropertyChanged(this, this, (uint)(DataChangedEvent.Appearance | DataChangedEvent.RequiresDataProcess), "");
			}
		}

		#endregion Serialized in GraphicsProperties

		/// <summary>
		/// Respaces X and Z, sets rbmdm and requests data processing, but only when a data array
		/// exists; otherwise CreateNewDataArray applies the ranges when it respaces.
		/// </summary>
		private void fixExtensionsOfXZAndInvalidate()
		{
			if (m_data != null)
			{
				fixExtensionsOfXandZ();
				rbmdm = true;
				OnPropertyChanged(this, this, (uint)DataChangedEvent.RequiresDataProcess, "");
			}
		}




		#endregion

	}
}
