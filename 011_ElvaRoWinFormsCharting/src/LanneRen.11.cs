/*
 * Renders one 3D axis of the chart: when the axis needs rebuilding it recomputes the axis bar, the
 * two drag nibs, the major and minor tick line buffers, the tick labels and the title and units
 * labels from the active view's box corners, and stores all of them on the axis object. Every call
 * then draws those stored buffers and the title and units backgrounds, changing blending and depth
 * state around the draws. The axis object is the shared cache between frames: buffers, bounding
 * boxes, label items and the dirty flag. Because of that, the costly geometry pass runs only when
 * something has changed. Label items are handed back through out parameters instead of being drawn
 * as text here. The renderer m_rd, the view m_view3D and the active view m_activeView3D are fields
 * shared with the rest of the partial class.
 */
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.RenderingDefinitions;
using SharpDX;
using System.Windows.Forms;
using System;
using System.Collections.Generic;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LanneRen : UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Fills the five out parameters with the axis's cached label items: tick labels, the units
        /// label with its shadow copies, and the title label with its shadow copies. When the
        /// method returns early they stay null, or only partly filled. Geometry is rebuilt only
        /// when the rebuild condition below holds. Drawing happens on every call that reaches the
        /// end.
        /// </summary>
        private void RenderAxis3D(Axis3DBase axis, out List<global::LabelItem> tickLabels, out global::LabelItem unitsLabel, out List<global::LabelItem> unitsShadowLabels, out global::LabelItem titleLabel, out List<global::LabelItem> titleShadowLabels)
        {
            // Every output starts as null, so the early return below leaves the caller with no
            // labels to draw.
            tickLabels = null;
            unitsLabel = null;
            unitsShadowLabels = null;
            titleLabel = null;
            titleShadowLabels = null;

            // Without a configured 3D view there are no dimensions or camera to work from. The
            // method reports a debug-level null-reference message, using a text from the string
            // table, and returns.
            if (m_view3D == null)
            {
                ReportMessage(MessageSeverity.Debug, MessageType.NullReference, m_view3D, global::StringTable.GetString(23552), null, false, null);
                return;
            }

            // The axis is attached to the current view before any geometry or tick work reads from
            // it.
            if (axis != null)
            {
                axis.AttachToView(m_view3D);
            }

            // With no active view there are no box corners and no camera, so nothing is rebuilt or
            // drawn. The units and title items cached from an earlier rebuild are returned, and
            // tick labels stay null.
            if (m_activeView3D == null)
            {
                tickLabels = null;
                unitsLabel = axis.UnitsItem;
                unitsShadowLabels = axis.UnitsShadowItems;
                titleLabel = axis.TitleItem;
                titleShadowLabels = axis.TitleShadowItems;
                return;
            }

            // A rebuild happens when the axis is flagged dirty, has never built its bar buffer,
            // has a changed title, or is blinking during user interaction. The blink case forces a
            // rebuild on every call, so m_blinkCounter advances and the current m_blinkColor is
            // written into fresh buffers each frame.
            bool rebuild = axis.IsDirty
                || axis.AxisBuffer == null
                || (axis.m_title != null && axis.m_title.Changed)
                || (axis.m_bUserInteraction && axis.m_mouseHighlight == Highlight.Blink);

            if (rebuild)
            {
                // The box corners give the eight cube vertices the axis edge is taken from. Cached
                // label items are cleared first, so a title, units label or tick label hidden
                // since the last layout is not returned again.
                global::BoxCorners corners = m_activeView3D.GetBoxCorners();
                axis.TitleItem = null;
                axis.TitleShadowItems = null;
                axis.UnitsItem = null;
                axis.UnitsShadowItems = null;
                axis.TickLabelItems.Clear();

                // Colours are handled as ARGB integers. Both nibs start from the drag nib's
                // colour, and segmentCount is passed unchanged to CreateAxisBuffers.
                int axisColor = axis.AxisColorValue.ToArgbValue();
                int startNibColor = axis.m_axisDragNib.ColorValue.ToArgbValue();
                int endNibColor = axis.m_axisDragNib.ColorValue.ToArgbValue();
                int segmentCount = 6;

                // Highlighting gives at most one nib the highlight colour, and the start nib wins
                // through the else-if. Nib highlighting is skipped while the whole axis is being
                // dragged, and the bar's highlight is skipped while either nib is dragged. For
                // example, hovering the end nib with nothing dragged sets only endNibColor to the
                // highlight colour.
                if (axis.m_mouseHighlight != Highlight.None)
                {
                    bool startNibActive = axis.HoveredPart == Axis3DBase.HoverPart.StartNib || axis.DraggedPart == Axis3DBase.DragPart.StartNib;
                    bool endNibActive = axis.HoveredPart == Axis3DBase.HoverPart.EndNib || axis.DraggedPart == Axis3DBase.DragPart.EndNib;
                    bool axisActive = axis.HoveredPart == Axis3DBase.HoverPart.Axis || axis.DraggedPart == Axis3DBase.DragPart.Axis;

                    int highlightColor;
                    if (axis.m_mouseHighlight == Highlight.Blink)
                    {
                        m_blinkCounter++;
                        highlightColor = m_blinkColor.ToArgbValue();
                    }
                    else
                    {
                        highlightColor = DefaultColors.SimpleHighlightGradient.ToArgb();
                    }

                    if (startNibActive && axis.DraggedPart != Axis3DBase.DragPart.Axis)
                    {
                        startNibColor = highlightColor;
                    }
                    else if (endNibActive && axis.DraggedPart != Axis3DBase.DragPart.Axis)
                    {
                        endNibColor = highlightColor;
                    }
                    if (axisActive && axis.DraggedPart != Axis3DBase.DragPart.EndNib && axis.DraggedPart != Axis3DBase.DragPart.StartNib)
                    {
                        axisColor = highlightColor;
                    }
                }

                // New buffers are created on every rebuild. The axis's previous buffers are
                // disposed only at the end of the rebuild, after the new ones have been filled.
                double axisLength = 0d;
                global::GpuBuffer axisBuffer;
                global::GpuBuffer startNibBuffer;
                global::GpuBuffer endNibBuffer;
                m_rd.CreateAxisBuffers(axisColor, startNibColor, endNibColor, segmentCount, axis.m_bReversed, out axisBuffer, out startNibBuffer, out endNibBuffer);

                // These locals are set by PlaceOnEdge and the dimension branches below. offsetX,
                // offsetY and offsetZ later hold the edge's two fixed coordinates plus the moving
                // coordinate of each tick.
                int vertexIndex = 0;
                Vector3 axisStart = default(Vector3);
                Vector3 axisEnd = default(Vector3);
                Vector3 titleOffset = default(Vector3);
                Vector3 unitsOffset = default(Vector3);
                float axisOffset = 0f;
                float majorTickOffset = 0f;
                float majorTickLength = 0f;
                float minorTickOffset = 0f;
                float minorTickLength = 0f;
                float offsetX = 0f;
                float offsetY = 0f;
                float offsetZ = 0f;
                float thickness = (float)axis.m_dAxisThickness;
                bool titleOutside = false;
                bool unitsOutside = false;
                float titleDistance = 0f;
                float unitsDistance = 0f;

                // Titles and units with an outside alignment are pushed away from the box, and
                // inside ones are pulled inward. Units are only checked when a title exists. With
                // no title, unitsDistance stays 0, so the units label sits on the axis line.
                if (axis.m_title != null)
                {
                    titleOutside = axis.m_title.Alignment == AxisTitleAlignment3D.OutsideBeginning
                        || axis.m_title.Alignment == AxisTitleAlignment3D.OutsideCenter
                        || axis.m_title.Alignment == AxisTitleAlignment3D.OutsideEnd;
                    titleDistance = (float)axis.m_title.m_dDistanceToAxis;

                    if (axis.m_units != null)
                    {
                        unitsOutside = axis.m_units.Alignment == AxisTitleAlignment3D.OutsideBeginning
                            || axis.m_units.Alignment == AxisTitleAlignment3D.OutsideCenter
                            || axis.m_units.Alignment == AxisTitleAlignment3D.OutsideEnd;
                        unitsDistance = (float)axis.m_units.m_dDistanceToAxis;
                    }
                }

                // Tick lengths come from the tick styles. A missing style leaves the length at 0,
                // which also cancels the custom tick length adjustment further down.
                if (axis.m_majorTickStyle != null)
                {
                    majorTickLength = axis.m_majorTickStyle.m_iLineLength;
                }
                if (axis.m_minorTickStyle != null)
                {
                    minorTickLength = axis.m_minorTickStyle.m_iLineLength;
                }

                // XY remains the base plane if the axis location matches none of the switch cases.
                Plane3D basePlane = Plane3D.XY;

                // Records the edge endpoints and the plane, then derives the offsets from the
                // outward direction. The outward direction is a unit axis vector, so its component
                // sum is +1 or -1 and tells which side of the box the edge is on. The bar is
                // shifted by the full thickness for Inside on the positive side or Outside on the
                // negative side, by half the thickness for AtCorner, and otherwise not at all.
                // Example: outward -Y, title distance 10, outside alignment gives titleOffset
                // (0,-10,0).
                void PlaceOnEdge(Vector3 start, Vector3 end, Plane3D plane, Vector3 outward)
                {
                    axisStart = start;
                    axisEnd = end;
                    basePlane = plane;
                    bool positiveSide = outward.X + outward.Y + outward.Z > 0f;
                    if (axis.m_alignment == (positiveSide ? AxisAlignment3D.Inside : AxisAlignment3D.Outside))
                    {
                        axisOffset = -thickness;
                    }
                    else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                    {
                        axisOffset = -thickness / 2f;
                    }
                    if (positiveSide)
                    {
                        GetTickOffsetsInside(axis, out majorTickOffset, out minorTickOffset, AxisAlignment3D.Inside);
                    }
                    else
                    {
                        GetTickOffsetsOutside(axis, out majorTickOffset, out minorTickOffset, AxisAlignment3D.Outside);
                    }
                    titleOffset = outward * (titleOutside ? titleDistance : -titleDistance);
                    unitsOffset = outward * (unitsOutside ? unitsDistance : -unitsDistance);
                }

                // An X axis runs left to right along an edge whose length is the view width. Ticks
                // move only in X, so offsetY and offsetZ are fixed to the edge's start point.
                if (axis.m_dimension == AxisDimension3D.X)
                {
                    AxisX3D xAxis = (AxisX3D)axis;
                    axisLength = m_activeView3D.m_dimensions.m_dWidth;
                    bool xyPlane = xAxis.m_orientationPlane == PlaneXAxis3D.XY;
                    Plane3D plane = xyPlane ? Plane3D.XY : Plane3D.XZ;
                    switch (xAxis.m_location)
                    {
                        case AxisXLocation3D.TopFront:
                            PlaceOnEdge(corners.TopFrontLeft, corners.TopFrontRight, plane, xyPlane ? Vector3.UnitY : -Vector3.UnitZ);
                            break;
                        case AxisXLocation3D.TopBack:
                            PlaceOnEdge(corners.TopBackLeft, corners.TopBackRight, plane, xyPlane ? Vector3.UnitY : Vector3.UnitZ);
                            break;
                        case AxisXLocation3D.BottomFront:
                            PlaceOnEdge(corners.BottomFrontLeft, corners.BottomFrontRight, plane, xyPlane ? -Vector3.UnitY : -Vector3.UnitZ);
                            break;
                        case AxisXLocation3D.BottomBack:
                            PlaceOnEdge(corners.BottomBackLeft, corners.BottomBackRight, plane, xyPlane ? -Vector3.UnitY : Vector3.UnitZ);
                            break;
                    }
                    offsetY = axisStart.Y;
                    offsetZ = axisStart.Z;
                }
                else if (axis.m_dimension == AxisDimension3D.Y)
                {
                    // A Y axis runs bottom to top on a vertical edge whose length is the view
                    // height. X and Z are the same at both ends, and they are taken from axisEnd.
                    AxisY3D yAxis = (AxisY3D)axis;
                    axisLength = m_activeView3D.m_dimensions.m_dHeight;
                    bool xyPlane = yAxis.m_orientationPlane == PlaneYAxis3D.XY;
                    Plane3D plane = xyPlane ? Plane3D.XY : Plane3D.YZ;
                    switch (yAxis.m_location)
                    {
                        case AxisYLocation3D.FrontLeft:
                            PlaceOnEdge(corners.BottomFrontLeft, corners.TopFrontLeft, plane, xyPlane ? -Vector3.UnitX : -Vector3.UnitZ);
                            break;
                        case AxisYLocation3D.FrontRight:
                            PlaceOnEdge(corners.BottomFrontRight, corners.TopFrontRight, plane, xyPlane ? Vector3.UnitX : -Vector3.UnitZ);
                            break;
                        case AxisYLocation3D.BackLeft:
                            PlaceOnEdge(corners.BottomBackLeft, corners.TopBackLeft, plane, xyPlane ? -Vector3.UnitX : Vector3.UnitZ);
                            break;
                        case AxisYLocation3D.BackRight:
                            PlaceOnEdge(corners.BottomBackRight, corners.TopBackRight, plane, xyPlane ? Vector3.UnitX : Vector3.UnitZ);
                            break;
                    }
                    offsetX = axisEnd.X;
                    offsetZ = axisEnd.Z;
                }
                else if (axis.m_dimension == AxisDimension3D.Z)
                {
                    // A Z axis runs front to back on an edge whose length is the view depth. Ticks
                    // move only in Z, so offsetX and offsetY come from the edge's start point.
                    AxisZ3D zAxis = (AxisZ3D)axis;
                    axisLength = m_activeView3D.m_dimensions.m_dDepth;
                    bool xzPlane = zAxis.m_orientationPlane == PlaneZAxis3D.XZ;
                    Plane3D plane = xzPlane ? Plane3D.XZ : Plane3D.YZ;
                    switch (zAxis.m_location)
                    {
                        case AxisZLocation3D.TopLeft:
                            PlaceOnEdge(corners.TopFrontLeft, corners.TopBackLeft, plane, xzPlane ? -Vector3.UnitX : Vector3.UnitY);
                            break;
                        case AxisZLocation3D.TopRight:
                            PlaceOnEdge(corners.TopFrontRight, corners.TopBackRight, plane, xzPlane ? Vector3.UnitX : Vector3.UnitY);
                            break;
                        case AxisZLocation3D.BottomLeft:
                            PlaceOnEdge(corners.BottomFrontLeft, corners.BottomBackLeft, plane, xzPlane ? -Vector3.UnitX : -Vector3.UnitY);
                            break;
                        case AxisZLocation3D.BottomRight:
                            PlaceOnEdge(corners.BottomFrontRight, corners.BottomBackRight, plane, xzPlane ? Vector3.UnitX : -Vector3.UnitY);
                            break;
                    }
                    offsetX = axisStart.X;
                    offsetY = axisStart.Y;
                }

                // The endpoints are snapped through the view before geometry is built, so the bar,
                // nibs and tick templates all derive from the snapped positions. Tick endpoints
                // are snapped again later, with 0.5 instead of 0.25.
                axisStart = m_activeView3D.SnapToPixel(axisStart, 0.25f);
                axisEnd = m_activeView3D.SnapToPixel(axisEnd, 0.25f);

                // Computes the four corners of the bar quad and of each nib quad, one major and
                // one minor tick segment, and the hit box extents. The tick segments are
                // templates: the loops below add offsetX, offsetY and offsetZ to place each tick.
                CalcAxisGeometry(axis, axisStart, axisEnd, basePlane, thickness, axisOffset, majorTickLength, majorTickOffset, minorTickLength, minorTickOffset,
                    out Vector3 axisQuad1, out Vector3 axisQuad2, out Vector3 axisQuad3, out Vector3 axisQuad4,
                    out Vector3 startNib1, out Vector3 startNib2, out Vector3 startNib3, out Vector3 startNib4,
                    out Vector3 endNib1, out Vector3 endNib2, out Vector3 endNib3, out Vector3 endNib4,
                    out Vector3 majorTickFrom, out Vector3 majorTickTo, out Vector3 minorTickFrom, out Vector3 minorTickTo,
                    out Vector3 hitMin, out Vector3 hitMax);

                // The bar quad is written through the camera's view-projection matrix. Corners 1
                // and 4 span AxisBox, and the extents from CalcAxisGeometry span HitBox.
                m_rd.FillAxisQuad(ref axisBuffer, ref vertexIndex, ref axisQuad1, ref axisQuad2, ref axisQuad3, ref axisQuad4, ref m_activeView3D.m_camera.m_viewProjection, true);
                axis.AxisBox = new BoundingBox(axisQuad1, axisQuad4);
                axis.HitBox = new BoundingBox(hitMin, hitMax);

                // Nibs are built only when mouse scaling is allowed, and vertexIndex restarts at 0
                // because each nib fills its own buffer. On a reversed axis the boxes are swapped,
                // so StartNibBox covers the nib at the far geometric end.
                if (axis.m_bAllowMouseScaling)
                {
                    vertexIndex = 0;
                    m_rd.FillNibQuad(ref startNibBuffer, ref vertexIndex, ref startNib1, ref startNib2, ref startNib3, ref startNib4, ref m_activeView3D.m_camera.m_viewProjection, true);
                    if (axis.m_bReversed)
                    {
                        axis.StartNibBox = new BoundingBox(endNib1, endNib3);
                        axis.EndNibBox = new BoundingBox(startNib1, startNib3);
                    }
                    else
                    {
                        axis.StartNibBox = new BoundingBox(startNib1, startNib3);
                        axis.EndNibBox = new BoundingBox(endNib1, endNib3);
                    }
                    vertexIndex = 0;
                    m_rd.FillNibQuad(ref endNibBuffer, ref vertexIndex, ref endNib1, ref endNib2, ref endNib3, ref endNib4, ref m_activeView3D.m_camera.m_viewProjection, true);
                }

                // AxisPlane is fixed by one point and a normal. The point is edgeSign times half
                // of m_view3D's dimensions, and edgeSign is zero along the axis's own dimension.
                // Example: an X axis at BottomFront in a 200×100×50 view gives the point
                // (0,-50,-25), with normal UnitZ when oriented in the XY plane.
                Vector3 halfSize = new Vector3((float)(m_view3D.m_dimensions.m_dWidth / 2d), (float)(m_view3D.m_dimensions.m_dHeight / 2d), (float)(m_view3D.m_dimensions.m_dDepth / 2d));
                Vector3 planeNormal = default(Vector3);
                Vector3 edgeSign = default(Vector3);
                if (axis is AxisX3D planeXAxis)
                {
                    planeNormal = planeXAxis.m_orientationPlane == PlaneXAxis3D.XY ? Vector3.UnitZ : Vector3.UnitY;
                    switch (planeXAxis.m_location)
                    {
                        case AxisXLocation3D.BottomBack:
                            edgeSign = new Vector3(0f, -1f, 1f);
                            break;
                        case AxisXLocation3D.BottomFront:
                            edgeSign = new Vector3(0f, -1f, -1f);
                            break;
                        case AxisXLocation3D.TopBack:
                            edgeSign = new Vector3(0f, 1f, 1f);
                            break;
                        case AxisXLocation3D.TopFront:
                            edgeSign = new Vector3(0f, 1f, -1f);
                            break;
                    }
                }
                else if (axis is AxisY3D planeYAxis)
                {
                    planeNormal = planeYAxis.m_orientationPlane == PlaneYAxis3D.XY ? Vector3.UnitZ : Vector3.UnitX;
                    switch (planeYAxis.m_location)
                    {
                        case AxisYLocation3D.FrontLeft:
                            edgeSign = new Vector3(-1f, 0f, -1f);
                            break;
                        case AxisYLocation3D.BackLeft:
                            edgeSign = new Vector3(-1f, 0f, 1f);
                            break;
                        case AxisYLocation3D.FrontRight:
                            edgeSign = new Vector3(1f, 0f, -1f);
                            break;
                        case AxisYLocation3D.BackRight:
                            edgeSign = new Vector3(1f, 0f, 1f);
                            break;
                    }
                }
                else if (axis is AxisZ3D planeZAxis)
                {
                    planeNormal = planeZAxis.m_orientationPlane == PlaneZAxis3D.XZ ? Vector3.UnitY : Vector3.UnitX;
                    switch (planeZAxis.m_location)
                    {
                        case AxisZLocation3D.BottomRight:
                            edgeSign = new Vector3(1f, -1f, 0f);
                            break;
                        case AxisZLocation3D.BottomLeft:
                            edgeSign = new Vector3(-1f, -1f, 0f);
                            break;
                        case AxisZLocation3D.TopLeft:
                            edgeSign = new Vector3(-1f, 1f, 0f);
                            break;
                        case AxisZLocation3D.TopRight:
                            edgeSign = new Vector3(1f, 1f, 0f);
                            break;
                    }
                }
                axis.AxisPlane = new Plane(edgeSign * halfSize, planeNormal);

                // The default format text comes from the string table. The auto-format branches
                // below may replace it, along with the number or time format.
                string autoFormat = global::StringTable.GetString(23645);
                string numberFormat = axis.m_strLabelsNumberFormat;
                // Projecting quad corners 1 and 2 gives the on-screen extent of the axis, which
                // drives tick spacing and label fitting.
                Vector2 screenStart = m_activeView3D.ProjectToScreen(axisQuad1, false);
                Vector2 screenEnd = m_activeView3D.ProjectToScreen(axisQuad2, false);
                string timeFormat = axis.m_strLabelsTimeFormat;
                bool logarithmic = axis.m_scaleType == ScaleType.Logarithmic;
                global::TextFont labelsFont = axis.LabelsFontValue;
                int[] customTickColors = null;
                int[] customTickIndices = null;
                Vector3[] customTickVertices = null;
                int tickCount = 0;

                // Ticks come from one of four sources: auto division (linear, non-custom), custom
                // ticks, logarithmic, or plain linear. Auto division picks values from the screen
                // span and returns a matching format. When labels are auto-formatted, that format
                // goes to the time format for Time and DateTime axes and to the number format
                // otherwise.
                if (axis.m_bAutoDivSpacing && !logarithmic && !axis.m_bCustomTicksEnabled)
                {
                    axis.MajorTickValues = axis.CalcAutoDivTicks(screenStart, screenEnd, out autoFormat);
                    if (axis.m_bAutoFormatLabels)
                    {
                        if (axis.m_valueType == AxisValueType.Time || axis.m_valueType == AxisValueType.DateTime)
                        {
                            timeFormat = autoFormat;
                        }
                        else
                        {
                            numberFormat = autoFormat;
                        }
                    }
                }
                else
                {
                    // The number of labels that fit is estimated from the widest label text, the
                    // label angle and the screen span. The +0.5 before the int cast rounds it, so
                    // 7.6 becomes 8.
                    string widestText = axis.GetWidestLabelText();
                    RectangleRD widestRect = m_measureText(widestText, labelsFont);
                    Vector2 screenSpan = screenStart - screenEnd;
                    axis.FittingLabelCount = (int)(global::LabelLayout.CalcFittingLabelCount(widestRect, axis.m_dLabelsAngle, screenSpan) + 0.5);

                    // Custom ticks are refreshed if changed, then compacted to the visible ticks
                    // inside [minimum, maximum]. customTickIndices maps each compacted slot back
                    // to its index in CustomTicksSorted. customTickVertices has two slots for
                    // every tick in the list.
                    if (axis.m_bCustomTicksEnabled)
                    {
                        if (axis.CustomTicksChanged)
                        {
                            axis.UpdateCustomTicks();
                        }
                        IList<CustomAxisTick> customTicks = axis.CustomTicksSorted;
                        int totalCount = customTicks.Count;
                        double[] values = new double[totalCount];
                        int visibleCount = 0;
                        customTickColors = new int[totalCount];
                        customTickIndices = new int[totalCount];
                        customTickVertices = new Vector3[totalCount * 2];
                        for (int i = 0; i < totalCount; i++)
                        {
                            if (!customTicks[i].m_bVisible)
                            {
                                continue;
                            }
                            double tickValue = customTicks[i].m_dValue;
                            if (axis.m_dMinimum <= tickValue && tickValue <= axis.m_dMaximum)
                            {
                                customTickColors[visibleCount] = customTicks[i].ColorValue.ToArgbValue();
                                customTickIndices[visibleCount] = i;
                                values[visibleCount++] = tickValue;
                            }
                        }
                        // Values and colours are shrunk to the visible count only when some ticks
                        // were dropped.
                        if (visibleCount != totalCount)
                        {
                            Array.Resize(ref values, visibleCount);
                            Array.Resize(ref customTickColors, visibleCount);
                        }
                        axis.MajorTickValues = values;
                    }
                    else if (logarithmic)
                    {
                        // Logarithmic axes take their major values from CalcLogTicks, and no auto
                        // format is applied on this path.
                        axis.MajorTickValues = axis.CalcLogTicks();
                    }
                    else
                    {
                        // Linear ticks use the screen span length in pixels. For auto formatting,
                        // the step is the range divided by one less than the tick count, with the
                        // count floored at 2. Example: minimum 0, maximum 100 and 6 ticks give a
                        // step of 20.
                        axis.MajorTickValues = axis.CalcTicks(axis.m_dMinimum, axis.m_dMaximum, (int)screenSpan.Length());
                        if (axis.m_bAutoFormatLabels)
                        {
                            int divisionCount = 2;
                            if (axis.MajorTickValues != null)
                            {
                                divisionCount = axis.MajorTickValues.Length;
                            }
                            if (divisionCount < 2)
                            {
                                divisionCount = 2;
                            }
                            double stepValue = 0d;
                            axis.SelectAutoFormat((axis.m_dMaximum - axis.m_dMinimum) / (divisionCount - 1), ref autoFormat, ref stepValue, double.NaN);
                            if (axis.m_valueType == AxisValueType.Time || axis.m_valueType == AxisValueType.DateTime)
                            {
                                timeFormat = autoFormat;
                            }
                            else
                            {
                                numberFormat = autoFormat;
                            }
                        }
                    }
                }

                // With no tick values the count stays 0. The major line buffer is sized for two
                // vertices per tick.
                if (axis.MajorTickValues != null)
                {
                    tickCount = axis.MajorTickValues.Length;
                }
                m_rd.EnsureLineBuffer(tickCount * 2, global::VertexLayout.PositionColor, ref axis.m_majorTickBuffer);

                int tickVertexIndex = 0;
                RectangleRD labelRect = RectangleRD.Empty;
                int majorTickColor = 0;
                // A single style colour is used only for non-custom ticks. Custom ticks carry
                // their own colours.
                if (!axis.m_bCustomTicksEnabled && axis.m_majorTickStyle != null)
                {
                    majorTickColor = axis.m_majorTickStyle.ColorValue.ToArgbValue();
                }
                Vector3 tickFrom = default(Vector3);
                Vector3 tickTo = default(Vector3);
                // The side of the tick the labels go on, and the label gap vector, are worked out
                // once from the first labelled tick and reused for every later tick.
                bool labelBeyondTickStart = true;
                bool labelDirectionKnown = false;
                Vector3 labelGap = default(Vector3);
                int majorCount = tickCount;
                // The label angle is converted from degrees to radians, so 90 becomes π/2.
                float labelAngleRadians = (float)(axis.m_dLabelsAngle / 180d * Math.PI);

                // Render settings, the camera and the viewport of m_view3D are refreshed before
                // the tick points are projected to screen. The same refresh is repeated after the
                // loop.
                if (0 < majorCount)
                {
                    m_rd.ApplyRenderSettings(m_view3D.RenderSettings);
                    m_view3D.UpdateCamera();
                    m_rd.SetViewport(m_view3D.m_camera.Viewport);
                }

                for (int tickIndex = 0; tickIndex < majorCount; tickIndex++)
                {
                    // A value outside [minimum, maximum] produces neither a tick nor a label.
                    double value = axis.MajorTickValues[tickIndex];
                    if (!(axis.m_dMinimum <= value && value <= axis.m_dMaximum))
                    {
                        continue;
                    }

                    // Only the moving component is replaced by the tick's coordinate. The other
                    // two stay at the edge's values set earlier.
                    float coordinate = axis.ValueToCoordinate(value, axisLength);
                    if (axis.m_dimension == AxisDimension3D.X)
                    {
                        offsetX = coordinate;
                    }
                    else if (axis.m_dimension == AxisDimension3D.Y)
                    {
                        offsetY = coordinate;
                    }
                    else if (axis.m_dimension == AxisDimension3D.Z)
                    {
                        offsetZ = coordinate;
                    }

                    // The custom tick list is fetched again, and refreshed if it is empty. The
                    // tick for this slot is found through customTickIndices.
                    if (axis.m_bCustomTicksEnabled)
                    {
                        IList<CustomAxisTick> customTicks = axis.CustomTicksSorted;
                        int totalCount = customTicks.Count;
                        if (totalCount < 1)
                        {
                            if (axis.CustomTicksChanged)
                            {
                                axis.UpdateCustomTicks();
                            }
                            customTicks = axis.CustomTicksSorted;
                            totalCount = customTicks.Count;
                        }

                        // A slot without a matching entry gets null, which falls through to
                        // label-only endpoints.
                        CustomAxisTick customTick = customTickIndices != null && tickIndex < customTickIndices.Length && customTickIndices[tickIndex] < totalCount ? customTicks[customTickIndices[tickIndex]] : null;
                        if (customTick != null
                            && (customTick.m_style == CustomTickStyle.TickAndGrid || customTick.m_style == CustomTickStyle.Tick || customTick.m_style == CustomTickStyle.Grid))
                        {
                            // One end is shifted by majorTickLength minus the tick's own length:
                            // the start end for X and Y, the far end for Z. Example: template
                            // length 8 and custom length 12 move the Y of an X-axis tick start by
                            // -4. Each endpoint is written to customTickVertices in step with the
                            // line buffer.
                            if (axis.m_dimension == AxisDimension3D.X)
                            {
                                tickFrom = m_activeView3D.SnapToPixel(new Vector3(majorTickFrom.X + offsetX, majorTickFrom.Y + offsetY + majorTickLength - customTick.m_iLength, majorTickFrom.Z + offsetZ), 0.5f);
                                tickTo = m_activeView3D.SnapToPixel(new Vector3(majorTickTo.X + offsetX, majorTickTo.Y + offsetY, majorTickTo.Z + offsetZ), 0.5f);
                            }
                            else if (axis.m_dimension == AxisDimension3D.Y)
                            {
                                tickFrom = m_activeView3D.SnapToPixel(new Vector3(majorTickFrom.X + offsetX + majorTickLength - customTick.m_iLength, majorTickFrom.Y + offsetY, majorTickFrom.Z + offsetZ), 0.5f);
                                tickTo = m_activeView3D.SnapToPixel(new Vector3(majorTickTo.X + offsetX, majorTickTo.Y + offsetY, majorTickTo.Z + offsetZ), 0.5f);
                            }
                            else
                            {
                                tickFrom = m_activeView3D.SnapToPixel(new Vector3(majorTickFrom.X + offsetX, majorTickFrom.Y + offsetY, majorTickFrom.Z + offsetZ), 0.5f);
                                tickTo = m_activeView3D.SnapToPixel(new Vector3(majorTickTo.X + offsetX - majorTickLength + customTick.m_iLength, majorTickTo.Y + offsetY, majorTickTo.Z + offsetZ), 0.5f);
                            }
                            customTickVertices[tickVertexIndex] = tickFrom;
                            m_rd.AddLineVertex(ref axis.m_majorTickBuffer, ref tickVertexIndex, ref tickFrom, customTick.ColorValue.ToArgbValue());
                            customTickVertices[tickVertexIndex] = tickTo;
                            m_rd.AddLineVertex(ref axis.m_majorTickBuffer, ref tickVertexIndex, ref tickTo, customTick.ColorValue.ToArgbValue());
                        }
                        else
                        {
                            // Ticks of other styles still get endpoints so their label can be
                            // placed, but no line vertices are added.
                            tickFrom = m_activeView3D.SnapToPixel(new Vector3(majorTickFrom.X + offsetX, majorTickFrom.Y + offsetY, majorTickFrom.Z + offsetZ), 0.5f);
                            tickTo = m_activeView3D.SnapToPixel(new Vector3(majorTickTo.X + offsetX, majorTickTo.Y + offsetY, majorTickTo.Z + offsetZ), 0.5f);
                        }
                    }
                    else
                    {
                        // Standard ticks add both snapped endpoints to the major buffer in the
                        // style colour.
                        tickFrom = m_activeView3D.SnapToPixel(new Vector3(majorTickFrom.X + offsetX, majorTickFrom.Y + offsetY, majorTickFrom.Z + offsetZ), 0.5f);
                        tickTo = m_activeView3D.SnapToPixel(new Vector3(majorTickTo.X + offsetX, majorTickTo.Y + offsetY, majorTickTo.Z + offsetZ), 0.5f);
                        m_rd.AddLineVertex(ref axis.m_majorTickBuffer, ref tickVertexIndex, ref tickFrom, majorTickColor);
                        m_rd.AddLineVertex(ref axis.m_majorTickBuffer, ref tickVertexIndex, ref tickTo, majorTickColor);
                    }

                    if (axis.m_bLabelsVisible)
                    {
                        if (!labelDirectionKnown)
                        {
                            // The tick end farther from axisStart is treated as the outer end, and
                            // labels sit beyond it. labelGap is the tick's unit direction away
                            // from the axis, scaled by m_dLabelTickGap.
                            labelBeyondTickStart = Vector3.DistanceSquared(axisStart, tickFrom) > Vector3.DistanceSquared(axisStart, tickTo);
                            labelDirectionKnown = true;
                            Vector3 direction = labelBeyondTickStart ? tickFrom - tickTo : tickTo - tickFrom;
                            direction.Normalize();
                            labelGap = (float)axis.m_dLabelTickGap * direction;
                        }

                        // The label anchor is the outer end plus the gap. The opposite end is
                        // projected to screen as well, so CalcLabelPosition can offset the rotated
                        // text along the tick direction.
                        Vector3 labelAnchor;
                        PointFloat oppositeTickEnd;
                        if (labelBeyondTickStart)
                        {
                            labelAnchor = tickFrom + labelGap;
                            oppositeTickEnd = global::RenderHelper.ToPointFloat(m_activeView3D.ProjectToScreen(tickTo, false));
                        }
                        else
                        {
                            labelAnchor = tickTo + labelGap;
                            oppositeTickEnd = global::RenderHelper.ToPointFloat(m_activeView3D.ProjectToScreen(tickFrom, false));
                        }

                        Vector2 anchorScreen = m_activeView3D.ProjectToScreen(labelAnchor, false);
                        // Custom label text takes precedence. Otherwise the value is formatted
                        // with the time and number formats chosen above.
                        string labelText = axis.GetCustomLabelText(value);
                        if (string.IsNullOrEmpty(labelText))
                        {
                            labelText = axis.FormatAxisValue(value, timeFormat, numberFormat, true);
                        }
                        PointFloat anchorPoint = new PointFloat(anchorScreen.X, anchorScreen.Y);
                        RectangleRD textRect = m_measureText(labelText, labelsFont);
                        PointFloat labelPosition = CalcLabelPosition(anchorPoint, oppositeTickEnd, textRect, labelAngleRadians);
                        // The same labelRect is passed by reference to every tick label item.
                        axis.TickLabelItems.Add(new global::LabelItem(axis, null, labelText, labelPosition, labelsFont, axis.LabelsColorValue, global::TextAlign.Center, global::TextAlign.Center, axis.m_dLabelsAngle, ref labelRect));
                    }
                }

                if (0 < majorCount)
                {
                    m_rd.ApplyRenderSettings(m_view3D.RenderSettings);
                    m_view3D.UpdateCamera();
                    m_rd.SetViewport(m_view3D.m_camera.Viewport);
                }

                // When custom ticks are on and the renderer reports feature level 11, the major
                // buffer is replaced by a per-vertex-coloured line list built from
                // customTickVertices. Colour i fills vertices 2i and 2i+1. The old buffer is
                // disposed before the reference is replaced.
                if (axis.m_bCustomTicksEnabled && m_rd.GetFeatureLevel() == 11)
                {
                    ColorRD[] vertexColors = new ColorRD[customTickVertices.Length];
                    for (int i = 0; i < customTickColors.Length; i++)
                    {
                        vertexColors[i * 2] = (ColorRD)customTickColors[i];
                        vertexColors[i * 2 + 1] = (ColorRD)customTickColors[i];
                    }
                    global::GpuBuffer lineList = m_rd.CreateLineList(customTickVertices, true, 1f, global::LinePatternKind.Solid, global::LineCapKind.Flat, 1, global::LinePrimitive.LineList, vertexColors, global::VertexColoring.PerVertex);
                    global::RenderHelper.DisposeBuffer(axis.m_majorTickBuffer);
                    axis.m_majorTickBuffer = lineList;
                }

                // Minor ticks are derived from the major values and placed the same way, using the
                // minor template segment. They are skipped when custom ticks are enabled.
                if (axis.m_minorTickStyle != null && axis.m_minorTickStyle.m_bVisible && !axis.m_bCustomTicksEnabled)
                {
                    axis.MinorTickValues = CalcMinorTickValues(axis.MajorTickValues, axis);
                    int minorCount = axis.MinorTickValues.Length;
                    m_rd.EnsureLineBuffer(minorCount * 2, global::VertexLayout.PositionColor, ref axis.m_minorTickBuffer);
                    int minorVertexIndex = 0;
                    int minorTickColor = axis.m_minorTickStyle.ColorValue.ToArgbValue();
                    for (int i = 0; i < minorCount; i++)
                    {
                        double minorValue = axis.MinorTickValues[i];
                        if (axis.m_dMinimum <= minorValue && minorValue <= axis.m_dMaximum)
                        {
                            float coordinate = axis.ValueToCoordinate(minorValue, axisLength);
                            if (axis.m_dimension == AxisDimension3D.X)
                            {
                                offsetX = coordinate;
                            }
                            else if (axis.m_dimension == AxisDimension3D.Y)
                            {
                                offsetY = coordinate;
                            }
                            else if (axis.m_dimension == AxisDimension3D.Z)
                            {
                                offsetZ = coordinate;
                            }
                            tickFrom = m_activeView3D.SnapToPixel(new Vector3(minorTickFrom.X + offsetX, minorTickFrom.Y + offsetY, minorTickFrom.Z + offsetZ), 0.5f);
                            tickTo = m_activeView3D.SnapToPixel(new Vector3(minorTickTo.X + offsetX, minorTickTo.Y + offsetY, minorTickTo.Z + offsetZ), 0.5f);
                            m_rd.AddLineVertex(ref axis.m_minorTickBuffer, ref minorVertexIndex, ref tickFrom, minorTickColor);
                            m_rd.AddLineVertex(ref axis.m_minorTickBuffer, ref minorVertexIndex, ref tickTo, minorTickColor);
                        }
                    }
                }

                // The title follows the axis edge shifted by titleOffset. Its angle is the screen
                // direction of that shifted edge converted to degrees with the sign flipped, plus
                // the title's own angle.
                if (axis.m_title != null && axis.m_title.m_bVisible)
                {
                    Vector3 titleStart = axisStart + titleOffset;
                    Vector3 titleEnd = axisEnd + titleOffset;
                    Vector2 titleStartScreen = m_activeView3D.ProjectToScreen(titleStart, false);
                    Vector2 titleEndScreen = m_activeView3D.ProjectToScreen(titleEnd, false);
                    double titleAngle = -180d * MathRoutines.CalcAngle(new PointFloat(titleStartScreen.X, titleStartScreen.Y), new PointFloat(titleEndScreen.X, titleEndScreen.Y)) / Math.PI + axis.m_title.m_dAngle;
                    // Unless upside-down text is allowed, the angle is moved into 0–360 and angles
                    // strictly between 90 and 270 are turned by 180. So 200 becomes 20, and -120
                    // becomes 240 and then 60.
                    if (!axis.m_title.m_bAllowUpsideDown)
                    {
                        if (titleAngle < 0d)
                        {
                            titleAngle += 360d;
                        }
                        if (titleAngle > 90d && titleAngle < 270d)
                        {
                            titleAngle -= 180d;
                        }
                    }

                    // Beginning alignments use the shifted start point, end alignments use the end
                    // point, and every other alignment uses the midpoint.
                    Vector3 titlePosition;
                    if (axis.m_title.m_alignment == AxisTitleAlignment3D.InsideBeginning || axis.m_title.m_alignment == AxisTitleAlignment3D.OutsideBeginning)
                    {
                        titlePosition = titleStart;
                    }
                    else if (axis.m_title.m_alignment == AxisTitleAlignment3D.InsideEnd || axis.m_title.m_alignment == AxisTitleAlignment3D.OutsideEnd)
                    {
                        titlePosition = titleEnd;
                    }
                    else
                    {
                        titlePosition = (titleStart + titleEnd) / 2f;
                    }

                    // Title text is measured only while its cached bounds are empty. After that
                    // the stored size is reused on every rebuild.
                    if (axis.m_title.m_textBounds == RectangleRD.Empty)
                    {
                        axis.m_title.m_textBounds = m_measureText(axis.m_title.m_strTitleText, axis.m_title.FontValue);
                    }

                    Vector2 titleScreen = m_activeView3D.ProjectToScreen(titlePosition, false);
                    PointFloat titlePoint = new PointFloat(titleScreen.X, titleScreen.Y);
                    axis.TitleItem = new global::LabelItem(axis.m_title, axis.m_title, axis.m_title.m_strTitleText, titlePoint, axis.m_title.FontValue, axis.m_title.ColorValue, global::TextAlign.Center, global::TextAlign.Center, titleAngle, ref axis.m_title.m_textBounds);
                    axis.m_title.DrawAngle = titleAngle;
                    // The title's screen rectangle is centred on the projected point, with each
                    // value truncated to an integer.
                    axis.m_title.m_screenRect.X = (int)(titlePoint.X - axis.m_title.m_textBounds.Width / 2f);
                    axis.m_title.m_screenRect.Y = (int)(titlePoint.Y - axis.m_title.m_textBounds.Height / 2f);
                    axis.m_title.m_screenRect.Width = (int)axis.m_title.m_textBounds.Width;
                    axis.m_title.m_screenRect.Height = (int)axis.m_title.m_textBounds.Height;
                    // Shadow items are created fresh from the new title item on every rebuild.
                    axis.TitleShadowItems = new List<global::LabelItem>();
                    axis.TitleShadowItems.AddRange(axis.m_title.m_shadow.CreateShadowItems(axis.TitleItem));
                }

                if (axis.m_units != null && axis.m_units.m_bVisible)
                {
                    Vector3 unitsStart = axisStart + unitsOffset;
                    Vector3 unitsEnd = axisEnd + unitsOffset;
                    Vector2 unitsStartScreen = m_activeView3D.ProjectToScreen(unitsStart, false);
                    Vector2 unitsEndScreen = m_activeView3D.ProjectToScreen(unitsEnd, false);
                    // The units angle is worked out the same way as the title's, but the upright
                    // flip is always applied here; there is no upside-down option.
                    double unitsAngle = -180d * MathRoutines.CalcAngle(new PointFloat(unitsStartScreen.X, unitsStartScreen.Y), new PointFloat(unitsEndScreen.X, unitsEndScreen.Y)) / Math.PI + axis.m_units.m_dAngle;
                    if (unitsAngle < 0d)
                    {
                        unitsAngle += 360d;
                    }
                    if (unitsAngle > 90d && unitsAngle < 270d)
                    {
                        unitsAngle -= 180d;
                    }

                    Vector3 unitsPosition;
                    if (axis.m_units.m_alignment == AxisTitleAlignment3D.InsideBeginning || axis.m_units.m_alignment == AxisTitleAlignment3D.OutsideBeginning)
                    {
                        unitsPosition = unitsStart;
                    }
                    else if (axis.m_units.m_alignment == AxisTitleAlignment3D.InsideEnd || axis.m_units.m_alignment == AxisTitleAlignment3D.OutsideEnd)
                    {
                        unitsPosition = unitsEnd;
                    }
                    else
                    {
                        unitsPosition = (unitsStart + unitsEnd) / 2f;
                    }

                    if (axis.m_units.m_textBounds == RectangleRD.Empty)
                    {
                        axis.m_units.m_textBounds = m_measureText(axis.m_units.m_strTitleText, axis.m_units.FontValue);
                    }

                    Vector2 unitsScreen = m_activeView3D.ProjectToScreen(unitsPosition, false);
                    PointFloat unitsPoint = new PointFloat(unitsScreen.X, unitsScreen.Y);
                    axis.UnitsItem = new global::LabelItem(axis.m_units, axis.m_units, axis.m_units.m_strTitleText, unitsPoint, axis.m_units.FontValue, axis.m_units.ColorValue, global::TextAlign.Center, global::TextAlign.Center, unitsAngle, ref axis.m_units.m_textBounds);
                    axis.UnitsShadowItems = new List<global::LabelItem>();
                    axis.UnitsShadowItems.AddRange(axis.m_units.m_shadow.CreateShadowItems(axis.UnitsItem));
                }

                // The rebuild is committed: the dirty flag is cleared, the old bar and nib buffers
                // are disposed, and the new ones take their place. Resetting the title's Changed
                // flag stops the same change from forcing another rebuild.
                axis.IsDirty = false;
                global::GpuBuffer.SafeDispose(axis.AxisBuffer);
                global::GpuBuffer.SafeDispose(axis.StartNibBuffer);
                global::GpuBuffer.SafeDispose(axis.EndNibBuffer);
                axis.AxisBuffer = axisBuffer;
                axis.StartNibBuffer = startNibBuffer;
                axis.EndNibBuffer = endNibBuffer;
                if (axis.m_title != null)
                {
                    axis.m_title.Changed = false;
                }
            }

            // The title colour is set on every call, even without a rebuild. It takes the
            // highlight colour only while the title is highlighted and is the mouse target, so
            // hover feedback follows the mouse without rebuilding geometry.
            if (axis != null && axis.m_title != null && axis.TitleItem != null)
            {
                if (axis.m_title.m_mouseHighlight != Highlight.None && m_view3D.MouseOverInfo.Target == axis.m_title)
                {
                    axis.TitleItem.TextColor = GetHighlightColor(axis.m_title);
                }
                else
                {
                    axis.TitleItem.TextColor = axis.m_title.ColorValue;
                }
            }

            // Axis lines are drawn with standard source-alpha blending. The depth comparison is
            // set to Always and depth testing is turned off, so depth never hides them.
            m_rd.SetAlphaBlend(true);
            m_rd.SetState(global::RenderState.DepthFunction, global::CompareFunction.Always);
            m_rd.SetState(global::RenderState.AlphaFunction, global::CompareFunction.Always);
            m_rd.SetState(global::RenderState.SourceBlend, global::BlendFactor.SourceAlpha);
            m_rd.SetState(global::RenderState.SourceBlendAlpha, global::BlendFactor.SourceAlpha);
            m_rd.SetState(global::RenderState.DestinationBlend, global::BlendFactor.InverseSourceAlpha);
            m_rd.SetState(global::RenderState.DestinationBlendAlpha, global::BlendFactor.InverseSourceAlpha);
            SetDepthTest(false);

            // Drawing order is bar, nibs, minor ticks, then major ticks. Nibs and minor ticks are
            // drawn under the same conditions they were built under.
            m_rd.Draw(axis.AxisBuffer);
            if (axis.m_bAllowMouseScaling)
            {
                m_rd.Draw(axis.StartNibBuffer);
                m_rd.Draw(axis.EndNibBuffer);
            }
            if (axis.m_minorTickStyle != null && axis.m_minorTickStyle.m_bVisible && !axis.m_bCustomTicksEnabled)
            {
                m_rd.Draw(axis.m_minorTickBuffer);
            }
            if (axis.m_majorTickStyle != null && axis.m_majorTickStyle.m_bVisible)
            {
                m_rd.Draw(axis.m_majorTickBuffer);
            }

            // For the text backgrounds the destination factors are Zero, so each background
            // replaces what lies beneath it instead of mixing with it.
            m_rd.SetState(global::RenderState.SourceBlend, global::BlendFactor.SourceAlpha);
            m_rd.SetState(global::RenderState.SourceBlendAlpha, global::BlendFactor.One);
            m_rd.SetState(global::RenderState.DestinationBlend, global::BlendFactor.Zero);
            m_rd.SetState(global::RenderState.DestinationBlendAlpha, global::BlendFactor.Zero);

            // The overlay is begun at most once, whether only the title, only the units, or both
            // have a background.
            bool overlayStarted = false;
            if (axis.TitleItem != null && axis.m_title != null)
            {
                m_rd.BeginOverlay();
                overlayStarted = true;
                RectangleRD titleRect = new RectangleRD(axis.TitleItem.Position.X - axis.m_title.m_textBounds.Width / 2f, axis.TitleItem.Position.Y - axis.m_title.m_textBounds.Height / 2f, axis.m_title.m_textBounds.Width, axis.m_title.m_textBounds.Height);
                DrawTextBackground(titleRect, new PointFloat(0.5f, 0.5f), axis.m_title.m_fill, false, RectangleRD.Empty, axis.TitleItem.Angle, axis.m_title.m_border.m_style, (float)axis.m_title.m_border.m_dWidth, axis.m_title.m_border.Color1Value, axis.m_title.m_border.Color2Value, false);
            }
            if (axis.UnitsItem != null && axis.m_units != null)
            {
                if (!overlayStarted)
                {
                    m_rd.BeginOverlay();
                }
                overlayStarted = true;
                RectangleRD unitsRect = new RectangleRD(axis.UnitsItem.Position.X - axis.m_units.m_textBounds.Width / 2f, axis.UnitsItem.Position.Y - axis.m_units.m_textBounds.Height / 2f, axis.m_units.m_textBounds.Width, axis.m_units.m_textBounds.Height);
                DrawTextBackground(unitsRect, new PointFloat(0.5f, 0.5f), axis.m_units.m_fill, false, RectangleRD.Empty, axis.UnitsItem.Angle, axis.m_units.m_border.m_style, (float)axis.m_units.m_border.m_dWidth, axis.m_units.m_border.Color1Value, axis.m_units.m_border.Color2Value, false);
            }
            // After an overlay, the camera's view and projection transforms and the depth buffer
            // and depth writes are restored.
            if (overlayStarted)
            {
                m_rd.SetTransform(global::TransformKind.View, m_view3D.m_camera.ViewMatrix);
                m_rd.SetTransform(global::TransformKind.Projection, m_view3D.m_camera.ProjectionMatrix);
                m_rd.SetState(global::RenderState.DepthBuffer, global::DepthBufferMode.Enabled);
                m_rd.SetState(global::RenderState.DepthWrite, true);
            }
            // Depth testing is turned back on whether or not an overlay ran.
            SetDepthTest(true);

            // The outputs point directly at the axis's cached lists and items, whether they were
            // rebuilt on this call or kept from an earlier one.
            tickLabels = axis.TickLabelItems;
            titleLabel = axis.TitleItem;
            unitsLabel = axis.UnitsItem;
            titleShadowLabels = axis.TitleShadowItems;
            unitsShadowLabels = axis.UnitsShadowItems;
        }
    }
}
