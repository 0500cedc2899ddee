using System;
using System.Collections.Generic;
using SharpDX;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.Common.InternalExtensions;
using AxisXOrientationPlane = ElvaRo.WPF.Charting.PlaneXAxis3D; // the axes' m_orientationPlane types
using AxisYOrientationPlane = ElvaRo.WPF.Charting.PlaneYAxis3D;
using AxisZOrientationPlane = ElvaRo.WPF.Charting.PlaneZAxis3D;

namespace ElvaRo.WPF.Charting
{
    partial class LightningChart
    {
        /// <summary>
        /// Draws one 3D axis and hands back its text items, which the caller draws in one batch.
        /// When the draw data is dirty, missing, or needs refreshing, it rebuilds the geometry,
        /// ticks, labels, title and units. It then always draws the cached draw data and the title
        /// and units backgrounds. The returned lists and items belong to the axis and are reused on
        /// later calls.
        /// </summary>
        private void Draw3DAxis(Axis3DBase axis, out List<BatchTextDrawItem> labelTexts, out BatchTextDrawItem unitsText, out List<BatchTextDrawItem> unitsTextShadow, out BatchTextDrawItem titleText, out List<BatchTextDrawItem> titleTextShadow)
        {
            labelTexts = null;
            unitsText = null;
            unitsTextShadow = null;
            titleText = null;
            titleTextShadow = null;
            if (m_view3D == null)
            {
                OnChartMessage(MessageSeverity.Debug, MessageType.NullReference, m_view3D, "3DAxis was not drawn as there was no 3D view");
                return;
            }

            if (axis != null)
                axis.SetNewParent(m_view3D);

            // With no active view, nothing is rebuilt. The text items cached from the last rebuild
            // are returned, and labels stay null.
            if (rbiwc == null) // just for setting the axes
            {
                labelTexts = null;
                unitsText = axis.m_drawDataX2;
                unitsTextShadow = axis.m_drawDataGridMinors;
                titleText = axis.m_drawDataX1;
                titleTextShadow = axis.m_drawDataBackgroundMinors;
                return; 
            }

            bool bAxisSharesView = false;
            
            // Rebuild when the draw data is dirty, has never been built, the title asked for a
            // refresh, or the axis is blinking. Blink changes the color on every frame, so a
            // blinking axis is rebuilt on every call.
            if (axis.m_recreateGraphicsDeviceIndepentDrawData || axis.m_drawDataBackground2 == null || 
                (axis.m_title != null && axis.m_title.m_bForceRedraw) || 
                (axis.m_bUserInteraction && axis.m_mouseHighlight == Highlight.Blink) || 
                bAxisSharesView)
            {
                Views.View3D.BoundBox3D bBox = rbiwc.GetViewBoundBox();

                // Cached text is cleared before the rebuild. Title and units are only re-created
                // when visible, so a hidden title or units is returned as null rather than as a
                // stale item.
                unitsText = null;
                titleText = null;
                unitsTextShadow = null;
                titleTextShadow = null;
                axis.m_drawDataX1 = null;
                axis.m_drawDataBackgroundMinors = null;
                axis.m_drawDataX2 = null;
                axis.m_drawDataGridMinors = null;

                DrawData ddAxis = null;
                DrawData ddDragNibBegin = null;
                DrawData ddDragNibEnd = null;
                // The label list is reused across rebuilds. Clearing it keeps only this pass's
                // labels.
                axis.m_drawDataBackgroundMajors.Clear();

                int argbAxis = axis.m_axisColor.ToArgb();
                // Both nibs start in the drag-nib color. Only the nib under the mouse, or the one
                // being dragged, is recolored below.
                int argbHighlightBeginNib = axis.m_axisDragNib.m_colorRD.ToArgb();
                int argbHighlightEndNib = axis.m_axisDragNib.m_colorRD.ToArgb();
                int iNibSize = 6;
                double dSpanAxis = 0;

                if (axis.m_mouseHighlight != Highlight.None)
                {
                    bool bMouseOverBeginNib = axis.m_eInteractionModeX == ElvaRo.WPF.Charting.Axes.Axis3DBase.AxisHitArea.GreaterNib || axis.m_eInteractionModeX2 == ElvaRo.WPF.Charting.Axes.Axis3DBase.AxisDragMode.ScaleMinimum;
                    bool bMouseOverEndNib = axis.m_eInteractionModeX == ElvaRo.WPF.Charting.Axes.Axis3DBase.AxisHitArea.LesserNib || axis.m_eInteractionModeX2 == ElvaRo.WPF.Charting.Axes.Axis3DBase.AxisDragMode.ScaleMaximum;
                    bool bMouseOverAxis = axis.m_eInteractionModeX == ElvaRo.WPF.Charting.Axes.Axis3DBase.AxisHitArea.Axis || axis.m_eInteractionModeX2 == ElvaRo.WPF.Charting.Axes.Axis3DBase.AxisDragMode.Scroll;

                    if (axis.m_mouseHighlight == Highlight.Blink)
                    {
                        // Every blinking axis adds one to the active effect count during its
                        // rebuild.
                        rbixa++;

                        // The begin and end nibs are never highlighted together, and neither is
                        // highlighted while the whole axis is dragged. The axis line is not
                        // highlighted while a nib is dragged.
                        if (bMouseOverBeginNib && axis.m_eInteractionModeX2 != Axis3DBase.AxisDragMode.Scroll)
                        {
                            argbHighlightBeginNib = rbiwi.ToArgb();
                        }
                        else if (bMouseOverEndNib && axis.m_eInteractionModeX2 != Axis3DBase.AxisDragMode.Scroll)
                        {
                            argbHighlightEndNib = rbiwi.ToArgb();
                        }
                        if (bMouseOverAxis && axis.m_eInteractionModeX2 != Axis3DBase.AxisDragMode.ScaleMaximum &&
                            axis.m_eInteractionModeX2 != Axis3DBase.AxisDragMode.ScaleMinimum)
                        {
                            argbAxis = rbiwi.ToArgb();
                        }
                    }
                    else
                    {
                        if (bMouseOverBeginNib && axis.m_eInteractionModeX2 != Axis3DBase.AxisDragMode.Scroll)
                        {
                            argbHighlightBeginNib = InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient).ToArgb();
                        }
                        else if (bMouseOverEndNib && axis.m_eInteractionModeX2 != Axis3DBase.AxisDragMode.Scroll)
                        {
                            argbHighlightEndNib = InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient).ToArgb();
                        }
                        if (bMouseOverAxis && axis.m_eInteractionModeX2 != Axis3DBase.AxisDragMode.ScaleMaximum &&
                            axis.m_eInteractionModeX2 != Axis3DBase.AxisDragMode.ScaleMinimum)
                        {
                            argbAxis = InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient).ToArgb();
                        }
                    }
                }

                int iVertices = 0;
                m_rd.Initialize3DAxisDrawData(argbAxis, argbHighlightBeginNib, argbHighlightEndNib, iNibSize, axis.m_bReversed, out ddAxis, out ddDragNibBegin, out ddDragNibEnd);

                Vector3 vAxisLeft = new Vector3();
                Vector3 vAxisRight = new Vector3();
                Vector3 vMinTickParallel;
                Vector3 vMaxTickParallel;
                Vector3 vMinTickNormal;
                Vector3 vMaxTickNormal;
                Vector3 vNibBegin1;
                Vector3 vNibBegin2;
                Vector3 vNibBegin3;
                Vector3 vNibBegin4;
                Vector3 vNibEnd1;
                Vector3 vNibEnd2;
                Vector3 vNibEnd3;
                Vector3 vNibEnd4;
                Vector3 vMinorTickStart;
                Vector3 vMinorTickEnd;
                Vector3 vWheelMin;
                Vector3 vWheelMax;
                Vector3 vTitleLeft = new Vector3();
                Vector3 vTitleParallel;
                Vector3 vUnitsLeft = new Vector3();
                Vector3 vUnitsParallel;
                bool bFacingLeft = true;

                float fTickLabelOffsetLocal = 0;
                float fTickOffsetX = 0;
                float fTickOffsetZ = 0;

                float fTickOffsetXLong = 0;
                float fTickOffsetZLong = 0;

                float fCoordAxisLeftX = 0;
                float fCoordAxisTopLeftY = 0;
                float fCoordAxisTopLeftZ = 0;

                // The axis thickness sets the tick offset. Outside shifts ticks by the full
                // thickness and AtCorner by half: thickness 4 gives -4 or -2. Inside leaves the
                // offset at 0.
                float fFontSize2 = (float)axis.m_dAxisThickness;

                bool bAlignTitleOutsideDisp = false;
                bool bAlignUnitsOutsideDisp = false;
                float fTitleAxisDist = 0;
                float fUnitsAxisDist = 0;

                // Units alignment and distance are read only inside this block. When there is no
                // title, units keep distance 0 and the inside alignment.
                if (axis.m_title != null)
                {
                    if (axis.m_title != null)
                    {
                        bAlignTitleOutsideDisp = (axis.m_title.Alignment == AxisTitleAlignment3D.OutsideBeginning) || (axis.m_title.Alignment == AxisTitleAlignment3D.OutsideCenter) || (axis.m_title.Alignment == AxisTitleAlignment3D.OutsideEnd);
                        fTitleAxisDist = (float)axis.m_title.m_dDistanceToAxis;
                    }

                    if (axis.m_units != null)
                    {
                        bAlignUnitsOutsideDisp = (axis.m_units.Alignment == AxisTitleAlignment3D.OutsideBeginning) || (axis.m_units.Alignment == AxisTitleAlignment3D.OutsideCenter) || (axis.m_units.Alignment == AxisTitleAlignment3D.OutsideEnd);
                        fUnitsAxisDist = (float)axis.m_units.m_dDistanceToAxis;
                    }
                }


                // Major tick length is also how far labels sit from the axis. Minor tick length
                // feeds the long X offset.
                if (axis.m_majorTickStyle != null)
                {
                    fTickLabelOffsetLocal = axis.m_majorTickStyle.m_iLineLength;
                }
                if (axis.m_minorTickStyle != null)
                {
                    fTickOffsetXLong = axis.m_minorTickStyle.m_iLineLength;
                }

                Plane3D plane = Plane3D.XY;


                // For each location, the axis runs along one box edge. The fCoordAxis fields hold
                // that edge's fixed coordinates in the other two dimensions; the coordinate along
                // the axis is replaced for each tick later. The title and units offset vectors
                // flip sign so that Outside always points away from the box, on the plane the axis
                // is oriented in.
                if (axis.m_dimension == AxisDimension3D.X)
                {
                    AxisX3D axis2 = (AxisX3D)axis;
                    dSpanAxis = rbiwc.m_dimensions.m_dWidth;

                    if (axis2.m_location == AxisXLocation3D.TopFront)
                    {
                        vAxisLeft = bBox.LeftTopNear;
                        vAxisRight = bBox.RightTopNear;
                        fCoordAxisTopLeftY = bBox.LeftTopNear.Y;
                        fCoordAxisTopLeftZ = bBox.LeftTopNear.Z;

                        if (axis2.m_orientationPlane == AxisXOrientationPlane.XY)
                        {
                            plane = Plane3D.XY;

                            if (axis.m_alignment == AxisAlignment3D.Outside)
                                fTickOffsetX = -fFontSize2;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                fTickOffsetX = -fFontSize2 / 2;

                            GetTickOffsetConstants(axis, out fTickOffsetZLong, out fTickOffsetZ, AxisAlignment3D.Inside);
                            // At a top edge in the XY plane, Outside moves the title up (+Y).
                            // Bottom edges use the opposite signs.
                            if (bAlignTitleOutsideDisp)
                                vTitleLeft = new Vector3(0, fTitleAxisDist, 0);
                            else
                                vTitleLeft = new Vector3(0, -fTitleAxisDist, 0);

                            if (bAlignUnitsOutsideDisp)
                                vUnitsLeft = new Vector3(0, fUnitsAxisDist, 0);
                            else
                                vUnitsLeft = new Vector3(0, -fUnitsAxisDist, 0);
                        }
                        else //AxisXOrientationPlane.XZ
                        {
                            plane = Plane3D.XZ;

                            if (axis.m_alignment == AxisAlignment3D.Outside)
                                fTickOffsetX = -fFontSize2;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                fTickOffsetX = -fFontSize2 / 2;

                            GetTickStyleDisplacements(axis, out fTickOffsetZLong, out fTickOffsetZ, AxisAlignment3D.Outside);
                            if (bAlignTitleOutsideDisp)
                                vTitleLeft = new Vector3(0, 0, -fTitleAxisDist);
                            else
                                vTitleLeft = new Vector3(0, 0, fTitleAxisDist);

                            if (bAlignUnitsOutsideDisp)
                                vUnitsLeft = new Vector3(0, 0, -fUnitsAxisDist);
                            else
                                vUnitsLeft = new Vector3(0, 0, fUnitsAxisDist);
                        }
                    }
                    else if (axis2.m_location == AxisXLocation3D.TopBack)
                    {
                        vAxisLeft = bBox.LeftTopFar;
                        vAxisRight = bBox.RightTopFar;
                        fCoordAxisTopLeftY = bBox.LeftTopFar.Y;
                        fCoordAxisTopLeftZ = bBox.LeftTopFar.Z;

                        if (axis2.m_orientationPlane == AxisXOrientationPlane.XY)
                        {
                            plane = Plane3D.XY;

                            if (axis.m_alignment == AxisAlignment3D.Outside)
                                fTickOffsetX = -fFontSize2;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                fTickOffsetX = -fFontSize2 / 2;

                            GetTickOffsetConstants(axis, out fTickOffsetZLong, out fTickOffsetZ, AxisAlignment3D.Inside);
                            if (bAlignTitleOutsideDisp)
                                vTitleLeft = new Vector3(0, fTitleAxisDist, 0);
                            else
                                vTitleLeft = new Vector3(0, -fTitleAxisDist, 0);

                            if (bAlignUnitsOutsideDisp)
                                vUnitsLeft = new Vector3(0, fUnitsAxisDist, 0);
                            else
                                vUnitsLeft = new Vector3(0, -fUnitsAxisDist, 0);
                        }
                        else //AxisXOrientationPlane.XZ
                        {
                            plane = Plane3D.XZ;

                            if (axis.m_alignment == AxisAlignment3D.Outside)
                                fTickOffsetX = -fFontSize2;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                fTickOffsetX = -fFontSize2 / 2;

                            GetTickOffsetConstants(axis, out fTickOffsetZLong, out fTickOffsetZ, AxisAlignment3D.Inside);

                            if (bAlignTitleOutsideDisp)
                                vTitleLeft = new Vector3(0, 0, fTitleAxisDist);
                            else
                                vTitleLeft = new Vector3(0, 0, -fTitleAxisDist);

                            if (bAlignUnitsOutsideDisp)
                                vUnitsLeft = new Vector3(0, 0, fUnitsAxisDist);
                            else
                                vUnitsLeft = new Vector3(0, 0, -fUnitsAxisDist);
                        }
                    }

                    else if (axis2.m_location == AxisXLocation3D.BottomFront)
                    {
                        vAxisLeft = bBox.LeftBottomNear;
                        vAxisRight = bBox.RightBottomNear;
                        fCoordAxisTopLeftY = bBox.LeftBottomNear.Y;
                        fCoordAxisTopLeftZ = bBox.LeftBottomNear.Z;

                        if (axis2.m_orientationPlane == AxisXOrientationPlane.XY)
                        {
                            plane = Plane3D.XY;

                            if (axis.m_alignment == AxisAlignment3D.Outside)
                                fTickOffsetX = -fFontSize2;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                fTickOffsetX = -fFontSize2 / 2;

                            GetTickStyleDisplacements(axis, out fTickOffsetZLong, out fTickOffsetZ, AxisAlignment3D.Outside);
                            if (bAlignTitleOutsideDisp)
                                vTitleLeft = new Vector3(0, -fTitleAxisDist, 0);
                            else
                                vTitleLeft = new Vector3(0, fTitleAxisDist, 0);

                            if (bAlignUnitsOutsideDisp)
                                vUnitsLeft = new Vector3(0, -fUnitsAxisDist, 0);
                            else
                                vUnitsLeft = new Vector3(0, fUnitsAxisDist, 0);
                        }
                        else //AxisXOrientationPlane.XZ
                        {
                            plane = Plane3D.XZ;

                            if (axis.m_alignment == AxisAlignment3D.Outside)
                                fTickOffsetX = -fFontSize2;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                fTickOffsetX = -fFontSize2 / 2;

                            GetTickStyleDisplacements(axis, out fTickOffsetZLong, out fTickOffsetZ, AxisAlignment3D.Outside);
                            if (bAlignTitleOutsideDisp)
                                vTitleLeft = new Vector3(0, 0, -fTitleAxisDist);
                            else
                                vTitleLeft = new Vector3(0, 0, fTitleAxisDist);

                            if (bAlignUnitsOutsideDisp)
                                vUnitsLeft = new Vector3(0, 0, -fUnitsAxisDist);
                            else
                                vUnitsLeft = new Vector3(0, 0, fUnitsAxisDist);
                        }
                    }
                    else if (axis2.m_location == AxisXLocation3D.BottomBack)
                    {
                        vAxisLeft = bBox.LeftBottomFar;
                        vAxisRight = bBox.RightBottomFar;
                        fCoordAxisTopLeftY = bBox.LeftBottomFar.Y;
                        fCoordAxisTopLeftZ = bBox.LeftBottomFar.Z;

                        if (axis2.m_orientationPlane == AxisXOrientationPlane.XY)
                        {
                            plane = Plane3D.XY;

                            if (axis.m_alignment == AxisAlignment3D.Outside)
                                fTickOffsetX = -fFontSize2;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                fTickOffsetX = -fFontSize2 / 2;

                            GetTickStyleDisplacements(axis, out fTickOffsetZLong, out fTickOffsetZ, AxisAlignment3D.Outside);
                            if (bAlignTitleOutsideDisp)
                                vTitleLeft = new Vector3(0, -fTitleAxisDist, 0);
                            else
                                vTitleLeft = new Vector3(0, fTitleAxisDist, 0);

                            if (bAlignUnitsOutsideDisp)
                                vUnitsLeft = new Vector3(0, -fUnitsAxisDist, 0);
                            else
                                vUnitsLeft = new Vector3(0, fUnitsAxisDist, 0);
                        }
                        else //AxisXOrientationPlane.XZ
                        {
                            plane = Plane3D.XZ;

                            if (axis.m_alignment == AxisAlignment3D.Outside)
                                fTickOffsetX = -fFontSize2;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                fTickOffsetX = -fFontSize2 / 2;

                            GetTickOffsetConstants(axis, out fTickOffsetZLong, out fTickOffsetZ, AxisAlignment3D.Inside);
                            if (bAlignTitleOutsideDisp)
                                vTitleLeft = new Vector3(0, 0, fTitleAxisDist);
                            else
                                vTitleLeft = new Vector3(0, 0, -fTitleAxisDist);

                            if (bAlignUnitsOutsideDisp)
                                vUnitsLeft = new Vector3(0, 0, fUnitsAxisDist);
                            else
                                vUnitsLeft = new Vector3(0, 0, -fUnitsAxisDist);
                        }
                    }
                }
                else
                    if (axis.m_dimension == AxisDimension3D.Y)
                    {
                        AxisY3D axis2 = (AxisY3D)axis;
                        dSpanAxis = rbiwc.m_dimensions.m_dHeight;

                        if (axis2.m_location == AxisYLocation3D.FrontLeft)
                        {
                            vAxisLeft = bBox.LeftBottomNear;
                            vAxisRight = bBox.LeftTopNear;
                            fCoordAxisLeftX = bBox.LeftTopNear.X;
                            fCoordAxisTopLeftZ = bBox.LeftTopNear.Z;

                            if (axis2.m_orientationPlane == AxisYOrientationPlane.XY)
                            {
                                plane = Plane3D.XY;

                                if (axis.m_alignment == AxisAlignment3D.Outside)
                                    fTickOffsetX = -fFontSize2;
                                else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                    fTickOffsetX = -fFontSize2 / 2;

                                GetTickStyleDisplacements(axis, out fTickOffsetZLong, out fTickOffsetZ, AxisAlignment3D.Outside);
                                if (bAlignTitleOutsideDisp)
                                    vTitleLeft = new Vector3(-fTitleAxisDist, 0, 0);
                                else
                                    vTitleLeft = new Vector3(fTitleAxisDist, 0, 0);

                                if (bAlignUnitsOutsideDisp)
                                    vUnitsLeft = new Vector3(-fUnitsAxisDist, 0, 0);
                                else
                                    vUnitsLeft = new Vector3(fUnitsAxisDist, 0, 0);
                            }
                            else //AxisYOrientationPlane.YZ
                            {
                                plane = Plane3D.YZ;

                                if (axis.m_alignment == AxisAlignment3D.Outside)
                                    fTickOffsetX = -fFontSize2;
                                else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                    fTickOffsetX = -fFontSize2 / 2;

                                GetTickStyleDisplacements(axis, out fTickOffsetZLong, out fTickOffsetZ, AxisAlignment3D.Outside);
                                if (bAlignTitleOutsideDisp)
                                    vTitleLeft = new Vector3(0, 0, -fTitleAxisDist);
                                else
                                    vTitleLeft = new Vector3(0, 0, fTitleAxisDist);

                                if (bAlignUnitsOutsideDisp)
                                    vUnitsLeft = new Vector3(0, 0, -fUnitsAxisDist);
                                else
                                    vUnitsLeft = new Vector3(0, 0, fUnitsAxisDist);
                            }
                        }
                        else if (axis2.m_location == AxisYLocation3D.FrontRight)
                        {
                            vAxisLeft = bBox.RightBottomNear;
                            vAxisRight = bBox.RightTopNear;
                            fCoordAxisLeftX = bBox.RightTopNear.X;
                            fCoordAxisTopLeftZ = bBox.RightTopNear.Z;

                            if (axis2.m_orientationPlane == AxisYOrientationPlane.XY)
                            {
                                plane = Plane3D.XY;

                                if (axis.m_alignment == AxisAlignment3D.Outside)
                                    fTickOffsetX = -fFontSize2;
                                else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                    fTickOffsetX = -fFontSize2 / 2;

                                GetTickOffsetConstants(axis, out fTickOffsetZLong, out fTickOffsetZ, AxisAlignment3D.Inside);
                                if (bAlignTitleOutsideDisp)
                                    vTitleLeft = new Vector3(fTitleAxisDist, 0, 0);
                                else
                                    vTitleLeft = new Vector3(-fTitleAxisDist, 0, 0);

                                if (bAlignUnitsOutsideDisp)
                                    vUnitsLeft = new Vector3(fUnitsAxisDist, 0, 0);
                                else
                                    vUnitsLeft = new Vector3(-fUnitsAxisDist, 0, 0);
                            }
                            else //AxisYOrientationPlane.YZ
                            {
                                plane = Plane3D.YZ;

                                if (axis.m_alignment == AxisAlignment3D.Outside)
                                    fTickOffsetX = -fFontSize2;
                                else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                    fTickOffsetX = -fFontSize2 / 2;

                                GetTickStyleDisplacements(axis, out fTickOffsetZLong, out fTickOffsetZ, AxisAlignment3D.Outside);
                                if (bAlignTitleOutsideDisp)
                                    vTitleLeft = new Vector3(0, 0, -fTitleAxisDist);
                                else
                                    vTitleLeft = new Vector3(0, 0, fTitleAxisDist);

                                if (bAlignUnitsOutsideDisp)
                                    vUnitsLeft = new Vector3(0, 0, -fUnitsAxisDist);
                                else
                                    vUnitsLeft = new Vector3(0, 0, fUnitsAxisDist);
                            }
                        }
                        else if (axis2.m_location == AxisYLocation3D.BackLeft)
                        {
                            vAxisLeft = bBox.LeftBottomFar;
                            vAxisRight = bBox.LeftTopFar;
                            fCoordAxisLeftX = bBox.LeftTopFar.X;
                            fCoordAxisTopLeftZ = bBox.LeftTopFar.Z;

                            if (axis2.m_orientationPlane == AxisYOrientationPlane.XY)
                            {
                                plane = Plane3D.XY;

                                if (axis.m_alignment == AxisAlignment3D.Outside)
                                    fTickOffsetX = -fFontSize2;
                                else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                    fTickOffsetX = -fFontSize2 / 2;

                                GetTickStyleDisplacements(axis, out fTickOffsetZLong, out fTickOffsetZ, AxisAlignment3D.Outside);
                                if (bAlignTitleOutsideDisp)
                                    vTitleLeft = new Vector3(-fTitleAxisDist, 0, 0);
                                else
                                    vTitleLeft = new Vector3(fTitleAxisDist, 0, 0);

                                if (bAlignUnitsOutsideDisp)
                                    vUnitsLeft = new Vector3(-fUnitsAxisDist, 0, 0);
                                else
                                    vUnitsLeft = new Vector3(fUnitsAxisDist, 0, 0);
                            }
                            else //AxisYOrientationPlane.YZ
                            {
                                plane = Plane3D.YZ;

                                if (axis.m_alignment == AxisAlignment3D.Outside)
                                    fTickOffsetX = -fFontSize2;
                                else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                    fTickOffsetX = -fFontSize2 / 2;

                                GetTickOffsetConstants(axis, out fTickOffsetZLong, out fTickOffsetZ, AxisAlignment3D.Inside);
                                if (bAlignTitleOutsideDisp)
                                    vTitleLeft = new Vector3(0, 0, fTitleAxisDist);
                                else
                                    vTitleLeft = new Vector3(0, 0, -fTitleAxisDist);

                                if (bAlignUnitsOutsideDisp)
                                    vUnitsLeft = new Vector3(0, 0, fUnitsAxisDist);
                                else
                                    vUnitsLeft = new Vector3(0, 0, -fUnitsAxisDist);
                            }
                        }
                        else if (axis2.m_location == AxisYLocation3D.BackRight)
                        {
                            vAxisLeft = bBox.RightBottomFar;
                            vAxisRight = bBox.RightTopFar;
                            fCoordAxisLeftX = bBox.RightTopFar.X;
                            fCoordAxisTopLeftZ = bBox.RightTopFar.Z;

                            if (axis2.m_orientationPlane == AxisYOrientationPlane.XY)
                            {
                                plane = Plane3D.XY;

                                if (axis.m_alignment == AxisAlignment3D.Outside)
                                    fTickOffsetX = -fFontSize2;
                                else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                    fTickOffsetX = -fFontSize2 / 2;

                                GetTickOffsetConstants(axis, out fTickOffsetZLong, out fTickOffsetZ, AxisAlignment3D.Inside);
                                if (bAlignTitleOutsideDisp)
                                    vTitleLeft = new Vector3(fTitleAxisDist, 0, 0);
                                else
                                    vTitleLeft = new Vector3(-fTitleAxisDist, 0, 0);

                                if (bAlignUnitsOutsideDisp)
                                    vUnitsLeft = new Vector3(fUnitsAxisDist, 0, 0);
                                else
                                    vUnitsLeft = new Vector3(-fUnitsAxisDist, 0, 0);
                            }
                            else //AxisYOrientationPlane.YZ
                            {
                                plane = Plane3D.YZ;

                                if (axis.m_alignment == AxisAlignment3D.Outside)
                                    fTickOffsetX = -fFontSize2;
                                else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                    fTickOffsetX = -fFontSize2 / 2;

                                GetTickOffsetConstants(axis, out fTickOffsetZLong, out fTickOffsetZ, AxisAlignment3D.Inside);
                                if (bAlignTitleOutsideDisp)
                                    vTitleLeft = new Vector3(0, 0, fTitleAxisDist);
                                else
                                    vTitleLeft = new Vector3(0, 0, -fTitleAxisDist);

                                if (bAlignUnitsOutsideDisp)
                                    vUnitsLeft = new Vector3(0, 0, fUnitsAxisDist);
                                else
                                    vUnitsLeft = new Vector3(0, 0, -fUnitsAxisDist);
                            }
                        }

                    }
                    else if (axis.m_dimension == AxisDimension3D.Z)
                    {
                        AxisZ3D axis2 = (AxisZ3D)axis;
                        dSpanAxis = rbiwc.m_dimensions.m_dDepth;

                        if (axis2.m_location == AxisZLocation3D.TopLeft)
                        {
                            vAxisLeft = bBox.LeftTopNear;
                            vAxisRight = bBox.LeftTopFar;
                            fCoordAxisLeftX = bBox.LeftTopNear.X;
                            fCoordAxisTopLeftY = bBox.LeftTopNear.Y;

                            if (axis2.m_orientationPlane == AxisZOrientationPlane.XZ)
                            {
                                plane = Plane3D.XZ;

                                if (axis.m_alignment == AxisAlignment3D.Outside)
                                    fTickOffsetX = -fFontSize2;
                                else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                    fTickOffsetX = -fFontSize2 / 2;

                                GetTickStyleDisplacements(axis, out fTickOffsetZLong, out fTickOffsetZ, AxisAlignment3D.Outside);
                                if (bAlignTitleOutsideDisp)
                                    vTitleLeft = new Vector3(-fTitleAxisDist, 0, 0);
                                else
                                    vTitleLeft = new Vector3(fTitleAxisDist, 0, 0);

                                if (bAlignUnitsOutsideDisp)
                                    vUnitsLeft = new Vector3(-fUnitsAxisDist, 0, 0);
                                else
                                    vUnitsLeft = new Vector3(fUnitsAxisDist, 0, 0);
                            }
                            else //AxisZOrientationPlane.YZ
                            {
                                plane = Plane3D.YZ;

                                if (axis.m_alignment == AxisAlignment3D.Outside)
                                    fTickOffsetX = -fFontSize2;
                                else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                    fTickOffsetX = -fFontSize2 / 2;

                                GetTickOffsetConstants(axis, out fTickOffsetZLong, out fTickOffsetZ, AxisAlignment3D.Inside);
                                if (bAlignTitleOutsideDisp)
                                    vTitleLeft = new Vector3(0, fTitleAxisDist, 0);
                                else
                                    vTitleLeft = new Vector3(0, -fTitleAxisDist, 0);

                                if (bAlignUnitsOutsideDisp)
                                    vUnitsLeft = new Vector3(0, fUnitsAxisDist, 0);
                                else
                                    vUnitsLeft = new Vector3(0, -fUnitsAxisDist, 0);
                            }
                        }
                        // This is a plain if rather than else-if. Each location matches only one
                        // branch, so the result is the same.
                        if (axis2.m_location == AxisZLocation3D.TopRight)
                        {
                            vAxisLeft = bBox.RightTopNear;
                            vAxisRight = bBox.RightTopFar;
                            fCoordAxisLeftX = bBox.RightTopNear.X;
                            fCoordAxisTopLeftY = bBox.RightTopNear.Y;

                            if (axis2.m_orientationPlane == AxisZOrientationPlane.XZ)
                            {
                                plane = Plane3D.XZ;

                                if (axis.m_alignment == AxisAlignment3D.Outside)
                                    fTickOffsetX = -fFontSize2;
                                else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                    fTickOffsetX = -fFontSize2 / 2;

                                GetTickOffsetConstants(axis, out fTickOffsetZLong, out fTickOffsetZ, AxisAlignment3D.Inside);
                                if (bAlignTitleOutsideDisp)
                                    vTitleLeft = new Vector3(fTitleAxisDist, 0, 0);
                                else
                                    vTitleLeft = new Vector3(-fTitleAxisDist, 0, 0);

                                if (bAlignUnitsOutsideDisp)
                                    vUnitsLeft = new Vector3(fUnitsAxisDist, 0, 0);
                                else
                                    vUnitsLeft = new Vector3(-fUnitsAxisDist, 0, 0);
                            }
                            else //AxisZOrientationPlane.YZ
                            {
                                plane = Plane3D.YZ;

                                if (axis.m_alignment == AxisAlignment3D.Outside)
                                    fTickOffsetX = -fFontSize2;
                                else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                    fTickOffsetX = -fFontSize2 / 2;

                                GetTickOffsetConstants(axis, out fTickOffsetZLong, out fTickOffsetZ, AxisAlignment3D.Inside);
                                if (bAlignTitleOutsideDisp)
                                    vTitleLeft = new Vector3(0, fTitleAxisDist, 0);
                                else
                                    vTitleLeft = new Vector3(0, -fTitleAxisDist, 0);

                                if (bAlignUnitsOutsideDisp)
                                    vUnitsLeft = new Vector3(0, fUnitsAxisDist, 0);
                                else
                                    vUnitsLeft = new Vector3(0, -fUnitsAxisDist, 0);
                            }
                        }


                        if (axis2.m_location == AxisZLocation3D.BottomLeft)
                        {
                            vAxisLeft = bBox.LeftBottomNear;
                            vAxisRight = bBox.LeftBottomFar;
                            fCoordAxisLeftX = bBox.LeftBottomNear.X;
                            fCoordAxisTopLeftY = bBox.LeftBottomNear.Y;

                            if (axis2.m_orientationPlane == AxisZOrientationPlane.XZ)
                            {
                                plane = Plane3D.XZ;

                                if (axis.m_alignment == AxisAlignment3D.Outside)
                                    fTickOffsetX = -fFontSize2;
                                else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                    fTickOffsetX = -fFontSize2 / 2;

                                GetTickStyleDisplacements(axis, out fTickOffsetZLong, out fTickOffsetZ, AxisAlignment3D.Outside);
                                if (bAlignTitleOutsideDisp)
                                    vTitleLeft = new Vector3(-fTitleAxisDist, 0, 0);
                                else
                                    vTitleLeft = new Vector3(fTitleAxisDist, 0, 0);

                                if (bAlignUnitsOutsideDisp)
                                    vUnitsLeft = new Vector3(-fUnitsAxisDist, 0, 0);
                                else
                                    vUnitsLeft = new Vector3(fUnitsAxisDist, 0, 0);
                            }
                            else //AxisZOrientationPlane.YZ
                            {
                                plane = Plane3D.YZ;

                                if (axis.m_alignment == AxisAlignment3D.Outside)
                                    fTickOffsetX = -fFontSize2;
                                else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                    fTickOffsetX = -fFontSize2 / 2;

                                GetTickStyleDisplacements(axis, out fTickOffsetZLong, out fTickOffsetZ, AxisAlignment3D.Outside);
                                if (bAlignTitleOutsideDisp)
                                    vTitleLeft = new Vector3(0, -fTitleAxisDist, 0);
                                else
                                    vTitleLeft = new Vector3(0, fTitleAxisDist, 0);

                                if (bAlignUnitsOutsideDisp)
                                    vUnitsLeft = new Vector3(0, -fUnitsAxisDist, 0);
                                else
                                    vUnitsLeft = new Vector3(0, fUnitsAxisDist, 0);
                            }
                        }
                        if (axis2.m_location == AxisZLocation3D.BottomRight)
                        {
                            vAxisLeft = bBox.RightBottomNear;
                            vAxisRight = bBox.RightBottomFar;
                            fCoordAxisLeftX = bBox.RightBottomNear.X;
                            fCoordAxisTopLeftY = bBox.RightBottomNear.Y;

                            if (axis2.m_orientationPlane == AxisZOrientationPlane.XZ)
                            {
                                plane = Plane3D.XZ;

                                if (axis.m_alignment == AxisAlignment3D.Outside)
                                    fTickOffsetX = -fFontSize2;
                                else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                    fTickOffsetX = -fFontSize2 / 2;

                                GetTickOffsetConstants(axis, out fTickOffsetZLong, out fTickOffsetZ, AxisAlignment3D.Inside);
                                if (bAlignTitleOutsideDisp)
                                    vTitleLeft = new Vector3(fTitleAxisDist, 0, 0);
                                else
                                    vTitleLeft = new Vector3(-fTitleAxisDist, 0, 0);

                                if (bAlignUnitsOutsideDisp)
                                    vUnitsLeft = new Vector3(fUnitsAxisDist, 0, 0);
                                else
                                    vUnitsLeft = new Vector3(-fUnitsAxisDist, 0, 0);
                            }
                            else //AxisZOrientationPlane.YZ
                            {
                                plane = Plane3D.YZ;

                                if (axis.m_alignment == AxisAlignment3D.Outside)
                                    fTickOffsetX = -fFontSize2;
                                else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                    fTickOffsetX = -fFontSize2 / 2;

                                GetTickStyleDisplacements(axis, out fTickOffsetZLong, out fTickOffsetZ, AxisAlignment3D.Outside);
                                if (bAlignTitleOutsideDisp)
                                    vTitleLeft = new Vector3(0, -fTitleAxisDist, 0);
                                else
                                    vTitleLeft = new Vector3(0, fTitleAxisDist, 0);

                                if (bAlignUnitsOutsideDisp)
                                    vUnitsLeft = new Vector3(0, -fUnitsAxisDist, 0);
                                else
                                    vUnitsLeft = new Vector3(0, fUnitsAxisDist, 0);
                            }
                        }

                    }

                // The endpoints are nudged 0.25 toward the camera so the axis line does not
                // z-fight with the box edges. Ticks use 0.5 so they sit in front of the axis line.
                vAxisLeft = rbiwc.MoveTowardsCamera(vAxisLeft, 0.25f);
                vAxisRight = rbiwc.MoveTowardsCamera(vAxisRight, 0.25f);




                // Setting of axis position drawing data / And calculating real positions while doing this
                ProjectAxisToPlane(axis, vAxisLeft, vAxisRight, plane, fFontSize2, fTickOffsetX, fTickLabelOffsetLocal,
                    fTickOffsetZLong, fTickOffsetXLong, fTickOffsetZ,
                    out vMinTickParallel, out vMaxTickParallel, out vMinTickNormal, out vMaxTickNormal,
                    out vNibBegin1, out vNibBegin2, out vNibBegin3, out vNibBegin4,
                    out vNibEnd1, out vNibEnd2, out vNibEnd3, out vNibEnd4,
                    out vTitleParallel, out vUnitsParallel,
                    out vMinorTickStart, out vMinorTickEnd, out vWheelMin, out vWheelMax);

                m_rd.Update3DAxisPosition(ref ddAxis, ref iVertices, 
                    ref vMinTickParallel, ref vMaxTickParallel, ref vMinTickNormal, ref vMaxTickNormal,
                    ref rbiwc.m_camera.cameraLocation, bFacingLeft);

                // Hit boxes for the axis and its wheel area are refreshed from the projected
                // points on every rebuild.
                axis.m_axisAreaBB = new BoundingBox(vMinTickParallel, vMaxTickNormal);
                axis.m_axisLineBB = new BoundingBox(vWheelMin, vWheelMax);

                if (axis.m_bAllowMouseScaling)
                {
                    iVertices = 0;
                    m_rd.Update3DAxisNibPosition(ref ddDragNibBegin, ref iVertices, ref vNibBegin1,
                        ref vNibBegin2, ref vNibBegin3, ref vNibBegin4, 
                        ref rbiwc.m_camera.cameraLocation, bFacingLeft);

                    // When reversed, the begin and end nib hit boxes swap, so the box named Begin
                    // follows the axis direction rather than the geometry order.
                    if (axis.m_bReversed)
                    {
                        axis.m_axisDragNibGreaterBB = new BoundingBox(vNibEnd1, vNibEnd3);
                        axis.m_axisDragNibLesserBB = new BoundingBox(vNibBegin1, vNibBegin3);
                    }
                    else
                    {
                        axis.m_axisDragNibGreaterBB = new BoundingBox(vNibBegin1, vNibBegin3);
                        axis.m_axisDragNibLesserBB = new BoundingBox(vNibEnd1, vNibEnd3);
                    }

                    iVertices = 0;
                    m_rd.Update3DAxisNibPosition(ref ddDragNibEnd, ref iVertices, ref vNibEnd1, ref vNibEnd2,
                        ref vNibEnd3, ref vNibEnd4, 
                        ref rbiwc.m_camera.cameraLocation, bFacingLeft);
                }

                // The half dimensions times the -1/0/1 origin factors, multiplied per component,
                // give a point on the axis edge around the box center. For example, width 200,
                // height 100, depth 100 with BottomFront (0,-1,-1) gives (0,-50,-50).
                Vector3 vGraphCenter = new Vector3(
                    (float)m_view3D.m_dimensions.m_dWidth / 2,
                    (float)m_view3D.m_dimensions.m_dHeight / 2,
                    (float)m_view3D.m_dimensions.m_dDepth / 2);

                Vector3 normal = new Vector3();
                Vector3 origin = new Vector3();
                if (axis is AxisX3D)
                {
                    AxisX3D axisx = axis as AxisX3D;
                    normal = (axis as AxisX3D).m_orientationPlane == AxisXOrientationPlane.XY ?
                        new Vector3(0, 0, 1) : new Vector3(0, 1, 0);

                    switch (axisx.m_location)
                    {
                        case AxisXLocation3D.BottomBack:
                            origin = new Vector3(0, -1, 1);
                            break;
                        case AxisXLocation3D.BottomFront:
                            origin = new Vector3(0, -1, -1);
                            break;
                        case AxisXLocation3D.TopBack:
                            origin = new Vector3(0, 1, 1);
                            break;
                        case AxisXLocation3D.TopFront:
                            origin = new Vector3(0, 1, -1);
                            break;
                    }
                }
                if (axis is AxisY3D)
                {
                    AxisY3D axisx = axis as AxisY3D;
                    normal = (axis as AxisY3D).m_orientationPlane == AxisYOrientationPlane.XY ?
                        new Vector3(0, 0, 1) : new Vector3(1, 0, 0);

                    switch (axisx.m_location)
                    {
                        case AxisYLocation3D.FrontLeft:
                            origin = new Vector3(-1, 0, -1);
                            break;
                        case AxisYLocation3D.BackLeft:
                            origin = new Vector3(-1, 0, 1);
                            break;
                        case AxisYLocation3D.FrontRight:
                            origin = new Vector3(1, 0, -1);
                            break;
                        case AxisYLocation3D.BackRight:
                            origin = new Vector3(1, 0, 1);
                            break;
                    }
                }
                if (axis is AxisZ3D)
                {
                    AxisZ3D axisx = axis as AxisZ3D;
                    normal = (axis as AxisZ3D).m_orientationPlane == AxisZOrientationPlane.XZ ?
                        new Vector3(0, 1, 0) : new Vector3(1, 0, 0);

                    switch (axisx.m_location)
                    {
                        case AxisZLocation3D.BottomRight:
                            origin = new Vector3(1, -1, 0);
                            break;
                        case AxisZLocation3D.BottomLeft:
                            origin = new Vector3(-1, -1, 0);
                            break;
                        case AxisZLocation3D.TopLeft:
                            origin = new Vector3(-1, 1, 0);
                            break;
                        case AxisZLocation3D.TopRight:
                            origin = new Vector3(1, 1, 0);
                            break;
                    }
                }

                // The plane through that edge point, with the orientation-plane normal, is stored
                // on the axis.
                axis.m_mouseDragPlane = new SharpDX.Plane(origin * vGraphCenter, normal);

                //  Tick lables and other calculations using transformation values

                string strLabelString = "0";

                string strDefaultLableFormat = axis.m_strLabelsNumberFormat;


                Vector2 screenCoordTickMin = rbiwc.Convert3DWorldCoordToScreenCoordVector(vMinTickParallel, false);
                Vector2 screenCoordTickMax = rbiwc.Convert3DWorldCoordToScreenCoordVector(vMaxTickParallel, false);

                string strDefaultTimeFormat = axis.m_strLabelsTimeFormat;

                bool bAxisLogScale = (axis.m_scaleType == ScaleType.Logarithmic);

                SharedFont m_sLabelsFont = axis.m_labelsFont;
                double[] aTickValues;
                int[] colorList = null;
                int aTickValueNumber = 0;
                double[] weights = null;
                bool bcolorCustomTicksOnly = false;
                Vector3[] adLinePoints = null;

                // Auto spacing is used only for linear axes without custom ticks. It works from
                // the projected screen endpoints, so tick density follows the on-screen length.
                if (axis.m_bAutoDivSpacing && !bAxisLogScale && !axis.m_bCustomTicksEnabled)
                {
                    axis.m_majorTickValues = axis.GetDivisionValues(screenCoordTickMin, screenCoordTickMax, out strLabelString);

                    // now calculate time/label formats
                    if (axis.m_bAutoFormatLabels)
                    {
                        if (axis.m_valueType == AxisValueType.Time)
                            strDefaultTimeFormat = strLabelString;
                        else
                            strDefaultLableFormat = strLabelString;
                    }
                }
                else
                {
                    // get max label occupation in pixels
                    string strMax = axis.GetMaxLabelText();
                    // The widest label is projected onto the screen axis direction and rounded. A
                    // projection of 37.6 gives 38.
                    RectangleRD recString = rbjbe(strMax, m_sLabelsFont);
                    Vector2 pDirection = screenCoordTickMin - screenCoordTickMax;

                    axis.m_iLabelsDimensionsOnAxis = (int)(Tools3D.CalculateRectProjectionOnVector(
                        recString, axis.m_dLabelsAngle, pDirection) + 0.5);

                    if (axis.m_bCustomTicksEnabled)
                    {
                        // Custom ticks must be sorted before the sorted list is read.
                        if (axis.m_bCustomTicksSortPending)
                            axis.UpdateSortedCustomAxisTickList();

                        var listCustomTicks = axis.m_listSortedCustomTicks;
                        int iListCount = listCustomTicks.Count;

                        aTickValueNumber = iListCount;
                        weights = new double[iListCount];
                        double dCustomVal;
                        int iMatchCustomAxes = 0;
                        aTickValues = new double[iListCount];
                        colorList = new int[iListCount];

                        adLinePoints = new Vector3[iListCount * 2];
                        // Only visible custom ticks inside [minimum, maximum] are kept. The value,
                        // color and weight arrays are trimmed to that count, while adLinePoints
                        // keeps two slots per listed tick.
                        for (int iIndex = 0; iIndex < iListCount; iIndex++)
                        {
                            if (listCustomTicks[iIndex].m_bVisible)
                            {
                                weights[iMatchCustomAxes] = listCustomTicks[iIndex].m_iLength;
                                dCustomVal = listCustomTicks[iIndex].m_dValue;
                                if (axis.m_dMinimum <= dCustomVal && dCustomVal <= axis.m_dMaximum)
                                {
                                    colorList[iMatchCustomAxes] = listCustomTicks[iIndex].m_color.ToArgb();
                                    aTickValues[iMatchCustomAxes++] = dCustomVal;
                                }
                            }
                        }

                        if (iMatchCustomAxes != iListCount)
                        {
                            Array.Resize(ref aTickValues, iMatchCustomAxes);
                            Array.Resize(ref weights, iMatchCustomAxes);
                            Array.Resize(ref colorList, iMatchCustomAxes);
                        }

                        axis.m_majorTickValues = aTickValues;
                        aTickValues = null;

                        bcolorCustomTicksOnly = true;
                    }
                    else if (bAxisLogScale)
                        axis.m_majorTickValues = axis.CalculateMajorTicksLog();
                    else
                    {
                        axis.m_majorTickValues = axis.CalculateMajorTicks(axis.m_dMinimum, axis.m_dMaximum, (int)(pDirection.Length()));
                        aTickValueNumber = axis.m_majorTickValues.Length;

                        // now calculate time/label formats
                        if (axis.m_bAutoFormatLabels)
                        {
                            // The divisor is at least 1. For example, range 0..100 with 6 ticks
                            // gives a step of 20 for choosing the label format.
                            int iLengthArray = 2;
                            if (axis.m_majorTickValues != null)
                                iLengthArray = axis.m_majorTickValues.Length;

                            if (iLengthArray < 2)
                                iLengthArray = 2;

                            double newSpan = 0;
                            axis.CalculateAutolabelsFormat((axis.m_dMaximum - axis.m_dMinimum) / (iLengthArray - 1), ref strLabelString, ref newSpan, double.NaN);
                            if (axis.m_valueType == AxisValueType.Time || axis.m_valueType == AxisValueType.DateTime)
                                strDefaultTimeFormat = strLabelString;
                            else
                                strDefaultLableFormat = strLabelString;
                        }
                    }
                }

                if (axis.m_majorTickValues != null)
                {
                    aTickValueNumber = axis.m_majorTickValues.Length;
                }

                // Ticks are drawn as a line list, so each tick needs two vertices.
                int iDrawCount = aTickValueNumber * 2;

                m_rd.Initialize3DVertices(iDrawCount, DrawDataType3D.LineListPrimitives, ref axis.m_drawDataPath);
                int iPoint3DCount = 0;
                RectangleRD rectZero = RectangleRD.Empty;

                // Custom ticks take each tick's own color, so this style color applies only to
                // normal ticks.
                int argbMajorTicks = 0;
                if (!axis.m_bCustomTicksEnabled && axis.m_majorTickStyle != null)
                    argbMajorTicks = axis.m_majorTickStyle.m_color.ToArgb();

                Vector3 vDrawTickMin;
                PointFloat vDrawHorzAlign;
                float fPosInMap = 0;
                Vector3 vDrawTickMax;
                Vector3 vLabelDisp;

                bool priorityMin = false;
                bool calculatePriority = false;

                Vector3 v3DLabelDispl = new Vector3();

                double dValue;
                aTickValueNumber = axis.m_majorTickValues.Length;

                // Degrees are converted to radians: 45 gives about 0.785.
                double dAngle = axis.m_dLabelsAngle / 180 * Math.PI;

                #region 2D position of ticks

                // Viewport and matrices are set before projecting points to the screen, and the
                // same values are set again after the loop.
                if (0 < aTickValueNumber)
                {
                    m_rd.SetViewPort(m_view3D.graphArea);
                    m_view3D.CalcCameraProjectionScaling();
                    m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.viewPerspMatrix);
                }

                for (int i = 0; i < aTickValueNumber; i++)
                {

                    dValue = axis.m_majorTickValues[i];
                    // Ticks outside the range are skipped. The vertex buffer was sized for all
                    // ticks, so fewer vertices may be filled.
                    if (axis.m_dMinimum <= dValue && dValue <= axis.m_dMaximum)
                    {
                        fPosInMap = axis.ValueToCoordinate(dValue, dSpanAxis);

                        // Only the coordinate along this axis changes per tick. The other two stay
                        // at the edge values set above.
                        if (axis.m_dimension == AxisDimension3D.X)
                            fCoordAxisLeftX = fPosInMap;
                        else if (axis.m_dimension == AxisDimension3D.Y)
                            fCoordAxisTopLeftY = fPosInMap;
                        else if (axis.m_dimension == AxisDimension3D.Z)
                            fCoordAxisTopLeftZ = fPosInMap;

                        // Tick min/max position
                        if (axis.m_bCustomTicksEnabled)
                        {
                            var listCustomTicks = axis.m_listSortedCustomTicks;
                            int iListCount = listCustomTicks.Count;

                            if (listCustomTicks == null || iListCount < 1)
                            {
                                if (axis.m_bCustomTicksSortPending)
                                    axis.UpdateSortedCustomAxisTickList();

                                listCustomTicks = axis.m_listSortedCustomTicks;
                                iListCount = listCustomTicks.Count;
                            }


                            CustomAxisTick tempTick = null;
                            if (i < iListCount)
                                tempTick = listCustomTicks[i];

                            // Tick, Grid and Both styles change the tick length by the custom
                            // length minus the major tick length. Other styles get the default end
                            // points but write no vertices.
                            if (tempTick != null && (tempTick.m_style == CustomTickStyle.TickAndGrid || tempTick.m_style == CustomTickStyle.Tick || tempTick.m_style == CustomTickStyle.Grid))
                            {
                                if (axis.m_dimension == AxisDimension3D.X)
                                {
                                    vDrawTickMin = rbiwc.MoveTowardsCamera(new Vector3(
                                        vTitleParallel.X + fCoordAxisLeftX,
                                        vTitleParallel.Y + fCoordAxisTopLeftY + fTickLabelOffsetLocal - tempTick.m_iLength,
                                        vTitleParallel.Z + fCoordAxisTopLeftZ), 0.5f);

                                    vDrawTickMax = rbiwc.MoveTowardsCamera(new Vector3(
                                        vUnitsParallel.X + fCoordAxisLeftX,
                                        vUnitsParallel.Y + fCoordAxisTopLeftY,
                                        vUnitsParallel.Z + fCoordAxisTopLeftZ), 0.5f);
                                }
                                else if (axis.m_dimension == AxisDimension3D.Y)
                                {

                                    vDrawTickMin = rbiwc.MoveTowardsCamera(new Vector3(
                                        vTitleParallel.X + fCoordAxisLeftX + fTickLabelOffsetLocal - tempTick.m_iLength,
                                        vTitleParallel.Y + fCoordAxisTopLeftY,
                                        vTitleParallel.Z + fCoordAxisTopLeftZ), 0.5f);

                                    vDrawTickMax = rbiwc.MoveTowardsCamera(new Vector3(
                                        vUnitsParallel.X + fCoordAxisLeftX,
                                        vUnitsParallel.Y + fCoordAxisTopLeftY,
                                        vUnitsParallel.Z + fCoordAxisTopLeftZ), 0.5f);
                                }
                                else
                                {
                                    vDrawTickMin = rbiwc.MoveTowardsCamera(new Vector3(
                                       vTitleParallel.X + fCoordAxisLeftX,
                                       vTitleParallel.Y + fCoordAxisTopLeftY,
                                       vTitleParallel.Z + fCoordAxisTopLeftZ), 0.5f);

                                    vDrawTickMax = rbiwc.MoveTowardsCamera(new Vector3(
                                        vUnitsParallel.X + fCoordAxisLeftX - fTickLabelOffsetLocal + tempTick.m_iLength,
                                        vUnitsParallel.Y + fCoordAxisTopLeftY,
                                        vUnitsParallel.Z + fCoordAxisTopLeftZ), 0.5f);
                                }
                                adLinePoints[iPoint3DCount] = vDrawTickMin;
                                m_rd.Update3DDrawDataPoint(ref axis.m_drawDataPath,
                                    ref iPoint3DCount, ref vDrawTickMin, 
                                        tempTick.m_color.ToArgb());
                                adLinePoints[iPoint3DCount] = vDrawTickMax;
                                m_rd.Update3DDrawDataPoint(ref axis.m_drawDataPath,
                                    ref iPoint3DCount, ref vDrawTickMax, 
                                        tempTick.m_color.ToArgb());
                            }
                            else
                            {
                                if (axis.m_dimension == AxisDimension3D.X)
                                {
                                    vDrawTickMin = rbiwc.MoveTowardsCamera(new Vector3(
                                        vTitleParallel.X + fCoordAxisLeftX,
                                        vTitleParallel.Y + fCoordAxisTopLeftY,
                                        vTitleParallel.Z + fCoordAxisTopLeftZ), 0.5f);

                                    vDrawTickMax = rbiwc.MoveTowardsCamera(new Vector3(
                                        vUnitsParallel.X + fCoordAxisLeftX,
                                        vUnitsParallel.Y + fCoordAxisTopLeftY,
                                        vUnitsParallel.Z + fCoordAxisTopLeftZ), 0.5f);
                                }

                                else if (axis.m_dimension == AxisDimension3D.Y)
                                {

                                    vDrawTickMin = rbiwc.MoveTowardsCamera(new Vector3(
                                        vTitleParallel.X + fCoordAxisLeftX,
                                        vTitleParallel.Y + fCoordAxisTopLeftY,
                                        vTitleParallel.Z + fCoordAxisTopLeftZ), 0.5f);

                                    vDrawTickMax = rbiwc.MoveTowardsCamera(new Vector3(
                                        vUnitsParallel.X + fCoordAxisLeftX,
                                        vUnitsParallel.Y + fCoordAxisTopLeftY,
                                        vUnitsParallel.Z + fCoordAxisTopLeftZ), 0.5f);
                                }
                                else
                                {
                                    vDrawTickMin = rbiwc.MoveTowardsCamera(new Vector3(
                                       vTitleParallel.X + fCoordAxisLeftX,
                                       vTitleParallel.Y + fCoordAxisTopLeftY,
                                       vTitleParallel.Z + fCoordAxisTopLeftZ), 0.5f);

                                    vDrawTickMax = rbiwc.MoveTowardsCamera(new Vector3(
                                        vUnitsParallel.X + fCoordAxisLeftX,
                                        vUnitsParallel.Y + fCoordAxisTopLeftY,
                                        vUnitsParallel.Z + fCoordAxisTopLeftZ), 0.5f);
                                }
                            }
                        }
                        else
                        {
                            if (axis.m_dimension == AxisDimension3D.X)
                            {
                                vDrawTickMin = rbiwc.MoveTowardsCamera(new Vector3(
                                    vTitleParallel.X + fCoordAxisLeftX,
                                    vTitleParallel.Y + fCoordAxisTopLeftY,
                                    vTitleParallel.Z + fCoordAxisTopLeftZ), 0.5f);

                                vDrawTickMax = rbiwc.MoveTowardsCamera(new Vector3(
                                    vUnitsParallel.X + fCoordAxisLeftX,
                                    vUnitsParallel.Y + fCoordAxisTopLeftY,
                                    vUnitsParallel.Z + fCoordAxisTopLeftZ), 0.5f);
                            }
                            else if (axis.m_dimension == AxisDimension3D.Y)
                            {

                                vDrawTickMin = rbiwc.MoveTowardsCamera(new Vector3(
                                    vTitleParallel.X + fCoordAxisLeftX,
                                    vTitleParallel.Y + fCoordAxisTopLeftY,
                                    vTitleParallel.Z + fCoordAxisTopLeftZ), 0.5f);

                                vDrawTickMax = rbiwc.MoveTowardsCamera(new Vector3(
                                    vUnitsParallel.X + fCoordAxisLeftX,
                                    vUnitsParallel.Y + fCoordAxisTopLeftY,
                                    vUnitsParallel.Z + fCoordAxisTopLeftZ), 0.5f);
                            }
                            else
                            {
                                vDrawTickMin = rbiwc.MoveTowardsCamera(new Vector3(
                                   vTitleParallel.X + fCoordAxisLeftX,
                                   vTitleParallel.Y + fCoordAxisTopLeftY,
                                   vTitleParallel.Z + fCoordAxisTopLeftZ), 0.5f);

                                vDrawTickMax = rbiwc.MoveTowardsCamera(new Vector3(
                                    vUnitsParallel.X + fCoordAxisLeftX,
                                    vUnitsParallel.Y + fCoordAxisTopLeftY,
                                    vUnitsParallel.Z + fCoordAxisTopLeftZ), 0.5f);
                            }
                            m_rd.Update3DDrawDataPoint(ref axis.m_drawDataPath,
                                ref iPoint3DCount, ref vDrawTickMin, argbMajorTicks);
                            m_rd.Update3DDrawDataPoint(ref axis.m_drawDataPath,
                                ref iPoint3DCount, ref vDrawTickMax, argbMajorTicks);
                        }

                        // labels
                        if (axis.m_bLabelsVisible)
                        {
                            // Which tick end carries the label is decided once, from the first
                            // drawn tick. The label goes at the end farther from the axis start,
                            // pushed out by the label gap along the tick direction: a gap of 5
                            // places it 5 units beyond that end.
                            if (!calculatePriority)
                            {
                                priorityMin = Vector3.DistanceSquared(vAxisLeft, vDrawTickMin) > Vector3.DistanceSquared(vAxisLeft, vDrawTickMax);
                                calculatePriority = true;

                                Vector3 vBound;
                                if (priorityMin)
                                    vBound = vDrawTickMin - vDrawTickMax;
                                else
                                    vBound = vDrawTickMax - vDrawTickMin;
                                vBound.Normalize();

                                v3DLabelDispl = (float)axis.m_dLabelTickGap * vBound;
                            }

                            if (priorityMin)
                            {
                                vLabelDisp = vDrawTickMin + v3DLabelDispl;
                                // The screen point of the opposite tick end gives the direction
                                // used to align the label.
                                vDrawHorzAlign = rbiwc.Convert3DWorldCoordToScreenCoordVector(vDrawTickMax, false).ToPointFloat().ToChartType();
                            }
                            else
                            {
                                vLabelDisp = vDrawTickMax + v3DLabelDispl;
                                vDrawHorzAlign = rbiwc.Convert3DWorldCoordToScreenCoordVector(vDrawTickMin, false).ToPointFloat().ToChartType();
                            }

                            Vector2 drawDispl = rbiwc.Convert3DWorldCoordToScreenCoordVector(vLabelDisp, false);


                            // A user formatter is tried first. A null or empty result falls back
                            // to the time or number format chosen above.
                            string strLabently = axis.DoFormatLabelValue(dValue);
                            if (strLabently == null || strLabently.Length == 0)
                                strLabently = axis.FormatAxisValue(
                                    dValue,
                                    strDefaultTimeFormat,
                                    strDefaultLableFormat, true);

                            PointFloat labelPoint = new PointFloat(drawDispl.X, drawDispl.Y);

                            RectangleRD rectLabel = rbjbe(strLabently, m_sLabelsFont);
                            ElvaRo.RenderingDefinitions.PointFloat drawOffset = GetLabelEdgePosition(labelPoint.ToRenderingType(), vDrawHorzAlign.ToRenderingType(), rectLabel, (float)dAngle);

                            axis.m_drawDataBackgroundMajors.Add(new BatchTextDrawItem(axis,
                                null,
                                strLabently, drawOffset,
                                m_sLabelsFont, axis.m_labelsFontColor,
                                Alignment.Center.ToRenderingType(), Alignment.Center.ToRenderingType(),
                                axis.m_dLabelsAngle, ref rectZero));
                        }
                    }
                }


                if (0 < aTickValueNumber)
                {
                    // Updating view port back to original
                    m_rd.SetViewPort(m_view3D.graphArea);
                    m_view3D.CalcCameraProjectionScaling();
                    m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.viewPerspMatrix);
                }

                // On this renderer, custom ticks are rebuilt as line draw data with each tick's
                // color given to both of its points. The previous tick draw data is disposed and
                // replaced.
                if (axis.m_bCustomTicksEnabled && m_rd.GetDirectX() == FeatureNumberViewPie3D)
                {
                    ColorRD[] tempCustomColors = new ColorRD[adLinePoints.Length];
                    for (int x = 0; x < colorList.Length; x++)
                    {
                        tempCustomColors[x * 2] = (ColorRD) colorList[x];
                        tempCustomColors[x * 2 + 1] = (ColorRD) colorList[x];
                    }

                    DrawData ddCustomTicks = m_rd.MakeLineDrawData3D(adLinePoints, true, 1f, ElvaRo.RenderingDefinitions.LineOptimization.Hairline, LinePattern.Solid.ToRenderingType(), 1, LineAntialias.Normal.ToRenderingType(), tempCustomColors, LineJointMitering.Mitered);
                    InternalExtensions.NullSafeDispose(axis.m_drawDataPath);
                    axis.m_drawDataPath = ddCustomTicks;
                }
                #endregion

                #region minor ticks
                if (axis.m_minorTickStyle != null && axis.m_minorTickStyle.m_bVisible
                    && !axis.m_bCustomTicksEnabled)
                {
                    // Minor tick values come from the major ticks just computed, so this must run
                    // after the major tick step.
                    axis.m_drawDataBackgroundD = AddMinorTick2List(axis.m_majorTickValues, axis);


                    int aTickValueCount2 = axis.m_drawDataBackgroundD.Length;
                    m_rd.Initialize3DVertices(aTickValueCount2 * 2, DrawDataType3D.LineListPrimitives,
                        ref axis.m_drawDataReversePath);
                    double dValue2;
                    int iPoint3DCount2 = 0;
                    int argbMinorTicks = axis.m_minorTickStyle.m_color.ToArgb();

                    for (int i = 0; i < aTickValueCount2; i++)
                    {
                        dValue2 = axis.m_drawDataBackgroundD[i];
                        if (axis.m_dMinimum <= dValue2 && dValue2 <= axis.m_dMaximum)
                        {
                            fPosInMap = axis.ValueToCoordinate(dValue2, dSpanAxis);

                            if (axis.m_dimension == AxisDimension3D.X)
                                fCoordAxisLeftX = fPosInMap;
                            else if (axis.m_dimension == AxisDimension3D.Y)
                                fCoordAxisTopLeftY = fPosInMap;
                            else if (axis.m_dimension == AxisDimension3D.Z)
                                fCoordAxisTopLeftZ = fPosInMap;

                            // Tick min/max position
                            vDrawTickMin = rbiwc.MoveTowardsCamera(new Vector3(
                               vMinorTickStart.X + fCoordAxisLeftX,
                               vMinorTickStart.Y + fCoordAxisTopLeftY,
                                vMinorTickStart.Z + fCoordAxisTopLeftZ), 0.5f);

                            vDrawTickMax = rbiwc.MoveTowardsCamera(new Vector3(
                                vMinorTickEnd.X + fCoordAxisLeftX,
                                vMinorTickEnd.Y + fCoordAxisTopLeftY,
                                vMinorTickEnd.Z + fCoordAxisTopLeftZ), 0.5f);

                            m_rd.Update3DDrawDataPoint(ref axis.m_drawDataReversePath,
                                ref iPoint3DCount2, ref vDrawTickMin, argbMinorTicks);
                            m_rd.Update3DDrawDataPoint(ref axis.m_drawDataReversePath,
                                ref iPoint3DCount2, ref vDrawTickMax, argbMinorTicks);
                        }
                    }
                }
                #endregion



                if (axis.m_title != null && axis.m_title.m_bVisible)
                {
                    Vector3 v3DTitleLeft = vAxisLeft + vTitleLeft;
                    Vector3 v3DTitleRight = vAxisRight + vTitleLeft;

                    Vector2 pHorzTempMin = rbiwc.Convert3DWorldCoordToScreenCoordVector(v3DTitleLeft, false);
                    Vector2 pHorzTempMax = rbiwc.Convert3DWorldCoordToScreenCoordVector(v3DTitleRight, false);

                    double fAngle = (-180.0 * MathRoutines.CalcAngleOfLineVectorFloat(
                        (new PointFloat(pHorzTempMin.X, pHorzTempMin.Y)).ToRenderingType(),
                        (new PointFloat(pHorzTempMax.X, pHorzTempMax.Y)).ToRenderingType())) / Math.PI
                        + axis.m_title.m_dAngle;

                    // Unless upside-down text is allowed, the angle is brought into [0, 360) and
                    // turned by 180 when it lies strictly between 90 and 270. For example, 200
                    // becomes 20, and -30 becomes 330 and stays there. Units text always gets this
                    // correction.
                    if (!axis.m_title.m_bAllowUpsideDown)
                    {
                        if (fAngle < 0)
                            fAngle += 360;
                        if (fAngle > 90 && fAngle < 270)
                            fAngle -= 180;
                    }

                    Vector3 vAdjust = new Vector3();
                    if (axis.m_title.m_alignment == AxisTitleAlignment3D.InsideBeginning || 
                        axis.m_title.m_alignment == AxisTitleAlignment3D.OutsideBeginning)
                        vAdjust = v3DTitleLeft;
                    else if (axis.m_title.m_alignment == AxisTitleAlignment3D.InsideEnd ||
                        axis.m_title.m_alignment == AxisTitleAlignment3D.OutsideEnd)
                        vAdjust = v3DTitleRight;
                    else
                        vAdjust = (v3DTitleLeft + v3DTitleRight) / 2;


                    // The text is measured only while the cached rectangle is Empty. That
                    // measurement is reused on later rebuilds.
                    if (axis.m_title.m_rectTextMeasured == RectangleRD.Empty)
                        axis.m_title.m_rectTextMeasured = rbjbe(axis.m_title.m_strTitleText, axis.m_title.m_font);

                    Vector2 vAdjust2 = rbiwc.Convert3DWorldCoordToScreenCoordVector(vAdjust, false);
                    PointFloat drawOffset = new PointFloat(vAdjust2.X, vAdjust2.Y);

                    axis.m_drawDataX1 = new BatchTextDrawItem(axis.m_title, axis.m_title, 
                        axis.m_title.m_strTitleText, drawOffset.ToRenderingType(), 
                        axis.m_title.m_font, axis.m_title.m_color, 
                        Alignment.Center.ToRenderingType(), Alignment.Center.ToRenderingType(), fAngle, 
                        ref axis.m_title.m_rectTextMeasured);


                    axis.m_title.m_rotationAngle = fAngle;
                    // The draw rectangle is centered on the label point: x 300 with width 80 gives
                    // X 260.
                    axis.m_title.m_rectDraw.X = (int)(drawOffset.X - axis.m_title.m_rectTextMeasured.Width / 2);
                    axis.m_title.m_rectDraw.Y = (int)(drawOffset.Y - axis.m_title.m_rectTextMeasured.Height / 2);
                    axis.m_title.m_rectDraw.Width = (int)(axis.m_title.m_rectTextMeasured.Width);
                    axis.m_title.m_rectDraw.Height = (int)(axis.m_title.m_rectTextMeasured.Height);


                    axis.m_drawDataBackgroundMinors = new List<BatchTextDrawItem>();
                    axis.m_drawDataBackgroundMinors.AddRange(axis.m_title.m_shadow.MakeShadowBatchTextDrawItems(axis.m_drawDataX1));
                }
                if (axis.m_units != null && axis.m_units.m_bVisible)
                {
                    Vector3 v3DUnitsLeft = vAxisLeft + vUnitsLeft;
                    Vector3 v3DUnitsRight = vAxisRight + vUnitsLeft;

                    Vector2 pHorzTempMin = rbiwc.Convert3DWorldCoordToScreenCoordVector(v3DUnitsLeft, false);
                    Vector2 pHorzTempMax = rbiwc.Convert3DWorldCoordToScreenCoordVector(v3DUnitsRight, false);

                    double fAngle = (-180.0 * MathRoutines.CalcAngleOfLineVectorFloat(
                        (new PointFloat(pHorzTempMin.X, pHorzTempMin.Y)).ToRenderingType(),
                        (new PointFloat(pHorzTempMax.X, pHorzTempMax.Y)).ToRenderingType())) / Math.PI
                        + axis.m_units.m_dAngle;

                    if (fAngle < 0)
                        fAngle += 360;

                    if (fAngle > 90 && fAngle < 270)
                        fAngle -= 180;

                    Vector3 vAdjust = new Vector3();
                    if (axis.m_units.m_alignment == AxisTitleAlignment3D.InsideBeginning ||
                        axis.m_units.m_alignment == AxisTitleAlignment3D.OutsideBeginning)
                        vAdjust = v3DUnitsLeft;
                    else if (axis.m_units.m_alignment == AxisTitleAlignment3D.InsideEnd ||
                        axis.m_units.m_alignment == AxisTitleAlignment3D.OutsideEnd)
                        vAdjust = v3DUnitsRight;
                    else
                        vAdjust = (v3DUnitsLeft + v3DUnitsRight) / 2;


                    if (axis.m_units.m_rectTextMeasured == RectangleRD.Empty)
                        axis.m_units.m_rectTextMeasured = rbjbe(axis.m_units.m_strTitleText, axis.m_units.m_font);

                    Vector2 vAdjust2 = rbiwc.Convert3DWorldCoordToScreenCoordVector(vAdjust, false);
                    PointFloat drawOffset = new PointFloat(vAdjust2.X, vAdjust2.Y);
                    axis.m_drawDataX2 = new BatchTextDrawItem(axis.m_units, axis.m_units,
                        axis.m_units.m_strTitleText, drawOffset.ToRenderingType(), 
                        axis.m_units.m_font, axis.m_units.m_color, 
                        Alignment.Center.ToRenderingType(), Alignment.Center.ToRenderingType(), fAngle, ref axis.m_units.m_rectTextMeasured);


                  


                    axis.m_drawDataGridMinors = new List<BatchTextDrawItem>();
                    axis.m_drawDataGridMinors.AddRange(axis.m_units.m_shadow.MakeShadowBatchTextDrawItems(axis.m_drawDataX2));
                }

                // The new draw data replaces the old, and the old is disposed first so it is not
                // leaked.
                axis.m_recreateGraphicsDeviceIndepentDrawData = false;
                //dispose old draw data
                DrawData.Dispose(axis.m_drawDataBackground2);
                DrawData.Dispose(axis.m_drawDataBackground3);
                DrawData.Dispose(axis.m_drawDataBackgroundReverse);
                axis.m_drawDataBackground2 = ddAxis;
                axis.m_drawDataBackground3 = ddDragNibBegin;
                axis.m_drawDataBackgroundReverse = ddDragNibEnd;
                if (axis.m_title != null)
                {
                    axis.m_title.m_bForceRedraw = false;
                }
            }

            if (axis != null && axis.m_title != null)
            {
                if (axis.m_drawDataX1 != null)
                {
                    // The title color is reset on every call, even without a rebuild, so the mouse
                    // highlight follows the current hover state.
                    if (axis.m_title.m_mouseHighlight != Highlight.None && m_view3D.mibMouseOn.Item == axis.m_title)
                        axis.m_drawDataX1.m_color = rbjwa(axis.m_title);
                    else
                        axis.m_drawDataX1.m_color = axis.m_title.m_color;
                }


            }

            // The axis lines are drawn with standard source-alpha blending.
            m_rd.EnableAntiAlias(true);
            m_rd.SetRenderState<BlendOperation>(RenderState.BlendOperationAlpha, BlendOperation.Add);
            m_rd.SetRenderState<BlendOperation>(RenderState.BlendOperation, BlendOperation.Add);
            m_rd.SetRenderState<BlendOption>(RenderState.DestinationBlendAlpha, BlendOption.InverseSourceAlpha);
            m_rd.SetRenderState<BlendOption>(RenderState.DestinationBlend, BlendOption.InverseSourceAlpha);
            m_rd.SetRenderState<BlendOption>(RenderState.SourceBlendAlpha, BlendOption.SourceAlpha);
            m_rd.SetRenderState<BlendOption>(RenderState.SourceBlend, BlendOption.SourceAlpha);


            SetSpecularEnabled(false);
            m_rd.DrawWith3DDrawData(axis.m_drawDataBackground2);
            if (axis.m_bAllowMouseScaling)
            {
                m_rd.DrawWith3DDrawData(axis.m_drawDataBackground3);
                m_rd.DrawWith3DDrawData(axis.m_drawDataBackgroundReverse);
            }
            if (axis.m_minorTickStyle != null && axis.m_minorTickStyle.m_bVisible && !axis.m_bCustomTicksEnabled)
                m_rd.DrawWith3DDrawData(axis.m_drawDataReversePath);
            if (axis.m_majorTickStyle != null && axis.m_majorTickStyle.m_bVisible)
                m_rd.DrawWith3DDrawData(axis.m_drawDataPath);



            // Blending switches to One/Zero for the backgrounds drawn next.
            m_rd.SetRenderState<BlendOption>(RenderState.DestinationBlendAlpha, BlendOption.InverseSourceAlpha);
            m_rd.SetRenderState<BlendOption>(RenderState.DestinationBlend, BlendOption.Zero);
            m_rd.SetRenderState<BlendOption>(RenderState.SourceBlendAlpha, BlendOption.One);
            m_rd.SetRenderState<BlendOption>(RenderState.SourceBlend, BlendOption.One);

            //Getting back to title and units
            bool newDrawingAttachedThatShouldBeDonInOtherPipeline = false;

            if (axis.m_drawDataX1 != null && axis.m_title != null)
            {
                // 2D drawing is set up once, even when both the title and the units are drawn.
                m_rd.InitializeXYDraw();
                newDrawingAttachedThatShouldBeDonInOtherPipeline = true;
                RectangleRD rInflatedRect = new RectangleRD(
                    axis.m_drawDataX1.m_pnLocation.X - axis.m_title.m_rectTextMeasured.Width / 2,
                    axis.m_drawDataX1.m_pnLocation.Y - axis.m_title.m_rectTextMeasured.Height / 2,
                    axis.m_title.m_rectTextMeasured.Width,
                    axis.m_title.m_rectTextMeasured.Height);

                FillShape(rInflatedRect, new PointFloat(0.5f, 0.5f), axis.m_title.m_fill, false, RectangleRD.Empty, axis.m_drawDataX1.m_dAngle, axis.m_title.m_border.m_style, (float)axis.m_title.m_border.m_dWidth, axis.m_title.m_border.m_color1, axis.m_title.m_border.m_color2, false);
            }

            if (axis.m_drawDataX2 != null && axis.m_units != null)
            {
                if (!newDrawingAttachedThatShouldBeDonInOtherPipeline)
                {
                    m_rd.InitializeXYDraw();
                }
                newDrawingAttachedThatShouldBeDonInOtherPipeline = true;
                RectangleRD rInflatedRect = new RectangleRD(
                    axis.m_drawDataX2.m_pnLocation.X - axis.m_units.m_rectTextMeasured.Width / 2,
                    axis.m_drawDataX2.m_pnLocation.Y - axis.m_units.m_rectTextMeasured.Height / 2,
                    axis.m_units.m_rectTextMeasured.Width,
                    axis.m_units.m_rectTextMeasured.Height);

                FillShape(rInflatedRect, new PointFloat(0.5f, 0.5f), axis.m_units.m_fill, false, RectangleRD.Empty, axis.m_drawDataX2.m_dAngle, axis.m_units.m_border.m_style, (float)axis.m_units.m_border.m_dWidth, axis.m_units.m_border.m_color1, axis.m_units.m_border.m_color2, false);
            }

            // After any 2D background, the 3D view and projection matrices and the z-buffer are
            // restored for the drawing that follows.
            if (newDrawingAttachedThatShouldBeDonInOtherPipeline)
            {
                m_rd.SetTransform(TransformState.View, m_view3D.m_camera.viewMatrix);
                m_rd.SetTransform(TransformState.Projection, m_view3D.m_camera.projMatrix);
                m_rd.SetRenderState<ZBufferType>(RenderState.ZEnable, ZBufferType.UseZBuffer);
                m_rd.SetRenderState(RenderState.ZWriteEnable, true);
            }
            SetSpecularEnabled(true);
            // These are the axis's own cached objects. The next rebuild clears or replaces them.
            labelTexts = axis.m_drawDataBackgroundMajors;
            titleText = axis.m_drawDataX1;
            unitsText = axis.m_drawDataX2;
            titleTextShadow = axis.m_drawDataBackgroundMinors;
            unitsTextShadow = axis.m_drawDataGridMinors;

        }
    }
}
