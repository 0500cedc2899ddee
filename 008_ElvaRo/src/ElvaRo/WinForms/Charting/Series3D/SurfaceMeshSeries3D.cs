using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Views.View3D;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.Series3D
{
    /// <summary>
    /// Surface mesh series.
    /// </summary>
    [Serializable()]
    [Description("Surface mesh series.")]
    public class SurfaceMeshSeries3D : SurfaceSeries3DBase, ILegendBoxItem
    {
        internal ContourLineType3D m_contourLineType = ContourLineType3D.FastColorZones;

        internal bool m_bSmoothShading = true;



        /// <summary>
        /// Constructor.
        /// </summary>
        public SurfaceMeshSeries3D()
            : base(null, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary)
        {
            Init();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">The View3D object that owns the series.</param>
        /// <param name="xAxis">The X axis to which to bind the series.</param>
        /// <param name="yAxis">The Y axis to which to bind the series.</param>
        /// <param name="zAxis">The Z axis to which to bind the series.</param>
        public SurfaceMeshSeries3D(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
            : base(owner, xAxis, yAxis, zAxis)
        {
            Init();
        }

        /// <summary>
        /// Disposes the object.
        /// </summary>
        /// <param name="disposing">Whether is disposing or not.</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }


        void Init()
        {
            m_title.m_strTitleText = Localization.Strings.ov_StandardSurfaceMeshSeriesName;
        }


        private void _setBitmapFill(BitmapFill3D value)
        {
            m_bitmapFill = value;

            if (m_bitmapFill != null)
            {
                m_bitmapFill.ChangeParentChartNode(this);
            }
        }



        internal override bool hasSmoothEnabled()
        {
            return this.m_bSmoothShading;
        }


        internal override bool hasWireframeProperties()
        {
            return m_wireframeType == SurfaceWireframeType3D.Wireframe ||
                   m_wireframeType == SurfaceWireframeType3D.WireframePalettedByY ||
                   m_wireframeType == SurfaceWireframeType3D.WireframeSourcePointColored ||
                   m_wireframeType == SurfaceWireframeType3D.WireframePalettedByValue;
        }

        internal override bool hasVertexPointColors()
        {
            return m_wireframeType == SurfaceWireframeType3D.WireframeSourcePointColored ||
                   m_wireframeType == SurfaceWireframeType3D.DotsSourcePointColored;
        }

        internal override bool hasDotsMode()
        {
            return m_wireframeType == SurfaceWireframeType3D.Dots ||
                   m_wireframeType == SurfaceWireframeType3D.DotsPalettedByY ||
                   m_wireframeType == SurfaceWireframeType3D.DotsSourcePointColored ||
                   m_wireframeType == SurfaceWireframeType3D.DotsPalettedByValue;
        }



        /// <summary>
        /// When overridden in a derived class, implements the handling of events for removing this series.
        /// </summary>
        internal override void _onRemoveSeries(ChartNode sender)
        {
            View3D view = m_Parent as View3D;

            if (b_attached && view != null)
            {
                if (view.m_listSurfaceMeshSeries3D != null)
                    view.m_listSurfaceMeshSeries3D.Remove((SurfaceMeshSeries3D)sender);
            }
        }




        internal override bool _isPaletteAutoScale()
        {
            return m_contourLineType == ContourLineType3D.FastColorZones ||
                   m_contourLineType == ContourLineType3D.FastPalettedZones;
        }


        internal override bool _isContourLinesInUse()
        {
            return m_contourLineType == ContourLineType3D.ColorLineByY ||
                    m_contourLineType == ContourLineType3D.PalettedLineByY ||
                    m_contourLineType == ContourLineType3D.ColorLineByValue ||
                    m_contourLineType == ContourLineType3D.PalettedLineByValue;
        }

        internal override bool _isContourLineByY()
        {
            return m_contourLineType == ContourLineType3D.ColorLineByY ||
                    m_contourLineType == ContourLineType3D.PalettedLineByY;
        }

        internal override bool hasPalettedPropertiesEnabled()
        {
            return m_contourLineType == ContourLineType3D.FastPalettedZones ||
                   m_contourLineType == ContourLineType3D.PalettedLineByY ||
                   m_contourLineType == ContourLineType3D.PalettedLineByValue;
        }



        /// <summary>
        /// Performance-oriented method that inserts X-column Z-row into the series, moving all the data back.
        /// Inserts a complete new column of data back ("X back") that is looping the series in X and Z axises.
        /// </summary>
        public bool InsertColumnBack(SurfacePoint[] columnPoints)
        {
            // Mesh points carry their own X and Z, so the new column is copied whole and no range
            // is recomputed.
            if (m_data == null)
                return false;


            var sizeX = this.m_iSizeX;
            var sizeZ = this.m_iSizeZ;
            var valuesLen = columnPoints.Length;

            // Points beyond the Z size are ignored. If the input is shorter, the rest of the last
            // column keeps the shifted copies of the column before it.
            if (sizeZ < valuesLen)
                valuesLen = sizeZ;


            // This shifts sequentially toward index 0. Each read is from a higher index that has
            // not been overwritten yet, so the order is correct.
            for (int arrayIdxX = 0; arrayIdxX < sizeX - 1; arrayIdxX++)
            {
                for (int arrayIdxZ = 0; arrayIdxZ < sizeZ; arrayIdxZ++)
                {
                    this.m_data[arrayIdxX, arrayIdxZ] = this.m_data[arrayIdxX + 1, arrayIdxZ];
                }
            }


            for (int arrayIdxZ = 0; arrayIdxZ < valuesLen; arrayIdxZ++)
            {
                this.m_data[sizeX - 1, arrayIdxZ] = columnPoints[arrayIdxZ];
            }



            m_bDataMinMaxValid = false;
            // The values are marked as cached, but unlike the grid version no GPU buffer is
            // updated here. A repaint is requested when the chart is set.
            natsc = true;

            if (ChartExtensions.IsValid(this.m_Chart, false))
                this.m_Chart.CheckNonActivatedHandling();

            return true;
        }



        /// <summary>
        /// Performance-oriented method that inserts X-column Z-row into the series, moving all the data back.
        /// Inserts a complete new row of data back ("Y back") that is looping the series in X and Z axises.
        /// </summary>
        public bool InsertRowBack(SurfacePoint[] rowPoints)
        {
            if (m_data == null)
                return false;


            var sizeX = this.m_iSizeX;
            var sizeZ = this.m_iSizeZ;
            var valuesLen = rowPoints.Length;

            if (sizeX < valuesLen)
                valuesLen = sizeX;


            if (this.m_data != null)
            {
                // The shift runs along Z first, row by row, toward index 0, and leaves the last
                // row to be overwritten by the new points.
                for (int arrayIdxZ = 0; arrayIdxZ < sizeZ - 1; arrayIdxZ++)
                {
                    for (int arrayIdxX = 0; arrayIdxX < sizeX; arrayIdxX++)
                    {
                        this.m_data[arrayIdxX, arrayIdxZ] = this.m_data[arrayIdxX, arrayIdxZ + 1];
                    }
                }


                for (int arrayIdxX = 0; arrayIdxX < valuesLen; arrayIdxX++)
                {
                    this.m_data[arrayIdxX, sizeZ - 1] = rowPoints[arrayIdxX];
                }
            }



            m_bDataMinMaxValid = false;
            natsc = true;

            if (ChartExtensions.IsValid(this.m_Chart, false))
                this.m_Chart.CheckNonActivatedHandling();

            return true;
        }



        /// <summary>
        /// Gets the series title text.
        /// </summary>
        /// <returns>Title text.</returns>
        public override string GetTitleText()
        {
            if (m_title == null)
                return String.Empty;

            return m_title.m_strTitleText;
        }









        internal override void _getSingleSurfaceRectFunc(int indexX, int indexZ,
                                                            out double x1, out double y1, out double z1,
                                                            out double x2, out double y2, out double z2,
                                                            out double x3, out double y3, out double z3,
                                                            out double x4, out double y4, out double z4,
                                                            out double val1, out double val2, out double val3, out double val4)
        {
            // Corner order matches the grid series: corners 3 and 4 come from (x+1,z) and
            // (x+1,z+1), in that order. Mesh coordinates are always taken from the points
            // themselves.
            var pt1 = this.m_data[indexX, indexZ];
            var pt2 = this.m_data[indexX, indexZ + 1];
            var pt3 = this.m_data[indexX + 1, indexZ + 1];
            var pt4 = this.m_data[indexX + 1, indexZ];


            val1 = pt1.Value;
            val2 = pt2.Value;
            val3 = pt4.Value;
            val4 = pt3.Value;


            x1 = pt1.X;
            y1 = pt1.Y;
            z1 = pt1.Z;

            x2 = pt2.X;
            y2 = pt2.Y;
            z2 = pt2.Z;

            x3 = pt4.X;
            y3 = pt4.Y;
            z3 = pt4.Z;

            x4 = pt3.X;
            y4 = pt3.Y;
            z4 = pt3.Z;
        }





        #region ILegendBoxItem

        double ILegendBoxItem.ContourLineWidth
        {
            get
            {
                // With no contour line type, the legend reports zero width.
                if (m_contourLineType == ContourLineType3D.None)
                    return 0.0;

                return m_dContourLineWidth;
            }
        }




        #endregion

        #region Overrides

        /// <summary>
        /// Converts the value of the object to a string type.
        /// </summary>
        /// <returns>Returns an empty string.</returns>
        public override string ToString()
        {
            return "";
        }


        #endregion




        #region Properties

        /// <summary>Surface side which is being lit.</summary>
        [Description("Surface side which is being lit.")]
        public LightedSurfaceSide LightedSurface
        {
            get
            {
                if (!m_bPrimarySurfaceSideLit)
                    return LightedSurfaceSide.Bottom;

                return LightedSurfaceSide.Top;
            }
            set
            {
                m_bPrimarySurfaceSideLit = value == LightedSurfaceSide.Top;

                ExecPropertyChanged(this, this, 12 + 20/*data, XZ, inv value*/, "");
            }
        }


        /// <summary>Contour line width.</summary>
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

                // Unlike the grid series, changing the width here sends a data-level change
                // notification and does not invalidate the legend box.
                ExecPropertyChanged(this, this, 12 + 20/*data, XZ, inv value*/, "");
            }
        }


        /// <summary>Contour line style.</summary>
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

                ExecPropertyChanged(this, this, 64, "");
            }
        }


        /// <summary>Wireframe type.</summary>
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

                ExecPropertyChanged(this, this, 64, "");
            }
        }



        /// <summary>Smooth shading to surface data model based visualization.</summary>
        public bool SmoothShading
        {
            get
            {
                return m_bSmoothShading;
            }
            set
            {
                m_bSmoothShading = value;

                ExecPropertyChanged(this, this, 32 + 64, "");
            }
        }


        /// <summary>If set, draws wireframe through the filled surface, making it always visible from above the surface and below it.</summary>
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

                ExecPropertyChanged(this, this, 12 + 20/*data, XZ, inv value*/, "");
            }
        }


        /// <summary>Surface fill.</summary>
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

                ExecPropertyChanged(this, this, 0, "");
            }
        }


        /// <summary>Surface Bitmap fill style fill..</summary>
        [Description("Surface Bitmap fill style fill..")]
        public BitmapFill3D BitmapFill
        {
            get
            {
                return m_bitmapFill;
            }
            set
            {
                _setBitmapFill(value);

                ExecPropertyChanged(this, this, 0, "");
            }
        }




        #endregion


    }
}
