/*
 * Finds the data point nearest the mouse among the polar view's round items and draws angle and
 * amplitude indicators for it. mueiz gathers the items that implement IDataCursor with cursor
 * tracking on, asks each one for its nearest point, and keeps the winner in muchc. An item that
 * ties on screen distance is added only when its angle and amplitude match the current winner to
 * within 1e-6. mueiz then fills the result table through muchv or AppendResultContent and calls
 * mucjr. mucjr derives the label texts, positions, rotations and series color, and builds the
 * cached draw data. mtztt later draws from those cached fields, so each draw reflects the last
 * mueiz call.
 */
using global::System;
using global::System.Collections;
using global::System.Collections.Generic;
using global::System.Collections.ObjectModel;
using global::System.ComponentModel;
using global::System.ComponentModel.Design.Serialization;
using global::System.Diagnostics;
using global::System.Globalization;
using global::System.IO;
using global::System.Linq;
using global::System.Reflection;
using global::System.Runtime.InteropServices;
using global::System.Runtime.Serialization;
using global::System.Text;
using global::System.Threading;
using global::System.Threading.Tasks;
using global::System.Windows;
using global::System.Windows.Input;
using global::System.Windows.Media;
using global::System.Windows.Media.Imaging;
using global::System.Windows.Shapes;

namespace ElvaRo.WPF.ChartingMVVM.DataCursor
{
    /// <summary>
    /// DataCursor is displaying information about any available data in order
    /// to perform basic data tracing operations.
    /// </summary>
    [Serializable()]
    [Description("DataCursor shows information about the closest data value to the mouse cursor.")]
    public class DataCursorPolar : DataCursor
    {
        /// <summary>
        /// Structure containing closest data information.
        /// </summary>
        [field: NonSerialized()]
        internal jjkvb muchc;

        /// <summary>
        /// Polar Axis title visibility in the label. True by default.
        /// </summary>
        internal bool m_bShowPolarAxisIndicator;

        #region Serializeable

        /// <summary>
        /// The four draw data objects below are built by mucjr and drawn by mtztt. They are
        /// released by FreeDrawData, by Dispose, and by mucjr when the indicator cannot be shown.
        /// </summary>
        [field: NonSerialized()]
        private global::ElvaRo.RenderingEngine.DrawData m_angleLabelPointer;
        [field: NonSerialized()]
        private global::ElvaRo.RenderingEngine.DrawData m_amplitudeLabelPointer;
        [field: NonSerialized()]
        private global::ElvaRo.RenderingEngine.DrawData m_angleLine;
        [field: NonSerialized()]
        private global::ElvaRo.RenderingEngine.DrawData m_amplitudeCircle;

        /// <summary>
        /// Rendered angle label text. mucjr disposes and rebuilds it on every successful pass, and
        /// mtztt draws it. The next field is the amplitude counterpart.
        /// </summary>
        [field: NonSerialized()]
        internal jjkoa mucjh;
        [field: NonSerialized()]
        internal jjkoa mucji;
        [field: NonSerialized()]
        private RenderingDefinitions.PointFloat m_amplitudeLabelPosition;
        [field: NonSerialized()]
        private RenderingDefinitions.PointFloat m_angleLabelPosition;
        /// <summary>
        /// Rotation in degrees for the angle label box and pointer. The text object gets a version
        /// flipped by 180 degrees for some ranges.
        /// </summary>
        [field: NonSerialized()]
        private double m_angleLabelRotation = 0;
        [field: NonSerialized()]
        private double m_amplitudeLabelRotation = 0;
        /// <summary>
        /// Measured text sizes. mucjr pads them by 10 in width and 4 in height after the text
        /// objects are built, so the drawn boxes are larger than the text.
        /// </summary>
        [field: NonSerialized()]
        private RenderingDefinitions.SizeFloat m_angleLabelSize;
        [field: NonSerialized()]
        private RenderingDefinitions.SizeFloat m_amplitudeLabelSize;
        /// <summary>
        /// Color from the nearest series, chosen in mucjr by the series color style. When a label
        /// is set to use the series color, mtztt also uses it at alpha 100 as that label's
        /// background.
        /// </summary>
        [field: NonSerialized()]
        private RenderingDefinitions.ColorRD m_seriesColor;

        /// <summary>
        /// Polar indicator settings, read by mucjr and mtztt. It is replaced through the
        /// ConfigureProperty callback and disposed in muekr and Dispose.
        /// </summary>
        internal ConfigurePolar m_Configure;

        /// <summary>
        /// Builds the text format from mucgd's mtssp and mtpwr plus the label font's bold and
        /// italic flags. A new one is made for each measurement and for each label text, so
        /// measured and rendered text use the same values.
        /// </summary>
        internal jjkol mucjq()
        {
            return new jjkol(mucgd.mtssp, mucgd.mtpwr, m_labelFont.Bold, m_labelFont.Italic);
        }
        #endregion

        /// <summary>
        /// Primary constructor
        /// </summary>
        public DataCursorPolar()
            : this(null)
        { }

        /// <summary>
        /// Secondary constructor
        /// </summary>
        /// <param name="owner">Owner Chart</param>
        public DataCursorPolar(IChartNode owner) : base(owner)
        {
            // The parameterless constructor reaches this point with a null owner.
            InitializeCursor();
        }

        /// <summary>
        /// Common constructor initialization
        /// </summary>
        private void InitializeCursor()
        {
            muchc = new jjkvb();
            m_bShowPolarAxisIndicator = true;
            m_Configure = new ConfigurePolar(this);
            // The result table starts hidden for the polar cursor.
            m_bShowResultTable = false;
            // Must come after the fields above are set, because it copies them into the dependency
            // properties, whose change callbacks write back into the same fields.
            UpdateDependencyProperties();
        }

        /// <summary>
        /// Updates the owner on the base, then on the result table, configuration and tracking
        /// point style, each with this cursor as owner. Null parts are skipped, and the OR keeps
        /// true if any call reports a change.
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

        /// <summary>
        /// Sets dependency properties from member variables.
        /// </summary>
        private void UpdateDependencyProperties()
        {
            // This pushes m_bShowPolarAxisIndicator. The indicator field is set to true in
            // InitializeCursor, while the property default is false.
            SetCurrentValue(ShowPolarAxisIndicatorProperty, m_bShowPolarAxisIndicator);
            SetCurrentValue(DataCursor.ShowResultTableProperty, m_bShowResultTable);
            SetCurrentValue(TrackingPointStyleProperty, m_trackingPointStyle);
            SetCurrentValue(ConfigureProperty, m_Configure);
        }

        /// <summary>
        /// Only the disposing path releases muchc through mtsbk and disposes the configuration.
        /// mueiz recreates muchc if it is used afterwards.
        /// </summary>
        internal override void muekr(bool disposing)
        {
            if (disposing)
            {
                if (muchc != null)
                {
                    muchc.mtsbk();
                }
                if (m_Configure != null)
                {
                    m_Configure.Dispose();
                }
                m_Configure = null;

                muchc = null;
            }
        }

        /// <summary>
        /// Called when the chart gets disposed.
        /// </summary>
        internal override void FreeDrawData(jjkru reason)
        {
            base.FreeDrawData(reason);
            // Only reason mttnq releases the four cached draw data objects. Other reasons keep
            // them for the next draw.
            if (reason == jjkru.mttnq)
            {
                jjkrh.mttkg(m_angleLabelPointer);
                jjkrh.mttkg(m_amplitudeLabelPointer);
                jjkrh.mttkg(m_amplitudeCircle);
                jjkrh.mttkg(m_angleLine);

                m_angleLabelPointer = null;
                m_amplitudeLabelPointer = null;
                m_amplitudeCircle = null;
                m_angleLine = null;
            }
        }

        /// <summary>
        /// Renders information about the closest data with special care to not go over polar axis.
        /// </summary>
        internal void mucjr(RenderingEngine.IRenderingEngine engine, RenderingDefinitions.PointFloat cursorPoint)
        {
            // With the indicator off, no nearest series, or no configuration, every cached
            // indicator shape is released and nothing is built. This is the path taken when mueiz
            // found no point.
            if (!m_bShowPolarAxisIndicator || muchc.mtxbh == null || m_Configure == null)
            {
                jjkrh.mttkg(m_angleLabelPointer);
                jjkrh.mttkg(m_amplitudeLabelPointer);
                jjkrh.mttkg(m_amplitudeCircle);
                jjkrh.mttkg(m_angleLine);

                m_angleLabelPointer = null;
                m_amplitudeLabelPointer = null;
                m_amplitudeCircle = null;
                m_angleLine = null;
                return;
            }

            // The nearest node is tested as a SeriesBasePolar first and as an
            // IntensityGridSeriesPolar second. Each supplies its axis through mtwmx.
            var seriesPolar = muchc.mtxbh as SeriesPolar.SeriesBasePolar;
            var seriesGridPolar = muchc.mtxbh as SeriesPolar.IntensityGridSeriesPolar;
            Axes.AxisPolar axis = null;
            if (seriesPolar != null)
            {
                axis = seriesPolar.mtwmx;
                // Picks the palette input that matches the color style. Amplitude uses Y, angle
                // uses X, and value uses Z, which mueiz set to the point's m_Value. LineStyle
                // takes the line color.
                switch (seriesPolar.m_ColorStyle)
                {
                    case PolarColorStyle.PalettedByAmplitude:
                        Color amplitudeColor;
                        seriesPolar.ValueRangePalette.GetColorByValue(muchc.mtxbw.Y, out amplitudeColor);
                        m_seriesColor = (RenderingDefinitions.ColorRD)amplitudeColor;
                        break;

                    case PolarColorStyle.LineStyle:
                        m_seriesColor = jjkrh.mttis(seriesPolar.LineStyle.Color);
                        break;

                    case PolarColorStyle.PalettedByAngle:
                        Color angleColor;
                        seriesPolar.ValueRangePalette.GetColorByValue(muchc.mtxbw.X, out angleColor);
                        m_seriesColor = (RenderingDefinitions.ColorRD)angleColor;
                        break;

                    case PolarColorStyle.PalettedByValue:
                        Color valueColor;
                        seriesPolar.ValueRangePalette.GetColorByValue(muchc.mtxbw.Z, out valueColor);
                        m_seriesColor = (RenderingDefinitions.ColorRD)valueColor;
                        break;

                    // Any other style leaves m_seriesColor as it was from the previous pass.
                    default:
                        break;
                }
            }
            else if (seriesGridPolar != null)
            {
                axis = seriesGridPolar.mtwmx;
                Color colorRD;
                // Intensity grids are always colored by the value stored in Z.
                seriesGridPolar.m_palette.GetColorByValue(muchc.mtxbw.Z, out colorRD);
                m_seriesColor = (RenderingDefinitions.ColorRD)colorRD;
            }
            // Half of mucyh, used as a horizontal offset from the axis center mucym. For example,
            // mucyh 400 gives 200, and with a label 60 wide the probe point is 200 + 40 + 30 = 270
            // right of center.
            double polarAxisDiam = axis.mucyh / 2.0;

            double angle = muchc.mtxbw.X;
            double amplitude = muchc.mtxbw.Y;
            // Keeps at least one decimal and at most six. 45 prints as "45.0" and 12.3456789 as
            // "12.345679".
            string angleText = angle.ToString("0.0#####");
            // mtqcj.mtuvd returns a rectangle for the text in the mucjq format. Its size becomes
            // the label size and the rectangle is passed on to the text object.
            RenderingDefinitions.RectangleRD angleTextRect = mtqcj.mtuvd.Invoke(angleText, mucjq());
            m_angleLabelSize = angleTextRect.Size;

            // The screen probe point is turned into a polar value. Only its amplitude is used
            // (item1), which places the angle label at the tracked angle just outside the axis
            // edge.
            PointPolar outerPoint = axis.CoordToValue(new PointFloat((float)(axis.mucym.X + polarAxisDiam + 40 + m_angleLabelSize.Width / 2), axis.mucym.Y));
            // The angle line ends on the axis rim at the maximum amplitude, or at the minimum when
            // amplitudes are reversed.
            RenderingDefinitions.PointFloat angleLineEnd = jjkrh.mttiu(axis.ValueToCoordDouble(angle, axis.m_bAmplitudeReversed ? axis.m_dMinAmplitude : axis.m_dMaxAmplitude));
            if (angleLineEnd.IsNaN)
            {
                // On a NaN end point the method stops before rebuilding anything, so the draw data
                // and labels from the previous pass stay in place.
                return;
            }

            // Every pass that gets this far turns on the axis diameter line.
            axis.m_bDiamAxisLineVisible = true;

            var item1 = new PointPolar(angle, outerPoint.Amplitude);
            var item2 = new PointPolar(angle, axis.m_bAmplitudeReversed ? axis.m_dMinAmplitude : axis.m_dMaxAmplitude);
            m_angleLabelPosition = jjkrh.mttiu(axis.ValueToCoord(item1));
            RenderingDefinitions.PointFloat axisEdgePoint = jjkrh.mttiu(axis.ValueToCoord(item2));

            // Adds the rendered axis start angle, converted from radians to degrees, and wraps the
            // sum at 360. For example, angle 30 with a start of π/2 gives 120, while on a reversed
            // axis it gives (360 − 30 + 90) % 360 = 60.
            m_angleLabelRotation = axis.m_bReversed ? (360.0 - angle + axis.m_dAngularAxisRenderedAngleRad * 180.0 / Math.PI) % 360 : (angle + axis.m_dAngularAxisRenderedAngleRad * 180.0 / Math.PI) % 360;
            // The previous label text is disposed before its replacement is created.
            mucjh?.Dispose();
            // When the rotation lies between 90 and 270, the text is turned a further half turn. A
            // box rotation of 120 therefore gives a text rotation of −60.
            mucjh = new jjkoa(this, null, angleText, m_angleLabelPosition, mucjq(),
                m_Configure.m_bAngleLabelUseSeriesColor ? m_seriesColor : m_Configure.m_AngleLabelForeground,
                jjkmq.mtsix, jjkmq.mtsix, m_angleLabelRotation <= 270 && m_angleLabelRotation % 360 >= 90 ? m_angleLabelRotation - 180 : m_angleLabelRotation, ref angleTextRect);

            // Padding is added only after the text object is built from the unpadded rectangle, so
            // the padding affects just the box and pointer.
            m_angleLabelSize.Width += 10;
            m_angleLabelSize.Height += 4;
            // The amplitude label sits at the tracked amplitude along the amplitude axis angle,
            // rotated 90 degrees less than the rendered axis.
            m_amplitudeLabelRotation = (axis.AmplitudeAxisRenderedAngle - 90) % 360;
            var point = new PointPolar(axis.AmplitudeAxisAngle, amplitude);
            m_amplitudeLabelPosition = jjkrh.mttiu(axis.ValueToCoord(point));
            string amplitudeText = amplitude.ToString("0.0#####");
            RenderingDefinitions.RectangleRD amplitudeTextRect = mtqcj.mtuvd.Invoke(amplitudeText, mucjq());
            m_amplitudeLabelSize = amplitudeTextRect.Size;
            // A negative rendered angle is shifted into 0 to 360 for the flip test. For example,
            // −45 becomes 315, which lies in 180 to 360, so the text uses (−45 − 90) % 360 − 180 =
            // −315.
            double amplitudeAxisAngle = axis.AmplitudeAxisRenderedAngle < 0 ? axis.AmplitudeAxisRenderedAngle + 360 : axis.AmplitudeAxisRenderedAngle;
            mucji?.Dispose();
            mucji = new jjkoa(this, null, amplitudeText, m_amplitudeLabelPosition, mucjq(),
                m_Configure.m_bAmplitudeLabelUseSeriesColor ? m_seriesColor : m_Configure.m_AmplitudeLabelForeground,
                jjkmq.mtsix, jjkmq.mtsix, amplitudeAxisAngle <= 360 && amplitudeAxisAngle >= 180 ? m_amplitudeLabelRotation - 180 : m_amplitudeLabelRotation, ref amplitudeTextRect);

            m_amplitudeLabelSize.Width += 10;
            m_amplitudeLabelSize.Height += 4;
            // The pointer base is the padded label size grown by 4 more. A 50×14 text becomes
            // 60×18 for the box and 64×22 for the pointer.
            RenderingDefinitions.SizeFloat pointerSize = m_angleLabelSize;
            pointerSize.Width += 4;
            pointerSize.Height += 4;
            // Corners 0 and 3 are the two −width/2 corners of the rotated box. Together with the
            // axis edge point they form the triangle joining the label to the rim.
            SharpDX.Vector2[] labelCorners = mucju(pointerSize, m_angleLabelRotation, m_angleLabelPosition);
            engine.mtteb(ref m_angleLabelPointer, new RenderingDefinitions.PointFloat[]
            {
                new RenderingDefinitions.PointFloat(){X=labelCorners[0].X,Y=labelCorners[0].Y},
                new RenderingDefinitions.PointFloat(){X=labelCorners[3].X,Y=labelCorners[3].Y},
                new RenderingDefinitions.PointFloat(){X=axisEdgePoint.X,Y=axisEdgePoint.Y}
            }, m_Configure.m_AngleLabelBorderColor, true);

            // Measures the distance from the axis center to the tracked point, so the amplitude
            // circle passes through that point.
            double cursorDistance = mucjt(axis.mucym, cursorPoint);
            RenderingDefinitions.PointFloat[] circlePoints = null;
            RenderingDefinitions.RectangleRD circleBounds = new RenderingDefinitions.RectangleRD();


            double radius = cursorDistance;
            RenderingDefinitions.PointFloat center = axis.mucym;

            // Draws a full turn from 0 to 2π around the axis center, half a pixel wider than the
            // measured distance.
            engine.mudxw(center, 0, 2.0 * Math.PI, 0, 0, radius + 0.5,
                m_Configure.m_AmplitudeLineStyle.mtsnw,
                m_Configure.m_AmplitudeLineStyle.mtsnw,
                m_Configure.m_AmplitudeLineStyle.m_dWidth,
                false,
                jjkrh.mttmf(m_Configure.m_AmplitudeLineStyle.m_enumPattern),
                m_Configure.m_AmplitudeLineStyle.m_iPatternScale,
                ref circlePoints, ref circleBounds, ref m_amplitudeCircle);

            // The angle line runs from the tracked point out to the axis rim point computed above.
            engine.mudwd(jjknk.mtsld, ref m_angleLine, new[]
            {
                new RenderingDefinitions.PointFloat(cursorPoint.X, cursorPoint.Y),
                angleLineEnd,
            }, true, (float)m_Configure.m_AngleLineStyle.m_dWidth,
                jjkrh.mttmf(m_Configure.m_AngleLineStyle.m_enumPattern),
                m_Configure.m_AngleLineStyle.m_iPatternScale,
                (jjkmx)m_Configure.m_AngleLineStyle.m_enumAntiAliasing,
                m_Configure.m_AngleLineStyle.mtwiz, jjkna.mtskj, false, false, true);

        }


        #region --- FindTrackingPointPolar ---
        /// <summary>
        /// Finds closest point to mouse. Returns information about the closest data or none in null.
        /// </summary>
        internal override RenderingDefinitions.PointFloat mueiz(RenderingEngine.IRenderingEngine engine, RenderingDefinitions.PointFloat mousePoint, bool refresh)
        {
            // muchc is null after muekr and is recreated here.
            if (muchc == null)
                muchc = new jjkvb();

            IList<IDataCursor<PointDouble3D>> cursorItems = new List<IDataCursor<PointDouble3D>>();
            List<Views.ViewRound.RoundItemBase> roundItems = mtqcj.ViewPolar.mtyon();

            m_results.mtrav();

            // Only round items that implement IDataCursor and have cursor tracking enabled take
            // part.
            foreach (Views.ViewRound.RoundItemBase context in roundItems)
            {
                var cursorItem = context as IDataCursor<PointDouble3D>;
                if (cursorItem != null && context.m_bEnableCursorTracking)
                    cursorItems.Add(cursorItem);
            }

            // With nothing found, point stays NaN and muchc.mtxbh stays null. The method then
            // returns NaN and mucjr clears the indicators.
            float closestDistance = float.MaxValue;
            RenderingDefinitions.PointFloat point = new RenderingDefinitions.PointFloat(float.NaN, float.NaN);
            muchc.mtxbh = null;
            var closestFoundPoints = new PointDouble3D(double.NaN, double.NaN, double.NaN);
            var lst = new List<IDataCursor<PointDouble3D>>();
            lst.Clear();
            foreach (IDataCursor<PointDouble3D> current in cursorItems)
            {
                PointDouble3D found = current.muehy(mousePoint, this, out RenderingDefinitions.PointFloat foundCoord, out float distance);
                if (!foundCoord.IsNaN)
                {
                    float value = float.NaN;
                    // A Z of NaN or −1 carries no extra value. For SeriesBasePolar, Z is an index
                    // into Points, so Z = 3 reads Points[3].m_Value; for a grid, Z is the value
                    // itself.
                    if (!double.IsNaN(found.Z) && found.Z != -1)
                    {
                        if (current is SeriesPolar.SeriesBasePolar)
                            value = (current as SeriesPolar.SeriesBasePolar).Points[(int)found.Z].m_Value;
                        else if (current is SeriesPolar.IntensityGridSeriesPolar)
                            value = (float)found.Z;
                    }
                    distance = MathRoutines.mtwka(foundCoord, mousePoint);
                    // Using <= lets equal distances reach the tie handling below.
                    if (distance <= closestDistance)
                    {
                        if (distance == closestDistance)
                        {
                            // An exact match on angle and amplitude adds the item to the result
                            // list, so each series at the same spot gets a row. muchc then
                            // describes the later item, while closestFoundPoints stays unchanged.
                            if (found.X == closestFoundPoints.X && found.Y == closestFoundPoints.Y)
                            {
                                lst.Add(current);
                                closestDistance = distance;
                                point = foundCoord;
                                muchc.mtxbw.X = found.X;           //2D relative
                                muchc.mtxbw.Y = found.Y;           //2D relative

                                // Z is written only when a value exists. Otherwise it keeps
                                // whatever an earlier item or an earlier call left there.
                                if (!float.IsNaN(value))
                                    muchc.mtxbw.Z = value;    //use internal value
                                muchc.mtxbw.Tag = found.Tag;
                                muchc.mtxbh = (ChartNode)current;
                            }
                            else
                            {
                                // Both differences are made absolute and then taken as log10, so
                                // below −6 means below 1e-6. For example, differences 5e-7 and
                                // 2e-7 pass, while 2e-6 (log10 about −5.7) fails and the item is
                                // ignored. A zero difference gives negative infinity and passes.
                                double angleDifference = found.X - closestFoundPoints.X;
                                double amplitudeDifference = found.Y - closestFoundPoints.Y;
                                if (angleDifference < 0.0)
                                    angleDifference = -angleDifference;
                                if (amplitudeDifference < 0.0)
                                    amplitudeDifference = -amplitudeDifference;
                                angleDifference = Math.Log10(angleDifference);
                                amplitudeDifference = Math.Log10(amplitudeDifference);
                                // We need to calculate theposition both of X and Y, on the low data values the angle or amplitude can be very low and can have rounding issues
                                if (angleDifference < -6.0 && amplitudeDifference < -6.0)
                                {

                                    lst.Add(current);
                                    closestDistance = distance;
                                    point = foundCoord;
                                    muchc.mtxbw.X = found.X;           //2D relative
                                    muchc.mtxbw.Y = found.Y;           //2D relative

                                    if (!float.IsNaN(value))
                                        muchc.mtxbw.Z = value;    //use internal value
                                    muchc.mtxbw.Tag = found.Tag;
                                    muchc.mtxbh = (ChartNode)current;

                                }
                            }
                        }
                        else
                        {

                            // A strictly closer item drops all earlier ties and becomes the new
                            // reference point for later comparisons.
                            lst.Clear();

                            point = foundCoord;
                            closestDistance = distance;
                            closestFoundPoints = found;

                            lst.Add(current);
                            muchc.mtxbw.X = closestFoundPoints.X;           //2D relative
                            muchc.mtxbw.Y = closestFoundPoints.Y;           //2D relative
                            if (!float.IsNaN(value))
                                muchc.mtxbw.Z = value;    //use internal value
                            muchc.mtxbw.Tag = found.Tag;
                            muchc.mtxbh = (ChartNode)current;
                        }
                    }
                }
            }

            mucgq();

            // Each tied item first goes to muchv. Only when muchv returns false, meaning no
            // handler or a failed handler, are the default rows appended.
            foreach (IDataCursor<PointDouble3D> region in lst)
            {
                var results = region as Views.ViewRound.RoundItemBase;
                if (results != null && !muchv(results, new RenderingDefinitions.PointDouble3D(closestFoundPoints.X, closestFoundPoints.Y, closestFoundPoints.Z)))
                    AppendResultContent(results);
            }

            // The tracking point and muekx are drawn only when a point was found.
            if (!float.IsNaN(point.X))
            {
                if (m_bShowTrackingPoint)
                {
                    muekw(engine, point);
                }
                muekx(engine, point);
            }

            // Always called, even with nothing found, so the indicators are rebuilt or cleared to
            // match this search.
            mucjr(engine, point);

            return point;
        }
        #endregion

        /// <summary>
        /// Appends result content to the one currently being shown.
        /// </summary>
        private void AppendResultContent(Views.ViewRound.RoundItemBase series)
        {
            // Nothing is appended while the result table is hidden.
            if (series == null || m_bShowResultTable == false)
                return;

            List<string> values = new List<string>();
            string title = series.m_title.Text;
            var item = series as SeriesPolar.PointLineSeriesPolar;

            bool shouldShow = true;
            // A PointLineSeriesPolar adds rows only if its points or its line are visible. Other
            // series always do.
            if (item != null)
                shouldShow = item.m_bPointsVisible || item.m_bLineVisible;

            if (shouldShow)
            {
                values.Clear();
                // Writes one row for angle and one for amplitude using default ToString
                // formatting. Intensity grids get a third row for the value. The row labels come
                // from jjkxj.mudtt.
                values.Add(muchc.mtxbw.X.ToString());
                mucgn(series, title, jjkxj.mudtt(89386), values);
                values.Clear();
                values.Add(muchc.mtxbw.Y.ToString());
                mucgn(series, title, jjkxj.mudtt(89399), values);

                if (series is SeriesPolar.IntensityGridSeriesPolar )
                {
                    values.Clear();
                    values.Add(muchc.mtxbw.Z.ToString());
                    mucgn(series, title, jjkxj.mudtt(89345), values);
                }
            }
        }

        /// <summary>
        /// Gets 2D distance from point
        /// </summary>
        internal double mucjt(RenderingDefinitions.PointFloat point1, RenderingDefinitions.PointFloat point2)
        {
            // Plain Euclidean distance. For example, (0,0) and (3,4) give 5.
            double dx = Math.Abs(point1.X - point2.X);
            double dy = Math.Abs(point1.Y - point2.Y);
            return Math.Sqrt(dx * dx + dy * dy);
        }

        internal SharpDX.Vector2[] mucju(RenderingDefinitions.SizeFloat size, double angle, RenderingDefinitions.PointFloat center)
        {
            // Multiplying by π/180 converts the degree rotation to radians. The sign is flipped
            // before building the rotation matrix.
            float angleRad = (float)-(0.017453292519943295 * angle);
            SharpDX.Vector2 centerVector = new SharpDX.Vector2(center.X, center.Y);
            SharpDX.Vector2[] corners = new SharpDX.Vector2[]
            {
                new SharpDX.Vector2(),
                new SharpDX.Vector2(),
                new SharpDX.Vector2(),
                new SharpDX.Vector2()
            };
            // Corners of a box centered at the origin, in order (−w/2,−h/2), (w/2,−h/2),
            // (w/2,h/2), (−w/2,h/2).
            corners[0].X = -0.5f * size.Width;
            corners[0].Y = -0.5f * size.Height;
            corners[1].X = 0.5f * size.Width;
            corners[1].Y = -0.5f * size.Height;
            corners[2].X = 0.5f * size.Width;
            corners[2].Y = 0.5f * size.Height;
            corners[3].X = -0.5f * size.Width;
            corners[3].Y = 0.5f * size.Height;
            // Rotates about the origin and then translates to the center. For example, size 20×10
            // at 0 degrees around (100,50) gives (90,45), (110,45), (110,55), (90,55).
            SharpDX.Matrix matrix = SharpDX.Matrix.RotationZ(angleRad) * SharpDX.Matrix.Translation(centerVector.X, centerVector.Y, 0f);
            // Transforms the array in place, so the returned array is the same one that was filled
            // above.
            SharpDX.Vector2.TransformCoordinate(corners, ref matrix, corners);
            return corners;
        }


        /// <summary>
        /// Gets the corresponding border color for the given node.
        /// </summary>
        internal override RenderingDefinitions.ColorRD mueks(ChartNode node)
        {
            // Polar series use their line color, and anything else falls back to the amplitude
            // label border color.
            if (node is SeriesPolar.SeriesBasePolar)
            {
                return (node as SeriesPolar.SeriesBasePolar).m_lineStyle.mtsnw;
            }
            else
                return m_Configure.m_AmplitudeLabelBorderColor;
        }
        /// <summary>
        /// Gets the corresponding border color for the given node.
        /// </summary>
        internal override RenderingDefinitions.ColorRD muekt(ChartNode node)
        {
            if (node is Views.ViewRound.RoundItemBase)
            {
                // Round items use their title's mtsnw color, and anything else falls back to the
                // angle label border color.
                return (node as Views.ViewRound.RoundItemBase).m_title.mtsnw;
            }
            else
                return m_Configure.m_AngleLabelBorderColor;
        }

        internal override void mtztt(RenderingEngine.IRenderingEngine engine)
        {
            // The base content is drawn first. The polar indicators follow only while the
            // indicator is on and a nearest series exists.
            base.mtztt(engine);

            if (m_bShowPolarAxisIndicator && (muchc.mtxbh != null))
            {
                RenderingDefinitions.ColorRD angleBackground, amplitudeBackground;
                // With series color enabled, the background is the series color at alpha 100 of
                // 255. Otherwise the configured background is used.
                if (m_Configure.m_bAngleLabelUseSeriesColor)
                {
                    angleBackground = jjkrh.mttis(Color.FromArgb(100, m_seriesColor.R, m_seriesColor.G, m_seriesColor.B));
                }
                else
                {
                    angleBackground = m_Configure.m_AngleLabelBackground;
                }

                if (m_Configure.m_bAmplitudeLabelUseSeriesColor)
                {
                    amplitudeBackground = jjkrh.mttis(Color.FromArgb(100, m_seriesColor.R, m_seriesColor.G, m_seriesColor.B));
                }
                else
                {
                    amplitudeBackground = m_Configure.m_AmplitudeLabelBackground;
                }
                // Hair-cross lines gate both shapes, and each one also needs its own visibility
                // flag in the configuration.
                if (ShowHaircrossLines)
                {
                    if (m_Configure.m_bAmplitudeLineVisible)
                        engine.mttde(m_amplitudeCircle);
                    if (m_Configure.m_bAngleLineVisible)
                        engine.mttde(m_angleLine);

                }
                // Each label draws its box first, then its text on top. The angle label also draws
                // the pointer triangle built in mucjr.
                if (ShowLabels)
                {
                    if (m_Configure.m_bAngleLabelVisible)
                    {
                        engine.mudyq(new RenderingDefinitions.PointFloat()
                        {
                            X = 0.5f,
                            Y = 0.5f
                        }, m_angleLabelPosition, m_angleLabelSize, angleBackground, angleBackground, jjkmp.mtsiw,
                             m_angleLabelRotation, jjknb.mtskl, 2,
                             m_Configure.m_AngleLabelBorderColor,
                             m_Configure.m_AngleLabelBorderColor);
                        if (mucjh != null)
                            engine.mttdt(mucjh);
                        engine.mttde(m_angleLabelPointer);
                    }
                    if (m_Configure.m_bAmplitudeLabelVisible)
                    {
                        engine.mudyq(new RenderingDefinitions.PointFloat()
                        {
                            X = 0.5f,
                            Y = 0.5f
                        }, m_amplitudeLabelPosition, m_amplitudeLabelSize, amplitudeBackground, amplitudeBackground, jjkmp.mtsiw,
                             m_amplitudeLabelRotation, jjknb.mtskl, 2,
                             m_Configure.m_AmplitudeLabelBorderColor,
                             m_Configure.m_AmplitudeLabelBorderColor);
                        engine.mttdt(mucji);
                    }


                }

            }
        }

        #region --- (private) muchv ---
        /// <summary>
        /// Lets the event handlers format the result content of the given series.
        /// </summary>
        internal bool muchv(ChartNode node, RenderingDefinitions.PointDouble3D value)
        {
            // With no handler attached, this falls through to clear muckt and return false, so the
            // caller appends default rows.
            if (m_changeResultContent != null)
            {
                ViewPolarDataCursorResultTableFormatEventArgs args = new ViewPolarDataCursorResultTableFormatEventArgs();
                args.Amplitude = value.Y;
                args.Angle = value.X;
                // Value is filled only for intensity grids, where Z is the cell value. For other
                // series it is NaN.
                args.Value = node is SeriesPolar.IntensityGridSeriesPolar ? value.Z : double.NaN;
                if (node is SeriesPolar.IntensityGridSeriesPolar)
                {
                    // Grids report two indexes, muabw and muabx. Series report muars with −1 as
                    // the secondary index.
                    args.PrimaryDataIndex = ((SeriesPolar.IntensityGridSeriesPolar)node).muabw;
                    args.SecondaryDataIndex = ((SeriesPolar.IntensityGridSeriesPolar)node).muabx;
                }
                else if (node is SeriesPolar.SeriesBasePolar)
                {
                    args.PrimaryDataIndex = ((SeriesPolar.SeriesBasePolar)node).muars;
                    args.SecondaryDataIndex = -1;
                }
                args.Series = node;


                if (m_changeResultContent != null)
                {
                    try
                    {
                        // A handler that throws is caught silently. The method then clears muckt
                        // and returns false, so default rows are used.
                        m_changeResultContent(this, args);

                        // The handler's ResultContent is stored with its node, and returning true
                        // tells mueiz to skip the default rows for it.
                        m_results.muckt.Add(new Tuple<ChartNode, string>(node, args.ResultContent));
                        return true;
                    }
                    catch
                    {

                    }
                }
            }
            m_results.muckt.Clear();
            return false;
        }

        #endregion

        /// <summary>
        /// Disposes resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Owned resources are disposed only when disposing, but the references below are
            // cleared in both cases before the base runs.
            if (disposing)
            {
                if (m_angleLabelPointer != null)
                    m_angleLabelPointer.Dispose();
                if (m_amplitudeLabelPointer != null)
                    m_amplitudeLabelPointer.Dispose();
                if (m_amplitudeCircle != null)
                    m_amplitudeCircle.Dispose();
                if (m_angleLine != null)
                    m_angleLine.Dispose();
                // Rendered label texts are disposed here and when replaced, but not in
                // FreeDrawData.
                mucji?.Dispose();
                mucjh?.Dispose();
                m_Configure?.Dispose();

            }
            m_Configure = null;
            mucjh = null;
            mucji = null;
            m_angleLabelPointer = null;
            m_amplitudeLabelPointer = null;
            m_amplitudeCircle = null;
            m_angleLine = null;
            base.Dispose(disposing);
        }

        public override string ToString()
        {
            // Always returns an empty string.
            return "";
        }

        /// <summary>
        /// Gets the latest angle and amplitude.
        /// </summary>
        /// <returns>PointDouble3D</returns>
        public PointDouble3D GetAngleAndAmplitude()
        {
            // Returns the last values stored by mueiz. A search that finds nothing resets only
            // mtxbh, so these values can come from an earlier search.
            return new PointDouble3D(muchc.mtxbw.X, muchc.mtxbw.Y, muchc.mtxbw.Z, muchc.mtxbw.Tag);
        }

        /// <summary>
        /// The delegate to use for handlers that receive the FormatText event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the FormatText event.")]
        public delegate void ChangeResultContentEventHandler(object sender, ViewPolarDataCursorResultTableFormatEventArgs e);

        /// <summary>
        /// Change result content.
        /// </summary>
        [Description("Change result content.")]
        public event ChangeResultContentEventHandler ChangeResultContent
        {
            // Handlers go into a field marked NonSerialized, so they are not kept when the cursor
            // is serialized.
            add { m_changeResultContent += value; }
            remove { m_changeResultContent -= value; }
        }

        [field: NonSerialized()]
        private ChangeResultContentEventHandler m_changeResultContent;

        #region Dependency properties

        /// <summary>
        /// Polar axis indicator visibility.
        /// </summary>
        [Description("ShowPolarAxisIndicator. This is a dependency property.")]
        public bool ShowPolarAxisIndicator
        {
            // The getter reads the dependency property, not the field. The field follows through
            // mucjv.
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
        /// Registered with DataCursor as the owner type and false as the default. InitializeCursor
        /// overrides that default through SetCurrentValue.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ShowPolarAxisIndicatorProperty =
            ChartNode.RegisterDependencyProperty<bool, DataCursor>(jjkxj.mudtt(89351), false, mucjv);
        /// <summary>
        /// Called when ShowPolarAxisIndicatorProperty changes.
        /// </summary>
        internal static void mucjv(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cursor = (DataCursorPolar)d;
            // mtvhe runs only when UpdateValue reports true.
            if (ChartNode.UpdateValue(ref cursor.m_bShowPolarAxisIndicator, (bool)e.NewValue) == true)
                cursor.mtvhe(0, null);
        }

        /// <summary>
        /// Configure
        /// </summary>
        [Description("Configure. This is a dependency property.")]
        public ConfigurePolar Configuration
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
        public static readonly System.Windows.DependencyProperty ConfigureProperty =
            ChartNode.RegisterDependencyProperty<ConfigurePolar, DataCursorPolar>(jjkxj.mudtt(89454), null, mucia);
        /// <summary>
        /// Called when ConfigureProperty changes.
        /// </summary>
        internal static void mucia(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var context = (DataCursorPolar)d;
            // Compares references, so assigning the same ConfigurePolar instance again does
            // nothing.
            if (e.NewValue != e.OldValue)
            {
                context.m_Configure = (ConfigurePolar)e.NewValue;
                context.mtvhe(0, null);
            }
        }

        /// <summary>
        /// Gets and sets tracking point style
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
        /// Uses the base class callback DataCursor.mucgz rather than one defined in this class.
        /// </summary>
        public static readonly System.Windows.DependencyProperty TrackingPointStyleProperty =
            ChartNode.RegisterDependencyProperty<PointShapeStyle, DataCursorPolar>(jjkxj.mudtt(89468), null, DataCursor.mucgz);

        #endregion
    }
}
