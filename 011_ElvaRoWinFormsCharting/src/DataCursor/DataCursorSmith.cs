/*
 * Draws the data cursor for a Smith chart: it finds the plotted point nearest the mouse and marks
 * it with axis-indicator graphics and labels. GetNearestPointRD scans every tracking-enabled
 * point-line series and keeps the closest hit in mData, with near-identical hits from other series
 * grouped as ties. It then fills the result table for each tied series and calls
 * DrawAxisIndicator. DrawAxisIndicator turns the stored hit into label texts, positions, rotations
 * and engine draw data, all held in fields. Draw later renders only those stored objects, so it
 * shows the state left by the last GetNearestPointRD call.
 */
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesSmith;
using ElvaRo.WinForms.Charting.TypeConverters;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using Color = System.Drawing.Color;
using ElvaRo.Common.InternalExtensions;
using System.Linq;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using IRenderingObject = ElvaRo.RenderingEngine.DrawData;
using FontRD = ElvaRo.RenderingDefinitions.SharedFont;
using DataCursorData = global::gtaze;
using TextPicture = ElvaRo.RenderingDefinitions.BatchTextDrawItem;
using ElvaRo.Common.InternalEnums;

namespace ElvaRo.WinForms.Charting.DataCursor
{
    /// <summary>
    /// Class that implements DataCursor for <see cref="ChartSmith"/>.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("DataCursor shows information about the closest data value to the mouse cursor.")]
    public class DataCursorSmith : DataCursor
    {
        /// <summary>
        /// <see cref="DataCursor"/> data.
        /// </summary>
        [NonSerialized] internal DataCursorData mData;

        /// <summary>
        /// Shows have to the closest coordinates value on the axes.
        /// </summary>
        internal bool m_bShowSmithAxisIndicator;

        /// <summary>
        /// Indicator for point TEST.
        /// </summary>
        [NonSerialized] private IRenderingObject m_poindicator_TEST;

        /// <summary>
        /// Pointcursor background.
        /// </summary>
        [NonSerialized] private IRenderingObject m_pPointCursorBackground;

        /// <summary>
        /// Vertical line graphics.
        /// </summary>
        [NonSerialized] private IRenderingObject m_pImgLine;

        /// <summary>
        /// Horizontal line graphics.
        /// </summary>
        [NonSerialized] private IRenderingObject m_pRealLine;

        /// <summary>
        /// Picture for drawing text of horizontal label.
        /// </summary>
        [NonSerialized] internal TextPicture m_ptextRealLabel;

        /// <summary>
        /// Picture for drawing text of vertical label.
        /// </summary>
        [NonSerialized] internal TextPicture m_ptextImgLabel;

        /// <summary>
        /// Horizontal label position.
        /// </summary>
        [NonSerialized] private ElvaRo.RenderingDefinitions.PointFloat mRealLabelCoord;

        /// <summary>
        /// Vertical label position.
        /// </summary>
        [NonSerialized] private ElvaRo.RenderingDefinitions.PointFloat mImgLabelCoord;

        /// <summary>
        /// Horizontal label rotation.
        /// </summary>
        [NonSerialized] private double m_dRealLabelRotation;

        /// <summary>
        /// Vertical label rotation.
        /// </summary>
        [NonSerialized] private double m_dImgLabelRotation;

        /// <summary>
        /// Horizontal label size.
        /// </summary>
        [NonSerialized] private ElvaRo.RenderingDefinitions.SizeFloat m_realLabelSize;

        /// <summary>
        /// Vertical label size.
        /// </summary>
        [NonSerialized] private ElvaRo.RenderingDefinitions.SizeFloat m_imgLabelSize;

        /// <summary>
        /// Color for data cursor series.
        /// </summary>
        [NonSerialized] private ColorRD m_cPointColor;

        /// <summary>
        /// Variable for <see cref="Configure"/>.
        /// </summary>
        internal ConfigureSmith m_Configure;

        /// <summary>
        /// Builds a new font on every access: family and size come from the mapped label font,
        /// while bold and italic come from m_labelFont.
        /// </summary>
        internal FontRD QFont => new FontRD(m_nMappedLabelFont.Family, m_nMappedLabelFont.Size, m_labelFont.Bold, m_labelFont.Italic);

        /// <summary>
        /// Initializes a new instance of the <see cref="DataCursorSmith" /> class.
        /// </summary>
        public DataCursorSmith() : this(null)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataCursorSmith" /> class.
        /// </summary>
        public DataCursorSmith(IChartNode owner) : base(owner)
        {
            // Init runs from both constructors, so a fresh cursor always has its data holder and
            // style object before any drawing call.
            Init();
        }

        /// <summary>
        /// Initializes component
        /// </summary>
        private void Init()
        {
            // GetNearestPointRD recreates this holder if it is null, which happens after
            // FreeResources has run.
            mData = new DataCursorData();
            // The axis indicator starts on, so DrawAxisIndicator builds graphics as soon as a
            // series hit is stored.
            m_bShowSmithAxisIndicator = true;

            // Style
            m_Configure = new ConfigureSmith(this);
            // The result table starts off, so UpdateResultTable adds nothing until this flag is
            // set to true elsewhere.
            m_bShowResultTable = false;

            InitPropertySet();
        }

        /// <summary>
        /// Bind other objects that need to be referenced by this object.
        /// </summary>
        internal override bool ChangeParentChartNode(IChartNodeInt ownerChartElement)
        {
            // Each child that exists is rebound to this cursor, and the flags are OR-ed, so the
            // result is true if the base call or any child reports a change.
            var b = base.ChangeParentChartNode(ownerChartElement);

            if (m_results != null)
                b |= m_results.ChangeParentChartNode(this);
            if (m_Configure != null)
                b |= m_Configure.ChangeParentChartNode(this);
            if (m_trackingPointStyle != null)
                b |= m_trackingPointStyle.ChangeParentChartNode(this);

            return b;
        }

        /// <summary>
        /// Inits objects that are nonserialized.
        /// </summary>
        private void InitPropertySet()
        {

        }

        /// <summary>
        /// Frees resources locked by the class.
        /// </summary>
        internal override void FreeResources(bool bDisposing)
        {
            // Only an explicit dispose releases mData and the style object; both fields are then
            // nulled, and later calls must handle the null holder.
            if (bDisposing)
            {
                if (mData != null)
                    mData.sqkmk();
                if (m_Configure != null)
                    m_Configure.Dispose();

                m_Configure = null;
                mData = null;
            }
        }

        /// <summary>
        /// Frees resources locked for drawing the control.
        /// </summary>
        internal override void FreeDrawData(FreeDrawDataReason SetType)
        {
            // The base class frees its own draw data for every reason. The four engine-made
            // objects below are only dropped when the engine itself changes.
            base.FreeDrawData(SetType);

            if (SetType == FreeDrawDataReason.EngineChanged)
            {
                // All four were created by engine calls in DrawAxisIndicator, so they are rebuilt
                // there on the next cursor update after being nulled here.
                m_poindicator_TEST.NullSafeDispose();
                m_pPointCursorBackground.NullSafeDispose();
                m_pRealLine.NullSafeDispose();
                m_pImgLine.NullSafeDispose();

                m_poindicator_TEST = null;
                m_pPointCursorBackground = null;
                m_pRealLine = null;
                m_pImgLine = null;
            }
        }

        /// <summary>
        /// Creates data cursor axis indicator at given position.
        /// </summary>
        internal void DrawAxisIndicator(IRenderingEngine engine, PointFloat pt)
        {
            // When there is no hit, no style, or the indicator is off, all draw data is freed and
            // nulled. Draw checks the same three conditions, so nothing stale is shown afterwards.
            if (!m_bShowSmithAxisIndicator || mData.dnoel == null || m_Configure == null)
            {
                m_pPointCursorBackground.NullSafeDispose();
                m_poindicator_TEST.NullSafeDispose();
                m_pImgLine.NullSafeDispose();
                m_pRealLine.NullSafeDispose();
                m_pPointCursorBackground = null;
                m_poindicator_TEST = null;
                m_pImgLine = null;
                m_pRealLine = null;
                return;
            }

            AxisSmith axis;
            // Picks the marker color from the series color style. Amplitude uses Y, angle uses X
            // and value uses Z of the stored hit. Any other style keeps the color from the
            // previous call.
            if (((SeriesBaseSmith)mData.dnoel).ColorStyle == PolarColorStyle.PalettedByAmplitude)
            {
                ((SeriesBaseSmith)mData.dnoel).ValueRangePalette.GetColorByValue(mData.dnofa.Y, out Color c);
                m_cPointColor = ChartExtensions.ColorToRD(c);
            }
            else if (((SeriesBaseSmith)mData.dnoel).ColorStyle == PolarColorStyle.LineStyle)
            {
                m_cPointColor = ChartExtensions.ColorToRD(((SeriesBaseSmith)mData.dnoel).LineStyle.Color);
            }
            else if (((SeriesBaseSmith)mData.dnoel).ColorStyle == PolarColorStyle.PalettedByAngle)
            {
                ((SeriesBaseSmith)mData.dnoel).ValueRangePalette.GetColorByValue(mData.dnofa.X, out Color c);
                m_cPointColor = ChartExtensions.ColorToRD(c);
            }
            else if (((SeriesBaseSmith)mData.dnoel).ColorStyle == PolarColorStyle.PalettedByValue)
            {
                ((SeriesBaseSmith)mData.dnoel).ValueRangePalette.GetColorByValue(mData.dnofa.Z, out Color c);
                m_cPointColor = ChartExtensions.ColorToRD(c);
            }
            axis = ((SeriesBaseSmith)mData.dnoel).m_axisSmith;

            // Radius of the grid circle in screen units, half of its largest diameter. It is
            // passed later to DrawMarkingImg.
            double rRadialSpan = ((SeriesBaseSmith)(mData.dnoel)).m_axisSmith.m_dGridDiameterMax / 2.0;

            double real;
            double img;
            // A Z of -1 means the stored X and Y are the values themselves. Any other Z is used as
            // an index into the series points to read the real and imaginary parts.
            if (mData.dnofa.Z == -1)
            {
                real = mData.dnofa.X;
                img = mData.dnofa.Y;
            }
            else
            {
                real = ((PointLineSeriesSmith)mData.dnoel).Points[(int)mData.dnofa.Z].m_Real;
                img = ((PointLineSeriesSmith)mData.dnoel).Points[(int)mData.dnofa.Z].m_Img;
            }

            string realLabelText = "";
            // The label shows the raw value, or the value converted by AbsToNorm when the axis
            // does not show absolute values. InvariantCulture keeps the decimal point the same in
            // every locale.
            if (m_Chart.ViewSmith.m_Axis.ShowAbsoluteValues)
            {
                realLabelText = real.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                var norm = m_Chart.ViewSmith.m_Axis.AbsToNorm(real);
                realLabelText = norm.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            // lmtgt returns the measured text, whose Size gives the label box. The same object is
            // later passed by reference into the text picture.
            var render_labelText = this.m_Chart.lmtgt.Invoke(realLabelText, QFont);
            m_realLabelSize = render_labelText.Size;

            // The real label sits at the screen point of (real, 0). If that point is NaN the
            // method returns early and keeps the labels and draw data of the previous call.
            mRealLabelCoord = axis.ValueToCoord(new PointSmith(real, 0, null), false).ToPointFloatRD();
            if (mRealLabelCoord.IsNaN)
                return;

            // Value at the draw center of the axis; its ImgValue is used below to place the point
            // for the real circle.
            PointSmith pointSmith = ((SeriesBaseSmith)mData.dnoel).m_axisSmith.CoordToValue(new PointFloat(axis.m_drawCenter.X, axis.m_drawCenter.Y), false);

            axis.m_bDiamAxisLineVisible = true;

            // Pads the box around the text, for example a 50 x 14 text gives a 60 x 18 box.
            m_realLabelSize.Width += 10;
            m_realLabelSize.Height += 4;

            // The real label is drawn vertically, turned the other way when the axis is reversed.
            m_dRealLabelRotation = ((axis.m_bReversed)) ? 270 : 90;

            m_ptextRealLabel = new TextPicture(this, null, realLabelText, mRealLabelCoord, QFont, m_Configure.m_bRealLabelUseSeriesColor ? m_cPointColor : m_Configure.m_RealLabelForeground, ElvaRo.RenderingDefinitions.Alignment.Center, ElvaRo.RenderingDefinitions.Alignment.Center, m_dRealLabelRotation, ref render_labelText);


            var angleLocation = axis.ValueToCoord(new PointSmith(real, pointSmith.ImgValue, null), false).ToPointFloatRD();
            // Screen point at the right end of the grid's horizontal diameter: the center X plus
            // half the largest diameter.
            var mRealLabelCoord_2 = new ElvaRo.RenderingDefinitions.PointFloat((float)(axis.m_drawCenter.X + axis.m_dGridDiameterMax / 2.0), axis.m_drawCenter.Y);
            // Straight-line screen distance from the point of (real, center ImgValue) to that
            // right end; half of it becomes the circle radius.
            var radius_default = GetPointDistance(angleLocation, mRealLabelCoord_2);
            ElvaRo.RenderingDefinitions.PointFloat[] pointList = null;

            RectangleRD boundingArea = default;
            var locationPolar = axis.CoordToValue(new PointFloat(angleLocation.X, (float)(axis.m_drawCenter.X - (axis.m_drawCenter.X - angleLocation.X)) + 0f), false);
            axis.ValueToCoord(locationPolar, false).ToPointFloatRD();

            // The real circle is centered halfway between the real label and the right end. For
            // example, a label at X=300 and an end at X=400 give offset 50 and a center X of 350.
            var offestValue = (mRealLabelCoord_2.X - this.mRealLabelCoord.X) / 2f;
            var angleLocationTrans = new ElvaRo.RenderingDefinitions.PointFloat((float)(mRealLabelCoord.X + offestValue), mRealLabelCoord_2.Y);
            // Builds a full circle (0 to 2π) in the real line style into m_pRealLine. pointList
            // and boundingArea are filled by the engine through ref.
            engine.MakeArcSectorDrawData(angleLocationTrans, 0, 2 * Math.PI, 0f, 0f, radius_default / 2.0f, m_Configure.m_RealLineStyle.natja, m_Configure.m_RealLineStyle.natja, m_Configure.m_RealLineStyle.m_dWidth, false, (ElvaRo.RenderingDefinitions.LinePattern)m_Configure.m_RealLineStyle.m_enumPattern, m_Configure.m_RealLineStyle.m_iPatternScale, ref pointList, ref boundingArea, ref m_pRealLine);

            // Takes the real value at a screen point 400 units plus half the image label width
            // beyond the grid's right edge, and pairs it with img. The width is the one stored by
            // the previous call, because m_imgLabelSize is only measured further down.
            var pt2 = new PointSmith(((SeriesBaseSmith)mData.dnoel).m_axisSmith.CoordToValue(new PointFloat((float)(axis.m_drawCenter.X + rRadialSpan + 400 + m_imgLabelSize.Width / 2.0f), axis.m_drawCenter.Y), false).RealValue, img, null);

            mImgLabelCoord = axis.ValueToCoord(pt2, false).ToPointFloatRD();
            // Same screen point as the label anchor, but this copy is never shifted outward. It
            // stays the tip of the triangle pointer built below.
            var mImgLabelCoord_2 = axis.ValueToCoord(pt2, false).ToPointFloatRD();
            var pointPolar = new PointPolar(0, real, null);

            string imgLabelText = "";
            if (m_Chart.ViewSmith.m_Axis.ShowAbsoluteValues)
            {
                imgLabelText = img.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                var norm = m_Chart.ViewSmith.m_Axis.AbsToNorm(img);
                imgLabelText = norm.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            var render_labelText2 = this.m_Chart.lmtgt.Invoke(imgLabelText, QFont);

            m_imgLabelSize = render_labelText2.Size;
            // Normalization is applied after both screen positions are computed. It therefore
            // changes only pt2.RealValue as used by DrawMarkingImg at the end.
            pt2.Normalize_Internal(m_Chart.ViewSmith.m_Axis.m_dRefValue);
            // Angle in degrees from the axis center to the label point, in the range -180 to 180.
            // Y is negated because screen Y grows downward, so 0 points right and 90 points up.
            this.m_dImgLabelRotation = Extensions.Extensions.RadToDeg(Math.Atan2((double)(-(mImgLabelCoord.Y - axis.m_drawCenter.Y)), (double)(mImgLabelCoord.X - axis.m_drawCenter.X)));

            // Pushes the label outward along that angle by 40 plus half its text width. For
            // example, angle 0 and width 60 move X right by 70, and angle 90 moves Y up by 70.
            var incrasuame = 40 + render_labelText2.Size.Width / 2.0f;
            mImgLabelCoord.X += (float)(incrasuame * Math.Cos(Extensions.Extensions.DegToRad(m_dImgLabelRotation)));
            mImgLabelCoord.Y -= (float)(incrasuame * Math.Sin(Extensions.Extensions.DegToRad(m_dImgLabelRotation)));

            // On the left half (90 to 180 or -90 to -180) the text turns an extra 180 degrees so
            // it does not read upside down. For example, 135 becomes -45.
            this.m_ptextImgLabel = new TextPicture(this, null, imgLabelText, mImgLabelCoord, QFont, m_Configure.m_bImgLabelUseSeriesColor ? m_cPointColor : m_Configure.m_ImgLabelForeground, ElvaRo.RenderingDefinitions.Alignment.Center, ElvaRo.RenderingDefinitions.Alignment.Center, (m_dImgLabelRotation <= 180 && m_dImgLabelRotation >= 90) || (m_dImgLabelRotation >= -180 && m_dImgLabelRotation <= -90) ? m_dImgLabelRotation - 180 : m_dImgLabelRotation, ref render_labelText2);


            // Padding is added after the text picture is built, so it affects only the background
            // box drawn in Draw.
            m_imgLabelSize.Width += 10;
            m_imgLabelSize.Height += 4;

            //background box
            var testas_m_imgLabelSize = m_imgLabelSize;
            testas_m_imgLabelSize.Width += 4;
            testas_m_imgLabelSize.Height += 4;
            // Gets the four corners of a slightly larger box rotated like the label. Corners 0 and
            // 3 are its unrotated left side, which faces the axis after rotation.
            var coordsbb = CalculateRotatedBoundingBoxCoordinatesOne(testas_m_imgLabelSize, m_dImgLabelRotation, mImgLabelCoord);
            // Filled triangle from the box's near side to the unshifted axis point, so the image
            // label points at where its value meets the grid.
            engine.MakeTriangleDrawData(ref m_poindicator_TEST, new ElvaRo.RenderingDefinitions.PointFloat[] { new ElvaRo.RenderingDefinitions.PointFloat() { X = coordsbb[0].X, Y = coordsbb[0].Y }, new ElvaRo.RenderingDefinitions.PointFloat() { X = coordsbb[3].X, Y = coordsbb[3].Y }, new ElvaRo.RenderingDefinitions.PointFloat() { X = mImgLabelCoord_2.X, Y = mImgLabelCoord_2.Y } }, m_Configure.m_ImgLabelBorderColor, true);
            // Builds an image circle in the image line style using the same center and radius as
            // the real circle.
            engine.MakeArcSectorDrawData(angleLocationTrans, 0, 2 * Math.PI, 0f, 0f, radius_default / 2.0f, m_Configure.m_ImgLineStyle.natja, m_Configure.m_ImgLineStyle.natja, m_Configure.m_ImgLineStyle.m_dWidth, false, (ElvaRo.RenderingDefinitions.LinePattern)m_Configure.m_ImgLineStyle.m_enumPattern, m_Configure.m_ImgLineStyle.m_iPatternScale, ref pointList, ref boundingArea, ref m_pImgLine);

            var boundingArea_2 = m_Chart.m_viewSmith.MarginsRect;
            TextPicture rFnt = null;
            double drawScale = 0.0f;
            ElvaRo.RenderingDefinitions.PointFloat drawOrigin = default;
            // This writes m_pImgLine again through its out parameter, replacing the circle created
            // just above, which is freed first.
            m_pImgLine.NullSafeDispose();
            m_pImgLine = null;
            // Draws the image marking line at the normalized real value in full grid-line style,
            // clipped to the view margins rectangle, and stores the result in m_pImgLine.
            axis.DrawMarkingImg(pt2.RealValue, AxisSmith.DrawGridLineType.Full, m_Configure.m_ImgLineStyle, QFont, ChartExtensions.ColorToRD(Color.FromArgb(255, 255, 255, 255)), boundingArea_2, rRadialSpan, out m_pImgLine, out rFnt, ref drawScale, out drawOrigin);
        }


        internal override RenderingDefinitions.PointFloat GetNearestPointRD(IRenderingEngine engine, RenderingDefinitions.PointFloat ptMouse, bool bActualCursor)
        {
            //Create needed "cleaning" tools at first call
            if (mData == null)
                mData = new DataCursorData();

            // Only series that implement the cursor interface and have cursor tracking enabled are
            // searched.
            IList<IDataCursor<PointDouble3D>> pointSeriesList = new List<IDataCursor<PointDouble3D>>();
            var tempPointLineSeriesSmithList = (m_Chart.ViewSmith).PointLineSeries;
            // Result table entries are cleared on every move, so only the tied series of this call
            // are listed afterwards.
            m_results.ClearEntries();
            //Gather series that support data cursor, but leave others out
            foreach (var item in tempPointLineSeriesSmithList)
            {
                IDataCursor<PointDouble3D> dataCursor = item as IDataCursor<PointDouble3D>;
                if (dataCursor != null)
                    if (item.m_bEnableCursorTracking)
                        pointSeriesList.Add(dataCursor);
            }
            //Init find values
            float minDistance = float.MaxValue;
            // Stays NaN when no series yields a hit. The caller then gets a NaN point, and the
            // indicator is cleared.
            PointFloat ptTracking = new PointFloat(float.NaN, float.NaN);
            mData.dnoel = null;

            PointDouble3D selectedValue = new PointDouble3D(double.NaN, double.NaN, double.NaN);

            List<IDataCursor<PointDouble3D>> rInterlacedSeries = new List<IDataCursor<PointDouble3D>>();
            rInterlacedSeries.Clear();

            //Find closest point and series
            foreach (var dataCursor in pointSeriesList)
            {
                // Each series reports its nearest point. Its own distance is replaced below by the
                // relative distance between the found screen point and the mouse.
                PointDouble3D foundPointValues = dataCursor.ycqvk(ptMouse.PointRDToPoint(), this, out PointFloat foundPointCoordinates, out float foundPointDistance);
                if (foundPointCoordinates.ToPointFloatRD().IsNaN)
                    continue;

                float foundPointIndex = float.NaN;
                foundPointDistance = MathRoutines.RelativeDistanceOfPoints(foundPointCoordinates.PointToPointRD(), ptMouse);

                // Hits farther than the best so far are skipped. A strictly closer hit resets the
                // tie group and becomes the stored result.
                if (foundPointDistance > minDistance)
                    continue;
                if (foundPointDistance < minDistance)
                {
                    rInterlacedSeries.Clear();

                    ptTracking = foundPointCoordinates;
                    minDistance = foundPointDistance;

                    selectedValue = foundPointValues;
                    rInterlacedSeries.Add(dataCursor);
                    mData.dnofa.X = selectedValue.X;
                    mData.dnofa.Y = selectedValue.Y;

                    // foundPointIndex is set to NaN just above, so this branch stores -1 in Z.
                    // DrawAxisIndicator then reads real and imaginary directly from X and Y.
                    if (!float.IsNaN(foundPointIndex))
                        mData.dnofa.Z = foundPointIndex;
                    else
                        mData.dnofa.Z = -1;


                    mData.dnofa.Tag = foundPointValues.Tag;

                    mData.dnoel = dataCursor as PointLineSeriesSmith;
                }
                else
                {
                    // An equal distance with identical X and Y joins the tie group, and its series
                    // becomes the stored one.
                    if (selectedValue.X == foundPointValues.X && selectedValue.Y == foundPointValues.Y)
                        {
                            rInterlacedSeries.Add(dataCursor);
                            minDistance = foundPointDistance;
                            ptTracking = foundPointCoordinates;
                            mData.dnofa.X = foundPointValues.X;
                            mData.dnofa.Y = foundPointValues.Y;
                            if (!float.IsNaN(foundPointIndex))
                            {
                                mData.dnofa.Z = foundPointIndex;
                            }
                            else
                            {
                                mData.dnofa.Z = -1;
                            }
                            mData.dnofa.Tag = foundPointValues.Tag;
                            mData.dnoel = dataCursor as PointLineSeriesSmith;

                        }
                        else
                        {
                            // Otherwise the absolute differences are compared on a log10 scale.
                            // Both below -6 means both differ by less than 0.000001, so the hit
                            // counts as the same point. An equal-distance hit with values farther
                            // apart is ignored.
                            var deltaX = foundPointValues.X - selectedValue.X;
                            var deltaY = foundPointValues.Y - selectedValue.Y;
                            if (deltaX < 0)
                                deltaX = -deltaX;
                            if (deltaY < 0)
                                deltaY = -deltaY;
                            deltaX = Math.Log10(deltaX);
                            deltaY = Math.Log10(deltaY);
                            if (deltaX < -6 && deltaY < -6)
                            {
                                rInterlacedSeries.Add(dataCursor);

                                minDistance = foundPointDistance;
                                ptTracking = foundPointCoordinates;
                                mData.dnofa.X = foundPointValues.X;
                                mData.dnofa.Y = foundPointValues.Y;
                                if (!float.IsNaN(foundPointIndex))
                                {
                                    mData.dnofa.Z = foundPointIndex;
                                }
                                else
                                {
                                    mData.dnofa.Z = -1;
                                }
                                mData.dnofa.Tag = foundPointValues.Tag;
                                mData.dnoel = dataCursor as PointLineSeriesSmith;
                            }
                        }
                }
            }
            // Every series in the tie group gets its own rows in the result table, not just the
            // one stored in mData.
            foreach (var serie in rInterlacedSeries)
            {
                var s = serie as PointLineSeriesSmith;
                if (s != null)
                    UpdateResultTable(s);
            }

            //Draw tracking point and result table if a point was found
            if (!float.IsNaN(ptTracking.X))
            {
                // The tracking point is optional, but the result table is drawn for every found
                // point.
                if (m_bShowTrackingPoint)
                    HaircrossDraw(engine, ptTracking.PointToPointRD());
                DrawResultTable(engine, ptTracking.PointToPointRD());
            }

            //Always draw axis indicator, even if nothing found to hide it quickly
            DrawAxisIndicator(engine, ptTracking);
            return ptTracking.PointToPointRD();
        }
        private void UpdateResultTable(PointLineSeriesSmith series)
        {
            // Nothing is added for a null series or when the result table is off. Hidden series,
            // with neither points nor line visible, are also skipped below.
            if (series == null || m_bShowResultTable == false) return;
            var resultList = new List<string>();
            string title = series.Title.Text;
            if (series.PointsVisible || series.LineVisible)
            {
                resultList.Clear();
                if (m_Chart.ViewSmith.m_Axis.ShowAbsoluteValues)
                {
                    // Adds one Re(z) row and one Img(z) row per series. These use the current
                    // culture's number format, unlike the invariant format of the axis labels.
                    resultList.Add(mData.dnofa.X.ToString());
                    UpdateResultTable(series, title, "Re(z)", resultList);
                    resultList.Clear();
                    resultList.Add(mData.dnofa.Y.ToString());
                    UpdateResultTable(series, title, "Img(z)", resultList);
                }
                else
                {
                    // In normalized mode both rows pass through AbsToNorm, matching the text shown
                    // on the axis labels.
                    resultList.Add(m_Chart.ViewSmith.m_Axis.AbsToNorm(mData.dnofa.X).ToString());
                    UpdateResultTable(series, title, "Re(z)", resultList);
                    resultList.Clear();
                    resultList.Add(m_Chart.ViewSmith.m_Axis.AbsToNorm(mData.dnofa.Y).ToString());
                    UpdateResultTable(series, title, "Img(z)", resultList);
                }



            }      
        }
        /// <summary>
        /// Euclidean distance in screen units; for example (0,0) and (3,4) give 5.
        /// </summary>
        internal double GetPointDistance(ElvaRo.RenderingDefinitions.PointFloat p1, ElvaRo.RenderingDefinitions.PointFloat p2)
        {
            var deltaX = Math.Abs(p1.X - p2.X);
            var deltaY = Math.Abs(p1.Y - p2.Y);
            return Math.Sqrt(deltaX * deltaX + deltaY * deltaY);
        }


        /// <summary>
        /// Returns the four screen corners of a box of the given size, centered on centerOfLabel
        /// and turned by the rotation in degrees.
        /// </summary>
        internal SharpDX.Vector2[] CalculateRotatedBoundingBoxCoordinatesOne(ElvaRo.RenderingDefinitions.SizeFloat size, double m_dImgLabelRotation, ElvaRo.RenderingDefinitions.PointFloat centerOfLabel)
        {
            var width = size.Width;
            var heigth = size.Height;
            var centerPointXY = centerOfLabel;
            // The angle is negated because the label rotation counts counterclockwise with Y up,
            // while screen Y points down.
            var angleRotation = -(float)(Math.PI / 180 * m_dImgLabelRotation);
            var centerPointSharp = new SharpDX.Vector2(centerPointXY.X, centerPointXY.Y);

            SharpDX.Vector2[] pointsVector2 = new SharpDX.Vector2[4];
            // Corners start around the origin in order top-left, top-right, bottom-right,
            // bottom-left. For example, a 20 x 10 box with no rotation centered at (100,50) ends
            // as (90,45), (110,45), (110,55), (90,55).
            pointsVector2[0].X = -0.5f * width;
            pointsVector2[0].Y = -0.5f * heigth;
            pointsVector2[1].X = 0.5f * width;
            pointsVector2[1].Y = -0.5f * heigth;
            pointsVector2[2].X = 0.5f * width;
            pointsVector2[2].Y = 0.5f * heigth;
            pointsVector2[3].X = -0.5f * width;
            pointsVector2[3].Y = 0.5f * heigth;

            // Rotation first, then translation, so the box turns about its own center before it
            // moves to the label point.
            var transformationMatrix = SharpDX.Matrix.RotationZ(angleRotation) * SharpDX.Matrix.Translation(centerPointSharp.X, centerPointSharp.Y, 0);
            // Writes the transformed corners back into the same array.
            SharpDX.Vector2.TransformCoordinate(pointsVector2, ref transformationMatrix, pointsVector2);

            return pointsVector2;
        }

        internal override ColorRD IndicatorDefinition(ChartNode chartNode)
        {
            // The indicator color comes from the series line style color.
            return (chartNode as PointLineSeriesSmith).m_lineStyle.natja;
        }

        internal override ColorRD ForeColorDefinition(ChartNode chartNode)
        {
            // The text color comes from the color of the series title.
            return (chartNode as PointLineSeriesSmith).m_title.m_color;
        }

        /// <summary>
        /// Draws the cursor objects.
        /// </summary>
        internal override void Draw(IRenderingEngine engine)
        {
            //Data cursor point
            base.Draw(engine);

            //Axis indicator
            if (m_bShowSmithAxisIndicator && mData.dnoel != null && m_Configure != null)
            {
                // With series coloring on, the label background is the marker color at alpha 100
                // of 255, so the chart shows through it.
                ColorRD realBackground;
                if (m_Configure.m_bRealLabelUseSeriesColor)
                    realBackground = ChartExtensions.ColorToRD(Color.FromArgb(100, m_cPointColor.R, m_cPointColor.G, m_cPointColor.B));
                else
                    realBackground = m_Configure.m_RealLabelBackground;
                ColorRD imgBackground;
                if (m_Configure.m_bImgLabelUseSeriesColor)
                    imgBackground = ChartExtensions.ColorToRD(Color.FromArgb(100, m_cPointColor.R, m_cPointColor.G, m_cPointColor.B));
                else
                    imgBackground = m_Configure.m_ImgLabelBackground;

                //Haircross
                if (ShowHaircrossLines)
                {

                    // Lines are drawn before the labels, so the label boxes and text cover them
                    // where they overlap.
                    if (m_Configure.m_bImgLineVisible)
                        engine.DrawWithDrawData(m_pImgLine);
                    if (m_Configure.m_bRealLineVisible)
                        engine.DrawWithDrawData(m_pRealLine);
                }
                //Labels
                if (ShowLabels)
                {
                    if (m_Configure.m_bRealLabelVisible)
                    {
                        // Each label draws its rotated, bordered background box first and then its
                        // text, so the text stays visible above the box.
                        engine.DrawRotatedRectBordered(new ElvaRo.RenderingDefinitions.PointFloat() { X = 0.5f, Y = 0.5f }, mRealLabelCoord, m_realLabelSize, realBackground, realBackground,
                            ElvaRo.RenderingDefinitions.Direction.Horizontal, m_dRealLabelRotation,
                            ElvaRo.RenderingDefinitions.BorderType.Outer, 2, m_Configure.m_RealLabelBorderColor, m_Configure.m_RealLabelBorderColor);
                        engine.DrawRotatedString(m_ptextRealLabel);
                    }
                    if (m_Configure.m_bImgLabelVisible)
                    {
                        engine.DrawRotatedRectBordered(new ElvaRo.RenderingDefinitions.PointFloat() { X = 0.5f, Y = 0.5f }, mImgLabelCoord, m_imgLabelSize, imgBackground, imgBackground,
                            ElvaRo.RenderingDefinitions.Direction.Horizontal, m_dImgLabelRotation,
                            ElvaRo.RenderingDefinitions.BorderType.Outer, 2, m_Configure.m_ImgLabelBorderColor, m_Configure.m_ImgLabelBorderColor);

                        engine.DrawRotatedString(m_ptextImgLabel);
                        // The triangle pointer is drawn only together with the image label.
                        engine.DrawWithDrawData(m_poindicator_TEST);
                    }
                }
            }
        }

        /// <summary>
        /// Frees resources that must be cleaned in destructor.
        /// </summary>
        /// <param name="disposing">If true, object is being clean up explicitly and both managed and unmanaged structures can be referred to.</param>
        protected override void Dispose(bool disposing)
        {
            // Draw data is disposed only on an explicit dispose, but the fields are nulled in both
            // cases.
            if (disposing)
            {
                //Release resources
                if (m_poindicator_TEST != null)
                    m_poindicator_TEST.Dispose();
                if (m_pPointCursorBackground != null)
                    m_pPointCursorBackground.Dispose();
                if (m_pImgLine != null)
                    m_pImgLine.Dispose();
                if (m_pRealLine != null)
                    m_pRealLine.Dispose();
            }
            m_poindicator_TEST = null;
            m_pPointCursorBackground = null;
            m_pImgLine = null;
            m_pRealLine = null;


            // Note: calling underlying base Dispose.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>String representation.</returns>
        public override string ToString()
        {
            // Returns an empty string, so no text is shown for this object where the string form
            // is used.
            return "";
        }

        /// <summary>
        /// Point cursor information. (X,Y,Original Index, Comment)
        /// </summary>
        public PointDouble3D GetImgAndReal()
        {
            // Copies the last stored hit: X and Y values, Z (-1 when X and Y hold the values
            // directly) and the tag.
            return new PointDouble3D(mData.dnofa.X, mData.dnofa.Y,
                mData.dnofa.Z, mData.dnofa.Tag);
        }

        #region Properties
        /// <summary>
        /// Gets or sets to show have to the closest coordinates value on the axes.
        /// </summary>
        [Description("Shows or hides the polar axis indicator.")]
        public bool ShowSmithAxisIndicator
        {
            get { return m_bShowSmithAxisIndicator; }

            // Raises a change notification only when SetWhenVDiffers reports that the stored flag
            // changed.
            set { if (ChartNode.SetWhenVDiffers(ref m_bShowSmithAxisIndicator, value)) ExecPropertyChanged(this, this, 0u, ""); }
        }
        /// <summary>
        /// Gets or sets the component's member variable.
        /// </summary>
        [Description("Polar configurations")]
        public ConfigureSmith Configure
        {
            get { return m_Configure; }

            set
            {
                // The new style object is stored and a change is raised on every set, without
                // comparing it to the old value.
                m_Configure = value;
                ExecPropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Gets or sets the component's member variable.
        /// </summary>
        [Description("Tracking point style.")]
        public PointShapeStyle TrackingPointStyle
        {
            get { return m_trackingPointStyle; }

            set
            {
                // SetTrackingPointStyle applies the new style, then a change notification is
                // always raised.
                SetTrackingPointStyle(value);
                ExecPropertyChanged(this, this, 0u, "");
            }
        }

        #endregion
    }
}
