/*
 * Holds a surface whose points carry their own X, Y and Z, and nothing here respaces them from
 * ranges. InsertColumnBack and InsertRowBack shift m_data by one column or row and write caller
 * points into the freed end. They then mark the data changed and redraw when the chart is valid.
 * findSurfacePointCoordinates reads every cell corner straight from the stored points, while the
 * predicates over m_wireframeType and m_contourLineType choose drawing styles and the setters
 * raise change notifications.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

using System.ComponentModel;


using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.View3D;

using ElvaRo.WPF.Charting.Axes;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting.Series3D
{
	/// <summary>
	/// Surface mesh series.
	/// </summary>
	[Serializable()]
	[Description("Surface mesh series.")]
	public class SurfaceMeshSeries3D : SurfaceSeries3DBase
	{
        #region Constructors

		/// <summary>
		/// Creates a series with no owner and all three axes on the primary bindings.
		/// </summary>
		public SurfaceMeshSeries3D() : base(null, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary)
        {
            initSurface();
        }

		public SurfaceMeshSeries3D(View3D owner,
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
        /// The default is fast color zones, so isContourLinesOn is true.
        /// </summary>
        internal ContourLineType3D m_contourLineType = ContourLineType3D.FastColorZones;

        /// <summary>
        /// Returned by needDataAdjustOnAxisChange.
        /// </summary>
        internal bool m_bSmoothShading = true;



		#endregion



		#region Methods
		#region Internal

        /// <summary>
        /// Initializes class fields
        /// </summary>
        private void initSurface()
        {
            m_title.m_strTitleText = "Surface mesh series";
        }

		/// <summary>
		/// Stores the fill and makes this series its parent; a null fill is stored without a parent
		/// call.
		/// </summary>
		private void setBitmapFill(BitmapFill3D bf)
		{
			m_bitmapFill = bf;
			if (m_bitmapFill != null)
			{
				m_bitmapFill.SetNewParent(this);
			}
		}


		internal override bool needDataAdjustOnAxisChange()
        {
            return m_bSmoothShading;
        }

        /// <summary>
        /// True for the four wireframe line types only.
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
			if(m_wireframeType == SurfaceWireframeType3D.WireframeSourcePointColored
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
				|| m_wireframeType == SurfaceWireframeType3D.DotsPalettedByValue
				)
			{
				return true;
			}

            return false;
        }
        /// <summary>
        /// Acts only when the owner has disposed this series and a chart is reachable; it then
        /// removes nodeWhoCalls from the view's mesh series list, and nodeWhoCalls must be a
        /// SurfaceMeshSeries3D for the cast.
        /// </summary>
        internal override void rbriy(ChartNode nodeWhoCalls)
        {
            // Find chart we belong to
			if (m_bIsDisposedByOwner && m_Parent != null && m_Parent.Chart != null)
            {
                View3D view = m_Parent.Chart.m_view3D;

                if (view.m_listSurfaceMeshSeries3D != null)
                {
                    view.m_listSurfaceMeshSeries3D.Remove((SurfaceMeshSeries3D)nodeWhoCalls);
                }
            }
        }

		/// <summary>
		/// True only for the two fast zone types.
		/// </summary>
		internal override bool isContourLinesOn()
		{
			return (m_contourLineType == ContourLineType3D.FastColorZones || m_contourLineType == ContourLineType3D.FastPalettedZones) ? true : false;
		}

		/// <summary>
		/// True for the four contour line types.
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
		/// True for the by-Y subset of the line types.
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

		#endregion
		#region Public


        /// <summary>
        /// Drops the oldest column and writes columnPoints into the new last column, row by row.
        /// Callers supply X and Z as well, because nothing respaces them. Returns false only when
        /// there is no data array.
        /// </summary>
        public bool InsertColumnBack(SurfacePoint[] columnPoints)
        {
            if (m_data == null)
            {
                return false;
            }

            int dataSizeX = m_iSizeX;
            int dataSizeZ = m_iSizeZ;
            // Caps the count at the row count. With 40 rows and 25 points, rows 0 to 24 get new
            // points, and rows 25 to 39 keep the points that were last before.
            int nValuesToActuallyInsert = columnPoints.Length;
            if (dataSizeZ < nValuesToActuallyInsert)
            {
                nValuesToActuallyInsert = dataSizeZ;
            }
            // Moves every column one place toward index 0; the last column stays as it was until
            // it is overwritten below.
            for (int i = 0; i < dataSizeX - 1; i++)
            {
                for (int j = 0; j < dataSizeZ; j++)
                {
                    m_data[i, j] = m_data[i + 1, j];
                }
            }

            for (int i = 0; i < nValuesToActuallyInsert; i++)
            {
                m_data[dataSizeX - 1, i] = columnPoints[i];
            }

            // Marks the extremes stale and sets rbmdm, whereas the grid scroll inserts clear it
            // after updating the draw data.
            m_bMinMaxCalculated = false;
            rbmdm = true;

            // The chart is drawn at once only when it is valid. Otherwise the data change waits
            // for a later paint.
            if (global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
            {
                m_Chart.UpdateChartNow();
            }

            return true;
        }

        /// <summary>
        /// Works like InsertColumnBack along Z: it drops the oldest row and writes rowPoints into
        /// the new last row, returning false only when there is no data array.
        /// </summary>
        public bool InsertRowBack(SurfacePoint[] rowPoints)
        {
            if (m_data == null)
            {
                return false;
            }


            int dataSizeX = m_iSizeX;
            int dataSizeZ = m_iSizeZ;
            // Caps the count at the column count; columns past it keep the previous last row's
            // point.
            int nValuesToActuallyInsert = rowPoints.Length;
            if (dataSizeX < nValuesToActuallyInsert)
            {
                nValuesToActuallyInsert = dataSizeX;
            }

            // Change data
            // Move data and add new in it's place at the end

            if (m_data != null)
            {
                // Moves every row one place toward index 0, column by column.
                for (int i = 0; i < dataSizeZ - 1; i++)
                {
                    for (int j = 0; j < dataSizeX; j++)
                    {
                        m_data[j, i] = m_data[j, i + 1];
                    }
                }

                for (int j = 0; j < nValuesToActuallyInsert; j++)
                {
                    m_data[j, dataSizeZ - 1] = rowPoints[j];
                }
            }

            m_bMinMaxCalculated = false;
            rbmdm = true;


            if (global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
            {
                m_Chart.UpdateChartNow();
            }


            return true;
        }

		#endregion
		#region Overridden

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
        /// Returns the four corners of the cell at (column, row) straight from the points: down is
        /// row + 1, right is column + 1, and diagonal is both. So column and row must each stop one
        /// short of their size.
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

        /// <summary>
        /// Returns an empty string rather than the title.
        /// </summary>
        override public string ToString()
        {
            return "";
        }


		#endregion
		#region Obsolete


		#endregion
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
				// Unlike the grid series, a width change here requests data processing rather than
				// an appearance update and calls no contour setting handler.
				OnPropertyChanged(this, this, (uint)DataChangedEvent.RequiresDataProcess, "");
			}
		}

		/// <summary>
		/// Contour line style.
		/// </summary>
		[Description("Contour line style.")]
		public ContourLineType3D ContourLineType
		{
			get
			{
				return m_contourLineType;
			}
			set
			{
				m_contourLineType = value;
				OnPropertyChanged(this, this, (uint)DataChangedEvent.Appearance, "");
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
				// Both flags are raised because this value also decides
				// needDataAdjustOnAxisChange.
				OnPropertyChanged(this, this, (uint)(DataChangedEvent.Appearance | DataChangedEvent.RequiresDataProcess), "");
			}
		}

		[Description("If set, draws wireframe through the filled surface, making it always visible from above the surface and below it.")]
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
		/// Surface Bitmap fill style fill..
		/// </summary>
		[Description("Surface Bitmap fill style fill..")]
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


		#endregion //Serialized in GraphicsProperties

        #endregion

    }
}
