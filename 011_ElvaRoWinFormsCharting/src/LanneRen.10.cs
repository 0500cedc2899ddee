/*
 * Computes the 3D points a chart control uses to draw an axis's tick marks, a four-corner outline
 * at each end of the axis, and a segment running from the axis start to an offset end point. It
 * also turns tick style lengths and alignments into signed tick offsets. GetAxisTickPointsExtended
 * chooses one of six layouts from the plane face being drawn and the axis dimension. In each
 * layout it builds two parallel tick lines first and then places the end outlines relative to
 * them, so that order must be kept. The end outlines and the segment end are then shifted by the
 * concrete axis type's location, using the control's m_view3D zoom-pan options. The two length
 * helpers only read the axis's tick styles and thickness; neither writes to the axis.
 */
namespace ElvaRo.WinForms.Charting
{
    using System.Windows.Forms;
    using SharpDX;
    using ElvaRo.WinForms.Charting.Axes;

    public sealed partial class LanneRen : UserControl, IChartNode, IChartNodeInt
    {
        #region 3D methods
        /// <summary>
        /// Fills eighteen out points for one axis drawn on one plane face. These are two tick lines
        /// parallel to the axis, a four-corner outline at the axis start (the MajorTickLineLabels
        /// points) and one at the axis end (the MinorTickLineLabels points), one coordinate range
        /// each for major and minor tick labels, and a segment from aStart to a displaced aEnd (the
        /// aVisAxisNib points). Only six pairings produce geometry: XZ with X or Z, XY with X or Y,
        /// and YZ with Y or Z. Any other plane and dimension pairing returns every output as a zero
        /// vector.
        /// </summary>
        private void GetAxisTickPointsExtended(Axis3DBase m_axis, Vector3 aStart, Vector3 aEnd,
            Plane3D iface3D,
            float tickianLength, float majorTickOffsetB, float majorTickOffsetA, float minorTickOffsetB, float minorTickOffsetA, float axisPlaneVisNib,
            out Vector3 aTickLines_start1, out Vector3 aTickLines_end1, 
            out Vector3 aTickLines_start2, out Vector3 aTickLines_end2,
            out Vector3 aMajorTickLineLabels_start1, out Vector3 aMajorTickLineLabels_end1,
            out Vector3 aMajorTickLineLabels_start2, out Vector3 aMajorTickLineLabels_end2,
            out Vector3 aMinorTickLineLabels_start1, out Vector3 aMinorTickLineLabels_end1,
            out Vector3 aMinorTickLineLabels_start2, out Vector3 aMinorTickLineLabels_end2,
            out Vector3 aMajorTickLabels_start, out Vector3 aMajorTickLabels_end, 
            out Vector3 aMinorTickLabels_start, out Vector3 aMinorTickLabels_end, 
            out Vector3 aVisAxisNib_start, out Vector3 aVisAxisNib_end)
        {
            // C# requires every out value to be assigned before any return, and the zero start
            // matters to the results. Each branch sets only one component of the four label range
            // outputs, so their other two components stay 0. The aVisAxisNib_end offsets also stay
            // 0 when the axis is not of the concrete type a branch expects.
            aTickLines_start1 = new Vector3();
            aTickLines_end1 = new Vector3();
            aTickLines_start2 = new Vector3();
            aTickLines_end2 = new Vector3();
            aMajorTickLineLabels_start1 = new Vector3();
            aMajorTickLineLabels_end1 = new Vector3();
            aMajorTickLineLabels_start2 = new Vector3();
            aMajorTickLineLabels_end2 = new Vector3();
            aMinorTickLineLabels_start1 = new Vector3();
            aMinorTickLineLabels_end1 = new Vector3();
            aMinorTickLineLabels_start2 = new Vector3();
            aMinorTickLineLabels_end2 = new Vector3();
            aMajorTickLabels_start = new Vector3();
            aMajorTickLabels_end = new Vector3();
            aMinorTickLabels_start = new Vector3();
            aMinorTickLabels_end = new Vector3();
            aVisAxisNib_start = new Vector3();
            aVisAxisNib_end = new Vector3();


            // Both are value parameters, so these shifts stay local to this call. Afterwards both
            // start values include majorTickOffsetB, and the label ranges set at the end of each
            // branch begin past the tick line offset. For example, majorTickOffsetB 2 and
            // minorTickOffsetB 3 give a major label base of 5.
            minorTickOffsetB += majorTickOffsetB;
            // The minor label base gets the same majorTickOffsetB shift. With axisPlaneVisNib 1
            // and majorTickOffsetB 2, the minor range starts from 3 before its alignment shift is
            // added.
            axisPlaneVisNib += majorTickOffsetB;


            //Tick lines align
            float tickLine_align_offset = 0;
            // Shift added to the major label range: 0 for Near alignment or a null major style,
            // half the tick length for Center, and the whole tick length for Far. With
            // tickianLength 4, Center gives 2 and Far gives 4.
            if (m_axis.m_majorTickStyle != null)
            {
                if (m_axis.m_majorTickStyle.m_enumAlignment == Alignment.Center)
                {
                    tickLine_align_offset = tickianLength / 2;
                }
                else if (m_axis.m_majorTickStyle.m_enumAlignment == Alignment.Far)
                {
                    tickLine_align_offset = tickianLength;
                }
            }

            // The same rule is applied for the minor label range, again scaled by tickianLength.
            // The major and minor shifts are therefore equal whenever both styles have the same
            // alignment.
            float tickLine_minor_align_offset = 0;
            if (m_axis.m_minorTickStyle != null)
            {
                if (m_axis.m_minorTickStyle.m_enumAlignment == Alignment.Center)
                {
                    tickLine_minor_align_offset = tickianLength / 2;
                }
                else if (m_axis.m_minorTickStyle.m_enumAlignment == Alignment.Far)
                {
                    tickLine_minor_align_offset = tickianLength;
                }
            }


            // Inset applied at both ends of the tick lines along the axis. It is the drag nib's
            // Width only when m_bAllowMouseScaling is set, and 0 otherwise, so then the tick lines
            // run the full length from aStart to aEnd.
            float visNibPointsStart = (float)(m_axis.m_bAllowMouseScaling ? m_axis.m_axisDragNib.m_size.Width : 0);
            // The outline width and height come from m_dWidth and m_dHeight and are read whatever
            // m_bAllowMouseScaling is, so the end outlines keep their size even when the inset
            // above is 0.
            float visNibWidth = (float)m_axis.m_axisDragNib.m_size.m_dWidth;
            float visNibHeight = (float)m_axis.m_axisDragNib.m_size.m_dHeight;

            // Each branch puts the tick offsets on the one in-plane coordinate that is not the
            // axis's own. The third coordinate is copied unchanged from aStart or aEnd.
            if (iface3D == Plane3D.XZ)
            {
                // Plane XZ with an X axis: the ticks run along X and every offset goes along Z.
                if (m_axis.m_dimension == AxisDimension3D.X)
                {
                    // The first tick line sits majorTickOffsetB along Z from the axis and is inset
                    // at both ends. For example, aStart.X 0, aEnd.X 100 and an inset of 8 give X
                    // from 8 to 92.
                    aTickLines_start1.X = aStart.X + visNibPointsStart;
                    aTickLines_start1.Y = aStart.Y;
                    aTickLines_start1.Z = aStart.Z + majorTickOffsetB;

                    aTickLines_end1.X = aEnd.X - visNibPointsStart;
                    aTickLines_end1.Y = aEnd.Y;
                    aTickLines_end1.Z = aEnd.Z + majorTickOffsetB;

                    // The second tick line repeats the first, shifted a further tickianLength
                    // along Z. The two lines bound a strip exactly one tick length wide.
                    aTickLines_start2.X = aStart.X + visNibPointsStart;
                    aTickLines_start2.Y = aStart.Y;
                    aTickLines_start2.Z = aStart.Z + majorTickOffsetB + tickianLength;

                    aTickLines_end2.X = aEnd.X - visNibPointsStart;
                    aTickLines_end2.Y = aEnd.Y;
                    aTickLines_end2.Z = aEnd.Z + majorTickOffsetB + tickianLength;


                    // Start outline: subtracting the inset puts its first corner back at aStart.X,
                    // on the strip's far edge (Z plus tickianLength). The corners go in order:
                    // start1, then end1 (+visNibWidth in X), then start2 (+visNibWidth in X and
                    // -visNibHeight in Z), then end2 (start1's X, -visNibHeight in Z). Together
                    // they trace the outline.
                    aMajorTickLineLabels_start1.X = aTickLines_start1.X - visNibPointsStart;
                    aMajorTickLineLabels_start1.Y = aTickLines_start1.Y;
                    aMajorTickLineLabels_start1.Z = aTickLines_start1.Z + tickianLength;

                    aMajorTickLineLabels_end1.X = aMajorTickLineLabels_start1.X + visNibWidth;
                    aMajorTickLineLabels_end1.Y = aMajorTickLineLabels_start1.Y;
                    aMajorTickLineLabels_end1.Z = aMajorTickLineLabels_start1.Z;

                    aMajorTickLineLabels_start2.X = aMajorTickLineLabels_start1.X + visNibWidth;
                    aMajorTickLineLabels_start2.Y = aMajorTickLineLabels_start1.Y;
                    aMajorTickLineLabels_start2.Z = aMajorTickLineLabels_start1.Z - visNibHeight;

                    aMajorTickLineLabels_end2.X = aMajorTickLineLabels_start1.X;
                    aMajorTickLineLabels_end2.Y = aMajorTickLineLabels_start1.Y;
                    aMajorTickLineLabels_end2.Z = aMajorTickLineLabels_start1.Z - visNibHeight;


                    // The end outline begins at the inset end of the first tick line rather than
                    // at aEnd. It sits on the strip's far edge, extends +visNibWidth in X, and
                    // uses the same corner order.
                    aMinorTickLineLabels_start1.X = aTickLines_end1.X;
                    aMinorTickLineLabels_start1.Y = aTickLines_end1.Y;
                    aMinorTickLineLabels_start1.Z = aTickLines_end1.Z + tickianLength;

                    aMinorTickLineLabels_end1.X = aMinorTickLineLabels_start1.X + visNibWidth;
                    aMinorTickLineLabels_end1.Y = aMinorTickLineLabels_start1.Y;
                    aMinorTickLineLabels_end1.Z = aMinorTickLineLabels_start1.Z;

                    aMinorTickLineLabels_start2.X = aMinorTickLineLabels_start1.X + visNibWidth;
                    aMinorTickLineLabels_start2.Y = aMinorTickLineLabels_start1.Y;
                    aMinorTickLineLabels_start2.Z = aMinorTickLineLabels_start1.Z - visNibHeight;

                    aMinorTickLineLabels_end2.X = aMinorTickLineLabels_start1.X;
                    aMinorTickLineLabels_end2.Y = aMinorTickLineLabels_start1.Y;
                    aMinorTickLineLabels_end2.Z = aMinorTickLineLabels_start1.Z - visNibHeight;

                    // If m_axis is not an AxisX3D, the location shift is skipped. The Y and Z
                    // offsets of the segment end are skipped as well, so aVisAxisNib_end keeps 0
                    // in Y and Z.
                    AxisX3D axisX = m_axis as AxisX3D;
                    if (axisX != null)
                    {
                        // Back locations move all eight outline corners by visNibHeight minus
                        // tickianLength, so the outlines start at the strip's near edge and extend
                        // outward. With majorTickOffsetB 2, tickianLength 4 and visNibHeight 10, a
                        // front outline spans Z from aStart.Z-4 to +6, and a back outline spans +2
                        // to +12.
                        if (axisX.m_location == AxisXLocation3D.BottomBack || axisX.m_location == AxisXLocation3D.TopBack)
                        {
                            aMajorTickLineLabels_start1.Z += (visNibHeight - tickianLength);
                            aMajorTickLineLabels_end1.Z += (visNibHeight - tickianLength);
                            aMajorTickLineLabels_start2.Z += (visNibHeight - tickianLength);
                            aMajorTickLineLabels_end2.Z += (visNibHeight - tickianLength);
                            aMinorTickLineLabels_start1.Z += (visNibHeight - tickianLength);
                            aMinorTickLineLabels_end1.Z += (visNibHeight - tickianLength);
                            aMinorTickLineLabels_start2.Z += (visNibHeight - tickianLength);
                            aMinorTickLineLabels_end2.Z += (visNibHeight - tickianLength);
                            // Back locations push the segment end by m_dWheelAreaThickness on both
                            // off-axis coordinates: up in Z, up in Y for TopBack, and down in Y
                            // for BottomBack.
                            aVisAxisNib_end.Z = (float)(aEnd.Z + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            aVisAxisNib_end.Y = axisX.m_location == AxisXLocation3D.TopBack 
                                ? (float)(aEnd.Y + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness)
                                : (float)(aEnd.Y - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                        }
                        else
                        {
                            // All other locations push Z down by the thickness. Y goes down for
                            // BottomFront and up for any other location.
                            aVisAxisNib_end.Z = (float)(aEnd.Z - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            aVisAxisNib_end.Y = axisX.m_location == AxisXLocation3D.BottomFront
                                ? (float)(aEnd.Y - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness)
                                : (float)(aEnd.Y + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                        }
                    }

                    // The segment starts exactly at aStart, and its end takes aEnd.X. Only the
                    // end's Y and Z carry the thickness offsets set above.
                    aVisAxisNib_start.X = aStart.X;
                    aVisAxisNib_start.Y = aStart.Y;
                    aVisAxisNib_start.Z = aStart.Z;
                    aVisAxisNib_end.X = aEnd.X;

                    // The label ranges fill only Z and are not added to any aStart coordinate.
                    // Example: minorTickOffsetB 5 after the shift, plus 2 for Center with
                    // tickianLength 4, and majorTickOffsetA 6, gives a range from 7 to 13.
                    aMajorTickLabels_start.Z = minorTickOffsetB + tickLine_align_offset;
                    aMajorTickLabels_end.Z = minorTickOffsetB + majorTickOffsetA + tickLine_align_offset;

                    // The minor range starts at axisPlaneVisNib, which already includes
                    // majorTickOffsetB, plus the minor alignment shift. It spans minorTickOffsetA.
                    aMinorTickLabels_start.Z = axisPlaneVisNib + tickLine_minor_align_offset;
                    aMinorTickLabels_end.Z = axisPlaneVisNib + minorTickOffsetA + tickLine_minor_align_offset;
                    return;
                }

                // Plane XZ with a Z axis: the ticks run along Z and every offset goes along X.
                if (m_axis.m_dimension == AxisDimension3D.Z)
                {
                    // The tick lines use the same construction as the X branch with the
                    // coordinates swapped. They are offset majorTickOffsetB along X and inset
                    // along Z.
                    aTickLines_start1.X = aStart.X + majorTickOffsetB;
                    aTickLines_start1.Y = aStart.Y;
                    aTickLines_start1.Z = aStart.Z + visNibPointsStart;

                    aTickLines_end1.X = aEnd.X + majorTickOffsetB;
                    aTickLines_end1.Y = aEnd.Y;
                    aTickLines_end1.Z = aEnd.Z - visNibPointsStart;

                    aTickLines_start2.X = aStart.X + majorTickOffsetB + tickianLength;
                    aTickLines_start2.Y = aStart.Y;
                    aTickLines_start2.Z = aStart.Z + visNibPointsStart;

                    aTickLines_end2.X = aEnd.X + majorTickOffsetB + tickianLength;
                    aTickLines_end2.Y = aEnd.Y;
                    aTickLines_end2.Z = aEnd.Z - visNibPointsStart;


                    // The start outline's first corner is back at aStart.Z, on the first tick
                    // line's X, without the tickianLength the X branch adds. Width again lies
                    // along the axis and height across it, and both grow in the positive direction
                    // (+visNibHeight in X, +visNibWidth in Z).
                    aMajorTickLineLabels_start1.X = aTickLines_start1.X;
                    aMajorTickLineLabels_start1.Y = aTickLines_start1.Y;
                    aMajorTickLineLabels_start1.Z = aTickLines_start1.Z - visNibPointsStart;

                    aMajorTickLineLabels_end1.X = aMajorTickLineLabels_start1.X + visNibHeight;
                    aMajorTickLineLabels_end1.Y = aMajorTickLineLabels_start1.Y;
                    aMajorTickLineLabels_end1.Z = aMajorTickLineLabels_start1.Z;

                    aMajorTickLineLabels_start2.X = aMajorTickLineLabels_start1.X + visNibHeight;
                    aMajorTickLineLabels_start2.Y = aMajorTickLineLabels_start1.Y;
                    aMajorTickLineLabels_start2.Z = aMajorTickLineLabels_start1.Z + visNibWidth;

                    aMajorTickLineLabels_end2.X = aMajorTickLineLabels_start1.X;
                    aMajorTickLineLabels_end2.Y = aMajorTickLineLabels_start1.Y;
                    aMajorTickLineLabels_end2.Z = aMajorTickLineLabels_start1.Z + visNibWidth;


                    // The end outline begins exactly at the first tick line's inset end point and
                    // grows the same way as the start outline.
                    aMinorTickLineLabels_start1.X = aTickLines_end1.X;
                    aMinorTickLineLabels_start1.Y = aTickLines_end1.Y;
                    aMinorTickLineLabels_start1.Z = aTickLines_end1.Z;

                    aMinorTickLineLabels_end1.X = aMinorTickLineLabels_start1.X + visNibHeight;
                    aMinorTickLineLabels_end1.Y = aMinorTickLineLabels_start1.Y;
                    aMinorTickLineLabels_end1.Z = aMinorTickLineLabels_start1.Z;

                    aMinorTickLineLabels_start2.X = aMinorTickLineLabels_start1.X + visNibHeight;
                    aMinorTickLineLabels_start2.Y = aMinorTickLineLabels_start1.Y;
                    aMinorTickLineLabels_start2.Z = aMinorTickLineLabels_start1.Z + visNibWidth;

                    aMinorTickLineLabels_end2.X = aMinorTickLineLabels_start1.X;
                    aMinorTickLineLabels_end2.Y = aMinorTickLineLabels_start1.Y;
                    aMinorTickLineLabels_end2.Z = aMinorTickLineLabels_start1.Z + visNibWidth;

                    // If m_axis is not an AxisZ3D, the X and Y of aVisAxisNib_end stay 0 and the
                    // outlines are not shifted.
                    AxisZ3D axisZ = m_axis as AxisZ3D;
                    if (axisZ != null)
                    {
                        // Left locations move all eight corners by minus (visNibHeight -
                        // tickianLength) in X. With majorTickOffsetB 2, tickianLength 4 and
                        // visNibHeight 10, the outlines span X from aStart.X-4 to +6 instead of +2
                        // to +12.
                        if (axisZ.m_location == AxisZLocation3D.TopLeft || axisZ.m_location == AxisZLocation3D.BottomLeft)
                        {
                            aMajorTickLineLabels_start1.X -= (visNibHeight - tickianLength);
                            aMajorTickLineLabels_end1.X -= (visNibHeight - tickianLength);
                            aMajorTickLineLabels_start2.X -= (visNibHeight - tickianLength);
                            aMajorTickLineLabels_end2.X -= (visNibHeight - tickianLength);
                            aMinorTickLineLabels_start1.X -= (visNibHeight - tickianLength);
                            aMinorTickLineLabels_end1.X -= (visNibHeight - tickianLength);
                            aMinorTickLineLabels_start2.X -= (visNibHeight - tickianLength);
                            aMinorTickLineLabels_end2.X -= (visNibHeight - tickianLength);
                            // Left locations push the segment end down in X. Y goes up for TopLeft
                            // and down for BottomLeft.
                            aVisAxisNib_end.X = (float)(aEnd.X - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            aVisAxisNib_end.Y = axisZ.m_location == AxisZLocation3D.TopLeft
                                ? (float)(aEnd.Y + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness)
                                : (float)(aEnd.Y - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                        }
                        else
                        {
                            // All other locations push X up. Y goes down only for BottomRight.
                            aVisAxisNib_end.X = (float)(aEnd.X + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            aVisAxisNib_end.Y = axisZ.m_location == AxisZLocation3D.BottomRight
                                ? (float)(aEnd.Y - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness)
                                : (float)(aEnd.Y + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                        }
                    }
                    
                    // The segment starts at aStart and its end takes aEnd.Z, so only the end's X
                    // and Y carry offsets.
                    aVisAxisNib_start.X = aStart.X;
                    aVisAxisNib_start.Y = aStart.Y;
                    aVisAxisNib_start.Z = aStart.Z;
                    aVisAxisNib_end.Z = aEnd.Z;

                    // The label ranges go into X here, using the same arithmetic the X branch
                    // applies to Z.
                    aMajorTickLabels_start.X = minorTickOffsetB + tickLine_align_offset;
                    aMajorTickLabels_end.X = minorTickOffsetB + majorTickOffsetA + tickLine_align_offset;

                    aMinorTickLabels_start.X = axisPlaneVisNib + tickLine_minor_align_offset;
                    aMinorTickLabels_end.X = axisPlaneVisNib + minorTickOffsetA + tickLine_minor_align_offset;
                    return;
                }
            }
            else if (iface3D == Plane3D.XY)
            {
                // Plane XY with an X axis: this mirrors the XZ X branch, with Y as the offset
                // direction and Z copied from the axis ends.
                if (m_axis.m_dimension == AxisDimension3D.X)
                {
                    // The tick lines are offset majorTickOffsetB along Y, with the second line a
                    // further tickianLength out.
                    aTickLines_start1.X = aStart.X + visNibPointsStart;
                    aTickLines_start1.Y = aStart.Y + majorTickOffsetB;
                    aTickLines_start1.Z = aStart.Z;

                    aTickLines_end1.X = aEnd.X - visNibPointsStart;
                    aTickLines_end1.Y = aEnd.Y + majorTickOffsetB;
                    aTickLines_end1.Z = aEnd.Z;

                    aTickLines_start2.X = aStart.X + visNibPointsStart;
                    aTickLines_start2.Y = aStart.Y + majorTickOffsetB + tickianLength;
                    aTickLines_start2.Z = aStart.Z;

                    aTickLines_end2.X = aEnd.X - visNibPointsStart;
                    aTickLines_end2.Y = aEnd.Y + majorTickOffsetB + tickianLength;
                    aTickLines_end2.Z = aEnd.Z;


                    // The start outline's first corner is back at aStart.X, on the strip's far
                    // edge in Y. Its lower corners are visNibHeight below that edge.
                    aMajorTickLineLabels_start1.X = aTickLines_start1.X - visNibPointsStart;
                    aMajorTickLineLabels_start1.Y = aTickLines_start1.Y + tickianLength;
                    aMajorTickLineLabels_start1.Z = aTickLines_start1.Z;

                    aMajorTickLineLabels_end1.X = aMajorTickLineLabels_start1.X + visNibWidth;
                    aMajorTickLineLabels_end1.Y = aMajorTickLineLabels_start1.Y;
                    aMajorTickLineLabels_end1.Z = aMajorTickLineLabels_start1.Z;

                    aMajorTickLineLabels_start2.X = aMajorTickLineLabels_start1.X + visNibWidth;
                    aMajorTickLineLabels_start2.Y = aMajorTickLineLabels_start1.Y - visNibHeight;
                    aMajorTickLineLabels_start2.Z = aMajorTickLineLabels_start1.Z;

                    aMajorTickLineLabels_end2.X = aMajorTickLineLabels_start1.X;
                    aMajorTickLineLabels_end2.Y = aMajorTickLineLabels_start1.Y - visNibHeight;
                    aMajorTickLineLabels_end2.Z = aMajorTickLineLabels_start1.Z;


                    // The end outline begins at the inset end of the first tick line, on the
                    // strip's far edge, and extends +visNibWidth in X.
                    aMinorTickLineLabels_start1.X = aTickLines_end1.X;
                    aMinorTickLineLabels_start1.Y = aTickLines_end1.Y + tickianLength;
                    aMinorTickLineLabels_start1.Z = aTickLines_end1.Z;

                    aMinorTickLineLabels_end1.X = aMinorTickLineLabels_start1.X + visNibWidth;
                    aMinorTickLineLabels_end1.Y = aMinorTickLineLabels_start1.Y;
                    aMinorTickLineLabels_end1.Z = aMinorTickLineLabels_start1.Z;

                    aMinorTickLineLabels_start2.X = aMinorTickLineLabels_start1.X + visNibWidth;
                    aMinorTickLineLabels_start2.Y = aMinorTickLineLabels_start1.Y - visNibHeight;
                    aMinorTickLineLabels_start2.Z = aMinorTickLineLabels_start1.Z;

                    aMinorTickLineLabels_end2.X = aMinorTickLineLabels_start1.X;
                    aMinorTickLineLabels_end2.Y = aMinorTickLineLabels_start1.Y - visNibHeight;
                    aMinorTickLineLabels_end2.Z = aMinorTickLineLabels_start1.Z;

                    // If m_axis is not an AxisX3D, the Y and Z of aVisAxisNib_end stay 0 and the
                    // outlines are not shifted.
                    AxisX3D axisX = m_axis as AxisX3D;
                    if (axisX != null)
                    {
                        // Top locations move the outlines by visNibHeight minus tickianLength in
                        // Y, the same arithmetic back locations use in XZ. With 2, 4 and 10, the
                        // span moves from Y -4..+6 to +2..+12.
                        if (axisX.m_location == AxisXLocation3D.TopFront || axisX.m_location == AxisXLocation3D.TopBack)
                        {
                            aMajorTickLineLabels_start1.Y += (visNibHeight - tickianLength);
                            aMajorTickLineLabels_end1.Y += (visNibHeight - tickianLength);
                            aMajorTickLineLabels_start2.Y += (visNibHeight - tickianLength);
                            aMajorTickLineLabels_end2.Y += (visNibHeight - tickianLength);
                            aMinorTickLineLabels_start1.Y += (visNibHeight - tickianLength);
                            aMinorTickLineLabels_end1.Y += (visNibHeight - tickianLength);
                            aMinorTickLineLabels_start2.Y += (visNibHeight - tickianLength);
                            aMinorTickLineLabels_end2.Y += (visNibHeight - tickianLength);
                            // Top locations push the segment end up in Y. Z goes up for TopBack
                            // and down for TopFront.
                            aVisAxisNib_end.Y = (float)(aEnd.Y + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            aVisAxisNib_end.Z = axisX.m_location == AxisXLocation3D.TopBack
                                ? (float)(aEnd.Z + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness)
                                : (float)(aEnd.Z - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                        }
                        else
                        {
                            // All other locations push Y down. Z goes up for BottomBack and down
                            // for any other location.
                            aVisAxisNib_end.Y = (float)(aEnd.Y - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            aVisAxisNib_end.Z = axisX.m_location == AxisXLocation3D.BottomBack
                                ? (float)(aEnd.Z + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness)
                                : (float)(aEnd.Z - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                        }
                    }
                    
                    // The segment starts at aStart and its end takes aEnd.X.
                    aVisAxisNib_start.X = aStart.X;
                    aVisAxisNib_start.Y = aStart.Y;
                    aVisAxisNib_start.Z = aStart.Z;
                    aVisAxisNib_end.X = aEnd.X;

                    // The label ranges fill only Y, with the same values the XZ X branch writes
                    // into Z.
                    aMajorTickLabels_start.Y = minorTickOffsetB + tickLine_align_offset;
                    aMajorTickLabels_end.Y = minorTickOffsetB + majorTickOffsetA + tickLine_align_offset;

                    aMinorTickLabels_start.Y = axisPlaneVisNib + tickLine_minor_align_offset;
                    aMinorTickLabels_end.Y = axisPlaneVisNib + minorTickOffsetA + tickLine_minor_align_offset;

                    return;
                }

                // Plane XY with a Y axis: the ticks run along Y and every offset goes along X.
                if (m_axis.m_dimension == AxisDimension3D.Y)
                {
                    // The tick lines are offset majorTickOffsetB along X and inset at both ends
                    // along Y.
                    aTickLines_start1.X = aStart.X + majorTickOffsetB;
                    aTickLines_start1.Y = aStart.Y + visNibPointsStart;
                    aTickLines_start1.Z = aStart.Z;

                    aTickLines_end1.X = aEnd.X + majorTickOffsetB;
                    aTickLines_end1.Y = aEnd.Y - visNibPointsStart;
                    aTickLines_end1.Z = aEnd.Z;

                    aTickLines_start2.X = aStart.X + majorTickOffsetB + tickianLength;
                    aTickLines_start2.Y = aStart.Y + visNibPointsStart;
                    aTickLines_start2.Z = aStart.Z;

                    aTickLines_end2.X = aEnd.X + majorTickOffsetB + tickianLength;
                    aTickLines_end2.Y = aEnd.Y - visNibPointsStart;
                    aTickLines_end2.Z = aEnd.Z;


                    // Unlike the X branches, the start outline builds tickianLength minus
                    // visNibHeight into its first corner's X. It spans X from the tick offset plus
                    // tickianLength - visNibHeight up to the offset plus tickianLength. It reaches
                    // visNibWidth below the inset start in Y. The corner order is start1, end1 (-w
                    // in Y), start2 (+h in X, -w in Y), end2 (+h in X).
                    aMajorTickLineLabels_start1.X = aTickLines_start1.X - visNibHeight + tickianLength;
                    aMajorTickLineLabels_start1.Y = aTickLines_start1.Y;
                    aMajorTickLineLabels_start1.Z = aTickLines_start1.Z;

                    aMajorTickLineLabels_end1.X = aMajorTickLineLabels_start1.X;
                    aMajorTickLineLabels_end1.Y = aMajorTickLineLabels_start1.Y - visNibWidth;
                    aMajorTickLineLabels_end1.Z = aMajorTickLineLabels_start1.Z;

                    aMajorTickLineLabels_start2.X = aMajorTickLineLabels_start1.X + visNibHeight;
                    aMajorTickLineLabels_start2.Y = aMajorTickLineLabels_start1.Y - visNibWidth;
                    aMajorTickLineLabels_start2.Z = aMajorTickLineLabels_start1.Z;

                    aMajorTickLineLabels_end2.X = aMajorTickLineLabels_start1.X + visNibHeight;
                    aMajorTickLineLabels_end2.Y = aMajorTickLineLabels_start1.Y;
                    aMajorTickLineLabels_end2.Z = aMajorTickLineLabels_start1.Z;


                    // The end outline's first corner is visNibWidth above the inset end, and the
                    // next corner comes back down. The outline therefore covers Y from the inset
                    // end to visNibWidth past it, with the same X span as the start outline.
                    aMinorTickLineLabels_start1.X = aTickLines_end1.X + tickianLength - visNibHeight;
                    aMinorTickLineLabels_start1.Y = aTickLines_end1.Y + visNibWidth;
                    aMinorTickLineLabels_start1.Z = aTickLines_end1.Z;

                    aMinorTickLineLabels_end1.X = aMinorTickLineLabels_start1.X;
                    aMinorTickLineLabels_end1.Y = aMinorTickLineLabels_start1.Y - visNibWidth;
                    aMinorTickLineLabels_end1.Z = aMinorTickLineLabels_start1.Z;

                    aMinorTickLineLabels_start2.X = aMinorTickLineLabels_start1.X + visNibHeight;
                    aMinorTickLineLabels_start2.Y = aMinorTickLineLabels_start1.Y - visNibWidth;
                    aMinorTickLineLabels_start2.Z = aMinorTickLineLabels_start1.Z;

                    aMinorTickLineLabels_end2.X = aMinorTickLineLabels_start1.X + visNibHeight;
                    aMinorTickLineLabels_end2.Y = aMinorTickLineLabels_start1.Y;
                    aMinorTickLineLabels_end2.Z = aMinorTickLineLabels_start1.Z;

                    // If m_axis is not an AxisY3D, the X and Z of aVisAxisNib_end stay 0 and the
                    // outlines keep their unshifted X span.
                    AxisY3D axisY = m_axis as AxisY3D;
                    if (axisY != null)
                    {
                        // Right locations add visNibHeight minus tickianLength in X, so the span
                        // starts at the tick offset. With 2, 4 and 10, X moves from -4..+6 to
                        // +2..+12 relative to aStart.X.
                        if (axisY.m_location == AxisYLocation3D.BackRight || axisY.m_location == AxisYLocation3D.FrontRight)
                        {
                            aMajorTickLineLabels_start1.X += (visNibHeight - tickianLength);
                            aMajorTickLineLabels_end1.X += (visNibHeight - tickianLength);
                            aMajorTickLineLabels_start2.X += (visNibHeight - tickianLength);
                            aMajorTickLineLabels_end2.X += (visNibHeight - tickianLength);
                            aMinorTickLineLabels_start1.X += (visNibHeight - tickianLength);
                            aMinorTickLineLabels_end1.X += (visNibHeight - tickianLength);
                            aMinorTickLineLabels_start2.X += (visNibHeight - tickianLength);
                            aMinorTickLineLabels_end2.X += (visNibHeight - tickianLength);
                            // Right locations push the segment end up in X. Z goes up for
                            // BackRight and down for FrontRight.
                            aVisAxisNib_end.X = (float)(aEnd.X + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            aVisAxisNib_end.Z = axisY.m_location == AxisYLocation3D.BackRight
                                ? (float)(aEnd.Z + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness)
                                : (float)(aEnd.Z - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                        }
                        else
                        {
                            // All other locations push X down. Z goes up for BackLeft and down for
                            // any other location.
                            aVisAxisNib_end.X = (float)(aEnd.X - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            aVisAxisNib_end.Z = axisY.m_location == AxisYLocation3D.BackLeft
                                ? (float)(aEnd.Z + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness)
                                : (float)(aEnd.Z - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                        }
                    }

                    // The label ranges fill only X. Setting them before the segment points has no
                    // effect on either, since neither depends on the other.
                    aMajorTickLabels_start.X = minorTickOffsetB + tickLine_align_offset;
                    aMajorTickLabels_end.X = minorTickOffsetB + majorTickOffsetA + tickLine_align_offset;

                    aMinorTickLabels_start.X = axisPlaneVisNib + tickLine_minor_align_offset;
                    aMinorTickLabels_end.X = axisPlaneVisNib + minorTickOffsetA + tickLine_minor_align_offset;

                    // The segment starts at aStart and its end takes aEnd.Y.
                    aVisAxisNib_start.X = aStart.X;
                    aVisAxisNib_start.Y = aStart.Y;
                    aVisAxisNib_start.Z = aStart.Z;
                    aVisAxisNib_end.Y = aEnd.Y;

                    return;
                }
            }
            else if (iface3D == Plane3D.YZ)
            {
                // Plane YZ with a Y axis: the ticks run along Y and every offset goes along Z,
                // with X copied from the axis ends.
                if (m_axis.m_dimension == AxisDimension3D.Y)
                {
                    // The tick lines are offset majorTickOffsetB along Z and inset along Y.
                    aTickLines_start1.X = aStart.X;
                    aTickLines_start1.Y = aStart.Y + visNibPointsStart;
                    aTickLines_start1.Z = aStart.Z + majorTickOffsetB;

                    aTickLines_end1.X = aEnd.X;
                    aTickLines_end1.Y = aEnd.Y - visNibPointsStart;
                    aTickLines_end1.Z = aEnd.Z + majorTickOffsetB;

                    aTickLines_start2.X = aStart.X;
                    aTickLines_start2.Y = aStart.Y + visNibPointsStart;
                    aTickLines_start2.Z = aStart.Z + majorTickOffsetB + tickianLength;

                    aTickLines_end2.X = aEnd.X;
                    aTickLines_end2.Y = aEnd.Y - visNibPointsStart;
                    aTickLines_end2.Z = aEnd.Z + majorTickOffsetB + tickianLength;


                    // The start outline is built like the XY Y branch but across Z. Its first
                    // corner's Z is the tick offset plus tickianLength minus visNibHeight. It
                    // extends -visNibWidth in Y from the inset start and +visNibHeight in Z.
                    aMajorTickLineLabels_start1.X = aTickLines_start1.X;
                    aMajorTickLineLabels_start1.Y = aTickLines_start1.Y;
                    aMajorTickLineLabels_start1.Z = aTickLines_start1.Z - visNibHeight + tickianLength;

                    aMajorTickLineLabels_end1.X = aMajorTickLineLabels_start1.X;
                    aMajorTickLineLabels_end1.Y = aMajorTickLineLabels_start1.Y - visNibWidth;
                    aMajorTickLineLabels_end1.Z = aMajorTickLineLabels_start1.Z;

                    aMajorTickLineLabels_start2.X = aMajorTickLineLabels_start1.X;
                    aMajorTickLineLabels_start2.Y = aMajorTickLineLabels_start1.Y - visNibWidth;
                    aMajorTickLineLabels_start2.Z = aMajorTickLineLabels_start1.Z + visNibHeight;

                    aMajorTickLineLabels_end2.X = aMajorTickLineLabels_start1.X;
                    aMajorTickLineLabels_end2.Y = aMajorTickLineLabels_start1.Y;
                    aMajorTickLineLabels_end2.Z = aMajorTickLineLabels_start1.Z + visNibHeight;


                    // The end outline covers Y from the inset end to visNibWidth past it, with the
                    // same Z span as the start outline.
                    aMinorTickLineLabels_start1.X = aTickLines_end1.X;
                    aMinorTickLineLabels_start1.Y = aTickLines_end1.Y + visNibWidth;
                    aMinorTickLineLabels_start1.Z = aTickLines_end1.Z - visNibHeight + tickianLength;

                    aMinorTickLineLabels_end1.X = aMinorTickLineLabels_start1.X;
                    aMinorTickLineLabels_end1.Y = aMinorTickLineLabels_start1.Y - visNibWidth;
                    aMinorTickLineLabels_end1.Z = aMinorTickLineLabels_start1.Z;

                    aMinorTickLineLabels_start2.X = aMinorTickLineLabels_start1.X;
                    aMinorTickLineLabels_start2.Y = aMinorTickLineLabels_start1.Y - visNibWidth;
                    aMinorTickLineLabels_start2.Z = aMinorTickLineLabels_start1.Z + visNibHeight;

                    aMinorTickLineLabels_end2.X = aMinorTickLineLabels_start1.X;
                    aMinorTickLineLabels_end2.Y = aMinorTickLineLabels_start1.Y;
                    aMinorTickLineLabels_end2.Z = aMinorTickLineLabels_start1.Z + visNibHeight;

                    // If m_axis is not an AxisY3D, the X and Z of aVisAxisNib_end stay 0 and no
                    // shift is applied.
                    AxisY3D axisY = m_axis as AxisY3D;
                    if (axisY != null)
                    {
                        // Back locations add visNibHeight minus tickianLength in Z, so the
                        // outlines begin at the tick offset instead of ending at the strip's far
                        // edge.
                        if (axisY.m_location == AxisYLocation3D.BackLeft || axisY.m_location == AxisYLocation3D.BackRight)
                        {
                            aMajorTickLineLabels_start1.Z += (visNibHeight - tickianLength);
                            aMajorTickLineLabels_end1.Z += (visNibHeight - tickianLength);
                            aMajorTickLineLabels_start2.Z += (visNibHeight - tickianLength);
                            aMajorTickLineLabels_end2.Z += (visNibHeight - tickianLength);
                            aMinorTickLineLabels_start1.Z += (visNibHeight - tickianLength);
                            aMinorTickLineLabels_end1.Z += (visNibHeight - tickianLength);
                            aMinorTickLineLabels_start2.Z += (visNibHeight - tickianLength);
                            aMinorTickLineLabels_end2.Z += (visNibHeight - tickianLength);
                            // Back locations push the segment end up in Z. X goes down for
                            // BackLeft and up for BackRight.
                            aVisAxisNib_end.Z = (float)(aEnd.Z + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            aVisAxisNib_end.X = axisY.m_location == AxisYLocation3D.BackLeft
                                ? (float)(aEnd.X - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness)
                                : (float)(aEnd.X + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                        }
                        else
                        {
                            // All other locations push Z down. X goes down for FrontLeft and up
                            // for any other location.
                            aVisAxisNib_end.Z = (float)(aEnd.Z - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            aVisAxisNib_end.X = axisY.m_location == AxisYLocation3D.FrontLeft
                                ? (float)(aEnd.X - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness)
                                : (float)(aEnd.X + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                        }
                    }

                    // The label ranges fill only Z.
                    aMajorTickLabels_start.Z = minorTickOffsetB + tickLine_align_offset;
                    aMajorTickLabels_end.Z = minorTickOffsetB + majorTickOffsetA + tickLine_align_offset;

                    aMinorTickLabels_start.Z = axisPlaneVisNib + tickLine_minor_align_offset;
                    aMinorTickLabels_end.Z = axisPlaneVisNib + minorTickOffsetA + tickLine_minor_align_offset;

                    // The segment starts at aStart and its end takes aEnd.Y.
                    aVisAxisNib_start.X = aStart.X;
                    aVisAxisNib_start.Y = aStart.Y;
                    aVisAxisNib_start.Z = aStart.Z;
                    aVisAxisNib_end.Y = aEnd.Y;
                    return;
                }
                // Plane YZ with a Z axis: the ticks run along Z and every offset goes along Y.
                // This is the last branch, and control leaves the method after it.
                if (m_axis.m_dimension == AxisDimension3D.Z)
                {
                    // The tick lines are offset majorTickOffsetB along Y and inset along Z.
                    aTickLines_start1.X = aStart.X;
                    aTickLines_start1.Y = aStart.Y + majorTickOffsetB;
                    aTickLines_start1.Z = aStart.Z + visNibPointsStart;

                    aTickLines_end1.X = aEnd.X;
                    aTickLines_end1.Y = aEnd.Y + majorTickOffsetB;
                    aTickLines_end1.Z = aEnd.Z - visNibPointsStart;

                    aTickLines_start2.X = aStart.X;
                    aTickLines_start2.Y = aStart.Y + majorTickOffsetB + tickianLength;
                    aTickLines_start2.Z = aStart.Z + visNibPointsStart;

                    aTickLines_end2.X = aEnd.X;
                    aTickLines_end2.Y = aEnd.Y + majorTickOffsetB + tickianLength;
                    aTickLines_end2.Z = aEnd.Z - visNibPointsStart;


                    // The start outline's first corner is visNibWidth before the inset start along
                    // Z, and tickianLength minus visNibHeight from the tick offset along Y. It
                    // extends +visNibHeight in Y and +visNibWidth in Z, so its far side ends at
                    // the inset start.
                    aMajorTickLineLabels_start1.X = aTickLines_start1.X;
                    aMajorTickLineLabels_start1.Y = aTickLines_start1.Y + tickianLength - visNibHeight;
                    aMajorTickLineLabels_start1.Z = aTickLines_start1.Z - visNibWidth;

                    aMajorTickLineLabels_end1.X = aMajorTickLineLabels_start1.X;
                    aMajorTickLineLabels_end1.Y = aMajorTickLineLabels_start1.Y + visNibHeight;
                    aMajorTickLineLabels_end1.Z = aMajorTickLineLabels_start1.Z;

                    aMajorTickLineLabels_start2.X = aMajorTickLineLabels_start1.X;
                    aMajorTickLineLabels_start2.Y = aMajorTickLineLabels_start1.Y + visNibHeight;
                    aMajorTickLineLabels_start2.Z = aMajorTickLineLabels_start1.Z + visNibWidth;

                    aMajorTickLineLabels_end2.X = aMajorTickLineLabels_start1.X;
                    aMajorTickLineLabels_end2.Y = aMajorTickLineLabels_start1.Y;
                    aMajorTickLineLabels_end2.Z = aMajorTickLineLabels_start1.Z + visNibWidth;


                    // The end outline starts at the inset end along Z and extends +visNibWidth,
                    // with the same Y span as the start outline.
                    aMinorTickLineLabels_start1.X = aTickLines_end1.X;
                    aMinorTickLineLabels_start1.Y = aTickLines_end1.Y + tickianLength - visNibHeight;
                    aMinorTickLineLabels_start1.Z = aTickLines_end1.Z;

                    aMinorTickLineLabels_end1.X = aMinorTickLineLabels_start1.X;
                    aMinorTickLineLabels_end1.Y = aMinorTickLineLabels_start1.Y + visNibHeight;
                    aMinorTickLineLabels_end1.Z = aMinorTickLineLabels_start1.Z;

                    aMinorTickLineLabels_start2.X = aMinorTickLineLabels_start1.X;
                    aMinorTickLineLabels_start2.Y = aMinorTickLineLabels_start1.Y + visNibHeight;
                    aMinorTickLineLabels_start2.Z = aMinorTickLineLabels_start1.Z + visNibWidth;

                    aMinorTickLineLabels_end2.X = aMinorTickLineLabels_start1.X;
                    aMinorTickLineLabels_end2.Y = aMinorTickLineLabels_start1.Y;
                    aMinorTickLineLabels_end2.Z = aMinorTickLineLabels_start1.Z + visNibWidth;

                    // If m_axis is not an AxisZ3D, the X and Y of aVisAxisNib_end stay 0 and no
                    // shift is applied.
                    AxisZ3D axisZ = m_axis as AxisZ3D;
                    if (axisZ != null)
                    {
                        // Top locations add visNibHeight minus tickianLength in Y to all eight
                        // corners.
                        if (axisZ.m_location == AxisZLocation3D.TopLeft || axisZ.m_location == AxisZLocation3D.TopRight)
                        {
                            aMajorTickLineLabels_start1.Y += (visNibHeight - tickianLength);
                            aMajorTickLineLabels_end1.Y += (visNibHeight - tickianLength);
                            aMajorTickLineLabels_start2.Y += (visNibHeight - tickianLength);
                            aMajorTickLineLabels_end2.Y += (visNibHeight - tickianLength);
                            aMinorTickLineLabels_start1.Y += (visNibHeight - tickianLength);
                            aMinorTickLineLabels_end1.Y += (visNibHeight - tickianLength);
                            aMinorTickLineLabels_start2.Y += (visNibHeight - tickianLength);
                            aMinorTickLineLabels_end2.Y += (visNibHeight - tickianLength);
                            // Top locations push the segment end up in Y. X goes down for TopLeft
                            // and up for TopRight.
                            aVisAxisNib_end.Y = (float)(aEnd.Y + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            aVisAxisNib_end.X = axisZ.m_location == AxisZLocation3D.TopLeft
                                ? (float)(aEnd.X - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness)
                                : (float)(aEnd.X + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                        }
                        else
                        {
                            // All other locations push Y down. X goes down for BottomLeft and up
                            // for any other location.
                            aVisAxisNib_end.Y = (float)(aEnd.Y - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            aVisAxisNib_end.X = axisZ.m_location == AxisZLocation3D.BottomLeft
                                ? (float)(aEnd.X - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness)
                                : (float)(aEnd.X + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                        }
                    }

                    // The label ranges fill only Y.
                    aMajorTickLabels_start.Y = minorTickOffsetB + tickLine_align_offset;
                    aMajorTickLabels_end.Y = minorTickOffsetB + majorTickOffsetA + tickLine_align_offset;

                    aMinorTickLabels_start.Y = axisPlaneVisNib + tickLine_minor_align_offset;
                    aMinorTickLabels_end.Y = axisPlaneVisNib + minorTickOffsetA + tickLine_minor_align_offset;

                    // The segment starts at aStart and its end takes aEnd.Z.
                    aVisAxisNib_start.X = aStart.X;
                    aVisAxisNib_start.Y = aStart.Y;
                    aVisAxisNib_start.Z = aStart.Z;
                    aVisAxisNib_end.Z = aEnd.Z;
                }
            }
        }

        /// <summary>
        /// Turns each tick style into a signed offset that is 0 or negative. For Inside alignment,
        /// Near gives minus the full line length and Far gives 0. For any other axisAlignment, Far
        /// gives the full negative length and Near gives 0. Center gives minus half in both cases.
        /// A null style leaves its output at 0. Example: line length 5 gives -5, -2.5 or 0; the
        /// half is exact because tickLine is a float.
        /// </summary>
        private void GetAxisTickLengthExtended(Axis3DBase m_axis, out float tickLineLen_Major, out float tickLineLen_Minor, AxisAlignment3D axisAlignment)
        {
            float tickLine = 0;
            float tickLine2 = 0;
            tickLineLen_Major = 0;
            tickLineLen_Minor = 0;
            // Inside branch: a Near tick lies entirely on the negative side here.
            if (axisAlignment == AxisAlignment3D.Inside)
            {
                if (m_axis.m_majorTickStyle != null)
                {
                    // The line length is copied into a float so the Center halving keeps
                    // fractions.
                    tickLine = m_axis.m_majorTickStyle.m_iLineLength;
                    if (m_axis.m_majorTickStyle.m_enumAlignment == Alignment.Near)
                    {
                        tickLineLen_Major = -tickLine;
                    }
                    else if (m_axis.m_majorTickStyle.m_enumAlignment == Alignment.Center)
                    {
                        tickLineLen_Major = -tickLine / 2;
                    }

                }
                // The minor style is handled independently, so a null minor style still leaves
                // tickLineLen_Minor at 0 even when the major style is set.
                if (m_axis.m_minorTickStyle != null)
                {
                    tickLine2 = m_axis.m_minorTickStyle.m_iLineLength;
                    if (m_axis.m_minorTickStyle.m_enumAlignment == Alignment.Near)
                    {
                        tickLineLen_Minor = -tickLine2;
                    }
                    else if (m_axis.m_minorTickStyle.m_enumAlignment == Alignment.Center)
                    {
                        tickLineLen_Minor = -tickLine2 / 2;
                    }
                }
            }
            else
            {
                // Every alignment other than Inside, Outside included, lands here. Far and Near
                // swap roles compared with the Inside branch.
                if (m_axis.m_majorTickStyle != null)
                {
                    tickLine = m_axis.m_majorTickStyle.m_iLineLength;
                    if (m_axis.m_majorTickStyle.m_enumAlignment == Alignment.Far)
                    {
                        tickLineLen_Major = -tickLine;
                    }
                    else if (m_axis.m_majorTickStyle.m_enumAlignment == Alignment.Center)
                    {
                        tickLineLen_Major = -tickLine / 2;
                    }

                }
                // The minor rule mirrors the major one in this branch.
                if (m_axis.m_minorTickStyle != null)
                {
                    tickLine2 = m_axis.m_minorTickStyle.m_iLineLength;
                    if (m_axis.m_minorTickStyle.m_enumAlignment == Alignment.Far)
                    {
                        tickLineLen_Minor = -tickLine2;
                    }
                    else if (m_axis.m_minorTickStyle.m_enumAlignment == Alignment.Center)
                    {
                        tickLineLen_Minor = -tickLine2 / 2;
                    }
                }

            }
        }

        /// <summary>
        /// A variant based on axis thickness. Both outputs start at minus m_dAxisThickness, and
        /// that stays the result for Outside alignment, a null style, or Far. For any other
        /// axisAlignment, Near gives thickness minus line length and Center gives minus half the
        /// line length, ignoring thickness. Example: thickness 3 and length 8 give -5 for Near, -4
        /// for Center and -3 for Far.
        /// </summary>
        private void GetAxisTickLengthExtended2(Axis3DBase m_axis, out float tickLineLen_Major, out float tickLineLen_Minor, AxisAlignment3D axisAlignment)
        {
            // The thickness is read once and used for both defaults and for the Near results.
            float axisThickness = (float)m_axis.m_dAxisThickness;

            // These defaults apply to both outputs before any style is checked, so the Outside
            // case needs no further code.
            tickLineLen_Major = -axisThickness;
            tickLineLen_Minor = -axisThickness;

            // Any value other than Outside enters this branch. GetAxisTickLengthExtended instead
            // splits on Inside, so the two helpers take matching branches only when Inside and
            // Outside are the only values passed.
            if (axisAlignment != AxisAlignment3D.Outside)
            {

                if (m_axis.m_majorTickStyle != null)
                {
                    float tickLine = m_axis.m_majorTickStyle.m_iLineLength;
                    if (m_axis.m_majorTickStyle.m_enumAlignment == Alignment.Near)
                    {
                        // With thickness 3, a length of 8 gives -5. A length shorter than the
                        // thickness, such as 2, gives a positive +1.
                        tickLineLen_Major = axisThickness - tickLine;
                    }
                    else if (m_axis.m_majorTickStyle.m_enumAlignment == Alignment.Center)
                    {
                        // Center ignores the thickness entirely: a length of 8 gives -4 whatever
                        // m_dAxisThickness is.
                        tickLineLen_Major = -tickLine / 2;
                    }
                }
                if (m_axis.m_minorTickStyle != null)
                {
                    float tickLine2 = m_axis.m_minorTickStyle.m_iLineLength;
                    if (m_axis.m_minorTickStyle.m_enumAlignment == Alignment.Near)
                    {
                        // The minor Near result follows the same thickness rule, using the minor
                        // style's own line length.
                        tickLineLen_Minor = axisThickness - tickLine2;
                    }
                    else if (m_axis.m_minorTickStyle.m_enumAlignment == Alignment.Center)
                    {
                        tickLineLen_Minor = -tickLine2 / 2;
                    }
                }
            }
        }
        #endregion
    }
}
