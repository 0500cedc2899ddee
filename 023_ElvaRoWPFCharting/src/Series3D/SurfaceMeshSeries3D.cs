/*
 * Provides a 3D surface series whose points each carry their own X, Y and Z, so no coordinate is
 * derived from ranges. Style setters store a field and call Invalidate, and the predicate
 * overrides translate the wireframe and contour enums into rendering flags. InsertColumnBack and
 * InsertRowBack scroll the whole point array one step and copy caller-supplied points into the
 * freed edge. They then request a full geometry upload and signal the legend when auto-uploading
 * reports success. GetDataForColouringSurface hands the renderer one cell's four corners straight
 * from the stored points.
 */
using System;
using ElvaRo.WPF.Charting.Views.View3D;
using ElvaRo.WPF.Charting.Axis.GOL;
using System.Xml.Serialization;
using ElvaRo.WPF.Charting.Legends;
using ElvaRo.WPF.Charting.Describers;
using System.ComponentModel;

namespace ElvaRo.WPF.Charting.Series3D
{
    /// <summary>
    /// Surface mesh series.
    /// </summary>
    [Serializable]
    [Description("Surface mesh series.")]
    public class SurfaceMeshSeries3D : SurfaceSeries3DBase
    {
        /// <summary>
        /// FastColorZones is a zone type, so IsUsingContourLines returns false by default.
        /// </summary>
        internal ContourLineType3D m_contourLineType = ContourLineType3D.FastColorZones;
        /// <summary>
        /// Returned by IsSmoothShadingSupportedForRendering.
        /// </summary>
        internal bool m_bSmoothShading = true;

        #region --- Public interface ---

        /// <summary>
        /// Constructor.
        /// </summary>
        public SurfaceMeshSeries3D()
            : base(null, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary)
        {
            SetDefaultStyles();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Owner View3D.</param>
        /// <param name="xAxis">X axis which measures this XYZ series.</param>
        /// <param name="yAxis">Y axis which measures this XYZ series.</param>
        /// <param name="zAxis">Z axis which measures this XYZ series.</param>
        public SurfaceMeshSeries3D(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
            : base(owner, xAxis, yAxis, zAxis)
        {
            SetDefaultStyles();
        }

        /// <summary>
        /// Free resources.
        /// </summary>
        /// <param name="disposing">Not used. Set to true.</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        private void SetDefaultStyles()
        {
            // An empty title makes GetTitleText return "" until a title text is set.
            m_title.m_strTitleText = "";
        }

        private void SetBitmapFill(BitmapFill3D fill)
        {
            // Registers this series as the fill's owner; a null fill is stored without that call.
            m_bitmapFill = fill;
            if (m_bitmapFill != null)
            {
                m_bitmapFill.SetOwner(this);
            }
        }

        /// <summary>
        /// Surface side which is being lit.
        /// </summary>
        [Description("Surface side which is being lit.")]
        public LightedSurfaceSide LightedSurface
        {
            get
            {
                // Two sides only: m_bLightFromTop true maps to Top, false to Bottom.
                if (m_bLightFromTop)
                {
                    return LightedSurfaceSide.Top;
                }
                return LightedSurfaceSide.Bottom;
            }
            set
            {
                m_bLightFromTop = value == LightedSurfaceSide.Top;
                Invalidate(this, this, Invalid.O2, "");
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
                Invalidate(this, this, Invalid.O2, "");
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
                Invalidate(this, this, Invalid.O1, "");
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
                Invalidate(this, this, Invalid.O1, "");
            }
        }

        /// <summary>
        /// Surface smoothness: true to use Gouraud Lighting; false to use Flat Lighting
        /// </summary>
        
        public bool SmoothShading
        {
            get
            {
                return m_bSmoothShading;
            }
            set
            {
                m_bSmoothShading = value;
                // Shading changes use invalidation level O4, unlike the other style setters here.
                Invalidate(this, this, Invalid.O4, "");
            }
        }

        /// <summary>
        /// If set, draws wireframe through the filled surface, making it always visible from above the surface and below it.
        /// </summary>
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
                Invalidate(this, this, Invalid.O2, "");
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
                Invalidate(this, this, Invalid.O0, "");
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
                SetBitmapFill(value);
                Invalidate(this, this, Invalid.O0, "");
            }
        }
        #endregion


        #region --- Implementation ---

        internal override bool IsSmoothShadingSupportedForRendering()
        {
            return m_bSmoothShading;
        }

        internal override bool IsWireframeSupportedForRendering()
        {
            // True for the four wireframe types; dots types and SurfaceOnly return false.
            return (m_wireframeType == SurfaceWireframeType3D.Wireframe
                || m_wireframeType == SurfaceWireframeType3D.WireframePalettedByY
                || m_wireframeType == SurfaceWireframeType3D.WireframeSourcePointColored
                || m_wireframeType == SurfaceWireframeType3D.WireframePalettedByValue);
        }

        internal override bool IsSourcePointsColoredLineNodeForRendering()
        {
            // Source-point colouring covers one wireframe type and one dots type.
            return (m_wireframeType == SurfaceWireframeType3D.WireframeSourcePointColored
                || m_wireframeType == SurfaceWireframeType3D.DotsSourcePointColored);
        }

        internal override bool IsDotsForRendering()
        {
            // True for the four dots types.
            return (m_wireframeType == SurfaceWireframeType3D.Dots
                || m_wireframeType == SurfaceWireframeType3D.DotsPalettedByY
                || m_wireframeType == SurfaceWireframeType3D.DotsSourcePointColored
                || m_wireframeType == SurfaceWireframeType3D.DotsPalettedByValue);
        }

        internal override bool IsContourLinesColoredByZones()
        {
            // Zone types colour the surface in bands rather than drawing lines.
            return (m_contourLineType == ContourLineType3D.FastColorZones
                || m_contourLineType == ContourLineType3D.FastPalettedZones);
        }

        internal override bool IsUsingContourLines()
        {
            // Only the four line types count; the zone types are excluded.
            return (m_contourLineType == ContourLineType3D.ColorLineByY
                || m_contourLineType == ContourLineType3D.PalettedLineByY
                || m_contourLineType == ContourLineType3D.ColorLineByValue
                || m_contourLineType == ContourLineType3D.PalettedLineByValue);
        }

        internal override bool IsLineRenderTypePolygonBased()
        {
            // Only the ByY line types are polygon based.
            return (m_contourLineType == ContourLineType3D.ColorLineByY
                || m_contourLineType == ContourLineType3D.PalettedLineByY);
        }

        internal override bool IsContourLinesColoredByPaletted()
        {
            // Paletted colouring covers one zone type and two line types.
            return (m_contourLineType == ContourLineType3D.FastPalettedZones
                || m_contourLineType == ContourLineType3D.PalettedLineByY
                || m_contourLineType == ContourLineType3D.PalettedLineByValue);
        }

        /// <summary>
        /// Insert column back and scroll spectrogram.
        /// </summary>
        /// <param name="columnPoints">Column points.</param>
        public bool InsertColumnBack(SurfacePoint[] columnPoints)
        {
            if (m_data == null)
            {
                return false;
            }
            // length1 is the X size and length2 the Z size. With m_iSizeZ 4, six points copy only
            // 4; two points leave Z indices 2 and 3 of the last column holding the previous
            // column's points.
            int length1 = m_iSizeX;
            int length2 = m_iSizeZ;
            int length3 = columnPoints.Length;
            if (length2 < length3)
            {
                //user provided points array size is bigger than the amount of points stored inside one column, limit to valid amount
                length3 = length2;
            }
            // Whole SurfacePoint entries move, X and Z included. Coordinates therefore scroll with
            // the data, and the new column's coordinates come only from the supplied points.
            for (int j = 0; j < length1 - 1; j++)
            {
                for (int k = 0; k < length2; k++)
                {
                    m_data[j, k] = m_data[j + 1, k];
                }
            }
            for (int i = 0; i < length3; i++)
            {
                m_data[(length1 - 1), i] = columnPoints[i];
            }
            // Min/max values are marked stale and a full geometry upload is requested, since
            // stored points changed wholesale.
            m_bMinMaxCalculated = false;

            m_bMustUploadSeriesGeometryToGL = true;
            // SignalData runs only when PerformAutoUploadingIfNeeded returns true; otherwise the
            // upload flag simply stays set.
            if(Chart.PerformAutoUploadingIfNeeded(m_legend, false))
            {
                m_legend.SignalData();
            }
            return true;
        }

        /// <summary>
        /// Insert row back and scroll spectrogram.
        /// </summary>
        /// <param name="rowPoints">Row points.</param>
        public bool InsertRowBack(SurfacePoint[] rowPoints)
        {
            if (m_data == null)
            {
                return false;
            }
            int length1 = m_iSizeX;
            int length2 = m_iSizeZ;
            int length3 = rowPoints.Length;
            // Row points are clamped to the X size, the number of points in one Z row.
            if (length1 < length3)
            {
                //user provided points array size is bigger than the amount of points stored inside one row, limit to valid amount
                length3 = length1;
            }
            if (m_data != null)
            {
                // Shifts every X index one step toward Z index 0, then writes the new points into
                // the last Z row.
                for (int j = 0; j < length2 - 1; j++)
                {
                    for (int k = 0; k < length1; k++)
                    {
                        m_data[k, j] = m_data[k, j + 1];
                    }
                }
                for (int i = 0; i < length3; i++)
                {
                    m_data[i, (length2 - 1)] = rowPoints[i];
                }
            }
            m_bMinMaxCalculated = false;
            m_bMustUploadSeriesGeometryToGL = true;
            if(Chart.PerformAutoUploadingIfNeeded(m_legend, false))
            {
                m_legend.SignalData();
            }
            return true;
        }

        /// <summary>
        /// Get title text.
        /// </summary>
        internal override string GetTitleText()
        {
            if (m_title == null)
            {
                return "";
            }
            return m_title.m_strTitleText;
        }
        
        internal override void GetDataForColouringSurface(
            int iXindex, int iZindex,
            out double dX1, out double dY1, out double dZ1,
            out double dX2, out double dY2, out double dZ2,
            out double dX3, out double dY3, out double dZ3,
            out double dX4, out double dY4, out double dZ4, 
            out double v1, out double v2, out double v3, out double v4)
        {
            // Reads one cell's corners, so both indices must be at most size−2. Outputs 3 and 4
            // are (i+1,j) and (i+1,j+1), while v3 and v4 follow p3 and p4.
            SurfacePoint p1 = m_data[iXindex, iZindex];
            SurfacePoint p2 = m_data[iXindex, iZindex + 1];
            SurfacePoint p3 = m_data[iXindex + 1, iZindex + 1];
            SurfacePoint p4 = m_data[iXindex + 1, iZindex];

            v1 = p1.Value;
            v2 = p2.Value;
            v3 = p3.Value;
            v4 = p4.Value;

            // Stored coordinates are used directly, since mesh points carry their own X and Z.
            dX1 = p1.X;
            dY1 = p1.Y;
            dZ1 = p1.Z;
            dX2 = p2.X;
            dY2 = p2.Y;
            dZ2 = p2.Z;
            dX3 = p4.X;
            dY3 = p4.Y;
            dZ3 = p4.Z;
            dX4 = p3.X;
            dY4 = p3.Y;
            dZ4 = p3.Z;
        }

        /// <summary>
        /// Return text string describing this series.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
        #endregion
    }
}
