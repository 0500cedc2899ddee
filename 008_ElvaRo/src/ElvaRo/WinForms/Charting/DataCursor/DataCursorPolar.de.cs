/*
 * Finds the chart value closest to the mouse pointer in a polar view, records it, and builds and
 * draws an angle and amplitude indicator for it. GetNearestPointRD asks each round item that has
 * cursor tracking enabled for its nearest point, keeps the closest one, and collects the items
 * that hit the same value. It then fills the result table and calls UpdatePolarAxisIndicator. That
 * method turns the chosen angle and amplitude into engine draw data and label items stored in
 * fields, which the drawing pass yweed renders later. The shared state is m_target, which holds
 * the chosen chart node and its angle, amplitude, value and tag, so the nearest point search has
 * to run before the indicator is built or drawn.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common.InternalEnums;
namespace ElvaRo.WinForms.Charting.DataCursor
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using ElvaRo.RenderingEngine;
    using ElvaRo.WinForms.Charting.Axes;
    using ElvaRo.WinForms.Charting.SeriesPolar;
    using RD = ElvaRo.RenderingDefinitions;

    /// <summary>
    /// DataCursor shows information about the closest data value to the mouse cursor.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Serializable]
    [Description("DataCursor shows information about the closest data value to the mouse cursor.")]
    public class DataCursorPolar : DataCursor
    {
        /// <summary>
        /// Holds the current hit: dnoel is the chart node whose point was chosen, or null when
        /// there is none, and dnofa carries the angle in X, the amplitude in Y, the value in Z and
        /// the tag. It is not serialized; GetNearestPointRD creates a new one whenever it is null,
        /// for example after yweea has cleared it.
        /// </summary>
        [NonSerialized]
        internal gtaze m_target;

        /// <summary>
        /// Serialized switch, true by default, that controls both building the indicator in
        /// UpdatePolarAxisIndicator and drawing it in yweed.
        /// </summary>
        internal bool m_bShowPolarAxisIndicator;

        /// <summary>
        /// Triangle that joins the angle label box to the point on the outer grid ring at the hit
        /// angle; it is built in UpdatePolarAxisIndicator and drawn in yweed.
        /// </summary>
        [NonSerialized]
        private DrawData m_angleLabelConnector;

        [NonSerialized]
        private DrawData m_amplitudeLabelConnector;

        /// <summary>
        /// Line from the tracking point out to the outer grid ring at the same angle.
        /// </summary>
        [NonSerialized]
        private DrawData m_angleLine;

        /// <summary>
        /// Full circle around the axis draw center that passes through the tracking point, marking
        /// the hit amplitude.
        /// </summary>
        [NonSerialized]
        private DrawData m_amplitudeCircle;

        /// <summary>
        /// Rotated text items rebuilt on every indicator update and drawn by yweed on top of their
        /// label boxes.
        /// </summary>
        [NonSerialized]
        internal BatchTextDrawItem m_angleLabel;

        [NonSerialized]
        internal BatchTextDrawItem m_amplitudeLabel;

        /// <summary>
        /// Centers of the label boxes in screen coordinates; the text, the boxes and the connector
        /// triangle are all placed from these.
        /// </summary>
        [NonSerialized]
        private RD.PointFloat m_amplitudeLabelPosition;

        [NonSerialized]
        private RD.PointFloat m_angleLabelPosition;

        /// <summary>
        /// Box rotation in degrees; the text may be drawn at this angle minus 180 so it reads
        /// upright, while the box keeps this angle.
        /// </summary>
        [NonSerialized]
        private double m_angleLabelRotation;

        [NonSerialized]
        private double m_amplitudeLabelRotation;

        /// <summary>
        /// Measured text size plus 10 pixels of width and 4 of height; yweed uses it as the size of
        /// the bordered box.
        /// </summary>
        [NonSerialized]
        private RD.SizeFloat m_angleLabelSize;

        [NonSerialized]
        private RD.SizeFloat m_amplitudeLabelSize;

        /// <summary>
        /// Color of the hit item at the hit value, taken from GetSeriesColor; it is used for label
        /// text and, with alpha 100, for the label backgrounds.
        /// </summary>
        [NonSerialized]
        private RD.ColorRD m_seriesColor;

        /// <summary>
        /// Label and line style settings, serialized with the cursor and disposed by yweea and
        /// Dispose; when it is null, UpdatePolarAxisIndicator builds no indicator.
        /// </summary>
        internal ElvaRo.WinForms.Charting.DataCursor.ConfigurePolar m_Configure;

        internal SharedFont GetLabelTextStyle()
        {
            // Combines the family and size of the mapped label font with the bold and italic flags
            // of the configured label font, and returns a new object on each call.
            return new SharedFont(m_nMappedLabelFont.Family, m_nMappedLabelFont.Size, m_labelFont.Bold, m_labelFont.Italic);
        }

        /// <summary> 
        /// Constructor.
        /// </summary>
        public DataCursorPolar()
            : this(null)
        {

        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public DataCursorPolar(ElvaRo.WinForms.Charting.IChartNode owner)
               : base(owner)
        {
            this.Initialize();
        }

        /// <summary>
        /// Sets the defaults shared by both constructors: an empty target, the indicator shown, a
        /// configuration bound to this cursor, and the result table hidden, so AddResultTableRows
        /// adds nothing until the table is turned on.
        /// </summary>
        private void Initialize()
        {
            this.m_target = new gtaze();

            this.m_bShowPolarAxisIndicator = true;

            this.m_Configure = new ConfigurePolar(this);

            this.m_bShowResultTable = false;

            this.InitializeHandlers();
        }

        internal override bool ChangeParentChartNode(IChartNodeInt mode)
        {
            // Re-parents the base first, then the results, the configuration and the tracking
            // point style; each result is ORed into modified, so the method returns true if any
            // one of them reports a change.
            bool modified = base.ChangeParentChartNode(mode);
            if (this.m_results != null)
                modified |= this.m_results.ChangeParentChartNode(this);

            if (this.m_Configure != null)
                modified |= this.m_Configure.ChangeParentChartNode(this);

            if (this.m_trackingPointStyle != null)
                modified |= this.m_trackingPointStyle.ChangeParentChartNode(this);

            return modified;

        }

        private void InitializeHandlers()
        {

        }

        /// <summary>
        /// Acts only when the graphics renderer is being disposed: it releases the target and the
        /// configuration and nulls both fields. After that, GetNearestPointRD makes a new target,
        /// but with m_Configure null the indicator update takes its early exit.
        /// </summary>
        internal override void yweea(bool bGraphicsRendererDisposing)
        {
            if (bGraphicsRendererDisposing)
            {
                if (this.m_target != null)
                    this.m_target.sqkmk();

                if (this.m_Configure != null)
                    this.m_Configure.Dispose();

                this.m_Configure = null;
                this.m_target = null;
            }

        }

        /// <summary>
        /// The base runs first. Only for EngineChanged are the engine draw data objects disposed
        /// and nulled, so the next indicator update passes null fields by ref to the current
        /// engine's Make calls. The label text items are kept.
        /// </summary>
        internal override void FreeDrawData(FreeDrawDataReason renderingPhase)
        {

            base.FreeDrawData(renderingPhase);

            if (renderingPhase == FreeDrawDataReason.EngineChanged)
            {
                ChartExtensions.SafeDispose(this.m_angleLabelConnector);
                ChartExtensions.SafeDispose(this.m_amplitudeLabelConnector);
                ChartExtensions.SafeDispose(this.m_amplitudeCircle);
                ChartExtensions.SafeDispose(this.m_angleLine);
                this.m_angleLabelConnector = null;
                this.m_amplitudeLabelConnector = null;
                this.m_amplitudeCircle = null;
                this.m_angleLine = null;
            }

        }

        /// <summary>
        /// Calculates the coordinates of the components of the polar axis indicator.
        /// </summary>
       internal void UpdatePolarAxisIndicator(IRenderingEngine engine, RD.PointFloat coord)
        {
            // With no hit node (including the NaN point passed when the search found nothing),
            // with the indicator switched off, or with no configuration, the indicator draw data
            // is disposed and nulled and nothing else is updated.
            if (!this.m_bShowPolarAxisIndicator || this.m_target.dnoel == null || this.m_Configure == null)
            {
                ChartExtensions.SafeDispose(this.m_angleLabelConnector);
                ChartExtensions.SafeDispose(this.m_amplitudeLabelConnector);
                ChartExtensions.SafeDispose(this.m_amplitudeCircle);
                ChartExtensions.SafeDispose(this.m_angleLine);
                this.m_angleLabelConnector = null;
                this.m_amplitudeLabelConnector = null;
                this.m_amplitudeCircle = null;
                this.m_angleLine = null;
                return;
            }
            // Only these two item kinds supply the polar axis and the color; the hit node is cast
            // to both types and whichever cast succeeds is used.
            SeriesBasePolar seriesBasePolar = this.m_target.dnoel as SeriesBasePolar;
            IntensityGridSeriesPolar intensityGridSeriesPolar = this.m_target.dnoel as IntensityGridSeriesPolar;

            AxisPolar polarAxis = null;

            // axis && color
            if (seriesBasePolar != null)
            {
                polarAxis = seriesBasePolar.m_axisPolar;

                this.m_seriesColor = this.GetSeriesColor(seriesBasePolar);

            }
            else if (intensityGridSeriesPolar != null)
            {

                polarAxis = intensityGridSeriesPolar.m_axisPolar;

                this.m_seriesColor = this.GetSeriesColor(intensityGridSeriesPolar);
            }

            // dimensions
            double polarAxisRadius = polarAxis.m_dGridDiameterMax / 2.0d;
            // Angle and amplitude of the hit exactly as GetNearestPointRD stored them in the
            // target.
            double angle = this.m_target.dnofa.X;
            double ampl = this.m_target.dnofa.Y;


            // Formatted with the string from gtbbp.ljpln(34940); the amplitude label below uses
            // the same format.
            string sAngle = angle.ToString(gtbbp.ljpln(34940));

            var labelSize = this.m_Chart.lmtgt(sAngle, this.GetLabelTextStyle());
            this.m_angleLabelSize = labelSize.Size;

            // Converts a screen point back to polar values. The point lies 40 pixels plus half the
            // label width beyond the grid ring, to the right of the draw center. Its amplitude is
            // then reused at the hit angle so the angle label sits outside the ring. Example: a
            // grid diameter of 400 and a label width of 60 put the point 200 + 40 + 30 = 270
            // pixels from the center.
            PointPolar pPt = polarAxis.CoordToValue(new PointFloat((float)(polarAxis.m_drawCenter.X + polarAxisRadius + 40d + this.m_angleLabelSize.Width / 2f), polarAxis.m_drawCenter.Y), false);


            // Screen point on the outer ring at the hit angle, using the maximum amplitude, or the
            // minimum when amplitudes are reversed. A NaN result ends the update early, so the
            // draw data built by the previous update is left in place.
            var zeroCoord = ChartExtensions.PointToPointRD(polarAxis.ValueToCoordDouble(angle, (polarAxis.m_bAmplitudeReversed ? polarAxis.m_dMinAmplitude : polarAxis.m_dMaxAmplitude), false));

            if (zeroCoord.IsNaN)
                return;

            // add angle label on axis
            polarAxis.m_bDiamAxisLineVisible = true;


            PointPolar opposite = new PointPolar(angle, pPt.Amplitude, null);
            // Same ring point as zeroCoord; its screen position becomes the tip of the connector
            // triangle.
            PointPolar originPt = new PointPolar(angle, polarAxis.m_bAmplitudeReversed ? polarAxis.m_dMinAmplitude : polarAxis.m_dMaxAmplitude, null);


            this.m_angleLabelPosition = ChartExtensions.PointToPointRD(polarAxis.ValueToCoord(opposite, false));

            RD.PointFloat originCoord = ChartExtensions.PointToPointRD(polarAxis.ValueToCoord(originPt, false));


            // Adds the axis rendered angle, converted from radians to degrees, to the hit angle,
            // and mirrors the hit angle when the angular axis is reversed. Example: angle 30 with
            // a rendered angle of 0 gives 30, or 330 when reversed. The C# % operator keeps the
            // sign, so a negative sum stays negative.
            this.m_angleLabelRotation = (polarAxis.m_bReversed ?
                                    (360.0d - angle + polarAxis.m_dAngularAxisRenderedAngleRad * 180.0d / Math.PI) % 360.0d :
                                    (angle + polarAxis.m_dAngularAxisRenderedAngleRad * 180.0d / Math.PI) % 360.0d);


            // Text between 90 and 270 degrees is turned by 180 so it is not drawn upside down; a
            // rotation of 120 draws the text at -60 while its box stays at 120. The text color is
            // the series color or the configured foreground.
            this.m_angleLabel = new BatchTextDrawItem(this, null,
                                 sAngle, this.m_angleLabelPosition, this.GetLabelTextStyle(),
                                 this.m_Configure.m_bAngleLabelUseSeriesColor ? this.m_seriesColor : this.m_Configure.m_AngleLabelForeground,
                                 ElvaRo.RenderingDefinitions.Alignment.Center, ElvaRo.RenderingDefinitions.Alignment.Center,
                                 (this.m_angleLabelRotation <= 270 && this.m_angleLabelRotation % 360.0d >= 90) ? this.m_angleLabelRotation - 180 : this.m_angleLabelRotation, ref labelSize
                             );


            // Pads the measured text size into the box that yweed draws around the angle text.
            this.m_angleLabelSize.Width += 10;
            this.m_angleLabelSize.Height += 4;

            // add amplitude label on axis
            this.m_amplitudeLabelRotation = (polarAxis.AmplitudeAxisRenderedAngle - 90.0d) % 360.0d;

            // The amplitude label sits on the amplitude axis at the hit amplitude, so it slides
            // along that axis as the amplitude changes; its box rotation is the rendered axis
            // angle minus 90.
            PointPolar amplAxisPt = new PointPolar(polarAxis.AmplitudeAxisAngle, ampl, null);
            this.m_amplitudeLabelPosition = ChartExtensions.PointToPointRD(polarAxis.ValueToCoord(amplAxisPt, false));




            string strAmpl = ampl.ToString(gtbbp.ljpln(34940));

            var amplLabelSize = this.m_Chart.lmtgt(strAmpl, this.GetLabelTextStyle());
            this.m_amplitudeLabelSize = amplLabelSize.Size;


            // Moves a negative rendered axis angle into the positive range for the flip test
            // below; for example, -30 becomes 330.
            double amplAngle = polarAxis.AmplitudeAxisRenderedAngle < 0.0d ? polarAxis.AmplitudeAxisRenderedAngle + 360.0d : polarAxis.AmplitudeAxisRenderedAngle;



            // Text is turned by 180 when the normalized axis angle is between 180 and 360.
            // Example: a rendered angle of -30 gives a box rotation of -120 % 360 = -120 and a
            // text rotation of -300.
            this.m_amplitudeLabel = new BatchTextDrawItem(this, null,
                                strAmpl, this.m_amplitudeLabelPosition, this.GetLabelTextStyle(),
                                this.m_Configure.m_bAmplitudeLabelUseSeriesColor ? this.m_seriesColor : this.m_Configure.m_AmplitudeLabelForeground,
                                ElvaRo.RenderingDefinitions.Alignment.Center, ElvaRo.RenderingDefinitions.Alignment.Center,
                                ((amplAngle <= 360.0d && amplAngle >= 180.0d)) ? this.m_amplitudeLabelRotation - 180.0d : this.m_amplitudeLabelRotation, ref amplLabelSize
                                );

            // Same padding as the angle label, giving the size of the amplitude label box.
            this.m_amplitudeLabelSize.Width += 10;
            this.m_amplitudeLabelSize.Height += 4;

            // draw


            RD.SizeFloat anglelabelSize = this.m_angleLabelSize;


            // The triangle base uses a rectangle 4 pixels larger than the drawn box in each
            // direction, which is 14 by 8 pixels larger than the measured text.
            anglelabelSize.Width += 4;
            anglelabelSize.Height += 4;

            RD.SizeFloat amplLabelsize = this.m_amplitudeLabelSize;

            amplLabelsize.Width += 4;
            amplLabelsize.Height += 4;

            // Corners 0 and 3 are the two corners on the left edge of the unrotated box; together
            // with originCoord on the ring they form the connector triangle.
            SharpDX.Vector2[] p34 = this.GetRotatedRectangle(anglelabelSize, this.m_angleLabelRotation, this.m_angleLabelPosition);

            engine.MakeTriangleDrawData(ref this.m_angleLabelConnector,
                new RD.PointFloat[]{
                
                    new RD.PointFloat()
                    {
                        X = p34[0].X, Y = p34[0].Y
                    },
                    new RD.PointFloat()
                    {
                        X = p34[3].X, Y = p34[3].Y
                    },
                    new RD.PointFloat()
                    {
                        X = originCoord.X, Y = originCoord.Y
                    }
                },
                this.m_Configure.m_AngleLabelBorderColor, true);

            // The circle radius is the pixel distance from the axis draw center to the tracking
            // point, widened by half a pixel in the call below.
            double axisRad = this.GetDistance(polarAxis.m_drawCenter, coord);

            RD.PointFloat[] ptCopy = null;
            RD.RectangleRD rcCopy;
            rcCopy = new RD.RectangleRD();
            // Draws a full sweep from 0 to 2π around the draw center, using the amplitude line
            // style color, width, dash pattern and pattern scale.
            engine.MakeArcSectorDrawData(
                polarAxis.m_drawCenter,
                0, 2.0d * Math.PI, 0, 0, axisRad + 0.5,
                this.m_Configure.m_AmplitudeLineStyle.natja, this.m_Configure.m_AmplitudeLineStyle.natja,
                this.m_Configure.m_AmplitudeLineStyle.m_dWidth, false,
                ChartExtensions.ToLineDash(this.m_Configure.m_AmplitudeLineStyle.m_enumPattern),
                this.m_Configure.m_AmplitudeLineStyle.m_iPatternScale,
                ref ptCopy,
                ref rcCopy,
                ref this.m_amplitudeCircle);


            // Line from the tracking point to zeroCoord on the ring, styled by the angle line
            // settings and drawn with mitered joints.
            engine.MakeLineDrawData(ElvaRo.RenderingDefinitions.LineDrawDataType.Undefined, ref this.m_angleLine,
            new RD.PointFloat[] { new RD.PointFloat(coord.X, coord.Y), zeroCoord }, true, (float)this.m_Configure.m_AngleLineStyle.m_dWidth,
            ChartExtensions.ToLineDash(this.m_Configure.m_AngleLineStyle.m_enumPattern), this.m_Configure.m_AngleLineStyle.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)this.m_Configure.m_AngleLineStyle.m_enumAntiAliasing, this.m_Configure.m_AngleLineStyle.natjm, ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, false, false);
        }

        /// <summary>
        /// Returns the screen point of the nearest tracked value, or a NaN point when nothing was
        /// found. As side effects it fills m_target and the results, draws the haircross and the
        /// result table, and rebuilds the polar indicator.
        /// </summary>
        internal override RenderingDefinitions.PointFloat GetNearestPointRD(IRenderingEngine engine, RenderingDefinitions.PointFloat coord, bool bExternalTrigger)
        {
            if (this.m_target == null)
                this.m_target = new gtaze();


            IList<IDataCursor<PointDouble3D>> targetObjectList = new List<IDataCursor<PointDouble3D>>();

            // Only round items that implement the point cursor interface and have cursor tracking
            // enabled are searched.
            IList<ElvaRo.WinForms.Charting.Views.ViewRound.RoundItemBase> viewItems = this.m_Chart.ViewPolar.GetRoundSeries();

            this.m_results.ClearEntries();

            foreach (ElvaRo.WinForms.Charting.Views.ViewRound.RoundItemBase target in viewItems)
            {
                IDataCursor<PointDouble3D> dataCursorPolar = target as IDataCursor<PointDouble3D>;
                if (dataCursorPolar != null && target.m_bEnableCursorTracking)
                    targetObjectList.Add(dataCursorPolar);
            }

            // minDistance starts at float.MaxValue, so the first non-NaN tracking point always
            // takes the strictly-closer branch. dnoel is cleared so that a previous hit does not
            // survive a search that finds nothing.
            float minDistance = float.MaxValue;
            RD.PointFloat minTrackingPoint = new RD.PointFloat(float.NaN, float.NaN);
            this.m_target.dnoel = null;
            PointDouble3D valueOfMinDistPoint = new PointDouble3D(double.NaN, double.NaN, double.NaN);
            List<IDataCursor<PointDouble3D>> roundItemsWithSamePointFocused = new List<IDataCursor<PointDouble3D>>();
            roundItemsWithSamePointFocused.Clear();
            foreach (IDataCursor<PointDouble3D> targetObject in targetObjectList)
            {
                var point = targetObject.ycqvk(ChartExtensions.PointRDToPoint(coord), this, out ElvaRo.WinForms.Charting.PointFloat trackingPointUI, out float currentDistance);
                // Each item returns its own nearest data value and the screen point for it; the
                // out distance is replaced below.
                RD.PointFloat trackingPoint = ChartExtensions.PointToPointRD(trackingPointUI); // ycqvk takes the public point (IDataCursor); the cursor works on the engine point

   
                SeriesBasePolar seriesPolar = targetObject as SeriesBasePolar;
                // Every polar series has its own tracking point stored, even when it is NaN or not
                // the winner.
                if (seriesPolar != null)
                    seriesPolar.naukk = trackingPoint;

                if (!trackingPoint.IsNaN)
                {
                    float DataCursorPolarPointValue = float.NaN;
                    // Z is used only when it is neither NaN nor -1: for a polar series it is an
                    // index into Points, whose value is read, and for an intensity grid it is the
                    // value itself.
                    if (!double.IsNaN(point.Z) && point.Z != -1.0d)
                    {
                        if (targetObject is SeriesBasePolar)
                            DataCursorPolarPointValue = (targetObject as SeriesBasePolar).Points[(int)point.Z].m_Value;
                        else if (targetObject is IntensityGridSeriesPolar)
                            DataCursorPolarPointValue = (float)point.Z;
                    }

                    // Distance in pixels between the item's tracking point and the queried
                    // coordinate; the smallest one wins.
                    currentDistance = MathRoutines.DistanceOfPoints(trackingPoint, coord);
                    if (currentDistance <= minDistance)
                    {
                        // On an exact distance tie, the item joins the hit list only if it points
                        // at the same angle and amplitude as the current best, either exactly or
                        // within 1e-6.
                        if (currentDistance == minDistance)
                        {
                            if (point.X == valueOfMinDistPoint.X && point.Y == valueOfMinDistPoint.Y)
                            {
                                roundItemsWithSamePointFocused.Add(targetObject);
                                minDistance = currentDistance;
                                minTrackingPoint = trackingPoint;
                                this.m_target.dnofa.X = point.X;
                                this.m_target.dnofa.Y = point.Y;
                                if (!float.IsNaN(DataCursorPolarPointValue))
                                {
                                    this.m_target.dnofa.Z = DataCursorPolarPointValue;
                                }
                                this.m_target.dnofa.Tag = point.Tag;
                                this.m_target.dnoel = targetObject as ChartNode;
                            }
                            else
                            {
                                double deltaX = point.X - valueOfMinDistPoint.X;
                                double deltaY = point.Y - valueOfMinDistPoint.Y;
                                if (deltaX < 0)
                                    deltaX = -deltaX;
                                if (deltaY < 0)
                                    deltaY = -deltaY;
                                // The log10 test accepts differences below 1e-6: 5e-7 gives about
                                // -6.3 and is accepted, while 2e-6 gives about -5.7 and is
                                // rejected. A zero difference gives negative infinity, which also
                                // passes.
                                deltaX = Math.Log10(deltaX);
                                deltaY = Math.Log10(deltaY);

                                if (deltaX < -6 && deltaY < -6)
                                {
                                    // A tied item becomes the target, but valueOfMinDistPoint
                                    // keeps the value of the first item at this distance.
                                    roundItemsWithSamePointFocused.Add(targetObject);
                                    minDistance = currentDistance;
                                    minTrackingPoint = trackingPoint;
                                    this.m_target.dnofa.X = point.X;
                                    this.m_target.dnofa.Y = point.Y;
                                    if (!float.IsNaN(DataCursorPolarPointValue))
                                    {
                                        this.m_target.dnofa.Z = DataCursorPolarPointValue;
                                    }
                                    this.m_target.dnofa.Tag = point.Tag;
                                    this.m_target.dnoel = targetObject as ChartNode;
                                }
                            }
                        }
                        else
                        {
                            // A strictly closer point restarts the hit list with this item alone
                            // and becomes the new reference value.
                            roundItemsWithSamePointFocused.Clear();
                            minTrackingPoint = trackingPoint;
                            minDistance = currentDistance;
                            valueOfMinDistPoint = point;
                            roundItemsWithSamePointFocused.Add(targetObject);
                            this.m_target.dnofa.X = valueOfMinDistPoint.X;
                            this.m_target.dnofa.Y = valueOfMinDistPoint.Y;
                            if (!float.IsNaN(DataCursorPolarPointValue))
                            {
                                this.m_target.dnofa.Z = DataCursorPolarPointValue;
                            }
                            this.m_target.dnofa.Tag = point.Tag;
                            this.m_target.dnoel = targetObject as ChartNode;
                        }
                    }
                }
            }

            this.m_results.ClearEntries();
            // Each tied item first offers the ChangeResultContent handler a chance to supply its
            // text; the default rows are added only when that call returns false.
            foreach (IDataCursor<PointDouble3D> targetObject in roundItemsWithSamePointFocused)
            {
                var roundItemBase = targetObject as ElvaRo.WinForms.Charting.Views.ViewRound.RoundItemBase;
                if (roundItemBase != null && !this.RaiseChangeResultContent(roundItemBase, new RD.PointDouble3D(valueOfMinDistPoint.X, valueOfMinDistPoint.Y, valueOfMinDistPoint.Z)))
                    this.AddResultTableRows(roundItemBase);
            }

            // The haircross and the result table are drawn only when some point was found.
            if (!float.IsNaN(minTrackingPoint.X))
            {
                if (this.m_bShowTrackingPoint)
                {
                    this.HaircrossDraw(engine, minTrackingPoint);
                }
                this.DrawResultTable(engine, minTrackingPoint);
            }

            // Always called, so with no hit (dnoel null) the stale indicator draw data is
            // released.
            this.UpdatePolarAxisIndicator(engine, minTrackingPoint);
            return minTrackingPoint;

        }

        private void AddResultTableRows(ElvaRo.WinForms.Charting.Views.ViewRound.RoundItemBase os)
        {
            // Adds nothing when the result table is hidden, which is the default set in
            // Initialize.
            if (os == null || !this.m_bShowResultTable)
                return;

            List<string> roundItemDataToShow = new List<string>();

            string roundItemName = os.m_title.Text;
            var pointLineSeries = os as PointLineSeriesPolar;
            bool isValueVisible = true;
            // A point line series with both points and line hidden gets no rows.
            if (pointLineSeries != null)
                isValueVisible = pointLineSeries.m_bPointsVisible || pointLineSeries.m_bLineVisible;

            if (isValueVisible)
            {
                roundItemDataToShow.Clear();
                // The angle row and the amplitude row are always added; the value row is added
                // only for intensity grids. Each row label comes from gtbbp.ljpln.
                roundItemDataToShow.Add(this.m_target.dnofa.X.ToString());
                this.UpdateResultTable(os, roundItemName, gtbbp.ljpln(35721), roundItemDataToShow);

                roundItemDataToShow.Clear();
                roundItemDataToShow.Add(this.m_target.dnofa.Y.ToString());
                this.UpdateResultTable(os, roundItemName, gtbbp.ljpln(35827), roundItemDataToShow);

                if (os is IntensityGridSeriesPolar)
                {
                    roundItemDataToShow.Clear();
                    roundItemDataToShow.Add(this.m_target.dnofa.Z.ToString());
                    this.UpdateResultTable(os, roundItemName, gtbbp.ljpln(35539), roundItemDataToShow);
                }
            }
        }

        /// <summary>
        /// Plain Euclidean distance in pixels; for example, (0,0) and (3,4) give 5.
        /// </summary>
        internal double GetDistance(RD.PointFloat coord1, RD.PointFloat coord2)
        {
            double dx = Math.Abs(coord1.X - coord2.X);
            double dy = Math.Abs(coord1.Y - coord2.Y);
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Builds the four corners of a w by h rectangle centered on the origin (top-left,
        /// top-right, bottom-right, bottom-left), rotates them, and moves them to location,
        /// transforming the array in place. Example: 40 by 20 at angle 0 and location (100,50)
        /// gives (80,40), (120,40), (120,60) and (80,60).
        /// </summary>
        internal SharpDX.Vector2[] GetRotatedRectangle(RD.SizeFloat size, double angle, RD.PointFloat location)
        {
            float w = size.Width;
            float h = size.Height;

            // Converts degrees to radians with the sign reversed; for example, 90 degrees becomes
            // -π/2.
            float rotAngle = -(float)(Math.PI / 180f * angle);

            // create a convenient Vector object for all coords below
            SharpDX.Vector2 point = new SharpDX.Vector2(location.X, location.Y);

            // construct array of coordinate points
            SharpDX.Vector2[] vertices = new SharpDX.Vector2[4];
            vertices[0].X = -0.5f * w;
            vertices[0].Y = -0.5f * h;

            vertices[1].X = 0.5f * w;
            vertices[1].Y = -0.5f * h;

            vertices[2].X = 0.5f * w;
            vertices[2].Y = 0.5f * h;

            vertices[3].X = -0.5f * w;
            vertices[3].Y = 0.5f * h;

            // apply rotation
            SharpDX.Matrix m = SharpDX.Matrix.RotationZ(rotAngle) * SharpDX.Matrix.Translation(point.X, point.Y, 0f);

            // apply the coords transformation
            SharpDX.Vector2.TransformCoordinate(vertices, ref m, vertices);

            return vertices;
        }

        /// <summary>
        /// Same as GetSeriesColor, so the result depends on the values currently stored in
        /// m_target.
        /// </summary>
        internal override RD.ColorRD IndicatorDefinition(ChartNode series)
        {
            return this.GetSeriesColor(series);
        }

        /// <summary>
        /// Polar series use their color style: paletted styles look up the palette by the target's
        /// amplitude (Y), angle (X) or value (Z), and any other style uses the line color.
        /// Intensity grids always look up their palette by Z. Other nodes get the amplitude label
        /// border color.
        /// </summary>
        private RD.ColorRD GetSeriesColor(ChartNode series)
        {
            var seriesDrawData = series as SeriesBasePolar;
            if (seriesDrawData != null)
            {
                switch (seriesDrawData.m_ColorStyle)
                {
                    case PolarColorStyle.PalettedByAmplitude:
                        {
                            System.Drawing.Color c;
                            seriesDrawData.ValueRangePalette.GetColorByValue(this.m_target.dnofa.Y, out c);
                            return ChartExtensions.ColorToRD(c);
                        }
                    case PolarColorStyle.PalettedByAngle:
                        {
                            System.Drawing.Color c;
                            seriesDrawData.ValueRangePalette.GetColorByValue(this.m_target.dnofa.X, out c);
                            return ChartExtensions.ColorToRD(c);
                        }
                    case PolarColorStyle.PalettedByValue:
                        {
                            System.Drawing.Color c;
                            seriesDrawData.ValueRangePalette.GetColorByValue(this.m_target.dnofa.Z, out c);
                            return ChartExtensions.ColorToRD(c);
                        }
                    case PolarColorStyle.LineStyle:
                    default:
                        return seriesDrawData.m_lineStyle.natja;

                }
            }
            var intengridPolar = series as IntensityGridSeriesPolar;
            if (intengridPolar != null)
            {
                {
                    System.Drawing.Color c;
                    intengridPolar.m_palette.GetColorByValue(this.m_target.dnofa.Z, out c);
                    return ChartExtensions.ColorToRD(c);
                }
            }
            return this.m_Configure.m_AmplitudeLabelBorderColor;
        }

        internal override RD.ColorRD ForeColorDefinition(ChartNode series)
        {
            // Round items use their title color; any other node falls back to the angle label
            // border color.
            var seriesRoundItemsBase = series as ElvaRo.WinForms.Charting.Views.ViewRound.RoundItemBase;
            if (seriesRoundItemsBase != null)
            {
                return seriesRoundItemsBase.m_title.m_color;
            }

            return this.m_Configure.m_AngleLabelBorderColor;
        }

        /// <summary>
        /// Draws after the base pass, and only when the indicator is on and a hit exists; it
        /// renders the objects that UpdatePolarAxisIndicator prepared.
        /// </summary>
        internal override void yweed(IRenderingEngine engine)
        {
            base.yweed(engine);
            if (this.m_bShowPolarAxisIndicator && this.m_target.dnoel != null)
            {
                RD.ColorRD angleLabelBackground;
                // Series-colored backgrounds use alpha 100 out of 255 so the axis stays visible
                // behind the label.
                if (this.m_Configure.m_bAngleLabelUseSeriesColor)
                    angleLabelBackground = ChartExtensions.ColorToRD(System.Drawing.Color.FromArgb(100, this.m_seriesColor.R,
                                              this.m_seriesColor.G,
                                              this.m_seriesColor.B));
                else
                    angleLabelBackground = this.m_Configure.m_AngleLabelBackground;

                RD.ColorRD amplLabelBackground;


                if (this.m_Configure.m_bAmplitudeLabelUseSeriesColor)
                    amplLabelBackground = ChartExtensions.ColorToRD(System.Drawing.Color.FromArgb(100, this.m_seriesColor.R,
                                              this.m_seriesColor.G,
                                              this.m_seriesColor.B));
                else
                    amplLabelBackground = this.m_Configure.m_AmplitudeLabelBackground;


                // The circle and the angle line are drawn only when haircross lines are shown and
                // each has its own visible flag set.
                if (ShowHaircrossLines)
                {
                    if (this.m_Configure.m_bAmplitudeLineVisible)
                        engine.DrawWithDrawData(this.m_amplitudeCircle);

                    if (this.m_Configure.m_bAngleLineVisible)
                        engine.DrawWithDrawData(this.m_angleLine);
                }

                if (ShowLabels)
                {
                    if (this.m_Configure.m_bAngleLabelVisible)
                    {
                        // The box is drawn first, then the text, then the connector, so the text
                        // ends up over the box; the box uses the padded size, the unflipped
                        // rotation and a 2-pixel outer border.
                        engine.DrawRotatedRectBordered(new RD.PointFloat() { X = 0.5f, Y = 0.5f },
                                    this.m_angleLabelPosition,
                                    this.m_angleLabelSize, angleLabelBackground, angleLabelBackground, RD.Direction.Horizontal, this.m_angleLabelRotation,
                                            RD.BorderType.Outer,
                                            2.0f, this.m_Configure.m_AngleLabelBorderColor, this.m_Configure.m_AngleLabelBorderColor);

                        if (this.m_angleLabel != null)
                            engine.DrawRotatedString(this.m_angleLabel);
                        engine.DrawWithDrawData(this.m_angleLabelConnector);
                    }

                    if (this.m_Configure.m_bAmplitudeLabelVisible)
                    {
                        engine.DrawRotatedRectBordered(new RD.PointFloat() { X = 0.5f, Y = 0.5f },
                                    this.m_amplitudeLabelPosition,
                                    this.m_amplitudeLabelSize, amplLabelBackground, amplLabelBackground, RD.Direction.Horizontal, this.m_amplitudeLabelRotation,
                                            RD.BorderType.Outer,
                                            2.0f, this.m_Configure.m_AmplitudeLabelBorderColor, this.m_Configure.m_AmplitudeLabelBorderColor);

                        engine.DrawRotatedString(this.m_amplitudeLabel);
                    }

                }


            }
        }

        /// <summary>
        /// Create data for result table
        /// </summary>
        /// <param name="series"></param>
        /// <param name="pt"></param>
        internal bool RaiseChangeResultContent(ChartNode series, RD.PointDouble3D pt)
        {
            if (this.ChangeResultContent != null)
            {
                ViewPolarDataCursorResultTableFormatEventArgs e = new ViewPolarDataCursorResultTableFormatEventArgs();
                e.Amplitude = pt.Y;
                e.Angle = pt.X;
                e.Value = series is IntensityGridSeriesPolar ? pt.Z : double.NaN;
                var intengrd = series as IntensityGridSeriesPolar;
                if (intengrd != null)
                {

                    e.PrimaryDataIndex = intengrd.m_refDxAngleDataIndexHit;
                    e.SecondaryDataIndex = intengrd.m_refDxAmplitudeDataIndexHit;
                }
                else
                {
                    var srs = series as SeriesBasePolar;
                    if (srs != null)
                    {
                        // For polar series, the primary index is the nearest point index and the
                        // secondary index is set to -1.
                        e.PrimaryDataIndex = srs.m_iNearestIndex;
                        e.SecondaryDataIndex = -1;
                    }
                }
                e.Series = series;

                // On success, the handler's ResultContent is stored with the series and true is
                // returned. If the handler throws, the exception is caught and control falls
                // through to clear nauwr and return false, the same as when no handler is
                // attached.
                try
                {
                    this.ChangeResultContent(this, e);

                    this.m_results.nauwr.Add(new Tuple<ChartNode, string>(series, e.ResultContent));
                    return true;
                }
                catch
                {
                }
            }

            this.m_results.nauwr.Clear();
            return false;
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the draw data, the label items and the configuration only for explicit
            // disposal; the fields are nulled in both cases before the base runs.
            if (disposing)
            {
                if (this.m_angleLabelConnector != null)
                    this.m_angleLabelConnector.Dispose();

                if (this.m_amplitudeLabelConnector != null)
                    this.m_amplitudeLabelConnector.Dispose();

                if (this.m_amplitudeCircle != null)
                    this.m_amplitudeCircle.Dispose();

                if (this.m_angleLine != null)
                    this.m_angleLine.Dispose();


                this.m_amplitudeLabel?.Dispose();
                this.m_angleLabel?.Dispose();
                this.m_Configure?.Dispose();
            }

            this.m_Configure = null;
            this.m_angleLabel = null;
            this.m_amplitudeLabel = null;
            this.m_angleLabelConnector = null;
            this.m_amplitudeLabelConnector = null;
            this.m_amplitudeCircle = null;
            this.m_angleLine = null;

            base.Dispose(disposing);
        }

        public override string ToString()
        {
            return "";
        }

        public PointDouble3D GetAngleAndAmplitude()
        {
            // Returns a new point built from the last search result: angle, amplitude, value and
            // tag.
            return new PointDouble3D(this.m_target.dnofa.X, this.m_target.dnofa.Y, this.m_target.dnofa.Z, this.m_target.dnofa.Tag);
        }

        /// <summary>
        /// The delegate to use for handlers that receive the FormatText event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the FormatText event.")]
        public delegate void ChangeResultContentEventHandler(object sender, ViewPolarDataCursorResultTableFormatEventArgs e);

        /// <summary>
        /// Change result content.        
        /// </summary>
        [field: NonSerialized]
        [Description("Change result content.")]
        public event ChangeResultContentEventHandler ChangeResultContent;

        /// <summary>
        /// Shows or hides the Polar axis indicator.
        /// </summary>
        [Description("Shows or hides the polar axis indicator.")]
        public bool ShowPolarAxisIndicator
        {
            get { return this.m_bShowPolarAxisIndicator; }
            set
            {
                // Raises the property change only when the value actually differs.
                if (ChartNode.SetWhenVDiffers<bool>(ref this.m_bShowPolarAxisIndicator, value))
                    this.ExecPropertyChanged(this, this, 0U, "");
            }

        }

        /// <summary>
        /// Group of properties to modify style of DataCursor's labels on Axes
        /// </summary>
        [Description("Group of properties to modify style of DataCursor's labels on Axes")]
        public ConfigurePolar Configuration
        {
            get { return this.m_Configure; }
            set
            {
                // Assigns without any check and always notifies; a null configuration stops the
                // indicator from being built.
                this.m_Configure = value;
                this.ExecPropertyChanged(this, this, 0U, "");
            }
        }
        /// <summary>
        /// Tracking point style.
        /// </summary>
        [Description("Tracking point style.")]
        public PointShapeStyle TrackingPointStyle
        {
            get { return this.m_trackingPointStyle; }
            set
            {
                // Applies the style through SetTrackingPointStyle, then always raises the property
                // change.
                this.SetTrackingPointStyle(value);
                this.ExecPropertyChanged(this, this, 0U, "");
            }
        }

    }
}
