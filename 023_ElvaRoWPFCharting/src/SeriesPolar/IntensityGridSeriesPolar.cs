/*
 * Draws a polar intensity map: a two-dimensional value grid indexed by angle row and amplitude
 * column, colored by a value palette and spread between begin and end angles and minimum and
 * maximum amplitudes. Assigning Data replaces the whole array and sets a rebuild flag;
 * CreateDrawData then disposes the renderer grid and creates a new one. UpdateData copies a block
 * into the stored array with cyclic indices and pushes it to the existing renderer grid.
 * CalcDrawDataForGrid turns the limits into screen-space start values and per-row increments, and
 * the data cursor maps a screen point back to angle and amplitude and interpolates the grid there.
 * Both read the axis that setSubNodeOwners binds, so that binding must happen before they run.
 */
using System;
using System.ComponentModel;
using System.Windows;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.DataCursor;
using ElvaRo.WPF.Charting.Models;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.Views.ViewPolar;
using ElvaRo.WPF.Charting.Views.ViewRound;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Extensions;

namespace ElvaRo.WPF.Charting.SeriesPolar
{
    /// <summary>
    /// Intensity grid series for polar chart.
    /// </summary>
    [DescriptionAttribute("Intensity grid series for polar chart.")]
    [Serializable()]
    public class IntensityGridSeriesPolar : RoundItemBase, IDataCursor<PointDouble3D>
    {
        #region Fields
        /// <summary>
        /// Begin angle in degrees as set through BeginAngle; the setter keeps the radian copy
        /// m_dBeginAngle in step with it.
        /// </summary>
        internal double m_dBeginAngleUI;
        /// <summary>
        /// The default of 360 degrees matches the 2π default of m_dEndAngle, so the map covers a
        /// full circle until EndAngle is set.
        /// </summary>
        internal double m_dEndAngleUI = 360.0; // degrees
        /// <summary>
        /// Amplitude limits of the grid: column 0 maps to the minimum and the last column to the
        /// maximum, both in drawing and in the cursor lookup.
        /// </summary>
        internal double m_dMinAmplitude;
        internal double m_dMaxAmplitude = 100.0;
        #endregion

        #region Constructor
        public IntensityGridSeriesPolar()
        {
            construct();
        }

        public IntensityGridSeriesPolar(ViewPolar owner, AxisPolar axisPolar) : base(owner)
        {
            // The constructor stores this axis; drawing and the cursor read m_axis, which
            // setSubNodeOwners assigns.
            m_axisPolar = axisPolar;
            construct();
        }

        private void construct()
        {
            // Default title text for new instances; it is what hasAxisTitleText reports.
            m_title.m_strTitleText = "Intensity map";
        }

        #endregion

        #region NonSerialized Fields

        [NonSerialized]
        internal float m_fAngleInc;
        [NonSerialized]
        internal float m_fAmplitudeInc;
        [NonSerialized]
        internal double m_dBeginAngle = 0;
        [NonSerialized]
        internal double m_dEndAngle = Math.PI * 2.0;  // radians
        [NonSerialized]
        internal PointFloat m_pointFloat = new PointFloat(-1, -1);
        [NonSerialized]
        double m_dHalfPolarRadius = -1.0;
        [NonSerialized]
        internal double m_pointFloat_y_BeginAngle_m_dMinAmplitude = -1.0;
        [NonSerialized]
        internal double m_pointFloat_y_BeginAngle_m_dMaxAmplitude = -1.0;
        [NonSerialized]
        internal float m_fBeginAngleRad;
        [NonSerialized]
        internal AxisPolar m_axisPolar = null;
        [NonSerialized]
        internal double[,] m_dataFloat;
        [NonSerialized]
        internal FloatIntensityGrid m_intensityGridFloatPolar = null;
        #endregion

        #region Private

        void createIntensityGrid(int angleStart, int amplitudeStart, double[,] data)
        {
            // Until CreateDrawData has built the renderer grid, an update is dropped entirely and
            // nothing is stored.
            if (m_intensityGridFloatPolar == null)
                return;

            // If no array is stored yet, the incoming block becomes the whole grid and its size
            // sets the grid dimensions.
            if (m_dataFloat == null)
            {
                m_dataFloat = data;
            }

            uint newHandleNumber_0 = (uint)m_dataFloat.GetLength(0);
            uint newHandleNumber_1 = (uint)m_dataFloat.GetLength(1);

            // When the block is a separate array, it is copied into the stored grid. Rows and
            // columns past the end wrap to the start: with 4 stored rows, angleStart 3 and a 2-row
            // block, the rows land at 3 and 0.
            if(m_dataFloat != data)
                for (uint i = 0; i < data.GetLength(0); ++i)
                    for (uint j = 0; j < data.GetLength(1); ++j)
                    {
                        uint y = ((uint)(angleStart + i)) % newHandleNumber_0; // % for cyclic
                        uint x = ((uint)(amplitudeStart + j)) % newHandleNumber_1;
                        // Each value passes through float before it is stored, so it keeps only
                        // float precision.
                        m_dataFloat[y, x] = (float)data[i, j];
                    }

            // The renderer receives the block with its start offsets and the full grid size; the
            // event that follows requests a redraw.
            m_legendBoxLayout.m_rd.SetIntensityGridData(ref m_intensityGridFloatPolar, data, (uint)angleStart, (uint)amplitudeStart, newHandleNumber_0, newHandleNumber_1);            
            fireRenderingEvent(this, this);
        }

        #endregion //Private
        #region Public
        /// <summary>
        /// Returns the stored amplitude limits and true for any angle range; the angle arguments
        /// are not read.
        /// </summary>
        public bool GetMinMaxFromXRange(out double minAmplitude, out double maxAmplitude, double minAngle, double maxAngle)
        {
            minAmplitude = m_dMinAmplitude;
            maxAmplitude = m_dMaxAmplitude;

            return true;
        }

        /// <summary>
        /// Update data for grid at given indices.
        /// </summary>
        /// <param name="angleStart">Angle data index to update. Angle indices are cyclical.</param>
        /// <param name="amplitudeStart">Amplitude index start.</param>
        /// <param name="data">Data in format [Angle, Amplitude].</param>
        public void UpdateData(int angleStart, int amplitudeStart, double[,] data)
        {
            createIntensityGrid(angleStart, amplitudeStart, data);
        }

        /// <summary>
        /// Begin angle of data in degrees.
        /// </summary>
        [DescriptionAttribute("Begin angle of data in degrees.")]
        public double BeginAngle
        {
            get
            {
                return m_dBeginAngleUI;
            }
            set
            {
                // Degrees are kept for the property and radians for drawing; both are updated and
                // a redraw is requested.
                m_dBeginAngleUI = value;
                m_dBeginAngle = ElvaRo.WPF.Charting.Extensions.Extensions.DegToRad(m_dBeginAngleUI);
                fireRenderingEvent(this, this);
            }
        }

        /// <summary>
        /// End angle of data in degrees.
        /// </summary>
        [DescriptionAttribute("End angle of data in degrees.")]
        public double EndAngle
        {
            get
            {
                return m_dEndAngleUI;
            }
            set
            {
                m_dEndAngleUI = value;
                m_dEndAngle = ElvaRo.WPF.Charting.Extensions.Extensions.DegToRad(m_dEndAngleUI);
                fireRenderingEvent(this, this);
            }
        }

        /// <summary>
        /// Minimum amplitude  of data.
        /// </summary>
        [DescriptionAttribute("Minimum amplitude  of data.")]
        public double MinimumAmplitude
        {
            get
            {
                return m_dMinAmplitude;
            }
            set
            {
                m_dMinAmplitude = value;
                fireRenderingEvent(this, this);
            }
        }

        /// <summary>
        /// Maximum amplitude  of data.
        /// </summary>
        [DescriptionAttribute("Maximum amplitude  of data.")]
        public double MaximumAmplitude
        {
            get
            {
                return m_dMaxAmplitude;
            }
            set
            {
                m_dMaxAmplitude = value;
                fireRenderingEvent(this, this);
            }
        }
        /// <summary>
        /// Intensity data in format: [Angle, Amplitude].
        /// </summary>
        [DescriptionAttribute("Intensity data in format: [Angle, Amplitude].")]
        [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public double[,] Data
        {
            get
            {
                return m_dataFloat;
            }
            set
            {
                // Unlike the other setters here, this sets the recreate flag, so the next
                // CreateDrawData disposes the renderer grid and builds a new one at the new size.
                m_dataFloat = value;
                m_bRenderDataRecreate = true;
                fireRenderingEvent(this, this, 32u, "");
            }
        }

        /// <summary>
        /// Show series in LegendBox.
        /// </summary>
        [DescriptionAttribute("Show series in LegendBox.")]
        public bool ShowInLegendBox
        {
            get
            {
                return m_bShowInLegendBox;
            }
            set
            {
                m_bShowInLegendBox = value;
                fireRenderingEvent(this, this);
            }
        }

        /// <summary>
        /// Legend box value format.
        /// </summary>
        [DescriptionAttribute("Legend box value format.")]
        public string LegendBoxValueFormat
        {
            get
            {
                return m_strLegendBoxValuesFormat;
            }
            set
            {
                m_strLegendBoxValuesFormat = value;
                fireRenderingEvent(this, this);
            }
        }

        /// <summary>
        /// Units texts, shown in legend box.
        /// </summary>
        [DescriptionAttribute("Units texts, shown in legend box.")]
        public string LegendBoxUnits
        {
            get
            {
                return m_strUnitsText;
            }
            set
            {
                m_strUnitsText = value;
                fireRenderingEvent(this, this);
            }
        }

        /// <summary>
        /// Palette colors for values.
        /// </summary>
        [DescriptionAttribute("Palette colors for values.")]
        public ValueRangePalette ValueRangePalette
        {
            get
            {
                return m_palette;
            }
            set
            {
                m_palette = value;
                fireRenderingEvent(this, this);
            }
        }
        /// <summary>
        /// Palette value LegendBox format string.
        /// </summary>
        [DescriptionAttribute("Palette value LegendBox format string.")]
        public string PaletteValueFormat
        {
            get
            {
                // Reads and writes the same field as LegendBoxValueFormat, so setting either one
                // changes both.
                return m_strLegendBoxValuesFormat;
            }
            set
            {
                m_strLegendBoxValuesFormat = value;
                fireRenderingEvent(this, this);
            }
        }

        /// <summary>
        /// Gets or sets title.
        /// </summary>
        [DescriptionAttribute("Gets or sets title.")]
        public RoundSeriesTitle Title
        {
            get
            {
                return m_title;
            }
            set
            {
                // Assigning the current title again does nothing; a new title is taken into
                // ownership before the redraw.
                if (value != m_title)
                {
                    m_title = value;
                    ownReferencedObject(value);
                    fireRenderingEvent(this, this);
                }
            }
        }

        public override string ToString()
        {
            return "";
        }

        #endregion //Public

        #region Internal

        /// <summary>
        /// Derives the screen geometry that drawing needs from the bound axis. It must run after
        /// m_axis is assigned, because m_axis is read without a null check.
        /// </summary>
        internal void CalcDrawDataForGrid()
        {
            m_pointFloat = m_axis.m_pointfZeroAll;
            m_dHalfPolarRadius = m_axis.m_dPolarRadius / 2.0;

            double beginAngle;
            // With a reversed axis the data angles are negated before the axis rotation offset is
            // added, so the grid runs the other way round the circle.
            double endAngle;
            if (m_axis.m_bReversed)
            {               
                beginAngle = -m_dBeginAngle + m_axis.m_dAngularAxisRenderedAngleRad;
                endAngle = -m_dEndAngle + m_axis.m_dAngularAxisRenderedAngleRad;
            }
            else
            {               
                beginAngle = m_dBeginAngle + m_axis.m_dAngularAxisRenderedAngleRad;
                endAngle = m_dEndAngle + m_axis.m_dAngularAxisRenderedAngleRad;
            }
            m_fBeginAngleRad = (float)beginAngle;

            // Inner and outer radii are measured along the begin angle from the center to the
            // screen points of the minimum and maximum amplitude.
            m_pointFloat_y_BeginAngle_m_dMinAmplitude = m_pointFloat.Distance(m_axis.CoordToScreen(beginAngle, m_dMinAmplitude, false));
            m_pointFloat_y_BeginAngle_m_dMaxAmplitude = m_pointFloat.Distance(m_axis.CoordToScreen(beginAngle, m_dMaxAmplitude, false));

            if (m_dataFloat != null)
            {
                // Angle and amplitude increments
                int cntAngle = m_dataFloat.GetLength(0) - 1;
                int cntAmplitude = m_dataFloat.GetLength(1) - 1;
                m_fAngleInc = (float)((endAngle - beginAngle) / cntAngle);
                m_fAmplitudeInc = (float)((m_pointFloat_y_BeginAngle_m_dMaxAmplitude - m_pointFloat_y_BeginAngle_m_dMinAmplitude) / cntAmplitude);
            }
        }

        internal override void CreateDrawData(double produceSegmentID)
        {
            // No rebuild happens without a bound axis and layout, with a radius below one pixel,
            // or with no data.
            if (m_axis == null || m_legendBoxLayout == null)
                return;

            if (m_axis.m_dPolarRadius < 1)
                return;

            if (m_dataFloat == null)
                return;

            if (m_bRenderDataRecreate == false)
                return;

            // The flag is cleared before the rebuild, so later calls return early until Data or
            // FreeDrawData sets it again.
            m_bRenderDataRecreate = false;

            // Create new intensity grid
            Utils.DisposeObj(m_intensityGridFloatPolar);
            m_intensityGridFloatPolar = null;

            m_legendBoxLayout.m_rd.CreateIntensityGridData(ref m_intensityGridFloatPolar, m_dataFloat);
        }

        internal override void FreeDrawData(bool isGLmode = false)
        {
            base.FreeDrawData(isGLmode);

            Utils.DisposeObj(m_intensityGridFloatPolar);
            m_intensityGridFloatPolar = null;
            // Setting the flag makes the next CreateDrawData build a new grid after the draw data
            // is released.
            m_bRenderDataRecreate = true;
        }

        internal override bool hasAxisTitleText(out String strLastAxisText)
        {
            // Without a title the text is empty. The method reports true only when a title exists
            // and the series is shown in the legend box.
            strLastAxisText = m_title != null ? m_title.m_strTitleText : "";
            return m_title != null && m_bShowInLegendBox;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only a managed dispose releases the renderer grid, but the reference is cleared
                // in both cases.
                if (m_intensityGridFloatPolar != null)
                    m_intensityGridFloatPolar.Dispose();
            }
            m_intensityGridFloatPolar = null;
            base.Dispose(disposing);
        }

        #region SubNodeOwners
        /// <summary>
        /// Set subnode owners.
        /// </summary>
        [DescriptionAttribute("Set subnode owners.")]
        internal override bool setSubNodeOwners(IChartNodeInt ownerX)
        {
            // This guard stops reentry while an owner assignment is already in progress.
            if (m_bSetSubNodeOwners_isBeingCalled)
                return false;

            bool bFound = base.setSubNodeOwners(ownerX);

            ViewPolar ownerPolar = ownerX as ViewPolar;
            // The axis is bound only once: the owner must be a polar view, no axis may be bound
            // yet, the layout must be alive and the assigned index must not be negative.
            if (ownerPolar != null && m_axis == null && ChartHelpers.IsAlive(m_legendBoxLayout, false) && 0 <= m_iAssignPolarAxisIndex)
            {
                m_axis = ownerPolar.m_listAxesPolar[m_iAssignPolarAxisIndex];
                bFound = true;
            }
            return bFound;
        }

        #endregion
        #endregion //Internal
        /// <summary>
        /// Gives the cursor value at a screen point as (angle in degrees, amplitude, interpolated
        /// intensity). NaN in all three fields means no hit, and then the distance stays
        /// float.MaxValue.
        /// </summary>
        PointDouble3D IDataCursor<PointDouble3D>.DataCursorValue(PointFloat screenPoint, DataCursor.DataCursor cursor, out PointFloat locationPoint, out float distanceToPoint)
        {
            locationPoint = new PointFloat(float.NaN, float.NaN);
            distanceToPoint =float.MaxValue;

            if (!m_bEnableCursorTracking || !m_bVisible)
                return new PointDouble3D(double.NaN, double.NaN, double.NaN);


            PointDouble3D retVal = new PointDouble3D(double.NaN, double.NaN, double.NaN);

            if (!(m_chartNodeOwnerInt is ViewPolar))
                return retVal;

            // The axis returns the angle in degrees; it is converted to radians to compare with
            // the stored limits, while the amplitude is compared as it is.
            PointPolar pointPolar = m_axis.CoordToValue(ChartHelpers.ToScreenPoint(screenPoint), false);
            double pointAngle = ElvaRo.WPF.Charting.Extensions.Extensions.DegToRad(pointPolar.X);
            double pointMag = pointPolar.Y;
            if (m_dataFloat != null && m_dBeginAngle <= pointAngle && pointAngle <= m_dEndAngle && m_dMinAmplitude <= pointMag && pointMag <= m_dMaxAmplitude)
            {
                int data0Count = m_dataFloat.GetLength(0);
                int data1Count = m_dataFloat.GetLength(1);
                double intensityMag = m_dMaxAmplitude - m_dMinAmplitude;
                double intensityAngleRange = m_dEndAngle - m_dBeginAngle;
                // The cell index is the fraction of the range times the number of gaps. With a 0
                // to 2π range and 5 rows, a point at π/2 gives index 1 and cell edges π/2 and π.
                // With amplitudes 0 to 100 over 11 columns, 37 gives index 3 and edges 30 and 40.
                int data0Index = (int)((pointAngle - m_dBeginAngle) / intensityAngleRange * (data0Count - 1));
                int data0IndexNext = data0Index + 1;
                int data1Index = (int)((pointMag - m_dMinAmplitude) / intensityMag * (data1Count - 1));
                int data1IndexNext = data1Index + 1;

                double x1 = m_dBeginAngle + intensityAngleRange * data0Index / (data0Count - 1);
                double x2 = m_dBeginAngle + intensityAngleRange * data0IndexNext / (data0Count - 1);
                double y1 = m_dMinAmplitude + intensityMag * data1Index / (data1Count - 1);
                double y2 = m_dMinAmplitude + intensityMag * data1IndexNext / (data1Count - 1);

                if (x1 <= pointAngle && pointAngle <= x2 && y1 <= pointMag && pointMag <= y2)
                {
                    //Intensity square point
                    if (data0Count <= data0IndexNext)
                    {
                        data0IndexNext = 0;
                        data0Index = data0IndexNext + 1;
                    }
                    // At the maximum amplitude the column pair is clamped to the last two columns.
                    if (data1Count <= data1IndexNext)
                    {
                        data1IndexNext = data1Count - 1;
                        data1Index = data1IndexNext - 1;
                    }

                    float c0fp0x = (float)x1;
                    float c0fp0y = (float)y1;
                    float c0fp1x = (float)x1;
                    float c0fp1y = (float)y2;
                    float c0fp2x = (float)x2;
                    float c0fp2y = (float)y2;
                    float c0fp3x = (float)x2;
                    float c0fp3y = (float)y1;

                    double interpolation_0, interpolation_1, interpolation_2;
                    int vertex_0_index_x, vertex_0_index_y, vertex_1_index_x, vertex_1_index_y, vertex_2_index_x, vertex_2_index_y;
                    // The helper picks a triangle of the cell corners that holds the point and
                    // returns its three weights and vertex indices. A negative first index means
                    // no triangle was chosen.
                    ChartTools.CalcBarycentricInterpolationVariablesAndIndices(
                        data0Index, data1IndexNext, data0IndexNext, data1Index,
                        c0fp0x, c0fp0y,
                        c0fp1x, c0fp1y,
                        c0fp2x, c0fp2y,
                        c0fp3x, c0fp3y,
                        (float)pointAngle, (float)pointMag,
                        out interpolation_0, out interpolation_1, out interpolation_2,
                        out vertex_0_index_x, out vertex_1_index_x,
                        out vertex_2_index_x, out vertex_0_index_y,
                        out vertex_1_index_y, out vertex_2_index_y);

                    if(0 <= vertex_0_index_x)
                    {
                        // Barycentric interpolation                   
                        double interpolatedValue = interpolation_0 * m_dataFloat[vertex_0_index_x, vertex_0_index_y]
                            + interpolation_1 * m_dataFloat[vertex_1_index_x, vertex_1_index_y]
                            + interpolation_2 * m_dataFloat[vertex_2_index_x, vertex_2_index_y];
                        retVal.X = ElvaRo.WPF.Charting.Extensions.Extensions.RadToDeg(pointAngle);
                        retVal.Y = pointMag;
                        retVal.Z = interpolatedValue;

                        distanceToPoint = 0.0f;
                        locationPoint = m_axis.CoordToScreen(pointAngle, pointMag, false);
                    }
                }
            }

            return retVal;
        }
    }
}
