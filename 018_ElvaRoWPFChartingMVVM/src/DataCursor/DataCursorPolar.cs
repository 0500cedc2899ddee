/*
 * Tracks the data point nearest the mouse across all polar series that allow cursor tracking, and
 * draws a polar indicator for it: a circle through that point, a line from the point out to the
 * grid's outer ring, and rotated angle and amplitude labels in bordered boxes. TrackPosition picks
 * the closest point, merging series whose points tie at the same screen distance, fills the result
 * table, places the tracking point and then calls CalculatePolarAxisIndicator. That method builds
 * the draw data and label geometry into fields, and Render later draws from those fields, so it
 * always shows what the last TrackPosition computed. The indicator draw data is released when the
 * rendering engine changes, on dispose, and whenever the indicator is off or no point was found.
 */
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
    using Alignment = ElvaRo.RenderingDefinitions.Alignment;
    using LinePattern = ElvaRo.RenderingDefinitions.LinePattern;
    using LineAntialias = ElvaRo.RenderingDefinitions.LineAntialias;
    using LineJointMitering = ElvaRo.RenderingDefinitions.LineJointMitering;
    using Direction = ElvaRo.RenderingDefinitions.Direction;
    using BorderType = ElvaRo.RenderingDefinitions.BorderType;
    using Color = System.Windows.Media.Color;
    using Matrix = SharpDX.Matrix;
    using ElvaRo.WPF.ChartingMVVM.Views.ViewRound;
    /// <summary>
    /// Tracking cursor / tooltip for Series
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("DataCursor shows information about the closest data value to the mouse cursor.")]
    public class DataCursorPolar : DataCursor
    {
        #region Fields
        // The draw data and indicator state the methods below use.
        [NonSerialized]
        internal DataCursorItemsPolar m_dataCursorItems;
        /// <summary>
        /// Not marked NonSerialized, so it is saved with the cursor; it is kept in step with the
        /// ShowPolarAxisIndicator dependency property through ShowPolarAxisIndicatorChanged.
        /// </summary>
        internal bool m_bShowPolarAxisIndicator;
        /// <summary>
        /// The four DrawData fields are built by CalculatePolarAxisIndicator through ref
        /// parameters, drawn by Render, and freed in FreeDrawData, Dispose and the early exit of
        /// CalculatePolarAxisIndicator.
        /// </summary>
        [NonSerialized]
        private DrawData m_ddPolarAxisIndicatorAngle;
        [NonSerialized]
        private DrawData m_ddPolarAxisIndicatorAmplitude;
        [NonSerialized]
        private DrawData m_ddPolarAxisLineAngle;
        [NonSerialized]
        private DrawData m_ddPolarAxisLineAmplitude;
        /// <summary>
        /// Rotated label items recreated on every CalculatePolarAxisIndicator call and passed to
        /// DrawRotatedString in Render.
        /// </summary>
        [NonSerialized]
        internal BatchTextDrawItem AngleText;
        [NonSerialized]
        internal BatchTextDrawItem AmplitudeText;
        /// <summary>
        /// Label centres, rotations and padded box sizes are written by CalculatePolarAxisIndicator
        /// and only read by Render, so Render must run after a tracking pass.
        /// </summary>
        [NonSerialized]
        private PointFloat pfAmplitudeTextLocation, pfAngleTextLocation;
        [NonSerialized]
        private double Anglecorrected, AmplitudeCorrected;
        [NonSerialized]
        private SizeFloat AngleTextSize, AmplitudeTextSize;
        /// <summary>
        /// Palette or line color of the attached series at the closest point; it feeds the label
        /// text and the translucent box backgrounds when dynamic colors are on.
        /// </summary>
        [NonSerialized]
        private ColorRD TextColor;
        /// <summary>
        /// Serialized settings object; UpdateTrackingState(true) disposes it and sets it to null,
        /// after which CalculatePolarAxisIndicator draws no indicator.
        /// </summary>
        internal ConfigurePolar m_Configure;
        #endregion

        #region Internal properties

        // The label font the methods below measure and draw with.
        internal SharedFont GetFont()
        {
            // Family and size come from the engine label font while bold and italic come from
            // m_labelFont; a new SharedFont is built on each call, so measuring and drawing in one
            // pass use separate but equal fonts.
            return new SharedFont(m_labelEngineFont.Family, m_labelEngineFont.Size, m_labelFont.Bold, m_labelFont.Italic);
        }
        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Chains to the owner constructor with a null owner, so both constructors run the same
        /// initialisation.
        /// </summary>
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
            // Runs after the base constructor, so base fields such as m_trackingPointStyle and
            // m_results already exist when CheckProperty reads them.
            this.IntializePriv();
        }
        #endregion

        #region Misc functions

        /// <summary>
        /// Sets the polar defaults: indicator on, result table off, and a fresh settings object
        /// owned by this cursor.
        /// </summary>
        void IntializePriv()
        {
            m_dataCursorItems = new DataCursorItemsPolar();
            m_bShowPolarAxisIndicator = true;

            m_Configure = new ConfigurePolar(this);
            m_bShowResultTable = false;

            // Must come last so the dependency properties receive the defaults just set instead of
            // their registered defaults, for example true instead of false for
            // ShowPolarAxisIndicator.
            CheckProperty();
        }

        /// <summary>
        /// Hands this cursor as owner to the results, settings and tracking point style; the
        /// results are OR-ed, so the method reports true if the base call or any child call did.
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

        /// <summary>
        /// SetCurrentValue sets the effective value without replacing the value source, so a later
        /// binding or style on these properties is not lost. Each call can fire the matching
        /// changed callback, which writes the same value back into the field.
        /// </summary>
        private void CheckProperty()
        {
            SetCurrentValue(ShowPolarAxisIndicatorProperty, this.m_bShowPolarAxisIndicator);
            SetCurrentValue(ShowResultTableProperty, this.m_bShowResultTable);

            SetCurrentValue(TrackingPointStyleProperty, this.m_trackingPointStyle);

            SetCurrentValue(ConfigureProperty, this.m_Configure);

        }
        /// <summary>
        /// With release true, the tracked items and the settings object are disposed and set to
        /// null; TrackPosition recreates the items on its next call, but the settings stay null
        /// until the Configure property is set again.
        /// </summary>
        internal override void UpdateTrackingState(bool release)
        {
            if (release)
            {
                if (m_dataCursorItems != null)
                {
                    m_dataCursorItems.Dispose();
                }
                // Dispose Configure variable 
                if (m_Configure != null)
                {
                    m_Configure.Dispose();
                }
                // Set Configure variable to null
                m_Configure = null;
                m_dataCursorItems = null;
            }
        }

        /// <summary>
        /// Only an engine change frees the indicator draw data, because that data belongs to the
        /// engine that built it; the next CalculatePolarAxisIndicator call rebuilds it through the
        /// ref parameters.
        /// </summary>
        internal override void FreeDrawData(FreeDrawDataReason scope)
        {
            base.FreeDrawData(scope);
            if (scope == FreeDrawDataReason.EngineChanged)
            {
                m_ddPolarAxisIndicatorAngle.NullSafeDispose();
                m_ddPolarAxisIndicatorAmplitude.NullSafeDispose();
                m_ddPolarAxisLineAmplitude.NullSafeDispose();
                m_ddPolarAxisLineAngle.NullSafeDispose();
                m_ddPolarAxisIndicatorAngle = null;
                m_ddPolarAxisIndicatorAmplitude = null;
                m_ddPolarAxisLineAmplitude = null;
                m_ddPolarAxisLineAngle = null;
            }
        }

        /// <summary>
        /// mousePoint here is the nearest data point on screen found by TrackPosition, not the raw
        /// mouse position; when no point was found it is NaN, but m_refAttachedSeries is then null
        /// and the early exit below applies.
        /// </summary>
        internal void CalculatePolarAxisIndicator(IRenderingEngine renderingEngine, PointFloat mousePoint)
        {
            // Turning the indicator off, having no attached series or having no settings all clear
            // the draw data, so Render can never draw stale geometry from an earlier pass.
            if (!m_bShowPolarAxisIndicator || m_dataCursorItems.m_refAttachedSeries == null ||
                m_Configure == null)
            {
                m_ddPolarAxisIndicatorAngle.NullSafeDispose();
                m_ddPolarAxisIndicatorAmplitude.NullSafeDispose();
                m_ddPolarAxisLineAmplitude.NullSafeDispose();
                m_ddPolarAxisLineAngle.NullSafeDispose();
                m_ddPolarAxisIndicatorAngle = null;
                m_ddPolarAxisIndicatorAmplitude = null;
                m_ddPolarAxisLineAmplitude = null;
                m_ddPolarAxisLineAngle = null;
                return;
            }

            // The attached series is either a regular polar series or an intensity grid; each
            // branch takes the polar axis from the series and picks the label color.
            SeriesBasePolar series = m_dataCursorItems.m_refAttachedSeries as SeriesBasePolar;
            IntensityGridSeriesPolar gridSeries = m_dataCursorItems.m_refAttachedSeries as IntensityGridSeriesPolar;
            AxisPolar axisPolar = null;

            if (series != null)
            {
                axisPolar = series.m_axisPolar;
                // Palette colors use the closest point's amplitude (Y), angle (X) or value (Z),
                // matching the style; a style not listed leaves TextColor as it was after the
                // previous call.
                switch (series.m_ColorStyle)
                {
                    case PolarColorStyle.PalettedByAmplitude:
                        {
                            Color getcolor;
                            series.ValueRangePalette.GetColorByValue(m_dataCursorItems.ClosestDataPoint.Y, out getcolor);
                            TextColor = getcolor;
                            break;
                        }
                    case PolarColorStyle.LineStyle:
                        {
                            TextColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(series.LineStyle.Color);
                            break;
                        }
                    case PolarColorStyle.PalettedByAngle:
                        {
                            Color getcolor;
                            series.ValueRangePalette.GetColorByValue(m_dataCursorItems.ClosestDataPoint.X, out getcolor);
                            TextColor = getcolor;
                            break;
                        }
                    case PolarColorStyle.PalettedByValue:
                        {
                            Color getcolor;
                            series.ValueRangePalette.GetColorByValue(m_dataCursorItems.ClosestDataPoint.Z, out getcolor);
                            TextColor = getcolor;
                            break;
                        }
                }
            }

            if (gridSeries != null)
            {
                // For an intensity grid the color always comes from its palette at the point's
                // value Z.
                axisPolar = gridSeries.m_axisPolar;
                Color getcolor;
                gridSeries.m_palette.GetColorByValue(m_dataCursorItems.ClosestDataPoint.Z, out getcolor);
                TextColor = getcolor;
            }

            // Half the largest grid diameter, which is the outer radius of the grid in screen
            // units.
            double radius = axisPolar.m_dGridDiameterMax / 2;
            double dAngle = m_dataCursorItems.ClosestDataPoint.X;
            double dAmplitude = m_dataCursorItems.ClosestDataPoint.Y;

            // The angle text is measured with amxcp; the Size of the rectangle it returns is used
            // as the label size before padding.
            string stAngle = dAngle.ToString("0.00");
            RectangleRD rrectA = m_chart.amxcp(stAngle, GetFont());
            AngleTextSize = rrectA.Size;


            PointPolar ppTemp = axisPolar.CoordToValue((new PointFloat((float)(axisPolar.m_pointCenter.X + radius + 40 + AngleTextSize.Width / 2), axisPolar.m_pointCenter.Y)).ToChartType(), false);

            // Point on the outer ring at the data angle: the ring is the minimum amplitude when
            // the axis is reversed and the maximum otherwise. A NaN result ends the call without
            // rebuilding, so the draw data from the previous call remains.
            PointFloat pfPolarPinPoint = axisPolar.ValueToCoordDouble(dAngle, axisPolar.m_bAmplitudeReversed ? axisPolar.m_dMinAmplitude : axisPolar.m_dMaxAmplitude, false).ToPointFloatRD();
            if (pfPolarPinPoint.IsNaN)
                return;
            double dAngleSpan = (dAngle + axisPolar.AngularAxisRenderedAngle) % 360;
            // Each call sets the axis flag m_bDiamAxisLineVisible to true.
            axisPolar.m_bDiamAxisLineVisible = true;
            PointPolar pp11 = new PointPolar(dAngle, ppTemp.Amplitude);
            PointPolar pp12 = new PointPolar(dAngle, axisPolar.m_bAmplitudeReversed ? axisPolar.m_dMinAmplitude : axisPolar.m_dMaxAmplitude);
            this.pfAngleTextLocation = axisPolar.ValueToCoord(pp11, false).ToPointFloatRD();
            // Same outer-ring point as pfPolarPinPoint, in single precision; it is the tip of the
            // arrow triangle built below.
            PointFloat pfDir0Location = axisPolar.ValueToCoord(pp12, false).ToPointFloatRD();
            PointPolar ppTemp2 = new PointPolar(0, m_dataCursorItems.ClosestDataPoint.Y);
            PointFloat pfAmplitudeLocation = axisPolar.ValueToCoord(ppTemp2, false).ToPointFloatRD();
            // Screen angle of the data angle in degrees, adding the rendered start angle; a
            // reversed axis mirrors it first. Example with rendered angle 0: 30 gives 30, and
            // reversed 30 gives (360 - 30) % 360 = 330.
            this.Anglecorrected = axisPolar.m_bReversed ? (360 - dAngle + (axisPolar.m_dAngularAxisRenderedAngleRad * 180 / Math.PI)) % 360 : (dAngle + (axisPolar.m_dAngularAxisRenderedAngleRad * 180 / Math.PI)) % 360;
            // Labels between 90 and 270 degrees are turned by 180 so the text is not upside down.
            // Example: Anglecorrected 120 draws at -60, while 30 draws at 30. Anglecorrected
            // itself stays unflipped for the box and the arrow.
            AngleText = new BatchTextDrawItem(this, null, stAngle, pfAngleTextLocation, GetFont(), m_Configure.m_bAngleLabelDynamicColor ? TextColor : m_Configure.m_AngleLabelForeground, Alignment.Center, Alignment.Center, Anglecorrected <= 270 && Anglecorrected % 360 >= 90 ? Anglecorrected - 180 : Anglecorrected, ref rrectA);
            // Padding of 10 by 4 is added after the label is created, so it only affects the box
            // drawn in Render and the arrow geometry.
            AngleTextSize.Width += 10;
            AngleTextSize.Height += 4;

            // C# % keeps the sign, so a rendered amplitude axis angle of 0 gives -90, and -30
            // gives -120.
            this.AmplitudeCorrected = (axisPolar.AmplitudeAxisRenderedAngle - 90) % 360;

            // The amplitude label sits on the amplitude axis at the data amplitude, so it moves
            // along that axis as the cursor moves.
            PointPolar ppTemp3 = new PointPolar(axisPolar.AmplitudeAxisAngle, dAmplitude);

            pfAmplitudeTextLocation = axisPolar.ValueToCoord(ppTemp3, false).ToPointFloatRD();
            string stAmplitude = dAmplitude.ToString("0.00");
            RectangleRD rrectB = m_chart.amxcp(stAmplitude, GetFont());
            AmplitudeTextSize = rrectB.Size;
            // Negative rendered angles are moved into 0..360; angles from 180 to 360 flip the text
            // by 180 degrees. Example: rendered -30 becomes 330, so the text is drawn at -120 -
            // 180 = -300, while rendered 0 keeps -90.
            double dRotationAmplitude = axisPolar.AmplitudeAxisRenderedAngle < 0 ? axisPolar.AmplitudeAxisRenderedAngle + 360 : axisPolar.AmplitudeAxisRenderedAngle;
            AmplitudeText = new BatchTextDrawItem(this, null, stAmplitude, pfAmplitudeTextLocation, GetFont(), m_Configure.m_bAmplitudeLabelDynamicColor ? TextColor : m_Configure.m_AmplitudeLabelForeground, Alignment.Center, Alignment.Center, dRotationAmplitude <= 360 && dRotationAmplitude >= 180 ? AmplitudeCorrected - 180 : AmplitudeCorrected, ref rrectB);
            AmplitudeTextSize.Width += 10;
            AmplitudeTextSize.Height += 4;
            // Add 2 px margin...
            SizeFloat sf1 = AngleTextSize;
            // sf1 and sf2 are larger copies used only for the arrow geometry; the stored sizes
            // used by Render stay unchanged.
            sf1.Width += 4;
            sf1.Height += 4;
            SizeFloat sf2 = AmplitudeTextSize;
            sf2.Width += 4;
            sf2.Height += 4;

            // Arrow for angle indicator box
            Vector2[] pfCorners = RotateRectangle(sf1, Anglecorrected, pfAngleTextLocation);

            // Triangle from corners 0 and 3 of the rotated angle box, the edge at local x =
            // -width/2, to the outer-ring point, filled with the angle border color so the box
            // points at the ring.
            renderingEngine.MakeTriangleDrawData(ref m_ddPolarAxisIndicatorAngle, new PointFloat[] { new PointFloat() { X = pfCorners[0].X, Y = pfCorners[0].Y }, new PointFloat() { X = pfCorners[3].X, Y = pfCorners[3].Y }, new PointFloat() { X = pfDir0Location.X, Y = pfDir0Location.Y }, }, m_Configure.m_AngleBorderColor, true);

            // Draw amplitude axis line
            double r = CalculateChordLength(axisPolar.m_pointCenter, mousePoint);
            PointFloat[] pPatternED = null;
            RectangleRD rrectEllipticSectorNull = default;
            // A full arc from 0 to 2π around the centre draws the amplitude line as a whole circle
            // in the configured line style.
            renderingEngine.MakeArcSectorDrawData(
                    axisPolar.m_pointCenter, 0.0f, 2 * Math.PI, 0, 0, r + 0.5, m_Configure.m_AmplitudeLineStyle.m_color, m_Configure.m_AmplitudeLineStyle.m_color, m_Configure.m_AmplitudeLineStyle.m_dWidth, false, (LinePattern)m_Configure.m_AmplitudeLineStyle.m_enumPattern, m_Configure.m_AmplitudeLineStyle.m_iPatternScale, ref pPatternED, ref rrectEllipticSectorNull, ref m_ddPolarAxisLineAmplitude);

            // Draw angle axis line
            renderingEngine.MakeLineDrawData(
                    LineDrawDataType.Undefined, ref m_ddPolarAxisLineAngle, new PointFloat[] { new PointFloat(mousePoint.X, mousePoint.Y), pfPolarPinPoint, }, true, (float)m_Configure.m_AngleLineStyle.m_dWidth, (LinePattern)m_Configure.m_AngleLineStyle.m_enumPattern, m_Configure.m_AngleLineStyle.m_iPatternScale, (LineAntialias)m_Configure.m_AngleLineStyle.m_enumAntiAliasing, m_Configure.m_AngleLineStyle.m_iColor, LineJointMitering.Mitered, false, false);
        }


        /// <summary>
        /// Returns the screen position of the closest point, or (NaN, NaN) when no tracking series
        /// has a point; it also refreshes the result table, the tracking point and the polar
        /// indicator.
        /// </summary>
        internal override PointFloat TrackPosition(IRenderingEngine renderingEngine, PointFloat mousePoint, bool sendPulse)
        {
            // The items can be null after UpdateTrackingState(true), so they are recreated here.
            if (m_dataCursorItems == null)
            {
                m_dataCursorItems = new DataCursorItemsPolar();
            }
            IList<IDataCursor<PointDouble3D>> cursorSeries = new List<IDataCursor<PointDouble3D>>();

            // Only series that implement IDataCursor<PointDouble3D> and have cursor tracking
            // enabled take part in the search.
            List<RoundItemBase> seriesList = m_chart.ViewPolar.GetAllSeries();
            // Results are cleared on every call, so the table only ever holds rows for the current
            // closest point.
            m_results.ClearEntries();
            foreach (RoundItemBase serie in seriesList)
            {
                IDataCursor<PointDouble3D> iSerie = serie as IDataCursor<PointDouble3D>;
                if (iSerie != null &&
                    serie.m_bEnableCursorTracking)
                {
                    cursorSeries.Add(iSerie);
                }
            }
            // Find the closest data point.
            float r = float.MaxValue;
            PointFloat location2 = new PointFloat(float.NaN, float.NaN);
            // Clear temporary closest item reference.
            m_dataCursorItems.m_refAttachedSeries = null;
            PointDouble3D closestPoint = new PointDouble3D(Double.NaN, Double.NaN, Double.NaN);
            IList<IDataCursor<PointDouble3D>> seriesPointsCombined = new List<IDataCursor<PointDouble3D>>();
            seriesPointsCombined.Clear();
            foreach (IDataCursor<PointDouble3D> series in cursorSeries)
            {
                // The radius returned here is overwritten below by the relative distance, so only
                // nearestScreenPoint and pd are used.
                PointDouble3D pd = series.findNearestSourcePoint(mousePoint.ToChartType(), this, out ElvaRo.WPF.ChartingMVVM.PointFloat nearestScreenPointChart, out float radius);
                PointFloat nearestScreenPoint = nearestScreenPointChart.ToRenderType();
                if (!nearestScreenPoint.IsNaN)
                {
                    float valueAtPoint = float.NaN;
                    // For a regular polar series pd.Z is used as an index into Points to read the
                    // point's value; for an intensity grid it is the value itself. NaN or -1 means
                    // no value, and Z then keeps what it held before.
                    if (!double.IsNaN(pd.Z) && pd.Z != -1)
                    {
                        SeriesBasePolar series2 = series as SeriesBasePolar;
                        if (series2 != null)
                        {
                            valueAtPoint = (float)series2.Points[(int)pd.Z].Value;
                        }
                        else if (series is IntensityGridSeriesPolar)
                        {
                            valueAtPoint = (float)pd.Z;
                        }
                    }
                    radius = MathRoutines.RelativeDistanceOfPoints(nearestScreenPoint, mousePoint);
                    // Equal distances merge series; a strictly smaller distance replaces the
                    // result.
                    if (radius <= r)
                    {
                        if (radius == r)
                        {
                            // Overlap!
                            if (pd.X == closestPoint.X && pd.Y == closestPoint.Y)
                            {
                                seriesPointsCombined.Add(series);
                                r = radius;
                                location2 = nearestScreenPoint;
                                m_dataCursorItems.ClosestDataPoint.X = pd.X;
                                m_dataCursorItems.ClosestDataPoint.Y = pd.Y;
                                if (!float.IsNaN(valueAtPoint))
                                {
                                    m_dataCursorItems.ClosestDataPoint.Z = valueAtPoint;
                                }
                                m_dataCursorItems.ClosestDataPoint.Tag = pd.Tag;
                                m_dataCursorItems.m_refAttachedSeries = (ChartNode)series;
                            }
                            else
                            {
                                double delta1 = pd.X - closestPoint.X;
                                double delta2 = pd.Y - closestPoint.Y;
                                if (delta1 < 0)
                                {
                                    delta1 = -delta1;
                                }
                                if (delta2 < 0)
                                {
                                    delta2 = -delta2;
                                }
                                // Both absolute differences must be below 1e-6 for the points to
                                // count as the same. Example: differences 1e-7 and 0 give logs -7
                                // and -Infinity, which pass; 1e-5 gives -5 and fails.
                                delta1 = Math.Log10(delta1);
                                delta2 = Math.Log10(delta2);
                                if (delta1 < -6 && delta2 < -6)
                                {
                                    seriesPointsCombined.Add(series);
                                    r = radius;
                                    location2 = nearestScreenPoint;
                                    m_dataCursorItems.ClosestDataPoint.X = pd.X;
                                    m_dataCursorItems.ClosestDataPoint.Y = pd.Y;
                                    if (!float.IsNaN(valueAtPoint))
                                    {
                                        m_dataCursorItems.ClosestDataPoint.Z = valueAtPoint;
                                    }
                                    m_dataCursorItems.ClosestDataPoint.Tag = pd.Tag;
                                    m_dataCursorItems.m_refAttachedSeries = (ChartNode)series;
                                }
                            }
                        }
                        else
                        {
                            // A strictly closer point drops every earlier merged series and
                            // becomes the new reference for later tie checks.
                            seriesPointsCombined.Clear();
                            location2 = nearestScreenPoint;
                            r = radius;
                            closestPoint = pd;
                            seriesPointsCombined.Add(series);
                            m_dataCursorItems.ClosestDataPoint.X = closestPoint.X;
                            m_dataCursorItems.ClosestDataPoint.Y = closestPoint.Y;
                            if (!float.IsNaN(valueAtPoint))
                            {
                                m_dataCursorItems.ClosestDataPoint.Z = valueAtPoint;
                            }
                            m_dataCursorItems.ClosestDataPoint.Tag = pd.Tag;
                            m_dataCursorItems.m_refAttachedSeries = (ChartNode)series;
                        }
                    }
                }
            }
            // Update all series that belong to closest point.
            foreach (IDataCursor<PointDouble3D> series in seriesPointsCombined)
            {
                RoundItemBase roundSeries = series as RoundItemBase;
                if (roundSeries != null)
                {
                    AnalyzeClosestCoupling(roundSeries as SeriesBasePolar);
                }
            }

            // Update results and tracking point.
            if (!float.IsNaN(location2.X))
            {
                if (m_bShowTrackingPoint)
                {
                    PrepareTrackingPoint(renderingEngine, location2);
                }
                PrepareResultTable(renderingEngine, location2);
            }
            // Called even when nothing was found, so its early exit can clear the old indicator.
            CalculatePolarAxisIndicator(renderingEngine, location2);
            return location2;
        }


        /// <summary>
        /// Analyzes if given point of other series is closer to current position than existing result.
        /// </summary>
        /// <param name="series"></param>
        private void AnalyzeClosestCoupling(SeriesBasePolar series)
        {
            // No rows are added while the result table is hidden.
            if (series == null || !m_bShowResultTable)
            {
                return;
            }
            List<string> stVoltages = new List<string>();
            string sSerieName = series.m_title.Text;
            PointLineSeriesPolar pointLineSeries = series as PointLineSeriesPolar;
            // A point-line series with both its points and its line hidden gets no rows; any other
            // series always gets rows.
            bool uiBool = true;
            if (pointLineSeries != null)
            {
                uiBool = pointLineSeries.m_bPointsVisible || pointLineSeries.m_bLineVisible;
            }
            if (uiBool)
            {
                // Angle Data
                stVoltages.Clear();
                // The same list is cleared and refilled before each of the three rows: angle X,
                // amplitude Y and value Z of the closest point.
                stVoltages.Add(m_dataCursorItems.ClosestDataPoint.X.ToString());
                AddResultRow(series, sSerieName, "Angle", stVoltages);
                // Amplitude
                stVoltages.Clear();
                stVoltages.Add(m_dataCursorItems.ClosestDataPoint.Y.ToString());
                AddResultRow(series, sSerieName, "Amplitude", stVoltages);
                // Value
                stVoltages.Clear();
                stVoltages.Add(m_dataCursorItems.ClosestDataPoint.Z.ToString());
                AddResultRow(series, sSerieName, "Value", stVoltages);
            }
        }

        /// <summary>
        /// Plain Euclidean distance between the two points. Example: centre (100, 100) and point
        /// (103, 104) give sqrt(9 + 16) = 5.
        /// </summary>
        internal double CalculateChordLength(PointFloat center, PointFloat mousePosition)
        {
            double dDifferenceLayerX = Math.Abs(center.X - mousePosition.X);
            double dDifferenceLayerY = Math.Abs(center.Y - mousePosition.Y);
            return Math.Sqrt((dDifferenceLayerX * dDifferenceLayerX) + (dDifferenceLayerY * dDifferenceLayerY));
        }

        /// <summary>
        /// Returns the four corners of a size-by-size box centred on center and turned by angle
        /// degrees, in the order (-w/2, -h/2), (w/2, -h/2), (w/2, h/2), (-w/2, h/2) before
        /// rotation. Example: 20 by 10 at angle 0 around (50, 50) gives (40, 45), (60, 45), (60,
        /// 55), (40, 55).
        /// </summary>
        internal Vector2[] RotateRectangle(SizeFloat size, double angle, ElvaRo.RenderingDefinitions.PointFloat center)
        {
            float width = size.Width;
            float height = size.Height;
            // Degrees to radians, as Matrix.RotationZ expects radians.
            float rotACWrad = (float)(0.017453292519943295769236907684886 * angle);

            Vector2 rotationCenter = new Vector2(center.X, center.Y);

            Vector2[] corners = new Vector2[4];
            corners[0].X = -0.5f * width;
            corners[0].Y = -0.5f * height;
            corners[1].X = 0.5f * width;
            corners[1].Y = -0.5f * height;
            corners[2].X = 0.5f * width;
            corners[2].Y = 0.5f * height;
            corners[3].X = -0.5f * width;
            corners[3].Y = 0.5f * height;

            // Rotating by minus the angle and then translating gives corners around center,
            // matching the screen-space rotation of the label.
            Matrix mat = Matrix.RotationZ(-rotACWrad) * Matrix.Translation(rotationCenter.X, rotationCenter.Y, 0);

            // Transforms the array in place, so the input corners become the output.
            Vector2.TransformCoordinate(corners, ref mat, corners);

            return corners;
        }
        #endregion

        #region Painter

        /// <summary>
        /// Regular polar series use their line color; any other node, such as an intensity grid,
        /// falls back to the amplitude border color.
        /// </summary>
        internal override ColorRD GetIndicatorColor(ChartNode series)
        {
            if (series is SeriesBasePolar)
            {
                return ((series as SeriesBasePolar).m_lineStyle.m_color);
            }
            return m_Configure.m_AmplitudeBorderColor;
        }

        /// <summary>
        /// Round items use their title color; other nodes fall back to the angle border color.
        /// </summary>
        internal override ColorRD GetTitleColor(ChartNode series)
        {
            if (series is RoundItemBase)
            {
                return ((series as RoundItemBase).m_title.m_color);
            }
            return m_Configure.m_AngleBorderColor;
        }



        /// <summary>
        /// Draws what the last CalculatePolarAxisIndicator stored, after the base cursor content,
        /// so the indicator lies on top of it.
        /// </summary>
        internal override void Render(IRenderingEngine renderingEngine)
        {
            base.Render(renderingEngine);
            if (m_bShowPolarAxisIndicator && m_dataCursorItems.m_refAttachedSeries != null)
            {
                ColorRD angleBackgroundColor;
                if (m_Configure.m_bAngleLabelDynamicColor)
                {
                    // Dynamic backgrounds use TextColor at alpha 100 of 255, a see-through version
                    // of the label color.
                    angleBackgroundColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(Color.FromArgb(100, TextColor.R, TextColor.G, TextColor.B));
                }
                else
                {
                    angleBackgroundColor = m_Configure.m_AngleLabelBackground;
                }
                ColorRD amplitudeBackgroundColor;
                if (m_Configure.m_bAmplitudeLabelDynamicColor)
                {
                    amplitudeBackgroundColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(Color.FromArgb(100, TextColor.R, TextColor.G, TextColor.B));
                }
                else
                {
                    amplitudeBackgroundColor = m_Configure.m_AmplitudeLabelBackground;
                }
                // Axis indicators
                if (ShowHaircrossLines)
                {
                    if (m_Configure.m_bAmplitudeLineVisible)
                    {
                        renderingEngine.DrawWithDrawData(m_ddPolarAxisLineAmplitude);
                    }

                    if (m_Configure.m_bAngleLineVisible)
                    {
                        renderingEngine.DrawWithDrawData(m_ddPolarAxisLineAngle);
                    }
                }
                if (ShowLabels)
                {
                    if (m_Configure.m_bAngleLabelVisible)
                    {
                        // The box is turned by the unflipped Anglecorrected and centred on the
                        // label location, while the text uses the flipped rotation, so an
                        // upside-down box still holds readable text.
                        renderingEngine.DrawRotatedRectBordered(
                                new PointFloat() { X = 0.5f, Y = 0.5f }, pfAngleTextLocation, AngleTextSize, angleBackgroundColor, angleBackgroundColor, Direction.Horizontal, Anglecorrected, BorderType.Outer, 2, m_Configure.m_AngleBorderColor, m_Configure.m_AngleBorderColor);
                        if (AngleText != null)
                        {
                            renderingEngine.DrawRotatedString(AngleText);
                        }
                        // The arrow is drawn after the box and text.
                        renderingEngine.DrawWithDrawData(m_ddPolarAxisIndicatorAngle);
                    }
                    if (m_Configure.m_bAmplitudeLabelVisible)
                    {
                        // Same bordered box for the amplitude label, turned by AmplitudeCorrected.
                        renderingEngine.DrawRotatedRectBordered(
                                new PointFloat() { X = 0.5f, Y = 0.5f }, pfAmplitudeTextLocation, AmplitudeTextSize, amplitudeBackgroundColor, amplitudeBackgroundColor, Direction.Horizontal, AmplitudeCorrected, BorderType.Outer, 2, m_Configure.m_AmplitudeBorderColor, m_Configure.m_AmplitudeBorderColor);
                        renderingEngine.DrawRotatedString(AmplitudeText);
                    }
                }
            }
        }
        #endregion

        #region Clean up

        /// <summary>
        /// Draw data is only disposed when disposing is true, but the fields are set to null in
        /// both cases before the base cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Dispose "Dispose()"-capable dd objects.
                if (m_ddPolarAxisIndicatorAngle != null)
                {
                    m_ddPolarAxisIndicatorAngle.Dispose();
                }
                if (m_ddPolarAxisIndicatorAmplitude != null)
                {
                    m_ddPolarAxisIndicatorAmplitude.Dispose();
                }
                if (m_ddPolarAxisLineAmplitude != null)
                {
                    m_ddPolarAxisLineAmplitude.Dispose();
                }
                if (m_ddPolarAxisLineAngle != null)
                {
                    m_ddPolarAxisLineAngle.Dispose();
                }
            }
            m_ddPolarAxisIndicatorAngle = null;
            m_ddPolarAxisIndicatorAmplitude = null;
            m_ddPolarAxisLineAmplitude = null;
            m_ddPolarAxisLineAngle = null;
            // Dispose base class too.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns an empty string, so this cursor shows as blank wherever it is turned into text.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
        #endregion

        /// <summary>
        /// Angle, amplitude, value and tag of the point found by the last TrackPosition call;
        /// before any pass they are whatever DataCursorItemsPolar starts with.
        /// </summary>
        public PointDouble3D GetAngleAndAmplitude()
        {
            return new PointDouble3D(m_dataCursorItems.ClosestDataPoint.X, m_dataCursorItems.ClosestDataPoint.Y, m_dataCursorItems.ClosestDataPoint.Z, m_dataCursorItems.ClosestDataPoint.Tag);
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
        public static readonly DependencyProperty ShowPolarAxisIndicatorProperty = ChartNode.RegisterDependencyProperty<bool, DataCursor>(("ShowPolarAxisIndicator"), false, new PropertyChangedCallback(ShowPolarAxisIndicatorChanged), null, null);

        /// <summary>
        /// The chart is invalidated only when UpdateValue reports a change to the field.
        /// </summary>
        internal static void ShowPolarAxisIndicatorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            DataCursorPolar cursor = (DataCursorPolar)sender;
            if (ChartNode.UpdateValue(ref cursor.m_bShowPolarAxisIndicator, (bool)e.NewValue))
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
        public static readonly DependencyProperty ConfigureProperty = ChartNode.RegisterDependencyProperty<ConfigurePolar, DataCursorPolar>(("Configure"), null, new PropertyChangedCallback(ConfigureChanged), null, null);

        /// <summary>
        /// Values are compared by reference; a new ConfigurePolar replaces the field and redraws
        /// the chart, and null turns off the indicator in CalculatePolarAxisIndicator.
        /// </summary>
        internal static void ConfigureChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var cursor = (DataCursorPolar)sender;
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
        public static readonly DependencyProperty TrackingPointStyleProperty = ChartNode.RegisterDependencyProperty<PointShapeStyle, DataCursorPolar>(("TrackingPointStyle"), null, new PropertyChangedCallback(DataCursor.OnTrackingPointStyleChanged), null, null);

        #endregion

        #endregion
    }
}
