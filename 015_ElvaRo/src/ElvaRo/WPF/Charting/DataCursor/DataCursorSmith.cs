/*
 * Tracks the data point nearest the mouse on a Smith chart and builds an overlay that marks its
 * real and imaginary parts. FindTrackedPoint scans the tracking-enabled point-line series and
 * keeps the closest hit in m_lastNearestDataPoint. It fills the result table, either through the
 * ChangeResultContent event or with default rows, and then calls DrawBasicsLines. DrawBasicsLines
 * turns that stored point into patterns, labels and sizes held in the non-serialized fields.
 * Render then draws those fields, so it shows whatever the most recent FindTrackedPoint built.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Extensions;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.SeriesPolar;
using System.Collections;
using ElvaRo.WPF.Charting.SeriesSmith;

namespace ElvaRo.WPF.Charting.DataCursor
{
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;

    /// <summary>
    /// DataCursor shows information about the closest data value to the mouse cursor.
    /// </summary>

    [Serializable]
    [Description("DataCursor shows information about the closest data value to the mouse cursor.")]
    public class DataCursorSmith : DataCursor
    {

        #region Delegates, events

        /// <summary>
        /// The delegate to use for handlers that receive the FormatText event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the FormatText event.")]
        public delegate void ChangeResultContentEventHandler(object sender, ViewSmithDataCursorResultTableFormatEventArgs e);

        /// <summary>
        /// Change result content.
        /// </summary>
        [Description("Change result content.")]
        public event ChangeResultContentEventHandler ChangeResultContent;

        #endregion

        #region Protected properties

        /// <summary>
        /// Nearest hit shared by FindTrackedPoint, DrawBasicsLines, CreateResultText and
        /// GetImgAndReal: X and Y are the value, Z is the index or -1, and m_Series is the owning
        /// series (null when nothing was hit).
        /// </summary>
        [NonSerialized]
        internal SeriesDataPoint m_lastNearestDataPoint = null;
        /// <summary>
        /// Not marked NonSerialized, unlike the drawing state below, so this switch survives
        /// serialization.
        /// </summary>
        internal bool m_bShowSmithAxisIndicator;

        /// <summary>
        /// Pattern for the real-part circle; DrawBasicsLines fills it and Render draws it while the
        /// real line is visible.
        /// </summary>
        [NonSerialized]
        private PatternMaskBundle m_RealHaircrossLineBundle;

        /// <summary>
        /// Pattern for the imaginary-part line, filled by the value indicator at the end of
        /// DrawBasicsLines.
        /// </summary>
        [NonSerialized]
        private PatternMaskBundle m_ImgHaircrossLineBundle;

        [NonSerialized]
        private PatternMaskBundle m_TransparentSeriesBundle2;
        /// <summary>
        /// Holds the triangle that joins the imaginary label to its point on the chart.
        /// </summary>
        [NonSerialized]
        private PatternMaskBundle m_TransparentSeriesBundle3;
        /// <summary>
        /// Label objects rebuilt on every DrawBasicsLines call and drawn by Render; Dispose
        /// releases them.
        /// </summary>
        [NonSerialized]
        internal ViewXYLabel m_RealAxisLabelDrawing;
        [NonSerialized]
        internal ViewXYLabel m_ImgAxisLabelDrawing;
        /// <summary>
        /// Label centres in rendering coordinates; Render uses them as the centre of each label's
        /// background rectangle.
        /// </summary>
        [NonSerialized]
        private PointFloat m_RealAxisLabelLocation;
        [NonSerialized]
        private PointFloat m_ImgAxisLabelLocation;
        /// <summary>
        /// Rotation in degrees for the background rectangles; the imaginary text itself may be
        /// drawn flipped by 180 degrees.
        /// </summary>
        [NonSerialized]
        private double m_RealAxisLabelAngle;
        [NonSerialized]
        private double m_ImgAxisLabelAngle;
        [NonSerialized]
        private SizeFloat m_RealAxisLabelSize;
        [NonSerialized]
        private SizeFloat m_ImgAxisLabelSize;
        /// <summary>
        /// Line colours captured from the nearest series at build time, so Render uses the colours
        /// of the point that was tracked last.
        /// </summary>
        [NonSerialized]
        private ColorRD m_RealHaircrossLineColor;
        [NonSerialized]
        private ColorRD m_ImgHaircrossLineColor;
        /// <summary>
        /// Serialized style group for lines and labels; when null, DrawBasicsLines and Render skip
        /// the indicator.
        /// </summary>
        internal ConfigureSmith m_Configure;
        #endregion

        #region Internal methods
        /// <summary>
        /// Takes the font family and size from the result text style and the bold and italic flags
        /// from the label font. Every label measurement and label drawing in this class uses this
        /// style.
        /// </summary>
        internal ViewSmithDataCursorResultGridTextStyle CreateResultGridTextStyle()
        {
            return new ViewSmithDataCursorResultGridTextStyle(m_resultTextStyle.FontFamily, m_resultTextStyle.FontSize, m_labelFont.Bold, m_labelFont.Italic);
        }
        #endregion Internal methods

        #region Public methods

        /// <summary>
        /// Constructor
        /// </summary>
        public DataCursorSmith() : this(null)
        {
        }

        public DataCursorSmith(IChartNode owner)
            : base(owner)
        {
            Initialize();
        }

        /// <summary>
        /// Sets the defaults: an empty nearest point, the indicator on, a fresh style group and the
        /// result table hidden.
        /// </summary>
        private void Initialize()
        {
            m_lastNearestDataPoint = new SeriesDataPoint();
            this.m_bShowSmithAxisIndicator = true;
            m_Configure = new ConfigureSmith(this);
            m_bShowResultTable = false;
            OnInitialize();
        }

        /// <summary>
        /// Passes restored content down to the results, the style group and the tracking point
        /// style. The result is true if the base call or any child reports true.
        /// </summary>
        internal override bool SetNewParent(IChartNodeInt asOwner)
        {
            bool result = base.SetNewParent(asOwner);
            if (m_results != null)
            {
                result |= m_results.GetContentRestored_PropagateDown(this);
            }
            if (m_Configure != null)
            {
                result |= m_Configure.GetContentRestored_PropagateDown(this);
            }
            if (this.m_trackingPointStyle != null)
            {
                result |= this.m_trackingPointStyle.GetContentRestored_PropagateDown(this);
            }
            return result;
        }

        private void OnInitialize()
        {
        }

        /// <summary>
        /// On disposal, releases the nearest point and the style group and nulls both. Later,
        /// Render and DrawBasicsLines skip the overlay because m_Configure is null, and
        /// FindTrackedPoint recreates the nearest point.
        /// </summary>
        internal override void UpdateVisibility(bool disposing)
        {
            if (disposing)
            {
                if (m_lastNearestDataPoint != null)
                {
                    m_lastNearestDataPoint.Dispose();
                }
                if (m_Configure != null)
                {
                    m_Configure.Dispose();
                }
                this.m_Configure = null;
                this.m_lastNearestDataPoint = null;
            }
        }

        /// <summary>
        /// Releases the overlay patterns only for the BottomInput camera; for any other camera only
        /// the base data is freed.
        /// </summary>
        internal override void FreeDrawData(CameraType targetCamera)
        {
            base.FreeDrawData(targetCamera);
            if (targetCamera == CameraType.BottomInput)
            {
                ChartHelpers.FreePattern(m_RealHaircrossLineBundle);
                ChartHelpers.FreePattern(m_ImgHaircrossLineBundle);
                ChartHelpers.FreePattern(m_TransparentSeriesBundle2);
                ChartHelpers.FreePattern(m_TransparentSeriesBundle3);
                m_RealHaircrossLineBundle = null;
                m_ImgHaircrossLineBundle = null;
                m_TransparentSeriesBundle2 = null;
                m_TransparentSeriesBundle3 = null;
            }
        }

        /// <summary>
        /// Builds the Smith axis indicator for the last nearest point: the guide circle, the
        /// rotated real and imaginary labels, and the wedge joining the imaginary label to the
        /// chart. Drawing happens later in Render.
        /// </summary>
        internal void DrawBasicsLines(IRenderingEngine renderingEngine, PointFloat cursorPoint)
        {
            // With nothing to mark, all four patterns are released so no stale overlay remains;
            // Render checks the same three conditions.
            if (this.m_bShowSmithAxisIndicator == false || m_lastNearestDataPoint.m_Series == null || m_Configure == null)
            {
                ChartHelpers.FreePattern(m_RealHaircrossLineBundle);
                ChartHelpers.FreePattern(m_ImgHaircrossLineBundle);
                ChartHelpers.FreePattern(m_TransparentSeriesBundle2);
                ChartHelpers.FreePattern(m_TransparentSeriesBundle3);
                m_RealHaircrossLineBundle = null;
                m_ImgHaircrossLineBundle = null;
                m_TransparentSeriesBundle2 = null;
                m_TransparentSeriesBundle3 = null;
                return;
            }

            // m_Series was stored by FindTrackedPoint as a PointLineSeriesSmith, so the casts in
            // this method read the same object.
            var s = m_lastNearestDataPoint.m_Series as SeriesBaseSmith;
            var smithAxisWall = s.m_axisSmith;
            m_RealHaircrossLineColor = s.m_title.m_color;

            // The palette key depends on the colour style: Y for PalettedByAmplitude, X for
            // PalettedByAngle and Z for PalettedByValue; Solid uses the faded line colour. Any
            // other style keeps the previous colour.
            if ((m_lastNearestDataPoint.m_Series as SeriesBaseSmith).ColorStyle == PolarColorStyle.PalettedByAmplitude)
            {
                Color realBRColor;
                (m_lastNearestDataPoint.m_Series as SeriesBaseSmith).ValueRangePalette.GetColorByValue(m_lastNearestDataPoint.m_Value.Y, out realBRColor);
                m_ImgHaircrossLineColor = (ColorRD)realBRColor;
            }
            else if ((m_lastNearestDataPoint.m_Series as SeriesBaseSmith).ColorStyle == PolarColorStyle.Solid)
            {
                m_ImgHaircrossLineColor = GetSeriesTitleColor(s);
            }
            else if ((m_lastNearestDataPoint.m_Series as SeriesBaseSmith).ColorStyle == PolarColorStyle.PalettedByAngle)
            {
                Color imgBRColor;
                (m_lastNearestDataPoint.m_Series as SeriesBaseSmith).ValueRangePalette.GetColorByValue(m_lastNearestDataPoint.m_Value.X, out imgBRColor);
                m_ImgHaircrossLineColor = (ColorRD)imgBRColor;
            }
            else if ((m_lastNearestDataPoint.m_Series as SeriesBaseSmith).ColorStyle == PolarColorStyle.PalettedByValue)
            {
                Color color;
                (m_lastNearestDataPoint.m_Series as SeriesBaseSmith).ValueRangePalette.GetColorByValue(m_lastNearestDataPoint.m_Value.Z, out color);
                m_ImgHaircrossLineColor = (ColorRD)color;
            }

            // Chart radius in pixels, half of the axis diameter; it is reused to place the
            // imaginary label and the value indicator.
            double axisRadius = (m_lastNearestDataPoint.m_Series as SeriesBaseSmith).m_axisSmith.m_iDiam / 2d;
            double realValue, imgValue;
            // Z is -1 when FindTrackedPoint ran without includeIndex. Then the stored X and Y are
            // used directly; otherwise Z indexes the series' Points for the real and imaginary
            // parts.
            if (m_lastNearestDataPoint.m_Value.Z == -1)
            {
                realValue = m_lastNearestDataPoint.m_Value.X;
                imgValue = m_lastNearestDataPoint.m_Value.Y;
            }
            else
            {
                realValue = (m_lastNearestDataPoint.m_Series as PointLineSeriesSmith).Points[(int)m_lastNearestDataPoint.m_Value.Z].m_Real;
                imgValue = (m_lastNearestDataPoint.m_Series as PointLineSeriesSmith).Points[(int)m_lastNearestDataPoint.m_Value.Z].m_Img;
            }

            // The label shows the absolute value or the one normalized by AbsToNorm, matching the
            // axis setting; the imaginary label repeats this below.
            var realAbsNorm = "";
            if (m_zr.ViewSmith.m_Axis.ShowAbsoluteValues == true)
            {
                realAbsNorm = realValue.ToString(Str.SmithLabelRealFormat);
            }
            else
            {
                var tt = m_zr.ViewSmith.m_Axis.AbsToNorm(realValue);
                realAbsNorm = tt.ToString(Str.SmithLabelRealFormat);
            }
            var realLabelSize1 = m_zr.m_measureString(realAbsNorm, CreateResultGridTextStyle());
            m_RealAxisLabelSize = realLabelSize1.Size;

            // Places the real label on the chart's real axis, where imaginary is zero.
            m_RealAxisLabelLocation = ChartHelpers.ToRenderingPointFloat(smithAxisWall.ValueToCoord(new PointSmith(realValue, 0, null), false));

            // A NaN location ends the build early and leaves the previously built patterns and
            // labels untouched.
            if (m_RealAxisLabelLocation.IsNaN)
                return;
            PointSmith axisCenterValue;
            axisCenterValue = (m_lastNearestDataPoint.m_Series as SeriesBaseSmith).m_axisSmith.CoordToValue(new Charting.PointFloat((float)(smithAxisWall.m_center.X), (float)(smithAxisWall.m_center.Y)), false);

            // Side effect on the axis: each build forces its diameter line visible.
            smithAxisWall.m_bDiamAxisLineVisible = true;
            // Padding of 10 px in width and 4 px in height so the background rectangle drawn in
            // Render is larger than the text.
            m_RealAxisLabelSize.Width += 10;
            m_RealAxisLabelSize.Height += 4;

            // The real label is stood upright, at 90 degrees, or at 270 when the axis is reversed.
            m_RealAxisLabelAngle = smithAxisWall.m_bReversed == false ? 90 : 270;

            m_RealAxisLabelDrawing = new ViewXYLabel(this, null, realAbsNorm, m_RealAxisLabelLocation, CreateResultGridTextStyle(), this.m_Configure.m_bRealLabelUseSeriesColor ? m_RealHaircrossLineColor : m_Configure.m_RealLabelForeground, Alignment.Center, Alignment.Center, m_RealAxisLabelAngle, ref realLabelSize1);


            var axisRightPoint = ChartHelpers.ToRenderingPointFloat(smithAxisWall.ValueToCoord(new PointSmith(realValue, 0, null), false));
            var axisRightPointFloat = new PointFloat((float)(smithAxisWall.m_center.X + smithAxisWall.m_iDiam / 2d), smithAxisWall.m_center.Y);

            double distance = Distance(axisRightPoint, axisRightPointFloat);

            PointFloat[] pointsAxis = null;
            RectangleRD trZero = new RectangleRD();

            var TempSmithPointTopX = smithAxisWall.CoordToValue(new Charting.PointFloat(axisRightPoint.X, (smithAxisWall.m_center.X - (smithAxisWall.m_center.X - axisRightPoint.X))), false);

            ChartHelpers.ToRenderingPointFloat(smithAxisWall.ValueToCoord(TempSmithPointTopX, false));

            // Midpoint in X between the real label point and the chart's right edge. The circle
            // below has that centre and a radius of half the distance between the two points, so
            // it passes through both, which gives the constant-resistance circle. Example: centre
            // X 300 and diameter 400 put the edge at 500; a label at X 400 gives centre 450 and
            // radius 50.
            var haircrossCenterX = m_RealAxisLabelLocation.X - (m_RealAxisLabelLocation.X - axisRightPointFloat.X) / 2;

            PointFloat axisLabelRealTopHaircrossRight = new PointFloat((float)haircrossCenterX, smithAxisWall.m_center.Y);

            renderingEngine.FillCircle(axisLabelRealTopHaircrossRight, 0, 2 * Math.PI, 0, 0, distance / 2, m_Configure.m_RealLineStyle.m_color, m_Configure.m_RealLineStyle.m_color, m_Configure.m_RealLineStyle.m_dWidth, false, ChartHelpers.GetPatternMask(m_Configure.m_RealLineStyle.m_enumPattern), m_Configure.m_RealLineStyle.m_iPatternScale, ref pointsAxis, ref trZero, ref m_RealHaircrossLineBundle);

            // Pairs imgValue with the real part that CoordToValue returns for a pixel beyond the
            // chart's right edge (radius + 400 + half the label width from the centre).
            // ValueToCoord of that pair sets the imaginary label anchor.
            PointSmith imgSmithValue = new PointSmith(smithAxisWall.CoordToValue(new Charting.PointFloat((float)(smithAxisWall.m_center.X + axisRadius + 400.0 + m_ImgAxisLabelSize.Width / 2), smithAxisWall.m_center.Y), false).m_dReal, imgValue, null);
            m_ImgAxisLabelLocation = ChartHelpers.ToRenderingPointFloat(smithAxisWall.ValueToCoord(imgSmithValue, false));
            // tempImg keeps the anchor before the label is shifted outward; it becomes the tip of
            // the wedge triangle.
            var tempImg = ChartHelpers.ToRenderingPointFloat(smithAxisWall.ValueToCoord(imgSmithValue, false));

            string realLabelText = "";
            if (m_zr.ViewSmith.m_Axis.ShowAbsoluteValues == true)
            {
                realLabelText = imgValue.ToString(Str.SmithLabelImgFormat);
            }
            else
            {
                var tt = m_zr.ViewSmith.m_Axis.AbsToNorm(imgValue);
                realLabelText = tt.ToString(Str.SmithLabelImgFormat);
            }
            var realLabelSize = m_zr.m_measureString(realLabelText, CreateResultGridTextStyle());
            m_ImgAxisLabelSize = realLabelSize.Size;

            // Applied after the label position is computed, so the reference value affects only
            // the value handed to CreateValueIndicator.
            imgSmithValue.ApplyReferenceValue(m_zr.ViewSmith.m_Axis.m_dRefValue);

            // The direction from the chart centre to the anchor in degrees. Y is negated because
            // screen Y grows downward, so 0 is right and 90 is up. The result lies in (-180, 180].
            m_ImgAxisLabelAngle = Extensions.Extensions.RadToDeg(Math.Atan2(-1 * ((double)m_ImgAxisLabelLocation.Y - (double)smithAxisWall.m_center.Y), (double)m_ImgAxisLabelLocation.X - (double)smithAxisWall.m_center.X));

            // Offset along that direction is 40 px plus half the measured text width. Example:
            // width 60 at angle 0 moves the label 70 px right; at 90 it moves it 70 px up, hence
            // the minus on Y.
            double labelOffset = 40 + (double)realLabelSize.Size.Width / 2;



            m_ImgAxisLabelLocation.X += (float)(labelOffset * Math.Cos(Extensions.Extensions.DegToRad(m_ImgAxisLabelAngle)));

            m_ImgAxisLabelLocation.Y -= (float)(labelOffset * Math.Sin(Extensions.Extensions.DegToRad(m_ImgAxisLabelAngle)));


            // The text follows the direction except in the left half-plane, where 180 is
            // subtracted so it still reads left to right. Example: 135 is drawn at -45. The
            // background rectangle keeps the unflipped angle.
            m_ImgAxisLabelDrawing = new ViewXYLabel(this, null, realLabelText, m_ImgAxisLabelLocation, CreateResultGridTextStyle(), this.m_Configure.m_bImgLabelUseSeriesColor ? m_RealHaircrossLineColor : m_Configure.m_ImgLabelForeground, Alignment.Center, Alignment.Center, m_ImgAxisLabelAngle >= 90 && m_ImgAxisLabelAngle <= 180 || (m_ImgAxisLabelAngle >= -180 && m_ImgAxisLabelAngle <= -90)
                ? m_ImgAxisLabelAngle - 180 : m_ImgAxisLabelAngle, ref realLabelSize);

            // The same padding as the real label, plus a further 4 px for the rectangle that gives
            // the wedge its base corners.
            m_ImgAxisLabelSize.Width += 10;
            m_ImgAxisLabelSize.Height += 4;
            SizeFloat ImgLabelSizeOffsetOffset = m_ImgAxisLabelSize;
            ImgLabelSizeOffsetOffset.Width += 4;
            ImgLabelSizeOffsetOffset.Height += 4;

            // Corners 0 and 3 form the edge on the side of the label's local -X. With the wedge
            // tip tempImg they make the triangle filled below.
            var RoundRect = RoundRect1(ImgLabelSizeOffsetOffset, m_ImgAxisLabelAngle, m_ImgAxisLabelLocation);

            renderingEngine.FillPolygon(ref m_TransparentSeriesBundle3, new PointFloat[] { new PointFloat { X = RoundRect[0].X, Y = RoundRect[0].Y }, new PointFloat { X = RoundRect[3].X, Y = RoundRect[3].Y }, new PointFloat { X = tempImg.X, Y = tempImg.Y } }, m_Configure.m_ImgLabelBorderColor, true);
            renderingEngine.FillCircle(axisLabelRealTopHaircrossRight, 0, 2 * Math.PI, 0, 0, distance / 2, m_Configure.m_ImgLineStyle.m_color, m_Configure.m_ImgLineStyle.m_color, m_Configure.m_ImgLineStyle.m_dWidth, false, ChartHelpers.GetPatternMask(m_Configure.m_ImgLineStyle.m_enumPattern), m_Configure.m_ImgLineStyle.m_iPatternScale, ref pointsAxis, ref trZero, ref m_ImgHaircrossLineBundle);

            RectangleRD graphArea;
            graphArea = m_zr.m_viewSmith.m_graphArea;
            ViewXYLabel indicatorLabel = null;
            double indicatorLabelAngle = 0;
            PointFloat labelLocation = new PointFloat();
            // This call writes the indicator pattern to m_ImgHaircrossLineBundle through its out
            // parameter, so it replaces the circle pattern filled just above, which is freed first.
            m_ImgHaircrossLineBundle?.Dispose();
            smithAxisWall.CreateValueIndicator(imgSmithValue.m_dReal, AxisSmith.AxisSuggestedLocation.Bottom, this.m_Configure.m_ImgLineStyle, new ViewSmithDataCursorResultGridTextStyle("Calibri", 12), (ColorRD)Color.FromArgb(255, 255, 255, 255), graphArea, axisRadius, out m_ImgHaircrossLineBundle, out indicatorLabel, ref indicatorLabelAngle, out labelLocation);
        }


        /// <summary>
        /// Finds the nearest point among the series that take part in cursor tracking and updates
        /// the shared nearest point. It then refills the result table, draws the tracking point and
        /// arrows when a point was found, and always rebuilds the axis indicator. It returns the
        /// pixel point, or NaN when nothing was hit.
        /// </summary>
        internal override PointFloat FindTrackedPoint(IRenderingEngine renderingEngine, PointFloat mousePoint, bool includeIndex)
        {
            if (this.m_lastNearestDataPoint == null)
            {
                this.m_lastNearestDataPoint = new SeriesDataPoint();
            }

            IList<IDataCursor<PointDouble3D>> ldc = new List<IDataCursor<PointDouble3D>>();

            PointLineSeriesSmithList list = m_zr.ViewSmith.PointLineSeries;

            // Results are cleared before the scan, so the table lists only the series of this
            // call.
            m_results.ClearResults();

            // Only series that implement IDataCursor and have tracking enabled are candidates.
            foreach (var series in list)
            {
                IDataCursor<PointDouble3D> item = series as IDataCursor<PointDouble3D>;

                if (item != null)
                {
                    if (series.m_bEnableCursorTracking)
                        ldc.Add(item);
                }
            }
            float minPxDist = Single.MaxValue;
            PointFloat result = new PointFloat(Single.NaN, Single.NaN);

            // m_Series is cleared first so that, when no series returns a valid point,
            // DrawBasicsLines and Render see no hit.
            this.m_lastNearestDataPoint.m_Series = null;
            var value = new PointDouble3D(Double.NaN, Double.NaN, Double.NaN);
            List<IDataCursor<PointDouble3D>> lastResult = new List<IDataCursor<PointDouble3D>>();
            lastResult.Clear();

            foreach (var dat in ldc)
            {
                PointDouble3D valCurr;
                PointFloat pointCurr;
                float pxDistCurr;
                // The distance returned by GetNearestPoint is replaced by the straight pixel
                // distance from pointCurr to the mouse. All series are therefore compared on one
                // measure.
                valCurr = dat.GetNearestPoint(mousePoint, this, out pointCurr, out pxDistCurr);
                if (!pointCurr.IsNaN)
                {
                    float indexOverride = float.NaN;
                    pxDistCurr = MathRoutines.GetDistanceTo(pointCurr, mousePoint);
                    // Z receives the series Index only when includeIndex is set; otherwise it is
                    // -1, which DrawBasicsLines reads as "use X and Y".
                    int index = -1;
                    if (includeIndex == true)
                        index = (dat as PointLineSeriesSmith).Index;
                    // A strictly closer point restarts the candidate list. An equally close point
                    // joins it only if its value matches the current best, exactly or within the
                    // tolerance below.
                    if (pxDistCurr <= minPxDist)
                    {
                        // In a tie, `value` keeps the first candidate, while the shared nearest
                        // point takes the series and data of the latest candidate added.
                        if (pxDistCurr == minPxDist)
                        {
                            if (valCurr.X == value.X)
                            {
                                if (valCurr.Y == value.Y)
                                {
                                    lastResult.Add(dat);
                                    minPxDist = pxDistCurr;
                                    result = pointCurr;
                                    this.m_lastNearestDataPoint.m_Value.X = valCurr.X;
                                    this.m_lastNearestDataPoint.m_Value.Y = valCurr.Y;
                                    if (!float.IsNaN(indexOverride))
                                    {
                                        this.m_lastNearestDataPoint.m_Value.Z = indexOverride;
                                    }
                                    else
                                    {
                                        this.m_lastNearestDataPoint.m_Value.Z = index;
                                    }
                                    this.m_lastNearestDataPoint.m_Value.Tag = valCurr.Tag;
                                    this.m_lastNearestDataPoint.m_Series = dat as PointLineSeriesSmith;
                                }
                            }
                            else
                            {
                                double dx = valCurr.X - value.X;
                                double dy = valCurr.Y - value.Y;
                                if (dx < 0)
                                {
                                    dx = -dx;
                                }
                                if (dy < 0)
                                {
                                    dy = -dy;
                                }
                                // Log10 of the absolute differences: below -6 means each differs
                                // by less than 1e-6. Example: dx = 2e-7 gives about -6.7 and is
                                // accepted; a difference of 0 gives negative infinity and is also
                                // accepted.
                                dx = Math.Log10(dx);
                                dy = Math.Log10(dy);
                                if (dx < -6 && dy < -6)
                                {
                                    lastResult.Add(dat);
                                    minPxDist = pxDistCurr;
                                    result = pointCurr;
                                    this.m_lastNearestDataPoint.m_Value.X = valCurr.X;
                                    this.m_lastNearestDataPoint.m_Value.Y = valCurr.Y;
                                    if (!float.IsNaN(indexOverride))
                                    {
                                        this.m_lastNearestDataPoint.m_Value.Z = indexOverride;
                                    }
                                    else
                                    {
                                        this.m_lastNearestDataPoint.m_Value.Z = index;
                                    }
                                    this.m_lastNearestDataPoint.m_Value.Tag = valCurr.Tag;
                                    this.m_lastNearestDataPoint.m_Series = dat as PointLineSeriesSmith;
                                }
                            }
                        }
                        else
                        {
                            // Closer than every point so far: the candidate list holds just this
                            // series and `value` moves to it.
                            lastResult.Clear();
                            result = pointCurr;
                            minPxDist = pxDistCurr;
                            value = valCurr;
                            lastResult.Add(dat);
                            this.m_lastNearestDataPoint.m_Value.X = value.X;
                            this.m_lastNearestDataPoint.m_Value.Y = value.Y;
                            if (!float.IsNaN(indexOverride))
                            {
                                this.m_lastNearestDataPoint.m_Value.Z = indexOverride;
                            }
                            else
                            {
                                this.m_lastNearestDataPoint.m_Value.Z = index;
                            }
                            this.m_lastNearestDataPoint.m_Value.Tag = valCurr.Tag;
                            this.m_lastNearestDataPoint.m_Series = dat as PointLineSeriesSmith;
                        }
                    }
                }
            }
            CreateResultText();
            // Each tied series gets a row, built by the ChangeResultContent handler when it
            // succeeds or by the default text otherwise. The event receives `value`, the first
            // candidate's data.
            foreach (var series in lastResult)
            {
                var pointLine = series as PointLineSeriesSmith;
                if (pointLine != null)
                {
                    if (TryCreateCustomResultText(pointLine, new ElvaRo.RenderingDefinitions.PointDouble3D(value.X, value.Y, value.Z), value.Tag) == false)
                        CreateResultText(pointLine);
                }

            }

            if (!float.IsNaN(result.X))
            {
                if (this.m_bShowTrackingPoint)
                {
                    DrawTrackingPoint(renderingEngine, result);
                }
                DrawArrows(renderingEngine, result);
            }
            // Called even when nothing was found, so the indicator is released in that case.
            DrawBasicsLines(renderingEngine, result);
            return result;
        }

        /// <summary>
        /// Adds two rows per series, real (X) then imaginary (Y), using the shared nearest point.
        /// Nothing is added when the table is hidden or the series shows neither points nor a line.
        /// </summary>
        private void CreateResultText(PointLineSeriesSmith series)
        {
            if (series == null || this.m_bShowResultTable == false)
            {
                return;
            }
            List<string> lpc = new List<string>();
            string seriesTitle = series.Title.Text;
            if (series.PointsVisible || series.LineVisible)
            {
                lpc.Clear();
                // Absolute values are written as they are; otherwise both parts go through
                // AbsToNorm, as the axis labels do.
                if (m_zr.ViewSmith.m_Axis.ShowAbsoluteValues == true)
                {
                    lpc.Add(this.m_lastNearestDataPoint.m_Value.X.ToString());
                    AddResultTableRow(series, seriesTitle, Str.PolarLabelReal, lpc);
                    lpc.Clear();
                    lpc.Add(this.m_lastNearestDataPoint.m_Value.Y.ToString());
                    AddResultTableRow(series, seriesTitle, Str.PolarLabelImg, lpc);
                }
                else
                {
                    lpc.Add(m_zr.ViewSmith.m_Axis.AbsToNorm(this.m_lastNearestDataPoint.m_Value.X).ToString());
                    AddResultTableRow(series, seriesTitle, Str.PolarLabelReal, lpc);
                    lpc.Clear();
                    lpc.Add(m_zr.ViewSmith.m_Axis.AbsToNorm(this.m_lastNearestDataPoint.m_Value.Y).ToString());
                    AddResultTableRow(series, seriesTitle, Str.PolarLabelImg, lpc);
                }
            }
        }

        /// <summary>
        /// Euclidean pixel distance; DrawBasicsLines uses it as the diameter of the real-part
        /// circle.
        /// </summary>
        internal double Distance(PointFloat point1, PointFloat point2)
        {
            double x = Math.Abs(point1.X - point2.X);
            double y = Math.Abs(point1.Y - point2.Y);
            return Math.Sqrt(x * x + y * y);
        }

        /// <summary>
        /// Returns the four corners of a w by h rectangle centred on location and rotated by angle
        /// degrees. Example: 20 by 10 at angle 0 gives offsets (-10,-5), (10,-5), (10,5) and
        /// (-10,5) from location.
        /// </summary>
        internal SharpDX.Vector2[] RoundRect1(SizeFloat size, double angle, PointFloat location)
        {
            float w = size.Width;
            float h = size.Height;
            // The angle is negated because the label angles are measured with Y pointing up, while
            // these corners are in screen coordinates.
            float radAngle = (-(float)(Math.PI / 180.0 * angle));
            SharpDX.Vector2 vect2 = new SharpDX.Vector2(location.X, location.Y);
            SharpDX.Vector2[] vertexData = new SharpDX.Vector2[4];
            vertexData[0].X = -0.5f * w;
            vertexData[0].Y = -0.5f * h;
            vertexData[1].X = 0.5f * w;
            vertexData[1].Y = -0.5f * h;
            vertexData[2].X = 0.5f * w;
            vertexData[2].Y = 0.5f * h;
            vertexData[3].X = -0.5f * w;
            vertexData[3].Y = 0.5f * h;
            // Rotation is applied first, about the rectangle's centre, then the translation to
            // location.
            SharpDX.Matrix transformMatrix = SharpDX.Matrix.RotationZ(radAngle) * SharpDX.Matrix.Translation(vect2.X, vect2.Y, 0);
            SharpDX.Vector2.TransformCoordinate(vertexData, ref transformMatrix, vertexData);
            return vertexData;
        }

        /// <summary>
        /// Gets the title color of the owner series.
        /// </summary>
        /// <param name="pointLineSeriesSmith">The owner series.</param>
        /// <returns>Title color of the series</returns>
        internal override ColorRD GetColorIndicatorColor(ChartNode pointLineSeriesSmith)
        {
            return (pointLineSeriesSmith as PointLineSeriesSmith).m_title.m_color;
        }
        /// <summary>
        /// The series line colour mixed 50 percent with the chart background, then given alpha 200.
        /// It is the Solid-style colour for the imaginary line.
        /// </summary>
        internal override ColorRD GetSeriesTitleColor(ChartNode pointLineSeriesSmith)
        {
            ColorRD color = (pointLineSeriesSmith as PointLineSeriesSmith).m_lineStyle.m_color;
            color = color.MixWith(m_zr.m_fillBackground.m_color, 50.0);
            color = ColorRD.FromArgb(200, color);
            return color;
        }

        /// <summary>
        /// Draws what DrawBasicsLines built, on the same three conditions. Lines are drawn first,
        /// then each label's background rectangle and text, and the wedge triangle last.
        /// </summary>
        internal override void Render(IRenderingEngine renderingEngine)
        {
            base.Render(renderingEngine);
            if (this.m_bShowSmithAxisIndicator && m_lastNearestDataPoint.m_Series != null && m_Configure != null)
            {
                ColorRD realBackgroundColor;
                if (this.m_Configure.m_bRealLabelUseSeriesColor)
                {
                    realBackgroundColor = m_ImgHaircrossLineColor;
                }
                else
                {
                    realBackgroundColor = this.m_Configure.m_RealLabelBackground;
                }
                ColorRD alphaminaginaryBackgroundColor;
                if (this.m_Configure.m_bImgLabelUseSeriesColor)
                    alphaminaginaryBackgroundColor = m_ImgHaircrossLineColor;
                else
                {
                    alphaminaginaryBackgroundColor = this.m_Configure.m_ImgLabelBackground;
                }
                // ShowHaircrossLines and ShowLabels gate the lines and labels as groups; the style
                // group then switches each real and imaginary part on or off.
                if (ShowHaircrossLines == true)
                {
                    if (this.m_Configure.m_bImgLineVisible == true)
                        renderingEngine.SetPattern(m_ImgHaircrossLineBundle);
                    if (this.m_Configure.m_bRealLineVisible == true)
                        renderingEngine.SetPattern(m_RealHaircrossLineBundle);
                }
                if (ShowLabels == true)
                {
                    if (this.m_Configure.m_bRealLabelVisible == true)
                    {
                        // The pivot (0.5, 0.5) centres the rectangle on the label location and
                        // rotates it by the stored angle.
                        renderingEngine.FillRectangle(new PointFloat { X = 0.5f, Y = 0.5f }, m_RealAxisLabelLocation, m_RealAxisLabelSize, realBackgroundColor,
                          realBackgroundColor, AreaFillStyle.FillWithColor, m_RealAxisLabelAngle, GeomFillStyle.Normal, 2, m_Configure.m_RealLabelBorderColor, m_Configure.m_RealLabelBorderColor);
                        renderingEngine.DrawLabel(m_RealAxisLabelDrawing);
                    }
                    if (this.m_Configure.m_bImgLabelVisible == true)
                    {
                        renderingEngine.FillRectangle(new PointFloat { X = 0.5f, Y = 0.5f }, m_ImgAxisLabelLocation, m_ImgAxisLabelSize, alphaminaginaryBackgroundColor,
                                                            alphaminaginaryBackgroundColor, AreaFillStyle.FillWithColor, m_ImgAxisLabelAngle, GeomFillStyle.Normal, 2, m_Configure.m_ImgLabelBorderColor, m_Configure.m_ImgLabelBorderColor);
                        renderingEngine.DrawLabel(m_ImgAxisLabelDrawing);
                        renderingEngine.SetPattern(m_TransparentSeriesBundle3);
                    }
                }
            }
        }

        /// <summary>
        /// Lets a ChangeResultContent handler supply the row text for one series and queues it.
        /// Returns false when there is no handler or it throws, and the caller then uses the
        /// default rows.
        /// </summary>
        internal bool TryCreateCustomResultText(ChartNode series, ElvaRo.RenderingDefinitions.PointDouble3D nearestPoint, object extraInfo)
        {
            if (ChangeResultContent != null)
            {
                var eventArgs = new ViewSmithDataCursorResultTableFormatEventArgs();
                eventArgs.Re = nearestPoint.X;
                eventArgs.Im = nearestPoint.Y;
                eventArgs.Index = (series as PointLineSeriesSmith).Index;
                eventArgs.Tag = extraInfo;
                eventArgs.Series = series;
                try
                {
                    ChangeResultContent(this, eventArgs);
                    // Queues the series with the handler's ResultContent; the handler is expected
                    // to set that property.
                    m_results.m_resultsToAdd.Add(new Tuple<ChartNode, string>(series, eventArgs.ResultContent));
                    return true;
                }
                catch
                {
                }
            }

            // Reached without a handler or after an exception. It empties the whole pending list,
            // including entries queued earlier for other series.
            m_results.m_resultsToAdd.Clear();
            return false;
        }

        #endregion

        /// <summary>
        /// The overlay patterns, labels and style group are disposed only when disposing is true;
        /// the references are dropped in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_TransparentSeriesBundle2 != null)
                {
                    m_TransparentSeriesBundle2.Dispose();
                }
                if (m_TransparentSeriesBundle3 != null)
                {
                    m_TransparentSeriesBundle3.Dispose();
                }
                if (m_ImgHaircrossLineBundle != null)
                {
                    m_ImgHaircrossLineBundle.Dispose();
                }
                if (m_RealHaircrossLineBundle != null)
                {
                    m_RealHaircrossLineBundle.Dispose();
                }
                m_ImgAxisLabelDrawing?.Dispose();
                m_RealAxisLabelDrawing?.Dispose();
                m_Configure?.Dispose();
            }
            m_Configure = null;
            m_RealAxisLabelDrawing = null;
            m_ImgAxisLabelDrawing = null;
            m_TransparentSeriesBundle2 = null;
            m_TransparentSeriesBundle3 = null;
            m_ImgHaircrossLineBundle = null;
            m_RealHaircrossLineBundle = null;
            base.Dispose(disposing);
        }

        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Returns the last nearest point: X is the real part, Y the imaginary part, Z the index or
        /// -1, plus the Tag.
        /// </summary>
        public PointDouble3D GetImgAndReal()
        {
            return new PointDouble3D(m_lastNearestDataPoint.m_Value.X, m_lastNearestDataPoint.m_Value.Y, m_lastNearestDataPoint.m_Value.Z, m_lastNearestDataPoint.m_Value.Tag);
        }

        #region Public properties

        /// <summary>
        /// Shows or hides the Smith axis indicator.
        /// </summary>
        [Description("Shows or hides the Smith axis indicator.")]
        public bool ShowSmithAxisIndicator
        {
            get
            {
                return m_bShowSmithAxisIndicator;
            }
            set
            {
                // ChartChanged is raised only when SetField reports that the value changed.
                if (SetField(ref this.m_bShowSmithAxisIndicator, value))
                {
                    ChartChanged(this, this, 0, "");
                }
            }
        }

        /// <summary>
        /// Group of properties to modify style of DataCursor's labels on Axes
        /// </summary>
        [Description("Group of properties to modify style of DataCursor's labels on Axes")]
        public ConfigureSmith Configuration
        {
            get
            {
                return m_Configure;
            }
            set
            {
                // The new group replaces the old one with no dispose, and ChartChanged is raised
                // every time, even for the same value.
                m_Configure = value;
                ChartChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Tracking point style.
        /// </summary>
        [Description("Tracking point style.")]
        public PointShapeStyle TrackingPointStyle
        {
            get
            {
                return base.m_trackingPointStyle;
            }
            set
            {
                // The base SetTrackingPointStyle stores the style; ChartChanged is raised after it
                // on every set.
                SetTrackingPointStyle(value);
                ChartChanged(this, this, 0, "");
            }
        }

        #endregion
    }
}
