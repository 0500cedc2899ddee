/*
 * Renders one 3D chart axis and returns its labels. When the axis needs rebuilding, it builds new
 * render buffers for the axis line, the two drag nibs and the major and minor ticks. It also lays
 * out the tick, title and units labels and caches all of these on the axis. It then draws the
 * cached buffers, paints the title and units backgrounds, and passes the cached label lists back
 * through the out parameters for the caller to use. The axis's dimension, its box location and its
 * orientation plane choose the box edge, the tick side and the "outside" direction, and every
 * later step builds on those. Nothing can be placed without m_view3D; without m_renderView the
 * cached labels are returned and nothing is drawn.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LanneRen : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        private void RenderAxis3D(Axis3DBase axis, out List<LabelRenderItem> tickLabels, out LabelRenderItem unitsLabel, out List<LabelRenderItem> unitsShadowLabels, out LabelRenderItem titleLabel, out List<LabelRenderItem> titleShadowLabels)
        {
            // Every out parameter starts as null. C# requires each one to be assigned before any
            // return, so the early exits below return defined values.
            tickLabels = null;
            unitsLabel = null;
            unitsShadowLabels = null;
            titleLabel = null;
            titleShadowLabels = null;
            // Every placement step needs the 3D view. Its absence is reported at debug severity,
            // and the caller gets all outputs as null.
            if (m_view3D == null)
            {
                ReportMessage(MessageSeverity.Debug, MessageType.NullReference, m_view3D, StringTable.Get(71033), null, false, null);
                return;
            }
            if (axis != null)
            {
                // The axis is bound to the current view before any geometry or cached state is
                // read from it.
                axis.AttachView(m_view3D);
            }
            // With no render view, no geometry is built or drawn. The title and units labels
            // cached on the axis by an earlier rebuild are handed back as they are, and tickLabels
            // stays null.
            if (m_renderView == null)
            {
                tickLabels = null;
                unitsLabel = axis.m_unitsLabel;
                unitsShadowLabels = axis.m_unitsShadowLabels;
                titleLabel = axis.m_titleLabel;
                titleShadowLabels = axis.m_titleShadowLabels;
                return;
            }

            // A rebuild happens when the axis is dirty, when no axis line buffer exists yet, or
            // when the title asks for an update. It also happens while the user is interacting and
            // the axis blinks, so a blinking axis is rebuilt on every call and m_blinkCounter
            // advances each time.
            bool rebuild = axis.m_bDirty
                || axis.m_axisLineBuffer == null
                || (axis.m_title != null && axis.m_title.m_bNeedsUpdate)
                || (axis.m_bUserInteraction && axis.m_mouseHighlight == Highlight.Blink);

            if (rebuild)
            {
                // The box corners are fetched once. Every axis endpoint chosen below is one of
                // these corners.
                BoxCorners corners = m_renderView.GetBoxCorners();
                unitsLabel = null;
                titleLabel = null;
                unitsShadowLabels = null;
                titleShadowLabels = null;
                // The cached title and units labels on the axis are dropped here and recreated
                // only if they are still visible. A label that was hidden since the last rebuild
                // therefore stops being returned.
                axis.m_titleLabel = null;
                axis.m_titleShadowLabels = null;
                axis.m_unitsLabel = null;
                axis.m_unitsShadowLabels = null;
                RenderBuffer axisLineBuffer;
                RenderBuffer minimumNibBuffer;
                RenderBuffer maximumNibBuffer;
                // The tick label list is cleared and refilled in the major tick loop. The same
                // list instance is returned later, so a caller holding it sees it emptied on the
                // next rebuild.
                axis.m_tickLabels.Clear();

                // These are the default colors. Both nibs start with the drag nib color, and the
                // highlight rules below may replace one of them.
                int axisLineColor = axis.m_axisColor.ToColorInt();
                int minimumNibColor = axis.m_axisDragNib.m_color.ToColorInt();
                int maximumNibColor = axis.m_axisDragNib.m_color.ToColorInt();
                // This fixed thickness is passed to CreateAxisBuffers for the new line and nib
                // buffers.
                int lineThickness = 6;

                // Highlighting only applies when the axis has a mouse highlight. A part counts as
                // active if it is either hovered or pressed.
                if (axis.m_mouseHighlight != Highlight.None)
                {
                    bool minimumNibActive = axis.m_hoverPart == Axis3DBase.HoverPart.MinimumNib || axis.m_pressedPart == Axis3DBase.PressedPart.MinimumNib;
                    bool maximumNibActive = axis.m_hoverPart == Axis3DBase.HoverPart.MaximumNib || axis.m_pressedPart == Axis3DBase.PressedPart.MaximumNib;
                    bool axisLineActive = axis.m_hoverPart == Axis3DBase.HoverPart.AxisLine || axis.m_pressedPart == Axis3DBase.PressedPart.AxisLine;

                    // Blink uses m_blinkColor and counts each blinking rebuild in m_blinkCounter.
                    // Any other highlight uses DefaultColors.HotColor, following the same part
                    // rules.
                    if (axis.m_mouseHighlight == Highlight.Blink)
                    {
                        m_blinkCounter++;

                        // A nib takes the highlight only when the axis line is not the pressed
                        // part. Because of the else-if, at most one nib is recolored, and the
                        // minimum nib wins if both are active.
                        if (minimumNibActive && axis.m_pressedPart != Axis3DBase.PressedPart.AxisLine)
                        {
                            minimumNibColor = m_blinkColor.ToColorInt();
                        }
                        else if (maximumNibActive && axis.m_pressedPart != Axis3DBase.PressedPart.AxisLine)
                        {
                            maximumNibColor = m_blinkColor.ToColorInt();
                        }

                        // The axis line takes the highlight only when no nib is pressed. Hovering
                        // the line while dragging a nib therefore leaves the line in its normal
                        // color.
                        if (axisLineActive && axis.m_pressedPart != Axis3DBase.PressedPart.MaximumNib && axis.m_pressedPart != Axis3DBase.PressedPart.MinimumNib)
                        {
                            axisLineColor = m_blinkColor.ToColorInt();
                        }
                    }
                    else
                    {
                        // These are the same rules as for blinking, but with the hot color. For
                        // example, hovering the maximum nib with nothing pressed recolors only
                        // that nib.
                        if (minimumNibActive && axis.m_pressedPart != Axis3DBase.PressedPart.AxisLine)
                        {
                            minimumNibColor = ExtensionsClass.ToColorInt(DefaultColors.HotColor);
                        }
                        else if (maximumNibActive && axis.m_pressedPart != Axis3DBase.PressedPart.AxisLine)
                        {
                            maximumNibColor = ExtensionsClass.ToColorInt(DefaultColors.HotColor);
                        }

                        if (axisLineActive && axis.m_pressedPart != Axis3DBase.PressedPart.MaximumNib && axis.m_pressedPart != Axis3DBase.PressedPart.MinimumNib)
                        {
                            axisLineColor = ExtensionsClass.ToColorInt(DefaultColors.HotColor);
                        }
                    }
                }

                double axisLength = 0d;
                // Fresh buffers are created on every rebuild. They stay local until the end of the
                // rebuild, when the old buffers on the axis are released and these replace them.
                m_rd.CreateAxisBuffers(axisLineColor, minimumNibColor, maximumNibColor, lineThickness, axis.m_bReversed, out axisLineBuffer, out minimumNibBuffer, out maximumNibBuffer);

                // This is a shared write cursor for the UpdateAxisLine and UpdateQuad calls. It is
                // reset to 0 before each buffer is filled.
                int vertexIndex = 0;

                SharpDX.Vector3 axisBeg = new SharpDX.Vector3();
                SharpDX.Vector3 axisEnd = new SharpDX.Vector3();

                SharpDX.Vector3 titleOffset = new SharpDX.Vector3();
                SharpDX.Vector3 unitsOffset = new SharpDX.Vector3();

                // The line and nibs are always passed as visible from here.
                bool lineVisible = true;

                float tickStart = 0f;
                float majorTickOffset = 0f;
                float majorTickLength = 0f;
                float minorTickOffset = 0f;
                float minorTickLength = 0f;
                float tickPosX = 0f;
                float tickPosY = 0f;
                float tickPosZ = 0f;

                // The axis thickness decides how far ticks start from the box edge once the
                // alignment is known.
                float axisThickness = (float)axis.m_dAxisThickness;

                bool isTitleOutside = false;
                bool isUnitsOutside = false;
                float titleDistance = 0f;
                float unitsDistance = 0f;
                // Outside* alignments push the title and units along outsideDirection; any other
                // alignment pulls them the opposite way. The units settings are read inside the
                // title check, so with no title they keep inside placement and zero distance.
                if (axis.m_title != null)
                {
                    if (axis.m_title != null)
                    {
                        isTitleOutside = (axis.m_title.Alignment == AxisTitleAlignment3D.OutsideBeginning ||
                                axis.m_title.Alignment == AxisTitleAlignment3D.OutsideCenter ||
                                axis.m_title.Alignment == AxisTitleAlignment3D.OutsideEnd);

                        // The title distance stays 0 when no title exists, which leaves the title
                        // on the axis edge.
                        titleDistance = (float)axis.m_title.m_dDistanceToAxis;
                    }

                    if (axis.m_units != null)
                    {
                        isUnitsOutside = (axis.m_units.Alignment == AxisTitleAlignment3D.OutsideBeginning ||
                            axis.m_units.Alignment == AxisTitleAlignment3D.OutsideCenter ||
                            axis.m_units.Alignment == AxisTitleAlignment3D.OutsideEnd);

                        unitsDistance = (float)axis.m_units.m_dDistanceToAxis;
                    }
                }

                // Tick lengths stay 0 when a style is missing, which collapses those ticks to
                // points in CalculateAxisGeometry.
                if (axis.m_majorTickStyle != null)
                {
                    majorTickLength = axis.m_majorTickStyle.m_iLineLength;
                }

                if (axis.m_minorTickStyle != null)
                {
                    minorTickLength = axis.m_minorTickStyle.m_iLineLength;
                }

                // XY is the fallback plane if no location case below matches.
                Plane3D plane = Plane3D.XY;

                // Placement of the axis: ticks go to the inside or outside, title and units are moved along outsideDirection
                bool located = false;
                bool insideTicks = false;
                SharpDX.Vector3 outsideDirection = new SharpDX.Vector3();

                // An X axis runs left to right along one of four horizontal box edges. Ticks keep
                // that edge's Y and Z, and the loop fills in X for each tick value.
                if (axis.m_dimension == AxisDimension3D.X)
                {
                    AxisX3D axisX = (AxisX3D)axis;

                    // The view width is the full axis length passed to ValueToCoordinate.
                    axisLength = m_renderView.m_dimensions.m_dWidth;

                    if (axisX.m_location == AxisXLocation3D.TopFront)
                    {
                        axisBeg = corners.TopFrontLeft;
                        axisEnd = corners.TopFrontRight;
                        tickPosY = corners.TopFrontLeft.Y;
                        tickPosZ = corners.TopFrontLeft.Z;
                        // In the XY orientation the ticks lie in the XY plane and outside means
                        // +Y, above the top edge. In the other orientation they lie in XZ, and
                        // outside is -Z, toward the front.
                        if (axisX.m_orientationPlane == AxisOrientationPlane3D.inXY)
                        {
                            plane = Plane3D.XY;
                            insideTicks = true;
                            outsideDirection = new SharpDX.Vector3(0f, 1f, 0f);
                        }
                        else
                        {
                            plane = Plane3D.XZ;
                            insideTicks = false;
                            outsideDirection = new SharpDX.Vector3(0f, 0f, -1f);
                        }
                        located = true;
                    }
                    else if (axisX.m_location == AxisXLocation3D.TopBack)
                    {
                        axisBeg = corners.TopBackLeft;
                        axisEnd = corners.TopBackRight;
                        tickPosY = corners.TopBackLeft.Y;
                        tickPosZ = corners.TopBackLeft.Z;
                        // For the top back edge, outside is +Y in XY and +Z in XZ. In both
                        // orientations ticks point inside.
                        if (axisX.m_orientationPlane == AxisOrientationPlane3D.inXY)
                        {
                            plane = Plane3D.XY;
                            insideTicks = true;
                            outsideDirection = new SharpDX.Vector3(0f, 1f, 0f);
                        }
                        else
                        {
                            plane = Plane3D.XZ;
                            insideTicks = true;
                            outsideDirection = new SharpDX.Vector3(0f, 0f, 1f);
                        }
                        located = true;
                    }
                    else if (axisX.m_location == AxisXLocation3D.BottomFront)
                    {
                        axisBeg = corners.BottomFrontLeft;
                        axisEnd = corners.BottomFrontRight;
                        tickPosY = corners.BottomFrontLeft.Y;
                        tickPosZ = corners.BottomFrontLeft.Z;
                        // For the bottom front edge, outside is -Y in XY and -Z in XZ. In both
                        // orientations ticks point outside.
                        if (axisX.m_orientationPlane == AxisOrientationPlane3D.inXY)
                        {
                            plane = Plane3D.XY;
                            insideTicks = false;
                            outsideDirection = new SharpDX.Vector3(0f, -1f, 0f);
                        }
                        else
                        {
                            plane = Plane3D.XZ;
                            insideTicks = false;
                            outsideDirection = new SharpDX.Vector3(0f, 0f, -1f);
                        }
                        located = true;
                    }
                    else if (axisX.m_location == AxisXLocation3D.BottomBack)
                    {
                        axisBeg = corners.BottomBackLeft;
                        axisEnd = corners.BottomBackRight;
                        tickPosY = corners.BottomBackLeft.Y;
                        tickPosZ = corners.BottomBackLeft.Z;
                        // For the bottom back edge, XY gives outside -Y with outside ticks, while
                        // XZ gives outside +Z with inside ticks.
                        if (axisX.m_orientationPlane == AxisOrientationPlane3D.inXY)
                        {
                            plane = Plane3D.XY;
                            insideTicks = false;
                            outsideDirection = new SharpDX.Vector3(0f, -1f, 0f);
                        }
                        else
                        {
                            plane = Plane3D.XZ;
                            insideTicks = true;
                            outsideDirection = new SharpDX.Vector3(0f, 0f, 1f);
                        }
                        located = true;
                    }
                }
                else if (axis.m_dimension == AxisDimension3D.Y)
                {
                    // A Y axis runs bottom to top along one of four vertical box edges. Ticks keep
                    // that edge's X and Z, and each tick fills in Y.
                    AxisY3D axisY = (AxisY3D)axis;

                    // The view height is the axis length for Y.
                    axisLength = m_renderView.m_dimensions.m_dHeight;

                    if (axisY.m_location == AxisYLocation3D.FrontLeft)
                    {
                        axisBeg = corners.BottomFrontLeft;
                        axisEnd = corners.TopFrontLeft;
                        tickPosX = corners.TopFrontLeft.X;
                        tickPosZ = corners.TopFrontLeft.Z;
                        // At the front left, outside is -X in XY and -Z in the YZ orientation.
                        // Ticks point outside in both.
                        if (axisY.m_orientationPlane == AxisOrientationPlane3D.inXY)
                        {
                            plane = Plane3D.XY;
                            insideTicks = false;
                            outsideDirection = new SharpDX.Vector3(-1f, 0f, 0f);
                        }
                        else
                        {
                            plane = Plane3D.YZ;
                            insideTicks = false;
                            outsideDirection = new SharpDX.Vector3(0f, 0f, -1f);
                        }
                        located = true;
                    }
                    else if (axisY.m_location == AxisYLocation3D.FrontRight)
                    {
                        axisBeg = corners.BottomFrontRight;
                        axisEnd = corners.TopFrontRight;
                        tickPosX = corners.TopFrontRight.X;
                        tickPosZ = corners.TopFrontRight.Z;
                        // At the front right, XY gives outside +X with inside ticks, while YZ
                        // gives outside -Z with outside ticks.
                        if (axisY.m_orientationPlane == AxisOrientationPlane3D.inXY)
                        {
                            plane = Plane3D.XY;
                            insideTicks = true;
                            outsideDirection = new SharpDX.Vector3(1f, 0f, 0f);
                        }
                        else
                        {
                            plane = Plane3D.YZ;
                            insideTicks = false;
                            outsideDirection = new SharpDX.Vector3(0f, 0f, -1f);
                        }
                        located = true;
                    }
                    else if (axisY.m_location == AxisYLocation3D.BackLeft)
                    {
                        axisBeg = corners.BottomBackLeft;
                        axisEnd = corners.TopBackLeft;
                        tickPosX = corners.TopBackLeft.X;
                        tickPosZ = corners.TopBackLeft.Z;
                        // At the back left, XY gives outside -X with outside ticks, while YZ gives
                        // outside +Z with inside ticks.
                        if (axisY.m_orientationPlane == AxisOrientationPlane3D.inXY)
                        {
                            plane = Plane3D.XY;
                            insideTicks = false;
                            outsideDirection = new SharpDX.Vector3(-1f, 0f, 0f);
                        }
                        else
                        {
                            plane = Plane3D.YZ;
                            insideTicks = true;
                            outsideDirection = new SharpDX.Vector3(0f, 0f, 1f);
                        }
                        located = true;
                    }
                    else if (axisY.m_location == AxisYLocation3D.BackRight)
                    {
                        axisBeg = corners.BottomBackRight;
                        axisEnd = corners.TopBackRight;
                        tickPosX = corners.TopBackRight.X;
                        tickPosZ = corners.TopBackRight.Z;
                        // At the back right, outside is +X in XY and +Z in YZ. Ticks point inside
                        // in both.
                        if (axisY.m_orientationPlane == AxisOrientationPlane3D.inXY)
                        {
                            plane = Plane3D.XY;
                            insideTicks = true;
                            outsideDirection = new SharpDX.Vector3(1f, 0f, 0f);
                        }
                        else
                        {
                            plane = Plane3D.YZ;
                            insideTicks = true;
                            outsideDirection = new SharpDX.Vector3(0f, 0f, 1f);
                        }
                        located = true;
                    }
                }
                else if (axis.m_dimension == AxisDimension3D.Z)
                {
                    // A Z axis runs front to back along one of four depth edges. Ticks keep that
                    // edge's X and Y, and each tick fills in Z.
                    AxisZ3D axisZ = (AxisZ3D)axis;

                    // The view depth is the axis length for Z.
                    axisLength = m_renderView.m_dimensions.m_dDepth;

                    if (axisZ.m_location == AxisZLocation3D.TopLeft)
                    {
                        axisBeg = corners.TopFrontLeft;
                        axisEnd = corners.TopBackLeft;
                        tickPosX = corners.TopFrontLeft.X;
                        tickPosY = corners.TopFrontLeft.Y;
                        // For Z, the inXY orientation selects the XZ plane with an X-facing
                        // outside direction. The other orientation selects YZ with a Y-facing
                        // outside direction.
                        if (axisZ.m_orientationPlane == AxisOrientationPlane3D.inXY)
                        {
                            plane = Plane3D.XZ;
                            insideTicks = false;
                            outsideDirection = new SharpDX.Vector3(-1f, 0f, 0f);
                        }
                        else
                        {
                            plane = Plane3D.YZ;
                            insideTicks = true;
                            outsideDirection = new SharpDX.Vector3(0f, 1f, 0f);
                        }
                        located = true;
                    }
                    else if (axisZ.m_location == AxisZLocation3D.TopRight)
                    {
                        axisBeg = corners.TopFrontRight;
                        axisEnd = corners.TopBackRight;
                        tickPosX = corners.TopFrontRight.X;
                        tickPosY = corners.TopFrontRight.Y;
                        // At the top right, XZ gives outside +X with inside ticks, and YZ gives
                        // outside +Y with inside ticks.
                        if (axisZ.m_orientationPlane == AxisOrientationPlane3D.inXY)
                        {
                            plane = Plane3D.XZ;
                            insideTicks = true;
                            outsideDirection = new SharpDX.Vector3(1f, 0f, 0f);
                        }
                        else
                        {
                            plane = Plane3D.YZ;
                            insideTicks = true;
                            outsideDirection = new SharpDX.Vector3(0f, 1f, 0f);
                        }
                        located = true;
                    }
                    else if (axisZ.m_location == AxisZLocation3D.BottomLeft)
                    {
                        axisBeg = corners.BottomFrontLeft;
                        axisEnd = corners.BottomBackLeft;
                        tickPosX = corners.BottomFrontLeft.X;
                        tickPosY = corners.BottomFrontLeft.Y;
                        // At the bottom left, outside is -X in XZ and -Y in YZ. Ticks point
                        // outside in both.
                        if (axisZ.m_orientationPlane == AxisOrientationPlane3D.inXY)
                        {
                            plane = Plane3D.XZ;
                            insideTicks = false;
                            outsideDirection = new SharpDX.Vector3(-1f, 0f, 0f);
                        }
                        else
                        {
                            plane = Plane3D.YZ;
                            insideTicks = false;
                            outsideDirection = new SharpDX.Vector3(0f, -1f, 0f);
                        }
                        located = true;
                    }
                    else if (axisZ.m_location == AxisZLocation3D.BottomRight)
                    {
                        axisBeg = corners.BottomFrontRight;
                        axisEnd = corners.BottomBackRight;
                        tickPosX = corners.BottomFrontRight.X;
                        tickPosY = corners.BottomFrontRight.Y;
                        // At the bottom right, XZ gives outside +X with inside ticks, while YZ
                        // gives outside -Y with outside ticks.
                        if (axisZ.m_orientationPlane == AxisOrientationPlane3D.inXY)
                        {
                            plane = Plane3D.XZ;
                            insideTicks = true;
                            outsideDirection = new SharpDX.Vector3(1f, 0f, 0f);
                        }
                        else
                        {
                            plane = Plane3D.YZ;
                            insideTicks = false;
                            outsideDirection = new SharpDX.Vector3(0f, -1f, 0f);
                        }
                        located = true;
                    }
                }

                // If no location matched, tickStart, the tick offsets and the title and units
                // offsets all stay zero, and the plane stays XY.
                if (located)
                {
                    // When the axis alignment equals the side the ticks point to, ticks start a
                    // full axis thickness back; AtCorner starts them half a thickness back;
                    // otherwise they start at 0. With a thickness of 4, that gives -4, -2 and 0.
                    AxisAlignment3D tickSide = insideTicks ? AxisAlignment3D.Inside : AxisAlignment3D.Outside;
                    if (axis.m_alignment == tickSide)
                    {
                        tickStart = -axisThickness;
                    }
                    else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                    {
                        tickStart = -axisThickness / 2f;
                    }

                    // Tick offsets are computed by the inside or outside variant to match the
                    // chosen tick side.
                    if (insideTicks)
                    {
                        ComputeTickOffsetsInside(axis, out majorTickOffset, out minorTickOffset, AxisAlignment3D.Inside);
                    }
                    else
                    {
                        ComputeTickOffsetsOutside(axis, out majorTickOffset, out minorTickOffset, AxisAlignment3D.Outside);
                    }

                    // The offset is the signed distance along outsideDirection. For a title
                    // distance of 20 with outside (0,-1,0), an Outside* alignment gives (0,-20,0),
                    // and an inside alignment gives (0,20,0).
                    titleOffset = (isTitleOutside ? titleDistance : -titleDistance) * outsideDirection;
                    unitsOffset = (isUnitsOutside ? unitsDistance : -unitsDistance) * outsideDirection;
                }

                // Both endpoints go through AlignToPixel with 0.25 before any geometry is derived
                // from them. The tick vertices later use 0.5.
                axisBeg = m_renderView.AlignToPixel(axisBeg, 0.25f);
                axisEnd = m_renderView.AlignToPixel(axisEnd, 0.25f);
                // This call returns every point the rest of the rebuild needs. That includes the
                // inner and outer line edges, the four corners of each nib quad, template tick
                // segments that are offset per tick value, and the corners of the label box.
                CalculateAxisGeometry(axis, axisBeg, axisEnd, plane,
                    axisThickness, tickStart, majorTickLength, majorTickOffset, minorTickLength, minorTickOffset,
                    out SharpDX.Vector3 lineBeg,
                    out SharpDX.Vector3 lineEnd,
                    out SharpDX.Vector3 lineBegOuter,
                    out SharpDX.Vector3 lineEndOuter,
                    out SharpDX.Vector3 minimumNib0,
                    out SharpDX.Vector3 minimumNib1,
                    out SharpDX.Vector3 minimumNib2,
                    out SharpDX.Vector3 minimumNib3,
                    out SharpDX.Vector3 maximumNib0,
                    out SharpDX.Vector3 maximumNib1,
                    out SharpDX.Vector3 maximumNib2,
                    out SharpDX.Vector3 maximumNib3,
                    out SharpDX.Vector3 majorTickBeg,
                    out SharpDX.Vector3 majorTickEnd,
                    out SharpDX.Vector3 minorTickBeg,
                    out SharpDX.Vector3 minorTickEnd,
                    out SharpDX.Vector3 labelsBoxMin,
                    out SharpDX.Vector3 labelsBoxMax);

                // The axis line quad is written into the new line buffer, with the camera eye
                // direction supplied.
                m_rd.UpdateAxisLine(ref axisLineBuffer, ref vertexIndex, ref lineBeg, ref lineEnd, ref lineBegOuter, ref lineEndOuter,
                    ref m_renderView.m_camera.m_eyeDirection, lineVisible);

                // Used for mouse picks
                axis.m_axisBounds = new SharpDX.BoundingBox(lineBeg, lineEndOuter);
                // The axis box spans lineBeg to lineEndOuter, and the labels box spans the two
                // label corners. Each bounding box is built from two opposite points.
                axis.m_labelsBounds = new SharpDX.BoundingBox(labelsBoxMin, labelsBoxMax);

                // Nib quads and nib bounds are only rebuilt when mouse scaling is allowed.
                // Otherwise the nib buffers stay as CreateAxisBuffers made them, and the earlier
                // bounds remain on the axis.
                if (axis.m_bAllowMouseScaling)
                {
                    vertexIndex = 0;
                    m_rd.UpdateQuad(ref minimumNibBuffer, ref vertexIndex, ref minimumNib0, ref minimumNib1, ref minimumNib2, ref minimumNib3, ref m_renderView.m_camera.m_eyeDirection, lineVisible);

                    // When the axis is reversed, the bounds fields are swapped relative to the
                    // quads: m_minimumNibBounds takes the maximumNib corners 0 and 2, and
                    // m_maximumNibBounds takes the minimumNib ones.
                    if (axis.m_bReversed)
                    {
                        axis.m_minimumNibBounds = new SharpDX.BoundingBox(maximumNib0, maximumNib2);
                        axis.m_maximumNibBounds = new SharpDX.BoundingBox(minimumNib0, minimumNib2);
                    }
                    else
                    {
                        axis.m_minimumNibBounds = new SharpDX.BoundingBox(minimumNib0, minimumNib2);
                        axis.m_maximumNibBounds = new SharpDX.BoundingBox(maximumNib0, maximumNib2);
                    }

                    vertexIndex = 0;
                    m_rd.UpdateQuad(ref maximumNibBuffer, ref vertexIndex, ref maximumNib0, ref maximumNib1, ref maximumNib2, ref maximumNib3, ref m_renderView.m_camera.m_eyeDirection, lineVisible);
                }

                // The center is half of each view dimension. For a 100×60×40 view it is
                // (50,30,20).
                SharpDX.Vector3 center = new SharpDX.Vector3((float)(m_view3D.m_dimensions.m_dWidth / 2d), (float)(m_view3D.m_dimensions.m_dHeight / 2d), (float)(m_view3D.m_dimensions.m_dDepth / 2d));

                SharpDX.Vector3 planeNormal = new SharpDX.Vector3();
                SharpDX.Vector3 planeDirection = new SharpDX.Vector3();

                // The plane normal follows the orientation plane. planeDirection picks the signs
                // of the edge's two fixed coordinates from the box location; the axis's own
                // coordinate is always 0.
                if (axis is AxisX3D planeAxisX)
                {
                    if (planeAxisX.m_orientationPlane == AxisOrientationPlane3D.inXY)
                    {
                        planeNormal = new SharpDX.Vector3(0f, 0f, 1f);
                    }
                    else
                    {
                        planeNormal = new SharpDX.Vector3(0f, 1f, 0f);
                    }

                    switch (planeAxisX.m_location)
                    {
                        case AxisXLocation3D.BottomBack:
                            planeDirection = new SharpDX.Vector3(0f, -1f, 1f);
                            break;
                        case AxisXLocation3D.BottomFront:
                            planeDirection = new SharpDX.Vector3(0f, -1f, -1f);
                            break;
                        case AxisXLocation3D.TopBack:
                            planeDirection = new SharpDX.Vector3(0f, 1f, 1f);
                            break;
                        case AxisXLocation3D.TopFront:
                            planeDirection = new SharpDX.Vector3(0f, 1f, -1f);
                            break;
                    }
                }
                else if (axis is AxisY3D planeAxisY)
                {
                    if (planeAxisY.m_orientationPlane == AxisOrientationPlane3D.inXY)
                    {
                        planeNormal = new SharpDX.Vector3(0f, 0f, 1f);
                    }
                    else
                    {
                        planeNormal = new SharpDX.Vector3(1f, 0f, 0f);
                    }

                    switch (planeAxisY.m_location)
                    {
                        case AxisYLocation3D.FrontLeft:
                            planeDirection = new SharpDX.Vector3(-1f, 0f, -1f);
                            break;
                        case AxisYLocation3D.BackLeft:
                            planeDirection = new SharpDX.Vector3(-1f, 0f, 1f);
                            break;
                        case AxisYLocation3D.FrontRight:
                            planeDirection = new SharpDX.Vector3(1f, 0f, -1f);
                            break;
                        case AxisYLocation3D.BackRight:
                            planeDirection = new SharpDX.Vector3(1f, 0f, 1f);
                            break;
                    }
                }
                else if (axis is AxisZ3D planeAxisZ)
                {
                    if (planeAxisZ.m_orientationPlane == AxisOrientationPlane3D.inXY)
                    {
                        planeNormal = new SharpDX.Vector3(0f, 1f, 0f);
                    }
                    else
                    {
                        planeNormal = new SharpDX.Vector3(1f, 0f, 0f);
                    }

                    switch (planeAxisZ.m_location)
                    {
                        case AxisZLocation3D.BottomRight:
                            planeDirection = new SharpDX.Vector3(1f, -1f, 0f);
                            break;
                        case AxisZLocation3D.BottomLeft:
                            planeDirection = new SharpDX.Vector3(-1f, -1f, 0f);
                            break;
                        case AxisZLocation3D.TopLeft:
                            planeDirection = new SharpDX.Vector3(-1f, 1f, 0f);
                            break;
                        case AxisZLocation3D.TopRight:
                            planeDirection = new SharpDX.Vector3(1f, 1f, 0f);
                            break;
                    }
                }

                // The two vectors are multiplied component by component to give the plane point.
                // For an X axis at BottomFront with center (50,30,20), the point is (0,-30,-20),
                // and the normal depends on the orientation.
                axis.m_axisPlane = new SharpDX.Plane(planeDirection * center, planeNormal);

                // This is the default label format. CalculateAutoDivisions overwrites it through
                // its out parameter.
                string calculatedFormat = StringTable.Get(71101);
                string numberFormat = axis.m_strLabelsNumberFormat;
                // The projected axis endpoints determine how much screen length the tick spacing
                // and label sizing can use.
                SharpDX.Vector2 lineBegScreen = m_renderView.ProjectToScreen(lineBeg, false);
                SharpDX.Vector2 lineEndScreen = m_renderView.ProjectToScreen(lineEnd, false);
                string timeFormat = axis.m_strLabelsTimeFormat;
                bool isLogarithmic = axis.m_scaleType == ScaleType.Logarithmic;
                RenderFont font = axis.m_labelsFont;
                int[] customTickColors = null;
                SharpDX.Vector3[] customTickVertices = null;
                int majorTickCount = 0;

                // Automatic division spacing is used only for linear axes without custom ticks.
                // Every other case goes to the custom, logarithmic or fixed tick value paths
                // below.
                if (axis.m_bAutoDivSpacing && !isLogarithmic && !axis.m_bCustomTicksEnabled)
                {
                    // A format found by auto division is applied only when auto formatting is on.
                    // It goes to timeFormat for Time axes and to numberFormat for every other
                    // value type.
                    axis.m_majorTickValues = axis.CalculateAutoDivisions(lineBegScreen, lineEndScreen, out calculatedFormat);

                    if (axis.m_bAutoFormatLabels)
                    {
                        if (axis.m_valueType == AxisValueType.Time)
                        {
                            timeFormat = calculatedFormat;
                        }
                        else
                        {
                            numberFormat = calculatedFormat;
                        }
                    }
                }
                else
                {
                    // The longest label is measured and fitted to the label angle and screen span.
                    // Adding 0.5 before the int cast rounds the result, so an extent of 37.6
                    // becomes 38.
                    string longestText = axis.GetLongestLabelText();
                    RectangleRD longestRect = m_measureText.Invoke(longestText, font);
                    SharpDX.Vector2 screenSpan = lineBegScreen - lineEndScreen;

                    axis.m_labelExtent = (int)(LabelGeometry.GetRotatedExtent(longestRect, axis.m_dLabelsAngle, screenSpan) + 0.5);

                    if (axis.m_bCustomTicksEnabled)
                    {
                        // Custom ticks are sorted again only after they change.
                        if (axis.m_bCustomTicksDirty)
                        {
                            axis.SortCustomTicks();
                        }

                        IList<CustomAxisTick> sortedTicks = axis.m_listSortedCustomTicks;
                        int tickCount = sortedTicks.Count;

                        // All three arrays are sized for every custom tick. Values and colors are
                        // then packed with only the visible ticks inside the axis range. For
                        // example, 5 ticks with 2 hidden are resized to 3, while the vertex array
                        // keeps room for 10 vertices.
                        double[] customTickValues = new double[tickCount];
                        int visibleCount = 0;

                        customTickColors = new int[tickCount];
                        customTickVertices = new SharpDX.Vector3[tickCount * 2];
                        for (int i = 0; i < tickCount; i++)
                        {
                            if (sortedTicks[i].m_bVisible)
                            {
                                double tickValue = sortedTicks[i].m_dValue;
                                // The range check is inclusive, so ticks exactly at the minimum or
                                // maximum count.
                                if (axis.m_dMinimum <= tickValue && tickValue <= axis.m_dMaximum)
                                {
                                    customTickColors[visibleCount] = sortedTicks[i].m_color.ToColorInt();
                                    customTickValues[visibleCount++] = tickValue;
                                }
                            }
                        }
                        if (visibleCount != tickCount)
                        {
                            Array.Resize(ref customTickValues, visibleCount);
                            Array.Resize(ref customTickColors, visibleCount);
                        }
                        axis.m_majorTickValues = customTickValues;
                    }
                    else if (isLogarithmic)
                    {
                        // Logarithmic axes take their tick values directly from the axis and skip
                        // the label extent formatting branch.
                        axis.m_majorTickValues = axis.GetLogarithmicTickValues();
                    }
                    else
                    {
                        // Fixed linear ticks receive the projected axis length, truncated to whole
                        // pixels, along with the value range.
                        axis.m_majorTickValues = axis.GetTickValues(axis.m_dMinimum, axis.m_dMaximum, (int)screenSpan.Length());

                        majorTickCount = axis.m_majorTickValues.Length;

                        if (axis.m_bAutoFormatLabels)
                        {
                            // The number of divisions is forced to at least 2 so the step is never
                            // divided by zero. For 6 ticks over 0..100 the step is 100/5 = 20;
                            // with a single tick it becomes 100/1.
                            int divisionCount = 2;
                            if (axis.m_majorTickValues != null)
                                divisionCount = axis.m_majorTickValues.Length;
                            if (divisionCount < 2)
                                divisionCount = 2;    // Fake at least 2 divisions, to keep calculation valid
                            double resolvedStep = 0d;

                            axis.ResolveLabelFormat((axis.m_dMaximum - axis.m_dMinimum) / (divisionCount - 1), ref calculatedFormat, ref resolvedStep, double.NaN);

                            // Both Time and DateTime axes receive the resolved format as
                            // timeFormat.
                            if (axis.m_valueType == AxisValueType.Time || axis.m_valueType == AxisValueType.DateTime)
                            {
                                timeFormat = calculatedFormat;
                            }
                            else
                            {
                                numberFormat = calculatedFormat;
                            }
                        }
                    }
                }

                // The major tick count used for the buffer comes from the tick values whichever
                // path produced them.
                if (axis.m_majorTickValues != null)
                    majorTickCount = axis.m_majorTickValues.Length;

                // A LineList needs two vertices per tick, so the buffer is prepared for twice the
                // tick count.
                m_rd.PrepareLineBuffer(majorTickCount * 2, PrimitiveKind.LineList, ref axis.m_majorTickBuffer);

                int majorVertexIndex = 0;
                RectangleRD labelRect = RectangleRD.Empty;

                // With custom ticks, each tick carries its own color, so the shared major color
                // stays 0.
                int majorTickColor = 0;
                if (!axis.m_bCustomTicksEnabled && axis.m_majorTickStyle != null)
                {
                    majorTickColor = axis.m_majorTickStyle.m_color.ToColorInt();
                }

                SharpDX.Vector3 vertexA = new SharpDX.Vector3();
                SharpDX.Vector3 vertexB = new SharpDX.Vector3();

                // The label side and gap offset are worked out once, from the first tick that is
                // drawn, and then reused for every later label.
                bool labelAtFirstVertex = true;
                bool labelDirectionResolved = false;
                SharpDX.Vector3 labelGapOffset = new SharpDX.Vector3();

                // labelCount counts every tick value, including values outside the range that the
                // loop skips.
                int labelCount = axis.m_majorTickValues.Length;

                // The label angle is converted from degrees to radians, so 90 becomes π/2.
                float labelAngleRad = (float)(axis.m_dLabelsAngle / 180d * Math.PI);

                // The viewport and label view matrix are applied before the loop projects tick and
                // label positions.
                if (0 < labelCount)
                {
                    m_rd.SetViewport(m_view3D.m_viewport);
                    m_view3D.UpdateMatrices();
                    m_rd.SetViewMatrix(m_view3D.m_camera.m_labelViewMatrix);
                }

                int customTickIndex = 0;
                for (int tickIndex = 0; tickIndex < labelCount; tickIndex++)
                {
                    double tickValue = axis.m_majorTickValues[tickIndex];
                    // Out-of-range values add no vertices and no label, so the buffer may end up
                    // with fewer vertices than prepared.
                    if (axis.m_dMinimum <= tickValue && tickValue <= axis.m_dMaximum)
                    {
                        // Only the axis's own coordinate changes per tick. The other two keep the
                        // edge values set during placement.
                        float coordinate = axis.ValueToCoordinate(tickValue, axisLength);

                        if (axis.m_dimension == AxisDimension3D.X)
                        {
                            tickPosX = coordinate;
                        }
                        else if (axis.m_dimension == AxisDimension3D.Y)
                        {
                            tickPosY = coordinate;
                        }
                        else if (axis.m_dimension == AxisDimension3D.Z)
                        {
                            tickPosZ = coordinate;
                        }

                        if (axis.m_bCustomTicksEnabled)
                        {
                            IList<CustomAxisTick> customTicks = axis.m_listSortedCustomTicks;
                            int tc = customTicks.Count;

                            // If the sorted list is empty, it is sorted again (when dirty) and
                            // re-read before matching.
                            if (customTicks == null || tc < 1)
                            {
                                if (axis.m_bCustomTicksDirty)
                                {
                                    axis.SortCustomTicks();
                                }
                                customTicks = axis.m_listSortedCustomTicks;
                                tc = customTicks.Count;
                            }

                            CustomAxisTick customTick = null;
                            // Custom ticks are matched to tick values in order, skipping hidden or
                            // out-of-range ones, as the tick values were packed.
                            while (customTickIndex < tc && (!customTicks[customTickIndex].m_bVisible
                                || customTicks[customTickIndex].m_dValue < axis.m_dMinimum || customTicks[customTickIndex].m_dValue > axis.m_dMaximum))
                            {
                                customTickIndex++;
                            }
                            // Once the custom ticks run out, customTick stays null, and the else
                            // branch places vertices without drawing a line.
                            if (customTickIndex < tc)
                            {
                                customTick = customTicks[customTickIndex++];
                            }

                            // Default, Tick and Grid styles draw a line shortened by
                            // majorTickLength minus the tick's own length. With a major length of
                            // 8 and a custom length of 5, an X axis tick's start Y moves by +3,
                            // and a Z axis tick's end X moves by -3.
                            if (customTick != null
                                && (customTick.m_style == CustomTickStyle.Default || customTick.m_style == CustomTickStyle.Tick || customTick.m_style == CustomTickStyle.Grid))
                            {
                                if (axis.m_dimension == AxisDimension3D.X)
                                {
                                    vertexA = m_renderView.AlignToPixel(new SharpDX.Vector3(majorTickBeg.X + tickPosX, majorTickBeg.Y + tickPosY + majorTickLength - customTick.m_iLength, majorTickBeg.Z + tickPosZ), 0.5f);
                                    vertexB = m_renderView.AlignToPixel(new SharpDX.Vector3(majorTickEnd.X + tickPosX, majorTickEnd.Y + tickPosY, majorTickEnd.Z + tickPosZ), 0.5f);
                                }
                                else if (axis.m_dimension == AxisDimension3D.Y)
                                {
                                    vertexA = m_renderView.AlignToPixel(new SharpDX.Vector3(majorTickBeg.X + tickPosX + majorTickLength - customTick.m_iLength, majorTickBeg.Y + tickPosY, majorTickBeg.Z + tickPosZ), 0.5f);
                                    vertexB = m_renderView.AlignToPixel(new SharpDX.Vector3(majorTickEnd.X + tickPosX, majorTickEnd.Y + tickPosY, majorTickEnd.Z + tickPosZ), 0.5f);
                                }
                                else
                                {
                                    vertexA = m_renderView.AlignToPixel(new SharpDX.Vector3(majorTickBeg.X + tickPosX, majorTickBeg.Y + tickPosY, majorTickBeg.Z + tickPosZ), 0.5f);
                                    vertexB = m_renderView.AlignToPixel(new SharpDX.Vector3(majorTickEnd.X + tickPosX - majorTickLength + customTick.m_iLength, majorTickEnd.Y + tickPosY, majorTickEnd.Z + tickPosZ), 0.5f);
                                }

                                // Each vertex is stored in customTickVertices at the same index it
                                // gets in the buffer. The recolor step below needs this pairing.
                                customTickVertices[majorVertexIndex] = vertexA;
                                m_rd.AddLineVertex(ref axis.m_majorTickBuffer, ref majorVertexIndex, ref vertexA, customTick.m_color.ToColorInt());

                                customTickVertices[majorVertexIndex] = vertexB;
                                m_rd.AddLineVertex(ref axis.m_majorTickBuffer, ref majorVertexIndex, ref vertexB, customTick.m_color.ToColorInt());
                            }
                            else
                            {
                                // Other styles only compute positions, so labels can still be
                                // placed; no line vertices are added.
                                vertexA = m_renderView.AlignToPixel(new SharpDX.Vector3(majorTickBeg.X + tickPosX, majorTickBeg.Y + tickPosY, majorTickBeg.Z + tickPosZ), 0.5f);
                                vertexB = m_renderView.AlignToPixel(new SharpDX.Vector3(majorTickEnd.X + tickPosX, majorTickEnd.Y + tickPosY, majorTickEnd.Z + tickPosZ), 0.5f);
                            }
                        }
                        else
                        {
                            // Standard ticks all use the shared major color from the tick style.
                            vertexA = m_renderView.AlignToPixel(new SharpDX.Vector3(majorTickBeg.X + tickPosX, majorTickBeg.Y + tickPosY, majorTickBeg.Z + tickPosZ), 0.5f);
                            vertexB = m_renderView.AlignToPixel(new SharpDX.Vector3(majorTickEnd.X + tickPosX, majorTickEnd.Y + tickPosY, majorTickEnd.Z + tickPosZ), 0.5f);
                            m_rd.AddLineVertex(ref axis.m_majorTickBuffer, ref majorVertexIndex, ref vertexA, majorTickColor);
                            m_rd.AddLineVertex(ref axis.m_majorTickBuffer, ref majorVertexIndex, ref vertexB, majorTickColor);
                        }

                        if (axis.m_bLabelsVisible)
                        {
                            if (!labelDirectionResolved)
                            {
                                SharpDX.Vector3 labelDirection;
                                // The label goes at the tick end that lies farther from axisBeg.
                                // The direction runs from the other end toward it and is
                                // normalized, then scaled by m_dLabelTickGap; a gap of 4 along
                                // (0,-1,0) gives an offset of (0,-4,0).
                                labelAtFirstVertex = SharpDX.Vector3.DistanceSquared(axisBeg, vertexA) > SharpDX.Vector3.DistanceSquared(axisBeg, vertexB);
                                labelDirectionResolved = true;
                                if (labelAtFirstVertex)
                                {
                                    labelDirection = vertexA - vertexB;
                                }
                                else
                                {
                                    labelDirection = vertexB - vertexA;
                                }

                                labelDirection.Normalize();
                                labelGapOffset = (float)axis.m_dLabelTickGap * labelDirection;
                            }

                            SharpDX.Vector3 labelPosition;
                            PointFloat oppositeScreen;
                            // The label's world position is offset from its chosen end. The screen
                            // position of the opposite end is passed to GetLabelAnchor together
                            // with the text size and angle.
                            if (labelAtFirstVertex)
                            {
                                labelPosition = vertexA + labelGapOffset;
                                oppositeScreen = RenderHelper.ToPointFloat(m_renderView.ProjectToScreen(vertexB, false));
                            }
                            else
                            {
                                labelPosition = vertexB + labelGapOffset;
                                oppositeScreen = RenderHelper.ToPointFloat(m_renderView.ProjectToScreen(vertexA, false));
                            }

                            SharpDX.Vector2 labelScreen = m_renderView.ProjectToScreen(labelPosition, false);

                            // The time and number formats resolved above are both passed, and
                            // FormatLabel chooses between them.
                            string labelText = axis.FormatLabel(tickValue, timeFormat, numberFormat, out _);

                            PointFloat labelScreenPoint = new PointFloat(labelScreen.X, labelScreen.Y);
                            RectangleRD textRect = m_measureText.Invoke(labelText, font);
                            PointFloat labelAnchor = GetLabelAnchor(labelScreenPoint, oppositeScreen, textRect, labelAngleRad);

                            // labelRect is passed by reference to every tick label built in this
                            // loop.
                            axis.m_tickLabels.Add(
                                new LabelRenderItem(axis, null, labelText, labelAnchor, font,
                                    axis.m_labelsColor, LabelHighlight.None, LabelHighlight.None, axis.m_dLabelsAngle, ref labelRect)
                            );
                        }
                    }
                }

                // The same viewport and label view matrix are applied again once the loop
                // finishes.
                if (0 < labelCount)
                {
                    m_rd.SetViewport(m_view3D.m_viewport);
                    m_view3D.UpdateMatrices();
                    m_rd.SetViewMatrix(m_view3D.m_camera.m_labelViewMatrix);
                }

                // When the device reports FeatureNumberViewPie3D, the major tick buffer is
                // replaced by one built from the recorded custom vertices. Each tick's color fills
                // both of its vertices, at i*2 and i*2+1.
                if (axis.m_bCustomTicksEnabled && m_rd.GetFeatureNumber() == FeatureNumberViewPie3D)
                {
                    // Recolor since custom ticks can be variously colored
                    ColorRD[] vertexColors = new ColorRD[customTickVertices.Length];
                    for (int i = 0; i < customTickColors.Length; i++)
                    {
                        vertexColors[i * 2] = (ColorRD)customTickColors[i];
                        vertexColors[i * 2 + 1] = (ColorRD)customTickColors[i];
                    }

                    RenderBuffer customTickBuffer = m_rd.CreateLineBuffer(customTickVertices, true, 1f, DepthTest.LessEqual, BlendType.Alpha, 1,
                        ShaderKind.Lines, vertexColors, BufferUsage.Dynamic);
                    // The old major tick buffer is released before its field is replaced.
                    RenderHelper.Release(axis.m_majorTickBuffer);
                    axis.m_majorTickBuffer = customTickBuffer;
                }

                // Minor ticks are rebuilt only when their style is visible and custom ticks are
                // off. The same test decides whether they are drawn further down.
                if (axis.m_minorTickStyle != null && axis.m_minorTickStyle.m_bVisible && !axis.m_bCustomTicksEnabled)
                {
                    // Minor values come from the major values and the axis, and then pass the same
                    // range check as major ticks.
                    axis.m_minorTickValues = GetMinorTickValues(axis.m_majorTickValues, axis);

                    int minorTickCount = axis.m_minorTickValues.Length;

                    m_rd.PrepareLineBuffer(minorTickCount * 2, PrimitiveKind.LineList, ref axis.m_minorTickBuffer);

                    int minorVertexIndex = 0;
                    int minorTickColor = axis.m_minorTickStyle.m_color.ToColorInt();
                    for (int minorIndex = 0; minorIndex < minorTickCount; minorIndex++)
                    {
                        double minorValue = axis.m_minorTickValues[minorIndex];
                        if (axis.m_dMinimum <= minorValue && minorValue <= axis.m_dMaximum)
                        {
                            float coordinate = axis.ValueToCoordinate(minorValue, axisLength);

                            if (axis.m_dimension == AxisDimension3D.X)
                            {
                                tickPosX = coordinate;
                            }
                            else if (axis.m_dimension == AxisDimension3D.Y)
                            {
                                tickPosY = coordinate;
                            }
                            else if (axis.m_dimension == AxisDimension3D.Z)
                            {
                                tickPosZ = coordinate;
                            }

                            vertexA = m_renderView.AlignToPixel(new SharpDX.Vector3(minorTickBeg.X + tickPosX, minorTickBeg.Y + tickPosY, minorTickBeg.Z + tickPosZ), 0.5f);
                            vertexB = m_renderView.AlignToPixel(new SharpDX.Vector3(minorTickEnd.X + tickPosX, minorTickEnd.Y + tickPosY, minorTickEnd.Z + tickPosZ), 0.5f);
                            m_rd.AddLineVertex(ref axis.m_minorTickBuffer, ref minorVertexIndex, ref vertexA, minorTickColor);
                            m_rd.AddLineVertex(ref axis.m_minorTickBuffer, ref minorVertexIndex, ref vertexB, minorTickColor);
                        }
                    }
                }

                // The title is laid out along the axis, shifted by titleOffset, and both ends are
                // projected to get its screen slope.
                if (axis.m_title != null && axis.m_title.m_bVisible)
                {
                    SharpDX.Vector3 titleBeg = axisBeg + titleOffset;
                    SharpDX.Vector3 titleEnd = axisEnd + titleOffset;
                    SharpDX.Vector2 titleBegScreen = m_renderView.ProjectToScreen(titleBeg, false);
                    SharpDX.Vector2 titleEndScreen = m_renderView.ProjectToScreen(titleEnd, false);
                    // GetAngle's radians are converted to degrees and negated, then the title's
                    // own angle is added. For example, an angle of π/4 with m_dAngle of 0 gives
                    // -45.
                    double titleAngle = -180d * MathRoutines.GetAngle(new PointFloat(titleBegScreen.X, titleBegScreen.Y), new PointFloat(titleEndScreen.X, titleEndScreen.Y)) / Math.PI + axis.m_title.m_dAngle;

                    // Unless upside-down titles are allowed, the angle is folded into the upright
                    // range. For example, -120 becomes 240 and then 60, while -30 becomes 330 and
                    // stays there.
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

                    SharpDX.Vector3 titlePosition;
                    // Beginning and End alignments, inside or outside, anchor the title at the
                    // offset start or end. Any other alignment centers it.
                    if (axis.m_title.m_alignment == AxisTitleAlignment3D.InsideBeginning || axis.m_title.m_alignment == AxisTitleAlignment3D.OutsideBeginning)
                    {
                        titlePosition = titleBeg;
                    }
                    else if (axis.m_title.m_alignment == AxisTitleAlignment3D.InsideEnd || axis.m_title.m_alignment == AxisTitleAlignment3D.OutsideEnd)
                    {
                        titlePosition = titleEnd;
                    }
                    else
                    {
                        titlePosition = (titleBeg + titleEnd) / 2f;
                    }

                    // The text size is measured only while it is Empty. After that the cached
                    // rectangle is reused until something resets it.
                    if (axis.m_title.m_textRect == RectangleRD.Empty)
                    {
                        axis.m_title.m_textRect = m_measureText.Invoke(axis.m_title.m_strTitleText, axis.m_title.m_font);
                    }

                    SharpDX.Vector2 titlePositionScreen = m_renderView.ProjectToScreen(titlePosition, false);
                    PointFloat anchor = new PointFloat(titlePositionScreen.X, titlePositionScreen.Y);

                    axis.m_titleLabel = new LabelRenderItem(axis.m_title, axis.m_title, axis.m_title.m_strTitleText, anchor, axis.m_title.m_font, axis.m_title.m_color,
                        LabelHighlight.None, LabelHighlight.None, titleAngle, ref axis.m_title.m_textRect);
                    axis.m_title.m_renderedAngle = titleAngle;
                    // The screen rectangle is centered on the anchor. An anchor of (200,300) with
                    // 80×20 text gives (160,290,80,20).
                    axis.m_title.m_screenRect.X = (int)(anchor.X - axis.m_title.m_textRect.Width / 2f);
                    axis.m_title.m_screenRect.Y = (int)(anchor.Y - axis.m_title.m_textRect.Height / 2f);
                    axis.m_title.m_screenRect.Width = (int)axis.m_title.m_textRect.Width;
                    axis.m_title.m_screenRect.Height = (int)axis.m_title.m_textRect.Height;

                    // A new shadow list is built from the fresh title label on every rebuild.
                    axis.m_titleShadowLabels = new List<LabelRenderItem>();
                    axis.m_titleShadowLabels.AddRange(axis.m_title.m_shadow.CreateShadowLabels(axis.m_titleLabel));
                }

                // The units label is placed like the title, but its angle is always folded
                // upright, with no upside-down option.
                if (axis.m_units != null && axis.m_units.m_bVisible)
                {
                    SharpDX.Vector3 unitsBeg = axisBeg + unitsOffset;
                    SharpDX.Vector3 unitsEnd = axisEnd + unitsOffset;
                    SharpDX.Vector2 unitsBegScreen = m_renderView.ProjectToScreen(unitsBeg, false);
                    SharpDX.Vector2 unitsEndScreen = m_renderView.ProjectToScreen(unitsEnd, false);
                    double unitsAngle = -180d * MathRoutines.GetAngle(new PointFloat(unitsBegScreen.X, unitsBegScreen.Y), new PointFloat(unitsEndScreen.X, unitsEndScreen.Y)) / Math.PI + axis.m_units.m_dAngle;

                    if (unitsAngle < 0d)
                    {
                        unitsAngle += 360d;
                    }

                    if (unitsAngle > 90d && unitsAngle < 270d)
                    {
                        unitsAngle -= 180d;
                    }

                    SharpDX.Vector3 unitsPosition;
                    if (axis.m_units.m_alignment == AxisTitleAlignment3D.InsideBeginning || axis.m_units.m_alignment == AxisTitleAlignment3D.OutsideBeginning)
                    {
                        unitsPosition = unitsBeg;
                    }
                    else if (axis.m_units.m_alignment == AxisTitleAlignment3D.InsideEnd || axis.m_units.m_alignment == AxisTitleAlignment3D.OutsideEnd)
                    {
                        unitsPosition = unitsEnd;
                    }
                    else
                    {
                        unitsPosition = (unitsBeg + unitsEnd) / 2f;
                    }

                    // As with the title, the units text is measured only while its cached
                    // rectangle is Empty.
                    if (axis.m_units.m_textRect == RectangleRD.Empty)
                    {
                        axis.m_units.m_textRect = m_measureText.Invoke(axis.m_units.m_strTitleText, axis.m_units.m_font);
                    }

                    SharpDX.Vector2 unitsPositionScreen = m_renderView.ProjectToScreen(unitsPosition, false);
                    PointFloat anchor = new PointFloat(unitsPositionScreen.X, unitsPositionScreen.Y);

                    axis.m_unitsLabel = new LabelRenderItem(axis.m_units, axis.m_units, axis.m_units.m_strTitleText, anchor, axis.m_units.m_font, axis.m_units.m_color,
                        LabelHighlight.None, LabelHighlight.None, unitsAngle, ref axis.m_units.m_textRect);

                    axis.m_unitsShadowLabels = new List<LabelRenderItem>();
                    axis.m_unitsShadowLabels.AddRange(axis.m_units.m_shadow.CreateShadowLabels(axis.m_unitsLabel));
                }

                // The dirty flag is cleared once everything is rebuilt, so the next call skips the
                // rebuild unless another trigger applies.
                axis.m_bDirty = false;

                // The old buffers are released before the new ones replace them on the axis.
                RenderBuffer.SafeRelease(axis.m_axisLineBuffer);
                RenderBuffer.SafeRelease(axis.m_minimumNibBuffer);
                RenderBuffer.SafeRelease(axis.m_maximumNibBuffer);

                axis.m_axisLineBuffer = axisLineBuffer;
                axis.m_minimumNibBuffer = minimumNibBuffer;
                axis.m_maximumNibBuffer = maximumNibBuffer;

                if (axis.m_title != null)
                {
                    axis.m_title.m_bNeedsUpdate = false;
                }
            }

            // The title color is set on every call, outside the rebuild, so a hover highlight
            // appears or clears without a rebuild.
            if (axis != null && axis.m_title != null && axis.m_titleLabel != null)
            {
                if (axis.m_title.m_mouseHighlight != Highlight.None && m_view3D.m_mouseState.m_hoverObject == axis.m_title)
                {
                    axis.m_titleLabel.m_color = GetHighlightColor(axis.m_title);
                }
                else
                {
                    axis.m_titleLabel.m_color = axis.m_title.m_color;
                }
            }

            // The axis geometry is drawn with the depth and stencil tests set to Always and with
            // One/One color blending. It therefore draws over the scene and adds to it.
            m_rd.EnableBlending(true);
            m_rd.SetRenderState<CompareFunction>(RenderStateKind.DepthFunc, CompareFunction.Always);
            m_rd.SetRenderState<CompareFunction>(RenderStateKind.StencilFunc, CompareFunction.Always);
            m_rd.SetRenderState<BlendFactor>(RenderStateKind.SourceBlend, BlendFactor.One);
            m_rd.SetRenderState<BlendFactor>(RenderStateKind.DestinationBlend, BlendFactor.One);
            m_rd.SetRenderState<BlendFactor>(RenderStateKind.SourceBlendAlpha, BlendFactor.Zero);
            m_rd.SetRenderState<BlendFactor>(RenderStateKind.DestinationBlendAlpha, BlendFactor.Zero);
            // Overlay mode is off while the axis buffers are drawn and is turned back on at the
            // end.
            SetOverlayMode(false);

            // These buffers come from this rebuild or from an earlier one.
            m_rd.DrawBuffer(axis.m_axisLineBuffer);
            if (axis.m_bAllowMouseScaling)
            {
                m_rd.DrawBuffer(axis.m_minimumNibBuffer);
                m_rd.DrawBuffer(axis.m_maximumNibBuffer);
            }
            if (axis.m_minorTickStyle != null && axis.m_minorTickStyle.m_bVisible && !axis.m_bCustomTicksEnabled)
            {
                m_rd.DrawBuffer(axis.m_minorTickBuffer);
            }
            if (axis.m_majorTickStyle != null && axis.m_majorTickStyle.m_bVisible)
            {
                m_rd.DrawBuffer(axis.m_majorTickBuffer);
            }
            // Standard source-alpha blending is switched on for the label backgrounds.
            m_rd.SetRenderState<BlendFactor>(RenderStateKind.SourceBlend, BlendFactor.SourceAlpha);
            m_rd.SetRenderState<BlendFactor>(RenderStateKind.DestinationBlend, BlendFactor.InverseSourceAlpha);
            m_rd.SetRenderState<BlendFactor>(RenderStateKind.SourceBlendAlpha, BlendFactor.InverseSourceAlpha);
            m_rd.SetRenderState<BlendFactor>(RenderStateKind.DestinationBlendAlpha, BlendFactor.InverseSourceAlpha);

            // BeginLabelBackgrounds runs at most once, even when both a title and units are
            // present.
            bool labelRenderStart = false;
            if (axis.m_titleLabel != null && axis.m_title != null)
            {
                m_rd.BeginLabelBackgrounds();
                labelRenderStart = true;

                // The background rectangle is centered on the label position and sized from the
                // measured text.
                RectangleRD titleRect = new RectangleRD(axis.m_titleLabel.m_position.X - axis.m_title.m_textRect.Width / 2f,
                    axis.m_titleLabel.m_position.Y - axis.m_title.m_textRect.Height / 2f,
                    axis.m_title.m_textRect.Width,
                    axis.m_title.m_textRect.Height);
                RenderBackgroundAndBorder(titleRect, new PointFloat(0.5f, 0.5f), axis.m_title.m_fill, false, RectangleRD.Empty, axis.m_titleLabel.m_backColor, axis.m_title.m_border.m_style,
                    (float)axis.m_title.m_border.m_dWidth, axis.m_title.m_border.m_lightColor, axis.m_title.m_border.m_darkColor, false);
            }
            if (axis.m_unitsLabel != null && axis.m_units != null)
            {
                if (!labelRenderStart)
                {
                    m_rd.BeginLabelBackgrounds();
                }
                labelRenderStart = true;
                RectangleRD unitsRect = new RectangleRD(axis.m_unitsLabel.m_position.X - axis.m_units.m_textRect.Width / 2f,
                    axis.m_unitsLabel.m_position.Y - axis.m_units.m_textRect.Height / 2f,
                    axis.m_units.m_textRect.Width,
                    axis.m_units.m_textRect.Height);
                RenderBackgroundAndBorder(unitsRect, new PointFloat(0.5f, 0.5f), axis.m_units.m_fill, false, RectangleRD.Empty, axis.m_unitsLabel.m_backColor, axis.m_units.m_border.m_style,
                    (float)axis.m_units.m_border.m_dWidth, axis.m_units.m_border.m_lightColor, axis.m_units.m_border.m_darkColor, false);
            }

            // After the backgrounds are painted, the camera matrices are set again, culling is
            // turned off and scissoring is enabled.
            if (labelRenderStart)
            {
                m_rd.SetShaderMatrix(ShaderMatrix.View, m_view3D.m_camera.m_viewMatrix);
                m_rd.SetShaderMatrix(ShaderMatrix.Projection, m_view3D.m_camera.m_projectionMatrix);
                m_rd.SetRenderState<CullModeKind>(RenderStateKind.CullMode, CullModeKind.None);
                m_rd.SetRenderState(RenderStateKind.ScissorEnable, true);
            }
            SetOverlayMode(true);

            // The outputs are the axis's own cached objects, not copies. A later rebuild clears or
            // replaces them.
            tickLabels = axis.m_tickLabels;
            titleLabel = axis.m_titleLabel;
            unitsLabel = axis.m_unitsLabel;
            titleShadowLabels = axis.m_titleShadowLabels;
            unitsShadowLabels = axis.m_unitsShadowLabels;
        }
    }
}
