/*
 * Renders a polar intensity grid. A 2D array indexed [angle row, amplitude column] is spread
 * evenly between BeginAngle and EndAngle and between MinimumAmplitude and MaximumAmplitude, then
 * drawn by the chart's renderer. Property callbacks copy each setting into an internal field and
 * invalidate the chart. Setting Data frees the draw data so that RebuildDrawData rebuilds it from
 * the whole array, while UpdateData patches one block in place and sends only that block to the
 * renderer. UpdatePositionAndDiameter turns the axis geometry into pixel radii and step sizes, and
 * GetNearestDataPoint maps a cursor position back to grid cells and interpolates a value.
 */
using System;
using System.ComponentModel;
using System.Windows;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Extensions;
using ElvaRo.WPF.BindableCharting.DataCursor;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.BindableCharting.SeriesPolar
{
    [Serializable]
    [Description("Intensity grid series for polar chart.")]
    public class IntensityGridSeriesPolar : Views.ViewRound.RoundItemBase, IDataCursor<PointDouble3D>
    {
        /// <summary>
        /// Angle in degrees
        /// </summary>
        public static readonly DependencyProperty BeginAngleProperty =
            RegisterDependencyProperty<double, IntensityGridSeriesPolar>
            ("BeginAngle", 0.0, BeginAngleChanged);
        [Description("Gets or sets begin angle. This is a dependency property.")]
        public double BeginAngle
        {
            get { return ((double)(GetValue(BeginAngleProperty))); }
            set { SetValue(BeginAngleProperty, value); }
        }

        internal double m_dBeginAngleUI;
        [NonSerialized]
        internal double m_dBeginAngle;
        /// <summary>
        /// Caches the new angle in degrees and in radians; e.g. 90 becomes about 1.5708. The radian
        /// copy is the one used by UpdatePositionAndDiameter and GetNearestDataPoint, and a redraw
        /// is requested only when the degree value actually differs.
        /// </summary>
        internal static void BeginAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IntensityGridSeriesPolar t = (IntensityGridSeriesPolar)d;
            double x = (double)e.NewValue;
            if (t.m_dBeginAngleUI != x)
            {
                t.m_dBeginAngleUI = x;
                t.m_dBeginAngle = MathRoutines.DegreesAsRadians(t.m_dBeginAngleUI);
                t.InvalidateChart(RegenFlags.DrawData);
            }
        }

        /// <summary>
        /// Angle in degrees
        /// </summary>
        public static readonly DependencyProperty EndAngleProperty =
            RegisterDependencyProperty<double, IntensityGridSeriesPolar>
            ("EndAngle", 360.0, EndAngleChanged);
        [Description("Gets or sets end angle. This is a dependency property.")]
        public double EndAngle
        {
            get { return ((double)(GetValue(EndAngleProperty))); }
            set { SetValue(EndAngleProperty, value); }
        }

        /// <summary>
        /// These initializers match the registered default of 360 degrees (2π radians), so the
        /// cached values agree with EndAngle before any value is set.
        /// </summary>
        internal double m_dEndAngleUI = 360.0;
        [NonSerialized]
        internal double m_dEndAngle = 2.0 * Math.PI;
        internal static void EndAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IntensityGridSeriesPolar t = (IntensityGridSeriesPolar)d;
            double x = (double)e.NewValue;
            if (t.m_dEndAngleUI != x)
            {
                t.m_dEndAngleUI = x;
                t.m_dEndAngle = MathRoutines.DegreesAsRadians(t.m_dEndAngleUI);
                t.InvalidateChart(RegenFlags.DrawData);
            }
        }

        public static readonly DependencyProperty MinimumAmplitudeProperty =
            RegisterDependencyProperty<double, IntensityGridSeriesPolar>
            ("MinimumAmplitude", 0.0, MinAmplitudeChanged);
        [Description("Gets or sets minimum amplitude. This is a dependency property.")]
        public double MinimumAmplitude
        {
            get { return ((double)(GetValue(MinimumAmplitudeProperty))); }
            set { SetValue(MinimumAmplitudeProperty, value); }
        }

        internal double m_dMinAmplitude;
        /// <summary>
        /// Stored as given, with no check against MaximumAmplitude; the two together set the radial
        /// range that the grid columns are spread over.
        /// </summary>
        internal static void MinAmplitudeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IntensityGridSeriesPolar t = (IntensityGridSeriesPolar)d;
            double x = (double)e.NewValue;
            if (t.m_dMinAmplitude != x)
            {
                t.m_dMinAmplitude = x;
                t.InvalidateChart(RegenFlags.DrawData);
            }
        }

        public static readonly DependencyProperty MaximumAmplitudeProperty =
            RegisterDependencyProperty<double, IntensityGridSeriesPolar>
            ("MaximumAmplitude", 100.0, MaxAmplitudeChanged);
        [Description("Gets or sets maximum amplitude. This is a dependency property.")]
        public double MaximumAmplitude
        {
            get { return ((double)(GetValue(MaximumAmplitudeProperty))); }
            set { SetValue(MaximumAmplitudeProperty, value); }
        }

        /// <summary>
        /// Starts at the registered default of 100, so the cache matches the property before any
        /// value is set.
        /// </summary>
        internal double m_dMaxAmplitude = 100;
        internal static void MaxAmplitudeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IntensityGridSeriesPolar t = (IntensityGridSeriesPolar)d;
            double x = (double)e.NewValue;
            if (t.m_dMaxAmplitude != x)
            {
                t.m_dMaxAmplitude = x;
                t.InvalidateChart(RegenFlags.DrawData);
            }
        }

        public static readonly DependencyProperty PaletteValueFormatProperty =
            RegisterDependencyProperty<string, IntensityGridSeriesPolar>
            ("PaletteValueFormat", null, PaletteValueFormatChanged);
        [Description("Gets or sets Palette value LegendBox format string.")]
        public string PaletteValueFormat
        {
            get { return ((string)(GetValue(PaletteValueFormatProperty))); }
            set { SetValue(PaletteValueFormatProperty, value); }
        }

        /// <summary>
        /// Writes the same field as LegendBoxValueFormat, so whichever of the two is set last is
        /// the format in use.
        /// </summary>
        internal static void PaletteValueFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IntensityGridSeriesPolar t = (IntensityGridSeriesPolar)d;
            string x = (string)e.NewValue;
            if (t.m_strLegendBoxValuesFormat != x)
            {
                t.m_strLegendBoxValuesFormat = x;
                t.InvalidateChart(RegenFlags.None);
            }
        }

        /// <summary>
        /// Angle and Amplitude
        /// </summary>
        public static readonly DependencyProperty DataProperty =
            RegisterDependencyProperty<double[,], IntensityGridSeriesPolar>
            ("Data", null, DataChanged);
        [Description("Gets or sets data in format: [Angle, Amplitude].")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double[,] Data
        {
            get { return ((double[,])GetValue(DataProperty)); }
            set { SetValue(DataProperty, value); }
        }
        [NonSerialized]
        internal double[,] m_data;
        /// <summary>
        /// Stores the new array reference, then frees the draw data, which sets the dirty flag so
        /// that RebuildDrawData regenerates everything from the whole array. The first dimension is
        /// angle rows and the second is amplitude columns.
        /// </summary>
        private static void DataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IntensityGridSeriesPolar t = (IntensityGridSeriesPolar)d;
            double[,] x = (double[,])e.NewValue;
            t.m_data = x;
            t.FreeDrawData();
            t.InvalidateChart(RegenFlags.None);
        }

        public static readonly DependencyProperty ShowInLegendBoxProperty =
            RegisterDependencyProperty<bool, IntensityGridSeriesPolar>
            ("ShowInLegendBox", true, ShowInLegendBoxChanged);
        /// <summary>
        /// This is true if series will be shown in legend box.
        /// </summary>
        [Description("Gets or sets if show series in LegendBox.")]
        public bool ShowInLegendBox
        {
            get { return ((bool)(GetValue(ShowInLegendBoxProperty))); }
            set { SetValue(ShowInLegendBoxProperty, value); }
        }
        /// <summary>
        /// Unlike the angle and amplitude callbacks, this has no equality check, so every change
        /// invalidates the chart.
        /// </summary>
        private static void ShowInLegendBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IntensityGridSeriesPolar t = (IntensityGridSeriesPolar)d;
            bool x = (bool)e.NewValue;
            t.m_bShowInLegendBox = x;
            t.InvalidateChart(RegenFlags.None);
        }

        /// <summary>
        /// Format string of the series value inside the LegendBox.
        /// </summary>
        public static readonly DependencyProperty LegendBoxValueFormatProperty =
            RegisterDependencyProperty<string, IntensityGridSeriesPolar>
            ("LegendBoxValueFormat", null, LegendBoxValueFormatChanged);
        [Description("Gets or sets legend box value format.")]
        public string LegendBoxValueFormat
        {
            get { return ((string)(GetValue(LegendBoxValueFormatProperty))); }
            set { SetValue(LegendBoxValueFormatProperty, value); }
        }
        private static void LegendBoxValueFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IntensityGridSeriesPolar t = (IntensityGridSeriesPolar)d;
            string x = (string)e.NewValue;
            t.m_strLegendBoxValuesFormat = x;
            t.InvalidateChart(RegenFlags.None);
        }

        /// <summary>
        /// If specified, overrides the "units" shown in LegendBox.
        /// </summary>
        public static readonly DependencyProperty LegendBoxUnitsProperty =
            RegisterDependencyProperty<string, IntensityGridSeriesPolar>
            ("LegendBoxUnits", null, LegendBoxUnitsChanged);
        [Description("Gets or sets units texts, shown in legend box.")]
        public string LegendBoxUnits
        {
            get { return ((string)(GetValue(LegendBoxUnitsProperty))); }
            set { SetValue(LegendBoxUnitsProperty, value); }
        }
        private static void LegendBoxUnitsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IntensityGridSeriesPolar t = (IntensityGridSeriesPolar)d;
            string x = (string)e.NewValue;
            t.m_strUnitsText = x;
            t.InvalidateChart(RegenFlags.None);
        }

        public static readonly DependencyProperty TitleProperty =
            RegisterDependencyProperty<Titles.RoundSeriesTitle, IntensityGridSeriesPolar>
            ("Title", null, TitleChanged);
        [Description("Gets or sets title.")]
        public Titles.RoundSeriesTitle Title
        {
            get { return ((Titles.RoundSeriesTitle)(GetValue(TitleProperty))); }
            set { SetValue(TitleProperty, value); }
        }
        /// <summary>
        /// The cached title is also what IsTitleShownInLegendBox reads when building the legend.
        /// </summary>
        private static void TitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IntensityGridSeriesPolar t = (IntensityGridSeriesPolar)d;
            Titles.RoundSeriesTitle x = (Titles.RoundSeriesTitle)e.NewValue;
            if (t.m_title != x)
            {
                t.m_title = x;
                t.InvalidateChart(RegenFlags.None);
            }
        }

        /// <summary>
        /// Renderer draw data owned by this series; it is disposed and cleared in RebuildDrawData,
        /// FreeDrawData and Dispose.
        /// </summary>
        [NonSerialized]
        internal DrawData m_ddIntensity;
        /// <summary>
        /// The geometry fields below are filled in by UpdatePositionAndDiameter; -1 marks values
        /// that have not been computed yet.
        /// </summary>
        [NonSerialized]
        private double m_dRadiusAvailable = -1;
        [NonSerialized]
        internal double m_dRadiusInnerPX = -1;
        [NonSerialized]
        internal double m_dRadiusOuterPX = -1;
        [NonSerialized]
        internal PointFloat m_center = new PointFloat(-1, -1);
        [NonSerialized]
        internal float m_fAngleStart;
        [NonSerialized]
        internal float m_fAngleInc;
        [NonSerialized]
        internal float m_fAmplitudeInc;
        [NonSerialized]
        internal Axes.AxisPolar m_polarAxis;


        /// <summary>
        /// Leaves the polar axis unset; SetSubNodeOwners resolves it later from the owning view.
        /// </summary>
        public IntensityGridSeriesPolar()
            : base()
        {
            Construct();
        }

        public IntensityGridSeriesPolar(Views.ViewPolar.ViewPolar owner, AxisPolar axisPolar)
            : base(owner)
        {
            m_axisPolar = axisPolar;

            Construct();
        }

        /// <summary>
        /// Sets the default title text and also pushes it into the title's Text property, so the
        /// property and the cached text agree.
        /// </summary>
        private void Construct()
        {
            m_title.m_strTitleText = "Intensity grid";
            m_title.SetCurrentValue(Titles.TitleBase.TextProperty, m_title.m_strTitleText);
        }

        /// <summary>
        /// Acts only once draw data exists. If no grid is stored yet, the incoming array becomes
        /// the grid and nothing is copied. Otherwise the block is written into the stored grid
        /// starting at (angleStart, amplitudeStart), with both indices wrapping modulo the stored
        /// sizes. For example, with 360 angle rows, angleStart 358 and a 4-row block, rows 358,
        /// 359, 0 and 1 are written. The renderer then receives only the block together with the
        /// full grid sizes.
        /// </summary>
        public void UpdateData(int angleStart, int amplitudeStart, double[,] data)
        {
            if (m_ddIntensity != null)
            {
                if (m_data == null)
                {
                    m_data = data;
                }

                uint angleCount = (uint)m_data.GetLength(0);
                uint amplitudeCount = (uint)m_data.GetLength(1);
                if (m_data != data)
                {
                    for (uint angle = 0; angle < data.GetLength(0); ++angle)
                    {
                        for (uint amplitude = 0; amplitude < data.GetLength(1); ++amplitude)
                        {
                            uint a = (uint)(angleStart + angle) % angleCount;
                            uint b = (uint)(amplitudeStart + amplitude) % amplitudeCount;
                            m_data[a, b] = (float)data[angle, amplitude];
                        }
                    }
                }

                m_chart.m_rd.UpdateIntensityPolarPartialDrawData(ref m_ddIntensity, data, (uint)angleStart, (uint)amplitudeStart, angleCount, amplitudeCount);
                // Reports this series as changed so the chart redraws with the patched data.
                ChildPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Returns the configured amplitude range whatever angle range is asked for, and always
        /// reports success.
        /// </summary>
        public bool GetMinMaxFromXRange(out double minAmplitude, out double maxAmplitude, double minAngle, double maxAngle)
        {
            minAmplitude = m_dMinAmplitude;
            maxAmplitude = m_dMaxAmplitude;
            return true;
        }

        /// <summary>
        /// Must run after the axis has been laid out, since it reads the axis DrawCenter, grid
        /// diameter and rendered axis angle.
        /// </summary>
        internal void UpdatePositionAndDiameter()
        {
            m_center = m_axisPolar.DrawCenter.ToPointFloat();
            m_dRadiusAvailable = ((double)m_axisPolar.m_dGridDiameterMax) / 2;

            double conv_angleBegin, conv_angleEnd;
            // On a reversed axis the angles run the other way, so they are negated before the axis
            // rotation is added.
            if (m_axisPolar.m_bReversed)
            {
                conv_angleBegin = -m_dBeginAngle + m_axisPolar.m_dAngularAxisRenderedAngleRad;
                conv_angleEnd = -m_dEndAngle + m_axisPolar.m_dAngularAxisRenderedAngleRad;
            }
            else
            {
                conv_angleBegin = m_dBeginAngle + m_axisPolar.m_dAngularAxisRenderedAngleRad;
                conv_angleEnd = m_dEndAngle + m_axisPolar.m_dAngularAxisRenderedAngleRad;
            }

            m_fAngleStart = (float)conv_angleBegin;
            // Both radii are measured at the begin angle, as the pixel distance from the center to
            // the points at the minimum and maximum amplitude.
            m_dRadiusInnerPX = m_center.DistanceTo(m_axisPolar.ValueToCoord(conv_angleBegin, m_dMinAmplitude).ToPointFloat());
            m_dRadiusOuterPX = m_center.DistanceTo(m_axisPolar.ValueToCoord(conv_angleBegin, m_dMaxAmplitude).ToPointFloat());

            if (m_data != null)
            {
                // These counts are intervals, one fewer than the rows or columns, because the
                // first and last rows sit exactly on the begin and end angles. For example, 361
                // rows over 0 to 360 degrees give 360 steps of about 0.01745 rad. An inner radius
                // of 20 px, an outer radius of 220 px and 101 columns give a 2 px amplitude step.
                int angleCount = m_data.GetLength(0) - 1;
                int amplitudeCount = m_data.GetLength(1) - 1;
                m_fAngleInc = (float)((conv_angleEnd - conv_angleBegin) / ((double)angleCount));
                m_fAmplitudeInc = (float)((m_dRadiusOuterPX - m_dRadiusInnerPX) / ((double)amplitudeCount));
            }
        }

        /// <summary>
        /// Regenerates the full draw data only when every guard passes: an axis, a chart, a grid
        /// diameter of at least one pixel, data, and the dirty flag set by FreeDrawData. Otherwise
        /// the existing draw data is left untouched.
        /// </summary>
        internal override void RebuildDrawData(double ignored)
        {
            if (m_axisPolar == null)
            {
                return;
            }
            if (m_chart == null)
            {
                return;
            }
            if (m_axisPolar.m_dGridDiameterMax < 1.0)
            {
                return;
            }
            if (m_data == null || m_bIsDrawDataDirty == false)
            {
                return;
            }

            // Cleared before rebuilding so that repeated calls do nothing until the data is freed
            // again.
            m_bIsDrawDataDirty = false;

            m_ddIntensity.NullSafeDispose();
            m_ddIntensity = null;

            m_chart.m_rd.UpdateIntensityPolarDrawData(ref m_ddIntensity, m_data);
        }

        /// <summary>
        /// Besides releasing the draw data, sets the dirty flag that lets the next RebuildDrawData
        /// rebuild it.
        /// </summary>
        internal override void FreeDrawData(bool engineChanged = false)
        {
            base.FreeDrawData(engineChanged);

            m_ddIntensity.NullSafeDispose();
            m_ddIntensity = null;
            m_bIsDrawDataDirty = true;
        }

        /// <summary>
        /// The title text is reported even when it is hidden; only the return value says whether it
        /// appears in the legend box.
        /// </summary>
        internal override bool IsTitleShownInLegendBox(out string title)
        {
            title = (m_title != null) ? m_title.m_strTitleText : "";
            return (m_title != null && m_bShowInLegendBox);
        }

        /// <summary>
        /// Freezable cloning needs a fresh instance of this exact type.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new IntensityGridSeriesPolar();
        }

        #region IDisposable Members

        /// <summary>
        /// The draw data is disposed only on explicit disposal, but the reference is dropped in
        /// both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && m_ddIntensity != null)
            {
                m_ddIntensity.Dispose();
            }
            m_ddIntensity = null;
            base.Dispose(disposing);
        }

        #endregion

        #region IChartNodeInt Members


        /// <summary>
        /// A disposed series reports false. When the owner is a polar view and no axis is set yet,
        /// the axis is taken from the owner's axis list at the assigned index, which must lie
        /// within that list.
        /// </summary>
        [Description("Set subnode owners.")]
        internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
        {
            if (IsDisposed)
            {
                return false;
            }

            bool valid = base.SetSubNodeOwners(ownerNode);
            if (ownerNode is Views.ViewPolar.ViewPolar owner && m_axisPolar == null && m_chart.IsValidRef() && 0 <= m_iAssignPolarAxisIndex)
            {
                m_axisPolar = owner.m_listAxesPolar[m_iAssignPolarAxisIndex];
                valid = true;
            }
            return valid;
        }

        #endregion


        #region IDataCursor<PointDouble3D> Members

        /// <summary>
        /// When the cursor lies over the grid, returns (angle in degrees, amplitude, interpolated
        /// value) with a distance of 0. Otherwise returns an all-NaN point with float.MaxValue
        /// distance: tracking off, series hidden, owner not a polar view, or cursor outside the
        /// angle or amplitude range.
        /// </summary>
        PointDouble3D IDataCursor<PointDouble3D>.GetNearestDataPoint(PointFloat pos, DataCursor.DataCursor cursor, out PointFloat screenCoordinates, out float distance)
        {
            screenCoordinates = new PointFloat(float.NaN, float.NaN);
            distance = float.MaxValue;
            PointDouble3D result = new PointDouble3D(double.NaN, double.NaN, double.NaN);
            if (m_bEnableCursorTracking == false || m_bVisible == false)
            {
                return result;
            }

            if (!(m_owner is Views.ViewPolar.ViewPolar)){
                return result;
            }
            PointPolar polar = m_axisPolar.CoordToValue(pos);
            // The axis gives the angle in degrees; the range checks below compare against the
            // radian fields.
            double angle = polar.m_Angle.DegToRad();
            double amplitude = polar.m_Amplitude;

            if (m_data != null && m_dBeginAngle <= angle && angle <= m_dEndAngle &&
                m_dMinAmplitude <= amplitude && amplitude <= m_dMaxAmplitude)
            {
                int data_angleCount = m_data.GetLength(0);
                int data_amplitudeCount = m_data.GetLength(1);
                double dAmplitudeSpanInView = m_dMaxAmplitude - m_dMinAmplitude;
                double fAngleSpanInView = m_dEndAngle - m_dBeginAngle;
                // Scales the cursor position into cell indices. For example, begin 0, end 2π and 5
                // angle rows give 4 intervals of π/2, so an angle of 1.0 rad gives 1.0 / 6.283 × 4
                // ≈ 0.64, which is cell 0. Amplitudes 0 to 100 over 11 columns put 37 at 3.7,
                // which is cell 3, spanning 30 to 40.
                int iClosestAngle0 = (int)((angle - m_dBeginAngle) / fAngleSpanInView * (data_angleCount - 1));
                int iClosestAngle1 = iClosestAngle0 + 1;
                int iClosestAmplitude0 = (int)((amplitude - m_dMinAmplitude) / dAmplitudeSpanInView * (data_amplitudeCount - 1));
                int iClosestAmplitude1 = iClosestAmplitude0 + 1;
                double angle0 = m_dBeginAngle + fAngleSpanInView * iClosestAngle0 / (data_angleCount - 1);
                double angle1 = m_dBeginAngle + fAngleSpanInView * iClosestAngle1 / (data_angleCount - 1);
                double amplitude0 = m_dMinAmplitude + dAmplitudeSpanInView * iClosestAmplitude0 / (data_amplitudeCount - 1);
                double amplitude1 = m_dMinAmplitude + dAmplitudeSpanInView * iClosestAmplitude1 / (data_amplitudeCount - 1);
                // Rejects a position that, after truncation and floating-point rounding, does not
                // fall inside the cell bounds just computed.
                if (!(angle0 <= angle && angle <= angle1 && amplitude0 <= amplitude && amplitude <= amplitude1))
                {
                    return result;
                }
                // Convert PointDouble point to 0-based cellindices.
                if (data_angleCount <= iClosestAngle1)
                {
                    iClosestAngle1 = 0;
                    iClosestAngle0 = iClosestAngle1 + 1;
                }
                // At the maximum amplitude the upper index equals the column count, so the cell is
                // moved down to the last pair of columns.
                if (data_amplitudeCount <= iClosestAmplitude1)
                {
                    iClosestAmplitude1 = data_amplitudeCount - 1;
                    iClosestAmplitude0 = iClosestAmplitude1 - 1;
                }
                // Barycentric
                double coeffs_a, coeffs_b, coeffs_c;
                int a0, a1, a2;
                int b0, b1, b2;
                // Passes the four corner indices and positions plus the cursor position, and gets
                // back three weights and the grid indices of the three corners they apply to.
                ChartTools.CalculateBarycentricCoeffs(iClosestAngle0, iClosestAmplitude1, iClosestAngle1, iClosestAmplitude0, (float)angle0, (float)amplitude0,
                    (float)angle0, (float)amplitude1, (float)angle1, (float)amplitude1, (float)angle1, (float)amplitude0, (float)angle, (float)amplitude,
                    out coeffs_a, out coeffs_b, out coeffs_c, out a0, out a1, out a2, out b0, out b1, out b2);
                // The interpolated value is computed only when the returned first index is
                // non-negative; otherwise the NaN result is returned.
                if (a0 >= 0)
                {
                    double dValue = coeffs_a * m_data[a0, b0] + coeffs_b * m_data[a1, b1] + coeffs_c * m_data[a2, b2];

                    result.X = angle.RadToDeg();
                    result.Y = amplitude;
                    result.Z = dValue;

                    distance = 0;
                    // Screen coordinates come from the cursor's own angle and amplitude and are
                    // not snapped to a grid node.
                    screenCoordinates = m_axisPolar.ValueToCoord(angle, amplitude).ToChartType();
                }
            }

            return result;
        }

        #endregion


        #region object Members

        /// <summary>
        /// Returns an empty string instead of a description of the series.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        #endregion
    }

}
