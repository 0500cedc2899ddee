// Out of the build: first-commit method bodies of LanneRen.Axis3DDrawing.cs replaced by 016's (method-level join), kept verbatim.
// Each is a rewrite on members declared nowhere; the built method of the same name takes 016's body.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Markup;
using ElvaRo.RenderingDefinitions;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using Microsoft.Win32;
using DXGI = SharpDX.DXGI;
using System.IO.Compression;
using System.Windows.Automation.Peers;
using BoundingBox = SharpDX.BoundingBox;
using Plane = SharpDX.Plane;
using Vector2 = SharpDX.Vector2;
using Vector3 = SharpDX.Vector3;

namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LightningChart
	{
			// MakeMinorAndMajorCells (first commit)
        private void MakeMinorAndMajorCells(Axes.Axis3DBase axis, out List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> labels, out global::ElvaRo.RenderingDefinitions.BatchTextDrawItem unitsText, out List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> unitsShadows, out global::ElvaRo.RenderingDefinitions.BatchTextDrawItem titleText, out List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> titleShadows)
        {
            // Every out value is assigned first so that each early return below leaves them
            // defined.
            labels = null;
            unitsText = null;
            unitsShadows = null;
            titleText = null;
            titleShadows = null;

            // Without a view, nothing is built or drawn and every output stays null.
            if (m_view3D == null)
            {
                HandleChartMessage(MessageSeverity.Debug, MessageType.NullReference, m_view3D, tastd.anfys(45116), null, false, null);
                return;
            }

            if (axis != null)
            {
                axis.SetSubNodeOwners(m_view3D);
            }

            // With no amwxz, nothing is rebuilt or drawn. The title and units texts cached on the
            // axis by the last build are returned, and labels stays null.
            if (m_activeView3D == null)
            {
                labels = null;

                unitsText = axis.anevj;
                unitsShadows = axis.anevl;
                titleText = axis.anevi;
                titleShadows = axis.anevk;

                return;
            }

            // The cells are rebuilt when anbiq is set, when no anevc cell exists yet, or when the
            // title's amzbs flag is set. Otherwise they are rebuilt only for a user-interactive
            // axis in Blink mode, because the highlight colors are baked into the cells that angbf
            // creates, so a blinking axis must be rebuilt on every call.
            bool labelsChecker = true;
            if (!axis.m_bIsDrawDataDirty && axis.anevc != null && (axis.m_title == null || !axis.m_title.m_bRefreshDraw))
            {
                labelsChecker = axis.m_bUserInteraction && axis.m_mouseHighlight == Highlight.Blink;
            }

            if (labelsChecker)
            {
                // Generate new cells
                taspv box = m_activeView3D.GetViewBoundBox();

                // The cached texts are cleared before rebuilding, because they are reassigned
                // below only when the title or units is visible. A title that has been hidden
                // therefore leaves no stale text behind.
                unitsText = null;
                titleText = null;
                unitsShadows = null;
                titleShadows = null;
                axis.anevi = null;
                axis.anevk = null;
                axis.anevj = null;
                axis.anevl = null;


                global::ElvaRo.RenderingEngine.DrawData minorTickCell = null, majorTickCell = null, gridMinorCell = null;

                // The list is cleared in place. It is the same instance that is returned as
                // labels, so a caller's earlier reference sees the new contents.
                axis.anevf.Clear();

                // The highlight and grid colors both start from the nib color and are changed only
                // by the highlight block.
                int axisColor = axis.m_axisColor.ToArgb();
                int axisMouseHighlightColor = axis.m_axisDragNib.m_color.amvqd();

                int linearGridColor = axis.m_axisDragNib.m_color.amvqd();

                int lineThickness = 6;

                #region Checks for mouse highlight

                if(axis.m_mouseHighlight != Highlight.None)
                {
                    // X and Y highlights are exclusive, and X wins. The Z highlight is checked on
                    // its own. The anexc value of anewa blocks the X and Y overrides, and the
                    // anexd and anexe values block the Z override.
                    bool isXHighlight = axis.anevz == Axes.Axis3DBase.xxwpm.anexa || axis.m_enumMouseActionState == Axes.Axis3DBase.xxwpn.anexd;
                    bool isYHighlight = axis.anevz == Axes.Axis3DBase.xxwpm.anexb || axis.m_enumMouseActionState == Axes.Axis3DBase.xxwpn.anexe;
                    bool isZHighlight = axis.anevz == Axes.Axis3DBase.xxwpm.anewz || axis.m_enumMouseActionState == Axes.Axis3DBase.xxwpn.anexc;

                    // Blink mode uses m_colorBlinkGradient and counts rebuilds in m_iActiveEffectCount. The other modes use the
                    // fixed DefaultColors.amysl.
                    if (axis.m_mouseHighlight == Highlight.Blink)
                    {
                        m_iActiveEffectCount++;
                        // The X match overrides the second color passed to angbf, the Y match
                        // overrides the third, and the Z match overrides the first.
                        if(isXHighlight && axis.m_enumMouseActionState != Axes.Axis3DBase.xxwpn.anexc)
                        {
                            axisMouseHighlightColor = m_colorBlinkGradient.ToArgb();
                        }
                        else if (isYHighlight && axis.m_enumMouseActionState != Axes.Axis3DBase.xxwpn.anexc)
                        {
                            linearGridColor = m_colorBlinkGradient.ToArgb();
                        }

                        if(isZHighlight && axis.m_enumMouseActionState != Axes.Axis3DBase.xxwpn.anexe && axis.m_enumMouseActionState != Axes.Axis3DBase.xxwpn.anexd)
                        {
                            axisColor = m_colorBlinkGradient.ToArgb();
                        }
                    }
                    else
                    {
                        if (isXHighlight && axis.m_enumMouseActionState != Axes.Axis3DBase.xxwpn.anexc)
                        {
                            axisMouseHighlightColor = ExtensionsClass.ToArgb(DefaultColors.SimpleHighlightGradient);
                        }
                        else if (isYHighlight && axis.m_enumMouseActionState != Axes.Axis3DBase.xxwpn.anexc)
                        {
                            linearGridColor = ExtensionsClass.ToArgb(DefaultColors.SimpleHighlightGradient);
                        }

                        if (isZHighlight && axis.m_enumMouseActionState != Axes.Axis3DBase.xxwpn.anexe && axis.m_enumMouseActionState != Axes.Axis3DBase.xxwpn.anexd)
                        {
                            axisColor = ExtensionsClass.ToArgb(DefaultColors.SimpleHighlightGradient);
                        }
                    }
                    
                }

                #endregion

                double totalsize = 0d;

                // The three colors are passed in the order axis, highlight and grid, which is the
                // order the highlight block above overrides them. The three cells returned here
                // are later owned by the axis as anevc, aneva and anevb.
                m_rd.Initialize3DAxisDrawData(axisColor, axisMouseHighlightColor, linearGridColor, lineThickness, axis.m_bReversed, out minorTickCell, out majorTickCell, out gridMinorCell);

                int noofVertices = 0;

                Vector3 activePoint = new Vector3(), perpendicularPointAfter = new Vector3();
                Vector3 titleShift = new Vector3(), unitsShift = new Vector3();

                // This flag is never changed here, so the line and nib fills always receive true.
                bool drawMinorTicks = true;

                // offsetX, offsetY and offsetZ take the two fixed coordinates from the location
                // corner. The coordinate along the axis is overwritten for each tick in the loops
                // below.
                float alignmentOffset = 0, ticksOffsetBelow = 0, ticksOffsetAbove = 0;
                float offsetX = 0;
                float offsetZ = 0;
                float offsetY = 0;

                float axisThickness = (float)axis.m_dAxisThickness;

                float majorTickBelowLine = 0;

                float minorTickBelowLine = 0;

                bool titleOutside = false;
                bool unitsOutside = false;
                float titleOffset = 0f;
                float unitsOffset = 0f;

                // The units alignment and distance are read only when a title object exists.
                // Otherwise unitsShift stays zero.
                if (axis.m_title != null)
                {
                    if(axis.m_title != null)
                    {
                        titleOutside = axis.m_title.Alignment == AxisTitleAlignment3D.OutsideBeginning || axis.m_title.Alignment == AxisTitleAlignment3D.OutsideCenter || axis.m_title.Alignment == AxisTitleAlignment3D.OutsideEnd;
                        titleOffset = (float)axis.m_title.m_dDistanceToAxis;
                    }
                    
                    if (axis.m_units != null)
                    {
                        unitsOutside = axis.m_units.Alignment == AxisTitleAlignment3D.OutsideBeginning || axis.m_units.Alignment == AxisTitleAlignment3D.OutsideCenter || axis.m_units.Alignment == AxisTitleAlignment3D.OutsideEnd;
                        unitsOffset = (float)axis.m_units.m_dDistanceToAxis;
                    }
                        
                }
                
                // A missing tick style leaves that tick length at 0.
                if(axis.m_majorTickStyle != null)
                    majorTickBelowLine = axis.m_majorTickStyle.m_iLineLength;

                if(axis.m_minorTickStyle != null)
                    minorTickBelowLine = axis.m_minorTickStyle.m_iLineLength;

                Plane3D clipPln0 = Plane3D.XY;

                // Actual axis creation starts
                if (axis.m_dimension == AxisDimension3D.X)
                {
                    Axes.AxisX3D xAxis = (Axes.AxisX3D)axis;
                    // totalsize is the extent along the axis: width for X, height for Y and depth
                    // for Z. anewg uses it to map a value to a position.
                    totalsize = m_activeView3D.m_dimensions.m_dWidth;

                    switch (xAxis.m_location)
                    {
                        case AxisXLocation3D.TopFront:
                            {
                                activePoint = box.amzjg;
                                perpendicularPointAfter = box.amzjh;

                                offsetY = box.amzjg.Y;
                                offsetZ = box.amzjg.Z;

                                if (xAxis.m_orientationPlane == PlaneXAxis3D.XY)
                                {
                                    clipPln0 = Plane3D.XY;

                                    // AtCorner always moves the line by half its thickness. With a
                                    // thickness of 4, the matching alignment gives -4, AtCorner
                                    // gives -2, and the other alignment keeps 0.
                                    if (axis.m_alignment == AxisAlignment3D.Inside)
                                        alignmentOffset = -axisThickness;
                                    else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                        alignmentOffset = -axisThickness / 2;

                                    CalculateTickIncrementsWithAxisThickness(axis, out ticksOffsetBelow, out ticksOffsetAbove, AxisAlignment3D.Inside);

                                    if (titleOutside)
                                        titleShift = new Vector3(0, titleOffset, 0);
                                    else
                                        titleShift = new Vector3(0, -titleOffset, 0);

                                    if (unitsOutside)
                                        unitsShift = new Vector3(0, unitsOffset, 0);
                                    else
                                        unitsShift = new Vector3(0, -unitsOffset, 0);
                                }
                                else
                                {
                                    clipPln0 = Plane3D.XZ;

                                    if (axis.m_alignment == AxisAlignment3D.Outside)
                                        alignmentOffset = -axisThickness;
                                    else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                        alignmentOffset = -axisThickness / 2;

                                    CalculateTickIncrements(axis, out ticksOffsetBelow, out ticksOffsetAbove, AxisAlignment3D.Outside);

                                    if (titleOutside)
                                        titleShift = new Vector3(0, 0, -titleOffset);
                                    else
                                        titleShift = new Vector3(0, 0, titleOffset);

                                    if (unitsOutside)
                                        unitsShift = new Vector3(0, 0, -unitsOffset);
                                    else
                                        unitsShift = new Vector3(0, 0, unitsOffset);
                                }

                                break;
                            }

                        case AxisXLocation3D.TopBack:
                            {
                                activePoint = box.amzjk;
                                perpendicularPointAfter = box.amzjl;

                                offsetY = box.amzjk.Y;
                                offsetZ = box.amzjk.Z;

                                if (xAxis.m_orientationPlane == PlaneXAxis3D.XY)
                                {
                                    clipPln0 = Plane3D.XY;

                                    if (axis.m_alignment == AxisAlignment3D.Inside)
                                        alignmentOffset = -axisThickness;
                                    else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                        alignmentOffset = -axisThickness / 2;

                                    CalculateTickIncrementsWithAxisThickness(axis, out ticksOffsetBelow, out ticksOffsetAbove, AxisAlignment3D.Inside);

                                    if (titleOutside)
                                        titleShift = new Vector3(0, titleOffset, 0);
                                    else
                                        titleShift = new Vector3(0, -titleOffset, 0);

                                    if (unitsOutside)
                                        unitsShift = new Vector3(0, unitsOffset, 0);
                                    else
                                        unitsShift = new Vector3(0, -unitsOffset, 0);
                                }
                                else
                                {
                                    clipPln0 = Plane3D.XZ;

                                    if (axis.m_alignment == AxisAlignment3D.Inside)
                                        alignmentOffset = -axisThickness;
                                    else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                        alignmentOffset = -axisThickness / 2;

                                    CalculateTickIncrementsWithAxisThickness(axis, out ticksOffsetBelow, out ticksOffsetAbove, AxisAlignment3D.Inside);

                                    if (titleOutside)
                                        titleShift = new Vector3(0, 0, titleOffset);
                                    else
                                        titleShift = new Vector3(0, 0, -titleOffset);

                                    if (unitsOutside)
                                        unitsShift = new Vector3(0, 0, unitsOffset);
                                    else
                                        unitsShift = new Vector3(0, 0, -unitsOffset);
                                }

                                break;
                            }

                        case AxisXLocation3D.BottomFront:
                            {
                                activePoint = box.amzji;
                                perpendicularPointAfter = box.amzjj;

                                offsetY = box.amzji.Y;
                                offsetZ = box.amzji.Z;

                                if (xAxis.m_orientationPlane == PlaneXAxis3D.XY)
                                {
                                    clipPln0 = Plane3D.XY;

                                    if (axis.m_alignment == AxisAlignment3D.Outside)
                                        alignmentOffset = -axisThickness;
                                    else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                        alignmentOffset = -axisThickness / 2;

                                    CalculateTickIncrements(axis, out ticksOffsetBelow, out ticksOffsetAbove, AxisAlignment3D.Outside);

                                    if (titleOutside)
                                        titleShift = new Vector3(0, -titleOffset, 0);
                                    else
                                        titleShift = new Vector3(0, titleOffset, 0);

                                    if (unitsOutside)
                                        unitsShift = new Vector3(0, -unitsOffset, 0);
                                    else
                                        unitsShift = new Vector3(0, unitsOffset, 0);
                                }
                                else
                                {
                                    clipPln0 = Plane3D.XZ;

                                    if (axis.m_alignment == AxisAlignment3D.Outside)
                                        alignmentOffset = -axisThickness;
                                    else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                        alignmentOffset = -axisThickness / 2;

                                    CalculateTickIncrements(axis, out ticksOffsetBelow, out ticksOffsetAbove, AxisAlignment3D.Outside);

                                    if (titleOutside)
                                        titleShift = new Vector3(0, 0, -titleOffset);
                                    else
                                        titleShift = new Vector3(0, 0, titleOffset);

                                    if (unitsOutside)
                                        unitsShift = new Vector3(0, 0, -unitsOffset);
                                    else
                                        unitsShift = new Vector3(0, 0, unitsOffset);
                                }

                                break;
                            }

                        case AxisXLocation3D.BottomBack:
                            {
                                activePoint = box.amzjm;
                                perpendicularPointAfter = box.amzjn;

                                offsetY = box.amzjm.Y;
                                offsetZ = box.amzjm.Z;

                                if (xAxis.m_orientationPlane == PlaneXAxis3D.XY)
                                {
                                    clipPln0 = Plane3D.XY;

                                    if (axis.m_alignment == AxisAlignment3D.Outside)
                                        alignmentOffset = -axisThickness;
                                    else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                        alignmentOffset = -axisThickness / 2;

                                    CalculateTickIncrements(axis, out ticksOffsetBelow, out ticksOffsetAbove, AxisAlignment3D.Outside);

                                    if (titleOutside)
                                        titleShift = new Vector3(0, -titleOffset, 0);
                                    else
                                        titleShift = new Vector3(0, titleOffset, 0);

                                    if (unitsOutside)
                                        unitsShift = new Vector3(0, -unitsOffset, 0);
                                    else
                                        unitsShift = new Vector3(0, unitsOffset, 0);
                                }
                                else
                                {
                                    clipPln0 = Plane3D.XZ;

                                    if (axis.m_alignment == AxisAlignment3D.Inside)
                                        alignmentOffset = -axisThickness;
                                    else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                        alignmentOffset = -axisThickness / 2;

                                    CalculateTickIncrementsWithAxisThickness(axis, out ticksOffsetBelow, out ticksOffsetAbove, AxisAlignment3D.Inside);

                                    if (titleOutside)
                                        titleShift = new Vector3(0, 0, titleOffset);
                                    else
                                        titleShift = new Vector3(0, 0, -titleOffset);

                                    if (unitsOutside)
                                        unitsShift = new Vector3(0, 0, unitsOffset);
                                    else
                                        unitsShift = new Vector3(0, 0, -unitsOffset);
                                }

                                break;
                            }
                    }

                }
                else if (axis.m_dimension == AxisDimension3D.Y)
                {
                    Axes.AxisY3D yAxis = (Axes.AxisY3D)axis;
                    totalsize = m_activeView3D.m_dimensions.m_dHeight;

                    if (yAxis.m_location == AxisYLocation3D.FrontLeft)
                    {
                        activePoint = box.amzji;
                        perpendicularPointAfter = box.amzjg;

                        offsetX = box.amzjg.X;
                        offsetZ = box.amzjg.Z;

                        if (yAxis.m_orientationPlane == PlaneYAxis3D.XY)
                        {
                            clipPln0 = Plane3D.XY;

                            if (axis.m_alignment == AxisAlignment3D.Outside)
                                alignmentOffset = -axisThickness;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                alignmentOffset = -axisThickness / 2;

                            CalculateTickIncrements(axis, out ticksOffsetBelow, out ticksOffsetAbove, AxisAlignment3D.Outside);

                            if (titleOutside)
                                titleShift = new Vector3(-titleOffset, 0, 0);
                            else
                                titleShift = new Vector3(titleOffset, 0, 0);

                            if (unitsOutside)
                                unitsShift = new Vector3(-unitsOffset, 0, 0);
                            else
                                unitsShift = new Vector3(unitsOffset, 0, 0);
                        }
                        else
                        {
                            clipPln0 = Plane3D.YZ;

                            if (axis.m_alignment == AxisAlignment3D.Outside)
                                alignmentOffset = -axisThickness;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                alignmentOffset = -axisThickness / 2;

                            CalculateTickIncrements(axis, out ticksOffsetBelow, out ticksOffsetAbove, AxisAlignment3D.Outside);

                            if (titleOutside)
                                titleShift = new Vector3(0, 0, -titleOffset);
                            else
                                titleShift = new Vector3(0, 0, titleOffset);

                            if (unitsOutside)
                                unitsShift = new Vector3(0, 0, -unitsOffset);
                            else
                                unitsShift = new Vector3(0, 0, unitsOffset);
                        }
                    }

                    else if (yAxis.m_location == AxisYLocation3D.FrontRight)
                    {
                        activePoint = box.amzjj;
                        perpendicularPointAfter = box.amzjh;

                        offsetX = box.amzjh.X;
                        offsetZ = box.amzjh.Z;

                        if (yAxis.m_orientationPlane == PlaneYAxis3D.XY)
                        {
                            clipPln0 = Plane3D.XY;

                            if (axis.m_alignment == AxisAlignment3D.Inside)
                                alignmentOffset = -axisThickness;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                alignmentOffset = -axisThickness / 2;

                            CalculateTickIncrementsWithAxisThickness(axis, out ticksOffsetBelow, out ticksOffsetAbove, AxisAlignment3D.Inside);

                            if (titleOutside)
                                titleShift = new Vector3(titleOffset, 0, 0);
                            else
                                titleShift = new Vector3(-titleOffset, 0, 0);

                            if (unitsOutside)
                                unitsShift = new Vector3(unitsOffset, 0, 0);
                            else
                                unitsShift = new Vector3(-unitsOffset, 0, 0);
                        }
                        else
                        {
                            clipPln0 = Plane3D.YZ;

                            if (axis.m_alignment == AxisAlignment3D.Outside)
                                alignmentOffset = -axisThickness;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                alignmentOffset = -axisThickness / 2;

                            CalculateTickIncrements(axis, out ticksOffsetBelow, out ticksOffsetAbove, AxisAlignment3D.Outside);

                            if (titleOutside)
                                titleShift = new Vector3(0, 0, -titleOffset);
                            else
                                titleShift = new Vector3(0, 0, titleOffset);

                            if (unitsOutside)
                                unitsShift = new Vector3(0, 0, -unitsOffset);
                            else
                                unitsShift = new Vector3(0, 0, unitsOffset);
                        }
                    }

                    else if (yAxis.m_location == AxisYLocation3D.BackLeft)
                    {
                        activePoint = box.amzjm;
                        perpendicularPointAfter = box.amzjk;

                        offsetX = box.amzjk.X;
                        offsetZ = box.amzjk.Z;

                        if (yAxis.m_orientationPlane == PlaneYAxis3D.XY)
                        {
                            clipPln0 = Plane3D.XY;

                            if (axis.m_alignment == AxisAlignment3D.Outside)
                                alignmentOffset = -axisThickness;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                alignmentOffset = -axisThickness / 2;

                            CalculateTickIncrements(axis, out ticksOffsetBelow, out ticksOffsetAbove, AxisAlignment3D.Outside);

                            if (titleOutside)
                                titleShift = new Vector3(-titleOffset, 0, 0);
                            else
                                titleShift = new Vector3(titleOffset, 0, 0);

                            if (unitsOutside)
                                unitsShift = new Vector3(-unitsOffset, 0, 0);
                            else
                                unitsShift = new Vector3(unitsOffset, 0, 0);
                        }
                        else
                        {
                            clipPln0 = Plane3D.YZ;

                            if (axis.m_alignment == AxisAlignment3D.Inside)
                                alignmentOffset = -axisThickness;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                alignmentOffset = -axisThickness / 2;

                            CalculateTickIncrementsWithAxisThickness(axis, out ticksOffsetBelow, out ticksOffsetAbove, AxisAlignment3D.Inside);

                            if (titleOutside)
                                titleShift = new Vector3(0, 0, titleOffset);
                            else
                                titleShift = new Vector3(0, 0, -titleOffset);

                            if (unitsOutside)
                                unitsShift = new Vector3(0, 0, unitsOffset);
                            else
                                unitsShift = new Vector3(0, 0, -unitsOffset);
                        }
                    }

                    else if (yAxis.m_location == AxisYLocation3D.BackRight)
                    {
                        activePoint = box.amzjn;
                        perpendicularPointAfter = box.amzjl;

                        offsetX = box.amzjl.X;
                        offsetZ = box.amzjl.Z;

                        if (yAxis.m_orientationPlane == PlaneYAxis3D.XY)
                        {
                            clipPln0 = Plane3D.XY;

                            if (axis.m_alignment == AxisAlignment3D.Inside)
                                alignmentOffset = -axisThickness;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                alignmentOffset = -axisThickness / 2;

                            CalculateTickIncrementsWithAxisThickness(axis, out ticksOffsetBelow, out ticksOffsetAbove, AxisAlignment3D.Inside);

                            if (titleOutside)
                                titleShift = new Vector3(titleOffset, 0, 0);
                            else
                                titleShift = new Vector3(-titleOffset, 0, 0);

                            if (unitsOutside)
                                unitsShift = new Vector3(unitsOffset, 0, 0);
                            else
                                unitsShift = new Vector3(-unitsOffset, 0, 0);
                        }
                        else
                        {
                            clipPln0 = Plane3D.YZ;

                            if (axis.m_alignment == AxisAlignment3D.Inside)
                                alignmentOffset = -axisThickness;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                alignmentOffset = -axisThickness / 2;

                            CalculateTickIncrementsWithAxisThickness(axis, out ticksOffsetBelow, out ticksOffsetAbove, AxisAlignment3D.Inside);

                            if (titleOutside)
                                titleShift = new Vector3(0, 0, titleOffset);
                            else
                                titleShift = new Vector3(0, 0, -titleOffset);

                            if (unitsOutside)
                                unitsShift = new Vector3(0, 0, unitsOffset);
                            else
                                unitsShift = new Vector3(0, 0, -unitsOffset);
                        }
                    }
                }
                else if (axis.m_dimension == AxisDimension3D.Z)
                {
                    Axes.AxisZ3D zAxis = (Axes.AxisZ3D)axis;
                    totalsize = m_activeView3D.m_dimensions.m_dDepth;

                    if (zAxis.m_location == AxisZLocation3D.TopLeft)
                    {
                        activePoint = box.amzjg;
                        perpendicularPointAfter = box.amzjk;

                        offsetX = box.amzjg.X;
                        offsetY = box.amzjg.Y;

                        if (zAxis.m_orientationPlane == PlaneZAxis3D.XZ)
                        {
                            clipPln0 = Plane3D.XZ;

                            if (axis.m_alignment == AxisAlignment3D.Outside)
                                alignmentOffset = -axisThickness;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                alignmentOffset = -axisThickness / 2;

                            CalculateTickIncrements(axis, out ticksOffsetBelow, out ticksOffsetAbove, AxisAlignment3D.Outside);

                            if (titleOutside)
                                titleShift = new Vector3(-titleOffset, 0, 0);
                            else
                                titleShift = new Vector3(titleOffset, 0, 0);

                            if (unitsOutside)
                                unitsShift = new Vector3(-unitsOffset, 0, 0);
                            else
                                unitsShift = new Vector3(unitsOffset, 0, 0);
                        }
                        else
                        {
                            clipPln0 = Plane3D.YZ;

                            if (axis.m_alignment == AxisAlignment3D.Inside)
                                alignmentOffset = -axisThickness;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                alignmentOffset = -axisThickness / 2;

                            CalculateTickIncrementsWithAxisThickness(axis, out ticksOffsetBelow, out ticksOffsetAbove, AxisAlignment3D.Inside);

                            if (titleOutside)
                                titleShift = new Vector3(0, titleOffset, 0);
                            else
                                titleShift = new Vector3(0, -titleOffset, 0);

                            if (unitsOutside)
                                unitsShift = new Vector3(0, unitsOffset, 0);
                            else
                                unitsShift = new Vector3(0, -unitsOffset, 0);
                        }

                    }

                    if (zAxis.m_location == AxisZLocation3D.TopRight)
                    {
                        activePoint = box.amzjh;
                        perpendicularPointAfter = box.amzjl;

                        offsetX = box.amzjh.X;
                        offsetY = box.amzjh.Y;

                        if (zAxis.m_orientationPlane == PlaneZAxis3D.XZ)
                        {
                            clipPln0 = Plane3D.XZ;

                            if (axis.m_alignment == AxisAlignment3D.Inside)
                                alignmentOffset = -axisThickness;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                alignmentOffset = -axisThickness / 2;

                            CalculateTickIncrementsWithAxisThickness(axis, out ticksOffsetBelow, out ticksOffsetAbove, AxisAlignment3D.Inside);

                            if (titleOutside)
                                titleShift = new Vector3(titleOffset, 0, 0);
                            else
                                titleShift = new Vector3(-titleOffset, 0, 0);

                            if (unitsOutside)
                                unitsShift = new Vector3(unitsOffset, 0, 0);
                            else
                                unitsShift = new Vector3(-unitsOffset, 0, 0);
                        }
                        else
                        {
                            clipPln0 = Plane3D.YZ;

                            if (axis.m_alignment == AxisAlignment3D.Inside)
                                alignmentOffset = -axisThickness;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                alignmentOffset = -axisThickness / 2;

                            CalculateTickIncrementsWithAxisThickness(axis, out ticksOffsetBelow, out ticksOffsetAbove, AxisAlignment3D.Inside);

                            if (titleOutside)
                                titleShift = new Vector3(0, titleOffset, 0);
                            else
                                titleShift = new Vector3(0, -titleOffset, 0);

                            if (unitsOutside)
                                unitsShift = new Vector3(0, unitsOffset, 0);
                            else
                                unitsShift = new Vector3(0, -unitsOffset, 0);
                        }
                    }


                    if (zAxis.m_location == AxisZLocation3D.BottomLeft)
                    {
                        activePoint = box.amzji;
                        perpendicularPointAfter = box.amzjm;

                        offsetX = box.amzji.X;
                        offsetY = box.amzji.Y;

                        if (zAxis.m_orientationPlane == PlaneZAxis3D.XZ)
                        {
                            clipPln0 = Plane3D.XZ;

                            if (axis.m_alignment == AxisAlignment3D.Outside)
                                alignmentOffset = -axisThickness;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                alignmentOffset = -axisThickness / 2;

                            CalculateTickIncrements(axis, out ticksOffsetBelow, out ticksOffsetAbove, AxisAlignment3D.Outside);

                            if (titleOutside)
                                titleShift = new Vector3(-titleOffset, 0, 0);
                            else
                                titleShift = new Vector3(titleOffset, 0, 0);

                            if (unitsOutside)
                                unitsShift = new Vector3(-unitsOffset, 0, 0);
                            else
                                unitsShift = new Vector3(unitsOffset, 0, 0);
                        }
                        else
                        {
                            clipPln0 = Plane3D.YZ;

                            if (axis.m_alignment == AxisAlignment3D.Outside)
                                alignmentOffset = -axisThickness;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                alignmentOffset = -axisThickness / 2;

                            CalculateTickIncrements(axis, out ticksOffsetBelow, out ticksOffsetAbove, AxisAlignment3D.Outside);

                            if (titleOutside)
                                titleShift = new Vector3(0, -titleOffset, 0);
                            else
                                titleShift = new Vector3(0, titleOffset, 0);

                            if (unitsOutside)
                                unitsShift = new Vector3(0, -unitsOffset, 0);
                            else
                                unitsShift = new Vector3(0, unitsOffset, 0);
                        }
                    }

                    if (zAxis.m_location == AxisZLocation3D.BottomRight)
                    {
                        activePoint = box.amzjj;
                        perpendicularPointAfter = box.amzjn;

                        offsetX = box.amzjj.X;
                        offsetY = box.amzjj.Y;

                        if (zAxis.m_orientationPlane == PlaneZAxis3D.XZ)
                        {
                            clipPln0 = Plane3D.XZ;

                            if (axis.m_alignment == AxisAlignment3D.Inside)
                                alignmentOffset = -axisThickness;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                alignmentOffset = -axisThickness / 2;

                            CalculateTickIncrementsWithAxisThickness(axis, out ticksOffsetBelow, out ticksOffsetAbove, AxisAlignment3D.Inside);

                            if (titleOutside)
                                titleShift = new Vector3(titleOffset, 0, 0);
                            else
                                titleShift = new Vector3(-titleOffset, 0, 0);

                            if (unitsOutside)
                                unitsShift = new Vector3(unitsOffset, 0, 0);
                            else
                                unitsShift = new Vector3(-unitsOffset, 0, 0);
                        }
                        else
                        {
                            clipPln0 = Plane3D.YZ;

                            if (axis.m_alignment == AxisAlignment3D.Outside)
                                alignmentOffset = -axisThickness;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                alignmentOffset = -axisThickness / 2;

                            CalculateTickIncrements(axis, out ticksOffsetBelow, out ticksOffsetAbove, AxisAlignment3D.Outside);

                            if (titleOutside)
                                titleShift = new Vector3(0, -titleOffset, 0);
                            else
                                titleShift = new Vector3(0, titleOffset, 0);

                            if (unitsOutside)
                                unitsShift = new Vector3(0, -unitsOffset, 0);
                            else
                                unitsShift = new Vector3(0, unitsOffset, 0);
                        }
                    }
                }

                #region Line and Title position adjustments

                // The line endpoints are passed through amwrw with 0.25. Tick endpoints further
                // down use 0.5.
                activePoint = m_activeView3D.MoveTowardsCamera(activePoint, 0.25f);
                perpendicularPointAfter = m_activeView3D.MoveTowardsCamera(perpendicularPointAfter, 0.25f);

                Vector3 axisVertex1, axisVertex2, axisVertex3, axisVertex4;
                Vector3 nibAVertex1, nibAVertex2, nibAVertex3, nibAVertex4;
                Vector3 nibBVertex1, nibBVertex2, nibBVertex3, nibBVertex4;
                Vector3 majorTickEnd, majorTickStart, minorTickEnd, minorTickStart;
                Vector3 gridBoundsMin, gridBoundsMax;

                // Every quad, tick end and grid bound used below comes from this call, computed
                // from the adjusted endpoints, plane, thickness, alignment and tick offsets.
                CalculateAxisGeometry3D(axis, activePoint, perpendicularPointAfter, clipPln0, axisThickness, alignmentOffset, majorTickBelowLine, ticksOffsetBelow,
                    minorTickBelowLine, ticksOffsetAbove, out axisVertex1, out axisVertex2, out axisVertex3, out axisVertex4,
                    out nibAVertex1, out nibAVertex2, out nibAVertex3, out nibAVertex4,
                    out nibBVertex1, out nibBVertex2, out nibBVertex3, out nibBVertex4,
                    out majorTickEnd, out majorTickStart, out minorTickEnd, out minorTickStart, out gridBoundsMin, out gridBoundsMax);
                #endregion

                // The axis line quad is written into minorTickCell, which becomes anevc and is
                // drawn on every call.
                m_rd.Update3DAxisPosition(ref minorTickCell, ref noofVertices, ref axisVertex1, ref axisVertex2, ref axisVertex3, ref axisVertex4, ref m_activeView3D.m_camera.m_vLocation, drawMinorTicks);

                // anbcx spans line vertices 1 and 4, and anevq spans the grid bounds that amxsa
                // returned.
                axis.m_boundingBox = new BoundingBox(axisVertex1, axisVertex4);
                axis.anevq = new BoundingBox(gridBoundsMin, gridBoundsMax);

                // The two nib quads are filled only when mouse scaling is allowed. Drawing them
                // further down uses the same condition.
                if (axis.m_bAllowMouseScaling == true)
                {
                    // The vertex counter starts at 0 again for every cell that is filled.
                    noofVertices = 0;
                    m_rd.Update3DAxisNibPosition(ref majorTickCell, ref noofVertices, ref nibAVertex1, ref nibAVertex2, ref nibAVertex3, ref nibAVertex4, ref m_activeView3D.m_camera.m_vLocation, drawMinorTicks);

                    // With a reversed axis the nib bounds swap, so anevo spans nib B and anevp
                    // spans nib A.
                    if (axis.m_bReversed)
                    {
                        axis.anevo = new BoundingBox(nibBVertex1, nibBVertex3);
                        axis.anevp = new BoundingBox(nibAVertex1, nibAVertex3);
                    }
                    else
                    {
                        axis.anevo = new BoundingBox(nibAVertex1, nibAVertex3);
                        axis.anevp = new BoundingBox(nibBVertex1, nibBVertex3);
                    }
                    noofVertices = 0;
                    m_rd.Update3DAxisNibPosition(ref gridMinorCell, ref noofVertices, ref nibBVertex1, ref nibBVertex2, ref nibBVertex3, ref nibBVertex4, ref m_activeView3D.m_camera.m_vLocation, drawMinorTicks);
                }

                // planePos holds -1, 0 or +1 per component, and multiplying by half the view size
                // moves it to the box edge. For example, a view of 200×100×80 gives (100,50,40),
                // so a BottomBack X axis at (0,-1,1) yields the point (0,-50,40).
                Vector3 halfDistance = new Vector3((float)(m_view3D.m_dimensions.m_dWidth / 2.0), (float)(m_view3D.m_dimensions.m_dHeight / 2.0), (float)(m_view3D.m_dimensions.m_dDepth / 2.0));
                Vector3 planePos = new Vector3(), planeNorm = new Vector3();

                if (axis is Axes.AxisX3D)
                {
                    Axes.AxisX3D axisX = axis as Axes.AxisX3D;

                    // The plane normal follows the orientation plane. XY uses the Z direction, and
                    // the other plane uses Y.
                    planeNorm = (axis as Axes.AxisX3D).m_orientationPlane == PlaneXAxis3D.XY ? new Vector3(0, 0, 1) : new Vector3(0, 1, 0);

                    switch (axisX.m_location)
                    {
                        case AxisXLocation3D.BottomBack:
                            planePos = new Vector3(0, -1, 1);
                            break;
                        case AxisXLocation3D.BottomFront:
                            planePos = new Vector3(0, -1, -1);
                            break;
                        case AxisXLocation3D.TopBack:
                            planePos = new Vector3(0, 1, 1);
                            break;
                        case AxisXLocation3D.TopFront:
                            planePos = new Vector3(0, 1, -1);
                            break;
                        // An unlisted location leaves planePos at zero, so the plane passes
                        // through the origin.
                        default:
                            break;
                    }
                }
                else if (axis is Axes.AxisY3D)
                {
                    Axes.AxisY3D axisY = axis as Axes.AxisY3D;

                    planeNorm = (axis as Axes.AxisY3D).m_orientationPlane == PlaneYAxis3D.XY ? new Vector3(0, 0, 1) : new Vector3(1, 0, 0);

                    switch (axisY.m_location)
                    {
                        case AxisYLocation3D.FrontLeft:
                            planePos = new Vector3(-1, 0, -1);
                            break;
                        case AxisYLocation3D.BackLeft:
                            planePos = new Vector3(-1, 0, 1);
                            break;
                        case AxisYLocation3D.FrontRight:
                            planePos = new Vector3(1, 0, -1);
                            break;
                        case AxisYLocation3D.BackRight:
                            planePos = new Vector3(1, 0, 1);
                            break;
                        default:
                            break;
                    }
                }
                else if (axis is Axes.AxisZ3D)
                {
                    Axes.AxisZ3D axisZ = axis as Axes.AxisZ3D;

                    planeNorm = (axis as Axes.AxisZ3D).m_orientationPlane == PlaneZAxis3D.XZ ? new Vector3(0, 1, 0) : new Vector3(1, 0, 0);

                    switch (axisZ.m_location)
                    {
                        case AxisZLocation3D.BottomRight:
                            planePos = new Vector3(1, -1, 0);
                            break;
                        case AxisZLocation3D.BottomLeft:
                            planePos = new Vector3(-1, -1, 0);
                            break;
                        case AxisZLocation3D.TopLeft:
                            planePos = new Vector3(-1, 1, 0);
                            break;
                        case AxisZLocation3D.TopRight:
                            planePos = new Vector3(1, 1, 0);
                            break;
                        default:
                            break;

                    }
                }


                axis.anevx = new Plane(planePos * halfDistance, planeNorm);

                #region Position calculation
                String format = tastd.anfys(45178);
                String numberFormat = axis.m_strLabelsNumberFormat;
                Vector2 start = m_activeView3D.Convert3DWorldCoordToScreenCoord(axisVertex1, false);
                Vector2 end = m_activeView3D.Convert3DWorldCoordToScreenCoord(axisVertex2, false);
                String timeFormat = axis.m_strLabelsTimeFormat;
                bool isLogarithmic = axis.m_scaleType == ScaleType.Logarithmic;

                global::ElvaRo.RenderingDefinitions.SharedFont font = axis.m_labelsFont;

                double[] _tickValues = null;
                int[] _tickColors = null;
                double[] _customTickLengths = null;
                bool customDone = false;
                Vector3[] customVertices = null;
                int _customTicksCount = 0;
                int foundCustomTicksCount = 0;

                // Tick values come from one of four sources: automatic spacing for a linear axis
                // without custom ticks, custom ticks, logarithmic values, or aneza over the
                // min/max range.
                if (axis.m_bAutoDivSpacing && !isLogarithmic && !axis.m_bCustomTicksEnabled)
                {
                    axis.m_aTickValuesMajor0 = axis.CalculateDivisions(start, end, out format);
                    if (axis.m_bAutoFormatLabels == true)
                    {
                        // On the automatic path only the Time value type routes the format to
                        // timeFormat.
                        if (axis.m_valueType == AxisValueType.Time)
                            timeFormat = format;
                        else
                            numberFormat = format;
                    }
                }
                else
                {
                    string longest = axis.FormatMaximumValue();
                    RectangleRD longestSize = amxcp(longest, font);
                    Vector2 axisVector = (start - end);
                    // Adding 0.5 before the int cast rounds non-negative results half up, so 12.5
                    // becomes 13 and 12.4 becomes 12.
                    axis.m_iLabelsDimensionsOnAxis = (int)(tasrb.amzsk(longestSize, axis.m_dLabelsAngle, axisVector) + 0.5);

                    if (axis.m_bCustomTicksEnabled)
                    {
                        // When anexu is set, anezj is called first so that m_listSortedCustomTicks
                        // is current before it is read.
                        if (axis.m_bCustomTicksSortPending)
                        {
                            axis.UpdateSortedCustomAxisTickList();
                        }

                        IList<Axes.CustomAxisTick> ticks = axis.m_listSortedCustomTicks;
                        int tickCount = ticks.Count;

                        foundCustomTicksCount = tickCount;
                        _tickValues = new double[tickCount];

                        double tickValue;
                        int supported = 0;


                        _customTickLengths = new double[tickCount];
                        _tickColors = new int[tickCount];
                        customVertices = new Vector3[tickCount * 2];

                        // Only visible custom ticks whose value lies in [m_dMinimum, m_dMaximum],
                        // bounds included, are kept, packed at the front by supported. The length
                        // slot is written before the range test, so an out-of-range visible tick's
                        // length is overwritten by the next visible tick.
                        for (int i = 0; i < tickCount; i++)
                        {
                            if (ticks[i].m_bVisible)
                            {
                                _customTickLengths[supported] = ticks[i].m_iLength;
                                tickValue = ticks[i].m_dValue;
                                if (axis.m_dMinimum <= tickValue && tickValue <= axis.m_dMaximum)
                                {
                                    _tickColors[supported] = ticks[i].m_color.amvqd();
                                    _tickValues[supported++] = tickValue;
                                }
                            }
                        }

                        // Trim the arrays to the kept ticks. For example, 5 ticks with one hidden
                        // and one above the maximum leave 3 entries. customVertices is not trimmed
                        // and keeps two slots per listed tick.
                        if (supported != tickCount)
                        {
                            Array.Resize(ref _tickValues, supported);
                            Array.Resize(ref _customTickLengths, supported);
                            Array.Resize(ref _tickColors, supported);
                        }

                        // Setting customDone here means the second custom-tick pass further down
                        // is skipped.
                        axis.m_aTickValuesMajor0 = (_tickValues);
                        _tickValues = null;
                        customDone = true;
                    }
                    else if (isLogarithmic)
                    {
                        axis.m_aTickValuesMajor0 = axis.CalculateMajorTicksLog();
                    }
                    else
                    {
                        // The tick count is driven by the on-screen length of the axis in whole
                        // pixels. For example, endpoints at (100,400) and (400,0) give 500.
                        axis.m_aTickValuesMajor0 = axis.CalculateMajorTicks(axis.m_dMinimum, axis.m_dMaximum, (int)(axisVector.Length()));
                        _customTicksCount = axis.m_aTickValuesMajor0.Length;

                        // Auto formatting derives a spacing from the tick count, floored at 2 so
                        // the divisor is never zero. For example, a range of 0 to 100 with 6 ticks
                        // gives 100 / 5 = 20. On this path DateTime also takes timeFormat.
                        if (axis.m_bAutoFormatLabels)
                        {
                            int calced = 2;
                            if (axis.m_aTickValuesMajor0 != null)
                            {
                                calced = axis.m_aTickValuesMajor0.Length;
                            }

                            if (calced < 2)
                            {
                                calced = 2;
                            }

                            double finalSpacing = 0d;
                            axis.CalculateAutolabelsFormat((axis.m_dMaximum - axis.m_dMinimum) / (calced - 1), ref format, ref finalSpacing, double.NaN);
                            if (axis.m_valueType == AxisValueType.Time || axis.m_valueType == AxisValueType.DateTime)
                                timeFormat = format;
                            else
                                numberFormat = format;
                        }
                    }
                }
                #endregion
                // There are two vertices per tick value. If anexo is null, the count stays at what
                // the chosen path set.
                if (axis.m_aTickValuesMajor0 != null)
                {
                    _customTicksCount = axis.m_aTickValuesMajor0.Length;
                }
                int nmbVertices = _customTicksCount * 2;
                m_rd.Initialize3DVertices(nmbVertices, tasir.amtaz, ref axis.anevd);

                int v = 0;
                RectangleRD labelBounds = RectangleRD.Empty;

                #region Ticks and labels construct

                // This color stays 0 when custom ticks are enabled or there is no major style.
                // Only the non-custom path uses it.
                int majorTickColor2 = 0;
                if ((axis.m_bCustomTicksEnabled == false) && (axis.m_majorTickStyle != null))
                {
                    majorTickColor2 = axis.m_majorTickStyle.m_color.amvqd();
                }

                Vector3 labelPos = new Vector3();
                Vector2 _screenPos = new Vector2();
                float screenX = 0f;
                Vector3 majorStart = new Vector3(), majorEnd = new Vector3();
                bool isLabelUp = true;
                bool set = false;
                Vector3 renderDir = new Vector3();
                int foundCount = 0;


                if (customDone == false && axis.m_bCustomTicksEnabled == true)
                {
                    IList<Axes.CustomAxisTick> ticks = axis.anexs;
                    _tickValues = new double[ticks.Count];

                    for (int i = 0; i < ticks.Count; i++)
                    {
                        if (ticks[i].m_bVisible)
                        {
                            if (ticks[i].m_style == CustomTickStyle.GridAndTick || ticks[i].m_style == CustomTickStyle.Tick)
                            {
                                double val = ticks[i].m_dValue;
                                if (axis.m_dMinimum <= val && val <= axis.m_dMaximum)
                                {
                                    _tickValues[foundCount++] = val;
                                }
                            }
                        }
                    }
                    if (foundCount != foundCustomTicksCount)
                    {
                        Array.Resize(ref _tickValues, foundCount);
                    }

                    axis.m_aTickValuesMajor0 = (_tickValues);
                    foundCount = 0;
                }
                _customTicksCount = axis.m_aTickValuesMajor0.Length;
                // This converts degrees to radians, so 45 becomes about 0.785.
                float labelsOffset = (float)((axis.m_dLabelsAngle / 180) * Math.PI);
                // This runs only when at least one tick exists. The same sequence repeats after
                // the loop under the same condition.
                if (0 < _customTicksCount)
                {
                    m_rd.SetViewPort(m_view3D.m_rectfMarginArea);
                    m_view3D.CalcCameraProjectionScaling();
                    m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.m_viewAndProjMtx);
                }
                int customTickIndex = 0;
                for (int i = 0; i < _customTicksCount; i++)
                {
                    double val = axis.m_aTickValuesMajor0[i];

                    // Values outside [m_dMinimum, m_dMaximum] get no tick or label, but they still
                    // advance i.
                    if (axis.m_dMinimum <= val && val <= axis.m_dMaximum)
                    {
                        // Only the coordinate along the axis dimension takes the mapped position.
                        screenX = (float)axis.AxisValueToCoord(val, totalsize);

                        if (axis.m_dimension == AxisDimension3D.X)
                            offsetX = screenX;
                        else if (axis.m_dimension == AxisDimension3D.Y)
                            offsetY = screenX;
                        else if (axis.m_dimension == AxisDimension3D.Z)
                            offsetZ = screenX;
                        

                        if (axis.m_bCustomTicksEnabled)
                        {
                            IList<Axes.CustomAxisTick> ticks = axis.m_listSortedCustomTicks;

                            int count = ticks.Count;
                            if (ticks == null || count < 1)
                            {
                                if (axis.m_bCustomTicksSortPending)
                                {
                                    axis.UpdateSortedCustomAxisTickList();
                                }
                                ticks = axis.m_listSortedCustomTicks;
                                count = ticks.Count;
                            }

                            Axes.CustomAxisTick customTick = null;
                            // Custom ticks are matched to tick values in order, skipping hidden or
                            // out-of-range ones, as the tick values were packed. Past the end of
                            // the sorted list, customTick stays null and the tick takes the
                            // default path.
                            while (customTickIndex < count && (!ticks[customTickIndex].m_bVisible
                                || ticks[customTickIndex].m_dValue < axis.m_dMinimum || ticks[customTickIndex].m_dValue > axis.m_dMaximum))
                            {
                                customTickIndex++;
                            }
                            if (customTickIndex < count)
                            {
                                customTick = ticks[customTickIndex++];
                            }
                            bool customTickAdded = false;
                            if (customTick != null)
                            {
                                if (customTick.m_style == CustomTickStyle.GridAndTick || customTick.m_style == CustomTickStyle.Tick || customTick.m_style == CustomTickStyle.Grid)
                                {
                                    // A custom tick length is applied relative to the style
                                    // length. For an X axis with majorTickBelowLine 5 and
                                    // m_iLength 8, the start point moves by 5 - 8 = -3 in Y. A Y
                                    // axis moves X at the start, and a Z axis moves X at the end
                                    // with the opposite sign.
                                    if (axis.m_dimension == AxisDimension3D.X)
                                    {
                                        majorStart = m_activeView3D.MoveTowardsCamera(new Vector3(majorTickEnd.X + offsetX, majorTickEnd.Y + offsetY + majorTickBelowLine - customTick.m_iLength, majorTickEnd.Z + offsetZ), 0.5f);
                                        majorEnd = m_activeView3D.MoveTowardsCamera(new Vector3(majorTickStart.X + offsetX, majorTickStart.Y + offsetY, majorTickStart.Z + offsetZ), 0.5f);
                                    }
                                    else if (axis.m_dimension == AxisDimension3D.Y)
                                    {
                                        majorStart = m_activeView3D.MoveTowardsCamera(new Vector3(majorTickEnd.X + offsetX + majorTickBelowLine - customTick.m_iLength, majorTickEnd.Y + offsetY, majorTickEnd.Z + offsetZ), 0.5f);
                                        majorEnd = m_activeView3D.MoveTowardsCamera(new Vector3(majorTickStart.X + offsetX, majorTickStart.Y + offsetY, majorTickStart.Z + offsetZ), 0.5f);
                                    }
                                    else
                                    {
                                        majorStart = m_activeView3D.MoveTowardsCamera(new Vector3(majorTickEnd.X + offsetX, majorTickEnd.Y + offsetY, majorTickEnd.Z + offsetZ), 0.5f);
                                        majorEnd = m_activeView3D.MoveTowardsCamera(new Vector3(majorTickStart.X + offsetX - majorTickBelowLine + customTick.m_iLength, majorTickStart.Y + offsetY, majorTickStart.Z + offsetZ), 0.5f);
                                    }
                                    // v is passed by ref to angbj and then reused to index
                                    // customVertices. This keeps the two vertex stores written in
                                    // step, one start point and one end point per drawn custom
                                    // tick.
                                    customVertices[v] = majorStart;

                                    m_rd.Update3DDrawDataPoint(ref axis.anevd, ref v, ref majorStart, customTick.m_color.amvqd());
                                    customVertices[v] = majorEnd;
                                    m_rd.Update3DDrawDataPoint(ref axis.anevd, ref v, ref majorEnd, customTick.m_color.amvqd());
                                    customTickAdded = true;
                                }
                            }
                            // A tick with no matching custom entry, or with a style that is not
                            // drawn, still gets positions for its label but adds no vertices.
                            if (!customTickAdded)
                            {
                                if (axis.m_dimension == AxisDimension3D.X)
                                {
                                    majorStart = m_activeView3D.MoveTowardsCamera(new Vector3(majorTickEnd.X + offsetX, majorTickEnd.Y + offsetY, majorTickEnd.Z + offsetZ), 0.5f);
                                    majorEnd = m_activeView3D.MoveTowardsCamera(new Vector3(majorTickStart.X + offsetX, majorTickStart.Y + offsetY, majorTickStart.Z + offsetZ), 0.5f);
                                }
                                else if (axis.m_dimension == AxisDimension3D.Y)
                                {
                                    majorStart = m_activeView3D.MoveTowardsCamera(new Vector3(majorTickEnd.X + offsetX, majorTickEnd.Y + offsetY,  majorTickEnd.Z + offsetZ), 0.5f);
                                    majorEnd = m_activeView3D.MoveTowardsCamera(new Vector3(majorTickStart.X + offsetX, majorTickStart.Y + offsetY, majorTickStart.Z + offsetZ), 0.5f);
                                }
                                else
                                {
                                    majorStart = m_activeView3D.MoveTowardsCamera(new Vector3(majorTickEnd.X + offsetX, majorTickEnd.Y + offsetY, majorTickEnd.Z + offsetZ), 0.5f);
                                    majorEnd = m_activeView3D.MoveTowardsCamera(new Vector3(majorTickStart.X + offsetX, majorTickStart.Y + offsetY, majorTickStart.Z + offsetZ), 0.5f);
                                }
                            }
                        }
                        else
                        {
                            majorStart = m_activeView3D.MoveTowardsCamera(new Vector3(majorTickEnd.X + offsetX, majorTickEnd.Y + offsetY, majorTickEnd.Z + offsetZ), 0.5f);
                            majorEnd = m_activeView3D.MoveTowardsCamera(new Vector3(majorTickStart.X + offsetX, majorTickStart.Y + offsetY, majorTickStart.Z + offsetZ), 0.5f);

                            m_rd.Update3DDrawDataPoint(ref axis.anevd, ref v, ref majorStart, majorTickColor2);
                            m_rd.Update3DDrawDataPoint(ref axis.anevd, ref v, ref majorEnd, majorTickColor2);
                        }

                        if (axis.m_bLabelsVisible)
                        {
                            if (set == false)
                            {
                                // The label side is decided once, from the first tick that gets a
                                // label, and reused for all later ticks. Labels go past whichever
                                // tick end is farther from activePoint. For example, with a gap of
                                // 4, a tick from (0,-10,0) to (0,0,0) and activePoint at (0,0,0),
                                // renderDir is (0,-4,0) and the label sits at (0,-14,0).
                                isLabelUp = (Vector3.DistanceSquared(activePoint, majorStart) > Vector3.DistanceSquared(activePoint, majorEnd));
                                set = true;
                                Vector3 glt;
                                if (isLabelUp)
                                    glt = (majorStart - majorEnd);
                                else
                                    glt = (majorEnd - majorStart);
                                glt.Normalize();
                                renderDir = (float)axis.m_dLabelTickGap * glt;
                            }

                            PointFloat computedAlign =
                                ElvaRo.Common.InternalExtensions.InternalExtensions.amubp(m_activeView3D.Convert3DWorldCoordToScreenCoord(majorStart, false));

                            // The label is placed beyond the far end of the tick, but its
                            // alignment reference is the screen position of the opposite, near
                            // end.
                            if (isLabelUp == true)
                            {
                                labelPos = majorStart + renderDir;
                                computedAlign = ElvaRo.Common.InternalExtensions.InternalExtensions.amubp(m_activeView3D.Convert3DWorldCoordToScreenCoord(majorEnd, false));
                            }
                            else
                            {
                                labelPos = majorEnd + renderDir;
                                computedAlign = ElvaRo.Common.InternalExtensions.InternalExtensions.amubp(m_activeView3D.Convert3DWorldCoordToScreenCoord(majorStart, false));
                            }

                            _screenPos = m_activeView3D.Convert3DWorldCoordToScreenCoord(labelPos, false);

                            string text = axis.DoFormatLabelValue(val);

                            // An empty or null text from anezn falls back to the format strings
                            // chosen above.
                            if (text == null || text.Length == 0)
                                text = axis.FormatAxisValue(val, timeFormat, numberFormat, true);

                            PointFloat coords = new PointFloat(_screenPos.X, _screenPos.Y);

                            RectangleRD labelSize = amxcp(text, font);


                            PointFloat labelPosition = amxtl(coords, computedAlign, labelSize, labelsOffset);

                            axis.anevf.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(axis, null, text, labelPosition, font, axis.m_labelsFontColor, 
                                global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, axis.m_dLabelsAngle, ref labelBounds));
                        }
                    }
                }
                if (0 < _customTicksCount)
                {
                    m_rd.SetViewPort(m_view3D.m_rectfMarginArea);
                    m_view3D.CalcCameraProjectionScaling();
                    m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.m_viewAndProjMtx);
                }
                if (axis.m_bCustomTicksEnabled == true)
                {
                    // For this renderer feature only, anevd is replaced by a cell built from
                    // customVertices, so each custom tick keeps its own color. The old anevd is
                    // released with amwho before being replaced.
                    if (m_rd.GetDirectX() == FeatureNumberViewPie3D)
                    {
                        var colors = new ColorRD[customVertices.Length];
                        // Each tick color is written to both of its endpoints. Tick 0 fills slots
                        // 0 and 1, and tick 2 fills slots 4 and 5. colors has one slot per entry
                        // of customVertices, which is sized from the unfiltered tick count.
                        for (var i = 0; i < _tickColors.Length; i++)
                        {
                            colors[i * 2] = (ColorRD)_tickColors[i];
                            colors[i * 2 + 1] = (ColorRD)_tickColors[i];
                        }
                        global::ElvaRo.RenderingEngine.DrawData cell = m_rd.MakeLineDrawData3D(
                            customVertices, true, 1f,
                            tasiu.amtyv, global::ElvaRo.RenderingDefinitions.LinePattern.Solid,
                            1, global::ElvaRo.RenderingDefinitions.LineAntialias.amsyx, colors, global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered);
                        ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(axis.anevd);
                        axis.anevd = cell;
                    }
                }

                #endregion

                #region Minor Ticks

                // Minor ticks are built only for a visible minor style without custom ticks, and
                // the draw step uses the same condition. Out-of-range values leave their vertex
                // slots unused.
                if ((axis.m_minorTickStyle != null) && (axis.m_minorTickStyle.m_bVisible) && !axis.m_bCustomTicksEnabled)
                {
                    axis.anevh = CreateMinorDivisions(axis.m_aTickValuesMajor0, axis);
                    int minTickAmnt = axis.anevh.Length;

                    m_rd.Initialize3DVertices(minTickAmnt * 2, tasir.amtaz, ref axis.aneve);

                    double tickValue;
                    int vertCount = 0;

                    int minorTickColor2 = axis.m_minorTickStyle.m_color.amvqd();

                    for (int i = 0; i < minTickAmnt; i++)
                    {
                        tickValue = axis.anevh[i];

                        if (axis.m_dMinimum <= tickValue && tickValue <= axis.m_dMaximum)
                        {
                            screenX = (float)axis.AxisValueToCoord(tickValue, totalsize);

                            if (axis.m_dimension == AxisDimension3D.X)
                                offsetX = screenX;
                            else if (axis.m_dimension == AxisDimension3D.Y)
                                offsetY = screenX;
                            else if (axis.m_dimension == AxisDimension3D.Z)
                                offsetZ = screenX;

                            majorStart = m_activeView3D.MoveTowardsCamera(new Vector3(minorTickEnd.X + offsetX, minorTickEnd.Y + offsetY, minorTickEnd.Z + offsetZ), 0.5f);
                            majorEnd = m_activeView3D.MoveTowardsCamera(new Vector3(minorTickStart.X + offsetX, minorTickStart.Y + offsetY, minorTickStart.Z + offsetZ), 0.5f);

                            m_rd.Update3DDrawDataPoint(ref axis.aneve, ref vertCount, ref majorStart, minorTickColor2);
                            m_rd.Update3DDrawDataPoint(ref axis.aneve, ref vertCount, ref majorEnd, minorTickColor2);
                        }
                    }
                }
                #endregion

                if (axis.m_title != null && axis.m_title.m_bVisible)
                {
                    Vector3 titleStart = activePoint + titleShift;
                    Vector3 titleEnd = perpendicularPointAfter + titleShift;

                    Vector2 p1 = m_activeView3D.Convert3DWorldCoordToScreenCoord(titleStart, false);
                    Vector2 p2 = m_activeView3D.Convert3DWorldCoordToScreenCoord(titleEnd, false);

                    double angle = MathRoutines.amwse(new PointFloat(p1.X, p1.Y), new PointFloat(p2.X, p2.Y));
                    // This converts the screen angle from radians to degrees with the sign
                    // flipped, then adds the user angle. For example, -2.0 rad with an angle of 0
                    // gives 114.6 degrees.
                    double adjust = -180 * angle / Math.PI + axis.m_title.m_dAngle;


                    // Unless upside-down text is allowed, the angle is brought into 0..360 by a
                    // single +360, and anything strictly between 90 and 270 is turned by 180. So
                    // 114.6 becomes -65.4.
                    if (axis.m_title.m_bAllowUpsideDown == false)
                    {
                        if (adjust < 0)
                            adjust += 360;

                        if (adjust > 90 && adjust < 270)
                            adjust -= 180;
                    }

                    Vector3 titlePos;
                    titlePos = new Vector3();
                    if (axis.m_title.m_alignment == AxisTitleAlignment3D.InsideBeginning || axis.m_title.m_alignment == AxisTitleAlignment3D.OutsideBeginning)
                        titlePos = titleStart;
                    else if (axis.m_title.m_alignment == AxisTitleAlignment3D.InsideEnd || axis.m_title.m_alignment == AxisTitleAlignment3D.OutsideEnd)
                        titlePos = titleEnd;
                    else
                        titlePos = (titleStart + titleEnd) / 2;

                    // The text size is measured only while amvlr is Empty, and the result is
                    // cached on the title. Anything that changes the text or font must reset amvlr
                    // to Empty, or the old size is reused.
                    if (axis.m_title.m_rectTextMeasured == RectangleRD.Empty)
                    {
                        // recalc
                        axis.m_title.m_rectTextMeasured = amxcp(axis.m_title.m_strTitleText, axis.m_title.m_font);
                    }

                    Vector2 titleScreen = m_activeView3D.Convert3DWorldCoordToScreenCoord(titlePos, false);
                    PointFloat anchor = new PointFloat(titleScreen.X, titleScreen.Y);

                    axis.anevi = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(axis.m_title, axis.m_title, axis.m_title.m_strTitleText, anchor, axis.m_title.m_font,
                        axis.m_title.m_color, global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, adjust, ref axis.m_title.m_rectTextMeasured);

                    axis.m_title.anbyg = adjust; //in degree;
                    // The stored rectangle is centred on the anchor, with int casts truncating.
                    // For example, an anchor of (300,150) and a size of 80×20 give
                    // (260,140,80,20).
                    axis.m_title.m_rectDraw.X = (int)(anchor.X - (axis.m_title.m_rectTextMeasured.Width / 2));
                    axis.m_title.m_rectDraw.Y = (int)(anchor.Y - (axis.m_title.m_rectTextMeasured.Height / 2));
                    axis.m_title.m_rectDraw.Width = (int)(axis.m_title.m_rectTextMeasured.Width);
                    axis.m_title.m_rectDraw.Height = (int)(axis.m_title.m_rectTextMeasured.Height);

                    axis.anevk = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
                    // A new shadow list is made on every rebuild from the freshly built title
                    // text.
                    axis.anevk.AddRange(axis.m_title.m_shadow.CreateShadowTexts(axis.anevi));
                }

                if (axis.m_units != null && axis.m_units.m_bVisible)
                {
                    Vector3 unitsStart = activePoint + unitsShift;
                    Vector3 unitsEnd = perpendicularPointAfter + unitsShift;

                    Vector2 z2 = m_activeView3D.Convert3DWorldCoordToScreenCoord(unitsStart, false);
                    Vector2 a2 = m_activeView3D.Convert3DWorldCoordToScreenCoord(unitsEnd, false);
                    double angle = MathRoutines.amwse(new PointFloat(z2.X, z2.Y), new PointFloat(a2.X, a2.Y));

                    // Unlike the title, units are always kept upright, and no upside-down setting
                    // is read here.
                    double adjust = -180 * angle / Math.PI + axis.m_units.m_dAngle;

                    if (adjust < 0)
                        adjust += 360;


                    if (adjust > 90 && adjust < 270)
                        adjust -= 180;

                    Vector3 unitPos;
                    unitPos = new Vector3();
                    if (axis.m_units.m_alignment == AxisTitleAlignment3D.InsideBeginning || axis.m_units.m_alignment == AxisTitleAlignment3D.OutsideBeginning)
                        unitPos = unitsStart;
                    else if (axis.m_units.m_alignment == AxisTitleAlignment3D.InsideEnd || axis.m_units.m_alignment == AxisTitleAlignment3D.OutsideEnd)
                        unitPos = unitsEnd;
                    else
                        unitPos = (unitsStart + unitsEnd) / 2;

                    // The units size is cached the same way, so amvlr must be reset to Empty
                    // whenever the units text or font changes.
                    if (axis.m_units.m_rectTextMeasured == RectangleRD.Empty)
                    {
                        axis.m_units.m_rectTextMeasured = amxcp(axis.m_units.m_strTitleText, axis.m_units.m_font);
                        // recalc
                    }

                    Vector2 unitScreen = m_activeView3D.Convert3DWorldCoordToScreenCoord(unitPos, false);
                    PointFloat anchor = new PointFloat(unitScreen.X, unitScreen.Y);

                    axis.anevj = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(axis.m_units, axis.m_units, axis.m_units.m_strTitleText, anchor, axis.m_units.m_font, axis.m_units.m_color, global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, adjust, ref axis.m_units.m_rectTextMeasured);

                    axis.anevl = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
                    axis.anevl.AddRange(axis.m_units.m_shadow.CreateShadowTexts(axis.anevj));
                }

                // Clearing anbiq and amzbs means the next call reuses these cells unless something
                // sets a flag again.
                axis.m_bIsDrawDataDirty = false;

                // The old cells are released with amuzh before the axis takes ownership of the new
                // ones.
                global::ElvaRo.RenderingEngine.DrawData.Dispose(axis.anevc);
                global::ElvaRo.RenderingEngine.DrawData.Dispose(axis.aneva);
                global::ElvaRo.RenderingEngine.DrawData.Dispose(axis.anevb);

                axis.anevc = minorTickCell;
                axis.aneva = majorTickCell;
                axis.anevb = gridMinorCell;

                if (axis.m_title != null)
                    axis.m_title.m_bRefreshDraw = false;
            }

            // The title color is reapplied on every call, even without a rebuild. It takes the
            // amxwu color while highlighting is on and the view's anaby.amuyx is this title.
            if (axis != null && axis.m_title != null && axis.anevi != null)
            {
                if (axis.m_title.m_mouseHighlight != Highlight.None && this.m_view3D.m_mousedObject.Item == axis.m_title)
                    axis.anevi.m_color = GetHighlightColor(axis.m_title);
                else
                    axis.anevi.m_color = axis.m_title.m_color;
            }

            m_rd.EnableAntiAlias(true);
            m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.BlendOperationAlpha, tasia.amvfe);
            m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.BlendOperation, tasia.amvfe);
            m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.DestinationBlendAlpha, tashy.amusr);
            m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.amvag, tashy.amusr);
            m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.amvdt, tashy.amusq);
            m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.amvaf, tashy.amusq);

            // amxtm(false) and amxtm(true) bracket all the drawing below.
            amxtm(false);

            // The cell holding the axis line is always drawn.
            m_rd.DrawWith3DDrawData(axis.anevc);

            if (axis.m_bAllowMouseScaling == true)
            {
                m_rd.DrawWith3DDrawData(axis.aneva);
                m_rd.DrawWith3DDrawData(axis.anevb);
            }
            if ((axis.m_minorTickStyle != null) && (axis.m_minorTickStyle.m_bVisible) && !axis.m_bCustomTicksEnabled)
            {
                m_rd.DrawWith3DDrawData(axis.aneve);
            }
            if ((axis.m_majorTickStyle != null) && (axis.m_majorTickStyle.m_bVisible))
            {
                m_rd.DrawWith3DDrawData(axis.anevd);
            }
            
            m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.DestinationBlendAlpha, tashy.amusr);
            m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.amvag, tashy.amusm);
            m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.amvdt, tashy.amusn);
            m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.amvaf, tashy.amusn);
            bool axisTextStarted = false;
            // angep is called at most once, before the first text box. axisTextStarted stops the
            // units block from calling it again.
            if (axis.anevi != null && axis.m_title != null)
            {
                m_rd.InitializeXYDraw();
                axisTextStarted = true;
                // The box is centred on the text anchor using the cached measured size. For
                // example, an anchor of (300,150) and a size of 80×20 give a top-left of
                // (260,140).
                RectangleRD rect = new RectangleRD(axis.anevi.m_pnLocation.X - (axis.m_title.m_rectTextMeasured.Width / 2),
                    axis.anevi.m_pnLocation.Y - (axis.m_title.m_rectTextMeasured.Height / 2), axis.m_title.m_rectTextMeasured.Width, axis.m_title.m_rectTextMeasured.Height);
                m_PaintRectangle(rect, new PointFloat(0.5f, 0.5f), axis.m_title.m_fill, false, RectangleRD.Empty, axis.anevi.amvlz,
                    axis.m_title.m_border.m_style, (float)axis.m_title.m_border.m_dWidth, axis.m_title.m_border.m_color1, axis.m_title.m_border.m_color2, false);
            }

            if (axis.anevj != null && axis.m_units != null)
            {
                if (!axisTextStarted)
                {
                    m_rd.InitializeXYDraw();
                }
                axisTextStarted = true;
                RectangleRD rect = new RectangleRD(axis.anevj.m_pnLocation.X - (axis.m_units.m_rectTextMeasured.Width / 2),
                    axis.anevj.m_pnLocation.Y - (axis.m_units.m_rectTextMeasured.Height / 2), axis.m_units.m_rectTextMeasured.Width, axis.m_units.m_rectTextMeasured.Height);
                m_PaintRectangle(rect, new PointFloat(0.5f, 0.5f), axis.m_units.m_fill, false, RectangleRD.Empty, axis.anevj.amvlz,
                    axis.m_units.m_border.m_style, (float)axis.m_units.m_border.m_dWidth, axis.m_units.m_border.m_color1, axis.m_units.m_border.m_color2, false);
            }
            // These states are set only when a title or units box was drawn.
            if (axisTextStarted)
            {
                m_rd.SetTransform(TransformState.View, m_view3D.m_camera.m_viewMtx);
                m_rd.SetTransform(TransformState.Projection, m_view3D.m_camera.anbdo);
                m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ZEnable, tasic.amvfq);
                m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ZWriteEnable, true);
            }
            amxtm(true);

            // The outputs are the axis's own cached objects. They are replaced, or in the case of
            // the labels list cleared in place, on the next rebuild.
            labels = axis.anevf;
            titleText = axis.anevi;
            unitsText = axis.anevj;
            titleShadows = axis.anevk;
            unitsShadows = axis.anevl;

        }
}
}
