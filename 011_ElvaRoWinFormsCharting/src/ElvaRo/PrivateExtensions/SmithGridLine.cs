/*
 * Represents one grid arc on the handler's AxisSmith and recomputes its geometry lazily from an
 * imaginary value (ImgValue) and an optional pivot point. update() first rebuilds the circle
 * center and normalized value in m_transformParameters when ImgValue changed, then recomputes
 * start/end points and arc angles when the pivot or parameters changed. calcEndpoints maps the arc
 * into view coordinates and, if enabled, clips it against a rectangle. AddNewLine and AddLine
 * attach a child line of the toggled gtazr type and register it with the shared
 * SmithGridLineHandler. Transform builds a copy mirrored across the horizontal axis.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.RenderingDefinitions;
using RPointFloat = ElvaRo.RenderingDefinitions.PointFloat;
using RRectangleRD = ElvaRo.RenderingDefinitions.RectangleRD;
using PointFloat = ElvaRo.WinForms.Charting.PointFloat;

namespace ElvaRo.PrivateExtensions
{
    // ##############################################################################################################
    // ###################################          SmithGridLine          ##########################################
    // ##############################################################################################################
    class SmithGridLine
    {
        /// <summary>
        /// Shared by every instance; each run of the main constructor reads it into
        /// m_TempLineNumber and then increments it.
        /// </summary>
        public static int m_GlobalLineCounter = 0;
        public int m_TempLineNumber;
        public gtazr m_Type;
        public bool m_Visible = true;
        public string m_Text = "";
        public SmithGridLineHandler m_AxisHandler;
        /// <summary>
        /// Parent this line was attached to, or null for base and extra lines; a null parent makes
        /// the constructor give the line a default pivot of (1,0).
        /// </summary>
        public SmithGridLine m_AssociatedLine;
        /// <summary>
        /// Children attached through AddLine; each is also registered in the handler's m_Lines.
        /// </summary>
        public List<SmithGridLine> m_TransformedLines = new List<SmithGridLine>();

        /// <summary>
        /// Read by the code as follows: lalwt is the normalized value and lalwu the circle center,
        /// lalwp/lalwr are the current start/end angles in degrees, and lalwq/lalws hold the
        /// unclipped angles that calcEndpoints restores from on every call.
        /// </summary>
        public tcxau m_transformParameters;

        public bool m_EndpointsCalculated = false;

        /// <summary>
        /// Start/End are the current, possibly clipped points; the Base pair holds the unclipped
        /// points from calcStartEndPoints.
        /// </summary>
        public RPointFloat m_StartPointRD;
        public RPointFloat m_BaseStartPointRD;
        public RPointFloat m_EndPointRD;
        public RPointFloat m_BaseEndPointRD;
        /// <summary>
        /// Only set for gtazr.dfwxy lines, as the axis position of ImgValue.
        /// </summary>
        public RPointFloat m_AxisPointRD;
        /// <summary>
        /// Third point tested against the view rectangle in calcEndpoints, next to the start and
        /// end points.
        /// </summary>
        public RPointFloat m_FarPointRD;
        /// <summary>
        /// Angle in degrees, taken from the start or end angle depending on whether the axis point
        /// lies above the pivot.
        /// </summary>
        public double m_Angle;
        internal bool m_Marked;
        public GridOptionsRound m_gridOptions;
        internal RPointFloat m_Offset = new RPointFloat(0, 0);
        public int m_number = -1;

        internal SmithGridLine(SmithGridLineHandler axisHandler, gtazr type, SmithGridLine line, double imgValue, int number)
        {
            m_TempLineNumber = m_GlobalLineCounter++;

            m_AxisHandler = axisHandler;

            m_AssociatedLine = line;

            m_Type = type;

            m_number = number;

            // Assigns the backing field rather than the property, so the change flags keep their
            // initial value of true.
            m_ImgValue = imgValue;

            // Goes through the Pivot setter, which also raises m_PivotChanged.
            if (line == null)
            {
                Pivot = new RPointFloat(1, 0);
            }
        }

        internal SmithGridLine(SmithGridLineHandler axisHandler, gtazr type, SmithGridLine line = null, double imgValue = double.NaN) : this(axisHandler, type, line, imgValue, -1)
        {
        }

        /// <summary>
        /// Copies geometry, text, visibility and arc parameters but not children, grid options, far
        /// point or m_Marked. The copy gets a new m_TempLineNumber. The change flags are copied
        /// last so that the Pivot assignment above does not force a recompute the source did not
        /// need.
        /// </summary>
        internal SmithGridLine(SmithGridLine line) : this(line.m_AxisHandler, line.m_Type, line.m_AssociatedLine, line.ImgValue, line.m_number)
        {
            m_BaseStartPointRD = line.m_BaseStartPointRD;
            m_StartPointRD = line.m_StartPointRD;
            m_BaseEndPointRD = line.m_BaseEndPointRD;
            m_EndPointRD = line.m_EndPointRD;
            m_AxisPointRD = line.m_AxisPointRD;
            m_Angle = line.m_Angle;
            Pivot = line.Pivot;

            m_Text = line.m_Text;
            m_Visible = line.m_Visible;

            m_transformParameters = line.m_transformParameters;

            m_PivotChanged = line.m_PivotChanged;
            m_ParametersChanged = line.m_ParametersChanged;
        }

        internal static SmithGridLine Transform(SmithGridLine line)
        {
            // Only gtazr.dfwxy lines can be mirrored; any other type throws.
            if (line.m_Type != gtazr.dfwxy)
            {
                throw new ArgumentException(tcxcn.pwimw(39213));
            }

            SmithGridLine line_CounterClockWise = new SmithGridLine(line);

            line_CounterClockWise.TransformInternal();
            return line_CounterClockWise;
        }

        /// <summary>
        /// Mirrors the line across Y = 0 by negating Y values and mapping each angle a to 360 - a;
        /// for example, an arc from 30° to 120° becomes one from 330° to 240°. The ImgValue setter
        /// raises both change flags unless the value is zero. A later update() therefore recomputes
        /// the parameters from the negated value.
        /// </summary>
        internal void TransformInternal()
        {
            ImgValue *= -1;

            m_transformParameters.lalwq = 360 - m_transformParameters.lalwq;
            m_transformParameters.lalws = 360 - m_transformParameters.lalws;
            m_transformParameters.lalwu.Y *= -1;
            m_transformParameters.lalwt *= -1;

            m_BaseStartPointRD.Y *= -1;
            m_BaseEndPointRD.Y *= -1;
            m_Pivot.Y *= -1;
            m_AxisPointRD.Y *= -1;

            m_Angle = 360 - m_Angle;

            // Current angles and points are reset to the mirrored base values, discarding any
            // earlier clipping.
            m_transformParameters.lalwp = m_transformParameters.lalwq;
            m_transformParameters.lalwr = m_transformParameters.lalws;

            m_StartPointRD = m_BaseStartPointRD;
            m_EndPointRD = m_BaseEndPointRD;
        }

        RPointFloat m_Pivot = new RPointFloat(float.NaN, float.NaN);
        /// <summary>
        /// The setter raises m_PivotChanged only when the value differs, so setting the same pivot
        /// again causes no recomputation.
        /// </summary>
        internal RPointFloat Pivot
        {
            get => m_Pivot;
            set
            {
                if (m_Pivot != value)
                {
                    m_Pivot = value;
                    m_PivotChanged = true;
                }
            }
        }

        double m_ImgValue = double.NaN;
        /// <summary>
        /// A changed value marks both the parameters and the pivot-dependent geometry as stale.
        /// Since NaN != NaN is true for double, assigning NaN always counts as a change.
        /// </summary>
        internal double ImgValue
        {
            get => m_ImgValue;
            set
            {
                if (m_ImgValue != value)
                {
                    m_ImgValue = value;
                    m_ParametersChanged = true;
                    m_PivotChanged = true;
                }
            }
        }

        /// <summary>
        /// Both flags start true, so the first update() performs a full computation.
        /// </summary>
        bool m_ParametersChanged = true;
        bool m_PivotChanged = true;

        void calcTransformParameters()
        {
            // Without a view nothing is computed; update() checks the same condition and keeps its
            // flag set.
            if (m_AxisHandler.m_Axis.m_View == null)
            {
                return;
            }

            m_transformParameters = new tcxau()
            {
                lalwt = getNormalizedValue(),
                lalwp = 0,
                lalwr = 0
            };

            // Must follow the initializer because getCenterInStaticRD reads lalwt.
            m_transformParameters.lalwu = getCenterInStaticRD();
        }

        /// <summary>
        /// Dispatches by type to AxisSmithBase.anfgt or anfgs, each called with ImgValue and 1.
        /// </summary>
        internal double getNormalizedValue()
        {
            if (m_Type == gtazr.dfwxw)
            {
                return AxisSmithBase.anfgt(ImgValue, 1);
            }

            return AxisSmithBase.anfgs(ImgValue, 1);
        }

        /// <summary>
        /// Places the center on the horizontal axis for dfwxw lines and on the vertical line X = 1
        /// otherwise. For example, with lalwt = 0.5 this gives (0.5, 0) or (1, 0.5).
        /// </summary>
        internal RPointFloat getCenterInStaticRD()
        {
            if (m_Type == gtazr.dfwxw)
            {
                return new RPointFloat((float)(1 - m_transformParameters.lalwt), 0);
            }

            return new RPointFloat(1, (float)m_transformParameters.lalwt);
        }

        /// <summary>
        /// For dfwxy lines the axis point and the pivot form the two ends, and whichever has the
        /// larger Y becomes the start. For other types the start is the pivot and the end is the
        /// pivot mirrored across Y = 0; for example, (0.2, 0.3) gives (0.2, -0.3). With no pivot,
        /// the old points stay and are still copied into the base pair.
        /// </summary>
        void calcStartEndPoints()
        {
            RPointFloat pivot = Pivot;

            if (m_Type == gtazr.dfwxy)
            {
                m_AxisPointRD = ChartExtensions.AsRenderPoint(m_AxisHandler.m_Axis.anfgw(new PointDouble(0, ImgValue)));

                // A missing pivot falls back to (1, 0) here without being stored in Pivot.
                if (pivot.IsNaN)
                {
                    pivot = new RPointFloat(1, 0);
                }

                if (m_AxisPointRD.Y > pivot.Y)
                {
                    m_StartPointRD = m_AxisPointRD;
                    m_EndPointRD = pivot;
                }
                else
                {
                    m_StartPointRD = pivot;
                    m_EndPointRD = m_AxisPointRD;
                }
            }
            else if (!pivot.IsNaN)
            {
                m_StartPointRD = pivot;

                RPointFloat mirrored = pivot;
                mirrored.Y -= 2 * pivot.Y;
                m_EndPointRD = mirrored;
            }

            m_BaseStartPointRD = m_StartPointRD;
            m_BaseEndPointRD = m_EndPointRD;
        }

        void calcArcs()
        {
            // Angles run from the center to the unclipped points and are converted from radians to
            // degrees.
            m_transformParameters.lalwp = ChartExtensions.RadToDeg(m_transformParameters.lalwu.AngleToPoint(m_BaseStartPointRD, true));
            m_transformParameters.lalwr = ChartExtensions.RadToDeg(m_transformParameters.lalwu.AngleToPoint(m_BaseEndPointRD, true));

            // Equal angles mean the two points coincide, so the end is pushed one full turn ahead
            // to draw a whole circle; for example, 180 and 180 become 180 and 540.
            if (m_transformParameters.lalwp == m_transformParameters.lalwr)
            {
                m_transformParameters.lalwr += 360;
            }

            // Uses the same ordering rule as calcStartEndPoints, with 0 taking the place of an
            // unset pivot's Y.
            if (m_AxisPointRD.Y > (Pivot.IsNaN ? 0f : Pivot.Y))
            {
                m_Angle = m_transformParameters.lalwp;
            }
            else
            {
                m_Angle = m_transformParameters.lalwr;
            }

            // These saved angles are what calcEndpoints and TransformInternal restore from.
            m_transformParameters.lalwq = m_transformParameters.lalwp;
            m_transformParameters.lalws = m_transformParameters.lalwr;
        }

        /// <summary>
        /// Only a rectangle with positive width and height leads to projection and clipping. With
        /// any other rectangle, m_Angle is still reselected and m_EndpointsCalculated is set.
        /// </summary>
        internal void calcEndpoints(RRectangleRD vUCRd)
        {
            // For dfwxw lines the far point is (1 - 2t, 0), one t further left than the center (1
            // - t, 0); for example, t = 0.25 gives center (0.75, 0) and far point (0.5, 0). Other
            // types use the axis point.
            m_FarPointRD = m_Type == gtazr.dfwxw ? new RPointFloat(-2f * (float)m_transformParameters.lalwt + 1f, 0) : m_AxisPointRD;

            if (vUCRd.Width > 0 && vUCRd.Height > 0)
            {
                RPointFloat rotationCenter = m_AxisHandler.m_Axis.m_View.UCValueToCoordInternal(m_transformParameters.lalwu, false);
                RPointFloat farPoint = m_AxisHandler.m_Axis.m_View.UCValueToCoordInternal(m_FarPointRD, false);
                // Passed to GetIntersections together with the center in coordinate space.
                double radius = Math.Abs(m_AxisHandler.MinimumValue * m_transformParameters.lalwt);

                // Every call restarts from the unclipped angles and points, so repeated calls do
                // not clip an already clipped arc.
                m_transformParameters.lalwp = m_transformParameters.lalwq;
                m_transformParameters.lalwr = m_transformParameters.lalws;

                m_StartPointRD = m_BaseStartPointRD;
                m_EndPointRD = m_BaseEndPointRD;

                RPointFloat startPoint = m_AxisHandler.m_Axis.m_View.UCValueToCoordInternal(m_StartPointRD, false);
                RPointFloat endPoint = m_AxisHandler.m_Axis.m_View.UCValueToCoordInternal(m_EndPointRD, false);

                // With clipping off, a dfwxy arc is instead cut at the coordinate of (1, 0).
                // Depending on the sign of the center's Y, that point replaces either the start or
                // the end. The ±360 adjustment keeps the start angle at or below the end angle.
                if (!m_AxisHandler.ClippingEnabled)
                {
                    if (m_Type == gtazr.dfwxy)
                    {
                        RPointFloat JustAboveNormingCircleArc = m_AxisHandler.m_Axis.m_View.UCValueToCoordInternal(new RPointFloat(1, 0), false);
                        if (m_transformParameters.lalwu.Y > 0)
                        {
                            startPoint = JustAboveNormingCircleArc;
                            m_transformParameters.lalwp = 360 - ChartExtensions.RadToDeg(rotationCenter.AngleToPoint(startPoint, true));
                            if (m_transformParameters.lalwp > m_transformParameters.lalwr)
                            {
                                m_transformParameters.lalwp -= 360;
                            }
                        }
                        else
                        {
                            endPoint = JustAboveNormingCircleArc;
                            m_transformParameters.lalwr = 360 - ChartExtensions.RadToDeg(rotationCenter.AngleToPoint(endPoint, true));
                            if (m_transformParameters.lalwp > m_transformParameters.lalwr)
                            {
                                m_transformParameters.lalwr += 360;
                            }
                        }
                    }

                    // Converts the coordinate-space points back to chart values before storing
                    // them.
                    m_AxisHandler.m_Axis.m_View.CoordsToUCValueInternal(ref startPoint, false);
                    m_AxisHandler.m_Axis.m_View.CoordsToUCValueInternal(ref endPoint, false);
                    m_StartPointRD = startPoint;
                    m_EndPointRD = endPoint;
                }

                bool startPointIsOnView;
                bool endPointIsOnView;
                bool centerPointIsOnView;

                startPointIsOnView = vUCRd.Contains(startPoint.X, startPoint.Y);
                endPointIsOnView = vUCRd.Contains(endPoint.X, endPoint.Y);
                centerPointIsOnView = vUCRd.Contains(farPoint.X, farPoint.Y);

                // Visibility is reset on every call and cleared only by the zero-intersection case
                // below.
                m_Visible = true;

                // When clipping is on and any of the three points leaves the view, the arc's
                // crossings with the rectangle between the current angles are computed.
                if (m_AxisHandler.ClippingEnabled && (!startPointIsOnView || !endPointIsOnView || !centerPointIsOnView))
                {
                    List<RPointFloat> UCPoints = ChartExtensions.GetIntersections(vUCRd, rotationCenter, radius, m_transformParameters.lalwp, m_transformParameters.lalwr);

                    // A far point outside the view alone keeps both endpoints; only an endpoint
                    // outside the view triggers replacement.
                    if (!startPointIsOnView || !endPointIsOnView)
                    {
                        if (UCPoints.Count <= 0)
                        {
                            m_Visible = false;
                        }
                        else if (UCPoints.Count == 1)
                        {
                            // With one crossing, the endpoint that lies outside the view is
                            // replaced and its angle is recomputed.
                            if (startPointIsOnView)
                            {
                                endPoint = UCPoints[0];
                                m_transformParameters.lalwr = 360 - ChartExtensions.RadToDeg(rotationCenter.AngleToPoint(endPoint, true));
                            }
                            else
                            {
                                startPoint = UCPoints[0];
                                m_transformParameters.lalwp = 360 - ChartExtensions.RadToDeg(rotationCenter.AngleToPoint(startPoint, true));
                            }
                        }
                        else if (UCPoints.Count == 2)
                        {
                            // With two crossings, the point with the larger angle becomes the
                            // start. For example, angles 200 and 100 give a start of 200 and an
                            // end of 100.
                            double startAngle = 360 - ChartExtensions.RadToDeg(rotationCenter.AngleToPoint(UCPoints[0], true));
                            double endAngle = 360 - ChartExtensions.RadToDeg(rotationCenter.AngleToPoint(UCPoints[1], true));

                            if (startAngle > endAngle)
                            {
                                startPoint = UCPoints[0];
                                endPoint = UCPoints[1];
                                m_transformParameters.lalwp = startAngle;
                                m_transformParameters.lalwr = endAngle;
                            }
                            else
                            {
                                endPoint = UCPoints[0];
                                startPoint = UCPoints[1];
                                m_transformParameters.lalwr = startAngle;
                                m_transformParameters.lalwp = endAngle;
                            }
                        }

                        // Runs for every crossing count, including zero and more than two, in
                        // which case the coordinate-space points are kept.
                        m_AxisHandler.m_Axis.m_View.CoordsToUCValueInternal(ref startPoint, false);
                        m_AxisHandler.m_Axis.m_View.CoordsToUCValueInternal(ref endPoint, false);
                        m_StartPointRD = startPoint;
                        m_EndPointRD = endPoint;
                    }
                }
            }

            // Reselected here because clipping may have changed both angles.
            if (m_AxisPointRD.Y > (Pivot.IsNaN ? 0f : Pivot.Y))
            {
                m_Angle = m_transformParameters.lalwp;
            }
            else
            {
                m_Angle = m_transformParameters.lalwr;
            }

            m_EndpointsCalculated = true;
        }

        internal SmithGridLine AddNewLine(double ValueImg, int number)
        {
            // The child always has the other gtazr type and this line as its parent.
            SmithGridLine line = new SmithGridLine(m_AxisHandler, ChartExtensions.Toggle(m_Type), this, ValueImg, number);
            AddLine(line);
            return line;
        }

        internal void AddLine(SmithGridLine module)
        {
            // Parent and child must differ in type; otherwise an exception is thrown.
            if (module.m_Type == m_Type)
            {
                throw new ArgumentException(tcxcn.pwimw(39275));
            }

            module.m_AxisHandler = m_AxisHandler;

            module.m_AssociatedLine = this;
            // Registration puts the child in the handler list matching its type, while
            // m_TransformedLines keeps the tree link.
            m_AxisHandler.RegisterLine(module);
            m_TransformedLines.Add(module);
        }

        internal SmithGridLine AddTransformedLine(SmithGridLine line)
        {
            // Throws unless the given line is dfwxy and differs in type from this line.
            SmithGridLine line_CounterClockwise = Transform(line);
            AddLine(line_CounterClockwise);
            return line_CounterClockwise;
        }

        /// <summary>
        /// Builds a PointSmith with ImgValue and val in an order that depends on the type, converts
        /// it to a coordinate, and disposes the point afterwards.
        /// </summary>
        internal PointFloat ValueToImagCoord(double val)
        {
            if (m_Type == gtazr.dfwxw)
            {
                using (PointSmith point = new PointSmith(ImgValue, val, true, null))
                {
                    return m_AxisHandler.m_Axis.ValueToCoord(point, false);
                }
            }
            else
            {
                using (PointSmith point = new PointSmith(val, ImgValue, true, null))
                {
                    return m_AxisHandler.m_Axis.ValueToCoord(point, false);
                }
            }
        }

        /// <summary>
        /// When parameters changed but no view exists, returns with the flags still set so a later
        /// call retries. A parameter rebuild always forces the points and arcs to be recomputed
        /// too.
        /// </summary>
        internal void update()
        {
            if (m_ParametersChanged)
            {
                if (m_AxisHandler.m_Axis.m_View == null)
                {
                    return;
                }

                calcTransformParameters();
                m_ParametersChanged = false;
                m_PivotChanged = true;
            }

            if (m_PivotChanged)
            {
                calcStartEndPoints();
                calcArcs();
                m_PivotChanged = false;
            }
        }
    }
}
