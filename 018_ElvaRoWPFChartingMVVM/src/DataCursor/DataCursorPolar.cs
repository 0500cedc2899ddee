using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows;
using ElvaRo.RenderingEngine;
using SharpDX;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.SeriesPolar;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using System.Windows.Media;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.Common.InternalEnums;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.ChartingMVVM.DataCursor
{
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    using SizeFloat = ElvaRo.RenderingDefinitions.SizeFloat;
    /// <summary>
    /// Tracking cursor / tooltip for Series
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("DataCursor shows information about the closest data value to the mouse cursor.")]
    public class DataCursorPolar : DataCursor
    {
        #region Fields
        [NonSerialized]
        internal PolarResult m_polarResult;
        internal bool m_bShowPolarAxisIndicator;

        [NonSerialized]
        private RenderEntity m_hairCrossLines;

        [NonSerialized]
        private RenderEntity m_angleLineEntity;

        [NonSerialized]
        private RenderEntity m_amplitudeLineEntity;

        [NonSerialized]
        private RenderEntity m_polarAxisIndicatorEntity;

        [NonSerialized]
        internal RotatedTextLabel m_angleLabel;

        [NonSerialized]
        internal RotatedTextLabel m_amplitudeLabel;

        [NonSerialized]
        private PointFloat m_xMarkerPositon;

        [NonSerialized]
        private PointFloat m_yMarkerPosition;

        [NonSerialized]
        private double m_angle;

        [NonSerialized]
        private double m_radius;

        [NonSerialized]
        private SizeFloat m_xLabelSize;

        [NonSerialized]
        private SizeFloat m_yLabelSize;

        [NonSerialized]
        private ColorRD m_dynamicColor;
        internal ConfigurePolar m_Configure;
        #endregion

        #region Internal properties

        internal LabelFontInfo m_polarFont
        {
            get
            {
                return new LabelFontInfo(m_chartContext.ChartSize, m_chartContext.ChartResultRatio, m_labelFont.Bold, m_labelFont.Italic);
            }
        }
        #endregion

        #region Constructor/Destructor

        public DataCursorPolar()
            : this(null)
        {

        }

        /// <summary>
        /// Init DataCursor
        /// </summary>
        /// <param name="owner"></param>
        public DataCursorPolar(IChartNode owner)
            : base(owner)
        {
            this.IntializePriv();
        }
        #endregion

        #region Misc functions

        void IntializePriv()
        {
            m_polarResult = new PolarResult();
            this.m_bShowPolarAxisIndicator = true;


            m_Configure = new ConfigurePolar(this);


            this.m_bShowResultTable = false;

            CheckProperty();
        }

        /// <summary>
        /// Verifies the base and each owned child; the result is true when any of them reports
        /// true.
        /// </summary>
        internal override bool SetSubNodeOwners(IChartNodeInt info)
        {

            bool xmlOK = base.SetSubNodeOwners(info);

            if (this.m_results != null)
            {
                xmlOK |= m_results.SetSubNodeOwners(this);
            }
            if (this.m_Configure != null)
            {
                xmlOK |= m_Configure.SetSubNodeOwners(this);
            }
            if (this.m_trackingPointStyle != null)
            {
                xmlOK |= m_trackingPointStyle.SetSubNodeOwners(this);
            }
            return xmlOK;
        }

        private void CheckProperty()
        {
            // Seeds the dependency properties from the fields so the property values match the
            // initial field state.
            SetCurrentValue(ShowPolarAxisIndicatorProperty, this.m_bShowColorIndicator);
            SetCurrentValue(ShowResultTableProperty, this.m_bShowResultTable);

            SetCurrentValue(TrackingPointStyleProperty, this.m_trackingPointStyle);

            SetCurrentValue(ConfigureProperty, this.m_Configure);

        }
        /// <summary>
        /// Releases the result and configuration only when release is true; the cursor then needs a
        /// new PolarResult, which OnMouseMove creates on demand.
        /// </summary>
        internal override void UpdateTrackingState(bool release)
        {

            if (release)
            {
                if (m_polarResult != null)
                {
                    m_polarResult.Release();
                }
                if (this.m_Configure != null)
                {
                    m_Configure.Dispose();
                }
                m_Configure = null;
                m_polarResult = null;
            }
        }

        internal override void FreeDrawData(FreeDrawDataReason scope)
        {
            base.FreeDrawData(scope);
            if (scope == FreeDrawDataReason.EngineChanged)
            {
                Common.SafeDispose(m_hairCrossLines);
                Common.SafeDispose(m_amplitudeLineEntity);
                Common.SafeDispose(m_angleLineEntity);
                Common.SafeDispose(m_polarAxisIndicatorEntity);
                m_hairCrossLines = null;
                m_amplitudeLineEntity = null;
                m_angleLineEntity = null;
                m_polarAxisIndicatorEntity = null;
            }
        }

        internal void CalculatePolarAxisIndicator(IRenderingEngine renderingEngine, PointFloat mousePoint)
        {
            // Any missing prerequisite disposes and nulls all indicator entities, so InternalPaint
            // never draws entities from a previous point.
            if (!m_bShowPolarAxisIndicator || m_polarResult.m_targetedSeries == null || m_Configure == null)
            {
                Common.SafeDispose(m_hairCrossLines);
                Common.SafeDispose(m_amplitudeLineEntity);
                Common.SafeDispose(m_angleLineEntity);
                Common.SafeDispose(m_polarAxisIndicatorEntity);
                m_hairCrossLines = null;
                m_amplitudeLineEntity = null;
                m_angleLineEntity = null;
                m_polarAxisIndicatorEntity = null;
                return;
            }

            #region DynamicColor
            // The label colour follows the series colour mode: amplitude maps the palette by Y,
            // angle by X and value by Z; other modes keep the previous m_dynamicColor.
            if ((m_polarResult.m_targetedSeries as SeriesBasePolar).ColorStyle == PolarColorStyle.PalettedByAmplitude)
            {
                (m_polarResult.m_targetedSeries as SeriesBasePolar).ValueRangePalette.GetColorByValue(m_polarResult.m_ResultPoint.Y, out System.Windows.Media.Color dynamicColor);
                m_dynamicColor = dynamicColor;
            }
            else if ((m_polarResult.m_targetedSeries as SeriesBasePolar).ColorStyle == PolarColorStyle.SingleColor)
            {
                m_dynamicColor = Common.GetRDColorFromColor((m_polarResult.m_targetedSeries as SeriesBasePolar).LineStyle.Color);
            }
            else if ((m_polarResult.m_targetedSeries as SeriesBasePolar).ColorStyle == PolarColorStyle.PalettedByAngle)
            {
                (m_polarResult.m_targetedSeries as SeriesBasePolar).ValueRangePalette.GetColorByValue(m_polarResult.m_ResultPoint.X, out System.Windows.Media.Color dynamicColor);
                m_dynamicColor = dynamicColor;
            }
            else if ((m_polarResult.m_targetedSeries as SeriesBasePolar).ColorStyle == PolarColorStyle.PalettedByValue)
            {
                (m_polarResult.m_targetedSeries as SeriesBasePolar).ValueRangePalette.GetColorByValue(m_polarResult.m_ResultPoint.Z, out System.Windows.Media.Color dynamicColor);
                m_dynamicColor = dynamicColor;
            }
            #endregion

            SeriesBasePolar targetSeries = m_polarResult.m_targetedSeries as SeriesBasePolar;
            AxisPolar axis = targetSeries.axis;
            double pointRadius = (m_polarResult.m_targetedSeries as SeriesBasePolar).axis.m_pointLineWidth / 2d;

            double angle = m_polarResult.m_ResultPoint.X;
            double amplitude = m_polarResult.m_ResultPoint.Y;
            string xLabelText = angle.ToString("#.###");
            RectangleRD labelRect = target.MeasureText(xLabelText, m_polarFont);
            m_xLabelSize = labelRect.Size;
            // Calculate the position to display the angle label.
            PointPolar pToolTipPositionMouse = axis.CoordToValue(new PointFloat((float)(axis.m_centerPoint.X + pointRadius + 40d + m_xLabelSize.Width / 2f), axis.m_centerPoint.Y), false);
            // The guide line ends at the outer rim, which is the minimum amplitude when the
            // amplitude axis is reversed.
            PointFloat dataPointFloat = Common.ToPointFloat(axis.ValueToCoordDouble(angle, (axis.m_bAmplitudeReversed ? axis.m_dMinAmplitude : axis.m_dMaxAmplitude), false));
            // Leaves the old labels and entities in place when the rim point cannot be mapped to
            // the screen.
            if (dataPointFloat.IsNaN) return;

            #region Calculate For Angle Label

            //Calculate position of Angle Label
            axis.m_bDiamAxisLineVisible = true;
            PointPolar pToolTipPosition = new PointPolar(angle, pToolTipPositionMouse.Amplitude, null);
            PointPolar pMarkerPosition = new PointPolar(angle, (axis.m_bAmplitudeReversed ? axis.m_dMinAmplitude : axis.m_dMaxAmplitude), null);
            m_xMarkerPositon = Common.ToPointFloat(axis.ValueToCoord(pToolTipPosition, false));
            PointFloat mFormat = Common.ToPointFloat(axis.ValueToCoord(pMarkerPosition, false));

            // Screen rotation of the label in degrees: the data angle plus the rendered start
            // angle, mirrored when the angular axis is reversed. Example: angle 30 with a start of
            // pi/2 gives (30 + 90) % 360 = 120; reversed gives (360 - 30 + 90) % 360 = 60.
            this.m_angle = axis.m_bReversed
                        ? (360d - angle + axis.m_dAngularAxisRenderedAngleRad * 180d / Math.PI) % 360d
                        : (angle + axis.m_dAngularAxisRenderedAngleRad * 180d / Math.PI) % 360d;

            // Angles from 90 to 270 are turned by 180 degrees so the text never reads upside down;
            // e.g. 120 is drawn at -60.
            m_angleLabel = new RotatedTextLabel(this, null, xLabelText, m_xMarkerPositon, m_polarFont, m_Configure.m_bAngleLabelDynamicColor ? m_dynamicColor : m_Configure.m_AngleLabelForeground, TextAnchor.Center, TextAnchor.Center, (this.m_angle <= 270 && (this.m_angle % 360) >= 90 ? this.m_angle - 180 : this.m_angle), ref labelRect);
            #endregion

            #region Calculate For Amplitude Label
            {

                // Padding of 10 px width and 4 px height turns the text size into the background
                // box size used by InternalPaint.
                m_xLabelSize.Width += 10;
                m_xLabelSize.Height += 4;

                // The amplitude label is drawn perpendicular to the amplitude axis, hence the 90
                // degree offset.
                this.m_radius = (axis.AmplitudeAxisRenderedAngle - 90d) % 360d;

                // Places the amplitude label on the first polar axis of the view at the amplitude
                // axis angle, at the tracked amplitude.
                PointPolar axisGridMarkerPosition = new PointPolar(targetSeries.target.m_viewPolar.m_listAxesPolar[0].AmplitudeAxisAngle, amplitude, null);// amplitude dynamic line
                this.m_yMarkerPosition = Common.ToPointFloat(axis.ValueToCoord(axisGridMarkerPosition, false));


                string yLabelText = amplitude.ToString("#.###");

                RectangleRD amplitudeRect = target.MeasureText(yLabelText, m_polarFont);
                m_yLabelSize = amplitudeRect.Size;


                // Normalises a negative axis angle into 0..360 so the flip test below works; e.g.
                // -45 becomes 315 and the label flips by 180.
                var axisAngle = axis.AmplitudeAxisRenderedAngle < 0 ? axis.AmplitudeAxisRenderedAngle + 360 : axis.AmplitudeAxisRenderedAngle;

                m_amplitudeLabel = new RotatedTextLabel(this, null, yLabelText, m_yMarkerPosition, m_polarFont, m_Configure.m_bAmplitudeLabelDynamicColor ? m_dynamicColor : m_Configure.m_AmplitudeLabelForeground, TextAnchor.Center, TextAnchor.Center, (axisAngle <= 360 && axisAngle >= 180 ? this.m_radius - 180 : this.m_radius), ref amplitudeRect);
                m_yLabelSize.Width += 10;
                m_yLabelSize.Height += 4;
            }


            #region Create Polar Axis Indicator

            // The border polyline uses the padded angle box plus another 4 px so it surrounds the
            // painted background rectangle.
            SizeFloat a = m_xLabelSize;

            a.Width += 4;
            a.Height += 4;
            Vector2[] rectPoints = RotateRectangle(a, m_angle, m_xMarkerPositon);

            // Draws two corners of the rotated box joined to the rim point, linking the angle
            // label to the edge of the plot.
            renderingEngine.CreatePolyline(ref m_hairCrossLines, new PointFloat[]
            {
                new PointFloat{X=rectPoints[0].X,Y=rectPoints[0].Y},
                new PointFloat{X=rectPoints[3].X,Y=rectPoints[3].Y},
            new PointFloat{X=mFormat.X,Y=mFormat.Y}}, m_Configure.m_AngleBorderColor, true);

            // amplitude radius
            double angle4Amp = CalculateChordLength(axis.m_centerPoint, mousePoint);
            // Arc output buffers required by CreateArc; their results are not used here.
            PointFloat[] trnp = null;
            RectangleRD bound = new RectangleRD();

            renderingEngine.CreateArc(axis.m_centerPoint, 0, Math.PI * 2, 0, 0, angle4Amp + 0.5, m_Configure.m_AmplitudeLineStyle.m_Color, m_Configure.m_AmplitudeLineStyle.m_Color, m_Configure.m_AmplitudeLineStyle.m_dWidth, false, (LinePatternRD)m_Configure.m_AmplitudeLineStyle.m_enumPattern, m_Configure.m_AmplitudeLineStyle.m_iPatternScale, ref trnp, ref bound, ref m_amplitudeLineEntity);

            renderingEngine.CreateLines(LineDrawMode.Lines, ref m_angleLineEntity, new PointFloat[] { new PointFloat(mousePoint.X, mousePoint.Y), dataPointFloat }, true, (float)m_Configure.m_AngleLineStyle.m_dWidth, (LinePatternRD)m_Configure.m_AngleLineStyle.m_enumPattern, m_Configure.m_AngleLineStyle.m_iPatternScale, (LineAntialiasRD)m_Configure.m_AngleLineStyle.m_enumAntiAliasing, m_Configure.m_AngleLineStyle.m_AntialiasColor, LineEndCap.Flat, false, false);
            #endregion
            #endregion
        }


        internal override PointFloat TrackPosition(IRenderingEngine renderingEngine, PointFloat mousePoint, bool sendPulse)
        {
            // m_polarResult can be null after ReleaseData.
            if (m_polarResult == null)
            {
                m_polarResult = new PolarResult();
            }
            IList<IDataCursor<PointDouble3D>> allSeries = new List<IDataCursor<PointDouble3D>>();

            // cast collection to list
            List<SeriesBasePolar> seriesList = base.target.ViewPolar.GetActiveSeriesPolar();

            // we are working with a new point
            m_results.ClearResults();

            foreach (SeriesBasePolar series in seriesList)
            {
                IDataCursor<PointDouble3D> dataCursorObj = series;
                if (dataCursorObj != null && series.m_bEnableCursorTracking)
                {
                    allSeries.Add(dataCursorObj);
                }
            }

            // Starting at float.MaxValue makes the first series with a valid screen point always
            // win the strict-less branch.
            float shortestDistance = float.MaxValue;
            PointFloat closestScreenPoint = new PointFloat(float.NaN, float.NaN);
            // Cleared on every move so that, when no series yields a point,
            // CalculatePolarAxisIndicator disposes the indicator entities instead of drawing stale
            // ones.
            m_polarResult.m_targetedSeries = null;
            PointDouble3D closestResultPoint = new PointDouble3D(double.NaN, double.NaN, double.NaN);

            var closestSeries = new List<IDataCursor<PointDouble3D>>();
            closestSeries.Clear();

            // calculate Euclidean distance between target screen point and line
            foreach (IDataCursor<PointDouble3D> series in allSeries)
            {
                PointFloat tmpScreenPoint;
                float tmpDistance;
                PointDouble3D resultPoint = series.GetResult(mousePoint, this, out tmpScreenPoint, out tmpDistance);

                if (!tmpScreenPoint.IsNaN)
                {
                    float amplitude = float.NaN;
                    // Z carries a point index into Points; -1 or NaN means the series returned no
                    // index, and then the previous Z in m_polarResult is left unchanged.
                    if (!double.IsNaN(resultPoint.Z) && resultPoint.Z != -1d)
                        amplitude = ((series as SeriesBasePolar).Points[(int)resultPoint.Z].m_Value);

                    // calculate shortest distance between two target points
                    tmpDistance = MathRoutines.DistanceOfPoints(tmpScreenPoint, mousePoint);
                    // Ties on screen distance (<=) are resolved below; a later series at exactly
                    // the same distance joins the current winners only when its angle and
                    // amplitude match theirs, so the result table can list several coinciding
                    // series.
                    if (tmpDistance <= shortestDistance)
                    {
                        if (tmpDistance == shortestDistance)
                        {
                            // pick the closest...
                            if (resultPoint.X == closestResultPoint.X && resultPoint.Y == closestResultPoint.Y)
                            {
                                closestSeries.Add(series);
                                shortestDistance = tmpDistance;
                                closestScreenPoint = tmpScreenPoint;
                                m_polarResult.m_ResultPoint.X = resultPoint.X;
                                m_polarResult.m_ResultPoint.Y = resultPoint.Y;
                                if (!float.IsNaN(amplitude))
                                    m_polarResult.m_ResultPoint.Z = amplitude;
                                m_polarResult.m_ResultPoint.Tag = resultPoint.Tag;

                                m_polarResult.m_targetedSeries = series as SeriesBasePolar;
                            }
                            else
                            {
                                // only accurate to 10^-6

                                double diffx = resultPoint.X - closestResultPoint.X;
                                double diffy = resultPoint.Y - closestResultPoint.Y;
                                if (diffx < 0)
                                    diffx = -diffx;
                                if (diffy < 0)
                                    diffy = -diffy;
                                // Log10 of a zero difference is negative infinity, which passes
                                // the -6 test below, so exact matches on one axis count as
                                // coinciding; a NaN difference fails it.
                                diffx = Math.Log10(diffx);
                                diffy = Math.Log10(diffy);

                                // Both angle and amplitude must differ by less than 10^-6 (log10
                                // below -6) for the tied point to be treated as the same data
                                // point.
                                if ((diffx < -6d) && (diffy < -6d))
                                {
                                    closestSeries.Add(series);
                                    shortestDistance = tmpDistance;
                                    closestScreenPoint = tmpScreenPoint;
                                    m_polarResult.m_ResultPoint.X = resultPoint.X;
                                    m_polarResult.m_ResultPoint.Y = resultPoint.Y;
                                    if (!float.IsNaN(amplitude))
                                        m_polarResult.m_ResultPoint.Z = amplitude;
                                    m_polarResult.m_ResultPoint.Tag = resultPoint.Tag;

                                    m_polarResult.m_targetedSeries = series as SeriesBasePolar;
                                }
                            }
                        }
                        else
                        {
                            // A strictly closer point replaces every earlier candidate, so the
                            // list restarts with this series alone and closestResultPoint is only
                            // updated here, never in the tie branches.
                            closestSeries.Clear();
                            closestScreenPoint = tmpScreenPoint;
                            shortestDistance = tmpDistance;
                            closestResultPoint = resultPoint;
                            closestSeries.Add(series);

                            m_polarResult.m_ResultPoint.X = closestResultPoint.X;
                            m_polarResult.m_ResultPoint.Y = closestResultPoint.Y;
                            if (!float.IsNaN(amplitude))
                                m_polarResult.m_ResultPoint.Z = amplitude;
                            m_polarResult.m_ResultPoint.Tag = resultPoint.Tag;

                            m_polarResult.m_targetedSeries = series as SeriesBasePolar;
                        }
                    }
                }
            }
            // Every series tied at the closest point gets its own rows in the result table, not
            // only the last one stored in m_targetedSeries.
            foreach (IDataCursor<PointDouble3D> series in closestSeries)
            {
                SeriesBasePolar isBase = series as SeriesBasePolar;
                if (isBase != null)
                {
                    AnalyzeClosestCoupling(isBase);
                }
            }

            // update hit test position
            if (!float.IsNaN(closestScreenPoint.X))
            {
                if (m_bShowTrackingPoint)
                    UpdateMarkerPosition(renderingEngine, closestScreenPoint);
                UpdateDataCursorPosition(renderingEngine, closestScreenPoint);
            }
            // Called even when no point was found; the null targeted series makes it release the
            // indicator entities.
            CalculatePolarAxisIndicator(renderingEngine, closestScreenPoint);

            return closestScreenPoint;
        }


        /// <summary>
        /// Analyzes if given point of other series is closer to current position than existing result.
        /// </summary>
        /// <param name="series"></param>
        private void AnalyzeClosestCoupling(SeriesBasePolar series)
        {
            if (series == null || !m_bShowResultTable) return;
            List<string> preAllocatedList = new List<string>();
            string title = series.Title.Text;

            if ((series.PointsVisible) || (series.LineVisible))
            {
                preAllocatedList.Clear();
                preAllocatedList.Add((m_polarResult.m_ResultPoint.X).ToString());
                SetCursorResultTableLabel(series, title, ResultTableTexts.AngleLabel, preAllocatedList);
                preAllocatedList.Clear();
                preAllocatedList.Add(m_polarResult.m_ResultPoint.Y.ToString());
                SetCursorResultTableLabel(series, title, ResultTableTexts.AmplitudeLabel, preAllocatedList);
                preAllocatedList.Clear();
                preAllocatedList.Add((m_polarResult.m_ResultPoint.Z).ToString());
                SetCursorResultTableLabel(series, title, ResultTableTexts.ValueLabel, preAllocatedList);
            }
        }

        /// <summary>
        /// Plain Euclidean distance; e.g. centre (0,0) and point (3,4) gives 5.
        /// </summary>
        internal double CalculateChordLength(PointFloat center, PointFloat mousePosition)
        {
            double dx = Math.Abs(center.X - mousePosition.X);
            double dy = Math.Abs(center.Y - mousePosition.Y);
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Returns the four corners of a size-by-size box centred on center and rotated clockwise
        /// on screen by angle degrees, in order top-left, top-right, bottom-right, bottom-left
        /// before rotation.
        /// </summary>
        internal Vector2[] RotateRectangle(SizeFloat size, double angle, ElvaRo.RenderingDefinitions.PointFloat center)
        {
            float ww = size.Width;
            float hh = size.Height;
            // Degrees to radians (pi / 180).
            float theta = (float)(angle * 0.0174532925199432954743716805978693d);
            Vector2 centerPoint = new Vector2(center.X, center.Y);
            Vector2[] rectPoints = new Vector2[4];

            rectPoints[0].X = -.5f * ww;
            rectPoints[0].Y = -.5f * hh;
            rectPoints[1].X = +.5f * ww;
            rectPoints[1].Y = -.5f * hh;
            rectPoints[2].X = +.5f * ww;
            rectPoints[2].Y = +.5f * hh;
            rectPoints[3].X = -.5f * ww;
            rectPoints[3].Y = +.5f * hh;

            // Rotation is applied first and translation second, so the box turns around its own
            // centre before being moved; the sign is negated because screen Y points down.
            SharpDX.Matrix rotationMatrix = SharpDX.Matrix.RotationZ(-theta)
                                   * SharpDX.Matrix.Translation(centerPoint.X, centerPoint.Y, 0);

            Vector2.TransformCoordinate(rectPoints, ref rotationMatrix, rectPoints);

            return rectPoints;
        }
        #endregion

        #region Painter

        internal override ColorRD GetIndicatorColor(ChartNode series)
        {
            return (series as SeriesBasePolar).m_lineStyle.m_color;
        }

        internal override ColorRD GetTitleColor(ChartNode series)
        {
            return (series as SeriesBasePolar).m_title.m_color;
        }



        internal override void Render(IRenderingEngine renderingEngine)
        {
            base.Render(renderingEngine);

            // Labels and lines are drawn only after a point was found and the entities were built
            // for it.
            if (m_bShowPolarAxisIndicator && m_polarResult.m_targetedSeries != null)
            {
                #region Background Color Properties
                ColorRD background;
                if (m_Configure.m_bAngleLabelDynamicColor)
                {
                    // Dynamic backgrounds use the series colour with alpha 100 of 255 so the plot
                    // stays visible behind the label.
                    background = Common.GetRDColorFromColor(System.Windows.Media.Color.FromArgb(100, m_dynamicColor.R, m_dynamicColor.G, m_dynamicColor.B));
                }
                else
                {
                    background = m_Configure.m_AngleLabelBackground;
                }

                ColorRD background1;
                if (m_Configure.m_bAmplitudeLabelDynamicColor)
                {
                    background1 = Common.GetRDColorFromColor(System.Windows.Media.Color.FromArgb(100, m_dynamicColor.R, m_dynamicColor.G, m_dynamicColor.B));
                }
                else
                {
                    background1 = m_Configure.m_AmplitudeLabelBackground;
                }
                #endregion

                if (ShowHaircrossLines)
                {
                    if (m_Configure.m_bAmplitudeLineVisible) renderingEngine.DrawEntity(m_amplitudeLineEntity);
                    if (m_Configure.m_bAngleLineVisible) renderingEngine.DrawEntity(m_angleLineEntity);
                }

                if (ShowLabels)
                {
                    if (m_Configure.m_bAngleLabelVisible)
                    {
                        renderingEngine.Rectangle(new PointFloat { X = 0.5F, Y = 0.5F }, m_xMarkerPositon, m_xLabelSize, background,
                            background, TextOrigin.BaselineCenter, m_angle, TextAlignmentRD.Center, 2, m_Configure.m_AngleBorderColor, m_Configure.m_AngleBorderColor);
                        if (m_angleLabel != null) renderingEngine.DrawLabel(m_angleLabel);
                        // The border polyline is tied to the angle label's visibility and not to
                        // the guide lines.
                        renderingEngine.DrawEntity(m_hairCrossLines);
                    }
                    if (m_Configure.m_bAmplitudeLabelVisible)
                    {
                        renderingEngine.Rectangle(new PointFloat { X = 0.5F, Y = 0.5F }, m_yMarkerPosition, m_yLabelSize, background1, background1,
                        TextOrigin.BaselineCenter, m_radius, TextAlignmentRD.Center, 2, m_Configure.m_AmplitudeBorderColor, m_Configure.m_AmplitudeBorderColor);
                        renderingEngine.DrawLabel(m_amplitudeLabel);
                    }
                }
            }
        }
        #endregion

        #region Clean up

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_hairCrossLines != null) m_hairCrossLines.Dispose();
                if (m_angleLineEntity != null) m_angleLineEntity.Dispose();
                if (m_amplitudeLineEntity != null) m_amplitudeLineEntity.Dispose();
                if (m_polarAxisIndicatorEntity != null) m_polarAxisIndicatorEntity.Dispose();
            }
            m_hairCrossLines = null;
            m_angleLineEntity = null;
            m_amplitudeLineEntity = null;
            m_polarAxisIndicatorEntity = null;
            base.Dispose(disposing);
        }

        public override string ToString()
        {
            return "";
        }
        #endregion

        /// <summary>
        /// Returns a copy of the last tracked angle (X), amplitude (Y), value (Z) and tag.
        /// </summary>
        public PointDouble3D GetAngleAndAmplitude()
        {
            return new PointDouble3D(this.m_polarResult.m_ResultPoint.X, this.m_polarResult.m_ResultPoint.Y, this.m_polarResult.m_ResultPoint.Z, this.m_polarResult.m_ResultPoint.Tag);
        }
        #region Dependency properties

        #region ShowPolarAxisIndicator

        /// <summary>
        /// ShowPolarAxisIndicator. This is a dependency property.
        /// </summary>
        [Description("ShowPolarAxisIndicator. This is a dependency property.")]
        public bool ShowPolarAxisIndicator
        {
            get
            {
                return (bool)GetValue(ShowPolarAxisIndicatorProperty);
            }
            set
            {
                SetValue(ShowPolarAxisIndicatorProperty, value);
            }
        }

        /// <summary>
        /// Identifies the ShowPolarAxisIndicator dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowPolarAxisIndicatorProperty = ChartNode.BuildDependencyProperty<bool, DataCursor>(("ShowPolarAxisIndicator"), false, new PropertyChangedCallback(ShowPolarAxisIndicatorChanged), null, null);

        internal static void ShowPolarAxisIndicatorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            DataCursorPolar cursor = (DataCursorPolar)sender;
            // Redraws only when the stored flag actually changes.
            if (ChartNode.VerifyMemberChange(ref cursor.m_bShowPolarAxisIndicator, (bool)e.NewValue))
            {
                cursor.InvalidateChart(0, null);
            }
        }

        #endregion

        #region Configure

        /// <summary>
        /// Configure. This is a dependency property.
        /// </summary>
        [Description("Configure. This is a dependency property.")]
        public ConfigurePolar Configure
        {
            get
            {
                return (ConfigurePolar)GetValue(ConfigureProperty);
            }
            set
            {
                SetValue(ConfigureProperty, value);
            }
        }

        /// <summary>
        /// Identifies the Configure dependency property.
        /// </summary>
        public static readonly DependencyProperty ConfigureProperty = ChartNode.BuildDependencyProperty<ConfigurePolar, DataCursorPolar>(("Configure"), null, new PropertyChangedCallback(ConfigureChanged), null, null);

        internal static void ConfigureChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var cursor = (DataCursorPolar)sender;
            // Replacing the configuration redraws the chart; the old instance is not disposed
            // here.
            if (e.NewValue != e.OldValue)
            {
                cursor.m_Configure = (ConfigurePolar)e.NewValue;
                cursor.InvalidateChart(0, null);
            }
        }

        #endregion

        #region TrackingPointStyle

        /// <summary>
        /// Gets and sets tracking point style. This is a dependency property.
        /// </summary>
        [Description("Gets and sets tracking point style. This is a dependency property.")]
        public PointShapeStyle TrackingPointStyle
        {
            get
            {
                return (PointShapeStyle)GetValue(TrackingPointStyleProperty);
            }
            set
            {
                SetValue(TrackingPointStyleProperty, value);
            }
        }

        /// <summary>
        /// Identifies the TrackingPointStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty TrackingPointStyleProperty = ChartNode.BuildDependencyProperty<PointShapeStyle, DataCursorPolar>(("TrackingPointStyle"), null, new PropertyChangedCallback(DataCursor.OldPropertyChanged), null, null);

        #endregion

        #endregion
    }
}
