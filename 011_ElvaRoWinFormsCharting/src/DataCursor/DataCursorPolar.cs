/*
 * Finds the data point nearest to the mouse across the polar series of a polar view and draws a
 * polar indicator for it. wiueg gathers the series that have cursor tracking on and asks each one
 * for its value under the mouse. It keeps the nearest hit, and any ties at the same angle and
 * amplitude, in m_cursorTarget, fills the result table, then calls UpdatePolarAxisIndicator with
 * the hit's screen position. That method builds the rotated angle and amplitude labels, the label
 * pointer, the amplitude circle and the angle line as cached primitives, which qjnbl draws
 * according to the ConfigurePolar flags. FreeDrawData and Dispose release those cached primitives.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesPolar;
using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.WinForms.Charting.SeriesBase;
using MathRoutines;
using ModelView;
using SharpDX;

namespace ElvaRo.WinForms.Charting.DataCursor
{
    /// <summary>
    /// Data cursor for polar views.
    /// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("DataCursor shows information about the closest data value to the mouse cursor.") ]
	public class DataCursorPolar : DataCursor
    {
        /// <summary>
        /// Current hit: lyemx is the SeriesBasePolar the cursor locked onto, or null when nothing
        /// was hit; lyenm carries the angle in X, the amplitude in Y, the point value in Z, and the
        /// Tag.
        /// </summary>
        [NonSerialized] internal tcxaj m_cursorTarget;
        /// <summary>
        /// Serialized, unlike the drawing state below; InitDataCursor sets it to true, and when
        /// false UpdatePolarAxisIndicator frees the primitives and qjnbl skips the whole indicator.
        /// </summary>
        internal bool m_bShowPolarAxisIndicator;

        /// <summary>
        /// These are passed by ref to rEng calls in UpdatePolarAxisIndicator, which assign them;
        /// they are freed with tcwxo.hqdpt and set to null in FreeDrawData and whenever the
        /// indicator is hidden.
        /// </summary>
        [NonSerialized] private tcwpc m_angleLabelPointer;
        [NonSerialized] private tcwpc m_auxiliaryPrimitive;
        [NonSerialized] private tcwpc m_angleLine;
        [NonSerialized] private tcwpc m_amplitudeCircle;

        /// <summary>
        /// Rebuilt on every indicator update; both labels format their numbers with the same TXT
        /// format.
        /// </summary>
        [NonSerialized] internal tcwui m_angleLabel;
        [NonSerialized] internal tcwui m_amplitudeLabel;
        /// <summary>
        /// Positions are screen points at the label centres, and rotations are in degrees; qjnbl
        /// reuses all of these to draw the background rectangles.
        /// </summary>
        [NonSerialized] private PointFloat m_amplitudeLabelPosition;
        [NonSerialized] private PointFloat m_angleLabelPosition;
        [NonSerialized] private double m_angleLabelRotation;
        [NonSerialized] private double m_amplitudeLabelRotation;
        /// <summary>
        /// Measured text sizes, padded by 10 x 4 after measuring so the filled rectangle in qjnbl
        /// is larger than the text.
        /// </summary>
        [NonSerialized] private SizeFloat m_angleLabelSize;
        [NonSerialized] private SizeFloat m_amplitudeLabelSize;
        /// <summary>
        /// Set from the target series' color style in UpdatePolarAxisIndicator; used for label text
        /// when the dynamic-color flags are on, and with alpha 100 as the label background in
        /// qjnbl.
        /// </summary>
        [NonSerialized] private ColorRD m_dynamicLabelColor;

        /// <summary>
        /// Holds the label, line and border settings that UpdatePolarAxisIndicator and qjnbl read;
        /// when it is null, UpdatePolarAxisIndicator hides the indicator.
        /// </summary>
        internal ConfigurePolar m_Configure;

        /// <summary>
        /// A new font object is made on every call, taking bold and italic from m_labelFont;
        /// measuring and label creation both call it, so the measured size matches the drawn text.
        /// </summary>
        internal tcwut GetLabelFont()
        {
            return new tcwut(nvknd.lckis, nvknd.lckit, m_labelFont.Bold, m_labelFont.Italic);
        }

        /// <summary>
        /// Create an DataCursor.
        /// </summary>
        public DataCursorPolar() : this(null)
        {

        }

        /// <summary>
        /// Create an DataCursor.
        /// </summary>
        /// <param name="owner">Parent node.</param>
		public DataCursorPolar(IChartNode owner)
            : base(owner)
        {
            // The parameterless constructor chains here, so every instance gets a target, a
            // ConfigurePolar and the default flags.
            InitDataCursor();
        }

        #region private void InitDataCursor()
        
        /// <summary>
        /// Initialize datacursor.
        /// </summary>
        private void InitDataCursor()
        {
            m_cursorTarget = new tcxaj();

            m_bShowPolarAxisIndicator = true;

            // ConfigurePolar receives this cursor as its owner; ysrit below forwards notifications
            // to it.
            m_Configure = new ConfigurePolar(this);

            // The polar cursor starts with its result table hidden, so AddResultTableValues
            // returns at once until it is enabled.
            m_bShowResultTable = false;

            InitDefaults();
        }

        #endregion

        #region ySrIt

        /// <summary>
        /// Notify that something has changed.
        /// </summary>
        /// <param name="sourceNode">The source that called the notify.</param>
        /// <returns>System.Boolean.</returns>
        internal override bool ysrit(IChartNodeInt sourceNode)
        {
            // The |= form still calls ysrit on every non-null child, even after an earlier one has
            // reported a change, and returns true if any of them changed.
            bool changed = base.ysrit(sourceNode);
            if (m_results != null)
            {
                changed |= m_results.ysrit(this);
            }
            if (m_Configure != null)
            {
                changed |= m_Configure.ysrit(this);
            }
            if (m_trackingPointStyle != null)
            {
                changed |= m_trackingPointStyle.ysrit(this);
            }
            return changed;
        }

        #endregion

        #region private void InitDefaults()

        private void InitDefaults()
        {

        }

        #endregion

        #region internal override void toqfk(bool dispose)

        /// <summary>
        /// Release unmanaged DataCursor data.
        /// </summary>
        /// <param name="dispose">Bool whether to dispose class instance.</param>
        internal override void toqfk(bool dispose)
        {
            // Only the target and the configuration are released here. Because both end up null, a
            // later UpdatePolarAxisIndicator hides the indicator, and wiueg makes a new target.
            if (dispose)
            {
                if (m_cursorTarget != null)
                {
                    m_cursorTarget.qosdg();
                }
                if (m_Configure != null)
                {
                    m_Configure.Dispose();
                }
                m_Configure = null;
                m_cursorTarget = null;
            }
        }

        #endregion

        #region internal override void FreeDrawData(DrawCategory drawCategory)
        
        internal override void FreeDrawData(DrawCategory drawCategory)
        {
            base.FreeDrawData(drawCategory);

            // Only the ZOrderItem category frees the four indicator primitives; other categories
            // go only to the base class.
            if (drawCategory == DrawCategory.ZOrderItem)
            {
                tcwxo.hqdpt(m_angleLabelPointer);
                tcwxo.hqdpt(m_auxiliaryPrimitive);
                tcwxo.hqdpt(m_amplitudeCircle);
                tcwxo.hqdpt(m_angleLine);
                m_angleLabelPointer = null;
                m_auxiliaryPrimitive = null;
                m_amplitudeCircle = null;
                m_angleLine = null;
            }
        }
        #endregion

        #region internal void UpdatePolarAxisIndicator(IRenderingEngine rEng, PointFloat mousePoint)

        internal void UpdatePolarAxisIndicator(IRenderingEngine rEng, PointFloat mousePoint)
        {
            // With nothing to show, the primitives from the previous hit are freed and cleared, so
            // none of their geometry is kept.
            if (!m_bShowPolarAxisIndicator || m_cursorTarget.lyemx == null || m_Configure == null)
            {
                tcwxo.hqdpt(m_angleLabelPointer);
                tcwxo.hqdpt(m_auxiliaryPrimitive);
                tcwxo.hqdpt(m_amplitudeCircle);
                tcwxo.hqdpt(m_angleLine);
                m_angleLabelPointer = null;
                m_auxiliaryPrimitive = null;
                m_amplitudeCircle = null;
                m_angleLine = null;
                return;
            }
            
            // Picks the dynamic label color. PalettedByAmplitude looks up Y, PalettedByAngle looks
            // up X and PalettedByValue looks up Z in the series palette; UseSeriesLineColor
            // converts the line color. Any other style keeps the previous color.
            if (((SeriesBasePolar)m_cursorTarget.lyemx).ColorStyle == PolarColorStyle.PalettedByAmplitude)
            {
                ((SeriesBasePolar)m_cursorTarget.lyemx).ValueRangePalette.GetColorByValue(m_cursorTarget.lyenm.Y, out Color paletteColor);
                m_dynamicLabelColor = paletteColor;
            }
            else if (((SeriesBasePolar)m_cursorTarget.lyemx).ColorStyle == PolarColorStyle.UseSeriesLineColor)
            {
                m_dynamicLabelColor = tcwxo.hqdsx(((SeriesBasePolar)m_cursorTarget.lyemx).LineStyle.Color);
            }
            else if (((SeriesBasePolar)m_cursorTarget.lyemx).ColorStyle == PolarColorStyle.PalettedByAngle)
            {
                ((SeriesBasePolar)m_cursorTarget.lyemx).ValueRangePalette.GetColorByValue(m_cursorTarget.lyenm.X, out Color paletteColor);
                m_dynamicLabelColor = paletteColor;
            }
            else if (((SeriesBasePolar)m_cursorTarget.lyemx).ColorStyle == PolarColorStyle.PalettedByValue)
            {
                ((SeriesBasePolar)m_cursorTarget.lyemx).ValueRangePalette.GetColorByValue(m_cursorTarget.lyenm.Z, out Color paletteColor);
                m_dynamicLabelColor = paletteColor;
            }

            var seriesBase = m_cursorTarget.lyemx as SeriesBasePolar;
            var axis = seriesBase.nvjgb;
            // The radius is half of the axis nvksv value; axis.nvkta is used below as the centre
            // of the amplitude circle.
            var radius = ((SeriesBasePolar)m_cursorTarget.lyemx).nvjgb.nvksv / 2d;

            double angle = m_cursorTarget.lyenm.X, amplitude = m_cursorTarget.lyenm.Y;
            var angleText = angle.ToString(TXT._54846);
            var angleLabelSize = nvjeq.oapfv(angleText, GetLabelFont());

            m_angleLabelSize = angleLabelSize.Size;

            // Takes a screen point right of nvkta by the radius, plus 40 px, plus half the label
            // width, and converts it back to polar. Only its Amplitude is used, so the angle label
            // sits that far out along the hit angle. Example: radius 200 and label width 60 give
            // an offset of 270 px.
            var angleLocationOnAxis = axis.CoordToValue(new PointFloat((float)(axis.nvkta.X + radius + (20.0d * 2) + m_angleLabelSize.Width / 2f),
                    axis.nvkta.Y), false);

            // Screen point at the hit angle on the outer amplitude (minimum when amplitudes are
            // reversed); it ends the angle line. If it is NaN, the method returns and keeps the
            // labels and primitives from the last call.
            PointFloat center = tcwxo.hqdnh(axis.ValueToCoordDouble(angle, axis.m_bAmplitudeReversed ? axis.m_dMinAmplitude : axis.m_dMaxAmplitude, false));
            if (center.IsNaN)
            {
                return;
            }

            // This flag is set on the shared axis on every update that gets this far.
            axis.m_bDiamAxisLineVisible = true;
            PointPolar starTpointPolar = new PointPolar(angle, angleLocationOnAxis.Amplitude, null);
            PointPolar endPointPolar = new PointPolar(angle, axis.m_bAmplitudeReversed ? axis.m_dMinAmplitude : axis.m_dMaxAmplitude, null);

            // The label centre lies beyond the outer edge; endPoint is the tip on the outer edge
            // that the label pointer reaches.
            m_angleLabelPosition = tcwxo.hqdnh(axis.ValueToCoord(starTpointPolar, false));
            PointFloat endPoint = tcwxo.hqdnh(axis.ValueToCoord(endPointPolar, false));

            // Label rotation in degrees: the hit angle plus the rendered angular-axis offset
            // converted from radians, with the angle subtracted from 360 when the axis is
            // reversed. Example: angle 30 and offset π/2 give 120; reversed gives (360-30+90)%360
            // = 60.
            m_angleLabelRotation = axis.m_bReversed ? (360.0d - angle + axis.m_dAngularAxisRenderedAngleRad * 180.0 / Math.PI) % 360d : (angle + axis.m_dAngularAxisRenderedAngleRad * 180.0 / Math.PI) % 360d;
            // Text rotated between 90 and 270 degrees is turned a further 180 so it does not read
            // upside down, for example 120 becomes -60. The background rectangle keeps the
            // unflipped angle, which is fine because a centred rectangle looks the same after a
            // 180-degree turn.
            m_angleLabel = new tcwui(this, null, angleText, m_angleLabelPosition, GetLabelFont(), m_Configure.m_bAngleLabelDynamicColor ? m_dynamicLabelColor : m_Configure.m_AngleLabelForeground,
                        StringAlignment.Center, StringAlignment.Center, m_angleLabelRotation <= 270.0d && m_angleLabelRotation % 360 >= 90.0 ? m_angleLabelRotation - 180 : m_angleLabelRotation, ref angleLabelSize);
            // Padding is added after the text has been measured and passed to tcwui, so it only
            // enlarges the background rectangle and the pointer base.
            m_angleLabelSize.Width += 10;
            m_angleLabelSize.Height += 4;

            // The amplitude label runs across the amplitude axis, 90 degrees off its rendered
            // angle.
            m_amplitudeLabelRotation = (axis.AmplitudeAxisRenderedAngle - 90) % 360.0d;
            // The label is placed at the hit amplitude along the amplitude axis angle of the
            // view's first polar axis, not of the series' own axis.
            PointPolar amplitudeLocation = new PointPolar(seriesBase.nvjeq.m_viewPolar.m_listAxesPolar[0].AmplitudeAxisAngle, amplitude, null);
            m_amplitudeLabelPosition = tcwxo.hqdnh(axis.ValueToCoord(amplitudeLocation, false));
            var amplitudeText = amplitude.ToString(TXT._54846);
        
            var amplitudeLabelSize = nvjeq.oapfv(amplitudeText, GetLabelFont());

            m_amplitudeLabelSize = amplitudeLabelSize.Size;

            // The rendered angle is moved into 0..360 first; from 180 to 360 the text turns 180
            // more. Example: -30 gives 330, label rotation (-30-90)%360 = -120, text -300.
            var rotation2 = axis.AmplitudeAxisRenderedAngle < 0 ? axis.AmplitudeAxisRenderedAngle + 360 : axis.AmplitudeAxisRenderedAngle;
            m_amplitudeLabel = new tcwui(this, null, amplitudeText, m_amplitudeLabelPosition, GetLabelFont(), m_Configure.m_bAmplitudeLabelDynamicColor ? m_dynamicLabelColor : m_Configure.m_AmplitudeLabelForeground,
                StringAlignment.Center, StringAlignment.Center, rotation2 <= 360.0d && rotation2 >= 180.0 ? m_amplitudeLabelRotation - 180 : m_amplitudeLabelRotation, ref amplitudeLabelSize);

            m_amplitudeLabelSize.Width += 10;
            m_amplitudeLabelSize.Height += 4;

            // Another 4 px beyond the padded size, so the pointer's base corners sit just outside
            // the bordered rectangle.
            var actualLabelSize1 = m_angleLabelSize;
            actualLabelSize1.Width += 4;
            actualLabelSize1.Height += 4;

            // Corners 0 and 3 are the two with negative local X; together with endPoint they form
            // the triangle that joins the label to the outer edge.
            var MainLabelVectors = GetLabelCorners(actualLabelSize1, m_angleLabelRotation, m_angleLabelPosition);

            rEng.mcrni(ref m_angleLabelPointer, new[] { new PointFloat() { X = MainLabelVectors[0].X, Y = MainLabelVectors[0].Y },
                            new PointFloat() { X = MainLabelVectors[3].X, Y = MainLabelVectors[3].Y },
                            new PointFloat() { X = endPoint.X, Y = endPoint.Y } }, m_Configure.m_AngleBorderColor, true);


            // Distance from nvkta to the hit's screen point, which wiueg passes in place of the
            // raw mouse point; it becomes the radius of the amplitude circle.
            double amplitudeRadius = GetDistance(axis.nvkta, mousePoint);
            PointFloat[] arcPoints = null;
            RectangleRD arcBounds = new RectangleRD();
            // A full circle from 0 to 2π around nvkta, with its radius padded by half a pixel,
            // drawn in the amplitude line style.
            rEng.mcrli(axis.nvkta, 0, 2 * Math.PI, 0, 0, amplitudeRadius + 0.5d, m_Configure.m_AmplitudeLineStyle.nvjes, m_Configure.m_AmplitudeLineStyle.nvjes,
                m_Configure.m_AmplitudeLineStyle.m_dWidth, false, m_Configure.m_AmplitudeLineStyle.m_enumPattern, m_Configure.m_AmplitudeLineStyle.m_iPatternScale, ref arcPoints, ref arcBounds, ref m_amplitudeCircle);

            // The angle line runs from the hit point out to the outer edge at the hit angle.
            rEng.mcrmc(DrawMethod.DrawLines, ref m_angleLine, new[] { new PointFloat(mousePoint.X, mousePoint.Y), center }, true, (float) m_Configure.m_AngleLineStyle.m_dWidth, m_Configure.m_AngleLineStyle.m_enumPattern,
                m_Configure.m_AngleLineStyle.m_iPatternScale, m_Configure.m_AngleLineStyle.m_enumAntiAliasing, m_Configure.m_AngleLineStyle.nvjfd, LineJoinMode.Default, false, false);

        }

        #endregion

        #region internal override PointFloat wiueg(IRenderingEngine rEng, PointFloat mousePoint, bool forceAxisScaling)

        /// <summary>
        /// Returns the screen position of the nearest hit, or a NaN point when no tracked series
        /// reported one; that position also drives the tracking point, qfdcq and the polar
        /// indicator.
        /// </summary>
        internal override PointFloat wiueg(IRenderingEngine rEng, PointFloat mousePoint, bool forceAxisScaling)
        {
            if (m_cursorTarget == null)
            {
                m_cursorTarget = new tcxaj();
            }
            IList<IDataCursor<PointDouble3D>> cursorTargetSeriesCollection = new List<IDataCursor<PointDouble3D>>();
            IList<SeriesBasePolar> seriesListToQueryForCursors = nvjeq.ViewPolar.emhql();
            // Called before the search, so the rows added below by AddResultTableValues come only
            // from this call.
            m_results.yvxml();

            // Only series with m_bEnableCursorTracking set are queried.
            foreach (var serie in (IEnumerable<SeriesBasePolar>)seriesListToQueryForCursors)
            {
                IDataCursor<PointDouble3D> targetseries = serie;
                if (targetseries != null)
                {
                    if (serie.m_bEnableCursorTracking)
                        cursorTargetSeriesCollection.Add(targetseries);
                }
            }
            // Despite its name, this holds the smallest screen distance found so far:
            // cursorZDisplayOrder is overwritten with kjlct of the hit and mouse points before it
            // is compared.
            float nearestZDistance = Single.MaxValue;
            PointFloat screenPosMin = new PointFloat(float.NaN, float.NaN), screenPosTest = new PointFloat();
            // Cleared up front, so when nothing is hit the target series stays null and
            // UpdatePolarAxisIndicator hides the indicator.
            m_cursorTarget.lyemx = null;
            PointDouble3D valueNearestAnySerie = new PointDouble3D(double.NaN, double.NaN, double.NaN);
            List<IDataCursor<PointDouble3D>> vNearestList = new List<IDataCursor<PointDouble3D>>();
            vNearestList.Clear();
            foreach (IDataCursor<PointDouble3D> serie in cursorTargetSeriesCollection)
            {
                PointDouble3D valueAtCursorPoint = serie.ylsdt(mousePoint, this, out screenPosTest, out float cursorZDisplayOrder);
                if (!screenPosTest.IsNaN)
                {
                    float nearestValue = float.NaN;
                    // Z of the returned value is a point index; NaN or -1 means there is none, and
                    // the target's Z then keeps its previous value.
                    if (!Double.IsNaN(valueAtCursorPoint.Z) && valueAtCursorPoint.Z != -1)
                    {
                        nearestValue = ((SeriesBasePolar)serie).Points[(int)valueAtCursorPoint.Z].m_Value;
                    }
                    cursorZDisplayOrder = MathRoutines.MathRoutines.kjlct(screenPosTest, mousePoint);
                    // A strictly closer hit clears the tie list and takes over the target. An
                    // equal distance counts only when X and Y match exactly, or both differ by
                    // less than 1e-6 (log10 below -6; for example 5e-7 gives about -6.3). Ties at
                    // other values are ignored, so the first series found wins.
                    if (cursorZDisplayOrder <= nearestZDistance)
                    {
                        if (cursorZDisplayOrder == nearestZDistance)
                        {
                            //check that x and y are exactly the same value or differ by less than 1e-6
                            if (valueAtCursorPoint.X == valueNearestAnySerie.X && valueAtCursorPoint.Y == valueNearestAnySerie.Y)
                            {
                                vNearestList.Add(serie);
                                nearestZDistance = cursorZDisplayOrder; //forced, even when equal
                                screenPosMin = screenPosTest;

                                m_cursorTarget.lyenm.X = valueAtCursorPoint.X;
                                m_cursorTarget.lyenm.Y = valueAtCursorPoint.Y;
                                if (!Single.IsNaN(nearestValue))
                                {
                                    m_cursorTarget.lyenm.Z = nearestValue;
                                }
                                m_cursorTarget.lyenm.Tag = valueAtCursorPoint.Tag;
                                m_cursorTarget.lyemx = serie as SeriesBasePolar;
                            }
                            else if (Math.Log10(Math.Abs(valueAtCursorPoint.X - valueNearestAnySerie.X)) < (-6)
                                && Math.Log10(Math.Abs(valueAtCursorPoint.Y - valueNearestAnySerie.Y)) < (-6))
                            {
                                vNearestList.Add(serie);
                                nearestZDistance = cursorZDisplayOrder; //forced, even when equal
                                screenPosMin = screenPosTest;

                                m_cursorTarget.lyenm.X = valueAtCursorPoint.X;
                                m_cursorTarget.lyenm.Y = valueAtCursorPoint.Y;
                                if (!Single.IsNaN(nearestValue))
                                {
                                    m_cursorTarget.lyenm.Z = nearestValue;
                                }
                                m_cursorTarget.lyenm.Tag = valueAtCursorPoint.Tag;
                                m_cursorTarget.lyemx = serie as SeriesBasePolar;
                            }
                        }
                        else
                        {
                            vNearestList.Clear();
                            screenPosMin = screenPosTest;
                            nearestZDistance = cursorZDisplayOrder;
                            valueNearestAnySerie = valueAtCursorPoint;
                            vNearestList.Add(serie);

                            m_cursorTarget.lyenm.X = valueNearestAnySerie.X;
                            m_cursorTarget.lyenm.Y = valueNearestAnySerie.Y;
                            if (!Single.IsNaN(nearestValue))
                            {
                                m_cursorTarget.lyenm.Z = nearestValue;
                            }
                            m_cursorTarget.lyenm.Tag = valueAtCursorPoint.Tag;
                            m_cursorTarget.lyemx = serie as SeriesBasePolar;
                        }
                    }
                }
            }

            // Every series in the tie list adds rows, but all rows read the shared target values,
            // which agree within 1e-6 for ties.
            foreach (IDataCursor<PointDouble3D> serie in vNearestList)
            {
                SeriesBasePolar poiSerie = serie as SeriesBasePolar;
                if (poiSerie != null)
                {
                    AddResultTableValues(poiSerie);
                }
            }

            // The tracking point and qfdcq run only when there was a hit.
            if (!float.IsNaN(screenPosMin.X))
            {
                if (m_bShowTrackingPoint)
                {
                    toqfp(rEng, screenPosMin);
                }

                qfdcq(rEng, screenPosMin);
            }

            // Runs even without a hit, so a miss frees the indicator primitives through the null
            // target series.
            UpdatePolarAxisIndicator(rEng, screenPosMin);
            return screenPosMin;
        }

        #endregion

        #region private void AddResultTableValues(SeriesBasePolar serie)

        /// <summary>
        /// Adds three rows per series (X, Y and Z of the shared target, each under its own TXT
        /// caption) when the table is shown and the series draws its points or its line.
        /// </summary>
        private void AddResultTableValues(SeriesBasePolar serie)
        {
            if (serie == null || !m_bShowResultTable)
            {
                return;
            }

            List<string> linesList = new List<string>();
            string seriesTitle = serie.Title.Text;
            if (serie.PointsVisible || serie.LineVisible)
            {
                linesList.Clear();
                linesList.Add(m_cursorTarget.lyenm.X.ToString());
                qfdcd(serie, seriesTitle, TXT._55085, linesList);

                linesList.Clear();
                linesList.Add(m_cursorTarget.lyenm.Y.ToString());
                qfdcd(serie, seriesTitle, TXT._55065, linesList);

                linesList.Clear();
                linesList.Add(m_cursorTarget.lyenm.Z.ToString());
                qfdcd(serie, seriesTitle, TXT._55063, linesList);
            }
        }


        #endregion

        #region internal double GetDistance(PointFloat p1, PointFloat p2)

        /// <summary>
        /// Euclidean distance in screen units; for example, (0,0) to (3,4) gives 5.
        /// </summary>
        internal double GetDistance(PointFloat p1, PointFloat p2)
        {
            double xDistance = Math.Abs(p1.X - p2.X);
            double yDistance = Math.Abs(p1.Y - p2.Y);
            return Math.Sqrt(xDistance * xDistance + yDistance * yDistance);
        }
        #endregion

        #region internal Vector2[] GetLabelCorners(SizeFloat labelSize, double angle, PointFloat locationFactor)

        /// <summary>
        /// Returns the four corners of a rectangle centred on locationFactor, in the order
        /// top-left, top-right, bottom-right, bottom-left in the label's own frame. The corners are
        /// rotated by the negated angle in radians, then translated. Example: size 40x20, angle 0
        /// and position (100,50) give corner 0 at (80,40) and corner 3 at (80,60).
        /// </summary>
        internal Vector2[] GetLabelCorners(SizeFloat labelSize, double angle, PointFloat locationFactor)
        {
            float width = labelSize.Width, height = labelSize.Height;

            float rotation = -(float)(Math.PI / 180.0 * angle);

            Vector2 position = new Vector2(locationFactor.X, locationFactor.Y);

            Vector2[] LabelVectors = new Vector2[4];
            LabelVectors[0].X = -0.5f * width;
            LabelVectors[0].Y = -0.5f * height;

            LabelVectors[1].X = 0.5f * width;
            LabelVectors[1].Y = -0.5f * height;

            LabelVectors[2].X = 0.5f * width;
            LabelVectors[2].Y = 0.5f * height;

            LabelVectors[3].X = -0.5f * width;
            LabelVectors[3].Y = 0.5f * height;

            SharpDX.Matrix rotTr = SharpDX.Matrix.RotationZ(rotation) * SharpDX.Matrix.Translation(position.X, position.Y, 0);
            // Source and destination are the same array, so the corners are transformed in place.
            SharpDX.Vector2.TransformCoordinate(LabelVectors, ref rotTr, LabelVectors);
            return LabelVectors;
        }
        #endregion

        #region internal override ColorRD toqfl(ChartNode aNode)

        internal override ColorRD toqfl(ChartNode aNode)
        {
            // The cast expects every node given here to be a SeriesBasePolar; the line color is
            // returned.
            return ((SeriesBasePolar)aNode).m_lineStyle.nvjes;
        }
        #endregion

        #region internal override ColorRD toqfm(ChartNode aNode)

        internal override ColorRD toqfm(ChartNode aNode)
        {
            // Same cast as toqfl, returning the title color.
            return ((SeriesBasePolar)aNode).m_title.nvjes;
        }
        #endregion

        #region internal override void qjnbl(IRenderingEngine rEng)

        /// <summary>
        /// Draws the indicator from the primitives and labels that the last
        /// UpdatePolarAxisIndicator built, after the base drawing and only while a target series is
        /// set.
        /// </summary>
        internal override void qjnbl(IRenderingEngine rEng)
        {
            base.qjnbl(rEng);

            if (m_bShowPolarAxisIndicator && m_cursorTarget.lyemx != null)
            {
                ColorRD angleLabelBackground;
                if (m_Configure.m_bAngleLabelDynamicColor)
                {
                    // The dynamic background is the dynamic label color at alpha 100.
                    angleLabelBackground = tcwxo.hqdsx(Color.FromArgb(100, (int)m_dynamicLabelColor.R, (int)m_dynamicLabelColor.G, (int)m_dynamicLabelColor.B));
                }
                else
                {
                    angleLabelBackground = m_Configure.m_AngleLabelBackground;
                }
                ColorRD amplitudeLabelBackground;
                if (m_Configure.m_bAmplitudeLabelDynamicColor)
                {
                    amplitudeLabelBackground = tcwxo.hqdsx(Color.FromArgb(100, (int)m_dynamicLabelColor.R, (int)m_dynamicLabelColor.G, (int)m_dynamicLabelColor.B));
                }
                else
                {
                    amplitudeLabelBackground = m_Configure.m_AmplitudeLabelBackground;
                }
                // ShowHaircrossLines gates the circle and the line; each one also needs its own
                // visibility flag in m_Configure.
                if (ShowHaircrossLines)
                {
                    if (m_Configure.m_bAmplitudeLineVisible)
                        rEng.mcrje(m_amplitudeCircle);
                    if (m_Configure.m_bAngleLineVisible)
                        rEng.mcrje(m_angleLine);
                }
                if (ShowLabels)
                {
                    if (m_Configure.m_bAngleLabelVisible)
                    {
                        // The rectangle is anchored at its centre (0.5, 0.5), so it shares the
                        // label's centre and rotation; its border is 2 wide. The text and then the
                        // pointer are drawn over it.
                        rEng.mcris(new PointFloat() { X = 0.5f, Y = 0.5f }, m_angleLabelPosition, m_angleLabelSize, angleLabelBackground, angleLabelBackground, FillMode.Solid, m_angleLabelRotation, RectangleDrawMethod.FillAndBorder, 2, m_Configure.m_AngleBorderColor, m_Configure.m_AngleBorderColor);
                        if (m_angleLabel != null)
                        {
                            rEng.mcriu(m_angleLabel);
                        }
                        rEng.mcrje(m_angleLabelPointer);
                    }
                    if (m_Configure.m_bAmplitudeLabelVisible)
                    {
                        // The amplitude label has a rectangle and text but no pointer primitive.
                        rEng.mcris(new PointFloat() { X = 0.5f, Y = 0.5f }, m_amplitudeLabelPosition, m_amplitudeLabelSize, amplitudeLabelBackground, amplitudeLabelBackground, FillMode.Solid, m_amplitudeLabelRotation, RectangleDrawMethod.FillAndBorder, 2, m_Configure.m_AmplitudeBorderColor, m_Configure.m_AmplitudeBorderColor);
                        rEng.mcriu(m_amplitudeLabel);
                    }
                }
            }
        }
        #endregion

        #region protected override void Dispose(bool disposing)

        /// <summary>
        /// The primitives are disposed only when disposing is true, but the fields are cleared in
        /// both cases before the base cleanup runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_angleLabelPointer != null)
                    m_angleLabelPointer.Dispose();
                if (m_auxiliaryPrimitive != null)
                    m_auxiliaryPrimitive.Dispose();
                if (m_amplitudeCircle != null)
                    m_amplitudeCircle.Dispose();
                if (m_angleLine != null)
                    m_angleLine.Dispose();
            }
            m_angleLabelPointer = null;
            m_auxiliaryPrimitive = null;
            m_amplitudeCircle = null;
            m_angleLine = null;

            base.Dispose(disposing);
        }
        #endregion

        #region public override string ToString()

        /// <summary>
        /// String value of object.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        #endregion

        #region public PointDouble3D GetAngleAndAmplitude()
        
        /// <summary>
        /// Returns a new point built from the last target: angle, amplitude, value and Tag. After a
        /// miss it still holds the previous hit's numbers, because only the series is cleared.
        /// </summary>
        public PointDouble3D GetAngleAndAmplitude()
        {
            return new PointDouble3D(m_cursorTarget.lyenm.X, m_cursorTarget.lyenm.Y, m_cursorTarget.lyenm.Z, m_cursorTarget.lyenm.Tag);
        }

        #endregion

        #region properties

        #region ShowPolarAxisIndicator

        [Description("Shows or hides the polar axis indicator.")]

        public bool ShowPolarAxisIndicator
        {
            get
            {
                return m_bShowPolarAxisIndicator;
            }
            set
            {
                // Notifies through ysris only when dwbpn, given the field by ref and the new
                // value, returns true.
                if (dwbpn(ref m_bShowPolarAxisIndicator, value))
                {
                    ysris(this, this, 0);
                }
            }
        }
        #endregion

        #region  Configure

        [Description("Polar configurations")]
        public ConfigurePolar Configure
        {
            get
            {
                return m_Configure;
            }
            set
            {
                // Unlike ShowPolarAxisIndicator, it notifies on every set; a null value makes the
                // next UpdatePolarAxisIndicator hide the indicator.
                m_Configure = value;
                ysris(this, this, 0);
            }
        }


        #endregion

        #region  TrackingPointStyle

        [Description("Tracking point style.")]
        public PointShapeStyle TrackingPointStyle
        {
            get
            {
                return m_trackingPointStyle;
            }
            set
            {
                // The style is applied through qfdby before the change notification is raised.
                qfdby(value);
                ysris(this, this, 0);
            }
        }


        #endregion

        #endregion
    }
    
}
