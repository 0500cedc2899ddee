/*
 * Tracks the data value nearest the mouse on a Smith chart and draws an axis indicator for it. On
 * each pass, mueiz scans every point-line series that has cursor tracking enabled and keeps the
 * closest hit, plus any exact or near ties, in m_trackingData. It then fills result content
 * through the ChangeResultContent event or default table rows, and calls UpdateAxisIndicator.
 * UpdateAxisIndicator rebuilds the real and imaginary labels, the guide circle, the pointer
 * triangle and the imaginary guide line. mtztt later renders those cached drawings, so it must run
 * after a tracking pass has built them. Dispose, muekr and FreeDrawData release the cached drawing
 * objects.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Extensions;
using ElvaRo.WPF.ChartingMVVM.SeriesSmith;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.ViewSmith;
using SharpDX;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace ElvaRo.WPF.ChartingMVVM.DataCursor
{
    /// <summary>
    /// Only the configuration, the indicator flag and the result-table flag take part in
    /// serialization. Every field marked NonSerialized is cached drawing or tracking state, and it
    /// is rebuilt on the next tracking pass.
    /// </summary>
    [Serializable]
    [Description("DataCursor shows information about the closest data value to the mouse cursor.")]
    public class DataCursorSmith : DataCursor
    {

        #region Constructors, initializing, disposing

        /// <summary>
        /// mtxbh is the series that won the last tracking pass, or null when nothing was hit. mtxbw
        /// holds that hit's X, Y, Z and Tag, where Z is a point index or -1 when no index was
        /// tracked.
        /// </summary>
        [NonSerialized]
        internal CursorTrackingData m_trackingData;

        /// <summary>
        /// The cast selects the IChartNode overload, so a cursor built here starts with no owner.
        /// </summary>
        public DataCursorSmith() : this((IChartNode) null)
        {
        }

        public DataCursorSmith(IChartNode owner) : base(owner)
        {
            // The defaults must be set here, before any tracking pass, because UpdateAxisIndicator
            // and mueiz read m_trackingData and m_Configure without creating them.
            Initialize();
        }

        private void Initialize()
        {
            m_trackingData = new CursorTrackingData();
            m_bShowSmithAxisIndicator = true;
            // The cursor creates its own ConfigureSmith, and muekr and Dispose both dispose it.
            m_Configure = new ConfigureSmith(this);
            m_bShowResultTable = false;
            // This runs last so that the dependency properties receive the defaults assigned just
            // above.
            InitDependencyProperties();
        }

        /// <summary>
        /// The owner is passed to the base class, and this cursor is passed on to its results,
        /// configuration and tracking point style, skipping any that are null. The |= operator
        /// makes the result true if any of those calls reported true.
        /// </summary>
        internal override bool muegn(IChartNodeInt owner)
        {
            bool changed = base.muegn(owner);
            if (m_results != null)
            {
                changed |= m_results.muegn(this);
            }
            if (m_Configure != null)
            {
                changed |= m_Configure.muegn(this);
            }
            if (m_trackingPointStyle != null)
            {
                changed |= m_trackingPointStyle.muegn(this);
            }
            return changed;
        }

        #endregion

        #region DependencyProperties

        /// <summary>
        /// SetCurrentValue writes the field values into the dependency properties without replacing
        /// any value source already set on them. It still runs the change callbacks, so
        /// OnConfigureChanged may fire here.
        /// </summary>
        private void InitDependencyProperties()
        {
            SetCurrentValue(ShowSmithAxisIndicatorProperty, m_bShowColorIndicator);
            SetCurrentValue(ShowResultTableProperty ,m_bShowResultTable);
            SetCurrentValue(ConfigureProperty, m_Configure);
            SetCurrentValue(TrackingPointStyleProperty, m_trackingPointStyle);
        }

        /// <summary>
        /// After this runs, m_trackingData is null. mueiz recreates it on the next pass.
        /// </summary>
        internal override void muekr(bool disposing)
        {
            if (disposing)
            {
                if (m_trackingData != null)
                {
                    m_trackingData.mtsbk();
                }
                m_Configure?.Dispose();
                m_Configure = null;
                m_trackingData = null;
            }
        }

        /// <summary>
        /// Only EnDrawingType.DwAll releases the four indicator drawings; any other drawing type
        /// leaves them cached. They are set to null so that UpdateAxisIndicator and mtztt treat
        /// them as absent until the next pass rebuilds them.
        /// </summary>
        internal override void FreeDrawData(EnDrawingType drawingType)
        {
            base.FreeDrawData(drawingType);
            if (drawingType == EnDrawingType.DwAll)
            {
                DrawingUtils.mttkg(m_indicatorDrawing);
                DrawingUtils.mttkg(m_imgLabelPointer);
                DrawingUtils.mttkg(m_imgLine);
                DrawingUtils.mttkg(m_realLine);
                m_indicatorDrawing = null;
                m_imgLabelPointer = null;
                m_imgLine = null;
                m_realLine = null;
            }
        }

        #endregion

        /// <summary>
        /// Rebuilds every indicator drawing from m_trackingData, which mueiz must have filled
        /// first. The label positions, sizes and angles it stores are read later by mtztt.
        /// </summary>
        internal void UpdateAxisIndicator(IRenderingEngine engine, ElvaRo.RenderingDefinitions.PointFloat cursorPoint)
        {
            // The indicator is cleared when it is switched off, when the last pass hit nothing, or
            // when there is no configuration. mtztt checks the same three conditions and draws
            // nothing in those cases.
            if (!m_bShowSmithAxisIndicator || m_trackingData.mtxbh == null || m_Configure == null)
            {
                DrawingUtils.mttkg(m_indicatorDrawing);
                DrawingUtils.mttkg(m_imgLabelPointer);
                DrawingUtils.mttkg(m_imgLine);
                DrawingUtils.mttkg(m_realLine);
                m_indicatorDrawing = null;
                m_imgLabelPointer = null;
                m_imgLine = null;
                m_realLine = null;
            }
            else
            {
                // mtxbh must be a SeriesBaseSmith, because its title color and axis are read
                // without a type check.
                SeriesBaseSmith seriesBaseSmith = m_trackingData.mtxbh as SeriesBaseSmith;
                m_seriesTitleColor = seriesBaseSmith.m_title.mtsnw;
                // Half of the axis mucyh value; for example, a mucyh of 400 gives 200. It is later
                // used to offset the imaginary label and is passed to mudan.
                double halfDiameter = (m_trackingData.mtxbh as SeriesBaseSmith).mtwmy.mucyh / 2.0;
                double magAbs;
                double anglRelDeg;
                // A Z of -1 means mueiz ran without trackIndex, so the stored X and Y are used
                // directly. Any other Z is a point index: with trackIndex set and muars equal to
                // 5, the values come from Points[5].m_Real and Points[5].m_Img.
                if (m_trackingData.mtxbw.Z == -1.0d)
                {
                    magAbs = m_trackingData.mtxbw.X;
                    anglRelDeg = m_trackingData.mtxbw.Y;
                }
                else
                {
                    magAbs = (m_trackingData.mtxbh as PointLineSeriesSmith).Points[(int)m_trackingData.mtxbw.Z].m_Real;
                    anglRelDeg = (m_trackingData.mtxbh as PointLineSeriesSmith).Points[(int)m_trackingData.mtxbw.Z].m_Img;
                }
                // Picks the indicator color from the series color style. PalettedByAmplitude looks
                // up the palette by Y, PalettedByAngle by X and PalettedByValue by Z, and
                // LineColor uses the blended line color from mueks. Any other style leaves
                // m_seriesColor as it was on the previous pass.
                if ((m_trackingData.mtxbh as SeriesBaseSmith).ColorStyle == PolarColorStyle.PalettedByAmplitude)
                {
                    (m_trackingData.mtxbh as SeriesBaseSmith).ValueRangePalette.GetColorByValue(m_trackingData.mtxbw.Y, out System.Windows.Media.Color color);
                    m_seriesColor = (ColorRD)color;
                }
                else
                {
                    if ((m_trackingData.mtxbh as SeriesBaseSmith).ColorStyle == PolarColorStyle.LineColor)
                    {
                        m_seriesColor = mueks(seriesBaseSmith);
                    }
                    else
                    {
                        if ((m_trackingData.mtxbh as SeriesBaseSmith).ColorStyle == PolarColorStyle.PalettedByAngle)
                        {
                            (m_trackingData.mtxbh as SeriesBaseSmith).ValueRangePalette.GetColorByValue(m_trackingData.mtxbw.X, out System.Windows.Media.Color color);
                            m_seriesColor = (ColorRD)color;
                        }
                        else
                        {
                            if ((m_trackingData.mtxbh as SeriesBaseSmith).ColorStyle == PolarColorStyle.PalettedByValue)
                            {
                                (m_trackingData.mtxbh as SeriesBaseSmith).ValueRangePalette.GetColorByValue(m_trackingData.mtxbw.Z, out System.Windows.Media.Color color);
                                m_seriesColor = (ColorRD)color;
                            }
                        }
                    }
                }
                // All later positions are mapped through the tracked series' own axis, while the
                // display settings are read from the view's axis.
                AxisSmith theta_Axis = seriesBaseSmith.mtwmy;
                string text = "";
                // ShowAbsoluteValues shows magAbs as it is; otherwise the value is first passed
                // through the view axis AbsToNorm.
                if (mtqcj.ViewSmith.m_Axis.ShowAbsoluteValues)
                {
                    text = magAbs.ToString(StringResources.mudtt(80659));
                }
                else
                {
                    var normalized = mtqcj.ViewSmith.m_Axis.AbsToNorm(magAbs);
                    text = normalized.ToString(StringResources.mudtt(80659));
                }

                Func<string, Font, RectangleRD> measureText = mtqcj.mtuvd;
                Font font = GetLabelFont();
                // The label is measured with the same font that draws it, so the background box
                // computed from this size fits the text.
                RectangleRD rectangleRD = measureText(text, font);
                m_realLabelSize = rectangleRD.Size;
                // The real label is anchored at the magAbs position with a zero imaginary part.
                m_realLabelPosition = DrawingUtils.mttiu(theta_Axis.ValueToCoord(new PointSmith(magAbs, 0.0d), false));
                // A value that cannot be placed stops the update early. The labels and lines from
                // the previous pass then stay cached and are drawn again.
                if (m_realLabelPosition.IsNaN)
                {
                    return;
                }
                // Converts the axis mucym point back to a value; only its imaginary part is used,
                // to place labelCenter.
                PointSmith pointSmith = (m_trackingData.mtxbh as SeriesBaseSmith).mtwmy.CoordToValue(new PointFloat(theta_Axis.mucym.X, theta_Axis.mucym.Y), false);
                theta_Axis.m_bDiamAxisLineVisible = true;
                // The padding is added after TextDrawing has been measured, so it only enlarges
                // the background box drawn in mtztt. For example, a 50 by 14 text gets a 60 by 18
                // box.
                m_realLabelSize.Width += 10f;
                m_realLabelSize.Height += 4f;
                // The real label is turned on end, to 90 degrees, or to 270 degrees when the axis
                // is reversed.
                m_realLabelAngle = theta_Axis.m_bReversed ? 270 : 90;
                // The previous text drawing is disposed before it is replaced, because each pass
                // creates a new one.
                m_realLabelText?.Dispose();
                m_realLabelText = new TextDrawing(this, null, text, m_realLabelPosition, GetLabelFont(), m_Configure.m_bRealLabelUseSeriesColor ? m_seriesTitleColor : m_Configure.m_RealLabelForeground, EnTextAlign.LeftTop, EnTextAlign.LeftTop, m_realLabelAngle, ref rectangleRD);

                // Haircross start
                PointFloat labelCenter = DrawingUtils.mttiu(theta_Axis.ValueToCoord(new PointSmith(magAbs, pointSmith.ImgValue), false));

                // center lies half of mucyh to the right of mucym on the same Y; for example,
                // mucym.X of 100 and mucyh of 400 give an X of 300.
                PointFloat center = new PointFloat((float)(theta_Axis.mucym.X + (theta_Axis.mucyh) / 2d), theta_Axis.mucym.Y);

                double lineLength = Distance(labelCenter, center);

                PointFloat[] points = null;
                RectangleRD boundingBox = new RectangleRD();
                PointSmith pt = theta_Axis.CoordToValue(
                    new PointFloat((float)labelCenter.X, (float)(theta_Axis.mucym.X - (theta_Axis.mucym.X - labelCenter.X))),
                    false);

                PointFloat coord2 = DrawingUtils.mttiu(theta_Axis.ValueToCoord(pt));

                // The circle's center is the X midpoint between the real label and center, which
                // is (label X + center X) / 2. For example, a label at 500 and a center at 300
                // give 400.
                double haircrossPtX = m_realLabelPosition.X - (m_realLabelPosition.X - center.X) / 2;
                PointFloat start = new PointFloat((float)haircrossPtX, theta_Axis.mucym.Y);

                // Draws a full circle from 0 to 2π with radius lineLength / 2, using the real line
                // style. The engine writes the resulting drawing into m_realLine through the ref
                // parameter.
                engine.mudxw(
                    start,
                    0,
                    2 * Math.PI,
                    0,
                    0,
                    lineLength / 2,
                    m_Configure.m_RealLineStyle.mtsnw,
                    m_Configure.m_RealLineStyle.mtsnw,
                    m_Configure.m_RealLineStyle.m_dWidth,
                    false,
                    DrawingUtils.mttmf(m_Configure.m_RealLineStyle.m_enumPattern),
                    m_Configure.m_RealLineStyle.m_iPatternScale,
                    ref points, ref boundingBox, ref m_realLine
                    );
                // Haircross end

                // Img part 
                PointSmith pointSmith3 = new PointSmith(
                        theta_Axis.CoordToValue(new PointFloat((float)(theta_Axis.mucym.X + halfDiameter + 400 + m_imgLabelSize.Width / 2), theta_Axis.mucym.Y), false).RealValue,
                        anglRelDeg);
                m_imgLabelPosition = DrawingUtils.mttiu(theta_Axis.ValueToCoord(pointSmith3));
                // coord keeps the unshifted point as the tip of the pointer triangle, while
                // m_imgLabelPosition is pushed outward below.
                PointFloat coord = DrawingUtils.mttiu(theta_Axis.ValueToCoord(pointSmith3));

                PointPolar point = new PointPolar(0.0d, magAbs);
                string text2 = "";
                // The same absolute or normalized choice as for the real label, with its own
                // format resource.
                if (mtqcj.ViewSmith.m_Axis.ShowAbsoluteValues)
                {
                    text2 = anglRelDeg.ToString(StringResources.mudtt(80751));
                }
                else
                {
                    var normalized = mtqcj.ViewSmith.m_Axis.AbsToNorm(anglRelDeg);
                    text2 = normalized.ToString(StringResources.mudtt(80751));
                }

                RectangleRD rectangleRD2 = mtqcj.mtuvd(text2, GetLabelFont());
                m_imgLabelSize = rectangleRD2.Size;
                pointSmith3.mtwpb(mtqcj.ViewSmith.m_Axis.m_dRefValue);

                // The screen Y difference is negated because screen Y grows downward, so the angle
                // is counterclockwise from the +X axis in the range -180 to 180. For example, a
                // label 100 pixels straight above mucym gives Atan2(100, 0), which is 90 degrees.
                m_imgLabelAngle = Extensions.Extensions.RadToDeg(Math.Atan2(-1f * (m_imgLabelPosition.Y - theta_Axis.mucym.Y), m_imgLabelPosition.X - theta_Axis.mucym.X));
                // The label is moved outward along that angle by 40 plus half the text width. For
                // example, a 60-wide text at 0 degrees moves right by 70 pixels.
                float num = 40f + rectangleRD2.Size.Width / 2;
                m_imgLabelPosition.X += (float)(num * Math.Cos(Extensions.Extensions.DegToRad(m_imgLabelAngle)));
                m_imgLabelPosition.Y -= (float)(num * Math.Sin(Extensions.Extensions.DegToRad(m_imgLabelAngle)));

                m_imgLabelText?.Dispose();
                // When the angle falls in the left half, from 90 to 180 or from -90 to -180, the
                // text is turned by 180 degrees so it never reads upside down. For example, 135
                // becomes -45. The background box in mtztt uses the unflipped angle.
                m_imgLabelText = new TextDrawing(this, null, text2, m_imgLabelPosition, GetLabelFont(), m_Configure.m_bImgLabelUseSeriesColor ? m_seriesTitleColor : m_Configure.m_ImgLabelForeground, EnTextAlign.LeftTop, EnTextAlign.LeftTop, ((m_imgLabelAngle <= 180.0 && m_imgLabelAngle >= 90.0) || (m_imgLabelAngle >= -180.0 && m_imgLabelAngle <= -90.0)) ? m_imgLabelAngle - 180 : m_imgLabelAngle, ref rectangleRD2);
                // As with the real label, the box padding is added after the text has been
                // measured.
                m_imgLabelSize.Width += 10f;
                m_imgLabelSize.Height += 4f;

                // The pointer base is 4 units larger than the label box in each direction. Corners
                // 0 and 3 are its two -X corners before rotation, and they are joined to coord to
                // form a filled triangle in the label border color.
                SizeFloat pointerSize = m_imgLabelSize;
                pointerSize.Width += 4f;
                pointerSize.Height += 4f;
                SharpDX.Vector2[] ptOut = GetRotatedRectangleCorners(pointerSize, m_imgLabelAngle, m_imgLabelPosition);

                engine.mtteb(
                    ref m_imgLabelPointer,
                    new PointFloat[]
                    {
                        new PointFloat{X = ptOut[0].X, Y = ptOut[0].Y},
                        new PointFloat{X = ptOut[3].X, Y = ptOut[3].Y },
                        new PointFloat{ X = coord.X, Y = coord.Y },
                    },
                    m_Configure.m_ImgLabelBorderColor,
                    true
                    );

                // Builds a circle into m_imgLine with the imaginary line style. mudan replaces it
                // further down.
                engine.mudxw(
                    start,
                    0,
                    2 * Math.PI,
                    0,
                    0,
                    lineLength / 2,
                    m_Configure.m_ImgLineStyle.mtsnw,
                    m_Configure.m_ImgLineStyle.mtsnw,
                    m_Configure.m_ImgLineStyle.m_dWidth,
                    false,
                    DrawingUtils.mttmf(m_Configure.m_ImgLineStyle.m_enumPattern),
                    m_Configure.m_ImgLineStyle.m_iPatternScale,
                    ref points, ref boundingBox, ref m_imgLine
                    );


                // Of mudan's outputs, only the guide line in m_imgLine is kept; the value label it
                // returns is disposed at once.
                RectangleRD viewRect = mtqcj.m_viewSmith.mtxnc;
                TextDrawing valueLabel = null;
                double num4 = 0.0;
                PointFloat pointFloat2 = new PointFloat
                {
                    X = 0.0f,
                    Y = 0.0f
                };
                // The imaginary guide drawing is replaced here through the out parameter; the arc
                // created just above is freed first.
                m_imgLine?.Dispose();
                theta_Axis.mudan(pointSmith3.RealValue, AxisSmith.rasob.mtylb, m_Configure.m_ImgLineStyle, new Font(StringResources.mudtt(80743), 12f), (ColorRD)System.Windows.Media.Color.FromArgb(255, 255, 255, 255), viewRect, halfDiameter, out m_imgLine, out valueLabel, ref num4, out pointFloat2);
                valueLabel?.Dispose();
              
            }
        }

        /// <summary>
        /// Runs one tracking pass and returns the screen point of the nearest value, or a NaN point
        /// when no series reported a hit. It always finishes by calling UpdateAxisIndicator, so
        /// indicator drawings from an earlier hit are freed when nothing is hit now.
        /// </summary>
        internal override PointFloat mueiz(IRenderingEngine engine, PointFloat mousePoint, bool trackIndex)
        {
            // muekr sets m_trackingData to null, so it is recreated here on demand.
            if (m_trackingData == null)
            {
                m_trackingData = new CursorTrackingData();
            }
            // Only series with m_bEnableCursorTracking set take part in the search.
            IList<IDataCursor<PointDouble3D>> list = new List<IDataCursor<PointDouble3D>>();
            PointLineSeriesSmithCollection pointLineSeries = mtqcj.ViewSmith.PointLineSeries;
            m_results.mtrav();
            foreach (PointLineSeriesSmith item in pointLineSeries)
            {
                IDataCursor<PointDouble3D> dataCursor = item;
                if (dataCursor != null && item.m_bEnableCursorTracking)
                {
                    list.Add(dataCursor);
                }
            }
            // Starting at float.MaxValue means the first valid hit always wins.
            float num = float.MaxValue;
            PointFloat pointFloat = new PointFloat(float.NaN, float.NaN);
            m_trackingData.mtxbh = null;
            PointDouble3D pointDouble3D = new PointDouble3D(double.NaN, double.NaN, double.NaN);
            // list2 collects every series that ties for the closest hit; each of them gets a
            // result entry further down.
            List<IDataCursor<PointDouble3D>> list2 = new List<IDataCursor<PointDouble3D>>();
            list2.Clear();
            foreach (IDataCursor<PointDouble3D> item2 in list)
            {
                // muehy returns the candidate value and its screen point. The z it reports is
                // replaced by the distance that mtwka computes between that point and the mouse,
                // and a NaN point skips the series.
                PointDouble3D pointDouble3D2 = item2.muehy(mousePoint, this, out PointFloat pt, out float z);
                if (!pt.IsNaN)
                {
                    float z2 = float.NaN;
                    z = MathRoutines.mtwka(pt, mousePoint);
                    // Z receives this value: -1 unless trackIndex is set, in which case it is the
                    // series' muars index. UpdateAxisIndicator relies on this to choose between
                    // the stored values and Points.
                    int mDataIndex = -1;
                    if (trackIndex)
                    {
                        mDataIndex = (item2 as PointLineSeriesSmith).muars;
                    }
                    // A strictly smaller distance starts a new winner list. An equal distance
                    // joins the list only if its value matches the first winner's X and Y exactly,
                    // or differs from it by less than 1e-6 in both.
                    if (z <= num)
                    {
                        if (z == num)
                        {
                            // In a tie, pointDouble3D is not updated, so each later tie is
                            // compared with the first winner. m_trackingData, however, ends up
                            // describing the last tied series.
                            if (pointDouble3D2.X == pointDouble3D.X && pointDouble3D2.Y == pointDouble3D.Y)
                            {
                                list2.Add(item2);
                                num = z;
                                pointFloat = pt;
                                m_trackingData.mtxbw.X = pointDouble3D2.X;
                                m_trackingData.mtxbw.Y = pointDouble3D2.Y;
                                if (!float.IsNaN(z2))
                                {
                                    m_trackingData.mtxbw.Z = z2;
                                }
                                else
                                {
                                    m_trackingData.mtxbw.Z = mDataIndex;
                                }
                                m_trackingData.mtxbw.Tag = pointDouble3D2.Tag;
                                m_trackingData.mtxbh = item2 as PointLineSeriesSmith;
                            }
                            else
                            {
                                double num2 = pointDouble3D2.X - pointDouble3D.X;
                                double num3 = pointDouble3D2.Y - pointDouble3D.Y;
                                if (num2 < 0.0)
                                {
                                    num2 = 0.0 - num2;
                                }
                                if (num3 < 0.0)
                                {
                                    num3 = 0.0 - num3;
                                }
                                // The log10 test accepts differences below 1e-6. For example, 5e-7
                                // gives about -6.3 and passes, while 2e-6 gives about -5.7 and
                                // fails. A difference of 0 gives negative infinity, which also
                                // passes.
                                num2 = Math.Log10(num2);
                                num3 = Math.Log10(num3);
                                if (num2 < -6.0 && num3 < -6)
                                {
                                    list2.Add(item2);
                                    num = z;
                                    pointFloat = pt;
                                    m_trackingData.mtxbw.X = pointDouble3D2.X;
                                    m_trackingData.mtxbw.Y = pointDouble3D2.Y;
                                    if (!float.IsNaN(z2))
                                    {
                                        m_trackingData.mtxbw.Z = z2;
                                    }
                                    else
                                    {
                                        m_trackingData.mtxbw.Z = mDataIndex;
                                    }
                                    m_trackingData.mtxbw.Tag = pointDouble3D2.Tag;
                                    m_trackingData.mtxbh = item2 as PointLineSeriesSmith;
                                }
                            }
                        }
                        else
                        {
                            // A strictly closer hit discards the series collected for any earlier,
                            // farther distance.
                            list2.Clear();
                            pointFloat = pt;
                            num = z;
                            pointDouble3D = pointDouble3D2;
                            list2.Add(item2);
                            m_trackingData.mtxbw.X = pointDouble3D.X;
                            m_trackingData.mtxbw.Y = pointDouble3D.Y;
                            if (!float.IsNaN(z2))
                            {
                                m_trackingData.mtxbw.Z = z2;
                            }
                            else
                            {
                                m_trackingData.mtxbw.Z = mDataIndex;
                            }
                            m_trackingData.mtxbw.Tag = pointDouble3D2.Tag;
                            m_trackingData.mtxbh = item2 as PointLineSeriesSmith;
                        }
                    }
                }
            }
            mucgq();
            // Each tied series first goes to the ChangeResultContent handlers. Only when
            // RaiseChangeResultContent returns false do default X and Y rows get added. Every
            // series receives the first winner's value.
            foreach (IDataCursor<PointDouble3D> item3 in list2)
            {
                if (item3 is PointLineSeriesSmith pointLineSeriesSmith && !RaiseChangeResultContent(pointLineSeriesSmith, new PointDouble3D(pointDouble3D.X, pointDouble3D.Y, pointDouble3D.Z),
                    pointDouble3D.Tag))
                {
                    AddResultTableRows(pointLineSeriesSmith);
                }
            }
            // Nothing is drawn at the hit when no series reported a point. The tracking point also
            // depends on m_bShowTrackingPoint, but muekx runs for every hit.
            if (!float.IsNaN(pointFloat.X))
            {
                if (m_bShowTrackingPoint)
                {
                    muekw(engine, pointFloat);
                }
                muekx(engine, pointFloat);
            }
            UpdateAxisIndicator(engine, pointFloat);
            return pointFloat;
        }

        /// <summary>
        /// Adds two rows, one for X and one for Y, labelled by resource strings. Rows are added
        /// only when the result table is shown and the series shows points or lines. The values are
        /// read from m_trackingData rather than from the series.
        /// </summary>
        private void AddResultTableRows(PointLineSeriesSmith series)
        {
            if (series != null && m_bShowResultTable)
            {
                List<string> list = new List<string>();
                string text = series.Title.Text;
                if (series.PointsVisible || series.LineVisible)
                {
                    list.Clear();
                    // The same absolute or normalized choice as for the indicator labels, applied
                    // to both rows.
                    if (mtqcj.ViewSmith.m_Axis.ShowAbsoluteValues)
                    {
                        list.Add(m_trackingData.mtxbw.X.ToString());
                        mucgn(series, text, StringResources.mudtt(81355), list);
                        list.Clear();
                        list.Add(m_trackingData.mtxbw.Y.ToString());
                        mucgn(series, text, StringResources.mudtt(81349), list);
                    }
                    else
                    {
                        list.Add(mtqcj.ViewSmith.m_Axis.AbsToNorm(m_trackingData.mtxbw.X).ToString());
                        mucgn(series, text, StringResources.mudtt(81355), list);
                        list.Clear();
                        list.Add(mtqcj.ViewSmith.m_Axis.AbsToNorm(m_trackingData.mtxbw.Y).ToString());
                        mucgn(series, text, StringResources.mudtt(81349), list);
                    }
                }
            }
        }

        /// <summary>
        /// The straight-line distance between two points; for example, (0,0) and (3,4) give 5.
        /// </summary>
        internal double Distance(PointFloat point1, PointFloat point2)
        {
            double num = Math.Abs(point1.X - point2.X);
            double num2 = Math.Abs(point1.Y - point2.Y);
            return Math.Sqrt(num * num + num2 * num2);
        }

        /// <summary>
        /// Returns the four corners of a size-sized rectangle centered on center and rotated by
        /// angleDeg. They are in the order -X-Y, +X-Y, +X+Y, -X+Y, measured before rotation.
        /// </summary>
        internal Vector2[] GetRotatedRectangleCorners(SizeFloat size, double angleDeg, PointFloat center)
        {
            float width = size.Width;
            float height = size.Height;
            // Converts degrees to radians and negates the result, to match the Y-flipped angle
            // computed in UpdateAxisIndicator.
            float value = -(float)(0.017453292519943295 * angleDeg);
            Vector2 vector = new Vector2(center.X, center.Y);
            Vector2[] array = new Vector2[4]
            {
                default(Vector2),
                default(Vector2),
                default(Vector2),
                default(Vector2)
            };
            array[0].X = -0.5f * width;
            array[0].Y = -0.5f * height;
            array[1].X = 0.5f * width;
            array[1].Y = -0.5f * height;
            array[2].X = 0.5f * width;
            array[2].Y = 0.5f * height;
            array[3].X = -0.5f * width;
            array[3].Y = 0.5f * height;
            // SharpDX multiplies row vectors from left to right, so each corner is rotated about
            // the origin first and then moved to center.
            SharpDX.Matrix matrix = SharpDX.Matrix.RotationZ(value) * SharpDX.Matrix.Translation(vector.X, vector.Y, 0f);
            // The transform writes its results back into the same array.
            Vector2.TransformCoordinate(array, ref matrix, array);
            return array;
        }

        internal override ColorRD muekt(ChartNode series)
        {
            // The series must be a PointLineSeriesSmith; any other type makes the cast null.
            return (series as PointLineSeriesSmith).m_title.mtsnw;
        }

        internal override ColorRD mueks(ChartNode series)
        {
            // The line color is blended with the view fill background by mtssg using 50, then its
            // alpha is set to 200 of 255. This makes the label backgrounds in mtztt partly
            // transparent.
            ColorRD color = (series as PointLineSeriesSmith).m_lineStyle.mtsnw;
            color = color.mtssg(mtqcj.m_fillBackground.mtsnw, 50.0);
            color = ColorRD.FromArgb(200, color);
            return color;
        }

        /// <summary>
        /// Draws the cached indicator drawings after the base cursor drawing. It builds nothing
        /// itself, so it shows whatever the last UpdateAxisIndicator pass produced.
        /// </summary>
        internal override void mtztt(IRenderingEngine engine)
        {
            base.mtztt(engine);
            if (m_bShowSmithAxisIndicator && m_trackingData.mtxbh != null && m_Configure != null)
            {
                ColorRD color;
                // Each label background uses either the color chosen in UpdateAxisIndicator or the
                // configured background, depending on its own setting.
                if (m_Configure.m_bRealLabelUseSeriesColor)
                {
                    color = m_seriesColor;
                }
                else
                {
                    color = m_Configure.m_RealLabelBackground;
                }
                ColorRD color2;
                if (m_Configure.m_bImgLabelUseSeriesColor)
                {
                    color2 = m_seriesColor;
                }
                else
                {
                    color2 = m_Configure.m_ImgLabelBackground;
                }
                if (ShowHaircrossLines)
                {
                    if (m_Configure.m_bImgLineVisible)
                    {
                        engine.mttde(m_imgLine);
                    }
                    if (m_Configure.m_bRealLineVisible)
                    {
                        engine.mttde(m_realLine);
                    }
                }
                // The background box of each label is drawn before its text, so the text appears
                // on top. The imaginary pointer triangle is drawn last.
                if (ShowLabels)
                {
                    if (m_Configure.m_bRealLabelVisible)
                    {
                        engine.mudyq(
                            new PointFloat()
                            {
                                X = 0.5f,
                                Y = 0.5f
                            },
                            m_realLabelPosition,
                            m_realLabelSize, color, color, EnHorizontalAlign.RightCenter, m_realLabelAngle, EnVerticalAlign.BottomCenter, 2f, m_Configure.m_RealLabelBorderColor, m_Configure.m_RealLabelBorderColor);
                        engine.mttdt(m_realLabelText);
                    }
                    if (m_Configure.m_bImgLabelVisible)
                    {
                        engine.mudyq(
                           new PointFloat()
                           {
                               X = 0.5f,
                               Y = 0.5f
                           },
                           m_imgLabelPosition,
                           m_imgLabelSize, color2, color2, EnHorizontalAlign.RightCenter, m_imgLabelAngle, EnVerticalAlign.BottomCenter, 2f, m_Configure.m_ImgLabelBorderColor, m_Configure.m_ImgLabelBorderColor);
                        engine.mttdt(m_imgLabelText);
                        engine.mttde(m_imgLabelPointer);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when at least one handler is attached and none of them throws. The
        /// (series, ResultContent) pair is then stored in m_results.muckt.
        /// </summary>
        internal bool RaiseChangeResultContent(ChartNode series, PointDouble3D value, object tag)
        {
            if (ChangeResultContent != null)
            {
                ViewSmithDataCursorResultTableFormatEventArgs viewSmithDataCursorResultTableFormatEventArgs = new ViewSmithDataCursorResultTableFormatEventArgs();
                viewSmithDataCursorResultTableFormatEventArgs.Re = value.X;
                viewSmithDataCursorResultTableFormatEventArgs.Im = value.Y;
                // The index comes from the series' muars, not from the Z value passed in.
                viewSmithDataCursorResultTableFormatEventArgs.Index = (series as PointLineSeriesSmith).muars;
                viewSmithDataCursorResultTableFormatEventArgs.Tag = tag;
                viewSmithDataCursorResultTableFormatEventArgs.Series = series;
                try
                {
                    ChangeResultContent(this, viewSmithDataCursorResultTableFormatEventArgs);
                    m_results.muckt.Add(new Tuple<ChartNode, string>(series, viewSmithDataCursorResultTableFormatEventArgs.ResultContent));
                    return true;
                }
                catch
                {
                }
            }
            // When a series fails, the whole muckt list is cleared, including entries added for
            // earlier tied series in the same pass.
            m_results.muckt.Clear();
            return false;
        }

        /// <summary>
        /// The drawings below are created by UpdateAxisIndicator or the engine calls it makes.
        /// FreeDrawData and Dispose release them, and mtztt only draws them.
        /// </summary>
        [NonSerialized]
        private DrawingObject m_indicatorDrawing;

        [NonSerialized]
        private DrawingObject m_imgLabelPointer;

        [NonSerialized]
        private DrawingObject m_realLine;

        [NonSerialized]
        private DrawingObject m_imgLine;

        [NonSerialized]
        internal TextDrawing m_realLabelText;

        [NonSerialized]
        internal TextDrawing m_imgLabelText;

        /// <summary>
        /// The label positions, angles and sizes are written by UpdateAxisIndicator and read by
        /// mtztt to place the background boxes.
        /// </summary>
        [NonSerialized]
        private PointFloat m_imgLabelPosition;

        [NonSerialized]
        private PointFloat m_realLabelPosition;

        [NonSerialized]
        private double m_realLabelAngle;

        [NonSerialized]
        private double m_imgLabelAngle;

        [NonSerialized]
        private SizeFloat m_realLabelSize;

        [NonSerialized]
        private SizeFloat m_imgLabelSize;

        /// <summary>
        /// m_seriesTitleColor colors the label text, and m_seriesColor fills the label backgrounds
        /// when the configuration asks for the series color.
        /// </summary>
        [NonSerialized]
        private ColorRD m_seriesTitleColor;

        [NonSerialized]
        private ColorRD m_seriesColor;

        /// <summary>
        /// Creates a new Font on every call, taking its face and size from mucgd and the bold and
        /// italic flags from m_labelFont.
        /// </summary>
        internal Font GetLabelFont()
        {
            return new Font(this.mucgd.mtssp, this.mucgd.mtpwr, this.m_labelFont.Bold, this.m_labelFont.Italic);
        }

        /// <summary>
        /// Mirrors ShowSmithAxisIndicator; UpdateAxisIndicator and mtztt read this field, not the
        /// dependency property.
        /// </summary>
        internal bool m_bShowSmithAxisIndicator;

        public static readonly DependencyProperty ShowSmithAxisIndicatorProperty = mtucz<bool, DataCursorSmith>(StringResources.mudtt(81365), false, new PropertyChangedCallback(OnShowSmithAxisIndicatorChanged), null, null);

        /// <summary>
        /// Handlers are excluded from serialization because the event's backing field is
        /// NonSerialized.
        /// </summary>
        [field: NonSerialized]
        [Description("Change result content.")]
        public event ChangeResultContentEventHandler ChangeResultContent;

        [Description("ShowPolarAxisIndicator. This is a dependency property.")]
        public bool ShowSmithAxisIndicator
        {
            get
            {
                return (bool)GetValue(ShowSmithAxisIndicatorProperty);
            }
            set
            {
                SetValue(ShowSmithAxisIndicatorProperty, value);
            }
        }

        public static readonly DependencyProperty ConfigureProperty = mtucz<ConfigureSmith, DataCursorSmith>(StringResources.mudtt(80926), null, new PropertyChangedCallback(OnConfigureChanged), null, null);

        /// <summary>
        /// The field is updated through mtudc, and mtvhe is called only when mtudc returns true.
        /// </summary>
        internal static void OnShowSmithAxisIndicatorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DataCursorSmith obj = (DataCursorSmith)d;
            if (mtudc(ref obj.m_bShowSmithAxisIndicator, (bool)e.NewValue))
            {
                obj.mtvhe(0u, null);
            }
        }


        internal ConfigureSmith m_Configure;

        [Description("Configuration. This is a dependency property.")]
        public ConfigureSmith Configuration
        {
            get
            {
                return (ConfigureSmith)GetValue(ConfigureProperty);
            }
            set
            {
                SetValue(ConfigureProperty, value);
            }
        }

        /// <summary>
        /// e.NewValue and e.OldValue are typed as object, so != compares references. Setting an
        /// equal but distinct configuration still replaces m_Configure and calls mtvhe.
        /// </summary>
        internal static void OnConfigureChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DataCursorSmith cursor = (DataCursorSmith)d;
            if (e.NewValue != e.OldValue)
            {
                cursor.m_Configure = (ConfigureSmith)e.NewValue;
                cursor.mtvhe(0u, null);
            }
        }

        /// <summary>
        /// The tracking point style uses the base DataCursor change callback, mucgz.
        /// </summary>
        public static readonly DependencyProperty TrackingPointStyleProperty = mtucz<PointShapeStyle, DataCursorSmith>(StringResources.mudtt(81004), null, new PropertyChangedCallback(DataCursor.mucgz), null, null);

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

        #region ToString 

        public override string ToString()
        {
            return "";
        }

        #endregion

        #region Methods

        #region ValueAtCursor
        /// <summary>
        /// Returns the last tracked value: the real part in X, the imaginary part in Y, the point
        /// index or -1 in Z, and the hit's Tag.
        /// </summary>
        public PointDouble3D GetImgAndReal()
        {
            return new PointDouble3D(m_trackingData.mtxbw.X, m_trackingData.mtxbw.Y, m_trackingData.mtxbw.Z, m_trackingData.mtxbw.Tag);
        }
        #endregion

        #endregion

        #region Events and Event Delegates

        /// <summary>
        /// Managed drawings and the configuration are disposed only when disposing is true, but the
        /// references are set to null in both cases before the base class disposes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_indicatorDrawing?.Dispose();
                m_imgLabelPointer?.Dispose();
                m_imgLine?.Dispose();
                m_realLine?.Dispose();
                m_imgLabelText?.Dispose();
                m_realLabelText?.Dispose();
                m_Configure?.Dispose();
            }
            m_Configure = null;
            m_realLabelText = null;
            m_imgLabelText = null;
            m_indicatorDrawing = null;
            m_imgLabelPointer = null;
            m_imgLine = null;
            m_realLine = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// A handler sets e.ResultContent, and RaiseChangeResultContent stores that value for the
        /// series.
        /// </summary>
        [Description("The delegate to use for handlers that receive the FormatText event.")]
        public delegate void ChangeResultContentEventHandler(object sender, ViewSmithDataCursorResultTableFormatEventArgs e);



        #endregion
    }
}
