/*
 * Computes the 3D geometry for one axis of the chart's 3D view and the tick offsets drawn next to
 * it. The geometry method takes the axis end points, the plane the axis lies in and the tick
 * sizes. Through out parameters it returns an inner and an outer axis line, two four-corner drag
 * nibs at the line ends, major and minor tick segments across the axis, and a box for mouse-wheel
 * interaction. Tick alignment and the axis location decide the shifts and the side that the nibs
 * and the wheel box extend toward. The two increment methods turn tick style alignment, label
 * alignment and optionally axis thickness into a signed offset for major and minor ticks. All
 * three methods only read the axis and view options and write nothing but their out parameters.
 */
using System;
using System.Windows.Controls;
using Vector3 = SharpDX.Vector3;

using AxisX3D = ElvaRo.WPF.ChartingMVVM.Axes.AxisX3D;
using AxisY3D = ElvaRo.WPF.ChartingMVVM.Axes.AxisY3D;
using AxisZ3D = ElvaRo.WPF.ChartingMVVM.Axes.AxisZ3D;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Fills every out vector from scratch on each call; nothing carries over from earlier
        /// calls. min and max are the axis end points. offset moves the axis line sideways within
        /// the plane, and tickAreaWidth is the distance from the inner line to the outer line. Only
        /// an axis dimension that matches plane is handled: X or Z in XZ, X or Y in XY, Y or Z in
        /// YZ. Any other pairing, or a plane with no case, returns every output as a zero vector.
        /// </summary>
        private void CalculateAxisGeometry3D(ElvaRo.WPF.ChartingMVVM.Axes.Axis3DBase axis, Vector3 min, Vector3 max, Plane3D plane, float tickAreaWidth, float offset, float majorTickLength, float majorTickPosition, float minorTickLength, float minorTickPosition, out Vector3 lineStart, out Vector3 lineEnd, out Vector3 lineStartOuter, out Vector3 lineEndOuter, out Vector3 startNib1, out Vector3 startNib2, out Vector3 startNib3, out Vector3 startNib4, out Vector3 endNib1, out Vector3 endNib2, out Vector3 endNib3, out Vector3 endNib4, out Vector3 majorTickStart, out Vector3 majorTickEnd, out Vector3 minorTickStart, out Vector3 minorTickEnd, out Vector3 wheelAreaMin, out Vector3 wheelAreaMax)
        {
            // Out parameters must be assigned before return, and starting from zero matters. Each
            // branch writes only some components, so the tick vectors keep zero in the two
            // coordinates they never set. The wheel-area components also stay zero when the axis
            // is not the subtype a branch checks for.
            lineStart = new Vector3();
            lineEnd = new Vector3();
            lineStartOuter = new Vector3();
            lineEndOuter = new Vector3();
            startNib1 = new Vector3();
            startNib2 = new Vector3();
            startNib3 = new Vector3();
            startNib4 = new Vector3();
            endNib1 = new Vector3();
            endNib2 = new Vector3();
            endNib3 = new Vector3();
            endNib4 = new Vector3();
            majorTickStart = new Vector3();
            majorTickEnd = new Vector3();
            minorTickStart = new Vector3();
            minorTickEnd = new Vector3();
            wheelAreaMin = new Vector3();
            wheelAreaMax = new Vector3();

            // The tick positions move by the same offset that moves the axis line, so the ticks
            // stay attached to the shifted line. With majorTickPosition 2 and offset 3, major
            // ticks start from 5 before the alignment shift is added.
            majorTickPosition += offset;
            minorTickPosition += offset;

            //tick shift by tick alignment
            float majorShift = 0;
            // Alignment moves ticks across the tick area: Near keeps 0, Center adds half of
            // tickAreaWidth and Far adds all of it. With tickAreaWidth 10 and Center, majorShift
            // is 5. With position 5 and majorTickLength 4 the major tick then runs from 10 to 14.
            // A null style leaves the shift at 0.
            if (axis.m_majorTickStyle != null)
            {
                if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Center)
                {
                    majorShift = tickAreaWidth / 2.0f;
                }
                else if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Far)
                {
                    majorShift = tickAreaWidth;
                }
            }
            float minorShift = 0;
            // Minor ticks follow the same rule, worked out on their own so major and minor ticks
            // can use different alignments.
            if (axis.m_minorTickStyle != null)
            {
                if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Center)
                {
                    minorShift = tickAreaWidth / 2.0f;
                }
                else if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Far)
                {
                    minorShift = tickAreaWidth;
                }
            }

            // size_space is the gap kept free at each end of the axis line, where the drag nibs
            // sit. It is the nib width when mouse scaling is allowed and 0 otherwise, so without
            // scaling the line reaches min and max. The nib's length and height are read
            // separately and shape the nib corners whether or not scaling is allowed.
            float size_space = axis.m_bAllowMouseScaling ? (float)axis.m_axisDragNib.m_size.Width : 0;
            float size_length = (float)axis.m_axisDragNib.m_size.m_dWidth;
            float size_height = (float)axis.m_axisDragNib.m_size.m_dHeight;

            // Each case picks the coordinate that runs along the axis, the coordinate that offset
            // and tickAreaWidth move, and the one copied unchanged from min and max. In every
            // handled branch the line runs from min to max along the axis, inset by size_space at
            // each end.
            switch (plane)
            {
                case Plane3D.XZ:
                    // X axis on the XZ plane: the line runs along X, offset and tickAreaWidth
                    // apply along Z, and Y is copied from min and max.
                    if (axis.m_dimension == AxisDimension3D.X)
                    {
                        lineStart.X = min.X + size_space;
                        lineStart.Y = min.Y;
                        lineStart.Z = min.Z + offset;

                        lineEnd.X = max.X - size_space;
                        lineEnd.Y = max.Y;
                        lineEnd.Z = max.Z + offset;

                        // The outer line is the inner line moved a further tickAreaWidth along Z,
                        // marking the far edge of the tick area.
                        lineStartOuter.X = min.X + size_space;
                        lineStartOuter.Y = min.Y;
                        lineStartOuter.Z = min.Z + offset + tickAreaWidth;

                        lineEndOuter.X = max.X - size_space;
                        lineEndOuter.Y = max.Y;
                        lineEndOuter.Z = max.Z + offset + tickAreaWidth;

                        // The start nib is a rectangle with corners 1 to 4 in order. Corner 1 sits
                        // back at min.X (lineStart.X minus size_space) on the outer tick edge.
                        // From there the nib spans size_length toward higher X and size_height
                        // toward lower Z. With min.X 0, size_space 8 and size_length 8 it covers X
                        // 0 to 8, exactly the gap before the line when scaling is on.
                        startNib1.X = lineStart.X - size_space;
                        startNib1.Y = lineStart.Y;
                        startNib1.Z = lineStart.Z + tickAreaWidth;

                        startNib2.X = startNib1.X + size_length;
                        startNib2.Y = startNib1.Y;
                        startNib2.Z = startNib1.Z;

                        startNib3.X = startNib1.X + size_length;
                        startNib3.Y = startNib1.Y;
                        startNib3.Z = startNib1.Z - size_height;

                        startNib4.X = startNib1.X;
                        startNib4.Y = startNib1.Y;
                        startNib4.Z = startNib1.Z - size_height;

                        // The end nib starts at lineEnd.X, which is max.X minus size_space, and
                        // spans size_length toward higher X. With equal nib width and length it
                        // therefore fills the gap up to max.X. Its Z extent matches the start nib.
                        endNib1.X = lineEnd.X;
                        endNib1.Y = lineEnd.Y;
                        endNib1.Z = lineEnd.Z + tickAreaWidth;

                        endNib2.X = endNib1.X + size_length;
                        endNib2.Y = endNib1.Y;
                        endNib2.Z = endNib1.Z;

                        endNib3.X = endNib1.X + size_length;
                        endNib3.Y = endNib1.Y;
                        endNib3.Z = endNib1.Z - size_height;

                        endNib4.X = endNib1.X;
                        endNib4.Y = endNib1.Y;
                        endNib4.Z = endNib1.Z - size_height;

                        // Location-dependent adjustments apply only when the axis is an AxisX3D.
                        // Otherwise the nibs keep the positions above, and wheelAreaMax.Y and
                        // wheelAreaMax.Z stay zero.
                        AxisX3D axisX = axis as AxisX3D;
                        if (axisX != null)
                        {
                            // For back locations all eight nib corners move along Z by size_height
                            // minus tickAreaWidth. Corner 1 then lands at lineStart.Z plus
                            // size_height, so the nib spans from the line toward higher Z instead
                            // of hanging from the outer edge. With lineStart.Z 0, tickAreaWidth 4
                            // and size_height 10, the nib moves from Z -6..4 to Z 0..10.
                            if (axisX.m_location == AxisXLocation3D.BottomBack || axisX.m_location == AxisXLocation3D.TopBack)
                            {
                                startNib1.Z += size_height - tickAreaWidth;
                                startNib2.Z += size_height - tickAreaWidth;
                                startNib3.Z += size_height - tickAreaWidth;
                                startNib4.Z += size_height - tickAreaWidth;
                                endNib1.Z += size_height - tickAreaWidth;
                                endNib2.Z += size_height - tickAreaWidth;
                                endNib3.Z += size_height - tickAreaWidth;
                                endNib4.Z += size_height - tickAreaWidth;

                                // The wheel box grows past max by m_dWheelAreaThickness, here
                                // toward higher Z, and toward higher Y for TopBack or lower Y for
                                // the other back location. The sum is done in double and only then
                                // cast to float.
                                wheelAreaMax.Z = (float)(max.Z + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);

                                if (axisX.m_location == AxisXLocation3D.TopBack)
                                {
                                    wheelAreaMax.Y = (float)(max.Y + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                                }
                                else
                                {
                                    wheelAreaMax.Y = (float)(max.Y - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                                }
                            }
                            else
                            {
                                // For the remaining locations the box grows toward lower Z.
                                // BottomFront grows toward lower Y, and any other location grows
                                // toward higher Y.
                                wheelAreaMax.Z = (float)(max.Z - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);

                                if (axisX.m_location == AxisXLocation3D.BottomFront)
                                {
                                    wheelAreaMax.Y = (float)(max.Y - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                                }
                                else
                                {
                                    wheelAreaMax.Y = (float)(max.Y + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                                }
                            }
                        }

                        // In this branch the wheel box starts at min and ends at max.X along the
                        // axis. For a BottomBack axis from (0,0,0) to (100,0,0) with thickness 5,
                        // wheelAreaMax becomes (100,-5,5).
                        wheelAreaMin.X = min.X;
                        wheelAreaMin.Y = min.Y;
                        wheelAreaMin.Z = min.Z;

                        wheelAreaMax.X = max.X;

                        // Only the Z component of the tick segments is set here; X and Y stay zero
                        // from the initialisation above.
                        majorTickStart.Z = majorTickPosition + majorShift;
                        majorTickEnd.Z = majorTickPosition + majorTickLength + majorShift;
                        minorTickStart.Z = minorTickPosition + minorShift;
                        minorTickEnd.Z = minorTickPosition + minorTickLength + minorShift;
                    }
                    else if (axis.m_dimension == AxisDimension3D.Z)
                    {
                        // Z axis on the XZ plane: the line runs along Z, offset and tickAreaWidth
                        // apply along X, and Y is copied from min and max.
                        lineStart.X = min.X + offset;
                        lineStart.Y = min.Y;
                        lineStart.Z = min.Z + size_space;

                        lineEnd.X = max.X + offset;
                        lineEnd.Y = max.Y;
                        lineEnd.Z = max.Z - size_space;

                        lineStartOuter.X = min.X + offset + tickAreaWidth;
                        lineStartOuter.Y = min.Y;
                        lineStartOuter.Z = min.Z + size_space;

                        lineEndOuter.X = max.X + offset + tickAreaWidth;
                        lineEndOuter.Y = max.Y;
                        lineEndOuter.Z = max.Z - size_space;

                        // Here corner 1 sits on the inner line at min.Z (lineStart.Z minus
                        // size_space). The nib spans size_height toward higher X and size_length
                        // toward higher Z. By default it therefore lies on the line side, unlike
                        // the X-axis nib, which hangs from the outer edge.
                        startNib1.X = lineStart.X;
                        startNib1.Y = lineStart.Y;
                        startNib1.Z = lineStart.Z - size_space;

                        startNib2.X = startNib1.X + size_height;
                        startNib2.Y = startNib1.Y;
                        startNib2.Z = startNib1.Z;

                        startNib3.X = startNib1.X + size_height;
                        startNib3.Y = startNib1.Y;
                        startNib3.Z = startNib1.Z + size_length;

                        startNib4.X = startNib1.X;
                        startNib4.Y = startNib1.Y;
                        startNib4.Z = startNib1.Z + size_length;

                        // The end nib starts exactly at lineEnd and extends size_length toward
                        // higher Z. It covers the gap up to max.Z when size_length equals
                        // size_space.
                        endNib1.X = lineEnd.X;
                        endNib1.Y = lineEnd.Y;
                        endNib1.Z = lineEnd.Z;

                        endNib2.X = endNib1.X + size_height;
                        endNib2.Y = endNib1.Y;
                        endNib2.Z = endNib1.Z;

                        endNib3.X = endNib1.X + size_height;
                        endNib3.Y = endNib1.Y;
                        endNib3.Z = endNib1.Z + size_length;

                        endNib4.X = endNib1.X;
                        endNib4.Y = endNib1.Y;
                        endNib4.Z = endNib1.Z + size_length;

                        AxisZ3D axisZ = axis as AxisZ3D;
                        if (axisZ != null)
                        {
                            // Left locations pull every corner back along X by size_height minus
                            // tickAreaWidth, so the nib's far X edge lands on the outer tick edge.
                            // With lineStart.X 0, tickAreaWidth 4 and size_height 10, the nib
                            // moves from X 0..10 to X -6..4.
                            if (axisZ.m_location == AxisZLocation3D.TopLeft || axisZ.m_location == AxisZLocation3D.BottomLeft)
                            {
                                startNib1.X -= size_height - tickAreaWidth;
                                startNib2.X -= size_height - tickAreaWidth;
                                startNib3.X -= size_height - tickAreaWidth;
                                startNib4.X -= size_height - tickAreaWidth;
                                endNib1.X -= size_height - tickAreaWidth;
                                endNib2.X -= size_height - tickAreaWidth;
                                endNib3.X -= size_height - tickAreaWidth;
                                endNib4.X -= size_height - tickAreaWidth;

                                // Left locations grow the wheel box toward lower X. Within them,
                                // TopLeft grows toward higher Y and BottomLeft toward lower Y.
                                wheelAreaMax.X = (float)(max.X - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);

                                if (axisZ.m_location == AxisZLocation3D.TopLeft)
                                {
                                    wheelAreaMax.Y = (float)(max.Y + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                                }
                                else
                                {
                                    wheelAreaMax.Y = (float)(max.Y - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                                }
                            }
                            else
                            {
                                // Any other location grows the box toward higher X, and toward
                                // lower Y only for BottomRight.
                                wheelAreaMax.X = (float)(max.X + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);

                                if (axisZ.m_location == AxisZLocation3D.BottomRight)
                                {
                                    wheelAreaMax.Y = (float)(max.Y - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                                }
                                else
                                {
                                    wheelAreaMax.Y = (float)(max.Y + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                                }
                            }
                        }

                        // The box starts at min and ends at max.Z along the axis.
                        wheelAreaMin.X = min.X;
                        wheelAreaMin.Y = min.Y;
                        wheelAreaMin.Z = min.Z;

                        wheelAreaMax.Z = max.Z;

                        // Ticks vary only in X here; their Y and Z stay zero.
                        majorTickStart.X = majorTickPosition + majorShift;
                        majorTickEnd.X = majorTickPosition + majorTickLength + majorShift;
                        minorTickStart.X = minorTickPosition + minorShift;
                        minorTickEnd.X = minorTickPosition + minorTickLength + minorShift;
                    }
                    break;
                case Plane3D.XY:
                    // X axis on the XY plane: the layout matches the XZ case, but offset,
                    // tickAreaWidth and nib height act along Y instead of Z.
                    if (axis.m_dimension == AxisDimension3D.X)
                    {
                        lineStart.X = min.X + size_space;
                        lineStart.Y = min.Y + offset;
                        lineStart.Z = min.Z;

                        lineEnd.X = max.X - size_space;
                        lineEnd.Y = max.Y + offset;
                        lineEnd.Z = max.Z;

                        lineStartOuter.X = min.X + size_space;
                        lineStartOuter.Y = min.Y + offset + tickAreaWidth;
                        lineStartOuter.Z = min.Z;

                        lineEndOuter.X = max.X - size_space;
                        lineEndOuter.Y = max.Y + offset + tickAreaWidth;
                        lineEndOuter.Z = max.Z;

                        // Corner 1 is at min.X on the outer tick edge. The nib spans size_length
                        // toward higher X and size_height toward lower Y, matching the XZ X-axis
                        // nib with Y in place of Z.
                        startNib1.X = lineStart.X - size_space;
                        startNib1.Y = lineStart.Y + tickAreaWidth;
                        startNib1.Z = lineStart.Z;

                        startNib2.X = startNib1.X + size_length;
                        startNib2.Y = startNib1.Y;
                        startNib2.Z = startNib1.Z;

                        startNib3.X = startNib1.X + size_length;
                        startNib3.Y = startNib1.Y - size_height;
                        startNib3.Z = startNib1.Z;

                        startNib4.X = startNib1.X;
                        startNib4.Y = startNib1.Y - size_height;
                        startNib4.Z = startNib1.Z;

                        endNib1.X = lineEnd.X;
                        endNib1.Y = lineEnd.Y + tickAreaWidth;
                        endNib1.Z = lineEnd.Z;

                        endNib2.X = endNib1.X + size_length;
                        endNib2.Y = endNib1.Y;
                        endNib2.Z = endNib1.Z;

                        endNib3.X = endNib1.X + size_length;
                        endNib3.Y = endNib1.Y - size_height;
                        endNib3.Z = endNib1.Z;

                        endNib4.X = endNib1.X;
                        endNib4.Y = endNib1.Y - size_height;
                        endNib4.Z = endNib1.Z;

                        AxisX3D axisX = axis as AxisX3D;
                        if (axisX != null)
                        {
                            // Top locations move the nibs along Y by size_height minus
                            // tickAreaWidth, so they rise from the axis line instead of hanging
                            // from the outer edge. The wheel box then grows toward higher Y, and
                            // toward higher Z for TopBack.
                            if (axisX.m_location == AxisXLocation3D.TopFront || axisX.m_location == AxisXLocation3D.TopBack)
                            {
                                startNib1.Y += size_height - tickAreaWidth;
                                startNib2.Y += size_height - tickAreaWidth;
                                startNib3.Y += size_height - tickAreaWidth;
                                startNib4.Y += size_height - tickAreaWidth;
                                endNib1.Y += size_height - tickAreaWidth;
                                endNib2.Y += size_height - tickAreaWidth;
                                endNib3.Y += size_height - tickAreaWidth;
                                endNib4.Y += size_height - tickAreaWidth;

                                wheelAreaMax.Y = (float)(max.Y + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);

                                if (axisX.m_location == AxisXLocation3D.TopBack)
                                {
                                    wheelAreaMax.Z = (float)(max.Z + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                                }
                                else
                                {
                                    wheelAreaMax.Z = (float)(max.Z - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                                }
                            }
                            else
                            {
                                // Other locations grow the box toward lower Y. BottomBack grows
                                // toward higher Z and the rest toward lower Z.
                                wheelAreaMax.Y = (float)(max.Y - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);

                                if (axisX.m_location == AxisXLocation3D.BottomBack)
                                {
                                    wheelAreaMax.Z = (float)(max.Z + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                                }
                                else
                                {
                                    wheelAreaMax.Z = (float)(max.Z - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                                }
                            }
                        }

                        wheelAreaMin.X = min.X;
                        wheelAreaMin.Y = min.Y;
                        wheelAreaMin.Z = min.Z;

                        // The box spans to max.X along the axis, and the ticks set only their Y
                        // component.
                        wheelAreaMax.X = max.X;

                        majorTickStart.Y = majorTickPosition + majorShift;
                        majorTickEnd.Y = majorTickPosition + majorTickLength + majorShift;
                        minorTickStart.Y = minorTickPosition + minorShift;
                        minorTickEnd.Y = minorTickPosition + minorTickLength + minorShift;
                    }
                    else if (axis.m_dimension == AxisDimension3D.Y)
                    {
                        // Y axis on the XY plane: the line runs along Y, offset and tickAreaWidth
                        // apply along X, and Z is copied from min and max.
                        lineStart.X = min.X + offset;
                        lineStart.Y = min.Y + size_space;
                        lineStart.Z = min.Z;

                        lineEnd.X = max.X + offset;
                        lineEnd.Y = max.Y - size_space;
                        lineEnd.Z = max.Z;

                        lineStartOuter.X = min.X + offset + tickAreaWidth;
                        lineStartOuter.Y = min.Y + size_space;
                        lineStartOuter.Z = min.Z;

                        lineEndOuter.X = max.X + offset + tickAreaWidth;
                        lineEndOuter.Y = max.Y - size_space;
                        lineEndOuter.Z = max.Z;

                        // Corner 1 is at lineStart.X minus size_height plus tickAreaWidth, so by
                        // default the nib's X range ends at the outer tick edge. The start nib
                        // runs down from lineStart.Y (min.Y plus size_space) by size_length. It
                        // covers min.Y to min.Y plus size_space when size_length equals
                        // size_space.
                        startNib1.X = lineStart.X - size_height + tickAreaWidth;
                        startNib1.Y = lineStart.Y;
                        startNib1.Z = lineStart.Z;

                        startNib2.X = startNib1.X;
                        startNib2.Y = startNib1.Y - size_length;
                        startNib2.Z = startNib1.Z;

                        startNib3.X = startNib1.X + size_height;
                        startNib3.Y = startNib1.Y - size_length;
                        startNib3.Z = startNib1.Z;

                        startNib4.X = startNib1.X + size_height;
                        startNib4.Y = startNib1.Y;
                        startNib4.Z = startNib1.Z;

                        // Corner 1 of the end nib sits size_length above lineEnd.Y, and corners 2
                        // and 3 step back down. The end nib thus covers lineEnd.Y to lineEnd.Y
                        // plus size_length, the gap up to max.Y.
                        endNib1.X = lineEnd.X + tickAreaWidth - size_height;
                        endNib1.Y = lineEnd.Y + size_length;
                        endNib1.Z = lineEnd.Z;

                        endNib2.X = endNib1.X;
                        endNib2.Y = endNib1.Y - size_length;
                        endNib2.Z = endNib1.Z;

                        endNib3.X = endNib1.X + size_height;
                        endNib3.Y = endNib1.Y - size_length;
                        endNib3.Z = endNib1.Z;

                        endNib4.X = endNib1.X + size_height;
                        endNib4.Y = endNib1.Y;
                        endNib4.Z = endNib1.Z;

                        AxisY3D axisY = axis as AxisY3D;
                        if (axisY != null)
                        {
                            // Right locations move the nibs along +X by size_height minus
                            // tickAreaWidth, which puts corner 1 back on lineStart.X. The nib then
                            // extends from the line toward higher X. The wheel box grows toward
                            // higher X, and toward higher Z only for BackRight.
                            if (axisY.m_location == AxisYLocation3D.BackRight || axisY.m_location == AxisYLocation3D.FrontRight)
                            {
                                startNib1.X += size_height - tickAreaWidth;
                                startNib2.X += size_height - tickAreaWidth;
                                startNib3.X += size_height - tickAreaWidth;
                                startNib4.X += size_height - tickAreaWidth;
                                endNib1.X += size_height - tickAreaWidth;
                                endNib2.X += size_height - tickAreaWidth;
                                endNib3.X += size_height - tickAreaWidth;
                                endNib4.X += size_height - tickAreaWidth;

                                wheelAreaMax.X = (float)(max.X + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);

                                if (axisY.m_location == AxisYLocation3D.BackRight)
                                {
                                    wheelAreaMax.Z = (float)(max.Z + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                                }
                                else
                                {
                                    wheelAreaMax.Z = (float)(max.Z - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                                }
                            }
                            else
                            {
                                // Other locations grow the box toward lower X, and toward higher Z
                                // only for BackLeft.
                                wheelAreaMax.X = (float)(max.X - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);

                                if (axisY.m_location == AxisYLocation3D.BackLeft)
                                {
                                    wheelAreaMax.Z = (float)(max.Z + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                                }
                                else
                                {
                                    wheelAreaMax.Z = (float)(max.Z - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                                }
                            }
                        }

                        // Ticks vary only in X. Setting them before the wheel area changes
                        // nothing, since the two groups write separate outputs.
                        majorTickStart.X = majorTickPosition + majorShift;
                        majorTickEnd.X = majorTickPosition + majorTickLength + majorShift;
                        minorTickStart.X = minorTickPosition + minorShift;
                        minorTickEnd.X = minorTickPosition + minorTickLength + minorShift;

                        // The box starts at min and spans to max.Y along the axis.
                        wheelAreaMin.X = min.X;
                        wheelAreaMin.Y = min.Y;
                        wheelAreaMin.Z = min.Z;

                        wheelAreaMax.Y = max.Y;
                    }
                    break;
                case Plane3D.YZ:
                    // Y axis on the YZ plane: the line runs along Y, offset and tickAreaWidth
                    // apply along Z, and X is copied from min and max.
                    if (axis.m_dimension == AxisDimension3D.Y)
                    {
                        lineStart.X = min.X;
                        lineStart.Y = min.Y + size_space;
                        lineStart.Z = min.Z + offset;

                        lineEnd.X = max.X;
                        lineEnd.Y = max.Y - size_space;
                        lineEnd.Z = max.Z + offset;

                        lineStartOuter.X = min.X;
                        lineStartOuter.Y = min.Y + size_space;
                        lineStartOuter.Z = min.Z + offset + tickAreaWidth;

                        lineEndOuter.X = max.X;
                        lineEndOuter.Y = max.Y - size_space;
                        lineEndOuter.Z = max.Z + offset + tickAreaWidth;

                        // The nibs follow the XY Y-axis pattern with Z in place of X. By default
                        // the nib's Z range ends at the outer tick edge, the start nib lies below
                        // lineStart.Y and the end nib above lineEnd.Y.
                        startNib1.X = lineStart.X;
                        startNib1.Y = lineStart.Y;
                        startNib1.Z = lineStart.Z - size_height + tickAreaWidth;

                        startNib2.X = startNib1.X;
                        startNib2.Y = startNib1.Y - size_length;
                        startNib2.Z = startNib1.Z;

                        startNib3.X = startNib1.X;
                        startNib3.Y = startNib1.Y - size_length;
                        startNib3.Z = startNib1.Z + size_height;

                        startNib4.X = startNib1.X;
                        startNib4.Y = startNib1.Y;
                        startNib4.Z = startNib1.Z + size_height;

                        endNib1.X = lineEnd.X;
                        endNib1.Y = lineEnd.Y + size_length;
                        endNib1.Z = lineEnd.Z - size_height + tickAreaWidth;

                        endNib2.X = endNib1.X;
                        endNib2.Y = endNib1.Y - size_length;
                        endNib2.Z = endNib1.Z;

                        endNib3.X = endNib1.X;
                        endNib3.Y = endNib1.Y - size_length;
                        endNib3.Z = endNib1.Z + size_height;

                        endNib4.X = endNib1.X;
                        endNib4.Y = endNib1.Y;
                        endNib4.Z = endNib1.Z + size_height;

                        AxisY3D axisY = axis as AxisY3D;
                        if (axisY != null)
                        {
                            // Back locations shift the nibs along +Z so they extend from the line
                            // toward higher Z. The wheel box grows toward higher Z, then toward
                            // lower X for BackLeft and higher X otherwise.
                            if (axisY.m_location == AxisYLocation3D.BackLeft || axisY.m_location == AxisYLocation3D.BackRight)
                            {
                                startNib1.Z += size_height - tickAreaWidth;
                                startNib2.Z += size_height - tickAreaWidth;
                                startNib3.Z += size_height - tickAreaWidth;
                                startNib4.Z += size_height - tickAreaWidth;
                                endNib1.Z += size_height - tickAreaWidth;
                                endNib2.Z += size_height - tickAreaWidth;
                                endNib3.Z += size_height - tickAreaWidth;
                                endNib4.Z += size_height - tickAreaWidth;

                                wheelAreaMax.Z = (float)(max.Z + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);

                                if (axisY.m_location == AxisYLocation3D.BackLeft)
                                {
                                    wheelAreaMax.X = (float)(max.X - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                                }
                                else
                                {
                                    wheelAreaMax.X = (float)(max.X + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                                }
                            }
                            else
                            {
                                // Other locations grow the box toward lower Z, and toward lower X
                                // only for FrontLeft.
                                wheelAreaMax.Z = (float)(max.Z - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);

                                if (axisY.m_location == AxisYLocation3D.FrontLeft)
                                {
                                    wheelAreaMax.X = (float)(max.X - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                                }
                                else
                                {
                                    wheelAreaMax.X = (float)(max.X + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                                }
                            }
                        }

                        // Ticks vary only in Z here; the box then spans to max.Y along the axis.
                        majorTickStart.Z = majorTickPosition + majorShift;
                        majorTickEnd.Z = majorTickPosition + majorTickLength + majorShift;
                        minorTickStart.Z = minorTickPosition + minorShift;
                        minorTickEnd.Z = minorTickPosition + minorTickLength + minorShift;

                        wheelAreaMin.X = min.X;
                        wheelAreaMin.Y = min.Y;
                        wheelAreaMin.Z = min.Z;

                        wheelAreaMax.Y = max.Y;
                    }
                    else if (axis.m_dimension == AxisDimension3D.Z)
                    {
                        // Z axis on the YZ plane: the line runs along Z, offset and tickAreaWidth
                        // apply along Y, and X is copied from min and max.
                        lineStart.X = min.X;
                        lineStart.Y = min.Y + offset;
                        lineStart.Z = min.Z + size_space;

                        lineEnd.X = max.X;
                        lineEnd.Y = max.Y + offset;
                        lineEnd.Z = max.Z - size_space;

                        lineStartOuter.X = min.X;
                        lineStartOuter.Y = min.Y + offset + tickAreaWidth;
                        lineStartOuter.Z = min.Z + size_space;

                        lineEndOuter.X = max.X;
                        lineEndOuter.Y = max.Y + offset + tickAreaWidth;
                        lineEndOuter.Z = max.Z - size_space;

                        // Corner 1 is at lineStart.Y plus tickAreaWidth minus size_height, and
                        // size_length before lineStart.Z. By default the start nib's Y range ends
                        // at the outer tick edge. It covers min.Z to min.Z plus size_space when
                        // size_length equals size_space.
                        startNib1.X = lineStart.X;
                        startNib1.Y = lineStart.Y + tickAreaWidth - size_height;
                        startNib1.Z = lineStart.Z - size_length;

                        startNib2.X = startNib1.X;
                        startNib2.Y = startNib1.Y + size_height;
                        startNib2.Z = startNib1.Z;

                        startNib3.X = startNib1.X;
                        startNib3.Y = startNib1.Y + size_height;
                        startNib3.Z = startNib1.Z + size_length;

                        startNib4.X = startNib1.X;
                        startNib4.Y = startNib1.Y;
                        startNib4.Z = startNib1.Z + size_length;

                        // The end nib starts at lineEnd.Z and runs size_length toward higher Z,
                        // into the gap before max.Z.
                        endNib1.X = lineEnd.X;
                        endNib1.Y = lineEnd.Y + tickAreaWidth - size_height;
                        endNib1.Z = lineEnd.Z;

                        endNib2.X = endNib1.X;
                        endNib2.Y = endNib1.Y + size_height;
                        endNib2.Z = endNib1.Z;

                        endNib3.X = endNib1.X;
                        endNib3.Y = endNib1.Y + size_height;
                        endNib3.Z = endNib1.Z + size_length;

                        endNib4.X = endNib1.X;
                        endNib4.Y = endNib1.Y;
                        endNib4.Z = endNib1.Z + size_length;

                        AxisZ3D axisZ = axis as AxisZ3D;
                        if (axisZ != null)
                        {
                            // Top locations shift the nibs along +Y so they rise from the axis
                            // line. The wheel box grows toward higher Y, then toward lower X for
                            // TopLeft and higher X otherwise.
                            if (axisZ.m_location == AxisZLocation3D.TopLeft || axisZ.m_location == AxisZLocation3D.TopRight)
                            {
                                startNib1.Y += size_height - tickAreaWidth;
                                startNib2.Y += size_height - tickAreaWidth;
                                startNib3.Y += size_height - tickAreaWidth;
                                startNib4.Y += size_height - tickAreaWidth;
                                endNib1.Y += size_height - tickAreaWidth;
                                endNib2.Y += size_height - tickAreaWidth;
                                endNib3.Y += size_height - tickAreaWidth;
                                endNib4.Y += size_height - tickAreaWidth;

                                wheelAreaMax.Y = (float)(max.Y + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);

                                if (axisZ.m_location == AxisZLocation3D.TopLeft)
                                {
                                    wheelAreaMax.X = (float)(max.X - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                                }
                                else
                                {
                                    wheelAreaMax.X = (float)(max.X + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                                }
                            }
                            else
                            {
                                // Other locations grow the box toward lower Y, and toward lower X
                                // only for BottomLeft.
                                wheelAreaMax.Y = (float)(max.Y - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);

                                if (axisZ.m_location == AxisZLocation3D.BottomLeft)
                                {
                                    wheelAreaMax.X = (float)(max.X - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                                }
                                else
                                {
                                    wheelAreaMax.X = (float)(max.X + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                                }
                            }
                        }

                        // Ticks vary only in Y; the box then spans to max.Z along the axis.
                        majorTickStart.Y = majorTickPosition + majorShift;
                        majorTickEnd.Y = majorTickPosition + majorTickLength + majorShift;
                        minorTickStart.Y = minorTickPosition + minorShift;
                        minorTickEnd.Y = minorTickPosition + minorTickLength + minorShift;

                        wheelAreaMin.X = min.X;
                        wheelAreaMin.Y = min.Y;
                        wheelAreaMin.Z = min.Z;

                        wheelAreaMax.Z = max.Z;
                    }
                    break;
            }
        }
        /// <summary>
        /// Returns how far each tick type is moved back along its own direction, chosen from its
        /// alignment and the label side. A null style leaves its increment at 0. Each result is 0,
        /// minus half the line length, or minus the full length. With m_iLineLength 5 and Center
        /// the increment is -2.5, because the division happens in float.
        /// </summary>
        private void CalculateTickIncrements(ElvaRo.WPF.ChartingMVVM.Axes.Axis3DBase axis, out float majorIncrement, out float minorIncrement, AxisAlignment3D labelAlignment)
        {
            //increment value in terms of direction of axis
            float majorLength = 0;
            float minorLength = 0;
            majorIncrement = 0;
            minorIncrement = 0;

            // With Inside labels, Near ticks move back their whole length, Center ticks half of
            // it, and Far ticks stay at 0.
            if (labelAlignment == AxisAlignment3D.Inside)
            {
                if (axis.m_majorTickStyle != null)
                {
                    majorLength = axis.m_majorTickStyle.m_iLineLength;
                    if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Near)
                    {
                        majorIncrement = -majorLength;
                    }
                    else if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Center)
                    {
                        majorIncrement = -majorLength / 2.0f;
                    }
                }
                if (axis.m_minorTickStyle != null)
                {
                    minorLength = axis.m_minorTickStyle.m_iLineLength;
                    if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Near)
                    {
                        minorIncrement = -minorLength;
                    }
                    else if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Center)
                    {
                        minorIncrement = -minorLength / 2.0f;
                    }
                }
            }
            else
            {
                // Any label alignment other than Inside mirrors the rule: Far ticks move back
                // their whole length, Center half, and Near stays at 0.
                if (axis.m_majorTickStyle != null)
                {
                    majorLength = axis.m_majorTickStyle.m_iLineLength;
                    if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Far)
                    {
                        majorIncrement = -majorLength;
                    }
                    else if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Center)
                    {
                        majorIncrement = -majorLength / 2.0f;
                    }
                }
                if (axis.m_minorTickStyle != null)
                {
                    minorLength = axis.m_minorTickStyle.m_iLineLength;
                    if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Far)
                    {
                        minorIncrement = -minorLength;
                    }
                    else if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Center)
                    {
                        minorIncrement = -minorLength / 2.0f;
                    }
                }
            }
        }
        /// <summary>
        /// Works like CalculateTickIncrements but also takes the axis thickness into account. Both
        /// increments start at minus the thickness. That value is kept when labels are Outside,
        /// when a style is null, or when the alignment is Far. With thickness 3 and line length 10,
        /// Near gives -7, Center gives -5 and Far keeps -3.
        /// </summary>
        private void CalculateTickIncrementsWithAxisThickness(ElvaRo.WPF.ChartingMVVM.Axes.Axis3DBase axis, out float majorIncrement, out float minorIncrement, AxisAlignment3D labelAlignment)
        {

            // The thickness is cast to float once and reused for both tick types.
            float axisThickness = (float)axis.m_dAxisThickness;

            majorIncrement = -axisThickness;
            minorIncrement = -axisThickness;

            // Every label alignment other than Outside takes this branch, whereas
            // CalculateTickIncrements tests for Inside.
            if (labelAlignment != AxisAlignment3D.Outside)
            {
                if (axis.m_majorTickStyle != null)
                {
                    float majorLength = axis.m_majorTickStyle.m_iLineLength;

                    if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Near)
                    {
                        // Near adds the thickness back to minus the length. A tick shorter than
                        // the axis thickness therefore gets a positive increment; thickness 3 with
                        // length 2 gives +1.
                        majorIncrement = axisThickness - majorLength;
                    }
                    else if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Center)
                    {
                        // Center ignores the thickness and uses minus half the length, the same as
                        // CalculateTickIncrements.
                        majorIncrement = -majorLength / 2.0f;
                    }
                }

                if (axis.m_minorTickStyle != null)
                {
                    // Minor ticks follow the same rules with their own style and line length,
                    // independent of the major result.
                    float minorLength = axis.m_minorTickStyle.m_iLineLength;
                    if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Near)
                    {
                        minorIncrement = axisThickness - minorLength;
                    }
                    else if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Center)
                    {
                        minorIncrement = -minorLength / 2.0f;
                    }

                }
            }
        }
    }
}
